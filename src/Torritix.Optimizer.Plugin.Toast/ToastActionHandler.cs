using RalveZa.Contract.Toast;

namespace Torritix.Enterprise.Client.Framework.Plugin.Toast
{
    /// <summary>
    /// Handler of toast action callback
    /// </summary>
    internal delegate void GenericToastActionHandler(IToast iToast, ActionInfo actionInfo);
}
