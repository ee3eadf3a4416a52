using System;
using SBASN1Tree;
using SBBaseClasses;
using SBX509;
using SBX509Ext;
using SBRDN;
using SBCustomCertStorage;
using SBPKCS7Utils;

namespace SBTSPCommon
{
	/// <summary>
	/// The fields of a time-stamp token (RFC 3161 TSTInfo) that client and server share: serial number,
	/// time, accuracy, nonce and TSA name.
	/// </summary>
	public class TElTSPInfo : TSBDisposableBase
	{
		protected internal byte[] FSerialNumber;
		protected internal DateTime FTime;
		protected internal bool FAccuracySet;
		protected internal int FAccuracySec;
		protected internal int FAccuracyMilli;
		protected internal int FAccuracyMicro;
		protected internal byte[] FNonce;
		protected internal TElGeneralName FTSAName;
		protected internal bool FTSANameSet;

		public TElTSPInfo() : base()
		{
			FTSAName = new TElGeneralName();
			Reset();
		}

		public override void Destroy()
		{
			if (FTSAName != null)
			{
				FTSAName.Free();
				FTSAName = null;
			}
			base.Destroy();
		}

		/// <summary>
		/// Clears the token fields; the nonce of a request stays.
		/// </summary>
		public virtual void Reset()
		{
			FSerialNumber = SBUtils.__Global.EmptyArray();
			FTime = new DateTime(0);
			FAccuracySet = false;
			FAccuracySec = 0;
			FAccuracyMilli = 0;
			FAccuracyMicro = 0;
			FTSANameSet = false;
		}

		public virtual byte[] Nonce
		{
			get { return FNonce; }
			set { FNonce = SBUtils.__Global.CloneArray(value); }
		}

		public virtual TElGeneralName TSAName
		{
			get { return FTSAName; }
		}

		public byte[] SerialNumber
		{
			get { return FSerialNumber; }
			set { FSerialNumber = SBUtils.__Global.CloneArray(value); }
		}

		public bool AccuracySet
		{
			get { return FAccuracySet; }
			set { FAccuracySet = value; }
		}

		public bool TSANameSet
		{
			get { return FTSANameSet; }
			set { FTSANameSet = value; }
		}

		public virtual MetaClass GetMetaClass() { return MetaClass.Instance; }

		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			protected MetaClass() { }

			public virtual Type ActualType() { return typeof(TElTSPInfo); }
			public virtual object @new() { return new TElTSPInfo(); }
		}
	}
}

namespace SBTSPClient
{
	/// <summary>
	/// A time-stamp token as a client reads it: ParseCMS verifies the CMS SignedData of the token
	/// (through TElMessageVerifier) and reads its TSTInfo (RFC 3161 2.4.2).
	/// </summary>
	public partial class TElClientTSPInfo : SBTSPCommon.TElTSPInfo
	{
		/// <summary>The signature of the token could not be verified (LastValidationResult).</summary>
		public const int TSP_VALIDATION_SIGNER_UNVERIFIABLE = 81921;
		/// <summary>The token holds no TSTInfo of RFC 3161 form (the message layer's "invalid format").</summary>
		private const int ERROR_INVALID_FORMAT = 8198;

		protected internal object FOwner;
		protected internal byte[] FMessageImprint;
		protected internal byte[] FHashedData;
		protected internal int FHashAlgorithm;
		protected internal byte[] FResponseNonce;
		protected internal byte[] FPolicy;
		protected internal byte[] FCMS;
		protected internal TElMemoryCertStorage FCertificates;
		protected internal TElPKCS7Issuer FSignerID;
		protected internal int FLastValidationResult;
		protected internal bool FIgnoreBadSignature;

		public TElClientTSPInfo() : base()
		{
			FCertificates = new TElMemoryCertStorage((SBBaseClasses.Component)null);
			FSignerID = new TElPKCS7Issuer();
		}

		public override void Destroy()
		{
			if (FCertificates != null)
			{
				FCertificates.Free();
				FCertificates = null;
			}
			if (FSignerID != null)
			{
				FSignerID.Free();
				FSignerID = null;
			}
			base.Destroy();
		}

		public override void Reset()
		{
			base.Reset();
			FMessageImprint = SBUtils.__Global.EmptyArray();
			FHashedData = SBUtils.__Global.EmptyArray();
			FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
			FResponseNonce = SBUtils.__Global.EmptyArray();
			FPolicy = SBUtils.__Global.EmptyArray();
			FCMS = SBUtils.__Global.EmptyArray();
			FLastValidationResult = 0;
			if (FCertificates != null)
				FCertificates.Clear();
			if (FSignerID != null)
				FSignerID.Reset();
		}

		/// <summary>
		/// Reads a time-stamp token: a ContentInfo holding SignedData (or, with NoOuterContentInfo, the
		/// SignedData alone). The signature is checked first; a failure sets LastValidationResult to
		/// TSP_VALIDATION_SIGNER_UNVERIFIABLE and is returned unless IgnoreBadSignature is set. Returns 0
		/// when the TSTInfo was read.
		/// </summary>
		public int ParseCMS(byte[] CMSData, bool NoOuterContentInfo = false)
		{
			Reset();
			byte[] Data = CMSData;
			if (NoOuterContentInfo)
			{
				SBLists.TElByteArrayList Items = new SBLists.TElByteArrayList();
				try
				{
					Items.Add(SBASN1.__Global.WriteOID(SBPKCS7.__Global.SB_OID_PKCS7_SIGNED_DATA));
					Items.Add(SBASN1.__Global.WritePrimitive((byte)SBASN1Tree.__Global.SB_ASN1_A0, CMSData));
					Data = SBASN1.__Global.WriteListSequence(Items);
				}
				finally
				{
					Items.Clear();
				}
			}
			FCMS = SBUtils.__Global.CloneArray(Data);

			SBMessages.TElMessageVerifier Verifier = new SBMessages.TElMessageVerifier((SBBaseClasses.Component)null);
			try
			{
				byte[] Content = new byte[Data == null ? 0 : Data.Length];
				int Size = Content.Length;
				int Res = Verifier.Verify(Data, ref Content, ref Size);
				for (int i = 0; i < Verifier.Certificates.Count; i++)
					FCertificates.Add(Verifier.Certificates[i], false);
				if (Verifier.CertIDCount > 0)
					FSignerID.Assign(Verifier[0]);
				if (Res != 0)
				{
					FLastValidationResult = TSP_VALIDATION_SIGNER_UNVERIFIABLE;
					if (!FIgnoreBadSignature || Size <= 0 || Size > Content.Length)
						return Res;
				}
				SBUtils.__Global.SetLength(ref Content, Size);
				return ParseTSTInfo(Content);
			}
			finally
			{
				Verifier.Free();
			}
		}

		/// <summary>
		/// TSTInfo ::= SEQUENCE { version, policy, messageImprint, serialNumber, genTime,
		/// accuracy OPTIONAL, ordering DEFAULT FALSE, nonce OPTIONAL, tsa [0] OPTIONAL, extensions [1] OPTIONAL }
		/// </summary>
		protected internal int ParseTSTInfo(byte[] Content)
		{
			TElASN1ConstrainedTag Root = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Root.LoadFromBuffer(Content) || Root.Count != 1 || !Root.GetField(0).CheckType((byte)SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true))
					return ERROR_INVALID_FORMAT;
				TElASN1ConstrainedTag Info = (TElASN1ConstrainedTag)Root.GetField(0);
				if (Info.Count < 5 || !Info.GetField(0).CheckType((byte)SBASN1Tree.__Global.SB_ASN1_INTEGER, false) ||
					!Info.GetField(1).CheckType((byte)SBASN1Tree.__Global.SB_ASN1_OBJECT, false) ||
					!Info.GetField(2).CheckType((byte)SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true) ||
					!Info.GetField(3).CheckType((byte)SBASN1Tree.__Global.SB_ASN1_INTEGER, false) ||
					!Info.GetField(4).CheckType((byte)SBASN1Tree.__Global.SB_ASN1_GENERALIZEDTIME, false))
					return ERROR_INVALID_FORMAT;
				FPolicy = SBUtils.__Global.CloneArray(((TElASN1SimpleTag)Info.GetField(1)).Content);

				// messageImprint: kept encoded, and split into hash algorithm and hashed data
				TElASN1ConstrainedTag Imprint = (TElASN1ConstrainedTag)Info.GetField(2);
				int Size = 0;
				Imprint.SaveToBuffer(ref FMessageImprint, ref Size);
				FMessageImprint = new byte[Size];
				Imprint.SaveToBuffer(ref FMessageImprint, ref Size);
				SBUtils.__Global.SetLength(ref FMessageImprint, Size);
				if (Imprint.Count != 2 || !Imprint.GetField(0).CheckType((byte)SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true) ||
					!Imprint.GetField(1).CheckType((byte)SBASN1Tree.__Global.SB_ASN1_OCTETSTRING, false))
					return ERROR_INVALID_FORMAT;
				TElASN1ConstrainedTag AlgID = (TElASN1ConstrainedTag)Imprint.GetField(0);
				if (AlgID.Count < 1 || !AlgID.GetField(0).CheckType((byte)SBASN1Tree.__Global.SB_ASN1_OBJECT, false))
					return ERROR_INVALID_FORMAT;
				FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(((TElASN1SimpleTag)AlgID.GetField(0)).Content);
				FHashedData = SBUtils.__Global.CloneArray(((TElASN1SimpleTag)Imprint.GetField(1)).Content);

				FSerialNumber = SBUtils.__Global.CloneArray(((TElASN1SimpleTag)Info.GetField(3)).Content);
				FTime = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(((TElASN1SimpleTag)Info.GetField(4)).Content));

				int Index = 5;
				if (Index < Info.Count && Info.GetField(Index).CheckType((byte)SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true))
				{
					TElASN1ConstrainedTag Accuracy = (TElASN1ConstrainedTag)Info.GetField(Index);
					FAccuracySet = true;
					for (int i = 0; i < Accuracy.Count; i++)
					{
						TElASN1CustomTag Field = Accuracy.GetField(i);
						if (Field.IsConstrained)
							return ERROR_INVALID_FORMAT;
						int Value = (int)ReadUnsigned(((TElASN1SimpleTag)Field).Content);
						if (Field.TagId == SBASN1Tree.__Global.SB_ASN1_INTEGER)
							FAccuracySec = Value;
						else if (Field.TagId == SBASN1Tree.__Global.SB_ASN1_A0_PRIMITIVE)
							FAccuracyMilli = Value;
						else if (Field.TagId == SBASN1Tree.__Global.SB_ASN1_A1_PRIMITIVE)
							FAccuracyMicro = Value;
						else
							return ERROR_INVALID_FORMAT;
					}
					Index++;
				}
				if (Index < Info.Count && Info.GetField(Index).CheckType((byte)SBASN1Tree.__Global.SB_ASN1_BOOLEAN, false))
					Index++;
				if (Index < Info.Count && Info.GetField(Index).CheckType((byte)SBASN1Tree.__Global.SB_ASN1_INTEGER, false))
				{
					FResponseNonce = SBUtils.__Global.CloneArray(((TElASN1SimpleTag)Info.GetField(Index)).Content);
					Index++;
				}
				if (Index < Info.Count && Info.GetField(Index).CheckType((byte)SBASN1Tree.__Global.SB_ASN1_A0, true))
				{
					TElASN1ConstrainedTag Tsa = (TElASN1ConstrainedTag)Info.GetField(Index);
					if (Tsa.Count != 1 || !FTSAName.LoadFromTag(Tsa.GetField(0)))
						return ERROR_INVALID_FORMAT;
					FTSANameSet = true;
				}
				return 0;
			}
			finally
			{
				Root.Free();
			}
		}

		private static long ReadUnsigned(byte[] Content)
		{
			long Result = 0;
			if (Content != null)
				for (int i = 0; i < Content.Length; i++)
					Result = (Result << 8) | Content[i];
			return Result;
		}

		/// <summary>
		/// The certificate of the token signer among the certificates the token carries, or null.
		/// </summary>
		public TElX509Certificate GetSignerCertificate()
		{
			for (int i = 0; i < FCertificates.Count; i++)
				if (SBMessages.__Global.CertCorrespondsToIssuer(FCertificates[i], FSignerID))
					return FCertificates[i];
			return null;
		}

		/// <summary>
		/// The issuer of the token signer as DN text (what the time-stamp events report).
		/// </summary>
		public string GetSignerIssuerRDN()
		{
			return FSignerID.Issuer != null ? FSignerID.Issuer.SaveToDNString() : "";
		}

		public byte[] GetSignerSerialNumber()
		{
			return SBUtils.__Global.CloneArray(FSignerID.SerialNumber);
		}

		public byte[] GetSignerSubjectKeyIdentifier()
		{
			return SBUtils.__Global.CloneArray(FSignerID.SubjectKeyIdentifier);
		}

		public DateTime Time
		{
			get { return FTime; }
		}

		public int AccuracySec
		{
			get { return FAccuracySec; }
		}

		public int AccuracyMilli
		{
			get { return FAccuracyMilli; }
		}

		public int AccuracyMicro
		{
			get { return FAccuracyMicro; }
		}

		/// <summary>The encoded MessageImprint SEQUENCE of the token.</summary>
		public byte[] MessageImprint
		{
			get { return FMessageImprint; }
		}

		public byte[] HashedData
		{
			get { return FHashedData; }
		}

		public int HashAlgorithm
		{
			get { return FHashAlgorithm; }
		}

		public byte[] ResponseNonce
		{
			get { return FResponseNonce; }
		}

		public byte[] Policy
		{
			get { return FPolicy; }
		}

		/// <summary>The token as it was parsed (ContentInfo form).</summary>
		public byte[] CMS
		{
			get { return FCMS; }
		}

		public TElMemoryCertStorage Certificates
		{
			get { return FCertificates; }
		}

		public int LastValidationResult
		{
			get { return FLastValidationResult; }
		}

		public bool IgnoreBadSignature
		{
			get { return FIgnoreBadSignature; }
			set { FIgnoreBadSignature = value; }
		}

		public override SBTSPCommon.TElTSPInfo.MetaClass GetMetaClass() { return MetaClass.Instance; }

		public new class MetaClass : SBTSPCommon.TElTSPInfo.MetaClass
		{
			public static readonly new MetaClass Instance = new MetaClass();
			protected MetaClass() { }

			public override Type ActualType() { return typeof(TElClientTSPInfo); }
			public override object @new() { return new TElClientTSPInfo(); }
		}
	}
}
