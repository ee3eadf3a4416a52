using IRP.Common.Enumerator;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace IRP.Common.Extension
{
    /// <summary>
    /// IRP sharp extension class.
    /// </summary>
    internal static class GeneralExtension
    {
        /// <summary>
        /// To Base64 string
        /// <para>Extension method for byte conversion.</para>
        /// </summary>
        /// <param name="content">byte array to be converted</param>
        /// <returns>base 64 string converted from byte array</returns>
        internal static string ToB64(this byte[] content)
            => Convert.ToBase64String(content);

        /// <summary>
        /// GetValue
        /// <para>Extension method to get dictionary value based on key.</para>
        /// </summary>
        /// <param name="dict">dictionary object to extended from</param>
        /// <param name="key">dictionary key</param>
        /// <returns>matching value or null</returns>
        internal static string GetValue(this Dictionary<string, string> dict, string key)
        {
            // A missing key returns null instead of throwing KeyNotFoundException; a null key
            // still throws.
            if (!dict.ContainsKey(key))
                return null;

            return dict[key];
        }

        /// <summary>
        /// GetValueFromDescription
        /// <para>Extension method to get enum value based on its description obtained from <see cref="DescriptionAttribute"/>.
        /// <para>If description does not match any enum's description obtained using the <see cref="DescriptionAttribute"/>
        /// then we take the enum's name to match the given description.</para>
        /// </para>
        /// </summary>
        /// <typeparam name="T">Type of enum to find corresponding enum of.</typeparam>
        /// <param name="description">description to perform search</param>
        /// <returns>matching enum from the given description</returns>
        /// <exception cref="ArgumentException">when no matching enum is found from description</exception>
        internal static T GetValueFromDescription<T>(this string description) where T : Enum
        {
            // Fields come back in declaration order, so the first match wins when descriptions or
            // names repeat.
            foreach (var field in typeof(T).GetFields())
            {
                // A field with a DescriptionAttribute is matched only by that description, never
                // by its name.
                if (System.Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
                {
                    if (attribute.Description == description)
                        return (T)field.GetValue(null);
                }
                else if (field.Name == description)
                    return (T)field.GetValue(null);
            }

            // Thrown when no field matches, including when description is null.
            throw new ArgumentException("Not found.", nameof(description));
        }

    }
}
