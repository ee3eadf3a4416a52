using System;
using SBCryptoProv;
using SBAlgorithmIdentifier;

namespace SBPublicKeyCrypto
{
	/// <summary>
	/// Selects a key type with its usual hash, as SSH host keys name them.
	/// </summary>
	public enum TSBPublicKeyCryptoSystemType
	{
		cstRSA,
		cstRSAPKCS15,
		cstDSA,
		cstECDSA_P256,
		cstECDSA_P384,
		cstECDSA_P521
	}

	/// <summary>
	/// ECDSA signing and verification over EC key material, done by the crypto provider (algorithm
	/// 29702). Signatures are DER SEQUENCE { r, s }, or r || s for the plain-ECDSA OIDs.
	/// </summary>
	public partial class TElECDSAPublicKeyCrypto : TElPublicKeyCrypto
	{
		const int AlgECDSA = 29702;

		protected internal byte[] FOID;
		protected internal byte[] FSpool;
		protected internal bool FPlainECDSA;

		static bool IsPlainOID(byte[] OID)
		{
			return SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA1) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA224)
				|| SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA256) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA384)
				|| SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA512) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_RIPEMD160);
		}

		delegate int TSpoolCall(ref byte[] Buffer, int Index, int Size);

		/// <summary>
		/// The provider's two-pass pattern: ask for the output size, grow the spool, then append.
		/// </summary>
		void SpoolCall(TSpoolCall Call)
		{
			int spoolLen = FSpool != null ? FSpool.Length : 0;
			byte[] none = null;
			int outSize = Call(ref none, 0, 0);
			SBUtils.__Global.SetLength(ref FSpool, spoolLen + outSize);
			outSize = Call(ref FSpool, spoolLen, outSize);
			SBUtils.__Global.SetLength(ref FSpool, spoolLen + outSize);
		}

		void CheckKey(bool NeedSecret)
		{
			if (!(FKeyMaterial is TElECKeyMaterial))
				throw new EElPublicKeyCryptoError("Bad key material");
			if (NeedSecret ? !FKeyMaterial.SecretKey : !FKeyMaterial.PublicKey)
				throw new EElPublicKeyCryptoError("Bad key material");
		}

		protected internal override void SignInit(bool Detached)
		{
			CheckKey(true);
			SBUtils.__Global.SetLength(ref FSpool, 0);
			TElCPParameters Params = new TElCPParameters();
			try
			{
				AdjustContextProps(Params);
				TSBPublicKeyOperation op = Detached ? TSBPublicKeyOperation.pkoSignDetached : TSBPublicKeyOperation.pkoSign;
				FContext = GetSuitableCryptoProvider(op, AlgECDSA, Params).SignInit(AlgECDSA, FKeyMaterial.FCryptoKey, Detached, Params, null, null);
			}
			finally
			{
				object tmp = Params;
				SBUtils.__Global.FreeAndNil(ref tmp);
			}
		}

		protected internal override void SignUpdate(byte[] Buffer, int Index, int Size)
		{
			TElCustomCryptoProvider prov = FContext.CryptoProvider;
			SpoolCall((ref byte[] buf, int idx, int sz) => { prov.SignUpdate(FContext, Buffer, Index, Size, ref buf, idx, ref sz, null, null, null); return sz; });
		}

		protected internal override void SignFinal()
		{
			TElCustomCryptoProvider prov = FContext.CryptoProvider;
			SpoolCall((ref byte[] buf, int idx, int sz) => { prov.SignFinal(FContext, ref buf, idx, ref sz, null, null, null); return sz; });
			WriteToOutput(FSpool, 0, FSpool == null ? 0 : FSpool.Length);
			FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
		}

		protected internal override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
		{
			CheckKey(false);
			SBUtils.__Global.SetLength(ref FSpool, 0);
			TElCPParameters Params = new TElCPParameters();
			try
			{
				AdjustContextProps(Params);
				TSBPublicKeyOperation op = Detached ? TSBPublicKeyOperation.pkoVerifyDetached : TSBPublicKeyOperation.pkoVerify;
				FContext = GetSuitableCryptoProvider(op, AlgECDSA, Params).VerifyInit(AlgECDSA, FKeyMaterial.FCryptoKey, Signature, Index, SigSize, Params, null, null);
			}
			finally
			{
				object tmp = Params;
				SBUtils.__Global.FreeAndNil(ref tmp);
			}
		}

		protected internal override void VerifyUpdate(byte[] Buffer, int Index, int Size)
		{
			TElCustomCryptoProvider prov = FContext.CryptoProvider;
			SpoolCall((ref byte[] buf, int idx, int sz) => { prov.VerifyUpdate(FContext, Buffer, Index, Size, ref buf, idx, ref sz, null, null, null); return sz; });
		}

		protected internal override TSBPublicKeyVerificationResult VerifyFinal()
		{
			TElCustomCryptoProvider prov = FContext.CryptoProvider;
			int code = 0;
			SpoolCall((ref byte[] buf, int idx, int sz) => { code = prov.VerifyFinal(FContext, ref buf, idx, ref sz, null, null, null); return sz; });
			TSBPublicKeyVerificationResult result;
			switch (code)
			{
				case 0: result = TSBPublicKeyVerificationResult.pkvrSuccess; break;
				case 1: result = TSBPublicKeyVerificationResult.pkvrInvalidSignature; break;
				case 2: result = TSBPublicKeyVerificationResult.pkvrKeyNotFound; break;
				default: result = TSBPublicKeyVerificationResult.pkvrFailure; break;
			}
			WriteToOutput(FSpool, 0, FSpool == null ? 0 : FSpool.Length);
			FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
			return result;
		}

		protected internal override void AdjustContextProps(TElCPParameters Params)
		{
			base.AdjustContextProps(Params);
			Params.Add(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, SBConstants.__Global.GetOIDByAlgorithm(HashAlgorithm), 0);
			Params.Add(SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA, SBCryptoProvUtils.__Global.GetBufferFromBool(FPlainECDSA), 0);
		}

		protected internal override bool GetSupportsEncryption()
		{
			return false;
		}

		protected internal override bool GetSupportsSigning()
		{
			return true;
		}

		protected internal override void SetKeyMaterial(TElPublicKeyMaterial Material)
		{
			if (FBusy)
				return;
			if (!(Material is TElECKeyMaterial))
				throw new EElPublicKeyCryptoError("Bad key material");
			FKeyMaterial = Material;
		}

		public TElECDSAPublicKeyCrypto() : this((TElCustomCryptoProviderManager)null, null)
		{
		}

		public TElECDSAPublicKeyCrypto(byte[] OID, TElCustomCryptoProvider CryptoProvider = null) : this(OID, null, CryptoProvider)
		{
		}

		public TElECDSAPublicKeyCrypto(int Alg, TElCustomCryptoProvider CryptoProvider = null) : this(Alg, null, CryptoProvider)
		{
		}

		public TElECDSAPublicKeyCrypto(TElCustomCryptoProvider CryptoProvider) : this((byte[])SBConstants.__Global.SB_OID_ECDSA_SHA256, CryptoProvider)
		{
		}

		public TElECDSAPublicKeyCrypto(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : base(Manager, CryptoProvider)
		{
			if (!TElECDSAPublicKeyCrypto.MetaClass.Instance.IsAlgorithmSupported(OID))
				throw new EElPublicKeyCryptoError(String.Format("Unsupported algorithm: {0}", SBStrUtils.__Global.OIDToStr(OID)));
			FOID = OID;
			FPlainECDSA = IsPlainOID(OID);
			int hash = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(SBConstants.__Global.GetAlgorithmByOID(OID, false));
			if (hash != 0x7FFF)
				FHashAlg = hash;
		}

		public TElECDSAPublicKeyCrypto(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : base(Manager, CryptoProvider)
		{
			if (!TElECDSAPublicKeyCrypto.MetaClass.Instance.IsAlgorithmSupported(Alg))
				throw new EElPublicKeyCryptoError(String.Format("Unsupported algorithm: {0}", Alg));
			FOID = SBConstants.__Global.GetOIDBySigAlgorithm(Alg);
			if (FOID == null || FOID.Length == 0)
				FOID = (byte[])SBConstants.__Global.SB_OID_EC_KEY;
			int hash = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(Alg);
			if (hash != 0x7FFF)
				FHashAlg = hash;
		}

		public TElECDSAPublicKeyCrypto(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider = null) : this((byte[])SBConstants.__Global.SB_OID_ECDSA_SHA256, Manager, CryptoProvider)
		{
		}

		/// <summary>
		/// The curve size picks the hash: P-256 with SHA-256, P-384 with SHA-384, P-521 with SHA-512.
		/// </summary>
		public TElECDSAPublicKeyCrypto(TSBPublicKeyCryptoSystemType CryptoSystemType, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			: this(CryptoSystemType == TSBPublicKeyCryptoSystemType.cstECDSA_P384 ? (byte[])SBConstants.__Global.SB_OID_ECDSA_SHA384
				: CryptoSystemType == TSBPublicKeyCryptoSystemType.cstECDSA_P521 ? (byte[])SBConstants.__Global.SB_OID_ECDSA_SHA512
				: (byte[])SBConstants.__Global.SB_OID_ECDSA_SHA256, Manager, CryptoProvider)
		{
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArrays(ref FOID, ref FSpool);
			base.Destroy();
		}

		public override void LoadParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (!(AlgorithmIdentifier is TElECDSAAlgorithmIdentifier))
				throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
			HashAlgorithm = AlgorithmIdentifier.SignatureHashAlgorithm;
		}

		public override void SaveParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (!(AlgorithmIdentifier is TElECDSAAlgorithmIdentifier))
				throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
		}

		/// <summary>
		/// Encodes R and S as DER; SigSize gives the room on entry and the length on exit, and a
		/// too-small buffer is left untouched.
		/// </summary>
		public void EncodeSignature(byte[] R, int RIndex, int RSize, byte[] S, int SIndex, int SSize, ref byte[] Sig, int SigIndex, ref int SigSize)
		{
			byte[] br = SBStrUtils.__Global.Copy(R, RIndex, RSize), bs = SBStrUtils.__Global.Copy(S, SIndex, SSize), tmp = null;
			SBUtils.__Global.SetLength(ref tmp, SigSize);
			int size = SigSize;
			SBDSA.__Global.EncodeSignature(br, bs, ref tmp, ref size);
			if (size <= SigSize)
				SBUtils.__Global.SBMove(tmp, 0, Sig, SigIndex, size);
			SigSize = size;
		}

		public void DecodeSignature(byte[] Sig, int SigIndex, int SigSize, ref byte[] R, int RIndex, ref int RSize, ref byte[] S, int SIndex, ref int SSize)
		{
			byte[] tmp = SBStrUtils.__Global.Copy(Sig, SigIndex, SigSize), br = null, bs = null;
			SBUtils.__Global.SetLength(ref br, RSize);
			SBUtils.__Global.SetLength(ref bs, SSize);
			int rs = RSize, ss = SSize;
			SBDSA.__Global.DecodeSignature(tmp, ref br, ref rs, ref bs, ref ss);
			if (rs <= RSize && ss <= SSize)
			{
				SBUtils.__Global.SBMove(br, 0, R, RIndex, rs);
				SBUtils.__Global.SBMove(bs, 0, S, SIndex, ss);
			}
			RSize = rs;
			SSize = ss;
		}

		public override TElPublicKeyCrypto.MetaClass GetMetaClass()
		{
			return TElECDSAPublicKeyCrypto.MetaClass.Instance;
		}

		public class MetaClass : TElPublicKeyCrypto.MetaClass
		{
			public static readonly new TElECDSAPublicKeyCrypto.MetaClass Instance = new TElECDSAPublicKeyCrypto.MetaClass();

			protected MetaClass() : base()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElECDSAPublicKeyCrypto);
			}

			protected internal override bool IsAlgorithmSupported(int Alg)
			{
				if (Alg == AlgECDSA || Alg == SBConstants.__Global.SB_ALGORITHM_PK_EC)
					return true;
				byte[] oid = SBConstants.__Global.GetOIDBySigAlgorithm(Alg);
				return oid != null && oid.Length > 0 && IsAlgorithmSupported(oid);
			}

			protected internal override bool IsAlgorithmSupported(byte[] OID)
			{
				return SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EC_KEY) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA1)
					|| SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA224) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA256)
					|| SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA384) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA512)
					|| SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_RECOMMENDED) || IsPlainOID(OID);
			}

			protected internal override string GetName()
			{
				return "ECDSA";
			}

			protected internal override string GetDescription()
			{
				return "Implements ECDSA signing functionality";
			}

			public override object @new(byte[] OID, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElECDSAPublicKeyCrypto(OID, CryptoProvider);
			}

			public override object @new(int Alg, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElECDSAPublicKeyCrypto(Alg, CryptoProvider);
			}

			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElECDSAPublicKeyCrypto(CryptoProvider);
			}

			public override object @new(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElECDSAPublicKeyCrypto(OID, Manager, CryptoProvider);
			}

			public override object @new(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElECDSAPublicKeyCrypto(Alg, Manager, CryptoProvider);
			}

			public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElECDSAPublicKeyCrypto(Manager, CryptoProvider);
			}

			public override object @new()
			{
				return new TElECDSAPublicKeyCrypto();
			}
		}
	}
}
