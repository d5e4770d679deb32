// Stands in for System.WindowsRuntimeSystemExtensions (System.Runtime.WindowsRuntime): AsTask gives a WinRT operation as
// a Task. The stand-in's operations are done when they are returned, so the task holds the operation's result.
using System.Threading.Tasks;
using Windows.Foundation;

namespace System
{
    public static class WindowsRuntimeSystemExtensions
    {
        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source)
        {
            return Task.FromResult(source.GetResults());
        }
    }
}
