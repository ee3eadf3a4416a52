/*
 * Holds, as public constants, the message formats, category names and description strings used by
 * the charset classes; GetCategory of each Korean charset returns SKoreanCategory.
 */
using System.Runtime.CompilerServices;
namespace SBChSConvConsts
{
    /// <summary>
    /// C# const strings are copied at compile time into each assembly that reads them, so a changed
    /// value reaches other assemblies only after they are rebuilt.
    /// </summary>
    public class __Global
    {
        /// <summary>
        /// Both formats take two arguments through the {0} and {1} placeholders; if filled with
        /// string.Format, passing fewer than two throws FormatException.
        /// </summary>
        public const string SEncodingError = "{0} ecoding error: {1}";

        public const string SDecodingError = "{0} decoding error: {1}";

        public const string SIllegalCharacter = "Illegal character";

        /// <summary>
        /// Category names; SKoreanCategory below is the one GetCategory returns for CP949, EUC-KR,
        /// ISO-2022-KR and Johab.
        /// </summary>
        public const string SUnicodeCategory = "Unicode";

        public const string SArabicCategory = "Arabic";

        public const string SBalticCategory = "Baltic";

        public const string SCelticCategory = "Celtic";

        public const string SCyrillicCategory = "Cyrillic";

        public const string SGreekCategory = "Greek";

        public const string SHebrewCategory = "Hebrew";

        public const string SNordicCategory = "Nordic";

        public const string SIcelandicCategory = "Icelandic";

        public const string STurkishCategory = "Turkish";

        public const string SRomanianCategory = "Romanian";

        public const string SVietnameseCategory = "Vietnamese";

        public const string SGeorgianCategory = "Georgian";

        public const string SArmenianCategory = "Armenian";

        public const string STajikCategory = "Tajik";

        public const string SThaiCategory = "Thai";

        public const string SUSCategory = "United States";

        public const string SCentralEuropeanCategory = "Central European";

        public const string SSouthEuropeanCategory = "South European";

        public const string SWesternEuropeanCategory = "Western European";

        public const string SChineseCategory = "Chinese";

        public const string SJapaneseCategory = "Japanese";

        public const string SKoreanCategory = "Korean";

        /// <summary>
        /// Descriptions for the Unicode, US-ASCII and ISO-8859-1 charsets, in the same style as the
        /// Korean GetDescription strings such as Korean (CP949).
        /// </summary>
        public const string SUTF32 = "Unicode (UTF-32)";

        public const string SUTF32BE = "Unicode (UTF-32 Big Endian)";

        public const string SUTF16 = "Unicode (UTF-16)";

        public const string SUTF16BE = "Unicode (UTF-16 Big Endian)";

        public const string SUTF8 = "Unicode (UTF-8)";

        public const string SUTF7 = "Unicode (UTF-7)";

        public const string SUS_ASCII = "US-ASCII (7 bit)";

        public const string SISO_8859_1 = "Western European (ISO-8859-1)";

    }

    /// <summary>
    /// Adds no members; it exposes the constants under the name Unit.
    /// </summary>
    public class Unit : __Global
    {
    }
}
