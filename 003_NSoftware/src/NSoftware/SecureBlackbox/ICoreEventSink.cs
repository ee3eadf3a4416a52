namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// A component as its core's owner, under the name the components list among their interfaces: the core hands
	/// its supercore interceptions to it (sbx200p, FireSupercoreIntercept).
	/// </summary>
	public interface ICoreEventSink : sbx200p
	{
	}
}
