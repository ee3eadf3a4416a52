/*
 * Defines the shared base for ASN.1 tree tags. It holds the identifier octet, the offset, sizes
 * and depth recorded for a tag, and a read-only flag, and exposes them through properties. Its
 * virtual hooks (constructed flag, encoded length, unknown-size check, load and save) return
 * neutral values here, and several are overridden in TElASN1SimpleTag. The convenience overloads
 * of LoadFromBuffer, LoadFromStream and SaveToBuffer all funnel into those virtual methods.
 * InternalToString renders one dump line from the recorded fields.
 */
using System;
using System.IO;

using SBASN1;
using SBTypes;
using SBUtils;
using SBBaseClasses;

namespace SBASN1Tree {
	public partial class TElASN1CustomTag: TSBLightweightDisposableBase {
		/// <summary>
		/// Identifier octet as a whole. The low five bits are the tag number (see GetTagNum), and
		/// CheckType compares the whole byte.
		/// </summary>
		protected internal byte FTagId;
		protected internal bool FWriteHeader;
		/// <summary>
		/// When set, the tag uses the indefinite-length form. InternalToString then prints l=inf
		/// instead of the size.
		/// </summary>
		protected internal bool FUndefSize;
		protected internal long FTagOffset;
		protected internal long FTagSize;
		protected internal int FTagHeaderSize;
		protected internal long FTagContentSize;
		/// <summary>
		/// Nesting level. The constructor sets it to 0, and InternalToString indents the tag name
		/// by this many spaces.
		/// </summary>
		protected internal short FDepth;
		/// <summary>
		/// Checked by CheckNotReadOnly before content changes. Outside code can only read it,
		/// through the ReadOnly property.
		/// </summary>
		protected internal bool FReadOnly;
		protected internal TElASN1CustomTag FRootTag;

		protected internal virtual bool GetConstrained() { bool result = false; return result; }
		
		/// <summary>
		/// Keeps only the low five bits of the identifier octet: 0x30 gives 0x10, and 0x02 stays
		/// 0x02.
		/// </summary>
		protected internal byte GetTagNum() { byte result = 0; result = (byte)(FTagId & 0x1F); return result; }
		
		protected internal virtual System.Int64 GetEncodedLen() { Int64 result = 0; return result; }
		
		protected internal virtual bool UnknownSize() { bool result = false; return result; }
		
		protected internal virtual string InternalToString(TSBASN1DisplayFormat DisplayFormat) {
			string result = null;
			TElASN1CustomTag self = this;
			int Depth;
			// With offset 10, depth 2, header size 2 and size 5, the result is 00000010:d=02 hl=2
			// l=00000005 prim: followed by two spaces and the display name.
			result = String.Format("{0:D8}", FTagOffset) + ":d=" + String.Format("{0:D2} ", FDepth) + "hl=" + String.Format("{0:D1} ", FTagHeaderSize);
			if (FUndefSize)
				result += "l=inf     ";
			else
				result = result + "l=" + String.Format("{0:D8}", FTagSize);
			result += " ";
			if (self.IsConstrained)
				result += "cons";
			else
				result += "prim";
			result += ": ";
			// The loop below appends FDepth spaces. With FDepth 0, Depth is -1, the guard fails
			// and no indent is added.
			Depth = FDepth - 1;
			int i;
			i = 0;
			if (i <= Depth)
				do {
					result += " ";
					++i;
				} while (!(i == Depth + 1));
			result += __Global.GetTagDisplayName(FTagId);
			return result;
		}
		
		/// <summary>
		/// Throws rather than returning a flag, so a mutator that calls it first makes no change on
		/// a read-only tag.
		/// </summary>
		protected internal void CheckNotReadOnly() {
			if (FReadOnly) {
				throw new EElASN1Error(525, "Cannot modify a read-only tag");
			}
		}

		public TElASN1CustomTag() {
			FWriteHeader = true;
			FDepth = 0;
			FReadOnly = false;
			FRootTag = null;
		}
		
		public virtual bool LoadFromBuffer(byte[] Buffer, bool ReadOnly) {
			bool result = false;
			return result;
		}

		public virtual bool LoadFromBuffer(byte[] Buffer, int StartIndex, int Count, bool ReadOnly) {
			// The limit is checked before the copy is allocated, so an oversized Count fails
			// without allocating.
			if (Count > __Global.G_MaxASN1BufferLength) {
				throw new EElASN1RestrictionViolationError(518, "Max ASN.1 buffer length exceeded");
			}
			byte[] buffer = null;
			try
			{
				// Copies the requested slice into its own array so the single-array overload sees
				// only those bytes. The finally block releases the copy even if loading throws.
				buffer = new byte[Count];
				SBUtils.__Global.SBMove(Buffer, StartIndex, buffer, 0, Count);
				return LoadFromBuffer(buffer, ReadOnly);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray<byte>(ref buffer);
			}
		}
		
		public bool LoadFromBuffer(byte[] Buffer) {
			bool result = LoadFromBuffer(Buffer, false);
			return result;
		}
		
		public bool LoadFromBuffer(byte[] Buffer, int StartIndex, int Count) {
			bool result = LoadFromBuffer(Buffer, StartIndex, Count, false);
			return result;
		}

		public bool SaveToBuffer(ref byte[] Buffer, ref int Size) {
			bool result = false;
			// Grows the buffer only when the caller asks for more than it holds; a null buffer
			// counts as length 0.
			if ((Size > (Buffer == null ? 0 : Buffer.Length))) {
				Buffer = new byte[Size];
			}
			// Both branches make the same call. Only a non-zero Size leads to the array being cut
			// to the Size reported back.
			if (Size == 0) {
				result = SaveToBuffer(ref Buffer, 0, ref Size);
			}
			else {
				result = SaveToBuffer(ref Buffer, 0, ref Size);
				SBUtils.__Global.SetLength(ref Buffer, Size);
			}
			return result;
		}
		
		public virtual bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size) {
			bool result = false;
			return result;
		}
		
		public bool CheckType(byte TagId, bool isConstrained) {
			bool result = false;
			TElASN1CustomTag self = this;
			// Both the whole identifier octet and the constructed flag must match, so the right id
			// in the other form fails.
			result = FTagId == TagId && isConstrained == self.IsConstrained;
			return result;
		}
		
		public bool LoadFromStream(System.IO.Stream Stream, System.Int64 Count = 0) {
			bool result = LoadFromStream(Stream, false, Count);
			return result;
		}
		
		public virtual bool LoadFromStream(System.IO.Stream Stream, bool ReadOnly, System.Int64 Count = 0) {
			bool result = false;
			return result;
		}
		
		public virtual void SaveToStream(System.IO.Stream Stream) {}
		
		// Conversions to the derived tag classes are plain casts (C# allows no user-defined conversion to a derived type).
	}

	public partial class TElASN1CustomTag {
		public byte TagId {
			get {
				return FTagId;
			}
			set {
				FTagId = value;
			}
		}

		public bool UndefSize {
			get {
				return FUndefSize;
			}
			set {
				FUndefSize = value;
			}
		}

		public bool WriteHeader {
			get {
				return FWriteHeader;
			}
			set {
				FWriteHeader = value;
			}
		}

		/// <summary>
		/// Computed on each access from the virtual GetConstrained, so it follows the subclass.
		/// </summary>
		public bool IsConstrained {
			get {
				bool result = GetConstrained();
				return result;
			}
		}

		public byte TagNum {
			get {
				byte result = 0;
				TElASN1CustomTag self = this;
				result = self.GetTagNum();
				return result;
			}
		}
		
		public System.Int64 TagOffset {
			get {
				return FTagOffset;
			}
		}

		public System.Int64 TagSize {
			get {
				return FTagSize;
			}
		}

		public int TagHeaderSize {
			get {
				return FTagHeaderSize;
			}
		}

		public System.Int64 TagContentSize {
			get {
				return FTagContentSize;
			}
		}

		public short Depth {
			get {
				return FDepth;
			}
		}

		public bool ReadOnly {
			get {
				return FReadOnly;
			}
		}
	}
}
