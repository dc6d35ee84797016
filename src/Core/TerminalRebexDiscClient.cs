/*
 * Ends a terminal session held by an existing dialog, choosing the teardown path from the same
 * connection type strings that Connect uses. The status line shows a disconnecting message and
 * then goes back to the stored host and port. Telnet teardown disposes the dialog, SSH teardown
 * disconnects and disposes only the SSH client, and serial teardown closes the port, drops the
 * factory and disposes the dialog. Each teardown method catches and discards every exception, so
 * errors during teardown do not propagate to Disconnect.
 */
using System.Windows;
using System.Windows.Controls;
using Rebex.TerminalEmulation;
using Rebex.Net;
using BelveNex.Resources.Plugins.Terminal;
using BelveNex.Plugins.Terminal.Constructs;
using BelveNex.Plugins.Terminal.UI;

namespace BelveNex.Plugins.Terminal.Core
{
    public class TerminalRebexDiscClient : TerminalClient
    {
        #region Constructors

        //----------------------------------------------------------------------------
        // Constructor (Disconnect Terminal)
        //----------------------------------------------------------------------------
        public TerminalRebexDiscClient(TerminalConstruct arg, RebexTerminalDialog dlg)
        {
            RebexTerminal = dlg;
        }

        #endregion

        #region Specific Implementation

        //----------------------------------------------------------------------------
        // Disconnect
        //----------------------------------------------------------------------------
        public void Disconnect(IRuntimeContext context)
        {
            // The literal text is followed directly by IPnPort, e.g. Disconnecting..server1:22.
            RebexTerminal.SetMainWndStatus("Disconnecting.." + RebexTerminal.IPnPort);

            switch (RebexTerminal.tminfo.ConnectionType)
            {
                case "TCP/IP":
                    DisconnectTelnet(context);
                    break;
                case "SSH":
                    DisconnectSSH(context);
                    break;
                default:
                    DisconnectCOM(context);
                    break;
            }
            // The status goes back to the host and port text; on the Telnet and serial paths the
            // dialog may already be disposed by now.
            RebexTerminal.SetMainWndStatus(RebexTerminal.IPnPort);

        }

        //----------------------------------------------------------------------------
        // Disconnect Telnet
        //----------------------------------------------------------------------------
        public void DisconnectTelnet(IRuntimeContext context)
        {
            try
            {
                if (RebexTerminal != null)
                {
                    // For Telnet, disposing the dialog is the whole teardown; the Telnet client
                    // object is not touched here.
                    RebexTerminal.Dispose();
                }
                else if (RebexTerminal == null)
                {
                    throw new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound);
                }
            }
            catch
            { }
        }

        //----------------------------------------------------------------------------
        // Disconnect SSH
        //----------------------------------------------------------------------------
        public void DisconnectSSH(IRuntimeContext context)
        {
            try
            {
				if (RebexTerminal.cs.sshclient != null)
                {
					// Disconnect is sent only while the client is connected, but the client is
					// disposed in either case.
					if (RebexTerminal.cs.sshclient.GetConnectionState().Connected)
                    {
						RebexTerminal.cs.sshclient.Disconnect();
                    }
					RebexTerminal.cs.sshclient.Dispose();
                }
                else if (RebexTerminal == null)
                {
                    throw new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound);
                }
            }
            catch
            { }
        }

        //----------------------------------------------------------------------------
        // Disconnect COM
        //----------------------------------------------------------------------------
        public void DisconnectCOM(IRuntimeContext context)
        {
            try
            {
                // Whether a factory is present decides the path; the port itself is reached
                // through cs.com.
                if (RebexTerminal.cs.factory != null)
                {
                    if (RebexTerminal.cs.com.IsOpen)
                    {
                        RebexTerminal.cs.com.Close();
                    }
                    // Clearing the factory means a repeated call takes the branch below.
                    RebexTerminal.cs.factory = null;
                }
                else if (RebexTerminal.cs.factory == null)
                {
                    RebexTerminal.Dispose();
                    throw new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound);
                }

                // The dialog is disposed after the port; without a factory it was disposed above.
                if (RebexTerminal != null)
                {
                    RebexTerminal.Dispose();
                }
                else 
                {
                    throw new ActivityException(TerminalErrors.SessionNotFound, R.ErrorSessionNotFound);
                }
            }
            catch
            { }
        }
          #endregion
    }
}
