/*
 * Holds the shared constants and small helpers for SAML protocol bindings: enum aliases, the SAML
 * 2.0 and 1.1 binding URIs, error texts, an auto-posting HTML form template with the byte and
 * string markers for finding a SAML form field, and GZIP header flag bits. The helpers split a
 * query string into its "&"-separated pieces, Base64-encode a whole stream chunk by chunk, decode
 * a parameter value either as URL or as XML-entity text, and find the next zero byte in a buffer.
 * Helpers share no state between calls.
 */
using System;
namespace SBXMLSAMLBind
{
	public class __Global
	{
		public const TSBSAMLDataType sdtNone = TSBSAMLDataType.sdtNone;
		public const TSBSAMLDataType sdtRequest = TSBSAMLDataType.sdtRequest;
		public const TSBSAMLDataType sdtResponse = TSBSAMLDataType.sdtResponse;
		public const TSBSAMLDataType sdtArtifact = TSBSAMLDataType.sdtArtifact;
		
		public const TSAMLGZHeaderSkipped gzNone = TSAMLGZHeaderSkipped.gzNone;
		public const TSAMLGZHeaderSkipped gzMagic = TSAMLGZHeaderSkipped.gzMagic;
		public const TSAMLGZHeaderSkipped gzMethod = TSAMLGZHeaderSkipped.gzMethod;
		public const TSAMLGZHeaderSkipped gzFlags = TSAMLGZHeaderSkipped.gzFlags;
		public const TSAMLGZHeaderSkipped gzTimeXFlagsOSCode = TSAMLGZHeaderSkipped.gzTimeXFlagsOSCode;
		public const TSAMLGZHeaderSkipped gzExtra = TSAMLGZHeaderSkipped.gzExtra;
		public const TSAMLGZHeaderSkipped gzFileName = TSAMLGZHeaderSkipped.gzFileName;
		public const TSAMLGZHeaderSkipped gzFileComment = TSAMLGZHeaderSkipped.gzFileComment;
		public const TSAMLGZHeaderSkipped gzCRC = TSAMLGZHeaderSkipped.gzCRC;
		public const TSAMLGZHeaderSkipped gzAll = TSAMLGZHeaderSkipped.gzAll;
		
		public const TSBSAMLPOSTBindingMode spmClient = TSBSAMLPOSTBindingMode.spmClient;
		public const TSBSAMLPOSTBindingMode spmServer = TSBSAMLPOSTBindingMode.spmServer;
		public const string samlBindingSOAP = "urn:oasis:names:tc:SAML:2.0:bindings:SOAP";
		public const string samlBindingPAOS = "urn:oasis:names:tc:SAML:2.0:bindings:PAOS";
		public const string samlBindingRedirect = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect";
		public const string samlBindingPOST = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST";
		public const string samlBindingHTTPArtifact = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Artifact";
		public const string samlRedirectBindingEncodingDeflate = "urn:oasis:names:tc:SAML:2.0:bindings:URL-Encoding:DEFLATE";
		
		public const string samlBindingSOAP11 = "urn:oasis:names:tc:SAML:1.1:bindings:SOAP";
		public const string samlBindingPAOS11 = "urn:oasis:names:tc:SAML:1.1:bindings:PAOS";
		public const string samlBindingRedirect11 = "urn:oasis:names:tc:SAML:1.1:bindings:HTTP-Redirect";
		public const string samlBindingPOST11 = "urn:oasis:names:tc:SAML:1.1:bindings:HTTP-POST";
		
		public const string SCannotParseGZHeader = "Invalid GZIP header.";
		public const string SCannotInflateCompressedData = "Cannot inflate compressed data.";
		
		/// <summary>
		/// Each binding value is a distinct power of two, so several bindings can be combined into
		/// one bit set with OR and tested with AND.
		/// </summary>
		public const short sbtNone = 1;
		public const short sbtSOAP = 2;
		public const short sbtPAOS = 4;
		public const short sbtRedirect = 8;
		public const short sbtPOST = 16;
		public const short sbtArtifact = 32;
		
		internal const string SAssignSignerHandler = "You should assign OnRedirectBinderSign event handler";
		internal const string SRelayStateLenExceeded = "Relay state must not exceed 80 bytes";
		internal const string SArtifactPartLenExceeded = "Artifact part must be 20 bytes long";
		internal const string SWrongArtifactFormat = "Wrong artifact format";
		internal const string SNotImplemented = "Not implemented";
		internal const string SWrongRedirectFormat = "Wrong redirect data format";
		internal const string SWrongRedirectSignature = "Wrong redirect signature";
		internal const string SOnParseFormHandlerMissing = "OnParseForm event handler missing";
		internal const string SWrongForm = "Wrong HTML form format";
		internal const string SUnknownSignAlg = "Unknown signing algorithm";
		internal const string SNoKeyMaterial = "No key material set for signing procedure";
		/// <summary>
		/// On load, the page submits the form with id "sbb" by applying the submit method of a
		/// newly created form element to it. The page sends a hidden RelayState field and a hidden
		/// field whose name and value are the %SAMLType% and %SAML% tokens.
		/// </summary>
		internal const string SFormTemplate = "<html><head></head><body onload=\"document.createElement('form').submit.call(document.getElementById('sbb'))\"><form id=\"sbb\" name=\"sbb\" action=\"%URL%\" method=\"post\"><input type=\"hidden\" name=\"RelayState\" value=\"%RelayState%\"/><input type=\"hidden\" name=\"%SAMLType%\" value=\"%SAML%\"/><input type=\"submit\" value=\"Continue\"/></form></body></html>";
		
		/// <summary>
		/// Each marker comes in an all-lowercase and an all-uppercase spelling only, as bytes here
		/// and as strings below.
		/// </summary>
		internal static SBConstants.TByteArrayConst SB_FORM_START_L = (SBConstants.TByteArrayConst) "<form ";
		internal static SBConstants.TByteArrayConst SB_FORM_START_H = (SBConstants.TByteArrayConst) "<FORM ";
		internal static SBConstants.TByteArrayConst SB_FORM_END_L = (SBConstants.TByteArrayConst) "</form>";
		internal static SBConstants.TByteArrayConst SB_FORM_END_H = (SBConstants.TByteArrayConst) "</FORM>";
		internal static SBConstants.TByteArrayConst SB_SAML_RESP = (SBConstants.TByteArrayConst) "=\"SAMLResponse\"";
		internal static SBConstants.TByteArrayConst SB_SAML_REQ = (SBConstants.TByteArrayConst) "=\"SAMLRequest\"";
		internal static SBConstants.TByteArrayConst SB_SAML_RESP_P = (SBConstants.TByteArrayConst) "SAMLResponse=";
		internal static SBConstants.TByteArrayConst SB_SAML_REQ_P = (SBConstants.TByteArrayConst) "SAMLRequest=";
		
		internal const string SB_FORM_START_L_STR = "<form ";
		internal const string SB_FORM_START_H_STR = "<FORM ";
		internal const string SB_FORM_END_L_STR = "</form>";
		internal const string SB_FORM_END_H_STR = "</FORM>";
		internal const string SB_SAML_RESP_STR = "=\"SAMLResponse\"";
		internal const string SB_SAML_REQ_STR = "=\"SAMLRequest\"";
		internal const string SB_SAML_RESP_P_STR = "SAMLResponse=";
		internal const string SB_SAML_REQ_P_STR = "SAMLRequest=";
		
		/// <summary>
		/// These are the GZIP header FLG bits: FHCRC, FEXTRA, FNAME and FCOMMENT, with 224 masking
		/// the three reserved high bits (5 to 7).
		/// </summary>
		internal const int HEAD_CRC = 2;
		internal const int EXTRA_FIELD = 4;
		internal const int ORIG_NAME = 8;
		internal const int COMMENT = 16;
		internal const int RESERVED = 224;
		
		/// <summary>
		/// Output must not be null. Pieces are added exactly as they appear between delimiters,
		/// with no URL decoding, so "?a=1&amp;b=2" adds "a=1" and "b=2".
		/// </summary>
		public static void  ParseHTTPParameters(string S, SBStringList.TElStringList Output)
		{
			SBStringList.TElStringTokenizer T;
			string V = null;
			// Logging happens only when a dumper exists and its level is nonzero.
			if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "SAMLCommon", "SBXMLSAMLBind", "", "ParseHTTPParameters", "S: " + S);
			}
			// Only a single leading "?" is stripped; the checks keep a null or empty string from
			// being indexed.
			if (S != null && S.Length > 0 && S[0] == '?')
			{
				S = SBStrUtils.__Global.StringSubstring(S, 1);
			}
			T = new SBStringList.TElStringTokenizer();
			try
			{
				T.Delimiters = "&";
				T.SourceString = S;
				while (T.GetNext(ref V))
				{
					Output.Add(V);
				}
			}
			finally
			{
				// The tokenizer is freed in the finally block, so it is released even when adding
				// to Output throws.
				object tempRefException = T;
				SBUtils.__Global.FreeAndNil(ref tempRefException);
				T = (SBStringList.TElStringTokenizer) tempRefException;
			}
		}
		
		/// <summary>
		/// One Base64 context is kept across every chunk, and only the final step emits the
		/// trailing output, so the result is one continuous encoding of the whole stream.
		/// </summary>
		internal static void  Base64EncodeStream(System.IO.Stream Input, System.IO.Stream Output)
		{
			SBEncoding.TSBBase64Context B64;
			byte[] InBuf = null;
			byte[] OutBuf = null;
			int BSize;
			int L;
			B64 = new SBEncoding.TSBBase64Context();
			B64.Initialize();
			// The emNone marker means no line breaks are inserted into the encoded text.
			SBEncoding.__Global.B64InitializeEncoding(ref B64, 0, SBTypes.TSBEOLMarker.emNone, false);
			SBUtils.__Global.SetLength(ref InBuf, 1024 * 100);
			do 
			{
				// Input is read in chunks of up to 100 KB. The loop ends only when Read returns 0,
				// the end of the stream.
				BSize = Input.Read(InBuf, 0, InBuf != null?((System.Array) InBuf).Length:0);
				if (BSize > 0)
				{
					// The output buffer is sized from the estimate for this chunk, and L comes
					// back as the number of bytes actually written.
					L = SBEncoding.__Global.B64EstimateEncodedSize(B64, BSize);
					SBUtils.__Global.SetLength(ref OutBuf, L);
					SBEncoding.__Global.B64Encode(ref B64, InBuf, 0, BSize, ref OutBuf, 0, ref L);
					Output.Write(OutBuf, 0, L);
					SBUtils.__Global.ReleaseArray(ref OutBuf);
				}
			}
			while (BSize != 0);
			L = 0;
			SBUtils.__Global.SetLength(ref OutBuf, 0);
			// The first finalize call is made with an empty buffer and L of 0, and the L it leaves
			// sizes the buffer for the second call, which writes the tail.
			SBEncoding.__Global.B64FinalizeEncoding(ref B64, ref OutBuf, 0, ref L);
			SBUtils.__Global.SetLength(ref OutBuf, L);
			SBEncoding.__Global.B64FinalizeEncoding(ref B64, ref OutBuf, 0, ref L);
			// Output gets the tail only when the finalize step produced bytes.
			if (L > 0)
			{
				Output.Write(OutBuf, 0, L);
			}
			SBUtils.__Global.ReleaseArray(ref OutBuf);
		}
		
		internal static string DecodeParam(string S)
		{
			string Result;
			Result = SBEncoding.__Global.URLDecode(S, false);
			// URL decoding is tried first. Only when it changes nothing is the value treated as
			// XML-entity encoded, so each value is decoded one way, never both. For example,
			// "a%20b" becomes "a b", while "a&amp;b" passes through URL decoding unchanged and
			// becomes "a&b".
			if (SBStrUtils.__Global.StringEquals(S, Result))
			{
				Result = SBXMLUtils.__Global.DecodeXMLEntities(S);
			}
			return Result;
		}
		
		/// <summary>
		/// Returns the index of the first zero byte at or after StartOffset, or the buffer length
		/// if there is none. For {65, 66, 0, 67} from 0 the result is 2; for {65, 66} it is 2. A
		/// null buffer returns StartOffset unchanged when it is not negative.
		/// </summary>
		internal static int FindZero(byte[] Buf, int StartOffset)
		{
			int Result;
			int I;
			I = StartOffset;
			while (I < (Buf != null?((System.Array) Buf).Length:0) && Buf[I] != 0)
			{
				I++;
			}
			Result = I;
			return Result;
		}
	}
	
	/// <summary>
	/// Inherits every constant and helper of __Global, so they can also be reached through Unit.
	/// </summary>
	public class Unit:__Global
	{
	}
}
