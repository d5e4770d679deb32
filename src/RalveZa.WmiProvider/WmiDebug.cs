/*
 * Writes trace lines prefixed with a tag, the local time and the managed thread id. Error reuses
 * Info and adds an ERROR marker.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace RalveZa.WmiProvider
{
    sealed class WmiDebug
    {
        public static void Info(Object o)
        {
            Debug.WriteLine(String.Format("DoWmiProv: {0}: {1}: {2}", DateTime.Now, Thread.CurrentThread.ManagedThreadId, o));
        }

        public static void Error(Object o)
        {
            Info(String.Format(" **** ERROR: {0}", o));
        }
    }
}
