/*
 * Holds a descriptor as raw bytes behind a 32-bit reserved word that must equal 64 (written as
 * 0x40). Everything after that word, up to the end of the stream, is taken as the descriptor. The
 * setter stores a clone of the given array.
 */
using SBOfficeCommon;
namespace SBOfficeBinaryCore
{
	using System.IO;
	
	public class TElOfficeEncryptionInfoV4 : TElOfficeBinaryObject
	{
		public byte[] XmlEncryptionDescriptor
		{
			get
			{
				return FXmlEncryptionDescriptor;
			}
			
			set
			{
				SetXmlEncryptionDescriptor(value);
			}
		}
		
		private byte[] FXmlEncryptionDescriptor;
		
		private void  SetXmlEncryptionDescriptor(byte[] Value)
		{
			FXmlEncryptionDescriptor = SBUtils.Unit.CloneArray(Value);
		}
		
		public TElOfficeEncryptionInfoV4() : base()
		{
			SBUtils.Unit.SetLength(ref FXmlEncryptionDescriptor, 0);
		}
		
		public override void  Destroy()
		{
			SBUtils.Unit.ReleaseArray(ref FXmlEncryptionDescriptor);
			base.Destroy();
		}
		
		public override void  LoadFromStream(Stream Stream)
		{
			long XmlEncryptionDescriptorSize;
			
			uint Reserved;
			
			if (Stream == null)
				throw new EElOfficeReadError(733956, "No Stream Available");
			
			Reserved = ReadUInt32(Stream);
			
			if (Reserved != 64)
				throw new EElOfficeReadError(733957, "Invalid reserved value");
			
			// The size comes from the stream's total length, so the stream must support Length and
			// must end where the descriptor ends. For example, 100 bytes left after the word yield
			// a 100-byte array.
			XmlEncryptionDescriptorSize = Stream.Length - Stream.Position;
			SBUtils.Unit.SetLength(ref FXmlEncryptionDescriptor, (int) XmlEncryptionDescriptorSize);
			if (Stream.Read(FXmlEncryptionDescriptor, 0, (int) XmlEncryptionDescriptorSize) != XmlEncryptionDescriptorSize)
				throw new EElOfficeReadError(733954, "Failed to read value");
		}
		
		public override void  SaveToStream(Stream Stream)
		{
			if (Stream == null)
				throw new EElOfficeWriteError(733956, "No Stream Available");
			
			GetBytes32(Stream, 0x40); // reserved value
			
			Stream.Write(FXmlEncryptionDescriptor, 0, (FXmlEncryptionDescriptor == null)?0:FXmlEncryptionDescriptor.Length);
		}
	}
}
