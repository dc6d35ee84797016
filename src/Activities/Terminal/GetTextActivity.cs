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
    /// Contains data for the custom script designed to get the text from the different screens in the terminal.
    /// </summary>
    [LegacyActivity(ActionTag = "AMGETTERMTEXT")]
    [ActivityMetadata(LabelResource = "ActivityLabelTerminalGetText",
                      TitleResource = "ActivityTitleTerminalGetText",
                      KeywordsResource = "KeywordsTerminalGetText",
                      ResourceClass = typeof(R), HelpId = 1005504)]
    [Activity(Id = "gettext", BelongsTo = typeof(Actions.TerminalAction), BinderType = typeof(GetTextBinder))]

    public class GetTextActivity : ActivityInfo
    {
        /// <summary>
        /// Declares the exceptions associated with the active script.
        /// </summary>
        /// <param name="exceptions">The list of possible exceptions that can occur when running this custom activity.</param>
        public override void DeclareExceptions(IList<BelveNexException> exceptions)
        {
            base.DeclareExceptions(exceptions);
            exceptions.Add(new ActivityException(TerminalErrors.ActionNotSupported, R.ErrorActionNotSupported));
        }

        /// <summary>
        /// Provides a detail description of what activity will perform.
        /// </summary>
        /// <param name="args">The declared arguments to display in the per-activity tooltip.</param>
        public override void DescribeStep(DescribeStepArgs args)
        {
            GetTextBinder binder = args.Binder as GetTextBinder;
            StringBuilder sb = args.Builder;
            // Each result type has its own summary format; an unlisted type adds nothing to the
            // summary.
            switch (binder.GetTextType)
            {
                case GetTextTypes.CurrentLine:
                    sb.AppendFormat(R.ActivitySDTerminalGetTextCurrentLine, binder.SessionName, binder.Variable);
                    break;
                case GetTextTypes.EntireScreen:
                    sb.AppendFormat(R.ActivitySDTerminalGetTextEntireScreen, binder.SessionName, binder.Variable);
                    break;
                case GetTextTypes.SpecificLine:
                    // The line number comes before the session name here, matching the argument
                    // order of that format resource.
                    sb.AppendFormat(R.ActivitySDTerminalGetTextSpecificLine, binder.Line, binder.SessionName, binder.Variable);
                    break;
                case GetTextTypes.Range:
                    // Range arguments are passed as begin row, begin column, end row, end column,
                    // then the variable.
                    sb.AppendFormat(R.ActivitySDTerminalGetTextRange, binder.SessionName, binder.BeginningRow, binder.BeginningColumn, binder.EndingRow, binder.EndingColumn, binder.Variable);
                    break;
                case GetTextTypes.History:
                    sb.AppendFormat(R.ActivitySDTerminalGetTextHistory, binder.SessionName, binder.Variable);
                    break;


            }
        }

        /// <summary>
        /// Reads the text the step asks for from the session into the step's variable.
        /// </summary>
        public override void Run(GenericBinder binder, IRuntimeContext context)
        {
            var p = (GetTextBinder)binder;
            TerminalClient session = TerminalClient.FromSession(context, p.SessionName);
            var arg = new TerminalConstruct
            {
                GetTextType = p.GetTextType,
                sline = Convert.ToInt32(p.Line),
                brow = Convert.ToInt32(p.BeginningRow),
                bcol = Convert.ToInt32(p.BeginningColumn),
                erow = Convert.ToInt32(p.EndingRow),
                ecol = Convert.ToInt32(p.EndingColumn)
            };
            if (session.Settings.emultype == EmulatorType.Rebex)
            {
                new TerminalRebexGetClient(arg, session.RebexTerminal).GetText(context);
            }
            else
            {
                new TerminalCybeleGetClient(arg, session.CybeleTerminal).GetText(context);
            }
            context.SetVariable(p.Variable, session.Settings.text);
        }
    }
}
