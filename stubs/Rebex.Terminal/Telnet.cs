// Stand-in for the Rebex terminal library: a Telnet client over TCP with the minimal Telnet handling a
// server needs. Every option the server asks for is refused; IAC IAC is one data byte.
using System;
using System.Net.Sockets;
using Rebex.TerminalEmulation;

namespace Rebex.Net
{
    public class Telnet : IShellChannelFactory
    {
        private readonly string host;
        private readonly int port;
        private TcpClient client;

        public Telnet(string host, int port)
        {
            this.host = host;
            this.port = port;
        }

        /// <summary>In milliseconds; 0 means none.</summary>
        public int Timeout { get; set; }

        private TcpClient Connect()
        {
            if (client != null) return client;
            var tcp = new TcpClient();
            try
            {
                ConnectWithin(tcp, host, port, Timeout);
            }
            catch
            {
                tcp.Close();
                throw;
            }
            tcp.SendTimeout = Timeout;
            client = tcp;
            return client;
        }

        /// <summary>Connects a TCP client to the host, giving up after the timeout in milliseconds (0: none).</summary>
        internal static void ConnectWithin(TcpClient tcp, string host, int port, int timeout)
        {
            IAsyncResult connecting = tcp.BeginConnect(host, port, null, null);
            if (timeout > 0 && !connecting.AsyncWaitHandle.WaitOne(timeout))
                throw new TimeoutException("Connecting to " + host + ":" + port + " timed out.");
            tcp.EndConnect(connecting);
        }

        /// <summary>Connects, when not yet connected, and starts the remote shell.</summary>
        public Shell StartShell()
        {
            Connect();
            // The Shell returned here has no members and starts nothing on the server; only the
            // TCP connection is made. The Rebex StartShell gives a shell object for sending
            // commands and reading their output.
            return new Shell();
        }

        ShellChannel IShellChannelFactory.CreateShellChannel(TerminalOptions options, int columns, int rows)
        {
            return new TelnetChannel(Connect(), columns, rows);
        }

        private sealed class TelnetChannel : ShellChannel
        {
            private const byte Iac = 255, Dont = 254, Do = 253, Wont = 252, Will = 251, Sb = 250, Se = 240;

            private readonly TcpClient client;
            private readonly NetworkStream stream;
            private readonly byte[] raw = new byte[4096];
            private int width;
            private int height;
            // Where the decoder stands between reads: 0 in data, else the byte that came before.
            private byte command;
            private bool subnegotiation;

            public TelnetChannel(TcpClient client, int width, int height)
            {
                this.client = client;
                stream = client.GetStream();
                this.width = width;
                this.height = height;
            }

            public override ShellChannelOptions Options { get { return ShellChannelOptions.RedirectIO; } }
            public override int Available { get { return Connected ? client.Available : -1; } }
            public override bool Connected { get { return client.Client != null && client.Connected; } }
            public override int TerminalWidth { get { return width; } }
            public override int TerminalHeight { get { return height; } }

            public override ShellChannelState GetConnectionState()
            {
                return Connected ? ShellChannelState.Connected : ShellChannelState.Disconnected;
            }

            public override PollResult Poll(int microSeconds)
            {
                if (!Connected) return PollResult.Stopped;
                return client.Client.Poll(microSeconds, SelectMode.SelectRead) ? PollResult.Received : PollResult.NoData;
            }

            public override int Send(byte[] buffer, int offset, int count)
            {
                var escaped = new System.IO.MemoryStream(count);
                for (int i = offset; i < offset + count; i++)
                {
                    if (buffer[i] == Iac) escaped.WriteByte(Iac);
                    escaped.WriteByte(buffer[i]);
                }
                stream.Write(escaped.GetBuffer(), 0, (int)escaped.Length);
                return count;
            }

            /// <summary>Waits for data, answering the server's option requests; 0 once the server has closed.</summary>
            public override int Receive(byte[] buffer, int offset, int count)
            {
                while (true)
                {
                    int read = stream.Read(raw, 0, Math.Min(raw.Length, count));
                    if (read <= 0) return 0;
                    int data = Decode(read, buffer, offset);
                    if (data > 0) return data;
                }
            }

            private int Decode(int read, byte[] buffer, int offset)
            {
                int data = 0;
                for (int i = 0; i < read; i++)
                {
                    byte b = raw[i];
                    if (command == Iac)
                    {
                        command = 0;
                        if (b == Iac && !subnegotiation) buffer[offset + data++] = b;
                        else if (b == Sb) subnegotiation = true;
                        else if (b == Se) subnegotiation = false;
                        else if (b == Do || b == Dont || b == Will || b == Wont) command = b;
                    }
                    else if (command != 0)
                    {
                        // The option byte: refuse what the server asks us to do or offers to do.
                        if (command == Do) Reply(Wont, b);
                        else if (command == Will) Reply(Dont, b);
                        command = 0;
                    }
                    else if (b == Iac) command = Iac;
                    else if (!subnegotiation) buffer[offset + data++] = b;
                }
                return data;
            }

            private void Reply(byte verb, byte option)
            {
                stream.Write(new[] { Iac, verb, option }, 0, 3);
            }

            public override void SetTerminalSize(int width, int height)
            {
                this.width = width;
                this.height = height;
            }

            public override void Close()
            {
                client.Close();
            }
        }
    }
}
