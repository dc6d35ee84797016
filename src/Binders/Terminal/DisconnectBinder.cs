using System;
using BelveNex.Resources.Plugins;

namespace BelveNex.Plugins.Terminal.Binders.Terminal
{
    /// <summary>
    /// Binder class for the Disconnect activity.
    /// </summary>
    public class DisconnectBinder : GenericBinder
    {
        /// <summary>
        /// Reads the Automation Markup Language (AML) Parameter (AmlParam)
        /// </summary>
        /// <param name="p">The parameter object that contain the activity data.</param>
        /// <param name="context">The project context.</param>
        public override void Load(AmlParam p, IContext context)
        {
            // The base load runs first so the shared binder state is read before the session name
            // is set here.
            base.Load(p, context);
            // A step saved without a session falls back to the action's default session name, so
            // SessionName is never left unset by this branch.
            if (context.Info.Action.HasSession(p))
                SessionName = context.Info.Action.GetSessionName(p);
            else
                SessionName = context.Info.Action.DefaultSessionName;
        }

        /// <summary>
        /// Writes the contents of the activity to the Automation Markup Language (AML) Parameter.
        /// </summary>
        /// <param name="p">The parameter object in Automation Markup Language (AML).</param>
        /// <param name="context">The project context.</param>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            // The session name is always written, even when it came from the default, so a reload
            // takes the first branch of Load.
            context.Info.Action.SetSessionName(p, SessionName);
        }
    }
}
