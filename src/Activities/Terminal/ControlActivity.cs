/*
 * Defines the terminal control activity: it declares its error cases, writes a one-line step
 * description for the chosen action, and at run time applies that action to a named terminal
 * session. Run builds a construct from the binder, passes it to the control client for the
 * session's emulator type, then reads that emulator's cursor position. Only Get Cursor keeps that
 * position, storing it in variables named by the binder's cursor fields.
 */
using System;
using System.Collections.Generic;
using BelveNex.Plugins.Terminal.Actions;
using BelveNex.Plugins.Terminal.Binders.Terminal;
using BelveNex.Plugins.Terminal.Constructs;
using BelveNex.Plugins.Terminal.Core;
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
            // Calls the base first so its exceptions stay in the list ahead of the two terminal
            // errors.
            base.DeclareExceptions(exceptions);
            exceptions.Add(new ActivityException(TerminalErrors.ActionNotSupported, R.ErrorActionNotSupported));
            exceptions.Add(new ActivityException(TerminalErrors.GetCursor, R.ErrorGetCursor));
        }

        public override void DescribeStep(DescribeStepArgs args)
        {
            var binder = args.Binder as ControlBinder;
            var step = args.Builder;
            // Any action not listed here appends nothing to the description.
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
                    // The column is passed before the row, so the format's placeholders take them
                    // in that order.
                    step.AppendFormat(R.ActivitySDTerminalControlSetCursor, binder.CursorCol, binder.CursorRow,
                        binder.SessionName);
                    break;
                case ControlActions.GetCursor:
                    step.AppendFormat(R.ActivitySDTerminalControlGetCursor, binder.SessionName);
                    break;
            }
        }

        /// <summary>
        /// Applies the step's action to the session; Get Cursor puts the row and the column into the
        /// variables the step names.
        /// </summary>
        public override void Run(GenericBinder binder, IRuntimeContext context)
        {
            var p = (ControlBinder)binder;
            TerminalClient session = TerminalClient.FromSession(context, p.SessionName);
            var arg = new TerminalConstruct { ControlAction = p.ControlAction };
            // For Set Cursor, the binder's cursor fields hold the target position as text
            // convertible to integers.
            if (p.ControlAction == ControlActions.SetCursor)
            {
                arg.cursorRow = Convert.ToInt32(p.CursorRow);
                arg.cursorCol = Convert.ToInt32(p.CursorCol);
            }
            // The cursor is read after every action, so row and col reflect the position once the
            // action has run.
            int row, col;
            // Every emulator type other than Rebex is handled by the Cybele client.
            if (session.Settings.emultype == EmulatorType.Rebex)
            {
                new TerminalRebexControlClient(arg, session.RebexTerminal).Control(context);
                row = session.RebexTerminal.cs.cursorrow;
                col = session.RebexTerminal.cs.cursorcol;
            }
            else
            {
                new TerminalCybeleControlClient(arg, session.CybeleTerminal).Control(context);
                row = session.CybeleTerminal.CurRow;
                col = session.CybeleTerminal.CurCol;
            }
            // For Get Cursor, the same cursor fields hold variable names, and each value is stored
            // as decimal text; for example, row 5 becomes "5".
            if (p.ControlAction == ControlActions.GetCursor)
            {
                context.SetVariable(p.CursorRow, row.ToString());
                context.SetVariable(p.CursorCol, col.ToString());
            }
        }
    }
}
