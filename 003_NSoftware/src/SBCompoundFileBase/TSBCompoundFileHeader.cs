/*
 * Holds the header fields of a compound file; both array fields start null, so Initialize must run
 * before they are filled, sizing Signature to 8 bytes and DIFAT to 109 entries, and Release passes
 * both arrays to ReleaseArray.
 */
using System;
using System.Runtime.InteropServices;

using SBUtils;

namespace SBCompoundFileBase
{
	/// <summary>
	/// Being a struct, a copy still shares the Signature and DIFAT arrays with the original.
	/// </summary>
	public struct TSBCompoundFileHeader
	{		
		public Byte[] Signature;
		public Guid CLSID;		
		public UInt16 MinorVersion;		
		public UInt16 MajorVersion;		
		public UInt16 ByteOrder;
		public UInt16 SectorShift;
		public UInt16 MiniSectorShift;	
		public UInt16 Reserved1;		
		public UInt32 Reserved2;		
		public UInt32 DirectorySectorsCount;		
		public UInt32 FATSectorsCount;		
		public UInt32 FirstDirectorySector;
		public UInt32 TransactionSignatureNumber;		
		public UInt32 MiniStreamCutoffSize;		
		public UInt32 FirstMiniFATSector;
		public UInt32 MiniFATSectorsCount;			
		public UInt32 FirstDIFATSector;		
		public UInt32 DIFATSectorsCount;
		public UInt32[] DIFAT;

		public void Initialize()
		{
			Signature = new Byte[8];
			DIFAT = new UInt32[109];
		}
		
		public void Release()
		{
			SBUtils.__Global.ReleaseArray(ref Signature);
			SBUtils.__Global.ReleaseArray(ref DIFAT);
		}
	}
}
