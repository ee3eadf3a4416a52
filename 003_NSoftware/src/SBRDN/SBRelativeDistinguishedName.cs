/*
 * Keeps a name made of attribute entries in five lists that share one index. Each entry has an
 * OID, the value bytes, the ASN.1 tag used to read those bytes as a string, a group number and a
 * cached decoded string. LoadFromTag and LoadFromBuffer fill the lists from an ASN.1 SEQUENCE of
 * SETs of two-field SEQUENCEs, giving each entry the index of its SET as its group. SaveToTag and
 * SaveToBuffer rebuild that shape, opening a new SET whenever the group changes between adjacent
 * entries. Text forms go through TElRDNConverter, and the static __Global class compares two such
 * objects by raw bytes or by decoded strings and escapes values for string output.
 */
using System;

using SBUtils;

namespace SBRDN
{
	using SBASN1Tree;
	using SBConstants;
	using SBINTX;
	using SBStrUtils;
	using SBStringList;
	using SBLists;

	public class TElRelativeDistinguishedName : SBBaseClasses.TSBDisposableBase
	{
		private const byte SB_ASN1_OCTETSTRING = 4;

		private const byte SB_ASN1_OBJECT = 6;

		private const byte SB_ASN1_SEQUENCE = 48;

		private const byte SB_ASN1_SET = 49;

		private TElByteArrayList FTypes;

		private TElByteArrayList FValues;

		/// <summary>
		/// Cache of the decoded string for each value; empty means not yet computed, and SetValues
		/// and SetTags reset it so a later GetNormalizedRDNStringValue decodes again.
		/// </summary>
		private TElStringList FNormValues;

		private ArrayList FTags;

		private ArrayList FGroups;

		private int GetCount()
		{
			int Result;
			Result = FTypes.Count;
			return Result;
		}

		/// <summary>
		/// Growing appends blank entries with a null OID and value, an empty cached string, the
		/// OCTET STRING tag and a group one above the last entry's, so each new entry lands in its
		/// own SET; e.g. growing groups [0,0] to a count of 3 gives [0,0,1]. Shrinking drops
		/// entries from the end, and zero clears all lists at once.
		/// </summary>
		private void SetCount(int Value)
		{
			while ((FTypes.Count < Value))
			{
				int v = default(int);
				if ((FTypes.Count == 0))
					v = 0;
				else
					v = get_Groups(FTypes.Count - 1) + 1;
				FTypes.Add(null);
				FValues.Add(null);
				FNormValues.Add("");
				FTags.Add((byte)SB_ASN1_OCTETSTRING);
				FGroups.Add((int)v);
			}

			if ((Value == 0) && (FTypes.Count > 0))
			{
				FTypes.Clear();
				FValues.Clear();
				FTags.Clear();
				FGroups.Clear();
				FNormValues.Clear();
			}
			else
			{
				while ((FTypes.Count > Value))
				{
					FTypes.Delete(FTypes.Count - 1);
					FValues.Delete(FValues.Count - 1);
					FNormValues.RemoveAt(FNormValues.Count - 1);
					FGroups.RemoveAt(FGroups.Count - 1);
					FTags.RemoveAt(FTags.Count - 1);
				}
			}
		}

		public byte[] GetValues(int Index)
		{
			byte[] Result = FValues[Index];
			return Result;
		}

		public string GetNormValues(int Index)
		{
			string Result = FNormValues[Index];
			return Result;
		}

		/// <summary>
		/// Clearing the cached string keeps GetNormalizedRDNStringValue from returning text decoded
		/// from the old bytes.
		/// </summary>
		public void SetValues(int Index, byte[] Value)
		{
			FValues[Index] = Value;
			FNormValues[Index] = "";
		}

		public void SetNormValues(int Index, string Value)
		{
			FNormValues[Index] = Value;
		}

		public byte[] GetOIDs(int Index)
		{
			byte[] Result = FTypes[Index];
			return Result;
		}

		public void SetOIDs(int Index, byte[] Value)
		{
			FTypes[Index] = Value;
		}

		public byte GetTags(int Index)
		{
			byte Result = (byte)FTags[Index];
			return Result;
		}

		/// <summary>
		/// The tag decides how ASN1ReadString decodes the bytes, so the cached string is cleared
		/// here too.
		/// </summary>
		public void SetTags(int Index, byte Value)
		{
			FTags[Index] = Value;
			FNormValues[Index] = "";
		}

		public int GetGroup(int Index)
		{
			int Result = (int)FGroups[Index];
			return Result;
		}

		public void SetGroup(int Index, int Value)
		{
			FGroups[Index] = Value;
		}

		public TElRelativeDistinguishedName() : base()
		{
			FTypes = new TElByteArrayList();
			FValues = new TElByteArrayList();
			FNormValues = new TElStringList();
			FGroups = new ArrayList();
			FTags = new ArrayList();
		}

		/// <summary>
		/// Frees each list and sets its field to null before the base destroy; Clear checks for
		/// null, so it can still be called afterwards.
		/// </summary>
		public override void Destroy()
		{
			object tmpFreeAndNil;
			tmpFreeAndNil = FTypes;
			SBUtils.__Global.FreeAndNil(ref tmpFreeAndNil);
			FTypes = (TElByteArrayList)tmpFreeAndNil;
			tmpFreeAndNil = FValues;
			SBUtils.__Global.FreeAndNil(ref tmpFreeAndNil);
			FValues = (TElByteArrayList)tmpFreeAndNil;
			tmpFreeAndNil = FNormValues;
			SBUtils.__Global.FreeAndNil(ref tmpFreeAndNil);
			FNormValues = (TElStringList)tmpFreeAndNil;
			tmpFreeAndNil = FGroups;
			SBUtils.__Global.FreeAndNil(ref tmpFreeAndNil);
			FGroups = (ArrayList)tmpFreeAndNil;
			tmpFreeAndNil = FTags;
			SBUtils.__Global.FreeAndNil(ref tmpFreeAndNil);
			FTags = (ArrayList)tmpFreeAndNil;
			base.Destroy();
		}

		/// <summary>
		/// Replaces this object's entries with Source's, copying the tag and group lists element by
		/// element.
		/// </summary>
		public void Assign(TElRelativeDistinguishedName Source)
		{
			int I;
			FTypes.Clear();
			FValues.Clear();
			FNormValues.Clear();
			FGroups.Clear();
			FTags.Clear();
			FTypes.Assign(Source.FTypes);
			FValues.Assign(Source.FValues);
			FNormValues.Assign(Source.FNormValues);
			for (I = 0; I < Source.FTags.Count; I++)
				FTags.Add(Source.FTags[I]);
			for (I = 0; I < Source.FGroups.Count; I++)
				FGroups.Add(Source.FGroups[I]);
		}

		/// <summary>
		/// Appends every entry to Dest's lists without clearing them and keeps group numbers
		/// unchanged, so copied groups may coincide with groups Dest already uses.
		/// </summary>
		public void CopyTo(TElRelativeDistinguishedName Dest)
		{
			int I;
			int Cnt = Count;
			for (I = 0; I < Cnt; I++)
			{
				Dest.FTypes.Add(FTypes[I]);
				Dest.FValues.Add(FValues[I]);
				Dest.FNormValues.Add(FNormValues[I]);
				Dest.FTags.Add(FTags[I]);
				Dest.FGroups.Add(FGroups[I]);
			}
		}

		/// <summary>
		/// Expects Tag to be a SEQUENCE (skipped when IgnoreTopSequence is set) whose every child
		/// is a constructed SET holding SEQUENCEs of exactly two fields, a primitive OBJECT
		/// IDENTIFIER and a value. Any other shape returns false, and entries read before the bad
		/// one stay in the lists, since they were cleared first and filled as reading went on. An
		/// empty Tag returns true and leaves the object empty.
		/// </summary>
		public bool LoadFromTag(TElASN1ConstrainedTag Tag, bool IgnoreTopSequence = false)
		{
			bool Result = false;
			TElASN1ConstrainedTag RDNSeq = default(TElASN1ConstrainedTag);
			TElASN1ConstrainedTag AttrItem = default(TElASN1ConstrainedTag);
			TElASN1ConstrainedTag Tmp = default(TElASN1ConstrainedTag);
			int i = 0;
			int j = 0;
			int f = 0;
			byte[] TEMP = null;
			byte[] OID = null;
			byte vt = 0;
			if (!IgnoreTopSequence)
			{
				if (Tag.TagId != SB_ASN1_SEQUENCE)
					return Result;
			}

			SetCount(0);
			Tmp = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// The SET index i becomes the group of every attribute inside it, so attributes
				// from one SET share a group and SaveToTag writes them back into one SET.
				for (i = 0; i < Tag.Count; i++)
				{
					if ((!Tag.GetField(i).IsConstrained) || (Tag.GetField(i).TagId != SB_ASN1_SET))
						return Result;

					RDNSeq = Tag.GetField(i) as TElASN1ConstrainedTag;
					for (j = 0; j < RDNSeq.Count; j++)
					{
						if ((!RDNSeq.GetField(j).IsConstrained) || (RDNSeq.GetField(j).TagId != SB_ASN1_SEQUENCE))
							return Result;

						AttrItem = RDNSeq.GetField(j) as TElASN1ConstrainedTag;
						if (AttrItem.Count != 2)
							return Result;

						if ((AttrItem.GetField(0).IsConstrained) || (AttrItem.GetField(0).TagId != SB_ASN1_OBJECT))
							return Result;

						OID = ((TElASN1SimpleTag)AttrItem.GetField(0)).Content;
						f = 0;
						// The value field is saved twice with SetLength in between: the first
						// pass, on an empty buffer, leaves the needed size in f, and the second
						// fills a buffer of that size.
						SBUtils.__Global.SetLength(ref TEMP, f);
						AttrItem.GetField(1).SaveToBuffer(ref TEMP, ref f);
						SBUtils.__Global.SetLength(ref TEMP, f);
						AttrItem.GetField(1).SaveToBuffer(ref TEMP, ref f);
						SBUtils.__Global.SetLength(ref TEMP, f);
						// Fallback tag, used when the encoded value cannot be parsed back; TEMP
						// then keeps the full encoding including its header.
						vt = AttrItem.GetField(1).TagId;
						Tmp.Clear();
						// When the encoding parses, the tag is taken from its first byte and the
						// field is saved again with WriteHeader off, so FValues gets only the
						// content bytes; this matches SaveToTag, which writes the stored tag and
						// content as a new simple tag.
						if (Tmp.LoadFromBuffer(TEMP) && (Tmp.Count > 0))
						{
							vt = TEMP[0];
							f = 0;
							SBUtils.__Global.SetLength(ref TEMP, f);
							Tmp.GetField(0).SaveToBuffer(ref TEMP, ref f);
							SBUtils.__Global.SetLength(ref TEMP, f);
							Tmp.GetField(0).WriteHeader = false;
							Tmp.GetField(0).SaveToBuffer(ref TEMP, ref f);
							SBUtils.__Global.SetLength(ref TEMP, f);
						}

						FValues.Add(TEMP);
						FNormValues.Add("");
						FTypes.Add(OID);
						FGroups.Add((int)i);
						FTags.Add(vt);
					}
				}
			}
			finally
			{
				// Tmp is freed here even on the early false returns above.
				object tmpFreeAndNil;
				tmpFreeAndNil = Tmp;
				SBUtils.__Global.FreeAndNil(ref tmpFreeAndNil);
				Tmp = (TElASN1ConstrainedTag)tmpFreeAndNil;
				TEMP = null;
			}

			Result = true;
			return Result;
		}

		public bool LoadFromDNString(string S, bool LiberalMode)
		{
			bool Result = true;
			TElRDNConverter C;
			try
			{
				C = new TElRDNConverter();
				try
				{
					// Parsing the text uses "/" as the separator between parts.
					C.FSeparator = "/";
					C.LoadFromDNString(this, S, LiberalMode);
				}
				finally
				{
					object tmpFreeAndNil;
					tmpFreeAndNil = C;
					SBUtils.__Global.FreeAndNil(ref tmpFreeAndNil);
					C = (TElRDNConverter)tmpFreeAndNil;
				}
			}
			catch (Exception E)
			{
				// DefaultExceptionHandler decides the outcome: if it returns true the exception is
				// rethrown, otherwise the method reports false.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				Result = false;
			}

			return Result;
		}

		/// <summary>
		/// Parses Count bytes from StartIndex into a wrapper tag and hands its first field, which
		/// must be constructed, to LoadFromTag; a parse failure or empty result returns false
		/// before the lists are touched.
		/// </summary>
		public bool LoadFromBuffer(byte[] Buf, int StartIndex, int Count, bool IgnoreTopSequence = false)
		{
			bool Result = false;
			TElASN1ConstrainedTag Tag = default(TElASN1ConstrainedTag);
			Tag = new TElASN1ConstrainedTag();
			try
			{
				if (!Tag.LoadFromBuffer(Buf, StartIndex, Count))
					return Result;
				if ((Tag.Count < 1) || !Tag.GetField(0).IsConstrained)
					return Result;
				Result = LoadFromTag((TElASN1ConstrainedTag)(Tag.GetField(0)), IgnoreTopSequence);
			}
			finally
			{
				object tmpFreeAndNil;
				tmpFreeAndNil = Tag;
				SBUtils.__Global.FreeAndNil(ref tmpFreeAndNil);
				Tag = (TElASN1ConstrainedTag)tmpFreeAndNil;
			}

			return Result;
		}

		/// <summary>
		/// Appends to Tag rather than clearing it, and sets its id to SEQUENCE. A new SET opens
		/// whenever an entry's group differs from the previous entry's, so only adjacent entries
		/// share a SET: groups [0,0,1] give two SETs, [0,1,0] give three. The SetTag == null test
		/// makes the first entry open a SET even if its group is -1. Always returns true.
		/// </summary>
		public bool SaveToTag(TElASN1ConstrainedTag Tag)
		{
			Tag.TagId = SB_ASN1_SEQUENCE;
			TElASN1ConstrainedTag SetTag = null;
			TElASN1ConstrainedTag Item = default(TElASN1ConstrainedTag);
			TElASN1SimpleTag T = default(TElASN1SimpleTag);
			int i = 0;
			int Group = -1;
			for (i = 0; i < FTypes.Count; i++)
			{
				if ((get_Groups(i) != Group) || (SetTag == null))
				{
					SetTag = Tag.GetField(Tag.AddField(true)) as
						TElASN1ConstrainedTag;
					SetTag.TagId = SB_ASN1_SET;
					Group = get_Groups(i);
				}

				Item = SetTag.GetField(SetTag.AddField(true)) as
					TElASN1ConstrainedTag;
				Item.TagId = SB_ASN1_SEQUENCE;
				T = Item.GetField(Item.AddField(false)) as TElASN1SimpleTag;
				T.TagId = SB_ASN1_OBJECT;
				// Each attribute becomes SEQUENCE { OBJECT oid, value }, with the stored tag byte
				// as the id of the value field.
				T.Content = (byte[])(FTypes[i]);
				T = Item.GetField(Item.AddField(false)) as TElASN1SimpleTag;
				T.TagId = (byte)FTags[i];
				T.Content = (byte[])(FValues[i]);
			}

			bool Result = true;
			return Result;
		}

		public string SaveToDNString()
		{
			string Result = null;
			TElRDNConverter C = new TElRDNConverter();
			try
			{
				Result = C.SaveToDNString(this);
			}
			finally
			{
				object tmpFreeAndNil;
				tmpFreeAndNil = C;
				SBUtils.__Global.FreeAndNil(ref tmpFreeAndNil);
				C = (TElRDNConverter)tmpFreeAndNil;
			}

			return Result;
		}

		/// <summary>
		/// Encodes through SaveToTag with the same size-then-write pair of saves as LoadFromTag; if
		/// the second save fails the result is an empty array.
		/// </summary>
		public byte[] SaveToBuffer()
		{
			int L = 0;
			TElASN1ConstrainedTag Seq = new TElASN1ConstrainedTag();
			byte[] TMP = null;
			try
			{
				SaveToTag(Seq);
				L = 0;
				Seq.SaveToBuffer(ref TMP, 0, ref L);
				SBUtils.__Global.SetLength(ref TMP, L);
				if (Seq.SaveToBuffer(ref TMP, 0, ref L))
					SBUtils.__Global.SetLength(ref TMP, L);
				else
					SBUtils.__Global.SetLength(ref TMP, 0);
			}
			finally
			{
				object tmpFreeAndNil;
				tmpFreeAndNil = Seq;
				SBUtils.__Global.FreeAndNil(ref tmpFreeAndNil);
				Seq = (TElASN1ConstrainedTag)tmpFreeAndNil;
			}

			return TMP;
		}

		/// <summary>
		/// Grows the lists by one through Count, which fills defaults, then stores CloneArray
		/// results for OID and Value; the indexer set also clears the cached string. Returns the
		/// new index.
		/// </summary>
		public int Add(byte[] OID, byte[] Value, byte Tag = 0)
		{
			int Result;
			int L;
			L = Count;
			Count = Count + 1;
			set_OIDs(L, SBUtils.__Global.CloneArray(OID));
			this[L] = SBUtils.__Global.CloneArray(Value);
			int v;
			// The group is one above the previous entry's, the same value SetCount gave, so each
			// added attribute starts in its own SET until set_Groups changes it.
			if (L == 0)
				v = 0;
			else
				v = get_Groups(L - 1) + 1;
			set_Groups(L, v);
			// A Tag of 0 selects the OCTET STRING tag.
			if (Tag != 0)
				set_Tags(L, Tag);
			else
				set_Tags(L, SB_ASN1_OCTETSTRING);
			Result = L;
			return Result;
		}

		/// <summary>
		/// Out-of-range indexes are ignored; groups of later entries are not renumbered.
		/// </summary>
		public void Remove(int Index)
		{
			if ((((Index >= 0)) && (Index < FTypes.Count)))
			{
				FTypes.Delete(Index);
				FValues.Delete(Index);
				FNormValues.RemoveAt(Index);
				FGroups.RemoveAt(Index);
				FTags.RemoveAt(Index);
			}
		}

		/// <summary>
		/// Returns the first entry whose OID bytes match, or -1.
		/// </summary>
		public int IndexOf(byte[] OID)
		{
			int I;
			int Result = -1;
			for (I = 0; I < FTypes.Count; I++)
			{
				if (SBUtils.__Global.CompareContent(FTypes[I], OID))
				{
					Result = I;
					break;
				}
			}

			return Result;
		}

		/// <summary>
		/// Null checks let Clear run after Destroy has freed the lists.
		/// </summary>
		public void Clear()
		{
			if (FTypes != null)
				FTypes.Clear();
			if (FValues != null)
				FValues.Clear();
			if (FNormValues != null)
				FNormValues.Clear();
			if (FGroups != null)
				FGroups.Clear();
			if (FTags != null)
				FTags.Clear();
		}

		/// <summary>
		/// Values is cleared first and then gets every matching value in entry order; a null list
		/// makes this a no-op.
		/// </summary>
		public void GetValuesByOID(byte[] OID, TElByteArrayList Values)
		{
			if (Values == null)
				return;
			Values.Clear();
			int I;
			for (I = 0; I < FTypes.Count; I++)
			{
				if (SBUtils.__Global.CompareContent(FTypes[I], OID))
					Values.Add(FValues[I]);
			}
		}

		/// <summary>
		/// Returns the first matching value, or an empty array rather than null when no entry has
		/// the OID.
		/// </summary>
		public byte[] GetFirstValueByOID(byte[] OID)
		{
			byte[] Result = null;
			TElByteArrayList L = new TElByteArrayList();
			try
			{
				GetValuesByOID(OID, L);
				if (L.Count > 0)
					Result = (byte[])(L[0]);
				else
					Result = SBUtils.__Global.EmptyArray();
			}
			finally
			{
				object tmpFreeAndNil;
				tmpFreeAndNil = L;
				SBUtils.__Global.FreeAndNil(ref tmpFreeAndNil);
				L = (TElByteArrayList)tmpFreeAndNil;
			}

			return Result;
		}

		public string GetStringValuesByOID(byte[] OID)
		{
			string Result = null;
			Result = GetStringValuesByOID(OID, ",", false);
			return Result;
		}

		/// <summary>
		/// Decodes each matching value with its own tag and joins them with ValueSeparator,
		/// escaping each when EncodeSpecialChars is set; e.g. values "a" and "b" give "a,b" with
		/// ",". The separator is added only once Result is non-empty, so an empty first decoded
		/// value adds no leading separator. No match gives an empty string.
		/// </summary>
		public string GetStringValuesByOID(byte[] OID, string ValueSeparator, bool EncodeSpecialChars)
		{
			string Result = null;
			string R = null;
			int I = 0;
			Result = SBStrUtils.__Global.EmptyString;
			for (I = 0; I < FTypes.Count; I++)
			{
				if (SBUtils.__Global.CompareContent(FTypes[I], OID))
				{
					if ((Result != null) && (Result.Length > 0))
						Result = Result + ValueSeparator;
					R = SBASN1Tree.__Global.ASN1ReadString(this[I], get_Tags(I));
					if (EncodeSpecialChars)
						R = __Global.RDNEncodeSpecialCharacters(R);
					Result = Result + R;
				}
			}

			return Result;
		}

		public string GetFirstStringValueByOID(byte[] OID)
		{
			string Result = null;
			Result = GetFirstStringValueByOID(OID, false);
			return Result;
		}

		/// <summary>
		/// Stops at the first matching entry; no match gives an empty string.
		/// </summary>
		public string GetFirstStringValueByOID(byte[] OID, bool EncodeSpecialChars)
		{
			string Result = null;
			int I;
			Result = SBStrUtils.__Global.EmptyString;
			for (I = 0; I < FTypes.Count; I++)
			{
				if (SBUtils.__Global.CompareContent(FTypes[I], OID))
				{
					Result = SBASN1Tree.__Global.ASN1ReadString(this[I], get_Tags(I));
					if (EncodeSpecialChars)
						Result = __Global.RDNEncodeSpecialCharacters(Result);
					return Result;
				}
			}

			return Result;
		}

		/// <summary>
		/// True when every entry of RDN has an entry here with the same OID and value bytes and,
		/// unless IgnoreTags, the same tag. Matches are not used up, so RDN entries [A,A] are
		/// contained in [A]; an empty RDN is always contained.
		/// </summary>
		public bool Contains(TElRelativeDistinguishedName RDN, bool IgnoreTags)
		{
			bool Result;
			int i;
			int j;
			int k;
			byte[] CurrentOID;
			byte[] CurrentValue;
			bool Found;
			Result = true;
			for (i = 0; i < RDN.Count; i++)
			{
				CurrentOID = RDN.get_OIDs(i);
				CurrentValue = RDN[i];
				k = RDN.get_Tags(i);
				Found = false;
				for (j = 0; j < Count; j++)
				{
					if ((((SBUtils.__Global.CompareContent(get_OIDs(j), CurrentOID) && SBUtils.__Global.CompareContent(this[j], CurrentValue))) && ((IgnoreTags || (get_Tags(j) == k)))))
					{
						Found = true;
						break;
					}
				}

				if (!Found)
				{
					Result = false;
					break;
				}
			}

			return Result;
		}

		[System.Runtime.CompilerServices.IndexerName("Values")]
		public byte[] this[int Index]
		{
			get
			{
				return GetValues(Index);
			}

			set
			{
				SetValues(Index, value);
			}
		}

		public string get_NormValues(int Index)
		{
			return GetNormValues(Index);
		}

		public void set_NormValues(int Index, string value)
		{
			SetNormValues(Index, value);
		}

		public byte[] get_OIDs(int Index)
		{
			return GetOIDs(Index);
		}

		public void set_OIDs(int Index, byte[] value)
		{
			SetOIDs(Index, value);
		}

		public byte get_Tags(int Index)
		{
			return GetTags(Index);
		}

		public void set_Tags(int Index, byte value)
		{
			SetTags(Index, value);
		}

		public int get_Groups(int Index)
		{
			return GetGroup(Index);
		}

		public void set_Groups(int Index, int value)
		{
			SetGroup(Index, value);
		}

		public int Count
		{
			get
			{
				return GetCount();
			}

			set
			{
				SetCount(value);
			}
		}
	}

	public class __Global
	{
		internal const string SWrongRdnValue = "Wrong RDN value format";

		internal const int NullCharsCount = 214;

		internal const int SpaceCharsCount = 24;

		/// <summary>
		/// Static setting shared by every caller, read by CompareRDN and NonstrictCompareRDN; the
		/// string comparisons ignore tags regardless.
		/// </summary>
		public static bool IgnoreTagsWhenComparingRDNs = false;

		internal static readonly uint[] NullChars = new uint[]
		{
			173u, 6150u, 847u, 6155u, 6156u, 6157u, 65024u, 65025u, 65026u, 65027u, 65028u, 65029u, 65030u, 65031u, 65032u, 65033u,
			65034u, 65035u, 65036u, 65037u, 65038u, 65039u, 65532u, 0u, 1u, 2u, 3u, 4u, 5u, 6u, 7u, 8u,
			14u, 15u, 16u, 17u, 18u, 19u, 20u, 21u, 22u, 23u, 24u, 25u, 26u, 27u, 28u, 29u,
			30u, 31u, 127u, 128u, 129u, 130u, 131u, 132u, 134u, 135u, 136u, 137u, 138u, 139u, 140u, 141u,
			142u, 143u, 144u, 145u, 146u, 147u, 148u, 149u, 150u, 151u, 152u, 153u, 154u, 155u, 156u, 157u,
			158u, 159u, 1757u, 1807u, 6158u, 8203u, 8204u, 8205u, 8206u, 8207u, 8234u, 8235u, 8236u, 8237u, 8238u, 8288u,
			8289u, 8290u, 8291u, 8298u, 8299u, 8300u, 8301u, 8302u, 8303u, 65279u, 65529u, 65530u, 65531u, 119155u, 119156u, 119157u,
			119158u, 119159u, 119160u, 119161u, 119162u, 917505u, 917536u, 917537u, 917538u, 917539u, 917540u, 917541u, 917542u, 917543u, 917544u, 917545u,
			917546u, 917547u, 917548u, 917549u, 917550u, 917551u, 917552u, 917553u, 917554u, 917555u, 917556u, 917557u, 917558u, 917559u, 917560u, 917561u,
			917562u, 917563u, 917564u, 917565u, 917566u, 917567u, 917568u, 917569u, 917570u, 917571u, 917572u, 917573u, 917574u, 917575u, 917576u, 917577u,
			917578u, 917579u, 917580u, 917581u, 917582u, 917583u, 917584u, 917585u, 917586u, 917587u, 917588u, 917589u, 917590u, 917591u, 917592u, 917593u,
			917594u, 917595u, 917596u, 917597u, 917598u, 917599u, 917600u, 917601u, 917602u, 917603u, 917604u, 917605u, 917606u, 917607u, 917608u, 917609u,
			917610u, 917611u, 917612u, 917613u, 917614u, 917615u, 917616u, 917617u, 917618u, 917619u, 917620u, 917621u, 917622u, 917623u, 917624u, 917625u,
			917626u, 917627u, 917628u, 917629u, 917630u, 917631u
		};

		internal static readonly uint[] SpaceChars = new uint[]
		{
			9u, 10u, 11u, 12u, 13u, 133u, 160u, 5760u, 8192u, 8193u, 8194u, 8195u, 8196u, 8197u, 8198u, 8199u,
			8200u, 8201u, 8202u, 8232u, 8233u, 8239u, 8287u, 12288u
		};

		/// <summary>
		/// Decodes entry Index with its stored tag, without caching.
		/// </summary>
		public static string GetRDNStringValue(TElRelativeDistinguishedName RDN, int Index)
		{
			string Result = SBASN1Tree.__Global.ASN1ReadString(RDN[Index], RDN.get_Tags(Index));
			return Result;
		}

		/// <summary>
		/// Decodes once and stores the string in the entry's NormValues of the RDN passed in, so
		/// later calls reuse it until SetValues or SetTags clears it; an empty decoded string looks
		/// uncached and is decoded again on each call.
		/// </summary>
		public static string GetNormalizedRDNStringValue(TElRelativeDistinguishedName RDN, int Index)
		{
			if (SBStrUtils.__Global.StringIsEmpty(RDN.get_NormValues(Index)))
				RDN.set_NormValues(Index, GetRDNStringValue(RDN, Index));
			string Result = RDN.get_NormValues(Index);
			return Result;
		}

		/// <summary>
		/// Requires equal counts and that each Name1 entry match some Name2 entry on OID bytes,
		/// value bytes and, unless IgnoreTagsWhenComparingRDNs is set, tag; order does not matter.
		/// Matches are not used up, so [A,A] against [A,B] compares true.
		/// </summary>
		public static bool CompareRDN(TElRelativeDistinguishedName Name1, TElRelativeDistinguishedName Name2)
		{
			bool Result = false;
			int i;
			int j;
			byte[] CurrentOID;
			byte[] CurrentValue;
			bool Found;
			byte CurrentTag;
			if (Name1.Count != Name2.Count)
				return Result;
			for (i = 0; i < Name1.Count; i++)
			{
				CurrentOID = Name1.get_OIDs(i);
				CurrentValue = Name1[i];
				CurrentTag = Name1.get_Tags(i);
				Found = false;
				for (j = 0; j < Name2.Count; j++)
				{
					if ((((SBUtils.__Global.CompareMem(Name2.get_OIDs(j), CurrentOID) && SBUtils.__Global.CompareMem(Name2[j], CurrentValue))) && (IgnoreTagsWhenComparingRDNs || (Name2.get_Tags(j) == CurrentTag))))
					{
						Found = true;
						break;
					}
				}

				if (!Found)
					return Result;
			}

			Result = true;
			return Result;
		}

		/// <summary>
		/// Same count check and search as CompareRDN but on decoded strings and never on tags, so
		/// equal text stored under different string tags compares equal. Both arguments get their
		/// NormValues caches filled.
		/// </summary>
		public static bool CompareRDNAsStrings(TElRelativeDistinguishedName Name1, TElRelativeDistinguishedName Name2)
		{
			bool Result = false;
			int i;
			int j;
			byte[] CurrentOID;
			string CurrentValue;
			bool Found;
			if (Name1.Count != Name2.Count)
				return Result;
			for (i = 0; i < Name1.Count; i++)
			{
				CurrentOID = Name1.get_OIDs(i);
				CurrentValue = GetNormalizedRDNStringValue(Name1, i);
				Found = false;
				for (j = 0; j < Name2.Count; j++)
				{
					if ((SBUtils.__Global.CompareMem(Name2.get_OIDs(j), CurrentOID) && (GetNormalizedRDNStringValue(Name2, j) == CurrentValue)))
					{
						Found = true;
						break;
					}
				}

				if (!Found)
					return Result;
			}

			Result = true;
			return Result;
		}

		/// <summary>
		/// One-way test: each InnerRDN entry must appear in OuterRDN, with no count check, so Outer
		/// may hold extra attributes; an empty Inner gives true.
		/// </summary>
		public static bool NonstrictCompareRDN(TElRelativeDistinguishedName InnerRDN, TElRelativeDistinguishedName OuterRDN)
		{
			bool Result = false;
			int i;
			int j;
			bool Found;
			byte[] CurrentOID;
			byte[] CurrentValue;
			byte CurrentTag;
			for (i = 0; i < InnerRDN.Count; i++)
			{
				CurrentOID = InnerRDN.get_OIDs(i);
				CurrentValue = InnerRDN[i];
				CurrentTag = InnerRDN.get_Tags(i);
				Found = false;
				for (j = 0; j < OuterRDN.Count; j++)
				{
					if ((((SBUtils.__Global.CompareMem(OuterRDN.get_OIDs(j), CurrentOID) && SBUtils.__Global.CompareMem(OuterRDN[j], CurrentValue))) && (IgnoreTagsWhenComparingRDNs || (OuterRDN.get_Tags(j) == CurrentTag))))
					{
						Found = true;
						break;
					}
				}

				if (!Found)
					return Result;
			}

			Result = true;
			return Result;
		}

		/// <summary>
		/// String-based form of the one-way test; it fills the caches of both arguments.
		/// </summary>
		public static bool NonstrictCompareRDNAsStrings(TElRelativeDistinguishedName InnerRDN, TElRelativeDistinguishedName OuterRDN)
		{
			bool Result = false;
			int i;
			int j;
			bool Found;
			byte[] CurrentOID;
			string CurrentValue;
			for (i = 0; i < InnerRDN.Count; i++)
			{
				CurrentOID = InnerRDN.get_OIDs(i);
				CurrentValue = GetNormalizedRDNStringValue(InnerRDN, i);
				Found = false;
				for (j = 0; j < OuterRDN.Count; j++)
				{
					if ((SBUtils.__Global.CompareMem(OuterRDN.get_OIDs(j), CurrentOID) && (GetNormalizedRDNStringValue(OuterRDN, j) == CurrentValue)))
					{
						Found = true;
						break;
					}
				}

				if (!Found)
					return Result;
			}

			Result = true;
			return Result;
		}

		/// <summary>
		/// Leading and trailing characters up to code 32 and any control character below 32 become
		/// a backslash plus two hex digits; a leading '#' and each of , = + &lt; &gt; \ ; " get a
		/// backslash prefix; the rest is copied. E.g. " a,b" has one leading space and becomes
		/// "\20a\,b". Null or empty input gives an empty string.
		/// </summary>
		internal static string RDNEncodeSpecialCharacters(string Value)
		{
			System.Text.StringBuilder Output = default(System.Text.StringBuilder);
			int i;
			int StartSpacesCount;
			int EndSpacesCount;
			string Result = "";
			int Len = (Value != null) ? Value.Length : 0;
			StartSpacesCount = 0;
			// Codes 32 and below count as spaces here, so tabs and other control characters at
			// either end also become hex escapes.
			for (i = 0; i < Len; i++)
			{
				if (Value[i] > 32)
					break;
				StartSpacesCount++;
			}

			EndSpacesCount = 0;
			for (i = Len - 1; i >= 0; i--)
			{
				if (Value[i] > 32)
					break;
				EndSpacesCount++;
			}

			Output = new System.Text.StringBuilder();
			for (i = 0; i < Len; i++)
			{
				// An all-space value such as "  " counts as both leading and trailing, and each
				// space is hex-escaped once, giving "\20\20".
				if (((i < StartSpacesCount) || ((Len - 1 - i) < EndSpacesCount)) || (Value[i] < 32))
				{
					Output.Append((char)92);
					Output.Append(((ushort)Value[i]).ToString("X2"));
				}
				else if (((i == 0) && (Value[i] == 35)))
				{
					Output.Append((char)92);
					Output.Append(Value[i]);
				}
				else if ((Value[i] == 44) || (Value[i] == 61) || (Value[i] == 43) || (Value[i] == 60) || (Value[i] == 62) || (Value[i] == 92) || (Value[i] == 59) || (Value[i] == 34))
				{
					Output.Append((char)92);
					Output.Append(Value[i]);
				}
				else
					Output.Append(Value[i]);
			}

			Result = Output.ToString();
			return Result;
		}
	}
}
