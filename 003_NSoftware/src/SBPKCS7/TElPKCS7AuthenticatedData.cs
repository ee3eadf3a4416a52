/*
 * Holds a PKCS7 authenticated-data structure: recipients, originator certificates and CRLs, MAC
 * and digest algorithm bytes, the content type, the MAC, two attribute sets, and content kept as
 * an ordered list of data sources. Content can be added in parts, read back as one concatenated
 * array, or replaced wholesale by SetContent. It can also be reached as a single data source that
 * is created on first access. Authenticated attributes are encoded into a cached byte array, which
 * stays in use until RecalculateAuthenticatedAttributes empties and rebuilds it. Recipients and
 * content parts are owned here and are freed before their lists in Destroy.
 */
using SBASN1Tree;
using System;
using SBCustomCertStorage;
using System.Runtime.CompilerServices;
using SBPKCS7Utils;
using SBCRLStorage;
using SBLists;

namespace SBPKCS7
{

	public class TElPKCS7AuthenticatedData : SBBaseClasses.TSBDisposableBase
	{
		internal int FVersion;

		internal TElMemoryCertStorage FOriginatorCertificates;

		internal TElMemoryCRLStorage FOriginatorCRLs;

		internal byte[] FMacAlgorithm;

		internal byte[] FMacAlgorithmParams;

		internal byte[] FDigestAlgorithm;

		internal byte[] FDigestAlgorithmParams;

		internal byte[] FContentType;

		/// <summary>
		/// Holds TElASN1DataSource objects created by the AddContentPart overloads or by
		/// GetDataSource; ClearContentParts frees them.
		/// </summary>
		internal ArrayList FContentParts;

		internal TElPKCS7Attributes FAuthenticatedAttributes;

		internal TElPKCS7Attributes FUnauthenticatedAttributes;

		internal byte[] FMac;

		internal ArrayList FRecipientList;

		/// <summary>
		/// Cache of the encoded authenticated attributes. An empty or null value means the next
		/// read must encode.
		/// </summary>
		internal byte[] FAuthenticatedAttributesPlain;

		/// <summary>
		/// Each byte-array setter stores the result of CloneArray, while the matching property
		/// getters return the fields directly.
		/// </summary>
		internal void SetMacAlgorithm(byte[] V)
		{
			FMacAlgorithm = SBUtils.__Global.CloneArray(V);
		}

		internal void SetMacAlgorithmParams(byte[] V)
		{
			FMacAlgorithmParams = SBUtils.__Global.CloneArray(V);
		}

		internal void SetDigestAlgorithm(byte[] V)
		{
			FDigestAlgorithm = SBUtils.__Global.CloneArray(V);
		}

		internal void SetDigestAlgorithmParams(byte[] V)
		{
			FDigestAlgorithmParams = SBUtils.__Global.CloneArray(V);
		}

		internal void SetContentType(byte[] V)
		{
			FContentType = SBUtils.__Global.CloneArray(V);
		}

		internal void SetMac(byte[] V)
		{
			FMac = SBUtils.__Global.CloneArray(V);
		}

		internal int GetRecipientCount()
		{
			int result;
			result = FRecipientList.Count;
			return result;
		}

		internal byte[] GetAuthenticatedAttributesPlain()
		{
			byte[] result;
			// A non-empty cache is returned without re-encoding. Later edits to
			// AuthenticatedAttributes are ignored until RecalculateAuthenticatedAttributes empties
			// it.
			if (((int)((FAuthenticatedAttributesPlain != null) ? ((System.Array)FAuthenticatedAttributesPlain).LongLength : (uint)0)) > 0)
			{
				result = SBUtils.__Global.CloneArray(FAuthenticatedAttributesPlain);
			}
			else
			{
				TElASN1ConstrainedTag A = null;
				A = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					// Uses the tag value 0x31, which is the same value (49) that the
					// auth-enveloped class uses.
					SBPKCS7Utils.__Global.SaveAttributes(A, FAuthenticatedAttributes, 0x31);
					int I = 0;
					SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, I);
					A.SaveToBuffer(ref FAuthenticatedAttributesPlain, ref I);
					SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, I);
					A.SaveToBuffer(ref FAuthenticatedAttributesPlain, ref I);
				}
				finally
				{
					object temp = A;
					SBUtils.__Global.FreeAndNil(ref temp);
					A = (TElASN1ConstrainedTag)temp;
				}
				result = SBUtils.__Global.CloneArray(FAuthenticatedAttributesPlain);
			}
			return result;
		}

		internal int AddContentPart(TElASN1DataSource DataSource)
		{
			// A new source is filled by DataSource.Clone and stored in the list, so the argument
			// itself is never kept and stays with the caller. Returns the new part's index.
			TElASN1DataSource Source = new TElASN1DataSource();
			DataSource.Clone(Source);
			int result;
			result = FContentParts.Add(Source);
			return result;
		}

		internal int AddContentPart(byte[] Value)
		{
			TElASN1DataSource DataSource = new TElASN1DataSource();
			// Wraps Value in a new source owned by the list and returns its index.
			DataSource.Init(Value);
			int result;
			result = FContentParts.Add(DataSource);
			return result;
		}

		internal int AddContentPart(byte[] Buffer, int StartIndex, int Size)
		{
			TElASN1DataSource DataSource = new TElASN1DataSource();
			// Wraps the range of Buffer given by StartIndex and Size in a new source owned by the
			// list.
			DataSource.Init(Buffer, StartIndex, Size);
			int result;
			result = FContentParts.Add(DataSource);
			return result;
		}

		internal void ClearContentParts()
		{
			int I = 0;
			// stop is Count-1, so an empty list gives -1 and the loop is skipped. With 3 parts,
			// I++ != stop compares the value before the increment, so indices 0, 1 and 2 are freed
			// and the loop ends after 2.
			int stop = FContentParts.Count - 1;
			if (I <= stop)
				do
				{
					(FContentParts[I] as TElASN1DataSource).Free();
				}
				while (I++ != stop);
			// Emptied after freeing, so the list holds no freed objects.
			FContentParts.Clear();
		}

		internal int GetContentPartCount()
		{
			int result;
			result = FContentParts.Count;
			return result;
		}

		internal byte[] GetContent()
		{
			byte[] result;
			byte[] TempBuf = null;
			TElASN1DataSource Source;
			// Starts from an empty array, so with no parts the result is EmptyArray. For example,
			// parts holding 01 02 and 03 give 01 02 03. Each concatenation builds a new array, and
			// the previous one is released.
			TempBuf = SBUtils.__Global.EmptyArray();
			int I = 0;
			int stop = ContentPartCount - 1;
			if (I <= stop)
				do
				{
					Source = get_ContentParts(I);
					byte[] TempBuf2 = TempBuf;
					TempBuf = SBUtils.__Global.SBConcatArrays(TempBuf, Source.ToBuffer());
					SBUtils.__Global.ReleaseArray(ref TempBuf2);
				}
				while (I++ != stop);
			result = TempBuf;
			return result;
		}

		internal void SetContent(byte[] Value)
		{
			// Replaces every existing part with a single part holding Value.
			ClearContentParts();
			AddContentPart(Value);
		}

		internal TElASN1DataSource GetDataSource()
		{
			// With no parts, an empty source is added so there is something to return. When
			// several parts exist, only part 0 is returned.
			if (GetContentPartCount() == 0)
			{
				FContentParts.Add(new TElASN1DataSource());
			}
			TElASN1DataSource result;
			result = GetContentPart(0);
			return result;
		}

		public TElPKCS7Recipient GetRecipient(int Index)
		{
			TElPKCS7Recipient result;
			if (Index >= 0 && Index < FRecipientList.Count)
			{
				result = FRecipientList[Index] as TElPKCS7Recipient;
			}
			else
			{
				result = null;
			}
			return result;
		}

		public TElASN1DataSource GetContentPart(int Index)
		{
			TElASN1DataSource result;
			// Unlike GetRecipient, this does not check the index, so it must lie in
			// 0..ContentPartCount-1.
			result = FContentParts[Index] as TElASN1DataSource;
			return result;
		}

		public TElPKCS7AuthenticatedData()
			: base()
		{
			FRecipientList = new ArrayList();
			FAuthenticatedAttributes = new TElPKCS7Attributes();
			FUnauthenticatedAttributes = new TElPKCS7Attributes();
			FOriginatorCertificates = new TElMemoryCertStorage(null);
			FOriginatorCRLs = new TElMemoryCRLStorage();
			FContentParts = new ArrayList();
			// The byte-array fields are left null here, not set to empty arrays, so their getters
			// return null until set.
			FVersion = 0;
		}

		public override void Destroy()
		{
			// Recipients are freed through RemoveRecipient and content parts through
			// ClearContentParts before their lists are freed.
			while (RecipientCount > 0)
			{
				RemoveRecipient(0);
			}
			ClearContentParts();
			object temp_1 = FContentParts;
			SBUtils.__Global.FreeAndNil(ref temp_1);
			FContentParts = (ArrayList)temp_1;
			object temp_2 = FRecipientList;
			SBUtils.__Global.FreeAndNil(ref temp_2);
			FRecipientList = (ArrayList)temp_2;
			object temp_3 = FAuthenticatedAttributes;
			SBUtils.__Global.FreeAndNil(ref temp_3);
			FAuthenticatedAttributes = (TElPKCS7Attributes)temp_3;
			object temp_4 = FUnauthenticatedAttributes;
			SBUtils.__Global.FreeAndNil(ref temp_4);
			FUnauthenticatedAttributes = (TElPKCS7Attributes)temp_4;
			object temp_5 = FOriginatorCertificates;
			SBUtils.__Global.FreeAndNil(ref temp_5);
			FOriginatorCertificates = (TElMemoryCertStorage)temp_5;
			object temp_6 = FOriginatorCRLs;
			SBUtils.__Global.FreeAndNil(ref temp_6);
			FOriginatorCRLs = (TElMemoryCRLStorage)temp_6;
			SBUtils.__Global.ReleaseArrays(ref FMacAlgorithm, ref FMacAlgorithmParams, ref FDigestAlgorithm, ref FDigestAlgorithmParams, ref FContentType, ref FMac, ref FAuthenticatedAttributesPlain);
			base.Destroy();
		}

		public int AddRecipient()
		{
			int result;
			result = FRecipientList.Add(new TElPKCS7Recipient());
			return result;
		}

		public bool RemoveRecipient(int Index)
		{
			bool result;
			// The recipient is freed before its slot is removed. An out-of-range index changes
			// nothing and returns false.
			if (Index >= 0 && Index < FRecipientList.Count)
			{
				(FRecipientList[Index] as TElPKCS7Recipient).Free();
				FRecipientList.RemoveAt(Index);
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public void RecalculateAuthenticatedAttributes()
		{
			// Emptying the cache forces re-encoding of the current attributes; the returned copy
			// is discarded.
			SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, 0);
			GetAuthenticatedAttributesPlain();
		}

		public int Version
		{
			get
			{
				return FVersion;
			}
			set
			{
				FVersion = value;
			}
		}

		public TElMemoryCertStorage OriginatorCertificates
		{
			get
			{
				return FOriginatorCertificates;
			}
		}

		public TElMemoryCRLStorage OriginatorCRLs
		{
			get
			{
				return FOriginatorCRLs;
			}
		}

		[IndexerName("Recipients")]
		public TElPKCS7Recipient this[int Index]
		{
			get
			{
				return GetRecipient(Index);
			}
		}

		public TElASN1DataSource get_ContentParts(int Index)
		{
			return GetContentPart(Index);
		}

		public int RecipientCount
		{
			get
			{
				return GetRecipientCount();
			}
		}

		public byte[] MacAlgorithm
		{
			get
			{
				return FMacAlgorithm;
			}
			set
			{
				SetMacAlgorithm(value);
			}
		}

		public byte[] DigestAlgorithm
		{
			get
			{
				return FDigestAlgorithm;
			}
			set
			{
				SetDigestAlgorithm(value);
			}
		}

		public byte[] ContentType
		{
			get
			{
				return FContentType;
			}
			set
			{
				SetContentType(value);
			}
		}

		/// <summary>
		/// Reading concatenates all content parts; writing replaces them all with one part.
		/// </summary>
		public byte[] Content
		{
			get
			{
				return GetContent();
			}
			set
			{
				SetContent(value);
			}
		}

		public TElPKCS7Attributes AuthenticatedAttributes
		{
			get
			{
				return FAuthenticatedAttributes;
			}
		}

		public TElPKCS7Attributes UnauthenticatedAttributes
		{
			get
			{
				return FUnauthenticatedAttributes;
			}
		}

		public byte[] Mac
		{
			get
			{
				return FMac;
			}
			set
			{
				SetMac(value);
			}
		}

		public byte[] AuthenticatedAttributesPlain
		{
			get
			{
				return GetAuthenticatedAttributesPlain();
			}
		}

		public int ContentPartCount
		{
			get
			{
				return GetContentPartCount();
			}
		}

		/// <summary>
		/// Creates the first content part on access if none exists.
		/// </summary>
		public TElASN1DataSource DataSource
		{
			get
			{
				return GetDataSource();
			}
		}
	}
}
