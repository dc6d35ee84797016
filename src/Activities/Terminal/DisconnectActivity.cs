/*
 * Defines the Disconnect step. It looks up the client that Connect stored under the session name
 * and writes the session log when a log file was configured. It then closes the connection through
 * the Rebex or Cybele disconnect client matching the recorded emultype, and finally drops the
 * session from the table.
 */
using BelveNex.Plugins.Terminal.Actions;
using BelveNex.Plugins.Terminal.Activities.Terminal;
using BelveNex.Plugins.Terminal.Binders.Terminal;
using BelveNex.Plugins.Terminal.Constructs;
using BelveNex.Plugins.Terminal.Core;
using BelveNex.Resources.Plugins.Terminal;
using System.Collections.Generic;
using System.IO;


namespace BelveNex.Plugins.Terminal.Activities.Terminal
{
    [LegacyActivity(ActionTag = "AMDISCONNECTTERM")]
    [ActivityMetadata(LabelResource = "ActivityLabelTerminalDisconnect",
                      TitleResource = "ActivityTitleTerminalDisconnect",
                      KeywordsResource = "KeywordsTerminalDisconnect",
                      HelpId = 1005503,
                      ResourceClass = typeof(R))]
    [Activity(Id = "disconnect",
              BelongsTo = typeof(TerminalAction),
              BinderType = typeof(DisconnectBinder))]
    public class DisconnectActivity : ActivityInfo
    {
        /// <summary>
        /// Base errors come first, followed by this step's session, text-terminal, write and
        /// log-file errors.
        /// </summary>
        public override void DeclareExceptions(IList<BelveNexException> exceptions)
        {
            base.DeclareExceptions(exceptions);
            exceptions.Add(new ActivityException(TerminalErrors.ActionNotSupported, R.ErrorActionNotSupported));
            exceptions.Add(new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound));
            exceptions.Add(new ActivityException(TerminalErrors.TextTerminal, R.ErrorTextTerminal));
            exceptions.Add(new ActivityException(TerminalErrors.UnknownWrite, R.ErrorUnknownWrite));
            exceptions.Add(new ActivityException(TerminalErrors.FileAlreadyExists, R.ErrorFileAlreadyExist));
        }

        public override void DescribeStep(DescribeStepArgs args)
        {
            var p = args.Binder as DisconnectBinder;
            var sb = args.Builder;
            sb.AppendFormat(R.ActivitySDTerminalDisconnect, p.SessionName);
        }

        /// <summary>
        /// Writes the session's log when it has a log file, closes the session and takes it out of
        /// the session table.
        /// </summary>
        public override void Run(GenericBinder binder, IRuntimeContext context)
        {
            var p = (DisconnectBinder)binder;
            TerminalClient session = TerminalClient.FromSession(context, p.SessionName);
            TerminalConstruct info = session.Settings;
            // The log settings come from the session's stored construct, not from this step's
            // binder. An existing file without overwrite stops the step before the log is written
            // or the session closed, so the session stays open and registered.
            if (!string.IsNullOrEmpty(info.logfile))
            {
                if (!info.IsOverwriteLog && File.Exists(info.logfile))
                {
                    throw new ActivityException(TerminalErrors.FileAlreadyExists, R.ErrorFileAlreadyExist);
                }
                session.CreateLog(info.emultype);
            }
            // Any emultype other than Rebex goes to the Cybele client. This mirrors Connect, which
            // chose Rebex for every emulation except TN3270 and TN5250.
            if (info.emultype == EmulatorType.Rebex)
            {
                new TerminalRebexDiscClient(info, session.RebexTerminal).Disconnect(context);
            }
            else
            {
                new TerminalCybeleDiscClient(info, session.CybeleTerminal).Disconnect(context);
            }
            // The entry is removed only after Disconnect returns, so a failed disconnect leaves
            // the session registered under its name.
            context.Sessions.Remove(p.SessionName);
        }
    }
}
