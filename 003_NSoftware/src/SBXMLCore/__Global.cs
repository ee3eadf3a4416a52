/*
 * Holds the shared constants and character lookup table used when parsing XML. It defines node
 * type codes, data-loading flags, and two parallel arrays of literal XML and DTD tokens and their
 * lengths, indexed by the ExpIdx constants. It also holds XMLCharProps, a table with one int of ct
 * flag bits for each UTF-16 code unit. InitializeXMLCharProps fills that table under the global
 * lock from SBUtils while XMLCharPropsInitialized is false. Each is... predicate then indexes the
 * table by the character's code and tests one ct bit, so the table must be built before any
 * predicate is called. XMLGetPrefix and XMLGetLocalName split a qualified name at its first colon,
 * and ReadArr fills a byte buffer from a stream.
 */
using System;
using System.IO;
using SBUtils;
using SBStrUtils;

namespace SBXMLCore
{
	public partial class __Global
	{
		/// <summary>
		/// Node type codes 1 to 12 use the DOM nodeType numbering, from element (1) through
		/// notation (12). They are distinct plain values, not bit flags, so they are compared
		/// rather than OR-ed.
		/// </summary>
		public const int ntElement = 1;
		public const int ntAttribute = 2;
		public const int ntText = 3;
		public const int ntCDataSection = 4;
		public const int ntEntityReference = 5;
		public const int ntEntity = 6;
		public const int ntProcessingInstruction = 7;
		public const int ntComment = 8;
		public const int ntDocument = 9;
		public const int ntDocumentType = 10;
		public const int ntDocumentFragment = 11;
		public const int ntNotation = 12;
		/// <summary>
		/// The dlm values are single bits (1, 2, 4), so any mix of them can be OR-ed into one mask
		/// and tested with &amp;.
		/// </summary>
		public const int dlmCDATA = 1;
		public const int dlmComment = 2;
		public const int dlmText = 4;
		/// <summary>
		/// LoadAllData is 7, the OR of all three dlm bits (1 | 2 | 4), and LoadNoData is 0, with no
		/// bit set. Both are short while the dlm bits are int.
		/// </summary>
		public const short LoadAllData = 7;
		public const short LoadNoData = 0;
		/// <summary>
		/// Number of entries in both ExpectationsArray and ExpectationLengthArray. Each ExpIdx
		/// constant below is a position in both arrays, and they run from 0 to 47 without gaps.
		/// </summary>
		internal const int ExpectationsCount = 48;
		internal const int ExpIdxEqual = 0;
		internal const int ExpIdxSQuote = 1;
		internal const int ExpIdxDQuote = 2;
		internal const int ExpIdxAmp = 3;
		internal const int ExpIdxLT = 4;
		/// <summary>
		/// For example, ExpIdxSlashGT (5) selects "/&gt;" in ExpectationsArray and the length 2 at
		/// the same position in ExpectationLengthArray.
		/// </summary>
		internal const int ExpIdxSlashGT = 5;
		internal const int ExpIdxGT = 6;
		internal const int ExpIdxLTSlash = 7;
		internal const int ExpIdxLTQ = 8;
		/// <summary>
		/// ExpIdxStCData (9) selects the full opener "&lt;![CDATA[", while ExpIdxCDATA (11) selects
		/// the bare keyword "CDATA". The other St-named constants (StComment, StDoctype, StEntity,
		/// StElement, StNotation, StAttList, StXML) likewise select tokens that begin with "&lt;".
		/// </summary>
		internal const int ExpIdxStCData = 9;
		internal const int ExpIdxStComment = 10;
		internal const int ExpIdxCDATA = 11;
		internal const int ExpIdxIdRefs = 12;
		internal const int ExpIdxIdRef = 13;
		internal const int ExpIdxId = 14;
		internal const int ExpIdxEntity = 15;
		internal const int ExpIdxEntities = 16;
		internal const int ExpIdxNMTokens = 17;
		internal const int ExpIdxNMToken = 18;
		internal const int ExpIdxNotation = 19;
		internal const int ExpIdxOParen = 20;
		internal const int ExpIdxCParen = 21;
		internal const int ExpIdxPercent = 22;
		internal const int ExpIdxPlus = 23;
		internal const int ExpIdxAsterisk = 24;
		internal const int ExpIdxQuestion = 25;
		/// <summary>
		/// The H-named constants here and ExpIdxHPCDATA select the tokens that begin with "#":
		/// "#REQUIRED", "#IMPLIED", "#FIXED" and "#PCDATA".
		/// </summary>
		internal const int ExpIdxHRequired = 26;
		internal const int ExpIdxHImplied = 27;
		internal const int ExpIdxHFixed = 28;
		/// <summary>
		/// ExpIdxExpty selects "EMPTY", whose stored length is 5.
		/// </summary>
		internal const int ExpIdxExpty = 29;
		internal const int ExpIdxAny = 30;
		internal const int ExpIdxHPCDATA = 31;
		internal const int ExpIdxCParenAst = 32;
		internal const int ExpIdxSystem = 33;
		internal const int ExpIdxPublic = 34;
		internal const int ExpIdxStDoctype = 35;
		internal const int ExpIdxNDATA = 36;
		internal const int ExpIdxOSBracket = 37;
		internal const int ExpIdxCSBGT = 38;
		internal const int ExpIdxStEntity = 39;
		internal const int ExpIdxStElement = 40;
		internal const int ExpIdxStNotation = 41;
		internal const int ExpIdxStAttList = 42;
		internal const int ExpIdxStXML = 43;
		/// <summary>
		/// ExpIdxHash and ExpIdxX select the one-character tokens "#" and "x".
		/// </summary>
		internal const int ExpIdxHash = 44;
		internal const int ExpIdxX = 45;
		internal const int ExpIdxEncoding = 46;
		internal const int ExpIdxStandalone = 47;
		/// <summary>
		/// Byte length of each token in ExpectationsArray at the same index. For example, index 9
		/// "&lt;![CDATA[" has 9 and index 41 "&lt;!NOTATION" has 10. Adding or changing a token
		/// means updating both arrays and ExpectationsCount together, or strings and lengths fall
		/// out of step.
		/// </summary>
		internal static readonly byte[] ExpectationLengthArray = { (byte)(byte)(1), (byte)(byte)(1), (byte)(byte)(1), (byte)(byte)(1), (byte)(byte)(1), (byte)(byte)(2), (byte)(byte)(1), (byte)(byte)(2), (byte)(byte)(2), (byte)(byte)(9), (byte)(byte)(4), (byte)(byte)(5), (byte)(byte)(6), (byte)(byte)(5), (byte)(byte)(2), (byte)(byte)(6), (byte)(byte)(8), (byte)(byte)(8), (byte)(byte)(7), (byte)(byte)(8), (byte)(byte)(1), (byte)(byte)(1), (byte)(byte)(1), (byte)(byte)(1), (byte)(byte)(1), (byte)(byte)(1), (byte)(byte)(9), (byte)(byte)(8), (byte)(byte)(6), (byte)(byte)(5), (byte)(byte)(3), (byte)(byte)(7), (byte)(byte)(2), (byte)(byte)(6), (byte)(byte)(6), (byte)(byte)(9), (byte)(byte)(5), (byte)(byte)(1), (byte)(byte)(2), (byte)(byte)(8), (byte)(byte)(9), (byte)(byte)(10), (byte)(byte)(9), (byte)(byte)(5), (byte)(byte)(1), (byte)(byte)(1), (byte)(byte)(8), (byte)(byte)(10) };
		/// <summary>
		/// The 48 literal tokens in ExpIdx order. They include markup delimiters, DTD keywords such
		/// as "NDATA" and "PUBLIC", and the words "encoding" and "standalone".
		/// </summary>
		internal static readonly string[] ExpectationsArray = { "=", "'", "\"", "&", "<", "/>", ">", "</", "<?", "<![CDATA[", "<!--", "CDATA", "IDREFS", "IDREF", "ID", "ENTITY", "ENTITIES", "NMTOKENS", "NMTOKEN", "NOTATION", "(", ")", "%", "+", "*", "?", "#REQUIRED", "#IMPLIED", "#FIXED", "EMPTY", "ANY", "#PCDATA", ")*", "SYSTEM", "PUBLIC", "<!DOCTYPE", "NDATA", "[", "]>", "<!ENTITY", "<!ELEMENT", "<!NOTATION", "<!ATTLIST", "<?xml", "#", "x", "encoding", "standalone" };
		/// <summary>
		/// Character-class bits kept in XMLCharProps. Each is a distinct power of two from 1 to
		/// 524288, so all twenty can be OR-ed into one int without reaching the sign bit. A test of
		/// the form "0 &lt; (props &amp; flag)" is then true exactly when that bit is set.
		/// </summary>
		internal const int ctXMLBlank = 1;
		internal const int ctXMLideo = 2;
		internal const int ctXMLBaseChar = 4;
		internal const int ctXMLCombining = 8;
		internal const int ctXMLDigit = 16;
		internal const int ctXMLextender = 32;
		internal const int ctXMLletter = 64;
		internal const int ctXMLnmtok = 128;
		internal const int ctXMLnmtok1 = 256;
		internal const int ctXMLpubid = 512;
		internal const int ctXMLpubid_q1 = 1024;
		internal const int ctXMLpubid_q2 = 2048;
		/// <summary>
		/// ctDigit, ctHexdigit and ctLetter are bits separate from the ctXML classes, so a
		/// character can be in one group and not the other. For example, entries 1632..1641 carry
		/// ctDigit as well as ctXMLDigit.
		/// </summary>
		internal const int ctDigit = 4096;
		internal const int ctHexdigit = 8192;
		internal const int ctLetter = 16384;
		internal const int ctXMLencchars = 32768;
		internal const int ctXMLverchars = 65536;
		internal const int ctXMLref = 131072;
		internal const int ctXMLattr1 = 262144;
		internal const int ctXMLattr2 = 524288;
		/// <summary>
		/// Set true at the end of a complete InitializeXMLCharProps run, inside the global lock.
		/// Until then the predicates have no table to read.
		/// </summary>
		internal static bool XMLCharPropsInitialized = false;
		/// <summary>
		/// Holds one int of ct flag bits for each UTF-16 code unit, indexed by the char's numeric
		/// value. It is null until InitializeXMLCharProps has run, so calling a predicate before
		/// that throws NullReferenceException.
		/// </summary>
		internal static int[] XMLCharProps;

		/// <summary>
		/// Tests the ctXMLBlank bit of the character's entry. ' ' (32) holds 3585, and 3585 &amp; 1
		/// = 1, so it is blank; '!' (33) holds 3584, and 3584 &amp; 1 = 0, so it is not. The
		/// char-to-int cast yields 0..65535, which always falls inside the 65536-entry table.
		/// </summary>
		public static bool isXMLblank(char c)
		{
			bool result = (0 < (__Global.XMLCharProps[(int)((int)(char)(c))] & __Global.ctXMLBlank));
			return result;
		}


		/// <summary>
		/// Entries 19968..40869, 12295 and 12321..12329 hold 16834. That value has the ctXMLideo
		/// bit (16834 &amp; 2 = 2) but not ctXMLBaseChar (16834 &amp; 4 = 0), so only this test
		/// passes for them.
		/// </summary>
		public static bool isXMLIdeographic(char c)
		{
			bool result = (0 < (__Global.XMLCharProps[(int)((int)(char)(c))] & __Global.ctXMLideo));
			return result;
		}


		/// <summary>
		/// Entries 44032..55203 and the many blocks given 16836 pass this test (16836 &amp; 4 = 4).
		/// They fail isXMLIdeographic, because 16836 &amp; 2 = 0.
		/// </summary>
		public static bool isXMLBaseChar(char c)
		{
			bool result = (0 < (__Global.XMLCharProps[(int)((int)(char)(c))] & __Global.ctXMLBaseChar));
			return result;
		}


		/// <summary>
		/// Entries given 392 pass this test (392 &amp; 8 = 8). They fail isXMLletter (392 &amp; 64
		/// = 0) but carry both nmtok bits, since 392 &amp; 128 and 392 &amp; 256 are nonzero.
		/// </summary>
		public static bool isXMLCombining(char c)
		{
			bool result = (0 < (__Global.XMLCharProps[(int)((int)(char)(c))] & __Global.ctXMLCombining));
			return result;
		}


		/// <summary>
		/// '0'..'9' (114576) pass because that value contains 16, and so does every block assigned
		/// 4496.
		/// </summary>
		public static bool isXMLDigit(char c)
		{
			bool result = (0 < (__Global.XMLCharProps[(int)((int)(char)(c))] & __Global.ctXMLDigit));
			return result;
		}


		/// <summary>
		/// Entries set to 416 pass because 416 &amp; 32 = 32. Examples are 183, 720, 721 and 12293.
		/// </summary>
		public static bool isXMLExtender(char c)
		{
			bool result = (0 < (__Global.XMLCharProps[(int)((int)(char)(c))] & __Global.ctXMLextender));
			return result;
		}


		/// <summary>
		/// Returns the part of a qualified name before its first colon. "xs:element" gives "xs", a
		/// name with no colon gives "", and "a:b:c" gives "a" because only the first colon is
		/// searched.
		/// </summary>
		public static string XMLGetPrefix(string AName)
		{
			string result = null;
			int Index = 0;
			// A negative index means no colon was found, which the following test relies on.
			Index = SBStrUtils.__Global.StringIndexOf(AName, (char)((char)(':')));
			if (Index < 0)
				result = "";
			else
				result = SBStrUtils.__Global.StringSubstring(AName, 0, (int)(Index - 0));
			return result;
		}


		/// <summary>
		/// Counterpart of XMLGetPrefix. Returns everything after the first colon, or the whole name
		/// when there is none: "xs:element" gives "element" and "a:b:c" gives "b:c". The prefix, a
		/// colon and the local name together rebuild any name that contains a colon.
		/// </summary>
		public static string XMLGetLocalName(string AName)
		{
			string result = null;
			int Index = 0;
			Index = SBStrUtils.__Global.StringIndexOf(AName, (char)((char)(':')));
			if (Index < 0)
				result = AName;
			else
				result = SBStrUtils.__Global.StringSubstring(AName, (int)(Index + 1));
			return result;
		}


		/// <summary>
		/// Makes one Read call into the whole array from offset 0 and returns the byte count the
		/// stream reports. Per the Stream contract, that count can be smaller than the array length
		/// before the end of the stream and is 0 at the end. Callers must therefore use the return
		/// value, not the array length. A null array yields a requested count of 0.
		/// </summary>
		internal static int ReadArr(System.IO.Stream s, byte[] a)
		{
			int result = (int)(((System.IO.Stream)(s)).Read(a, (int)((int)(0)), (int)((a != null) ? ((System.Array)(a)).Length : 0)));
			return result;
		}


		/// <summary>
		/// Tests ctXMLletter. For example, 'A' (65) holds 126916, and 126916 &amp; 64 = 64, so it
		/// passes.
		/// </summary>
		internal static bool isXMLletter(char c)
		{
			bool result = (0 < (__Global.XMLCharProps[(int)((int)(char)(c))] & __Global.ctXMLletter));
			return result;
		}


		/// <summary>
		/// Tests ctXMLnmtok (128). The letter, digit, combining, extender and ideographic values
		/// assigned below all contain 128, and so do entry 95 (102272) and entry 58 (69504).
		/// </summary>
		internal static bool isXMLnmtok(char c)
		{
			bool result = (0 < (__Global.XMLCharProps[(int)((int)(char)(c))] & __Global.ctXMLnmtok));
			return result;
		}


		/// <summary>
		/// Tests ctXMLnmtok1 (256), a separate bit from ctXMLnmtok. Entries 45 and 46 hold 102016,
		/// which has 128 but not 256, so they pass isXMLnmtok and fail this test. Entry 95 (102272)
		/// passes both.
		/// </summary>
		internal static bool isXMLnmtok1(char c)
		{
			bool result = (0 < (__Global.XMLCharProps[(int)((int)(char)(c))] & __Global.ctXMLnmtok1));
			return result;
		}


		/// <summary>
		/// Tests ctXMLpubid (512). The values 3585 and 3584, the ASCII letter values 126916 and
		/// 118724, and the digit value 114576 all contain 512. The 16836 entries do not.
		/// </summary>
		internal static bool isXMLpubid(char c)
		{
			bool result = (0 < (__Global.XMLCharProps[(int)((int)(char)(c))] & __Global.ctXMLpubid));
			return result;
		}


		/// <summary>
		/// Blank entries pass this test because 3585 &amp; 1024 = 1024. Entry 34 (262144) fails it,
		/// having only the ctXMLattr1 bit.
		/// </summary>
		internal static bool isXMLpubid_q1(char c)
		{
			bool result = (0 < (__Global.XMLCharProps[(int)((int)(char)(c))] & __Global.ctXMLpubid_q1));
			return result;
		}


		/// <summary>
		/// Blank entries pass this test because 3585 &amp; 2048 = 2048. Entry 39 holds 524800,
		/// which has ctXMLpubid (512) but neither quote-related bit, so it fails both this test and
		/// isXMLpubid_q1.
		/// </summary>
		internal static bool isXMLpubid_q2(char c)
		{
			bool result = (0 < (__Global.XMLCharProps[(int)((int)(char)(c))] & __Global.ctXMLpubid_q2));
			return result;
		}


		/// <summary>
		/// Tests ctDigit. It is true for '0'..'9' (114576 &amp; 4096 = 4096) and also for every
		/// block given 4496, so it is not limited to ASCII digits.
		/// </summary>
		internal static bool isdigit(char c)
		{
			bool result = (0 < (__Global.XMLCharProps[(int)((int)(char)(c))] & __Global.ctDigit));
			return result;
		}


		/// <summary>
		/// '0'..'9', 'A'..'F' and 'a'..'f' pass. 'G' (71) holds 118724, which differs from 126916
		/// only by the 8192 bit, so it fails.
		/// </summary>
		internal static bool ishexdigit(char c)
		{
			bool result = (0 < (__Global.XMLCharProps[(int)((int)(char)(c))] & __Global.ctHexdigit));
			return result;
		}


		/// <summary>
		/// Tests ctLetter (16384). 'A'..'Z', 'a'..'z' and every 16836 or 16834 entry pass, so the
		/// test is not limited to ASCII. '0'..'9' fail because 114576 lacks the 16384 bit.
		/// </summary>
		internal static bool isletter(char c)
		{
			bool result = (0 < (__Global.XMLCharProps[(int)((int)(char)(c))] & __Global.ctLetter));
			return result;
		}


		/// <summary>
		/// Tests ctXMLencchars (32768). The ASCII letters and digits, entry 95 and entries 45 and
		/// 46 pass (102016 &amp; 32768 = 32768). Entry 58 (69504) does not pass.
		/// </summary>
		internal static bool isXMLencchars(char c)
		{
			bool result = (0 < (__Global.XMLCharProps[(int)((int)(char)(c))] & __Global.ctXMLencchars));
			return result;
		}


		/// <summary>
		/// Tests ctXMLverchars (65536). It passes the same ASCII entries as isXMLencchars plus
		/// entry 58, because 69504 = 65536 + 3968.
		/// </summary>
		internal static bool isXMLverchars(char c)
		{
			bool result = (0 < (__Global.XMLCharProps[(int)((int)(char)(c))] & __Global.ctXMLverchars));
			return result;
		}


		/// <summary>
		/// Tests ctXMLref. Entries 0 and 60 hold exactly 131072, and entry 38 (921088) also
		/// includes that bit.
		/// </summary>
		internal static bool isXMLref(char c)
		{
			bool result = (0 < (__Global.XMLCharProps[(int)((int)(char)(c))] & __Global.ctXMLref));
			return result;
		}


		/// <summary>
		/// Tests ctXMLattr1 (262144), which is set on entries 34 and 38.
		/// </summary>
		internal static bool isXMLattr1(char c)
		{
			bool result = (0 < (__Global.XMLCharProps[(int)((int)(char)(c))] & __Global.ctXMLattr1));
			return result;
		}


		/// <summary>
		/// Tests ctXMLattr2 (524288), which is set on entries 38 and 39.
		/// </summary>
		internal static bool isXMLattr2(char c)
		{
			bool result = (0 < (__Global.XMLCharProps[(int)((int)(char)(c))] & __Global.ctXMLattr2));
			return result;
		}


		/// <summary>
		/// Builds XMLCharProps under SBUtils' global lock. The flag is checked inside the lock, so
		/// racing callers do not both build the table. The early return still runs the finally
		/// block, so the lock is released on every path. The flag is set only after the last entry,
		/// so an exception part way leaves it false and the next call rebuilds from the start.
		/// </summary>
		internal static void InitializeXMLCharProps()
		{
			SBUtils.__Global.AcquireGlobalLock();
			try
			{
				if (__Global.XMLCharPropsInitialized)
					return ;
				// The length passed is ctXMLverchars, whose value 65536 equals the number of char
				// values, so every (int)c from 0 to 65535 is a valid index. Entries the code below
				// never assigns keep whatever SetLength leaves in them. Where that is 0, every
				// predicate returns false for that code point.
				SBUtils.__Global.SetLength(ref __Global.XMLCharProps, (int)(__Global.ctXMLverchars));
				// Entry 0 gets only the ctXMLref bit (131072).
				__Global.XMLCharProps[(int)(0)] = (int)(131072);
				// 3585 is 3584 plus ctXMLBlank (1). The value 3584, used for several punctuation
				// entries below, lacks that bit.
				__Global.XMLCharProps[(int)(9)] = (int)(3585);
				__Global.XMLCharProps[(int)(10)] = (int)(3585);
				__Global.XMLCharProps[(int)(13)] = (int)(3585);
				__Global.XMLCharProps[(int)(32)] = (int)(3585);
				__Global.XMLCharProps[(int)(33)] = (int)(3584);
				__Global.XMLCharProps[(int)(34)] = (int)(262144);
				// The loop bounds come from ExpIdx constants, so entries 35 to 37 are set here.
				// The lines that follow set entries 38, 39, 40 to 44, 45, 46 and 47 by those
				// constants' values. Renumbering the ExpIdx constants would therefore move these
				// table entries as well.
				int i = 0;
				int stop = __Global.ExpIdxOSBracket;
				for (i = __Global.ExpIdxStDoctype; i <= stop; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(3584);
				__Global.XMLCharProps[(int)(__Global.ExpIdxCSBGT)] = (int)(921088);
				__Global.XMLCharProps[(int)(__Global.ExpIdxStEntity)] = (int)(524800);
				stop = __Global.ExpIdxHash;
				for (i = __Global.ExpIdxStElement; i <= stop; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(3584);
				__Global.XMLCharProps[(int)(__Global.ExpIdxX)] = (int)(102016);
				__Global.XMLCharProps[(int)(__Global.ExpIdxEncoding)] = (int)(102016);
				__Global.XMLCharProps[(int)(__Global.ExpIdxStandalone)] = (int)(3584);
				// The loop starts at ExpectationsCount, whose value 48 is the code of '0', so it
				// covers '0'..'9'. Changing ExpectationsCount would shift this range.
				for (i = __Global.ExpectationsCount; i <= 57; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(114576);
				// Entry 58 gets 69504 and entry 95 below gets 102272. They differ only in the
				// 32768 bit, so isXMLencchars separates them while the nmtok tests do not.
				__Global.XMLCharProps[58] = (int)(69504);
				__Global.XMLCharProps[59] = (int)(3584);
				__Global.XMLCharProps[60] = (int)(131072);
				__Global.XMLCharProps[61] = (int)(3584);
				__Global.XMLCharProps[63] = (int)(3584);
				__Global.XMLCharProps[64] = (int)(3584);
				// 'A'..'F' get 126916 and 'G'..'Z' get 118724. The two values differ only in the
				// ctHexdigit bit (8192).
				for (i = 65; i <= 70; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(126916);
				for (i = 71; i <= 90; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(118724);
				__Global.XMLCharProps[95] = (int)(102272);
				// Lowercase mirrors uppercase: 'a'..'f' get the hex-digit value 126916 and
				// 'g'..'z' get 118724.
				for (i = 97; i <= 102; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(126916);
				for (i = 103; i <= 122; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(118724);
				__Global.XMLCharProps[124] = (int)(3584);
				// From here on, each assignment uses one of four values: 16836 makes an entry pass
				// isXMLBaseChar, 392 isXMLCombining, 416 isXMLExtender, and 4496 isXMLDigit,
				// following the bit tests traced in the predicates above.
				__Global.XMLCharProps[183] = (int)(416);
				// These loops leave gaps, for example 215 and 247 between the first three ranges.
				// Those entries stay unassigned.
				for (i = 192; i <= 214; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 216; i <= 246; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 248; i <= 305; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 308; i <= 318; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 321; i <= 328; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 330; i <= 382; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 384; i <= 451; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 461; i <= 496; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[500] = (int)(16836);
				__Global.XMLCharProps[501] = (int)(16836);
				for (i = 506; i <= 535; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 592; i <= 680; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 699; i <= 705; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[720] = (int)(416);
				__Global.XMLCharProps[721] = (int)(416);
				// 768..837 all get 392, so they pass isXMLCombining and fail isXMLletter.
				for (i = 768; i <= 837; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				__Global.XMLCharProps[864] = (int)(392);
				__Global.XMLCharProps[865] = (int)(392);
				__Global.XMLCharProps[902] = (int)(16836);
				__Global.XMLCharProps[903] = (int)(416);
				for (i = 904; i <= 906; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[908] = (int)(16836);
				for (i = 910; i <= 929; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 931; i <= 974; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 976; i <= 982; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[986] = (int)(16836);
				__Global.XMLCharProps[988] = (int)(16836);
				__Global.XMLCharProps[990] = (int)(16836);
				__Global.XMLCharProps[992] = (int)(16836);
				for (i = 994; i <= 1011; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 1025; i <= 1036; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 1038; i <= 1103; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 1105; i <= 1116; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 1118; i <= 1153; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 1155; i <= 1158; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				for (i = 1168; i <= 1220; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[1223] = (int)(16836);
				__Global.XMLCharProps[1224] = (int)(16836);
				__Global.XMLCharProps[1227] = (int)(16836);
				__Global.XMLCharProps[1228] = (int)(16836);
				for (i = 1232; i <= 1259; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 1262; i <= 1269; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[1272] = (int)(16836);
				__Global.XMLCharProps[1273] = (int)(16836);
				for (i = 1329; i <= 1366; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[1369] = (int)(16836);
				for (i = 1377; i <= 1414; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 1425; i <= 1441; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				for (i = 1443; i <= 1465; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				for (i = 1467; i <= 1469; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				__Global.XMLCharProps[1471] = (int)(392);
				__Global.XMLCharProps[1473] = (int)(392);
				__Global.XMLCharProps[1474] = (int)(392);
				__Global.XMLCharProps[1476] = (int)(392);
				for (i = 1488; i <= 1514; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 1520; i <= 1522; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 1569; i <= 1594; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[1600] = (int)(416);
				for (i = 1601; i <= 1610; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 1611; i <= 1618; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				// 1632..1641 get 4496, which passes isXMLDigit and isdigit but not ishexdigit
				// (4496 & 8192 = 0).
				for (i = 1632; i <= 1641; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(4496);
				__Global.XMLCharProps[1648] = (int)(392);
				for (i = 1649; i <= 1719; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 1722; i <= 1726; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 1728; i <= 1742; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 1744; i <= 1747; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[1749] = (int)(16836);
				for (i = 1750; i <= 1764; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				__Global.XMLCharProps[1765] = (int)(16836);
				__Global.XMLCharProps[1766] = (int)(16836);
				__Global.XMLCharProps[1767] = (int)(392);
				__Global.XMLCharProps[1768] = (int)(392);
				for (i = 1770; i <= 1773; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				for (i = 1776; i <= 1785; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(4496);
				for (i = 2305; i <= 2307; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				for (i = 2309; i <= 2361; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[2364] = (int)(392);
				__Global.XMLCharProps[2365] = (int)(16836);
				for (i = 2366; i <= 2381; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				for (i = 2385; i <= 2388; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				for (i = 2392; i <= 2401; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[2402] = (int)(392);
				__Global.XMLCharProps[2403] = (int)(392);
				for (i = 2406; i <= 2415; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(4496);
				for (i = 2433; i <= 2435; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				for (i = 2437; i <= 2444; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[2447] = (int)(16836);
				__Global.XMLCharProps[2448] = (int)(16836);
				for (i = 2451; i <= 2472; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 2474; i <= 2480; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[2482] = (int)(16836);
				for (i = 2486; i <= 2489; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[2492] = (int)(392);
				for (i = 2494; i <= 2500; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				__Global.XMLCharProps[2503] = (int)(392);
				__Global.XMLCharProps[2504] = (int)(392);
				for (i = 2507; i <= 2509; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				__Global.XMLCharProps[2519] = (int)(392);
				__Global.XMLCharProps[2524] = (int)(16836);
				__Global.XMLCharProps[2525] = (int)(16836);
				for (i = 2527; i <= 2529; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[2530] = (int)(392);
				__Global.XMLCharProps[2531] = (int)(392);
				for (i = 2534; i <= 2543; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(4496);
				__Global.XMLCharProps[2544] = (int)(16836);
				__Global.XMLCharProps[2545] = (int)(16836);
				__Global.XMLCharProps[2562] = (int)(392);
				for (i = 2565; i <= 2570; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[2575] = (int)(16836);
				__Global.XMLCharProps[2576] = (int)(16836);
				for (i = 2579; i <= 2600; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 2602; i <= 2608; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[2610] = (int)(16836);
				__Global.XMLCharProps[2611] = (int)(16836);
				__Global.XMLCharProps[2613] = (int)(16836);
				__Global.XMLCharProps[2614] = (int)(16836);
				__Global.XMLCharProps[2616] = (int)(16836);
				__Global.XMLCharProps[2617] = (int)(16836);
				__Global.XMLCharProps[2620] = (int)(392);
				for (i = 2622; i <= 2626; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				__Global.XMLCharProps[2631] = (int)(392);
				__Global.XMLCharProps[2632] = (int)(392);
				for (i = 2635; i <= 2637; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				for (i = 2649; i <= 2652; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[2654] = (int)(16836);
				for (i = 2662; i <= 2671; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(4496);
				__Global.XMLCharProps[2672] = (int)(392);
				__Global.XMLCharProps[2673] = (int)(392);
				for (i = 2674; i <= 2676; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 2689; i <= 2691; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				for (i = 2693; i <= 2699; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[2701] = (int)(16836);
				for (i = 2703; i <= 2705; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 2707; i <= 2728; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 2730; i <= 2736; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[2738] = (int)(16836);
				__Global.XMLCharProps[2739] = (int)(16836);
				for (i = 2741; i <= 2745; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[2748] = (int)(392);
				__Global.XMLCharProps[2749] = (int)(16836);
				for (i = 2750; i <= 2757; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				for (i = 2759; i <= 2761; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				for (i = 2763; i <= 2765; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				// A loop from 2784 to 2784 runs once and sets just that entry.
				for (i = 2784; i <= 2784; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 2790; i <= 2799; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(4496);
				__Global.XMLCharProps[2817] = (int)(392);
				__Global.XMLCharProps[2818] = (int)(392);
				__Global.XMLCharProps[2819] = (int)(392);
				for (i = 2821; i <= 2828; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[2831] = (int)(16836);
				__Global.XMLCharProps[2832] = (int)(16836);
				for (i = 2835; i <= 2856; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 2858; i <= 2864; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[2866] = (int)(16836);
				__Global.XMLCharProps[2867] = (int)(16836);
				for (i = 2870; i <= 2873; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[2876] = (int)(392);
				__Global.XMLCharProps[2877] = (int)(16836);
				for (i = 2878; i <= 2883; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				__Global.XMLCharProps[2887] = (int)(392);
				__Global.XMLCharProps[2888] = (int)(392);
				for (i = 2891; i <= 2893; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				__Global.XMLCharProps[2902] = (int)(392);
				__Global.XMLCharProps[2903] = (int)(392);
				__Global.XMLCharProps[2908] = (int)(16836);
				__Global.XMLCharProps[2909] = (int)(16836);
				for (i = 2911; i <= 2913; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 2918; i <= 2927; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(4496);
				__Global.XMLCharProps[2946] = (int)(392);
				__Global.XMLCharProps[2947] = (int)(392);
				for (i = 2949; i <= 2954; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 2958; i <= 2960; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 2962; i <= 2965; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[2969] = (int)(16836);
				__Global.XMLCharProps[2970] = (int)(16836);
				__Global.XMLCharProps[2972] = (int)(16836);
				__Global.XMLCharProps[2974] = (int)(16836);
				__Global.XMLCharProps[2975] = (int)(16836);
				__Global.XMLCharProps[2979] = (int)(16836);
				__Global.XMLCharProps[2980] = (int)(16836);
				for (i = 2984; i <= 2986; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 2990; i <= 2997; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 2999; i <= 3001; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 3006; i <= 3010; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				for (i = 3014; i <= 3016; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				for (i = 3018; i <= 3021; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				__Global.XMLCharProps[3031] = (int)(392);
				for (i = 3047; i <= 3055; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(4496);
				__Global.XMLCharProps[3073] = (int)(392);
				__Global.XMLCharProps[3074] = (int)(392);
				__Global.XMLCharProps[3075] = (int)(392);
				for (i = 3077; i <= 3084; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 3086; i <= 3088; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 3090; i <= 3112; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 3114; i <= 3123; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 3125; i <= 3129; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 3134; i <= 3140; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				for (i = 3142; i <= 3144; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				for (i = 3146; i <= 3149; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				__Global.XMLCharProps[3157] = (int)(392);
				__Global.XMLCharProps[3158] = (int)(392);
				__Global.XMLCharProps[3168] = (int)(16836);
				__Global.XMLCharProps[3169] = (int)(16836);
				for (i = 3174; i <= 3183; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(4496);
				__Global.XMLCharProps[3202] = (int)(392);
				__Global.XMLCharProps[3203] = (int)(392);
				for (i = 3205; i <= 3212; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 3214; i <= 3216; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 3218; i <= 3240; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 3242; i <= 3251; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 3253; i <= 3257; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 3262; i <= 3268; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				for (i = 3270; i <= 3272; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				for (i = 3274; i <= 3277; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				__Global.XMLCharProps[3285] = (int)(392);
				__Global.XMLCharProps[3286] = (int)(392);
				__Global.XMLCharProps[3294] = (int)(16836);
				__Global.XMLCharProps[3296] = (int)(16836);
				__Global.XMLCharProps[3297] = (int)(16836);
				for (i = 3302; i <= 3311; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(4496);
				__Global.XMLCharProps[3330] = (int)(392);
				__Global.XMLCharProps[3331] = (int)(392);
				for (i = 3333; i <= 3340; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 3342; i <= 3344; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 3346; i <= 3368; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 3370; i <= 3385; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 3390; i <= 3395; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				for (i = 3398; i <= 3400; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				for (i = 3402; i <= 3405; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				__Global.XMLCharProps[3415] = (int)(392);
				__Global.XMLCharProps[3424] = (int)(16836);
				__Global.XMLCharProps[3425] = (int)(16836);
				for (i = 3430; i <= 3439; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(4496);
				// Each assignment stores a whole int. A later write to an index already set would
				// replace its bits rather than add to them.
				for (i = 3585; i <= 3630; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[3632] = (int)(16836);
				__Global.XMLCharProps[3633] = (int)(392);
				__Global.XMLCharProps[3634] = (int)(16836);
				__Global.XMLCharProps[3635] = (int)(16836);
				for (i = 3636; i <= 3642; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				for (i = 3648; i <= 3653; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[3654] = (int)(416);
				for (i = 3655; i <= 3662; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				for (i = 3664; i <= 3673; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(4496);
				__Global.XMLCharProps[3713] = (int)(16836);
				__Global.XMLCharProps[3714] = (int)(16836);
				__Global.XMLCharProps[3716] = (int)(16836);
				__Global.XMLCharProps[3719] = (int)(16836);
				__Global.XMLCharProps[3720] = (int)(16836);
				__Global.XMLCharProps[3722] = (int)(16836);
				__Global.XMLCharProps[3725] = (int)(16836);
				for (i = 3732; i <= 3735; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 3737; i <= 3743; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 3745; i <= 3747; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[3749] = (int)(16836);
				__Global.XMLCharProps[3751] = (int)(16836);
				__Global.XMLCharProps[3754] = (int)(16836);
				__Global.XMLCharProps[3755] = (int)(16836);
				__Global.XMLCharProps[3757] = (int)(16836);
				__Global.XMLCharProps[3758] = (int)(16836);
				__Global.XMLCharProps[3760] = (int)(16836);
				__Global.XMLCharProps[3761] = (int)(392);
				__Global.XMLCharProps[3762] = (int)(16836);
				__Global.XMLCharProps[3763] = (int)(16836);
				for (i = 3764; i <= 3769; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				__Global.XMLCharProps[3771] = (int)(392);
				__Global.XMLCharProps[3772] = (int)(392);
				__Global.XMLCharProps[3773] = (int)(16836);
				for (i = 3776; i <= 3780; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[3782] = (int)(416);
				for (i = 3784; i <= 3789; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				for (i = 3792; i <= 3801; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(4496);
				__Global.XMLCharProps[3864] = (int)(392);
				__Global.XMLCharProps[3865] = (int)(392);
				for (i = 3872; i <= 3881; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(4496);
				__Global.XMLCharProps[3893] = (int)(392);
				__Global.XMLCharProps[3895] = (int)(392);
				__Global.XMLCharProps[3897] = (int)(392);
				__Global.XMLCharProps[3902] = (int)(392);
				__Global.XMLCharProps[3903] = (int)(392);
				for (i = 3904; i <= 3911; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 3913; i <= 3945; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 3953; i <= 3972; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				for (i = 3974; i <= 3979; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				for (i = 3984; i <= 3989; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				__Global.XMLCharProps[3991] = (int)(392);
				for (i = 3993; i <= 4013; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				for (i = 4017; i <= 4023; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				__Global.XMLCharProps[4025] = (int)(392);
				for (i = 4256; i <= 4293; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 4304; i <= 4342; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[4352] = (int)(16836);
				__Global.XMLCharProps[4354] = (int)(16836);
				__Global.XMLCharProps[4355] = (int)(16836);
				for (i = 4357; i <= 4359; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[4361] = (int)(16836);
				__Global.XMLCharProps[4363] = (int)(16836);
				__Global.XMLCharProps[4364] = (int)(16836);
				for (i = 4366; i <= 4370; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[4412] = (int)(16836);
				__Global.XMLCharProps[4414] = (int)(16836);
				__Global.XMLCharProps[4416] = (int)(16836);
				__Global.XMLCharProps[4428] = (int)(16836);
				__Global.XMLCharProps[4430] = (int)(16836);
				__Global.XMLCharProps[4432] = (int)(16836);
				__Global.XMLCharProps[4436] = (int)(16836);
				__Global.XMLCharProps[4437] = (int)(16836);
				__Global.XMLCharProps[4441] = (int)(16836);
				for (i = 4447; i <= 4449; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[4451] = (int)(16836);
				__Global.XMLCharProps[4453] = (int)(16836);
				__Global.XMLCharProps[4455] = (int)(16836);
				__Global.XMLCharProps[4457] = (int)(16836);
				__Global.XMLCharProps[4461] = (int)(16836);
				__Global.XMLCharProps[4462] = (int)(16836);
				__Global.XMLCharProps[4466] = (int)(16836);
				__Global.XMLCharProps[4467] = (int)(16836);
				__Global.XMLCharProps[4469] = (int)(16836);
				__Global.XMLCharProps[4510] = (int)(16836);
				__Global.XMLCharProps[4520] = (int)(16836);
				__Global.XMLCharProps[4523] = (int)(16836);
				__Global.XMLCharProps[4526] = (int)(16836);
				__Global.XMLCharProps[4527] = (int)(16836);
				__Global.XMLCharProps[4535] = (int)(16836);
				__Global.XMLCharProps[4536] = (int)(16836);
				__Global.XMLCharProps[4538] = (int)(16836);
				for (i = 4540; i <= 4546; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[4587] = (int)(16836);
				__Global.XMLCharProps[4592] = (int)(16836);
				__Global.XMLCharProps[4601] = (int)(16836);
				for (i = 7680; i <= 7835; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 7840; i <= 7929; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 7936; i <= 7957; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 7960; i <= 7965; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 7968; i <= 8005; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 8008; i <= 8013; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 8016; i <= 8023; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[8025] = (int)(16836);
				__Global.XMLCharProps[8027] = (int)(16836);
				__Global.XMLCharProps[8029] = (int)(16836);
				for (i = 8031; i <= 8061; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 8064; i <= 8116; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 8118; i <= 8124; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[8126] = (int)(16836);
				for (i = 8130; i <= 8132; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 8134; i <= 8140; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 8144; i <= 8147; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 8150; i <= 8155; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 8160; i <= 8172; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 8178; i <= 8180; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 8182; i <= 8188; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 8400; i <= 8412; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				__Global.XMLCharProps[8417] = (int)(392);
				__Global.XMLCharProps[8486] = (int)(16836);
				__Global.XMLCharProps[8490] = (int)(16836);
				__Global.XMLCharProps[8491] = (int)(16836);
				__Global.XMLCharProps[8494] = (int)(16836);
				for (i = 8576; i <= 8578; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				// 12293 gets the extender value 416, while 12295 gets 16834, the ideographic
				// value.
				__Global.XMLCharProps[12293] = (int)(416);
				__Global.XMLCharProps[12295] = (int)(16834);
				for (i = 12321; i <= 12329; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16834);
				for (i = 12330; i <= 12335; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(392);
				for (i = 12337; i <= 12341; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(416);
				for (i = 12353; i <= 12436; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				__Global.XMLCharProps[12441] = (int)(392);
				__Global.XMLCharProps[12442] = (int)(392);
				__Global.XMLCharProps[12445] = (int)(416);
				__Global.XMLCharProps[12446] = (int)(416);
				for (i = 12449; i <= 12538; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				for (i = 12540; i <= 12542; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(416);
				for (i = 12549; i <= 12588; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				// The largest loop fills 19968..40869, which is 20902 entries, all with 16834.
				// They pass isXMLIdeographic and isletter but not isXMLBaseChar.
				for (i = 19968; i <= 40869; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16834);
				// 44032..55203, which is 11172 entries, get 16836. They test as base characters
				// rather than ideographic.
				for (i = 44032; i <= 55203; ++i)
					__Global.XMLCharProps[(int)(i)] = (int)(16836);
				// The flag is set last, still inside the lock, so a thread that later finds it
				// true after taking the lock sees a fully built table.
				__Global.XMLCharPropsInitialized = true;
			}
			finally
			{
				// Released in finally so that an exception while building does not leave the
				// global lock held.
				SBUtils.__Global.ReleaseGlobalLock();
			}
		}


		/// <summary>
		/// Every member of this class is const or static, so an instance created here holds no
		/// state of its own.
		/// </summary>
		public __Global()
		{
		}
	}
}
