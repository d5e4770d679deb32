namespace RalveZa.Contract.Toast
{
    /// <summary>
    /// The texts of the toasts; a toast carries the name of its text, which the toast app shows in the user's language
    /// </summary>
    public static class ToastResources
    {
        public const string Toast_DO_Discoverability_Description = "Discover what Optimizer can do for you.";

        public const string Toast_DO_Discoverability_Button1 = "Find out more";

        public const string Toast_ProximityWalAwareness_Description = "Walk Away Lock is on: your PC locks when you walk away.";
    }
}
