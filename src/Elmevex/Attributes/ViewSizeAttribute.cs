namespace Elmevex.Attributes
{
    /// <summary>
    /// The size a view is designed at, in reference pixels; nothing reads it here.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ViewSizeAttribute : Attribute
    {
        public ViewSizeAttribute(int width, int height)
        {
        }
    }
}
