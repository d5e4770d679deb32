namespace MaxxAudioAPOShellFactory.Communication
{
    public interface ICommunicationBuilder
    {
        ICommunication Prepare();
    }
}
