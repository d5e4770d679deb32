namespace RalveZa.Plugin.DiscreteGraphicsPlugin
{
    /// <summary>
    /// A driver setting of a discrete graphic card, exposed as a plugin setting
    /// </summary>
    internal interface IKnob
    {
        KnobType GetKnobType();

        object GetValue();

        bool SetValue(object value);

        string GetName();

        string GetDescription();

        string[] GetSupportedValues();

        bool IsInternal();

        bool IsReadOnly();
    }
}
