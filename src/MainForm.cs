/*
 * Shows a window that runs a fixed list of PC checks on a background thread, fills in one row per
 * check as each result arrives, then sets a summary banner and lets the user copy a plain-text
 * report. The constructor builds every control with sizes scaled to the screen DPI, and OnShown
 * starts the first run. The worker posts each result back through OnUi, and Finish is queued last,
 * so it runs on the UI thread after every row has been updated. The results array, the rows and
 * Checks.Titles share one index. LayoutAll runs after every change and uses Place first to measure
 * and then to position.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace ZenreLor.SpecChecker
{
    internal class MainForm : Form
    {
        private const int BaseWidth = 780;

        /// <summary>
        /// Screen DPI divided by 96, so 144 DPI gives 1.5; every pixel size goes through S with
        /// this value.
        /// </summary>
        private readonly float scale;
        private readonly HeaderBar header;
        private readonly Panel body;
        private readonly Banner banner;
        private readonly Card card;
        private readonly CheckRow[] rows;
        private readonly AppButton copyButton;
        private readonly AppButton againButton;
        private readonly AppButton closeButton;
        private readonly Label footer;

        /// <summary>
        /// Replaced with fresh placeholders by ResetResults at the start of each run, and filled
        /// slot by slot as the worker reports.
        /// </summary>
        private CheckResult[] results;
        private DateTime checkedAt;
        /// <summary>
        /// True from StartChecks until Finish, so only one worker runs at a time.
        /// </summary>
        private bool busy;
        /// <summary>
        /// Stays empty until a run ends; BuildReport leaves out the Computer line while it is
        /// empty.
        /// </summary>
        private string pcModel = "";

        public MainForm()
        {
            using (Graphics g = this.CreateGraphics())
                scale = g.DpiX / 96f;
            Text = "Northwind Diagnostics PC Spec Checker";
            Font = new Font("Segoe UI", 9f);
            // Sizes are already multiplied by scale through S, so automatic form scaling is turned
            // off.
            AutoScaleMode = AutoScaleMode.None;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Palette.Page;
            // Any failure to read the executable's icon leaves the default icon in place.
            try { Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath); }
            catch (Exception) { }

            header = new HeaderBar(scale);
            header.Dock = DockStyle.Top;
            header.Height = S(68);

            body = new Panel();
            body.Dock = DockStyle.Fill;
            body.BackColor = Palette.Page;

            banner = new Banner(scale);
            banner.KitButton.Click += delegate { OpenKitLink(); };

            card = new Card();
            rows = new CheckRow[Checks.Titles.Length];
            for (int i = 0; i < rows.Length; i++)
            {
                rows[i] = new CheckRow(scale);
                card.Controls.Add(rows[i]);
            }

            copyButton = new AppButton("Copy results to send to us", ButtonKind.Primary, scale);
            copyButton.Click += delegate { CopyResults(); };
            againButton = new AppButton("Check again", ButtonKind.Secondary, scale);
            againButton.Click += delegate { StartChecks(); };
            closeButton = new AppButton("Close", ButtonKind.Secondary, scale);
            closeButton.Click += delegate { Close(); };
            // Setting CancelButton lets Esc close the window the same way the Close button does.
            CancelButton = closeButton;

            footer = new Label();
            footer.AutoSize = false;
            footer.ForeColor = Palette.Muted;
            footer.Font = new Font("Segoe UI", 8.5f);
            // The footer text is drawn exactly as written, with no ampersand treated as an
            // access-key marker.
            footer.UseMnemonic = false;
            footer.Text = "Northwind Diagnostics  ·  555-0100  ·  PC Spec Checker v1.0"
                + "\nThis tool only reads information about this PC. It doesn't change any settings, and it doesn't collect or send any data.";

            body.Controls.Add(banner);
            body.Controls.Add(card);
            body.Controls.Add(copyButton);
            body.Controls.Add(againButton);
            body.Controls.Add(closeButton);
            body.Controls.Add(footer);

            // Body is added before header because WinForms docks the last-added control first, so
            // the header claims the top and the body fills what remains.
            Controls.Add(body);
            Controls.Add(header);

            // Provisional size only; LayoutAll resizes the window to fit its content.
            ClientSize = new Size(S(BaseWidth), S(640));
            ResetResults();
            LayoutAll();
        }

        /// <summary>
        /// Math.Round rounds halves to even, so at scale 1.25, S(18) is 22.5 and becomes 22.
        /// </summary>
        private int S(float v) { return (int)Math.Round(v * scale); }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Starting here, not in the constructor, means the window is already visible while
            // rows show their checking state.
            StartChecks();
        }

        private void ResetResults()
        {
            // Each result starts with status Checking, so the rows and banner show progress before
            // any check finishes.
            results = new CheckResult[Checks.Titles.Length];
            for (int i = 0; i < results.Length; i++)
            {
                results[i] = new CheckResult(Checks.Titles[i]);
                rows[i].Result = results[i];
            }
            banner.SetState(Status.Checking, "Checking your PC…", "This only takes a few seconds.");
        }

        private void StartChecks()
        {
            // Clicks on Check again during a run are ignored.
            if (busy) return;
            busy = true;
            copyButton.Enabled = false;
            againButton.Enabled = false;
            ResetResults();
            LayoutAll();

            // Checks run one after another on this thread; as a background thread it doesn't keep
            // the process alive once the window closes.
            new Thread(delegate()
            {
                for (int i = 0; i < Checks.Titles.Length; i++)
                {
                    // A C# for loop shares one variable across iterations, so each queued delegate
                    // gets its own copy of the index.
                    int index = i;
                    CheckResult r = Checks.Run(index);
                    // Controls are touched only inside OnUi delegates, which run on the UI thread
                    // in the order they were queued.
                    OnUi(delegate { results[index] = r; rows[index].Result = r; LayoutAll(); });
                }
                string model = Checks.GetPcModel();
                // Queued after the last row update, so Finish sees every result in place.
                OnUi(delegate { pcModel = model; Finish(); });
            }) { IsBackground = true }.Start();
        }

        private void OnUi(MethodInvoker action)
        {
            try
            {
                // Once the form is gone, BeginInvoke can throw InvalidOperationException; the
                // catch below drops the update.
                if (!IsDisposed)
                    BeginInvoke(action);
            }
            catch (InvalidOperationException)
            {
                // The form closed while a check was still running.
            }
        }

        private void Finish()
        {
            // Timestamp of the end of the run, printed in the report.
            checkedAt = DateTime.Now;
            int fails = 0, warns = 0;
            foreach (CheckResult r in results)
            {
                if (r.Status == Status.Fail) fails++;
                else if (r.Status == Status.Warn) warns++;
            }
            // Any failure decides the banner. For example, 3 failures give "3 items below don't
            // meet the requirements"; with warnings only, the banner still reads ready and points
            // to the notes.
            if (fails > 0)
                banner.SetState(Status.Fail, "Your PC isn't ready",
                    (fails == 1 ? "1 item below doesn't" : fails + " items below don't") + " meet the requirements."
                    + " We can set you up with a PC that's ready to go.");
            else if (warns > 0)
                banner.SetState(Status.Pass, "Your PC is ready",
                    "It meets the minimum requirements. Please review the notes below.");
            else
                banner.SetState(Status.Pass, "Your PC is ready",
                    "This PC meets all the requirements for the OEM diagnostic software setup.");

            busy = false;
            copyButton.Enabled = true;
            againButton.Enabled = true;
            LayoutAll();

            // The banner's action button sits inside the scrollable area. When it
            // applies, focus there so Enter activates it and its position is brought
            // into view automatically. Otherwise leave focus on the copy button.
            if (fails > 0)
                banner.KitButton.Focus();
            else
                copyButton.Focus();
        }

        // ---------- Layout ----------

        /// <summary>
        /// Sizes the window to fit the screen. If the content is taller than the
        /// usable area, the content column is narrowed so a vertical scrollbar
        /// fits beside it - so the window never opens off the top or bottom edge.
        /// </summary>
        private void LayoutAll()
        {
            // Example at scale 1: width 780 minus 36 for the sides gives contentW 744. If the
            // content is taller than maxContentH, the width shrinks by the scrollbar width and is
            // measured again, because narrower text can wrap onto more lines.
            Rectangle work = Screen.FromControl(this).WorkingArea;
            // Measured from the window's current size, which works because the title bar and
            // borders stay the same height whenever the client height changes.
            int chrome = Height - ClientSize.Height;   // title bar + borders
            int maxContentH = work.Height - chrome;    // usable space for the content area
            int width = S(BaseWidth);
            int sides = S(18) * 2;
            int contentW = width - sides;

            int contentH = header.Height + Place(contentW, false);
            bool scroll = contentH > maxContentH;
            if (scroll)
            {
                contentW -= SystemInformation.VerticalScrollBarWidth;
                contentH = header.Height + Place(contentW, false);
            }

            // Layout is suspended so the scroll setting, the window size and the control positions
            // are applied in one pass.
            SuspendLayout();
            body.AutoScroll = scroll;
            // The window is never taller than the usable screen height; anything beyond that
            // scrolls inside the body.
            ClientSize = new Size(width, Math.Min(contentH, maxContentH));
            Place(contentW, true);
            ResumeLayout(true);

            // Keep the title bar on screen so the window can always be dragged.
            if (Bottom > work.Bottom)
                Top = Math.Max(work.Top, work.Bottom - Height);
        }

        /// <summary>
        /// Positions everything inside the content area for a given content width.
        /// </summary>
        private int Place(int contentW, bool apply)
        {
            // With apply false nothing moves and only the total height is returned; LayoutAll uses
            // this to measure before committing.
            int x = S(18);
            // AutoScrollPosition.Y is zero or negative once scrolled, and adding it keeps controls
            // aligned with the current scroll offset.
            int scrollY = apply ? body.AutoScrollPosition.Y : 0;
            int y = S(16);

            int bh = banner.MeasureHeight(contentW);
            if (apply) banner.SetBounds(x, y + scrollY, contentW, bh);
            y += bh + S(12);

            // Rows sit 1 pixel inside the card on every side, which is why they get contentW - 2
            // and the card gets rowY + 1.
            int rowY = 1;
            for (int i = 0; i < rows.Length; i++)
            {
                int rh = rows[i].MeasureHeight(contentW - 2);
                if (apply)
                {
                    // Only the final row gets IsLast set to true.
                    rows[i].IsLast = i == rows.Length - 1;
                    rows[i].SetBounds(1, rowY, contentW - 2, rh);
                }
                rowY += rh;
            }
            if (apply) card.SetBounds(x, y + scrollY, contentW, rowY + 1);
            y += rowY + 1 + S(14);

            if (apply)
            {
                copyButton.Location = new Point(x, y + scrollY);
                againButton.Location = new Point(copyButton.Right + S(10), y + scrollY);
                closeButton.Location = new Point(x + contentW - closeButton.Width, y + scrollY);
            }
            // Only copyButton's height counts toward the next offset.
            y += copyButton.Height + S(14);

            // The footer height comes from word-wrapping its text at the content width, plus a
            // small margin.
            int fh = TextRenderer.MeasureText(footer.Text, footer.Font,
                new Size(contentW, int.MaxValue), TextFormatFlags.WordBreak).Height + S(4);
            if (apply) footer.SetBounds(x, y + scrollY, contentW, fh);
            y += fh + S(12);

            // The returned value includes the bottom margin, so LayoutAll adds only the header
            // height.
            return y;
        }

        // ---------- Actions ----------

        private string BuildReport()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Northwind Diagnostics - PC Spec Check");
            // The overall line repeats the banner title, which Finish has set by this point.
            sb.AppendLine("Overall: " + banner.Title.ToUpperInvariant());
            sb.AppendLine("Checked: " + checkedAt.ToString("MMM d, yyyy h:mm tt"));
            if (pcModel != "") sb.AppendLine("Computer: " + pcModel);
            sb.AppendLine();
            foreach (CheckResult r in results)
            {
                // Any status other than Pass or Fail is tagged WARN, including a row still in
                // Checking.
                string tag = r.Status == Status.Pass ? "PASS" : (r.Status == Status.Fail ? "FAIL" : "WARN");
                sb.AppendLine("[" + tag + "] " + r.Title + ": " + r.Found);
                // Advice is printed only for rows that didn't pass and have advice text.
                if (r.Status != Status.Pass && r.Advice != "")
                    sb.AppendLine("       " + r.Advice);
            }
            sb.AppendLine();
            sb.AppendLine("Northwind Diagnostics | 555-0100");
            return sb.ToString();
        }

        private void CopyResults()
        {
            // The true argument keeps the text on the clipboard after this program exits.
            try
            {
                // Set up to 5 times with a 100 ms pause: the shell clipboard is
                // sometimes briefly held by another program while it is syncing.
                Clipboard.SetDataObject(BuildReport(), true, 5, 100);
            }
            catch (ExternalException)
            {
                // Returning here means the success message appears only when the copy worked.
                MessageBox.Show(this, "Windows wouldn't let us copy right now. Please try again.",
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            MessageBox.Show(this,
                "Your results are copied.\n\nPaste them (Ctrl+V) into a text message or email and send them"
                + " to Northwind Diagnostics at 555-0100.",
                "Results copied", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void OpenKitLink()
        {
            string url = "[WEBSITE LINK]";
            bool openable = url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
                || url.StartsWith("http://", StringComparison.OrdinalIgnoreCase);
            if (openable)
            {
                // UseShellExecute opens the URL with the default handler; any exception falls
                // through to the message.
                try { Process.Start(new ProcessStartInfo(url) { UseShellExecute = true }); return; }
                catch (Exception) { }  // fall through to the message below
            }
            string msg = "Call Northwind Diagnostics at 555-0100 to get an OEM Toughbook Kit that's ready to go.";
            // A value starting with "http" is added to the message so the user can still see it.
            if (url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                msg += "\n\n" + url;
            MessageBox.Show(this, msg, "Get an OEM Toughbook Kit",
                MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }

    /// <summary>Mutable result holder used while the checks run on a worker thread.</summary>
    internal class CheckResult
    {
        public string Title;
        public Status Status;
        public string Found;
        public string Advice;

        /// <summary>
        /// A new result starts as Checking with "Checking…" shown; an empty Advice string is what
        /// BuildReport treats as having no advice.
        /// </summary>
        public CheckResult(string title)
        {
            Title = title;
            Status = Status.Checking;
            Found = "Checking…";
            Advice = "";
        }
    }
}
