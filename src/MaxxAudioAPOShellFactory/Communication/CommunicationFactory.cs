/*
 * Creates an ICommunication by turning the enum name into a full type name in this namespace
 * pattern and building it by reflection. The constructor arguments are passed through unchanged.
 */
using MaxxAudioAPOShellFactory.Communication.Shell;

namespace MaxxAudioAPOShellFactory.Communication
{
    public enum CommunicationType
    {
        Shell
    }

    public class CommunicationFactory : ICommunicationFactory
    {
        public CommunicationFactory() { }

        public ICommunication Create(CommunicationType method, params object[] paramArray)
        {
            ICommunication communication = null;
            string ct = System.Enum.GetName(typeof(CommunicationType), method);
            string ctc = "MaxxAudioAPOShellFactory.Communication.{0}.{0}Communication";
            // Shell resolves to MaxxAudioAPOShellFactory.Communication.Shell.ShellCommunication.
            // An unqualified name that cannot be resolved makes GetType return null, so Create
            // returns null rather than throwing.
            System.Type instancetype = System.Type.GetType(string.Format(ctc, ct));

            if (null != instancetype)
            {
                var instance = System.Activator.CreateInstance(instancetype, paramArray);
                communication = (ICommunication)instance;
            }

            return communication;
        }
    }
}
