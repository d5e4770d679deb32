/*
 * Contract for an event identifier that converts to and from a BigInteger.
 */
using System.Numerics;

namespace Torritix.Obviria.Scheduler
{
    public interface IEventID
    {
        BigInteger Translate();
        void Translate(BigInteger bigInteger);
    }
}
