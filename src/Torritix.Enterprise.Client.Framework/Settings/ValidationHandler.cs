namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Validation callback on an untyped value; its nullable bool allows null as an answer besides
    /// true and false.
    /// </summary>
    internal delegate bool? ValidationHandler(object value);
}
