using System;

namespace Elmevex.Attributes
{
    /// <summary>
    /// The size a view is designed at, in reference pixels.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ViewSizeAttribute : Attribute
    {
        public int Width { get; }
        public int Height { get; }

        public ViewSizeAttribute(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }
}
