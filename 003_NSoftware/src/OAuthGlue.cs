// Glue of the Oauthclient component: its core is SecureBlackbox.sbx200df (Oauthclient.cs names it OauthclientCore) and
// the events the core raises go through sbx200de (Oauthclient.cs implements it as IOauthclientCallback). sbx200df, in
// namespace SecureBlackbox, names the name/value pair of its custom parameter list (sbx200b6) unqualified.
global using OauthclientCore = global::SecureBlackbox.sbx200df;
global using IOauthclientCallback = global::sbx200de;
global using sbx200h4 = global::SBUserStorage.sbx200h4;

/// <summary>Events of Oauthclient the core raises (signatures as the component declares them).</summary>
public interface sbx200de
{
	void FireCertificateValidate(string address, bool[] accept);
	void FireError(int errorCode, string description);
	void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
	void FireLaunchBrowser(string URL, bool[] handled);
	void FireWait(int timeLeft, bool[] stop);
}
