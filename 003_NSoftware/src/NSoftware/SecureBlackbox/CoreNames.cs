// The names the network components give their cores' settings objects and lists: the glue objects their wrappers
// (ExternalCrypto, CertificateList, SocketSettings, TLSSettings, TLSClientEntry) are built over.
global using ExternalCryptoCore = global::NSoftware.SecureBlackbox.LightChange.sbx200ab;
global using CertificateListCore = global::sbx200u;
global using SocketSettingsCore = global::NSoftware.SecureBlackbox.LightChange.sbx200af;
global using TLSSettingsCore = global::NSoftware.SecureBlackbox.LightChange.sbx200ag;
global using TLSClientEntryCore = global::SBX200B.sbx200bn;
global using TLSClientEntryImpl = global::SBX200B.sbx200bn;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// A component as its core's owner: the core hands its supercore interceptions to it (sbx200p; the component
	/// declares FireSupercoreIntercept).
	/// </summary>
	public interface IComponentHost : sbx200p
	{
	}
}
