// The Messagetimestampverifier component's core is the glue's readable MessageTimestampVerifierComponent
// ("MessageTimestampVerifier" 288), named sbx200db by the wrapper (ZalreNo.NetStd.cs), which calls its
// members under short names; they are declared on the core so that they, not the base's, answer.
global using sbx200db = global::SecureBlackbox.MessageVerifier.MessageTimestampVerifierComponent;

using System.IO;

namespace SecureBlackbox.MessageVerifier
{
	public partial class MessageTimestampVerifierComponent
	{
		public sbx200u ae() { return GetCertificates(); }
		public sbx200w ad() { return GetSigningCertificate(); }
		public byte[] y() { return GetDataBytes(); }
		public void b(byte[] value) { SetDataBytes(value); }
		public string s() { return GetDataFile(); }
		public void d(string value) { SetDataFile(value); }
		public string ab() { return GetDataFileName(); }
		public Stream v() { return GetDataStream(); }
		public void b(Stream value) { SetDataStream(value); }
		public string aa() { return GetDataURI(); }
		public byte[] x() { return GetInputBytes(); }
		public void a(byte[] value) { SetInputBytes(value); }
		public string r() { return GetInputFile(); }
		public void c(string value) { SetInputFile(value); }
		public Stream u() { return GetInputStream(); }
		public void a(Stream value) { SetInputStream(value); }
		public byte[] z() { return GetOutputBytes(); }
		public string t() { return GetOutputFile(); }
		public void e(string value) { SetOutputFile(value); }
		public Stream w() { return GetOutputStream(); }
		public void c(Stream value) { SetOutputStream(value); }
		public int ac() { return GetSignatureValidationResult(); }
		public string af() { return GetValidatedSigningTime(); }
		public void ag() { Verify(); }
		public void ah() { VerifyDetached(); }
	}
}
