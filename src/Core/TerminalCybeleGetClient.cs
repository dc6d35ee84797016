/*
 * Reads text from a connected Cybele terminal session into TerminalInfo.text. The constructor
 * copies the text type and the line, row and column bounds from the TerminalConstruct onto the
 * shared dialog. GetText dispatches on the type to helpers that turn rows and columns into linear
 * screen positions (row times the column count plus column) and read them with the display's
 * GetText, end inclusive. History is read from the telnet object's history rather than from the
 * screen.
 */
using System;
using System.Linq;
using System.Text;

using BelveNex.Plugins;
using BelveNex.Plugins.Terminal.Constructs;
using BelveNex.Plugins.Terminal.UI;
using BelveNex.Resources.Plugins.Terminal;
namespace BelveNex.Plugins.Terminal.Core
{
    using Cybele.TNBridge;
    using System.Windows.Forms;

    public class TerminalCybeleGetClient : TerminalClient
    {
        public TerminalCybeleGetClient(TerminalConstruct arg, CybeleTerminalDialog dlg)
        {
            CybeleTerminal = dlg;

            CybeleTerminal.TerminalInfo.GetTextType = arg.GetTextType;
            CybeleTerminal.TerminalInfo.sline = arg.sline;
            CybeleTerminal.TerminalInfo.brow = arg.brow;
            CybeleTerminal.TerminalInfo.erow = arg.erow;
            CybeleTerminal.TerminalInfo.bcol = arg.bcol;
            CybeleTerminal.TerminalInfo.ecol = arg.ecol;
        }

        #region "Get Text Action"
        public void GetText(IRuntimeContext context)
        {
            CybeleTerminal.Emulator.Display.Refresh();

            try
            {
                switch (CybeleTerminal.TerminalInfo.GetTextType)
                {
                    case GetTextTypes.CurrentLine:
                        // The cursor field's row is treated as 1-based, like sline, and moved to
                        // 0-based before reading; a row of 0 stays 0.
                        int currentRow = CybeleTerminal.Iobj.HostFields.CursorField.Row;
                        if (currentRow > 0) currentRow--;
                        CybeleTerminal.TerminalInfo.text = GetRowText(currentRow);
                        break;
                    case GetTextTypes.EntireScreen:
                        CybeleTerminal.TerminalInfo.text = GetEntireScreenText();
                        break;
                    case GetTextTypes.SpecificLine:
                        int row = CybeleTerminal.TerminalInfo.sline;
                        if (row > 0) row--;
                        CybeleTerminal.TerminalInfo.text = GetRowText(row);
                        break;
                    case GetTextTypes.Range:
                        CybeleTerminal.TerminalInfo.text = GetRangeText();
                        break;
                    case GetTextTypes.History:
                        CybeleTerminal.TerminalInfo.text = GetEntireHistory();
                        break;
                }
            }
            catch (ActivityException)
            {
                // ActivityException from the helpers, such as InvalidRange, passes through
                // unchanged. Any other exception becomes a generic GetText error.
                throw;
            }
            catch
            {
                throw new ActivityException(
                    TerminalErrors.GetText, R.ErrorGetText);
            }
        }

        /// <summary>
        /// Get the text from a specific row(line)
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private string GetRowText(int row)
        {
            // Positions run across the screen row by row. With 80 columns, row 2 (0-based) reads
            // positions 160 through 239.
            int totalColumns = CybeleTerminal.Iobj.Cols;
            int startColumn = row * totalColumns;
            int endColumn = startColumn + (totalColumns - 1);
            return CybeleTerminal.Emulator.Display.GetText(startColumn, endColumn);
        }

        /// <summary>
        /// Get the whole screen's text
        /// </summary>
        /// <returns></returns>
        private string GetEntireScreenText()
        {
            StringBuilder buffer = new StringBuilder();
            int totalRows = CybeleTerminal.Iobj.Rows;
            int totalColumns = CybeleTerminal.Iobj.Cols;
            for (int i = 0; i < totalRows; i++)
            {
                int startColumn = i * totalColumns;
                int endColumn = startColumn + (totalColumns - 1);
                buffer.AppendLine(CybeleTerminal.Emulator.Display.GetText(startColumn, endColumn));
            }
            // TrimEnd drops the final line break and trailing blanks, so empty rows at the bottom
            // of the screen leave nothing in the result.
            return buffer.ToString().TrimEnd();
        }

        /// <summary>
        /// Get the text from a specefied region
        /// </summary>
        /// <returns></returns>
        private string GetRangeText()
        {
            StringBuilder buffer = new StringBuilder();
            // Rows are 1-based and converted below. bcol and ecol are used unchanged as 0-based
            // column offsets within a row.
            int row = CybeleTerminal.TerminalInfo.brow;
            int endRow = CybeleTerminal.TerminalInfo.erow;
            int startColumn = CybeleTerminal.TerminalInfo.bcol;
            int endColumn = CybeleTerminal.TerminalInfo.ecol;
            int totalColumns = CybeleTerminal.Iobj.Cols;
            int totalRows = CybeleTerminal.Iobj.Rows;

            if (row > 0) row--;
            if (endRow > 0) endRow--;

            // A row equal to totalRows is one past the last 0-based row, so it is rejected too.
            if (row >= totalRows || endRow >= totalRows)
            {
                throw new ActivityException(
                    TerminalErrors.InvalidRange, R.ErrorInvalidRange);
            }
            else if (startColumn > totalColumns || endColumn > totalColumns)
            {
                throw new ActivityException(
                    TerminalErrors.InvalidRange, R.ErrorInvalidRange);
            }

            // Across several rows, the first row runs from startColumn to its last column, middle
            // rows are read whole, and the last row runs from column 0 through endColumn. For brow
            // 2, erow 4, bcol 5 and ecol 10 on 80 columns, this reads positions 85-159, 160-239
            // and 240-250, joined by line breaks.
            if (endRow > row)
            {
                buffer.AppendLine(GetStartRow(row, startColumn, totalColumns));
                for (int i = row + 1; i < endRow; i++)
                {
                    buffer.AppendLine(GetRowText(i));
                }
                buffer.Append(GetEndRow(endRow, endColumn, totalColumns));
            }
            else if (row == endRow)
            {
                // On a single row, equal begin and end columns give the one character there.
                if (endColumn >= startColumn)
                {
                    int start = (row * totalColumns) + startColumn;
                    int end = start + (endColumn - startColumn);
                    buffer.Append(CybeleTerminal.Emulator.Display.GetText(start, end));
                }
            }
            else
            {
                // Only an end row before the start row is an error. A reversed column pair on a
                // single row returns an empty string instead.
                throw new ActivityException(TerminalErrors.InvalidRange,
                    R.ErrorInvalidRange);
            }

            return buffer.ToString();
        }

        private string GetStartRow(int row, int startColumn, int totalColumns)
        {
            int start = (row * totalColumns) + startColumn;
            // The end position is the last column of the row, inclusive. With 80 columns and
            // startColumn 5 on row 0, this reads positions 5 to 79.
            int end = start + (totalColumns - 1 - startColumn);
            return CybeleTerminal.Emulator.Display.GetText(start, end);
        }

        private string GetEndRow(int row, int endColumn, int totalColumns)
        {
            // Reads from column 0 of the row through endColumn inclusive, giving endColumn+1
            // characters.
            int start = row * totalColumns;
            int end = start + endColumn;
            return CybeleTerminal.Emulator.Display.GetText(start, end);
        }

        /// <summary>
        /// Each history entry is a batch of fields, and each field's Data goes on its own line. The
        /// trailing line break is trimmed. The number of entries is capped through MaxHistoryCount,
        /// which Init in the connection client sets.
        /// </summary>
        private string GetEntireHistory()
        {
            StringBuilder data = new StringBuilder();
            for (int i = 0; i < CybeleTerminal.Iobj.HistoryCount; ++i)
            {
                var batchFields = CybeleTerminal.Iobj.History(i);
                for (int j = 0; j < batchFields.Count; ++j)
                {
                    var field = batchFields[j];
                    data.AppendLine(field.Data);
                }
            }

            return data.ToString().TrimEnd();
        }
        #endregion
    }
}
