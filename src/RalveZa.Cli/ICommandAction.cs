/*
 * Contract for a command: check its options, run it to get a ReturnCodes value, and give help
 * text.
 */
using System.Collections.Generic;

namespace RalveZa.Cli
{
    internal interface ICommandAction
    {
        ReturnCodes DoAction();
        bool Verify(IReadOnlyDictionary<string, string> commandOptions);
        string Help();
    }
}
