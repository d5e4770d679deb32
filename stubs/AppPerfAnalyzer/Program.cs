// Stand-in for the vendor's AppPerfAnalyzer.exe, as 035's AppPerfAnalyzerWrapper runs it:
//   AppPerfAnalyzer.exe -runDummyWorkload "<result file>" high|normal "<workload .dpx>"
// It decrypts the workload (DpxFile's format), runs it at the given priority and writes the scores to the result file as
// "WorkloadScores=[CPU:n;Storage:n]": CPU nodes keep the given share of the processors busy (all logical processors or
// one, times the thread multiplier) and score the loop iterations done per second; Storage nodes write a file of
// FileSizeKB in BlockSizeKB blocks, then read and write it (RWRatio % reads) and score the MB moved per second.
// DurationMinutes is counted in APPPERF_SECONDS_PER_MINUTE seconds (default 60).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;

namespace AppPerfAnalyzer
{
    internal static class Program
    {
        private static readonly byte[] _Secret = { 125, 21, 40, 224, 64, 3, 248 };

        private static int Main(string[] args)
        {
            if (args.Length < 4 || args[0] != "-runDummyWorkload")
            {
                Console.Error.WriteLine("usage: AppPerfAnalyzer -runDummyWorkload <result file> high|normal <workload .dpx>");
                return 2;
            }

            try
            {
                Process.GetCurrentProcess().PriorityClass = args[2] == "high" ? ProcessPriorityClass.High : ProcessPriorityClass.Normal;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("priority: " + e.Message);
            }

            var workload = new XmlDocument();
            workload.LoadXml(Decrypt(File.ReadAllBytes(args[3])));

            var scores = new List<string>();
            double cpu = 0, storage = 0;
            XmlNodeList cpuNodes = workload.SelectNodes("/Workload/T/CPU"), storageNodes = workload.SelectNodes("/Workload/T/Storage");
            foreach (XmlElement node in cpuNodes)
            {
                cpu += RunCpu(node);
            }

            foreach (XmlElement node in storageNodes)
            {
                storage += RunStorage(node);
            }

            if (cpuNodes.Count > 0)
            {
                scores.Add("CPU:" + (int)(cpu / cpuNodes.Count));
            }

            if (storageNodes.Count > 0)
            {
                scores.Add("Storage:" + (int)(storage / storageNodes.Count));
            }

            File.WriteAllText(args[1], "WorkloadScores=[" + string.Join(";", scores) + "]");
            return 0;
        }

        private static string Decrypt(byte[] data)
        {
            using (var aes = Aes.Create())
            using (var sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(_Secret);
                aes.IV = new byte[16];
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.None;
                byte[] plain = aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length);
                string text = Encoding.UTF8.GetString(plain);
                return text.Substring(0, text.IndexOf('\0'));
            }
        }

        private static TimeSpan Duration(XmlElement node)
        {
            string scale = Environment.GetEnvironmentVariable("APPPERF_SECONDS_PER_MINUTE");
            double secondsPerMinute = double.TryParse(scale, NumberStyles.Float, CultureInfo.InvariantCulture, out double s) && s > 0 ? s : 60;
            return TimeSpan.FromSeconds(int.Parse(node.GetAttribute("DurationMinutes")) * secondsPerMinute);
        }

        private static double RunCpu(XmlElement node)
        {
            var utilization = (XmlElement)node.SelectSingleNode("Utilization");
            double share = Math.Min(1, Math.Max(0.05, double.Parse(utilization.InnerText, CultureInfo.InvariantCulture)));
            int threads = (utilization.GetAttribute("AllLogicalProcessors") == "true" ? Environment.ProcessorCount : 1) *
                          Math.Max(1, int.Parse("0" + utilization.GetAttribute("ThreadMultiplier")));
            TimeSpan duration = Duration(node);
            long iterations = 0;

            var workers = Enumerable.Range(0, threads).Select(_ => new Thread(() =>
            {
                var clock = Stopwatch.StartNew();
                long done = 0;
                uint x = 2166136261;
                while (clock.Elapsed < duration)
                {
                    var slice = Stopwatch.StartNew();
                    while (slice.Elapsed.TotalMilliseconds < 100 * share)
                    {
                        x = (x ^ (uint)done) * 16777619;
                        done++;
                    }

                    Thread.Sleep(TimeSpan.FromMilliseconds(Math.Max(0, 100 - slice.Elapsed.TotalMilliseconds)));
                }

                Interlocked.Add(ref iterations, done + (x == 0 ? 1 : 0));
            })).ToList();
            workers.ForEach(t => t.Start());
            workers.ForEach(t => t.Join());
            return iterations / duration.TotalSeconds / 10000;
        }

        private static double RunStorage(XmlElement node)
        {
            int block = int.Parse(node.SelectSingleNode("BlockSizeKB").InnerText) * 1024;
            long size = long.Parse(node.SelectSingleNode("FileSizeKB").InnerText) * 1024;
            int readPercent = int.Parse(node.SelectSingleNode("RWRatio").InnerText);
            TimeSpan duration = Duration(node);
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var buffer = new byte[block];
            var random = new Random();
            long moved = 0;
            var clock = Stopwatch.StartNew();

            try
            {
                using (var stream = new FileStream(file, FileMode.Create, FileAccess.ReadWrite, FileShare.None, block))
                {
                    for (long written = 0; written < size; written += block)
                    {
                        random.NextBytes(buffer);
                        stream.Write(buffer, 0, block);
                        moved += block;
                    }

                    for (long i = 0; clock.Elapsed < duration; i++)
                    {
                        stream.Position = i * block % size;
                        if (random.Next(100) < readPercent)
                        {
                            moved += stream.Read(buffer, 0, block);
                        }
                        else
                        {
                            stream.Write(buffer, 0, block);
                            moved += block;
                        }
                    }
                }
            }
            finally
            {
                File.Delete(file);
            }

            return moved / clock.Elapsed.TotalSeconds / 1048576;
        }
    }
}
