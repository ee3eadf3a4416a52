/*
 * Holds an elliptic-curve key for the built-in provider. The curve lives in a
 * TElECDomainParameters object, the private scalar in FD, and the public point both as coordinates
 * FQX/FQY and as an encoded copy in FQ. Flags control point encoding and curve form. Almost every
 * import path ends in SetKeyProp, which decodes points against the current domain parameters, so
 * curve parameters must be in place before a point or base point is set. Exports build ASN.1 tag
 * trees, either bare or wrapped in a SEQUENCE with the algorithm identifier from
 * ExportECParameters. Buffer sizing uses two calls: one learns a length, the array is resized, and
 * a second call fills it.
 */
using System;
using SBASN1Tree;
using SBAlgorithmIdentifier;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBCryptoProvUtils;
using SBECCommon;
using SBECDSA;
using SBUtils;
using SBStrUtils;
using SBTypes;

namespace SBCryptoProvBuiltInPKI
{
	/// <summary>
	/// Keys are created either directly for a provider or through MetaClass.@new. The constructor
	/// allocates the domain-parameter object, and almost every member dereferences it without a
	/// null check, so the key is unusable once Destroy has freed it.
	/// </summary>
	internal class TElBuiltInECCryptoKey : TElBuiltInCryptoKey
	{
		
		/// <summary>
		/// True once a public point is held. SetKeyProp sets it for QX or QY only when both
		/// coordinates are non-empty. For Q in raw mode it is set as soon as any bytes arrive.
		/// </summary>
		internal bool FPublicKey;
		 
		/// <summary>
		/// True once a private scalar has been stored. GetIsSecret additionally requires the domain
		/// parameters to pass their own check.
		/// </summary>
		internal bool FSecretKey;
		 
		/// <summary>
		/// Affine X coordinate of the public point, filled by Generate or by decoding Q in
		/// SetKeyProp. It stays empty in raw mode, where Q is not decoded.
		/// </summary>
		internal byte[] FQX;
		 
		/// <summary>
		/// Y counterpart of FQX. GetIsValid requires both coordinates to be non-empty for a public
		/// key unless raw points are enabled.
		/// </summary>
		internal byte[] FQY;
		 
		/// <summary>
		/// Encoded public point. In normal mode it is a cache: SetKeyProp(Q) stores the caller's
		/// bytes here, GetKeyProp(Q) fills it on the first encoding, and setting QX or QY, Generate
		/// and Reset empty it. In raw mode it is the only copy of the point.
		/// </summary>
		internal byte[] FQ;
		 
		/// <summary>
		/// Private scalar d as raw bytes, either supplied through SetKeyProp(D) or produced by
		/// Generate.
		/// </summary>
		internal byte[] FD;
		 
		/// <summary>
		/// Curve description shared by import, export, generation and validation. It is created in
		/// the constructor, cleared by Reset and freed in Destroy.
		/// </summary>
		internal TElECDomainParameters FDomainParameters;
		 
		/// <summary>
		/// Passed to PointToBuffer whenever Q or the base point is encoded. SetKeyProp(Q) derives
		/// it from the first byte of the supplied point.
		/// </summary>
		internal bool FCompressPoints;
		 
		/// <summary>
		/// Hybrid point encoding flag. It is set together with FCompressPoints when SetKeyProp(Q)
		/// sees a hybrid prefix, and cleared for an uncompressed one.
		/// </summary>
		internal bool FHybridPoints;
		 
		/// <summary>
		/// Set by ImportECParameters from the algorithm identifier. When both curve-form flags are
		/// set, ExportECParameters gives the implicit form precedence.
		/// </summary>
		internal bool FImplicitCurve;
		 
		internal bool FSpecifiedCurve;
		 
		/// <summary>
		/// When true, Q is kept as opaque bytes in FQ and never decoded into coordinates.
		/// GetIsValid then skips both the coordinate-length test and strict validation, and Equals
		/// also compares FQ.
		/// </summary>
		internal bool FRawPoints;
		 
		/// <summary>
		/// Enables the full ValidateKey check in GetIsValid. That check is never run in raw mode.
		/// </summary>
		internal bool FStrictKeyValidation;
		 
		/// <summary>
		/// Hash algorithm code taken from the algorithm identifier or from
		/// SetKeyProp(HASH_ALGORITHM). GetKeyProp turns it back into an OID.
		/// </summary>
		internal int FHashAlgorithm;
		 
		/// <summary>
		/// The cached validity result. Reset, ClearPublic, ClearSecret, ImportECParameters,
		/// Generate and every SetKeyProp call clear this pair, and Clone copies it.
		/// </summary>
		internal bool FKeyValidityIsCached;
		 
		internal bool FCachedKeyValidity;
		
		/// <summary>
		/// Delegates to the domain parameters' own Check. GetIsPublic, GetIsSecret, GetIsValid and
		/// Generate all gate on it, so a key whose flags are set but whose curve fails the check
		/// reports itself as neither public nor secret.
		/// </summary>
		internal bool CheckDomainParameters()
		{
			bool result = FDomainParameters.Check();
			return result;
		}
		
		protected internal override bool GetIsPublic()
		{
			bool result = FPublicKey && CheckDomainParameters();
			return result;
		}
		
		protected internal override bool GetIsSecret()
		{
			bool result = FSecretKey && CheckDomainParameters();
			return result;
		}
		
		/// <summary>
		/// Export is never refused and the key is never reported as persistent. GetKeyContainer
		/// returns the default reference, null, because no container backs this key.
		/// </summary>
		protected internal override bool GetIsExportable()
		{
			bool result = true;
			return result;
		}
		
		protected internal override bool GetIsPersistent()
		{
			bool result = false;
			return result;
		}
		
		/// <summary>
		/// Computed once and cached until a mutating call clears FKeyValidityIsCached. Checks run
		/// in order: domain parameters first, then non-empty coordinates for a public key (except
		/// in raw mode), non-empty d for a secret key, and ValidateKey only when everything so far
		/// passed and strict validation is on. For example, a secret-only key with a valid curve
		/// and a 32-byte d is valid without strict mode, even though FQX is empty.
		/// </summary>
		protected internal override bool GetIsValid()
		{
			bool result;
			if (FKeyValidityIsCached)
			{
				result = FCachedKeyValidity;
			}
			else
			{
				result = CheckDomainParameters();
				if (result)
				{
					if (FPublicKey && !FRawPoints)
					{
						result = result && (FQX != null ? FQX.Length : 0) > 0 && (FQY != null ? FQY.Length : 0) > 0;
					}
					if (FSecretKey)
					{
						result = result && (FD != null ? FD.Length : 0) > 0;
					}
					if (result && FStrictKeyValidation && !FRawPoints)
					{
						result = result && SBECCommon.__Global.ValidateKey(FDomainParameters, FD, FQX, FQY);
					}
				}
				// A failing result is cached as well, so repeated queries on a bad key stay cheap
				// until something changes it.
				FCachedKeyValidity = result;
				FKeyValidityIsCached = true;
			}
			
			return result;
		}
		
		/// <summary>
		/// Returns a fixed algorithm code. Equals and Matches compare it before anything else, so
		/// keys of other algorithms never compare equal.
		/// </summary>
		protected internal override int GetAlgorithm()
		{
			int result = 0x7405;
			return result;
		}
		
		protected internal override TElCustomCryptoKeyContainer GetKeyContainer()
		{
			TElCustomCryptoKeyContainer result = default(TElCustomCryptoKeyContainer);
			return result;
		}
		
		/// <summary>
		/// Key size is reported as the bit length of the subgroup order, not of the field.
		/// </summary>
		protected internal override int GetBits()
		{
			int result = FDomainParameters.SubgroupBits;
			return result;
		}
		
		/// <summary>
		/// Builds a new algorithm identifier from the current key state; the caller owns and must
		/// free it, as EstimateECParametersSize and SaveECParameters do. The explicit parameters
		/// and the curve OID are both copied whatever the curve form, and the implicit/specified
		/// flags are passed along separately.
		/// </summary>
		protected internal TElECAlgorithmIdentifier ExportECParameters()
		{
			byte[] tmp = null;
			
			TElECAlgorithmIdentifier result = new TElECAlgorithmIdentifier();
			result.CompressPoints = FCompressPoints;
			result.HybridPoints = FHybridPoints;
			result.FieldType = FDomainParameters.FieldType;
			// Only two field-type codes are handled: the one GetKeyProp maps to the Fp OID, which
			// carries P, and the F2m one, which carries M and K1..K4. Any other code throws before
			// the rest of the identifier is filled.
			if (result.FieldType == 0x6001)
			{
				result.P = FDomainParameters.P;
			}
			else
			if (result.FieldType == 0x6002)
			{
				result.M = FDomainParameters.M;
				result.K1 = FDomainParameters.K1;
				result.K2 = FDomainParameters.K2;
				result.K3 = FDomainParameters.K3;
				result.K4 = FDomainParameters.K4;
			}
			else
			throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
			result.Curve = FDomainParameters.CurveOID;
			// The base point is taken through GetKeyProp, so it is encoded with the same
			// compression and hybrid flags as Q. If X or Y is missing it comes back as the empty
			// default.
			tmp = GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_BP, SBUtils.__Global.EmptyArray());
			result.Base = tmp;
			result.X = FDomainParameters.X;
			result.Y = FDomainParameters.Y;
			result.A = FDomainParameters.A;
			result.B = FDomainParameters.B;
			result.N = FDomainParameters.N;
			result.H = FDomainParameters.H;
			result.Seed = FDomainParameters.Seed;
			// Implicit wins when both flags are set. With neither flag set, both are cleared,
			// which matches the branch in ImportECParameters that takes only the curve OID.
			if (FImplicitCurve)
			{
				result.ImplicitCurve = true;
				result.SpecifiedCurve = false;
			}
			else
			if (FSpecifiedCurve)
			{
				result.SpecifiedCurve = true;
				result.ImplicitCurve = false;
			}
			else
			{
				result.ImplicitCurve = false;
				result.SpecifiedCurve = false;
			}
			result.HashAlgorithm = FHashAlgorithm;
			return result;
		}
		
		/// <summary>
		/// Applies an algorithm identifier to this key and drops the validity cache. There are
		/// three cases. An implicit curve returns early and leaves the domain parameters untouched.
		/// A specified curve copies the explicit values. Otherwise only the curve OID is taken.
		/// Both import paths call this before setting Q, because the point is decoded against these
		/// parameters.
		/// </summary>
		protected internal void ImportECParameters(TElECAlgorithmIdentifier AI)
		{
			FImplicitCurve = false;
			FSpecifiedCurve = false;
			FHashAlgorithm = AI.HashAlgorithm;
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
			if (AI.ImplicitCurve)
			{
				FImplicitCurve = true;
				return;
			}
			if (AI.SpecifiedCurve)
			{
				FSpecifiedCurve = true;
				FCompressPoints = AI.CompressPoints;
				FHybridPoints = AI.HybridPoints;
				// The field type is assigned before the base point so that SetKeyProp(EC_BP)
				// decodes with the right field. An unsupported field type throws after the
				// compression flags and field type are already overwritten, but before any curve
				// coefficient is.
				FDomainParameters.FieldType = AI.FieldType;
				if (AI.FieldType == 0x6001)
				{
					FDomainParameters.P = AI.P;
				}
				else
				if (AI.FieldType == 0x6002)
				{
					FDomainParameters.M = AI.M;
					FDomainParameters.K1 = AI.K1;
					FDomainParameters.K2 = AI.K2;
					FDomainParameters.K3 = AI.K3;
					FDomainParameters.K4 = AI.K4;
				}
				else
				throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
				FDomainParameters.N = AI.N;
				FDomainParameters.H = AI.H;
				FDomainParameters.A = AI.A;
				FDomainParameters.B = AI.B;
				// The base point arrives encoded. SetKeyProp decodes it into X and Y using the
				// field data just set, and throws if decoding yields no coordinates. It also
				// clears the validity cache again.
				SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_BP, AI.Base);
				FDomainParameters.Seed = AI.Seed;
			}
			else
			{
				// Named curve: only the OID is stored, and the other domain fields keep whatever
				// values they had before.
				FDomainParameters.CurveOID = AI.Curve;
			}
		}
		
		/// <summary>
		/// Exports a temporary identifier just to ask for its encoded-size estimate. The finally
		/// block frees it even if estimation throws.
		/// </summary>
		protected internal int EstimateECParametersSize()
		{
			TElECAlgorithmIdentifier AI = ExportECParameters();
			try
			{
				return AI.EstimateOutputSize();
			}
			finally
			{
				object tmpObj = AI;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				AI = (TElECAlgorithmIdentifier)tmpObj;
			}
		}
		
		/// <summary>
		/// Two passes: SaveToBuffer with Size 0 reports the needed length, the array is resized,
		/// and the second call writes. The last SetLength trims the array to the length actually
		/// written.
		/// </summary>
		protected internal byte[] SaveECParameters()
		{
			byte[] result = default(byte[]);
			
			TElECAlgorithmIdentifier AI = ExportECParameters();
			int Size = default(int);
			try
			{
				Size = 0;
				AI.SaveToBuffer(ref result, ref Size);
				SBUtils.__Global.SetLength(ref result, Size);
				AI.SaveToBuffer(ref result, ref Size);
				SBUtils.__Global.SetLength(ref result, Size);
			}
			finally
			{
				object tmpObj = AI;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				AI = (TElECAlgorithmIdentifier)tmpObj;
			}
			
			return result;
		}
		
		/// <summary>
		/// The domain parameters must exist before Reset runs, because Reset calls
		/// FDomainParameters.Reset.
		/// </summary>
		public TElBuiltInECCryptoKey(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			FDomainParameters = new TElECDomainParameters();
			Reset();
		}
		
		/// <summary>
		/// Frees the domain parameters and releases all four key arrays before the base class tears
		/// down. Any later use of this key dereferences the freed domain object.
		/// </summary>
		public override void  Destroy()
		{
			object tmpObj = FDomainParameters;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
			FDomainParameters = (TElECDomainParameters)tmpObj;
			SBUtils.__Global.ReleaseArray(ref FQX);
			SBUtils.__Global.ReleaseArray(ref FQY);
			SBUtils.__Global.ReleaseArray(ref FQ);
			SBUtils.__Global.ReleaseArray(ref FD);
			base.Destroy();
		}
		
		/// <summary>
		/// Returns the key to an empty state: no public or secret part, cleared domain parameters,
		/// empty buffers and no cached validity. FCompressPoints, FHybridPoints, FHashAlgorithm and
		/// FStrictKeyValidation are not touched here.
		/// </summary>
		public override void  Reset()
		{
			base.Reset();
			FPublicKey = false;
			FSecretKey = false;
			FDomainParameters.Reset();
			SBUtils.__Global.SetLength(ref FD, 0);
			SBUtils.__Global.SetLength(ref FQX, 0);
			SBUtils.__Global.SetLength(ref FQY, 0);
			SBUtils.__Global.SetLength(ref FQ, 0);
			FImplicitCurve = false;
			FSpecifiedCurve = false;
			FRawPoints = false;

			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
		}
		
		/// <summary>
		/// The curve comes from the domain parameters. Params can set them just before generation,
		/// since each entry is passed through SetKeyProp. After success both key parts are present
		/// and FQ is empty, so the first GetKeyProp(Q) encodes the new point.
		/// </summary>
		public override void  Generate(int Bits, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			int i = 0;
			int XL = 0;
			int YL = 0;
			bool b = false;
			bool res = false;
			if (Params != null)
			{
				for (i = 0; i <= Params.Count - 1; i++)
				{
					SetKeyProp(Params.get_OIDs(i), Params[i]);
				}
			}
			// The flags are cleared before anything can fail, so an exception from the checks or
			// the generator leaves a key that reports neither part.
			FPublicKey = false;
			FSecretKey = false;
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
			if (!CheckDomainParameters())
			throw new EElBuiltInCryptoProviderError(88077, "Invalid elliptic curve domain parameters");
			// Platform generation is used only for the built-in provider with
			// UsePlatformKeyGeneration enabled. Even then it also needs external generation to be
			// supported or rollback to built-in generation to be disabled. With rollback disabled,
			// the external path is taken even when it reports no support.
			if (FCryptoProvider is TElBuiltInCryptoProvider)
			b = ((TElBuiltInCryptoProviderOptions)((TElBuiltInCryptoProvider)FCryptoProvider).Options).UsePlatformKeyGeneration && 
				(SBECDSA.__Global.ExternalGenerationSupported() || !((TElBuiltInCryptoProviderOptions)((TElBuiltInCryptoProvider)FCryptoProvider).Options).RollbackToBuiltInKeyGeneration)
				;
			else
			b = false;
			// The first generator call, with all three lengths at 0, is used only to learn the
			// sizes of d, QX and QY, and its return value is ignored.
			int DL = 0;
			if (b)
			SBECDSA.__Global.ExternalGenerateEx(FDomainParameters.A, FDomainParameters.B, FDomainParameters.X, FDomainParameters.Y, FDomainParameters.N, 
				FDomainParameters.P, FDomainParameters.Curve, FDomainParameters.CurveOID, FDomainParameters.FieldType, FDomainParameters.Field, ref FD, 
				ref DL, ref FQX, ref XL, ref FQY, ref YL);
			else
			SBECDSA.__Global.GenerateEx(FDomainParameters.A, FDomainParameters.B, FDomainParameters.X, FDomainParameters.Y, FDomainParameters.N, 
				FDomainParameters.P, FDomainParameters.FieldType, FDomainParameters.Field, ref FD, ref DL, ref FQX, ref XL, 
				ref FQY, ref YL);
			SBUtils.__Global.SetLength(ref FD, DL);
			SBUtils.__Global.SetLength(ref FQX, XL);
			SBUtils.__Global.SetLength(ref FQY, YL);
			// The second call fills the arrays sized from the first call, and only this call's
			// result decides whether generation succeeded.
			if (b)
			res = SBECDSA.__Global.ExternalGenerateEx(FDomainParameters.A, FDomainParameters.B, FDomainParameters.X, FDomainParameters.Y, FDomainParameters.N, 
				FDomainParameters.P, FDomainParameters.Curve, FDomainParameters.CurveOID, FDomainParameters.FieldType, FDomainParameters.Field, ref FD, 
				ref DL, ref FQX, ref XL, ref FQY, ref YL);
			else
			res = SBECDSA.__Global.GenerateEx(FDomainParameters.A, FDomainParameters.B, FDomainParameters.X, FDomainParameters.Y, FDomainParameters.N, 
				FDomainParameters.P, FDomainParameters.FieldType, FDomainParameters.Field, ref FD, ref DL, ref FQX, ref XL, 
				ref FQY, ref YL);
			if (!res)
			throw new EElBuiltInCryptoProviderError(88095, "Key generation failed");
			// The arrays are trimmed to the lengths actually produced, and any encoded Q left from
			// an earlier key is dropped before both parts are marked present.
			SBUtils.__Global.SetLength(ref FD, DL);
			SBUtils.__Global.SetLength(ref FQX, XL);
			SBUtils.__Global.SetLength(ref FQY, YL);
			SBUtils.__Global.SetLength(ref FQ, 0);
			FPublicKey = true;
			FSecretKey = true;
		}
		
		/// <summary>
		/// Params are applied first, so a curve supplied there is in place before the point is
		/// decoded. In standard format the input must be a SEQUENCE holding an algorithm-identifier
		/// SEQUENCE and an OCTET STRING with the encoded point, and any other shape throws. In
		/// plain format the whole range is taken as the encoded point. Either way the point ends in
		/// SetKeyProp(Q).
		/// </summary>
		public override void  ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			int I = 0;
			TElASN1ConstrainedTag Tag = null;
			TElECAlgorithmIdentifier ai = null;
			byte[] FQTmp = null;
			try
			{
				if (Params != null)
				{
					for (I = 0; I <= Params.Count - 1; I++)
					{
						SetKeyProp(Params.get_OIDs(I), Params[I]);
					}
				}
				// Any coordinates from Params or an earlier import are dropped here, while
				// domain-parameter entries from Params stay in effect.
				ClearPublic();
				if (SBCryptoProvUtils.__Global.GetBoolParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
				{
					Tag = new TElASN1ConstrainedTag();
					try
					{
						if (!Tag.LoadFromBuffer(Buffer, StartIndex, Size))
						throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
						// Tag 0x30 is a constructed SEQUENCE and 4 an OCTET STRING. The loaded
						// tree must hold exactly one SEQUENCE with exactly those two children in
						// that order.
						if (((((Tag.Count != 1 || !Tag.GetField(0).CheckType(0x30, true)) || !(((TElASN1ConstrainedTag)(Tag.GetField(0))).Count == 2))
							|| !((TElASN1ConstrainedTag)(Tag.GetField(0))).GetField(0).CheckType(0x30, true))
							|| !((TElASN1ConstrainedTag)(Tag.GetField(0))).GetField(1).CheckType(4, false)))
						throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
						FQTmp = ((TElASN1SimpleTag)(((TElASN1ConstrainedTag)(Tag.GetField(0))).GetField(1))).Content;
						ai = new TElECAlgorithmIdentifier();
						try
						{
							ai.LoadFromTag(((TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(Tag.GetField(0))).GetField(0))));
							// The identifier's parameters are installed before the point is set,
							// so decoding uses this curve rather than whatever was set before.
							ImportECParameters(ai);
						}
						finally
						{
							object tmpObj = ai;
							SBUtils.__Global.FreeAndNil(ref tmpObj);
							ai = (TElECAlgorithmIdentifier)tmpObj;
						}
					}
					finally
					{
						object tmpObj1 = Tag;
						SBUtils.__Global.FreeAndNil(ref tmpObj1);
						Tag = (TElASN1ConstrainedTag)tmpObj1;
					}
					// Decoding happens here, after the identifier's curve is in place. A point
					// that cannot be decoded makes SetKeyProp throw.
					SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, FQTmp);
				}
				else
				{
					SBUtils.__Global.SetLength(ref FQTmp, Size);
					SBUtils.__Global.SBMove(Buffer, StartIndex, FQTmp, 0, Size);
					SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, FQTmp);
				}
			}
			finally
			{
				// The temporary point buffer is released whether decoding succeeded or threw.
				SBUtils.__Global.ReleaseArray(ref FQTmp);
			}
		}
		
		/// <summary>
		/// Accepts the private-key structure either bare or inside the same
		/// SEQUENCE-plus-identifier envelope as ImportPublic. The inner structure must be a
		/// SEQUENCE whose first field is INTEGER 1 and whose second is an OCTET STRING holding d.
		/// Later fields are scanned for a [1] element whose BIT STRING carries the public point,
		/// which is imported as well. Other extra fields, including a [0] element, are passed over.
		/// </summary>
		public override void  ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			TElASN1CustomTag Tag = null;
			TElASN1ConstrainedTag ConTag = null;
			TElASN1ConstrainedTag CKey = null;
			byte[] Q = null;
			byte[] FKey = null;
			int I = 0;
			bool std = false;
			TElECAlgorithmIdentifier ai = null;
			if (Params != null)
			{
				for (I = 0; I <= Params.Count - 1; I++)
				{
					SetKeyProp(Params.get_OIDs(I), Params[I]);
				}
			}
			// Only the secret part is cleared, so an existing public point survives unless the
			// input carries a new one.
			ClearSecret();
			std = SBCryptoProvUtils.__Global.GetBoolParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false);
			if (std)
			{
				CKey = new TElASN1ConstrainedTag();
				try
				{
					if (!CKey.LoadFromBuffer(Buffer, StartIndex, Size))
					throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
					if (((((CKey.Count != 1 || !CKey.GetField(0).CheckType(0x30, true)) || !(((TElASN1ConstrainedTag)(CKey.GetField(0))).Count == 2))
						|| !((TElASN1ConstrainedTag)(CKey.GetField(0))).GetField(0).CheckType(0x30, true))
						|| !((TElASN1ConstrainedTag)(CKey.GetField(0))).GetField(1).CheckType(4, false)))
					throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
					Q = ((TElASN1SimpleTag)(((TElASN1ConstrainedTag)(CKey.GetField(0))).GetField(1))).Content;
					ai = new TElECAlgorithmIdentifier();
					try
					{
						ai.LoadFromTag(((TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(CKey.GetField(0))).GetField(0))));
						ImportECParameters(ai);
					}
					finally
					{
						object tmpObj = ai;
						SBUtils.__Global.FreeAndNil(ref tmpObj);
						ai = (TElECAlgorithmIdentifier)tmpObj;
					}
				}
				finally
				{
					object tmpObj1 = CKey;
					SBUtils.__Global.FreeAndNil(ref tmpObj1);
					CKey = (TElASN1ConstrainedTag)tmpObj1;
				}
			}
			else
			{
				// Plain format works on a copy of the caller's range, so both paths continue with
				// Q holding the encoded private-key structure.
				Q = SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);
			}
			ConTag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!ConTag.LoadFromBuffer(Q))
				throw new EElCryptoKeyError(88070, "Invalid secret key");
				if (ConTag.Count != 1 || !ConTag.GetField(0).IsConstrained)
				throw new EElCryptoKeyError(88070, "Invalid secret key");
				Tag = ((TElASN1CustomTag)(ConTag.GetField(0)));
				if (Tag == null)
				throw new EElCryptoKeyError(88070, "Invalid secret key");
				CKey = ((TElASN1ConstrainedTag)((TElASN1CustomTag)(Tag)));
				// Tag 2 is INTEGER and 4 is OCTET STRING. At least these two fields must be
				// present, in this order.
				if (((!CKey.CheckType(0x30, true) || CKey.Count < 2) || !CKey.GetField(0).CheckType(2, false)) || 
					!CKey.GetField(1).CheckType(4, false))
				throw new EElCryptoKeyError(88070, "Invalid secret key");
				I = SBASN1Tree.__Global.ASN1ReadInteger(((TElASN1SimpleTag)(CKey.GetField(0))));
				// Only version 1 is accepted; for example, an INTEGER holding 0 or 2 is rejected.
				if (I != 1)
				throw new EElCryptoKeyError(88070, "Invalid secret key");
				Q = SBUtils.__Global.CloneArray(((TElASN1SimpleTag)(CKey.GetField(1))).Content);
				// d goes through SetKeyProp, which copies it and clears the validity cache.
				SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, Q);
				FSecretKey = true;
				if (CKey.Count > 2)
				{
					for (I = 2; I <= CKey.Count - 1; I++)
					{
						// 0xA1 is the context-specific constructed [1] tag. The break means only
						// the first such field is used.
						if (CKey.GetField(I).CheckType(0xA1, true))
						{
							Tag = CKey.GetField(I);
							if (Tag == null)
							throw new EElCryptoKeyError(88070, "Invalid secret key");
							CKey = ((TElASN1ConstrainedTag)((TElASN1CustomTag)(Tag)));
							if (~(CKey.Count) == 1 || !CKey.GetField(0).CheckType(3, false))
							throw new EElCryptoKeyError(88070, "Invalid secret key");
							// BIT STRING content starts with its unused-bits byte, which
							// ExportSecret writes as 0. Leading zero bytes are trimmed before the
							// rest is set as Q; for example, content 00 04 ... becomes 04 ....
							FKey = SBUtils.__Global.TrimLeadingZeros(((TElASN1SimpleTag)(CKey.GetField(0))).Content);
							SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, FKey);
							FPublicKey = true;
							break;
						}
					}
				}
			}
			finally
			{
				// The tag tree, the public-point copy and Q are released on success and on failure
				// alike.
				object tmpObj2 = ConTag;
				SBUtils.__Global.FreeAndNil(ref tmpObj2);
				ConTag = (TElASN1ConstrainedTag)tmpObj2;
				SBUtils.__Global.ReleaseArray(ref FKey);
				SBUtils.__Global.ReleaseArray(ref Q);
			}
		}
		
		/// <summary>
		/// With no public key, Size becomes 0 and nothing is written. In standard format, Size 0
		/// asks only for an estimate: parameter size plus point length plus 32 bytes of slack. Any
		/// non-zero Size performs the real encoding. In plain format the encoded point is copied to
		/// Buffer at StartIndex; if it does not fit, only Size is updated to the required length
		/// and nothing is written.
		/// </summary>
		public override void  ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			byte[] Q = default(byte[]);
			try
			{
				if (!FPublicKey)
				{
					Size = 0;
					return ;
				}
				if (SBCryptoProvUtils.__Global.GetBoolParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
				{
					Q = GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
					if (Size == 0)
					{
						// For instance, a 20-byte parameter estimate and a 65-byte point give Size
						// 20 + 65 + 32 = 117.
						Size = EstimateECParametersSize();
						Size = Size + (Q != null ? Q.Length : 0);
						Size = Size + 32;
					}
					else
					{
						byte[] TmpBuf = SaveECParameters();
						TElASN1ConstrainedTag Seq = new TElASN1ConstrainedTag();
						try
						{
							// The identifier bytes are inserted as-is (WriteHeader off) because
							// SaveECParameters already produced a complete encoding. The point
							// follows as an OCTET STRING.
							Seq.TagId = 0x30;
							TElASN1SimpleTag STag = ((TElASN1SimpleTag)(Seq.GetField(Seq.AddField(false))));
							STag.Content = TmpBuf;
							STag.WriteHeader = false;
							STag = ((TElASN1SimpleTag)(Seq.GetField(Seq.AddField(false))));
							STag.TagId = 4;
							STag.Content = Q;
							if (!Seq.SaveToBuffer(ref Buffer, ref Size))
							throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
						}
						finally
						{
							object tmpObj = Seq;
							SBUtils.__Global.FreeAndNil(ref tmpObj);
							Seq = (TElASN1ConstrainedTag)tmpObj;
						}
					}
				}
				else
				{
					Q = GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
					// The encoded point comes from GetKeyProp, so in normal mode it may be encoded
					// and cached in FQ on this first call.
					if (((Q != null?Q.Length:0 )) > Size)
					{
						Size = (Q != null?Q.Length:0 );
						return ;
					}
					Size = (Q != null?Q.Length:0 );
					SBUtils.__Global.SBMove(Q, 0, Buffer, StartIndex, Size);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Q);
			}
		}
		
		/// <summary>
		/// Builds SEQUENCE { INTEGER 1, OCTET STRING d, optional [0] { curve OID }, [1] { BIT
		/// STRING Q } } as a tag tree. It then emits the tree bare or wrapped like ExportPublic.
		/// With no secret key, Size becomes 0 and nothing is built.
		/// </summary>
		public override void  ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			byte[] D = null;
			byte[] Q = null;
			byte[] FBuf = null;
			byte[] TmpBuf = default(byte[]);
			byte[] ParamsBuf = null;
			TElASN1ConstrainedTag Tag = null, TTag = null, TTag2 = null;
			TElASN1SimpleTag STag = null;
			int nextField = 0;
			int BufSize = 0;
			if (!FSecretKey)
			{
				Size = 0;
				return ;
			}
			bool std = SBCryptoProvUtils.__Global.GetBoolParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false);
			D = GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
			Q = GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
			// BIT STRING content is the encoded point prefixed with an unused-bits byte of 0. A
			// 65-byte Q therefore gives 66 bytes, and ImportSecret trims that byte again on
			// import.
			SBUtils.__Global.SetLength(ref FBuf, (Q != null?Q.Length:0 ) + 1);
			FBuf[0] = 0x00;
			SBUtils.__Global.SBMove(Q, 0, FBuf, 1, (Q != null?Q.Length:0 ));
			Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Tag.AddField(true);
				TTag = ((TElASN1ConstrainedTag)(Tag.GetField(0)));
				TTag.TagId = 0x30;
				TTag.AddField(false);
				SBASN1Tree.__Global.ASN1WriteInteger(((TElASN1SimpleTag)(TTag.GetField(0))), 1);
				TTag.AddField(false);
				TTag.GetField(1).TagId = 4;
				((TElASN1SimpleTag)(TTag.GetField(1))).Content = SBUtils.__Global.CloneArray(D);
				// The curve OID is written only for the built-in provider, only when an OID is
				// set, and only when the SaveECPrivateKeyParameters option is on.
				if (FCryptoProvider is TElBuiltInCryptoProvider && 
					(FDomainParameters.CurveOID != null?FDomainParameters.CurveOID.Length:0) > 0 && ((TElBuiltInCryptoProviderOptions)FCryptoProvider.Options).SaveECPrivateKeyParameters)
				{
					TTag.AddField(true);
					TTag.GetField(2).TagId = 160;
					((TElASN1ConstrainedTag)(TTag.GetField(2))).AddField(false);
					((TElASN1SimpleTag)(((TElASN1ConstrainedTag)(TTag.GetField(2))).GetField(0))).TagId = 6;
					((TElASN1SimpleTag)(((TElASN1ConstrainedTag)(TTag.GetField(2))).GetField(0))).Content = FDomainParameters.CurveOID;
					nextField = 3;
				}
				else
				nextField = 2;
				// nextField is 3 when the [0] element was added and 2 otherwise, so the [1]
				// element always directly follows the last field present.
				TTag.AddField(true);
				TTag.GetField(nextField).TagId = 161;
				TTag = ((TElASN1ConstrainedTag)(TTag.GetField(nextField)));
				TTag.AddField(false);
				TTag.GetField(0).TagId = 3;
				((TElASN1SimpleTag)(TTag.GetField(0))).Content = FBuf;
				// The private structure is first encoded in two passes. Size 0 then again means
				// estimate only: parameters, plus encoded structure, plus 32.
				if (std)
				{
					BufSize = 0;
					Tag.GetField(0).SaveToBuffer(ref TmpBuf, ref BufSize);
					SBUtils.__Global.SetLength(ref TmpBuf, BufSize);
					Tag.GetField(0).SaveToBuffer(ref TmpBuf, ref BufSize);
					SBUtils.__Global.SetLength(ref TmpBuf, BufSize);
					if (Size == 0)
					{
						Size = EstimateECParametersSize();
						Size = Size + (TmpBuf != null?TmpBuf.Length:0);
						Size = Size + 32;
					}
					else
					{
						ParamsBuf = SaveECParameters();
						TTag2 = new TElASN1ConstrainedTag();
						try
						{
							TTag2.TagId = 0x30;
							STag = ((TElASN1SimpleTag)(TTag2.GetField(TTag2.AddField(false))));
							STag.Content = ParamsBuf;
							STag.WriteHeader = false;
							STag = ((TElASN1SimpleTag)(TTag2.GetField(TTag2.AddField(false))));
							STag.TagId = 4;
							STag.Content = TmpBuf;
							if (!TTag2.SaveToBuffer(ref Buffer, ref Size))
							throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
						}
						finally
						{
							object tmpObj = TTag2;
							SBUtils.__Global.FreeAndNil(ref tmpObj);
							TTag2 = (TElASN1ConstrainedTag)tmpObj;
						}
					}
				}
				else
				{
					// Plain format encodes into a scratch buffer of the caller's Size and copies
					// it to Buffer at StartIndex on success. On failure an exception is raised
					// only when a Buffer was supplied, so a null Buffer produces no exception and
					// no output.
					SBUtils.__Global.SetLength(ref TmpBuf, Size);
					if (Tag.GetField(0).SaveToBuffer(ref TmpBuf, ref Size))
					SBUtils.__Global.SBMove(TmpBuf, 0, Buffer, StartIndex, Size);
					else
					if (Buffer != null)
					throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
				}
			}
			finally
			{
				// The tag tree, the BIT STRING content and the copy of d are released whether
				// encoding succeeded or threw.
				object tmpObj1 = Tag;
				SBUtils.__Global.FreeAndNil(ref tmpObj1);
				Tag = (TElASN1ConstrainedTag)tmpObj1;
				SBUtils.__Global.ReleaseArray(ref FBuf);
				SBUtils.__Global.ReleaseArray(ref D);
			}
		}
		
		/// <summary>
		/// Copies the key material and flags into a new key for the same provider. Domain
		/// parameters are copied in full only when the curve code is 0x6200 and no OID is set.
		/// Otherwise only the OID, if any, is carried over, and the clone's other domain fields
		/// keep what its constructor's Reset left. The validity cache is copied, so the clone
		/// reports the same result without rechecking.
		/// </summary>
		public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
		{
			TElBuiltInECCryptoKey result = new TElBuiltInECCryptoKey(FCryptoProvider);
			result.FPublicKey = FPublicKey;
			result.FSecretKey = FSecretKey;
			if ((FDomainParameters.CurveOID != null?FDomainParameters.CurveOID.Length:0 ) > 0)
			result.FDomainParameters.CurveOID = SBUtils.__Global.CloneArray(FDomainParameters.CurveOID);
			if (FDomainParameters.Curve == 0x6200 && (FDomainParameters.CurveOID != null?FDomainParameters.CurveOID.Length:0 ) == 0)
			{
				result.FDomainParameters.Field = FDomainParameters.Field;
				result.FDomainParameters.FieldType = FDomainParameters.FieldType;
				// Any field type other than the Fp code is treated as binary here, and its M and
				// K1..K4 values are copied.
				if (FDomainParameters.FieldType == 0x6001)
				{
					result.FDomainParameters.P = SBUtils.__Global.CloneArray(FDomainParameters.P);
				}
				else
				{
					result.FDomainParameters.M = FDomainParameters.M;
					result.FDomainParameters.K1 = FDomainParameters.K1;
					result.FDomainParameters.K2 = FDomainParameters.K2;
					result.FDomainParameters.K3 = FDomainParameters.K3;
					result.FDomainParameters.K4 = FDomainParameters.K4;
				}
				result.FDomainParameters.A = SBUtils.__Global.CloneArray(FDomainParameters.A);
				result.FDomainParameters.B = SBUtils.__Global.CloneArray(FDomainParameters.B);
				result.FDomainParameters.N = SBUtils.__Global.CloneArray(FDomainParameters.N);
				result.FDomainParameters.X = SBUtils.__Global.CloneArray(FDomainParameters.X);
				result.FDomainParameters.Y = SBUtils.__Global.CloneArray(FDomainParameters.Y);
				result.FDomainParameters.H = FDomainParameters.H;
				result.FDomainParameters.Seed = SBUtils.__Global.CloneArray(FDomainParameters.Seed);
			}
			result.FQX = SBUtils.__Global.CloneArray(FQX);
			result.FQY = SBUtils.__Global.CloneArray(FQY);
			result.FQ = SBUtils.__Global.CloneArray(FQ);
			result.FD = SBUtils.__Global.CloneArray(FD);
			result.FStrictKeyValidation = FStrictKeyValidation;
			result.FHashAlgorithm = FHashAlgorithm;
			result.FImplicitCurve = FImplicitCurve;
			result.FSpecifiedCurve = FSpecifiedCurve;
			result.FRawPoints = FRawPoints;
			if (FRawPoints)
			result.FQ = SBUtils.__Global.CloneArray(FQ);
			result.FKeyValidityIsCached = FKeyValidityIsCached;
			result.FCachedKeyValidity = FCachedKeyValidity;
			TElCustomCryptoKey _temp_result = result;
			return _temp_result;
		}
		
		/// <summary>
		/// A full clone followed by ClearSecret, so the result keeps the domain parameters and the
		/// public point but no d.
		/// </summary>
		public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)
		{
			TElCustomCryptoKey result = Clone(Params);
			((TElBuiltInECCryptoKey)result).ClearSecret();
			return result;
		}
		
		/// <summary>
		/// Drops the coordinates and the public flag and invalidates the cached validity; the
		/// private scalar is left alone.
		/// </summary>
		public override void  ClearPublic()
		{
			FPublicKey = false;
			SBUtils.__Global.SetLength(ref FQX, 0);
			SBUtils.__Global.SetLength(ref FQY, 0);
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
		}
		
		/// <summary>
		/// Drops d and the secret flag and invalidates the cached validity; the public point is
		/// left alone.
		/// </summary>
		public override void  ClearSecret()
		{
			FSecretKey = false;
			SBUtils.__Global.SetLength(ref FD, 0);
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
		}
		
		/// <summary>
		/// Answers a property ID with a byte array. The result starts as a copy of Default, or an
		/// empty array, and any branch whose condition fails returns that default; for example,
		/// asking for D on a public-only key returns Default. Integers are packed with
		/// GetBufferFromInteger and booleans with GetBufferFromBool, and unknown IDs go to the base
		/// class.
		/// </summary>
		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			int FS = 0;
			
			byte[] result = (Default != null?Default.Length:0) > 0 ? SBUtils.__Global.CloneArray(Default) : SBUtils.__Global.EmptyArray();
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
			{
				result = SBUtils.__Global.CloneArray(FDomainParameters.CurveOID);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.Curve);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD))
			{
				// Only the custom field code has an OID form here. Any other field code returns
				// the default.
				if (FDomainParameters.Field == 0x6100)
				result = SBConstants.__Global.SB_OID_FLD_CUSTOM;
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.Field);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_BITS))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.FieldBits);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_SUBGROUP_BITS))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.SubgroupBits);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE))
			{
				if (FDomainParameters.FieldType == 0x6001)
				result = SBConstants.__Global.SB_OID_FLD_TYPE_FP;
				else
				if (FDomainParameters.FieldType == 0x6002)
				result = SBConstants.__Global.SB_OID_FLD_TYPE_F2M;
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.FieldType);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_H))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.H);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_K1))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.K1);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_K2))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.K2);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_K3))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.K3);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_K4))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.K4);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_M))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.M);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_P))
			{
				if ((FDomainParameters.P != null?FDomainParameters.P.Length:0) > 0)
				result = SBUtils.__Global.CloneArray(FDomainParameters.P);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_A))
			{
				if ((FDomainParameters.A != null?FDomainParameters.A.Length:0) > 0)
				result = SBUtils.__Global.CloneArray(FDomainParameters.A);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_B))
			{
				if ((FDomainParameters.B != null?FDomainParameters.B.Length:0) > 0)
				result = SBUtils.__Global.CloneArray(FDomainParameters.B);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_N))
			{
				if ((FDomainParameters.N != null?FDomainParameters.N.Length:0) > 0)
				result = SBUtils.__Global.CloneArray(FDomainParameters.N);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_X))
			{
				if ((FDomainParameters.X != null?FDomainParameters.X.Length:0) > 0)
				result = SBUtils.__Global.CloneArray(FDomainParameters.X);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_Y))
			{
				if ((FDomainParameters.Y != null?FDomainParameters.Y.Length:0) > 0)
				result = SBUtils.__Global.CloneArray(FDomainParameters.Y);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_BP))
			{
				// Encoded with the same two passes as Q. PointToBuffer with FS 0 reports the size,
				// and a size of 0 returns the default unchanged.
				if ((FDomainParameters.X != null?FDomainParameters.X.Length:0) > 0 && (FDomainParameters.Y != null?FDomainParameters.Y.Length:0) > 0)
				{
					FS = 0;
					SBECCommon.__Global.PointToBuffer(FDomainParameters.X, FDomainParameters.Y, FDomainParameters, ref result, 
						ref FS, FCompressPoints, FHybridPoints);
					if (FS == 0)
					return result;
					SBUtils.__Global.SetLength(ref result, FS);
					SBECCommon.__Global.PointToBuffer(FDomainParameters.X, FDomainParameters.Y, FDomainParameters, ref result, 
						ref FS, FCompressPoints, FHybridPoints);
					SBUtils.__Global.SetLength(ref result, FS);
				}
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_QX))
			{
				if (FPublicKey && (FQX != null?FQX.Length:0) > 0)
				result = SBUtils.__Global.CloneArray(FQX);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_QY))
			{
				if (FPublicKey && (FQY != null?FQY.Length:0) > 0)
				result = SBUtils.__Global.CloneArray(FQY);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_Q))
			{
				// In normal mode this returns the cached encoding in FQ when present; otherwise it
				// encodes from the coordinates and stores that encoding in FQ for later calls. In
				// raw mode the coordinates are empty, so the else-branch returns the stored bytes.
				if (FPublicKey && (FQX != null?FQX.Length:0) > 0 && (FQY != null?FQY.Length:0) > 0)
				{
					if ((FQ != null?FQ.Length:0) > 0)
					{
						SBUtils.__Global.SetLength(ref result, (FQ != null?FQ.Length:0));
						SBUtils.__Global.SBMove(FQ, 0, result, 0, (FQ != null?FQ.Length:0));
						return result;
					}
					FS = 0;
					SBECCommon.__Global.PointToBuffer(FQX, FQY, FDomainParameters, ref result, ref FS, FCompressPoints, FHybridPoints)
						;
					if (FS == 0)
					return result;
					SBUtils.__Global.SetLength(ref result, FS);
					SBECCommon.__Global.PointToBuffer(FQX, FQY, FDomainParameters, ref result, ref FS, FCompressPoints, FHybridPoints)
						;
					SBUtils.__Global.SetLength(ref result, FS);
					SBUtils.__Global.SetLength(ref FQ, FS);
					SBUtils.__Global.SBMove(result, 0, FQ, 0, FS);
				}
				else
				if (FPublicKey && FRawPoints && (FQ != null?FQ.Length:0) > 0)
				result = SBUtils.__Global.CloneArray(FQ);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_SEED))
			{
				result = SBUtils.__Global.CloneArray(FDomainParameters.Seed);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_D))
			{
				if (FSecretKey && (FD != null?FD.Length:0) > 0)
				result = SBUtils.__Global.CloneArray(FD);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_COMPRESS_POINTS))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromBool(FCompressPoints);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_HYBRID_POINTS))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromBool(FHybridPoints);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_RAW_POINT_FORMAT))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromBool(FRawPoints);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM))
			{
				// The stored hash algorithm code is returned as its OID.
				result = SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlgorithm);
			}
			else
			{
				result = base.GetKeyProp(PropID, Default);
			}
			return result;
		}
		
		/// <summary>
		/// Every call clears the cached validity first, even for an unrelated property handed to
		/// the base class. Byte properties are copied, integer ones are parsed with
		/// GetIntegerPropFromBuffer (default 0), and boolean ones with GetBoolFromBuffer (default
		/// false).
		/// </summary>
		public override void  SetKeyProp(byte[] PropID, byte[] Value)
		{
			int FS = 0, FS2 = 0;
			byte[] P = null;
			byte[] V = null;
			
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
			{
				FDomainParameters.CurveOID = Value;
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT))
			{
				FDomainParameters.Curve = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD))
			{
				// Only the custom field OID is accepted; any other value throws and leaves Field
				// unchanged.
				if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_FLD_CUSTOM))
				FDomainParameters.Field = 0x6100;
				else
				throw new EElBuiltInCryptoProviderError(88069, "Unknown elliptic curve field");
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT))
			{
				FDomainParameters.Field = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE))
			{
				if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_FLD_TYPE_FP))
				FDomainParameters.FieldType = 0x6001;
				else
				if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_FLD_TYPE_F2M))
				FDomainParameters.FieldType = 0x6002;
				else
				throw new EElBuiltInCryptoProviderError(88069, "Unknown elliptic curve field");
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT))
			{
				FDomainParameters.FieldType = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_P))
			{
				FDomainParameters.P = SBUtils.__Global.CloneArray(Value);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_M))
			{
				FDomainParameters.M = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_K1))
			{
				FDomainParameters.K1 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_K2))
			{
				FDomainParameters.K2 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_K3))
			{
				FDomainParameters.K3 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_K4))
			{
				FDomainParameters.K4 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_A))
			{
				FDomainParameters.A = SBUtils.__Global.CloneArray(Value);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_B))
			{
				FDomainParameters.B = SBUtils.__Global.CloneArray(Value);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_N))
			{
				FDomainParameters.N = SBUtils.__Global.CloneArray(Value);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_H))
			{
				FDomainParameters.H = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_X))
			{
				FDomainParameters.X = SBUtils.__Global.CloneArray(Value);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_Y))
			{
				FDomainParameters.Y = SBUtils.__Global.CloneArray(Value);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_SEED))
			{
				FDomainParameters.Seed = SBUtils.__Global.CloneArray(Value);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_BP))
			{
				// Decoding the base point relies on the field already set in FDomainParameters.
				// The first BufferToPoint call with zero lengths only sizes X and Y. A zero size
				// means the bytes could not be decoded, and an error naming the property is
				// raised.
				FS = 0;
				FS2 = 0;
				SBECCommon.__Global.BufferToPoint(Value, FDomainParameters, ref P, ref FS, ref V, ref FS2);
				if (FS == 0 || FS2 == 0)
				throw new EElBuiltInCryptoProviderError(88069, "Unsupported property value ({0})", 
					SBStrUtils.__Global.UTF8ToStr(SBCryptoProv.__Global.SB_KEYPROP_EC_BP));
				SBUtils.__Global.SetLength(ref P, FS);
				SBUtils.__Global.SetLength(ref V, FS2);
				SBECCommon.__Global.BufferToPoint(Value, FDomainParameters, ref P, ref FS, ref V, ref FS2);
				SBUtils.__Global.SetLength(ref P, FS);
				SBUtils.__Global.SetLength(ref V, FS2);
				FDomainParameters.X = P;
				FDomainParameters.Y = V;
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_QX))
			{
				// Changing either coordinate empties FQ so GetKeyProp(Q) re-encodes. The key
				// counts as public only once both coordinates are non-empty.
				FQX = SBUtils.__Global.CloneArray(Value);
				SBUtils.__Global.SetLength(ref FQ, 0);
				FPublicKey = ((((FQX != null?FQX.Length:0) > 0 && (FQY != null?FQY.Length:0) > 0))?true:false);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_QY))
			{
				FQY = SBUtils.__Global.CloneArray(Value);
				SBUtils.__Global.SetLength(ref FQ, 0);
				FPublicKey = ((((FQX != null?FQX.Length:0) > 0 && (FQY != null?FQY.Length:0) > 0))?true:false);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_Q))
			{
				FS = 0;
				FS2 = 0;
				// An empty or null value is ignored and leaves the current point in place.
				if ((Value != null?Value.Length:0) < 1)
				return ;
				// Raw mode stores the bytes unchanged and marks the key public without decoding or
				// touching the compression flags.
				if (FRawPoints)
				{
					FQ = SBUtils.__Global.CloneArray(Value);
					FPublicKey = true;
					return ;
				}
				// The first byte is read before decoding because it drives the compression flags
				// set below.
				byte b = Value[0];
				SBECCommon.__Global.BufferToPoint(Value, FDomainParameters, ref FQX, ref FS, ref FQY, ref FS2);
				if (FS == 0 || FS2 == 0)
				throw new EElBuiltInCryptoProviderError(88069, "Unsupported property value ({0})", 
					SBStrUtils.__Global.UTF8ToStr(SBCryptoProv.__Global.SB_KEYPROP_EC_Q));
				SBUtils.__Global.SetLength(ref FQX, FS);
				SBUtils.__Global.SetLength(ref FQY, FS2);
				SBECCommon.__Global.BufferToPoint(Value, FDomainParameters, ref FQX, ref FS, ref FQY, ref FS2);
				SBUtils.__Global.SetLength(ref FQX, FS);
				SBUtils.__Global.SetLength(ref FQY, FS2);
				FPublicKey = ((((FQX != null?FQX.Length:0) > 0 && (FQY != null?FQY.Length:0) > 0))?true:false);
				// The caller's exact encoding is cached in FQ, so GetKeyProp(Q) later returns
				// these same bytes.
				SBUtils.__Global.SetLength(ref FQ, (Value != null?Value.Length:0));
				SBUtils.__Global.SBMove(Value, 0, FQ, 0, (Value != null?Value.Length:0));
				// Prefix 0x02 or 0x03 marks a compressed point, and 0x06 or 0x07 a hybrid one. Any
				// other prefix, such as 0x04, clears both flags. The compressed case leaves
				// FHybridPoints as it was.
				if (b == 0x02 || b == 0x03)
				FCompressPoints = true;
				else
				if (b == 0x06 || b == 0x07)
				{
					FCompressPoints = true;
					FHybridPoints = true;
				}
				else
				{
					FCompressPoints = false;
					FHybridPoints = false;
				}
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_D))
			{
				// The key counts as secret only for a non-empty value, so setting an empty d turns
				// the secret part off.
				FD = SBUtils.__Global.CloneArray(Value);
				FSecretKey = ((((FD != null?FD.Length:0) > 0))?true:false);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_COMPRESS_POINTS))
			{
				FCompressPoints = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_HYBRID_POINTS))
			{
				FHybridPoints = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_RAW_POINT_FORMAT))
			{
				FRawPoints = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM))
			{
				FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(Value);
			}
			else
			{
				base.SetKeyProp(PropID, Value);
			}
			SBUtils.__Global.ReleaseArray(ref P);
			SBUtils.__Global.ReleaseArray(ref V);
		}
		
		/// <summary>
		/// This key keeps no asynchronous state, and the answer is fixed at false.
		/// </summary>
		public override bool AsyncOperationFinished()
		{
			bool result = false;
			return result;
		}
		
		/// <summary>
		/// Domain parameters, d (unless PublicOnly), QX and QY must all match by length and content,
		/// plus FQ in raw mode. Source values come through GetKeyProp, so a missing part on both
		/// sides compares equal.
		/// </summary>
		public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = null)
		{
			byte[] B = null;
			bool result = false;
			try
			{
				result = false;
				// Each later comparison checks lengths before CompareMem, so the memory compare
				// never reads past the shorter array. Curve OIDs are not compared, only the
				// integer curve code and the explicit values.
				if (Algorithm != Source.Algorithm)
				{
					return result;
				}
				result = SBUtils.__Global.CompareContent(GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, null), 
					Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, null));
				B = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P, null);
				result = ((result && (FDomainParameters.P != null?FDomainParameters.P.Length:0) == (B != null?B.Length:0)) && SBUtils.__Global.CompareMem(FDomainParameters.P, 0, B, 0, (FDomainParameters.P != null?FDomainParameters.P.Length:0)));
				B = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A, null);
				result = ((result && (FDomainParameters.A != null?FDomainParameters.A.Length:0) == (B != null?B.Length:0)) && SBUtils.__Global.CompareMem(FDomainParameters.A, 0, B, 0, (FDomainParameters.A != null?FDomainParameters.A.Length:0)));
				B = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B, null);
				result = ((result && (FDomainParameters.B != null?FDomainParameters.B.Length:0) == (B != null?B.Length:0)) && SBUtils.__Global.CompareMem(FDomainParameters.B, 0, B, 0, (FDomainParameters.B != null?FDomainParameters.B.Length:0)));
				B = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
				result = ((result && (FDomainParameters.N != null?FDomainParameters.N.Length:0) == (B != null?B.Length:0)) && SBUtils.__Global.CompareMem(FDomainParameters.N, 0, B, 0, (FDomainParameters.N != null?FDomainParameters.N.Length:0)));
				B = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X, null);
				result = ((result && (FDomainParameters.X != null?FDomainParameters.X.Length:0) == (B != null?B.Length:0)) && SBUtils.__Global.CompareMem(FDomainParameters.X, 0, B, 0, (FDomainParameters.X != null?FDomainParameters.X.Length:0)));
				B = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y, null);
				result = ((result && (FDomainParameters.Y != null?FDomainParameters.Y.Length:0) == (B != null?B.Length:0)) && SBUtils.__Global.CompareMem(FDomainParameters.Y, 0, B, 0, (FDomainParameters.Y != null?FDomainParameters.Y.Length:0)));
				B = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
				result = result && (PublicOnly || (((FD != null?FD.Length:0) == (B != null?B.Length:0)) && SBUtils.__Global.CompareMem(FD, 0, B, 0, (FD != null?FD.Length:0))));
				B = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null);
				result = ((result && (FQX != null?FQX.Length:0) == (B != null?B.Length:0)) && SBUtils.__Global.CompareMem(FQX, 0, B, 0, (FQX != null?FQX.Length:0)));
				B = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null);
				result = ((result && (FQY != null?FQY.Length:0) == (B != null?B.Length:0)) && SBUtils.__Global.CompareMem(FQY, 0, B, 0, (FQY != null?FQY.Length:0)));
				// The source's Q is compared only when this key is in raw mode. It is fetched
				// through GetKeyProp, which may encode and cache it on the source side.
				if (FRawPoints)
				{
					B = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
					result = ((result && (FQ != null?FQ.Length:0) == (B != null?B.Length:0)) && SBUtils.__Global.CompareMem(FQ, 0, B, 0, (FQ != null?FQ.Length:0)));
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref B);
			}
			return result;
		}
		
		/// <summary>
		/// Runs the same comparisons as Equals with PublicOnly set, but without the raw-mode Q
		/// check: curve code, explicit domain values and public coordinates. A key with empty
		/// coordinates matches another whose GetKeyProp also returns empty coordinates.
		/// </summary>
		public override bool Matches(TElCustomCryptoKey Source, TElCPParameters Params = null)
		{
			byte[] B = null;
			bool result = false;
			try
			{
				result = false;
				if (Algorithm != Source.Algorithm)
				{
					return result;
				}
				result = SBUtils.__Global.CompareContent(GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, null), 
					Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, null));
				B = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P, null);
				result = ((result && (FDomainParameters.P != null?FDomainParameters.P.Length:0) == (B != null?B.Length:0)) && SBUtils.__Global.CompareMem(FDomainParameters.P, 0, B, 0, (FDomainParameters.P != null?FDomainParameters.P.Length:0)));
				B = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A, null);
				result = ((result && (FDomainParameters.A != null?FDomainParameters.A.Length:0) == (B != null?B.Length:0)) && SBUtils.__Global.CompareMem(FDomainParameters.A, 0, B, 0, (FDomainParameters.A != null?FDomainParameters.A.Length:0)));
				B = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B, null);
				result = ((result && (FDomainParameters.B != null?FDomainParameters.B.Length:0) == (B != null?B.Length:0)) && SBUtils.__Global.CompareMem(FDomainParameters.B, 0, B, 0, (FDomainParameters.B != null?FDomainParameters.B.Length:0)));
				B = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
				result = ((result && (FDomainParameters.N != null?FDomainParameters.N.Length:0) == (B != null?B.Length:0)) && SBUtils.__Global.CompareMem(FDomainParameters.N, 0, B, 0, (FDomainParameters.N != null?FDomainParameters.N.Length:0)));
				B = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X, null);
				result = ((result && (FDomainParameters.X != null?FDomainParameters.X.Length:0) == (B != null?B.Length:0)) && SBUtils.__Global.CompareMem(FDomainParameters.X, 0, B, 0, (FDomainParameters.X != null?FDomainParameters.X.Length:0)));
				B = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y, null);
				result = ((result && (FDomainParameters.Y != null?FDomainParameters.Y.Length:0) == (B != null?B.Length:0)) && SBUtils.__Global.CompareMem(FDomainParameters.Y, 0, B, 0, (FDomainParameters.Y != null?FDomainParameters.Y.Length:0)));
				B = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null);
				result = ((result && (FQX != null?FQX.Length:0) == (B != null?B.Length:0)) && SBUtils.__Global.CompareMem(FQX, 0, B, 0, (FQX != null?FQX.Length:0)));
				B = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null);
				result = ((result && (FQY != null?FQY.Length:0) == (B != null?B.Length:0)) && SBUtils.__Global.CompareMem(FQY, 0, B, 0, (FQY != null?FQY.Length:0)));
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref B);
			}
			return result;
		}
		
		public override TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return TElBuiltInECCryptoKey.MetaClass.Instance;
		}
		
		public new class MetaClass : TElBuiltInCryptoKey.MetaClass
		{
			
			public static readonly MetaClass Instance;
			
			protected MetaClass()
			{
			}
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			public override System.Type ActualType()
			{
				return typeof(TElBuiltInECCryptoKey);
			}
			
			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElBuiltInECCryptoKey(CryptoProvider);
			}
		}
	}
}
