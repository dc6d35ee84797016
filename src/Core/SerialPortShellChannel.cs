using System;
using System.Threading;
using System.IO.Ports;

using Rebex.TerminalEmulation;

namespace BelveNex.Plugins.Terminal.Core
{
    /// <summary>
    /// Provides a shell channel over a serial port.
    /// </summary>
    internal class SerialPortShellChannel : ShellChannel
    {
        /// <summary>
        /// Default width of the terminal in characters.
        /// </summary>
        public const int DefaultTerminalWidth = 80;
        /// <summary>
        /// Default height of the terminal in characters.
        /// </summary>
        public const int DefaultTerminalHeight = 25;

        /// <summary>
        /// Each channel takes a process-wide id from Interlocked.Increment, so ids stay unique
        /// across threads.
        /// </summary>
        static int _nextId;
        int _id;
        readonly ShellChannelOptions _flags;
        readonly TerminalOptions _terminalOptions;
        int _width;
        int _height;
        //
        // channel state
        //
        private SerialPort _port;

        /// <summary>
        /// Initializes a new instance of the <see cref="ShellChannel"/> class
        /// with default <see cref="ShellChannelOptions"/>,
        /// <see cref="TerminalOptions"/> and default terminal dimensions.
        /// </summary>
        internal SerialPortShellChannel(SerialPortFactory factory)
            : this(factory, ShellChannelOptions.RedirectIO, null, -1, -1)
        { }

        internal SerialPortShellChannel(SerialPortFactory factory, TerminalOptions options, int width, int height)
            : this(factory, ShellChannelOptions.RedirectIO, options, width, height)
        { }
        /// <summary>
        /// Initializes a new instance of the <see cref="ShellChannel"/>
        /// class with specified <see cref="ShellChannelOptions"/>,
        /// <see cref="TerminalOptions"/> and terminal dimensions,
        /// and opens the serial port.
        /// </summary>
        /// <param name="factory">Factory holding the serial port.</param>
        /// <param name="flags">Additional options.</param>
        /// <param name="options">An optional <see cref="TerminalOptions"/> 
        /// instance specifying behavior and visual attributes of terminal
        /// emulation attached to this shell channel, or <b>null</b>
        /// to use the default options.</param>
        /// <param name="width">The width of the terminal emulation
        /// in characters, or <b>-1</b> to use the default value</param>
        /// <param name="height">The height of the terminal emulation
        /// in characters, or <b>-1</b> to use the default value</param>
        private SerialPortShellChannel(SerialPortFactory factory,
            ShellChannelOptions flags, TerminalOptions options,
            int width, int height)
        {
            this._id = Interlocked.Increment(ref _nextId);

            this._flags = flags;
            this._terminalOptions = options;
            // A negative size selects the 80 by 25 default, while 0 is kept as given.
            this._width = width < 0 ? DefaultTerminalWidth : width;
            this._height = height < 0 ? DefaultTerminalHeight : height;

            this._port = factory.Port;
            // The port is opened in the constructor, so creating a second channel over an already
            // open port throws from SerialPort.Open.
            _port.Open();
        }


        #region ShellChannel properties

        /// <summary>
        /// Gets the channel flags.
        /// </summary>
        public override ShellChannelOptions Options
        {
            get { return _flags; }
        }

        /// <summary>
        /// Gets number of bytes available to read,
        /// or <b>-1</b> if the serial port is not open.
        /// This member is not intended for synchronization purposes.
        /// Use the <see cref="Receive"/> or <see cref="Poll"/>
        /// for this purposes.
        /// </summary>
        public override int Available
        {
            // BytesToRead is read only when the port is open, because reading it on a closed port
            // throws.
            get { return _port.IsOpen ? _port.BytesToRead : -1; }
        }

        /// <summary>
        /// Gets a value indicating whether the serial port is open.
        /// </summary>
        public override bool Connected
        {
            get { return _port.IsOpen; }
        }

        /// <summary>
        /// Gets a width of the terminal in characters.
        /// </summary>
        public override int TerminalWidth
        {
            get { return _width; }
        }

        /// <summary>
        /// Gets a height of the terminal in characters.
        /// </summary>
        public override int TerminalHeight
        {
            get { return _height; }
        }

        #endregion

        #region ShellChannel methods

        /// <summary>
        /// Gets connection state of the serial port channel.
        /// </summary>
        /// <returns>Connection state.</returns>
        public override ShellChannelState GetConnectionState()
        {
            return _port.IsOpen ?
                ShellChannelState.Connected : ShellChannelState.Disconnected;
        }

        /// <summary>
        /// Determines the status of the channel without waiting.
        /// </summary>
        /// <param name="microSeconds">Not used.</param>
        /// <returns>Poll result.</returns>
        public override PollResult Poll(int microSeconds)
        {
            // A closed port reports Stopped. Otherwise Poll returns at once, because microSeconds
            // is ignored.
            return _port.IsOpen ?
                (_port.BytesToRead > 0 ? PollResult.Received : PollResult.NoData)
                    : PollResult.Stopped;
        }

        /// <summary>
        /// Sends data to the serial port.
        /// </summary>
        /// <param name="buffer">Byte array containing data to be sent.</param>
        /// <param name="offset">Buffer index at which data start.</param>
        /// <param name="count">Number of bytes to send.</param>
        /// <returns>Number of bytes sent.</returns>
        public override int Send(byte[] buffer, int offset, int count)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");
            if (count < 0)
                throw new ArgumentOutOfRangeException("count");
            if (offset < 0)
                throw new ArgumentOutOfRangeException("offset");
            // The bounds checks mirror Stream conventions, and a zero count returns 0 without
            // touching the port.
            if (offset + count > buffer.Length)
                throw new ArgumentException("The sum of offset and count is larger than the buffer length.");
            if (count == 0)
                return 0;

            // The port object itself is the lock, so Send and Receive never run a port operation
            // at the same time.
            lock (_port)
            {
                _port.Write(buffer, offset, count);
            }

            return count;
        }

        /// <summary>Reads up to the specified number of bytes and stores
        /// them in the specified buffer.</summary>
        /// <param name="buffer">Array of bytes to store data in.</param>
        /// <param name="offset">Location in array to store data.</param>
        /// <param name="count">Number of bytes to read.</param>
        /// <returns>Number of bytes read.</returns>
        /// <exception cref="ArgumentNullException"><b>buffer</b>
        /// is <b>null</b>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><b>count</b>
        /// is negative.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><b>offset</b>
        /// is negative.</exception>
        /// <exception cref="ArgumentException"><b>offset</b> + <b>count</b>
        /// is too big.</exception>
        /// <remarks>
        /// This method might return anytime when something has been read,
        /// this is not necessarily <b>count</b> bytes.
        /// </remarks>
        public override int Receive(byte[] buffer, int offset, int count)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");
            if (count < 0)
                throw new ArgumentOutOfRangeException("count");
            if (offset < 0)
                throw new ArgumentOutOfRangeException("offset");
            if (offset + count > buffer.Length)
                throw new ArgumentException("The sum of offset and count is larger than the buffer length.");
            if (count == 0)
                return 0;

            // wait for data and read available amount
            int received;

            lock (_port)
            {
                // SerialPort.Read blocks until at least one byte arrives or ReadTimeout expires,
                // and may return fewer than count bytes. While a read is blocked, the lock also
                // holds up Send.
                received = _port.Read(buffer, offset, count);
            }
            return received;
        }

        /// <summary>
        /// Synchronizes the terminal size
        /// </summary>
        public override void SetTerminalSize(int width, int height)
        {
            // Only the stored size changes; nothing is sent to the device.
            this._width = width;
            this._height = height;
        }
        /// <summary>
        /// Close and release used resource
        /// </summary>
        public override void Close()
        {
            // Closes the shared SerialPort, which makes Connected false for every channel and for
            // the factory's Port.
            _port.Close();
        }
        #endregion

    }

}
