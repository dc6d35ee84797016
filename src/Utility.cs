using BelveNex.Resources.Plugins;
using BelveNex.Resources.Plugins.Terminal;

namespace BelveNex.Plugins.Terminal
{
    /// <summary>
    /// Enumeration AIDs type
    /// </summary>
    public enum AID
    {
        /// <summary>
        /// Enter AID
        /// </summary>
        [EnumAID(ResourceClass = typeof(R), Parameter = "aid_enter")]
        Enter = 0,
        /// <summary>
        /// Tab AID
        /// </summary>
        [EnumAID(ResourceClass = typeof(R), Parameter = "aid_tab")]
        Tab = 1,
    }
    /// <summary>
    /// Enumeration of Markup ASCII types represent "ENTER" "TAB".
    /// </summary>
    public enum ASCII
    {
        /// <summary>
        /// ASCII "ENTER"
        /// </summary>
        [EnumMarkup(ResourceClass=typeof(R), Parameter="ascii_enter")]
        Enter = 0,
        /// <summary>
        /// ASCII "TAB"
        /// </summary>
        [EnumMarkup(ResourceClass=typeof(R), Parameter="ascii_tab")]
        Tab = 1,
    }

}
