/*
 * Collects small helpers for strings, collections, times and enums. These are UTF-8 hashing (each
 * digest wrapper creates and disposes its own algorithm and delegates to Digest), tolerant Base64
 * conversion, null-or-empty tests, Unix-millisecond time conversion, enum descriptions used for
 * the PEM labels, and mail-domain extraction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Mail;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Secure.Auth.Suite.Common.Extensions
{
    static class StringExtensions
    {
        /// <summary>
        /// Encodes the text as UTF-8 before hashing; the caller keeps ownership of the algorithm
        /// and must dispose it.
        /// </summary>
        public static byte[] Digest(this string inputString, HashAlgorithm algorithm)
        {
            return algorithm.ComputeHash(Encoding.UTF8.GetBytes(inputString));
        }

        public static byte[] SHA1Digest(this string inputString)
        {
            // SHA-1 gives 20 bytes, SHA-256 gives 32 and SHA-512 gives 64.
            using (SHA1 algorithm = SHA1.Create())
            {
                return Digest(inputString, algorithm);
            }
        }

        public static byte[] SHA256Digest(this string inputString)
        {
            using (SHA256 algorithm = SHA256.Create())
            {
                return Digest(inputString, algorithm);
            }
        }

        public static byte[] SHA512Digest(this string inputString)
        {
            using (SHA512 algorithm = SHA512.Create())
            {
                return Digest(inputString, algorithm);
            }
        }

        public static string Base64Decode(this string base64EncodedData)
        {
            // Null and empty inputs come back unchanged, and text that is not valid Base64 is also
            // returned as given, so a caller cannot tell decoded output from the original.
            // Trailing NUL characters are trimmed from decoded text.
            if (string.IsNullOrEmpty(base64EncodedData)) return base64EncodedData;
            try
            {
                var data = Convert.FromBase64String(base64EncodedData);
                return Encoding.UTF8.GetString(data).TrimEnd('\0');
            }
            catch (FormatException)
            {
                return base64EncodedData;
            }
        }

        public static string Base64Encode(this string plainText)
        {
            // Unlike Base64Decode, a null input yields an empty string rather than null.
            if (string.IsNullOrEmpty(plainText)) return "";
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }

        public static bool IsNullOrEmpty(this string value)
        {
            return (string.IsNullOrEmpty(value));
        }

        public static bool IsNotNullNorEmpty(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        public static bool IsNullOrEmpty<T>(this ICollection<T> list)
        {
            return list == null || list.Count == 0;
        }

        public static bool IsNotNullNorEmpty<T>(this ICollection<T> list)
        {
            return !IsNullOrEmpty(list);
        }

        /// <summary>
        /// Queue&lt;T&gt; does not implement ICollection&lt;T&gt;, which is why it has its own pair
        /// of overloads.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this Queue<T> list)
        {
            return list == null || list.Count == 0;
        }

        public static bool IsNotNullNorEmpty<T>(this Queue<T> list)
        {
            return !IsNullOrEmpty(list);
        }

        public static DateTime ToDateTime(this long timestamp)
        {
            // Reads the value as milliseconds since the Unix epoch in UTC, then converts it to the
            // machine's local time zone, so the same value shows different wall-clock times on
            // hosts set to different zones.
            return DateTimeOffset.FromUnixTimeMilliseconds(timestamp).UtcDateTime.ToLocalTime();
        }

        public static long ToUnixTimestamp(this DateTime dateTime)
        {
            // A DateTime of Utc kind is read as UTC, while Local or Unspecified kind is read as
            // local time; this matches the local output of ToDateTime, so a round trip keeps the
            // same instant.
            return new DateTimeOffset(dateTime).ToUnixTimeMilliseconds();
        }

        public static string GetEnumDescription(this Enum enumObj)
        {
            // For a value that is not a single named member, such as a cast number or a flags
            // combination, ToString gives text with no matching field, and the method returns an
            // empty string.
            FieldInfo fieldInfo = enumObj.GetType().GetField(enumObj.ToString());

            if (fieldInfo == null)
                return string.Empty;

            var attribArray = (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);

            // Falls back to the member name when there is no DescriptionAttribute or when its text
            // is empty.
            if (attribArray.Length == 0 || string.IsNullOrEmpty(attribArray[0].Description))
                return enumObj.ToString();
            else
                return attribArray[0].Description;
        }

        public static string GetDomainName(this string address)
        {
            // Returns the part after the @; MailAddress throws a FormatException on input it
            // cannot parse.
            return new MailAddress(address).Host;
        }

        public static string ReplaceLineFeedCharacters(this string certStr)
        {
            // Turns only the exact sequences &#13 and &#10 into a carriage return and a line feed;
            // all other text is left as it is.
            return certStr.Replace("&#13", "\r").Replace("&#10", "\n");
        }
    }
}
