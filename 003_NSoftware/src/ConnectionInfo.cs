/*
 * Holds the negotiated parameters and status of one secured connection, and turns its enum and
 * numeric fields into display strings. LoadFrom fills most fields from an
 * SBSSLCommon.TElSSLConnectionInfo, j copies every field except the two refresh handlers from
 * another instance, and the constructor and Reset bring fields back to empty defaults. The
 * algorithm and version properties are read-only strings that the Get...Name switches compute on
 * each read. Most other properties pass through paired Get/Set methods to public fields. Byte
 * totals are either stored values or, when a refresh handler is attached, pulled from that handler
 * on every read.
 */
using System;

[sbx200jd("ConnectionInfo", 2352, "")]
public partial class ConnectionInfo : sbx200hl
{
	/// <summary>
	/// Public delegate field behind the OnRefreshBytesSent event. When it is non-null,
	/// GetTotalBytesSent calls it with this instance and stores its result, so it can be assigned
	/// directly or subscribed through the event accessors.
	/// </summary>
	public sbx200mk onRefreshBytesSent;
	public sbx200mk onRefreshBytesReceived;
	public string ciphersuite = "";
	/// <summary>
	/// These starting enum values are set again by the constructor and restored by Reset. Each one
	/// maps to the NULL or Null name in its Get...Name switch.
	/// </summary>
	public SBSSLCommon.TSBEncryptAlgorithm encryptionAlgorithm = SBSSLCommon.TSBEncryptAlgorithm.eaNULL;
	public SBSSLCommon.TSBKeyExchangeAlgorithm keyExchangeAlgorithm = SBSSLCommon.TSBKeyExchangeAlgorithm.kaNULL;
	public SBSSLCommon.TSBSignatureAlgorithm signatureAlgorithm = SBSSLCommon.TSBSignatureAlgorithm.saNull;
	public SBSSLCommon.TSBDigestAlgorithm digestAlgorithm = SBSSLCommon.TSBDigestAlgorithm.daNULL;
	/// <summary>
	/// Protocol code read by GetVersionName. The codes 1, 2, 4, 8, 16 and 32 name SSL 2 through TLS
	/// 1.3, and any other value reads as TLS 1.2. The constructor and Reset set it to 16.
	/// </summary>
	public short version;
	public bool exportable;
	public int symmetricKeyBits;
	public int publicKeyBits;
	public int keyExchangeKeyBits;
	public int symmetricBlockSize;
	public bool aeadCipher;
	/// <summary>
	/// Stays null after construction. Reset and the null branch of LoadFrom assign sbx200jo.h()
	/// instead, and SetConnectionID stores what SBUtils.__Global.CloneArray returns.
	/// </summary>
	public byte[] connectionID;
	public bool resumedSession;
	public bool connectionEstablished;
	public bool pfsCipher;
	public bool clientAuthenticated;
	/// <summary>
	/// Has no setter. Only j (copying from another instance) and Reset (clearing it to false)
	/// change it, and LoadFrom leaves it alone.
	/// </summary>
	public bool clientAuthRequested;
	public bool serverAuthenticated;
	public bool secureConnection;
	public string namedECCurve = "";
	/// <summary>
	/// Changed only through SetValidationLog, j, the constructor and Reset; LoadFrom does not touch
	/// it or the two chain validation fields below.
	/// </summary>
	public string validationLog = "";
	public int chainValidationResult;
	public int chainValidationDetails;
	/// <summary>
	/// Cached totals. When a refresh handler is attached, each read overwrites them with the
	/// handler's result; otherwise they hold whatever was last set, copied or reset.
	/// </summary>
	public long totalBytesSent;
	public long totalBytesReceived;
	public string preSharedIdentityHint = "";

	// Props
	public string GetCiphersuite() { return ciphersuite; }
	/// <summary>
	/// Maps the stored encryption enum to a fixed display name. Any enum value not listed yields an
	/// empty string rather than an exception, so callers must treat "" as unknown.
	/// </summary>
	public string GetEncryptionAlgorithmName()
	{
		switch (encryptionAlgorithm)
		{
			case SBSSLCommon.TSBEncryptAlgorithm.eaRC2:
				{
					return "RC2";
				}
			case SBSSLCommon.TSBEncryptAlgorithm.eaRC4:
				{
					return "RC4";
				}
			case SBSSLCommon.TSBEncryptAlgorithm.eaDES:
				{
					return "DES";
				}
			case SBSSLCommon.TSBEncryptAlgorithm.ea3DES:
				{
					return "3DES";
				}
			case SBSSLCommon.TSBEncryptAlgorithm.eaAES128:
				{
					return "AES128";
				}
			case SBSSLCommon.TSBEncryptAlgorithm.eaAES256:
				{
					return "AES256";
				}
			case SBSSLCommon.TSBEncryptAlgorithm.eaCamellia128:
				{
					return "Camellia128";
				}
			case SBSSLCommon.TSBEncryptAlgorithm.eaCamellia256:
				{
					return "Camellia256";
				}
			case SBSSLCommon.TSBEncryptAlgorithm.eaSeed:
				{
					return "Seed";
				}
			case SBSSLCommon.TSBEncryptAlgorithm.eaIDEA:
				{
					return "IDEA";
				}
			case SBSSLCommon.TSBEncryptAlgorithm.eaAES128GCM:
				{
					return "AES128GCM";
				}
			case SBSSLCommon.TSBEncryptAlgorithm.eaAES256GCM:
				{
					return "AES256GCM";
				}
			case SBSSLCommon.TSBEncryptAlgorithm.eaCamellia128GCM:
				{
					return "Camellia128GCM";
				}
			case SBSSLCommon.TSBEncryptAlgorithm.eaCamellia256GCM:
				{
					return "Camellia256GCM";
				}
			case SBSSLCommon.TSBEncryptAlgorithm.eaChaCha20Poly1305:
				{
					return "ChaCha20Poly1305";
				}
			case SBSSLCommon.TSBEncryptAlgorithm.eaAES128CCM:
				{
					return "AES128CCM";
				}
			case SBSSLCommon.TSBEncryptAlgorithm.eaAES128CCM8:
				{
					return "AES128CCM8";
				}
			case SBSSLCommon.TSBEncryptAlgorithm.eaNULL:
				{
					return "NULL";
				}
			default:
				{
					return "";
				}
		} // switch
	}
	/// <summary>
	/// Composite exchanges are named with underscores; for example kaRSAPSK reads "RSA_PSK" and
	/// kaDHanon reads "DH_anon". Unlisted values yield "".
	/// </summary>
	public string GetKeyExchangeAlgorithmName()
	{
		switch (keyExchangeAlgorithm)
		{
			case SBSSLCommon.TSBKeyExchangeAlgorithm.kaRSA:
				{
					return "RSA";
				}
			case SBSSLCommon.TSBKeyExchangeAlgorithm.kaDH:
				{
					return "DH";
				}
			case SBSSLCommon.TSBKeyExchangeAlgorithm.kaDHE:
				{
					return "DHE";
				}
			case SBSSLCommon.TSBKeyExchangeAlgorithm.kaDHanon:
				{
					return "DH_anon";
				}
			case SBSSLCommon.TSBKeyExchangeAlgorithm.kaECDH_anon:
				{
					return "ECDH_anon";
				}
			case SBSSLCommon.TSBKeyExchangeAlgorithm.kaPSK:
				{
					return "PSK";
				}
			case SBSSLCommon.TSBKeyExchangeAlgorithm.kaRSAPSK:
				{
					return "RSA_PSK";
				}
			case SBSSLCommon.TSBKeyExchangeAlgorithm.kaDHEPSK:
				{
					return "DHE_PSK";
				}
			case SBSSLCommon.TSBKeyExchangeAlgorithm.kaECDHE_PSK:
				{
					return "ECDHE_PSK";
				}
			case SBSSLCommon.TSBKeyExchangeAlgorithm.kaSRP:
				{
					return "SRP";
				}
			case SBSSLCommon.TSBKeyExchangeAlgorithm.kaECDH_ECDSA:
				{
					return "ECDH_ECDSA";
				}
			case SBSSLCommon.TSBKeyExchangeAlgorithm.kaECDHE_ECDSA:
				{
					return "ECDHE_ECDSA";
				}
			case SBSSLCommon.TSBKeyExchangeAlgorithm.kaECDH_RSA:
				{
					return "ECDH_RSA";
				}
			case SBSSLCommon.TSBKeyExchangeAlgorithm.kaECDHE_RSA:
				{
					return "ECDHE_RSA";
				}
			case SBSSLCommon.TSBKeyExchangeAlgorithm.kaNULL:
				{
					return "NULL";
				}
			default:
				{
					return "";
				}
		} // switch
	}
	/// <summary>
	/// Unlike the other name switches, saNull yields "Null" rather than "NULL", so code that
	/// compares names must match that case.
	/// </summary>
	public string GetSignatureAlgorithmName()
	{
		switch (signatureAlgorithm)
		{
			case SBSSLCommon.TSBSignatureAlgorithm.saAnonymous:
				{
					return "Anonymous";
				}
			case SBSSLCommon.TSBSignatureAlgorithm.saRSA:
				{
					return "RSA";
				}
			case SBSSLCommon.TSBSignatureAlgorithm.saDSA:
				{
					return "DSA";
				}
			case SBSSLCommon.TSBSignatureAlgorithm.saECDSA:
				{
					return "ECDSA";
				}
			case SBSSLCommon.TSBSignatureAlgorithm.saNull:
				{
					return "Null";
				}
			default:
				{
					return "";
				}
		} // switch
	}
	/// <summary>
	/// daSHA reads as plain "SHA" with no size suffix. Unlisted digests yield "".
	/// </summary>
	public string GetDigestAlgorithmName()
	{
		switch (digestAlgorithm)
		{
			case SBSSLCommon.TSBDigestAlgorithm.daNULL:
				{
					return "NULL";
				}
			case SBSSLCommon.TSBDigestAlgorithm.daMD5:
				{
					return "MD5";
				}
			case SBSSLCommon.TSBDigestAlgorithm.daSHA:
				{
					return "SHA";
				}
			case SBSSLCommon.TSBDigestAlgorithm.daSHA256:
				{
					return "SHA256";
				}
			case SBSSLCommon.TSBDigestAlgorithm.daSHA384:
				{
					return "SHA384";
				}
			case SBSSLCommon.TSBDigestAlgorithm.daSHA512:
				{
					return "SHA512";
				}
			default:
				{
					return "";
				}
		} // switch
	}
	/// <summary>
	/// Example: the default 16 reads "TLS 1.2", and a value of 3 matches no case and also reads
	/// "TLS 1.2". From the string alone, an unknown code cannot be told apart from 16.
	/// </summary>
	public string GetVersionName()
	{
		switch (version)
		{
			case 1:
				{
					return "SSL 2";
				}
			case 2:
				{
					return "SSL 3";
				}
			case 4:
				{
					return "TLS 1";
				}
			case 8:
				{
					return "TLS 1.1";
				}
			case 16:
				{
					return "TLS 1.2";
				}
			case 32:
				{
					return "TLS 1.3";
				}
			default:
				{
					return "TLS 1.2";
				}
		} // switch
	}
	public bool GetExportable() { return exportable; }
	public void SetExportable(bool value) { exportable = value; }
	public int GetSymmetricKeyBits() { return symmetricKeyBits; }
	public void SetSymmetricKeyBits(int value) { symmetricKeyBits = value; }
	public int GetPublicKeyBits() { return publicKeyBits; }
	public void SetPublicKeyBits(int value) { publicKeyBits = value; }
	public int GetKeyExchangeKeyBits() { return keyExchangeKeyBits; }
	public void SetKeyExchangeKeyBits(int value) { keyExchangeKeyBits = value; }
	public int GetSymmetricBlockSize() { return symmetricBlockSize; }
	public void SetSymmetricBlockSize(int value) { symmetricBlockSize = value; }
	public bool GetAEADCipher() { return aeadCipher; }
	public void SetAEADCipher(bool value) { aeadCipher = value; }
	public byte[] GetConnectionID() { return connectionID; }
	/// <summary>
	/// Stores what CloneArray returns for value. GetConnectionID then hands out that stored array
	/// reference itself, so a caller that writes into the returned array changes this instance's
	/// ID.
	/// </summary>
	public void SetConnectionID(byte[] value) { connectionID = SBUtils.__Global.CloneArray(value); }
	/// <summary>
	/// This range overload passes startIndex and count on to CloneArray. It has no property
	/// counterpart, so only direct callers reach it.
	/// </summary>
	public void SetConnectionID(byte[] value, int startIndex, int count) { connectionID = SBUtils.__Global.CloneArray(value, startIndex, count); }
	public bool GetResumedSession() { return resumedSession; }
	public void SetResumedSession(bool value) { resumedSession = value; }
	public bool GetConnectionEstablished() { return connectionEstablished; }
	public void SetConnectionEstablished(bool value) { connectionEstablished = value; }
	public bool GetPFSCipher() { return pfsCipher; }
	public void SetPFSCipher(bool value) { pfsCipher = value; }
	public bool GetClientAuthenticated() { return clientAuthenticated; }
	public void SetClientAuthenticated(bool value) { clientAuthenticated = value; }
	public bool GetClientAuthRequested() { return clientAuthRequested; }
	public bool GetServerAuthenticated() { return serverAuthenticated; }
	public void SetServerAuthenticated(bool value) { serverAuthenticated = value; }
	public bool GetSecureConnection() { return secureConnection; }
	public void SetSecureConnection(bool value) { secureConnection = value; }
	public string GetNamedECCurve() { return namedECCurve; }
	public string GetValidationLog() { return validationLog; }
	public void SetValidationLog(string value) { validationLog = value; }
	public int GetChainValidationResult() { return chainValidationResult; }
	public void SetChainValidationResult([sbx200jl("ChainValidity")] int value) { chainValidationResult = value; }
	public int GetChainValidationDetails() { return chainValidationDetails; }
	public void SetChainValidationDetails(int value) { chainValidationDetails = value; }
	public long GetTotalBytesSent()
	{
		// If several handlers are subscribed, all of them run, but by C# delegate rules only the
		// last one's return value is stored. For example, handlers returning 100 and then 250
		// leave totalBytesSent at 250. With no handler, the stored value is returned unchanged.
		if (onRefreshBytesSent != null)
			totalBytesSent = onRefreshBytesSent(this);
		return totalBytesSent;
	}
	public void SetTotalBytesSent(long value) { totalBytesSent = value; }
	/// <summary>
	/// Follows the same refresh rule as GetTotalBytesSent, using onRefreshBytesReceived and
	/// totalBytesReceived.
	/// </summary>
	public long GetTotalBytesReceived()
	{
		if (onRefreshBytesReceived != null)
			totalBytesReceived = onRefreshBytesReceived(this);
		return totalBytesReceived;
	}
	public void SetTotalBytesReceived(long value) { totalBytesReceived = value; }
	public string GetPreSharedIdentityHint() { return preSharedIdentityHint; }
	public void SetPreSharedIdentityHint(string value) { preSharedIdentityHint = value; }

	/// <summary>
	/// The custom accessors combine into and remove from the same public field that the getter
	/// checks. Subscribing here and assigning onRefreshBytesSent directly therefore act on one
	/// handler list, and assigning the field replaces every subscriber.
	/// </summary>
	public event sbx200mk OnRefreshBytesSent
	{
		add { onRefreshBytesSent = (sbx200mk)Delegate.Combine(onRefreshBytesSent, value); }
		remove { onRefreshBytesSent = (sbx200mk)Delegate.Remove(onRefreshBytesSent, value); }
	}
	public event sbx200mk OnRefreshBytesReceived
	{
		add { onRefreshBytesReceived = (sbx200mk)Delegate.Combine(onRefreshBytesReceived, value); }
		remove { onRefreshBytesReceived = (sbx200mk)Delegate.Remove(onRefreshBytesReceived, value); }
	}

	/// <summary>
	/// Copies every data field from source into this instance but leaves the two refresh handlers
	/// untouched. The copy keeps its own handlers, and its totals take source's stored values
	/// rather than anything from source's handlers.
	/// </summary>
	public override void j(sbx200hl source)
	{
		// The casts below need source to be a ConnectionInfo. If execution reaches them with
		// another type, the cast throws InvalidCastException; a null source passes the cast and
		// then fails on field access with NullReferenceException.
		if (!(source is ConnectionInfo))
			sbx200jo.c();
		ciphersuite = ((ConnectionInfo)source).ciphersuite;
		encryptionAlgorithm = ((ConnectionInfo)source).encryptionAlgorithm;
		keyExchangeAlgorithm = ((ConnectionInfo)source).keyExchangeAlgorithm;
		signatureAlgorithm = ((ConnectionInfo)source).signatureAlgorithm;
		digestAlgorithm = ((ConnectionInfo)source).digestAlgorithm;
		version = ((ConnectionInfo)source).version;
		exportable = ((ConnectionInfo)source).exportable;
		symmetricKeyBits = ((ConnectionInfo)source).symmetricKeyBits;
		publicKeyBits = ((ConnectionInfo)source).publicKeyBits;
		keyExchangeKeyBits = ((ConnectionInfo)source).keyExchangeKeyBits;
		symmetricBlockSize = ((ConnectionInfo)source).symmetricBlockSize;
		aeadCipher = ((ConnectionInfo)source).aeadCipher;
		// The ID is the only field passed through sbx200jo.a. Every other field is a plain
		// assignment, and strings are immutable, so sharing them is harmless.
		connectionID = sbx200jo.a(((ConnectionInfo)source).connectionID);
		resumedSession = ((ConnectionInfo)source).resumedSession;
		connectionEstablished = ((ConnectionInfo)source).connectionEstablished;
		pfsCipher = ((ConnectionInfo)source).pfsCipher;
		clientAuthenticated = ((ConnectionInfo)source).clientAuthenticated;
		clientAuthRequested = ((ConnectionInfo)source).clientAuthRequested;
		serverAuthenticated = ((ConnectionInfo)source).serverAuthenticated;
		secureConnection = ((ConnectionInfo)source).secureConnection;
		namedECCurve = ((ConnectionInfo)source).namedECCurve;
		validationLog = ((ConnectionInfo)source).validationLog;
		chainValidationResult = ((ConnectionInfo)source).chainValidationResult;
		chainValidationDetails = ((ConnectionInfo)source).chainValidationDetails;
		totalBytesSent = ((ConnectionInfo)source).totalBytesSent;
		totalBytesReceived = ((ConnectionInfo)source).totalBytesReceived;
		preSharedIdentityHint = ((ConnectionInfo)source).preSharedIdentityHint;
	}

	/// <summary>
	/// Sets the same defaults as the field initializers and adds version 16 ("TLS 1.2").
	/// connectionID, the numeric fields and the flags keep their language defaults of null, 0 and
	/// false.
	/// </summary>
	public ConnectionInfo()
	{
		encryptionAlgorithm = SBSSLCommon.TSBEncryptAlgorithm.eaNULL;
		keyExchangeAlgorithm = SBSSLCommon.TSBKeyExchangeAlgorithm.kaNULL;
		signatureAlgorithm = SBSSLCommon.TSBSignatureAlgorithm.saNull;
		digestAlgorithm = SBSSLCommon.TSBDigestAlgorithm.daNULL;
		version = 0x10;
		validationLog = "";
		ciphersuite = "";
		namedECCurve = "";
		preSharedIdentityHint = "";
	}

	// Methods
	public override void cj()
	{
		// Only forwards to the base implementation; this class adds nothing here.
		base.cj();
	}

	/// <summary>
	/// Overwrites the negotiated-parameter fields from source. Neither branch touches
	/// validationLog, the chain validation values, the byte totals, the pre-shared identity hint or
	/// clientAuthRequested.
	/// </summary>
	public void LoadFrom(SBSSLCommon.TElSSLConnectionInfo source)
	{
		ConnectionInfo info = this;
		// Any exception during the copy is caught and dropped. Fields assigned before the throw
		// keep their new values, later fields keep their old ones, and the caller gets no sign
		// that loading stopped partway.
		try
		{
			if (source != null)
			{
				info.SetCiphersuite(source.CiphersuiteName);
				info.SetEncryptionAlgorithm(source.EncryptionAlgorithm);
				info.SetKeyExchangeAlgorithm(source.KeyExchangeAlgorithm);
				info.SetSignatureAlgorithm(source.SignatureAlgorithm);
				info.SetDigestAlgorithm(source.DigestAlgorithm);
				info.SetVersion(source.Version);
				info.Exportable = source.Exportable;
				info.SymmetricKeyBits = source.SymmetricKeyBits;
				info.PublicKeyBits = source.PublicKeyBits;
				info.KeyExchangeKeyBits = source.KeyExchangeKeyBits;
				info.SymmetricBlockSize = source.SymmetricBlockSize;
				info.AEADCipher = source.AEADCipher;
				// SessionID passes through CloneArray here and again inside SetConnectionID, which
				// the ConnectionID setter calls.
				info.ConnectionID = SBUtils.__Global.CloneArray(source.SessionID);
				info.ResumedSession = source.ResumedSession;
				info.ConnectionEstablished = source.ConnectionEstablished;
				info.PFSCipher = source.PFSCipher;
				info.ClientAuthenticated = source.ClientAuthenticated;
				info.ServerAuthenticated = source.ServerAuthenticated;
				info.SecureConnection = source.SecureConnection;
				info.SetNamedECCurve(source.NamedECCurveName);
			}
			else
			{
				// A null source clears everything to empty values but sets version 1, which
				// GetVersionName reads as "SSL 2". The constructor and Reset use 16 ("TLS 1.2")
				// instead.
				info.SetCiphersuite("");
				info.SetEncryptionAlgorithm(SBSSLCommon.TSBEncryptAlgorithm.eaNULL);
				info.SetKeyExchangeAlgorithm(SBSSLCommon.TSBKeyExchangeAlgorithm.kaNULL);
				info.SetSignatureAlgorithm(SBSSLCommon.TSBSignatureAlgorithm.saNull);
				info.SetDigestAlgorithm(SBSSLCommon.TSBDigestAlgorithm.daNULL);
				info.SetVersion(0x0001);
				info.Exportable = false;
				info.SymmetricKeyBits = 0;
				info.PublicKeyBits = 0;
				info.KeyExchangeKeyBits = 0;
				info.SymmetricBlockSize = 0;
				info.AEADCipher = false;
				info.ConnectionID = sbx200jo.h();
				info.ResumedSession = false;
				info.ConnectionEstablished = false;
				info.PFSCipher = false;
				info.ClientAuthenticated = false;
				info.ServerAuthenticated = false;
				info.SecureConnection = false;
				info.SetNamedECCurve("");
			}
		}
		catch (Exception)
		{ }
	}

	/// <summary>
	/// Returns every data field to the constructor's defaults, including connectionID, the totals
	/// and the flags that the constructor leaves at language defaults. The refresh handlers are
	/// kept, so after Reset a read of TotalBytesSent with a handler attached returns the handler's
	/// value, not 0.
	/// </summary>
	public void Reset()
	{
		encryptionAlgorithm = SBSSLCommon.TSBEncryptAlgorithm.eaNULL;
		keyExchangeAlgorithm = SBSSLCommon.TSBKeyExchangeAlgorithm.kaNULL;
		signatureAlgorithm = SBSSLCommon.TSBSignatureAlgorithm.saNull;
		digestAlgorithm = SBSSLCommon.TSBDigestAlgorithm.daNULL;
		version = 0x0010;
		validationLog = "";
		ciphersuite = "";
		namedECCurve = "";
		preSharedIdentityHint = "";
		exportable = false;
		symmetricKeyBits = 0;
		publicKeyBits = 0;
		keyExchangeKeyBits = 0;
		symmetricBlockSize = 0;
		aeadCipher = false;
		connectionID = sbx200jo.h();
		resumedSession = false;
		connectionEstablished = false;
		pfsCipher = false;
		clientAuthenticated = false;
		clientAuthRequested = false;
		serverAuthenticated = false;
		secureConnection = false;
		totalBytesSent = 0;
		totalBytesReceived = 0;
		preSharedIdentityHint = "";
	}

	/// <summary>
	/// These setters cover fields whose public properties are read-only. LoadFrom uses them, and
	/// any other code must use them too to change the ciphersuite, the algorithms, the version or
	/// the curve.
	/// </summary>
	public void SetCiphersuite(string value) { ciphersuite = value; }
	public void SetEncryptionAlgorithm(SBSSLCommon.TSBEncryptAlgorithm value) { encryptionAlgorithm = value; }
	public void SetKeyExchangeAlgorithm(SBSSLCommon.TSBKeyExchangeAlgorithm value) { keyExchangeAlgorithm = value; }
	public void SetSignatureAlgorithm(SBSSLCommon.TSBSignatureAlgorithm value) { signatureAlgorithm = value; }
	public void SetDigestAlgorithm(SBSSLCommon.TSBDigestAlgorithm value) { digestAlgorithm = value; }
	public void SetVersion(short value) { version = value; }
	public void SetNamedECCurve(string value) { namedECCurve = value; }

	// Properties
	public string Ciphersuite
	{
		get
		{
			ConnectionInfo info = this;
			return info.GetCiphersuite();
		}
	}

	/// <summary>
	/// Returns the display name, not the enum: the property is a string while the field is
	/// SBSSLCommon.TSBEncryptAlgorithm. An unlisted enum value therefore appears here as an empty
	/// string.
	/// </summary>
	public string EncryptionAlgorithm
	{
		get
		{
			ConnectionInfo info = this;
			return info.GetEncryptionAlgorithmName();
		}
	}

	public string KeyExchangeAlgorithm
	{
		get
		{
			ConnectionInfo info = this;
			return info.GetKeyExchangeAlgorithmName();
		}
	}

	public string SignatureAlgorithm
	{
		get
		{
			ConnectionInfo info = this;
			return info.GetSignatureAlgorithmName();
		}
	}

	public string DigestAlgorithm
	{
		get
		{
			ConnectionInfo info = this;
			return info.GetDigestAlgorithmName();
		}
	}

	/// <summary>
	/// Exposes only the name. The raw short code can be read only through the version field.
	/// </summary>
	public string Version
	{
		get
		{
			ConnectionInfo info = this;
			return info.GetVersionName();
		}
	}

	public bool Exportable
	{
		get
		{
			ConnectionInfo info = this;
			return info.GetExportable();
		}
		set
		{
			ConnectionInfo info = this;
			info.SetExportable(value);
		}
	}

	public int SymmetricKeyBits
	{
		get
		{
			ConnectionInfo info = this;
			return info.GetSymmetricKeyBits();
		}
		set
		{
			ConnectionInfo info = this;
			info.SetSymmetricKeyBits(value);
		}
	}

	public int PublicKeyBits
	{
		get
		{
			ConnectionInfo info = this;
			return info.GetPublicKeyBits();
		}
		set
		{
			ConnectionInfo info = this;
			info.SetPublicKeyBits(value);
		}
	}

	public int KeyExchangeKeyBits
	{
		get
		{
			ConnectionInfo info = this;
			return info.GetKeyExchangeKeyBits();
		}
		set
		{
			ConnectionInfo info = this;
			info.SetKeyExchangeKeyBits(value);
		}
	}

	public int SymmetricBlockSize
	{
		get
		{
			ConnectionInfo info = this;
			return info.GetSymmetricBlockSize();
		}
		set
		{
			ConnectionInfo info = this;
			info.SetSymmetricBlockSize(value);
		}
	}

	public bool AEADCipher
	{
		get
		{
			ConnectionInfo info = this;
			return info.GetAEADCipher();
		}
		set
		{
			ConnectionInfo info = this;
			info.SetAEADCipher(value);
		}
	}

	/// <summary>
	/// The setter goes through SetConnectionID and CloneArray. The getter returns the stored array
	/// itself, which is null on a freshly constructed instance.
	/// </summary>
	public byte[] ConnectionID
	{
		get
		{
			ConnectionInfo info = this;
			return info.GetConnectionID();
		}
		set
		{
			ConnectionInfo info = this;
			info.SetConnectionID(value);
		}
	}

	public bool ResumedSession
	{
		get
		{
			ConnectionInfo info = this;
			return info.GetResumedSession();
		}
		set
		{
			ConnectionInfo info = this;
			info.SetResumedSession(value);
		}
	}

	public bool ConnectionEstablished
	{
		get
		{
			ConnectionInfo info = this;
			return info.GetConnectionEstablished();
		}
		set
		{
			ConnectionInfo info = this;
			info.SetConnectionEstablished(value);
		}
	}

	public bool PFSCipher
	{
		get
		{
			ConnectionInfo info = this;
			return info.GetPFSCipher();
		}
		set
		{
			ConnectionInfo info = this;
			info.SetPFSCipher(value);
		}
	}

	public bool ClientAuthenticated
	{
		get
		{
			ConnectionInfo info = this;
			return info.GetClientAuthenticated();
		}
		set
		{
			ConnectionInfo info = this;
			info.SetClientAuthenticated(value);
		}
	}

	/// <summary>
	/// Read-only; see the clientAuthRequested field for the only places that change it.
	/// </summary>
	public bool ClientAuthRequested
	{
		get
		{
			ConnectionInfo info = this;
			return info.GetClientAuthRequested();
		}
	}

	public bool ServerAuthenticated
	{
		get
		{
			ConnectionInfo info = this;
			return info.GetServerAuthenticated();
		}
		set
		{
			ConnectionInfo info = this;
			info.SetServerAuthenticated(value);
		}
	}

	public bool SecureConnection
	{
		get
		{
			ConnectionInfo info = this;
			return info.GetSecureConnection();
		}
		set
		{
			ConnectionInfo info = this;
			info.SetSecureConnection(value);
		}
	}

	/// <summary>
	/// Read-only. LoadFrom sets it through SetNamedECCurve from source.NamedECCurveName, or sets it
	/// to "" when source is null.
	/// </summary>
	public string NamedECCurve
	{
		get
		{
			ConnectionInfo info = this;
			return info.GetNamedECCurve();
		}
	}

	public string ValidationLog
	{
		get
		{
			ConnectionInfo info = this;
			return info.GetValidationLog();
		}
		set
		{
			ConnectionInfo info = this;
			info.SetValidationLog(value);
		}
	}

	public int ChainValidationResult
	{
		get
		{
			ConnectionInfo info = this;
			return info.GetChainValidationResult();
		}
		set
		{
			ConnectionInfo info = this;
			info.SetChainValidationResult(value);
		}
	}

	public int ChainValidationDetails
	{
		get
		{
			ConnectionInfo info = this;
			return info.GetChainValidationDetails();
		}
		set
		{
			ConnectionInfo info = this;
			info.SetChainValidationDetails(value);
		}
	}

	/// <summary>
	/// Reading this property can invoke onRefreshBytesSent and overwrite the stored total. When a
	/// handler is attached, a value set here lasts only until the next read.
	/// </summary>
	public long TotalBytesSent
	{
		get
		{
			ConnectionInfo info = this;
			return info.GetTotalBytesSent();
		}
		set
		{
			ConnectionInfo info = this;
			info.SetTotalBytesSent(value);
		}
	}

	/// <summary>
	/// Follows the same read-triggered refresh as TotalBytesSent, through onRefreshBytesReceived.
	/// </summary>
	public long TotalBytesReceived
	{
		get
		{
			ConnectionInfo info = this;
			return info.GetTotalBytesReceived();
		}
		set
		{
			ConnectionInfo info = this;
			info.SetTotalBytesReceived(value);
		}
	}

	public string PreSharedIdentityHint
	{
		get
		{
			ConnectionInfo info = this;
			return info.GetPreSharedIdentityHint();
		}
		set
		{
			ConnectionInfo info = this;
			info.SetPreSharedIdentityHint(value);
		}
	}
}
