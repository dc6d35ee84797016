/*
 * Runs one display or cursor action on an existing terminal dialog. The constructor copies the
 * requested action and cursor position into the dialog's shared tminfo, and Control then
 * dispatches on that action. Showing and hiding also update the stored show flag, while screen and
 * cursor operations turn any failure into a session-not-found error.
 */
using System.Windows;
using System.Windows.Controls;
using Rebex.TerminalEmulation;
using Rebex.Net;
using BelveNex.Resources.Plugins.Terminal;
using BelveNex.Plugins.Terminal.Constructs;
using BelveNex.Plugins.Terminal.UI;

namespace BelveNex.Plugins.Terminal.Core
{
    public class TerminalRebexControlClient : TerminalClient
    {
        #region Constructors

        //----------------------------------------------------------------------------
        // Constructor (Control Terminal)
        //----------------------------------------------------------------------------
        public TerminalRebexControlClient(TerminalConstruct arg, RebexTerminalDialog dlg)
        {
            RebexTerminal = dlg;
            // These values overwrite the dialog's tminfo, so they stay there for any later client
            // that reads the same dialog.
            RebexTerminal.tminfo.ControlAction = arg.ControlAction;
            RebexTerminal.tminfo.cursorRow = arg.cursorRow;
            RebexTerminal.tminfo.cursorCol = arg.cursorCol;
        }

        #endregion

        #region Specific Implementation

        //----------------------------------------------------------------------------
        // Control
        //----------------------------------------------------------------------------
        public void Control(IRuntimeContext context)
        {
            switch (RebexTerminal.tminfo.ControlAction)
            {
                case ControlActions.ShowTerminal:
                    // The stored flag is updated before the window is touched, so it changes even
                    // when Show fails.
                    RebexTerminal.tminfo.bShowTerminal = true;

                    RebexTerminal.Visibility = Visibility.Visible;
                    try
                    {
                        // Show is called after the dialog is made visible, which undoes a collapse
                        // done by Connect or HideTerminal.
                        RebexTerminal.Show();
                    }
                    catch
                    {
                        throw new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound);
                    }
                    break;

                case ControlActions.HideTerminal:
                    RebexTerminal.tminfo.bShowTerminal = false;

                    // Hiding only collapses the window; the bound session is left as it is.
                    RebexTerminal.Visibility = Visibility.Collapsed;
                    break;

                case ControlActions.ClearTerminal:
                    try
                    {
                        RebexTerminal.TerminalRuntimeUI.Screen.Clear();
                    }
                    catch
                    {
                        throw new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound);
                    }
                    break;

                case ControlActions.SetCursor:
                    try
                    {
                        // SetCursorPosition takes the column first and then the row, and the
                        // stored values are passed with no conversion.
                        RebexTerminal.TerminalRuntimeUI.Screen.SetCursorPosition(RebexTerminal.tminfo.cursorCol, RebexTerminal.tminfo.cursorRow);
                    }
                    catch 
                    {
                        throw new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound);
                    }
                    break;

                case ControlActions.GetCursor:
                    try
                    {
                        // The dialog reads the coordinate itself; this method returns nothing.
                        RebexTerminal.GetCoordinate();
                    }
                    catch
                    {
                        throw new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound);
                    }
                    break;

                // An unknown action does nothing.
                default:
                    break;
            }
        }

        #endregion
    }
}
