/*
 * A view bound to one Group that also supplies orbit camera targeting information.
 */
using Silphid.Showzup;

   public interface IGroupPage : IView, IOrbitCameraInfo
   {
       Group Group { get; }   
   }
