/*
 * Holds the MIME package's public constants and helpers that work on header fields. The constants
 * alias enum members, define result codes, option bits and error numbers, and name the header
 * fields and parameters used when parsing and assembling. GetHeaderFromStream reads raw bytes up
 * to the blank line and normalises bare LF endings. DeleteQuotationMarks and SetInQuotationMarks
 * strip or add double quotes with backslash escapes, using IsInQuotationMarks to decide. The
 * classifiers report whether a field name is an address-list, message-scope or unstructured field,
 * and the last of these uses the lazily created UnstructuredFields list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SBUtils;
using SBConstants;
using SBBaseClasses;
using SBStringList;
using SBStrUtils;
using SBMIMEEnc;
using SBMIMEStream;

namespace SBMIME
{
	public partial class __Global
	{
		/// <summary>
		/// Aliases of enum members, so callers can write mpHigh instead of
		/// TElMIMEMessagePriority.mpHigh.
		/// </summary>
		public const TElMIMEMessagePriority mpLowest = TElMIMEMessagePriority.mpLowest;
		public const TElMIMEMessagePriority mpLow = TElMIMEMessagePriority.mpLow;
		public const TElMIMEMessagePriority mpNormal = TElMIMEMessagePriority.mpNormal;
		public const TElMIMEMessagePriority mpHigh = TElMIMEMessagePriority.mpHigh;
		public const TElMIMEMessagePriority mpHighest = TElMIMEMessagePriority.mpHighest;
		public const TElHeaderEncoding heAutoDetect = TElHeaderEncoding.heAutoDetect;
		public const TElHeaderEncoding he8bit = TElHeaderEncoding.he8bit;
		public const TElHeaderEncoding heBase64 = TElHeaderEncoding.heBase64;
		public const TElHeaderEncoding heQuotedPrintable = TElHeaderEncoding.heQuotedPrintable;
		public const TElBodyPos bpBegin = TElBodyPos.bpBegin;
		public const TElBodyPos bpEnd = TElBodyPos.bpEnd;
		public const TElLexToken ltChar = TElLexToken.ltChar;
		public const TElLexToken ltCRLF = TElLexToken.ltCRLF;
		public const TElLexToken ltTabOrSpace = TElLexToken.ltTabOrSpace;
		public const TElLexToken ltSpecials = TElLexToken.ltSpecials;
		public const TElLexToken ltEos = TElLexToken.ltEos;
		public const TElParseState psMain = TElParseState.psMain;
		public const TElParseState psFieldValue = TElParseState.psFieldValue;
		public const TElParseState psComment = TElParseState.psComment;
		public const TElParseState psQuotedString = TElParseState.psQuotedString;
		public const TElParseState psParamName = TElParseState.psParamName;
		public const TElParseState psParamValue = TElParseState.psParamValue;
		public const TElParseState psGroup = TElParseState.psGroup;
		public const TElParseState psNameAddr = TElParseState.psNameAddr;
		public const TElParseState psEncodedWord = TElParseState.psEncodedWord;
		public const TElParseState psEnd = TElParseState.psEnd;
		public const TElOnAssembleState astBefore = TElOnAssembleState.astBefore;
		public const TElOnAssembleState astAfter = TElOnAssembleState.astAfter;
		public const TElOnAssembleState astHeaderBefore = TElOnAssembleState.astHeaderBefore;
		public const TElOnAssembleState astHeaderAfter = TElOnAssembleState.astHeaderAfter;
		public const TElOnAssembleState astAddressFieldBefore = TElOnAssembleState.astAddressFieldBefore;
		public const TElOnAssembleState astAddressFieldItem = TElOnAssembleState.astAddressFieldItem;
		public const TElOnAssembleState astAddressFieldAfter = TElOnAssembleState.astAddressFieldAfter;
		public const TElOnAssembleState astHeaderFieldsBefore = TElOnAssembleState.astHeaderFieldsBefore;
		public const TElOnAssembleState astHeaderFieldItem = TElOnAssembleState.astHeaderFieldItem;
		public const TElOnAssembleState astHeaderFieldsAfter = TElOnAssembleState.astHeaderFieldsAfter;
		public const TElOnAssembleState astBodyBefore = TElOnAssembleState.astBodyBefore;
		public const TElOnAssembleState astBodyAfter = TElOnAssembleState.astBodyAfter;
		public const TElOnAssembleState astBodyAfterFirstBoundary = TElOnAssembleState.astBodyAfterFirstBoundary;
		public const TElOnAssembleState astBodyPartBefore = TElOnAssembleState.astBodyPartBefore;
		public const TElOnAssembleState astBodyPartAfter = TElOnAssembleState.astBodyPartAfter;
		public const TElOnParseState pstBefore = TElOnParseState.pstBefore;
		public const TElOnParseState pstAfter = TElOnParseState.pstAfter;
		public const TElOnParseState pstHeaderBefore = TElOnParseState.pstHeaderBefore;
		public const TElOnParseState pstHeaderAfter = TElOnParseState.pstHeaderAfter;
		public const TElOnParseState pstAddressFieldBefore = TElOnParseState.pstAddressFieldBefore;
		public const TElOnParseState pstAddressFieldItem = TElOnParseState.pstAddressFieldItem;
		public const TElOnParseState pstAddressFieldAfter = TElOnParseState.pstAddressFieldAfter;
		public const TElOnParseState pstHeaderFieldsBefore = TElOnParseState.pstHeaderFieldsBefore;
		public const TElOnParseState pstHeaderFieldItem = TElOnParseState.pstHeaderFieldItem;
		public const TElOnParseState pstHeaderFieldsAfter = TElOnParseState.pstHeaderFieldsAfter;
		public const TElOnParseState pstBodyBefore = TElOnParseState.pstBodyBefore;
		public const TElOnParseState pstBodyAfter = TElOnParseState.pstBodyAfter;
		public const TElOnParseState pstBodyAfterFirstBoundary = TElOnParseState.pstBodyAfterFirstBoundary;
		public const TElOnParseState pstBodyPartBefore = TElOnParseState.pstBodyPartBefore;
		public const TElOnParseState pstBodyPartAfter = TElOnParseState.pstBodyPartAfter;
		public const TElOnParseState pstDecode = TElOnParseState.pstDecode;
		public const TElDataEnc de7Bit = TElDataEnc.de7Bit;
		public const TElDataEnc de8Bit = TElDataEnc.de8Bit;
		public const TElDataEnc deBase64 = TElDataEnc.deBase64;
		public const TElDataEnc deQuotedPrintable = TElDataEnc.deQuotedPrintable;
		public const string cXMailerPrefix = "SecureBlackbox";
		public const string cXMailerDefaultFieldValue = "SecureBlackbox, version: 20.0.8260.0";
		/// <summary>
		/// Result codes. EL_OK and EL_WARNING are the 0 and 1 returned by the conversion and
		/// encoding helpers.
		/// </summary>
		public const int EL_OK = 0;
		public const int EL_WARNING = 1;
		public const int EL_BUFFER_TOO_SMALL = 2;
		public const int EL_NULL_POINTER_ERROR = 3;
		public const int EL_FILE_ERROR = 4;
		public const int EL_ALLOC_MEM_ERROR = 5;
		public const int EL_NEXT = 5;
		public const int EL_END = 6;
		public const int EL_BREAK = 7;
		public const int EL_ERROR = 8;
		public const int EL_HANDLERR_ERROR = 9;
		/// <summary>
		/// Option bits, each a distinct power of two, so they can be combined with bitwise OR and
		/// tested with AND. The mpo values and the meo values form separate sets.
		/// </summary>
		public const short mpoStoreStream = 1;
		public const short mpoLoadData = 2;
		public const short mpoCalcDataSize = 4;
		public const short mpoRaiseError = 8;
		public const short mpoDelayDataDecode = 16;
		public const short meoIgnore7bit = 1;
		public const short meoAllowLongHeaderLines = 2;
		public const short meoCombineHeaderParameters = 4;
		public const short meoCaseInsensitiveBoundaries = 8;
		public const short meoAllowMultipartCharsetParam = 16;
		/// <summary>
		/// Each error number adds the facility base, the error flag and a small index. Example:
		/// SB_MIME_ERROR_FIELD_NOT_SET is 0x27000 + 0x800 + 1 = 0x27801.
		/// </summary>
		public const int ERROR_FACILITY_MIME = 0x27000;
		public const int ERROR_MIME_ERROR_FLAG = 0x800;
		public const int SB_MIME_ERROR_FIELD_NOT_SET = (ERROR_FACILITY_MIME + ERROR_MIME_ERROR_FLAG + 1);
		public const int SB_MIME_ERROR_ASSEMBLY_FAILED = (ERROR_FACILITY_MIME + ERROR_MIME_ERROR_FLAG + 2);
		public const int SB_MIME_ERROR_INVALID_MIME_HEADER = (ERROR_FACILITY_MIME + ERROR_MIME_ERROR_FLAG + 3);
		public const int SB_MIME_ERROR_HEADER_PARSING_FAILED = (ERROR_FACILITY_MIME + ERROR_MIME_ERROR_FLAG + 4);
		public const int SB_MIME_ERROR_WRONG_PARAMETERS = (ERROR_FACILITY_MIME + ERROR_MIME_ERROR_FLAG + 5);
		/// <summary>
		/// Line-length limit checked by Encode8bit when it decides whether a pending line must be
		/// folded.
		/// </summary>
		internal const int cMaxCountAssembleLineSymbol = 78;
		/// <summary>
		/// Byte limit of 16384 used by the one-argument GetHeaderFromStream.
		/// </summary>
		internal const int cDefaultMaxHeaderSize = 16 * 1024;
		internal const string cws7Bit = "7bit";
		internal const string cws8Bit = "8bit";
		internal const string cwsApplication = "application";
		internal const string cwsAttachment = "attachment";
		internal const string cwsAudio = "audio";
		internal const string cwsbase64 = "base64";
		internal const string cwsBinary = "binary";
		internal const string cwsBCC = "BCC";
		internal const string cwsBoundary = "boundary";
		internal const string cwsCharset = "charset";
		internal const string cwsContentDescription = "Content-Description";
		internal const string cwsContentID = "Content-ID";
		internal const string cwsContentLocation = "Content-Location";
		internal const string cwsContentSubtypePlain = "plain";
		internal const string cwsContentSubtypeHtml = "html";
		internal const string cwsContentTransferEncoding = "Content-Transfer-Encoding";
		internal const string cwsContentTransferEnc = "Content-Transfer-Encoding";
		internal const string cwsContentType = "Content-Type";
		internal const string cwsDispositionNotificationTo = "Disposition-Notification-To";
		internal const string cwsFileName = "filename";
		internal const string cwsCC = "CC";
		internal const string cwsComments = "Comments";
		internal const string cwsContentDisposition = "Content-Disposition";
		internal const string cwsDate = "Date";
		internal const string cwsFrom = "From";
		internal const string cwsHtml = "html";
		internal const string cwsImage = "image";
		internal const string cwsInReplyTo = "In-Reply-To";
		internal const string cwsKeywords = "Keywords";
		internal const string cwsMessage = "message";
		internal const string cwsMessageID = "Message-ID";
		internal const string cwsMimeVersion = "MIME-Version";
		internal const string cwsMimeVersionValue10 = "1.0";
		internal const string cwsMixed = "mixed";
		internal const string cwsMultipart = "multipart";
		internal const string cwsMultipartRelated = "multipart/related";
		internal const string cwsName = "name";
		internal const string cwsOctetStream = "octet-stream";
		internal const string cwsPlain = "plain";
		internal const string cwsPriorityHighest = "1 (Highest)";
		internal const string cwsPriorityHigh = "2 (High)";
		internal const string cwsPriorityNormal = "3 (Normal)";
		internal const string cwsPriorityLow = "4 (Low)";
		internal const string cwsPriorityLowest = "5 (Lowest)";
		internal const string cwsQuotedPrintable = "quoted-printable";
		internal const string cwsReceived = "Received";
		internal const string cwsReferences = "References";
		internal const string cwsReplyTo = "Reply-To";
		internal const string cwsResentBCC = "Resent-BCC";
		internal const string cwsResentCC = "Resent-CC";
		internal const string cwsResentDate = "Resent-Date";
		internal const string cwsResentFrom = "Resent-From";
		internal const string cwsResentMessageID = "Resent-Message-ID";
		internal const string cwsResentReplyTo = "Resent-Reply-To";
		internal const string cwsResentSender = "Resent-Sender";
		internal const string cwsResentTo = "Resent-To";
		internal const string cwsReturnPath = "Return-path";
		internal const string cwsReturnReceiptTo = "Return-Receipt-To";
		internal const string cwsSender = "Sender";
		internal const string cwsSubject = "Subject";
		internal const string cwsText = "text";
		internal const string cwsTextPlain = "text/plain";
		internal const string cwsTo = "To";
		internal const string cwsVideo = "video";
		internal const string cwsXMailer = "X-Mailer";
		internal const string cwsXMSMailPriority = "X-MSMail-Priority";
		internal const string cwsXPriority = "X-Priority";
		internal const string cwsXml = "xml";
		internal const string cwsTextXml = "text/xml";
		internal const string cwsApplicationXml = "application/xml";
		internal const string cwsTextExternalXml = "text/xml-external-parsed-entity";
		internal const string cwsApplicationExternalXml = "application/xml-external-parsed-entity";
		internal const string cwsDefaultContentType = "text/plain";
		internal const char chQuote = '\x0022';
		internal const char chBack = '\x005C';
		internal const char chLess = '<';
		internal const char chMore = '>';
		internal const int cLineLimitCount = 78;
		public static TElRegisteredMessagePartHandlers RegisteredMessagePartHandlers = new TElRegisteredMessagePartHandlers();

		/// <summary>
		/// Null arguments go to string.Compare, which orders null before any string and treats two
		/// nulls as equal.
		/// </summary>
		public static bool WideSameText(string S1, string S2)
		{
			bool result = (string.Compare(S1, S2, SBConstants.__Global.BoolStringCompareOption[1]) == 0);
			return result;
		}

		/// <summary>
		/// <para>Returns header from Source stream.</para>
		/// </summary>
		/// <param name="Source">Source stream.</param>
		public static byte[] GetHeaderFromStream(System.IO.Stream Source)
		{
			byte[] result = GetHeaderFromStream(Source, cDefaultMaxHeaderSize);
			return result;
		}

		public static byte[] GetHeaderFromStream(System.IO.Stream Source, int MaxHeaderSize)
		{
			// Reads one byte at a time, so the stream is left just after the blank line and no
			// body byte is consumed. Bytes inserted for line endings count toward MaxHeaderSize.
			// Example: A: b, LF, LF, body yields A: b CR LF CR LF, with the stream left at the
			// body.
			byte[] Buffer = new byte[1];
			int BytesRead;
			long OldPos;
			byte[] TmpStr;
			byte[] result = SBUtils.__Global.EmptyAnsiString();
			BytesRead = 0;
			// Kept so a header without a closing blank line can be rolled back.
			OldPos = Source.Position;
			while ((BytesRead < MaxHeaderSize) && (Source.Read(Buffer, 0, 1) == 1))
			{
				TmpStr = result;
				result = SBStrUtils.__Global.SBConcatAnsiStrings(TmpStr, Buffer[0]);
				SBUtils.__Global.ReleaseString(ref TmpStr);
				BytesRead++;
				//  Catch first \n case.
				if ((BytesRead == 1) && (result[0] == '\x000A'))
				{
					SBUtils.__Global.ReleaseString(ref result);
					// A leading bare LF means an empty header, which is reported as a single CR
					// LF.
					result = (byte[])(SBConstants.__Global.CRLFByteArray);
					return result;
				}

				//  Catch first \r\n case.
				if ((BytesRead == 2) && (result[0] == '\x000D') && (result[1] == '\x000A'))
				{
					return result;
				}
				if ((BytesRead >= 2) && (result[BytesRead - 1] == '\x000A') && !(result[BytesRead - 1 - 1] == '\x000D'))
				{
					// An LF that does not follow a CR is overwritten with CR, and an LF is
					// appended after it.
					result[BytesRead - 1] = (byte)'\x000D';
					TmpStr = result;
					result = SBStrUtils.__Global.SBConcatAnsiStrings(TmpStr, (byte)'\x000A');
					SBUtils.__Global.ReleaseString(ref TmpStr);
					BytesRead++;
				}
				if ((BytesRead >= 4) && result[BytesRead - 1] == '\x000A' && result[BytesRead - 1 - 1] == '\x000D' &&
					result[BytesRead - 1 - 2] == '\x000A' && result[BytesRead - 1 - 3] == '\x000D')
				{
					// The last four bytes CR LF CR LF mark the blank line, and the header is
					// returned including it.
					return result;
				}
			}
			try
			{
				// The limit was reached or the stream ended without a blank line, so the stream is
				// rewound and the result is empty. A failed seek is rethrown when
				// DefaultExceptionHandler returns true, and wrapped in EElMIMEError otherwise.
				Source.Position = OldPos;
				result = SBUtils.__Global.EmptyAnsiString();
			}
			catch (System.Exception Ex)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(Ex, ""))
				{
					throw;
				}
				throw new EElMIMEError("Invalid MIME header");
			}
			return result;
		}

		/// <summary>
		/// <para>Removes the double quotation marks from string.</para>
		/// </summary>
		/// <param name="Str">String whose quotation marks are removed.</param>

		public static void DeleteQuotationMarks(ref string Str)
		{
			//  deletes double quotes '"'
			if (SBStrUtils.__Global.StringIsEmpty(Str) || !IsInQuotationMarks(Str))
			{
				// A string that is not quoted is left exactly as it is, backslashes included.
				return;
			}

			//  Delete first and last symbols. 
			DeleteFirstLastSymbols(ref Str);

			//  Delete '\' 
			if (SBStrUtils.__Global.StringIndexOfU(Str, '\x005C') < 0)
			{
				// When no backslash remains after stripping, the string builder is not needed.
				return;
			}
			int I = 0;
			int Count = ((Str == null) ? 0 : Str.Length) - 1;
			char ch;
			System.Text.StringBuilder sb = new System.Text.StringBuilder(Str);
			SBUtils.__Global.ReleaseString(ref Str);
			for (; I < Count; I++)
			{
				ch = sb[I];
				if (ch == chBack)
				{
					sb.Remove(I, 1);
					Count--;
				}
			}
			Str = sb.ToString();
			object ObjToFree = sb;
			SBUtils.__Global.FreeAndNil(ref ObjToFree);
			sb = (System.Text.StringBuilder)ObjToFree;
		}


		/// <summary>
		/// <para>Brackets string into the double quotation marks.</para>
		/// </summary>
		/// <param name="Str">Bracketed string.</param>

		public static void SetInQuotationMarks(ref string Str)
		{
			//  returns the input string in a double quotes '"'
			if (SBStrUtils.__Global.StringIsEmpty(Str) || IsInQuotationMarks(Str))
			{
				// An empty or already quoted string is left unchanged, so a second call does not
				// quote it twice.
				return;
			}
			bool NeedToQuote = false;
			int i;
			{
				int StopIdx = ((Str == null) ? 0 : Str.Length) - 1;
				i = 0;
				if (i <= StopIdx)
				{
					StopIdx++;
					do
					{
						char ch = Str[i];
						// Quoting is needed when any character is a control character or space,
						// lies outside printable ASCII, or is one of the listed specials.
						if ((ch <= '\x0020') || (ch > '\x007E') || SBStrUtils.__Global.StringIndexOfU("()<>[]:;@\\,.\"=?/", ch) >= 0)
						{
							NeedToQuote = true;
							break;
						}
						i++;
					}
					while (i != StopIdx);
				}
			}
			if (!NeedToQuote)
			{
				return;
			}
			int EndIdx;
			i = 0;
			EndIdx = ((Str == null) ? 0 : Str.Length) - 1;
			System.Text.StringBuilder sb = new System.Text.StringBuilder(Str);
			SBUtils.__Global.ReleaseString(ref Str);
			// Each quote and backslash gets a backslash before it. i skips the inserted pair, and
			// EndIdx grows by one to follow the longer text. Example: Doe, "J" becomes "Doe,
			// \"J\"".
			while (i <= EndIdx)
			{
				char ch = sb[i];
				if (ch == '\x0022' || ch == chBack)
				{
					sb.Insert(i, chBack);
					i = i + 2;
					EndIdx++;
				}
				else
				{
					i++;
				}
			}
			sb.Insert(0, '\x0022');
			sb.Append('\x0022');
			Str = sb.ToString();
			object ObjToFree = sb;
			SBUtils.__Global.FreeAndNil(ref ObjToFree);
			sb = (System.Text.StringBuilder)ObjToFree;
		}

		/// <summary>
		/// <para>Checks whether the header field is an address-list field or not.</para>
		/// </summary>
		/// <param name="FieldName">The name of checked header field.</param>
		/// <param name="CheckPartial">boolean variable that specifies whether the field name is checked entirely or only the begin.</param>
		/// <returns>True if header field is an address-list field; otherwise False.</returns>

		public static bool IsAddressListField(string FieldName, bool CheckPartial = false)
		{
			bool result = false;
			string[] ListedFields = new string[]{
			cwsFrom,
			cwsSender,
			cwsTo,
			cwsCC,
			cwsBCC,
			cwsReplyTo,
			cwsDispositionNotificationTo,
			cwsResentBCC,
			cwsResentCC,
			cwsResentFrom,
			cwsResentReplyTo,
			cwsResentSender,
			cwsResentTo,
			"Return-Path",
			cwsReturnReceiptTo,
			"Envelope-To"
		};
			int I;
			string S;
			// Without CheckPartial, the whole name must match an entry under WideSameText. With
			// it, FieldName must start with an entry followed by a colon, which suits a full
			// header line such as To: x.
			result = true;
			{
				// 15 is the last index of the sixteen names in ListedFields, so adding a name
				// means raising this bound too.
				int StopIdx = 15;
				I = 0;
				if (I <= StopIdx)
				{
					StopIdx++;
					do
					{
						if (!CheckPartial)
						{
							if (WideSameText(FieldName, ListedFields[I]))
							{
								return result;
							}
						}
						else
						{
							S = ListedFields[I] + ":";
							try
							{
								if (SBStrUtils.__Global.StringStartsWith(FieldName, S, true))
								{
									return result;
								}
							}
							finally
							{
								SBUtils.__Global.ReleaseString(ref S);
							}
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
		/// <para>Checks whether the header field is a MIME Message Scope Header Field or not.</para>
		/// </summary>
		/// <param name="FieldName">The name of checked header field.</param>
		/// <returns>True if header field is a MIME Message Scope Header Field; otherwise False.</returns>
		public static bool IsMessageScopeField(string FieldName)
		{
			bool result = false;
			string[] ListedFields = new string[]{
			cwsDate,
			cwsFrom,
			cwsSender,
			cwsReplyTo,
			cwsTo,
			"Cc",
			"Bcc",
			cwsMessageID,
			cwsInReplyTo,
			cwsReferences,
			cwsSubject,
			cwsResentDate,
			cwsResentFrom,
			cwsResentSender,
			cwsResentTo,
			"Resent-Cc",
			"Resent-Bcc",
			cwsResentMessageID,
			"Return-Path",
			cwsReceived,
			cwsMimeVersion,
			cwsXMailer,
			cwsDispositionNotificationTo,
			"Envelope-To"
		};
			int I;
			result = true;
			{
				// 23 is the last index of the twenty-four names above, so the array and this bound
				// must change together.
				int StopIdx = 23;
				I = 0;
				if (I <= StopIdx)
				{
					StopIdx++;
					do
					{
						if (WideSameText(FieldName, ListedFields[I]))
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
		/// <para>Checks whether the header field is an unstructured field or not.</para> 
		/// </summary>
		/// <param name="FieldName">Name of the header field to check.</param>

		public static bool IsUnstructuredField(string FieldName)
		{
			if (UnstructuredFields == null)
			{
				InitializeUnstructuredFields();
			}
			// Looks up the lowercase form of the name, matching how RegisterUnstructuredField
			// stores entries. Subject is present after the first initialization.
			bool result = (UnstructuredFields != null) && (UnstructuredFields.IndexOf(SBStrUtils.__Global.StringToLower(FieldName)) >= 0);
			return result;
		}


		/// <summary>
		/// <para>Registers user-defined header field of unstructured type.</para> 
		/// </summary>
		/// <param name="FieldName">Name of the header field to register.</param>

		public static void RegisterUnstructuredField(string FieldName)
		{
			if (UnstructuredFields == null)
			{
				InitializeUnstructuredFields();
			}
			string LField = SBStrUtils.__Global.StringToLower(FieldName);
			// Names are stored lowercase, and a name already present is skipped, so registering it
			// twice leaves one entry.
			if (UnstructuredFields.IndexOf(LField) < 0)
			{
				UnstructuredFields.Add(LField);
			}
			SBUtils.__Global.ReleaseString(ref LField);
		}

		public static void Initialize()
		{
			// Forces TElMessage's static setup through InternalInitialize.
			InternalInitialize();
		}
	}
}
