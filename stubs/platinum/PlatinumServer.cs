// Stands in for the company's "Platinum" telemetry servers on this machine: the Platinum web service
// (onboarding: POST <prefix>api/EndPointInfo, which hands out an event hub endpoint with a SAS token),
// the Azure event hub (POST <prefix><hub>/publishers/<publisher>/messages) and the log-file capture
// service (POST <prefix>api/LogFile). It checks what a real server checks (known API key, the request's
// PlatinumHmac, the SAS token's signature and expiry, the upload quota) and keeps what it receives in its
// data folder: events.jsonl (one received event a line) and logfiles/ (uploaded files with their metadata).
// Usage: mono PlatinumServer.exe --prefix http://127.0.0.1:PORT/ --data DIR --key APIKEY=SECRET [--key ...]
//        [--token-lifetime SECONDS] [--quota-bytes N] [--shutdown CODE:DAYS]
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

internal static class PlatinumServer
{
    private const string HubName = "telemetry";
    private const string KeyName = "send";
    private const long MaxFileSize = 50L * 1024 * 1024;

    private static readonly object _Lock = new object();
    private static readonly Dictionary<string, string> _Secrets = new Dictionary<string, string>();
    private static string _Prefix = "http://127.0.0.1:8642/";
    private static string _Data = "platinum-data";
    private static int _TokenLifetime = 3600;
    private static long _QuotaBytes = 100L * 1024 * 1024;
    private static string _Shutdown;
    private static byte[] _HubKey;

    private static int Main(string[] args)
    {
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            string value = args[i + 1];
            switch (args[i])
            {
                case "--prefix": _Prefix = value.EndsWith("/") ? value : value + "/"; break;
                case "--data": _Data = value; break;
                case "--key": _Secrets[value.Split('=')[0]] = value.Substring(value.IndexOf('=') + 1); break;
                case "--token-lifetime": _TokenLifetime = int.Parse(value); break;
                case "--quota-bytes": _QuotaBytes = long.Parse(value); break;
                case "--shutdown": _Shutdown = value; break;
                default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
            }
        }

        Directory.CreateDirectory(_Data);
        _HubKey = LoadHubKey(Path.Combine(_Data, "hub.key"));

        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(_Prefix);
        listener.Start();
        Console.WriteLine("Platinum stand-in listening on " + _Prefix + ", data in " + Path.GetFullPath(_Data));
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            System.Threading.ThreadPool.QueueUserWorkItem(_ => Serve(context));
        }
    }

    /// <summary>The event hub's signing key, kept in the data folder so that tokens stay valid across restarts.</summary>
    private static byte[] LoadHubKey(string path)
    {
        if (!File.Exists(path))
        {
            byte[] key = new byte[32];
            RandomNumberGenerator.Create().GetBytes(key);
            File.WriteAllText(path, Convert.ToBase64String(key));
        }

        return Convert.FromBase64String(File.ReadAllText(path).Trim());
    }

    private static void Serve(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string path = request.Url.AbsolutePath.TrimStart('/');
        int status;
        string answer;
        try
        {
            if (request.HttpMethod != "POST")
            {
                status = 405; answer = "";
            }
            else if (path.Equals("api/EndPointInfo", StringComparison.OrdinalIgnoreCase))
            {
                status = Onboard(request, out answer);
            }
            else if (path.Equals("api/LogFile", StringComparison.OrdinalIgnoreCase))
            {
                status = UploadLogFile(request, out answer);
            }
            else if (Regex.IsMatch(path, "^[^/]+/publishers/[^/]+/messages$"))
            {
                status = ReceiveEvents(request, path, out answer);
            }
            else
            {
                status = 404; answer = "";
            }
        }
        catch (Exception ex)
        {
            status = 400; answer = ex.Message;
        }

        Console.WriteLine("{0:s} {1} /{2} -> {3}", DateTime.Now, request.HttpMethod, path, status);
        byte[] body = Encoding.UTF8.GetBytes(answer);
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }

    /// <summary>Base64 HMAC-SHA256 of the values as key=value pairs sorted by key and joined by '&amp;'.</summary>
    private static string Hmac(string secret, NameValueCollection values)
    {
        string canonical = string.Join("&", values.AllKeys.OrderBy(k => k, StringComparer.Ordinal).Select(k => k + "=" + values[k]));
        using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret)))
        {
            return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(canonical)));
        }
    }

    private static bool IsSigned(HttpListenerRequest request, NameValueCollection values)
    {
        string key = request.Headers["PlatinumAuthorizationKey"] ?? "";
        return _Secrets.TryGetValue(key, out string secret) && Hmac(secret, values) == request.Headers["PlatinumHmac"];
    }

    private static int Onboard(HttpListenerRequest request, out string answer)
    {
        JObject body = JObject.Parse(new StreamReader(request.InputStream).ReadToEnd());
        NameValueCollection values = new NameValueCollection();
        foreach (string name in new[] { "Entropy", "SerialNumber", "GeoID" })
        {
            values.Add(name, (string)body[name]);
        }

        if (!IsSigned(request, values))
        {
            answer = "";
            return 401;
        }

        if (_Shutdown != null)
        {
            answer = JsonConvert.SerializeObject(new
            {
                ServiceStatusCode = _Shutdown.Split(':')[0],
                ServiceStatusMessage = "Service shut down by the stand-in's --shutdown setting",
                ShutdownDurationInDays = int.Parse(_Shutdown.Split(':')[1]),
            });
            return 403;
        }

        string publisher = Regex.Replace(values["SerialNumber"] ?? "device", "[^A-Za-z0-9-]", "");
        string resource = _Prefix + HubName + "/publishers/" + publisher;
        long expiry = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + _TokenLifetime;
        string token = string.Format("SharedAccessSignature sr={0}&sig={1}&se={2}&skn={3}",
            HttpUtility.UrlEncode(resource), HttpUtility.UrlEncode(Sign(resource, expiry)), expiry, KeyName);
        answer = JsonConvert.SerializeObject(new[]
        {
            new { NamespaceUrl = _Prefix, EventHubName = HubName, Publisher = publisher, Token = token, ProtocolOrder = "AMQP,HTTPS", Priority = 1, CreatedUtc = DateTime.UtcNow },
        });
        return 200;
    }

    private static string Sign(string resource, long expiry)
    {
        using (HMACSHA256 hmac = new HMACSHA256(_HubKey))
        {
            return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(HttpUtility.UrlEncode(resource) + "\n" + expiry)));
        }
    }

    private static int ReceiveEvents(HttpListenerRequest request, string path, out string answer)
    {
        answer = "";
        NameValueCollection token = HttpUtility.ParseQueryString(Regex.Replace(request.Headers["Authorization"] ?? "", "^SharedAccessSignature ", ""));
        string resource = _Prefix + path.Substring(0, path.LastIndexOf("/messages", StringComparison.Ordinal));
        if (!long.TryParse(token["se"], out long expiry) || token["sr"] != resource || token["sig"] != Sign(resource, expiry))
        {
            return 401;
        }

        if (expiry <= DateTimeOffset.UtcNow.ToUnixTimeSeconds())
        {
            return 401;
        }

        string text = new StreamReader(request.InputStream).ReadToEnd();
        List<JToken> events = new List<JToken>();
        if ((request.ContentType ?? "").StartsWith("application/vnd.microsoft.servicebus.json"))
        {
            foreach (JToken entry in JArray.Parse(text))
            {
                events.Add(JToken.Parse((string)entry["Body"]));
            }
        }
        else
        {
            events.Add(JToken.Parse(text));
        }

        lock (_Lock)
        {
            File.AppendAllLines(Path.Combine(_Data, "events.jsonl"), events.Select(e => e.ToString(Formatting.None)));
        }

        return 201;
    }

    private static int UploadLogFile(HttpListenerRequest request, out string answer)
    {
        answer = "";
        JObject body = JObject.Parse(new StreamReader(request.InputStream).ReadToEnd());
        NameValueCollection values = new NameValueCollection();
        foreach (JProperty field in ((JObject)body["Metadata"]).Properties())
        {
            values.Add(field.Name, (string)field.Value);
        }

        Dictionary<string, byte[]> files = ((JObject)body["Files"]).Properties().ToDictionary(p => p.Name, p => Convert.FromBase64String((string)p.Value));
        using (SHA256 sha = SHA256.Create())
        {
            foreach (KeyValuePair<string, byte[]> file in files)
            {
                values.Add("File:" + file.Key, BitConverter.ToString(sha.ComputeHash(file.Value)).Replace("-", ""));
            }
        }

        if (!IsSigned(request, values))
        {
            return 401;
        }

        long size = files.Values.Sum(f => (long)f.Length);
        string folder = Path.Combine(_Data, "logfiles", request.Headers["PlatinumAuthorizationKey"], DateTime.UtcNow.ToString("yyyyMMdd"));
        lock (_Lock)
        {
            long used = Directory.Exists(folder) ? new DirectoryInfo(folder).GetFiles("*", SearchOption.AllDirectories).Where(f => f.Name != "metadata.json").Sum(f => f.Length) : 0;
            string code = size > MaxFileSize ? "QuotaMaxFileSizeExceeded" : used + size > _QuotaBytes ? "QuotaDailyLimitExceeded" : null;
            if (code != null)
            {
                answer = JsonConvert.SerializeObject(new { ServicePolicyReturnStatusCode = code, ServicePolicyReturnStatusMessage = "Upload of " + size + " bytes refused; " + used + " of " + _QuotaBytes + " used today" });
                return 403;
            }

            string upload = Path.Combine(folder, DateTime.UtcNow.ToString("HHmmssfff") + "_" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(upload);
            foreach (KeyValuePair<string, byte[]> file in files)
            {
                File.WriteAllBytes(Path.Combine(upload, Path.GetFileName(file.Key)), file.Value);
            }

            File.WriteAllText(Path.Combine(upload, "metadata.json"), body["Metadata"].ToString());
        }

        return 201;
    }
}
