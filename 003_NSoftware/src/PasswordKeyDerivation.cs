/// <summary>
/// DeriveKey builds symmetric key material with a null provider and derives a key from the password
/// and salt, passing 128. It returns the Key bytes. A finally block hands the key material to
/// sbx200jo.a even if derivation throws.
/// </summary>
public class PasswordKeyDerivation {
    public static byte[] DeriveKey(string password, string salt) {
        SBCryptoProv.TElCustomCryptoProvider provider = null;
        SBSymmetricCrypto.TElSymmetricKeyMaterial keyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(provider);
        try {
            keyMaterial.DeriveKey(128, password, salt);
            return keyMaterial.Key;
        }
        finally 
        {
            object obj = keyMaterial;
            sbx200jo.a(ref obj);
            keyMaterial = (SBSymmetricCrypto.TElSymmetricKeyMaterial) obj;
        }
    }
    public PasswordKeyDerivation() {
    }
}
