/*
 * Reads and writes a single UTF-8 string held in ID_String. Nothing precedes or follows the string
 * in this layout, so after loading, the stream sits right past it.
 */
using SBOfficeCommon;
namespace SBOfficeBinaryCore
{
	using System.IO;
	
	public class TElOfficeEndUserLicenseHeader : TElOfficeBinaryObject
	{
		public string ID_String
		{
			get
			{
				return FID_String;
			}
			
			set
			{
				FID_String = value;
			}
		}
		
		private string FID_String;
		
		public TElOfficeEndUserLicenseHeader() : base()
		{
			SBUtils.Unit.SetLength(ref FID_String, 0);
		}
		
		public override void  Destroy()
		{
			SBUtils.Unit.ReleaseString(ref FID_String);
			base.Destroy();
		}
		
		public override void  LoadFromStream(Stream Stream)
		{
			if (Stream == null)
				throw new EElOfficeReadError(733956, "No Stream Available");
			
			FID_String = ReadUTF8String(Stream);
		}
		
		public override void  SaveToStream(Stream Stream)
		{
			if (Stream == null)
				throw new EElOfficeWriteError(733956, "No Stream Available");
			
			WriteUTF8String(Stream, FID_String);
		}
	}
}
