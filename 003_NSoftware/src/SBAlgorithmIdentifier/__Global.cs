/*
 * Collects EdDSA variant aliases, error message strings and parameter codes. It also holds two
 * helpers that move byte values into and out of ASN.1 tag content, handling the leading zero byte
 * used in DER INTEGER encoding.
 */
using SBUtils;
using SBASN1Tree;

namespace SBAlgorithmIdentifier
{
	public class __Global
	{
		
		public const TSBEdDSAAlgorithmVariant edvEd25519 = TSBEdDSAAlgorithmVariant.edvEd25519;
		
		public const TSBEdDSAAlgorithmVariant edvEd448 = TSBEdDSAAlgorithmVariant.edvEd448;
		
		public const TSBEdDSAAlgorithmVariant edvEd25519ph = TSBEdDSAAlgorithmVariant.edvEd25519ph;
		
		public const TSBEdDSAAlgorithmVariant edvEd448ph = TSBEdDSAAlgorithmVariant.edvEd448ph;
		
		internal const string SInvalidAlgorithmIdentifer = "Invalid algorithm identifier";
		
		internal const string SUnknownAlgorithmIdentifier = "Unknown algorithm identifier";
		
		internal const string SInvalidAlgorithmParameters = "Invalid algorithm identifier parameters";
		
		internal const string SUnsupportedAlgorithmParameters = "Unsupported algorithm parameters";
		
		internal const string SInvalidParameter = "Invalid parameter";
		
		internal const int SB_ALGPARAMS_EDDSA_ED25519 = 1;
		
		internal const int SB_ALGPARAMS_EDDSA_ED25519_PH = 2;
		
		internal const int SB_ALGPARAMS_EDDSA_ED448 = 3;
		
		internal const int SB_ALGPARAMS_EDDSA_ED448_PH = 4;
		/// <summary>
		/// Strips one leading zero from INTEGER (tag 2) content, so 00 80 01 becomes 80 01 in a new
		/// array, and a lone 00 becomes empty. Other tags, and integers not starting with zero,
		/// return Content itself.
		/// </summary>
		internal static byte[] ReadASN1TagData(TElASN1SimpleTag Tag)
		{
			byte[] result = null;
			if (Tag.Content == null || Tag.Content.Length == 0)
			{
				result = SBUtils.__Global.EmptyArray();
				return result;
			}
			if (Tag.TagId == 2 && Tag.Content[0] == 0)
			{
				SBUtils.__Global.SetLength(ref result, Tag.Content.Length - 1);
				if (result != null && result.Length > 0)
				{
					SBUtils.__Global.SBMove(Tag.Content, 1, result, 0, result.Length);
				}
			}
			else
			{
				result = Tag.Content;
			}
			return result;
		}
		
		/// <summary>
		/// Tag.TagId must be set before the call. For an INTEGER whose first byte is 128 or more, a
		/// zero is prepended so the value stays positive; for example, 80 01 is stored as 00 80 01.
		/// </summary>
		internal static void WriteASN1TagData(TElASN1SimpleTag Tag, byte[] Value)
		{
			byte[] data = null;
			if (Value == null || Value.Length == 0)
			{
				Tag.Content = SBUtils.__Global.EmptyArray();
				return;
			}
			if (Tag.TagId == 2 && Value[0] >= 128) 
			{
				SBUtils.__Global.SetLength(ref data, Value.Length + 1);
				data[0] = 0;
				SBUtils.__Global.SBMove(Value, 0, data, 1, Value.Length);
				Tag.Content = data;
				SBUtils.__Global.ReleaseArray(ref data);
			}
			else
			{
				Tag.Content = Value;
			}
		}

    }
}
