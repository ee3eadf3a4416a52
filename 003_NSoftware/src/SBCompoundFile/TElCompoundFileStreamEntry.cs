/*
 * Ties a storage directory entry to one lazily created virtual stream that every caller shares.
 * Each Stream access is counted, so Close can tell when the last user is done.
 * UpdateDirectoryEntry writes the stream's size and first sector back to the entry.
 */
using SBFileStorage;
using SBUtils;

namespace SBCompoundFile
{
	public class TElCompoundFileStreamEntry : TElCompoundFileCustomEntry
	{
		internal TElCompoundFileVirtualStream FStream;
		internal TElCompoundFileVirtualStream GetVirtualStream()
		{
			var M = (TElCompoundFileVirtualStream)null;
			if (FStream != null)
			{
				M = FStream;
			}
			else
			{
				M = new TElCompoundFileVirtualStream(FStorage, this);
				// Entries below the storage's mini sector cutoff are loaded from the mini stream
				// chain and buffered in memory.
				M.Init(FDirEntry.StartingSector, FDirEntry.StreamSize, FDirEntry.StreamSize < FStorage.MiniSectorCutoffSize);
				FStream = M;
			}
			M.FInstanceCount = M.FInstanceCount + 1;
			return M;
		}

		internal void UpdateDirectoryEntry()
		{
			if ((FStream != null) && !FStorage.IsReadOnly)
			{
				if (FDirEntry.StreamSize != FStream.Size)
				{
					FDirEntry.StreamSize = FStream.Size;
					FChanged = true;
				}
				// An empty stream has no sectors, so the entry's start must be the chain
				// terminator 0xFFFFFFFE, the value Init stops on.
				if (((FStream.FSectorsCount > 0) && (FDirEntry.StartingSector != FStream.FSectors[0])) || ((FStream.FSectorsCount <= 0) && (FDirEntry.StartingSector != 0xFFFFFFFEu)))
				{
					if (FStream.FSectorsCount > 0)
					{
						FDirEntry.StartingSector = FStream.FSectors[0];
					}
					else
					{
						FDirEntry.StartingSector = 0xFFFFFFFEu;
					}
					FChanged = true;
				}
			}
		}

		public override void Destroy()
		{
			FStream = null;
			base.Destroy();
		}

		public TElCompoundFileVirtualStream Stream { get { return GetVirtualStream(); } }

		public TElCompoundFileStreamEntry(TElCompoundFileStorage Storage) : base(Storage)
		{

		}
	}
}
