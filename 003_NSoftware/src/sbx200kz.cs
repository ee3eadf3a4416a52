/*
 * Wraps an XAdES verifier to read, validate and extend an XML signature. It reports signing and
 * archival times, policy, role and production-place details, and the certificates, CRLs and OCSP
 * responses stored in the signature, and it adds timestamps and validation data to move the
 * signature to a higher XAdES form. Most getters read live values from an attached verifier and
 * fall back to cached fields otherwise; b fills that cache and t resets it. v prepares an attached
 * verifier by resetting state, copying settings and subscribing the Handle methods, which turn
 * verifier callbacks into this class's events and search ekl, ekm and ekn before asking handlers.
 * The upgrade method a(int, string, short) chains the timestamp method a(int, string) with y and z
 * in form order, and each step that changes the signature sets signatureUpdated.
 */
using System;

public class sbx200kz : sbx200k2
{
	protected sbx200lg timestampFoundHandler;
	protected sbx200lh timestampValidatedHandler;
	protected sbx200li chainValidatedHandler;
	protected sbx200k3 storeCertificateHandler;
	protected sbx200k4 storeCRLHandler;
	protected sbx200k5 storeOCSPResponseHandler;
	protected sbx200lj retrieveCertificateHandler;
	protected sbx200lk retrieveCRLHandler;
	protected sbx200ll retrieveOCSPResponseHandler;
	protected sbx200k7 timestampNeededHandler;
	/// <summary>
	/// The attached verifier. It is null until a(bool) creates one or a(TElXAdESVerifier) receives
	/// one, and many getters branch on whether it is null.
	/// </summary>
	protected SBXMLAdESIntf.TElXAdESVerifier verifier;
	/// <summary>
	/// True only when a(bool) created the verifier with owned set. cj, w and both attach methods
	/// pass the old verifier through sbx200jo.a only when this flag is true.
	/// </summary>
	protected bool ownsVerifier;
	/// <summary>
	/// Set after a(int, string), y, z or aa changes the signature. Callers can clear it again
	/// through the SignatureUpdated setter.
	/// </summary>
	protected bool signatureUpdated;
	protected sbx200u certificates;
	protected sbx200ac crls;
	protected sbx200ad ocsps;
	/// <summary>
	/// Certificate of the authority behind the timestamp being processed, cloned from the signer
	/// certificate. It is null when no signer certificate was found.
	/// </summary>
	protected sbx200w tsaCertificate;
	/// <summary>
	/// One reusable record, filled for each timestamp in turn. currentTimestamp points at it while
	/// a timestamp is being processed and is null otherwise; the Timestamp property returns
	/// currentTimestamp.
	/// </summary>
	protected sbx200al timestampInfo;
	protected sbx200al currentTimestamp;
	/// <summary>
	/// Passed to the verifier in v, to chain validation in a(certificate, storage) and to the
	/// qualified-info check. The string property converts it through sbx200jo.d and sbx200jo.w.
	/// </summary>
	protected System.DateTime validationMoment;
	/// <summary>
	/// xadesEnabled through lastArchivalTime hold verifier values copied by b. The getters use them
	/// only while no verifier is attached, and then only when xadesEnabled is true.
	/// </summary>
	protected bool xadesEnabled;
	protected short xadesVersion;
	protected short xadesForm;
	/// <summary>
	/// Set when the XAdES version is changed to 4 with no verifier attached. Later timestamp,
	/// validation-data and upgrade calls then call UpgradeToXAdESv141 on the verifier before
	/// changing the signature.
	/// </summary>
	protected bool upgradeToV141;
	protected bool timestamped;
	protected string validatedSigningTime;
	protected string claimedSigningTime;
	protected string lastArchivalTime;
	protected string productionPlace;
	protected string sigPolicyId;
	protected string sigPolicyDescription;
	protected byte[] sigPolicyHash;
	protected string sigPolicyHashAlgorithm;
	protected string sigPolicyUri;
	protected string sigPolicyExplicitText;
	protected int[] sigPolicyNoticeNumbers;
	protected string sigPolicyNoticeOrganization;
	protected string claimedRoleText;
	protected string claimedRolesXml;
	protected SBXMLAdES.TElXMLDataObjectFormatList dataObjectFormats;
	protected SBXMLAdES.TElXMLCommitmentTypeIndicationList commitmentTypeIndications;
	/// <summary>
	/// Flag sets handed to the verifier, which the constructor sets to 63, 63 and 7. Bit 64 of
	/// validationDataRefsDetails also sets the revocation-refs flag in y.
	/// </summary>
	protected short validationDataRefsDetails;
	protected short validationDataValuesDetails;
	protected short timestampValidationDataDetails;
	protected int timestampCanonicalizationMethod;
	/// <summary>
	/// When true, y, z and aa add data from the known certificate, CRL and OCSP stores instead of
	/// the verifier's own collection, and they treat the outcome as valid.
	/// </summary>
	protected bool includeKnownRevocationInfo;
	protected string tspHashAlgorithm;
	protected string tspReqPolicy;
	/// <summary>
	/// Written through cm under the name TimestampResponse, usually by an OnTimestampNeeded
	/// handler. HandleTimestampNeeded clears it before raising the event and reads it afterwards.
	/// </summary>
	protected string timestampResponse;
	/// <summary>
	/// Non-null only inside a(bool, bool) while validation runs. The certificate and timestamp
	/// handlers test it to decide whose validator they configure and whose log they read.
	/// </summary>
	protected SBCertValidator.TElX509CertificateValidator currentValidator;
	protected sbx200lf qualifiedInfo;


	/// <summary>
	/// With a verifier attached this is the verifier's IsEnabled; otherwise it is the cached flag
	/// set by b or by the XAdESEnabled setter.
	/// </summary>
	protected bool GetXAdESEnabled() {
		bool result;
		if (verifier != null)
		{
			result = verifier.IsEnabled;
		}
		else
		{
			result = xadesEnabled;
		}

		return result;
	}

	/// <summary>
	/// Returns 0 whenever XAdES is disabled, with or without a verifier. Otherwise it returns the
	/// verifier's version, or the cached one, converted by sbx200ky.h.
	/// </summary>
	protected int GetXAdESVersion() {
		int result;
		if (verifier != null)
		{
			if (verifier.IsEnabled)
			{
				result = sbx200ky.h(verifier.XAdESVersion);
			}
			else
			{
				result = 0;
			}
		}
		else if (xadesEnabled)
		{
			result = sbx200ky.h(xadesVersion);
		}
		else
		{
			result = 0;
		}

		return result;
	}

	/// <summary>
	/// Only a change to version 4 is accepted. Without a verifier the change is deferred by setting
	/// upgradeToV141, and any other differing value clears a pending flag or is refused as
	/// read-only. With a verifier the upgrade runs at once, and a failure is reported under the
	/// same error code.
	/// </summary>
	protected void SetXAdESVersion(int version) {
		sbx200kz self = this;
		// Assigning the value the property already reports does nothing, so assigning 4 again
		// after an upgrade raises no error.
		if (version == self.XAdESVersion)
		{
			return;
		}

		if (verifier == null)
		{
			if (version == 4)
			{
				upgradeToV141 = true;
				return;
			}

			if (upgradeToV141)
			{
				upgradeToV141 = false;
				return;
			}

			sbx200jo.b(1048580, "The property is read-only");
		}

		// With a verifier attached, 4 is the only value that gets past this check, and the upgrade
		// is not deferred through upgradeToV141.
		if (version != 4)
		{
			sbx200jo.b(1048580, "Invalid XAdES version");
		}

		try
		{
			verifier.UpgradeToXAdESv141();
		}
		catch (System.Exception ex)
		{
			sbx200ki.a(ex, 1048580, "Invalid XAdES version");
		}

	}

	/// <summary>
	/// Same live-or-cached pattern as GetXAdESVersion, using sbx200ky.g for the form. A disabled
	/// verifier or a disabled cache gives 0.
	/// </summary>
	protected int GetXAdESForm() {
		int result;
		if (verifier != null)
		{
			if (verifier.IsEnabled)
			{
				result = sbx200ky.g(verifier.XAdESForm);
			}
			else
			{
				result = 0;
			}
		}
		else if (xadesEnabled)
		{
			result = sbx200ky.g(xadesForm);
		}
		else
		{
			result = 0;
		}

		return result;
	}

	/// <summary>
	/// With an enabled verifier this reports whether the signature holds any timestamp at all.
	/// Otherwise it returns the cached flag, or false when XAdES is disabled.
	/// </summary>
	protected bool GetTimestamped() {
		bool result;
		if (verifier != null)
		{
			if (verifier.IsEnabled)
			{
				// The nested conditionals reduce to one OR. They test the signature, sig-and-refs,
				// refs-only, archive, individual and all data object timestamp counts in that
				// order, and the first positive count yields true. For counts 0, 0, 1, 0, 0, 0 the
				// result is true at the refs-only test; all zero gives false.
				result = !(!(!(!(verifier.SignatureTimestampCount <= 0 ? verifier.SigAndRefsTimestampCount > 0 : true) ? verifier.RefsOnlyTimestampCount > 0 : true) ? verifier.ArchiveTimestampCount > 0 : true) ? verifier.IndividualDataObjectsTimestampCount > 0 : true) ? verifier.AllDataObjectsTimestampCount > 0 : true;
			}
			else
			{
				result = false;
			}
		}
		else if (xadesEnabled)
		{
			// Without a verifier, this is the flag cached by b or set through the Timestamped
			// setter.
			result = timestamped;
		}
		else
		{
			result = false;
		}

		return result;
	}

	/// <summary>
	/// DateTime.MinValue from the verifier means no time and yields an empty string. Otherwise the
	/// time is formatted by sbx200jo.d. A disabled verifier also yields an empty string, without
	/// reading SigningTime.
	/// </summary>
	protected string GetClaimedSigningTime() {
		System.DateTime time;
		string result;
		if (verifier != null)
		{
			bool hasTime;
			if (verifier.IsEnabled)
			{
				time = verifier.SigningTime;
				hasTime = !time.Equals(System.DateTime.MinValue);
			}
			else
			{
				hasTime = false;
			}

			if (hasTime)
			{
				result = sbx200jo.d(verifier.SigningTime);
			}
			else
			{
				result = "";
			}
		}
		else if (xadesEnabled)
		{
			result = claimedSigningTime;
		}
		else
		{
			result = "";
		}
		return result;
	}

	/// <summary>
	/// Same pattern as GetClaimedSigningTime, but it reads CertifiedSigningTime. That is the time
	/// backed by a timestamp rather than the one the signer claims.
	/// </summary>
	protected string GetValidatedSigningTime() {
		System.DateTime time;
		string result;
		if (verifier != null)
		{
			bool hasTime;
			if (verifier.IsEnabled)
			{
				time = verifier.CertifiedSigningTime;
				hasTime = !time.Equals(System.DateTime.MinValue);
			}
			else
			{
				hasTime = false;
			}

			if (hasTime)
			{
				result = sbx200jo.d(verifier.CertifiedSigningTime);
			}
			else
			{
				result = "";
			}
		}
		else if (xadesEnabled)
		{
			result = validatedSigningTime;
		}
		else
		{
			result = "";
		}
		return result;
	}

	/// <summary>
	/// Same pattern again for LastArchivalTime. MinValue or a disabled verifier gives an empty
	/// string, and without a verifier the cached text is returned.
	/// </summary>
	protected string GetLastArchivalTime() {
		System.DateTime time;
		string result;
		if (verifier != null)
		{
			bool hasTime;
			if (verifier.IsEnabled)
			{
				time = verifier.LastArchivalTime;
				hasTime = !time.Equals(System.DateTime.MinValue);
			}
			else
			{
				hasTime = false;
			}

			if (hasTime)
			{
				result = sbx200jo.d(verifier.LastArchivalTime);
			}
			else
			{
				result = "";
			}
		}
		else if (xadesEnabled)
		{
			result = lastArchivalTime;
		}
		else
		{
			result = "";
		}
		return result;
	}

	/// <summary>
	/// Unlike the signing-time getters, this always formats the stored field, whether or not a
	/// moment was ever set.
	/// </summary>
	protected string GetValidationMoment() {
		string result = sbx200jo.d(validationMoment);
		return result;
	}

	/// <summary>
	/// The text is parsed by sbx200jo.w. In v, sbx200jo.e decides whether the verifier gets this
	/// moment or DateTime.MinValue.
	/// </summary>
	protected void SetValidationMoment(string value) {
		validationMoment = sbx200jo.w(value);
	}

	/// <summary>
	/// Builds a comma-separated list from sigPolicyNoticeNumbers. The loop puts a comma before
	/// every number, so the built string starts with one extra comma. The final call then asks for
	/// length minus one characters, starting one past sbx200jo.k(). For {3, 7} with single-digit
	/// text the loop builds four characters, and the call requests three.
	/// </summary>
	protected string GetSigPolicyNoticeNumbers() {
		int index;
		string result = "";
		int[] numbers = sigPolicyNoticeNumbers;
		int count;
		if (numbers != null)
		{
			count = ((System.Array)numbers).Length;
		}
		else
		{
			count = 0;
		}
		// bound and the do-while loop together act as a for loop over 0..count-1. With a null or
		// empty array the body never runs.
		int bound = count - 1;
		index = 0;
		if (index <= bound)
		{
			bound++;
			do
			{
				result = result + "," + sbx200jo.a(sigPolicyNoticeNumbers[index]);
				index++;
			} while (index != bound);
		}

		string current = result;
		int length;
		if (result != null)
		{
			length = current.Length;
		}
		else
		{
			length = 0;
		}
		// Only a non-empty string is trimmed, so an empty array returns the initial empty string
		// unchanged.
		if (length > 0)
		{
			string source = result;
			int start = sbx200jo.k() + 1;
			string text = result;
			int textLength;
			if (result != null)
			{
				textLength = text.Length;
			}
			else
			{
				textLength = 0;
			}
			result = sbx200jo.a(source, start, textLength - 1);
		}

		return result;
	}

	protected void SetSigPolicyHash(byte[] value) {
		sigPolicyHash = sbx200jo.a(value);
	}

	/// <summary>
	/// Empty or unset names, as judged by sbx200jo.y, are stored without checks. Any other name
	/// must pass sbx200kj.e, the same conversion a(int, string) later uses to set the TSP client's
	/// HashAlgorithm, so a name it rejects is refused here rather than at timestamping time.
	/// </summary>
	protected void SetTspHashAlgorithm(string value) {
		if (sbx200jo.y(value))
		{
			tspHashAlgorithm = value;
			return;
		}

		try
		{
			sbx200kj.e(value);
			tspHashAlgorithm = value;
		}
		catch (System.Exception)
		{
			// A rejected name leaves the previous tspHashAlgorithm in place and is reported under
			// error code 1048580.
			sbx200jo.b(1048580, "Unsupported hash algorithm");
		}

	}

	protected void SetTspReqPolicy(string value) {
		tspReqPolicy = value;
	}

	/// <summary>
	/// The three details settings are stored as short flag sets and exchanged as text through
	/// sbx200ky overloads. Each setter passes the current value as the second argument of the
	/// conversion.
	/// </summary>
	protected string GetValidationDataRefsDetails() {
		string result = sbx200ky.c(validationDataRefsDetails);
		return result;
	}

	protected void SetValidationDataRefsDetails(string value) {
		validationDataRefsDetails = sbx200ky.c(value, validationDataRefsDetails);
	}

	protected string GetValidationDataValuesDetails() {
		string result = sbx200ky.b(validationDataValuesDetails);
		return result;
	}

	protected void SetValidationDataValuesDetails(string value) {
		validationDataValuesDetails = sbx200ky.b(value, validationDataValuesDetails);
	}

	protected string GetTimestampValidationDataDetails() {
		string result = sbx200ky.a(timestampValidationDataDetails);
		return result;
	}

	protected void SetTimestampValidationDataDetails(string value) {
		timestampValidationDataDetails = sbx200ky.a(value, timestampValidationDataDetails);
	}

	/// <summary>
	/// validateTimestamp and validateChain arrive as flag arrays the handler may write to.
	/// HandleTimestampValidationStart reads them back after this call.
	/// </summary>
	protected void DoTimestampFound(string issuer, byte[] serialNumber, byte[] keyId, bool certificateFound, bool[] validateTimestamp, bool[] validateChain) {
		if (timestampFoundHandler != null)
		{
			timestampFoundHandler.Invoke(issuer, serialNumber, keyId, certificateFound, validateTimestamp, validateChain);
		}
	}

	/// <summary>
	/// Raised once per checked timestamp, with the numeric results already stored in timestampInfo.
	/// </summary>
	protected void DoTimestampValidated(string issuer, byte[] serialNumber, byte[] keyId, string time, int validationResult, int chainValidationResult, int chainValidationDetails) {
		if (timestampValidatedHandler != null)
		{
			timestampValidatedHandler.Invoke(issuer, serialNumber, keyId, time, validationResult, chainValidationResult, chainValidationDetails);
		}
	}

	/// <summary>
	/// Raised by both chain validation methods, with the same values they store in elh and eli.
	/// </summary>
	protected void DoChainValidated(string subject, int validationResult, int validationDetails) {
		if (chainValidatedHandler != null)
		{
			chainValidatedHandler.Invoke(subject, validationResult, validationDetails);
		}
	}

	/// <summary>
	/// Runs for validators the verifier creates itself. When a(bool, bool) has already installed
	/// currentValidator, that validator was configured up front, so nothing happens here. Otherwise
	/// the validator gets the setup a(bool, bool) uses: sbx200kx.a, registration with elg, and CRL
	/// lookup by name when no distribution point is present.
	/// </summary>
	protected void HandleBeforeCertificateValidate(object sender, SBX509.TElX509Certificate certificate, SBCertValidator.TElX509CertificateValidator validator) {
		sbx200kz self = this;
		if (currentValidator != null)
		{
			return;
		}

		((sbx200kx)self).a(validator);
		elg.a(validator);
		validator.LookupCRLByNameIfDPNotPresent = true;
	}

	/// <summary>
	/// Adds the validator's log to elj, stores the converted validity and reason in elh and eli,
	/// and unregisters the validator from elg. It is skipped while currentValidator is set, because
	/// a(bool, bool) fills those values itself after validation.
	/// </summary>
	protected void HandleAfterCertificateValidate(object sender, SBX509.TElX509Certificate certificate, SBCertValidator.TElX509CertificateValidator validator, SBX509.TSBCertificateValidity validity, int reason) {
		if (currentValidator != null)
		{
			return;
		}

		// The log is appended with += rather than assigned, so logs from several validators in one
		// run accumulate.
		elj += validator.InternalLogger.Log.Text;
		elh = sbx200kj.a(validity);
		eli = sbx200kj.q(reason);
		elg.b(validator);
	}

	/// <summary>
	/// Prepares timestampInfo for the timestamp about to be checked and looks up the TSA
	/// certificate. It then lets OnTimestampFound decide whether the timestamp and its chain are
	/// validated, and retries the certificate lookup once after the handler has run.
	/// </summary>
	protected void HandleTimestampValidationStart(object sender, SBTSPClient.TElClientTSPInfo tspInfo, int timestampType, ref bool validateTimestamp, ref bool validateChain) {
		sbx200kz self = this;
		SBX509.TElX509Certificate signer;
		bool[] timestampFlag, chainFlag;

		// The previous TSA certificate goes through sbx200jo.a and timestampInfo.s() runs before
		// this timestamp is recorded. currentTimestamp then exposes timestampInfo through the
		// Timestamp property.
		object holder = tsaCertificate;
		sbx200jo.a(ref holder);
		tsaCertificate = (sbx200w)holder;
		timestampInfo.s();
		currentTimestamp = timestampInfo;

		if (tspInfo != null)
		{
			// The signer is looked up first in the timestamp itself and then in ekl. A certificate
			// that is found is cloned into a new sbx200w.
			signer = tspInfo.GetSignerCertificate();
			if (signer == null)
			{
				signer = tspInfo.GetSignerCertificate((SBCustomCertStorage.TElCustomCertStorage)ekl);
			}
			if (signer != null)
			{
				tsaCertificate = new sbx200w();
				signer.Clone((SBX509.TElX509Certificate)tsaCertificate.NativeCertificate, false);
			}
			timestampInfo.a(tspInfo);
		}

		timestampInfo.TimestampType = sbx200ky.b(timestampType);

		// The ref flags are wrapped into arrays the handler can write into and copied back
		// afterwards. This is how a handler can switch off timestamp or chain validation.
		timestampFlag = sbx200jo.b(validateTimestamp);
		chainFlag = sbx200jo.b(validateChain);
		if (tspInfo != null)
		{
			self.DoTimestampFound(tspInfo.GetSignerIssuerRDN(), tspInfo.GetSignerSerialNumber(), tspInfo.GetSignerSubjectKeyIdentifier(), tsaCertificate != null, timestampFlag, chainFlag);
		}
		else
		{
			// A null tspInfo still raises the event, with an empty issuer and the values of
			// sbx200jo.h() as serial number and key id.
			self.DoTimestampFound("", sbx200jo.h(), sbx200jo.h(), tsaCertificate != null, timestampFlag, chainFlag);
		}
		validateTimestamp = sbx200jo.a(timestampFlag);
		validateChain = sbx200jo.a(chainFlag);

		// The condition reduces to three tests: no TSA certificate was found, tspInfo is present,
		// and ekl.Count differs from ekd.Count after the handler ran. Only then is cg called and
		// ekl searched again.
		if (!(tsaCertificate == null && tspInfo != null) ? false : !(ekl.Count == ekd.Count))
		{
			self.cg();
			signer = tspInfo.GetSignerCertificate((SBCustomCertStorage.TElCustomCertStorage)ekl);
			if (signer != null)
			{
				tsaCertificate = new sbx200w();
				signer.Clone((SBX509.TElX509Certificate)tsaCertificate.NativeCertificate, false);
			}
		}
	}

	/// <summary>
	/// Maps the outcome to timestampInfo.ValidationResult: 0 when valid, 2 when invalid with
	/// timestamp info present, and 4 when invalid with none. The chain result and details use the
	/// same sbx200kj conversions as elh and eli.
	/// </summary>
	protected void HandleTimestampValidationResult(object sender, SBTSPClient.TElClientTSPInfo tspInfo, int timestampType, bool valid, SBX509.TSBCertificateValidity validity, int reason) {
		sbx200kz self = this;
		if (valid)
		{
			timestampInfo.ValidationResult = 0;
		}
		else if (tspInfo != null)
		{
			timestampInfo.ValidationResult = 2;
		}
		else
		{
			timestampInfo.ValidationResult = 4;
		}

		timestampInfo.ChainValidationResult = sbx200kj.a(validity);
		timestampInfo.ChainValidationDetails = sbx200kj.q(reason);

		// During a(bool, bool) every timestamp shares currentValidator. Its log is copied into
		// this timestamp's record and then reset, so each record holds only the lines written
		// since the previous timestamp.
		if (currentValidator != null)
		{
			timestampInfo.ValidationLog = currentValidator.InternalLogger.Log.Text;
			currentValidator.InternalLogger.Reset();
		}

		if (tspInfo != null)
		{
			self.DoTimestampValidated(tspInfo.GetSignerIssuerRDN(), tspInfo.GetSignerSerialNumber(), tspInfo.GetSignerSubjectKeyIdentifier(), timestampInfo.Time, timestampInfo.ValidationResult, timestampInfo.ChainValidationResult, timestampInfo.ChainValidationDetails);
		}
		else
		{
			self.DoTimestampValidated("", sbx200jo.h(), sbx200jo.h(), timestampInfo.Time, timestampInfo.ValidationResult, timestampInfo.ChainValidationResult, timestampInfo.ChainValidationDetails);
		}
	}

	/// <summary>
	/// Passes the certificate bytes and a URI list to OnStoreCertificate. uris becomes an array
	/// through sbx200jo.p, which the handler may change, and is written back through sbx200jo.a so
	/// the changes reach the verifier. A null certificate returns at once and leaves uris
	/// unchanged.
	/// </summary>
	protected void HandleStoreCertificate(object sender, SBX509.TElX509Certificate certificate, ref string uris) {
		if (certificate == null)
		{
			return;
		}
		string[] uriList;

		byte[] data = certificate.CertificateBinary;

		uriList = sbx200jo.p(uris);
		if (storeCertificateHandler != null)
		{
			storeCertificateHandler.Invoke(data, uriList);
		}

		uris = sbx200jo.a(uriList);
	}

	/// <summary>
	/// Same flow for CRLs, with the bytes taken from SaveToBuffer; a null CRL leaves uris
	/// unchanged.
	/// </summary>
	protected void HandleStoreCRL(object sender, SBCRL.TElAbstractCRL crl, ref string uris) {
		if (crl == null)
		{
			return;
		}
		string[] uriList;

		byte[] data = crl.SaveToBuffer();

		uriList = sbx200jo.p(uris);
		if (storeCRLHandler != null)
		{
			storeCRLHandler.Invoke(data, uriList);
		}

		uris = sbx200jo.a(uriList);
	}

	/// <summary>
	/// Same flow for OCSP responses; a null response returns before any encoding.
	/// </summary>
	protected void HandleStoreOCSPResponse(object sender, SBOCSPClient.TElOCSPResponse response, ref string uris) {
		string[] uriList;

		byte[] data = null;

		if (response == null)
		{
			return;
		}

		int size = 0;
		// Save is called twice, each call followed by SetLength. The first pass starts from a null
		// buffer and a size of zero, and the buffer is then sized from the size that pass reports.
		// The second pass writes into that buffer, and the last SetLength trims it to the size
		// reported then.
		response.Save(ref data, 0, ref size);
		SBUtils.__Global.SetLength(ref data, size);
		response.Save(ref data, 0, ref size);
		SBUtils.__Global.SetLength(ref data, size);

		uriList = sbx200jo.p(uris);

		if (storeOCSPResponseHandler != null)
		{
			storeOCSPResponseHandler.Invoke(data, uriList);
		}

		uris = sbx200jo.a(uriList);
	}

	/// <summary>
	/// Resolves a certificate reference, first from ekl. If no certificate there matches,
	/// OnRetrieveCertificate is raised with the URI, and when ekd and ekl then differ in count, cg
	/// is called and ekl is searched again. certificate stays null if nothing matches, and handled
	/// is left false on every path.
	/// </summary>
	protected void HandleRetrieveCertificate(object sender, string uri, SBXMLAdES.TElXMLCertID certId, ref SBX509.TElX509Certificate certificate, ref bool handled) {
		sbx200kz self = this;
		certificate = null;
		handled = false;

		int index;
		int bound = ekl.Count - 1;
		index = 0;
		if (index <= bound)
		{
			bound++;
			do
			{
				// The first certificate that matches wins, so with duplicates in ekl the earlier
				// one is returned.
				if (certId.IsMatch(ekl[index]))
				{
					certificate = ekl[index];
					return;
				}
				index++;
			} while (index != bound);
		}

		if (retrieveCertificateHandler != null)
		{
			retrieveCertificateHandler.Invoke(uri);
		}

		if (ekd.Count == ekl.Count)
		{
			return;
		}

		self.cg();

		bound = ekl.Count - 1;
		index = 0;
		if (index <= bound)
		{
			bound++;
			do
			{
				if (certId.IsMatch(ekl[index]))
				{
					certificate = ekl[index];
					return;
				}
				index++;
			} while (index != bound);
		}
	}

	/// <summary>
	/// Same two-pass lookup as HandleRetrieveCertificate, for version 2 certificate ids. Both raise
	/// the same OnRetrieveCertificate event.
	/// </summary>
	protected void HandleRetrieveCertificateV2(object sender, string uri, SBXMLAdES.TElXMLCertIDV2 certId, ref SBX509.TElX509Certificate certificate, ref bool handled) {
		sbx200kz self = this;
		certificate = null;
		handled = false;

		int index;
		int bound = ekl.Count - 1;
		index = 0;
		if (index <= bound)
		{
			bound++;
			do
			{
				if (certId.IsMatch(ekl[index]))
				{
					certificate = ekl[index];
					return;
				}
				index++;
			} while (index != bound);
		}

		if (retrieveCertificateHandler != null)
		{
			retrieveCertificateHandler.Invoke(uri);
		}

		if (ekd.Count == ekl.Count)
		{
			return;
		}

		self.cg();

		bound = ekl.Count - 1;
		index = 0;
		if (index <= bound)
		{
			bound++;
			do
			{
				if (certId.IsMatch(ekl[index]))
				{
					certificate = ekl[index];
					return;
				}
				index++;
			} while (index != bound);
		}
	}

	/// <summary>
	/// Same two-pass lookup for CRLs. It searches ekm, compares ekf with ekm before calling ch, and
	/// raises OnRetrieveCRL.
	/// </summary>
	protected void HandleRetrieveCRL(object sender, string uri, SBXMLAdES.TElXMLCRLRef crlRef, ref SBCRL.TElAbstractCRL crl, ref bool handled) {
		sbx200kz self = this;

		crl = null;
		handled = false;

		int index;
		int bound = ekm.Count - 1;
		index = 0;
		if (index <= bound)
		{
			bound++;
			do
			{
				if (crlRef.IsMatch(ekm[index]))
				{
					crl = ekm[index];
					return;
				}
				index++;
			} while (index != bound);
		}

		if (retrieveCRLHandler != null)
		{
			retrieveCRLHandler.Invoke(uri);
		}

		if (ekf.Count == ekm.Count)
		{
			return;
		}

		self.ch();

		bound = ekm.Count - 1;
		index = 0;
		if (index <= bound)
		{
			bound++;
			do
			{
				if (crlRef.IsMatch(ekm[index]))
				{
					crl = ekm[index];
					return;
				}
				index++;
			} while (index != bound);
		}
	}

	/// <summary>
	/// Same two-pass lookup for OCSP responses. It searches ekn, compares ekh with ekn before
	/// calling ci, and raises OnRetrieveOCSPResponse.
	/// </summary>
	protected void HandleRetrieveOCSPResponse(object sender, string uri, SBXMLAdES.TElXMLOCSPRef ocspRef, ref SBOCSPClient.TElOCSPResponse response, ref bool handled) {
		sbx200kz self = this;

		response = null;
		handled = false;

		int index;
		int bound = ekn.Count - 1;
		index = 0;
		if (index <= bound)
		{
			bound++;
			do
			{
				if (ocspRef.IsMatch(ekn[index]))
				{
					response = ekn[index];
					return;
				}
				index++;
			} while (index != bound);
		}

		if (retrieveOCSPResponseHandler != null)
		{
			retrieveOCSPResponseHandler.Invoke(uri);
		}

		if (ekh.Count == ekn.Count)
		{
			return;
		}

		self.ci();

		bound = ekn.Count - 1;
		index = 0;
		if (index <= bound)
		{
			bound++;
			do
			{
				if (ocspRef.IsMatch(ekn[index]))
				{
					response = ekn[index];
					return;
				}
				index++;
			} while (index != bound);
		}
	}

	protected void HandleTimestampNeeded(object sender, System.IO.Stream request, System.IO.Stream response, ref bool success) {
		byte[] requestData = null;

		success = false;
		// The buffer is sized to the whole request, the stream is rewound to position 0, and a
		// single Read call fills the buffer.
		SBUtils.__Global.SetLength(ref requestData, (int)request.Length);
		request.Position = 0L;
		System.IO.Stream source = request;
		byte[] readBuffer = requestData;
		int readOffset = 0;
		byte[] readData = requestData;
		int readCount;
		if (readData != null)
		{
			readCount = ((System.Array)readData).Length;
		}
		else
		{
			readCount = 0;
		}
		source.Read(readBuffer, readOffset, readCount);

		byte[] encodeBuffer = requestData;
		int encodeOffset = 0;
		byte[] encodeData = requestData;
		int encodeCount;
		if (encodeData != null)
		{
			encodeCount = ((System.Array)encodeData).Length;
		}
		else
		{
			encodeCount = 0;
		}
		byte[] responseData;
		// The handler receives the request bytes as the text produced by sbx200jo.b.
		string encodedRequest = sbx200jo.b(encodeBuffer, encodeOffset, encodeCount);
		// Cleared before raising the event, so a response left over from an earlier request is
		// never sent for this one.
		timestampResponse = "";
		if (timestampNeededHandler != null)
		{
			timestampNeededHandler.Invoke(this, encodedRequest);
		}

		// The handler answers by setting timestampResponse through cm under the name
		// TimestampResponse. An empty or null value leaves success false.
		string encodedResponse = timestampResponse;
		int responseLength;
		if (encodedResponse != null)
		{
			responseLength = encodedResponse.Length;
		}
		else
		{
			responseLength = 0;
		}
		if (responseLength > 0)
		{
			// Any exception from sbx200jo.e or from writing the stream is caught and ignored, and
			// success stays false.
			try
			{
				responseData = sbx200jo.e(timestampResponse);
				System.IO.Stream target = response;
				byte[] writeBuffer = responseData;
				int writeOffset = 0;
				byte[] writeData = responseData;
				int writeCount;
				if (responseData != null)
				{
					writeCount = ((System.Array)writeData).Length;
				}
				else
				{
					writeCount = 0;
				}
				target.Write(writeBuffer, writeOffset, writeCount);
				success = true;
			}
			catch (System.Exception)
			{
			}
		}
	}


	/// <summary>
	/// Starts with no verifier attached and with empty collections and strings. The XAdES cache
	/// values equal those t restores, validationMoment starts from sbx200jo.g(), and the details
	/// flags start at 63, 63 and 7.
	/// </summary>
	public sbx200kz()
	{
		verifier = null;
		ownsVerifier = false;
		signatureUpdated = false;
		certificates = new sbx200u();
		crls = new sbx200ac();
		ocsps = new sbx200ad();
		tsaCertificate = null;
		timestampInfo = new sbx200al();
		currentTimestamp = null;
		validationMoment = sbx200jo.g();
		currentValidator = null;
		xadesEnabled = false;
		xadesVersion = 3;
		xadesForm = 2;
		upgradeToV141 = false;
		timestamped = false;
		validatedSigningTime = "";
		claimedSigningTime = "";
		lastArchivalTime = "";
		tspHashAlgorithm = "";
		tspReqPolicy = "";
		productionPlace = "";
		sigPolicyId = "";
		sigPolicyDescription = "";
		sigPolicyHash = sbx200jo.h();
		sigPolicyHashAlgorithm = "";
		sigPolicyUri = "";
		sigPolicyExplicitText = "";
		sigPolicyNoticeNumbers = new int[0];
		claimedRoleText = "";
		claimedRolesXml = "";
		dataObjectFormats = new SBXMLAdES.TElXMLDataObjectFormatList();
		commitmentTypeIndications = new SBXMLAdES.TElXMLCommitmentTypeIndicationList();
		validationDataRefsDetails = 63;
		validationDataValuesDetails = 63;
		timestampValidationDataDetails = 7;
		timestampCanonicalizationMethod = 1;
		includeKnownRevocationInfo = false;
		qualifiedInfo = new sbx200lf();
	}

	/// <summary>
	/// Teardown override. The verifier passes through sbx200jo.a only if owned, but the reference
	/// is dropped in every case. The lists, stores, TSA certificate, timestampInfo and
	/// qualifiedInfo then each pass through sbx200jo.a, and base.cj runs last.
	/// </summary>
	public override void cj() {
		object holder;
		if (ownsVerifier)
		{
			holder = verifier;
			sbx200jo.a(ref holder);
			verifier = (SBXMLAdESIntf.TElXAdESVerifier)holder;
		}
		verifier = null;

		holder = dataObjectFormats;
		sbx200jo.a(ref holder);
		dataObjectFormats = (SBXMLAdES.TElXMLDataObjectFormatList)holder;
		holder = commitmentTypeIndications;
		sbx200jo.a(ref holder);
		commitmentTypeIndications = (SBXMLAdES.TElXMLCommitmentTypeIndicationList)holder;
		holder = certificates;
		sbx200jo.a(ref holder);
		certificates = (sbx200u)holder;
		holder = crls;
		sbx200jo.a(ref holder);
		crls = (sbx200ac)holder;
		holder = ocsps;
		sbx200jo.a(ref holder);
		ocsps = (sbx200ad)holder;
		holder = tsaCertificate;
		sbx200jo.a(ref holder);
		tsaCertificate = (sbx200w)holder;
		holder = timestampInfo;
		sbx200jo.a(ref holder);
		timestampInfo = (sbx200al)holder;
		currentTimestamp = null;

		currentValidator = null;

		holder = qualifiedInfo;
		sbx200jo.a(ref holder);
		qualifiedInfo = (sbx200lf)holder;

		base.cj();
	}

	/// <summary>
	/// Reports whether name is a setting known here or in the base class. This includes
	/// data-object-format, commitment-type and qualified-info names accepted by sbx200ky.d,
	/// sbx200ky.c and sbx200qn.a. cm has no branch for ProductionPlace, the SigPolicy names or the
	/// ClaimedRole names, so writes to those go to base.cm.
	/// </summary>
	public override bool ck(string name) {
		bool result = base.ck(name)
			|| SBStrUtils.__Global.StringEquals(name, "ValidationDataRefsDetails", true)
			|| SBStrUtils.__Global.StringEquals(name, "ValidationDataValuesDetails", true)
			|| SBStrUtils.__Global.StringEquals(name, "TimestampValidationDataDetails", true)
			|| SBStrUtils.__Global.StringEquals(name, "TimestampCanonicalizationMethod", true)
			|| SBStrUtils.__Global.StringEquals(name, "UseDefaultTSLs", true)
			|| SBStrUtils.__Global.StringEquals(name, "CustomTSLs", true)
			|| SBStrUtils.__Global.StringEquals(name, "TspHashAlgorithm", true)
			|| SBStrUtils.__Global.StringEquals(name, "TspReqPolicy", true)
			|| SBStrUtils.__Global.StringEquals(name, "TimestampResponse", true)
			|| SBStrUtils.__Global.StringEquals(name, "IncludeKnownRevocationInfoToSignature", true)
			|| SBStrUtils.__Global.StringEquals(name, "ProductionPlace", true)
			|| SBStrUtils.__Global.StringEquals(name, "SigPolicyID", true)
			|| SBStrUtils.__Global.StringEquals(name, "SigPolicyDescription", true)
			|| SBStrUtils.__Global.StringEquals(name, "SigPolicyHash", true)
			|| SBStrUtils.__Global.StringEquals(name, "SigPolicyHashAlgorithm", true)
			|| SBStrUtils.__Global.StringEquals(name, "SigPolicyURI", true)
			|| SBStrUtils.__Global.StringEquals(name, "SigPolicyExplicitText", true)
			|| SBStrUtils.__Global.StringEquals(name, "SigPolicyNoticeNumbers", true)
			|| SBStrUtils.__Global.StringEquals(name, "SigPolicyNoticeOrganization", true)
			|| SBStrUtils.__Global.StringEquals(name, "ClaimedRoleText", true)
			|| SBStrUtils.__Global.StringEquals(name, "ClaimedRolesXML", true)
			|| sbx200ky.d(name)
			|| sbx200ky.c(name)
			|| sbx200qn.a(name);
		return result;
	}

	/// <summary>
	/// Returns a setting as text. Each value goes through the overload of sbx200t.lj.akm.a that
	/// fits its type. Qualified-info names are answered by QualifiedInfo.b directly,
	/// TimestampResponse reads the raw field, and unknown names go to base.cl.
	/// </summary>
	public override string cl(string name) {
		sbx200kz self = this;
		string result;
		if (SBStrUtils.__Global.StringEquals(name, "ProductionPlace", true))
		{
			result = sbx200t.lj.akm.a(self.ProductionPlace);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyID", true))
		{
			result = sbx200t.lj.akm.a(self.SigPolicyID);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyDescription", true))
		{
			result = sbx200t.lj.akm.a(self.SigPolicyDescription);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyHash", true))
		{
			result = sbx200t.lj.akm.a(self.SigPolicyHash);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyHashAlgorithm", true))
		{
			result = sbx200t.lj.akm.a(self.SigPolicyHashAlgorithm);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyURI", true))
		{
			result = sbx200t.lj.akm.a(self.SigPolicyURI);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyExplicitText", true))
		{
			result = sbx200t.lj.akm.a(self.SigPolicyExplicitText);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyNoticeNumbers", true))
		{
			result = sbx200t.lj.akm.a(self.SigPolicyNoticeNumbersIntArr);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyNoticeOrganization", true))
		{
			result = sbx200t.lj.akm.a(self.SigPolicyNoticeOrganization);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "ClaimedRoleText", true))
		{
			result = sbx200t.lj.akm.a(self.ClaimedRoleText);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "ClaimedRolesXML", true))
		{
			result = sbx200t.lj.akm.a(self.ClaimedRolesXML);
		}
		else if (sbx200ky.d(name))
		{
			result = sbx200t.lj.akm.a(sbx200ky.a(self.DataObjectFormats, name));
		}
		else if (sbx200ky.c(name))
		{
			result = sbx200t.lj.akm.a(sbx200ky.a(self.CommitmentTypeIndications, name));
		}
		else if (SBStrUtils.__Global.StringEquals(name, "ValidationDataRefsDetails", true))
		{
			result = sbx200t.lj.akm.a(self.ValidationDataRefsDetails);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "ValidationDataValuesDetails", true))
		{
			result = sbx200t.lj.akm.a(self.ValidationDataValuesDetails);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "TimestampValidationDataDetails", true))
		{
			result = sbx200t.lj.akm.a(self.TimestampValidationDataDetails);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "TimestampCanonicalizationMethod", true))
		{
			result = sbx200t.lj.akm.a((long)self.TimestampCanonicalizationMethod);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "UseDefaultTSLs", true))
		{
			result = sbx200t.lj.akm.a(self.QualifiedInfo.UseDefaultTSLs);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "CustomTSLs", true))
		{
			result = sbx200t.lj.akm.a(self.QualifiedInfo.CustomTSLs);
		}
		else if (sbx200qn.a(name))
		{
			result = self.QualifiedInfo.b(name);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "TspHashAlgorithm", true))
		{
			result = sbx200t.lj.akm.a(self.TspHashAlgorithm);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "TspReqPolicy", true))
		{
			result = sbx200t.lj.akm.a(self.TspReqPolicy);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "TimestampResponse", true))
		{
			result = sbx200t.lj.akm.a(timestampResponse);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "IncludeKnownRevocationInfoToSignature", true))
		{
			result = sbx200t.lj.akm.a(self.IncludeKnownRevocationInfoToSignature);
		}
		else
		{
			result = base.cl(name);
		}

		return result;
	}

	/// <summary>
	/// Writes the settings that are writable here and passes every other name to base.cm.
	/// TimestampCanonicalizationMethod and IncludeKnownRevocationInfoToSignature pass their current
	/// values as the second argument of the conversion, and UseDefaultTSLs passes true.
	/// </summary>
	public override void cm(string name, string value) {
		sbx200kz self = this;

		if (SBStrUtils.__Global.StringEquals(name, "ValidationDataRefsDetails", true))
		{
			self.ValidationDataRefsDetails = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "ValidationDataValuesDetails", true))
		{
			self.ValidationDataValuesDetails = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "TimestampValidationDataDetails", true))
		{
			self.TimestampValidationDataDetails = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "TimestampCanonicalizationMethod", true))
		{
			self.TimestampCanonicalizationMethod = sbx200t.lj.akm.a(value, self.TimestampCanonicalizationMethod);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "UseDefaultTSLs", true))
		{
			self.QualifiedInfo.UseDefaultTSLs = sbx200t.lj.akm.a(value, true);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "CustomTSLs", true))
		{
			self.QualifiedInfo.CustomTSLs = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "TspHashAlgorithm", true))
		{
			self.TspHashAlgorithm = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "TspReqPolicy", true))
		{
			self.TspReqPolicy = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "TimestampResponse", true))
		{
			// This branch is how an OnTimestampNeeded handler supplies the response that
			// HandleTimestampNeeded writes to the stream.
			timestampResponse = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "IncludeKnownRevocationInfoToSignature", true))
		{
			self.IncludeKnownRevocationInfoToSignature = sbx200t.lj.akm.a(value, self.IncludeKnownRevocationInfoToSignature);
		}
		else
		{
			base.cm(name, value);
		}
	}

	/// <summary>
	/// Clears everything x fills from a signature: the extracted certificates, CRLs and OCSP
	/// responses, and the policy, role and data-object details. sigPolicyNoticeOrganization keeps
	/// its value.
	/// </summary>
	public void s() {
		certificates.Clear();
		crls.Clear();
		ocsps.Clear();

		productionPlace = "";
		sigPolicyId = "";
		sigPolicyDescription = "";
		sigPolicyHash = sbx200jo.h();
		sigPolicyHashAlgorithm = "";
		sigPolicyUri = "";
		sigPolicyExplicitText = "";
		sigPolicyNoticeNumbers = new int[0];
		claimedRoleText = "";
		claimedRolesXml = "";
		dataObjectFormats.Clear();
		commitmentTypeIndications.Clear();
	}

	/// <summary>
	/// Restores the cached XAdES values to the constructor defaults. b calls it unless asked to
	/// keep the existing values.
	/// </summary>
	public void t() {
		xadesEnabled = false;
		xadesVersion = 3;
		xadesForm = 2;
		timestamped = false;
		validatedSigningTime = "";
		claimedSigningTime = "";
		lastArchivalTime = "";
	}

	/// <summary>
	/// Drops per-timestamp state. The TSA certificate goes through sbx200jo.a, timestampInfo.s()
	/// runs, and Timestamp returns null until the next timestamp is processed.
	/// </summary>
	public void u() {
		object holder = tsaCertificate;
		sbx200jo.a(ref holder);
		tsaCertificate = (sbx200w)holder;
		timestampInfo.s();
		currentTimestamp = null;
	}

	/// <summary>
	/// Creates a fresh verifier and returns it. An existing verifier passes through sbx200jo.a
	/// first, but only if it was owned. owned just records whether cj, w or a later attach should
	/// do the same to the new one; v is not called here.
	/// </summary>
	public SBXMLAdESIntf.TElXAdESVerifier a(bool owned) {
		object holder;
		if (ownsVerifier)
		{
			holder = verifier;
			sbx200jo.a(ref holder);
			verifier = (SBXMLAdESIntf.TElXAdESVerifier)holder;
		}
		ownsVerifier = owned;

		verifier = new SBXMLAdESIntf.TElXAdESVerifier((SBBaseClasses.Component)null);

		SBXMLAdESIntf.TElXAdESVerifier result = verifier;
		return result;
	}

	/// <summary>
	/// Prepares the attached verifier. It resets extracted, cached, base, timestamp and
	/// qualified-info state, copies the validation moment and the offline, grace-period,
	/// complete-chain and ignore-errors settings, and subscribes every Handle method to the
	/// verifier's events. It needs a non-null verifier.
	/// </summary>
	public void v() {
		sbx200kz self = this;
		self.s();
		self.t();
		self.ce();
		self.u();
		qualifiedInfo.e();

		// Depending on sbx200jo.e(validationMoment), the verifier receives either
		// DateTime.MinValue or the stored moment.
		if (sbx200jo.e(validationMoment))
		{
			verifier.ValidationMoment = System.DateTime.MinValue;
		}
		else
		{
			verifier.ValidationMoment = validationMoment;
		}
		verifier.OfflineMode = ekq;
		verifier.GracePeriod = eko;
		verifier.ForceCompleteChainValidation = ekr;
		verifier.IgnoreChainValidationErrors = ekt;

		// Every verifier callback is routed to a Handle method here. The subscriptions are added
		// each time v runs.
		verifier.OnBeforeCertificateValidate += new SBXMLAdESIntf.TSBXAdESBeforeCertificateValidateEvent(HandleBeforeCertificateValidate);
		verifier.OnAfterCertificateValidate += new SBXMLAdESIntf.TSBXAdESAfterCertificateValidateEvent(HandleAfterCertificateValidate);
		verifier.OnTimestampValidationStart += new SBXMLAdESIntf.TSBXAdESTimestampValidationStartEvent(HandleTimestampValidationStart);
		verifier.OnTimestampValidationResult += new SBXMLAdESIntf.TSBXAdESTimestampValidationResultEvent(HandleTimestampValidationResult);
		verifier.OnStoreCertificate += new SBXMLAdESIntf.TSBXAdESStoreCertificateEvent(HandleStoreCertificate);
		verifier.OnStoreCRL += new SBXMLAdESIntf.TSBXAdESStoreCRLEvent(HandleStoreCRL);
		verifier.OnStoreOCSPResponse += new SBXMLAdESIntf.TSBXAdESStoreOCSPResponseEvent(HandleStoreOCSPResponse);
		verifier.OnRetrieveCertificate += new SBXMLAdESIntf.TSBXAdESRetrieveCertificateEvent(HandleRetrieveCertificate);
		verifier.OnRetrieveCertificateV2 += new SBXMLAdESIntf.TSBXAdESRetrieveCertificateV2Event(HandleRetrieveCertificateV2);
		verifier.OnRetrieveCRL += new SBXMLAdESIntf.TSBXAdESRetrieveCRLEvent(HandleRetrieveCRL);
		verifier.OnRetrieveOCSPResponse += new SBXMLAdESIntf.TSBXAdESRetrieveOCSPResponseEvent(HandleRetrieveOCSPResponse);
	}

	/// <summary>
	/// Attaches a verifier supplied by the caller, which is never owned, and prepares it through v.
	/// An owned previous verifier passes through sbx200jo.a first.
	/// </summary>
	public void a(SBXMLAdESIntf.TElXAdESVerifier newVerifier) {
		sbx200kz self = this;
		if (ownsVerifier)
		{
			object holder = verifier;
			sbx200jo.a(ref holder);
			verifier = (SBXMLAdESIntf.TElXAdESVerifier)holder;
		}
		ownsVerifier = false;
		verifier = newVerifier;

		self.v();
	}

	/// <summary>
	/// Detaches the verifier. An owned one passes through sbx200jo.a first. Afterwards the getters
	/// fall back to the values b cached.
	/// </summary>
	public void w() {
		if (ownsVerifier)
		{
			object holder = verifier;
			sbx200jo.a(ref holder);
			verifier = (SBXMLAdESIntf.TElXAdESVerifier)holder;
		}

		verifier = null;
		ownsVerifier = false;
	}

	/// <summary>
	/// Validates the signature and returns true only for xsvValid. A missing or disabled verifier
	/// returns false without validating. When timestamps or chains are checked, a validator is
	/// built for the whole run, and its result, details and log end up in elh, eli and elj before
	/// OnChainValidated is raised.
	/// </summary>
	public bool a(bool validateTimestamps, bool validateChains) {
		sbx200kz self = this;

		SBX509.TElX509Certificate signer;
		SBXMLAdESIntf.TSBXAdESValidity validity;
		int details = 0;
		bool isValid;

		if (verifier != null ? !verifier.IsEnabled : true)
		{
			isValid = false;
			return isValid;
		}

		// When neither timestamps nor chains are requested, the verifier validates without a
		// validator and no chain event is raised. elh, eli and elj keep their earlier values.
		if (validateTimestamps ? false : !validateChains)
		{
			validity = verifier.Validate((SBX509.TElX509Certificate)null, validateTimestamps, validateChains, ref details);
			isValid = validity == SBXMLAdESIntf.TSBXAdESValidity.xsvValid;
			return isValid;
		}

		// From here on currentValidator is set. The before/after certificate handlers return
		// early, and HandleTimestampValidationResult copies and resets this validator's log for
		// each timestamp.
		currentValidator = new SBCertValidator.TElX509CertificateValidator();
		try
		{
			elg.a(currentValidator);
			((sbx200kx)self).a(currentValidator);
			currentValidator.LookupCRLByNameIfDPNotPresent = true;
			verifier.CertificateValidator = currentValidator;

			validity = verifier.Validate((SBX509.TElX509Certificate)null, validateTimestamps, validateChains, ref details);
			isValid = validity == SBXMLAdESIntf.TSBXAdESValidity.xsvValid;
			elh = sbx200kj.a(verifier.LastCertificateValidity);
			eli = sbx200kj.q(verifier.LastCertificateValidityReason);
			elj = currentValidator.InternalLogger.Log.Text;

			// The subject of the signer certificate, or an empty string when there is none, names
			// the chain in OnChainValidated.
			signer = verifier.GetSignerCertificate();
			if (signer != null)
			{
				self.DoChainValidated(signer.SubjectRDN.SaveToDNString(), elh, eli);
			}
			else
			{
				self.DoChainValidated("", elh, eli);
			}
		}
		finally
		{
			// Runs even when Validate throws. The validator is detached from the verifier,
			// unregistered from elg and passed through sbx200jo.a.
			verifier.CertificateValidator = null;
			elg.b(currentValidator);
			object holder = currentValidator;
			sbx200jo.a(ref holder);
			currentValidator = (SBCertValidator.TElX509CertificateValidator)holder;
		}
		return isValid;
	}

	/// <summary>
	/// Validates one certificate's chain against storage at validationMoment, with ekr as the
	/// complete-chain flag that v also copies to the verifier. It then raises OnChainValidated. A
	/// null certificate raises the event with an empty subject and the previous elh and eli,
	/// without validating.
	/// </summary>
	public void a(SBX509.TElX509Certificate certificate, SBCustomCertStorage.TElCustomCertStorage storage) {
		sbx200kz self = this;

		SBCertValidator.TElX509CertificateValidator validator;
		SBX509.TSBCertificateValidity validity;
		int reason;
		SBX509.TSBCertificateValidity defaultValidity; defaultValidity = default(SBX509.TSBCertificateValidity);
		validity = defaultValidity;
		reason = 0;

		if (certificate == null)
		{
			self.DoChainValidated("", elh, eli);
			return;
		}

		validator = new SBCertValidator.TElX509CertificateValidator();
		try
		{
			elg.a(validator);
			((sbx200kx)self).a(validator);
			validator.LookupCRLByNameIfDPNotPresent = true;

			validator.Validate(certificate, storage, ekr, validationMoment, ref validity, ref reason);
			elh = sbx200kj.a(validity);
			eli = sbx200kj.q(reason);
			elj = validator.InternalLogger.Log.Text;

			self.DoChainValidated(certificate.SubjectRDN.SaveToDNString(), elh, eli);
		}
		finally
		{
			elg.b(validator);
			object holder = validator;
			sbx200jo.a(ref holder);
			validator = (SBCertValidator.TElX509CertificateValidator)holder;
		}
	}

	/// <summary>
	/// Fills the extracted collections and the policy, role, place and data-object fields from the
	/// verifier, after s() clears them. A missing or disabled verifier leaves everything cleared.
	/// Certificates, CRLs and OCSP responses pass through temporary memory stores that go through
	/// sbx200jo.a once they have been copied.
	/// </summary>
	public void x() {
		sbx200kz self = this;

		self.s();

		if (verifier != null ? !verifier.IsEnabled : true)
		{
			return;
		}

		SBCustomCertStorage.TElCustomCertStorage certStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.Component)null);
		SBCRLStorage.TElMemoryCRLStorage crlStorage = new SBCRLStorage.TElMemoryCRLStorage();
		SBOCSPStorage.TElOCSPResponseStorage ocspStorage = new SBOCSPStorage.TElOCSPResponseStorage();
		SBXMLAdES.TElXMLSigPolicyQualifier qualifier;
		int index;

		try
		{
			verifier.ExtractAllCertificates(certStorage);
			sbx200kk.a(certStorage, certificates, true);
			verifier.ExtractAllCRLs(crlStorage);
			sbx200kk.a((SBCRLStorage.TElCustomCRLStorage)crlStorage, crls, true);
			verifier.ExtractAllOCSPResponses(ocspStorage);
			sbx200kk.a(ocspStorage, ocsps, true);
		}
		finally
		{
			object holder = certStorage;
			sbx200jo.a(ref holder);
			certStorage = (SBCustomCertStorage.TElCustomCertStorage)holder;
			holder = crlStorage;
			sbx200jo.a(ref holder);
			crlStorage = (SBCRLStorage.TElMemoryCRLStorage)holder;
			holder = ocspStorage;
			sbx200jo.a(ref holder);
			ocspStorage = (SBOCSPStorage.TElOCSPResponseStorage)holder;
		}

		// Bit 2 of Included selects the first production-place form and bit 8 the V2 form; when
		// both are set, the first wins. With neither, productionPlace stays empty from s().
		if ((verifier.Included & 2) != 0)
		{
			productionPlace = verifier.ProductionPlace.SaveToDNString();
		}
		else if ((verifier.Included & 8) != 0)
		{
			productionPlace = verifier.ProductionPlaceV2.SaveToDNString();
		}

		if (verifier.PolicyId != null)
		{
			sigPolicyId = verifier.PolicyId.SigPolicyId.Identifier;
			sigPolicyDescription = verifier.PolicyId.SigPolicyId.Description;
			sigPolicyHash = verifier.PolicyId.SigPolicyHash.DigestValue;

			// The digest URI is turned into an algorithm name. An unrecognised URI makes the
			// conversion throw, and the URI itself is stored as the algorithm name instead.
			if (!SBStrUtils.__Global.StringIsEmpty(verifier.PolicyId.SigPolicyHash.DigestMethod))
			{
				try
				{
					sigPolicyHashAlgorithm = sbx200kj.d(SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.URIToDigestMethod(verifier.PolicyId.SigPolicyHash.DigestMethod)));
				}
				catch (System.Exception)
				{
					sigPolicyHashAlgorithm = verifier.PolicyId.SigPolicyHash.DigestMethod;
				}
			}

			int bound = verifier.PolicyId.SigPolicyQualifiers.Count - 1;
			index = 0;
			if (index <= bound)
			{
				bound++;
				do
				{
					// Qualifier type 1 supplies the policy URI and type 2 the user notice; other
					// types are skipped. A later qualifier of the same type overwrites an earlier
					// one.
					if ((object)verifier.PolicyId.SigPolicyQualifiers[index] is SBXMLAdES.TElXMLSigPolicyQualifier)
					{
						qualifier = (object)verifier.PolicyId.SigPolicyQualifiers[index] as SBXMLAdES.TElXMLSigPolicyQualifier;
						if (qualifier.QualifierType == 1)
						{
							sigPolicyUri = qualifier.SigPolicyURI.URI;
						}
						else if (qualifier.QualifierType == 2)
						{
							sigPolicyExplicitText = qualifier.SigPolicyUserNotice.ExplicitText;
							sigPolicyNoticeOrganization = qualifier.SigPolicyUserNotice.NoticeRef.Organization;
							sigPolicyNoticeNumbers = qualifier.SigPolicyUserNotice.NoticeRef.NoticeNumbers;
						}
					}
					index++;
				} while (index != bound);
			}
		}

		// Included bit 1 selects SignerRole and bit 4 SignerRoleV2, with the first winning when
		// both are set. With neither, the role fields stay empty.
		if ((verifier.Included & 1) != 0)
		{
			self.a(verifier.SignerRole.ClaimedRoles);
		}
		else if ((verifier.Included & 4) != 0)
		{
			self.a(verifier.SignerRoleV2.ClaimedRoles);
		}

		dataObjectFormats.Assign(verifier.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats);
		commitmentTypeIndications.Assign(verifier.QualifyingProperties.SignedProperties.SignedDataObjectProperties.CommitmentTypeIndications);
	}

	/// <summary>
	/// Copies the verifier's current XAdES values into the cache fields, so they survive after w
	/// detaches the verifier. Without keepExisting the cache is reset through t first. With a
	/// missing or disabled verifier the cache is left as it is, reset or not.
	/// </summary>
	public void b(bool keepExisting) {
		sbx200kz self = this;

		if (!keepExisting)
		{
			self.t();
		}

		if (verifier != null ? !verifier.IsEnabled : true)
		{
			return;
		}

		xadesEnabled = verifier.IsEnabled;
		xadesVersion = verifier.XAdESVersion;
		xadesForm = verifier.XAdESForm;
		// These getters still read live from the verifier at this point, so the cache receives the
		// verifier's values and not the old cached ones.
		timestamped = self.GetTimestamped();
		validatedSigningTime = self.GetValidatedSigningTime();
		claimedSigningTime = self.GetClaimedSigningTime();
		lastArchivalTime = self.GetLastArchivalTime();
	}

	/// <summary>
	/// Takes claimedRoleText from the first role only and serialises the whole list into
	/// claimedRolesXml through sbx200ky.a. An empty list leaves claimedRoleText empty.
	/// </summary>
	public void a(SBXMLAdES.TElXMLClaimedRolesList roles) {
		claimedRoleText = "";
		if (roles.Count > 0)
		{
			SBXMLAdES.TElXMLClaimedRole role = (SBXMLAdES.TElXMLClaimedRole)(object)roles[0];
			// NodeType 1 is an element node in the DOM numbering, matching the cast to
			// TElXMLDOMElement below. Any other node type, or no value, leaves the text empty.
			if (role.Value == null ? false : role.Value.NodeType == 1)
			{
				claimedRoleText = ((object)role.Value as SBXMLCore.TElXMLDOMElement).TextContent;
			}
		}

		claimedRolesXml = sbx200ky.a((SBXMLAdES.TElXMLAnyTypeList)roles);
	}

	/// <summary>
	/// Checks certificate through qualifiedInfo.a after clearing it with qualifiedInfo.e(). A null
	/// certificate only sets Qualified to 1. Otherwise Qualified starts at 0, and an HTTPS client
	/// and a validator are created only if qualifiedInfo.f() and qualifiedInfo.g() ask for them.
	/// Both are configured like the ones used for timestamping and validation.
	/// </summary>
	public void a(SBX509.TElX509Certificate certificate) {
		sbx200kz self = this;

		qualifiedInfo.e();

		if (certificate == null)
		{
			qualifiedInfo.Qualified = 1;
			return;
		}
		qualifiedInfo.Qualified = 0;

		SBHTTPSClient.TElHTTPSClient httpClient;
		if (qualifiedInfo.f())
		{
			httpClient = new SBHTTPSClient.TElHTTPSClient();
		}
		else
		{
			httpClient = null;
		}
		SBCertValidator.TElX509CertificateValidator validator;
		if (qualifiedInfo.g())
		{
			validator = new SBCertValidator.TElX509CertificateValidator();
		}
		else
		{
			validator = null;
		}

		try
		{
			if (httpClient != null)
			{
				self.ConnectionInfo.ah();
				((sbx200k2)self).a(httpClient);
				((sbx200kx)self).b(httpClient);

				// TLSCertificateValidByDefault stays true only while qualifiedInfo.a runs; the
				// finally block clears it on every path.
				httpClient.AutoValidateCertificates = false;
				self.TLSCertificateValidByDefault = true;
			}

			if (validator != null)
			{
				((sbx200kx)self).a(validator);
				elg.a(validator);
				validator.LookupCRLByNameIfDPNotPresent = true;
			}

			qualifiedInfo.a(certificate, httpClient, validator, validationMoment);
		}
		finally
		{
			self.TLSCertificateValidByDefault = false;

			object holder;
			if (validator != null)
			{
				elg.b(validator);
				holder = validator;
				sbx200jo.a(ref holder);
				validator = (SBCertValidator.TElX509CertificateValidator)holder;
			}

			holder = httpClient;
			sbx200jo.a(ref holder);
			httpClient = (SBHTTPSClient.TElHTTPSClient)holder;
		}
	}

	/// <summary>
	/// Adds one timestamp of the given type from server to the signature through the verifier. It
	/// chooses an HTTP or file TSP client by URL scheme, applies the hash algorithm, request policy
	/// and canonicalization settings, and performs any pending v1.4.1 upgrade before adding the
	/// timestamp.
	/// </summary>
	public void a(int timestampType, string server) {
		sbx200kz self = this;
		SBTSPClient.TElCustomTSPClient tspClient = null;

		// Accepted types are 12, 13, 14 and 7, and the condition is true for anything else. For 5:
		// it is not 12, 13 or 14, and it is not 7, so the error is raised.
		if (!(timestampType != 12 && !(timestampType == 13) && !(timestampType == 14)) ? false : !(timestampType == 7))
		{
			sbx200jo.b(1048578, "Invalid timestamp type");
		}

		if (sbx200jo.y(server))
		{
			sbx200jo.b(1048578, "No timestamp server specified");
		}
		if (!SBStrUtils.__Global.StringStartsWith(server, "http://", true) ? SBStrUtils.__Global.StringStartsWith(server, "https://", true) : true)
		{
			tspClient = new SBHTTPTSPClient.TElHTTPTSPClient();
		}
		else if (SBStrUtils.__Global.StringStartsWith(server, "virtual://", true))
		{
			tspClient = new SBTSPClient.TElFileTSPClient((SBBaseClasses.TSBComponentBase)null);
		}
		else
		{
			sbx200jo.b(1048584, "Unsupported timestamp type");
		}

		// An HTTPS client is created and configured for either scheme, but only the HTTP TSP
		// client gets it. Both clients pass through sbx200jo.a in the finally block.
		SBHTTPSClient.TElHTTPSClient httpClient = new SBHTTPSClient.TElHTTPSClient();
		try
		{
			self.ConnectionInfo.ah();
			((sbx200k2)self).a(httpClient);
			((sbx200kx)self).b(httpClient);

			string hashName = tspHashAlgorithm;
			int hashNameLength;
			if (hashName != null)
			{
				hashNameLength = hashName.Length;
			}
			else
			{
				hashNameLength = 0;
			}
			if (hashNameLength > 0)
			{
				tspClient.HashAlgorithm = sbx200kj.e(tspHashAlgorithm);
			}
			else
			{
				// An empty TspHashAlgorithm leaves the client with the fixed value 28932.
				tspClient.HashAlgorithm = 28932;
			}
			string policy = tspReqPolicy;
			int policyLength;
			if (policy != null)
			{
				policyLength = policy.Length;
			}
			else
			{
				policyLength = 0;
			}
			if (policyLength > 0)
			{
				tspClient.ReqPolicy = SBStrUtils.__Global.StrToOID(tspReqPolicy);
			}
			if (SBStrUtils.__Global.StringStartsWith(server, "virtual://", true))
			{
				// The file client is set up with the server string and the hash algorithm name,
				// converted back from the client's HashAlgorithm so that the default and explicit
				// cases match.
				sbx200kj.a((object)tspClient as SBTSPClient.TElFileTSPClient, server, sbx200kj.d(tspClient.HashAlgorithm));
				((object)tspClient as SBTSPClient.TElFileTSPClient).OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(HandleTimestampNeeded);
			}
			else
			{
				((object)tspClient as SBHTTPTSPClient.TElHTTPTSPClient).HTTPClient = httpClient;
				((object)tspClient as SBHTTPTSPClient.TElHTTPTSPClient).URL = server;
			}

			int errorCode = 0;
			// The stored canonicalization setting is converted by sbx200ky.f before every
			// timestamp is added, so later changes to TimestampCanonicalizationMethod take effect
			// on the next call.
			verifier.TimestampCanonicalizationMethod = sbx200ky.f(timestampCanonicalizationMethod);
			if (upgradeToV141)
			{
				verifier.UpgradeToXAdESv141();
			}
			try
			{
				// Type 12 adds a signature timestamp, 13 a refs-only timestamp, 14 a sig-and-refs
				// timestamp, and 7, the only other type the check above lets through, an archive
				// timestamp. For extended XAdES forms the V2 variants are used for 13 and 14, and
				// V141 for the archive timestamp.
				if (timestampType == 12)
				{
					errorCode = verifier.AddSignatureTimestamp(tspClient);
				}
				else if (timestampType == 13)
				{
					if (SBXMLAdES.__Global.IsExtendedXAdESForm(verifier.XAdESForm))
					{
						errorCode = verifier.AddRefsOnlyTimestampV2(tspClient);
					}
					else
					{
						errorCode = verifier.AddRefsOnlyTimestamp(tspClient);
					}
				}
				else if (timestampType == 14)
				{
					if (SBXMLAdES.__Global.IsExtendedXAdESForm(verifier.XAdESForm))
					{
						errorCode = verifier.AddSigAndRefsTimestampV2(tspClient);
					}
					else
					{
						errorCode = verifier.AddSigAndRefsTimestamp(tspClient);
					}
				}
				else if (SBXMLAdES.__Global.IsExtendedXAdESForm(verifier.XAdESForm))
				{
					errorCode = verifier.AddArchiveTimestampV141(tspClient);
				}
				else
				{
					errorCode = verifier.AddArchiveTimestamp(tspClient);
				}
			}
			catch (System.Exception ex)
			{
				// Exceptions from the verifier are reported through sbx200ki.a. A non-zero return
				// code is reported separately, shown after a 0x prefix through
				// sbx200jo.a(errorCode, 5).
				sbx200ki.a(ex, "Timestamping failed");
			}

			if (errorCode != 0)
			{
				sbx200jo.a(28311555, "Timestamping failed: 0x{0}", new object[]{sbx200jo.a(errorCode, 5)});
			}

			signatureUpdated = true;
		}
		finally
		{
			object holder = tspClient;
			sbx200jo.a(ref holder);
			tspClient = (SBTSPClient.TElCustomTSPClient)holder;
			holder = httpClient;
			sbx200jo.a(ref holder);
			httpClient = (SBHTTPSClient.TElHTTPSClient)holder;
		}
	}

	/// <summary>
	/// Adds validation data references to the signature, either from the known stores or gathered
	/// by the verifier with the validationDataRefsDetails flags. It stores the verifier's last
	/// certificate validity in elh and eli and treats a non-valid outcome as an error unless ekt is
	/// set.
	/// </summary>
	public void y() {
		sbx200kz self = this;
		try
		{
			if (upgradeToV141)
			{
				verifier.UpgradeToXAdESv141();
			}

			SBXMLAdESIntf.TSBXAdESValidity validity;
			if (includeKnownRevocationInfo)
			{
				verifier.AddCompleteCertificateRefs((SBCustomCertStorage.TElCustomCertStorage)self.NativeKnownCertificates, (short)3, (SBXMLCore.TElXMLCustomFormatter)null);
				// Level 3 is used for both kinds of refs. With the default 63, 64 & 63 is 0, so
				// the flag is false unless bit 64 has been set.
				verifier.AddCompleteRevocationRefs((SBCRLStorage.TElCustomCRLStorage)self.NativeKnownCRLs, self.NativeKnownOCSPs, (short)3, ((64 & validationDataRefsDetails) > 0), (SBXMLCore.TElXMLCustomFormatter)null);
				validity = SBXMLAdESIntf.TSBXAdESValidity.xsvValid;
			}
			else
			{
				validity = ((SBXMLAdESIntf.TElXAdESProcessor)verifier).AddValidationDataRefs((SBX509.TElX509Certificate)null, validationDataRefsDetails, (short)3, (SBXMLCore.TElXMLCustomFormatter)null);
			}
			elh = sbx200kj.a(verifier.LastCertificateValidity);
			eli = sbx200kj.q(verifier.LastCertificateValidityReason);

			// A non-valid outcome is an error only when ekt is false; v copies the same flag to
			// the verifier as IgnoreChainValidationErrors.
			if (validity == SBXMLAdESIntf.TSBXAdESValidity.xsvValid ? false : !ekt)
			{
				sbx200jo.x("Operation failed");
			}
		}
		catch (sbx200n)
		{
			// sbx200n exceptions are rethrown unchanged, while any other exception goes through
			// sbx200ki.a with the message Operation failed.
			throw;
		}
		catch (System.Exception ex)
		{
			sbx200ki.a(ex, "Operation failed");
		}
		signatureUpdated = true;
	}

	/// <summary>
	/// Adds certificate and revocation values, following the same pattern as y. Known stores are
	/// used when includeKnownRevocationInfo is set; otherwise AddValidationDataValues runs with the
	/// validationDataValuesDetails flags.
	/// </summary>
	public void z() {
		sbx200kz self = this;
		try
		{
			if (upgradeToV141)
			{
				verifier.UpgradeToXAdESv141();
			}

			SBXMLAdESIntf.TSBXAdESValidity validity;
			if (includeKnownRevocationInfo)
			{
				verifier.AddCertificateValues((SBCustomCertStorage.TElCustomCertStorage)self.NativeKnownCertificates, (SBXMLCore.TElXMLCustomFormatter)null);
				verifier.AddRevocationValues((SBCRLStorage.TElCustomCRLStorage)self.NativeKnownCRLs, self.NativeKnownOCSPs, (SBXMLCore.TElXMLCustomFormatter)null);
				validity = SBXMLAdESIntf.TSBXAdESValidity.xsvValid;
			}
			else
			{
				validity = verifier.AddValidationDataValues((SBX509.TElX509Certificate)null, validationDataValuesDetails, (SBXMLCore.TElXMLCustomFormatter)null);
			}
			elh = sbx200kj.a(verifier.LastCertificateValidity);
			eli = sbx200kj.q(verifier.LastCertificateValidityReason);

			if (validity == SBXMLAdESIntf.TSBXAdESValidity.xsvValid ? false : !ekt)
			{
				sbx200jo.x("Operation failed");
			}
		}
		catch (sbx200n)
		{
			throw;
		}
		catch (System.Exception ex)
		{
			sbx200ki.a(ex, "Operation failed");
		}
		signatureUpdated = true;
	}

	/// <summary>
	/// Adds validation data for the timestamps, following the same pattern as y. Known stores with
	/// an empty string argument are used when includeKnownRevocationInfo is set; otherwise the
	/// timestampValidationDataDetails flags are used.
	/// </summary>
	public void aa() {
		sbx200kz self = this;
		try
		{
			if (upgradeToV141)
			{
				verifier.UpgradeToXAdESv141();
			}

			SBXMLAdESIntf.TSBXAdESValidity validity;
			if (includeKnownRevocationInfo)
			{
				verifier.AddTimestampValidationData((SBCustomCertStorage.TElCustomCertStorage)self.NativeKnownCertificates, (SBCRLStorage.TElCustomCRLStorage)self.NativeKnownCRLs, self.NativeKnownOCSPs, "", (SBXMLCore.TElXMLCustomFormatter)null);
				validity = SBXMLAdESIntf.TSBXAdESValidity.xsvValid;
			}
			else
			{
				validity = verifier.AddTimestampValidationData(timestampValidationDataDetails, (SBXMLCore.TElXMLCustomFormatter)null);
			}
			elh = sbx200kj.a(verifier.LastCertificateValidity);
			eli = sbx200kj.q(verifier.LastCertificateValidityReason);

			if (validity == SBXMLAdESIntf.TSBXAdESValidity.xsvValid ? false : !ekt)
			{
				sbx200jo.x("Operation failed");
			}
		}
		catch (sbx200n)
		{
			throw;
		}
		catch (System.Exception ex)
		{
			sbx200ki.a(ex, "Operation failed");
		}
		signatureUpdated = true;
	}

	/// <summary>
	/// Raises the signature to form, one stage at a time, and stops as soon as the target is no
	/// longer greater than the form reached. The stages are signature timestamp, validation data
	/// refs, refs timestamps, validation data values and archive timestamp. A target at or below
	/// the current form returns before any upgrade.
	/// </summary>
	public void a(int form, string timestampServer, short refsTimestampKind) {
		sbx200kz self = this;
		short currentForm;
		// form is converted with sbx200ky.c, and the verifier's form with XAdESFormToStandardForm,
		// so that XAdESFormGreaterThan compares the two in the same numbering.
		short targetForm = sbx200ky.c(form);

		currentForm = SBXMLAdES.__Global.XAdESFormToStandardForm(verifier.XAdESForm);
		if (!SBXMLAdES.__Global.XAdESFormGreaterThan(targetForm, currentForm))
		{
			return;
		}

		if (upgradeToV141)
		{
			verifier.UpgradeToXAdESv141();
		}

		// Forms 1 to 3 first get a signature timestamp, type 12, and then count as form 4. For
		// example, from 3 with target 5, this stage and the refs stage below run.
		if (!(currentForm != 1 ? currentForm == 2 : true) ? currentForm == 3 : true)
		{
			self.a(12, timestampServer);
			currentForm = (short)4;
			if (!SBXMLAdES.__Global.XAdESFormGreaterThan(targetForm, currentForm))
			{
				return;
			}
		}

		if (currentForm == 4)
		{
			// A verifier without a validation moment gets the current UTC time before y adds the
			// validation data refs.
			if (verifier == null ? false : SBUtils.__Global.DateTimeEquals(verifier.ValidationMoment, System.DateTime.MinValue))
			{
				verifier.ValidationMoment = SBUtils.__Global.UTCNow();
			}

			self.y();
			currentForm = (short)5;
			if (!SBXMLAdES.__Global.XAdESFormGreaterThan(targetForm, currentForm))
			{
				return;
			}
		}

		if (currentForm == 5)
		{
			// refsTimestampKind 0 adds both refs timestamps: 2 adds only sig-and-refs (14), and 1
			// adds only refs-only (13). Other values add neither, yet still advance to form 6.
			// Kind 0 from form 5 calls a(14) and then a(13).
			if (refsTimestampKind != 2 ? refsTimestampKind == 0 : true)
			{
				self.a(14, timestampServer);
			}
			if (refsTimestampKind != 1 ? refsTimestampKind == 0 : true)
			{
				self.a(13, timestampServer);
			}
			currentForm = (short)6;
			if (!SBXMLAdES.__Global.XAdESFormGreaterThan(targetForm, currentForm))
			{
				return;
			}
		}

		if (currentForm == 6)
		{
			// z adds the validation data values for form 7. If the target lies beyond that, type 7
			// then adds the archive timestamp.
			self.z();
			currentForm = (short)7;
			if (!SBXMLAdES.__Global.XAdESFormGreaterThan(targetForm, currentForm))
			{
				return;
			}
		}

		if (currentForm == 7)
		{
			self.a(7, timestampServer);
		}
	}

	/// <summary>
	/// Records a CMS timestamp in timestampInfo and looks up its TSA certificate, first in the
	/// timestamp and then in ekl, cloning any certificate found. The previous TSA certificate is
	/// passed through sbx200jo.a first, on every path.
	/// </summary>
	public void a(SBCMS.TElCMSTimestamp timestamp) {
		SBX509.TElX509Certificate signer;

		object holder = tsaCertificate;
		sbx200jo.a(ref holder);
		tsaCertificate = (sbx200w)holder;

		// The condition is true when timestamp is null, has no signatures or has no Info.
		// Timestamp then reads null and timestampInfo is left untouched.
		if (!(timestamp != null ? timestamp.SignatureCount == 0 : true) ? timestamp.Info == null : true)
		{
			currentTimestamp = null;
			return;
		}

		timestampInfo.s();
		currentTimestamp = timestampInfo;
		timestampInfo.a(timestamp.Info);

		signer = timestamp.Info.GetSignerCertificate();
		if (signer == null)
		{
			signer = timestamp.Info.GetSignerCertificate((SBCustomCertStorage.TElCustomCertStorage)ekl);
		}
		if (signer != null)
		{
			tsaCertificate = new sbx200w();
			signer.Clone((SBX509.TElX509Certificate)tsaCertificate.NativeCertificate, false);
		}

		// The timestamp type is passed to timestampInfo last, after the Info and the TSA
		// certificate lookup.
		timestampInfo.a(timestamp.TimestampType);
	}


	public SBXMLAdESIntf.TElXAdESVerifier XAdESVerifier {
		get {
			return verifier;
		}
	}

	public bool SignatureUpdated {
		get {
			return signatureUpdated;
		}
		set {
			signatureUpdated = value;
		}
	}

	public sbx200u Certificates {
		get {
			return certificates;
		}
	}

	public sbx200ac CRLs {
		get {
			return crls;
		}
	}

	public sbx200ad OCSPs {
		get {
			return ocsps;
		}
	}

	public sbx200w TSACertificate {
		get {
			return tsaCertificate;
		}
	}

	public sbx200al Timestamp {
		get {
			return currentTimestamp;
		}
	}

	/// <summary>
	/// The setter writes only the cache, which the getter ignores while a verifier is attached.
	/// </summary>
	public bool Timestamped {
		get {
			sbx200kz self = this;
			return self.GetTimestamped();
		}
		set {
			timestamped = value;
		}
	}

	/// <summary>
	/// As with Timestamped, the setter changes only the cached flag used when no verifier is
	/// attached.
	/// </summary>
	public bool XAdESEnabled {
		get {
			sbx200kz self = this;
			return self.GetXAdESEnabled();
		}
		set {
			xadesEnabled = value;
		}
	}

	/// <summary>
	/// Setting goes through SetXAdESVersion, which accepts only 4 and may defer the upgrade.
	/// </summary>
	public int XAdESVersion {
		get {
			sbx200kz self = this;
			return self.GetXAdESVersion();
		}
		set {
			sbx200kz self = this;
			self.SetXAdESVersion(value);
		}
	}

	/// <summary>
	/// Read-only here; the form is raised through the upgrade method a(int, string, short).
	/// </summary>
	public int XAdESForm {
		get {
			sbx200kz self = this;
			return self.GetXAdESForm();
		}
	}

	/// <summary>
	/// The setters of the three time properties write only the cache, and the getters read it only
	/// without a verifier.
	/// </summary>
	public string ValidatedSigningTime {
		get {
			sbx200kz self = this;
			return self.GetValidatedSigningTime();
		}
		set {
			validatedSigningTime = value;
		}
	}

	public string ClaimedSigningTime {
		get {
			sbx200kz self = this;
			return self.GetClaimedSigningTime();
		}
		set {
			claimedSigningTime = value;
		}
	}

	public string LastArchivalTime {
		get {
			sbx200kz self = this;
			return self.GetLastArchivalTime();
		}
		set {
			lastArchivalTime = value;
		}
	}

	public string ValidationMoment {
		get {
			sbx200kz self = this;
			return self.GetValidationMoment();
		}
		set {
			sbx200kz self = this;
			self.SetValidationMoment(value);
		}
	}

	/// <summary>
	/// The DateTime behind ValidationMoment, without the string conversion.
	/// </summary>
	public System.DateTime NativeValidationMoment {
		get {
			return validationMoment;
		}
	}

	public sbx200lf QualifiedInfo {
		get {
			return qualifiedInfo;
		}
	}

	/// <summary>
	/// Read-only; x fills it from the signature, and s and the constructor set it to empty.
	/// </summary>
	public string ProductionPlace {
		get {
			return productionPlace;
		}
	}

	public string SigPolicyID {
		get {
			return sigPolicyId;
		}
		set {
			sigPolicyId = value;
		}
	}

	public string SigPolicyDescription {
		get {
			return sigPolicyDescription;
		}
		set {
			sigPolicyDescription = value;
		}
	}

	public byte[] SigPolicyHash {
		get {
			return sigPolicyHash;
		}
		set {
			sbx200kz self = this;
			self.SetSigPolicyHash(value);
		}
	}

	public string SigPolicyHashAlgorithm {
		get {
			return sigPolicyHashAlgorithm;
		}
		set {
			sigPolicyHashAlgorithm = value;
		}
	}

	public string SigPolicyURI {
		get {
			return sigPolicyUri;
		}
		set {
			sigPolicyUri = value;
		}
	}

	public string SigPolicyExplicitText {
		get {
			return sigPolicyExplicitText;
		}
		set {
			sigPolicyExplicitText = value;
		}
	}

	/// <summary>
	/// Text form of SigPolicyNoticeNumbersIntArr, built on each read by GetSigPolicyNoticeNumbers.
	/// </summary>
	public string SigPolicyNoticeNumbers {
		get {
			sbx200kz self = this;
			return self.GetSigPolicyNoticeNumbers();
		}
	}

	public int[] SigPolicyNoticeNumbersIntArr {
		get {
			return sigPolicyNoticeNumbers;
		}
		set {
			sigPolicyNoticeNumbers = value;
		}
	}

	public string SigPolicyNoticeOrganization {
		get {
			return sigPolicyNoticeOrganization;
		}
		set {
			sigPolicyNoticeOrganization = value;
		}
	}

	public string ClaimedRoleText {
		get {
			return claimedRoleText;
		}
		set {
			claimedRoleText = value;
		}
	}

	public string ClaimedRolesXML {
		get {
			return claimedRolesXml;
		}
		set {
			claimedRolesXml = value;
		}
	}

	public SBXMLAdES.TElXMLDataObjectFormatList DataObjectFormats {
		get {
			return dataObjectFormats;
		}
	}

	public SBXMLAdES.TElXMLCommitmentTypeIndicationList CommitmentTypeIndications {
		get {
			return commitmentTypeIndications;
		}
	}

	public string ValidationDataRefsDetails {
		get {
			sbx200kz self = this;
			return self.GetValidationDataRefsDetails();
		}
		set {
			sbx200kz self = this;
			self.SetValidationDataRefsDetails(value);
		}
	}

	public string ValidationDataValuesDetails {
		get {
			sbx200kz self = this;
			return self.GetValidationDataValuesDetails();
		}
		set {
			sbx200kz self = this;
			self.SetValidationDataValuesDetails(value);
		}
	}

	public string TimestampValidationDataDetails {
		get {
			sbx200kz self = this;
			return self.GetTimestampValidationDataDetails();
		}
		set {
			sbx200kz self = this;
			self.SetTimestampValidationDataDetails(value);
		}
	}

	/// <summary>
	/// Stored as given, and converted by sbx200ky.f only when a timestamp is added.
	/// </summary>
	public int TimestampCanonicalizationMethod {
		get {
			return timestampCanonicalizationMethod;
		}
		set {
			timestampCanonicalizationMethod = value;
		}
	}

	public bool IncludeKnownRevocationInfoToSignature {
		get {
			return includeKnownRevocationInfo;
		}
		set {
			includeKnownRevocationInfo = value;
		}
	}

	/// <summary>
	/// Setting runs SetTspHashAlgorithm, which refuses names sbx200kj.e cannot convert.
	/// </summary>
	public string TspHashAlgorithm {
		get {
			return tspHashAlgorithm;
		}
		set {
			sbx200kz self = this;
			self.SetTspHashAlgorithm(value);
		}
	}

	public string TspReqPolicy {
		get {
			return tspReqPolicy;
		}
		set {
			sbx200kz self = this;
			self.SetTspReqPolicy(value);
		}
	}

	/// <summary>
	/// The event accessors combine delegates into the handler fields and remove them from those
	/// fields. The Do and Handle methods invoke the fields only when they are non-null, so an event
	/// with no subscribers is skipped.
	/// </summary>
	public event sbx200lg OnTimestampFound
	{
		add {
			timestampFoundHandler = (object)System.Delegate.Combine((System.Delegate)timestampFoundHandler, (System.Delegate)value) as sbx200lg;
		}

		remove {
			timestampFoundHandler = (object)System.Delegate.Remove((System.Delegate)timestampFoundHandler, (System.Delegate)value) as sbx200lg;
		}

	}

	public event sbx200lh OnTimestampValidated
	{
		add {
			timestampValidatedHandler = (object)System.Delegate.Combine((System.Delegate)timestampValidatedHandler, (System.Delegate)value) as sbx200lh;
		}

		remove {
			timestampValidatedHandler = (object)System.Delegate.Remove((System.Delegate)timestampValidatedHandler, (System.Delegate)value) as sbx200lh;
		}

	}

	public event sbx200li OnChainValidated
	{
		add {
			chainValidatedHandler = (object)System.Delegate.Combine((System.Delegate)chainValidatedHandler, (System.Delegate)value) as sbx200li;
		}

		remove {
			chainValidatedHandler = (object)System.Delegate.Remove((System.Delegate)chainValidatedHandler, (System.Delegate)value) as sbx200li;
		}

	}

	public event sbx200k3 OnStoreCertificate
	{
		add {
			storeCertificateHandler = (object)System.Delegate.Combine((System.Delegate)storeCertificateHandler, (System.Delegate)value) as sbx200k3;
		}

		remove {
			storeCertificateHandler = (object)System.Delegate.Remove((System.Delegate)storeCertificateHandler, (System.Delegate)value) as sbx200k3;
		}

	}

	public event sbx200k4 OnStoreCRL
	{
		add {
			storeCRLHandler = (object)System.Delegate.Combine((System.Delegate)storeCRLHandler, (System.Delegate)value) as sbx200k4;
		}

		remove {
			storeCRLHandler = (object)System.Delegate.Remove((System.Delegate)storeCRLHandler, (System.Delegate)value) as sbx200k4;
		}

	}

	public event sbx200k5 OnStoreOCSPResponse
	{
		add {
			storeOCSPResponseHandler = (object)System.Delegate.Combine((System.Delegate)storeOCSPResponseHandler, (System.Delegate)value) as sbx200k5;
		}

		remove {
			storeOCSPResponseHandler = (object)System.Delegate.Remove((System.Delegate)storeOCSPResponseHandler, (System.Delegate)value) as sbx200k5;
		}

	}

	public event sbx200lj OnRetrieveCertificate
	{
		add {
			retrieveCertificateHandler = (object)System.Delegate.Combine((System.Delegate)retrieveCertificateHandler, (System.Delegate)value) as sbx200lj;
		}

		remove {
			retrieveCertificateHandler = (object)System.Delegate.Remove((System.Delegate)retrieveCertificateHandler, (System.Delegate)value) as sbx200lj;
		}

	}

	public event sbx200lk OnRetrieveCRL
	{
		add {
			retrieveCRLHandler = (object)System.Delegate.Combine((System.Delegate)retrieveCRLHandler, (System.Delegate)value) as sbx200lk;
		}

		remove {
			retrieveCRLHandler = (object)System.Delegate.Remove((System.Delegate)retrieveCRLHandler, (System.Delegate)value) as sbx200lk;
		}

	}

	public event sbx200ll OnRetrieveOCSPResponse
	{
		add {
			retrieveOCSPResponseHandler = (object)System.Delegate.Combine((System.Delegate)retrieveOCSPResponseHandler, (System.Delegate)value) as sbx200ll;
		}

		remove {
			retrieveOCSPResponseHandler = (object)System.Delegate.Remove((System.Delegate)retrieveOCSPResponseHandler, (System.Delegate)value) as sbx200ll;
		}

	}

	public event sbx200k7 OnTimestampNeeded
	{
		add {
			timestampNeededHandler = (object)System.Delegate.Combine((System.Delegate)timestampNeededHandler, (System.Delegate)value) as sbx200k7;
		}

		remove {
			timestampNeededHandler = (object)System.Delegate.Remove((System.Delegate)timestampNeededHandler, (System.Delegate)value) as sbx200k7;
		}
	}
}
