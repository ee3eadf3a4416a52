using SBPublicKeyCrypto;

namespace SBSSHKeyStorage
{
	public partial class TElSSHKey
	{
		/// <summary>
		/// Setters the key classes of other stores (PKCS#11 tokens) use to fill a key from their
		/// objects: the key material is taken over (the key frees it), the private flag and the
		/// algorithm (SB_SSH_KEY_ALGORITHM_*) are stored as given.
		/// </summary>
		protected internal virtual void IntSetKeyMaterial(TElPublicKeyMaterial Value)
		{
			FKeyMaterial = Value;
		}

		protected internal virtual void IntSetIsPrivate(bool Value)
		{
			FIsPrivate = Value;
		}

		protected internal virtual void IntSetAlgorithm(int Value)
		{
			FAlgorithm = Value;
		}
	}

	/// <summary>Errors of the SSH key storages (a code, e.g. 88104, and the message).</summary>
	public class EElSSHKeyStorageError : SBBaseClasses.ESecureBlackboxError
	{
		public EElSSHKeyStorageError(string AMessage) : base(AMessage)
		{
		}

		public EElSSHKeyStorageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
	}
}

// named by a using of SBSSHPKCS11KeyStorage; no unit declares it
namespace SBSSH { }
