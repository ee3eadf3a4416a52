/*
 * Reads and writes a flags word, an encryption header and a trailing Unicode string, in that
 * order. Unlike the length-prefixed variant, the header is loaded through its unbounded overload,
 * so a provider name is always read from the stream.
 */
using SBOfficeCommon;
namespace SBOfficeBinaryCore
{
	using System.IO;
	
	public class TElOfficeEncryptionInfoV3 : TElOfficeBinaryObject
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
		public string EncryptionInfo
		{
			get
			{
				return FEncryptionInfo;
			}
			
			set
			{
				FEncryptionInfo = value;
			}
		}
		
		private uint FEncryptionHeaderFlags;
		
		private TElOfficeEncryptionHeader FEncryptionHeader;
		
		private string FEncryptionInfo;
		
		public TElOfficeEncryptionInfoV3() : base()
		{
			FEncryptionHeader = new TElOfficeEncryptionHeader();
			SBUtils.Unit.SetLength(ref FEncryptionInfo, 0);
			FEncryptionHeaderFlags = 0;
		}
		
		public override void  Destroy()
		{
			// The header goes through an object temporary because FreeAndNil takes its argument by
			// object reference; the info string is released afterwards.
			object tmpObject = FEncryptionHeader;
			SBUtils.Unit.FreeAndNil(ref tmpObject);
			FEncryptionHeader = (TElOfficeEncryptionHeader) tmpObject;
			SBUtils.Unit.ReleaseString(ref FEncryptionInfo);
			base.Destroy();
		}
		
		public override void  LoadFromStream(Stream Stream)
		{
			if (Stream == null)
				throw new EElOfficeReadError(733956, "No Stream Available");
			
			FEncryptionHeaderFlags = ReadUInt32(Stream);
			FEncryptionHeader.LoadFromStream(Stream);
			// The string follows the header's provider name directly, with no size field between
			// them.
			FEncryptionInfo = ReadUnicodeString(Stream);
		}

		public override void  SaveToStream(Stream Stream)
		{
			if (Stream == null)
				throw new EElOfficeWriteError(733956, "No Stream Available");
			
			GetBytes32(Stream, FEncryptionHeaderFlags);
			FEncryptionHeader.SaveToStream(Stream);
			WriteUnicodeString(Stream, FEncryptionInfo);
		}
	}
}
