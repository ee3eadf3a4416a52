/*
 * Wraps an elliptic-curve key held by a crypto provider as key material. Almost every accessor
 * reads or writes a named property on FCryptoKey, converting integers and booleans to and from
 * byte buffers, so the key object, not this class, holds the curve parameters, points and secret.
 * Only the SpecifiedCurve and ImplicitCurve flags live in fields here. LoadParameters copies curve
 * settings from an algorithm identifier into the key through the public properties, and
 * SaveParameters writes them back out; the field type decides whether P or the M/K1–K4 set
 * travels. Equals, Matches, Assign and Clone compare or copy whole keys, and the setters and
 * Generate do nothing while FBusy is set.
 */
using System;
using SBUtils;
using SBMath;
using SBCryptoProv;

namespace SBPublicKeyCrypto
{
	/*
	 * EC public/private key pair
	 */
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElECKeyMaterial : TElPublicKeyMaterial
	{
		/// <summary>
		/// These two flags are kept in this object rather than in the key, so only Assign,
		/// LoadParameters and the property setters change them; SaveParameters reads them to set
		/// the identifier's flags.
		/// </summary>
		protected internal bool FSpecifiedCurve;
		protected internal bool FImplicitCurve;

        /// <summary>
        /// Bits is ignored: the key is generated through FCryptoKey.Generate with 0 and null
        /// arguments, so no curve choice is made here, and Generate always passes 0 anyway.
        /// </summary>
        protected internal override void InternalGenerate(int Bits)
		{
			FCryptoKey.Generate(0, null, null, null);
		}
		
		protected internal override bool GetValid()
		{
			bool Result = FCryptoKey.IsValid;
			return Result;
		}

        protected internal override int GetBits()
		{
			int Result = FCryptoKey.Bits;
			return Result;
		}
		
		/// <summary>
		/// Reads the field-bit-count key property and turns the buffer into an integer with
		/// GetIntegerPropFromBuffer, passing 0 as its second argument; the other integer getters
		/// below follow the same pattern with their own property.
		/// </summary>
		protected internal int GetFieldBits()
		{
			int Result = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(
				FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_BITS, null), 
				0);
				
			return Result;
		}

		/// <summary>
		/// The key stores the hash as an OID buffer; GetAlgorithmByOID turns it back into an
		/// algorithm constant, and SetHashAlgorithm does the reverse with GetOIDByHashAlgorithm.
		/// </summary>
		protected internal int GetHashAlgorithm()
		{
			int Result = SBConstants.__Global.GetAlgorithmByOID(
				FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM, null), 
				false);
				
			return Result;
		}

		/// <summary>
		/// Picks a digest from the bit length of the order N, not from the field size. Example: a
		/// 256-bit N fails the &lt;224 and &lt;256 tests and passes &lt;384, giving SHA-256; a
		/// 255-bit N gives SHA-224.
		/// </summary>
		protected internal int GetRecommendedHashAlgorithm()
		{
            int BitCount;
			// With N null or empty there is no bit count, so 32767 is returned instead of any of
			// the digest constants below.
			if (N != null && N.Length > 0)
				BitCount = SBUtils.__Global.BufferBitCount(N, 0, N.Length);
			else
				return 32767;

			if (BitCount < 224)
				return SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
			else if (BitCount < 256)
				return SBConstants.__Global.SB_ALGORITHM_DGST_SHA224;
			else if (BitCount < 384)
				return SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
			else if (BitCount < 512)
				return SBConstants.__Global.SB_ALGORITHM_DGST_SHA384;
			else
				return SBConstants.__Global.SB_ALGORITHM_DGST_SHA512;
		}

		/// <summary>
		/// Like every setter in this class, this returns silently while FBusy is set, leaving the
		/// key unchanged and raising no error.
		/// </summary>
		protected internal void SetHashAlgorithm(int Value)
		{
			if (FBusy)
				return;
			
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM, 
				SBConstants.__Global.GetOIDByHashAlgorithm(Value));
		}

		protected internal byte[] GetA()
		{
			byte[] Result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A, null);
			return Result;
		}

        protected internal void SetA(byte[] Value)
		{
			if (FBusy)
				return;
			
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A, Value);
		}

        protected internal byte[] GetB()
		{
			byte[] Result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B, null);
			return Result;
		}

        protected internal void SetB(byte[] Value)
		{
			if (FBusy)
				return;
			
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B, Value);
		}

        protected internal byte[] GetP()
		{
			byte[] Result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P, null);
			return Result;
		}
		
		protected internal void SetP(byte[] Value)
		{
			if (FBusy)
				return;
				
			// Storing P also writes field type 24577, the value that LoadParameters,
			// SaveParameters and Equals test before using P, so setting P alone puts the key on
			// that branch.
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT, 
				SBCryptoProvUtils.__Global.GetBufferFromInteger(24577));
				
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P, Value);
		}

        protected internal byte[] GetN()
		{
			byte[] Result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
			return Result;
		}

        protected internal void SetN(byte[] Value)
		{
			if (FBusy)
				return;
				
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N, Value);
		}

        /// <summary>
        /// H is held in the key as an integer buffer, unlike the other curve parameters, which are
        /// raw byte arrays.
        /// </summary>
        protected internal int GetH()
		{
			int Result = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(
				FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_H, null), 
				0);			
				
			return Result;
		}

        protected internal void SetH(int Value)
		{
			if (FBusy)
				return;
				
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_H, 
				SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
		}

        protected internal byte[] GetX()
		{
			byte[] Result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X, null);
			return Result;
		}
		
		protected internal void SetX(byte[] Value)
		{
			if (FBusy)
				return;
			
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X, Value);
		}

        protected internal byte[] GetY()
		{
			byte[] Result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y, null);
			return Result;
		}

        protected internal void SetY(byte[] Value)
		{
			if (FBusy)
				return;
			
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y, Value);
		}

        protected internal byte[] GetQX()
		{
			byte[] Result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null);
			return Result;
		}
		
		protected internal void SetQX(byte[] Value)
		{
			if (FBusy)
				return;
			
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX, Value);
		}

        protected internal byte[] GetQY()
		{
			byte[] Result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null);
			return Result;
		}

        protected internal void SetQY(byte[] Value)
		{
			if (FBusy)
				return;
			
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY, Value);
		}

        /// <summary>
        /// Q is a key property separate from QX and QY; nothing in this class derives one from the
        /// others.
        /// </summary>
        protected internal byte[] GetQ()
		{
			byte[] Result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
			return Result;
		}

        protected internal void SetQ(byte[] Value)
		{
			if (FBusy)
				return;
			
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, Value);
		}

        /// <summary>
        /// D is the secret value. Equals never reads it directly and leaves secret comparison to
        /// CryptoKey.Equals.
        /// </summary>
        protected internal byte[] GetD()
		{
			byte[] Result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
			return Result;
		}
		
		protected internal void SetD(byte[] Value)
		{
			if (FBusy)
				return;
			
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, Value);
		}

        protected internal byte[] GetBase()
		{
			byte[] Result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_BP, null);
			return Result;
		}
	
		protected internal void SetBase(byte[] Value)
		{
			if (FBusy)
				return;
			
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_BP, Value);
		}

		/// <summary>
		/// Curve is an integer key property distinct from CurveOID; LoadParameters, SaveParameters
		/// and Equals use only CurveOID.
		/// </summary>
		protected internal int GetCurve()
		{
			int Result = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(
				FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, null), 
				0);			
				
			return Result;
		}

		protected internal void SetCurve(int Value)
		{
			if (FBusy)
				return;
				
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, 
				SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
		}

        protected internal byte[] GetCurveOID()
		{
			byte[] Result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, null);
			return Result;
		}

        protected internal void SetCurveOID(byte[] Value)
		{
			if (FBusy)
				return;
			
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, Value);
		}

        protected internal byte[] GetSeed()
		{
			byte[] Result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_SEED, null);
			return Result;
		}

        protected internal void SetSeed(byte[] Value)
		{
			if (FBusy)
				return;
			
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_SEED, Value);
		}

		/// <summary>
		/// Read-only: there is no SetField, so this reports whatever the key holds.
		/// </summary>
		protected internal int GetField()
		{
			int Result = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(
				FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT, null), 
				0);			
				
			return Result;
		}

		protected internal int GetFieldType()
		{
			int Result = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(
				FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT, null), 
				0);			
				
			return Result;
		}

		protected internal void SetFieldType(int Value)
		{
			if (FBusy)
				return;
				
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT, 
				SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
		}

		/// <summary>
		/// M and K1–K4 are used only when FieldType is 24578; LoadParameters and SaveParameters
		/// move all five together.
		/// </summary>
		protected internal int GetM()
		{
			int Result = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(
				FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_M, null), 
				0);			
				
			return Result;
		}

		protected internal void SetM(int Value)
		{
			if (FBusy)
				return;
				
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_M, 
				SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
		}

		protected internal int GetK1()
		{
			int Result = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(
				FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_K1, null), 
				0);			
				
			return Result;
		}

		protected internal void SetK1(int Value)
		{
			if (FBusy)
				return;
				
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_K1, 
				SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
		}

		protected internal int GetK2()
		{
			int Result = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(
				FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_K2, null), 
				0);			
				
			return Result;
		}

		protected internal void SetK2(int Value)
		{
			if (FBusy)
				return;
				
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_K2, 
				SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
		}

		protected internal int GetK3()
		{
			int Result = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(
				FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_K3, null), 
				0);			
				
			return Result;
		}

		protected internal void SetK3(int Value)
		{
			if (FBusy)
				return;
				
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_K3, 
				SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
		}

		protected internal int GetK4()
		{
			int Result = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(
				FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_K4, null), 
				0);			
				
			return Result;
		}

		protected internal void SetK4(int Value)
		{
			if (FBusy)
				return;
				
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_K4, 
				SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
		}

		/// <summary>
		/// Boolean properties are stored as buffers and decoded with GetBoolFromBuffer, passing
		/// false as its second argument; HybridPoints and RawPoints work the same way.
		/// </summary>
		protected internal bool GetCompressPoints()
		{
			bool Result = SBCryptoProvUtils.__Global.GetBoolFromBuffer(
				FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_COMPRESS_POINTS, null), false);
				
			return Result;
		}

		protected internal void SetCompressPoints(bool Value)
		{
			if (FBusy)
				return;
				
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_COMPRESS_POINTS, 
				SBCryptoProvUtils.__Global.GetBufferFromBool(Value));
		}

		protected internal bool GetHybridPoints()
		{
			bool Result = SBCryptoProvUtils.__Global.GetBoolFromBuffer(
				FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_HYBRID_POINTS, null), false);
				
			return Result;
		}

		protected internal void SetHybridPoints(bool Value)
		{
			if (FBusy)
				return;
				
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_HYBRID_POINTS, 
				SBCryptoProvUtils.__Global.GetBufferFromBool(Value));
		}
		
		protected internal bool GetRawPoints()
		{
			bool Result = SBCryptoProvUtils.__Global.GetBoolFromBuffer(
				FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_RAW_POINT_FORMAT, null), false);
				
			return Result;
		}

		protected internal void SetRawPoints(bool Value)
		{
			if (FBusy)
				return;
				
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_RAW_POINT_FORMAT, 
				SBCryptoProvUtils.__Global.GetBufferFromBool(Value));
		}

		/// <summary>
		/// Treats null as length 0, so the length checks in Equals and ExportPublicKey need no
		/// separate null tests. For two null buffers the lengths match and CompareMem is called
		/// with length 0.
		/// </summary>
		private static int BufferLength(byte[] Buffer)
		{
			return Buffer != null ? Buffer.Length : 0;
		}

		public TElECKeyMaterial() : this((TElCustomCryptoProvider)null)
		{
		}

		/// <summary>
		/// Creates a fresh key through FProvider, which the base constructor sets, using
		/// CreateKey(29701, 0, null), and starts with both curve flags cleared.
		/// </summary>
		public TElECKeyMaterial(TElCustomCryptoProvider Prov) : base(Prov)
		{
			FCryptoKey = FProvider.CreateKey(29701, 0, null);
			
			FSpecifiedCurve = false;
			FImplicitCurve = false;
		}

		public TElECKeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) : base(Manager, Prov)
		{
			FCryptoKey = FProvider.CreateKey(29701, 0, null);
			
			FSpecifiedCurve = false;
			FImplicitCurve = false;
		}

		/// <summary>
		/// Adopts an existing key instead of creating one. When Prov is null the key's own
		/// CryptoProvider is used, so Key must not be null in that case.
		/// </summary>
		public TElECKeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov)
		{
			if (Prov == null)
				Prov = Key.CryptoProvider;
			
			FCryptoKey = Key;
			FProvider = Prov;
			
			FSpecifiedCurve = false;
			FImplicitCurve = false;
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// Rejects any other key material type before touching its own key. It then releases the
		/// current key through FProvider, takes a clone of the source key made by the source's
		/// provider, and copies the flags, provider and provider manager, so afterwards this object
		/// uses the source's provider.
		/// </summary>
		public override void Assign(SBCustomCrypto.TElKeyMaterial Source)
		{
			if (!(Source is TElECKeyMaterial))
				throw new EElPublicKeyCryptoError("Invalid key material type");
			
			FProvider.ReleaseKey(ref FCryptoKey);
			FCryptoKey = ((TElECKeyMaterial)Source).FCryptoKey.CryptoProvider.
				CloneKey(((TElECKeyMaterial)Source).FCryptoKey);
			
			FSpecifiedCurve = ((TElECKeyMaterial)Source).SpecifiedCurve;
			FImplicitCurve = ((TElECKeyMaterial)Source).ImplicitCurve;
			
			FProvider = ((TElECKeyMaterial)Source).FProvider;
			FProviderManager = ((TElECKeyMaterial)Source).FProviderManager;
		}

		/// <summary>
		/// Does nothing while FBusy is set; otherwise delegates to InternalGenerate with 0 bits.
		/// </summary>
		public virtual void Generate()
		{
			if (FBusy)
				return;

			InternalGenerate(0);
		}
		
		/// <summary>
		/// Branches on the identifier type. An ECDSA identifier carries only the hash algorithm, a
		/// general EC identifier carries the curve form and parameters, and an identifier whose
		/// Algorithm is 24 is cast to TElGOST3410AlgorithmIdentifier and supplies only the curve
		/// OID. Anything else throws.
		/// </summary>
		public override void LoadParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (AlgorithmIdentifier is SBAlgorithmIdentifier.TElECDSAAlgorithmIdentifier)
			{
				HashAlgorithm = ((SBAlgorithmIdentifier.TElECDSAAlgorithmIdentifier)
					AlgorithmIdentifier).HashAlgorithm;
			}
			else if (AlgorithmIdentifier is SBAlgorithmIdentifier.TElECAlgorithmIdentifier)
			{
				SBAlgorithmIdentifier.TElECAlgorithmIdentifier AI = 
					(SBAlgorithmIdentifier.TElECAlgorithmIdentifier)AlgorithmIdentifier;
					
				// Both flags are cleared first so a value from an earlier load cannot survive; at
				// most one of them is set again below.
				ImplicitCurve = false;
				SpecifiedCurve = false;
				
				HashAlgorithm = AI.HashAlgorithm;
				
				// ImplicitCurve wins if the identifier sets both. An implicit curve copies no
				// parameters, and with neither flag set the curve is named only by its OID.
				if (AI.ImplicitCurve)
					ImplicitCurve = true;
				else if (AI.SpecifiedCurve)
				{
					SpecifiedCurve = true;
					CompressPoints = AI.CompressPoints;
					HybridPoints = AI.HybridPoints;
					// FieldType is stored before P, and SetP writes 24577 again, so on that branch
					// the field type ends up the same either way. Any value other than 24577 or
					// 24578 throws after the point flags and field type have already been written
					// to the key.
					FieldType = AI.FieldType;
					if (AI.FieldType == 24577)
						P = AI.P;
					else if (AI.FieldType == 24578)
					{
						M = AI.M;
						K1 = AI.K1;
						K2 = AI.K2;
						K3 = AI.K3;
						K4 = AI.K4;
					}
					else
						throw new EElPublicKeyCryptoError("Invalid key parameters");
					
					// These shared parameters are written for both field types. Like every setter
					// call here they are dropped while FBusy is set, though the two curve flags
					// above are not.
					N = AI.N;
					H = AI.H;
					A = AI.A;
					B = AI.B;
					
					Base = AI.Base;
					Seed = AI.Seed;
				}
				else
					CurveOID = AI.Curve;
			}
			else if (AlgorithmIdentifier.Algorithm == 24)
			{
				CurveOID = 
					((SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier)AlgorithmIdentifier).
						PublicKeyParamSet;
			}
			else
				throw new EElPublicKeyCryptoError("Invalid key parameters");
		}

		/// <summary>
		/// Works in the opposite direction to LoadParameters. For an ECDSA identifier only the hash
		/// is written, and only when its Algorithm is 16, using RecommendedHashAlgorithm (derived
		/// from N) rather than the stored HashAlgorithm.
		/// </summary>
		public override void SaveParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (AlgorithmIdentifier is SBAlgorithmIdentifier.TElECDSAAlgorithmIdentifier)
			{
				if (AlgorithmIdentifier.Algorithm == 16)
					((SBAlgorithmIdentifier.TElECDSAAlgorithmIdentifier)AlgorithmIdentifier).HashAlgorithm = 
						RecommendedHashAlgorithm;
			}
			else if (AlgorithmIdentifier is SBAlgorithmIdentifier.TElECAlgorithmIdentifier)
			{
				SBAlgorithmIdentifier.TElECAlgorithmIdentifier AI = 
					(SBAlgorithmIdentifier.TElECAlgorithmIdentifier)AlgorithmIdentifier;
					
				// Point flags and field type are written first, so if FieldType is neither 24577
				// nor 24578 the identifier already has those three values changed when the
				// exception is raised.
				AI.CompressPoints = CompressPoints;
				AI.HybridPoints = HybridPoints;
				AI.FieldType = FieldType;
				
				if (FieldType == 24577)
					AI.P = P;
				else if (FieldType == 24578)
				{
					AI.M = M;
					AI.K1 = K1;
					AI.K2 = K2;
					AI.K3 = K3;
					AI.K4 = K4;
				}
				else			
					throw new EElPublicKeyCryptoError("Invalid key parameters");
				
				// Unlike LoadParameters, every parameter, CurveOID, X and Y included, is copied
				// whatever the curve form; the flags written next tell the reader which ones
				// apply.
				AI.Curve = CurveOID;
				AI.Base = Base;
				AI.X = X;
				AI.Y = Y;
				AI.A = A;
				AI.B = B;
				AI.N = N;
				AI.H = H;
				AI.Seed = Seed;
				
				// ImplicitCurve takes precedence over SpecifiedCurve, matching LoadParameters, and
				// the two identifier flags are always written as a pair so the identifier never
				// ends with both set.
				if (ImplicitCurve)
				{
					AI.ImplicitCurve = true;
					AI.SpecifiedCurve = false;
				}
				else if (SpecifiedCurve)
				{
					AI.SpecifiedCurve = true;
					AI.ImplicitCurve = false;
				}
				else
				{
					AI.ImplicitCurve = false;
					AI.SpecifiedCurve = false;
				}
				
				AI.HashAlgorithm = HashAlgorithm;
			}
			else			
				throw new EElPublicKeyCryptoError("Invalid key parameters");
		}
		
		/// <summary>
		/// Passes the slice to ImportSecret with a null parameter argument, leaving all format
		/// handling to the key.
		/// </summary>
		public override void LoadSecret(byte[] Buffer, int Index, int Size)
		{
			FCryptoKey.ImportSecret(Buffer, Index, Size, null);
		}
		
		public override void LoadPublic(byte[] Buffer, int Index, int Size)
		{
			FCryptoKey.ImportPublic(Buffer, Index, Size, null);
		}
		
		/// <summary>
		/// Copies each coordinate slice into a new array of exactly the given size and stores them
		/// as QX and QY. Unlike the QX and QY property setters, this does not check FBusy.
		/// </summary>
		public void ImportPublicKey(byte[] QX, int QXIndex, int QXSize, 
			byte[] QY, int QYIndex, int QYSize)
		{
			byte[] BinaryStringQX = null;
			byte[] BinaryStringQY = null;
			
			SBUtils.__Global.SetLength(ref BinaryStringQX, QXSize);
			SBUtils.__Global.SetLength(ref BinaryStringQY, QYSize);
			
			SBUtils.__Global.SBMove(QX, QXIndex, BinaryStringQX, 0, QXSize);
			SBUtils.__Global.SBMove(QY, QYIndex, BinaryStringQY, 0, QYSize);
			
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX, BinaryStringQX);
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY, BinaryStringQY);
			
			SBUtils.__Global.ReleaseArrays(ref BinaryStringQX, ref BinaryStringQY);
		}

		/// <summary>
		/// QXSize and QYSize come in as the room available and always go out as the key's actual
		/// lengths. If either coordinate does not fit, nothing is copied, so a caller compares the
		/// returned sizes with what it passed. Example: passing 32 for both when QX is 33 bytes
		/// returns 33 and the QY length, with no data written.
		/// </summary>
		public void ExportPublicKey(ref byte[] QX, int QXIndex, ref int QXSize, 
			ref byte[] QY, int QYIndex, ref int QYSize)
		{
			byte[] BinaryStringQX = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null);
			byte[] BinaryStringQY = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null);
			
			if (BufferLength(BinaryStringQX) > QXSize || BufferLength(BinaryStringQY) > QYSize)
			{
				QXSize = BufferLength(BinaryStringQX);
				QYSize = BufferLength(BinaryStringQY);
				return;
			}
			else
			{
				QXSize = BufferLength(BinaryStringQX);
				QYSize = BufferLength(BinaryStringQY);
				SBUtils.__Global.SBMove(BinaryStringQX, 0, QX, QXIndex, QXSize);
				SBUtils.__Global.SBMove(BinaryStringQY, 0, QY, QYIndex, QYSize);
			}
			
			SBUtils.__Global.ReleaseArrays(ref BinaryStringQX, ref BinaryStringQY);
		}
		
		/// <summary>
		/// Size is passed by reference to ExportPublic, so the key reports the exported length back
		/// through it.
		/// </summary>
		public override void SavePublic(ref byte[] Buffer, int Index, ref int Size)
		{
			FCryptoKey.ExportPublic(ref Buffer, Index, ref Size, null);
		}

		public override void SaveSecret(ref byte[] Buffer, int Index, ref int Size)
		{
			FCryptoKey.ExportSecret(ref Buffer, Index, ref Size, null);
		}
		
		/// <summary>
		/// Builds a new instance on the same provider, then Assign replaces the key that
		/// constructor created with a clone of this key and copies the flags and provider manager.
		/// </summary>
		public override SBCustomCrypto.TElKeyMaterial Clone()
		{
			SBCustomCrypto.TElKeyMaterial Result = new TElECKeyMaterial(FProvider);

			Result.Assign(this);

			return Result;
		}
		
		/// <summary>
		/// Compares in stages: type, then the public flag, then a full CryptoKey.Equals when both
		/// keys are secret and PublicOnly is false. Otherwise the domain parameters are compared,
		/// and finally the public coordinates QX and QY.
		/// </summary>
		public override bool Equals(SBCustomCrypto.TElKeyMaterial Source, bool PublicOnly)
		{
			byte[] p1 = null;
			byte[] p2 = null;

			bool Result = false;
			SBUtils.__Global.SetLength(ref p1, 0);
			SBUtils.__Global.SetLength(ref p2, 0);
			if (!(Source is TElECKeyMaterial))
				return Result;
			
			// Keys that differ in whether they hold a public part are unequal without further
			// checks.
			if (this.CryptoKey.IsPublic != Source.CryptoKey.IsPublic)
				return Result;
				
			if (this.CryptoKey.IsSecret && Source.CryptoKey.IsSecret && !PublicOnly)
			{
				Result = this.CryptoKey.Equals(Source.CryptoKey, true, null);
				return Result;
			}
			
			// The emptiness test looks only at this key's CurveOID. When it has one, only the OIDs
			// are compared; when it has none, the explicit parameters are compared one by one.
			if (CurveOID != null && CurveOID.Length > 0)
				Result = SBUtils.__Global.CompareContent(
					this.CurveOID, ((TElECKeyMaterial)Source).CurveOID);
			else
			{
				Result = this.FieldType == ((TElECKeyMaterial)Source).FieldType;
				// Any field type other than 24577, including 0, goes to the M/K branch.
				if (this.FieldType == 24577)
				{
					p1 = ((TElECKeyMaterial)Source).P;
					p2 = this.P;
					Result = Result && BufferLength(p1) == BufferLength(p2) &&
						SBUtils.__Global.CompareMem(p2, 0, p1, 0, BufferLength(p2));
				}
				else
				{
					Result = Result && this.M == ((TElECKeyMaterial)Source).M;
					Result = Result && this.K1 == ((TElECKeyMaterial)Source).K1;
					// K2, K3 and K4 are compared only when this key's K2 is positive; with K2 at
					// 0, only M and K1 must match. Example: M 163, K1 7, K2 0 equals a source with
					// M 163 and K1 7 whatever that source's K2 is.
					if (K2 > 0)
					{
						Result = Result && this.K2 == ((TElECKeyMaterial)Source).K2;
						Result = Result && this.K3 == ((TElECKeyMaterial)Source).K3;
						Result = Result && this.K4 == ((TElECKeyMaterial)Source).K4;
					}
				}
			
				p1 = ((TElECKeyMaterial)Source).A;
				p2 = this.A;
				// Each buffer test needs equal lengths before CompareMem runs, and the && chain
				// skips it once Result is false, so the first mismatch decides the outcome.
				Result = Result && BufferLength(p1) == BufferLength(p2) &&
					SBUtils.__Global.CompareMem(p2, 0, p1, 0, BufferLength(p2));
					
				p1 = ((TElECKeyMaterial)Source).B;
				p2 = this.B;
				Result = Result && BufferLength(p1) == BufferLength(p2) &&
					SBUtils.__Global.CompareMem(p2, 0, p1, 0, BufferLength(p2));
					
				p1 = ((TElECKeyMaterial)Source).N;
				p2 = this.N;
				Result = Result && BufferLength(p1) == BufferLength(p2) &&
					SBUtils.__Global.CompareMem(p2, 0, p1, 0, BufferLength(p2));

				p1 = ((TElECKeyMaterial)Source).X;
				p2 = this.X;
				Result = Result && BufferLength(p1) == BufferLength(p2) &&
					SBUtils.__Global.CompareMem(p2, 0, p1, 0, BufferLength(p2));
					
				p1 = ((TElECKeyMaterial)Source).Y;
				p2 = this.Y;
				Result = Result && BufferLength(p1) == BufferLength(p2) &&
					SBUtils.__Global.CompareMem(p2, 0, p1, 0, BufferLength(p2));
					
				Result = Result && this.H == ((TElECKeyMaterial)Source).H;
			}
			
			// QX and QY are compared on every path that reaches here, whether the curve matched by
			// OID or by explicit parameters.
			p1 = ((TElECKeyMaterial)Source).QX;
			p2 = this.QX;
			Result = Result && BufferLength(p1) == BufferLength(p2) &&
				SBUtils.__Global.CompareMem(p2, 0, p1, 0, BufferLength(p2));
				
			p1 = ((TElECKeyMaterial)Source).QY;
			p2 = this.QY;
			Result = Result && BufferLength(p1) == BufferLength(p2) &&
				SBUtils.__Global.CompareMem(p2, 0, p1, 0, BufferLength(p2));
				
			SBUtils.__Global.ReleaseArrays(ref p1, ref p2);
			
			return Result;
		}

		/// <summary>
		/// Delegates to the key's Matches for any EC key material; other types never match.
		/// </summary>
		public override bool Matches(SBCustomCrypto.TElKeyMaterial Source)
		{
			if (Source is TElECKeyMaterial)
				return CryptoKey.Matches(Source.CryptoKey, null);
			else
				return false;
		}

		public override void ClearSecret()
		{
			FCryptoKey.ClearSecret();
		}

		public override void ClearPublic()
		{
			FCryptoKey.ClearPublic();
		}
		
		/// <summary>
		/// Copies the D, Qx and Qy slices into separate arrays, sizes the scratch output to the
		/// incoming OutSize, and lets SBECDSA.EncodePrivateKey fill it and set OutSize. Only on
		/// success are OutSize bytes copied into OutBuffer at OutIndex, so OutBuffer must already
		/// have that room.
		/// </summary>
		public bool EncodePrivateKey(byte[] D, int DIndex, int DSize, byte[] Qx, int QxIndex, int QxSize,
									byte[] Qy, int QyIndex, int QySize, int Curve,
									ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			byte[] BufferD, BufferQx, BufferQy;
			
			bool Result;
			byte[] DTemp = null;
			BufferD = SBStrUtils.__Global.Copy(D, DIndex, DSize);
			BufferQx = SBStrUtils.__Global.Copy(Qx, QxIndex, QxSize);
			BufferQy = SBStrUtils.__Global.Copy(Qy, QyIndex, QySize);
			SBUtils.__Global.SetLength(ref DTemp, OutSize);
			Result = SBECDSA.__Global.EncodePrivateKey(BufferD, BufferQx, BufferQy, 
				Curve, ref DTemp, ref OutSize);

			if (Result)
				SBUtils.__Global.SBMove(DTemp, 0, OutBuffer, OutIndex, OutSize);	
			
			SBUtils.__Global.ReleaseArrays(ref BufferD, ref BufferQx, ref BufferQy, true);
					
			return Result;
		}
		
		/// <summary>
		/// Uses the incoming DSize, QxSize and QySize as scratch capacities, lets
		/// SBECDSA.DecodePrivateKey set the real sizes and Curve, and copies the three values into
		/// the caller's arrays only when decoding succeeds.
		/// </summary>
		public bool DecodePrivateKey(
			byte[] Blob, int BlobIndex, int BlobSize, 
			ref byte[] D, int DIndex, ref int DSize, 
			ref byte[] Qx, int QxIndex, ref int QxSize, 
			ref byte[] Qy, int QyIndex, ref int QySize, 
			ref int Curve)
		{
			
			byte[] DTemp = null, QxTemp = null, QyTemp = null;
			byte[] TempBlob = SBStrUtils.__Global.Copy(Blob, BlobIndex, BlobSize);
			SBUtils.__Global.SetLength(ref DTemp, DSize);
			SBUtils.__Global.SetLength(ref QxTemp, QxSize);
			SBUtils.__Global.SetLength(ref QyTemp, QySize);
			bool Result = SBECDSA.__Global.DecodePrivateKey(TempBlob, ref DTemp, ref DSize, ref QxTemp, ref QxSize, ref QyTemp, 
						ref QySize, ref Curve);
			if (Result)
			{
				SBUtils.__Global.SBMove(DTemp, 0, D, DIndex, DSize);
				SBUtils.__Global.SBMove(QxTemp, 0, Qx, QxIndex, QxSize);
				SBUtils.__Global.SBMove(QyTemp, 0, Qy, QyIndex, QySize);
			}
			SBUtils.__Global.ReleaseArrays(ref DTemp, ref QyTemp, ref QxTemp, true);
			return Result;
		}
		
		/// <summary>
		/// The public properties below wrap the Get/Set methods above, so reads and writes go to
		/// key properties and every setter inherits the FBusy check.
		/// </summary>
		public bool CompressPoints
		{
			get 
			{ 
				return GetCompressPoints(); 
			}
			set 
			{ 
				SetCompressPoints(value); 
			}
		}

		public bool HybridPoints
		{
			get 
			{ 
				return GetHybridPoints(); 
			}
			set 
			{ 
				SetHybridPoints(value); 
			}
		}

		public bool RawPoints
		{
			get 
			{ 
				return GetRawPoints(); 
			}
			set 
			{ 
				SetRawPoints(value); 
			}
		}

		public int FieldType
		{
			get 
			{ 
				return GetFieldType(); 
			}
			set 
			{ 
				SetFieldType(value); 
			}
		}
		
		public int Field
		{
			get 
			{ 
				return GetField(); 
			}
		}

		public int FieldBits
		{
			get 
			{ 
				return GetFieldBits(); 
			}
		}

		public int M
		{
			get 
			{ 
				return GetM(); 
			}
			set 
			{ 
				SetM(value); 
			}
		}

		public int K1
		{
			get 
			{ 
				return GetK1(); 
			}
			set 
			{ 
				SetK1(value); 
			}
		}

		public int K2
		{
			get 
			{ 
				return GetK2(); 
			}
			set 
			{ 
				SetK2(value); 
			}
		}

		public int K3
		{
			get 
			{ 
				return GetK3(); 
			}
			set 
			{ 
				SetK3(value); 
			}
		}

		public int K4
		{
			get 
			{ 
				return GetK4(); 
			}
			set 
			{ 
				SetK4(value); 
			}
		}

		public int HashAlgorithm
		{
			get 
			{ 
				return GetHashAlgorithm(); 
			}
			set 
			{ 
				SetHashAlgorithm(value); 
			}
		}

		/// <summary>
		/// Recomputed from N on every read; nothing stores it.
		/// </summary>
		public int RecommendedHashAlgorithm
		{
			get 
			{ 
				return GetRecommendedHashAlgorithm(); 
			}
		}

		public byte[] D
		{
			get 
			{ 
				return GetD(); 
			}
			set 
			{ 
				SetD(value); 
			}
		}

		public byte[] N
		{
			get 
			{ 
				return GetN(); 
			}
			set 
			{ 
				SetN(value); 
			}
		}

		public int H
		{
			get 
			{ 
				return GetH(); 
			}
			set 
			{ 
				SetH(value); 
			}
		}

		public byte[] A
		{
			get 
			{ 
				return GetA(); 
			}
			set 
			{ 
				SetA(value); 
			}
		}

		public byte[] B
		{
			get 
			{ 
				return GetB(); 
			}
			set 
			{ 
				SetB(value); 
			}
		}

		public byte[] X
		{
			get 
			{ 
				return GetX(); 
			}
			set 
			{ 
				SetX(value); 
			}
		}

		public byte[] Y
		{
			get 
			{ 
				return GetY(); 
			}
			set 
			{ 
				SetY(value); 
			}
		}

		public byte[] Q
		{
			get 
			{ 
				return GetQ(); 
			}
			set 
			{ 
				SetQ(value); 
			}
		}

		public byte[] QX
		{
			get 
			{ 
				return GetQX(); 
			}
			set 
			{ 
				SetQX(value); 
			}
		}

		public byte[] QY
		{
			get 
			{ 
				return GetQY(); 
			}
			set 
			{ 
				SetQY(value); 
			}
		}

		public byte[] Base
		{
			get 
			{ 
				return GetBase(); 
			}
			set 
			{ 
				SetBase(value); 
			}
		}

		public byte[] P
		{
			get 
			{ 
				return GetP(); 
			}
			set 
			{ 
				SetP(value); 
			}
		}
		
		public int Curve
		{
			get 
			{ 
				return GetCurve(); 
			}
			set 
			{ 
				SetCurve(value); 
			}
		}

		public byte[] CurveOID
		{
			get 
			{ 
				return GetCurveOID(); 
			}
			set 
			{ 
				SetCurveOID(value); 
			}
		}

		/// <summary>
		/// Unlike the other properties, SpecifiedCurve and ImplicitCurve are plain fields whose
		/// setters ignore FBusy. Nothing stops both from being true, and LoadParameters and
		/// SaveParameters give ImplicitCurve precedence.
		/// </summary>
		public bool SpecifiedCurve
		{
			get 
			{ 
				return FSpecifiedCurve; 
			}
			set 
			{ 
				FSpecifiedCurve = value; 
			}
		}
		
		public bool ImplicitCurve
		{
			get 
			{ 
				return FImplicitCurve; 
			}
			set 
			{ 
				FImplicitCurve = value; 
			}
		}
		
		public byte[] Seed
		{
			get 
			{ 
				return GetSeed(); 
			}
			set 
			{ 
				SetSeed(value); 
			}
		}

        public new class MetaClass : TElPublicKeyMaterial.MetaClass
        {
            public static readonly TElECKeyMaterial.MetaClass Instance;

            /// <summary>
            /// Protected, so outside subclasses the only instance is the one the static constructor
            /// creates.
            /// </summary>
            protected MetaClass()
            {
            }

            static MetaClass()
            {
                Instance = new TElECKeyMaterial.MetaClass();
            }

            public override System.Type ActualType()
            {
                return typeof(TElECKeyMaterial);
            }

            public override object @new(TElCustomCryptoProvider Prov)
            {
                return new TElECKeyMaterial(Prov);
            }

            public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
            {
                return new TElECKeyMaterial(Manager, Prov);
            }

            public object @new(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov)
            {
                return new TElECKeyMaterial(Key, Prov);
            }

            public override object @new()
            {
                return new TElECKeyMaterial();
            }
        }

        /// <summary>
        /// Returns the shared singleton rather than a new object, so every instance reports the
        /// same metaclass.
        /// </summary>
        public override TElPublicKeyMaterial.MetaClass GetMetaClass()
        {
            return TElECKeyMaterial.MetaClass.Instance;
        }
	}
}
