using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using C = SBKMIPConstants.__Global;

namespace SBKMIPEncodingCommon
{
	/// <summary>
	/// Text forms of item types, enumerations and masks as the XML and JSON encodings write them:
	/// type names as "TextString", enumeration values as their names in camel case ("SymmetricKey"),
	/// masks as the names of the set bits joined by a separator; values without a name as 0x-prefixed
	/// 8-digit hex.
	/// </summary>
	public partial class __Global
	{
		static readonly string[] TagTypeNames = new string[] { "Structure", "Integer", "LongInteger", "BigInteger", "Enumeration", "Boolean", "TextString", "ByteString", "DateTime", "Interval" };

		sealed class EnumTable
		{
			public string[] Names;
			public int First;
		}

		static Dictionary<string, EnumTable> FEnumTables;

		static void AddEnumTable(Dictionary<string, EnumTable> t, byte[] Tag, string[] Names, int First)
		{
			t[SBUtils.__Global.BinaryToString(Tag)] = new EnumTable { Names = Names, First = First };
		}

		static EnumTable FindEnumTable(byte[] Tag)
		{
			if (Tag == null || Tag.Length == 0)
				return null;
			if (FEnumTables == null)
			{
				Dictionary<string, EnumTable> t = new Dictionary<string, EnumTable>();
				AddEnumTable(t, SB_KMIP_TAG_CREDENTIAL_TYPE, C.SB_KMIP_CREDENTIAL_TYPE_STRS, C.SB_KMIP_CREDENTIAL_TYPE_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_KEY_COMPRESSION_TYPE, C.SB_KMIP_KEY_COMPRESSION_TYPE_STRS, C.SB_KMIP_KEY_COMPRESSION_TYPE_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_KEY_FORMAT_TYPE, C.SB_KMIP_KEY_FORMAT_TYPE_STRS, C.SB_KMIP_KEY_FORMAT_TYPE_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_WRAPPING_METHOD, C.SB_KMIP_WRAPPING_METHOD_STRS, C.SB_KMIP_WRAPPING_METHOD_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_RECOMMENDED_CURVE, C.SB_KMIP_RECOMMENDED_CURVE_STRS, C.SB_KMIP_RECOMMENDED_CURVE_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_CERTIFICATE_TYPE, C.SB_KMIP_CERTIFICATE_TYPE_STRS, C.SB_KMIP_CERTIFICATE_TYPE_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_DIGITAL_SIGNATURE_ALGORITHM, C.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_STRS, C.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_SPLIT_KEY_METHOD, C.SB_KMIP_SPLIT_KEY_METHOD_STRS, C.SB_KMIP_SPLIT_KEY_METHOD_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_SECRET_DATA_TYPE, C.SB_KMIP_SECRET_DATA_TYPE_STRS, C.SB_KMIP_SECRET_DATA_TYPE_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_NAME_TYPE, C.SB_KMIP_NAME_TYPE_STRS, C.SB_KMIP_NAME_TYPE_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_OBJECT_TYPE, C.SB_KMIP_OBJECT_TYPE_STRS, C.SB_KMIP_OBJECT_TYPE_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_CRYPTOGRAPHIC_ALGORITHM, C.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_STRS, C.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_BLOCK_CIPHER_MODE, C.SB_KMIP_BLOCK_CIPHER_MODE_STRS, C.SB_KMIP_BLOCK_CIPHER_MODE_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_PADDING_METHOD, C.SB_KMIP_PADDING_METHOD_STRS, C.SB_KMIP_PADDING_METHOD_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_HASHING_ALGORITHM, C.SB_KMIP_HASHING_ALGORITHM_STRS, C.SB_KMIP_HASHING_ALGORITHM_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_KEY_ROLE_TYPE, C.SB_KMIP_KEY_ROLE_TYPE_STRS, C.SB_KMIP_KEY_ROLE_TYPE_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_STATE, C.SB_KMIP_STATE_STRS, C.SB_KMIP_STATE_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_REVOCATION_REASON_CODE, C.SB_KMIP_REVOCATION_REASON_CODE_STRS, C.SB_KMIP_REVOCATION_REASON_CODE_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_LINK_TYPE, C.SB_KMIP_LINK_TYPE_STRS, C.SB_KMIP_LINK_TYPE_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_DERIVATION_METHOD, C.SB_KMIP_DERIVATION_METHOD_STRS, C.SB_KMIP_DERIVATION_METHOD_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_CERTIFICATE_REQUEST_TYPE, C.SB_KMIP_CERTIFICATE_REQUEST_TYPE_STRS, C.SB_KMIP_CERTIFICATE_REQUEST_TYPE_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_VALIDITY_INDICATOR, C.SB_KMIP_VALIDITY_INDICATOR_STRS, C.SB_KMIP_VALIDITY_INDICATOR_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_QUERY_FUNCTION, C.SB_KMIP_QUERY_FUNCTION_STRS, C.SB_KMIP_QUERY_FUNCTION_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_CANCELLATION_RESULT, C.SB_KMIP_CANCELLATION_RESULT_STRS, C.SB_KMIP_CANCELLATION_RESULT_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_PUT_FUNCTION, C.SB_KMIP_PUT_FUNCTION_STRS, C.SB_KMIP_PUT_FUNCTION_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_OPERATION, C.SB_KMIP_OPERATION_STRS, C.SB_KMIP_OPERATION_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_RESULT_STATUS, C.SB_KMIP_RESULT_STATUS_STRS, C.SB_KMIP_RESULT_STATUS_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_RESULT_REASON, C.SB_KMIP_RESULT_REASON_STRS, C.SB_KMIP_RESULT_REASON_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_BATCH_ERROR_CONTINUATION_OPTION, C.SB_KMIP_BATCH_ERROR_CONTINUATION_OPTION_STRS, C.SB_KMIP_BATCH_ERROR_CONTINUATION_OPTION_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_USAGE_LIMITS_UNIT, C.SB_KMIP_USAGE_LIMITS_UNIT_STRS, C.SB_KMIP_USAGE_LIMITS_UNIT_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_ENCODING_OPTION, C.SB_KMIP_ENCODING_OPTION_STRS, C.SB_KMIP_ENCODING_OPTION_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_OBJECT_GROUP_MEMBER, C.SB_KMIP_OBJECT_GROUP_MEMBER_STRS, C.SB_KMIP_OBJECT_GROUP_MEMBER_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_ALTERNATIVE_NAME_TYPE, C.SB_KMIP_ALTERNATIVE_NAME_TYPE_STRS, C.SB_KMIP_ALTERNATIVE_NAME_TYPE_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_KEY_VALUE_LOCATION_TYPE, C.SB_KMIP_KEY_VALUE_LOCATION_TYPE_STRS, C.SB_KMIP_KEY_VALUE_LOCATION_TYPE_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_ATTESTATION_TYPE, C.SB_KMIP_ATTESTATION_TYPE_STRS, C.SB_KMIP_ATTESTATION_TYPE_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_RNG_ALGORITHM, C.SB_KMIP_RNG_ALGORITHM_STRS, C.SB_KMIP_RNG_ALGORITHM_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_DRBG_ALGORITHM, C.SB_KMIP_DRBG_ALGORITHM_STRS, C.SB_KMIP_DRBG_ALGORITHM_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_FIPS186_VARIATION, C.SB_KMIP_FIPS186_VARIATION_STRS, C.SB_KMIP_FIPS186_VARIATION_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_VALIDATION_AUTHORITY_TYPE, C.SB_KMIP_VALIDATION_AUTHORITY_TYPE_STRS, C.SB_KMIP_VALIDATION_AUTHORITY_TYPE_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_VALIDATION_TYPE, C.SB_KMIP_VALIDATION_TYPE_STRS, C.SB_KMIP_VALIDATION_TYPE_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_PROFILE_NAME, C.SB_KMIP_PROFILE_NAME_STRS, C.SB_KMIP_PROFILE_NAME_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_UNWRAP_MODE, C.SB_KMIP_UNWRAP_MODE_STRS, C.SB_KMIP_UNWRAP_MODE_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_DESTROY_ACTION, C.SB_KMIP_DESTROY_ACTION_STRS, C.SB_KMIP_DESTROY_ACTION_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_SHREDDING_ALGORITHM, C.SB_KMIP_SHREDDING_ALGORITHM_STRS, C.SB_KMIP_SHREDDING_ALGORITHM_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_RNG_MODE, C.SB_KMIP_RNG_MODE_STRS, C.SB_KMIP_RNG_MODE_FIRST);
				AddEnumTable(t, SB_KMIP_TAG_CLIENT_REGISTRATION_METHOD, C.SB_KMIP_CLIENT_REGISTRATION_METHOD_STRS, C.SB_KMIP_CLIENT_REGISTRATION_METHOD_FIRST);
				FEnumTables = t;
			}
			EnumTable result;
			return FEnumTables.TryGetValue(SBUtils.__Global.BinaryToString(Tag), out result) ? result : null;
		}

		static string[] MaskNames(byte[] Tag, out int[] Bits)
		{
			if (SBUtils.__Global.CompareContent(Tag, SB_KMIP_TAG_CRYPTOGRAPHIC_USAGE_MASK))
			{
				Bits = new int[] { C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_SIGN, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_VERIFY, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_ENCRYPT, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_DECRYPT, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_WRAP_KEY, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_UNWRAP_KEY, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_EXPORT, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_MAC_GENERATE, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_MAC_VERIFY, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_DERIVE_KEY, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_CONTENT_COMMITMENT, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_KEY_AGREEMENT, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_CERTIFICATE_SIGN, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_CRL_SIGN, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_GENERATE_CRYPTOGRAM, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_VALIDATE_CRYPTOGRAM, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_TRANSLATE_ENCRYPT, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_TRANSLATE_DECRYPT, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_TRANSLATE_WRAP, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_TRANSLATE_UNWRAP };
				return new string[] { C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_SIGN_STR, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_VERIFY_STR, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_ENCRYPT_STR, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_DECRYPT_STR, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_WRAP_KEY_STR, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_UNWRAP_KEY_STR, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_EXPORT_STR, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_MAC_GENERATE_STR, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_MAC_VERIFY_STR, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_DERIVE_KEY_STR, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_CONTENT_COMMITMENT_STR, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_KEY_AGREEMENT_STR, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_CERTIFICATE_SIGN_STR, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_CRL_SIGN_STR, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_GENERATE_CRYPTOGRAM_STR, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_VALIDATE_CRYPTOGRAM_STR, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_TRANSLATE_ENCRYPT_STR, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_TRANSLATE_DECRYPT_STR, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_TRANSLATE_WRAP_STR, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_TRANSLATE_UNWRAP_STR };
			}
			if (SBUtils.__Global.CompareContent(Tag, SB_KMIP_TAG_STORAGE_STATUS_MASK))
			{
				Bits = new int[] { C.SB_KMIP_STORAGE_STATUS_MASK_ONLINE, C.SB_KMIP_STORAGE_STATUS_MASK_ARCHIVAL };
				return new string[] { C.SB_KMIP_STORAGE_STATUS_MASK_ONLINE_STR, C.SB_KMIP_STORAGE_STATUS_MASK_ARCHIVAL_STR };
			}
			Bits = null;
			return null;
		}

		static string HexValue(int Value)
		{
			return "0x" + ((uint)Value).ToString("X8", CultureInfo.InvariantCulture);
		}

		/// <summary>Reads "0x"-prefixed hex, or (when AllowDecimal) a decimal number.</summary>
		static bool TryNumber(string Value, bool AllowDecimal, out int Result)
		{
			Result = 0;
			if (string.IsNullOrEmpty(Value))
				return false;
			if (Value.Length > 2 && Value[0] == '0' && (Value[1] == 'x' || Value[1] == 'X'))
			{
				uint u;
				if (!uint.TryParse(Value.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out u))
					return false;
				Result = (int)u;
				return true;
			}
			return AllowDecimal && int.TryParse(Value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out Result);
		}

		/// <summary>Name of a TTLV item type byte; throws on an unknown type.</summary>
		public static string TagTypeName(int TagType)
		{
			if (TagType < 1 || TagType > TagTypeNames.Length)
				throw new SBKMIPConstants.EElKMIPError("Unknown item type " + TagType.ToString(CultureInfo.InvariantCulture));
			return TagTypeNames[TagType - 1];
		}

		/// <summary>
		/// TTLV item type byte of a type name. No name (the type is left out for structures) reads as
		/// a structure; an unknown name throws.
		/// </summary>
		public static int TagTypeValue(string TagTypeName)
		{
			if (string.IsNullOrEmpty(TagTypeName))
				return SB_KMIP_TAG_TYPE_STRUCTURE;
			for (int i = 0; i < TagTypeNames.Length; i++)
			{
				if (TagTypeNames[i] == TagTypeName)
					return i + 1;
			}
			throw new SBKMIPConstants.EElKMIPError("Unknown item type " + TagTypeName);
		}

		/// <summary>Name (camel case) of an enumeration value of the tag, or its hex form when it has none.</summary>
		public static string GetEnumAsText(byte[] EnumTagName, int Value)
		{
			EnumTable t = FindEnumTable(EnumTagName);
			if (t != null && Value >= t.First && Value - t.First < t.Names.Length)
				return CamelCase(t.Names[Value - t.First]);
			return HexValue(Value);
		}

		/// <summary>
		/// Value of an enumeration text of the tag: its name in camel case (UseCamelCase) or as spelled
		/// in the specification, or 0x-prefixed hex. Liberal mode also takes the other spelling of the
		/// name, any letter case, and decimal numbers. Anything else throws.
		/// </summary>
		public static int GetEnumValue(byte[] EnumTagName, string Value, bool LiberalMode, bool UseCamelCase)
		{
			EnumTable t = FindEnumTable(EnumTagName);
			if (t != null && Value != null)
			{
				for (int i = 0; i < t.Names.Length; i++)
				{
					string name = UseCamelCase ? CamelCase(t.Names[i]) : t.Names[i];
					if (name == Value)
						return t.First + i;
				}
				if (LiberalMode)
				{
					for (int i = 0; i < t.Names.Length; i++)
					{
						if (string.Equals(CamelCase(t.Names[i]), Value, StringComparison.OrdinalIgnoreCase) || string.Equals(t.Names[i], Value, StringComparison.OrdinalIgnoreCase))
							return t.First + i;
					}
				}
			}
			int result;
			if (TryNumber(Value, LiberalMode, out result))
				return result;
			throw new SBKMIPConstants.EElKMIPError("Unknown enumeration value " + Value);
		}

		/// <summary>Names (camel case) of the set bits of a mask joined by Separator; bits without a name follow as hex.</summary>
		public static string GetMaskAsText(byte[] EnumTagName, int Value, string Separator)
		{
			int[] bits;
			string[] names = MaskNames(EnumTagName, out bits);
			StringBuilder sb = new StringBuilder();
			int rest = Value;
			if (names != null)
			{
				for (int i = 0; i < bits.Length; i++)
				{
					if ((Value & bits[i]) != 0)
					{
						if (sb.Length > 0)
							sb.Append(Separator);
						sb.Append(CamelCase(names[i]));
						rest &= ~bits[i];
					}
				}
			}
			if (rest != 0 || sb.Length == 0)
			{
				if (sb.Length > 0)
					sb.Append(Separator);
				sb.Append(HexValue(rest));
			}
			return sb.ToString();
		}

		/// <summary>Mask value of a text of bit names (either spelling, any case) and hex parts joined by Separator; an unknown part throws.</summary>
		public static int GetMaskValue(byte[] EnumTagName, string Value, string Separator)
		{
			int[] bits;
			string[] names = MaskNames(EnumTagName, out bits);
			int result = 0;
			if (string.IsNullOrEmpty(Value))
				return result;
			foreach (string raw in Value.Split(new string[] { Separator }, StringSplitOptions.RemoveEmptyEntries))
			{
				string part = raw.Trim();
				if (part.Length == 0)
					continue;
				bool found = false;
				if (names != null)
				{
					for (int i = 0; i < names.Length; i++)
					{
						if (string.Equals(CamelCase(names[i]), part, StringComparison.OrdinalIgnoreCase) || string.Equals(names[i], part, StringComparison.OrdinalIgnoreCase))
						{
							result |= bits[i];
							found = true;
							break;
						}
					}
				}
				if (!found)
				{
					int n;
					if (!TryNumber(part, false, out n))
						throw new SBKMIPConstants.EElKMIPError("Unknown mask value " + part);
					result |= n;
				}
			}
			return result;
		}
	}
}

namespace SBKMIPMessageJSONEncoding
{
	public partial class TElKMIPJSONEncoder
	{
		/// <summary>Integer of a JSON value text: decimal, or 0x-prefixed hex (32-bit, big-endian as written).</summary>
		protected internal static int GetIntegerValue(string Value)
		{
			int result;
			if (string.IsNullOrEmpty(Value))
				throw new SBKMIPConstants.EElKMIPError("Invalid JSON Message");
			if (Value.Length > 2 && Value[0] == '0' && (Value[1] == 'x' || Value[1] == 'X'))
			{
				uint u;
				if (!uint.TryParse(Value.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out u))
					throw new SBKMIPConstants.EElKMIPError("Invalid JSON Message");
				return (int)u;
			}
			if (!int.TryParse(Value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out result))
				throw new SBKMIPConstants.EElKMIPError("Invalid JSON Message");
			return result;
		}
	}
}
