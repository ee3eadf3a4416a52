global using IXmldecryptorEvents = global::sbx200hf;

/// <summary>
/// The XML decryptor core's owner interface (Xmldecryptor implements it): the key request before each decryption
/// attempt and the hand-over of decrypted external data.
/// </summary>
public interface sbx200hf
{
	void FireDecryptionInfoNeeded(bool[] cancelDecryption);

	void FireSaveExternalData(byte[] externalData);
}
