namespace NetworkPlugin.External
{
    /// <summary>
    /// Result of the Wi-Fi link test (<see cref="ExternalService.InspectWifiLink"/>).
    /// </summary>
    public sealed class InspectWifiLinkResult
    {
        public InspectWifiLinkResult(string ssid, int score, int scoreShown, double speed, double txMbps, double rxMbps, string apClass, string adapterClass, int retval, string msg)
        {
            Ssid = ssid;
            Score = score;
            ScoreShown = scoreShown;
            Speed = speed;
            TxMbps = txMbps;
            RxMbps = rxMbps;
            APClass = apClass;
            AdapterClass = adapterClass;
            Retval = retval;
            Message = msg;
        }

        public string Ssid { get; }

        public int Score { get; }

        public int ScoreShown { get; }

        public double Speed { get; }

        public double TxMbps { get; }

        public double RxMbps { get; }

        public string APClass { get; }

        public string AdapterClass { get; }

        public int Retval { get; }

        public string Message { get; }
    }
}
