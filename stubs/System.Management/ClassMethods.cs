// Part of the stand-in for WMI (System.Management): the methods of the classes, by "Class.Method", each reading its
// in-parameters, changing the instance (and so the repository's state) and filling its out-parameters; the value returned
// is the method's ReturnValue. The repository declares each method's parameters.
using System.Collections.Generic;

namespace System.Management
{
    internal static class ClassMethods
    {
        private static readonly Dictionary<string, Func<ManagementBaseObject, ManagementBaseObject, ManagementBaseObject, uint>> _Methods =
            new Dictionary<string, Func<ManagementBaseObject, ManagementBaseObject, ManagementBaseObject, uint>>(StringComparer.OrdinalIgnoreCase)
            {
                ["Win32_Process.GetOwnerSid"] = ProcessList.GetOwnerSid,
                ["Win32_PnPEntity.Enable"] = PnPDevices.Enable,
                ["Win32_PnPEntity.Disable"] = PnPDevices.Disable,
                ["BFn.DoBFn"] = BiosDaCommands.DoBFn,
                ["LegacyDiags.Execute"] = LegacyDiagnostics.Execute,
            };

        internal static uint Invoke(ManagementBaseObject instance, string methodName, ManagementBaseObject inParameters, ManagementBaseObject outParameters)
        {
            if (!_Methods.TryGetValue(instance.ClassName + "." + methodName, out var method))
            {
                throw new NotSupportedException($"Method \"{instance.ClassName}.{methodName}\" is not provided");
            }

            lock (_Methods)
            {
                return method(instance.Source, inParameters, outParameters);
            }
        }
    }
}
