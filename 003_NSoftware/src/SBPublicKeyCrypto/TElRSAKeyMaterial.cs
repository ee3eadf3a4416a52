using System;

using SBPKCS8;
using SBCustomCrypto;
using SBCryptoProv;

namespace SBPublicKeyCrypto {
	/// <summary>
	/// RSA key material over a provider key: the modulus and exponents and the PKCS#1/OAEP/PSS
	/// settings are key properties of the provider key; public keys load and save as RSAPublicKey
	/// (RawPublicKey) or SubjectPublicKeyInfo, secret keys as PKCS#1 RSAPrivateKey, PEM or PKCS#8.
	/// </summary>
	public partial class TElRSAKeyMaterial : TElPublicKeyMaterial
	{
		protected internal string FPassphrase;
		protected internal bool FPEMEncode;

		protected internal void Reset()
		{
			FPEMEncode = false;
			FStoreFormat = TSBKeyStoreFormat.ksfRaw;
		}

		protected internal override void InternalGenerate(int Bits)
		{
			SBTypes.TSBProgressFunc func = null;
			if (FWorkingThread != null)
				func = (FWorkingThread as TElPublicKeyMaterialWorkingThread).ProgressHandler;
			FCryptoKey.Generate(Bits, null, func, null);
		}

		protected internal override bool GetValid()
		{
			return FCryptoKey.IsValid;
		}

		protected internal override int GetBits()
		{
			return FCryptoKey.Bits;
		}

		byte[] GetProp(SBConstants.TByteArrayConst PropID)
		{
			return FCryptoKey.GetKeyProp((byte[])PropID, null);
		}

		void SetProp(SBConstants.TByteArrayConst PropID, byte[] Value)
		{
			FCryptoKey.SetKeyProp((byte[])PropID, Value);
		}

		protected internal TSBRSAKeyFormat GetKeyFormat()
		{
			byte[] f = GetProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT);
			if (SBUtils.__Global.CompareContent(f, SBCryptoProv.__Global.SB_ALGSCHEME_OAEP))
				return TSBRSAKeyFormat.rsaOAEP;
			if (SBUtils.__Global.CompareContent(f, SBCryptoProv.__Global.SB_ALGSCHEME_PSS))
				return TSBRSAKeyFormat.rsaPSS;
			return TSBRSAKeyFormat.rsaPKCS1;
		}

		protected internal void SetKeyFormat(TSBRSAKeyFormat Value)
		{
			switch (Value)
			{
				case TSBRSAKeyFormat.rsaOAEP:
					SetProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, (byte[])SBCryptoProv.__Global.SB_ALGSCHEME_OAEP);
					break;
				case TSBRSAKeyFormat.rsaPSS:
					SetProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, (byte[])SBCryptoProv.__Global.SB_ALGSCHEME_PSS);
					break;
				default:
					SetProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, (byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1);
					break;
			}
		}

		public TElRSAKeyMaterial() : this((TElCustomCryptoProvider)null)
		{
		}

		public TElRSAKeyMaterial(TElCustomCryptoProvider Prov) : base(Prov)
		{
			FCryptoKey = FProvider.CreateKey(29697, 0, (TElCPParameters)null);
			Reset();
			FPassphrase = "";
		}

		public TElRSAKeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov = null) : base(Manager, Prov)
		{
			FCryptoKey = FProvider.CreateKey(29697, 0, (TElCPParameters)null);
			Reset();
			FPassphrase = "";
		}

		public TElRSAKeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov) : base(Prov != null ? Prov : Key.CryptoProvider)
		{
			Reset();
			FCryptoKey = Key;
			FPassphrase = "";
		}

		public override void Assign(TElKeyMaterial Source)
		{
			if (!(Source is TElRSAKeyMaterial))
				throw new EElPublicKeyCryptoError("Invalid key material type");
			TElRSAKeyMaterial src = (TElRSAKeyMaterial)Source;
			FPassphrase = src.FPassphrase;
			FPEMEncode = src.FPEMEncode;
			FStoreFormat = src.FStoreFormat;
			if (FCryptoKey != null)
				FProvider.ReleaseKey(ref FCryptoKey);
			FCryptoKey = src.FCryptoKey.CryptoProvider.CloneKey(src.FCryptoKey);
			FProvider = src.FProvider;
			FProviderManager = src.FProviderManager;
		}

		public override void Generate(int Bits)
		{
			if (FBusy)
				return;
			InternalGenerate(Bits);
		}

		byte[] DecodePEM(byte[] Buffer, int Index, int Size, string Passphrase, out int Sz)
		{
			byte[] data = null;
			string header = null;
			byte[] buf = SBUtils.__Global.CloneArray(Buffer, Index, Size);
			Sz = 0;
			SBPEM.__Global.Decode(buf, ref data, Passphrase, ref Sz, ref header);
			SBUtils.__Global.SetLength(ref data, Sz);
			int pemError = SBPEM.__Global.Decode(buf, ref data, Passphrase, ref Sz, ref header);
			switch (pemError)
			{
				case 0:
					break;
				case 7426:
					throw new EElPublicKeyCryptoError("Invalid passphrase");
				default:
					throw new EElPublicKeyCryptoError("Invalid PEM data");
			}
			SBUtils.__Global.SetLength(ref data, Sz);
			return data;
		}

		public override void LoadSecret(byte[] Buffer, int Index, int Size)
		{
			byte[] data;
			int sz;
			Reset();
			if (IsPEM(Buffer, Index, Size))
				data = DecodePEM(Buffer, Index, Size, FPassphrase, out sz);
			else
			{
				data = SBUtils.__Global.CloneArray(Buffer, Index, Size);
				sz = Size;
			}
			try
			{
				FCryptoKey.ImportSecret(data, 0, sz, null);
			}
			catch (Exception)
			{
				// Not an RSAPrivateKey: try it as a PKCS#8 PrivateKeyInfo.
				TElPKCS8PrivateKey pkcs8 = new TElPKCS8PrivateKey();
				if (pkcs8.LoadFromBuffer(data, 0, sz, FPassphrase) != 0 || !SBUtils.__Global.CompareContent(pkcs8.KeyAlgorithm, SBConstants.__Global.SB_OID_RSAENCRYPTION))
					throw;
				byte[] key = pkcs8.KeyMaterial;
				FCryptoKey.ImportSecret(key, 0, key != null ? key.Length : 0, null);
				FStoreFormat = TSBKeyStoreFormat.ksfPKCS8;
			}
		}

		public override void LoadPublic(byte[] Buffer, int Index, int Size)
		{
			byte[] data;
			int sz;
			FStoreFormat = TSBKeyStoreFormat.ksfRaw;
			if (IsPEM(Buffer, Index, Size))
				data = DecodePEM(Buffer, Index, Size, "", out sz);
			else
			{
				data = SBUtils.__Global.CloneArray(Buffer, Index, Size);
				sz = Size;
			}
			FCryptoKey.ImportPublic(data, 0, sz, null);
		}

		public void LoadPublic(byte[] Modulus, int ModulusIndex, int ModulusSize, byte[] Exponent, int ExponentIndex, int ExponentSize)
		{
			FCryptoKey.ClearPublic();
			SetProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_M, SBUtils.__Global.CloneArray(Modulus, ModulusIndex, ModulusSize));
			SetProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_E, SBUtils.__Global.CloneArray(Exponent, ExponentIndex, ExponentSize));
		}

		static void CopyOut(byte[] Source, ref byte[] Buffer, int Index, ref int Size)
		{
			int len = Source != null ? Source.Length : 0;
			if (Size == 0 || Buffer == null)
			{
				Size = len;
				return;
			}
			if (Size < len)
				throw new EElPublicKeyCryptoError("Output buffer is too small");
			Size = len;
			SBUtils.__Global.SBMove(Source, 0, Buffer, Index, len);
		}

		public override void SavePublic(ref byte[] Buffer, int Index, ref int Size)
		{
			byte[] buf = null;
			int sz = 0;
			FCryptoKey.ExportPublic(ref buf, 0, ref sz, null);
			SBUtils.__Global.SetLength(ref buf, sz);
			FCryptoKey.ExportPublic(ref buf, 0, ref sz, null);
			SBUtils.__Global.SetLength(ref buf, sz);
			CopyOut(buf, ref Buffer, Index, ref Size);
		}

		public override void SaveSecret(ref byte[] Buffer, int Index, ref int Size)
		{
			byte[] buf = null;
			byte[] tmp = null;
			int sz = 0;
			FCryptoKey.ExportSecret(ref tmp, 0, ref sz, null);
			SBUtils.__Global.SetLength(ref buf, sz);
			FCryptoKey.ExportSecret(ref buf, 0, ref sz, null);
			SBUtils.__Global.SetLength(ref buf, sz);
			string pemHeader = "RSA PRIVATE KEY";
			if (FStoreFormat == TSBKeyStoreFormat.ksfPKCS8 && SecretKey)
			{
				TElPKCS8PrivateKey pkcs8 = new TElPKCS8PrivateKey();
				pkcs8.UseNewFeatures = true;
				pkcs8.SymmetricAlgorithm = 28675;
				pkcs8.KeyAlgorithm = (byte[])SBConstants.__Global.SB_OID_RSAENCRYPTION;
				pkcs8.KeyAlgorithmParams = SBASN1.__Global.WriteNULL();
				pkcs8.KeyMaterial = buf;
				sz = 0;
				byte[] p8 = null;
				pkcs8.SaveToBuffer(p8, 0, ref sz, FPassphrase, false);
				SBUtils.__Global.SetLength(ref p8, sz);
				pkcs8.SaveToBuffer(p8, 0, ref sz, FPassphrase, false);
				SBUtils.__Global.SetLength(ref p8, sz);
				buf = p8;
				pemHeader = (FPassphrase != null && FPassphrase.Length > 0) ? "ENCRYPTED PRIVATE KEY" : "PRIVATE KEY";
			}
			if (FPEMEncode)
			{
				bool encrypt = FStoreFormat != TSBKeyStoreFormat.ksfPKCS8 && (FPassphrase != null ? FPassphrase.Length : 0) > 0;
				sz = 0;
				tmp = null;
				SBPEM.__Global.Encode(buf, ref tmp, ref sz, pemHeader, encrypt, FPassphrase);
				SBUtils.__Global.SetLength(ref tmp, sz);
				if (!SBPEM.__Global.Encode(buf, ref tmp, ref sz, pemHeader, encrypt, FPassphrase))
					throw new EElPublicKeyCryptoError("PEM write error");
				SBUtils.__Global.SetLength(ref tmp, sz);
				buf = tmp;
			}
			CopyOut(buf, ref Buffer, Index, ref Size);
		}

		public bool EncodePublicKey(byte[] PublicModulus, byte[] PublicExponent, byte[] AlgID, ref byte[] OutBuffer, ref int OutSize, bool InnerValuesOnly = false)
		{
			return SBRSA.__Global.EncodePublicKey(PublicModulus, PublicExponent, AlgID, ref OutBuffer, ref OutSize, InnerValuesOnly);
		}

		public bool EncodePrivateKey(byte[] PublicModulus, byte[] PublicExponent, byte[] PrivateExponent, byte[] P, byte[] Q, byte[] E1, byte[] E2, byte[] U, ref byte[] OutBuffer, ref int OutSize)
		{
			return SBRSA.__Global.EncodePrivateKey(PublicModulus, PublicExponent, PrivateExponent, P, Q, E1, E2, U, ref OutBuffer, ref OutSize);
		}

		static bool Move(byte[] Source, int SourceSize, ref byte[] Dest, int Index, ref int Size, bool Ok)
		{
			if (!Ok)
			{
				Size = SourceSize;
				return false;
			}
			if (Dest == null || Size < SourceSize)
			{
				Size = SourceSize;
				return false;
			}
			SBUtils.__Global.SBMove(Source, 0, Dest, Index, SourceSize);
			Size = SourceSize;
			return true;
		}

		public bool DecodePrivateKey(byte[] Blob, int BlobIndex, int BlobSize, ref byte[] PublicModulus, int PublicModulusIndex, ref int PublicModulusSize,
			ref byte[] PublicExponent, int PublicExponentIndex, ref int PublicExponentSize, ref byte[] PrivateExponent, int PrivateExponentIndex, ref int PrivateExponentSize)
		{
			byte[] m = null, e = null, d = null;
			int lm = 0, le = 0, ld = 0;
			byte[] blob = SBUtils.__Global.CloneArray(Blob, BlobIndex, BlobSize);
			SBRSA.__Global.DecodePrivateKey(blob, ref m, ref lm, ref e, ref le, ref d, ref ld);
			m = new byte[lm]; e = new byte[le]; d = new byte[ld];
			bool ok = SBRSA.__Global.DecodePrivateKey(blob, ref m, ref lm, ref e, ref le, ref d, ref ld);
			return Move(m, lm, ref PublicModulus, PublicModulusIndex, ref PublicModulusSize, ok)
				& Move(e, le, ref PublicExponent, PublicExponentIndex, ref PublicExponentSize, ok)
				& Move(d, ld, ref PrivateExponent, PrivateExponentIndex, ref PrivateExponentSize, ok);
		}

		public bool DecodePrivateKey(byte[] Blob, int BlobIndex, int BlobSize, ref byte[] PublicModulus, int PublicModulusIndex, ref int PublicModulusSize,
			ref byte[] PublicExponent, int PublicExponentIndex, ref int PublicExponentSize, ref byte[] PrivateExponent, int PrivateExponentIndex, ref int PrivateExponentSize,
			ref byte[] P, int PIndex, ref int PSize, ref byte[] Q, int QIndex, ref int QSize, ref byte[] E1, int E1Index, ref int E1Size,
			ref byte[] E2, int E2Index, ref int E2Size, ref byte[] U, int UIndex, ref int USize)
		{
			byte[][] v = new byte[8][];
			int[] l = new int[8];
			byte[] blob = SBUtils.__Global.CloneArray(Blob, BlobIndex, BlobSize);
			SBRSA.__Global.DecodePrivateKey(blob, ref v[0], ref l[0], ref v[1], ref l[1], ref v[2], ref l[2], ref v[3], ref l[3], ref v[4], ref l[4], ref v[5], ref l[5], ref v[6], ref l[6], ref v[7], ref l[7]);
			for (int i = 0; i < 8; i++)
				v[i] = new byte[l[i]];
			bool ok = SBRSA.__Global.DecodePrivateKey(blob, ref v[0], ref l[0], ref v[1], ref l[1], ref v[2], ref l[2], ref v[3], ref l[3], ref v[4], ref l[4], ref v[5], ref l[5], ref v[6], ref l[6], ref v[7], ref l[7]);
			return Move(v[0], l[0], ref PublicModulus, PublicModulusIndex, ref PublicModulusSize, ok)
				& Move(v[1], l[1], ref PublicExponent, PublicExponentIndex, ref PublicExponentSize, ok)
				& Move(v[2], l[2], ref PrivateExponent, PrivateExponentIndex, ref PrivateExponentSize, ok)
				& Move(v[3], l[3], ref P, PIndex, ref PSize, ok)
				& Move(v[4], l[4], ref Q, QIndex, ref QSize, ok)
				& Move(v[5], l[5], ref E1, E1Index, ref E1Size, ok)
				& Move(v[6], l[6], ref E2, E2Index, ref E2Size, ok)
				& Move(v[7], l[7], ref U, UIndex, ref USize, ok);
		}

		public override TElKeyMaterial Clone()
		{
			TElKeyMaterial Dest = new TElRSAKeyMaterial(FProvider);
			Dest.Assign(this);
			return Dest;
		}

		public override bool Equals(TElKeyMaterial Source, bool PublicOnly)
		{
			if (!(Source is TElRSAKeyMaterial))
				return false;
			if (CryptoKey.IsPublic != Source.CryptoKey.IsPublic)
				return false;
			if (CryptoKey.IsSecret && Source.CryptoKey.IsSecret && !PublicOnly)
				return CryptoKey.Equals(Source.CryptoKey, false, null);
			TElRSAKeyMaterial src = (TElRSAKeyMaterial)Source;
			return SBUtils.__Global.CompareContent(PublicModulus, src.PublicModulus) && SBUtils.__Global.CompareContent(PublicExponent, src.PublicExponent);
		}

		public override bool Matches(TElKeyMaterial Source)
		{
			if (Source is TElRSAKeyMaterial)
				return CryptoKey.Matches(Source.CryptoKey, null);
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

		public TSBRSAKeyFormat KeyFormat
		{
			get { return GetKeyFormat(); }
			set { SetKeyFormat(value); }
		}

		public string Passphrase
		{
			get { return FPassphrase; }
			set { if (!FBusy) FPassphrase = value; }
		}

		public bool PEMEncode
		{
			get { return FPEMEncode; }
			set { if (!FBusy) FPEMEncode = value; }
		}

		public bool RawPublicKey
		{
			get { return SBCryptoProvUtils.__Global.GetBoolFromBuffer(GetProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_RAWKEY), false); }
			set { SetProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_RAWKEY, SBCryptoProvUtils.__Global.GetBufferFromBool(value)); }
		}

		public byte[] PublicModulus
		{
			get { return GetProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_M); }
			set { SetProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_M, value); }
		}

		public byte[] PublicExponent
		{
			get { return GetProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_E); }
			set { SetProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_E, value); }
		}

		public byte[] PrivateExponent
		{
			get { return GetProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_D); }
			set { SetProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_D, value); }
		}

		public int HashAlgorithm
		{
			get { return SBConstants.__Global.GetHashAlgorithmByOID(GetProp(SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM)); }
			set { SetProp(SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM, SBConstants.__Global.GetOIDByHashAlgorithm(value)); }
		}

		public int MGFAlgorithm
		{
			get { return SBConstants.__Global.GetAlgorithmByOID(GetProp(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM), false); }
			set { SetProp(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, SBConstants.__Global.GetOIDByAlgorithm(value)); }
		}

		public int SaltSize
		{
			get { return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(GetProp(SBCryptoProv.__Global.SB_KEYPROP_SALT_SIZE), 0); }
			set { SetProp(SBCryptoProv.__Global.SB_KEYPROP_SALT_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(value)); }
		}

		public int TrailerField
		{
			get { return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(GetProp(SBCryptoProv.__Global.SB_KEYPROP_TRAILER_FIELD), 0); }
			set { SetProp(SBCryptoProv.__Global.SB_KEYPROP_TRAILER_FIELD, SBCryptoProvUtils.__Global.GetBufferFromInteger(value)); }
		}

		public string StrLabel
		{
			get { return SBUtils.__Global.StringOfBytes(GetProp(SBCryptoProv.__Global.SB_KEYPROP_STRLABEL)); }
			set { SetProp(SBCryptoProv.__Global.SB_KEYPROP_STRLABEL, SBUtils.__Global.BytesOfString(value)); }
		}

		public override TElPublicKeyMaterial.MetaClass GetMetaClass()
		{
			return TElRSAKeyMaterial.MetaClass.Instance;
		}

		public new partial class MetaClass : TElPublicKeyMaterial.MetaClass
		{
			public static new readonly MetaClass Instance = new MetaClass();

			protected MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElRSAKeyMaterial);
			}

			public override object @new(TElCustomCryptoProvider Prov)
			{
				return new TElRSAKeyMaterial(Prov);
			}

			public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			{
				return new TElRSAKeyMaterial(Manager, Prov);
			}

			public object @new(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov)
			{
				return new TElRSAKeyMaterial(Key, Prov);
			}

			public override object @new()
			{
				return new TElRSAKeyMaterial();
			}
		}
	}
}
