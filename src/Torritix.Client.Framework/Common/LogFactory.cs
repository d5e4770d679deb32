using System.Diagnostics;
using System.Runtime.CompilerServices;
using Torritix.Obviria.Logger;

namespace Torritix.Client.Framework.Common
{
    /// <summary>
    /// Gives the logger of the calling class.
    /// </summary>
    public static class LogFactory
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ILog GetLogger()
        {
            return LogManager.GetLogger(new StackFrame(1, false).GetMethod().DeclaringType);
        }
    }
}
