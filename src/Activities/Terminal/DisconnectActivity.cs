using BelveNex.Plugins.Terminal.Actions;
using BelveNex.Plugins.Terminal.Activities.Terminal;
using BelveNex.Plugins.Terminal.Binders.Terminal;
using BelveNex.Resources.Plugins.Terminal;
using System.Collections.Generic;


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
        /// These are the errors a disconnect step declares, including failures while writing its
        /// log file.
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

        /// <summary>
        /// The step text names only the session being closed.
        /// </summary>
        public override void DescribeStep(DescribeStepArgs args)
        {
            var p = args.Binder as DisconnectBinder;
            var sb = args.Builder;
            sb.AppendFormat(R.ActivitySDTerminalDisconnect, p.SessionName);
        }
    }
}
