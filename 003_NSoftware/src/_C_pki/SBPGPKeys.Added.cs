using SBLists;

namespace SBPGPKeys
{
	public partial class TElPGPUserAttr
	{
		/// <summary>
		/// The JPEG images of the user attribute packet, in packet order (built by SynchronizeImages,
		/// owned by the attribute and freed by ClearJpegImages).
		/// </summary>
		protected internal TSBDisposableObjectList FJpegImages;
	}

	public partial class TElPGPJpegImage
	{
		internal bool FWorked;
	}
}
