/*
 * Signs and verifies data with EdDSA for 32-byte and 57-byte public keys, in plain, context and
 * pre-hashed modes. The constructor takes an OID or an algorithm number, and the OID decides
 * whether pre-hashing starts on. SignInit or VerifyInit checks the key and settings through
 * ValidateKeyAndSettings. When pre-hashing applies to raw input, they also create a hash object.
 * Update calls then either buffer input in FSpool or feed the hash, and SignFinal or VerifyFinal
 * picks the SBEdDSA routine by public key length and mode. The nested MetaClass lets a provider
 * ask about support, name and description and create instances without naming this type.
 */
using System;
using SBUtils;

namespace SBCryptoProvBuiltInPKI
{

	public class TElBuiltInEdDSAPublicKeyCrypto : TElBuiltInPublicKeyCrypto
	{
		
		/// <summary>
		/// Set only by the OID constructor and emptied by Reset. An instance built from an
		/// algorithm number keeps it empty, and then validation accepts either key size.
		/// </summary>
		protected internal byte[] FOID;

		/// <summary>
		/// Collects message bytes, or a hash the caller already computed, across Update calls.
		/// Reset empties it, as does the start of each SignInit and VerifyInit.
		/// </summary>
		protected internal byte[] FSpool;

		/// <summary>
		/// Copy of the signature given to VerifyInit. VerifyFinal checks that it is 64 or 114 bytes
		/// long before verifying.
		/// </summary>
		protected internal byte[] FSignature;

		/// <summary>
		/// Optional context passed to the ctx, Ed448 and pre-hash routines. Validation refuses more
		/// than 255 bytes, and Reset leaves this field unchanged.
		/// </summary>
		protected internal byte[] FContextData;

		/// <summary>
		/// Streaming hash, present only while pre-hashing raw input. SignInit or VerifyInit creates
		/// it, and the final call frees it once the digest is taken; Reset and Destroy also free
		/// it.
		/// </summary>
		protected internal SBCryptoProvBuiltInHash.TElBuiltInHashFunction FHashFunction;

		/// <summary>
		/// Chooses the pre-hashed routines. The OID constructor sets it for the two _PH OIDs, Reset
		/// clears it, and the HashEdDSA property can change it later.
		/// </summary>
		protected internal bool FHashEdDSA;
		
		public bool HashEdDSA 
		{ 
		    get { return FHashEdDSA; } 
		    set { FHashEdDSA = (bool)(value); } 
		}

		public byte[] ContextData 
		{ 
		    get { return FContextData; } 
		    set { FContextData = (byte[])(value); } 
		}

		/// <summary>
		/// Returns the hash algorithm code used for pre-hashing. A _PH OID decides first; otherwise
		/// a 32-byte key gives the same code as the Ed25519 _PH OID and a 57-byte key the same as
		/// the Ed448 one. Any other key length leaves the starting value 32767.
		/// </summary>
		protected internal int GetUsedHashFunction()
		{
			int Result;
			Result = 32767;
			if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_EDDSA_ED25519_PH)) {
				Result = 28934;
			} else if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_EDDSA_ED448_PH)) {
				Result = 28956;
			}
			else 
			{
				// This branch covers an empty OID, or a plain OID with HashEdDSA turned on through
				// the property; the key length then decides.
				int L = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY, null).GetLength();
				if (L == 32) {
					Result = 28934;
				} else if (L == 57) {
					Result = 28956;
				}
			}
			return Result;
		}

		/// <summary>
		/// Throws 88070 when the public key length does not fit the OID and 88077 when the mode
		/// flags do not. Plain OIDs forbid both HashEdDSA and FInputIsHash, while _PH OIDs require
		/// HashEdDSA. For example, an ED448 OID with a 32-byte key fails on length before its flags
		/// are looked at.
		/// </summary>
		protected internal void ValidateKeyAndSettings()
		{
			int L = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY, null).GetLength();
			if (FOID.GetLength() > 0) {
				if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_EDDSA_ED25519)) {
					if (L != 32) {
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
					}
					if (FInputIsHash || FHashEdDSA) {
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88077, "Invalid property value");
					}
				}
				else if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_EDDSA_ED25519_PH)) {
					if (L != 32) {
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
					}
					if (!FHashEdDSA) {
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88077, "Invalid property value");
					}
				}
				else if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_EDDSA_ED448)) {
					if (L != 57) {
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
					}
					if (FInputIsHash || FHashEdDSA) {
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88077, "Invalid property value");
					}
				}
				else if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_EDDSA_ED448_PH)) {
					if (L != 57) {
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
					}
					if (!FHashEdDSA) {
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88077, "Invalid property value");
					}
				}
			}
			else {
				// With no OID, either key size passes, and input marked as a hash is allowed only
				// in pre-hash mode.
				if ((L != 32) && (L != 57)) {
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
				}
				if ((!FHashEdDSA) && FInputIsHash) {
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88077, "Invalid property value");
				}
			}
			// This check runs whatever the OID; an empty context passes.
			if (FContextData.GetLength() > 255) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88077, "Invalid property value");
			}
		}
		
		/// <summary>
		/// EstimateOutputSize also throws for encrypt and decrypt.
		/// </summary>
		protected internal override bool GetSupportsEncryption()
		{
			bool Result;
			Result = false;
			return Result;
		}

		protected internal override bool GetSupportsSigning()
		{
			bool Result;
			Result = true;
			return Result;
		}

		/// <summary>
		/// Only keys whose Algorithm is 29707 are accepted, the value the parameterless constructor
		/// passes. Any other key throws before FKeyMaterial is replaced.
		/// </summary>
		protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material)
		{
			if (Material.Algorithm != 29707) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			FKeyMaterial = Material;
		}

		protected internal static bool IsAlgorithmSupported(int Alg)
		{
			bool Result;
			Result = (Alg == 29707);
			return Result;
		}

		protected internal static bool IsAlgorithmSupported(byte[] OID)
		{
			bool Result;
			// Matches the plain and _PH OID for each of the two curves.
			Result = ((SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_ED25519)) ||
				(SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_ED25519_PH)) ||
				(SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_ED448)) ||
				(SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_ED448_PH)));
			return Result;
		}
		 static protected internal string GetName()
		{
			string Result;
			Result = "EdDSA";
			return Result;
		}

		protected internal static string GetDescription()
		{
			string Result;
			Result = "Implements EdDSA signing functionality";
			return Result;
		}

		protected internal override void WriteToOutput(byte[] Buffer, int Index, int Size)
		{
			// SignFinal passes the finished signature here and then reads FOutput.
			base.WriteToOutput(Buffer, Index, Size);
		}
		
		/// <summary>
		/// The constructors call this first, so the OID constructor sets FOID and FHashEdDSA after
		/// it.
		/// </summary>
		protected internal override void Reset()
		{
			base.Reset();
			SBUtils.__Global.SetLength(ref FSpool, 0);
			FOID = SBUtils.__Global.EmptyArray();
			FInputIsHash = false;
			FHashEdDSA = false;
			if (FHashFunction != null) {
				// FreeAndNil takes an object by reference, so the field goes through a local and
				// the result is written back.
				object HashFunction = FHashFunction;
				SBUtils.__Global.FreeAndNil(ref HashFunction);
				FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)HashFunction;
			}
		}
		
		public TElBuiltInEdDSAPublicKeyCrypto(byte[] OID)
		{
			Reset();
			// FOID is stored before the support check, so an unsupported OID throws 88081 showing
			// the OID in text form.
			FOID = SBUtils.__Global.CloneArray(OID);
			if (!IsAlgorithmSupported(OID)) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(OID));
			}
			// The HashEdDSA property can still change this later; validation then rejects a flag
			// that does not match the OID.
			if ((SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_ED25519_PH)) || (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_ED448_PH))) {
				FHashEdDSA = true;
			}
		}

		/// <summary>
		/// FOID stays empty here, so the curve comes from the key length and pre-hashing stays off
		/// unless HashEdDSA is set.
		/// </summary>
		public TElBuiltInEdDSAPublicKeyCrypto(int Alg)
		{
			Reset();
			if (!IsAlgorithmSupported(Alg)) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", Alg);
			}
		}

		public TElBuiltInEdDSAPublicKeyCrypto() : this(29707)
		{
		}

	    /// <summary>
	    /// Releases the OID, spool and signature arrays and any hash object before the base cleanup
	    /// runs.
	    /// </summary>
	    public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FOID);
			SBUtils.__Global.ReleaseArray(ref FSpool);
			SBUtils.__Global.ReleaseArray(ref FSignature);
			if (FHashFunction != null) {
				object HashFunction = FHashFunction;
				SBUtils.__Global.FreeAndNil(ref HashFunction);
				FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)HashFunction;
			}
			base.Destroy();
		}
		
		public override void SignInit(bool Detached)
		{
			// Signing needs both the public and the secret part of the key.
			if (((FKeyMaterial == null) || (!FKeyMaterial.IsPublic)) || (!FKeyMaterial.IsSecret)) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			SBUtils.__Global.SetLength(ref FSpool, 0);
			ValidateKeyAndSettings();
			// When the input is already a hash, no hash object is made and Update buffers the
			// bytes instead.
			if (HashEdDSA && (!FInputIsHash)) {
				// Use hashing
				FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(GetUsedHashFunction(), FHardwareCryptoUsePolicy, null, null);
			}
		}

	    public override void SignUpdate(byte[] Buffer, int Index, int Size)
		{
			// Input is buffered unless pre-hashing raw data, i.e. when !FHashEdDSA ||
			// FInputIsHash. Chunks of 10 and then 5 bytes leave 15 bytes in FSpool, in call order.
			if ((FHashEdDSA && FInputIsHash) || (!FHashEdDSA)) {				// Append to data
				int Len = FSpool.GetLength();
				SBUtils.__Global.SetLength(ref FSpool, Len + Size);
				SBUtils.__Global.SBMove(Buffer, Index, FSpool, Len, Size);
			}
			else {
				// Hash and cache hash
				FHashFunction.Update(Buffer, Index, Size);
			}
		}

		/// <summary>
		/// FFinished makes the signature get computed once. Calling with Buffer null only reports
		/// the needed Size, so a caller can call again with a buffer and no new signing happens.
		/// </summary>
		public override void SignFinal(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			byte[] HashData = null;
			byte[] PubKey = null;
			byte[] SecKey = null;
			byte[] Ri = null;
			try {
				if (!FFinished) {
					PubKey = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY, null);
					SecKey = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY, null);
					// Both keys must have the same length, and that length, 32 or 57, picks the
					// curve below.
					if (PubKey.GetLength() != SecKey.GetLength()) {
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
					}
					if (!FHashEdDSA) {
						if (PubKey.GetLength() == 32) {
							// Ed25519
							SBUtils.__Global.SetLength(ref Ri, 64);
							// An empty context uses plain Ed25519 and any context uses Ed25519ctx;
							// Ed448 takes the context either way.
							if (FContextData.GetLength() == 0) {
								SBEdDSA.__Global.Ed25519_Sign(FSpool, 0, FSpool.GetLength(), PubKey, SecKey, Ri);
							}
							else {
								SBEdDSA.__Global.Ed25519ctx_Sign(FSpool, 0, FSpool.GetLength(), FContextData, PubKey, SecKey, Ri);
							}
						}
						else if (PubKey.GetLength() == 57) {
							// Ed448
							SBUtils.__Global.SetLength(ref Ri, 114);
							SBEdDSA.__Global.Ed448_Sign(FSpool, 0, FSpool.GetLength(), FContextData, PubKey, SecKey, Ri);
						}
						else {
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
						}
					}
					else {
						// Ph
						if (FInputIsHash) {
							// A hash the caller supplied is taken from the spool as it is.
							SBUtils.__Global.SetLength(ref HashData, FSpool.GetLength());
							SBUtils.__Global.SBMove(FSpool, 0, HashData, 0, HashData.GetLength());
						}
						else {
							// Freeing the hash after taking its digest means another pre-hash
							// operation needs a new SignInit.
							HashData = FHashFunction.Finish();
							object HashFunction = FHashFunction;
							SBUtils.__Global.FreeAndNil(ref HashFunction);
							FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)HashFunction;
						}
						if (PubKey.GetLength() == 32) {
							// Ed25519
							SBUtils.__Global.SetLength(ref Ri, 64);
							SBEdDSA.__Global.Ed25519ph_Sign(HashData, 0, HashData.GetLength(), true, FContextData, PubKey, SecKey, Ri);
						}
						else if (PubKey.GetLength() == 57) {
							// Ed448
							SBUtils.__Global.SetLength(ref Ri, 114);
							SBEdDSA.__Global.Ed448ph_Sign(HashData, 0, HashData.GetLength(), true, FContextData, PubKey, SecKey, Ri);
						}
						else {
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
						}
					}
					if (Ri.GetLength() == 0) {
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Signing failed");
					}
					// FFinished is set only after the output is written, so an exception while
					// signing leaves the operation unfinished.
					WriteToOutput(Ri, 0, Ri.GetLength());
					FFinished = true;
				}
				// In stream mode nothing is copied. Otherwise Size goes in as capacity and comes
				// out as bytes written; for example, an Ed448 signature needs Size of at least
				// 114.
				if (!FOutputIsStream) {
					if (Buffer == null) {
						Size = FOutput.GetLength();
					}
					else {
						if (Size >= FOutput.GetLength()) {
							Size = FOutput.GetLength();
							SBUtils.__Global.SBMove(FOutput, 0, Buffer, StartIndex, Size);
						}
						else {
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
						}
					}
				}
			}
			finally {
				// The finally block releases these local arrays on every path, including the
				// throws above.
				SBUtils.__Global.ReleaseArray(ref PubKey);
				SBUtils.__Global.ReleaseArray(ref SecKey);
				SBUtils.__Global.ReleaseArray(ref Ri);
				SBUtils.__Global.ReleaseArray(ref HashData);
			}
		}

		/// <summary>
		/// Verification needs only the public part of the key. The signature bytes are copied out,
		/// and then hashing is prepared as in SignInit.
		/// </summary>
		public override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
		{
			byte[] Sig = null;
			if ((FKeyMaterial == null) || (!FKeyMaterial.IsPublic)) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			try {
				SBUtils.__Global.SetLength(ref FSpool, 0);
				SBUtils.__Global.SetLength(ref Sig, SigSize);
				SBUtils.__Global.SBMove(Signature, Index, Sig, 0, SigSize);
				int SL = SigSize;
				SBUtils.__Global.SetLength(ref FSignature, SL);
				SBUtils.__Global.SBMove(Sig, 0, FSignature, 0, SL);
				ValidateKeyAndSettings();
				if (HashEdDSA && (!FInputIsHash)) {
					// Use hashing
					FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(GetUsedHashFunction(), FHardwareCryptoUsePolicy, null, null);
				}
			}
			finally {
				SBUtils.__Global.ReleaseArray(ref Sig);
			}
		}
		
		public override void VerifyUpdate(byte[] Buffer, int Index, int Size)
		{
			// Same buffering rule as SignUpdate.
			if ((FHashEdDSA && FInputIsHash) || (!FHashEdDSA)) {				// Append to data
				int Len = FSpool.GetLength();
				SBUtils.__Global.SetLength(ref FSpool, Len + Size);
				SBUtils.__Global.SBMove(Buffer, Index, FSpool, Len, Size);
			}
			else {
				// Hash and cache hash
				FHashFunction.Update(Buffer, Index, Size);
			}
		}

		/// <summary>
		/// Returns 0 when the signature checks out and 1 otherwise. A signature of the wrong length
		/// for the key (not 64 for 32 bytes, not 114 for 57) returns 1 without running the check. A
		/// key of any other length throws 88070.
		/// </summary>
		public override int VerifyFinal()
		{
			int Result = 0;
			byte[] HashData = null;
			byte[] PubKey = null;
			bool Verified;
			try {
				if (!FKeyMaterial.IsPublic) {
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
				}
				PubKey = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY, null);
				Verified = false;
				if (!FHashEdDSA) {
					if (PubKey.GetLength() == 32) {
						// Ed25519
						if (FSignature.GetLength() != 64) {
							Result = 1;
							return Result;
						}
						if (FContextData.GetLength() == 0) {
							Verified = SBEdDSA.__Global.Ed25519_Verify(FSpool, 0, FSpool.GetLength(), PubKey, FSignature);
						}
						else {
							Verified = SBEdDSA.__Global.Ed25519ctx_Verify(FSpool, 0, FSpool.GetLength(), FContextData, PubKey, FSignature);
						}
					}
					else if (PubKey.GetLength() == 57) {
						// Ed448
						if (FSignature.GetLength() != 114) {
							Result = 1;
							return Result;
						}
						Verified = SBEdDSA.__Global.Ed448_Verify(FSpool, 0, FSpool.GetLength(), FContextData, PubKey, FSignature);
					}
					else {
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
					}
				}
				else {
					// Ph
					if (FInputIsHash) {
						SBUtils.__Global.SetLength(ref HashData, FSpool.GetLength());
						SBUtils.__Global.SBMove(FSpool, 0, HashData, 0, HashData.GetLength());
					}
					else {
						// The hash object is freed here as in SignFinal, so verifying again needs
						// a new VerifyInit.
						HashData = FHashFunction.Finish();
						object HashFunction = FHashFunction;
						SBUtils.__Global.FreeAndNil(ref HashFunction);
						FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)HashFunction;
					}
					if (PubKey.GetLength() == 32) {
						// Ed25519
						if (FSignature.GetLength() != 64) {
							Result = 1;
							return Result;
						}
						Verified = SBEdDSA.__Global.Ed25519ph_Verify(HashData, 0, HashData.GetLength(), true, FContextData, PubKey, FSignature);
					}
					else if (PubKey.GetLength() == 57) {
						// Ed448
						if (FSignature.GetLength() != 114) {
							Result = 1;
							return Result;
						}
						Verified = SBEdDSA.__Global.Ed448ph_Verify(HashData, 0, HashData.GetLength(), true, FContextData, PubKey, FSignature);
					}
					else {
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
					}
				}
				if (Verified) {
					Result = 0;
				}
				else {
					Result = 1;
				}
			}
			finally {
				SBUtils.__Global.ReleaseArray(ref PubKey);
				SBUtils.__Global.ReleaseArray(ref HashData);
			}
			return Result;
		}

		/// <summary>
		/// Returns 0 for verify, since no output is produced, and throws for encrypt and decrypt.
		/// For signing, the size comes from the secret key length: 32 gives 64 and 57 gives 114.
		/// </summary>
		public override long EstimateOutputSize(byte[] InBuffer, long InIndex, long InSize, TSBBuiltInPublicKeyOperation Operation)
		{
			long Result;
			int L;
			if ((Operation == TSBBuiltInPublicKeyOperation.pkoEncrypt) || (Operation == TSBBuiltInPublicKeyOperation.pkoDecrypt)) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
			}
			if (Operation == TSBBuiltInPublicKeyOperation.pkoVerify) {
				Result = 0;
				return Result;
			}
			if ((Operation == TSBBuiltInPublicKeyOperation.pkoSign) && (!FKeyMaterial.IsSecret)) {
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			// The secret key length is read here, unlike the public key length used in SignFinal;
			// SignFinal requires the two to be equal.
			L = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY, null).GetLength();
			if (L == 32) {
				Result = 64;
			}
			else if (L == 57) {
				Result = 114;
			}
			else 
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			return Result;
		}

		public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass()
		{
			return TElBuiltInEdDSAPublicKeyCrypto.MetaClass.Instance;
		}
		
		/// <summary>
		/// A single class object that hands queries to the static members and builds instances.
		/// Instance is created once in the static constructor, and the protected constructor keeps
		/// others from making more.
		/// </summary>
		public class MetaClass : TElBuiltInPublicKeyCrypto.MetaClass
		{
            public static readonly TElBuiltInEdDSAPublicKeyCrypto.MetaClass Instance;
			
			protected MetaClass()
			{
				
			}
			
			static MetaClass()
			{
				Instance = new TElBuiltInEdDSAPublicKeyCrypto.MetaClass();
			}
			
			public override Type ActualType()
			{
				return typeof(TElBuiltInEdDSAPublicKeyCrypto);
			}
			
			protected internal override bool IsAlgorithmSupported(int Alg)
			{
				return TElBuiltInEdDSAPublicKeyCrypto.IsAlgorithmSupported(Alg);
			}

			protected internal override bool IsAlgorithmSupported(byte[] OID)
			{
				return TElBuiltInEdDSAPublicKeyCrypto.IsAlgorithmSupported(OID);
			}

			protected internal override string GetName()
			{
				return TElBuiltInEdDSAPublicKeyCrypto.GetName();
			}

			protected internal override string GetDescription()
			{
				return TElBuiltInEdDSAPublicKeyCrypto.GetDescription();
			}

			public override object @new(byte[] OID)
			{
				return new TElBuiltInEdDSAPublicKeyCrypto(OID);
			}
			
			public override object @new(int Alg)
			{
				return new TElBuiltInEdDSAPublicKeyCrypto(Alg);
			}
			
			public override object @new()
			{
				return new TElBuiltInEdDSAPublicKeyCrypto();
			}
		}
	}
}
