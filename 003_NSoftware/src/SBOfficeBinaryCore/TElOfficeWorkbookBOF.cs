/*
 * Reads a workbook begin record as a fixed sequence: four 16-bit fields (version, document type,
 * build, year), a 32-bit flags word, two single-byte version fields and a 16-bit reserved word
 * that is read and dropped. Writing is not supported, as SaveToStream always throws
 * EElOfficeWriteError.
 */
using SBOfficeCommon;
namespace SBOfficeBinaryCore
{
	using System;
	
	using System.IO;
	
	public class TElOfficeWorkbookBOF:TElOfficeBinaryObject
	{
		public ushort Version
		{
			get
			{
				return FVers;
			}
			
			set
			{
				FVers = value;
			}
		}
		public ushort DocumentType
		{
			get
			{
				return FDT;
			}
			
			set
			{
				FDT = value;
			}
		}
		public ushort RupBuild
		{
			get
			{
				return FRupBuild;
			}
			
			set
			{
				FRupBuild = value;
			}
		}
		public ushort RupYear
		{
			get
			{
				return FRupYear;
			}
			
			set
			{
				FRupYear = value;
			}
		}
		public uint Flags
		{
			get
			{
				return FFlags;
			}
			
			set
			{
				FFlags = value;
			}
		}
		public byte VersionLowestBiff
		{
			get
			{
				return FVerLowestBiff;
			}
			
			set
			{
				FVerLowestBiff = value;
			}
		}
		public byte VersionLastXLSaved
		{
			get
			{
				return FVerLastXLSaved;
			}
			
			set
			{
				FVerLastXLSaved = value;
			}
		}
		
		private ushort FVers;
		
		private ushort FDT;
		
		private ushort FRupBuild;
		
		private ushort FRupYear;
		
		private uint FFlags;
		
		private byte FVerLowestBiff;

		private byte FVerLastXLSaved;
		
		public override void  LoadFromStream(Stream Stream)
		{
			if (Stream == null)
				throw new EElOfficeReadError(733956, "No Stream Available");
			
			FVers = ReadUInt16(Stream);
			FDT = ReadUInt16(Stream);
			FRupBuild = ReadUInt16(Stream);
			FRupYear = ReadUInt16(Stream);
			FFlags = ReadUInt32(Stream);
			FVerLowestBiff = ReadUInt8(Stream);
			FVerLastXLSaved = ReadUInt8(Stream);
			// The reserved word is still read so the stream ends past the whole record rather than
			// two bytes short of it.
			ReadUInt16(Stream); // skip reserved
		}
		
		public override void  SaveToStream(Stream Stream)
		{
			throw new EElOfficeWriteError(733186, "Not implemented");
		}
	}
}
