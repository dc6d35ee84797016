// Stand-in for the Rebex terminal library (assembly Rebex.Terminal): the shell channel contract that
// Telnet, Ssh and the plug-in's serial port factory implement, and the types the terminals use.
using System;

namespace Rebex.TerminalEmulation
{
    /// <summary>Creates the channel a terminal reads and writes.</summary>
    public interface IShellChannelFactory
    {
        ShellChannel CreateShellChannel(TerminalOptions options, int columns, int rows);
    }

    /// <summary>A two-way byte stream between a terminal and a server or device.</summary>
    public abstract class ShellChannel
    {
        public abstract ShellChannelOptions Options { get; }
        public abstract int Available { get; }
        public abstract bool Connected { get; }
        public abstract int TerminalWidth { get; }
        public abstract int TerminalHeight { get; }
        public abstract ShellChannelState GetConnectionState();
        public abstract PollResult Poll(int microSeconds);
        public abstract int Send(byte[] buffer, int offset, int count);
        public abstract int Receive(byte[] buffer, int offset, int count);
        public abstract void SetTerminalSize(int width, int height);
        public abstract void Close();
    }

    [Flags]
    public enum ShellChannelOptions
    {
        RedirectIO = 1
    }

    public enum ShellChannelState
    {
        Connected,
        Disconnected
    }

    public enum PollResult
    {
        NoData,
        Received,
        Stopped
    }

    public class TerminalOptions
    {
        /// <summary>The terminal type the server is told.</summary>
        public string TerminalName { get; set; }

        /// <summary>Whether text sent to the server is also shown on the screen.</summary>
        public bool LocalEcho { get; set; }
    }

    /// <summary>The shell a client started.</summary>
    public class Shell
    {
    }

    public enum FunctionKey
    {
        Backspace, Delete, DownArrow, End, Enter, Escape,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15, F16, F17, F18, F19, F20,
        Home, Insert, LeftArrow, PageDown, PageUp, RightArrow, UpArrow
    }

    public class DataReceivedEventArgs : EventArgs
    {
    }

    public delegate void DataReceivedEventHandler(object sender, DataReceivedEventArgs e);

    public enum TerminalCaptureFormat
    {
        /// <summary>Each line as the screen shows it, full width.</summary>
        Normal,
        /// <summary>The text alone, without trailing spaces.</summary>
        PlainText
    }

    [Flags]
    public enum TerminalCaptureOptions
    {
        CarriageReturnLineFeed = 1,
        IncludeEntireHistory = 2,
        HistoryBuffer = 4
    }
}
