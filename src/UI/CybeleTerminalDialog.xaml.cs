/*
 * Embeds a terminal emulator in a WPF window and connects the dialog to the emulator control's
 * TN3270 or TN5250 session, as chosen by the terminal configuration. The window exposes the title,
 * address and cursor coordinate as bindable properties. Closing the window only hides it until
 * Dispose marks it as closing. Dispose disconnects the active session and then really closes the
 * window.
 */
using System.Windows;
using System;
using System.ComponentModel;
using Cybele.TNBridge;
using BelveNex.Plugins.Terminal.Constructs;
using BelveNex.Resources.Plugins;
using BelveNex.Plugins.Terminal;
namespace BelveNex.Plugins.Terminal.UI
{
    public partial class CybeleTerminalDialog : Window, INotifyPropertyChanged, IDisposable
    {
        private string _Coordinate;
        public string Coordinate
        {
            get { return this._Coordinate; }
            set
            {
                this._Coordinate = value;
                this.OnPropertyChanged("Coordinate");
            }
        }
        private string _TxtTitle;
        public string TxtTitle
        {
            get { return this._TxtTitle; }
            set
            {
                this._TxtTitle = value;
                this.OnPropertyChanged("TxtTitle");
            }
        }
        private string _IPnPort;
        public string IPnPort
        {
            get { return this._IPnPort; }
            set
            {
                this._IPnPort = value;
                this.OnPropertyChanged("IPnPort");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The handler is copied to a local first, so a listener removed between the null check and
        /// the call cannot leave a null delegate.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler propertychanged = this.PropertyChanged;
            if (propertychanged != null)
            {
                propertychanged(this, new PropertyChangedEventArgs(name));
            }
        }
        TerminalConstruct terminalInfo;
        public TerminalConstruct TerminalInfo
        {
            get { return this.terminalInfo; }
            set { this.terminalInfo = value; }
        }
        /// <summary>
        /// The session picked in the constructor; the Clear button and GetCoordinate go through it
        /// without knowing which protocol is active.
        /// </summary>
        private IComApi _Iobj;
        public IComApi Iobj
        {
            get { return this._Iobj; }
            set { this._Iobj = value; }
        }
        /// <summary>
        /// Gate read by OnClosing: while false, a close request only hides the window.
        /// </summary>
        private bool _IsClosing;
        public bool IsClosing 
        {
            get { return this._IsClosing; }
            set { this._IsClosing = value; }
        }
        private Int32 _curRow;
        private Int32 _curCol;
        public int CurRow
        {
            get { return this._curRow; }
            set { this._curRow = value; }
        }
        public int CurCol
        {
            get { return this._curCol; }
            set { this._curCol = value; }
        }

        public CybeleTerminalDialog(TerminalConstruct arg, IRuntimeContext context)
        {
            try
            {
                InitializeComponent();
                // Both elements bind to this dialog, so the Coordinate, TxtTitle and IPnPort
                // bindings resolve against its properties.
                this.MainWnd.DataContext = this;
                this.PromptGrd.DataContext = this;
                this.TerminalInfo = arg;
                this.IsClosing = false;
                // Any emulation other than TN3270 falls through to TN5250.
                if (arg.emulation == Emulations.TN3270)
                {
                    this.Emulator.tn3270.DeviceName = arg.resourcename;
                    Iobj = this.Emulator.tn3270;
                }
                else
                {
                    this.Emulator.tn5250.DeviceName = arg.resourcename;
                    Iobj = this.Emulator.tn5250;
                }
            }
            catch
            {
                // Every failure during setup, including a null arg, is reported as this single
                // configuration error, and the original exception is not kept.
                throw new ActivityException(TerminalErrors.TNConfiguration, BelveNex.Resources.Plugins.Terminal.R.ErrorTNConfiguration);
            }
        }
        public void Dispose()
        {
            try
            {
                if (Iobj != null)
                {
                    // A session that is not connected is neither disconnected nor disposed here;
                    // only the window is closed.
                    if (Iobj.IsConnected())
                    {
                        this.Emulator.Display.OnCursorPos -= new System.EventHandler(this.OnCursorChange);
                        if (terminalInfo.emulation == Emulations.TN3270)
                        {
                            this.Emulator.tn3270.Disconnect();
                            this.Emulator.tn3270.Dispose();
                        }
                        else
                        {
                            this.Emulator.tn5250.Disconnect();
                            this.Emulator.tn5250.Dispose();
                        }

                    }
                }
            }
            finally
            {
                // Runs even if disconnecting throws, so the flag is set before Close and OnClosing
                // lets the close go through.
                this.IsClosing = true;
                this.Close();
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling and collapsing keeps the instance alive instead of destroying it; only
            // Dispose clears the way.
            if (!this.IsClosing)
            {
                e.Cancel = true;
                this.Visibility = Visibility.Collapsed;
            }
            else
            {
                e.Cancel = false;
            }
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // PressAndWait returns after the host has answered, and the refresh then repaints the
            // cleared screen.
            this.Iobj.PressAndWait("Clear");
            this.Emulator.Display.Refresh();
        }

        public void SetMainWndStatus(string status)
        {
            this.TxtTitle = status;
        }

        public void OnCursorChange(object sender, EventArgs e)
        {
            this.GetCoordinate();
        }
        public void GetCoordinate()
        {
            double getpos;
            getpos = this.Emulator.Display.CursorPos;
            // CursorPos is a zero-based offset into the screen, read row by row. With 80 columns
            // and offset 165, the column is 1 + 165 % 80 = 6 and the row is 1 + floor(165 / 80) =
            // 3, giving "@3,6".
            this.CurCol = (int)(1 + (getpos % (Iobj.Cols)));
            this.CurRow = (int)(1 + Math.Floor(getpos / (Iobj.Cols)));
            this.Coordinate = string.Format("@{0},{1}", CurRow, CurCol);
        }
    }
}
