/*
 * Turns a TerminalErrors code into an ActivityException that carries that code and its localized
 * message from R. A caller constructs it with the code and calls ThrowException, often in one
 * expression as TerminalClient.FromSession does. The instance only stores the code, which stays
 * settable until the throw.
 */
using BelveNex.Plugins.Terminal;
using BelveNex.Resources.Plugins.Terminal;


namespace BelveNex.Plugins.Terminal.Constructs
{
    public class HandleException
    {
        private TerminalErrors errCode;
        public TerminalErrors ErrCode
        {
            get 
            { 
                return errCode;
            }
            set 
            {
                errCode = value;            
            }
        }

        public HandleException(TerminalErrors errorCode)
        {
            ErrCode = errorCode;
        }
        /// <summary>
        /// Every listed code throws, so control never leaves a matched case. A code without a case,
        /// such as FailCreateLog, which TerminalClient.CreateLog throws directly, falls to default.
        /// The method then returns normally without throwing, so a caller must not rely on it to
        /// stop execution for such codes.
        /// </summary>
        public void ThrowException()
        {
            switch (ErrCode)
            {
                case TerminalErrors.ActionNotSupported:
                    throw new ActivityException(TerminalErrors.ActionNotSupported, R.ErrorActionNotSupported);
                case TerminalErrors.InvalidRange:
                    throw new ActivityException(TerminalErrors.InvalidRange, R.ErrorInvalidRange);
                case TerminalErrors.InvalidSessoinName:
                    throw new ActivityException(TerminalErrors.InvalidSessoinName, R.ErrorInvalidSessoinName);
                case TerminalErrors.MissingDefaultPrompt:
                    throw new ActivityException(TerminalErrors.MissingDefaultPrompt, R.ErrorMissingDefaultPrompt);
                case TerminalErrors.PortNotOpen:
                    throw new ActivityException(TerminalErrors.PortNotOpen, R.ErrorPortNotOpen);
                case TerminalErrors.SetConnection:
                    throw new ActivityException(TerminalErrors.SetConnection, R.ErrorSetConnection);
                case TerminalErrors.SessionNameUse:
                    throw new ActivityException(TerminalErrors.SessionNameUse, R.ErrorSessionNameUse);
                case TerminalErrors.SessionNotFound:
                    throw new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound);
                case TerminalErrors.TerminalNotOpen:
                    throw new ActivityException(TerminalErrors.TerminalNotOpen, R.ErrorTerminalNotOpen);
                case TerminalErrors.TextArrive:
                    throw new ActivityException(TerminalErrors.TextArrive, R.ErrorTextArrive);
                case TerminalErrors.TextTerminal:
                    throw new ActivityException(TerminalErrors.TextTerminal, R.ErrorTextTerminal);
                case TerminalErrors.DefaultPrompt:
                    throw new ActivityException(TerminalErrors.DefaultPrompt, R.ErrorDefaultPrompt);
                case TerminalErrors.UnknownWrite:
                    throw new ActivityException(TerminalErrors.UnknownWrite, R.ErrorUnknownWrite);
                case TerminalErrors.NullValue:
                    throw new ActivityException(TerminalErrors.NullValue, R.ErrorNullValue);
                default:
                    break;
            }            
        }
    }
}
