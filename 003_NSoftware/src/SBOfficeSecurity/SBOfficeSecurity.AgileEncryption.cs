using System;
using System.IO;
using SBXMLCore;
using SBOfficeXMLCore;
using SBOfficeBinaryCore;

namespace SBOfficeSecurity
{
	/// <summary>
	/// Key and block sizes of the agile encryption ciphers, and the cipher id for a name read
	/// from the encryption descriptor: "AES" stands for the 128-, 192- or 256-bit id by KeyBits.
	/// </summary>
	internal static class TAgileCipherSizes
	{
		internal static void Get(int Algorithm, out int KeyBits, out int BlockSize)
		{
			switch (Algorithm)
			{
				case 28673: KeyBits = 128; BlockSize = 1; break;     // RC4
				case 28674: KeyBits = 64; BlockSize = 8; break;      // DES
				case 28675: KeyBits = 192; BlockSize = 8; break;     // 3DES
				case 28676: KeyBits = 128; BlockSize = 8; break;     // RC2
				case 28678: KeyBits = 192; BlockSize = 16; break;    // AES-192
				case 28679: KeyBits = 256; BlockSize = 16; break;    // AES-256
				default: KeyBits = 128; BlockSize = 16; break;       // AES-128
			}
		}

		internal static int FromName(string Name, int KeyBits)
		{
			int Result = __Global.AgileEncryptionStringToCipherAlgorithm(Name);
			if (Result == 28677 && KeyBits == 192)
				Result = 28678;
			else if (Result == 28677 && KeyBits == 256)
				Result = 28679;
			return Result;
		}
	}

	public partial class TElOfficeOpenXMLAgileEncryptionHandler
	{
		/// <summary>
		/// Takes a supported cipher id (an unsupported one raises EElOfficeSecurityError) and the
		/// key and block sizes that go with it.
		/// </summary>
		private void SetCipherAlgorithm(int Value)
		{
			__Global.AgileEncryptionCipherAlgorithmToString(Value);
			FCipherAlgorithm = Value;
			TAgileCipherSizes.Get(Value, out FKeyBits, out FBlockSize);
		}

		/// <summary>
		/// Reads the EncryptionInfo stream written by SaveToStream: the version 4.4 header and the
		/// XML encryption descriptor, whose key data, data integrity and password key encryptors
		/// replace the current settings.
		/// </summary>
		protected internal override void LoadFromStream(Stream Stream)
		{
			TElOfficeEncryptionInfoV4 EncryptionInfo = new TElOfficeEncryptionInfoV4();
			try
			{
				EncryptionInfo.LoadFromStream(Stream);
				byte[] Descriptor = EncryptionInfo.XmlEncryptionDescriptor;
				TElXMLDOMDocument Document = new TElXMLDOMDocument();
				try
				{
					Document.LoadFromStream(new MemoryStream(Descriptor ?? new byte[0]));
					TElOfficeXMLEncryption Encryption = new TElOfficeXMLEncryption();
					try
					{
						Encryption.LoadFromXML(Document.DocumentElement);
						FSaltSize = Encryption.KeyData.SaltSize;
						FBlockSize = Encryption.KeyData.BlockSize;
						FKeyBits = Encryption.KeyData.KeyBits;
						FHashSize = Encryption.KeyData.HashSize;
						FCipherAlgorithm = TAgileCipherSizes.FromName(Encryption.KeyData.CipherAlgorithm, FKeyBits);
						FCipherChaining = __Global.AgileEncryptionStringToCipherChaining(Encryption.KeyData.CipherChaining);
						FHashAlgorithm = __Global.AgileEncryptionStringToHashAlgorithm(Encryption.KeyData.HashAlgorithm);
						FSaltValue = SBUtils.__Global.CloneArray(Encryption.KeyData.SaltValue);
						FEncryptedHmacKey = SBUtils.__Global.CloneArray(Encryption.DataIntegrity.EncryptedHmacKey);
						FEncryptedHmacValue = SBUtils.__Global.CloneArray(Encryption.DataIntegrity.EncryptedHmacValue);
						for (int i = 0; i < FKeyEncryptors.Count; i++)
							(FKeyEncryptors[i] as TElOfficeOpenXMLKeyEncryptor).Free();
						FKeyEncryptors.Clear();
						for (int i = 0; i < Encryption.KeyEncryptors.Count; i++)
						{
							if (Encryption.KeyEncryptors[i] is TElOfficeXMLPasswordKeyEncryptor)
							{
								TElOfficeOpenXMLPasswordKeyEncryptor Encryptor = new TElOfficeOpenXMLPasswordKeyEncryptor(this);
								Encryptor.LoadFromXMLKeyEncryptor(Encryption.KeyEncryptors[i]);
								FKeyEncryptors.Add(Encryptor);
							}
						}
					}
					finally
					{
						Encryption.Free();
					}
				}
				finally
				{
					Document.Free();
				}
			}
			finally
			{
				EncryptionInfo.Free();
			}
		}
	}

	public partial class TElOfficeOpenXMLPasswordKeyEncryptor
	{
		private void SetCipherAlgorithm(int Value)
		{
			__Global.AgileEncryptionCipherAlgorithmToString(Value);
			FCipherAlgorithm = Value;
			TAgileCipherSizes.Get(Value, out FKeyBits, out FBlockSize);
		}

		/// <summary>
		/// The reverse of CreateXMLKeyEncryptor: settings and encrypted values come from the
		/// descriptor's password key encryptor.
		/// </summary>
		protected internal override void LoadFromXMLKeyEncryptor(TElOfficeXMLKeyEncryptor KeyEncryptor)
		{
			TElOfficeXMLPasswordKeyEncryptor Source = KeyEncryptor as TElOfficeXMLPasswordKeyEncryptor;
			if (Source == null)
				throw new SBOfficeCommon.EElOfficeSecurityError(733441, "Unsupported key encryptor");
			FSaltSize = Source.SaltSize;
			FBlockSize = Source.BlockSize;
			FKeyBits = Source.KeyBits;
			FHashSize = Source.HashSize;
			FCipherAlgorithm = TAgileCipherSizes.FromName(Source.CipherAlgorithm, FKeyBits);
			FCipherChaining = __Global.AgileEncryptionStringToCipherChaining(Source.CipherChaining);
			FHashAlgorithm = __Global.AgileEncryptionStringToHashAlgorithm(Source.HashAlgorithm);
			FSaltValue = SBUtils.__Global.CloneArray(Source.SaltValue);
			FSpinCount = Source.SpinCount;
			FEncryptedVerifierHashInput = SBUtils.__Global.CloneArray(Source.EncryptedVerifierHashInput);
			FEncryptedVerifierHashValue = SBUtils.__Global.CloneArray(Source.EncryptedVerifierHashValue);
			FEncryptedKeyValue = SBUtils.__Global.CloneArray(Source.EncryptedKeyValue);
		}
	}
}
