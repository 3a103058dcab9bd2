/*
 * Builds a fixed chain of input layers, Root, Popup, Menu, Navigation, Page, each created as a
 * child of the one before.
 */
using Silphid.Sequencit.Input;
using Zenject;

public class InputLayers
{
    public static readonly IInputLayer Root = new InputLayer("Root");
    public static readonly IInputLayer Popup = Root.CreateChild("Popup");
    public static readonly IInputLayer Menu = Popup.CreateChild("Menu");
    public static readonly IInputLayer Navigation = Menu.CreateChild("Navigation");
    public static readonly IInputLayer Page = Navigation.CreateChild("Page");
}
