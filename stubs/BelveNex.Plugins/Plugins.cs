// Stand-in for the automation host's plug-in SDK (assembly BelveNex.Plugins). The host program is not
// to be had; this holds the plug-in base classes and attributes with the members the plug-in calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Text;

namespace BelveNex.Plugins
{
    /// <summary>The licence an action needs before the host runs its steps.</summary>
    public enum LicenseType
    {
        None,
        Advanced
    }

    /// <summary>Base of a plug-in: the group its actions are listed under.</summary>
    public abstract class PluginInfo
    {
        public abstract string Group { get; }
    }

    /// <summary>Base of an action: its activities and the session attribute its steps share.</summary>
    public abstract class ActionInfo
    {
        private const string SessionParameter = "SESSION";

        public abstract string CryptPassphrase { get; }

        protected abstract Type[] GetActivityOrder();

        /// <summary>The activities in the order the designer lists them.</summary>
        public Type[] ActivityOrder
        {
            get { return GetActivityOrder(); }
        }

        public virtual string DefaultSessionName
        {
            get { return "TermSession1"; }
        }

        public bool HasSession(AmlParam p)
        {
            return !string.IsNullOrEmpty(p.GetString(SessionParameter));
        }

        public string GetSessionName(AmlParam p)
        {
            return p.GetString(SessionParameter);
        }

        public void SetSessionName(AmlParam p, string sessionName)
        {
            p.Set(SessionParameter, sessionName);
        }
    }

    /// <summary>Base of an activity: the errors it declares and the text that describes a step.</summary>
    public abstract class ActivityInfo
    {
        private ActionInfo action;

        /// <summary>The action named by the activity's <see cref="ActivityAttribute.BelongsTo"/>.</summary>
        public ActionInfo Action
        {
            get
            {
                if (action == null)
                    action = (ActionInfo)Activator.CreateInstance(GetType().GetCustomAttribute<ActivityAttribute>().BelongsTo);
                return action;
            }
        }

        public virtual void DeclareExceptions(IList<BelveNexException> exceptions)
        {
        }

        public abstract void DescribeStep(DescribeStepArgs args);

        /// <summary>Runs a step: the host calls it with the step's loaded binder.</summary>
        public abstract void Run(GenericBinder binder, IRuntimeContext context);
    }

    public class DescribeStepArgs
    {
        public DescribeStepArgs(GenericBinder binder)
        {
            Binder = binder;
            Builder = new StringBuilder();
        }

        public GenericBinder Binder { get; private set; }

        public StringBuilder Builder { get; private set; }
    }

    /// <summary>Base of a binder: the attributes of one step, loaded from and saved to AML.</summary>
    public class GenericBinder : INotifyPropertyChanged
    {
        private string sessionName;

        public event PropertyChangedEventHandler PropertyChanged;

        public string SessionName
        {
            get { return sessionName; }
            set { sessionName = value; RaisePropertyChanged("SessionName"); }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void Load(AmlParam p, IContext context)
        {
        }

        public virtual void Save(AmlParam p, IContext context)
        {
        }
    }

    /// <summary>What a binder may ask of the designer while it loads and saves a step.</summary>
    public interface IContext
    {
        ActivityInfo Info { get; }

        string Encrypt(string value);

        string Decrypt(string value);

        bool IsEncrypted(string value);
    }

    /// <summary>What a running step may ask of the host.</summary>
    public interface IRuntimeContext
    {
        void PumpMessages();

        bool IsTaskAborting { get; }

        /// <summary>The task's open sessions by name.</summary>
        IDictionary<string, object> Sessions { get; }

        /// <summary>Gives a step's result to the task's variable of that name.</summary>
        void SetVariable(string name, string value);
    }

    public class BelveNexException : Exception
    {
        public BelveNexException(string message) : base(message)
        {
        }
    }

    /// <summary>An error a step raises, with the code a workflow handles it by.</summary>
    public class ActivityException : BelveNexException
    {
        public ActivityException(Enum code, string message) : base(message)
        {
            Code = code;
        }

        public Enum Code { get; private set; }
    }

    public class MissingRequiredParameterException : BelveNexException
    {
        public MissingRequiredParameterException(string parameter)
            : base("The required parameter " + parameter + " is missing.")
        {
            Parameter = parameter;
        }

        public string Parameter { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionAttribute : Attribute
    {
        public string Tag { get; set; }
        public Type DefaultActivity { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionMetadataAttribute : Attribute
    {
        public string TitleResource { get; set; }
        public string DescriptionResource { get; set; }
        public int HelpId { get; set; }
        public string KeywordsResource { get; set; }
        public Type ResourceClass { get; set; }
        public string LicenseId { get; set; }
        public LicenseType LicenseNeeded { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Id { get; set; }
        public Type BelongsTo { get; set; }
        public Type BinderType { get; set; }
        public string DefaultAttribute { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityMetadataAttribute : Attribute
    {
        public string LabelResource { get; set; }
        public string TitleResource { get; set; }
        public string KeywordsResource { get; set; }
        public int HelpId { get; set; }
        public bool CreatesSession { get; set; }
        public Type ResourceClass { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class LegacyActivityAttribute : Attribute
    {
        public string ActionTag { get; set; }
    }

    /// <summary>An attribute whose texts come from a resource class.</summary>
    public class ResourcedAttribute : Attribute
    {
        public Type ResourceClass { get; set; }
    }

    /// <summary>How an enum member is written in AML and labelled in the designer.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class EnumMarkupAttribute : ResourcedAttribute
    {
        private const string EnumLabelPrefix = "EnumLabel";

        public string Label { get; set; }

        public string LabelResource { get; set; }

        public string Parameter { get; set; }

        /// <summary>The label resource, "EnumLabel" plus the field name unless one is named.</summary>
        public static string GetLabel(FieldInfo fi, EnumMarkupAttribute attr)
        {
            if (attr.ResourceClass == null) return attr.Label;
            PropertyInfo pi = attr.ResourceClass.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.Public);
            var rm = (System.Resources.ResourceManager)pi.GetValue(null, null);
            return rm.GetString(attr.LabelResource ?? EnumLabelPrefix + fi.Name);
        }
    }
}
