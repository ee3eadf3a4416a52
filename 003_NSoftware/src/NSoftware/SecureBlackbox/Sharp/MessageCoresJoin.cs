// The message encryptor/decryptor/signer components name their glue cores and event interfaces by readable names:
// the encryptor's core is the root glue file's sbx200c5 (over SBMessages.TElMessageEncryptor), the decryptor's sbx200c3
// (over TElMessageDecryptor); the component event interfaces follow the glue's numbering (core sbx200cN, its owner's
// events sbx200c(N-1): sbx200c2 decryptor, sbx200c4 encryptor, sbx200c6 signer).
global using MessageencryptorImpl = global::sbx200c5;
global using IMessageencryptor = global::sbx200c4;
global using ISbbComponent = global::nsoftware.SecureBlackbox.sbx200p;
global using CertificateHandle = global::sbx200w;
global using MessagedecryptorCore = global::sbx200c3;
global using IMessagedecryptorCallbacks = global::sbx200c2;
global using IComponentCallbacks = global::nsoftware.SecureBlackbox.sbx200p;
global using CoreExternalCrypto = global::NSoftware.SecureBlackbox.LightChange.sbx200ab;
global using sbx200c6 = global::nsoftware.SecureBlackbox.sbx200c6;
global using sbx200k1 = global::nsoftware.SecureBlackbox.sbx200k1;

using System.IO;

/// <summary>Events of Messageencryptor (no member called yet by a core class in the files).</summary>
public interface sbx200c4
{
}

namespace nsoftware.SecureBlackbox.Sharp
{
	/// <summary>
	/// Messagedecryptor (which imports this namespace) calls every member of its core through a cast to the component
	/// core base (ComponentCore = sbx200t); these hand each call on to the decryptor core (sbx200c3) the component made.
	/// </summary>
	internal static class MessagedecryptorCoreCalls
	{
		public static void Decrypt(this sbx200t c) { ((sbx200c3)c).Decrypt(); }
		public static sbx200w GetCertificate(this sbx200t c) { return ((sbx200c3)c).GetCertificate(); }
		public static sbx200u GetCertificates(this sbx200t c) { return ((sbx200c3)c).GetCertificates(); }
		public static void SetCertificates(this sbx200t c, sbx200u value) { ((sbx200c3)c).SetCertificates(value); }
		public static string GetEncryptionAlgorithm(this sbx200t c) { return ((sbx200c3)c).GetEncryptionAlgorithm(); }
		public static global::NSoftware.SecureBlackbox.LightChange.sbx200ab GetExternalCrypto(this sbx200t c) { return ((sbx200c3)c).GetExternalCrypto(); }
		public static byte[] GetKey(this sbx200t c) { return ((sbx200c3)c).GetKey(); }
		public static void SetKey(this sbx200t c, byte[] value) { ((sbx200c3)c).SetKey(value); }
		public static byte[] GetInputBytes(this sbx200t c) { return ((sbx200c3)c).GetInputBytes(); }
		public static void SetInputBytes(this sbx200t c, byte[] value) { ((sbx200c3)c).SetInputBytes(value); }
		public static string GetInputFile(this sbx200t c) { return ((sbx200c3)c).GetInputFile(); }
		public static void SetInputFile(this sbx200t c, string value) { ((sbx200c3)c).SetInputFile(value); }
		public static Stream GetInputStream(this sbx200t c) { return ((sbx200c3)c).GetInputStream(); }
		public static void SetInputStream(this sbx200t c, Stream value) { ((sbx200c3)c).SetInputStream(value); }
		public static byte[] GetOutputBytes(this sbx200t c) { return ((sbx200c3)c).GetOutputBytes(); }
		public static string GetOutputFile(this sbx200t c) { return ((sbx200c3)c).GetOutputFile(); }
		public static void SetOutputFile(this sbx200t c, string value) { ((sbx200c3)c).SetOutputFile(value); }
		public static Stream GetOutputStream(this sbx200t c) { return ((sbx200c3)c).GetOutputStream(); }
		public static void SetOutputStream(this sbx200t c, Stream value) { ((sbx200c3)c).SetOutputStream(value); }
	}
}

namespace nsoftware.SecureBlackbox
{
	/// <summary>Events of Messagesigner its core (secureblackbox.sbx200c7) raises: TLS certificate check of the TSP/HTTPS connections, notifications.</summary>
	public interface sbx200c6
	{
		void FireNotification(string eventID, string eventParam);
		void FireTLSCertValidate(string serverHostname, string serverIP, bool[] accept);
	}
}
