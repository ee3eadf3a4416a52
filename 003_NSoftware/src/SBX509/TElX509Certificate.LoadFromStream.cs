/*
 * Loads a certificate or its private key from a stream or file in one of several encodings, and
 * also holds a PKCS#15 key parser and a raw export. Each stream loader turns Count into a byte
 * total: 0 means everything from Stream.Position to the end, and any other value means the smaller
 * of Count and what remains. It reads that many bytes into a temporary array, passes the array to
 * the matching buffer loader, then releases it. The file loaders open a read-only stream and defer
 * to the Auto stream loaders. The PKCS#15 loader walks a fixed ASN.1 path, derives a 3DES key from
 * the password, unwraps a content key, decrypts an RSA private modulus and exponent, and merges
 * them with the public values already in FKeyMaterial, so RSA key material must be present before
 * it is called.
 */
#pragma warning disable 1591

namespace SBX509
{
	using System;

	using SBPublicKeyCrypto;

	using SBASN1Tree;
	using SBConstants;
	using SBUtils;

	public partial class TElX509Certificate : SBBaseClasses.TSBControlBase
	{

		/// <summary>
		/// Worked example: with Length 100, Position 30 and Count 200 the buffer gets 70 bytes, and
		/// with Count 0 it also gets 70. The temporary array is released in the finally block even
		/// when LoadKeyFromBufferPKCS15 throws, for instance on a wrong password.
		/// </summary>
		public void LoadKeyFromStreamPKCS15(System.IO.Stream Stream, string Password, int Count = 0)
		{
			Byte[] buf = null;
			if (Count == 0)
				Count = (int)(Stream.Length - Stream.Position);
			else Count = (int)Math.Min(Stream.Length - Stream.Position, Count);
			SBUtils.__Global.SetLength(ref buf, Count);
			try
			{
				Stream.Read(buf, 0, buf == null ? 0 : buf.Length);
				LoadKeyFromBufferPKCS15(buf, Password);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref buf);
			}
		}

		/// <summary>
		/// Uses the same Count rule as the other loaders. The buffer is released in finally whether
		/// or not LoadFromBuffer throws, and this method has no return value to report a parse
		/// result.
		/// </summary>
		public void LoadFromStream(System.IO.Stream Stream, int Count = 0)
		{
			Byte[] buf;
			if (Count == 0)
				Count = (int)(Stream.Length - Stream.Position);
			else
				Count = (int)Math.Min(Stream.Length - Stream.Position, Count);
			buf = new Byte[Count];

			try
			{
				Stream.Read(buf, 0, buf == null ? 0 : buf.Length);
				LoadFromBuffer(buf);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref buf);
			}
		}

		public void LoadKeyFromStream(System.IO.Stream Stream, int Count = 0)
		{
			byte[] buf = null;

			if (Count == 0)
				Count = (int)(Stream.Length - Stream.Position);
			else
				Count = (int)Math.Min(Count, Stream.Length - Stream.Position);
			// When the stream is already at its end, or Count works out to zero or below, nothing
			// is read and the current key is left as it was, so an empty source is ignored rather
			// than reported.
			if (Count <= 0)
				return;
			try
			{
				SBUtils.__Global.SetLength(ref buf, Count);
				Stream.Read(buf, 0, Count);
				LoadKeyFromBuffer(buf);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref buf);
			}
		}

		/// <summary>
		/// Returns whatever code LoadKeyFromBufferPEM returns, with PassPhrase handed on unchanged.
		/// The read happens before the try, so only the parse step is covered by the release in
		/// finally.
		/// </summary>
		public int LoadKeyFromStreamPEM(System.IO.Stream Stream,
				string PassPhrase, int Count = 0)
		{
			Byte[] sourceBuffer = null;
			int result;
			if (Count == 0)
				Count = (int)(Stream.Length - Stream.Position);
			else Count = (int)Math.Min(Count, Stream.Length - Stream.Position);
			SBUtils.__Global.SetLength(ref sourceBuffer, Count);
			Stream.Read(sourceBuffer, 0, Count);
			try
			{
				result = LoadKeyFromBufferPEM(sourceBuffer, PassPhrase);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref sourceBuffer);
			}
			return result;
		}

		public int LoadFromStreamPEM(System.IO.Stream Stream, string PassPhrase, int Count = 0)
		{
			byte[] buf = null;
			int result;
			// Math.Min runs on long values, so a Count larger than the remaining bytes is clamped
			// before the result is narrowed back to int.
			if ((int)Count == 0)
				Count = (int)(Stream.Length - Stream.Position);
			else Count = (int)Math.Min((long)(Count), Stream.Length - Stream.Position);
			SBUtils.__Global.SetLength(ref buf, Count);
			Stream.Read(buf, 0, Count);
			try
			{
				result = LoadFromBufferPEM(buf, PassPhrase);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref buf);
			}
			return result;
		}

		/// <summary>
		/// Returns the code from LoadFromBufferPFX unchanged, with Password passed on to it.
		/// </summary>
		public int LoadFromStreamPFX(System.IO.Stream Stream, string Password, int Count = 0)
		{
			Byte[] sourceBuffer = null;
			int result;
			if (Count == 0)
				Count = (int)(Stream.Length - Stream.Position);
			else Count = (int)Math.Min(Count, Stream.Length - Stream.Position);
			SBUtils.__Global.SetLength(ref sourceBuffer, Count);
			Stream.Read(sourceBuffer, 0, Count);
			result = LoadFromBufferPFX(sourceBuffer, Password);
			SBUtils.__Global.ReleaseArray(ref sourceBuffer);
			return result;
		}

		/// <summary>
		/// Count has no default here, and LoadFromFileAuto passes 0 to take the whole remainder.
		/// The buffer is passed as offset 0 and its full length, and LoadFromBufferAuto works out
		/// the format itself.
		/// </summary>
		public int LoadFromStreamAuto(
				System.IO.Stream Stream,
				string Password,
				int Count)
		{
			byte[] buf = null;

			if (Count == 0)
				Count = (int)(Stream.Length - Stream.Position);
			else
				Count = (int)Math.Min(Count, Stream.Length - Stream.Position);
			SBUtils.__Global.SetLength(ref buf, Count);
			Stream.Read(buf, 0, buf == null ? 0 : buf.Length);
			int result = LoadFromBufferAuto(buf, 0, buf == null ? 0 : buf.Length, Password);
			SBUtils.__Global.ReleaseArray(ref buf);

			return result;
		}

		/// <summary>
		/// Key counterpart of LoadFromStreamAuto: it uses the same Count rule and passes the whole
		/// buffer to LoadKeyFromBufferAuto, whose code is returned.
		/// </summary>
		public int LoadKeyFromStreamAuto(
				System.IO.Stream Stream,
				string Password,
				int Count)
		{
			byte[] buf = null;

			if (Count == 0)
				Count = (int)(Stream.Length - Stream.Position);
			else
				Count = (int)Math.Min(Count, Stream.Length - Stream.Position);
			SBUtils.__Global.SetLength(ref buf, Count);
			Stream.Read(buf, 0, buf == null ? 0 : buf.Length);
			int result = LoadKeyFromBufferAuto(buf, 0,
					buf == null ? 0 : buf.Length, Password);
			SBUtils.__Global.ReleaseArray(ref buf);

			return result;
		}

		/// <summary>
		/// Reads the clamped byte count and returns the code from LoadKeyFromBufferPVK, which
		/// receives the password.
		/// </summary>
		public int LoadKeyFromStreamPVK(System.IO.Stream Stream, string Password, int Count = 0)
		{
			byte[] buf = null;
			int result;

			if (Count == 0)
				Count = (int)(Stream.Length - Stream.Position);
			else
				Count = (int)Math.Min(Count, Stream.Length - Stream.Position);
			SBUtils.__Global.SetLength(ref buf, Count);
			Stream.Read(buf, 0, Count);
			result = LoadKeyFromBufferPVK(buf, Password);
			SBUtils.__Global.ReleaseArray(ref buf);
			return result;
		}

		/// <summary>
		/// Takes no password; the buffer is released in finally and the code from LoadFromBufferSPC
		/// is returned.
		/// </summary>
		public int LoadFromStreamSPC(System.IO.Stream Stream, int Count = 0)
		{
			Byte[] sourceBuffer = null;
			int result;

			if (Count == 0)
				Count = (int)(Stream.Length - Stream.Position);
			else
				Count = (int)Math.Min(Stream.Length - Stream.Position, Count);
			SBUtils.__Global.SetLength(ref sourceBuffer, Count);
			try
			{
				Stream.Read(sourceBuffer, 0, sourceBuffer == null ? 0 : sourceBuffer.Length);
				result = LoadFromBufferSPC(sourceBuffer);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref sourceBuffer);
			}
			return result;
		}

		public int LoadKeyFromStreamMS(System.IO.Stream Stream, int Count = 0)
		{
			Byte[] buf = null;
			int result;

			// This branch reads from Stream.Position to the end, like the other stream loaders.
			if (Count == 0)
				Count = (int)(Stream.Length - Stream.Position);
			SBUtils.__Global.SetLength(ref buf, Count);
			Stream.Read(buf, 0, Count);
			result = LoadKeyFromBufferMS(buf);
			SBUtils.__Global.ReleaseArray(ref buf);
			return result;
		}

		/// <summary>
		/// Parsing and decryption are left to TElPKCS8PrivateKey, which reads from Stream itself
		/// using Count. A nonzero code from it is returned unchanged and nothing is loaded. On
		/// success its KeyMaterial bytes are loaded and 0 is returned, and the helper object is
		/// freed in finally on every path.
		/// </summary>
		public int LoadKeyFromStreamPKCS8(System.IO.Stream Stream, string Password, int Count = 0)
		{
			SBPKCS8.TElPKCS8PrivateKey key = new SBPKCS8.TElPKCS8PrivateKey();
			try
			{
				int result = key.LoadFromStream(Stream, Password, Count);
				if (result != 0)
					return result;
				LoadKeyFromBuffer(key.KeyMaterial, 0,
						key.KeyMaterial == null ? 0 : key.KeyMaterial.Length);
			}
			finally
			{
				object keyObj = key;
				SBUtils.__Global.FreeAndNil(ref keyObj);
				key = (SBPKCS8.TElPKCS8PrivateKey)keyObj;
			}
			return 0;
		}

		public int LoadKeyFromStreamNET(System.IO.Stream Stream, string Password, int Count = 0)
		{
			int result = -1;
			return result;
		}

		/// <summary>
		/// The file is opened read-only with FileShare.Read, so other readers may keep it open
		/// meanwhile, and Count 0 makes the whole file the input. The stream is closed and freed in
		/// finally even when loading throws, and the code from LoadFromStreamAuto is returned.
		/// </summary>
		public int LoadFromFileAuto(string Filename, string Password)
		{
			System.IO.FileStream fs = new System.IO.FileStream(Filename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
			try
			{
				return LoadFromStreamAuto(fs, Password, 0);
			}
			finally
			{
				fs.Close();
				object fsObj = fs;
				SBUtils.__Global.FreeAndNil(ref fsObj);
				fs = (System.IO.FileStream)fsObj;
			}
		}

		/// <summary>
		/// Same as LoadFromFileAuto, but for a private key through LoadKeyFromStreamAuto.
		/// </summary>
		public int LoadKeyFromFileAuto(string Filename, string Password)
		{
			System.IO.FileStream fs = new System.IO.FileStream(Filename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
			try
			{
				return LoadKeyFromStreamAuto(fs, Password, 0);
			}
			finally
			{
				fs.Close();
				object fsObj = fs;
				SBUtils.__Global.FreeAndNil(ref fsObj);
				fs = (System.IO.FileStream)fsObj;
			}
		}

		/// <summary>
		/// Throws EElX509Error rather than returning a code. Success needs three things in order:
		/// the ASN.1 layout must match, the password must pass the unwrap check (error 20482
		/// otherwise), and the decrypted structure must yield a non-empty modulus and exponent that
		/// load into FKeyMaterial as a valid private key.
		/// </summary>
		public void LoadKeyFromBufferPKCS15(byte[] Buffer, string Password)
		{

			int i;
			TElASN1ConstrainedTag rTag = null;
			TElASN1ConstrainedTag tagSeq1 = null;
			TElASN1ConstrainedTag tagSeqPrKeys = null;
			TElASN1ConstrainedTag tagKeyDerivationAlgo = null;
			TElASN1ConstrainedTag tagEncryptionAlgo = null;
			TElASN1ConstrainedTag tagEPrKeyDirData = null;

			Boolean fl = false;

			Byte[] des3Key = null;
			byte[] salt = null;
			Byte[] encryptedPrivateKey = null;
			Byte[] iv = null;
			Byte[] encryptedPath = null;
			Byte[] derivationIV = null;
			Byte[] unwrapBuffer = null;

			int derivationIterations = 0;

			Byte[] PBKDF2HAL = null;
			Byte[] resultIV = null;
			Byte[] decryptedPath = null;
			Byte[] path = null;

			Byte[] privateModulus = null;
			Byte[] privateExponent = null;
			Byte[] privateBytes = null;

			Byte[] publicModulus = null;
			Byte[] publicExponent = null;

			int privateKeySize = 0;
			int ec;

			SBUtils.__Global.SetLength(ref encryptedPrivateKey, 0);
			SBUtils.__Global.SetLength(ref encryptedPath, 0);
			SBUtils.__Global.SetLength(ref salt, 0);
			SBUtils.__Global.SetLength(ref derivationIV, 0);
			SBUtils.__Global.SetLength(ref iv, 0);

			// Checked before parsing, because the private values are later combined with the
			// public modulus and exponent already in FKeyMaterial, which only RSA key material
			// provides.
			if (!(FKeyMaterial is TElRSAKeyMaterial))
				throw new EElX509Error(20495, "Invalid key material");

			rTag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// Parsing the ASN.1 tree. Our main goal is to extract the key
				// material, key derivation rounds, num. of iterations, IV, salt and encrypted key itself.
				ec = rTag.LoadFromBufferSingle(Buffer);
				// A result of -1 marks data that could not be parsed as one ASN.1 element.
				if (ec == -1)
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");
				if ((rTag.Count != 1) || (!rTag.GetField(0).CheckType(0x30, true)))
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				tagSeq1 = (TElASN1ConstrainedTag)rTag.GetField(0);
				// The outer SEQUENCE must hold exactly the PKCS#15 content-type OID followed by a
				// constructed [0] wrapper; any other OID is rejected.
				if ((tagSeq1.Count != 2) || (!tagSeq1.GetField(0).CheckType(0x06, false)) || (!SBUtils.__Global.CompareContent(SBConstants.__Global.SB_OID_PKCS15, ((TElASN1SimpleTag)tagSeq1.GetField(0)).Content)) || (!tagSeq1.GetField(1).CheckType(0xA0, true)))
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				tagSeq1 = (TElASN1ConstrainedTag)tagSeq1.GetField(1);
				// removing sequence
				if ((tagSeq1.Count != 1) || (!tagSeq1.GetField(0).CheckType(0x30, true)))
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				tagSeq1 = (TElASN1ConstrainedTag)tagSeq1.GetField(0);

				// An INTEGER must come first and a SEQUENCE second; extra trailing fields are
				// allowed and ignored.
				if ((tagSeq1.Count < 2) || (!tagSeq1.GetField(0).CheckType(0x02, false) || (!tagSeq1.GetField(1).CheckType(0x30, true))))
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");


				tagSeq1 = (TElASN1ConstrainedTag)tagSeq1.GetField(1);

				// Encrypted Private Keys
				fl = false;
				// Each of these searches takes the first child with the wanted context tag ([0]
				// here, then [0], [1] and [2] below) and descends into it, ignoring later matches.
				// A missing first [0] gives error 20483, while the later misses give 513.
				for (i = 0; i <= tagSeq1.Count - 1; i++)
				{
					if (tagSeq1.GetField(i).CheckType(0xA0, true))
					{
						tagSeq1 = (TElASN1ConstrainedTag)tagSeq1.GetField(i);
						fl = true;
						break;
					}
				}
				if (!fl)
					throw new EElX509Error(20483, "Private key not found");

				fl = false;
				for (i = 0; i <= tagSeq1.Count - 1; i++)
				{
					if (tagSeq1.GetField(i).CheckType(0xA0, true))
					{
						tagSeq1 = (TElASN1ConstrainedTag)tagSeq1.GetField(i);
						fl = true;
						break;
					}
				}
				if (!fl)
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				// removing it
				if ((tagSeq1.Count < 1) || (!tagSeq1.GetField(0).CheckType(0x30, true)))
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				tagSeq1 = (TElASN1ConstrainedTag)tagSeq1.GetField(0);

				fl = false;
				for (i = 0; i <= tagSeq1.Count - 1; i++)
				{
					if (tagSeq1.GetField(i).CheckType(0xA1, true))
					{
						tagSeq1 = (TElASN1ConstrainedTag)tagSeq1.GetField(i);
						fl = true;
						break;
					}
				}
				if (!fl)
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				if ((tagSeq1.Count < 1) || (!tagSeq1.GetField(0).CheckType(0x30, true)))
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				tagSeq1 = (TElASN1ConstrainedTag)tagSeq1.GetField(0);

				fl = false;
				for (i = 0; i <= tagSeq1.Count - 1; i++)
				{
					if (tagSeq1.GetField(i).CheckType(0xA2, true))
					{
						tagSeq1 = (TElASN1ConstrainedTag)tagSeq1.GetField(i);
						fl = true;
						break;
					}
				}

				if (!fl)
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				// The [2] node must start with INTEGER, SET and SEQUENCE: the SET holds the
				// key-encryption parameters and the SEQUENCE holds the encrypted key data.
				if ((tagSeq1.Count < 3) || (!tagSeq1.GetField(0).CheckType(0x02, false)) || (!tagSeq1.GetField(1).CheckType(0x31, true)) || (!tagSeq1.GetField(2).CheckType(0x30, true)))
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				tagSeqPrKeys = (TElASN1ConstrainedTag)tagSeq1.GetField(1);
				tagEPrKeyDirData = (TElASN1ConstrainedTag)tagSeq1.GetField(2);

				// key derivation data applies. Assuming the key is encrypted with PBE
				if ((!tagSeqPrKeys.GetField(0).CheckType(0xA3, true)))
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				// Only the first element of the SET is read, and it must be a constructed [3].
				tagSeqPrKeys = (TElASN1ConstrainedTag)tagSeqPrKeys.GetField(0);
				// Exactly four fields are required: an INTEGER, the [0] key-derivation algorithm,
				// the SEQUENCE encryption algorithm and the OCTET STRING of wrapped key bytes kept
				// in encryptedPath.
				if ((tagSeqPrKeys.Count != 4) || !(tagSeqPrKeys.GetField(0).CheckType(0x02, false)) || (!tagSeqPrKeys.GetField(1).CheckType(0xA0, true)) || !tagSeqPrKeys.GetField(2).CheckType(0x30, true) || (!tagSeqPrKeys.GetField(3).CheckType(0x04, false)))
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				tagKeyDerivationAlgo = (TElASN1ConstrainedTag)tagSeqPrKeys.GetField(1);
				tagEncryptionAlgo = (TElASN1ConstrainedTag)tagSeqPrKeys.GetField(2);
				encryptedPath = ((TElASN1SimpleTag)tagSeqPrKeys.GetField(3)).Content;

				// Only PBKDF2 is accepted, and its parameters must be exactly a salt OCTET STRING
				// and an iteration INTEGER, with no further fields.
				if ((tagKeyDerivationAlgo.Count != 2) || (!tagKeyDerivationAlgo.GetField(0).CheckType(0x06, false)) || (!SBUtils.__Global.CompareContent(((TElASN1SimpleTag)tagKeyDerivationAlgo.GetField(0)).Content, SBConstants.__Global.SB_OID_PBKDF2)) || !tagKeyDerivationAlgo.GetField(1).CheckType(0x30, true))
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				tagKeyDerivationAlgo = (TElASN1ConstrainedTag)tagKeyDerivationAlgo.GetField(1);

				if ((tagKeyDerivationAlgo.Count != 2) || (!tagKeyDerivationAlgo.GetField(0).CheckType(0x04, false)) || (!tagKeyDerivationAlgo.GetField(1).CheckType(0x02, false)))
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				salt = ((TElASN1SimpleTag)tagKeyDerivationAlgo.GetField(0)).Content;
				derivationIterations = SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)tagKeyDerivationAlgo.GetField(1));

				// The key-encryption scheme must be the password key-wrap OID, and its inner
				// algorithm must be 3DES-CBC with the IV as an OCTET STRING.
				if ((tagEncryptionAlgo.Count != 2) || (!tagEncryptionAlgo.GetField(0).CheckType(0x06, false)) || (!SBUtils.__Global.CompareContent(((TElASN1SimpleTag)tagEncryptionAlgo.GetField(0)).Content, SBConstants.__Global.SB_OID_PWRI_KEK)) || (!tagEncryptionAlgo.GetField(1).CheckType(0x30, true) ))
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				tagEncryptionAlgo = (TElASN1ConstrainedTag)tagEncryptionAlgo.GetField(1);

				if ((tagEncryptionAlgo.Count != 2) || (!tagEncryptionAlgo.GetField(0).CheckType(0x06, false)) || (!SBUtils.__Global.CompareContent(((TElASN1SimpleTag)tagEncryptionAlgo.GetField(0)).Content, SBConstants.__Global.SB_OID_DES_EDE3_CBC)) || (!tagEncryptionAlgo.GetField(1).CheckType(0x04, false) ))
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				iv = ((TElASN1SimpleTag)tagEncryptionAlgo.GetField(1)).Content;

				// Exactly three fields are required: the data content-type OID, a SEQUENCE naming
				// the content cipher and its IV, and a primitive [0] (0x80) whose bytes are the
				// encrypted key stream stored in derivationIV.
				if ((tagEPrKeyDirData.Count != 3) || (!tagEPrKeyDirData.GetField(0).CheckType(0x06, false)) || (!SBUtils.__Global.CompareContent(((TElASN1SimpleTag)tagEPrKeyDirData.GetField(0)).Content, SBConstants.__Global.SB_OID_DATA)) || !tagEPrKeyDirData.GetField(1).CheckType(0x30, true)||(!tagEPrKeyDirData.GetField(2).CheckType(0x80, false)))
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				derivationIV = ((TElASN1SimpleTag)tagEPrKeyDirData.GetField(2)).Content;

				tagEPrKeyDirData = (TElASN1ConstrainedTag)tagEPrKeyDirData.GetField(1);

				// The content cipher must also be 3DES-CBC. Its OCTET STRING is kept in
				// encryptedPrivateKey and later serves as the IV for the content decryption.
				if ((tagEPrKeyDirData.Count != 2) || (!tagEPrKeyDirData.GetField(0).CheckType(0x06, false)) || (!SBUtils.__Global.CompareContent(((TElASN1SimpleTag)tagEPrKeyDirData.GetField(0)).Content, SBConstants.__Global.SB_OID_DES_EDE3_CBC)) || (!tagEPrKeyDirData.GetField(1).CheckType(0x04, false)))
					throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

				encryptedPrivateKey = ((TElASN1SimpleTag)tagEPrKeyDirData.GetField(1)).Content;
			}
			finally
			{
				object tagObj = rTag;
				SBUtils.__Global.FreeAndNil(ref tagObj);
				rTag = (TElASN1ConstrainedTag)tagObj;
			}

			if ((encryptedPath == null) || (encryptedPath.Length < 4 * 8) || (encryptedPath.Length % 8 != 0) ||
				(iv == null) || (iv.Length != 8) ||
				(encryptedPrivateKey == null) || (encryptedPrivateKey.Length != 8) ||
				(derivationIV == null) || (derivationIV.Length < 8) || (derivationIV.Length % 8 != 0))
				throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");

			// first generate the 3DES key
			GenerateDES3PBKDF2Key(Password, salt, derivationIterations, 24, ref des3Key);

			// decrypt the last block using the preceding block as IV, then the remaining blocks
			SBUtils.__Global.SetLength(ref PBKDF2HAL, 8);
			SBUtils.__Global.SetLength(ref resultIV, 8);
			SBUtils.__Global.SetLength(ref decryptedPath, 8);
			SBUtils.__Global.SetLength(ref unwrapBuffer, encryptedPath == null ? 0 : encryptedPath.Length);

			// For a 40-byte encryptedPath, PBKDF2HAL gets bytes 24–31 and resultIV gets bytes
			// 32–39.
			SBUtils.__Global.SBMove(encryptedPath, (int)(((encryptedPath == null ? 0 : encryptedPath.Length) - (2 * 8))), PBKDF2HAL, 0, 8);
			SBUtils.__Global.SBMove(encryptedPath, (int)(((encryptedPath == null ? 0 : encryptedPath.Length) - 8)), resultIV, 0, 8);

			BlockDecrypt(des3Key, PBKDF2HAL, resultIV, 0, 8, ref decryptedPath, 0, false);
			// The first n-8 bytes (32 of 40 in the example) are decrypted with the just-recovered
			// last block as IV, which is the first pass of the two-pass unwrap.
			BlockDecrypt(des3Key, decryptedPath, encryptedPath, 0, (int) ((encryptedPath == null ? 0 : encryptedPath.Length) -8) , ref unwrapBuffer, 0, false);

			// The recovered last block replaces the still-encrypted tail, so unwrapBuffer holds a
			// full n-byte intermediate that the next call decrypts again with the real IV.
			SBUtils.__Global.SBMove(decryptedPath, 0, unwrapBuffer, (int)((encryptedPath == null ? 0 : encryptedPath.Length)) - 8, 8);
			// Overwrites encryptedPath with the unwrapped plaintext. Its first byte must then
			// equal 24, the content-key length, and at least 28 bytes (1 length, 3 check, 24 key)
			// must be present, otherwise the password is taken to be wrong.
			BlockDecrypt(des3Key, iv, unwrapBuffer, 0, (int) (unwrapBuffer == null ? 0 : unwrapBuffer.Length), ref encryptedPath, 0, false);

			// now, finally
			// checking if derivation was successful
			if ((encryptedPath == null) || (encryptedPath.Length < 28) || (encryptedPath[0] != 24))
				throw new EElX509Error(20482, "Invalid password");

			// OR-ing each of bytes 1–3 with its partner among bytes 4–6 must give 0xFF, so 0x5A
			// with 0xA5 passes. A failure here, after a correct length byte, is reported as a
			// missing key rather than a wrong password.
			if ((encryptedPath[1] | encryptedPath[4]) != 0xFF ||
				(encryptedPath[2] | encryptedPath[5]) != 0xFF ||
				(encryptedPath[3] | encryptedPath[6]) != 0xFF)
				throw new EElX509Error(20485, "No private key found");

			// salt is reused as the 24-byte content key, taken from bytes 4–27 of the unwrapped
			// data just after the length and check bytes.
			SBUtils.__Global.SetLength(ref salt, 24);
			SBUtils.__Global.SBMove(encryptedPath, 4, salt, 0, 24);

			// finally, decrypt the key material
			SBUtils.__Global.SetLength(ref path, derivationIV == null ? 0 : derivationIV.Length);
			// The final argument is true here, unlike in the unwrap calls. The return value is
			// taken as the plaintext length, and a negative value or one longer than path is
			// rejected before path is cut to it.
			i = BlockDecrypt(salt, encryptedPrivateKey, derivationIV, 0, (int) (derivationIV == null ? 0 : derivationIV.Length), ref path, 0, true);
			if ((i < 0) || (i > (path == null ? 0 : path.Length)))
				throw new EElX509Error(20485, "No private key found");
			SBUtils.__Global.SetLength(ref path, i);
			// now we should have EPrKeyDirData.KeyStream
			rTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// read what we have in the tag
				if (!rTag.LoadFromBuffer(path))
					throw new EElX509Error(20485, "No private key found");

				// The decrypted stream must be a single SEQUENCE of exactly five primitive fields.
				// Only the first two are used, as the private modulus and the private exponent.
				if ((rTag.Count != 1) || (!rTag.GetField(0).CheckType(0x30, true)))
					throw new EElX509Error(20485, "No private key found");

				tagSeq1 = (TElASN1ConstrainedTag)rTag.GetField(0);

				if ((tagSeq1.Count != 5) || tagSeq1.GetField(0).IsConstrained || tagSeq1.GetField(1).IsConstrained || tagSeq1.GetField(2).IsConstrained || tagSeq1.GetField(3).IsConstrained || tagSeq1.GetField(4).IsConstrained)
					throw new EElX509Error(20485, "No private key found");

				privateModulus = ((TElASN1SimpleTag)tagSeq1.GetField(0)).Content;
				privateExponent = ((TElASN1SimpleTag)tagSeq1.GetField(1)).Content;
			}
			finally
			{
				object tagObj = rTag;
				SBUtils.__Global.FreeAndNil(ref tagObj);
				rTag = (TElASN1ConstrainedTag)tagObj;
			}

			// last check, for both: the key material must be assigned
			publicModulus = ((TElRSAKeyMaterial)(FKeyMaterial)).PublicModulus;
			publicExponent = ((TElRSAKeyMaterial)(FKeyMaterial)).PublicExponent;

			if ((privateModulus == null || privateModulus.Length == 0) || (privateExponent == null || privateExponent.Length == 0))
				throw new EElX509Error(20485, "No private key found");

			// Missing public values mean FKeyMaterial holds no usable RSA public key, and this is
			// reported with a different error from a missing private key.
			if (publicModulus == null || publicModulus.Length == 0 || publicExponent == null || publicExponent.Length == 0)
				throw new EElX509Error(20495, "Invalid key material");

			// EncodePrivateKey is called twice: first with privateKeySize 0 to learn the needed
			// size, then, after privateBytes is sized to it, to write the encoding. Both calls
			// pass publicExponent again with length 0 as the third component.
			privateKeySize = 0;

			// Encode private key
			((TElRSAKeyMaterial)(FKeyMaterial)).EncodePrivateKey(publicModulus, 0, (publicModulus == null ? 0 : publicModulus.Length), publicExponent, 0, (publicExponent == null ? 0 : publicExponent.Length), publicExponent, 0, 0, privateModulus, 0, (privateModulus == null ? 0 : privateModulus.Length), privateExponent, 0, (privateExponent == null ? 0 : privateExponent.Length), ref privateBytes, 0, ref privateKeySize);
			SBUtils.__Global.SetLength(ref privateBytes, privateKeySize);
			((TElRSAKeyMaterial)(FKeyMaterial)).EncodePrivateKey(publicModulus, 0, (publicModulus == null ? 0 : publicModulus.Length), publicExponent, 0, (publicExponent == null ? 0 : publicExponent.Length), publicExponent, 0, 0, privateModulus, 0, (privateModulus == null ? 0 : privateModulus.Length), privateExponent, 0, (privateExponent == null ? 0 : privateExponent.Length), ref privateBytes, 0, ref privateKeySize);

			// Loading the encoding replaces the key in FKeyMaterial. Afterwards a private key must
			// exist and the material must report itself valid, otherwise the load counts as
			// failed.
			LoadKeyFromBuffer(privateBytes, 0, privateKeySize);
			if (!(PrivateKeyExists && FKeyMaterial.Valid))
				throw new EElX509Error(20485, "No private key found");
		}

		/// <summary>
		/// Copies the first FAllSize bytes of FPData into a new array and always returns true.
		/// </summary>
		public bool SaveToBuffer(out byte[] Buffer)
		{
			bool result;
			Buffer = null;
			SBUtils.__Global.SetLength(ref Buffer, FAllSize);
			SBUtils.__Global.SBMove(FPData, 0, Buffer, 0, FAllSize);
			result = true;
			return result;
		}
	}
}
