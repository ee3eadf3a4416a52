/*
 * Builds, loads and saves CMS signed-data messages on top of a PKCS#7 message object, and finds a
 * signer's certificate in a certificate store. TElCMSMessage owns the underlying PKCS#7 message,
 * the content source and the source stream, and it drives the life cycle. Open loads the message
 * and then calls the virtual AfterLoad, Save calls BeforeSave before writing, and Reset rebuilds
 * the state. TElSignedCMSMessage keeps one TElCMSSignature wrapper per signer. These wrappers are
 * rebuilt from the message on load and copied back into it on save. The same class walks
 * signatures, countersignatures and timestamps to collect certificates, CRLs and OCSP responses.
 * TElCMSSignaturePolicy encodes and parses a signature policy attribute value and caches the
 * encoding until a change marks it stale.
 */
using System;
using System.IO;
using SBASN1Tree;
using SBBaseClasses;
using SBPKCS7;
using static SBASN1Tree.__Global;
using static SBRandom.__Global;
using static SBUtils.__Global;

namespace SBCMS
{
	public partial class TElCMSSignature : TSBDisposableBase
	{
		/// <summary>
		/// Looks up the signer's certificate in St using the identifier stored in the signer info.
		/// It returns the first match, or null when St is null or nothing matches. The lookup
		/// object is freed in the finally block even if the search throws.
		/// </summary>
		public SBX509.TElX509Certificate FindSignerCertificate(SBCustomCertStorage.TElCustomCertStorage St)
		{
			SBX509.TElX509Certificate Result = null;
			SBCustomCertStorage.TElCertificateLookup Lookup = default(SBCustomCertStorage.TElCertificateLookup);
			int Idx = 0;
			if (St == null)
				return Result;
			Lookup = new SBCustomCertStorage.TElCertificateLookup(null);
			try
			{
				// Lookup options start at 2, and signing option bit 1024 adds flag 4. For example,
				// FSigningOptions of 1030 has that bit set and gives options 6.
				Lookup.Options = 2;
				if ((FSigningOptions & 1024) == 1024)
				{
					Lookup.Options = (short)(Lookup.Options | 4);
				}
				// A signer identified by issuer name and serial number is searched by both, with
				// criteria 1025. Any other issuer type is searched by the subject key identifier,
				// with criteria 128.
				if (FPKCS7Signer.Issuer.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerialNumber)
				{
					Lookup.IssuerRDN.Assign(FPKCS7Signer.Issuer.Issuer);
					Lookup.SerialNumber = FPKCS7Signer.Issuer.SerialNumber;
					Lookup.Criteria = 1025;
				}
				else
				{
					Lookup.Criteria = 128;
					Lookup.SubjectKeyIdentifier = FPKCS7Signer.Issuer.SubjectKeyIdentifier;
				}
				// A negative index means no match, which leaves Result null.
				Idx = St.FindFirst(Lookup);
				if (Idx >= 0)
				{
					Result = St[Idx];
				}
			}
			finally
			{
				object Temp = Lookup;
				FreeAndNil(ref Temp);
				Lookup = (SBCustomCertStorage.TElCertificateLookup)Temp;
			}
			return Result;
		}


		private struct SignatureVerificationContext
		{
			public TElCMSSignature Owner;

			public int Alg;

			public SBPublicKeyCrypto.TElPublicKeyCrypto Crypto;

			public bool ForcePSS;

			public SBX509.TElX509Certificate Cert;

			public byte[] EncDigest;
		}


		private struct CounterContext
		{
			public int OldCount;

			public TElCMSSignature Owner;
		}


		private struct CertificateValidationContext
		{
			public TSBCMSItemValidatedEvent ItemValidatedHandler;

			public TElCMSSignature Owner;

			public TSBCMSCRLNeededEvent CRLNeededHandler;

			public TSBCMSOCSPResponseNeededEvent OCSPResponseNeededHandler;

			public SBCertValidator.TElX509CertificateValidator Validator;

			public short Options;

			public SBX509.TElX509Certificate Cert;

			public TSBCMSCertificateTrustedEvent CertTrustHandler;

			public SBCMSUtils.TSBCMSCertificateNeededEvent CertNeededHandler;
		}


		private struct DigestContext
		{
			public SBHashFunction.TElHashFunction Func;

			public bool CalcBuggyValue;

			public SBHashFunction.TElHashFunction BuggyFunc;

			public int HashAlgorithm;

			public SBPKCS7Utils.TElPKCS7Attributes TmpAttrs;

			public TElCMSSignature Owner;
		}
	}


	[SBTypes.PopulateAsyncMethods(true)]
	public class TElSignedCMSMessage : TElCMSMessage
	{
		/// <summary>
		/// Encapsulated content type OID. It defaults to the data OID and is replaced from the
		/// message on load.
		/// </summary>
		protected internal byte[] FContentType;

		/// <summary>
		/// Holds one TElCMSSignature per signer, in the same order as the signers of the underlying
		/// signed data. BeforeSave and SwitchBaseMessage rely on this order to match signatures to
		/// signers by index.
		/// </summary>
		protected internal SBLists.ArrayList FSignatures;

		protected internal SBCustomCertStorage.TElCustomCertStorage FCertStorage;

		protected internal TElCMSContentHash FContentHash;

		/// <summary>
		/// Signed-data version to write. Zero lets BeforeSave choose 1 or 3.
		/// </summary>
		protected internal int FContentVersion;

		/// <summary>
		/// When true, an opened multipart message has its content parts rewritten on save instead
		/// of reusing the cached content.
		/// </summary>
		protected internal bool FSerializeContentOnUpdate;

		/// <summary>
		/// Scratch stream owned by this message, handed out by GetTempMemoryStream and replaced on
		/// each call.
		/// </summary>
		protected internal MemoryStream FTempMemoryStream;

		/// <summary>
		/// Called from Open after the PKCS#7 message is loaded. Anything other than signed data is
		/// rejected with error 9254. Otherwise each signer is wrapped, and when no external data
		/// stream was given the content embedded in the signed data is used. A content size of zero
		/// marks the message as detached.
		/// </summary>
		protected internal override void AfterLoad()
		{
			if (FMessage.ContentType != TSBPKCS7ContentType.ctSignedData)
			{
				throw new EElCMSError(9254, "No signed data found");
			}
			SetupSignatureRefs();
			if (FContent == null)
			{
				FContent = new TElCMSContent(FMessage.SignedData);
			}
			FDetached = FContent.Size == 0;
			FContentType = CloneArray(FMessage.SignedData.ContentType);
			FContentVersion = FMessage.SignedData.Version;
		}

		/// <summary>
		/// Rebuilds the signer list of the underlying message from the signature wrappers. Every
		/// existing signer is removed first. Then each wrapper prepares itself and is copied into a
		/// new signer slot, so the saved order follows FSignatures.
		/// </summary>
		protected internal override void BeforeSave()
		{
			TElSignedCMSMessage Self = this;
			FMessage.ContentType = SBPKCS7.TSBPKCS7ContentType.ctSignedData;
			while (FMessage.SignedData.SignerCount > 0)
			{
				FMessage.SignedData.RemoveSigner(0);
			}
			int I = 0;
			int Idx = 0;
			bool HasRef = false;
			int stop = Self.SignatureCount - 1;
			I = 0;
			if (I <= stop)
				do
				{
					Self[I].BeforeSave();
					Idx = FMessage.SignedData.AddSigner();
					FMessage.SignedData[Idx].Assign(Self[I].FPKCS7Signer);
					// Any signer not identified by issuer and serial number sets HasRef, which
					// forces version 3 below.
					if (FMessage.SignedData[Idx].Issuer.IssuerType != SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerialNumber)
					{
						HasRef = true;
					}
				}
				while (++I != stop + 1);
			// An explicit FContentVersion is written as is. Otherwise version 1 is chosen only
			// when every signer uses issuer and serial number and the content type is the data
			// OID; any other case gives 3. For example, two issuer-and-serial signers over data
			// content with FContentVersion 0 give version 1, and adding a signer identified by key
			// identifier gives 3.
			if (FContentVersion != 0)
			{
				FMessage.SignedData.Version = FContentVersion;
			}
			else
				if (!HasRef && CompareContent(FContentType, SBPKCS7.__Global.SB_OID_PKCS7_DATA))
			{
				FMessage.SignedData.Version = 1;
			}
			else
			{
				FMessage.SignedData.Version = 3;
			}
			FMessage.SignedData.ContentType = FContentType;
			// Content parts are rewritten for new messages, for loaded single-part messages, and
			// when SerializeContentOnUpdate is set. Otherwise an opened multipart message keeps
			// its cached encoded content. A detached message gets no content parts.
			if (FNew || !FMessage.SignedData.IsMultipart || FSerializeContentOnUpdate)
			{
				FMessage.SignedData.PreserveCachedContent = false;
				FMessage.SignedData.ClearContentParts();
				if (!Self.Detached)
				{
					stop = Self.Content.GetSourceCount() - 1;
					I = 0;
					if (I <= stop)
						do
						{
							Idx = FMessage.SignedData.AddContentPart();
							Self.Content.GetSource(I).Clone(FMessage.SignedData.get_ContentParts(Idx));
						}
						while (++I != stop + 1);
				}
			}
			else
			{
				FMessage.SignedData.PreserveCachedContent = true;
			}
		}

		/// <summary>
		/// The base constructor calls this override before this class's constructor body has
		/// created FSignatures, so the null check skips clearing a list that does not exist yet.
		/// After base.Reset has replaced the PKCS#7 message, the new message is set up as signed
		/// data with version 0 and the data content type.
		/// </summary>
		protected internal override void Reset()
		{
			TElSignedCMSMessage Self = this;
			if (FSignatures != null)
			{
				Self.ClearSignatures();
			}
			base.Reset();
			FMessage.ContentType = SBPKCS7.TSBPKCS7ContentType.ctSignedData;
			FMessage.SignedData.Version = 0;
			FMessage.SignedData.ContentType = SBPKCS7.__Global.SB_OID_PKCS7_DATA;
		}

		/// <summary>
		/// Appends one wrapper per signer of the loaded message without clearing the list first.
		/// Open calls Reset before loading, which leaves the list empty.
		/// </summary>
		protected internal virtual void SetupSignatureRefs()
		{
			int I = 0;
			TElCMSSignature Signature = null;
			int stop = FMessage.SignedData.SignerCount - 1;
			I = 0;
			if (I <= stop)
				do
				{
					Signature = new TElCMSSignature(this, FMessage.SignedData[I]);
					FSignatures.Add(Signature);
				}
				while (++I != stop + 1);
		}

		/// <summary>
		/// Both accessors tolerate a missing message: the getter reports false and the setter does
		/// nothing.
		/// </summary>
		protected internal bool GetUseImplicitContent()
		{
			bool Result;
			if (FMessage != null)
			{
				Result = FMessage.UseImplicitContent;
			}
			else
			{
				Result = false;
			}
			return Result;
		}

		protected internal void SetUseImplicitContent(bool Value)
		{
			if (FMessage != null)
			{
				FMessage.UseImplicitContent = Value;
			}
		}

		/// <summary>
		/// Returns the certificate store of the underlying signed data, or null when the message,
		/// its signed data or the store is absent. GetCRLs and GetOCSPResponses follow the same
		/// pattern.
		/// </summary>
		protected internal virtual SBCustomCertStorage.TElCustomCertStorage GetCertificates()
		{
			SBCustomCertStorage.TElCustomCertStorage Result = null;
			if (FMessage != null && FMessage.SignedData != null
				&& FMessage.SignedData.Certificates != null)
			{
				Result = FMessage.SignedData.Certificates;
			}
			return Result;
		}

		protected internal virtual SBCRLStorage.TElMemoryCRLStorage GetCRLs()
		{
			SBCRLStorage.TElMemoryCRLStorage Result = null;
			if (FMessage != null && FMessage.SignedData != null
				&& FMessage.SignedData.CRLs != null)
			{
				Result = FMessage.SignedData.CRLs;
			}
			return Result;
		}

		protected internal virtual SBOCSPStorage.TElOCSPResponseStorage GetOCSPResponses()
		{
			SBOCSPStorage.TElOCSPResponseStorage Result = null;
			if (FMessage != null && FMessage.SignedData != null
				&& FMessage.SignedData.OCSPs != null)
			{
				Result = FMessage.SignedData.OCSPs;
			}
			return Result;
		}

		protected internal int GetSignatureCount()
		{
			int Result = FSignatures.Count;
			return Result;
		}

		protected internal void SetCertStorage(SBCustomCertStorage.TElCustomCertStorage Value)
		{
			if (!ReferenceEquals(FCertStorage, Value))
			{
				FCertStorage = Value;
			}
		}

		/// <summary>
		/// Each call frees the stream returned by the previous call and hands out a new empty one.
		/// A caller must therefore stop using an earlier stream once this is called again.
		/// </summary>
		protected internal MemoryStream GetTempMemoryStream()
		{
			MemoryStream Result;
			if (FTempMemoryStream != null)
			{
				{
					object Temp = FTempMemoryStream;
					FreeAndNil(ref Temp);
					FTempMemoryStream = (MemoryStream)Temp;
				}
			}
			FTempMemoryStream = new MemoryStream();
			Result = FTempMemoryStream;
			return Result;
		}

		/// <summary>
		/// Replaces the underlying PKCS#7 message with NewMsg. NewMsg must be signed data (error
		/// 9251) and have the same signer count (error 9289). Each signature wrapper is rebound to
		/// the signer at the same index in NewMsg. The content type and version are read from the
		/// current message before the swap, and the old message is freed last, after the wrappers
		/// have been rebound.
		/// </summary>
		protected internal void SwitchBaseMessage(SBPKCS7.TElPKCS7Message NewMsg)
		{
			TElSignedCMSMessage Self = this;
			if (NewMsg.ContentType != TSBPKCS7ContentType.ctSignedData)
			{
				throw new EElCMSError(9251, "No signed data found");
			}
			if (NewMsg.SignedData.SignerCount != Self.SignatureCount)
			{
				throw new EElCMSError(9289, "Bad template");
			}
			SBPKCS7.TElPKCS7Message OldMsg = FMessage;
			int I = 0;
			int stop = Self.SignatureCount - 1;
			I = 0;
			if (I <= stop)
				do
				{
					Self[I].UpdateOwner(this, NewMsg.SignedData[I]);
				}
				while (++I != stop + 1);
			FContentType = CloneArray(FMessage.SignedData.ContentType);
			FContentVersion = FMessage.SignedData.Version;
			FMessage = NewMsg;
			{
				object Temp = OldMsg;
				FreeAndNil(ref Temp);
				OldMsg = (SBPKCS7.TElPKCS7Message)Temp;
			}
		}

		public TElCMSSignature GetSignature(int Index)
		{
			TElCMSSignature Result = null;
			Result = FSignatures[Index] as TElCMSSignature;
			return Result;
		}

		/// <summary>
		/// By the time these defaults are set, the base constructor has already run Reset,
		/// including this class's override.
		/// </summary>
		public TElSignedCMSMessage()
			: base()
		{
			FSignatures = new SBLists.ArrayList();
			FDetached = false;
			FContentType = SBPKCS7.__Global.SB_OID_PKCS7_DATA;
			FContentVersion = 0;
			FContentHash = new TElCMSContentHash();
			FSerializeContentOnUpdate = false;
			FTempMemoryStream = null;
		}

		/// <summary>
		/// Signature wrappers are freed before the list that holds them. The certificate storage is
		/// only set through CertStorage, and here it is dropped, not freed.
		/// </summary>
		public override void Destroy()
		{
			TElSignedCMSMessage Self = this;
			Self.ClearSignatures();
			{
				object Temp = FSignatures;
				FreeAndNil(ref Temp);
				FSignatures = (SBLists.ArrayList)Temp;
			}
			{
				object Temp = FContentHash;
				FreeAndNil(ref Temp);
				FContentHash = (TElCMSContentHash)Temp;
			}
			ReleaseArray(ref FContentType);
			FCertStorage = null;
			base.Destroy();
		}

		/// <summary>
		/// Adds an empty signature wrapper and returns its index. The new signature reaches the
		/// underlying message only on the next save, through BeforeSave.
		/// </summary>
		public int AddSignature()
		{
			int Result = 0;
			TElCMSSignature Signature = new TElCMSSignature(this);
			Result = FSignatures.Add(Signature);
			return Result;
		}

		/// <summary>
		/// Frees the wrapper before removing it, so any reference to it obtained earlier becomes
		/// invalid.
		/// </summary>
		public void RemoveSignature(int Index)
		{
			(FSignatures[Index] as TElCMSSignature).Free();
			FSignatures.RemoveAt(Index);
		}

		public void ClearSignatures()
		{
			int I = 0;
			int stop = FSignatures.Count - 1;
			I = 0;
			if (I <= stop)
				do
				{
					(FSignatures[I] as TElCMSSignature).Free();
				}
				while (++I != stop + 1);
			FSignatures.Clear();
		}

		/// <summary>
		/// Copies the message-level certificates into Storage. It then uses ProcessSignature to add
		/// every certificate found in signatures, their countersignatures and their timestamps, at
		/// any depth.
		/// </summary>
		public void ExtractAllCertificates(SBCustomCertStorage.TElCustomCertStorage Storage)
		{
			TElSignedCMSMessage Self = this;
			CertificateExtractionContext Ctx = default(CertificateExtractionContext);
			int I = 0;
			Ctx.Storage = Storage;
			if (Self.Certificates != null)
			{
				Self.Certificates.ExportTo(Ctx.Storage);
			}
			int stop = Self.SignatureCount - 1;
			I = 0;
			if (I <= stop)
				do
				{
					ProcessSignature(ref Ctx, Self[I]);
				}
				while (++I != stop + 1);
		}

		/// <summary>
		/// Works like ExtractAllCertificates but also gathers CRLs and OCSP responses. Any of the
		/// three targets may be null, in which case that kind of element is skipped at every level
		/// of the walk.
		/// </summary>
		public void ExtractAllValidationElements(SBCustomCertStorage.TElCustomCertStorage Storage, SBCRLStorage.TElMemoryCRLStorage Crls, SBLists.ArrayList Ocsps)
		{
			TElSignedCMSMessage Self = this;
			ValidationElementsContext Ctx = default(ValidationElementsContext);
			int I = 0;
			Ctx.Storage = Storage;
			Ctx.Crls = Crls;
			Ctx.Ocsps = Ocsps;
			if (Ctx.Storage != null && Self.Certificates != null)
			{
				Self.Certificates.ExportTo(Ctx.Storage);
			}
			if (Ctx.Crls != null && Self.CRLs != null)
			{
				Self.CRLs.ExportTo(Ctx.Crls);
			}
			if (Ctx.Ocsps != null && Self.OCSPResponses != null)
			{
				int stop2 = Self.OCSPResponses.Count - 1;
				I = 0;
				if (I <= stop2)
					do
					{
						Ctx.Ocsps.Add(Self.OCSPResponses[I]);
					}
					while (++I != stop2 + 1);
			}
			int stop = Self.SignatureCount - 1;
			I = 0;
			if (I <= stop)
				do
				{
					ProcessSignatureValidationElements(ref Ctx, Self[I]);
				}
				while (++I != stop + 1);
		}

		/// <summary>
		/// Returns and stores the array itself, not a copy, so later changes to it are seen by the
		/// next save.
		/// </summary>
		public byte[] ContentType
		{
			get
			{
				byte[] Result = null;
				Result = FContentType;
				return Result;
			}
			set
			{
				FContentType = value;
			}
		}

		public int ContentVersion
		{
			get
			{
				return FContentVersion;
			}
			set
			{
				FContentVersion = value;
			}
		}

		public SBCustomCertStorage.TElCustomCertStorage Certificates => GetCertificates();

		public SBCRLStorage.TElMemoryCRLStorage CRLs => GetCRLs();

		public SBOCSPStorage.TElOCSPResponseStorage OCSPResponses => GetOCSPResponses();

		[System.Runtime.CompilerServices.IndexerName("Signatures")]
		public TElCMSSignature this[int Index]
		{
			get
			{
				TElSignedCMSMessage Self = this;
				return Self.GetSignature(Index);
			}
		}

		public int SignatureCount
		{
			get
			{
				TElSignedCMSMessage Self = this;
				return Self.GetSignatureCount();
			}
		}

		public bool UseImplicitContent
		{
			get
			{
				TElSignedCMSMessage Self = this;
				return Self.GetUseImplicitContent();
			}
			set
			{
				TElSignedCMSMessage Self = this;
				Self.SetUseImplicitContent(value);
			}
		}

		/// <summary>
		/// Read by BeforeSave only for opened multipart messages, where it decides whether content
		/// parts are rewritten.
		/// </summary>
		public bool SerializeContentOnUpdate
		{
			get
			{
				return FSerializeContentOnUpdate;
			}
			set
			{
				FSerializeContentOnUpdate = value;
			}
		}

		public SBCustomCertStorage.TElCustomCertStorage CertStorage
		{
			get
			{
				return FCertStorage;
			}
			set
			{
				TElSignedCMSMessage Self = this;
				Self.SetCertStorage(value);
			}
		}

		/// <summary>
		/// Recursive walk over one signature. It exports the signature's certificate values, then
		/// handles its countersignatures, its signature, validation and content timestamps, and the
		/// certificates inside its OCSP responses. Timestamps recurse back into this method through
		/// their own signatures, so nesting of any depth is covered.
		/// </summary>
		private static void ProcessSignature(ref CertificateExtractionContext Ctx, TElCMSSignature Sig)
		{
			Sig.CertificateValues.ExportTo(Ctx.Storage);
			int I = 0;
			int stop = Sig.CountersignatureCount - 1;
			I = 0;
			if (I <= stop)
				do
				{
					ProcessSignature(ref Ctx, Sig[I]);
				}
				while (++I != stop + 1);
			stop = Sig.TimestampCount - 1;
			I = 0;
			if (I <= stop)
				do
				{
					ProcessTimestamp(ref Ctx, Sig.get_Timestamps(I));
				}
				while (++I != stop + 1);
			stop = Sig.ValidationTimestampCount - 1;
			I = 0;
			if (I <= stop)
				do
				{
					ProcessTimestamp(ref Ctx, Sig.get_ValidationTimestamps(I));
				}
				while (++I != stop + 1);
			stop = Sig.ContentTimestampCount - 1;
			I = 0;
			if (I <= stop)
				do
				{
					ProcessTimestamp(ref Ctx, Sig.get_ContentTimestamps(I));
				}
				while (++I != stop + 1);
			stop = Sig.RevocationValues.OCSPResponseCount - 1;
			I = 0;
			if (I <= stop)
				do
				{
					Sig.RevocationValues.get_OCSPResponses(I).Certificates.ExportTo(Ctx.Storage);
				}
				while (++I != stop + 1);
		}

		/// <summary>
		/// Exports the timestamp's own certificates, then walks the signatures of the timestamp
		/// token.
		/// </summary>
		private static void ProcessTimestamp(ref CertificateExtractionContext Ctx, TElCMSTimestamp Tsp)
		{
			Tsp.FCertificates.ExportTo(Ctx.Storage);
			int I = 0;
			int stop = Tsp.SignatureCount - 1;
			I = 0;
			if (I <= stop)
				do
				{
					ProcessSignature(ref Ctx, Tsp[I]);
				}
				while (++I != stop + 1);
		}

		/// <summary>
		/// Counterpart of ProcessSignature for validation elements. Certificates go to Storage when
		/// it is given. CRLs and OCSP responses are taken from the signature's revocation values
		/// only when those values are marked as included.
		/// </summary>
		private static void ProcessSignatureValidationElements(ref ValidationElementsContext Ctx, TElCMSSignature Sig)
		{
			if (Ctx.Storage != null)
			{
				Sig.CertificateValues.ExportTo(Ctx.Storage);
			}
			int I = 0;
			int stop = Sig.CountersignatureCount - 1;
			I = 0;
			if (I <= stop)
				do
				{
					ProcessSignatureValidationElements(ref Ctx, Sig[I]);
				}
				while (++I != stop + 1);
			stop = Sig.TimestampCount - 1;
			I = 0;
			if (I <= stop)
				do
				{
					ProcessTimestampValidationElements(ref Ctx, Sig.get_Timestamps(I));
				}
				while (++I != stop + 1);
			stop = Sig.ValidationTimestampCount - 1;
			I = 0;
			if (I <= stop)
				do
				{
					ProcessTimestampValidationElements(ref Ctx, Sig.get_ValidationTimestamps(I));
				}
				while (++I != stop + 1);
			if (Sig.RevocationValues.Included)
			{
				if (Ctx.Crls != null)
				{
					stop = Sig.RevocationValues.CRLCount - 1;
					I = 0;
					if (I <= stop)
						do
						{
							Ctx.Crls.Add(Sig.RevocationValues[I]);
						}
						while (++I != stop + 1);
				}
				if (Ctx.Ocsps != null)
				{
					stop = Sig.RevocationValues.OCSPResponseCount - 1;
					I = 0;
					if (I <= stop)
						do
						{
							Ctx.Ocsps.Add(Sig.RevocationValues.get_OCSPResponses(I));
						}
						while (++I != stop + 1);
				}
			}
		}

		/// <summary>
		/// Adds the timestamp's certificates, CRLs and OCSP responses to whichever targets are
		/// non-null, then recurses into the timestamp's signatures.
		/// </summary>
		private static void ProcessTimestampValidationElements(ref ValidationElementsContext Ctx, TElCMSTimestamp Tsp)
		{
			if (Ctx.Storage != null)
			{
				Tsp.FCertificates.ExportTo(Ctx.Storage);
			}
			if (Ctx.Crls != null)
			{
				Tsp.FCRLs.ExportTo(Ctx.Crls);
			}
			int I = 0;
			if (Ctx.Ocsps != null)
			{
				int stop2 = Tsp.FOCSPResponses.Count - 1;
				I = 0;
				if (I <= stop2)
					do
					{
						Ctx.Ocsps.Add(Tsp.FOCSPResponses[I]);
					}
					while (++I != stop2 + 1);
			}
			int stop = Tsp.SignatureCount - 1;
			I = 0;
			if (I <= stop)
				do
				{
					ProcessSignatureValidationElements(ref Ctx, Tsp[I]);
				}
				while (++I != stop + 1);
		}

		/// <summary>
		/// Passed by reference through the recursive walks, so every level adds to the same
		/// targets.
		/// </summary>
		private struct CertificateExtractionContext
		{
			public SBCustomCertStorage.TElCustomCertStorage Storage;
		}


		private struct ValidationElementsContext
		{
			public SBCustomCertStorage.TElCustomCertStorage Storage;

			public SBCRLStorage.TElMemoryCRLStorage Crls;

			public SBLists.ArrayList Ocsps;
		}
	}


	/// <summary>
	/// Base class holding the PKCS#7 message, the content source and the source stream. Derived
	/// classes hook in through AfterLoad, BeforeSave and Reset.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElCMSMessage : TSBComponentBase
	{
		/// <summary>
		/// Null after Reset, and after Open without a data stream until AfterLoad fills it.
		/// </summary>
		protected internal TElCMSContent FContent;

		protected internal SBPKCS7.TElPKCS7Message FMessage;

		/// <summary>
		/// The stream the message was opened from, kept so that Save can refuse to write back into
		/// it.
		/// </summary>
		protected internal Stream FStream;

		protected internal bool FDetached;

		protected internal bool FUseUndefSize;

		/// <summary>
		/// True until Open succeeds. BeforeSave uses it to decide whether content parts must be
		/// written.
		/// </summary>
		protected internal bool FNew;

		protected internal bool FReadOnly;

		protected internal virtual void AfterLoad()
		{
		}

		protected internal virtual void BeforeSave()
		{
		}

		/// <summary>
		/// Marks the message as new, replaces the PKCS#7 message with a fresh one and frees the
		/// content. FStream is only forgotten, not freed.
		/// </summary>
		protected internal virtual void Reset()
		{
			FNew = true;
			if (FMessage != null)
			{
				{
					object Temp = FMessage;
					FreeAndNil(ref Temp);
					FMessage = (SBPKCS7.TElPKCS7Message)Temp;
				}
			}
			FMessage = new SBPKCS7.TElPKCS7Message();
			if (FContent != null)
			{
				{
					object Temp = FContent;
					FreeAndNil(ref Temp);
					FContent = (TElCMSContent)Temp;
				}
			}
			FStream = null;
		}

		/// <summary>
		/// Reset is virtual, so the most derived override runs here, before that class's own
		/// constructor body.
		/// </summary>
		public TElCMSMessage()
			: base()
		{
			FContent = null;
			FUseUndefSize = true;
			FReadOnly = false;
			Reset();
		}

		/// <summary>
		/// Reset leaves a freshly created PKCS#7 message behind, so that message is freed
		/// explicitly here.
		/// </summary>
		public override void Destroy()
		{
			Reset();
			{
				object Temp = FMessage;
				FreeAndNil(ref Temp);
				FMessage = (SBPKCS7.TElPKCS7Message)Temp;
			}
			base.Destroy();
		}

		public void Clear()
		{
			Reset();
		}

		/// <summary>
		/// Discards all current state and sets the content to Size bytes of DataStream starting at
		/// Offset. The message is encoded only on Save.
		/// </summary>
		public void CreateNew(Stream DataStream, long Offset, long Size)
		{
			Reset();
			SBRndSeed(EmptyArray());
			FContent = new TElCMSContent();
			FContent.Init(DataStream, Offset, Size);
		}

		public void CreateNew(byte[] Buffer, int StartIndex, int Size)
		{
			Reset();
			SBRndSeed(EmptyArray());
			FContent = new TElCMSContent();
			FContent.Init(Buffer, StartIndex, Size);
		}

		/// <summary>
		/// Loads the CMS encoding from CMSStream. A nonzero status from the loader is raised as
		/// error 9232 carrying that status. A DataStream supplies external content of DataCount
		/// bytes from offset 0; without one, AfterLoad decides where the content comes from. The
		/// size mode of the loaded encoding is adopted, so a later Save keeps it unless it is
		/// changed.
		/// </summary>
		public void Open(Stream CMSStream, Stream DataStream, long CMSCount = 0, long DataCount = 0)
		{
			Reset();
			int Status = FMessage.LoadFromStream(CMSStream, FReadOnly, (int)CMSCount);
			if (Status != 0)
			{
				throw new EElCMSError(9232, Status, "Failed to load CMS message, error {0}", Status);
			}
			SBRndSeed(EmptyArray());
			FNew = false;
			FStream = CMSStream;
			if (DataStream != null)
			{
				FContent = new TElCMSContent();
				FContent.Init(DataStream, 0, DataCount);
			}
			else
			{
				FContent = null;
			}
			FUseUndefSize = FMessage.UseUndefSize;
			AfterLoad();
		}

		/// <summary>
		/// A null DestStream is ignored. Saving to the stream the message was opened from is
		/// refused with error 9287. Otherwise the size mode is applied to the message, the derived
		/// class updates the message in BeforeSave, and the message is written.
		/// </summary>
		public void Save(Stream DestStream)
		{
			if (DestStream != null)
			{
				if (ReferenceEquals(FStream, DestStream))
				{
					throw new EElCMSError(9287, "Cannot save message to source stream");
				}
				SBRndSeed(EmptyArray());
				FMessage.UseUndefSize = FUseUndefSize;
				BeforeSave();
				FMessage.SaveToStream(DestStream);
			}
		}

		/// <summary>
		/// Resets only the underlying PKCS#7 message. Content, signatures and FNew are left
		/// unchanged.
		/// </summary>
		public void Close()
		{
			FMessage.Reset();
		}

		public TElCMSContent Content => FContent;

		public bool Detached
		{
			get
			{
				return FDetached;
			}
			set
			{
				FDetached = value;
			}
		}

		public bool UseUndefSize
		{
			get
			{
				return FUseUndefSize;
			}
			set
			{
				FUseUndefSize = value;
			}
		}

		public bool ReadOnly
		{
			get
			{
				return FReadOnly;
			}
			set
			{
				FReadOnly = value;
			}
		}
	}


	/// <summary>
	/// Signature policy attribute value. It is either an implied policy encoded as ASN.1 NULL, or a
	/// sequence of policy OID, policy hash and optional qualifiers.
	/// </summary>
	public class TElCMSSignaturePolicy : TElCMSProperty
	{
		/// <summary>
		/// When true, the value is encoded as NULL and the identifier, hash and qualifiers are not
		/// written.
		/// </summary>
		protected internal bool FImplied;

		protected internal byte[] FPolicyIdentifier;

		protected internal TElCMSHash FPolicyHash;

		protected internal SBLists.ArrayList FQualifiers;

		protected internal override byte[] GetObjectID()
		{
			byte[] Result = null;
			Result = SBConstants.__Global.SB_OID_SIGNATURE_POLICY;
			return Result;
		}

		/// <summary>
		/// Returns a copy of the cached FValue unless FRecalculateValue is set. In that case the
		/// encoding is rebuilt, and a copy of it is cached. Working with copies keeps callers from
		/// altering the cache.
		/// </summary>
		protected internal override byte[] GetValue()
		{
			TElCMSSignaturePolicy Self = this;
			byte[] Result = default;
			TElASN1ConstrainedTag Policy = null, SPHash = null, QualTag = null, Qual = null;
			TElASN1SimpleTag Obj = null;
			int I = 0;
			if (FRecalculateValue)
			{
				if (!FImplied)
				{
					Policy = TElASN1ConstrainedTag.CreateInstance();
					try
					{
						Policy.TagId = SB_ASN1_SEQUENCE;
						// Fields are added in encoding order: the policy OID, then the hash as a
						// nested tag, then the qualifier sequence only when there are qualifiers.
						Obj = (Policy.GetField(Policy.AddField(false)) as TElASN1SimpleTag);
						Obj.TagId = SB_ASN1_OBJECT;
						Obj.Content = FPolicyIdentifier;
						SPHash = (Policy.GetField(Policy.AddField(true)) as TElASN1ConstrainedTag);
						FPolicyHash.SaveToTag(SPHash);
						if (Self.QualifierCount > 0)
						{
							QualTag = (Policy.GetField(Policy.AddField(true)) as TElASN1ConstrainedTag);
							QualTag.TagId = SB_ASN1_SEQUENCE;
							int stop = Self.QualifierCount - 1;
							I = 0;
							if (I <= stop)
								do
								{
									Qual = (QualTag.GetField(QualTag.AddField(true)) as TElASN1ConstrainedTag);
									Self[I].SaveToTag(Qual);
								}
								while (++I != stop + 1);
						}
						I = 0;
						Policy.SaveToBuffer(ref Result, ref I);
						SetLength(ref Result, I);
						Policy.SaveToBuffer(ref Result, ref I);
						SetLength(ref Result, I);
					}
					finally
					{
						object Temp = Policy;
						FreeAndNil(ref Temp);
						Policy = (TElASN1ConstrainedTag)Temp;
					}
				}
				else
				{
					// An implied policy is encoded as the ASN.1 NULL tag with zero length, two
					// bytes in all.
					SetLength(ref Result, 2);
					Result[0] = SB_ASN1_NULL;
					Result[1] = 0;
				}
				FValue = CloneArray(Result);
			}
			else
			{
				Result = CloneArray(FValue);
			}
			return Result;
		}

		/// <summary>
		/// Parses an encoded value, raising 9235 on any structural error. After Clear, the top
		/// level must hold exactly one element. That element is NULL for an implied policy.
		/// Otherwise it must be a sequence of two or three children: an OID, a hash sequence and an
		/// optional sequence of qualifier sequences.
		/// </summary>
		protected internal override void SetValue(byte[] Value)
		{
			TElCMSSignaturePolicy Self = this;
			Self.Clear();
			base.SetValue(Value);
			TElASN1ConstrainedTag Policy = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Policy.LoadFromBuffer(Value))
				{
					throw new EElCMSError(9235, "Invalid signature policy");
				}
				if (Policy.Count != 1)
				{
					throw new EElCMSError(9235, "Invalid signature policy");
				}
				FImplied = Policy.GetField(0).CheckType(SB_ASN1_NULL, false);
				if (!FImplied)
				{
					if (!Policy.GetField(0).CheckType(SB_ASN1_SEQUENCE, true))
					{
						throw new EElCMSError(9235, "Invalid signature policy");
					}
					TElASN1ConstrainedTag p = (Policy.GetField(0) as TElASN1ConstrainedTag);
					if (p.Count < 2 || p.Count > 3)
					{
						throw new EElCMSError(9235, "Invalid signature policy");
					}
					if (!p.GetField(0).CheckType(SB_ASN1_OBJECT, false) || !p.GetField(1).CheckType(SB_ASN1_SEQUENCE, true))
					{
						throw new EElCMSError(9235, "Invalid signature policy");
					}
					FPolicyIdentifier = (p.GetField(0) as TElASN1SimpleTag).Content;
					FPolicyHash.LoadFromTag((p.GetField(1) as TElASN1ConstrainedTag));
					if (p.Count == 3)
					{
						if (!p.GetField(2).CheckType(SB_ASN1_SEQUENCE, true))
						{
							throw new EElCMSError(9235, "Invalid signature policy");
						}
						p = (p.GetField(2) as TElASN1ConstrainedTag);
						int stop = p.Count - 1;
						int I = 0;
						if (I <= stop)
							do
							{
								int V = 0;
								if (!p.GetField(I).CheckType(SB_ASN1_SEQUENCE, true))
								{
									throw new EElCMSError(9235, "Invalid signature policy");
								}
								V = Self.AddQualifier();
								// A qualifier that fails to load is removed and parsing continues,
								// unless the default exception handler asks for the exception to
								// be rethrown.
								try
								{
									Self[V].LoadFromTag((p.GetField(I) as TElASN1ConstrainedTag));
								}
								catch (Exception E)
								{
									if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "NET"))
									{
										throw;
									}
									Self.RemoveQualifier(V);
								}
							}
							while (++I != stop + 1);
					}
				}
			}
			finally
			{
				object Temp = Policy;
				FreeAndNil(ref Temp);
				Policy = (TElASN1ConstrainedTag)Temp;
			}
			// Only an explicit policy clears the recalculate flag, so GetValue returns the cached
			// value from then on. For an implied policy the flag stays set from Clear, and
			// GetValue rebuilds the two-byte NULL encoding.
			if (!FImplied)
			{
				FRecalculateValue = false;
			}
		}

		protected internal int GetQualifierCount()
		{
			int Result = FQualifiers.Count;
			return Result;
		}

		/// <summary>
		/// Stores a copy of Value and marks the encoding stale, so the next GetValue rebuilds it.
		/// </summary>
		protected internal void SetPolicyIdentifier(byte[] Value)
		{
			FPolicyIdentifier = CloneArray(Value);
			FRecalculateValue = true;
		}

		protected internal void SetImplied(bool Value)
		{
			FImplied = Value;
			FRecalculateValue = true;
		}

		public TElCMSSigPolicyQualifier GetQualifier(int Index)
		{
			TElCMSSigPolicyQualifier Result = null;
			Result = FQualifiers[Index] as TElCMSSigPolicyQualifier;
			return Result;
		}

		public TElCMSSignaturePolicy()
			: base()
		{
			FQualifiers = new SBLists.ArrayList();
			FPolicyHash = new TElCMSHash();
		}

		public override void Destroy()
		{
			TElCMSSignaturePolicy Self = this;
			Self.ClearQualifiers();
			{
				object Temp = FQualifiers;
				FreeAndNil(ref Temp);
				FQualifiers = (SBLists.ArrayList)Temp;
			}
			{
				object Temp = FPolicyHash;
				FreeAndNil(ref Temp);
				FPolicyHash = (TElCMSHash)Temp;
			}
			ReleaseArray(ref FPolicyIdentifier);
			base.Destroy();
		}

		public int AddQualifier()
		{
			int Result = FQualifiers.Add(new TElCMSSigPolicyQualifier());
			FRecalculateValue = true;
			return Result;
		}

		public void RemoveQualifier(int Index)
		{
			(FQualifiers[Index] as TElCMSSigPolicyQualifier).Free();
			FQualifiers.RemoveAt(Index);
			FRecalculateValue = true;
		}

		public void ClearQualifiers()
		{
			int I = 0;
			int stop = FQualifiers.Count - 1;
			I = 0;
			if (I <= stop)
				do
				{
					(FQualifiers[I] as TElCMSSigPolicyQualifier).Free();
				}
				while (++I != stop + 1);
			FQualifiers.Clear();
			FRecalculateValue = true;
		}

		/// <summary>
		/// Returns to an explicit policy with an empty identifier, a cleared hash and no
		/// qualifiers, and marks the encoding stale.
		/// </summary>
		public void Clear()
		{
			TElCMSSignaturePolicy Self = this;
			Self.ClearQualifiers();
			FPolicyIdentifier = EmptyArray();
			FImplied = false;
			FPolicyHash.Clear();
			FRecalculateValue = true;
		}

		/// <summary>
		/// The getter returns the stored array itself, while the setter stores a copy.
		/// </summary>
		public byte[] PolicyIdentifier
		{
			get
			{
				return FPolicyIdentifier;
			}
			set
			{
				TElCMSSignaturePolicy Self = this;
				Self.SetPolicyIdentifier(value);
			}
		}

		public TElCMSHash PolicyHash => FPolicyHash;

		[System.Runtime.CompilerServices.IndexerName("Qualifiers")]
		public TElCMSSigPolicyQualifier this[int Index]
		{
			get
			{
				TElCMSSignaturePolicy Self = this;
				return Self.GetQualifier(Index);
			}
		}

		public int QualifierCount
		{
			get
			{
				TElCMSSignaturePolicy Self = this;
				return Self.GetQualifierCount();
			}
		}

		public bool Implied
		{
			get
			{
				return FImplied;
			}
			set
			{
				TElCMSSignaturePolicy Self = this;
				Self.SetImplied(value);
			}
		}
	}
}
