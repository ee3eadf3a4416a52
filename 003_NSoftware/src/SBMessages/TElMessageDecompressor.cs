/*
 * Unpacks PKCS#7 compressed-data messages, either from a byte range into a caller's buffer or from
 * one stream to another, and returns an integer code where 0 means success. Both Decompress paths
 * first parse the input with TElPKCS7Message, reject any other content type, and keep a copy of
 * the inner ContentType. The buffer path runs zlib over the whole compressed content, and
 * ZLibOutput appends each output chunk to FZLibSpool. The stream path instead reads from a
 * TElZlibDecompressingStream in 32768-byte chunks and relays its progress to FOnProgress.
 */
using System;
using System.IO;
using SBUtils;
using SBTypes;
using SBBaseClasses;
using SBPKCS7;
using SBZlib;

namespace SBMessages
{
	[PopulateAsyncMethods(true)]
	public partial class TElMessageDecompressor : TElMessageProcessor 
	{
		/// <summary>
		/// Collects decompressed bytes across zlib callbacks during one DecompressContent call;
		/// that method empties it before and after each call.
		/// </summary>
		private byte[] FZLibSpool;

		private byte[] FContentType;

		/// <summary>
		/// Appends Size bytes from Buffer to FZLibSpool, growing it each time; chunks of 100 and 40
		/// bytes leave 140. It returns true for every chunk.
		/// </summary>
		private System.Boolean ZLibOutput(byte[] Buffer, System.Int32 Size, Object Param)
		{
			System.Boolean Result = false;
			System.Int32 OldLen = 0;
			OldLen = (FZLibSpool != null ? FZLibSpool.Length : 0);
			SBUtils.__Global.SetLength(ref FZLibSpool, OldLen + Size);
			SBUtils.__Global.SBMove(Buffer, 0, FZLibSpool, OldLen, Size);

			Result = true;

			return Result;
		}
		
		/// <summary>
		/// OutSize is both input and output: on entry it gives the capacity of OutBuffer, and on
		/// return it holds the decompressed length. If OutSize is 100 and the data inflates to 250
		/// bytes, nothing is copied, OutSize becomes 250 and the result is false, so a caller can
		/// resize and retry.
		/// </summary>
		protected System.Boolean DecompressContent(byte[] InBuffer, ref byte[] OutBuffer, ref System.Int32 OutSize)
		{
			TZlibContext Context = new TZlibContext();

			Context = default(TZlibContext);

			System.Boolean Result = false;
			SBUtils.__Global.SetLength(ref FZLibSpool, 0);
			SBZlib.__Global.InitializeDecompressionEx(ref Context, true);
			SBZlib.__Global.DecompressEx(ref Context, InBuffer, (uint)(InBuffer != null ? InBuffer.Length : 0), ZLibOutput, null);
			SBZlib.__Global.FinalizeDecompressionEx(ref Context);
			if (OutSize < (FZLibSpool != null ? FZLibSpool.Length : 0))
			{
				OutSize = (FZLibSpool != null ? FZLibSpool.Length : 0);
				Result = false;
			}
			else
			{
				OutSize = (FZLibSpool != null ? FZLibSpool.Length : 0);
				SBUtils.__Global.SBMove(FZLibSpool, 0, OutBuffer, 0, OutSize);
				Result = true;
			}
			SBUtils.__Global.SetLength(ref FZLibSpool, 0);
			return Result;
		}
		
		protected Stream CreateDecompressingStream(TElPKCS7CompressedData Source)
		{
			System.IO.Stream Result = null;
			Result = new TElZlibDecompressingStream(Source);
			((TElZlibDecompressingStream)(Result)).OnProgress += new TSBProgressEvent(OnDecompressingStreamProgress);

			return Result;
		}
		
		/// <summary>
		/// Cancel starts as false, so without an FOnProgress handler decompression is never
		/// cancelled.
		/// </summary>
		protected void OnDecompressingStreamProgress(Object Sender, System.Int64 Total, System.Int64 Current, ref System.Boolean Cancel)
		{
			Cancel = false;
			if (FOnProgress != null)
				FOnProgress(this, Total, Current, ref Cancel);
		}

		public TElMessageDecompressor(SBBaseClasses.Component AOwner):base()
		{
			FStateFlag = false;
		}

		public TElMessageDecompressor():this((SBBaseClasses.Component)null)
		{
			
		}

        public override void Destroy()
		{
			base.Destroy();
		}

		public Int32 Decompress(byte[] InBuffer, ref byte[] OutBuffer, ref Int32 OutSize)
		{
			return Decompress(InBuffer, 0, (InBuffer != null ? InBuffer.Length : 0), OutBuffer, 0, ref OutSize);
		}
		
		/// <summary>
		/// Copies InSize bytes from InStartIndex into a fresh buffer before parsing. A load error
		/// of 7715 from LoadFromBuffer becomes 8231, and any other load error becomes 8198. A
		/// message of another type gives 8222, and a too-small output gives 8196 with OutSize set
		/// to the size needed.
		/// </summary>
		public Int32 Decompress(byte[] InBuffer, Int32 InStartIndex, Int32 InSize, byte[] OutBuffer, Int32 OutStartIndex, ref Int32 OutSize)
		{
			TElPKCS7Message msg = null;
			int Result = 0;
			byte[] buffer = null;
			object freeTarget = null;
			SBUtils.__Global.CheckLicenseKey();
			if (1 - SBUtils.__Global.GetTimeLen() != 0)
				__Global.TickCounter();
			msg = new TElPKCS7Message();
			try
			{
				SBUtils.__Global.SetLength(ref buffer, InSize);
				SBUtils.__Global.SBMove(InBuffer, InStartIndex, buffer, 0, InSize);
				Result = msg.LoadFromBuffer(buffer);
				if (Result != 0)
				{
					freeTarget = msg;
					SBUtils.__Global.FreeAndNil(ref freeTarget);
					msg = null;

					if (Result == 7715)
						Result = 8231;
					else
						Result = 8198;
					return Result;
				}
				if (msg.ContentType != TSBPKCS7ContentType.ctCompressedData)
				{
					Result = 8222;

					freeTarget = msg;
					SBUtils.__Global.FreeAndNil(ref freeTarget);
					msg = null;

					return Result;
				}
				// Cloned so the content type outlives msg, which is freed below; the copy is kept
				// even if decompression then fails.
				FContentType = SBUtils.__Global.CloneArray(msg.CompressedData.ContentType);
				// The working buffer is resized to the caller's OutSize so the capacity check in
				// DecompressContent matches the room the caller offered.
				SBUtils.__Global.SetLength(ref buffer, OutSize);

				if (!DecompressContent(msg.CompressedData.CompressedContent, ref buffer, ref OutSize))
					Result = 8196;
				else
				{
					SBUtils.__Global.SBMove(buffer, 0, OutBuffer, OutStartIndex, OutSize);
					Result = 0;
				}

			}
			finally
			{
				freeTarget = msg;
				SBUtils.__Global.FreeAndNil(ref freeTarget);
				msg = null;
				SBUtils.__Global.ReleaseArray(ref buffer);
			}
			return Result;
		}
		
		/// <summary>
		/// Returns 0 once the decompressing stream is drained. Any load error becomes 8198 and a
		/// message of another type becomes 8222. InCount is narrowed to int before it is passed to
		/// LoadFromStream.
		/// </summary>
		public Int32 Decompress(System.IO.Stream InStream, System.IO.Stream OutStream, Int64 InCount = 0)
		{
			TElPKCS7Message msg = null;
			int Result = 0;
			int err = 0;
			System.IO.Stream spoolStream = null;
			Int32 read = 0;
			byte[] buffer = null;
			object freeTarget = null;
			SBUtils.__Global.CheckLicenseKey();
			if (1 - SBUtils.__Global.GetTimeLen() != 0)
				__Global.TickCounter();
			msg = new TElPKCS7Message();
			try
			{
				err = msg.LoadFromStream(InStream, (int)(InCount));
				if (err != 0)
				{
					freeTarget = msg;
					SBUtils.__Global.FreeAndNil(ref freeTarget);
					msg = null;

					err = 8198;
					Result = err;
					return Result;
				}
				if (msg.ContentType != TSBPKCS7ContentType.ctCompressedData)
				{
					err = 8222;

					freeTarget = msg;
					SBUtils.__Global.FreeAndNil(ref freeTarget);
					msg = null;

					Result = err;
					return Result;
				}
				FContentType = SBUtils.__Global.CloneArray(msg.CompressedData.ContentType);
				try
				{
					spoolStream = CreateDecompressingStream(msg.CompressedData);
					SBUtils.__Global.SetLength(ref buffer, 32768);
					do
					{
						// A read of 0 ends the loop; each nonzero read is written to OutStream as
						// is.
						read = (int)(spoolStream.Read(buffer, 0, 32768));
						if (read > 0)
							OutStream.Write(buffer, 0, read);

					} while (!(read == 0));
				}
				finally
				{
					freeTarget = spoolStream;
					SBUtils.__Global.FreeAndNil(ref freeTarget);
					spoolStream = null;
					SBUtils.__Global.ReleaseArray(ref buffer);
				}
			}
			finally
			{
				freeTarget = msg;
				SBUtils.__Global.FreeAndNil(ref freeTarget);
				msg = null;
			}

			Result = 0;
			return Result;
		}
		
		public byte[] ContentType
		{
			get
			{
				return FContentType;
			}

		}
	}
	
}
