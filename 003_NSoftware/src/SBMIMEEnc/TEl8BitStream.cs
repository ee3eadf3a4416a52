/*
 * Stream for the 8bit MIME transfer encoding. Reads and writes go to the wrapped stream with no
 * change to the bytes, and the nested MetaClass singleton reports the type and the name "8bit" and
 * creates instances.
 */
using System;
using System.IO;
using SBMIMEStream;
namespace SBMIMEEnc
{
	public class TEl8BitStream : TElMimeEncodingStream
	{
		public override int Read(byte[] Buffer, int Offset, int Count)
		{
			TEl8BitStream _ = this;
			int result = default(int);
			// Returns whatever count ReadFromInnerStream yields, which may be fewer than Count.
			result = _.ReadFromInnerStream(ref Buffer, Offset, Count);
			return result;
		}
		
		public override int WriteEx(byte[] Buffer, int Offset, int Count)
		{
			TEl8BitStream _ = this;
			int result = default(int);
			// The bytes written are counted as the change in the inner stream's Position, so that
			// stream has to support Position.
			result = (int)_.fStream.Position;
			_.fStream.Write(Buffer, Offset, Count);
			result = (int)(_.fStream.Position - result);
			return result;
		}
		
		public static string GetEncodingName() { return GetEncodingName(MetaClass.Instance); }
		public static string GetEncodingName(TElMimeEncodingStream.MetaClass _)
		{
			string result = default(string);
			result = "8bit";
			return result;
		}
		public override SBMIMEStream.TElCustomMIMEStream.MetaClass GetMetaClass()
		{ return MetaClass.Instance; }
		public TEl8BitStream() : base()
		{
		}
		
		public TEl8BitStream(Stream Stream, int StreamLen = -1, int SplitOnLen = 0) : base(Stream, StreamLen, SplitOnLen)
		{
		}
		new public class MetaClass : SBMIMEEnc.TElMimeEncodingStream.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			
			protected MetaClass() { }
			
			public override Type ActualType()
			{ return typeof(TEl8BitStream); }
			
			public override string GetEncodingName()
			{ return TEl8BitStream.GetEncodingName(this); }
			
			public override object @new()
			{
				return new TEl8BitStream();
			}
			
			public override object @new(Stream Stream, int StreamLen, int SplitOnLen)
			{
				return new TEl8BitStream(Stream, StreamLen, SplitOnLen);
			}
		}
	}
}
