/*
 * Answers a distributed-signing request held in inputData and leaves the encoded response in
 * outputData, using a TElDCStandardServer that requires signed requests and whose X.509 and CMS
 * sign operations are handled here. cv drives the flow: it decodes the input, starts the request
 * with BeginProcess, resets the search criteria, opens a certificate storage (PEM text, file,
 * system store or PKCS#11 token), binds storage and criteria to both sign handlers through q and
 * ce, and finishes with EndProcess. When no signing certificate turns up, the owner is asked for
 * new criteria and the request is ended again; failing that, cv switches to remote signing, where
 * the handlers' OnRemoteSign reaches SignExternally and the owner's external-sign event.
 * HandleBeforeSignRequest and HandleCertificatesFound fill hashAlgorithm, signParams and pssParams
 * for SignExternally to send, so cv clears them at the start of each request and again before the
 * remote pass.
 */
using System;
using System.IO;
using SBCMS;
using SBCryptoProvPKCS11;
using SBCustomCertStorage;
using SBDC;
using SBDCCMS;
using SBDCDef;
using SBDCPKI;
using SBDCServer;
using SBPKCS11Base;
using SBPKCS11CertStorage;
using SBRDN;
using SBStringList;
using SBWinCertStorage;
using SBX509;

/// <summary>
/// Builds on sbx200kg; events go to an sbx200bj owner only when one is passed to the constructor.
/// </summary>
public class sbx200bk : sbx200kg
{
	/// <summary>
	/// Compared with the value DetectCertFileFormat returns in LoadFileStorage; any other value is
	/// reported as an unsupported format.
	/// </summary>
	private const int CertFormatDer = 1;

	private const int CertFormatPem = 2;

	private const int CertFormatPfx = 3;

	private const int CertFormatPkcs7 = 4;

	/// <summary>
	/// Codes handed to sbx200jo.b together with a message on the failure paths of the loaders and
	/// cv.
	/// </summary>
	private const int ErrorNoInputData = 17825793;

	private const int ErrorUnsupportedLocation = 17825795;

	private const int ErrorUnsupportedFormat = 17825796;

	private const int ErrorSlotNotFound = 17825797;

	private const int ErrorInvalidParameter = 17825798;

	private const int ErrorOperationFailed = 17825802;

	/// <summary>
	/// Set only by s(object, object) when the constructor's owner is an sbx200bj; every forwarder
	/// checks it, so without an owner no events are raised and RequestPassword falls back to the
	/// preset or an empty password.
	/// </summary>
	private sbx200bj owner;

	protected TElDCStandardServer server;

	protected TElDCServerPKCS1RequestSignatureHandler pkcs1Handler;

	protected TElDCServerPSKRequestSignatureHandler pskHandler;

	protected TElDCX509SignOperationHandler x509SignHandler;

	protected TElDCCMSSignOperationHandler cmsSignHandler;

	/// <summary>
	/// Its Mode steers signing: 1 makes SignExternally skip the owner, 3 and 4 pass data and result
	/// through sbx200kj, 4 also selects JSON for every EndProcess, and 0 or 1 make cv fail instead
	/// of trying remote signing.
	/// </summary>
	protected sbx200ab externalCrypto;

	protected string reservedValue;

	/// <summary>
	/// Set by BeginProcess in cv and handed to each EndProcess call, so one request may be ended up
	/// to three times before it is released in cv's finally block.
	/// </summary>
	protected TElDCServerRequest currentRequest;

	protected TElCustomCertStorage certStorage;

	/// <summary>
	/// When set, it takes precedence over certStorage in q and FindSigningCertificate, and
	/// OpenCertStorage loads nothing.
	/// </summary>
	protected TElCustomCertStorage externalCertStorage;

	/// <summary>
	/// Copied to both sign handlers by ce; also read and written as the configuration value
	/// "RequireDefinedSignCert" through cb and cc.
	/// </summary>
	protected bool requireDefinedSignCert;

	protected int certFileFormat;

	protected TElPKCS11CryptoProvider pkcs11Provider;

	/// <summary>
	/// Holds the scheme part of the location as OpenCertStorage saw it ("file", "system", "pkcs11"
	/// or "memory"), whereas storeType is set by the loader that succeeded and is what
	/// GetCertSearchInfo and the owner see.
	/// </summary>
	protected string storageType;

	protected string certStorageLocation;

	protected string dataUrl;

	protected string goUrl;

	protected string sessionId;

	protected string tokenName;

	protected string tokensLibraries;

	/// <summary>
	/// When non-empty it overrides certStorageLocation: text starting with "-----BEGIN" is loaded
	/// as PEM data, anything else is treated as a file path.
	/// </summary>
	protected string certStoragePemData;

	/// <summary>
	/// When non-empty, RequestPassword returns it for every prompt without asking the owner.
	/// </summary>
	protected string presetPassword;

	/// <summary>
	/// The allow flags gate the storage kinds in OpenCertStorage; all start true and can be changed
	/// by request parameters in HandleParametersReceived. System locations are checked against
	/// allowOSStorage.
	/// </summary>
	protected bool allowOSStorage;

	protected bool allowWindowsStorage;

	protected bool allowTokenStorage;

	protected bool allowFileStorage;

	protected string inputData;

	protected string outputData;

	/// <summary>
	/// Value 2 means Base64: cv decodes input with it and SetOutput encodes output with it; any
	/// other value passes text through unchanged.
	/// </summary>
	protected int inputEncoding;

	protected int outputEncoding;

	/// <summary>
	/// Active search criteria. cv resets them from the preset fields for each request; the system
	/// and PKCS#11 location query can then overwrite them, and so can the owner's answer to the
	/// select-certificate event.
	/// </summary>
	protected string certCommonName;

	protected string certKeyId;

	protected string certKeyUsage;

	protected string certFingerprint;

	/// <summary>
	/// If any preset is non-empty, HasPresetCriteria is true and a missing signing certificate
	/// after the first EndProcess ends the request with an error instead of asking the owner.
	/// </summary>
	protected string presetCommonName;

	protected string presetKeyId;

	protected string presetKeyUsage;

	protected string presetFingerprint;

	protected string storeType;

	protected string presetStoreType;

	protected string schemeParamsValue;

	/// <summary>
	/// Configuration value "SchemeParams"; HandleBeforeSignRequest derives a scheme name from it
	/// through sbx200kj.a, and a match on "PSS" or "PKCS1" overrides the scheme taken from the
	/// request.
	/// </summary>
	protected string schemeParams;

	/// <summary>
	/// hashAlgorithm, signParams and pssParams together describe the signing step for the owner;
	/// SignExternally sends signParams + pssParams, for example
	/// "InputIsHash=1;Scheme=PSS;SaltSize=32".
	/// </summary>
	protected string hashAlgorithm;

	protected string signParams;

	protected string pssParams;

	/// <summary>
	/// usePss is only ever set to true by the handlers, so it stays true until cv clears it for the
	/// next request or the remote pass.
	/// </summary>
	protected bool usePss;

	protected bool fixedPssParams;

	/// <summary>
	/// True only during cv's remote pass; HandleCertificatesFound then takes pssParams from the
	/// certificate.
	/// </summary>
	protected bool remoteSigning;

	/// <summary>
	/// Configuration value "FingerprintAlgorithm"; when non-empty, HandleCmsPrepared applies it to
	/// the first CMS signature.
	/// </summary>
	protected string fingerprintAlgorithm;

	public sbx200ab ExternalCrypto => ct();

	/// <summary>
	/// Loads certificates from a file into a new memory storage held in certStorage, choosing the
	/// loader by the format detected from the file. On any exception the storage is passed to
	/// sbx200jo.a and reassigned; an sbx200n is rethrown as is, any other exception goes to
	/// sbx200ki.a with a generic message.
	/// </summary>
	protected void LoadFileStorage(string path)
	{
		certStorage = new TElMemoryCertStorage();
		try
		{
			int format = TElX509Certificate.MetaClass.Instance.DetectCertFileFormat(path);
			int result = 0;
			switch (format)
			{
			case CertFormatDer:
			{
				TElX509Certificate cert = new TElX509Certificate();
				try
				{
					// A DER file holds one certificate, loaded with an empty password and added to
					// the storage only when the load returns 0.
					result = cert.LoadFromFileAuto(path, "");
					if (result == 0)
					{
						certStorage.Add(cert, false);
					}
					else
					{
						sbx200jo.b(ErrorUnsupportedFormat, "Unsupported certificate storage format");
					}
				}
				finally
				{
					// sbx200jo.a takes a ref object, so the variable is copied into an object
					// local and cast back, keeping whatever the call stored in it.
					object obj = cert;
					sbx200jo.a(ref obj);
					cert = (TElX509Certificate)obj;
				}
				break;
			}
			case CertFormatPem:
			{
				// Asked before the stream is opened; the answer is empty when the owner cancels or
				// none is present.
				string password = RequestPassword("Read password for PEM file", path);
				Stream stream = sbx200jo.o(path);
				try
				{
					result = certStorage.LoadFromStreamPEM(stream, password, 0);
				}
				finally
				{
					object obj = stream;
					sbx200jo.a(ref obj);
					stream = (Stream)obj;
				}
				break;
			}
			case CertFormatPfx:
			{
				string password = RequestPassword("Read password for PFX file", path);
				Stream stream = sbx200jo.o(path);
				try
				{
					result = certStorage.LoadFromStreamPFX(stream, password, 0);
				}
				finally
				{
					object obj = stream;
					sbx200jo.a(ref obj);
					stream = (Stream)obj;
				}
				break;
			}
			case CertFormatPkcs7:
			{
				Stream stream = sbx200jo.o(path);
				try
				{
					result = certStorage.LoadFromStreamPKCS7(stream, 0);
				}
				finally
				{
					object obj = stream;
					sbx200jo.a(ref obj);
					stream = (Stream)obj;
				}
				break;
			}
			default:
				sbx200jo.b(ErrorUnsupportedFormat, "Unsupported certificate storage format");
				break;
			}
			// A non-zero code from any branch is passed on with the library's own result value
			// rather than one of the constants above.
			if (result != 0)
			{
				sbx200jo.b(result, "Failed to load the certificate storage");
			}
			// Format and storeType are recorded only once loading returned without an exception.
			certFileFormat = format;
			storeType = "file";
		}
		catch (sbx200n)
		{
			object f = certStorage;
			sbx200jo.a(ref f);
			certStorage = (TElCustomCertStorage)f;
			throw;
		}
		catch (Exception ex)
		{
			object f = certStorage;
			sbx200jo.a(ref f);
			certStorage = (TElCustomCertStorage)f;
			sbx200ki.a(ex, "Failed to load the certificate storage");
		}
	}

	protected void LoadSystemStorage(string location)
	{
		string protocol = null;
		string user = null;
		string password = null;
		string host = null;
		ushort port = 0;
		string path = null;
		string anchor = null;
		string parameters = null;
		string url = "system://" + location;
		SBStrUtils.__Global.ParseURL(url, true, ref protocol, ref user, ref password, ref host, ref port, ref path, ref anchor, ref parameters);
		TSBStorageAccessType accessType = TSBStorageAccessType.atCurrentUser;
		// An empty user means the current user; any name other than the three listed is reported
		// with ErrorInvalidParameter.
		if (user == "" || user == "currentuser")
		{
			accessType = TSBStorageAccessType.atCurrentUser;
		}
		else if (user == "localmachine")
		{
			accessType = TSBStorageAccessType.atLocalMachine;
		}
		else if (user == "currentservice")
		{
			accessType = TSBStorageAccessType.atCurrentService;
		}
		else
		{
			sbx200jo.b(ErrorInvalidParameter, "Unsupported user: " + user);
		}
		string[] pairs = SBStrUtils.__Global.StringSplit(parameters, '&', true);
		string storeName = "";
		if (pairs != null)
		{
			for (int i = 0; i < pairs.Length; i++)
			{
				if (!SBStrUtils.__Global.StringSplitPV(pairs[i], out var name, out var value, '='))
				{
					name = pairs[i];
					value = "";
				}
				if (name == "store")
				{
					storeName = value;
				}
				else if (name == "cn")
				{
					// Criteria values are URL-decoded, so a "%20" in the query becomes a space in
					// the common name.
					certCommonName = SBEncoding.__Global.URLDecode(value, false);
				}
				else if (name == "keyid")
				{
					certKeyId = SBEncoding.__Global.URLDecode(value, false);
				}
				else if (name == "keyusage")
				{
					certKeyUsage = SBEncoding.__Global.URLDecode(value, false);
				}
				else if (name == "fingerprint")
				{
					certFingerprint = SBEncoding.__Global.URLDecode(value, false);
				}
			}
		}
		// Without a store parameter the "MY" system store is used.
		if (storeName == null || string.Equals(storeName, ""))
		{
			storeName = "MY";
		}
		certStorage = new TElWinCertStorage();
		try
		{
			(certStorage as TElWinCertStorage).AccessType = accessType;
			(certStorage as TElWinCertStorage).SystemStores.Add(storeName);
			storeType = "system";
		}
		catch (sbx200n)
		{
			object f = certStorage;
			sbx200jo.a(ref f);
			certStorage = (TElCustomCertStorage)f;
			throw;
		}
		catch (Exception ex)
		{
			object f = certStorage;
			sbx200jo.a(ref f);
			certStorage = (TElCustomCertStorage)f;
			sbx200ki.a(ex, "Failed to load the certificate storage");
		}
	}

	protected void LoadPkcs11Storage(string location)
	{
		string protocol = null;
		string user = null;
		string password = null;
		string host = null;
		ushort port = 0;
		string path = null;
		string anchor = null;
		string parameters = null;
		string url = "pkcs11://" + location;
		SBStrUtils.__Global.ParseURL(url, true, ref protocol, ref user, ref password, ref host, ref port, ref path, ref anchor, ref parameters);
		// An empty user or "user" gives login type 1; "so" or "admin" gives 0.
		int userType = 1;
		if (user == "" || user == "user")
		{
			userType = 1;
		}
		else if (user == "so" || user == "admin")
		{
			userType = 0;
		}
		else
		{
			sbx200jo.b(ErrorInvalidParameter, "Unsupported user: " + user);
		}
		// -1 means "first slot with a token present"; with slot 0 empty and slot 1 holding a
		// token, slot 1 is chosen, while an explicit "slot=0" selects slot 0 and then fails
		// because it is empty.
		int requestedSlot = -1;
		// Sessions open read-only unless "readonly=0" is given; a non-numeric value falls back to
		// 1 and keeps read-only.
		bool readOnly = true;
		bool deepKeyLookup = false;
		// The query may still carry its leading "?", which would otherwise become part of the
		// first parameter name.
		string query = parameters;
		if (SBStrUtils.__Global.StringStartsWith(query, "?"))
		{
			query = SBStrUtils.__Global.StringSubstring(query, 1);
		}
		string[] pairs = SBStrUtils.__Global.StringSplit(query, '&', true);
		if (pairs != null)
		{
			for (int i = 0; i < pairs.Length; i++)
			{
				if (!SBStrUtils.__Global.StringSplitPV(pairs[i], out var name, out var value, '='))
				{
					name = pairs[i];
					value = "";
				}
				if (name == "slot")
				{
					requestedSlot = SBStrUtils.__Global.StrToIntDef(value, -1);
				}
				else if (name == "readonly")
				{
					readOnly = SBStrUtils.__Global.StrToIntDef(value, 1) != 0;
				}
				else if (name == "cn")
				{
					certCommonName = SBEncoding.__Global.URLDecode(value, false);
				}
				else if (name == "keyid")
				{
					certKeyId = SBEncoding.__Global.URLDecode(value, false);
				}
				else if (name == "keyusage")
				{
					certKeyUsage = SBEncoding.__Global.URLDecode(value, false);
				}
				else if (name == "fingerprint")
				{
					certFingerprint = SBEncoding.__Global.URLDecode(value, false);
				}
				else if (name == "deepkeylookup")
				{
					deepKeyLookup = SBStrUtils.__Global.StrToIntDef(value, 1) != 0;
				}
			}
		}
		// Platform detection failures leave isWindows false, so the path is then used without the
		// Windows adjustments.
		bool isWindows = false;
		try
		{
			isWindows = (Environment.OSVersion.Platform == PlatformID.Win32NT || Environment.OSVersion.Platform == PlatformID.Win32S || Environment.OSVersion.Platform == PlatformID.Win32Windows || Environment.OSVersion.Platform == PlatformID.WinCE);
		}
		catch (Exception)
		{
		}
		// On Windows the path from the URL can start with a separator before the drive letter;
		// after slashes are normalized, the first character is dropped when the checked character
		// is a separator.
		string libraryPath = path;
		if (isWindows && libraryPath != null && libraryPath.Length > 0)
		{
			libraryPath = SBStrUtils.__Global.PathNormalizeSlashes(libraryPath);
			if (libraryPath[sbx200jo.k()] == '/' || libraryPath[sbx200jo.k()] == '\\')
			{
				libraryPath = SBStrUtils.__Global.StringSubstring(libraryPath, 1);
			}
		}
		// A trailing separator is removed so the library name ends with the file name.
		if (libraryPath != null && libraryPath.Length > 0 && (libraryPath[libraryPath.Length - sbx200jo.j()] == '/' || libraryPath[libraryPath.Length - sbx200jo.j()] == '\\'))
		{
			libraryPath = SBStrUtils.__Global.StringSubstring(libraryPath, 0, libraryPath.Length - 1);
		}
		// The path is URL-decoded only when sbx200jo.m returns false.
		if (!sbx200jo.m(libraryPath))
		{
			libraryPath = SBEncoding.__Global.URLDecode(libraryPath, false);
		}
		// Provider and storage are created together and released together, both in the catch
		// blocks and in CloseCertStorage.
		pkcs11Provider = new TElPKCS11CryptoProvider();
		certStorage = new TElPKCS11CertStorage();
		try
		{
			(certStorage as TElPKCS11CertStorage).CryptoProvider = pkcs11Provider;
			(certStorage as TElPKCS11CertStorage).DLLName = libraryPath;
			// Bit 2048 is added to the options only when deepkeylookup is non-zero; a value that
			// is not a number counts as 1.
			if (deepKeyLookup)
			{
				(certStorage as TElPKCS11CertStorage).PKCS11Options |= 2048;
			}
			(certStorage as TElPKCS11CertStorage).Open();
			int slotIndex = -1;
			// A requested slot outside 0..SlotCount-1 never matches and leaves slotIndex at -1.
			int lastSlot = (certStorage as TElPKCS11CertStorage).Module.SlotCount - 1;
			for (int i = 0; i <= lastSlot; i++)
			{
				if ((requestedSlot == -1 && (certStorage as TElPKCS11CertStorage).Module.get_Slot(i).TokenPresent) || requestedSlot == i)
				{
					slotIndex = i;
					break;
				}
			}
			if (slotIndex == -1 || !(certStorage as TElPKCS11CertStorage).Module.get_Slot(slotIndex).TokenPresent)
			{
				sbx200jo.b(ErrorSlotNotFound, "The slot has not been found or is empty");
			}
			TElPKCS11SessionInfo session = (certStorage as TElPKCS11CertStorage).OpenSession(slotIndex, readOnly);
			if (password == null || password.Length == 0)
			{
				password = RequestPassword("PKCS#11 session", url);
			}
			session.Login(userType, password);
			storeType = "pkcs11";
		}
		catch (sbx200n)
		{
			object f = certStorage;
			sbx200jo.a(ref f);
			certStorage = (TElCustomCertStorage)f;
			f = pkcs11Provider;
			sbx200jo.a(ref f);
			pkcs11Provider = (TElPKCS11CryptoProvider)f;
			throw;
		}
		catch (Exception ex)
		{
			object f = certStorage;
			sbx200jo.a(ref f);
			certStorage = (TElCustomCertStorage)f;
			f = pkcs11Provider;
			sbx200jo.a(ref f);
			pkcs11Provider = (TElPKCS11CryptoProvider)f;
			sbx200ki.a(ex, "Failed to load the certificate storage");
		}
	}

	/// <summary>
	/// Loads PEM text given directly into a new memory storage; the password prompt has an empty
	/// target because there is no file name to show.
	/// </summary>
	protected void LoadPemStorage(string pemData)
	{
		certStorage = new TElMemoryCertStorage();
		try
		{
			byte[] aBuffer = SBStrUtils.__Global.StrToUTF8(pemData);
			string password = RequestPassword("Read password for PEM file", "");
			int num = certStorage.LoadFromBufferPEM(aBuffer, password);
			if (num != 0)
			{
				sbx200jo.b(num, "Failed to load the certificate storage");
			}
			storeType = "memory";
		}
		catch (sbx200n)
		{
			object f = certStorage;
			sbx200jo.a(ref f);
			certStorage = (TElCustomCertStorage)f;
			throw;
		}
		catch (Exception ex)
		{
			object f = certStorage;
			sbx200jo.a(ref f);
			certStorage = (TElCustomCertStorage)f;
			sbx200ki.a(ex, "Failed to load the certificate storage");
		}
	}

	protected void OpenCertStorage()
	{
		if (externalCertStorage != null)
		{
			return;
		}
		if (certStoragePemData != null && certStoragePemData.Length > 0)
		{
			if (SBStrUtils.__Global.StringStartsWith(certStoragePemData, "-----BEGIN", false))
			{
				storageType = "memory";
				LoadPemStorage(certStoragePemData);
			}
			else
			{
				storageType = "file";
				LoadFileStorage(certStoragePemData);
			}
			return;
		}
		int num = SBStrUtils.__Global.StringIndexOf(certStorageLocation, "://");
		string kind = ((num >= 0) ? SBStrUtils.__Global.StringSubstring(certStorageLocation, 0, num) : "file");
		string location = ((num >= 0) ? SBStrUtils.__Global.StringSubstring(certStorageLocation, num + 3) : certStorageLocation);
		if (certStorageLocation == null || certStorageLocation.Length == 0)
		{
			kind = "unspecified";
		}
		if (SBStrUtils.__Global.StringCompareIgnoreCase(kind, "unspecified") == 0)
		{
			// With no location, certStorage stays as it is, which after CloseCertStorage is null,
			// so the handlers get no storage.
			return;
		}
		if (SBStrUtils.__Global.StringCompareIgnoreCase(kind, "system") == 0 && allowOSStorage)
		{
			LoadSystemStorage(location);
		}
		else if (SBStrUtils.__Global.StringCompareIgnoreCase(kind, "file") == 0 && allowFileStorage)
		{
			LoadFileStorage(location);
		}
		else if (SBStrUtils.__Global.StringCompareIgnoreCase(kind, "pkcs11") == 0 && allowTokenStorage)
		{
			LoadPkcs11Storage(location);
		}
		else
		{
			sbx200jo.b(ErrorUnsupportedLocation, "Unsupported storage location");
		}
		storageType = kind;
	}

	/// <summary>
	/// Releases certStorage and the PKCS#11 provider; the finally block sets both to null even if a
	/// release throws, so the next OpenCertStorage starts from a clean state.
	/// </summary>
	protected void CloseCertStorage()
	{
		try
		{
			object f;
			if (certStorage != null)
			{
				f = certStorage;
				sbx200jo.a(ref f);
				certStorage = (TElCustomCertStorage)f;
			}
			if (pkcs11Provider != null)
			{
				f = pkcs11Provider;
				sbx200jo.a(ref f);
				pkcs11Provider = (TElPKCS11CryptoProvider)f;
			}
		}
		finally
		{
			certStorage = null;
			pkcs11Provider = null;
		}
	}

	/// <summary>
	/// Same pattern for the external storage, which is released only here and in cj.
	/// </summary>
	protected void ReleaseExternalStorage()
	{
		try
		{
			if (externalCertStorage != null)
			{
				object f = externalCertStorage;
				sbx200jo.a(ref f);
				externalCertStorage = (TElCustomCertStorage)f;
			}
		}
		finally
		{
			externalCertStorage = null;
		}
	}

	/// <summary>
	/// Gives both sign handlers the same storage, preferring the external one, and must run after
	/// OpenCertStorage so they see the storage just loaded.
	/// </summary>
	protected virtual void q()
	{
		if (externalCertStorage != null)
		{
			x509SignHandler.CertStorage = externalCertStorage;
			cmsSignHandler.CertStorage = externalCertStorage;
		}
		else
		{
			x509SignHandler.CertStorage = certStorage;
			cmsSignHandler.CertStorage = certStorage;
		}
	}

	/// <summary>
	/// The handlers receive the criteria values at this point, so cv calls it again after the owner
	/// changes the fields.
	/// </summary>
	protected virtual void ce()
	{
		x509SignHandler.CertSearchCriteria.CommonName = certCommonName;
		x509SignHandler.CertSearchCriteria.KeyID = certKeyId;
		x509SignHandler.CertSearchCriteria.KeyUsage = certKeyUsage;
		x509SignHandler.CertSearchCriteria.Fingerprint = certFingerprint;
		x509SignHandler.RequireDefinedSignCert = requireDefinedSignCert;
		cmsSignHandler.CertSearchCriteria.CommonName = certCommonName;
		cmsSignHandler.CertSearchCriteria.KeyID = certKeyId;
		cmsSignHandler.CertSearchCriteria.KeyUsage = certKeyUsage;
		cmsSignHandler.CertSearchCriteria.Fingerprint = certFingerprint;
		cmsSignHandler.RequireDefinedSignCert = requireDefinedSignCert;
	}

	/// <summary>
	/// Checks whether the active storage holds a certificate with a private key matching any
	/// criterion; criteria are tried in order (common name, fingerprint, key id, key usage) and the
	/// first match ends the scan. Returns false when there is no storage.
	/// </summary>
	protected bool FindSigningCertificate()
	{
		TElCustomCertStorage storage = ((externalCertStorage == null) ? certStorage : externalCertStorage);
		if (storage == null)
		{
			return false;
		}
		bool found = false;
		int num = storage.Count - 1;
		for (int i = 0; i <= num; i++)
		{
			TElX509Certificate cert = storage[i];
			if (!cert.PrivateKeyExists)
			{
				continue;
			}
			// A certificate whose common name is non-empty is compared with certCommonName even
			// when certCommonName is empty, which simply does not match.
			if (!found && !SBStrUtils.__Global.StringIsEmpty(cert.SubjectName.CommonName))
			{
				found = SBStrUtils.__Global.StringEquals(cert.SubjectName.CommonName, certCommonName);
			}
			if (!found && !SBStrUtils.__Global.StringIsEmpty(certFingerprint))
			{
				// The fingerprint may be given as the MD5, SHA-1 or SHA-256 hex digest, compared
				// case-insensitively, so "ab12…" matches "AB12…".
				string md5 = SBUtils.__Global.DigestToStr128(cert.GetHashMD5(), true);
				string sha1 = SBUtils.__Global.DigestToStr160(cert.GetHashSHA1(), true);
				string sha256 = SBUtils.__Global.DigestToStr256(cert.GetHashSHA256(), true);
				found = SBStrUtils.__Global.StringEquals(md5, certFingerprint, true) || SBStrUtils.__Global.StringEquals(sha1, certFingerprint, true) || SBStrUtils.__Global.StringEquals(sha256, certFingerprint, true);
			}
			if (!found && !SBStrUtils.__Global.StringIsEmpty(certKeyId))
			{
				found = SBStrUtils.__Global.StringEquals(SBUtils.__Global.BinaryToString(cert.Extensions.SubjectKeyIdentifier.Value), certKeyId, true);
			}
			if (!found && !SBStrUtils.__Global.StringIsEmpty(certKeyUsage))
			{
				found = SBDCServer.__Global.CheckKeyUsage(cert, certKeyUsage);
			}
			if (found)
			{
				break;
			}
		}
		return found;
	}

	/// <summary>
	/// Produces one "Name=value" line per criterion plus StoreType, passed to r as the certificate
	/// description when cv cannot find a certificate.
	/// </summary>
	protected string GetCertSearchInfo()
	{
		TElStringList list = new TElStringList();
		try
		{
			list.Add("CN=" + certCommonName);
			list.Add("KeyUsage=" + certKeyUsage);
			list.Add("KeyID=" + certKeyId);
			list.Add("Fingerprint=" + certFingerprint);
			list.Add("StoreType=" + storeType);
			return list.Text;
		}
		finally
		{
			object f = list;
			sbx200jo.a(ref f);
			list = (TElStringList)f;
		}
	}

	/// <summary>
	/// Returns presetPassword when set, otherwise asks the owner through aa; the password and
	/// cancel flag travel in arrays so the owner's handler can fill them. A cancelled prompt, or no
	/// owner and no preset, yields an empty string.
	/// </summary>
	protected string RequestPassword(string purpose, string target)
	{
		bool cancel = false;
		string[] passwordHolder = null;
		bool[] cancelHolder = null;
		string text = "";
		if (presetPassword != null && presetPassword.Length > 0)
		{
			text = presetPassword;
		}
		else if (owner != null)
		{
			passwordHolder = sbx200jo.p(text);
			cancelHolder = sbx200jo.b(cancel);
			aa(purpose, target, passwordHolder, cancelHolder);
			text = sbx200jo.a(passwordHolder);
			cancel = sbx200jo.a(cancelHolder);
		}
		if (cancel)
		{
			text = "";
		}
		return text;
	}

	protected void HandleCertificateValidate(object sender, TElX509Certificate certificate, TElMemoryCertStorage storage, ref bool valid)
	{
		// No trusted request signers are configured here, so a certificate-signed request cannot
		// be authenticated; requests are authenticated with the pre-shared key.
		valid = false;
	}

	/// <summary>
	/// Asks the owner, through v, for the PSK secret belonging to keyId, starting from the secret
	/// the server passed in.
	/// </summary>
	protected void HandleKeySecretNeeded(object sender, string keyId, ref string keySecret)
	{
		if (owner != null)
		{
			string[] secretHolder = sbx200jo.p(keySecret);
			v(keyId, secretHolder);
			keySecret = sbx200jo.a(secretHolder);
		}
	}

	/// <summary>
	/// Walks the parameters sent with the request. A "neocps" entry goes only to w; every other
	/// entry, known or not, is forwarded to x after the known names are stored. Allow flags become
	/// true only for "true" or "yes" and false for any other value.
	/// </summary>
	protected void HandleParametersReceived(object sender, TElRelativeDistinguishedName parameters)
	{
		int num = parameters.Count - 1;
		for (int i = 0; i <= num; i++)
		{
			string value = SBStrUtils.__Global.UTF8ToStr(parameters[i]);
			if (SBUtils.__Global.CompareContent(parameters.get_OIDs(i), SBStrUtils.__Global.StrToUTF8("neocps")))
			{
				if (owner != null)
				{
					w(value);
				}
			}
			else
			{
				if (SBUtils.__Global.CompareContent(parameters.get_OIDs(i), SBStrUtils.__Global.StrToUTF8("SessionID")))
				{
					sessionId = value;
				}
				else if (SBUtils.__Global.CompareContent(parameters.get_OIDs(i), SBStrUtils.__Global.StrToUTF8("DataURL")))
				{
					dataUrl = value;
				}
				else if (SBUtils.__Global.CompareContent(parameters.get_OIDs(i), SBStrUtils.__Global.StrToUTF8("GoURL")))
				{
					goUrl = value;
				}
				else if (SBUtils.__Global.CompareContent(parameters.get_OIDs(i), SBStrUtils.__Global.StrToUTF8("Token")))
				{
					tokenName = value;
				}
				else if (SBUtils.__Global.CompareContent(parameters.get_OIDs(i), SBStrUtils.__Global.StrToUTF8("PKCS11Libraries")))
				{
					tokensLibraries = value;
				}
				else if (SBUtils.__Global.CompareContent(parameters.get_OIDs(i), SBStrUtils.__Global.StrToUTF8("AllowFileStorage")))
				{
					allowFileStorage = SBStrUtils.__Global.StringEquals(value, "true") || SBStrUtils.__Global.StringEquals(value, "yes");
				}
				else if (SBUtils.__Global.CompareContent(parameters.get_OIDs(i), SBStrUtils.__Global.StrToUTF8("AllowTokenStorage")))
				{
					allowTokenStorage = SBStrUtils.__Global.StringEquals(value, "true") || SBStrUtils.__Global.StringEquals(value, "yes");
				}
				else if (SBUtils.__Global.CompareContent(parameters.get_OIDs(i), SBStrUtils.__Global.StrToUTF8("AllowWindowsStorage")))
				{
					allowWindowsStorage = SBStrUtils.__Global.StringEquals(value, "true") || SBStrUtils.__Global.StringEquals(value, "yes");
				}
				else if (SBUtils.__Global.CompareContent(parameters.get_OIDs(i), SBStrUtils.__Global.StrToUTF8("AllowOSStorage")))
				{
					allowOSStorage = SBStrUtils.__Global.StringEquals(value, "true") || SBStrUtils.__Global.StringEquals(value, "yes");
				}
				if (owner != null)
				{
					x(SBStrUtils.__Global.UTF8ToStr(parameters.get_OIDs(i)), value);
				}
			}
		}
	}

	/// <summary>
	/// Runs before either handler signs. The owner may veto through y; when not allowed, nothing is
	/// recorded. Otherwise the hash algorithm comes from the OID and signParams records whether the
	/// input is a hash and which scheme applies.
	/// </summary>
	protected void HandleBeforeSignRequest(object sender, byte[] data, byte[] algorithmOid, TSBDCRequestedCertificatesOption certificatesOption, TElRelativeDistinguishedName requestParams, TElRelativeDistinguishedName signParameters, TElRelativeDistinguishedName operationParams, TElRelativeDistinguishedName extraParams, ref bool allowed)
	{
		if (owner != null)
		{
			bool[] allowedHolder = sbx200jo.b(allowed);
			y(data, "", allowedHolder);
			allowed = sbx200jo.a(allowedHolder);
		}
		if (!allowed)
		{
			return;
		}
		try
		{
			hashAlgorithm = sbx200kj.d(SBConstants.__Global.GetAlgorithmByOID(algorithmOid, false));
		}
		catch (Exception ex)
		{
			// An error in the hash lookup is rethrown only when DefaultExceptionHandler returns
			// true; otherwise hashAlgorithm keeps its reset value.
			if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
			{
				throw;
			}
		}
		if (sender is TElDCCMSSignOperationHandler)
		{
			TElDCPKCS7SignParameters pkcs7Params = new TElDCPKCS7SignParameters();
			try
			{
				pkcs7Params.LoadFromRDN(signParameters);
				// With external hash calculation the owner gets the raw data (InputIsHash=0);
				// otherwise it gets a hash.
				signParams = ((sender as TElDCCMSSignOperationHandler).RemoteSigningParams.ExternalHashCalculation ? "InputIsHash=0" : "InputIsHash=1");
				// The configured scheme comes first; only when it names neither PSS nor PKCS1 does
				// the request's own UsePSS decide.
				string scheme = sbx200kj.a(schemeParams);
				if (SBStrUtils.__Global.StringEquals(scheme, "PSS", true))
				{
					usePss = true;
					signParams += ";Scheme=PSS";
				}
				else if (SBStrUtils.__Global.StringEquals(scheme, "PKCS1", true))
				{
					signParams += ";Scheme=PKCS1";
				}
				else if (pkcs7Params.UsePSS)
				{
					signParams += ";Scheme=PSS";
					usePss = true;
				}
				else
				{
					signParams += ";Scheme=PKCS1";
				}
			}
			finally
			{
				object f = pkcs7Params;
				sbx200jo.a(ref f);
				pkcs7Params = (TElDCPKCS7SignParameters)f;
			}
		}
		else if (sender is TElDCX509SignOperationHandler)
		{
			TElDCX509SignParameters x509Params = new TElDCX509SignParameters();
			try
			{
				x509Params.LoadFromRDN(signParameters);
				// X.509 signing always hands the owner a hash.
				signParams = "InputIsHash=1";
				if (x509Params.UsePSS)
				{
					signParams += ";Scheme=PSS";
					usePss = true;
					fixedPssParams = x509Params.FixedPSSParams;
					// Only positive PSS values are appended, for example SaltSize 32, TrailerField
					// 1 and MGFAlgorithm 0 give ";SaltSize=32;TrailerField=1".
					pssParams = "";
					if (x509Params.SaltSize > 0)
					{
						pssParams = pssParams + ";SaltSize=" + sbx200jo.a(x509Params.SaltSize);
					}
					if (x509Params.TrailerField > 0)
					{
						pssParams = pssParams + ";TrailerField=" + sbx200jo.a(x509Params.TrailerField);
					}
					// An MGF value of 32767 is left out along with non-positive ones.
					if (x509Params.MGFAlgorithm > 0 && x509Params.MGFAlgorithm != 32767)
					{
						pssParams = pssParams + ";MGFAlgorithm=" + sbx200jo.a(x509Params.MGFAlgorithm);
					}
				}
				else
				{
					signParams += ";Scheme=PKCS1";
				}
			}
			finally
			{
				object f = x509Params;
				sbx200jo.a(ref f);
				x509Params = (TElDCX509SignParameters)f;
			}
		}
	}

	/// <summary>
	/// Reports each finished signature to the owner through z.
	/// </summary>
	protected void HandleSignRequestComplete(object sender, byte[] data, byte[] algorithmOid, TSBDCRequestedCertificatesOption certificatesOption, TElRelativeDistinguishedName requestParams, TElRelativeDistinguishedName signParameters, TElRelativeDistinguishedName operationParams, TElRelativeDistinguishedName extraParams, byte[] signature)
	{
		z(data, "", signature);
	}

	/// <summary>
	/// OnRemoteSign target for both handlers; index -1 is passed because no particular operation
	/// index applies.
	/// </summary>
	protected virtual void ad(object sender, byte[] data, ref byte[] signature)
	{
		signature = SignExternally(-1L, data);
	}

	/// <summary>
	/// Matters only for PSS: unless the request fixed its PSS settings, sbx200kj.a is applied to
	/// the certificate with the scheme and hash; in the remote pass pssParams is taken from the
	/// certificate unless fixed values were already built.
	/// </summary>
	protected void HandleCertificatesFound(object sender, TElX509Certificate certificate, TElCustomCertStorage storage)
	{
		if (certificate == null || !usePss)
		{
			return;
		}
		if (!fixedPssParams)
		{
			sbx200kj.a(certificate, schemeParams, hashAlgorithm);
		}
		if (remoteSigning && (!fixedPssParams || pssParams == null || pssParams.Length == 0))
		{
			pssParams = sbx200kj.a(certificate);
		}
	}

	/// <summary>
	/// Only the first signature gets the PSS flag and fingerprint algorithm.
	/// </summary>
	protected void HandleCmsPrepared(object sender, TElSignedCMSMessage message)
	{
		if (message.SignatureCount > 0)
		{
			message[0].UsePSS = usePss;
			if (fingerprintAlgorithm != null && fingerprintAlgorithm.Length > 0)
			{
				message[0].FingerprintAlgorithm = sbx200kj.e(fingerprintAlgorithm);
			}
		}
	}

	protected bool HasPresetCriteria()
	{
		return !SBStrUtils.__Global.StringIsEmpty(presetCommonName) || !SBStrUtils.__Global.StringIsEmpty(presetKeyUsage) || !SBStrUtils.__Global.StringIsEmpty(presetKeyId) || !SBStrUtils.__Global.StringIsEmpty(presetFingerprint) || !SBStrUtils.__Global.StringIsEmpty(presetStoreType);
	}

	/// <summary>
	/// Copies the whole response stream into outputData: rewinds it, reads Length bytes (cast to
	/// int) in a single Read call, decodes UTF-8 and, for outputEncoding 2, Base64-encodes the
	/// text.
	/// </summary>
	protected void SetOutput(Stream stream)
	{
		byte[] buffer = null;
		stream.Position = 0L;
		buffer = sbx200jo.a(buffer, (int)stream.Length);
		stream.Read(buffer, 0, (buffer != null) ? buffer.Length : 0);
		string text = SBStrUtils.__Global.UTF8ToStr(buffer);
		sbx200k9.b(text, externalCrypto.Mode == 4);
		if (outputEncoding == 2)
		{
			outputData = SBEncoding.__Global.Base64EncodeString(text, false);
		}
		else
		{
			outputData = text;
		}
	}

	/// <summary>
	/// Lets the owner produce the signature for data. With no owner or Mode 1 it returns
	/// sbx200jo.h() at once; in modes 3 and 4 the data and the owner's answer pass through
	/// sbx200kj. Any exception also ends in sbx200jo.h().
	/// </summary>
	protected byte[] SignExternally(long index, byte[] data)
	{
		if (owner == null || externalCrypto.Mode == 1)
		{
			return sbx200jo.h();
		}
		try
		{
			string encodedData;
			int length = (data != null) ? data.Length : 0;
			if (externalCrypto.Mode == 3 || externalCrypto.Mode == 4)
			{
				encodedData = sbx200kj.a(externalCrypto, "", hashAlgorithm, signParams + pssParams, sbx200jo.b(data, 0, length));
			}
			else
			{
				encodedData = sbx200jo.b(data, 0, length);
			}
			string[] resultHolder = sbx200jo.p("");
			// The owner sees the hash algorithm and the joined parameters, for example
			// "InputIsHash=1;Scheme=PKCS1".
			t(index, "", hashAlgorithm, signParams + pssParams, encodedData, resultHolder);
			if (externalCrypto.Mode == 3 || externalCrypto.Mode == 4)
			{
				return sbx200jo.e(sbx200kj.a(externalCrypto, sbx200jo.a(resultHolder)));
			}
			return sbx200jo.e(sbx200jo.a(resultHolder));
		}
		catch (Exception)
		{
			return sbx200jo.h();
		}
	}

	/// <summary>
	/// Empty here; cv reads the result holder afterwards and falls back to remote signing when the
	/// value is empty.
	/// </summary>
	protected virtual void r(string operation, string user, string certInfo, string data, string[] result)
	{
	}

	/// <summary>
	/// t through ac each forward to the matching owner event and do nothing without an owner; being
	/// virtual, a subclass can route them elsewhere.
	/// </summary>
	protected virtual void t(long index, string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
	{
		if (owner != null)
		{
			owner.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
		}
	}

	protected virtual void u(string[] commonName, string[] keyId, string[] keyUsage, string[] fingerprint, string[] storeType)
	{
		if (owner != null)
		{
			owner.FireSelectCert(commonName, keyId, keyUsage, fingerprint, storeType);
		}
	}

	protected virtual void v(string keyId, string[] keySecret)
	{
		if (owner != null)
		{
			owner.FireKeySecretNeeded(keyId, keySecret);
		}
	}

	protected virtual void w(string parameters)
	{
		if (owner != null)
		{
			owner.FireCustomParametersReceived(parameters);
		}
	}

	protected virtual void x(string name, string value)
	{
		if (owner != null)
		{
			owner.FireParameterReceived(name, value);
		}
	}

	protected virtual void y(byte[] data, string info, bool[] allowed)
	{
		if (owner != null)
		{
			owner.FireSignRequest(data, "", allowed);
		}
	}

	protected virtual void z(byte[] data, string info, byte[] signature)
	{
		if (owner != null)
		{
			owner.FireSignRequestCompleted(data, "", signature);
		}
	}

	protected virtual void aa(string purpose, string target, string[] password, bool[] cancel)
	{
		if (owner != null)
		{
			owner.FirePasswordNeeded(purpose, target, password, cancel);
		}
	}

	protected virtual void ab(int errorCode, string description)
	{
		if (owner != null)
		{
			owner.FireError(errorCode, description);
		}
	}

	protected virtual void ac(string eventId, string eventParam)
	{
		if (owner != null)
		{
			owner.FireNotification(eventId, eventParam);
		}
	}

	/// <summary>
	/// Records the owner only if it is an sbx200bj; context is not used here.
	/// </summary>
	protected virtual void s(object ownerObject, object context)
	{
		if (ownerObject is sbx200bj)
		{
			owner = (sbx200bj)ownerObject;
		}
	}

	/// <summary>
	/// Reads named configuration values, matching names without regard to case and formatting
	/// values through mi.a; unknown names go to the base class.
	/// </summary>
	protected override string cb(string name)
	{
		string result;
		if (string.Equals(name, "DataURL", StringComparison.OrdinalIgnoreCase))
		{
			result = ((sbx200kg.li)sbx200bk.mi.a).a(dataUrl);
		}
		else if (string.Equals(name, "GoURL", StringComparison.OrdinalIgnoreCase))
		{
			result = ((sbx200kg.li)sbx200bk.mi.a).a(goUrl);
		}
		else if (string.Equals(name, "SessionID", StringComparison.OrdinalIgnoreCase))
		{
			result = ((sbx200kg.li)sbx200bk.mi.a).a(sessionId);
		}
		else if (string.Equals(name, "TokenName", StringComparison.OrdinalIgnoreCase))
		{
			result = ((sbx200kg.li)sbx200bk.mi.a).a(tokenName);
		}
		else if (string.Equals(name, "TokensLibraries", StringComparison.OrdinalIgnoreCase))
		{
			result = ((sbx200kg.li)sbx200bk.mi.a).a(tokensLibraries);
		}
		else if (string.Equals(name, "RequireDefinedSignCert", StringComparison.OrdinalIgnoreCase))
		{
			result = ((sbx200kg.li)sbx200bk.mi.a).a(requireDefinedSignCert);
		}
		else if (string.Equals(name, "SchemeParams", StringComparison.OrdinalIgnoreCase))
		{
			result = ((sbx200kg.li)sbx200bk.mi.a).a(schemeParams);
		}
		else if (string.Equals(name, "FingerprintAlgorithm", StringComparison.OrdinalIgnoreCase))
		{
			result = ((sbx200kg.li)sbx200bk.mi.a).a(fingerprintAlgorithm);
		}
		else
		{
			result = base.cb(name);
		}
		return result;
	}

	/// <summary>
	/// Only RequireDefinedSignCert, SchemeParams and FingerprintAlgorithm are writable here; other
	/// names go to the base class.
	/// </summary>
	protected override void cc(string name, string value)
	{
		if (string.Equals(name, "RequireDefinedSignCert", StringComparison.OrdinalIgnoreCase))
		{
			requireDefinedSignCert = ((sbx200kg.li)sbx200bk.mi.a).a(value, false);
		}
		else if (string.Equals(name, "SchemeParams", StringComparison.OrdinalIgnoreCase))
		{
			schemeParams = sbx200bk.mi.a.b(value);
		}
		else if (string.Equals(name, "FingerprintAlgorithm", StringComparison.OrdinalIgnoreCase))
		{
			fingerprintAlgorithm = sbx200bk.mi.a.b(value);
		}
		else
		{
			base.cc(name, value);
		}
	}

	/// <summary>
	/// The PSK key id and secret live on pskHandler itself, not in fields of this class.
	/// </summary>
	public string ci()
	{
		return pskHandler.KeyID;
	}

	public void q(string value)
	{
		pskHandler.KeyID = value;
	}

	public string ck()
	{
		return pskHandler.KeySecret;
	}

	public void r(string value)
	{
		pskHandler.KeySecret = value;
	}

	public string cl()
	{
		return certStorageLocation;
	}

	/// <summary>
	/// Overloads such as q(string), r(string), s(string) and t(string) are property setters and are
	/// unrelated to the protected q(), r(...), s(object, object) and t(...) of the same names.
	/// </summary>
	public void s(string value)
	{
		certStorageLocation = value;
	}

	public string cm()
	{
		return inputData;
	}

	public void t(string value)
	{
		inputData = value;
	}

	/// <summary>
	/// Filled by SetOutput or by the owner's answer in cv's no-certificate path.
	/// </summary>
	public string co()
	{
		return outputData;
	}

	public int cp()
	{
		return inputEncoding;
	}

	public void r(int value)
	{
		inputEncoding = value;
	}

	public int cq()
	{
		return outputEncoding;
	}

	public void s(int value)
	{
		outputEncoding = value;
	}

	public string cr()
	{
		return certStoragePemData;
	}

	public void u(string value)
	{
		certStoragePemData = value;
	}

	public string cs()
	{
		return presetPassword;
	}

	public void v(string value)
	{
		presetPassword = value;
	}

	public sbx200ab ct()
	{
		return externalCrypto;
	}

	public string cu()
	{
		return schemeParamsValue;
	}

	public void x(string value)
	{
		schemeParamsValue = value;
	}

	/// <summary>
	/// Captures the owner first, then wires the server: PKCS#1 and PSK request-signature handlers,
	/// and X.509 and CMS sign handlers sharing the same event methods, with OnCMSPrepared only on
	/// the CMS one. Fields then get their empty defaults and all storage kinds are allowed.
	/// </summary>
	public sbx200bk(object ownerObject, object context)
		: base(ownerObject, context)
	{
		s(ownerObject, context);
		server = new TElDCStandardServer();
		server.SecurityParameters.RequireSignature = true;
		server.OnParametersReceived += HandleParametersReceived;
		pkcs1Handler = new TElDCServerPKCS1RequestSignatureHandler();
		pkcs1Handler.OnCertificateValidate += HandleCertificateValidate;
		server.AddRequestSignatureHandler(pkcs1Handler);
		pskHandler = new TElDCServerPSKRequestSignatureHandler();
		pskHandler.OnKeySecretNeeded += HandleKeySecretNeeded;
		server.AddRequestSignatureHandler(pskHandler);
		x509SignHandler = new TElDCX509SignOperationHandler();
		server.AddOperationHandler(x509SignHandler);
		cmsSignHandler = new TElDCCMSSignOperationHandler();
		server.AddOperationHandler(cmsSignHandler);
		externalCrypto = new sbx200ab();
		cmsSignHandler.OnBeforeSignRequest += HandleBeforeSignRequest;
		cmsSignHandler.OnSignRequestComplete += HandleSignRequestComplete;
		cmsSignHandler.OnRemoteSign += ad;
		cmsSignHandler.OnCertificatesFound += HandleCertificatesFound;
		cmsSignHandler.OnCMSPrepared += HandleCmsPrepared;
		x509SignHandler.OnBeforeSignRequest += HandleBeforeSignRequest;
		x509SignHandler.OnSignRequestComplete += HandleSignRequestComplete;
		x509SignHandler.OnRemoteSign += ad;
		x509SignHandler.OnCertificatesFound += HandleCertificatesFound;
		inputData = SBStrUtils.__Global.EmptyString;
		outputData = SBStrUtils.__Global.EmptyString;
		inputEncoding = 0;
		outputEncoding = 0;
		allowOSStorage = (allowWindowsStorage = (allowTokenStorage = (allowFileStorage = true)));
		storageType = SBStrUtils.__Global.EmptyString;
		certStorageLocation = SBStrUtils.__Global.EmptyString;
		dataUrl = SBStrUtils.__Global.EmptyString;
		goUrl = SBStrUtils.__Global.EmptyString;
		sessionId = SBStrUtils.__Global.EmptyString;
		tokenName = SBStrUtils.__Global.EmptyString;
		tokensLibraries = SBStrUtils.__Global.EmptyString;
		certStoragePemData = SBStrUtils.__Global.EmptyString;
		presetPassword = SBStrUtils.__Global.EmptyString;
		certCommonName = SBStrUtils.__Global.EmptyString;
		certKeyId = SBStrUtils.__Global.EmptyString;
		certKeyUsage = SBStrUtils.__Global.EmptyString;
		certFingerprint = SBStrUtils.__Global.EmptyString;
		storeType = SBStrUtils.__Global.EmptyString;
		presetCommonName = SBStrUtils.__Global.EmptyString;
		presetKeyId = SBStrUtils.__Global.EmptyString;
		presetKeyUsage = SBStrUtils.__Global.EmptyString;
		presetFingerprint = SBStrUtils.__Global.EmptyString;
		presetStoreType = SBStrUtils.__Global.EmptyString;
		schemeParams = SBStrUtils.__Global.EmptyString;
		certStorage = null;
		externalCertStorage = null;
		requireDefinedSignCert = false;
		currentRequest = null;
		remoteSigning = false;
		hashAlgorithm = "";
		signParams = "";
		pssParams = "";
		usePss = false;
		fixedPssParams = false;
		schemeParamsValue = "";
	}

	/// <summary>
	/// Passes handlers, server and externalCrypto to sbx200jo.a, then releases both storages before
	/// the base class cleans up.
	/// </summary>
	public override void cj()
	{
		object f = pkcs1Handler;
		sbx200jo.a(ref f);
		pkcs1Handler = (TElDCServerPKCS1RequestSignatureHandler)f;
		f = pskHandler;
		sbx200jo.a(ref f);
		pskHandler = (TElDCServerPSKRequestSignatureHandler)f;
		f = x509SignHandler;
		sbx200jo.a(ref f);
		x509SignHandler = (TElDCX509SignOperationHandler)f;
		f = cmsSignHandler;
		sbx200jo.a(ref f);
		cmsSignHandler = (TElDCCMSSignOperationHandler)f;
		f = server;
		sbx200jo.a(ref f);
		server = (TElDCStandardServer)f;
		f = externalCrypto;
		sbx200jo.a(ref f);
		externalCrypto = (sbx200ab)f;
		CloseCertStorage();
		ReleaseExternalStorage();
		base.cj();
	}

	/// <summary>
	/// e and c hand the shared mi instance to b and a, which pass it on to sbx200t.
	/// </summary>
	public static void e()
	{
		b(sbx200bk.mi.a);
	}

	public static void c()
	{
		a((sbx200t.lj)sbx200bk.mi.a);
	}

	/// <summary>
	/// Processes inputData into outputData. Empty input is reported with ErrorNoInputData. Any
	/// exception, including those from the storage loaders, ends in sbx200ki.a with "Failed to
	/// process the request".
	/// </summary>
	public void cv()
	{
		if (SBStrUtils.__Global.StringIsEmpty(inputData))
		{
			sbx200jo.b(ErrorNoInputData, "No input data");
		}
		try
		{
			string request;
			if (inputEncoding == 2)
			{
				request = SBStrUtils.__Global.StringTrim(SBEncoding.__Global.Base64DecodeString(inputData));
			}
			else
			{
				request = SBStrUtils.__Global.StringTrim(inputData);
			}
			// After trimming, input starting with "{" is treated as JSON and anything else as XML.
			bool isJson = false;
			if (SBStrUtils.__Global.StringStartsWith(request, "{"))
			{
				isJson = true;
			}
			request = sbx200k9.a(request, isJson);
			byte[] bytes = SBStrUtils.__Global.StrToUTF8(request);
			// Signing state from an earlier request is cleared so it cannot leak into this one.
			hashAlgorithm = "";
			signParams = "";
			pssParams = "";
			usePss = false;
			fixedPssParams = false;
			remoteSigning = false;
			x509SignHandler.RemoteSigningMode = false;
			cmsSignHandler.RemoteSigningMode = false;
			MemoryStream requestStream = new MemoryStream();
			MemoryStream responseStream = new MemoryStream();
			try
			{
				requestStream.Write(bytes, 0, (bytes != null) ? bytes.Length : 0);
				requestStream.Position = 0L;
				// BeginProcess uses the detected encoding, but each EndProcess chooses by Mode 4,
				// so a JSON request in Mode 0 gets an XML response.
				if (isJson)
				{
					currentRequest = server.BeginProcess(requestStream, SBDCJSONEnc.__Global.DCJSONEncoding());
				}
				else
				{
					currentRequest = server.BeginProcess(requestStream, SBDCXMLEnc.__Global.DCXMLEncoding());
				}
				// Criteria are reset to the presets before OpenCertStorage, so the location query
				// can still overwrite them.
				certCommonName = SBStrUtils.__Global.EmptyString;
				certKeyUsage = SBStrUtils.__Global.EmptyString;
				certKeyId = SBStrUtils.__Global.EmptyString;
				certFingerprint = SBStrUtils.__Global.EmptyString;
				storeType = SBStrUtils.__Global.EmptyString;
				if (!SBStrUtils.__Global.StringIsEmpty(presetCommonName))
				{
					certCommonName = presetCommonName;
				}
				if (!SBStrUtils.__Global.StringIsEmpty(presetKeyUsage))
				{
					certKeyUsage = presetKeyUsage;
				}
				if (!SBStrUtils.__Global.StringIsEmpty(presetKeyId))
				{
					certKeyId = presetKeyId;
				}
				if (!SBStrUtils.__Global.StringIsEmpty(presetFingerprint))
				{
					certFingerprint = presetFingerprint;
				}
				if (!SBStrUtils.__Global.StringIsEmpty(presetStoreType))
				{
					storeType = presetStoreType;
				}
				// The inner try makes sure the storage is closed on every path after it has been
				// opened.
				OpenCertStorage();
				try
				{
					q();
					ce();
					if (externalCrypto.Mode == 4)
					{
						server.EndProcess(currentRequest, responseStream, SBDCJSONEnc.__Global.DCJSONEncoding());
					}
					else
					{
						server.EndProcess(currentRequest, responseStream, SBDCXMLEnc.__Global.DCXMLEncoding());
					}
					// Either handler reporting no signing certificate counts as a miss.
					bool noCertificate = x509SignHandler.NoSigningCertificate || cmsSignHandler.NoSigningCertificate;
					if (HasPresetCriteria() && noCertificate)
					{
						sbx200jo.b(ErrorOperationFailed, "Signing certificate not found");
					}
					// The first response is dropped and a fresh stream is used for the retry with
					// the owner's criteria.
					if (noCertificate && owner != null)
					{
						object f = responseStream;
						sbx200jo.a(ref f);
						responseStream = (MemoryStream)f;
						responseStream = new MemoryStream();
						string[] commonNameHolder = sbx200jo.p("");
						string[] keyIdHolder = sbx200jo.p("");
						string[] keyUsageHolder = sbx200jo.p("");
						string[] fingerprintHolder = sbx200jo.p("");
						string[] storeTypeHolder = sbx200jo.p("");
						u(commonNameHolder, keyIdHolder, keyUsageHolder, fingerprintHolder, storeTypeHolder);
						certCommonName = sbx200jo.a(commonNameHolder);
						certKeyUsage = sbx200jo.a(keyUsageHolder);
						certKeyId = sbx200jo.a(keyIdHolder);
						certFingerprint = sbx200jo.a(fingerprintHolder);
						storeType = sbx200jo.a(storeTypeHolder);
						q();
						ce();
						if (FindSigningCertificate())
						{
							if (externalCrypto.Mode == 4)
							{
								server.EndProcess(currentRequest, responseStream, SBDCJSONEnc.__Global.DCJSONEncoding());
							}
							else
							{
								server.EndProcess(currentRequest, responseStream, SBDCXMLEnc.__Global.DCXMLEncoding());
							}
							SetOutput(responseStream);
						}
						else
						{
							// Modes 0 and 1 do not allow external signing, so the request fails
							// here.
							if (externalCrypto.Mode == 0 || externalCrypto.Mode == 1)
							{
								sbx200jo.b(ErrorOperationFailed, "Signing certificate not found");
							}
							string text = GetCertSearchInfo();
							string[] resultHolder = sbx200jo.p("");
							r("DC sign", "", text, inputData, resultHolder);
							outputData = sbx200jo.a(resultHolder);
							// An empty answer from r starts the remote pass: signing state is
							// cleared, both handlers switch to remote signing and the request is
							// ended again, with signatures produced through SignExternally.
							if (outputData == null || outputData.Length == 0)
							{
								hashAlgorithm = "";
								signParams = "";
								pssParams = "";
								usePss = false;
								fixedPssParams = false;
								remoteSigning = true;
								x509SignHandler.RemoteSigningMode = true;
								cmsSignHandler.RemoteSigningMode = true;
								cmsSignHandler.RemoteSigningParams.ExternalHashCalculation = externalCrypto.ExternalHashCalculation;
								if (externalCrypto.Mode == 4)
								{
									server.EndProcess(currentRequest, responseStream, SBDCJSONEnc.__Global.DCJSONEncoding());
								}
								else
								{
									server.EndProcess(currentRequest, responseStream, SBDCXMLEnc.__Global.DCXMLEncoding());
								}
								SetOutput(responseStream);
							}
							if (outputData == null || outputData.Length == 0)
							{
								sbx200jo.b(ErrorOperationFailed, "External signing failed");
							}
						}
					}
					else
					{
						// A certificate was found on the first attempt, so that response is kept.
						SetOutput(responseStream);
					}
				}
				finally
				{
					CloseCertStorage();
				}
			}
			finally
			{
				// Streams and the server request are released even when processing fails.
				object f = requestStream;
				sbx200jo.a(ref f);
				requestStream = (MemoryStream)f;
				f = responseStream;
				sbx200jo.a(ref f);
				responseStream = (MemoryStream)f;
				f = currentRequest;
				sbx200jo.a(ref f);
				currentRequest = (TElDCServerRequest)f;
			}
		}
		catch (Exception ex)
		{
			sbx200ki.a(ex, "Failed to process the request");
		}
	}

	/// <summary>
	/// Returns the shared mi descriptor for this type.
	/// </summary>
	public override sbx200t.lj cd()
	{
		return sbx200bk.mi.a;
	}

	public static void b(sbx200t.lj info)
	{
		sbx200t.b(info);
	}

	public static void a(sbx200t.lj info)
	{
		sbx200t.a(info);
	}

	/// <summary>
	/// Single descriptor for sbx200bk: reports the type, creates new instances for an owner and
	/// context, and its cg and ch pass itself to b and a.
	/// </summary>
	public class mi : sbx200kg.li
	{
		/// <summary>
		/// Created once by the static constructor and shared by cb, cc, cd, e and c.
		/// </summary>
		public static readonly mi a;

		static mi()
		{
			a = new mi();
		}

		protected mi()
		{
		}

		public override Type ce()
		{
			return typeof(sbx200bk);
		}

		public override object cf(object ownerObject, object context)
		{
			return new sbx200bk(ownerObject, context);
		}

		public override void cg()
		{
			sbx200bk.b(this);
		}

		public override void ch()
		{
			sbx200bk.a((sbx200t.lj)this);
		}
	}
}
