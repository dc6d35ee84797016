// Stand-in for the Rebex terminal library: a terminal without a control. It binds to a shell channel,
// reads it on a background thread into its screen, and sends text and keys to the server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace Rebex.TerminalEmulation
{
    public class VirtualTerminal : IDisposable
    {
        private readonly Decoder decoder = new UTF8Encoding(false).GetDecoder();
        private ShellChannel channel;
        private volatile bool disposed;

        public VirtualTerminal(int columns, int rows)
        {
            Screen = new TerminalScreen(columns, rows);
            Options = new TerminalOptions();
        }

        public TerminalOptions Options { get; set; }

        public TerminalScreen Screen { get; private set; }

        /// <summary>Raised on the reading thread after each chunk of data is shown.</summary>
        internal event EventHandler DataReceived;

        /// <summary>Raised on the reading thread when the cursor has moved.</summary>
        internal event EventHandler CursorChanged;

        public void Bind(IShellChannelFactory factory)
        {
            channel = factory.CreateShellChannel(Options, Screen.Columns, Screen.Rows);
            var reader = new Thread(Read);
            reader.IsBackground = true;
            reader.Start(channel);
        }

        private void Read(object state)
        {
            var bound = (ShellChannel)state;
            byte[] buffer = new byte[4096];
            try
            {
                while (!disposed)
                {
                    PollResult poll = bound.Poll(100000);
                    if (poll == PollResult.Stopped) break;
                    if (poll == PollResult.NoData) { Thread.Sleep(10); continue; }
                    int read = bound.Receive(buffer, 0, buffer.Length);
                    if (read <= 0) break;
                    char[] text = new char[decoder.GetCharCount(buffer, 0, read)];
                    decoder.GetChars(buffer, 0, read, text, 0);
                    Show(new string(text));
                }
            }
            catch (Exception)
            {
                // The channel was closed or broke: the terminal stops reading.
            }
        }

        private void Show(string text)
        {
            int left = Screen.CursorLeft, top = Screen.CursorTop;
            Screen.Write(text);
            EventHandler received = DataReceived;
            if (received != null) received(this, EventArgs.Empty);
            EventHandler moved = CursorChanged;
            if (moved != null && (left != Screen.CursorLeft || top != Screen.CursorTop)) moved(this, EventArgs.Empty);
        }

        /// <summary>
        /// Internal in this stub, whereas Rebex's VirtualTerminal offers SendToServer as a public
        /// method.
        /// </summary>
        internal void SendToServer(string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            channel.Send(data, 0, data.Length);
            if (Options.LocalEcho) Show(text);
        }

        internal void SendToServer(FunctionKey key)
        {
            byte[] data = Encoding.ASCII.GetBytes(Sequence(key));
            channel.Send(data, 0, data.Length);
        }

        /// <summary>The VT sequence a key sends.</summary>
        private static string Sequence(FunctionKey key)
        {
            switch (key)
            {
                case FunctionKey.Backspace: return "\x7f";
                case FunctionKey.Enter: return "\r";
                case FunctionKey.Escape: return "\x1b";
                case FunctionKey.UpArrow: return "\x1b[A";
                case FunctionKey.DownArrow: return "\x1b[B";
                case FunctionKey.RightArrow: return "\x1b[C";
                case FunctionKey.LeftArrow: return "\x1b[D";
                case FunctionKey.Home: return "\x1b[1~";
                case FunctionKey.Insert: return "\x1b[2~";
                case FunctionKey.Delete: return "\x1b[3~";
                case FunctionKey.End: return "\x1b[4~";
                case FunctionKey.PageUp: return "\x1b[5~";
                case FunctionKey.PageDown: return "\x1b[6~";
                case FunctionKey.F1: return "\x1bOP";
                case FunctionKey.F2: return "\x1bOQ";
                case FunctionKey.F3: return "\x1bOR";
                case FunctionKey.F4: return "\x1bOS";
            }
            // F5 to F20 send ESC [ n ~, with the gaps of the VT220 keyboard.
            int[] codes = { 15, 17, 18, 19, 20, 21, 23, 24, 25, 26, 28, 29, 31, 32, 33, 34 };
            return "\x1b[" + codes[key - FunctionKey.F5] + "~";
        }

        /// <summary>
        /// Internal in this stub and only for a stream, whereas Rebex's VirtualTerminal offers Save
        /// as a public method.
        /// </summary>
        internal void Save(Stream stream, TerminalCaptureFormat format, TerminalCaptureOptions options)
        {
            bool history = (options & (TerminalCaptureOptions.IncludeEntireHistory | TerminalCaptureOptions.HistoryBuffer)) != 0;
            string newLine = (options & TerminalCaptureOptions.CarriageReturnLineFeed) != 0 ? "\r\n" : "\n";
            var writer = new StreamWriter(stream, new UTF8Encoding(false), 4096, true);
            foreach (string line in Screen.GetLines(history))
                writer.Write((format == TerminalCaptureFormat.PlainText ? line.TrimEnd() : line) + newLine);
            writer.Flush();
        }

        public void Dispose()
        {
            disposed = true;
            if (channel != null) channel.Close();
        }
    }
}
