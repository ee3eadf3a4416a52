/*
 * Holds the parts of a PKCS7 enveloped-data structure: a recipient list owned by this object,
 * originator certificates and CRLs, unprotected attributes, and the encrypted content. Clear frees
 * the recipients and empties the certificate, CRL and attribute collections, but leaves the
 * encrypted content and the version alone. Destroy calls Clear before freeing the containers
 * themselves. Saving goes through the owning message, which writes into a temporary tag; that
 * tag's first field is copied into the caller's buffer.
 */
using System.Runtime.CompilerServices;
using SBASN1Tree;
using SBCustomCertStorage;
using SBCRLStorage;
using SBPKCS7Utils;
using SBLists;

namespace SBPKCS7
{

	public class TElPKCS7EnvelopedData : SBBaseClasses.TSBDisposableBase
	{
		internal int FVersion;

		internal ArrayList FRecipientList;

		internal TElPKCS7EncryptedContent FEncryptedContent;

		internal TElMemoryCertStorage FOriginatorCertificates;

		internal TElMemoryCRLStorage FOriginatorCRLs;

		internal TElPKCS7Attributes FUnprotectedAttributes;

		/// <summary>
		/// Never assigned in this class, yet SaveToBuffer dereferences it, so it must be set before
		/// saving.
		/// </summary>
		internal TElPKCS7Message FOwner;

		internal int GetRecipientCount()
		{
			int result;
			result = FRecipientList.Count;
			return result;
		}

		internal void Clear()
		{
			// Each recipient is unlinked from the list before it is freed, so the list never holds
			// a freed object. Index 0 is taken each pass because removal shifts the remaining
			// entries down.
			while (FRecipientList.Count > 0)
			{
				TElPKCS7Recipient o = FRecipientList[0] as TElPKCS7Recipient;
				FRecipientList.RemoveAt(0);
				object temp = o;
				SBUtils.__Global.FreeAndNil(ref temp);
				o = (TElPKCS7Recipient)temp;
			}
			FOriginatorCertificates.Clear();
			FOriginatorCRLs.Clear();
			// Setting Count to 0 drops every attribute but keeps the collection object, which
			// Destroy frees later.
			FUnprotectedAttributes.Count = 0;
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

		/// <summary>
		/// FVersion is not assigned here, so it starts at the C# default of 0.
		/// </summary>
		public TElPKCS7EnvelopedData()
			: base()
		{
			FEncryptedContent = new TElPKCS7EncryptedContent();
			FRecipientList = new ArrayList();
			FOriginatorCertificates = new TElMemoryCertStorage(null);
			FOriginatorCRLs = new TElMemoryCRLStorage();
			FUnprotectedAttributes = new TElPKCS7Attributes();
		}

		public override void Destroy()
		{
			// Clear must run before FRecipientList is freed, because it walks that list.
			Clear();
			object temp_1 = FRecipientList;
			SBUtils.__Global.FreeAndNil(ref temp_1);
			FRecipientList = (ArrayList)temp_1;
			object temp_2 = FEncryptedContent;
			SBUtils.__Global.FreeAndNil(ref temp_2);
			FEncryptedContent = (TElPKCS7EncryptedContent)temp_2;
			object temp_3 = FOriginatorCertificates;
			SBUtils.__Global.FreeAndNil(ref temp_3);
			FOriginatorCertificates = (TElMemoryCertStorage)temp_3;
			object temp_4 = FOriginatorCRLs;
			SBUtils.__Global.FreeAndNil(ref temp_4);
			FOriginatorCRLs = (TElMemoryCRLStorage)temp_4;
			object temp_5 = FUnprotectedAttributes;
			SBUtils.__Global.FreeAndNil(ref temp_5);
			FUnprotectedAttributes = (TElPKCS7Attributes)temp_5;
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
			TElPKCS7Recipient o;
			object temp;
			bool result;
			// An index outside 0..Count-1 returns false and leaves the list unchanged.
			if (Index >= 0 && Index < FRecipientList.Count)
			{
				o = FRecipientList[Index] as TElPKCS7Recipient;
				FRecipientList.RemoveAt(Index);
				temp = o;
				SBUtils.__Global.FreeAndNil(ref temp);
				o = (TElPKCS7Recipient)temp;
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			TElASN1ConstrainedTag temp = null;
			byte[] Sequence = null;
			bool result = false;
			temp = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				FOwner.SaveEnvelopedData(temp);
				// If the owner wrote nothing, the method returns false and Buffer and Size stay
				// untouched. Otherwise Size is in/out: it sizes the scratch array, comes back from
				// the field's save, and on success that many bytes go into Buffer at StartIndex.
				if (temp.Count > 0)
				{
					SBUtils.__Global.SetLength(ref Sequence, Size);
					result = temp.GetField(0).SaveToBuffer(ref Sequence, ref Size);
					if (result)
					{
						SBUtils.__Global.SBMove(Sequence, 0, Buffer, StartIndex, Size);
					}
					SBUtils.__Global.ReleaseArray(ref Sequence);
				}
			}
			finally
			{
				object temp_1 = temp;
				SBUtils.__Global.FreeAndNil(ref temp_1);
				temp = (TElASN1ConstrainedTag)temp_1;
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

		public TElPKCS7EncryptedContent EncryptedContent
		{
			get
			{
				return FEncryptedContent;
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

		public TElPKCS7Attributes UnprotectedAttributes
		{
			get
			{
				return FUnprotectedAttributes;
			}
		}
	}
}
