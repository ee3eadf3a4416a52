using System;

namespace SBSSLServer
{
	public partial class TElSSLServer
	{
		/// <summary>The extension block being written for a server hello (type, length, data per extension).</summary>
		public struct TExtensionsContext
		{
			public byte[] Extensions;
		}

		/// <summary>What the signature-scheme choice looks at: the server (and the peer's offered schemes) and its certificate.</summary>
		public struct TSignatureSchemeContext
		{
			public TElSSLServer Server;
			public SBX509.TElX509Certificate Cert;
		}
	}

	/// <summary>The state of a server CertificateVerify: server, signing certificate and the chosen public-key and hash algorithms.</summary>
	public struct CertificateVerifyContext
	{
		public TElSSLServer Server;
		public SBX509.TElX509Certificate Cert;
		public int SigPKAlg;
		public int SigHashAlg;
	}

	/// <summary>The encrypted-extensions block being written (two length bytes, then the extensions).</summary>
	public struct ExtensionsWriteContext
	{
		public byte[] Extensions;
	}
}
