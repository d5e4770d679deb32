/*
 * Keeps the two most recent readings of a cumulative counter, each stamped with local time when
 * stored, and derives a per-second rate from them. Each set of Bandwidth shifts the current
 * reading into the previous slot, stamps the new one and drops any explicitly set Rate, so Rate
 * falls back to computing from the two readings.
 */
using System;

namespace ZaldeLio
{
    internal struct BandwidthSnapshotData
    {
        private long _lBandwidth;
        public DateTime DateTimeSnapshot { get; private set; }
        public long Bandwidth
        {
            get { return _lBandwidth; }
            set
            {
                _lBandwidth = value;
                DateTimeSnapshot = DateTime.Now;
            }
        }
    }
    internal class BandwidthSnapshot : IBandwidthSnapshot
    {
        private BandwidthSnapshotData _BandwidthSnapshotCurrent;
        private BandwidthSnapshotData _BandwidthSnapshotPrevious;
        /// <summary>
        /// Holds a Rate set from outside; -1 means none, so setting Rate to -1 returns it to the
        /// computed value.
        /// </summary>
        private long _lRate = -1;
        #region Constructors/Destructor
        internal BandwidthSnapshot()
        {
        }
        internal BandwidthSnapshot(BandwidthSnapshot rhs)
        {
            _BandwidthSnapshotCurrent = rhs._BandwidthSnapshotCurrent;
            _BandwidthSnapshotPrevious = rhs._BandwidthSnapshotPrevious;
            _lRate = rhs._lRate;
        }
        #endregion Constructors/Destructor
        public long Bandwidth
        {
            get { return _BandwidthSnapshotCurrent.Bandwidth; }
            set
            {
                _lRate = -1;
                // This copy must come before the write: the struct is copied by value, so the
                // previous reading keeps its old value and time.
                _BandwidthSnapshotPrevious = _BandwidthSnapshotCurrent;
                _BandwidthSnapshotCurrent.Bandwidth = value;
            }
        }
        public long Rate
        {
            get
            {
                // Stays 0 when either reading is 0, as before two readings exist, or when both
                // readings share the same timestamp.
                var lRate = 0L;
                if (_lRate != -1)
                {
                    lRate = _lRate;
                }
                else if (_BandwidthSnapshotCurrent.Bandwidth != 0 && _BandwidthSnapshotPrevious.Bandwidth != 0)
                {
                    var lBandwidthDifference = Math.Abs(_BandwidthSnapshotCurrent.Bandwidth - _BandwidthSnapshotPrevious.Bandwidth);
                    var timeSpanFromCurrentToPrevious = _BandwidthSnapshotCurrent.DateTimeSnapshot - _BandwidthSnapshotPrevious.DateTimeSnapshot;
                    if (timeSpanFromCurrentToPrevious.TotalMilliseconds > 0)
                    {
                        // For example, 1000 then 3000 taken 500 ms apart gives 2000 * 1000 / 500 =
                        // 4000 per second.
                        lRate = (long)((lBandwidthDifference * 1000) / (timeSpanFromCurrentToPrevious.TotalMilliseconds));
                    }
                }
                return lRate;
            }
            set
            {
                _lRate = value;
            }
        }
        public DateTime LastSnapshot
        {
            get { return _BandwidthSnapshotCurrent.DateTimeSnapshot; }
        }
        public override string ToString()
        {
            return Rate.ToString();
        }
    }
}
