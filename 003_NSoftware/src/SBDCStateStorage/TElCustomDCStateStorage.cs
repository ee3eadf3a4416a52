/*
 * Base storage component whose five pre-signed stream operations each throw EElDCStateStorageError
 * with code 131137 and "Feature is not implemented". A usable storage must therefore override
 * every operation it needs. Streams are created without an ID and closed with a TransactionID,
 * while opening and deleting take only that ID.
 */
using System.IO;

using SBDumper;
using SBBaseClasses;
using SBUtils;


namespace SBDCStateStorage
{
	public class TElCustomDCStateStorage: TSBComponentBase
	{
		public TElCustomDCStateStorage()
			: base()
		{
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public virtual Stream CreateStreamForPreSignedData()
		{
			throw new EElDCStateStorageError(131137,
			"Feature is not implemented");
		}

		public virtual void ClosePreSignedStream(Stream Stream, string TransactionID)
		{
			throw new EElDCStateStorageError(131137,
			"Feature is not implemented");
		}

		public virtual void DiscardPreSignedStream(Stream Stream)
		{
			throw new EElDCStateStorageError(131137,
			"Feature is not implemented");
		}

		public virtual Stream OpenPreSignedStream(string TransactionID)
		{
			throw new EElDCStateStorageError(131137,
			"Feature is not implemented");
		}

		public virtual void DeletePreSignedStream(string TransactionID)
		{
			throw new EElDCStateStorageError(131137,
			"Feature is not implemented");
		}
	}
}
