// Part of the stand-in for WMI (System.Management): Win32_Process instances and the Win32_ProcessStartTrace /
// Win32_ProcessStopTrace events, read from this machine's process list (/proc).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace System.Management
{
    internal static class ProcessList
    {
        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr readlink(string path, byte[] buffer, IntPtr size);

        internal static List<ManagementBaseObject> GetInstances()
        {
            return Read().Values.ToList();
        }

        /// <summary>
        ///     Takes the process list now, and gives a poll that answers the processes started (or stopped) since the last poll.
        /// </summary>
        internal static Func<IEnumerable<ManagementBaseObject>> CreateTracePoll(bool started)
        {
            var known = Read();
            return () =>
            {
                var current = Read();
                var changed = started ? current.Where(p => !known.ContainsKey(p.Key)) : known.Where(p => !current.ContainsKey(p.Key));
                var events = changed.Select(p => Trace(p.Value, started ? "Win32_ProcessStartTrace" : "Win32_ProcessStopTrace")).ToList();
                known = current;
                return events;
            };
        }

        internal static uint GetOwnerSid(ManagementBaseObject process, ManagementBaseObject inParameters, ManagementBaseObject outParameters)
        {
            try
            {
                string uid = File.ReadAllLines($"/proc/{process["ProcessId"]}/status").First(l => l.StartsWith("Uid:")).Split('\t')[1];

                // root is this machine's own account, as LocalSystem (S-1-5-18) is Windows'; S-1-22-1-<uid> is the SID that
                // Windows and Samba give to another Unix user.
                outParameters["Sid"] = uid == "0" ? "S-1-5-18" : "S-1-22-1-" + uid;
                return 0;
            }
            catch (IOException)
            {
                return 8;
            }
        }

        private static ManagementBaseObject Trace(ManagementBaseObject process, string className)
        {
            var trace = new ManagementBaseObject(process.NamespacePath, className);
            trace["ProcessName"] = process["Name"];
            trace["ProcessID"] = process["ProcessId"];
            trace["ParentProcessID"] = process["ParentProcessId"];
            return trace;
        }

        private static Dictionary<string, ManagementBaseObject> Read()
        {
            var processes = new Dictionary<string, ManagementBaseObject>();
            foreach (string folder in Directory.GetDirectories("/proc"))
            {
                if (!UInt32.TryParse(Path.GetFileName(folder), out uint pid))
                {
                    continue;
                }

                string stat;
                try
                {
                    stat = File.ReadAllText(folder + "/stat");
                }
                catch (IOException)
                {
                    continue;
                }

                // pid (comm) state ppid ... starttime (field 22): the start time tells a new process from an old one of the same id,
                // the name tells the program a forked process executes from the one it was forked from.
                int close = stat.LastIndexOf(')');
                string[] fields = stat.Substring(close + 2).Split(' ');
                string path = ReadLink(folder + "/exe");
                path = path != null && path.StartsWith("/") ? path : null;
                var process = new ManagementObject(@"root\cimv2", "Win32_Process");
                process["Name"] = path == null ? stat.Substring(stat.IndexOf('(') + 1, close - stat.IndexOf('(') - 1) : Path.GetFileName(path);
                process["ProcessId"] = pid;
                process["ParentProcessId"] = UInt32.Parse(fields[1]);
                process["ExecutablePath"] = path;
                processes[pid + "@" + fields[19] + "@" + process["Name"]] = process;
            }

            return processes;
        }

        private static string ReadLink(string path)
        {
            var buffer = new byte[4096];
            long length = readlink(path, buffer, (IntPtr)buffer.Length).ToInt64();
            return length < 0 ? null : Encoding.UTF8.GetString(buffer, 0, (int)length);
        }
    }
}
