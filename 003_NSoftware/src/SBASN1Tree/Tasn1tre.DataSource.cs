/*
 * Supplies a tag's content bytes from one of four kinds of source, chosen by the last Init call.
 * The kinds are a byte array (copied or shared), a window of a stream, a window of a root tag's
 * FBuffer, or a virtual source whose bytes come from the OnVirtualDataNeeded handler. Read copies
 * a slice at a content-relative offset, ToBuffer returns the whole content as a new array, and
 * Size reports its length. Each Init overload sets FSourceType and only the fields that kind uses,
 * so values from an earlier kind may stay. Clone copies the kind-specific fields to another
 * instance, and CloneVirtual makes the copy a virtual source of equal size.
 */
using System;
using System.Linq;

using SBASN1;
using SBTypes;
using SBUtils;
using SBBaseClasses;
using System.IO;

namespace SBASN1Tree {
	public class TElASN1DataSource: TSBDisposableBase {
		protected Stream FContentStream;
		/// <summary>
		/// Start of the content inside the stream or the root tag's buffer; Read and ToBuffer add
		/// their offset to it.
		/// </summary>
		protected Int64 FContentOffset;
		/// <summary>
		/// Content length for stream, reference and virtual sources. Buffer sources take their
		/// length from FContent instead.
		/// </summary>
		protected Int64 FContentSize;
		protected byte[] FContent;
		/// <summary>
		/// Root tag whose FBuffer holds the bytes for the reference kind. The window must fit
		/// inside that buffer, or Read and ToBuffer throw.
		/// </summary>
		protected TElASN1ConstrainedTag FContentRefRootTag;
		/// <summary>
		/// True when a stream's length is not known. Reads then go forward from the stream's
		/// current position and ignore offsets.
		/// </summary>
		protected bool FUnknownSize;
		protected TSBASN1DataSourceType FSourceType;
		protected TSBASN1VirtualDataNeededEvent FOnVirtualDataNeeded;
		/// <summary>
		/// When set, a virtual source yields no bytes even if a handler is attached.
		/// </summary>
		protected bool FSkipVirtualData;
		
		/// <summary>
		/// A buffer source reports its array length (0 when null). Every other kind reports
		/// FContentSize, which is 0 for an unknown-size stream.
		/// </summary>
		protected Int64 GetSize() { Int64 result = 0; result = 0; switch (FSourceType) { case TSBASN1DataSourceType.dstBuffer: result = FContent == null ? 0 : FContent.Length; break; case TSBASN1DataSourceType.dstReference: result = FContentSize; break; case TSBASN1DataSourceType.dstStream: result = FContentSize; break; case TSBASN1DataSourceType.dstVirtual: result = FContentSize; break; } return result; }

		public override void Destroy() {
			SBUtils.__Global.ReleaseArray<byte>(ref FContent);
			FContentStream = null;
			base.Destroy();
		}

		public void Init(byte[] Value) {
			FUnknownSize = false;
			FSourceType = TSBASN1DataSourceType.dstBuffer;
			// Stores a copy, so later changes to the caller's array do not alter the content.
			FContent = SBUtils.__Global.CloneArray<byte>(Value);
			FSkipVirtualData = false;
		}

		public void Init(Stream Stream, Int64 Offset, Int64 Size) {
			FUnknownSize = false;
			FSourceType = TSBASN1DataSourceType.dstStream;
			FContentStream = Stream;
			FContentOffset = Offset;
			// A Size of 0 means everything from Offset to the end: a 100-byte stream with Offset
			// 10 gives a size of 90.
			if (Size == 0) {
				Size = Stream.Length - Offset;
			}
			FContentSize = Size;
			FSkipVirtualData = false;
		}

		public void Init(Stream Stream, bool UnknownSize) {
			FSourceType = TSBASN1DataSourceType.dstStream;
			FContentStream = Stream;
			FUnknownSize = UnknownSize;
			FSkipVirtualData = false;
			// A known size spans from the stream's current position to its end, captured now. With
			// an unknown size, offset and size stay 0 and Read works sequentially.
			if (!UnknownSize) {
				FContentOffset = Stream.Position;
				FContentSize = Stream.Length - FContentOffset;
			}
			else {
				FContentOffset = 0;
				FContentSize = 0;
			}
		}

		public void Init(byte[] Buffer, int StartIndex, int Size) {
			FUnknownSize = false;
			FSourceType = TSBASN1DataSourceType.dstBuffer;
			// Copies Size bytes starting at StartIndex into a fresh internal array.
			SBUtils.__Global.SetLength(ref FContent, Size);
			SBUtils.__Global.SBMove(Buffer, StartIndex, FContent, 0, FContent == null ? 0 : FContent.Length);
			FSkipVirtualData = false;
		}

		public void Init(TElASN1ConstrainedTag RootTag, Int64 Offset, Int64 Length) {
			// Sets neither FUnknownSize nor FSkipVirtualData, so both keep the values left by
			// earlier use of this instance.
			FSourceType = TSBASN1DataSourceType.dstReference;
			FContentRefRootTag = RootTag;
			FContentOffset = Offset;
			FContentSize = Length;
		}

		public void InitNoCopy(byte[] Value) {
			FUnknownSize = false;
			FSourceType = TSBASN1DataSourceType.dstBuffer;
			// Keeps the caller's array itself, so later changes the caller makes to it show
			// through in the content.
			FContent = Value;
			FSkipVirtualData = false;
		}

		public void InitVirtual(Int64 Size) {
			FUnknownSize = false;
			FSourceType = TSBASN1DataSourceType.dstVirtual;
			FSkipVirtualData = false;
			FContentSize = Size;
		}
		
		public int Read(byte[] Buffer, int StartIndex, int Size, Int64 Offset) {
			int result = 0;
			switch (FSourceType) {
				case TSBASN1DataSourceType.dstBuffer:
					// Returns at most what remains after Offset: with 10 bytes, Offset 4 and Size
					// 100, six bytes are copied.
					result = (int)SBUtils.__Global.Min((FContent == null ? 0 : FContent.Length) - Offset, (long)Size);
					SBUtils.__Global.SBMove(FContent, (int)(Offset), Buffer, StartIndex, result);
					break;
				case TSBASN1DataSourceType.dstStream:
						if (!FUnknownSize) {
							result = (int)SBUtils.__Global.Min(FContentSize - Offset, (long)Size);
							// Repositions the stream on every call, so Offset counts from the
							// start of the content and the stream's position moves as a side
							// effect. The count returned is what the stream actually delivered.
							FContentStream.Position = FContentOffset + Offset;
							result = FContentStream.Read(Buffer, StartIndex, result);
						}
						else {
							// Unknown size: Offset is ignored, and up to Size bytes are read from
							// wherever the stream stands.
							result = Size;
							result = FContentStream.Read(Buffer, StartIndex, result);
						}
					break;
				case TSBASN1DataSourceType.dstVirtual:
						if (!FSkipVirtualData && FOnVirtualDataNeeded != null) {
							// The handler must set result to the number of bytes it wrote. Because
							// result starts at 0, a handler that leaves it alone reports nothing
							// read.
							result = 0;
							FOnVirtualDataNeeded(this, Offset, Buffer, StartIndex, Size, ref result);
						}
						else {
							result = 0;
						}
					break;
				case TSBASN1DataSourceType.dstReference:
						if (FContentRefRootTag == null) {
							throw new EElASN1Error(519, "Internal error");
						}
						// Checks that the whole window lies inside the root tag's buffer before
						// copying.
						if ((FContentOffset + FContentSize) > (FContentRefRootTag.FBuffer == null ? 0 : FContentRefRootTag.FBuffer.Length)) {
							throw new EElASN1Error(519, "Internal error");
						}
						result = (int)SBUtils.__Global.Min(FContentSize - Offset, (long)Size);
						SBUtils.__Global.SBMove(FContentRefRootTag.FBuffer, (int)(FContentOffset + Offset), Buffer, StartIndex, result);
					break;
				default:
					result = 0;
					break;
			}
			return result;
		}
		
		public void Clone(TElASN1DataSource Dest) {
			Dest.FSourceType = FSourceType;
			Dest.FUnknownSize = FUnknownSize;
			Dest.FSkipVirtualData = FSkipVirtualData;
			// Only the buffer kind gets a fresh copy. The other kinds share the stream, root tag
			// or handler with this instance.
			if (FSourceType == TSBASN1DataSourceType.dstBuffer) {
				Dest.FContent = SBUtils.__Global.CloneArray<byte>(FContent);
			}
			else if (FSourceType == TSBASN1DataSourceType.dstVirtual) {
				Dest.FContentSize = FContentSize;
				Dest.FOnVirtualDataNeeded = FOnVirtualDataNeeded;
			}
			else if (FSourceType == TSBASN1DataSourceType.dstStream) {
				Dest.FContentStream = FContentStream;
				Dest.FContentOffset = FContentOffset;
				Dest.FContentSize = FContentSize;
			}
			else if (FSourceType == TSBASN1DataSourceType.dstReference) {
				Dest.FContentRefRootTag = FContentRefRootTag;
				Dest.FContentOffset = FContentOffset;
				Dest.FContentSize = FContentSize;
			}
		}
		
		/// <summary>
		/// Makes Dest virtual with the same size but does not pass on this instance's handler.
		/// </summary>
		public void CloneVirtual(TElASN1DataSource Dest) {
			Dest.FSourceType = TSBASN1DataSourceType.dstVirtual;
			Dest.FUnknownSize = FUnknownSize;
			Dest.FSkipVirtualData = FSkipVirtualData;
			switch (FSourceType) {
				case TSBASN1DataSourceType.dstBuffer:
					Dest.FContentSize = (FContent == null ? 0 : FContent.Length);
					break;
				case TSBASN1DataSourceType.dstStream:
				case TSBASN1DataSourceType.dstReference:
				case TSBASN1DataSourceType.dstVirtual:
					Dest.FContentSize = FContentSize;
					break;
			}
		}
		
		public byte[] ToBuffer() {
			byte[] result = null;
			int ContentSize, Rd;
			byte[] temp_buf = null;
			switch (FSourceType) {
				case TSBASN1DataSourceType.dstBuffer:
					result = SBUtils.__Global.CloneArray<byte>(FContent);
					break;
				case TSBASN1DataSourceType.dstStream:
					if (!FUnknownSize) {
						SBUtils.__Global.SetLength(ref result, (int)FContentSize);
						FContentStream.Position = FContentOffset;
						// A single Read call. The array is then cut to the count actually read, so
						// a short read gives shorter content.
						Rd = FContentStream.Read(result, 0, result == null ? 0 : result.Length);
						SBUtils.__Global.SetLength(ref result, Rd);
					}
					else {
						SBUtils.__Global.SetLength(ref result, 0);
						SBUtils.__Global.SetLength(ref temp_buf, 32 * 1024);
						try {
							// Reads 32 KiB chunks until the stream reports 0 bytes, appending each
							// chunk to the result.
							do {
								ContentSize = result == null ? 0 : result.Length;
								Rd = FContentStream.Read(temp_buf, 0, 32 * 1024);
								if (Rd > 0) {
									SBUtils.__Global.SetLength(ref result, ContentSize + Rd);
									SBUtils.__Global.SBMove(temp_buf, 0, result, ContentSize, Rd);
								}
							} while (!(Rd == 0));
						} finally {
							SBUtils.__Global.ReleaseArray<byte>(ref temp_buf);
						}
					}
					break;
				case TSBASN1DataSourceType.dstVirtual:
					if (FSkipVirtualData || FOnVirtualDataNeeded == null) {
						result = SBUtils.__Global.CloneArray<byte>(SBUtils.__Global.EmptyArray<byte>());
					}
					else {
						SBUtils.__Global.SetLength(ref result, (int)FContentSize);
						Rd = 0;
						// The handler is asked for the whole content in one call. The result keeps
						// FContentSize bytes whatever count the handler reports.
						FOnVirtualDataNeeded(this, 0, result, 0, result == null ? 0 : result.Length, ref Rd);
						SBUtils.__Global.SetLength(ref result, (int)FContentSize);
					}
					break;
				case TSBASN1DataSourceType.dstReference:
					if (FContentRefRootTag == null) {
						throw new EElASN1Error(519, "Internal error");
					}
					if ((FContentOffset + FContentSize) > (FContentRefRootTag.FBuffer == null ? 0 : FContentRefRootTag.FBuffer.Length)) {
						throw new EElASN1Error(519, "Internal error");
					}
					// Copies the window out of the root tag's buffer into a new array.
					SBUtils.__Global.SetLength(ref result, (int)FContentSize);
					SBUtils.__Global.SBMove(FContentRefRootTag.FBuffer, (int)FContentOffset, result, 0, result == null ? 0 : result.Length);
					break;
				default:
					result = SBUtils.__Global.CloneArray<byte>(SBUtils.__Global.EmptyArray<byte>());
					break;
			}
			return result;
		}

		public System.Int64 Size {
			get {
				System.Int64 result = 0;
				TElASN1DataSource self = this;
				result = self.GetSize();
				return result;
			}
		}

		public bool UnknownSize {
			get {
				return FUnknownSize;
			}
		}

		public bool SkipVirtualData {
			get {
				return FSkipVirtualData;
			}
			set {
				FSkipVirtualData = value;
			}
		}

		public TSBASN1DataSourceType SourceType {
			get {
				return FSourceType;
			}
		}

		public event TSBASN1VirtualDataNeededEvent OnVirtualDataNeeded {
			add {
				FOnVirtualDataNeeded += value;
			}
			remove {
				FOnVirtualDataNeeded -= value;
			}
		}
	}
}
