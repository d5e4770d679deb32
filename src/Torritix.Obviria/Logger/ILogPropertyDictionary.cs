using System.Collections.Generic;


namespace Torritix.Obviria.Logger
{
    public interface ILogPropertyDictionary : IDictionary<string, object>
    {
    }

}
