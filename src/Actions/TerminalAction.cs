/*
 * Registers the terminal action with the plugin host through its attributes, which give it a tag,
 * name ConnectActivity as its default activity, point title, description and keywords at resource
 * keys and require an advanced license.
 */
using BelveNex.Plugins;
using System;
using System.Windows.Forms;
using BelveNex.Plugins.Terminal.Activities.Terminal;

namespace BelveNex.Plugins.Terminal.Actions
{
    [Action(Tag = "amterminal", DefaultActivity = typeof(ConnectActivity))]
    [ActionMetadata(TitleResource = "ActionTitleTerminal",
                    DescriptionResource = "ActionDescriptionTerminal1",
                    HelpId = 1005500,
                    KeywordsResource = "KeywordsTerminal",
                    ResourceClass = typeof(BelveNex.Resources.Plugins.Terminal.R),
                    LicenseId = "0065D63A-7B2D-49C7-9777-15C0B626E5CA",
                    LicenseNeeded = BelveNex.Plugins.LicenseType.Advanced)]

    public class TerminalAction : ActionInfo
    {
        public override string CryptPassphrase
        {
            get
            {
                // Returns the same constant string for every instance.
                return "CRYPT_PASSPHRASE_PLACEHOLDER";
            }
        }

        protected override Type[] GetActivityOrder()
        {
            // The order of this array is the order returned for the six activities; connect comes
            // first, matching the DefaultActivity named in the attribute above.
            return new Type[] { typeof(ConnectActivity),
                                typeof(DisconnectActivity),
                                typeof(SendTextActivity),
                                typeof(GetTextActivity),
                                typeof(WaitForActivity),
                                typeof(ControlActivity)
 };
        }
    }
}
