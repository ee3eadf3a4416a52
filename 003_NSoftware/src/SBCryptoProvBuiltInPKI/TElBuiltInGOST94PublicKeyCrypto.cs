/*
 * Implements GOST R 34.10-94 digital signatures on top of the built-in public-key crypto base
 * class; it supports signing and verification, not encryption. A nested MetaClass singleton
 * answers class-level queries such as supported algorithm, name and description, and creates
 * instances. Only the integer algorithm id 29700 is accepted; any OID is rejected. The calls run
 * in order: SignInit or VerifyInit, then any number of Update calls, then SignFinal or
 * VerifyFinal. Update either collects the input bytes as an already-computed digest in FSpool or
 * feeds them to a hash object created at Init. Final reads the digest, reverses its byte order,
 * loads the big-integer key values and signs or verifies.
 */
namespace SBCryptoProvBuiltInPKI
{
	using System;
	using SBUtils = SBUtils;
	using SBCryptoProvBuiltInHash = SBCryptoProvBuiltInHash;
	using SBConstants = SBConstants;
	using SBMath = SBMath;
	using SBStrUtils = SBStrUtils;
	using SBGOST341094 = SBGOST341094;
	using SBCryptoProv = SBCryptoProv;
	using SBCryptoProvBuiltIn = SBCryptoProvBuiltIn;

	/// <summary>
	/// Class TElBuiltInGOST94PublicKeyCrypto
	/// </summary>
	public class TElBuiltInGOST94PublicKeyCrypto : TElBuiltInPublicKeyCrypto
	{
		public new class MetaClass : TElBuiltInPublicKeyCrypto.MetaClass
		{
			protected MetaClass() : base()
			{
			}
			/// <summary>
			/// Created once by the static constructor. The outer class's static
			/// IsAlgorithmSupported, GetName and GetDescription pass this instance to the same Do*
			/// helpers.
			/// </summary>
			public static readonly TElBuiltInGOST94PublicKeyCrypto.MetaClass Instance;


			static MetaClass()
			{
				Instance = (MetaClass) new TElBuiltInGOST94PublicKeyCrypto.MetaClass();
			}
			public override System.Type ActualType()
			{
				System.Type result = default(System.Type);
				result = typeof(TElBuiltInGOST94PublicKeyCrypto);
				return result;
			}
			protected internal override bool IsAlgorithmSupported(int Alg)
			{
				bool result = default(bool);
				result = SBCryptoProvBuiltInPKI.TElBuiltInGOST94PublicKeyCrypto.DoIsAlgorithmSupported(this, Alg);
				return result;
			}
			protected internal override bool IsAlgorithmSupported(byte[] OID)
			{
				bool result = default(bool);
				result = SBCryptoProvBuiltInPKI.TElBuiltInGOST94PublicKeyCrypto.DoIsAlgorithmSupported(this, OID);
				return result;
			}
			protected internal override string GetName()
			{
				string result = default(string);
				result = SBCryptoProvBuiltInPKI.TElBuiltInGOST94PublicKeyCrypto.DoGetName(this);
				return result;
			}
			protected internal override string GetDescription()
			{
				string result = default(string);
				result = SBCryptoProvBuiltInPKI.TElBuiltInGOST94PublicKeyCrypto.DoGetDescription(this);
				return result;
			}
			/// <summary>
			/// DoIsAlgorithmSupported returns false for every OID, so this overload always ends in
			/// the constructor throwing error 88081.
			/// </summary>
			public override object @new(byte[] OID)
			{
				object result = default(object);
				result = new SBCryptoProvBuiltInPKI.TElBuiltInGOST94PublicKeyCrypto(OID);
				return result;
			}
			public override object @new(int Alg)
			{
				object result = default(object);
				result = new SBCryptoProvBuiltInPKI.TElBuiltInGOST94PublicKeyCrypto(Alg);
				return result;
			}
			public override object @new()
			{
				object result = default(object);
				result = new SBCryptoProvBuiltInPKI.TElBuiltInGOST94PublicKeyCrypto();
				return result;
			}
		}

		/// <summary>
		/// Variable FSpool
		/// </summary>
		private byte[] FSpool;
		/// <summary>
		/// Variable FHashFunction
		/// </summary>
		private SBCryptoProvBuiltInHash.TElBuiltInHashFunction FHashFunction;
		/// <summary>
		/// Variable FSignature
		/// </summary>
		private byte[] FSignature;
		/// <summary>
		/// Hash algorithm id passed to TElBuiltInHashFunction when input is raw data rather than a
		/// digest. Constructors and Reset set it to 28940. The setter affects only hash objects
		/// created by later SignInit or VerifyInit calls, because the hash object is built there.
		/// </summary>
		private int FHashAlgorithm;
		/// <summary>
		/// Procedure Param_to_PLInt
		/// </summary>
		/// <param name='PropID'>
		/// Parameter PropID
		/// </param>
		/// <param name='Res'>
		/// Parameter Res
		/// </param>
		protected internal void Param_to_PLInt(byte[] PropID, ref SBMath.TLInt Res)
		{
			// Reads key property PropID as bytes, with an empty array as the default when the
			// property is absent, and converts them into the big integer Res. The temporary byte
			// array is then released.
			TElBuiltInGOST94PublicKeyCrypto Self;
			byte[] v;
			Self = this;
			v = Self.KeyMaterial.GetKeyProp(PropID, SBUtils.__Global.EmptyArray());
			SBUtils.__Global.PointerToLInt(ref Res, v);
			SBUtils.__Global.ReleaseArray(ref v);
		}
		/// <summary>
		/// Method GetSupportsEncryption
		/// </summary>
		/// <returns>
		/// Return value is bool
		/// </returns>
		protected internal override bool GetSupportsEncryption()
		{
			bool result = default(bool);
			// Returns false because this class offers only signature operations.
			result = false;
			return result;
		}
		/// <summary>
		/// Method GetSupportsSigning
		/// </summary>
		/// <returns>
		/// Return value is bool
		/// </returns>
		protected internal override bool GetSupportsSigning()
		{
			bool result = default(bool);
			result = true;
			return result;
		}
		/// <summary>
		/// Procedure SetKeyMaterial
		/// </summary>
		/// <param name='Material'>
		/// Parameter Material
		/// </param>
		protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material)
		{
			// Rejects any key whose Algorithm is not 29700 with error 88070 before storing it. A
			// key of another algorithm therefore never reaches SignFinal or VerifyFinal.
			if (Material.Algorithm != 29700)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			FKeyMaterial = Material;
		}
		/// <summary>
		/// Method IsAlgorithmSupported
		/// </summary>
		/// <param name='Alg'>
		/// Parameter Alg
		/// </param>
		/// <returns>
		/// Return value is bool
		/// </returns>
		protected internal static bool IsAlgorithmSupported(int Alg)
		{
			return DoIsAlgorithmSupported(TElBuiltInGOST94PublicKeyCrypto.MetaClass.Instance, Alg);
		}
		/// <summary>
		/// Method IsAlgorithmSupported
		/// </summary>
		/// <param name='OID'>
		/// Parameter OID
		/// </param>
		/// <returns>
		/// Return value is bool
		/// </returns>
		protected internal static bool IsAlgorithmSupported(byte[] OID)
		{
			return DoIsAlgorithmSupported(TElBuiltInGOST94PublicKeyCrypto.MetaClass.Instance, OID);
		}
		/// <summary>
		/// Method GetName
		/// </summary>
		/// <returns>
		/// Return value is string
		/// </returns>
		protected internal static string GetName()
		{
			string result = default(string);
			result = DoGetName(TElBuiltInGOST94PublicKeyCrypto.MetaClass.Instance);
			return result;
		}
		/// <summary>
		/// Method GetDescription
		/// </summary>
		/// <returns>
		/// Return value is string
		/// </returns>
		protected internal static string GetDescription()
		{
			string result = default(string);
			result = DoGetDescription(TElBuiltInGOST94PublicKeyCrypto.MetaClass.Instance);
			return result;
		}
		/// <summary>
		/// Procedure WriteToOutput
		/// </summary>
		/// <param name='Buffer'>
		/// Parameter Buffer
		/// </param>
		/// <param name='Index'>
		/// Parameter Index
		/// </param>
		/// <param name='Size'>
		/// Parameter Size
		/// </param>
		protected internal override void WriteToOutput(byte[] Buffer, int Index, int Size)
		{
			// Adds nothing to the base behaviour. SignFinal uses it to append the finished
			// signature.
			base.WriteToOutput(Buffer, Index, Size);
		}
		/// <summary>
		/// Procedure Reset
		/// </summary>
		protected internal override void Reset()
		{
			base.Reset();
			// After the base reset, input is treated as a precomputed digest, so Update calls
			// collect bytes in FSpool instead of hashing them. The hash id returns to 28940. To
			// hash raw data, the input-is-hash flag must be cleared after Reset and before
			// SignInit or VerifyInit.
			FInputIsHash = true;
			FHashAlgorithm = 28940;
		}
		/// <summary>
		/// Constructor Constructor
		/// </summary>
		/// <param name='OID'>
		/// Parameter OID
		/// </param>
		public TElBuiltInGOST94PublicKeyCrypto(byte[] OID)
		{
			// Because DoIsAlgorithmSupported rejects every OID, this constructor always throws
			// 88081 and shows the OID as text in the message.
			if (!TElBuiltInGOST94PublicKeyCrypto.MetaClass.Instance.IsAlgorithmSupported(OID))
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(OID));
			}
			FHashAlgorithm = 28940;
		}
		/// <summary>
		/// Constructor Constructor
		/// </summary>
		/// <param name='Alg'>
		/// Parameter Alg
		/// </param>
		public TElBuiltInGOST94PublicKeyCrypto(int Alg)
		{
			// Only 29700 passes. For example, new TElBuiltInGOST94PublicKeyCrypto(29701) throws
			// 88081, and the parameterless constructor passes 29700.
			if (!TElBuiltInGOST94PublicKeyCrypto.MetaClass.Instance.IsAlgorithmSupported(Alg))
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", Alg);
			}
			FHashAlgorithm = 28940;
		}
		/// <summary>
		/// Constructor Constructor
		/// </summary>
		
		public TElBuiltInGOST94PublicKeyCrypto() : this(29700)
		{
		}
		/// <summary>
		/// Procedure Destroy
		/// </summary>
		public override void Destroy()
		{
			object tmp;
			// Releases the collected digest bytes and the stored signature. It frees a hash object
			// that is still pending because Final was never reached, then lets the base class
			// clean up.
			SBUtils.__Global.ReleaseArray(ref FSpool);
			SBUtils.__Global.ReleaseArray(ref FSignature);
			if (FHashFunction != null)
			{
				tmp = FHashFunction;
				SBUtils.__Global.FreeAndNil(ref tmp);
				FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction) tmp;
			}
			base.Destroy();
		}
		/// <summary>
		/// Procedure SignInit
		/// </summary>
		/// <param name='Detached'>
		/// Parameter Detached
		/// </param>
		public override void SignInit(bool Detached)
		{
			object tmp;
			SBCryptoProv.TElCPParameters Params;
			// SignInit checks only that a key is present. The private value X is read later, in
			// SignFinal.
			if (FKeyMaterial == null)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			// Empties the spool so bytes from an earlier operation are not mixed into this digest.
			SBUtils.__Global.SetLength(ref FSpool, 0);
			if (!FInputIsHash)
			{
				Params = new SBCryptoProv.TElCPParameters();
				try
				{
					// The hash is configured with the key's digest parameter set, so the GOST R
					// 34.11-94 digest uses the same parameters as the key. Params is freed in the
					// finally block right after the hash object is constructed.
					Params.Add(SBCryptoProv.__Global.SB_CTXPROP_GOSTR3411_1994_PARAMSET, (FKeyMaterial as SBCryptoProvBuiltInPKI.TElBuiltInGOST341094CryptoKey).FDigestParamSet, 0);
					FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(FHashAlgorithm, FHardwareCryptoUsePolicy, Params, null);
				}
				finally
				{
					tmp = Params;
					SBUtils.__Global.FreeAndNil(ref tmp);
					Params = (SBCryptoProv.TElCPParameters) tmp;
				}
			}
		}
		/// <summary>
		/// Procedure SignUpdate
		/// </summary>
		/// <param name='Buffer'>
		/// Parameter Buffer
		/// </param>
		/// <param name='Index'>
		/// Parameter Index
		/// </param>
		/// <param name='Size'>
		/// Parameter Size
		/// </param>
		public override void SignUpdate(byte[] Buffer, int Index, int Size)
		{
			int StartIndex;
			if (FInputIsHash)
			{
				// Appends to the spool and treats a null spool as length 0. For example, a 16-byte
				// spool plus Size 16 grows to 32 bytes, with the new bytes at offsets 16 to 31.
				StartIndex = (FSpool != null ? (FSpool).Length : 0);
				SBUtils.__Global.SetLength(ref FSpool, StartIndex + Size);
				SBUtils.__Global.SBMove(Buffer, Index, FSpool, StartIndex, Size);
			}
			else
			{
				// Needs the hash object that SignInit created when the input-is-hash flag was
				// false.
				FHashFunction.Update(Buffer, Index, Size);
			}
		}
		/// <summary>
		/// Procedure SignFinal
		/// </summary>
		/// <param name='Buffer'>
		/// Parameter Buffer
		/// </param>
		/// <param name='StartIndex'>
		/// Parameter StartIndex
		/// </param>
		/// <param name='Size'>
		/// Parameter Size
		/// </param>
		public override void SignFinal(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			TElBuiltInGOST94PublicKeyCrypto Self;
			object tmp;
			int Sz;
			byte[] Hash = default(byte[]);
			byte[] SigBuf = default(byte[]);
			SBMath.TLInt p;
			SBMath.TLInt q;
			SBMath.TLInt A;
			SBMath.TLInt u;
			Self = this;
			Hash = null;
			SigBuf = null;
			try
			{
				SBUtils.__Global.SetLength(ref SigBuf, 0);
				// FFinished is set only after signing succeeds. A second SignFinal call therefore
				// skips signing and only copies the existing output again, which suits a size
				// query followed by a real call.
				if (!FFinished)
				{
					if (FInputIsHash)
					{
						// Copies the spool into a separate array, because Hash is released in the
						// finally block and FSpool must stay intact.
						SBUtils.__Global.SetLength(ref Hash, (FSpool != null ? (FSpool).Length : 0));
						SBUtils.__Global.SBMove(FSpool, 0, Hash, 0, (FSpool != null ? (FSpool).Length : 0));
					}
					else
					{
						// The hash object is finished and freed at once, so each SignInit starts
						// with a fresh one.
						Hash = FHashFunction.Finish();
						tmp = FHashFunction;
						SBUtils.__Global.FreeAndNil(ref tmp);
						FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction) tmp;
					}
					// The digest byte order is reversed before signing. VerifyFinal applies the
					// same reversal, so signing and verification see the digest in the same order.
					Hash = SBUtils.__Global.ChangeByteOrder(Hash);
					SBMath.__Global.LCreate(out p);
					SBMath.__Global.LCreate(out q);
					SBMath.__Global.LCreate(out A);
					SBMath.__Global.LCreate(out u);
					try
					{
						// Loads the domain values p, q and A and the private value X into u. A
						// missing property becomes an empty array before the conversion.
						Self.Param_to_PLInt(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P, ref p);
						Self.Param_to_PLInt(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q, ref q);
						Self.Param_to_PLInt(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A, ref A);
						Self.Param_to_PLInt(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X, ref u);
						SigBuf = SBGOST341094.TElGOSTSigner.Sign(Hash, p, q, A, u);
						Sz = (SigBuf != null ? (SigBuf).Length : 0);
						// The signature is appended through WriteToOutput, which goes to FOutput
						// or to the output stream as the base class decides.
						WriteToOutput(SigBuf, 0, Sz);
					}
					finally
					{
						// The big integers are destroyed even when Sign or a property read throws.
						SBMath.__Global.LDestroy(ref p);
						SBMath.__Global.LDestroy(ref q);
						SBMath.__Global.LDestroy(ref A);
						SBMath.__Global.LDestroy(ref u);
					}
					FFinished = true;
				}
				// This applies only when output is not a stream. A null Buffer is a size query
				// that sets Size to the length of FOutput. Otherwise Size must be at least that
				// length: with a 64-byte FOutput, Size 100 copies 64 bytes and sets Size to 64,
				// while Size 40 throws 88080.
				if (!FOutputIsStream)
				{
					if (Buffer == null)
					{
						Size = (FOutput != null ? (FOutput).Length : 0);
					}
					else
					{
						if (Size >= (FOutput != null ? (FOutput).Length : 0))
						{
							Size = (FOutput != null ? (FOutput).Length : 0);
							SBUtils.__Global.SBMove(FOutput, 0, Buffer, StartIndex, Size);
						}
						else
						{
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
						}
					}
				}
			}
			finally
			{
				// Releases the temporary digest and signature arrays on every path, including
				// failures.
				SBUtils.__Global.ReleaseArrays(ref Hash, ref SigBuf);
			}
		}
		/// <summary>
		/// Procedure VerifyInit
		/// </summary>
		/// <param name='Detached'>
		/// Parameter Detached
		/// </param>
		/// <param name='Signature'>
		/// Parameter Signature
		/// </param>
		/// <param name='Index'>
		/// Parameter Index
		/// </param>
		/// <param name='SigSize'>
		/// Parameter SigSize
		/// </param>
		public override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
		{
			object tmp;
			SBCryptoProv.TElCPParameters Params;
			if (FKeyMaterial == null)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			// Verification requires the key's public part, because VerifyFinal reads Y.
			if (!FKeyMaterial.IsPublic)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			SBUtils.__Global.SetLength(ref FSpool, 0);
			// Copies SigSize bytes starting at Index into FSignature, so the caller may reuse its
			// buffer before VerifyFinal.
			SBUtils.__Global.SetLength(ref FSignature, SigSize);
			SBUtils.__Global.SBMove(Signature, Index, FSignature, 0, SigSize);
			if (!FInputIsHash)
			{
				Params = new SBCryptoProv.TElCPParameters();
				try
				{
					// Uses the same digest parameter set setup as SignInit, so both operations
					// hash data the same way.
					Params.Add(SBCryptoProv.__Global.SB_CTXPROP_GOSTR3411_1994_PARAMSET, (FKeyMaterial as SBCryptoProvBuiltInPKI.TElBuiltInGOST341094CryptoKey).FDigestParamSet, 0);
					FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(FHashAlgorithm, FHardwareCryptoUsePolicy, Params, null);
				}
				finally
				{
					tmp = Params;
					SBUtils.__Global.FreeAndNil(ref tmp);
					Params = (SBCryptoProv.TElCPParameters) tmp;
				}
			}
		}
		/// <summary>
		/// Procedure VerifyUpdate
		/// </summary>
		/// <param name='Buffer'>
		/// Parameter Buffer
		/// </param>
		/// <param name='Index'>
		/// Parameter Index
		/// </param>
		/// <param name='Size'>
		/// Parameter Size
		/// </param>
		public override void VerifyUpdate(byte[] Buffer, int Index, int Size)
		{
			int StartIndex;
			if (FInputIsHash)
			{
				// Collects the digest bytes the same way SignUpdate does.
				StartIndex = (FSpool != null ? (FSpool).Length : 0);
				SBUtils.__Global.SetLength(ref FSpool, StartIndex + Size);
				SBUtils.__Global.SBMove(Buffer, Index, FSpool, StartIndex, Size);
			}
			else
			{
				FHashFunction.Update(Buffer, Index, Size);
			}
		}
		/// <summary>
		/// Method VerifyFinal
		/// </summary>
		/// <returns>
		/// Return value is Integer
		/// </returns>
		public override int VerifyFinal()
		{
			int result = default(int);
			TElBuiltInGOST94PublicKeyCrypto Self;
			object tmp;
			byte[] Hash = default(byte[]);
			SBMath.TLInt p;
			SBMath.TLInt q;
			SBMath.TLInt A;
			SBMath.TLInt y;
			Self = this;
			Hash = null;
			try
			{
				// Unlike SignFinal, there is no FFinished guard here. A hashing VerifyFinal needs
				// a hash object from a new VerifyInit on each call, because it is freed below.
				if (!FInputIsHash)
				{
					Hash = FHashFunction.Finish();
					tmp = FHashFunction;
					SBUtils.__Global.FreeAndNil(ref tmp);
					FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction) tmp;
				}
				else
				{
					SBUtils.__Global.SetLength(ref Hash, (FSpool != null ? (FSpool).Length : 0));
					SBUtils.__Global.SBMove(FSpool, 0, Hash, 0, (FSpool != null ? (FSpool).Length : 0));
				}
				// Applies the same byte reversal as SignFinal, so a signature made by this class
				// is checked against the same integer.
				Hash = SBUtils.__Global.ChangeByteOrder(Hash);
				SBMath.__Global.LCreate(out p);
				SBMath.__Global.LCreate(out q);
				SBMath.__Global.LCreate(out A);
				SBMath.__Global.LCreate(out y);
				try
				{
					Self.Param_to_PLInt(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P, ref p);
					Self.Param_to_PLInt(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q, ref q);
					Self.Param_to_PLInt(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A, ref A);
					// Loads the public value Y in place of the private X used for signing.
					Self.Param_to_PLInt(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y, ref y);
					// Returns 0 when the signature matches and 1 when it does not. Exceptions from
					// Verify or the property reads propagate to the caller.
					if (SBGOST341094.TElGOSTSigner.Verify(Hash, FSignature, p, q, A, y))
					{
						result = 0;
					}
					else
					{
						result = 1;
					}
				}
				finally
				{
					SBMath.__Global.LDestroy(ref p);
					SBMath.__Global.LDestroy(ref q);
					SBMath.__Global.LDestroy(ref A);
					SBMath.__Global.LDestroy(ref y);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Hash);
			}
			return result;
		}
		/// <summary>
		/// Method EstimateOutputSize
		/// </summary>
		/// <param name='InBuffer'>
		/// Parameter InBuffer
		/// </param>
		/// <param name='InIndex'>
		/// Parameter InIndex
		/// </param>
		/// <param name='InSize'>
		/// Parameter InSize
		/// </param>
		/// <param name='Operation'>
		/// Parameter Operation
		/// </param>
		/// <returns>
		/// Return value is Int64
		/// </returns>
		public override long EstimateOutputSize(byte[] InBuffer, long InIndex, long InSize, SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation Operation)
		{
			long result = default(long);
			TElBuiltInGOST94PublicKeyCrypto Self;
			int ks;
			Self = this;
			// Unlike SetKeyMaterial, this reads KeyMaterial without a null check and requires
			// algorithm 29700.
			if (Self.KeyMaterial.Algorithm != 29700)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			// Converts the key size from bits to bytes, for example 1024 bits >> 3 gives 128. Sign
			// and Unwrap return this value; Decrypt, Verify, Wrap and any unlisted value give 0.
			ks = Self.KeyMaterial.Bits >> 3;
			if (Operation == SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.okDecrypt)
			{
				result = 0;
			}
			else if (Operation == SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.okSign)
			{
				result = ks;
			}
			else if (Operation == SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.okUnwrap)
			{
				result = ks;
			}
			else if (Operation == SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.okVerify)
			{
				result = 0;
			}
			else if (Operation == SBCryptoProvBuiltInPKI.TSBBuiltInPublicKeyOperation.okWrap)
			{
				result = 0;
			}
			return result;
		}
		/// <summary>
		/// Property HashAlgorithm
		/// </summary>
		public int HashAlgorithm
		{
			// Reads FHashAlgorithm. A value set through this property is used only by the next
			// SignInit or VerifyInit.
			get
			{
				int result = default(int);
				result = FHashAlgorithm;
				return result;
			}
			set
			{
				FHashAlgorithm = value;
			}
		}
		public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass()
		{
			return TElBuiltInGOST94PublicKeyCrypto.MetaClass.Instance;
		}
		/// <summary>
		/// Meta is ignored, and only the integer id 29700 is reported as supported.
		/// </summary>
		protected internal static bool DoIsAlgorithmSupported(TElBuiltInPublicKeyCrypto.MetaClass Meta, int Alg)
		{
			bool result = false;
			result = Alg == 29700;
			return result;
		}
		/// <summary>
		/// Returns false for every OID, including null or empty input.
		/// </summary>
		protected internal static bool DoIsAlgorithmSupported(TElBuiltInPublicKeyCrypto.MetaClass Meta, byte[] OID)
		{
			bool result = false;
			result = false;
			return result;
		}
		protected internal static string DoGetName(TElBuiltInPublicKeyCrypto.MetaClass Meta)
		{
			string result = default(string);
			result = "GOST3410_94";
			return result;
		}
		protected internal static string DoGetDescription(TElBuiltInPublicKeyCrypto.MetaClass Meta)
		{
			string result = default(string);
			result = "Implements GOST 34.10-94 signing functions";
			return result;
		}
	}
}
