namespace RalveZa.Contract.Telemetry
{
    public interface ITelemetry : IContract
    {
        bool Send(Event @event);

        bool SendConfigPolicyEvent();
    }
}
