namespace nsoftware.SecureBlackbox {

	using System;

	///<summary>The event arguments for the <see cref="M:nsoftware.SecureBlackbox.Dcauthwebserver.FireBeforeOpenStorage"/>.</summary>
	public class DcauthwebserverBeforeOpenStorageEventArgs : System.EventArgs {

        #region Private Variables
		// Backing fields for each event property.

		internal string Charset;
		internal long _ConnectionId;
		/// <summary>
		/// All three fields below are read back after the handler returns, so setting any of them
		/// overrides the server's initial value.
		/// </summary>
		internal string _StorageId;
		internal string _SigningCertificate;
		/// <summary>
		/// Holds a secret in plain form for the lifetime of the args object.
		/// </summary>
		internal string _CertificatePassword;

		/// <summary>
		/// The ID of the connection on which the event has occurred.
		/// </summary>
		public long ConnectionId { 
			get { return _ConnectionId;  } 
		}

		/// <summary>
		/// Contains the ID of the containing the signing certificate.
		/// </summary>
		/// <remarks>
		/// Use this parameter to specify the ID of the store.
		/// </remarks>
		public string StorageId {
			get { return _StorageId; }
			set { _StorageId = value; }
		}

		/// <summary>
		/// Contains the signing certificate requested by the server.
		/// </summary>
		/// <remarks>
		/// This parameter specifies the signing certificate requested by the server. It will contain the certificate as set in <see cref="P:nsoftware.SecureBlackbox.Dcauthwebserver.SigningCertificate"/> initially.
		/// 
		/// Use this parameter to override the value set initially.
		/// 
		/// Use the <see cref="P:nsoftware.SecureBlackbox.X509Certificate.StorageType"/> parameter to specify the type of the store being used.
		/// </remarks>
		public string SigningCertificate {
			get { return _SigningCertificate; }
			set { _SigningCertificate = value; }
		}

		/// <summary>
		/// Contains inputs and results of the certificate lookup.
		/// </summary>
		/// <remarks>
		/// This parameter specifies the certificate password.
		/// </remarks>
		public string CertificatePassword {
			get { return _CertificatePassword; }
			set { _CertificatePassword = value; }
		}
		#endregion
	}
}
