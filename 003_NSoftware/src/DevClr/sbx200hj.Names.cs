global using XmlencryptorCore = global::DevClr.sbx200hj;
global using IXmlencryptorEvents = global::sbx200hi;
global using XmlNamespaceListHandle = global::sbx200ge;
global using CoreBase = global::sbx200t;
global using ICoreComponent = global::nsoftware.SecureBlackbox.sbx200p;

namespace DevClr
{
	/// <summary>
	/// The XML encryptor core under the readable names the Xmlencryptor wrapper (XMLEncryptor_SB_.cs) calls: its property
	/// Get/Set pairs on the core's short-named accessors, DoConfig (the core's Config) and DoEncrypt (Encrypt).
	/// </summary>
	public partial class sbx200hj
	{
		public string GetEncoding() { return v(); }
		public void SetEncoding(string value) { f(value); }
		public int GetEncryptedDataType() { return y(); }
		public void SetEncryptedDataType(int value) { a(value); }
		public byte[] GetEncryptionKey() { return af(); }
		public void SetEncryptionKey(byte[] value) { c(value); }
		public string GetEncryptionMethod() { return z(); }
		public void SetEncryptionMethod(string value) { h(value); }
		public bool GetEncryptKey() { return ab(); }
		public void SetEncryptKey(bool value) { c(value); }
		public byte[] GetExternalData() { return u(); }
		public void SetExternalData(byte[] value) { b(value); }
		public byte[] GetInputBytes() { return n(); }
		public void SetInputBytes(byte[] value) { a(value); }
		public string GetInputFile() { return h(); }
		public void SetInputFile(string value) { a(value); }
		public System.IO.Stream GetInputStream() { return k(); }
		public void SetInputStream(System.IO.Stream value) { a(value); }
		public sbx200w GetKeyEncryptionCertificate() { return ag(); }
		public void SetKeyEncryptionCertificate(sbx200w value) { a(value); }
		public byte[] GetKeyEncryptionKey() { return ah(); }
		public void SetKeyEncryptionKey(byte[] value) { d(value); }
		public int GetKeyEncryptionType() { return ac(); }
		public void SetKeyEncryptionType(int value) { b(value); }
		public int GetKeyTransportMethod() { return ad(); }
		public void SetKeyTransportMethod(int value) { c(value); }
		public string GetKeyWrapMethod() { return ae(); }
		public void SetKeyWrapMethod(string value) { i(value); }
		public byte[] GetOutputBytes() { return o(); }
		public string GetOutputFile() { return j(); }
		public void SetOutputFile(string value) { b(value); }
		public System.IO.Stream GetOutputStream() { return m(); }
		public void SetOutputStream(System.IO.Stream value) { b(value); }
		public bool GetUseGCM() { return aa(); }
		public void SetUseGCM(bool value) { b(value); }
		public string GetXMLNode() { return w(); }
		public void SetXMLNode(string value) { g(value); }
		public sbx200ge GetXPathNamespaces() { return x(); }
		public void SetXPathNamespaces(sbx200ge value) { a(value); }

		public string DoConfig(string configuration) { return ce(configuration); }
		public void DoEncrypt() { ao(); }
	}
}
