using System;
using System.IO;
using System.Linq;
using System.Threading;
using Torritix.Obviria.Scheduler;
using Xunit;

namespace RalveZa.Tests.Scheduler
{
    public class SchedulerTests
    {
        [Fact]
        public void OneTimeEventFiresWhenItFallsDue()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dat");
            IScheduler scheduler = Torritix.Obviria.Scheduler.Scheduler.GetScheduler(path);
            try
            {
                SchedulerEventArgs fired = null;
                ManualResetEventSlim done = new ManualResetEventSlim();
                scheduler.EventExpired += (sender, e) => { fired = e; done.Set(); };
                DateTime due = DateTime.Now.AddMilliseconds(300);

                scheduler.Start();
                scheduler.RegisterOneTimeEvent("IPrivacy", (EventID)800, due);

                Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
                Assert.True(fired.ScheduledEvent.EventID == 800);
                Assert.Equal(due, fired.ScheduledFor);
                Assert.Empty(scheduler.GetEvents("IPrivacy"));
            }
            finally
            {
                scheduler.Dispose();
                File.Delete(path);
            }
        }

        [Fact]
        public void EventFallingDueWhileItsFileCannotBeSavedStillFires()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            IScheduler scheduler = Torritix.Obviria.Scheduler.Scheduler.GetScheduler(Path.Combine(folder, "events.dat"));
            try
            {
                ManualResetEventSlim done = new ManualResetEventSlim();
                scheduler.EventExpired += (sender, e) => done.Set();
                scheduler.RegisterOneTimeEvent("IPrivacy", (EventID)800, DateTime.Now.AddMilliseconds(500));
                // the file's folder becomes a file, so that saving fails with an IOException
                Directory.Delete(folder, true);
                File.WriteAllText(folder, string.Empty);

                scheduler.Start();

                Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
            }
            finally
            {
                scheduler.Dispose();
                File.Delete(folder);
            }
        }

        [Fact]
        public void ReloadedSchedulerStillHoldsARegistration()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dat");
            try
            {
                IScheduler scheduler = Torritix.Obviria.Scheduler.Scheduler.GetScheduler(path);
                Assert.Null(scheduler.RegisterMonthlyEvent("IUpdate", (EventID)1, 31, TimeSpan.Zero));
                scheduler.RegisterWeeklyEvent("IUpdate", (EventID)2, DayOfWeek.Monday, TimeSpan.FromHours(9));
                scheduler.Dispose();

                using (IScheduler reloaded = Torritix.Obviria.Scheduler.Scheduler.GetScheduler(path))
                {
                    IScheduledEvent scheduled = reloaded.GetEvents("IUpdate").Single();
                    Assert.Equal((RecurrenceType.Weekly, DayOfWeek.Monday, TimeSpan.FromHours(9)), (scheduled.RecurrenceType, scheduled.DayOfWeek.Value, scheduled.TimeOfDay));
                    Assert.True(scheduled.EventID == 2);
                    Assert.Empty(reloaded.GetEvents("IOther"));
                }
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
