/*
 * Keeps the process connected to the background service. A synchronous reconnect makes up to three
 * attempts and, if all fail, hands over to a background thread that retries every
 * SLEEP_MILLISECONDS_RECONNECT until it connects or is told to stop. All state is static and
 * shared across threads. _BGReconnectThreadLock serializes thread start-up with each background
 * attempt, and the running and starting flags block a second thread or a synchronous attempt while
 * one is pending. ServiceConnectionChangedState is raised with false when a connection is released
 * and with true after a successful connect.
 */
namespace ZaldeLio
{
    using System;
    using System.Threading;

    //--------------------------------------------------------------------------------
    public class ServiceConnectionStateEventArgs : System.EventArgs
    {
        /// <summary>
        /// Set only by the internal constructor: true after a successful connect, false after the
        /// connection is released.
        /// </summary>
        public bool Connected { get; private set; }

        internal ServiceConnectionStateEventArgs(bool bConnected)
            : base()
        {
            Connected = bConnected;
        }
    }

    //--------------------------------------------------------------------------------
    class ServiceConnection
    {
        //--------------------------------------------------------------------------------
        internal static event EventHandler<ServiceConnectionStateEventArgs> ServiceConnectionChangedState;

        //--------------------------------------------------------------------------------
        static bool _StopBGReconnectThread = false;
        const int MAX_ATTEMPTS_SYNCHRONOUS_RECONNECTS = 3;
        const int SLEEP_MILLISECONDS_RECONNECT = 1000;
        static bool _bBGReconnectThreadRunning = false;
        static bool _bBGReconnectThreadStarting = false;
        /// <summary>
        /// Held by StartBGReconnectThread and around each background attempt, so a start request
        /// waits while an attempt is in progress.
        /// </summary>
        static readonly object _BGReconnectThreadLock = new object();
        static private Thread _BGReconnectThread = null;

        //--------------------------------------------------------------------------------
        private ServiceConnection()
        {
            BGReconnectThreadRunning = false;
        }

        //--------------------------------------------------------------------------------
        internal static void Shutdown()
        {
            StopBGReconnectThread();
        }

        //--------------------------------------------------------------------------------
        static readonly object BGReconnectThreadRunning_LockObject = new object();
        /// <summary>
        /// Reads true while the thread is running, or has been asked to start but has not yet
        /// begun; the setter changes only the running flag. This covers the gap between
        /// Thread.Start and the thread's first line, when a second start or a synchronous reconnect
        /// could otherwise get through.
        /// </summary>
        static bool BGReconnectThreadRunning
        {
            get
            {
                lock (BGReconnectThreadRunning_LockObject)
                {
                    return _bBGReconnectThreadRunning || _bBGReconnectThreadStarting;
                }
            }
            set
            {
                lock (BGReconnectThreadRunning_LockObject)
                {
                    _bBGReconnectThreadRunning = value;
                }
            }
        }

        //--------------------------------------------------------------------------------
        private static void BGReconnectThread_Method()
        {
            // The running flag is set before the starting flag is cleared, so
            // BGReconnectThreadRunning never reads false in between.
            BGReconnectThreadRunning = true;
            _bBGReconnectThreadStarting = false;
            // The stop flag is checked only here, so a stop takes effect after the current attempt
            // and at most one more sleep.
            while (!BWCServiceController.ServiceConnected() && !_StopBGReconnectThread)
            {
                lock (_BGReconnectThreadLock)
                {
                    // Passing false keeps a failed attempt from starting another background
                    // thread.
                    ReConnectToService(false);
                }
                Thread.Sleep(ServiceConnection.SLEEP_MILLISECONDS_RECONNECT);
            }

            BGReconnectThreadRunning = false;
        }

        //--------------------------------------------------------------------------------
        internal static void StartBGReconnectThread()
        {
            lock (_BGReconnectThreadLock)
            {
                // The check and the setting of the starting flag both happen under the lock, so
                // two concurrent callers cannot both create a thread.
                if (!BGReconnectThreadRunning)
                {
                    _bBGReconnectThreadStarting = true;
                    // Reset so that a thread started after an earlier stop request is not stopped
                    // immediately.
                    _StopBGReconnectThread = false;
                    _BGReconnectThread = new Thread(new ThreadStart(BGReconnectThread_Method));
                    _BGReconnectThread.Start();
                }
            }
        }

        //--------------------------------------------------------------------------------
        internal static void StopBGReconnectThread()
        {
            // Only sets the flag; the thread is not joined, so it may still be running when this
            // method returns.
            if (BGReconnectThreadRunning)
            {
                _StopBGReconnectThread = true;
            }
        }

        //--------------------------------------------------------------------------------
        internal static bool ReConnectToService()
        {
            bool bResult = false;

            // Returns false without trying while a background thread is running or starting,
            // leaving reconnection to it.
            if (!BGReconnectThreadRunning)
            {
                bResult = ReConnectToService(true);
            }

            return bResult;
        }
        //--------------------------------------------------------------------------------
        private static bool ServiceRunning()
        {
            System.Threading.Mutex mutexServiceLocker;
            // Only the existence of the named mutex is checked, and the handle opened for the
            // check is disposed right away.
            var mutextExists = System.Threading.Mutex.TryOpenExisting("Global\\ExpressConnectNetworkService",
                out mutexServiceLocker);
            if (mutextExists)
            {            
                mutexServiceLocker.Dispose();
            }
            return mutextExists;
        }

        //--------------------------------------------------------------------------------
        // Synchronous attempt to reconnect, attept a max number of times in a loop
        // attemting to reconnect MAX_ATTEMPTS_SYNCHRONOUS_RECONNECTS times - returns
        // true if we connect successfully in that loop, otherwise will false...
        private static bool ReConnectToService(bool bStartBGReconnectThread)
        {
            bool bResult = false;
            int iAttempts = 0;

            // The post-increment allows passes with iAttempts 0, 1 and 2, so there are at most
            // three, ending early once bResult is true. Passes run back to back with no sleep
            // between them.
            while ((!bResult) && (iAttempts++ < ServiceConnection.MAX_ATTEMPTS_SYNCHRONOUS_RECONNECTS))
            {
                if(ServiceRunning())
                {
                    if (BWCServiceController.ServiceConnected())
                    {
                        try
                        {
                            // An existing connection is verified with a ping. A false result or
                            // any exception counts as a dead connection.
                            if (!BWCServiceController.PingService())
                            {
                                bResult = false;
                            }
                            else
                            {
                                bResult = true;
                            }
                        }
                        catch (System.Exception)
                        {
                            bResult = false;
                        }

                        if (!bResult)
                        {
                            // Releasing first lets the check below see no connection and reconnect
                            // in the same pass.
                            BWCServiceController.ReleaseServiceConnection();
                            if (ServiceConnection.ServiceConnectionChangedState != null)
                            {
                                ServiceConnection.ServiceConnectionChangedState(null, new ServiceConnectionStateEventArgs(false));
                            }
                        }
                    }

                    // Also reached when the ping succeeded. ServiceConnected then still reports
                    // true, so no new connection is made and bResult stays true.
                    if (!BWCServiceController.ServiceConnected())
                    {
                        // Try to connect to the service
                        bResult = BWCServiceController.ConnectToService();
                        if (bResult && ServiceConnection.ServiceConnectionChangedState != null)
                        {
                            ServiceConnection.ServiceConnectionChangedState(null, new ServiceConnectionStateEventArgs(bResult));
                        }
                    }
                }
                else
                {
                    // Service is not running, release the connection now...
                    if (BWCServiceController.ServiceConnected())
                    {
                        BWCServiceController.ReleaseServiceConnection();
                        if (ServiceConnection.ServiceConnectionChangedState != null)
                        {
                            ServiceConnection.ServiceConnectionChangedState(null, new ServiceConnectionStateEventArgs(false));
                        }
                    }
                }
            }

            // Give up, try again later with a BG thread
            if (!bResult & bStartBGReconnectThread)
            {
                StartBGReconnectThread();
            }

            return bResult;
        }
    }
}
