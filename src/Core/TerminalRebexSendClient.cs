/*
 * Sends configured text to a Rebex terminal session and can wait for a prompt before the send,
 * after it, or both. Brace-enclosed names in the text, such as {ENTER} or {TAB 3}, become control
 * characters, function keys or repeated keys. The constructor copies the settings into the
 * dialog's shared tminfo, which every later method reads. For a wait, a DataReceived handler
 * chosen by Scope is attached, the same check runs once at once, and WaitProcess polls the flag
 * those checks set until it is set or the timeout ends.
 */
using System;
using System.IO;
using System.Threading;
using System.Globalization;
using System.Text.RegularExpressions;

using BelveNex.Plugins;
using BelveNex.Plugins.Terminal.Constructs;
using BelveNex.Plugins.Terminal.UI;
using BelveNex.Resources.Plugins.Terminal;
using Rebex.TerminalEmulation;

namespace BelveNex.Plugins.Terminal.Core
{
	#region Class TerminalRebexSendClient
	public class TerminalRebexSendClient : TerminalClient
	{

		/// <summary>
		/// Set only by the three check methods, whether they run directly or from a DataReceived
		/// handler, and cleared by WaitProcess after a match. It is volatile so the polling loop in
		/// WaitProcess reads the latest value written by a check.
		/// </summary>
		public volatile bool bPromptConditionMet = false;

		/// <summary>
		/// Screen row and column of the cursor, as taken by SetInitCoord; CheckInlineCondition only
		/// looks at text from this position on.
		/// </summary>
		int initRow = 0;
		int initCol = 0;

		#region Constructor
		/// <summary>
		/// Prompt and the regex flag bchbPromptisre are read later from tminfo but are not set
		/// here, so they must already be on the dialog's tminfo.
		/// </summary>
		public TerminalRebexSendClient(TerminalConstruct arg, RebexTerminalDialog dlg)
		{
			RebexTerminal = dlg;

			RebexTerminal.tminfo.text = arg.text;
			RebexTerminal.tminfo.promptWaitType = arg.promptWaitType;
			RebexTerminal.tminfo.Scope = arg.Scope;
			RebexTerminal.tminfo.Timeout = arg.Timeout;
			RebexTerminal.tminfo.Measure = arg.Measure;
		}
		#endregion

		#region Implementation
		/// <summary>
		/// When a wait is requested, a missing prompt raises an ActivityException before anything
		/// is sent or any handler is attached. The handler is attached before the switch, so data
		/// that arrives during the send also triggers the scope's check.
		/// </summary>
		public void SendText(IRuntimeContext context)
		{
			try
			{
				RebexTerminal.SetMainWndStatus(@"Sending Data.." + RebexTerminal.IPnPort);

				if (RebexTerminal.tminfo.promptWaitType != PromptWaitTypes.DoNotWaitPrompt)
				{
					if (String.IsNullOrEmpty(RebexTerminal.tminfo.Prompt))
					{
						throw new ActivityException(TerminalErrors.MissingDefaultPrompt, R.ErrorMissingPrompt);
					}

					RegisterEvents();
				}

				switch (RebexTerminal.tminfo.promptWaitType)
				{
					#region no wait
					case PromptWaitTypes.DoNotWaitPrompt:
						{
							try
							{
								TranslateSendText(RebexTerminal.tminfo.text);
							}
							catch
							{
								throw new ActivityException(TerminalErrors.TextTerminal, R.ErrorTextTerminal);
							}
						}
						break;
					#endregion

					#region wait before send
					case PromptWaitTypes.BeforeText:
						{
							// get cur position
							SetInitCoord();

							// check predefined condition
							CheckPreCondition();

							// WaitProcess throws on timeout instead of returning false, so the
							// text is sent only after the prompt was seen.
							if (WaitProcess(context))
							{
								try
								{
									// go ahead with data sending
									TranslateSendText(RebexTerminal.tminfo.text);
								}
								catch
								{
									throw new ActivityException(TerminalErrors.TextTerminal, R.ErrorTextTerminal);
								}
							}
						}
						break;
					#endregion

					#region wait after send
					case PromptWaitTypes.AfterText:
						{
							try
							{
								// send the data
								TranslateSendText(RebexTerminal.tminfo.text);
							}
							catch
							{
								throw new ActivityException(TerminalErrors.TextTerminal, R.ErrorTextTerminal);
							}

							// get cur position
							SetInitCoord();

							// check predefined condition
							CheckPreCondition();

							// The result is not needed: a missing prompt makes WaitProcess throw,
							// and that ends SendText.
							WaitProcess(context);
						}
						break;
					#endregion

					#region wait before and after send
					// The coordinates are taken again after the send, and the second wait checks the
					// new text from there whatever the scope, so it looks past the first prompt,
					// which is still on the screen and in the history, rather than matching it again.
					case PromptWaitTypes.BeforeandAfterText:
						{
							// get cur position
							SetInitCoord();

							// check predefined condition
							CheckPreCondition();

							if (WaitProcess(context))
							{
								try
								{
									// go ahead with data sending
									TranslateSendText(RebexTerminal.tminfo.text);
								}
								catch
								{
									throw new ActivityException(TerminalErrors.TextTerminal, R.ErrorTextTerminal);
								}
							}

							// get cur position
							SetInitCoord();

							// ReleaseEvents picks the handler to remove by Scope, so it must run
							// before Scope changes. The new Scope stays on the shared tminfo after
							// this call, so the finally block removes the NewTextScreen handler.
							// The flag is cleared so a match left over from the gap does not end
							// the second wait early.
							ReleaseEvents();
							RebexTerminal.tminfo.Scope = Scopes.NewTextScreen;
							bPromptConditionMet = false;
							RegisterEvents();

							// check predefined condition
							CheckPreCondition();

							WaitProcess(context);
						}
						break;
						#endregion
				}

				// The status drops the "Sending Data.." prefix only when the send and any waits
				// finish without an exception.
				RebexTerminal.SetMainWndStatus(RebexTerminal.IPnPort);
			}
			catch
			{
				throw;
			}
			finally
			{
				// Events are released using the same Scope that chose the handler in
				// RegisterEvents, after a success as after a failure.
				if (RebexTerminal.tminfo.promptWaitType != PromptWaitTypes.DoNotWaitPrompt)
					ReleaseEvents();
			}
		}

		#region Private members for wait Implementation

		/// <summary>
		/// Runs the scope's check once on the calling thread, so a prompt that is already visible
		/// counts without waiting for new data. A Scope outside the three cases checks nothing, so
		/// only a handler could set the flag.
		/// </summary>
		private void CheckPreCondition()
		{
			try
			{
				switch (RebexTerminal.tminfo.Scope)
				{
					case Scopes.EntireScreen:
						CheckEntireScreen();
						break;
					case Scopes.NewTextScreen:
						CheckInlineCondition();
						break;
					case Scopes.History:
						CheckHistory();
						break;
				}
			}
			catch
			{
				throw new ActivityException(TerminalErrors.TextTerminal, R.ErrorTextTerminal);
			}
		}

		/// <summary>
		/// Each call adds one subscription, so every call must be paired with a ReleaseEvents under
		/// the same Scope. A second call without that pairing would run the check twice per
		/// arrival.
		/// </summary>
		private void RegisterEvents()
		{
			try
			{
				switch (RebexTerminal.tminfo.Scope)
				{
					case Scopes.EntireScreen:
						RebexTerminal.TerminalRuntimeUI.DataReceived += new DataReceivedEventHandler(_CheckEntireScreen);
						break;
					case Scopes.NewTextScreen:
						RebexTerminal.TerminalRuntimeUI.DataReceived += new DataReceivedEventHandler(_CheckInlineCondition);
						break;
					case Scopes.History:
						RebexTerminal.TerminalRuntimeUI.DataReceived += new DataReceivedEventHandler(_CheckHistory);
						break;
				}
			}
			catch
			{
				throw new ActivityException(TerminalErrors.TextTerminal, R.ErrorTextTerminal);
			}
		}

		/// <summary>
		/// Removal works with a fresh delegate because C# delegate equality compares target and
		/// method. A Scope different from the one used at registration removes the wrong handler
		/// and leaves the original one attached.
		/// </summary>
		private void ReleaseEvents()
		{
			try
			{
				switch (RebexTerminal.tminfo.Scope)
				{
					case Scopes.EntireScreen:
						RebexTerminal.TerminalRuntimeUI.DataReceived -= new DataReceivedEventHandler(_CheckEntireScreen);
						break;
					case Scopes.NewTextScreen:
						RebexTerminal.TerminalRuntimeUI.DataReceived -= new DataReceivedEventHandler(_CheckInlineCondition);
						break;
					case Scopes.History:
						RebexTerminal.TerminalRuntimeUI.DataReceived -= new DataReceivedEventHandler(_CheckHistory);
						break;
				}
			}
			catch
			{
				throw new ActivityException(TerminalErrors.TextTerminal, R.ErrorTextTerminal);
			}
		}

		/// <summary>
		/// The event arguments are ignored; each arrival of data rescans the whole screen.
		/// </summary>
		private void _CheckEntireScreen(object sender, DataReceivedEventArgs e)
		{
			try
			{
				CheckEntireScreen();
			}
			catch
			{
				throw;
			}
		}

		private void _CheckHistory(object sender, DataReceivedEventArgs e)
		{
			try
			{
				CheckHistory();
			}
			catch
			{
				throw;
			}
		}

		private void _CheckInlineCondition(object sender, DataReceivedEventArgs e)
		{
			try
			{
				CheckInlineCondition();
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// The rows are joined with "\r" after each one, so rows "abc" and "$ " give "abc\r$ \r".
		/// In regex mode the joined text is trimmed first, so a pattern anchored with $ can match a
		/// prompt followed by trailing blanks. Substring mode matches the untrimmed text.
		/// </summary>
		private void CheckEntireScreen()
		{
			try
			{
				string[] result = null;
				result = RebexTerminal.TerminalRuntimeUI.Screen.GetRegionText(0, 0,RebexTerminal.TerminalRuntimeUI.Screen.Columns, RebexTerminal.TerminalRuntimeUI.Screen.Rows);

				string resultStr = String.Empty;

				if (result != null)
				{
					foreach (string str in result)
					{
						resultStr = resultStr + str + "\r";
					}
				}

				// In regex mode, Prompt is a pattern that may match anywhere in the text unless it
				// is anchored. In the other mode, Prompt is a plain substring compared by ordinal
				// Contains.
				if (RebexTerminal.tminfo.bchbPromptisre)
				{
					if (Regex.IsMatch(resultStr.Trim(), RebexTerminal.tminfo.Prompt))
					{
						bPromptConditionMet = true;
					}
				}
				else
				{
					if (resultStr.Contains(RebexTerminal.tminfo.Prompt))
					{
						bPromptConditionMet = true;
					}
				}
			}
			catch
			{
				throw new ActivityException(TerminalErrors.TextTerminal, R.ErrorTextTerminal);
			}
		}

		/// <summary>
		/// Reads the terminal's whole history buffer as plain text and tests it like the screen. A
		/// prompt seen anywhere in the history can therefore satisfy the wait.
		/// </summary>
		private void CheckHistory()
		{
			try
			{
				string history = String.Empty;
				using (MemoryStream stream = new MemoryStream())
				{
					RebexTerminal.TerminalRuntimeUI.Save(stream, TerminalCaptureFormat.PlainText, TerminalCaptureOptions.HistoryBuffer);
					// Save leaves the position at the end of the written data, so without
					// rewinding, ReadToEnd would return an empty string.
					stream.Position = 0;
					StreamReader reader = new StreamReader(stream);
					history = reader.ReadToEnd();
				}

				// compare the history text with the given text
				if (RebexTerminal.tminfo.bchbPromptisre)
				{
					if (Regex.IsMatch(history.Trim(), RebexTerminal.tminfo.Prompt))
					{
						bPromptConditionMet = true;
					}
				}
				else
				{
					if (history.Contains(RebexTerminal.tminfo.Prompt))
					{
						bPromptConditionMet = true;
					}
				}
			}
			catch
			{
				throw new ActivityException(TerminalErrors.TextTerminal, R.ErrorTextTerminal);
			}
		}

		/// <summary>
		/// The text runs from the saved cursor position to the bottom of the screen. Example: on a
		/// 24-row, 80-column screen with the cursor at row 5, column 10, it takes columns 10 to 79
		/// of row 5 and then rows 6 to 23. initRow is a screen position, so once output scrolls,
		/// the region covers whatever now sits at and below that row.
		/// </summary>
		private void CheckInlineCondition()
		{
			try
			{
				string[] result = null;
				string[] result2 = null;

				if (initRow != RebexTerminal.TerminalRuntimeUI.Screen.Rows - 1)
				{
					result = RebexTerminal.TerminalRuntimeUI.Screen.GetRegionText(initCol, initRow, RebexTerminal.TerminalRuntimeUI.Screen.Columns - initCol, 1);
					result2 = RebexTerminal.TerminalRuntimeUI.Screen.GetRegionText(0, initRow + 1,RebexTerminal.TerminalRuntimeUI.Screen.Columns, RebexTerminal.TerminalRuntimeUI.Screen.Rows - (initRow + 1));
				}
				else
				{
					// On the last row, the whole row from column 0 is taken instead of starting at
					// initCol.
					result = RebexTerminal.TerminalRuntimeUI.Screen.GetRegionText(0, initRow, RebexTerminal.TerminalRuntimeUI.Screen.Columns, 1);
				}

				// The first row is joined without a trailing "\r", and each later row gets one.
				string resultStr = result[0];

				if (result2 != null)
				{
					foreach (string str in result2)
					{
						resultStr = resultStr + str + "\r";
					}
				}

				if (RebexTerminal.tminfo.bchbPromptisre)
				{
					if (Regex.IsMatch(resultStr.Trim(), RebexTerminal.tminfo.Prompt))
					{
						bPromptConditionMet = true;
					}
				}
				else
				{
					if (resultStr.Contains(RebexTerminal.tminfo.Prompt))
					{
						bPromptConditionMet = true;
					}
				}
			}
			catch
			{
				throw new ActivityException(TerminalErrors.TextTerminal, R.ErrorTextTerminal);
			}
		}

		/// <summary>
		/// The timeout is converted to milliseconds and consumed in 50 ms steps. For example, 1000
		/// ms allows up to 20 steps; real time runs longer because of message pumping. A timeout of
		/// zero or less skips the loop, so only a match found by CheckPreCondition counts.
		/// </summary>
		public bool WaitProcess(IRuntimeContext context)
		{
			try
			{
				int i = 0;
				int msWait = BaseConstruct.ConvertMeasure(RebexTerminal.tminfo.Timeout, RebexTerminal.tminfo.Measure, context);
				while (i < msWait)
				{
					if (bPromptConditionMet || context.IsTaskAborting)
					{
						// Forcing the counter to the limit still lets this pass sleep and pump
						// once more before the loop exits.
						i = msWait;
					}

					System.Threading.Thread.Sleep(50);
					i = i + 50;
					// Pumping lets the UI and the DataReceived handlers run while this thread
					// waits.
					context.PumpMessages();
					DlgNullCheck(context);
				}
			}
			catch
			{
				throw;
			}

			// An abort without a match also lands here and raises the same missing-prompt error as
			// a timeout.
			if (!bPromptConditionMet)
			{
				throw new ActivityException(TerminalErrors.MissingDefaultPrompt, R.ErrorDefaultPrompt);
			}

			// Cleared so the next wait in the same SendText starts unmatched.
			bPromptConditionMet = false;

			return true;
		}

		private void SetInitCoord()
		{
			initRow = RebexTerminal.TerminalRuntimeUI.Screen.CursorTop;
			initCol = RebexTerminal.TerminalRuntimeUI.Screen.CursorLeft;
		}

		/// <summary>
		/// The context argument is not used; only the dialog reference is tested, on every polling
		/// step.
		/// </summary>
		public void DlgNullCheck(IRuntimeContext context)
		{
			if (RebexTerminal == null)
			{
				throw new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound);
			}
		}

		#endregion

		#region Common
		/// <summary>
		/// Text without braces goes out in one SendToServer call. Otherwise each character outside
		/// braces is sent on its own, and a closed brace group goes to TranslateSendKeys. Example:
		/// "ls{ENTER}" sends 'l', then 's', then the Enter key. A lone '}' outside a group is sent
		/// as text. A '{' inside a group becomes part of the name.
		/// </summary>
		private void TranslateSendText(String textToSend)
		{
			if (!(textToSend.Contains("{") || textToSend.Contains("}")))
			{
				RebexTerminal.TerminalRuntimeUI.SendToServer(textToSend);
			}
			else
			{
				string escapeSequence = String.Empty;
				int trans = 0;
				foreach (char c in textToSend)
				{
					switch (trans)
					{
						case 0:
							switch (c)
							{
								case '{':
									trans = 1;
									break;
								default:
									RebexTerminal.TerminalRuntimeUI.SendToServer(c.ToString());
									break;
							}
							break;
						case 1:
							switch (c)
							{
								case '}':
									TranslateSendKeys(escapeSequence);
									escapeSequence = String.Empty;
									trans = 0;
									break;
								default:
									escapeSequence = escapeSequence + c;
									break;
							}
							break;
					}
				}

				// For an unclosed brace, the collected text is sent with its opening '{'.
				if (trans == 1) //false brace
				{
					RebexTerminal.TerminalRuntimeUI.SendToServer("{" + escapeSequence);
				}
			}
		}
		#endregion

		#region TranslateSendKeys
		/// <summary>
		/// Names are matched case-insensitively through ToUpper. Text after the first space is a
		/// repeat count, so "{TAB 3}" sends three tabs. If the count does not parse, it stays 1. A
		/// count of zero or less sends nothing. A leading space, where k is 0, is not taken as a
		/// separator, so the whole group falls to the default case.
		/// </summary>
		private void TranslateSendKeys(string escapeSequence)
		{
			int repeatCount = 1;

			string modifiedSequence = escapeSequence.ToUpper();
			int k = modifiedSequence.IndexOf(" ");

			if (k > 0)
			{
				string nstr = modifiedSequence.Substring(k + 1);
				modifiedSequence = modifiedSequence.Substring(0, k);
				escapeSequence = escapeSequence.Substring(0, k);

				try
				{
					repeatCount = Convert.ToInt32(nstr);
				}
				catch
				{
				}
			}

			// A hex code sends one character with that value, for example "0x41" sends 'A'. If
			// parsing or the conversion to char fails, the name goes on to the ESC check and the
			// switch and, unless it matches there, is sent as typed.
			if (modifiedSequence.StartsWith("0X") || modifiedSequence.StartsWith(@"\X"))
			{
				try
				{
					long a = long.Parse(modifiedSequence.Substring(2), NumberStyles.HexNumber);

					SendRepeatedKeys(((char)a).ToString(), repeatCount);
					return;
				}
				catch
				{
				}
			}
			// This is reached when the text after "\X" is not pure hex, as in "{\x1b[a}". The
			// prefix becomes the ESC character, and the rest is sent upper-cased, giving ESC
			// followed by "[A".
			if (modifiedSequence.StartsWith(@"\X1B"))
			{
				SendRepeatedKeys(modifiedSequence.Replace(@"\X1B", "\x1b"), repeatCount);
				return;
			}

			switch (modifiedSequence)
			{
				// common multiple
				case "BS":
				// These three names are synonyms for the terminal's Backspace function key.
				case "BACKSPACE":
				case "BKSP":
					SendRepeatedKeys(FunctionKey.Backspace, repeatCount);
					break;

				#region Regular Control-Key Codes
				// Each name below sends the ASCII control character of that name. ESC is the
				// exception: it uses the Escape function key.
				case "NUL":
					SendRepeatedKeys("\0", repeatCount);
					break;
				case "SOH":
					SendRepeatedKeys("\x01", repeatCount);
					break;
				case "STX":
					SendRepeatedKeys("\x02", repeatCount);
					break;
				case "ETX":
					SendRepeatedKeys("\x03", repeatCount);
					break;
				case "EOT":
					SendRepeatedKeys("\x04", repeatCount);
					break;
				case "ENQ":
					SendRepeatedKeys("\x05", repeatCount); //Send text
					break;
				case "ACK":
					SendRepeatedKeys("\x06", repeatCount);
					break;
				case "BEL":
					SendRepeatedKeys("\x07", repeatCount);
					break;
				case "HT":
					SendRepeatedKeys("\x09", repeatCount); //Send text
					break;
				case "LF":
					SendRepeatedKeys("\x0A", repeatCount); //Send text
					break;
				case "VT":
					SendRepeatedKeys("\x0B", repeatCount);
					break;
				case "FF":
					SendRepeatedKeys("\x0C", repeatCount);
					break;
				case "CR":
					SendRepeatedKeys("\x0D", repeatCount);
					break;
				case "SO":
					SendRepeatedKeys("\x0E", repeatCount);
					break;
				case "SI":
					SendRepeatedKeys("\x0F", repeatCount);
					break;
				case "DLE":
					SendRepeatedKeys("\x10", repeatCount);
					break;
				case "DC1":
					SendRepeatedKeys("\x11", repeatCount);
					break;
				case "DC2":
					SendRepeatedKeys("\x12", repeatCount);
					break;
				case "DC3":
					SendRepeatedKeys("\x13", repeatCount);
					break;
				case "DC4":
					SendRepeatedKeys("\x14", repeatCount);
					break;
				case "NAK":
					SendRepeatedKeys("\x15", repeatCount);
					break;
				case "SYN":
					SendRepeatedKeys("\x16", repeatCount);
					break;
				case "ETB":
					SendRepeatedKeys("\x17", repeatCount);
					break;
				case "CAN":
					SendRepeatedKeys("\x18", repeatCount);
					break;
				case "EM":
					SendRepeatedKeys("\x19", repeatCount);
					break;
				case "SUB":
					SendRepeatedKeys("\x1A", repeatCount);
					break;
				case "ESC":
					SendRepeatedKeys(FunctionKey.Escape, repeatCount);
					break;
				case "FS":
					SendRepeatedKeys("\x1C", repeatCount);
					break;
				case "GS":
					SendRepeatedKeys("\x1D", repeatCount);
					break;
				case "RS":
					SendRepeatedKeys("\x1E", repeatCount);
					break;
				case "US":
					SendRepeatedKeys("\x1F", repeatCount);
					break;
				#endregion

				case "DELETE":
				case "DEL":
					SendRepeatedKeys(FunctionKey.Delete, repeatCount);
					break;

				case "DOWN":
					SendRepeatedKeys(FunctionKey.DownArrow, repeatCount);
					break;

				case "END":
					SendRepeatedKeys(FunctionKey.End, repeatCount);
					break;

				case "SPACE":
					SendRepeatedKeys(" ", repeatCount);
					break;

				case "ENTER":
					SendRepeatedKeys(FunctionKey.Enter, repeatCount);
					break;

				case "HELP":
					// HELP, NUMLOCK, PRTSC and SCROLLLOCK send the character whose code equals the
					// Windows Forms Keys value, not a terminal function key.
					SendRepeatedKeys(((char)System.Windows.Forms.Keys.Help).ToString(), repeatCount);
					break;

				case "HOME":
					SendRepeatedKeys(FunctionKey.Home, repeatCount);
					break;

				case "INSERT":
					SendRepeatedKeys(FunctionKey.Insert, repeatCount);
					break;

				case "LEFT":
					SendRepeatedKeys(FunctionKey.LeftArrow, repeatCount);
					break;

				case "NUMLOCK":
					SendRepeatedKeys(((char)System.Windows.Forms.Keys.NumLock).ToString(), repeatCount);
					break;

				case "PGDN":
					SendRepeatedKeys(FunctionKey.PageDown, repeatCount);
					break;

				case "PGUP":
					SendRepeatedKeys(FunctionKey.PageUp, repeatCount);
					break;

				case "PRTSC":
					SendRepeatedKeys(((char)System.Windows.Forms.Keys.PrintScreen).ToString(), repeatCount);
					break;

				case "RIGHT":
					SendRepeatedKeys(FunctionKey.RightArrow, repeatCount);
					break;

				case "SCROLLLOCK":
					SendRepeatedKeys(((char)System.Windows.Forms.Keys.Scroll).ToString(), repeatCount);
					break;

				// TAB sends the same character as HT.
				case "TAB":
					SendRepeatedKeys("\x09", repeatCount); //Send text
					break;

				case "UP":
					SendRepeatedKeys(FunctionKey.UpArrow, repeatCount);
					break;

				#region Function keys
				case "F1":
					SendRepeatedKeys(FunctionKey.F1, repeatCount);
					break;
				case "F2":
					SendRepeatedKeys(FunctionKey.F2, repeatCount);
					break;
				case "F3":
					SendRepeatedKeys(FunctionKey.F3, repeatCount);
					break;
				case "F4":
					SendRepeatedKeys(FunctionKey.F4, repeatCount);
					break;
				case "F5":
					SendRepeatedKeys(FunctionKey.F5, repeatCount);
					break;
				case "F6":
					SendRepeatedKeys(FunctionKey.F6, repeatCount);
					break;
				case "F7":
					SendRepeatedKeys(FunctionKey.F7, repeatCount);
					break;
				case "F8":
					SendRepeatedKeys(FunctionKey.F8, repeatCount);
					break;
				case "F9":
					SendRepeatedKeys(FunctionKey.F9, repeatCount);
					break;
				case "F10":
					SendRepeatedKeys(FunctionKey.F10, repeatCount);
					break;
				case "F11":
					SendRepeatedKeys(FunctionKey.F11, repeatCount);
					break;
				case "F12":
					SendRepeatedKeys(FunctionKey.F12, repeatCount);
					break;
				case "F13":
					SendRepeatedKeys(FunctionKey.F13, repeatCount);
					break;
				case "F14":
					SendRepeatedKeys(FunctionKey.F14, repeatCount);
					break;
				case "F15":
					SendRepeatedKeys(FunctionKey.F15, repeatCount);
					break;
				case "F16":
					SendRepeatedKeys(FunctionKey.F16, repeatCount);
					break;
				case "F17":
					SendRepeatedKeys(FunctionKey.F17, repeatCount);
					break;
				case "F18":
					SendRepeatedKeys(FunctionKey.F18, repeatCount);
					break;
				case "F19":
					SendRepeatedKeys(FunctionKey.F19, repeatCount);
					break;
				case "F20":
					SendRepeatedKeys(FunctionKey.F20, repeatCount);
					break;
				case "F21":
					// F21 to F24 use Keys values cast to char, unlike F1 to F20, which use
					// FunctionKey.
					SendRepeatedKeys(((char)System.Windows.Forms.Keys.F21).ToString(), repeatCount);
					break;
				case "F22":
					SendRepeatedKeys(((char)System.Windows.Forms.Keys.F22).ToString(), repeatCount);
					break;
				case "F23":
					SendRepeatedKeys(((char)System.Windows.Forms.Keys.F23).ToString(), repeatCount);
					break;
				case "F24":
					SendRepeatedKeys(((char)System.Windows.Forms.Keys.F24).ToString(), repeatCount);
					break;
				#endregion

				#region Numeric
				// A numpad key sends the character it types.
				case "NUMPAD0":
					SendRepeatedKeys("0", repeatCount);
					break;
				case "NUMPAD1":
					SendRepeatedKeys("1", repeatCount);
					break;
				case "NUMPAD2":
					SendRepeatedKeys("2", repeatCount);
					break;
				case "NUMPAD3":
					SendRepeatedKeys("3", repeatCount);
					break;
				case "NUMPAD4":
					SendRepeatedKeys("4", repeatCount);
					break;
				case "NUMPAD5":
					SendRepeatedKeys("5", repeatCount);
					break;
				case "NUMPAD6":
					SendRepeatedKeys("6", repeatCount);
					break;
				case "NUMPAD7":
					SendRepeatedKeys("7", repeatCount);
					break;
				case "NUMPAD8":
					SendRepeatedKeys("8", repeatCount);
					break;
				case "NUMPAD9":
					SendRepeatedKeys("9", repeatCount);
					break;
				case "NUMPAD*":
					SendRepeatedKeys("*", repeatCount);
					break;
				case "NUMPAD+":
					SendRepeatedKeys("+", repeatCount);
					break;
				case "NUMPADSEP":
					SendRepeatedKeys(",", repeatCount);
					break;
				case "NUMPAD-":
					SendRepeatedKeys("-", repeatCount);
					break;
				case "NUMPAD.":
					SendRepeatedKeys(".", repeatCount);
					break;
				case "NUMPAD/":
					SendRepeatedKeys("/", repeatCount);
					break;
				#endregion

				// An unknown name is sent as typed, with its original case, without the braces and
				// without any count suffix. For example, "{abc 2}" sends "abc" twice.
				default:
					SendRepeatedKeys(escapeSequence, repeatCount);
					break;
			}
		}

		/// <summary>
		/// Makes one SendToServer call per repetition. A repeat count of zero or less sends
		/// nothing.
		/// </summary>
		private void SendRepeatedKeys(string text, int repeat)
		{
			for (int iCnt = 0; iCnt < repeat; iCnt++)
			{
				RebexTerminal.TerminalRuntimeUI.SendToServer(text);
			}
		}

		/// <summary>
		/// The same loop as the string overload, applied to a function key.
		/// </summary>
		private void SendRepeatedKeys(FunctionKey functionKey, int repeat)
		{
			for (int iCnt = 0; iCnt < repeat; iCnt++)
			{
				RebexTerminal.TerminalRuntimeUI.SendToServer(functionKey);
			}
		}

		#endregion
		#endregion
	}
	#endregion
}
