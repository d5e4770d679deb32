using System.Text;

namespace RalveZa.Cli
{
    /// <summary>
    /// This is an internal class called CommandOption, which has getters set for the Required, ValueRequired, Name, Value Description variables,
    /// and methods to get the help string and to set name, if the command is required, whether a value is required and the value description.
    /// </summary>
    internal class CommandOption
    {
        public bool Required { get; }
        public bool ValueRequired { get; }
        public string Name { get; }
        public string ValueDescription { get; }

        /// <summary>
        /// Constructor to assign Name, Required, ValueRequired, ValueDescription if given or to the default.
        /// </summary>
        /// <param name="name">Sets the Name.</param>
        /// <param name="required">Sets Required as true of false.</param>
        /// <param name="valueRequired">Sets ValueRequired as true or false.</param>
        /// <param name="valueDescription">Sets the ValueDescription.</param>
        public CommandOption(string name, bool required = true, bool valueRequired = false, string valueDescription = "")
        {
            Name = name;
            Required = required;
            ValueRequired = valueRequired;
            ValueDescription = valueDescription;
        }

        /// <summary>
        /// This method returns the help string.
        /// </summary>
        /// <returns>Returns the help string.</returns>
        public string GetHelpString()
        {
            // Example: a required option "name" with a value and description "setting name" gives
            // "-name=<setting name>"; an optional option with no value gives "[-name]". An empty
            // description falls back to "value".
            StringBuilder builder = new StringBuilder("-");
            var valueDescription = string.IsNullOrEmpty(ValueDescription) ? "value" : ValueDescription;
            builder.Append(ValueRequired ? $"{Name}=<{valueDescription}>" : Name);
            if (!Required)
            {
                return $"[{builder}]";
            }

            return builder.ToString();
        }
    }
}
