/*
 * Holds the parts of an authenticated-enveloped PKCS7 structure: recipients, originator
 * certificates and CRLs, the encrypted content, two attribute sets and a MAC. This object creates
 * and owns its recipients, and Destroy frees every owned part before calling the base class. The
 * authenticated attributes are encoded on demand into a cached byte array.
 * RecalculateAuthenticatedAttributes empties and rebuilds that cache after the attributes change.
 * Saving is handed to the owning message, which writes this structure into a temporary tag; the
 * tag's first field is then copied into the caller's buffer.
 */
using SBUtils;
using SBASN1;
using System;
using SBLists;
using System.Runtime.CompilerServices;

namespace SBPKCS7
{

	public class TElPKCS7AuthEnvelopedData : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Owning message. This class never assigns it, yet SaveToBuffer dereferences it, so it
		/// must be set before saving.
		/// </summary>
		internal TElPKCS7Message FOwner;

		internal int FVersion;

		internal SBCustomCertStorage.TElMemoryCertStorage FOriginatorCertificates;

		internal SBCRLStorage.TElMemoryCRLStorage FOriginatorCRLs;

		internal ArrayList FRecipientList;

		internal TElPKCS7EncryptedContent FAuthEncryptedContent;

		internal SBPKCS7Utils.TElPKCS7Attributes FAuthenticatedAttributes;

		internal SBPKCS7Utils.TElPKCS7Attributes FUnauthenticatedAttributes;

		/// <summary>
		/// Starts as EmptyArray in the constructor and is replaced only through SetMac.
		/// </summary>
		internal byte[] FMac;

		/// <summary>
		/// Stays null until the first GetMacDataSource call creates it; Destroy frees it.
		/// </summary>
		internal SBASN1Tree.TElASN1DataSource FMacDataSource;

		/// <summary>
		/// Cache of the encoded authenticated attributes. GetAuthenticatedAttributesPlain treats an
		/// empty array as "not yet encoded" and any non-empty array as current.
		/// </summary>
		internal byte[] FAuthenticatedAttributesPlain;

		internal void SetMac(byte[] V)
		{
			FMac = SBUtils.__Global.CloneArray(V);
		}

		internal SBASN1Tree.TElASN1DataSource GetMacDataSource()
		{
			SBASN1Tree.TElASN1DataSource result;
			// Created on first access; later calls return the same instance.
			if (FMacDataSource == null)
			{
				FMacDataSource = new SBASN1Tree.TElASN1DataSource();
			}
			result = FMacDataSource;
			return result;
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
			SBASN1Tree.TElASN1ConstrainedTag A = null;
			int I = 0;
			// A non-empty cache is returned as it is, without re-encoding. Changes made to
			// AuthenticatedAttributes after the first read are therefore not seen until
			// RecalculateAuthenticatedAttributes empties the cache. A null or empty cache falls
			// through to encoding.
			if (((int)((FAuthenticatedAttributesPlain != null) ? ((System.Array)FAuthenticatedAttributesPlain).LongLength : (uint)0)) > 0)
			{
				result = SBUtils.__Global.CloneArray(FAuthenticatedAttributesPlain);
			}
			else
			{
				A = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				try
				{
					// Encodes the attribute set into A under the tag value 49.
					SBPKCS7Utils.__Global.SaveAttributes(A, FAuthenticatedAttributes, 49);
					I = 0;
					SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, I);
					A.SaveToBuffer(ref FAuthenticatedAttributesPlain, ref I);
					SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, I);
					A.SaveToBuffer(ref FAuthenticatedAttributesPlain, ref I);
				}
				finally
				{
					object temp_1 = A;
					SBUtils.__Global.FreeAndNil(ref temp_1);
					A = (SBASN1Tree.TElASN1ConstrainedTag)temp_1;
				}
				// Callers get the result of CloneArray rather than the cache field itself.
				result = SBUtils.__Global.CloneArray(FAuthenticatedAttributesPlain);
			}
			return result;
		}

		public TElPKCS7Recipient GetRecipient(int Index)
		{
			TElPKCS7Recipient result;
			// A negative or too-large index gives null instead of an error.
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

		public TElPKCS7AuthEnvelopedData()
			: base()
		{
			FRecipientList = new ArrayList();
			FAuthEncryptedContent = new TElPKCS7EncryptedContent();
			FAuthenticatedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
			FUnauthenticatedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
			FOriginatorCertificates = new SBCustomCertStorage.TElMemoryCertStorage(null);
			FOriginatorCRLs = new SBCRLStorage.TElMemoryCRLStorage();
			FVersion = 0;
			FMac = SBUtils.__Global.EmptyArray();
			FMacDataSource = null;
			FAuthenticatedAttributesPlain = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
			// Each recipient is freed through RemoveRecipient before the list is freed. Index 0 is
			// used every pass because each removal shifts the remaining entries down.
			while (RecipientCount > 0)
			{
				RemoveRecipient(0);
			}
			object temp_1 = FRecipientList;
			SBUtils.__Global.FreeAndNil(ref temp_1);
			FRecipientList = (ArrayList)temp_1;
			object temp_2 = FAuthEncryptedContent;
			SBUtils.__Global.FreeAndNil(ref temp_2);
			FAuthEncryptedContent = (TElPKCS7EncryptedContent)temp_2;
			object temp_3 = FAuthenticatedAttributes;
			SBUtils.__Global.FreeAndNil(ref temp_3);
			FAuthenticatedAttributes = (SBPKCS7Utils.TElPKCS7Attributes)temp_3;
			object temp_4 = FUnauthenticatedAttributes;
			SBUtils.__Global.FreeAndNil(ref temp_4);
			FUnauthenticatedAttributes = (SBPKCS7Utils.TElPKCS7Attributes)temp_4;
			object temp_5 = FOriginatorCertificates;
			SBUtils.__Global.FreeAndNil(ref temp_5);
			FOriginatorCertificates = (SBCustomCertStorage.TElMemoryCertStorage)temp_5;
			object temp_6 = FOriginatorCRLs;
			SBUtils.__Global.FreeAndNil(ref temp_6);
			FOriginatorCRLs = (SBCRLStorage.TElMemoryCRLStorage)temp_6;
			object temp_7 = FMacDataSource;
			SBUtils.__Global.FreeAndNil(ref temp_7);
			FMacDataSource = (SBASN1Tree.TElASN1DataSource)temp_7;
			SBUtils.__Global.ReleaseArrays(ref FMac, ref FAuthenticatedAttributesPlain);
			base.Destroy();
		}

		public int AddRecipient()
		{
			int result;
			// Returns the index of the new recipient. This object owns that recipient and frees it
			// in RemoveRecipient or Destroy.
			result = FRecipientList.Add(new TElPKCS7Recipient());
			return result;
		}

		public bool RemoveRecipient(int Index)
		{
			bool result;
			// The recipient is freed and then its slot is removed. An index outside 0..Count-1
			// changes nothing and returns false.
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
			// Emptying the cache makes the next call re-encode the current attributes. The
			// returned copy is discarded because the only purpose is to refill
			// FAuthenticatedAttributesPlain.
			SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, 0);
			GetAuthenticatedAttributesPlain();
		}

		public bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			SBASN1Tree.TElASN1ConstrainedTag A = null;
			byte[] Sequence = null;
			bool result = false;
			A = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				FOwner.SaveAuthEnvelopedData(A);
				// If the owner wrote nothing, the method returns false and leaves Buffer and Size
				// untouched.
				if (A.Count > 0)
				{
					// Size is in/out. On entry it sizes the scratch array; after the field's save
					// it holds the count that is copied into Buffer at StartIndex. Buffer is
					// written only on success, so it must already have room for StartIndex+Size
					// bytes.
					SBUtils.__Global.SetLength(ref Sequence, Size);
					result = A.GetField(0).SaveToBuffer(ref Sequence, ref Size);
					if (result)
					{
						SBUtils.__Global.SBMove(Sequence, 0, Buffer, StartIndex, Size);
					}
					SBUtils.__Global.ReleaseArray(ref Sequence);
				}
			}
			finally
			{
				object temp_1 = A;
				SBUtils.__Global.FreeAndNil(ref temp_1);
				A = (SBASN1Tree.TElASN1ConstrainedTag)temp_1;
			}
			return result;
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

		public SBCustomCertStorage.TElMemoryCertStorage OriginatorCertificates
		{
			get
			{
				return FOriginatorCertificates;
			}
		}

		public SBCRLStorage.TElMemoryCRLStorage OriginatorCRLs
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

		public int RecipientCount
		{
			get
			{
				return GetRecipientCount();
			}
		}

		public TElPKCS7EncryptedContent AuthEncryptedContent
		{
			get
			{
				return FAuthEncryptedContent;
			}
		}

		public SBPKCS7Utils.TElPKCS7Attributes AuthenticatedAttributes
		{
			get
			{
				return FAuthenticatedAttributes;
			}
		}

		public SBPKCS7Utils.TElPKCS7Attributes UnauthenticatedAttributes
		{
			get
			{
				return FUnauthenticatedAttributes;
			}
		}

		/// <summary>
		/// The setter passes the value through SetMac, while the getter returns the stored field
		/// directly.
		/// </summary>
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

		public SBASN1Tree.TElASN1DataSource MacDataSource
		{
			get
			{
				return GetMacDataSource();
			}
		}

		/// <summary>
		/// Each read encodes first if the cache is empty, then returns a CloneArray of it.
		/// </summary>
		public byte[] AuthenticatedAttributesPlain
		{
			get
			{
				return GetAuthenticatedAttributesPlain();
			}
		}
	}
}
