namespace RalveZa.Contract.DiscreteGraphics
{
    public interface IDiscreteGraphics : IContract
    {
    }
}
