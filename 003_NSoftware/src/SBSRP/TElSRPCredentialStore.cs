using SBBaseClasses;

namespace SBSRP
{
	/// <summary>
	/// The SRP credential store an SSL/HTTPS/WebDAV server is given (SRPCredentialStore property);
	/// the servers only hand it on, no member of it is read yet.
	/// </summary>
	public class TElSRPCredentialStore : TSBDisposableBase
	{
	}
}
