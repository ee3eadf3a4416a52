/*
 * Parses one MIME part's body out of a source stream, decodes it when asked, and writes the part
 * back out as MIME text. internalParse records the header, the source stream, the body offset and
 * the body length, and may decode into FData. The GetData and GetDataSize paths decode on demand
 * through GetConvertedData. internalAssemble drives AssembleHeader and AssembleBody through a
 * shared AssembleState. Registered part handlers get callbacks at each stage and can take over a
 * stage or stop it. The fOptions bits decide what stays in memory between these calls, and
 * MetaClass picks the part subclass for a parsed header.
 */
using System;
using System.IO;
using System.Text;

#pragma warning disable CS1591, CS0734

namespace SBMIME
{
	/// <summary>
	/// The virtual members here that return nothing, such as IsMultipart, GetText and the part and
	/// attachment lists, give a plain part no children and no text.
	/// </summary>
	public class TElMessagePart  : SBBaseClasses.TSBDisposableBase
	{
		
		/// <summary>
		/// Owning message. Its extended option bits switch 7bit passthrough, long header lines,
		/// parameter combining and case-insensitive boundary search, and it also supplies the
		/// default content type.
		/// </summary>
		protected internal TElMessage fMessage;
		protected internal TElMessageHeader fHeader;
		protected internal TElMessagePart fParent;
		/// <summary>
		/// Bit flags. Bit 1 keeps the source stream after parsing, bit 2 keeps decoded bytes in
		/// FData, and bit 4 keeps a measured FDataSize. Bit 8 turns swallowed handler and file
		/// errors into exceptions, and bit 16 defers decoding so FData holds the raw body.
		/// </summary>
		protected internal short fOptions;
		protected internal Stream fStream;
		/// <summary>
		/// Offset of the body in fStream, or -1 when none is known. Together with fBodyLen it marks
		/// the body without its closing boundary line.
		/// </summary>
		protected internal int fStreamPosBegin;
		protected internal int fBodyLen;
		/// <summary>
		/// When true, Clear and CopyParam free fStream instead of only dropping the reference.
		/// Clear resets it to false.
		/// </summary>
		protected internal bool FDisposeStream;
		/// <summary>
		/// Set to true by the constructor, so Clear frees a stream handed to SetData unless this is
		/// turned off.
		/// </summary>
		protected internal bool FDisposeDataStream;
		protected internal Stream fDataStream;
		/// <summary>
		/// Decoded data size. A value of -1 means not yet measured, which makes GetDataSize decode
		/// the body to count it.
		/// </summary>
		protected internal int FDataSize;
		protected internal byte[] FData;
		/// <summary>
		/// True while FData holds the undecoded body copied by a delayed parse. GetConvertedData
		/// clears it once it really decodes.
		/// </summary>
		protected internal bool fDelayedData;
		protected internal string fDataEncoding;
		/// <summary>
		/// Holds the first nonzero result from parsing or decoding. Later steps set it only while
		/// it is still 0, and the data getters return it.
		/// </summary>
		protected internal int fParsingResult;
		protected internal int fConvertResult;
		protected internal string fHeaderCharset;
		protected internal string fBodyCharset;
		protected internal bool fIgnoreHeaderNativeCharset;
		protected internal bool fIgnoreBodyNativeCharset;
		protected internal TElMessagePartHandler fMessagePartHandler;
		protected internal bool fIsActivatedMessagePartHandler;
		protected internal TElMessagePartHandler fMessageBodyPartHandler;

		/// <summary>
		/// Passes the reference through an object variable so FreeAndNil can take it by ref, then
		/// writes the result back to the caller's variable.
		/// </summary>
		private static void FreeObject<T>(ref T Obj) where T : class
		{
			object tmp = Obj;
			SBUtils.__Global.FreeAndNil(ref tmp);
			Obj = (T) tmp;
		}

		/// <summary>
		/// Property helper that discards the status code of GetDataSize and returns only the size.
		/// </summary>
		protected internal int GetDataSizePrp()
		{
			int result = 0;
			GetDataSize(ref result);
			return result;
		}
		
		/// <summary>
		/// Property helper that discards the status code of GetData and returns only the buffer.
		/// </summary>
		protected internal byte[] GetDataPrp()
		{
			int sz = 0;
			byte[] data = null;
			GetData(ref data, ref sz);
			return data;
		}
		
		/// <summary>
		/// A null array becomes a Count of 0, which SetData treats as clearing the data.
		/// </summary>
		protected internal void SetDataPrp(byte[] value)
		{
			this.SetData(value, 0, (value == null) ? 0 : value.Length);
		}
		
		protected internal static string GetContentTypeForPart(TElMessagePart MsgPart)
		{
			return MetaClass.Instance.GetContentTypeForPart(MsgPart);
		}
		
		protected internal static bool FindBoundaryValue(Stream Source, string Boundary, bool IgnoreCase, out int BoundaryLen)
		{
			return MetaClass.Instance.FindBoundaryValue(Source, Boundary, IgnoreCase, out BoundaryLen);
		}
		
		/// <summary>
		/// Maps a Content-Transfer-Encoding value to a decoder class. Empty, "8bit" and any
		/// unrecognised value fall back to the 8bit stream class.
		/// </summary>
		protected internal virtual SBMIMEEnc.TElMimeEncodingStream.MetaClass GetEncodingStreamClass(string ContentTransferEncoding)
		{
			SBMIMEEnc.TElMimeEncodingStream.MetaClass result = SBMIMEEnc.TEl8BitStream.MetaClass.Instance;
			if ((!string.IsNullOrEmpty(ContentTransferEncoding)) && (!__Global.WideSameText(ContentTransferEncoding, "8bit")))
			{
				if (__Global.WideSameText(ContentTransferEncoding, "base64"))
					result = SBMIMEEnc.TElBase64Stream.MetaClass.Instance;
				else if (__Global.WideSameText(ContentTransferEncoding, "quoted-printable"))
					result = SBMIMEEnc.TElQuotedPrintableStream.MetaClass.Instance;
				else if (__Global.WideSameText(ContentTransferEncoding, "7bit"))
					result = SBMIMEEnc.TEl7BitStream.MetaClass.Instance;
				else if (__Global.WideSameText(ContentTransferEncoding, "binary"))
					result = SBMIMEEnc.TElBinaryStream.MetaClass.Instance;
			}
			return result;
		}
		
		// Decodes the body and optionally converts it to text
		protected internal int GetConvertedData(TElMessageHeader Header, Stream SrcStream, int StreamPosBegin, int BodyLen, SBMIMEStream.TElCustomMIMEStream OutStream, ref string ConvertedText, ref string DataEncoding, bool bNeedConvertedText = true, bool bConvertToData = false, bool bDelayed = false)
		{
			int Result = 0;
			
			string _wsTmp = null;
			
			
			SBMIMEEnc.TElMimeEncodingStream RDecoder;
			bool ToReleaseOutStream;
			
			// The transfer encoding is read only when decoding from a stream. With no stream,
			// DataEncoding is set to null and FData is copied to OutStream as it stands.
			if (SrcStream != null)
			{
				SrcStream.Position = StreamPosBegin;
				_wsTmp = string.Empty;
				if (Header != null)
				{
					TElMessageHeaderField FTmp = Header.GetField("Content-Transfer-Encoding", 0);
					if (FTmp != null)
						_wsTmp = FTmp.Value;
				}
			}
			
			DataEncoding = _wsTmp;
			
			// When the caller passes no output stream, a temporary one is created here and freed
			// in the finally block. The call is then useful only for its effects on FData and the
			// text output.
			ToReleaseOutStream = OutStream == null;
			if (ToReleaseOutStream)
				OutStream = new SBMIMEStream.TAnsiStringMIMEStream();
			try
			{
				// Remembers where this call's output begins, so the text conversion below reads
				// only the bytes written now even if OutStream already held data.
				int FirstPosOutStream = (int) OutStream.Position;
				if (SrcStream != null)
				{
					// Delayed mode copies the raw encoded bytes and returns before fDelayedData is
					// cleared and before any text conversion.
					if (bDelayed)
						OutStream.CopyFrom(SrcStream, BodyLen);
					else
					{
						RDecoder = this.GetEncodingStreamClass(_wsTmp).@new(SrcStream, BodyLen, 0) as SBMIMEEnc.TElMimeEncodingStream;
						try
						{
							// Extended option bit 1 of the message switches the 7bit decoder to
							// passthrough.
							if ((RDecoder is SBMIMEEnc.TEl7BitStream) && (fMessage != null))
							{
								SBMIMEEnc.TEl7BitStream tmp1 = (SBMIMEEnc.TEl7BitStream) RDecoder;
								tmp1.Passthrough = ((fMessage.FExtendedOptions & 1) == 1);
							}
							// The decoder's size estimate is reserved up front. This is skipped
							// for a body length of 0 or -1.
							if (BodyLen > 0)
							{
								OutStream.Reserve(RDecoder.GetDecodedSize(BodyLen));
							}
							RDecoder._CopyTo(OutStream, 0);
						}
						finally { FreeObject(ref RDecoder);}
					}
				}
				else
				{
					SBMIMEStream.TElCustomMIMEStream tmp2 = OutStream;
				tmp2.Reserve((FData == null) ? 0 : FData.Length);
					
					SBStreams.__Global.StreamWrite(OutStream, FData);
				}

				if (bDelayed)
					return Result;

				fDelayedData = false;

				// Text conversion runs only when text or data is wanted and the part is text,
				// either by IsText or by a primary type of "text".
				if ((bNeedConvertedText || bConvertToData) && (IsText() || __Global.WideSameText(GetContentType(), "text")))
				{
					ConvertedText = string.Empty;
					_wsTmp = string.Empty;
					
					// Charset priority is the charset parameter of this part's own fHeader unless
					// it is ignored, then fBodyCharset, then "us-ascii". The Header argument is
					// not used here.
					if (!fIgnoreBodyNativeCharset && (fHeader != null))
					{
						TElMessageHeaderField FTmp = fHeader.GetField("Content-Type", 0);
						if (FTmp != null)
							_wsTmp = SBStrUtils.__Global.StringTrim(FTmp.GetParamValue("charset"));
					}
					
					if (string.IsNullOrEmpty(_wsTmp))
					{
						if (!string.IsNullOrEmpty(fBodyCharset))
							_wsTmp = fBodyCharset;
						else
							_wsTmp = "us-ascii";
					}
					SBMIMEStream.TWideStringMIMEStream DstStream = null;
					try
					{
						TElConverter RConv = new TElConverter(_wsTmp, "utf-16");
						try
						{
							// Rewinds to the start of this call's output, converts it to UTF-16,
							// then restores the position. The destination is sized at two bytes
							// per source byte plus one, so 100 decoded bytes reserve (100 + 1) * 2
							// = 202.
							int SecondPosOutStream = (int) OutStream.Position;
							OutStream.Position = FirstPosOutStream;
							DstStream = new SBMIMEStream.TWideStringMIMEStream((OutStream.Size - OutStream.Position + 1) * 2);
							RConv.Convert(OutStream, DstStream, (short) 0, 0);
							OutStream.Position = SecondPosOutStream;
							ConvertedText = DstStream.WideData;
							// With bConvertToData, the UTF-16 bytes replace FData, so FData then
							// holds text rather than the decoded body.
							if (bConvertToData)
							{
								DstStream.Squeeze();
								FData = DstStream.Memory;
								FDataSize = (FData == null) ? 0 : FData.Length;
							}
						}
						finally { FreeObject(ref RConv);}
					}
					finally { FreeObject(ref DstStream);}
				}
				if (fParsingResult == 0)
					fParsingResult = Result;
				
			}
			finally
			{
				if (ToReleaseOutStream)
					FreeObject(ref OutStream);
			}
			return Result;
		}
		
		/// <summary>
		/// Copies this part's state into Part, which is the target. The target's header is freed
		/// and replaced by a clone of this header, and its own stream is freed if it owns one. It
		/// then shares this part's stream and FData array by reference. Returns false for a null
		/// Part or a null header clone, which leaves the target without a header. Handlers are
		/// cloned and pointed at the target, and the target's DisposeStream flag is left unchanged.
		/// </summary>
		protected internal bool CopyParam(TElMessagePart Part)
		{
			bool Result = false;
			TElMessageHeader FHeaderTmp;
			Stream FStreamTmp;
			if (Part != null)
			{
				FHeaderTmp = Part.fHeader;
				Part.fHeader = null;
				FreeObject(ref FHeaderTmp);
				if (fHeader != null)
				{
					Part.fHeader = fHeader.Clone();
					if (Part.fHeader == null)
						return Result;
				}

				if (Part.FDisposeStream)
				{
					FStreamTmp = Part.fStream;
					Part.fStream = null;
					FreeObject(ref FStreamTmp);
				}
				
				Part.fStream = fStream;
				Part.fStreamPosBegin = fStreamPosBegin;
				Part.fBodyLen = fBodyLen;
				Part.FDataSize = FDataSize;
				Part.FData = FData;
				Part.fDelayedData = fDelayedData;
				Part.fOptions = fOptions;
				Part.fConvertResult = fConvertResult;

				Part.fParsingResult = fParsingResult;

				if (fMessagePartHandler != null)
				{
					Part.fMessagePartHandler = fMessagePartHandler.Clone();
					Part.fMessagePartHandler.fElMessagePart = Part;
				}
				if (fMessageBodyPartHandler != null)
				{
					Part.fMessageBodyPartHandler = fMessageBodyPartHandler.Clone();
					Part.fMessageBodyPartHandler.fElMessagePart = Part;
				}
				Result = true;
			}
			return Result;
		}
		
		/// <summary>
		/// Attaches Part below this part by setting its parent to this and giving it this part's
		/// message. A null Part is ignored.
		/// </summary>
		protected internal void SetParent(TElMessagePart Part)
		{
			if (Part != null)
			{
				Part.fParent = this;
				Part.fMessage = fMessage;
			}
		}
		
		/// <summary>
		/// Returns the charset parameter untrimmed, or an empty string when there is no header or
		/// no Content-Type field.
		/// </summary>
		protected internal string GetCharsetContentTypeField()
		{
			string Result = "";
			if (fHeader != null)
			{
				TElMessageHeaderField FTmp = fHeader.GetField("Content-Type", 0);
				if (FTmp != null)
					Result = FTmp.GetParamValue("charset");
			}
			return Result;
		}
		
		/// <summary>
		/// Requires a header and does nothing without a Content-Type field. The old charset
		/// parameter is removed before the trimmed value is added, so the field carries one
		/// charset.
		/// </summary>
		protected internal void SetCharsetContentTypeField(string AValue)
		{
			TElMessageHeaderField FTmp = fHeader.GetField("Content-Type", 0);
			if (FTmp != null)
			{
				FTmp.DeleteParam("charset");
				string _wsTmp = SBStrUtils.__Global.StringTrim(AValue);
				FTmp.AddParam("charset", _wsTmp);
				SBUtils.__Global.ReleaseString(ref _wsTmp);
			}
		}
		
		/// <summary>
		/// Parses a body whose header has already been read, so Source must sit at the body start.
		/// The part takes ownership of AHeader, which Destroy later frees as fHeader. With a
		/// non-empty Boundary the owning message must be set, because its extended options choose
		/// the case handling of the search. On return Source sits right after the body, before the
		/// boundary line.
		/// </summary>
		protected internal int internalParse(TElMessageHeader AHeader, Stream Source, string Boundary, string HeaderCharset, string BodyCharset, short AOptions, bool IgnoreHeaderNativeCharset, bool IgnoreBodyNativeCharset, ref string ParsedText, bool bNeedParsedText, bool bActivatePartHandlers)
		{
			int iEndmark;
			int Result = 0;
			
			
			long iPos;
			SBMIMEStream.TElCustomMIMEStream InpStream;
			SBMIMEStream.TElMemoryMIMEStream MemStream;
			TElMessagePartHandler.MetaClass HandlerClass;
			string _wsTmp = null;
			
			
			
			bool IsHandled;
			bool StopParse;
			bool HandlerActivated;
			
			// Clear resets options, data and stream fields first, so SetOptions applies the new
			// bits to a clean state. The old header is freed before the new one is adopted.
			Clear();
			
			SetOptions(AOptions);
			FreeObject(ref fHeader);
			fHeaderCharset = HeaderCharset;
			fBodyCharset = BodyCharset;
			fIgnoreHeaderNativeCharset = IgnoreHeaderNativeCharset;
			fIgnoreBodyNativeCharset = IgnoreBodyNativeCharset;
			StopParse = false;
			// pstBefore lets the part handler cancel the parse. On StopParse the method returns 0
			// before the header or stream are recorded, and no pstAfter callback follows.
			if (MessagePartHandler != null)
			{
				HandlerActivated = true;
				IsHandled = false;
				((TElMessagePartHandler) MessagePartHandler).OnParseSafe(Source, Boundary, HeaderCharset, BodyCharset, AOptions, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, bActivatePartHandlers, TElOnParseState.pstBefore, -1, ref IsHandled, ref StopParse);
				if (StopParse)
					return Result;
			}
			else
				HandlerActivated = false;
			try
			{
				fHeader = AHeader;
				iPos = Source.Position;
				fStream = Source;
				fStreamPosBegin = (int) iPos;
				fBodyLen = 0;
				// Without a boundary the body runs to the end of the stream. For example, starting
				// at position 100 in a 1000-byte stream gives fBodyLen 900.
				if (string.IsNullOrEmpty(Boundary))
				{
					fBodyLen = (int) Source.Position;
					SBMIMEStream.__Global.SeekStreamToEnd(Source);
					fBodyLen = (int)(Source.Position - fBodyLen);
				}
				else
				{
					// FindBoundaryValue leaves Source just past the boundary line and reports that
					// line's length. Stepping back by that length puts the position at the body
					// end, so fBodyLen excludes the delimiter. A boundary that is never found
					// gives Len 0, and the body then runs to the end.
					int Len;
					MetaClass.Instance.FindBoundaryValue(Source, Boundary, (fMessage.ExtendedOptions & 8) == 8, out Len);
					iEndmark = (int) Source.Position;
					Source.Position = iEndmark - Len;
					fBodyLen = (int)(Source.Position - iPos);
				}
				
				IsHandled = false;
				if (MessagePartHandler != null)
				{
					((TElMessagePartHandler) MessagePartHandler).OnParseSafe(Source, Boundary, HeaderCharset, BodyCharset, AOptions, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, bActivatePartHandlers, TElOnParseState.pstBodyBefore, -1, ref IsHandled, ref StopParse);
					if (StopParse)
					{
						return Result;
					}
				}
				// Asks the registered handlers in order for one that supports this body. Each
				// candidate's pstBodyBefore callback sees the stream at the body start, and the
				// position is restored afterwards. A handler that clears MessageBodyPartHandler
				// during its callback hands over to the next registered class after it.
				IsHandled = false;
				this.MessageBodyPartHandler = (TElMessagePartHandler) this.GetMessageHandlerForBody(null);
				while (fMessageBodyPartHandler != null)
				{
					HandlerClass = fMessageBodyPartHandler.GetMetaClass();
					long ActualPos = fStream.Position;
					fStream.Position = iPos;
					fMessageBodyPartHandler.OnParseSafe(Source, Boundary, HeaderCharset, BodyCharset, AOptions, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, bActivatePartHandlers, TElOnParseState.pstBodyBefore, -1, ref IsHandled, ref StopParse);
					fStream.Position = ActualPos;
					if (fMessageBodyPartHandler != null)
					{
						break;
					}
					else
						this.MessageBodyPartHandler = (TElMessagePartHandler) this.GetMessageHandlerForBody(HandlerClass);
				}
				// Decoded data is kept when a body handler reported IsHandled, which also turns on
				// option bit 2, or when bit 2 was already set. Bit 16 turns this into a raw
				// delayed capture.
				if (IsHandled || ((fOptions & 2) == 2))
				{
					if (IsHandled) // set the data-needed flag
					{
						fOptions |= 2;
					}
					MemStream = new SBMIMEStream.TElMemoryMIMEStream();
					try
					{
						fDelayedData = (fOptions & 16) == 16;
						// Clear leaves FDataSize at -1, so this branch runs only when a handler
						// set data during the callbacks above; otherwise the body is read from
						// Source. MemoryDelta is the expected size capped at 1024000 bytes.
						if (this.FDataSize >= 0)
						{
							if (((FData == null) ? 0 : FData.Length) <= 1024000)
							{
								MemStream.MemoryDelta = (FData == null) ? 0 : FData.Length;
							}
							else
								MemStream.MemoryDelta = 1024000;
							SBMIMEStream.TElMemoryMIMEStream Stream = new SBMIMEStream.TElMemoryMIMEStream();
							try
							{
								Stream.Memory = FData;
								
								Result = this.GetConvertedData(this.Header, Stream, 0, (int) Stream.Size, MemStream, ref ParsedText, ref fDataEncoding, bNeedParsedText, false, fDelayedData);
							}
							finally { FreeObject(ref Stream);}
						}
						else
						{
							if (fBodyLen <= 1024000)
							{
								MemStream.MemoryDelta = fBodyLen;
							}
							else
								MemStream.MemoryDelta = 1024000;
							Result = this.GetConvertedData(this.Header,
								Source, (int) iPos, fBodyLen, MemStream, ref ParsedText, ref fDataEncoding, bNeedParsedText, bConvertToData: false, bDelayed: fDelayedData);
						}
						
						MemStream.Squeeze(); // release unused memory...
				// FData and FDataSize now describe the decoded bytes, or the raw bytes in delayed
				// mode.
				FData = MemStream.Memory;
						FDataSize = (int) MemStream.Size;
					}
					finally { FreeObject(ref MemStream);}
				}
				else if (
					(((fOptions & 4) == 4)) &&
					(((fOptions & 2) == 0) || (fOptions & 16) == 16))
				{
					// store with a null stream
					InpStream = new SBMIMEStream.TNullMIMEStream(0);
					try
					{
						// With only bit 4 set, the body is decoded into a null stream just to
						// learn its decoded size, and no bytes are kept.
						Result = this.GetConvertedData(this.Header, Source, (int) iPos, fBodyLen, InpStream, ref ParsedText, ref _wsTmp, false, false, fDelayedData);
						FDataSize = (int) InpStream.Size;
					}
					finally { FreeObject(ref InpStream);}
				}
				// Puts Source at the end of the body whatever the decoders consumed, so the caller
				// can read the following boundary.
				Source.Position = iPos + fBodyLen;
				
				if (fParsingResult == 0)
					fParsingResult = Result;

				if (MessagePartHandler != null)
				{
					IsHandled = false;
					((TElMessagePartHandler) MessagePartHandler).OnParseSafe(Source, Boundary, HeaderCharset, BodyCharset, AOptions, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, bActivatePartHandlers, TElOnParseState.pstBodyAfter, -1, ref IsHandled, ref StopParse);
				}
			}
			finally
			{
				// pstAfter runs even when an exception escapes, but only if a part handler existed
				// when parsing started.
				if (HandlerActivated)
				{
					IsHandled = false;
					MessagePartHandler.OnParseSafe(Source, Boundary, HeaderCharset, BodyCharset, AOptions, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, bActivatePartHandlers, TElOnParseState.pstAfter, -1, ref IsHandled, ref StopParse);
				}
			}

			// With bActivatePartHandlers, the result of the handler's Decode replaces the parse
			// result.
			if ((MessagePartHandler != null) && bActivatePartHandlers)
			{
				IsHandled = false;
				Result = MessagePartHandler.Decode(Source, Boundary, HeaderCharset, BodyCharset, AOptions, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, bActivatePartHandlers, ref IsHandled, ref StopParse);
			}

			// Without option bit 1, the stream reference and body offset are dropped, so later
			// data reads must work from FData.
			if ((fOptions & 1) == 0)
			{
				fStream = null;
				fStreamPosBegin = -1;
			}
			
			return Result;
		}
		
		/// <summary>
		/// Returns the body as a string built from FData by WideStringOf. It decodes first when the
		/// size is not known to be zero and either no bytes are cached, the cached bytes are
		/// delayed, or text is wanted for an attachment. The returned code is fParsingResult, not
		/// this call's own result.
		/// </summary>
		protected internal int internalGetData(ref string wsData, ref string PreparedText, bool bNeedPreparedText = true)
		{
			int Result = 0;
			wsData = string.Empty;
			PreparedText = string.Empty;
			SBMIMEStream.TElMemoryMIMEStream TempStream = null;
			try
			{

				if ((FDataSize != 0) && ((((FData == null) ? 0 : FData.Length) == 0) || fDelayedData || (bNeedPreparedText && IsAttachment())))
				{
					
					string _wsTmp = null;
					
					Stream InpStream = null;
					TempStream = new SBMIMEStream.TElMemoryMIMEStream();
					try
					{
						// Decodes from the original stream at the recorded body offset while it is
						// still held. Otherwise FData is wrapped in a temporary memory stream,
						// which is freed afterwards; fStream is not freed here.
						if (fStream != null)
							InpStream = fStream;
						else
						{
							InpStream = new SBMIMEStream.TElMemoryMIMEStream();
							int dataLen = (FData != null) ? FData.Length : 0;
							if (dataLen > 0)
								SBStreams.__Global.StreamWrite(InpStream, FData); // we have only the data when the Body was taken from a stream
						}
						Result = GetConvertedData(fHeader, InpStream, fStreamPosBegin, fBodyLen, TempStream, ref PreparedText, ref _wsTmp, bNeedPreparedText);
						
						SBUtils.__Global.ReleaseString(ref _wsTmp);
					}
					finally
					{
						if (fStream == null)
							FreeObject(ref InpStream);
					}

					FDataSize = (int) TempStream.Size; // to avoid addition conversion in future
					if (FDataSize > 0)
					{
						TempStream.Squeeze(); // to release unused memory
						FData = TempStream.Memory;
					}
					// Text produced during decoding is already in PreparedText, so it is not
					// overwritten with the raw string below.
					bNeedPreparedText = false;
				}
				if ((FDataSize > 0) && (((FData == null) ? 0 : FData.Length) > 0))
				{
					wsData = SBUtils.__Global.WideStringOf(FData);
					if (bNeedPreparedText)
						PreparedText = wsData;
				}
				if (fParsingResult == 0)
					fParsingResult = Result;
			}
			finally
			{
				FreeObject(ref TempStream);
				// Unless option bit 2 keeps data, the decoded bytes are dropped after each call,
				// so the next call decodes again.
				if ((fOptions & 2) == 0)
					SBUtils.__Global.SetLength(ref FData, 0);
			}
			
			Result = fParsingResult;
			return Result;
		}
		
		/// <summary>
		/// Byte variant that returns at once with an empty buffer when FDataSize is 0. It decodes
		/// like the string variant when no bytes are cached or they are delayed. A data stream set
		/// through SetData takes precedence and is returned without decoding.
		/// </summary>
		protected internal int internalGetData(ref byte[] Buffer, ref int BufferSize, ref string PreparedText, bool bNeedPreparedText = true)
		{
			int Result = 0;
			SBUtils.__Global.SetLength(ref Buffer, 0);
			BufferSize = 0;
			if (FDataSize == 0)
				return Result;
			string _wsTmp = null;
			Stream InpStream = null;
			
			if ((FDataSize != 0) && ((((FData == null) ? 0 : FData.Length) == 0) || fDelayedData) && (fDataStream == null))
			{
				SBMIMEStream.TElMemoryMIMEStream TempStream = new SBMIMEStream.TElMemoryMIMEStream();
				try
				{
					if (fStream != null)
						InpStream = fStream;
					else
					{
						InpStream = new SBMIMEStream.TElMemoryMIMEStream();
						int dataLen = (FData != null) ? FData.Length : 0;
						if(dataLen > 0)
							SBStreams.__Global.StreamWrite(InpStream, FData); // we have only the data when the Body was taken from a stream
					}
					try
					{
						Result = GetConvertedData(fHeader, InpStream, fStreamPosBegin, fBodyLen, TempStream, ref PreparedText, ref _wsTmp, bNeedPreparedText);
						SBUtils.__Global.ReleaseString(ref _wsTmp);
					}
					finally
					{
						if (fStream == null)
							FreeObject(ref InpStream);
					}

					if (fParsingResult == 0)
						fParsingResult = Result;
					FDataSize = (int) TempStream.Size; // to avoid addition conversion in future
					if (FDataSize > 0)
					{
						TempStream.Squeeze(); // to release unused memory
						Buffer = TempStream.Memory;
						FData = Buffer;
					}
				}
				finally { FreeObject(ref TempStream); }
			}
			else if (fDataStream != null)
			{
				// A memory-based data stream hands over its internal buffer. Any other stream is
				// read from position 0 with a single Read call, which moves its position.
				if (fDataStream is SBMIMEStream.TElCustomMemoryMIMEStream)
					Buffer = ((SBMIMEStream.TElCustomMemoryMIMEStream) fDataStream).Memory;
				else
				{
					SBUtils.__Global.SetLength(ref Buffer, (int) fDataStream.Length);
					fDataStream.Position = 0;
					fDataStream.Read(Buffer, 0, (int) fDataStream.Length);
				}
			}
			else
				Buffer = FData;
			// BufferSize is the length of the returned array, not FDataSize.
			BufferSize = (Buffer == null) ? 0 : Buffer.Length;
			if ((fOptions & 2) == 0)
				SBUtils.__Global.SetLength(ref FData, 0);
			Result = fParsingResult;
			return Result;
		}
		
		/// <summary>
		/// Writes this part as MIME into Destination. With bAssembleSource it copies the original
		/// bytes instead and returns 0. Otherwise header and body are built in a temporary stream
		/// that reaches Destination only when no error occurred, so a failed assemble writes
		/// nothing.
		/// </summary>
		protected internal int internalAssemble(Stream Destination, string Charset, TElHeaderEncoding HeaderEncoding, string BodyEncoding, string AttachEncoding, string AText, bool bDataIsText, bool bAssembleSource)
		{
			int Result = 0;
			long StartPos;
			long FullLen;
			bool isError;
			
			AssembleState State = default(AssembleState);

			State.Part = this;
			State.HeaderEncoding = HeaderEncoding;
			State.BodyEncoding = BodyEncoding;
			State.AttachEncoding = AttachEncoding;
			State.bAssembleSource = bAssembleSource;
			State.bDataIsText = bDataIsText;
			State.AText = AText;
			
			try
			{
				if (State.bAssembleSource)
				{
					if (fStream != null)
					{
						if ((fHeader != null) && (fHeader.fStreamPosBegin >= 0))
						{
							StartPos = fHeader.fStreamPosBegin;
							FullLen = fHeader.fBodyLen;
						}
						else
						{
							StartPos = - 1;
							FullLen = 0;
						}
						if (StartPos < 0)
							StartPos = fStreamPosBegin;

						// The copy starts at the header's recorded start, or at the body start
						// when the header has none. For example, a header at offset 0 with length
						// 120 and a 500-byte body copy 620 bytes from offset 0.
						FullLen += fBodyLen;

						if ((StartPos >= 0) && (FullLen > 0))
						{
							fStream.Position = StartPos;
							SBStreams.__Global.CopyStream(fStream, Destination, StartPos, FullLen, true);
						}
					}
					return Result;
				}
				
				State.sTmp = SBUtils.__Global.EmptyAnsiString();

				isError = false;
				State.bStopAssemble = false;
				State.bHeaderChanged = false;

				// The part's own CharSet, which is the body charset, wins over the Charset
				// argument.
				if (SBStrUtils.__Global.StringIsEmpty(CharSet))
					State.ActualCharset = Charset;
				else
					State.ActualCharset = CharSet;
				
				State.smDestination = new SBMIMEStream.TAnsiStringMIMEStream();
				try
				{
					try
					{
						try
						{
							if (fMessagePartHandler != null)
							{
								State.bIsHandled = false;
								Result = fMessagePartHandler.OnAssemble(State.smDestination, State.ActualCharset, State.HeaderEncoding, State.BodyEncoding, State.AttachEncoding, TElOnAssembleState.astBefore, -1, string.Empty, ref State.bIsHandled, ref State.bStopAssemble);
							}

							if (!State.bStopAssemble)
							{
								// Level 0 means data is at hand in FData, AText or a sized data
								// stream. Level 1 means none is, so AssembleBody works from the
								// existing content, and the original transfer encoding is saved
								// for that.
								if ((((FData == null) ? 0 : FData.Length) > 0) || !string.IsNullOrEmpty(State.AText) || ((fDataStream != null) && (FDataSize > 0)))
								{
									State.iAssembleLevel = 0;
								}
								else
								{
									State.iAssembleLevel = 1;
									State.origEncoding = GetContentTransferEncoding();
								}

								AssembleHeader(ref State, ref Result);
								if (!State.bStopAssemble)
									AssembleBody(ref State, ref Result);
							}
						}
						catch
						{
							// Marks the failure so the handler's astAfter call is told IsHandled
							// and StopAssemble, and nothing is written to Destination.
							isError = true;
							throw;
						}
					}
					finally
					{
						if (fMessagePartHandler != null)
						{
							State.bIsHandled = false;
							if (isError)
							{
								State.bIsHandled = true;
								State.bStopAssemble = true;
							}
							try
							{
								Result = fMessagePartHandler.OnAssemble(State.smDestination, State.ActualCharset, State.HeaderEncoding, State.BodyEncoding, State.AttachEncoding, TElOnAssembleState.astAfter, -1, string.Empty, ref State.bIsHandled, ref State.bStopAssemble);
							}
							catch
							{
								isError = true;
								throw;
							}
							// A result above 1 from astAfter also counts as an error.
							isError = isError || (Result > 1);
						}
					}
				}
				finally
				{
					// Output is written in one call only on success with a non-empty buffer. On
					// error, a handler without an error text gets SetError.
					if (!isError && (State.smDestination.Size > 0))
					{
						Destination.Write(State.smDestination.Memory, 0, (int) State.smDestination.Size);
					}
					else
					{
						if (isError && fMessagePartHandler != null && string.IsNullOrEmpty(fMessagePartHandler.fErrorText))
						{
							fMessagePartHandler.SetError();
						}
					}
					FreeObject(ref State.smDestination);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref State.sTmp);
				
				SBUtils.__Global.ReleaseString(ref State.sEncoding);
				
				SBUtils.__Global.ReleaseString(ref State.origEncoding);
				
				SBUtils.__Global.ReleaseString(ref State.wStr);
			}
			return Result;
		}
		
		/// <summary>
		/// Also copies the message's extended option bits 2 and 4 into the header as AllowLongLines
		/// and CombineParameters. With no message or no header these stay as they were.
		/// </summary>
		protected internal void InitMessageAndParent(TElMessage AMessage, TElMessagePart AParent = null)
		{
			fMessage = AMessage;
			fParent = AParent;
			if ((fMessage != null) && (fHeader != null))
			{
				fHeader.AllowLongLines = ((fMessage.FExtendedOptions & 2) == 2);
				fHeader.CombineParameters = ((fMessage.FExtendedOptions & 4) == 4);
			}
		}
		
		/// <summary>
		/// Finds the first registered handler class whose IsSupportedThisBody accepts this part and
		/// creates it with the data object that check produced. The search starts after
		/// PrevHandlerClass, or from the start when it is null, and finds nothing if
		/// PrevHandlerClass is not registered. fStream is required; it is reset before each check
		/// and again when nothing is found.
		/// </summary>
		protected internal TElMessagePartHandler GetMessageHandlerForBody(TElMessagePartHandler.MetaClass PrevHandlerClass)
		{
			int Index;
			int End;
			int I;
			TElMessagePartHandler.MetaClass hClass;
			object Data = null;
			string Description = null;
			TElMessagePartHandler Result = null;
			long Position = fStream.Position;
			try
			{
				if (PrevHandlerClass != null)
				{
					End = __Global.RegisteredMessagePartHandlers.GetHandlersCount();
					I = End;
					End--;
					Index = 0;
					if (Index <= End)
					{
						End++;
						do
						{
							hClass = __Global.RegisteredMessagePartHandlers.GetHandlerClass(Index);
							if (hClass == PrevHandlerClass)
							{
								I = Index + 1;
								break;
							}
						}
						while (++Index != End);
					}
				}
				else
				{
					I = 0;
				}
				End = __Global.RegisteredMessagePartHandlers.GetHandlersCount() - 1;
				Index = I;
				if (Index <= End)
				{
					End++;
					do
					{
						hClass = __Global.RegisteredMessagePartHandlers.GetHandlerClass(Index);
						fStream.Position = Position;
						// Data left by a previous rejecting check is freed before the next check.
						if (Data != null)
							SBUtils.__Global.FreeAndNil(ref Data);
						try
						{
							if (hClass.IsSupportedThisBody(this, ref Data))
							{
								Result = hClass.@new(Data) as TElMessagePartHandler;
								Result.fElMessagePart = this;
								break;
							}
						}
						catch (Exception E)
						{
							// A check that throws is skipped, unless the default exception handler
							// asks for a rethrow. With option bit 8 the error is instead raised
							// again, wrapped with the handler's description or else the metaclass
							// type name.
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
								throw ;
							if ((fOptions & 8) == 8)
							{
								try
								{
									Description = hClass.GetDescription();
									if (SBStrUtils.__Global.StringIsEmpty(Description) || (Description == TElMessagePartHandler.MetaClass.Instance.GetDescription()))
										Description = hClass.GetType().Name;
								}
								catch (Exception)
								{
									Description = hClass.GetType().Name;
								}
								throw new ElMimePartHandlerException("MessagePartHandler \"" + Description + "\" error: " + E.Message);
							}
						}
					}
					while (++Index != End);
				}
			}
			finally {
				if (Result == null)
				{
					fStream.Position = Position;
				}
				SBUtils.__Global.ReleaseString(ref Description);
			}
			return Result;
		}
		
		/// <summary>
		/// Frees the current handler before adopting the new one and pointing it back at this part.
		/// Passing null just clears it.
		/// </summary>
		protected internal void SetMessagePartHandler(TElMessagePartHandler AElMessagePartHandler)
		{
			FreeObject(ref fMessagePartHandler);
			if (AElMessagePartHandler != null)
			{
				fMessagePartHandler = AElMessagePartHandler;
				fMessagePartHandler.fElMessagePart = this;
			}
		}
		
		/// <summary>
		/// Same ownership rule as SetMessagePartHandler, applied to the body handler chosen during
		/// parsing.
		/// </summary>
		protected internal void SetMessageBodyPartHandler(TElMessagePartHandler AElMessageBodyPartHandler)
		{
			FreeObject(ref fMessageBodyPartHandler);
			if (AElMessageBodyPartHandler != null)
			{
				fMessageBodyPartHandler = AElMessageBodyPartHandler;
				fMessageBodyPartHandler.fElMessagePart = this;
			}
		}
		
		
		/// <summary>
		/// Factory that creates the part subclass suited to Header; the choice is made in
		/// MetaClass.CreatePartForHeader.
		/// </summary>
		public static TElMessagePart CreatePartForHeader(TElMessageHeader Header, TElMessage AMessage, TElMessagePart AParent = null)
		{
			return MetaClass.Instance.CreatePartForHeader(Header, AMessage, AParent);
		}
		
		public int BodyLen
		{
			get
			{
				return fBodyLen;
			}
		}
		
		/// <summary>
		/// Stream holding the message part
		/// </summary>
		public Stream Stream
		{
			get
			{
				return fStream;
			}
		}
		
		/// <summary>
		/// Start position of the message body in stream
		/// </summary>
		public int StreamPosBegin
		{
			get
			{
				return fStreamPosBegin;
			}
		}
		
		/// <summary>
		/// Reading goes through GetData, so each read may decode again unless option bit 2 keeps
		/// the bytes. Writing a whole array shares it rather than copying it.
		/// </summary>
		public byte[] Data
		{
			get
			{
				return GetDataPrp();
			}
			set
			{
				SetDataPrp(value);
			}
		}
		
		/// <summary>
		/// The setter only stores the stream. Unlike SetData(Stream), it leaves FDataSize and
		/// option bit 2 alone.
		/// </summary>
		public Stream DataStream
		{
			get
			{
				return fDataStream;
			}
			set
			{
				fDataStream = value;
			}
		}
		
		/// <summary>
		/// Reading may decode the body to measure it. Writing sets the cached size without checking
		/// it.
		/// </summary>
		public int DataSize
		{
			get
			{
				return GetDataSizePrp();
			}
			set
			{
				FDataSize = value;
			}
		}
		
		/// <summary>
		/// Initial state has no stream, -1 for offset, body length and data size, and
		/// DisposeDataStream turned on.
		/// </summary>
		public TElMessagePart()
		{
			fHeader = new TElMessageHeader();
			fStream = null;
			fStreamPosBegin = -1;
			fBodyLen = - 1;
			fOptions = 0;
			FDataSize = - 1;
			SBUtils.__Global.SetLength(ref FData, 0);
			fParsingResult = 0;
			fDataStream = null;
			SetMessagePartHandler(null);
			FDisposeDataStream = true;
		}
		
		/// <summary>
		/// The part starts as application/octet-stream. SetContentType finds no field and creates
		/// "application/octet-stream", then SetContentSubtype rewrites it as "application" + "/" +
		/// "octet-stream" and clears its parameters.
		/// </summary>
		public TElMessagePart(TElMessage AMessage, TElMessagePart AParent = null):
			this()
		{
			InitMessageAndParent(AMessage, AParent);
			// Set up default content type value
			SetContentType("application", true);
			SetContentSubtype("octet-stream", true);
		}
		
		/// <summary>
		/// Clear runs first so owned streams are freed, and then the handlers, header and data are
		/// released.
		/// </summary>
		public override void Destroy()
		{
			Clear();
			FreeObject(ref fMessagePartHandler);
			FreeObject(ref fMessageBodyPartHandler);
			FreeObject(ref fHeader);
			SBUtils.__Global.ReleaseArray(ref FData);
			base.Destroy();
		}
		
		
		public virtual void Assign(TElMessagePart Source)
		{
			Clear();
			CopyParam(Source);
		}
		
		
		/// <summary>
		/// Resets parse and data state but keeps the header object, which is only emptied, along
		/// with the handlers, message and parent. A data stream stays referenced when
		/// DisposeDataStream is false.
		/// </summary>
		public virtual void Clear()
		{
			fConvertResult = 0;
			if (fHeader != null)
			{
				fHeader.Clear();
			}
			if (FDisposeStream)
				FreeObject(ref fStream);
			fStream = null;
			FDisposeStream = false;
			fStreamPosBegin = - 1;
			fBodyLen = - 1;
			fOptions = 0;
			FDataSize = - 1;
			SBUtils.__Global.SetLength(ref FData, 0);
			fParsingResult = 0;
			if (FDisposeDataStream)
				FreeObject(ref fDataStream);
			fHeaderCharset = SBStrUtils.__Global.EmptyString;
			fBodyCharset = SBStrUtils.__Global.EmptyString;
			fIgnoreHeaderNativeCharset = false;
			fIgnoreBodyNativeCharset = false;
		}
		
		/// <summary>
		/// Returns null if CopyParam fails. The clone shares this part's stream and data array.
		/// </summary>
		public virtual TElMessagePart Clone()
		{
			TElMessagePart Result = new TElMessagePart(fMessage, fParent);
			if (!CopyParam(Result))
				FreeObject(ref Result);
			return Result;
		}
		
		/// <summary>
		/// Drops what the new bits do not keep: the stream reference without bit 1, FData without
		/// bit 2, and the cached FDataSize without bit 4, which is set back to -1. The stream is
		/// only dropped, not freed.
		/// </summary>
		internal virtual void SetOptions(short NewOptions)
		{
			fOptions = NewOptions;
			if ((fOptions & 1) == 0)
				fStream = null;
			if ((fOptions & 2) == 0)
				SBUtils.__Global.SetLength(ref FData, 0);
			if ((fOptions & 4) == 0)
				FDataSize = - 1;
		}

		public short Options
		{
			get { return fOptions; }
			set { this.SetOptions(value); }
		}
		
		/// <summary>
		/// Parses without collecting text. The header is adopted, and Source must sit at the body
		/// start.
		/// </summary>
		public virtual int Parse(TElMessageHeader Header, Stream Source, string Boundary, string HeaderCharset, string BodyCharset, short AOptions, bool IgnoreHeaderNativeCharset, bool IgnoreBodyNativeCharset, bool bActivatePartHandlers)
		{
			string dummy = null;

			int Result = this.internalParse(Header, Source, Boundary, HeaderCharset, BodyCharset, AOptions, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, ref dummy, false, bActivatePartHandlers);
			
			return Result;
		}
		
		public virtual int Assemble(Stream Destination, string Charset, TElHeaderEncoding HeaderEncoding, string BodyEncoding, string AttachEncoding, bool bAssembleSource = false)
		{
			int Result = this.internalAssemble(Destination, Charset, HeaderEncoding, BodyEncoding, AttachEncoding, "", false, bAssembleSource);
			
			return Result;
		}
		
		public bool DisposeStream
		{
			get {
				return FDisposeStream;
			}
			set {
				FDisposeStream = value;
			}
		}
		
		public bool DisposeDataStream
		{
			get {
				return FDisposeDataStream;
			}
			set {
				FDisposeDataStream = value;
			}
		}
		
		public TElMessageHeader Header
		{
			get {
				return fHeader;
			}
		}
		
		public TElMessagePart Parent
		{
			get {
				return fParent;
			}
		}
		
		public TElMessage ParentMessage
		{
			get {
				return fMessage;
			}
		}
		
		/// <summary>
		/// Multipart parts are never text. Otherwise the primary type "text" decides; failing that,
		/// a part with a handler asks the handler meta class about its Content-Type field.
		/// </summary>
		public virtual bool IsText()
		{
			bool Result = false;
			if (this.IsMultipart())
				return Result;

			var wsTmp = GetContentType();
			if (!string.IsNullOrEmpty(wsTmp) && (__Global.WideSameText(wsTmp, "text")))
				Result = true;

			// additional check by MessagePartHandler
			if ((!Result) && (this.MessagePartHandler != null))
			{
				var FTmp = this.Header.GetField("Content-Type", 0);
				Result = (FTmp != null) && TElMessagePartHandler.MetaClass.Instance.IsText(FTmp.Value, FTmp, this.Header);
			}

			SBUtils.__Global.ReleaseString(ref wsTmp);
			return Result;
		}
		
		public virtual bool IsTextPlain()
		{
			if (IsMultipart())
				return false;

			bool Result = IsText();
			if (Result)
			{
				var wsTmp = GetContentSubtype();
				Result = !string.IsNullOrEmpty(wsTmp) && __Global.WideSameText(wsTmp, "plain");

				SBUtils.__Global.ReleaseString(ref wsTmp);
			}
			return Result;
		}
		
		public virtual bool IsTextHtml()
		{
			if (IsMultipart())
				return false;

			var Result = IsText();
			if (Result)
			{
				var wsTmp = GetContentSubtype();
				Result = !string.IsNullOrEmpty(wsTmp) && __Global.WideSameText(wsTmp, "html");

				SBUtils.__Global.ReleaseString(ref wsTmp);
			}
			return Result;
		}
		
		/// <summary>
		/// A missing or empty Content-Type counts as a message; otherwise the primary type must be
		/// "message".
		/// </summary>
		public virtual bool IsMessage()
		{
			string wsTmp = GetContentType();
			bool Result = (!string.IsNullOrEmpty(wsTmp)) ? (__Global.WideSameText(wsTmp, "message")) : (true);
			return Result;
		}
		
		public virtual bool IsImage()
		{
			var wsTmp = GetContentType();
			var Result = !string.IsNullOrEmpty(wsTmp) && __Global.WideSameText(wsTmp, "image");

			return Result;
		}
		
		public virtual bool IsAudio()
		{
			string wsTmp = GetContentType();
			bool Result = (!string.IsNullOrEmpty(wsTmp)) && (__Global.WideSameText(wsTmp, "audio"));

			return Result;
		}
		
		public virtual bool IsVideo()
		{
			var wsTmp = GetContentType();
			var Result = !string.IsNullOrEmpty(wsTmp) && __Global.WideSameText(wsTmp, "video");

			SBUtils.__Global.ReleaseString(ref wsTmp);
			return Result;
		}
		
		/// <summary>
		/// The base part is never multipart. IsText, IsTextPlain, IsTextHtml and IsApplication test
		/// this first.
		/// </summary>
		public virtual bool IsMultipart()
		{
			bool Result = false;
			return Result;
		}
		
		/// <summary>
		/// Only a Content-Disposition field counts. It must have the value "attachment", or an
		/// empty value when the parent's Content-Type is "multipart/related". A part without such a
		/// field is not an attachment.
		/// </summary>
		public virtual bool IsAttachment()
		{
			bool Result = false;
			
			if (fHeader == null)
				return Result;
			
			TElMessageHeaderField FTmp = fHeader.GetField("Content-Disposition", 0);
			if (FTmp != null)
				if (__Global.WideSameText(FTmp.Value, "attachment"))
					Result = true;
				else
				{
					if ((string.IsNullOrEmpty(FTmp.Value) && (Parent != null)) && (__Global.WideSameText(GetContentTypeForPart(Parent), "multipart/related")))
						Result = true;
				}
			
			return Result;
		}
		
		/// <summary>
		/// Exactly the negation of IsAttachment, so a part without Content-Disposition is inline.
		/// </summary>
		public virtual bool IsInline()
		{
			bool Result = ! IsAttachment();
			return Result;
		}
		
		public virtual bool IsApplication()
		{
			bool Result = false;
			if (this.IsMultipart())
				return Result;

			var wsTmp = GetContentType();
			if (!string.IsNullOrEmpty(wsTmp))
				Result = __Global.WideSameText(wsTmp, "application");

			SBUtils.__Global.ReleaseString(ref wsTmp);
			return Result;
		}
		
		/// <summary>
		/// Returns the first field with that name, or null when there is no header.
		/// </summary>
		public TElMessageHeaderField GetHeaderField(string wsFieldName)
		{
			TElMessageHeaderField Result;
			if (fHeader != null)
			{
				Result = fHeader.GetField(wsFieldName, 0);
			}
			else
				Result = null;
			return Result;
		}
		
		[System.Runtime.CompilerServices.IndexerName("HeaderFields")]
		public TElMessageHeaderField this[string wsFieldName]
		{
			get {
				return GetHeaderField(wsFieldName);
			}
		}
		
		private TElMessageHeaderField GetHeaderContentTypeField()
		{
			TElMessageHeaderField Result = this["Content-Type"];
			return Result;
		}
		
		public TElMessageHeaderField HeaderContentTypeField
		{
			get {
				return GetHeaderContentTypeField();
			}
		}
		
		private TElMessageHeaderField GetHeaderContentDispositionField()
		{
			TElMessageHeaderField Result = this["Content-Disposition"];
			return Result;
		}
		
		public TElMessageHeaderField HeaderContentDispositionField
		{
			get {
				return GetHeaderContentDispositionField();
			}
		}
		
		private TElMessageHeaderField GetHeaderContentTransferEncodingField()
		{
			TElMessageHeaderField Result = this["Content-Transfer-Encoding"];
			return Result;
		}
		
		public TElMessageHeaderField HeaderContentTransferEncodingField
		{
			get {
				return GetHeaderContentTransferEncodingField();
			}
		}
		
		private TElMessageHeaderField GetHeaderContentLocationField()
		{
			TElMessageHeaderField Result = this["Content-Location"];
			return Result;
		}
		
		public TElMessageHeaderField HeaderContentLocationField
		{
			get {
				return GetHeaderContentLocationField();
			}
		}
		
		/// <summary>
		/// Returns an empty string when there is no header or no such field.
		/// </summary>
		private string GetFieldValue(string Name)
		{
			string Result = "";
			if (fHeader != null)
			{
				TElMessageHeaderField FTmp = fHeader.GetField(Name, 0);
				if (FTmp != null)
					Result = FTmp.Value;
			}
			return Result;
		}

		[System.Runtime.CompilerServices.SpecialName]
		private string get_FieldValue(string Name)
		{
			return GetFieldValue(Name);
		}
		
		/// <summary>
		/// Updates the first field of that name or adds a new one. ClearParams only affects an
		/// existing field, and a header is required.
		/// </summary>
		public void SetFieldValue(string Name, string Value, bool ClearParams)
		{
			var clearParams = ClearParams;
			TElMessageHeaderField FTmp = fHeader.GetField(Name, 0);
			if (FTmp != null)
			{
				FTmp.Value = Value;
				if (clearParams)
					FTmp.ClearParams();
			}
			else
				fHeader.SetField(Name, Value, 0, false);
		}
		
		/// <summary>
		/// Primary type taken from the full Content-Type value by GetContentTypePart. The Is* tests
		/// compare it with names such as "text" and "image".
		/// </summary>
		protected virtual string GetContentType()
		{
			string Result = __Global.GetContentTypePart(MetaClass.Instance.GetContentTypeForPart(this));
			return Result;
		}
		
		/// <summary>
		/// Keeps the current subtype when the field exists; otherwise creates the field with
		/// subtype "octet-stream". A header is required.
		/// </summary>
		public void SetContentType(string AValue, bool ClearParams = false)
		{
			TElMessageHeaderField FTmp = fHeader.GetField("Content-Type", 0);
			if (FTmp != null)
			{
				FTmp.Value = AValue + "/" + GetContentSubtype();
				if (ClearParams)
					FTmp.ClearParams();
			}
			else
				fHeader.SetField("Content-Type", AValue + "/" + "octet-stream", 0, false);
		}

		public string ContentType
		{
			get { return GetContentType(); }
		}
		
		protected virtual string GetContentSubtype()
		{
			string Result = __Global.GetContentSubTypePart(MetaClass.Instance.GetContentTypeForPart(this));
			return Result;
		}
		
		/// <summary>
		/// Keeps the current primary type when the field exists; otherwise primary type
		/// "application" is used.
		/// </summary>
		public void SetContentSubtype(string AValue, bool ClearParams = false)
		{
			TElMessageHeaderField FTmp = fHeader.GetField("Content-Type", 0);
			if (FTmp != null)
			{
				FTmp.Value = GetContentType() + "/" + AValue;
				if (ClearParams)
					FTmp.ClearParams();
			}
			else
				fHeader.SetField("Content-Type", "application/" + AValue, 0, false);
		}
		
		public string ContentSubtype
		{
			get {
				return GetContentSubtype();
			}
		}
		
		private string GetContentTransferEncoding()
		{
			string Result = this.get_FieldValue("Content-Transfer-Encoding");
			return Result;
		}
		
		public void SetContentTransferEncoding(string AValue, bool ClearParams = false)
		{
			SetFieldValue("Content-Transfer-Encoding", AValue, ClearParams);
		}
		
		public string ContentTransferEncoding
		{
			get {
				return GetContentTransferEncoding();
			}
		}
		
		private string GetContentID()
		{
			string Result = this.get_FieldValue("Content-ID");
			__Global.DeleteParentheses(ref Result);
			return Result;
		}
		
		/// <summary>
		/// A value that IsInParentheses rejects is wrapped in "&lt;" and "&gt;", so "abc" is stored
		/// as "&lt;abc&gt;".
		/// </summary>
		public void SetContentID(string AValue, bool ClearParams = false)
		{
			if (__Global.IsInParentheses(AValue))
				SetFieldValue("Content-ID", AValue, ClearParams);
			else
				SetFieldValue("Content-ID", "<" + AValue + ">", ClearParams);
		}
		
		public string ContentID
		{
			get {
				return GetContentID();
			}
		}
		
		private string GetContentDisposition()
		{
			string Result = this.get_FieldValue("Content-Disposition");
			return Result;
		}
		
		public void SetContentDisposition(string AValue, bool ClearParams = false)
		{
			SetFieldValue("Content-Disposition", AValue, ClearParams);
		}
		
		public string ContentDisposition
		{
			get {
				return GetContentDisposition();
			}
		}
		
		private string GetContentDescription()
		{
			string Result = this.get_FieldValue("Content-Description");
			return Result;
		}
		
		public void SetContentDescription(string AValue, bool ClearParams = false)
		{
			SetFieldValue("Content-Description", AValue, ClearParams);
		}
		
		public string ContentDescription
		{
			get {
				return GetContentDescription();
			}
		}
		
		/// <summary>
		/// Looks for a name in this order: the Content-Disposition filename parameter, the
		/// Content-Type name parameter, the last path segment of Content-Location, and finally
		/// Content-Description. Returns an empty string without a header.
		/// </summary>
		private string GetFileName()
		{
			TElMessageHeaderField FTmp;
			int idx;
			int idx2;
			string Result;
			if (fHeader == null)
			{
				Result = "";
				return Result;
			}

			FTmp = fHeader.GetField("Content-Disposition", 0);
			if (FTmp != null)
			{
				Result = FTmp.GetParamValue("filename");
				if (!string.IsNullOrEmpty(Result))
					return Result;
			}
			
			FTmp = fHeader.GetField("Content-Type", 0);
			if (FTmp != null)
			{
				Result = FTmp.GetParamValue("name");
				if (!string.IsNullOrEmpty(Result))
					return Result;
			}
			
			FTmp = this.GetHeaderContentLocationField();
			if (FTmp != null)
			{
				Result = FTmp.Value;
				if (!string.IsNullOrEmpty(Result))
				{
					// The later of the last "/" and the last "\\" marks where the final path
					// segment begins.
					idx = SBStrUtils.__Global.WidePosLast("/", Result);
					idx2 = SBStrUtils.__Global.WidePosLast("\\", Result);
					if (idx < idx2)
						idx = idx2;
					if (idx < 0)
						idx = 0;
					if (idx > 0)
					{
						int len = Result.Length;
						if (idx < len)
							Result = SBStrUtils.__Global.StringSubstring(Result, idx + 1, len - idx);
					}
					// Anything from a "?" on is cut off, so a query string does not end up in the
					// file name.
					idx = SBStrUtils.__Global.WidePosEx("?", Result, 0, -1);
					if (idx > 1)
						Result = SBStrUtils.__Global.StringSubstring(Result, 0, idx - 1);
					return Result;
				}
			}
			Result = this.GetContentDescription();
			return Result;
		}
		
		/// <summary>
		/// An existing Content-Disposition keeps its value and gets its filename parameter
		/// replaced, even by an empty name. Without that field, a non-empty name creates an
		/// "attachment" disposition carrying it.
		/// </summary>
		private void SetFileName(string FileName)
		{
			if (fHeader == null)
				return;

			TElMessageHeaderField FTmp = fHeader.GetField("Content-Disposition", 0);
			if (FTmp != null)
			{
				FTmp.DeleteParam("filename");
			}
			else
			{
				if (SBStrUtils.__Global.StringIsEmpty(FileName))
				{
					return;
				}
				FTmp = fHeader.SetField("Content-Disposition", "attachment", 0, false);
			}
			
			FTmp.AddParam("filename", FileName);
		}
		
		public string FileName
		{
			get {
				return GetFileName();
			}
			set {
				SetFileName(value);
			}
		}
		
		public virtual int GetDataSize(ref int Size)
		{
			int Result = 0;
			
			string _wsTmpData = null;
			
			// Returns the cached size unless it is unknown (negative) or the data is delayed. In
			// those cases the body is decoded into a null stream, which counts the bytes without
			// keeping them.
			if (FDataSize >= 0 ? fDelayedData : true)
			{
				
				Stream InpStream = null;
				SBMIMEStream.TNullMIMEStream TempStream = new SBMIMEStream.TNullMIMEStream(0);
				try
				{

					if (fStream != null)
						InpStream = fStream;
					else
					{
						// Without a source stream, FData is wrapped in a temporary memory stream
						// that the finally block frees.
						InpStream = new SBMIMEStream.TElMemoryMIMEStream();
						SBStreams.__Global.StreamWrite(InpStream, FData);
					}
					string wTmp = "";
					// GetConvertedData clears fDelayedData, so it is put back because only the
					// size was wanted. The measured size is then cached, and the return value is
					// fParsingResult.
					bool WasDelayed = fDelayedData;
					Result = GetConvertedData(fHeader, InpStream, fStreamPosBegin, fBodyLen, TempStream, ref wTmp, ref _wsTmpData, false, false, false);
					fDelayedData = WasDelayed;
					SBUtils.__Global.ReleaseString(ref _wsTmpData);
					FDataSize = (int) TempStream.Size; // to avoid addition conversion in future
					Size = FDataSize;
				}
				finally 
				{ 
					FreeObject(ref TempStream);
					if (fStream == null)
						FreeObject(ref InpStream);
				}
			}
			else
			{
				Size = FDataSize;
			}
			if (fParsingResult == 0)
				fParsingResult = Result;
			Result = fParsingResult;
			return Result;
		}
		
		public virtual int GetData(ref string wsData)
		{
			int Result;
			wsData = string.Empty;
			string PreparedText = string.Empty;
			Result = internalGetData(ref wsData, ref PreparedText, false);
			return Result;
		}
		
		public virtual int GetData(ref byte[] Buffer, ref int BufferSize)
		{
			int Result;
			string PreparedText = string.Empty;
			Result = internalGetData(ref Buffer, ref BufferSize, ref PreparedText, false);
			return Result;
		}
		
		/// <summary>
		/// Writes the decoded data at the stream's current position. Returns 3 for a null stream, 1
		/// when the position moved by fewer bytes than the buffer holds, and otherwise the result
		/// of GetData.
		/// </summary>
		public virtual int SaveDataToStream(Stream Stream)
		{
			bool SaveMode;
			int Size;
			byte[] BufferPtr = null;
			int Result;
			try
			{
				if (Stream == null)
				{
					Result = 3;
					return Result;
				}
			
				SaveMode = (fOptions & 2) == 2;
				fOptions |= 2; // for GetData reentrance;
				try
				{
					Size = 0;
					Result = GetData(ref BufferPtr, ref Size);
					
					if ((Result == 0) && (((BufferPtr == null) ? 0 : BufferPtr.Length) > 0))
					{
						Size = (int) Stream.Position;
						Stream.Write(BufferPtr, 0, BufferPtr.Length);
						Size = (int) (Stream.Position - Size);
						if (((BufferPtr == null) ? 0 : BufferPtr.Length) != Size)
							Result = 1;
					}
				}
				finally
				{
					// Restores the caller's option bit 2. If it was off, the bytes decoded for
					// this save are dropped.
					if (!SaveMode)
					{
						fOptions = (short) (fOptions & (~ 2));
						SBUtils.__Global.SetLength(ref FData, 0);
					}
				}
			}
			finally { BufferPtr = null;}
			return Result;
		}
		
		/// <summary>
		/// Returns 4 for an empty name or a file that cannot be created, unless the exception is
		/// rethrown by the default handler or by option bit 8. An existing file is truncated, and
		/// other readers may open it during the write.
		/// </summary>
		public virtual int SaveDataToFile(string wsFileName)
		{
			FileStream RStream;
			int Result = 4;
			
			
			if (string.IsNullOrEmpty(wsFileName))
				return Result;
			
			try
			{
				RStream = new FileStream(wsFileName, FileMode.Create, FileAccess.Write, FileShare.Read);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw ;
				if ((fOptions & 8) == 8)
					throw ;
				return Result;
			}
			
			try
			{
				Result = SaveDataToStream(RStream);
			}
			finally {
				FreeObject(ref RStream);
			}
			return Result;
		}

		/// <summary>
		/// Assigns a stream as a data.
		/// </summary>
		/// <param name="stream">The stream to set.</param>
		/// <param name="DataSize">The amount of data to read from the stream, starting from stream's current position. If
		/// set to a negative value, assigns from current position to the end of the stream.</param>
		/// <param name="bMakeCopy">The stream is copied, if set to <c>true</c>. Otherwise, TElMessage object holds
		/// the stream and reads its contents when required (to avoid loading the full contents of the stream
		/// into memory at once).</param>
		public virtual void SetData(Stream Stream, int DataSize = -1, bool bMakeCopy = false)
		{
			SBUtils.__Global.SetLength(ref FData, 0);
			FDataSize = 0;
			fDelayedData = false;

			fOptions |= 2;
			// Previous data is cleared and option bit 2 set before the null check, so a null
			// stream leaves an empty data set that is kept.
			if (Stream == null)
				return;

			if (DataSize < 0)
				DataSize = (int) (SBStreams.__Global.StreamSize(Stream) - SBStreams.__Global.StreamPosition(Stream));

			// Without a copy the stream is only referenced. With DisposeDataStream on, which is
			// the default, Clear and Destroy free it.
			if (!bMakeCopy)
			{
				fDataStream = Stream;
				FDataSize = DataSize;
			}
			else if (DataSize > 0)
			{
				// With a copy, FDataSize is how far the single Read call advanced the stream,
				// which can be less than DataSize, while FData keeps length DataSize.
				SBUtils.__Global.SetLength(ref FData, DataSize);
				FDataSize = (int) Stream.Position;
				Stream.Read(FData, 0, DataSize);
				FDataSize = (int) (Stream.Position - FDataSize);
			}
		}
		
		/// <summary>
		/// Stores the string's bytes from WideBytesOf. internalGetData turns FData back into a
		/// string with WideStringOf.
		/// </summary>
		public virtual void SetData(string wsData)
		{
			fOptions |= 2;
			FData = SBUtils.__Global.WideBytesOf(wsData);
			FDataSize = (FData == null) ? 0 : FData.Length;
			fDelayedData = false;
		}
		public virtual void SetData(byte[] Buffer, int Offset, int Count)
		{
			fOptions |= 2;
			SBUtils.__Global.SetLength(ref FData, 0);
			FDataSize = 0;
			fDelayedData = false;
			// A Count of 0, or a range past the end, leaves the data empty. With a 10-byte buffer,
			// Offset 2 and Count 8 copy 8 bytes, while Offset 3 and Count 8 fail because 11 > 10.
			// The whole buffer at Offset 0 is shared, not copied.
			if ((Count == 0) || ((Buffer == null) ? 0 : Buffer.Length) < (Offset + Count))
				return;
			
			if ((Offset == 0) && (Count == ((Buffer == null) ? 0 : Buffer.Length)))
				FData = Buffer;
			else
				FData = SBStrUtils.__Global.Copy(Buffer, Offset, Count);
			FDataSize = (FData == null) ? 0 : FData.Length;
		}
		
		protected virtual string GetCharset()
		{
			string Result = fBodyCharset;
			return Result;
		}
		protected virtual void SetCharset(string Charset)
		{
			fBodyCharset = Charset;
		}
		
		
		/// <summary>
		/// CharSet and BodyCharSet both read fBodyCharset. Setting CharSet changes the fallback
		/// charset for decoding text and overrides the Charset argument of Assemble.
		/// </summary>
		public string CharSet
		{
			get {
				return GetCharset();
			}
			set {
				SetCharset(value);
			}
		}
		
		protected virtual string GetHeaderCharset()
		{
			string Result = fHeaderCharset;
			return Result;
		}
		
		public string HeaderCharSet
		{
			get {
				return GetHeaderCharset();
			}
		}
		
		protected virtual string GetBodyCharset()
		{
			string Result = fBodyCharset;
			return Result;
		}
		
		public string BodyCharSet
		{
			get {
				return GetBodyCharset();
			}
		}
		
		/// <summary>
		/// A base part has no text, so this returns 0 with an empty string, and SetText does
		/// nothing.
		/// </summary>
		public virtual int GetText(ref string AText)
		{
			int Result = 0;
			AText = string.Empty;
			return Result;
		}
		
		public virtual void SetText(string AText)
		{
		}
		
		/// <summary>
		/// A base part has no children: counts are 0, the getters and AddPart return null, and
		/// DeletePart does nothing.
		/// </summary>
		protected internal virtual int GetPartsCount()
		{
			int Result = 0;
			return Result;
		}
		
		public int PartsCount
		{
			get {
				return GetPartsCount();
			}
		}
		
		public virtual TElMessagePart GetPart(int Index)
		{
			TElMessagePart Result = null;
			return Result;
		}
		
		public virtual TElMessagePart AddPart(TElMessagePart Part, bool bMakeCopy, int PartIndex = -1)
		{
			TElMessagePart Result = null;
			return Result;
		}

		/// <summary>
		/// Adds without copying at the default index and discards the result.
		/// </summary>
		public void AddPart(TElMessagePart Part)
		{
			AddPart(Part, false, -1);
		}
		
		public virtual void DeletePart(int Index, bool bDestroy = true)
		{
		}
		
		public virtual void DeletePart(TElMessagePart Part, bool bDestroy = true)
		{
		}
		
		protected virtual int GetAttachmentsCount()
		{
			int Result = 0;
			return Result;
		}
		
		public int AttachmentsCount
		{
			get {
				return GetAttachmentsCount();
			}
		}
		
		public virtual TElMessagePart GetAttachment(int Index)
		{
			TElMessagePart Result = null;
			return Result;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public TElMessagePart get_Attachments(int Index)
		{
			return GetAttachment(Index);
		}
		
		public TElMessagePartHandler MessagePartHandler
		{
			get {
				return fMessagePartHandler;
			}
			set {
				SetMessagePartHandler(value);
			}
		}
		
		public TElMessagePartHandler MessageBodyPartHandler
		{
			get {
				return fMessageBodyPartHandler;
			}
			set {
				SetMessageBodyPartHandler(value);
			}
		}
		
		public bool IsActivatedMessagePartHandler
		{
			get {
				return fIsActivatedMessagePartHandler;
			}
		}
		
		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		
		//--------------------------------------------------------------------------------
		
		public class MetaClass
		{
			
			/// <summary>
			/// Single shared instance created by the static constructor. The static helpers of
			/// TElMessagePart all go through it.
			/// </summary>
			public static readonly MetaClass Instance;

			protected MetaClass()
			{
			}
			
			static MetaClass()
			{
				
				Instance = new MetaClass();
				
			}
			
			public virtual System.Type ActualType()
			{
				return typeof(TElMessagePart);
			}
			
			/// <summary>
			/// Full Content-Type field value, or empty when the part, its header or the field is
			/// missing.
			/// </summary>
			protected internal virtual string GetContentTypeForPart(TElMessagePart MsgPart)
			{
				string wsTmp = string.Empty;

				if (MsgPart == null || MsgPart.Header == null)
					return wsTmp;
				
				TElMessageHeaderField FTmp = MsgPart.Header.GetField("Content-Type", 0);
				if (FTmp != null)
					wsTmp = FTmp.Value;
				return wsTmp;
			}
			
			/// <summary>
			/// Scans Source from its position for the boundary line through a 65536-byte buffer. On
			/// success it returns whether the closing form with two trailing dashes was found, sets
			/// BoundaryLen to the length of the delimiter line counted from the match, and leaves
			/// Source just past that line. A boundary of 4 characters or fewer, or one never found,
			/// leaves Source at the end with BoundaryLen 0.
			/// </summary>
			protected internal virtual bool FindBoundaryValue(Stream Source, string Boundary, bool IgnoreCase, out int BoundaryLen)
			{
				byte[] Src = null;
				byte[] Bnd;
				int Last, Pos, FindRes;
				string wsTmp;
				bool Ending = false;

				BoundaryLen = 0;
				bool IsEnding = false;
				if (((Boundary == null) ? 0 : Boundary.Length) <= 4)
				{
					SBMIMEStream.__Global.SeekStreamToEnd(Source);
					return Ending;
				}
				
				// Extract Boundary value
				wsTmp = SBStrUtils.__Global.StringSubstring(Boundary, 1); // Delete "-" at the Start
				Bnd = SBUtils.__Global.BytesOfString(wsTmp);
				BoundaryLen = (Bnd == null) ? 0 : Bnd.Length;
				SBUtils.__Global.ReleaseString(ref wsTmp);
				// The buffer is seeded with CR LF, and data read from Source goes in from index 2
				// on. The buffer end Pos therefore lines up with the current stream position,
				// which the relative seeks below rely on.
				SBUtils.__Global.SetLength(ref Src, 65536);
				
				// This Scheme uses a purely buffered approach.
				// We read Body in Portions from Stream
				Src[0] = 13;
				Src[1] = 10;
				Pos = 2;
				Last = 1;
				while (true)
				{
					// At end of stream, a scan that found no closing delimiter reports BoundaryLen
					// 0, and a closing one gets two bytes added.
					int ToRead = Source.Read(Src, Pos, 65536 - Pos);
					if (ToRead == 0)
					{
						// EOF
						if (!Ending)
							BoundaryLen = 0;
						else if (IsEnding)
							BoundaryLen = BoundaryLen + 2;
						break;
					}
					Pos += ToRead;
					// Only positions that leave room for a whole boundary before Pos are searched;
					// the rest waits for the next read.
					while (Last < (Pos - BoundaryLen))
					{
						// Last + BoundaryLen < Pos
						Ending = false;
						FindRes = __Global.ArrayIndexOf(Src, Bnd, Last, Pos - Last, IgnoreCase);

						if (FindRes < 0)
						{
							// With no match, scanning skips ahead but keeps the last BoundaryLen -
							// 1 bytes, so a boundary split across reads can still be found.
							Last = (Pos - BoundaryLen + 1);
							continue;
						}

						Last = FindRes;
						FindRes += BoundaryLen;

						// do not split --boundaryNewLine and --boundary--NewLine
						if (FindRes + 1 >= Pos)
							break;
						// Trim LWS
						if (Src[FindRes] == 0x2d)
						{
							if (FindRes + 1 >= Pos)
								break;
							// Two dashes right after the boundary mark the closing delimiter; they
							// are skipped and flagged.
							if (Src[FindRes + 1] == 0x2d)
							{
								FindRes = FindRes + 2;
								Ending = true;
								IsEnding = true;
							}
						}
						// Spaces and tabs after the boundary are skipped before the line break is
						// checked.
						while (FindRes < Pos)
						{
							if ((Src[FindRes] == 0x09) || (Src[FindRes] == 0x20))
								FindRes++;
							else
								break;
						}
						// A closing delimiter that runs exactly to the buffer end is measured from
						// the match, plus one byte when a CR comes right before the match.
						if (Ending && Pos == FindRes)
						{
							BoundaryLen = FindRes - Last;
							// Delete Last CRLF
							if (Last > 0)
								if (Src[Last-1] == 13)
									// Delete CRLF
									BoundaryLen++;
							break;
						}
						if (Pos - FindRes < 1)
							break;
						// A bare LF is accepted as the line end. For a match at index 10 with the
						// LF at 16, BoundaryLen becomes 16 - 10 + 1 = 7, and Source moves back so
						// reading resumes at buffer index 17.
						if (Src[FindRes] == 0x0a)
						{
							// Using the only LF. Hack
							BoundaryLen = (FindRes - Last + 1);
							Source.Seek(- (Pos - FindRes - 1), SeekOrigin.Current);
							SBUtils.__Global.ReleaseArray(ref Src);
							SBUtils.__Global.ReleaseArray(ref Bnd);
							return Ending;
						}
						else
							if (Src[FindRes] == 0x0d)
						{
							// With CR at 16 and LF at 17, the same match gives 16 - 10 + 3 = 9,
							// and reading resumes at index 18.
							if (Pos - FindRes < 2)
								break;
							if (Src[FindRes + 1] == 0x0a)
							{
								BoundaryLen = (FindRes - Last + 3);
								Source.Seek(- (Pos - FindRes - 2), SeekOrigin.Current);
								SBUtils.__Global.ReleaseArray(ref Src);
								SBUtils.__Global.ReleaseArray(ref Bnd);
								return Ending;
							}
						}
						Last++;
					}
					
					// When fewer than 6553 bytes are free, the last BoundaryLen bytes move to the
					// front and scanning restarts there, keeping a partial match for the next
					// read.
					if ((65536 - Pos) < 6553)
					{
						// Too little room for a new read...
						SBUtils.__Global.SBMove(Src, Pos - BoundaryLen, Src, 0, BoundaryLen);
						Last = 0;
						Pos = BoundaryLen;
					}
				}
				
				SBUtils.__Global.ReleaseArray(ref Src);
				SBUtils.__Global.ReleaseArray(ref Bnd);
				return Ending;
			}
			
			/// <summary>
			/// Chooses the part class for a parsed header. The first registered handler class that
			/// supports the Content-Type is instantiated. Multipart content then gives
			/// TElMultiPartList, non-attachment text/plain gives TElPlainTextPart, and anything
			/// else gives a plain part, which receives the handler. Without a matching handler the
			/// choice goes by type: multipart with a boundary, attachment, the four XML types,
			/// other text, or generic.
			/// </summary>
			public virtual TElMessagePart CreatePartForHeader(TElMessageHeader Header, TElMessage AMessage, TElMessagePart AParent = null)
			{
				TElMessageHeaderField FTmp;
				string wsTmp = null;
				string CT;
				int I;
				TElMessagePartHandler.MetaClass hClass;
				TElMessagePartHandler hElement;
				TElMessagePart Result = null;
				hElement = null;
				object Data;
				try 
				{
					SBUtils.__Global.SetLength(ref wsTmp, 0);
					FTmp = Header.GetField("Content-Type", 0);
					
					if (FTmp != null)
					{
						CT = FTmp.Value;
						
						for (I = 0; I <= (__Global.RegisteredMessagePartHandlers.GetHandlersCount() - 1); I++)
						{
							hClass = __Global.RegisteredMessagePartHandlers.GetHandlerClass(I);
							if (hClass.IsSupportedThisContentType(CT, FTmp, Header))
							{
								hElement = hClass.@new(null) as TElMessagePartHandler;
								break;
							}
						}
						if (hElement != null)
						{
							if (TElMessagePartHandler.MetaClass.Instance.IsMultipart(CT, FTmp, Header))
								Result = new TElMultiPartList(AMessage, AParent);
							else if (TElMessagePartHandler.MetaClass.Instance.IsTextPlain(CT, FTmp, Header) && ! __Global.IsAttachmentHeader(Header))
								Result = new TElPlainTextPart(AMessage, AParent);
							else
								Result = new TElMessagePart(AMessage, AParent);
							hElement.fElMessagePart = Result;
						}
						if (Result == null)
						{
							CT = __Global.GetContentTypePart(FTmp.Value);
							if (__Global.WideSameText(CT, "multipart"))
							{
								wsTmp = __Global.GetBoundaryFromHeader(Header);
								if (string.IsNullOrEmpty(wsTmp))
									Result = new TElMessagePart(AMessage, AParent);
								else
									Result = new TElMultiPartList(AMessage, AParent);
							}
							else if (__Global.IsAttachmentHeader(Header))
								Result = new TElMessagePart(AMessage, AParent);
							else
								if (__Global.WideSameText(FTmp.Value, "text/xml") || 
									__Global.WideSameText(FTmp.Value, "application/xml") || 
									__Global.WideSameText(FTmp.Value, "text/xml-external-parsed-entity") || 
									__Global.WideSameText(FTmp.Value, "application/xml-external-parsed-entity"))
								Result = new TElXmlPart(AMessage, AParent);
							else if (__Global.WideSameText(CT, "text"))
								Result = new TElPlainTextPart(AMessage, AParent);
							else
								Result = new TElMessagePart(AMessage, AParent);
						}
						if (hElement != null)
						{
							((TElMessagePart) Result).fMessagePartHandler = (TElMessagePartHandler) hElement;
							hElement = null;
						}
					}
					else
					{
						// Without Content-Type, the message's default content type decides, or
						// "text/plain" when there is no message. Attachments still get a generic
						// part.
						if (AMessage != null)
							CT = AMessage.FDefaultContentType;
						else
							CT = "text/plain";
						{
							if (__Global.IsAttachmentHeader(Header))
								Result = new TElMessagePart(AMessage, AParent);
							else if (__Global.WideSameText(CT, "text/plain"))
								Result = new TElPlainTextPart(AMessage, AParent);
							else
								if (__Global.WideSameText(CT, "text/xml") || 
									__Global.WideSameText(CT, "application/xml") || 
									__Global.WideSameText(CT, "text/xml-external-parsed-entity") || 
									__Global.WideSameText(CT, "application/xml-external-parsed-entity"))
								Result = new TElXmlPart(AMessage, AParent);
							else
								Result = new TElMessagePart(AMessage, AParent);
						}
					}
					// The handler reference was cleared when it moved into the part, so only a
					// handler left unused is freed here.
					Data = hElement;
					SBUtils.__Global.FreeAndNil(ref Data);
					hElement = (TElMessagePartHandler) Data;
				}
				catch (Exception E)
				{
					// Errors are swallowed and null returned after freeing any created handler.
					// They are rethrown when the default exception handler asks for it, or when
					// option bit 8 is set on the parent or the message.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
						throw ;
					Data = hElement;
					SBUtils.__Global.FreeAndNil(ref Data);
					hElement = (TElMessagePartHandler) Data;
					Result = null;
					
					if (((AParent != null) && (AParent.fOptions & 8) == 8) || ((AMessage != null) && (AMessage.fOptions & 8) == 8))
						throw ;
				}

				return Result;
			}
			
			public virtual object @new()
			{
				return new TElMessagePart();
			}
			
			public virtual object @new(TElMessage AMessage, TElMessagePart AParent)
			{
				return new TElMessagePart(AMessage, AParent);
			}
		}

		#region Impl

		/// <summary>
		/// Working state shared by internalAssemble, AssembleHeader and AssembleBody. It is a
		/// struct, so it is passed by ref for changes such as bHeaderChanged and the encoder fields
		/// to reach the caller.
		/// </summary>
		private struct AssembleState
		{
			public bool bIsHandled;
			public TElMessagePart Part;
			public SBMIMEStream.TAnsiStringMIMEStream smDestination;
			public string ActualCharset;
			public TElHeaderEncoding HeaderEncoding;
			public string BodyEncoding;
			public string AttachEncoding;
			public bool bStopAssemble;
			/// <summary>
			/// Set by AssembleBody when it rewrites the transfer encoding or the charset. On the
			/// rerun it stops AssembleHeader from picking those values again.
			/// </summary>
			public bool bHeaderChanged;
			public bool bAssembleSource;
			public string sEncoding;
			public byte[] sTmp;
			public int rTmp;
			/// <summary>
			/// 0 when data to encode is at hand and 1 when the body must come from existing
			/// content; set by internalAssemble.
			/// </summary>
			public int iAssembleLevel;
			public string origEncoding;

			public SBMIMEEnc.TElMimeEncodingStream smMimeEnc;
			public TElConverter Conv;

			public SBMIMEStream.TAnsiStringMIMEStream smOut;

			public int iDataLen;
			public SBMIMEStream.TAnsiStringMIMEStream smInp;
			public bool bDataIsText;
			public string AText;
			public int iPos;
			public SBMIMEStream.TAnsiStringMIMEStream refDataStream;
			public TElDataEnc DataEnc;
			public string wStr;
		}

		/// <summary>
		/// Writes the header into smDestination. Unless the part handler's astHeaderBefore call
		/// handles it, the charset and transfer encoding are settled on the first pass, the header
		/// is assembled and a CRLF is appended. StopAssemble from astHeaderBefore ends the method
		/// at once; otherwise astHeaderAfter runs.
		/// </summary>
		private static void AssembleHeader(ref AssembleState a, ref int Result)
		{
			a.bIsHandled = false;

			if (a.Part.fMessagePartHandler != null)
			{
				Result = a.Part.fMessagePartHandler.OnAssemble(a.smDestination, a.ActualCharset, a.HeaderEncoding, a.BodyEncoding, a.AttachEncoding, TElOnAssembleState.astHeaderBefore, -1, string.Empty, ref a.bIsHandled, ref a.bStopAssemble);
				if (a.bStopAssemble)
				{
					return;
				}
			}
			

			if (!a.bIsHandled)
			{
				
				if (!a.bHeaderChanged)
				{
					// Text parts get the output charset as their charset parameter, while
					// attachments have theirs removed.
					if (!string.IsNullOrEmpty(a.ActualCharset) && !a.bAssembleSource)
					{
						TElMessageHeaderField FTmp = a.Part.Header.GetField("Content-Type", 0);
						if (FTmp != null)
						{
							if (!a.Part.IsAttachment())
							{
								FTmp.SetParamValue("charset", a.ActualCharset);
							}
							else
							{
								FTmp.DeleteParam("charset");
							}
						}
					}
					
					// A missing transfer encoding comes from BodyEncoding, or from AttachEncoding
					// for attachments and for parts that are neither text nor message.
					a.sEncoding = a.Part.ContentTransferEncoding;
					if (SBStrUtils.__Global.StringIsEmpty(a.sEncoding))
					{
						a.sEncoding = a.BodyEncoding;
						if (a.Part.IsAttachment() || (!a.Part.IsText() && !a.Part.IsMessage()))
							a.sEncoding = a.AttachEncoding;
						if (!string.IsNullOrEmpty(a.sEncoding))
							a.Part.SetContentTransferEncoding(a.sEncoding, false);
					}
				}
				
				a.sTmp = SBUtils.__Global.EmptyAnsiString();
				
				a.rTmp = a.Part.fHeader.Assemble(ref a.sTmp, a.ActualCharset, a.HeaderEncoding, a.Part.fMessagePartHandler);
				
				if (Result == 0)
					Result = a.rTmp;
				if(((a.sTmp == null) ? 0 : a.sTmp.Length) > 0)
					a.sTmp = SBStrUtils.__Global.SBConcatAnsiStrings(a.sTmp, SBConstants.__Global.CRLFByteArray);

				// At level 1 a further CRLF is added unless the header bytes already end with CR
				// LF CR LF.
				if ((a.iAssembleLevel != 0)
					&& (!SBUtils.__Global.ArrayEndsWith(SBUtils.__Global.BytesOfAnsiString(a.sTmp), SBConstants.__Global.CRLFCRLFByteArray)))
				{
					a.sTmp = SBStrUtils.__Global.SBConcatAnsiStrings(a.sTmp, SBConstants.__Global.CRLFByteArray);
				}

				SBMIMEStream.__Global.WriteStringToStream(a.sTmp, a.smDestination, 0, -1);
				SBUtils.__Global.ReleaseString(ref a.sTmp);
			}
			
			if (a.Part.fMessagePartHandler != null)
			{
				a.bIsHandled = false;
				Result = a.Part.fMessagePartHandler.OnAssemble(a.smDestination, a.ActualCharset, a.HeaderEncoding, a.BodyEncoding, a.AttachEncoding, TElOnAssembleState.astHeaderAfter, -1, "", ref a.bIsHandled, ref a.bStopAssemble);
			}
		}

		/// <summary>
		/// Writes the body into smDestination after the header. Unless a handler takes over, data
		/// is gathered and converted from UTF-16 to the output charset when it is text. It is then
		/// written through the encoder for the transfer encoding; if that changes the header, the
		/// header is written again first.
		/// </summary>
		private static void AssembleBody(ref AssembleState a, ref int Result)
		{
			byte[] PtrData = null;
			string AttachCharSet = null;
			
			try
			{
				a.bIsHandled = false;
				if (a.Part.fMessagePartHandler != null)
				{
					Result = a.Part.fMessagePartHandler.OnAssemble(a.smDestination, a.ActualCharset, a.HeaderEncoding, a.BodyEncoding, a.AttachEncoding, TElOnAssembleState.astBodyBefore, -1, string.Empty, ref a.bIsHandled, ref a.bStopAssemble);
					if (a.bStopAssemble)
					{
						return;
					}					
				}

				if (!a.bIsHandled)
				{
					a.sEncoding = a.Part.ContentTransferEncoding;
					if (SBStrUtils.__Global.StringIsEmpty(a.sEncoding))
					{
						a.sEncoding = a.BodyEncoding;
						if (a.Part.IsAttachment() || (!a.Part.IsText() && !a.Part.IsMessage()))
							a.sEncoding = a.AttachEncoding;
						if (!string.IsNullOrEmpty(a.sEncoding))
							a.Part.SetContentTransferEncoding(a.sEncoding, false);
					}
					
					// Encoding happens at level 0, or at level 1 when a transfer encoding is
					// known. Otherwise the stored source body is copied unchanged.
					if ((a.iAssembleLevel == 0) || ((!string.IsNullOrEmpty(a.sEncoding))))
					{
						// At level 1 the original encoding is put back while the current data is
						// read through GetText or Data, and then the new encoding is set again.
						if (a.iAssembleLevel == 1)
						{
							a.Part.SetContentTransferEncoding(a.origEncoding, false);
							if (a.Part.IsText())
							{
								string wTmp = "";
								Result = a.Part.GetText(ref wTmp);
								PtrData = (byte[]) SBUtils.__Global.WideBytesOf(wTmp);
							}
							else
								PtrData = a.Part.Data;
							a.Part.SetContentTransferEncoding(a.sEncoding, false);
						}
						else
							PtrData = a.Part.FData;
						
						// Delayed data in FData is still in its transfer encoding, so the else
						// branch writes it unchanged.
						if (!a.Part.fDelayedData)
						{
							
							a.smMimeEnc = null;
							a.Conv = null;
							a.smOut = null;

							a.iDataLen = 0;
							
							a.smInp = new SBMIMEStream.TAnsiStringMIMEStream();
							try
							{
								// Input priority is FData as UTF-16 text when bDataIsText, then
								// AText, then nothing when FDataSize is 0 or less, then FData as
								// binary. Last comes the data stream, read from its current
								// position, which is restored afterwards.
								if ((a.bDataIsText) && (a.Part.FDataSize >= 0))
								{
									// Data Preparation stage
									a.smInp.Memory = PtrData;
									a.iDataLen = a.Part.FDataSize;

								}
								else
								{
									if (!string.IsNullOrEmpty(a.AText))
									{
										a.bDataIsText = true;
										a.smInp.Capacity = a.AText.Length * 2; // Assume that memory always contain a wide data
										SBMIMEStream.__Global.WriteWideStringToStream(a.AText, a.smInp);
										a.smInp.Position = 0;
									}
									else if (a.Part.FDataSize <= 0)
									{
										a.iDataLen = 0;
										a.bDataIsText = false;
									}
									else if (((PtrData == null) ? 0 : PtrData.Length) > 0)
									{
										a.smInp.Memory = PtrData;
										a.iDataLen = a.Part.FDataSize;
										a.bDataIsText = false;
									}
									else
									{
										a.iPos = (int) a.Part.fDataStream.Position;
										try
										{
											a.smInp.Capacity = a.Part.FDataSize;
											if (a.Part.FDataSize > 0)
												SBMIMEStream.__Global.WriteStreamToStream(a.Part.fDataStream, a.smInp, a.Part.FDataSize);
											a.smInp.Position = 0;
											a.iDataLen = (int) a.smInp.Size;
										}
										finally { a.Part.fDataStream.Position = a.iPos;}

										a.bDataIsText = false;
									}
								}
								
								// Text is converted from UTF-16 to the output charset, or
								// "us-ascii" when there is none, and a failed conversion sets
								// Result to 1. Binary data of a text part keeps the charset
								// already in its Content-Type.
								if (a.bDataIsText)
								{
									if (!SBStrUtils.__Global.StringIsEmpty(a.ActualCharset))
										AttachCharSet = a.ActualCharset;
									else
										AttachCharSet = "us-ascii";
									a.Conv = new TElConverter("utf-16", AttachCharSet);
									try
									{
										// The output is pre-sized at half the input, one byte per
										// UTF-16 unit, so 200 input bytes reserve 100.
										a.smOut = new SBMIMEStream.TAnsiStringMIMEStream(a.smInp.Size / 2);
										if (!a.Conv.Convert(a.smInp, a.smOut, (short) 0, 0))
										{
											Result = 1;
										}
									}
									finally { FreeObject(ref a.Conv);}

									a.iDataLen = (int) a.smOut.Size;
									a.smOut.Position = 0;
									a.refDataStream = a.smOut;
								}
								else
								{
									if (a.Part.IsText())
									{
										AttachCharSet = a.Part.GetCharsetContentTypeField();
									}
									a.refDataStream = a.smInp;
								}
								
								// With no encoding given, text is autodetected and anything else
								// gets base64. base64, quoted-printable, 8bit and 7bit map
								// directly, and any other name, "binary" included, is
								// autodetected.
								if (string.IsNullOrEmpty(a.sEncoding))
								{
									if (a.Part.IsText() || SBStrUtils.__Global.SameText(a.Part.GetContentType(), "text"))
										a.DataEnc = __Global.AutodetectEnc(a.refDataStream.Memory, a.iDataLen);
									else
										a.DataEnc = TElDataEnc.deBase64;
								}
								else if (SBStrUtils.__Global.CompareText(a.sEncoding, "base64") == 0)
									a.DataEnc = TElDataEnc.deBase64;
								else if (SBStrUtils.__Global.CompareText(a.sEncoding, "quoted-printable") == 0)
									a.DataEnc = TElDataEnc.deQuotedPrintable;
								else if (SBStrUtils.__Global.CompareText(a.sEncoding, "8bit") == 0)
									a.DataEnc = TElDataEnc.de8Bit;
								else if (SBStrUtils.__Global.CompareText(a.sEncoding, "7bit") == 0)
									a.DataEnc = TElDataEnc.de7Bit;
								else
									a.DataEnc = __Global.AutodetectEnc(a.refDataStream.Memory, a.iDataLen);
									
								a.wStr = "";
								// Any DataEnc other than 7bit, 8bit and base64 is written as
								// quoted-printable.
								switch (a.DataEnc)
								{
									case TElDataEnc.de7Bit:
										a.smMimeEnc = new SBMIMEEnc.TEl7BitStream(a.smDestination, -1, 0);
										if (a.Part.fMessage != null)
										{

											SBMIMEEnc.TEl7BitStream tmp3 = (SBMIMEEnc.TEl7BitStream) a.smMimeEnc;
											tmp3.Passthrough = ((a.Part.fMessage.FExtendedOptions & 1) == 1);
										}

										break;

									case TElDataEnc.de8Bit:
										a.smMimeEnc = new SBMIMEEnc.TEl8BitStream(a.smDestination, -1, 0);
										break;

									case TElDataEnc.deBase64:
										a.smMimeEnc = new SBMIMEEnc.TElBase64Stream(a.smDestination, -1, 0);										
										break;

									default:
										a.smMimeEnc = new SBMIMEEnc.TElQuotedPrintableStream(a.smDestination, -1, 0);

										break;
								}
								
								try
								{
									// The encoder's own name becomes the transfer encoding. A
									// change to it, or to the charset parameter of a text part,
									// forces the header to be rebuilt.
									a.sEncoding = SBStrUtils.__Global.StringToLower(((SBMIMEEnc.TElMimeEncodingStream.MetaClass) a.smMimeEnc.GetMetaClass()).GetEncodingName());
									if (!SBStrUtils.__Global.StringEquals(a.sEncoding, a.Part.GetContentTransferEncoding(), true))
									{
										a.Part.SetContentTransferEncoding(a.sEncoding, false);
										a.bHeaderChanged = true;
									}
									if ((a.Part.IsText()) && (a.Part.GetCharsetContentTypeField() != AttachCharSet))
									{
										a.Part.SetCharsetContentTypeField(AttachCharSet);
										a.bHeaderChanged = true;
									}

									// Clearing smDestination discards everything written so far,
									// including the header, before AssembleHeader writes it again
									// with the new values.
									if (a.bHeaderChanged)
									{
										a.smDestination.Clear(a.smDestination.Capacity);
										AssembleHeader(ref a, ref Result);
										if (a.bStopAssemble)
											return;
									}

									SBStreams.__Global.StreamWrite(a.smMimeEnc, a.refDataStream.Memory, 0, (int) a.refDataStream.Size);
									
									a.smMimeEnc.Flush();
								}
								finally { FreeObject(ref a.smMimeEnc);}

								// Base64 output is followed by a CRLF.
								if (a.DataEnc == TElDataEnc.deBase64)
								{
									SBMIMEStream.__Global.WriteStringToStream(SBConstants.__Global.CRLFByteArray, a.smDestination, 0, -1);
								}
							}
							finally
							{
								FreeObject(ref a.smInp);
								FreeObject(ref a.smOut);
								FreeObject(ref a.Conv);
								FreeObject(ref a.smMimeEnc);
							}
						}
						else
							a.smDestination.Write(a.Part.FData, 0, (a.Part.FData == null) ? 0 : a.Part.FData.Length);
					}
					else if (a.Part.fStream != null)
					{
						// With no data and no encoding, the original body bytes are copied from
						// the source stream, provided the body is non-empty and the stream still
						// has bytes.
						a.Part.fStream.Position = a.Part.fStreamPosBegin;
						if (a.Part.fBodyLen > 0 && a.Part.fStream.Length - a.Part.fStream.Position > 0)
						{
							SBMIMEStream.__Global.WriteStreamToStream(a.Part.fStream, a.smDestination, a.Part.fBodyLen);
						}
					}
					// The body handler's astBodyAfter runs only when the body was not handled; the
					// part handler's astBodyAfter follows it.
					if (a.Part.fMessageBodyPartHandler != null)
					{
						a.bIsHandled = false;
						Result = a.Part.fMessageBodyPartHandler.OnAssemble(a.smDestination, a.ActualCharset, a.HeaderEncoding, a.BodyEncoding, a.AttachEncoding, TElOnAssembleState.astBodyAfter, -1, string.Empty, ref a.bIsHandled, ref a.bStopAssemble);
					}
				}
				
				if (a.Part.fMessagePartHandler != null)
				{
					a.bIsHandled = false;
					Result = a.Part.fMessagePartHandler.OnAssemble(a.smDestination, a.ActualCharset, a.HeaderEncoding, a.BodyEncoding, a.AttachEncoding, TElOnAssembleState.astBodyAfter, -1, string.Empty, ref a.bIsHandled, ref a.bStopAssemble);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref PtrData);
			}
		}

		#endregion

	}
	
}
