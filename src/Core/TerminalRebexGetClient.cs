/*
 * Reads text from the screen of an existing terminal dialog into tminfo.text in one of five ways,
 * chosen by the get-text type. The constructor copies the type and the one-based line and range
 * bounds from the construct into the dialog's shared tminfo. GetText turns each single-area
 * request into a zero-based row, column, width and height in tminfo and reads it with
 * GetDlgRegionText. Multi-row ranges go through GetRange, and the scrollback goes through
 * GetDlgEntireHistory. The three readers join lines differently: a newline after each line, a
 * carriage return between lines, or a carriage return before each line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Rebex.TerminalEmulation;
using Rebex.Net;
using BelveNex.Resources.Plugins.Terminal;
using BelveNex.Plugins.Terminal.Constructs;
using BelveNex.Plugins.Terminal.UI;

namespace BelveNex.Plugins.Terminal.Core
{
    public class TerminalRebexGetClient : TerminalClient
    {

        #region Constructors

        //----------------------------------------------------------------------------
        // Constructor (Get Text)
        //----------------------------------------------------------------------------
        public TerminalRebexGetClient(TerminalConstruct arg, RebexTerminalDialog dlg)
        {
            RebexTerminal = dlg;
            // These values are written into the dialog's tminfo, so they stay on the dialog after
            // this call.
            RebexTerminal.tminfo.GetTextType = arg.GetTextType;
            RebexTerminal.tminfo.sline = arg.sline;
            RebexTerminal.tminfo.brow = arg.brow;
            RebexTerminal.tminfo.erow = arg.erow;
            RebexTerminal.tminfo.bcol = arg.bcol;
            RebexTerminal.tminfo.ecol = arg.ecol;
        }

        #endregion

        #region Specific Implementation

        //----------------------------------------------------------------------------
        // Get Text
        //----------------------------------------------------------------------------
        public void GetText(IRuntimeContext context)
        {
            //--Check RebexTerminalDialog is closed or not
            if (RebexTerminal == null)
            {
                throw new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound);
            }

            //--Get Text types
            switch (RebexTerminal.tminfo.GetTextType)
            {
                case GetTextTypes.CurrentLine:
                    // CursorTop is the cursor's current row, so the line read follows wherever the
                    // cursor is.
                    RebexTerminal.tminfo.row = RebexTerminal.TerminalRuntimeUI.Screen.CursorTop;
                    RebexTerminal.tminfo.col = 0;
                    RebexTerminal.tminfo.width = RebexTerminal.TerminalRuntimeUI.Screen.Columns;
                    RebexTerminal.tminfo.height = 1;
                    GetDlgRegionText(context);
                    break;

                case GetTextTypes.EntireScreen:
                    RebexTerminal.tminfo.row = 0;				        //entire screen
                    RebexTerminal.tminfo.col = 0;
                    RebexTerminal.tminfo.width = RebexTerminal.TerminalRuntimeUI.Screen.Columns;
                    // The width and height span the whole screen; e.g. an 80 by 24 screen gives
                    // one region of 80 columns and 24 rows.
                    RebexTerminal.tminfo.height = RebexTerminal.TerminalRuntimeUI.Screen.Rows;
                    GetDlgRegionText(context);
                    break;

                case GetTextTypes.SpecificLine:
                    // The specific line is one-based, as in the range case; a value of 0 is kept and
                    // reads the first line, the same as 1.
                    RebexTerminal.tminfo.row = RebexTerminal.tminfo.sline > 0 ? RebexTerminal.tminfo.sline - 1 : RebexTerminal.tminfo.sline;
                    RebexTerminal.tminfo.col = 0;
                    RebexTerminal.tminfo.width = RebexTerminal.TerminalRuntimeUI.Screen.Columns;
                    RebexTerminal.tminfo.height = 1;
                    GetDlgRegionText(context);
                    break;

                case GetTextTypes.Range:
                    // Ranges ignore the region fields in tminfo and compute their own coordinates.
                    GetRange(context);
                    break;

                case GetTextTypes.History:
                    try
                    {
                        // Any failure while capturing or reading the history is reported as a
                        // get-text error.
                        GetDlgEntireHistory(context);
                    }
                    catch
                    {
                        throw new ActivityException(TerminalErrors.GetText, R.ErrorGetText);
                    }
                    break;

                default:
                    break;
            }
        }

        //----------------------------------------------------------------------------
        // Get Dialog Region Text
        //----------------------------------------------------------------------------
        public void GetDlgRegionText(IRuntimeContext context)
        {
            string[] content = null;
            try
            {
                // GetRegionText takes column, row, width and height, and any failure is reported
                // as an invalid-range error.
                content = RebexTerminal.TerminalRuntimeUI.Screen.GetRegionText(RebexTerminal.tminfo.col, RebexTerminal.tminfo.row, RebexTerminal.tminfo.width, RebexTerminal.tminfo.height);
            }
            catch
            {
                throw new ActivityException(TerminalErrors.InvalidRange, R.ErrorInvalidRange);
            }
            if (content != null)
            {
                SaveContent(content, context);
            }
            context.PumpMessages();
        }

        //----------------------------------------------------------------------------
        // Preserve contents in TerminalRebexGetClient
        //----------------------------------------------------------------------------
        void SaveContent(String[] content, IRuntimeContext context)
        {
            // Each line loses its trailing spaces and is followed by AppendLine's newline, so the
            // text ends with a newline too. E.g. the lines "ab  " and "c" give ab, newline, c,
            // newline.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            foreach (string line in content)
                sb.AppendLine(line.TrimEnd());
            RebexTerminal.tminfo.text = sb.ToString();
        }

        //----------------------------------------------------------------------------
        // Cut Range
        //----------------------------------------------------------------------------
        private void GetRange(IRuntimeContext context)
        {
            // The bounds in tminfo are one-based and inclusive. They become a zero-based start and
            // an inclusive width, e.g. bcol 5 and ecol 10 give col 4 and width 6.
            int row = RebexTerminal.tminfo.brow - 1;	//Range (specific coordinate)
            int col = RebexTerminal.tminfo.bcol - 1;
            int width = RebexTerminal.tminfo.ecol - RebexTerminal.tminfo.bcol + 1;
            int height = RebexTerminal.tminfo.erow - RebexTerminal.tminfo.brow;

            String[] content = null;
            String[] maincont = null;
            // A single-row range reads exactly bcol to ecol of that row; e.g. brow and erow of 3
            // read row index 2.
            if (RebexTerminal.tminfo.brow == RebexTerminal.tminfo.erow)
            {
                try
                {
                    maincont = RebexTerminal.TerminalRuntimeUI.Screen.GetRegionText(col, row, width, 1);
                }
                catch
                {
                    throw new ActivityException(TerminalErrors.InvalidRange, R.ErrorInvalidRange);
                }
            }
            else
            {
                try
                {
                    List<String> lstCont = new List<String>();
                    // Rows are walked one-based, and each read shifts the row down by one. If erow
                    // is below brow the loop does not run and the result is empty text.
                    for (Int32 i = RebexTerminal.tminfo.brow; i <= RebexTerminal.tminfo.erow; i++)
                    {
                        // Multi-row ranges run from bcol to the line end on the first row, whole
                        // lines in between, and up to ecol on the last row, over the screen's width.
                        if (i == RebexTerminal.tminfo.brow)
                        {
                            // With 80 columns and bcol 5, the first row is read from index 4 for
                            // 76 cells, which reaches the last column.
                            content = RebexTerminal.TerminalRuntimeUI.Screen.GetRegionText(col, (i - 1), (RebexTerminal.TerminalRuntimeUI.Screen.Columns - RebexTerminal.tminfo.bcol + 1), 1);
                        }
                        else if (i == RebexTerminal.tminfo.erow)
                        {
                            // The last row starts at column 0 and reads ecol cells, e.g. ecol 10
                            // covers indexes 0 through 9.
                            content = RebexTerminal.TerminalRuntimeUI.Screen.GetRegionText(0, (i - 1), (RebexTerminal.tminfo.ecol), 1);
                        }
                        else
                        {
                            content = RebexTerminal.TerminalRuntimeUI.Screen.GetRegionText(0, (i - 1), RebexTerminal.TerminalRuntimeUI.Screen.Columns, 1);
                        }
                        // Only the first returned line is used, because each read asks for a
                        // single row.
                        lstCont.Add(content[0].TrimEnd());
                    }
                    maincont = lstCont.ToArray();
                }
                catch
                {
                    throw new ActivityException(TerminalErrors.InvalidRange, R.ErrorInvalidRange);
                }
            }

            string str = string.Empty;
            // Lines are joined with a single carriage return and no trailing one, e.g. ab and cd
            // give ab, CR, cd.
            if (maincont != null)
            {
                Int32 iCnt = 0;
                foreach (string line in maincont)
                {
                    iCnt++;
                    str += line.TrimEnd();
                    if (iCnt != maincont.Length)
                    {
                        str += "\r";
                    }
                }
            }
            RebexTerminal.tminfo.text = str;
            context.PumpMessages();
        }

        //----------------------------------------------------------------------------
        // Get Dialog Entire History
        //----------------------------------------------------------------------------
        public void GetDlgEntireHistory(IRuntimeContext context)
        {
            // Saving as plain text with IncludeEntireHistory captures the scrollback as well as
            // the visible screen. The stream is rewound before it is read.
            MemoryStream ms = new MemoryStream();
            RebexTerminal.TerminalRuntimeUI.Save(ms, TerminalCaptureFormat.PlainText, TerminalCaptureOptions.IncludeEntireHistory);
            ms.Position = 0;
            List<String> lstTxt = new List<String>();

            using (StreamReader reader = new StreamReader(ms))
            {
                // Lines are read until ReadLine returns null at the end of the stream, and each
                // has its trailing spaces removed.
                string input = reader.ReadLine();
                while (input != null)
                {
                    lstTxt.Add(input.TrimEnd());
                    input = reader.ReadLine();
                }
            }

            if (lstTxt != null)
            {
                string strTxt = string.Empty;
                foreach (string line in lstTxt)
                {
                    // Each line is preceded, not followed, by a carriage return, so the text
                    // starts with one. E.g. lines a and b give CR, a, CR, b, and an empty history
                    // gives an empty string.
                    strTxt += "\r" + line;
                }
                RebexTerminal.tminfo.text = strTxt;
            }
        }
        #endregion
    }
}
