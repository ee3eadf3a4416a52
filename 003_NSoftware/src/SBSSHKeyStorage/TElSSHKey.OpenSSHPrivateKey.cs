/*
 * Parses an OpenSSH "openssh-key-v1" private key held in Buffer and loads its parts into this
 * key's fields. It returns 0 on success and a non-zero code on failure. It checks the magic
 * header, then reads the cipher name, KDF name, KDF options, key count, public blob and private
 * section in order, each as a length-prefixed field. If a cipher is named, it derives the key and
 * IV with BCrypt_PBKDF and decrypts the private section. It then checks the pair of check integers
 * and reads the type-specific key components. It rebuilds FKeyBlob with the matching encoder,
 * checks the trailing padding, and records the kfOpenSSH2 format.
 */
using System;

namespace SBSSHKeyStorage {

	/// <summary>
	/// Contains a pair of public and private keys in SSH2.
	/// </summary>
	public partial class TElSSHKey : SBBaseClasses.TSBDisposableBase {

		/// <summary>
		/// Returns 0 on success, 3337 on a password or check-integer mismatch, and 3330 for the
		/// other format, parse and validation failures shown here. Fields already assigned before a
		/// failing check keep their new values.
		/// </summary>
		protected internal int ParseNewOpenSSHPrivateKey(byte[] Buffer, int Size, string Password) {
			TElSSHKey self = this;
			int offset;
			int keyCount;
			int rounds = 0;
			int outSize;
			uint checkInt1;
			uint checkInt2;
			string cipherName;
			string kdfName;
			string keyTypeName;
			string privKeyType;
			byte[] salt = null;
			byte[] publicBlob;
			byte[] encryptedBlob;
			byte[] privateBlob = null;
			byte[] cipherKey = null;
			byte[] cipherIV = null;
			byte[] buf;
			SBSymmetricCrypto.TElSymmetricCryptoFactory factory;
			SBSymmetricCrypto.TElSymmetricCrypto crypto;
			SBSymmetricCrypto.TElSymmetricKeyMaterial keyMaterial;
			SBPublicKeyCrypto.TElECKeyMaterial ecKey;
			int index;
			int blobSize;
			int len;
			bool noPassword;
			bool encrypted;
			byte[] exp1 = null;
			byte[] exp2 = null;
			SBSymmetricCrypto.TSBSymmetricCryptoMode mode = default(SBSymmetricCrypto.TSBSymmetricCryptoMode);

			// A null Password and an empty one are treated alike as having no password.
			noPassword = (Password == null) || (Password.Length == 0);
			buf = SBStrUtils.__Global.StrToUTF8("openssh-key-v1");
			// The magic string is followed by one terminating byte, so the first field starts one
			// byte past the magic's length.
			offset = (buf != null ? ((System.Array)buf).Length : 0) + 1;
			if (Size < ((buf != null ? ((System.Array)buf).Length : 0)) || !(SBUtils.__Global.CompareMem(Buffer, 0, buf, 0, (buf != null ? ((System.Array)buf).Length : 0)))) {
				return 3330;
			}

			SBUtils.__Global.ReleaseArray(ref buf);
			try {
				// Each length-prefixed field takes 4 bytes of length plus its payload, so every
				// read is followed by advancing offset by payload length + 4.
				cipherName = SBSSHUtils.__Global.ReadString(Buffer, offset, Size);
				offset += (cipherName != null ? cipherName.Length : 0) + 4;
				// Only "none", "aes256-cbc" and "aes256-ctr" get past this point. Any other cipher
				// name returns 3330 before the KDF is read.
				encrypted = !SBStrUtils.__Global.StringEquals(cipherName, "none");
				if ((encrypted && !SBStrUtils.__Global.StringEquals(cipherName, "aes256-cbc")) && !SBStrUtils.__Global.StringEquals(cipherName, "aes256-ctr")) {
					return 3330;
				}

				// Supplying a password for an unencrypted key is reported with 3337, the same code
				// used later for a check-integer mismatch.
				if (!encrypted && !noPassword) {
					return 3337;
				}

				kdfName = SBSSHUtils.__Global.ReadString(Buffer, offset, Size);
				offset += (kdfName != null ? kdfName.Length : 0) + 4;
				if ((!SBStrUtils.__Global.StringEquals(kdfName, "none") && !SBStrUtils.__Global.StringEquals(kdfName, "bcrypt"))) {
					return 3330;
				}

				// The KDF options are one length-prefixed buffer. For an encrypted key, it holds a
				// 16-byte salt string followed by a 4-byte round count.
				buf = SBSSHUtils.__Global.ReadBuffer(Buffer, offset, Size);
				offset += (buf != null ? ((System.Array)buf).Length : 0) + 4;
				if (encrypted) {
					salt = SBSSHUtils.__Global.ReadBuffer(buf, 0, (buf != null ? ((System.Array)buf).Length : 0));
					if ((salt != null ? ((System.Array)salt).Length : 0) != 16) {
						return 3330;
					}

					// The round count sits right after the salt's 4-byte length prefix and 16
					// bytes. With a 16-byte salt it is read at offset 20 within the options
					// buffer.
					rounds = self.ReadLength(buf, (buf != null ? ((System.Array)buf).Length : 0), (salt != null ? salt.Length : 0) + 4);
					SBUtils.__Global.ReleaseArray(ref buf);
					// The salt and rounds are kept only when FPreserveLoadedKeyParams is set.
					// Otherwise they are used for key derivation and then dropped.
					if (FPreserveLoadedKeyParams) {
						self.SetKDFSalt(salt);
						FKDFRounds = rounds;
					}
				}

				// Files holding more than one key, or none, are rejected. Only a key count of
				// exactly 1 is accepted.
				keyCount = self.ReadLength(Buffer, Size, offset);
				offset += 4;
				if (keyCount != 1) {
					return 3330;
				}

				publicBlob = SBSSHUtils.__Global.ReadBuffer(Buffer, offset, Size);
				offset += (publicBlob != null ? ((System.Array)publicBlob).Length : 0) + 4;
				// The public blob starts with the key type name, which is later checked against
				// the type named inside the private section.
				buf = SBSSHUtils.__Global.ReadBuffer(publicBlob, 0, (publicBlob != null ? ((System.Array)publicBlob).Length : 0));
				keyTypeName = SBStrUtils.__Global.UTF8ToStr(buf);
				SBUtils.__Global.ReleaseArray(ref buf);
				// publicBlob is replaced by the field that follows the type name. Only the
				// ssh-ed25519 branch uses it, comparing it to the private section's copy of the
				// public key.
				buf = SBSSHUtils.__Global.ReadBuffer(publicBlob, (keyTypeName != null ? keyTypeName.Length : 0) + 4, (publicBlob != null ? ((System.Array)publicBlob).Length : 0));
				SBUtils.__Global.ReleaseArray(ref publicBlob);
				publicBlob = buf;
				encryptedBlob = SBSSHUtils.__Global.ReadBuffer(Buffer, offset, Size);
				offset += (encryptedBlob != null ? ((System.Array)encryptedBlob).Length : 0) + 4;
				if (SBStrUtils.__Global.StringEquals(cipherName, "none")) {
					privateBlob = SBStrUtils.__Global.SBCopy(encryptedBlob);
				} else if (SBStrUtils.__Global.StringStartsWith(cipherName, "aes256-")) {
					// BCrypt_PBKDF yields 48 bytes. Bytes 0..31 become the AES-256 key and bytes
					// 32..47 the IV. The mode comes from the cipher name's suffix.
					buf = self.BCrypt_PBKDF(Password, salt, 48, rounds);
					cipherKey = SBStrUtils.__Global.SBCopy(buf, 0, 32);
					cipherIV = SBStrUtils.__Global.SBCopy(buf, 32, 16);
					if (SBStrUtils.__Global.StringEndsWith(cipherName, "cbc")) {
						mode = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC;
					} else {
						mode = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCTR;
					}

					// The derived bytes and salt are released once the key and IV have been copied
					// out.
					SBUtils.__Global.ReleaseArrays(ref buf, ref salt, true);
				} else {
					return 3330;
				}

				if (encrypted) {
					factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
					try {
						// Padding is set to none because decryption works on the private section
						// exactly as stored, so its length must already fit the cipher's block
						// size.
						crypto = factory.CreateInstance(28679, mode);
						try {
							keyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
							try {
								keyMaterial.Key = cipherKey;
								keyMaterial.IV = cipherIV;
								// The local key and IV copies are released right after being
								// handed to keyMaterial.
								SBUtils.__Global.ReleaseArrays(ref cipherKey, ref cipherIV, true);
								crypto.KeyMaterial = keyMaterial;
								crypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
								outSize = 0;
								// Decrypt is called twice. The first call, with outSize 0, only
								// reports the needed size. privateBlob is then sized and the
								// second call fills it.
								crypto.Decrypt(encryptedBlob, 0, (encryptedBlob != null ? ((System.Array)encryptedBlob).Length : 0), ref privateBlob, 0, ref outSize);
								SBUtils.__Global.SetLength(ref privateBlob, outSize);
								crypto.Decrypt(encryptedBlob, 0, (encryptedBlob != null ? ((System.Array)encryptedBlob).Length : 0), ref privateBlob, 0, ref outSize);
								SBUtils.__Global.SetLength(ref privateBlob, outSize);
							} finally {
								object keyMaterialObj = keyMaterial;
								SBUtils.__Global.FreeAndNil(ref keyMaterialObj);
								keyMaterial = (SBSymmetricCrypto.TElSymmetricKeyMaterial)keyMaterialObj;
							}
						} finally {
							object cryptoObj = crypto;
							SBUtils.__Global.FreeAndNil(ref cryptoObj);
							crypto = (SBSymmetricCrypto.TElSymmetricCrypto)cryptoObj;
						}
					} finally {
						object factoryObj = factory;
						SBUtils.__Global.FreeAndNil(ref factoryObj);
						factory = (SBSymmetricCrypto.TElSymmetricCryptoFactory)factoryObj;
					}
				}

				offset = 0;
				// The private section opens with two 32-bit check integers that must be equal.
				// With a wrong password, decryption gives unrelated bytes, so a mismatch returns
				// 3337.
				checkInt1 = (uint)ReadLength(privateBlob, (privateBlob != null ? ((System.Array)privateBlob).Length : 0), offset);
				offset += 4;
				checkInt2 = (uint)ReadLength(privateBlob, (privateBlob != null ? ((System.Array)privateBlob).Length : 0), offset);
				offset += 4;
				if (checkInt1 != checkInt2) {
					return 3337;
				}

				if (FPreserveLoadedKeyParams) {
					FEncryptionCheckInt = checkInt1;
				}

				// offset stays at the start of the type name here. Each branch below either skips
				// the name itself or hands it to the ECDSA parser.
				buf = SBSSHUtils.__Global.ReadBuffer(privateBlob, offset, (privateBlob != null ? ((System.Array)privateBlob).Length : 0));
				privKeyType = SBStrUtils.__Global.UTF8ToStr(buf);
				SBUtils.__Global.ReleaseArray(ref buf);
				if (!SBStrUtils.__Global.StringEquals(privKeyType, keyTypeName)) {
					return 3330;
				}

				// RSA components appear in the order n, e, d, iqmp, p, q. Each is stored in its
				// field as read.
				if (SBStrUtils.__Global.StringEquals(privKeyType, "ssh-rsa")) {
					self.Algorithm = 0;
					offset += (privKeyType != null ? privKeyType.Length : 0) + 4;
					FRSAPublicModulus = SBSSHUtils.__Global.ReadBuffer(privateBlob, offset, (privateBlob != null ? ((System.Array)privateBlob).Length : 0));
					offset += (FRSAPublicModulus != null ? ((System.Array)FRSAPublicModulus).Length : 0) + 4;
					FRSAPublicExponent = SBSSHUtils.__Global.ReadBuffer(privateBlob, offset, (privateBlob != null ? ((System.Array)privateBlob).Length : 0));
					offset += (FRSAPublicExponent != null ? ((System.Array)FRSAPublicExponent).Length : 0) + 4;
					FRSAPrivateExponent = SBSSHUtils.__Global.ReadBuffer(privateBlob, offset, (privateBlob != null ? ((System.Array)privateBlob).Length : 0));
					offset += (FRSAPrivateExponent != null ? ((System.Array)FRSAPrivateExponent).Length : 0) + 4;
					FRSAIQMP = SBSSHUtils.__Global.ReadBuffer(privateBlob, offset, (privateBlob != null ? ((System.Array)privateBlob).Length : 0));
					offset += (FRSAIQMP != null ? ((System.Array)FRSAIQMP).Length : 0) + 4;
					FRSAP = SBSSHUtils.__Global.ReadBuffer(privateBlob, offset, (privateBlob != null ? ((System.Array)privateBlob).Length : 0));
					offset += (FRSAP != null ? ((System.Array)FRSAP).Length : 0) + 4;
					FRSAQ = SBSSHUtils.__Global.ReadBuffer(privateBlob, offset, (privateBlob != null ? ((System.Array)privateBlob).Length : 0));
					offset += (FRSAQ != null ? ((System.Array)FRSAQ).Length : 0) + 4;
					// exp1 and exp2 are derived from P, Q and the private exponent, because the
					// OpenSSH section does not contain them but EncodePrivateKey needs them.
					SBRSA.__Global.GenerateFactors(FRSAP, FRSAQ, FRSAPrivateExponent, ref exp1, ref exp2);
					blobSize = 0;
					// Same two-call sizing pattern: the first call with blobSize 0 gets the size,
					// and the second writes into the resized FKeyBlob.
					SBRSA.__Global.EncodePrivateKey(FRSAPublicModulus, FRSAPublicExponent, FRSAPrivateExponent, FRSAP, FRSAQ, exp1, exp2, FRSAIQMP, ref FKeyBlob, ref blobSize);
					SBUtils.__Global.SetLength(ref FKeyBlob, blobSize);
					SBRSA.__Global.EncodePrivateKey(FRSAPublicModulus, FRSAPublicExponent, FRSAPrivateExponent, FRSAP, FRSAQ, exp1, exp2, FRSAIQMP, ref FKeyBlob, ref blobSize);
					SBUtils.__Global.SetLength(ref FKeyBlob, blobSize);
				} else if (SBStrUtils.__Global.StringEquals(privKeyType, "ssh-dss")) {
					self.Algorithm = 1;
					offset += (privKeyType != null ? privKeyType.Length : 0) + 4;
					// DSS components are read in the order p, q, g, y, x and then encoded into
					// FKeyBlob with two sizing calls.
					FDSSP = SBSSHUtils.__Global.ReadBuffer(privateBlob, offset, (privateBlob != null ? ((System.Array)privateBlob).Length : 0));
					offset += (FDSSP != null ? ((System.Array)FDSSP).Length : 0) + 4;
					FDSSQ = SBSSHUtils.__Global.ReadBuffer(privateBlob, offset, (privateBlob != null ? ((System.Array)privateBlob).Length : 0));
					offset += (FDSSQ != null ? ((System.Array)FDSSQ).Length : 0) + 4;
					FDSSG = SBSSHUtils.__Global.ReadBuffer(privateBlob, offset, (privateBlob != null ? ((System.Array)privateBlob).Length : 0));
					offset += (FDSSG != null ? ((System.Array)FDSSG).Length : 0) + 4;
					FDSSY = SBSSHUtils.__Global.ReadBuffer(privateBlob, offset, (privateBlob != null ? ((System.Array)privateBlob).Length : 0));
					offset += (FDSSY != null ? ((System.Array)FDSSY).Length : 0) + 4;
					FDSSX = SBSSHUtils.__Global.ReadBuffer(privateBlob, offset, (privateBlob != null ? ((System.Array)privateBlob).Length : 0));
					offset += (FDSSX != null ? ((System.Array)FDSSX).Length : 0) + 4;
					blobSize = 0;
					SBDSA.__Global.EncodePrivateKey(FDSSP, FDSSQ, FDSSG, FDSSY, FDSSX, ref FKeyBlob, ref blobSize);
					SBUtils.__Global.SetLength(ref FKeyBlob, blobSize);
					SBDSA.__Global.EncodePrivateKey(FDSSP, FDSSQ, FDSSG, FDSSY, FDSSX, ref FKeyBlob, ref blobSize);
					SBUtils.__Global.SetLength(ref FKeyBlob, blobSize);
				} else if (SBStrUtils.__Global.StringStartsWith(privKeyType, "ecdsa-sha2-")) {
					// The curve index is the first position among table entries 0..13 whose string
					// ends privKeyType. If no entry matches, FCurveID stays -1 and 3330 is
					// returned.
					FCurveID = -1;
					len = 13;
					for (index = 0; index <= len; index++) {
						if (SBStrUtils.__Global.StringEndsWith(privKeyType, SBSSHConstants.__Global.SSH2CurveIdentifierStrings[index])) {
							FCurveID = index;
							break;
						}
					}

					if (FCurveID == -1) {
						return 3330;
					}

					FAlgorithm = 2;
					// The parser receives the rest of the private section, starting at the type
					// name. Its result is read back through FPrivKeyOffset, which is added to
					// offset before the private scalar FECCD is read.
					buf = SBStrUtils.__Global.SBCopy(privateBlob, offset, ((privateBlob != null ? ((System.Array)privateBlob).Length : 0) - offset));
					if (!ParsePublicKeyECDSA(buf, (buf != null ? ((System.Array)buf).Length : 0))) {
						return 3330;
					}

					SBUtils.__Global.ReleaseArray(ref buf);
					offset += FPrivKeyOffset;
					FECCD = SBSSHUtils.__Global.ReadBuffer(privateBlob, offset, (privateBlob != null ? ((System.Array)privateBlob).Length : 0));
					offset += (FECCD != null ? ((System.Array)FECCD).Length : 0) + 4;
					blobSize = 0;
					// The encoder uses FECCQX and FECCQY, which this branch does not assign
					// itself, along with the table entry for FCurveID.
					SBECDSA.__Global.EncodePrivateKey(FECCD, FECCQX, FECCQY, SBSSHConstants.__Global.SSH2EllipticCurvesConversionTable[FCurveID], ref FKeyBlob, ref blobSize);
					SBUtils.__Global.SetLength(ref FKeyBlob, blobSize);
					SBECDSA.__Global.EncodePrivateKey(FECCD, FECCQX, FECCQY, SBSSHConstants.__Global.SSH2EllipticCurvesConversionTable[FCurveID], ref FKeyBlob, ref blobSize);
					SBUtils.__Global.SetLength(ref FKeyBlob, blobSize);
				} else if (SBStrUtils.__Global.StringEquals(privKeyType, "ssh-ed25519")) {
					self.Algorithm = 3;
					offset += (privKeyType != null ? privKeyType.Length : 0) + 4;
					buf = SBSSHUtils.__Global.ReadBuffer(privateBlob, offset, (privateBlob != null ? ((System.Array)privateBlob).Length : 0));
					offset += (buf != null ? ((System.Array)buf).Length : 0) + 4;
					// The public key stored in the private section must equal the one from the
					// public blob byte for byte. Otherwise 3330 is returned.
					if (SBUtils.__Global.CompareArrays(buf, publicBlob) != 0) {
						return 3330;
					}

					FECEdPublic = SBUtils.__Global.CloneArray(buf);
					SBUtils.__Global.ReleaseArray(ref buf);
					FECCD = SBSSHUtils.__Global.ReadBuffer(privateBlob, offset, (privateBlob != null ? ((System.Array)privateBlob).Length : 0));
					offset += (FECCD != null ? ((System.Array)FECCD).Length : 0) + 4;
					// FECCD is cut to its first 32 bytes when the stored private field is longer
					// than 32.
					if ((FECCD != null ? ((System.Array)FECCD).Length : 0) > 32) {
						SBUtils.__Global.SetLength(ref FECCD, 32);
					}

					FECEdPrivate = SBUtils.__Global.CloneArray(FECCD);
					ecKey = new SBPublicKeyCrypto.TElECKeyMaterial();
					try {
						ecKey.CompressPoints = true;
						// Q is built by copying the public key one byte to the right and putting 2
						// in byte 0. For example, a 32-byte key gives a 33-byte Q. CompressPoints
						// is set before Q is assigned.
						SBUtils.__Global.SetLength(ref buf, ((publicBlob != null ? ((System.Array)publicBlob).Length : 0)) + 1);
						SBUtils.__Global.SBMove(publicBlob, 0, buf, 1, (publicBlob != null ? ((System.Array)publicBlob).Length : 0));
						buf[0] = 2;
						SBUtils.__Global.ReleaseArray(ref publicBlob);
						publicBlob = buf;
						ecKey.Curve = 25167;
						ecKey.D = FECCD;
						ecKey.Q = publicBlob;
						SBUtils.__Global.ReleaseArray(ref publicBlob);
						if (!ecKey.Valid) {
							return 3330;
						}

						len = 0;
						FKeyBlob = null;
						// SaveSecret uses the same two-call sizing pattern. After it, FCurveID is
						// forced to 12, and QX and QY are copied from ecKey before it is freed.
						ecKey.SaveSecret(ref FKeyBlob, 0, ref len);
						SBUtils.__Global.SetLength(ref FKeyBlob, len);
						ecKey.SaveSecret(ref FKeyBlob, 0, ref len);
						SBUtils.__Global.SetLength(ref FKeyBlob, len);
						FCurveID = 12;
						FECCQX = SBStrUtils.__Global.SBCopy(ecKey.QX);
						FECCQY = SBStrUtils.__Global.SBCopy(ecKey.QY);
					} finally {
						object ecKeyObj = ecKey;
						SBUtils.__Global.FreeAndNil(ref ecKeyObj);
						ecKey = (SBPublicKeyCrypto.TElECKeyMaterial)ecKeyObj;
					}
				} else {
					return 3330;
				}

				// The comment comes after the key components, and whatever follows it must be
				// padding.
				FComment = SBSSHUtils.__Global.ReadBuffer(privateBlob, offset, (privateBlob != null ? ((System.Array)privateBlob).Length : 0));
				offset += (FComment != null ? ((System.Array)FComment).Length : 0) + 4;
				len = (privateBlob != null ? ((System.Array)privateBlob).Length : 0) - 1;
				// Padding bytes must run 1, 2, 3, and so on from the end of the comment. For
				// example, with offset 100 and a 103-byte section, bytes 100..102 must be 1, 2, 3.
				// No padding at all is also accepted.
				for (index = offset; index <= len; index++) {
					if (privateBlob[index] != index - offset + 1) {
						return 3330;
					}

				}

				SBUtils.__Global.ReleaseArrays(ref encryptedBlob, ref privateBlob);
				FKeyFormat = TSBSSHKeyFormat.kfOpenSSH2;
				// TrimParams runs only after every check has passed and the format is set.
				self.TrimParams();
				return 0;
			} catch (Exception ex) {
				// If DefaultExceptionHandler returns true the exception is rethrown. Otherwise
				// every exception raised while parsing becomes 3330.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, "")) {
					throw;
				}
				return 3330;
			}
		}
	}
}
