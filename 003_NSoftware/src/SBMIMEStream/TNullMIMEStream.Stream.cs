/*
 * Implements a stream that keeps only a position and a size, and never reads from or writes to the
 * caller's buffers. Read and WriteEx both advance the position by Count and grow the size once the
 * position passes it, so writing 100 bytes to a new stream leaves Position and Length at 100.
 * Seeking and setting Position change only the counter, and SetSize pulls the position back when
 * the size shrinks below it.
 */
using System;
using System.IO;
using SBUtils;
using SBX509;
using SBAlgorithm;
using SBMIMEStream;
namespace SBMIMEStream
{
	using TSBBoolean = System.Boolean;
	using TSBByte = System.Byte;
	using TSBChar = System.Char;
	using TSBInt16 = System.Int16;
	using TSBUInt16 = System.UInt16;
	using TSBInt32 = System.Int32;
	using TSBUInt32 = System.UInt32;
	using TSBInt64 = System.Int64;
	using TSBUInt64 = System.UInt64;
	using TSBString = System.String;
	using PSBChar = System.Char;
	using PSBString = System.String;
	using TDateTime = System.DateTime;
	using TSBError = System.Int32;
	using TSBEnum = System.Int32;
	using TSBSize = System.Int32;
	using TSBCryptoProviderType = System.Int32;
	using TSBMessageHandle = System.IntPtr;
	using TSBMessageIndex = System.Int32;
	using TSBHandle = System.IntPtr;

	public partial class TNullMIMEStream : TElCustomMIMEStream
		{
			protected internal long fPosition;

			protected internal long fSize;


			/// <summary>
			/// Keeps the position within the new size; for example, position 50 with NewSize 20
			/// gives position 20.
			/// </summary>
			protected internal override void SetSize(long NewSize)
			{
				this.fSize = NewSize;
				if (this.fPosition > this.fSize)
				{
					this.fPosition = this.fSize;
				}
			}

			public TNullMIMEStream()
				: base()
			{
				this.fPosition = 0;
				this.fSize = 0;
			}

			/// <summary>
			/// A size of zero or less gives an empty stream.
			/// </summary>
			public TNullMIMEStream(long ASize = 0)
				: base()
			{
				this.fPosition = 0;
				if (ASize <= 0)
				{
					this.fSize = 0;
				}
				else
				{
					this.fSize = (long)(ASize);
				}
			}

			protected internal override long GetSize()
			{
				long __result = this.fSize;
				return __result;
			}

			/// <summary>
			/// Reports Count bytes as read but leaves Buffer unchanged; reading past the end
			/// extends the size instead of stopping.
			/// </summary>
			public override int Read(System.Byte[] Buffer, int Offset, int Count)
			{
				this.fPosition += (long)(Count);
				if (this.fPosition > this.fSize)
				{
					this.fSize = this.fPosition;
				}
				int __result = (int)(Count);
				return __result;
			}


			public override int WriteEx(System.Byte[] Buffer, int Offset, int Count)
			{
				this.fPosition += (long)(Count);
				if (this.fPosition > this.fSize)
				{
					this.fSize = this.fPosition;
				}
				int __result = (int)(Count);
				return __result;
			}

			public override long Position
			{
				get
				{
					long __result = this.fPosition;
					return __result;
				}
				set 
				{
					this.Seek(value, System.IO.SeekOrigin.Begin);
				}
			}

			public override long Length
			{
				get
				{
					long __result = (long)(this.fSize);
					return __result;
				}
			}

			public override void SetLength(long Value)
			{
			}

			/// <summary>
			/// soBeginning sets the position to Offset, soCurrent adds Offset to it, and the call
			/// returns the resulting position.
			/// </summary>
			public override long Seek(long Offset, TSeekOrigin Origin)
			{
				{
					TSeekOrigin origin = Origin;
					if (origin == TSeekOrigin.soBeginning)
					{
						this.fPosition = Offset;
					}
					else if (origin == TSeekOrigin.soCurrent || origin == TSeekOrigin.soEnd)
					{
						this.fPosition += Offset;
					}
				}
				long __result = (long)(this.fPosition);
				return __result;
			}
		}
}
