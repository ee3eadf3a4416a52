/*
 * Holds the parts of a PKCS#7 signed-and-enveloped message: an encrypted-content object, lists of
 * recipients and signers, and in-memory stores of certificates, CRLs and OCSP responses.
 * Recipients and signers are created by AddRecipient/AddSigner, read back by index, and freed by
 * RemoveRecipient/RemoveSigner or Destroy, so this object owns them. Before saving, PreSerialize
 * can turn the certificate and revocation stores into cached DER blocks through the owning
 * message's save routines, which needs FOwner assigned first. The content type is kept on the
 * encrypted-content object rather than in a field of its own.
 */
using System;
using SBASN1Tree;
using SBCRLStorage;
using SBCustomCertStorage;
using SBUtils;
using SBLists;
using SBOCSPStorage;
using static SBUtils.__Global;

namespace SBPKCS7
{
	public class TElPKCS7SignedAndEnvelopedData : SBBaseClasses.TSBDisposableBase, IElPKCS7SignedDataCommon
	{
		internal int FVersion;

		/// <summary>
		/// Holds TElPKCS7Recipient objects owned by this instance; each is freed when removed or in
		/// Destroy.
		/// </summary>
		internal ArrayList FRecipientList;

		internal ArrayList FSignerList;

		internal TElPKCS7EncryptedContent FEncryptedContent;

		internal TElPKCS7Message FOwner;

		internal TElMemoryCertStorage FCertStorage;

		internal TElMemoryCRLStorage FCRLStorage;

		internal TElOCSPResponseStorage FOCSPStorage;

		/// <summary>
		/// Cached encoding of the certificate store as a context-specific [0] (0xA0) block, filled
		/// by SerializeCertsAndCRLs; empty when the store had no certificates.
		/// </summary>
		internal byte[] FEncodedCertificates;

		/// <summary>
		/// Cached [1] (0xA1) encoding of the CRL and OCSP stores, built the same way as the
		/// certificate block.
		/// </summary>
		internal byte[] FEncodedCRLs;

		internal byte[] FEnvelopedContentPrefix;

		internal byte[] FEnvelopedContentPostfix;

		/// <summary>
		/// When true and either cached encoding is non-empty, SerializeCertsAndCRLs keeps the
		/// cached bytes instead of rebuilding them from the stores.
		/// </summary>
		internal bool FPreserveCachedElements;


		public TElPKCS7SignedAndEnvelopedData()
		{
			FEncryptedContent = new TElPKCS7EncryptedContent();
			FCertStorage = new TElMemoryCertStorage(null);
			FCRLStorage = new TElMemoryCRLStorage();
			FOCSPStorage = new TElOCSPResponseStorage();
			FPreserveCachedElements = false;
			FRecipientList = new ArrayList();
			FSignerList = new ArrayList();
			FEnvelopedContentPrefix = EmptyArray();
			FEnvelopedContentPostfix = EmptyArray();
		}

		/// <summary>
		/// Passes a typed reference through the object-typed global FreeAndNil and writes the
		/// outcome back, so typed fields can be released in place.
		/// </summary>
		private static void FreeAndNil<T>(ref T Obj) where T : class
		{
			object Temp = Obj;
			SBUtils.__Global.FreeAndNil(ref Temp);
			Obj = (T)Temp;
		}

		internal void SerializeCertsAndCRLs()
		{
			TElASN1ConstrainedTag Tmp;
			int Size;
			byte[] Buf;
			Buf = null;
			// The rebuild is skipped only if caching is requested and at least one encoding
			// already exists; with both encodings empty the stores are always serialized.
			if ((FEncodedCertificates != null ? FEncodedCertificates.Length : 0) > 0 || (FEncodedCRLs != null ? FEncodedCRLs.Length : 0) > 0)
			{
				if (FPreserveCachedElements)
					return;
			}

			Tmp = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (FCertStorage.Count > 0)
				{
					// FOwner must already be set; its SaveCertificates writes the store's
					// certificates into Tmp, whose tag is then changed to context-specific [0].
					FOwner.SaveCertificates(FCertStorage, Tmp);
					Tmp.TagId = 0xA0;
					// Two-pass write: with Size 0 the first SaveToBuffer call yields the needed
					// length, the buffer is sized to it, and the second call fills it.
					Size = 0;
					Tmp.SaveToBuffer(ref Buf, 0, ref Size);
					SetLength(ref Buf, Size);
					Tmp.SaveToBuffer(ref Buf, 0, ref Size);
					SetLength(ref Buf, Size);
					FEncodedCertificates = CloneArray(Buf);
				}
				else
					FEncodedCertificates = EmptyArray();
				// Tmp is reused for the CRL block, so its certificate children are cleared first.
				Tmp.Clear();
				// OCSP responses alone are enough to produce the [1] block, which carries both
				// revocation stores.
				if (FCRLStorage.Count > 0 || FOCSPStorage.Count > 0)
				{
					FOwner.SaveCRLs(FCRLStorage, FOCSPStorage, Tmp);
					Tmp.TagId = 0xA1;
					Size = 0;
					Tmp.SaveToBuffer(ref Buf, 0, ref Size);
					SetLength(ref Buf, Size);
					Tmp.SaveToBuffer(ref Buf, 0, ref Size);
					SetLength(ref Buf, Size);
					FEncodedCRLs = CloneArray(Buf);
				}
				else
					FEncodedCRLs = EmptyArray();
			}
			finally
			{
				FreeAndNil(ref Tmp);
			}
		}

		internal byte[] GetContentType()
		{
			// The returned array is the encrypted-content object's own field, not a copy.
			byte[] result = FEncryptedContent.FContentType;
			return result;
		}

		byte[] IElPKCS7SignedDataCommon.GetContentType() => GetContentType();
		internal void SetContentType(byte[] V)
		{
			// Stores a copy so later changes to the caller's array do not alter the content type.
			FEncryptedContent.FContentType = CloneArray(V);
		}

		void IElPKCS7SignedDataCommon.SetContentType(byte[] V)
		{
			SetContentType(V);
		}

		internal TElMemoryCertStorage GetCertificates()
		{
			TElMemoryCertStorage result = FCertStorage;
			return result;
		}

		TElMemoryCertStorage IElPKCS7SignedDataCommon.GetCertificates() => GetCertificates();
		internal TElMemoryCRLStorage GetCRLs()
		{
			TElMemoryCRLStorage result = FCRLStorage;
			return result;
		}

		TElMemoryCRLStorage IElPKCS7SignedDataCommon.GetCRLs() => GetCRLs();
		internal TElOCSPResponseStorage GetOCSPs()
		{
			TElOCSPResponseStorage result = FOCSPStorage;
			return result;
		}

		TElOCSPResponseStorage IElPKCS7SignedDataCommon.GetOCSPs() => GetOCSPs();
		internal byte[] GetEncodedCertificates()
		{
			byte[] result = FEncodedCertificates;
			return result;
		}

		byte[] IElPKCS7SignedDataCommon.GetEncodedCertificates() => GetEncodedCertificates();
		internal byte[] GetEncodedCRLs()
		{
			byte[] result = FEncodedCRLs;
			return result;
		}

		byte[] IElPKCS7SignedDataCommon.GetEncodedCRLs() => GetEncodedCRLs();
		internal byte[] GetEnvelopedContentPrefix()
		{
			byte[] result = FEnvelopedContentPrefix;
			return result;
		}

		byte[] IElPKCS7SignedDataCommon.GetEnvelopedContentPrefix() => GetEnvelopedContentPrefix();
		internal byte[] GetEnvelopedContentPostfix()
		{
			byte[] result = FEnvelopedContentPostfix;
			return result;
		}

		byte[] IElPKCS7SignedDataCommon.GetEnvelopedContentPostfix() => GetEnvelopedContentPostfix();
		internal byte[] GetEnvelopedContentPrefixDER()
		{
			// Always a new empty array; this type keeps no DER form of the content prefix.
			byte[] result = EmptyArray();
			return result;
		}

		byte[] IElPKCS7SignedDataCommon.GetEnvelopedContentPrefixDER() => GetEnvelopedContentPrefixDER();
		internal int GetSignerCount()
		{
			int result = FSignerList.Count;
			return result;
		}

		int IElPKCS7SignedDataCommon.GetSignerCount() => GetSignerCount();

		internal int GetRecipientCount()
		{
			int result = FRecipientList.Count;
			return result;
		}

		/// <summary>
		/// Frees the encrypted content, then every recipient and signer by repeatedly taking index
		/// 0 until each list is empty, then the stores and lists, and releases the cached arrays
		/// before the base teardown.
		/// </summary>
		public override void Destroy()
		{
			FreeAndNil(ref FEncryptedContent);
			while (FRecipientList.Count > 0)
			{
				((TElPKCS7Recipient)FRecipientList[0]).Free();
				FRecipientList.RemoveAt(0);
			}

			while (FSignerList.Count > 0)
			{
				((TElPKCS7Signer)FSignerList[0]).Free();
				FSignerList.RemoveAt(0);
			}

			FreeAndNil(ref FCertStorage);
			FreeAndNil(ref FCRLStorage);
			FreeAndNil(ref FOCSPStorage);
			FreeAndNil(ref FRecipientList);
			FreeAndNil(ref FSignerList);
			ReleaseArrays(ref FEncodedCertificates, ref FEncodedCRLs, ref FEnvelopedContentPrefix, ref FEnvelopedContentPostfix);

			base.Destroy();
		}

		public TElPKCS7Recipient GetRecipient(int Index)
		{
			TElPKCS7Recipient result;
			// An index equal to or above the count yields null instead of an exception.
			if (Index < FRecipientList.Count)
				result = FRecipientList[Index] as TElPKCS7Recipient;
			else
				result = null;

			return result;
		}

		[System.Runtime.CompilerServices.IndexerName("Recipients")]
		public TElPKCS7Recipient this[int Index]
		{
			get
			{
				return GetRecipient(Index);
			}
		}

		public TElPKCS7Signer GetSigner(int Index)
		{
			TElPKCS7Signer result;
			if (Index < FSignerList.Count)
				result = FSignerList[Index] as TElPKCS7Signer;
			else
				result = null;

			return result;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public TElPKCS7Signer get_Signers(int Index) => GetSigner(Index);

		public int AddRecipient()
		{
			// Appends a new empty recipient and returns Add's result, which the caller can pass to
			// GetRecipient to configure it.
			int result = FRecipientList.Add(new TElPKCS7Recipient());
			return result;
		}

		public int AddSigner()
		{
			int result = FSignerList.Add(new TElPKCS7Signer());
			return result;
		}

		public bool RemoveRecipient(int Index)
		{
			bool result;
			// Frees the recipient before removing it and returns true; an index at or above the
			// count leaves the list untouched and returns false.
			if (Index < FRecipientList.Count)
			{
				((TElPKCS7Recipient)FRecipientList[Index]).Free();
				FRecipientList.RemoveAt(Index);
				result = true;
			}
			else
				result = false;

			return result;
		}

		public bool RemoveSigner(int Index)
		{
			bool result;
			if (Index < FSignerList.Count)
			{
				((TElPKCS7Signer)FSignerList[Index]).Free();
				FSignerList.RemoveAt(Index);
				result = true;
			}
			else
				result = false;

			return result;
		}

		/// <summary>
		/// When SerializeCertsAndCrls is true, refreshes the cached certificate and CRL encodings,
		/// subject to PreserveCachedElements.
		/// </summary>
		public void PreSerialize(bool SerializeContent, bool SerializeCertsAndCrls)
		{
			if (SerializeCertsAndCrls)
				SerializeCertsAndCRLs();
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


		public byte[] ContentType
		{
			get => GetContentType();
			set => SetContentType(value);
		}

		public int RecipientCount => GetRecipientCount();

		public TElPKCS7EncryptedContent EncryptedContent => FEncryptedContent;

		public TElMemoryCertStorage Certificates => GetCertificates();

		public TElMemoryCRLStorage CRLs => GetCRLs();

		public TElOCSPResponseStorage OCSPs => GetOCSPs();

		public byte[] EncodedCertificates => GetEncodedCertificates();

		public byte[] EncodedCRLs => GetEncodedCRLs();

		public byte[] EnvelopedContentPrefix => GetEnvelopedContentPrefix();

		public byte[] EnvelopedContentPostfix => GetEnvelopedContentPostfix();

		public byte[] EnvelopedContentPrefixDER => GetEnvelopedContentPrefixDER();

		public int SignerCount => GetSignerCount();

		public bool PreserveCachedElements
		{
			get
			{
				return FPreserveCachedElements;
			}

			set
			{
				FPreserveCachedElements = value;
			}
		}
	}
}
