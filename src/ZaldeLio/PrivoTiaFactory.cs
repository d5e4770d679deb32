namespace ZaldeLio
{
    /// <summary>
    /// Factory to create IPrivoTia instances
    /// </summary>
    public class PrivoTiaFactory
    {
        /// <summary>
        /// Creates an IPrivoTia
        /// </summary>
        /// <returns>returns the created IPrivoTia</returns>
        public static IPrivoTia CreateService()
        {
            // Each call creates a new instance, which adds another subscription to the static
            // connection event.
            return new PrivoTia();
        }
    }
}
