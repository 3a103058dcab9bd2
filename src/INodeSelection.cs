/*
 * Publishes the selected Node as an observable stream for subscribers.
 */
using UniRx;

public interface INodeSelection
{
    IObservable<Node> SelectedNode { get; }
}
