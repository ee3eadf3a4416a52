/*
 * Performs DSA signing and verification by handing the work to a crypto provider chosen per
 * operation, and converts DSA signatures between separate R and S values and an encoded form. A
 * caller runs SignInit or VerifyInit, then any number of SignUpdate or VerifyUpdate calls, then
 * SignFinal or VerifyFinal. The Init step stores the provider context in FContext, every later
 * step uses it, and the Final step releases it. Output produced along the way is gathered in
 * FSpool, which Init empties and Final writes out in one piece. The nested MetaClass singleton
 * answers which algorithm numbers and OIDs are accepted and builds new instances.
 */
using System;
using SBPublicKeyCrypto;
using SBConstants;
using SBSharedMemory;
using SBTypes;
using SBUtils;
using SBStrUtils;
using SBCryptoProv;
using SBASN1Tree;
using SBX509;
using SBDSA;
using SBCustomCertStorage;
using SBAlgorithmIdentifier;
namespace SBPublicKeyCrypto
{
	[PopulateAsyncMethodsAttribute(true)]
public partial class TElDSAPublicKeyCrypto : TElPublicKeyCrypto
	{
	/// <summary>
	/// Algorithm OID this instance was built for; the constructors throw when it is not accepted or
	/// stays empty, and Destroy releases it.
	/// </summary>
	protected internal byte[] FOID;
	/// <summary>
	/// Output gathered from the provider between Init and Final; each Update appends to it and
	/// Final passes the whole array to WriteToOutput.
	/// </summary>
	protected internal byte[] FSpool;
	/// <summary>
	/// Opens a signing context. The key material must be DSA key material that holds the secret
	/// key, or EElPublicKeyCryptoError is thrown before any provider is asked. Detached picks
	/// pkoSignDetached instead of pkoSign when choosing a provider.
	/// </summary>
	protected internal override void SignInit(bool Detached)
	{
		TElCPParameters Params = new TElCPParameters();
		try
		{
			if (!((FKeyMaterial as TElDSAKeyMaterial) != null))
				throw new EElPublicKeyCryptoError("Bad key material");
			if (!FKeyMaterial.SecretKey)
				throw new EElPublicKeyCryptoError("Bad key material");
			// Clears leftovers from an earlier operation so that Final writes only this run's
			// output.
			SBUtils.__Global.SetLength(ref FSpool, 0);
			// Params is filled before provider selection, so the chosen provider sees the hash
			// algorithm as well as the base properties.
			AdjustContextProps(Params);
			TSBPublicKeyOperation Operation = TSBPublicKeyOperation.pkoSign;
			if (Detached)
				Operation = TSBPublicKeyOperation.pkoSignDetached;
			FContext = GetSuitableCryptoProvider(Operation, 0x7402, Params)
				.SignInit(0x7402, FKeyMaterial.FCryptoKey, Detached, Params, null, null);
		}
		finally
		{
			{
				// Params is freed whether or not a check or the provider call throws; by this
				// point the provider has already received it.
				object tmp = Params;
				SBUtils.__Global.FreeAndNil(ref tmp);
				Params = (TElCPParameters)tmp;
			}
		}
	}

	/// <summary>
	/// Feeds a chunk to the signing context in two calls. The first passes an empty buffer with
	/// OutSize 0 so the provider reports how much output it needs; the second writes into FSpool
	/// after its current end. For example, with 10 spooled bytes and a reported need of 20, FSpool
	/// grows to 30; if 15 bytes are written it is cut back to 25.
	/// </summary>
	protected internal override void SignUpdate(byte[] Buffer, int Index, int Size)
	{
		int SpoolLen, OutSize;
		byte[] dummy = null;
		TElCustomCryptoProvider Provider = FContext.CryptoProvider;
		OutSize = 0;
		Provider.SignUpdate(FContext, Buffer, Index, Size, ref dummy, 0, ref OutSize, null, null, null);
		{
			var tmp = FSpool;
			if (tmp != null)
			{
				SpoolLen = tmp.Length;
			}
			else
			{
				SpoolLen = 0;
			}
		}
		SBUtils.__Global.SetLength(ref FSpool, SpoolLen + OutSize);
		Provider.SignUpdate(FContext, Buffer, Index, Size, ref FSpool, SpoolLen, ref OutSize, null, null, null);
		// Trims FSpool to the bytes actually written, which can be fewer than the space reserved.
		SBUtils.__Global.SetLength(ref FSpool, SpoolLen + OutSize);
	}

	/// <summary>
	/// Collects the remaining output with the same size-then-write pair of calls that SignUpdate
	/// uses. It then writes all of FSpool to the output and releases the context, so a new SignInit
	/// is needed before signing again.
	/// </summary>
	protected internal override void SignFinal()
	{
		int SpoolLen, OutSize;
		byte[] dummy = null;
		TSBProgressFunc progrFunc = null;
		if (FWorkingThread != null)
			progrFunc = (FWorkingThread as TElPublicKeyCryptoWorkingThread).ProgressHandler;
		TElCustomCryptoProvider Provider = FContext.CryptoProvider;
		OutSize = 0;
		Provider.SignFinal(FContext, ref dummy, 0, ref OutSize, null, null, null);
		{
			var tmp = FSpool;
			if (tmp != null)
			{
				SpoolLen = tmp.Length;
			}
			else
			{
				SpoolLen = 0;
			}
		}
		SBUtils.__Global.SetLength(ref FSpool, SpoolLen + OutSize);
		Provider.SignFinal(FContext, ref FSpool, SpoolLen, ref OutSize, null, null, null);
		SBUtils.__Global.SetLength(ref FSpool, SpoolLen + OutSize);
		WriteToOutput(FSpool, 0, 
			(FSpool == null) ? 0 : FSpool.Length);
		// The provider is read from FContext before the context is passed by ref for release.
		FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
	}

	/// <summary>
	/// Opens a verification context for the SigSize signature bytes that start at Index. The key
	/// material must be DSA key material with a public key. Detached selects pkoVerifyDetached for
	/// the provider choice.
	/// </summary>
	protected internal override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
	{
		TElCPParameters Params = new TElCPParameters();
		try
		{
			if (!((FKeyMaterial as TElDSAKeyMaterial) != null))
				throw new EElPublicKeyCryptoError("Bad key material");
			if (!FKeyMaterial.PublicKey)
				throw new EElPublicKeyCryptoError("Bad key material");
			SBUtils.__Global.SetLength(ref FSpool, 0);
			AdjustContextProps(Params);
			TSBPublicKeyOperation Operation = TSBPublicKeyOperation.pkoVerify;
			if (Detached)
				Operation = TSBPublicKeyOperation.pkoVerifyDetached;
			FContext = GetSuitableCryptoProvider(Operation, 0x7402, Params)
				.VerifyInit(0x7402, FKeyMaterial.FCryptoKey, Signature, Index, SigSize, Params, null, null);
		}
		finally
		{
			{
				object tmp = Params;
				SBUtils.__Global.FreeAndNil(ref tmp);
				Params = (TElCPParameters)tmp;
			}
		}
	}

	/// <summary>
	/// Uses the same size-query-then-write pattern as SignUpdate and appends any verification
	/// output to FSpool.
	/// </summary>
	protected internal override void VerifyUpdate(byte[] Buffer, int Index, int Size)
	{
		int SpoolLen, OutSize;
		byte[] dummy = null;
		TElCustomCryptoProvider Provider = FContext.CryptoProvider;
		OutSize = 0;
		Provider.VerifyUpdate(FContext, Buffer, Index, Size, ref dummy, 0, ref OutSize, null, null, null);
		{
			var tmp = FSpool;
			if (tmp != null)
			{
				SpoolLen = tmp.Length;
			}
			else
			{
				SpoolLen = 0;
			}
		}
		SBUtils.__Global.SetLength(ref FSpool, SpoolLen + OutSize);
		Provider.VerifyUpdate(FContext, Buffer, Index, Size, ref FSpool, SpoolLen, ref OutSize, null, null, null);
		SBUtils.__Global.SetLength(ref FSpool, SpoolLen + OutSize);
	}

	/// <summary>
	/// Finishes verification, turns the provider's integer code into a result, writes any spooled
	/// output and releases the context.
	/// </summary>
	protected internal override TSBPublicKeyVerificationResult VerifyFinal()
	{
		TSBPublicKeyVerificationResult result = default(TSBPublicKeyVerificationResult);
		int l, SpoolLen, OutSize;
		byte[] dummy = null;
		TSBProgressFunc progrFunc = null;
		if (FWorkingThread != null)
			progrFunc = (FWorkingThread as TElPublicKeyCryptoWorkingThread).ProgressHandler;
		TElCustomCryptoProvider Provider = FContext.CryptoProvider;
		OutSize = 0;
		Provider.VerifyFinal(FContext, ref dummy, 0, ref OutSize, null, null, null);
		{
			var tmp = FSpool;
			if (tmp != null)
			{
				SpoolLen = tmp.Length;
			}
			else
			{
				SpoolLen = 0;
			}
		}
		SBUtils.__Global.SetLength(ref FSpool, SpoolLen + OutSize);
		l = Provider.VerifyFinal(FContext, ref FSpool, SpoolLen, ref OutSize, null, null, null);
		// Code 0 means success, 1 an invalid signature and 2 a missing key; any other value,
		// including a negative one, becomes pkvrFailure.
		switch(l)
		{
			case 0:
				result = TSBPublicKeyVerificationResult.pkvrSuccess;
				break;
			case 1:
				result = TSBPublicKeyVerificationResult.pkvrInvalidSignature;
				break;
			case 2:
				result = TSBPublicKeyVerificationResult.pkvrKeyNotFound;
				break;
			default:
				result = TSBPublicKeyVerificationResult.pkvrFailure;
				break;
		}
		// FSpool is trimmed only after the final call, once the result code has been read.
		SBUtils.__Global.SetLength(ref FSpool, SpoolLen + OutSize);
		WriteToOutput(FSpool, 0, 
			(FSpool == null) ? 0 : FSpool.Length);
		FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
		return result;
	}

	/// <summary>
	/// Static forwarders to the MetaClass singleton, which in turn calls the
	/// DoIsAlgorithmSupported, DoGetName and DoGetDescription methods below.
	/// </summary>
	protected internal static bool IsAlgorithmSupported(int Alg)
	{
		return TElDSAPublicKeyCrypto.MetaClass.Instance.IsAlgorithmSupported(Alg);
	}

	protected internal static bool IsAlgorithmSupported(byte[] OID)
	{
		return TElDSAPublicKeyCrypto.MetaClass.Instance.IsAlgorithmSupported(OID);
	}

	protected internal static string GetName()
	{
		return TElDSAPublicKeyCrypto.MetaClass.Instance.GetName();
	}

	protected internal static string GetDescription()
	{
		return TElDSAPublicKeyCrypto.MetaClass.Instance.GetDescription();
	}

	/// <summary>
	/// Restores binary input and output encodings and treats input as data to be processed rather
	/// than as a precomputed hash.
	/// </summary>
	protected internal void Reset()
	{
		FInputIsHash = false;
		FInputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
		FOutputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
	}

	/// <summary>
	/// Adds the OID of the current HashAlgorithm as the hash property, after the base class has
	/// filled in its own properties.
	/// </summary>
	protected internal override void AdjustContextProps(TElCPParameters Params)
	{
		base.AdjustContextProps(Params);
		Params.Add(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, SBConstants.__Global.GetOIDByAlgorithm(HashAlgorithm), 0);
	}

	/// <summary>
	/// This class only signs and verifies, so encryption is reported as unsupported.
	/// </summary>
	protected internal override bool GetSupportsEncryption()
	{
		bool result = default(bool);
		result = false;
		return result;
	}

	protected internal override bool GetSupportsSigning()
	{
		bool result = default(bool);
		result = true;
		return result;
	}

	/// <summary>
	/// While FBusy is set, the call returns silently and the current key material stays in place.
	/// Otherwise, anything but TElDSAKeyMaterial is rejected.
	/// </summary>
	protected internal override void SetKeyMaterial(TElPublicKeyMaterial Material)
	{
		if (FBusy)
			return;
		if (!((Material as TElDSAKeyMaterial) != null))
			throw new EElPublicKeyCryptoError("Bad key material");
		FKeyMaterial = Material;
	}

	public TElDSAPublicKeyCrypto(byte[] OID, TElCustomCryptoProvider CryptoProvider = null) : this(OID, null, CryptoProvider)
	{
	}

	public TElDSAPublicKeyCrypto(int Alg, TElCustomCryptoProvider CryptoProvider = null) : this(Alg, null, CryptoProvider)
	{
	}

	/// <summary>
	/// The chained constructor runs first, so the 0x7101 set here replaces any hash algorithm
	/// derived from SB_OID_DSA.
	/// </summary>
	public TElDSAPublicKeyCrypto(TElCustomCryptoProvider CryptoProvider) : this(SBConstants.__Global.SB_OID_DSA, CryptoProvider)
	{
	FHashAlg = 0x7101;
	}

	/// <summary>
	/// Rejects OIDs that DoIsAlgorithmSupported does not list, then takes the hash algorithm tied
	/// to the signature algorithm. When that lookup returns 0x7FFF, FHashAlg keeps its earlier
	/// value.
	/// </summary>
	public TElDSAPublicKeyCrypto(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : base(Manager, CryptoProvider)
	{
		FOID = OID;
		if (!TElDSAPublicKeyCrypto.MetaClass.Instance.IsAlgorithmSupported(OID))
			throw new EElPublicKeyCryptoError(String.Format("Unsupported algorithm: {0}", SBStrUtils.__Global.OIDToStr(OID)));
		int alg = SBConstants.__Global.GetAlgorithmByOID(OID, false);
		int HashAlg = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(alg);
		if (HashAlg != 0x7FFF)
			FHashAlg = HashAlg;
	}

	/// <summary>
	/// Turns an algorithm number into an OID, trying the public-key table first and the signature
	/// table when that yields nothing. An unsupported number leaves FOID empty, which makes the
	/// constructor throw, though FHashAlg has already been updated by then.
	/// </summary>
	public TElDSAPublicKeyCrypto(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : base(Manager, CryptoProvider)
	{
	FOID = SBUtils.__Global.EmptyArray();
	if (TElDSAPublicKeyCrypto.MetaClass.Instance.IsAlgorithmSupported(Alg))
	{
		FOID = SBConstants.__Global.GetOIDByPKAlgorithm(Alg);
		if (FOID == null || FOID.Length == 0)
			FOID = SBConstants.__Global.GetOIDBySigAlgorithm(Alg);
	}

	int HashAlg = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(Alg);
	if (HashAlg != 0x7FFF)
		FHashAlg = HashAlg;
	if (SBUtils.__Global.CompareContent(FOID, SBUtils.__Global.EmptyArray()))
	{
		throw new EElPublicKeyCryptoError(String.Format("Unsupported algorithm: {0}", Alg));
	}

	}

	/// <summary>
	/// As in the provider-only constructor, 0x7101 is assigned after the chained constructor and
	/// overrides its hash choice.
	/// </summary>
	public TElDSAPublicKeyCrypto(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : this(SBConstants.__Global.SB_OID_DSA, Manager, CryptoProvider)
	{
	FHashAlg = 0x7101;
	}

	public override void Destroy()
	{
		SBUtils.__Global.ReleaseArrays(ref FOID, ref FSpool);
		base.Destroy();
	}

	/// <summary>
	/// Copies the signature hash algorithm out of a DSA algorithm identifier; any other identifier
	/// type raises EElPublicKeyCryptoError.
	/// </summary>
	public override void LoadParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
	{
		TElDSAPublicKeyCrypto _this = this;
		if ((AlgorithmIdentifier as TElDSAAlgorithmIdentifier) != null)
			_this.HashAlgorithm = AlgorithmIdentifier.SignatureHashAlgorithm;
		else
			throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
	}

	/// <summary>
	/// Only checks the identifier type; no values are written into it.
	/// </summary>
	public override void SaveParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
	{
		if ((AlgorithmIdentifier as TElDSAAlgorithmIdentifier) == null)
			throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
	}

	/// <summary>
	/// Encodes R and S into one signature through SBDSA, working in a temporary buffer sized by the
	/// caller's SigSize. Sig is written only if the encoding fits, but SigSize always returns the
	/// encoded length, so the caller can retry with more room. With SigSize 40 and a 46-byte
	/// encoding, Sig is left untouched and SigSize becomes 46.
	/// </summary>
	public void EncodeSignature(byte[] R, int RIndex, int RSize, byte[] S, int SIndex, int SSize, ref byte[] Sig, int SigIndex, ref int SigSize)
	{
		byte[] BR, BS, TempSig;
		int EnSigSize;
		TempSig = null;
		BR = SBStrUtils.__Global.Copy(R, RIndex, RSize);
		BS = SBStrUtils.__Global.Copy(S, SIndex, SSize);
		SBUtils.__Global.SetLength(ref TempSig, SigSize);
		EnSigSize = SigSize;
		SBDSA.__Global.EncodeSignature(BR, BS, ref TempSig, ref EnSigSize);
		if (EnSigSize <= SigSize)
			SBUtils.__Global.SBMove(TempSig, 0, Sig, SigIndex, EnSigSize);
		SigSize = EnSigSize;
		SBUtils.__Global.ReleaseArrays(ref BR, ref BS, ref TempSig);
	}

	/// <summary>
	/// Splits an encoded signature into R and S, using temporary buffers sized by RSize and SSize.
	/// The two parts are copied only if each fits in its buffer. RSize and SSize always come back
	/// as the decoded lengths, so a buffer that is too small shows up as a returned size larger
	/// than the one passed in.
	/// </summary>
	public void DecodeSignature(byte[] Sig, int SigIndex, int SigSize, ref byte[] R, int RIndex, ref int RSize, ref byte[] S, int SIndex, ref int SSize)
	{
		byte[] TempSig, BR, BS;
		int DecRSize, DecSSize;
		TempSig = null;
		BR = null;
		BS = null;
		TempSig = SBStrUtils.__Global.Copy(Sig, SigIndex, SigSize);
		SBUtils.__Global.SetLength(ref BR, RSize);
		SBUtils.__Global.SetLength(ref BS, SSize);
		DecRSize = RSize;
		DecSSize = SSize;
		SBDSA.__Global.DecodeSignature(TempSig, ref BR, ref DecRSize, ref BS, ref DecSSize);
		if ((DecRSize <= RSize) && (DecSSize <= SSize))
		{
			SBUtils.__Global.SBMove(BR, 0, R, RIndex, DecRSize);
			SBUtils.__Global.SBMove(BS, 0, S, SIndex, DecSSize);
		}
		RSize = DecRSize;
		SSize = DecSSize;
		SBUtils.__Global.ReleaseArrays(ref TempSig, ref BR, ref BS);
	}



	public override TElPublicKeyCrypto.MetaClass GetMetaClass()
	{
		return TElDSAPublicKeyCrypto.MetaClass.Instance;
	}


		/// <summary>
		/// Accepts exactly nine algorithm numbers: the eight listed values and 0x7402.
		/// </summary>
		protected internal static bool DoIsAlgorithmSupported(TElPublicKeyCrypto.MetaClass Meta, int Alg)
		{
			bool result;
			result = Alg == 4 || Alg == 5 || Alg == 34 || Alg == 35 || Alg == 60 || Alg == 61 || Alg == 86 || Alg == 87 || Alg == 0x7402;
			return result;
		}

		/// <summary>
		/// True when the OID equals one of the eight listed DSA OIDs; the double negation reduces
		/// to a plain OR.
		/// </summary>
		protected internal static bool DoIsAlgorithmSupported(TElPublicKeyCrypto.MetaClass Meta, byte[] OID)
		{
			bool result;
			result = !((SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_SHA1) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_SHA224) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_SHA256) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_SHA3_224_INT) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_SHA3_256_INT) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_BLAKE2S_224_INT) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_BLAKE2S_256_INT)) == false);
			return result;
		}

		protected internal static string DoGetName(TElPublicKeyCrypto.MetaClass Meta)
		{
			string result;
			result = "DSA";
			return result;
		}

		protected internal static string DoGetDescription(TElPublicKeyCrypto.MetaClass Meta)
		{
			string result;
			result = "Implements DSA signing functionality";
			return result;
		}
	public class MetaClass : TElPublicKeyCrypto.MetaClass
	{
		public static readonly TElDSAPublicKeyCrypto.MetaClass Instance;
		protected MetaClass() : base()
		{
		}
		static MetaClass()
		{
			TElDSAPublicKeyCrypto.MetaClass.Instance = new MetaClass();
		}

		public override Type ActualType()
		{
			return typeof(TElDSAPublicKeyCrypto);
		}
		protected internal override bool IsAlgorithmSupported(int Alg)
		{
			return TElDSAPublicKeyCrypto.DoIsAlgorithmSupported(this, Alg);
		}

		protected internal override bool IsAlgorithmSupported(byte[] OID)
		{
			return TElDSAPublicKeyCrypto.DoIsAlgorithmSupported(this, OID);
		}

		protected internal override string GetName()
		{
			return TElDSAPublicKeyCrypto.DoGetName(this);
		}

		protected internal override string GetDescription()
		{
			return TElDSAPublicKeyCrypto.DoGetDescription(this);
		}

		public override object @new(byte[] OID, TElCustomCryptoProvider CryptoProvider)
		{

		return new TElDSAPublicKeyCrypto(OID, CryptoProvider);
		}

		public override object @new(int Alg, TElCustomCryptoProvider CryptoProvider)
		{

		return new TElDSAPublicKeyCrypto(Alg, CryptoProvider);
		}

		public override object @new(TElCustomCryptoProvider CryptoProvider)
		{

		return new TElDSAPublicKeyCrypto(CryptoProvider);
		}

		public override object @new(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
		{

		return new TElDSAPublicKeyCrypto(OID, Manager, CryptoProvider);
		}

		public override object @new(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
		{

		return new TElDSAPublicKeyCrypto(Alg, Manager, CryptoProvider);
		}

		public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
		{

		return new TElDSAPublicKeyCrypto(Manager, CryptoProvider);
		}

		public override object @new()
		{

		return new TElDSAPublicKeyCrypto();
		}

	}
	}
}
