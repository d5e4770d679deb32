/*
 * Builds text for an alert about two adapters, dock and notebook, whose Cause word is a bit set.
 * One cause sentence is chosen by precedence and filled with the matching adapter's category name.
 * The remedy from the shared AdapterAlert base is then appended. If no recognized cause bit is
 * set, the whole message is empty.
 */
using System;

namespace Torritix.Enterprise.Client.Framework.Plugin.BiosAlert.Message
{
    internal class DualAdapterAlert : AdapterAlert
    {
        [Flags]
        private enum DualAdapterCause : ushort
        {
            DualAdapterError = (1 << 0),
            PowerIsFromNotebookAdapter = (1 << 1),
            DockAdapterBelowSystemMinimum = (1 << 2),
            NotebookAdapterBelowSystemMinimum = (1 << 3),
            DockAdapterBelowMinimumForExpressCharge = (1 << 4),
            NotebookAdapterBelowMinimumForExpressCharge = (1 << 5),
            DockAdapterUnknown = (1 << 6),
            NotebookAdapterUnknown = (1 << 7)
        }

        public override Enum Cause
        {
            get
            {
                return (DualAdapterCause)Data[UserMessageDataLayout.Cause];
            }
        }

        public override string Message
        {
            get
            {
                string cause = ProcessDualAdapterCause();

                // The remedy is added only after a cause sentence was produced.
                if (!string.IsNullOrEmpty(cause))
                {
                    string remedy = ProcessAdapterRemedy();
                    return cause + " " + remedy;
                }

                return string.Empty;
            }
        }

        public DualAdapterAlert(ushort[] data) : base(data)
        {
        }

        private string ProcessDualAdapterCause()
        {
            string body = string.Empty;

            // Having both a system-minimum bit and an express-charge bit comes first and picks a
            // combined sentence. For example, Cause 0x14 (dock below system minimum plus dock
            // below express-charge minimum) yields the combined sentence naming the dock adapter.
            if (Cause.HasFlag(DualAdapterCause.DockAdapterBelowMinimumForExpressCharge) || Cause.HasFlag(DualAdapterCause.NotebookAdapterBelowMinimumForExpressCharge))
            {
                if (Cause.HasFlag(DualAdapterCause.DockAdapterBelowSystemMinimum) || Cause.HasFlag(DualAdapterCause.NotebookAdapterBelowSystemMinimum))
                {
                    // Any of the two dock bits wins the name, so mixed bits such as 0x24 (dock
                    // system minimum plus notebook express charge) name the dock adapter.
                    string deviceName = Cause.HasFlag(DualAdapterCause.DockAdapterBelowMinimumForExpressCharge) || Cause.HasFlag(DualAdapterCause.DockAdapterBelowSystemMinimum) ? StringFinder.CategoryToString(UserMessageCategory.DockAdapter) : StringFinder.CategoryToString(UserMessageCategory.NotebookAdapter);
                    body = string.Format(StringFinder.FindStringResource("BelowMinimumForSystemAndExpressCharge"), deviceName);
                    return body;
                }
            }

            // Otherwise the precedence is express charge, then system minimum, then unknown
            // adapter, and only one sentence is produced even if several groups are set.
            if (Cause.HasFlag(DualAdapterCause.DockAdapterBelowMinimumForExpressCharge) || Cause.HasFlag(DualAdapterCause.NotebookAdapterBelowMinimumForExpressCharge))
            {
                // Within each group the dock bit is tested first, so with both dock and notebook
                // bits set, the dock adapter is named.
                string deviceName = Cause.HasFlag(DualAdapterCause.DockAdapterBelowMinimumForExpressCharge) ? StringFinder.CategoryToString(UserMessageCategory.DockAdapter) : StringFinder.CategoryToString(UserMessageCategory.NotebookAdapter);
                body = string.Format(StringFinder.FindStringResource(AdapterCause.BelowMinimumForExpressCharge), deviceName);
            }
            else if (Cause.HasFlag(DualAdapterCause.DockAdapterBelowSystemMinimum) || Cause.HasFlag(DualAdapterCause.NotebookAdapterBelowSystemMinimum))
            {
                string deviceName = Cause.HasFlag(DualAdapterCause.DockAdapterBelowSystemMinimum) ? StringFinder.CategoryToString(UserMessageCategory.DockAdapter) : StringFinder.CategoryToString(UserMessageCategory.NotebookAdapter);
                body = string.Format(StringFinder.FindStringResource(AdapterCause.BelowSystemMinimum), deviceName);
            }
            else if (Cause.HasFlag(DualAdapterCause.DockAdapterUnknown) || Cause.HasFlag(DualAdapterCause.NotebookAdapterUnknown))
            {
                string deviceName = Cause.HasFlag(DualAdapterCause.DockAdapterUnknown) ? StringFinder.CategoryToString(UserMessageCategory.DockAdapter) : StringFinder.CategoryToString(UserMessageCategory.NotebookAdapter);
                body = string.Format(StringFinder.FindStringResource(AdapterCause.AdapterUnknown), deviceName);
            }

            // This stays empty when Cause is 0 or holds only bit 0 (dual adapter error) or bit 1
            // (power from notebook adapter), because no branch tests those bits.
            return body;
        }
    }
}
