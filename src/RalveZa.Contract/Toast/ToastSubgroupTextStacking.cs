namespace RalveZa.Contract.Toast
{
    /// <summary>
    /// The vertical alignment of the texts of a subgroup
    /// </summary>
    public enum ToastSubgroupTextStacking
    {
        Default,
        Top,
        Center,
        Bottom
    }
}
