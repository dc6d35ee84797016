// Stand-in for the Rebex terminal library: a Windows Forms control that shows a terminal's screen.
// It binds to a shell channel, which it reads on a background thread, raising DataReceived after each
// chunk and CursorChanged when the cursor moves, on that thread.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Rebex.TerminalEmulation
{
    /// <summary>
    /// Unlike the Rebex control, this stub handles no keyboard input and draws no cursor: it only
    /// paints the screen's lines, so text reaches the server only through SendToServer.
    /// </summary>
    public class TerminalControl : Control
    {
        private readonly VirtualTerminal terminal = new VirtualTerminal(80, 25);

        public TerminalControl()
        {
            Font = new Font(FontFamily.GenericMonospace, 10);
            BackColor = Color.Black;
            ForeColor = Color.LightGray;
            DoubleBuffered = true;
            terminal.DataReceived += (sender, e) =>
            {
                DataReceivedEventHandler received = DataReceived;
                if (received != null) received(this, new DataReceivedEventArgs());
                if (IsHandleCreated) BeginInvoke((MethodInvoker)Invalidate);
            };
            terminal.CursorChanged += (sender, e) =>
            {
                EventHandler moved = CursorChanged;
                if (moved != null) moved(this, e);
            };
        }

        public event DataReceivedEventHandler DataReceived;

        public new event EventHandler CursorChanged;

        public TerminalOptions Options
        {
            get { return terminal.Options; }
            set { terminal.Options = value; }
        }

        public TerminalScreen Screen
        {
            get { return terminal.Screen; }
        }

        public void Bind(IShellChannelFactory factory)
        {
            terminal.Bind(factory);
        }

        public void SendToServer(string text)
        {
            terminal.SendToServer(text);
        }

        public void SendToServer(FunctionKey key)
        {
            terminal.SendToServer(key);
        }

        public void Save(string path, TerminalCaptureFormat format, TerminalCaptureOptions options)
        {
            using (var file = File.Create(path))
                terminal.Save(file, format, options);
        }

        public void Save(Stream stream, TerminalCaptureFormat format, TerminalCaptureOptions options)
        {
            terminal.Save(stream, format, options);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int lineHeight = Font.Height;
            int row = 0;
            foreach (string line in Screen.GetLines(false))
                TextRenderer.DrawText(e.Graphics, line, Font, new Point(0, row++ * lineHeight), ForeColor);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) terminal.Dispose();
            base.Dispose(disposing);
        }
    }
}
