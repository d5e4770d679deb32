namespace MaxxAudioAPOShellFactory.Communication
{
    public interface ICommunicationFactory
    {
        ICommunication Create(CommunicationType method, params object[] paramArray);
    }
}
