/*
 * A WPF window hosts a Rebex terminal control and exposes bindable status properties (cursor
 * coordinate, title, address-and-port text and a local-echo switch) that raise PropertyChanged for
 * the XAML. Connection objects live in the BaseConstruct held in cs, which Dispose tears down. The
 * cursor position is cached in cs so the Coordinate text changes only when the cursor moves,
 * whether on incoming data or on a call to GetCoordinate. Closing the window only hides it until
 * bshutdown is set, which Dispose does before its final Close.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using BelveNex.Plugins.Terminal.Constructs;
using Rebex.TerminalEmulation;
using System.Runtime.CompilerServices;

namespace BelveNex.Plugins.Terminal.UI
{
	/// <summary>
	/// Interaction logic for RebexTerminalDialog.xaml
	/// </summary>
	public partial class RebexTerminalDialog : Window, INotifyPropertyChanged, IDisposable
	{
		/// <summary>
		/// While false, a close request hides the window instead; Dispose sets it true so that its
		/// own Close really closes.
		/// </summary>
		public bool bshutdown = false;
		public BaseConstruct cs;
        public TerminalConstruct tminfo;
        private string _Coordinate;
        private string _TxtTitle;
        private string _IPnPort;
        private bool _bchbLocalEcho = false;

        public RebexTerminalDialog(TerminalConstruct arg, IRuntimeContext context)
        {
			InitializeComponent();
			// Both the window and the prompt grid bind to this instance, so the property setters
			// below drive the displayed text.
			MainWnd.DataContext = this;
			PromptGrd.DataContext = this;

            cs = new BaseConstruct();
            tminfo = arg;

            // Subscribed after InitializeComponent, which creates TerminalRuntimeUI; local echo
            // starts off to match _bchbLocalEcho.
            TerminalRuntimeUI.DataReceived += TerminalRuntimeUI_DataReceived;
            TerminalRuntimeUI.Options.LocalEcho = false;
		}

        public string Coordinate
        {
            get { return _Coordinate; }
            set { _Coordinate = value;
            OnPropertyChanged(nameof(Coordinate));
            }
        }

        public bool bchbLocalEcho
        {
            get
            {
                return _bchbLocalEcho;
            }
            set
            {
                _bchbLocalEcho = value;
                // Pushing the value into the control's options makes the bound checkbox switch
                // echo at once.
                TerminalRuntimeUI.Options.LocalEcho = _bchbLocalEcho;
                OnPropertyChanged(nameof(bchbLocalEcho));
            }
        }

        public string TxtTitle
        {
            get { return _TxtTitle;}
            set { _TxtTitle = value;
            OnPropertyChanged(nameof(TxtTitle));
            }
        }

        public string IPnPort
        {
            get { return _IPnPort; }
            set { _IPnPort = value;
            OnPropertyChanged(nameof(IPnPort));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            if(PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public delegate void ClearScrnHandler();
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            TerminalRuntimeUI.Screen.Clear();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling and collapsing keeps the window, its control and its connections alive
            // when the user closes it.
            if (!bshutdown)
            {
                e.Cancel = true;
                Visibility = Visibility.Collapsed;
            }
            else
            {
                e.Cancel = false;
            }
        }

        public delegate void CloseDlgHandler();
        public void Dispose()
        {
            // The SSH client is disconnected before it is disposed; if it was already disposed,
            // the reference is only cleared.
            if (cs.sshclient != null)
            {
                if (cs.sshclient.GetConnectionState().Connected)
                {
                    cs.sshclient.Disconnect();
                }
                if (cs.sshclient.IsDisposed == false)
                {
                    cs.sshclient.Dispose();
                }
                else
                {
                    cs.sshclient = null;
                }
            }


            if (cs.factory != null)
            {
                if (cs.com.IsOpen == true)
                {
                    cs.com.Close();
                }
                cs.factory = null;
            }

            if (cs.com != null)
            {
                if (cs.com.IsOpen == true)
                {
                    cs.com.Close();
                    cs.com.Dispose();
                }
            }

            // The terminal control is disposed after the connections are closed, and only then is
            // bshutdown set so the Close below gets past OnClosing.
            TerminalRuntimeUI.Dispose();

           bshutdown = true; 
            Close();
        }

        public void TerminalRuntimeUI_DataReceived(object sender, DataReceivedEventArgs e)
        {
            int nrow = TerminalRuntimeUI.Screen.CursorTop;
            int ncol = TerminalRuntimeUI.Screen.CursorLeft;

            // Comparing with the cached position avoids raising PropertyChanged on every data
            // chunk; a cursor at row 3, column 12 gives "@3,12".
            if ((cs.cursorrow != nrow) || (cs.cursorcol != ncol))
            {
                cs.cursorrow = nrow;
                cs.cursorcol = ncol;

                Coordinate = "@" + cs.cursorrow + "," + cs.cursorcol;
            }
        }

        public void SetMainWndStatus(string status)
        {
            TxtTitle = status;
        }

        /// <summary>
        /// Same check as TerminalRuntimeUI_DataReceived, for callers that need the coordinate
        /// refreshed without waiting for incoming data.
        /// </summary>
        public void GetCoordinate()
        {
            int nrow = TerminalRuntimeUI.Screen.CursorTop;
            int ncol = TerminalRuntimeUI.Screen.CursorLeft;

            if ((cs.cursorrow != nrow) || (cs.cursorcol != ncol))
            {
                cs.cursorrow = nrow;
                cs.cursorcol = ncol;

                Coordinate = "@" + cs.cursorrow + "," + cs.cursorcol;
            }
        }
    }
}
