/*
 * Holds a salt, an encrypted verifier and its encrypted hash. Each is read as exactly 16 bytes, in
 * that order, and written back in the same order. The property setters store clones, so callers
 * keep their own arrays, and later changes to those arrays don't reach this object.
 */
using SBOfficeCommon;
namespace SBOfficeBinaryCore
{
	using System.IO;
	
	public class TElOfficeEncryptionInfoV1 : TElOfficeBinaryObject
	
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

		private byte[] FSalt;
		
		private byte[] FEncryptedVerifier;

		private byte[] FEncryptedVerifierHash;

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
		
		public TElOfficeEncryptionInfoV1() : base()
		{
			SBUtils.Unit.SetLength(ref FSalt, 0);
			SBUtils.Unit.SetLength(ref FEncryptedVerifier, 0);
			SBUtils.Unit.SetLength(ref FEncryptedVerifierHash, 0);
		}
		
		public override void  Destroy()
		{
			SBUtils.Unit.ReleaseArray(ref FSalt);
			SBUtils.Unit.ReleaseArray(ref FEncryptedVerifier);
			SBUtils.Unit.ReleaseArray(ref FEncryptedVerifierHash);
			base.Destroy();
		}
		
		/// <summary>
		/// A stream with fewer than 48 bytes left, say 40, fills the salt and verifier and then
		/// throws on the hash read, with the first two fields already replaced.
		/// </summary>
		public override void  LoadFromStream(Stream Stream)
		{
			if (Stream == null)
				throw new EElOfficeReadError(733956, "No Stream Available");
			
			SBUtils.Unit.SetLength(ref FSalt, 16);
			if (Stream.Read(FSalt, 0, 16) != 16)
				throw new EElOfficeReadError(733954, "Failed to read value");
			
			SBUtils.Unit.SetLength(ref FEncryptedVerifier, 16);
			if (Stream.Read(FEncryptedVerifier, 0, 16) != 16)
				throw new EElOfficeReadError(733954, "Failed to read value");
			
			SBUtils.Unit.SetLength(ref FEncryptedVerifierHash, 16);
			if (Stream.Read(FEncryptedVerifierHash, 0, 16) != 16)
				throw new EElOfficeReadError(733954, "Failed to read value");
		}
		
		public override void  SaveToStream(Stream Stream)
		{
			if (Stream == null)
				throw new EElOfficeWriteError(733956, "No Stream Available");

			// Arrays are written at their current length with no length prefix, so a later load
			// lines up only when each array is 16 bytes.
			Stream.Write(FSalt, 0, (FSalt == null)?0:FSalt.Length);
			Stream.Write(FEncryptedVerifier, 0, (FEncryptedVerifier == null)?0:FEncryptedVerifier.Length);
			Stream.Write(FEncryptedVerifierHash, 0, (FEncryptedVerifierHash == null)?0:FEncryptedVerifierHash.Length);
		}
	}
}
