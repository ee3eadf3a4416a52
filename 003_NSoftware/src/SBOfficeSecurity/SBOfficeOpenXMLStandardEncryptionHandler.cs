/*
 * Encrypts and decrypts an Open XML package with AES in ECB mode using a password, and reads or
 * writes the EncryptionInfo record that lets a password be tested before any data is decrypted.
 * GenerateEncryptionKey derives the key from the password and a 16-byte salt, then caches it in
 * FEncryptionKey until the password or algorithm changes. When writing, whichever of EncryptStream
 * or SaveToStream runs first calls GenerateEncryptionInfo to create the salt and the encrypted
 * verifier pair. The other finds the salt already set and reuses it, so the stored verifier
 * matches the key used for the data. When reading, LoadFromStream fills the salt and verifier
 * fields, IsPasswordValid checks the password against them and caches the answer, and
 * DecryptStream refuses to run unless that check passes.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

using SBUtils;
using SBOffice;
using SBBaseClasses;

namespace SBOfficeSecurity {
/// <summary>
/// Handler for the standard Open XML encryption scheme; FEncryptionAlgorithm holds one of three
/// algorithm codes that the save, load and transform-info methods each map to their own header
/// values.
/// </summary>
public class TElOfficeOpenXMLStandardEncryptionHandler : TElOfficeOpenXMLCustomEncryptionHandler {

/// <summary>
/// Singleton factory that lets the framework create this handler by type, with or without an owner
/// component.
/// </summary>
public new class MetaClass: TElOfficeOpenXMLCustomEncryptionHandler.MetaClass {
public static readonly new MetaClass Instance;
protected MetaClass():base() {}
static MetaClass() {
Instance = new MetaClass();
}
public override System.Type ActualType() {
return typeof(TElOfficeOpenXMLStandardEncryptionHandler);
}
public override object @new(TSBComponentBase Owner) {
return new TElOfficeOpenXMLStandardEncryptionHandler(Owner);
}
public override object @new() {
return new TElOfficeOpenXMLStandardEncryptionHandler();
}
}

/// <summary>
/// One of 28677, 28678 or 28679 once set through the property or loaded; the constructor leaves it
/// 0 and Reset sets 28679.
/// </summary>
private int FEncryptionAlgorithm;

/// <summary>
/// An empty salt means no encryption info exists yet; several methods test its length to decide
/// whether to generate info, whether edits are still allowed, or whether the document is encrypted
/// at all.
/// </summary>
private byte[] FSalt;

/// <summary>
/// The random verifier encrypted with the derived key; decrypting and hashing it back is how a
/// password is checked.
/// </summary>
private byte[] FEncryptedVerifier;

/// <summary>
/// Hash of the verifier, extended to a whole number of cipher blocks and then encrypted, since no
/// padding is used.
/// </summary>
private byte[] FEncryptedVerifierHash;

/// <summary>
/// Length of the unpadded verifier hash; only this many leading bytes of the decrypted hash are
/// meaningful.
/// </summary>
private int FVerifierHashSize;

/// <summary>
/// Cached derived key; an empty array means it must be derived again from FPassword and FSalt.
/// </summary>
private byte[] FEncryptionKey;

private string FPassword;

/// <summary>
/// Result of the last password check, valid only while FPasswordChecked is true.
/// </summary>
private bool FPasswordValid;

private bool FPasswordChecked;

/// <summary>
/// Creates a new salt and verifier and stores the encrypted verifier and its hash; the salt must be
/// filled before GenerateEncryptionKey runs because the key derivation reads it.
/// </summary>
private void GenerateEncryptionInfo()

{
	SBSymmetricCrypto.TElAESSymmetricCrypto vCrypto = default(SBSymmetricCrypto.TElAESSymmetricCrypto);
	SBSymmetricCrypto.TElSymmetricKeyMaterial vKeyMaterial = default(SBSymmetricCrypto.TElSymmetricKeyMaterial);
	SBHashFunction.TElHashFunction vHash = default(SBHashFunction.TElHashFunction);

	byte[] vVerifierBuffer = null;
	byte[] vVerifierHash = null;
	try {
		// Both the salt and the verifier are 16 random bytes; a 16-byte verifier is exactly one
		// AES block, so it encrypts without padding.
		SBUtils.__Global.SetLength(ref FSalt, 16);
		SBUtils.__Global.SetLength(ref vVerifierBuffer, 16);
		SBRandom.__Global.SBRndGenerate(ref FSalt, (FSalt != null) ? FSalt.Length : 0);
		SBRandom.__Global.SBRndGenerate(ref vVerifierBuffer, (vVerifierBuffer != null) ? vVerifierBuffer.Length : 0);

		// The same hash algorithm code is used here, in key derivation and in IsPasswordValid, so
		// the verifier check compares like with like.
		vHash = new SBHashFunction.TElHashFunction(28929, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
		try {
			vHash.Update(vVerifierBuffer, (int)(0), ((vVerifierBuffer != null) ? vVerifierBuffer.Length : 0));
			vVerifierHash = vHash.Finish();
		} finally {
			object vObj = vHash;
			SBUtils.__Global.FreeAndNil(ref vObj);
		}
		// Recorded before the hash is extended to a block multiple below, so readers know how many
		// bytes to compare.
		this.FVerifierHashSize = (vVerifierHash != null) ? vVerifierHash.Length : 0;

		vKeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
		vCrypto = new SBSymmetricCrypto.TElAESSymmetricCrypto(FEncryptionAlgorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmECB, FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
		try {
			// Uses the cached key if one exists, otherwise derives it from the password and the
			// salt just generated.
			vKeyMaterial.Key = GenerateEncryptionKey();
			vCrypto.KeyMaterial = vKeyMaterial;

			//set padding to exactly as MS Office does
			vCrypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;

			//Encrypt verifier
			vCrypto.InitializeEncryption();

			// The output buffer is sized to the input because ECB without padding produces exactly
			// as many bytes as it consumes.
			SBUtils.__Global.SetLength(ref FEncryptedVerifier, (vVerifierBuffer != null) ? vVerifierBuffer.Length : 0);
			int vOutputDataLen = (FEncryptedVerifier != null) ? FEncryptedVerifier.Length : 0;
			vCrypto.EncryptUpdate(vVerifierBuffer, (int)(0), ((vVerifierBuffer != null) ? vVerifierBuffer.Length : 0), ref FEncryptedVerifier, (int)(0), ref vOutputDataLen);

			// Rounds the hash length up to a multiple of the block size so that unpadded ECB can
			// encrypt it; a 20-byte hash with 16-byte blocks gives ((20-1)/16+1)*16 = 32.
			SBUtils.__Global.SetLength(ref vVerifierHash, (((((vVerifierHash != null) ? vVerifierHash.Length : 0) - 1) / vCrypto.BlockSize + 1) * vCrypto.BlockSize));
			SBUtils.__Global.SetLength(ref FEncryptedVerifierHash, (vVerifierHash != null) ? vVerifierHash.Length : 0);
			vOutputDataLen = (FEncryptedVerifierHash != null) ? FEncryptedVerifierHash.Length : 0;
			vCrypto.EncryptUpdate(vVerifierHash, (int)(0), ((vVerifierHash != null) ? vVerifierHash.Length : 0), ref FEncryptedVerifierHash, (int)(0), ref vOutputDataLen);
		} finally {
			object vObj = vCrypto;
			SBUtils.__Global.FreeAndNil(ref vObj);
			vObj = vKeyMaterial;
			SBUtils.__Global.FreeAndNil(ref vObj);
		}
	} finally {
		SBUtils.__Global.ReleaseArray(ref vVerifierBuffer);
		SBUtils.__Global.ReleaseArray(ref vVerifierHash);
	}
}

/// <summary>
/// Derives the AES key from FPassword and FSalt, or returns a copy of the cached key when one
/// exists; the result is also stored in FEncryptionKey for later calls.
/// </summary>
private byte[] GenerateEncryptionKey()

{
	byte[] GenerateEncryptionKey_result;
	SBHashFunction.TElHashFunction vHash = default(SBHashFunction.TElHashFunction);

	uint vBlockIndex = 0;
	byte[] vAltHash = null;
	byte[] vTemp = null;
	byte[] vX1 = null;
	byte[] vX2 = null;
	// Any setter that changes inputs to the derivation empties FEncryptionKey so this shortcut is
	// skipped.
	if (((FEncryptionKey != null) ? FEncryptionKey.Length : 0) > 0) {
		GenerateEncryptionKey_result = (FEncryptionKey != null) ? (byte[])FEncryptionKey.Clone() : null;
		return GenerateEncryptionKey_result;
	}

	vHash = new SBHashFunction.TElHashFunction(28929, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
	try {
		vHash.Update(FSalt, (int)(0), ((FSalt != null) ? FSalt.Length : 0));
		// The password is hashed as UTF-16 little-endian bytes after the salt, giving H0 =
		// hash(salt + password).
		vTemp = System.Text.Encoding.Unicode.GetBytes(FPassword);
		vHash.Update(vTemp, (int)(0), ((vTemp != null) ? vTemp.Length : 0));
		// Reuses the buffer as a 4-byte slot for the 32-bit counter that each round below writes
		// into it.
		SBUtils.__Global.SetLength(ref vTemp, 4);
		FEncryptionKey = vHash.Finish();

		// Runs 50000 rounds; each one hashes the round index followed by the previous hash, so
		// round i computes hash(i + H).
		for (vBlockIndex = 0; vBlockIndex <= 50000 - 1; vBlockIndex++) {
			vHash.Reset();
			SBOfficeBinaryCore.__Global.UInt32ToBuffer(ref vTemp, (int)(0), vBlockIndex);
			vHash.Update(vTemp, (int)(0), ((vTemp != null) ? vTemp.Length : 0));
			vHash.Update(FEncryptionKey);
			FEncryptionKey = vHash.Finish();
		}
		// One last hash of the iterated value followed by block index 0, with the index placed
		// after the hash this time.
		vHash.Reset();
		vBlockIndex = 0;
		vHash.Update(FEncryptionKey, (int)(0), ((FEncryptionKey != null) ? FEncryptionKey.Length : 0));
		SBOfficeBinaryCore.__Global.UInt32ToBuffer(ref vTemp, (int)(0), vBlockIndex);
		vHash.Update(vTemp, (int)(0), ((vTemp != null) ? vTemp.Length : 0));
		FEncryptionKey = vHash.Finish();

		// Builds a 64-byte block filled with 54 and XORs the key bytes into its start, then hashes
		// it to get X1.
		SBUtils.__Global.SetLength(ref vTemp, 64);
		SBUtils.__Global.FillChar(vTemp, 64, (byte)54, (int)(0));
		if (FEncryptionKey != null)
			for (int i = 0; i < FEncryptionKey.Length; i++) 
			vTemp[i] = (byte)(FEncryptionKey[i] ^ 54);
		vHash.Reset();
		vHash.Update(vTemp, (int)(0), ((vTemp != null) ? vTemp.Length : 0));
		vX1 = vHash.Finish();
		// Refills the same 64 bytes with 92, overwriting the previous block, and XORs the key in
		// again to get X2.
		SBUtils.__Global.FillChar(vTemp, 64, (byte)92, (int)(0));
		if (FEncryptionKey != null)
			for (int i = 0; i < FEncryptionKey.Length; i++) 
			vTemp[i] = (byte)(FEncryptionKey[i] ^ 92);
		vHash.Reset();
		vHash.Update(vTemp, (int)(0), ((vTemp != null) ? vTemp.Length : 0));
		vX2 = vHash.Finish();
		// X1 and X2 are concatenated and then cut to the key length the algorithm code needs.
		vAltHash = SBUtils.__Global.SBConcatArrays(vX1, vX2);
		// 28677 and 28678 are the codes that SaveToStream pairs with key sizes 128 and 192 bits,
		// so they keep 16 and 24 bytes; every other value keeps 32.
		if ((int)(FEncryptionAlgorithm) == 28677)
			SBUtils.__Global.SetLength(ref vAltHash, 16);
		else if ((int)(FEncryptionAlgorithm) == 28678)
			SBUtils.__Global.SetLength(ref vAltHash, 24);
		else
			SBUtils.__Global.SetLength(ref vAltHash, 32);
		FEncryptionKey = vAltHash;
	} finally {
		object vObj = vHash;
		SBUtils.__Global.FreeAndNil(ref vObj);
		SBUtils.__Global.ReleaseArray(ref vTemp);
		SBUtils.__Global.ReleaseArray(ref vX1);
		SBUtils.__Global.ReleaseArray(ref vX2);
	}

	GenerateEncryptionKey_result = vAltHash;
	return GenerateEncryptionKey_result;
}

/// <summary>
/// Accepts only the three supported codes, and only before any salt exists, because changing the
/// algorithm after the verifier is built would make it unreadable with the new key.
/// </summary>
private void SetEncryptionAlgorithm(int Value)

{
	// A salt exists once info has been loaded or generated, so the algorithm is fixed from then
	// on.
	if (((FSalt != null) ? FSalt.Length : 0) != 0) {
		throw new SBOfficeCommon.EElOfficeSecurityError(733463, "Cannot modify encryption handler properties (document already encrypted)");
	}
	if ((int)(Value) != 28677 && (int)(Value) != 28678 && (int)(Value) != 28679) {
		throw new SBOfficeCommon.EElOfficeSecurityError(733441, "Unsupported algorithm ({0})", Value);
	}
	FEncryptionAlgorithm = Value;

	// clear encryptionkey becasue not valid anymore
	SBUtils.__Global.SetLength(ref FEncryptionKey, 0);
}

/// <summary>
/// Changing the password empties the key cache and the password-check flag so the next
/// IsPasswordValid call tests the new password.
/// </summary>
private void SetPassword(string Value)

{
	// Null and empty strings are both rejected here; the limit of 255 characters counts UTF-16
	// code units.
	if (((Value != null) ? Value.Length : 0) <= 0) {
		throw new SBOfficeCommon.EElOfficeSecurityError(733466, "Password is too short");
	}
	if (((Value != null) ? Value.Length : 0) > 255) {
		throw new SBOfficeCommon.EElOfficeSecurityError(733467, "Password is too long");
	}
	FPassword = Value;
	FPasswordChecked = false;

	// clear encrption key becasue not valid anymore
	SBUtils.__Global.SetLength(ref FEncryptionKey, 0);
}

/// <summary>
/// Accepts only Open XML documents whose encryption version is 3.2 or 4.2.
/// </summary>
protected internal override bool IsEncryptionVersionSupported(SBOfficeCommon.TSBOfficeVersion Version, SBOfficeCommon.TSBOfficeDocumentFormat DocumentFormat)

{
	bool IsEncryptionVersionSupported_result;
	IsEncryptionVersionSupported_result = (DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.dfOpenXML) && (Version.Major == 3 || Version.Major == 4) && Version.Minor == 2;
	return IsEncryptionVersionSupported_result;
}

protected internal override TElOfficeCustomSecurityHandler NewInstance( )

{
	TElOfficeCustomSecurityHandler NewInstance_result;
	NewInstance_result = new TElOfficeOpenXMLStandardEncryptionHandler();
	return NewInstance_result;
}

/// <summary>
/// Parses an EncryptionInfo record, checks its header against the values SaveToStream writes, and
/// copies the salt and verifier fields into this handler.
/// </summary>
protected internal override void LoadFromStream(System.IO.Stream Stream)

{
	SBOfficeBinaryCore.TElOfficeEncryptionInfoV2 vEncryptionInfo = new SBOfficeBinaryCore.TElOfficeEncryptionInfoV2();

	try {
		// Set before parsing so the reader knows the encrypted verifier hash length, which matches
		// 20 bytes rounded up to two 16-byte blocks.
		vEncryptionInfo.EncryptionVerifier.ExpectedEncryptedVerifierHashSize = 32;
		vEncryptionInfo.LoadFromStream(Stream);
	
		// After masking with 44, the flags must equal 36, the value SaveToStream writes; both the
		// outer flags and the header's own copy are checked.
		if ((vEncryptionInfo.EncryptionHeaderFlags & 44) != 36)
			throw new SBOfficeCommon.EElOfficeSecurityError(733446, "Invalid EncryptionHeader flags");
		
		if ((vEncryptionInfo.EncryptionHeader.Flags & 44) != 36)
			throw new SBOfficeCommon.EElOfficeSecurityError(733446, "Invalid EncryptionHeader flags");
	
		// Reverse of the mapping in SaveToStream: header AlgID 26126, 26127 and 26128 become
		// algorithm codes 28677, 28678 and 28679.
		if (vEncryptionInfo.EncryptionHeader.AlgID == 26126)
			FEncryptionAlgorithm = 28677;
		else if (vEncryptionInfo.EncryptionHeader.AlgID == 26127)
			FEncryptionAlgorithm = 28678;
		else if (vEncryptionInfo.EncryptionHeader.AlgID == 26128)
			FEncryptionAlgorithm = 28679;
		else
			throw new SBOfficeCommon.EElOfficeSecurityError(733447, "Invalid encryption algorithm");

		if (vEncryptionInfo.EncryptionHeader.AlgIDHash != 32772)
			throw new SBOfficeCommon.EElOfficeSecurityError(733448, "Invalid hash algorithm");
	
		// The declared key size in bits must agree with the algorithm; for example 28678 with
		// KeySize 256 is rejected.
		if (((int)(FEncryptionAlgorithm) == 28677 && vEncryptionInfo.EncryptionHeader.KeySize != 128u) || ((int)(FEncryptionAlgorithm) == 28678 && vEncryptionInfo.EncryptionHeader.KeySize != 192u) || ((int)(FEncryptionAlgorithm) == 28679 && vEncryptionInfo.EncryptionHeader.KeySize != 256u))
			throw new SBOfficeCommon.EElOfficeSecurityError(733449, "Invalid encryption algorithm key size");

		// Only a 16-byte salt is accepted, the same size GenerateEncryptionInfo creates.
		if (((vEncryptionInfo.EncryptionVerifier.Salt != null) ? vEncryptionInfo.EncryptionVerifier.Salt.Length : 0) != 16)
			throw new SBOfficeCommon.EElOfficeSecurityError(733450, "Invalid EncryptionVerifier salt size");
	
		FSalt = vEncryptionInfo.EncryptionVerifier.Salt;
		FEncryptedVerifier = vEncryptionInfo.EncryptionVerifier.EncryptedVerifier;
		FEncryptedVerifierHash = vEncryptionInfo.EncryptionVerifier.EncryptedVerifierHash;
		FVerifierHashSize = (int)vEncryptionInfo.EncryptionVerifier.VerifierHashSize;
	} finally {
		object vObj = vEncryptionInfo;
		SBUtils.__Global.FreeAndNil(ref vObj);
	}
}

/// <summary>
/// Writes the EncryptionInfo record, generating the salt and verifier first if EncryptStream has
/// not already done so.
/// </summary>
protected internal override void SaveToStream(System.IO.Stream Stream)

{
	SBOfficeBinaryCore.TElOfficeEncryptionInfoV2 vEncryptionInfo = new SBOfficeBinaryCore.TElOfficeEncryptionInfoV2();

	try {
		// Skipped when the salt already exists, so a prior EncryptStream call and this record
		// share the same salt and verifier.
		if (((FSalt != null) ? FSalt.Length : 0) == 0)
			GenerateEncryptionInfo();

		vEncryptionInfo.EncryptionHeaderFlags = 36;

		vEncryptionInfo.EncryptionHeader.Flags = 36;
		if ((int)(FEncryptionAlgorithm) == 28677)
			vEncryptionInfo.EncryptionHeader.AlgID = 26126;
		else if ((int)(FEncryptionAlgorithm) == 28678)
			vEncryptionInfo.EncryptionHeader.AlgID = 26127;
		else if ((int)(FEncryptionAlgorithm) == 28679)
			vEncryptionInfo.EncryptionHeader.AlgID = 26128;
		else
			throw new SBOfficeCommon.EElOfficeSecurityError(733441, "Unsupported algorithm ({0})", FEncryptionAlgorithm);
		vEncryptionInfo.EncryptionHeader.AlgIDHash = 32772;
		if ((int)(FEncryptionAlgorithm) == 28677)
			vEncryptionInfo.EncryptionHeader.KeySize = 128;
		else if ((int)(FEncryptionAlgorithm) == 28678)
			vEncryptionInfo.EncryptionHeader.KeySize = 192;
		else
			vEncryptionInfo.EncryptionHeader.KeySize = 256;

		// Fixed provider type and provider name written into the header for every algorithm.
		vEncryptionInfo.EncryptionHeader.ProviderType = 24u;
		vEncryptionInfo.EncryptionHeader.CSPName = "Microsoft Enhanced RSA and AES Cryptographic Provider";

		vEncryptionInfo.EncryptionVerifier.Salt = FSalt;
		vEncryptionInfo.EncryptionVerifier.EncryptedVerifier = FEncryptedVerifier;
		vEncryptionInfo.EncryptionVerifier.EncryptedVerifierHash = FEncryptedVerifierHash;
		vEncryptionInfo.EncryptionVerifier.VerifierHashSize = (uint)FVerifierHashSize;

		vEncryptionInfo.SaveToStream(Stream);
	} finally {
		object vObj = vEncryptionInfo;
		SBUtils.__Global.FreeAndNil(ref vObj);
	}
}

protected internal override SBOfficeCommon.TSBOfficeVersion GetEncryptionVersionInfo( )

{
	SBOfficeCommon.TSBOfficeVersion GetEncryptionVersionInfo_result;
	GetEncryptionVersionInfo_result.Major = 3;
	GetEncryptionVersionInfo_result.Minor = 2;
	return GetEncryptionVersionInfo_result;
}

/// <summary>
/// Describes the cipher in the transform info stream; any algorithm value other than 28677 or 28678
/// is written as AES-256.
/// </summary>
protected internal override void WriteEncryptionTransformInfo(System.IO.Stream Stream)

{
	SBOfficeBinaryCore.TElOfficeEncryptionTransformInfo vTransformInfo = new SBOfficeBinaryCore.TElOfficeEncryptionTransformInfo();

	try {
		if ((int)(FEncryptionAlgorithm) == 28677)
			vTransformInfo.EncryptionName = "AES-128";
		else if ((int)(FEncryptionAlgorithm) == 28678)
			vTransformInfo.EncryptionName = "AES-192";
		else
			vTransformInfo.EncryptionName = "AES-256";
		vTransformInfo.EncryptionBlockSize = 16u;
		vTransformInfo.CipherMode = 0;
		vTransformInfo.SaveToStream(Stream);
	} finally {
		object vObj = vTransformInfo;
		SBUtils.__Global.FreeAndNil(ref vObj);
	}
}

/// <summary>
/// Reads an 8-byte plaintext length, decrypts the rest of Source into Dest, then cuts Dest to that
/// length to drop the padding from the last block.
/// </summary>
protected internal override void DecryptStream(System.IO.Stream Source, System.IO.Stream Dest)

{
	SBSymmetricCrypto.TElAESSymmetricCrypto vCrypto = default(SBSymmetricCrypto.TElAESSymmetricCrypto);
	SBSymmetricCrypto.TElSymmetricKeyMaterial vKeyMaterial = default(SBSymmetricCrypto.TElSymmetricKeyMaterial);

	byte[] vDataSize = null;
	// The password check runs before anything is read from Source, so a wrong password leaves both
	// streams untouched.
	if (!IsPasswordValid())
		throw new SBOfficeCommon.EElOfficeSecurityError(733444, "Invalid password");

	try {
		// The package begins with its plaintext size as a 64-bit value in the first 8 bytes.
		SBUtils.__Global.SetLength(ref vDataSize, 8);
		if (Source.Read(vDataSize, (int)(0), (int)(8)) != 8)
			throw new SBOfficeCommon.EElOfficeSecurityError(733461, "Failed to read data size from EncryptedPackage");

		long vDataSizeValue = SBOfficeBinaryCore.__Global.BufferToInt64(vDataSize, 0);

		// The remaining ciphertext must be at least as long as the stated plaintext; for example a
		// size of 100 needs at least 100 bytes after the prefix.
		if (Source.Length - Source.Position < vDataSizeValue)
			throw new SBOfficeCommon.EElOfficeSecurityError(733445, "Invalid EncryptedPackage stream size value");

		vKeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
		vCrypto = new SBSymmetricCrypto.TElAESSymmetricCrypto(FEncryptionAlgorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmECB, FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
		try {
			vKeyMaterial.Key = GenerateEncryptionKey();
			vCrypto.KeyMaterial = vKeyMaterial;
			vCrypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
			vCrypto.Decrypt(Source, Dest, 0);
		} finally {
			object vObj = vCrypto;
			SBUtils.__Global.FreeAndNil(ref vObj);
			vObj = vKeyMaterial;
			SBUtils.__Global.FreeAndNil(ref vObj);
		}
		// Moves the position back before truncating so it does not point past the new end; for
		// example 112 decrypted bytes with size 100 leave Dest at length 100.
		if (Dest.Position > vDataSizeValue)
			Dest.Position = vDataSizeValue;
		Dest.SetLength(vDataSizeValue);
	} finally {
		SBUtils.__Global.ReleaseArray(ref vDataSize);
	}
}

/// <summary>
/// Writes the 8-byte plaintext length to Dest and then the AES-ECB ciphertext of everything from
/// Source's current position to its end.
/// </summary>
protected internal override void EncryptStream(System.IO.Stream Source, System.IO.Stream Dest)

{
	SBSymmetricCrypto.TElAESSymmetricCrypto vCrypto = default(SBSymmetricCrypto.TElAESSymmetricCrypto);
	SBSymmetricCrypto.TElSymmetricKeyMaterial vKeyMaterial = default(SBSymmetricCrypto.TElSymmetricKeyMaterial);

	long vDataSize = 0;
	byte[] vDataSizeBuffer = null;
	// Generates the salt and verifier only if none exist yet, so the key used here matches the
	// verifier that SaveToStream later writes.
	if (((FSalt != null) ? FSalt.Length : 0) == 0)
		GenerateEncryptionInfo();

	try {
		// Only the bytes after Source's current position are counted and encrypted.
		vDataSize = Source.Length - Source.Position;
		SBUtils.__Global.SetLength(ref vDataSizeBuffer, 8);
		SBOfficeBinaryCore.__Global.Int64ToBuffer(ref vDataSizeBuffer, (int)(0), vDataSize);
		Dest.Write(vDataSizeBuffer, (int)(0), (int)(8));

		vKeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
		vCrypto = new SBSymmetricCrypto.TElAESSymmetricCrypto(FEncryptionAlgorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmECB, FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
		try {
			vKeyMaterial.Key = GenerateEncryptionKey();
			vCrypto.KeyMaterial = vKeyMaterial;
	
			//set padding to pkcs5 to match windows encryption by default
			//microsoft will only set the output size (used by office to remove extra bytes at the end not in HMAC)
			//if the data size is not a multiple of the block size, if the padding is not the default
			vCrypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
			// Padding is added only when the length is not a block multiple: 100 bytes (100 % 16 =
			// 4) use PKCS5, while 96 bytes stay unpadded.
			if ((vDataSize % vCrypto.BlockSize) > 0)
				vCrypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
			vCrypto.Encrypt(Source, Dest);
		} finally {
			object vObj = vCrypto;
			SBUtils.__Global.FreeAndNil(ref vObj);
			vObj = vKeyMaterial;
			SBUtils.__Global.FreeAndNil(ref vObj);
		}
	} finally {
		SBUtils.__Global.ReleaseArray(ref vDataSizeBuffer);
	}
}

/// <summary>
/// Starts with algorithm 0, which SaveToStream rejects, and with empty salt, verifier and key
/// arrays, so nothing counts as encrypted yet.
/// </summary>
public TElOfficeOpenXMLStandardEncryptionHandler(TSBComponentBase Owner) : base(Owner)

{
	FEncryptionAlgorithm = (int)0;
	FSalt = SBUtils.__Global.EmptyArray();
	FEncryptedVerifier = SBUtils.__Global.EmptyArray();
	FEncryptedVerifierHash = SBUtils.__Global.EmptyArray();
	FVerifierHashSize = (int)0;
	FEncryptionKey = SBUtils.__Global.EmptyArray();
	FPassword = "";
	FPasswordValid = false;
	FPasswordChecked = false;
}

public TElOfficeOpenXMLStandardEncryptionHandler() : this(null)

{}

public override void Destroy( )

{
	// clear all secrets

	SBUtils.__Global.ReleaseArray(ref FSalt);
	SBUtils.__Global.ReleaseArray(ref FEncryptedVerifier);
	SBUtils.__Global.ReleaseArray(ref FEncryptedVerifierHash);
	SBUtils.__Global.ReleaseArray(ref FEncryptionKey, true);
	SBUtils.__Global.ReleaseString(ref FPassword, true);
	base.Destroy();
}

public override string GetName( )

{
	string GetName_result;
	GetName_result = "Open XML Standard Encryption";
	return GetName_result;
}

/// <summary>
/// Returns the handler to a fresh state with algorithm 28679; clearing the salt allows the
/// algorithm to be changed again and forces new info on the next encryption.
/// </summary>
public override void Reset( )

{
	FEncryptionAlgorithm = 28679;
	FVerifierHashSize = (int)0;
	FPassword = "";
	FPasswordChecked = false;

	SBUtils.__Global.SetLength(ref FSalt, 0);
	SBUtils.__Global.SetLength(ref FEncryptedVerifier, 0);
	SBUtils.__Global.SetLength(ref FEncryptedVerifierHash, 0);
	SBUtils.__Global.SetLength(ref FEncryptionKey, 0);
}

/// <summary>
/// Decrypts the stored verifier and its hash with the key derived from the current password, hashes
/// the decrypted verifier, and compares it with the decrypted hash; the answer is cached until the
/// password changes.
/// </summary>
public bool IsPasswordValid( )

{
	bool IsPasswordValid_result;
	SBSymmetricCrypto.TElAESSymmetricCrypto vCrypto = default(SBSymmetricCrypto.TElAESSymmetricCrypto);
	SBSymmetricCrypto.TElSymmetricKeyMaterial vKeyMaterial = default(SBSymmetricCrypto.TElSymmetricKeyMaterial);
	SBHashFunction.TElHashFunction vHash = default(SBHashFunction.TElHashFunction);

	byte[] vTempBuffer = null;
	byte[] vTempBuffer2 = null;
	byte[] vVerifierHash = null;
	// With no salt, no verifier exists to check against, so an unencrypted handler throws rather
	// than returning false.
	if (((FSalt != null) ? FSalt.Length : 0) == 0)
		throw new SBOfficeCommon.EElOfficeSecurityError(733196, "Document is not encrypted");

	// Reuses the earlier answer, which skips the 50000-round key derivation on repeated calls.
	if (FPasswordChecked) {
		IsPasswordValid_result = FPasswordValid;
		return IsPasswordValid_result;
	}

	try {
		vKeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
		vCrypto = new SBSymmetricCrypto.TElAESSymmetricCrypto(FEncryptionAlgorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmECB, FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
		try {
			vKeyMaterial.Key = GenerateEncryptionKey();
			vCrypto.KeyMaterial = vKeyMaterial;
			vCrypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
			vCrypto.InitializeDecryption();

			// Both buffers are sized to their ciphertexts; ECB without padding leaves the lengths
			// unchanged.
			SBUtils.__Global.SetLength(ref vTempBuffer, (FEncryptedVerifier != null) ? FEncryptedVerifier.Length : 0);
			int vOutputDataLen = (vTempBuffer != null) ? vTempBuffer.Length : 0;
			vCrypto.DecryptUpdate(FEncryptedVerifier, (int)(0), ((FEncryptedVerifier != null) ? FEncryptedVerifier.Length : 0), ref vTempBuffer, (int)(0), ref vOutputDataLen);

			SBUtils.__Global.SetLength(ref vTempBuffer2, (FEncryptedVerifierHash != null) ? FEncryptedVerifierHash.Length : 0);
			vOutputDataLen = (vTempBuffer2 != null) ? vTempBuffer2.Length : 0;
			vCrypto.DecryptUpdate(FEncryptedVerifierHash, (int)(0), ((FEncryptedVerifierHash != null) ? FEncryptedVerifierHash.Length : 0), ref vTempBuffer2, (int)(0), ref vOutputDataLen);
		} finally {
			object vObj = vCrypto;
			SBUtils.__Global.FreeAndNil(ref vObj);
			vObj = vKeyMaterial;
			SBUtils.__Global.FreeAndNil(ref vObj);
		}
		// Hashes the decrypted verifier with the same algorithm code used when the verifier was
		// created.
		vHash = new SBHashFunction.TElHashFunction(28929, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
		try {
			vHash.Update(vTempBuffer, (int)(0), ((vTempBuffer != null) ? vTempBuffer.Length : 0));
			vVerifierHash = vHash.Finish();
		} finally {
			object vObj = vHash;
			SBUtils.__Global.FreeAndNil(ref vObj);
		}
		// Valid only if the fresh hash has exactly FVerifierHashSize bytes, the decrypted hash is
		// at least that long, and its leading bytes equal the fresh hash; any block padding after
		// them is ignored.
		FPasswordValid = (((vVerifierHash != null) ? vVerifierHash.Length : 0) == FVerifierHashSize && ((vTempBuffer2 != null) ? vTempBuffer2.Length : 0) >= FVerifierHashSize && SBUtils.__Global.CompareMem(vTempBuffer2, (int)(0), vVerifierHash, (int)(0), ((vVerifierHash != null) ? vVerifierHash.Length : 0)));
		FPasswordChecked = true;
		IsPasswordValid_result = FPasswordValid;
	} finally {
		SBUtils.__Global.ReleaseArray(ref vTempBuffer);
		SBUtils.__Global.ReleaseArray(ref vTempBuffer2);
		SBUtils.__Global.ReleaseArray(ref vVerifierHash);
	}
	return IsPasswordValid_result;
}

/// <summary>
/// The setter validates the value and clears the cached key.
/// </summary>
public int EncryptionAlgorithm { 
	get {
		return FEncryptionAlgorithm;
	}
	set {
		SetEncryptionAlgorithm(value);
	}
}

/// <summary>
/// The setter checks the length and clears both the cached key and the cached password check.
/// </summary>
public string Password { 
	get {
		return FPassword;
	}
	set {
		SetPassword(value);
	}
}

/// <summary>
/// Returns the shared MetaClass singleton, so framework code can create new handlers of this type.
/// </summary>
public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass() {
	return TElOfficeOpenXMLStandardEncryptionHandler.MetaClass.Instance;
}
}

}
