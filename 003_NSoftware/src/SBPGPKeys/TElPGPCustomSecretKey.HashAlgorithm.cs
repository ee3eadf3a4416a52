using System;

namespace SBPGPKeys
{
	/// <summary>
	/// The S2K hash of a secret key's protection, beside its EncryptionAlgorithm and Protection
	/// (TElPGPCustomSecretKey.cs); the glue's PGP key object (PGPKey.cs) reads the three together.
	/// </summary>
	public partial class TElPGPCustomSecretKey
	{
		/// <summary>
		/// Hash of the S2K that protects the secret MPIs (usage 254/255); for a key not protected that way, the hash
		/// the next protection will use. Setting it chooses the hash of the next ChangePassphrase.
		/// </summary>
		public int HashAlgorithm
		{
			get
			{
				if ((FKey.S2KUsage == 254) || (FKey.S2KUsage == 255))
					return FKey.S2K.HashAlgorithm;
				return FS2KHashAlgorithm;
			}
			set { FS2KHashAlgorithm = value; }
		}
	}
}
