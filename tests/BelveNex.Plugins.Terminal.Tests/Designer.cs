/*
 * Load parses the markup into an AmlParam and fills a new binder through a StepContext for the
 * activity. Save has the binder write into an empty AMTERMINAL element and reparses its text.
 * Describe runs the activity's DescribeStep and returns the built text.
 */
using System.Xml.Linq;

namespace BelveNex.Plugins.Terminal.Tests
{
    /// <summary>Loads and saves a step as the designer does, through the host's context.</summary>
    internal static class Designer
    {
        public static T Load<T>(ActivityInfo activity, string aml) where T : GenericBinder, new()
        {
            var binder = new T();
            binder.Load(new AmlParam(XElement.Parse(aml)), new StepContext(activity));
            return binder;
        }

        public static XElement Save(ActivityInfo activity, GenericBinder binder)
        {
            var p = new AmlParam("AMTERMINAL");
            binder.Save(p, new StepContext(activity));
            return XElement.Parse(p.ToString());
        }

        public static string Describe(ActivityInfo activity, GenericBinder binder)
        {
            var args = new DescribeStepArgs(binder);
            activity.DescribeStep(args);
            return args.Builder.ToString();
        }
    }
}
