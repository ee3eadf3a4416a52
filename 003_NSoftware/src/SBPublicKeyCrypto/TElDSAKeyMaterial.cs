/*
 * Wraps a provider-created crypto key as DSA key material and moves its domain parameters P, Q, G,
 * public value Y and private value X in and out of several encodings. Every key value is stored on
 * and read back from FCryptoKey through key properties, so the provider's key is the single source
 * of truth and the P/Q/G/Y/X properties are thin views over it. Loading accepts raw or PEM secret
 * blobs, PEM-wrapped ASN.1 public keys or a bare ASN.1 INTEGER, and XML; saving produces raw or
 * PKCS#8 secrets, optionally PEM-wrapped, and XML. Generation runs either inline or on a working
 * thread started by BeginGenerate, and while FBusy is set the setters and Generate calls return
 * without doing anything.
 */
using System;

using SBPKCS8;
using SBASN1Tree;
using SBASN1;
using SBCustomCrypto;
using SBAlgorithmIdentifier;
using SBPublicKeyCrypto;
using SBUtils;
using SBCryptoProv;
using SBStrUtils;
using SBX509;

namespace SBPublicKeyCrypto {
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElDSAKeyMaterial : TElPublicKeyMaterial
	{
		/// <summary>
		/// Only ever set to dsaFIPS in this class; exposed read-only through KeyFormat.
		/// </summary>
		protected internal TSBDSAKeyFormat FKeyFormat;
		/// <summary>
		/// Used to decrypt PEM input in LoadSecret and to encrypt PKCS#8 and PEM output in
		/// SaveSecret; LoadPublic ignores it and decodes with an empty passphrase.
		/// </summary>
		protected internal string FPassphrase;
		/// <summary>
		/// When true, SaveSecret wraps its output in a PEM block.
		/// </summary>
		protected internal bool FPEMEncode;

		/// <summary>
		/// Restores the output settings to plain raw DER; FPassphrase and the key itself are left
		/// untouched.
		/// </summary>
		protected internal void Reset()
		{
			FPEMEncode = false;
			FKeyFormat = TSBDSAKeyFormat.dsaFIPS;
			FStoreFormat = TSBKeyStoreFormat.ksfRaw;
		}

		/// <summary>
		/// Passes 0 as the Q size, leaving its handling to the key's Generate.
		/// </summary>
		protected internal override void InternalGenerate(int Bits)
		{
			InternalGenerate(Bits, 0);
		}

		/// <summary>
		/// The Q size travels to the provider as a key property inside a temporary parameter list,
		/// which is freed in the finally block even if generation throws. A progress callback is
		/// taken from the working thread only when one exists, so inline Generate runs without
		/// progress reports.
		/// </summary>
		protected internal virtual void InternalGenerate(int PBits, int QBits)
		{
			TElCPParameters param;
			SBTypes.TSBProgressFunc func;
			if (FWorkingThread != null)
			{
				func = (FWorkingThread as TElPublicKeyMaterialWorkingThread).ProgressHandler;
			}
			else
			{
				func = null;
			}
			param = new TElCPParameters();
			try
			{
				param.Add((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_QBITS, SBCryptoProvUtils.__Global.GetBufferFromInteger(QBits), 0);
				FCryptoKey.Generate(PBits, param, func, null);
			}
			finally
			{
				object o = param;
				SBUtils.__Global.FreeAndNil(ref o);
				param = (TElCPParameters) o;
			}
		}

		/// <summary>
		/// Validity is whatever the provider key reports; this class adds no checks of its own.
		/// </summary>
		protected internal override bool GetValid()
		{
			bool result;
			result = FCryptoKey.IsValid;

			return result;
		}

		protected internal override int GetBits()
		{
			int result;
			result = FCryptoKey.Bits;

			return result;
		}

		/// <summary>
		/// Reads the Q size back from the key property, defaulting to 0 when the property is
		/// absent.
		/// </summary>
		protected internal int GetQBits()
		{
			int result;
			result = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FCryptoKey.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_QBITS, null), 0);

			return result;
		}

		/// <summary>
		/// The key stores the hash algorithm as an OID, so it is mapped back to an algorithm number
		/// here and mapped to an OID by SetHashAlgorithm.
		/// </summary>
		protected internal int GetHashAlgorithm()
		{
			int result;
			result = SBConstants.__Global.GetAlgorithmByOID(FCryptoKey.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM, null), false);

			return result;
		}

		protected internal void SetHashAlgorithm(int Value)
		{
			FCryptoKey.SetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM, SBConstants.__Global.GetOIDByHashAlgorithm(Value));
		}

		/// <summary>
		/// Ignored while an asynchronous generation is running, so the passphrase cannot change
		/// under the working thread.
		/// </summary>
		protected internal void SetPassphrase(string Value)
		{
			if (FBusy)
				return;
			FPassphrase = Value;
		}

		protected internal void SetPEMEncode(bool Value)
		{
			if (FBusy)
				return;
			FPEMEncode = Value;
		}

		/// <summary>
		/// The flag is stored on the provider key as an encoded boolean and read back with a
		/// default of false when missing.
		/// </summary>
		protected internal void SetStrictKeyValidation(bool Value)
		{
			if (FBusy)
				return;
			FCryptoKey.SetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_STRICT_VALIDATION, SBCryptoProvUtils.__Global.GetBufferFromBool(Value));
		}

		protected internal bool GetStrictKeyValidation()
		{
			bool result;
			result = SBCryptoProvUtils.__Global.GetBoolFromBuffer(FCryptoKey.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_STRICT_VALIDATION, null), false);

			return result;
		}

		/// <summary>
		/// Each getter returns the raw bytes of one key property, or whatever the provider returns
		/// when the property is unset.
		/// </summary>
		protected internal byte[] GetP()
		{
			byte[] result;
			result = FCryptoKey.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_P, null);

			return result;
		}

		protected internal byte[] GetQ()
		{
			byte[] result;
			result = FCryptoKey.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, null);

			return result;
		}

		protected internal byte[] GetG()
		{
			byte[] result;
			result = FCryptoKey.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_G, null);

			return result;
		}

		protected internal byte[] GetX()
		{
			byte[] result;
			result = FCryptoKey.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_X, null);

			return result;
		}

		protected internal byte[] GetY()
		{
			byte[] result;
			result = FCryptoKey.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_Y, null);

			return result;
		}

		protected internal void SetP(byte[] Value)
		{
			FCryptoKey.SetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_P, Value);
		}

		protected internal void SetQ(byte[] Value)
		{
			FCryptoKey.SetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, Value);
		}

		protected internal void SetG(byte[] Value)
		{
			FCryptoKey.SetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_G, Value);
		}

		protected internal void SetY(byte[] Value)
		{
			FCryptoKey.SetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_Y, Value);
		}

		protected internal void SetX(byte[] Value)
		{
			FCryptoKey.SetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_X, Value);
		}

		/// <summary>
		/// Creates the key through the provider chosen by the base constructor from a null
		/// provider.
		/// </summary>
		public TElDSAKeyMaterial() : this((TElCustomCryptoProvider)null)
		{
		}

		/// <summary>
		/// Each provider-based constructor asks the provider for a new key and turns strict
		/// validation off, so a fresh key material starts lenient with an empty passphrase.
		/// </summary>
		public TElDSAKeyMaterial(TElCustomCryptoProvider Prov) : 
				base(Prov)
		{
			FCryptoKey = FProvider.CreateKey(29698, 0, (TElCPParameters) null);
			FKeyFormat = TSBDSAKeyFormat.dsaFIPS;
			FCryptoKey.SetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_STRICT_VALIDATION, SBCryptoProvUtils.__Global.GetBufferFromBool(false));
			FPassphrase = "";
		}

		public TElDSAKeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) : 
				base(Manager, Prov)
		{
			FCryptoKey = FProvider.CreateKey(29698, 0, (TElCPParameters) null);
			FKeyFormat = TSBDSAKeyFormat.dsaFIPS;
			FCryptoKey.SetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_STRICT_VALIDATION, SBCryptoProvUtils.__Global.GetBufferFromBool(false));
			FPassphrase = "";
		}

		/// <summary>
		/// Adopts an existing key instead of creating one; when Prov is null the key's own provider
		/// is used, so FProvider and the key always refer to the same provider here.
		/// </summary>
		public TElDSAKeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov)
		{
			Reset();
			if (Prov == null)
			{
				Prov = Key.CryptoProvider;
			}
			FCryptoKey = Key;
			FProvider = Prov;
			FKeyFormat = TSBDSAKeyFormat.dsaFIPS;
			FCryptoKey.SetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_STRICT_VALIDATION, SBCryptoProvUtils.__Global.GetBufferFromBool(false));
			FPassphrase = "";
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// Copies settings and replaces the key with a clone of the source's key; the current key
		/// is released through the current provider before FProvider is overwritten, since
		/// releasing it after the swap would hand it to the source's provider.
		/// </summary>
		public override void Assign(TElKeyMaterial Source)
		{
			if (!(Source is TElDSAKeyMaterial))
			{
				throw new EElPublicKeyCryptoError("Invalid key material type");
			}
			FKeyFormat = (Source as TElDSAKeyMaterial).FKeyFormat;
			FPassphrase = (Source as TElDSAKeyMaterial).FPassphrase;
			FPEMEncode = (Source as TElDSAKeyMaterial).FPEMEncode;
			FProvider.ReleaseKey(ref FCryptoKey);
			FCryptoKey = (Source as TElDSAKeyMaterial).FCryptoKey.CryptoProvider.CloneKey((Source as TElDSAKeyMaterial).FCryptoKey);
			FProvider = (Source as TElDSAKeyMaterial).FProvider;
			FProviderManager = (Source as TElDSAKeyMaterial).FProviderManager;
		}

		/// <summary>
		/// A non-DSA identifier throws, but a DSA identifier whose Algorithm is not 4 is accepted
		/// and leaves P, Q and G unchanged.
		/// </summary>
		public override void LoadParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (AlgorithmIdentifier is TElDSAAlgorithmIdentifier)
			{
				if (AlgorithmIdentifier.Algorithm == 4)
				{
					P = (AlgorithmIdentifier as TElDSAAlgorithmIdentifier).P;
					Q = (AlgorithmIdentifier as TElDSAAlgorithmIdentifier).Q;
					G = (AlgorithmIdentifier as TElDSAAlgorithmIdentifier).G;
				}
			}
			else
			{
				throw new EElPublicKeyCryptoError("Invalid key parameters");
			}
		}

		/// <summary>
		/// Mirrors LoadParameters: writes P, Q and G into the identifier only when its Algorithm is
		/// 4, and throws for non-DSA identifiers.
		/// </summary>
		public override void SaveParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (AlgorithmIdentifier is TElDSAAlgorithmIdentifier)
			{
				if (AlgorithmIdentifier.Algorithm == 4)
				{
					(AlgorithmIdentifier as TElDSAAlgorithmIdentifier).P = P;
					(AlgorithmIdentifier as TElDSAAlgorithmIdentifier).Q = Q;
					(AlgorithmIdentifier as TElDSAAlgorithmIdentifier).G = G;
				}
			}
			else
			{
				throw new EElPublicKeyCryptoError("Invalid key parameters");
			}
		}

		/// <summary>
		/// Runs generation inline on the caller's thread unless an asynchronous generation is
		/// already running.
		/// </summary>
		public override void Generate(int Bits)
		{
			if (FBusy)
				return;
			InternalGenerate(Bits);
		}

		public virtual void Generate(int PBits, int QBits)
		{
			if (FBusy)
				return;
			InternalGenerate(PBits, QBits);
		}

		/// <summary>
		/// Marks the material busy and records the sizes on a new working thread that frees itself
		/// when done; the async flags are cleared first so a caller polling them never sees the
		/// result of an earlier run.
		/// </summary>
		public virtual void BeginGenerate(int PBits, int QBits)
		{
			if (FBusy)
				return;
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FBusy = true;
			FWorkingThread = new TElPublicKeyMaterialWorkingThread(this);
			(FWorkingThread as TElPublicKeyMaterialWorkingThread).Bits = PBits;
			(FWorkingThread as TElPublicKeyMaterialWorkingThread).QBits = QBits;
			FWorkingThread.FreeOnTerminate = true;
			FWorkingThread.Resume();
		}

		/// <summary>
		/// Clears the output settings so the loaded key is later saved as raw unless changed again.
		/// </summary>
		public override void LoadSecret(byte[] Buffer, int Index, int Size)
		{
			byte[] data = null;
			byte[] buf = null;
			int sz;
			string Header = null;
			Reset();
			FKeyFormat = TSBDSAKeyFormat.dsaFIPS;
			FStoreFormat = TSBKeyStoreFormat.ksfRaw;
			// PEM input is copied into its own buffer and decoded twice: the first call reports
			// the decoded size in sz, the array is sized to it, and the second call fills it and
			// yields the error code checked below.
			if (IsPEM(Buffer, Index, Size))
			{
				sz = 0;
				SBUtils.__Global.SetLength(ref buf, Size);
				SBUtils.__Global.SBMove(Buffer, Index, buf, 0, Size);
				SBPEM.__Global.Decode(buf, ref data, FPassphrase, ref sz, ref Header);
				SBUtils.__Global.SetLength(ref data, sz);
				int pemError = SBPEM.__Global.Decode(buf, ref data, FPassphrase, ref sz, ref Header);
				SBUtils.__Global.ReleaseArray(ref buf);
				switch (pemError)
				{
					// This code is reported as a wrong passphrase; any other non-zero code is
					// reported as bad PEM, and only 0 continues to the import.
					case 7426:
						throw new EElPublicKeyCryptoError("Invalid passphrase");
					default:
						throw new EElPublicKeyCryptoError("Invalid PEM data");
					case 0:
						break;
				}
			}
			else
			{
				// Non-PEM input is copied as is and handed to the provider unchanged.
				SBUtils.__Global.SetLength(ref data, Size);
				SBUtils.__Global.SBMove(Buffer, Index, data, 0, Size);
				sz = Size;
			}
			FCryptoKey.ImportSecret(data, 0, sz, null);
		}

		/// <summary>
		/// PEM input must decode to SEQUENCE { SEQUENCE { OID, SEQUENCE { INTEGER, INTEGER, INTEGER
		/// } }, BIT STRING } with the OID equal to the DSA OID; any other shape throws. Non-PEM
		/// input must be a single ASN.1 INTEGER and sets only Y, leaving P, Q and G as they were.
		/// </summary>
		public override void LoadPublic(byte[] Buffer, int Index, int Size)
		{
			TElASN1ConstrainedTag tag = null;
			TElASN1ConstrainedTag t;
			byte[] kbuf = null;
			byte[] obuf;
			byte[] p = null;
			byte[] q = null;
			byte[] g = null;
			byte[] y = null;
			int sz;
			int offset = 0;
			int pemrez;
			string header = null;
			FKeyFormat = TSBDSAKeyFormat.dsaFIPS;
			FStoreFormat = TSBKeyStoreFormat.ksfRaw;
			// rez is set only when every structural check passes and the bit string is non-empty;
			// it decides between importing and throwing.
			if (IsPEM(Buffer, Index, Size))
			{
				bool rez = false;
				sz = Size;
				SBUtils.__Global.SetLength(ref kbuf, sz);
				obuf = SBStrUtils.__Global.SBCopy(Buffer, Index, Size);
				pemrez = SBPEM.__Global.Decode(obuf, ref kbuf, "", ref sz, ref header);
				if (pemrez != 0)
				{
					throw new EElPublicKeyCryptoError(pemrez, "Invalid public key");
				}
				SBUtils.__Global.SetLength(ref kbuf, sz);
				tag = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					if (!tag.LoadFromBuffer(kbuf))
					{
						throw new EElPublicKeyCryptoError("Invalid public key");
					}
					// The outer tag list must hold one SEQUENCE, which in turn holds the algorithm
					// SEQUENCE and the BIT STRING carrying Y.
					if ((tag.Count == 1) && tag.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true))
					{
						if (((tag.GetField(0) as TElASN1ConstrainedTag).Count == 2) && (tag.GetField(0) as TElASN1ConstrainedTag).GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true) && (tag.GetField(0) as TElASN1ConstrainedTag).GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_BITSTRING, false))
						{
							t = (tag.GetField(0) as TElASN1ConstrainedTag).GetField(0) as TElASN1ConstrainedTag;
							if (t.Count == 2)
							{
								if ((t.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_OBJECT, false)) &&
									t.GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true) &&
									SBUtils.__Global.CompareContent((t.GetField(0) as TElASN1SimpleTag).Content, SBConstants.__Global.SB_OID_DSA))
								{
									t = (t.GetField(1) as TElASN1ConstrainedTag);
									if ((t.Count == 3) && t.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_INTEGER, false) && t.GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_INTEGER, false) && t.GetField(2).CheckType(SBASN1Tree.__Global.SB_ASN1_INTEGER, false))
									{
										p = (t.GetField(0) as TElASN1SimpleTag).Content;
										q = (t.GetField(1) as TElASN1SimpleTag).Content;
										g = (t.GetField(2) as TElASN1SimpleTag).Content;
										y = ((tag.GetField(0) as TElASN1ConstrainedTag).GetField(1) as TElASN1SimpleTag).Content;
										// An ASN.1 BIT STRING's first content byte counts the
										// unused bits, so it is dropped before the remaining bytes
										// are read as the INTEGER that holds Y.
										if ((y != null ? ((Array)y).Length : 0) > 0)
										{
											y = SBUtils.__Global.CloneArray(y, 1, (y != null ? ((Array)y).Length : 0) - 1);
											y = SBASN1Tree.__Global.ASN1ReadSimpleValue(y, ref offset);
											rez = true;
										}
									}
								}
							}
						}
					}
					// ImportPublicKey also blanks X, so a PEM public key replaces any private
					// value previously held.
					if (rez)
					{
						ImportPublicKey(p, 0, (p != null ? ((Array)p).Length : 0), q, 0, (q != null ? ((Array)q).Length : 0), g, 0, (g != null ? ((Array)g).Length : 0), y, 0, (y != null ? ((Array)y).Length : 0));
					}
					else
					{
						throw new EElPublicKeyCryptoError("Invalid public key");
					}
				}
				finally
				{
					// Runs on both success and failure so the decoded buffers and the ASN.1 tree
					// are released even when a check throws.
					SBUtils.__Global.ReleaseArrays(ref kbuf, ref p, ref q, ref g, ref y);
					SBUtils.__Global.ReleaseArray(ref obuf);
					SBUtils.__Global.ReleaseString(ref header);
					object o = tag;
					SBUtils.__Global.FreeAndNil(ref o);
					tag = (TElASN1ConstrainedTag) o;
				}
			}
			else
			{
				tag = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					SBUtils.__Global.SetLength(ref kbuf, Size);
					SBUtils.__Global.SBMove(Buffer, Index, kbuf, 0, Size);
					if (!tag.LoadFromBuffer(kbuf))
					{
						throw new EElPublicKeyCryptoError("Invalid public key");
					}
					if ((tag.Count != 1) || !tag.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_INTEGER, false))
					{
						throw new EElPublicKeyCryptoError("Invalid public key");
					}
					FCryptoKey.SetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_Y, (tag.GetField(0) as TElASN1SimpleTag).Content);
				}
				finally
				{
					object o = tag;
					SBUtils.__Global.FreeAndNil(ref o);
					tag = (TElASN1ConstrainedTag) o;
					SBUtils.__Global.ReleaseArray(ref kbuf);
				}
			}
		}

		/// <summary>
		/// Writes Y alone as one DER INTEGER. A zero Size or null Buffer is a size query that only
		/// reports the needed length; a Size smaller than the encoding throws. With Index 0 the tag
		/// writes straight into Buffer, otherwise it is encoded into a temporary array and copied
		/// to Buffer at Index.
		/// </summary>
		public override void SavePublic(ref byte[] Buffer, int Index, ref int Size)
		{
			TElASN1SimpleTag tag;
			byte[] buf;
			int sz;
			byte[] tmpBuffer = null;
			tag = TElASN1SimpleTag.CreateInstance();
			try
			{
				tag.TagId = SBASN1Tree.__Global.SB_ASN1_INTEGER;
				buf = FCryptoKey.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_Y, null);
				tag.Content = buf;
				// First pass with sz 0 measures the encoded length of the INTEGER.
				sz = 0;
				tag.SaveToBuffer(ref tmpBuffer, ref sz);
				if ((Size == 0) || (Buffer == null))
				{
					Size = sz;
				}
				else if (sz <= Size)
				{
					if (Index != 0)
					{
						SBUtils.__Global.SetLength(ref tmpBuffer, sz);
						tag.SaveToBuffer(ref tmpBuffer, ref sz);
						if (sz <= Size)
						{
							SBUtils.__Global.SBMove(tmpBuffer, 0, Buffer, Index, sz);
						}
						SBUtils.__Global.ReleaseArray(ref tmpBuffer);
						Size = sz;
					}
					else
					{
						tag.SaveToBuffer(ref Buffer, ref Size);
					}
				}
				else
				{
					throw new EElPublicKeyCryptoError("Output buffer is too small");
				}
			}
			finally
			{
				object o = tag;
				SBUtils.__Global.FreeAndNil(ref o);
				tag = (TElASN1SimpleTag) o;
			}
		}

		/// <summary>
		/// The secret is produced as PKCS#8 or raw, then optionally PEM-wrapped, then checked
		/// against Size. A Size of 0 works as a size query and reports the required length without
		/// copying.
		/// </summary>
		public override void SaveSecret(ref byte[] Buffer, int Index, ref int Size)
		{
			int sz;
			bool encrypt;
			byte[] buf = null;
			byte[] tmpBuffer = null;
			TElPKCS8PrivateKey Pkcs8Key;
			byte[][] args = null;
			sz = 0;
			// PKCS#8 output is built only when a secret is present; P, Q and G become the
			// algorithm parameters as a SEQUENCE of three INTEGERs and X is stored as one INTEGER.
			if ((FStoreFormat == TSBKeyStoreFormat.ksfPKCS8) && SecretKey)
			{
				Pkcs8Key = new TElPKCS8PrivateKey();
				Pkcs8Key.UseNewFeatures = true;
				Pkcs8Key.SymmetricAlgorithm = 28675;
				SBUtils.__Global.SetLength(ref args, 3);
				args[0] = SBASN1.__Global.WriteInteger(P, SBASN1Tree.__Global.SB_ASN1_INTEGER);
				args[1] = SBASN1.__Global.WriteInteger(Q, SBASN1Tree.__Global.SB_ASN1_INTEGER);
				args[2] = SBASN1.__Global.WriteInteger(G, SBASN1Tree.__Global.SB_ASN1_INTEGER);
				byte[] ss = SBASN1.__Global.WriteArraySequence(args);
				Pkcs8Key.KeyAlgorithm = (byte[]) SBConstants.__Global.SB_OID_DSA;
				Pkcs8Key.KeyAlgorithmParams = ss;
				Pkcs8Key.KeyMaterial = SBASN1.__Global.WriteInteger(X, SBASN1Tree.__Global.SB_ASN1_INTEGER);
				// Two passes: the first measures the encrypted or plain PKCS#8 size, the second
				// fills the array allocated to that size.
				sz = 0;
				Pkcs8Key.SaveToBuffer(buf, 0, ref sz, FPassphrase, false);
				SBUtils.__Global.SetLength(ref buf, sz);
				Pkcs8Key.SaveToBuffer(buf, 0, ref sz, FPassphrase, false);
				SBUtils.__Global.SetLength(ref buf, sz);
			}
			// Raw export uses the same measure-then-fill pattern through the provider. If neither
			// branch runs, buf stays null and the length reported below is zero.
			if (FStoreFormat == TSBKeyStoreFormat.ksfRaw)
			{
				FCryptoKey.ExportSecret(ref tmpBuffer, 0, ref sz, null);
				SBUtils.__Global.SetLength(ref buf, sz);
				FCryptoKey.ExportSecret(ref buf, 0, ref sz, null);
				SBUtils.__Global.SetLength(ref buf, sz);
			}
			// The PEM block is encrypted only when a non-empty passphrase is set; a first Encode
			// with sz 0 measures the output before the real encode.
			if (PEMEncode)
			{
				sz = 0;
				encrypt = (FPassphrase != null ? FPassphrase.Length : 0) > 0;
				SBPEM.__Global.Encode(buf, ref tmpBuffer, ref sz, "DSA PRIVATE KEY", encrypt, FPassphrase);
				// With enough room the block is re-encoded into a temporary array of Size bytes
				// and copied to Buffer at Index; Size ends as the real written length.
				if (sz <= Size)
				{
					SBUtils.__Global.SetLength(ref tmpBuffer, Size);
					if (!SBPEM.__Global.Encode(buf, ref tmpBuffer, ref Size, "DSA PRIVATE KEY", encrypt, FPassphrase))
					{
						throw new EElPublicKeyCryptoError("PEM write error");
					}
					SBUtils.__Global.SBMove(tmpBuffer, 0, Buffer, Index, Size);
					SBUtils.__Global.ReleaseArray(ref tmpBuffer);
				}
				else if (Size == 0)
				{
					Size = sz;
				}
				else
				{
					throw new EElPublicKeyCryptoError("Output buffer is too small");
				}
			}
			else if (Size == 0)
			{
				Size = (buf != null ? ((Array)buf).Length : 0);
			}
			else if (Size < (buf != null ? ((Array)buf).Length : 0))
			{
				throw new EElPublicKeyCryptoError("Output buffer is too small");
			}
			else
			{
				Size = (buf != null ? ((Array)buf).Length : 0);
				SBUtils.__Global.SBMove(buf, 0, Buffer, Index, Size);
			}
			SBUtils.__Global.ReleaseArray(ref buf);
		}

		/// <summary>
		/// Stores cloned slices of the four public values and sets X to an empty array, so after
		/// this call the key holds no private value.
		/// </summary>
		public void ImportPublicKey(byte[] P, int PIndex, int PSize, byte[] Q, int QIndex, int QSize, byte[] G, int GIndex, int GSize, byte[] Y, int YIndex, int YSize)
		{
			FCryptoKey.SetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_P, SBUtils.__Global.CloneArray(P, PIndex, PSize));
			FCryptoKey.SetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, SBUtils.__Global.CloneArray(Q, QIndex, QSize));
			FCryptoKey.SetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_G, SBUtils.__Global.CloneArray(G, GIndex, GSize));
			FCryptoKey.SetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_Y, SBUtils.__Global.CloneArray(Y, YIndex, YSize));
			FCryptoKey.SetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_X, SBUtils.__Global.EmptyArray());
		}

		/// <summary>
		/// A PSize of 0 is a size query that fills all four sizes and returns without copying.
		/// Otherwise every size is checked against its value's length before anything is copied, so
		/// a single short buffer makes the whole call throw with no output written.
		/// </summary>
		public void ExportPublicKey(ref byte[] P, int PIndex, ref int PSize, ref byte[] Q, int QIndex, ref int QSize, ref byte[] G, int GIndex, ref int GSize, ref byte[] Y, int YIndex, ref int YSize)
		{
			byte[] pp = FCryptoKey.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_P, null);
			byte[] qq = FCryptoKey.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, null);
			byte[] gg = FCryptoKey.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_G, null);
			byte[] yy = FCryptoKey.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_Y, null);
			if (PSize == 0)
			{
				PSize = (pp != null ? ((Array)pp).Length : 0);
				QSize = (qq != null ? ((Array)qq).Length : 0);
				GSize = (gg != null ? ((Array)gg).Length : 0);
				YSize = (yy != null ? ((Array)yy).Length : 0);
				return;
			}
			if ((PSize < (pp != null ? ((Array)pp).Length : 0)) || (QSize < (qq != null ? ((Array)qq).Length : 0)) || (GSize < (gg != null ? ((Array)gg).Length : 0)) || (YSize < (yy != null ? ((Array)yy).Length : 0)))
			{
				throw new EElPublicKeyCryptoError("Output buffer is too small");
			}
			PSize = (pp != null ? ((Array)pp).Length : 0);
			QSize = (qq != null ? ((Array)qq).Length : 0);
			GSize = (gg != null ? ((Array)gg).Length : 0);
			YSize = (yy != null ? ((Array)yy).Length : 0);
			SBUtils.__Global.SBMove(pp, 0, P, PIndex, PSize);
			SBUtils.__Global.SBMove(qq, 0, Q, QIndex, QSize);
			SBUtils.__Global.SBMove(gg, 0, G, GIndex, GSize);
			SBUtils.__Global.SBMove(yy, 0, Y, YIndex, YSize);
			SBUtils.__Global.ReleaseArrays(ref pp, ref qq, ref gg, ref yy);
		}

		/// <summary>
		/// Clear runs first, so a parse failure leaves the material empty rather than holding the
		/// old key.
		/// </summary>
		public override void LoadFromXML(string Str)
		{
			byte[][] arr;
			byte[] blob = null;
			Clear();
			arr = __Global.ParseXmlString(Str, "DSAKeyValue", __Global.xmlDSAParamNames);
			// Exactly five values must come back and the first four must be non-empty; the fifth
			// is optional.
			if (((arr != null ? ((Array)arr).Length : 0) != 5) || ((arr[0] != null ? ((Array)arr[0]).Length : 0) == 0) || ((arr[1] != null ? ((Array)arr[1]).Length : 0) == 0) || ((arr[2] != null ? ((Array)arr[2]).Length : 0) == 0) || ((arr[3] != null ? ((Array)arr[3]).Length : 0) == 0))
			{
				throw new EElPublicKeyCryptoError("Invalid XML string");
			}
			int sz = 0;
			// A non-empty fifth value makes this a private key: the five values are encoded into a
			// blob, measuring its size first and then filling it, and the blob is imported as a
			// secret. Without it the first four values are imported as P, Q, G and Y.
			if ((arr[4] != null ? ((Array)arr[4]).Length : 0) > 0)
			{
				SBDSA.__Global.EncodePrivateKey(arr[0], arr[1], arr[2], arr[3], arr[4], ref blob, ref sz);
				SBUtils.__Global.SetLength(ref blob, sz);
				if (!SBDSA.__Global.EncodePrivateKey(arr[0], arr[1], arr[2], arr[3], arr[4], ref blob, ref sz))
				{
					throw new EElPublicKeyCryptoError("Invalid secret key");
				}
				FCryptoKey.ImportSecret(blob, 0, sz, null);
				SBUtils.__Global.ReleaseArray(ref blob);
			}
			else
			{
				ImportPublicKey(arr[0], 0, (arr[0] != null ? ((Array)arr[0]).Length : 0), arr[1], 0, (arr[1] != null ? ((Array)arr[1]).Length : 0), arr[2], 0, (arr[2] != null ? ((Array)arr[2]).Length : 0), arr[3], 0, (arr[3] != null ? ((Array)arr[3]).Length : 0));
			}
		}

		/// <summary>
		/// The private form, adding X, is written only when requested and a secret is present;
		/// otherwise the public form is written if a public key exists, and an empty string is
		/// returned when neither holds.
		/// </summary>
		public override string SaveToXML(bool IncludePrivateKey = false)
		{
			string result = "";
			if (IncludePrivateKey && SecretKey)
			{
				result = string.Format("<DSAKeyValue><P>{0}</P><Q>{1}</Q><G>{2}</G><Y>{3}</Y><X>{4}</X></DSAKeyValue>", __Global.ConvertToBase64String(P), __Global.ConvertToBase64String(Q), __Global.ConvertToBase64String(G), __Global.ConvertToBase64String(Y), __Global.ConvertToBase64String(X));
			}
			else if (PublicKey)
			{
				result = string.Format("<DSAKeyValue><P>{0}</P><Q>{1}</Q><G>{2}</G><Y>{3}</Y></DSAKeyValue>", __Global.ConvertToBase64String(P), __Global.ConvertToBase64String(Q), __Global.ConvertToBase64String(G), __Global.ConvertToBase64String(Y));
			}
			return result;
		}

		/// <summary>
		/// OutSize is both the blob capacity allocated before encoding and the length written back
		/// by the encoder; on success the blob is copied to OutBuffer at OutIndex, and on failure
		/// OutBuffer is left untouched and false is returned.
		/// </summary>
		public bool EncodePrivateKey(byte[] P, int PIndex, int PSize, byte[] Q, int QIndex, int QSize, byte[] G, int GIndex, int GSize, byte[] Y, int YIndex, int YSize, byte[] X, int XIndex, int XSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			bool result;
			byte[] pbuf, qbuf, gbuf, ybuf, xbuf;
			byte[] BlobBuffer = null;
			pbuf = SBStrUtils.__Global.Copy(P, PIndex, PSize);
			qbuf = SBStrUtils.__Global.Copy(Q, QIndex, QSize);
			gbuf = SBStrUtils.__Global.Copy(G, GIndex, GSize);
			ybuf = SBStrUtils.__Global.Copy(Y, YIndex, YSize);
			xbuf = SBStrUtils.__Global.Copy(X, XIndex, XSize);
			SBUtils.__Global.SetLength(ref BlobBuffer, OutSize);
			if (SBDSA.__Global.EncodePrivateKey(pbuf, qbuf, gbuf, ybuf, xbuf, ref BlobBuffer, ref OutSize))
			{
				SBUtils.__Global.SBMove(BlobBuffer, 0, OutBuffer, OutIndex, OutSize);
				result = true;
			}
			else
			{
				result = false;
			}
			SBUtils.__Global.ReleaseArrays(ref pbuf, ref qbuf, ref gbuf, ref ybuf, ref xbuf, true);
			return result;
		}

		/// <summary>
		/// The incoming sizes set the capacity of each scratch buffer, and the decoder writes back
		/// the actual lengths. Outputs are copied only when decoding succeeds.
		/// </summary>
		public bool DecodePrivateKey(byte[] Blob, int BlobIndex, int BlobSize, ref byte[] P, int PIndex, ref int PSize, ref byte[] Q, int QIndex, ref int QSize, ref byte[] G, int GIndex, ref int GSize, ref byte[] Y, int YIndex, ref int YSize, ref byte[] X, int XIndex, ref int XSize)
		{
			bool result;
			byte[] pbuf = null;
			byte[] qbuf = null;
			byte[] gbuf = null;
			byte[] ybuf = null;
			byte[] xbuf = null;
			byte[] blobbuf = SBStrUtils.__Global.Copy(Blob, BlobIndex, BlobSize);
			SBUtils.__Global.SetLength(ref pbuf, PSize);
			SBUtils.__Global.SetLength(ref qbuf, QSize);
			SBUtils.__Global.SetLength(ref gbuf, GSize);
			SBUtils.__Global.SetLength(ref ybuf, YSize);
			SBUtils.__Global.SetLength(ref xbuf, XSize);
			if (SBDSA.__Global.DecodePrivateKey(blobbuf, pbuf, ref PSize, ref qbuf, ref QSize, ref gbuf, ref GSize, ref ybuf, ref YSize, ref xbuf, ref XSize))
			{
				SBUtils.__Global.SBMove(pbuf, 0, P, PIndex, PSize);
				SBUtils.__Global.SBMove(qbuf, 0, Q, QIndex, QSize);
				SBUtils.__Global.SBMove(gbuf, 0, G, GIndex, GSize);
				SBUtils.__Global.SBMove(ybuf, 0, Y, YIndex, YSize);
				SBUtils.__Global.SBMove(xbuf, 0, X, XIndex, XSize);
				result = true;
			}
			else
			{
				result = false;
			}
			SBUtils.__Global.ReleaseArrays(ref pbuf, ref qbuf, ref gbuf, ref ybuf, ref xbuf, true);
			return result;
		}

		/// <summary>
		/// Creates a material on the same provider and lets Assign copy the settings and clone the
		/// key.
		/// </summary>
		public override TElKeyMaterial Clone()
		{
			TElKeyMaterial Dest = new TElDSAKeyMaterial(FProvider);
			Dest.Assign(this);
			TElKeyMaterial result = Dest;
			return result;
		}

		/// <summary>
		/// Differing public flags give false. When both sides hold secrets and PublicOnly is false,
		/// the provider's key comparison decides. Otherwise P, Q, G and Y are compared in turn by
		/// length and bytes, and once one differs result stays false; for example equal P but
		/// different Q lengths makes every later check fail as well.
		/// </summary>
		public override bool Equals(TElKeyMaterial Source, bool PublicOnly)
		{
			byte[] p1 = null;
			byte[] p2 = null;
			bool result = false;
			SBUtils.__Global.SetLength(ref p1, 0);
			SBUtils.__Global.SetLength(ref p2, 0);
			if (!(Source is TElDSAKeyMaterial))
			{
				return result;
			}
			if (CryptoKey.IsPublic != Source.CryptoKey.IsPublic)
			{
				return result;
			}
			if (CryptoKey.IsSecret && Source.CryptoKey.IsSecret && !PublicOnly)
			{
				result = CryptoKey.Equals(Source.CryptoKey, false, null);
				return result;
			}
			result = true;
			p1 = (Source as TElDSAKeyMaterial).GetP();
			p2 = GetP();
			if ((result && (p1 != null ? ((Array)p1).Length : 0) == (p2 != null ? ((Array)p2).Length : 0) && SBUtils.__Global.CompareMem(p2, 0, p1, 0, (p2 != null ? ((Array)p2).Length : 0))))
			{
				result = true;
			}
			else
			{
				result = false;
			}
			p1 = (Source as TElDSAKeyMaterial).GetQ();
			p2 = GetQ();
			if ((result && (p1 != null ? ((Array)p1).Length : 0) == (p2 != null ? ((Array)p2).Length : 0) && SBUtils.__Global.CompareMem(p2, 0, p1, 0, (p2 != null ? ((Array)p2).Length : 0))))
			{
				result = true;
			}
			else
			{
				result = false;
			}
			p1 = (Source as TElDSAKeyMaterial).GetG();
			p2 = GetG();
			if ((result && (p1 != null ? ((Array)p1).Length : 0) == (p2 != null ? ((Array)p2).Length : 0) && SBUtils.__Global.CompareMem(p2, 0, p1, 0, (p2 != null ? ((Array)p2).Length : 0))))
			{
				result = true;
			}
			else
			{
				result = false;
			}
			p1 = (Source as TElDSAKeyMaterial).GetY();
			p2 = GetY();
			if ((result && (p1 != null ? ((Array)p1).Length : 0) == (p2 != null ? ((Array)p2).Length : 0) && SBUtils.__Global.CompareMem(p2, 0, p1, 0, (p2 != null ? ((Array)p2).Length : 0))))
			{
				result = true;
			}
			else
			{
				result = false;
			}
			SBUtils.__Global.ReleaseArrays(ref p1, ref p2);
			return result;
		}

		/// <summary>
		/// Only another DSA material can match; the pairing test itself is left to the provider
		/// keys.
		/// </summary>
		public override bool Matches(TElKeyMaterial Source)
		{
			bool result;
			if (Source is TElDSAKeyMaterial)
			{
				result = CryptoKey.Matches(Source.CryptoKey, null);
			}
			else
			{
				result = false;
			}
			return result;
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
		/// Always dsaFIPS, since no code here sets any other value.
		/// </summary>
		public TSBDSAKeyFormat KeyFormat
		{
			get
			{
				return FKeyFormat;
			}
		}

		public int QBits
		{
			get
			{
				return GetQBits();
			}
		}

		/// <summary>
		/// Reads and writes go through the key's hash-algorithm property as an OID.
		/// </summary>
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
		/// Assignments are dropped while an asynchronous generation runs.
		/// </summary>
		public string Passphrase
		{
			get
			{
				return FPassphrase;
			}
			set
			{
				SetPassphrase(value);
			}
		}
		public bool PEMEncode
		{
			get
			{
				return FPEMEncode;
			}
			set
			{
				SetPEMEncode(value);
			}
		}
		/// <summary>
		/// Stored on the provider key; the constructors set it to false.
		/// </summary>
		public bool StrictKeyValidation
		{
			get
			{
				return GetStrictKeyValidation();
			}
			set
			{
				SetStrictKeyValidation(value);
			}
		}
		/// <summary>
		/// P, Q, G, Y and X read and write the key's properties directly, with no caching or
		/// validation here.
		/// </summary>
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
		public byte[] G
		{
			get
			{
				return GetG();
			}
			set
			{
				SetG(value);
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

		public override TElPublicKeyMaterial.MetaClass GetMetaClass()
		{
			return TElDSAKeyMaterial.MetaClass.Instance;
		}
		
		/// <summary>
		/// A singleton factory that creates DSA materials from a provider, a manager and provider,
		/// or an existing key, through the same constructors as direct calls.
		/// </summary>
		public new class MetaClass : TElPublicKeyMaterial.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			
			protected MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElDSAKeyMaterial);
			}

			public override object @new(TElCustomCryptoProvider Prov)
			{
				return new TElDSAKeyMaterial(Prov);
			}

			public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			{
				return new TElDSAKeyMaterial(Manager, Prov);
			}

			public object @new(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov)
			{
				return new TElDSAKeyMaterial(Key, Prov);
			}

			public override object @new()
			{
				return new TElDSAKeyMaterial();
			}
		}
	}
}
