using System.IO;

namespace nsoftware.SecureBlackbox.OfficeEncryptor
{
	/// <summary>
	/// The Office encryptor core (written with readable names) under the short names its component calls. Declared on the
	/// core itself so that they, not the core base's static helpers of the same names, answer the component's calls.
	/// </summary>
	public partial class sbx200dq
	{
		public string k() { return GetEncryptionAlgorithm(); }
		public void c(string value) { SetEncryptionAlgorithm(value); }
		public int j() { return GetEncryptionType(); }
		public void a(int value) { SetEncryptionType(value); }
		public string e() { return GetOutputFile(); }
		public void a(string value) { SetOutputFile(value); }
		public Stream f() { return GetOutputStream(); }
		public void a(Stream value) { SetOutputStream(value); }
		public byte[] g() { return GetOutputBytes(); }
		public string h() { return GetPassword(); }
		public void b(string value) { SetPassword(value); }
		public void ad() { Encrypt(); }
	}
}
