using System;
using System.Numerics;
using System.Security.Cryptography;
using SBHashFunction;
using SBPGPConstants;
using SBPGPEntities;
using SBPGPExceptions;
using SBPublicKeyCrypto;

namespace SBPGPKeys
{
	/// <summary>
	/// Base of TElPGPSecretKey and TElPGPSecretSubkey: a public key whose packet is a secret key
	/// packet (RFC 4880, 5.5.3). The secret MPIs are kept in FKey.EncryptedKey, either in clear with
	/// a 2-octet checksum or encrypted in OpenPGP CFB under an S2K key (usage 254 with a SHA-1 check,
	/// 255 with the checksum); the clear MPIs are cached once the passphrase opened them.
	/// Signing, decryption and key making cover RSA, DSA (signing) and Elgamal (decryption); the
	/// elliptic-curve algorithms are refused as unsupported.
	/// </summary>
	public partial class TElPGPCustomSecretKey : TElPGPCustomPublicKey
	{
		protected internal TElPGPCustomPublicKey FPublicKey;
		protected internal string FPassphrase = "";
		protected internal byte[] FSecretData;
		protected internal int FCurve;
		protected internal TElPublicKeyMaterial FGenerationKM;
		protected internal int FGenerationBits;
		protected internal int FGenerationAlgorithm;
		protected internal int FEncryptionAlgorithm = SBPGPConstants.__Global.SB_PGP_ALGORITHM_SK_AES128;
		protected internal int FS2KHashAlgorithm = SBPGPConstants.__Global.SB_PGP_ALGORITHM_MD_SHA1;
		protected internal TSBPGPProtectionType FNewProtection = TSBPGPProtectionType.ptHigh;

		protected internal new TElPGPSecretKeyEntity FKey
		{
			get { return base.FKey as TElPGPSecretKeyEntity; }
			set { base.FKey = value; }
		}

		public TElPGPCustomSecretKey() : base()
		{
			object Old = base.FKey;
			SBUtils.__Global.FreeAndNil(ref Old);
			FKey = new TElPGPSecretKeyEntity();
			FKey.S2KUsage = 0;
			FKey.SymmetricAlgorithm = 0;
		}

		public override void Destroy()
		{
			CancelGeneration();
			if (FPublicKey != null)
			{
				object Obj = FPublicKey;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FPublicKey = null;
			}
			WipeSecret();
			base.Destroy();
		}

		#region key state

		private void WipeSecret()
		{
			if (FSecretData != null)
				Array.Clear(FSecretData, 0, FSecretData.Length);
			FSecretData = null;
		}

		/// <summary>Count of secret MPIs of a public key algorithm (RFC 4880, 5.5.3).</summary>
		internal static int AlgorithmMPIntsSecret(int Algorithm)
		{
			switch (Algorithm)
			{
				case 1: case 2: case 3: return 4;
				case 16: case 17: case 18: case 19: case 20: case 22: return 1;
				default: return 0;
			}
		}

		private static byte[] Checksum16(byte[] Data, int Size)
		{
			int Sum = 0;
			for (int i = 0; i < Size; i++)
				Sum += Data[i];
			return new byte[] { (byte)(Sum >> 8), (byte)Sum };
		}

		private static byte[] Sha1(byte[] Data, int Size)
		{
			return SBPGPMD.__Global.MDHash(SBPGPConstants.__Global.SB_PGP_ALGORITHM_MD_SHA1, Data, Size);
		}

		/// <summary>
		/// The clear secret MPIs from the packet with Passphrase; null when the passphrase does not
		/// open them (wrong check value).
		/// </summary>
		protected internal byte[] DecryptSecretData(string Passphrase)
		{
			byte[] Enc = FKey.EncryptedKey;
			int Len = Enc == null ? 0 : Enc.Length;
			byte Usage = FKey.S2KUsage;
			byte Alg = FKey.SymmetricAlgorithm;
			if ((Usage == 0) && (Alg == 0))
			{
				if (Len < 2)
					throw new EElPGPInvalidKeyException("Invalid PGP key data");
				byte[] Sum = Checksum16(Enc, Len - 2);
				if ((Sum[0] != Enc[Len - 2]) || (Sum[1] != Enc[Len - 1]))
					throw new EElPGPInvalidKeyException("Invalid PGP key data");
				return SBUtils.__Global.CloneArray(Enc, 0, Len - 2);
			}
			if (FKey.Version < 4)
				throw new EElPGPNotImplementedException("Version 3 secret key protection is not supported");
			byte[] SymKey;
			if ((Usage == 254) || (Usage == 255))
				SymKey = FKey.S2K.GetSymmetricKey(Passphrase, SBPGPUtils.__Global.SKGetKeySize(Alg));
			else
			{
				// Usage octet is the cipher (RFC 4880, 5.5.3): simple MD5 S2K.
				TElPGPS2K S2K = new TElPGPS2K();
				try
				{
					S2K.S2KType = 0;
					S2K.HashAlgorithm = SBPGPConstants.__Global.SB_PGP_ALGORITHM_MD_MD5;
					SymKey = S2K.GetSymmetricKey(Passphrase, SBPGPUtils.__Global.SKGetKeySize(Alg));
				}
				finally
				{
					S2K.Free();
				}
			}
			byte[] Plain = SBPGPUtils.__Global.CFBProcess(Alg, SymKey, FKey.IV, Enc, false);
			Array.Clear(SymKey, 0, SymKey.Length);
			if (Usage == 254)
			{
				if (Len < 20)
					return null;
				byte[] H = Sha1(Plain, Len - 20);
				if (!SBUtils.__Global.CompareMem(H, 0, Plain, Len - 20, 20))
					return null;
				return SBUtils.__Global.CloneArray(Plain, 0, Len - 20);
			}
			if (Len < 2)
				return null;
			byte[] Check = Checksum16(Plain, Len - 2);
			if ((Check[0] != Plain[Len - 2]) || (Check[1] != Plain[Len - 1]))
				return null;
			return SBUtils.__Global.CloneArray(Plain, 0, Len - 2);
		}

		/// <summary>
		/// Writes Secret (the clear secret MPIs) into the packet: in clear with a checksum when the
		/// passphrase is empty or Protection is ptNone, otherwise encrypted with a fresh S2K (salt,
		/// IV) of the chosen protection, cipher and hash (usage 254, SHA-1 check).
		/// </summary>
		protected internal void EncryptSecretData(byte[] Secret, string Passphrase, TSBPGPProtectionType Protection, int SymAlgorithm, int HashAlgorithm)
		{
			int Len = Secret == null ? 0 : Secret.Length;
			if (string.IsNullOrEmpty(Passphrase) || (Protection == TSBPGPProtectionType.ptNone))
			{
				byte[] Plain = new byte[Len + 2];
				SBUtils.__Global.SBMove(Secret, 0, Plain, 0, Len);
				SBUtils.__Global.SBMove(Checksum16(Secret, Len), 0, Plain, Len, 2);
				FKey.S2KUsage = 0;
				FKey.SymmetricAlgorithm = 0;
				FKey.IV = new byte[0];
				FKey.EncryptedKey = Plain;
				return;
			}
			if (SBPGPUtils.__Global.SKGetBlockSize(SymAlgorithm) == 0)
				throw new EElPGPUnsupportedAlgorithmException("Unsupported symmetric algorithm");
			TElPGPS2K S2K = FKey.S2K;
			switch (Protection)
			{
				case TSBPGPProtectionType.ptLow: S2K.S2KType = 0; break;
				case TSBPGPProtectionType.ptNormal: S2K.S2KType = 1; break;
				default: S2K.S2KType = 3; S2K.Count = 96; break;
			}
			S2K.HashAlgorithm = HashAlgorithm;
			byte[] Salt = new byte[8];
			RandomNumberGenerator.Fill(Salt);
			S2K.Salt = Salt;
			byte[] IV = new byte[SBPGPUtils.__Global.SKGetBlockSize(SymAlgorithm)];
			RandomNumberGenerator.Fill(IV);
			byte[] Data = new byte[Len + 20];
			SBUtils.__Global.SBMove(Secret, 0, Data, 0, Len);
			SBUtils.__Global.SBMove(Sha1(Secret, Len), 0, Data, Len, 20);
			byte[] SymKey = S2K.GetSymmetricKey(Passphrase, SBPGPUtils.__Global.SKGetKeySize(SymAlgorithm));
			byte[] Enc = SBPGPUtils.__Global.CFBProcess(SymAlgorithm, SymKey, IV, Data, true);
			Array.Clear(SymKey, 0, SymKey.Length);
			Array.Clear(Data, 0, Data.Length);
			FKey.S2KUsage = 254;
			FKey.SymmetricAlgorithm = (byte)SymAlgorithm;
			FKey.IV = IV;
			FKey.EncryptedKey = Enc;
		}

		/// <summary>
		/// Sets the clear secret MPIs of the key and protects them with the current passphrase.
		/// </summary>
		protected internal void SetSecretData(byte[] Secret)
		{
			WipeSecret();
			FSecretData = SBUtils.__Global.CloneArray(Secret);
			EncryptSecretData(FSecretData, FPassphrase, FNewProtection, FEncryptionAlgorithm, FS2KHashAlgorithm);
		}

		/// <summary>The clear secret MPIs, opened with Passphrase when needed.</summary>
		protected internal byte[] GetSecretData()
		{
			if (FSecretData == null)
			{
				byte[] Data = DecryptSecretData(FPassphrase);
				if (Data == null)
					throw new EElPGPInvalidPassphraseException("Invalid passphrase");
				FSecretData = Data;
			}
			return FSecretData;
		}

		private byte[][] SecretMPIs()
		{
			byte[] Data = GetSecretData();
			int Count = AlgorithmMPIntsSecret(PublicKeyAlgorithm);
			byte[][] Res = new byte[Count][];
			int Pos = 0;
			for (int i = 0; i < Count; i++)
			{
				int Sz = SBPGPUtils.__Global.MPIntSize(Data, Pos, Data.Length - Pos);
				if (Sz < 2)
					throw new EElPGPInvalidKeyException("Invalid PGP key data");
				Res[i] = SBUtils.__Global.CloneArray(Data, Pos + 2, Sz - 2);
				Pos += Sz;
			}
			return Res;
		}

		/// <summary>
		/// True when the key is not protected or the current passphrase opens it.
		/// </summary>
		public bool PassphraseValid()
		{
			if (FSecretData != null)
				return true;
			try
			{
				byte[] Data = DecryptSecretData(FPassphrase);
				if (Data == null)
					return false;
				FSecretData = Data;
				return true;
			}
			catch (EElPGPException)
			{
				return false;
			}
		}

		public string Passphrase
		{
			get { return FPassphrase; }
			set
			{
				FPassphrase = value ?? "";
				// A protected key is opened again with the new passphrase.
				if ((FKey.S2KUsage != 0) || (FKey.SymmetricAlgorithm != 0))
					WipeSecret();
			}
		}

		public TSBPGPProtectionType Protection
		{
			get
			{
				if ((FKey.S2KUsage == 0) && (FKey.SymmetricAlgorithm == 0))
					return TSBPGPProtectionType.ptNone;
				if ((FKey.S2KUsage != 254) && (FKey.S2KUsage != 255))
					return TSBPGPProtectionType.ptLow;
				switch (FKey.S2K.S2KType)
				{
					case 0: return TSBPGPProtectionType.ptLow;
					case 1: return TSBPGPProtectionType.ptNormal;
					default: return TSBPGPProtectionType.ptHigh;
				}
			}
		}

		/// <summary>Symmetric algorithm that protects the secret MPIs (0 when none).</summary>
		public int EncryptionAlgorithm
		{
			get
			{
				if ((FKey.S2KUsage == 254) || (FKey.S2KUsage == 255))
					return FKey.SymmetricAlgorithm;
				return FKey.S2KUsage != 0 ? FKey.S2KUsage : FKey.SymmetricAlgorithm;
			}
			set { FEncryptionAlgorithm = value; }
		}

		/// <summary>
		/// Re-protects the secret MPIs (opened with the current Passphrase) under NewPassphrase with
		/// the given protection, cipher and S2K hash.
		/// </summary>
		public void ChangeProtection(string NewPassphrase, TSBPGPProtectionType Protection, int SymAlgorithm, int HashAlgorithm)
		{
			byte[] Data = GetSecretData();
			AcquireLock();
			try
			{
				EncryptSecretData(Data, NewPassphrase, Protection, SymAlgorithm, HashAlgorithm);
				FPassphrase = NewPassphrase ?? "";
				FNewProtection = Protection;
				FEncryptionAlgorithm = SymAlgorithm;
				FS2KHashAlgorithm = HashAlgorithm;
				if (FPublicKey != null)
					FPublicKey.FKey.AssignFromSecret(FKey);
			}
			finally
			{
				ReleaseLock();
			}
		}

		public void ChangePassphrase(string NewPassphrase, TSBPGPProtectionType Protection)
		{
			ChangeProtection(NewPassphrase, Protection, (FKey.S2KUsage == 254) || (FKey.S2KUsage == 255) ? FKey.SymmetricAlgorithm : FEncryptionAlgorithm, FS2KHashAlgorithm);
		}

		public new int Curve
		{
			get { return FCurve != 0 ? FCurve : GetCurve(); }
			set { FCurve = value; }
		}

		#endregion

		#region copy and sync

		public virtual void Assign(TElPGPCustomSecretKey Source)
		{
			base.Assign((TElPGPCustomPublicKey)Source);
			WipeSecret();
			FSecretData = SBUtils.__Global.CloneArray(Source.FSecretData);
			FPassphrase = Source.FPassphrase;
			FCurve = Source.FCurve;
			FEncryptionAlgorithm = Source.FEncryptionAlgorithm;
			FS2KHashAlgorithm = Source.FS2KHashAlgorithm;
			FNewProtection = Source.FNewProtection;
			if ((FPublicKey != null) && (Source.FPublicKey != null))
			{
				FPublicKey.Assign(Source.FPublicKey);
				FPublicKey.FSecretKey = this;
			}
		}

		public virtual void AssignTo(TElPGPCustomSecretKey Dest)
		{
			Dest.Assign(this);
		}

		protected internal virtual void Update(TElPGPCustomSecretKey Source)
		{
			base.Update((TElPGPCustomPublicKey)Source);
			if ((FSecretData == null) && (Source.FSecretData != null) && Compare(Source))
				FSecretData = SBUtils.__Global.CloneArray(Source.FSecretData);
			if ((FPublicKey != null) && (Source.FPublicKey != null))
				FPublicKey.Update(Source.FPublicKey);
		}

		/// <summary>
		/// Settings of the public part that the secret key follows (expiry refreshed by
		/// signatures, enabled state, hash algorithm) and the back link.
		/// </summary>
		protected internal virtual void SyncImplicitProps()
		{
			if (FPublicKey == null)
				return;
			FPublicKey.FSecretKey = this;
			if (FPublicKey.FKey.Expires != 0)
				FKey.Expires = FPublicKey.FKey.Expires;
			FEnabled = FPublicKey.FEnabled;
			if (FPublicKey.FKeyHashAlgorithm != -1)
				FKeyHashAlgorithm = FPublicKey.FKeyHashAlgorithm;
		}

		#endregion

		#region key material

		/// <summary>
		/// The key as a library key material: the public part only when PublicOnly, else with the
		/// secret values (RSA, DSA), opened with Passphrase.
		/// </summary>
		public TElPublicKeyMaterial ExportKeyMaterial(bool PublicOnly)
		{
			if (PublicOnly)
				return ExportKeyMaterial();
			byte[][] S = SecretMPIs();
			switch (PublicKeyAlgorithm)
			{
				case 1: case 2: case 3:
				{
					BigInteger N = MPIValue(FKey.RSAPublicModulus), E = MPIValue(FKey.RSAPublicExponent);
					BigInteger D = Unsigned(S[0]), P = Unsigned(S[1]), Q = Unsigned(S[2]);
					byte[] Blob = null;
					int Size = 0;
					TElRSAKeyMaterial KM = new TElRSAKeyMaterial();
					byte[] n = Bytes(N), e = Bytes(E), d = Bytes(D), p = Bytes(P), q = Bytes(Q);
					byte[] dp = Bytes(D % (P - 1)), dq = Bytes(D % (Q - 1)), u = Bytes(BigInteger.ModPow(Q, P - 2, P));
					KM.EncodePrivateKey(n, e, d, p, q, dp, dq, u, ref Blob, ref Size);
					Blob = new byte[Size];
					if (!KM.EncodePrivateKey(n, e, d, p, q, dp, dq, u, ref Blob, ref Size))
						throw new EElPGPInvalidKeyException("Invalid PGP key data");
					KM.LoadSecret(Blob, 0, Size);
					return KM;
				}
				case 17:
				{
					byte[] p = MPIBody(FKey.DSAPublicPrime), q = MPIBody(FKey.DSAPublicGroupOrder), g = MPIBody(FKey.DSAPublicGroupGenerator), y = MPIBody(FKey.DSAPublicKeyValue);
					byte[] Blob = null;
					int Size = 0;
					TElDSAKeyMaterial KM = new TElDSAKeyMaterial();
					KM.EncodePrivateKey(p, 0, p.Length, q, 0, q.Length, g, 0, g.Length, y, 0, y.Length, S[0], 0, S[0].Length, ref Blob, 0, ref Size);
					Blob = new byte[Size];
					if (!KM.EncodePrivateKey(p, 0, p.Length, q, 0, q.Length, g, 0, g.Length, y, 0, y.Length, S[0], 0, S[0].Length, ref Blob, 0, ref Size))
						throw new EElPGPInvalidKeyException("Invalid PGP key data");
					KM.LoadSecret(Blob, 0, Size);
					return KM;
				}
				default:
					throw new EElPGPUnsupportedAlgorithmException("Unsupported public key algorithm");
			}
		}

		/// <summary>
		/// Prepares the secret key material for a signing operation, as PrepareForEncryption does
		/// for encryption: DSA keys only (the per-signature value is what can be made ahead).
		/// </summary>
		public virtual void PrepareForSigning(bool MultiUse = false)
		{
			if (PublicKeyAlgorithm != SBPGPConstants.__Global.SB_PGP_ALGORITHM_PK_DSA)
				return;
			if (FPreparedKM != null)
				throw new EElPGPInvalidOperationException("Key is already prepared for the cryptographic operation");
			FPreparedKM = ExportKeyMaterial(false);
			FPreparedKM.PrepareForSigning(MultiUse);
			FDestroyPreparedKM = !MultiUse;
		}

		#endregion

		#region signing

		/// <summary>
		/// Signs data already fed to HashFunction: InputOption 1 makes a canonical text signature
		/// (class 0x01), else a binary one (0x00). HashFunction is finished here.
		/// </summary>
		public void Sign(TElHashFunction HashFunction, TElPGPSignature Signature, byte InputOption)
		{
			Signature.FSignature.SignatureClass = (byte)(InputOption == 1 ? 0x01 : 0x00);
			SignHashed(HashFunction, Signature);
		}

		/// <summary>
		/// Certifies User of Key (class 0x10 + CertType, RFC 4880 5.2.4: key packet, then user ID or
		/// attribute packet).
		/// </summary>
		public void Sign(TElPGPCustomPublicKey Key, TElPGPCustomUser User, TElPGPSignature Signature, int CertType)
		{
			Signature.FSignature.SignatureClass = (byte)(0x10 + (CertType & 3));
			TElHashFunction HF = StartHash(Signature);
			HashEntity(HF, Key.FKey, 3);
			TElPGPEntity Pkt;
			if (User is TElPGPUserID)
				Pkt = (User as TElPGPUserID).FPacket;
			else if (User is TElPGPUserAttr)
				Pkt = (User as TElPGPUserAttr).FPacket;
			else
				throw new EElPGPUserException("Invalid parameter");
			HashEntity(HF, Pkt, Signature.FSignature.Version == 4 ? 3u : 1u);
			SignHashed(HF, Signature);
		}

		/// <summary>
		/// Binds Subkey to this key (class 0x18: this key's packet, then the subkey's). A given
		/// EmbeddedSignature (the subkey's primary key binding, class 0x19) goes into the unhashed
		/// subpackets.
		/// </summary>
		public void Sign(TElPGPCustomPublicKey Subkey, TElPGPSignature Signature, TElPGPSignature EmbeddedSignature)
		{
			Signature.FSignature.SignatureClass = 0x18;
			if (EmbeddedSignature != null)
			{
				TElPGPEmbeddedSignatureSignatureSubpacket SP = new TElPGPEmbeddedSignatureSignatureSubpacket();
				SP.Hashed = false;
				SP.FSignature.Assign(EmbeddedSignature.FSignature);
				Signature.FSignature.Subpackets.Add(SP);
			}
			TElHashFunction HF = StartHash(Signature);
			HashEntity(HF, (FPublicKey != null ? FPublicKey.FKey : base.FKey), 3);
			HashEntity(HF, Subkey.FKey, 3);
			SignHashed(HF, Signature);
		}

		private TElHashFunction StartHash(TElPGPSignature Signature)
		{
			TElHashFunction HF = null;
			if (Signature.FSignature.HashAlgorithm == 0)
				Signature.FSignature.HashAlgorithm = SBPGPConstants.__Global.SB_PGP_ALGORITHM_MD_SHA256;
			SBPGPMD.__Global.MDInitialize(ref HF, Signature.FSignature.HashAlgorithm);
			return HF;
		}

		internal static void HashEntity(TElHashFunction HF, TElPGPEntity Pkt, uint Flags)
		{
			byte[] Data = new byte[0];
			TSBPGPWriteEvent OldOnWrite = Pkt.FOnWrite;
			uint OldFlags = Pkt.WriteFlags;
			Pkt.FOnWrite = delegate (object Sender, object UserData, byte[] Buffer, int Index, int Size)
			{
				int L = Data.Length;
				Array.Resize(ref Data, L + Size);
				Array.Copy(Buffer, Index, Data, L, Size);
			};
			try
			{
				Pkt.WriteFlags = Flags;
				Pkt.Save(null, null);
			}
			finally
			{
				Pkt.WriteFlags = OldFlags;
				Pkt.FOnWrite = OldOnWrite;
			}
			HF.Update(Data, 0, Data.Length);
		}

		/// <summary>
		/// Completes the signature fields (version 4: creation time hashed, issuer unhashed), adds
		/// the trailer to the hash and signs the digest with the secret key.
		/// </summary>
		private void SignHashed(TElHashFunction HF, TElPGPSignature Signature)
		{
			if (!FReadOnly)
				throw new EElPGPKeyException("Key data not set");
			if (Signature.FReadOnly)
				throw new EElPGPInvalidSignatureException("Signature is in read-only state");
			TElPGPSignatureEntity E = Signature.FSignature;
			DateTime Created = Signature.CreationTime;
			if (Created == SBUtils.__Global.EmptyDateTime())
				Created = SBPGPUtils.__Global.UTCTime();
			byte[] KeyId = KeyID();
			E.PublicKeyAlgorithm = PublicKeyAlgorithm;
			if (E.HashAlgorithm == 0)
				E.HashAlgorithm = SBPGPConstants.__Global.SB_PGP_ALGORITHM_MD_SHA256;
			if (E.Version == 4)
			{
				Signature.CreationTime = Created;
				if (E.Subpackets.GetSubpacket(16) == null)
				{
					TElPGPIssuerKeyIDSignatureSubpacket Issuer = new TElPGPIssuerKeyIDSignatureSubpacket();
					Issuer.Hashed = false;
					Issuer.KeyID = KeyId;
					E.Subpackets.Add(Issuer);
				}
				E.FHashedSubpacketsData = null;
			}
			else
			{
				E.Subpackets.Clear();
				E.CreationTime = Created;
			}
			SBUtils.__Global.SBMove(KeyId, 0, E.FKeyID, 0, 8);
			byte[] Trailer = E.GetHashTrailer();
			HF.Update(Trailer, 0, Trailer.Length);
			byte[] Digest = SBPGPMD.__Global.MDFinalize(ref HF);
			E.FLeftBits = (ushort)((Digest[0] << 8) | Digest[1]);
			SBPGPUtils.TSBPGPSignatureMaterial Mat = default(SBPGPUtils.TSBPGPSignatureMaterial);
			byte[][] S = SecretMPIs();
			switch (PublicKeyAlgorithm)
			{
				case 1: case 3:
				{
					BigInteger N = MPIValue(FKey.RSAPublicModulus);
					byte[] EM = TElPGPCustomPublicKey.EMSAPKCS1(E.HashAlgorithm, Digest, ModulusLength(N));
					Mat.Value0 = SBPGPUtils.__Global.WriteMPInt(Bytes(BigInteger.ModPow(Unsigned(EM), Unsigned(S[0]), N)));
					break;
				}
				case 17:
				{
					BigInteger P = MPIValue(FKey.DSAPublicPrime), Q = MPIValue(FKey.DSAPublicGroupOrder), G = MPIValue(FKey.DSAPublicGroupGenerator);
					BigInteger X = Unsigned(S[0]);
					BigInteger Z = TElPGPCustomPublicKey.DSAHashValue(Digest, Q);
					BigInteger R, Sv;
					do
					{
						BigInteger K = RandomBelow(Q);
						R = BigInteger.ModPow(G, K, P) % Q;
						Sv = (BigInteger.ModPow(K, Q - 2, Q) * ((Z + X * R) % Q)) % Q;
					}
					while (R.IsZero || Sv.IsZero);
					Mat.Value0 = SBPGPUtils.__Global.WriteMPInt(Bytes(R));
					Mat.Value1 = SBPGPUtils.__Global.WriteMPInt(Bytes(Sv));
					break;
				}
				default:
					throw new EElPGPUnsupportedAlgorithmException("Unsupported public key algorithm");
			}
			E.SignatureMaterial = Mat;
			Signature.FReadOnly = true;
		}

		#endregion

		#region decryption

		/// <summary>
		/// Decrypts a public-key encrypted session key (RFC 4880, 5.1): the algorithm octet, the key
		/// and its checksum as the encryptor put them in (EME-PKCS1-v1_5 removed). Null when the
		/// block does not decode.
		/// </summary>
		public byte[] Decrypt(SBPGPUtils.TSBPGPEncryptedSymmetricKey EncryptedKey)
		{
			byte[][] S = SecretMPIs();
			BigInteger M, Mod;
			switch (PublicKeyAlgorithm)
			{
				case 1: case 2:
					Mod = MPIValue(FKey.RSAPublicModulus);
					M = BigInteger.ModPow(MPIValue(EncryptedKey.Value0), Unsigned(S[0]), Mod);
					break;
				case 16: case 20:
				{
					Mod = MPIValue(FKey.ElGamalPrime);
					BigInteger C1 = MPIValue(EncryptedKey.Value0), C2 = MPIValue(EncryptedKey.Value1);
					BigInteger Sh = BigInteger.ModPow(C1, Unsigned(S[0]), Mod);
					M = (C2 * BigInteger.ModPow(Sh, Mod - 2, Mod)) % Mod;
					break;
				}
				default:
					throw new EElPGPUnsupportedAlgorithmException("Unsupported public key algorithm");
			}
			byte[] EM = FixedLength(M, ModulusLength(Mod));
			if ((EM.Length < 11) || (EM[0] != 0) || (EM[1] != 2))
				return null;
			int i = 2;
			while ((i < EM.Length) && (EM[i] != 0))
				i++;
			if ((i >= EM.Length) || (i < 10))
				return null;
			return SBUtils.__Global.CloneArray(EM, i + 1, EM.Length - i - 1);
		}

		#endregion

		#region generation

		/// <summary>
		/// Makes a new key of Algorithm (RSA 1/2/3, DSA 17) and Bits (the key of BeginGenerate when
		/// one waits), version 3 for the old style (RSA only) else 4, protected with Password.
		/// </summary>
		public void Generate(string Password, int Bits, int Algorithm, bool UseOldStyle, int Expires)
		{
			if (FReadOnly || ((FPublicKey != null) && FPublicKey.FReadOnly))
				throw new EElPGPKeyException("Cannot modify key");
			TElPublicKeyMaterial KM = FGenerationKM;
			FGenerationKM = null;
			byte[] Secret;
			byte[][] Public;
			try
			{
				if (KM == null)
					KM = MakeKeyMaterial(Bits, Algorithm, out Secret, out Public);
				else
				{
					Secret = FGenerationSecret;
					Public = FGenerationPublic;
				}
				FGenerationSecret = null;
				FGenerationPublic = null;
				int Version = (UseOldStyle && (Algorithm <= 3)) ? 3 : 4;
				AcquireLock();
				try
				{
					ImportKeyMaterial(KM, SBPGPUtils.__Global.UTCTime(), Version, Expires);
					FKey.PublicKeyAlgorithm = (byte)Algorithm;
					for (int i = 0; i < Public.Length; i++)
						FKey[i] = Public[i];
					FKeyIDCalculated = false;
					FPassphrase = Password ?? "";
					SetSecretData(Secret);
					if (FPublicKey != null)
					{
						FPublicKey.FKey.AssignFromSecret(FKey);
						FPublicKey.ImportKeyMaterial(KM);
						FPublicKey.FKeyIDCalculated = false;
						FPublicKey.FReadOnly = true;
						FPublicKey.FSecretKey = this;
					}
					FReadOnly = true;
				}
				finally
				{
					ReleaseLock();
				}
			}
			finally
			{
				object Obj = KM;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
		}

		private byte[] FGenerationSecret;
		private byte[][] FGenerationPublic;

		/// <summary>
		/// Makes the key material for a later Generate / EndGenerate.
		/// </summary>
		public void BeginGenerate(int Bits, int Algorithm)
		{
			if (FGenerationKM != null)
				throw new EElPGPInvalidOperationException("Key is already being generated");
			FGenerationKM = MakeKeyMaterial(Bits, Algorithm, out FGenerationSecret, out FGenerationPublic);
			FGenerationBits = Bits;
			FGenerationAlgorithm = Algorithm;
		}

		public void CancelGeneration()
		{
			if (FGenerationKM != null)
			{
				object Obj = FGenerationKM;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FGenerationKM = null;
			}
			if (FGenerationSecret != null)
				Array.Clear(FGenerationSecret, 0, FGenerationSecret.Length);
			FGenerationSecret = null;
		}

		private static TElPublicKeyMaterial MakeKeyMaterial(int Bits, int Algorithm, out byte[] Secret, out byte[][] Public)
		{
			switch (Algorithm)
			{
				case 1: case 2: case 3:
				{
					RSAParameters Prm;
					using (RSA R = RSA.Create(Bits))
						Prm = R.ExportParameters(true);
					BigInteger P = Unsigned(Prm.P), Q = Unsigned(Prm.Q);
					if (P > Q)
					{
						BigInteger T = P; P = Q; Q = T;
					}
					BigInteger U = BigInteger.ModPow(P, Q - 2, Q);
					Secret = Concat(SBPGPUtils.__Global.WriteMPInt(Prm.D), SBPGPUtils.__Global.WriteMPInt(Bytes(P)),
						SBPGPUtils.__Global.WriteMPInt(Bytes(Q)), SBPGPUtils.__Global.WriteMPInt(Bytes(U)));
					Public = new byte[][] { SBPGPUtils.__Global.WriteMPInt(Prm.Modulus), SBPGPUtils.__Global.WriteMPInt(Prm.Exponent) };
					Public = new byte[][] { SBPGPUtils.__Global.WriteMPInt(Prm.Modulus), SBPGPUtils.__Global.WriteMPInt(Prm.Exponent) };
					TElRSAKeyMaterial KM = new TElRSAKeyMaterial();
					KM.LoadPublic(Prm.Modulus, 0, Prm.Modulus.Length, Prm.Exponent, 0, Prm.Exponent.Length);
					return KM;
				}
				case 17:
				{
					DSAParameters Prm;
					using (DSA D = DSA.Create(Bits))
						Prm = D.ExportParameters(true);
					Secret = SBPGPUtils.__Global.WriteMPInt(Prm.X);
					Public = new byte[][] { SBPGPUtils.__Global.WriteMPInt(Prm.P), SBPGPUtils.__Global.WriteMPInt(Prm.Q),
						SBPGPUtils.__Global.WriteMPInt(Prm.G), SBPGPUtils.__Global.WriteMPInt(Prm.Y) };
					TElDSAKeyMaterial KM = new TElDSAKeyMaterial();
					KM.ImportPublicKey(Prm.P, 0, Prm.P.Length, Prm.Q, 0, Prm.Q.Length, Prm.G, 0, Prm.G.Length, Prm.Y, 0, Prm.Y.Length);
					return KM;
				}
				default:
					throw new EElPGPUnsupportedAlgorithmException("Unsupported public key algorithm");
			}
		}

		#endregion

		#region numbers

		/// <summary>The RSA secret value u of RFC 4880, 5.5.3: p^-1 mod q.</summary>
		internal static byte[] RSAInverseU(byte[] P, byte[] Q)
		{
			BigInteger Qv = Unsigned(Q);
			return Bytes(BigInteger.ModPow(Unsigned(P), Qv - 2, Qv));
		}

		internal static BigInteger Unsigned(byte[] Value)
		{
			return new BigInteger(Value ?? new byte[0], true, true);
		}

		internal static BigInteger MPIValue(byte[] MPInt)
		{
			return Unsigned(MPIBody(MPInt));
		}

		internal static byte[] MPIBody(byte[] MPInt)
		{
			int Sz = SBPGPUtils.__Global.MPIntSize(MPInt, 0, MPInt == null ? 0 : MPInt.Length);
			return Sz < 2 ? new byte[0] : SBUtils.__Global.CloneArray(MPInt, 2, Sz - 2);
		}

		internal static byte[] Bytes(BigInteger Value)
		{
			return Value.ToByteArray(true, true);
		}

		internal static int ModulusLength(BigInteger N)
		{
			return (int)((N.GetBitLength() + 7) / 8);
		}

		internal static byte[] FixedLength(BigInteger Value, int Length)
		{
			byte[] B = Bytes(Value);
			if (B.Length >= Length)
				return B;
			byte[] R = new byte[Length];
			Array.Copy(B, 0, R, Length - B.Length, B.Length);
			return R;
		}

		internal static BigInteger RandomBelow(BigInteger Bound)
		{
			byte[] B = new byte[ModulusLength(Bound) + 8];
			RandomNumberGenerator.Fill(B);
			return Unsigned(B) % (Bound - 1) + 1;
		}

		private static byte[] Concat(params byte[][] Parts)
		{
			int Len = 0;
			foreach (byte[] P in Parts)
				Len += P.Length;
			byte[] R = new byte[Len];
			int Pos = 0;
			foreach (byte[] P in Parts)
			{
				Array.Copy(P, 0, R, Pos, P.Length);
				Pos += P.Length;
			}
			return R;
		}

		#endregion
	}
}
