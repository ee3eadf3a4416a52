/*
 * Pairs a temporary file's path with its open stream, so the storage can find the file from the
 * stream.
 */
using SBBaseClasses;

namespace SBDCStateStorage
{
	internal class TElFileDCStateStorageStreamInfo : TSBDisposableBase
	{
		protected internal string FPath;
		protected internal System.IO.Stream FStream;
		
		public TElFileDCStateStorageStreamInfo(string Path, System.IO.Stream Stream) : base()
		{
			FPath = Path;
			FStream = Stream;
		}
	} // ClassDef
}
