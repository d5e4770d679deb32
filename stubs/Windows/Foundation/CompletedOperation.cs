// Part of the WinRT stand-in: an IAsyncOperation<TResult> that the stand-in has already done, holding its result.
namespace Windows.Foundation
{
    internal sealed class CompletedOperation<TResult> : IAsyncOperation<TResult>
    {
        private readonly TResult _Result;

        internal CompletedOperation(TResult result)
        {
            _Result = result;
        }

        public TResult GetResults()
        {
            return _Result;
        }
    }
}
