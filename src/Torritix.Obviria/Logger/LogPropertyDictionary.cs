/*
 * A plain string-keyed dictionary that can be used wherever an ILogPropertyDictionary is expected,
 * such as the LoggingEvent constructor.
 */
using System.Collections.Generic;

namespace Torritix.Obviria.Logger
{

    public sealed class LogPropertyDictionary : Dictionary<string, object>, ILogPropertyDictionary
    {
    }

}
