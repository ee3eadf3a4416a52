/*
 * Decodes and builds MIME header text, and provides small byte and string helpers. When decoding,
 * ConvertString first glues adjacent =?charset?X?text?= words together with CombineEncodedWords.
 * ConvertToWideString then walks the bytes with GetNextToken, which splits them into encoded-word
 * and plain tokens through IsEncodedWord, GetEncodedWord and GetPlainText, and converts each token
 * to UTF-16 through one TElConverter. When assembling, AssemblePart passes a wide-character stream
 * to Encode8bit, which folds long lines at blanks, or to Encode. The sorted UnstructuredFields
 * list is created lazily and shared with the public lookup functions.
 */
using System;
using SBUtils;
using SBConstants;
using SBStringList;
using SBStrUtils;
using SBMIMEEnc;
using SBMIMEStream;

namespace SBMIME
{
    public partial class __Global {
        /// <summary>
        /// Sorted list of lowercase field names treated as unstructured. It stays null until
        /// InitializeUnstructuredFields or one of the public lookup functions creates it.
        /// </summary>
        internal static SBStringList.TElStringList UnstructuredFields = null;

        internal static long G_TickCounter = 0L;

        internal static readonly Byte[] cSpecials = {40, 41, 60, 62, 64, 44, 59, 58, 92, 34, 47, 91, 93, 63, 61, 32, 45, 46}
        ;

        internal static void TickCounter()
        {
            G_TickCounter++;
        }

		/// <summary>
		/// <para>Creates the list of unstructured header fields and registers the Subject field in it.</para>
		/// <para>Names of other fields can be added using the RegisterUnstructuredField function.</para>
		/// </summary>

		internal static void InitializeUnstructuredFields()
		{
			// Returning early keeps a repeated call from discarding names that were already
			// registered.
			if (UnstructuredFields != null)
			{
				return;
			}
			UnstructuredFields = new SBStringList.TElStringList();
			UnstructuredFields.Sorted = true;

			// The list is assigned before this call, so RegisterUnstructuredField's own null check
			// does not call back here and recurse.
			RegisterUnstructuredField(cwsSubject);
		}

		/// <summary>
		/// <para>Combines encoded words in one array.</para>
		/// <para>Whitespace that separates adjacent encoded words is dropped.</para>
		/// </summary>
		/// <param name="Data">Input array of bytes.</param>
		/// <returns>Output array of bytes.</returns>

		internal static byte[] CombineEncodedWords(byte[] Data)
		{
			// Copies Data into Result in chunks during a single scan. When an encoded word closes
			// with '?=', WSCount holds the length from From through that '?='. If only tabs and
			// spaces follow before the next '=?', that chunk is appended and From jumps to the new
			// word, so the gap is never copied. Example: "=?a?B?x?= =?a?B?y?=" becomes
			// "=?a?B?x?==?a?B?y?=".
			int I;
			int From;
			byte[] TmpStr, TmpStr2;
			int MaxIdx;
			int WSCount;
			bool InEWord;
			bool WhiteSpaceArrived;
			bool FirstQuestionMarkArrived;
			bool SecondQuestionMarkArrived;
			byte[] Result = SBUtils.__Global.EmptyAnsiString();
			From = 0;
			// MaxIdx is the last index, and the loop stops one short of it so Data[I + 1] is
			// always in range. A null or empty input gives -1 and skips the loop.
			MaxIdx = ((Data == null) ? 0 : Data.Length) - 1;
			WSCount = 0;
			InEWord = false;
			WhiteSpaceArrived = false;
			FirstQuestionMarkArrived = false;
			SecondQuestionMarkArrived = false;
			I = From;
			while (I < MaxIdx)
			{
				if (!InEWord && Data[I] == '\x003D' && Data[I + 1] == '\x003F')
				{
					if (WhiteSpaceArrived)
					{
						// Flushes the previous encoded word and leaves out the whitespace that
						// followed it.
						TmpStr = SBStrUtils.__Global.SBCopy(Data, From, WSCount);
						TmpStr2 = SBStrUtils.__Global.SBConcatAnsiStrings(Result, TmpStr); SBUtils.__Global.ReleaseString(ref Result);
						SBUtils.__Global.ReleaseString(ref TmpStr); Result = TmpStr2;
						WhiteSpaceArrived = false;
						From = I;
					}
					InEWord = true;
					FirstQuestionMarkArrived = false;
					SecondQuestionMarkArrived = false;
					I = I + 2;
				}
				else if (InEWord && Data[I] == '\x003F')
				{
					// The first '?' ends the charset and the second ends the encoding letter. Only
					// a later '?' followed by '=' closes the word, so any other '?' inside the
					// text is stepped over.
					if (!FirstQuestionMarkArrived)
					{
						FirstQuestionMarkArrived = true;
						I++;
					}
					else if (!SecondQuestionMarkArrived)
					{
						SecondQuestionMarkArrived = true;
						I++;
					}
					else if (Data[I + 1] == '\x003D')
					{
						InEWord = false;
						WhiteSpaceArrived = true;
						// Example: a word that starts at From 0 with its closing '?' at 7 gives
						// WSCount 7 - 0 + 2 = 9, which covers the '?='.
						WSCount = I - From + 2;
						I = I + 2;
					}
					else
					{
						I++;
					}
				}
				else if (WhiteSpaceArrived && !(Data[I] == '\x0009') && !(Data[I] == '\x0020'))
				{
					// A non-blank byte after an encoded word means the gap is not pure whitespace,
					// so that gap will be copied unchanged.
					WhiteSpaceArrived = false;
					I++;
				}
				else
				{
					I++;
				}
			}
			// Copies everything from the last From through the final byte, including any
			// whitespace still pending.
			WSCount = MaxIdx - From + 1;
			TmpStr = SBStrUtils.__Global.SBCopy(Data, From, WSCount);
			TmpStr2 = SBStrUtils.__Global.SBConcatAnsiStrings(Result, TmpStr); SBUtils.__Global.ReleaseString(ref Result);
			SBUtils.__Global.ReleaseString(ref TmpStr); Result = TmpStr2;
			return Result;
		}

		/// <summary>
		/// True when Offset starts '=?'. Source[Offset] is read before the range test, so Offset
		/// must already be a valid index; GetNextToken checks this before calling.
		/// </summary>
		internal static bool IsEncodedWord(byte[] Source, int Offset, int Last)
		{
			bool result = Source[Offset] == '\x003D' && Offset < Last && Source[Offset + 1] == '\x003F';
			return result;
		}

		/// <summary>
		/// Returns the index of the next '=?' at or after Start, scanning up to Last - 1. When none
		/// is found it returns Last + 1, so the plain token runs to the end. Example: "ab=?" from 0
		/// returns 2.
		/// </summary>
		internal static int GetPlainText(byte[] Source, int Start, int Last)
		{
			int result = Start;
			for (; result < Last; result++)
			{
				if (Source[result] == '\x003D' && Source[result + 1] == '\x003F')
				{
					return result;
				}
			}
			result++;
			return result;
		}

		/// <summary>
		/// Starts after the '=?' and returns the index just past the closing '?='. The byte before
		/// the second '?' sets Encoding: B or b means Base64, Q or q means quoted-printable, and
		/// anything else leaves etNotEncoded. Example: "=?utf-8?B?abc?=" from 0 finds the second
		/// '?' at 9, reads 'B' and returns 15.
		/// </summary>
		internal static int GetEncodedWord(byte[] Source, int Offset, int Last, out SBMIMEEnc.TElEncodingType Encoding)
		{
			bool FirstQuestionMarkArrived;
			bool SecondQuestionMarkArrived;
			byte EncChar;
			int result = Offset + 2;
			FirstQuestionMarkArrived = false;
			SecondQuestionMarkArrived = false;
			Encoding = SBMIMEEnc.TElEncodingType.etNotEncoded;
			for (; result < Last; result++)
			{
				if (Source[result] == '\x003F')
				{
					if (!FirstQuestionMarkArrived)
					{
						FirstQuestionMarkArrived = true;
					}
					else if (!SecondQuestionMarkArrived)
					{
						SecondQuestionMarkArrived = true;
						EncChar = Source[result - 1];
						if (EncChar == 'B' || EncChar == 'b')
						{
							Encoding = SBMIMEEnc.TElEncodingType.etBase64;
						}
						else if (EncChar == 'Q' || EncChar == 'q')
						{
							Encoding = SBMIMEEnc.TElEncodingType.etQuotedPrintable;
						}
					}
					else if (Source[result + 1] == '\x003D')
					{
						result = result + 2;
						return result;
					}
				}
			}
			// An unterminated word returns Last with etNotEncoded. The caller then copies it as
			// plain bytes without the final byte, and the next call returns that byte as its own
			// plain token.
			Encoding = SBMIMEEnc.TElEncodingType.etNotEncoded;
			return result;
		}


		/// <summary>
		/// Copies the token that starts at Offset and moves Offset past it. It returns false with
		/// an empty Token once Offset is negative or past the last byte, which ends the loop in
		/// ConvertToWideString.
		/// </summary>
		internal static bool GetNextToken(byte[] Source, ref int Offset, out byte[] Token, out SBMIMEEnc.TElEncodingType Encoding)
		{
			Encoding = SBMIMEEnc.TElEncodingType.etNotEncoded;
			int FromOffset;
			int ToOffset;
			bool result = false;
			FromOffset = Offset;
			ToOffset = ((Source == null) ? 0 : Source.Length) - 1;
			if (Offset < 0 || Offset > ToOffset)
			{
				Token = SBUtils.__Global.EmptyAnsiString();
				return result;
			}
			if (IsEncodedWord(Source, Offset, ToOffset))
			{
				Offset = GetEncodedWord(Source, Offset, ToOffset, out Encoding);
			}
			else
			{
				Offset = GetPlainText(Source, Offset, ToOffset);
			}
			Token = SBStrUtils.__Global.SBCopy(Source, FromOffset, Offset - FromOffset);
			result = ((Token == null) ? 0 : Token.Length) != 0;
			return result;
		}

		/// <summary>
		/// <para>Equipped an array to a type of string with defined charset.</para>
		/// </summary>
		/// <param name="Source">Source array of bytes to be converted.</param>
		/// <param name="DefaultCharset">Default charset.</param>
		/// <param name="IgnoreSpecifiedCharset">Boolean variable that specifies whether to ignore specified charset and use default one.</param>
		/// <param name="Decoded">Converted array of bytes.</param>
		/// <returns>Integer variable with the information on the result of the conversion (OK, WARNING, ERROR).</returns>
		internal static int ConvertToWideString(byte[] Source, string DefaultCharset, bool IgnoreSpecifiedCharset, ref string Decoded)
		{
			// Returns 0, or 1 when any token fails to convert. Conversion goes on after a failure,
			// and Decoded gets the text of every token.
			byte[] temp;
			byte[] Token;
			string Charset;
			TElConverter Conv;
			string Dest;
			int P;
			SBMIMEEnc.TElEncodingType Encoding;
			int result = 0;
			Decoded = "";
			Dest = "";
			P = 0;
			// One converter is reused for all tokens, and only its source charset changes per
			// token. The finally block frees it even when a call throws.
			Conv = new TElConverter(SBStrUtils.__Global.EmptyString, "utf-16");
			try
			{
				while (GetNextToken(Source, ref P, out Token, out Encoding))
				{
					if (((Token == null) ? 0 : Token.Length) == 0)
					{
						continue;
					}
					Charset = SBStrUtils.__Global.EmptyString;
					if (Encoding != SBMIMEEnc.TElEncodingType.etNotEncoded)
					{
						// An encoded token is decoded to raw bytes and reports the charset named
						// inside the word.
						SBMIMEEnc.__Global.DecodeHeader(Token, Encoding, out Charset, out temp);
						SBUtils.__Global.ReleaseString(ref Token); Token = temp;
					}
					// Plain tokens use DefaultCharset, falling back to iso-8859-1 when it is
					// empty. Encoded tokens do the same when IgnoreSpecifiedCharset is set or no
					// charset came back.
					if (IgnoreSpecifiedCharset || SBStrUtils.__Global.StringIsEmpty(Charset))
					{
						if (SBStrUtils.__Global.StringIsEmpty(DefaultCharset))
						{
							Conv.SrcCharsetName = "iso-8859-1";
						}
						else
						{
							Conv.SrcCharsetName = DefaultCharset;
						}
					}
					else
					{
						Conv.SrcCharsetName = Charset;
					}
					if (!Conv.Convert(Token, ref Dest, 0))
					{
						result = 1;
					}
					SBUtils.__Global.ReleaseString(ref Token);
					// When the text decoded so far starts with an address-list field name and a
					// colon, and does not end in a double quote, a decoded word goes through
					// SetInQuotationMarks. That function quotes it only if it holds special
					// characters.
					if (Encoding != SBMIMEEnc.TElEncodingType.etNotEncoded && IsAddressListField(Decoded, true) && !SBStrUtils.__Global.StringIsEmpty(Decoded) && !(Decoded[(Decoded == null) ? 0 : Decoded.Length - 1] == '"'))
					{
						SetInQuotationMarks(ref Dest);
					}
					Decoded = Decoded + Dest;
					SBUtils.__Global.ReleaseString(ref Dest);
				}
			}
			finally
			{
				object ObjToFree = Conv;
				SBUtils.__Global.FreeAndNil(ref ObjToFree);
				Conv = (TElConverter)ObjToFree;
			}
			return result;
		}

		/// <summary>
		/// Decodes the encoded words in Source. ConvResult is only raised here: a caller that
		/// passes 1 keeps 1 even when this call succeeds, so the worst result can be collected over
		/// several calls.
		/// </summary>
		internal static string ConvertString(string Source, string Charset, bool IgnoreNativeCharset, ref int ConvResult)
		{
			byte[] BSource, CombinedBSource;
			int TmpConvertResult;
			string result = SBStrUtils.__Global.EmptyString;
			BSource = SBUtils.__Global.AnsiStringOfString(Source);
			CombinedBSource = CombineEncodedWords(BSource);
			SBUtils.__Global.ReleaseString(ref BSource);
			TmpConvertResult = ConvertToWideString(CombinedBSource, Charset, IgnoreNativeCharset, ref result);
			SBUtils.__Global.ReleaseString(ref CombinedBSource);
			if (TmpConvertResult > ConvResult)
			{
				ConvResult = TmpConvertResult;
			}
			return result;
		}


		/// <summary>
		/// Converts the whole text from Charset to UTF-16 without decoding encoded words, although
		/// CombineEncodedWords still removes the whitespace between them. A failed conversion sets
		/// ConvResult to 1 only when it was 0.
		/// </summary>
		internal static string ConvertString(string Source, string Charset, ref int ConvResult)
		{
			byte[] BSource, CombinedBSource;
			TElConverter Converter = null;
			string result = SBStrUtils.__Global.EmptyString;
			BSource = SBUtils.__Global.AnsiStringOfString(Source);
			CombinedBSource = CombineEncodedWords(BSource);
			SBUtils.__Global.ReleaseString(ref BSource);
			Converter = new TElConverter(Charset, "utf-16");
			try
			{
				if (!Converter.Convert(CombinedBSource, ref result, 0))
				{
					if (ConvResult == 0)
					{
						ConvResult = 1;
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref CombinedBSource);
				object ObjToFree = Converter;
				SBUtils.__Global.FreeAndNil(ref ObjToFree);
				Converter = (TElConverter)ObjToFree;
			}
			return result;
		}

		/// <summary>
		/// <para>Checks whether data is 7-bit, and returns Data Encoding Type (7-bit, 8-bit, Base64, quoted-printable).</para>
		/// </summary>
		/// <param name="Data">Array to be checked.</param>
		/// <param name="DataLen">Array length.</param>
		/// <returns>Data Encoding Type of incoming array.</returns>

		internal static TElDataEnc AutodetectEnc(byte[] Data, int DataLen)
		{
			// Returns de7Bit when none of the first DataLen bytes has its top bit set. This
			// function never returns de8Bit.
			TElDataEnc result = TElDataEnc.de7Bit;
			bool Is7bit = true;
			int I = 0;
			// DataLen is clipped to the array length, so a null Data is treated as empty.
			if (DataLen > ((Data == null) ? 0 : Data.Length))
			{
				DataLen = (Data == null) ? 0 : Data.Length;
			}
			for (; I < DataLen; I++)
			{
				if ((Data[I] & 127) != Data[I])
				{
					Is7bit = false;
					break;
				}
			}
			if (Is7bit)
			{
				return result;
			}
			SBMIMEStream.TNullMIMEStream nns = null, bfs = null;
			SBMIMEEnc.TElQuotedPrintableStream QPHs = null;
			SBMIMEEnc.TElBase64Stream Base64Hs = null;
			// Each encoder writes into its own sink stream, and the smaller resulting Size decides
			// the result. A tie goes to Base64.
			nns = new SBMIMEStream.TNullMIMEStream(0L);
			try
			{
				bfs = new SBMIMEStream.TNullMIMEStream(0L);
				QPHs = new SBMIMEEnc.TElQuotedPrintableStream(nns, -1, 0);
				Base64Hs = new SBMIMEEnc.TElBase64Stream(bfs, -1, 0);
				QPHs.WriteEx(Data, 0, DataLen);
				Base64Hs.WriteEx(Data, 0, DataLen);
				if (nns.Size < bfs.Size)
				{
					result = TElDataEnc.deQuotedPrintable;
				}
				else
				{
					result = TElDataEnc.deBase64;
				}
			}
			finally
			{
				// The encoders are freed before the streams they write to.
				object ObjToFree = QPHs;
				SBUtils.__Global.FreeAndNil(ref ObjToFree);
				QPHs = (SBMIMEEnc.TElQuotedPrintableStream)ObjToFree;
				ObjToFree = Base64Hs;
				SBUtils.__Global.FreeAndNil(ref ObjToFree);
				Base64Hs = (SBMIMEEnc.TElBase64Stream)ObjToFree;
				ObjToFree = bfs;
				SBUtils.__Global.FreeAndNil(ref ObjToFree);
				bfs = (SBMIMEStream.TNullMIMEStream)ObjToFree;
				ObjToFree = nns;
				SBUtils.__Global.FreeAndNil(ref ObjToFree);
				nns = (SBMIMEStream.TNullMIMEStream)ObjToFree;
			}
			return result;
		}

		/// <summary>
		/// Requires at least three characters, a leading quote, and a trailing quote not preceded
		/// by a backslash. It then counts unescaped quotes from index 1 and accepts only when the
		/// closing one is the sole match. Example: "a" passes, but "a"b" reaches a count of 3 and
		/// fails.
		/// </summary>
		internal static bool IsInQuotationMarks(string Str)
		{
			int Len;
			int QuoteCount;
			bool result = false;
			Len = ((Str == null) ? 0 : Str.Length) - 1;
			if (!(Len > 1 && Str[0] == '"' && Str[Len] == '"' && !(Str[Len - 1] == '\x005C')))
			{
				return result;
			}
			QuoteCount = 1;
			{
				int StopIdx = ((Str == null) ? 0 : Str.Length) - 1;
				Len = 1;
				if (Len <= StopIdx)
				{
					StopIdx++;
					do
					{
						if (Str[Len] == '"' && !(Str[Len - 1] == '\x005C'))
						{
							QuoteCount++;
						}
						if (QuoteCount > 2)
						{
							return result;
						}
						Len++;
					}
					while (Len != StopIdx);
				}
			}
			if (QuoteCount == 2) result = true;
			return result;
		}

		/// <summary>
		/// Tests angle brackets. The result is true only when Str starts with '&lt;' and the
		/// nesting depth first returns to zero at the final '&gt;'. Example: &lt;a&lt;b&gt;&gt;
		/// passes, while &lt;a&gt;&lt;b&gt; reaches zero at index 2 and fails.
		/// </summary>
		internal static bool IsInParentheses(string Str)
		{
			int Len, ParenthesesStack;
			bool result = false;
			if (((Str == null) ? 0 : Str.Length) < 2 || !(Str[0] == '<'))
			{
				return result;
			}
			ParenthesesStack = 1;
			{
				int StopIdx = ((Str == null) ? 0 : Str.Length) - 1;
				Len = 1;
				if (Len <= StopIdx)
				{
					StopIdx++;
					do
					{
						if (Str[Len] == '<')
						{
							ParenthesesStack++;
						}
						else if (Str[Len] == '>')
						{
							ParenthesesStack--;
							if (ParenthesesStack == 0)
							{
								break;
							}
						}
						Len++;
					}
					while (Len != StopIdx);
				}
			}
			if (ParenthesesStack == 0 && Len == ((Str == null) ? 0 : Str.Length) - 1 && Str[(Str == null) ? 0 : Str.Length - 1] == '>') result = true;
			return result;
		}


		/// <summary>
		/// <para>Deletes first and last symbols from string.</para>
		/// </summary>
		/// <param name="Str">String whose symbols are removed.</param>
		/// <remarks>This function is used for deletion quotation marks, when you are parsing address-list fields.</remarks>
		internal static void DeleteFirstLastSymbols(ref string Str)
		{
			// A string of two characters or fewer becomes empty.
			if (((Str == null) ? 0 : Str.Length) > 2)
			{
				Str = SBStrUtils.__Global.StringSubstring(Str, 1, ((Str == null) ? 0 : Str.Length) - 2);
			}
			else
			{
				Str = "";
			}
		}


		/// <summary>
		/// <para>Deletes first and last symbols from array of bytes.</para>
		/// </summary>
		/// <param name="Str">Array of bytes whose symbols are removed.</param>
		/// <remarks>This function is used for deletion quotation marks, when you are parsing address-list fields.</remarks>
		internal static void DeleteFirstLastSymbols(ref byte[] Str)
		{
			// An array of two bytes or fewer is cut to length zero.
			if (((Str == null) ? 0 : Str.Length) > 2)
			{
				Str = SBStrUtils.__Global.Copy(Str, 1, ((Str == null) ? 0 : Str.Length) - 2);
			}
			else
			{
				SBUtils.__Global.SetLength(ref Str, 0);
			}
		}


		internal static void DeleteParentheses(ref string Str)
		{
			if (IsInParentheses(Str))
			{
				DeleteFirstLastSymbols(ref Str);
			}
		}


		internal static void DeleteWhitespaces(ref string S)
		{
			int I = 0;
			int Count = (S == null) ? 0 : S.Length;
			while (I < Count)
			{
				switch (S[I])
				{
					case '\x0009':
					case '\x0020':
						S = SBStrUtils.__Global.StringRemove(S, I, 1);
						Count--;
						break;
					default:
						I++;
						break;
				}
			}
		}


		/// <summary>
		/// True when any character has a code above 127, since the mask keeps only the bits above
		/// the low seven. A null or empty string gives false.
		/// </summary>
		internal static bool IsEncodingRequired(string S)
		{
			int I;
			bool result = !(((S == null) ? 0 : S.Length) == 0);
			if (!result) return result;
			{
				int StopIdx = ((S == null) ? 0 : S.Length) - 1;
				I = 0;
				if (I <= StopIdx)
				{
					StopIdx++;
					do
					{
						if ((S[I] & 65408) != 0)
						{
							return result;
						}
						I++;
					}
					while (I != StopIdx);
				}
			}
			result = false;
			return result;
		}

		/// <summary>
		/// <para>Returns first part of Content-Type.</para>
		/// </summary>
		/// <param name="Str">The string which is parsed.</param>
		/// <returns>Part of string before '/' symbol (if any) or whole string.</returns>

		internal static string GetContentTypePart(string Str)
		{
			// Unlike GetContentSubTypePart, the result is not trimmed.
			int DelimPos;
			string result;
			DelimPos = SBStrUtils.__Global.StringIndexOfU(Str, '/');
			if (DelimPos >= 0)
			{
				result = SBStrUtils.__Global.StringSubstring(Str, 0, DelimPos - 0);
			}
			else
			{
				result = Str;
			}
			return result;
		}


		/// <summary>
		/// Builds the delimiter searched for between parts: CR LF, two hyphens, then the boundary
		/// parameter of the first Content-Type field. Example: a quoted boundary "abc" gives CR LF
		/// --abc. With no Content-Type field the result is empty, while an empty parameter still
		/// yields CR LF --.
		/// </summary>
		internal static string GetBoundaryFromHeader(TElMessageHeader Header)
		{
			TElMessageHeaderField ChosenField;
			string result = default(string);
			SBUtils.__Global.SetLength(ref result, 0);
			ChosenField = Header.GetField(cwsContentType, 0);
			if (ChosenField != null)
			{
				result = ChosenField.GetParamValue(cwsBoundary);
				// Only the last character is checked before both ends are stripped.
				if (((result == null) ? 0 : result.Length) > 0 && result[(result == null) ? 0 : result.Length - 1] == '"')
				{
					DeleteFirstLastSymbols(ref result);
				}
				result = ("\x000D\x000A--" + result);
			}
			return result;
		}

		/// <summary>
		/// <para>Returns second part of Content-Type.</para>
		/// </summary>
		/// <param name="wStr">The string which is parsed.</param>
		/// <returns>Part of string after '/' symbol (if any) or empty string.</returns>

		internal static string GetContentSubTypePart(string wStr)
		{
			// Returns the text after the first '/', trimmed, or an empty string when there is no
			// slash.
			int DelimPos = SBStrUtils.__Global.StringIndexOfU(wStr, '/');
			string result;
			if (DelimPos >= 0)
			{
				result = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(wStr, DelimPos + 1));
			}
			else
			{
				result = "";
			}
			return result;
		}


		internal static int Encode8bit(ref byte[] sResult, SBMIMEStream.TWideStringMIMEStream smWideStr, string Charset, TElConverter ElConverter, bool AllowLongHeaderLines)
		{
			int IndOfWSCRLF;
			int IndOfCorrectWS;
			int I;
			int RestOfLastLine;
			char ch;
			byte[] TmpStr, TmpStr2, TmpStr3;
			SBMIMEStream.TAnsiStringMIMEStream asAnsiStr;
			int result = 0;
			I = 1;
			// RestOfLastLine estimates how much of the last line in sResult is used, measured from
			// the nearer of the last CRLF-tab and CRLF-space folds. It is clamped at zero below.
			RestOfLastLine = ((sResult == null) ? 0 : sResult.Length) - SBStrUtils.__Global.PosLast(SBConstants.__Global.CRLFTABByteArray, sResult) + 1;
			IndOfWSCRLF = ((sResult == null) ? 0 : sResult.Length) - SBStrUtils.__Global.PosLast(SBConstants.__Global.CRLFSPACEByteArray, sResult) + 1;
			if (IndOfWSCRLF > 0 && (RestOfLastLine <= 0 || IndOfWSCRLF < RestOfLastLine))
			{
				RestOfLastLine = IndOfWSCRLF;
			}
			if (RestOfLastLine < 0)
			{
				RestOfLastLine = 0;
			}
			IndOfCorrectWS = 1;
			TmpStr = SBUtils.__Global.EmptyAnsiString();
			asAnsiStr = new SBMIMEStream.TAnsiStringMIMEStream(1);
			try
			{
				while (smWideStr.SizePos() > 0)
				{
					// ch keeps the source character, so the tab, space and CR tests below look at
					// it rather than at its converted bytes.
					ch = (char)smWideStr.CurrentWord;
					//  Convert to ASCII string
					asAnsiStr.Clear(asAnsiStr.Size);
					if (ElConverter.Convert(smWideStr, asAnsiStr, 4, 1))
					{
						TmpStr2 = TmpStr;
						TmpStr3 = asAnsiStr.AnsiData;
						TmpStr = SBStrUtils.__Global.SBConcatAnsiStrings(TmpStr, TmpStr3);
						SBUtils.__Global.ReleaseString(ref TmpStr2);
						SBUtils.__Global.ReleaseString(ref TmpStr3);
					}
					else
					{
						// An unconvertible character becomes '?', and the warning result is kept
						// for the caller.
						result = 1;
						TmpStr2 = TmpStr;
						TmpStr = SBStrUtils.__Global.SBConcatAnsiStrings(TmpStr, (byte)'\x003F');
						SBUtils.__Global.ReleaseString(ref TmpStr2);
					}
					switch (ch)
					{
						case '\x0009':
						case '\x0020':
							IndOfCorrectWS = (TmpStr == null) ? 0 : TmpStr.Length;
							break;
						case '\x000D':
							I = (TmpStr == null) ? 0 : TmpStr.Length;
							break;
						default:
							break;
					}
					if (((RestOfLastLine + ((TmpStr == null) ? 0 : TmpStr.Length) - I + 1 == 77) && !AllowLongHeaderLines) || smWideStr.SizePos() == 0)
					{
						// With no blank seen, or at the end of input, the pending bytes move as a
						// whole instead of being split.
						if (IndOfCorrectWS == 1 || smWideStr.SizePos() == 0)
						{
							// When the line already holds text, a fold starts a new line and
							// TmpStr stays pending for it.
							if (RestOfLastLine > 0 && smWideStr.SizePos() > 0)
							{
								TmpStr2 = TmpStr;
								sResult = SBStrUtils.__Global.SBConcatAnsiStrings(sResult, SBConstants.__Global.CRLFTABByteArray);
								SBUtils.__Global.ReleaseString(ref TmpStr2);
							}
							else
							{
								if (RestOfLastLine + ((TmpStr == null) ? 0 : TmpStr.Length) - I + 1 > cMaxCountAssembleLineSymbol && !AllowLongHeaderLines)
								{
									TmpStr2 = TmpStr;
									sResult = SBStrUtils.__Global.SBConcatAnsiStrings(sResult, SBConstants.__Global.CRLFTABByteArray);
									SBUtils.__Global.ReleaseString(ref TmpStr2);
								}
								TmpStr2 = sResult;
								// The pending bytes are written followed by a fold; the fold after
								// the final chunk is trimmed after the loop.
								sResult = SBStrUtils.__Global.SBConcatAnsiStrings(new Byte[][]{TmpStr2, TmpStr, SBConstants.__Global.CRLFTABByteArray});
								SBUtils.__Global.ReleaseString(ref TmpStr2);
								SBUtils.__Global.ReleaseString(ref TmpStr); TmpStr = SBUtils.__Global.EmptyAnsiString();
							}
						}
						else
						{
							TmpStr2 = sResult;
							// Breaks at the last blank: the bytes before it go to sResult, and the
							// bytes after it stay pending.
							TmpStr3 = SBStrUtils.__Global.Copy(TmpStr, 0, IndOfCorrectWS - 1);
							sResult = SBStrUtils.__Global.SBConcatAnsiStrings(TmpStr2, TmpStr3);
							SBUtils.__Global.ReleaseString(ref TmpStr2);
							SBUtils.__Global.ReleaseString(ref TmpStr3);
							// When a line break sits right before the blank, only a tab is added.
							// Otherwise a fold follows, CRLF-space when the blank was a space and
							// CRLF-tab otherwise.
							if (I > 0 && I < IndOfCorrectWS && ((I == IndOfCorrectWS - 2 && TmpStr[IndOfCorrectWS - 1 - 1] == '\x000A') || I == IndOfCorrectWS - 1))
							{
								TmpStr2 = sResult;
								sResult = SBStrUtils.__Global.SBConcatAnsiStrings(TmpStr2, (byte)'\x0009');
								SBUtils.__Global.ReleaseString(ref TmpStr2);
							}
							else
							{
								TmpStr2 = sResult;
								if (TmpStr[IndOfCorrectWS - 1] != '\x0020')
								{
									sResult = SBStrUtils.__Global.SBConcatAnsiStrings(TmpStr2, SBConstants.__Global.CRLFTABByteArray);
								}
								else
								{
									sResult = SBStrUtils.__Global.SBConcatAnsiStrings(TmpStr2, SBConstants.__Global.CRLFSPACEByteArray);
								}
								SBUtils.__Global.ReleaseString(ref TmpStr2);
							}
							TmpStr = SBStrUtils.__Global.Copy(TmpStr, IndOfCorrectWS + 1, ((TmpStr == null) ? 0 : TmpStr.Length) - IndOfCorrectWS);
							IndOfCorrectWS = 0;
						}
						RestOfLastLine = 0;
					}
				}
			}
			finally
			{
				object ObjToFree = asAnsiStr;
				SBUtils.__Global.FreeAndNil(ref ObjToFree);
				asAnsiStr = (SBMIMEStream.TAnsiStringMIMEStream)ObjToFree;
				SBUtils.__Global.ReleaseString(ref TmpStr);
			}
			// Drops the last three bytes, which are the trailing fold added with the final chunk.
			SBUtils.__Global.SetLength(ref sResult, ((sResult == null) ? 0 : sResult.Length) - 3);
			return result;
		}

		/// <summary>
		/// An empty stream leaves sResult untouched and returns 0. he8bit goes to Encode8bit, and
		/// every other encoding goes to Encode.
		/// </summary>
		internal static int AssemblePart(SBMIMEStream.TWideStringMIMEStream smWideStr, ref byte[] sResult, string Charset, TElConverter Conv, TElHeaderEncoding Encoding, bool AllowLongHeaderLines)
		{
			int result = 0;
			if (smWideStr.Size > 0)
			{
				if (Encoding == TElHeaderEncoding.he8bit)
				{
					result = Encode8bit(ref sResult, smWideStr, Charset, Conv, AllowLongHeaderLines);
				}
				else
				{
					result = Encode(ref sResult, smWideStr, Charset, Conv, Encoding, AllowLongHeaderLines);
				}
			}
			return result;
		}

		internal static bool IsTabOrSpace(byte ch)
		{
			bool result = ch == '\x0009' || ch == '\x0020';
			return result;
		}


		internal static bool IsTabOrSpace(char ch)
		{
			bool result = ch == '\x0009' || ch == '\x0020';
			return result;
		}


		internal static bool IsCRLF(string Str, int LOffset, int ROffset)
		{
			bool result;
			// LOffset is treated as 1-based: Str[LOffset - 1] must be CR and Str[LOffset] must
			// be LF. A backslash just before the position cancels the match.
			if (ROffset - LOffset < 1 || ((Str == null) ? 0 : Str.Length) - LOffset < 1)
			{
				// Str[LOffset] must exist and ROffset must lie past LOffset; otherwise no pair can
				// be checked.
				result = false;
			}
			else if (LOffset > 1 && Str[LOffset - 1 - 1] == '\x005C')
			{
				result = false;
			}
			else
			{
				result = Str[LOffset - 1] == '\x000D' && Str[LOffset] == '\x000A';
			}
			return result;
		}

		/// <summary>
		/// Resets every parse field. Offset starts at 0 within wsSource, the caller's position is
		/// kept in SouceOffset, and State begins at psMain.
		/// </summary>
		internal static void InitParseContext(ref TElParseContext Context, string wsSource, int ASourceOffset)
		{
			Context.State = TElParseState.psMain;
			Context.Source = wsSource;
			Context.SouceOffset = ASourceOffset;
			Context.Offset = 0;
			Context.Length = (wsSource == null) ? 0 : wsSource.Length;
			Context.tmpStr = "";
			Context.FirstBodyIndex = 0;
		}

		/// <summary>
		/// <para>Checks how many symbols in the current part of the buffer are high-bit and replace such symbols with a byte provided.</para>
		/// </summary>
		/// <param name="S">Buffer to be processed.</param>
		/// <param name="Count">Buffer length.</param>
		/// <param name="cTemplate">Byte that should replace a high-bit byte.</param>
		/// <returns>Processed array of bytes.</returns>

		internal static byte[] Replace8Bit(byte[] S, int Count, byte cTemplate)
		{
			// Copies the first Count bytes, where a negative or too-large Count means the whole
			// array. Bytes of 128 and above become cTemplate, or are dropped when cTemplate is
			// zero, which shortens the array. Example: 41 C3 42 with template zero gives 41 42,
			// and with '?' gives 41 '?' 42.
			int Res;
			byte[] RStr = default(byte[]);
			int Cnt;
			Cnt = (S == null) ? 0 : S.Length;
			if (Count < 0 || Count > Cnt)
			{
				Count = Cnt;
			}
			// *now Count <= Cnt*
			SBUtils.__Global.SetLength(ref RStr, Count);
			if (Cnt == 0) return RStr;
			Cnt = 0;
			Res = 0;
			while (Cnt <= Count - 1)
			{
				RStr[Res] = (byte)(S[Cnt] & 127);
				if (RStr[Res] != S[Cnt])
				{
					if (cTemplate == '\x0000')
					{
						Cnt++;
						continue;
					}
					RStr[Res] = cTemplate;
				}
				Cnt++;
				Res++;
			}
			if (cTemplate == '\x0000' && Res < Count)
			{
				SBUtils.__Global.SetLength(ref RStr, Res);
			}
			return RStr;
		}


		/// <summary>
		/// Counts the bytes from the last CRLF-space fold to the end, or returns the whole length
		/// when there is no such fold.
		/// </summary>
		internal static int GetCharCount(byte[] Str)
		{
			int IndOfWSCRLF;
			int result;
			IndOfWSCRLF = SBStrUtils.__Global.PosLast(SBConstants.__Global.CRLFSPACEByteArray, Str);
			if (IndOfWSCRLF > 0)
			{
				result = ((Str == null) ? 0 : Str.Length) - IndOfWSCRLF + 1;
			}
			else
			{
				result = (Str == null) ? 0 : Str.Length;
			}
			return result;
		}

		/// <summary>
		/// Returns the index of the first Ch outside double quotes and parentheses, or -1. A
		/// backslash skips the next character. The quote and parenthesis states are single flags,
		/// so nesting is not counted. A Ch equal to a quote, parenthesis or backslash never
		/// matches. Example: for "a,b" &lt;x&gt;, c and ',' the result is 9.
		/// </summary>
		internal static int FindChar(string S, Char Ch)
		{
			int I;
			bool quoted, parenthesized;
			int result = -1;
			I = 0;
			quoted = false;
			parenthesized = false;
			while (I <= ((S == null) ? 0 : S.Length) - 1)
			{
				switch (S[I])
				{
					case '"':
						if (!parenthesized)
						{
							quoted = !quoted;
						}
						break;
					case '(':
						if (!quoted)
						{
							parenthesized = true;
						}
						break;
					case ')':
						if (!quoted)
						{
							parenthesized = false;
						}
						break;
					case '\x005C':
						I++;
						break;
					default:
						if (S[I] == Ch)
						{
							if (!quoted && !parenthesized)
							{
								result = I;
								return result;
							}
						}
						break;
				}
				I++;
			}
			return result;
		}

		/// <summary>
		/// After trimming, S must begin with LeftQuote, or the result is empty. Text up to the
		/// first RightQuote, or to the end if there is none, is copied with each substitute
		/// replaced by its character. The left, right and secondary substitutes are tried in that
		/// order, and the secondary one only when it is non-empty. Example: "a\"b" with both quotes
		/// '"' and substitute \" gives a"b.
		/// </summary>
		internal static string ExtractQuotedStr(string S, Char LeftQuote, Char RightQuote, string LeftQuoteSubstitute, string RightQuoteSubstitute, Char Secondary, string SecondarySubstitute)
		{
			int P;
			System.Text.StringBuilder R;
			string result = "";
			S = SBStrUtils.__Global.StringTrim(S);
			if (!(((S == null) ? 0 : S.Length) != 0 && (S[0] == LeftQuote)))
			{
				return result;
			}
			P = 1;
			R = new System.Text.StringBuilder();
			try
			{
				while (P <= ((S == null) ? 0 : S.Length) - 1 && !(S[P] == RightQuote))
				{
					if (string.Compare(S, P, LeftQuoteSubstitute, 0, LeftQuoteSubstitute.Length) == 0)
					{
						R.Append(LeftQuote);
						P = P + ((LeftQuoteSubstitute == null) ? 0 : LeftQuoteSubstitute.Length);
					}
					else if (string.Compare(S, P, RightQuoteSubstitute, 0, RightQuoteSubstitute.Length) == 0)
					{
						R.Append(RightQuote);
						P = P + ((RightQuoteSubstitute == null) ? 0 : RightQuoteSubstitute.Length);
					}
					else if (((SecondarySubstitute == null) ? 0 : SecondarySubstitute.Length) > 0 && string.Compare(S, P, SecondarySubstitute, 0, SecondarySubstitute.Length) == 0)
					{
						R.Append(Secondary);
						P = P + ((SecondarySubstitute == null) ? 0 : SecondarySubstitute.Length);
					}
					else
					{
						R.Append(S[P]);
						P++;
					}
				}
				result = R.ToString();
			}
			finally
			{
				object ObjToFree = R;
				SBUtils.__Global.FreeAndNil(ref ObjToFree);
				R = (System.Text.StringBuilder)ObjToFree;
			}
			return result;
		}


		/// <summary>
		/// With IgnoreASCIICase, only ASCII letters match across case, using the gap of 32 between
		/// 'A'..'Z' and 'a'..'z'. Any other bytes must be identical.
		/// </summary>
		internal static bool BytesEqual(byte B1, byte B2, bool IgnoreASCIICase)
		{
			bool result = B1 == B2;
			if (result || !IgnoreASCIICase) return result;
			if (B1 >= 65 && B1 <= 90 && B2 >= 97 && B2 <= 122)
			{
				result = (B1 + 32) == B2;
			}
			else if (B1 >= 97 && B1 <= 122 && B2 >= 65 && B2 <= 90)
			{
				result = (B1 - 32) == B2;
			}
			return result;
		}


		/// <summary>
		/// Searches for SubArr inside the window of MaxCount bytes starting at Offset and returns
		/// the absolute index of the first match, or -1. A negative Offset counts as 0, and the
		/// window is clipped to the end of Arr.
		/// </summary>
		internal static int ArrayIndexOf(byte[] Arr, byte[] SubArr, int Offset, int MaxCount, bool IgnoreASCIICase)
		{
			int i, j, k, l;
			bool res;
			int result = -1;
			i = (Arr == null) ? 0 : Arr.Length;
			j = (SubArr == null) ? 0 : SubArr.Length;
			res = false;
			if (Offset < 0)
			{
				Offset = 0;
			}
			if (Offset + MaxCount > i)
			{
				MaxCount = i - Offset;
			}
			// fast exit on simple conditions
			if (i == 0 || j == 0 || j > i || Offset >= i || MaxCount < j)
			{
				return result;
			}
			// k is the last start position that leaves room for SubArr. Example: Arr of 5 bytes,
			// SubArr of 3, Offset 0 and MaxCount 5 give k = 2.
			k = Offset + MaxCount - j;
			l = j - 1;
			{
				int StopIdx = k;
				i = Offset;
				if (i <= StopIdx)
				{
					StopIdx++;
					do
					{
						if (BytesEqual(Arr[i], SubArr[0], IgnoreASCIICase))
						{
							{
								int InnerStopIdx = l;
								j = 0;
								if (j <= InnerStopIdx)
								{
									InnerStopIdx++;
									do
									{
										res = BytesEqual(Arr[i + j], SubArr[j], IgnoreASCIICase);
										if (!res)
										{
											break;
										}
										j++;
									}
									while (j != InnerStopIdx);
								}
							}
							if (res)
							{
								result = i;
								return result;
							}
						}
						i++;
					}
					while (i != StopIdx);
				}
			}
			return result;
		}

		/// <summary>
		/// True when the value of the first Content-Disposition field matches "attachment" under
		/// WideSameText. False when the header has no such field.
		/// </summary>
		internal static bool IsAttachmentHeader(TElMessageHeader Header)
		{
			TElMessageHeaderField pHeaderField;
			bool result;
			pHeaderField = Header.GetField(cwsContentDisposition, 0);
			result = (pHeaderField != null) && (WideSameText(pHeaderField.Value, cwsAttachment));
			return result;
		}



		internal static void InternalInitialize()
		{
			// Makes the runtime run TElMessage's static constructor now, if it has not run yet, so
			// that type's static setup is done before first use.
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TElMessage).TypeHandle);
		}

		internal static void InternalFinalize()
		{
		}
	}
}
