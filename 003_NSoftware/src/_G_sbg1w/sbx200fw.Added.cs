/// <summary>Events of Sftpclient its core sbx200fx raises (members Sftpclient implements).</summary>
public partial interface sbx200fw {
	void FireAuthFailed(int authType);
	void FireAuthSucceeded();
	void FireBanner(byte[] text, byte[] language);
	void FireError(int errorCode, string description);
	void FireListEntry(string filename);
	void FireProgress(long total, long current, bool[] cancel);
}
