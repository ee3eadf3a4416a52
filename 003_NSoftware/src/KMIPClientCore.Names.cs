// Kmipclient's core is the readable KMIPClientCore (root KMIPClientCore.cs); its object list is the glue's
// SecureBlackbox.KMIPObjectList ("KMIPObjectList" of "KMIPObject", sbkmip.custom.cs), its items the glue's
// KMIP object SBUserStorage.sbx200ic ("KMIPObject" 4865).
global using sbx200cl = KMIPClientCore;
global using sbx200cm = global::SecureBlackbox.KMIPObjectList;
global using sbx200ic = global::SBUserStorage.sbx200ic;
global using CoreKMIPObjectList = global::SecureBlackbox.KMIPObjectList;
global using CoreKMIPObject = global::SBUserStorage.sbx200ic;
global using KMIPObjectImpl = global::SBUserStorage.sbx200ic;
// KMIPObjectList.cs names the wrapping enumerator and its delegate so.
global using WrappedEnumerator = nsoftware.SecureBlackbox.WrappingEnumerator;
global using del = nsoftware.SecureBlackbox.WrapDelegate;

using System.IO;

/// <summary>The short names Kmipclient calls on its core, each handing on to the core's readable member.</summary>
public partial class KMIPClientCore
{
	public string r() { return GetDataFile(); }
	public void f(string value) { SetDataFile(value); }
	public Stream u() { return GetDataStream(); }
	public void b(Stream value) { SetDataStream(value); }
	public int o() { return GetEncoderType(); }
	public void c(int value) { SetEncoderType(value); }
	public string j() { return GetHost(); }
	public void b(string value) { SetHost(value); }
	public string p() { return GetInputFile(); }
	public void e(string value) { SetInputFile(value); }
	public Stream t() { return GetInputStream(); }
	public void a(Stream value) { SetInputStream(value); }
	public string s() { return GetOutputFile(); }
	public void g(string value) { SetOutputFile(value); }
	public Stream v() { return GetOutputStream(); }
	public void c(Stream value) { SetOutputStream(value); }
	public string n() { return GetPassword(); }
	public void d(string value) { SetPassword(value); }
	public int k() { return GetPort(); }
	public void b(int value) { SetPort(value); }
	public int z() { return GetSignatureValidationResult(); }
	public string m() { return GetUsername(); }
	public void c(string value) { SetUsername(value); }

	public sbx200ab ax() { return GetExternalCrypto(); }
	public sbx200cm y() { return GetObjects(); }
	public sbx200w w() { return GetPinnedCert(); }
	public void a(sbx200w value) { SetPinnedCert(value); }
	public sbx200a4 x() { return GetPinnedCertRequest(); }
	public void a(sbx200a4 value) { SetPinnedCertRequest(value); }
	public sbx200ae @as() { return GetProxy(); }
	public sbx200af at() { return GetSocketSettings(); }
	public sbx200ag au() { return GetTLSSettings(); }
	public sbx200u av() { return GetTLSClientChain(); }
	public void a(sbx200u value) { SetTLSClientChain(value); }
	public sbx200u aw() { return GetTLSServerChain(); }

	public string a(string certPassword, bool includePrivateKey, string objectId) { return AddCertificate(certPassword, includePrivateKey, objectId); }
	public string s(string objectId) { return AddKey(objectId); }
	public string a(bool includePrivateKey, string objectId) { return AddPinned(includePrivateKey, objectId); }
	public void y(string keyId) { Decrypt(keyId); }
	public void x(string keyId) { Encrypt(keyId); }
	public string a(string publicKeyId, string keyAlgorithm, string hashAlgorithmName, int keyBits, string subject, string objectId) { return GenerateCert(publicKeyId, keyAlgorithm, hashAlgorithmName, keyBits, subject, objectId); }
	public string a(string publicKeyId, string objectId) { return GenerateCertFromPinned(publicKeyId, objectId); }
	public string r(string objectId) { return GenerateCertFromRequest(objectId); }
	public string a(string keyAlgorithm, int keyLength, string objectId) { return GenerateKey(keyAlgorithm, keyLength, objectId); }
	public void q(int objectTypes) { GetList(objectTypes); }
	public void t(string objectIdentifier) { Remove(objectIdentifier); }
	public void u(string keyId) { Sign(keyId); }
	public void v(string keyId) { Verify(keyId); }
}
