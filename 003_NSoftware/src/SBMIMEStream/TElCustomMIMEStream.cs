/*
 * Abstract System.IO.Stream base for the MIME streams that routes Stream calls to virtual members.
 * Write goes to WriteEx, Dispose to Destroy, and a Seek with SeekOrigin to the TSeekOrigin
 * overload. Length, CanRead and CanSeek all derive from Size, which GetSize computes by seeking.
 * In this class Seek and Position return 0 and WriteEx writes nothing, so working behavior depends
 * on subclass overrides. CopyFrom and _CopyTo move data in buffered chunks and measure progress by
 * changes in Position.
 */
using System;
using System.IO;
namespace SBMIMEStream
{
	public abstract class TElCustomMIMEStream : System.IO.Stream
	{
		/// <summary>
		/// Capacity defaults to the current Size, and SetCapacity ignores its value.
		/// </summary>
		protected internal virtual long GetCapacity()
		{
			TElCustomMIMEStream _ = this;
			long result = default(long);
			result = _.Size;
			return result;
		}
		
		protected internal virtual void SetCapacity(long NewCapacity)
		{
		}
		
		protected internal virtual long GetSize()
		{
			long result = default(long);
			long T = 0;
			// The order matters: save the current position, seek to the end to learn the size,
			// then seek back to the saved offset from the beginning. This leaves the caller's
			// position unchanged.
			T = Seek(0, TSeekOrigin.soCurrent);
			result = Seek(0, TSeekOrigin.soEnd);
			Seek(T, TSeekOrigin.soBeginning);
			return result;
		}
		
		protected internal virtual void SetSize(long NewSize)
		{
		}
		
		protected override void Dispose(bool Disposing)
		{
			// Destroy runs whatever the Disposing flag is, and before the base Dispose.
			Destroy();
			base.Dispose(Disposing);
		}
		
		public TElCustomMIMEStream() : base()
		{
		}
		
		public virtual void Destroy()
		{
		}
		
		/// <summary>
		/// Single-byte read: Buffer keeps its old value when nothing was read, so the returned
		/// count must be checked.
		/// </summary>
		public int Read(ref byte Buffer)
		{
			int result = 0;
			byte[] BBuf = new byte[1];
			result = Read(BBuf, 0, 1);
			if (result > 0)
				Buffer = BBuf[0];
			return result;
		}
		
		public virtual int WriteEx(byte[] Buffer, int Offset, int Count)
		{
			int result = 0;
			result = 0;
			return result;
		}
		
		public virtual long Seek(long Offset, TSeekOrigin Origin)
		{
			long result = default(long);
			result = 0;
			return result;
		}
		
		public override long Seek(long Offset, SeekOrigin Origin)
		{
			long result = default(long);
			// SeekOrigin.Begin, and any other unmatched value, maps to soBeginning.
			result = Seek(Offset, (Origin == SeekOrigin.Current ? TSeekOrigin.soCurrent : (Origin == SeekOrigin.End ? TSeekOrigin.soEnd : TSeekOrigin.soBeginning)));
			return result;
		}
		
		
		public long Size { get { return GetSize(); } set { SetSize(value); } }
		
		public override void Flush()
		{
		}
		
		public override bool CanRead
		{
			get
			{
				TElCustomMIMEStream _ = this;
				bool result = default(bool);
				// CanRead needs a positive Size and a Position below it. With the base Position of
				// 0, any non-empty stream reports true.
				result = _.Size > 0 && Position < _.Size;
				return result;
			}
		}
		
		public override bool CanSeek
		{
			get
			{
				TElCustomMIMEStream _ = this;
				bool result = default(bool);
				result = _.Size > 0;
				return result;
			}
		}
		
		public override bool CanWrite
		{
			get
			{
				bool result = default(bool);
				result = true;
				return result;
			}
		}
		
		public override long Length
		{
			get
			{
				TElCustomMIMEStream _ = this;
				long result = default(long);
				result = _.Size;
				return result;
			}
		}
		
		public override long Position
		{
			get
			{
				long result = default(long);
				result = 0;
				return result;
			}
			
			set
			{
			}
		}
		
		public override void SetLength(long Value)
		{
			TElCustomMIMEStream _ = this;
			_.Size = Value;
		}
		
		public override void Write(byte[] Buffer, int Offset, int Count)
		{
			WriteEx(Buffer, Offset, Count);
		}
		
		public virtual long CopyFrom(Stream SrcStream, long Count = 0)
		{
			long result = default(long);
			long ReadCount = 0;
			long WriteCount = 0;
			long Written = 0;
			long SrcPos = 0;
			long SrcSize = 0;
			long QueryCount = 0;
			byte[] Buffer = null;
			// A negative Count copies nothing. Zero means copy everything from the start of
			// SrcStream, which sets its Position to 0 and so needs a seekable source.
			if (Count < 0) {
				result = 0;
				return result;
			}
			if (Count == 0) {
				Count = long.MaxValue;
				SrcStream.Position = 0;
			}
			result = 0;
			SrcSize = SrcStream.Length;
			SrcPos = SrcStream.Position;
			// The buffer is sized to the bytes left in the source, at most 32768, or 32768 when
			// the source reports no usable length. Example: size 1000, position 200 gives 800.
			if (SrcSize > 0) {
				QueryCount = SrcSize - SrcPos;
				if (QueryCount <= 0 || QueryCount > 32768)
					QueryCount = 32768;
			}
			else
				QueryCount = 32768;
			SBUtils.__Global.SetLength(ref Buffer, (int)QueryCount);
			
			while (result < Count)
			{
				WriteCount = Count - result;
				if (WriteCount > QueryCount)
					WriteCount = QueryCount;
				// Each read asks for no more than QueryCount and no more than what is still owed.
				WriteCount = SrcStream.Read(Buffer, 0, (int)WriteCount);
				if (WriteCount > 0)
				{
					Written = 0;
					ReadCount = 0;
					while (Written < WriteCount)
					{
						// Bytes written are measured as the growth of this stream's Position
						// across Write. If Position does not grow, the inner loop stops and the
						// outer loop ends as well, so the copy advances only while Position moves.
						ReadCount = Position;
						Write(Buffer, (int)Written, (int)(WriteCount - Written));
						ReadCount = Position - ReadCount;
						if (ReadCount > 0)
						{
							Written += ReadCount;
							result += ReadCount;
						} 
						else
							break;
					}
					if (ReadCount == 0)
						break;
				}
				else
					break;
			}
			SBUtils.__Global.ReleaseArray(ref Buffer);
			return result;
		}
		
		/// <summary>
		/// Mirror of CopyFrom: it reads from this stream and writes to DestStream. The buffer is
		/// sized from this stream's Size and Position, and progress is counted by
		/// DestStream.Position.
		/// </summary>
		public virtual long _CopyTo(Stream DestStream, long Count = 0)
		{
			TElCustomMIMEStream _ = this;
			long result = default(long);
			long ReadCount = 0;
			long WriteCount = 0;
			long Written = 0;
			long SrcPos = 0;
			long SrcSize = 0;
			long QueryCount = 0;
			byte[] Buffer = null;
			if (Count < 0) {
				result = 0;
				return result;
			}
			if (Count == 0) {
				Count = long.MaxValue;
				// A Count of zero rewinds this stream so that it is copied whole.
				_.Position = 0;
			}
			result = 0;
			SrcSize = _.Size;
			SrcPos = _.Position;
			if (SrcSize > 0) {
				QueryCount = SrcSize - SrcPos;
				if (QueryCount <= 0 || QueryCount > 32768)
					QueryCount = 32768;
			}
			else
				QueryCount = 32768;
			SBUtils.__Global.SetLength(ref Buffer, (int)QueryCount);
			
			while (result < Count)
			{
				WriteCount = Count - result;
				if (WriteCount > QueryCount)
					WriteCount = QueryCount;
				WriteCount = _.Read(Buffer, 0, (int)WriteCount);
				if (WriteCount > 0)
				{
					Written = 0;
					ReadCount = 0;
					while (Written < WriteCount)
					{
						ReadCount = DestStream.Position;
						DestStream.Write(Buffer, (int)Written, (int)(WriteCount - Written));
						ReadCount = DestStream.Position - ReadCount;
						if (ReadCount > 0)
						{
							Written += ReadCount;
							result += ReadCount;
						} 
						else
							break;
					}
					if (ReadCount == 0)
						break;
				}
				else
					break;
			}
			SBUtils.__Global.ReleaseArray(ref Buffer);
			return result;
		}
		
		
		public long Capacity { get { return GetCapacity(); } set { SetCapacity(value); } }
		
		public virtual void Squeeze()
		{
		}
		
		public virtual void Reserve(int Count)
		{
		}
		
		public virtual TElCustomMIMEStream.MetaClass GetMetaClass()
		{ return MetaClass.Instance; }
		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			
			protected MetaClass() { }
			
			public virtual Type ActualType()
			{ return typeof(TElCustomMIMEStream); }
			
			public virtual object @new()
			{
				throw new Exception("abstract method");
			}
		}
	}
}
