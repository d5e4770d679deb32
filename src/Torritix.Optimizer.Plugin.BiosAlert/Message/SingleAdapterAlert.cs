/*
 * Builds text for an alert about one adapter, notebook or dock. It forms a cause sentence filled
 * with the category's display name and appends the shared adapter remedy when that sentence is not
 * empty.
 */
namespace Torritix.Enterprise.Client.Framework.Plugin.BiosAlert.Message
{
    internal class SingleAdapterAlert : AdapterAlert
    {
        public override string Message
        {
            get
            {
                string cause = ProcessSingleAdapterCause();

                if (!string.IsNullOrEmpty(cause))
                {
                    string remedy = ProcessAdapterRemedy();
                    // The remedy follows only a non-empty cause sentence.
                    return string.Format("{0} {1}", cause, remedy);
                }

                return string.Empty;
            }
        }

        public SingleAdapterAlert(ushort[] data) : base(data)
        {
        }

        private string ProcessSingleAdapterCause()
        {
            string body = string.Empty;
            string category = StringFinder.CategoryToString(Category);

            body = string.Format(StringFinder.FindStringResource(Cause), category);

            // The undersize bit wins over all others. Both minimum bits together select a combined
            // sentence. Otherwise the full Cause value, including any extra bits, is looked up as
            // is.
            if (Cause.HasFlag(AdapterCause.UndersizeAdapter))
            {
                body = string.Format(StringFinder.FindStringResource(AdapterCause.UndersizeAdapter), category);
            }
            else if (Cause.HasFlag(AdapterCause.BelowSystemMinimum) && Cause.HasFlag(AdapterCause.BelowMinimumForExpressCharge))
            {
                body = string.Format(StringFinder.FindStringResource("BelowMinimumForSystemAndExpressCharge"), category);
            }
            else
            {
                body = string.Format(StringFinder.FindStringResource(Cause), category);
            }

            return body;
        }
    }
}
