/*
 * Provides a write-only Stream that turns data written to it into output on a destination stream
 * through three overridable hooks. The first Write calls InitializeDecompression once, and each
 * Write then passes its byte range to DecompressNextChunk and writes any non-empty result to the
 * destination. FinalizeOutput calls FinalizeDecompression and writes whatever trailing bytes it
 * returns. The base hooks do no decoding: chunks are copied through unchanged and finalization
 * yields nothing, so subclasses supply the real work. The stream cannot be read or repositioned,
 * and Read throws EElDecompressingStreamError.
 */
using System;

using SBUtils;
using System.IO;

namespace SBComprStream
{
	/// <summary>
	/// Subclasses override the protected hooks, and callers write data in order, call
	/// FinalizeOutput, then dispose.
	/// </summary>
	public class TElCustomDecompressingStream  :  Stream 
	{
		
		
		/// <summary>
		/// Receives all produced output, and is handed to FreeAndNil in Destroy only when
		/// ReleaseDestStream was true.
		/// </summary>
		private Stream FDestStream;
		protected virtual void InitializeDecompression()
		{
		}
		
		protected virtual byte[] DecompressNextChunk(byte[] Buffer, int StartIndex, int Size)
		{
			byte[] result = default(byte[]);
			// Default pass-through: Write(buf, 2, 3) forwards the 3 bytes at indices 2 to 4
			// unchanged.
			result = __Global.CloneArray(Buffer, StartIndex, Size);
			return result;
		}
		
		protected virtual byte[] FinalizeDecompression()
		{
			byte[] result = default(byte[]);
			// Returns an empty array, so by default FinalizeOutput writes nothing to the
			// destination.
			result = __Global.EmptyArray();
			return result;
		}
		
		protected override void Dispose(bool Disposing)
		{
			// Destroy runs only on explicit disposal, not from a finalizer path, so the
			// destination stream is touched only when Disposing is true.
			if (Disposing)
				Destroy();

			base.Dispose(Disposing);
		}
		
		private long FRead;
		
		private long FWritten;
		
		/// <summary>
		/// Set to an empty array in the constructor and released in Destroy.
		/// </summary>
		private byte[] FSpool;
		
		/// <summary>
		/// Set on the first Write so that InitializeDecompression runs once per stream, and checked
		/// by FinalizeOutput so that finalization runs only after at least one write.
		/// </summary>
		private bool FInitialized;
		
		private bool FFinalized;

		private bool FReleaseDestStream;
		
		public TElCustomDecompressingStream(Stream DestStream, bool ReleaseDestStream = false)
		{
			FDestStream = DestStream;
			FRead = 0;
			FWritten = 0;
			__Global.SetLength(ref FSpool, 0);
			FInitialized = false;
			FFinalized = false;

			FReleaseDestStream = ReleaseDestStream;
		}
		
		/// <summary>
		/// Call FinalizeOutput before disposing, because when ReleaseDestStream is true this passes
		/// the destination to FreeAndNil and stores the result back, so the destination must not be
		/// used afterwards.
		/// </summary>
		public virtual void Destroy()
		{
			if (FReleaseDestStream)
			{
object DestObj = FDestStream;
				__Global.FreeAndNil(ref DestObj);
FDestStream = (Stream)DestObj;
			}

			__Global.ReleaseArray(ref FSpool);
		}
		
		/// <summary>
		/// Sends the trailing output to the destination. With no prior Write nothing was
		/// initialized, so nothing is written and FFinalized stays false.
		/// </summary>
		public void FinalizeOutput()
		{
			byte[] OutputChunk = default(byte[]);
			if (FInitialized)
			{
				OutputChunk = FinalizeDecompression();
				if (__Global.GetLength(OutputChunk) > 0)
					FDestStream.Write(OutputChunk, 0, __Global.GetLength(OutputChunk));
				FFinalized = true;
				__Global.ReleaseArray(ref OutputChunk);
			}

			else
			{
				OutputChunk = __Global.EmptyArray();
			}
		}
		
		public override bool CanRead
		{
			get
			{
				bool result = false;
				result = false;
				return result;
			}
		}
		
		public override bool CanSeek
		{
			get
			{
				bool result = false;
				result = false;
				return result;
			}
		}
		
		public override bool CanWrite
		{
			get
			{
				bool result = true;
				result = true;
				return result;
			}
		}
		
		#region Length
		
		/// <summary>
		/// Reports FWritten rather than any length of the destination stream, and Position and Seek
		/// return the same counter.
		/// </summary>
		public override long Length
		{
			get
			{
				long result = 0;
				result = FWritten;
				return result;
			}
		}
		
		#endregion
		
		public override long Position
		{
			get
			{
				long result = 0;
				result = FWritten;
				return result;
			}

			// Assignments are ignored, since the stream cannot seek.
			set
			{}
		}
		
		public override void Flush()
		{}
		
		public override long Seek(long Offset, SeekOrigin Origin)
		{
			long result = 0;
// Only zero-offset requests from End or Current return FWritten; every other request returns 0,
// and nothing moves in either case.
if ( (Origin == SeekOrigin.End) && (Offset == 0) )
				result = FWritten;

			else if ( (Origin == SeekOrigin.Current) && (Offset == 0) )
				result = FWritten;

			else
				result = 0;

			return result;
		}
		
		public override void SetLength(long Value)
		{}
		
		public override int Read(byte[] Buffer, int Offset, int Count)
		{
			throw new EElDecompressingStreamError("Stream does not support reading");
		}
		
		public override void Write(byte[] Buffer, int Offset, int Count)
		{
			byte[] DecomprBuffer = default(byte[]);
			// Lazy start: the hook runs on the first call even when Count is 0, and that first
			// call is what lets FinalizeOutput run later.
			if (!FInitialized)
			{
				InitializeDecompression();
				FInitialized = true;
			}

			DecomprBuffer = DecompressNextChunk(Buffer, Offset, Count);
			// A hook may return an empty array when a chunk yields no output yet, and the
			// destination is written only when there are bytes.
			if (__Global.GetLength(DecomprBuffer) > 0)
				FDestStream.Write(DecomprBuffer, 0, __Global.GetLength(DecomprBuffer));
			__Global.ReleaseArray(ref DecomprBuffer);
		}
		
	
		public Stream DestStream
		{
			get
			{
				return FDestStream;
			}
		}

	}
	
	/// <summary>
	/// Thrown by Read; its constructors forward unchanged to ESecureBlackboxError.
	/// </summary>
	internal class EElDecompressingStreamError : SBBaseClasses.ESecureBlackboxError
	{
		public EElDecompressingStreamError(string AMessage) : base(AMessage)
		{
		}
		
		public EElDecompressingStreamError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
		
		public EElDecompressingStreamError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElDecompressingStreamError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElDecompressingStreamError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		public EElDecompressingStreamError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElDecompressingStreamError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElDecompressingStreamError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElDecompressingStreamError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElDecompressingStreamError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElDecompressingStreamError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElDecompressingStreamError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElDecompressingStreamError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElDecompressingStreamError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElDecompressingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElDecompressingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElDecompressingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElDecompressingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElDecompressingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
