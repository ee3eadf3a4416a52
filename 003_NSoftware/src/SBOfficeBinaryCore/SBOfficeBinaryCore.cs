/*
 * Reads and writes fixed-layout binary records used by Office binary formats: the PowerPoint
 * UserEdit and PersistDirectory atoms, a Word FIB base, a workbook record header, FilePass and
 * EncryptionInfo records, and a signature structure that holds certificate info items and a
 * serialized certificate store. Each class derives from TElOfficeBinaryObject and uses the
 * inherited ReadUIntN and GetBytesN helpers in one fixed field order, so LoadFromStream and
 * SaveToStream mirror each other field by field. The list-based classes own their items: Clear,
 * Delete and Destroy free them, and Add and Insert take over the object passed in. The signature
 * writer patches size prefixes by seeking back, so it needs a seekable stream.
 */
using System;
using System.Linq;
using System.IO;
using SBUtils;
using SBBaseClasses;
using SBBinaryTreeBase;
using SBBinaryTreeCore;
using SBBinaryTreeBasics;
using SBConstants;
using SBOfficeCommon;
using SBOfficeBinaryCore;
using SBX509;
using SBX509Ext;

namespace SBOfficeBinaryCore
{
	/// <summary>
	/// PowerPoint UserEdit Atom
	/// </summary>
	public class TElOfficePowerPointUserEditAtom : TElOfficeBinaryObject
	{
		/// <summary>
		/// Reference to the last SlideIdAtom
		/// </summary>
		private uint FLastSlideIdRef;
		/// <summary>
		/// version of PowerPoint file format used to edit the file (0x03 indicates PowerPoint 2000/2002 file format)
		/// </summary>
		private ushort FVersion;
		/// <summary>
		/// must be 0x0000
		/// </summary>
		private byte FMinorVersion;
		/// <summary>
		/// version of PowerPoint file format used to edit the file (0x03 indicates PowerPoint 2000/2002 file format)
		/// </summary>
		private byte FMajorVersion;
		/// <summary>
		/// file offset relative to the beginning of the PowerPoint document stream to the previous user edit
		/// </summary>
		private uint FOffsetLastEdit;
		/// <summary>
		/// file offset relative to the beginning of PowerPoint document stream to the most upto-date PersistDirectoryAtom
		/// </summary>
		private uint FOffsetPersistDirectory;
		/// <summary>
		/// reference to the persist object information on the document for this file
		/// </summary>
		private uint FDocPersistIdRef;
		/// <summary>
		/// maximum persist id in this file
		/// </summary>
		private uint FPersistIdSeed;
		/// <summary>
		/// indicates last view in the user interface of the PowerPoint file when the file was edited
		/// </summary>
		private ushort FLastView;
		/// <summary>
		/// must be zero
		/// </summary>
		private ushort FUnused;
		/// <summary>
		/// reference to the persisted encryption session information
		/// </summary>
		private uint FEncryptSessionPersistIdRef;

		/// <summary>
		/// Reads the object from the specified stream
		/// </summary>
		/// <param name="Stream">Stream to read from</param>
		public override void LoadFromStream(Stream Stream)
		{
			// The parameterless overload assumes the 28-byte minimum, so
			// EncryptSessionPersistIdRef is not read and keeps whatever value it already had.
			LoadFromStream(Stream, 28);
		}

		/// <summary>
		/// Reads the object from the specified stream
		/// </summary>
		/// <param name="Stream">Stream to read from</param>
		/// <param name="RecordSize">Record size</param>
		public void LoadFromStream(Stream Stream, uint RecordSize)
		{
			if (Stream == null)
			{
				throw new EElOfficeReadError(733956, "No Stream Available");
			}

			// 28 is the total size of the mandatory fields: six 4-byte values would be 24, but
			// here there are five (20 bytes), plus three 2-byte values (6) and two single bytes
			// (2), giving 28.
			if (RecordSize < 28)
			{
				throw new EElOfficeReadError(733976, "Invalid record size");
			}

			// Fields are read in on-disk order, and SaveToStream writes them in the same order, so
			// reordering any line here changes the layout.
			FLastSlideIdRef = ReadUInt32(Stream);
			FVersion = ReadUInt16(Stream);
			FMinorVersion = ReadUInt8(Stream);
			FMajorVersion = ReadUInt8(Stream);
			FOffsetLastEdit = ReadUInt32(Stream);
			FOffsetPersistDirectory = ReadUInt32(Stream);
			FDocPersistIdRef = ReadUInt32(Stream);
			FPersistIdSeed = ReadUInt32(Stream);
			FLastView = ReadUInt16(Stream);
			FUnused = ReadUInt16(Stream);
			// Only a record of 32 bytes or more carries the trailing 4-byte field. For sizes 29 to
			// 31, and for any bytes past 32, nothing more is read, so the caller has to skip the
			// remainder.
			if (RecordSize >= 32)
			{
				FEncryptSessionPersistIdRef = ReadUInt32(Stream);
			}
		}

		/// <summary>
		/// Always writes 32 bytes, including EncryptSessionPersistIdRef, even if the object was
		/// loaded from a 28-byte record.
		/// </summary>
		public override void SaveToStream(Stream Stream)
		{
			SaveToStream(Stream, true);
		}

		/// <summary>
		/// Saves object to the specified stream
		/// </summary>
		/// <param name="Stream">Stream to save to</param>
		/// <param name="IncludeEncryptSession">Indicates if EncryptSessionPersistIdRef field must be saved to the stream</param>
		public void SaveToStream(Stream Stream, bool IncludeEncryptSession)
		{
			if (Stream == null)
			{
				throw new EElOfficeWriteError(733956, "No Stream Available");
			}

			GetBytes32(Stream, FLastSlideIdRef);
			GetBytes16(Stream, FVersion);
			GetBytes8(Stream, FMinorVersion);
			GetBytes8(Stream, FMajorVersion);
			GetBytes32(Stream, FOffsetLastEdit);
			GetBytes32(Stream, FOffsetPersistDirectory);
			GetBytes32(Stream, FDocPersistIdRef);
			GetBytes32(Stream, FPersistIdSeed);
			GetBytes16(Stream, FLastView);
			GetBytes16(Stream, FUnused);
			// With false, exactly 28 bytes are written.
			if (IncludeEncryptSession)
			{
				GetBytes32(Stream, FEncryptSessionPersistIdRef);
			}
		}

		/// <summary>
		/// Reference to the last SlideIdAtom
		/// </summary>
		public uint LastSlideIdRef { get => FLastSlideIdRef; set => FLastSlideIdRef = value; }

		/// <summary>
		/// version of PowerPoint file format used to edit the file (0x03 indicates PowerPoint 2000/2002 file format)
		/// </summary>
		public ushort Version { get => FVersion; set => FVersion = value; }

		/// <summary>
		/// must be 0x0000
		/// </summary>
		public byte MinorVersion { get => FMinorVersion; set => FMinorVersion = value; }

		/// <summary>
		/// version of PowerPoint file format used to edit the file (0x03 indicates PowerPoint 2000/2002 file format)
		/// </summary>
		public byte MajorVersion { get => FMajorVersion; set => FMajorVersion = value; }

		/// <summary>
		/// file offset relative to the beginning of the PowerPoint document stream to the previous user edit
		/// </summary>
		public uint OffsetLastEdit { get => FOffsetLastEdit; set => FOffsetLastEdit = value; }

		/// <summary>
		/// file offset relative to the beginning of PowerPoint document stream to the most upto-date PersistDirectoryAtom
		/// </summary>
		public uint OffsetPersistDirectory { get => FOffsetPersistDirectory; set => FOffsetPersistDirectory = value; }

		/// <summary>
		/// reference to the persist object information on the document for this file
		/// </summary>
		public uint DocPersistIdRef { get => FDocPersistIdRef; set => FDocPersistIdRef = value; }

		/// <summary>
		/// maximum persist id in this file
		/// </summary>
		public uint PersistIdSeed { get => FPersistIdSeed; set => FPersistIdSeed = value; }

		/// <summary>
		/// indicates last view in the user interface of the PowerPoint file when the file was edited
		/// </summary>
		public ushort LastView { get => FLastView; set => FLastView = value; }

		/// <summary>
		/// reference to the persisted encryption session information
		/// </summary>
		public uint EncryptSessionPersistIdRef { get => FEncryptSessionPersistIdRef; set => FEncryptSessionPersistIdRef = value; }
	}


	/// <summary>
	/// PowerPoint PersistDirectoryAtom
	/// </summary>
	public class TElOfficePowerPointPersistDirectoryAtom : TElOfficeBinaryObject
	{

		/// <summary>
		/// Holds TElOfficePowerPointPersistDirectoryEntry objects owned by this atom; Clear, Delete
		/// and Destroy free them.
		/// </summary>
		private SBLists.ArrayList FEntries;

		private int GetCount()
		{
			int result = FEntries.Count;
			return result;
		}

		private TElOfficePowerPointPersistDirectoryEntry GetEntry(int Index)
		{
			TElOfficePowerPointPersistDirectoryEntry result;
			// The valid range is 0 to Count-1; any other index raises EElOfficeError.
			if ((Index >= 0) && (Index < Count))
			{
				result = FEntries[Index] as TElOfficePowerPointPersistDirectoryEntry;
			}
			else
			{
				throw new EElOfficeError(733187, "Index out of bounds ({0})", Index);
			}
			return result;
		}

		public TElOfficePowerPointPersistDirectoryAtom() : base()
		{
			FEntries = new SBLists.ArrayList();
		}

		public override void Destroy()
		{
			// Clear frees every entry first, and only then is the list itself released.
			Clear();
			object Obj = FEntries;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FEntries = (SBLists.ArrayList)Obj;
			base.Destroy();
		}

		public override void LoadFromStream(Stream Stream)
		{
			// With a RecordSize of 0 the while loop does not run, so this overload reads no
			// entries.
			LoadFromStream(Stream, 0);
		}

		public void LoadFromStream(Stream Stream, uint RecordSize)
		{
			if (Stream == null)
			{
				throw new EElOfficeReadError(733956, "No Stream Available");
			}

			TElOfficePowerPointPersistDirectoryEntry AEntry;
			long OldPos;
			// A long is used so the subtraction below can go negative and reveal an entry that
			// runs past the record end.
			long ActualRecordSize = RecordSize;
			while (ActualRecordSize > 0)
			{
				AEntry = new TElOfficePowerPointPersistDirectoryEntry();
				try
				{
					// The bytes each entry consumes are measured from the change in stream
					// position. For example, with RecordSize 12 and two 8-byte entries, 4 bytes
					// remain after the first and -4 after the second, which raises the error.
					OldPos = Stream.Position;
					AEntry.LoadFromStream(Stream);
					ActualRecordSize -= Stream.Position - OldPos;
					if (ActualRecordSize < 0)
					{
						throw new EElOfficeReadError(733975, "Invalid PersistDirectoryEntry");
					}

					// An entry is added only after it passes the size check, so a failing entry is
					// never stored.
					FEntries.Add(AEntry);
				}
				catch (Exception E)
				{
					// If the handler returns true, the exception propagates. Otherwise it is
					// swallowed, the entry is freed, and the loop condition is checked again.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					{
						throw;
					}

					object Obj = AEntry;
					SBUtils.__Global.FreeAndNil(ref Obj);
					AEntry = (TElOfficePowerPointPersistDirectoryEntry)Obj;
				}
			}
		}

		public override void SaveToStream(Stream Stream)
		{
			if (Stream == null)
			{
				throw new EElOfficeWriteError(733956, "No Stream Available");
			}

			int i;
			// Entries are written back to back; the record header is not written here.
			int stop_ = FEntries.Count;
			for (i = 0; i < stop_; i++)
			{
				(FEntries[i] as TElOfficePowerPointPersistDirectoryEntry).SaveToStream(Stream);
			}
		}

		/// <summary>
		/// Each entry is freed and its slot set to null before the list is emptied.
		/// </summary>
		public void Clear()
		{
			int i;
			int stop_ = FEntries.Count;
			for (i = 0; i < stop_; i++)
			{
				(FEntries[i] as TElOfficePowerPointPersistDirectoryEntry).Free();
				FEntries[i] = null;
			}

			FEntries.Clear();
		}

		/// <summary>
		/// On success the list takes over AEntry and its index is returned. A null entry is not
		/// stored, and -1 is returned.
		/// </summary>
		public int Add(TElOfficePowerPointPersistDirectoryEntry AEntry)
		{
			int result;
			if (AEntry != null)
			{
				result = FEntries.Add(AEntry);
			}
			else
			{
				result = -1;
			}
			return result;
		}

		/// <summary>
		/// A null entry is ignored without error. The index is not range-checked here.
		/// </summary>
		public void Insert(int Index, TElOfficePowerPointPersistDirectoryEntry AEntry)
		{
			if (AEntry != null)
			{
				FEntries.Insert(Index, AEntry);
			}
		}

		/// <summary>
		/// Frees the entry before removing it, so a caller must not keep using a reference to it.
		/// </summary>
		public void Delete(int Index)
		{
			if ((Index >= 0) && (Index < Count))
			{
				(FEntries[Index] as TElOfficePowerPointPersistDirectoryEntry).Free();
				FEntries.RemoveAt(Index);
			}
			else
			{
				throw new EElOfficeError(733187, "Index out of bounds ({0})", Index);
			}
		}

		/// <summary>
		/// Each entry covers a run of ids from PersistId to PersistId+Length-1, with
		/// PersistOffsets[k] holding the offset for id PersistId+k. The first pass overwrites an id
		/// that is already covered. The second pass extends an entry that ends right before the id
		/// or starts right after it. Otherwise a new one-offset entry is appended.
		/// </summary>
		public void AddPersistId(uint PersistId, uint Offset)
		{
			TElOfficePowerPointPersistDirectoryEntry AEntry;
			uint[] NewOffsets = null;
			int OldLength;
			int i;
			int stop_ = FEntries.Count;
			for (i = 0; i < stop_; i++)
			{
				AEntry = FEntries[i] as TElOfficePowerPointPersistDirectoryEntry;
				// Example: an entry with PersistId 5 and three offsets covers ids 5, 6 and 7, so
				// id 6 overwrites slot 1 and the method returns.
				if ((AEntry.PersistId <= PersistId) && ((AEntry.PersistOffsets != null?((System.Array)AEntry.PersistOffsets).Length : 0) + AEntry.PersistId) > PersistId)
				{
					AEntry.PersistOffsets[(int)(PersistId - AEntry.PersistId)] = Offset;
					return;
				}
			}

			stop_ = FEntries.Count;
			for (i = 0; i < stop_; i++)
			{
				AEntry = FEntries[i] as TElOfficePowerPointPersistDirectoryEntry;
				// The new id sits just before this entry. Its offsets shift up by one slot and the
				// new offset goes first, and PersistId moves down to the new id.
				if (AEntry.PersistId == (PersistId + 1))
				{
					NewOffsets = AEntry.PersistOffsets;
					OldLength = (NewOffsets != null?((System.Array)NewOffsets).Length : 0);
					SBUtils.__Global.SetLength(ref NewOffsets, OldLength + 1);
					// The offsets and count passed here are in bytes, because each element is a
					// 4-byte uint: the move is one slot, sizeof(uint) bytes, up.
					SBUtils.__Global.SBMove((System.Array)(NewOffsets), (int)(0), (System.Array)(NewOffsets), sizeof(uint), OldLength * sizeof(uint));
					NewOffsets[0] = Offset;
					AEntry.PersistOffsets = NewOffsets;
					// Example: an entry with id 8 and offsets [a, b] becomes id 7 with [Offset, a,
					// b] when id 7 is added.
					AEntry.PersistId = PersistId;
					return;
				}
				// Example: an entry with id 5 and three offsets ends at 7, so id 8 equals 5+3 and
				// its offset is appended as slot 3.
				if ((AEntry.PersistOffsets != null?((System.Array)AEntry.PersistOffsets).Length : 0) + AEntry.PersistId == PersistId)
				{
					NewOffsets = AEntry.PersistOffsets;
					OldLength = (NewOffsets != null?((System.Array)NewOffsets).Length : 0);
					SBUtils.__Global.SetLength(ref NewOffsets, OldLength + 1);
					NewOffsets[OldLength] = Offset;
					AEntry.PersistOffsets = NewOffsets;
					return;
				}
			}

			// When no entry covers the id or touches it, a new single-offset entry goes at the end
			// of the list, so entries are not kept sorted by id.
			AEntry = new TElOfficePowerPointPersistDirectoryEntry();
			AEntry.PersistId = PersistId;
			SBUtils.__Global.SetLength(ref NewOffsets, 1);
			NewOffsets[0] = Offset;
			AEntry.PersistOffsets = NewOffsets;
			this.Add(AEntry);
		}

		/// <summary>
		/// Returns UInt32.MaxValue when no entry covers the id. The scan does not stop at the first
		/// match, so if two entries cover the same id, the later one in the list wins.
		/// </summary>
		public uint GetOffsetById(uint PersistId)
		{
			TElOfficePowerPointPersistDirectoryEntry AEntry;
			uint result = UInt32.MaxValue;
			int i;
			int stop_ = FEntries.Count;
			for (i = 0; i < stop_; i++)
			{
				AEntry = FEntries[i] as TElOfficePowerPointPersistDirectoryEntry;
				if ((AEntry.PersistId <= PersistId) && ((AEntry.PersistOffsets != null?((System.Array)AEntry.PersistOffsets).Length : 0) + AEntry.PersistId) > PersistId)
				{
					result = AEntry.PersistOffsets[(int)(PersistId - AEntry.PersistId)];
				}
			}
			return result;
		}

		/// <summary>
		/// Retrieves entry count
		/// </summary>
		public int Count
		{
			get
			{
				return GetCount();
			}

		}

		/// <summary>
		/// Retrieves particular entry
		/// </summary>
		/// <param name="Index">Index of entry to retrieve</param>
		[System.Runtime.CompilerServices.IndexerName("Entries")]
		public TElOfficePowerPointPersistDirectoryEntry this[int Index]
		{
			get
			{
				return GetEntry(Index);
			}

		}
	}

	/// <summary>
	/// Office BIFF file EncryptionInfo record
	/// </summary>
	public class TElOfficeEncryptionInfo : TElOfficeBinaryObject
	{
		/// <summary>
		/// This is the only field of the record, and it is read and written through the inherited
		/// ReadVersion and WriteVersion helpers.
		/// </summary>
		private TSBOfficeVersion FEncryptionVersionInfo;

		public override void LoadFromStream(Stream Stream)
		{
			if (Stream == null)
			{
				throw new EElOfficeReadError(733956, "No Stream Available");
			}

			FEncryptionVersionInfo = ReadVersion(Stream);
		}

		public override void SaveToStream(Stream Stream)
		{
			if (Stream == null)
			{
				throw new EElOfficeWriteError(733956, "No Stream Available");
			}

			WriteVersion(Stream, FEncryptionVersionInfo);
		}

		public TSBOfficeVersion EncryptionVersionInfo { get => FEncryptionVersionInfo; set => FEncryptionVersionInfo = value; }
	}


	/// <summary>
	/// Word FIBBase
	/// </summary>
	public class TElOfficeWordFIBBase : TElOfficeBinaryObject
	{
		private ushort FIdent;
		private ushort FFIB;
		private ushort FUnused;
		private ushort FLID;
		private ushort FNext;
		private ushort FFlags;
		private ushort FFibBack;
		private uint FKey;

		private byte FEnvr;
		private byte FFlags2;

		private uint FReserved3;
		private uint FReserved5;
		private uint FReserved6;

		/// <summary>
		/// Reads 32 bytes: seven 2-byte values, one 4-byte value, two single bytes and three 4-byte
		/// reserved values. Unused, Envr and the Reserved fields have no public properties, but
		/// they are kept so that SaveToStream writes them back unchanged.
		/// </summary>
		public override void LoadFromStream(Stream Stream)
		{
			if (Stream == null)
			{
				throw new EElOfficeReadError(733956, "No Stream Available");
			}

			FIdent = ReadUInt16(Stream);
			FFIB = ReadUInt16(Stream);
			FUnused = ReadUInt16(Stream);
			FLID = ReadUInt16(Stream);
			FNext = ReadUInt16(Stream);
			FFlags = ReadUInt16(Stream);
			FFibBack = ReadUInt16(Stream);
			FKey = ReadUInt32(Stream);
			FEnvr = ReadUInt8(Stream);
			FFlags2 = ReadUInt8(Stream);

			FReserved3 = ReadUInt32(Stream);
			FReserved5 = ReadUInt32(Stream);
			FReserved6 = ReadUInt32(Stream);
		}

		public override void SaveToStream(Stream Stream)
		{
			if (Stream == null)
			{
				throw new EElOfficeWriteError(733956, "No Stream Available");
			}

			GetBytes16(Stream, FIdent);
			GetBytes16(Stream, FFIB);
			GetBytes16(Stream, FUnused);
			GetBytes16(Stream, FLID);
			GetBytes16(Stream, FNext);
			GetBytes16(Stream, FFlags);
			GetBytes16(Stream, FFibBack);
			GetBytes32(Stream, FKey);
			GetBytes8(Stream, FEnvr);
			GetBytes8(Stream, FFlags2);

			GetBytes32(Stream, FReserved3);
			GetBytes32(Stream, FReserved5);
			GetBytes32(Stream, FReserved6);
		}

		public ushort Ident { get => FIdent; set => FIdent = value; }
		public ushort FIB { get => FFIB; set => FFIB = value; }
		public ushort LID { get => FLID; set => FLID = value; }
		public ushort Next { get => FNext; set => FNext = value; }
		public ushort Flags { get => FFlags; set => FFlags = value; }
		public ushort FibBack { get => FFibBack; set => FFibBack = value; }
		public uint Key { get => FKey; set => FKey = value; }
		public byte Flags2 { get => FFlags2; set => FFlags2 = value; }
	}


	/// <summary>
	/// BIFF Workbook record info
	/// </summary>
	public class TElOfficeWorkbookRecordInfo : TElOfficeBinaryObject
	{
		private ushort FRecordSize;
		private ushort FRecordType;

		public override void LoadFromStream(Stream Stream)
		{
			if (Stream == null)
			{
				throw new EElOfficeReadError(733956, "No Stream Available");
			}

			// The record type comes before the size, both as 2-byte values, and SaveToStream
			// writes them in the same order.
			FRecordType = ReadUInt16(Stream);
			FRecordSize = ReadUInt16(Stream);
		}

		public override void SaveToStream(Stream Stream)
		{
			if (Stream == null)
			{
				throw new EElOfficeWriteError(733956, "No Stream Available");
			}

			GetBytes16(Stream, FRecordType);
			GetBytes16(Stream, FRecordSize);
		}

		public ushort RecordType { get => FRecordType; set => FRecordType = value; }

		public ushort RecordSize { get => FRecordSize; set => FRecordSize = value; }
	}


	/// <summary>
	/// Office BIFF file FilePass record
	/// </summary>
	public class TElOfficeWorkbookFilePass : TElOfficeBinaryObject
	{
		private ushort FEncryptionType;

		public override void LoadFromStream(Stream Stream)
		{
			if (Stream == null)
			{
				throw new EElOfficeReadError(733956, "No Stream Available");
			}

			// Only the 2-byte encryption type is read; any further FilePass bytes are left in the
			// stream for the caller.
			FEncryptionType = ReadUInt16(Stream);
		}

		public override void SaveToStream(Stream Stream)
		{
			if (Stream == null)
			{
				throw new EElOfficeWriteError(733956, "No Stream Available");
			}

			GetBytes16(Stream, FEncryptionType);
		}

		public ushort EncryptionType { get => FEncryptionType; set => FEncryptionType = value; }
	}


	/// <summary>
	/// Office BinaryDocumentSignatureStream structure
	/// </summary>
	public class TElOfficeCryptoAPIDigitalSignature : TElOfficeBinaryObject
	{
		/// <summary>
		/// Holds TElOfficeCertificateInfo objects owned by this object; Clear,
		/// DeleteCertificateInfo and Destroy free them.
		/// </summary>
		private SBLists.ArrayList FCertificateInfoList;
		private TElOfficeDocSigSerializedCertStore FIntermediateCertificatesStore;

		private int GetCertificateInfoCount()
		{
			int result = FCertificateInfoList.Count;
			return result;
		}

		private TElOfficeCertificateInfo GetCertificateInfo(int Index)
		{
			TElOfficeCertificateInfo result;
			if ((Index >= 0) && (Index < FCertificateInfoList.Count))
			{
				result = FCertificateInfoList[Index] as TElOfficeCertificateInfo;
			}
			else
			{
				throw new EElOfficeError(733187, "Index out of bounds ({0})", Index);
			}
			return result;
		}

		public TElOfficeCryptoAPIDigitalSignature() : base()
		{
			FCertificateInfoList = new SBLists.ArrayList();
			FIntermediateCertificatesStore = new TElOfficeDocSigSerializedCertStore();
		}

		public override void Destroy()
		{
			// Clear frees the info items and empties the store, after which the store and the list
			// are released.
			Clear();
			object Obj = FIntermediateCertificatesStore;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FIntermediateCertificatesStore = (TElOfficeDocSigSerializedCertStore)Obj;
			Obj = FCertificateInfoList;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FCertificateInfoList = (SBLists.ArrayList)Obj;
			base.Destroy();
		}

		public override void LoadFromStream(Stream Stream)
		{
			// Clear runs before the null check, so the previous contents are dropped even when no
			// stream is given.
			Clear();

			if (Stream == null)
			{
				throw new EElOfficeReadError(733956, "No Stream Available");
			}

			TElOfficeCertificateInfo CertInfo;
			long OldPos;
			// A Size of 0 means no intermediate store is present, and the store stays empty
			// because Clear has just emptied it. Otherwise the store must consume exactly Size
			// bytes.
			uint Size = ReadUInt32(Stream);
			if (Size > 0)
			{
				OldPos = Stream.Position;
				FIntermediateCertificatesStore.LoadFromStream(Stream);
				if (Stream.Position - OldPos != Size)
				{
					throw new EElOfficeReadError(733973, "Invalid IntermediateCertificatesStore size");
				}
			}
			// A 4-byte reserved value must follow the store and must be zero.
			if (ReadUInt32(Stream) != 0)
			{
				throw new EElOfficeReadError(733957, "Invalid reserved value");
			}

			// Each certificate info is preceded by its own 4-byte size, and a size of 0 ends the
			// list. For example, sizes 120, 96 and then 0 yield two items, each of which must
			// consume exactly its stated size.
			Size = ReadUInt32(Stream);
			while (Size != 0)
			{
				OldPos = Stream.Position;
				CertInfo = new TElOfficeCertificateInfo();
				try
				{
					CertInfo.LoadFromStream(Stream);
					if (Stream.Position - OldPos != Size)
					{
						throw new EElOfficeReadError(733967, "Invalid CertificateInfo size");
					}

					FCertificateInfoList.Add(CertInfo);
				}
				catch (Exception)
				{
					object Obj = CertInfo;
					SBUtils.__Global.FreeAndNil(ref Obj);
					CertInfo = (TElOfficeCertificateInfo)Obj;
					throw;
				}
				Size = ReadUInt32(Stream);
			}
		}

		public override void SaveToStream(Stream Stream)
		{
			if (Stream == null)
			{
				throw new EElOfficeWriteError(733956, "No Stream Available");
			}

			long SizePos;
			long OldPos = Stream.Position;
			// A zero placeholder for the store size is written first and patched after the store
			// has been written.
			GetBytes32(Stream, (uint)(0));
			FIntermediateCertificatesStore.SaveToStream(Stream);
			long NewPos = Stream.Position;
			Stream.Position = OldPos;
			// The size excludes its own 4-byte prefix. For example, with OldPos 0 and a store of
			// 40 bytes, NewPos is 44 and 40 is written back at offset 0.
			GetBytes32(Stream, (uint)(NewPos - OldPos - 4));
			Stream.Position = NewPos;
			GetBytes32(Stream, (uint)(0));
			// SizePos marks the latest zero placeholder. After each info is written, its size is
			// patched into that placeholder and a fresh zero is written. The last zero is left as
			// the terminator that LoadFromStream stops on. Example: at SizePos 100, an info fills
			// 104 to 154, 50 is patched at 100, and a new zero goes at 154.
			SizePos = Stream.Position;
			GetBytes32(Stream, (uint)(0));
			int i;
			int stop_ = CertificateInfoCount;
			for (i = 0; i < stop_; i++)
			{
				this[i].SaveToStream(Stream);
				OldPos = Stream.Position;
				Stream.Position = SizePos;
				GetBytes32(Stream, (uint)(OldPos - SizePos - 4));
				Stream.Position = OldPos;
				SizePos = OldPos;
				GetBytes32(Stream, (uint)(0));
			}
		}

		public void Clear()
		{
			int i;
			int stop_ = FCertificateInfoList.Count;
			for (i = 0; i < stop_; i++)
			{
				(FCertificateInfoList[i] as TElOfficeCertificateInfo).Free();
				FCertificateInfoList[i] = null;
			}

			FCertificateInfoList.Clear();
			// Clear also empties the intermediate store, not just the info list.
			FIntermediateCertificatesStore.Clear();
		}

		public int AddCertificateInfo(TElOfficeCertificateInfo CertInfo)
		{
			int result;
			if (CertInfo != null)
			{
				result = FCertificateInfoList.Add(CertInfo);
			}
			else
			{
				result = -1;
			}
			return result;
		}

		public void InsertCertificateInfo(int Index, TElOfficeCertificateInfo CertInfo)
		{
			if (CertInfo != null)
			{
				FCertificateInfoList.Insert(Index, CertInfo);
			}
		}

		public void DeleteCertificateInfo(int Index)
		{
			if ((Index >= 0) && (Index < FCertificateInfoList.Count))
			{
				(FCertificateInfoList[Index] as TElOfficeCertificateInfo).Free();
				FCertificateInfoList.RemoveAt(Index);
			}
			else
			{
				throw new EElOfficeError(733187, "Index out of bounds ({0})", Index);
			}
		}

		/// <summary>
		/// Certificate info count
		/// </summary>
		public int CertificateInfoCount
		{
			get
			{
				return GetCertificateInfoCount();
			}

		}

		/// <summary>
		/// Retrieves particular certificate info item
		/// </summary>
		/// <param name="Index">Index of entry to retrieve</param>
		[System.Runtime.CompilerServices.IndexerName("CertificateInfos")]
		public TElOfficeCertificateInfo this[int Index]
		{
			get
			{
				return GetCertificateInfo(Index);
			}

		}
		/// <summary>
		/// Read-only; this object owns the store and frees it in Destroy.
		/// </summary>
		public TElOfficeDocSigSerializedCertStore IntermediateCertificatesStore { get => FIntermediateCertificatesStore; }
	}


	public class TElOfficeDocSigSerializedCertStore : TElOfficeBinaryObject
	{
		/// <summary>
		/// Holds TElOfficeCertStoreCertificateGroup objects owned by the store; Clear,
		/// DeleteCertificate and Destroy free them.
		/// </summary>
		private SBLists.ArrayList FCertificateList;

		private int GetCertificateCount()
		{
			int result = FCertificateList.Count;
			return result;
		}

		private TElOfficeCertStoreCertificateGroup GetCertificate(int Index)
		{
			TElOfficeCertStoreCertificateGroup result;
			if ((Index >= 0) && (Index < FCertificateList.Count))
			{
				result = FCertificateList[Index] as TElOfficeCertStoreCertificateGroup;
			}
			else
			{
				throw new EElOfficeError(733187, "Index out of bounds ({0})", Index);
			}
			return result;
		}

		public TElOfficeDocSigSerializedCertStore() : base()
		{
			FCertificateList = new SBLists.ArrayList();
		}

		public override void Destroy()
		{
			Clear();
			object Obj = FCertificateList;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FCertificateList = (SBLists.ArrayList)Obj;
			base.Destroy();
		}

		public override void LoadFromStream(Stream Stream)
		{
			Clear();

			if (Stream == null)
			{
				throw new EElOfficeReadError(733956, "No Stream Available");
			}

			// The layout is a zero version value, a fixed file-type constant, the certificate
			// groups, and a 12-byte all-zero end marker; SaveToStream writes the same sequence.
			if (ReadUInt32(Stream) != 0x00000000)
			{
				throw new EElOfficeReadError(733971, "Invalid DocSigSerializedCertStore version");
			}

			if (ReadUInt32(Stream) != 0x54524543)
			{
				throw new EElOfficeReadError(733972, "Invalid DocSigSerializedCertStore file type");
			}

			TElOfficeCertStoreCertificateGroup CertStoreCert;
			long OldPos = Stream.Position;
			// Reads 4 bytes ahead: a nonzero value means another group follows, so the stream is
			// rewound and the group reads those bytes itself. A zero ends the loop, with those 4
			// bytes already consumed.
			while (ReadUInt32(Stream) != 0)
			{
				Stream.Position = OldPos;
				CertStoreCert = new TElOfficeCertStoreCertificateGroup();
				try
				{
					CertStoreCert.LoadFromStream(Stream);
					FCertificateList.Add(CertStoreCert);
				}
				catch (Exception)
				{
					object Obj = CertStoreCert;
					SBUtils.__Global.FreeAndNil(ref Obj);
					CertStoreCert = (TElOfficeCertStoreCertificateGroup)Obj;
					// The failed group is freed and the exception rethrown; groups loaded earlier
					// remain in the list.
					throw;
				}

				OldPos = Stream.Position;
			}
			// Together with the zero that ended the loop, these two values make up the 12-byte end
			// marker. Because of short-circuit evaluation, the second value is read only if the
			// first is zero.
			if ((ReadUInt32(Stream) != 0) || (ReadUInt32(Stream) != 0))
			{
				throw new EElOfficeReadError(733974, "Invalid EndElementMarkerEntry");
			}
		}

		public override void SaveToStream(Stream Stream)
		{
			if (Stream == null)
			{
				throw new EElOfficeWriteError(733956, "No Stream Available");
			}

			GetBytes32(Stream, 0x00000000);
			GetBytes32(Stream, 0x54524543);
			int i;
			int stop_ = this.Count;
			for (i = 0; i < stop_; i++)
			{
				this[i].SaveToStream(Stream);
			}
			// Three zero values form the end marker expected by LoadFromStream.
			GetBytes32(Stream, (uint)(0));
			GetBytes32(Stream, (uint)(0));
			GetBytes32(Stream, (uint)(0));
		}

		public void Clear()
		{
			int i;
			int stop_ = FCertificateList.Count;
			for (i = 0; i < stop_; i++)
			{
				(FCertificateList[i] as TElOfficeCertStoreCertificateGroup).Free();
				FCertificateList[i] = null;
			}

			FCertificateList.Clear();
		}

		/// <summary>
		/// Wraps raw certificate bytes in a new group with EncodingType 1 and returns its index. A
		/// null or empty buffer adds nothing and returns -1.
		/// </summary>
		public int AddCertificate(byte[] Buf)
		{
			TElOfficeCertStoreCertificateGroup CertStoreCert;
			int result;
			if ((Buf != null ? ((System.Array)Buf).Length : 0) > 0)
			{
				CertStoreCert = new TElOfficeCertStoreCertificateGroup();
				CertStoreCert.EncodingType = 0x00000001;
				CertStoreCert.CertificateData = Buf;
				result = FCertificateList.Add(CertStoreCert);
			}
			else
			{
				result = -1;
			}
			return result;
		}

		/// <summary>
		/// On success the store takes over Cert. A null Cert returns -1.
		/// </summary>
		public int AddCertificate(TElOfficeCertStoreCertificateGroup Cert)
		{
			int result;
			if (Cert != null)
			{
				result = FCertificateList.Add(Cert);
			}
			else
			{
				result = -1;
			}
			return result;
		}

		/// <summary>
		/// A null Cert is ignored without error, and the index is not range-checked here.
		/// </summary>
		public void InsertCertificate(int Index, TElOfficeCertStoreCertificateGroup Cert)
		{
			if (Cert != null)
			{
				FCertificateList.Insert(Index, Cert);
			}
		}

		/// <summary>
		/// Frees the group before removing it, so a caller must not keep using a reference to it.
		/// </summary>
		public void DeleteCertificate(int Index)
		{
			if ((Index >= 0) && (Index < FCertificateList.Count))
			{
				(FCertificateList[Index] as TElOfficeCertStoreCertificateGroup).Free();
				FCertificateList.RemoveAt(Index);
			}
			else
			{
				throw new EElOfficeError(733187, "Index out of bounds ({0})", Index);
			}
		}

		/// <summary>
		/// certificate count
		/// </summary>
		public int Count
		{
			get
			{
				return GetCertificateCount();
			}

		}

		/// <summary>
		/// Retrieves particular certificate item
		/// </summary>
		/// <param name="Index">Index of entry to retrieve</param>
		[System.Runtime.CompilerServices.IndexerName("Certificates")]
		public TElOfficeCertStoreCertificateGroup this[int Index]
		{
			get
			{
				return GetCertificate(Index);
			}

		}
	}
} // namespace SBOfficeBinaryCore
