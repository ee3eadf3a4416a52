/*
 * Reads and writes a Zip64 end of central directory locator, which holds a disk number, a 64-bit
 * offset and a total disk count. When reading, Load asks for 16 bytes. The base DataAvailable
 * fills FInputSpool, and once exactly 16 bytes are buffered, BodyLoaded decodes them. The read
 * path expects the spool to start at the disk number. Save writes a 4-byte signature first and
 * then the same 16-byte body. The spool doubles as the write buffer and is emptied again after
 * each write.
 */
namespace SBZipEntities
{
	using SBZipUtils;

	/// <summary>
	/// TElZipEntity descendant class representing a Zip64 End Of Central Directory Locator
	/// </summary>
	public class TElZip64EndOfCentralDirectoryLocator : TElZipEntity
	{
        
		protected uint FDiskNumber; // uint32;
		protected ulong FOffset; // uint64;
		protected uint FTotalDiskCount; // uint32;
		/// <summary>
		/// The body is 4 + 8 + 4 = 16 bytes. The signature is not counted.
		/// </summary>
		protected override uint GetBodySize()
		{
			uint Result = 16;
			return Result;
		}
		protected override void BodyLoaded()
		{
			// The fields sit at offsets 0, 4 and 12: disk number (4 bytes), offset (8 bytes) and
			// disk count (4 bytes).
			FDiskNumber = SBZipUtils.Unit.BufferToUINT32( FInputSpool, 0 );
			FOffset = SBZipUtils.Unit.BufferToUINT64( FInputSpool, 4 );
			FTotalDiskCount = SBZipUtils.Unit.BufferToUINT32( FInputSpool, 12 );
			base.BodyLoaded();
		}
		public TElZip64EndOfCentralDirectoryLocator() : base()
		{
		}
		/// <summary>
		/// base.Assign runs before the type check, so a mismatched source has already passed
		/// through the base copy when EElZipError is thrown.
		/// </summary>
		public override void Assign(TElZipEntity Source)
		{
			base.Assign( Source );
			if (!(Source is TElZip64EndOfCentralDirectoryLocator))
				throw new EElZipError( "Invalid type cast" );
			FDiskNumber = ((TElZip64EndOfCentralDirectoryLocator)(Source)).FDiskNumber;
			FOffset = ((TElZip64EndOfCentralDirectoryLocator)(Source)).FOffset;
			FTotalDiskCount = ((TElZip64EndOfCentralDirectoryLocator)(Source)).FTotalDiskCount;
		}
		public override void AssignTo(TElZipEntity Dest)
		{
			if (!(Dest is TElZip64EndOfCentralDirectoryLocator))
				throw new EElZipError( "Invalid type cast" );
			((TElZip64EndOfCentralDirectoryLocator)(Dest)).Assign( this );
		}
		public override void Load(object UserData)
		{
			base.Load( UserData );
			// This is set after base.Load, so it overrides any byte count the base class chose.
			FBytesNeeded = 16;
		}
		public override void Save(object UserData)
		{
			// 20 bytes = 4-byte signature + 16-byte body. The body fields are written 4 bytes
			// later than BodyLoaded reads them.
			SBUtils.Unit.SetLength( ref FInputSpool, 20 );
			SBZipUtils.Unit.UINT32ToBuffer( ref FInputSpool, 0, 0x07064B50 );
			SBZipUtils.Unit.UINT32ToBuffer( ref FInputSpool, 4, FDiskNumber );
			SBZipUtils.Unit.UINT64ToBuffer( ref FInputSpool, 8, FOffset );
			SBZipUtils.Unit.UINT32ToBuffer( ref FInputSpool, 16, FTotalDiskCount );
			DoWrite( FInputSpool, 0, FInputSpool != null ? FInputSpool.Length : 0 );
			// Truncating the spool to 0 leaves no written bytes in it that could be mistaken for
			// loaded data.
			SBUtils.Unit.SetLength( ref FInputSpool, 0 );
		}
		public override void DataAvailable()
		{
			base.DataAvailable();
			if (FDataInSpool == FBytesNeeded)
			{
				BodyLoaded();
			}
		}
		public uint DiskNumber
		{
			get
			{
				uint result;
				result = FDiskNumber;
				return result;
			}
			set
			{
				FDiskNumber = value;
			}
		}
		public ulong Offset
		{
			get
			{
				ulong result;
				result = FOffset;
				return result;
			}
			set
			{
				FOffset = value;
			}
		}
		public uint TotalDiskCount
		{
			get
			{
				uint result;
				result = FTotalDiskCount;
				return result;
			}
			set
			{
				FTotalDiskCount = value;
			}
		}
	}

}
