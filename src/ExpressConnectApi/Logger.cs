using System;

namespace ExpressConnectApi
{
    // Logger instantiation (file logging is disabled)..

    internal class Logger
    {
        static readonly object padlock = new object();
        static bool fileOpened = false;
        static string fileName;

        ~Logger()
        {
            Close();
        }

        Logger()
        {
        }

        static Logger instance = null;
        public static Logger Instance
        {
            get
            {
                lock (padlock) {
                    if (instance == null) {
                        instance = new Logger();

                        // Random logger filename sequence to minimize initial spartan conflicts
                        // (yep, still initially-time-sequenced, but better than if each MITARIX was creating the
                        // same name...)
                        Random r = new Random();
                        int randNum = r.Next(1, 100);
                        string logFileName = string.Format("MITARIX_{0}.log", randNum);

                        instance.SetFilename(logFileName);


                        instance.Log("[" + DateTime.Now.ToString("hh:mm:ss.fff tt") + "] " + "Log started.");
                    }
                    return instance;
                }
            }
        }

        public void SetFilename(string fn)
        {
            if (fileOpened == true) {
                fileOpened = false;
            }

            fileName = fn;
            DEBUG.DEBUG_OUT(110, "[MITARIX]Logger::SetFilename(): _____LOGGING IS DISABLED_____\n");
        }

        public void Log(string msg)
        {
            // For now I'm disabling logging in these Express Connect 2.2.15 build Daldario items, for much beter responsiveness.
        }

        public void Close()
        {
            if (fileOpened == true) {
                fileOpened = false;
            }
        }
    }
}
