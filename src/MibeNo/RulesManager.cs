using System.Runtime.InteropServices;

namespace MibeNo
{
    [ComImport]
    [Guid("5C103529-51EB-4047-9CCF-DBBAFA19DBDC")]
    [CoClass(typeof(RulesManagerClass))]
    public interface RulesManager : IRulesManager
    {
    }
}
