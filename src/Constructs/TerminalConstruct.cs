/*
 * Carries every setting one terminal activity can take, as plain get/set properties over private
 * fields: connection details, session name, serial line options, emulation, prompt and wait
 * options, screen positions and regions, timeout and log file. No property validates or converts
 * its value. Enums stay in the plugin's own types and strings stay as entered, and BaseConstruct's
 * converters and TerminalClient.ConvertMeasure turn them into platform values. A dialog keeps the
 * instance it connected with, and TerminalClient.Settings exposes it.
 */
using System.IO.Ports;
using BelveNex.Plugins.Terminal.Core;
using BelveNex.Plugins.Terminal.UI;
using BelveNex.Plugins.Terminal.Constructs;
using Rebex.TerminalEmulation;
using Rebex.Net;

namespace BelveNex.Plugins.Terminal.Constructs
{
    public class TerminalConstruct
    {
        //for check
        private bool bchbshowTerminal;
        /// <summary>
        /// These flags back the b-prefixed properties below, and each is false until set.
        /// </summary>
        private bool bchbwaitprompt;
        private bool bchbwait_re;
        private bool bchbcasesensitive;
        private bool bchbpromptisre;

        public bool bShowTerminal
        {
            get { return bchbshowTerminal; }
            set { bchbshowTerminal = value; }
        }

        public bool bWaitPrompt
        {
            get { return bchbwaitprompt; }
            set { bchbwaitprompt = value; }
        }

        public bool bWait_RegEx
        {
            get { return bchbwait_re; }
            set { bchbwait_re = value; }
        }

        /// <summary>
        /// BaseConstruct maps this flag to RegexOptions through ConvertRegEx, or to a
        /// StringComparison through ConvertCaseSensitive.
        /// </summary>
        public bool bCaseSensitive
        {
            get { return bchbcasesensitive; }
            set { bchbcasesensitive = value; }
        }

        public bool bchbPromptisre
        {
            get { return bchbpromptisre; }
            set { bchbpromptisre = value; }
        }


        private string host;
        public string hostname
        {
            get { return host; }
            set { host = value; }
        }

        private string user;
        public string username
        {
            get { return user; }
            set { user = value; }
        }

        /// <summary>
        /// Held as a plain string in memory for the life of this object.
        /// </summary>
        private string pw;
        public string password                                                                          
        {
            get { return pw; }
            set { pw = value; }
        }

        /// <summary>
        /// Kept as text; this class does not parse it.
        /// </summary>
        private string portValue;
        public string port
        {
            get { return portValue; }
            set { portValue = value; }
        }

        /// <summary>
        /// The device name a TN3270 or TN5250 session connects with.
        /// </summary>
        private string resourceName;
        public string resourcename
        {
            get { return resourceName; }
            set { resourceName = value; }
        }

        private string name;
        public string sessionname
        {
            get { return name; }
            set { name = value; }
        }

        private string textValue;
        public string text
        {
            get { return textValue; }
            set { textValue = value; }
        }
        private string connectiontype;
        public string ConnectionType
        {
            get { return connectiontype; }
            set { connectiontype = value; }
        }

        private string prompt;
        public string Prompt
        {
            get { return prompt; }
            set { prompt = value; }
        }

        /// <summary>
        /// A numeric string that pairs with Measure. ConvertMeasure turns the pair into
        /// milliseconds, e.g. "5" with minutes gives 300000, and a non-numeric value fails only at
        /// that conversion.
        /// </summary>
        private string timeout;
        public string Timeout
        {
            get { return timeout; }
            set { timeout = value; }
        }

        private int line;
        public int sline
        {
            get { return line; }
            set { line = value; }
        }

        /// <summary>
        /// row and col hold a single screen position and width and height a size. brow, erow, bcol
        /// and ecol below hold a region's begin and end rows and columns, and nothing here checks
        /// begin against end or against the screen size.
        /// </summary>
        private int rowValue;
        public int row
        {
            get { return rowValue; }
            set { rowValue = value; }
        }

        private int colValue;
        public int col
        {
            get { return colValue; }
            set { colValue = value; }
        }

        private int widthValue;
        public int width
        {
            get { return widthValue; }
            set { widthValue = value; }
        }

        private int heightValue;
        public int height
        {
            get { return heightValue; }
            set { heightValue = value; }
        }

        private int beginRow;
        public int brow
        {
            get { return beginRow; }
            set { beginRow = value; }
        }

        private int endRow;
        public int erow
        {
            get { return endRow; }
            set { endRow = value; }
        }

        private int beginCol;
        public int bcol
        {
            get { return beginCol; }
            set { beginCol = value; }
        }

        private int endCol;
        public int ecol
        {
            get { return endCol; }
            set { endCol = value; }
        }

        /// <summary>
        /// A plain field, separate from BaseConstruct's volatile cursorrow and cursorcol.
        /// </summary>
        private int cursorrow;
        public int cursorRow
        {
            get { return cursorrow; }
            set { cursorrow = value; }
        }

        private int cursorcol;
        public int cursorCol
        {
            get { return cursorcol; }
            set { cursorcol = value; }
        }

        private TimeUnits measure;
        public TimeUnits Measure
        {
            get { return measure; }
            set { measure = value; }
        }

        /// <summary>
        /// Serial settings stay as plugin enums. BaseConstruct.ConvertBaudRate, ConvertDataBit,
        /// ConvertFlowControl, ConvertParity and ConvertStopBit turn them into SerialPort values,
        /// and unlisted members fall back to 9600, 8, None, None and One.
        /// </summary>
        private BaudRates baudRate;
        public BaudRates baudrate
        {
            get { return baudRate; }
            set { baudRate = value; }
        }

        private DataBits dataBit;
        public DataBits databit
        {
            get { return dataBit; }
            set { dataBit = value; }
        }

        /// <summary>
        /// ConvertTerminalName turns this into a display label and returns null for members it does
        /// not list.
        /// </summary>
        private Emulations emulationValue;
        public Emulations emulation
        {
            get { return emulationValue; }
            set { emulationValue = value; }
        }


        private FlowControls flowControl;
        public FlowControls flowCtrl
        {
            get { return flowControl; }
            set { flowControl = value; }
        }

        private Parities parityValue;
        public Parities parity
        {
            get { return parityValue; }
            set { parityValue = value; }
        }

        private StopBits stopBit;
        public StopBits stopbit
        {
            get { return stopBit; }
            set { stopBit = value; }
        }

        private PromptWaitTypes ptype;
        public PromptWaitTypes promptWaitType
        {
            get { return ptype; }
            set { ptype = value; }
        }
      
        private GetTextTypes getTextType;
        public GetTextTypes GetTextType
        {
            get { return getTextType; }
            set { getTextType = value; }
        }

        private ControlActions control;
        public ControlActions ControlAction
        {
            get { return control; }
            set { control = value; }
        }
      
        private WaitFors wait;
        public WaitFors WaitFor
        {
            get { return wait; }
            set { wait = value; }
        }

        private WaitScopes waitScope;
        public WaitScopes WaitScope
        {
            get { return waitScope; }
            set { waitScope = value; }
        }

        /// <summary>
        /// CreateLog takes a value of this type: Rebex saves through the Rebex dialog, and any
        /// other value writes from the Cybele dialog's history.
        /// </summary>
        private EmulatorType emtype;
        public EmulatorType emultype
        {
            get { return emtype; }
            set { emtype = value; }
        }

        private Scopes scope;
        public Scopes Scope
        {
            get { return scope; }
            set { scope = value; }
        }

        /// <summary>
        /// Path that CreateLog writes to; on the Cybele branch the file is created or truncated,
        /// not appended to.
        /// </summary>
        private string log;
        public string logfile
        {
            get { return log; }
            set { log = value; }
        }
        private bool overwrite;
        public bool IsOverwriteLog
        {
            get { return overwrite; }
            set { overwrite = value; }
        }
    }
}
