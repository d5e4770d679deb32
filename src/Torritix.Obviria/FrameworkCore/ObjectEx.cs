namespace Torritix.Obviria.FrameworkCore
{
    public static class ObjectEx
    {

        /// <summary>
        ///     Combines the hash codes of the given values (a null value counts as 0).
        /// </summary>
        public static int CombineHashCode(params object[] values)
        {

            int hash = 17;

            foreach (object value in values)
            {

                hash = unchecked(hash * 31 + (value?.GetHashCode() ?? 0));

            }

            return hash;

        }

    }

}
