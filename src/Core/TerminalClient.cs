/*
 * Wraps one open terminal session behind either a Rebex or a Cybele dialog, fetched by name from
 * the runtime context's session table. Settings reads the dialog's TerminalConstruct, CreateLog
 * writes the session transcript to that construct's log file, and Dispose releases the dialog.
 * Settings and Dispose use the Rebex dialog whenever it is set and the Cybele one otherwise, so at
 * least one must be assigned.
 */
using System;
using BelveNex.Plugins.Terminal.Constructs;
using BelveNex.Plugins.Terminal.UI;
using Cybele.TNBridge;
using Rebex.TerminalEmulation;
using Rebex.Net;
using BelveNex.Resources.Plugins.Terminal;

namespace BelveNex.Plugins.Terminal.Core
{
    public class TerminalClient : IDisposable
    {
        private RebexTerminalDialog rebexTerminal;
        public RebexTerminalDialog RebexTerminal
        {
            get { return rebexTerminal; }
            set { rebexTerminal = value; }
        }

        private CybeleTerminalDialog cybeleTerminal;
        public CybeleTerminalDialog CybeleTerminal
        {
            get { return cybeleTerminal; }
            set { cybeleTerminal = value; }
        }

        /// <summary>
        /// The settings the session was connected with, kept by its dialog.
        /// </summary>
        public TerminalConstruct Settings
        {
            get { return rebexTerminal != null ? rebexTerminal.tminfo : cybeleTerminal.TerminalInfo; }
        }

        /// <summary>
        /// The client a Connect step stored in the runtime's session table under this name; a name
        /// not in the table raises SessionNotFound.
        /// </summary>
        public static TerminalClient FromSession(IRuntimeContext context, string sessionName)
        {
            object client = null;
            // A null name is rejected before the lookup. A missing name throws SessionNotFound
            // through HandleException, so the return is reached only after a successful lookup.
            if (sessionName == null || !context.Sessions.TryGetValue(sessionName, out client))
            {
                new HandleException(TerminalErrors.SessionNotFound).ThrowException();
            }
            // The stored object is cast, so an entry under this name that is not a TerminalClient
            // throws InvalidCastException.
            return (TerminalClient)client;
        }

        /// <summary>
        /// The emulatorType argument, not which dialog is set, picks the branch. The Rebex branch
        /// saves the Rebex terminal's content with CRLF line ends. The other branch writes each
        /// field of each history screen on its own line, from index 0 upward.
        /// </summary>
        public void CreateLog(EmulatorType emulatorType)
        {
            try
            {
                if (emulatorType == EmulatorType.Rebex)
                {
                    RebexTerminal.TerminalRuntimeUI.Save(RebexTerminal.tminfo.logfile, TerminalCaptureFormat.Normal, TerminalCaptureOptions.CarriageReturnLineFeed);                 
                }
                else
                {
                    using (System.IO.StreamWriter sw = new System.IO.StreamWriter(CybeleTerminal.TerminalInfo.logfile, false))
                    {
                        for (int i = 0; i < CybeleTerminal.Iobj.HistoryCount; i++)
                        {
                            Fields fs = CybeleTerminal.Iobj.History(i);
                            for (int j = 0; j < fs.Count; j++)
                            {
                                Field f = fs[j];
                                sw.Write(f.Data+System.Environment.NewLine);
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any failure in either branch, such as a bad path or an unset dialog, is replaced
                // by FailCreateLog, and the original exception is not kept.
                throw new ActivityException(TerminalErrors.FailCreateLog, R.ErrorCreateLog);
            }
        }

        /// <summary>
        /// Same conversion as BaseConstruct.ConvertMeasure: "2" with minutes gives 2 * 60000 =
        /// 120000, and an unlisted unit keeps the factor 1.
        /// </summary>
        public static int ConvertMeasure(string timeout, TimeUnits timeunit)
        {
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
                default:
                    break;
            }
            return Convert.ToInt32(timeout) * mil;
        }

        public void Dispose()
        {
            // Disposes only one dialog: the Rebex one if it is set, otherwise the Cybele one.
            if(rebexTerminal != null)
            {
                this.rebexTerminal.Dispose();
            }
            else
            {
                this.cybeleTerminal.Dispose();
            }
        }
    }
}
