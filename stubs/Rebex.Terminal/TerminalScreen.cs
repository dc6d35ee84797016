// Stand-in for the Rebex terminal library: the screen of a text terminal in its plainest form.
// Printable characters, CR, LF, BS and TAB, lines scrolled off the top kept in a history, and the ANSI
// sequences for cursor position and erase (ESC[r;cH, ESC[J, ESC[K); other escape sequences are skipped.
using System;
using System.Collections.Generic;
using System.Text;

namespace Rebex.TerminalEmulation
{
    public class TerminalScreen
    {
        private enum State { Text, Escape, EscapeArgument, Csi, Osc }

        /// <summary>
        /// Each cell holds only its character; this stub keeps no colors or text attributes, which
        /// the Rebex screen stores for each cell.
        /// </summary>
        private readonly char[][] cells;
        private readonly List<string> history = new List<string>();
        private readonly StringBuilder csi = new StringBuilder();
        private State state;
        private int left;
        private int top;

        public TerminalScreen(int columns, int rows)
        {
            cells = new char[rows][];
            for (int row = 0; row < rows; row++)
                cells[row] = NewLine(columns);
            Columns = columns;
            Rows = rows;
        }

        public int Columns { get; private set; }
        public int Rows { get; private set; }

        /// <summary>The cursor's column, counted from 0.</summary>
        public int CursorLeft
        {
            get { lock (cells) return left; }
        }

        /// <summary>The cursor's row, counted from 0.</summary>
        public int CursorTop
        {
            get { lock (cells) return top; }
        }

        private static char[] NewLine(int columns)
        {
            char[] line = new char[columns];
            for (int i = 0; i < columns; i++) line[i] = ' ';
            return line;
        }

        /// <summary>The text of a region, one string a row, each <paramref name="width"/> long.</summary>
        public string[] GetRegionText(int column, int row, int width, int height)
        {
            if (column < 0 || row < 0 || width < 0 || height < 0 || column + width > Columns || row + height > Rows)
                throw new ArgumentOutOfRangeException(null, "The region lies outside the screen.");
            lock (cells)
            {
                string[] text = new string[height];
                for (int i = 0; i < height; i++)
                    text[i] = new string(cells[row + i], column, width);
                return text;
            }
        }

        public void Clear()
        {
            lock (cells)
            {
                Erase(0, 0, Rows - 1, Columns - 1);
                left = top = 0;
            }
        }

        public void SetCursorPosition(int column, int row)
        {
            if (column < 0 || column >= Columns || row < 0 || row >= Rows)
                throw new ArgumentOutOfRangeException(null, "The position lies outside the screen.");
            lock (cells)
            {
                left = column;
                top = row;
            }
        }

        /// <summary>The scrolled-off lines, oldest first, then the screen's rows.</summary>
        internal List<string> GetLines(bool withHistory)
        {
            lock (cells)
            {
                var lines = new List<string>();
                if (withHistory) lines.AddRange(history);
                foreach (char[] line in cells) lines.Add(new string(line));
                return lines;
            }
        }

        /// <summary>Shows text that came from the server.</summary>
        internal void Write(string text)
        {
            lock (cells)
            {
                foreach (char c in text) Write(c);
            }
        }

        private void Write(char c)
        {
            switch (state)
            {
                case State.Escape:
                    if (c == '[') { csi.Clear(); state = State.Csi; }
                    else if (c == ']') state = State.Osc;
                    else if (c == '(' || c == ')' || c == '#') state = State.EscapeArgument;
                    else state = State.Text;
                    return;
                case State.EscapeArgument:
                    state = State.Text;
                    return;
                case State.Osc:
                    // An operating system command ends with BEL or ESC \.
                    if (c == '\a') state = State.Text;
                    else if (c == '\x1b') state = State.Escape;
                    return;
                case State.Csi:
                    if (c >= '@' && c <= '~') { state = State.Text; Command(c, csi.ToString()); }
                    else csi.Append(c);
                    return;
            }
            switch (c)
            {
                case '\x1b': state = State.Escape; break;
                case '\r': left = 0; break;
                case '\n': LineFeed(); break;
                case '\b': if (left > 0) left--; break;
                case '\t': left = Math.Min(Columns - 1, (left / 8 + 1) * 8); break;
                default:
                    if (c < ' ' || c == '\x7f') break;
                    if (left >= Columns) { left = 0; LineFeed(); }
                    cells[top][left++] = c;
                    break;
            }
        }

        private void LineFeed()
        {
            if (top < Rows - 1) { top++; return; }
            history.Add(new string(cells[0]));
            for (int row = 1; row < Rows; row++) cells[row - 1] = cells[row];
            cells[Rows - 1] = NewLine(Columns);
        }

        private void Command(char final, string arguments)
        {
            string[] parts = arguments.Split(';');
            int first = Argument(parts, 0);
            switch (final)
            {
                case 'H':
                case 'f':
                    top = Math.Min(Rows, Math.Max(1, first)) - 1;
                    left = Math.Min(Columns, Math.Max(1, Argument(parts, 1))) - 1;
                    break;
                case 'J':
                    if (first == 0) Erase(top, left, Rows - 1, Columns - 1);
                    else if (first == 1) Erase(0, 0, top, Math.Min(left, Columns - 1));
                    else Erase(0, 0, Rows - 1, Columns - 1);
                    break;
                case 'K':
                    if (first == 0) Erase(top, left, top, Columns - 1);
                    else if (first == 1) Erase(top, 0, top, Math.Min(left, Columns - 1));
                    else Erase(top, 0, top, Columns - 1);
                    break;
            }
        }

        private static int Argument(string[] parts, int index)
        {
            int value;
            return index < parts.Length && int.TryParse(parts[index], out value) ? value : 0;
        }

        /// <summary>Blanks the cells from one position to another, both included, in reading order.</summary>
        private void Erase(int fromRow, int fromColumn, int toRow, int toColumn)
        {
            for (int row = fromRow; row <= toRow; row++)
            {
                int start = row == fromRow ? fromColumn : 0;
                int end = row == toRow ? toColumn : Columns - 1;
                for (int column = start; column <= end && column < Columns; column++)
                    cells[row][column] = ' ';
            }
        }
    }
}
