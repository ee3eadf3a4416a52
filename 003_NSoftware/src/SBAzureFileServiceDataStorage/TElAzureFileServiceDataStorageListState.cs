/*
 * Carries the cursor of a paged listing: the share, directory path, prefix and shared access
 * signature are fixed at creation, while the continuation marker and the executed flag are updated
 * by later calls.
 */
using SBConstants;
using SBStrUtils;

namespace SBAzureFileServiceDataStorage
{
	public partial class TElAzureFileServiceDataStorageListState : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FShareName;
		protected internal string FDirPath;
		protected internal string FPrefix;
		protected internal string FSharedAccessSignature;
		protected internal string FMarker;
		protected internal bool FExecuted;
		protected override void Dispose(bool Disposing)
		{
			if (!fxg)
			{
				try
				{
					if (Disposing)
					{

					}
				} 
				finally
				{
					base.Dispose(Disposing);
				}
			}
		}
		public  TElAzureFileServiceDataStorageListState(string AShareName, string ADirPath, string APrefix, string ASharedAccessSignature)
		{
			FShareName = AShareName;
			FDirPath = ADirPath;
			FPrefix = APrefix;
			FSharedAccessSignature = ASharedAccessSignature;
			FMarker = "";
			FExecuted = false;
		}
		/// <summary>
		/// Reports completion only after at least one request has run and no marker remains; a new
		/// state is never complete, because FExecuted starts false.
		/// </summary>
		public  bool Completed()
		{
			bool Result = FExecuted && SBStrUtils.__Global.StringIsEmpty(FMarker);
			return Result;
		}
	}
}
