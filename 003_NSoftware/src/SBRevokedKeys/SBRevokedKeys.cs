namespace SBRevokedKeys
{
	/// <summary>
	/// The unit globals of SBRevokedKeys, which its Unit class derives from. The unit's own
	/// functions are not among the files and nothing in the tree calls any of them.
	/// </summary>
	public class __Global
	{
	}
}
