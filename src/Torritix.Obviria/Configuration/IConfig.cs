namespace Torritix.Obviria.Configuration
{
    /// <summary>
    ///     Marks a configuration class (<see cref="Config{TSelf}" />).
    /// </summary>
    public interface IConfig
    {
    }

}
