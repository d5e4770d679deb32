namespace RalveZa.Contract.Toast
{
    /// <summary>
    /// The ids of the buttons of generic toasts, returned in the user's action
    /// </summary>
    public enum GenericToastAction
    {
        Suppression,
        RestartLater,
        RestartNow,
        FindOutMore,
        Open_Optimizer_OOBE_Dialog,
        Open_Optimizer_GUI,
        ViewAnalyticsSummary,
        ViewAnalyticsReports,
        ReceiveData,
        OptimizerOnboarding
    }
}
