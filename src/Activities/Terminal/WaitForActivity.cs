/*
 * Implements the terminal Wait For step, which pauses a session until text appears or disappears,
 * the cursor moves to or away from a cell, the screen goes blank or shows text, or the default
 * prompt returns. DescribeStep builds the designer tooltip from the binder's chosen wait type. Run
 * copies the binder's settings into a TerminalConstruct and passes it to the Rebex or Cybele wait
 * client, depending on the session's emulator type. After the wait returns, Run reads the found
 * text from the session's settings, so that read has to come after the wait call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using BelveNex.Plugins.Terminal.Binders.Terminal;
using BelveNex.Plugins.Terminal.Constructs;
using BelveNex.Plugins.Terminal.Core;
using BelveNex.Resources.Plugins;
using BelveNex.Resources.Plugins.Terminal;

namespace BelveNex.Plugins.Terminal.Activities.Terminal
{
    /// <summary>
    /// Contains data for the custom script designed to wait for certain action to occur in the terminal.
    /// </summary>
    [ActivityMetadata(LabelResource = "ActivityLabelTerminalWaitFor",
                      TitleResource = "ActivityTitleTerminalWaitFor",
                      KeywordsResource = "KeywordsTerminalWaitFor",
                      ResourceClass = typeof(R), HelpId = 1005506)]
    [LegacyActivity(ActionTag = "AMWAITFORTERMTEXT")]
    [Activity(Id = "waitfor", BelongsTo = typeof(Actions.TerminalAction), BinderType = typeof(WaitForBinder), DefaultAttribute = "Text")]
    public class WaitForActivity : ActivityInfo
    {
        /// <summary>
        /// Declares the exceptions associated with the active script.
        /// </summary>
        /// <param name="exceptions">The list of possible exceptions that can occur when running this custom activity.</param>
        public override void DeclareExceptions(IList<BelveNexException> exceptions)
        {
            base.DeclareExceptions(exceptions);
            exceptions.Add(new ActivityException(TerminalErrors.ActionNotSupported, R.ErrorActionNotSupported));
            exceptions.Add(new ActivityException(TerminalErrors.TextArrive, R.ErrorTextArrive));
        }

        /// <summary>
        /// Provides a detail description of what activity will perform.
        /// </summary>
        /// <param name="args">The declared arguments to display in the per-activity tooltip.</param>
        public override void DescribeStep(DescribeStepArgs args)
        {
            // The tooltip reads every field from this binder, so args.Binder is expected to be a
            // WaitForBinder.
            WaitForBinder binder = args.Binder as WaitForBinder;
            StringBuilder sb = args.Builder;

            switch (binder.WaitFor)
            {

                case WaitFors.TextAppear:
                    sb.AppendFormat(R.ActivitySDTerminalWaitTextAppear, binder.SessionName, binder.Text);
                    // The regex and case notes follow the main sentence in that order, only when
                    // their flags are set; TextAppear with both flags on gives the appear
                    // sentence, then the RE note, then the case note.
                    if (binder.bchbTextisre)
                    {
                        sb.Append(R.ActivitySDTerminalWaitTextRE);
                    }
                    if (binder.bchbCaseSensitive)
                    {
                        sb.Append(R.ActivitySDTerminalWaitTextCaseSense);
                    }
                    break;

                case WaitFors.TextDisappear:
                    sb.AppendFormat(R.ActivitySDTerminalWaitTextDisappear, binder.SessionName, binder.Text);
                    if (binder.bchbTextisre)
                    {
                        sb.Append(R.ActivitySDTerminalWaitTextRE);
                    }
                    if (binder.bchbCaseSensitive)
                    {
                        sb.Append(R.ActivitySDTerminalWaitTextCaseSense);
                    }
                    break;

                case WaitFors.CursorMovedto:
                    // The cursor formats take row and column before the session name, unlike the
                    // text formats, which put the session first.
                    sb.AppendFormat(R.ActivitySDTerminalWaitTextCursorMoved, binder.CursorRow, binder.CursorColumn, binder.SessionName);
                    break;

                case WaitFors.CursorMovedOutof:
                    sb.AppendFormat(R.ActivitySDTerminalWaitTextCursorMovedOut, binder.CursorRow, binder.CursorColumn, binder.SessionName);
                    break;

                case WaitFors.BlankScreen:
                    sb.AppendFormat(R.ActivitySDTerminalWaitTextScreenBlank, binder.SessionName);
                    break;

                case WaitFors.ScreenContainText:
                    // This sentence names only the session; binder.Text is not passed for this
                    // case.
                    sb.AppendFormat(R.ActivitySDTerminalWaitTextContainText, binder.SessionName);
                    break;

                case WaitFors.DefaultPrompt:
                    sb.AppendFormat(R.ActivitySDTerminalWaitTextDefaultPrompt, binder.SessionName);
                    break;
            }
            // The timeout sentence is appended for every wait type, including any type the switch
            // skips; a step with the binder's default timeout shows 5000 with milliseconds.
            sb.AppendFormat(R.ActivitySDTerminalWaitTextTimeOut, binder.Timeout, binder.TimeUnit);
        }

        /// <summary>
        /// Waits in the session for the step's condition; the text found goes to the step's variable
        /// when one is named.
        /// </summary>
        public override void Run(GenericBinder binder, IRuntimeContext context)
        {
            var p = (WaitForBinder)binder;
            TerminalClient session = TerminalClient.FromSession(context, p.SessionName);
            // The cursor strings go through Convert.ToInt32, which turns null into 0 and throws
            // FormatException on non-numeric text; Timeout and TimeUnit are passed unconverted.
            var arg = new TerminalConstruct
            {
                WaitFor = p.WaitFor,
                text = p.Text,
                bCaseSensitive = p.bchbCaseSensitive,
                bWait_RegEx = p.bchbTextisre,
                WaitScope = p.Scope,
                cursorRow = Convert.ToInt32(p.CursorRow),
                cursorCol = Convert.ToInt32(p.CursorColumn),
                Timeout = p.Timeout,
                Measure = p.TimeUnit
            };
            // Only the Rebex emulator type uses the Rebex client; every other type goes to the
            // Cybele client.
            if (session.Settings.emultype == EmulatorType.Rebex)
            {
                new TerminalRebexWaitClient(arg, session.RebexTerminal).Wait(context);
            }
            else
            {
                new TerminalCybeleWaitClient(arg, session.CybeleTerminal).Wait(context);
            }
            // The binder saves the variable only when it is non-empty, so a step without one
            // leaves no variable set.
            if (!string.IsNullOrEmpty(p.Variable))
            {
                context.SetVariable(p.Variable, session.Settings.text);
            }
        }
    }
}
