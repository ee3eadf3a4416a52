using System;
using System.ComponentModel;
using System.Reflection;

namespace IRP.Common.Extension
{
    /// <summary>
    /// EnumExtension class to contain all enum extension methods
    /// </summary>
	internal static class EnumExtension
	{
        /// <summary>
        /// GetDescription
        /// <para>Extension method to obtain the description of an enum value based on its <see cref="DescriptionAttribute"/> value.</para>
        /// </summary>
        /// <typeparam name="T">The type of the enum to get value from.</typeparam>
        /// <param name="enumValue">enum value</param>
        /// <returns>description or name of enum value</returns>
        public static string GetDescription<T>(this T enumValue) where T : struct, IConvertible
		{
			// Non-enum structs return null rather than a name.
			if (!typeof(T).IsEnum)
				return null;

			string description = enumValue.ToString();
			// Combined flag values or undefined numbers have no matching field, so the plain
			// ToString text is returned for them.
			var fieldInfo = enumValue.GetType().GetField(enumValue.ToString());
			if (fieldInfo != null)
			{
				var descriptionAttrs = fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), true);
				// Only the first DescriptionAttribute is used when several are present.
				if (descriptionAttrs != null && descriptionAttrs.Length > 0)
					description = ((DescriptionAttribute)descriptionAttrs[0]).Description;
			}
			return description;
		}
    }
}
