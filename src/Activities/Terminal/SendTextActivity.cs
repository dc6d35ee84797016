using System.Collections.Generic;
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
	/// Contains data for the custom script designed to sends the text to terminal application but unable to receive some response at same time.
	/// </summary>
	[LegacyActivity(ActionTag = "AMSENDTERMTEXT")]
	[Activity(Id = "sendtext", BelongsTo = typeof(Actions.TerminalAction), BinderType = typeof(SendTextBinder), DefaultAttribute = "Text")]
	[ActivityMetadata(LabelResource = "ActivityLabelTerminalSendText",
					  TitleResource = "ActivityTitleTerminalSendText",
					  KeywordsResource = "KeywordsTerminalSendText",
					  ResourceClass = typeof(R), HelpId = 1005505)]
	public class SendTextActivity : ActivityInfo
	{
		/// <summary>
		/// Declares the exceptions associated with the active script.
		/// </summary>
		/// <param name="exceptions">The list of possible exceptions that can occur when running this custom activity.</param>
		public override void DeclareExceptions(IList<BelveNexException> exceptions)
		{
			base.DeclareExceptions(exceptions);
            // The order of these entries is the order the designer lists the possible errors for
            // this step.
            exceptions.Add(new ActivityException(TerminalErrors.ActionNotSupported, R.ErrorActionNotSupported));
			exceptions.Add(new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound));
			exceptions.Add(new ActivityException(TerminalErrors.TextTerminal, R.ErrorTextTerminal));
			exceptions.Add(new ActivityException(TerminalErrors.UnknownWrite, R.ErrorUnknownWrite));
		}

		/// <summary>
		/// Provides a detail description of what activity will perform.
		/// </summary>
		/// <param name="args">The declared arguments to display in the per-activity tooltip.</param>
		public override void DescribeStep(DescribeStepArgs args)
		{
			// The cast yields null for any other binder type, and the next lines would then throw,
			// so this activity needs its SendTextBinder.
			SendTextBinder binder = args.Binder as SendTextBinder;
			StringBuilder sb = args.Builder;
			// The summary shows the binder's Text as it stands; for protected text that is the
			// mask, not the decrypted value.
			sb.AppendFormat(R.ActivitySDTerminalSendText, binder.SessionName, binder.Text);
		}

		/// <summary>
		/// Sends the step's text, decrypted when it is protected, to the session.
		/// </summary>
		public override void Run(GenericBinder binder, IRuntimeContext context)
		{
			var p = (SendTextBinder)binder;
			TerminalClient session = TerminalClient.FromSession(context, p.SessionName);
			var arg = new TerminalConstruct
			{
				text = p.RTempProtectedText,
				promptWaitType = p.PromptWaitType,
				Scope = p.Scope,
				Timeout = p.Timeout,
				Measure = p.Measure
			};
			if (session.Settings.emultype == EmulatorType.Rebex)
			{
				new TerminalRebexSendClient(arg, session.RebexTerminal).SendText(context);
			}
			else
			{
				new TerminalCybeleSendClient(arg, session.CybeleTerminal).SendText(context);
			}
		}
	}
}
