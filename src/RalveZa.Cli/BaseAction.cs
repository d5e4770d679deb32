/*
 * Shared base for command actions: a subclass's Verify checks the parsed options against its
 * CommandOptionRule and fills ParameterArray. DoAction then sends those parameters to a contract
 * method and passes the returned object to HandleResultFromPlugins, which prints it and maps it to
 * a ReturnCodes value. Invoke finds the contract by name and calls the method on an object created
 * by a RalveZaClient. Verify must run before DoAction on the same instance, because only Verify
 * assigns ParameterArray.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using RalveZa.Cli.Exceptions;
using RalveZa.Client;
using RalveZa.Contract;
using RalveZa.Contract.Settings;

namespace RalveZa.Cli
{
    /// <summary>
    /// This is an abstract class called BaseAction, which contains the common variables and methods for all the action classes.
    /// </summary>
    internal abstract class BaseAction : ICommandAction
    {
        /// <summary>
        /// May be null when the default constructor argument is used; Help dereferences it, so a
        /// subclass built without a rule has to override Help.
        /// </summary>
        protected readonly CommandOptionRule CommandOptionRule;
        protected object[] ParameterArray;

        protected BaseAction(CommandOptionRule commandOptionRule = null)
        {
            CommandOptionRule = commandOptionRule;
        }

        /// <summary>
        /// An abstract method to do the desired action.
        /// </summary>
        /// <returns>Returns a ReturnCode.</returns>
        public abstract ReturnCodes DoAction();

        /// <summary>
        /// An abstract method to verify if the command has a valid set of options.
        /// </summary>
        /// <param name="commandOptions">A dictionary of command options, name as string and value as string.</param>
        /// <returns>Returns true if valid, otherwise false.</returns>
        public abstract bool Verify(IReadOnlyDictionary<string, string> commandOptions);
        public virtual string Help()
        {
            return CommandOptionRule.GetHelpString();
        }

        protected static string StringItemBuilder(string stringItem)
        {
            // Drops the first bracketed text after an indented "Reason:" label and keeps the
            // reason itself: "   Reason: Disabled (code 5)" becomes "   Reason: Disabled ",
            // because the space before the bracket is part of the capture.
            stringItem = Regex.Replace(stringItem,
                @"\s{3}Reason:\s(?<invariantReason>[\s\S]*?)[(][\s\S]*?[)]",
                "   Reason: ${invariantReason}",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);

            return stringItem;
        }

        protected static ReturnCodes HandleResultFromPlugins(string contractName, object result)
        {
            // Strings are enumerable, so they are excluded here and printed whole by the
            // single-value branch.
            if (result is IEnumerable settingsList && !(result is string))
            {
                int i = 0;
                foreach (object item in settingsList)
                {
                    string value = item is SettingsItem settingsItem
                                       ? ConvertSettingsItem.ToString(settingsItem)
                                       : StringItemBuilder(TypeDescriptor.GetConverter(item.GetType()).ConvertToString(item) ?? "null");

                    // Items that convert to null or empty are skipped without using up an index,
                    // such as SettingsItems that ConvertSettingsItem.ToString excludes. Numbering
                    // stays contiguous: three items with the middle one skipped print as 0 and 1.
                    if (!string.IsNullOrEmpty(value))
                    {
                        Console.Write(i++);
                        Console.Write(":");

                        if (value.Contains(Environment.NewLine))
                        {
                            Console.WriteLine();
                            Console.WriteLine(value);
                        }
                        else
                        {
                            Console.Write(" ");
                            Console.WriteLine(value);
                        }
                    }
                }

                // A settings query that printed nothing is treated as an error rather than an
                // empty success.
                if (contractName == "ISettings" && i == 0)
                {
                    throw new UnsupportedSettingException("The setting name(s) may be invalid or not present at this time because the parent feature has been disabled.");
                }
            }
            else if (result != null)
            {
                string value = result is SettingsItem settingsItem
                                   ? ConvertSettingsItem.ToString(settingsItem)
                                   : StringItemBuilder(TypeDescriptor.GetConverter(result.GetType()).ConvertToString(result) ?? "null");

                Console.WriteLine(value);
            }

            // Results map to exit codes as follows: false, FailResult or CancelChangeResult give
            // Failure, and ReadOnlyChangeResult gives FailedToConfigureReadOnlySetting. A
            // SuccessChangeResult in the Reboot state gives RebootRequired. Anything else gives
            // Success, including null and any enumerable.
            if (result is bool boolResult && !boolResult || result is FailResult || result is CancelChangeResult)
            {
                return ReturnCodes.Failure;
            }
            else if (result is ReadOnlyChangeResult)
            {
                return ReturnCodes.FailedToConfigureReadOnlySetting;
            }
            else if (result is SuccessChangeResult scResult && scResult.State == ValueSetState.Reboot)
            {
                return ReturnCodes.RebootRequired;
            }

            return ReturnCodes.Success;
        }

        protected static MethodInfo GetContractMethod(Type contractType, string methodName, int parameterCount)
        {
            // Checks the type's own methods first, then each implemented interface's, and returns
            // the first match by name and parameter count; overloads with the same count are not
            // told apart.
            foreach (MethodInfo method in Enumerable.Repeat(contractType, 1).Concat(contractType.GetInterfaces()).SelectMany(item => item.GetMethods(), (item, subItem) => subItem))
            {
                if (method.Name == methodName && method.GetParameters().Length == parameterCount)
                {
                    return method;
                }
            }

            throw new InvalidOptionSyntaxException();
        }

        [ExcludeFromCodeCoverage]
        protected static object InvokeContractMethod(string contractName, string methodName, object[] parameterArray)
        {
            var client = new RalveZaClient(nameof(CommandRouter), true);
            Type contractType = ContractManager.GetContract(contractName);
            MethodInfo action = GetContractMethod(contractType, methodName, parameterArray.Length);
            var assemblyName = Assembly.GetExecutingAssembly().GetName();
            object result = client.Create(new ClientInfo(assemblyName.Name, assemblyName.Version), contractType);
            return action.Invoke(result, parameterArray);
        }

        [ExcludeFromCodeCoverage]
        protected static ReturnCodes Invoke(string contractName, string methodName, object[] parameterArray)
        {
            object result = InvokeContractMethod(contractName, methodName, parameterArray);
            return HandleResultFromPlugins(contractName, result);
        }
    }
}
