/*
 * Keeps process-domain entries alive across refreshes so their bandwidth history can build up.
 * When tracking is on, each incoming list is merged into a dictionary keyed by Name. Known entries
 * are updated in place, new ones are taken in, and entries missing from the list are dropped; the
 * dictionary's values are returned instead of the input. When tracking is off, the input passes
 * through untouched, and turning tracking off empties the dictionary.
 */
namespace ZaldeLio
{
    using System.Collections.Generic;
    using System.Linq;

    internal class ProcessDomainRateTracking : IProcessDomainRateTracking
    {
        private bool _bEnableRateTracking;
        private Dictionary<string, IProcessDomainInfo> _dictionaryPDNameToProcessDomainInfo = new Dictionary<string, IProcessDomainInfo>();
        #region Private helpers
        private void ClearRateTrackingData()
        {
            _dictionaryPDNameToProcessDomainInfo.Clear();
        }
        /// <summary>
        /// Copies the new values onto the existing object instead of replacing it, so references
        /// held elsewhere stay valid. The new entry's current bandwidth readings and newest
        /// latencies go to UpdateBandwidthAndLatency. Name is not copied because it is the key.
        /// </summary>
        private void UpdateItem(IProcessDomainInfo processDomainInfoExisting, IProcessDomainInfo processDomainInfoNew)
        {
            processDomainInfoExisting.Active = processDomainInfoNew.Active;
            processDomainInfoExisting.NetworkInterfaceInfoID = processDomainInfoNew.NetworkInterfaceInfoID;
            processDomainInfoExisting.RuleState = processDomainInfoNew.RuleState;
            processDomainInfoExisting.Description = processDomainInfoNew.Description;
            processDomainInfoExisting.ImagePath = processDomainInfoNew.ImagePath;
            processDomainInfoExisting.UpdateBandwidthAndLatency
            (
                processDomainInfoNew.BandwidthUp.Bandwidth,
                processDomainInfoNew.BandwidthDown.Bandwidth,
                processDomainInfoNew.BandwidthDroppedUp.Bandwidth,
                processDomainInfoNew.BandwidthDroppedDown.Bandwidth,
                processDomainInfoNew.AverageLatencyUp.Newest(),
                processDomainInfoNew.AverageLatencyDown.Newest()
            );
            processDomainInfoExisting.Priority = processDomainInfoNew.Priority;
            processDomainInfoExisting.BandwidthLimitUp = processDomainInfoNew.BandwidthLimitUp;
            processDomainInfoExisting.BandwidthLimitDown = processDomainInfoNew.BandwidthLimitDown;
            processDomainInfoExisting.Pinned = processDomainInfoNew.Pinned;
            processDomainInfoExisting.Category = processDomainInfoNew.Category;
        }
        private void UpdateDictionaryOfKnownProcessDomainInfos(List<IProcessDomainInfo> listProcessDomainInfo)
        {
            // Starts as a copy of every known name. Each name seen in the input is struck off, so
            // what remains after the loop is exactly the set to remove.
            var dictionaryOfItemsToRemove = new Dictionary<string, IProcessDomainInfo>(_dictionaryPDNameToProcessDomainInfo);
            foreach (var processDomainInfoFromNew in listProcessDomainInfo)
            {
                var processDomainInfoExisting = (IProcessDomainInfo)null;
                // A name repeated within one input list is added on first sight and then updated
                // from the later copy, so the last occurrence's values end up on the first object.
                if (_dictionaryPDNameToProcessDomainInfo.TryGetValue(processDomainInfoFromNew.Name, out processDomainInfoExisting))
                {
                    UpdateItem(processDomainInfoExisting, processDomainInfoFromNew);
                    dictionaryOfItemsToRemove.Remove(processDomainInfoFromNew.Name);
                }
                else
                {
                    _dictionaryPDNameToProcessDomainInfo.Add(
                        processDomainInfoFromNew.Name,
                        processDomainInfoFromNew);
                }
            }
            foreach (var processDomainInfoToRemove in dictionaryOfItemsToRemove.Values)
            {
                _dictionaryPDNameToProcessDomainInfo.Remove(processDomainInfoToRemove.Name);
            }
        }
        #endregion
        public bool EnableRateTracking
        {
            get { return _bEnableRateTracking; }
            set
            {
                _bEnableRateTracking = value;
                if (!_bEnableRateTracking)
                {
                    ClearRateTrackingData();
                }
            }
        }
        public List<IProcessDomainInfo> ProcessForRate(List<IProcessDomainInfo> listProcessDomainInfo)
        {
            var listProcessDomainInfoReturn = listProcessDomainInfo;
            if (_bEnableRateTracking)
            {
                UpdateDictionaryOfKnownProcessDomainInfos(listProcessDomainInfo);
                // The returned list follows dictionary order, not input order, and its objects may
                // be earlier instances rather than the ones just passed in.
                listProcessDomainInfoReturn = _dictionaryPDNameToProcessDomainInfo.Values.ToList();
            }
            return listProcessDomainInfoReturn;
        }
    }
}
