// Stands in for System.Management.ManagementObject (WMI, Windows only): an instance whose methods run in the stand-in
// (ClassMethods), with the parameters the repository declares for the class.
using System.Linq;
using System.Xml.Linq;

namespace System.Management
{
    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(string namespacePath, string className) : base(namespacePath, className)
        {
        }

        public void Get()
        {
            Source.CopyTo(this, Properties.Cast<PropertyData>().Select(p => p.Name).ToList());
        }

        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            return Parameters(methodName, "In");
        }

        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            var outParameters = Parameters(methodName, "Out");
            outParameters["ReturnValue"] = ClassMethods.Invoke(this, methodName, inParameters ?? Parameters(methodName, "In"), outParameters);
            return outParameters;
        }

        public object InvokeMethod(string methodName, object[] args)
        {
            var parameters = Repository.GetMethod(NamespacePath, ClassName, methodName).Elements("Parameter").ToList();
            var inParameters = Parameters(methodName, "In");
            for (int i = 0; i < parameters.Count && args != null && i < args.Length; i++)
            {
                if ((string)parameters[i].Attribute("Direction") != "Out")
                {
                    inParameters[(string)parameters[i].Attribute("Name")] = args[i];
                }
            }

            var outParameters = InvokeMethod(methodName, inParameters, null);
            for (int i = 0; i < parameters.Count && args != null && i < args.Length; i++)
            {
                if ((string)parameters[i].Attribute("Direction") == "Out")
                {
                    args[i] = outParameters[(string)parameters[i].Attribute("Name")];
                }
            }

            return outParameters["ReturnValue"];
        }

        private ManagementBaseObject Parameters(string methodName, string direction)
        {
            var parameters = new ManagementBaseObject(NamespacePath, "__PARAMETERS");
            foreach (XElement parameter in Repository.GetMethod(NamespacePath, ClassName, methodName).Elements("Parameter"))
            {
                if (((string)parameter.Attribute("Direction") ?? "In") == direction)
                {
                    parameters[(string)parameter.Attribute("Name")] = null;
                }
            }

            return parameters;
        }
    }
}
