/*
 * Implements a primitive ASN.1 tag whose content lives in a TElASN1DataSource and writes it out
 * with BER headers. SaveToStream takes one of two paths. For unknown-size content or a positive
 * FragmentSize it streams the source until a read returns nothing. Otherwise it writes the
 * known-size content, with an optional definite or indefinite length header. SaveToBufferUndefSize
 * writes the indefinite form into a caller buffer, and GetEncodedLen predicts the byte count for a
 * single-octet tag. OnContentWriteBegin and OnContentWriteEnd fire around the content bytes on
 * both stream paths.
 */
using System;
using System.Linq;

using SBASN1;
using SBTypes;
using SBUtils;
using System.IO;

namespace SBASN1Tree {
	public partial class TElASN1SimpleTag: TElASN1CustomTag {
		/// <summary>
		/// Created by the constructor and freed in Destroy. The Content property and every save
		/// path read through it.
		/// </summary>
		protected internal TElASN1DataSource FDataSource;
		/// <summary>
		/// When positive, SaveToStream splits the content into pieces of this many bytes, each with
		/// its own header.
		/// </summary>
		protected internal int FFragmentSize;
		protected internal TNotifyEvent FOnContentWriteBegin;
		protected internal TNotifyEvent FOnContentWriteEnd;

		protected internal bool SaveToBufferUndefSize(ref byte[] Buffer, int StartIndex, ref int Size) {
			bool result = false;
			TElASN1SimpleTag self = this;
			byte[] cont_buf = null;
			int cont_size;
			// Unknown-size content has no size up front, so the content is fetched here just to
			// measure it.
			if (UnknownSize()) {
				cont_buf = self.GetContent();
				cont_size = cont_buf == null ? 0 : cont_buf.Length;
			}
			else {
				cont_size = (int)FDataSource.Size;
			}
			int rdlen;
			try {
				// Needs four bytes beyond the content: the tag, 0x80, and two zero end octets.
				// With 10 content bytes and a Size of 12, it sets Size to 14 and returns false.
				if ((4 + cont_size) > Size) {
					Size = 4 + cont_size;
					result = false;
				}
				else {
					cont_buf = self.GetContent();
					Buffer[StartIndex] = FTagId;
					Buffer[StartIndex + 1] = 0x80;
					// Copies no more than the measured size, even if the fetched content is
					// longer.
					rdlen = (int)SBUtils.__Global.Min((long)cont_size, (long)(cont_buf == null ? 0 : cont_buf.Length));
					SBUtils.__Global.SBMove(cont_buf, 0, Buffer, StartIndex + 2, rdlen);
					Buffer[StartIndex + 2 + cont_size] = 0;
					Buffer[StartIndex + 3 + cont_size] = 0;
					result = true;
					Size = rdlen + 4;
				}
			} finally {
				// The fetched content copy is released on every path.
				SBUtils.__Global.ReleaseArray<byte>(ref cont_buf);
			}
			return result;
		}
		
		protected internal override bool GetConstrained() { bool result = false; result = false; return result; }

		protected internal void SetContent(byte[] Value) {
			TElASN1SimpleTag self = this;
			self.CheckNotReadOnly();
			// Init copies the value, so the caller may keep modifying its array.
			FDataSource.Init(Value);
		}
		
		protected internal byte[] GetContent() {
			byte[] result = null;
			result = FDataSource.ToBuffer();
			return result;
		}

		protected internal override bool UnknownSize() {
			bool result = false;
			result = FDataSource.UnknownSize;
			return result;
		}

		protected internal override System.Int64 GetEncodedLen() {
			Int64 result = 0;
			Int64 len_size;
			Int64 tmp_len;
			result = FDataSource.Size;
			if (!FWriteHeader) {}
			else if (FUndefSize) {
				result = result + 4;
			}
			else {
				tmp_len = result;
				// For 100 content bytes the result is 1 + 1 + 100 = 102. For 300 bytes, len_size
				// goes 1, 2, 3, giving 1 + 3 + 300 = 304. Indefinite length adds four bytes, and
				// without a header only the content counts.
				if (tmp_len <= 127) {
					len_size = 1;
				}
				else {
					len_size = 1;
					while (tmp_len > 0) {
						tmp_len >>= 8;
						len_size = len_size + 1;
					};
				}
				result = 1 + len_size + result;
			}
			return result;
		}

		public TElASN1SimpleTag() {
			FFragmentSize = 0;
			FDataSource = new TElASN1DataSource();
		}

		public override void Destroy() {
			object clParam_FDataSource = FDataSource; SBUtils.__Global.FreeAndNil(ref clParam_FDataSource); FDataSource = (TElASN1DataSource)clParam_FDataSource;
			base.Destroy();
		}
		
		public static TElASN1SimpleTag CreateInstance() {
			TElASN1SimpleTag result = new TElASN1SimpleTag();
			return result;
		}

		public override bool LoadFromBuffer(byte[] Buffer, bool ReadOnly) {
			bool result = false;
			return result;
		}

		public override bool LoadFromStream(System.IO.Stream Stream, bool ReadOnly, System.Int64 Count = 0) {
			bool result = false;
			return result;
		}

		public override void SaveToStream(System.IO.Stream Stream) {
			TElASN1SimpleTag self = this;
			Int64 OldPos, ContentSize;
			int TotalRead;
			byte[] ContentBuf = null;
			byte[] SourceBuf = null;
			try {
				// Streaming path, taken when the source has no known size or fragments were
				// requested. It returns when done and skips the known-size path below.
				if (UnknownSize() || (self.FragmentSize > 0)) {
					OldPos = Stream.Position;
					ContentSize = 0;
					// Without fragments, a six-byte header is written: the tag, 0x84 (four length
					// octets follow) and four placeholder bytes, which are patched once the
					// content has been counted.
					if (FFragmentSize <= 0) {
						SBUtils.__Global.SetLength(ref SourceBuf, 32 * 1024);
						SBUtils.__Global.SetLength(ref ContentBuf, 6);
						ContentBuf[0] = self.TagId;
						ContentBuf[1] = (byte)(0x84);
						Stream.Write(ContentBuf, 0, ContentBuf == null ? 0 : ContentBuf.Length);
					}
					else {
						SBUtils.__Global.SetLength(ref SourceBuf, FFragmentSize);
						// With the constructed bit 0x20 set, the fragments are wrapped in an
						// indefinite-length outer tag. Without it, the fragments follow one
						// another with no wrapper.
						if ((FTagId & 0x20) != 0) {
							SBUtils.__Global.SetLength(ref ContentBuf, 2);
							ContentBuf[0] = FTagId;
							ContentBuf[1] = 0x80;
							Stream.Write(ContentBuf, 0, ContentBuf == null ? 0 : ContentBuf.Length);
						}
					}
					if (FOnContentWriteBegin != null)
					{
						FOnContentWriteBegin(this);
					}
					do {
						// ContentSize is both the running total and the read offset; the loop ends
						// on the first read that returns 0.
						TotalRead = FDataSource.Read(SourceBuf, 0, SourceBuf == null ? 0 : SourceBuf.Length, ContentSize);
						ContentSize = ContentSize + TotalRead;
						if (TotalRead > 0) {
							if (FFragmentSize > 0) {
								if ((FTagId & 0x20) != 0) {
									// The constructed bit is cleared only while ComposeHeader runs
									// and is set back afterwards, so FTagId ends unchanged.
									FTagId = (byte)(FTagId & ~0x20);
									ContentBuf = self.ComposeHeader(TotalRead);
									FTagId |= 0x20;
								}
								else {
									ContentBuf = self.ComposeHeader(TotalRead);
								}
								Stream.Write(ContentBuf, 0, ContentBuf == null ? 0 : ContentBuf.Length);
							}
							Stream.Write(SourceBuf, 0, (int)TotalRead);
						}
					} while (!(TotalRead == 0));
					if (FOnContentWriteEnd != null)
					{
						FOnContentWriteEnd(this);
					}
					if (FFragmentSize <= 0) {
						Stream.Seek(OldPos, System.IO.SeekOrigin.Begin);
						// ContentBuf still holds the tag and 0x84, so the 32-bit count goes in
						// from index 2 and the six-byte header is rewritten in place. The stream
						// must support seeking, and it is left just past the content.
						SBUtils.__Global.GetBytes32((uint)ContentSize, ref ContentBuf, 2);
						Stream.Write(ContentBuf, 0, ContentBuf == null ? 0 : ContentBuf.Length);
						Stream.Seek(OldPos + 6 + ContentSize, System.IO.SeekOrigin.Begin);
					}
					else {
						// Closes the constructed wrapper with the two zero end-of-contents octets.
						if ((FTagId & 0x20) != 0) {
							SBUtils.__Global.SetLength(ref ContentBuf, 2);
							ContentBuf[0] = 0;
							ContentBuf[1] = 0;
							Stream.Write(ContentBuf, 0, ContentBuf == null ? 0 : ContentBuf.Length);
						}
					}
					return;
				}
				ContentSize = FDataSource.Size;
				if (FWriteHeader) {
					if (FUndefSize) {
						SBUtils.__Global.SetLength(ref ContentBuf, 2);
						ContentBuf[0] = self.TagId;
						ContentBuf[1] = 0x80;
					}
					else
						ContentBuf = self.ComposeHeader(ContentSize);
					Stream.Write(ContentBuf, 0, ContentBuf == null ? 0 : ContentBuf.Length);
				}
				if (FOnContentWriteBegin != null)
				{
					FOnContentWriteBegin(this);
				}
				// A virtual source with SkipVirtualData writes no content bytes, even though a
				// definite-length header above already states ContentSize.
				if (!((FDataSource.SourceType == TSBASN1DataSourceType.dstVirtual) && FDataSource.SkipVirtualData)) {
					OldPos = 0;
					SBUtils.__Global.SetLength(ref SourceBuf, 32 * 1024);
					// Copies in chunks of at most 32 KiB, each read at OldPos, which here counts
					// content bytes rather than a stream position.
					while (OldPos < ContentSize) {
						TotalRead = FDataSource.Read(SourceBuf, 0, (int)SBUtils.__Global.Min((long)32 * 1024, ContentSize - OldPos), OldPos);
						Stream.Write(SourceBuf, 0, (int)TotalRead);
						OldPos = OldPos + TotalRead;
					}
				}
				if (FOnContentWriteEnd != null)
				{
					FOnContentWriteEnd(this);
				}
				// The end-of-contents octets are written only when an indefinite header was
				// written.
				if (FWriteHeader && FUndefSize) {
					SBUtils.__Global.SetLength(ref ContentBuf, 2);
					ContentBuf[0] = 0;
					ContentBuf[1] = 0;
					Stream.Write(ContentBuf, 0, 2);
				}
			} finally {
				SBUtils.__Global.ReleaseArray<byte>(ref ContentBuf);
				SBUtils.__Global.ReleaseArray<byte>(ref SourceBuf);
			}
		}
		
		/// <summary>
		/// Each get builds a new array through the data source, and each set goes through the
		/// read-only check.
		/// </summary>
		public byte[] Content {
			get {
				TElASN1SimpleTag self = this;
				return self.GetContent();
			}
			set {
				TElASN1SimpleTag self = this;
				self.SetContent(value);
			}
		}

		public TElASN1DataSource DataSource {
			get {
				return FDataSource;
			}
		}

		public int FragmentSize {
			get {
				return FFragmentSize;
			}
			set {
				FFragmentSize = value;
			}
		}

		public event TNotifyEvent OnContentWriteBegin {
			add {
				FOnContentWriteBegin += value;
			}
			remove {
				FOnContentWriteBegin -= value;
			}
		}

		public event TNotifyEvent OnContentWriteEnd {
			add {
				FOnContentWriteEnd += value;
			}
			remove {
				FOnContentWriteEnd -= value;
			}
		}
	}

}
