using System;
using System.Text;
using BelveNex.Resources.Plugins;

namespace BelveNex.Plugins.Terminal.Binders.Terminal
{
    /// <summary>
    /// Binder class for the Wait For activity.
    /// </summary>
    public class WaitForBinder : GenericBinder
    {
        #region Constants
        private const string ParamWaitFor = "TYPE";
        private const string ParambTextisre = "USERE";
        private const string ParambCaseSensitive = "USECASE";
        private const string ParamTimeOut = "TIMEOUT";
        private const string ParamTimeUnit = "MEASURE";
        private const string ParamCursorRow = "ROW";
        private const string ParamCursorCol = "COLUMN";
        private const string ParamVariable = "FOUNDTEXTVARIABLE";
        private const string ParamScope = "SCOPE";
        /// <summary>
        /// Unlike the other keys this one is mixed case, and it also serves as the property change
        /// name in Text.
        /// </summary>
        private const string ParamText = "Text";
        private const string ParamSession = "SESSION";
        private const string ndef = "0";
        /// <summary>
        /// The wait timeout defaults to "5000", unlike the send-text prompt timeout of "10000".
        /// </summary>
        private const string todef = "5000";
        private const string redef = "";
        private const string csdef = "";
        private const TimeUnits tudef = TimeUnits.milliseconds;

        #endregion

        //Fields Only
        private string _text;
        private WaitFors _WaitFor;
        private bool _bchbTextisre;
        private bool _bchbCaseSensitive;
        private string _TimeOut;
        private TimeUnits _TimeUnit;
        private string _Variable;
        private WaitScopes _Scope;
        private string _CursorRow;
        private string _CursorColumn;
        private bool _IsText;
        private bool _IsCursor;
        //Properties Only

        /// <summary>
        /// Gets or sets the text value.
        /// </summary>
        /// <value>The text value.</value>
        public string Text
        {
            get
            {
                return this._text;
            }
            set
            {
                this._text = value;
                RaisePropertyChanged(ParamText);
            }
        }

        /// <summary>
        /// Gets or sets the wait for type.
        /// </summary>
        /// <value>The wait for type.</value>
        public WaitFors WaitFor
        {
            get
            {
                return _WaitFor;
            }
            set
            {
                _WaitFor = value;
                // IsText and IsCursor let the designer show only the inputs the chosen condition
                // uses; they are never both true.
                if ((_WaitFor == WaitFors.TextAppear) || (_WaitFor == WaitFors.TextDisappear))
                {
                    IsText = true;
                }
                else
                {
                    IsText = false;
                }
                if ((_WaitFor == WaitFors.CursorMovedOutof) || (_WaitFor == WaitFors.CursorMovedto))
                {
                    IsCursor = true;
                }
                else
                {
                    IsCursor = false;
                }
                this.RaisePropertyChanged("WaitFor");
            }
        }

        /// <summary>
        /// Gets or sets the bchb textisre.
        /// </summary>
        /// <value>The bchb textisre.</value>
        public bool bchbTextisre
        {
            get
            {
                return _bchbTextisre;
            }
            set
            {
                this._bchbTextisre = value;
                this.RaisePropertyChanged("bchbTextisre");
            }
        }
        /// <summary>
        /// Gets or sets the bchb case sensitive.
        /// </summary>
        /// <value>The bchb case sensitive.</value>
        public bool bchbCaseSensitive
        {
            get
            {
                return _bchbCaseSensitive;
            }
            set
            {
                this._bchbCaseSensitive = value;
                this.RaisePropertyChanged("bchbCaseSensitive");
            }
        }

        /// <summary>
        /// Gets or sets the time out.
        /// </summary>
        /// <value>The time out.</value>
        public string Timeout
        {
            get
            {
                return _TimeOut;
            }
            set
            {
                _TimeOut = value;
                this.RaisePropertyChanged("Timeout");
            }
        }

        /// <summary>
        /// Gets or sets the time unit.
        /// </summary>
        /// <value>The time unit.</value>
        public TimeUnits TimeUnit
        {
            get
            {
                return _TimeUnit;
            }
            set
            {
                _TimeUnit = value;
                this.RaisePropertyChanged("TimeUnit");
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
        /// Gets or sets the scope.
        /// </summary>
        /// <value>The scope.</value>
        public WaitScopes Scope
        {
            get
            {
                return _Scope;
            }
            set
            {
                _Scope = value;
                this.RaisePropertyChanged("Scope");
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
        public string CursorColumn
        {
            get
            {
                return _CursorColumn;
            }
            set
            {
                _CursorColumn = value;
                this.RaisePropertyChanged("CursorColumn");
            }
        }
        /// <summary>
        /// Gets or sets the is text.
        /// </summary>
        /// <value>The is text.</value>
        public bool IsText
        {
            get
            {
                return _IsText;
            }
            set
            {
                _IsText = value;
                this.RaisePropertyChanged("IsText");
            }
        }
        /// <summary>
        /// Gets or sets the is cursor.
        /// </summary>
        /// <value>The is cursor.</value>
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
            SessionName = context.Info.Action.GetSessionName(p);
            // No default is given for the type, so a missing TYPE depends on GetEnum's own
            // behaviour.
            WaitFor = p.GetEnum<WaitFors>(ParamWaitFor);
            bchbTextisre = p.GetBoolean(ParambTextisre, false);
            bchbCaseSensitive = p.GetBoolean(ParambCaseSensitive, false);
            Timeout = p.GetString(ParamTimeOut, todef);
            Variable = p.GetString(ParamVariable);
            // Any scope other than NewTextScreen, including an unknown value, loads as Anywhere.
            if (p.GetEnum<WaitScopes>(ParamScope) == WaitScopes.NewTextScreen)
            {
                Scope = WaitScopes.NewTextScreen;
            }
            else
            {
                Scope = WaitScopes.Anywhere;
            }
            CursorRow = p.GetString(ParamCursorRow, ndef);
            CursorColumn = p.GetString(ParamCursorCol, ndef);
            Text = p.GetString(ParamText);
            TimeUnit = p.GetEnum<TimeUnits>(ParamTimeUnit, TimeUnits.milliseconds);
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
            // The type is always written, since Load gives it no default.
            p.Set(ParamWaitFor, WaitFor);
            // Text and match options are saved only for text conditions, so other conditions drop
            // them.
            if (WaitFor == WaitFors.TextAppear || WaitFor == WaitFors.TextDisappear)
            {
                p.Set(ParamText, Text);
                p.Set(ParambTextisre, bchbTextisre);
                p.Set(ParambCaseSensitive, bchbCaseSensitive);
            }
            // The default "5000" is left out and restored by Load; the comparison is on the string
            // as typed.
            if (Timeout != todef)
            {
                p.Set(ParamTimeOut, Timeout);
            }
            if (TimeUnit != tudef)
            {
                p.Set(ParamTimeUnit, TimeUnit);
            }
            // Cursor coordinates are saved only for cursor conditions.
            if (WaitFor == WaitFors.CursorMovedto || WaitFor == WaitFors.CursorMovedOutof)
            {
                p.Set(ParamCursorRow, CursorRow);
                p.Set(ParamCursorCol, CursorColumn);
            }
            // An empty or null variable name is not written, and loads back as whatever GetString
            // returns for a missing key.
            if (!string.IsNullOrEmpty(Variable))
            {
                p.Set(ParamVariable, Variable);
            }
            // Scope is always written, so Load never has to fall back to Anywhere for a step saved
            // here.
            p.Set(ParamScope, Scope);
        }
    }
}
