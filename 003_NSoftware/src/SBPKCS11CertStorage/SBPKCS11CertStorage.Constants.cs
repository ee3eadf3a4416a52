using System;

namespace SBPKCS11CertStorage
{
	/// <summary>
	/// Bits of TElPKCS11CertStorage.PKCS11Options that the unit names. The storage tests the others
	/// by number (1, 2, 4, 8, 16, 32, 64, 256, 512, 2048, 4096); psoLoadCertificatesASAP takes the
	/// first bit none of them uses.
	/// </summary>
	public static class TSBPKCS11CertStoragePKCS11Options
	{
		public const int psoLoadCertificatesASAP = 128;
	}

	/// <summary>Values of TElX509Certificate.BelongsTo, as the storages set them (SBX509's BT_* constants).</summary>
	public static class TSBCertStorageType
	{
		public const int ctPKCS11 = SBX509.__Global.BT_PKCS11;
	}
}
