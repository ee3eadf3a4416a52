using System;
using System.Collections.Generic;
using System.IO;
using SBASN1;

namespace SBASN1
{
	/// <summary>
	/// The BER decoder of the parser. Each call decodes one element header (X.690 8.1) and raises the events:
	/// OnTagHeader(identifier octet, total length or 0 when indefinite, header length, indefinite), then OnTag.
	/// OnTag's Size is header plus content. A constructed element is entered (its children follow in later calls)
	/// unless the handler clears Valid, then its content is skipped. A primitive element's content comes in Data;
	/// in asynchronous mode it is offered through OnDataAvailable/OnData instead (or skipped), after OnTag, as it is
	/// when longer than MaxSimpleTagLength. End-of-contents octets close the innermost indefinite element and are
	/// reported as a tag of type asn1tEOC when RaiseOnEOC is set. Returns -1 when no element is left.
	/// </summary>
	public partial class TElASN1Parser
	{
		readonly List<long> FOpenEnds = new List<long>();

		protected internal int DecodeField(bool RaiseEvents)
		{
			if (FCurrDepth == 0) FOpenEnds.Clear();
			if (FMaxDataLength > 0 && FReadSize >= FMaxDataLength) return -1;
			byte id = 0;
			if (DoReadByte(ref id) <= 0) return -1;
			FReadSize++;
			int headerLen = 1;
			short cls = (short)(id >> 6);
			bool cons = (id & 0x20) != 0;
			uint tag = (uint)(id & 0x1F);
			if (tag == 0x1F)
			{
				tag = 0;
				byte c;
				do
				{
					c = asn1ReadByte();
					headerLen++;
					if (tag > 0x1FFFFFF) throw new EElASN1Error(514, "Tag size too large");
					tag = (tag << 7) | (uint)(c & 0x7F);
				} while ((c & 0x80) != 0);
			}
			byte l = asn1ReadByte();
			headerLen++;
			bool undef = false;
			long len = 0;
			if (l == 0x80)
			{
				if (!cons) throw new EElASN1Error(513, "Invalid ASN1 sequence");
				undef = true;
			}
			else if ((l & 0x80) != 0)
			{
				int n = l & 0x7F;
				if (n > 8) throw new EElASN1Error(514, "Invalid ASN1 length value");
				for (int i = 0; i < n; i++)
				{
					len = (len << 8) | asn1ReadByte();
					headerLen++;
				}
				if (len < 0) throw new EElASN1Error(514, "Invalid ASN1 length value");
			}
			else
				len = l;
			if (!undef && FMaxDataLength > 0 && len > FMaxDataLength - FReadSize)
				throw new EElASN1Error(514, "Invalid ASN1 length value");
			long total = undef ? 0 : headerLen + len;
			if (FOnTagHeader != null)
				FOnTagHeader(this, id, total, headerLen, undef);
			bool valid = true;
			if (id == 0 && len == 0)
			{
				// end-of-contents
				if (FOpenEnds.Count > 0 && FOpenEnds[FOpenEnds.Count - 1] < 0)
				{
					FOpenEnds.RemoveAt(FOpenEnds.Count - 1);
					FCurrDepth--;
				}
				if (FRaiseOnEOC)
					DoTag(__Global.asn1tEOC, false, 0, 0, null, 0, ref valid);
				CloseFinished();
				return 0;
			}
			if (cons)
			{
				DoTag(cls, true, tag, total, null, 0, ref valid);
				if (!undef && !valid)
				{
					long c = len;
					if (c > 0) asn1Skip(ref c);
				}
				else
				{
					if (FCurrDepth >= __Global.SB_MAX_ASN1_DEPTH)
						throw new EElASN1Error(515, __Global.SMaxDepthExceeded);
					FCurrDepth++;
					FOpenEnds.Add(undef ? -1 : FReadSize + len);
				}
			}
			else if (FAsyncDataMode)
			{
				DoTag(cls, false, tag, total, null, 0, ref valid);
				bool ret = false;
				object userData = null;
				if (FOnDataAvailable != null)
					FOnDataAvailable(this, id, len, ref ret, ref userData);
				long left = len;
				if (ret && FOnData != null)
				{
					AdjustDataBufferIfNeeded();
					bool skipRest = false;
					while (left > 0 && !skipRest)
					{
						int n = (int)Math.Min(left, FDataBlockSize);
						asn1Read(ref FIntBufData, n);
						left -= n;
						FOnData(this, userData, FIntBufData, 0, n, ref skipRest);
					}
				}
				if (left > 0) asn1Skip(ref left);
				if (ret && FOnDataCompleted != null)
					FOnDataCompleted(this, userData);
			}
			else if (FMaxSimpleTagLength > 0 && len > FMaxSimpleTagLength)
			{
				DoTag(cls, false, tag, total, null, 0, ref valid);
				long c = len;
				if (c > 0) asn1Skip(ref c);
			}
			else
			{
				byte[] data = new byte[len];
				if (len > 0) asn1Read(ref data, (int)len);
				DoTag(cls, false, tag, total, data, 0, ref valid);
			}
			CloseFinished();
			return 0;
		}

		/// <summary>Leaves the definite-length constructed elements whose content has been read.</summary>
		void CloseFinished()
		{
			while (FOpenEnds.Count > 0 && FOpenEnds[FOpenEnds.Count - 1] >= 0 && FReadSize >= FOpenEnds[FOpenEnds.Count - 1])
			{
				FOpenEnds.RemoveAt(FOpenEnds.Count - 1);
				FCurrDepth--;
			}
		}
	}
}

namespace SBASN1Tree
{
	public partial class TElASN1CustomTag
	{
		/// <summary>Identifier octet and DER length octets of a tag with ContentSize content bytes.</summary>
		protected internal byte[] ComposeHeader(long ContentSize)
		{
			byte[] len;
			if (ContentSize < 128)
				len = new byte[] { (byte)ContentSize };
			else
			{
				List<byte> b = new List<byte>();
				long v = ContentSize;
				while (v > 0)
				{
					b.Insert(0, (byte)(v & 0xFF));
					v >>= 8;
				}
				b.Insert(0, (byte)(0x80 | b.Count));
				len = b.ToArray();
			}
			byte[] r = new byte[1 + len.Length];
			r[0] = FTagId;
			Array.Copy(len, 0, r, 1, len.Length);
			return r;
		}

		// Members of the simple and constructed tags, reachable on a tag held as TElASN1CustomTag.
		public byte[] Content
		{
			get { return AsSimpleTag().Content; }
			set { AsSimpleTag().Content = value; }
		}

		public TElASN1DataSource DataSource
		{
			get { return AsSimpleTag().DataSource; }
		}

		public int Count
		{
			get { return AsConstrainedTag().Count; }
		}

		public TElASN1CustomTag GetField(int Index)
		{
			return AsConstrainedTag().GetField(Index);
		}

		public bool SaveContentToBuffer(ref byte[] Buffer, ref int Size)
		{
			return AsConstrainedTag().SaveContentToBuffer(ref Buffer, ref Size);
		}

		public string SaveToString(TSBASN1DisplayFormat DisplayFormat)
		{
			if (this is TElASN1ConstrainedTag)
				return ((TElASN1ConstrainedTag)this).SaveToString(DisplayFormat);
			return InternalToString(DisplayFormat) + "\r\n";
		}

		/// <summary>This tag as a simple tag; EElASN1Error when it is constructed.</summary>
		public TElASN1SimpleTag AsSimpleTag()
		{
			TElASN1SimpleTag t = this as TElASN1SimpleTag;
			if (t == null)
				throw new EElASN1Error("Invalid ASN.1 record: simple tag expected, constrained found");
			return t;
		}

		/// <summary>This tag as a constructed tag; EElASN1Error when it is simple.</summary>
		public TElASN1ConstrainedTag AsConstrainedTag()
		{
			TElASN1ConstrainedTag t = this as TElASN1ConstrainedTag;
			if (t == null)
				throw new EElASN1Error("Invalid ASN.1 record: constrained tag expected, simple found");
			return t;
		}
	}

	public partial class TElASN1ConstrainedTag
	{
		/// <summary>
		/// Builds the tree from the parser's tags. Children go to the innermost open indefinite-length tag (the
		/// undefined length stack), else to this tag. A definite-length constructed child parses its own content
		/// (out of the root buffer, a copy of it, or the stream) and the parser skips that content; an
		/// indefinite-length one is pushed on the stack and closed by its end-of-contents. A primitive child takes the
		/// data the parser read, or refers to it in the root buffer or the stream.
		/// </summary>
		protected internal void HandleASN1Tag(object Sender, short TagType, bool TagConstrained, uint Tag, long Size, byte[] Data, int BitRest, ref bool Valid)
		{
			if (TagType == SBASN1.__Global.asn1tEOC)
			{
				if (StackIsNotEmpty())
					StackRemoveLastEntry();
				if (FSingleLoad && StackIsEmpty())
				{
					FDataProcessed = true;
					FSizeLeft = 0;
				}
				return;
			}
			TElASN1ConstrainedTag parent = StackIsNotEmpty() ? StackGetLastEntry() : this;
			bool topLevel = StackIsEmpty();
			byte id = (byte)((TagType << 6) | (TagConstrained ? 0x20 : 0) | (Tag < 31 ? (int)Tag : 0x1F));
			long pos = FInputStream != null ? FCurrBufferIndex : FRootBufferOffset + FCurrBufferIndex;
			long contentLen = FLastUndefLen ? 0 : Size - FLastHeaderLen;
			long headerStart = pos - FLastHeaderLen - (Data != null ? Data.Length : 0);
			TElASN1CustomTag child;
			if (TagConstrained)
			{
				TElASN1ConstrainedTag c = TElASN1ConstrainedTag.CreateInstance();
				c.FRootTag = FRootTag;
				c.FReadOnly = FReadOnly;
				c.FMaxSimpleTagLength = FMaxSimpleTagLength;
				c.FStreamAccess = FStreamAccess;
				c.FCopyBuffers = FCopyBuffers;
				child = c;
			}
			else
				child = TElASN1SimpleTag.CreateInstance();
			child.FTagId = id;
			child.FUndefSize = FLastUndefLen;
			child.FTagOffset = headerStart;
			child.FTagHeaderSize = FLastHeaderLen;
			child.FTagSize = FLastUndefLen ? 0 : Size;
			child.FTagContentSize = contentLen;
			child.FDepth = (short)(parent.FDepth + 1);
			parent.FList.Add(child);
			if (TagConstrained)
			{
				TElASN1ConstrainedTag c = (TElASN1ConstrainedTag)child;
				if (FLastUndefLen)
				{
					StackAddEntry(c);
					Valid = true;
					if (FSingleLoad && topLevel)
					{
						FDataProcessed = true;
						FSizeLeft = long.MaxValue;
					}
				}
				else
				{
					bool ok;
					if (FInputStream != null)
					{
						long back = FInputStream.Position;
						FInputStream.Position = pos;
						ok = contentLen == 0 || c.LoadFromStream(FInputStream, FReadOnly, contentLen);
						FInputStream.Position = back;
					}
					else if (FCopyBuffers)
					{
						byte[] copy = new byte[contentLen];
						SBUtils.__Global.SBMove(((TElASN1ConstrainedTag)FRootTag).FBuffer, (int)pos, copy, 0, (int)contentLen);
						ok = contentLen == 0 || c.LoadFromBuffer(copy, FReadOnly);
					}
					else
						ok = contentLen == 0 || c.LoadFromRootBuffer(pos, contentLen);
					if (!ok)
						throw new EElASN1Error(513, "Invalid ASN1 sequence");
					c.FDepth = child.FDepth;
					Valid = false;
					if (FSingleLoad && topLevel)
					{
						FDataProcessed = true;
						FSizeLeft = contentLen;
					}
				}
			}
			else
			{
				TElASN1SimpleTag s = (TElASN1SimpleTag)child;
				if (Data != null)
					s.FDataSource.Init(Data);
				else if (FInputStream != null)
				{
					if (FStreamAccess == TSBASN1StreamAccess.saStoreStream)
						s.FDataSource.Init(FInputStream, pos, contentLen);
					else
					{
						byte[] d = new byte[contentLen];
						long back = FInputStream.Position;
						FInputStream.Position = pos;
						int got = 0;
						while (got < contentLen)
						{
							int r = FInputStream.Read(d, got, (int)(contentLen - got));
							if (r <= 0) break;
							got += r;
						}
						FInputStream.Position = back;
						s.FDataSource.Init(d);
					}
				}
				else
					s.FDataSource.Init((TElASN1ConstrainedTag)FRootTag, pos, contentLen);
				if (FSingleLoad && topLevel)
				{
					FDataProcessed = true;
					FSizeLeft = Data != null ? 0 : contentLen;
				}
			}
			child.FReadOnly = FReadOnly;
		}
	}

	public partial class TElASN1SimpleTag
	{
		/// <summary>
		/// Writes the tag (DER: identifier, definite length, content; only the content without WriteHeader; the
		/// indefinite form for a tag of unknown size) at StartIndex. When the Size bytes offered are too few, Size gets
		/// the length needed and the result is false.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			if (FWriteHeader && (FUndefSize || UnknownSize()))
				return SaveToBufferUndefSize(ref Buffer, StartIndex, ref Size);
			byte[] content = GetContent() ?? new byte[0];
			byte[] header = FWriteHeader ? ComposeHeader(content.Length) : new byte[0];
			int total = header.Length + content.Length;
			if (total > Size || Buffer == null || Buffer.Length < StartIndex + total)
			{
				Size = total;
				return false;
			}
			Array.Copy(header, 0, Buffer, StartIndex, header.Length);
			Array.Copy(content, 0, Buffer, StartIndex + header.Length, content.Length);
			Size = total;
			return true;
		}
	}

	public partial class TElASN1ConstrainedTag
	{
		/// <summary>As the simple tag's: the children's encodings make the content.</summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			if (FWriteHeader && FUndefSize)
				return SaveToBufferUndefSize(ref Buffer, StartIndex, ref Size);
			System.IO.MemoryStream content = new System.IO.MemoryStream();
			for (int i = 0; i < FList.Count; i++)
			{
				TElASN1CustomTag child = FList[i] as TElASN1CustomTag;
				byte[] cb = null;
				int cs = 0;
				child.SaveToBuffer(ref cb, 0, ref cs);
				cb = new byte[cs];
				if (!child.SaveToBuffer(ref cb, 0, ref cs))
					return false;
				content.Write(cb, 0, cs);
			}
			byte[] header = FWriteHeader ? ComposeHeader(content.Length) : new byte[0];
			int total = header.Length + (int)content.Length;
			if (total > Size || Buffer == null || Buffer.Length < StartIndex + total)
			{
				Size = total;
				return false;
			}
			Array.Copy(header, 0, Buffer, StartIndex, header.Length);
			content.Position = 0;
			content.Read(Buffer, StartIndex + header.Length, (int)content.Length);
			Size = total;
			return true;
		}
	}

	public partial class TElASN1StreamProcessor
	{
		/// <summary>
		/// Opens an element for each tag the parser reports; an element is closed once the parse has passed its end
		/// (definite length) or at its end-of-contents (indefinite length). Elements left open at the end are closed
		/// by the caller.
		/// </summary>
		protected void HandleASN1Tag(object Sender, short TagType, bool TagConstrained, uint Tag, long Size, byte[] Data, int BitRest, ref bool Valid)
		{
			long headerStart = FCurrOffset - FLastHeaderLen - (Data != null ? Data.Length : 0);
			CloseFinishedTags(headerStart);
			if (TagType == SBASN1.__Global.asn1tEOC)
			{
				if (FStack.Count > 1)
					CloseCurrentTag();
				return;
			}
			int id = (TagType << 6) | (TagConstrained ? 0x20 : 0) | (Tag < 31 ? (int)Tag : 0x1F);
			OpenChildTag(id, TagConstrained, headerStart, FLastHeaderUndefLen ? 0 : Size, FLastHeaderUndefLen, FLastHeaderLen);
			if (TagConstrained && !FLastHeaderUndefLen && Size - FLastHeaderLen == 0)
				CloseCurrentTag();
			Valid = true;
		}

		void CloseFinishedTags(long Position)
		{
			while (FStack.Count > 1)
			{
				TElASN1TagInfo ti = FStack[FStack.Count - 1] as TElASN1TagInfo;
				if (ti.FUndefSize || ti.FOffset + ti.FSize > Position)
					break;
				CloseCurrentTag();
			}
		}
	}
}

namespace SBASN1Tree
{
	public partial class __Global
	{
		public const int SB_ASN1_BIT_STRING = SB_ASN1_BITSTRING;
		public const int SB_ASN1_OCTSTRING = SB_ASN1_OCTETSTRING;
		public const int SB_ASN1_OBJECT_IDENTIFIER = SB_ASN1_OBJECT;
		public const int SB_ASN1_OID = SB_ASN1_OBJECT;
		public const int SB_ASN1_CONSTRUCTED = 0x20;
		public const int SB_ASN1_CONTEXT_SPECIFIC = 0x80;

		public static readonly SBConstants.TByteArrayConst SB_CERT_OID_NAME_CONSTRAINTS = SBConstants.__Global.SB_CERT_OID_NAME_CONSTRAINTS;
		public static readonly SBConstants.TByteArrayConst SB_CERT_OID_POLICY_CONSTRAINTS = SBConstants.__Global.SB_CERT_OID_POLICY_CONSTRAINTS;
		public static readonly SBConstants.TByteArrayConst SB_CERT_OID_EXTENDED_KEY_USAGE = SBConstants.__Global.SB_CERT_OID_EXTENDED_KEY_USAGE;

		/// <summary>The INTEGER content of Tag as a signed (two's complement, big-endian) number.</summary>
		public static long ASN1ReadInteger64(TElASN1CustomTag Tag)
		{
			byte[] c = Tag.AsSimpleTag().Content;
			if (c == null || c.Length == 0) return 0;
			long v = (c[0] & 0x80) != 0 ? -1 : 0;
			for (int i = 0; i < c.Length; i++) v = (v << 8) | c[i];
			return v;
		}

		public static int ASN1ReadInteger(TElASN1CustomTag Tag)
		{
			return (int)ASN1ReadInteger64(Tag);
		}

		/// <summary>The magnitude of an unsigned INTEGER: its content without the leading zero octet of the sign.</summary>
		public static byte[] ReadASN1TagData(TElASN1CustomTag Tag)
		{
			byte[] c = Tag.AsSimpleTag().Content ?? new byte[0];
			if (c.Length > 1 && c[0] == 0)
			{
				byte[] r = new byte[c.Length - 1];
				Array.Copy(c, 1, r, 0, r.Length);
				return r;
			}
			return c;
		}

		/// <summary>Makes Tag an INTEGER holding the unsigned magnitude Data.</summary>
		public static void WriteASN1TagData(TElASN1CustomTag Tag, byte[] Data)
		{
			asymWriteInteger(Tag.AsSimpleTag(), (Data == null || Data.Length == 0) ? new byte[] { 0 } : Data);
		}

		/// <summary>Identifier octet and DER length octets for ContentLength content bytes.</summary>
		public static byte[] ASN1WriteTagAndLength(byte Tag, long ContentLength)
		{
			System.Collections.Generic.List<byte> r = new System.Collections.Generic.List<byte>();
			r.Add(Tag);
			if (ContentLength < 128)
				r.Add((byte)ContentLength);
			else
			{
				System.Collections.Generic.List<byte> l = new System.Collections.Generic.List<byte>();
				long v = ContentLength;
				while (v > 0) { l.Insert(0, (byte)(v & 0xFF)); v >>= 8; }
				r.Add((byte)(0x80 | l.Count));
				r.AddRange(l);
			}
			return r.ToArray();
		}
	}
}
