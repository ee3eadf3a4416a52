// The Officesigner component's core is SBXMLAdES.OfficeSigner ("OfficeSigner" 4355, the quick signer with XAdES),
// named sbx200du by the wrapper (NSoftware/SecureBlackbox/Officesigner.cs), which calls its members under short names; they are declared on
// the class (with `new` where the Office base has a static of that name) so that they, not the base's, answer.
global using sbx200du = global::SBXMLAdES.OfficeSigner;

namespace SBXMLAdES
{
	public partial class OfficeSigner
	{
		public new int c() { return GetSignatureIndex(); }
		public void a(int value) { SetSignatureIndex(value); }
		public new bool e() { return GetEnableXAdES(); }
		public void a(bool value) { SetEnableXAdES(value); }
		public int f() { return GetXAdESVersion(); }
		public void b(int value) { SetXAdESVersion(value); }
		public int g() { return GetXAdESForm(); }
		public void c(int value) { SetXAdESForm(value); }
		public string h() { return GetClaimedSigningTime(); }
		public void a(string value) { SetClaimedSigningTime(value); }
		public string j() { return GetTimestampServer(); }
		public void b(string value) { SetTimestampServer(value); }
		public bool k() { return GetOfflineMode(); }
		public void b(bool value) { SetOfflineMode(value); }
		public bool m() { return GetIgnoreChainValidationErrors(); }
		public void c(bool value) { SetIgnoreChainValidationErrors(value); }
		public int n() { return GetRevocationCheck(); }
		public void d(int value) { SetRevocationCheck(value); }
		public sbx200u o() { return GetTrustedCertificates(); }
		public void a(sbx200u value) { SetTrustedCertificates(value); }
		public sbx200u p() { return GetKnownCertificates(); }
		public void b(sbx200u value) { SetKnownCertificates(value); }
		public sbx200u r() { return GetBlockedCertificates(); }
		public void c(sbx200u value) { SetBlockedCertificates(value); }
		public sbx200ac s() { return GetKnownCRLs(); }
		public void a(sbx200ac value) { SetKnownCRLs(value); }
		public sbx200ad t() { return GetKnownOCSPs(); }
		public void a(sbx200ad value) { SetKnownOCSPs(value); }
		public int u() { return GetChainValidationResult(); }
		public int v() { return GetChainValidationDetails(); }
		public string w() { return GetValidationLog(); }
		public sbx200ae at() { return GetProxy(); }
		public sbx200af au() { return GetSocketSettings(); }
		public sbx200ag av() { return GetTLSSettings(); }
		public sbx200u aw() { return GetTLSClientChain(); }
		public void d(sbx200u value) { SetTLSClientChain(value); }
		public sbx200u ax() { return GetTLSServerChain(); }
		public string ay() { return GetProfile(); }
		public void p(string value) { SetProfile(value); }
		public void g(int timestampType) { Timestamp(timestampType); }
		public void i(int toForm) { Upgrade(toForm); }
	}
}
