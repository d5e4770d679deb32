/*
 * Turns a domain name or a process path into a regular expression string with its special
 * characters escaped.
 */
namespace ZaldeLio
{
    using System.IO;
    using System.Text.RegularExpressions;

    class ProcessDomainUtils
    {
        //--------------------------------------------------------------------------------
        internal static string DomainToRegex(string strDomain)
        {
            strDomain = Regex.Escape(strDomain);
            // The leading .* lets any text come before the domain, and there is no anchor at
            // either end. For example, example.com becomes .*example\.com.
            string strRegex = ".*" + strDomain;

            return strRegex;
        }
        //--------------------------------------------------------------------------------
        internal static string ProcessToRegex(string strProcess)
        {
            strProcess = System.IO.Path.GetFileName(strProcess);
            strProcess = Regex.Escape(strProcess);
            // Only the file name is kept, and a literal backslash is required right before it. For
            // example, C:\Apps\tool.exe becomes .*\\tool\.exe.
            string strRegex = @".*\\" + strProcess;

            return strRegex;
        }
        //--------------------------------------------------------------------------------
    }
}
