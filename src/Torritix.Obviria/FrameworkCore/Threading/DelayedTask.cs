using System;
using System.Threading;


namespace Torritix.Obviria.FrameworkCore.Threading
{
    /// <summary>
    ///     Work that runs once after a delay; starting it again before it fires moves the moment it fires.
    /// </summary>
    public abstract class DelayedTask
    {

        private readonly object _Sync = new object();

        private Timer _Timer;

        protected abstract void OnFire(object objState);

        public void Start(TimeSpan delay)
        {

            lock (_Sync)
            {

                _Timer?.Dispose();

                _Timer = new Timer(Fire, null, delay, Timeout.InfiniteTimeSpan);

            }

        }

        public void Cancel()
        {

            lock (_Sync)
            {

                _Timer?.Dispose();

                _Timer = null;

            }

        }

        private void Fire(object objState)
        {

            lock (_Sync)
            {

                _Timer?.Dispose();

                _Timer = null;

            }

            OnFire(objState);

        }

    }

}
