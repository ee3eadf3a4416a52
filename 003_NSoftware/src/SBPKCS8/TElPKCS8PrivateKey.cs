/*
 * Loads and saves a PKCS#8 private key, either plain or password-encrypted, optionally inside a
 * PEM envelope. It keeps FKeyInfo for the plain key and FEncryptedKeyInfo for the encrypted form.
 * Loading removes the PEM layer and tries the plain structure first. Failing that, it parses the
 * encrypted structure and decrypts it into FKeyInfo, using PKCS#5 PBE or, for the RC4 OID, RC4
 * keyed by an MD5 hash of the password. Decryption records the scheme in FAlgorithm and
 * FUseNewFeatures, and a later save with a passphrase reuses them unless the properties are
 * changed in between.
 */
using System;

using SBConstants;

using SBPKCS5;

using SBPEM;

using SBMD;

using SBRC4;

using SBPKCS7Utils;

using SBUtils;
using SBASN1;
using SBASN1Tree;
using SBSymmetricCrypto;
using SBBaseClasses;
using System.IO;
using static SBUtils.__Global;
using static SBConstants.__Global;
using static SBMD.__Global;
using static SBBaseClasses.__Global;
using static SBPKCS8.__Global;

namespace SBPKCS8
{
	public class TElPKCS8PrivateKey : TSBDisposableBase
	{
		private TElPKCS8PrivateKeyInfo FKeyInfo;
		private TElPKCS8EncryptedPrivateKeyInfo FEncryptedKeyInfo;
		
		/// <summary>
		/// Symmetric scheme used for encryption on save. Decryption sets it, the start of each load
		/// resets it to SB_ALGORITHM_UNKNOWN, and it is exposed as SymmetricAlgorithm.
		/// </summary>
		private int FAlgorithm;
		/// <summary>
		/// Passed to the PBE constructor on save. On load it becomes true only when the decryptor
		/// reports PKCS#5 version pv20.
		/// </summary>
		private bool FUseNewFeatures;
		
		/// <summary>
		/// Decrypts FEncryptedKeyInfo with Password and parses the plaintext into FKeyInfo,
		/// returning 0 on success or a PKCS8 error code.
		/// </summary>
		private int ProcessEncryptedInfo(string Password)
		{
			int Result;
			byte[] IV;
			TRC4Context RC4Context = default(TRC4Context);
			byte[] DecryptedData;
			byte[] RC4Key;
			TElPKCS5PBE PBEDecryptor;
			int DataSize;
			uint i;
			
			DecryptedData = null;
			RC4Key = null;
			
			Result = 0;
			IV = EmptyArray();
			
			if (TElPKCS5PBE.IsAlgorithmSupported(FEncryptedKeyInfo.FEncryptionAlgorithm))
			{
				try
				{
					PBEDecryptor = new TElPKCS5PBE(FEncryptedKeyInfo.FEncryptionAlgorithm, FEncryptedKeyInfo.FEncryptionAlgorithmParams);
					try
					{
						// Decryption runs in two passes. The first, with a null output and
						// DataSize 0, learns the plaintext size; the second fills a buffer of that
						// size, and the length is then trimmed to what was actually written.
						DataSize = 0;
						PBEDecryptor.Decrypt(FEncryptedKeyInfo.FEncryptedData, 0, (FEncryptedKeyInfo.FEncryptedData != null) ? 
							FEncryptedKeyInfo.FEncryptedData.Length : 0, DecryptedData, 0, ref DataSize, Password);
						SetLength(ref DecryptedData, DataSize);
						// Retrieve the decrypted data
						PBEDecryptor.Decrypt(FEncryptedKeyInfo.FEncryptedData, 0, (FEncryptedKeyInfo.FEncryptedData != null) ? 
							FEncryptedKeyInfo.FEncryptedData.Length : 0, DecryptedData, 0, ref DataSize, Password);
						SetLength(ref DecryptedData, DataSize);
						FAlgorithm = PBEDecryptor.Algorithm;
						FUseNewFeatures = (PBEDecryptor.Version == TElPKCS5PBEVersion.pv20);
					}
					finally
					{
						object PBEObject = PBEDecryptor;
						FreeAndNil(ref PBEObject);
						PBEDecryptor = null;
					}
				}
				catch (EElPKCS5UnsupportedError)
				{
					// Each PKCS#5 failure type maps to its own PKCS8 code. Any other exception is
					// rethrown only when DefaultExceptionHandler returns true, and is otherwise
					// reported as UNKNOWN.
					Result = SB_PKCS8_ERROR_UNSUPPORTED_ALGORITHM;
				}
				catch (EElPKCS5InvalidParameterError)
				{
					Result = SB_PKCS8_ERROR_INVALID_PARAMETER;
				}
				catch (EElPKCS5InvalidPasswordError)
				{
					Result = SB_PKCS8_ERROR_INVALID_PASSWORD;
				}
				catch (Exception E)
				{
					if (DefaultExceptionHandler(E, ""))
						throw;
					else
						Result = SB_PKCS8_ERROR_UNKNOWN;
				}
			}
			else
			{
				// Try RC4.
				int Algorithm = GetAlgorithmByOID(FEncryptedKeyInfo.FEncryptionAlgorithm, false);
				switch (Algorithm)
				{
					case SB_ALGORITHM_SYMMETRIC_RC4:
						string DataBuffer = Password;
						// The RC4 key is the 16-byte MD5 digest of the password's bytes, with no
						// salt or iteration count. SaveToBuffer derives it the same way, so the
						// two must stay in step.
						IV = DigestToBinary128(HashMD5(BytesOfString(DataBuffer)));
						SetLength(ref RC4Key, 16);
						SBMove(IV, 0, RC4Key, 0, 16);
						SBRC4.__Global.Initialize(ref RC4Context, RC4Key);
						SetLength(ref DecryptedData, (FEncryptedKeyInfo.FEncryptedData != null) ? FEncryptedKeyInfo.FEncryptedData.Length : 0);
						// RC4 is a stream cipher, so the plaintext is exactly as long as the
						// ciphertext; a null ciphertext gives length 0.
						i = (uint)(((FEncryptedKeyInfo.FEncryptedData != null) ? FEncryptedKeyInfo.FEncryptedData.Length : 0));
						SBRC4.__Global.Decrypt(ref RC4Context, FEncryptedKeyInfo.FEncryptedData, ref DecryptedData, i);
						FAlgorithm = SB_ALGORITHM_SYMMETRIC_RC4;
						break;
					default:
						Result = SB_PKCS8_ERROR_UNSUPPORTED_ALGORITHM;
						return Result;
				}
			}
			if (Result == 0)
			{
				// Now try to load the decrypted data into the key info structure
				Result = FKeyInfo.LoadFromBuffer(DecryptedData, 0, (DecryptedData != null) ? DecryptedData.Length : 0);
				// A wrong password produces bytes that fail ASN.1 parsing, so that code is
				// reported as INVALID_PASSWORD instead.
				if (Result == SB_PKCS8_ERROR_INVALID_ASN_DATA)
					Result = SB_PKCS8_ERROR_INVALID_PASSWORD;
			}
			
			ReleaseArray(ref DecryptedData);
			
			return Result;
		}
		
		private void SetSymmetricAlgorithm(int Value)
		{
			FAlgorithm = Value;
		}
		
		private int GetSymmetricAlgorithm()
		{
			int Result = FAlgorithm;
			return Result;
		}
		
		private void SetUseNewFeatures(bool Value)
		{
			FUseNewFeatures = Value;
		}
		
		private bool GetUseNewFeatures()
		{
			bool Result = FUseNewFeatures;
			return Result;
		}
		
		/// <summary>
		/// The key getters return FKeyInfo's arrays themselves, while the setters store through
		/// CloneArray.
		/// </summary>
		private byte[] GetKeyMaterial()
		{
			byte[] Result;
			Result = FKeyInfo.FPrivateKey;
			return Result;
		}
		
		private void SetKeyMaterial(byte[] Value)
		{
			FKeyInfo.FPrivateKey = CloneArray(Value);
		}
		
		private byte[] GetKeyAlgorithm()
		{
			byte[] Result;
			Result = FKeyInfo.FPrivateKeyAlgorithm;
			return Result;
		}
		
		private void SetKeyAlgorithm(byte[] Value)
		{
			FKeyInfo.FPrivateKeyAlgorithm = CloneArray(Value);
		}
		
		private byte[] GetKeyAlgorithmParams()
		{
			byte[] Result;
			Result = FKeyInfo.FPrivateKeyAlgorithmParams;
			return Result;
		}
		
		private void SetKeyAlgorithmParams(byte[] Value)
		{
			FKeyInfo.FPrivateKeyAlgorithmParams = CloneArray(Value);
		}
		
		public TElPKCS8PrivateKey() : base()
		{
			FKeyInfo = new TElPKCS8PrivateKeyInfo();
			FEncryptedKeyInfo = new TElPKCS8EncryptedPrivateKeyInfo();
			
			FUseNewFeatures = false;
		}
		
		public override void Destroy()
		{
			object Obj = FKeyInfo;
			FreeAndNil(ref Obj);
			FKeyInfo = null;
			Obj = FEncryptedKeyInfo;
			FreeAndNil(ref Obj);
			FEncryptedKeyInfo = null;
			
			base.Destroy();
		}
		
		public int LoadFromBuffer(byte[] Buffer, int StartIndex, int Count, string Passphrase = "")
		{
			int Result;
			byte[] DataBuffer = null;
			int DataSize;
			byte[] Temp;
			byte[] TempBuf = null;
			string Descriptor = null;
			
			// Reset so that a failed load does not keep the scheme from an earlier key.
			FAlgorithm = SB_ALGORITHM_UNKNOWN;
			DataSize = Count;
			SetLength(ref DataBuffer, Count);
			
			//read all
			Temp = CloneArray(Buffer, StartIndex, Count);
			DataSize = 0;
			// PEM decoding also uses the size probe: the first call fills DataSize, the buffer is
			// sized, and the second call's result decides the path below.
			SBPEM.__Global.Decode(Temp, ref TempBuf, Passphrase, ref DataSize, ref Descriptor);
			SetLength(ref TempBuf, DataSize);
			Result = SBPEM.__Global.Decode(Temp, ref TempBuf, Passphrase, ref DataSize, ref Descriptor);
			SBMove(TempBuf, 0, DataBuffer, 0, DataSize);
			ReleaseArrays(ref Temp, ref TempBuf);
			switch (Result)
			{
				// For result 7425, all Count bytes from Buffer at StartIndex are used as they are.
				// Result 0 keeps the decoded bytes, and any other code is returned at once.
				case 7425:
					DataSize = Count;
					SetLength(ref DataBuffer, DataSize);
					SBMove(Buffer, StartIndex, DataBuffer, 0, DataBuffer.Length);
					break;
				case 0:
					break;
				default:
					return Result;
			}
			//first, try to open an unencrypted structure
			try
			{
				// A plain PrivateKeyInfo is tried first. Only if that fails are the same bytes
				// parsed as EncryptedPrivateKeyInfo and decrypted with Passphrase.
				Result = FKeyInfo.LoadFromBuffer(DataBuffer, 0, DataSize);
				if (Result != 0)
				{
					Result = FEncryptedKeyInfo.LoadFromBuffer(DataBuffer, 0, DataSize);
					if (Result != 0)
						return Result;
					// Decrypt the structure
					Result = ProcessEncryptedInfo(Passphrase);
				}
				else
				{
					// Default algorithm
					FAlgorithm = 28682;
				}
			}
			finally
			{
				// The working buffer is released on every path, including the early return for an
				// encrypted structure that fails to parse.
				ReleaseArray(ref DataBuffer);
			}
			return Result;
		}
		
		public int SaveToBuffer(byte[] Buffer, int StartIndex, ref int Count, string Passphrase  = "", bool UsePEMEnvelope  = true)
		{
			int Result;
			int DataSize;
			int i;
			byte[] PKCS8Blob = null, EncodedBlob = null;
			TElPKCS5PBE PBEEncryptor;
			TRC4Context RC4Context = default(TRC4Context);
			byte[] EncryptedData = null;
			byte[] RC4Key;
			String Descriptor;
			
			RC4Key = EmptyArray();
			
			// Without a key algorithm OID nothing is saved, not even in unencrypted form.
			if (FKeyInfo.FPrivateKeyAlgorithm == null || FKeyInfo.FPrivateKeyAlgorithm.Length == 0)
			{
				Result = SB_PKCS8_ERROR_UNSUPPORTED_ALGORITHM;
				return Result;
			}
			
			// A non-empty Passphrase selects the encrypted form; null or empty writes the plain
			// PrivateKeyInfo.
			if (!(Passphrase == null || Passphrase.Length == 0))
			{

				if (FAlgorithm == SB_ALGORITHM_SYMMETRIC_RC4)
				{
					DataSize = 0;
					FKeyInfo.SaveToBuffer(EncodedBlob, 0, ref DataSize);
					SetLength(ref EncodedBlob, DataSize);
					FKeyInfo.SaveToBuffer(EncodedBlob, 0, ref DataSize);
					SetLength(ref EncodedBlob, DataSize);
					string DataBuffer = Passphrase;
					RC4Key = DigestToBinary128(HashMD5(BytesOfString(DataBuffer)));
					SBRC4.__Global.Initialize(ref RC4Context, RC4Key);
					SetLength(ref FEncryptedKeyInfo.FEncryptedData, DataSize);
					SetLength(ref EncryptedData, DataSize);
					// The ciphertext goes into FEncryptedKeyInfo, whose algorithm becomes the RC4
					// OID with empty parameters, so a later load takes the RC4 branch of
					// ProcessEncryptedInfo.
					SBRC4.__Global.Encrypt(ref RC4Context, EncodedBlob, ref EncryptedData, (uint)DataSize);
					SBMove(EncryptedData, 0, FEncryptedKeyInfo.FEncryptedData, 0, DataSize);
					ReleaseArray(ref EncryptedData, true);
					FEncryptedKeyInfo.FEncryptionAlgorithmParams = EmptyArray();
					FEncryptedKeyInfo.FEncryptionAlgorithm = (byte[])SB_OID_RC4;
				}
				else
				{
					DataSize = 0;
					FKeyInfo.SaveToBuffer(EncodedBlob, 0, ref DataSize);
					SetLength(ref EncodedBlob, DataSize);
					FKeyInfo.SaveToBuffer(EncodedBlob, 0, ref DataSize);
					SetLength(ref EncodedBlob, DataSize);
					PBEEncryptor = CreatePBEEncryptor();
					// CreatePBEEncryptor returns null when constructing the PBE object throws and
					// the handler does not rethrow.
					if (PBEEncryptor == null)
					{
						Result = SB_PKCS8_ERROR_UNSUPPORTED_ALGORITHM;
						return Result;
					}
					try
					{
						i = 0;
						PBEEncryptor.Encrypt(EncodedBlob, 0, DataSize, PKCS8Blob, 0, ref i, Passphrase);
						SetLength(ref PKCS8Blob, i);
						PBEEncryptor.Encrypt(EncodedBlob, 0, DataSize, PKCS8Blob, 0, ref i, Passphrase);
						SetLength(ref PKCS8Blob, i);
						// The encryptor's own OID and parameters are stored next to the
						// ciphertext; ProcessEncryptedInfo reads them back to rebuild the
						// decryptor.
						FEncryptedKeyInfo.FEncryptionAlgorithm = CloneArray(PBEEncryptor.EncryptionAlgorithmOID);
						FEncryptedKeyInfo.FEncryptionAlgorithmParams = CloneArray(PBEEncryptor.EncryptionAlgorithmParams);
						FEncryptedKeyInfo.FEncryptedData = CloneArray(PKCS8Blob);
					}
					catch(Exception ex)
					{
						if (DefaultExceptionHandler(ex, ""))
							throw;
						else
						{
							Result = SB_PKCS8_ERROR_UNSUPPORTED_ALGORITHM;
							return Result;
						}
					}
					finally
					{
						object PBEObject = PBEEncryptor;
						FreeAndNil(ref PBEObject);
						PBEEncryptor = null;
					}
				}

				// Both encrypted paths meet here. The structure is encoded and labelled ENCRYPTED
				// PRIVATE KEY for the optional PEM step.
				DataSize = 0;
				FEncryptedKeyInfo.SaveToBuffer(PKCS8Blob, 0, ref DataSize);
				SetLength(ref PKCS8Blob, DataSize);
				FEncryptedKeyInfo.SaveToBuffer(PKCS8Blob, 0, ref DataSize);
				Descriptor = "ENCRYPTED PRIVATE KEY";
			}
			else
			{
				DataSize = 0;
				FKeyInfo.SaveToBuffer(PKCS8Blob, 0, ref DataSize);
				SetLength(ref PKCS8Blob, DataSize);
				FKeyInfo.SaveToBuffer(PKCS8Blob, 0, ref DataSize);
				SetLength(ref PKCS8Blob, DataSize);
				Descriptor = "PRIVATE KEY";
			}

			if (UsePEMEnvelope)
			{
				i = 0;
				SBPEM.__Global.Encode(PKCS8Blob, ref EncodedBlob, ref i, Descriptor, false, "");
				SetLength(ref EncodedBlob, i);
				SBPEM.__Global.Encode(PKCS8Blob, ref EncodedBlob, ref i, Descriptor, false, "");
				// In both branches Count comes back as the needed size. With Count 0 the call
				// returns BUFFER_TOO_SMALL and sets Count, which is how SaveToStream sizes its
				// buffer.
				if (i > Count)
					Result = SB_PKCS8_ERROR_BUFFER_TOO_SMALL;
				else
				{
					SBMove(EncodedBlob, 0, Buffer, StartIndex, i);
					ReleaseArray(ref EncodedBlob);
					Result = 0;
				}
				Count = i;
			}
			else
			{
				// DataSize here is the length of the last encoded structure, plain or encrypted.
				if (DataSize > Count)
					Result = SB_PKCS8_ERROR_BUFFER_TOO_SMALL;
				else
				{
					SBMove(PKCS8Blob, 0, Buffer, StartIndex, DataSize);
					ReleaseArray(ref PKCS8Blob);
					Result = 0;
				}
				Count = DataSize;
			}
			return Result;
		}
		
		public int LoadFromStream(System.IO.Stream Stream, string Passphrase = "", int Count = 0)
		{
			int Result;
			byte[] Buf = null;
			
			if (Count == 0)
				Count = (int)(Stream.Length - Stream.Position);
			SetLength(ref Buf, Count);
			if (Count > 0)
			{
				Stream.Read(Buf, 0, Count);
				Result = LoadFromBuffer(Buf, 0, Count, Passphrase);
				ReleaseArray(ref Buf);
			}
			else
				Result = SB_PKCS8_ERROR_INVALID_FORMAT;
			return Result;
		}
		
		public int SaveToStream(System.IO.Stream Stream, string Passphrase  = "", bool UsePEMEnvelope  = true)
		{
			int Result;
			byte[] Buf = null;
			int Count = 0;
			
			// The first call, with a null buffer and Count 0, only obtains the required size.
			SaveToBuffer(Buf, 0, ref Count, Passphrase, UsePEMEnvelope);
			SetLength(ref Buf, Count);
			Result = SaveToBuffer(Buf, 0, ref Count, Passphrase, UsePEMEnvelope);
			Stream.Write(Buf, 0, Count);
			ReleaseArray(ref Buf);
			return Result;
		}
		
		public int SymmetricAlgorithm
		{ 
				get { return GetSymmetricAlgorithm(); }
				set { SetSymmetricAlgorithm(value); }
		}
		
		public bool UseNewFeatures
		{ 
				get { return GetUseNewFeatures(); }
				set { SetUseNewFeatures(value); }
		}
		
		public byte[] KeyMaterial
		{ 
				get { return GetKeyMaterial(); }
				set { SetKeyMaterial(value); }
		}
		
		public byte[] KeyAlgorithm
		{ 
				get { return GetKeyAlgorithm(); }
				set { SetKeyAlgorithm(value); }
		}
		
		public byte[] KeyAlgorithmParams
		{ 
				get { return GetKeyAlgorithmParams(); }
				set { SetKeyAlgorithmParams(value); }
		}

		public TElPKCS5PBE CreatePBEEncryptor()
		{
			try
			{
				// SHA-1 is fixed as the digest. The cipher and PBE flavour come from FAlgorithm
				// and FUseNewFeatures, for example the values left by the last decryption.
				return new TElPKCS5PBE(FAlgorithm, SB_ALGORITHM_DIGEST_SHA1, FUseNewFeatures);
			}
			catch (Exception E)
			{
				if (DefaultExceptionHandler(E, ""))
					throw;
				else
					return null;
			}
		}
	}
}
