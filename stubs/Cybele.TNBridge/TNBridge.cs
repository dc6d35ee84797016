// Stand-in for the Cybele TN3270/TN5250 emulator (assembly Cybele.TNBridge). The emulator is an engine
// that is not rebuilt: these are plain types with the members the plug-in calls. Its licence check
// always refuses, and without a licence no session connects.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Cybele.TNBridge
{
    public enum SSLMethodType
    {
        TLSv1
    }

    public enum AidKey
    {
        ATTN, BackSpace, Clear, Enter, Help, Noop, PA1, PA2, PA3,
        PF1, PF2, PF3, PF4, PF5, PF6, PF7, PF8, PF9, PF10, PF11, PF12,
        PF13, PF14, PF15, PF16, PF17, PF18, PF19, PF20, PF21, PF22, PF23, PF24,
        PgDn, PgLeft, PgRight, PgUp, Print, Reset, SysReq
    }

    public class LicenseLimitReachedException : Exception
    {
        public LicenseLimitReachedException(string message) : base(message) { }
    }

    public class InvalidLicenseException : Exception
    {
        public InvalidLicenseException(string message) : base(message) { }
    }

    /// <summary>The emulator's runtime licence. No key, file or setting is accepted.</summary>
    public static class License
    {
        public static void SetRuntimeKeyFromFile(string path)
        {
            throw new InvalidLicenseException("No runtime licence is held for " + path + ".");
        }
    }

    public class Field
    {
        public Field(string data, int row)
        {
            Data = data;
            Row = row;
        }

        public string Data { get; private set; }

        public int Row { get; private set; }
    }

    public class Fields
    {
        private readonly Field[] fields;

        public Fields(params Field[] fields)
        {
            this.fields = fields;
        }

        public int Count
        {
            get { return fields.Length; }
        }

        public Field this[int index]
        {
            get { return fields[index]; }
        }

        public Field CursorField
        {
            get { return fields.Length > 0 ? fields[0] : new Field(string.Empty, 1); }
        }
    }

    /// <summary>The session an emulator component drives.</summary>
    public interface IComApi
    {
        int Cols { get; }
        int Rows { get; }
        string Host { set; }
        int Port { set; }
        int MaxHistoryCount { set; }
        bool SynchronizeEvents { set; }
        string Text { get; }
        int HistoryCount { get; }
        Fields HostFields { get; }
        void Connect();
        bool IsConnected();
        string GetText(int startPos);
        Fields History(int index);
        bool IsScreenEmpty();
        void PressAndWait(string key);
        void SendAid(AidKey key);
    }

    /// <summary>A TN session that never connects: the emulator runs only under a licence.</summary>
    public abstract class TnSession : Component, ISupportInitialize, IComApi
    {
        protected TnSession(IContainer container)
        {
            container.Add(this);
        }

        public event EventHandler OnConnect;
        public event EventHandler OnConnectionFail;
        public event EventHandler OnScreenChange;

        public string CodePage { get; set; }
        public object ConversionTable { get; set; }
        public bool Debug { get; set; }
        public string DebugDir { get; set; }
        public string DeviceName { get; set; }
        public int EmptyScreenDelay { get; set; }
        public bool Extended { get; set; }
        public bool FieldSplitting { get; set; }
        public string Host { get; set; }
        public bool KeepAlive { get; set; }
        public int Port { get; set; }
        public object Profiles { get; set; }
        public bool SSL { get; set; }
        public string SSLCertFile { get; set; }
        public string SSLCertKeyFile { get; set; }
        public string SSLCertPassword { get; set; }
        public SSLMethodType SSLMethod { get; set; }
        public string SSLRootCertFile { get; set; }
        public object SyncControl { get; set; }
        public int WaitTimeout { get; set; }
        public int MaxHistoryCount { get; set; }
        public bool SynchronizeEvents { get; set; }
        public string LastErrMsg { get; private set; }

        public int Cols { get { return 80; } }
        public int Rows { get { return 24; } }
        public string Text { get { return new string(' ', Cols * Rows); } }
        public int HistoryCount { get { return 0; } }
        public Fields HostFields { get { return new Fields(); } }

        public void BeginInit() { }
        public void EndInit() { }

        /// <summary>
        /// Connect always fails in this stub: it sets LastErrMsg and throws
        /// InvalidLicenseException, where the emulator would open a session to Host at Port.
        /// </summary>
        public void Connect()
        {
            LastErrMsg = "No runtime licence is held.";
            throw new InvalidLicenseException(LastErrMsg);
        }

        /// <summary>
        /// With no session, this stub gives fixed answers where the emulator reads the host's
        /// screen. IsConnected is always false and IsScreenEmpty always true. Text is 80 by 24
        /// blanks, and History throws for every index. PressAndWait and SendAid always throw
        /// InvalidOperationException.
        /// </summary>
        public bool IsConnected() { return false; }
        public void Disconnect() { }
        public string GetText(int startPos) { return Text.Substring(startPos); }
        public Fields History(int index) { throw new ArgumentOutOfRangeException("index"); }
        public bool IsScreenEmpty() { return true; }
        public void PressAndWait(string key) { throw new InvalidOperationException("Not connected."); }
        public void SendAid(AidKey key) { throw new InvalidOperationException("Not connected."); }
    }

    public class Tn3270 : TnSession
    {
        public enum TerminalModel { Model2 }

        public Tn3270(IContainer container) : base(container) { }

        public TerminalModel TerminalType { get; set; }
    }

    public class Tn5250 : TnSession
    {
        public enum TerminalModel { Model2 }

        public Tn5250(IContainer container) : base(container) { }

        public TerminalModel TerminalType { get; set; }
        public string Password { get; set; }
        public string UserId { get; set; }
        public bool WTDReplInvalidCharWithNull { get; set; }
    }

    public class Keyboard : Component, ISupportInitialize
    {
        public enum Type { Intelligent, Tn3270, Tn5250 }

        public Keyboard(IContainer container)
        {
            container.Add(this);
        }

        public bool Active { get; set; }
        public Type KeyboardType { get; set; }
        public object Profiles { get; set; }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class ScreenProperties
    {
        public int Cursor { get; set; }
    }

    /// <summary>The control that shows a TN session's screen.</summary>
    public class Display : Control, ISupportInitialize
    {
        public Display(IContainer container)
        {
            container.Add(this);
            ScreenProps = new ScreenProperties();
        }

        public event EventHandler OnCursorPos;

        public bool EnableSelection { get; set; }
        public bool FontAutoSize { get; set; }
        public bool InputInhibitEnabled { get; set; }
        public bool InsertMode { get; set; }
        public Keyboard Keyboard { get; set; }
        public int LeftMargin { get; set; }
        public object Profiles { get; set; }
        public string StyleName { get; set; }
        public IComApi Telnet { get; set; }
        public int TopMargin { get; set; }
        public ScreenProperties ScreenProps { get; private set; }
        public bool FocusOnPaint { get; set; }
        public int CursorPos { get; set; }

        public string GetText(int startPos, int endPos)
        {
            return Telnet.Text.Substring(startPos, endPos - startPos);
        }

        public void PutFields() { throw new InvalidOperationException("Not connected."); }
        public void Type(string text) { throw new InvalidOperationException("Not connected."); }

        public void BeginInit() { }
        public void EndInit() { }
    }
}
