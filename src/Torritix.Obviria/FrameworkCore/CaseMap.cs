using System.Collections.Generic;


namespace Torritix.Obviria.FrameworkCore
{
    /// <summary>
    ///     Maps each of the given items to its position, so that a <c>switch</c> can branch on it; -1 for any other item.
    /// </summary>
    public sealed class CaseMap<T>
    {

        readonly Dictionary<T, int> _Cases = new Dictionary<T, int>();

        public CaseMap(params T[] items)
        {

            for (int i = 0; i < items.Length; ++i)
            {
                _Cases[items[i]] = i;
            }

        }

        public int this[T item]
        {
            get
            {

                return item != null && _Cases.TryGetValue(item, out int index) ? index : -1;

            }
        }

    }

}
