using System;
using System.IO;
using SBASN1Tree;
using SBSymmetricCrypto;

namespace SBMessages
{
	public partial class TElMessageDecryptor
	{
		protected internal bool fxg;

		/// <summary>
		/// Decrypts the encrypted content of an enveloped or encrypted-data message with the content key
		/// (Key, or the imported SymKey when the key stays in its provider), into OutBuffer (OutSize in,
		/// bytes written out) or, when OutStream is set, into the stream. The algorithm comes from the
		/// content encryption algorithm OID; its parameters give the IV (an OCTET STRING, or for RC2 the
		/// RFC 8018 B.2.3 SEQUENCE of version and IV). Block ciphers run in CBC mode with PKCS#5 padding.
		/// Sets Algorithm and BitsInKey. False when the algorithm or its parameters are not supported,
		/// when the content is authenticated (AuthEnvelopedData with a MAC: not supported here), or when
		/// decryption fails.
		/// </summary>
		protected bool DecryptContent(SBPKCS7.TElPKCS7EncryptedContent Content, byte[] AuthAttributesPlain, byte[] Key,
			TElSymmetricKeyMaterial SymKey, byte[] Mac, ref byte[] OutBuffer, ref int OutSize, Stream OutStream)
		{
			FAlgorithm = SBConstants.__Global.GetAlgorithmByOID(Content.ContentEncryptionAlgorithm);
			if (FAlgorithm == SBConstants.__Global.SB_ALGORITHM_UNKNOWN || (Mac != null && Mac.Length > 0))
				return false;
			int KeyBytes = SymKey != null ? (SymKey.Key == null ? 0 : SymKey.Key.Length) : (Key == null ? 0 : Key.Length);
			FBitsInKey = KeyBytes * 8;

			byte[] IV = SBUtils.__Global.EmptyArray();
			byte[] Params = Content.ContentEncryptionAlgorithmParams;
			if (Params != null && Params.Length > 0)
			{
				TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					if (!Tag.LoadFromBuffer(Params) || Tag.Count != 1)
						return false;
					TElASN1CustomTag Field = Tag.GetField(0);
					if (Field.CheckType(SB_ASN1_OCTETSTRING, false))
						IV = ((TElASN1SimpleTag)Field).Content;
					else if (Field.CheckType((byte)SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true) && FAlgorithm == SBConstants.__Global.SB_ALGORITHM_CNT_RC2)
					{
						TElASN1ConstrainedTag Seq = (TElASN1ConstrainedTag)Field;
						int Index = 0;
						if (Seq.Count == 2 && Seq.GetField(0).CheckType(SB_ASN1_INTEGER, false))
						{
							FBitsInKey = (int)GetRC2KeyLengthByIdentifier(((TElASN1SimpleTag)Seq.GetField(0)).Content);
							Index = 1;
						}
						if (Seq.Count != Index + 1 || !Seq.GetField(Index).CheckType(SB_ASN1_OCTETSTRING, false))
							return false;
						IV = ((TElASN1SimpleTag)Seq.GetField(Index)).Content;
						// The cipher takes the effective key length from the key itself.
						if (FBitsInKey != KeyBytes * 8)
							return false;
					}
					else if (!Field.CheckType((byte)SBASN1Tree.__Global.SB_ASN1_NULL, false))
						return false;
				}
				finally
				{
					Tag.Free();
				}
			}

			bool Block = IV != null && IV.Length > 0;
			TElSymmetricCrypto Crypto;
			TElSymmetricCryptoFactory Factory = new TElSymmetricCryptoFactory();
			Factory.CryptoProviderManager = FCryptoProviderManager;
			Crypto = Factory.CreateInstance(FAlgorithm, Block ? TSBSymmetricCryptoMode.cmCBC : TSBSymmetricCryptoMode.cmDefault);
			if (Crypto == null)
				return false;
			TElSymmetricKeyMaterial KeyMaterial = SymKey;
			bool OwnKey = KeyMaterial == null;
			try
			{
				if (OwnKey)
				{
					KeyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
					KeyMaterial.Key = Key;
				}
				KeyMaterial.IV = IV;
				Crypto.KeyMaterial = KeyMaterial;
				if (Block)
					Crypto.Padding = TSBSymmetricCipherPadding.cpPKCS5;
				byte[] Encrypted = Content.EncryptedContent;
				MemoryStream Source = new MemoryStream(Encrypted ?? SBUtils.__Global.EmptyArray(), false);
				if (OutStream != null)
				{
					Crypto.Decrypt(Source, OutStream, (int)Source.Length);
					return true;
				}
				MemoryStream Plain = new MemoryStream();
				Crypto.Decrypt(Source, Plain, (int)Source.Length);
				if (Plain.Length > OutSize || OutBuffer == null || OutBuffer.Length < Plain.Length)
				{
					OutSize = (int)Plain.Length;
					return false;
				}
				Plain.Position = 0;
				OutSize = Plain.Read(OutBuffer, 0, (int)Plain.Length);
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
				if (OwnKey && KeyMaterial != null)
					KeyMaterial.Free();
				Crypto.Free();
			}
		}
	}
}
