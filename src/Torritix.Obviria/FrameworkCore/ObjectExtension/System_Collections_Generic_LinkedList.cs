using System.Collections.Generic;


namespace Torritix.Obviria.FrameworkCore.ObjectExtension
{
    public static class System_Collections_Generic_LinkedList
    {

        /// <summary>
        ///     The nodes of the list from first to last.
        /// </summary>
        public static IEnumerable<LinkedListNode<T>> GetForwardEnumerable<T>(this LinkedList<T> list)
        {

            for (var node = list.First; node != null; node = node.Next)
            {

                yield return node;

            }

        }

    }

}
