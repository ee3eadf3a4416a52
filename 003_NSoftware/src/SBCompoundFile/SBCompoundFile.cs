/*
 * Models a compound file's directory as a tree of entry objects. Each storage entry keeps its
 * children in a red-black tree ordered by CompareDirectoryEntryNames, and stream entries carry the
 * data. Names pass IsValidDirectoryEntryName before a create, rename, typed lookup or delete, and
 * the public setters and the create and delete methods check IsReadOnly. A new entry takes a SID
 * from its TElCompoundFileStorage and is registered with SetEntry before it joins its parent's
 * tree. Every tree uses one shared static sentinel as its leaf.
 */
namespace SBCompoundFile
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Security.Cryptography;
	 
	/// <summary>
	/// Static helpers shared by the entry classes: name rules, the ordering that every sibling tree
	/// is built on, a recursive copy, and the sentinel leaf.
	/// </summary>
	public class __Global
	{
		/// <summary>
		/// Fixed header byte sequence for the format, declared next to an alternate sequence below.
		/// </summary>
		public static readonly byte[] CompoundFileSignature = new byte[] {208, 207, 17, 224, 161, 177, 26, 225};
		 
		public static readonly byte[] CompoundFileSignatureBeta = new byte[] {14, 17, 252, 13, 208, 207, 17, 224};
		 
		 
		/// <exclude/>
		public static bool IsValidDirectoryEntryName(string EntryName)
		{
			// Accepts 1 to 31 characters containing none of / \ : !. At 31 characters SetName
			// stores NameLength 31*2+2 = 64, the largest value Init accepts from a file.
			int a;
			bool Result;
			Result = EntryName != null && EntryName.Length >= 1 && EntryName.Length < 32;
			if (!Result)
				return Result;
			for (a = 0; a <= EntryName.Length - 1; a++)
			{
				if (EntryName[a] == '/' || EntryName[a] == '\\' || EntryName[a] == ':' || EntryName[a] == '!')
				{
					Result = false;
					break;
				}
			}
			return Result;
		}
		
		
		public static int CompareDirectoryEntryNames(string X, string Y)
		{
			// Shorter names sort first. Only names of equal length are compared ordinally in upper
			// case. So "Z" precedes "ab" (1 - 2 < 0), and "abc" vs "ABD" compares "ABC" with "ABD"
			// and comes out negative. Null and empty both count as length 0.
			int Result;
			Result = (string.IsNullOrEmpty(X) ? 0 : X.Length) - (string.IsNullOrEmpty(Y) ? 0 : Y.Length);
			if (Result == 0)
				Result = string.CompareOrdinal(SBStrUtils.__Global.StringToUpperInvariant(X), SBStrUtils.__Global.StringToUpperInvariant(Y));
			return Result;
		}
		 
		public static void CopyStorage(TElCompoundFileStorageEntry SourceStorage, TElCompoundFileStorageEntry DestStorage)
		{
			// Copies a storage subtree into DestStorage, visiting children in name order.
			// Sub-storages are recreated and filled recursively; streams are copied byte for byte.
			// DestStorage must be writable and must not already hold any of the copied names, or
			// the create calls throw.
			TElCompoundFileCustomEntry Src;
			TElCompoundFileStorageEntry SSrc;
			TElCompoundFileStorageEntry SDest;
			TElCompoundFileStreamEntry SF;
			TElCompoundFileStreamEntry DF;
			TElCompoundFileVirtualStream sSrc;
			TElCompoundFileVirtualStream sDest;
			object Tmp;
			Src = SourceStorage.GetFirstChild();
			while (Src != null)
			{
				if (Src is TElCompoundFileStorageEntry)
				{
					// storage entry - copy all subitems
					SSrc = (Src as TElCompoundFileStorageEntry);
					// The new storage must exist before recursing, so its own children can be
					// created inside it.
					SDest = DestStorage.CreateSubStorage(Src.Name);
					CopyStorage(SSrc, SDest);
				}
				else
				{
					// stream entry - copy contents
					SF = (Src as TElCompoundFileStreamEntry);
					// Each virtual stream obtained here is freed in a finally block, even when
					// creating the destination or copying fails.
					sSrc = SF.Stream;
					try
					{
						DF = DestStorage.CreateStream(Src.Name);
						sDest = DF.Stream;
						try
						{
							// Copies sSrc.Size bytes starting at offset 0.
							SBStreams.__Global.CopyStream(sSrc, sDest, 0, sSrc.Size, true);
						}
						finally
						{
							Tmp = sDest;
							SBUtils.__Global.FreeAndNil(ref Tmp);
						}
					}
					finally
					{
						Tmp = sSrc;
						SBUtils.__Global.FreeAndNil(ref Tmp);
					}
				}
				// Advances by in-order successor, so entries come out in the same order
				// CompareDirectoryEntryNames gives.
				Src = SourceStorage.GetNextEntry(Src);
			}
		}
		 
		/// <summary>
		/// One shared black leaf that stands for "no node" in every storage's child tree. It has no
		/// storage and SID uint.MaxValue. Its parent link is also written during deletions, so it
		/// is scratch state shared by all trees.
		/// </summary>
		internal static TElCompoundFileCustomEntry SentinelNode = TElCompoundFileStorageEntry.CreateSentinel();
	}
	/// <summary>
	/// 
	/// Class describes a class for storing info about an entry in the compound file.
	/// 
	/// It serves as a basis for specialized classes with support for streams 
	/// and storages of a compound file.
	/// 
	/// </summary>
	public class TElCompoundFileCustomEntry : SBBaseClasses.TSBDisposableBase
	{
		
		/// <summary>
		/// Cached entry name. It is kept in step with the UTF-16 characters and NameLength in
		/// FDirEntry.
		/// </summary>
		private string FName;
		 
		 
		/// <summary>
		/// Owning storage. It supplies IsReadOnly, FileVersion, new SIDs and the entry table.
		/// </summary>
		protected internal TElCompoundFileStorage FStorage;
		 
		 
		/// <summary>
		/// Index of this entry in the storage's entry table and directory stream. SID 0 is the
		/// root, which cannot be renamed or have its times changed.
		/// </summary>
		protected internal uint FSID;
		 
		 
		/// <summary>
		/// The directory record for this entry. Setters change it and mark FChanged.
		/// </summary>
		protected internal SBCompoundFileBase.TSBCompoundFileDirectoryEntry FDirEntry;
		 
		/// <summary>
		/// The storage entry whose child tree contains this entry. It is set by AddChild.
		/// </summary>
		protected internal TElCompoundFileStorageEntry FParentStorageEntry;
		 
		/// <summary>
		/// Parent node within the sibling red-black tree. This is not necessarily the owning
		/// storage.
		/// </summary>
		protected internal TElCompoundFileCustomEntry FParentEntry;
		 
		protected internal TElCompoundFileCustomEntry FLeftEntry;
		 
		protected internal TElCompoundFileCustomEntry FRightEntry;
		 
		/// <summary>
		/// Root of this entry's own child tree. It is the sentinel (or null before Init) when there
		/// are no children.
		/// </summary>
		protected internal TElCompoundFileCustomEntry FChildEntry;
		 
		/// <summary>
		/// Red-black color: 1 is black and 0 is red. AddChild paints new nodes 0 and the root 1.
		/// </summary>
		protected internal byte FColor;
		 
		/// <summary>
		/// Set by every setter that changes FDirEntry.
		/// </summary>
		protected internal bool FChanged;
		 
		private void SetName(string Value)
		{
			// The order of checks matters. A name equal to the current one returns before the root
			// and read-only checks, so reassigning an unchanged name never throws.
			if (!__Global.IsValidDirectoryEntryName(Value))
				throw new EElCompoundFileError(734514, "Invalid directory entry name");
			if (Value == FName)
				return;
			if (FSID == 0)
				throw new EElCompoundFileError(734519, "Cannot change name for root entry");
			if (FStorage.IsReadOnly)
				throw new EElCompoundFileError(734465, "Cannot write data (storage is read-only)");
			if (FParentStorageEntry != null)
			{
				// Only a different entry with the same name counts as a clash. FindEntryByName
				// compares case-insensitively, so renaming "abc" to "ABC" finds this entry itself
				// and is allowed.
				TElCompoundFileCustomEntry Existing = FParentStorageEntry.FindEntryByName(Value);
				if (Existing != null && Existing != this)
					throw new EElCompoundFileError(734515, "A directory entry with this name already exists");
			}
			FName = Value;
			// Copies the characters into the record and zero-fills the rest of the name field.
			// NameLength is stored in bytes and includes a two-byte terminator, so "Data" gives
			// 4*2+2 = 10.
			FName.CopyTo(0, FDirEntry.Name, 0, FName == null ? 0 : FName.Length);
			Array.Clear(FDirEntry.Name, FName == null ? 0 : FName.Length, (FDirEntry.Name == null ? 0 : ((Array) FDirEntry.Name).Length) - (FName == null ? 0 : FName.Length));
			FDirEntry.NameLength = (ushort) ((FName == null ? 0 : FName.Length) * 2 + 2);
			FChanged = true;
			// The tree is ordered by name, so the entry is unlinked without being freed (false)
			// and inserted again at its new position. A new entry has no parent yet, so naming it
			// skips this step.
			if (FParentStorageEntry != null)
			{
				FParentStorageEntry.DeleteChild(this, false);
				FParentStorageEntry.AddChild(this);
			}
		}
		 
		/// <summary>
		/// Creates an unlinked black entry with an empty name and an initialized blank record. Init
		/// or a create method fills in the SID and the record afterwards.
		/// </summary>
		protected internal TElCompoundFileCustomEntry(TElCompoundFileStorage Storage) : base()
		{
			FStorage = Storage;
			FDirEntry.Initialize();
			FParentStorageEntry = null;
			FParentEntry = null;
			FLeftEntry = null;
			FRightEntry = null;
			FChildEntry = null;
			FColor = 1;
			FChanged = false;
			SBUtils.__Global.SetLength(ref FName, 0);
		}
		 
		/// <summary>
		/// Adopts a record read from a file. NameLength must be even and between 2 and 64. For
		/// example, 10 yields (10-1)&gt;&gt;1 = 4 characters, dropping the terminator.
		/// </summary>
		protected internal void Init(uint ASID, SBCompoundFileBase.TSBCompoundFileDirectoryEntry DirEntry)
		{
			int I;
			FSID = ASID;
			FDirEntry = DirEntry;
			if (DirEntry.NameLength > 64 || DirEntry.NameLength < 2 || (DirEntry.NameLength & 1) != 0)
				throw new EElCompoundFileStructureError(734514, "Invalid directory entry name");
			I = DirEntry.NameLength;
			// A NameLength of 2 covers only the terminator. It is accepted only if the first
			// character is nonzero, and it is then widened to 4 so that one character is read.
			if (I < 4)
			{
				if (DirEntry.Name[0] == 0)
					throw new EElCompoundFileStructureError(734514, "Invalid directory entry name");
				I += 2;
			}
			FName = new string(DirEntry.Name, 0, (I - 1) >> 1);
			// Version 3 files keep only the low 32 bits of the stream size.
			if (FStorage.FileVersion == 3)
				FDirEntry.StreamSize = FDirEntry.StreamSize & 4294967295L;
			// Entries loaded from a file start with an empty child tree. Children are attached
			// later with AddChild.
			FChildEntry = __Global.SentinelNode;
		}
		 
		public override void Destroy()
		{
			// Drops every link so this entry no longer keeps its neighbours or storage reachable.
			FDirEntry.Release();
			SBUtils.__Global.ReleaseString(ref FName);
			FStorage = null;
			FParentStorageEntry = null;
			FParentEntry = null;
			FLeftEntry = null;
			FRightEntry = null;
			FChildEntry = null;
			base.Destroy();
		}
		 
		/// <summary>
		/// Name of the entry.
		/// </summary>
		public string Name
		{
			get { return FName; }
			// Renaming validates the name, rejects duplicates and re-sorts the entry within its
			// parent.
			set { SetName(value); }
		}
		 
		/// <summary>
		/// Parent of the entry.
		/// </summary>
		public TElCompoundFileStorageEntry Parent
		{
			// Null until the entry has been added to a storage's child tree.
			get { return FParentStorageEntry; }
		}
		 
		/// <summary>
		/// Storage where the entry is stored.
		/// </summary>
		public TElCompoundFileStorage Storage
		{
			get { return FStorage; }
		}

	}
	 
	/// <summary>
	/// A storage entry: a directory node that owns a name-ordered red-black tree of child entries
	/// and offers creation, lookup, deletion and ordered traversal of them.
	/// </summary>
	public class TElCompoundFileStorageEntry : TElCompoundFileCustomEntry
	{
		
		private Guid GetCLSID()
		{
			Guid Result;
			Result = FDirEntry.CLSID;
			return Result;
		}
		 
		/// <summary>
		/// Unlike the time setters, this one does not refuse the root entry.
		/// </summary>
		private void SetCLSID(Guid Value)
		{
			if (FStorage.IsReadOnly)
				throw new EElCompoundFileError(734465, "Cannot write data (storage is read-only)");
			FDirEntry.CLSID = Value;
			FChanged = true;
		}
		 
		/// <summary>
		/// Times are held in the record as UTC FILETIME values.
		/// </summary>
		private DateTime GetCreationTime()
		{
			DateTime Result;
			Result = DateTime.FromFileTimeUtc(FDirEntry.CreationTime);
			return Result;
		}
		 
		/// <summary>
		/// Both time setters refuse the root (SID 0) and read-only storages.
		/// </summary>
		private void SetCreationTime(DateTime Value)
		{
			if (FSID == 0)
				throw new EElCompoundFileError(734520, "Cannot change creation time for root entry");
			if (FStorage.IsReadOnly)
				throw new EElCompoundFileError(734465, "Cannot write data (storage is read-only)");
			FDirEntry.CreationTime = Value.ToFileTimeUtc();
			FChanged = true;
		}
		 
		private DateTime GetModifiedTime()
		{
			DateTime Result;
			Result = DateTime.FromFileTimeUtc(FDirEntry.ModifiedTime);
			return Result;
		}
		 
		private void SetModifiedTime(DateTime Value)
		{
			if (FSID == 0)
				throw new EElCompoundFileError(734521, "Cannot change modified time for root entry");
			if (FStorage.IsReadOnly)
				throw new EElCompoundFileError(734465, "Cannot write data (storage is read-only)");
			FDirEntry.ModifiedTime = Value.ToFileTimeUtc();
			FChanged = true;
		}
		 
		/// <summary>
		/// Red-black insertion keyed by CompareDirectoryEntryNames. It throws on a name clash and
		/// sets x's owner and sentinel children first.
		/// </summary>
		protected internal void AddChild(TElCompoundFileCustomEntry x)
		{
			int i;
			TElCompoundFileCustomEntry y;
			x.FParentStorageEntry = this;
			x.FLeftEntry = __Global.SentinelNode;
			x.FRightEntry = __Global.SentinelNode;
			// Empty tree: x becomes the black root and no rebalancing is needed.
			if (FChildEntry == null || FChildEntry == __Global.SentinelNode)
			{
				x.FColor = 1;
				FChildEntry = x;
				return;
			}
			// Binary descent that records the last real node visited as x's tree parent.
			y = FChildEntry;
			while (y != __Global.SentinelNode)
			{
				x.FParentEntry = y;
				i = __Global.CompareDirectoryEntryNames(y.Name, x.Name);
				if (i == 0)
					throw new EElCompoundFileError(734515, "A directory entry with this name already exists");
				else if (i > 0)
					y = y.FLeftEntry;
				else
					y = y.FRightEntry;
			}
			// Repeats the final comparison to choose which side of the parent x hangs on. It
			// cannot be 0 here, because the loop would have thrown.
			i = __Global.CompareDirectoryEntryNames(x.FParentEntry.Name, x.Name);
			if (i > 0)
				x.FParentEntry.FLeftEntry = x;
			else
				x.FParentEntry.FRightEntry = x;
			// The new node is red. The loop repairs any red parent, either by recolouring (red
			// uncle) or by one or two rotations (black uncle).
			x.FColor = 0;
			while (x != FChildEntry && x.FParentEntry.FColor == 0)
			{
				if (x.FParentEntry == x.FParentEntry.FParentEntry.FLeftEntry)
				{
					y = x.FParentEntry.FParentEntry.FRightEntry;
					if (y.FColor == 0)
					{
						x.FParentEntry.FColor = 1;
						y.FColor = 1;
						x.FParentEntry.FParentEntry.FColor = 0;
						x = x.FParentEntry.FParentEntry;
					}
					else
					{
						if (x == x.FParentEntry.FRightEntry)
						{
							x = x.FParentEntry;
							RotateLeft(x);
						}
						x.FParentEntry.FColor = 1;
						x.FParentEntry.FParentEntry.FColor = 0;
						RotateRight(x.FParentEntry.FParentEntry);
					}
				}
				else
				{
					y = x.FParentEntry.FParentEntry.FLeftEntry;
					if (y.FColor == 0)
					{
						x.FParentEntry.FColor = 1;
						y.FColor = 1;
						x.FParentEntry.FParentEntry.FColor = 0;
						x = x.FParentEntry.FParentEntry;
					}
					else
					{
						if (x == x.FParentEntry.FLeftEntry)
						{
							x = x.FParentEntry;
							RotateRight(x);
						}
						x.FParentEntry.FColor = 1;
						x.FParentEntry.FParentEntry.FColor = 0;
						RotateLeft(x.FParentEntry.FParentEntry);
					}
				}
			}
			// The root is always left black. This also covers recolouring that propagates up to
			// it.
			FChildEntry.FColor = 1;
		}
		 
		/// <summary>
		/// Red-black deletion that relinks nodes instead of copying keys, because entries are
		/// referenced from outside the tree.
		/// </summary>
		protected internal void DeleteChild(TElCompoundFileCustomEntry z, bool FreeEntry = true)
		{
			TElCompoundFileCustomEntry y, x;
			// y is the node physically unlinked: z itself when z has at most one real child,
			// otherwise z's in-order successor.
			if (z.FLeftEntry == __Global.SentinelNode || z.FRightEntry == __Global.SentinelNode)
				y = z;
			else
			{
				y = z.FRightEntry;
				while (y.FLeftEntry != __Global.SentinelNode)
					y = y.FLeftEntry;
			}
			// x is y's only child or the sentinel. Its parent is set even when x is the sentinel,
			// because DeleteFixup walks up from it.
			if (y.FLeftEntry != __Global.SentinelNode)
				x = y.FLeftEntry;
			else
				x = y.FRightEntry;
			x.FParentEntry = y.FParentEntry;
			if (y.FParentEntry != null)
			{
				if (y == y.FParentEntry.FLeftEntry)
					y.FParentEntry.FLeftEntry = x;
				else
					y.FParentEntry.FRightEntry = x;
			}
			else
				FChildEntry = x;
			// The fixup runs while z still sits in place, so any rotations update z's links. y
			// then takes over those links and z's color, ending at z's position.
			if (y != z)
			{
				if (y.FColor == 1)
				{
					DeleteFixup(x);
				}
				y.FLeftEntry = z.FLeftEntry;
				y.FRightEntry = z.FRightEntry;
				y.FParentEntry = z.FParentEntry;
				y.FColor = z.FColor;
				if (z.FLeftEntry != __Global.SentinelNode)
					z.FLeftEntry.FParentEntry = y;
				if (z.FRightEntry != __Global.SentinelNode)
					z.FRightEntry.FParentEntry = y;
				if (z.FParentEntry != null)
				{
					if (z == z.FParentEntry.FLeftEntry)
						z.FParentEntry.FLeftEntry = y;
					else
						z.FParentEntry.FRightEntry = y;
				}
				else
					FChildEntry = y;
			}
			else
			{
				if (y.FColor == 1)
				{
					DeleteFixup(x);
				}
			}
			// With FreeEntry false (a rename), the links are cleared so AddChild can insert the
			// same object again.
			if (FreeEntry)
			{
				object Tmp = z;
				SBUtils.__Global.FreeAndNil(ref Tmp);
			}
			else
			{
				z.FLeftEntry = null;
				z.FRightEntry = null;
				z.FParentEntry = null;
			}
		}
		 
		/// <summary>
		/// Left rotation around x. If x was the tree root, FChildEntry is updated to y.
		/// </summary>
		protected internal void RotateLeft(TElCompoundFileCustomEntry x)
		{
			TElCompoundFileCustomEntry y = x.FRightEntry;
			x.FRightEntry = y.FLeftEntry;
			// These guards avoid writing a parent link into the sentinel during rotation.
			if (y.FLeftEntry != __Global.SentinelNode)
				y.FLeftEntry.FParentEntry = x;
			if (y != __Global.SentinelNode)
				y.FParentEntry = x.FParentEntry;
			if (x.FParentEntry != null)
			{
				if (x == x.FParentEntry.FLeftEntry)
					x.FParentEntry.FLeftEntry = y;
				else
					x.FParentEntry.FRightEntry = y;
			}
			else
				FChildEntry = y;
			y.FLeftEntry = x;
			if (x != __Global.SentinelNode)
				x.FParentEntry = y;
		}
		 
		/// <summary>
		/// Mirror of RotateLeft: x's left child takes x's place.
		/// </summary>
		protected internal void RotateRight(TElCompoundFileCustomEntry x)
		{
			TElCompoundFileCustomEntry y = x.FLeftEntry;
			x.FLeftEntry = y.FRightEntry;
			if (y.FRightEntry != __Global.SentinelNode)
				y.FRightEntry.FParentEntry = x;
			if (y != __Global.SentinelNode)
				y.FParentEntry = x.FParentEntry;
			if (x.FParentEntry != null)
			{
				if (x == x.FParentEntry.FRightEntry)
					x.FParentEntry.FRightEntry = y;
				else
					x.FParentEntry.FLeftEntry = y;
			}
			else
				FChildEntry = y;
			y.FRightEntry = x;
			if (x != __Global.SentinelNode)
				x.FParentEntry = y;
		}
		 
		/// <summary>
		/// Builds the shared black leaf with no storage and SID uint.MaxValue.
		/// </summary>
		protected internal static TElCompoundFileStorageEntry CreateSentinel()
		{
			TElCompoundFileStorageEntry Result = new TElCompoundFileStorageEntry(null);
			Result.FParentEntry = null;
			Result.FLeftEntry = __Global.SentinelNode;
			Result.FRightEntry = __Global.SentinelNode;
			Result.FColor = 1;
			Result.FSID = uint.MaxValue;
			return Result;
		}
		 
		/// <summary>
		/// Checks run in order: name, then duplicate, then read-only. The entry gets a fresh SID, a
		/// name and a stream record, is registered in the storage table, and is then inserted here.
		/// </summary>
		public TElCompoundFileStreamEntry CreateStream(string StreamName)
		{
			if (!__Global.IsValidDirectoryEntryName(StreamName))
				throw new EElCompoundFileError(734514, "Invalid directory entry name");
			if (FindEntryByName(StreamName) != null)
				throw new EElCompoundFileError(734515, "A directory entry with this name already exists");
			if (FStorage.IsReadOnly)
				throw new EElCompoundFileError(734465, "Cannot write data (storage is read-only)");
			TElCompoundFileStreamEntry Result = new TElCompoundFileStreamEntry(FStorage);
			Result.FSID = FStorage.GetNewSID();
			// Set while the entry has no parent, so SetName only fills the record and does no tree
			// re-insertion.
			Result.Name = StreamName;
			// Type code 2 is used for streams here and 1 for sub-storages, alongside the fixed
			// starting-sector value below.
			Result.FDirEntry.ObjectType = 2;
			Result.FDirEntry.StartingSector = 0xFFFFFFFEu;
			Result.FChildEntry = __Global.SentinelNode;
			FStorage.SetEntry(Result.FSID, Result);
			AddChild(Result);
			return Result;
		}
		 
		public TElCompoundFileStorageEntry CreateSubStorage(string StorageName)
		{
			if (!__Global.IsValidDirectoryEntryName(StorageName))
				throw new EElCompoundFileError(734514, "Invalid directory entry name");
			if (FindEntryByName(StorageName) != null)
				throw new EElCompoundFileError(734515, "A directory entry with this name already exists");
			if (FStorage.IsReadOnly)
				throw new EElCompoundFileError(734465, "Cannot write data (storage is read-only)");
			TElCompoundFileStorageEntry Result = new TElCompoundFileStorageEntry(FStorage);
			Result.FSID = FStorage.GetNewSID();
			// Both times start at the same UTC instant. They are set through the setters, which
			// also enforce read-only.
			Result.CreationTime = SBUtils.__Global.UTCNow();
			Result.ModifiedTime = Result.CreationTime;
			Result.Name = StorageName;
			Result.FDirEntry.ObjectType = 1;
			Result.FChildEntry = __Global.SentinelNode;
			FStorage.SetEntry(Result.FSID, Result);
			AddChild(Result);
			return Result;
		}
		 
		/// <summary>
		/// Truncates the stream to zero length through a virtual stream before removing its
		/// directory entry. It throws if the name is invalid, missing, not a stream, or the storage
		/// is read-only.
		/// </summary>
		public void DeleteStream(string StreamName)
		{
			TElCompoundFileStreamEntry F;
			TElCompoundFileVirtualStream StreamWriter;
			if (!__Global.IsValidDirectoryEntryName(StreamName))
				throw new EElCompoundFileError(734514, "Invalid directory entry name");
			F = GetStream(StreamName);
			if (F == null)
				throw new EElCompoundFileError(734511, "Cannot delete stream, not found");
			if (FStorage.IsReadOnly)
				throw new EElCompoundFileError(734465, "Cannot write data (storage is read-only)");
			StreamWriter = F.GetVirtualStream();
			try
			{
				StreamWriter.Size = 0;
				StreamWriter.Flush();
			}
			finally
			{
				StreamWriter.Close();
			}
			// Detaches any cached stream object so it no longer refers to the deleted entry.
			if (F.FStream != null)
			{
				F.FStream.FStreamEntry = null;
				F.FStream = null;
			}
			// The blank record is written only when this SID's 128-byte slot lies inside the
			// directory stream. For example, SID 3 sits at offset 384 and needs a size of at least
			// 512.
			if ((F.FSID + 1) * 128 <= FStorage.FDirectoryStream.Size)
			{
				F.FDirEntry = default(SBCompoundFileBase.TSBCompoundFileDirectoryEntry);
				F.FDirEntry.Initialize();
				F.FDirEntry.LeftSiblingID = uint.MaxValue;
				F.FDirEntry.RightSiblingID = uint.MaxValue;
				F.FDirEntry.ChildID = uint.MaxValue;
				FStorage.FDirectoryStream.Position = F.FSID * 128;
				if (FStorage.FDirectoryStream.Write(F.FDirEntry) != 128)
					throw new EElCompoundFileWriteError(734481, "Failed to write directory entry ({0})", (int) F.FSID);
			}
			if ((FStorage.FEntries == null ? 0 : ((Array) FStorage.FEntries).Length) > F.FSID)
				FStorage.FEntries[F.FSID] = null;
			// Unlinks the entry from this tree and frees it.
			DeleteChild(F);
		}
		 
		/// <summary>
		/// Same removal steps as DeleteStream, but only an empty sub-storage is accepted and no
		/// data is truncated.
		/// </summary>
		public void DeleteSubStorage(string StorageName)
		{
			TElCompoundFileStorageEntry F;
			if (!__Global.IsValidDirectoryEntryName(StorageName))
				throw new EElCompoundFileError(734514, "Invalid directory entry name");
			F = GetSubStorage(StorageName);
			if (F == null)
				throw new EElCompoundFileError(734516, "Cannot delete sub-storage, not found");
			if ((F.FChildEntry != null && F.FChildEntry != __Global.SentinelNode))
				throw new EElCompoundFileError(734517, "Cannot delete non-empty sub-storage");
			if (FStorage.IsReadOnly)
				throw new EElCompoundFileError(734465, "Cannot write data (storage is read-only)");
			if ((F.FSID + 1) * 128 <= FStorage.FDirectoryStream.Size)
			{
				F.FDirEntry = default(SBCompoundFileBase.TSBCompoundFileDirectoryEntry);
				F.FDirEntry.Initialize();
				F.FDirEntry.LeftSiblingID = uint.MaxValue;
				F.FDirEntry.RightSiblingID = uint.MaxValue;
				F.FDirEntry.ChildID = uint.MaxValue;
				FStorage.FDirectoryStream.Position = F.FSID * 128;
				if (FStorage.FDirectoryStream.Write(F.FDirEntry) != 128)
					throw new EElCompoundFileWriteError(734481, "Failed to write directory entry ({0})", (int) F.FSID);
			}
			if ((FStorage.FEntries == null ? 0 : ((Array) FStorage.FEntries).Length) > F.FSID)
				FStorage.FEntries[F.FSID] = null;
			DeleteChild(F);
		}
		 
		/// <summary>
		/// An invalid name throws rather than returning null. A name that exists as a storage
		/// yields null.
		/// </summary>
		public TElCompoundFileStreamEntry GetStream(string StreamName)
		{
			TElCompoundFileCustomEntry CustomEntry;
			TElCompoundFileStreamEntry Result = null;
			if (!__Global.IsValidDirectoryEntryName(StreamName))
				throw new EElCompoundFileError(734514, "Invalid directory entry name");
			CustomEntry = FindEntryByName(StreamName);
			if ((CustomEntry is TElCompoundFileStreamEntry))
				Result = (CustomEntry as TElCompoundFileStreamEntry);
			return Result;
		}
		 
		public TElCompoundFileStorageEntry GetSubStorage(string StorageName)
		{
			TElCompoundFileCustomEntry CustomEntry;
			TElCompoundFileStorageEntry Result = null;
			if (!__Global.IsValidDirectoryEntryName(StorageName))
				throw new EElCompoundFileError(734514, "Invalid directory entry name");
			CustomEntry = FindEntryByName(StorageName);
			if ((CustomEntry is TElCompoundFileStorageEntry))
				Result = (CustomEntry as TElCompoundFileStorageEntry);
			return Result;
		}
		 
		/// <summary>
		/// Binary search using the same ordering as AddChild, so matching is case-insensitive. It
		/// returns null when there is no match or no child tree, and it does not validate the name.
		/// </summary>
		public TElCompoundFileCustomEntry FindEntryByName(string EntryName)
		{
			int I;
			TElCompoundFileCustomEntry Result = FChildEntry;
			if (Result == null)
				return Result;
			while (Result != __Global.SentinelNode)
			{
				I = __Global.CompareDirectoryEntryNames(Result.Name, EntryName);
				if (I == 0)
					break;
				else if (I > 0)
					Result = Result.FLeftEntry;
				else
					Result = Result.FRightEntry;
			}
			if (Result == __Global.SentinelNode)
				Result = null;
			return Result;
		}
		 
		/// <summary>
		/// Inherits GetStream's behaviour, so an invalid name throws instead of returning false.
		/// </summary>
		public bool StreamExists(string StreamName)
		{
			bool Result = GetStream(StreamName) != null;
			return Result;
		}
		 
		public bool SubStorageExists(string StorageName)
		{
			bool Result = GetSubStorage(StorageName) != null;
			return Result;
		}
		 
		/// <summary>
		/// Returns the leftmost node, which is the first child in name order, or null for an empty
		/// storage.
		/// </summary>
		public TElCompoundFileCustomEntry GetFirstChild()
		{
			TElCompoundFileCustomEntry Result;
			Result = FChildEntry;
			if (Result == null || Result == __Global.SentinelNode)
			{
				Result = null;
				return Result;
			}
			while (Result.FLeftEntry != __Global.SentinelNode)
				Result = Result.FLeftEntry;
			return Result;
		}
		 
		/// <summary>
		/// In-order successor. Temp1 is the child the walk just climbed out of, so that subtree is
		/// not entered again. With root B and children A and C: A gives B, B gives C, and C climbs
		/// to B and returns null.
		/// </summary>
		public TElCompoundFileCustomEntry GetNextEntry(TElCompoundFileCustomEntry Last)
		{
			TElCompoundFileCustomEntry Temp1;
			TElCompoundFileCustomEntry Result = null;
			Temp1 = null;
			if (Last == null || Last == __Global.SentinelNode)
				return Result;
			while (Result == null)
			{
				// go to the right
				if (Last.FRightEntry != __Global.SentinelNode && 
					Last.FRightEntry != Temp1)
				{
					// move to the leftest entry in this branch
					Result = Last.FRightEntry;
					while (Result.FLeftEntry != __Global.SentinelNode)
						Result = Result.FLeftEntry;
					break;
				}
				else if (Last.FParentEntry != null)
				{
					// Coming up from a right child means this whole subtree is finished, so the
					// walk keeps climbing. Coming up from a left child means the parent is next.
					if (Last.FParentEntry.FRightEntry == Last)
					{
						// move one level up
						Temp1 = Last;
						Last = Last.FParentEntry;
					}
					else
					{
						Result = Last.FParentEntry;
						break;
					}
				}
				else
					break;
			}
			return Result;
		}
		 
		/// <summary>
		/// Class identifier of the storage.
		/// </summary>
		public Guid CLSID
		{
			get { return GetCLSID(); }
			set { SetCLSID(value); }
		}
		 
		/// <summary>
		/// Creation time of the storage (UTC).
		/// </summary>
		public DateTime CreationTime
		{
			get { return GetCreationTime(); }
			set { SetCreationTime(value); }
		}
		 
		/// <summary>
		/// Modification time of the storage (UTC).
		/// </summary>
		public DateTime ModifiedTime
		{
			get { return GetModifiedTime(); }
			set { SetModifiedTime(value); }
		}
		 
		public TElCompoundFileStorageEntry(TElCompoundFileStorage Storage) : base(Storage)
		{
		}
		 
		/// <summary>
		/// Restores red-black balance after a black node is removed, starting at its replacement x.
		/// The four standard cases are each handled in mirror image.
		/// </summary>
		public void DeleteFixup(TElCompoundFileCustomEntry x)
		{
			TElCompoundFileCustomEntry w;
			while (x != FChildEntry && x.FColor == 1)
			{
				if (x == x.FParentEntry.FLeftEntry)
				{
					w = x.FParentEntry.FRightEntry;
					// Red sibling: recolour and rotate so that the sibling becomes black.
					if (w.FColor == 0)
					{
						w.FColor = 1;
						x.FParentEntry.FColor = 0;
						RotateLeft(x.FParentEntry);
						w = x.FParentEntry.FRightEntry;
					}
					// Sibling with two black children: make it red and move the extra black up to
					// the parent.
					if (w.FLeftEntry.FColor == 1 && w.FRightEntry.FColor == 1)
					{
						w.FColor = 0;
						x = x.FParentEntry;
					}
					else
					{
						// Sibling whose far child is black: rotate it so that its far child
						// becomes red.
						if (w.FRightEntry.FColor == 1)
						{
							w.FLeftEntry.FColor = 1;
							w.FColor = 0;
							RotateRight(w);
							w = x.FParentEntry.FRightEntry;
						}
						// The sibling takes the parent's color, and a rotation at the parent ends
						// the loop by setting x to the root.
						w.FColor = x.FParentEntry.FColor;
						x.FParentEntry.FColor = 1;
						w.FRightEntry.FColor = 1;
						RotateLeft(x.FParentEntry);
						x = FChildEntry;
					}
				}
				else
				{
					w = x.FParentEntry.FLeftEntry;
					if (w.FColor == 0)
					{
						w.FColor = 1;
						x.FParentEntry.FColor = 0;
						RotateRight(x.FParentEntry);
						w = x.FParentEntry.FLeftEntry;
					}
					if (w.FRightEntry.FColor == 1 && w.FLeftEntry.FColor == 1)
					{
						w.FColor = 0;
						x = x.FParentEntry;
					}
					else
					{
						if (w.FLeftEntry.FColor == 1)
						{
							w.FRightEntry.FColor = 1;
							w.FColor = 0;
							RotateLeft(w);
							w = x.FParentEntry.FLeftEntry;
						}
						w.FColor = x.FParentEntry.FColor;
						x.FParentEntry.FColor = 1;
						w.FLeftEntry.FColor = 1;
						RotateRight(x.FParentEntry);
						x = FChildEntry;
					}
				}
			}
			// x ends black, which absorbs the extra black or keeps the root black.
			x.FColor = 1;
		}
	}
}
