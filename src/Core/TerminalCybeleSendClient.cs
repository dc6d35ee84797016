using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Cybele.TNBridge;
using BelveNex.Plugins.Terminal.Constructs;
using BelveNex.Plugins.Terminal.UI;
using BelveNex.Resources.Plugins;
using BelveNex.Plugins;

namespace BelveNex.Plugins.Terminal.Core
{
	/// <summary>
	/// A sending client for terminal. Constantly calls interface to Cybele to send text and keys, 
	/// testing if designated conditions met.
	/// </summary>
	public class TerminalCybeleSendClient : TerminalClient
	{
		
		/// <summary>
		/// Indicating whether receving terminal condition condition met.
		/// </summary>
		public volatile bool bPromptConditionMet = false;
		private int initRow = 0;
		private int initCol = 0;
		
		public TerminalCybeleSendClient(TerminalConstruct arg, CybeleTerminalDialog dlg)
		{
			CybeleTerminal = dlg;
			//copy information from terminal construct, as it is used frequently
			CybeleTerminal.TerminalInfo.text = arg.text;
			CybeleTerminal.TerminalInfo.promptWaitType = arg.promptWaitType;
			CybeleTerminal.TerminalInfo.Scope = arg.Scope;
			CybeleTerminal.TerminalInfo.Timeout = arg.Timeout;
			CybeleTerminal.TerminalInfo.Measure = arg.Measure;
		}

		
		/// <summary>
		/// Send text to the terminal.
		/// To defferentiate new and old text, we should look at the coordinate 
		/// we are starting at to determine the scope of where to search for text.
		/// </summary>
		public void SendText(IRuntimeContext context)
		{
			try
			{
				//change client info bar
				CybeleTerminal.SetMainWndStatus("Sending Data.." + CybeleTerminal.IPnPort);
				if(CybeleTerminal.TerminalInfo.promptWaitType != PromptWaitTypes.DoNotWaitPrompt)
				{
					if(String.IsNullOrEmpty(CybeleTerminal.TerminalInfo.Prompt))
					{
						throw new ActivityException(TerminalErrors.MissingDefaultPrompt, BelveNex.Resources.Plugins.Terminal.R.ErrorMissingPrompt);
					}
					RegisterEvents();
				}
				switch(CybeleTerminal.TerminalInfo.promptWaitType)
				{
					//no need to register events, 
					//as we are not waiting for anything.
					case PromptWaitTypes.DoNotWaitPrompt:
						try 
						{
							TranslateSendText(CybeleTerminal.TerminalInfo.text);
						}
						catch
						{
							throw new ActivityException(TerminalErrors.TextTerminal, BelveNex.Resources.Plugins.Terminal.R.ErrorTextTerminal);
						}
						break;
					//if the condition is met when initialized, send text and done.
					//Otherwise, wait until receving terminal returns. 
					//only when the condition met event is fired will text get sent.
					case PromptWaitTypes.BeforeText:
						SetInitCoord();
						CheckPreCondition();
						if(WaitProcess(context))
						{
							try 
							{
								TranslateSendText(CybeleTerminal.TerminalInfo.text);
							}
							catch
							{
								throw new ActivityException(TerminalErrors.TextTerminal, BelveNex.Resources.Plugins.Terminal.R.ErrorTextTerminal);
							}
						}
						break;
					//directly send text without checking conditions
					//then execute as in before text case.
					case PromptWaitTypes.AfterText:
						try 
						{
							TranslateSendText(CybeleTerminal.TerminalInfo.text);
						}
						catch
						{
							throw new ActivityException(TerminalErrors.TextTerminal, BelveNex.Resources.Plugins.Terminal.R.ErrorTextTerminal);
						}
						SetInitCoord();
						CheckPreCondition();
						WaitProcess(context);
						break;
					//same step as in before text,
					//when condition met, send then wait again.
					case PromptWaitTypes.BeforeandAfterText:
						SetInitCoord();
						CheckPreCondition();
						if(WaitProcess(context))
						{
							try 
							{
								TranslateSendText(CybeleTerminal.TerminalInfo.text);
							}
							catch
							{
								throw new ActivityException(TerminalErrors.TextTerminal, BelveNex.Resources.Plugins.Terminal.R.ErrorTextTerminal);
							}
						}
						SetInitCoord();
						//the first prompt is still on the screen and in the history,
						//so the second wait looks only at the text after the send.
						ReleaseEvents();
						CybeleTerminal.TerminalInfo.Scope = Scopes.NewTextScreen;
						bPromptConditionMet = false;
						RegisterEvents();
						CheckPreCondition();
						WaitProcess(context);
						break;
				}
				//client info bar back to normal.
				CybeleTerminal.SetMainWndStatus(CybeleTerminal.IPnPort);
			}
			catch
			{
				throw;
			}
			finally
			{
				//release register events. unregister events,
				//after a failed send or wait as well.
				if(CybeleTerminal.TerminalInfo.promptWaitType != PromptWaitTypes.DoNotWaitPrompt)
					ReleaseEvents();
			}
		}
	
		/// <summary>
		/// Examinining according to what scope we should not check, 
		/// call corresponding function. Unknown scope will not cause
		/// an exception.
		/// </summary>
		private void CheckPreCondition()
		{
			try
			{
				switch(CybeleTerminal.TerminalInfo.Scope)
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
			//throw exception indicating text terminal failed
			catch
			{
				throw new ActivityException(TerminalErrors.TextTerminal, BelveNex.Resources.Plugins.Terminal.R.ErrorTextTerminal);
			}
		}
		
		private void _CheckEntireScreen(object sender, EventArgs e)
		{
			try {CheckEntireScreen();}
			//throw exception indicating text terminal failed
			catch
			{
				throw new ActivityException(TerminalErrors.TextTerminal, BelveNex.Resources.Plugins.Terminal.R.ErrorTextTerminal);
			}
		}

		private void _CheckHistory(object sender, EventArgs e)
		{
			try {CheckHistory();}
			//throw exception indicating text terminal failed
			catch
			{
				throw new ActivityException(TerminalErrors.TextTerminal, BelveNex.Resources.Plugins.Terminal.R.ErrorTextTerminal);
			}
		}
		
		private void _CheckInlineCondition(object sender, EventArgs e)
		{
			try {CheckInlineCondition();}
			catch
			{
				throw new ActivityException(TerminalErrors.TextTerminal, BelveNex.Resources.Plugins.Terminal.R.ErrorTextTerminal);
			}
		}

		/// <summary>
		/// Wait until designated condition is met. To prevent time not being
		/// measured correctly due to program is in the wait function, the program
		/// manually calculates time by calling thread.sleep for 50ms and increment 
		/// a counter that counts the total amount of elapsed time.
		/// </summary>
		public bool WaitProcess(IRuntimeContext context)
		{
			try
			{
				int waitingspan = 0;
				//if condition met, or task abort, or elapsed time is longer than 
				//timeout defined by user, exit the loop. The thread will sleep 
				//every 50ms, allowing other processes to run.
				int timeout = ConvertMeasure(CybeleTerminal.TerminalInfo.Timeout, CybeleTerminal.TerminalInfo.Measure);
				while(waitingspan < timeout)
				{
					if(bPromptConditionMet||context.IsTaskAborting)
					{
						waitingspan = timeout;
					}
					Thread.Sleep(50); waitingspan += 50;
					context.PumpMessages();
					DlgNullCheck(context);
				}
			}
			catch
			{
				throw;
			}
			//if public bool is false, means condition not met.
			//throw exception missing default prompt
			if(!bPromptConditionMet)
			{
				throw new ActivityException(TerminalErrors.MissingDefaultPrompt, BelveNex.Resources.Plugins.Terminal.R.ErrorDefaultPrompt);
			}
			//otherwise, set public bool back to false so that
			//next time this term will be checked accurately.
			bPromptConditionMet = false;
			//refresh host frame
			CybeleTerminal.Emulator.Display.Refresh();
			return(true);
		}

		private void SetInitCoord()
		{
			initRow = CybeleTerminal.CurRow;
			initCol = CybeleTerminal.CurCol;
		}
		
		#region Register events
		/// <summary>
		/// register events and methods to be called when the screen change
		/// event is fired.
		/// </summary>
		private void RegisterEvents()
		{
			try
			{
				//if the current emulation is tn3270
				if(CybeleTerminal.TerminalInfo.emulation == Emulations.TN3270)
				{
					switch(CybeleTerminal.TerminalInfo.Scope)
					{
						case Scopes.EntireScreen:
							CybeleTerminal.Emulator.tn3270.OnScreenChange += new EventHandler(_CheckEntireScreen);
							break;
						case Scopes.NewTextScreen:
							CybeleTerminal.Emulator.tn3270.OnScreenChange += new EventHandler(_CheckInlineCondition);
							break;
						case Scopes.History:
							CybeleTerminal.Emulator.tn3270.OnScreenChange += new EventHandler(_CheckHistory);
							break;
					}
				}
				//if the current emulation is tn5250
				else if(CybeleTerminal.TerminalInfo.emulation == Emulations.TN5250)
				{
					switch(CybeleTerminal.TerminalInfo.Scope)
					{
						case Scopes.EntireScreen:
							CybeleTerminal.Emulator.tn5250.OnScreenChange += new EventHandler(_CheckEntireScreen);
							break;
						case Scopes.NewTextScreen:
							CybeleTerminal.Emulator.tn5250.OnScreenChange += new EventHandler(_CheckInlineCondition);
							break;
						case Scopes.History:
							CybeleTerminal.Emulator.tn5250.OnScreenChange += new EventHandler(_CheckHistory);
							break;
					}	
				}
			}
			catch
			{
				//same as CheckPreCondition();
				throw new ActivityException(TerminalErrors.TextTerminal, BelveNex.Resources.Plugins.Terminal.R.ErrorTextTerminal);
			}
		}
		
		/// <summary>
		/// unregister terminal events.
		/// </summary>
		private void ReleaseEvents()
		{
			try
			{
				//if ccurrent emulation mode is tn3270
				if(CybeleTerminal.TerminalInfo.emulation == Emulations.TN3270)
				{
					switch(CybeleTerminal.TerminalInfo.Scope)
					{
						case Scopes.EntireScreen:
							CybeleTerminal.Emulator.tn3270.OnScreenChange -= new EventHandler(_CheckEntireScreen);
							break;
						case Scopes.NewTextScreen:
							CybeleTerminal.Emulator.tn3270.OnScreenChange -= new EventHandler(_CheckInlineCondition);
							break;
						case Scopes.History:
							CybeleTerminal.Emulator.tn3270.OnScreenChange -= new EventHandler(_CheckHistory);
							break;
					}
				}
				//if current mode is tn5250
				else if(CybeleTerminal.TerminalInfo.emulation == Emulations.TN5250)
				{
					switch(CybeleTerminal.TerminalInfo.Scope)
					{
						case Scopes.EntireScreen:
							CybeleTerminal.Emulator.tn5250.OnScreenChange -= new EventHandler(_CheckEntireScreen);
							break;
						case Scopes.NewTextScreen:
							CybeleTerminal.Emulator.tn5250.OnScreenChange -= new EventHandler(_CheckInlineCondition);
							break;
						case Scopes.History:
							CybeleTerminal.Emulator.tn5250.OnScreenChange -= new EventHandler(_CheckHistory);
							break;
					}	
				}
			}
			catch
			{
				//same as CheckPreCondition();
				throw new ActivityException(TerminalErrors.TextTerminal, BelveNex.Resources.Plugins.Terminal.R.ErrorTextTerminal);
			}
		}
		#endregion
		
		#region Check conditions
		/// <summary>
		/// Check conditions when conditions scope is for entire screen.
		/// </summary>
		private void CheckEntireScreen()
		{
			try
			{
				//check if prompt is regular expression
				//if so, use .net regex.ismatch to determine whether
				//prompt is in the term.
				if(CybeleTerminal.TerminalInfo.bchbPromptisre)
				{
					if(Regex.IsMatch(CybeleTerminal.Iobj.Text.Trim(), CybeleTerminal.TerminalInfo.Prompt))
					{
						bPromptConditionMet = true;
					}
				}
				//if prompt is not regular expression
				//use string.contains to determine whether 
				//prompt is in the term.
				else
				{
					if(CybeleTerminal.Iobj.Text.Trim().Contains(CybeleTerminal.TerminalInfo.Prompt))
					{
						bPromptConditionMet = true;
					}
				}
			}
			//throw exception indicating text terminal failed.
			catch
			{
				throw new ActivityException(TerminalErrors.TextTerminal, BelveNex.Resources.Plugins.Terminal.R.ErrorTextTerminal);
			}
		}
		
		/// <summary>
		/// check for condition if scope is set for entire history
		/// </summary>
		private void CheckHistory()
		{
			try
			{
				StringBuilder bd = new StringBuilder();
				for(int i = 0; i < CybeleTerminal.Iobj.HistoryCount; i++)
				{
					Fields curHisFld = CybeleTerminal.Iobj.History(i);
					for(int j = 0; j < curHisFld.Count; j++)
					{
						Field f= curHisFld[j];
						bd.Append(f.Data+"\r\n");
					}
				}
				string basStr = bd.ToString();
				//check if prompt is regular expression
				//if so, use .net regex.ismatch to determine whether
				//prompt is in the term.
				if(CybeleTerminal.TerminalInfo.bchbPromptisre)
				{
					if(Regex.IsMatch(basStr.Trim(), CybeleTerminal.TerminalInfo.Prompt))
					{
						bPromptConditionMet = true;
					}
				}
				//if prompt is not regular expression
				//use string.contains to determine whether 
				//prompt is in the term.
				else
				{
					if(basStr.Contains(CybeleTerminal.TerminalInfo.Prompt))
					{
						bPromptConditionMet = true;
					}
				}
			}
			catch
			{
				//throw exception indicating text terminal failed
				throw new ActivityException(TerminalErrors.TextTerminal, BelveNex.Resources.Plugins.Terminal.R.ErrorTextTerminal);
			}
		}
		
		/// <summary>
		/// check condition if scope is for new text
		/// </summary>
		private void CheckInlineCondition()
		{
			try
			{
				string commandStr = CybeleTerminal.Iobj.GetText(initRow * CybeleTerminal.Iobj.Cols + initCol);
				#region two ways of determining if prompt appears
				//if prompt is regular expression
				//use .net regex.ismatch function to determine
				if(CybeleTerminal.TerminalInfo.bchbPromptisre)
				{
					if(Regex.IsMatch(commandStr.Trim(), CybeleTerminal.TerminalInfo.Prompt))
					{
						bPromptConditionMet = true;
					}
				}
				//if prompt is weak match
				//use string.contains to determine
				else
				{
					if(commandStr.Contains(CybeleTerminal.TerminalInfo.Prompt))
					{
						bPromptConditionMet = true;
					}
				}
				#endregion
			}
			catch
			{
				//throw exception indicating text terminal failed
				throw new ActivityException(TerminalErrors.TextTerminal, BelveNex.Resources.Plugins.Terminal.R.ErrorTextTerminal);
			}
		}
		
		/// <summary>
		/// check if main frame is still in operation.
		/// </summary>
		public void DlgNullCheck(IRuntimeContext context)
		{
			if(CybeleTerminal == null)
			{
				throw new ActivityException(TerminalErrors.SessionNotFound, BelveNex.Resources.Plugins.Terminal.R.ErrorSessionNotFound);
			}
		}
		#endregion
		
		#region Determine function call
		/// <summary>
		/// check if input string contains {}. pure text
		/// do not go through two levels of loops
		/// </summary>
		private void TranslateSendText(string textToSend)
		{
			if(!textToSend.Contains("{") && !textToSend.Contains("}"))
			{
				Type(textToSend);
				return;
			}
			StringBuilder pureTxt = new StringBuilder();
			StringBuilder tagTxt = new StringBuilder();
			//0 pure
			//1 tag
			int currType = 0;
			int i;
			char curChr;
			//i = current index of char
			//a = one char from string send text (curChr)
			for(i = 0; i < textToSend.Length; i++)
			{
				curChr = textToSend[i];
				//two cases
				switch(currType)
				{
						//when in current type is pure text,
						//append char into pureTxt stringbulilder until it encounters 
						//a '{' to open a tag.
					case 0:
						switch (curChr) {
							case '{' : 
								//if a '{' is encountered, gather all the pure text collected
								//send to term and reset pureTxt sb. open a tag
								Type(pureTxt.ToString());
								pureTxt.Clear(); currType = 1;
								break;
							//append char otherwise
							default :pureTxt.Append(curChr);
								break;
						}
						break;
						//if it is in a tag, when getting a
						//'}' to close tag extract the sb to
						//go through hashtable for corresponding
						//hex value. reset the tag sb, close tag
						//continue in pure mode.
					case 1:
						switch (curChr) {
							case '}' : 
								TranslateSendKeys(tagTxt.ToString());
								tagTxt.Clear(); currType = 0;
								break;
							default :tagTxt.Append(curChr);
								break;
						}
						break;
				}
			}
			//when process finished, determine the final
			//string again for remaining text to send.
			if(currType == 1)
			{
				Type("{" + tagTxt.ToString());
			}
			else
			{
				Type (pureTxt.ToString());
			}
		}
		
		/// <summary>
		/// check if sequence contains "repeat sequence". if so find the repeat
		/// of the sequence.
		/// </summary>
		private void TranslateSendKeys(string escapeSequence)
		{
			int numOfrepeat = 1;
			string uppescapeSequence = escapeSequence.ToUpper();
			int indexOfSpace = uppescapeSequence.IndexOf(" ");
			//contains a space && the space is not first char.
			if(indexOfSpace > 0)
			{
				//indexOfSpace + 1 should be a number indicating
				//the amount of repeat. parse it out.
				string numOfRepeatStr = uppescapeSequence.Substring(indexOfSpace+1);
				//include only the escapeSequence
				uppescapeSequence = uppescapeSequence.Substring(0, indexOfSpace);
				escapeSequence = escapeSequence.Substring(0, indexOfSpace);
				try
				{
					numOfrepeat = Convert.ToInt32(numOfRepeatStr);
				}
				//oh oh. contains no repeat number, or contains 
				//illegal inputs. just send the raw text for user to see
				//and fix
				catch{};
			}

			#region Escape sequence translation
			//check if the escape sequence is escaped hex number.
			if(uppescapeSequence.StartsWith("0X") || uppescapeSequence.StartsWith("\\X"))
			{
				//Restriction do to VBScrip et cetera  - if we have a key press
				//for which we don't already have a variable AND it would ordinarily
				//be sent as a string of chars instead of a character, it
				//must be handled specially.
				try
				{
					//When format is \X, it is escaped form of the original text format
					//0x is normal text format. 
					long curChr = 
						long.Parse(uppescapeSequence.Substring(2), System.Globalization.NumberStyles.HexNumber);
					SendRepeatedKeys(((char)curChr).ToString(), numOfrepeat);
					return;
				}
                catch
                {
                }
			}
			//a hex number that does not parse, such as \X1B followed by more characters,
			//goes on to the escape check below.
			if(uppescapeSequence.StartsWith("\\X1B")) //ESCape
			{
				SendRepeatedKeys(uppescapeSequence.Replace("\\X1B", "\x1b"), numOfrepeat);
				return;
			}

			//check other keys and convert to hex values string to send.
			if(uppescapeSequence == "BS" || uppescapeSequence == "BACKSPACE" || uppescapeSequence == "BKSP")
				SendRepeatedKeys(AidKey.BackSpace, numOfrepeat);
			else if(uppescapeSequence == "NUL")
				SendRepeatedKeys("\x0", numOfrepeat);
			else if(uppescapeSequence == "SOH")
				SendRepeatedKeys("\x1", numOfrepeat);
			else if(uppescapeSequence == "STX")
				SendRepeatedKeys("\x2", numOfrepeat);
			else if(uppescapeSequence == "ETX")
				SendRepeatedKeys("\x3", numOfrepeat);
			else if(uppescapeSequence == "EOT")
				SendRepeatedKeys("\x4", numOfrepeat);
			else if(uppescapeSequence == "ENQ")
				SendRepeatedKeys("\x5", numOfrepeat);
			else if(uppescapeSequence == "ACK")
				SendRepeatedKeys("\x6", numOfrepeat);
			else if(uppescapeSequence == "BEL")
				SendRepeatedKeys("\x7", numOfrepeat);
			else if(uppescapeSequence == "BS")
				SendRepeatedKeys("\x8", numOfrepeat);
			else if(uppescapeSequence == "HT")
				SendRepeatedKeys("\x9", numOfrepeat);
			else if(uppescapeSequence == "LF")
				SendRepeatedKeys("\xA", numOfrepeat);
			else if(uppescapeSequence == "VT")
				SendRepeatedKeys("\xB", numOfrepeat);
			else if(uppescapeSequence == "FF")
				SendRepeatedKeys("\xC", numOfrepeat);
			else if(uppescapeSequence == "CR")
				SendRepeatedKeys("\xD", numOfrepeat);
			else if(uppescapeSequence == "SO")
				SendRepeatedKeys("\xE", numOfrepeat);
			else if(uppescapeSequence == "SI")
				SendRepeatedKeys("\xF", numOfrepeat);
			else if(uppescapeSequence == "DLE")
				SendRepeatedKeys("\x10", numOfrepeat);
			else if(uppescapeSequence == "DC1")
				SendRepeatedKeys("\x11", numOfrepeat);
			else if(uppescapeSequence == "DC2")
				SendRepeatedKeys("\x12", numOfrepeat);
			else if(uppescapeSequence == "DC3")
				SendRepeatedKeys("\x13", numOfrepeat);
			else if(uppescapeSequence == "DC4")
				SendRepeatedKeys("\x14", numOfrepeat);
			else if(uppescapeSequence == "NAK")
				SendRepeatedKeys("\x15", numOfrepeat);
			else if(uppescapeSequence == "SYN")
				SendRepeatedKeys("\x16", numOfrepeat);
			else if(uppescapeSequence == "ETB")
				SendRepeatedKeys("\x17", numOfrepeat);
			else if(uppescapeSequence == "CAN")
				SendRepeatedKeys("\x18", numOfrepeat);
			else if(uppescapeSequence == "EM")
				SendRepeatedKeys("\x19", numOfrepeat);
			else if(uppescapeSequence == "SUB")
				SendRepeatedKeys("\x1A", numOfrepeat);
			else if(uppescapeSequence == "ESC")
				SendRepeatedKeys(AidKey.Clear, numOfrepeat);
			else if(uppescapeSequence == "FS")
				SendRepeatedKeys("\x1C", numOfrepeat);
			else if(uppescapeSequence == "GS")
				SendRepeatedKeys("\x1D", numOfrepeat);
			else if(uppescapeSequence == "RS")
				SendRepeatedKeys("\x1E", numOfrepeat);
			else if(uppescapeSequence == "US")
				SendRepeatedKeys("\x1f", numOfrepeat);
			else if(uppescapeSequence == "DELETE" || uppescapeSequence == "DEL")
				SendRepeatedKeys("{Delete}", numOfrepeat);
			else if(uppescapeSequence == "DOWN")
				SendRepeatedKeys("{Down}", numOfrepeat);
			else if(uppescapeSequence == "END")
				SendRepeatedKeys("{End}", numOfrepeat);
			else if(uppescapeSequence == "SPACE")
				SendRepeatedKeys(" ", numOfrepeat);
			else if(uppescapeSequence == "ENTER")
				SendRepeatedKeys(AidKey.Enter, numOfrepeat);
			else if(uppescapeSequence == "HELP")
				SendRepeatedKeys(AidKey.Help, numOfrepeat);
			else if(uppescapeSequence == "HOME")
				SendRepeatedKeys("{Home}", numOfrepeat);
			else if(uppescapeSequence == "INSERT")
				SendRepeatedKeys("{Insert}", numOfrepeat);
			else if(uppescapeSequence == "LEFT")
				SendRepeatedKeys("{Left}", numOfrepeat);
			else if(uppescapeSequence == "NUMLOCK")
				SendRepeatedKeys("\x90", numOfrepeat);
			else if(uppescapeSequence == "PGDN")
				SendRepeatedKeys(AidKey.PgDn, numOfrepeat);
			else if(uppescapeSequence == "PGUP")
				SendRepeatedKeys(AidKey.PgUp, numOfrepeat);
			else if(uppescapeSequence == "PGLEFT")
				SendRepeatedKeys(AidKey.PgLeft, numOfrepeat);
			else if(uppescapeSequence == "PGRIGHT")
				SendRepeatedKeys(AidKey.PgRight, numOfrepeat);
			else if(uppescapeSequence == "PRTSC")
				SendRepeatedKeys(AidKey.Print, numOfrepeat);
			else if(uppescapeSequence == "RIGHT")
				SendRepeatedKeys("{Right}", numOfrepeat);
			else if(uppescapeSequence == "SCROLLLOCK")
				SendRepeatedKeys("\x91", numOfrepeat);
			else if(uppescapeSequence == "TAB")
				SendRepeatedKeys("{NextField}", numOfrepeat);
			else if(uppescapeSequence == "UP")
				SendRepeatedKeys("{Up}", numOfrepeat);
			else if(uppescapeSequence == "F1")
				SendRepeatedKeys(AidKey.PF1, numOfrepeat);
			else if(uppescapeSequence == "F2")
				SendRepeatedKeys(AidKey.PF2, numOfrepeat);
			else if(uppescapeSequence == "F3")
				SendRepeatedKeys(AidKey.PF3, numOfrepeat);
			else if(uppescapeSequence == "F4")
				SendRepeatedKeys(AidKey.PF4, numOfrepeat);
			else if(uppescapeSequence == "F5")
				SendRepeatedKeys(AidKey.PF5, numOfrepeat);
			else if(uppescapeSequence == "F6")
				SendRepeatedKeys(AidKey.PF6, numOfrepeat);
			else if(uppescapeSequence == "F7")
				SendRepeatedKeys(AidKey.PF7, numOfrepeat);
			else if(uppescapeSequence == "F8")
				SendRepeatedKeys(AidKey.PF8, numOfrepeat);
			else if(uppescapeSequence == "F9")
				SendRepeatedKeys(AidKey.PF9, numOfrepeat);
			else if(uppescapeSequence == "F10")
				SendRepeatedKeys(AidKey.PF10, numOfrepeat);
			else if(uppescapeSequence == "F11")
				SendRepeatedKeys(AidKey.PF11, numOfrepeat);
			else if(uppescapeSequence == "F12")
				SendRepeatedKeys(AidKey.PF12, numOfrepeat);
			else if(uppescapeSequence == "F13")
				SendRepeatedKeys(AidKey.PF13, numOfrepeat);
			else if(uppescapeSequence == "F14")
				SendRepeatedKeys(AidKey.PF14, numOfrepeat);
			else if(uppescapeSequence == "F15")
				SendRepeatedKeys(AidKey.PF15, numOfrepeat);
			else if(uppescapeSequence == "F16")
				SendRepeatedKeys(AidKey.PF16, numOfrepeat);
			else if(uppescapeSequence == "F17")
				SendRepeatedKeys(AidKey.PF17, numOfrepeat);
			else if(uppescapeSequence == "F18")
				SendRepeatedKeys(AidKey.PF18, numOfrepeat);
			else if(uppescapeSequence == "F19")
				SendRepeatedKeys(AidKey.PF19, numOfrepeat);
			else if(uppescapeSequence == "F20")
				SendRepeatedKeys(AidKey.PF20, numOfrepeat);
			else if(uppescapeSequence == "F21")
				SendRepeatedKeys(AidKey.PF21, numOfrepeat);
			else if(uppescapeSequence == "F22")
				SendRepeatedKeys(AidKey.PF22, numOfrepeat);
			else if(uppescapeSequence == "F23")
				SendRepeatedKeys(AidKey.PF23, numOfrepeat);
			else if(uppescapeSequence == "F24")
				SendRepeatedKeys(AidKey.PF24, numOfrepeat);
			else if(uppescapeSequence == "NUMPAD0")
				SendRepeatedKeys("0", numOfrepeat);
			else if(uppescapeSequence == "NUMPAD1")
				SendRepeatedKeys("1", numOfrepeat);
			else if(uppescapeSequence == "NUMPAD2")
				SendRepeatedKeys("2", numOfrepeat);
			else if(uppescapeSequence == "NUMPAD3")
				SendRepeatedKeys("3", numOfrepeat);
			else if(uppescapeSequence == "NUMPAD4")
				SendRepeatedKeys("4", numOfrepeat);
			else if(uppescapeSequence == "NUMPAD5")
				SendRepeatedKeys("5", numOfrepeat);
			else if(uppescapeSequence == "NUMPAD6")
				SendRepeatedKeys("6", numOfrepeat);
			else if(uppescapeSequence == "NUMPAD7")
				SendRepeatedKeys("7", numOfrepeat);
			else if(uppescapeSequence == "NUMPAD8")
				SendRepeatedKeys("8", numOfrepeat);
			else if(uppescapeSequence == "NUMPAD9")
				SendRepeatedKeys("9", numOfrepeat);
			else if(uppescapeSequence == "NUMPAD*")
				SendRepeatedKeys("*", numOfrepeat);
			else if(uppescapeSequence == "NUMPAD+")
				SendRepeatedKeys("+", numOfrepeat);
			else if(uppescapeSequence == "NUMPADSEP")
				SendRepeatedKeys(",", numOfrepeat);
			else if(uppescapeSequence == "NUMPAD-")
				SendRepeatedKeys("-", numOfrepeat);
			else if(uppescapeSequence == "NUMPAD.")
				SendRepeatedKeys(".", numOfrepeat);
			else if(uppescapeSequence == "NUMPAD/")
				SendRepeatedKeys("/", numOfrepeat);
			//TN_KEYs
			else if(uppescapeSequence == "TN_KEY_ATTN")
				SendRepeatedKeys(AidKey.ATTN, numOfrepeat);
			else if(uppescapeSequence == "TN_KEY_BACKSPACE")
				SendRepeatedKeys(AidKey.BackSpace, numOfrepeat);
			else if(uppescapeSequence == "TN_KEY_BACKTAB")
				SendRepeatedKeys("\u0184", numOfrepeat);
            else if (uppescapeSequence == "TN_KEY_CLEAR")
                SendRepeatedKeys(AidKey.Clear, numOfrepeat);
            else if (uppescapeSequence == "TN_KEY_CURSORSEL")
                SendRepeatedKeys("\u0188", numOfrepeat);
            else if (uppescapeSequence == "TN_KEY_DUP")
                SendRepeatedKeys("\u018C", numOfrepeat);
            else if (uppescapeSequence == "TN_KEY_ENTER")
                SendRepeatedKeys(AidKey.Enter, numOfrepeat);
            else if (uppescapeSequence == "TN_KEY_ERASEEOF")
                SendRepeatedKeys("{EraseEof}", numOfrepeat);
            else if (uppescapeSequence == "TN_KEY_ERASEINPUT")
                SendRepeatedKeys("\u018F", numOfrepeat);
            else if (uppescapeSequence == "TN_KEY_MARK")
                SendRepeatedKeys("\u0194", numOfrepeat);
            else if (uppescapeSequence == "TN_KEY_NEWLINE")
                SendRepeatedKeys("\u0195", numOfrepeat);
            else if (uppescapeSequence == "TN_KEY_PA1")
                SendRepeatedKeys(AidKey.PA1, numOfrepeat);
            else if (uppescapeSequence == "TN_KEY_PA2")
                SendRepeatedKeys(AidKey.PA2, numOfrepeat);
            else if (uppescapeSequence == "TN_KEY_PA3")
                SendRepeatedKeys(AidKey.PA3, numOfrepeat);
            else if (uppescapeSequence == "TN_KEY_RESET")
                SendRepeatedKeys(AidKey.Reset, numOfrepeat);
            else if (uppescapeSequence == "TN_KEY_SYSREQ")
                SendRepeatedKeys(AidKey.SysReq, numOfrepeat);
            else if (uppescapeSequence == "TN_KEY_TABFORWARD")
                SendRepeatedKeys("\u019D", numOfrepeat);
            else if (uppescapeSequence == "TN_KEY_NOOP")
                SendRepeatedKeys(AidKey.Noop, numOfrepeat);
            else if (uppescapeSequence == "TN_KEY_SCREENBEGIN")
                SendRepeatedKeys("{ScreenBegin}", numOfrepeat);
            else if (uppescapeSequence == "TN_KEY_SCREENEND")
                SendRepeatedKeys("{ScreenEnd}", numOfrepeat);
            else if (uppescapeSequence == "TN_KEY_NEXTLINE")
                SendRepeatedKeys("{NextLine}", numOfrepeat);
            else if (uppescapeSequence == "TN_KEY_PRIORFIELD")
                SendRepeatedKeys("{PriorField}", numOfrepeat);
            else if (uppescapeSequence == "TN_KEY_ERASEFIELD")
                SendRepeatedKeys("{EraseField}", numOfrepeat);
            else if (uppescapeSequence == "TN_KEY_FIELDMINUS")
                SendRepeatedKeys("{FieldMinus}", numOfrepeat);
            else if (uppescapeSequence == "TN_KEY_FIELDPLUS")
                SendRepeatedKeys("{FieldPlus}", numOfrepeat);
            else if (uppescapeSequence == "TN_KEY_RESTORE")
                SendRepeatedKeys("{Restore}", numOfrepeat);
			//if it does not contain any of the keys,
			//it must be either error or legit text that
			//user attempts to send.
			else SendRepeatedKeys(escapeSequence, numOfrepeat);
			#endregion
		}

		//handlers for repeated key strokes
		private void SendRepeatedKeys(string text, int repeat)
		{		// Stroke a repeated char
			for (int i = 0;  i < repeat;  i++)
				Type(text);
		}

		private void SendRepeatedKeys(AidKey aidKey, int repeat)
		{		// Stroke a repeated char
			for (int i = 0;  i < repeat;  i++)
				SendAid(aidKey);
		}
		#endregion
		#region Interfaces to functional objects
		/// <summary>
		/// interface to host type method
		/// </summary>
		private void Type(string textToSend)
		{
			CybeleTerminal.Emulator.Display.Type(textToSend);
			CybeleTerminal.Emulator.Display.PutFields();
		}
		
		/// <summary>
		/// interface to terminal SendAid keys.
		/// </summary>
		private void SendAid(AidKey aidKey)
		{
			CybeleTerminal.Iobj.SendAid(aidKey);
		}
		#endregion
	}
}
