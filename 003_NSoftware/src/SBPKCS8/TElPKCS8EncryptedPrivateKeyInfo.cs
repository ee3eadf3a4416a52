/*
 * Holds an EncryptedPrivateKeyInfo structure: an algorithm identifier with its parameters, plus
 * the encrypted key bytes. LoadFromBuffer parses ASN.1 bytes into a tree and checks for a single
 * top-level SEQUENCE. It then hands that SEQUENCE to LoadFromTag, which splits it into the three
 * byte-array fields, and SaveToTag rebuilds the same shape for SaveToBuffer and SaveToStream.
 * Saving follows a two-call size protocol: a Count that is too small is answered with the required
 * size. TElPKCS8PrivateKey does the actual decryption and reads and writes these fields directly.
 */
using System;

using SBASN1;
using SBASN1Tree;
using SBPKCS7Utils;

using SBUtils;
using SBBaseClasses;
using System.IO;
using static SBUtils.__Global;
using static SBASN1.__Global;
using static SBASN1Tree.__Global;
using static SBPKCS8.__Global;

namespace SBPKCS8
{
	public class TElPKCS8EncryptedPrivateKeyInfo : TSBDisposableBase
	{
		/// <summary>
		/// OID bytes of the encryption scheme. ProcessAlgorithmIdentifier fills them on load, and
		/// SaveAlgorithmIdentifier writes them back on save.
		/// </summary>
		protected internal byte[] FEncryptionAlgorithm;
		protected internal byte[] FEncryptionAlgorithmParams;
		protected internal byte[] FEncryptedData;
		
		
		protected internal void SetEncryptionAlgorithm(byte[] V)
		{
			FEncryptionAlgorithm = CloneArray(V);
		}
		
		protected internal void SetEncryptionAlgorithmParams(byte[] V)
		{
			FEncryptionAlgorithmParams = CloneArray(V);
		}
		
		protected internal void SetEncryptedData(byte[] V)
		{
			FEncryptedData = CloneArray(V);
		}
		
		public override void Destroy()
		{
			// Releases the three field arrays first, then lets the base class finish disposal.
			ReleaseArrays(ref FEncryptionAlgorithm, 
				ref FEncryptionAlgorithmParams, 
				ref FEncryptedData);
			
			base.Destroy();
		}
		
		public int LoadFromBuffer(byte[] Buffer, int StartIndex, int Count)
		{
			int Result;
			var Tag = TElASN1ConstrainedTag.CreateInstance();
			TElASN1ConstrainedTag SubTag;
			try
			{
				if (!Tag.LoadFromBuffer(Buffer, StartIndex, Count))
				{
					Result = SB_PKCS8_ERROR_INVALID_ASN_DATA;
					return Result;
				}
				// From here on, every structural failure reports INVALID_FORMAT, as opposed to
				// INVALID_ASN_DATA for bytes that do not parse at all.
				Result = SB_PKCS8_ERROR_INVALID_FORMAT;
				if (Tag.Count != 1)
					return Result;
				if (!Tag.GetField(0).IsConstrained || Tag.GetField(0).TagId != SB_ASN1_SEQUENCE)
					return Result;
				SubTag = (TElASN1ConstrainedTag)Tag.GetField(0);
				Result = LoadFromTag(SubTag);
			}
			finally
			{
				// The tree is freed on every exit path, including the early returns inside try.
				object TagObject = Tag;
				FreeAndNil(ref TagObject);
				Tag = null;
			}
			return Result;
		}
		
		public bool SaveToBuffer(byte[] Buffer, int StartIndex, ref int Count)
		{
			bool Result;
			TElASN1ConstrainedTag Tag;
			byte[] B = null;
			int DataSize;
			Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				SaveToTag(Tag);
				DataSize = 0;
				// The first pass, with an empty buffer and DataSize 0, is used to learn the
				// encoded length in DataSize, which is then compared with the caller's Count.
				Tag.SaveToBuffer(ref B, ref DataSize);
				if (DataSize > Count)
					Result = false;
				else
				{
					SetLength(ref B, DataSize);
					Tag.SaveToBuffer(ref B, ref DataSize);
					SBMove(B, 0, Buffer, StartIndex, DataSize);
					Result = true;
				}
				ReleaseArray(ref B);
				// Count is set to the needed size on both outcomes. For example, a 120-byte
				// encoding with Count 0 returns false and sets Count to 120, so the caller can
				// allocate 120 bytes and call again.
				Count = DataSize;
			}
			finally
			{
				object TagObject = Tag;
				FreeAndNil(ref TagObject);
				Tag = null;
			}
			return Result;
		}
		
		public int LoadFromStream(System.IO.Stream Stream, int Count = 0)
		{
			int Result;
			byte[] Buf = null;
			
			if (Count == 0)
				Count = (int)(Stream.Length - Stream.Position);
			SetLength(ref Buf, Count);
			if (Count > 0)
			{
				Stream.Read(Buf, 0, Count);
				Result = LoadFromBuffer(Buf, 0, Count);
				ReleaseArray(ref Buf);
			}
			else
				Result = SB_PKCS8_ERROR_INVALID_FORMAT;
			return Result;
		}
		
		public bool SaveToStream(System.IO.Stream Stream)
		{
			bool Result;
			byte[] Buf = null;
			int Count = 0;
			
			// This first call, with a null buffer, is expected to fail; it only fills Count with
			// the required size.
			SaveToBuffer(Buf, 0, ref Count);
			SetLength(ref Buf, Count);
			Result = SaveToBuffer(Buf, 0, ref Count);
			if (!Result)
				return Result;
			Stream.Write(Buf, 0, Count);
			ReleaseArray(ref Buf);
			return Result;
		}
		
		/// <summary>
		/// Returns the algorithm used for private key encryption.</summary>
		public byte[] EncryptionAlgorithm
		{ 
				get { return FEncryptionAlgorithm; }
				set { SetEncryptionAlgorithm(value); }
		}
		
		public byte[] EncryptionAlgorithmParams
		{ 
				get { return FEncryptionAlgorithmParams; }
				set { SetEncryptionAlgorithmParams(value); }
		}
		
		/// <summary>
		/// <para>This contains the encrypted private key data.</para></summary>
		public byte[] EncryptedData
		{ 
				get { return FEncryptedData; }
				set { SetEncryptedData(value); }
		}
		
		public int LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			int Result;
			
			Result = SB_PKCS8_ERROR_INVALID_FORMAT;
			// Requires exactly two children: a constructed SEQUENCE holding the algorithm
			// identifier, and a primitive OCTET STRING holding the ciphertext.
			if (Tag.Count != 2 || 
				!Tag.GetField(0).IsConstrained || 
				Tag.GetField(1).IsConstrained || 
				Tag.GetField(0).TagId != SB_ASN1_SEQUENCE || 
				Tag.GetField(1).TagId != SB_ASN1_OCTETSTRING)
				return Result;
			// A nonzero code from the identifier parser is returned as it is.
			Result = SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(Tag.GetField(0), ref FEncryptionAlgorithm, ref FEncryptionAlgorithmParams, false);
			if (Result != 0)
				return Result;
			FEncryptedData = ((SBASN1Tree.TElASN1SimpleTag)Tag.GetField(1)).Content;
			Result = SB_PKCS8_ERROR_OK;
			return Result;
		}
		
		public bool SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			bool Result = false;
			
			/*
					EncryptedPrivateKeyInfo ::= SEQUENCE {
					encryptionAlgorithm EncryptionAlgorithmIdentifier,
					encryptedData EncryptedData 
					}
					
					EncryptionAlgorithmIdentifier ::= AlgorithmIdentifier
					
					EncryptedData ::= OCTET STRING
			*/
			Tag.TagId = SB_ASN1_SEQUENCE;
			var subTag = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
			// Algorithm identifier
			SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(subTag, FEncryptionAlgorithm, FEncryptionAlgorithmParams, 0, true);
			var dataTag = (SBASN1Tree.TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			dataTag.TagId = SB_ASN1_OCTETSTRING;
			dataTag.Content = FEncryptedData;
			Result = true;
		
			return Result;
		}
	}
}
