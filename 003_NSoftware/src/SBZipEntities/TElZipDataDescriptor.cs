/*
 * Reads and writes a ZIP data descriptor: a CRC-32 plus compressed and original sizes. The sizes
 * are 4 bytes each, or 8 bytes when FZip64Used is set. The record may optionally start with a
 * 4-byte signature. When reading, Load asks for 12 or 20 bytes. DataAvailable checks whether the
 * first four bytes are the signature. If they are, it strips them, records that fact in
 * FWriteSignature and waits for the rest. BodyLoaded then decodes the fields. FWriteSignature also
 * decides whether Save writes the signature, so a loaded descriptor is written back in the same
 * form it was read.
 */
namespace SBZipEntities
{
    using SBZipUtils;
	using SBZIPExtraDataRoutines;


	/// <summary>
	/// TElZipEntity descendant class representing a data descriptor preceding the actual data in the archive.
	/// </summary>
	public class TElZipDataDescriptor : TElZipEntity
	{
		protected uint FCRC32; // uint32;
		protected ulong FCompressedSize; // uint64;
		protected ulong FOriginalSize; // uint64;
		/// <summary>
		/// After a read, this is true only if the signature was found. During Save it decides
		/// whether the 4 signature bytes come first.
		/// </summary>
		protected bool FWriteSignature;
		/// <summary>
		/// For example, Zip64 with a signature gives 4 + 20 = 24 bytes, while the plain form
		/// without a signature gives 12.
		/// </summary>
		protected override uint GetBodySize()
		{
			uint Result = 0;
			if (FWriteSignature)
				Result = Result + 4;
			if (FZip64Used)
				Result = Result + 20;
			else
				Result = Result + 12;
			return Result;
		}
		protected override void BodyLoaded()
		{
			// Offsets do not include the signature, because DataAvailable has already shifted it
			// out of the spool.
			FCRC32 = SBZipUtils.Unit.BufferToUINT32( FInputSpool, 0 );
			if (!FZip64Used)
			{
				// In the 32-bit layout, the sizes sit at offsets 4 and 8 and are widened to ulong.
				FCompressedSize = SBZipUtils.Unit.BufferToUINT32( FInputSpool, 4 );
                FOriginalSize = SBZipUtils.Unit.BufferToUINT32(FInputSpool, 8);
			}
			else
			{
				FCompressedSize = SBZipUtils.Unit.BufferToUINT64( FInputSpool, 4 );
				FOriginalSize = SBZipUtils.Unit.BufferToUINT64( FInputSpool, 12 );
			}
			base.BodyLoaded();
		}
		public TElZipDataDescriptor() : base()
		{
			FWriteSignature = false;
		}
		public override void Assign(TElZipEntity Source)
		{
			base.Assign( Source );
			if (!(Source is TElZipDataDescriptor))
				throw new EElZipError( "Invalid type cast" );
			FCRC32 = ((TElZipDataDescriptor)(Source)).FCRC32;
			FCompressedSize = ((TElZipDataDescriptor)(Source)).FCompressedSize;
			FOriginalSize = ((TElZipDataDescriptor)(Source)).FOriginalSize;
			FWriteSignature = ((TElZipDataDescriptor)(Source)).FWriteSignature;
		}
		public override void AssignTo(TElZipEntity Dest)
		{
			if (!(Dest is TElZipDataDescriptor))
				throw new EElZipError( "Invalid type cast" );
			((TElZipDataDescriptor)(Dest)).Assign( this );
		}
		public override void Load(object UserData)
		{
			base.Load( UserData );
			// This is reset so that a reused object detects the signature again for each read.
			FWriteSignature = false;
			if (FZip64Used)
				FBytesNeeded = 20;
			else
				FBytesNeeded = 12;
		}
		public override void Save(object UserData)
		{
			int PTR;
            if (FWriteSignature)
            {
                // PTR is where the CRC begins: 4 bytes after the signature, or 0 without it.
                PTR = 4;
                SBUtils.Unit.SetLength(ref FInputSpool, 4);
                SBZipUtils.Unit.UINT32ToBuffer(ref FInputSpool, 0, 0x08074B50);
            }
            else
				PTR = 0;
			if (FZip64Used)
			{
				SBUtils.Unit.SetLength( ref FInputSpool, PTR + 20 );
				SBZipUtils.Unit.UINT32ToBuffer( ref FInputSpool, PTR, FCRC32 );
				SBZipUtils.Unit.UINT64ToBuffer( ref FInputSpool, PTR + 4, FCompressedSize );
				SBZipUtils.Unit.UINT64ToBuffer( ref FInputSpool, PTR + 12, FOriginalSize );
			}
			else
			{
				SBUtils.Unit.SetLength( ref FInputSpool, PTR + 12 );
				SBZipUtils.Unit.UINT32ToBuffer( ref FInputSpool, PTR, FCRC32 );
				// The casts keep only the low 32 bits of each size in the non-Zip64 layout.
				SBZipUtils.Unit.UINT32ToBuffer( ref FInputSpool, PTR + 4, (uint)FCompressedSize );
				SBZipUtils.Unit.UINT32ToBuffer( ref FInputSpool, PTR + 8, (uint)FOriginalSize );
			}
			DoWrite( FInputSpool, 0, FInputSpool != null ? FInputSpool.Length : 0 );
			SBUtils.Unit.SetLength( ref FInputSpool, 0 );
		}
		public override void DataAvailable()
		{
			base.DataAvailable();
			if (FDataInSpool == FBytesNeeded)
			{
				// The signature check runs only until a signature has been found, so it does not
				// repeat on the body once the signature is stripped.
				if (!FWriteSignature && (FZip64Used && FBytesNeeded == 20 || !FZip64Used && FBytesNeeded == 12))
				{
					// Example without Zip64: 12 bytes are buffered and the first 4 match. The
					// remaining 8 bytes move down, FDataInSpool becomes 8, and the method returns.
					// The next call that brings the spool back to 12 bytes finds FWriteSignature
					// true and goes straight to BodyLoaded.
					uint SIG = SBZipUtils.Unit.BufferToUINT32( FInputSpool, 0 );
					FWriteSignature = SIG == 0x08074B50;
					if (FWriteSignature)
					{
						SBUtils.Unit.SBMove( FInputSpool, 4, FInputSpool, 0, (int)(FDataInSpool - 4) );
						FDataInSpool = FDataInSpool - 4;
						return;
					}
				}
				// When this is reached without a signature, the first four bytes are taken as the
				// CRC.
				BodyLoaded();
			}
		}
		public uint CRC32
		{
			get
			{
				uint result;
				result = FCRC32;
				return result;
			}
			set
			{
				FCRC32 = value;
			}
		}
		public ulong CompressedSize
		{
			get
			{
				ulong result;
				result = FCompressedSize;
				return result;
			}
			set
			{
				FCompressedSize = value;
			}
		}
		public ulong OriginalSize
		{
			get
			{
				ulong result;
				result = FOriginalSize;
				return result;
			}
			set
			{
				FOriginalSize = value;
			}
		}
		public bool WriteSignature
		{
			get
			{
				bool result;
				result = FWriteSignature;
				return result;
			}
			set
			{
				FWriteSignature = value;
			}
		}
	}

}
