/*
 * Defines the Connect step of the terminal action. It declares the step's errors, writes a
 * one-line summary from its ConnectBinder, and at run time opens a terminal session. Run checks
 * the session name and log file, then copies the binder into a TerminalConstruct. It picks a
 * Cybele or Rebex client by emulation, connects it, and stores it in the context's session table
 * under the session name. DisconnectActivity later looks the client up by that name and branches
 * on the emultype chosen here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;

using BelveNex.Plugins.Terminal.Actions;
using BelveNex.Plugins.Terminal.Activities.Terminal;
using BelveNex.Plugins.Terminal.Binders.Terminal;
using BelveNex.Plugins.Terminal.Constructs;
using BelveNex.Plugins.Terminal.Core;
using BelveNex.Resources.Plugins.Terminal;

namespace BelveNex.Plugins.Terminal.Activities.Terminal
{
    [LegacyActivity(ActionTag = "AMCONNECTTERM")]
    [Activity(Id = "connect",
              BelongsTo = typeof(TerminalAction),
              BinderType = typeof(ConnectBinder))]
    [ActivityMetadata(LabelResource = "ActivityLabelTerminalConnect",
                      TitleResource = "ActivityTitleTerminalConnect",
                      KeywordsResource = "KeywordsTerminalConnect",
                      HelpId = 1005501,
                      CreatesSession = true,
                      ResourceClass = typeof(R))]
    public class ConnectActivity : ActivityInfo
    {
        /// <summary>
        /// Adds this step's terminal errors after the base entries; they cover connecting, session
        /// naming, cursor and text access, license limits and the log file.
        /// </summary>
        public override void DeclareExceptions(IList<BelveNexException> exceptions)
        {
            base.DeclareExceptions(exceptions);
            exceptions.Add(new ActivityException(TerminalErrors.ActionNotSupported, R.ErrorActionNotSupported));
            exceptions.Add(new ActivityException(TerminalErrors.SessionNameUse, R.ErrorSessionNameUse));
            exceptions.Add(new ActivityException(TerminalErrors.InvalidSessoinName, R.ErrorInvalidSessoinName));
            exceptions.Add(new ActivityException(TerminalErrors.PortNotOpen, R.ErrorPortNotOpen));
            exceptions.Add(new ActivityException(TerminalErrors.MissingDefaultPrompt, R.ErrorMissingDefaultPrompt));
            exceptions.Add(new ActivityException(TerminalErrors.SetConnection, R.ErrorSetConnection));
            exceptions.Add(new ActivityException(TerminalErrors.TerminalNotOpen, R.ErrorTerminalNotOpen));
            exceptions.Add(new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound));
            exceptions.Add(new ActivityException(TerminalErrors.NullValue, R.ErrorNullValue));
            exceptions.Add(new ActivityException(TerminalErrors.GetText, R.ErrorGetText));
            exceptions.Add(new ActivityException(TerminalErrors.CursorMoveTo, R.ErrorCursorMoveTo));
            exceptions.Add(new ActivityException(TerminalErrors.CursorMoveOut, R.ErrorCursorMoveOut));
            exceptions.Add(new ActivityException(TerminalErrors.LicenseLimitReached, R.ErrorLicenseLimitReached));
            exceptions.Add(new ActivityException(TerminalErrors.TNConfiguration, R.ErrorTNConfiguration));
            exceptions.Add(new ActivityException(TerminalErrors.InvalidHostName, R.ErrorInvalidHostName));
            exceptions.Add(new ActivityException(TerminalErrors.AuthenticationFail, R.ErrorAuthenticationFail));
            exceptions.Add(new ActivityException(TerminalErrors.FileAlreadyExists, R.ErrorFileAlreadyExist));
        }

        public override void DescribeStep(DescribeStepArgs args)
        {
            var p = args.Binder as ConnectBinder;
            var sb = args.Builder;
            String parityValue, flowControlValue;
            // The summary depends on the connection type. "TCP/IP" shows host, port and session,
            // and "SSH" shows host, user and session. Any other value, such as a serial port name
            // listed by the machine, falls to the serial layout. These are exact, case-sensitive
            // matches.
            switch (p.ConnectionType)
            {
                case "TCP/IP":
                    sb.AppendFormat(R.ActivitySDTerminalConnect, p.HostName, p.Port, p.SessionName);
                    break;
                case "SSH":
                    sb.AppendFormat(R.ActivitySDTerminalConnectSSH, p.HostName, p.UserName, p.SessionName);
                    break;
                default:            
                    // None is shown as the word "no" for parity and flow control; any other value
                    // is shown by its enum name.
                    if (p.Parity == Parities.None)
                    {
                        parityValue = "no";
                    }
                    else
                    {
                        parityValue = p.Parity.ToString();
                    }
                    if (p.FlowControl == FlowControls.None)
                    {
                        flowControlValue = "no";
                    }
                    else
                    {
                        flowControlValue = p.FlowControl.ToString();
                    }
                    // The connection type itself fills the port slot of the serial summary, e.g.
                    // "COM1", followed by the labels of baud rate, data bits and stop bits.
                    sb.AppendFormat(R.ActivitySDTerminalConnectCOM, p.ConnectionType, p.BaudRate.GetLabel(), parityValue,
                                p.DataBit.GetLabel(), p.StopBit.GetLabel(), flowControlValue, p.SessionName);
                    break;
            }
        }

        /// <summary>
        /// Opens the session in the emulator its emulation needs and keeps the connected client in
        /// the session table under the session name.
        /// </summary>
        public override void Run(GenericBinder binder, IRuntimeContext context)
        {
            // All three checks below come before any client is created or connected.
            var p = (ConnectBinder)binder;
            // The session name is the key the client is stored under, so a null or empty name is
            // reported as InvalidSessoinName.
            if (string.IsNullOrEmpty(p.SessionName))
            {
                new HandleException(TerminalErrors.InvalidSessoinName).ThrowException();
            }
            // A name already in the session table is refused instead of replacing the live client
            // stored there.
            if (context.Sessions.ContainsKey(p.SessionName))
            {
                new HandleException(TerminalErrors.SessionNameUse).ThrowException();
            }
            // IsLog is true only when LogFile is non-empty, so an existing file blocks the step
            // only for logged sessions that do not allow overwriting.
            if (p.IsLog && !p.IsOverwriteLog && File.Exists(p.LogFile))
            {
                throw new ActivityException(TerminalErrors.FileAlreadyExists, R.ErrorFileAlreadyExist);
            }
            // A null password is passed on as an empty string. The log settings travel in this
            // construct, and Disconnect reads them back from the session's Settings.
            var arg = new TerminalConstruct
            {
                sessionname = p.SessionName,
                ConnectionType = p.ConnectionType,
                hostname = p.HostName,
                port = p.Port,
                username = p.UserName,
                password = p.Password ?? string.Empty,
                databit = p.DataBit,
                stopbit = p.StopBit,
                parity = p.Parity,
                baudrate = p.BaudRate,
                flowCtrl = p.FlowControl,
                bShowTerminal = p.bchbShowTerminal,
                emulation = p.Emulation,
                resourcename = p.ResourceName,
                Prompt = p.Prompt,
                bchbPromptisre = p.bchbPromptisre,
                bWaitPrompt = p.bchbWaitforprompt,
                Timeout = p.Timeout,
                Measure = p.Measure,
                logfile = p.LogFile,
                IsOverwriteLog = p.IsOverwriteLog
            };
            // TN3270 and TN5250 go to the Cybele emulator and every other emulation to Rebex.
            // DisconnectActivity branches on the emultype set here to pick the matching disconnect
            // client.
            if (p.Emulation == Emulations.TN3270 || p.Emulation == Emulations.TN5250)
            {
                arg.emultype = EmulatorType.Cybele;
                var client = new TerminalCybeleConnClient(arg, context);
                client.Connect(context);
                // The client is stored only after Connect returns, so a connection that throws
                // leaves no entry under the session name.
                context.Sessions[p.SessionName] = client;
            }
            else
            {
                arg.emultype = EmulatorType.Rebex;
                var client = new TerminalRebexConnClient(arg, context);
                client.Connect(context);
                context.Sessions[p.SessionName] = client;
            }
        }
    }
}
