/*
 * Stream for the Base64 MIME transfer encoding: WriteEx encodes bytes into the wrapped stream, and
 * Read decodes bytes from it. Decoding reads raw text into fReadBuf, decodes it into fOutBuffer
 * and hands out bytes from the front of fOutBuffer, keeping the rest for the next call. Encoding
 * keeps partial groups inside fBase64Encode, so Flush must run after the last write to emit them.
 * ReInit resets both codec contexts and every counter.
 */
using System;
using System.IO;
using SBMIMEStream;
namespace SBMIMEEnc
{
	public class TElBase64Stream : TElMimeEncodingStream
	{
		/// <summary>
		/// The default split length is entry 2 of the shared cSplitOutLenDefByEnc table.
		/// </summary>
		protected internal static int GetSplitOutLenDefault(TElMimeEncodingStream.MetaClass _)
		{
			int result = default(int);
			result = __Global.cSplitOutLenDefByEnc[2];
			return result;
		}
		protected internal static int GetSplitOutLenDefault()
		{ return GetSplitOutLenDefault(MetaClass.Instance); }

		/// <summary>
		/// Decoded bytes waiting to be handed to callers; fInOutBuf counts how many are valid from
		/// index 0.
		/// </summary>
		protected internal byte[] fOutBuffer;
		/// <summary>
		/// Raw encoded input read from the wrapped stream; fInReadBuf counts the bytes already in
		/// it.
		/// </summary>
		protected internal byte[] fReadBuf;
		protected internal int fInOutBuf;
		protected internal int fInReadBuf;
		protected internal SBEncoding.TSBBase64Context fBase64Encode;
		protected internal SBEncoding.TSBBase64Context fBase64Decode;
		/// <summary>
		/// WriteEx sets this flag and Read clears it. Flush finalizes encoding only while it is
		/// true.
		/// </summary>
		protected internal bool fWriteMode;
		public TElBase64Stream() : base()
		{
			TElBase64Stream _ = this;
			SBEncoding.__Global.B64InitializeDecoding(ref _.fBase64Decode);
			// Decoding runs in liberal mode, and encoding uses 64-character lines with CRLF
			// breaks. ReInit, Flush and the finalize step in Read repeat this same setup.
			_.fBase64Decode.LiberalMode = true;
			SBEncoding.__Global.B64InitializeEncoding(ref _.fBase64Encode, 64, SBTypes.TSBEOLMarker.emCRLF, false);
			_.fWriteMode = false;
			SBUtils.__Global.SetLength(ref _.fReadBuf, 2048000);
		}
		
		/// <summary>
		/// This constructor only allocates the read buffer and does not set up the codec contexts.
		/// </summary>
		public TElBase64Stream(Stream Stream, int StreamLen = -1, int SplitOnLen = 0) : base(Stream, StreamLen, SplitOnLen)
		{
			TElBase64Stream _ = this;
			SBUtils.__Global.SetLength(ref _.fReadBuf, 2048000);
		}
		
		public override void Destroy()
		{
			TElBase64Stream _ = this;
			SBUtils.__Global.ReleaseArray(ref _.fReadBuf);
			SBUtils.__Global.ReleaseArray(ref _.fOutBuffer);
			base.Destroy();
		}
		
		public override void ReInit(Stream Stream, int StreamLen = -1, int SplitOnLen = 0)
		{
			TElBase64Stream _ = this;
			_.fInReadBuf = 0;
			_.fInOutBuf = 0;
			_.fWriteMode = false;
			SBEncoding.__Global.B64InitializeDecoding(ref _.fBase64Decode);
			_.fBase64Decode.LiberalMode = true;
			SBEncoding.__Global.B64InitializeEncoding(ref _.fBase64Encode, 64, SBTypes.TSBEOLMarker.emCRLF, false);
			// fOutBuffer starts at 3 bytes and grows in Read whenever a decode needs more room.
			SBUtils.__Global.SetLength(ref _.fOutBuffer, 3);
			base.ReInit(Stream, StreamLen, SplitOnLen);
		}
		
		public override int Read(byte[] Buffer, int Offset, int Count)
		{
			TElBase64Stream _ = this;
			int result = 0;
			int I = default(int);
			int TailLen = default(int);
			int OutLen = default(int);
			result = 0;
			_.fWriteMode = false;
			TailLen = 0;
			
			while (true)
			{
				// A refill happens only when no more than Count decoded bytes are buffered.
				if (_.fInOutBuf <= Count)
				{
					TailLen = _.fInReadBuf;
					// Reads more input only while fStreamLen is positive, and at most 2047992 -
					// fInReadBuf bytes. This leaves the last 8 bytes of the 2048000-byte buffer
					// unused.
					if (_.fStreamLen > 0)
						TailLen = _.fInReadBuf + _.ReadFromInnerStream(ref _.fReadBuf, _.fInReadBuf, 2047992 - _.fInReadBuf);
					if (TailLen > 0)
					{
						OutLen = 0;
						// When this decode returns false, fOutBuffer is grown to fInOutBuf +
						// OutLen and the call is repeated. A second false ends Read with the bytes
						// already copied.
						if (!SBEncoding.__Global.B64Decode(ref _.fBase64Decode, _.fReadBuf, 0, TailLen, ref _.fOutBuffer, _.fInOutBuf, ref OutLen))
						{
							if (SBUtils.__Global.GetLength(_.fOutBuffer) < _.fInOutBuf + OutLen)
								SBUtils.__Global.SetLength(ref _.fOutBuffer, _.fInOutBuf + OutLen);
							if (!SBEncoding.__Global.B64Decode(ref _.fBase64Decode, _.fReadBuf, 0, TailLen, ref _.fOutBuffer, _.fInOutBuf, ref OutLen))
								return result;
							_.fInOutBuf += OutLen;
						}
					}
					// With no input left, or with fStreamLen at zero, the decoder is finalized.
					// The first call at offset 0 yields OutLen, the buffer is grown, and the
					// second call writes the tail at fInOutBuf. The decoder is then reset in
					// liberal mode for the next block.
					if (TailLen == 0 || _.fStreamLen == 0)
					{
						OutLen = 0;
						SBEncoding.__Global.B64FinalizeDecoding(ref _.fBase64Decode, ref _.fOutBuffer, 0, ref OutLen);
						if (SBUtils.__Global.GetLength(_.fOutBuffer) < _.fInOutBuf + OutLen)
							SBUtils.__Global.SetLength(ref _.fOutBuffer, _.fInOutBuf + OutLen);
						SBEncoding.__Global.B64FinalizeDecoding(ref _.fBase64Decode, ref _.fOutBuffer, _.fInOutBuf, ref OutLen);
						SBEncoding.__Global.B64InitializeDecoding(ref _.fBase64Decode);
						_.fBase64Decode.LiberalMode = true;
						_.fInOutBuf += OutLen;
					}
				}
				if (_.fInOutBuf >= Count)
					I = Count;
				else
					I = _.fInOutBuf;
				if (I > _.fInOutBuf)
					I = _.fInOutBuf;
				if (result + I > Count)
					I = Count - result;
				// Zero means nothing more could be decoded, so the partial result is returned.
				if (I == 0)
					return result;
				SBUtils.__Global.SBMove(_.fOutBuffer, 0, Buffer, Offset + result, I);
				// Shifts the leftover decoded bytes down to index 0, so the buffer always starts
				// with the next unread byte.
				SBUtils.__Global.SBMove(_.fOutBuffer, I, _.fOutBuffer, 0, _.fInOutBuf - I);
				result += I;
				_.fInOutBuf -= I;
				_.fInReadBuf = 0;
				if (result == Count)
					return result;
			}
		}
		
		public override int WriteEx(byte[] Buffer, int Offset, int Count)
		{
			TElBase64Stream _ = this;
			int result = 0;
			byte[] B64Buf = null;
			int I = 0;
			int J = 0;
			int OutSize = 0;
			// Returns Count, the number of input bytes consumed, not the number of Base64
			// characters written.
			result = Count;
			_.fWriteMode = true;
			if (Count == 0)
				return result;
			// Input is encoded in chunks of at most 2048000 bytes; for example, 5000000 bytes go
			// as 2048000, 2048000 and 904000. The scratch buffer holds the estimated encoded size
			// plus 1024.
			I = (int)SBUtils.__Global.Min((long)Count, 2048000L);
			OutSize = SBEncoding.__Global.B64EstimateEncodedSize(_.fBase64Encode, I) + 1024;
			SBUtils.__Global.SetLength(ref B64Buf, OutSize);
			
			while (Count > 0)
			{
				J = (int)SBUtils.__Global.Min((long)I, (long)Count);
				// OutSize is reset to the buffer length before each call, and it comes back as the
				// number of bytes actually produced.
				OutSize = SBUtils.__Global.GetLength(B64Buf);
				SBEncoding.__Global.B64Encode(ref _.fBase64Encode, Buffer, Offset, J, ref B64Buf, 0, ref OutSize);
				SBStreams.__Global.StreamWrite(_.fStream, B64Buf, 0, OutSize);
				Offset += J;
				Count -= J;
			}
			SBUtils.__Global.ReleaseArray(ref B64Buf);
			return result;
		}
		
		public override void Flush()
		{
			TElBase64Stream _ = this;
			byte[] B64Buf = null;
			int OutLen = 0;
			// Runs only when encoded output is still pending. The first finalize call gets the
			// tail size and the second fills the tail. The encoder is then reset for further
			// writes before the tail is written.
			if (_.fStream != null && _.fWriteMode && _.fBase64Encode.TailBytes != 0)
			{
				OutLen = 0;
				SBEncoding.__Global.B64FinalizeEncoding(ref _.fBase64Encode, ref B64Buf, 0, ref OutLen);
				SBUtils.__Global.SetLength(ref B64Buf, OutLen);
				SBEncoding.__Global.B64FinalizeEncoding(ref _.fBase64Encode, ref B64Buf, 0, ref OutLen);
				SBEncoding.__Global.B64InitializeEncoding(ref _.fBase64Encode, 64, SBTypes.TSBEOLMarker.emCRLF, false);
				_.fStream.Write(B64Buf, 0, OutLen);
				SBUtils.__Global.ReleaseArray(ref B64Buf);
			}
			// The read counters are cleared in every case, which drops any decoded bytes still
			// buffered.
			_.fInReadBuf = 0;
			_.fInOutBuf = 0;
		}
		
		public static string GetEncodingName() { return GetEncodingName(MetaClass.Instance); }
		public static string GetEncodingName(TElMimeEncodingStream.MetaClass _)
		{
			string result = default(string);
			result = "Base64";
			return result;
		}
		public override SBMIMEStream.TElCustomMIMEStream.MetaClass GetMetaClass()
		{ return MetaClass.Instance; }
		new public class MetaClass : SBMIMEEnc.TElMimeEncodingStream.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			
			protected MetaClass() { }
			
			public override Type ActualType()
			{ return typeof(TElBase64Stream); }
			
			protected internal override int GetSplitOutLenDefault()
			{ return TElBase64Stream.GetSplitOutLenDefault(this); }
			
			public override object @new()
			{
				return new TElBase64Stream();
			}
			
			public override object @new(Stream Stream, int StreamLen, int SplitOnLen)
			{
				return new TElBase64Stream(Stream, StreamLen, SplitOnLen);
			}
			
			public override string GetEncodingName()
			{ return TElBase64Stream.GetEncodingName(this); }
		}
	}
}
