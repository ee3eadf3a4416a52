/*
 * Stream for the binary MIME transfer encoding. It inherits the unchanged byte pass-through of
 * TEl8BitStream and differs only in the name "binary" and in its own MetaClass, which creates
 * TElBinaryStream instances.
 */
using System;
using System.IO;
using SBMIMEStream;
namespace SBMIMEEnc
{
	public class TElBinaryStream : TEl8BitStream
	{
		public static string GetEncodingName() { return GetEncodingName(MetaClass.Instance); }
		public static string GetEncodingName(TElMimeEncodingStream.MetaClass _)
		{
			string result = default(string);
			result = "binary";
			return result;
		}
		public override SBMIMEStream.TElCustomMIMEStream.MetaClass GetMetaClass()
		{ return MetaClass.Instance; }
		public TElBinaryStream() : base()
		{
		}
		
		public TElBinaryStream(Stream Stream, int StreamLen = -1, int SplitOnLen = 0) : base(Stream, StreamLen, SplitOnLen)
		{
		}
		/// <summary>
		/// Because it derives from the 8bit MetaClass, a type check for that metaclass also accepts
		/// this one.
		/// </summary>
		new public class MetaClass : SBMIMEEnc.TEl8BitStream.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			
			protected MetaClass() { }
			
			public override Type ActualType()
			{ return typeof(TElBinaryStream); }
			
			public override string GetEncodingName()
			{ return TElBinaryStream.GetEncodingName(this); }
			
			public override object @new()
			{
				return new TElBinaryStream();
			}
			
			public override object @new(Stream Stream, int StreamLen, int SplitOnLen)
			{
				return new TElBinaryStream(Stream, StreamLen, SplitOnLen);
			}
		}
	}
}
