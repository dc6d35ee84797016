/*
 * Blocks the caller until a terminal emulator session reaches a configured screen or cursor
 * condition, or until a timeout runs out. The constructor copies the wait settings from a
 * TerminalConstruct into the dialog's TerminalInfo. Wait then subscribes a matching handler,
 * either to the TN3270/TN5250 screen-change event or to the display's cursor-position event, and
 * in most cases also tests the current screen at once. After that, WaitProcess polls every 50 ms.
 * The handlers and the immediate checks share the volatile flag bPromptConditionMet, and matched
 * screen text is kept in text. Handlers are removed in finally by a switch that mirrors the one
 * that added them.
 */
using BelveNex.Plugins.Terminal.Constructs;
using BelveNex.Plugins.Terminal.UI;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using BelveNex.Resources.Plugins.Terminal;

namespace BelveNex.Plugins.Terminal.Core
{
    /// <summary>
    /// CybeleTerminal is not declared here, so it comes from TerminalClient; the constructor sets
    /// it, and every other member reads it.
    /// </summary>
    public class TerminalCybeleWaitClient : TerminalClient
    {
        /// <summary>
        /// Only passed on as the event argument in dlg_ClearScreen; Wait_BlankScreen does not read
        /// its argument.
        /// </summary>
        private EventArgs e;
        private string tmpText;
        private bool bCaseSensitive;
        /// <summary>
        /// Set to true by the immediate checks and by event handlers raised from the emulator, and
        /// read by the WaitProcess polling loop; volatile makes each poll read the field again
        /// rather than reuse a cached value. WaitProcess resets it to false after a successful
        /// wait.
        /// </summary>
        public volatile bool bPromptConditionMet = false;
        /// <summary>
        /// Start row and column of the region read by scoped text waits, filled by SetCoordinate.
        /// Wait_DefaultPrompt also reads them with whatever values they already hold: 0 unless an
        /// earlier wait on this instance set them.
        /// </summary>
        private int initrow = 0;
        private int initcol = 0;
        public BaseConstruct cs = new BaseConstruct();

        /// <summary>
        /// Copies every wait setting from arg into TerminalInfo, so all later checks read the
        /// settings from the dialog rather than from arg.
        /// </summary>
        public TerminalCybeleWaitClient(TerminalConstruct arg, CybeleTerminalDialog dlg)
        {
            CybeleTerminal = dlg;

            CybeleTerminal.TerminalInfo.WaitFor = arg.WaitFor;
            CybeleTerminal.TerminalInfo.text = arg.text;
            CybeleTerminal.TerminalInfo.bCaseSensitive = arg.bCaseSensitive;
            // The case flag is also kept in the private field, because the text checks pass
            // bCaseSensitive instead of TerminalInfo.bCaseSensitive.
            CaseSensitive = arg.bCaseSensitive;
            CybeleTerminal.TerminalInfo.bWait_RegEx = arg.bWait_RegEx;
            CybeleTerminal.TerminalInfo.WaitScope = arg.WaitScope;

            CybeleTerminal.TerminalInfo.cursorRow = arg.cursorRow;
            CybeleTerminal.TerminalInfo.cursorCol = arg.cursorCol;

            CybeleTerminal.TerminalInfo.Timeout = arg.Timeout;
            CybeleTerminal.TerminalInfo.Measure = arg.Measure;
        }

        /// <summary>
        /// text string 儲存變數
        /// </summary>
        private string text
        {
            get
            {
                return tmpText;
            }
            set
            {
                tmpText = value;
            }
        }

        /// <summary>
        /// Only the constructor sets this value.
        /// </summary>
        private bool CaseSensitive
        {
            get
            {
                return bCaseSensitive;
            }
            set
            {
                bCaseSensitive = value;
            }
        }



        #region wait

        /// <summary>
        /// wait event 方法
        /// </summary>
        /// <param name="context"></param>
        public void Wait(IRuntimeContext context)
        {

            //check session for null..
            if (CybeleTerminal == null)
            {
                throw new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound);
            }

            // Redraws the emulator display before waiting; the same refresh runs again after a
            // successful wait.
            CybeleTerminal.Emulator.Display.Refresh();

            //在session內容顯示IP-nPort等待中
            CybeleTerminal.SetMainWndStatus("Waiting.." + CybeleTerminal.IPnPort);

            // The handlers are released in finally, so a wait that times out or throws leaves
            // none attached to the emulator.
            try
            {
                // Each case subscribes its handler before the immediate check, so a screen change
                // that arrives after the check still raises the handler and is not missed.
                switch (CybeleTerminal.TerminalInfo.WaitFor)
                {
                    case WaitFors.TextAppear:
                        // SetCoordinate must run before the handler is attached, because
                        // Wait_TextAppear reads initrow and initcol.
                        SetCoordinate();
                        RegisterEvent(Wait_TextAppear);
                        // The immediate check reads the whole screen, so it runs only for the
                        // Anywhere scope; a scoped wait is first tested on the next screen change.
                        if (CybeleTerminal.TerminalInfo.WaitScope == WaitScopes.Anywhere)
                        {
                            CheckTextAppear();
                        }
                        break;
                    case WaitFors.TextDisappear:
                        RegisterEvent(Wait_TextDisappear);
                        CheckTextDisappear();
                        break;
                    case WaitFors.CursorMovedto:
                        // Cursor waits hook Display.OnCursorPos instead of the screen-change
                        // event, because they depend on position rather than content.
                        RegisterEmulatorEvent(Wait_CursorMovedto);
                        CheckCursorMovedTo();
                        break;
                    case WaitFors.CursorMovedOutof:
                        RegisterEmulatorEvent(Wait_CursorMovedOutof);
                        CheckCursorMovedOutof();
                        break;
                    case WaitFors.BlankScreen:
                        RegisterEmulatorEvent(Wait_BlankScreen);
                        // The immediate check uses IsScreenEmpty, while Wait_BlankScreen also
                        // accepts a screen whose text equals Prompt.
                        if (CybeleTerminal.Iobj.IsScreenEmpty())
                        {
                            bPromptConditionMet = true;
                        }
                        break;
                    case WaitFors.ScreenContainText:
                        SetCoordinate();
                        RegisterEvent(Wait_ScreenContainText);
                        if (CybeleTerminal.TerminalInfo.WaitScope == WaitScopes.Anywhere)
                        {
                            CheckScreenContainText();
                        }
                        break;
                    case WaitFors.DefaultPrompt:
                        // Throws before any handler is added; the finally block still runs
                        // ReleaseEvents.
                        if (String.IsNullOrEmpty(CybeleTerminal.TerminalInfo.Prompt))
                        {
                            throw new ActivityException(TerminalErrors.MissingDefaultPrompt, R.ErrorDefaultPrompt);
                        }
                        RegisterEvent(Wait_DefaultPrompt);
                        CheckDefaultPrompt();
                        break;
                }
                // Lets the runtime context pump pending messages before polling starts.
                context.PumpMessages();

                // WaitProcess returns true when the condition was met and throws on timeout for
                // every known WaitFor kind, so this else branch is reached only when the kind is
                // not one of those.
                if (WaitProcess(context))
                {
                    // TerminalInfo.text held the search pattern. For these two kinds it is
                    // replaced with the captured screen text, and for every other kind it is
                    // cleared.
                    if (CybeleTerminal.TerminalInfo.WaitFor == WaitFors.TextAppear|| CybeleTerminal.TerminalInfo.WaitFor == WaitFors.ScreenContainText)
                    {
                        CybeleTerminal.TerminalInfo.text = text;
                    }
                    else
                    {
                        CybeleTerminal.TerminalInfo.text = "";
                    }
                }
                else
                {
                    throw new ActivityException(TerminalErrors.TextArrive, R.ErrorTextArrive);
                }

                CybeleTerminal.Emulator.Display.Refresh();
            }
            finally
            {
                // Runs on success, on timeout and on any exception, so handlers attached by the
                // switch above are always detached.
                ReleaseEvents(context);
            }
        }

        /// <summary>
        /// add event on Emulator
        /// </summary>
        /// <param name="eh"></param>
        private void RegisterEmulatorEvent(EventHandler eh)
        {
            // Used by the three cursor and blank-screen waits.
            CybeleTerminal.Emulator.Display.OnCursorPos += eh;
        }

        /// <summary>
        /// 註冊方法
        /// </summary>
        /// <param name="eh"></param>
        private void RegisterEvent(EventHandler eh)
        {
            // Only the TN3270 and TN5250 emulations get a screen-change handler. For any other
            // emulation nothing is subscribed, and the wait depends on the immediate check alone.
            if (CybeleTerminal.TerminalInfo.emulation == Emulations.TN3270) CybeleTerminal.Emulator.tn3270.OnScreenChange += eh;
            else if (CybeleTerminal.TerminalInfo.emulation == Emulations.TN5250) CybeleTerminal.Emulator.tn5250.OnScreenChange += eh;

        }



        /// <summary>
        /// 釋放方法
        /// </summary>
        private void ReleaseEvents(IRuntimeContext context)
        {
            // Must stay in step with the switch in Wait. The same method group on the same
            // instance yields an equal delegate, so -= removes the handler that was added.
            switch (CybeleTerminal.TerminalInfo.WaitFor)
            {
                case WaitFors.TextAppear:
                    ReleaseEvent(Wait_TextAppear);
                    break;
                case WaitFors.TextDisappear:
                    ReleaseEvent(Wait_TextDisappear);
                    break;
                case WaitFors.CursorMovedto:
                    ReleaseEmulatorEvent(Wait_CursorMovedto);
                    break;
                case WaitFors.CursorMovedOutof:
                    ReleaseEmulatorEvent(Wait_CursorMovedOutof);
                    break;
                case WaitFors.BlankScreen:
                    ReleaseEmulatorEvent(Wait_BlankScreen);
                    break;
                case WaitFors.ScreenContainText:
                    ReleaseEvent(Wait_ScreenContainText);
                    break;
                case WaitFors.DefaultPrompt:
                    ReleaseEvent(Wait_DefaultPrompt);
                    break;
            }
        }

        /// <summary>
        /// add release on Emulator
        /// </summary>
        /// <param name="eh"></param>
        private void ReleaseEmulatorEvent(EventHandler eh)
        {
            CybeleTerminal.Emulator.Display.OnCursorPos -= eh;
        }

        /// <summary>
        /// 釋放方法
        /// </summary>
        /// <param name="eh"></param>
        private void ReleaseEvent(EventHandler eh)
        {
            if (CybeleTerminal.TerminalInfo.emulation == Emulations.TN3270) CybeleTerminal.Emulator.tn3270.OnScreenChange -= eh;
            else if (CybeleTerminal.TerminalInfo.emulation == Emulations.TN5250) CybeleTerminal.Emulator.tn5250.OnScreenChange -= eh;
        }

        /// <summary>
        /// 等待畫面中指定文字出現
        /// </summary>
        private void CheckTextAppear()
        {
            // Searches the whole screen text for TerminalInfo.text, as a regular expression or as
            // a substring. On a match it stores the entire screen, not only the matched part.
            String str = String.Empty;

            str = CybeleTerminal.Iobj.Text;

            if (CybeleTerminal.TerminalInfo.bWait_RegEx)
            {
                if (Regex.IsMatch(str, CybeleTerminal.TerminalInfo.text, BaseConstruct.ConvertRegEx(bCaseSensitive)))
                {
                    bPromptConditionMet = true;
                    text = str;
                }
            }
            else
            {
                // IndexOf takes the StringComparison chosen by ConvertCaseSensitive from the case
                // flag; -1 means the text was not found.
                if (str.IndexOf(CybeleTerminal.TerminalInfo.text, 0, BaseConstruct.ConvertCaseSensitive(bCaseSensitive)) != -1)
                {
                    bPromptConditionMet = true;
                    text = str;
                }
            }
        }

        /// <summary>
        /// 等待畫面中指定文字消失
        /// </summary>
        private void CheckTextDisappear()
        {
            // The condition is met when the pattern is absent. A failure to read the screen is
            // reported as SessionNotFound.
            String str = String.Empty;
            try
            {
                str = CybeleTerminal.Iobj.Text;
            }
            catch
            {
                throw new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound);
            }
            if (CybeleTerminal.TerminalInfo.bWait_RegEx)
            {
                if (!Regex.IsMatch(str, CybeleTerminal.TerminalInfo.text, BaseConstruct.ConvertRegEx(bCaseSensitive)))
                {
                    bPromptConditionMet = true;
                }
            }
            else
            {
                if (str.IndexOf(CybeleTerminal.TerminalInfo.text, 0, BaseConstruct.ConvertCaseSensitive(bCaseSensitive)) == -1)
                {
                    bPromptConditionMet = true;
                }
            }
        }

        /// <summary>
        /// 等待游標已移到指定位置
        /// </summary>
        private void CheckCursorMovedTo()
        {
            // Both row and column must equal the target.
            if (CybeleTerminal.CurRow == CybeleTerminal.TerminalInfo.cursorRow && CybeleTerminal.CurCol == CybeleTerminal.TerminalInfo.cursorCol)
            {
                bPromptConditionMet = true;
            }
        }

        /// <summary>
        /// 等待游標移開指定位置
        /// </summary>
        private void CheckCursorMovedOutof()
        {
            // Either coordinate differing is enough: with target (5,10), a cursor at (5,11) counts
            // as moved out.
            if (CybeleTerminal.CurRow != CybeleTerminal.TerminalInfo.cursorRow || CybeleTerminal.CurCol != CybeleTerminal.TerminalInfo.cursorCol)
            {
                bPromptConditionMet = true;
            }
        }


        /// <summary>
        /// 等待畫面顯示指定文字(沒有檢查特定範圍)
        /// </summary>
        private void CheckScreenContainText()
        {
            // Any non-empty screen text satisfies this check, and the whole text is kept for Wait
            // to return.
            String str = String.Empty;
            str = CybeleTerminal.Iobj.Text;
            if (!String.IsNullOrEmpty(str))
            {
                bPromptConditionMet = true;
                text = str;
            }
        }

        /// <summary>
        /// 等待畫面出現預設Prompt的方法
        /// </summary>
        private void CheckDefaultPrompt()
        {
            String str = String.Empty;
            try
            {
                // Trimming removes leading and trailing blanks, so a prompt at the screen edge can
                // still be found.
                str = CybeleTerminal.Iobj.Text.Trim();
            }
            catch
            {
                throw new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound);
            }
            // When bchbPromptisre is set, Prompt is used as a regular expression with
            // ConvertRegEx(false). Otherwise string.Contains does an ordinal, case-sensitive
            // substring test.
            if (CybeleTerminal.TerminalInfo.bchbPromptisre)
            {
                if (Regex.IsMatch(str, CybeleTerminal.TerminalInfo.Prompt, BaseConstruct.ConvertRegEx(false)))
                {
                    bPromptConditionMet = true;
                }
            }
            else
            {
                if (str.Contains(CybeleTerminal.TerminalInfo.Prompt))
                {
                    bPromptConditionMet = true;
                }
            }
        }

        /// <summary>
        /// 等待畫面中顯示文字的eh方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Wait_ScreenContainText(object sender, EventArgs e)
        {
            // Allowed start positions run from 0 to Rows and from 0 to Cols, both inclusive;
            // anything outside raises InvalidRange.
            if (initrow < 0 || initcol < 0) throw new ActivityException(TerminalErrors.InvalidRange, R.ErrorInvalidRange);
            if (initrow > CybeleTerminal.Iobj.Rows) throw new ActivityException(TerminalErrors.InvalidRange, R.ErrorInvalidRange);
            if (initcol > CybeleTerminal.Iobj.Cols) throw new ActivityException(TerminalErrors.InvalidRange, R.ErrorInvalidRange);

            String str = null;
            try
            {
                if (CybeleTerminal.TerminalInfo.WaitScope == WaitScopes.Anywhere)
                {
                    str = CybeleTerminal.Iobj.Text;
                }
                else
                {
                    // Turns row and column into a linear offset into the screen buffer: row 2,
                    // column 5 on an 80-column screen gives 2*80+5 = 165.
                    str = CybeleTerminal.Iobj.GetText(initrow * CybeleTerminal.Iobj.Cols + initcol);
                }
            }
            catch
            {
                throw new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound);
            }
            // As in CheckScreenContainText, any non-empty text read from the chosen scope is
            // accepted.
            if (!String.IsNullOrEmpty(str))
            {
                bPromptConditionMet = true;
                text = str;
            }
        }

        /// <summary>
        /// 等待畫面中指定文字出現的eh方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Wait_TextAppear(object sender, EventArgs e)
        {
            if (initrow < 0 || initcol < 0) throw new ActivityException(TerminalErrors.InvalidRange, R.ErrorInvalidRange);
            if (initrow > CybeleTerminal.Iobj.Rows) throw new ActivityException(TerminalErrors.InvalidRange, R.ErrorInvalidRange);
            if (initcol > CybeleTerminal.Iobj.Cols) throw new ActivityException(TerminalErrors.InvalidRange, R.ErrorInvalidRange);

            String str = String.Empty;
            try
            {
                if (CybeleTerminal.TerminalInfo.WaitScope == WaitScopes.Anywhere)
                {
                    str = CybeleTerminal.Iobj.Text;
                }
                else
                {
                    // Same row-major offset as in Wait_ScreenContainText, so a scoped wait
                    // searches only from the start position onward.
                    str = CybeleTerminal.Iobj.GetText(initrow * CybeleTerminal.Iobj.Cols + initcol);
                }
            }
            catch
            {
                throw new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound);
            }
            if (CybeleTerminal.TerminalInfo.bWait_RegEx)
            {
                if (Regex.IsMatch(str, CybeleTerminal.TerminalInfo.text, BaseConstruct.ConvertRegEx(bCaseSensitive)))
                {
                    bPromptConditionMet = true;
                    text = str;
                }
            }
            else
            {
                if (str.IndexOf(CybeleTerminal.TerminalInfo.text, 0, BaseConstruct.ConvertCaseSensitive(bCaseSensitive)) != -1)
                {
                    bPromptConditionMet = true;
                    text = str;
                }
            }
        }

        /// <summary>
        /// Anywhere starts at the origin. Otherwise the cursor position, refreshed through
        /// GetCoordinate, becomes the start of the scoped region.
        /// </summary>
        private void SetCoordinate()
        {
            if (CybeleTerminal.TerminalInfo.WaitScope == WaitScopes.Anywhere)
            {
                initrow = 0;
                initcol = 0;
            }
            else
            {
                CybeleTerminal.GetCoordinate();
                initrow = CybeleTerminal.CurRow;
                initcol = CybeleTerminal.CurCol;
            }
        }

        /// <summary>
        /// 等待畫面中指定文字消失的eh方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Wait_TextDisappear(object sender, EventArgs e)
        {
            // Refreshes the coordinates before testing, although the test itself always reads the
            // whole screen.
            CybeleTerminal.GetCoordinate();
            CheckTextDisappear();
        }

        /// <summary>
        /// 等待游標已移到指定位置的eh方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Wait_CursorMovedto(object sender, EventArgs e)
        {

            if (CybeleTerminal.CurRow == CybeleTerminal.TerminalInfo.cursorRow && CybeleTerminal.CurCol == CybeleTerminal.TerminalInfo.cursorCol)
            {
                bPromptConditionMet = true;
            }
        }

        /// <summary>
        /// 等待游標移開指定位置的eh方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Wait_CursorMovedOutof(object sender, EventArgs e)
        {
            if (CybeleTerminal.CurRow != CybeleTerminal.TerminalInfo.cursorRow || CybeleTerminal.CurCol != CybeleTerminal.TerminalInfo.cursorCol)
            {
                bPromptConditionMet = true;
            }
        }

        /// <summary>
        /// 等待畫面為空的eh方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Wait_BlankScreen(object sender, EventArgs e)
        {
            String str = String.Empty;
            try
            {
                str = CybeleTerminal.Iobj.Text;
            }
            catch
            {
                throw new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound);
            }
            // The screen counts as blank when its text is null or empty, or when it equals Prompt
            // exactly in an ordinal comparison.
            if (String.IsNullOrEmpty(str) || String.Equals(str, CybeleTerminal.TerminalInfo.Prompt))
            {
                bPromptConditionMet = true;
            }
        }

        /// <summary>
        /// 等待畫面出現Prompt的eh方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Wait_DefaultPrompt(object sender, EventArgs e)
        {

            String str = String.Empty;
            try
            {
                // Unlike CheckDefaultPrompt, this reads from the initrow/initcol offset and does
                // not trim the text.
                str = CybeleTerminal.Iobj.GetText(initrow * CybeleTerminal.Iobj.Cols + initcol);
            }
            catch
            {
                throw new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound);
            }
            if (CybeleTerminal.TerminalInfo.bchbPromptisre)
            {
                if (Regex.IsMatch(str, CybeleTerminal.TerminalInfo.Prompt, BaseConstruct.ConvertRegEx(false)))
                {
                    bPromptConditionMet = true;
                }
            }
            else
            {
                if (str.Contains(CybeleTerminal.TerminalInfo.Prompt))
                {
                    bPromptConditionMet = true;
                }
            }
        }

        /// <summary>
        /// Public entry point for a clear-screen notification. It acts only while a BlankScreen
        /// wait is configured and runs the same test as the handler.
        /// </summary>
        public void dlg_ClearScreen()
        {
            if (CybeleTerminal.TerminalInfo.WaitFor == WaitFors.BlankScreen)
            {
                Wait_BlankScreen(this, e);
            }

        }

        /// <summary>
        /// Converts Timeout and Measure into a limit that is compared with the time slept in 50 ms
        /// steps; a limit of 1000 allows up to 20 steps.
        /// </summary>
        public bool WaitProcess(IRuntimeContext context)
        {
            int sleepCount = 0;
            int intTimeout = BaseConstruct.ConvertMeasure(CybeleTerminal.TerminalInfo.Timeout, CybeleTerminal.TerminalInfo.Measure, context);

            while (sleepCount < intTimeout)
            {

                // A met condition or an aborting task pushes the counter to the limit. The current
                // step still sleeps, pumps and checks once more before the loop ends.
                if (bPromptConditionMet || context.IsTaskAborting)
                {
                    sleepCount = intTimeout;
                }

                // Sleeping blocks the caller, so PumpMessages in between gives queued events a
                // chance to run their handlers.
                Thread.Sleep(50);
                sleepCount += 50;
                context.PumpMessages();
                // Runs on every step, so a session that goes away during the wait stops it with
                // SessionNotFound.
                DlgNullCheck(context);
            }

            // An abort also arrives here with the flag still false, so it is reported with the
            // same error as a timeout for that kind.
            if (!bPromptConditionMet)
            {
                switch (CybeleTerminal.TerminalInfo.WaitFor)
                {
                    case WaitFors.DefaultPrompt:
                        throw new ActivityException(TerminalErrors.MissingDefaultPrompt, R.ErrorMissingDefaultPrompt);
                    case WaitFors.TextAppear:
                        throw new ActivityException(TerminalErrors.TextArrive, R.ErrorTextArrive);
                    case WaitFors.TextDisappear:
                        throw new ActivityException(TerminalErrors.TextArrive, R.ErrorTextArrive);
                    case WaitFors.ScreenContainText:
                        throw new ActivityException(TerminalErrors.TextArrive, R.ErrorTextArrive);
                    case WaitFors.BlankScreen:
                        throw new ActivityException(TerminalErrors.TextArrive, R.ErrorTextArrive);
                    case WaitFors.CursorMovedto:
                        throw new ActivityException(TerminalErrors.CursorMoveTo, R.ErrorCursorMoveTo);
                    case WaitFors.CursorMovedOutof:
                        throw new ActivityException(TerminalErrors.CursorMoveOut, R.ErrorCursorMoveOut);

                    // Reached only for a WaitFor value not listed above; Wait turns this false
                    // into a TextArrive error.
                    default:
                        return false;
                }
            }
            else
            {
                // Resetting the flag lets a later wait on the same instance start with the
                // condition unmet.
                bPromptConditionMet = false;
                return true;
            }
        }

        public void DlgNullCheck(IRuntimeContext context)
        {
            if (CybeleTerminal == null)
            {
                throw new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound);
            }

        }


        #endregion
    }
}
