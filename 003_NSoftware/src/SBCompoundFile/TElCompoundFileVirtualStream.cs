/*
 * Presents one compound-file stream as a .NET Stream, mapping positions onto the chain of sector
 * numbers held in FSectors. Small streams (mini streams) live entirely in the FData buffer and
 * reach the storage's mini stream only on Flush. Larger streams read and write the storage's
 * underlying stream directly, sector by sector. SetLength moves data between the two forms when a
 * size crosses the storage's mini sector cutoff, allocating and freeing sectors through the
 * storage. Init builds the sector list by following FAT or Mini FAT links, and Close or Destroy
 * detach the stream from its entry and from the storage's stream list.
 */
using System;
using System.IO;
using SBFileStorage;
using SBUtils;

namespace SBCompoundFile
{
	public partial class TElCompoundFileVirtualStream : Stream
	{
		/// <summary>
		/// Runs Destroy, which unlinks the stream and releases its buffers but does not call Flush.
		/// </summary>
		protected override void Dispose(bool Disposing)
		{
			Destroy();
			base.Dispose(Disposing);
		}

		public TElCompoundFileVirtualStream(TElCompoundFileStorage Storage) : this(Storage, (TElCompoundFileStreamEntry)null)
		{

		}

		/// <summary>
		/// Registers itself in the storage's stream list at once, so Destroy or Close must run to
		/// remove it; StreamEntry is null when the one-argument constructor is used.
		/// </summary>
		public TElCompoundFileVirtualStream(TElCompoundFileStorage Storage, TElCompoundFileStreamEntry StreamEntry)
		{
			FStorage = Storage;
			FStreamEntry = StreamEntry;
			FPosition = 0;
			FSize = 0;
			FStorage.FStreamList.Add(this);
			FSectorsCount = 0;
			SBUtils.__Global.SetLength(ref FData, 0);
			SBUtils.__Global.SetLength(ref FSectors, 0);
			FIsMiniStream = false;
			FChanged = false;
		}

		/// <summary>
		/// Clears the entry's back-reference so its next Stream access creates a new stream, then
		/// leaves the storage's list and frees both arrays; unlike Close it ignores the instance
		/// count.
		/// </summary>
		public virtual void Destroy()
		{
			if (FStreamEntry != null)
			{
				FStreamEntry.FStream = null;
				FStreamEntry = null;
			}
			if (FStorage != null)
			{
				FStorage.FStreamList.Remove(this);
				FStorage = null;
			}
			SBUtils.__Global.ReleaseArray(ref FData);
			SBUtils.__Global.ReleaseArray(ref FSectors);
		}

		/// <summary>
		/// Only mini streams need copying here, because standard streams write straight to the
		/// storage; either way the directory entry is refreshed and FChanged cleared. Nothing
		/// happens when unchanged, detached or read-only.
		/// </summary>
		public override void Flush()
		{
			var TmpBuf = (byte[])null;

			if ((FChanged && (FStorage != null)) && !FStorage.IsReadOnly)
			{
				try
				{
					if (FIsMiniStream)
					{
						int ReadCount;
						// Mini sectors needed, rounded up: with 64-byte mini sectors, 130 bytes
						// need (130+63)/64 = 3.
						ReadCount = (int)((FSize + FStorage.MiniSectorSize - 1) / FStorage.MiniSectorSize);
						if (FSectorsCount < ReadCount)
						{
							FStorage.AllocateMiniSectors(this, ReadCount - FSectorsCount);
						}
						else if (FSectorsCount > ReadCount)
						{
							FStorage.FreeMiniSectors(this, FSectorsCount - ReadCount);
						}
						var TmpLength = (long)0;
						var Idx = 0;
						while ((FSize - TmpLength) > 0)
						{
							if (Idx >= FSectorsCount)
							{
								throw new EElCompoundFileError(734512, "Invalid stream size");
							}
							// Grows the shared mini stream when a sector's offset lies beyond its
							// current end, so positioning at that offset lands inside it.
							if ((((long)(uint)FSectors[Idx]) * FStorage.MiniSectorSize) > FStorage.FMiniStream.Size)
							{
								FStorage.FMiniStream.Size = ((long)(uint)FSectors[Idx]) * FStorage.MiniSectorSize;
							}
							FStorage.FMiniStream.Position = ((long)(uint)FSectors[Idx]) * FStorage.MiniSectorSize;
							ReadCount = FStorage.MiniSectorSize;
							if (ReadCount > (FSize - TmpLength))
							{
								ReadCount = (int)(FSize - TmpLength);
							}
							var Idx1 = Idx;
							// Merges consecutively numbered sectors into one write, but only while
							// whole sectors of data remain; e.g. sectors 5,6,7,8 holding 3.5
							// sectors of data give one 3-sector write, then a half-sector write at
							// 8.
							while (((Idx1 + 1) < FSectorsCount) && ((ReadCount + FStorage.MiniSectorSize) <= (FSize - TmpLength)) && ((uint)(FSectors[Idx1] + 1) == FSectors[Idx1 + 1]))
							{
								ReadCount += FStorage.MiniSectorSize;
								Idx1++;
							}
							try
							{
								FStorage.FMiniStream.Write(FData, (int)TmpLength, ReadCount);
							}
							catch (Exception E)
							{
								// The default handler decides whether the original exception
								// propagates or is replaced with a compound-file write error.
								if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
									throw;
								else
								{					
									throw new EElCompoundFileWriteError(734487, "Failed to write data to mini stream");
								}
							}
							TmpLength += ReadCount;
							Idx = Idx1 + 1;
						}
						// Pads the last mini sector with zeros after the data; e.g. 130 bytes with
						// 64-byte sectors leaves 130 % 64 = 2, so 62 zero bytes are written.
						ReadCount = (int)(FSize % FStorage.MiniSectorSize);
						if (ReadCount > 0)
						{
							ReadCount = FStorage.MiniSectorSize - ReadCount;
							TmpBuf = new byte[ReadCount];
							if (FStorage.FMiniStream.Write(TmpBuf, ReadCount) != ReadCount)
							{
								throw new EElCompoundFileWriteError(734487, "Failed to write data to mini stream");
							}
						}
					}
					// Runs for both kinds of stream, so size and first-sector changes made by
					// SetLength reach the directory entry.
					if (FStreamEntry != null)
						FStreamEntry.UpdateDirectoryEntry();
					FChanged = false;
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref TmpBuf);
				}
			}
		}

		public override void Close()
		{
			Close(true);
		}

		/// <summary>
		/// Each Stream get on the entry adds one to FInstanceCount; only the call that brings it to
		/// zero, or finds it already zero, detaches the stream. Unlike Destroy, the buffers are
		/// kept.
		/// </summary>
		public void Close(bool FlushData)
		{
			if (FlushData)
				Flush();

			if (FInstanceCount > 0)
			{
				FInstanceCount--;
				if (FInstanceCount > 0)
					return;
			}

			if (FStreamEntry != null)
			{
				FStreamEntry.FStream = null;
				FStreamEntry = null;
			}
			if (FStorage != null)
			{
				FStorage.FStreamList.Remove(this);
				FStorage = null;
			}
			return;
		}

		/// <summary>
		/// Clamps Count to the bytes left before FSize. Mini streams copy from FData; others read
		/// the sector chain from the storage stream and may return fewer bytes when a read comes up
		/// short or the sector list runs out.
		/// </summary>
		public override int Read(byte[] Buffer, int Offset, int Count)
		{
			var Res = 0;
			if (Count > (FSize - FPosition))
			{
				Count = (int)(FSize - FPosition);
			}
			if (FIsMiniStream)
			{
				SBUtils.__Global.SBMove(FData, (int)FPosition, Buffer, Offset, Count);
				FPosition += Count;
				Res = Count;
				return Res;
			}
			// Sector n begins at FStreamOffset + FSectorSize + n*FSectorSize; e.g. with 512-byte
			// sectors and offset 0, sector 3 starts at byte 2048.
			var TmpStreamOffset = FStorage.FStreamOffset + FStorage.FSectorSize;
			while (Count > 0)
			{
				var Idx = (int)(FPosition / FStorage.FSectorSize);
				var Offs = (int)(FPosition % FStorage.FSectorSize);
				if (Idx >= FSectorsCount)
				{
					return Res;
				}
				FStorage.FStream.Position = (TmpStreamOffset + (((long)(uint)FSectors[Idx]) * FStorage.FSectorSize)) + Offs;
				var ReadCount = FStorage.FSectorSize - Offs;
				if (ReadCount > Count)
				{
					ReadCount = Count;
				}
				var Tmp = Idx;
				// Extends the read across sectors numbered consecutively in the file, stopping at
				// a gap or when one more whole sector would exceed Count.
				while (((Tmp + 1) < FSectorsCount) && ((ReadCount + FStorage.FSectorSize) <= Count) && ((uint)(FSectors[Tmp] + 1) == FSectors[Tmp + 1]))
				{
					ReadCount += FStorage.FSectorSize;
					Tmp++;
				}
				var Func0Result = FStorage.FStream.Read(Buffer, Res + Offset, ReadCount);
				var TmpProc = Func0Result;
				// Goes through the Position setter, so the new position is clamped to [0, FSize]
				// by Seek.
				Position = FPosition + TmpProc;
				Res += TmpProc;
				Count -= TmpProc;
				if (TmpProc < ReadCount)
				{
					return Res;
				}
			}
			return Res;
		}

		public int Read(byte[] Buffer, int Count)
		{
			var Func0Result = Read(Buffer, 0, Count);
			var res = Func0Result;
			return res;
		}

		/// <summary>
		/// Extends the stream first so the sector list or FData covers the whole write; SetLength
		/// may also turn a mini stream into a standard one before the copy below.
		/// </summary>
		public override void Write(byte[] Buffer, int Offset, int Count)
		{
			if (FStorage.IsReadOnly)
			{
				throw new EElCompoundFileError(734465, "Cannot write data (storage is read-only)");
			}
			if ((FPosition + Count) > FSize)
			{
				SetLength(FPosition + Count);
			}
			FChanged = true;
			if (FIsMiniStream)
			{
				// SetLength has grown FData to at least the new size, and this data reaches the
				// file only on Flush.
				SBUtils.__Global.SBMove(Buffer, Offset, FData, (int)FPosition, Count);
				FPosition += Count;
				return;
			}
			var TmpOffset = Offset;
			var TmpStreamOffset = FStorage.FStreamOffset + FStorage.FSectorSize;
			while (Count > 0)
			{
				var Idx = (int)(FPosition / FStorage.FSectorSize);
				var Offs = (int)(FPosition % FStorage.FSectorSize);
				if (Idx >= FSectorsCount)
				{
					return;
				}
				FStorage.FStream.Position = (TmpStreamOffset + (((long)(uint)FSectors[Idx]) * FStorage.FSectorSize)) + Offs;
				var WriteCount = FStorage.FSectorSize - Offs;
				if (WriteCount > Count)
				{
					WriteCount = Count;
				}
				var Tmp = Idx;
				while (((Tmp + 1) < FSectorsCount) && ((WriteCount + FStorage.FSectorSize) <= Count) && ((uint)(FSectors[Tmp] + 1) == FSectors[Tmp + 1]))
				{
					WriteCount += FStorage.FSectorSize;
					Tmp++;
				}
				FStorage.FStream.Write(Buffer, TmpOffset, WriteCount);
				var TmpProc = WriteCount;
				Position = FPosition + TmpProc;
				TmpOffset += TmpProc;
				Count -= TmpProc;
				if (TmpProc < WriteCount)
				{
					return;
				}
			}
		}

		/// <summary>
		/// Returns Count on success; when the exception handler declines to rethrow, failures yield
		/// 0, which callers such as SetLength compare against the expected count.
		/// </summary>
		public int Write(byte[] Buffer, int Count)
		{
			var Res = 0;
			try
			{
				if (Count > 0)
				{
					Write(Buffer, 0, Count);
				}
				Res = Count;
				return Res;
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
				{
					throw;
				}
				Res = 0;
				return Res;
			}
		}

		/// <summary>
		/// Never throws on range: the result is clamped to [0, FSize], so seeking past the end
		/// stops at the end rather than extending the stream.
		/// </summary>
		public override long Seek(long Offset, SeekOrigin Origin)
		{
			var Res = (long)0;
			if (Origin == SeekOrigin.Begin)
			{
				FPosition = Offset;
			}
			else if (Origin == SeekOrigin.Current)
			{
				FPosition += Offset;
			}
			else
			{
				// With End, a negative Offset moves backwards from the end, following Stream's usual
				// convention.
				FPosition = FSize + Offset;
			}
			if (FPosition < 0)
			{
				FPosition = 0;
			}
			if (FPosition > FSize)
			{
				FPosition = FSize;
			}
			Res = FPosition;
			return Res;
		}

		/// <summary>
		/// Takes one of three paths: a standard stream shrinking below the cutoff becomes a mini
		/// stream, a mini stream either stays in memory or grows into standard sectors, and a
		/// standard stream above the cutoff just allocates or frees sectors. A same-size call
		/// returns before the read-only check.
		/// </summary>
		public override void SetLength(long NewSize)
		{
			if (FSize == NewSize)
			{
				return;
			}
			if (FStorage.IsReadOnly)
			{
				throw new EElCompoundFileError(734465, "Cannot write data (storage is read-only)");
			}
			FChanged = true;
			// Requires an entry, so a stream without one stays standard even when small.
			if ((FStreamEntry != null) && !FIsMiniStream && (NewSize < FStorage.MiniSectorCutoffSize))
			{
				var OrigPos = FPosition;
				if (NewSize > 0)
				{
					// The buffer gets the full cutoff size so later growth below the cutoff needs
					// no reallocation; the old data is read through the still-standard sector
					// chain before those sectors are freed.
					SBUtils.__Global.SetLength(ref FData, (int)FStorage.MiniSectorCutoffSize);
					var CopyCount = NewSize;
					if (FSize < CopyCount)
					{
						CopyCount = FSize;
					}
					Position = 0;
					if (Read(FData, (int)CopyCount) != CopyCount)
					{
						throw new EElCompoundFileReadError(734488, "Failed to read data from standard stream");
					}
				}
				// Frees every standard sector; Flush later allocates the mini sectors the new size
				// needs.
				FStorage.FreeSectors(this, FSectorsCount);
				FSize = NewSize;
				Position = OrigPos;
				FIsMiniStream = true;
			}
			else if (FIsMiniStream)
			{
				if (NewSize < FStorage.MiniSectorCutoffSize)
				{
					if (FData.Length < NewSize)
					{
						SBUtils.__Global.SetLength(ref FData, (int)FStorage.MiniSectorCutoffSize);
					}
					FSize = NewSize;
					Position = FPosition;
				}
				else
				{
					if (FSectorsCount > 0)
					{
						FStorage.FreeMiniSectors(this, FSectorsCount);
					}
					// Rounds up to whole sectors; e.g. NewSize 5000 with 512-byte sectors
					// allocates (5000+511)/512 = 10.
					FStorage.AllocateSectors(this, (int)((NewSize + FStorage.SectorSize - 1) / FStorage.SectorSize));
					// Cleared before copying so the Write below takes the sector path instead of
					// FData.
					FIsMiniStream = false;
					var OrigPos = FPosition;
					if (FSize > 0)
					{
						var CopyCount = NewSize;
						if (FSize < CopyCount)
						{
							CopyCount = FSize;
						}
						Position = 0;
						// CopyCount never exceeds the old FSize, so this Write does not re-enter
						// SetLength.
						if (Write(FData, (int)CopyCount) != CopyCount)
						{
							throw new EElCompoundFileWriteError(734489, "Failed to write data to standard stream");
						}
						FData = SBUtils.__Global.EmptyByteArray();
					}
					FSize = NewSize;
					Position = OrigPos;
				}
			}
			else
			{
				// FSize and the clamped position are updated before the sector count changes; if
				// the count is unchanged no sectors are allocated or freed.
				var NewSectorsCount = (int)((NewSize + FStorage.SectorSize - 1) / FStorage.SectorSize);
				FSize = NewSize;
				Position = FPosition;
				if (NewSectorsCount == FSectorsCount)
				{
					return;
				}
				if (NewSectorsCount > FSectorsCount)
				{
					FStorage.AllocateSectors(this, NewSectorsCount - FSectorsCount);
				}
				else
				{
					FStorage.FreeSectors(this, FSectorsCount - NewSectorsCount);
				}
			}
		}

		public long Size { get { return Length; } set { SetLength(value); } }
		public bool IsMiniStream { get { return FIsMiniStream; } }

		protected internal TElCompoundFileStorage FStorage;
		protected internal TElCompoundFileStreamEntry FStreamEntry;
		protected internal long FPosition;
		protected internal long FSize;
		protected internal int FInstanceCount;
		protected internal uint[] FSectors;
		protected internal int FSectorsCount;
		protected internal byte[] FData;
		protected internal bool FIsMiniStream;
		protected internal bool FChanged;
		/// <summary>
		/// Walks the FAT from Sector, appending each sector and reading the next link from the
		/// 4-byte entry at Sector*4 until the chain terminator. FSize becomes the whole-sector
		/// total, which the three-argument Init then trims.
		/// </summary>
		protected internal void Init(uint Sector)
		{
			var ReadCount = 0;
			FIsMiniStream = false;
			FChanged = false;
			while (Sector != 0xFFFFFFFEu)
			{
				// Stops a looping chain: a chain can hold no more sectors than the FAT has 4-byte
				// entries.
				if (FSectorsCount >= FStorage.FFATStream.Size / 4)
				{
					throw new EElCompoundFileStructureError(734512, "Invalid stream size");
				}
				AddSector(Sector);
				FStorage.FFATStream.Position = ((long)Sector) * 4;
				ReadCount = FStorage.FFATStream.Read(ref Sector);
				if (ReadCount != 4)
				{
					throw new EElCompoundFileReadError(734472, "Failed to read FAT ({0})", (int)Sector);
				}
			}

			FSize = (long)FSectorsCount * FStorage.SectorSize;
		}

		/// <summary>
		/// For mini streams, follows the Mini FAT chain the same way, then reads ASize bytes from
		/// the storage's mini stream into FData, merging consecutive mini sectors. Standard streams
		/// reuse the FAT walk and check that the chain is long enough for ASize.
		/// </summary>
		protected internal void Init(uint Sector, long ASize, bool AIsMiniStream)
		{
			FIsMiniStream = AIsMiniStream;
			FChanged = false;
			long ReadCount;

			if (FIsMiniStream)
			{
				while (Sector != 0xFFFFFFFEu)
				{
					if (FSectorsCount >= FStorage.FMiniFATStream.Size / 4)
					{
						throw new EElCompoundFileStructureError(734512, "Invalid stream size");
					}
					AddSector(Sector);
					FStorage.FMiniFATStream.Position = ((long)Sector) * 4;

					var Func0Result = FStorage.FMiniFATStream.Read(ref Sector);
					ReadCount = Func0Result;
					if (ReadCount != 4)
					{
						throw new EElCompoundFileReadError(734476, "Failed to read Mini FAT ({0})", (int)Sector);
					}
				}
				// The chain must cover ASize; e.g. 3 mini sectors of 64 bytes allow at most 192
				// bytes.
				if (((long)FSectorsCount * FStorage.MiniSectorSize) < ASize)
				{
					throw new EElCompoundFileStructureError(734513, "Stream size mismatch");
				}
				FData = new byte[(int)ASize];
				FSize = (long)ASize;
				int MiniReadCount;
				int TmpOffs = 0;
				var Idx = 0;
				while (ASize > 0)
				{
					if (Idx >= FSectorsCount)
					{
						throw new EElCompoundFileStructureError(734512, "Invalid stream size");
					}
					FStorage.FMiniStream.Position = ((long)FSectors[Idx]) * FStorage.MiniSectorSize;
					MiniReadCount = FStorage.MiniSectorSize;
					if (MiniReadCount > ASize)
					{
						MiniReadCount = (int)ASize;
					}
					var Idx1 = Idx;
					while (((Idx1 + 1) < FSectorsCount) && ((MiniReadCount + FStorage.MiniSectorSize) <= ASize) && ((uint)(FSectors[Idx1] + 1) == FSectors[Idx1 + 1]))
					{
						MiniReadCount += FStorage.MiniSectorSize;
						Idx1++;
					}
					if (FStorage.FMiniStream.Read(FData, TmpOffs, MiniReadCount) != MiniReadCount)
					{
						throw new EElCompoundFileReadError(734486, "Failed to read data from mini stream");
					}
					TmpOffs += MiniReadCount;
					ASize -= MiniReadCount;
					Idx = Idx1 + 1;
				}
			}
			else
			{
				Init(Sector);
				if (FSize < ASize)
				{
					throw new EElCompoundFileStructureError(734513, "Stream size mismatch");
				}
				FSize = (long)ASize;
			}
		}

		/// <summary>
		/// Capabilities depend only on being attached: Close or Destroy clears FStorage, which
		/// turns all three false.
		/// </summary>
		public override bool CanRead { get { return FStorage != null; } }
		public override bool CanSeek { get { return FStorage != null; } }
		public override bool CanWrite { get { return (FStorage != null) && !FStorage.IsReadOnly; } }
		public override long Length { get { return FSize; } }
		public override long Position { get { return FPosition; } set { Seek(value, SeekOrigin.Begin); } }
	}
}
