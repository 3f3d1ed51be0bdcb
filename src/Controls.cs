using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZenreLor.SpecChecker
{
    internal enum Status { Checking, Pass, Warn, Fail }

    internal enum ButtonKind { Primary, Secondary }

    internal static class Palette
    {
        public static readonly Color Page = Color.FromArgb(243, 245, 248);
        public static readonly Color Header = Color.FromArgb(22, 48, 84);
        public static readonly Color Text = Color.FromArgb(32, 38, 46);
        public static readonly Color Muted = Color.FromArgb(102, 110, 120);
        public static readonly Color Border = Color.FromArgb(216, 221, 228);
        // Indexed by Status, in the enum's order: Checking, Pass, Warn, Fail.
        public static readonly Color[] ByStatus =
            { Muted, Color.FromArgb(16, 124, 65), Color.FromArgb(176, 104, 0), Color.FromArgb(196, 43, 28) };
    }

    internal class AppButton : Button
    {
        public AppButton(string text, ButtonKind kind, float scale)
        {
            bool primary = kind == ButtonKind.Primary;
            Text = text;
            // Set here rather than inherited, so the size measured below is the one drawn.
            Font = new Font("Segoe UI", 9f, FontStyle.Bold);
            FlatStyle = FlatStyle.Flat;
            BackColor = primary ? Palette.Header : Color.White;
            ForeColor = primary ? Color.White : Palette.Text;
            FlatAppearance.BorderColor = primary ? Palette.Header : Palette.Border;
            // Sized when made: MainForm places the buttons by Width and Right before they are shown.
            Size = new Size(TextRenderer.MeasureText(text, Font).Width + (int)Math.Round(32 * scale),
                (int)Math.Round(34 * scale));
        }
    }

    /// <summary>
    /// Base of the painted controls. Wrap both measures and draws text, so a height that was
    /// measured is the height that is painted.
    /// </summary>
    internal class ScaledControl : Control
    {
        private const TextFormatFlags Flags = TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix;
        private readonly float scale;

        protected ScaledControl(float scale)
        {
            this.scale = scale;
            DoubleBuffered = true;
            ResizeRedraw = true;
            BackColor = Color.White;
        }

        protected int S(float v) { return (int)Math.Round(v * scale); }

        /// <summary>
        /// Returns the height of text wrapped to width w; draws it at x, y as well when g is given.
        /// </summary>
        protected static int Wrap(Graphics g, string text, Font font, Color color, int x, int y, int w)
        {
            int h = TextRenderer.MeasureText(text, font, new Size(w, int.MaxValue), Flags).Height;
            if (g != null)
                TextRenderer.DrawText(g, text, font, new Rectangle(x, y, w, h), color, Flags);
            return h;
        }
    }

    internal class HeaderBar : ScaledControl
    {
        private readonly Font nameFont = new Font("Segoe UI", 15f, FontStyle.Bold);

        public HeaderBar(float scale) : base(scale)
        {
            BackColor = Palette.Header;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int y = S(10) + Wrap(e.Graphics, "PC Spec Checker", nameFont, Color.White, S(18), S(10), Width);
            Wrap(e.Graphics, "Northwind Diagnostics", Font, Palette.Border, S(20), y, Width);
        }
    }

    internal class Banner : ScaledControl
    {
        public readonly AppButton KitButton;
        private readonly Font titleFont = new Font("Segoe UI", 13f, FontStyle.Bold);
        private Status status;
        private string title = "";
        private string message = "";

        public Banner(float scale) : base(scale)
        {
            KitButton = new AppButton("Get an OEM Toughbook Kit", ButtonKind.Primary, scale);
            KitButton.Visible = false;
            Controls.Add(KitButton);
        }

        public string Title { get { return title; } }

        public void SetState(Status status, string title, string message)
        {
            this.status = status;
            this.title = title;
            this.message = message;
            KitButton.Visible = status == Status.Fail;
            Invalidate();
        }

        public int MeasureHeight(int width) { return Flow(null, width); }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Flow leaves the button's room at the bottom, so it is placed from the bottom edge.
            KitButton.Location = new Point(S(20), Height - S(14) - KitButton.Height);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (SolidBrush b = new SolidBrush(Palette.ByStatus[(int)status]))
                e.Graphics.FillRectangle(b, 0, 0, S(5), Height);
            using (Pen p = new Pen(Palette.Border))
                e.Graphics.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
            Flow(e.Graphics, Width);
        }

        /// <summary>Measures, and with g draws, the title and message; returns the height used.</summary>
        private int Flow(Graphics g, int width)
        {
            int x = S(20);
            int w = width - x - S(16);
            int y = S(14);
            y += Wrap(g, title, titleFont, Palette.ByStatus[(int)status], x, y, w) + S(4);
            y += Wrap(g, message, Font, Palette.Text, x, y, w);
            // Read from the status, not KitButton.Visible, which stays false until the form shows.
            if (status == Status.Fail)
                y += S(12) + KitButton.Height;
            return y + S(14);
        }
    }

    /// <summary>The white box around the rows; they sit one pixel inside its border.</summary>
    internal class Card : Panel
    {
        public Card()
        {
            BackColor = Color.White;
            ResizeRedraw = true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (Pen p = new Pen(Palette.Border))
                e.Graphics.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
        }
    }

    internal class CheckRow : ScaledControl
    {
        // Indexed by Status, in the enum's order.
        private static readonly string[] Words = { "Checking…", "Pass", "Warning", "Fail" };
        private readonly Font bold = new Font("Segoe UI", 9f, FontStyle.Bold);
        private CheckResult result;
        public bool IsLast;

        public CheckRow(float scale) : base(scale) { }

        public CheckResult Result
        {
            get { return result; }
            set { result = value; Invalidate(); }
        }

        public int MeasureHeight(int width) { return Flow(null, width); }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Flow(e.Graphics, Width);
            if (!IsLast)
                using (Pen p = new Pen(Palette.Border))
                    e.Graphics.DrawLine(p, S(14), Height - 1, Width - S(14), Height - 1);
        }

        /// <summary>Measures, and with g draws, the mark, title, found and advice texts.</summary>
        private int Flow(Graphics g, int width)
        {
            Color color = Palette.ByStatus[(int)result.Status];
            int top = S(12);
            if (g != null)
                using (SolidBrush b = new SolidBrush(color))
                    g.FillEllipse(b, S(14), top + S(3), S(10), S(10));
            Wrap(g, Words[(int)result.Status], bold, color, S(30), top, S(96));
            int x = S(132);
            int w = width - x - S(14);
            int y = top + Wrap(g, result.Title, bold, Palette.Text, x, top, w);
            y += Wrap(g, result.Found, Font, Palette.Text, x, y, w);
            if ((result.Status == Status.Warn || result.Status == Status.Fail) && result.Advice != "")
                y += S(4) + Wrap(g, result.Advice, Font, color, x, y + S(4), w);
            return y + S(12);
        }
    }
}
