namespace SBCmdSSLClient
{
	/// <summary>
	/// TLS version set type of the command client unit. Only two type aliases of SBCmdSSLClient/__Global.cs name it;
	/// no code reads its members, so none are declared.
	/// </summary>
	public enum TSSLVersions
	{
	}

	public partial class TElCommandSSLClient
	{
		/// <summary>Length of a string, 0 for null (the unit's string-length helper).</summary>
		protected static int StringLength(string S)
		{
			return (S != null) ? S.Length : 0;
		}
	}
}
