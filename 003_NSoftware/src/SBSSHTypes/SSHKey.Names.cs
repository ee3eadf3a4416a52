namespace SBSSHTypes
{
	/// <summary>The glue SSH key under the short name the SSH client core (sbx200gm) calls: a(key) takes a copy of a native key.</summary>
	public partial class SSHKey
	{
		public void a(SBSSHKeyStorage.TElSSHKey A_0)
		{
			AssignNativeKey(A_0);
		}
	}
}
