// Stand-in for Windows.Foundation and the .NET bridge to WinRT async operations.
// WinRT async operations are plain Tasks here, so `await` works as on the phone and AsTask() returns them.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace System
{
    public static class WindowsRuntimeSystemExtensions
    {
        public static Task AsTask(this Task task) { return task; }
        public static Task<T> AsTask<T>(this Task<T> task) { return task; }
        public static Task<T> AsTask<T>(this Task<T> task, CancellationToken cancellationToken) { return task.WaitAsync(cancellationToken); }
    }
}

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);

    public struct Point
    {
        public double X, Y;
        public Point(double x, double y) { X = x; Y = y; }
    }

    public struct Size
    {
        public double Width, Height;
        public Size(double width, double height) { Width = width; Height = height; }
    }

    public struct Rect
    {
        public double X, Y, Width, Height;
        public Rect(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
    }
}

namespace Windows.Foundation.Metadata
{
    public sealed class WebHostHiddenAttribute : global::System.Attribute { }
}

namespace Windows.Foundation.Collections
{
    public interface IPropertySet : IDictionary<string, object> { }
}
