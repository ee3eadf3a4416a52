using System;
using System.Collections.Generic;
using System.IO;
using SBBaseClasses;

namespace SBPDFCore
{
	/// <summary>
	/// A PDF file (ISO 32000-1, 7.5): reads the header, the cross-reference sections (tables and
	/// streams, hybrid files, /Prev chains), the trailer and, on demand, the indirect objects
	/// (also those kept in object streams); writes the file back either as an incremental update
	/// (atAppendChanges: the objects marked by XrefAdd/XrefFree, a new xref section and a trailer
	/// with /Prev) or whole (atReassemble). Root lists the file's top-level objects: the header
	/// comment and one reference per indirect object.
	/// </summary>
	public partial class TElPDFFile : TSBDisposableBase
	{
		protected internal object FOwner;
		protected internal Stream fStream;
		protected internal TElPDFArray fRoot;
		protected internal TElPDFDictionary fTrailer;
		protected internal SBLists.ArrayList fTouched;
		protected internal SBLists.ArrayList FOwnedObjects;
		protected internal TElPDFXRefs FXRefs;
		protected internal List<TElPDFIndirect> FModified;
		protected internal TSBPDFCallbackFunc FOnDecryptStream;
		protected internal TSBPDFProgressEvent FOnProgress;
		protected internal int FVersion;
		protected internal string FNewLine;
		protected internal TPDFAssembleType FAssembleType;
		protected internal bool FSkipObjLoadingFromObjStream;
		protected internal bool FSplitHybridReferenceSection;
		protected internal bool FPromptReassemble;
		protected internal bool FXRefStreamsUsed;
		protected internal bool FContainsObjectStreams;
		protected internal long FLastXRefOffset;
		protected internal byte[] FBuf;
		protected internal Dictionary<int, TElPDFStream> FObjStreams;

		public TElPDFFile(object Owner)
		{
			FOwner = Owner;
			FOwnedObjects = new SBLists.ArrayList();
			fTouched = new SBLists.ArrayList();
			FModified = new List<TElPDFIndirect>();
			FObjStreams = new Dictionary<int, TElPDFStream>();
			FNewLine = "\n";
			FVersion = 170;
			FAssembleType = TPDFAssembleType.atAppendChanges;
			FXRefs = new TElPDFXRefs(this);
			fRoot = new TElPDFRefSortedArray(this);
			fTrailer = new TElPDFDictionary(this);
			FLastXRefOffset = -1;
		}

		public override void Destroy()
		{
			Clear(true);
			base.Destroy();
		}

		public byte[] pdf_eol()
		{
			return SBUtils.__Global.BytesOfString(FNewLine);
		}

		/// <summary>
		/// Forgets the loaded objects, cross-references and trailer. With ForgetStream the
		/// stream and the version go too (a new file follows); without, Load reads the same stream
		/// again.
		/// </summary>
		public void Clear(bool ForgetStream)
		{
			fRoot = new TElPDFRefSortedArray(this);
			fTrailer = new TElPDFDictionary(this);
			FXRefs.Clear();
			FOwnedObjects.Clear();
			FOwnedObjects.Add(FXRefs);
			fTouched.Clear();
			FModified.Clear();
			FObjStreams.Clear();
			FBuf = null;
			FLastXRefOffset = -1;
			FXRefStreamsUsed = false;
			FContainsObjectStreams = false;
			FPromptReassemble = false;
			if (ForgetStream)
			{
				fStream = null;
				FVersion = 170;
			}
		}

		protected internal void MarkModified(TElPDFIndirect Obj)
		{
			if (FModified.IndexOf(Obj) < 0)
				FModified.Add(Obj);
		}

		/// <summary>
		/// Adds a new indirect object to the file: it gets a reference in Root and is written by
		/// the next save.
		/// </summary>
		public void Add(TElPDFIndirect Obj)
		{
			TElPDFRef r = new TElPDFRef(this);
			r.SetNumbers(Obj.ObjNumber, Obj.GenNumber);
			r.fObj = Obj;
			r.fLoaded = true;
			r.fArtifical = true;
			Obj.FParent = r;
			fRoot.Add(r);
			Obj.XrefAdd();
		}

		public TElPDFRef FindObj(int ObjNumber, int GenNumber)
		{
			return (fRoot as TElPDFRefSortedArray).Find(ObjNumber, GenNumber);
		}

		public TElPDFXrefEntry GetXRefEntry(int ObjNumber, int GenNumber)
		{
			int i = FXRefs.Find(ObjNumber, GenNumber);
			return i >= 0 ? FXRefs[i] : null;
		}

		public int GetLastObjectNum()
		{
			return (int)(fRoot as TElPDFRefSortedArray).MaxObjNumber;
		}

		void DoProgress(int Percent)
		{
			if (FOnProgress == null)
				return;
			bool cancel = false;
			FOnProgress(this, Percent, ref cancel);
			if (cancel)
				throw new EElPDFError(720901, "Operation was interrupted by user");
		}

		#region Loading

		/// <summary>
		/// Reads the file from Stream: the header version, the cross-reference sections from the
		/// last startxref back through /Prev (and /XRefStm), the newest trailer. When the
		/// cross-references can't be read the file is rebuilt by scanning it for "N G obj" and
		/// "trailer"; PromptReassemble then tells that it should be written whole. A file with
		/// no trailer that names a Root is refused.
		/// </summary>
		public void Load()
		{
			if (fStream == null)
				throw new EElPDFParseError(720898, "No stream to load the document from");
			Clear(false);
			fStream.Position = 0;
			FBuf = new byte[fStream.Length];
			__Global.ReadArr(fStream, FBuf);
			DoProgress(0);
			int hdr = IndexOf(FBuf, "%PDF-", 0, Math.Min(FBuf.Length, 1024));
			if (hdr < 0)
				throw new EElPDFParseError(720898, "Invalid document header");
			int p = hdr + 5;
			int major = 0, minor = 0;
			while (p < FBuf.Length && __Global.isdigit(FBuf[p])) major = major * 10 + (FBuf[p++] - 48);
			if (p < FBuf.Length && FBuf[p] == 46) p++;
			while (p < FBuf.Length && __Global.isdigit(FBuf[p])) minor = minor * 10 + (FBuf[p++] - 48);
			FVersion = major * 100 + minor * 10;
			int eol = p;
			while (eol < FBuf.Length && FBuf[eol] != 10 && FBuf[eol] != 13) eol++;
			TElPDFComment hc = new TElPDFComment(this);
			hc.SetData(SBStrUtils.__Global.Copy(FBuf, hdr, eol - hdr));
			hc.FOffset = hdr;
			fRoot.Add(hc);

			HashSet<int> seen = new HashSet<int>();
			bool ok;
			try
			{
				long sx = FindStartXRef();
				ok = sx >= 0;
				if (ok)
				{
					FLastXRefOffset = sx;
					ReadXRefChain(sx, seen);
				}
			}
			catch (EElPDFError)
			{
				ok = false;
			}
			catch (IndexOutOfRangeException)
			{
				ok = false;
			}
			if (!ok || fTrailer.GetItemByName("Root") == null)
			{
				FXRefs.Clear();
				fTrailer = new TElPDFDictionary(this);
				FXRefStreamsUsed = false;
				FContainsObjectStreams = false;
				Rebuild();
				FPromptReassemble = true;
			}
			DoProgress(50);
			BuildRoot();
			DoProgress(100);
		}

		long FindStartXRef()
		{
			int from = Math.Max(0, FBuf.Length - 2048);
			int p = LastIndexOf(FBuf, "startxref", from, FBuf.Length);
			if (p < 0)
				return -1;
			TElPDFLexer lx = new TElPDFLexer(this, FBuf, p + 9);
			long v;
			if (!lx.ReadInteger(out v) || v < 0 || v >= FBuf.Length)
				return -1;
			return v;
		}

		void ReadXRefChain(long Offset, HashSet<int> Seen)
		{
			HashSet<long> visited = new HashSet<long>();
			bool first = true;
			while (Offset >= 0 && Offset < FBuf.Length && visited.Add(Offset))
			{
				TElPDFDictionary trailer = ReadXRefSection(Offset, Seen);
				if (first)
				{
					fTrailer = trailer;
					first = false;
				}
				TElPDFObject stm = trailer.GetItemByName("XRefStm");
				if (stm is TElPDFReal && visited.Add((stm as TElPDFReal).IntValue))
					ReadXRefSection((stm as TElPDFReal).IntValue, Seen);
				TElPDFObject prev = trailer.GetItemByName("Prev");
				Offset = prev is TElPDFReal ? (prev as TElPDFReal).IntValue : -1;
			}
		}

		/// <summary>
		/// Reads one section at Offset (a table with its trailer, or a cross-reference stream)
		/// and registers the entries of object numbers not met in a newer section. Returns the
		/// trailer dictionary.
		/// </summary>
		TElPDFDictionary ReadXRefSection(long Offset, HashSet<int> Seen)
		{
			TElPDFLexer lx = new TElPDFLexer(this, FBuf, (int)Offset);
			lx.SkipSpaces();
			if (lx.IsKeyword("xref"))
			{
				lx.Pos += 4;
				while (true)
				{
					lx.SkipSpaces();
					if (lx.IsKeyword("trailer"))
					{
						lx.Pos += 7;
						TElPDFDictionary t = lx.ParseObject() as TElPDFDictionary;
						if (t == null)
							throw new EElPDFParseError(720898, "Invalid trailer");
						return t;
					}
					long start, count;
					if (!lx.ReadInteger(out start) || !lx.ReadInteger(out count) || start < 0 || count < 0)
						throw new EElPDFParseError(720898, "Invalid cross-reference table");
					for (long i = 0; i < count; i++)
					{
						long ofs, gen;
						if (!lx.ReadInteger(out ofs) || !lx.ReadInteger(out gen))
							throw new EElPDFParseError(720898, "Invalid cross-reference table");
						lx.SkipSpaces();
						if (lx.Pos >= FBuf.Length || (FBuf[lx.Pos] != 110 && FBuf[lx.Pos] != 102))
							throw new EElPDFParseError(720898, "Invalid cross-reference table");
						bool used = FBuf[lx.Pos] == 110;
						lx.Pos++;
						int objN = (int)(start + i);
						if (objN == 0 || !Seen.Add(objN))
							continue;
						if (used)
							FXRefs.AddXRef(objN, (int)gen, ofs, false, false);
					}
				}
			}
			// a cross-reference stream (7.5.8)
			int objNum, genNum;
			TElPDFObject o = lx.ParseIndirectHeaderAndObject(out objNum, out genNum);
			TElPDFStream xs = o as TElPDFStream;
			if (xs == null || __Global.GetNameObjectFromDictionary(xs.Dict, "Type", "", false) != "XRef")
				throw new EElPDFParseError(720898, "Invalid cross-reference section");
			FXRefStreamsUsed = true;
			TElPDFArray w = __Global.GetArrayObjectFromDictionary(xs.Dict, "W", true);
			if (w.Count < 3)
				throw new EElPDFParseError(720898, "Invalid cross-reference stream");
			int[] ws = new int[3];
			for (int i = 0; i < 3; i++)
			{
				ws[i] = (int)(w[i] as TElPDFReal).IntValue;
				if (ws[i] < 0 || ws[i] > 8)
					throw new EElPDFParseError(720898, "Invalid cross-reference stream");
			}
			int size = __Global.GetIntObjectFromDictionary(xs.Dict, "Size", 0, true);
			List<long> index = new List<long>();
			TElPDFArray ia = __Global.GetArrayObjectFromDictionary(xs.Dict, "Index", false);
			if (ia != null)
				for (int i = 0; i < ia.Count; i++)
					index.Add((ia[i] as TElPDFReal).IntValue);
			else
			{
				index.Add(0);
				index.Add(size);
			}
			byte[] data = xs.DecompressedStream;
			int esz = ws[0] + ws[1] + ws[2];
			int pos = 0;
			for (int k = 0; k + 1 < index.Count; k += 2)
			{
				for (long i = 0; i < index[k + 1]; i++)
				{
					if (esz == 0 || pos + esz > data.Length)
						throw new EElPDFParseError(720898, "Invalid cross-reference stream");
					long type = ws[0] == 0 ? 1 : Field(data, pos, ws[0]);
					long f2 = Field(data, pos + ws[0], ws[1]);
					long f3 = Field(data, pos + ws[0] + ws[1], ws[2]);
					pos += esz;
					int objN = (int)(index[k] + i);
					if (objN == 0 || !Seen.Add(objN))
						continue;
					if (type == 1)
						FXRefs.AddXRef(objN, (int)f3, f2, false, false);
					else if (type == 2)
					{
						FXRefs.AddXRef(objN, 0, (int)f2, (int)f3, false, false);
						FContainsObjectStreams = true;
					}
				}
			}
			return xs.Dict;
		}

		static long Field(byte[] d, int p, int n)
		{
			long v = 0;
			for (int i = 0; i < n; i++)
				v = (v << 8) | d[p + i];
			return v;
		}

		/// <summary>
		/// Scans the whole file for "N G obj" headers (a later definition wins) and "trailer"
		/// dictionaries (the last one that names a Root, else a cross-reference stream's, else
		/// one made from the catalog found); objects in object streams are registered too.
		/// </summary>
		void Rebuild()
		{
			Dictionary<int, long> offs = new Dictionary<int, long>();
			Dictionary<int, int> gens = new Dictionary<int, int>();
			TElPDFDictionary trailer = null;
			int catalog = -1, catalogGen = 0;
			TElPDFLexer lx = new TElPDFLexer(this, FBuf, 0);
			for (int p = 0; p < FBuf.Length; p++)
			{
				if (FBuf[p] == 116 && MatchAt(FBuf, p, "trailer") && (p == 0 || __Global.cndSps(FBuf[p - 1])))
				{
					lx.Pos = p + 7;
					try
					{
						TElPDFDictionary t = lx.ParseObject() as TElPDFDictionary;
						if (t != null && t.GetItemByName("Root") != null)
							trailer = t;
					}
					catch (EElPDFError)
					{
					}
					continue;
				}
				if (FBuf[p] != 111 || !MatchAt(FBuf, p, "obj") || (p + 3 < FBuf.Length && !__Global.cndSps(FBuf[p + 3]) && !__Global.IsDelimiter(FBuf[p + 3])))
					continue;
				// back over "N G " before "obj"
				int q = p - 1;
				while (q >= 0 && __Global.cndSps(FBuf[q])) q--;
				int ge = q;
				while (q >= 0 && __Global.isdigit(FBuf[q])) q--;
				if (ge == q || q < 0 || !__Global.cndSps(FBuf[q]))
					continue;
				int gs = q + 1;
				while (q >= 0 && __Global.cndSps(FBuf[q])) q--;
				int ne = q;
				while (q >= 0 && __Global.isdigit(FBuf[q])) q--;
				if (ne == q || (q >= 0 && !__Global.cndSps(FBuf[q]) && !__Global.IsDelimiter(FBuf[q])))
					continue;
				int objN, genN;
				if (!int.TryParse(SBUtils.__Global.StringOfBytes(SBStrUtils.__Global.Copy(FBuf, q + 1, ne - q)), out objN) ||
					!int.TryParse(SBUtils.__Global.StringOfBytes(SBStrUtils.__Global.Copy(FBuf, gs, ge - gs + 1)), out genN))
					continue;
				offs[objN] = q + 1;
				gens[objN] = genN;
			}
			foreach (KeyValuePair<int, long> kv in offs)
				FXRefs.AddXRef(kv.Key, gens[kv.Key], kv.Value, false, true);
			// what the objects hold: object streams, cross-reference streams, the catalog
			List<int> nums = new List<int>(offs.Keys);
			nums.Sort();
			TElPDFDictionary xrefDict = null;
			foreach (int n in nums)
			{
				TElPDFObject o;
				try
				{
					lx.Pos = (int)offs[n];
					int a, b;
					o = lx.ParseIndirectHeaderAndObject(out a, out b);
				}
				catch (EElPDFError)
				{
					continue;
				}
				TElPDFDictionary d = o is TElPDFStream ? (o as TElPDFStream).Dict : o as TElPDFDictionary;
				if (d == null)
					continue;
				string type = __Global.GetNameObjectFromDictionary(d, "Type", "", false);
				if (type == "Catalog")
				{
					catalog = n;
					catalogGen = gens[n];
				}
				else if (type == "XRef" && d.GetItemByName("Root") != null)
					xrefDict = d;
				else if (type == "ObjStm" && o is TElPDFStream)
				{
					try
					{
						int[] objs, ofs2;
						byte[] data;
						ReadObjStmHeader(o as TElPDFStream, out objs, out ofs2, out data);
						for (int i = 0; i < objs.Length; i++)
							if (!offs.ContainsKey(objs[i]) && FXRefs.Find(objs[i], 0) < 0)
							{
								FXRefs.AddXRef(objs[i], 0, n, i, false, false);
								FContainsObjectStreams = true;
							}
					}
					catch (EElPDFError)
					{
					}
				}
			}
			if (trailer == null && xrefDict != null)
				trailer = xrefDict;
			if (trailer == null && catalog >= 0)
			{
				trailer = new TElPDFDictionary(this);
				TElPDFRef r = new TElPDFRef(this);
				r.SetNumbers(catalog, catalogGen);
				trailer.SetItemByName("Root", r);
			}
			if (trailer == null)
				throw new EElPDFParseError(720898, "Invalid trailer: the document has neither a trailer nor a catalog");
			TElPDFReal size = new TElPDFReal(this);
			size.IntValue = nums.Count > 0 ? nums[nums.Count - 1] + 1 : 1;
			if (trailer.GetItemByName("Size") == null)
				trailer.SetItemByName("Size", size);
			fTrailer = trailer;
		}

		/// <summary>
		/// One reference per cross-reference entry in Root: objects in file order, then those
		/// kept in object streams.
		/// </summary>
		void BuildRoot()
		{
			List<TElPDFXrefEntry> gen = new List<TElPDFXrefEntry>();
			List<TElPDFXrefEntry> stm = new List<TElPDFXrefEntry>();
			for (int i = 0; i < FXRefs.Count; i++)
				if (FXRefs[i].EntryType == TPDFXrefEntryType.etGeneric)
					gen.Add(FXRefs[i]);
				else
					stm.Add(FXRefs[i]);
			gen.Sort((a, b) => a.Ofs.CompareTo(b.Ofs));
			foreach (TElPDFXrefEntry e in gen)
				AddRootRef(e);
			foreach (TElPDFXrefEntry e in stm)
				AddRootRef(e);
			fTrailer.FParent = null;
		}

		void AddRootRef(TElPDFXrefEntry e)
		{
			TElPDFRef r = new TElPDFRef(this);
			r.SetNumbers(e.ObjN, e.GenN);
			r.fArtifical = true;
			fRoot.Add(r);
		}

		void ReadObjStmHeader(TElPDFStream Stm, out int[] Objs, out int[] Offsets, out byte[] Data)
		{
			int n = __Global.GetIntObjectFromDictionary(Stm.Dict, "N", 0, true);
			int first = __Global.GetIntObjectFromDictionary(Stm.Dict, "First", 0, true);
			Data = Stm.DecompressedStream;
			if (n < 0 || first < 0 || first > Data.Length)
				throw new EElPDFParseError(720898, "Invalid object stream");
			Objs = new int[n];
			Offsets = new int[n];
			TElPDFLexer lx = new TElPDFLexer(this, Data, 0);
			for (int i = 0; i < n; i++)
			{
				long a, b;
				if (!lx.ReadInteger(out a) || !lx.ReadInteger(out b) || first + b > Data.Length)
					throw new EElPDFParseError(720898, "Invalid object stream");
				Objs[i] = (int)a;
				Offsets[i] = first + (int)b;
			}
		}

		/// <summary>
		/// Parses indirect object (ObjNumber, GenNumber) from the file, or from its object stream.
		/// Null when the cross-references don't know it, it is being loaded already (a loop
		/// through /Length), or it stands in an object stream while SkipObjLoadingFromObjStream.
		/// </summary>
		public TElPDFIndirect LoadObjByRef(Stream S, int ObjNumber, int GenNumber)
		{
			int idx = FXRefs.Find(ObjNumber, GenNumber);
			if (idx < 0 || FBuf == null)
				return null;
			TElPDFXrefEntry e = FXRefs[idx];
			if (fTouched.IndexOf(e) >= 0)
				return null;
			if (e.EntryType == TPDFXrefEntryType.etObjStream && FSkipObjLoadingFromObjStream)
				return null;
			fTouched.Add(e);
			try
			{
				TElPDFObject o;
				long origOffset;
				if (e.EntryType == TPDFXrefEntryType.etObjStream)
				{
					TElPDFStream stm;
					if (!FObjStreams.TryGetValue(e.FStreamObj, out stm))
					{
						TElPDFRef sr = FindObj(e.FStreamObj, 0);
						if (sr == null || sr.Obj == null || !(sr.Obj.Obj is TElPDFStream))
							return null;
						stm = sr.Obj.Obj as TElPDFStream;
						int[] objs, ofs;
						byte[] data;
						ReadObjStmHeader(stm, out objs, out ofs, out data);
						stm.FObjNumbers = objs;
						stm.FObjOffsets = ofs;
						FObjStreams[e.FStreamObj] = stm;
					}
					int k = e.FStreamIndex;
					if (k < 0 || k >= stm.FObjNumbers.Length || stm.FObjNumbers[k] != ObjNumber)
					{
						k = Array.IndexOf(stm.FObjNumbers, ObjNumber);
						if (k < 0)
							return null;
					}
					TElPDFLexer lx = new TElPDFLexer(this, stm.DecompressedStream, stm.FObjOffsets[k]);
					o = lx.ParseObject();
					origOffset = -1;
				}
				else
				{
					TElPDFLexer lx = new TElPDFLexer(this, FBuf, (int)e.Ofs);
					int a, b;
					try
					{
						o = lx.ParseIndirectHeaderAndObject(out a, out b);
					}
					catch (EElPDFError)
					{
						a = -1;
						b = -1;
						o = null;
					}
					if (a != ObjNumber || b != GenNumber)
					{
						// a wrong offset: look the header up in the file
						int p = FindObjHeader(ObjNumber, GenNumber);
						if (p < 0)
							return null;
						FPromptReassemble = true;
						e.Ofs = p;
						lx.Pos = p;
						o = lx.ParseIndirectHeaderAndObject(out a, out b);
					}
					origOffset = e.Ofs;
				}
				TElPDFIndirect ind = new TElPDFIndirect(this);
				ind.fObjN = ObjNumber;
				ind.fGenN = GenNumber;
				ind.SetObj(o);
				ind.FOffset = origOffset;
				return ind;
			}
			finally
			{
				fTouched.Remove(e);
			}
		}

		int FindObjHeader(int ObjNumber, int GenNumber)
		{
			string h = ObjNumber.ToString() + " " + GenNumber.ToString() + " obj";
			int p = FBuf.Length;
			while (true)
			{
				p = LastIndexOf(FBuf, h, 0, p);
				if (p < 0)
					return -1;
				if (p == 0 || __Global.cndSps(FBuf[p - 1]) || __Global.IsDelimiter(FBuf[p - 1]))
					return p;
				p += h.Length - 1;
			}
		}

		/// <summary>
		/// Resolves a stream's /Length given by an indirect reference while the stream is
		/// parsed; -1 when it can't be read.
		/// </summary>
		internal long ResolveLength(TElPDFObject o)
		{
			if (o is TElPDFReal)
				return (o as TElPDFReal).IntValue;
			TElPDFRef r = o as TElPDFRef;
			if (r == null)
				return -1;
			TElPDFRef rr = FindObj(r.ObjNumber, r.GenNumber);
			TElPDFIndirect ind = (rr != null && rr.Loaded) ? rr.fObj : LoadObjByRef(fStream, r.ObjNumber, r.GenNumber);
			if (ind != null && ind.Obj is TElPDFReal)
				return (ind.Obj as TElPDFReal).IntValue;
			return -1;
		}

		#endregion

		#region Saving

		static readonly string[] XRefStreamKeys = { "Type", "W", "Index", "Filter", "DecodeParms", "Length", "DL", "Prev", "XRefStm", "F", "FFilter", "FDecodeParms" };

		TElPDFDictionary TrailerCopy(int Size, long Prev)
		{
			TElPDFDictionary t = new TElPDFDictionary(this);
			for (int i = 0; i < fTrailer.Count; i++)
			{
				string k = fTrailer.get_Names(i);
				if (Array.IndexOf(XRefStreamKeys, k) >= 0 || k == "Size")
					continue;
				TElPDFObject v = fTrailer.get_Items(i);
				t.SetItemByName(k, v == null ? null : v.CreateCopy());
			}
			TElPDFReal sz = new TElPDFReal(this);
			sz.IntValue = Size;
			t.SetItemByName("Size", sz);
			if (Prev >= 0)
			{
				TElPDFReal pv = new TElPDFReal(this);
				pv.IntValue = Prev;
				t.SetItemByName("Prev", pv);
			}
			return t;
		}

		void WriteStr(Stream s, string v)
		{
			__Global.WriteArr(s, SBUtils.__Global.BytesOfString(v));
		}

		static string XRefLine(long Offset, int Gen, bool Used)
		{
			return Offset.ToString("D10") + " " + Gen.ToString("D5") + (Used ? " n\r\n" : " f\r\n");
		}

		/// <summary>
		/// Writes cross-reference subsections for the entries (object number -> line), the
		/// trailer, startxref and %%EOF; returns the offset of the "xref" keyword.
		/// </summary>
		long WriteXRefAndTrailer(Stream s, SortedDictionary<int, string> Lines, int Size, long Prev)
		{
			long xpos = s.Position;
			WriteStr(s, "xref" + FNewLine);
			List<int> keys = new List<int>(Lines.Keys);
			int i = 0;
			while (i < keys.Count)
			{
				int j = i;
				while (j + 1 < keys.Count && keys[j + 1] == keys[j] + 1) j++;
				WriteStr(s, keys[i].ToString() + " " + (j - i + 1).ToString() + FNewLine);
				for (int k = i; k <= j; k++)
					WriteStr(s, Lines[keys[k]]);
				i = j + 1;
			}
			TElPDFDictionary t = TrailerCopy(Size, Prev);
			WriteStr(s, "trailer" + FNewLine);
			t.Write(s);
			WriteStr(s, FNewLine + "startxref" + FNewLine + xpos.ToString() + FNewLine + "%%EOF" + FNewLine);
			return xpos;
		}

		/// <summary>
		/// Writes the document to Stream: atAppendChanges appends the changed objects, their
		/// cross-reference section and a trailer pointing back (/Prev) to the previous one;
		/// atReassemble (or a file not read from a stream) writes every object anew, in one
		/// section.
		/// </summary>
		public void Save()
		{
			if (fStream == null)
				throw new EElPDFError(720898, "No stream to save the document to");
			if (FAssembleType == TPDFAssembleType.atAppendChanges && FLastXRefOffset >= 0 && fStream.Length > 0)
				SaveIncremental();
			else
				SaveWhole();
		}

		void SaveIncremental()
		{
			// the update is put together apart (stream data not read yet is copied from the file
			// itself) and then appended; positions are those it takes in the file
			fStream.Seek(-1, SeekOrigin.End);
			int last = fStream.ReadByte();
			TElPDFOffsetStream s = new TElPDFOffsetStream(fStream.Length);
			if (last != 10 && last != 13)
				WriteStr(s, FNewLine);
			SortedDictionary<int, string> lines = new SortedDictionary<int, string>();
			int maxObj = GetLastObjectNum();
			for (int i = 0; i < FModified.Count; i++)
			{
				TElPDFIndirect ind = FModified[i];
				if (ind.fXrefFreed)
				{
					lines[ind.fObjN] = XRefLine(0, Math.Min(ind.fGenN + 1, 65535), false);
					continue;
				}
				if (!ind.fXrefAdded)
					continue;
				ind.Write(s);
				lines[ind.fObjN] = XRefLine(ind.FOffset, ind.fGenN, true);
				FXRefs.AddXRef(ind.fObjN, ind.fGenN, ind.FOffset, false, true);
				if (ind.fObjN > maxObj)
					maxObj = ind.fObjN;
			}
			int size = Math.Max(maxObj + 1, __Global.GetIntObjectFromDictionary(fTrailer, "Size", 0, false));
			long prev = FLastXRefOffset;
			FLastXRefOffset = WriteXRefAndTrailer(s, lines, size, prev);
			TElPDFReal sz = new TElPDFReal(this);
			sz.IntValue = size;
			fTrailer.SetItemByName("Size", sz);
			TElPDFReal pv = new TElPDFReal(this);
			pv.IntValue = prev;
			fTrailer.SetItemByName("Prev", pv);
			ResetModified();
			fStream.Seek(0, SeekOrigin.End);
			s.Inner.Position = 0;
			s.Inner.CopyTo(fStream);
			fStream.Flush();
		}

		void SaveWhole()
		{
			bool freeTemp;
			Stream ms = CreateTemporaryStream(out freeTemp);
			try
			{
				SaveWholeTo(ms);
			}
			finally
			{
				if (freeTemp)
					ms.Dispose();
			}
		}

		void SaveWholeTo(Stream ms)
		{
			ms.Position = 0;
			ms.SetLength(0);
			int v = FVersion <= 0 ? 170 : FVersion;
			WriteStr(ms, "%PDF-" + (v / 100).ToString() + "." + ((v % 100) / 10).ToString() + FNewLine);
			ms.Write(new byte[] { 37, 0xE2, 0xE3, 0xCF, 0xD3 }, 0, 5);
			WriteStr(ms, FNewLine);
			SortedDictionary<int, string> lines = new SortedDictionary<int, string>();
			lines[0] = XRefLine(0, 65535, false);
			List<TElPDFStream> lazy = new List<TElPDFStream>();
			HashSet<int> written = new HashSet<int>();
			int maxObj = 0;
			for (int i = 0; i < fRoot.Count; i++)
			{
				TElPDFRef r = fRoot[i] as TElPDFRef;
				if (r == null || written.Contains(r.ObjNumber))
					continue;
				TElPDFIndirect ind = r.Obj;
				if (ind == null || ind.fXrefFreed)
					continue;
				if (ind.Obj is TElPDFStream)
				{
					TElPDFStream st = ind.Obj as TElPDFStream;
					string type = __Global.GetNameObjectFromDictionary(st.Dict, "Type", "", false);
					// cross-reference and object streams describe the old layout
					if (type == "XRef" || type == "ObjStm")
						continue;
					if (!st.FStreamLoaded)
						lazy.Add(st);
				}
				ind.Write(ms);
				written.Add(ind.fObjN);
				lines[ind.fObjN] = XRefLine(ind.FOffset, ind.fGenN, true);
				if (ind.fObjN > maxObj)
					maxObj = ind.fObjN;
			}
			for (int n = 1; n <= maxObj; n++)
				if (!lines.ContainsKey(n))
					lines[n] = XRefLine(0, 0, false);
			long xpos = WriteXRefAndTrailer(ms, lines, maxObj + 1, -1);
			fStream.Position = 0;
			fStream.SetLength(0);
			ms.Position = 0;
			ms.CopyTo(fStream);
			fStream.Flush();
			// the data of streams not read yet now stands at their new place
			foreach (TElPDFStream st in lazy)
			{
				st.svf = fStream;
				st.FStreamOffset = st.FOffset + (st.FData == null ? 0 : st.FData.Length);
			}
			FBuf = new byte[ms.Length];
			ms.Position = 0;
			for (int got = 0, n; got < FBuf.Length; got += n)
				if ((n = ms.Read(FBuf, got, FBuf.Length - got)) <= 0)
					break;
			FXRefs.Clear();
			foreach (KeyValuePair<int, string> kv in lines)
			{
				TElPDFRef r = FindLatestRef(kv.Key);
				if (kv.Key > 0 && r != null && r.Loaded && written.Contains(kv.Key))
					FXRefs.AddXRef(kv.Key, r.fObj.fGenN, r.fObj.FOffset, false, true);
			}
			FObjStreams.Clear();
			FLastXRefOffset = xpos;
			fTrailer.RemoveItemByName("Prev");
			fTrailer.RemoveItemByName("XRefStm");
			FXRefStreamsUsed = false;
			FContainsObjectStreams = false;
			FPromptReassemble = false;
			ResetModified();
		}

		TElPDFRef FindLatestRef(int ObjNumber)
		{
			return (fRoot as TElPDFRefSortedArray).FindLatest(ObjNumber);
		}

		void ResetModified()
		{
			foreach (TElPDFIndirect ind in FModified)
			{
				ind.fXrefAdded = false;
				ind.fXrefFreed = false;
			}
			FModified.Clear();
		}

		/// <summary>
		/// Looks back from Offset (at most SearchLimit bytes, 0: to the file start) for the
		/// "%%EOF" marker that ends a revision; returns the offset after it and its end of line,
		/// -1 when there is none.
		/// </summary>
		public long SearchForEOFOffset(Stream S, long Offset, long SearchLimit)
		{
			if (Offset > S.Length)
				Offset = S.Length;
			long from = SearchLimit > 0 ? Math.Max(0, Offset - SearchLimit) : 0;
			int n = (int)(Offset - from);
			byte[] b = new byte[n + 2];
			S.Position = from;
			int got = (int)__Global.ReadArr(S, b);
			int p = LastIndexOf(b, "%%EOF", 0, Math.Min(n, got));
			if (p < 0)
				return -1;
			int e = p + 5;
			if (e < got && b[e] == 13)
				e++;
			if (e < got && b[e] == 10)
				e++;
			return from + e;
		}

		#endregion

		#region Byte search

		internal static bool MatchAt(byte[] b, int p, string s)
		{
			if (p < 0 || p + s.Length > b.Length)
				return false;
			for (int i = 0; i < s.Length; i++)
				if (b[p + i] != (byte)s[i])
					return false;
			return true;
		}

		static int IndexOf(byte[] b, string s, int From, int To)
		{
			for (int p = From; p + s.Length <= To; p++)
				if (MatchAt(b, p, s))
					return p;
			return -1;
		}

		/// <summary>
		/// Last occurrence of s lying wholly within [From, To).
		/// </summary>
		static int LastIndexOf(byte[] b, string s, int From, int To)
		{
			for (int p = To - s.Length; p >= From; p--)
				if (MatchAt(b, p, s))
					return p;
			return -1;
		}

		#endregion

		public Stream Stream
		{
			get { return fStream; }
			set { fStream = value; }
		}

		public TElPDFArray Root
		{
			get { return fRoot; }
		}

		public TElPDFDictionary Trailer
		{
			get { return fTrailer; }
		}

		/// <summary>
		/// Version as major * 100 + minor * 10 (PDF 1.7: 170).
		/// </summary>
		public int Version
		{
			get { return FVersion; }
			set { FVersion = value; }
		}

		public string NewLine
		{
			get { return FNewLine; }
			set { FNewLine = value; }
		}

		public TPDFAssembleType AssembleType
		{
			get { return FAssembleType; }
			set { FAssembleType = value; }
		}

		public bool Encrypted
		{
			get { return fTrailer != null && fTrailer.GetItemByName("Encrypt") != null; }
		}

		public bool ContainsObjectStreams
		{
			get { return FContainsObjectStreams; }
		}

		public bool XRefStreamsUsed
		{
			get { return FXRefStreamsUsed; }
		}

		public bool SkipObjLoadingFromObjStream
		{
			get { return FSkipObjLoadingFromObjStream; }
			set { FSkipObjLoadingFromObjStream = value; }
		}

		/// <summary>
		/// Asks that hybrid sections be written apart; this writer writes cross-reference tables
		/// only (no hybrid sections), so the flag has nothing to split.
		/// </summary>
		public bool SplitHybridReferenceSection
		{
			get { return FSplitHybridReferenceSection; }
			set { FSplitHybridReferenceSection = value; }
		}

		/// <summary>
		/// Set when the file had to be repaired on loading (cross-references rebuilt or wrong
		/// offsets): it should be written whole rather than updated.
		/// </summary>
		public bool PromptReassemble
		{
			get { return FPromptReassemble; }
		}

		public event TSBPDFCallbackFunc OnDecryptStream
		{
			add { FOnDecryptStream += value; }
			remove { FOnDecryptStream -= value; }
		}

		public event TSBPDFProgressEvent OnProgress
		{
			add { FOnProgress += value; }
			remove { FOnProgress -= value; }
		}
	}

	/// <summary>
	/// A memory stream that reports its positions shifted by Base: the bytes of an update
	/// written before they are appended at offset Base of the file.
	/// </summary>
	internal class TElPDFOffsetStream : Stream
	{
		internal readonly MemoryStream Inner = new MemoryStream();
		readonly long FBase;

		internal TElPDFOffsetStream(long Base)
		{
			FBase = Base;
		}

		public override bool CanRead { get { return false; } }
		public override bool CanSeek { get { return true; } }
		public override bool CanWrite { get { return true; } }
		public override long Length { get { return FBase + Inner.Length; } }
		public override long Position
		{
			get { return FBase + Inner.Position; }
			set { Inner.Position = value - FBase; }
		}
		public override void Flush() { }
		public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
		public override long Seek(long offset, SeekOrigin origin)
		{
			if (origin == SeekOrigin.Begin)
				Position = offset;
			else
				Inner.Seek(offset, origin);
			return Position;
		}
		public override void SetLength(long value) { Inner.SetLength(value - FBase); }
		public override void Write(byte[] buffer, int offset, int count) { Inner.Write(buffer, offset, count); }
	}
}
