using System;
using System.Formats.Asn1;
using SBCryptoProv;

namespace SBCryptoProvUtils
{
	/// <summary>
	/// Conversions between property buffers and values as the providers store them: integers as
	/// 4 big-endian bytes, 64-bit values and pointers as 8, booleans as one byte; an empty buffer
	/// reads as the given default.
	/// </summary>
	public class __Global
	{
		static int Len(byte[] Buffer)
		{
			return Buffer != null ? Buffer.Length : 0;
		}

		public static byte[] GetBufferFromInteger(int Value)
		{
			return new byte[] { (byte)(Value >> 24), (byte)(Value >> 16), (byte)(Value >> 8), (byte)Value };
		}

		public static int GetIntegerPropFromBuffer(byte[] Value, int Default = 0)
		{
			int n = Len(Value);
			if (n == 0)
				return Default;
			int result = 0;
			for (int i = Math.Max(0, n - 4); i < n; i++)
				result = (result << 8) | Value[i];
			return result;
		}

		public static byte[] GetBufferFromInt64(long Value)
		{
			byte[] r = new byte[8];
			for (int i = 7; i >= 0; i--)
			{
				r[i] = (byte)Value;
				Value >>= 8;
			}
			return r;
		}

		public static long GetInt64PropFromBuffer(byte[] Value, long Default = 0)
		{
			int n = Len(Value);
			if (n == 0)
				return Default;
			long result = 0;
			for (int i = Math.Max(0, n - 8); i < n; i++)
				result = (result << 8) | Value[i];
			return result;
		}

		public static string GetStringFromInt64(long Value)
		{
			return Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		public static long GetInt64PropFromString(string Value, long Default = 0)
		{
			long result;
			if (long.TryParse(Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out result))
				return result;
			return Default;
		}

		public static byte[] GetBufferFromBool(bool Value)
		{
			return new byte[] { (byte)(Value ? 1 : 0) };
		}

		public static bool GetBoolFromBuffer(byte[] Value, bool Default = false)
		{
			if (Len(Value) == 0)
				return Default;
			return Value[0] != 0;
		}

		public static byte[] GetBufferFromPointer(IntPtr Value)
		{
			return GetBufferFromInt64(Value.ToInt64());
		}

		public static IntPtr GetPointerFromBuffer(byte[] Value)
		{
			return new IntPtr(GetInt64PropFromBuffer(Value, 0));
		}

		public static byte[] GetBufferTypeParameter(TElCPParameters Params, byte[] Name, byte[] Default = null)
		{
			if (Params != null)
				for (int i = 0; i < Params.Count; i++)
					if (SBUtils.__Global.CompareContent(Params.get_OIDs(i), Name))
						return Params[i];
			return Default;
		}

		public static bool GetBoolParameter(TElCPParameters Params, byte[] Name, bool Default = false)
		{
			byte[] v = GetBufferTypeParameter(Params, Name, null);
			return v == null ? Default : GetBoolFromBuffer(v, Default);
		}

		public static int GetIntegerParameter(TElCPParameters Params, byte[] Name, int Default = 0)
		{
			byte[] v = GetBufferTypeParameter(Params, Name, null);
			return v == null ? Default : GetIntegerPropFromBuffer(v, Default);
		}

		/// <summary>
		/// Operations that need no algorithm (SB_OPTYPE_RANDOM, SB_OPTYPE_KEYCONTAINER_CREATE).
		/// </summary>
		public static bool IsAlgorithmIndependentOperation(int Operation)
		{
			return Operation == SBCryptoProv.__Global.SB_OPTYPE_RANDOM || Operation == SBCryptoProv.__Global.SB_OPTYPE_KEYCONTAINER_CREATE;
		}

		public static bool IsKeyDrivenOperation(int Operation)
		{
			return (Operation >= SBCryptoProv.__Global.SB_OPTYPE_ENCRYPT && Operation <= SBCryptoProv.__Global.SB_OPTYPE_VERIFY_DETACHED)
				|| Operation == SBCryptoProv.__Global.SB_OPTYPE_KEY_DECRYPT;
		}

		public static bool IsSecretKeyOperation(int Operation)
		{
			return Operation == SBCryptoProv.__Global.SB_OPTYPE_DECRYPT || Operation == SBCryptoProv.__Global.SB_OPTYPE_SIGN
				|| Operation == SBCryptoProv.__Global.SB_OPTYPE_SIGN_DETACHED || Operation == SBCryptoProv.__Global.SB_OPTYPE_KEY_DECRYPT;
		}

		/// <summary>
		/// Reads the IV (and, for RC2, the effective key length in bits) from symmetric
		/// AlgorithmIdentifier parameters: an OCTET STRING, or SEQUENCE { version INTEGER, iv }.
		/// True when parameters were present and read; empty or malformed ones leave KeyLen and IV
		/// as they were and give false.
		/// </summary>
		public static bool ExtractSymmetricCipherParams(byte[] AlgOID, byte[] AlgParams, ref int KeyLen, ref byte[] IV)
		{
			if (Len(AlgParams) == 0)
				return false;
			try
			{
				AsnReader reader = new AsnReader(AlgParams, AsnEncodingRules.BER);
				Asn1Tag tag = reader.PeekTag();
				if (tag.HasSameClassAndValue(Asn1Tag.PrimitiveOctetString))
				{
					IV = reader.ReadOctetString();
					return true;
				}
				if (tag.HasSameClassAndValue(Asn1Tag.Sequence))
				{
					AsnReader seq = reader.ReadSequence();
					int keyLen = KeyLen;
					if (seq.PeekTag().HasSameClassAndValue(Asn1Tag.Integer))
					{
						int version = (int)seq.ReadInteger();
						switch (version)
						{
							case 160: keyLen = 40; break;
							case 120: keyLen = 64; break;
							case 58: keyLen = 128; break;
							default: keyLen = version; break;
						}
					}
					byte[] iv = seq.HasData ? seq.ReadOctetString() : IV;
					KeyLen = keyLen;
					IV = iv;
					return true;
				}
			}
			catch (Exception)
			{
			}
			return false;
		}
	}

	public class Unit : __Global
	{
	}
}
