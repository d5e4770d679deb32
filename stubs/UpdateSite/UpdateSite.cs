// Stands in for the product's update download site (the CDN that 031 names): a small HTTP server on this machine
// that serves the files of a folder (the signed manifest assembly, the installer and their detached signatures)
// under the path of its prefix. Usage: UpdateSite.exe FOLDER http://127.0.0.1:PORT/PATH/
// It answers 404 for a file the folder lacks and writes one line per request to its output.
using System;
using System.IO;
using System.Net;

namespace UpdateSite
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string folder = Path.GetFullPath(args[0]);
            string path = new Uri(args[1]).AbsolutePath;
            var listener = new HttpListener();
            listener.Prefixes.Add(args[1]);
            listener.Start();
            Console.WriteLine("Serving " + folder + " at " + args[1]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string file = Path.Combine(folder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath.Substring(path.Length)));
                bool found = Path.GetDirectoryName(Path.GetFullPath(file)) == folder.TrimEnd(Path.DirectorySeparatorChar) && File.Exists(file);
                Console.WriteLine($"{context.Request.HttpMethod} {context.Request.Url.AbsolutePath} {(found ? 200 : 404)}");
                context.Response.StatusCode = found ? 200 : 404;
                if (found)
                {
                    byte[] body = File.ReadAllBytes(file);
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                context.Response.Close();
            }
        }
    }
}
