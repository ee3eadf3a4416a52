/*
 * Keeps the child parts of a multipart MIME body and converts between them and a byte stream.
 * Parse reads the sub-parts one after another, using the metaclass's FindBoundaryValue to find
 * each boundary. It reads each sub-part's header, lets CreatePartForHeader pick the part object,
 * and has that object parse its own body up to the next boundary. Assemble works the other way:
 * into a temporary memory stream it writes the header, an optional preamble, "--boundary" lines
 * around each child's own output and a closing "--boundary--", and it copies that buffer to the
 * destination only if nothing failed. A MessagePartHandler, when present, is called at every stage
 * and can skip the stage's default output or stop assembly. The children in fParts belong to this
 * object: Clear, Destroy and DeletePart with bDestroy free them.
 */
using System;
using System.IO;
using System.Text;

using SBUtils;
using SBConstants;
using SBLists;
using SBMIMEStream;
using SBStrUtils;
using SBStreams;
using SBBaseClasses;

namespace SBMIME
{
	/// <summary>
	/// This class implements the part of the message - multipart.
	/// </summary>
	public class TElMultiPartList : TElMessagePart 
	{
		#region Internal variables and internal method
		/// <summary>
		/// Child parts, each a TElMessagePart. The list holds owned objects: Clear, Destroy and
		/// DeletePart(bDestroy) free them, so a part must not be kept in two lists at once unless
		/// it is copied.
		/// </summary>
		protected internal ArrayList fParts;
		#endregion
		
		#region Internal method
		/// <summary>
		/// Copies base parameters from this object into Part, then appends a clone of each child of
		/// this object to Part.fParts. Returns false if the base copy fails or any clone comes back
		/// null. Clones already appended stay in Part, and children already in Part are kept.
		/// </summary>
		protected internal bool /* bool */ CopyParam(TElMultiPartList /* class SBMIME.TElMultiPartList */ Part) 
		{
			int i;
			TElMessagePart TempPart;
			bool /* bool */ result = base.CopyParam(Part);
			if (!result) 
				return result;
			
			// Last index for the do-while loop. With an empty list LV0 is -1, so the guard skips
			// the body. With 3 parts the loop runs for i = 0, 1, 2 and stops when i reaches 3.
			int LV0 = fParts.Count - 1;
			i = 0;
			if (i <= LV0)
				do 
				{
					TempPart = fParts[i] as TElMessagePart;
					// A null clone aborts the whole copy with false, so Clone then discards the
					// partial result.
					TempPart = TempPart.Clone();
					if (TempPart == null)
					{
						result = false;
						return result;
					}
					
					Part.fParts.Add(TempPart);
					
					i++;
				} while (i != LV0 + 1);
			return result;
		}

		#endregion
		
		/// <summary>
		/// Creates an instance of this class.
		/// </summary>
		public TElMultiPartList()
		{
			TElMultiPartList LV0 = this;
			// The list is created before the content type is set, so every later member can rely
			// on fParts being non-null until Destroy.
			fParts = new ArrayList();

			// A new multipart defaults to multipart/mixed. The second argument is passed through
			// to the base setters unchanged.
			LV0.SetContentType("multipart", true);
			LV0.SetContentSubtype("mixed", true);
		}

		/// <summary>
		/// Creates an instance of this class.
		/// </summary>
		/// <param name="AMessage">Reference to the instance of the <see cref="TElMessage"/> class.</param>
		/// <param name="AParent">Reference to the parent <see cref="TElMessagePart"/>.</param>
		public TElMultiPartList(TElMessage AMessage, TElMessagePart AParent = null) : this()
		{
			TElMultiPartList LV0 = this;
			// Chained after the default constructor, so the list and content type already exist
			// when the message and parent are attached.
			LV0.InitMessageAndParent(AMessage, AParent);
		}

		/// <summary>
		/// Destroy an instance of this class.
		/// </summary>
		public override void Destroy()
		{
			// Children are freed by Clear before the list itself is released, and only then does
			// the base class tear down the header and the rest.
			Clear();
			object o = fParts;
			SBUtils.__Global.FreeAndNil(ref o);
			fParts = (ArrayList)o;
			base.Destroy();
		}

		public override void Assign(TElMessagePart Source)
		{
			TElMultiPartList LV0 = this;
			// Only a multipart source goes through CopyParam. Clear runs first so that appended
			// clones do not mix with old children. Any other source is handled entirely by the
			// base class.
			if (Source.IsMultipart())
			{
				Clear();
				LV0.CopyParam((TElMultiPartList)Source);
			}
			else
				base.Assign(Source);
		}

		/// <summary>
		/// Clears the part.
		/// </summary>
		public override void Clear()
		{
			int i;
			TElMessagePart TempPart;

			// Guarded so that Clear does nothing to the list once Destroy has released fParts.
			if (fParts != null)
			{
				int LV0 = fParts.Count - 1;
				i = 0;
				if (i <= LV0)
					do
					{
						TempPart = fParts[i] as TElMessagePart;
						// The slot is nulled before the child is freed, so the list never holds a
						// freed object. The list is then emptied after the loop.
						fParts[i] = null;
						object o = TempPart;
						SBUtils.__Global.FreeAndNil(ref o);
						TempPart = (TElMessagePart)o;
						
						i++;
					} while (i != LV0 + 1);

				fParts.Clear();
			}

			base.Clear();
		}

		public override TElMessagePart Clone()
		{
			TElMessagePart Result;

			TElMultiPartList LV0 = this;
			// The copy is bound to the same message and parent as this object. If CopyParam fails,
			// the half-built copy is passed through FreeAndNil and whatever that leaves is
			// returned.
			Result = new TElMultiPartList(fMessage, fParent);
			if (!LV0.CopyParam(Result as TElMultiPartList))
			{
				object o0 = Result; SBUtils.__Global.FreeAndNil(ref o0); Result = (TElMessagePart)o0;
			}
			return Result;
		}

		/// <summary>
		/// Parses the message.
		/// </summary>
		public override int Parse(TElMessageHeader AHeader, Stream Source, string Boundary, string HeaderCharset, string BodyCharset, short AOptions, bool IgnoreHeaderNativeCharset, bool IgnoreBodyNativeCharset, bool bActivatePartHandlers)
		{
			TElMultiPartList LV0 = this;
			string S;
			TElMessagePart LastStreamedAt;
			TElMessagePart TempPart;
			int IntResult = 0;
			int TempPosition1, TempPosition2;
			TElMessageHeader TempHeader;
			int LastStreamPos;
			bool StreamFromStart = false, UnusedPart = false, FullMultipart = false;
			long CurPos;
			string Charset;
			
			// Old children are dropped. The previous header is freed and replaced by AHeader,
			// which this object now owns.
			Clear();
			SetOptions(AOptions);
			object o = fHeader;
			SBUtils.__Global.FreeAndNil(ref o);
			fHeader = (TElMessageHeader)o;
			fHeader = AHeader;
			fHeaderCharset = HeaderCharset;
			fBodyCharset = BodyCharset;
			fIgnoreHeaderNativeCharset = IgnoreHeaderNativeCharset;
			fIgnoreBodyNativeCharset = IgnoreBodyNativeCharset;

			// S is the boundary that separates this multipart's own children. The Boundary
			// argument belongs to the enclosing multipart and is only used after the loop.
			S = __Global.GetBoundaryFromHeader(AHeader);

			// Bit 8 of the message's extended options is handed to every FindBoundaryValue call.
			// fMessage must be non-null here.
			bool LV1 = (8 & fMessage.FExtendedOptions) == 8;
			LastStreamedAt = null;
			TempHeader = null;
			TempPosition2 = 0;

			CurPos = Source.Position;
			if (FDisposeStream)
			{
				object o0 = fStream; SBUtils.__Global.FreeAndNil(ref o0); fStream = (Stream)o0;
			}
			
			// When the handler must keep the raw source and bit 1 of fOptions is not yet set, the
			// rest of Source is copied into an owned memory stream. Offsets then start at 0 in
			// that copy. Bit 1 is set, and the modified fOptions is what child parts receive.
			if (LV0.MessagePartHandler != null && LV0.MessagePartHandler.MustStoreMultiPartSourceData()
			 	&& (1 & fOptions) == 0)
			{
				fStream = new TElMemoryMIMEStream();
				FDisposeStream = true;
				fOptions |= 1;

				(fStream as TElMemoryMIMEStream).CopyFrom(Source, Source.Length - Source.Position);
				fStreamPosBegin = 0;
				fStream.Position = 0;
				Source = fStream;
			}
			else
			{
				// Otherwise parsing happens directly on the caller's stream. fStreamPosBegin is
				// the offset where this multipart starts, and fBodyLen stays -1 until the loop
				// ends.
				fStream = Source;
				fStreamPosBegin = (int)CurPos;
				fBodyLen = -1;
				FDisposeStream = false;
			}

			// Position where the previous child ended. It is only moved forward when bit 1 of
			// fOptions is set.
			LastStreamPos = (int)Source.Position;
			
			TempPart = null;
			try
			{
				// Each pass needs unread bytes and a false result from FindBoundaryValue, which
				// also sets TempPosition2 to the value the branches below test.
				while (SBStreams.__Global.StreamPosition(Source) < SBStreams.__Global.StreamSize(Source) && !TElMultiPartList.MetaClass.Instance.FindBoundaryValue(Source, S, LV1, out TempPosition2))
				{
					if (TempPosition2 == 0)
					{
						// When TempPosition2 is 0, the remaining data is parsed as one generic
						// part with no header and no boundary. It starts at the beginning of this
						// multipart if there are no children yet, or else at the end of the last
						// child. The loop then ends.
						LastStreamedAt = new TElMessagePart(fMessage, this);
						
						if (fParts.Count == 0)
							SBStreams.__Global.StreamSetPosition(Source, fStreamPosBegin);
						else // Just simulate source seek often slow op
							SBStreams.__Global.StreamSetPosition(Source, GetPart(fParts.Count - 1).fStreamPosBegin + GetPart(fParts.Count - 1).fBodyLen);
						
						IntResult = LastStreamedAt.Parse(null, Source, SBStrUtils.__Global.EmptyString, HeaderCharset, BodyCharset, AOptions, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, bActivatePartHandlers);
						fParts.Add(LastStreamedAt);

						LastStreamedAt = null;
						break;
					}
		
					// When the source is retained, the previous child's body length is fixed from
					// its start to the recorded end. For example, a start of 200 and LastStreamPos
					// of 650 give fBodyLen 450.
					if (TempPart != null && ((1 & fOptions) == 1 || FDisposeStream))
						TempPart.fBodyLen = LastStreamPos - TempPart.fStreamPosBegin;

					// Each child gets its own header. Extended option bits 2 and 4 map to
					// AllowLongLines and CombineParameters.
					TempHeader = new TElMessageHeader();
					try
					{
						if (fMessage != null)
						{
							TempHeader.AllowLongLines = (2 & fMessage.FExtendedOptions) == 2;
							TempHeader.CombineParameters = (4 & fMessage.FExtendedOptions) == 4;
						}
						// Records the raw offset and byte length of the header, which Assemble
						// with bAssembleSource uses to copy bytes verbatim. If the header starts
						// at 100 and reading stops at 160, fBodyLen is 60.
						TempHeader.fStreamPosBegin = (int)Source.Position;
						byte[] LV5 = __Global.GetHeaderFromStream(Source, fMessage.MaxHeaderSize);
						TempHeader.fBodyLen = (int)(Source.Position - TempHeader.fStreamPosBegin);
						Charset = HeaderCharset;
						// A local copy is used because Parse takes the charset by ref.
						// HeaderCharset therefore stays the same for the next child.
						TempHeader.Parse(LV5, ref Charset, IgnoreHeaderNativeCharset);
						SBUtils.__Global.ReleaseString(ref LV5);
						LastStreamedAt = TElMessagePart.MetaClass.Instance.CreatePartForHeader(TempHeader, fMessage, this);
						// The child reads its body up to boundary S, and it gets fOptions, which
						// may carry bit 1 from above, rather than AOptions.
						IntResult = LastStreamedAt.Parse(TempHeader, Source, S, HeaderCharset, BodyCharset, fOptions, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, bActivatePartHandlers);
						// TempHeader не очищается, хранится внутри Part
						TempHeader = null;
					}
					catch (Exception)
					{
						// A header not yet handed to a part is freed here before the exception
						// goes to the outer handler.
						object o0 = TempHeader; SBUtils.__Global.FreeAndNil(ref o0); TempHeader = (TElMessageHeader)o0;
						throw;
					}
					
					// With bit 1 set, the position after this child is remembered, so the next
					// pass or the loop end can size this child.
					if ((1 & fOptions) == 1)
					{
						LastStreamPos = (int)Source.Position;
						TempPart = LastStreamedAt;
					}

					fParts.Add(LastStreamedAt);
					LastStreamedAt = null;
				}

				// This multipart's length is everything consumed since fStreamPosBegin, headers of
				// children included.
				fBodyLen = (int)(Source.Position - fStreamPosBegin);
			}
			catch (Exception E1)
			{
				#region Exception handler
				// If DefaultExceptionHandler returns true, the exception is rethrown at once
				// without cleanup. Otherwise the in-flight objects are freed and the exception is
				// rethrown at the end. Either way it propagates.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E1, LV0.InternalObjectID))
					throw;

				//  TempHeader освободится вместе с LastStreamedAt
				if (LastStreamedAt != null && LastStreamedAt.fHeader == TempHeader)
					TempHeader = null;
				// The part being built is freed first. If it already owns TempHeader, TempHeader
				// was nulled above, so the header is not freed twice.
				o = LastStreamedAt;
				SBUtils.__Global.FreeAndNil(ref o);
				LastStreamedAt = (TElMessagePart)o;
				o = TempHeader;
				SBUtils.__Global.FreeAndNil(ref o);
				TempHeader = (TElMessageHeader)o;

				if (FDisposeStream)
				{
					o = fStream;
					SBUtils.__Global.FreeAndNil(ref o);
					fStream = (Stream)o;
				}

				// After a failure the object keeps no stream reference, owned or borrowed.
				fStream = null;
			
				throw;
				#endregion
			}
			
			// Only a nested multipart gets a non-empty enclosing Boundary. The search runs on and
			// then moves back TempPosition2 bytes. A search that ends at 500 with TempPosition2 of
			// 40 leaves the position at 460.
			String localBoundary = Boundary;
			if ((localBoundary != null? localBoundary.Length : 0) > 0)
			{
				TElMultiPartList.MetaClass.Instance.FindBoundaryValue(Source, Boundary, LV1, out TempPosition2);
				TempPosition1 = (int)Source.Position;
				Source.Position = TempPosition1 - TempPosition2;
			}
			
			// The handler decodes from the current position. Its result replaces IntResult, and
			// UnusedPart and FullMultipart are passed by ref.
			if (LV0.MessagePartHandler != null && bActivatePartHandlers)
			{
				UnusedPart = false;
				IntResult = LV0.MessagePartHandler.Decode(Source, Boundary, HeaderCharset, BodyCharset, AOptions, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, bActivatePartHandlers, ref UnusedPart, ref FullMultipart);
			}
			
			// The owned copy is cut at the current position, so bytes after this multipart are not
			// kept.
			if (FDisposeStream && Source.Length > Source.Position)
				Source.SetLength(Source.Position);

			// Without retention, the caller's stream is not held on to, and offsets are reset to
			// -1, which makes a later source-mode Assemble write nothing.
			if ((1 & fOptions) == 0 && !FDisposeStream)
			{
				fStream = null;
				fStreamPosBegin = -1;
				fBodyLen = -1;
			}
			
			// This must be done at the last due to the cleared fParts in Parse time.
			if (fParsingResult == 0)
				fParsingResult = IntResult;
			
			return IntResult;
		}

		/// <summary>
		/// Assembles the message.
		/// </summary>
		public override int Assemble(Stream Destination, string Charset, TElHeaderEncoding HeaderEncoding, string BodyEncoding, string AttachEncoding, bool bAssembleSource)
		{
			string Bound = default;
			TElMultiPartList LV0 = this;
			byte[] S = SBUtils.__Global.EmptyAnsiString();
			int i, PartResult, IntResult = 0;
			TElMessageHeaderField TempField;
			TElMessagePart TempPart;
			int LowPos, HighPos;
			byte[] Buffer = null;
			byte[] ABuffer;
			long StreamedPos;
			string ActualCharset;
			Boolean UnusedPart, StopAssembly, ExceptionHappened;
			TAnsiStringMIMEStream tempstream;
			
			// Source mode copies the original bytes instead of rebuilding them. The copy starts at
			// the header start, or at fStreamPosBegin when there is no header offset, and covers
			// header length plus body length. A header at 100 of length 60 with fBodyLen 400 gives
			// 460 bytes read from 100. Without a stream the result is 3.
			if (bAssembleSource)
			{
				if (fStream != null)
				{
					if (fHeader != null && fHeader.fStreamPosBegin >= 0)
					{
						LowPos = fHeader.fStreamPosBegin;
						HighPos = fHeader.fBodyLen;
					}
					else
					{
						LowPos = -1;
						HighPos = 0;
					}
					
					if (LowPos < 0)
						LowPos = fStreamPosBegin;
					
					HighPos = HighPos + fBodyLen;
					if (LowPos >= 0 && HighPos > 0)
					{
						fStream.Position = LowPos;
						SBUtils.__Global.SetLength(ref Buffer, HighPos);
						fStream.Read(Buffer, 0, HighPos);
						Destination.Write(Buffer, 0, HighPos);
					}
				}
				else
					IntResult = 3;
				return IntResult;
			}
			
			// Remove empty parts
			if (fParts != null)
			{
				i = 0;
				while (i < fParts.Count)
				{
					if (fParts[i] == null)
						DeletePart(i, true);
					else
						i++;
				}
			}
			ExceptionHappened = false;
			UnusedPart = false;
			StopAssembly = false;
			// The part's own CharSet wins over the argument for the header and handler calls.
			// Children are still assembled with the Charset argument.
			if (!SBStrUtils.__Global.StringIsEmpty(LV0.CharSet))
				ActualCharset = LV0.CharSet;
			else
				ActualCharset = Charset;
			// All output goes to this buffer first, so a failed or stopped assembly writes nothing
			// to Destination.
			tempstream = new TAnsiStringMIMEStream();
			try
			{
				// Every handler stage follows the same pattern: StopAssembly skips all later
				// stages, and a true UnusedPart suppresses the default output of that stage only.
				if (fMessagePartHandler != null)
				{
					UnusedPart = false;
					IntResult = fMessagePartHandler.OnAssemble(tempstream, ActualCharset, HeaderEncoding, BodyEncoding, AttachEncoding, TElOnAssembleState.astBefore, -1, SBStrUtils.__Global.EmptyString, ref UnusedPart, ref StopAssembly);
				}

				if (!StopAssembly)
				{
					// If there is no boundary, one is generated and stored through the Boundary
					// property, so the header written below carries the same value used in the
					// delimiters.
					Bound = GetBoundary();
					
					if ((Bound != null? Bound.Length : 0) == 0)
					{
						Bound = GenerateBoundary();
						LV0.Boundary = Bound;
					}

					// Bit 16 of the extended options writes the charset as a parameter of the
					// first Content-Type field.
					if ((16 & fMessage.ExtendedOptions) == 16)
					{
						if (!SBStrUtils.__Global.StringIsEmpty(ActualCharset) && !bAssembleSource)
						{
							TempField = LV0.Header.GetField("Content-Type", 0);
							if (TempField != null)
								TempField.SetParamValue("charset", ActualCharset);
						}
					}
					
					UnusedPart = false;
					if (fMessagePartHandler != null)
					{
						TempField = fHeader.GetField("Content-Transfer-Encoding", 0);
						if (TempField != null)
						{
							// For multipart, content-transfer-encoding is actually absent
							fHeader.HeaderFields.Remove(TempField);
							object o0 = TempField; SBUtils.__Global.FreeAndNil(ref o0); TempField = (TElMessageHeaderField)o0;
						}
						IntResult = fMessagePartHandler.OnAssemble(tempstream, ActualCharset, HeaderEncoding, BodyEncoding, AttachEncoding, TElOnAssembleState.astHeaderBefore, -1, Bound, ref UnusedPart, ref StopAssembly);
					}
				}
				
				if (!StopAssembly)
				{
					if (!UnusedPart)
					{
						// The assembled header is followed by CRLF, which gives the empty line
						// that separates the header from the body.
						IntResult = fHeader.Assemble(ref S, ActualCharset, HeaderEncoding, fMessagePartHandler);
						ABuffer = S;
						S = SBStrUtils.__Global.SBConcatAnsiStrings(ABuffer, SBConstants.__Global.CRLFByteArray);
						SBUtils.__Global.ReleaseString(ref ABuffer);
						SBMIMEStream.__Global.WriteStringToStream(S, tempstream, 0, -1);
						SBUtils.__Global.ReleaseString(ref S);
					}
					
					if (fMessagePartHandler != null)
					{
						UnusedPart = false;
						IntResult = fMessagePartHandler.OnAssemble(tempstream, ActualCharset, HeaderEncoding, BodyEncoding, AttachEncoding, TElOnAssembleState.astHeaderAfter, -1, Bound, ref UnusedPart, ref StopAssembly);
					}
				}
				
				if (!StopAssembly)
				{
					UnusedPart = false;
					if (fMessagePartHandler != null)
					{
						IntResult = fMessagePartHandler.OnAssemble(tempstream, ActualCharset, HeaderEncoding, BodyEncoding, AttachEncoding, TElOnAssembleState.astBodyBefore, -1, Bound, ref UnusedPart, ref StopAssembly);
					}
				}
				
				if (!StopAssembly && !UnusedPart)
				{
					// Insert nonstandard string at the beginning of the part.
					if (fParent == null && fMessagePartHandler == null)
					{
						// Only for a top-level part without a handler: the preamble text is
						// FMIMEPrefix if set, or cCapMultiPart otherwise, followed by CRLF.
						if (fMessage != null && !SBStrUtils.__Global.StringIsEmpty(fMessage.FMIMEPrefix))
						{
							S = SBUtils.__Global.AnsiStringOfString(fMessage.FMIMEPrefix);
							SBMIMEStream.__Global.WriteStringToStream(S, tempstream, 0, -1);
							SBUtils.__Global.ReleaseString(ref S);
						}
						else
							SBMIMEStream.__Global.WriteStringToStream(__Global.cCapMultiPart, tempstream, 0, -1);
						
						SBMIMEStream.__Global.WriteStringToStream(SBConstants.__Global.CRLFByteArray, tempstream, 0, -1);
					}
					
					// Opening delimiter "--" + Bound + CRLF, written even when there are no
					// children.
					SBMIMEStream.__Global.WriteStringToStream(SBConstants.__Global.TwoDashesByteArray, tempstream, 0, -1);
					S = SBUtils.__Global.AnsiStringOfString(Bound);
					SBMIMEStream.__Global.WriteStringToStream(S, tempstream, 0, -1);
					SBUtils.__Global.ReleaseString(ref S);
					SBMIMEStream.__Global.WriteStringToStream(SBConstants.__Global.CRLFByteArray, tempstream, 0, -1);
					
					if (fMessagePartHandler != null)
					{
						UnusedPart = false;
						IntResult = fMessagePartHandler.OnAssemble(tempstream, ActualCharset, HeaderEncoding, BodyEncoding, AttachEncoding, TElOnAssembleState.astBodyAfterFirstBoundary, -1, Bound, ref UnusedPart, ref StopAssembly);
					}
					
					if (!StopAssembly)
					{
						// Counts bytes written since the last reset. It resets before every third
						// part (i = 2, 5, …) or once more than 512000 bytes have been written.
						StreamedPos = 0;
						if (fParts != null && fParts.Count > 0)
						{
							i = -1;
							while (i < fParts.Count - 1)
							{
								i++;
								if ((i + 1) % 3 == 0 || (StreamedPos > 512000))
									StreamedPos = 0;
								
								LowPos = (int)tempstream.Position;
								
								TempPart = fParts[i] as TElMessagePart;
								UnusedPart = false;
								if (fMessagePartHandler != null)
								{
									IntResult = fMessagePartHandler.
										OnAssemble(tempstream, ActualCharset, HeaderEncoding, BodyEncoding, AttachEncoding, TElOnAssembleState.astBodyPartBefore, i, Bound, ref UnusedPart, ref StopAssembly);
									if (StopAssembly)
										break;
								}
								
								if (!UnusedPart)
								{
									// The child writes straight into the shared buffer. Its result
									// is kept only if IntResult is still 0, and a later handler
									// call can still overwrite it.
									PartResult = TempPart.Assemble(tempstream, Charset, HeaderEncoding, BodyEncoding, AttachEncoding, bAssembleSource);
									
									if (IntResult == 0)
										IntResult = PartResult;
								}
								
								// CRLF after each child, then "--" + Bound. The last child also
								// gets "--", which closes the body. For Bound "b" and two parts
								// the output is "--b\r\n", part 0, "\r\n--b\r\n", part 1,
								// "\r\n--b--\r\n".
								SBMIMEStream.__Global.WriteStringToStream(SBConstants.__Global.CRLFByteArray, tempstream, 0, -1);
								
								UnusedPart = false;
								if (fMessagePartHandler != null)
								{
									IntResult = fMessagePartHandler.OnAssemble(tempstream, ActualCharset, HeaderEncoding, BodyEncoding, AttachEncoding, TElOnAssembleState.astBodyPartAfter, i, Bound, ref UnusedPart, ref StopAssembly);
									if (StopAssembly)
										break;
								}

								if (!UnusedPart)
								{
									// Boundaries.
									SBMIMEStream.__Global.WriteStringToStream(SBConstants.__Global.TwoDashesByteArray, tempstream, 0, -1);
									S = SBUtils.__Global.AnsiStringOfString(Bound);
									SBMIMEStream.__Global.WriteStringToStream(S, tempstream, 0, -1);
									SBUtils.__Global.ReleaseString(ref S);
									if (i == fParts.Count - 1)
										SBMIMEStream.__Global.WriteStringToStream(SBConstants.__Global.TwoDashesByteArray, tempstream, 0, -1);
									
									SBMIMEStream.__Global.WriteStringToStream(SBConstants.__Global.CRLFByteArray, tempstream, 0, -1);
								}
								
								// Adds the bytes this iteration added to the buffer, measured from
								// LowPos.
								StreamedPos = StreamedPos + (int)tempstream.Position - LowPos;
							}
						}
					}
				}
				
				if (fMessagePartHandler != null && !StopAssembly)
				{
					UnusedPart = false;
					IntResult = fMessagePartHandler.OnAssemble(tempstream, ActualCharset, HeaderEncoding, BodyEncoding, AttachEncoding, TElOnAssembleState.astBodyAfter, -1, Bound, ref UnusedPart, ref StopAssembly);
				}
			}
			catch (Exception)
			{
				// Marks the failure so the finally block neither writes the buffer nor treats the
				// handler's result as final.
				ExceptionHappened = true;
				throw;
			}
			finally
			{
				try
				{
					// The astAfter hook runs whenever a handler exists, even after an exception,
					// and then it is told UnusedPart and StopAssembly are true. A result above 1
					// counts as failure, so the buffer is not written.
					if (fMessagePartHandler != null)
					{
						UnusedPart = false;
						if (ExceptionHappened)
						{
							UnusedPart = true;
							StopAssembly = true;
						}
						try
						{
							IntResult = fMessagePartHandler.OnAssemble(tempstream, ActualCharset, HeaderEncoding, BodyEncoding, AttachEncoding, TElOnAssembleState.astAfter, -1, Bound, ref UnusedPart, ref StopAssembly);
						}
						catch(Exception)
						{
							ExceptionHappened = true;
							throw;
						}
						ExceptionHappened = IntResult > 1;
					}
				}
				finally
				{
					// The buffer reaches Destination only on success and when it is non-empty. On
					// failure the handler gets SetError unless it already has error text. The
					// buffer is freed in every case.
					if (!ExceptionHappened && tempstream.Size > 0)
						Destination.Write(tempstream.Memory, 0, (int)tempstream.Length);
					else 
					{
						if ((fMessagePartHandler != null) && ExceptionHappened && ((fMessagePartHandler.fErrorText != null? fMessagePartHandler.fErrorText.Length : 0) == 0))
							fMessagePartHandler.SetError();
					}
					
					object _o_ = tempstream; SBUtils.__Global.FreeAndNil(ref _o_); tempstream = (TAnsiStringMIMEStream)_o_;
				}
			}
			// Releases temporaries after the try block. These lines are not reached when an
			// exception propagates.
			SBUtils.__Global.ReleaseArray(ref Buffer);
			SBUtils.__Global.ReleaseString(ref S);
			SBUtils.__Global.ReleaseString(ref Bound);

			return IntResult;
		}

		#region Assembler
		protected internal override int GetPartsCount()
		{
			// Reports 0 rather than failing once Destroy has released the list.
			return fParts != null ? fParts.Count : 0;
		}

		/// <summary>
		/// Returns the part based on its index.
		/// </summary>
		public override TElMessagePart GetPart(int Index)
		{
			// Result = null ||  Result = TElMessagePart
			return (Index >= 0 && Index < fParts.Count) ? (fParts[Index] as TElMessagePart) : 
				null;
		}

		/// <summary>
		/// Adds the part.
		/// </summary>
		/// <param name="Part">Part that should be added.</param>
		/// <param name="bMakeCopy">if true - copy of the part is added.</param>
		/// <param name="PartIndex">Suggested insertion index.</param>
		public override TElMessagePart AddPart(TElMessagePart Part, bool bMakeCopy, int PartIndex = -1)
		{
			// A null Part gives null. With bMakeCopy, a failed clone also gives null and nothing
			// is added. An index outside 0..Count-1 appends: with 2 parts, index 5 appends and
			// index 0 inserts at the front.
			TElMultiPartList LV0 = this;
			TElMessagePart Result;
			
			if (Part != null)
			{
				if (bMakeCopy)
				{
					Result = Part.Clone();
					if (Result == null)
						return Result;
				}
				else
					Result = Part;
				// The parent is set before insertion, so the stored part always refers to this
				// multipart.
				LV0.SetParent(Result);
				if (PartIndex < 0 || PartIndex >= fParts.Count)
					fParts.Add(Result);
				else
					fParts.Insert(PartIndex, Result);
			}
			else
				Result = null;
			
			return Result;
		}

		/// <summary>
		/// Deletes the part.
		/// </summary>
		/// <param name="Index">The index of the part that should be deleted.</param>
		/// <param name="bDestroy">if true then part will be destroyed.</param>
		public override void DeletePart(int Index, bool bDestroy = true)
		{
			// An out-of-range index finds no part, so nothing is removed or freed.
			TElMessagePart tempPart = GetPart(Index);
			if (tempPart != null)
			{
				fParts.RemoveAt(Index);
				
				if (bDestroy)
				{
					object o = tempPart;
					SBUtils.__Global.FreeAndNil(ref o);
					tempPart = (TElMessagePart)o;
				}
			}
		}

		/// <summary>
		/// Deletes the part.
		/// </summary>
		/// <param name="Part">Part that should be deleted.</param>
		/// <param name="bDestroy">if true then part will be destroyed.</param>
		public override void DeletePart(TElMessagePart Part, bool bDestroy = true)
		{
			// Remove does nothing if Part is not in the list, but with bDestroy the part is still
			// freed.
			if (Part != null)
			{
				fParts.Remove(Part);
				
				if (bDestroy)
				{
					object o = Part;
					SBUtils.__Global.FreeAndNil(ref o);
					Part = (TElMessagePart)o;
				}
			}
		}
		
		/// <returns>True if message part is <a, href="why:SBMIME.TElMessagePart">TElMessagePart</a></returns>
		public override bool IsText()
		{
			 // These type checks return fixed answers for a multipart. Only IsMultipart returns
			 // true.
			 bool Result = false;
			return Result; 
		}

		/// <returns>True if message part is <a, href="why:SBMIME.TElTextPlainPart">TElTextPlainPart</a></returns>
		public override bool IsTextPlain()
		{
			 bool Result = false;
			return Result; 
		}

		/// <returns>True if message part is <a, href="why:SBMIME.TElMessagePart">TElMessagePart</a></returns>
		public override bool IsMessage()
		{
			bool Result = false;
			return Result; 
		}

		/// <returns>True if message part is <a, href="why:SBMIME.TElImagePart">TElImagePart</a></returns>
		public override bool IsImage()
		{
			bool Result = false;
			return Result; 
		}

		/// <returns>True if message part is <a, href="why:SBMIME.TElAudioPart">TElAudioPart</a></returns>
		public override bool IsAudio()
		{
			bool Result = false;
			return Result; 
		}

		/// <returns>True if message part is <a, href="why:SBMIME.TElVideoPart">TElVideoPart</a></returns>
		public override bool IsVideo()
		{
			bool Result = false;
			return Result; 
		}

		/// <returns>True if message part is <a, href="why:SBMIME.TElMultiPartList">TElMultiPartList</a></returns>
		public override bool IsMultipart()
		{
			bool Result = true;
			return Result; 
		}

		/// <summary>
		/// Gets the content type of the message part.
		/// </summary>
		/// <returns>String representing the content type.</returns>
		protected override string GetContentType()
		{
			// Delegates unchanged to the base class.
			string Result = base.GetContentType();
			return Result;
		}

		/// <summary>
		/// Returns the data size of the message part.
		/// </summary>
		/// <param name="Size">Variable in which the size is returned.</param>
		/// <returns>
		/// If no exception occured, the result is 0.
		/// </returns>
		public override int GetDataSize(ref int Size)
		{
			// A multipart has no data of its own. The size is 0 and the result is the code stored
			// by Parse.
			Size = 0;
			int Result = fParsingResult;
			return Result;
		}

		/// <summary>
		/// Retrieves the data of the message part.
		/// </summary>
		/// <param name="wsData">A string containing the data.</param>
		/// <returns>
		/// If succesful the function returns 0.
		/// </returns>
		public override int GetData(ref string wsData)
		{
			// Empty data, and the stored parsing result is returned, so this reports earlier parse
			// errors rather than success.
			wsData = "";
			int Result = fParsingResult;
			return Result;
		}

		/// <summary>
		/// Deprecated. Use <code>TElMessagePart.GetData ( Stream, DataSize, BodyEncoding )</code>
		/// instead.
		/// </summary>
		public override int GetData(ref byte[] Buffer, ref int BufferSize)
		{
			// Buffer is emptied and BufferSize zeroed. The parsing result is returned as with the
			// other getters.
			SBUtils.__Global.SetLength(ref Buffer, 0);
			BufferSize = 0;
			int Result = fParsingResult;
			return Result;
		}

		/// <summary>
		/// Sets the data of the message part.
		/// </summary>
		/// <param name="Stream">A TStream containing the data.</param>
		/// <param name="DataSize">Size of the data.</param>
		/// <param name="bMakeCopy">
		/// A boolean flag specifiying whether to make a copy of the stream.
		/// </param>
		public override void SetData(Stream Stream, int DataSize = Int32.MaxValue, bool bMakeCopy = false)
		{
			TElMessagePart Part;
			
			// Does not replace anything: each call appends a new generic child bound to this
			// multipart and gives the data to it.
			Part = new TElMessagePart(fMessage, this);
			fParts.Add(Part);
			
			Part.SetData(Stream, DataSize, bMakeCopy);
		}

		/// <summary>
		/// Sets the data of the message part.
		/// </summary>
		/// <param name="wsData">A string containing the data.</param>
		public override void SetData(string wsData)
		{
			TElMessagePart Part;
			
			// Same as the stream overload: each call adds one more child holding the string.
			Part = new TElMessagePart(fMessage, this);
			fParts.Add(Part);
			
			Part.SetData(wsData);
		}
		
		/// <summary>
		/// Deprecated. Use <code>SetData(TStream, Integer, Boolean)</code> instead.
		/// </summary>
		public override void SetData(byte[] Buffer, int Offset, int Count) 
		{
			TElMessagePart Part;
			
			// Same as the other overloads: one new child per call, holding the given slice of
			// Buffer.
			Part = new TElMessagePart(fMessage, this);
			fParts.Add(Part);
			
			Part.SetData(Buffer, Offset, Count);
		}

		/// <summary>
		/// Gets the number of attachments within the message part.
		/// </summary>
		/// <returns>Count of the attachments.</returns> 
		protected override int GetAttachmentsCount()
		{
			int i, Count;
			TElMessagePart TempPart;
			int Result = 0;
			   
			// Nested multiparts count through their own AttachmentsCount, so the total is
			// recursive. Other children add 1 only when IsAttachment is true. Parts [attachment,
			// multipart with 2 attachments, plain text] give 3.
			Count = GetPartsCount();
			int LV0 = Count - 1;
			i = 0;
			if (i <= LV0)
				do 
				{
					TempPart = GetPart(i);
					if (TempPart != null)
					{
						if (TempPart.IsMultipart())
							Result = Result + TempPart.AttachmentsCount;
						else if (TempPart.IsAttachment())
							Result = Result + 1;
					}
					
					i++;
				} while (i != LV0 + 1);
			
			return Result;
		}

		/// <summary>
		/// Returns an embedded part with a specific index.
		/// </summary>
		public override TElMessagePart GetAttachment(int Index)
		{
			int i, Count;
			
			// Result = null ||  Result = TElMessagePart
			TElMessagePart Result = null;
			// Indexes attachments in the same flattened order the count uses. For parts [A,
			// multipart with 2 attachments, D], Index 2 becomes 1 after A, is below the
			// multipart's count of 2 and returns that multipart's attachment 1. Index 3 returns D.
			// A negative index or one past the total gives null.
			if (Index < 0)
			{
				return Result;
			}

			Count = fParts.Count;
			int LV0 = Count - 1;
			i = 0;
			if (i <= LV0)
				do 
				{
					Result = GetPart(i);
							
					if (Result.IsMultipart())
					{
						int AttachmentsCount;
						AttachmentsCount = Result.AttachmentsCount;
						if (Index < AttachmentsCount)
						{
							Result = Result.get_Attachments(Index);
							return Result;
						}
						Index = Index - AttachmentsCount;
					}
					else if (Result.IsAttachment())
					{
						if ((Index == 0))
						{
							return Result;
						}
						Index--;
					}
					
					
					i++;
				} while (i != LV0 + 1);
			
			Result = null;
			return Result;
		}
		#endregion

		#region Statics
		/// <summary>
		/// Generates the boundary in a way that it doesnot occur in the message.
		/// </summary>
		/// <returns>String representing the boundary.</returns>
		public static string GenerateBoundary()
		{
			// Uses the multipart metaclass singleton, so the static and metaclass forms build
			// boundaries the same way.
			return _StaticGenerateBoundary(TElMultiPartList.MetaClass.Instance);
		}
		#endregion
		
		#region Internal method
		protected virtual string GetBoundary()
		{
			TElMessageHeaderField Field;
			
			// Reads the boundary parameter of the first Content-Type field, and returns "" when
			// that field is missing.
			Field = fHeader.GetField("Content-Type", 0);
			return Field != null ? Field.GetParamValue("boundary") : "";
		}

		protected virtual void SetBoundary(string Boundary)
		{
			TElMessageHeaderField Field;
			
			// Without a Content-Type field nothing changes. The old parameter is always deleted
			// first, so there is never more than one boundary. An empty or null value only deletes
			// it, and a value starting with '\n' loses its first two characters before being
			// stored.
			Field = fHeader.GetField("Content-Type", 0);
			if (Field == null)
				return;
			
			Field.DeleteParam("boundary");
			String localBoundary = Boundary;
			if ((localBoundary != null? localBoundary.Length : 0) > 0)
			{
				string S = Boundary;
				if (S[0] == '\n')
					S = SBStrUtils.__Global.StringRemove(S, 0, 2);
				
				Field.AddParam("boundary", S);
				SBUtils.__Global.ReleaseString(ref S);
			}
		}
		#endregion

		#region Properties Impl
		/// <summary>
		/// Gets or sets the mime boundary of the multipart message part.
		/// </summary>
		public string Boundary
		{
			// Each read goes back to the header, so changes made directly to the header show up
			// here.
			get
			{
				return GetBoundary();
			}
			set
			{
				SetBoundary(value);
			}
		}
		#endregion

		#region Object Model Creation
		/// <summary>
		/// Lets base-class code create more objects of this class without naming it.
		/// </summary>
		public override TElMessagePart.MetaClass GetMetaClass()
		{
			return TElMultiPartList.MetaClass.Instance;
		}
		#endregion Object Model Creation

		#region Runtime meta type support
		public class MetaClass : TElMessagePart.MetaClass
		{
			public static readonly TElMultiPartList.MetaClass Instance;
			
			protected MetaClass() : base()
			{
			}
			
			static MetaClass() 
			{
				Instance = new TElMultiPartList.MetaClass();
			}
			
			public override Type ActualType()
			{
				return typeof(TElMultiPartList);
			}

			public override object @new()
			{
				return new TElMultiPartList();
			}

			public override object @new(TElMessage AMessage, TElMessagePart AParent)
			{
				return new TElMultiPartList(AMessage, AParent);
			}
			
			/// <summary>
			/// Virtual form of the boundary generator that passes this metaclass to the shared
			/// implementation.
			/// </summary>
			public virtual String GenerateBoundary()
			{
				return _StaticGenerateBoundary(this);
			}
		}
		#endregion Runtime meta type support
		
		#region Statics impl

		/// <summary>
		/// Generates the boundary for the message in a way that it doesnot occur
		/// in the message.
		/// </summary>
		/// <returns>
		/// Resturns the string representing the boundary.
		/// </returns>
		/// <param name = "meta_obj">Object MetaClass</param>
		public static string _StaticGenerateBoundary(TElMultiPartList.MetaClass meta_obj)
		{																		
			String Result;

			// Joins "----=_NextPart_", a random 0–999 padded to 3 digits, "_", a random 0–9999
			// padded to 4 digits, "_", and the current UTC OLE Automation date as digits only. For
			// example, 7 and 42 with "12345.25" give "----=_NextPart_007_0042_12345025".
			Result = "----=_NextPart_"
			  + SBStrUtils.__Global.IntToStrPadLeft(__Global.Random.Next(1000), 3, '0')
				+ "_" + SBStrUtils.__Global.IntToStrPadLeft(__Global.Random.Next(10000), 4, '0')
				+ "_" + GetOnlyUnsignedIntegers(SBUtils.__Global.DateTimeToOADate(SBUtils.__Global.DateTimeUtcNow()).ToString());
			
			return Result;
		}				

		private static String GetOnlyUnsignedIntegers(String /* string */ S) 
		{
			int i;
			StringBuilder B = new StringBuilder();
			
			// The result has the same length as S, with each non-digit replaced by '0': "12.5"
			// becomes "1205". A null or empty S gives "".
			int LV0 = (S != null ? S.Length : 0) - 1;
			i = 0;
			if (i <= LV0)
				do 
				{
					if (S[i] >= '0' && S[i] <= '9')
						B.Append(S[i]);
					else
						B.Append('0');
					
					i++;
				} while (i != LV0 + 1);
			
			return B.ToString();
		}

		#endregion
	}
}
