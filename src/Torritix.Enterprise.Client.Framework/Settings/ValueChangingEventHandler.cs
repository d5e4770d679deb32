namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Event handler signature for value-changing notifications, taking a sender and
    /// ValueChangingEventArgs.
    /// </summary>
    public delegate void ValueChangingEventHandler(object sender, ValueChangingEventArgs e);
}
