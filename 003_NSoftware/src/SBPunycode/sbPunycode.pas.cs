/*
 * Converts domain names between Unicode and ASCII form with the Punycode bootstring algorithm.
 * ToASCII and ToUnicode split a name on dots, run each label that needs it through PunycodeEncode
 * or PunycodeDecode while adding or stripping the xn-- prefix, and join the labels again. ToASCII
 * returns IP addresses unchanged. The public wrappers allocate a fixed 256-char buffer and pass
 * its size in OutLen, which the internal routines treat as capacity and overwrite with the
 * produced length. Failures inside them raise EElPunycodeError with a bad-input, big-output or
 * overflow code.
 */
namespace SBPunycode
{
	using System;
	using SBUtils;
	using SBStrUtils;
	using SBBaseClasses;
	using SysUtils = SBUtils.__Global;
	using StrUtils = SBStrUtils.__Global;
	
	public partial class __Global
	{
		/// <summary>
		/// Bootstring parameters. Digits are base 36, digit thresholds are clamped to TMIN..TMAX,
		/// and SKEW, DAMP and INITIAL_BIAS drive Adapt. Code points below INITIAL_N count as basic
		/// and are copied literally.
		/// </summary>
		public const int BASE = 36;
		public const int TMIN = 1;
		public const int TMAX = 26;
		public const int SKEW = 38;
		public const int DAMP = 700;
		public const int INITIAL_BIAS = 72;
		public const int INITIAL_N = 128;
		public const int DELIMITER = '-';
		/// <summary>
		/// Ceiling for the overflow checks. Each product or sum is tested against it before it is
		/// computed.
		/// </summary>
		public const int MAXUINTGR = Int32.MaxValue;
		/// <summary>
		/// Capacity of the output buffers. PunycodeEncode returns an empty string for inputs of
		/// this length or longer.
		/// </summary>
		public const int MAXPUNYLEN = 256;
		public const int SB_PUNYCODE_BAD_INPUT = 1;
		public const int SB_PUNYCODE_BIG_OUTPUT = 2;
		public const int SB_PUNYCODE_OVERFLOW = 3;
		public const string SBadInput = "Invalid input";
		public const string SBigOutput = "Input or output is too large, recompile sources with larger limits";
		public const string SOverflow = "Arithmetic overflow";
		
		internal static int BoolToInt(bool Value)
		{
			int result;
			if (Value)
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			return result;
		}
		
		internal static bool Basic(int c)
		{
			bool result;
			result = c < INITIAL_N;
			return result;
		}
		
		internal static bool Delim(int c)
		{
			bool result;
			result = c == DELIMITER;
			return result;
		}
		
		internal static int DecodeDigit(int c)
		{
			int result;
			// Letters of either case map to 0..25 and digits to 26..35, so '0' (48) gives 26. BASE
			// is returned for other characters, and the decoder rejects it as bad input.
			if ((c - 0x30) < 10)
			{
				result = c - 22;
			}
			else if ((c - 65) < TMAX)
			{
				result = c - 65;
			}
			else if ((c - 97) < TMAX)
			{
				result = c - 97;
			}
			else
			{
				result = BASE;
			}
			return result;
		}
		
		internal static bool Flagged(int c)
		{
			bool result;
			result = (c - 65) < TMAX;
			return result;
		}
		
		/// <summary>
		/// Recomputes the bias from the last delta. Example: Adapt(100000, 2, false) halves to
		/// 50000 and adds 50000/2 to get 75000. The loop divides by 35 twice (2142, then 61) while
		/// adding 36 each time, so k is 72. The result is 72 + 36*61/(61+38) = 94.
		/// </summary>
		internal static int Adapt(int Delta, int NumPoints, bool FirstTime)
		{
			int result;
			int k;
			if (FirstTime)
			{
				// The first adaptation damps by 700 rather than halving, since the first delta
				// includes the jump up from INITIAL_N.
				Delta /= DAMP;
			}
			else
			{
				Delta >>= 1;
			}
			Delta += Delta / NumPoints;
			k = 0;
			while (Delta > ((BASE - TMIN) * TMAX) / 2)
			{
				Delta /= BASE - TMIN;
				k = k + BASE;
			}
			result = (k + (((BASE - TMIN + 1) * Delta) / (Delta + SKEW)));
			return result;
		}
		
		/// <summary>
		/// True when every char is an ASCII letter or digit, '-', ':' or '_'. An empty or null
		/// string is true, so ToASCII leaves such labels alone.
		/// </summary>
		internal static bool IsAnsiStr(string s)
		{
			int i;
			bool result = true;
			for (i = 0; i <= (s != null ? s.Length : 0) - 1; i++)
			{
				if ((s[i] != '-') && (s[i] != ':') && (s[i] != '_') && (!((((ushort)s[i]) >= 97) && (((ushort)s[i]) <= 122))) && (!((((ushort)s[i]) >= 65) && (((ushort)s[i]) <= 90))) && (!((((ushort)s[i]) >= 48) && (((ushort)s[i]) <= 57))))
				{
					result = false;
					return result;
				}
			}
			return result;
		}
		
		internal static bool IsEncoded(string s)
		{
			bool result;
			// The length must exceed four, so a bare "xn--" label is not decoded.
			result = ((s != null ? s.Length : 0) > 4) && (s[0] == 'x') && (s[1] == 'n') && (s[2] == '-') && (s[3] == '-');
			return result;
		}
		
		/// <summary>
		/// Copies basic chars first, then repeatedly takes the smallest code point not yet encoded.
		/// For each occurrence it writes the insertion state delta as a variable-length base-36
		/// integer.
		/// </summary>
		internal static void PunycodeEncodeInternal(string Input, int InputLen, bool[] CaseFlags, ref char[] Output, ref int OutLen)
		{
			int n = 0;
			int Bias = 0;
			int b = 0;
			int out_ = 0;
			int max_out = OutLen;
			int delta = 0;
			int m;
			int q;
			int k;
			int t;
			int i;
			int BasicCount = 0;
			int LastIndex = 0;
			n = INITIAL_N;
			Bias = INITIAL_BIAS;
			LastIndex = InputLen - 1;
			for (q = 0; q <= LastIndex; q++)
			{
				if (Basic(Input[q]))
				{
					// Requiring two free slots keeps room for the delimiter written after the
					// basic run.
					if (max_out - out_ < 2)
					{
						throw new EElPunycodeError(SB_PUNYCODE_BIG_OUTPUT, SBigOutput);
					}
					// The public wrapper passes an empty flag array, so basic chars are copied
					// unchanged.
					if ((CaseFlags != null ? CaseFlags.Length : 0) > 0)
					{
						Output[out_] = EncodeBasic(Input[q], CaseFlags[q]);
					}
					else
					{
						Output[out_] = Input[q];
					}
					out_ = out_ + 1;
				}
			}
			b = out_;
			// The delimiter is written only when at least one basic char was emitted.
			if (b > 0)
			{
				BasicCount = out_;
				if (BasicCount > 0)
				{
					Output[out_] = (char) DELIMITER;
					out_ = out_ + 1;
				}
			}
			while (b < InputLen)
			{
				m = MAXUINTGR;
				LastIndex = InputLen - 1;
				for (q = 0; q <= LastIndex; q++)
				{
					if (((Input[q] >= n) && (Input[q] < m)))
					{
						m = Input[q];
					}
				}
				// Rejects the pass when (m - n) * (b + 1) would push delta past MAXUINTGR.
				if ((m - n) > (MAXUINTGR - delta) / (b + 1))
				{
					throw new EElPunycodeError(SB_PUNYCODE_OVERFLOW, SOverflow);
				}
				delta = delta + (m - n) * (b + 1);
				n = m;
				LastIndex = InputLen - 1;
				for (i = 0; i <= LastIndex; i++)
				{
					// Every already-handled char before the current position adds one to delta, so
					// delta counts insertion slots.
					if (Input[i] < n)
					{
						delta = delta + 1;
						if (delta == 0)
						{
							throw new EElPunycodeError(SB_PUNYCODE_OVERFLOW, SOverflow);
						}
					}
					if (Input[i] == n)
					{
						// Worked case "ü" (252): delta is (252-128)*1 = 124. With bias 72, the
						// thresholds are 1, 1, then 26. The digit values written are 19, then 3,
						// then 0, where the final 0 is below its threshold and ends the number.
						q = delta;
						k = BASE;
						while (true)
						{
							if (out_ >= max_out)
							{
								throw new EElPunycodeError(SB_PUNYCODE_BIG_OUTPUT, SBigOutput);
							}
							if (k <= Bias)
							{
								t = TMIN;
							}
							else if (k >= Bias + TMAX)
							{
								t = TMAX;
							}
							else
							{
								t = k - Bias;
							}
							if (q < t)
							{
								break;
							}
							Output[out_] = EncodeDigit(t + (q - t) % (BASE - t), false);
							out_ = out_ + 1;
							q = (q - t) / (BASE - t);
							k = k + BASE;
						}
						if ((CaseFlags != null ? CaseFlags.Length : 0) > 0)
						{
							Output[out_] = EncodeDigit(q, CaseFlags[i]);
						}
						else
						{
							Output[out_] = EncodeDigit(q, false);
						}
						out_ = out_ + 1;
						// FirstTime is true only for the first non-basic char, because b still
						// equals BasicCount then.
						Bias = Adapt(delta, b + 1, b == BasicCount);
						delta = 0;
						b = b + 1;
					}
				}
				// After a pass, n moves just above m, and delta carries over into the next pass.
				delta = delta + 1;
				n = n + 1;
			}
			OutLen = out_;
		}
		
		/// <summary>
		/// Reverses PunycodeEncodeInternal. It copies the basic prefix, then decodes each
		/// variable-length integer i. From i it takes both the next code point and the slot where
		/// that code point is inserted into Output.
		/// </summary>
		internal static void PunycodeDecodeInternal(char[] Input, int InputLen, bool[] CaseFlags, ref char[] Output, ref int OutLen)
		{
			int n = 0;
			int Bias = 0;
			int i = 0;
			int BasicCount = 0;
			int out_ = 0;
			int max_out = OutLen;
			int LastIndex = 0;
			int k;
			int oldi;
			int w;
			int t;
			int Multiple;
			int digit;
			char[] dest = null;
			bool[] buffer = null;
			int len = 0;
			n = INITIAL_N;
			Bias = INITIAL_BIAS;
			i = 0;
			LastIndex = InputLen - 1;
			// BasicCount ends as the index of the last delimiter. Chars before it are the basic
			// prefix; with no delimiter the whole input is read as digits.
			for (k = 0; k <= LastIndex; k++)
			{
				if (Delim(Input[k]))
				{
					BasicCount = k;
				}
			}
			if (BasicCount > max_out)
			{
				throw new EElPunycodeError(SB_PUNYCODE_BIG_OUTPUT, SBigOutput);
			}
			if (BasicCount > 0)
			{
				LastIndex = BasicCount - 1;
				for (k = 0; k <= LastIndex; k++)
				{
					if ((CaseFlags != null ? CaseFlags.Length : 0) > 0)
					{
						CaseFlags[out_] = Flagged(Input[k]);
					}
					if (!Basic(Input[k]))
					{
						throw new EElPunycodeError(SB_PUNYCODE_BAD_INPUT, SBadInput);
					}
					Output[out_] = (char) (ushort) (Input[k]);
					out_ = out_ + 1;
				}
			}
			// Skips the delimiter itself before reading digits.
			if (BasicCount > 0)
			{
				k = BasicCount + 1;
			}
			else
			{
				k = 0;
			}
			while (k < InputLen)
			{
				oldi = i;
				w = 1;
				Multiple = BASE;
				// For "tda" the digits 19, 3 and 0 give i = 19 + 3*35 + 0*1225 = 124. The weight
				// grows by (BASE - t) after each digit at or above its threshold.
				while (true)
				{
					if (k >= InputLen)
					{
						throw new EElPunycodeError(SB_PUNYCODE_BAD_INPUT, SBadInput);
					}
					digit = DecodeDigit(Input[k]);
					k = k + 1;
					if (digit >= BASE)
					{
						throw new EElPunycodeError(SB_PUNYCODE_BAD_INPUT, SBadInput);
					}
					// Both checks run before the multiply, so i and w never exceed MAXUINTGR.
					if (digit > (MAXUINTGR - i) / w)
					{
						throw new EElPunycodeError(SB_PUNYCODE_OVERFLOW, SOverflow);
					}
					i = i + digit * w;
					if (Multiple <= Bias)
					{
						t = TMIN;
					}
					else if (Multiple >= Bias + TMAX)
					{
						t = TMAX;
					}
					else
					{
						t = Multiple - Bias;
					}
					if (digit < t)
					{
						break;
					}
					if (w > MAXUINTGR / (BASE - t))
					{
						throw new EElPunycodeError(SB_PUNYCODE_OVERFLOW, SOverflow);
					}
					w = w * (BASE - t);
					Multiple = Multiple + BASE;
				}
				Bias = Adapt(i - oldi, out_ + 1, oldi == 0);
				if (i / (out_ + 1) > MAXUINTGR - n)
				{
					throw new EElPunycodeError(SB_PUNYCODE_OVERFLOW, SOverflow);
				}
				// Example: with empty output, i = 124 gives n = 128 + 124/1 = 252 and slot 0,
				// which yields "ü".
				n = n + i / (out_ + 1);
				i = i % (out_ + 1);
				if (out_ >= max_out)
				{
					throw new EElPunycodeError(SB_PUNYCODE_BIG_OUTPUT, SBigOutput);
				}
				if ((CaseFlags != null ? CaseFlags.Length : 0) > 0)
				{
					try
					{
						SysUtils.SetLength(ref buffer, out_ - i);
						
						len = out_ - i;
						Array.Copy(CaseFlags, i, buffer, 0, len);
						Array.Copy(buffer, 0, CaseFlags, i + 1, len);
					}
					finally
					{
						CaseFlags = null;
					}
					CaseFlags[i] = Flagged(Input[k - 1]);
				}
				// Shifts Output[i..out_-1] right by one through a temporary copy to open the
				// insertion slot.
				try
				{
					SysUtils.SetLength(ref dest, out_ - i);
					
					len = out_ - i;
					Array.Copy(Output, i, dest, 0, len);
					Array.Copy(dest, 0, Output, i + 1, len);
				}
				finally
				{
					SysUtils.ReleaseArray(ref dest);
				}
				Output[i] = (char) (ushort) (n);
				// Advancing i makes the next delta count from just after the inserted char.
				i = i + 1;
				out_ = out_ + 1;
			}
			OutLen = out_;
		}
		
		public static string PunycodeEncode(string Input)
		{
			string result = "";
			int l = 0;
			int OutputLen = 0;
			int i = 0;
			char[] Output = null;
			bool[] CaseFlags = null;
			SysUtils.SetLength(ref CaseFlags, 0);
			l = (Input != null ? Input.Length : 0);
			// Empty input and inputs of MAXPUNYLEN chars or more give an empty string without
			// encoding.
			if (l < 1 || l >= MAXPUNYLEN)
			{
				return result;
			}
			try
			{
				OutputLen = MAXPUNYLEN;
				SysUtils.SetLength(ref Output, OutputLen);
				PunycodeEncodeInternal(Input, l, CaseFlags, ref Output, ref OutputLen);
				for (i = 0; i <= OutputLen - 1; i++)
				{
					result += new string(Output[i], 1);
				}
			}
			finally
			{
				SysUtils.ReleaseArray(ref Output);
			}
			return result;
		}
		
		public static string PunycodeDecode(string Input)
		{
			string result = "";
			int l = 0;
			char[] Chars = null;
			char[] Output = null;
			int OutputLen = 0;
			int i = 0;
			bool[] CaseFlags = null;
			l = (Input != null ? Input.Length : 0);
			SysUtils.SetLength(ref CaseFlags, 0);
			try
			{
				// Copies the string into a char array because the decoder works on char[]. The
				// length limit is enforced only inside the decoder.
				SysUtils.SetLength(ref Chars, l);
				
				for (i = 0; i <= l - 1; i++)
				{
					Chars[i - 0] = Input[i];
				}
				OutputLen = MAXPUNYLEN;
				SysUtils.SetLength(ref Output, OutputLen);
				PunycodeDecodeInternal(Chars, l, CaseFlags, ref Output, ref OutputLen);
				for (i = 0; i <= OutputLen - 1; i++)
				{
					result += new string(Output[i], 1);
				}
			}
			finally
			{
				SysUtils.ReleaseArray(ref Chars);
				SysUtils.ReleaseArray(ref Output);
			}
			return result;
		}
		
		internal static bool CheckIfInt(string S)
		{
			bool result = false;
			try
			{
				// True exactly when StrToInt parses S without throwing.
				StrUtils.StrToInt(S);
				result = true;
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}
		
		internal static bool IsIPv4Address(string S)
		{
			string[] V;
			int i = 0;
			bool result = false;
			// The string needs four dot-separated parts, each parsing as an integer.
			V = StrUtils.WideStringSplit(S, '.');
			if ((V != null ? V.Length : 0) != 4)
			{
				return result;
			}
			for (i = 0; i <= 3; i++)
			{
				if (!CheckIfInt(V[i]))
				{
					return result;
				}
			}
			result = true;
			return result;
		}
		
		internal static bool IsHexStr(string S)
		{
			int i;
			bool result;
			result = true;
			S = StrUtils.StringToLower(S);
			for (i = 0; i <= (S != null ? S.Length : 0) - 1; i++)
			{
				if ((S[i] != 'a') && (S[i] != 'b') && (S[i] != 'c') && (S[i] != 'd') && (S[i] != 'e') && (S[i] != 'f') && (S[i] != '0') && (S[i] != '1') && (S[i] != '2') && (S[i] != '3') && (S[i] != '4') && (S[i] != '5') && (S[i] != '6') && (S[i] != '7') && (S[i] != '8') && (S[i] != '9'))
				{
					result = false;
					return result;
				}
			}
			return result;
		}
		
		internal static bool IsIPv6Address(string S)
		{
			string[] V;
			int i = 0;
			bool result = false;
			string addr = "";
			addr = S;
			// A '/' suffix must be an integer and is dropped. A '%' suffix, found by splitting the
			// original string, is also dropped. Each non-empty colon group must be all hex digits,
			// and empty groups such as those in "::1" are accepted.
			V = StrUtils.WideStringSplit(S, '/');
			if ((V != null ? V.Length : 0) == 2)
			{
				if (!CheckIfInt(V[1]))
				{
					return result;
				}
				addr = V[0];
			}
			V = StrUtils.WideStringSplit(S, '%');
			if ((V != null ? V.Length : 0) == 2)
			{
				addr = V[0];
			}
			V = StrUtils.WideStringSplit(addr, ':');
			if (V != null)
			{
				for (i = 0; i <= V.Length - 1; i++)
				{
					if (((V[i] != null ? V[i].Length : 0) > 0) && (!IsHexStr(V[i])))
					{
						return result;
					}
				}
			}
			result = true;
			return result;
		}
		
		public static bool IsIPAddress(string S)
		{
			bool result = false;
			result = IsIPv4Address(S) || IsIPv6Address(S);
			return result;
		}
		
		public static string ToASCII(string Domain)
		{
			string[] V = null;
			int i = 0;
			string result = "";
			if (IsIPAddress(Domain))
			{
				result = Domain;
				return result;
			}
			try
			{
				// Labels with any char outside IsAnsiStr's set become "xn--" plus their encoding.
				// An encode that returns empty leaves just "xn--".
				V = StrUtils.WideStringSplit(Domain, '.');
				if (V != null)
				{
					for (i = 0; i <= V.Length - 1; i++)
					{
						if (!IsAnsiStr(V[i]))
						{
							V[i] = "xn--" + PunycodeEncode(V[i]);
						}
					}
				}
				if (V != null)
				{
					for (i = 0; i <= V.Length - 1; i++)
					{
						result += V[i];
						if (i < ((V != null ? V.Length : 0) - 1))
						{
							result += ".";
						}
					}
				}
			}
			finally
			{
				SysUtils.ReleaseArray(ref V);
			}
			return result;
		}
		
		public static string ToUnicode(string Domain)
		{
			string[] V = null;
			int i = 0;
			string result = "";
			try
			{
				V = StrUtils.StringSplit(Domain, '.');
				if (V != null)
				{
					for (i = 0; i <= V.Length - 1; i++)
					{
						// Only labels with the xn-- prefix and more than four chars are decoded;
						// other labels pass through as they are.
						if (IsEncoded(V[i]))
						{
							V[i] = StrUtils.StringRemove(V[i], 0, 4);
							V[i] = PunycodeDecode(V[i]);
						}
					}
				}
				if (V != null)
				{
					for (i = 0; i <= V.Length - 1; i++)
					{
						result += V[i];
						if (i < ((V != null ? V.Length : 0) - 1))
						{
							result += ".";
						}
					}
				}
			}
			finally
			{
				SysUtils.ReleaseArray(ref V);
			}
			return result;
		}
	} // class __Global
	
	/// <summary>
	/// Error type raised by the internal encoder and decoder. Every constructor forwards its
	/// arguments unchanged to ESecureBlackboxError.
	/// </summary>
	public class EElPunycodeError : ESecureBlackboxError
	{
		public EElPunycodeError(string AMessage) : base(AMessage)
		{
		}
		
		public EElPunycodeError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
		
		public EElPunycodeError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElPunycodeError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElPunycodeError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		public EElPunycodeError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPunycodeError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPunycodeError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPunycodeError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPunycodeError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPunycodeError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPunycodeError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPunycodeError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPunycodeError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElPunycodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPunycodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPunycodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPunycodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPunycodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	} // class EElPunycodeError
	
	public class Unit : __Global
	{
	} // class Unit
} // namespace SBPunycode
