/*
 * Drives dearmoring through a state machine in FState. In state 0, input is buffered until
 * SearchForHeaderLine accepts a header block; states 2 and 3 pass blocks to hae; state 4 collects
 * bytes in FSpool until a full end line is present; 255 means finished. DataAvailable reads up to
 * FBytesNeeded bytes, converts them to UTF-8 when FInputEncoding is not 2, and calls ProcessBlock.
 * With MultiPart set, the bytes after one end line are parsed as the start of the next armored
 * block.
 */
using System;
using SBPGPStreams;
using SBStringList;
using SBTypes;
using SBUtils;
using SBStrUtils;
using SBPGPConstants;
using SBPGPExceptions;
using SBPGPUtils;
using SBConstants;
using SBEncoding;
using static SBUtils.__Global;
using static SBPGPUtils.__Global;
using static SBEncoding.__Global;

namespace SBPGPStreams
{
	public partial class TElPGPDearmoringStream : TElPGPStream
	{
		protected internal byte FLastChar;
		protected internal TSBBase64Context FContext;
		protected internal string FHeader;
		protected internal TElStringList FHeaders = new TElStringList();
		protected internal byte[] FSpool;
		protected internal byte[] FUnicodeSpool;
		protected internal UInt32 FCRC;
		/// <summary>
		/// How many bytes the next DataAvailable asks the input for.
		/// </summary>
		protected internal UInt32 FBytesNeeded;
		protected internal TNotifyEvent FOnInfo;
		protected internal bool FMultiPart = false;
		/// <summary>
		/// Any value other than 2 makes DataAvailable convert input to UTF-8 first, and Initialize
		/// derives FASCIICharSize from it.
		/// </summary>
		protected internal Int32 FInputEncoding = 2;
		protected internal Int32 FASCIICharSize = 1;

		/// <summary>
		/// Grows FSpool by Size, then copies the bytes into its new tail.
		/// </summary>
		protected internal void WriteToSpoolBuffer(byte[] Buffer, Int32 Index, Int32 Size)
		{
			SetLength(ref FSpool, ((FSpool == null) ? 0 : FSpool.Length) + Size);
			SBMove(Buffer, Index, FSpool, (Int32)(((FSpool == null) ? 0 : FSpool.Length) - Size), Size);
		}

		protected internal override void Initialize()
		{
			// Resets the per-block fields but keeps MultiPart, InputEncoding and the handlers,
			// which lets ProcessBlock call this between parts.
			SetLength(ref FSpool, 0);
			SetLength(ref FUnicodeSpool, 0);
			FCRC = 0xB704CE;
			FState = 0;
			SetLength(ref FHeader, 0);
			FHeaders.Clear();

			FASCIICharSize = BytesInEncoding(FInputEncoding);

			// Reads 65536 bytes at a time until the tail search narrows the request.
			FBytesNeeded = 1 << 16;
			B64InitializeDecoding(ref FContext);
		}

		protected internal override void ProcessBlock(byte[] Buffer, Int32 Index, Int32 Size)
		{
			if (FState == 0)
			{
				WriteToInternalBuffer(Buffer, Index, Size);
				if (SearchForHeaderLine())
				{
					FState = 2;
					FLastChar = 0;
					// Whatever followed the header block in FBuffer is handed on at once.
					hae(FBuffer, 0, ((FBuffer == null) ? 0 : FBuffer.Length));
				}
			}
			else if (FState == 2 || FState == 3)
			{
				hae(Buffer, Index, Size);
			}
			else if (FState == 4)
			{
				WriteToSpoolBuffer(Buffer, Index, Size);
				if (SearchForTailLine(FSpool))
				{
					if (!FMultiPart)
					{
						NFinalize();
						if (FOnFinish != null)
							FOnFinish(this);
					}
					else
					{
						SetLength(ref FBuffer, 0);

						// The bytes after the end line go into the cleared FBuffer. Initialize
						// then sets state 0, and the empty ProcessBlock call searches those bytes
						// for the next header.
						Int32 copyLength = CopyPastTail(FSpool);
						WriteToInternalBuffer(FSpool, copyLength, ((FSpool == null) ? 0 : FSpool.Length) - copyLength);

						Initialize();
						ProcessBlock(null, 0, 0);
					}
				}
			}
		}

		protected internal override void NFinalize()
		{
			FState = 255;
			FBytesNeeded = 0;
		}

		public override void Destroy()
		{
			// FreeAndNil takes an object by ref, so the list passes through a local variable and
			// FHeaders ends up null.
			object headers = FHeaders;
			FreeAndNil(ref headers);
			FHeaders = headers as TElStringList;
			ReleaseArray(ref FSpool);
			ReleaseArray(ref FUnicodeSpool);
			ReleaseString(ref FHeader);
			base.Destroy();
		}

		public override void DataAvailable()
		{
			Byte[] Buf = null;
			try
			{
				Int32 Size;
				Int32 j;
				Boolean eof = false;
				SetLength(ref Buf, (Int32)FBytesNeeded);
				Size = ReadFromInput(ref Buf, (Int32)FBytesNeeded, ref eof);
				SetLength(ref Buf, Size);

				if (FInputEncoding == 2)
				{
					ProcessBlock(Buf, 0, Size);
				}
				else
				{
					j = ((FUnicodeSpool == null) ? 0 : FUnicodeSpool.Length);
					SetLength(ref FUnicodeSpool, j + Size);
					SBMove(Buf, 0, FUnicodeSpool, j, Size);

					j = ((FUnicodeSpool == null) ? 0 : FUnicodeSpool.Length);
					Size = 0;
					// The first call gets an output size of 0, and Buf is resized to the Size it
					// reports before the second call. Bytes from j onward stay in FUnicodeSpool
					// for the next read.
					UnicodeMessageToUtf8(FInputEncoding, FUnicodeSpool, 0, ref j, Buf, 0, ref Size);
					SetLength(ref Buf, Size);

					UnicodeMessageToUtf8(FInputEncoding, FUnicodeSpool, 0, ref j, Buf, 0, ref Size);
					SetLength(ref Buf, Size);

					if (j < ((FUnicodeSpool == null) ? 0 : FUnicodeSpool.Length))
						SBMove(FUnicodeSpool, j, FUnicodeSpool, 0, ((FUnicodeSpool == null) ? 0 : FUnicodeSpool.Length) - j);

					SetLength(ref FUnicodeSpool, ((FUnicodeSpool == null) ? 0 : FUnicodeSpool.Length) - j);

					ProcessBlock(Buf, 0, Size);
				}

				if (eof)
				{
					// Input may end before the stream finishes only in multipart mode while it
					// waits for another header, that is, after the last part.
					if ((FState != 255) && !((FState == 0) && (FMultiPart)))
						throw new EElPGPDearmoringStreamException("Unexpected end of data");

					if (FState != 255)
					{
						NFinalize();
						if (FOnFinish != null)
							FOnFinish(this);
					}
				}
			}
			finally
			{
				ReleaseArray(ref Buf);
			}
		}

		public String Boundary
		{
			get
			{
				return FHeader;
			}
		}
		public TElStringList Headers
		{
			get
			{
				return FHeaders;
			}
		}
		public bool MultiPart
		{
			get
			{
				return FMultiPart;
			}
			set
			{
				FMultiPart = value;
			}
		}
		public Int32 InputEncoding
		{
			get
			{
				return FInputEncoding;
			}
			set
			{
				FInputEncoding = value;
			}
		}

		public event TNotifyEvent OnInfo
		{
			add
			{
				FOnInfo = Delegate.Combine(FOnInfo, value) as TNotifyEvent;
			}
			remove
			{
				FOnInfo = Delegate.Remove(FOnInfo, value) as TNotifyEvent;
			}
		}

		public TElPGPDearmoringStream() : base() { }

		public override TElPGPStream.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		public class MetaClass : TElPGPStream.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected MetaClass() { }

			public override Type ActualType() 
			{
				return typeof(TElPGPDearmoringStream);
			}
			public object @new() 
			{
				return new TElPGPDearmoringStream();
			}
		}
	}
}
