/*
 * Pairs a culture-independent value with its display text and gives the pair value equality: two
 * instances are equal only when both the value and the text match. Both parts are serialized as a
 * data contract.
 */
using System;
using System.Runtime.Serialization;

using Torritix.Obviria.FrameworkCore;

namespace RalveZa.Contract
{
    [DataContract(Name = "DisplayableValue")]
    [Serializable]
    public struct DisplayableValue<T>
    {
        private T _Invariant;

        private string _Localized;

        [DataMember(Name = "Invariant")]
        public T Invariant
        {
            get { return _Invariant; }
            private set { _Invariant = value; }
        }

        [DataMember(Name = "Localized")]
        public string Localized
        {
            get { return _Localized; }
            private set { _Localized = value; }
        }

        /// <summary>
        /// The display text falls back to the value's ToString, so invariant must not be null here.
        /// </summary>
        public DisplayableValue(T invariant)
        {
            _Invariant = invariant;
            _Localized = invariant.ToString();
        }

        public DisplayableValue(T invariant, string localized)
        {
            _Invariant = invariant;
            _Localized = localized;
        }

        /// <summary>
        /// Hashes both parts, matching Equals, which compares both.
        /// </summary>
        public override int GetHashCode()
        {
            return ObjectEx.CombineHashCode(_Invariant, _Localized);
        }

        public override bool Equals(object obj)
        {
            if (obj is DisplayableValue<T>)
            {
                DisplayableValue<T> displayableValue = (DisplayableValue<T>)obj;
                if (object.Equals(_Invariant, displayableValue._Invariant))
                {
                    return object.Equals(_Localized, displayableValue._Localized);
                }
            }

            return false;
        }

        public override string ToString()
        {
            // A default instance prints "null (null)"; Invariant 5 with Localized "five" prints "5
            // (five)".
            string invariant = (_Invariant != null) ? _Invariant.ToString() : "null";
            string localized = (_Localized != null) ? _Localized : "null";
            return $"{invariant} ({localized})";
        }

        public static bool operator ==(DisplayableValue<T> left, DisplayableValue<T> right)
        {
            // object.Equals boxes both operands and calls the overridden Equals, so == performs
            // the same two-part comparison.
            return object.Equals(left, right);
        }

        public static bool operator !=(DisplayableValue<T> left, DisplayableValue<T> right)
        {
            return !object.Equals(left, right);
        }
    }
}
