/*
 * Blocks a terminal activity until a screen condition holds or a timeout passes. The condition can
 * be text appearing, text disappearing, screen content existing, the cursor reaching or leaving a
 * cell, a blank screen, or the default prompt. The constructor copies the settings onto the
 * dialog's shared tminfo. Wait then attaches one handler for the chosen condition and polls in
 * WaitProcess until a handler sets the volatile flag. Whether it succeeds or throws, Wait detaches
 * that handler in ReleaseEvents. Handlers also share the scan region fields, and the text-matching
 * checks leave the matched screen text in tmpText, which Wait copies back into tminfo.text.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using BelveNex.Plugins;
using BelveNex.Plugins.Terminal.Constructs;
using BelveNex.Plugins.Terminal.UI;
using BelveNex.Resources.Plugins.Terminal;

namespace BelveNex.Plugins.Terminal.Core
{
    /// <summary>
    /// Runs one wait against a terminal dialog, reading the Rebex screen through
    /// RebexTerminal.TerminalRuntimeUI.
    /// </summary>
    public class TerminalRebexWaitClient : TerminalClient
    {
        /// <summary>
        /// Set by the event handlers and check methods, and read by the WaitProcess loop. The field
        /// is volatile so the loop sees a write made by whichever thread raises the terminal
        /// events. WaitProcess resets it to false after a success, so the next wait starts out
        /// unmet.
        /// </summary>
        public volatile bool bPromptConditionMet = false;
        /// <summary>
        /// Passed as the event arguments when dlg_ClearScreen re-runs the blank-screen check;
        /// Wait_BlankScreen does not read it.
        /// </summary>
        Rebex.TerminalEmulation.DataReceivedEventArgs e;
        /// <summary>
        /// Backing store for tmpText: the screen text that last satisfied a text-appear or
        /// screen-contain check.
        /// </summary>
        private string tmpTextValue;
        /// <summary>
        /// initrow, initcol, width and height describe the screen region to scan. SetCoordinate
        /// fills them, and the text handlers range-check them. CheckTextDisappear, Wait_BlankScreen
        /// and Wait_DefaultPrompt overwrite them with the full screen.
        /// </summary>
        private int initrow = 0;
        private int initcol = 0;
        private int width = 0;
        private int height = 0;

        /// <summary>
        /// Writes the construct's wait settings into the dialog's tminfo, replacing whatever a
        /// previous wait left there. Prompt is not copied, so the default-prompt wait uses whatever
        /// prompt tminfo already holds.
        /// </summary>
        public TerminalRebexWaitClient(TerminalConstruct arg, RebexTerminalDialog dlg)
        {
            this.RebexTerminal = dlg;
            this.RebexTerminal.tminfo.WaitFor = arg.WaitFor;
            this.RebexTerminal.tminfo.text = arg.text;
            this.RebexTerminal.tminfo.bCaseSensitive = arg.bCaseSensitive;
            this.RebexTerminal.tminfo.bWait_RegEx = arg.bWait_RegEx;
            this.RebexTerminal.tminfo.WaitScope = arg.WaitScope;
            this.RebexTerminal.tminfo.cursorRow = arg.cursorRow;
            this.RebexTerminal.tminfo.cursorCol = arg.cursorCol;
            this.RebexTerminal.tminfo.Timeout = arg.Timeout;
            this.RebexTerminal.tminfo.Measure = arg.Measure;
        }

        /// <summary>
        /// Holds the matched screen text between a successful check and the end of Wait, which
        /// stores it in tminfo.text.
        /// </summary>
        private string tmpText
        {
            get
            {
                return this.tmpTextValue;
            }
            set
            {
                this.tmpTextValue = value;
            }
        }

        /// <summary>
        /// Throws ActivityException if there is no dialog, if the default prompt is empty for a
        /// prompt wait, or if the condition is not met in time. On success, it replaces tminfo.text
        /// with the matched screen text for TextAppear and ScreenContainText, and with an empty
        /// string for every other kind.
        /// </summary>
        public void Wait(IRuntimeContext context)
        {
            if (RebexTerminal == null) 
                throw new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound);

            RebexTerminal.SetMainWndStatus("Waiting.." + RebexTerminal.IPnPort);

            // Handlers are detached in finally, after a success as after a timeout or any other
            // exception, so none stays attached to the terminal.
            try
            {
                // Each case subscribes exactly one handler. ReleaseEvents mirrors this switch, so
                // any new case must be added to both.
                switch (RebexTerminal.tminfo.WaitFor)
                {
                    case WaitFors.TextAppear:
                        // The region must be set before the handler is attached, because the
                        // handler range-checks it on every data event.
                        this.SetCoordinate();
                        RebexTerminal.TerminalRuntimeUI.DataReceived += Wait_TextAppear;
                        // In Anywhere scope, text already on screen satisfies the wait at once. In
                        // cursor scope, only a data event after the wait starts can satisfy it.
                        if (RebexTerminal.tminfo.WaitScope == WaitScopes.Anywhere)
                        {
                            CheckTextAppear();
                        }
                        break;
                    case WaitFors.TextDisappear:
                        RebexTerminal.TerminalRuntimeUI.DataReceived += Wait_TextDisappear;
                        // Checked immediately, so a wait for text that is already absent succeeds
                        // without new data arriving.
                        CheckTextDisappear();
                        break;
                    // The cursor waits are checked only on DataReceived, so a cursor already at or
                    // away from the target cell counts only after the next data arrives.
                    case WaitFors.CursorMovedto:
                        RebexTerminal.TerminalRuntimeUI.DataReceived += Wait_CursorMovedto;
                        break;
                    case WaitFors.CursorMovedOutof:
                        RebexTerminal.TerminalRuntimeUI.DataReceived += Wait_CursorMovedOutof;
                        break;
                    // The blank-screen wait listens to CursorChanged rather than DataReceived;
                    // dlg_ClearScreen gives a second path into the same check.
                    case WaitFors.BlankScreen:
                        RebexTerminal.TerminalRuntimeUI.CursorChanged += Wait_BlankScreen;
                        break;
                    case WaitFors.ScreenContainText:
                        this.SetCoordinate();
                        RebexTerminal.TerminalRuntimeUI.DataReceived += Wait_ScreenContainText;
                        if (RebexTerminal.tminfo.WaitScope == WaitScopes.Anywhere)
                        {
                            CheckScreenContainText();
                        }
                        break;
                    // The prompt must be known before waiting; Wait_DefaultPrompt compares the
                    // screen against it.
                    case WaitFors.DefaultPrompt:
                        if(String.IsNullOrEmpty(RebexTerminal.tminfo.Prompt))
                        {
                            throw new ActivityException(TerminalErrors.MissingDefaultPrompt, R.ErrorDefaultPrompt);
                        }
                        RebexTerminal.TerminalRuntimeUI.DataReceived += Wait_DefaultPrompt;
                        break;
                }

                // Messages are pumped once before polling, so events queued while the handlers
                // were attached are handled before the first flag check.
                context.PumpMessages();

                // WaitProcess itself throws on timeout for every listed wait kind; false reaches
                // here only for a WaitFor value not listed there.
                if (WaitProcess(context))
                {
                    if(RebexTerminal.tminfo.WaitFor == WaitFors.TextAppear || RebexTerminal.tminfo.WaitFor == WaitFors.ScreenContainText)
                    {
                        RebexTerminal.tminfo.text = tmpText;
                    } else
                    {
                        RebexTerminal.tminfo.text = "";
                    }
                
                }
                else
                {
                    throw new ActivityException(TerminalErrors.TextArrive, R.ErrorTextArrive);
              
                }
            }
            finally
            {
                // Runs on success, timeout and any exception alike, so no handler stays attached
                // to the terminal.
                this.ReleaseEvents(context);
            }
            // Reached only when Wait succeeds, because an exception leaves the method from the
            // finally block. It attaches the dialog's own DataReceived handler and resets the
            // status text to the address alone.
            RebexTerminal.TerminalRuntimeUI.DataReceived += RebexTerminal.TerminalRuntimeUI_DataReceived;
            RebexTerminal.SetMainWndStatus(RebexTerminal.IPnPort);
        }

        /// <summary>
        /// Unsubscribes the same handler that Wait subscribed, chosen again from tminfo.WaitFor.
        /// The constructor and Wait must therefore leave WaitFor unchanged in between.
        /// </summary>
        private void ReleaseEvents(IRuntimeContext context)
        {
            switch (RebexTerminal.tminfo.WaitFor)
            {
                case WaitFors.TextAppear:
                    RebexTerminal.TerminalRuntimeUI.DataReceived -= Wait_TextAppear;
                    break;
                case WaitFors.TextDisappear:
                    RebexTerminal.TerminalRuntimeUI.DataReceived -= Wait_TextDisappear;
                    break;
                case WaitFors.CursorMovedto:
                    RebexTerminal.TerminalRuntimeUI.DataReceived -= Wait_CursorMovedto;
                    break;
                case WaitFors.CursorMovedOutof:
                    RebexTerminal.TerminalRuntimeUI.DataReceived -= Wait_CursorMovedOutof;
                    break;
                case WaitFors.BlankScreen:
                    RebexTerminal.TerminalRuntimeUI.CursorChanged -= Wait_BlankScreen;
                    break;
                case WaitFors.ScreenContainText:
                    RebexTerminal.TerminalRuntimeUI.DataReceived -= Wait_ScreenContainText;
                    break;
                case WaitFors.DefaultPrompt:
                    RebexTerminal.TerminalRuntimeUI.DataReceived -= Wait_DefaultPrompt;
                    break;
            }
        }

        /// <summary>
        /// This is used to check text if it appear on the screen when invoked.
        /// </summary>
        private void CheckTextAppear()
        {
            string[] resultCheckTextAppear = null;
            // Reads the whole screen, from top-left across all columns and rows, whatever the
            // scope.
            resultCheckTextAppear = RebexTerminal.TerminalRuntimeUI.Screen.GetRegionText(0, 0, RebexTerminal.TerminalRuntimeUI.Screen.Columns, RebexTerminal.TerminalRuntimeUI.Screen.Rows);
            string content = null;
            if (resultCheckTextAppear != null)
            {
                foreach (string item in resultCheckTextAppear)
                {
                    // Each row is trimmed and the rows are joined with no separator. For example,
                    // rows "ab  " and "  cd" become "abcd", so a search for "ab cd" spanning two
                    // rows will not match.
                    content = content + item.Trim();
                }
            }
            // The pattern is tested as a regular expression or as a plain substring. ConvertRegEx
            // and ConvertCaseSensitive turn bCaseSensitive into the matching options.
            if (RebexTerminal.tminfo.bWait_RegEx)
            {
                if (Regex.IsMatch(content, RebexTerminal.tminfo.text, BaseConstruct.ConvertRegEx(RebexTerminal.tminfo.bCaseSensitive)))
                {
                    this.bPromptConditionMet = true;
                    tmpText = content;
                }
            }
            else
            {
                if (content.IndexOf(RebexTerminal.tminfo.text, 0, BaseConstruct.ConvertCaseSensitive(RebexTerminal.tminfo.bCaseSensitive)) != -1)
                {
                    this.bPromptConditionMet = true;
                    tmpText = content;
                }
            }
        }

        /// <summary>
        /// This is used to check text if it disappear on the screen when invoked.
        /// </summary>
        private void CheckTextDisappear()
        {
            RebexTerminal.GetCoordinate();
            // Always scans the full screen and overwrites the shared region fields, independent of
            // WaitScope.
            initrow = 0;
            initcol = 0;
            width = RebexTerminal.TerminalRuntimeUI.Screen.Columns;
            height = RebexTerminal.TerminalRuntimeUI.Screen.Rows;

            string[] resultCheckTextDisappear = null;
            try
            {
                // A failure reading the screen is reported as a lost session, not as a range
                // error.
                resultCheckTextDisappear = RebexTerminal.TerminalRuntimeUI.Screen.GetRegionText(initcol, initrow, width, height);
            }
            catch
            {
                throw new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound);
            }
            string content = null;
            foreach (string item in resultCheckTextDisappear)
            {
                // Rows are joined untrimmed here, unlike the appear checks. Padding spaces stay in
                // the content, so a search can match across row boundaries that include them.
                content = content + item;
            }
            // The condition is met when the pattern no longer matches anywhere on the full screen.
            if (RebexTerminal.tminfo.bWait_RegEx)
            {
                if (!Regex.IsMatch(content, RebexTerminal.tminfo.text, BaseConstruct.ConvertRegEx(RebexTerminal.tminfo.bCaseSensitive)))
                {
                    this.bPromptConditionMet = true;
                }
            }
            else
            {
                if (content.IndexOf(RebexTerminal.tminfo.text, 0, BaseConstruct.ConvertCaseSensitive(RebexTerminal.tminfo.bCaseSensitive)) == -1)
                {
                    this.bPromptConditionMet = true;
                }
            }
        }

        /// <summary>
        /// This is used to check text if it does contain the screen when invoked.
        /// </summary>
        private void CheckScreenContainText()
        {
            string[] resultCheckScreenContainText = null;
            // Reads the full screen regardless of scope; Wait calls this only in Anywhere scope.
            resultCheckScreenContainText = RebexTerminal.TerminalRuntimeUI.Screen.GetRegionText(0, 0, RebexTerminal.TerminalRuntimeUI.Screen.Columns, RebexTerminal.TerminalRuntimeUI.Screen.Rows);
            string content = null;
            if (resultCheckScreenContainText != null)
            {
                foreach (string item in resultCheckScreenContainText)
                {
                    content = content + item.Trim();
                }
            }
            // Any non-whitespace text on the screen satisfies this wait, because rows are trimmed
            // before joining. The joined text becomes the result.
            if (!String.IsNullOrEmpty(content))
            {
                this.bPromptConditionMet = true;
                tmpText = content;
            }
        }

        private void Wait_ScreenContainText(object sender, Rebex.TerminalEmulation.DataReceivedEventArgs e)
        {
            // The region must lie inside the current screen. A negative field or a region past the
            // bottom or right edge throws InvalidRange. The check runs on every event, in case the
            // screen was resized since SetCoordinate.
            if (initrow < 0 || initcol < 0 || width < 0 || height < 0)
            {
                throw new ActivityException(TerminalErrors.InvalidRange, R.ErrorInvalidRange);
            }
            else if (initrow + height > RebexTerminal.TerminalRuntimeUI.Screen.Rows)
            {
                throw new ActivityException(TerminalErrors.InvalidRange, R.ErrorInvalidRange);
            }
            else if (initcol + width > RebexTerminal.TerminalRuntimeUI.Screen.Columns)
            {
                throw new ActivityException(TerminalErrors.InvalidRange, R.ErrorInvalidRange);
            }

            string[] preResult = null;
            string[] postResult = null;
            string resultscreenstr = string.Empty;
            try
            {
                // Anywhere scope reads the whole screen. In cursor scope, the first part is the
                // cursor row from the cursor column to the right edge, and the second part is
                // every row below it.
                if (RebexTerminal.tminfo.WaitScope == WaitScopes.Anywhere)
                {
                    postResult = RebexTerminal.TerminalRuntimeUI.Screen.GetRegionText(0, 0, RebexTerminal.TerminalRuntimeUI.Screen.Columns, RebexTerminal.TerminalRuntimeUI.Screen.Rows);
                }
                else
                {
                    // Example on an 80x24 screen with the cursor at row 5, column 10: width is 70
                    // and height is 19. preResult is row 5, columns 10 to 79, and postResult is
                    // rows 6 to 23 (height - 1 = 18 rows).
                    if (initrow < RebexTerminal.TerminalRuntimeUI.Screen.Rows - 1)
                    {
                        preResult = RebexTerminal.TerminalRuntimeUI.Screen.GetRegionText(initcol, initrow, width, 1);
                        postResult = RebexTerminal.TerminalRuntimeUI.Screen.GetRegionText(0, initrow + 1, RebexTerminal.TerminalRuntimeUI.Screen.Columns, height - 1);
                    }
                    else
                    {
                        // When the cursor is on the last row there are no rows below, so the whole
                        // last row is read and postResult stays null.
                        preResult = RebexTerminal.TerminalRuntimeUI.Screen.GetRegionText(0, initrow, RebexTerminal.TerminalRuntimeUI.Screen.Columns, 1);
                    }
                    // The cursor-row text is kept untrimmed, while the rows after it are trimmed
                    // before being appended.
                    resultscreenstr = preResult[0];
                }

                if (postResult != null)
                {
                    foreach (string item in postResult)
                    {
                        resultscreenstr = resultscreenstr + item.Trim();
                    }
                }
            }
            catch
            {
                throw new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound);
            }

            // As in CheckScreenContainText, any visible text in the region satisfies the wait.
            // Only the region differs.
            if (!String.IsNullOrEmpty(resultscreenstr))
            {
                this.bPromptConditionMet = true;
                tmpText = resultscreenstr;
            }
        }

        /// <summary>
        /// Builds the scanned text exactly as Wait_ScreenContainText does, then tests it against
        /// tminfo.text.
        /// </summary>
        private void Wait_TextAppear(object sender, Rebex.TerminalEmulation.DataReceivedEventArgs e)
        {
            if (initrow < 0 || initcol < 0 || width < 0 || height < 0)
            {
                throw new ActivityException(TerminalErrors.InvalidRange, R.ErrorInvalidRange);
            }
            else if (initrow + height > RebexTerminal.TerminalRuntimeUI.Screen.Rows)
            {
                throw new ActivityException(TerminalErrors.InvalidRange, R.ErrorInvalidRange);
            }
            else if (initcol + width > RebexTerminal.TerminalRuntimeUI.Screen.Columns)
            {
                throw new ActivityException(TerminalErrors.InvalidRange, R.ErrorInvalidRange);
            }

            string[] preResult = null;
            string[] postResult = null;
            string resultscreenstr = string.Empty;
            try
            {
                if (RebexTerminal.tminfo.WaitScope == WaitScopes.Anywhere)
                {
                    postResult = RebexTerminal.TerminalRuntimeUI.Screen.GetRegionText(0, 0, RebexTerminal.TerminalRuntimeUI.Screen.Columns, RebexTerminal.TerminalRuntimeUI.Screen.Rows);
                }
                else
                {
                    if (initrow < RebexTerminal.TerminalRuntimeUI.Screen.Rows - 1)
                    {
                        preResult = RebexTerminal.TerminalRuntimeUI.Screen.GetRegionText(initcol, initrow, width, 1);
                        postResult = RebexTerminal.TerminalRuntimeUI.Screen.GetRegionText(0, initrow + 1, RebexTerminal.TerminalRuntimeUI.Screen.Columns, height - 1);
                    }
                    else
                    {
                        preResult = RebexTerminal.TerminalRuntimeUI.Screen.GetRegionText(0, initrow, RebexTerminal.TerminalRuntimeUI.Screen.Columns, 1);
                    }
                    resultscreenstr = preResult[0];
                }

                if (postResult != null)
                {
                    foreach (string item in postResult)
                    {
                        resultscreenstr = resultscreenstr + item.Trim();
                    }
                }
            }
            catch
            {
                throw new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound);
            }

            // On a match, the whole scanned region text, not only the matched part, becomes the
            // result that Wait stores.
            if (RebexTerminal.tminfo.bWait_RegEx)
            {
                if (Regex.IsMatch(resultscreenstr, RebexTerminal.tminfo.text, BaseConstruct.ConvertRegEx(RebexTerminal.tminfo.bCaseSensitive)))
                {
                    this.bPromptConditionMet = true;
                    tmpText = resultscreenstr;
                }
            }
            else
            {
                if (resultscreenstr.IndexOf(RebexTerminal.tminfo.text, 0, BaseConstruct.ConvertCaseSensitive(RebexTerminal.tminfo.bCaseSensitive)) != -1)
                {
                    this.bPromptConditionMet = true;
                    tmpText = resultscreenstr;
                }
            }
        }

        /// <summary>
        /// Sets the region of the screen to scan, based on the wait scope.
        /// </summary>
        private void SetCoordinate()
        {
            // In Anywhere scope the region is the whole screen. Otherwise it runs from the cursor
            // stored in RebexTerminal.cs to the bottom-right corner. The cursor cell in tminfo is
            // used only by the cursor waits.
            if (RebexTerminal.tminfo.WaitScope == WaitScopes.Anywhere)
            {
                initrow = 0;
                initcol = 0;
                width = RebexTerminal.TerminalRuntimeUI.Screen.Columns;
                height = RebexTerminal.TerminalRuntimeUI.Screen.Rows;
            }
            else
            {
                initrow = RebexTerminal.cs.cursorrow;
                initcol = RebexTerminal.cs.cursorcol;
                // Width and height are measured from the cursor. For example, a cursor at column
                // 79 on an 80-column screen leaves a width of 1.
                width = RebexTerminal.TerminalRuntimeUI.Screen.Columns - RebexTerminal.cs.cursorcol;
                height = RebexTerminal.TerminalRuntimeUI.Screen.Rows - RebexTerminal.cs.cursorrow;
            }
        }


        /// <summary>
        /// Wait for Text to Disappear. The text will disappear if it is not displayed on the screen.
        /// </summary>
        private void Wait_TextDisappear(object sender, Rebex.TerminalEmulation.DataReceivedEventArgs e)
        {
            CheckTextDisappear();
        }

        /// <summary>
        /// Wait for the cursor to move to the specified position.
        /// </summary>
        private void Wait_CursorMovedto(object sender, Rebex.TerminalEmulation.DataReceivedEventArgs e)
        {
            // Compares the live cursor with the target cell copied from the construct. Rows and
            // columns use the same numbering as Screen.CursorTop and Screen.CursorLeft.
            int currentrow = RebexTerminal.TerminalRuntimeUI.Screen.CursorTop;
            int currentcolumn = RebexTerminal.TerminalRuntimeUI.Screen.CursorLeft;
            if (currentrow == RebexTerminal.tminfo.cursorRow && currentcolumn == RebexTerminal.tminfo.cursorCol)
            {
                this.bPromptConditionMet = true;
            }
        }


        /// <summary>
        /// Wait for the cursor to move out of the specified position.
        /// </summary>
        private void Wait_CursorMovedOutof(object sender, Rebex.TerminalEmulation.DataReceivedEventArgs e)
        {
            int currentrow = RebexTerminal.TerminalRuntimeUI.Screen.CursorTop;
            int currentcolumn = RebexTerminal.TerminalRuntimeUI.Screen.CursorLeft;
            // Met as soon as either the row or the column differs from the target cell.
            if (currentrow != RebexTerminal.tminfo.cursorRow || currentcolumn != RebexTerminal.tminfo.cursorCol)
            {
                this.bPromptConditionMet = true;
            }
        }

        /// <summary>
        /// Wait for the screen to be blank or to show only the prompt.
        /// </summary>
        private void Wait_BlankScreen(object sender, EventArgs e)
        {
            // Scans the full screen and overwrites the shared region fields.
            initrow = 0;
            initcol = 0;
            width = RebexTerminal.TerminalRuntimeUI.Screen.Columns;
            height = RebexTerminal.TerminalRuntimeUI.Screen.Rows;

            string[] resultLen = null;
            try
            {
                resultLen = RebexTerminal.TerminalRuntimeUI.Screen.GetRegionText(initcol, initrow, width, height);
            }
            catch
            {
                throw new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound);
            }
            string content = null;
            foreach (string item in resultLen)
            {
                content = content + item.Trim();
            }

            // Counts the screen as blank when it is empty or exactly equals the prompt. Lines are
            // trimmed, so a padded screen of spaces counts as blank.
            bool empty = (String.IsNullOrEmpty(content) || String.Equals(content, RebexTerminal.tminfo.Prompt))? true: false;
            if (empty)
            {
                this.bPromptConditionMet = true;
            }
        }


        /// <summary>
        /// Waits for a prompt to appear on the screen.
        /// </summary>
        private void Wait_DefaultPrompt(object sender, Rebex.TerminalEmulation.DataReceivedEventArgs e)
        {

            // Scans the full screen on each data event and overwrites the shared region fields.
            initrow = 0;
            initcol = 0;
            width = RebexTerminal.TerminalRuntimeUI.Screen.Columns;
            height = RebexTerminal.TerminalRuntimeUI.Screen.Rows;

            string[] resultLen = null;
            try
            {
                resultLen = RebexTerminal.TerminalRuntimeUI.Screen.GetRegionText(initcol, initrow, width, height);
            }
            catch
            {
                throw new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound);
            }
            string content = null;
            foreach (string item in resultLen)
            {
                // Rows are joined untrimmed, so the prompt is searched in text that still holds
                // each row's padding.
                content = content + item;
            }

            // bchbPromptisre selects regex matching of the prompt, with the case-sensitivity
            // argument to ConvertRegEx fixed at false.
            if (RebexTerminal.tminfo.bchbPromptisre)
            {
                if (Regex.IsMatch (content, RebexTerminal.tminfo.Prompt, BaseConstruct.ConvertRegEx(false)))
                {
                    this.bPromptConditionMet = true;
                }
            }
            else
            {
                // The plain comparison uses String.Contains, which is ordinal and case-sensitive.
                if (content.Contains(RebexTerminal.tminfo.Prompt))
                {
                    this.bPromptConditionMet = true;
                }
            }
        }

        /// <summary>
        /// Re-checks the blank screen condition when the screen is cleared.
        /// </summary>
        public void dlg_ClearScreen()
        {
            // Acts only during a blank-screen wait. For other wait kinds a screen clear is ignored
            // here.
            if (RebexTerminal.tminfo.WaitFor == WaitFors.BlankScreen)
            {
                Wait_BlankScreen(this, e);
            }
        }

        /// <summary>
        /// Wait's a specified duration of time for a condition to be met.
        /// </summary>
        public bool WaitProcess(IRuntimeContext context)
        {
            int millisecondpassed = 0;

            // The timeout is converted to milliseconds from the value and unit in tminfo.
            int waitPeriod = BaseConstruct.ConvertMeasure(RebexTerminal.tminfo.Timeout, RebexTerminal.tminfo.Measure, context);
            // Polls every 50 ms. A 1000 ms timeout gives at most 20 passes, so the timing has 50
            // ms granularity and leaves out the time spent pumping messages.
            while (millisecondpassed < waitPeriod)
            {
                //If the prompt condition in met or the activity is aborted then we breakout of the loop
                if (bPromptConditionMet || context.IsTaskAborting)
                {
                    // Meeting the condition or aborting the task ends the loop after the current
                    // pass. It still sleeps and pumps once more before leaving.
                    millisecondpassed = waitPeriod;
                }
                Thread.Sleep(50);
                millisecondpassed += 50;
                context.PumpMessages();
                DlgNullCheck(context);
                
            }
            // An abort also ends here with the flag unset, so it is reported as a timeout failure
            // for the current wait kind.
            if (bPromptConditionMet == false)
            {
                switch (RebexTerminal.tminfo.WaitFor)
                {
                    case WaitFors.DefaultPrompt:
                        throw new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound);
                    case WaitFors.TextAppear:
                        throw new ActivityException(TerminalErrors.TextArrive, R.ErrorTextArrive);
                    case WaitFors.TextDisappear:
                        throw new ActivityException(TerminalErrors.TextArrive, R.ErrorTextArrive);
                    case WaitFors.ScreenContainText:
                        throw new ActivityException(TerminalErrors.TextArrive, R.ErrorTextArrive);
                    case WaitFors.BlankScreen:
                        throw new ActivityException(TerminalErrors.TextArrive, R.ErrorTextArrive);
                    case WaitFors.CursorMovedto:
                        throw new ActivityException(TerminalErrors.TextArrive, R.ErrorTextArrive); 
                    case WaitFors.CursorMovedOutof:
                        throw new ActivityException(TerminalErrors.TextArrive, R.ErrorTextArrive);
                    // Reached only for a WaitFor value not listed above; Wait then throws
                    // TextArrive itself.
                    default:
                        return false;
                }
            }
            // Resets the flag so a later WaitProcess on this client does not return at once.
            this.bPromptConditionMet = false;      
            return true;           
        }

        /// <summary>
        /// Called on every polling pass, so losing the dialog reference during a wait throws
        /// SessionNotFound.
        /// </summary>
        public void DlgNullCheck(IRuntimeContext context)
        {
            if (this.RebexTerminal == null)
            {
                throw new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound);
            }
        }
    }
}
