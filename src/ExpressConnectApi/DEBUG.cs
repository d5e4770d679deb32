using System;

namespace ExpressConnectApi
{
	// Generic message/debug number turning levels of message output on (color coded)
	// Same numbering used in Plugin and Service.  When sending messages (to be output on the eLog channel)
	// tag the messages with the associated level number to control message output at runtime, where each pursed value
	// will map to the color coding.

	internal class DEBUG
	{
		private static int[] levels = {};

		public static void SET_LEVELS (int[] array)
		{
			// Keeps the caller's array itself, so later changes to it change the active levels.
			levels = array;
		}

		public static void SET_LEVELS_ALL()
		{
			// Covers 101 through 114 except 103 to 105.
			levels = new int[11] {
				101,
				102,
				106,
				107,
				108,
				109,
				110,
				111,
				112,
				113,
				114 };
		}


		public static void DEBUG_OUT(int level, string message)
		{
		}

		public static void LogException(string prefix, Exception e)
		{
            DEBUG.DEBUG_OUT(102, "[MITARIX]" + prefix + " EXCEPTION - " + e.Message + "\n");

            string entry = string.Format(prefix + " EXCEPTION {0}", e.Message);
            // hh and tt give a 12-hour clock with an AM/PM marker, e.g. "03:05:07.123 PM".
            Logger.Instance.Log("[" + DateTime.Now.ToString("hh:mm:ss.fff tt") + "] " + entry);
		}

        public static void Log(string logmsg)
        {
                Logger.Instance.Log("[" + DateTime.Now.ToString("hh:mm:ss.fff tt") + "] " + logmsg);
        }
	}
}
