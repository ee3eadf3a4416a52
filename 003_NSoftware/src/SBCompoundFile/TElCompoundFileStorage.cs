/*
 * Reads, creates and updates a compound file, a sector-based container held in a stream that may
 * begin at any position. Open validates the 512-byte header, rebuilds the FAT from the header's
 * DIFAT array and any chained DIFAT sectors, loads the Mini FAT, directory and mini stream, then
 * walks the directory tree through ReadSiblings into FEntries, indexed by SID. Writes go through
 * AllocateSectors and FreeSectors and their mini counterparts, which edit FAT or Mini FAT entries
 * in place, while AllocateFATSector grows the FAT, and the DIFAT when needed. Flush pushes open
 * streams, directory records and header counts back to the stream, and Close calls Flush before
 * releasing everything.
 */
namespace SBCompoundFile
{
	/// <summary>
	/// This class represents a Compound (or Root) Storage, a simple pseudo-filesystem
	/// stored within a file, or another Stream. 
	/// </summary>
	/// <include file="cmpdfileste.xml" path="TEACellObjectModelDesc0"/>
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElCompoundFileStorage : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Underlying stream holding the whole compound file; every sector read or write goes
		/// through it.
		/// </summary>
		protected internal System.IO.Stream FStream;
		/// <summary>
		/// Stream position where the compound data begins, captured in Open or CreateNew; every
		/// absolute offset adds it, so the container can sit after other data in the stream.
		/// </summary>
		protected internal long FStreamOffset;
		/// <summary>
		/// When set, Close frees FStream; otherwise Close only drops the reference.
		/// </summary>
		protected internal bool FOwnStream;
		/// <summary>
		/// Set from Open's ReadOnly argument; the allocate and free methods throw while it is set,
		/// and Flush returns at once.
		/// </summary>
		protected internal bool FIsReadOnly;
		
		/// <summary>
		/// Marks FHeader as differing from the bytes on the stream; AllocateFATSector and Flush set
		/// it, and Flush then writes the header and clears it.
		/// </summary>
		protected internal bool FHeaderChanged;
		protected internal SBCompoundFileBase.TSBCompoundFileHeader FHeader;
		/// <summary>
		/// Bytes per sector, 1 &lt;&lt; SectorShift: 512 for version 3 and 4096 for version 4 in
		/// CreateNew, and any size from 512 to 4096 in Open. Sector SID starts at FStreamOffset +
		/// (SID + 1) * FSectorSize, because the first sector-sized slot holds the header.
		/// </summary>
		protected internal int FSectorSize;
		protected internal int FMiniSectorSize;
		/// <summary>
		/// Size limit copied from the header; CreateNew sets it to 4096.
		/// </summary>
		protected internal uint FMiniSectorCutoffSize;
		
		/// <summary>
		/// SID of the last DIFAT sector in the chain, or 4294967294 when the header's DIFAT array
		/// is the only one; AllocateFATSector uses this value to choose where to record a new FAT
		/// sector.
		/// </summary>
		protected internal uint FDIFSectorLast;
		/// <summary>
		/// Where AllocateSectors starts scanning the FAT; AllocateSectors moves it to each sector
		/// it hands out, and FreeSectors lowers it to the smallest freed SID.
		/// </summary>
		protected internal uint FFirstFreeSector;
		/// <summary>
		/// Open virtual streams of this storage; Flush flushes each one, and Close detaches and
		/// frees them.
		/// </summary>
		protected internal SBLists.ArrayList FStreamList;
		/// <summary>
		/// In-memory FAT, a table of 4-byte entries in which entry n holds the next SID in sector
		/// n's chain; Open builds it from the DIFAT.
		/// </summary>
		protected internal TElCompoundFileTableStream FFATStream;
		/// <summary>
		/// Same kind of table for mini sectors, stored itself in regular sectors.
		/// </summary>
		protected internal TElCompoundFileTableStream FMiniFATStream;
		/// <summary>
		/// Directory records, 128 bytes each; the record for SID n lies at position n * 128.
		/// </summary>
		protected internal TElCompoundFileDirectoryStream FDirectoryStream;
		/// <summary>
		/// Holds mini-sector data; Flush keeps its start sector and size in the root entry's
		/// record.
		/// </summary>
		protected internal TElCompoundFileVirtualStream FMiniStream;
		
		protected internal TElCompoundFileStorageEntry FRootEntry;
		/// <summary>
		/// Entries indexed by SID and filled through SetEntry; a null slot is an unused SID, and
		/// slot 0 holds the root after Open or CreateNew.
		/// </summary>
		protected internal TElCompoundFileCustomEntry[] FEntries;
		
		/// <summary>
		/// Returns the header's major version, which is 3 or 4 once Open or CreateNew has
		/// succeeded.
		/// </summary>
		protected internal int GetFileVersion()
		{
			int Result;
			Result = FHeader.MajorVersion;
			return Result;
		}
		
		/// <include file="cmpdfileste.xml" path="TTElCompoundFileStorage.ReadHeader1"/>
		protected internal void ReadHeader()
		{
			byte[] Buf = null;
			try {
				// The header is always the first 512 bytes at FStreamOffset, whatever the sector
				// size; a short read raises a read error instead of parsing partial bytes.
				FStream.Position = FStreamOffset;
				SBUtils.__Global.SetLength(ref Buf, 512);
				if (FStream.Read(Buf, 0, (Buf != null ? Buf.Length : 0)) != (Buf != null ? Buf.Length : 0))
					throw new EElCompoundFileReadError(734484, "Failed to read header");
				SBCompoundFileBase.__Global.GetCompoundFileHeaderFromByteArray(Buf, 0, ref FHeader);
			} finally {
				// Buf is released on both the success path and the error path.
				SBUtils.__Global.ReleaseArray(ref Buf);
			}
		}
		
		/// <include file="cmpdfileste.xml" path="TTElCompoundFileStorage.WriteHeader1"/>
		protected internal void WriteHeader()
		{
			byte[] Buf = null;
			try {
				// Rewrites the same 512 bytes that ReadHeader reads; the rest of a 4096-byte
				// header sector keeps what CreateNew wrote there.
				FStream.Position = FStreamOffset;
				SBUtils.__Global.SetLength(ref Buf, 512);
				SBCompoundFileBase.__Global.GetByteArrayFromCompoundFileHeader(FHeader, ref Buf, 0);
				try {
					FStream.Write(Buf, 0, (Buf != null ? Buf.Length : 0));
				} catch (System.Exception E) {
					// When the shared handler asks for it, the original exception propagates
					// unchanged; otherwise it is replaced by a write error with this code. The
					// same pattern recurs at every write below.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
						throw;
					throw new EElCompoundFileWriteError(734485, "Failed to write header");
				}
			} finally {
				SBUtils.__Global.ReleaseArray(ref Buf);
			}
		}
		
		/// <include file="cmpdfileste.xml" path="TTElCompoundFileStorage.ReadSiblings1"/>
		protected internal void ReadSiblings(TElCompoundFileStorageEntry ParentStorage, uint SID)
		{
			TElCompoundFileStorage __self = this;
			SBCompoundFileBase.TSBCompoundFileDirectoryEntry DirEntry = default(SBCompoundFileBase.TSBCompoundFileDirectoryEntry);
			TElCompoundFileCustomEntry Entry;
			
			// uint.MaxValue marks an absent sibling or child link and ends this branch of the
			// walk.
			if (SID == uint.MaxValue)
				return ;
			
			// Values above 4294967290 are reserved markers, not directory indices, so they are
			// rejected.
			if (SID > 4294967290U)
				throw new EElCompoundFileStructureError(734507, "SID exceeds maximum limits ({0})", (int)(SID));
			
			// A SID already present in FEntries means two links reach the same record; rejecting
			// it stops cycles from recursing forever and stops one entry from being added under
			// two parents.
			if ((long)(SID) < (FEntries != null ? FEntries.Length : 0) && FEntries[(int)(SID)] != null)
				throw new EElCompoundFileStructureError(734506, "Directory entry is referenced more than once ({0})", (int)(SID));
			
			// Records are 128 bytes, so SID 3 is read from position 384 of the directory stream.
			FDirectoryStream.Position = (long)(int)(SID * 128);
			DirEntry.Initialize();
			if (FDirectoryStream.Read(ref DirEntry) != 128)
				throw new EElCompoundFileReadError(734480, "Failed to read directory entry ({0})", (int)(SID));
			
			// Object type 1 becomes a storage entry and type 2 a stream entry; any other value,
			// including the root's type 5, is a structure error here.
			if (DirEntry.ObjectType == 1) {
				Entry = new TElCompoundFileStorageEntry(this);
				Entry.Init(SID, DirEntry);
				ParentStorage.AddChild(Entry);
			} else if (DirEntry.ObjectType == 2) {
				Entry = new TElCompoundFileStreamEntry(this);
				Entry.Init(SID, DirEntry);
				ParentStorage.AddChild(Entry);
			} else
				throw new EElCompoundFileStructureError(734506, "Invalid object type for the directory entry ({0})", (int)(SID));
			
			// The entry is registered before recursing, so the duplicate check above sees it if a
			// later link points back to it.
			__self.SetEntry(SID, Entry);
			
			// Only storages have children; a storage's ChildID starts a new tree whose nodes are
			// all added to that storage.
			if (DirEntry.ObjectType == 1)
				__self.ReadSiblings(Entry as TElCompoundFileStorageEntry, DirEntry.ChildID);
			
			// Left and right siblings share the same parent, so the whole tree under one ChildID
			// is flattened into ParentStorage's child list, visiting node, then child subtree,
			// then left subtree, then right subtree.
			__self.ReadSiblings(ParentStorage, DirEntry.LeftSiblingID);
			__self.ReadSiblings(ParentStorage, DirEntry.RightSiblingID);
		}
		
		/// <summary>
		/// Returns the lowest SID whose slot in FEntries is null, or FEntries.Length when every
		/// slot is taken; for example, slots [root, null, entry] give 1, and an empty array gives
		/// 0.
		/// </summary>
		protected internal uint GetNewSID()
		{
			uint Result;
			Result = 0;
			while ((long)(Result) < (FEntries != null ? FEntries.Length : 0) && FEntries[(int)(Result)] != null)
				Result = Result + 1;
			return Result;
		}
		
		/// <include file="cmpdfileste.xml" path="TTElCompoundFileStorage.AllocateFATSector1"/>
		protected internal void AllocateFATSector()
		{
			// Last, previous FAT sector SID, next FAT sector SID
			
			// Load previous DIFAT
			// Allocate new FAT sector
			
			byte[] Buf = null;
			byte[] DIFATBuf = null;
			byte[] Tmp = null;
			if (FIsReadOnly)
				throw new EElCompoundFileError(734465, "Cannot write data (storage is read-only)");
			try {
				// Buf, filled with 0xFF bytes, serves both as the blank new FAT sector, whose
				// entries are all free, and as the body of a new DIFAT sector, whose slots are all
				// unused.
				SBUtils.__Global.SetLength(ref Buf, FSectorSize);
				SBUtils.__Global.FillChar(Buf, FSectorSize, 255, 0);
				// Last is the SID of the first sector slot past the stream's end, where the new
				// sector goes. With offset 0, 512-byte sectors and a 2560-byte stream, (2560 - 1)
				// / 512 = 4, and sector 4 starts at (4 + 1) * 512 = 2560.
				uint Last = (uint)((FStream.Length - FStreamOffset - 1) / FSectorSize);
				// Next stays uint.MaxValue unless a new DIFAT sector is created; it then ends as
				// that sector's SID so that the sector's FAT entry can be marked.
				uint Next = uint.MaxValue;
				int i;
				// k is the slot found for the new FAT sector's SID, or -1 when the current DIFAT
				// location is full.
				int k = -1;
				int tempInt1;
				// With no DIFAT sectors yet, the new FAT sector's SID goes into the first free
				// slot of the header's DIFAT array.
				if (FDIFSectorLast == 4294967294U) {
					// Header DIFAT chain
					for (i = 0, tempInt1 = (FHeader.DIFAT != null ? FHeader.DIFAT.Length : 0) - 1; i <= tempInt1; i++) {
						if (FHeader.DIFAT[i] == uint.MaxValue)
						{
							k = i;
							break;
						}
					}
					// When the header array is full, the first DIFAT sector will be created at
					// Last, so the header's chain start points there.
					if (k < 0)
						FHeader.FirstDIFATSector = Last;
					else
						FHeader.DIFAT[k] = Last;
				} else {
					// DIFAT chain
					SBUtils.__Global.SetLength(ref DIFATBuf, FSectorSize);
					// Reads the last DIFAT sector to look for a free 4-byte slot.
					FStream.Position = FStreamOffset + (FDIFSectorLast + 1) * FSectorSize;
					if (FStream.Read(DIFATBuf, 0, FSectorSize) != FSectorSize)
						throw new EElCompoundFileReadError(734468, "Failed to read DIFAT sector ({0})", (int)(FDIFSectorLast));
					
					i = 0;
					// The bound stops before the final 4 bytes, which hold the link to the next
					// DIFAT sector and are never used as a slot.
					while (i < (DIFATBuf != null ? DIFATBuf.Length : 0) - 4) {
						// there is a free entry for the FAT sector in the DIFAT sector
						if (DIFATBuf[i] == 255 && DIFATBuf[i + 1] == 255 && DIFATBuf[i + 2] == 255 && DIFATBuf[i + 3] == 255) {
							k = i;
							break;
						}
						i = i + 4;
					}
					// A full sector gets its link field set to Last, where the new DIFAT sector
					// will be created; otherwise the free slot gets the FAT sector's SID. The
					// sector is written back in both cases.
					if (k < 0)
						SBUtils.__Global.PlaceIntToByteArray(ref DIFATBuf, (DIFATBuf != null ? DIFATBuf.Length : 0) - 4, Last);
					else
						SBUtils.__Global.PlaceIntToByteArray(ref DIFATBuf, k, Last);
					FStream.Position = FStreamOffset + (FDIFSectorLast + 1) * FSectorSize;
					try {
						FStream.Write(DIFATBuf, 0, FSectorSize);
					} catch (System.Exception E) {
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw ;
						throw new EElCompoundFileWriteError(734469, "Failed to write DIFAT sector ({0})", (int)(FDIFSectorLast));
					}
				}
				
				// From here a DIFAT sector is built at Last, and the FAT sector moves to the slot
				// after it.
				if (k < 0) {
					// DIFAT chain is allocated, but the last DIFAT sector has no free entry
					FHeader.DIFATSectorsCount = FHeader.DIFATSectorsCount + 1;
					
					// add new DIFAT sector to chain
					FDIFSectorLast = Last;
					// Writing a whole sector at Last appends it, growing the stream by one sector.
					FStream.Position = FStreamOffset + (Last + 1) * FSectorSize;
					try {
						FStream.Write(Buf, 0, FSectorSize);
					} catch (System.Exception E) {
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw ;
						throw new EElCompoundFileWriteError(734469, "Failed to write DIFAT sector ({0})", (int)(Last));
					}
					
					// The last 4 bytes of the new DIFAT sector get 4294967294, the value on which
					// Open's DIFAT loop stops, so the chain ends here.
					FStream.Position = FStreamOffset + (Last + 2) * FSectorSize - 4;
					Next = 4294967294U;
					try {
						SBUtils.__Global.SetLength(ref Tmp, 4);
						SBUtils.__Global.PlaceIntToByteArray(ref Tmp, 0, Next);
						FStream.Write(Tmp, 0, 4);
					} catch (System.Exception E) {
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw ;
						throw new EElCompoundFileWriteError(734469, "Failed to write DIFAT sector ({0})", (int)(Last));
					}
					
					// change DIFAT last sector to current
					Next = Last;
					// Next now holds the DIFAT sector's SID; because the write above grew the
					// stream, recomputing Last gives the following slot, Last + 1, for the FAT
					// sector.
					Last = (uint)((FStream.Length - FStreamOffset - 1) / FSectorSize); // a DIFAT sector just allocated
					
					// update last DIFAT sector SID
					FStream.Position = FStreamOffset + (Next + 1) * FSectorSize;
					try {
						SBUtils.__Global.SetLength(ref Tmp, 4);
						SBUtils.__Global.PlaceIntToByteArray(ref Tmp, 0, Last);
						FStream.Write(Tmp, 0, 4);
					} catch (System.Exception E) {
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw ;
						throw new EElCompoundFileWriteError(734469, "Failed to write DIFAT sector ({0})", (int)(Next));
					}
					
				}
				
				// The FAT sector is added to the FAT stream and its size grows by one sector
				// before the write, so the write at the old end lands in sector Last and fills it
				// with free entries.
				FHeaderChanged = true;
				FHeader.FATSectorsCount = FHeader.FATSectorsCount + 1;
				FFATStream.Position = FFATStream.Size;
				FFATStream.AddSector(Last);
				FFATStream.FSize = FFATStream.FSectorsCount * FSectorSize;
				
				// Write FAT sector to stream
				if (FFATStream.Write(Buf, FSectorSize) != FSectorSize)
					throw new EElCompoundFileWriteError(734471, "Failed to write FAT sector ({0})", (int)(Last));
				
				// Each FAT entry is 4 bytes, so sector Last's own entry sits at 4 * Last; marking
				// it as a FAT sector keeps allocation from handing it out.
				FFATStream.Position = (long)(4 * Last);
				
				// fat sector SID = FATSECT
				Last = 4294967293U;
				if (FFATStream.Write(Last) != 4)
					throw new EElCompoundFileWriteError(734473, "Failed to write FAT ({0})", (int)(Last));
				
				// When a DIFAT sector was created, its FAT entry is marked 4294967292 for the same
				// reason.
				if (Next != uint.MaxValue) {
					FFATStream.Position = (long)(4 * Next);
					
					// previous DIFAT sector SID = DIFSECT
					Last = 4294967292U;
					if (FFATStream.Write(Last) != 4)
						throw new EElCompoundFileWriteError(734473, "Failed to write FAT ({0})", (int)(Next));
				}
			} finally {
				SBUtils.__Global.ReleaseArray(ref Buf);
				SBUtils.__Global.ReleaseArray(ref DIFATBuf);
				SBUtils.__Global.ReleaseArray(ref Tmp);
			}
		}
		
		/// <include file="cmpdfileste.xml" path="TTElCompoundFileStorage.AllocateSectors1"/>
		protected internal void AllocateSectors(TElCompoundFileVirtualStream Stream, int Count)
		{
			TElCompoundFileStorage __self = this;
			byte[] Buf = null;
			// The FAT grows only through AllocateFATSector, so the FAT stream cannot use this
			// path.
			if ((object) Stream == (object) FFATStream)
				throw new EElCompoundFileError(734490, "Cannot allocate sectors for the FAT stream");
			
			if (FIsReadOnly)
				throw new EElCompoundFileError(734465, "Cannot write data (storage is read-only)");
			
			try {
				
				long Save;
				uint Ofs;
				uint SID;
				uint Last;
				// Last is the current tail of the stream's chain, or uint.MaxValue for an empty
				// stream, so that no link is written for its first new sector.
				if (Stream.FSectorsCount > 0)
					Last = Stream.FSectors[Stream.FSectorsCount - 1];
				else
					Last = uint.MaxValue;
				// SectorsPerLoad is the number of 4-byte entries in one FAT sector. With 512-byte
				// sectors it is 128, so FFirstFreeSector 300 gives FAT sector 300 / 128 = 2 at
				// position 1024, and Ofs becomes 256, the SID of that sector's first entry.
				uint SectorsPerLoad = (uint)(FSectorSize >> 2);
				SBUtils.__Global.SetLength(ref Buf, FSectorSize);
				Ofs = FFirstFreeSector / SectorsPerLoad; // 4 bytes per entry
				FFATStream.FPosition = (long)(Ofs * FSectorSize);
				Ofs = Ofs * SectorsPerLoad;
				SID = uint.MaxValue;
				
				while (Count > 0) {
					// if need to resize the table
					if (FFATStream.FPosition == FFATStream.Size) {
						Save = FFATStream.Position;
						__self.AllocateFATSector();
						FFATStream.Position = Save;
					}
					// load FAT table
					if (FFATStream.Read(Buf, FSectorSize) != FSectorSize)
						throw new EElCompoundFileReadError(734470, "Failed to read FAT sector ({0})", (int)(Ofs / SectorsPerLoad));
					
					int i = 0;
					bool Saved = false;
					while (i < (Buf != null ? Buf.Length : 0)) {
						// An entry of four 0xFF bytes is free. Its SID is Ofs plus the entry
						// index; for example, byte 40 in the sector at Ofs 256 is SID 266. The
						// entry is marked as the chain's end at once.
						if (Buf[i] == 255 && Buf[i + 1] == 255 && Buf[i + 2] == 255 && Buf[i + 3] == 255) {
							SID = Ofs + (uint)(i >> 2);
							SBUtils.__Global.PlaceIntToByteArray(ref Buf, i, 4294967294U);
							Stream.AddSector(SID);
							// The previous tail, if any, is linked to the new SID. If its entry
							// lies in the loaded buffer, it is patched there, because a direct FAT
							// write would be overwritten by the buffer write-back; otherwise it is
							// written straight to the FAT stream and the position is restored.
							if (Last <= 4294967290U) {
								// store new chaining mark
								if (Last >= Ofs && (long)(Last - Ofs) < SectorsPerLoad)
									SBUtils.__Global.PlaceIntToByteArray(ref Buf, (int)((Last - Ofs) * 4), SID);
								else {
									Save = FFATStream.Position;
									FFATStream.Position = (long)(Last * 4);
									if (FFATStream.Write(SID) != 4)
										throw new EElCompoundFileWriteError(734473, "Failed to write FAT ({0})", (int)(Last));
									FFATStream.Position = Save;
								}
								
							}
							
							// store the file size
							Save = FStreamOffset + (SID + 2) * FSectorSize;
							if (FStream.Length < Save) {
								if (FStream.Position > Save)
									FStream.Position = Save;
								FStream.SetLength(Save);
							}
							
							Last = SID;
							// The scan start moves to the sector just taken, so the next call
							// begins in this FAT sector.
							FFirstFreeSector = SID;
							
							Saved = true;
							Count--;
							// Stopping here leaves the remaining entries unread; the outer loop
							// also ends because Count is zero.
							if (Count <= 0)
								break;
						}
						
						// try to find a free entry
						i = i + 4;
					}
					
					// save the FAT table
					if (Saved) {
						// Only a sector where something was taken is written back, one sector
						// before the current position, which is where it was read from.
						FFATStream.Position = FFATStream.Position - FSectorSize;
						if (FFATStream.Write(Buf, FSectorSize) != FSectorSize)
							throw new EElCompoundFileWriteError(734473, "Failed to write FAT sector ({0})", (int)(Ofs / SectorsPerLoad));
					}
					
					// Ofs moves to the first SID of the next FAT sector, which is also where the
					// FAT position now stands.
					Ofs = Ofs + SectorsPerLoad;
				}
				
				// SID stays uint.MaxValue only when nothing was allocated, as with Count 0;
				// otherwise the final allocated sector is zero-filled on the stream.
				if (SID < uint.MaxValue) {
					// clear out the last sector
					SBUtils.__Global.FillChar(Buf, FSectorSize, 0, 0);
					FStream.Position = FStreamOffset + (SID + 1) * FSectorSize;
					try {
						FStream.Write(Buf, 0, FSectorSize);
					} catch (System.Exception E) {
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw ;
						throw new EElCompoundFileWriteError(734478, "Failed to write sector ({0})", (int)(SID));
					}
				}
				
			} finally {
				SBUtils.__Global.ReleaseArray(ref Buf);
			}
		}
		
		/// <include file="cmpdfileste.xml" path="TTElCompoundFileStorage.FreeSectors1"/>
		protected internal void FreeSectors(TElCompoundFileVirtualStream Stream, int Count)
		{
			uint Ofs;
			
			if (FIsReadOnly)
				throw new EElCompoundFileError(734465, "Cannot write data (storage is read-only)");
			
			// Count is clamped to the chain's length, so asking for more frees the whole chain.
			if (Stream.FSectorsCount < Count)
				Count = Stream.FSectorsCount;
			
			Ofs = uint.MaxValue;
			// Frees the last Count sectors of the chain by writing uint.MaxValue, the free marker
			// AllocateSectors looks for, into each FAT entry at SID * 4, and lowers the scan start
			// to the smallest freed SID.
			for (int i = Stream.FSectorsCount - Count, tempInt2 = Stream.FSectorsCount - 1; i <= tempInt2; i++) {
				if (FFirstFreeSector > Stream.FSectors[i])
					FFirstFreeSector = Stream.FSectors[i];
				FFATStream.Position = (long)(Stream.FSectors[(int)(i)] * 4);
				if (FFATStream.Write(Ofs) != 4)
					throw new EElCompoundFileWriteError(734473, "Failed to write FAT ({0})", (int)(Stream.FSectors[(int)(i)]));
			}
			
			// The chain is shortened, and the new tail, if one remains, gets the end-of-chain
			// value so it no longer links to a freed sector. The underlying stream keeps its
			// length.
			Stream.FSectorsCount = Stream.FSectorsCount - Count;
			if (Stream.FSectorsCount > 0) {
				Ofs = 4294967294U;
				FFATStream.Position = (long)(Stream.FSectors[(int)(Stream.FSectorsCount - 1)] * 4);
				if (FFATStream.Write(Ofs) != 4)
					throw new EElCompoundFileWriteError(734473, "Failed to write FAT ({0})", (int)(Stream.FSectors[(int)(Stream.FSectorsCount - 1)]));
			}
		}
		
		/// <include file="cmpdfileste.xml" path="TTElCompoundFileStorage.AllocateMiniSectors1"/>
		protected internal void AllocateMiniSectors(TElCompoundFileVirtualStream Stream, int Count)
		{
			byte[] Buf = null;
			if (FIsReadOnly)
				throw new EElCompoundFileError(734465, "Cannot write data (storage is read-only)");
			try {
				long Save;
				uint Ofs;
				uint SID;
				uint Last;
				if (Stream.FSectorsCount > 0)
					Last = Stream.FSectors[Stream.FSectorsCount - 1];
				else
					Last = uint.MaxValue;
				// Entries per Mini FAT sector, based on the regular sector size because the Mini
				// FAT is stored in regular sectors.
				uint SectorsPerLoad = (uint)(FSectorSize >> 2);
				SBUtils.__Global.SetLength(ref Buf, FSectorSize);
				// The scan always starts at the first Mini FAT entry, since no scan start is kept
				// for mini sectors.
				FMiniFATStream.FPosition = 0;
				Ofs = 0;
				while (Count > 0) {
					// if need to resize the table
					if (FMiniFATStream.FPosition == FMiniFATStream.Size) {
						SBUtils.__Global.FillChar(Buf, FSectorSize, 255, 0);
						if (FMiniFATStream.Write(Buf, FSectorSize) != FSectorSize)
							throw new EElCompoundFileWriteError(734475, "Failed to write Mini FAT sector ({0})", (int)(Ofs / SectorsPerLoad));
					}
					else if (FMiniFATStream.Read(Buf, FSectorSize) != FSectorSize)
						throw new EElCompoundFileReadError(734474, "Failed to read Mini FAT sector ({0})", (int)(Ofs / SectorsPerLoad));
					
					int i = 0;
					bool Saved = false;
					while (i < (Buf != null ? Buf.Length : 0)) {
						// Free entries are found, marked and linked as in AllocateSectors, but the
						// file length is not changed here and no zero-fill follows.
						if (Buf[i] == 255 && Buf[i + 1] == 255 && Buf[i + 2] == 255 && Buf[i + 3] == 255) {
							SID = Ofs + (uint)(i >> 2);
							SBUtils.__Global.PlaceIntToByteArray(ref Buf, i, 4294967294U);
							Stream.AddSector(SID);
							if (Last <= 4294967290U) {
								// store new chaining mark
								if (Last >= Ofs && (long)(Last - Ofs) < SectorsPerLoad)
									SBUtils.__Global.PlaceIntToByteArray(ref Buf, (int)((Last - Ofs) * 4), SID);
								else {
									Save = FMiniFATStream.Position;
									FMiniFATStream.Position = (long)(Last * 4);
									if (FMiniFATStream.Write(SID) != 4)
										throw new EElCompoundFileWriteError(734477, "Failed to write Mini FAT ({0})", (int)(Last));
									FMiniFATStream.Position = Save;
								}
								
							}
							
							Last = SID;
							Saved = true;
							Count--;
							if (Count <= 0)
								break;
						}
						
						// try to find a free entry
						i = i + 4;
					}
					
					// save the FAT table
					if (Saved) {
						FMiniFATStream.Position = FMiniFATStream.Position - FSectorSize;
						if (FMiniFATStream.Write(Buf, FSectorSize) != FSectorSize)
							throw new EElCompoundFileWriteError(734475, "Failed to write Mini FAT sector ({0})", (int)(Ofs / SectorsPerLoad));
					}
					
					Ofs = Ofs + SectorsPerLoad;
				}
				
			} finally {
				SBUtils.__Global.ReleaseArray(ref Buf);
			}
		}
		
		/// <include file="cmpdfileste.xml" path="TTElCompoundFileStorage.FreeMiniSectors1"/>
		protected internal void FreeMiniSectors(TElCompoundFileVirtualStream Stream, int Count)
		{
			uint Ofs;
			
			if (FIsReadOnly)
				throw new EElCompoundFileError(734465, "Cannot write data (storage is read-only)");
			
			// Same steps as FreeSectors, applied to the Mini FAT and without a scan start to
			// lower.
			if (Stream.FSectorsCount < Count)
				Count = Stream.FSectorsCount;
			
			Ofs = uint.MaxValue;
			for (int i = Stream.FSectorsCount - Count, tempInt2 = Stream.FSectorsCount - 1; i <= tempInt2; i++) {
				FMiniFATStream.Position = (long)(Stream.FSectors[(int)(i)] * 4);
				if (FMiniFATStream.Write(Ofs) != 4)
					throw new EElCompoundFileWriteError(734477, "Failed to write Mini FAT ({0})", (int)(Stream.FSectors[(int)(i)]));
			}
			
			Stream.FSectorsCount = Stream.FSectorsCount - Count;
			if (Stream.FSectorsCount > 0) {
				Ofs = 4294967294U;
				FMiniFATStream.Position = (long)(Stream.FSectors[(int)(Stream.FSectorsCount - 1)] * 4);
				if (FMiniFATStream.Write(Ofs) != 4)
					throw new EElCompoundFileWriteError(734477, "Failed to write Mini FAT ({0})", (int)(Stream.FSectors[(int)(Stream.FSectorsCount - 1)]));
			}
		}
		
		/// <include file="cmpdfileste.xml" path="TTElCompoundFileStorage.UpdateDirectoryEntries1"/>
		protected internal void UpdateDirectoryEntries()
		{
			TElCompoundFileCustomEntry Current;
			// Copies each entry's in-memory color and its left, right and child links into its raw
			// directory record, setting FChanged on any record that differs so that Flush writes
			// it.
			for (int i = 0, tempInt2 = (FEntries != null ? FEntries.Length : 0) - 1; i <= tempInt2; i++) {
				if (FEntries[i] != null) {
					Current = FEntries[i];
					
					// Update DirEntries
					if (Current.FColor != Current.FDirEntry.ColorFlag) {
						Current.FDirEntry.ColorFlag = Current.FColor;
						// A color change alone does not mark the root (SID 0) as changed.
						if (Current.FSID != 0)
							Current.FChanged = true;
					}
					
					// The links are read without null checks, so every entry's left, right and
					// child references must hold an entry or the shared sentinel node, as Open and
					// CreateNew set for the root.
					if (Current.FDirEntry.LeftSiblingID != Current.FLeftEntry.FSID) {
						Current.FDirEntry.LeftSiblingID = Current.FLeftEntry.FSID;
						Current.FChanged = true;
					}
					
					if (Current.FDirEntry.RightSiblingID != Current.FRightEntry.FSID) {
						Current.FDirEntry.RightSiblingID = Current.FRightEntry.FSID;
						Current.FChanged = true;
					}
					
					if (Current.FDirEntry.ChildID != Current.FChildEntry.FSID) {
						Current.FDirEntry.ChildID = Current.FChildEntry.FSID;
						Current.FChanged = true;
					}
				}
			}
		}
		
		/// <include file="cmpdfileste.xml" path="TTElCompoundFileStorage.Create1"/>
		public TElCompoundFileStorage() : base()
		{
			// Starts with no stream and an empty entry table; CreateNew or Open must run before
			// use.
			FStreamList = new SBLists.ArrayList();
			
			FEntries = new TElCompoundFileCustomEntry[0];
		}
		
		public override void  Destroy()
		{
			TElCompoundFileStorage __self = this;
			// Close runs first, so pending changes are flushed and streams freed while the list
			// still exists; the header is released only after that.
			__self.Close();
			{
				FHeader.Release();
			}
			
			object tempRefparam1 = FStreamList;
			SBUtils.__Global.FreeAndNil(ref tempRefparam1);
			FStreamList = (SBLists.ArrayList) tempRefparam1;
			
			FEntries = null;
			
			base.Destroy();
		}
		
		/// <include file="cmpdfileste.xml" path="TTElCompoundFileStorage.CreateNew2"/>
		public void  CreateNew(string FileName, int Version)
		{
			TElCompoundFileStorage __self = this;
			// FileMode.Create makes or truncates the file; the storage owns this stream, so Close
			// disposes it.
			System.IO.FileStream Stream = new System.IO.FileStream(FileName, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.Read);
			__self.CreateNew(Stream, Version, true);
		}
		
		/// <include file="cmpdfileste.xml" path="TTElCompoundFileStorage.CreateNew3"/>
		public void  CreateNew(System.IO.Stream Stream, int Version)
		{
			TElCompoundFileStorage __self = this;
			// The caller keeps ownership of the stream.
			__self.CreateNew(Stream, Version, false);
		}
		
		/// <include file="cmpdfileste.xml" path="TTElCompoundFileStorage.CreateNew4"/>
		public void  CreateNew(System.IO.Stream Stream, int Version, bool OwnStream)
		{
			TElCompoundFileStorage __self = this;
			SBCompoundFileBase.TSBCompoundFileDirectoryEntry DirEntry = default(SBCompoundFileBase.TSBCompoundFileDirectoryEntry);
			string S;
			
			// The license check runs before any state changes.
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && (!SBUtils.__Global.SwSPackageIncluded(21)))
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			
			// Any storage already open is flushed and closed before the new one replaces it.
			__self.Close();
			
			byte[] Tmp = null;
			
			if (Stream == null)
				throw new EElCompoundFileError(734494, "No Stream Available");
			
			if (Version != 3 && Version != 4)
				throw new EElCompoundFileStructureError(734497, "Unsupported file version");
			
			try {
				
				SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
				FStream = Stream;
				// The compound file starts at the stream's current position, not necessarily at 0.
				FStreamOffset = Stream.Position;
				FOwnStream = OwnStream;
				FIsReadOnly = false;
				TElCompoundFileStorage enclosingInstance = this;
				int i;
				__self.FHeader = default(SBCompoundFileBase.TSBCompoundFileHeader);
				// Create the header
				FHeader.Initialize();
				SBUtils.__Global.SBMove(__Global.CompoundFileSignature, 0, FHeader.Signature, 0, 8);
				FHeader.MinorVersion = 62;
				FHeader.MajorVersion = (ushort) Version;
				FHeader.ByteOrder = 65534;
				// Version 3 uses 512-byte sectors (shift 9) and version 4 uses 4096-byte ones
				// (shift 12); mini sectors are 1 << 6 = 64 bytes.
				if (Version == 3)
					FHeader.SectorShift = 9;
				else
					FHeader.SectorShift = 12;
				FHeader.MiniSectorShift = 6;
				FHeader.MiniStreamCutoffSize = 4096;
				FSectorSize = 1 << (int)(FHeader.SectorShift);
				FMiniSectorSize = 1 << FHeader.MiniSectorShift;
				FMiniSectorCutoffSize = FHeader.MiniStreamCutoffSize;
				
				// create the header sector on stream
				SBUtils.__Global.SetLength(ref Tmp, FSectorSize);
				try {
					// A zeroed sector is written first, so the stream already holds the header
					// slot and the first data sector begins at FStreamOffset + FSectorSize;
					// WriteHeader later fills its first 512 bytes.
					FStream.Write(Tmp, 0, FSectorSize);
				} catch (System.Exception E) {
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
						throw ;
					throw new EElCompoundFileWriteError(734479, "Failed to write first sector");
				}
				
				int tempInt1;
				// All header DIFAT slots start free, and the DIFAT, directory and Mini FAT chains
				// start empty (4294967294).
				for (i = 0, tempInt1 = (FHeader.DIFAT != null ? FHeader.DIFAT.Length : 0) - 1; i <= tempInt1; i++)
				{
					FHeader.DIFAT[i] = uint.MaxValue;
				}
				FHeader.FirstDIFATSector = 4294967294U;
				FHeader.FirstDirectorySector = 4294967294U;
				FHeader.FirstMiniFATSector = 4294967294U;
				
				// No DIFAT sectors exist yet, so AllocateFATSector will use the header's array.
				FDIFSectorLast = 4294967294U;
				
				
				FFATStream = new TElCompoundFileTableStream(__self);
				FMiniFATStream = new TElCompoundFileTableStream(__self);
				FDirectoryStream = new TElCompoundFileDirectoryStream(__self);
				FMiniStream = new TElCompoundFileVirtualStream(__self);
				
				// Create root entry
				DirEntry = default(SBCompoundFileBase.TSBCompoundFileDirectoryEntry);
				DirEntry.Initialize();
				S = "Root Entry";
				// The name is copied into the record; NameLength counts UTF-16 bytes plus a 2-byte
				// terminator, so 10 characters give 22.
				S.CopyTo(0, DirEntry.Name, 0, (S != null ? S.Length : 0));
				DirEntry.NameLength = (ushort)((((S != null ? S.Length : 0) << 1) + 2));
				// Type 5 is the root type that Open requires; all links are absent and the mini
				// stream is empty.
				DirEntry.ObjectType = 5;
				DirEntry.ColorFlag = 1;
				DirEntry.LeftSiblingID = uint.MaxValue;
				DirEntry.RightSiblingID = uint.MaxValue;
				DirEntry.ChildID = uint.MaxValue;
				DirEntry.StartingSector = 4294967294U;
				
				// The root record is the first one written to the empty directory stream, so it
				// occupies SID 0.
				if (FDirectoryStream.Write(DirEntry) != 128)
					throw new EElCompoundFileWriteError(734483, "Failed to write root entry");
				
				// The root's links start at the shared sentinel, the form UpdateDirectoryEntries
				// expects.
				FRootEntry = new TElCompoundFileStorageEntry(__self);
				FRootEntry.FLeftEntry = __Global.SentinelNode;
				FRootEntry.FRightEntry = __Global.SentinelNode;
				FRootEntry.FChildEntry = __Global.SentinelNode;
				FRootEntry.Init(0, DirEntry);
				enclosingInstance.SetEntry(0, FRootEntry);
				
				// Update header values
				FHeader.FATSectorsCount = (uint) FFATStream.FSectorsCount;
				if (FDirectoryStream.FSectorsCount > 0)
					FHeader.FirstDirectorySector = FDirectoryStream.FSectors[0];
				
				if (Version > 3)
					FHeader.DirectorySectorsCount = (uint) FDirectoryStream.FSectorsCount;
				
				FHeader.MiniFATSectorsCount = (uint) FMiniFATStream.FSectorsCount;
				if (FMiniFATStream.FSectorsCount > 0)
					FHeader.FirstMiniFATSector = FMiniFATStream.FSectors[0];
				
				// write the header and set the header writing flag to False
				__self.WriteHeader();
				FHeaderChanged = false;
				
			} finally {
				SBUtils.__Global.ReleaseArray(ref Tmp);
			}
		}
		
		/// <include file="cmpdfileste.xml" path="TTElCompoundFileStorage.Open2"/>
		public void  Open(string FileName, bool ReadOnly)
		{
			TElCompoundFileStorage __self = this;
			System.IO.Stream Stream;
			__self.Close();
			
			// Read-only mode opens the file with read access only; both modes let other handles
			// read, and the storage owns the stream.
			if (ReadOnly)
				Stream = new System.IO.FileStream(FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
			else
				Stream = new System.IO.FileStream(FileName, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.Read);
			
			__self.Open(Stream, true, ReadOnly);
		}
		
		/// <include file="cmpdfileste.xml" path="TTElCompoundFileStorage.Open3"/>
		public void  Open(System.IO.Stream Stream)
		{
			TElCompoundFileStorage __self = this;
			// Opens for writing without taking ownership of the stream.
			__self.Open(Stream, false, false);
		}
		
		/// <include file="cmpdfileste.xml" path="TTElCompoundFileStorage.Open4"/>
		public void  Open(System.IO.Stream Stream, bool OwnStream)
		{
			TElCompoundFileStorage __self = this;
			__self.Open(Stream, OwnStream, false);
		}
		
		/// <include file="cmpdfileste.xml" path="TTElCompoundFileStorage.Open5"/>
		public void  Open(System.IO.Stream Stream, bool OwnStream, bool ReadOnly)
		{
			TElCompoundFileStorage __self = this;
			SBCompoundFileBase.TSBCompoundFileDirectoryEntry DirEntry = default(SBCompoundFileBase.TSBCompoundFileDirectoryEntry);
			uint[] Buf = null;
			byte[] Tmp = null;
			int i;
			
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && (!SBUtils.__Global.SwSPackageIncluded(21)))
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			
			__self.Close();
			if (Stream == null)
				throw new EElCompoundFileError(734494, "No Stream Available");
			try {
				
				SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
				// Read header sector
				FStream = Stream;
				// The data begins at the stream's current position, and at least 512 bytes must
				// remain after it for the header.
				FStreamOffset = Stream.Position;
				FOwnStream = OwnStream;
				FIsReadOnly = ReadOnly;
				if (Stream.Length - Stream.Position < 512)
					throw new EElCompoundFileReadError(734495, "File too small for compound file header");
				__self.ReadHeader();
				
				// Check the file
				if (!(SBUtils.__Global.CompareMem(FHeader.Signature, __Global.CompoundFileSignature)) && !(SBUtils.__Global.CompareMem(FHeader.Signature, __Global.CompoundFileSignatureBeta)))
					throw new EElCompoundFileStructureError(734496, "Invalid file signature");
				
				if (FHeader.MajorVersion != 3 && FHeader.MajorVersion != 4)
					throw new EElCompoundFileStructureError(734497, "Unsupported file version");
				
				if (FHeader.ByteOrder != 65534)
					throw new EElCompoundFileStructureError(734498, "Unsupported byte order");
				
				// A sector shift of 9 to 12 allows sectors of 512 to 4096 bytes; the mini sector
				// shift must be at least 6, that is, at least 64 bytes.
				if (FHeader.SectorShift < 9 || FHeader.SectorShift > 12)
					throw new EElCompoundFileStructureError(734499, "Invalid sector size");
				
				if (FHeader.MiniSectorShift < 6)
					throw new EElCompoundFileStructureError(734500, "Invalid mini sector size");
				
				FSectorSize = 1 << (int)(FHeader.SectorShift);
				FMiniSectorSize = 1 << FHeader.MiniSectorShift;
				FMiniSectorCutoffSize = FHeader.MiniStreamCutoffSize;
				
				// Create FAT stream
				FFATStream = new TElCompoundFileTableStream(__self);
				
				// Load FAT stream DIFAT entries of the header
				int tempInt1;
				// The header's DIFAT array is read only up to FATSectorsCount entries, and free
				// slots are skipped.
				for (i = 0, tempInt1 = (int)(SBUtils.__Global.Min((long)((FHeader.DIFAT != null ? FHeader.DIFAT.Length : 0)), (long)FHeader.FATSectorsCount) - 1); i <= tempInt1; i++)
				{
					if (FHeader.DIFAT[i] != uint.MaxValue)
						FFATStream.AddSector(FHeader.DIFAT[i]);
				}
				
				// Load FAT stream DIFAT entries from the DIFAT sectors
				FDIFSectorLast = FHeader.FirstDIFATSector;
				uint t = 0;
				if (FDIFSectorLast != 4294967294U) {
					SBUtils.__Global.SetLength(ref Buf, FSectorSize / 4);
					SBUtils.__Global.SetLength(ref Tmp, FSectorSize);
					while (true) {
						// t counts the DIFAT sectors read; going past the header's count aborts
						// the walk, so a looping chain cannot run forever.
						t = t + 1;
						if (t > FHeader.DIFATSectorsCount)
							throw new EElCompoundFileStructureError(734501, "Invalid number of DIFAT sectors");
						FStream.Position = FStreamOffset + FSectorSize * (FDIFSectorLast + 1);
						if (FStream.Read(Tmp, 0, FSectorSize) != FSectorSize)
							throw new EElCompoundFileReadError(734468, "Failed to read DIFAT sector ({0})", (int)(FDIFSectorLast));
						
						// The sector's bytes are copied into an array of uints. Every value except
						// the last is a FAT sector SID; with 512-byte sectors that is 127 SIDs
						// plus a final link.
						SBUtils.__Global.SBMove(Tmp, 0, Buf, 0, FSectorSize);
						if (Buf != null)
						{
							for (i = 0; i < Buf.Length - 1; i++)
							{
								if (Buf[i] != uint.MaxValue)
									FFATStream.AddSector(Buf[i]);
							}
						}
						
						// A link of 4294967294 ends the chain; any other value is the next DIFAT
						// sector's SID.
						if (Buf[(Buf != null ? Buf.Length : 0) - 1] == 4294967294U)
							break;
						FDIFSectorLast = Buf[(Buf != null ? Buf.Length : 0) - 1];
					}
				}
				
				// The walked count must match the header exactly, including zero when no DIFAT
				// sector exists.
				if (t != FHeader.DIFATSectorsCount)
					throw new EElCompoundFileStructureError(734501, "Invalid number of DIFAT sectors");
				
				// The FAT's size is its sector count times the sector size, and that count must
				// equal the header's FATSectorsCount.
				FFATStream.FSize = FFATStream.FSectorsCount * FSectorSize;
				if (FFATStream.FSectorsCount != FHeader.FATSectorsCount)
					throw new EElCompoundFileStructureError(734502, "Invalid number of FAT sectors");
				
				// load Mini FAT entries from the chain of Mini FAT sectors
				FMiniFATStream = new TElCompoundFileTableStream(__self);
				// The Mini FAT and directory are set up from their start sectors in the header
				// only after the FAT is complete, and their sector counts are checked against the
				// header.
				FMiniFATStream.Init(FHeader.FirstMiniFATSector);
				if (FMiniFATStream.FSectorsCount != FHeader.MiniFATSectorsCount)
					throw new EElCompoundFileStructureError(734503, "Invalid number of Mini FAT sectors");
				
				// load directory entries from the chain of directory entry sectors		
				FDirectoryStream = new TElCompoundFileDirectoryStream(__self);
				FDirectoryStream.Init(FHeader.FirstDirectorySector);
				// Only version 4 headers carry a directory sector count to check.
				if (FHeader.MajorVersion > 3)
				{
					if (FDirectoryStream.FSectorsCount != FHeader.DirectorySectorsCount)
						throw new EElCompoundFileStructureError(734504, "Invalid number of directory entry sectors");
				}
				
				FDirectoryStream.Position = 0;
				DirEntry.Initialize();
				// The root is the first 128-byte record and must have type 5.
				if (FDirectoryStream.Read(ref DirEntry) != 128)
					throw new EElCompoundFileReadError(734482, "Failed to read root entry");
				
				if (DirEntry.ObjectType != 5)
					throw new EElCompoundFileStructureError(734505, "Invalid object type for root entry");
				
				FRootEntry = new TElCompoundFileStorageEntry(__self);
				FRootEntry.FLeftEntry = __Global.SentinelNode;
				FRootEntry.FRightEntry = __Global.SentinelNode;
				FRootEntry.FChildEntry = __Global.SentinelNode;
				FRootEntry.Init(0, DirEntry);
				TElCompoundFileStorage enclosingInstance_1 = this;
				enclosingInstance_1.SetEntry(0, FRootEntry);
				
				// load Mini Stream
				FMiniStream = new TElCompoundFileVirtualStream(__self);
				// The mini stream's start sector and size come from the root record.
				FMiniStream.Init(DirEntry.StartingSector, DirEntry.StreamSize, false);
				
				// The root may not have siblings; its ChildID starts the tree that ReadSiblings
				// walks.
				if (DirEntry.LeftSiblingID != uint.MaxValue || DirEntry.RightSiblingID != uint.MaxValue)
					throw new EElCompoundFileStructureError(734518, "Root entry has sibling entries");
				
				// load directory tree
				__self.ReadSiblings(FRootEntry, DirEntry.ChildID);
				
				
			} finally {
				SBUtils.__Global.ReleaseArray(ref Buf);
				SBUtils.__Global.ReleaseArray(ref Tmp);
			}
		}
		
		/// <include file="cmpdfileste.xml" path="TTElCompoundFileStorage.Close1"/>
		public void  Close()
		{
			TElCompoundFileStorage __self = this;
			int i;
			TElCompoundFileVirtualStream Stream;
			// Pending changes are flushed before anything is released.
			__self.Flush();
			for (i = 0; i <= FStreamList.Count - 1; i++)
			{
				Stream = FStreamList[i] as TElCompoundFileVirtualStream;
				
				// For whatever reason, we should clear the entry references
				// here to avoid AVs
				if (Stream.FStreamEntry != null)
				{
					Stream.FStreamEntry.FStream = null;
					Stream.FStreamEntry = null;
				}
				Stream.FStorage = null;
				
				
				object tempRefparam1 = Stream;
				SBUtils.__Global.FreeAndNil(ref tempRefparam1);
				Stream = (TElCompoundFileVirtualStream) tempRefparam1;
			}
			FStreamList.Clear();
			
			// Every entry is freed and the table emptied; then the table streams are dropped and
			// the DIFAT and free-sector state return to their starting values.
			for (i = 0; i <= (FEntries != null ? FEntries.Length : 0) - 1; i++)
			{
				if (FEntries[i] != null)
				{
					FEntries[i].Free();
					FEntries[i] = null;
				}
			}
			object tempRefparam2 = FEntries;
			SBUtils.__Global.SetLength(ref tempRefparam2, 0);
			FEntries = (TElCompoundFileCustomEntry[]) tempRefparam2;
			
			FRootEntry = null;
			FFATStream = null;
			FMiniFATStream = null;
			FMiniStream = null;
			FDirectoryStream = null;
			
			FDIFSectorLast = 4294967294U;
			FFirstFreeSector = 0;
			// The underlying stream is freed only if owned; a caller's stream is left open and
			// only the reference is dropped.
			if (FOwnStream) {
				object tempRefparam3 = FStream;
				SBUtils.__Global.FreeAndNil(ref tempRefparam3);
				FStream = (System.IO.Stream) tempRefparam3;
			} else
				FStream = null;
			FStreamOffset = 0;
			FOwnStream = false;
			FIsReadOnly = false;
			FHeaderChanged = false;
		}
		
		/// <include file="cmpdfileste.xml" path="TTElCompoundFileStorage.Flush1"/>
		public void  Flush()
		{
			TElCompoundFileStorage __self = this;
			int i;
			TElCompoundFileVirtualStream Stream;
			
			// Nothing is written without a stream or in read-only mode, so Close can call Flush on
			// a storage that was never opened.
			if (FStream == null || FIsReadOnly)
				return ;
			
			// Open streams flush first, since that can change the mini stream, the FAT and the
			// Mini FAT, which the steps below record.
			for (i = 0; i <= FStreamList.Count - 1; i++) {
				Stream = FStreamList[i] as TElCompoundFileVirtualStream;
				Stream.Flush();
			}
			
			// save changes to the Mini Stream from the root entry to the Mini Stream entry
			if (FRootEntry != null && FMiniStream != null && ((FMiniStream.Size != FRootEntry.FDirEntry.StreamSize || (FMiniStream.FSectorsCount > 0 && FMiniStream.FSectors[0] != FRootEntry.FDirEntry.StartingSector)) || (FMiniStream.FSectorsCount <= 0 && FRootEntry.FDirEntry.StartingSector != 4294967294U)))
			{
				if (FMiniStream.FSectorsCount > 0)
					FRootEntry.FDirEntry.StartingSector = FMiniStream.FSectors[0];
				else
					FRootEntry.FDirEntry.StartingSector = 4294967294U;
				FRootEntry.FDirEntry.StreamSize = FMiniStream.Size;
				FRootEntry.FChanged = true;
			}
			
			
			// update directory entries
			__self.UpdateDirectoryEntries();
			
			// save modified directory entries
			for (i = 0; i <= (FEntries != null ? FEntries.Length : 0) - 1; i++) {
				if (FEntries[i] != null && FEntries[i].FChanged)
				{
					// A record past the directory's end first grows the directory stream to that
					// record's start; for SID 10 that is 1280 bytes, and the 128-byte write then
					// extends it further.
					if ((int)(FEntries[i].FSID * 128) > FDirectoryStream.Size)
						FDirectoryStream.Size = (int)(FEntries[i].FSID * 128);
					FDirectoryStream.Position = (long)(int)(FEntries[i].FSID * 128);
					if (FDirectoryStream.Write(FEntries[i].FDirEntry) != 128)
						throw new EElCompoundFileWriteError(734481, "Failed to write directory entry ({0})", (int)(FEntries[i].FSID));
				}
			}
			
			// update header
			if (FFATStream != null && (long)(FHeader.FATSectorsCount) != FFATStream.FSectorsCount) {
				FHeader.FATSectorsCount = (uint) FFATStream.FSectorsCount;
				FHeaderChanged = true;
			}
			if (FDirectoryStream != null && FDirectoryStream.FSectorsCount > 0 && FHeader.FirstDirectorySector != FDirectoryStream.FSectors[0]) {
				FHeader.FirstDirectorySector = FDirectoryStream.FSectors[0];
				FHeaderChanged = true;
			}
			if (FHeader.MajorVersion > 3)
			{
				if (FDirectoryStream != null && FHeader.DirectorySectorsCount != FDirectoryStream.FSectorsCount)
				{
					FHeader.DirectorySectorsCount = (uint) FDirectoryStream.FSectorsCount;
					FHeaderChanged = true;
				}
			}
			if (FMiniFATStream != null && (long)(FHeader.MiniFATSectorsCount) != FMiniFATStream.FSectorsCount) {
				FHeader.MiniFATSectorsCount = (uint) FMiniFATStream.FSectorsCount;
				FHeaderChanged = true;
			}
			if (FMiniFATStream != null && FMiniFATStream.FSectorsCount > 0 && FHeader.FirstMiniFATSector != FMiniFATStream.FSectors[0]) {
				FHeader.FirstMiniFATSector = FMiniFATStream.FSectors[0];
				FHeaderChanged = true;
			}
			// save header
			if (FHeaderChanged) {
				__self.WriteHeader();
				FHeaderChanged = false;
			}
		}

		/// <summary>
		/// The header's major version, read through GetFileVersion.
		/// </summary>
		public int FileVersion
		{
			get
			{
				TElCompoundFileStorage __self = this;
				return __self.GetFileVersion();
			}
			
		}
		public bool IsReadOnly
		{
			get
			{
				return FIsReadOnly;
			}
			
		}
		public int SectorSize
		{
			get
			{
				return FSectorSize;
			}
			
		}
		public int MiniSectorSize
		{
			get
			{
				return FMiniSectorSize;
			}
			
		}
		public uint MiniSectorCutoffSize
		{
			get
			{
				return FMiniSectorCutoffSize;
			}
			
		}
		/// <summary>
		/// Null after Close.
		/// </summary>
		public TElCompoundFileStorageEntry RootEntry
		{
			get
			{
				return FRootEntry;
			}
			
		}
	}
}
