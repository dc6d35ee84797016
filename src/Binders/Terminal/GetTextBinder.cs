using System;
using System.Text;
using BelveNex.Resources.Plugins;
using BelveNex.Plugins;

namespace BelveNex.Plugins.Terminal.Binders.Terminal
{
    /// <summary>
    /// Binder class for the Get Text activity.
    /// </summary>
    public class GetTextBinder : GenericBinder
    {
        #region Constants
        private const string ParamResultvar = "RESULTVARIABLE";
        private const string ParamAction = "ACTION";
        private const string ParamBeginRow = "BEGINROW";
        private const string ParamBeginCol = "BEGINCOL";
        private const string ParamEndRow = "ENDROW";
        private const string ParamEndCol = "ENDCOL";
        private const string ParamLine = "LINE";
        private const string ParamSession = "SESSION";
        /// <summary>
        /// Entire screen is the default type, so a step saved without ACTION loads as EntireScreen.
        /// </summary>
        private const GetTextTypes gtdef = GetTextTypes.EntireScreen;
        /// <summary>
        /// Row, column and line values default to "0" when missing from the saved step.
        /// </summary>
        private const string ndef = "0";
        #endregion
        private GetTextTypes _GetTextType;
        private bool _IsSpecificLine;
        private bool _IsRange;
        private string _Variable;
        private string _Line;
        private string _BeginningRow;
        private string _BeginningColumn;
        private string _EndingRow;
        private string _EndingColumn;
        /// <summary>
        /// Gets or sets the action.
        /// </summary>
        /// <value>The action.</value>
        public GetTextTypes GetTextType
        {
            get
            {
                return _GetTextType;
            }
            set
            {
                _GetTextType = value;
                // The two flags drive which input boxes the designer shows; at most one of them is
                // true at a time.
                if (_GetTextType == GetTextTypes.SpecificLine)
                {
                    IsSpecificLine = true;
                }
                else
                {
                    IsSpecificLine = false;
                }
                if (_GetTextType == GetTextTypes.Range)
                {
                    IsRange = true;
                }
                else
                {
                    IsRange = false;
                }
                this.RaisePropertyChanged("GetTextType");
            }
        }

        /// <summary>
        /// Gets or sets if we want to use row textbox
        /// </summary>
        /// <value>The row position textbox state.</value>
        public bool IsSpecificLine
        {
            get
            {
                return _IsSpecificLine;
            }
            set
            {
                _IsSpecificLine = value;
                this.RaisePropertyChanged("IsSpecificLine");
            }
        }

        /// <summary>
        /// Gets or sets if we want to use the range textboxes.
        /// </summary>
        /// <value>The range textboxes state.</value>
        public bool IsRange
        {
            get
            {
                return _IsRange;
            }
            set
            {
                _IsRange = value;
                this.RaisePropertyChanged("IsRange");
            }
        }

        /// <summary>
        /// Gets or sets the result variable.
        /// </summary>
        /// <value>The result variable.</value>
        public string Variable
        {
            get
            {
                return _Variable;
            }
            set
            {
                this._Variable = value;
                this.RaisePropertyChanged("Variable");
            }
        }

        /// <summary>
        /// Gets or sets the line.
        /// </summary>
        /// <value>The line.</value>
        public string Line
        {
            get
            {
                return _Line;
            }
            set
            {
                _Line = value;
                this.RaisePropertyChanged("Line");
            }
        }

        /// <summary>
        /// Gets or sets the begin row.
        /// </summary>
        /// <value>The begin row.</value>
        public string BeginningRow
        {
            get
            {
                return _BeginningRow;
            }
            set
            {
                _BeginningRow = value;
                this.RaisePropertyChanged("BeginningRow");
            }
        }

        /// <summary>
        /// Gets or sets the begin col.
        /// </summary>
        /// <value>The begin col.</value>
        public string BeginningColumn
        {
            get
            {
                return _BeginningColumn;
            }
            set
            {
                _BeginningColumn = value;
                this.RaisePropertyChanged("BeginningColumn");
            }
        }

        /// <summary>
        /// Gets or sets the end row.
        /// </summary>
        /// <value>The end row.</value>
        public string EndingRow
        {
            get
            {
                return _EndingRow;
            }
            set
            {
                _EndingRow = value;
                this.RaisePropertyChanged("EndingRow");
            }
        }

        /// <summary>
        /// Gets or sets the end col.
        /// </summary>
        /// <value>The end col.</value>
        public string EndingColumn
        {
            get
            {
                return _EndingColumn;
            }
            set
            {
                _EndingColumn = value;
                this.RaisePropertyChanged("EndingColumn");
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
            SessionName = context.Info.Action.GetSessionName(p);
            Variable = p.GetString(ParamResultvar);
            // Setting the type here also updates IsSpecificLine and IsRange.
            GetTextType = p.GetEnum<GetTextTypes>(ParamAction, gtdef);
            // All coordinates are loaded whatever the type, so a step saved as Line still gets "0"
            // for the range fields.
            BeginningRow = p.GetString(ParamBeginRow, ndef);
            BeginningColumn = p.GetString(ParamBeginCol, ndef);
            EndingRow = p.GetString(ParamEndRow, ndef);
            EndingColumn = p.GetString(ParamEndCol, ndef);
            Line = p.GetString(ParamLine, ndef);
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
            p.Set(ParamResultvar, Variable);
            // The default type is left out of the saved step and restored by the default in Load.
            if (GetTextType != gtdef)
            {
                p.Set(ParamAction, GetTextType);
            }
            // Range coordinates are saved only for Range, so they are dropped when the step is
            // saved as another type.
            if (GetTextType == GetTextTypes.Range)
            {
                p.Set(ParamBeginRow, (BeginningRow));
                p.Set(ParamBeginCol, (BeginningColumn));
                p.Set(ParamEndRow, (EndingRow));
                p.Set(ParamEndCol, (EndingColumn));
            }
            // The line number is saved only for SpecificLine; other types lose it on save.
            if (GetTextType == GetTextTypes.SpecificLine)
            {
                p.Set(ParamLine, (Line));
            }

        }
    }
}
