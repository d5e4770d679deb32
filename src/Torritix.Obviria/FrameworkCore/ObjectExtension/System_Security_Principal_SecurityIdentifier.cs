using System;
using System.Collections.Generic;
using System.Management;
using System.Security.Principal;
using System.Text.RegularExpressions;


namespace Torritix.Obviria.FrameworkCore.ObjectExtension
{
    public static class System_Security_Principal_SecurityIdentifier
    {

        private const string BuiltInGroupSidBase = "S-1-5-32-";

        private static readonly Regex _AccountPath = new Regex("Domain=\"(?<domain>[^\"]*)\",Name=\"(?<name>[^\"]*)\"");

        /// <summary>
        ///     The built-in groups (Administrators, Users, …) that WMI lists the account among
        ///     (<c>Win32_Account</c> by SID, its <c>Win32_GroupUser</c> links, the <c>Win32_Group</c> SIDs).
        ///     On a WMI failure: the exception, or no roles when <paramref name="throwOnError" /> is false.
        /// </summary>
        public static IEnumerable<WindowsBuiltInRole> WmiGetBuiltInRoles(this SecurityIdentifier sid, bool throwOnError)
        {

            var roles = new List<WindowsBuiltInRole>();

            try
            {

                foreach (var account in Select($"SELECT Domain, Name FROM Win32_Account WHERE SID = '{sid.Value}'"))
                {

                    var member = $"Domain=\"{account["Domain"]}\",Name=\"{account["Name"]}\"";

                    foreach (var groupUser in Select("SELECT GroupComponent, PartComponent FROM Win32_GroupUser"))
                    {

                        if (!((string) groupUser["PartComponent"]).EndsWith(member))
                        {

                            continue;

                        }

                        var group = _AccountPath.Match((string) groupUser["GroupComponent"]);

                        foreach (var groupAccount in Select($"SELECT SID FROM Win32_Group WHERE Domain = '{group.Groups["domain"].Value}' AND Name = '{group.Groups["name"].Value}'"))
                        {

                            var groupSid = (string) groupAccount["SID"];

                            if (groupSid.StartsWith(BuiltInGroupSidBase) &&
                                int.TryParse(groupSid.Substring(BuiltInGroupSidBase.Length), out var rid) &&
                                Enum.IsDefined(typeof(WindowsBuiltInRole), rid))
                            {

                                roles.Add((WindowsBuiltInRole) rid);

                            }

                        }

                    }

                }

            }
            catch (Exception) when (!throwOnError)
            {

            }

            return roles;

        }

        private static IEnumerable<ManagementBaseObject> Select(string query)
        {

            using (var searcher = new ManagementObjectSearcher(query))
            {

                foreach (var item in searcher.Get())
                {

                    yield return item;

                }

            }

        }

    }

}
