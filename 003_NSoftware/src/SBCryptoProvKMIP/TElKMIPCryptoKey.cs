using System;
using System.Collections.Generic;
using SBCryptoProv;
using SBKMIPCommon;
using SBTypes;
using K = SBKMIPConstants.__Global;
using CP = SBCryptoProv.__Global;
using U = SBCryptoProvUtils.__Global;
using C = SBConstants.__Global;

namespace SBCryptoProvKMIP
{
	/// <summary>
	/// A key held by a KMIP server: the object only keeps the server's Unique Identifier(s) (a
	/// symmetric key or a private key in FUniqueIdentifier, the public key of a pair in
	/// FPublicUniqueIdentifier); Generate creates it there, Import* registers it, Export* gets it back
	/// (transparent key formats), DestroyKey destroys it. Key parts travel between the library's key
	/// blobs and the KMIP values through a key of the built-in provider (its key properties), so the
	/// blob forms are those of the built-in keys. Mode, IV and the domain parameters asked for
	/// (curve, DSA/DH groups) are kept locally; ID and subject also go to the server as attributes.
	/// </summary>
	internal class TElKMIPCryptoKey : TElCustomCryptoKey
	{
		protected internal int FAlgorithm;
		protected internal string FUniqueIdentifier;
		protected internal string FPublicUniqueIdentifier;
		protected internal TElKMIPCryptoKeyContainer FKeyContainer;
		protected internal int FMode;
		protected internal byte[] FIV;
		protected internal int FBits;
		protected internal Dictionary<string, byte[]> FProps;

		public TElKMIPCryptoKey(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			FAlgorithm = C.SB_ALGORITHM_UNKNOWN;
			FUniqueIdentifier = "";
			FPublicUniqueIdentifier = "";
			FIV = SBUtils.__Global.EmptyArray();
			FProps = new Dictionary<string, byte[]>();
		}

		public override void Destroy()
		{
			FKeyContainer = null;
			FProps.Clear();
			base.Destroy();
		}

		protected internal TElKMIPSession Session
		{
			get
			{
				TElKMIPCryptoProvider P = FCryptoProvider as TElKMIPCryptoProvider;
				if (P == null || P.FKMIPSession == null)
					throw new EElKMIPCryptoProviderError(88104, "KMIP session not found");
				return P.FKMIPSession;
			}
		}

		private bool IsEC { get { return FAlgorithm == C.SB_ALGORITHM_PK_EC || FAlgorithm == C.SB_ALGORITHM_PK_ECDSA || FAlgorithm == C.SB_ALGORITHM_PK_ECDH || FAlgorithm == 29702; } }

		private bool IsSymmetric { get { return C.IsSymmetricKeyAlgorithm(FAlgorithm) || C.IsMACAlgorithm(FAlgorithm); } }

		private static string PropName(byte[] PropID)
		{
			return SBUtils.__Global.StringOfBytes(PropID);
		}

		private byte[] LocalProp(byte[] PropID)
		{
			byte[] V;
			return FProps.TryGetValue(PropName(PropID), out V) ? V : null;
		}

		#region Abstract members

		protected internal override int GetAlgorithm() { return FAlgorithm; }
		protected internal override TElCustomCryptoKeyContainer GetKeyContainer() { return FKeyContainer; }
		protected internal override int GetMode() { return FMode; }
		protected internal override void SetMode(int Value) { FMode = Value; }
		protected internal override byte[] GetIV() { return SBUtils.__Global.CloneArray(FIV); }
		protected internal override void SetIV(byte[] Value) { FIV = SBUtils.__Global.CloneArray(Value); }

		/// <summary>
		/// The handle of the key on the server: its own identifier, the public one for a public-only key.
		/// </summary>
		protected internal override string GetKeyHandle()
		{
			return FUniqueIdentifier.Length > 0 ? FUniqueIdentifier : FPublicUniqueIdentifier;
		}

		protected internal override bool GetIsValid() { return GetKeyHandle().Length > 0; }
		protected internal override bool GetIsPersistent() { return GetIsValid(); }
		protected internal override bool GetIsExportable() { return GetIsValid(); }

		/// <summary>
		/// A symmetric key is secret once the server holds it; a key pair is secret when its private
		/// object is known (FUniqueIdentifier), public when its public object is.
		/// </summary>
		protected internal override bool GetIsSecret()
		{
			return FUniqueIdentifier.Length > 0;
		}

		protected internal override bool GetIsPublic()
		{
			return !IsSymmetric && FPublicUniqueIdentifier.Length > 0;
		}

		/// <summary>
		/// The Cryptographic Length attribute of the key, asked of the server once.
		/// </summary>
		protected internal override int GetBits()
		{
			if (FBits == 0 && GetIsValid())
			{
				byte[] V = Session.GetAttributeValue(GetKeyHandle(), SBUtils.__Global.BytesOfString("Cryptographic Length"), null);
				if (V != null && V.Length == 4)
					FBits = (V[0] << 24) | (V[1] << 16) | (V[2] << 8) | V[3];
			}
			return FBits;
		}

		/// <summary>
		/// The key bytes of a symmetric key (fetched from the server); empty for key pairs.
		/// </summary>
		protected internal override byte[] GetValue()
		{
			if (!IsSymmetric || !GetIsValid())
				return SBUtils.__Global.EmptyArray();
			return ReadSecret();
		}

		protected internal override void SetValue(byte[] Value)
		{
			ImportSecret(Value, 0, Value != null ? Value.Length : 0, null);
		}

		#endregion

		/// <summary>
		/// Forgets the server identifiers (the server objects stay).
		/// </summary>
		public override void Reset()
		{
			FUniqueIdentifier = "";
			FPublicUniqueIdentifier = "";
			FBits = 0;
			FIV = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Destroys the server objects of the key (deactivating them first when active).
		/// </summary>
		protected internal void DestroyKey()
		{
			TElKMIPSession S = Session;
			if (FUniqueIdentifier.Length > 0)
				S.DeactivateObjectIfActive(FUniqueIdentifier);
			if (FPublicUniqueIdentifier.Length > 0 && FPublicUniqueIdentifier != FUniqueIdentifier)
				S.DeactivateObjectIfActive(FPublicUniqueIdentifier);
			if (FUniqueIdentifier.Length > 0 && FPublicUniqueIdentifier.Length > 0 && FPublicUniqueIdentifier != FUniqueIdentifier)
				S.DestroyKeyPair(FUniqueIdentifier, FPublicUniqueIdentifier);
			else if (GetIsValid())
				S.DestroyObject(GetKeyHandle());
			Reset();
		}

		/// <summary>
		/// Creates the key on the server: a symmetric key (Create) or a key pair (Create Key Pair; an
		/// EC key takes its curve from the parameters or the key's own curve property).
		/// </summary>
		public override void Generate(int Bits, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			TElKMIPSession S = Session;
			if (IsSymmetric)
			{
				if (Bits <= 0)
				{
					int KeyLen = 0, BlockLen = 0;
					__Global.GetDefaultKeyAndBlockLengths(FAlgorithm, ref KeyLen, ref BlockLen);
					Bits = KeyLen * 8;
				}
				string Id = "";
				S.CreateKey(FAlgorithm, Bits, ref Id);
				FUniqueIdentifier = Id;
				FPublicUniqueIdentifier = "";
			}
			else
			{
				byte[] CurveBuf = U.GetBufferTypeParameter(Params, CP.SB_KEYPROP_EC_CURVE_INT, LocalProp(CP.SB_KEYPROP_EC_CURVE_INT));
				int Curve = CurveBuf != null && CurveBuf.Length > 0 ? U.GetIntegerPropFromBuffer(CurveBuf, 0) : 0;
				string Priv = "", Pub = "";
				S.CreateKeyPair(FAlgorithm, Bits, Curve, ref Priv, ref Pub);
				FUniqueIdentifier = Priv;
				FPublicUniqueIdentifier = Pub;
				if (Curve != 0)
					FProps[PropName(CP.SB_KEYPROP_EC_CURVE_INT)] = CurveBuf;
			}
			FBits = Bits;
			ApplyIdentityParams(Params);
		}

		/// <summary>
		/// ID and subject given with the parameters become attributes of the new server object(s).
		/// </summary>
		private void ApplyIdentityParams(TElCPParameters Params)
		{
			if (Params == null)
				return;
			byte[] Id = Params.GetFirstValueByOID(CP.SB_KEYPROP_ID);
			if (Id != null && Id.Length > 0)
				SetKeyProp(CP.SB_KEYPROP_ID, Id);
			byte[] Subject = Params.GetFirstValueByOID(CP.SB_KEYPROP_SUBJECT);
			if (Subject != null && Subject.Length > 0)
				SetKeyProp(CP.SB_KEYPROP_SUBJECT, Subject);
		}

		/// <summary>
		/// A built-in key of this algorithm with the domain parameters the parameters (or this key)
		/// carry, to read or write key blobs.
		/// </summary>
		private TElCustomCryptoKey CreateBuiltInKey(TElCPParameters Params)
		{
			TElCustomCryptoKey Key = SBCryptoProvBuiltIn.__Global.BuiltInCryptoProvider().CreateKey(FAlgorithm, 0, null);
			byte[][] Domain;
			if (IsEC)
				Domain = new byte[][] { CP.SB_KEYPROP_EC_CURVE_INT };
			else if (FAlgorithm == C.SB_ALGORITHM_PK_DH)
				Domain = new byte[][] { CP.SB_KEYPROP_DH_P, CP.SB_KEYPROP_DH_G };
			else if (FAlgorithm == C.SB_ALGORITHM_PK_DSA)
				Domain = new byte[][] { CP.SB_KEYPROP_DSA_P, CP.SB_KEYPROP_DSA_Q, CP.SB_KEYPROP_DSA_G };
			else
				Domain = new byte[0][];
			foreach (byte[] Prop in Domain)
			{
				byte[] V = U.GetBufferTypeParameter(Params, Prop, LocalProp(Prop));
				if (V != null && V.Length > 0)
				{
					Key.SetKeyProp(Prop, V);
					FProps[PropName(Prop)] = V;
				}
			}
			return Key;
		}

		private static void ReleaseBuiltIn(ref TElCustomCryptoKey Key)
		{
			SBCryptoProvBuiltIn.__Global.BuiltInCryptoProvider().ReleaseKey(ref Key);
		}

		private static byte[] Prop(TElCustomCryptoKey Key, byte[] PropID)
		{
			return Key.GetKeyProp(PropID, SBUtils.__Global.EmptyArray());
		}

		/// <summary>
		/// The KMIP value of the public part of a built-in key.
		/// </summary>
		private TElKMIPKeyValue PublicValue(TElCustomCryptoKey Key, ref int KeyFormat)
		{
			switch (FAlgorithm)
			{
				case C.SB_ALGORITHM_PK_RSA:
					KeyFormat = K.SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_RSA_PUBLIC_KEY;
					return new TElKMIPTransparentRSAPublicKeyValue(Prop(Key, CP.SB_KEYPROP_RSA_M), Prop(Key, CP.SB_KEYPROP_RSA_E));
				case C.SB_ALGORITHM_PK_DSA:
					KeyFormat = K.SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_DSA_PUBLIC_KEY;
					return new TElKMIPTransparentDSAPublicKeyValue(Prop(Key, CP.SB_KEYPROP_DSA_P), Prop(Key, CP.SB_KEYPROP_DSA_Q), Prop(Key, CP.SB_KEYPROP_DSA_G), Prop(Key, CP.SB_KEYPROP_DSA_Y));
				case C.SB_ALGORITHM_PK_DH:
					KeyFormat = K.SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_DH_PUBLIC_KEY;
					return new TElKMIPTransparentDHPublicKeyValue(Prop(Key, CP.SB_KEYPROP_DH_P), Prop(Key, CP.SB_KEYPROP_DH_G), Prop(Key, CP.SB_KEYPROP_DH_Y));
				default:
					KeyFormat = K.SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_EC_PUBLIC_KEY;
					return new TElKMIPTransparentECPublicKeyValue(SBKMIPCommon.__Global.KMIPEllipticCurve(U.GetIntegerPropFromBuffer(Prop(Key, CP.SB_KEYPROP_EC_CURVE_INT), 0)), Prop(Key, CP.SB_KEYPROP_EC_Q));
			}
		}

		/// <summary>
		/// The KMIP value of the private part of a built-in key (RSA from its PKCS#1 blob, so the CRT
		/// parts travel too).
		/// </summary>
		private TElKMIPKeyValue PrivateValue(TElCustomCryptoKey Key, byte[] Blob, ref int KeyFormat)
		{
			switch (FAlgorithm)
			{
				case C.SB_ALGORITHM_PK_RSA:
				{
					KeyFormat = K.SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_RSA_PRIVATE_KEY;
					TElKMIPTransparentRSAPrivateKeyValue V = new TElKMIPTransparentRSAPrivateKeyValue(Prop(Key, CP.SB_KEYPROP_RSA_M));
					V.PublicExponent = Prop(Key, CP.SB_KEYPROP_RSA_E);
					V.PrivateExponent = Prop(Key, CP.SB_KEYPROP_RSA_D);
					byte[][] P = new byte[8][];
					int[] L = new int[8];
					SBRSA.__Global.DecodePrivateKey(Blob, ref P[0], ref L[0], ref P[1], ref L[1], ref P[2], ref L[2], ref P[3], ref L[3], ref P[4], ref L[4], ref P[5], ref L[5], ref P[6], ref L[6], ref P[7], ref L[7]);
					for (int i = 0; i < 8; i++)
						P[i] = new byte[L[i]];
					if (SBRSA.__Global.DecodePrivateKey(Blob, ref P[0], ref L[0], ref P[1], ref L[1], ref P[2], ref L[2], ref P[3], ref L[3], ref P[4], ref L[4], ref P[5], ref L[5], ref P[6], ref L[6], ref P[7], ref L[7]))
					{
						V.P = SBUtils.__Global.CloneArray(P[3], 0, L[3]);
						V.Q = SBUtils.__Global.CloneArray(P[4], 0, L[4]);
						V.PrimeExponentP = SBUtils.__Global.CloneArray(P[5], 0, L[5]);
						V.PrimeExponentQ = SBUtils.__Global.CloneArray(P[6], 0, L[6]);
						V.CRTCoefficient = SBUtils.__Global.CloneArray(P[7], 0, L[7]);
					}
					return V;
				}
				case C.SB_ALGORITHM_PK_DSA:
					KeyFormat = K.SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_DSA_PRIVATE_KEY;
					return new TElKMIPTransparentDSAPrivateKeyValue(Prop(Key, CP.SB_KEYPROP_DSA_P), Prop(Key, CP.SB_KEYPROP_DSA_Q), Prop(Key, CP.SB_KEYPROP_DSA_G), Prop(Key, CP.SB_KEYPROP_DSA_X));
				case C.SB_ALGORITHM_PK_DH:
					KeyFormat = K.SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_DH_PRIVATE_KEY;
					return new TElKMIPTransparentDHPrivateKeyValue(Prop(Key, CP.SB_KEYPROP_DH_P), Prop(Key, CP.SB_KEYPROP_DH_G), Prop(Key, CP.SB_KEYPROP_DH_X));
				default:
					KeyFormat = K.SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_EC_PRIVATE_KEY;
					return new TElKMIPTransparentECPrivateKeyValue(SBKMIPCommon.__Global.KMIPEllipticCurve(U.GetIntegerPropFromBuffer(Prop(Key, CP.SB_KEYPROP_EC_CURVE_INT), 0)), Prop(Key, CP.SB_KEYPROP_EC_D));
			}
		}

		private static void FillBlock(TElKMIPKeyBlock Block, int KeyFormat, int Algorithm, int Bits, TElKMIPKeyValue Value)
		{
			Block.KeyFormatType = KeyFormat;
			Block.CryptographicAlgorithm = Algorithm;
			Block.CryptographicLength = Bits;
			Block.KeyValue = Value;
		}

		/// <summary>
		/// Registers a symmetric key (its bytes) or a private key (a key blob of the built-in form);
		/// with SB_KEYPROP_KMIP_CREATE_PUBLIC set, the public key of the pair is registered beside it
		/// and both are linked.
		/// </summary>
		public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			TElKMIPSession S = Session;
			byte[] Id = U.GetBufferTypeParameter(Params, CP.SB_KEYPROP_ID, SBUtils.__Global.EmptyArray());
			if (IsSymmetric)
			{
				byte[] KeyBytes = SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);
				TElKMIPSymmetricKeyObject Obj = new TElKMIPSymmetricKeyObject();
				try
				{
					FillBlock(Obj.KeyBlock, K.SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_SYMMETRIC_KEY, SBKMIPCommon.__Global.KMIPSymmetricKeyAlgorithm(FAlgorithm), Size * 8,
						new TElKMIPTransparentSymmetricKeyValue(KeyBytes));
					string Uid = "";
					S.RegisterObject(Obj, Id, ref Uid);
					FUniqueIdentifier = Uid;
					FPublicUniqueIdentifier = "";
					FBits = Size * 8;
				}
				finally
				{
					object T = Obj;
					SBUtils.__Global.FreeAndNil(ref T);
				}
				return;
			}
			TElCustomCryptoKey Key = CreateBuiltInKey(Params);
			try
			{
				byte[] Blob = SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);
				Key.ImportSecret(Blob, 0, Blob.Length, null);
				int Format = 0;
				TElKMIPPrivateKeyObject Priv = new TElKMIPPrivateKeyObject();
				try
				{
					FillBlock(Priv.KeyBlock, 0, SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(FAlgorithm), Key.Bits, PrivateValue(Key, Blob, ref Format));
					Priv.KeyBlock.KeyFormatType = Format;
					string Uid = "";
					S.RegisterObject(Priv, Id, ref Uid);
					FUniqueIdentifier = Uid;
				}
				finally
				{
					object T = Priv;
					SBUtils.__Global.FreeAndNil(ref T);
				}
				FBits = Key.Bits;
				if (U.GetBoolFromBuffer(U.GetBufferTypeParameter(Params, CP.SB_KEYPROP_KMIP_CREATE_PUBLIC, null), false))
				{
					RegisterPublic(Key, Id);
					S.CreateKeyLink(FUniqueIdentifier, FPublicUniqueIdentifier);
				}
			}
			finally
			{
				ReleaseBuiltIn(ref Key);
			}
			ApplyIdentityParams(Params);
		}

		/// <summary>
		/// Registers a public key (a key blob of the built-in form); a private key imported before is
		/// linked to it.
		/// </summary>
		public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			if (IsSymmetric)
				throw new EElKMIPCryptoProviderError(88103, "Wrong key type");
			TElCustomCryptoKey Key = CreateBuiltInKey(Params);
			try
			{
				byte[] Blob = SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);
				Key.ImportPublic(Blob, 0, Blob.Length, null);
				RegisterPublic(Key, U.GetBufferTypeParameter(Params, CP.SB_KEYPROP_ID, SBUtils.__Global.EmptyArray()));
				if (FBits == 0)
					FBits = Key.Bits;
			}
			finally
			{
				ReleaseBuiltIn(ref Key);
			}
			if (FUniqueIdentifier.Length > 0)
				Session.CreateKeyLink(FUniqueIdentifier, FPublicUniqueIdentifier);
		}

		private void RegisterPublic(TElCustomCryptoKey Key, byte[] Id)
		{
			int Format = 0;
			TElKMIPPublicKeyObject Pub = new TElKMIPPublicKeyObject();
			try
			{
				FillBlock(Pub.KeyBlock, 0, SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(FAlgorithm), Key.Bits, PublicValue(Key, ref Format));
				Pub.KeyBlock.KeyFormatType = Format;
				string Uid = "";
				Session.RegisterObject(Pub, Id, ref Uid);
				FPublicUniqueIdentifier = Uid;
			}
			finally
			{
				object T = Pub;
				SBUtils.__Global.FreeAndNil(ref T);
			}
		}

		/// <summary>
		/// Size query first (Size 0 or no buffer gives the needed size), as the library's keys do.
		/// </summary>
		private static void CopyOut(byte[] Source, ref byte[] Buffer, int StartIndex, ref int Size)
		{
			int Len = Source != null ? Source.Length : 0;
			if (Size == 0 || Buffer == null)
			{
				Size = Len;
				return;
			}
			if (Size < Len)
				throw new EElKMIPCryptoProviderError(88070, "Output buffer is too small");
			Size = Len;
			SBUtils.__Global.SBMove(Source, 0, Buffer, StartIndex, Len);
		}

		/// <summary>
		/// The key as the server gives it (Get in a transparent format): symmetric key bytes, or the
		/// built-in private key blob of the pair.
		/// </summary>
		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			CopyOut(ReadSecret(), ref Buffer, StartIndex, ref Size);
		}

		private byte[] ReadSecret()
		{
			if (FUniqueIdentifier.Length == 0)
				throw new EElKMIPCryptoProviderError(88070, "Invalid key material");
			TElKMIPObject Obj = Session.ReadKey(FUniqueIdentifier, FAlgorithm, false);
			byte[] Result;
			if (IsSymmetric)
			{
				TElKMIPSymmetricKeyObject Sym = Obj as TElKMIPSymmetricKeyObject;
				TElKMIPTransparentSymmetricKeyValue V = Sym == null ? null : Sym.KeyBlock.KeyValue as TElKMIPTransparentSymmetricKeyValue;
				if (V == null)
					throw new EElKMIPCryptoProviderError(88070, "Invalid key material");
				Result = SBUtils.__Global.CloneArray(V.Key);
			}
			else
			{
				TElKMIPPrivateKeyObject Priv = Obj as TElKMIPPrivateKeyObject;
				if (Priv == null)
					throw new EElKMIPCryptoProviderError(88102, "Object is not a key");
				Result = BlobOf(Priv.KeyBlock.KeyValue, true);
			}
			return Result;
		}

		public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			if (IsSymmetric || FPublicUniqueIdentifier.Length == 0)
				throw new EElKMIPCryptoProviderError(88070, "Invalid key material");
			TElKMIPPublicKeyObject Pub = Session.ReadKey(FPublicUniqueIdentifier, FAlgorithm, true) as TElKMIPPublicKeyObject;
			if (Pub == null)
				throw new EElKMIPCryptoProviderError(88102, "Object is not a key");
			CopyOut(BlobOf(Pub.KeyBlock.KeyValue, false), ref Buffer, StartIndex, ref Size);
		}

		/// <summary>
		/// A transparent KMIP key value back into a key blob through a built-in key.
		/// </summary>
		private byte[] BlobOf(TElKMIPKeyValue Value, bool Secret)
		{
			if (Value is TElKMIPTransparentRSAPrivateKeyValue)
			{
				TElKMIPTransparentRSAPrivateKeyValue R = (TElKMIPTransparentRSAPrivateKeyValue)Value;
				byte[] Out = null;
				int OutSize = 0;
				SBRSA.__Global.EncodePrivateKey(R.Modulus, R.PublicExponent, R.PrivateExponent, R.P, R.Q, R.PrimeExponentP, R.PrimeExponentQ, R.CRTCoefficient, ref Out, ref OutSize);
				Out = new byte[OutSize];
				if (!SBRSA.__Global.EncodePrivateKey(R.Modulus, R.PublicExponent, R.PrivateExponent, R.P, R.Q, R.PrimeExponentP, R.PrimeExponentQ, R.CRTCoefficient, ref Out, ref OutSize))
					throw new EElKMIPCryptoProviderError(88070, "Invalid key material");
				return SBUtils.__Global.CloneArray(Out, 0, OutSize);
			}
			TElCustomCryptoKey Key = SBCryptoProvBuiltIn.__Global.BuiltInCryptoProvider().CreateKey(FAlgorithm, 0, null);
			try
			{
				if (Value is TElKMIPTransparentRSAPublicKeyValue)
				{
					Key.SetKeyProp(CP.SB_KEYPROP_RSA_M, ((TElKMIPTransparentRSAPublicKeyValue)Value).Modulus);
					Key.SetKeyProp(CP.SB_KEYPROP_RSA_E, ((TElKMIPTransparentRSAPublicKeyValue)Value).PublicExponent);
				}
				else if (Value is TElKMIPTransparentDSAPrivateKeyValue || Value is TElKMIPTransparentDSAPublicKeyValue)
				{
					TElKMIPTransparentDSAPrivateKeyValue Pr = Value as TElKMIPTransparentDSAPrivateKeyValue;
					TElKMIPTransparentDSAPublicKeyValue Pu = Value as TElKMIPTransparentDSAPublicKeyValue;
					Key.SetKeyProp(CP.SB_KEYPROP_DSA_P, Pr != null ? Pr.P : Pu.P);
					Key.SetKeyProp(CP.SB_KEYPROP_DSA_Q, Pr != null ? Pr.Q : Pu.Q);
					Key.SetKeyProp(CP.SB_KEYPROP_DSA_G, Pr != null ? Pr.G : Pu.G);
					if (Pr != null)
						Key.SetKeyProp(CP.SB_KEYPROP_DSA_X, Pr.X);
					else
						Key.SetKeyProp(CP.SB_KEYPROP_DSA_Y, Pu.Y);
				}
				else if (Value is TElKMIPTransparentECPrivateKeyValue)
				{
					TElKMIPTransparentECPrivateKeyValue E = (TElKMIPTransparentECPrivateKeyValue)Value;
					Key.SetKeyProp(CP.SB_KEYPROP_EC_CURVE_INT, U.GetBufferFromInteger(SBKMIPCommon.__Global.EllipticCurveFromKMIP(E.RecommendedCurve)));
					Key.SetKeyProp(CP.SB_KEYPROP_EC_D, E.D);
				}
				else if (Value is TElKMIPTransparentECPublicKeyValue)
				{
					TElKMIPTransparentECPublicKeyValue E = (TElKMIPTransparentECPublicKeyValue)Value;
					Key.SetKeyProp(CP.SB_KEYPROP_EC_CURVE_INT, U.GetBufferFromInteger(SBKMIPCommon.__Global.EllipticCurveFromKMIP(E.RecommendedCurve)));
					Key.SetKeyProp(CP.SB_KEYPROP_EC_Q, E.QString);
				}
				else
					throw new EElKMIPCryptoProviderError(88070, "Invalid key material");
				byte[] Out = null;
				int OutSize = 0;
				if (Secret)
				{
					Key.ExportSecret(ref Out, 0, ref OutSize, null);
					Out = new byte[OutSize];
					Key.ExportSecret(ref Out, 0, ref OutSize, null);
				}
				else
				{
					Key.ExportPublic(ref Out, 0, ref OutSize, null);
					Out = new byte[OutSize];
					Key.ExportPublic(ref Out, 0, ref OutSize, null);
				}
				return SBUtils.__Global.CloneArray(Out, 0, OutSize);
			}
			finally
			{
				ReleaseBuiltIn(ref Key);
			}
		}

		/// <summary>
		/// A copy that refers to the same server objects.
		/// </summary>
		public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
		{
			TElKMIPCryptoKey Result = new TElKMIPCryptoKey(FCryptoProvider);
			Result.FAlgorithm = FAlgorithm;
			Result.FUniqueIdentifier = FUniqueIdentifier;
			Result.FPublicUniqueIdentifier = FPublicUniqueIdentifier;
			Result.FMode = FMode;
			Result.FIV = SBUtils.__Global.CloneArray(FIV);
			Result.FBits = FBits;
			foreach (KeyValuePair<string, byte[]> P in FProps)
				Result.FProps[P.Key] = SBUtils.__Global.CloneArray(P.Value);
			return Result;
		}

		/// <summary>
		/// A copy that refers only to the public server object.
		/// </summary>
		public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)
		{
			TElKMIPCryptoKey Result = (TElKMIPCryptoKey)Clone(Params);
			Result.FUniqueIdentifier = "";
			return Result;
		}

		public override void ClearPublic()
		{
			FPublicUniqueIdentifier = "";
		}

		public override void ClearSecret()
		{
			FUniqueIdentifier = "";
		}

		/// <summary>
		/// KMIP identifiers, ID and subject (server attributes), the domain parameters kept locally,
		/// the bit length.
		/// </summary>
		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			if (SBUtils.__Global.CompareContent(PropID, CP.SB_KEYPROP_KMIP_UNIQUEIDENIFIER))
				return SBUtils.__Global.BytesOfString(FUniqueIdentifier);
			if (SBUtils.__Global.CompareContent(PropID, CP.SB_KEYPROP_KMIP_PUBLIC_UNIQUEIDENIFIER))
				return SBUtils.__Global.BytesOfString(FPublicUniqueIdentifier);
			if (SBUtils.__Global.CompareContent(PropID, CP.SB_KEYPROP_ID) || SBUtils.__Global.CompareContent(PropID, CP.SB_KEYPROP_SUBJECT))
			{
				byte[] Local = LocalProp(PropID);
				if (Local != null)
					return SBUtils.__Global.CloneArray(Local);
				if (!GetIsValid())
					return Default;
				return Session.GetAttributeValue(GetKeyHandle(), PropID, Default);
			}
			byte[] V = LocalProp(PropID);
			return V != null ? SBUtils.__Global.CloneArray(V) : Default;
		}

		/// <summary>
		/// Setting the KMIP identifier attaches the key to that server object; for a key pair the
		/// other half is found through the server's Link attributes (a lone object stands for both).
		/// ID and subject of a key on the server are written there too.
		/// </summary>
		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			if (SBUtils.__Global.CompareContent(PropID, CP.SB_KEYPROP_KMIP_UNIQUEIDENIFIER))
			{
				string Handle = SBUtils.__Global.StringOfBytes(Value);
				FBits = 0;
				if (IsSymmetric || Handle.Length == 0)
				{
					FUniqueIdentifier = Handle;
					FPublicUniqueIdentifier = "";
					return;
				}
				string Pub = Session.FindAssociatedKey(Handle, false);
				if (Pub.Length > 0)
				{
					FUniqueIdentifier = Handle;
					FPublicUniqueIdentifier = Pub;
					return;
				}
				string Priv = Session.FindAssociatedKey(Handle, true);
				FUniqueIdentifier = Priv.Length > 0 ? Priv : Handle;
				FPublicUniqueIdentifier = Handle;
				return;
			}
			if (SBUtils.__Global.CompareContent(PropID, CP.SB_KEYPROP_KMIP_PUBLIC_UNIQUEIDENIFIER))
			{
				FPublicUniqueIdentifier = SBUtils.__Global.StringOfBytes(Value);
				return;
			}
			FProps[PropName(PropID)] = SBUtils.__Global.CloneArray(Value);
			if ((SBUtils.__Global.CompareContent(PropID, CP.SB_KEYPROP_ID) || SBUtils.__Global.CompareContent(PropID, CP.SB_KEYPROP_SUBJECT)) && GetIsValid())
			{
				if (FUniqueIdentifier.Length > 0)
					Session.AddEditAttribute(FUniqueIdentifier, PropID, Value);
				if (FPublicUniqueIdentifier.Length > 0 && FPublicUniqueIdentifier != FUniqueIdentifier)
					Session.AddEditAttribute(FPublicUniqueIdentifier, PropID, Value);
			}
		}

		public override byte[] GetKeyAttribute(byte[] AttrID, ref bool Protected, byte[] Default = null)
		{
			Protected = false;
			if (!GetIsValid())
				return Default;
			return Session.GetAttributeValue(GetKeyHandle(), AttrID, Default);
		}

		public override void SetKeyAttribute(byte[] AttrID, byte[] AttrValue, bool Protected)
		{
			if (!GetIsValid())
				throw new EElKMIPCryptoProviderError(88070, "Invalid key material");
			Session.AddEditAttribute(GetKeyHandle(), AttrID, AttrValue);
		}

		public override void ChangeAlgorithm(int Algorithm)
		{
			FAlgorithm = Algorithm;
		}

		// The operations run on the server per request: nothing to prepare, nothing pending.
		public override void PrepareForEncryption(bool MultiUse = false) { }
		public override void PrepareForSigning(bool MultiUse = false) { }
		public override void CancelPreparation() { }
		public override bool AsyncOperationFinished() { return true; }

		// Server objects are persistent already; there is no local state to store.
		public override void Persistentiate(TElCPParameters Params = null) { }
		public override void Update(TElCPParameters Params = null) { }
		public override void Commit(TElCPParameters Params = null) { }

		public override TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		public new class MetaClass : TElCustomCryptoKey.MetaClass
		{
			public static new readonly MetaClass Instance = new MetaClass();
			protected MetaClass() { }
			public override Type ActualType() { return typeof(TElKMIPCryptoKey); }
			public override object @new(TElCustomCryptoProvider CryptoProvider) { return new TElKMIPCryptoKey(CryptoProvider); }
		}
	}
}
