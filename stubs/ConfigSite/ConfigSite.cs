// Stands in for the configuration download site (config-updates.example) that 002's ConfigurationManager downloads
// AppConfigSettings.cab from: serves the files of a folder over HTTP on this machine, http://localhost:<Port>/<path>
// answering with the file <Folder>/<path>. Port and Folder are the settings of ConfigSite.exe.config; a folder given
// as the first argument takes the place of Folder. Each request is written to the standard output.
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace ConfigSite
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string folder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["Folder"]));
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://localhost:{ConfigurationManager.AppSettings["Port"]}/");
            listener.Start();
            foreach (string prefix in listener.Prefixes)
            {
                Console.WriteLine($"Serving {folder} at {prefix}");
            }

            while (true)
            {
                var context = listener.GetContext();
                Task.Run(() => Serve(context, folder));
            }
        }

        private static void Serve(HttpListenerContext context, string folder)
        {
            var response = context.Response;
            try
            {
                string path = Path.GetFullPath(Path.Combine(folder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/')));
                if (!path.StartsWith(folder + Path.DirectorySeparatorChar) || !File.Exists(path))
                {
                    response.StatusCode = (int)HttpStatusCode.NotFound;
                }
                else
                {
                    response.ContentLength64 = new FileInfo(path).Length;
                    response.Headers[HttpResponseHeader.LastModified] = File.GetLastWriteTimeUtc(path).ToString("R");
                    if (context.Request.HttpMethod != "HEAD")
                    {
                        using (var file = File.OpenRead(path))
                        {
                            file.CopyTo(response.OutputStream);
                        }
                    }
                }
                Console.WriteLine($"{DateTime.Now:s} {context.Request.HttpMethod} {context.Request.Url.AbsolutePath} {response.StatusCode} {context.Request.UserAgent}");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"{DateTime.Now:s} {context.Request.HttpMethod} {context.Request.Url.AbsolutePath} failed: {ex.Message}");
            }
            finally
            {
                response.Close();
            }
        }
    }
}
