/*
 * Gives the terminal plugin its group name, read from R.PluginGroup.
 */
using BelveNex.Plugins;
using BelveNex.Resources.Plugins.Terminal;

namespace BelveNex.Plugins.Terminal
{
    public class TerminalPlugin : PluginInfo
    {
        public override string Group
        {
            get { return R.PluginGroup; }
        }
    }
}
