// Stand-in for the automation host's plug-in SDK: the attributes of one step, read from and written as
// one AML element, for example <AMTERMINAL ACTIVITY="connect" SESSION="s1" HOST="localhost" />.
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace BelveNex.Plugins
{
    public class AmlParam
    {
        private const string Yes = "YES";
        private const string No = "NO";

        private readonly XElement element;

        public AmlParam(string elementName) : this(new XElement(elementName))
        {
        }

        public AmlParam(XElement element)
        {
            this.element = element;
        }

        public override string ToString()
        {
            return element.ToString(SaveOptions.DisableFormatting);
        }

        private XAttribute Find(string name)
        {
            return element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, name, StringComparison.OrdinalIgnoreCase));
        }

        public string GetString(string name)
        {
            return GetString(name, null);
        }

        public string GetString(string name, string defaultValue)
        {
            XAttribute attribute = Find(name);
            return attribute == null ? defaultValue : attribute.Value;
        }

        public bool GetBoolean(string name, bool defaultValue)
        {
            string value = GetString(name);
            if (string.Equals(value, Yes, StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(value, No, StringComparison.OrdinalIgnoreCase)) return false;
            return defaultValue;
        }

        public T GetEnum<T>(string name)
        {
            return GetEnum(name, default(T), false);
        }

        public T GetEnum<T>(string name, T defaultValue)
        {
            return GetEnum(name, defaultValue, false);
        }

        /// <summary>Reads an enum by its EnumMarkup parameter or its member name, ignoring case.</summary>
        public T GetEnum<T>(string name, T defaultValue, bool required)
        {
            string value = GetString(name);
            if (string.IsNullOrEmpty(value))
            {
                if (required) throw new MissingRequiredParameterException(name);
                return defaultValue;
            }
            foreach (FieldInfo fi in typeof(T).GetFields(BindingFlags.Static | BindingFlags.Public))
            {
                if (string.Equals(ParameterOf(fi), value, StringComparison.OrdinalIgnoreCase))
                    return (T)fi.GetValue(null);
            }
            return defaultValue;
        }

        public void Set(string name, string value)
        {
            Set(name, value, false);
        }

        /// <summary>A value that is not required is left out when empty.</summary>
        public void Set(string name, string value, bool required)
        {
            XAttribute attribute = Find(name);
            if (attribute != null) attribute.Remove();
            if (required || !string.IsNullOrEmpty(value))
                element.SetAttributeValue(name, value ?? string.Empty);
        }

        public void Set(string name, bool value)
        {
            Set(name, value, false);
        }

        public void Set(string name, bool value, bool required)
        {
            Set(name, value ? Yes : No, required);
        }

        public void Set(string name, Enum value)
        {
            Set(name, value, false);
        }

        public void Set(string name, Enum value, bool required)
        {
            Set(name, ParameterOf(value.GetType().GetField(value.ToString())), required);
        }

        private static string ParameterOf(FieldInfo fi)
        {
            var markup = fi.GetCustomAttribute<EnumMarkupAttribute>();
            return markup != null && markup.Parameter != null ? markup.Parameter : fi.Name;
        }
    }
}
