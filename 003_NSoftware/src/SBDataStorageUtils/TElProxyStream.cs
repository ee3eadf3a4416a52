using System;
using System.IO;

namespace SBDataStorageUtils
{
	/// <summary>
	/// Stream over another stream that tells how many bytes went through it (OnAfterRead /
	/// OnAfterWrite, the storages' progress reports), or, made with an offset and a count, a
	/// read-only window of the other stream (the chunks of chunked uploads). The base stream
	/// stays the caller's: disposing the proxy leaves it open.
	/// </summary>
	public class TElProxyStream : Stream
	{
		private Stream FBaseStream;
		private bool FWindowed;
		private long FOffset;
		private long FCount;
		private long FPosition;
		private bool FReadOnly;
		private long FTotalRead;
		private long FTotalWritten;
		private TSBProxyStreamReadWriteEvent FOnAfterRead;
		private TSBProxyStreamReadWriteEvent FOnAfterWrite;

		public TElProxyStream(Stream BaseStream)
		{
			FBaseStream = BaseStream;
		}

		/// <summary>
		/// A window of at most Count bytes of BaseStream from Offset on. A seekable base stream
		/// is positioned before each read; a forward-only one must stand at Offset already.
		/// </summary>
		public TElProxyStream(Stream BaseStream, long Offset, long Count, bool ReadOnly)
		{
			FBaseStream = BaseStream;
			FWindowed = true;
			FOffset = Offset;
			FCount = Count;
			FReadOnly = ReadOnly;
		}

		public long TotalRead
		{
			get { return FTotalRead; }
		}

		public long TotalWritten
		{
			get { return FTotalWritten; }
		}

		public event TSBProxyStreamReadWriteEvent OnAfterRead { add { FOnAfterRead += value; } remove { FOnAfterRead -= value; } }

		public event TSBProxyStreamReadWriteEvent OnAfterWrite { add { FOnAfterWrite += value; } remove { FOnAfterWrite -= value; } }

		public override bool CanRead
		{
			get { return FBaseStream.CanRead; }
		}

		public override bool CanSeek
		{
			get { return FBaseStream.CanSeek; }
		}

		public override bool CanWrite
		{
			get { return !FReadOnly && !FWindowed && FBaseStream.CanWrite; }
		}

		public override long Length
		{
			get
			{
				if (!FWindowed)
				{
					return FBaseStream.Length;
				}
				if (!FBaseStream.CanSeek)
				{
					return FCount;
				}
				return Math.Max(0, Math.Min(FCount, FBaseStream.Length - FOffset));
			}
		}

		public override long Position
		{
			get { return FWindowed ? FPosition : FBaseStream.Position; }
			set
			{
				if (FWindowed)
				{
					if (value < 0)
					{
						throw new ArgumentOutOfRangeException("value");
					}
					FPosition = value;
				}
				else
				{
					FBaseStream.Position = value;
				}
			}
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			int Read;
			if (FWindowed)
			{
				long Left = FCount - FPosition;
				if (Left <= 0 || count <= 0)
				{
					Read = 0;
				}
				else
				{
					if (FBaseStream.CanSeek)
					{
						FBaseStream.Position = FOffset + FPosition;
					}
					Read = FBaseStream.Read(buffer, offset, (int)Math.Min(count, Left));
					FPosition += Read;
				}
			}
			else
			{
				Read = FBaseStream.Read(buffer, offset, count);
			}
			FTotalRead += Read;
			if (FOnAfterRead != null)
			{
				FOnAfterRead(this, Read);
			}
			return Read;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			if (!CanWrite)
			{
				throw new NotSupportedException();
			}
			FBaseStream.Write(buffer, offset, count);
			FTotalWritten += count;
			if (FOnAfterWrite != null)
			{
				FOnAfterWrite(this, count);
			}
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			if (!FWindowed)
			{
				return FBaseStream.Seek(offset, origin);
			}
			long NewPos;
			switch (origin)
			{
				case SeekOrigin.Begin:
					NewPos = offset;
					break;
				case SeekOrigin.Current:
					NewPos = FPosition + offset;
					break;
				default:
					NewPos = Length + offset;
					break;
			}
			Position = NewPos;
			return FPosition;
		}

		public override void SetLength(long value)
		{
			if (FWindowed || FReadOnly)
			{
				throw new NotSupportedException();
			}
			FBaseStream.SetLength(value);
		}

		public override void Flush()
		{
			if (!FWindowed)
			{
				FBaseStream.Flush();
			}
		}
	}
}
