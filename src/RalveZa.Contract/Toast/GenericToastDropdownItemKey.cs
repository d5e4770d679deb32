namespace RalveZa.Contract.Toast
{
    /// <summary>
    /// The ids of the items of the suppression dropdown
    /// </summary>
    public enum GenericToastDropdownItemKey
    {
        ContinueToDisplayThisMessage,
        DoNotDisplayThisMessage
    }
}
