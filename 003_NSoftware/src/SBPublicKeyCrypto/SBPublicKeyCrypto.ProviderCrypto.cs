using System;
using SBCryptoProv;
using SBAlgorithmIdentifier;

namespace SBPublicKeyCrypto
{
	/// <summary>
	/// Shared body of the public-key crypto classes that hand every operation to a crypto provider:
	/// the operation is opened with the class's algorithm number and key, data is passed through
	/// the provider's update/final calls and collected in FSpool, which is written out at the end.
	/// </summary>
	public abstract class TElProviderPublicKeyCrypto : TElPublicKeyCrypto
	{
		protected internal byte[] FSpool;

		protected internal abstract int GetProviderAlgorithm();

		protected internal abstract bool IsKeyMaterialAccepted(TElPublicKeyMaterial Material);

		protected TElProviderPublicKeyCrypto(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : base(Manager, CryptoProvider)
		{
		}

		delegate int TSpoolCall(ref byte[] Buffer, int Index, int Size);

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
			if (!IsKeyMaterialAccepted(FKeyMaterial))
				throw new EElPublicKeyCryptoError("Bad key material");
			if (NeedSecret ? !FKeyMaterial.SecretKey : !FKeyMaterial.PublicKey)
				throw new EElPublicKeyCryptoError("Bad key material");
		}

		TElCustomCryptoContext Open(TSBPublicKeyOperation Operation, Func<TElCustomCryptoProvider, TElCPParameters, TElCustomCryptoContext> Start)
		{
			SBUtils.__Global.SetLength(ref FSpool, 0);
			TElCPParameters Params = new TElCPParameters();
			try
			{
				AdjustContextProps(Params);
				return Start(GetSuitableCryptoProvider(Operation, GetProviderAlgorithm(), Params), Params);
			}
			finally
			{
				object tmp = Params;
				SBUtils.__Global.FreeAndNil(ref tmp);
			}
		}

		/// <summary>
		/// Called with the context before it is released, so a subclass can read back context
		/// properties the operation produced.
		/// </summary>
		protected internal virtual void ContextDone()
		{
		}

		void Finish()
		{
			WriteToOutput(FSpool, 0, FSpool == null ? 0 : FSpool.Length);
			ContextDone();
			FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
		}

		protected internal override void SignInit(bool Detached)
		{
			CheckKey(true);
			FContext = Open(Detached ? TSBPublicKeyOperation.pkoSignDetached : TSBPublicKeyOperation.pkoSign,
				(p, prm) => p.SignInit(GetProviderAlgorithm(), FKeyMaterial.FCryptoKey, Detached, prm, null, null));
		}

		protected internal override void SignUpdate(byte[] Buffer, int Index, int Size)
		{
			TElCustomCryptoProvider p = FContext.CryptoProvider;
			SpoolCall((ref byte[] b, int i, int s) => { p.SignUpdate(FContext, Buffer, Index, Size, ref b, i, ref s, null, null, null); return s; });
		}

		protected internal override void SignFinal()
		{
			TElCustomCryptoProvider p = FContext.CryptoProvider;
			SpoolCall((ref byte[] b, int i, int s) => { p.SignFinal(FContext, ref b, i, ref s, null, null, null); return s; });
			Finish();
		}

		protected internal override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
		{
			CheckKey(false);
			FContext = Open(Detached ? TSBPublicKeyOperation.pkoVerifyDetached : TSBPublicKeyOperation.pkoVerify,
				(p, prm) => p.VerifyInit(GetProviderAlgorithm(), FKeyMaterial.FCryptoKey, Signature, Index, SigSize, prm, null, null));
		}

		protected internal override void VerifyUpdate(byte[] Buffer, int Index, int Size)
		{
			TElCustomCryptoProvider p = FContext.CryptoProvider;
			SpoolCall((ref byte[] b, int i, int s) => { p.VerifyUpdate(FContext, Buffer, Index, Size, ref b, i, ref s, null, null, null); return s; });
		}

		protected internal override TSBPublicKeyVerificationResult VerifyFinal()
		{
			TElCustomCryptoProvider p = FContext.CryptoProvider;
			int code = 0;
			SpoolCall((ref byte[] b, int i, int s) => { code = p.VerifyFinal(FContext, ref b, i, ref s, null, null, null); return s; });
			Finish();
			switch (code)
			{
				case 0: return TSBPublicKeyVerificationResult.pkvrSuccess;
				case 1: return TSBPublicKeyVerificationResult.pkvrInvalidSignature;
				case 2: return TSBPublicKeyVerificationResult.pkvrKeyNotFound;
				default: return TSBPublicKeyVerificationResult.pkvrFailure;
			}
		}

		protected internal override void EncryptInit()
		{
			if (!GetSupportsEncryption())
				throw new EElPublicKeyCryptoError("Unsupported operation");
			CheckKey(false);
			FContext = Open(TSBPublicKeyOperation.pkoEncrypt, (p, prm) => p.EncryptInit(GetProviderAlgorithm(), 0, FKeyMaterial.FCryptoKey, prm, null, null));
		}

		protected internal override void EncryptUpdate(byte[] Buffer, int Index, int Size)
		{
			TElCustomCryptoProvider p = FContext.CryptoProvider;
			SpoolCall((ref byte[] b, int i, int s) => { p.EncryptUpdate(FContext, Buffer, Index, Size, ref b, i, ref s, null, null, null); return s; });
		}

		protected internal override void EncryptFinal()
		{
			TElCustomCryptoProvider p = FContext.CryptoProvider;
			SpoolCall((ref byte[] b, int i, int s) => { p.EncryptFinal(FContext, ref b, i, ref s, null, null, null); return s; });
			Finish();
		}

		protected internal override void DecryptInit()
		{
			if (!GetSupportsEncryption())
				throw new EElPublicKeyCryptoError("Unsupported operation");
			CheckKey(true);
			FContext = Open(TSBPublicKeyOperation.pkoDecrypt, (p, prm) => p.DecryptInit(GetProviderAlgorithm(), 0, FKeyMaterial.FCryptoKey, prm, null, null));
		}

		protected internal override void DecryptUpdate(byte[] Buffer, int Index, int Size)
		{
			TElCustomCryptoProvider p = FContext.CryptoProvider;
			SpoolCall((ref byte[] b, int i, int s) => { p.DecryptUpdate(FContext, Buffer, Index, Size, ref b, i, ref s, null, null, null); return s; });
		}

		protected internal override void DecryptFinal()
		{
			TElCustomCryptoProvider p = FContext.CryptoProvider;
			SpoolCall((ref byte[] b, int i, int s) => { p.DecryptFinal(FContext, ref b, i, ref s, null, null, null); return s; });
			Finish();
		}

		protected internal override void AdjustContextProps(TElCPParameters Params)
		{
			base.AdjustContextProps(Params);
			Params.Add(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, SBConstants.__Global.GetOIDByAlgorithm(HashAlgorithm), 0);
		}

		protected internal override void SetKeyMaterial(TElPublicKeyMaterial Material)
		{
			if (FBusy)
				return;
			if (!IsKeyMaterialAccepted(Material))
				throw new EElPublicKeyCryptoError("Bad key material");
			FKeyMaterial = Material;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FSpool);
			base.Destroy();
		}
	}

	/// <summary>
	/// Elgamal encryption and signatures (algorithm 29699) over Elgamal key material.
	/// </summary>
	public class TElElGamalPublicKeyCrypto : TElProviderPublicKeyCrypto
	{
		protected internal override int GetProviderAlgorithm() { return 29699; }
		protected internal override bool IsKeyMaterialAccepted(TElPublicKeyMaterial Material) { return Material is TElElGamalKeyMaterial; }
		protected internal override bool GetSupportsEncryption() { return true; }
		protected internal override bool GetSupportsSigning() { return true; }

		public TElElGamalPublicKeyCrypto() : this((TElCustomCryptoProviderManager)null, null) { }
		public TElElGamalPublicKeyCrypto(TElCustomCryptoProvider CryptoProvider) : this((TElCustomCryptoProviderManager)null, CryptoProvider) { }
		public TElElGamalPublicKeyCrypto(byte[] OID, TElCustomCryptoProvider CryptoProvider = null) : this((TElCustomCryptoProviderManager)null, CryptoProvider) { }
		public TElElGamalPublicKeyCrypto(int Alg, TElCustomCryptoProvider CryptoProvider = null) : this((TElCustomCryptoProviderManager)null, CryptoProvider) { }
		public TElElGamalPublicKeyCrypto(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : this(Manager, CryptoProvider) { }
		public TElElGamalPublicKeyCrypto(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : this(Manager, CryptoProvider) { }
		public TElElGamalPublicKeyCrypto(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : base(Manager, CryptoProvider) { }

		public override TElPublicKeyCrypto.MetaClass GetMetaClass() { return TElElGamalPublicKeyCrypto.MetaClass.Instance; }

		public class MetaClass : TElPublicKeyCrypto.MetaClass
		{
			public static readonly new TElElGamalPublicKeyCrypto.MetaClass Instance = new TElElGamalPublicKeyCrypto.MetaClass();
			protected MetaClass() : base() { }
			public override Type ActualType() { return typeof(TElElGamalPublicKeyCrypto); }
			protected internal override bool IsAlgorithmSupported(int Alg) { return Alg == 29699; }
			protected internal override bool IsAlgorithmSupported(byte[] OID) { return SBConstants.__Global.GetAlgorithmByOID(OID, false) == 29699; }
			protected internal override string GetName() { return "Elgamal"; }
			protected internal override string GetDescription() { return "Implements Elgamal encryption and signing functionality"; }
			public override object @new(byte[] OID, TElCustomCryptoProvider CryptoProvider) { return new TElElGamalPublicKeyCrypto(OID, CryptoProvider); }
			public override object @new(int Alg, TElCustomCryptoProvider CryptoProvider) { return new TElElGamalPublicKeyCrypto(Alg, CryptoProvider); }
			public override object @new(TElCustomCryptoProvider CryptoProvider) { return new TElElGamalPublicKeyCrypto(CryptoProvider); }
			public override object @new(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) { return new TElElGamalPublicKeyCrypto(OID, Manager, CryptoProvider); }
			public override object @new(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) { return new TElElGamalPublicKeyCrypto(Alg, Manager, CryptoProvider); }
			public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) { return new TElElGamalPublicKeyCrypto(Manager, CryptoProvider); }
			public override object @new() { return new TElElGamalPublicKeyCrypto(); }
		}
	}

	/// <summary>
	/// GOST R 34.10-94 signatures (algorithm 29700).
	/// </summary>
	public class TElGOST94PublicKeyCrypto : TElProviderPublicKeyCrypto
	{
		protected internal override int GetProviderAlgorithm() { return 29700; }
		protected internal override bool IsKeyMaterialAccepted(TElPublicKeyMaterial Material) { return Material is TElGOST94KeyMaterial; }
		protected internal override bool GetSupportsEncryption() { return false; }
		protected internal override bool GetSupportsSigning() { return true; }

		public TElGOST94PublicKeyCrypto() : this((TElCustomCryptoProviderManager)null, null) { }
		public TElGOST94PublicKeyCrypto(TElCustomCryptoProvider CryptoProvider) : this((TElCustomCryptoProviderManager)null, CryptoProvider) { }
		public TElGOST94PublicKeyCrypto(byte[] OID, TElCustomCryptoProvider CryptoProvider = null) : this((TElCustomCryptoProviderManager)null, CryptoProvider) { }
		public TElGOST94PublicKeyCrypto(int Alg, TElCustomCryptoProvider CryptoProvider = null) : this((TElCustomCryptoProviderManager)null, CryptoProvider) { }
		public TElGOST94PublicKeyCrypto(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : this(Manager, CryptoProvider) { }
		public TElGOST94PublicKeyCrypto(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : this(Manager, CryptoProvider) { }
		public TElGOST94PublicKeyCrypto(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : base(Manager, CryptoProvider) { }

		public override TElPublicKeyCrypto.MetaClass GetMetaClass() { return TElGOST94PublicKeyCrypto.MetaClass.Instance; }

		public class MetaClass : TElPublicKeyCrypto.MetaClass
		{
			public static readonly new TElGOST94PublicKeyCrypto.MetaClass Instance = new TElGOST94PublicKeyCrypto.MetaClass();
			protected MetaClass() : base() { }
			public override Type ActualType() { return typeof(TElGOST94PublicKeyCrypto); }
			protected internal override bool IsAlgorithmSupported(int Alg) { return Alg == 29700; }
			protected internal override bool IsAlgorithmSupported(byte[] OID) { return SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_GOST_R3410_1994); }
			protected internal override string GetName() { return "GOST R 34.10-1994"; }
			protected internal override string GetDescription() { return "Implements GOST R 34.10-1994 signing functionality"; }
			public override object @new(byte[] OID, TElCustomCryptoProvider CryptoProvider) { return new TElGOST94PublicKeyCrypto(OID, CryptoProvider); }
			public override object @new(int Alg, TElCustomCryptoProvider CryptoProvider) { return new TElGOST94PublicKeyCrypto(Alg, CryptoProvider); }
			public override object @new(TElCustomCryptoProvider CryptoProvider) { return new TElGOST94PublicKeyCrypto(CryptoProvider); }
			public override object @new(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) { return new TElGOST94PublicKeyCrypto(OID, Manager, CryptoProvider); }
			public override object @new(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) { return new TElGOST94PublicKeyCrypto(Alg, Manager, CryptoProvider); }
			public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) { return new TElGOST94PublicKeyCrypto(Manager, CryptoProvider); }
			public override object @new() { return new TElGOST94PublicKeyCrypto(); }
		}
	}

	/// <summary>
	/// GOST R 34.10-2001 signatures and key transport (algorithm 29706). For encryption the
	/// recipient's public key goes in EphemeralKey and UKM; CEKMAC and UKM are read back from the
	/// finished operation.
	/// </summary>
	public class TElGOST2001PublicKeyCrypto : TElProviderPublicKeyCrypto
	{
		protected internal byte[] FUKM;
		protected internal byte[] FEphemeralKey;
		protected internal byte[] FCEKMAC;

		protected internal override int GetProviderAlgorithm() { return 29706; }
		protected internal override bool IsKeyMaterialAccepted(TElPublicKeyMaterial Material) { return Material is TElGOST2001KeyMaterial; }
		protected internal override bool GetSupportsEncryption() { return true; }
		protected internal override bool GetSupportsSigning() { return true; }

		protected internal override void AdjustContextProps(TElCPParameters Params)
		{
			base.AdjustContextProps(Params);
			if (FUKM != null && FUKM.Length > 0)
				Params.Add(SBCryptoProv.__Global.SB_CTXPROP_GOST3410_UKM, FUKM, 0);
			if (FEphemeralKey != null && FEphemeralKey.Length > 0)
				Params.Add(SBCryptoProv.__Global.SB_CTXPROP_GOST3410_EPHEMERAL_KEY, FEphemeralKey, 0);
			if (FCEKMAC != null && FCEKMAC.Length > 0)
				Params.Add(SBCryptoProv.__Global.SB_CTXPROP_GOST3410_CEK_MAC, FCEKMAC, 0);
		}

		protected internal override void ContextDone()
		{
			byte[] ukm = FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_GOST3410_UKM, null);
			if (ukm != null)
				FUKM = ukm;
			byte[] mac = FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_GOST3410_CEK_MAC, null);
			if (mac != null)
				FCEKMAC = mac;
		}

		public TElGOST2001PublicKeyCrypto() : this((TElCustomCryptoProviderManager)null, null) { }
		public TElGOST2001PublicKeyCrypto(TElCustomCryptoProvider CryptoProvider) : this((TElCustomCryptoProviderManager)null, CryptoProvider) { }
		public TElGOST2001PublicKeyCrypto(byte[] OID, TElCustomCryptoProvider CryptoProvider = null) : this((TElCustomCryptoProviderManager)null, CryptoProvider) { }
		public TElGOST2001PublicKeyCrypto(int Alg, TElCustomCryptoProvider CryptoProvider = null) : this((TElCustomCryptoProviderManager)null, CryptoProvider) { }
		public TElGOST2001PublicKeyCrypto(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : this(Manager, CryptoProvider) { }
		public TElGOST2001PublicKeyCrypto(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : this(Manager, CryptoProvider) { }
		public TElGOST2001PublicKeyCrypto(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : base(Manager, CryptoProvider) { }

		public byte[] UKM
		{
			get { return FUKM; }
			set { FUKM = SBUtils.__Global.CloneArray(value); }
		}

		public byte[] EphemeralKey
		{
			get { return FEphemeralKey; }
			set { FEphemeralKey = SBUtils.__Global.CloneArray(value); }
		}

		public byte[] CEKMAC
		{
			get { return FCEKMAC; }
			set { FCEKMAC = SBUtils.__Global.CloneArray(value); }
		}

		public override TElPublicKeyCrypto.MetaClass GetMetaClass() { return TElGOST2001PublicKeyCrypto.MetaClass.Instance; }

		public class MetaClass : TElPublicKeyCrypto.MetaClass
		{
			public static readonly new TElGOST2001PublicKeyCrypto.MetaClass Instance = new TElGOST2001PublicKeyCrypto.MetaClass();
			protected MetaClass() : base() { }
			public override Type ActualType() { return typeof(TElGOST2001PublicKeyCrypto); }
			protected internal override bool IsAlgorithmSupported(int Alg) { return Alg == 29706; }
			protected internal override bool IsAlgorithmSupported(byte[] OID) { return SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_GOST_R3410_2001); }
			protected internal override string GetName() { return "GOST R 34.10-2001"; }
			protected internal override string GetDescription() { return "Implements GOST R 34.10-2001 signing and key transport functionality"; }
			public override object @new(byte[] OID, TElCustomCryptoProvider CryptoProvider) { return new TElGOST2001PublicKeyCrypto(OID, CryptoProvider); }
			public override object @new(int Alg, TElCustomCryptoProvider CryptoProvider) { return new TElGOST2001PublicKeyCrypto(Alg, CryptoProvider); }
			public override object @new(TElCustomCryptoProvider CryptoProvider) { return new TElGOST2001PublicKeyCrypto(CryptoProvider); }
			public override object @new(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) { return new TElGOST2001PublicKeyCrypto(OID, Manager, CryptoProvider); }
			public override object @new(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) { return new TElGOST2001PublicKeyCrypto(Alg, Manager, CryptoProvider); }
			public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) { return new TElGOST2001PublicKeyCrypto(Manager, CryptoProvider); }
			public override object @new() { return new TElGOST2001PublicKeyCrypto(); }
		}
	}

	/// <summary>
	/// Holds SRP key material for the TLS-SRP exchange; SRP neither signs nor encrypts.
	/// </summary>
	public class TElSRPPublicKeyCrypto : TElProviderPublicKeyCrypto
	{
		protected internal override int GetProviderAlgorithm() { return 0; }
		protected internal override bool IsKeyMaterialAccepted(TElPublicKeyMaterial Material) { return Material is TElSRPKeyMaterial; }
		protected internal override bool GetSupportsEncryption() { return false; }
		protected internal override bool GetSupportsSigning() { return false; }

		public TElSRPPublicKeyCrypto() : this((TElCustomCryptoProviderManager)null, null) { }
		public TElSRPPublicKeyCrypto(TElCustomCryptoProvider CryptoProvider) : this((TElCustomCryptoProviderManager)null, CryptoProvider) { }
		public TElSRPPublicKeyCrypto(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : base(Manager, CryptoProvider) { }
	}
}
