/*
 * Reads and writes one 32-bit unsigned Length value and nothing else. Loading consumes only that
 * word, so any bytes the length might describe stay in the stream for the caller.
 */
using SBOfficeCommon;
namespace SBOfficeBinaryCore
{
	using System.IO;
	
	public class TElOfficeExtensibilityHeader:TElOfficeBinaryObject
	{
		public uint Length
		{
			get
			{
				return FLength;
			}
			
			set
			{
				FLength = value;
			}
		}
		
		private uint FLength;
		
		public override void  LoadFromStream(Stream Stream)
		{
			if (Stream == null)
				throw new EElOfficeReadError(733956, "No Stream Available");
			
			FLength = ReadUInt32(Stream);
		}
		
		public override void  SaveToStream(Stream Stream)
		{
			if (Stream == null)
				throw new EElOfficeWriteError(733956, "No Stream Available");
			
			GetBytes32(Stream, FLength);
		}
	}
}
