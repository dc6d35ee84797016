/*
 * Opens a TN3270 or TN5250 session through the Cybele TNBridge emulator held in a
 * CybeleTerminalDialog, and blocks the calling task until the host connects and, if configured,
 * shows a prompt. Connect drives the sequence: it loads the runtime license, Init configures the
 * display and telnet object and attaches event handlers, ConnectTerminal starts the connection,
 * and then the code polls. The emulator's connect, failure and screen-change handlers only set the
 * public IsConnected, HasConnectionError, ConnectionError and HasPrompt fields. The wait loops
 * read those fields between 50 ms sleeps while pumping messages. Handlers are detached in a
 * finally block whether the connection succeeds, fails or is aborted.
 */
using System;
using System.Linq;
using System.Windows;
using System.Text.RegularExpressions;
using System.Threading;
using BelveNex.Plugins;
using BelveNex.Plugins.Terminal.Constructs;
using BelveNex.Plugins.Terminal.UI;
using BelveNex.Resources.Plugins.Terminal;

namespace BelveNex.Plugins.Terminal.Core
{
    using Cybele.TNBridge;
    using System.Windows.Forms;

    public class TerminalCybeleConnClient : TerminalClient
    {
        #region "ConstString"
        /// <summary>
        /// Connection wait budget in milliseconds. WaitForConnection spends it in 50 ms steps, so
        /// it polls at most about 1200 times.
        /// </summary>
        private const int Timeout = 60000;
        #endregion
        #region
        /// <summary>
        /// Only TNOnScreenChange sets this, and it is never cleared in this class, so a second
        /// prompt wait on the same instance ends after one 50 ms step.
        /// </summary>
        public bool HasPrompt = false;
        public bool IsConnected = false;
        /// <summary>
        /// Set by either OnConnectionFail handler. ConnectionError gets the emulator's LastErrMsg
        /// only when the sender casts to Tn3270 or Tn5250; otherwise it stays empty.
        /// </summary>
        public bool HasConnectionError = false;
        public string ConnectionError = string.Empty;
        #endregion
        public TerminalCybeleConnClient(TerminalConstruct arg, IRuntimeContext context)
        {
            // Each later step reaches the emulator, the telnet object and the TerminalInfo
            // settings through this dialog.
            CybeleTerminal = new CybeleTerminalDialog(arg, context);
        }

        /// <summary>
        /// Main Connect Function for TN3270/TN5250 emulation
        /// </summary>
        public void Connect(IRuntimeContext context)
        {
            // The license is loaded before the try block. If loading fails, the exception leaves
            // before any handler is attached, so ReleaseEvents does not run.
            SetLicense();
            CybeleTerminal.SetMainWndStatus("Connecting..");
            try
            {
                // Init attaches the connect and failure handlers before ConnectTerminal starts the
                // connection, so events raised by that attempt reach the flags.
                Init();
                ConnectTerminal(context);
                CybeleTerminal.IPnPort = string.Format(
                    "{0}:{1}", CybeleTerminal.TerminalInfo.hostname,
                        CybeleTerminal.TerminalInfo.port);
                CybeleTerminal.SetMainWndStatus(CybeleTerminal.IPnPort);

                // Throws on failure or timeout, but returns normally when the task is aborting.
                // The next line checks for that case and skips the remaining setup.
                WaitForConnection(context);
                if (context.IsTaskAborting) return;

                // The dialog is hidden only after the connection is up. The ShowTerminal control
                // action can make it visible again later.
                if (!CybeleTerminal.TerminalInfo.bShowTerminal)
                {
                    CybeleTerminal.Visibility = Visibility.Hidden;
                }
                if (CybeleTerminal.TerminalInfo.bWaitPrompt)
                {
                    // Runs only under the same bWaitPrompt condition under which Init subscribed
                    // TNOnScreenChange; without that handler HasPrompt could never become true.
                    WaitForPrompt(context);
                }
                CybeleTerminal.GetCoordinate();
            }
            finally
            {
                // Runs on every exit, including exceptions from the waits, so the handlers added
                // by Init do not stay attached to the emulator.
                ReleaseEvents(context);
            }
        }

        private void WaitForConnection(IRuntimeContext context)
        {
            int currentDelay = 0;
            // The exit check sets currentDelay to Timeout instead of breaking, so the loop still
            // pumps and sleeps once more. A connect seen at 200 ms ends the loop at about 250 ms.
            while (currentDelay < Timeout)
            {
                if (IsConnected || context.IsTaskAborting || HasConnectionError)
                {
                    //break the loop
                    currentDelay = Timeout;
                }
                context.PumpMessages();
                Thread.Sleep(50);
                currentDelay += 50;
            }

            if (context.IsTaskAborting) return;

            // A failure whose message is empty or whitespace is not thrown here. IsConnected is
            // still false in that case, so the failure surfaces below as a Connection Timeout
            // error.
            if (HasConnectionError)
            {
                if (!String.IsNullOrWhiteSpace(ConnectionError))
                {
                    throw new ActivityException(
                        TerminalErrors.SetConnection, ConnectionError);
                }
            }

            // Also reached when the emulation is neither TN3270 nor TN5250, because Init then
            // attaches no connect handler and only the timeout can end the wait.
            if (!IsConnected)
            {
                throw new ActivityException(TerminalErrors.SetConnection,
                    "Connection Timeout");
            }
        }

        private void ReleaseEvents(IRuntimeContext context)
        {
            // These branches mirror Init, so each -= removes the handler that was added. The
            // OnCursorPos handler attached at the end of Init is not removed here and stays
            // attached.
            if (CybeleTerminal.TerminalInfo.emulation == Emulations.TN3270)
            {
                CybeleTerminal.Emulator.tn3270.OnConnect -= tn3270_OnConnect;
                CybeleTerminal.Emulator.tn3270.OnConnectionFail -=
                    tn3270_OnConnectionFail;
                if (CybeleTerminal.TerminalInfo.bWaitPrompt)
                {
                    CybeleTerminal.Emulator.tn3270.OnScreenChange -= TNOnScreenChange;
                }
            }
            else if (CybeleTerminal.TerminalInfo.emulation == Emulations.TN5250)
            {
                CybeleTerminal.Emulator.tn5250.OnConnect -= tn5250_OnConnect;
                CybeleTerminal.Emulator.tn5250.OnConnectionFail -=
                    tn5250_OnConnectionFail;
                if (CybeleTerminal.TerminalInfo.bWaitPrompt)
                {
                    CybeleTerminal.Emulator.tn5250.OnScreenChange -= TNOnScreenChange;
                }
            }
            context.PumpMessages();
        }

        #region "License"
        /// <summary>
        /// Set the Licence key for TNBridge
        /// </summary>
        private void SetLicense()
        {
            // The key file is read from the application's startup directory, not from the current
            // working directory.
            string filename = "Cybele.TNBridge.Runtime.xml";
            string path = System.IO.Path.Combine(
                System.Windows.Forms.Application.StartupPath, filename);
            try
            {
                License.SetRuntimeKeyFromFile(path);
            }
            catch
            {
                // Any failure to load the key, whatever its cause, becomes the same
                // TNConfiguration error, and the original exception is discarded.
                throw new ActivityException(TerminalErrors.TNConfiguration,
                    R.ErrorTNConfiguration);
            }
        }
        #endregion
        #region "Init"
        /// <summary>
        /// Initiate the TN3270/TN5250 emulation
        /// </summary>
        private void Init()
        {
            CybeleTerminal.Emulator.Display.Telnet = CybeleTerminal.Iobj;
            CybeleTerminal.Emulator.Display.Keyboard = 
                CybeleTerminal.Emulator.Keyboard;
            CybeleTerminal.Emulator.Display.InputInhibitEnabled = true;
            CybeleTerminal.Emulator.Display.InsertMode = false;
            CybeleTerminal.Emulator.Display.UseWaitCursor = true;
            CybeleTerminal.Emulator.Display.LeftMargin = 0;
            CybeleTerminal.Emulator.Display.TopMargin = 0;
            CybeleTerminal.Emulator.Display.ScreenProps.Cursor = 2;
            CybeleTerminal.Emulator.Display.FocusOnPaint = true;
            CybeleTerminal.Emulator.Keyboard.Active = true;
            CybeleTerminal.Iobj.SynchronizeEvents = false;
            // Host and port come from the saved TerminalInfo and must be set here, before
            // ConnectTerminal calls Connect on the same object.
            CybeleTerminal.Iobj.Port = Convert.ToInt32(
                CybeleTerminal.TerminalInfo.port);
            CybeleTerminal.Iobj.Host = CybeleTerminal.TerminalInfo.hostname;

            //set History to record up to 65k lines
            CybeleTerminal.Iobj.MaxHistoryCount = 65000;

            // Only one branch runs. It sets the keyboard type and subscribes the matching connect
            // and failure handlers, plus TNOnScreenChange when a prompt wait is configured.
            if (CybeleTerminal.TerminalInfo.emulation == Emulations.TN3270)
            {
                CybeleTerminal.Emulator.Keyboard.KeyboardType =
                    Cybele.TNBridge.Keyboard.Type.Tn3270;
                CybeleTerminal.Emulator.tn3270.OnConnect += tn3270_OnConnect;
                CybeleTerminal.Emulator.tn3270.OnConnectionFail +=
                    tn3270_OnConnectionFail;
                if (CybeleTerminal.TerminalInfo.bWaitPrompt)
                {
                    CybeleTerminal.Emulator.tn3270.OnScreenChange +=
                        TNOnScreenChange;
                }
            }
            else if (CybeleTerminal.TerminalInfo.emulation == Emulations.TN5250)
            {
                CybeleTerminal.Emulator.Keyboard.KeyboardType =
                    Cybele.TNBridge.Keyboard.Type.Tn5250;
                CybeleTerminal.Emulator.tn5250.OnConnect += tn5250_OnConnect;
                CybeleTerminal.Emulator.tn5250.OnConnectionFail +=
                    tn5250_OnConnectionFail;
                if (CybeleTerminal.TerminalInfo.bWaitPrompt)
                {
                    CybeleTerminal.Emulator.tn5250.OnScreenChange +=
                        TNOnScreenChange;
                }
            }
            CybeleTerminal.Emulator.Display.OnCursorPos += CybeleTerminal.OnCursorChange;
        }

        private void tn3270_OnConnectionFail(object sender, EventArgs e)
        {
            HasConnectionError = true;
            // If the sender is not a Tn3270, ConnectionError keeps its previous value.
            var connectionServer = sender as Tn3270;
            if (connectionServer != null)
                ConnectionError = connectionServer.LastErrMsg;
        }

        private void tn3270_OnConnect(object sender, EventArgs e)
        {
            IsConnected = true;
        }

        private void tn5250_OnConnect(object sender, EventArgs e)
        {
            IsConnected = true;
        }

        private void tn5250_OnConnectionFail(object sender, EventArgs e)
        {
            HasConnectionError = true;
            var connectionServer = sender as Tn5250;
            if (connectionServer != null)
                ConnectionError = connectionServer.LastErrMsg;
        }
        #endregion
        #region "Connect"
        /// <summary>
        /// Connect the TN3270/TN5250 emulation
        /// </summary>
        public void ConnectTerminal(IRuntimeContext context)
        {
            // The outcome of the attempt is read afterwards from the flags that the event handlers
            // set, not from this call.
            try
            {
                CybeleTerminal.Iobj.Connect();
                context.PumpMessages();
            }
            catch (LicenseLimitReachedException)
            {
                // License problems get their own error codes. These catches sit before the general
                // Exception catch, which would otherwise take them.
                throw new ActivityException(TerminalErrors.LicenseLimitReached,
                    R.ErrorLicenseLimitReached);
            }
            catch (InvalidLicenseException)
            {
                throw new ActivityException(TerminalErrors.TNConfiguration,
                    R.ErrorTNConfiguration);
            }
            catch (Exception err)
            {
                // Every other exception becomes a SetConnection error that carries only its
                // message.
                throw new ActivityException(TerminalErrors.SetConnection, err.Message);
            }
        }
        #endregion

        #region "PromptWaitingEvent"
        /// <summary>
        /// Runs on every screen update while a prompt wait is configured. It only sets HasPrompt
        /// and repaints; WaitForPrompt polls the flag.
        /// </summary>
        public void TNOnScreenChange(object sender, EventArgs e)
        {
            string str = null;
            try
            {
                str = CybeleTerminal.Iobj.Text;
            }
            catch
            {
                // This exception is thrown inside the event handler, so it propagates to the code
                // that raised the screen-change event, not to WaitForPrompt.
                throw new ActivityException(TerminalErrors.GetText, R.ErrorGetText);
            }

            if (CybeleTerminal.TerminalInfo.bWaitPrompt)
            {
                // With bchbPromptisre set, Prompt is a regular expression matched anywhere in the
                // trimmed screen text. Otherwise it is a case-sensitive ordinal substring search
                // over the untrimmed text.
                if (CybeleTerminal.TerminalInfo.bchbPromptisre)
                {
                    if (Regex.IsMatch(str.Trim(), 
                        CybeleTerminal.TerminalInfo.Prompt))
                    {
                        HasPrompt = true;
                    }
                }
                else
                {
                    if (str.Contains(CybeleTerminal.TerminalInfo.Prompt))
                    {
                        HasPrompt = true;
                    }
                }
            }
            // The display is refreshed on every screen change, whether or not the prompt matched.
            CybeleTerminal.Emulator.Display.Refresh();
        }

        public void WaitForPrompt(IRuntimeContext context)
        {
            int currentDelay = 0;
            // The loop counts this value down in 50 ms steps, so it works as a millisecond budget.
            // An end of 5000 gives at most about 100 steps.
            int end = ConvertMeasure(
                CybeleTerminal.TerminalInfo.Timeout, CybeleTerminal.TerminalInfo.Measure);

            while (currentDelay < end)
            {
                // Unlike WaitForConnection, an abort here still reaches the check below. An
                // aborted wait that has not seen the prompt therefore throws the DefaultPrompt
                // error.
                if (HasPrompt || context.IsTaskAborting)
                {
                    //break loop
                    currentDelay = end;
                }
                System.Threading.Thread.Sleep(50);
                currentDelay += 50;
                context.PumpMessages();
            }

            // A zero or negative budget skips the loop entirely, so this throws unless the prompt
            // had already been seen.
            if (!HasPrompt)
            {
                throw new ActivityException(TerminalErrors.DefaultPrompt,
                    R.ErrorDefaultPrompt);
            }
        }
        #endregion

    }
}
