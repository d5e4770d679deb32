using System;
using System.Threading;


namespace Torritix.Obviria.FrameworkCore
{
    /// <summary>
    ///     Creates <see cref="IDisposable" /> objects that run an action once, on their first disposal.
    /// </summary>
    public static class Disposable
    {

        public static IDisposable Create(Action dispose)
        {

            return new ActionDisposable(dispose);

        }

        private sealed class ActionDisposable : IDisposable
        {

            private Action _Dispose;

            public ActionDisposable(Action dispose)
            {

                _Dispose = dispose;

            }

            public void Dispose()
            {

                Interlocked.Exchange(ref _Dispose, null)?.Invoke();

            }

        }

    }

}
