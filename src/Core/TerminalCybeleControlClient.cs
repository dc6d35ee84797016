/*
 * Runs one control action against an existing Cybele terminal session held in a
 * CybeleTerminalDialog. The constructor copies the requested action and cursor coordinates from
 * the TerminalConstruct into the dialog's shared TerminalInfo. Control then reads them back and
 * dispatches on the action. Any failure while showing, clearing, setting or reading the cursor
 * closes the dialog and reports the session as not found.
 */
using System.Windows;
using BelveNex.Plugins;
using BelveNex.Plugins.Terminal.Constructs;
using BelveNex.Plugins.Terminal.UI;
using BelveNex.Resources.Plugins.Terminal;

namespace BelveNex.Plugins.Terminal.Core
{
    using Cybele.TNBridge;
    using System.Windows.Forms;

    public class TerminalCybeleControlClient : TerminalClient
    {
        public TerminalCybeleControlClient(TerminalConstruct arg, CybeleTerminalDialog dlg)
        {
            CybeleTerminal = dlg;

            // These assignments overwrite the values a previous control action stored in the same
            // dialog's TerminalInfo.
            CybeleTerminal.TerminalInfo.ControlAction = arg.ControlAction;
            CybeleTerminal.TerminalInfo.cursorRow = arg.cursorRow;
            CybeleTerminal.TerminalInfo.cursorCol = arg.cursorCol;
        }

        public void Control(IRuntimeContext context)
        {
            // A missing dialog is reported with the same SessionNotFound error used for the
            // failures below.
            if (CybeleTerminal == null)
            {
                throw new ActivityException(TerminalErrors.SessionNotFound,
                    R.ErrorSessionNotFound);
            }

            // Action values other than the five cases listed fall through without any effect,
            // because the switch has no default.
            switch (CybeleTerminal.TerminalInfo.ControlAction)
            {
                case ControlActions.ShowTerminal:
                    // bShowTerminal is updated along with the window, so Connect and later actions
                    // see the setting that matches its state.
                    CybeleTerminal.TerminalInfo.bShowTerminal = true;
                    CybeleTerminal.Visibility = Visibility.Visible;
                    try
                    {
                        CybeleTerminal.Show();
                    }
                    catch
                    {
                        // On failure the dialog is closed first, then the error is raised. The
                        // other cases follow the same pattern.
                        CybeleTerminal.Close();
                        throw new ActivityException(TerminalErrors.SessionNotFound,
                    R.ErrorSessionNotFound);
                    }
                    break;
                case ControlActions.HideTerminal:
                    CybeleTerminal.TerminalInfo.bShowTerminal = false;
                    CybeleTerminal.Visibility = Visibility.Hidden;
                    break;
                case ControlActions.ClearTerminal:
                    try
                    {
                        CybeleTerminal.Iobj.PressAndWait("Clear");
                    }
                    catch
                    {
                        CybeleTerminal.Close();
                        throw new ActivityException(TerminalErrors.SessionNotFound,
                    R.ErrorSessionNotFound);
                    }
                    break;
                case ControlActions.SetCursor:
                    try
                    {
                        // Row and column are treated as 1-based and turned into a 0-based linear
                        // screen position, and 0 is left as 0. With 80 columns, row 3 column 10
                        // becomes 2*80+9 = 169.
                        int row = CybeleTerminal.TerminalInfo.cursorRow;
                        int col = CybeleTerminal.TerminalInfo.cursorCol;
                        if (row > 0) row--;
                        if (col > 0) col--;
                        int totalColumns = CybeleTerminal.Iobj.Cols;
                        CybeleTerminal.Emulator.Display.CursorPos =
                            (row * totalColumns) + col;
                    }
                    catch
                    {
                        CybeleTerminal.Close();
                        throw new ActivityException(TerminalErrors.SessionNotFound,
                    R.ErrorSessionNotFound);
                    }
                    break;
                case ControlActions.GetCursor:
                    try
                    {
                        CybeleTerminal.GetCoordinate();
                    }
                    catch
                    {
                        CybeleTerminal.Close();
                        throw new ActivityException(TerminalErrors.SessionNotFound,
                    R.ErrorSessionNotFound);
                    }
                    break;
            }
        }
    }
}
