using System.Collections.Generic;
using BelveNex.Plugins.Terminal.Actions;
using BelveNex.Plugins.Terminal.Binders.Terminal;
using R = BelveNex.Resources.Plugins.Terminal.R;

namespace BelveNex.Plugins.Terminal.Activities.Terminal
{
    [ActivityMetadata(LabelResource = "ActivityLabelTerminalControl",
        TitleResource = "ActivityTitleTerminalControl",
        KeywordsResource = "KeywordsTerminalControl",
        HelpId = 1005502,
        ResourceClass = typeof(R))]
    [LegacyActivity(ActionTag = "AMCONTROLTERM")]
    [Activity(Id = "control", BelongsTo = typeof(TerminalAction), BinderType = typeof(ControlBinder))]
    public class ControlActivity : ActivityInfo
    {
        public override void DeclareExceptions(IList<BelveNexException> exceptions)
        {
            base.DeclareExceptions(exceptions);
            exceptions.Add(new ActivityException(TerminalErrors.ActionNotSupported, R.ErrorActionNotSupported));
            exceptions.Add(new ActivityException(TerminalErrors.GetCursor, R.ErrorGetCursor));
        }

        public override void DescribeStep(DescribeStepArgs args)
        {
            var binder = args.Binder as ControlBinder;
            var step = args.Builder;
            switch (binder.ControlAction)
            {
                case ControlActions.ShowTerminal:
                    step.AppendFormat(R.ActivitySDTerminalControl, "Show", binder.SessionName);
                    break;
                case ControlActions.HideTerminal:
                    step.AppendFormat(R.ActivitySDTerminalControl, "Hide", binder.SessionName);
                    break;
                case ControlActions.ClearTerminal:
                    step.AppendFormat(R.ActivitySDTerminalControl, "Clear", binder.SessionName);
                    break;
                case ControlActions.SetCursor:
                    step.AppendFormat(R.ActivitySDTerminalControlSetCursor, binder.CursorCol, binder.CursorRow,
                        binder.SessionName);
                    break;
                case ControlActions.GetCursor:
                    step.AppendFormat(R.ActivitySDTerminalControlGetCursor, binder.SessionName);
                    break;
            }
        }
    }
}
