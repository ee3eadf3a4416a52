using System;
using System.IO;

using SBASN1Tree;
using SBBaseClasses;
using SBCustomCertStorage;
using SBPKCS7;
using SBSymmetricCrypto;
using SBX509;

namespace SBMessages
{
	/// <summary>
	/// Makes CMS/PKCS#7 EnvelopedData (RFC 5652 6): a fresh content key of Algorithm/BitsInKey,
	/// the content encrypted with it in CBC mode with PKCS#5 padding (RC4 as a stream), and one
	/// KeyTransRecipientInfo per certificate of CertStorage (RSA PKCS#1 v1.5, or RSA-OAEP when
	/// UseOAEP is set or the key is an OAEP key; GOST as the processor writes it). Given a Key of
	/// its own, it makes EncryptedData (RFC 5652 8) under that key instead. Every call starts at the
	/// licence check.
	/// </summary>
	public class TElMessageEncryptor : TElMessageProcessor
	{
		private const int ERROR_NO_CERTIFICATE = 8194;
		private const int ERROR_BUFFER_TOO_SMALL = 8196;
		private const int ERROR_UNSUPPORTED_ALGORITHM = 8200;
		private const int ERROR_INTERNAL = 8214;
		private const int ERROR_ENCRYPTION_FAILED = 8214; // ERROR_INTERNAL
		private const short EO_NO_OUTER_CONTENT_INFO = 2;

		private TElCustomCertStorage FCertStorage;
		private int FAlgorithm;
		private int FBitsInKey;
		private bool FUseUndefSize;
		private bool FUseImplicitContentEncoding;
		private short FEncryptionOptions;
		private byte[] FContentType;

		public TElMessageEncryptor(Component AOwner) : base(AOwner)
		{
			FAlgorithm = SBConstants.__Global.SB_ALGORITHM_CNT_3DES;
			FBitsInKey = 0;
			FUseUndefSize = true;
			FContentType = SBUtils.__Global.CloneArray((byte[])SBConstants.__Global.SB_OID_PKCS7_DATA);
		}

		public TElMessageEncryptor() : this(null)
		{
		}

		/// <summary>Key length in octets of a content algorithm; RC2/RC4 take BitsInKey (128 when unset).</summary>
		private int KeyLength()
		{
			switch (FAlgorithm)
			{
				case SBConstants.__Global.SB_ALGORITHM_CNT_DES: return 8;
				case SBConstants.__Global.SB_ALGORITHM_CNT_3DES: return 24;
				case SBConstants.__Global.SB_ALGORITHM_CNT_AES128: return 16;
				case SBConstants.__Global.SB_ALGORITHM_CNT_AES192: return 24;
				case SBConstants.__Global.SB_ALGORITHM_CNT_AES256: return 32;
				case SBConstants.__Global.SB_ALGORITHM_CNT_RC2:
				case SBConstants.__Global.SB_ALGORITHM_CNT_RC4:
					return (FBitsInKey > 0 ? FBitsInKey : 128) / 8;
			}
			return 0;
		}

		private int BlockSize()
		{
			switch (FAlgorithm)
			{
				case SBConstants.__Global.SB_ALGORITHM_CNT_DES:
				case SBConstants.__Global.SB_ALGORITHM_CNT_3DES:
				case SBConstants.__Global.SB_ALGORITHM_CNT_RC2:
					return 8;
				case SBConstants.__Global.SB_ALGORITHM_CNT_RC4:
					return 0;
			}
			return 16;
		}

		private static byte[] SaveTag(TElASN1CustomTag Tag)
		{
			byte[] Result = null;
			int Size = 0;
			Tag.SaveToBuffer(ref Result, ref Size);
			SBUtils.__Global.SetLength(ref Result, Size);
			Tag.SaveToBuffer(ref Result, ref Size);
			SBUtils.__Global.SetLength(ref Result, Size);
			return Result;
		}

		/// <summary>
		/// The content-encryption AlgorithmIdentifier parameters: the IV as an OCTET STRING, for RC2
		/// the RFC 8018 B.2.3 SEQUENCE of version and IV, for RC4 NULL.
		/// </summary>
		protected byte[] AlgorithmParams(int KeyBytes, byte[] IV)
		{
			if (FAlgorithm == SBConstants.__Global.SB_ALGORITHM_CNT_RC4)
				return new byte[] { 0x05, 0x00 };
			TElASN1SimpleTag IVTag = TElASN1SimpleTag.CreateInstance();
			try
			{
				IVTag.TagId = SBASN1Tree.__Global.SB_ASN1_OCTETSTRING;
				IVTag.Content = IV;
				if (FAlgorithm != SBConstants.__Global.SB_ALGORITHM_CNT_RC2)
					return SaveTag(IVTag);
				int Bits = KeyBytes * 8;
				int Version = Bits;
				if (Bits < 256)
					for (int i = 0; i < __Global.RC2Identifiers2KeyLength.Length; i++)
						if (__Global.RC2Identifiers2KeyLength[i] == (uint)Bits)
						{
							Version = i;
							break;
						}
				TElASN1ConstrainedTag Seq = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					Seq.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
					TElASN1SimpleTag V = (TElASN1SimpleTag)Seq.GetField(Seq.AddField(false));
					V.TagId = SBASN1Tree.__Global.SB_ASN1_INTEGER;
					V.Content = Version >= 0x80 && Version < 0x100 ? new byte[] { 0, (byte)Version }
						: Version < 0x80 ? new byte[] { (byte)Version } : new byte[] { (byte)(Version >> 8), (byte)Version };
					TElASN1SimpleTag I = (TElASN1SimpleTag)Seq.GetField(Seq.AddField(false));
					I.TagId = SBASN1Tree.__Global.SB_ASN1_OCTETSTRING;
					I.Content = IV;
					return SaveTag(Seq);
				}
				finally
				{
					Seq.Free();
				}
			}
			finally
			{
				IVTag.Free();
			}
		}

		protected bool EncryptData(byte[] Data, byte[] Key, byte[] IV, ref byte[] Encrypted)
		{
			TElSymmetricCryptoFactory Factory = new TElSymmetricCryptoFactory();
			TElSymmetricCrypto Crypto;
			try
			{
				Factory.CryptoProviderManager = FCryptoProviderManager;
				Crypto = Factory.CreateInstance(FAlgorithm, BlockSize() > 0 ? TSBSymmetricCryptoMode.cmCBC : TSBSymmetricCryptoMode.cmDefault);
			}
			finally
			{
				SBUtils.__Global.FreeAndNil(ref Factory);
			}
			if (Crypto == null)
				return false;
			TElSymmetricKeyMaterial KeyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				KeyMaterial.Key = Key;
				KeyMaterial.IV = IV;
				Crypto.KeyMaterial = KeyMaterial;
				if (BlockSize() > 0)
					Crypto.Padding = TSBSymmetricCipherPadding.cpPKCS5;
				MemoryStream Source = new MemoryStream(Data ?? SBUtils.__Global.EmptyArray(), false);
				MemoryStream Output = new MemoryStream();
				Crypto.Encrypt(Source, Output);
				Encrypted = Output.ToArray();
				return true;
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				return false;
			}
			finally
			{
				KeyMaterial.Free();
				Crypto.Free();
			}
		}

		/// <summary>The whole message in Out; the shared body of every Encrypt form (0 or an error code).</summary>
		private int InternalEncrypt(byte[] Data, byte[] OwnKey, ref byte[] Out)
		{
			SBUtils.__Global.CheckLicenseKey();
			FErrorInfo = "";
			bool UseKey = OwnKey != null && OwnKey.Length > 0;
			if (!UseKey && (FCertStorage == null || FCertStorage.Count == 0))
				return ERROR_NO_CERTIFICATE;
			byte[] AlgOID = SBConstants.__Global.GetOIDByAlgorithm(FAlgorithm);
			int KeyBytes = UseKey ? OwnKey.Length : KeyLength();
			if (AlgOID == null || AlgOID.Length == 0 || KeyBytes == 0)
				return ERROR_UNSUPPORTED_ALGORITHM;
			byte[] Key = UseKey ? SBUtils.__Global.CloneArray(OwnKey) : new byte[KeyBytes];
			byte[] IV = new byte[BlockSize()];
			if (!UseKey)
				SBRandom.__Global.SBRndGenerate(Key, 0, Key.Length);
			if (IV.Length > 0)
				SBRandom.__Global.SBRndGenerate(IV, 0, IV.Length);
			if (!UseKey && (FAlgorithm == SBConstants.__Global.SB_ALGORITHM_CNT_DES || FAlgorithm == SBConstants.__Global.SB_ALGORITHM_CNT_3DES))
				for (int i = 0; i < Key.Length; i++)
				{
					// DES keys carry odd parity in the low bit of each octet.
					int b = Key[i] & 0xFE;
					int ones = 0;
					for (int k = 1; k < 8; k++)
						ones += (b >> k) & 1;
					Key[i] = (byte)(b | ((ones & 1) == 0 ? 1 : 0));
				}
			byte[] Encrypted = null;
			if (!EncryptData(Data, Key, IV, ref Encrypted))
				return ERROR_ENCRYPTION_FAILED;

			TElPKCS7Message Msg = new TElPKCS7Message();
			try
			{
				Msg.UseUndefSize = FUseUndefSize;
				TElPKCS7EncryptedContent Content;
				if (UseKey)
				{
					Msg.ContentType = TSBPKCS7ContentType.ctEncryptedData;
					Msg.EncryptedData.Version = 0;
					Content = Msg.EncryptedData.EncryptedContent;
				}
				else
				{
					Msg.ContentType = TSBPKCS7ContentType.ctEnvelopedData;
					TElPKCS7EnvelopedData Env = Msg.EnvelopedData;
					Env.Version = 0;
					bool Any = false;
					for (int i = 0; i < FCertStorage.Count; i++)
					{
						TElX509Certificate Cert = FCertStorage[i];
						TElPKCS7Recipient Recipient = Env.GetRecipient(Env.AddRecipient());
						if (!FillRecipient(Recipient, Cert, Key))
						{
							FErrorInfo = "Cannot encrypt the content key for certificate " + i.ToString();
							return ERROR_UNSUPPORTED_ALGORITHM;
						}
						Any = true;
					}
					if (!Any)
						return ERROR_NO_CERTIFICATE;
					Content = Env.EncryptedContent;
				}
				Content.ContentType = SBUtils.__Global.CloneArray(FContentType);
				Content.ContentEncryptionAlgorithm = AlgOID;
				Content.ContentEncryptionAlgorithmParams = AlgorithmParams(KeyBytes, IV);
				Content.UseImplicitContentEncoding = FUseImplicitContentEncoding;
				Content.EncryptedContent = Encrypted;
				int Size = 0;
				Msg.SaveToBuffer(ref Out, ref Size);
				SBUtils.__Global.SetLength(ref Out, Size);
				if (!Msg.SaveToBuffer(ref Out, ref Size))
					return ERROR_INTERNAL;
				SBUtils.__Global.SetLength(ref Out, Size);
				if ((FEncryptionOptions & EO_NO_OUTER_CONTENT_INFO) == EO_NO_OUTER_CONTENT_INFO)
				{
					// ContentInfo ::= SEQUENCE { contentType, [0] EXPLICIT content }: only the content.
					TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
					try
					{
						if (!Tag.LoadFromBuffer(Out) || Tag.Count < 1 || !Tag.GetField(0).IsConstrained)
							return ERROR_INTERNAL;
						TElASN1ConstrainedTag Info = (TElASN1ConstrainedTag)Tag.GetField(0);
						if (Info.Count != 2 || !Info.GetField(1).IsConstrained || ((TElASN1ConstrainedTag)Info.GetField(1)).Count != 1)
							return ERROR_INTERNAL;
						Out = SaveTag(((TElASN1ConstrainedTag)Info.GetField(1)).GetField(0));
					}
					finally
					{
						Tag.Free();
					}
				}
				return 0;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Key);
				object o = Msg;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}

		private int ToBuffer(byte[] Message, byte[] OutBuffer, int OutStart, ref int OutSize)
		{
			int Size = Message.Length;
			if (OutSize < Size || OutBuffer == null || OutBuffer.Length - OutStart < Size)
			{
				OutSize = Size;
				return ERROR_BUFFER_TOO_SMALL;
			}
			Array.Copy(Message, 0, OutBuffer, OutStart, Size);
			OutSize = Size;
			return 0;
		}

		private int Encrypt(byte[] InBuffer, int InStart, int InCount, byte[] OutBuffer, int OutStart, ref int OutSize, byte[] Key, bool Dummy)
		{
			byte[] Data = SBUtils.__Global.CloneArray(InBuffer, InStart, InCount);
			byte[] Message = null;
			int Err = InternalEncrypt(Data, Key, ref Message);
			if (Err != 0)
				return Err;
			return ToBuffer(Message, OutBuffer, OutStart, ref OutSize);
		}

		/// <summary>
		/// Encrypts InBuffer for the certificates of CertStorage. With OutSize smaller than the message,
		/// OutSize is set to the size needed and 8196 is returned; 0 on success.
		/// </summary>
		public int Encrypt(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
		{
			return Encrypt(InBuffer, 0, InBuffer == null ? 0 : InBuffer.Length, OutBuffer, 0, ref OutSize, null, false);
		}

		/// <summary>EncryptedData under Key (EnvelopedData for CertStorage when Key is empty).</summary>
		public int Encrypt(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, byte[] Key)
		{
			return Encrypt(InBuffer, 0, InBuffer == null ? 0 : InBuffer.Length, OutBuffer, 0, ref OutSize, Key, false);
		}

		public int Encrypt(byte[] InBuffer, int InStartIndex, int InSize, byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			return Encrypt(InBuffer, InStartIndex, InSize, OutBuffer, OutStartIndex, ref OutSize, null, false);
		}

		public int Encrypt(byte[] InBuffer, int InStartIndex, int InSize, byte[] OutBuffer, int OutStartIndex, ref int OutSize, byte[] Key)
		{
			return Encrypt(InBuffer, InStartIndex, InSize, OutBuffer, OutStartIndex, ref OutSize, Key, false);
		}

		/// <summary>Reads InCount octets of InStream (0: to its end) and writes the message to OutStream.</summary>
		public int Encrypt(Stream InStream, Stream OutStream, long InCount = 0)
		{
			return Encrypt(InStream, OutStream, null, InCount);
		}

		public int Encrypt(Stream InStream, Stream OutStream, byte[] Key, long InCount = 0)
		{
			MemoryStream Data = new MemoryStream();
			if (InCount == 0)
				InStream.CopyTo(Data);
			else
			{
				byte[] Chunk = new byte[65536];
				long Left = InCount;
				while (Left > 0)
				{
					int Read = InStream.Read(Chunk, 0, (int)Math.Min(Chunk.Length, Left));
					if (Read <= 0)
						break;
					Data.Write(Chunk, 0, Read);
					Left -= Read;
				}
			}
			byte[] Message = null;
			int Err = InternalEncrypt(Data.ToArray(), Key, ref Message);
			if (Err == 0)
				OutStream.Write(Message, 0, Message.Length);
			return Err;
		}

		/// <summary>Recipient certificates; each gets the content key under its public key.</summary>
		public TElCustomCertStorage CertStorage
		{
			get { return FCertStorage; }
			set { FCertStorage = value; }
		}

		/// <summary>Content encryption algorithm (SB_ALGORITHM_CNT_*); 3DES by default.</summary>
		public int Algorithm
		{
			get { return FAlgorithm; }
			set { FAlgorithm = value; }
		}

		/// <summary>Key length in bits for the variable-length ciphers (RC2, RC4); 0 means 128.</summary>
		public int BitsInKey
		{
			get { return FBitsInKey; }
			set { FBitsInKey = value; }
		}

		public bool UseUndefSize
		{
			get { return FUseUndefSize; }
			set { FUseUndefSize = value; }
		}

		/// <summary>The encrypted content written as [0] IMPLICIT OCTET STRING.</summary>
		public bool UseImplicitContentEncoding
		{
			get { return FUseImplicitContentEncoding; }
			set { FUseImplicitContentEncoding = value; }
		}

		/// <summary>RSA-OAEP key transport for plain RSA certificates.</summary>
		public bool UseOAEP
		{
			get { return FUseOAEP; }
			set { FUseOAEP = value; }
		}

		/// <summary>Bit 2: the EnvelopedData/EncryptedData is written without the outer ContentInfo.</summary>
		public short EncryptionOptions
		{
			get { return FEncryptionOptions; }
			set { FEncryptionOptions = value; }
		}

		/// <summary>Content type OID of the encrypted content; id-data by default.</summary>
		public byte[] ContentType
		{
			get { return FContentType; }
			set { FContentType = SBUtils.__Global.CloneArray(value); }
		}
	}
}
