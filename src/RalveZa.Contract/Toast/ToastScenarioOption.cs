namespace RalveZa.Contract.Toast
{
    /// <summary>
    /// The scenario of a toast, which sets how it behaves on screen
    /// </summary>
    public enum ToastScenarioOption
    {
        Default,
        Reminder,
        Alarm,
        IncomingCall
    }
}
