using System;
using System.Collections.Generic;
using SBASN1Tree;
using SBBaseClasses;
using SBLists;

namespace SBPKCS7Utils
{
	/// <summary>
	/// A list of PKCS#7 attributes: for each one its type OID (the indexer), its values (each the
	/// DER encoding of one AttributeValue) and the raw encoding of the whole Attribute SEQUENCE.
	/// </summary>
	public class TElPKCS7Attributes : TSBDisposableBase
	{
		protected internal List<byte[]> FAttributes = new List<byte[]>();
		protected internal List<TElByteArrayList> FValues = new List<TElByteArrayList>();
		protected internal List<byte[]> FRawAttributeSequences = new List<byte[]>();

		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}

		public void Clear()
		{
			FAttributes.Clear();
			FValues.Clear();
			FRawAttributeSequences.Clear();
		}

		/// <summary>
		/// Growing appends attributes with an empty OID and no values; shrinking drops them from
		/// the end.
		/// </summary>
		public int Count
		{
			get { return FAttributes.Count; }
			set
			{
				while (FAttributes.Count > value)
					Remove(FAttributes.Count - 1);
				while (FAttributes.Count < value)
				{
					FAttributes.Add(SBUtils.__Global.EmptyArray());
					FValues.Add(new TElByteArrayList());
					FRawAttributeSequences.Add(SBUtils.__Global.EmptyArray());
				}
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Attributes")]
		public byte[] this[int Index]
		{
			get { return FAttributes[Index]; }
			set { FAttributes[Index] = SBUtils.__Global.CloneArray(value); }
		}

		public TElByteArrayList get_Values(int Index)
		{
			return FValues[Index];
		}

		/// <summary>
		/// The encoded Attribute SEQUENCE as read, or as last rebuilt by
		/// RecalculateRawAttributeSequences.
		/// </summary>
		public byte[] get_RawAttributeSequences(int Index)
		{
			return FRawAttributeSequences[Index];
		}

		public void Remove(int Index)
		{
			FAttributes.RemoveAt(Index);
			FValues.RemoveAt(Index);
			FRawAttributeSequences.RemoveAt(Index);
		}

		/// <summary>
		/// Index of the first attribute of type OID, or -1.
		/// </summary>
		public int FindAttribute(byte[] OID)
		{
			for (int i = 0; i < FAttributes.Count; i++)
				if (SBUtils.__Global.CompareContent(FAttributes[i], OID))
					return i;
			return -1;
		}

		/// <summary>
		/// Replaces Dest's contents with a copy of this list.
		/// </summary>
		public void Copy(TElPKCS7Attributes Dest)
		{
			Dest.Clear();
			for (int i = 0; i < FAttributes.Count; i++)
			{
				Dest.FAttributes.Add(SBUtils.__Global.CloneArray(FAttributes[i]));
				TElByteArrayList V = new TElByteArrayList();
				for (int j = 0; j < FValues[i].Count; j++)
					V.Add(SBUtils.__Global.CloneArray(FValues[i][j]));
				Dest.FValues.Add(V);
				Dest.FRawAttributeSequences.Add(SBUtils.__Global.CloneArray(FRawAttributeSequences[i]));
			}
		}

		/// <summary>
		/// Encodes each attribute as SEQUENCE { type OID, SET OF value } into its raw sequence.
		/// </summary>
		public void RecalculateRawAttributeSequences()
		{
			for (int i = 0; i < FAttributes.Count; i++)
				FRawAttributeSequences[i] = EncodeAttribute(i);
		}

		protected internal byte[] EncodeAttribute(int Index)
		{
			byte[][] Values = new byte[FValues[Index].Count][];
			for (int j = 0; j < Values.Length; j++)
				Values[j] = FValues[Index][j];
			return SBASN1.__Global.WriteArraySequence(new byte[][] {
				SBASN1.__Global.WriteOID(FAttributes[Index]),
				SBASN1.__Global.WritePrimitive(0x31, Concat(SortDER(Values))) });
		}

		/// <summary>
		/// Orders the attributes by their DER encodings, as a DER SET OF requires.
		/// </summary>
		public void SortLexicographically()
		{
			RecalculateRawAttributeSequences();
			List<int> Order = new List<int>();
			for (int i = 0; i < FAttributes.Count; i++)
				Order.Add(i);
			Order.Sort((a, b) => { int c = CompareDER(FRawAttributeSequences[a], FRawAttributeSequences[b]); return c != 0 ? c : a.CompareTo(b); });
			List<byte[]> A = new List<byte[]>();
			List<TElByteArrayList> V = new List<TElByteArrayList>();
			List<byte[]> R = new List<byte[]>();
			foreach (int i in Order)
			{
				A.Add(FAttributes[i]);
				V.Add(FValues[i]);
				R.Add(FRawAttributeSequences[i]);
			}
			FAttributes = A;
			FValues = V;
			FRawAttributeSequences = R;
		}

		/// <summary>
		/// Writes SET OF Attribute. Returns false, with Size set to the length needed, when Size
		/// is smaller than that.
		/// </summary>
		public bool SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			byte[][] Items = new byte[FAttributes.Count][];
			for (int i = 0; i < Items.Length; i++)
				Items[i] = EncodeAttribute(i);
			byte[] Data = SBASN1.__Global.WritePrimitive(0x31, Concat(Items));
			if (Size < Data.Length)
			{
				Size = Data.Length;
				return false;
			}
			if (Buffer == null || Buffer.Length < Data.Length)
				SBUtils.__Global.SetLength(ref Buffer, Data.Length);
			Array.Copy(Data, 0, Buffer, 0, Data.Length);
			Size = Data.Length;
			return true;
		}

		public bool LoadFromBuffer(byte[] Buffer)
		{
			return LoadFromBuffer(Buffer, 0, Buffer == null ? 0 : Buffer.Length);
		}

		/// <summary>
		/// Reads a SET (or SEQUENCE) OF Attribute. Returns false on malformed data.
		/// </summary>
		public bool LoadFromBuffer(byte[] Buffer, int StartIndex, int Count)
		{
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Tag.LoadFromBuffer(SBUtils.__Global.CloneArray(Buffer, StartIndex, Count)) || Tag.Count != 1 || !Tag.GetField(0).IsConstrained)
					return false;
				return __Global.ProcessAttributes(Tag.GetField(0), this) == 0;
			}
			finally
			{
				Tag.Free();
			}
		}

		internal static byte[] Concat(byte[][] Parts)
		{
			int Len = 0;
			foreach (byte[] P in Parts)
				Len += P == null ? 0 : P.Length;
			byte[] Result = new byte[Len];
			int Pos = 0;
			foreach (byte[] P in Parts)
				if (P != null)
				{
					Array.Copy(P, 0, Result, Pos, P.Length);
					Pos += P.Length;
				}
			return Result;
		}

		internal static int CompareDER(byte[] A, byte[] B)
		{
			int L = Math.Min(A.Length, B.Length);
			for (int i = 0; i < L; i++)
				if (A[i] != B[i])
					return A[i].CompareTo(B[i]);
			return A.Length.CompareTo(B.Length);
		}

		internal static byte[][] SortDER(byte[][] Items)
		{
			byte[][] Sorted = (byte[][])Items.Clone();
			Array.Sort(Sorted, (a, b) => CompareDER(a ?? new byte[0], b ?? new byte[0]));
			return Sorted;
		}
	}

	/// <summary>
	/// Unit-level helpers of SBPKCS7Utils: algorithm identifier and attribute list encoding.
	/// </summary>
	public class __Global
	{
		internal const int SB_PKCS7_ERROR_INVALID_ASN_DATA = 7681;

		/// <summary>
		/// Reads AlgorithmIdentifier: SEQUENCE { algorithm OID, parameters ANY OPTIONAL }. Params
		/// gets the DER encoding of the parameters, or an empty array. With ImplicitTagging the
		/// outer tag may carry any constructed tag. Returns 0, or an error code on malformed data.
		/// </summary>
		public static int ProcessAlgorithmIdentifier(TElASN1CustomTag Tag, ref byte[] OID, ref byte[] Params, bool ImplicitTagging)
		{
			if (Tag == null || !Tag.IsConstrained || (!ImplicitTagging && Tag.TagId != 0x30))
				return SB_PKCS7_ERROR_INVALID_ASN_DATA;
			TElASN1ConstrainedTag Seq = (TElASN1ConstrainedTag)Tag;
			if (Seq.Count < 1 || Seq.Count > 2 || !Seq.GetField(0).CheckType(0x06, false))
				return SB_PKCS7_ERROR_INVALID_ASN_DATA;
			OID = SBUtils.__Global.CloneArray(((TElASN1SimpleTag)Seq.GetField(0)).Content);
			if (Seq.Count == 2)
				Params = EncodeTag(Seq.GetField(1));
			else
				Params = SBUtils.__Global.EmptyArray();
			return 0;
		}

		/// <summary>
		/// Writes AlgorithmIdentifier into Tag. Params is the DER encoding of the parameters; when
		/// it is empty a NULL is written if WriteNullIfParamsAreEmpty is set. A non-zero
		/// ImplicitTag replaces the SEQUENCE tag.
		/// </summary>
		public static void SaveAlgorithmIdentifier(TElASN1ConstrainedTag Tag, byte[] OID, byte[] Params, byte ImplicitTag, bool WriteNullIfParamsAreEmpty)
		{
			Tag.TagId = ImplicitTag != 0 ? ImplicitTag : (byte)0x30;
			TElASN1SimpleTag OTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			OTag.TagId = 0x06;
			OTag.Content = SBUtils.__Global.CloneArray(OID);
			if (Params != null && Params.Length > 0)
			{
				TElASN1SimpleTag PTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
				PTag.WriteHeader = false;
				PTag.Content = SBUtils.__Global.CloneArray(Params);
			}
			else if (WriteNullIfParamsAreEmpty)
			{
				TElASN1SimpleTag PTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
				PTag.TagId = 0x05;
				PTag.Content = SBUtils.__Global.EmptyArray();
			}
		}

		/// <summary>
		/// Reads SET OF Attribute (the tag itself may carry an implicit tag) into Attributes,
		/// keeping each Attribute's raw encoding. Returns 0 or an error code.
		/// </summary>
		public static int ProcessAttributes(TElASN1CustomTag Tag, TElPKCS7Attributes Attributes)
		{
			Attributes.Clear();
			if (Tag == null || !Tag.IsConstrained)
				return SB_PKCS7_ERROR_INVALID_ASN_DATA;
			TElASN1ConstrainedTag Set = (TElASN1ConstrainedTag)Tag;
			for (int i = 0; i < Set.Count; i++)
			{
				if (!Set.GetField(i).CheckType(0x30, true))
					return SB_PKCS7_ERROR_INVALID_ASN_DATA;
				TElASN1ConstrainedTag Attr = (TElASN1ConstrainedTag)Set.GetField(i);
				if (Attr.Count != 2 || !Attr.GetField(0).CheckType(0x06, false) || !Attr.GetField(1).IsConstrained)
					return SB_PKCS7_ERROR_INVALID_ASN_DATA;
				int Index = Attributes.Count;
				Attributes.Count = Index + 1;
				Attributes.FAttributes[Index] = SBUtils.__Global.CloneArray(((TElASN1SimpleTag)Attr.GetField(0)).Content);
				TElASN1ConstrainedTag Values = (TElASN1ConstrainedTag)Attr.GetField(1);
				for (int j = 0; j < Values.Count; j++)
					Attributes.FValues[Index].Add(EncodeTag(Values.GetField(j)));
				Attributes.FRawAttributeSequences[Index] = EncodeTag(Attr);
			}
			return 0;
		}

		/// <summary>
		/// Writes the attributes into Tag as a list tagged TagId (0x31 for a SET, or an implicit
		/// tag).
		/// </summary>
		public static void SaveAttributes(TElASN1ConstrainedTag Tag, TElPKCS7Attributes Attributes, byte TagId)
		{
			Tag.TagId = TagId;
			for (int i = 0; i < Attributes.Count; i++)
			{
				TElASN1SimpleTag ATag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
				ATag.WriteHeader = false;
				ATag.Content = Attributes.EncodeAttribute(i);
			}
		}

		internal static byte[] EncodeTag(TElASN1CustomTag Tag)
		{
			byte[] Buf = null;
			int Size = 0;
			Tag.SaveToBuffer(ref Buf, ref Size);
			SBUtils.__Global.SetLength(ref Buf, Size);
			Tag.SaveToBuffer(ref Buf, ref Size);
			SBUtils.__Global.SetLength(ref Buf, Size);
			return Buf;
		}
	}
}
