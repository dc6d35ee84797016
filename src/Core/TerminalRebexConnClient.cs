/*
 * Opens a terminal session in a Rebex terminal dialog over Telnet, SSH or a serial port. The
 * connection type stored in the dialog's tminfo picks the transport, and the method can block
 * until a configured prompt appears on screen. Connect attaches a screen handler, dispatches to
 * one of the three connect methods, shows the dialog and then polls for the prompt. For SSH, the
 * socket connect runs on a second thread while the calling thread polls the connection state every
 * 50 ms, with the two threads sharing the volatile flags declared here. Once connecting ends, the
 * prompt handler is swapped for the dialog's own data handler.
 */
using System;
using System.Windows;
using System.Threading;
using System.IO.Ports;
using System.Text.RegularExpressions;
using Rebex.TerminalEmulation;
using Rebex.Net;
using BelveNex.Resources.Plugins.Terminal;
using BelveNex.Plugins.Terminal.Constructs;
using BelveNex.Plugins.Terminal.UI;

namespace BelveNex.Plugins.Terminal.Core
{
    /// <summary>
    /// Every step works on the dialog created in the constructor. It reads settings from the
    /// dialog's tminfo and stores clients in its cs holder, so clients built later around the same
    /// dialog see the same session.
    /// </summary>
    public class TerminalRebexConnClient : TerminalClient
    {
        #region Members

        /// <summary>
        /// Background thread that runs StartSshTerminal; only ConnectSSH creates it.
        /// </summary>
        Thread thread;                           // thread control
        /// <summary>
        /// Set by Connect_DataReceived when the prompt is seen and cleared by WaitPrompt after a
        /// successful wait. It is volatile because the event handler writes it while the polling
        /// loop reads it.
        /// </summary>
        public volatile bool bPromptConditionMet = false;              // thread flag
        /// <summary>
        /// Set by the SSH connect thread when it finishes, whether it succeeded or failed. This
        /// ends the WaitSshConnect loop before the timeout.
        /// </summary>
        public volatile bool bTerminateThread = false;                 // thread flag
        /// <summary>
        /// Upper bound in milliseconds for WaitSshConnect; at 50 ms per pass that is at most 400
        /// polls.
        /// </summary>
        int Timeout = 20000;                     // ssh connection timeout is 20 seconds
        /// <summary>
        /// Holds whatever the SSH connect thread caught from Connect, so the error is kept instead
        /// of being thrown on that thread.
        /// </summary>
        Exception threadException = null;        // exception raised by the other thread

        #endregion

        #region Constructor

        //----------------------------------------------------------------------------
        // Constructor initializing the object which launches a Terminal UI
        //----------------------------------------------------------------------------
        public TerminalRebexConnClient(TerminalConstruct arg, IRuntimeContext context)
        {
            // The dialog is created here rather than in Connect, so its tminfo settings are there
            // for every later step.
            RebexTerminal = new RebexTerminalDialog(arg, context);
        }

        #endregion


        #region Specific implementation

        //----------------------------------------------------------------------------
        // Connect
        //----------------------------------------------------------------------------
        public void Connect(IRuntimeContext context)
        {
            // New options are built on each connect, and the terminal name comes from the
            // configured emulation setting.
            RebexTerminal.cs.options = new TerminalOptions();
            RebexTerminal.cs.options.TerminalName = BaseConstruct.ConvertTerminalName(RebexTerminal.tminfo.emulation);

            RebexTerminal.TerminalRuntimeUI.Options = RebexTerminal.cs.options;
            RebexTerminal.bchbLocalEcho = false;
            // Attached before any connect call, so output that arrives during the connect, such as
            // a banner or prompt, is already checked by Connect_DataReceived.
            RebexTerminal.TerminalRuntimeUI.DataReceived += new DataReceivedEventHandler(Connect_DataReceived);
            RebexTerminal.SetMainWndStatus("Connecting..");

            try
            {
                // Only the exact strings TCP/IP and SSH select a network protocol. Every other
                // value goes to the serial path, where that same string is used as the port name.
                switch (RebexTerminal.tminfo.ConnectionType)
                {
                    case "TCP/IP":
                        ConnectTelnet(context);
                        break;
                    case "SSH":
                        ConnectSSH(context);
                        break;
                    default:
                        ConnectCOM(context);
                        break;
                }

                // Host and port are joined by a colon; e.g. host server1 and port 22 give
                // server1:22. The result is also kept in IPnPort for the disconnect status text.
                String strIPnPort = RebexTerminal.tminfo.hostname + ":" + RebexTerminal.tminfo.port;
                RebexTerminal.IPnPort = strIPnPort;
                RebexTerminal.SetMainWndStatus(strIPnPort);

                // The dialog is shown first and only then collapsed when the terminal should stay
                // hidden, so the window exists even when it is not visible.
                RebexTerminal.Show();
                if (!RebexTerminal.tminfo.bShowTerminal)
                {
                    RebexTerminal.Visibility = Visibility.Collapsed;
                }

                // WaitPrompt throws if the prompt is not seen in time, and that skips the handler
                // swap below.
                if (RebexTerminal.tminfo.bWaitPrompt)
                {
                    WaitPrompt(context);
                }
            }
            finally
            {
                // The prompt handler is detached once connecting is done, and after a failed
                // connect or prompt wait as well.
                RebexTerminal.TerminalRuntimeUI.DataReceived -= new DataReceivedEventHandler(Connect_DataReceived);
            }

            // The dialog's normal handler takes over from the prompt handler.
            RebexTerminal.TerminalRuntimeUI.DataReceived += new DataReceivedEventHandler(RebexTerminal.TerminalRuntimeUI_DataReceived);
        }

        //----------------------------------------------------------------------------
        // Connect Telnet
        //----------------------------------------------------------------------------
        public void ConnectTelnet(IRuntimeContext context)
        {
            // A port that does not parse leaves iPort at 0, and 0 is passed to the Telnet client
            // as it is.
            int iPort;
            int.TryParse(RebexTerminal.tminfo.port, out iPort);

            RebexTerminal.cs.tnclient = new Rebex.Net.Telnet(RebexTerminal.tminfo.hostname, iPort);
            RebexTerminal.cs.tnclient.Timeout = 0;

            // The terminal control is bound to the Telnet object before StartShell, which opens
            // the connection.
            RebexTerminal.TerminalRuntimeUI.Bind((IShellChannelFactory)RebexTerminal.cs.tnclient);       // bind Telnet as shell factory
            Shell shell = RebexTerminal.cs.tnclient.StartShell();                    // -- connect 

            context.PumpMessages();
        }

        //----------------------------------------------------------------------------
        // Connect SSH
        //----------------------------------------------------------------------------
        public void ConnectSSH(IRuntimeContext context)
        {
            try
            {
				// The client is created on this thread but connected on the worker thread; this
				// thread then polls its state and logs in.
				RebexTerminal.cs.sshclient = new Rebex.Net.Ssh();
                RebexTerminal.cs.sshclient.Timeout = 10000;                            // timeout in milisec
                // The worker runs in a single-threaded apartment and is never joined.
                // WaitSshConnect learns that it has ended only through bTerminateThread.
                thread = new Thread(() => StartSshTerminal(context));
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                WaitSshConnect(context);
                // An empty password is passed to Login as null, and the change is written back
                // into tminfo.
                if (RebexTerminal.tminfo.password.Length == 0)
                {
                    RebexTerminal.tminfo.password = null;
                }
                // Login runs only after WaitSshConnect returns, which it does only when the state
                // is Connected.
                RebexTerminal.cs.sshclient.Login(RebexTerminal.tminfo.username, RebexTerminal.tminfo.password);
            }
            catch (ActivityException)
            {
                // Errors that are already mapped, such as the connection error from
                // WaitSshConnect, pass through unchanged.
                throw;
            }
            catch
            {
                // Any other failure in this block, Login included, is reported as an
                // authentication failure.
                throw new ActivityException(TerminalErrors.AuthenticationFail, R.ErrorAuthenticationFail);
            }

            try
            {
                // Binding happens after login, so the terminal control opens its shell on an
                // authenticated session. A bind failure is reported as a connection error.
                RebexTerminal.TerminalRuntimeUI.Bind((IShellChannelFactory)RebexTerminal.cs.sshclient);
            }
            catch
            {
                throw new ActivityException(TerminalErrors.SetConnection, R.ErrorSetConnection);
            }
            context.PumpMessages();
        }

        //----------------------------------------------------------------------------
        // Wait for SSH Connection
        //----------------------------------------------------------------------------
        void WaitSshConnect(IRuntimeContext context)
        {
            // Elapsed time is counted from the 50 ms sleeps rather than measured, so time spent in
            // PumpMessages is not included.
            int iTotalTime = 0;
            SshConnectionState state = RebexTerminal.cs.sshclient.GetConnectionState();
            while (iTotalTime < Timeout)
            {
                state = RebexTerminal.cs.sshclient.GetConnectionState();
                // Setting the counter to Timeout ends the loop after this pass, but the sleep,
                // pump and dialog check still run once more.
                if (state.Connected || context.IsTaskAborting || bTerminateThread)
                {
                    iTotalTime = Timeout;
                }
                Thread.Sleep(50);
                iTotalTime += 50;
                context.PumpMessages();
                // A closed dialog aborts the wait with a session error.
                DlgNullCheck(context);
            }

            // On failure the client is disposed and a connection error is raised, whether the
            // connect thread has ended or the wait timed out or was aborted.
            if (!state.Connected)
            {
                RebexTerminal.cs.sshclient.Dispose();
                throw new ActivityException(TerminalErrors.SetConnection, R.ErrorSetConnection);
            }
        }

        //----------------------------------------------------------------------------
        // Thread function for SSH Terminal
        //----------------------------------------------------------------------------
        void StartSshTerminal(IRuntimeContext context)
        {
            try
            {
                try
                {
                    // Password, GSSAPI, keyboard-interactive and public-key methods are all
                    // allowed. The credentials themselves are supplied later by Login on the
                    // calling thread.
                    SshParameters parameters = new SshParameters();
                    parameters.AuthenticationMethods =
                        SshAuthenticationMethod.Password | SshAuthenticationMethod.Gssapi | SshAuthenticationMethod.Interactive | SshAuthenticationMethod.PublicKey;
                    int iPort;
                    // As in the Telnet path, a port that does not parse becomes 0.
                    int.TryParse(RebexTerminal.tminfo.port, out iPort);
                    RebexTerminal.cs.sshclient.Connect(RebexTerminal.tminfo.hostname, iPort, parameters);
                }
                catch (Exception ex)
                {
                    // The exception is stored rather than rethrown, because an exception on this
                    // thread would not reach the caller's catch blocks. The caller sees the
                    // failure only as a state that never becomes Connected.
                    threadException = ex;
                }
            }
            finally
            {
                // Runs on success and failure alike, so the polling loop stops as soon as Connect
                // returns either way.
                bTerminateThread = true;
            }
        }

        //----------------------------------------------------------------------------
        // Connect COM
        //----------------------------------------------------------------------------
        public void ConnectCOM(IRuntimeContext context)
        {
			// Each port setting comes from a tminfo text value converted by a BaseConstruct
			// helper.
			RebexTerminal.cs.com = new SerialPort(RebexTerminal.tminfo.ConnectionType);
            RebexTerminal.cs.com.BaudRate = BaseConstruct.ConvertBaudRate(RebexTerminal.tminfo.baudrate);
            RebexTerminal.cs.com.DataBits = BaseConstruct.ConvertDataBit(RebexTerminal.tminfo.databit);
            RebexTerminal.cs.com.Parity = BaseConstruct.ConvertParity(RebexTerminal.tminfo.parity);
            RebexTerminal.cs.com.StopBits = BaseConstruct.ConvertStopBit(RebexTerminal.tminfo.stopbit);
            RebexTerminal.cs.com.Handshake = BaseConstruct.ConvertFlowControl(RebexTerminal.tminfo.flowCtrl);

            // The factory wraps the port so the terminal control can bind to it the same way it
            // binds to the network clients.
            RebexTerminal.cs.factory = new SerialPortFactory(RebexTerminal.cs.com);
            try
            {
                RebexTerminal.TerminalRuntimeUI.Bind((IShellChannelFactory)RebexTerminal.cs.factory);       // bind COM as shell factory
            }
            catch
            {
                // A port that is not open after the failed bind is reported as PortNotOpen; any
                // other bind failure is reported as a connection error.
                if (!RebexTerminal.cs.com.IsOpen)
                {
                    throw new ActivityException(TerminalErrors.PortNotOpen, R.ErrorPortNotOpen);
                }
                throw new ActivityException(TerminalErrors.SetConnection, R.ErrorSetConnection);
            }
            context.PumpMessages();
        }

        //----------------------------------------------------------------------------
        // DataReceived Event Handler during connect
        //----------------------------------------------------------------------------
        public void Connect_DataReceived(object sender, DataReceivedEventArgs e)
        {
            // On every data event the full screen is read, starting at the top-left cell.
            int row = 0;				        //entire screen
            int col = 0;
            int width = RebexTerminal.TerminalRuntimeUI.Screen.Columns;
            int height = RebexTerminal.TerminalRuntimeUI.Screen.Rows;

            string[] content = null;
            try
            {
                // A failed screen read is thrown from inside the event handler as a session error.
                content = RebexTerminal.TerminalRuntimeUI.Screen.GetRegionText(col, row, width, height);               // get entire screen
            }
            catch
            {
                throw new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound);
            }

            string strScreen = string.Empty;
            // Lines are joined with no separator, so the text searched is one string covering the
            // whole screen.
            foreach (string line in content)
                strScreen += line;
            if (RebexTerminal.tminfo.bWaitPrompt)
            {
                // In regex mode the pattern may match anywhere in the trimmed screen text;
                // otherwise the prompt must appear as typed. The flag is only set here, and
                // WaitPrompt clears it.
                if (RebexTerminal.tminfo.bchbPromptisre)
                {
                    if (Regex.IsMatch(strScreen.Trim(), RebexTerminal.tminfo.Prompt))
                    {
                        bPromptConditionMet = true;
                    }
                }
                else
                {
                    if (strScreen.Contains(RebexTerminal.tminfo.Prompt))
                    {
                        bPromptConditionMet = true;
                    }
                }
            }
        }

        //----------------------------------------------------------------------------
        // Wait for prompt
        //----------------------------------------------------------------------------
        public bool WaitPrompt(IRuntimeContext context)
        {
            int iTotalTime = 0;
            // Timeout in milliseconds, converted from the configured value and its unit.
            int ms = BaseConstruct.ConvertMeasure(RebexTerminal.tminfo.Timeout, RebexTerminal.tminfo.Measure, context);
            while (iTotalTime < ms)
            {
                // A prompt already seen before the wait starts also ends the wait on the first
                // pass.
                if (bPromptConditionMet || context.IsTaskAborting)
                {
                    iTotalTime = ms;
                }
                Thread.Sleep(50);
                iTotalTime += 50;
                context.PumpMessages();
                DlgNullCheck(context);
            }
            // Aborting the task before the prompt appears also ends in this error.
            if (!bPromptConditionMet)
            {
                throw new ActivityException(TerminalErrors.DefaultPrompt, R.ErrorDefaultPrompt);
            }
            // Clearing the flag means a later wait needs a new match.
            bPromptConditionMet = false;
            return true;
        }

        //----------------------------------------------------------------------------
        // Check RebexTerminalDialog is Closed or not
        //----------------------------------------------------------------------------
        public void DlgNullCheck(IRuntimeContext context)
        {
            // Both wait loops call this on every poll, so a dialog that has gone away stops them
            // with a session error.
            if (RebexTerminal == null)
            {
                throw new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound);
            }
        }
        #endregion
    }
}
