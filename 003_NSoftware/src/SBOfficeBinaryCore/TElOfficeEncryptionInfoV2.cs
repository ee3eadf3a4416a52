/*
 * Reads and writes an encryption info block made of a flags word, a length-prefixed encryption
 * header and a verifier. Loading passes the prefix to the header's length-checked overload. Saving
 * writes a zero placeholder, saves the header, then seeks back to patch in its real size, so the
 * output stream must support seeking.
 */
using SBOfficeCommon;
namespace SBOfficeBinaryCore
{
	using System.IO;
	
	public class TElOfficeEncryptionInfoV2 : TElOfficeBinaryObject
	{
		public uint EncryptionHeaderFlags
		{
			get
			{
				return FEncryptionHeaderFlags;
			}
			
			set
			{
				FEncryptionHeaderFlags = value;
			}
		}
		public TElOfficeEncryptionHeader EncryptionHeader
		{
			get
			{
				return FEncryptionHeader;
			}
			
			set
			{
				FEncryptionHeader = value;
			}
		}
		public TElOfficeEncryptionVerifier EncryptionVerifier
		{
			get
			{
				return FEncryptionVerifier;
			}
			
			set
			{
				FEncryptionVerifier = value;
			}
		}
		
		private TElOfficeEncryptionHeader FEncryptionHeader;
		
		private TElOfficeEncryptionVerifier FEncryptionVerifier;

		private uint FEncryptionHeaderFlags;

		public TElOfficeEncryptionInfoV2() : base()
		{
			FEncryptionHeader = new TElOfficeEncryptionHeader();
			FEncryptionVerifier = new TElOfficeEncryptionVerifier();
			FEncryptionHeaderFlags = 0;
		}
		
		public override void  Destroy()
		{
			// FreeAndNil takes an object by reference, and C# won't bind a typed field to an
			// object ref parameter, so the field goes through a temporary and is cast back.
			object tmpObject = FEncryptionHeader;
			SBUtils.Unit.FreeAndNil(ref tmpObject);
			FEncryptionHeader = (TElOfficeEncryptionHeader) tmpObject;
			tmpObject = FEncryptionVerifier;
			SBUtils.Unit.FreeAndNil(ref tmpObject);
			FEncryptionVerifier = (TElOfficeEncryptionVerifier) tmpObject;
			base.Destroy();
		}
		
		public override void  LoadFromStream(Stream Stream)
		{
			if (Stream == null)
				throw new EElOfficeReadError(733956, "No Stream Available");
			
			FEncryptionHeaderFlags = ReadUInt32(Stream);
			// The size prefix is read as an argument before the header starts parsing, which keeps
			// the stream order right.
			FEncryptionHeader.LoadFromStream(Stream, ReadUInt32(Stream));
			FEncryptionVerifier.LoadFromStream(Stream);
		}
		
		public override void  SaveToStream(Stream Stream)
		{
			long EncryptionHeaderPos;

			long EncryptionHeaderSize;

			if (Stream == null)
				throw new EElOfficeWriteError(733956, "No Stream Available");
			
			GetBytes32(Stream, FEncryptionHeaderFlags);
			// skip encryption header size
			GetBytes32(Stream, 0);
			EncryptionHeaderPos = Stream.Position;

			FEncryptionHeader.SaveToStream(Stream);
			EncryptionHeaderSize = Stream.Position - EncryptionHeaderPos;
			// Example: the header starts at 8 and writes 60 bytes, so the stream is at 68 and the
			// size is 60. The patch goes to position 4, and the 4-byte write leaves the position
			// at 8. Adding the size then returns to 68.
			Stream.Position = EncryptionHeaderPos - 4;
			GetBytes32(Stream, (uint) EncryptionHeaderSize);

			Stream.Position = Stream.Position + (long) EncryptionHeaderSize;
			FEncryptionVerifier.SaveToStream(Stream);
		}
	}
}
