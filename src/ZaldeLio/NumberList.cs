/*
 * Keeps a bounded window of long values with a running sum, guarded by one lock. Add appends
 * values at the end and Insert puts a value at the front. The list is then trimmed from the
 * opposite end back to the maximum count, and each removed value is subtracted from the sum.
 * Readers get copies or single values under the same lock. An optional mode refills the list with
 * zeros on creation and on clearing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using static System.Diagnostics.Debug;
using System.Linq;

namespace ZaldeLio
{
    public class NumberList
    {
        /// <summary>
        /// Maximum number of values kept; with 0, each added value is trimmed away at once.
        /// </summary>
        protected int           _iMaxNumbers;
        protected List<long>    _listNumbers = new List<long>();
        /// <summary>
        /// Running total of the values held, kept current on each add, insert and trim so Sum does
        /// not rescan the list.
        /// </summary>
        protected long          _lSum;
        protected bool          _bInitializeEmptyToZero;
        private readonly object _oLockThis = new object();
        #region Constructors/Destructor
        public NumberList(NumberList rhs)
        {
            lock (_oLockThis)
            {
                _listNumbers = new List<long>(rhs._listNumbers);
                _iMaxNumbers = rhs._iMaxNumbers;
                _lSum = rhs._lSum;
                _bInitializeEmptyToZero = rhs._bInitializeEmptyToZero;
            }
        }
        public NumberList(int iMaxNumbers, bool bInitializeEmptyToZero = false)
        {
            lock (_oLockThis)
            {
                _iMaxNumbers = iMaxNumbers;
                _bInitializeEmptyToZero = bInitializeEmptyToZero;
                if (_bInitializeEmptyToZero)
                {
                    // Fills the window with _iMaxNumbers zeros, so Average is taken over a full
                    // window from the start.
                    InitializeWithZeros();
                }
            }
        }
        #endregion
        #region Private helpers
        protected void Trim()
        {
            TrimFront();
        }
        protected void TrimFront()
        {
            // The lock is re-entrant for the same thread, so Add and Insert can call these helpers
            // while they already hold it.
            lock (_oLockThis)
            {
                while (_listNumbers.Count() > _iMaxNumbers)
                {
                    _lSum -= _listNumbers[0];
                    _listNumbers.RemoveAt(0);
                }
            }
        }
        protected void TrimBack()
        {
            lock (_oLockThis)
            {
                while (_listNumbers.Count() > _iMaxNumbers)
                {
                    _lSum -= _listNumbers[_listNumbers.Count - 1];
                    _listNumbers.RemoveAt(_listNumbers.Count - 1);
                }
            }
        }
        private void InitializeWithZeros()
        {
            lock (_oLockThis)
            {
                for (var i = 0; i < _iMaxNumbers; i++)
                {
                    Add(0);
                }
            }
        }
        #endregion Private helpers

        public void Clear()
        {
            lock (_oLockThis)
            {
                _listNumbers.Clear();
                if (_bInitializeEmptyToZero)
                {
                    InitializeWithZeros();
                }
                _lSum = 0;
            }
        }
        public void Add(List<long> listNumbers)
        {
            lock (_oLockThis)
            {
                _listNumbers.AddRange(listNumbers);
                TrimFront();
                _lSum += listNumbers.Sum();
            }
        }
        public void Add(long lNumber)
        {
            lock (_oLockThis)
            {
                _listNumbers.Add(lNumber);
                // Trimming runs before the new value is added to the sum, and the arithmetic still
                // comes out right. With a window of 3 holding 1, 2, 3 (sum 6), adding 4 removes 1
                // (sum 5) and then adds 4 (sum 9 = 2+3+4).
                TrimFront();
                _lSum += lNumber;
            }
        }
        public void Insert(long lNumber)
        {
            lock (_oLockThis)
            {
                // The value goes to the front and trimming drops from the back, so afterwards
                // Oldest, not Newest, returns it.
                _listNumbers.Insert(0, lNumber);
                TrimBack();
                _lSum += lNumber;
            }
        }
        public long Newest()
        {
            var lNewest = 0L;
            lock (_oLockThis)
            {
                if (_listNumbers.Count() > 0)
                {
                    lNewest = _listNumbers.Last();
                }
            }
            return lNewest;
        }
        public List<long> Newest(int iCount)
        {
            var listNewest = new List<long>();
            lock (_oLockThis)
            {
                // When fewer than iCount values are held, an empty list comes back rather than a
                // partial one.
                if (_listNumbers.Count() >= iCount)
                {
                    listNewest = _listNumbers.GetRange(_listNumbers.Count() - iCount, iCount);
                }
            }
            return listNewest;
        }
        public long Oldest()
        {
            var lOldest = 0L;
            lock (_oLockThis)
            {
                if (_listNumbers.Count() > 0)
                {
                    lOldest = _listNumbers.First();
                }
            }
            return lOldest;
        }
        public List<long> Oldest(int iCount)
        {
            var listOldest = new List<long>();
            lock (_oLockThis)
            {
                if (_listNumbers.Count() >= iCount)
                {
                    listOldest = _listNumbers.GetRange(0, iCount);
                }
            }
            return listOldest;
        }
        public int Count
        {
            get
            {
                lock (_oLockThis)
                {
                    return _listNumbers.Count();
                }
            }
        }
        public List<long> GetList()
        {
            lock (_oLockThis)
            {
                return new List<long>(_listNumbers);
            }
        }
        public long Average()
        {
            var lAverage = 0L;
            lock (_oLockThis)
            {
                if (_listNumbers.Count() > 0)
                {
                    // The mean is computed as a double and truncated toward zero: 1, 2 and 2 give
                    // 1.
                    lAverage = (long)_listNumbers.Average();
                }
            }
            return lAverage;
        }
        public long Sum()
        {
            return _lSum;
        }
    }
}
