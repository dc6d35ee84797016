/*
 * Reflection helpers that map enum members to and from the strings carried by EnumMarkupAttribute
 * and EnumAIDAttribute, and walk an enum's members. Every method reads the enum's public static
 * fields and treats each field as one member, so lookups match by boxed value and fall back to the
 * first field reflection returns. Label text comes from the attributes' static GetLabel helpers,
 * and members without markup fall back to null or to ToString.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace BelveNex.Plugins.Terminal
{
	[ComVisible(false)]
	public static class EnumAIDExtensions
	{
		/// <summary>
		/// Finds the field whose value equals e and returns its first markup Parameter, or null
		/// when no field matches or the field has no EnumMarkupAttribute.
		/// </summary>
		public static string GetParameter(this Enum e) {
			Type enumType = e.GetType();
			FieldInfo[] enumValues = enumType.GetFields(BindingFlags.Static | BindingFlags.Public);

			foreach(FieldInfo fi in enumValues) {
				if(fi.GetValue(e).Equals(e)) {
					EnumMarkupAttribute[] attrs = (EnumMarkupAttribute[]) fi.GetCustomAttributes(typeof(EnumMarkupAttribute), false);
					if(attrs == null || attrs.Length < 1) return null;

					return attrs[0].Parameter;
				}
			}
			return null;
		}

		/// <summary>
		/// Same lookup as GetParameter, but it returns the label that EnumMarkupAttribute.GetLabel
		/// builds from the field and its attribute.
		/// </summary>
		public static string GetLabel(this Enum e) {
			Type enumType = e.GetType();
			FieldInfo[] enumValues = enumType.GetFields(BindingFlags.Static | BindingFlags.Public);

			foreach(FieldInfo fi in enumValues) {
				if(fi.GetValue(e).Equals(e)) {
					EnumMarkupAttribute[] attrs = (EnumMarkupAttribute[]) fi.GetCustomAttributes(typeof(EnumMarkupAttribute), false);
					if(attrs == null || attrs.Length < 1) return null;

					return EnumMarkupAttribute.GetLabel(fi, attrs[0]);
				}
			}
			return null;
		}

		/// <summary>
		/// Same lookup, but it reads EnumAIDAttribute instead of EnumMarkupAttribute.
		/// </summary>
		public static string GetAIDLabel(this Enum e) {
			Type enumType = e.GetType();
			FieldInfo[] enumValues = enumType.GetFields(BindingFlags.Static | BindingFlags.Public);

			foreach(FieldInfo fi in enumValues) {
				if(fi.GetValue(e).Equals(e)) {
					EnumAIDAttribute[] attrs = (EnumAIDAttribute[]) fi.GetCustomAttributes(typeof(EnumAIDAttribute), false);
					if(attrs == null || attrs.Length < 1) return null;

					return EnumAIDAttribute.GetLabel(fi, attrs[0]);
				}
			}
			return null;
		}

		/// <summary>
		/// Compares e only with the first field's value, so a later member that shares that value
		/// also counts as first.
		/// </summary>
		public static bool IsFirst(this Enum e) {
			FieldInfo[] enumValues = e.GetType().GetFields(BindingFlags.Static | BindingFlags.Public);
			if(enumValues.Length < 1) return false;

			return enumValues[0].GetValue(e).Equals(e);
		}

		/// <summary>
		/// The unboxing cast to int needs an enum whose underlying type is int. For an enum with
		/// values 0, 1 and 2, ord 2 returns the third member, and ord 5 returns the first member
		/// through GetDefault.
		/// </summary>
		public static T GetFromOrdinal<T>(int ord) {
			Type enumType = typeof(T);
			FieldInfo[] enumValues = enumType.GetFields(BindingFlags.Static | BindingFlags.Public);

			foreach(FieldInfo fi in enumValues) {
				if((int) fi.GetValue(enumType) == ord) return (T) fi.GetValue(enumType);
			}
			return GetDefault<T>();
		}

		public static T GetFromParameter<T>(string parameter) {
			return GetFromParameter<T>(parameter, StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Returns the first member whose first EnumMarkupAttribute has a Parameter equal to the
		/// argument under the given comparison, or the first member when none matches. Members
		/// without a Parameter are skipped.
		/// </summary>
		public static T GetFromParameter<T>(string parameter, StringComparison comparison) {
			Type enumType = typeof(T);
			FieldInfo[] enumValues = enumType.GetFields(BindingFlags.Static | BindingFlags.Public);

			foreach(FieldInfo fi in enumValues) {
				EnumMarkupAttribute[] attrs = (EnumMarkupAttribute[]) fi.GetCustomAttributes(typeof(EnumMarkupAttribute), false);
				if(attrs != null && attrs.Length > 0) {
					if(attrs[0].Parameter != null && attrs[0].Parameter.Equals(parameter, comparison)) return (T) fi.GetValue(enumType);
				}
			}
			return GetDefault<T>();
		}

		/// <summary>
		/// Falls back to default(T) only when T has no public static fields, for example a type
		/// that is not an enum.
		/// </summary>
		public static T GetDefault<T>() {
			Type enumType = typeof(T);
			FieldInfo[] enumValues = enumType.GetFields(BindingFlags.Static | BindingFlags.Public);
			if(enumValues.Length < 1) return default(T);
			return (T) enumValues[0].GetValue(enumType);
		}

		private static string GetDisplayString(FieldInfo fi, EnumMarkupAttribute[] a) {
			if(a == null || a.Length < 1) return null;
			return EnumMarkupAttribute.GetLabel(fi, a[0]);
		}

		/// <summary>
		/// Builds a Dictionary&lt;type, string&gt; from each member to its markup label, or to
		/// ToString when the member has no label. A non-empty selectedValues keeps only members
		/// whose int value appears in it.
		/// </summary>
		public static IDictionary ExtractAsDictionary(Type type, params IConvertible[] selectedValues) {
			Type dictType = typeof(Dictionary<,>).GetGenericTypeDefinition().MakeGenericType(type, typeof(string));
			IDictionary d = (IDictionary) Activator.CreateInstance(dictType);

			FieldInfo[] fields = type.GetFields(BindingFlags.Static | BindingFlags.Public);
			foreach(FieldInfo fi in fields) {
				IConvertible enumValue = (IConvertible) fi.GetValue(null);
				if(selectedValues.Length > 0 && !selectedValues.Any(v => (int) v == (int) enumValue)) continue;

				EnumMarkupAttribute[] attrs = (EnumMarkupAttribute[]) fi.GetCustomAttributes(typeof(EnumMarkupAttribute), false);
				string displayStr = GetDisplayString(fi, attrs);
				if(displayStr == null) displayStr = enumValue.ToString();

				// Add throws if two members share a value, because the key would be duplicated.
				d.Add(enumValue, displayStr);
			}
			return d;
		}

		public delegate bool EnumEnumerator(object enumInstance, FieldInfo fieldInfo);

		public static void EnumEnums(Type enumType, EnumEnumerator enumEnum) {
			FieldInfo[] enumValues = enumType.GetFields(BindingFlags.Static | BindingFlags.Public);

			foreach(FieldInfo fi in enumValues) {
				// The callback returns false to stop the walk early.
				if(! enumEnum(fi.GetValue(null), fi)) break;
			}
		}

		/// <summary>
		/// Returns the first member for which the callback returns true, or null when none does.
		/// </summary>
		public static object FindEnum(Type enumType, EnumEnumerator enumEnum) {
			FieldInfo[] enumValues = enumType.GetFields(BindingFlags.Static | BindingFlags.Public);

			foreach(FieldInfo fi in enumValues) {
				object obj = fi.GetValue(null);
				if(enumEnum(obj, fi)) return obj;
			}
			return null;
		}

		/// <summary>
		/// Lazy iterator, so the reflection runs only when enumeration starts. The cast throws if
		/// the type has a public static field that is not an enum value.
		/// </summary>
		public static IEnumerable<Enum> EnumerateEnum(Type type) {
			FieldInfo[] fields = type.GetFields(BindingFlags.Static | BindingFlags.Public);
			foreach(FieldInfo fi in fields) {
				Enum e = (Enum) fi.GetValue(null);
				yield return e;
			}
		}
	}
}
