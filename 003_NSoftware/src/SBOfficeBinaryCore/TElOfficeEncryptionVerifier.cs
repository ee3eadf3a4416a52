/*
 * Reads and writes a verifier made of a salt-size word, the salt, a 16-byte encrypted verifier, a
 * hash-size word and the encrypted hash. On load the salt must be 16 bytes. The length of the hash
 * read is not taken from the stored hash-size word. It comes from
 * ExpectedEncryptedVerifierHashSize, which a caller sets before loading, or, when that is zero or
 * negative, from all bytes left in the stream. Setters store clones of the arrays passed in.
 */
using SBOfficeCommon;
namespace SBOfficeBinaryCore
{
	using System.IO;
	
	public class TElOfficeEncryptionVerifier : TElOfficeBinaryObject
	{
		public byte[] Salt
		{
			get
			{
				return FSalt;
			}
			
			set
			{
				SetSalt(value);
			}
		}
		public byte[] EncryptedVerifier
		{
			get
			{
				return FEncryptedVerifier;
			}
			
			set
			{
				SetEncryptedVerifier(value);
			}
		}
		public uint VerifierHashSize
		{
			get
			{
				return FVerifierHashSize;
			}
			
			set
			{
				FVerifierHashSize = value;
			}
		}
		public byte[] EncryptedVerifierHash
		{
			get
			{
				return FEncryptedVerifierHash;
			}
			
			set
			{
				SetEncryptedVerifierHash(value);
			}
		}
		public int ExpectedEncryptedVerifierHashSize
		{
			get
			{
				return FExpectedEncryptedVerifierHashSize;
			}
			
			set
			{
				FExpectedEncryptedVerifierHashSize = value;
			}
		}
		
		private byte[] FSalt;
		
		private byte[] FEncryptedVerifier;
		
		private uint FVerifierHashSize;
		
		private byte[] FEncryptedVerifierHash;
		
		/// <summary>
		/// Zero, the constructor default, selects the read-to-end path in LoadFromStream.
		/// </summary>
		private int FExpectedEncryptedVerifierHashSize;
		
		private void  SetSalt(byte[] Value)
		{
			FSalt = SBUtils.Unit.CloneArray(Value);
		}
		
		private void  SetEncryptedVerifier(byte[] Value)
		{
			FEncryptedVerifier = SBUtils.Unit.CloneArray(Value);
		}
		
		private void  SetEncryptedVerifierHash(byte[] Value)
		{
			FEncryptedVerifierHash = SBUtils.Unit.CloneArray(Value);
		}
		
		public TElOfficeEncryptionVerifier() : base()
		{
			SBUtils.Unit.SetLength(ref FSalt, 0);
			SBUtils.Unit.SetLength(ref FEncryptedVerifier, 0);
			SBUtils.Unit.SetLength(ref FEncryptedVerifierHash, 0);
			FVerifierHashSize = 0;
			FExpectedEncryptedVerifierHashSize = 0;
		}
		
		public override void  Destroy()
		{
			SBUtils.Unit.ReleaseArray(ref FSalt);
			SBUtils.Unit.ReleaseArray(ref FEncryptedVerifier);
			SBUtils.Unit.ReleaseArray(ref FEncryptedVerifierHash);
			base.Destroy();
		}
		
		public override void  LoadFromStream(Stream Stream)
		{
			uint SaltSize;
			int EncryptedVerifierHashSize;
			
			if (Stream == null)
				throw new EElOfficeReadError(733956, "No Stream Available");
			
			SaltSize = ReadUInt32(Stream);
			
			if (SaltSize != 16)
				throw new EElOfficeReadError(733965, "Invalid EncryptionVerifier salt size");
			
			SBUtils.Unit.SetLength(ref FSalt, (int) SaltSize);
			if ((uint) Stream.Read(FSalt, 0, (int) SaltSize) != SaltSize)
				throw new EElOfficeReadError(733954, "Failed to read value");
			
			SBUtils.Unit.SetLength(ref FEncryptedVerifier, 16);
			if (Stream.Read(FEncryptedVerifier, 0, 16) != 16)
				throw new EElOfficeReadError(733954, "Failed to read value");

			// This value is stored and written back unchanged, but it does not size the hash read
			// below.
			FVerifierHashSize = ReadUInt32(Stream);
			
			EncryptedVerifierHashSize = FExpectedEncryptedVerifierHashSize;
			// Example: with the expected size at 0 and 32 bytes left after the hash-size word, the
			// hash array becomes 32 bytes and the stream ends at its end. With the expected size
			// set to 20, exactly 20 bytes are read, and anything after them stays unread.
			if (EncryptedVerifierHashSize <= 0)
				EncryptedVerifierHashSize = (int)(Stream.Length - Stream.Position);
			
			SBUtils.Unit.SetLength(ref FEncryptedVerifierHash, EncryptedVerifierHashSize);
			if (Stream.Read(FEncryptedVerifierHash, 0, FEncryptedVerifierHash.Length) != FEncryptedVerifierHash.Length)
				throw new EElOfficeReadError(733954, "Failed to read value");
		}
		
		public override void  SaveToStream(Stream Stream)
		{
			if (Stream == null)
				throw new EElOfficeWriteError(733956, "No Stream Available");
			
			// The salt size is written from the array's actual length, so a salt of any length
			// saves, while loading accepts only 16.
			GetBytes32(Stream, (uint) (((FSalt == null)?0:FSalt.Length))); // write salt size
			Stream.Write(FSalt, 0, (FSalt == null)?0:FSalt.Length);

			Stream.Write(FEncryptedVerifier, 0, (FEncryptedVerifier == null)?0:FEncryptedVerifier.Length);

			GetBytes32(Stream, FVerifierHashSize); 
			Stream.Write(FEncryptedVerifierHash, 0, (FEncryptedVerifierHash == null)?0:FEncryptedVerifierHash.Length);
		}
	}
}
