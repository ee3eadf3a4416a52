/*
 * Stream for the 7bit MIME transfer encoding. When Passthrough is off, every byte read from or
 * written to the wrapped stream has its high bit cleared with the mask 127. When it is on, bytes
 * pass through unchanged. ReInit switches Passthrough off, so it must be set again after each
 * ReInit. The nested MetaClass singleton reports the type and encoding name and creates instances.
 */
using System;
using System.IO;
using SBMIMEStream;
namespace SBMIMEEnc
{
	public class TEl7BitStream : TElMimeEncodingStream
	{
		protected internal bool FPassthrough;
		public override int Read(byte[] Buffer, int Offset, int Count)
		{
			TEl7BitStream _ = this;
			int result = default(int);
			int I = default(int);
			I = _.ReadFromInnerStream(ref Buffer, Offset, Count);
			if (!_.FPassthrough)
			{
				result = 0;
				var I1 = I - 1;
				if (result <= I1)
				{
					I1++;
					do
					{
						Buffer[Offset + result] = (byte)(Buffer[Offset + result] & 127);
						result++;
					} while (result != I1);
				}
			}
			return I;
		}
		
		public override int WriteEx(byte[] Buffer, int Offset, int Count)
		{
			TEl7BitStream _ = this;
			int result = 0;
			int Iterations = 0;
			int I = 0;
			int J = 0;
			int OutLen = 0;
			byte[] Masked = null;
			// Counts above 65536 are split into 65536-byte calls to this same method. For example,
			// 150000 gives two full chunks and a rest of 18928. A chunk that writes fewer than
			// 65536 bytes stops the loop and returns the total written so far.
			if (Count > 65536)
			{
				OutLen = 0;
				Iterations = Count / 65536;
				I = Count % 65536;
				var _1 = Iterations - 1;
				result = 0;
				if (result <= _1)
				{
					_1++;
					do
					{
						J = _.WriteEx(Buffer, Offset, 65536);
						OutLen += J;
						if (J < 65536)
							return OutLen;
						Offset += 65536;
						result++;
					} while (result != _1);
				}
				if (I > 0)
					OutLen += _.WriteEx(Buffer, Offset, I);
				return OutLen;
			}
			// Masking works on a copy, so the caller's Buffer is left as it was.
			SBUtils.__Global.SetLength(ref Masked, Count);
			if (_.FPassthrough)
			{
				var _2 = Count - 1;
				result = 0;
				if (result <= _2)
				{
					_2++;
					do
					{
						Masked[result] = Buffer[Offset + result];
						result++;
					} while (result != _2);
				}
			}
			else
			{
				var _3 = Count - 1;
				result = 0;
				if (result <= _3)
				{
					_3++;
					do
					{
						Masked[result] = (byte)(Buffer[Offset + result] & 127);
						result++;
					} while (result != _3);
				}
			}
			// The return value is the growth of the inner stream's Position across the Write, so
			// that stream must report Position.
			OutLen = (int)_.fStream.Position;
			_.fStream.Write(Masked, 0, Count);
			OutLen = (int)(_.fStream.Position - OutLen);
			return OutLen;
		}
		
		public static string GetEncodingName() { return GetEncodingName(MetaClass.Instance); }
		public static string GetEncodingName(TElMimeEncodingStream.MetaClass _)
		{
			string result = default(string);
			result = "7bit";
			return result;
		}
		public override void ReInit(Stream Stream, int StreamLen = -1, int SplitOnLen = 0)
		{
			TEl7BitStream _ = this;
			base.ReInit(Stream, StreamLen, SplitOnLen);
			_.FPassthrough = false;
		}
		
		public bool Passthrough
		{
			get
			{
				return FPassthrough;
			}
			
			set
			{
				FPassthrough = value;
			}
		}
		
		public override SBMIMEStream.TElCustomMIMEStream.MetaClass GetMetaClass()
		{ return MetaClass.Instance; }
		public TEl7BitStream() : base()
		{
		}
		
		public TEl7BitStream(Stream Stream, int StreamLen = -1, int SplitOnLen = 0) : base(Stream, StreamLen, SplitOnLen)
		{
		}
		new public class MetaClass : SBMIMEEnc.TElMimeEncodingStream.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			
			protected MetaClass() { }
			
			public override Type ActualType()
			{ return typeof(TEl7BitStream); }
			
			public override string GetEncodingName()
			{ return TEl7BitStream.GetEncodingName(this); }
			
			public override object @new()
			{
				return new TEl7BitStream();
			}
			
			public override object @new(Stream Stream, int StreamLen, int SplitOnLen)
			{
				return new TEl7BitStream(Stream, StreamLen, SplitOnLen);
			}
		}
	}
}
