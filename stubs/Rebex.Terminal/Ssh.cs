// Stand-in for the Rebex terminal library: an SSH client that hands on to the SSH.NET package.
// Connect opens the connection and reads the server's identification; Login then authenticates over
// SSH.NET with the methods of SshParameters.AuthenticationMethods that SSH.NET offers (password,
// keyboard-interactive, or none for a null password); a shell opens with the terminal name and size.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using Renci.SshNet;
using Rebex.TerminalEmulation;

namespace Rebex.Net
{
    [Flags]
    public enum SshAuthenticationMethod
    {
        None = 0,
        Password = 1,
        Gssapi = 2,
        Interactive = 4,
        PublicKey = 8
    }

    /// <summary>The key exchange algorithms SSH.NET offers.</summary>
    public enum SshKeyExchangeAlgorithm
    {
        MlKem768X25519Sha256,
        Sntrup761X25519Sha512,
        Curve25519Sha256,
        EcdhSha2Nistp256,
        EcdhSha2Nistp384,
        EcdhSha2Nistp521,
        DiffieHellmanGroupExchangeSha256,
        DiffieHellmanGroup16Sha512,
        DiffieHellmanGroup18Sha512,
        DiffieHellmanGroup14Sha256,
        DiffieHellmanGroup14Sha1,
        DiffieHellmanGroupExchangeSha1,
        DiffieHellmanGroup1Sha1
    }

    public class SshParameters
    {
        public SshAuthenticationMethod AuthenticationMethods { get; set; }
    }

    public class SshConnectionState
    {
        internal SshConnectionState(bool connected)
        {
            Connected = connected;
        }

        public bool Connected { get; private set; }
    }

    public class Ssh : IShellChannelFactory, IDisposable
    {
        private string host;
        private int port;
        private SshParameters parameters;
        private volatile bool connected;
        private SshClient client;

        /// <summary>In milliseconds; 0 means none.</summary>
        public int Timeout { get; set; }

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// In Rebex, Connect negotiates the SSH session. This stub only opens a TCP connection,
        /// checks that the server's first line starts with "SSH-", and closes it again, so key
        /// exchange and host key problems first show up in Login.
        /// </summary>
        public void Connect(string host, int port, SshParameters parameters)
        {
            using (var tcp = new TcpClient())
            {
                Telnet.ConnectWithin(tcp, host, port, Timeout);
                tcp.ReceiveTimeout = Timeout;
                string identification = new StreamReader(tcp.GetStream()).ReadLine();
                if (identification == null || !identification.StartsWith("SSH-", StringComparison.Ordinal))
                    throw new IOException(host + ":" + port + " is not an SSH server.");
            }
            this.host = host;
            this.port = port;
            this.parameters = parameters;
            connected = true;
        }

        public SshConnectionState GetConnectionState()
        {
            return new SshConnectionState(connected && (client == null || client.IsConnected));
        }

        /// <summary>
        /// In Rebex, Login authenticates over the session that Connect opened. This stub instead
        /// opens a second connection to the stored host and port through SSH.NET and keeps that
        /// client only if its Connect succeeds.
        /// </summary>
        public void Login(string user, string password)
        {
            if (!connected) throw new InvalidOperationException("Not connected.");
            var methods = new List<AuthenticationMethod>();
            if (password == null)
            {
                methods.Add(new NoneAuthenticationMethod(user));
            }
            else
            {
                if ((parameters.AuthenticationMethods & SshAuthenticationMethod.Password) != 0)
                    methods.Add(new PasswordAuthenticationMethod(user, password));
                if ((parameters.AuthenticationMethods & SshAuthenticationMethod.Interactive) != 0)
                {
                    var interactive = new KeyboardInteractiveAuthenticationMethod(user);
                    interactive.AuthenticationPrompt += (sender, e) =>
                    {
                        foreach (var prompt in e.Prompts) prompt.Response = password;
                    };
                    methods.Add(interactive);
                }
            }
            var info = new ConnectionInfo(host, port, user, methods.ToArray());
            if (Timeout > 0) info.Timeout = TimeSpan.FromMilliseconds(Timeout);
            var ssh = new SshClient(info);
            try
            {
                ssh.Connect();
            }
            catch
            {
                ssh.Dispose();
                throw;
            }
            client = ssh;
        }

        ShellChannel IShellChannelFactory.CreateShellChannel(TerminalOptions options, int columns, int rows)
        {
            if (client == null) throw new InvalidOperationException("Not logged in.");
            string terminalName = options != null && options.TerminalName != null ? options.TerminalName : "vt100";
            return new SshChannel(client, client.CreateShellStream(terminalName, (uint)columns, (uint)rows, 0, 0, 4096), columns, rows);
        }

        public void Disconnect()
        {
            if (client != null) client.Disconnect();
            connected = false;
        }

        public void Dispose()
        {
            if (client != null) client.Dispose();
            connected = false;
            IsDisposed = true;
        }

        private sealed class SshChannel : ShellChannel
        {
            private readonly SshClient client;
            private readonly ShellStream stream;
            private int width;
            private int height;

            public SshChannel(SshClient client, ShellStream stream, int width, int height)
            {
                this.client = client;
                this.stream = stream;
                this.width = width;
                this.height = height;
            }

            public override ShellChannelOptions Options { get { return ShellChannelOptions.RedirectIO; } }
            /// <summary>
            /// This gives 1 whenever any data is waiting and 0 otherwise, not the number of bytes
            /// waiting as Rebex's Available does.
            /// </summary>
            public override int Available { get { return stream.DataAvailable ? 1 : 0; } }
            public override bool Connected { get { return client.IsConnected && stream.CanRead; } }
            public override int TerminalWidth { get { return width; } }
            public override int TerminalHeight { get { return height; } }

            public override ShellChannelState GetConnectionState()
            {
                return Connected ? ShellChannelState.Connected : ShellChannelState.Disconnected;
            }

            public override PollResult Poll(int microSeconds)
            {
                if (stream.DataAvailable) return PollResult.Received;
                return Connected ? PollResult.NoData : PollResult.Stopped;
            }

            public override int Send(byte[] buffer, int offset, int count)
            {
                stream.Write(buffer, offset, count);
                stream.Flush();
                return count;
            }

            public override int Receive(byte[] buffer, int offset, int count)
            {
                return stream.Read(buffer, offset, count);
            }

            /// <summary>
            /// Only the stored width and height change here. Unlike Rebex, this stub sends no
            /// resize to the server, so the remote terminal keeps the size the shell stream was
            /// opened with.
            /// </summary>
            public override void SetTerminalSize(int width, int height)
            {
                this.width = width;
                this.height = height;
            }

            public override void Close()
            {
                stream.Dispose();
            }
        }
    }
}
