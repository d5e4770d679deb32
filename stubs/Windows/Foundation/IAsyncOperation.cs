// Stands in for the WinRT Windows.Foundation.IAsyncOperation<TResult>: an operation whose result GetResults gives.
namespace Windows.Foundation
{
    public interface IAsyncOperation<TResult>
    {
        TResult GetResults();
    }
}
