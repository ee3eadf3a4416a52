/*
 * Holds a text value together with the ASN.1 string type used to write it, and converts between
 * the two and a single primitive BER element. Encode picks the tag and the byte conversion from
 * FEncoding. Decode(byte[]) reads the tag, picks the matching text conversion, then sets FEncoding
 * from that same tag, so encoding after decoding keeps the type that was read.
 * Decode(TElASN1SimpleTag) serializes an ASN.1 tree node to bytes and passes them to
 * Decode(byte[]). A new instance starts as printable.
 */
using System;
using SBStrUtils;
using System.Text;
using SBUtils;
using SBASN1;
using SBASN1Tree;
using SBASN1Types;
using System.Numerics;

namespace SBCMS
{
	public class Unit : __Global
	{
	}
	
	public class TElASN1DirectoryString // Class
	{
		/// <summary>
		/// Universal tag numbers of the five directory-string types; Encode and Decode must use the
		/// same values for round trips to match.
		/// </summary>
		private const int BER_TYPE_UTF8_STRING = 12;
		private const int BER_TYPE_PRINTABLE_STRING = 19;
		private const int BER_TYPE_TELETEX_STRING = 20;
		private const int BER_TYPE_UNIVERSAL_STRING = 28;
		private const int BER_TYPE_BMP_STRING = 30;
	
		protected internal string FValue;
		protected internal TSBASN1DirectoryStringEncoding FEncoding;
	
	
		/// <summary>
		/// Writes FValue as one primitive element whose tag follows FEncoding. BMP strings take
		/// UTF-16 big-endian bytes and universal strings UTF-32 big-endian, and teletex and printable share the
		/// byte-per-char conversion. An encoding not listed here leaves Result null.
		/// </summary>
		protected internal byte[] Encode()
		{
			byte[] Result = default(byte[]);
			switch (FEncoding)
			{
				case TSBASN1DirectoryStringEncoding.dseTeletexString:
					Result = SBASN1.__Global.WritePrimitive(BER_TYPE_TELETEX_STRING, SBUtils.__Global.BytesOfString(FValue));
					break;
				case TSBASN1DirectoryStringEncoding.dsePrintableString:
					Result = SBASN1.__Global.WritePrimitive(BER_TYPE_PRINTABLE_STRING, SBUtils.__Global.BytesOfString(FValue));
					break;
				case TSBASN1DirectoryStringEncoding.dseUniversalString:
					Result = SBASN1.__Global.WritePrimitive(BER_TYPE_UNIVERSAL_STRING, new System.Text.UTF32Encoding(true, false).GetBytes(FValue));
					break;
				case TSBASN1DirectoryStringEncoding.dseUTF8String:
					Result = SBASN1.__Global.WritePrimitive(BER_TYPE_UTF8_STRING, SBStrUtils.__Global.StrToUTF8(FValue));
					break;
				case TSBASN1DirectoryStringEncoding.dseBMPString:
					Result = SBASN1.__Global.WritePrimitive(BER_TYPE_BMP_STRING, System.Text.Encoding.BigEndianUnicode.GetBytes(FValue));
					break;
			}
			return Result;
		}
	
		protected internal void Decode(byte[] Value)
		{
			byte[] sdata = default(byte[]);
			int tag = 0;
			
			try {
				// The read fills tag by reference; both switches below depend on it.
				sdata = SBASN1Tree.__Global.ASN1ReadSimpleValue(Value, ref tag);

				switch (tag) 
				{
					case BER_TYPE_BMP_STRING:
						FValue = System.Text.Encoding.BigEndianUnicode.GetString(sdata, 0, sdata.Length);
						break;
					case BER_TYPE_UNIVERSAL_STRING:
						FValue = new System.Text.UTF32Encoding(true, false).GetString(sdata, 0, sdata.Length);
						break;
					// Reached for UTF-8, teletex, printable and any other tag; all but UTF-8 are
					// read one byte per char.
					default:
						if (tag == BER_TYPE_UTF8_STRING) 
						{
							FValue = SBStrUtils.__Global.UTF8ToStr(sdata);
						} 
						else 
						{
							FValue = SBUtils.__Global.StringOfBytes(sdata);
						}
						break;
				}
				switch (tag) 
				{
					case BER_TYPE_TELETEX_STRING:
						FEncoding = TSBASN1DirectoryStringEncoding.dseTeletexString;
						break;
					case BER_TYPE_UNIVERSAL_STRING:
						FEncoding = TSBASN1DirectoryStringEncoding.dseUniversalString;
						break;
					default:
						switch (tag) 
						{
							case BER_TYPE_UTF8_STRING:
								FEncoding = TSBASN1DirectoryStringEncoding.dseUTF8String;
								break;
							case BER_TYPE_BMP_STRING:
								FEncoding = TSBASN1DirectoryStringEncoding.dseBMPString;
								break;
							// Any unlisted tag falls back to printable, so a tag of 22 decodes
							// byte-per-char and is later re-encoded with tag 19.
							default:
								FEncoding = TSBASN1DirectoryStringEncoding.dsePrintableString;
								break;
						}
						break;
				}
			} finally {
				// Runs even when the read throws, so the content buffer is released on failure
				// too.
				SBUtils.__Global.ReleaseArray(ref sdata);
			}
		}
	
		protected internal void Decode(TElASN1SimpleTag Tag)
		{

			byte[] b = null;
			int len = 0;
			
			// SaveToBuffer is called twice with SetLength after each, so b is sized to the len the
			// first call reports before the second call writes into it.
			Tag.SaveToBuffer(ref b, ref len); SBUtils.__Global.SetLength(ref b, len);
			Tag.SaveToBuffer(ref b, ref len); SBUtils.__Global.SetLength(ref b, len);

			Decode(b);
			SBUtils.__Global.ReleaseArray(ref b);		
		}
	
		public TElASN1DirectoryString() : base()
		{
			// Printable is the default because Encode returns null for an encoding it does not
			// list, so a fresh instance must hold a listed one.
			FEncoding = TSBASN1DirectoryStringEncoding.dsePrintableString;
		}

		/// <summary>
		/// Value.
		/// </summary>
		public string Value
		{
			get
			{
				return FValue;
			}
			set
			{
				// Not checked or converted here; characters the chosen encoding cannot hold only
				// show up when Encode runs.
				FValue = value;
			}
		}
		
		/// <summary>
		/// String Encoding.
		/// </summary>
		public TSBASN1DirectoryStringEncoding Encoding
		{
			get
			{
				return FEncoding;
			}
			set
			{
				FEncoding = value;
			}
		}

	}	
}
