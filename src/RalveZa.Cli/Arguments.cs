using System.Collections.Generic;
using System.Linq;
using RalveZa.Cli.Exceptions;

namespace RalveZa.Cli
{
    /// <summary>
    /// This is a static class called Arguments with methods to parse commands from a given array of strings.
    /// </summary>
    internal static class Arguments
    {
        private const string COMMAND_IDENTIFIER = "/";
        private const string OPTION_IDENTIFIER = "-";

        /// <summary>
        /// Parses the commands from the given array of strings.
        /// </summary>
        /// <param name="args">An array of strings.</param>
        /// <returns>Returns a list of CommandInfo.</returns>
        /// <exception cref="NoCommandProvidedException">It throws a NoCommandProvidedException when the given args array contains no commands.</exception>
        /// <exception cref="InvalidCommandSyntaxException">It throws a InvalidCommandSyntaxException when the given args array begins without a command identifier.</exception>
        public static List<CommandInfo> ParseCommands(string[] args)
        {
            // Merge the elements of the array with FullStop to the previous one
            List<string> modifiedArgs = new List<string>();
            // Arguments starting with "." are appended to the previous one, so ["/get", "-name=a",
            // ".b"] becomes ["/get", "-name=a.b"]. A leading "." argument has nothing to join and
            // is kept as its own element.
            foreach (string arg in args)
            {
                if (arg.StartsWith(".") && modifiedArgs.Count > 0)
                {
                    // The text is joined with no separator, so the "." itself becomes the joint.
                    modifiedArgs[modifiedArgs.Count - 1] += arg;
                }
                else
                {
                    // Checking for duplicate only for global commands, duplicates between commands and options are checked in other methods.
                    if (modifiedArgs.Contains(arg))
                    {
                        // The whole argument is compared case-sensitively, so "-name=a" and
                        // "-Name=a" both pass here and are caught later by the lower-cased key
                        // check.
                        throw new InvalidCommandSyntaxException("Argument " + arg + " is provided more than once.");
                    }
                    modifiedArgs.Add(arg);
                }
            }

            // This is only reached with an empty args array, because any first argument is always
            // added.
            if (modifiedArgs.Count == 0)
            {
                throw new NoCommandProvidedException();
            }

            // SplitArgs relies on element 0 starting with "/" so that every group begins with a
            // command.
            if (!modifiedArgs[0].StartsWith(COMMAND_IDENTIFIER))
            {
                throw new InvalidCommandSyntaxException("The first argument is not started with '/'.");
            }

            // A separate argument that starts with "/", such as a value written as "/x", counts as
            // a second command and is rejected here.
            var splitCmdData = SplitArgs(modifiedArgs.ToArray(), COMMAND_IDENTIFIER);
            if (splitCmdData.Count > 1)
            {
                throw new InvalidCommandSyntaxException("Multiple commands are not supported.");
            }

            // At this point there is exactly one group, so the list holds one CommandInfo.
            return splitCmdData.Select(GetCommandInfo).ToList();
        }
        
        private static CommandInfo GetCommandInfo(string[] cmdData)
        {
            CommandInfo cmdInfo = new CommandInfo();
            if (!cmdData[0].StartsWith(COMMAND_IDENTIFIER))
            {
                throw new InvalidCommandSyntaxException("The first argument is not started with '/'.");
            }

            // The command keeps its case ("/Get" gives "Get"), unlike option keys, which are
            // lower-cased below.
            cmdInfo.Command = cmdData[0].Substring(COMMAND_IDENTIFIER.Length);

            // CommandOption stays null rather than empty when no options follow. Callers use null
            // to mean "no options given".
            if (cmdData.Length == 1)
            {
                return cmdInfo;
            }

            List<string> opts = cmdData.Skip(1).ToList();

            if (!opts.All(x => { return x.StartsWith(OPTION_IDENTIFIER); }))
            {
                throw new InvalidOptionSyntaxException("All arguments shall start with '-' for the options.");
            }

            cmdInfo.CommandOption = new Dictionary<string, string>();

            // "-name=a" splits to ["-name", "a"]; "-name" gives one part and a null value;
            // "-name=" gives an empty-string value. Verify treats null and empty differently.
            foreach (string[] opt in opts.Select(option => option.Split('=')))
            {
                if (opt.Length > 2)
                {
                    throw new InvalidOptionSyntaxException("Arguments shall not contain more than one '='");
                }

                // Only one "-" is removed, so "--x" yields the key "-x".
                string optKey = opt[0].Substring(OPTION_IDENTIFIER.Length);

                // Keys are stored lower-case, so "-Name" and "-name" count as duplicates.
                if (!cmdInfo.CommandOption.ContainsKey(optKey.ToLowerInvariant()))
                {
                    cmdInfo.CommandOption.Add(optKey.ToLowerInvariant(), opt.Length == 1 ? null : opt[1]);
                }
                else
                {
                    throw new InvalidOptionSyntaxException("Option " + optKey + " is provided more than once.");
                }
            }

            return cmdInfo;
        }

        // When we find an array element starting with the split character, count the total number of elements in the array
        // starting with this element until the next split character element is reached.
        // Break the given array into individual arrays each starting with an element containing a first character as splitChar and
        // index as the number of elements counted above and adding it to a List as a string array.
        // Repeat this process until the index reaches the last element in the given array.
        // When we find an array element starting with the split character and this happens to be the last element in the given array,
        // add this element as a string array in the List.
        private static List<string[]> SplitArgs(string[] givenArgs, string splitChar)
        {
            // Example: ["/a", "-x", "/b"] gives split indexes [0, 2] and groups [["/a", "-x"],
            // ["/b"]].
            List<string[]> splitArgArray = new List<string[]>();

            // Get all the index of the splitChar and represent them
            // eg: [1,3,5]
            int[] splitCharIndexArray = givenArgs.Select((value, index) => value.StartsWith(splitChar) ? index : -1).Where(index => index != -1).ToArray();

            // splitArgs shrinks after each group, so the current group always starts at index 0.
            // The counts come from gaps between indexes in the original array.
            string[] splitArgs = givenArgs;
            // Handle the result when there is only one splitChar
            // when there are more than one splitChar
            for (int index = 0; index < splitCharIndexArray.Length; index++)
            {
                // When splitChar given /version, the result is ["/version"]
                // When splitChar given /app -info -details, the result is [["/app", "-info", "-details"]]
                if ((index + 1) < splitCharIndexArray.Length)
                {
                    // Deduct the current element index from the next element index
                    int count = splitCharIndexArray[index + 1] - splitCharIndexArray[index];

                    // Get the new index -> substring from current element to the first occurrence of the next element to get the command and options
                    splitArgArray.Add(splitArgs.Take(count).ToArray());

                    // Moving forward to the next iteration
                    // Since we are dropping the first element each time, we should call the function with the splitCharIndex = 0
                    splitArgs = RemoveElements(splitArgs, 0, count);
                }
                else if ((index + 1) == splitCharIndexArray.Length)
                {
                    // The last command takes everything that remains.
                    splitArgArray.Add(splitArgs);
                }
            }

            return splitArgArray;
        }

        /// <summary>
        /// SplitArgs always passes a start index of 0 and a positive length, so only the first
        /// branch is used there. It drops the first length elements.
        /// </summary>
        private static string[] RemoveElements(string[] args, int startIndex, int length)
        {
            if (length > 0)
            {
                return args.TakeWhile((x, ind) => { return ind < startIndex; }).Concat(args.Skip(startIndex + length)).ToArray();
            }

            return args.TakeWhile((x, ind) => { return ind < (startIndex + length + 1); }).Concat(args.Skip(startIndex + 1)).ToArray();
        }
    }
}
