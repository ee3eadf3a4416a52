/*
 * Moves SSH key material in and out of TElSSHKey. Private keys are read whole from a stream or
 * buffer and parsed, and public and private keys are written to streams or files through
 * size-then-fill calls. A certificate's key can be copied in, and public-key blobs can be loaded
 * or exported together with their SSH algorithm name. A successful private-key load rebuilds the
 * stored SSH blob, which the blob export then reads. Status comes back as an int where 0 means
 * success, and caught exceptions go to DefaultExceptionHandler, which either rethrows or lets a
 * status code be returned instead.
 */
using System;

namespace SBSSHKeyStorage
{
	public partial class TElSSHKey : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Reads from the stream's current position into a buffer sized to the stream's whole
		/// Length, then parses it with ParsePrivateKey. The SSH blob is rebuilt only on result 0.
		/// The finally block releases the temporary buffer even when parsing throws.
		/// </summary>
		public int LoadPrivateKey(System.IO.Stream KeyStream, string Passphrase = "")
		{
			int result = default(int);
			byte[] Key = SBUtils.__Global.EmptyArray();
			try
			{
				SBUtils.__Global.SetLength(ref Key, (int)(KeyStream.Length));
				KeyStream.Read(Key,0,(Key != null ? Key.Length : 0));
				result = ParsePrivateKey(Key, Key != null ? Key.Length : 0, Passphrase);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Key);
			}
			if (result == 0)
			{
				RegenerateSSHBlob();
			}
			return result;
		}

		/// <summary>
		/// Like the stream overload, but hands the caller's buffer and Size straight to
		/// ParsePrivateKey with no copy. The SSH blob is rebuilt only when the result is 0.
		/// </summary>
		public int LoadPrivateKey(byte[] Buffer, int Size, string Passphrase = "")
		{
			int result = default(int);
			result = ParsePrivateKey(Buffer, Size, Passphrase);
			if (result == 0)
			{
				RegenerateSSHBlob();
			}
			return result;
		}
		
		/// <summary>
		/// FileMode.Create makes a new file or truncates an existing one, and the using block
		/// closes it before the result leaves the method. Any exception, including one from opening
		/// the file, gives 3332 unless DefaultExceptionHandler asks for a rethrow.
		/// </summary>
		public int SavePublicKey(string PublicKeyFile, SBTypes.TSBEOLMarker EOLMarker = SBTypes.TSBEOLMarker.emCRLF)
		{
			try
			{
				using (System.IO.Stream Stream = new System.IO.FileStream(PublicKeyFile, System.IO.FileMode.Create))
				{
					return SavePublicKey(Stream, EOLMarker);
				}
			}
			catch (Exception __exception)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(__exception, ""))
				{
					throw;
				}
				return 3332;
			}
		}

		public int SavePublicKey(System.IO.Stream KeyStream, SBTypes.TSBEOLMarker EOLMarker = SBTypes.TSBEOLMarker.emCRLF)
		{
			int result = default(int);
			byte[] Buffer = null;
			int Index = 0;
			// This first call's return value is ignored. It runs with a null buffer only so that
			// Index ends up holding the length the buffer is then given for the second call, which
			// does the real writing.
			SavePublicKey(ref Buffer, ref Index, SBTypes.TSBEOLMarker.emCRLF);
			SBUtils.__Global.SetLength(ref Buffer, Index);
			result = SavePublicKey(ref Buffer, ref Index, EOLMarker);
			// When the writing call fails, nothing reaches the stream and its code is returned as
			// is. A write exception becomes 3332 unless the handler rethrows.
			if (result == 0)
			{
				try
				{
					KeyStream.Write(Buffer, 0, Index);
				}
				catch (Exception __exception)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(__exception, ""))
					{
						throw;
					}
					result = 3332;
				}
				SBUtils.__Global.ReleaseArray(ref Buffer);
			}
			return result;
		}

		public int SavePrivateKey(System.IO.Stream KeyStream, string Passphrase = "")
		{
			int result = default(int);
			byte[] Buffer = null;
			int Size = 0;
			// Same two-pass pattern as SavePublicKey: the first call only settles Size, which
			// sizes Buffer before the second call fills it with the passphrase-protected key.
			SavePrivateKey(ref Buffer, ref Size, Passphrase);
			SBUtils.__Global.SetLength(ref Buffer, Size);
			result = SavePrivateKey(ref Buffer, ref Size, Passphrase);
			// A nonzero code from the filling call skips the write and is returned unchanged.
			if (result == 0)
			{
				try
				{
					KeyStream.Write(Buffer, 0, Size);
				}
				catch (Exception __exception)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(__exception, ""))
					{
						throw;
					}
					result = 3332;
				}
				SBUtils.__Global.ReleaseArray(ref Buffer);
			}
			return result;
		}

		/// <summary>
		/// Mirrors the file overload of SavePublicKey: the file is created or truncated, closed by
		/// the using block, and a caught exception yields 3332 unless rethrown.
		/// </summary>
		public int SavePrivateKey(string PrivateKeyFile, string Passphrase = "")
		{
			try
			{
				using (System.IO.Stream Stream = new System.IO.FileStream(PrivateKeyFile, System.IO.FileMode.Create))
				{
					return SavePrivateKey(Stream, Passphrase);
				}
			}
			catch (Exception __exception)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(__exception, ""))
				{
					throw;
				}
				return 3332;
			}
		}
		
		/// <summary>
		/// Copies the certificate into FCert, creating it on first use, and marks the key as X.509
		/// format. The key-specific fields are then filled from the certificate's key material.
		/// IsPublic is always set, while IsPrivate follows whether the certificate holds a private
		/// key.
		/// </summary>
		public void Import(SBX509.TElX509Certificate Certificate)
		{
			if (FCert == null)
				FCert = new SBX509.TElX509Certificate(null);
			Certificate.Clone(FCert, true);
			FKeyFormat = TSBSSHKeyFormat.kfX509;
			FIsPublic = true;
			FIsPrivate = FCert.PrivateKeyExists;
			// Ed25519 and its prehash variant set curve id 12, and Ed448 and its prehash variant
			// set 13. Any other variant leaves FCurveID at its previous value. Algorithm 3 is the
			// value hdb expects for Ed private keys.
			if (FCert.KeyMaterial is SBPublicKeyCrypto.TElEdDSAKeyMaterial)
			{
				if ((FCert.KeyMaterial as SBPublicKeyCrypto.TElEdDSAKeyMaterial).Variant == SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519 || (FCert.KeyMaterial as SBPublicKeyCrypto.TElEdDSAKeyMaterial).Variant == SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519ph)
				{
					FCurveID = 12;
				}
				else if ((FCert.KeyMaterial as SBPublicKeyCrypto.TElEdDSAKeyMaterial).Variant == SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd448 || (FCert.KeyMaterial as SBPublicKeyCrypto.TElEdDSAKeyMaterial).Variant == SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd448ph)
				{
					FCurveID = 13;
				}
				FAlgorithm = 3;
				FECEdPublic = (FCert.KeyMaterial as SBPublicKeyCrypto.TElEdDSAKeyMaterial).PublicShare;
				FECEdPrivate = (FCert.KeyMaterial as SBPublicKeyCrypto.TElEdDSAKeyMaterial).SecretShare;
			} 
			else if (FCert.KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial)
			{
				// The certificate's curve is translated to the SSH curve numbering through
				// SBBCurveToSSHCurve.
				FCurveID = SBBCurveToSSHCurve((FCert.KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).Curve);
				FAlgorithm = 2;
				FECCD = (FCert.KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).D;
				FECCQX = (FCert.KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).X;
				FECCQY = (FCert.KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).Y;
			}
			else if (FCert.KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)
			{
				// Only the public modulus, public exponent and private exponent are taken. RSAP,
				// RSAQ and RSAIQMP keep whatever they held before.
				FAlgorithm = 0;
				FRSAPublicExponent = (FCert.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).PublicExponent;
				FRSAPublicModulus = (FCert.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).PublicModulus;
				FRSAPrivateExponent = (FCert.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).PrivateExponent;
			}
			else if (FCert.KeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial)
			{
				FAlgorithm = 1;
				FDSSP = (FCert.KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).P;
				FDSSQ = (FCert.KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).Q;
				FDSSG = (FCert.KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).G;
				FDSSY = (FCert.KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).Y;
				FDSSX = (FCert.KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).X;
			}
			else
			{
				// Unrecognised key material sets 65535, the same value LoadPublicKeyFromBlob
				// rejects. FCert, the format and the flags have still been updated by this point.
				FAlgorithm = 65535;
			}
		}
		
		

		/// <summary>
		/// Chooses the algorithm from AlgName, or from the blob's leading bytes when AlgName is
		/// empty. It then parses a copy of the blob with the matching parser and keeps that copy as
		/// the SSH blob only on success. An unmatched name returns 3333 and a parser rejection
		/// returns 3329.
		/// </summary>
		public int LoadPublicKeyFromBlob(string AlgName, byte[] Buffer, int StartIndex, int Count)
		{
			int result = default(int);
			int order = 0;
			byte[] Prefix = null;
			// This is reset first, so any name that matches no branch below, such as an
			// unsupported non-empty name, ends in the 3333 return.
			FAlgorithm = 65535;
			if (SBUtils.__Global.CompareStr(AlgName, "ssh-rsa") == 0)
			{
				FAlgorithm = 0;
			}
			else if (SBUtils.__Global.CompareStr(AlgName, "ssh-dss") == 0)
			{
				FAlgorithm = 1;
			}
			else if (SBStrUtils.__Global.StringIndexOf(AlgName, "ecdsa-sha2-") == 0)
			{
				FCurveID = -1;
				// The 11 characters skipped are the length of "ecdsa-sha2-". For
				// "ecdsa-sha2-nistp256", the text "nistp256" is compared against table entries 0
				// to 13, and the index of the first equal entry becomes FCurveID.
				string Curve = SBStrUtils.__Global.StringSubstring(AlgName, 11);
				for (order = 0; order <= 13; order++)
				{
					string CurveName = SBSSHConstants.__Global.SSH2CurveIdentifierStrings[order];
					if (SBUtils.__Global.CompareStr(Curve, CurveName) == 0)
					{
						FCurveID = order;
						break;
					}
				}
				if (FCurveID == -1)
				{
					FAlgorithm = 65535;
				}
				else
				{
					FAlgorithm = 2;
				}
			}
			else if ((AlgName != null ? AlgName.Length : 0) == 0)
			{
				// Each length check keeps the prefix comparison within Count bytes before the
				// blob's leading bytes are compared with a known prefix.
				if (Count >= SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_RSA) && SBUtils.__Global.CompareMem(Buffer, StartIndex, SBSSHConstants.__Global.SSHKEY_PREFIX_RSA, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_RSA)))
				{
					FAlgorithm = 0;
				}
				else if (Count >= SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_DSS) && SBUtils.__Global.CompareMem(Buffer, StartIndex, SBSSHConstants.__Global.SSHKEY_PREFIX_DSS, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_DSS)))
				{
					FAlgorithm = 1;
				}
				else if ((Count >= SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA) || Count >= SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA_CURVE25519)) && (SBUtils.__Global.CompareMem(Buffer, StartIndex, SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA)) || SBUtils.__Global.CompareMem(Buffer, StartIndex, SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA_CURVE25519, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA_CURVE25519))))
				{
					try
					{
						FCurveID = -1;
						for (order = 0; order <= 13; order++)
						{
							Prefix = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[order]);
							// The curve name is looked for right after either ECDSA prefix, and
							// the first table entry that matches wins. Each comparison covers only
							// the entry's own length.
							if ((SBUtils.__Global.CompareMem(Buffer, StartIndex + SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA), Prefix, 0, Prefix != null ? Prefix.Length : 0)) || (SBUtils.__Global.CompareMem(Buffer, StartIndex + SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA_CURVE25519), Prefix, 0, Prefix != null ? Prefix.Length : 0)))
							{
								FCurveID = order;
								break;
							}
						}
						if (FCurveID == -1)
						{
							FAlgorithm = 65535;
						}
						else
						{
							FAlgorithm = 2;
						}
					}
					finally
					{
						SBUtils.__Global.ReleaseArray(ref Prefix);
					}
				}
			}
			if (FAlgorithm == 65535)
			{
				result = 3333;
				return result;
			}
			result = 0;
			// A copy of the requested range is parsed. It replaces FSSHKeyBlob only when the parse
			// succeeds, so a failed load leaves the previous blob in place.
			byte[] TheBlob = SBUtils.__Global.CloneArray(Buffer, StartIndex, Count);
			if (FAlgorithm == 0)
			{
				if (!ParsePublicKeyRSA(TheBlob, TheBlob != null ? TheBlob.Length : 0))
				{
					result = 3329;
				}
			}
			else if (FAlgorithm == 1)
			{
				if (!ParsePublicKeyDSS(TheBlob, TheBlob != null ? TheBlob.Length : 0))
				{
					result = 3329;
				}
			}
			else if (FAlgorithm == 2)
			{
				if (!ParsePublicKeyECDSA(TheBlob, TheBlob != null ? TheBlob.Length : 0))
				{
					result = 3329;
				}
			}
			else
			{
				result = 3334;
			}
			if (result == 0)
			{
				SBUtils.__Global.SetLength(ref FSSHKeyBlob, TheBlob != null ? TheBlob.Length : 0);
				SBUtils.__Global.SBMove(TheBlob, 0, FSSHKeyBlob, 0, TheBlob != null ? TheBlob.Length : 0);
			}
			SBUtils.__Global.ReleaseArray(ref TheBlob);
			return result;
		}

		/// <summary>
		/// Count is both input and output: it gives the room available from StartIndex and comes
		/// back as the blob length. When that room is too small, 3335 is returned with Count set to
		/// the size needed, and nothing is copied or named. An empty blob is rebuilt first, so a
		/// key set up only through its properties can still be exported.
		/// </summary>
		public int SavePublicKeyToBlob(ref string AlgName, byte[] Buffer, int StartIndex, ref int Count)
		{
			int result = default(int);
			if ((FSSHKeyBlob != null ? FSSHKeyBlob.Length : 0) == 0)
				RegenerateSSHBlob();
			if (Count < (FSSHKeyBlob != null ? FSSHKeyBlob.Length : 0))
			{
				result = 3335;
				Count = FSSHKeyBlob != null ? FSSHKeyBlob.Length : 0;
			}
			else
			{
				Count = FSSHKeyBlob != null ? FSSHKeyBlob.Length : 0;
				SBUtils.__Global.SBMove(FSSHKeyBlob, 0, Buffer, StartIndex, Count);
				// AlgName is built from Algorithm, not from the blob. ECDSA needs FCurveID within
				// 0 to 13 to get a name, and Ed keys (3) get an empty name.
				if (Algorithm == 0)
				{
					AlgName = "ssh-rsa";
				}
				else if (Algorithm == 1)
				{
					AlgName = "ssh-dss";
				}
				else if (Algorithm == 2)
				{
					if (FCurveID >= 0 && FCurveID <= 13)
					{
						AlgName = "ecdsa-sha2-" + SBSSHConstants.__Global.SSH2CurveIdentifierStrings[FCurveID];
					}
					else
					{
						AlgName = "";
					}
				}
				else
				{
					AlgName = "";
				}
				result = 0;
			}
			return result;
		}
		
		// Properties
		
		public byte[] RSAPublicExponent
		{
			// The getters hand back the stored array itself and the setters keep the caller's
			// array without copying or validating it, so the RSA fields share memory with the
			// caller.
			get 
			{
				return FRSAPublicExponent;
			}
			set 
			{
				FRSAPublicExponent = value;
			}
		}

		public byte[] RSAPublicModulus
		{
			get 
			{
				return FRSAPublicModulus;
			}
			set 
			{
				FRSAPublicModulus = value;
			}
		}

		public byte[] RSAPrivateExponent
		{
			get 
			{
				return FRSAPrivateExponent;
			}
			set 
			{
				FRSAPrivateExponent = value;
			}
		}

		public byte[] DSSP
		{
			get 
			{
				return FDSSP;
			}
			set 
			{
				FDSSP = value;
			}
		}

		public byte[] DSSQ
		{
			get 
			{
				return FDSSQ;
			}
			set 
			{
				FDSSQ = value;
			}
		}

		public byte[] DSSG
		{
			get 
			{
				return FDSSG;
			}
			set 
			{
				FDSSG = value;
			}
		}

		public byte[] DSSY
		{
			get 
			{
				return FDSSY;
			}
			set 
			{
				FDSSY = value;
			}
		}

		public byte[] DSSX
		{
			get 
			{
				return FDSSX;
			}
			set 
			{
				FDSSX = value;
			}
		}

		public int CurveID
		{
			// For ECDSA this indexes SSH2CurveIdentifierStrings (0 to 13). Import also sets 12 or
			// 13 for Ed keys. The setter does no range check.
			get 
			{
				return FCurveID;
			}
			set 
			{
				FCurveID = value;
			}
		}

		public byte[] ECCD
		{
			get 
			{
				return FECCD;
			}
			set 
			{
				FECCD = value;
			}
		}

		public byte[] ECCQX
		{
			get 
			{
				return FECCQX;
			}
			set 
			{
				FECCQX = value;
			}
		}

		public byte[] ECCQY
		{
			get 
			{
				return FECCQY;
			}
			set 
			{
				FECCQY = value;
			}
		}

		public byte[] EdPublic
		{
			get 
			{
				return FECEdPublic;
			}
			set 
			{
				FECEdPublic = value;
			}
		}

		public byte[] EdPrivate
		{
			get 
			{
				return FECEdPrivate;
			}
			set 
			{
				FECEdPrivate = value;
			}
		}

		public SBTypes.TMessageDigest128 FingerprintMD5
		{
			// Computed by GetFingerprintMD5 on every read, not stored in this class; the SHA-1 and
			// SHA-256 properties below work the same way.
			get 
			{
				return GetFingerprintMD5();
			}
		}

		public string FingerprintMD5String
		{
			get 
			{
				return GetFingerprintMD5String();
			}
		}

		public SBTypes.TMessageDigest160 FingerprintSHA1
		{
			get 
			{
				return GetFingerprintSHA1();
			}
		}

		public string FingerprintSHA1String
		{
			get 
			{
				return GetFingerprintSHA1String();
			}
		}

		public SBTypes.TMessageDigest256 FingerprintSHA256
		{
			get 
			{
				return GetFingerprintSHA256();
			}
		}

		public string FingerprintSHA256String
		{
			get 
			{
				return GetFingerprintSHA256String();
			}
		}

		public int Algorithm
		{
			// Setting this changes no key fields and does not rebuild the SSH blob; hdb and the
			// blob export simply read the new value.
			get 
			{
				return FAlgorithm;
			}
			set 
			{
				FAlgorithm = value;
			}
		}

		public int Bits
		{
			get 
			{
				return GetBits();
			}
		}

		public string Comment
		{
			get 
			{
				return GetComment();
			}
			set 
			{
				SetComment(value);
			}
		}

		public string Subject
		{
			get 
			{
				return GetSubject();
			}
			set 
			{
				SetSubject(value);
			}
		}

		public TSBSSHKeyFormat KeyFormat
		{
			get 
			{
				return FKeyFormat;
			}
			set 
			{
				FKeyFormat = value;
			}
		}

		public int KeyProtectionAlgorithm
		{
			get 
			{
				return FKeyProtectionAlgorithm;
			}
			set 
			{
				FKeyProtectionAlgorithm = value;
			}
		}

		public bool IsPrivate
		{
			// Read-only here; Import sets this together with IsPublic.
			get 
			{
				return FIsPrivate;
			}
		}

		public bool IsPublic
		{
			get 
			{
				return FIsPublic;
			}
		}

		public bool IsExtractable
		{
			get 
			{
				return GetIsExtractable();
			}
		}

		public SBStringList.TElStringList Headers
		{
			get { return FHeaders; }
		}

		public SBX509.TElX509Certificate Certificate
		{
			get { return FCert; }
		}

		public SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial
		{
			get { return FKeyMaterial; }
		}

		public bool UsePlatformKeyGeneration
		{
			get 
			{
				return FUsePlatformKeyGeneration;
			}
			set 
			{
				FUsePlatformKeyGeneration = value;
			}
		}

		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
		{
			get {return FCryptoProviderManager; }
			set {FCryptoProviderManager = value; }
		}

		public int KDFRounds
		{
			get 
			{
				return FKDFRounds;
			}
			set 
			{
				FKDFRounds = value;
			}
		}

		public bool PreserveLoadedKeyParams
		{
			get 
			{
				return FPreserveLoadedKeyParams;
			}
			set 
			{
				FPreserveLoadedKeyParams = value;
			}
		}

		public byte[] KDFSalt
		{
			get 
			{
				return FKDFSalt;
			}
			// Unlike most setters here, this one goes through SetKDFSalt instead of storing the
			// value directly.
			set 
			{
				SetKDFSalt(value);
			}
		}

		public uint EncryptionCheckInt
		{
			get 
			{
				return FEncryptionCheckInt;
			}
			set 
			{
				FEncryptionCheckInt = value;
			}
		}

		public byte[] RSAIQMP
		{
			get 
			{
				return FRSAIQMP;
			}
			set 
			{
				FRSAIQMP = value;
			}
		}

		public byte[] RSAP
		{
			get 
			{
				return FRSAP;
			}
			set 
			{
				FRSAP = value;
			}
		}

		public byte[] RSAQ
		{
			get 
			{
				return FRSAQ;
			}
			set 
			{
				FRSAQ = value;
			}
		}
		
		/// <summary>
		/// Normalises a big-endian integer: leading zero bytes are stripped, then one zero byte is
		/// put back in front when the result is empty or its top bit is set, so it still reads as
		/// non-negative in two's complement. Example: {00,00,85,01} becomes {85,01}, then
		/// {00,85,01}; {00,00} becomes {00}.
		/// </summary>
		static void hcx(ref byte[] Value)
		{
			int i;
			if ((Value != null ? Value.Length : 0) == 0)
				return;
			i = 0;
			while ((i <= (Value != null ? Value.Length : 0) - 1) && (Value[i] == 0))
			{
				i++;
			}
			if (i > 0)
			{
				SBUtils.__Global.SBMove(Value, i, Value, 0, (Value != null ? Value.Length : 0) - i);
				SBUtils.__Global.SetLength(ref Value, (Value != null ? Value.Length : 0) - i);
			}
			if ((Value != null ? Value.Length : 0) == 0 || (Value[0] >= 0x80))
				Value = SBUtils.__Global.SBConcatArrays((byte)0, Value);
		}

		/// <summary>
		/// Checks that the line at Index starts with FieldName and copies the rest of that line
		/// into Res. It returns the bytes used, line end included, or 0 when the line is too short
		/// or doesn't match. Example: a 5-byte name on a 12-byte line gives a 7-byte Res; if
		/// SkipEOL takes a 2-byte line end, the result is 14.
		/// </summary>
		public int hcy(byte[] Buf, int Index, int Size, byte[] FieldName, ref byte[] Res)
		{
			int len = 0;
			int i = 0;
			int result = 0;
			bool eol = false;
			int xlen = __Global.GetLine(Buf, Index, Size, ref eol);
			i = (FieldName != null ? FieldName.Length : 0);
			if ((xlen < i) || (!SBUtils.__Global.CompareMem(Buf, Index, FieldName, 0, i)))
				return result;
			SBUtils.__Global.SetLength(ref Res, xlen - i);
			Index += i;
			SBUtils.__Global.SBMove(Buf, Index, Res, 0, xlen - i);
			Index += xlen - i;
			len = Size - xlen;
			__Global.SkipEOL(Buf, ref Index, ref len);
			// len began as the bytes left after the line and SkipEOL shrinks it by the line end it
			// passes, so Size minus len counts the line plus its line end.
			result = Size - len;
			return result;
		}

		/// <summary>
		/// Joins the next Lines lines into Res with their line ends removed and returns the total
		/// bytes consumed. Size shrinks as lines are read, so each GetLine call only sees the bytes
		/// that remain.
		/// </summary>
		public int hcz(byte[] Buf, int Index, int Size, int Lines, ref byte[] Res)
		{
			int i, xlen, tlen;
			bool eol = false;
			int xsize = Size;
			SBUtils.__Global.SetLength(ref Res, 0);
			for (i = 1; i <= Lines; i++)
			{
				xlen = __Global.GetLine(Buf, Index, Size, ref eol);
				tlen = (Res != null ? Res.Length : 0);
				SBUtils.__Global.SetLength(ref Res, tlen + xlen);
				SBUtils.__Global.SBMove(Buf, Index, Res, tlen, xlen);
				Index += xlen;
				Size -= xlen;
				__Global.SkipEOL(Buf, ref Index, ref Size);
			}
			return xsize - Size;
		}

		/// <summary>
		/// Decrypts Size bytes of Blob at Index in place with AES in CBC mode, no padding, using
		/// the given key and IV. Without padding the length must be a whole number of 16-byte AES
		/// blocks; otherwise false is returned at once.
		/// </summary>
		public bool hda(byte[] Blob, int Index, int Size, byte[] KeyStr, byte[] IVStr)
		{
			SBSymmetricCrypto.TElAESSymmetricCrypto Cr = null;
			SBSymmetricCrypto.TElSymmetricKeyMaterial SaveKM = null;
			bool result = false;
			int len = 0;
			byte[] tmp = null;
			if (Size % 16 > 0)
				return result;
			Cr = new SBSymmetricCrypto.TElAESSymmetricCrypto(28679, 
				SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC, null);
			Cr.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
			SaveKM = new SBSymmetricCrypto.TElSymmetricKeyMaterial(null);
			try
			{
				SaveKM.Key = KeyStr;
				SaveKM.IV = IVStr;
				Cr.KeyMaterial = SaveKM;
				len = Size;
				SBUtils.__Global.SetLength(ref tmp, Size);
				// The ciphertext is first copied to tmp because the decrypted output is written
				// back over the same region of Blob.
				SBUtils.__Global.SBMove(Blob, Index, tmp, 0, Size);
				// true is returned only if this call doesn't throw. An exception passes through to
				// the caller after the finally block frees the cipher and key material.
				Cr.Decrypt(tmp, 0, Size, ref Blob, Index, ref len);
				SBUtils.__Global.ReleaseArray(ref tmp);
				result = true;
			}
			finally
			{
				object Obj = Cr;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Obj = SaveKM;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
			return result;
		}

		/// <summary>
		/// Reads the private fields that come after the public ones, which must already be loaded,
		/// and builds FKeyBlob from the full set. It returns true only when FKeyBlob ends up
		/// non-empty. A caught exception leaves false unless DefaultExceptionHandler rethrows it,
		/// and algorithms other than 0 to 3 return false without reading anything.
		/// </summary>
		public bool hdb(byte[] Blob, int Index, int Size)
		{
			int order = 0;
			bool result = false;
			Exception __exception;
			if (FAlgorithm == 0)
			{
				try
				{
					FRSAPrivateExponent = SBSSHUtils.__Global.ReadBuffer(Blob, Index, Size);
					// Each field takes the bytes of its value plus a 4-byte length prefix, so
					// Index moves by the value length plus 4 to reach the next field.
					Index += (FRSAPrivateExponent != null ? FRSAPrivateExponent.Length : 0) + 4;
					FRSAP = SBSSHUtils.__Global.ReadBuffer(Blob, Index, Size);
					Index += (FRSAP != null ? FRSAP.Length : 0) + 4;
					FRSAQ = SBSSHUtils.__Global.ReadBuffer(Blob, Index, Size);
					Index += (FRSAQ != null ? FRSAQ.Length : 0) + 4;
					FRSAIQMP = SBSSHUtils.__Global.ReadBuffer(Blob, Index, Size);
					// TrimParams runs before the PKCS blob is built, so the blob is made from the
					// trimmed values.
					this.TrimParams();
					FKeyBlob = __Global.BuildPKCSRSABlob(FRSAPublicModulus, FRSAPublicExponent, FRSAPrivateExponent, 
						FRSAP, FRSAQ, FRSAIQMP, false);
					if ((FKeyBlob != null ? FKeyBlob.Length : 0) > 0)
						result = true;
				}
				catch (Exception __exception1)
				{
					__exception = __exception1;
					if (SBBaseClasses.__Global.DefaultExceptionHandler(__exception, ""))
					{
						throw;
					}
				}
			}
			else if (FAlgorithm == 1)
			{
				try
				{
					FDSSX = SBSSHUtils.__Global.ReadBuffer(Blob, Index, Size);
					this.TrimParams();
					FKeyBlob = __Global.BuildPKCSDSSBlob(FDSSP, FDSSQ, FDSSG, FDSSY, FDSSX);
					if ((FKeyBlob != null ? FKeyBlob.Length : 0) > 0)
						result = true;
				}
				catch (Exception __exception2)
				{
					__exception = __exception2;
					if (SBBaseClasses.__Global.DefaultExceptionHandler(__exception, ""))
					{
						throw;
					}
				}
			}
			else if (FAlgorithm == 3)
			{
				try
				{
					FECEdPrivate = SBSSHUtils.__Global.ReadBuffer(Blob, Index, Size);
					this.TrimParams();
					FKeyBlob = SBStrUtils.__Global.SBCopy(FECEdPrivate);
					if ((FKeyBlob != null ? FKeyBlob.Length : 0) > 0)
						result = true;
				}
				catch (Exception __exception3)
				{
					__exception = __exception3;
					if (SBBaseClasses.__Global.DefaultExceptionHandler(__exception, ""))
					{
						throw;
					}
				}
			}
			else if (FAlgorithm == 2)
			{
				try
				{
					FECCD = SBSSHUtils.__Global.ReadBuffer(Blob, Index, Size);
					this.TrimParams();
					// EncodePrivateKey is called twice: first with order 0 so it leaves the size
					// needed in order, then again into FKeyBlob resized to that size. FCurveID
					// must be a valid index into the conversion table.
					order = 0;
					SBECDSA.__Global.EncodePrivateKey(FECCD, FECCQX, FECCQY, SBSSHConstants.__Global.SSH2EllipticCurvesConversionTable[FCurveID], 
						ref FKeyBlob, ref order);
					SBUtils.__Global.SetLength(ref FKeyBlob, order);
					SBECDSA.__Global.EncodePrivateKey(FECCD, FECCQX, FECCQY, SBSSHConstants.__Global.SSH2EllipticCurvesConversionTable[FCurveID], 
						ref FKeyBlob, ref order);
					SBUtils.__Global.SetLength(ref FKeyBlob, order);
					if ((FKeyBlob != null ? FKeyBlob.Length : 0) > 0)
						result = true;
				}
				catch (Exception __exception4)
				{
					__exception = __exception4;
					if (SBBaseClasses.__Global.DefaultExceptionHandler(__exception, ""))
					{
						throw;
					}
				}
			}
			return result;
		}
	}
}
