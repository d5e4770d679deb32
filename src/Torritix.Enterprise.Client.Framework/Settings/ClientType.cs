/*
 * Client kinds, each carrying a DescriptionAttribute text that code can read through reflection.
 */
using System.ComponentModel;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    public enum ClientType
    {
        [Description("ralveza")]
        GUI,

        [Description("doWmiProv.Client")]
        WMI,

        [Description("do-cli")]
        CLI
    }
}
