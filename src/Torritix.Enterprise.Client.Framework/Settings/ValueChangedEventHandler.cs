namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Event handler signature for value-changed notifications, taking a sender and
    /// ValueChangedEventArgs.
    /// </summary>
    public delegate void ValueChangedEventHandler(object sender, ValueChangedEventArgs e);
}
