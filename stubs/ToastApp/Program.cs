// Stands in for the RalveZa UWP app (package TorritixInc.RalveZa_htrsf667h5kn2) as the Toast plugin launches it, with the
// URI ralveza.ui://toasthandler/notify/default: the app fetches the toasts queued in the service (IToast.GetList through
// the command router), shows each one, and takes it off the queue (IToast.RemoveById). Here "shows" is: one line per toast
// (its texts after the friendly name) appended to toasts.log beside this program (or to the file that the environment variable TOAST_APP_LOG names);
// a withdrawal (IsWithdrawal) is a request to take that friendly name's toast off the Action Center.
using System;
using System.IO;
using System.Linq;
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
