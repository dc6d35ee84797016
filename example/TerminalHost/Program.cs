// The one short example that does the host's part: it reads an AML task file, lists the action's
// activities, then loads, describes and saves each step through its activity and binder. It would run
// the task through the runtime hook, behind the host's licence check; this host holds no licence.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml.Linq;
using BelveNex.Plugins;
using BelveNex.Plugins.Terminal.Actions;

namespace TerminalHost
{
    public static class Program
    {
        /// <summary>The licence this host holds.</summary>
        private const LicenseType HeldLicense = LicenseType.None;

        public static int Main(string[] args)
        {
            // The program uses three exit codes: 2 when the arguments are wrong (it needs exactly
            // one, the task file path), 1 when the licence check refuses the run, and 0 when every
            // step has run.
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: TerminalHost TASK.aml");
                return 2;
            }
            var action = new TerminalAction();
            var metadata = typeof(TerminalAction).GetCustomAttribute<ActionMetadataAttribute>();
            // The ResourceClass is read through a static ResourceManager property, and the null
            // arguments read it with no target and no index. If TerminalAction lacks
            // ActionMetadataAttribute, metadata is null and this line throws.
            var resources = (ResourceManager)metadata.ResourceClass.GetProperty("ResourceManager").GetValue(null, null);

            Console.WriteLine("{0} activities:", resources.GetString(metadata.TitleResource));
            foreach (Type type in action.ActivityOrder)
            {
                // The {0,-11} format pads the id on the right to 11 characters, so the labels line
                // up in one column. An id of 11 characters or more simply pushes its label along.
                Console.WriteLine("  {0,-11} {1}", type.GetCustomAttribute<ActivityAttribute>().Id,
                    resources.GetString(type.GetCustomAttribute<ActivityMetadataAttribute>().LabelResource));
            }

            // One context serves every step. Its Info is set to the step's activity before Load,
            // Save and Run, because StepContext derives its cipher key from Info.Action.
            var context = new StepContext(null);
            var steps = new List<KeyValuePair<ActivityInfo, GenericBinder>>();
            Console.WriteLine("Steps:");
            // Each child element of the task file's root is one step, handled in file order. The
            // match on the ACTIVITY id is case-sensitive. First throws if no activity in
            // ActivityOrder has that id, so one unknown id ends the program before anything runs.
            foreach (XElement element in XElement.Load(args[0]).Elements())
            {
                var p = new AmlParam(element);
                string id = p.GetString("ACTIVITY");
                Type type = action.ActivityOrder.First(t => t.GetCustomAttribute<ActivityAttribute>().Id == id);
                var activity = (ActivityInfo)Activator.CreateInstance(type);
                var binder = (GenericBinder)Activator.CreateInstance(type.GetCustomAttribute<ActivityAttribute>().BinderType);
                context.Info = activity;
                binder.Load(p, context);

                var description = new DescribeStepArgs(binder);
                activity.DescribeStep(description);
                // The saved copy starts as an empty element with the same name and ACTIVITY set
                // first. Printed after the description, it shows which attributes the binder
                // writes back from what it loaded.
                var saved = new AmlParam(element.Name.LocalName);
                saved.Set("ACTIVITY", id);
                binder.Save(saved, context);
                Console.WriteLine("  {0}", description.Builder);
                Console.WriteLine("    {0}", saved);
                steps.Add(new KeyValuePair<ActivityInfo, GenericBinder>(activity, binder));
            }

            // The check comes only after every step has been loaded, described and printed, so a
            // refused task still lists its steps. HeldLicense is None, so any action that needs a
            // licence other than None is refused with exit code 1.
            if (metadata.LicenseNeeded != LicenseType.None && metadata.LicenseNeeded != HeldLicense)
            {
                Console.WriteLine("Run refused: the action needs an {0} licence and this host holds none.", metadata.LicenseNeeded);
                return 1;
            }
            // Steps run in file order, each with the binder loaded for it earlier, so the runs see
            // no changes made to the file after loading.
            foreach (var step in steps)
            {
                context.Info = step.Key;
                step.Key.Run(step.Value, context);
            }
            return 0;
        }
    }
}
