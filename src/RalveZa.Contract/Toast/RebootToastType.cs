namespace RalveZa.Contract.Toast
{
    /// <summary>
    /// The friendly names of the reboot toasts
    /// </summary>
    public enum RebootToastType
    {
        RalveZaGenericRebootToast,
        RalveZaAppPerformanceRebootToast
    }
}
