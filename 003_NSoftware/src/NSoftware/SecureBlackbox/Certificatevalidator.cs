using System;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Security;

using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox
{
	///<summary>
	///Exception class for Certificatevalidator.
	///</summary>
	[Serializable]
	public class SecureBlackboxCertificatevalidatorException : SecureBlackboxException 
	{

		/// <summary>
		/// The constructors mirror the base exception. The CoreException overload is internal, so
		/// only this library wraps core errors.
		/// </summary>
		public SecureBlackboxCertificatevalidatorException()
			: base() { }

		public SecureBlackboxCertificatevalidatorException(String msg)
			: base(msg) { }

		public SecureBlackboxCertificatevalidatorException(String msg, Exception e)
			: base(msg, e) { }

		internal SecureBlackboxCertificatevalidatorException(CoreException e)
			: base(e) { }

	}

	///<summary>The event args for Certificatevalidator's SupercoreIntercept event.</summary>
	public class CertificatevalidatorSupercoreInterceptEventArgs :EventArgs
	{
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;

		///<summary>Returns the internal operation ID.</summary>
		public int OpId
		{ 
			get{
				return _opId;
			} 
		}

		///<summary>Returns the identifier of the operation.</summary>
		public string Id
		{ 
			get{
				return _id;
			} 
		}

		///<summary>Returns the operation handle.</summary>
		public object Obj
		{ 
			get{
				return _obj;
			} 
		}

		///<summary>Returns and sets valid wire-format string encoding of text.</summary>
		public string Charset
		{ 
			get
			{
				return _charset;
			}
			set
			{
				_charset = value;
			}
		}

	}

	///<summary>The event args for Certificatevalidator's AfterCertificateProcessing event.</summary>
	public class CertificatevalidatorAfterCertificateProcessingEventArgs :EventArgs
	{
		internal string Charset;
		internal string _Cert;
		internal int _Validity;
		internal int _ValidationDetails;

		///<summary>The certificate being processed.</summary>
		public string Cert
		{ 
			get{
				return _Cert;
			} 
		}

		///<summary>Specifies the validity of the certificate.</summary>
		public int Validity
		{ 
			get{
				return _Validity;
			} 
		}

		///<summary>Specifies the information about the certificate validation result.</summary>
		public int ValidationDetails
		{ 
			get{
				return _ValidationDetails;
			} 
		}

	}

	///<summary>The event args for Certificatevalidator's AfterCertificateValidation event.</summary>
	public class CertificatevalidatorAfterCertificateValidationEventArgs :EventArgs
	{
		internal string Charset;
		internal string _Cert;
		internal string _CACert;
		internal int _Validity;
		internal int _ValidationDetails;

		///<summary>The certificate being validated.</summary>
		public string Cert
		{ 
			get{
				return _Cert;
			} 
		}

		///<summary>The CA certificate used in the validation.</summary>
		public string CACert
		{ 
			get{
				return _CACert;
			} 
		}

		///<summary>Specifies the validity of the certificate.</summary>
		public int Validity
		{ 
			get{
				return _Validity;
			} 
		}

		///<summary>Specifies the information about the certificate validation result.</summary>
		public int ValidationDetails
		{ 
			get{
				return _ValidationDetails;
			} 
		}

	}

	///<summary>The event args for Certificatevalidator's BeforeCACertificateDownload event.</summary>
	public class CertificatevalidatorBeforeCACertificateDownloadEventArgs :EventArgs
	{
		internal string Charset;
		internal string _Cert;
		internal string _Location;

		///<summary>The certificate being validated.</summary>
		public string Cert
		{ 
			get{
				return _Cert;
			} 
		}

		///<summary>The URL of the CACert certificate.</summary>
		public string Location
		{ 
			get{
				return _Location;
			} 
		}

	}

	///<summary>The event args for Certificatevalidator's BeforeCertificateProcessing event.</summary>
	public class CertificatevalidatorBeforeCertificateProcessingEventArgs :EventArgs
	{
		internal string Charset;
		internal string _Cert;
		internal int _Validity;
		internal int _ValidationDetails;

		///<summary>The certificate being processed.</summary>
		public string Cert
		{ 
			get{
				return _Cert;
			} 
		}

		///<summary>Specifies the validity of the certificate.</summary>
		public int Validity
		{ 
			get{
				return _Validity;
			} 
		}

		///<summary>Specifies the information about the certificate validation result.</summary>
		public int ValidationDetails
		{ 
			get{
				return _ValidationDetails;
			} 
		}

	}

	///<summary>The event args for Certificatevalidator's BeforeCertificateValidation event.</summary>
	public class CertificatevalidatorBeforeCertificateValidationEventArgs :EventArgs
	{
		internal string Charset;
		internal string _Cert;
		internal string _CACert;

		///<summary>The certificate being validated.</summary>
		public string Cert
		{ 
			get{
				return _Cert;
			} 
		}

		///<summary>The CA certificate used in the validation.</summary>
		public string CACert
		{ 
			get{
				return _CACert;
			} 
		}

	}

	///<summary>The event args for Certificatevalidator's BeforeCRLDownload event.</summary>
	public class CertificatevalidatorBeforeCRLDownloadEventArgs :EventArgs
	{
		internal string Charset;
		internal string _Cert;
		internal string _CACert;
		internal string _Location;

		///<summary>The certificate being validated.</summary>
		public string Cert
		{ 
			get{
				return _Cert;
			} 
		}

		///<summary>The CA certificate used in the validation.</summary>
		public string CACert
		{ 
			get{
				return _CACert;
			} 
		}

		///<summary>The URL of the CRL.</summary>
		public string Location
		{ 
			get{
				return _Location;
			} 
		}

	}

	///<summary>The event args for Certificatevalidator's BeforeOCSPDownload event.</summary>
	public class CertificatevalidatorBeforeOCSPDownloadEventArgs :EventArgs
	{
		internal string Charset;
		internal string _Cert;
		internal string _CACert;
		internal string _Location;

		///<summary>The certificate being validated.</summary>
		public string Cert
		{ 
			get{
				return _Cert;
			} 
		}

		///<summary>The CA certificate used in the validation.</summary>
		public string CACert
		{ 
			get{
				return _CACert;
			} 
		}

		///<summary>The URL of the OCSP server.</summary>
		public string Location
		{ 
			get{
				return _Location;
			} 
		}

	}

	///<summary>The event args for Certificatevalidator's CACertificateDownloaded event.</summary>
	public class CertificatevalidatorCACertificateDownloadedEventArgs :EventArgs
	{
		internal string Charset;
		internal string _Cert;
		internal string _Location;

		///<summary>The certificate being validated.</summary>
		public string Cert
		{ 
			get{
				return _Cert;
			} 
		}

		///<summary>The CA certificate location.</summary>
		public string Location
		{ 
			get{
				return _Location;
			} 
		}

	}

	///<summary>The event args for Certificatevalidator's CACertificateNeeded event.</summary>
	public class CertificatevalidatorCACertificateNeededEventArgs :EventArgs
	{
		internal string Charset;
		internal string _Cert;

		///<summary>The certificate being validated.</summary>
		public string Cert
		{ 
			get{
				return _Cert;
			} 
		}

	}

	///<summary>The event args for Certificatevalidator's CRLDownloaded event.</summary>
	public class CertificatevalidatorCRLDownloadedEventArgs :EventArgs
	{
		internal string Charset;
		internal string _Cert;
		internal string _CACert;
		internal string _Location;

		///<summary>The certificate being validated.</summary>
		public string Cert
		{ 
			get{
				return _Cert;
			} 
		}

		///<summary>The CA certificate used in the validation.</summary>
		public string CACert
		{ 
			get{
				return _CACert;
			} 
		}

		///<summary>The CRL location.</summary>
		public string Location
		{ 
			get{
				return _Location;
			} 
		}

	}

	///<summary>The event args for Certificatevalidator's CRLNeeded event.</summary>
	public class CertificatevalidatorCRLNeededEventArgs :EventArgs
	{
		internal string Charset;
		internal string _Cert;
		internal string _CACert;

		///<summary>The certificate being validated.</summary>
		public string Cert
		{ 
			get{
				return _Cert;
			} 
		}

		///<summary>The ca certificate used in the validation.</summary>
		public string CACert
		{ 
			get{
				return _CACert;
			} 
		}

	}
}
