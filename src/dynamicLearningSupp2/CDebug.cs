/*
 * Sends error messages to trace listeners with an "Error: " prefix and discards debug messages.
 */
using System.Diagnostics;

namespace dynamicLearningSupp2
{
    class CDebug
    {
        public static void Debug(string str)
        {
        }
        public static void Error(string str)
        {
            Trace.WriteLine("Error: " + str);
        }
    }
}
