/// <summary>The events of Pdfdecryptor its core (sbx200d7) raises.</summary>
public partial interface sbx200d6
{
	void FireDecryptionInfoNeeded(bool[] cancelDecryption);
	void FireRecipientFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound);
	void FireNotification(string eventID, string eventParam);
}
