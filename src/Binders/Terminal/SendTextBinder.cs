using System;
using System.Text;
using BelveNex.Resources.Plugins;

namespace BelveNex.Plugins.Terminal.Binders.Terminal
{
    /// <summary>
    /// Binder class for the Send Text activity.
    /// </summary>
    public class SendTextBinder : GenericBinder
    {
        #region Constants

        private const string ParamSession = "SESSION";
        private const string ParamPromptWaitType = "WAITFORDEFAULTPROMPT";
        private const string ParamText = "TEXT";
        private const string ParamScope = "SCOPE";
        private const string ParamProtectText = "PROTECTTEXT";
        private const string ParamMeasure = "MEASURE";
        private const string ParamTimeout = "PROMPTTIMEOUT";
        /// <summary>
        /// Placeholder shown in place of protected text; Save compares Text against it to tell
        /// whether the user typed a new value.
        /// </summary>
        private const string mask = "********";
        private const PromptWaitTypes wtdef = PromptWaitTypes.DoNotWaitPrompt;
        /// <summary>
        /// Default prompt timeout, compared as a string, so "10000" is left out of the saved step
        /// while "10000.0" is written.
        /// </summary>
        private const string todef = "10000";
        private const TimeUnits mdef = TimeUnits.milliseconds;
        #endregion

        #region Fields
        private string _text = string.Empty;
        private PromptWaitTypes _PromptWaitType;
        private Scopes _Scope;
        private bool _IsTextProtected;
        private string _TempProtectedText;
        private string _Timeout;
        private TimeUnits _Measure;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the prompt wait type.
        /// </summary>
        /// <value>The prompt wait type.</value>
        public PromptWaitTypes PromptWaitType
        {
            get
            {
                return _PromptWaitType;
            }
            set
            {
                _PromptWaitType = value;
                this.RaisePropertyChanged("PromptWaitType");
            }
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>The text.</value>
        public string Text
        {
            get
            {
                return this._text;
            }
            set
            {
                this._text = value;
                this.RaisePropertyChanged("Text");
            }
        }

        /// <summary>
        /// Gets or sets the scope.
        /// </summary>
        /// <value>The scope.</value>
        public Scopes Scope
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
        /// Gets or sets if the text is protected.
        /// </summary>
        /// <value>True if text is to be protected.</value>
        public bool IsTextProtected
        {
            get
            {
                return _IsTextProtected;
            }
            set
            {
                _IsTextProtected = value;

                //if it is set to false, clear text from mask
                if (_IsTextProtected == false)
                {
                    // Only the exact mask string is cleared, so text the user typed after
                    // protection is turned off survives.
                    if (Text.Equals(mask))
                    {
                        Text = string.Empty;
                    }
                }
                this.RaisePropertyChanged("IsTextProtected");
            }
        }

        /// <summary>
        /// Gets or sets a temp value for the text.
        /// </summary>
        /// <value>The unmasked text.</value>
        public string TempProtectedText
        {
            get
            {
                return _TempProtectedText;
            }
            set
            {
                _TempProtectedText = value;
            }
        }

        /// <summary>
        /// Gets or sets the prompt timeout.
        /// </summary>
        /// <value>The prompt timeout.</value>
        public string Timeout
        {
            get
            {
                return _Timeout;
            }
            set
            {
                _Timeout = value;
                this.RaisePropertyChanged("Timeout");
            }
        }

        /// <summary>
        /// Gets or sets the time units.
        /// </summary>
        /// <value>The time units.</value>
        public TimeUnits Measure
        {
            get
            {
                return _Measure;
            }
            set
            {
                _Measure = value;
                this.RaisePropertyChanged("Measure");
            }
        }

        /// <summary>
        /// Gets the temp value for the text, throwing if it is missing.
        /// </summary>
        public string RTempProtectedText
        {
            get
            {
                // Gives a required-parameter error naming TEXT instead of passing null on to the
                // runtime.
                if (TempProtectedText == null) throw new MissingRequiredParameterException(ParamText);
                return TempProtectedText;
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Reads the Automation Markup Language (AML) Parameter (AmlParam).
        /// </summary>
        /// <param name="p">The parameter object that contains the activity data.</param>
        /// <param name="context">The context.</param>
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            PromptWaitType = p.GetEnum<PromptWaitTypes>(ParamPromptWaitType, PromptWaitTypes.DoNotWaitPrompt);
            SessionName = context.Info.Action.GetSessionName(p);
            Scope = p.GetEnum<Scopes>(ParamScope, Scopes.EntireScreen);
            // Protection is read before the text because it decides whether TEXT holds ciphertext
            // or plain text.
            IsTextProtected = p.GetBoolean(ParamProtectText, false);
            if (IsTextProtected == true)
            {
                // Protected text that is missing is ignored, so Text and TempProtectedText keep
                // their previous values.
                if (context.IsEncrypted(p.GetString(ParamText)))
                {
                    // The designer only ever sees the mask; the decrypted value is kept apart in
                    // TempProtectedText.
                    Text = mask;
                    string tmpString = p.GetString(ParamText);
                    TempProtectedText = context.Decrypt(tmpString);
                }
                else if (p.GetString(ParamText) != null)
                {
                    // Protected text stored in plain form is masked the same way and kept as it
                    // is, so the next save encrypts it.
                    Text = mask;
                    TempProtectedText = p.GetString(ParamText);
                }

            }
            else
            {
                Text = p.GetString(ParamText);
                // Without protection the temp copy mirrors the text, so RTempProtectedText works
                // in both modes.
                TempProtectedText = Text;
            }
            Measure = p.GetEnum<TimeUnits>(ParamMeasure, TimeUnits.milliseconds);
            Timeout = p.GetString(ParamTimeout, todef);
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
            // The wait type is only written when it differs from the default, so a missing entry
            // reads back as DoNotWaitPrompt.
            if (PromptWaitType != wtdef)
            { 
                p.Set(ParamPromptWaitType, PromptWaitType);
            }
            // Scope, timeout and unit are only meaningful while waiting for a prompt, so they are
            // not saved otherwise.
            if (PromptWaitType != wtdef)
            {
                p.Set(ParamScope, Scope);
                if (Timeout != todef)
                {
                    p.Set(ParamTimeout, Timeout);
                }
                if (Measure != mdef)
                {
                    p.Set(ParamMeasure, Measure);
                }
            }
            p.Set(ParamProtectText, IsTextProtected);
            if (IsTextProtected == true)
            {
                string tmpString;
                //if mask, then set the text to the tempstring.
                if (Text.Equals(mask))
                {
                    tmpString = context.Encrypt(TempProtectedText);
                    p.Set(ParamText, tmpString);
                }
                else
                {
                    tmpString = context.Encrypt(Text);
                    p.Set(ParamText, tmpString);
                }

            }
            else
            {
                // Unprotected text is stored as is and readable in the saved step.
                p.Set(ParamText, Text);
            }
        }
        #endregion
    }
}
