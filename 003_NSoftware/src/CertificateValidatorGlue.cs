// Certificatevalidator's core is the glue's certificate validator (sbx200a8); the component is its event sink (sbx200a7)
// and supercore interceptor (sbx200p).
global using CertificateValidatorCore = global::sbx200a8;
global using ICertificateValidatorEventSink = global::sbx200a7;
global using ISupercoreEventSink = nsoftware.SecureBlackbox.sbx200p;

using System;

/// <summary>Events of Certificatevalidator the validator core raises (the component's Fire* methods).</summary>
public interface sbx200a7 : sbx200p
{
	void FireAfterCertificateProcessing(string cert, int validity, int validationDetails);
	void FireAfterCertificateValidation(string cert, string CACert, int validity, int validationDetails);
	void FireBeforeCACertificateDownload(string cert, string location);
	void FireBeforeCertificateProcessing(string cert, int validity, int validationDetails);
	void FireBeforeCertificateValidation(string cert, string CACert);
	void FireBeforeCRLDownload(string cert, string CACert, string location);
	void FireBeforeOCSPDownload(string cert, string CACert, string location);
	void FireCACertificateDownloaded(string cert, string location);
	void FireCACertificateNeeded(string cert);
	void FireCRLDownloaded(string cert, string CACert, string location);
	void FireCRLNeeded(string cert, string CACert);
	void FireError(int errorCode, string description);
}

// The validator core's own event delegates: nothing raises them (the core reports through sbx200a7); parameters are the
// component's event parameters after the sender.
public delegate void sbx200rl(object sender, string cert, string CACert);
public delegate void sbx200rm(object sender, string cert);
public delegate void sbx200rn(object sender, string cert, string CACert, string location);
public delegate void sbx200ro(object sender, string cert, string CACert, string location);
public delegate void sbx200rp(object sender, string cert, string location);
public delegate void sbx200rq(object sender, string cert, string location);
public delegate void sbx200rr(object sender, string cert, string CACert, string location);
public delegate void sbx200rs(object sender, string cert, string CACert, string location);
public delegate void sbx200rt(object sender, string cert, int validity, int validationDetails);
public delegate void sbx200ru(object sender, string cert, int validity, int validationDetails);
public delegate void sbx200rv(object sender, string cert, string CACert);
public delegate void sbx200rw(object sender, string cert, string CACert, int validity, int validationDetails);

/// <summary>
/// The validator core's state: the validation settings and lists of the chain validation helper (trusted, known, blocked
/// certificates, known CRLs and OCSP responses, revocation check, last result/details) plus what the last validation used.
/// </summary>
public class sbx200rk : nsoftware.SecureBlackbox.sbx200kx
{
	protected sbx200u usedCertificates = new sbx200u();
	protected sbx200ac usedCRLs = new sbx200ac();
	protected sbx200ad usedOCSPs = new sbx200ad();

	public sbx200u UsedCertificates { get { return usedCertificates; } }
	public sbx200ac UsedCRLs { get { return usedCRLs; } }
	public sbx200ad UsedOCSPs { get { return usedOCSPs; } }

	public override void cj()
	{
		object o = usedCertificates;
		sbx200jo.a(ref o);
		o = usedCRLs;
		sbx200jo.a(ref o);
		o = usedOCSPs;
		sbx200jo.a(ref o);
		usedCertificates = null;
		usedCRLs = null;
		usedOCSPs = null;
		base.cj();
	}
}

/// <summary>The names Certificatevalidator calls on its core, each handing on to the core's own member.</summary>
public partial class sbx200a8
{
	public sbx200u GetBlockedCertificates() { return bs(); }
	public void SetBlockedCertificates(sbx200u value) { c(value); }
	public bool GetCacheValidationResults() { return CacheValidationResults; }
	public void SetCacheValidationResults(bool value) { CacheValidationResults = value; }
	public sbx200w GetCertificate() { return bp(); }
	public void SetCertificate(sbx200w value) { a(value); }
	public int GetChainValidationDetails() { return b1(); }
	public int GetChainValidationResult() { return b8(); }
	public string GetCharset() { return ar(); }
	public sbx200w GetCurrentCACertificate() { return cf(); }
	public sbx200w GetCurrentCertificate() { return ce(); }
	public int GetGracePeriod() { return aj(); }
	public void SetGracePeriod(int value) { g(value); }
	public int GetInterimValidationDetails() { return ch(); }
	public void SetInterimValidationDetails(int value) { n(value); }
	public int GetInterimValidationResult() { return cg(); }
	public void SetInterimValidationResult(int value) { m(value); }
	public sbx200ac GetKnownCRLs() { return bt(); }
	public void SetKnownCRLs(sbx200ac value) { a(value); }
	public sbx200u GetKnownCertificates() { return bq(); }
	public void SetKnownCertificates(sbx200u value) { a(value); }
	public sbx200ad GetKnownOCSPs() { return bw(); }
	public void SetKnownOCSPs(sbx200ad value) { a(value); }
	public int GetMaxValidationTime() { return MaxValidationTime; }
	public void SetMaxValidationTime(int value) { MaxValidationTime = value; }
	public bool GetOfflineMode() { return OfflineMode; }
	public void SetOfflineMode(bool value) { OfflineMode = value; }
	public sbx200ae GetProxy() { return ck(); }
	public int GetQualified() { return al(); }
	public int GetRevocationCheck() { return RevocationCheck; }
	public void SetRevocationCheck(int value) { RevocationCheck = value; }
	public sbx200af GetSocketSettings() { return cl(); }
	public sbx200u GetTLSClientChain() { return co(); }
	public void SetTLSClientChain(sbx200u value) { d(value); }
	public sbx200u GetTLSServerChain() { return cp(); }
	public sbx200ag GetTLSSettings() { return cm(); }
	public sbx200u GetTrustedCertificates() { return br(); }
	public void SetTrustedCertificates(sbx200u value) { b(value); }
	public bool GetUseDefaultTSLs() { return am(); }
	public void SetUseDefaultTSLs(bool value) { t(value); }
	public bool GetUseSystemCertificates() { return UseSystemCertificates; }
	public void SetUseSystemCertificates(bool value) { UseSystemCertificates = value; }
	public sbx200ac GetUsedCRLs() { return cb(); }
	public sbx200u GetUsedCertificates() { return ca(); }
	public sbx200ad GetUsedOCSPs() { return cc(); }
	public string GetValidationLog() { return ci(); }
	public string GetValidationMoment() { return ValidationMoment; }
	public void SetValidationMoment(string value) { ValidationMoment = value; }
	public void ReportError(sbx200n error) { a(error); }
	public string DoConfig(string configurationString) { return ce(configurationString); }
	public void DoRefreshCache() { ct(); }
	public void DoResetCache() { cs(); }
	public void DoTerminate() { cr(); }
	public int DoValidate() { return cq(); }
	public int DoValidateForSMIME(string emailAddress) { return b(emailAddress); }
	public int DoValidateForSSL(string url, string ipAddress) { return a(url, ipAddress); }
}
