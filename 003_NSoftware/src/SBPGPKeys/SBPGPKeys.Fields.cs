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

namespace SBPGPKeys
{
	public partial class TElPGPKeyring
	{
		// Cleared by the constructor; read nowhere in the unit.
		internal bool reset;
	}
}
