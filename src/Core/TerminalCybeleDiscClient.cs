/*
 * Ends a terminal session owned by a dialog. The constructor keeps the dialog, and Disconnect
 * shows a status message, disposes the dialog, and reports a missing dialog or any failure as a
 * session-not-found error.
 */
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

using Microsoft.Win32;

using Rebex.Net; 
using Cybele.TNBridge;
using BelveNex.Plugins;
using BelveNex.Plugins.Terminal.Constructs;
using BelveNex.Plugins.Terminal.UI;
using BelveNex.Resources.Plugins;


namespace BelveNex.Plugins.Terminal.Core
{
    public class TerminalCybeleDiscClient : TerminalClient
    {

        /// <summary>
        /// The dialog stored here is the session that each later Disconnect call tears down.
        /// </summary>
        public TerminalCybeleDiscClient(TerminalConstruct arg, CybeleTerminalDialog dlg)
        {
            this.CybeleTerminal = dlg;
        }

        public void Disconnect(IRuntimeContext context)
        {
            if (CybeleTerminal != null) CybeleTerminal.SetMainWndStatus("Disconnecting.." + CybeleTerminal.IPnPort);

            try
            {
                // The dialog is disposed whether or not its connection object reports being
                // connected.
                if (CybeleTerminal != null && CybeleTerminal.Iobj != null && CybeleTerminal.Iobj.IsConnected())
                {
                    CybeleTerminal.Dispose();
                }

                else if(CybeleTerminal != null)
                {
                    CybeleTerminal.Dispose();
                }

                else if(CybeleTerminal == null)
                {
                    throw new ActivityException(TerminalErrors.SessionNotFound, BelveNex.Resources.Plugins.Terminal.R.ErrorSessionNotFound);                    
                }
            }
            catch
            {

                // Any exception from the try block, including Dispose failures and the null-dialog
                // throw, surfaces as this same SessionNotFound error.
                throw new ActivityException(TerminalErrors.SessionNotFound, BelveNex.Resources.Plugins.Terminal.R.ErrorSessionNotFound);
            }           
        }
    }
}
