using MibeNo;

namespace ZaldeLio
{
    /// <summary>
    /// Class to implement IGlobalManager
    /// </summary>
    internal class GlobalManager : IGlobalManager
    {
        /// <summary>
        /// Static, so the flag is shared by every GlobalManager in the process, and by every
        /// PrivoTia that creates one. It starts as true until something sets it.
        /// </summary>
        internal static bool _RivetOnly { get; set; } = true;

        #region IGlobalManager

        /// <summary>
        /// Gets or sets the rivet only flag (shared by all instances)
        /// </summary>
        public bool RivetOnly
        {
            get
            {
                // Reads the shared static, not per-instance state.
                return _RivetOnly;
            }
            set
            {
                // A write here is seen immediately by all other GlobalManager instances. Nothing
                // synchronises concurrent writers.
                _RivetOnly = value;
            }
        }
        #endregion

    }
}
