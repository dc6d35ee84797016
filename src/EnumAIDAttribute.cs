using System;
using System.Reflection;
using System.Xml.Serialization;
using System.Resources;

namespace BelveNex.Plugins.Terminal
{
    /// <summary>Specifies the resource file for a class.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public sealed class EnumAIDAttribute : ResourcedAttribute
    {
        private const string EnumLabelPrefix = "AID";

        /// <summary>Creates the attribute.</summary>
        public EnumAIDAttribute() {}

        #region Public Properties
        /// <summary>Whether to hide the field in the UI.</summary>
        public bool HideFromLists { get; set; }

        /// <summary>The default label.</summary>
        public string Label { get; set; }

        /// <summary>The resource name of the label.</summary>
        public string LabelResource { get; set; }

        /// <summary>Any additional info that needs to be saved with the enum.</summary>
        public string Parameter { get; set; }
        #endregion

        /// <summary>Gets the label for the enumeration value.</summary>
        public static string GetLabel(FieldInfo fi, EnumAIDAttribute attr)
        {
            // Without a resource class, the plain Label is returned and LabelResource is ignored.
            if (attr.ResourceClass == null) return attr.Label;
            PropertyInfo pi = attr.ResourceClass.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.Public);
            ResourceManager rm = (ResourceManager)pi.GetValue(null, null);
            // The resource name falls back to "AID" plus the field name. For example, a field
            // named Enter looks up "AIDEnter".
            string enumResource = attr.LabelResource; if (enumResource == null) enumResource = EnumLabelPrefix + fi.Name;
            // Uses the current UI culture; the result is null when no resource of that name
            // exists.
            return rm.GetString(enumResource);
        }
    }
}
