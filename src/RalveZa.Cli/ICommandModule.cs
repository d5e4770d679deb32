using System.Collections.Generic;

namespace RalveZa.Cli
{
    /// <summary>
    /// Contract that selects the command action to run from a dictionary of string options.
    /// </summary>
    internal interface ICommandModule
    {
        ICommandAction GetCommandAction(Dictionary<string, string> commandOptions);
    }
}
