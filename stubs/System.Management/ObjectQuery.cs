// Stands in for System.Management.ObjectQuery (WMI, Windows only): the text of a WQL query.
namespace System.Management
{
    public class ObjectQuery
    {
        public ObjectQuery(string query)
        {
            QueryString = query;
        }

        public string QueryString { get; }

        internal static string FromClassOrQuery(string text)
        {
            return text.TrimStart().StartsWith("select ", StringComparison.OrdinalIgnoreCase) ? text : "SELECT * FROM " + text;
        }
    }
}
