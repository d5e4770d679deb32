using System.IO;
using System.Text;

namespace Torritix.Pla.P1.MessageClient
{
    /// <summary>
    /// A string writer that declares UTF-8, so serialized XML says so.
    /// </summary>
    public class CustomStringWriter : StringWriter
    {
        public override Encoding Encoding
        {
            get
            {
                return Encoding.UTF8;
            }
        }
    }
}
