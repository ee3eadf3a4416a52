/*
 * Encrypts and decrypts an Open XML package with a random document key, and writes the XML
 * descriptor that lets each key encryptor recover that key. GenerateEncryptionInfo runs lazily
 * from GenerateIV, SaveToStream or EncryptStream. It fills the salt and the key and hands the key
 * to every key encryptor; from then on a non-empty salt blocks any change to settings or
 * encryptors. EncryptStream encrypts the data in 4096-byte segments, takes an HMAC over the size
 * prefix and the ciphertext, and stores the HMAC key and value encrypted in fields that
 * SaveToStream later writes into the descriptor. DecryptStream recovers the document key through a
 * key encryptor, decrypts the same segments and checks the HMAC before trimming the output to the
 * stored size.
 */
using System;
using SBBaseClasses;
using SBOfficeSProvider;
using SBOfficeCommon;
using SBLists;
using SBHashFunction;
using SBUtils;
using SBSymmetricCrypto;
using SBRandom;
using SBConstants;
using SBOfficeXMLCore;
using SBSubjectKeyAlgorithm;
using SBXMLCore;
using SBSPKITypes;
using SBASN1Tree;
using SBAlgorithmIdentifier;
using SBOfficeBinaryCore;
using System.IO;
using SBXMLCharsets;
using SBOfficeCrypto;
using SBCryptoProv;
namespace SBOfficeSecurity
{
	public partial class TElOfficeOpenXMLAgileEncryptionHandler : SBOffice.TElOfficeOpenXMLCustomEncryptionHandler
	{
		/// <summary>
		/// Sets the same defaults that Reset restores, so a new handler and a reset handler start
		/// identical.
		/// </summary>
		public TElOfficeOpenXMLAgileEncryptionHandler(TSBComponentBase Owner) : base(Owner)
		{
			// Owns every key encryptor it holds; Reset and DeleteKeyEncryptor free them.
			FKeyEncryptors = new ArrayList();
			FCipherAlgorithm = 28677;
			FCipherChaining = TSBSymmetricCryptoMode.cmCBC;
			FKeyBits = 128;
			FBlockSize = 16;
			FHashAlgorithm = 28929;
			FHashSize = 20;
			FSaltSize = 16;
			// Starting with an empty salt leaves settings and the encryptor list open to change,
			// and makes the first encryption generate fresh key material.
			SBUtils.__Global.SetLength(ref FSaltValue, 0);
			SBUtils.__Global.SetLength(ref FEncryptedHmacKey, 0);
			SBUtils.__Global.SetLength(ref FEncryptedHmacValue, 0);
			SBUtils.__Global.SetLength(ref FEncryptionKey, 0);
		}

		public TElOfficeOpenXMLAgileEncryptionHandler() : this(null)
		{
		}

		/// <summary>
		/// Reset runs first so each encryptor is freed before the list holding them is freed.
		/// </summary>
		public override void Destroy()
		{
			Reset();
			object TempObj = FKeyEncryptors;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FKeyEncryptors = (ArrayList)(TempObj);
			SBUtils.__Global.ReleaseArray(ref FSaltValue);
			SBUtils.__Global.ReleaseArray(ref FEncryptedHmacKey);
			SBUtils.__Global.ReleaseArray(ref FEncryptedHmacValue);
			SBUtils.__Global.ReleaseArray(ref FEncryptionKey);
			base.Destroy();
		}

		public override string GetName()
		{
			string Result;
			Result = "Open XML Agile Encryption";
			return Result;
		}

		/// <summary>
		/// Frees every key encryptor and returns to the constructor defaults. Emptying the salt and
		/// key here unlocks the setters again and forces new key material on the next encryption.
		/// </summary>
		public override void Reset()
		{
			int i;
			int stop;
			stop = FKeyEncryptors.Count - 1;
			i = 0;
			// The pre-check skips the loop when the list is empty, because stop is then -1.
			if (i <= stop)
			do
			{
				(FKeyEncryptors[i] as TElOfficeOpenXMLKeyEncryptor).Free();
				FKeyEncryptors[i] = null;
				++i;
			}
			while (!(i == stop + 1));
			FKeyEncryptors.Clear();
			FCipherAlgorithm = 28677;
			FCipherChaining = TSBSymmetricCryptoMode.cmCBC;
			FKeyBits = 128;
			FBlockSize = 16;
			FHashAlgorithm = 28929;
			FHashSize = 20;
			FSaltSize = 16;
			SBUtils.__Global.SetLength(ref FSaltValue, 0);
			SBUtils.__Global.SetLength(ref FEncryptedHmacKey, 0);
			SBUtils.__Global.SetLength(ref FEncryptedHmacValue, 0);
			SBUtils.__Global.SetLength(ref FEncryptionKey, 0);
		}

		/// <summary>
		/// Wraps the password in a new password key encryptor and appends it, returning its index
		/// in the list.
		/// </summary>
		public int AddPasswordKeyEncryptor(string Password)
		{
			int Result;
			// A non-empty salt means the document key was already generated and handed to the
			// encryptors, so a new one would never receive it.
			if (FSaltValue != null && FSaltValue.Length > 0)
				throw new EElOfficeSecurityError(733465, "Cannot modify key encryptors (document already encrypted)");
			// Accepted password lengths are 1 to 255 characters; null counts as too short.
			if (Password == null || Password.Length <= 0)
				throw new EElOfficeSecurityError(733466, "Password is too short");
			if (Password != null && Password.Length > 255)
				throw new EElOfficeSecurityError(733467, "Password is too long");
			TElOfficeOpenXMLPasswordKeyEncryptor Encryptor;
			Encryptor = new TElOfficeOpenXMLPasswordKeyEncryptor(this);
			Encryptor.Password = Password;
			Result = FKeyEncryptors.Add(Encryptor);
			return Result;
		}

		/// <summary>
		/// The handler takes the encryptor over by setting its FHandler, and Reset or
		/// DeleteKeyEncryptor will free it.
		/// </summary>
		public int AddKeyEncryptor(TElOfficeOpenXMLKeyEncryptor KeyEncryptor)
		{
			int Result;
			if (FSaltValue != null && FSaltValue.Length > 0)
				throw new EElOfficeSecurityError(733465, "Cannot modify key encryptors (document already encrypted)");
			KeyEncryptor.FHandler = this;
			Result = FKeyEncryptors.Add(KeyEncryptor);
			return Result;
		}

		public void InsertKeyEncryptor(int Index, TElOfficeOpenXMLKeyEncryptor KeyEncryptor)
		{
			if (FSaltValue != null && FSaltValue.Length > 0)
				throw new EElOfficeSecurityError(733465, "Cannot modify key encryptors (document already encrypted)");
			KeyEncryptor.FHandler = this;
			FKeyEncryptors.Insert(Index, KeyEncryptor);
		}

		/// <summary>
		/// Frees the encryptor at Index before removing it, so callers must not use it afterwards.
		/// </summary>
		public void DeleteKeyEncryptor(int Index)
		{
			if (FSaltValue != null && FSaltValue.Length > 0)
				throw new EElOfficeSecurityError(733465, "Cannot modify key encryptors (document already encrypted)");
			(FKeyEncryptors[Index] as TElOfficeOpenXMLKeyEncryptor).Free();
			FKeyEncryptors.RemoveAt(Index);
		}

		public int KeyEncryptorCount
		{
			get
			{
				return GetKeyEncryptorCount();
			}
		}

		/// <summary>
		/// Read-only indexer; GetKeyEncryptor throws on an index outside the list.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("KeyEncryptors")]
		public TElOfficeOpenXMLKeyEncryptor this[int Index]
		{
			get
			{
				return GetKeyEncryptor(Index);
			}
		}

		public int CipherAlgorithm
		{
			get
			{
				return FCipherAlgorithm;
			}
			set
			{
				SetCipherAlgorithm(value);
			}
		}

		public TSBSymmetricCryptoMode CipherChaining
		{
			get
			{
				return FCipherChaining;
			}
			set
			{
				SetCipherChaining(value);
			}
		}

		public int HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}
			set
			{
				SetHashAlgorithm(value);
			}
		}

		public int SaltSize
		{
			get
			{
				return FSaltSize;
			}
			set
			{
				SetSaltSize(value);
			}
		}

		/// <summary>
		/// Makes FSaltSize random salt bytes and a random key of FKeyBits/8 bytes (128 bits gives
		/// 16), then lets each key encryptor store the key in its own encrypted form. Any encryptor
		/// added after this call is refused by the non-empty-salt checks.
		/// </summary>
		void GenerateEncryptionInfo()
		{
			int i;
			int stop;
			SBUtils.__Global.SetLength(ref FSaltValue, FSaltSize);
			SBUtils.__Global.SetLength(ref FEncryptionKey, FKeyBits >> 3);
			SBRandom.__Global.SBRndGenerate(ref FSaltValue, FSaltValue != null ? FSaltValue.Length : 0);
			SBRandom.__Global.SBRndGenerate(ref FEncryptionKey, FEncryptionKey != null ? FEncryptionKey.Length : 0);
			stop = FKeyEncryptors.Count - 1;
			i = 0;
			if (i <= stop)
			do
			{
				(FKeyEncryptors[i] as TElOfficeOpenXMLKeyEncryptor).EncryptEncryptionKey(FEncryptionKey);
				++i;
			}
			while (!(i == stop + 1));
		}

		/// <summary>
		/// Hashes salt followed by BlockKey and cuts or pads the digest to FBlockSize. With a
		/// 20-byte digest and a 16-byte block, the first 16 bytes are kept. An empty BlockKey
		/// returns a copy of the salt, sized the same way.
		/// </summary>
		byte[] GenerateIV(byte[] BlockKey)
		{
			byte[] Result = default(byte[]);
			// Generating on demand means an IV is never built from an empty salt.
			if (FSaltValue == null || FSaltValue.Length == 0)
				GenerateEncryptionInfo();
			if (BlockKey == null || BlockKey.Length == 0)
				Result = SBUtils.__Global.CloneArray(FSaltValue);
			else
			{
				TElHashFunction HashFunction;
				HashFunction = new TElHashFunction(FHashAlgorithm, (TElCPParameters)null, CryptoProviderManager, null);
				try
				{
					HashFunction.Update(FSaltValue, 0, FSaltValue != null ? FSaltValue.Length : 0);
					HashFunction.Update(BlockKey, 0, BlockKey != null ? BlockKey.Length : 0);
					Result = HashFunction.Finish();
				}
				finally
				{
					object TempObj = HashFunction;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					HashFunction = (TElHashFunction)(TempObj);
				}
			}
			// A result shorter than a block is extended, and the added bytes from its old length
			// onward are set to 0x36 by the loop below.
			if (Result == null || Result.Length < FBlockSize)
			{
				int i;
				i = Result != null ? Result.Length : 0;
				SBUtils.__Global.SetLength(ref Result, FBlockSize);
				while (i < Result.Length - 1)
				{
					Result[i] = 0x36;
					++i;
				}
			}
			else
				SBUtils.__Global.SetLength(ref Result, FBlockSize);
			return Result;
		}

		/// <summary>
		/// The caller owns and must free the returned cipher; only the factory is freed here.
		/// </summary>
		TElSymmetricCrypto GetSymmetricCrypto()
		{
			TElSymmetricCryptoFactory Factory;
			Factory = new TElSymmetricCryptoFactory();
			try
			{
				Factory.CryptoProviderManager = CryptoProviderManager;
				// For this one algorithm value the factory gets cmDefault instead of the
				// configured chaining mode.
				if (FCipherAlgorithm == 28673)
					return Factory.CreateInstance(FCipherAlgorithm, TSBSymmetricCryptoMode.cmDefault);
				else
					return Factory.CreateInstance(FCipherAlgorithm, FCipherChaining);
			}
			finally
			{
				object TempObj = Factory;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Factory = (TElSymmetricCryptoFactory)(TempObj);
			}
		}

		/// <summary>
		/// Only cmCBC and cmCFB8 are accepted, and only before key material exists.
		/// </summary>
		void SetCipherChaining(SBSymmetricCrypto.TSBSymmetricCryptoMode Value)
		{
			if (FSaltValue != null && FSaltValue.Length > 0)
				throw new EElOfficeSecurityError(733463, "Cannot modify encryption handler properties (document already encrypted)");
			if (Value != TSBSymmetricCryptoMode.cmCBC && Value != TSBSymmetricCryptoMode.cmCFB8)
				throw new EElOfficeSecurityError(733443, "Invalid cipher mode");
			FCipherChaining = Value;
		}

		/// <summary>
		/// Accepts only the listed algorithm values and derives FHashSize from the digest size in
		/// bits: 256 bits gives 32 bytes. FHashSize sets the HMAC key length and the expected HMAC
		/// length.
		/// </summary>
		void SetHashAlgorithm(int Value)
		{
			if (FSaltValue != null && FSaltValue.Length > 0)
				throw new EElOfficeSecurityError(733463, "Cannot modify encryption handler properties (document already encrypted)");
			if (Value != 28929 && Value != 28932 && Value != 28933 && Value != 28934 && Value != 28946 && Value != 28944 && Value != 28945 && Value != 28947 && Value != 28948 && Value != 28949 && Value != 28950 && Value != 28951 && Value != 28952 && Value != 28953 && Value != 28954 && Value != 28930 && Value != 28937)
				throw new EElOfficeSecurityError(733442, "Unsupported hash algorithm ({0})", Value);
			FHashAlgorithm = Value;
			FHashSize = SBUtils.__Global.GetDigestSizeBits(FHashAlgorithm) >> 3;
		}

		void SetSaltSize(int Value)
		{
			if (FSaltValue != null && FSaltValue.Length > 0)
				throw new EElOfficeSecurityError(733463, "Cannot modify encryption handler properties (document already encrypted)");
			// Salt sizes from 1 to 65536 bytes are accepted.
			if (Value < 1 || Value > 65536)
				throw new EElOfficeSecurityError(733451, "Invalid salt size");
			FSaltSize = Value;
		}

		int GetKeyEncryptorCount()
		{
			int Result;
			Result = FKeyEncryptors.Count;
			return Result;
		}

		TElOfficeOpenXMLKeyEncryptor GetKeyEncryptor(int Index)
		{
			TElOfficeOpenXMLKeyEncryptor Result;
			if (Index >= 0 && Index < FKeyEncryptors.Count)
				Result = FKeyEncryptors[Index] as TElOfficeOpenXMLKeyEncryptor;
			else
				throw new EElOfficeSecurityError(733187, "Index out of bounds ({0})", Index);
			return Result;
		}

		/// <summary>
		/// Only Open XML documents with encryption version 4.4 are handled, which is what
		/// GetEncryptionVersionInfo reports.
		/// </summary>
		protected internal override bool IsEncryptionVersionSupported(TSBOfficeVersion Version, TSBOfficeDocumentFormat DocumentFormat)
		{
			bool Result;
			Result = DocumentFormat == TSBOfficeDocumentFormat.dfOpenXML && Version.Major == 4 && Version.Minor == 4;
			return Result;
		}

		protected internal override SBOffice.TElOfficeCustomSecurityHandler NewInstance()
		{
			SBOffice.TElOfficeCustomSecurityHandler Result;
			Result = new TElOfficeOpenXMLAgileEncryptionHandler();
			return Result;
		}

		/// <summary>
		/// Builds the XML encryption descriptor from the current settings, salt, encrypted HMAC
		/// fields and each encryptor's XML entry. It serialises the descriptor as UTF-8 and writes
		/// it inside a version 4 encryption info structure.
		/// </summary>
		protected internal override void SaveToStream(Stream Stream)
		{
			TElOfficeEncryptionInfoV4 EncryptionInfo;
			MemoryStream ms;
			TElXMLDOMDocument @Document;
			TElOfficeXMLEncryption EncryptionDescriptor;
			TElXMLCodec Codec;
			byte[] XmlEncryptionDescriptor = default(byte[]);
			int i;
			int stop;
			// The salt must exist before it is written, so key material is generated here when
			// this runs first.
			if (FSaltValue == null || FSaltValue.Length == 0)
				GenerateEncryptionInfo();
			EncryptionInfo = new TElOfficeEncryptionInfoV4();
			try
			{
				XmlEncryptionDescriptor = null;
				ms = new MemoryStream();
				try
				{
					@Document = new TElXMLDOMDocument();
					try
					{
						EncryptionDescriptor = new TElOfficeXMLEncryption();
						try
						{
							// These fields are filled by EncryptStream; before that they are
							// empty.
							EncryptionDescriptor.DataIntegrity.EncryptedHmacKey = FEncryptedHmacKey;
							EncryptionDescriptor.DataIntegrity.EncryptedHmacValue = FEncryptedHmacValue;
							EncryptionDescriptor.KeyData.SaltSize = FSaltSize;
							EncryptionDescriptor.KeyData.BlockSize = FBlockSize;
							EncryptionDescriptor.KeyData.KeyBits = FKeyBits;
							EncryptionDescriptor.KeyData.HashSize = FHashSize;
							EncryptionDescriptor.KeyData.CipherAlgorithm = __Global.AgileEncryptionCipherAlgorithmToString(FCipherAlgorithm);
							EncryptionDescriptor.KeyData.CipherChaining = __Global.AgileEncryptionCipherChainingToString(FCipherChaining);
							EncryptionDescriptor.KeyData.HashAlgorithm = __Global.AgileEncryptionHashAlgorithmToString(FHashAlgorithm);
							EncryptionDescriptor.KeyData.SaltValue = FSaltValue;
							// Each encryptor adds its own entry to the descriptor, in list order.
							stop = FKeyEncryptors.Count - 1;
							i = 0;
							if (i <= stop)
							do
							{
								EncryptionDescriptor.KeyEncryptors.Add((FKeyEncryptors[i] as TElOfficeOpenXMLKeyEncryptor).CreateXMLKeyEncryptor());
								++i;
							}
							while (!(i == stop + 1));
							@Document.AppendChild(EncryptionDescriptor.SaveToXML(@Document));
						}
						finally
						{
							object TempObj = EncryptionDescriptor;
							SBUtils.__Global.FreeAndNil(ref TempObj);
							EncryptionDescriptor = (TElOfficeXMLEncryption)(TempObj);
						}
						Codec = new TElXMLUTF8Codec();
						try
						{
							// The descriptor bytes are written without a byte order mark.
							Codec.WriteBOM = false;
							@Document.SaveToStream(ms, 0, Codec);
						}
						finally
						{
							object TempObj = Codec;
							SBUtils.__Global.FreeAndNil(ref TempObj);
							Codec = (TElXMLCodec)(TempObj);
						}
						// The whole serialised XML is copied out of the memory stream before that
						// stream is freed.
						SBUtils.__Global.SetLength(ref XmlEncryptionDescriptor, (int)ms.Length);
						ms.Position = 0;
						ms.Read(XmlEncryptionDescriptor, 0, XmlEncryptionDescriptor != null ? XmlEncryptionDescriptor.Length : 0);
					}
					finally
					{
						object TempObj = @Document;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						@Document = (TElXMLDOMDocument)(TempObj);
					}
				}
				finally
				{
					object TempObj = ms;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					ms = (MemoryStream)(TempObj);
				}
				EncryptionInfo.XmlEncryptionDescriptor = XmlEncryptionDescriptor;
				EncryptionInfo.SaveToStream(Stream);
			}
			finally
			{
				object TempObj = EncryptionInfo;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				EncryptionInfo = (TElOfficeEncryptionInfoV4)(TempObj);
				// The descriptor bytes are released after writing, on success and on failure
				// alike.
				SBUtils.__Global.ReleaseArray(ref XmlEncryptionDescriptor);
			}
		}

		protected internal override TSBOfficeVersion GetEncryptionVersionInfo()
		{
			TSBOfficeVersion Result = default(TSBOfficeVersion);
			Result.Major = 4;
			Result.Minor = 4;
			return Result;
		}

		/// <summary>
		/// Writes a transform info record with an empty name and zero block size and mode.
		/// </summary>
		protected internal override void WriteEncryptionTransformInfo(Stream Stream)
		{
			TElOfficeEncryptionTransformInfo transformInfo;
			transformInfo = new TElOfficeEncryptionTransformInfo();
			try
			{
				transformInfo.EncryptionName = "";
				transformInfo.EncryptionBlockSize = 0;
				transformInfo.CipherMode = 0;
				transformInfo.SaveToStream(Stream);
			}
			finally
			{
				object TempObj = transformInfo;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				transformInfo = (TElOfficeEncryptionTransformInfo)(TempObj);
			}
		}

		/// <summary>
		/// Reads an 8-byte plaintext size and then the ciphertext. It decrypts the HMAC key and
		/// value with the document key, checks an HMAC over the size prefix and the raw ciphertext,
		/// and truncates Dest to the stored size.
		/// </summary>
		protected internal override void DecryptStream(Stream Source, Stream Dest)
		{
			long EncryptedDataSize;
			TElSymmetricCrypto SymmetricCrypto;
			TElSymmetricKeyMaterial KeyMaterial;
			TElHashFunction HashFunction;
			TElHMACKeyMaterial HMACKeyMaterial;
			byte[] Sizebuf = default(byte[]);
			byte[] DecryptedHmacKey = default(byte[]);
			byte[] DecryptedHmacValue = default(byte[]);
			byte[] InBuffer = default(byte[]);
			byte[] OutBuffer = default(byte[]);
			byte[] HMACValue = default(byte[]);
			int l;
			int dl;
			long remaining;
			int i;
			int stop;
			uint blockNumber;
			try
			{
				// A key left over from earlier decryption or encryption is reused without asking
				// the encryptors.
				if (FEncryptionKey == null || FEncryptionKey.Length == 0)
				{
					// First choice is an encryptor that has already checked its user info and
					// found it valid.
					stop = FKeyEncryptors.Count - 1;
					i = 0;
					if (i <= stop)
					do
					{
						TElOfficeOpenXMLKeyEncryptor KeyEncryptor = FKeyEncryptors[i] as TElOfficeOpenXMLKeyEncryptor;
						if (KeyEncryptor.FUserInfoChecked && KeyEncryptor.FUserInfoValid)
						{
							FEncryptionKey = KeyEncryptor.DecryptEncryptionKey();
							break;
						}
						++i;
					}
					while (!(i == stop + 1));
					// Failing that, each unchecked encryptor is tried in turn. A failure there
					// moves on to the next unless the default exception handler asks for a
					// rethrow.
					if (FEncryptionKey == null || FEncryptionKey.Length == 0)
					{
						stop = FKeyEncryptors.Count - 1;
						i = 0;
						if (i <= stop)
						do
						{
							TElOfficeOpenXMLKeyEncryptor KeyEncryptor = FKeyEncryptors[i] as TElOfficeOpenXMLKeyEncryptor;
							if (!KeyEncryptor.FUserInfoChecked)
							{
								try
								{
									FEncryptionKey = KeyEncryptor.DecryptEncryptionKey();
									if (FEncryptionKey != null && FEncryptionKey.Length > 0)
										break;
								}
								catch (Exception E)
								{
									if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
										throw;
								}
							}
							++i;
						}
						while (!(i == stop + 1));
						if (FEncryptionKey == null || FEncryptionKey.Length == 0)
							throw new EElOfficeSecurityError(733444, "Invalid password");
					}
					// A longer recovered key is cut to FKeyBits/8 bytes; with 128 bits that is 16.
					if (FEncryptionKey.Length > FKeyBits >> 3)
						SBUtils.__Global.SetLength(ref FEncryptionKey, FKeyBits >> 3);
				}
				SBUtils.__Global.SetLength(ref Sizebuf, 8);
				// Fewer than 8 bytes for the size prefix is treated as a broken package.
				if (Source.Read(Sizebuf, 0, 8) != 8)
					throw new EElOfficeSecurityError(733461, "Failed to read data size from EncryptedPackage");
				EncryptedDataSize = SBOfficeBinaryCore.__Global.BufferToInt64(Sizebuf, 0);
				// The stored plaintext size cannot exceed the ciphertext bytes left, since
				// ciphertext is at least as long.
				if (Source.Length - Source.Position < EncryptedDataSize)
					throw new EElOfficeSecurityError(733445, "Invalid EncryptedPackage stream size value");
				SymmetricCrypto = GetSymmetricCrypto();
				KeyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);
				try
				{
					KeyMaterial.Key = FEncryptionKey;
					// The HMAC key and the HMAC value each use an IV derived from the salt and
					// their own fixed block key.
					KeyMaterial.IV = GenerateIV(__Global.AGILE_ENCRYPTED_HMAC_KEY_BLOCK_KEY);
					SymmetricCrypto.KeyMaterial = KeyMaterial;
					SymmetricCrypto.Padding = TSBSymmetricCipherPadding.cpNone;
					// With l at zero the first Decrypt call yields the output length in l. The
					// buffer is sized from it and the second call fills it.
					l = 0;
					SymmetricCrypto.Decrypt(FEncryptedHmacKey, 0, FEncryptedHmacKey != null ? FEncryptedHmacKey.Length : 0, ref DecryptedHmacKey, 0, ref l);
					SBUtils.__Global.SetLength(ref DecryptedHmacKey, l);
					SymmetricCrypto.Decrypt(FEncryptedHmacKey, 0, FEncryptedHmacKey != null ? FEncryptedHmacKey.Length : 0, ref DecryptedHmacKey, 0, ref l);
					// The decrypted key may carry block padding; it must be at least FHashSize
					// bytes and is cut to exactly that.
					if (l < FHashSize)
						throw new EElOfficeSecurityError(733455, "Invalid HMAC key size");
					SBUtils.__Global.SetLength(ref DecryptedHmacKey, FHashSize);
					KeyMaterial.IV = GenerateIV(__Global.AGILE_ENCRYPTED_HMAC_VALUE_BLOCK_KEY);
					l = 0;
					SymmetricCrypto.Decrypt(FEncryptedHmacValue, 0, FEncryptedHmacValue != null ? FEncryptedHmacValue.Length : 0, ref DecryptedHmacValue, 0, ref l);
					SBUtils.__Global.SetLength(ref DecryptedHmacValue, l);
					SymmetricCrypto.Decrypt(FEncryptedHmacValue, 0, FEncryptedHmacValue != null ? FEncryptedHmacValue.Length : 0, ref DecryptedHmacValue, 0, ref l);
					SBUtils.__Global.SetLength(ref DecryptedHmacValue, l);
				}
				finally
				{
					object TempObj = SymmetricCrypto;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					SymmetricCrypto = (TElSymmetricCrypto)(TempObj);
					TempObj = KeyMaterial;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					KeyMaterial = (TElSymmetricKeyMaterial)(TempObj);
				}
				// The HMAC is keyed with the decrypted key and uses the HMAC variant of the
				// configured hash.
				HMACKeyMaterial = new TElHMACKeyMaterial(FCryptoProviderManager, null);
				HMACKeyMaterial.Key = DecryptedHmacKey;
				HashFunction = new TElHashFunction(SBConstants.__Global.GetHMACAlgorithmByHashAlgorithm(FHashAlgorithm), HMACKeyMaterial, CryptoProviderManager, null);
				try
				{
					// The 8-byte size prefix is authenticated before any ciphertext.
					HashFunction.Update(Sizebuf, 0, Sizebuf != null ? Sizebuf.Length : 0);
					blockNumber = 0;
					SymmetricCrypto = GetSymmetricCrypto();
					KeyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);
					try
					{
						KeyMaterial.Key = FEncryptionKey;
						SymmetricCrypto.KeyMaterial = KeyMaterial;
						SymmetricCrypto.Padding = TSBSymmetricCipherPadding.cpNone;
						// Everything after the prefix is treated as ciphertext.
						remaining = Source.Length - Source.Position;
						SBUtils.__Global.SetLength(ref InBuffer, 4096);
						SBUtils.__Global.SetLength(ref OutBuffer, 4096);
						SBUtils.__Global.SetLength(ref Sizebuf, 4);
						while (remaining > 0)
						{
							l = Source.Read(InBuffer, 0, (int)SBUtils.__Global.Min(4096L, remaining));
							// The HMAC is fed the ciphertext, matching EncryptStream, which hashes
							// its output.
							HashFunction.Update(InBuffer, 0, l);
							remaining -= l;
							dl = 4096;
							// Sizebuf now holds the 4-byte segment number. Segment 0, 1, 2 each
							// get their own IV from hashing the salt with that number.
							SBOfficeBinaryCore.__Global.UInt32ToBuffer(ref Sizebuf, 0, blockNumber);
							KeyMaterial.IV = GenerateIV(Sizebuf);
							// Each segment is decrypted on its own with no padding removal, so
							// block padding reaches Dest and is trimmed at the end.
							SymmetricCrypto.Decrypt(InBuffer, 0, l, ref OutBuffer, 0, ref dl);
							Dest.Write(OutBuffer, 0, dl);
							++blockNumber;
						}
					}
					finally
					{
						object TempObj = SymmetricCrypto;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						SymmetricCrypto = (TElSymmetricCrypto)(TempObj);
						TempObj = KeyMaterial;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						KeyMaterial = (TElSymmetricKeyMaterial)(TempObj);
					}
					HMACValue = HashFunction.Finish();
				}
				finally
				{
					object TempObj = HashFunction;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					HashFunction = (TElHashFunction)(TempObj);
					TempObj = HMACKeyMaterial;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					HMACKeyMaterial = (TElHMACKeyMaterial)(TempObj);
				}
				// The computed HMAC must be exactly FHashSize bytes and must match the start of
				// the decrypted stored value, which may be longer because of block padding.
				if ((HMACValue != null ? HMACValue.Length : 0) != FHashSize || (DecryptedHmacValue != null ? DecryptedHmacValue.Length : 0) < FHashSize || (!SBUtils.__Global.CompareMem(DecryptedHmacValue, 0, HMACValue, 0, HMACValue != null ? HMACValue.Length : 0)))
					throw new EElOfficeSecurityError(733468, "Data integrity error");
				// Trims block padding: 112 decrypted bytes with a stored size of 100 leave a
				// 100-byte Dest.
				if (Dest.Position > EncryptedDataSize)
					Dest.Position = EncryptedDataSize;
				Dest.SetLength(EncryptedDataSize);
			}
			finally
			{
				// Temporary buffers, including the decrypted HMAC key and value, are released
				// whether decryption succeeds or throws.
				SBUtils.__Global.ReleaseArray(ref DecryptedHmacKey);
				SBUtils.__Global.ReleaseArray(ref DecryptedHmacValue);
				SBUtils.__Global.ReleaseArray(ref InBuffer);
				SBUtils.__Global.ReleaseArray(ref OutBuffer);
				SBUtils.__Global.ReleaseArray(ref HMACValue);
				SBUtils.__Global.ReleaseArray(ref Sizebuf);
			}
		}

		/// <summary>
		/// Writes the 8-byte plaintext size and then the data encrypted in 4096-byte segments. It
		/// takes an HMAC over the size prefix and the ciphertext, then stores the HMAC key and
		/// value encrypted for SaveToStream.
		/// </summary>
		protected internal override void EncryptStream(Stream Source, Stream Dest)
		{
			long DataSize;
			TElSymmetricCrypto SymmetricCrypto;
			TElSymmetricKeyMaterial KeyMaterial;
			TElHashFunction HashFunction;
			TElHMACKeyMaterial HMACKeyMaterial;
			byte[] HMACKey = default(byte[]);
			byte[] HMACValue = default(byte[]);
			byte[] Sizebuf = default(byte[]);
			byte[] InBuffer = default(byte[]);
			byte[] OutBuffer = default(byte[]);
			int l;
			int dl;
			long remaining;
			uint blockNumber;
			try
			{
				// Encrypting locks the settings, because this creates the salt and key and passes
				// the key to each encryptor.
				if (FSaltValue == null || FSaltValue.Length == 0)
					GenerateEncryptionInfo();
				// Only the bytes from the current Source position onward are encrypted and counted
				// in the size.
				DataSize = Source.Length - Source.Position;
				SBUtils.__Global.SetLength(ref Sizebuf, 8);
				SBOfficeBinaryCore.__Global.Int64ToBuffer(ref Sizebuf, 0, DataSize);
				Dest.Write(Sizebuf, 0, 8);
				// A fresh random HMAC key of FHashSize bytes is made for each call.
				SBUtils.__Global.SetLength(ref HMACKey, FHashSize);
				SBRandom.__Global.SBRndGenerate(ref HMACKey, HMACKey != null ? HMACKey.Length : 0);
				HMACKeyMaterial = new TElHMACKeyMaterial(FCryptoProviderManager, null);
				HMACKeyMaterial.Key = HMACKey;
				HashFunction = new TElHashFunction(SBConstants.__Global.GetHMACAlgorithmByHashAlgorithm(FHashAlgorithm), HMACKeyMaterial, CryptoProviderManager, null);
				try
				{
					HashFunction.Update(Sizebuf, 0, Sizebuf != null ? Sizebuf.Length : 0);
					blockNumber = 0;
					SymmetricCrypto = GetSymmetricCrypto();
					KeyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);
					try
					{
						KeyMaterial.Key = FEncryptionKey;
						SymmetricCrypto.KeyMaterial = KeyMaterial;
						remaining = DataSize;
						SBUtils.__Global.SetLength(ref InBuffer, 4096);
						SBUtils.__Global.SetLength(ref OutBuffer, 4096);
						SBUtils.__Global.SetLength(ref Sizebuf, 4);
						// Each segment gets the IV for its 4-byte number, so both directions must
						// keep the same 4096-byte segmentation.
						while (remaining > 0)
						{
							l = Source.Read(InBuffer, 0, (int)SBUtils.__Global.Min(4096L, remaining));
							remaining -= l;
							SBOfficeBinaryCore.__Global.UInt32ToBuffer(ref Sizebuf, 0, blockNumber);
							KeyMaterial.IV = GenerateIV(Sizebuf);
							SymmetricCrypto.Padding = TSBSymmetricCipherPadding.cpNone;
							// A partial last segment is rounded up to whole blocks: 100 bytes with
							// a 16-byte block gives 112. Bytes past the data come from whatever
							// the buffer already holds.
							if (SymmetricCrypto.BlockSize > 0 && l % SymmetricCrypto.BlockSize > 0)
								l = (l + SymmetricCrypto.BlockSize - 1) / SymmetricCrypto.BlockSize * SymmetricCrypto.BlockSize;
							dl = 4096;
							SymmetricCrypto.Encrypt(InBuffer, 0, l, ref OutBuffer, 0, ref dl);
							Dest.Write(OutBuffer, 0, dl);
							// The HMAC covers the ciphertext exactly as written to Dest.
							HashFunction.Update(OutBuffer, 0, dl);
							++blockNumber;
						}
					}
					finally
					{
						object TempObj = SymmetricCrypto;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						SymmetricCrypto = (TElSymmetricCrypto)(TempObj);
						TempObj = KeyMaterial;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						KeyMaterial = (TElSymmetricKeyMaterial)(TempObj);
					}
					HMACValue = HashFunction.Finish();
				}
				finally
				{
					object TempObj = HashFunction;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					HashFunction = (TElHashFunction)(TempObj);
					TempObj = HMACKeyMaterial;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					HMACKeyMaterial = (TElHMACKeyMaterial)(TempObj);
				}
				// A new cipher is made because the data cipher was freed along with its key
				// material.
				SymmetricCrypto = GetSymmetricCrypto();
				KeyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);
				try
				{
					KeyMaterial.Key = FEncryptionKey;
					KeyMaterial.IV = GenerateIV(__Global.AGILE_ENCRYPTED_HMAC_KEY_BLOCK_KEY);
					SymmetricCrypto.KeyMaterial = KeyMaterial;
					SymmetricCrypto.Padding = TSBSymmetricCipherPadding.cpNone;
					// Rounded up to whole blocks because no padding is applied: a 20-byte key with
					// 16-byte blocks becomes 32 bytes. DecryptStream cuts it back to FHashSize.
					SBUtils.__Global.SetLength(ref HMACKey, ((HMACKey != null ? HMACKey.Length : 0) + FBlockSize - 1) / FBlockSize * FBlockSize);
					dl = 0;
					SymmetricCrypto.Encrypt(HMACKey, 0, HMACKey != null ? HMACKey.Length : 0, ref FEncryptedHmacKey, 0, ref dl);
					SBUtils.__Global.SetLength(ref FEncryptedHmacKey, dl);
					SymmetricCrypto.Encrypt(HMACKey, 0, HMACKey != null ? HMACKey.Length : 0, ref FEncryptedHmacKey, 0, ref dl);
					SBUtils.__Global.SetLength(ref FEncryptedHmacKey, dl);
					KeyMaterial.IV = GenerateIV(__Global.AGILE_ENCRYPTED_HMAC_VALUE_BLOCK_KEY);
					// The HMAC value is rounded up the same way before encryption under its own
					// IV.
					SBUtils.__Global.SetLength(ref HMACValue, ((HMACValue != null ? HMACValue.Length : 0) + FBlockSize - 1) / FBlockSize * FBlockSize);
					dl = 0;
					SymmetricCrypto.Encrypt(HMACValue, 0, HMACValue != null ? HMACValue.Length : 0, ref FEncryptedHmacValue, 0, ref dl);
					SBUtils.__Global.SetLength(ref FEncryptedHmacValue, dl);
					SymmetricCrypto.Encrypt(HMACValue, 0, HMACValue != null ? HMACValue.Length : 0, ref FEncryptedHmacValue, 0, ref dl);
					SBUtils.__Global.SetLength(ref FEncryptedHmacValue, dl);
				}
				finally
				{
					object TempObj = SymmetricCrypto;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					SymmetricCrypto = (TElSymmetricCrypto)(TempObj);
					TempObj = KeyMaterial;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					KeyMaterial = (TElSymmetricKeyMaterial)(TempObj);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref HMACKey);
				SBUtils.__Global.ReleaseArray(ref HMACValue);
				SBUtils.__Global.ReleaseArray(ref Sizebuf);
				SBUtils.__Global.ReleaseArray(ref InBuffer);
				SBUtils.__Global.ReleaseArray(ref OutBuffer);
			}
		}

		/// <summary>
		/// Key encryptors in descriptor order; each is owned by this handler.
		/// </summary>
		private ArrayList FKeyEncryptors;

		/// <summary>
		/// Random salt used in IVs. When non-empty it marks the handler as already encrypting and
		/// blocks changes.
		/// </summary>
		private byte[] FSaltValue;

		/// <summary>
		/// HMAC key encrypted under the document key, written to and read from the descriptor.
		/// </summary>
		private byte[] FEncryptedHmacKey;

		/// <summary>
		/// HMAC value encrypted under the document key, written to and read from the descriptor.
		/// </summary>
		private byte[] FEncryptedHmacValue;

		/// <summary>
		/// Document key, either generated for encryption or recovered through a key encryptor for
		/// decryption.
		/// </summary>
		private byte[] FEncryptionKey;

		private int FSaltSize;

		/// <summary>
		/// Length in bytes of the configured hash's digest, kept in step by SetHashAlgorithm.
		/// </summary>
		private int FHashSize;

		/// <summary>
		/// Cipher block size in bytes, used to size IVs and to round up the HMAC fields.
		/// </summary>
		private int FBlockSize;

		private int FKeyBits;

		private int FHashAlgorithm;

		private int FCipherAlgorithm;

		/// <summary>
		/// Chaining mode, limited by SetCipherChaining to cmCBC or cmCFB8.
		/// </summary>
		private TSBSymmetricCryptoMode FCipherChaining;

		/// <summary>
		/// Lets code that holds only the metaclass learn the actual type and create handlers, with
		/// or without an owner.
		/// </summary>
		public class MetaClass : SBOffice.TElOfficeOpenXMLCustomEncryptionHandler.MetaClass
		{
			protected MetaClass() : base()
			{
			}

			/// <summary>
			/// Creates the single shared metaclass instance that GetMetaClass returns.
			/// </summary>
			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElOfficeOpenXMLAgileEncryptionHandler);
			}

			public override object @new(TSBComponentBase Owner)
			{
				return new TElOfficeOpenXMLAgileEncryptionHandler(Owner);
			}

			public override object @new()
			{
				return new TElOfficeOpenXMLAgileEncryptionHandler();
			}

			public static readonly TElOfficeOpenXMLAgileEncryptionHandler.MetaClass Instance;
		}

		public override SBOffice.TElOfficeCustomSecurityHandler.MetaClass GetMetaClass()
		{
			return TElOfficeOpenXMLAgileEncryptionHandler.MetaClass.Instance;
		}
	}
}
