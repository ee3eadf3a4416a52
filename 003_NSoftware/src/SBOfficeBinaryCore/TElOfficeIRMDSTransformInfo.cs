/*
 * Reads and writes a block made of a transform info header, an extensibility header and a UTF-8
 * license string, in that order on both paths. Both headers are created in the constructor,
 * exposed through getter-only properties and freed in Destroy. Callers can edit them in place but
 * cannot replace them.
 */
using SBOfficeCommon;
namespace SBOfficeBinaryCore
{
	using System.IO;
	
	public class TElOfficeIRMDSTransformInfo : TElOfficeBinaryObject
	{
		public TElOfficeTransformInfoHeader TransformInfoHeader
		{
			get
			{
				return FTransformInfoHeader;
			}
			
		}
		public TElOfficeExtensibilityHeader ExtensibilityHeader
		{
			get
			{
				return FExtensibilityHeader;
			}
			
		}
		public string XrMLLicense
		{
			get
			{
				return FXrMLLicense;
			}
			
			set
			{
				FXrMLLicense = value;
			}
		}
		
		private TElOfficeTransformInfoHeader FTransformInfoHeader;
		
		private TElOfficeExtensibilityHeader FExtensibilityHeader;
		
		private string FXrMLLicense;
		
		public TElOfficeIRMDSTransformInfo() : base()
		{
			FTransformInfoHeader = new TElOfficeTransformInfoHeader();
			FExtensibilityHeader = new TElOfficeExtensibilityHeader();
			SBUtils.Unit.SetLength(ref FXrMLLicense, 0);
		}
		
		public override void  Destroy()
		{
			// Each header goes through an object temporary because FreeAndNil takes an object by
			// reference, which a typed field can't bind to directly.
			object tmpObject = FTransformInfoHeader;
			SBUtils.Unit.FreeAndNil(ref tmpObject);
			FTransformInfoHeader = (TElOfficeTransformInfoHeader) tmpObject;
			tmpObject = FExtensibilityHeader;
			SBUtils.Unit.FreeAndNil(ref tmpObject);
			FExtensibilityHeader = (TElOfficeExtensibilityHeader) tmpObject;
			SBUtils.Unit.ReleaseString(ref FXrMLLicense);
			base.Destroy();
		}
		
		public override void  LoadFromStream(Stream Stream)
		{
			if (Stream == null)
				throw new EElOfficeReadError(733956, "No Stream Available");
			
			FTransformInfoHeader.LoadFromStream(Stream);
			FExtensibilityHeader.LoadFromStream(Stream);
			// The license string starts right after the extensibility word, with no bytes skipped
			// between them.
			FXrMLLicense = ReadUTF8String(Stream);
		}
		
		public override void  SaveToStream(Stream Stream)
		{
			if (Stream == null)
				throw new EElOfficeWriteError(733956, "No Stream Available");
			
			FTransformInfoHeader.SaveToStream(Stream);
			FExtensibilityHeader.SaveToStream(Stream);
			WriteUTF8String(Stream, FXrMLLicense);
		}
	}
}
