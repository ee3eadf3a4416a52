/*
 * Models a PDF stream object: a dictionary plus raw content framed by the "stream" and "endstream"
 * keywords. The content lives either in memory in FData (FStreamLoaded true) or as a
 * FStreamSize-byte region at FStreamOffset in the source stream svf. In the second case FData
 * holds only the header bytes and FEndData the trailer. When the owner file has an
 * FOnDecryptStream handler, reads and writes of content not yet loaded call it with
 * FDecryptingStream set. Its result is taken from FOrigStream, which the Stream setter fills while
 * that flag is on. GetDecompressedStream applies FlateDecode and PNG predictors on top of rStream
 * and caches the output.
 */
using System;
using SBUtils;
using SBZlib;
using SBPDFCore;
using SBStrUtils;
using SBPDFUtils;

namespace SBPDFCore
{
	public class TElPDFStream : TElPDFCpxObj
	{
		/// <summary>
		/// Bytes placed between the content and "endstream" when wStream rebuilds FData; SetCR2
		/// stores a copy of them.
		/// </summary>
		protected internal byte[] fCR2;
		protected internal TElPDFDictionary fDict;
		protected internal System.IO.Stream svf;
		/// <summary>
		/// Cache of GetDecompressedStream output; HandleZlibOutput appends to it and wStream
		/// empties it.
		/// </summary>
		protected internal byte[] FDecompressed;
		protected internal int[] FObjNumbers;
		protected internal int[] FObjOffsets;
		protected internal TElPDFObject[] FObjs;
		/// <summary>
		/// Trailer bytes that follow the on-disk content of an unloaded stream; GetData and Write
		/// append them after the content.
		/// </summary>
		protected internal byte[] FEndData;
		/// <summary>
		/// Location of the content inside svf, read only while FStreamLoaded is false.
		/// </summary>
		protected internal long FStreamOffset;
		// Must be able to contain 2^32 on 64bit decryption
		protected internal long FStreamSize;
		/// <summary>
		/// True when FData holds the whole "stream...endstream" text; false when the content is
		/// still in svf.
		/// </summary>
		protected internal bool FStreamLoaded;
		/// <summary>
		/// Receives content from the decryption handler; rStream, GetData and Write read it and
		/// then set its length to zero.
		/// </summary>
		protected internal byte[] FOrigStream;
		// If this stream is being decrypted right now
		protected internal bool FDecryptingStream;

		/// <summary>
		/// Returns the raw content bytes without the framing keywords, or an empty array when they
		/// cannot be found; ftypeerr is set on entry and cleared on the success paths.
		/// </summary>
		protected internal byte[] rStream()
		{
			byte[] result = default(byte[]);
			TElPDFStream self = this;
			SBUtils.__Global.SetLength(ref result, 0);
			ftypeerr = true;
			int Index = 0;
			int Count = 0;

			if (!FStreamLoaded)
			{
				if (svf == null)
				{
					// With no source stream and no loaded text there is nothing to read, so an
					// empty array comes back with ftypeerr still set.
					return result;
				}

				// If the handler itself reads Stream, the flag makes that nested call read the raw
				// bytes from svf instead of calling the handler again.
				if (FFile.FOnDecryptStream != null && !FDecryptingStream)
				{
					try
					{
						FDecryptingStream = true;
						FFile.FOnDecryptStream(this);
						result = FOrigStream;
					}
					finally
					{
						FDecryptingStream = false;
						SBUtils.__Global.SetLength(ref FOrigStream, 0);
					}
					return result;
				}

				SBUtils.__Global.SetLength(ref result, (int)FStreamSize);
				var dp = svf.Position;
				// The position in svf is saved and restored, so reading the content leaves the
				// caller's read position in svf unchanged.
				svf.Position = FStreamOffset;
				long rc = __Global.ReadArr(svf, result);
				svf.Position = dp;
				// A short read leaves ftypeerr set but still returns the buffer at full
				// FStreamSize length.
				if (rc == FStreamSize)
				{
					ftypeerr = false;
				}
			}
			else
			{
				// 15 bytes is "stream" plus "endstream" with nothing between them.
				if ((FData == null ? 0 : FData.Length) < 15)
				{
					return result;
				}

				if (!__Global.ArrCmp(SBStrUtils.__Global.Copy(FData, 0, 6), SBUtils.__Global.BytesOfString("stream")))
				{
					return result;
				}
				Index = 6;

				while ((Index < (FData == null ? 0 : FData.Length)) && (FData[Index] == ' '))
				{
					Index++;
				}

				// check if we fit at least smallest 
				if ((FData == null ? 0 : FData.Length) - Index < 9)
				{
					return result;
				}

				// Skips one line break after the keyword: CR LF, a lone LF or a lone CR. Index+1
				// is in range because at least 9 bytes remain.
				if (FData[Index] == 13 && FData[Index + 1] == 10)
				{
					Index += 2;
				}
				else if (FData[Index] == 10)
				{
					Index++;
				}
				else if (FData[Index] == 13)
				{
					Index++;
				}

				if ((FData == null ? 0 : FData.Length) - Index < 9)
				{
					return result;
				}
				if (!__Global.ArrCmp(SBStrUtils.__Global.Copy(FData, (FData == null ? 0 : FData.Length) - 9, 9),
					SBUtils.__Global.BytesOfString("endstream")))
				{
					return result;
				}

				// Count starts at the offset of "endstream", and one CR LF, CR or LF just before
				// it is dropped. Example: "stream\r\nABC\r\nendstream" is 22 bytes, so Index is 8
				// and Count is 13. Dropping CR LF gives 11, and subtracting Index leaves 3 content
				// bytes.
				Count = (FData == null ? 0 : FData.Length) - 9;
				if (FData[Count - 2] == 13 && FData[Count - 1] == 10)
				{
					Count -= 2;
				}
				else if (FData[Count - 1] == 13 || FData[Count - 1] == 10)
				{
					Count--;
				}

				Count -= Index;

				/* Try to parse correct Length */
				if (self.Dict != null)
				{
					var nLen = __Global.GetIntObjectFromDictionary(self.Dict, "Length", 0, false);
					// A dictionary Length is used only when it is larger than the trimmed count
					// and smaller than the bytes after Index, so content that itself ends in a
					// line break is kept. In the 22-byte example, a Length of 5 is accepted and 14
					// is not.
					if ((nLen > Count) && (nLen < ((FData == null ? 0 : FData.Length) - Index)))
					{
						Count = nLen;
					}
				}

				if (Count > 0)
				{
					SBUtils.__Global.SetLength(ref result, Count);
					__Global.ArrCpy(FData, Index, result, 0, Count);
				}
				else
				{
					SBUtils.__Global.SetLength(ref result, 0);
				}
				ftypeerr = false;
			}
			return result;
		}

		/// <summary>
		/// Rebuilds FData as "stream" + sp_before + content + fCR2 + "endstream", marks the stream
		/// loaded, drops the decompression cache and stores the content length in the dictionary's
		/// Length entry.
		/// </summary>
		protected internal void wStream(byte[] v)
		{
			TElPDFStream o = this;

			// During a decryption callback the content is only stored in FOrigStream for the
			// caller to pick up, and FData is left unchanged.
			if (FDecryptingStream)
			{
				FOrigStream = v;
				return;
			}
			
			FStreamLoaded = true;
			SBUtils.__Global.SetLength(ref FDecompressed, 0);
			// The 15 extra bytes are the two keywords.
			SBUtils.__Global.SetLength(ref FData, (sp_before == null ? 0 : sp_before.Length) + (v == null ? 0 : v.Length) +
				(fCR2 == null ? 0 : fCR2.Length) + 15);

			var pos = 0;
			__Global.AddB(ref FData, ref pos, SBUtils.__Global.BytesOfString("stream"));
			__Global.AddB(ref FData, ref pos, sp_before);
			__Global.AddB(ref FData, ref pos, v);
			__Global.AddB(ref FData, ref pos, fCR2);
			__Global.AddB(ref FData, ref pos, SBUtils.__Global.BytesOfString("endstream"));

			// set Length
			int nLength = v == null ? 0 : v.Length;
				
			// Dict must be assigned before content is set, because Length is looked up in it here.
			TElPDFObject ln = o.Dict.GetItemByName("Length");

			if (ln == null)
			{
				ln = new TElPDFReal(FFile);
				o.Dict.SetItemByName("Length", ln);
			}
			else if ((ln is TElPDFRef) && ((ln as TElPDFRef).Obj != null))
			{
				(ln as TElPDFRef).Obj.XrefAdd();
				ln = (ln as TElPDFRef).Obj.Obj;
			}

			if (!(ln is TElPDFReal))
			{
				// A Length that is not a number, either directly or through one reference, is
				// rejected.
				throw new EElPDFError(720899, "Invalid stream dictionary");
			}
			(ln as TElPDFReal).IntValue = nLength;
			
			o.Dict.Render = true;
		}

		/// <summary>
		/// Assigning raw text marks the stream loaded and calls rStream only for its effect on
		/// ftypeerr, which then shows whether FData has valid stream framing.
		/// </summary>
		protected internal override void SetData(byte[] d)
		{
			TElPDFStream self = this;
			base.SetData(d);
			FStreamLoaded = true;
			self.rStream();
		}	

		/// <summary>
		/// A loaded stream returns FData as is. Otherwise the header in FData, the content from svf
		/// or from the decryption handler, and FEndData are joined into a new array.
		/// </summary>
		protected internal override byte[] GetData()
		{
			long rc, rs;
			
			byte[] result = default(byte[]);
			if (FStreamLoaded)
			{
				result = FData;
			}
			else
			{
				if (svf == null)
				{
					throw new EElPDFParseError(720898, "Invalid stream data");
				}
				SBUtils.__Global.SetLength(ref result, (int)((FData == null ? 0 : FData.Length) + FStreamSize + (FEndData == null ? 0 : FEndData.Length)));

				__Global.ArrCpy(FData, 0, result, 0, FData == null ? 0 : FData.Length);

				if (FFile.FOnDecryptStream != null)
				{
					try
					{
						FDecryptingStream = true;
						FFile.FOnDecryptStream(this);
						__Global.ArrCpy(FOrigStream, 0, result, (FData == null ? 0 : FData.Length), FOrigStream == null ? 0 : FOrigStream.Length);
						// The buffer is resized to the handler's output length, which may differ
						// from FStreamSize.
						SBUtils.__Global.SetLength(ref result, (FData == null ? 0 : FData.Length) + (FOrigStream == null ? 0 : FOrigStream.Length) + (FEndData == null ? 0 : FEndData.Length));
						__Global.ArrCpy(FEndData, 0, result, (FData == null ? 0 : FData.Length) + (FOrigStream == null ? 0 : FOrigStream.Length), FEndData == null ? 0 : FEndData.Length);
					}
					finally
					{
						FDecryptingStream = false;
						SBUtils.__Global.SetLength(ref FOrigStream, 0);
					}
				}
				else
				{
					rs = svf.Position;
					svf.Position = FStreamOffset;
					// A single Read is used, and any shortfall from FStreamSize raises a parse
					// error.
					rc = svf.Read(result, FData == null ? 0 : FData.Length, (int)FStreamSize);
					svf.Position = rs;

					if (rc != FStreamSize)
					{
						throw new EElPDFParseError(720898, "Invalid stream data");
					}

					__Global.ArrCpy(FEndData, 0, result, (int)((FData == null ? 0 : FData.Length) + FStreamSize), FEndData == null ? 0 : FEndData.Length);
				}
			}
			
			return result;
		}

		// returns decompressed version of the stream 
		// NB: note that this might raise exceptions
		protected internal byte[] GetDecompressedStream()
		{
			TElPDFStream self = this;
			TZlibContext con;
			TElPDFObject Filter;
			TElPDFDictionary DParms;
			string FilterName;
			int Pred;
			int Columns;

			con = default(TZlibContext);
			// A non-empty cache is returned directly, so an empty decompression result is computed
			// again on each call.
			if ((FDecompressed == null ? 0 : FDecompressed.Length) > 0)
			{
				return FDecompressed;
			}

			// Filter may be a direct name, a reference or an array; for an array only its first
			// element is used.
			FilterName = __Global.GetNameObjectFromDictionary(self.Dict, "Filter", "", false);
			if ((FilterName == null ? 0 : FilterName.Length) == 0)
			{
				Filter = self.Dict.GetItemByName("Filter");
				if ((Filter is TElPDFRef) && ((Filter as TElPDFRef).Obj != null))
				{
					Filter = (Filter as TElPDFRef).Obj.Obj;
				}

				if ((Filter is TElPDFArray) && ((Filter as TElPDFArray).Count > 0))
				{
					Filter = (Filter as TElPDFArray)[0];
				}

				if (Filter is TElPDFName)
				{
					FilterName = (Filter as TElPDFName).Name;
				}
			}
			
			// Content with any other filter, or no filter, is returned raw without decoding.
			byte[] result = self.Stream;

			if (SBUtils.__Global.CompareStr(FilterName, "FlateDecode") == 0)
			{
				/* Use zlib */
				SBZlib.__Global.InitializeDecompressionEx(ref con, true);

				try
				{
					try
					{
						// Output arrives in chunks through HandleZlibOutput, which appends them to
						// FDecompressed.
						SBZlib.__Global.DecompressEx(ref con, result, (uint) (result == null ? 0 : result.Length), HandleZlibOutput, null);
					}
					finally
					{
						SBZlib.__Global.FinalizeDecompressionEx(ref con);
					}
				}
				catch (Exception E)
				{
					// Exceptions that the default handler claims are rethrown unchanged; any other
					// exception is wrapped in EElPDFError with the original message.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
						throw;
					else
						throw new EElPDFError(720924, "Decompression error: {0}", E.Message);
				}

				DParms = __Global.GetDictionaryObjectFromDictionary(self.Dict, "DecodeParms", false);
				Columns = 0;

				if (DParms != null)
				{
					Pred = __Global.GetIntObjectFromDictionary(DParms, "Predictor", 1, false);
					
					// Columns is read only when Predictor is above 1 and defaults to 1; without
					// DecodeParms the predictor is 1, which means no prediction.
					if (Pred > 1)
					{
						Columns = __Global.GetIntObjectFromDictionary(DParms, "Columns", 1, false);
					}
				}
				else
				{
					Pred = 1;
				}

				if (Pred != 1)
				{
					// A predictor other than 1 that IsPNGPredictor rejects raises an error instead
					// of returning undecoded data.
					if (SBPDFUtils.__Global.IsPNGPredictor(Pred))
					{
						TElPDFStream self2 = this;
						self2.FDecompressed = SBPDFUtils.__Global.DecodePNG(FDecompressed, 0, FDecompressed == null ? 0 : FDecompressed.Length, Columns);
					}
					else
					{
						throw new EElPDFError(720927, "Unsupported predictor algorithm: {0}", Pred);
					}
				}

				result = FDecompressed;
			}

			SBUtils.__Global.ReleaseString(ref FilterName);
			return result;
		}

		/// <summary>
		/// Assigning a dictionary also makes this stream its parent.
		/// </summary>
		protected internal void SetDict(TElPDFDictionary Obj)
		{
			fDict = Obj;
			if (Obj != null)
			{
				Obj.FParent = this;
			}
		}

		/// <summary>
		/// With a decryption handler and unloaded content, reads FStreamSize bytes from svf at
		/// FStreamOffset; otherwise returns whatever FOrigStream holds.
		/// </summary>
		protected internal byte[] GetOrigStream()
		{
			long rc;

			long re;
			byte[] result = default(byte[]);
			if ((FFile.FOnDecryptStream != null) && (!FStreamLoaded))
			{
				SBUtils.__Global.SetLength(ref result, (int)FStreamSize);
				re = svf.Position;
				svf.Position = FStreamOffset;
				rc = __Global.ReadArr(svf, result);
				svf.Position = re;
				if (rc == FStreamSize)
				{
					ftypeerr = false;
				}
			}
			else
			{
				result = FOrigStream;
			}
			return result;
		}

		/// <summary>
		/// Ignored while FDecryptingStream is set; during the callback, content arrives through the
		/// Stream setter instead.
		/// </summary>
		protected internal void SetOrigStream(byte[] v)
		{
			if (!FDecryptingStream)
			{
				FOrigStream = v;
			}
		}

		protected internal void SetCR2(byte[] Value)
		{
			fCR2 = SBUtils.__Global.CloneArray(Value);
		}

		// HandleZlibOutput - this func gets called whenever deflate function successfully compressed/decompressed data
		protected internal bool HandleZlibOutput(byte[] Buffer, int Size, object Param)
		{
			int i = FDecompressed == null ? 0 : FDecompressed.Length;
			SBUtils.__Global.SetLength(ref FDecompressed, i + Size);
			SBUtils.__Global.SBMove(Buffer, 0, FDecompressed, i, Size);
			
			bool result = true;
			return result;
		}

		public TElPDFStream(TElPDFFile Owner) : base(Owner)
		{
			FFile = Owner;
			fDict = null;
			svf = null; // streams are expected to be owned by their owner
			SBUtils.__Global.SetLength(ref fCR2, 0);
			SBUtils.__Global.SetLength(ref FDecompressed, 0);
			SBUtils.__Global.SetLength(ref FObjNumbers, 0);
			SBUtils.__Global.SetLength(ref FObjOffsets, 0);
			FObjs = null;
			SBUtils.__Global.SetLength(ref FEndData, 0);
			SBUtils.__Global.SetLength(ref FOrigStream, 0);
			// A new stream starts as loaded, so Data and Stream work from FData alone.
			FStreamLoaded = true;
			FDecryptingStream = false;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref fCR2);
			fDict = null;
			svf = null;
			SBUtils.__Global.ReleaseArray(ref FDecompressed);
			SBUtils.__Global.ReleaseArray(ref FObjNumbers);
			SBUtils.__Global.ReleaseArray(ref FObjOffsets);
			FObjs = null;
			SBUtils.__Global.ReleaseArray(ref FEndData);
			SBUtils.__Global.ReleaseArray(ref FOrigStream);
			base.Destroy();
		}

		/// <summary>
		/// Streams cannot be copied; every call raises an error.
		/// </summary>
		public override TElPDFObject CreateCopy()
		{
			throw new EElPDFError(720897, "Failed to clone object");
		}

		/// <summary>
		/// Writes the dictionary and then the stream text. A loaded stream passes the text to the
		/// base class. Otherwise the header, the content and FEndData are written, and FOffset and
		/// FSize record the start and size of that text.
		/// </summary>
		public override void Write(System.IO.Stream s)
		{
			TElPDFStream self = this;

			byte[] TempData;

			TElPDFObject tempLen;

			TempData = default(byte[]);

			try
			{

				// With a decryption handler the content is fetched first, so Length can be set to
				// the handler's output size before the dictionary is written.
				if (!FStreamLoaded && FFile.FOnDecryptStream != null)
				{
					try
					{
						FDecryptingStream = true;
						FFile.FOnDecryptStream(this);
						TempData = FOrigStream;
					}
					finally
					{
						FDecryptingStream = false;
						SBUtils.__Global.SetLength(ref FOrigStream, 0);
					}
					// Get or create the "Length" item
					tempLen = self.Dict.GetItemByName("Length");
					if (tempLen == null)
					{
						tempLen = new TElPDFReal(FFile);
						self.Dict.SetItemByName("Length", tempLen);
					}
					else if ((tempLen is TElPDFRef) && ((tempLen as TElPDFRef).Obj != null))
					{
						(tempLen as TElPDFRef).Obj.XrefAdd();
						tempLen = (tempLen as TElPDFRef).Obj.Obj;
					}
					if (!(tempLen is TElPDFReal))
					{
						throw new EElPDFError(720899, "Invalid stream dictionary");
					}
					(tempLen as TElPDFReal).IntValue = TempData == null ? 0 : TempData.Length;
					self.Dict.Render = true;
				}

				self.Dict.Write(s);

				if (FStreamLoaded)
				{
					base.Write(s);
					return;
				}

				Refresh();
				FOffset = s.Position;

				__Global.WriteArr(s, FData);
				self.FSize = FData == null ? 0 : FData.Length;

				if (svf == null)
				{
					throw new EElPDFParseError(720898, "Invalid stream data");
				}

				if (FFile.FOnDecryptStream == null)
				{
					// Content up to 65536 bytes is copied in one read; larger content goes in
					// 65536-byte chunks through the same buffer.
					if (FStreamSize <= 65536)
					{
						SBUtils.__Global.SetLength(ref TempData, (int)FStreamSize);

						long pe, p;

						pe = svf.Position;
						svf.Position = FStreamOffset;
						p = __Global.ReadArr(svf, TempData);
						svf.Position = pe;

						if (p != FStreamSize)
						{
							throw new EElPDFParseError(720898, "Invalid stream data");
						}

						__Global.WriteArr(s, TempData);

						self.FSize += TempData == null ? 0 : TempData.Length;
					}
					else
					{
						SBUtils.__Global.SetLength(ref TempData, 65536);
						long nRemained = FStreamSize;
						long pe = svf.Position;
						svf.Position = FStreamOffset;
						long p;
						// The loop also stops at the end of svf, so a truncated source leaves
						// nRemained above zero and raises an error.
						while (nRemained > 0 && (svf.Position < svf.Length))
						{
							p = SBUtils.__Global.Min(nRemained, 65536L);
							p = svf.Read(TempData, 0, (int) p);
							s.Write(TempData, 0, (int) p);
							nRemained -= p;
						}
						svf.Position = pe;
						if (nRemained != 0)
						{
							throw new EElPDFParseError(720898, "Invalid stream data");
						}
						// The full declared size is added, since the loop succeeds only after
						// copying all of it.
						FSize += FStreamSize;
					}
				}
				else
				{
					__Global.WriteArr(s, TempData);
					self.FSize += TempData == null ? 0 : TempData.Length;
				}

				__Global.WriteArr(s, FEndData);
				self.FSize += FEndData == null ? 0 : FEndData.Length;
				// sp_after is written after the trailer but is not counted in FSize.
				if ((sp_after == null ? 0 : sp_after.Length) > 0)
				{
					__Global.WriteArr(s, sp_after);
				}

			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TempData);
			}
		}

		public override byte[] Data
		{
			get
			{
				return GetData();
			}
			set
			{
				SetData(value);
			}
		}

		public byte[] CR2
		{
			set
			{
				SetCR2(value);
			}
		}

		public byte[] Stream
		{
			get
			{
				TElPDFStream self = this;
				return self.rStream();
			}
			set
			{
				TElPDFStream self = this;
				self.wStream(value);
			}
		}

		public byte[] DecompressedStream
		{
			get
			{
				TElPDFStream self = this;
				return self.GetDecompressedStream();
			}
		}

		public TElPDFDictionary Dict
		{
			get
			{
				return fDict;
			}
			set
			{
				SetDict(value);
			}
		}

		public byte[] OrigStream
		{
			get
			{
				TElPDFStream self = this;
				return self.GetOrigStream();
			}
			set
			{
				TElPDFStream self = this;
				self.SetOrigStream(value);
			}
		}
	}
}
