/*
 * Reads a 16-bit key followed by a 16-bit verification value and exposes both as properties.
 * Writing is not supported, as SaveToStream always throws EElOfficeWriteError.
 */
using SBOfficeCommon;
namespace SBOfficeBinaryCore
{
	using System.IO;
	
	public class TElOfficeXORObfuscation:TElOfficeBinaryObject
	{
		public ushort Key
		{
			get
			{
				return FKey;
			}
			
			set
			{
				FKey = value;
			}
		}
		public ushort VerificationBytes
		{
			get
			{
				return FVerificationBytes;
			}
			
			set
			{
				FVerificationBytes = value;
			}
		}
		
		private ushort FKey;
		
		private ushort FVerificationBytes;
		
		public override void  LoadFromStream(Stream Stream)
		{
			if (Stream == null)
				throw new EElOfficeReadError(733956, "No Stream Available");
			
			// The key comes first, so the two fields are read in stream order.
			FKey = ReadUInt16(Stream);
			FVerificationBytes = ReadUInt16(Stream);
		}
		
		public override void  SaveToStream(Stream Stream)
		{
			throw new EElOfficeWriteError(733186, "Not implemented");
		}
	}
}
