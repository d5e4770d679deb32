namespace ExpressConnectApi
{
    public partial class ExpressConnect
    {
        /// <summary>
        /// Argument of <see cref="Bye"/>: how the client leaves the service.
        /// </summary>
        public enum STATE_WHEN_EC_DIED
        {
            NOT_TERMINATED = 0,
            TERMINATED_BY_OPTIMIZER = 1
        }

        /// <summary>
        /// Values of <see cref="RalveZaMode"/> (0 is off).
        /// </summary>
        public enum DO_MODE
        {
            MODE_SERVER = 1
        }
    }
}
