using System.IO;

/// <summary>
/// The Authenticode signer core (root AuthenticodeSignerImpl.cs, readable names) under the short names the Authenticodesigner
/// component calls it by (sbx200ar). Declared on the core itself, so that they, not the core base's h(object)/i(object) or
/// static helpers of the same names, answer the component.
/// </summary>
public partial class AuthenticodeSignerImpl
{
	public sbx200u m() { return GetBlockedCertificates(); }
	public void a(sbx200u value) { SetBlockedCertificates(value); }
	public sbx200ab aw() { return GetExternalCrypto(); }
	public sbx200u t() { return GetKnownCertificates(); }
	public void b(sbx200u value) { SetKnownCertificates(value); }
	public sbx200ac u() { return GetKnownCRLs(); }
	public void a(sbx200ac value) { SetKnownCRLs(value); }
	public sbx200ad v() { return GetKnownOCSPs(); }
	public void a(sbx200ad value) { SetKnownOCSPs(value); }
	public sbx200ae ai() { return GetProxy(); }
	public sbx200w ac() { return GetSigningCertificate(); }
	public void a(sbx200w value) { SetSigningCertificate(value); }
	public sbx200u ad() { return GetSigningChain(); }
	public void c(sbx200u value) { SetSigningChain(value); }
	public sbx200af aj() { return GetSocketSettings(); }
	public sbx200u am() { return GetTLSClientChain(); }
	public void e(sbx200u value) { SetTLSClientChain(value); }
	public sbx200u ao() { return GetTLSServerChain(); }
	public sbx200ag al() { return GetTLSSettings(); }
	public sbx200u ah() { return GetTrustedCertificates(); }
	public void d(sbx200u value) { SetTrustedCertificates(value); }
	public string n() { return GetClaimedSigningTime(); }
	public void c(string value) { SetClaimedSigningTime(value); }
	public string o() { return GetHashAlgorithm(); }
	public void d(string value) { SetHashAlgorithm(value); }
	public bool @as() { return GetIgnoreChainValidationErrors(); }
	public void b(bool value) { SetIgnoreChainValidationErrors(value); }
	public byte[] p() { return GetInputBytes(); }
	public void c(byte[] value) { SetInputBytes(value); }
	public string r() { return GetInputFile(); }
	public void e(string value) { SetInputFile(value); }
	public Stream s() { return GetInputStream(); }
	public void a(Stream value) { SetInputStream(value); }
	public bool at() { return GetOfflineMode(); }
	public void c(bool value) { SetOfflineMode(value); }
	public byte[] w() { return GetOutputBytes(); }
	public string x() { return GetOutputFile(); }
	public void f(string value) { SetOutputFile(value); }
	public Stream y() { return GetOutputStream(); }
	public void b(Stream value) { SetOutputStream(value); }
	public string ax() { return GetProfile(); }
	public void j(string value) { SetProfile(value); }
	public bool z() { return GetRemoveExistingSignatures(); }
	public void a(bool value) { SetRemoveExistingSignatures(value); }
	public int au() { return GetRevocationCheck(); }
	public void c(int value) { SetRevocationCheck(value); }
	public string aa() { return GetSignatureDescription(); }
	public void g(string value) { SetSignatureDescription(value); }
	public string ab() { return GetSignatureURL(); }
	public void h(string value) { SetSignatureURL(value); }
	public int ae() { return GetStatementType(); }
	public void a(int value) { SetStatementType(value); }
	public string af() { return GetTimestampServer(); }
	public void i(string value) { SetTimestampServer(value); }
	public int ag() { return GetTimestampType(); }
	public void b(int value) { SetTimestampType(value); }
	public string av() { return GetValidationLog(); }
	public string b(string asyncReply) { return ExtractAsyncData(asyncReply); }
	public void h() { Sign(); }
	public string k() { return SignAsyncBegin(); }
	public void a(string asyncReply) { SignAsyncEnd(asyncReply); }
	public void j() { SignExternal(); }
}
