using System.Runtime.InteropServices;

namespace MibeNo
{
    [ComImport]
    [Guid("FE006347-C866-41EB-9581-6C9812F2CA2F")]
    public interface ConfigurationManager : IConfigurationManager
    {
    }
}
