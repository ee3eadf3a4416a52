/*
 * Serializes a tree of named nodes into a length-prefixed binary form and parses it back. Each
 * string is its UTF-8 bytes behind a 4-byte big-endian length, and each block is its bytes behind
 * the same kind of prefix. EncodeNode recurses over children and sorts parameter and child
 * encodings before joining them. DecodeNode walks the same layout, checking each declared length
 * against the bytes its caller allows. Encode and Decode are the entry points, and any bad length
 * or short read raises EElDCEncodingError with "Invalid format".
 */
using System;
using System.IO;

using SBDumper;

using SBDCEnc;



using SBLists;
using SBUtils;
using SBStrUtils;


namespace SBDCCanonEnc
{
	public class TElDCCanonEncoding : TElDCEncoding
	{
		/// <summary>
		/// Example: "ab" gives 00 00 00 02 61 62, and an empty string gives just four zero bytes;
		/// the prefix counts UTF-8 bytes, not characters.
		/// </summary>
		protected byte[] EncodeString(string S)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != default(TSBDumperDetailLevel)))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace,
			this.InternalObjectID,
			"DC",
			"SBDCCanonEnc",
			"TElDCCanonEncoding",
			"EncodeString",
			"S: " + S);
			}

			byte[] tmpResult = SBStrUtils.__Global.StrToUTF8(S);
			tmpResult = SBUtils.__Global.SBConcatArrays(SBUtils.__Global.GetByteArrayFromDWordBE((uint)((tmpResult != null)?(((Array)tmpResult).Length - 0):0)),
		tmpResult);

			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != default(TSBDumperDetailLevel)))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace,
			this.InternalObjectID,
			"DC",
			"SBDCCanonEnc",
			"TElDCCanonEncoding",
			"EncodeString",
			"Result:");

			SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace,
			this.InternalObjectID,
			"DC",
			"SBDCCanonEnc",
			"TElDCCanonEncoding",
			"EncodeString",
			tmpResult, 0, ((tmpResult != null)?(((Array)tmpResult).Length - 0):0));

			}

			return tmpResult;
		}

		/// <summary>
		/// Same prefixing as EncodeString but over raw bytes; a null array is given a zero length
		/// prefix.
		/// </summary>
		protected byte[] EncodeArray(byte[] Arr)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != default(TSBDumperDetailLevel)))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace,
			this.InternalObjectID,
			"DC",
			"SBDCCanonEnc",
			"TElDCCanonEncoding",
			"EncodeArray",
			"Arr:");

			SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace,
			this.InternalObjectID,
			"DC",
			"SBDCCanonEnc",
			"TElDCCanonEncoding",
			"EncodeArray",
			Arr, 0, ((Arr != null)?(((Array)Arr).Length - 0):0));

			}

			byte[] tmpResult = SBUtils.__Global.SBConcatArrays(SBUtils.__Global.GetByteArrayFromDWordBE((uint)((Arr != null)?(((Array)Arr).Length - 0):0)),
		Arr);

			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != default(TSBDumperDetailLevel)))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace,
			this.InternalObjectID,
			"DC",
			"SBDCCanonEnc",
			"TElDCCanonEncoding",
			"EncodeArray",
			"Result:");

			SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace,
			this.InternalObjectID,
			"DC",
			"SBDCCanonEnc",
			"TElDCCanonEncoding",
			"EncodeArray",
			tmpResult, 0, ((tmpResult != null)?(((Array)tmpResult).Length - 0):0));

			}

			return tmpResult;
		}

		/// <summary>
		/// Layout is EncodeArray(EncodeString(Name) + EncodeString(Value) + EncodeArray(params) +
		/// EncodeArray(children)). Example: Name "a", empty Value, no params or children gives 5 +
		/// 4 + 4 + 4 = 17 inner bytes, so the result is 00 00 00 11 followed by those 17, 21 bytes
		/// in all.
		/// </summary>
		protected byte[] EncodeNode(TElDCNode Node)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != default(TSBDumperDetailLevel)) && (Node != null))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug,
			this.InternalObjectID,
			"DC",
			"SBDCCanonEnc",
			"TElDCCanonEncoding",
			"EncodeNode",
			"Node Name: " + Node.Name);

				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug,
			this.InternalObjectID,
			"DC",
			"SBDCCanonEnc",
			"TElDCCanonEncoding",
			"EncodeNode",
			"Node Value: " + Node.Value);

				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug,
			this.InternalObjectID,
			"DC",
			"SBDCCanonEnc",
			"TElDCCanonEncoding",
			"EncodeNode",
			"Node NodeCount: " + SBStrUtils.__Global.IntToStr(Node.NodeCount));

			}
			byte[] st0 = { };
			byte[] st2 = { };

			TElByteArrayList sl = new TElByteArrayList();
			try
			{
				st0 = SBUtils.__Global.EmptyArray();
				// Each parameter is encoded on its own so that sorting compares whole
				// length-prefixed entries; the list's Sort, not insertion order, decides where
				// each one lands in the output.
				for (int i = 0; i <= Node.Params.Count - 1; i++)
				{
					sl.Add(this.EncodeString(Node.Params[i]));
				}

				sl.Sort();
				for (int i = 0; i <= sl.Count - 1; i++)
				{
					st0 = SBUtils.__Global.SBConcatArrays(st0, sl[i]);
				}

				st0 = this.EncodeArray(st0);
				// The same list is reused for the children after clearing.
				sl.Clear();
				st2 = SBUtils.__Global.EmptyArray();
				for (int i = 0; i <= Node.NodeCount - 1; i++)
				{
					// Children are fully encoded first and then sorted as finished byte blocks,
					// the same way as parameters.
					sl.Add(this.EncodeNode(Node[i]));
				}

				sl.Sort();
				for (int i = 0; i <= sl.Count - 1; i++)
				{
					st2 = SBUtils.__Global.SBConcatArrays(st2, sl[i]);
				}

				st2 = this.EncodeArray(st2);
				// Name and value come first, then the params block; the children block goes last,
				// and the outer length prefix then wraps the whole node.
				st0 = SBUtils.__Global.SBConcatArrays(this.EncodeString(Node.Name), this.EncodeString(Node.Value), st0);
				st0 = this.EncodeArray(SBUtils.__Global.SBConcatArrays(st0, st2));
			}
			finally
			{
				object TempSL = sl;
				SBUtils.__Global.FreeAndNil(ref TempSL);
				sl = (TElByteArrayList)TempSL;
			}
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != default(TSBDumperDetailLevel)))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace,
			this.InternalObjectID,
			"DC",
			"SBDCCanonEnc",
			"TElDCCanonEncoding",
			"EncodeNode",
			"Result:");

			SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace,
			this.InternalObjectID,
			"DC",
			"SBDCCanonEnc",
			"TElDCCanonEncoding",
			"EncodeNode",
			st0, 0, ((st0 != null)?(((Array)st0).Length - 0):0));

			}

			return st0;
		}

		/// <summary>
		/// Reads one node written by EncodeNode into Node, with Count as the limit for its outer
		/// length check. Processed reports the bytes taken: 4 for the outer prefix plus the name,
		/// value and both blocks with their prefixes. A parent subtracts that from the remaining
		/// size of its children block to know when the block is done.
		/// </summary>
		protected void DecodeNode(TElDCNode Node, Stream Stream, int Count, ref uint Processed)
		{
			uint l, p = 0;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != default(TSBDumperDetailLevel)))
			{
				if (Stream != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace,
			this.InternalObjectID,
			"DC",
			"SBDCCanonEnc",
			"TElDCCanonEncoding",
			"DecodeNode",
			"Stream:");

				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace,
			this.InternalObjectID,
			"DC",
			"SBDCCanonEnc",
			"TElDCCanonEncoding",
			"DecodeNode",
			Stream);

				}

				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug,
			this.InternalObjectID,
			"DC",
			"SBDCCanonEnc",
			"TElDCCanonEncoding",
			"DecodeNode",
			"Count: " + SBStrUtils.__Global.IntToStr(Count));

			}

			Processed = 0;
			// l is the declared body size; it must fit in Count less the 4 prefix bytes, and then
			// serves as the budget for the name, value and block prefixes.
			l = (uint)this.ReadUInt32FromStream(Stream, Count);
			if (l > (uint)(Count - 4))
			{
				throw new EElDCEncodingError("Invalid format");
			}

			Processed += 4;
			Node.Name = this.ReadStringFromStream(Stream, (int)l, ref p);
			l -= p;
			Processed += p;
			Node.Value = this.ReadStringFromStream(Stream, (int)l, ref p);
			l -= p;
			Processed += p;
			// LNodeCount here is the byte size of the params block, not a count of params.
			uint LNodeCount = (uint)this.ReadUInt32FromStream(Stream, (int)l);
			l -= 4;
			if (LNodeCount > l)
			{
				throw new EElDCEncodingError("Invalid format");
			}

			Processed += 4;
			// Each string takes at least its 4-byte prefix and never more than what remains, so
			// the loop always advances; a leftover of 1 to 3 bytes fails in ReadUInt32FromStream
			// instead of looping.
			while (LNodeCount > 0)
			{
				string ss = this.ReadStringFromStream(Stream, (int)LNodeCount, ref p);
				Node.Params.Add(ss);
				LNodeCount -= p;
				l -= p;
				Processed += p;
			}

			// Same pattern for the children block: its size is checked against what remains of l,
			// and each child is decoded recursively with the unread part of the block as its
			// limit.
			LNodeCount = (uint)this.ReadUInt32FromStream(Stream, (int)l);
			l -= 4;
			if (LNodeCount > l)
			{
				throw new EElDCEncodingError("Invalid format");
			}

			Processed += 4;
			while (LNodeCount > 0)
			{
				int i = Node.AddNode();
				TElDCNode n = Node[i];
				// p comes back as the child's full size including its outer prefix, and the loop
				// removes that from the block.
				this.DecodeNode(n, Stream, (int)LNodeCount, ref p);
				LNodeCount -= p;
				Processed += p;
			}

			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != default(TSBDumperDetailLevel)))
			{
				if (Node != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug,
			this.InternalObjectID,
			"DC",
			"SBDCCanonEnc",
			"TElDCCanonEncoding",
			"DecodeNode",
			"Node Name: " + Node.Name);

				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug,
			this.InternalObjectID,
			"DC",
			"SBDCCanonEnc",
			"TElDCCanonEncoding",
			"DecodeNode",
			"Node Value: " + Node.Value);

				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug,
			this.InternalObjectID,
			"DC",
			"SBDCCanonEnc",
			"TElDCCanonEncoding",
			"DecodeNode",
			"Node NodeCount: " + SBStrUtils.__Global.IntToStr(Node.NodeCount));

				}

				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug,
			this.InternalObjectID,
			"DC",
			"SBDCCanonEnc",
			"TElDCCanonEncoding",
			"DecodeNode",
			"Processed: " + SBStrUtils.__Global.IntToStr(Processed));

			}
		}

		/// <summary>
		/// Reads a length-prefixed UTF-8 string within MaxCount bytes; Read returns 4 plus the byte
		/// length, e.g. 6 for "ab". It fails with Invalid format when fewer than 4 bytes are
		/// allowed, when the length exceeds what is left after the prefix, or when the stream
		/// yields fewer bytes than the length.
		/// </summary>
		protected string ReadStringFromStream(Stream Stream, int MaxCount, ref uint Read)
		{
			uint i;
			byte[] st0 = { };
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != default(TSBDumperDetailLevel)))
			{
				if (Stream != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace,
			this.InternalObjectID,
			"DC",
			"SBDCCanonEnc",
			"TElDCCanonEncoding",
			"ReadStringFromStream",
			"Stream:");

				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace,
			this.InternalObjectID,
			"DC",
			"SBDCCanonEnc",
			"TElDCCanonEncoding",
			"ReadStringFromStream",
			Stream);

				}

				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug,
			this.InternalObjectID,
			"DC",
			"SBDCCanonEnc",
			"TElDCCanonEncoding",
			"ReadStringFromStream",
			"MaxCount: " + SBStrUtils.__Global.IntToStr(MaxCount));

			}
			Read = 0;
			i = (uint)this.ReadUInt32FromStream(Stream, MaxCount);
			MaxCount -= 4;
			Read += 4;
			if (i > (uint)MaxCount)
			{
				throw new EElDCEncodingError("Invalid format");
			}

			SBUtils.__Global.SetLength(ref st0, (int)i);
			if (Stream.Read(st0, 0, (st0 != null)?(((Array)st0).Length - 0):0) !=
			(int)i)
			{
				throw new EElDCEncodingError("Invalid format");
			}

			Read += i;
			string result = SBStrUtils.__Global.UTF8ToStr(st0);
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != default(TSBDumperDetailLevel)))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug,
			this.InternalObjectID,
			"DC",
			"SBDCCanonEnc",
			"TElDCCanonEncoding",
			"ReadStringFromStream",
			"Read: " + SBStrUtils.__Global.IntToStr(Read));

			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug,
			this.InternalObjectID,
			"DC",
			"SBDCCanonEnc",
			"TElDCCanonEncoding",
			"ReadStringFromStream",
			"Result: " + result);

			}
			return result;
		}

		/// <summary>
		/// MaxCount only has to allow at least 4 bytes and is not reduced here, so callers subtract
		/// the 4 themselves.
		/// </summary>
		protected uint ReadUInt32FromStream(Stream Stream, int MaxCount)
		{
			byte[] st0 = { };
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != default(TSBDumperDetailLevel)))
			{
				if (Stream != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace,
			this.InternalObjectID,
			"DC",
			"SBDCCanonEnc",
			"TElDCCanonEncoding",
			"ReadUInt32FromStream",
			"Stream:");

				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace,
			this.InternalObjectID,
			"DC",
			"SBDCCanonEnc",
			"TElDCCanonEncoding",
			"ReadUInt32FromStream",
			Stream);

				}

				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug,
			this.InternalObjectID,
			"DC",
			"SBDCCanonEnc",
			"TElDCCanonEncoding",
			"ReadUInt32FromStream",
			"MaxCount: " + SBStrUtils.__Global.IntToStr(MaxCount));

			}
			if (MaxCount < 4)
			{
				throw new EElDCEncodingError("Invalid format");
			}

			SBUtils.__Global.SetLength(ref st0, 4);
			if (Stream.Read(st0, 0, (st0 != null)?(((Array)st0).Length - 0):0) !=
			4)
			{
				throw new EElDCEncodingError("Invalid format");
			}

			uint result = SBUtils.__Global.GetDWordBEFromByteArray(st0, 0);
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != default(TSBDumperDetailLevel)))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug,
			this.InternalObjectID,
			"DC",
			"SBDCCanonEnc",
			"TElDCCanonEncoding",
			"ReadUInt32FromStream",
			"Result: " + SBStrUtils.__Global.IntToStr(result));

			}
			return result;
		}

		/// <summary>
		/// Writes the whole node encoding in one call, with nothing before or after it.
		/// </summary>
		public override void Encode(TElDCNode Root, Stream Stream)
		{
			byte[] st0 = this.EncodeNode(Root);
			Stream.Write(st0, 0, (st0 != null)?(((Array)st0).Length - 0):0);
		}

		/// <summary>
		/// A Count of zero or less means the rest of the stream from its current position, which
		/// needs a stream that can report Length. The byte count consumed by the root is not
		/// returned.
		/// </summary>
		public override void Decode(TElDCNode Root, Stream Stream, int Count)
		{
			int l = Count;
			uint p = 0;
			if (Count <= 0)
			{
				l = (int)(Stream.Length - Stream.Position);
			}

			this.DecodeNode(Root, Stream, l, ref p);
		}

		/// <summary>
		/// GetName gives the short identifier of this encoding and GetDescription its readable
		/// form.
		/// </summary>
		public override string GetName()
		{
			string result = "Canonical";
			return result;
		}

		public override string GetDescription()
		{
			string result = "Canonical DC encoding";
			return result;
		}
	}
}
