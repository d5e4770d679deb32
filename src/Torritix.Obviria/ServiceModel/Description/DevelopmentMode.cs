namespace Torritix.Obviria.ServiceModel.Description
{
    /// <summary>
    ///     Whether the program runs in development mode (faults then carry the details of exceptions).
    /// </summary>
    public sealed class DevelopmentMode
    {

        public bool IsEnabled { get; }

        public DevelopmentMode(bool isEnabled)
        {

            IsEnabled = isEnabled;

        }

    }

}
