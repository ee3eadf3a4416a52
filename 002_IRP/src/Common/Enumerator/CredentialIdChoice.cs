/*
 * Offers a credential item choice among Password, Passphrase and Credential.
 */
namespace IRP.Common.Enumerator
{
    public enum CredentialIdChoice
    {
        Password,
        Passphrase,
        Credential
    }
}
