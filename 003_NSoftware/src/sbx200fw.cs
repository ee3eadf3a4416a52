/// <summary>Events of Sftpclient its core sbx200fx raises (members Sftpclient implements).</summary>
public partial interface sbx200fw {
	void FireAuthAttempt(int authType);
	void FireAuthFailed(int authType);
	void FireAuthSucceeded();
	void FireBanner(byte[] text, byte[] language);
	void FireDisconnect(int closeReason);
	void FireError(int errorCode, string description);
	void FireFileOperation(int operation, string remotePath, string localPath, bool[] skip, bool[] cancel);
	void FireFileOperationResult(int operation, string remotePath, string localPath, int errorCode, string comment, bool[] cancel);
	void FireKnownKeyReceived(string algorithm, int bits, string fingerprintSHA256);
	void FireListEntry(string filename);
	void FirePasswordChangeRequest(string prompt, string[] newPassword, bool[] cancel);
	void FirePrivateKeyNeeded(bool[] skip);
	void FireProgress(long total, long current, bool[] cancel);
	void FireUnknownKeyReceived(string algorithm, int bits, string fingerprintSHA256, int[] action);
}
