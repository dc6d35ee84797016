using System.IO.Ports;

using Rebex.TerminalEmulation;

namespace BelveNex.Plugins.Terminal.Core
{
    /// <summary>
    /// Gives the Rebex terminal emulation a shell channel backed by a serial port that the caller
    /// supplies. Each channel opens this port.
    /// </summary>
    public class SerialPortFactory : IShellChannelFactory
    {
        private SerialPort _port;
        public SerialPortFactory(SerialPort port)
        {
            this._port = port;
        }

        public SerialPort Port
        {
            get { return _port; }
        }

        /// <summary>
        /// Starts a serial port shell in a default terminal emulation.
        /// </summary>
        /// <returns>An instance of <see cref="VirtualTerminal"/> 
        /// bound to the serial port.</returns>
        public VirtualTerminal StartVirtualTerminal()
        {
            // Defaults to 80 columns by 25 rows with default options.
            return StartVirtualTerminal(null, SerialPortShellChannel.DefaultTerminalWidth, SerialPortShellChannel.DefaultTerminalHeight);
        }

        /// <summary>
        /// Starts a serial port shell in a specified terminal emulation.
        /// </summary>
        /// <param name="options">An optional <see cref="TerminalOptions"/> 
        /// instance specifying behavior and visual attributes of terminal 
        /// emulation, or <b>null</b> to use the default options.</param>
        /// <param name="columns">The initial number of columns 
        /// in the terminal emulation configured.</param>
        /// <param name="rows">The initial number of rows 
        /// in the terminal emulation configured.</param>
        /// <returns>An instance of <see cref="VirtualTerminal"/>
        /// bound to the serial port.</returns>
        public VirtualTerminal StartVirtualTerminal(TerminalOptions options,
            int columns, int rows)
        {
            VirtualTerminal terminal = new VirtualTerminal(columns, rows);
            if (options != null)
                terminal.Options = options;
            // If Bind throws, the terminal is disposed before the exception propagates. On
            // success, the caller owns the returned terminal.
            bool success = false;
            try
            {
                terminal.Bind(this);
                success = true;
                return terminal;
            }
            finally
            {
                if (!success)
                    terminal.Dispose();
            }
        }

        ShellChannel IShellChannelFactory.CreateShellChannel(TerminalOptions options, int columns, int rows)
        {
            // Builds a channel over the same SerialPort; constructing the channel opens the port.
            return new SerialPortShellChannel(this, options, columns, rows);
        }
    }

}
