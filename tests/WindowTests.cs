/*
 * UI tests that show MainForm or a single control on the test thread and pump messages until the
 * checks finish. They then read the form's private fields and methods by reflection and check the
 * rows, banner, buttons or report against the results array the form holds.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The windows share one display and message loop, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenreLor.SpecChecker.Tests
{
    public class WindowTests
    {
        /// <summary>
        /// Matches the private instance members the tests look up by name. If a member is renamed,
        /// GetField returns null and the lookup throws.
        /// </summary>
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        private static T Get<T>(MainForm form, string field)
        {
            return (T)typeof(MainForm).GetField(field, Private).GetValue(form);
        }

        /// <summary>Shows MainForm as Program makes it and pumps messages until its run ends.</summary>
        private static MainForm ShowAndWait()
        {
            MainForm form = new MainForm();
            form.Show();
            WaitForRun(form);
            return form;
        }

        private static void WaitForRun(MainForm form)
        {
            // Waits at most 60 seconds; after that the loop stops and the assertions that follow
            // judge whatever state was reached.
            DateTime end = DateTime.Now.AddSeconds(60);
            // Keeps pumping while busy is set or the first result is still Checking, and DoEvents
            // lets the form handle its messages on this thread.
            while ((Get<bool>(form, "busy") || Get<CheckResult[]>(form, "results")[0].Status == Status.Checking)
                && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        private static void AssertFinished(MainForm form)
        {
            CheckResult[] results = Get<CheckResult[]>(form, "results");
            CheckRow[] rows = Get<CheckRow[]>(form, "rows");
            Assert.Equal(Checks.Titles.Length, results.Length);
            for (int i = 0; i < results.Length; i++)
            {
                Assert.NotEqual(Status.Checking, results[i].Status);
                Assert.Same(results[i], rows[i].Result);
            }
        }

        [Fact]
        public void StartFillsEveryRowAndTheBannerGivesTheirVerdict()
        {
            using (MainForm form = ShowAndWait())
            {
                AssertFinished(form);
                bool failed = Array.Exists(Get<CheckResult[]>(form, "results"),
                    delegate(CheckResult r) { return r.Status == Status.Fail; });
                Assert.Equal(failed ? "Your PC isn't ready" : "Your PC is ready", Get<Banner>(form, "banner").Title);
            }
        }

        [Fact]
        public void CheckAgainRunsAnewWithItsButtonsDisabledUntilTheEnd()
        {
            using (MainForm form = ShowAndWait())
            {
                CheckResult[] before = Get<CheckResult[]>(form, "results");
                AppButton copy = Get<AppButton>(form, "copyButton");
                AppButton again = Get<AppButton>(form, "againButton");
                again.PerformClick();
                // These are checked right after the click, with no pumping, so the click itself
                // must replace the results array and disable both buttons.
                Assert.NotSame(before, Get<CheckResult[]>(form, "results"));
                Assert.False(copy.Enabled);
                Assert.False(again.Enabled);
                WaitForRun(form);
                AssertFinished(form);
                Assert.True(copy.Enabled);
                Assert.True(again.Enabled);
            }
        }

        [Fact]
        public void ReportMatchesTheBannerAndTagsEveryCheckWithItsAdvice()
        {
            using (MainForm form = ShowAndWait())
            {
                // BuildReport takes no arguments and returns the report text. Its second line must
                // be "Overall: " followed by the banner title in upper case.
                string report = (string)typeof(MainForm).GetMethod("BuildReport", Private).Invoke(form, null);
                string[] lines = report.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                Assert.Equal("Overall: " + Get<Banner>(form, "banner").Title.ToUpperInvariant(), lines[1]);
                foreach (CheckResult r in Get<CheckResult[]>(form, "results"))
                {
                    string tag = r.Status == Status.Pass ? "PASS" : (r.Status == Status.Warn ? "WARN" : "FAIL");
                    int at = Array.IndexOf(lines, "[" + tag + "] " + r.Title + ": " + r.Found);
                    Assert.True(at > 0, r.Title);
                    // The line after a check's tag line must be its advice, indented seven spaces,
                    // exactly when the check didn't pass and has advice; otherwise that line must
                    // differ.
                    Assert.Equal(r.Status != Status.Pass && r.Advice != "", lines[at + 1] == "       " + r.Advice);
                }
            }
        }

        [Fact]
        public void EscapeClicksCloseAndTheWindowCloses()
        {
            // Not in a using block, because closing the form is expected to dispose it, which the
            // last assertion checks.
            MainForm form = ShowAndWait();
            // Calls ProcessDialogKey directly, as the Escape key would, then pumps once before
            // checking.
            typeof(Form).GetMethod("ProcessDialogKey", Private).Invoke(form, new object[] { Keys.Escape });
            Application.DoEvents();
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void BannerButtonShowsOnlyOnFailAndTitleFollowsTheState()
        {
            using (Form host = new Form())
            {
                Banner banner = new Banner(1f);
                host.Controls.Add(banner);
                // The host is shown because a child's Visible reads false while its parent is
                // hidden, which would hide the Fail case.
                host.Show();
                banner.SetState(Status.Pass, "Your PC is ready", "Message");
                int passHeight = banner.MeasureHeight(600);
                foreach (Status s in new Status[] { Status.Checking, Status.Pass, Status.Fail })
                {
                    banner.SetState(s, "Title " + s, "Message");
                    Assert.Equal("Title " + s, banner.Title);
                    Assert.Equal(s == Status.Fail, banner.KitButton.Visible);
                }
                // On Fail, Flow reserves the button's height plus a gap, so with the same message
                // the banner measures at least one button taller than on Pass.
                Assert.True(banner.MeasureHeight(600) >= passHeight + banner.KitButton.Height);
            }
        }

        [Fact]
        public void RowAdviceAddsHeightOnlyForWarnAndFail()
        {
            CheckRow row = new CheckRow(1f);
            foreach (Status s in new Status[] { Status.Pass, Status.Warn, Status.Fail })
            {
                CheckResult r = new CheckResult("Memory (RAM)");
                r.Status = s;
                r.Found = "8 GB";
                row.Result = r;
                int plain = row.MeasureHeight(600);
                // r is the same object the row already holds, so advice set after the first
                // measure is seen by the second, and Flow adds it only for Warn and Fail.
                r.Advice = "Add more memory.";
                Assert.Equal(s != Status.Pass, row.MeasureHeight(600) > plain);
            }
        }
    }
}
