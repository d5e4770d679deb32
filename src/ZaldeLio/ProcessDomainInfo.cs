/*
 * Holds one process or domain entry: its identity, rule settings, bandwidth limits, the latest
 * bandwidth readings and a running series of latency samples. The full constructor stores live
 * values and seeds each latency list with one sample, the short one fills unset numbers with -1
 * and leaves the latency lists empty, and the copy constructor builds fresh snapshot and list
 * objects from another entry instead of sharing its references. UpdateBandwidthAndLatency then
 * changes the existing snapshot objects in place and appends to the latency lists, so anything
 * holding those objects sees the new values.
 */
namespace ZaldeLio
{
    using MibeNo;

    class ProcessDomainInfo : IProcessDomainInfo
    {
        //--------------------------------------------------------------------------------
        // Don't want to make this constructor public by default, but rather 
        // through a Factory method.
        internal ProcessDomainInfo(string strName, string strCategory, string strDescription, string strImagePath,
                                        ProcessDomainType type, bool bActive, int iNetworkInterfaceInfoID, bool bHidden, bool bPinned,
                                        RuleState eRuleState, int iPriority, int iBandwidthLimitUp, int iBandwidthLimitDown,
                                        long lCurrentBandwidthUsageUp, long lCurrentBandwidthUsageDown, long lCurrentBandwidthDroppedUp, long lCurrentBandwidthDroppedDown, long lAverageLatencyUp, long lAverageLatencyDown)
        {
            Name = strName;
            Category = strCategory;
            Description = strDescription;
            ImagePath = strImagePath;
            Type = type;
            Active = bActive;
            NetworkInterfaceInfoID = iNetworkInterfaceInfoID;
            Hidden = bHidden;
            Pinned = bPinned;
            RuleState = eRuleState;
            Priority = iPriority;
            BandwidthLimitUp = iBandwidthLimitUp;
            BandwidthLimitDown = iBandwidthLimitDown;
            BandwidthUp = new BandwidthSnapshot();
            BandwidthDown = new BandwidthSnapshot();
            BandwidthDroppedUp = new BandwidthSnapshot();
            BandwidthDroppedDown = new BandwidthSnapshot();
            BandwidthUp.Bandwidth = lCurrentBandwidthUsageUp;
            BandwidthDown.Bandwidth = lCurrentBandwidthUsageDown;
            BandwidthDroppedUp.Bandwidth = lCurrentBandwidthDroppedUp;
            BandwidthDroppedDown.Bandwidth = lCurrentBandwidthDroppedDown;
            // Both latency lists are built with the same arguments as in the other two
            // constructors, so entries made by any constructor behave alike when samples are
            // added.
            AverageLatencyUp = new NumberList(6, false);
            AverageLatencyDown = new NumberList(6, false);
            // Add the data coming in as the first item in the list.
            AverageLatencyUp.Add(lAverageLatencyUp);
            AverageLatencyDown.Add(lAverageLatencyDown);
        }

        /// <summary>
        /// Used for entries known only by name, category and type, with no live readings yet:
        /// Active is false, the interface ID is -1 and all four bandwidth readings start at 0.
        /// </summary>
        internal ProcessDomainInfo(string strName, string strCategory, 
                                        ProcessDomainType type, bool bHidden = false, bool bPinned = false,
                                         int iPriority = -1, int iBandwidthLimitUp = -1, int iBandwidthLimitDown = -1)
        {
            Name = strName;
            Category = strCategory;
            Description = "";
            ImagePath = "";
            Type = type;
            Active = false;
            NetworkInterfaceInfoID = -1;
            Hidden = bHidden;
            Pinned = bPinned;
            // Casts -1 to the enum, matching the -1 given to the interface ID, priority and limits
            // when they are not set.
            RuleState = (RuleState)(-1);
            Priority = iPriority;
            BandwidthLimitUp = iBandwidthLimitUp;
            BandwidthLimitDown = iBandwidthLimitDown;
            BandwidthUp = new BandwidthSnapshot();
            BandwidthDown = new BandwidthSnapshot();
            BandwidthDroppedUp = new BandwidthSnapshot();
            BandwidthDroppedDown = new BandwidthSnapshot();
            BandwidthUp.Bandwidth = 0;
            BandwidthDown.Bandwidth = 0;
            BandwidthDroppedUp.Bandwidth = 0;
            BandwidthDroppedDown.Bandwidth = 0;
            AverageLatencyUp = new NumberList(6, false);
            // Unlike the full constructor, no sample is added here, so the first
            // UpdateBandwidthAndLatency call supplies each list's first item.
            AverageLatencyDown = new NumberList(6, false);
        }

        /// <summary>
        /// Each bandwidth member of rhs must really be a BandwidthSnapshot, or the casts below
        /// throw InvalidCastException, since the setters accept any IBandwidthSnapshot.
        /// </summary>
        internal ProcessDomainInfo(IProcessDomainInfo rhs)
        {
            Name = rhs.Name;
            Category = rhs.Category;
            Description = rhs.Description;
            ImagePath = rhs.ImagePath;
            Type = rhs.Type;
            Active = rhs.Active;
            NetworkInterfaceInfoID = rhs.NetworkInterfaceInfoID;
            Hidden = rhs.Hidden;
            Pinned = rhs.Pinned;
            RuleState = rhs.RuleState;
            Priority = rhs.Priority;
            BandwidthLimitUp = rhs.BandwidthLimitUp;
            BandwidthLimitDown = rhs.BandwidthLimitDown;
            // A new snapshot is built from the source's, so later in-place updates on this copy do
            // not write into rhs's snapshot objects.
            BandwidthUp = new BandwidthSnapshot((BandwidthSnapshot)rhs.BandwidthUp);
            BandwidthDown = new BandwidthSnapshot((BandwidthSnapshot)rhs.BandwidthDown);
            BandwidthDroppedUp = new BandwidthSnapshot((BandwidthSnapshot)rhs.BandwidthDroppedUp);
            BandwidthDroppedDown = new BandwidthSnapshot((BandwidthSnapshot)rhs.BandwidthDroppedDown);
            AverageLatencyUp = new NumberList(rhs.AverageLatencyUp);
            AverageLatencyDown = new NumberList(rhs.AverageLatencyDown);
        }

        //--------------------------------------------------------------------------------
        // IProcessDomainInfo
        public string Name { get; set; }
        public string Category { get; set; }
        public string Description { get; set; }
        public string ImagePath { get; set; }
        public ProcessDomainType Type { get; set; }
        public bool Active { get; set; }
        public int NetworkInterfaceInfoID { get; set; }
        public bool Hidden { get; set; }
        public bool Pinned { get; set; }
        public RuleState RuleState { get; set; }
        public int Priority { get; set; }
        public int BandwidthLimitUp { get; set; }
        public int BandwidthLimitDown { get; set; }
        /// <summary>
        /// The constructors always assign these, but the setters can replace them;
        /// UpdateBandwidthAndLatency writes through whatever object is held here and throws if one
        /// is null.
        /// </summary>
        public IBandwidthSnapshot BandwidthUp { get; set; }
        public IBandwidthSnapshot BandwidthDown { get; set; }
        public IBandwidthSnapshot BandwidthDroppedUp { get; set; }
        public IBandwidthSnapshot BandwidthDroppedDown { get; set; }

        public NumberList AverageLatencyUp { get; set; }
        public NumberList AverageLatencyDown { get; set; }

        //--------------------------------------------------------------------------------
        public override string ToString()
        {
            // Name comes first, then each snapshot's own ToString, for example "svc - Rate Up:Down
            // a:b" where a and b are the up and down snapshot texts.
            return string.Format("{0} - Rate Up:Down {1}:{2}", Name, BandwidthUp, BandwidthDown); 
        }

        /// <summary>
        /// Overwrites the four bandwidth readings but appends the latency values. For example,
        /// after the short constructor and Update(100, 200, 3, 4, 5, 7), BandwidthUp reads 100,
        /// BandwidthDroppedDown reads 4, and Add(5) has been the first call on AverageLatencyUp.
        /// </summary>
        public void UpdateBandwidthAndLatency(long lCurrentBandwidthUsageUp, long lCurrentBandwidthUsageDown, long lCurrentBandwidthDroppedUp, long lCurrentBandwidthDroppedDown, long lAverageLatencyUp, long lAverageLatencyDown)
        {
            BandwidthUp.Bandwidth = lCurrentBandwidthUsageUp;
            BandwidthDown.Bandwidth = lCurrentBandwidthUsageDown;
            BandwidthDroppedUp.Bandwidth = lCurrentBandwidthDroppedUp;
            BandwidthDroppedDown.Bandwidth = lCurrentBandwidthDroppedDown;
            AverageLatencyUp.Add(lAverageLatencyUp);
            AverageLatencyDown.Add(lAverageLatencyDown);
        }

    }
    //--------------------------------------------------------------------------------
}
