/*
 * Plain data types passed across the IExpressConnect API: mutable events and score settings, plus
 * immutable candidate and list-entry records. Their string fields are stored as given, with no
 * parsing or checks. Candidate can be built only inside this assembly and copied with MakeClone,
 * while ExpressConnectEvent is copied field by field with its copy constructor.
 */
namespace ExpressConnectApi
{
    public class ExpressConnectEvent
    {
        public ExpressConnectEvent() { }
        /// <summary>
        /// Copies all ten properties; since strings are immutable and evtState is a value, the copy
        /// shares nothing changeable with other. A null other throws NullReferenceException.
        /// </summary>
        public ExpressConnectEvent(ExpressConnectEvent other)
        {
            evtNamespace = other.evtNamespace;
            evtCategory = other.evtCategory;
            evtType = other.evtType;
            evtTimestamp = other.evtTimestamp;
            evtState = other.evtState;
            evtData1 = other.evtData1;
            evtData2 = other.evtData2;
            evtData3 = other.evtData3;
            evtData4 = other.evtData4;
            evtData5 = other.evtData5;
        }

        public string evtNamespace { get; set; }
        public string evtCategory { get; set; }
        public string evtType { get; set; }
        public string evtTimestamp { get; set; }
        public bool evtState { get; set; }
        public string evtData1 { get; set; }
        public string evtData2 { get; set; }
        public string evtData3 { get; set; }
        public string evtData4 { get; set; }
        public string evtData5 { get; set; }

        /// <summary>
        /// Starts with the same text as FQN() and then adds the state and the five data fields;
        /// null fields concatenate as empty, so namespace A, category B, type C, state true and
        /// only evtData1 "x" give "A.B.C.True:x,,,,".
        /// </summary>
        public override string ToString() => evtNamespace + "." + evtCategory + "." + evtType + "." + evtState.ToString() + ":" +
            evtData1 + "," + evtData2 + "," + evtData3 + "," + evtData4 + "," + evtData5;

        /// <summary>
        /// Ends with a trailing dot, so A, B, C give "A.B.C."; it leaves out evtState and the data
        /// fields that ToString adds.
        /// </summary>
        public string FQN() => evtNamespace + "." + evtCategory + "." + evtType + ".";
    }
    public class Candidate
    {
        public string ssid { get; }
        public string bssid { get; }
        public string band { get; }
        public string score { get; }
        public string lq { get; }
        public string cat { get; }
        public string auto { get; }
        public string scanned { get; }
        public string load { get; }
        public string channel { get; }
        public string classStr { get; }
        public string security { get; }
        public string mumimo { get; }
        public string channelwidths { get; }
        public string corporate { get; }
        public string coint { get; }

        /// <summary>
        /// Internal, so code outside this assembly gets Candidates only from the API and, with
        /// get-only properties, can't change them.
        /// </summary>
        internal Candidate(string ssid_, string bssid_, string band_, string score_, string lq_,
            string cat_, string auto_, string scanned_, string load_, string channel_, string classStr_,
            string security_, string mumimo_, string channelWidths_, string corporate_, string coint_)
        {
            ssid = ssid_; bssid = bssid_; band = band_; score = score_; lq = lq_; cat = cat_;
            auto = auto_; scanned = scanned_; load = load_; channel = channel_; classStr = classStr_;
            security = security_; mumimo = mumimo_; channelwidths = channelWidths_; corporate = corporate_;
            coint = coint_;
        }

        /// <summary>
        /// Passes every field back in constructor order, giving a separate Candidate with the same
        /// sixteen values.
        /// </summary>
        public Candidate MakeClone() => new Candidate(ssid, bssid, band, score, lq, cat,
            auto, scanned, load, channel, classStr, security, mumimo, channelwidths, corporate, coint);
    }

    /// <summary>
    /// The type IAPS uses for ScoreConfiguration and DefaultScoreConfiguration; all six limits are
    /// unsigned, so none can be negative.
    /// </summary>
    public class ScoreConfigParameterSet
    {
        public uint SQMax { get; set; }
        public uint PNMax { get; set; }
        public uint MUMIMOMax { get; set; }
        public uint MBPSBumpMax { get; set; }
        public uint QBSSBumpMax { get; set; }
        public uint NOISEMax { get; set; }
    }

    public class DenylistEntry
    {
        public DenylistEntry(string ssid_, string bssid_)
        {
            this.ssid = ssid_;
            this.bssid = bssid_;
        }
        public string ssid { get; }
        public string bssid { get; }
    }

    public class AllowlistEntry
    {
        public AllowlistEntry(string ssid_, string bssid_)
        {
            this.ssid = ssid_;
            this.bssid = bssid_;
        }
        public string ssid { get; }
        public string bssid { get; }
    }

    public class TelemtrySummaryStats
    {
        public string Timestamp { get; set; }
        public uint NumberOfTimes_PrioritizedData { get; set; }
        public uint NumberOfTimes_VoiceModeWithData { get; set; }
        public uint NumberOfTimes_TrafficShapedData { get; set; }
        public uint NumberOfTimes_SwitchedToBetterAP { get; set; }
        public uint NumberOfTimes_SwitchedToBetterNetwork { get; set; }
    }

    public class Diag1
    {
        public string blast { get; set; }
        public string apscore { get; set; }
        public string adapterclass { get; set; }
        public string apclass { get; set; }
        public string status { get; set; }
    }
}
