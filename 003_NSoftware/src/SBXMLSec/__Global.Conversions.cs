/*
 * Converts between text forms used in XML security markup and library values: OID strings with
 * optional prefixes, the one supported mask generation function and its URI, and byte arrays in a
 * zero-prefixed text form. HexToArray and ArrayToHex are paired: the writer prepends "00" and the
 * reader requires and drops a leading zero byte.
 */
using SBUtils;
using SBSecureArray;
using SBStrUtils;
using SBXMLDefs;
using SBBinaryReader;
using SBBlockCipher;
using SBMD2;
using SBXMLUtils;
using SBRSA;
using SBGOSTR341194;
using SBGOSTR34102012;
using SBCommon;
using SBCMSCommon;

namespace SBXMLSec
{
	public partial class __Global
	{
#region Externals from SBXMLSecPrivate

        /// <summary>
        /// The string is trimmed and lower-cased first, then an optional "urn:" prefix is dropped,
        /// then an optional "oid:" or "oid." prefix. For example, " URN:OID:1.2.840 " and
        /// "oid.1.2.840" both reach StrToOID as "1.2.840". Each prefix is removed at most once and
        /// only in that order.
        /// </summary>
        internal static byte[] URNStrToOID( string Str )
        {
            string L_Str = "";

            try
            {
            L_Str = SBStrUtils.__Global.StringToLowerInvariant( SBStrUtils.__Global.StringTrim( Str ) );

				if (SBStrUtils.__Global.StringStartsWith(L_Str, "urn:"))
				{
					L_Str = SBStrUtils.__Global.StringRemove(L_Str, 0, 4);
				}
				if (SBStrUtils.__Global.StringStartsWith(L_Str, "oid:") || SBStrUtils.__Global.StringStartsWith(L_Str, "oid."))
				{
					L_Str = SBStrUtils.__Global.StringRemove(L_Str, 0, 4);
				}
				return SBStrUtils.__Global.StrToOID(L_Str);
			
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref L_Str);
			}

        }

        /// <summary>
        /// Only DefaultMaskGenerationFunction has a URI, and any other value gives EmptyXMLString.
        /// URIToMaskGenerationFunction below throws instead for any URI but that one.
        /// </summary>
        internal static string MaskGenerationFunctionToURI(int MGF)
        {
            string Result;

            if (MGF == DefaultMaskGenerationFunction)
            {
                Result = "http://www.w3.org/2007/05/xmldsig-more#MGF1";
            }
            else
            {
                Result = SBXMLDefs.__Global.EmptyXMLString;
            }

            return Result;
        }

        internal static int URIToMaskGenerationFunction(string URI)
        {
            if (SBStrUtils.__Global.StringEquals(URI, "http://www.w3.org/2007/05/xmldsig-more#MGF1"))
            {
                return DefaultMaskGenerationFunction;
            }

            throw new EElXMLSecurityError(725765, SXMLUnsupportedMaskGenerationFunction, URI);
        }

        internal static byte[] HexToArray(string S)
        {
            int Size = 0;
            byte[] Result = default(byte[]);

            SBUtils.__Global.SetLength(ref Result, 0);
            // The conversion runs twice: first into an empty buffer, then again after resizing to
            // the Size it reported. The result is trimmed to the final Size.
            SBUtils.__Global.StringToBinary(S, ref Result, ref Size);
            SBUtils.__Global.SetLength(ref Result, Size);
            SBUtils.__Global.StringToBinary(S, ref Result, ref Size);
            SBUtils.__Global.SetLength(ref Result, Size);

            // The first decoded byte must be zero, matching the "00" that ArrayToHex writes, and
            // it is stripped. A nonzero first byte throws 725009.
            if (Result[0] == 0)
            {
                Result = SBStrUtils.__Global.SBCopy(Result, 1, (Result != null ? Result.Length : 0) - 1);
            }
            else
            {
                throw new EElXMLError(725009, "Invalid XML element.");
            }

            return Result;
        }

        internal static string ArrayToHex(byte[] Buf)
        {
            // Null or empty input gives an empty string, not "00".
            int Len = (Buf != null ? Buf.Length : 0);

            if (Len > 0)
            {
                return "00" + SBUtils.__Global.BinaryToString(Buf);
            }

            return "";
        }

#endregion
    }
}
