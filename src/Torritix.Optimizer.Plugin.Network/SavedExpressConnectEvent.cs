using ExpressConnectApi;

namespace NetworkPlugin
{
    /// <summary>
    /// A hardware-upgrade event of the ExpressConnect service, kept with what it says about the AP and the adapter.
    /// </summary>
    internal sealed class SavedExpressConnectEvent : ExpressConnectEvent
    {
        public SavedExpressConnectEvent(ExpressConnectEvent other)
            : base(other)
        {
        }

        public string Description { get; set; }

        public string AP_ssid { get; set; }

        public string APClass { get; set; }

        public string AdapterClass { get; set; }

        public string AdapterDescription { get; set; }
    }
}
