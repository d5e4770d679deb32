/*
 * Base for alerts whose words follow a six-word layout: category, Info1, cause, impact, Info2 and
 * remedy. Subclasses read Data through these named positions.
 */
namespace Torritix.Enterprise.Client.Framework.Plugin.BiosAlert.Message
{
    abstract class UserMessage : MessageBase
    {
        protected static class UserMessageDataLayout
        {
            public static readonly int Category = 0;
            public static readonly int Info1 = 1;
            public static readonly int Cause = 2;
            public static readonly int Impact = 3;
            public static readonly int Info2 = 4;
            public static readonly int Remedy = 5;
            public static readonly int DataSize = 6;
        }

        protected UserMessage(ushort[] data) : base(data)
        {
        }
    }
}
