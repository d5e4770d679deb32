// Stands in for the RalveZa UWP app (package TorritixInc.RalveZa_htrsf667h5kn2) as the Toast plugin launches it, with the
// URI ralveza.ui://toasthandler/notify/default: the app fetches the toasts queued in the service (IToast.GetList through
// the command router), shows each one, and takes it off the queue (IToast.RemoveById). Here "shows" is: one line per toast
// (its texts after the friendly name) appended to toasts.log beside this program (or to the file that the environment variable TOAST_APP_LOG names);
// a withdrawal (IsWithdrawal) is a request to take that friendly name's toast off the Action Center. The app runs once: a launch
// while it runs goes to the running one, which fetches again for it.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using RalveZa.Client;
using RalveZa.Contract;
using RalveZa.Contract.Toast;

namespace RalveZa.ToastApp
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string uri = args.Length > 0 ? args[0] : string.Empty;
            string log = Environment.GetEnvironmentVariable("TOAST_APP_LOG")
                ?? Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), "toasts.log");

            // A launch leaves its URI in the activations file. The running app holds byte 1 of the lock file and takes the URIs
            // left there until there are none; byte 0 is held while the file is read or written.
            string activations = Path.Combine(Path.GetTempPath(), "RalveZa.ToastApp.activations");
            using (FileStream lockFile = new FileStream(activations + ".lock", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                if (!Locked(lockFile, () =>
                    {
                        File.AppendAllText(activations, uri + "\n");
                        return TryLock(lockFile, 1);
                    }))
                {
                    return 0;
                }

                int result = 0;
                string[] uris;
                while ((uris = Locked(lockFile, () =>
                    {
                        string[] taken = File.ReadAllLines(activations);
                        File.WriteAllText(activations, string.Empty);
                        if (taken.Length == 0)
                        {
                            lockFile.Unlock(1, 1);
                        }
                        return taken;
                    })).Length > 0)
                {
                    foreach (string activation in uris)
                    {
                        result = Math.Max(result, Activate(activation, log));
                    }
                }

                return result;
            }
        }

        private static bool TryLock(FileStream file, long position)
        {
            try
            {
                file.Lock(position, 1);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        private static T Locked<T>(FileStream file, Func<T> action)
        {
            while (!TryLock(file, 0))
            {
                Thread.Sleep(10);
            }
            try
            {
                return action();
            }
            finally
            {
                file.Unlock(0, 1);
            }
        }

        private static int Activate(string uri, string log)
        {
            if (!uri.StartsWith("ralveza.ui://toasthandler/", StringComparison.OrdinalIgnoreCase))
            {
                File.AppendAllText(log, $"{DateTime.UtcNow:s}Z {uri}: not a toast handler URI\n");
                return 1;
            }

            IToast toast = new RalveZaClient("CommandRouter", false).Create<IToast>(new ClientInfo("ralveza", new Version(1, 0)));

            foreach (ToastNotificationModel model in toast.GetList())
            {
                string what = model.IsWithdrawal ? "withdraw" : "show";
                File.AppendAllText(log, $"{DateTime.UtcNow:s}Z {uri}: {what} {model.Id} {model.Contract} {model.FriendlyName}{string.Concat(model.VisualChildren.OfType<ToastAdaptiveText>().Select(t => " | " + t.Text))}\n");
                toast.RemoveById(model.Id);
            }

            return 0;
        }
    }
}
