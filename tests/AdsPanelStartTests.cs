/*
 * Checks that LoadStaffs builds the panel, creates its background workers and starts a schedule
 * timer and a queue timer, with the schedule ticking every 1000 ms. It then stops both timers and
 * calls their handlers by reflection: OnTick queues jobs in adList, and repeated ProcessQueue
 * calls must drain the queue. While it drains, at most one worker may be busy and only the head
 * item may be active. With an empty ConnectionString, the local-database job must report it
 * through the static onWriteLog event, which the test subscribes to for its duration.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PluginInterface;
using Xunit;

// The SDK stand-in's settings (FormPlugin.WebApiUrl, ...) are static and the panel's workers post to them: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AdsPanel.Tests
{
    public class AdsPanelStartTests
    {
        /// <summary>
        /// Looks up a non-public instance handler by name and calls it with the owner as sender and
        /// EventArgs.Empty, the usual event-handler signature; a wrong name makes GetMethod return
        /// null and the Invoke call throw.
        /// </summary>
        private static void Call(object owner, string handler) =>
            owner.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, new object[] { owner, System.EventArgs.Empty });

        [Fact]
        public void LoadStaffsBuildsThePanelAndStartsTheTimersAndQueuedJobsRunOneAtATime()
        {
            List<string> log = new List<string>();
            // The lock is there because log lines may be written from worker threads; the final
            // read of log takes the same lock.
            TOnWriteLog sink = (msg, type, color, isBold, isOnce, isOnIcon, onClick, key, font) => { lock (log) log.Add(msg); };
            AdsPanel.onWriteLog += sink;
            // With no connection string the local-database job cannot connect, so the last
            // assertion expects a log line that mentions ConnectionString.
            FormPlugin.ConnectionString = string.Empty; // no local database: its jobs log that
            try
            {
                using (AdsPanel panel = new AdsPanel())
                {
                    panel.LoadStaffs();

                    Assert.Contains(panel.btSetNDCred, panel.Controls.Cast<Control>());
                    Assert.Contains(panel.btOpenZahialgaZaavar, panel.Controls.Cast<Control>());
                    Assert.NotNull(panel.bw_ReclamPic);
                    // Every listed worker field must be non-null right after LoadStaffs, before
                    // any tick has run.
                    foreach (string worker in new[] { "taxpayerWorker", "syncLogWorker", "pendingCountWorker", "vatResendWorker", "emdConstsWorker", "warehouseInputWorker", "saveWorker", "mainBackWorker", "orionTokenWorker", "homeMessageWorker", "adItemsWorker" })
                        Assert.NotNull(Ui.Field<BackgroundWorker>(panel, worker));
                    Timer tick = Ui.Field<Timer>(panel, "scheduleTimer"), pump = Ui.Field<Timer>(panel, "queueTimer");
                    Assert.True(tick.Enabled && pump.Enabled);
                    Assert.Equal(1000, tick.Interval);

                    // Drive both timers' handlers by hand: OnTick queues the one-shot local-database job.
                    tick.Stop();
                    // Stopping both timers keeps real ticks from racing with the handler calls
                    // below, so the queue checks see only hand-driven changes.
                    pump.Stop();
                    IList queue = Ui.Field<IList>(panel, "adList");
                    // Three ticks are run; the assertion only requires that the emdConstsWorker
                    // job is somewhere in the queue, whichever tick queued it.
                    for (int i = 0; i < 3; i++) Call(panel, "OnTick");
                    BackgroundWorker emdConstsWorker = Ui.Field<BackgroundWorker>(panel, "emdConstsWorker");
                    Assert.Contains(queue.Cast<object>(), item => Ui.Field<BackgroundWorker>(item, "Worker") == emdConstsWorker);

                    Stopwatch time = Stopwatch.StartNew();
                    // The 30-second bound turns a stuck job into a failed Assert.Empty instead of
                    // a hung test run.
                    while (queue.Count > 0 && time.ElapsedMilliseconds < 30000)
                    {
                        Call(panel, "ProcessQueue");
                        // Queue invariant after each ProcessQueue call: no two queued workers are
                        // busy at once, and no item after the first has IsActive set.
                        Assert.True(queue.Cast<object>().Count(item => Ui.Field<BackgroundWorker>(item, "Worker").IsBusy) <= 1);
                        Assert.True(queue.Cast<object>().Skip(1).All(item => !Ui.Field<bool>(item, "IsActive")));
                        Ui.Pump(2);
                    }
                    Assert.Empty(queue);
                    lock (log) Assert.Contains(log, line => line.Contains("ConnectionString"));
                }
            }
            finally
            {
                // The event is static, so the sink is removed in finally; otherwise later tests
                // would keep adding lines to this list.
                AdsPanel.onWriteLog -= sink;
            }
        }
    }
}
