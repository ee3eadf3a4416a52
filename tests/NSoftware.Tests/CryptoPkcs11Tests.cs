using System;
using Xunit;
using SBPKCS11Base;
using SBPKCS11Manager;

// PKCS#11: the function-name table behind the units' error messages
// (PKCS#11 v2.40 function list order, CKR names), the token manager's own checks, and the licence
// gate of the PKCS#11 certificate storage. The token calls themselves go through the library's native
// PKCS#11 proxy, which is not on this machine, so no module is opened here.
public class CryptoPkcs11Tests
{
	[Fact]
	public void FunctionCodesOfTheUnitsIndexTheStandardsFunctionList()
	{
		// The units pass these codes to PKCS11CheckError together with the call they make.
		string[] names = SBPKCS11Common.__Global.PKCS11_FuncNames;
		Assert.Equal(68, names.Length);
		Assert.Equal("C_Initialize", names[0]);
		Assert.Equal("C_GetSlotList", names[4]);
		Assert.Equal("C_InitToken", names[9]);
		Assert.Equal("C_CreateObject", names[20]);
		Assert.Equal("C_GetAttributeValue", names[24]);
		Assert.Equal("C_EncryptInit", names[29]);
		Assert.Equal("C_DecryptFinal", names[36]);
		Assert.Equal("C_SignInit", names[42]);
		Assert.Equal("C_VerifyInit", names[48]);
		Assert.Equal("C_GenerateKeyPair", names[59]);
		Assert.Equal("C_GenerateRandom", names[64]);
		Assert.Equal("C_WaitForSlotEvent", names[67]);

		SBPKCS11Base.__Global.PKCS11CheckError(0, 24, CKR.CKR_OK);
		EElPKCS11Error e = Assert.Throws<EElPKCS11Error>(() => SBPKCS11Base.__Global.PKCS11CheckError(0, 24, CKR.CKR_ATTRIBUTE_TYPE_INVALID));
		Assert.Equal(0x12, e.ErrorCode);
		Assert.Equal("PKCS#11 error CKR_ATTRIBUTE_TYPE_INVALID in function C_GetAttributeValue", e.Message);
		e = Assert.Throws<EElPKCS11Error>(() => SBPKCS11Base.__Global.PKCS11CheckError(0, 59, CKR.CKR_USER_NOT_LOGGED_IN));
		Assert.Equal("PKCS#11 error CKR_USER_NOT_LOGGED_IN in function C_GenerateKeyPair", e.Message);
		e = Assert.Throws<EElPKCS11Error>(() => SBPKCS11Base.__Global.PKCS11CheckError(0, 68, CKR.CKR_SIGNATURE_INVALID));
		Assert.Equal("PKCS#11 error CKR_SIGNATURE_INVALID in function UNKNOWN", e.Message);
	}

	[Fact]
	public void ManagerRefusesSessionWorkBeforeAModuleIsOpened()
	{
		TElPKCS11Manager m = new TElPKCS11Manager();
		Assert.Equal("PKCS#11 storage is not opened", Assert.Throws<EPKCS11ManagerError>(() => m.OpenSession(0, true)).Message);
		Assert.Throws<EPKCS11ManagerError>(() => m.Login(1, "1234"));
		Assert.Throws<EPKCS11ManagerError>(() => m.RefreshObjects());
		Assert.Equal(0, m.ObjectCount);
		Assert.Throws<EPKCS11ManagerError>(() => m.get_Objects(0));
		m.Close();
	}

	[Fact]
	public void TokenKeyKeepsItsHandleAndPropertiesAndNeedsAModuleToGenerate()
	{
		SBCryptoProvPKCS11.TElPKCS11CryptoProvider prov = new SBCryptoProvPKCS11.TElPKCS11CryptoProvider();
		(prov.Options as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).IgnoreReportedSupportedAlgorithms = true;
		SBCryptoProv.TElCustomCryptoKey key = prov.CreateKey(SBConstants.__Global.SB_ALGORITHM_PK_RSA, 0, null);
		Assert.False(key.IsValid);
		Assert.Equal("", key.KeyHandle);

		byte[] label = System.Text.Encoding.ASCII.GetBytes("signing key");
		key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_LABEL, label);
		key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_LABEL, label);
		Assert.Equal(label, key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_LABEL, null));
		key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64(0x2A));
		Assert.True(key.IsValid);
		Assert.Equal("42", key.KeyHandle);
		Assert.Equal(0x2A, SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, null), 0));

		SBCryptoProv.TElCustomCryptoKey fresh = prov.CreateKey(SBConstants.__Global.SB_ALGORITHM_PK_RSA, 0, null);
		SBBaseClasses.ESecureBlackboxError e = Assert.ThrowsAny<SBBaseClasses.ESecureBlackboxError>(() => fresh.Generate(2048, null, null, null));
		Assert.Equal(88105, e.ErrorCode);
	}

	[Fact]
	public void CertStorageOpenIsBehindTheLicenceCheck()
	{
		SBPKCS11CertStorage.TElPKCS11CertStorage stg = new SBPKCS11CertStorage.TElPKCS11CertStorage();
		stg.DLLName = "/usr/lib/softhsm/libsofthsm2.so";
		Assert.Throws<SBBaseClasses.EElLicenseError>(() => stg.Open());
	}
}
