/*
 * Holds the settings of the terminal Connect step, loads them from an AmlParam and saves them
 * back. Each property setter stores its value and raises a change notification. Three setters also
 * derive flags: ConnectionType adjusts the port and sets IsNotCOM, IsCOMvisible and IsSSH;
 * Emulation sets IsTN; and LogFile sets IsLog. Load builds the list of connection types from the
 * machine's serial ports and falls back to the first entry when the stored type is absent. Save
 * writes most values only when they differ from the defaults Load supplies for missing keys, or
 * when they apply to the chosen connection type.
 */
using System;

using System.Collections.ObjectModel;

namespace BelveNex.Plugins.Terminal.Binders.Terminal
{
    public class ConnectBinder: GenericBinder
    {
        /// <summary>
        /// Parameter keys under which each setting is read from and written to the AmlParam.
        /// </summary>
        private const string ParamType = "TYPE";
        private const string ParamHostname = "HOST";
        private const string ParamPort = "PORT";
        private const string ParamUsername = "USERNAME";
        private const string ParamPassword = "PASSWORD";
        private const string ParamDatabit = "DATABITS";
        private const string ParamStopbit = "STOPBITS";
        private const string ParamParity = "PARITY";
        private const string ParamBaudrate = "BAUDRATE";
        private const string ParamFlowcontrol = "FLOWCONTROL";
        private const string ParamShowTerminal = "SHOWTERMINALWINDOW";
        private const string ParamSession = "SESSION";
        private const string ParamEmulation = "EMULATION";
        private const string ParamResourceName = "RESOURCENAME";
        private const string ParamPrompt = "PROMPT";
        private const string ParamPromptIsre = "PROMPTISRE";
        private const string ParamPromptWait = "WAITFORPROMPT";
        private const string ParamMeasure = "MEASURE";
        private const string ParamTimeout = "PROMPTTIMEOUT";
        private const string ParamLogFile = "LOGFILE";
        private const string ParamOverwriteLog = "OVERWRITELOG";

        /// <summary>
        /// Default values. ptdef and tpdef also drive the port switching in ConnectionType and the
        /// omit-when-default rules in Save, and todef is the prompt timeout Load uses when none is
        /// stored.
        /// </summary>
        private const string ptdef = "23";
        private const DataBits dbdef = DataBits.eight;
        private const BaudRates brdef = BaudRates.n9600;
        private const Emulations emdef = Emulations.ANSI;
        private const string todef = "10000";
        private const string tpdef = "TCP/IP";
        private const StopBits sbdef = StopBits.n1;
        private const Parities prtydef = Parities.None;
        private const FlowControls fcdef = FlowControls.None;
        private const string bstdef = "";
        private const string bpirdef = "";
        private const TimeUnits mdef = TimeUnits.milliseconds;

        string _ConnectionType;
        ObservableCollection<string> _ConnectionTypes;
        DataBits _DataBit;
        string _Port;
        string _Hostname;
        string _Username;
        string _Password;
        StopBits _StopBit;
        Parities _Parity;
        BaudRates _Baudrate;
        FlowControls _Flowcontrol;
        bool _bchbShowTerminal;
        Emulations _Emulation;
        string _Resourcename;
        string _Prompt;
        bool _bchbPromptisre;
        bool _bchbWaitforprompt;
        string _Timeout;
        TimeUnits _Measure;
        bool _IsCOMvisible;
        bool _IsNotCOM;
        bool _IsSSH;
        bool _IsTN;
        string _LogFile;
        bool _IsOverwriteLog;
        bool _IsLog;

        public string ConnectionType
        {
            get { return _ConnectionType; }
            set
            {
                _ConnectionType = value;
                // Switching the type moves the port between the protocol defaults only when it
                // still holds the other protocol's default or is empty. TCP/IP with port "22"
                // becomes "23" and SSH with "23" becomes "22", while a custom port such as "2323"
                // is kept. A null port matches neither test, so in Load, where the type is set
                // before the port, no switch happens.
                if (string.Equals(_ConnectionType, tpdef, StringComparison.InvariantCultureIgnoreCase)
                    && (string.Equals(Port, "22", StringComparison.InvariantCultureIgnoreCase)
                        || Port == string.Empty))
                {
                    Port = ptdef;
                }
                else if (string.Equals(_ConnectionType, "SSH", StringComparison.InvariantCultureIgnoreCase)
                    && (string.Equals(Port, ptdef, StringComparison.InvariantCultureIgnoreCase)
                        || Port == string.Empty))
                {
                    Port = "22";
                }
                // A type containing "COM" (case-sensitive) counts as a serial port, which shows
                // the serial settings and hides the network ones; every other type does the
                // reverse.
                if (_ConnectionType.Contains("COM"))
                {
                    IsNotCOM = false;
                    IsCOMvisible = true;
                }
                else
                {
                    IsNotCOM = true;
                    IsCOMvisible = false;
                }
                // IsSSH uses the same substring test, so it is set only when the type contains
                // "SSH".
                if (_ConnectionType.Contains("SSH"))
                {
                    IsSSH = true;
                }
                else
                {
                    IsSSH = false;
                }
                RaisePropertyChanged("ConnectionType");
            }
        }

        public ObservableCollection<string> ConnectionTypes
        {
            get
            {
                // The list is created on first read so Load can clear and refill it; assigning a
                // new list raises no change notification.
                if (_ConnectionTypes == null) _ConnectionTypes = new ObservableCollection<string>();
                return _ConnectionTypes;
            }
            set
            {
                if (value != _ConnectionTypes) _ConnectionTypes = value;
            }
        }

        public DataBits DataBit
        {
            get { return _DataBit; }
            set { _DataBit = value; RaisePropertyChanged("DataBit"); }
        }

        public string Port
        {
            get { return _Port; }
            set { _Port = value; RaisePropertyChanged("Port"); }
        }

        public string HostName
        {
            get { return _Hostname; }
            set { _Hostname = value; RaisePropertyChanged("HostName"); }
        }

        public string UserName
        {
            get { return _Username; }
            set { _Username = value; RaisePropertyChanged("UserName"); }
        }

        public string Password
        {
            get { return _Password; }
            set { _Password = value; RaisePropertyChanged("Password"); }
        }

        public StopBits StopBit
        {
            get { return _StopBit; }
            set { _StopBit = value; RaisePropertyChanged("StopBit"); }
        }

        public Parities Parity
        {
            get { return _Parity; }
            set { _Parity = value; RaisePropertyChanged("Parity"); }
        }

        public BaudRates BaudRate
        {
            get { return _Baudrate; }
            set { _Baudrate = value; RaisePropertyChanged("BaudRate"); }
        }

        public FlowControls FlowControl
        {
            get { return _Flowcontrol; }
            set { _Flowcontrol = value; RaisePropertyChanged("FlowControl"); }
        }

        public bool bchbShowTerminal
        {
            get { return _bchbShowTerminal; }
            set { _bchbShowTerminal = value; RaisePropertyChanged("bchbShowTerminal"); }
        }

        public Emulations Emulation
        {
            get { return _Emulation; }
            set
            {
                _Emulation = value;
                // IsTN is set for the same two emulations that Run sends to the Cybele emulator.
                if (_Emulation == Emulations.TN3270 || _Emulation == Emulations.TN5250)
                {
                    IsTN = true;
                }
                else
                {
                    IsTN = false;
                }
                RaisePropertyChanged("Emulation");
            }
        }

        public string ResourceName
        {
            get { return _Resourcename; }
            set { _Resourcename = value; RaisePropertyChanged("ResourceName"); }
        }

        public string Prompt
        {
            get { return _Prompt; }
            set { _Prompt = value; RaisePropertyChanged("Prompt"); }
        }

        public bool bchbPromptisre
        {
            get { return _bchbPromptisre; }
            set { _bchbPromptisre = value; RaisePropertyChanged("bchbPromptisre"); }
        }

        public bool bchbWaitforprompt
        {
            get { return _bchbWaitforprompt; }
            set { _bchbWaitforprompt = value; RaisePropertyChanged("bchbWaitforprompt"); }
        }

        public string Timeout
        {
            get { return _Timeout; }
            set { _Timeout = value; RaisePropertyChanged("Timeout"); }
        }

        public TimeUnits Measure
        {
            get { return _Measure; }
            set { _Measure = value; RaisePropertyChanged("Measure"); }
        }

        public bool IsCOMvisible
        {
            get { return _IsCOMvisible; }
            set { _IsCOMvisible = value; RaisePropertyChanged("IsCOMvisible"); }
        }

        public bool IsNotCOM
        {
            get { return _IsNotCOM; }
            set { _IsNotCOM = value; RaisePropertyChanged("IsNotCOM"); }
        }

        public bool IsSSH
        {
            get { return _IsSSH; }
            set { _IsSSH = value; RaisePropertyChanged("IsSSH"); }
        }

        public bool IsTN
        {
            get { return _IsTN; }
            set { _IsTN = value; RaisePropertyChanged("IsTN"); }
        }

        public string LogFile
        {
            get { return _LogFile; }
            set
            {
                _LogFile = value;
                // IsLog tracks whether a log file is named. Run uses it to decide whether to check
                // for an existing file, and Save uses it to decide whether to write the overwrite
                // flag.
                if (!string.IsNullOrEmpty(_LogFile))
                {
                    IsLog = true;
                }
                else
                {
                    IsLog = false;
                }
                RaisePropertyChanged("LogFile");
            }
        }

        public bool IsOverwriteLog
        {
            get { return _IsOverwriteLog; }
            set { _IsOverwriteLog = value; RaisePropertyChanged("IsOverwriteLog"); }
        }

        public bool IsLog
        {
            get { return _IsLog; }
            set { _IsLog = value; RaisePropertyChanged("IsLog"); }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            // The type is read before the list below is built and is checked against that list
            // afterwards.
            ConnectionType = p.GetString(ParamType, tpdef);

            // CHECK FOR COM PORTS ON MACHINE
            String[] coms = System.IO.Ports.SerialPort.GetPortNames();
            // The list is rebuilt on every Load with TCP/IP and SSH first, then each serial port
            // name the machine reports, so the choices depend on the machine the step is loaded
            // on.
            ConnectionTypes.Clear();
            ConnectionTypes.Add(tpdef);
            ConnectionTypes.Add("SSH");
            foreach (var port in coms)
            {
                ConnectionTypes.Add(port);
            }
            // A stored type missing from the list falls back to TCP/IP. This covers a serial port
            // this machine lacks, or "ssh" in lower case, since Contains compares exactly.
            if (String.IsNullOrEmpty(ConnectionType) || !ConnectionTypes.Contains(ConnectionType))
            {
                ConnectionType = ConnectionTypes[0];
            }

            // Terminal
            HostName = p.GetString(ParamHostname);
            // An absent PORT reads as "23", which matches Save omitting the TCP/IP port when it is
            // "23".
            Port = p.GetString(ParamPort, ptdef);
            // Terminal - SSH
            UserName = p.GetString(ParamUsername);
            // The stored password is decrypted only when a context is given and the key has a
            // value. A decryption failure leaves Password empty instead of failing the load.
            if (context != null && !string.IsNullOrEmpty(p.GetString(ParamPassword)))
            {
                try
                {
                    var encPassword = p.GetString(ParamPassword);
                    Password = context.Decrypt(encPassword);
                }
                catch
                {
                    Password = "";
                }
            }
            // Terminal - COM
            DataBit = p.GetEnum(ParamDatabit, DataBits.eight, false);
            StopBit = p.GetEnum(ParamStopbit, StopBits.n1, false);
            Parity = p.GetEnum(ParamParity, Parities.None, false);
            BaudRate = p.GetEnum(ParamBaudrate, BaudRates.n9600, false);
            FlowControl = p.GetEnum(ParamFlowcontrol, FlowControls.None, false);
            // Terminal
            if (p.GetString(ParamShowTerminal) == "YES")
            {
                bchbShowTerminal = true;
            }
            else
            {
                bchbShowTerminal = false;
            }
            Emulation = p.GetEnum(ParamEmulation, Emulations.ANSI, false);
            // Terminal - TELNET
            ResourceName = p.GetString(ParamResourceName);
            // Terminal - SEND
            Prompt = p.GetString(ParamPrompt);
            // Like the show-terminal flag above, these text flags are true only for the exact
            // value "YES"; any other value or a missing key gives false.
            if (p.GetString(ParamPromptIsre) == "YES")
            {
                bchbPromptisre = true;
            }
            else
            {
                bchbPromptisre = false;
            }

            if (p.GetString(ParamPromptWait) == "YES")
            {
                bchbWaitforprompt = true;
            }
            else
            {
                bchbWaitforprompt = false;
            }

            Measure = p.GetEnum(ParamMeasure, TimeUnits.milliseconds, false);
            Timeout = p.GetString(ParamTimeout, todef);

            // Overwrite defaults to true when absent. LogFile is read after it, and its setter
            // then sets IsLog from whether a file is named.
            IsOverwriteLog = p.GetBoolean(ParamOverwriteLog, true);
            LogFile = p.GetString(ParamLogFile);

            // The session name comes from the action's own lookup on the parameters, not from a
            // key read here.
            SessionName = context.Info.Action.GetSessionName(p);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            // TCP/IP is saved as an absent TYPE, which Load reads back as the default type.
            if (ConnectionType != tpdef)
            {
                p.Set(ParamType, ConnectionType);
            }

            // The host is written only for TCP/IP and SSH, so a serial connection stores no host.
            if (string.Equals(ConnectionType, tpdef, StringComparison.InvariantCultureIgnoreCase)
                || string.Equals(ConnectionType, "SSH", StringComparison.InvariantCultureIgnoreCase))
            {
                p.Set(ParamHostname, HostName);
            }
            p.Set(ParamSession, SessionName, false);
            // The port is written for TCP/IP only when it differs from "23", always for SSH, and
            // never for serial types. These checks compare exactly, unlike the case-insensitive
            // ones around them.
            if (ConnectionType == tpdef && Port != ptdef)
            {
                p.Set(ParamPort, Port);
            }
            else if (ConnectionType == "SSH")
            {
                p.Set(ParamPort, Port);
            }
            if (!string.IsNullOrEmpty(UserName) && string.Equals(ConnectionType, "SSH", StringComparison.InvariantCultureIgnoreCase))
            {
                p.Set(ParamUsername, UserName);
            }
            // Username and encrypted password are kept only for SSH. If encryption fails the
            // password is left out, and a later Load then sets no password.
            if (context != null && !string.IsNullOrEmpty(Password) && string.Equals(ConnectionType, "SSH", StringComparison.InvariantCultureIgnoreCase))
            {
                try
                {
                    p.Set(ParamPassword, context.Encrypt(Password));
                }
                catch { }
            }
            // Terminal - COM
            if (DataBit != DataBits.eight && ConnectionType.Contains("COM"))
            {
                // Serial settings are written only for a type containing "COM", and only when they
                // differ from the defaults Load falls back to, such as eight data bits and 9600
                // baud.
                p.Set(ParamDatabit, DataBit);
            }
            if (StopBit != StopBits.n1 && ConnectionType.Contains("COM"))
            {
                p.Set(ParamStopbit, StopBit);
            }
            if (Parity != Parities.None && ConnectionType.Contains("COM"))
            {
                p.Set(ParamParity, Parity);
            }
            if (BaudRate != BaudRates.n9600 && ConnectionType.Contains("COM"))
            {
                p.Set(ParamBaudrate, BaudRate);
            }
            if (FlowControl != FlowControls.None && ConnectionType.Contains("COM"))
            {
                p.Set(ParamFlowcontrol, FlowControl);
            }
            if (bchbShowTerminal)
            {
                p.Set(ParamShowTerminal, "YES");
            }
            // Emulation is always written, unlike most settings here.
            p.Set(ParamEmulation, Emulation);
            // The resource name is kept only for the TN3270 and TN5250 emulations.
            if (!string.IsNullOrEmpty(ResourceName) && (Emulation == Emulations.TN3270 || Emulation == Emulations.TN5250))
            {
                p.Set(ParamResourceName, ResourceName);
            }
            if (!string.IsNullOrEmpty(Prompt))
            {
                p.Set(ParamPrompt, Prompt);
            }
            if (bchbPromptisre)
            {
                p.Set(ParamPromptIsre, "YES");
            }
            if (bchbWaitforprompt)
            {
                p.Set(ParamPromptWait, bchbWaitforprompt);
            }
            // Timeout and measure are written only when waiting for a prompt, and only when they
            // are not "10000" or milliseconds.
            if (bchbWaitforprompt && Timeout != todef)
            {
                p.Set(ParamTimeout, Timeout);
            }
            if (Measure != TimeUnits.milliseconds && bchbWaitforprompt)
            {
                p.Set(ParamMeasure, Measure, false);
            }

            // The log file key is always written, even when empty, while the overwrite flag is
            // written only when a log file is named.
            p.Set(ParamLogFile, LogFile, false);
            if (IsLog)
                p.Set(ParamOverwriteLog, IsOverwriteLog, true);
        }
    }
}
