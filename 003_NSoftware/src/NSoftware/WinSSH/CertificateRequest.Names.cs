// The certificate request object of the glue (sbx200a4, which Certificatemanager's core sbx200a3 and the KMIP core
// create and read) and the core the CertificateRequest wrapper names (CertificateRequestCore) are one class: the
// readable nsoftware.WinSSH.CertificateRequest (a PKCS#10 request with its key/hash algorithm and curve names).
global using sbx200a4 = global::nsoftware.WinSSH.CertificateRequest;
global using CertificateRequestCore = global::nsoftware.WinSSH.CertificateRequest;
// The descriptive-object interface of the glue under the name the CertificateRequest wrapper gives it.
global using ObjectInterface = global::sbx200hk;

namespace nsoftware.WinSSH
{
	/// <summary>
	/// The names the glue callers (sbx200a3) and the CertificateRequest wrapper use on the request object: azb/azc/azd
	/// are the key algorithm, hash algorithm and curve names as set (not derived from the request, as the getters do).
	/// </summary>
	public partial class CertificateRequest
	{
		public string azb
		{
			get { return keyAlgorithm; }
			set { keyAlgorithm = value; }
		}

		public string azc
		{
			get { return hashAlgorithm; }
			set { hashAlgorithm = value; }
		}

		public string azd
		{
			get { return curve; }
			set { curve = value; }
		}

		public bool GetKeyValid()
		{
			return IsKeyValid();
		}

		public bool GetValid()
		{
			return Validate();
		}

		/// <summary>A new request object with this one's state (the glue copy).</summary>
		public CertificateRequest CloneInstance()
		{
			return (CertificateRequest)ex();
		}
	}
}
