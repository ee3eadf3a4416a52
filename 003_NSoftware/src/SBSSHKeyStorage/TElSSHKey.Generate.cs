using System;

namespace SBSSHKeyStorage
{
	/// <summary>
	/// Key generation of the SSH key (the key manager core's Generate calls it; no file of the tree holds it): the
	/// library's key material makes the key; RSA, DSS and ECDSA keys are read back through the key's own binary
	/// private-key reader (the material's DER), EdDSA keys take the shares as Import(certificate) does. A new key is
	/// private and public, in the OpenSSH format.
	/// </summary>
	public partial class TElSSHKey
	{
		/// <summary>RSA (0), DSS (1) or ECDSA (2: the NIST curve of that size, 256/384/521) key of the given size.</summary>
		public void Generate(int Algorithm, int Bits)
		{
			if (Algorithm == 2)
			{
				// the EC material ignores the bit count; the SSH curves nistp256/384/521 are entries 0..2
				if (Bits == 256)
					GenerateEC(0);
				else if (Bits == 384)
					GenerateEC(1);
				else if (Bits == 521)
					GenerateEC(2);
				else
					throw new EElSSHKeyStorageError(SB_SSH_E_KEY_FORMAT_UNSUPPORTED, "Unsupported key size");
				return;
			}
			SBPublicKeyCrypto.TElPublicKeyMaterial material;
			switch (Algorithm)
			{
				case 0:
					material = new SBPublicKeyCrypto.TElRSAKeyMaterial();
					break;
				case 1:
					material = new SBPublicKeyCrypto.TElDSAKeyMaterial();
					break;
				default:
					throw new EElSSHKeyStorageError(SB_SSH_E_KEY_FORMAT_UNSUPPORTED, "Unsupported key algorithm");
			}
			try
			{
				material.Generate(Bits);
				LoadGeneratedSecret(material);
			}
			finally
			{
				object o = material;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}

		/// <summary>ECDSA key on an SSH curve (index of SSH2CurveIdentifierStrings).</summary>
		public void GenerateEC(int Curve)
		{
			if (Curve < 0 || Curve >= SBSSHConstants.__Global.SSH2EllipticCurvesConversionTable.Length)
				throw new EElSSHKeyStorageError(SB_SSH_E_KEY_FORMAT_UNSUPPORTED, "Unsupported curve");
			SBPublicKeyCrypto.TElECKeyMaterial material = new SBPublicKeyCrypto.TElECKeyMaterial();
			try
			{
				material.Curve = SBSSHConstants.__Global.SSH2EllipticCurvesConversionTable[Curve];
				material.Generate();
				LoadGeneratedSecret(material);
			}
			finally
			{
				object o = material;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}

		/// <summary>EdDSA key: curve 12 (Ed25519) or 13 (Ed448).</summary>
		public void GenerateEdDSA(int Curve)
		{
			SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant variant;
			if (Curve == 12)
				variant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519;
			else if (Curve == 13)
				variant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd448;
			else
				throw new EElSSHKeyStorageError(SB_SSH_E_KEY_FORMAT_UNSUPPORTED, "Unsupported curve");
			SBPublicKeyCrypto.TElEdDSAKeyMaterial material = new SBPublicKeyCrypto.TElEdDSAKeyMaterial();
			try
			{
				material.Variant = variant;
				material.Generate(0);
				Clear();
				FAlgorithm = 3;
				FCurveID = Curve;
				FECEdPublic = material.PublicShare;
				FECEdPrivate = material.SecretShare;
				FIsPrivate = true;
				FIsPublic = true;
				FKeyFormat = TSBSSHKeyFormat.kfOpenSSH;
			}
			finally
			{
				object o = material;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}

		void LoadGeneratedSecret(SBPublicKeyCrypto.TElPublicKeyMaterial material)
		{
			byte[] secret;
			if (material is SBPublicKeyCrypto.TElECKeyMaterial)
			{
				// the EC material's own export is its provider's form; the key reads SEC 1 ECPrivateKey (as it writes it)
				SBPublicKeyCrypto.TElECKeyMaterial ec = (SBPublicKeyCrypto.TElECKeyMaterial)material;
				secret = null;
				int size = 0;
				SBECDSA.__Global.EncodePrivateKey(ec.D, ec.QX, ec.QY, ec.Curve, ref secret, ref size);
				SBUtils.__Global.SetLength(ref secret, size);
				SBECDSA.__Global.EncodePrivateKey(ec.D, ec.QX, ec.QY, ec.Curve, ref secret, ref size);
				SBUtils.__Global.SetLength(ref secret, size);
			}
			else
				secret = material.SaveSecret();
			int rc = LoadPrivateKey(secret, secret != null ? secret.Length : 0, "");
			if (rc != 0)
				throw new EElSSHKeyStorageError(rc, "Failed to generate key");
			FKeyFormat = TSBSSHKeyFormat.kfOpenSSH;
		}
	}
}
