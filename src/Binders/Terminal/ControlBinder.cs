using System;
using System.Text;
using BelveNex.Plugins;
using BelveNex.Resources.Plugins;

namespace BelveNex.Plugins.Terminal.Binders.Terminal
{
    /// <summary>
    /// Binder class for the Control activity.
    /// </summary>
    public class ControlBinder : GenericBinder
    {
        #region Constants
        private const string ParamControlAction = "ACTION";
        private const string ParamCursorRow = "CURSORROW";
        private const string ParamCursorCol = "CURSORCOL";
        private const string ParamSession = "SESSION";
        /// <summary>
        /// Show terminal is the default action and is left out of the saved step.
        /// </summary>
        private const ControlActions cadef = ControlActions.ShowTerminal;
        private const string ndef = "0";
        #endregion
        private ControlActions _ControlAction;
        private string _CursorRow;
        private string _CursorCol;
        private bool _IsCursor;
        /// <summary>
        /// Gets or sets the control action.
        /// </summary>
        /// <value>The control action.</value>
        public ControlActions ControlAction
        {
            get
            {
                return _ControlAction;
            }
            set
            {
                _ControlAction = value;
                // IsCursor is true only for SetCursor, so the designer shows cursor inputs for
                // that action alone, even though GetCursor also keeps row and column.
                if (_ControlAction == ControlActions.SetCursor)
                {
                    IsCursor = true;
                }
                else
                {
                    IsCursor = false;
                }
                this.RaisePropertyChanged("ControlAction");
            }
        }

        /// <summary>
        /// Gets or sets the cursor row.
        /// </summary>
        /// <value>The cursor row.</value>
        public string CursorRow
        {
            get
            {
                return _CursorRow;
            }
            set
            {
                _CursorRow = value;
                this.RaisePropertyChanged("CursorRow");
            }
        }
        /// <summary>
        /// Gets or sets the cursor col.
        /// </summary>
        /// <value>The cursor col.</value>
        public string CursorCol
        {
            get
            {
                return _CursorCol;
            }
            set
            {
                _CursorCol = value;
                this.RaisePropertyChanged("CursorCol");
            }
        }
        /// <summary>
        /// Gets or sets if we want to use the cursor
        /// </summary>
        /// <value>The cursor state</value>
        public bool IsCursor
        {
            get
            {
                return _IsCursor;
            }
            set
            {
                _IsCursor = value;
                this.RaisePropertyChanged("IsCursor");
            }
        }
        /// <summary>
        /// Reads the Automation Markup Language (AML) Parameter (AmlParam).
        /// </summary>
        /// <param name="p">The parameter object that contains the activity data.</param>
        /// <param name="context">The context.</param>
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            // A step saved without a session falls back to the action's default session name.
            if (context.Info.Action.HasSession(p))
                SessionName = context.Info.Action.GetSessionName(p);
            else
                SessionName = context.Info.Action.DefaultSessionName;
            ControlAction = p.GetEnum<ControlActions>(ParamControlAction, cadef);
            // SetCursor fills missing coordinates with "0"; GetCursor reads them without a
            // default.
            if (ControlAction == ControlActions.SetCursor)
            {
                CursorRow = p.GetString(ParamCursorRow, ndef);
                CursorCol = p.GetString(ParamCursorCol, ndef);
            }
            else if (ControlAction == ControlActions.GetCursor)
            {
                CursorRow = p.GetString(ParamCursorRow);
                CursorCol = p.GetString(ParamCursorCol);
            }
        }

        /// <summary>
        /// Writes the contents of the activity to the Automation Markup Language (AML) Parameter.
        /// </summary>
        /// <param name="p">The parameter object in Automation Markup Language (AML).</param>
        /// <param name="context">The project context.</param>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(ParamSession, SessionName);
            if (ControlAction != cadef)
            {
                p.Set(ParamControlAction, ControlAction);
            }
            // Row and column are saved for both cursor actions and dropped for every other action.
            if (ControlAction == ControlActions.SetCursor || ControlAction == ControlActions.GetCursor)
            {
                p.Set(ParamCursorRow, CursorRow);
                p.Set(ParamCursorCol, CursorCol);
            }

        }
    }
}
