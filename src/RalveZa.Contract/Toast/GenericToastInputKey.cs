namespace RalveZa.Contract.Toast
{
    /// <summary>
    /// The ids of the inputs of generic toasts
    /// </summary>
    public enum GenericToastInputKey
    {
        SuppressionDropdown
    }
}
