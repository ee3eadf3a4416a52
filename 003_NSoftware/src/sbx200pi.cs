/*
 * Maps numeric algorithm, mode, padding, curve and operation identifiers to and from names or
 * codes, and applies socket and TLS settings to a TElKMIPSimpleServer. Most methods are plain
 * switch or if-else tables. One direction turns a number into a code and hands it to an sbx200kj
 * lookup for a name; the other gets a code from sbx200kj for a name and turns it back into a
 * number. An unmatched input gives -1, 0 or 1, depending on the method. The server methods parse
 * comma- or semicolon-separated lists whose entries may carry a + or - prefix, and a(server,
 * socketSettings, tlsSettings) calls them after copying socket and TLS properties. No state is
 * kept between calls.
 */
using System;

/// <summary>
/// Holds only static methods, so it is used without an instance and shares no fields between calls.
/// </summary>
public class sbx200pi
{
	/// <summary>
	/// Turns one of six numbers (4, 5, 6, 13, 14, 26) into a code in the 29697 to 29705 range and
	/// returns whatever sbx200kj.f gives for it; every other input is sent as 32767. For example,
	/// 26 becomes 29701. The pairs are the same as those in f(string), so a name whose code comes
	/// back there as 29701 maps to 26 again.
	/// </summary>
	public static string e(int algorithm)
	{
		int code;
		switch (algorithm) {
			case 4:
				code = 29697;
				break;
			case 5:
				code = 29698;
				break;
			case 26:
				code = 29701;
				break;
			case 6:
				code = 29702;
				break;
			case 13:
				code = 29703;
				break;
			case 14:
				code = 29705;
				break;
			default:
				code = 32767;
				break;
		}
		string name = sbx200kj.f(code);
		return name;
	}

	/// <summary>
	/// Works in the opposite direction to e(int): sbx200kj.h turns the name into a code and the
	/// switch turns the code into the number. Any code outside the six listed gives -1.
	/// </summary>
	public static int f(string name)
	{
		int code = sbx200kj.h(name); int result = 0;
		switch (code) {
			case 29697:
				result = 4;
				break;
			case 29698:
				result = 5;
				break;
			case 29701:
				result = 26;
				break;
			case 29702:
				result = 6;
				break;
			case 29703:
				result = 13;
				break;
			case 29705:
				result = 14;
				break;
			default:
				result = -1;
				break;
		}
		return result;
	}

	/// <summary>
	/// Picks a code for the number and asks sbx200kj.e for the name. For 3, 17 and 25 the code also
	/// depends on the key length, which must equal 128, 192 or 256 exactly. For example, (17, 192)
	/// gives 28698, while (17, 100) falls back to 28690.
	/// </summary>
	public static string a(int algorithm, int keyBits)
	{
		int code; string name;
		switch (algorithm) {
			case 1:
				code = 28674;
				break;
			case 2:
				code = 28675;
				break;
			case 3:
				switch (keyBits) {
					case 128:
						code = 28677;
						break;
					case 192:
						code = 28678;
						break;
					case 256:
						code = 28679;
						break;
					// For 3 with any key length other than 128, 192 or 256, no code is looked up
					// and the literal "AES" is returned directly. Numbers 17 and 25 instead fall
					// back to their own generic codes.
					default:
						name = "AES";
						return name;
				}
				break;
			case 16:
				code = 28688;
				break;
			case 17:
				switch (keyBits) {
					case 128:
						code = 28697;
						break;
					case 192:
						code = 28698;
						break;
					case 256:
						code = 28699;
						break;
					default:
						code = 28690;
						break;
				}
				break;
			case 19:
				code = 28692;
				break;
			case 21:
				code = 28676;
				break;
			case 22:
				code = 28673;
				break;
			case 25:
				switch (keyBits) {
					case 128:
						code = 28694;
						break;
					case 192:
						code = 28695;
						break;
					case 256:
						code = 28696;
						break;
					default:
						code = 28689;
						break;
				}
				break;
			// Unlisted numbers are sent to sbx200kj.e as 32767, the same value the other
			// number-to-name methods use for unmatched input.
			default:
				code = 32767;
				break;
		}
		name = sbx200kj.e(code);
		return name;
	}

	/// <summary>
	/// Works in the opposite direction to a(int, int) for the number only. The three key-length
	/// codes and the generic code of each group collapse to one number, so the key length chosen
	/// there cannot be recovered here. For example, 28695 and 28689 both give 25.
	/// </summary>
	public static int e(string name)
	{
		int code = sbx200kj.g(name); int result = 0;
		switch (code) {
			case 28673:
				result = 22;
				break;
			case 28674:
				result = 1;
				break;
			case 28675:
				result = 2;
				break;
			case 28676:
				result = 21;
				break;
			case 28677:
			case 28678:
			case 28679:
				result = 3;
				break;
			case 28688:
				result = 16;
				break;
			case 28689:
			case 28694:
			case 28695:
			case 28696:
				result = 25;
				break;
			case 28690:
			case 28697:
			case 28698:
			case 28699:
				result = 17;
				break;
			case 28692:
				result = 19;
				break;
			// A name for which sbx200kj.g gives no listed code is still accepted when it matches
			// "AES". This pairs with the literal that a(int, int) returns for 3 with an unlisted
			// key length. Anything else gives -1.
			default:
				if (SBStrUtils.__Global.StringEquals((name), "AES", true)) {
					result = 3;
				}
				 else {
					result = -1;
				}
				break;
		}
		return result;
	}

	/// <summary>
	/// Converts a name into a number through the code that sbx200kj.e(string) returns. The numbers
	/// do not follow the order of the codes: 28931 gives 1 and 28929 gives 4. Only ten codes are
	/// listed, and every other code gives -1.
	/// </summary>
	public static int d(string name)
	{
		int code = sbx200kj.e(name); int result = 0;
		switch (code) {
			case 28929:
				result = 4;
				break;
			case 28930:
				result = 3;
				break;
			case 28931:
				result = 1;
				break;
			case 28932:
				result = 6;
				break;
			case 28933:
				result = 7;
				break;
			case 28934:
				result = 8;
				break;
			case 28935:
				result = 5;
				break;
			case 28936:
				result = 2;
				break;
			case 28937:
				result = 9;
				break;
			case 28941:
				result = 11;
				break;
			default:
				result = -1;
				break;
		}
		return result;
	}

	/// <summary>
	/// Maps numbers 1 to 16 to codes that are passed to sbx200kj.b. The codes are not sequential: 4
	/// gives 7, 9 gives 5 and 10 gives 34. Every other number is sent as 32767.
	/// </summary>
	public static string d(int algorithm)
	{
		int code;
		switch (algorithm) {
			case 1:
				code = 1;
				break;
			case 2:
				code = 2;
				break;
			case 3:
				code = 3;
				break;
			case 4:
				code = 7;
				break;
			case 5:
				code = 8;
				break;
			case 6:
				code = 9;
				break;
			case 7:
				code = 10;
				break;
			case 8:
				code = 11;
				break;
			case 9:
				code = 5;
				break;
			case 10:
				code = 34;
				break;
			case 11:
				code = 35;
				break;
			case 12:
				code = 15;
				break;
			case 13:
				code = 17;
				break;
			case 14:
				code = 18;
				break;
			case 15:
				code = 19;
				break;
			case 16:
				code = 20;
				break;
			default:
				code = 32767;
				break;
		}
		string name = sbx200kj.b(code);
		return name;
	}

	/// <summary>
	/// Maps 1 to 4 onto the single-bit values 1, 2, 4 and 8, that is 1 shifted left by value-1, so
	/// 3 gives 4 and no two results share a bit. Anything else, including 0 and negative values,
	/// gives 0, which has no bit set.
	/// </summary>
	public static int c(int value)
	{
		int result;
		switch (value) {
			case 1:
				result = 1;
				break;
			case 2:
				result = 2;
				break;
			case 3:
				result = 4;
				break;
			case 4:
				result = 8;
				break;
			default:
				result = 0;
				break;
		}
		return result;
	}

	/// <summary>
	/// Passes 1 to 6 through unchanged and returns 0 for everything else, so the result always lies
	/// between 0 and 6; both 7 and -1 give 0.
	/// </summary>
	public static int b(int value)
	{
		int result;
		switch (value) {
			case 1:
				result = 1;
				break;
			case 2:
				result = 2;
				break;
			case 3:
				result = 3;
				break;
			case 4:
				result = 4;
				break;
			case 5:
				result = 5;
				break;
			case 6:
				result = 6;
				break;
			default:
				result = 0;
				break;
		}
		return result;
	}

	/// <summary>
	/// Compares the text with each mode name in turn using StringEquals and returns the value of
	/// the first match, from 1 for CBC up to 17. Three spellings of CBC MAC all give 10, and text
	/// that matches none gives 0.
	/// </summary>
	public static int c(string mode)
	{
		int result;
		if (SBStrUtils.__Global.StringEquals(mode, "CBC", true)) {
			result = 1;
		}
		 else if (SBStrUtils.__Global.StringEquals(mode, "ECB", true)) {
			result = 2;
		}
		 else if (SBStrUtils.__Global.StringEquals(mode, "PCBC", true)) {
			result = 3;
		}
		 else if (SBStrUtils.__Global.StringEquals(mode, "CFB", true)) {
			result = 4;
		}
		 else if (SBStrUtils.__Global.StringEquals(mode, "OFB", true)) {
			result = 5;
		}
		 else if (SBStrUtils.__Global.StringEquals(mode, "CTR", true)) {
			result = 6;
		}
		 else if (SBStrUtils.__Global.StringEquals(mode, "CMAC", true)) {
			result = 7;
		}
		 else if (SBStrUtils.__Global.StringEquals(mode, "CCM", true)) {
			result = 8;
		}
		 else if (SBStrUtils.__Global.StringEquals(mode, "GCM", true)) {
			result = 9;
		}
		 else if ((SBStrUtils.__Global.StringEquals(mode, "CBC_MAC", true) || SBStrUtils.__Global.StringEquals(mode, "CBC MAC", true)) || SBStrUtils.__Global.StringEquals(mode, "CBCMAC", true)) {
			result = 10;
		}
		 else if (SBStrUtils.__Global.StringEquals(mode, "XTS", true)) {
			result = 11;
		}
		 else if (SBStrUtils.__Global.StringEquals(mode, "AESKEYWRAPPADDING", true)) {
			result = 12;
		}
		 else if (SBStrUtils.__Global.StringEquals(mode, "NISTKEYWRAP", true)) {
			result = 13;
		}
		 else if (SBStrUtils.__Global.StringEquals(mode, "X9102AESKW", true)) {
			result = 14;
		}
		 else if (SBStrUtils.__Global.StringEquals(mode, "X9102TDKW", true)) {
			result = 15;
		}
		 else if (SBStrUtils.__Global.StringEquals(mode, "X9102AKW1", true)) {
			result = 16;
		}
		 else if (SBStrUtils.__Global.StringEquals(mode, "X9102AKW2", true)) {
			result = 17;
		}
		 else {
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Maps padding names to 2 through 10. Unlike the mode lookup, unmatched text gives 1, the one
	/// value that no listed name produces.
	/// </summary>
	public static int b(string padding)
	{
		int result;
		if (SBStrUtils.__Global.StringEquals(padding, "OAEP", true)) {
			result = 2;
		}
		 else if (SBStrUtils.__Global.StringEquals(padding, "PKCS5", true)) {
			result = 3;
		}
		 else if (SBStrUtils.__Global.StringEquals(padding, "SSL3", true)) {
			result = 4;
		}
		 else if (SBStrUtils.__Global.StringEquals(padding, "ZEROS", true)) {
			result = 5;
		}
		 else if (SBStrUtils.__Global.StringEquals(padding, "ANSIX923", true)) {
			result = 6;
		}
		 else if (SBStrUtils.__Global.StringEquals(padding, "ISO10126", true)) {
			result = 7;
		}
		 else if (SBStrUtils.__Global.StringEquals(padding, "PKCS1", true)) {
			result = 8;
		}
		 else if (SBStrUtils.__Global.StringEquals(padding, "X931", true)) {
			result = 9;
		}
		 else if (SBStrUtils.__Global.StringEquals(padding, "PSS", true)) {
			result = 10;
		}
		 else {
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Resolves a curve in two stages. First StrToOID reads the text as an OID, and the curve found
	/// by GetCurveByOID is converted by KMIPEllipticCurve. Only when that yields -1 is the text
	/// compared with a fixed list of names.
	/// </summary>
	public static int a(string curve)
	{
		int result = 0;
		try {
			result = SBECCommon.__Global.GetCurveByOID(SBStrUtils.__Global.StrToOID(curve));
			result = SBKMIPCommon.__Global.KMIPEllipticCurve(result);
		}
		catch (System.Exception) {
			result = -1;
		}
		// Each branch accepts either the sbx200jo.a string for its entry or a literal name, and
		// the first matching branch wins. If no branch matches, result stays -1 and is returned as
		// is.
		if (result == -1) {
			if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25089), true) || SBStrUtils.__Global.StringEquals(curve, "SECP112R1", true)) {
				result = 16;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25090), true) || SBStrUtils.__Global.StringEquals(curve, "SECP112R2", true)) {
				result = 17;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25091), true) || SBStrUtils.__Global.StringEquals(curve, "SECP128R1", true)) {
				result = 18;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25092), true) || SBStrUtils.__Global.StringEquals(curve, "SECP128R2", true)) {
				result = 19;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25093), true) || SBStrUtils.__Global.StringEquals(curve, "SECP160K1", true)) {
				result = 20;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25094), true) || SBStrUtils.__Global.StringEquals(curve, "SECP160R1", true)) {
				result = 21;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25095), true) || SBStrUtils.__Global.StringEquals(curve, "SECP160R2", true)) {
				result = 22;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25096), true) || SBStrUtils.__Global.StringEquals(curve, "SECP192K1", true)) {
				result = 23;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25098), true) || SBStrUtils.__Global.StringEquals(curve, "SECP224K1", true)) {
				result = 24;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25099), true) || SBStrUtils.__Global.StringEquals(curve, "SECP224R1", true)) {
				result = 4;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25100), true) || SBStrUtils.__Global.StringEquals(curve, "SECP256K1", true)) {
				result = 25;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25102), true) || SBStrUtils.__Global.StringEquals(curve, "SECP384R1", true)) {
				result = 10;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25103), true) || SBStrUtils.__Global.StringEquals(curve, "SECP521R1", true)) {
				result = 13;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25104), true) || SBStrUtils.__Global.StringEquals(curve, "SECT113R1", true)) {
				result = 26;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25105), true) || SBStrUtils.__Global.StringEquals(curve, "SECT113R2", true)) {
				result = 27;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25106), true) || SBStrUtils.__Global.StringEquals(curve, "SECT131R1", true)) {
				result = 28;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25107), true) || SBStrUtils.__Global.StringEquals(curve, "SECT131R2", true)) {
				result = 29;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25108), true) || SBStrUtils.__Global.StringEquals(curve, "SECT163K1", true)) {
				result = 2;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25109), true) || SBStrUtils.__Global.StringEquals(curve, "SECT163R1", true)) {
				result = 30;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25110), true) || SBStrUtils.__Global.StringEquals(curve, "SECT163R2", true)) {
				result = 3;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25111), true) || SBStrUtils.__Global.StringEquals(curve, "SECT193R1", true)) {
				result = 31;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25112), true) || SBStrUtils.__Global.StringEquals(curve, "SECT193R2", true)) {
				result = 32;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25113), true) || SBStrUtils.__Global.StringEquals(curve, "SECT233K1", true)) {
				result = 5;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25114), true) || SBStrUtils.__Global.StringEquals(curve, "SECT233R1", true)) {
				result = 6;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25115), true) || SBStrUtils.__Global.StringEquals(curve, "SECT239K1", true)) {
				result = 33;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25116), true) || SBStrUtils.__Global.StringEquals(curve, "SECT283K1", true)) {
				result = 8;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25117), true) || SBStrUtils.__Global.StringEquals(curve, "SECT283R1", true)) {
				result = 9;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25118), true) || SBStrUtils.__Global.StringEquals(curve, "SECT409K1", true)) {
				result = 11;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25119), true) || SBStrUtils.__Global.StringEquals(curve, "SECT409R1", true)) {
				result = 12;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25120), true) || SBStrUtils.__Global.StringEquals(curve, "SECT571K1", true)) {
				result = 14;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25121), true) || SBStrUtils.__Global.StringEquals(curve, "SECT571R1", true)) {
				result = 15;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25122), true) || SBStrUtils.__Global.StringEquals(curve, "PRIME192V2", true)) {
				result = 34;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25123), true) || SBStrUtils.__Global.StringEquals(curve, "PRIME192V3", true)) {
				result = 35;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25124), true) || SBStrUtils.__Global.StringEquals(curve, "PRIME239V1", true)) {
				result = 36;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25125), true) || SBStrUtils.__Global.StringEquals(curve, "PRIME239V2", true)) {
				result = 37;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25126), true) || SBStrUtils.__Global.StringEquals(curve, "PRIME239V3", true)) {
				result = 38;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25127), true) || SBStrUtils.__Global.StringEquals(curve, "C2PNB163V1", true)) {
				result = 39;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25128), true) || SBStrUtils.__Global.StringEquals(curve, "C2PNB163V2", true)) {
				result = 40;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25129), true) || SBStrUtils.__Global.StringEquals(curve, "C2PNB163V3", true)) {
				result = 41;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25130), true) || SBStrUtils.__Global.StringEquals(curve, "C2PNB176W1", true)) {
				result = 42;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25131), true) || SBStrUtils.__Global.StringEquals(curve, "C2TNB191V1", true)) {
				result = 43;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25132), true) || SBStrUtils.__Global.StringEquals(curve, "C2TNB191V2", true)) {
				result = 44;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25133), true) || SBStrUtils.__Global.StringEquals(curve, "C2TNB191V3", true)) {
				result = 45;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25136), true) || SBStrUtils.__Global.StringEquals(curve, "C2PNB208W1", true)) {
				result = 46;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25137), true) || SBStrUtils.__Global.StringEquals(curve, "C2TNB239V1", true)) {
				result = 47;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25138), true) || SBStrUtils.__Global.StringEquals(curve, "C2TNB239V2", true)) {
				result = 48;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25139), true) || SBStrUtils.__Global.StringEquals(curve, "C2TNB239V3", true)) {
				result = 49;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25142), true) || SBStrUtils.__Global.StringEquals(curve, "C2PNB272W1", true)) {
				result = 50;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25143), true) || SBStrUtils.__Global.StringEquals(curve, "C2PNB304W1", true)) {
				result = 51;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25144), true) || SBStrUtils.__Global.StringEquals(curve, "C2TNB359V1", true)) {
				result = 52;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25145), true) || SBStrUtils.__Global.StringEquals(curve, "C2PNB368W1", true)) {
				result = 53;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25146), true) || SBStrUtils.__Global.StringEquals(curve, "C2TNB431R1", true)) {
				result = 54;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25097), true) || SBStrUtils.__Global.StringEquals(curve, "NIST_P192", true)) {
				result = 1;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25099), true) || SBStrUtils.__Global.StringEquals(curve, "NIST_P224", true)) {
				result = 4;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25101), true) || SBStrUtils.__Global.StringEquals(curve, "NIST_P256", true)) {
				result = 7;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25102), true) || SBStrUtils.__Global.StringEquals(curve, "NIST_P384", true)) {
				result = 10;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25103), true) || SBStrUtils.__Global.StringEquals(curve, "NIST_P521", true)) {
				result = 13;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25110), true) || SBStrUtils.__Global.StringEquals(curve, "NIST_B163", true)) {
				result = 3;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25114), true) || SBStrUtils.__Global.StringEquals(curve, "NIST_B233", true)) {
				result = 6;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25117), true) || SBStrUtils.__Global.StringEquals(curve, "NIST_B283", true)) {
				result = 9;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25119), true) || SBStrUtils.__Global.StringEquals(curve, "NIST_B409", true)) {
				result = 12;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25121), true) || SBStrUtils.__Global.StringEquals(curve, "NIST_B571", true)) {
				result = 15;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25108), true) || SBStrUtils.__Global.StringEquals(curve, "NIST_K163", true)) {
				result = 2;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25113), true) || SBStrUtils.__Global.StringEquals(curve, "NIST_K233", true)) {
				result = 5;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25116), true) || SBStrUtils.__Global.StringEquals(curve, "NIST_K283", true)) {
				result = 8;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25118), true) || SBStrUtils.__Global.StringEquals(curve, "NIST_K409", true)) {
				result = 11;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25120), true) || SBStrUtils.__Global.StringEquals(curve, "NIST_K571", true)) {
				result = 14;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25153), true) || SBStrUtils.__Global.StringEquals(curve, "BRAINPOOLP160R1", true)) {
				result = 55;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25154), true) || SBStrUtils.__Global.StringEquals(curve, "BRAINPOOLP160T1", true)) {
				result = 56;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25155), true) || SBStrUtils.__Global.StringEquals(curve, "BRAINPOOLP192R1", true)) {
				result = 57;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25156), true) || SBStrUtils.__Global.StringEquals(curve, "BRAINPOOLP192T1", true)) {
				result = 58;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25157), true) || SBStrUtils.__Global.StringEquals(curve, "BRAINPOOLP224R1", true)) {
				result = 59;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25158), true) || SBStrUtils.__Global.StringEquals(curve, "BRAINPOOLP224T1", true)) {
				result = 60;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25159), true) || SBStrUtils.__Global.StringEquals(curve, "BRAINPOOLP256R1", true)) {
				result = 61;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25160), true) || SBStrUtils.__Global.StringEquals(curve, "BRAINPOOLP256T1", true)) {
				result = 62;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25161), true) || SBStrUtils.__Global.StringEquals(curve, "BRAINPOOLP320R1", true)) {
				result = 63;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25162), true) || SBStrUtils.__Global.StringEquals(curve, "BRAINPOOLP320T1", true)) {
				result = 64;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25163), true) || SBStrUtils.__Global.StringEquals(curve, "BRAINPOOLP384R1", true)) {
				result = 65;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25164), true) || SBStrUtils.__Global.StringEquals(curve, "BRAINPOOLP384T1", true)) {
				result = 66;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25165), true) || SBStrUtils.__Global.StringEquals(curve, "BRAINPOOLP512R1", true)) {
				result = 67;
			}
			 else if (SBStrUtils.__Global.StringEquals(curve, sbx200jo.a(25166), true) || SBStrUtils.__Global.StringEquals(curve, "BRAINPOOLP512T1", true)) {
				result = 68;
			}
		}
		return result;
	}

	/// <summary>
	/// Gives a readable label for operation numbers 1 to 41; any other value gives "Unknown" rather
	/// than throwing.
	/// </summary>
	public static string a(int operation)
	{
		string name;
		switch (operation) {
			case 1:
				name = "Create";
				break;
			case 2:
				name = "Create keypair";
				break;
			case 3:
				name = "Register";
				break;
			case 4:
				name = "Re-key";
				break;
			case 5:
				name = "Derive key";
				break;
			case 6:
				name = "Certify";
				break;
			case 7:
				name = "Re-certify";
				break;
			case 8:
				name = "Locate";
				break;
			case 9:
				name = "Check";
				break;
			case 10:
				name = "Get";
				break;
			case 11:
				name = "Get attributes";
				break;
			case 12:
				name = "Get attribute list";
				break;
			case 13:
				name = "Add attribute";
				break;
			case 14:
				name = "Modify attribute";
				break;
			case 15:
				name = "Delete attribute";
				break;
			case 16:
				name = "Obtain lease";
				break;
			case 17:
				name = "Get usage allocation";
				break;
			case 18:
				name = "Activate";
				break;
			case 19:
				name = "Revoke";
				break;
			case 20:
				name = "Destroy";
				break;
			case 21:
				name = "Archive";
				break;
			case 22:
				name = "Recover";
				break;
			case 23:
				name = "Validate";
				break;
			case 24:
				name = "Query";
				break;
			case 25:
				name = "Cancel";
				break;
			case 26:
				name = "Pool";
				break;
			case 27:
				name = "Notify";
				break;
			case 28:
				name = "Put";
				break;
			case 29:
				name = "Re-key keypair";
				break;
			case 30:
				name = "Discover versions";
				break;
			case 31:
				name = "Encrypt";
				break;
			case 32:
				name = "Decrypt";
				break;
			case 33:
				name = "Sign";
				break;
			case 34:
				name = "Signature verify";
				break;
			case 35:
				name = "Mac";
				break;
			case 36:
				name = "Mac verify";
				break;
			case 37:
				name = "RNG retrieve";
				break;
			case 38:
				name = "RNG seed";
				break;
			case 39:
				name = "Hash";
				break;
			case 40:
				name = "Create split key";
				break;
			case 41:
				name = "Join split key";
				break;
			default:
				name = "Unknown";
				break;
		}
		return name;
	}

	/// <summary>
	/// Applies a cipher-suite list to the server's per-suite flags. Entries are processed left to
	/// right, so later entries override earlier ones: "-all,+X" first turns every suite off, then
	/// turns X on. A leading - disables, while a leading + or no prefix enables, and the prefix is
	/// stripped before matching.
	/// </summary>
	public static void b(SBKMIPSimpleServer.TElKMIPSimpleServer server, string cipherSuites)
	{
		// priority starts at 10000 and drops by one for each suite enabled by name, so suites
		// named earlier get higher numbers: in "A,B", A gets 10000 and B gets 9999.
		int index; int priority = 10000; short suite; string[] items;
		// Commas become semicolons so that both separators split the list the same way.
		string item = SBStrUtils.__Global.StringReplace(cipherSuites, ",", ";");
		items = SBStrUtils.__Global.StringSplit(item, ';', true);
		if (items != null) {
			for (index = 0; index < items.Length; index++) {
				item = items[index];
				var enable = true;
				// The sign is read at the index sbx200jo.k() returns, but the character removed is
				// always the one at position 0.
				if (item[sbx200jo.k()] == '-') {
					enable = false;
				}
				if (item[sbx200jo.k()] == '-' || item[sbx200jo.k()] == '+') {
					item = SBStrUtils.__Global.StringRemove((item), 0, 1);
				}
				// The == comparison means "all" must be written exactly in lowercase. It sets
				// every suite index from 0 to 241 and does not touch priorities.
				if (item == "all") {
					short last = (short)241;
					suite = (short)0;
					// last is raised to 242 before the loop, so the do-while covers 0 to 241
					// inclusive, 242 indices in all.
					if (suite <= last) {
						last++;
						do {
							server[suite] = enable;
							suite++;
						}
						 while (suite != last);
					}
				}
				else {
					short last = (short)241;
					suite = (short)0;
					if (suite <= last) {
						last++;
						do {
							// The name is looked up in SSLCipherSuiteNames at the same index used
							// for the server flag. Only the first matching index is changed, and a
							// name found nowhere is ignored.
							if (SBStrUtils.__Global.StringEquals(item, SBSSLConstants.__Global.SSLCipherSuiteNames[(int)suite], true)) {
								server[suite] = enable;
								// Only enabled suites get a priority, so disabling a suite by name
								// leaves the counter unchanged.
								if (enable) {
									server.set_SSLCipherSuitePriorities(suite, priority);
									priority--;
								}
								break;
							}
							suite++;
						}
						 while (suite != last);
					}
				}
			}
		}
	}

	/// <summary>
	/// Uses the same parsing and left-to-right override as the cipher-suite list, applied to curve
	/// flags 1 to 30 through set_ECCurves. No priorities are set.
	/// </summary>
	public static void a(SBKMIPSimpleServer.TElKMIPSimpleServer server, string curves)
	{
		int index, curve; string[] items;
		string item = SBStrUtils.__Global.StringReplace(curves, ",", ";");
		items = SBStrUtils.__Global.StringSplit(item, ';', true);
		if (items != null) {
			for (index = 0; index < items.Length; index++) {
				item = items[index];
				var enable = true;
				if (item[sbx200jo.k()] == '-') {
					enable = false;
				}
				if (item[sbx200jo.k()] == '-' || item[sbx200jo.k()] == '+') {
					item = SBStrUtils.__Global.StringRemove((item), 0, 1);
				}
				// For "all", last becomes 31, so the loop sets curves 1 to 30 in one pass and
				// stops.
				if (item == "all") {
					int last = 30;
					curve = 1;
					if (curve <= last) {
						last++;
						do {
							server.set_ECCurves(curve, enable);
							curve++;
						}
						 while (curve != last);
					}
				}
				else {
					int last = 30;
					curve = 1;
					if (curve <= last) {
						last++;
						do {
							// Curve numbers start at 1 but SSLEllipticCurvesNames is read at curve
							// - 1, so curve 1 is matched against the first name.
							if (SBStrUtils.__Global.StringEquals(item, SBSSLConstants.__Global.SSLEllipticCurvesNames[curve - 1], true)) {
								server.set_ECCurves(curve, enable);
								break;
							}
							curve++;
						}
						 while (curve != last);
					}
				}
			}
		}
	}

	/// <summary>
	/// Copies the socket settings into the server, then the TLS settings. ConfigureTLS receives
	/// tlsSettings.v() before the cipher-suite and curve lists are applied. SSLVersions, SSLOptions
	/// and the renegotiation mode are set last, from w, x and y.
	/// </summary>
	public static void a(SBKMIPSimpleServer.TElKMIPSimpleServer server, sbx200af socketSettings, sbx200ag tlsSettings)
	{
		server.Timeout = socketSettings.Timeout;
		server.UseIPv6 = socketSettings.UseIPv6;
		server.IncomingSpeedLimit = socketSettings.IncomingSpeedLimit;
		server.OutgoingSpeedLimit = socketSettings.OutgoingSpeedLimit;
		server.ConfigureTLS(tlsSettings.v());
		// These lists use the text format parsed by b and a, and each entry toggles flags on the
		// server as it is read.
		b(server, tlsSettings.Ciphersuites);
		a(server, tlsSettings.ECCurves);
		server.SSLVersions = tlsSettings.w();
		server.SSLOptions = tlsSettings.x();
		server.RenegotiationAttackPreventionMode = tlsSettings.y();
	}
}
