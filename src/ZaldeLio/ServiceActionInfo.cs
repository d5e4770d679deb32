/*
 * Describes one action on a named service: a target state plus a wait flag. Outside code creates
 * one through the public factory, because the class is internal. The copy constructor turns any
 * implementation of the interface into this type.
 */
namespace ZaldeLio
{
    public class ServiceActionFactory
    {
        public static IServiceActionInfo CreateServiceAction(string strName, MibeNo.ServiceState serviceState, bool bWait)
        {
            return new ServiceActionInfo(strName, serviceState, bWait);
        }
    }
    internal class ServiceActionInfo : IServiceActionInfo
    {
        public string Name { get; set; }
        public MibeNo.ServiceState ServiceState { get; set; }
        public bool Wait { get; set; }
        #region Constructors/Destructor
        internal ServiceActionInfo(string strName, MibeNo.ServiceState serviceState, bool bWait)
        {
            Name = strName;
            ServiceState = serviceState;
            Wait = bWait;
        }
        internal ServiceActionInfo(IServiceActionInfo rhs)
        {
            Name = rhs.Name;
            ServiceState = rhs.ServiceState;
            Wait = rhs.Wait;
        }
        #endregion Constructors/Destructor
    }
}
