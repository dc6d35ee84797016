/*
 * Holds the shared connection objects of a terminal session and static helpers that turn the
 * plugin's own option enums and strings into platform values. The Telnet, Ssh, SerialPort,
 * SerialPortFactory and TerminalOptions properties are plain get/set wrappers over private fields
 * with no checks or lifecycle handling, so whoever assigns them owns opening and closing them. The
 * converters are pure switch mappings: each listed enum case maps to one value, and any unlisted
 * value falls back to a preset that differs per converter.
 */
using System;
using System.IO.Ports;
using System.Text.RegularExpressions;
using BelveNex.Plugins.Terminal;
using BelveNex.Plugins.Terminal.Core;
using Rebex.Net;
using Rebex.TerminalEmulation;
using BelveNex.Resources.Plugins.Terminal;


namespace BelveNex.Plugins.Terminal.Constructs
{
    public class BaseConstruct
    {
        /// <summary>
        /// Public volatile fields, so a value written on one thread is read fresh on another
        /// without locking; they are separate from TerminalConstruct's cursorRow and cursorCol.
        /// </summary>
        public volatile int cursorrow;
        public volatile int cursorcol;

        private Telnet telnetClient;
        public Telnet tnclient
        {
            get { return telnetClient; }
            set { telnetClient = value; }
        }

        private Ssh secureShellClient;
        public Ssh sshclient
        {
            get { return secureShellClient; }
            set { secureShellClient = value; }
        }

        private SerialPort serialPort;
        public SerialPort com
        {
            get { return serialPort; }
            set { serialPort = value; }
        }

        private SerialPortFactory portFactory;
        public SerialPortFactory factory
        {
            get { return portFactory; }
            set { portFactory = value; }
        }

        private TerminalOptions terminalOptions;
        public TerminalOptions options
        {
            get { return terminalOptions; }
            set { terminalOptions = value; }
        }

        /// <summary>
        /// Returns the localized label from R for the emulation. Unlike the other converters here,
        /// a value not listed yields null rather than a default, so a caller that displays the
        /// label must handle null.
        /// </summary>
        public static string ConvertTerminalName(Emulations terminalName)
        {
            string str = null;
            switch (terminalName)
            {
                case Emulations.TTY:
                    str = R.EnumLabelTerminalNameTTY;
                    break;
                case Emulations.ANSI:
                    str = R.EnumLabelTerminalNameANSI;
                    break;
                case Emulations.VT52:
                    str = R.EnumLabelTerminalNameVT52;
                    break;
                case Emulations.VT100:
                    str = R.EnumLabelTerminalNameVT100;
                    break;
                case Emulations.VT220:
                    str = R.EnumLabelTerminalNameVT220;
                    break;
                case Emulations.VT320:
                    str = R.EnumLabelTerminalNameVT320;
                    break;
                default:
                    break;
            }
            return str;
        }

        /// <summary>
        /// Parses the timeout string with Convert.ToInt32 and scales it by the unit factor to get
        /// milliseconds, e.g. "30" with seconds gives 30 * 1000 = 30000 and "2" with hours gives
        /// 7200000. A non-numeric string throws FormatException, while a null string parses as 0.
        /// TerminalClient.ConvertMeasure does the same conversion without a context argument.
        /// </summary>
        public static int ConvertMeasure(string timeout, TimeUnits timeunit, IRuntimeContext context)
        {            
            // Starting at 1 means an unlisted unit leaves the number as milliseconds.
            int mil = 1;
            switch (timeunit)
            { 
                case TimeUnits.milliseconds:
                    mil = 1;
                    break;
                case TimeUnits.seconds:
                    mil = 1000;
                    break;
                case TimeUnits.minutes:
                    mil = 60000;
                    break;
                case TimeUnits.hours:
                    mil = 3600000;
                    break;
            }
            return Convert.ToInt32(timeout) * mil;
        }

        /// <summary>
        /// Only None, Even and Odd are handled; any other Parities value falls back to Parity.None.
        /// </summary>
        public static Parity ConvertParity(Parities parity)
        {
            Parity par = Parity.None;  
            switch (parity)
            {
                case Parities.None:
                    par = Parity.None;
                    break;
                case Parities.Even:
                    par = Parity.Even;
                    break;
                case Parities.Odd:
                    par = Parity.Odd;
                    break;
            }
            return par;
        }

        /// <summary>
        /// The return type is fully qualified because the parameter uses the plugin's own StopBits
        /// enum of the same name. n1dot5 becomes OnePointFive, and an unlisted value becomes One.
        /// </summary>
        public static System.IO.Ports.StopBits ConvertStopBit(StopBits stopbit)
        {
            System.IO.Ports.StopBits stopBit = System.IO.Ports.StopBits.One;
            switch (stopbit)
            {
                case StopBits.n1:
                    stopBit = System.IO.Ports.StopBits.One;
                    break;
                case StopBits.n1dot5:
                    stopBit = System.IO.Ports.StopBits.OnePointFive;
                    break;
                case StopBits.n2:
                    stopBit = System.IO.Ports.StopBits.Two;
                    break;
            }
            return stopBit;
        }

        /// <summary>
        /// Software flow control becomes XOn/XOff, and hardware becomes RTS/CTS through
        /// Handshake.RequestToSend; anything else stays Handshake.None.
        /// </summary>
        public static Handshake ConvertFlowControl(FlowControls flowcontrol)
        {
            Handshake ctrl = Handshake.None;
            switch (flowcontrol)
            {
                case FlowControls.None:
                    ctrl = Handshake.None;
                    break;
                case FlowControls.Software:
                    ctrl = Handshake.XOnXOff;
                    break;
                case FlowControls.Hardware:
                    ctrl = Handshake.RequestToSend;
                    break;
            }
            return ctrl;
        }

        /// <summary>
        /// Returns the rate named by the enum member, e.g. n115200 gives 115200; a value outside
        /// the listed members returns the 9600 preset.
        /// </summary>
        public static int ConvertBaudRate(BaudRates bd)
        {
            int rate = 9600;
            switch (bd)                                                                                                                                                                                                          
            {
                case BaudRates.n110:
                    rate = 110;
                    break;
                case BaudRates.n115200:
                    rate = 115200;
                    break;
                case BaudRates.n1200:
                    rate = 1200;
                    break;
                case BaudRates.n19200:
                    rate = 19200;
                    break;
                case BaudRates.n230400:
                    rate = 230400;
                    break;
                case BaudRates.n2400:
                    rate = 2400;
                    break;
                case BaudRates.n300:
                    rate = 300;
                    break;
                case BaudRates.n38400:
                    rate = 38400;
                    break;
                case BaudRates.n460800:
                    rate = 460800;
                    break;
                case BaudRates.n4800:
                    rate = 4800;
                    break;
                case BaudRates.n57600:
                    rate = 57600;
                    break;
                case BaudRates.n921600:
                    rate = 921600;
                    break;
                case BaudRates.n9600:
                    rate = 9600;
                    break;
            }
            return rate;
        }

        /// <summary>
        /// Returns 5 to 8 data bits; an unlisted value gives 8.
        /// </summary>
        public static int ConvertDataBit(DataBits db)
        {
            int data = 8;
            switch (db)
            {
                case DataBits.five:
                    data = 5;
                    break;
                case DataBits.six:
                    data = 6;
                    break;
                case DataBits.seven:
                    data = 7;
                    break;
                case DataBits.eight:
                    data = 8;
                    break;
            }
            return data;
        }

        /// <summary>
        /// True (case-sensitive) gives RegexOptions.None and false gives IgnoreCase;
        /// ConvertCaseSensitive applies the same flag to plain string comparisons.
        /// </summary>
        public static System.Text.RegularExpressions.RegexOptions ConvertRegEx(bool bchbCaseSensitive)
        {
            System.Text.RegularExpressions.RegexOptions option;
            if (bchbCaseSensitive.Equals(true))
            {
                option = System.Text.RegularExpressions.RegexOptions.None;
            }
            else
            {
                option = System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            return option;
        }

        /// <summary>
        /// Both results compare ordinally, by character code without culture rules, and false only
        /// adds case folding, so "ABC" and "abc" match under OrdinalIgnoreCase but not under
        /// Ordinal.
        /// </summary>
        public static StringComparison ConvertCaseSensitive(bool bchbCaseSensitive)
        {
            StringComparison result;
            if (bchbCaseSensitive.Equals(true))
            {
                result = StringComparison.Ordinal;
            }
            else
            {
                result = StringComparison.OrdinalIgnoreCase;
            }
            return result;
        }
    }
}
