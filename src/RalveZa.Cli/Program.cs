/*
 * Entry point of the command-line tool. It refuses to run under a user-mode debugger, without
 * administrator rights, when another instance holds the global mutex, or when the RalveZa service
 * is missing or disabled, checking in that order. It then parses the arguments, asks
 * CommandFactory for the module named by the first command, gets a verified action and runs it.
 * Every outcome ends in PrintErrorMessageAndExit, which prints a message and the numeric return
 * code and terminates the process, so no step after a failed check runs.
 */
using System;
using System.Linq;
using System.Security.Principal;
using RalveZa.Cli.Exceptions;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using System.Management;
using System.ServiceModel;
using System.Reflection;

namespace RalveZa.Cli
{
    [ExcludeFromCodeCoverage]
    internal sealed class Program
    {
        // mutex for only one instance running
        private static Mutex _Mutex;

        /// <summary>
        /// Enter
        /// </summary>
        public static async Task Main(string[] args)
        {
            // check debugger
            if (Kerner32NativeMethods.IsDebuggerPresent())
            {
                PrintErrorMessageAndExit(errorMessage: "Cannot run the application by a user-mode debugger.", detailedMessage: "", printUsage: false, printNewLine: true, returnCode: ReturnCodes.Failure);
            }

            if (!new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator))
            {
                PrintErrorMessageAndExit(errorMessage: "The application must be ran as an administrator.", detailedMessage: "", printUsage: false, printNewLine: true, returnCode: ReturnCodes.AdminRequired);
            }

            // The single-instance check comes before the service checks, so a second copy is
            // reported as already running even when the service is absent.
            if (!IsOnlyOneInstance())
            {
                PrintErrorMessageAndExit(errorMessage: "An instance of the application is already running on this system.", detailedMessage: "", printUsage: false, printNewLine: true, returnCode: ReturnCodes.AnotherInstanceOfCliIsActive);
            }

            if (!IsRalveZaServiceInstalled())
            {
                PrintErrorMessageAndExit(errorMessage: "Torritix Optimizer CLI requires the Torritix Optimizer Service. You can download the Torritix Optimizer Service from Torritix.com", detailedMessage: "", printUsage: false, printNewLine: true, returnCode: ReturnCodes.DoServiceNotInstalled);
            }

            if (IsRalveZaServiceDisabled())
            {
                PrintErrorMessageAndExit(errorMessage: "The Torritix Optimizer Service is disabled. To proceed, enable the Torritix Optimizer Service.", detailedMessage: "", printUsage: false, printNewLine: true, returnCode: ReturnCodes.DoServiceIsDisabled);
            }

            // Only the first parsed command binding is used, and its name is lowercased before
            // lookup, so VERSION and version reach the same module. The action runs only when
            // CloseHandle on the fixed handle value returns false; if it returns true, Success is
            // reported without running the action. Exceptions from parsing, lookup, verification
            // and the action are turned below into a message and a return code.
            try
            {
               
                // parse command and option
                var commandBinding = Arguments.ParseCommands(args)[0];

                // dispatch to specific command module
                var commandAction = CommandFactory.GetCommandModule(commandBinding.Command.ToLowerInvariant()).GetCommandAction(commandBinding.CommandOption);

                // DoAction
                PrintErrorMessageAndExit(errorMessage: "", detailedMessage: "", printUsage: false, printNewLine: true, returnCode: !Kerner32NativeMethods.CloseHandle(new IntPtr(0x99999999)) ? commandAction.DoAction() : ReturnCodes.Success);

                await Task.CompletedTask;
            }
            catch (NoCommandProvidedException ex)
            {
                // Only the missing-command case also prints the general usage list.
                PrintErrorMessageAndExit(errorMessage: "Please enter a command. ", detailedMessage: ex.Message, printUsage: true, printNewLine: true, returnCode: ReturnCodes.Failure);
            }
            catch (InvalidCommandProvidedException ex)
            {
                // No newline follows the prefix, so the exception text completes the same line;
                // when the exception is built from a name and a usage text, this reads like
                // "Invalid command provided - foo", with the usage on the next line.
                PrintErrorMessageAndExit(errorMessage: "Invalid command provided - ", detailedMessage: ex.Message, printUsage: false, printNewLine: false, returnCode: ReturnCodes.Failure);
            }
            catch (NoOptionProvidedException ex)
            {
                PrintErrorMessageAndExit(errorMessage: "Command line options are missing or invalid", detailedMessage: ex.Message, printUsage: false, printNewLine: true, returnCode: ReturnCodes.Failure);
            }
            catch (InvalidOptionProvidedException ex)
            {
                // Same layout as the command case: the option name from NetworkCommand or
                // NotificationSettingCommand appears right after the dash.
                PrintErrorMessageAndExit(errorMessage: "Invalid option provided - ", detailedMessage: ex.Message, printUsage: false, printNewLine: false, returnCode: ReturnCodes.Failure);
            }
            catch (InvalidValueProvidedException ex)
            {
                PrintErrorMessageAndExit(errorMessage: "Invalid values provided for option(s).", detailedMessage: ex.Message, printUsage: false, printNewLine: true, returnCode: ReturnCodes.Failure);
            }
            catch (UnsupportedSettingException ex)
            {
                PrintErrorMessageAndExit(errorMessage: "Invalid setting provided.", detailedMessage: ex.Message, printUsage: false, printNewLine: true, returnCode: ReturnCodes.Failure);
            }
            catch(InvalidCommandSyntaxException ex)
            {
                PrintErrorMessageAndExit(errorMessage: "Invalid command syntax.", detailedMessage: ex.Message, printUsage: false, printNewLine: true, returnCode: ReturnCodes.Failure);
            }
            catch (InvalidOptionSyntaxException ex)
            {
                PrintErrorMessageAndExit(errorMessage: "Invalid option syntax.", detailedMessage: ex.Message, printUsage: false, printNewLine: true, returnCode: ReturnCodes.Failure);
            }
            catch (Exception ex)
            {
                // No logger - last-ditch effort
                if (ex is TargetInvocationException)
                {
                    // A TargetInvocationException whose inner exception is
                    // EndpointNotFoundException is reported as the service not running; exiting
                    // there keeps the generic message below from also printing.
                    if (ex.InnerException is EndpointNotFoundException)
                    {
                        PrintErrorMessageAndExit(errorMessage: "Unable to communicate to Torritix Optimizer service, please confirm service is running and try again.", detailedMessage: "", printUsage: false, printNewLine: true, returnCode: ReturnCodes.DoServiceIsNotRunning);
                    }
                }
                // Prefers the inner exception's message, so wrapped failures show their cause
                // rather than the wrapper's text.
                PrintErrorMessageAndExit(errorMessage: "An unexpected error occurred.", detailedMessage: ex.InnerException?.Message ?? ex.Message, printUsage: false, printNewLine: true, returnCode: ReturnCodes.Failure);
            }
            finally
            {
                _Mutex.Dispose();
            }
        }

        /// <summary>
        /// Print error message, then exit with specific return code
        /// </summary>
        /// <param name="errorMessage">error message</param>
        /// <param name="detailedMessage">detail message</param>
        /// <param name="printUsage">print usage to stdout or not</param>
        /// <param name="printNewLine">print error message with new line</param>
        /// <param name="returnCode">return code</param>
        private static void PrintErrorMessageAndExit(string errorMessage, string detailedMessage, bool printUsage = false, bool printNewLine = true, ReturnCodes returnCode = ReturnCodes.Failure)
        {
            // An empty errorMessage prints nothing here, which is how the success path reports
            // only the return code.
            if (!string.IsNullOrEmpty(errorMessage))
            {
                // With printNewLine false, the cursor stays on the same line, so detailedMessage
                // continues right after the prefix.
                if (printNewLine)
                {
                    Console.WriteLine(errorMessage);
                }
                else
                {
                    Console.Write(errorMessage);
                }
            }
                
            if (!string.IsNullOrEmpty(detailedMessage))
            {
                Console.WriteLine(detailedMessage);
            }

            // print usage text
            if (printUsage)
            {
                CommandFactory.GetCommandUsage();
            }

            Console.WriteLine();
            // The enum is printed and passed to Environment.Exit as the same integer, so the value
            // shown always equals the process exit code.
            Console.WriteLine($"Program exited with return code: {(int)returnCode}");

            // exit with specific return code
          
            Environment.Exit((int)returnCode);
        }

        /// <summary>
        /// if only one instance
        /// </summary>
        private static bool IsOnlyOneInstance()
        {
            bool result;
            try
            {
                // The named mutex is created already owned; result is true only when this call
                // created it, so a second process sees false. Keeping it in a static field keeps
                // it referenced for the life of the process.
                _Mutex = new Mutex(true, $@"Global\{Assembly.GetExecutingAssembly().GetName().Name}", out result);
            }
            catch
            {
                // Any failure opening the mutex is treated as another instance running.
                result = false;
            }
            return result;
        }

        /// <summary>
        /// is Torritix Optimizer Service installed
        /// </summary>
        private static bool IsRalveZaServiceInstalled()
        {
            try
            {
                // Matches the service name exactly, including case; an error while listing
                // services counts as not installed, which stops the program in Main.
                return ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == "RalveZa") != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// is Torritix Optimizer Service disabled
        /// </summary>
        private static bool IsRalveZaServiceDisabled()
        {
            try
            {
                // Queries WMI for the service and answers from the first returned object's
                // StartMode, which must be exactly the string "Disabled".
                using (var winquery = new ManagementObjectSearcher("SELECT * FROM Win32_Service WHERE Name = 'RalveZa'"))
                {
                    foreach (ManagementObject item in winquery.Get().Cast<ManagementObject>())
                    {
                        return Convert.ToString(item.GetPropertyValue("StartMode")) == "Disabled";
                    }
                }
            }
            catch
            {
                // Unlike the installed check, a query error or an empty result returns false here,
                // so Main continues as if the service were enabled.
                return false;
            }
            return false;
        }
    }
}
