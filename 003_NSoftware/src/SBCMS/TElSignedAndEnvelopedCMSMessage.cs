/*
 * Reads CMS signed-and-enveloped messages and supplies the helpers for building them. On load,
 * AfterLoad matches the certificates in FRecipients against the message's recipient records and
 * recovers the content key through RSA PKCS#1, RSA-OAEP or GOST 2001 key transport, or through a
 * provider key import. It then hands that key to the content and signer-digest decryption. On the
 * writing side, GenerateContentKey, EncryptContent, FillRecipient and SetupAlgorithmParams produce
 * a random key, the ciphertext, per-recipient encrypted keys and the content algorithm parameters.
 * The shared state is the base-class FMessage model, FRecipients, FAlgorithm and FGOSTParamSet.
 * Key encryption is chosen by the certificate's public key algorithm code, and key decryption by
 * the recipient's key encryption OID.
 */
using SBCMS;
using SBTypes;
using SBCustomCertStorage;
using SBCryptoProv;
using SBCustomCrypto;
using SBBaseClasses;
using SBX509;
using SBPKCS7;
using SBUtils;
using SBSymmetricCrypto;
using SBConstants;
using SBRandom;
using SBAlgorithmIdentifier;
using SBASN1Tree;
using SBPKCS7Utils;
using SBPublicKeyCrypto;
using SBCRLStorage;
using SBOCSPStorage;
using System;
using SBRDN;
using static SBUtils.__Global;
using static SBConstants.__Global;
using static SBX509.__Global;
using static SBRDN.__Global;
using static SBBaseClasses.__Global;
using static SBASN1Tree.__Global;
using static SBRandom.__Global;
using static SBPKCS7.__Global;
using static SBCMS.__Global;
namespace SBCMS
{
[PopulateAsyncMethods(true)]
public partial class TElSignedAndEnvelopedCMSMessage : TElSignedCMSMessage
{
	
	/// <summary>
	/// Passed to the RSA, public-key factory and symmetric factory objects created below; the GOST
	/// crypto objects are built without it.
	/// </summary>
	protected internal TElCustomCryptoProviderManager FCryptoProviderManager;
	
	/// <summary>
	/// Certificates searched on load for one that has a private key and matches a recipient record;
	/// freed by Destroy.
	/// </summary>
	protected internal TElCustomCertStorage FRecipients;
	
	/// <summary>
	/// Content encryption algorithm code; it selects the branches in SetupAlgorithmParams,
	/// GenerateContentKey and EncryptContent.
	/// </summary>
	protected internal int FAlgorithm;
	
	protected internal int FBitsInKey;
	
	protected internal bool FUseImplicitContentEncoding;
	
	/// <summary>
	/// When set, certificates with algorithm code 0 are encrypted with OAEP rather than PKCS#1;
	/// decryption ignores this flag and follows the recipient OID.
	/// </summary>
	protected internal bool FUseOAEP;
	
	/// <summary>
	/// When set, AlignEncrypted left-pads RSA-encrypted keys to the modulus length.
	/// </summary>
	protected internal bool FAlignEncryptedKey;
	
	/// <summary>
	/// Parameter set written into the content parameters for algorithm 28707; filled by
	/// SetGOSTParamSet or, if still empty, by FillRecipient from a GOST certificate.
	/// </summary>
	protected internal byte[] FGOSTParamSet;

	/// <summary>
	/// Routes a typed reference through an object variable so the global FreeAndNil can free it and
	/// clear it, then writes the cleared value back to the caller's variable.
	/// </summary>
	private static void FreeAndNil<T>(ref T Obj) where T : class
	{
		object Temp = Obj;
		SBUtils.__Global.FreeAndNil(ref Temp);
		Obj = (T) Temp;
	}

	/// <summary>
	/// Validates the loaded message, wraps its signers, and, when recipient certificates are
	/// present, finds a usable key and decrypts content and signer digests before recording
	/// detached state, content type and version.
	/// </summary>
	protected internal override void AfterLoad()
	{
		
		if (FMessage.ContentType != TSBPKCS7ContentType.ctSignedAndEnvelopedData)
			throw new EElCMSError(9254, "No signed and enveloped data found");
		SetupSignatureRefs();
		// With no recipient certificates nothing is decrypted; the content object simply wraps the
		// signed-and-enveloped data.
		if (FRecipients.Count == 0)
		{
			if (FContent == null)
				FContent = new TElCMSContent(FMessage.SignedAndEnvelopedData);
		}
		else
		{
			int index = 0;
			TElX509Certificate Certificate;
			TElPKCS7Recipient Recipient = null;
			byte[] Key = null;
			TElSymmetricKeyMaterial MaterialKey = null;
			bool skeyAvailable = false;
			// Each pass finds the next matching certificate from index onward. Example:
			// certificates [A,B] both match, A's key fails both ways, so index goes from 0 to 1
			// and B is tried; if B also fails, index reaches 2 and the loop ends.
			do
			{
				
				Certificate = FindRecipientCertificate(FMessage, ref Recipient, ref index);
				if (Certificate == null)
					throw new EElCMSError(9253, "No recipients certificate found");
				// If direct decryption into a byte array fails, the provider's key import is tried
				// with the same certificate before moving to the next one.
				if (!DecryptKey(Certificate, Recipient, ref Key))
				{
					if (ImportEncryptedSymmetricKey(Certificate, Recipient, FMessage, ref MaterialKey))
						skeyAvailable = true;
					else
						index++;
				}
				else
					skeyAvailable = true;
			} while (!(skeyAvailable || (index >= FRecipients.Count)));
			if (!skeyAvailable)
				throw new EElCMSError(9250, "No decryption key found");
			try
			{
				
				// Exactly one of Key and MaterialKey is normally set here, depending on which of
				// the two recovery paths succeeded.
				int rv = DecryptContentAndSignersDigest(Key, MaterialKey);
				if (rv != 0)
					throw new EElCMSError(9267, rv, "Error decryption content");
			}
			finally
			{
				
				// The imported key object is freed even when decryption throws; the plain Key
				// array is not released here.
				FreeAndNil(ref MaterialKey);
			}
		}
		// An empty content is treated as detached.
		FDetached = FContent.Size == (long) (0);
		FContentType = CloneArray(FMessage.SignedAndEnvelopedData.EncryptedContent.ContentType);
		FContentVersion = FMessage.SignedAndEnvelopedData.Version;
	}

	/// <summary>
	/// Signatures are cleared before the base reset, then the message is re-marked as
	/// signed-and-enveloped with version 1 and the plain data OID as inner content type.
	/// </summary>
	protected internal override void Reset()
	{
		
		if (FSignatures != null)
		{
			
			ClearSignatures();
		}
		base.Reset();
		FMessage.ContentType = TSBPKCS7ContentType.ctSignedAndEnvelopedData;
		FMessage.SignedAndEnvelopedData.Version = 1;
		FMessage.SignedAndEnvelopedData.EncryptedContent.ContentType = SBConstants.__Global.SB_OID_PKCS7_DATA;
	}

	/// <summary>
	/// Creates one TElCMSSignature per signer, in signer order; with zero signers Last is -1 and
	/// the loop body never runs.
	/// </summary>
	protected internal override void SetupSignatureRefs()
	{
		
		TElCMSSignature sig;
		int Last = FMessage.SignedAndEnvelopedData.SignerCount - 1;
		int i = 0;
		if (i <= Last)
		{
			int Stop = Last;
			while (true)
			{
				
				sig = new TElCMSSignature(this, FMessage.SignedAndEnvelopedData.get_Signers(i));
				FSignatures.Add(sig);
				if (i == Stop)
					break;
				i++;
			}
		}
	}

	protected internal override TElCustomCertStorage GetCertificates()
	{
		
		TElCustomCertStorage Result = null;
		// Returns null when the message, its signed-and-enveloped part or its certificate store is
		// missing, rather than throwing.
		if ((FMessage != null) && (FMessage.SignedAndEnvelopedData != null) && (FMessage.SignedAndEnvelopedData.Certificates != null))
			Result = FMessage.SignedAndEnvelopedData.Certificates;
		return Result;
	}

	protected internal override TElMemoryCRLStorage GetCRLs()
	{
		
		TElMemoryCRLStorage Result = null;
		if ((FMessage != null) && (FMessage.SignedAndEnvelopedData != null) && (FMessage.SignedAndEnvelopedData.CRLs != null))
			Result = FMessage.SignedAndEnvelopedData.CRLs;
		return Result;
	}

	protected internal override SBOCSPStorage.TElOCSPResponseStorage GetOCSPResponses()
	{
		
		SBOCSPStorage.TElOCSPResponseStorage Result = null;
		if ((FMessage != null) && (FMessage.SignedAndEnvelopedData != null) && (FMessage.SignedAndEnvelopedData.OCSPs != null))
			Result = FMessage.SignedAndEnvelopedData.OCSPs;
		return Result;
	}

	/// <summary>
	/// Picks the key transport by certificate algorithm code: 12, or 0 with FUseOAEP, gives OAEP; 0
	/// alone gives PKCS#1; 24 gives GOST 2001; anything else returns false without encrypting.
	/// </summary>
	protected internal bool EncryptKey(byte[] Key, TElX509Certificate Certificate, ref byte[] EncryptedKey)
	{
		
		bool Result;
		if ((Certificate.PublicKeyAlgorithm == 12) || (FUseOAEP && (Certificate.PublicKeyAlgorithm == 0)))
			Result = EncryptRSAOAEP(Key, Certificate, ref EncryptedKey);
		else if (Certificate.PublicKeyAlgorithm == 0)
			Result = EncryptRSA(Key, Certificate, ref EncryptedKey);
		else if (Certificate.PublicKeyAlgorithm == 24)
			Result = EncryptGOST2001(Key, Certificate, ref EncryptedKey);
		else
			Result = false;
		return Result;
	}

	/// <summary>
	/// Chooses the decryption path from the recipient's key encryption OID, so a message encrypted
	/// with OAEP is decrypted with OAEP regardless of FUseOAEP.
	/// </summary>
	protected internal bool DecryptKey(TElX509Certificate Certificate, TElPKCS7Recipient Recipient, ref byte[] Key)
	{
		
		int Alg = GetPKAlgorithmByOID(Recipient.KeyEncryptionAlgorithm);
		bool Result;
		if (Alg == 0)
			Result = DecryptRSA(Certificate, Recipient, ref Key);
		else if (Alg == 12)
			Result = DecryptRSAOAEP(Certificate, Recipient, ref Key);
		else if (Alg == 24)
			Result = DecryptGOST2001(Certificate, Recipient, ref Key);
		else
			Result = false;
		return Result;
	}

	/// <summary>
	/// Lets the provider decrypt the recipient's encrypted key straight into a symmetric key object
	/// for the message's content algorithm. On success the caller owns the returned key and must
	/// free it.
	/// </summary>
	protected internal bool ImportEncryptedSymmetricKey(TElX509Certificate Certificate, TElPKCS7Recipient Recipient, TElPKCS7Message Msg, ref TElSymmetricKeyMaterial Key)
	{
		
		TElPublicKeyCrypto CryptoInstance;
		TElPublicKeyCryptoFactory factory;
		byte[] encrypted = null;
		TElKeyMaterial materialKey;
		bool Result = false;
		try
		{
			
			// The factory is freed as soon as the instance exists; the instance itself lives until
			// the inner finally.
			factory = new TElPublicKeyCryptoFactory(FCryptoProviderManager, null);
			try
			{
				
				CryptoInstance = factory.CreateInstance(Recipient.KeyEncryptionAlgorithm);
			}
			finally
			{
				
				FreeAndNil(ref factory);
			}
			try
			{
				
				CryptoInstance.KeyMaterial = Certificate.KeyMaterial;
				encrypted = CloneArray(Recipient.EncryptedKey);
				// The content encryption algorithm and its parameters are read from the
				// SignedAndEnvelopedData part of Msg.
				materialKey = CryptoInstance.DecryptKey(encrypted, 0, encrypted == null ? 0 : encrypted.Length, Msg.SignedAndEnvelopedData.EncryptedContent.ContentEncryptionAlgorithm, Msg.SignedAndEnvelopedData.EncryptedContent.ContentEncryptionAlgorithmParams);
				// A non-symmetric result raises an error, which the catch below turns into a false
				// result unless the handler asks to rethrow.
				if (!(materialKey is TElSymmetricKeyMaterial))
					throw new ESecureBlackboxError("");
				Key = materialKey as TElSymmetricKeyMaterial;
				Result = true;
			}
			finally
			{
				
				FreeAndNil(ref CryptoInstance);
			}
		}
		catch (Exception E)
		{
			
			// DefaultExceptionHandler decides whether the exception propagates; otherwise Key is
			// cleared and false is returned.
			if (DefaultExceptionHandler(E, InternalObjectID))
				throw;
			Key = null;
		}
		return Result;
	}

	/// <summary>
	/// Returns a new array: the encrypted key left-padded with zero bytes to the RSA modulus length
	/// when alignment is on and the key is shorter, otherwise a copy. Only RSA certificates may
	/// reach the padding branch, since it casts to RSA key material.
	/// </summary>
	protected internal byte[] AlignEncrypted(byte[] EK, TElX509Certificate Certificate)
	{
		
		int BlockLen;
		int Delta;
		byte[] Result = null;
		if (FAlignEncryptedKey && ((EK == null ? 0 : EK.Length) < ((Certificate.KeyMaterial as TElRSAKeyMaterial).PublicModulus == null ? 0 : (Certificate.KeyMaterial as TElRSAKeyMaterial).PublicModulus.Length)))
		{
			BlockLen = ((Certificate.KeyMaterial as TElRSAKeyMaterial).PublicModulus == null ? 0 : (Certificate.KeyMaterial as TElRSAKeyMaterial).PublicModulus.Length);
			// Example: 256-byte modulus and 255-byte key give Delta 1, so the result has one
			// leading zero followed by the key.
			Delta = BlockLen - (EK == null ? 0 : EK.Length);
			SetLength(ref Result, BlockLen);
			FillChar(Result, Result == null ? 0 : Result.Length, (byte) (0), 0);
			SBMove(EK, 0, Result, 0 + Delta, EK == null ? 0 : EK.Length);
		}
		else
		{
			
			Result = CloneArray(EK);
		}
		return Result;
	}

	/// <summary>
	/// Fills a recipient record for one certificate: issuer and serial, key encryption algorithm
	/// and parameters, and the encrypted content key. Returns false for unsupported algorithm codes
	/// or when key encryption fails.
	/// </summary>
	protected internal bool FillRecipient(TElPKCS7Recipient Recipient, TElX509Certificate Certificate, byte[] Key)
	{
		
		int HashAlg;
		byte[] EncryptedKey = null;
		byte[] SerialNumber;
		TElRSAOAEPAlgorithmIdentifier OAEP;
		bool Result = false;
		Recipient.Version = 0;
		// The recipient is identified by issuer name and serial number, with version 0.
		SerialNumber = GetOriginalSerialNumber(Certificate);
		Recipient.Issuer.SerialNumber = SerialNumber;
		// The RDN count is set first so that each index written by the loop exists; every entry
		// copies OID, value, tag and group.
		Recipient.Issuer.Issuer.Count = Certificate.IssuerRDN.Count;
		int Last = Certificate.IssuerRDN.Count - 1;
		int i = 0;
		if (i <= Last)
		{
			int Stop = Last;
			while (true)
			{
				
				Recipient.Issuer.Issuer.set_OIDs(i, CloneArray(Certificate.IssuerRDN.get_OIDs(i)));
				Recipient.Issuer.Issuer[i] = CloneArray(Certificate.IssuerRDN[i]);
				Recipient.Issuer.Issuer.set_Tags(i, Certificate.IssuerRDN.get_Tags(i));
				Recipient.Issuer.Issuer.set_Groups(i, Certificate.IssuerRDN.get_Groups(i));
				if (i == Stop)
					break;
				i++;
			}
		}
		// Same OAEP condition as in EncryptKey, so the parameters written here match the transport
		// actually used.
		if ((Certificate.PublicKeyAlgorithm == 12) || (FUseOAEP && (Certificate.PublicKeyAlgorithm == 0)))
		{
			OAEP = new TElRSAOAEPAlgorithmIdentifier();
			try
			{
				
				// The OAEP hash and the MGF hash are both derived from the certificate key's MGF
				// setting; MGF is set to the code 513.
				HashAlg = HashAlgorithmByMGF1((Certificate.KeyMaterial as TElRSAKeyMaterial).MGFAlgorithm);
				OAEP.Assign(Certificate.PublicKeyAlgorithmIdentifier);
				OAEP.MGF = 513;
				OAEP.MGFHashAlgorithm = HashAlg;
				OAEP.HashAlgorithm = HashAlg;
				// Default values are written explicitly into the encoded parameters.
				OAEP.WriteDefaults = true;
				Recipient.KeyEncryptionAlgorithm = SB_OID_RSAOAEP;
				Recipient.KeyEncryptionAlgorithmParams = OAEP.WriteParameters();
			}
			finally
			{
				
				FreeAndNil(ref OAEP);
			}
			if (!EncryptKey(Key, Certificate, ref EncryptedKey))
				return Result;
			Recipient.EncryptedKey = AlignEncrypted(EncryptedKey, Certificate);
		}
		else if (Certificate.PublicKeyAlgorithm == 0)
		{
			// PKCS#1 recipients use the OID for algorithm code 0 with empty parameters.
			Recipient.KeyEncryptionAlgorithm = GetOIDByPKAlgorithm(0);
			Recipient.KeyEncryptionAlgorithmParams = EmptyArray();
			if (!EncryptKey(Key, Certificate, ref EncryptedKey))
				return Result;
			Recipient.EncryptedKey = AlignEncrypted(EncryptedKey, Certificate);
		}
		else if (Certificate.PublicKeyAlgorithm == 24)
		{
			// GOST recipients carry the certificate's GOST algorithm identifier; the encrypted key
			// is the ASN.1 block from EncryptGOST2001 and is not aligned.
			Recipient.KeyEncryptionAlgorithmIdentifier = new TElGOST3410AlgorithmIdentifier();
			Recipient.KeyEncryptionAlgorithmIdentifier.Assign(Certificate.PublicKeyAlgorithmIdentifier);
			Recipient.KeyEncryptionAlgorithm = Recipient.KeyEncryptionAlgorithmIdentifier.AlgorithmOID;
			Recipient.KeyEncryptionAlgorithmParams = Recipient.KeyEncryptionAlgorithmIdentifier.WriteParameters();
			// The parameter set taken here is the one SetupAlgorithmParams writes for algorithm
			// 28707, unless SetGOSTParamSet supplied one first.
			if ((FGOSTParamSet == null ? 0 : FGOSTParamSet.Length) == 0)
				FGOSTParamSet = (Certificate.PublicKeyAlgorithmIdentifier as TElGOST3410AlgorithmIdentifier).EncryptionParamSet;
			if (!EncryptKey(Key, Certificate, ref EncryptedKey))
				return Result;
			Recipient.EncryptedKey = EncryptedKey;
		}
		else
			return Result;
		Result = true;
		return Result;
	}

	/// <summary>
	/// Matches by issuer name plus serial, or by subject key identifier against the certificate's
	/// extension; any other identifier type never matches.
	/// </summary>
	protected internal bool CertCorrespondsToIssuer(TElX509Certificate Cert, TElPKCS7Issuer Issuer)
	{
		
		bool Result;
		if (Issuer.IssuerType == TSBPKCS7IssuerType.itIssuerAndSerialNumber)
			Result = CompareRDN(Cert.IssuerRDN, Issuer.Issuer) && SerialNumberCorresponds(Cert, Issuer.SerialNumber);
		else if (Issuer.IssuerType == TSBPKCS7IssuerType.itSubjectKeyIdentifier)
			Result = CompareContent(Issuer.SubjectKeyIdentifier, Cert.Extensions.SubjectKeyIdentifier.KeyIdentifier);
		else
			Result = false;
		return Result;
	}

	/// <summary>
	/// Scans recipient records in order and, for each, the stored certificates from CertIndex
	/// onward, returning the first certificate with a private key that matches. It reports the
	/// matching record and the certificate's index, or returns null when nothing matches.
	/// </summary>
	protected internal TElX509Certificate FindRecipientCertificate(TElPKCS7Message Msg, ref TElPKCS7Recipient Recipient, ref int CertIndex)
	{
		
		int I;
		int J;
		TElX509Certificate result = null;
		int LastRecipient = Msg.SignedAndEnvelopedData.RecipientCount - 1;
		I = 0;
		if (I <= LastRecipient)
		{
			int RecipientStop = LastRecipient;
			while (true)
			{
				
				int LastCert = FRecipients.Count - 1;
				// The certificate scan restarts at CertIndex for every recipient record. Example:
				// CertIndex 1 with certificates [A,B,C] checks B and C against record 0, then B
				// and C against record 1.
				J = CertIndex;
				if (J <= LastCert)
				{
					int CertStop = LastCert;
					while (true)
					{
						
						if (FRecipients[J].PrivateKeyExists && CertCorrespondsToIssuer(FRecipients[J], Msg.SignedAndEnvelopedData[I].Issuer))
						{
							result = FRecipients[J];
							Recipient = Msg.SignedAndEnvelopedData[I];
							CertIndex = J;
							return result;
						}
						if (J == CertStop)
							break;
						J++;
					}
				}
				if (I == RecipientStop)
					break;
				I++;
			}
		}
		return result;
	}

	/// <summary>
	/// Looks up a key length in RC2Identifiers2KeyLength: the last byte indexes the table when Id
	/// has several bytes, the only byte when it has one, and index 0 when Id is null or empty.
	/// </summary>
	protected internal uint GetRC2KeyLengthByIdentifier(byte[] Id)
	{
		
		uint Result;
		if ((Id == null ? 0 : Id.Length) > 1)
			Result = RC2Identifiers2KeyLength[Id[Id == null ? 0 : Id.Length - 1]];
		else if ((Id == null ? 0 : Id.Length) == 1)
			Result = RC2Identifiers2KeyLength[Id[0]];
		else
			Result = RC2Identifiers2KeyLength[0];
		return Result;
	}

	/// <summary>
	/// Writes the content encryption parameters for FAlgorithm. Algorithm 28676 uses FillRC2Params
	/// with the key length in bytes, 28673 a fixed constant, and 28707 a sequence of IV and
	/// parameter set. Every other code uses an octet string tag, a one-byte length and the IV; for
	/// example a 16-byte IV yields 18 bytes. The length is a single byte, so this form holds for
	/// IVs shorter than 128 bytes.
	/// </summary>
	protected internal void SetupAlgorithmParams(TElPKCS7SignedAndEnvelopedData EnvData, byte[] Key, byte[] IV)
	{
		
		TElASN1ConstrainedTag AlgID = null;
		TElASN1SimpleTag F;
		byte[] EncodedTag = null;
		if (FAlgorithm == 28676)
			EnvData.EncryptedContent.ContentEncryptionAlgorithmParams = FillRC2Params(Key == null ? 0 : Key.Length, IV);
		else if (FAlgorithm == 28673)
			EnvData.EncryptedContent.ContentEncryptionAlgorithmParams = BytesOfString("\x005" + "\x0");
		else if (FAlgorithm == 28707)
		{
			
			// This layout is the one ExtractGOSTKeyParameters parses back: an octet string IV
			// followed by a tag-6 field holding FGOSTParamSet.
			AlgID = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				
				AlgID.TagId = SB_ASN1_SEQUENCE;
				F = (AlgID.GetField(AlgID.AddField(false)) as TElASN1SimpleTag);
				F.TagId = SB_ASN1_OCTETSTRING;
				F.Content = IV;
				F = (AlgID.GetField(AlgID.AddField(false)) as TElASN1SimpleTag);
				F.TagId = 6;
				F.Content = FGOSTParamSet;
				int i = 0;
				// The first save is made with size 0 and sets i to the size needed; the buffer is
				// then sized and the save repeated.
				AlgID.SaveToBuffer(ref EncodedTag, 0, ref i);
				SetLength(ref EncodedTag, i);
				AlgID.SaveToBuffer(ref EncodedTag, 0, ref i);
				SetLength(ref EncodedTag, i);
				EnvData.EncryptedContent.ContentEncryptionAlgorithmParams = EncodedTag;
			}
			finally
			{
				
				FreeAndNil(ref AlgID);
			}
		}
		else
			EnvData.EncryptedContent.ContentEncryptionAlgorithmParams = SBConcatArrays(SB_ASN1_OCTETSTRING, (byte) (IV == null ? 0 : IV.Length), IV);
	}

	/// <summary>
	/// Encrypts the content key with PKCS#1 RSA using a fresh RSA key object loaded from the
	/// certificate; both the key object and the crypto object are freed before returning.
	/// </summary>
	protected internal bool EncryptRSA(byte[] Key, TElX509Certificate Certificate, ref byte[] EncryptedKey)
	{
		
		TElRSAPublicKeyCrypto CryptoInstance;
		TElRSAKeyMaterial KeyInstance;
		int B;
		bool Result = false;
		try
		{
			
			CryptoInstance = new TElRSAPublicKeyCrypto(FCryptoProviderManager, null);
			try
			{
				
				KeyInstance = new TElRSAKeyMaterial(FCryptoProviderManager, null);
				try
				{
					
					KeyInstance.Assign(Certificate.KeyMaterial);
					CryptoInstance.KeyMaterial = KeyInstance;
					CryptoInstance.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;
					// Two-pass pattern: the first call with B = 0 yields the output size, the
					// array is sized, and the second call produces the ciphertext.
					B = 0;
					CryptoInstance.Encrypt(Key, 0, Key == null ? 0 : Key.Length, ref EncryptedKey, 0, ref B);
					SetLength(ref EncryptedKey, B);
					CryptoInstance.Encrypt(Key, 0, Key == null ? 0 : Key.Length, ref EncryptedKey, 0, ref B);
					SetLength(ref EncryptedKey, B);
				}
				finally
				{
					
					FreeAndNil(ref KeyInstance);
				}
			}
			finally
			{
				
				FreeAndNil(ref CryptoInstance);
			}
			// True is set only when both encryption calls and the cleanup finished without an
			// exception.
			Result = true;
		}
		catch (Exception E)
		{
			
			if (DefaultExceptionHandler(E, InternalObjectID))
				throw;
		}
		return Result;
	}

	/// <summary>
	/// Same as EncryptRSA but in OAEP mode; the certificate key's own hash and MGF settings drive
	/// the padding.
	/// </summary>
	protected internal bool EncryptRSAOAEP(byte[] Key, TElX509Certificate Certificate, ref byte[] EncryptedKey)
	{
		
		TElRSAPublicKeyCrypto CryptoInstance;
		TElRSAKeyMaterial KeyInstance;
		int B;
		bool Result = false;
		try
		{
			
			CryptoInstance = new TElRSAPublicKeyCrypto(FCryptoProviderManager, null);
			try
			{
				
				KeyInstance = new TElRSAKeyMaterial(FCryptoProviderManager, null);
				try
				{
					
					KeyInstance.Assign(Certificate.KeyMaterial);
					CryptoInstance.KeyMaterial = KeyInstance;
					CryptoInstance.CryptoType = TSBRSAPublicKeyCryptoType.rsapktOAEP;
					B = 0;
					CryptoInstance.Encrypt(Key, 0, Key == null ? 0 : Key.Length, ref EncryptedKey, 0, ref B);
					SetLength(ref EncryptedKey, B);
					CryptoInstance.Encrypt(Key, 0, Key == null ? 0 : Key.Length, ref EncryptedKey, 0, ref B);
					SetLength(ref EncryptedKey, B);
				}
				finally
				{
					
					FreeAndNil(ref KeyInstance);
				}
			}
			finally
			{
				
				FreeAndNil(ref CryptoInstance);
			}
			Result = true;
		}
		catch (Exception E)
		{
			
			if (DefaultExceptionHandler(E, InternalObjectID))
				throw;
		}
		return Result;
	}

	/// <summary>
	/// Encrypts the content key for a GOST 2001 certificate and packs the result into an ASN.1
	/// block. A key pair is generated with the certificate's parameter sets, and the certificate's
	/// public point becomes the crypto object's EphemeralKey. Returns false on empty output or a
	/// wrong point size; exceptions are not caught here.
	/// </summary>
	protected internal bool EncryptGOST2001(byte[] Key, TElX509Certificate Certificate, ref byte[] EncryptedKey)
	{
		
		TElGOST2001KeyMaterial Keys;
		TElGOST2001PublicKeyCrypto Crypto;
		byte[] EK = null;
		byte[] UKM = null;
		byte[] PublicPoint = null;
		byte[] EncodedPoint = null;
		byte[] Result = null;
		TElASN1ConstrainedTag AlgID, gostEncryptionBlock, PublicKeyPointSection;
		TElASN1SimpleTag F;
		int OutSize;
		
		bool R = false;
		try
		{
			
			Keys = new TElGOST2001KeyMaterial();
			Crypto = new TElGOST2001PublicKeyCrypto();
			try
			{
				
				Keys.ParamSet = (Certificate.KeyMaterial as TElGOST2001KeyMaterial).ParamSet;
				Keys.DigestParamSet = (Certificate.KeyMaterial as TElGOST2001KeyMaterial).DigestParamSet;
				Keys.EncryptionParamSet = (Certificate.KeyMaterial as TElGOST2001KeyMaterial).EncryptionParamSet;
				Keys.Generate();
				Crypto.KeyMaterial = Keys;
				// The certificate's public point is saved into a 64-byte buffer before encryption.
				OutSize = 64;
				SetLength(ref PublicPoint, OutSize);
				(Certificate.KeyMaterial as TElGOST2001KeyMaterial).SavePublic(ref PublicPoint, 0, ref OutSize);
				Crypto.EphemeralKey = PublicPoint;
				OutSize = 0;
				// Two-pass sizing; zero output makes the method return false, and the finally
				// blocks still free Keys and Crypto.
				Crypto.Encrypt(Key, 0, Key == null ? 0 : Key.Length, ref Result, 0, ref OutSize);
				SetLength(ref Result, OutSize);
				Crypto.Encrypt(Key, 0, Key == null ? 0 : Key.Length, ref Result, 0, ref OutSize);
				SetLength(ref Result, OutSize);
				if (OutSize == 0)
					return R;
				// The MAC and UKM produced by encryption are captured before Crypto is freed,
				// because both go into the output block.
				EK = Crypto.CEKMAC;
				UKM = Crypto.UKM;
				// The generated key's public point is saved next; it must be exactly 64 bytes or
				// the method returns false.
				OutSize = 64;
				SetLength(ref PublicPoint, OutSize);
				Keys.SavePublic(ref PublicPoint, 0, ref OutSize);
				if (OutSize != 64)
					return R;
			}
			finally
			{
				
				FreeAndNil(ref Keys);
				FreeAndNil(ref Crypto);
			}
			// Builds a SEQUENCE of a SEQUENCE holding the encrypted key and MAC octet strings,
			// then a tag-160 block with the encryption parameter set, the public key section and
			// the UKM.
			AlgID = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				
				AlgID.TagId = SB_ASN1_SEQUENCE;
				gostEncryptionBlock = (AlgID.GetField(AlgID.AddField(true)) as TElASN1ConstrainedTag);
				gostEncryptionBlock.TagId = SB_ASN1_SEQUENCE;
				F = (gostEncryptionBlock.GetField(gostEncryptionBlock.AddField(false)) as TElASN1SimpleTag);
				F.TagId = SB_ASN1_OCTETSTRING;
				F.Content = Result;
				F = (gostEncryptionBlock.GetField(gostEncryptionBlock.AddField(false)) as TElASN1SimpleTag);
				F.TagId = SB_ASN1_OCTETSTRING;
				F.Content = EK;
				gostEncryptionBlock = (AlgID.GetField(AlgID.AddField(true)) as TElASN1ConstrainedTag);
				gostEncryptionBlock.TagId = 160;
				F = (gostEncryptionBlock.GetField(gostEncryptionBlock.AddField(false)) as TElASN1SimpleTag);
				F.TagId = 6;
				F.Content = (Certificate.KeyMaterial as TElGOST2001KeyMaterial).EncryptionParamSet;
				// The public key section holds the certificate's algorithm identifier and a bit
				// string carrying the generated public point.
				PublicKeyPointSection = (gostEncryptionBlock.GetField(gostEncryptionBlock.AddField(true)) as TElASN1ConstrainedTag);
				PublicKeyPointSection.TagId = 160;
				PublicKeyPointSection.AddField(true);
				Certificate.PublicKeyAlgorithmIdentifier.SaveToTag((PublicKeyPointSection.GetField(0) as TElASN1ConstrainedTag));
				F = (PublicKeyPointSection.GetField(PublicKeyPointSection.AddField(false)) as TElASN1SimpleTag);
				F.TagId = SB_ASN1_BITSTRING;
				// Bit string content is an unused-bits byte of 0, then an octet string tag and
				// length, then the point; a 64-byte point gives 67 bytes.
				SetLength(ref EncodedPoint, (PublicPoint == null ? 0 : PublicPoint.Length) + 3);
				SBMove(PublicPoint, 0, EncodedPoint, 3, PublicPoint == null ? 0 : PublicPoint.Length);
				EncodedPoint[0] = 0;
				EncodedPoint[1] = SB_ASN1_OCTETSTRING;
				EncodedPoint[2] = (byte) (PublicPoint == null ? 0 : PublicPoint.Length);
				F.Content = EncodedPoint;
				F = (gostEncryptionBlock.GetField(gostEncryptionBlock.AddField(false)) as TElASN1SimpleTag);
				F.TagId = SB_ASN1_OCTETSTRING;
				F.Content = CloneArray(UKM);
				OutSize = 0;
				AlgID.SaveToBuffer(ref EncryptedKey, 0, ref OutSize);
				SetLength(ref EncryptedKey, OutSize);
				AlgID.SaveToBuffer(ref EncryptedKey, 0, ref OutSize);
				SetLength(ref EncryptedKey, OutSize);
				R = true;
			}
			finally
			{
				
				FreeAndNil(ref AlgID);
			}
		}
		finally
		{
			
			// Temporary arrays, including the raw ciphertext, are released whether the method
			// succeeds, returns early or throws.
			ReleaseArrays(ref Result, ref UKM, ref EK, ref PublicPoint, ref EncodedPoint);
		}
		return R;
	}

	/// <summary>
	/// Stores a copy of V as the parameter set for algorithm 28707; a non-empty value prevents
	/// FillRecipient from replacing it.
	/// </summary>
	protected internal void SetGOSTParamSet(byte[] V)
	{
		
		FGOSTParamSet = CloneArray(V);
	}

	/// <summary>
	/// Decrypts the recipient's encrypted key with the certificate's private RSA key using a fresh
	/// key object, sizing Key in two passes. A handled exception yields false.
	/// </summary>
	protected internal bool DecryptRSA(TElX509Certificate Certificate, TElPKCS7Recipient Recipient, ref byte[] Key)
	{
		
		int B;
		TElRSAPublicKeyCrypto CryptoInstance;
		TElRSAKeyMaterial KeyInstance;
		byte[] BK;
		bool Result = false;
		try
		{
			
			CryptoInstance = new TElRSAPublicKeyCrypto(FCryptoProviderManager, null);
			try
			{
				
				KeyInstance = new TElRSAKeyMaterial(FCryptoProviderManager, null);
				try
				{
					
					KeyInstance.Assign(Certificate.KeyMaterial);
					CryptoInstance.KeyMaterial = KeyInstance;
					BK = CloneArray(Recipient.EncryptedKey);
					B = 0;
					CryptoInstance.Decrypt(BK, 0, BK == null ? 0 : BK.Length, ref Key, 0, ref B);
					SetLength(ref Key, B);
					CryptoInstance.Decrypt(BK, 0, BK == null ? 0 : BK.Length, ref Key, 0, ref B);
					SetLength(ref Key, B);
					Result = true;
				}
				finally
				{
					
					FreeAndNil(ref KeyInstance);
				}
			}
			finally
			{
				
				FreeAndNil(ref CryptoInstance);
			}
		}
		catch (Exception E)
		{
			
			if (DefaultExceptionHandler(E, InternalObjectID))
				throw;
		}
		return Result;
	}

	/// <summary>
	/// Same as DecryptRSA in OAEP mode. When the recipient carries an OAEP identifier, its MGF hash
	/// and hash override the certificate key's settings; otherwise the certificate's settings
	/// apply.
	/// </summary>
	protected internal bool DecryptRSAOAEP(TElX509Certificate Certificate, TElPKCS7Recipient Recipient, ref byte[] Key)
	{
		
		int B;
		TElRSAPublicKeyCrypto CryptoInstance;
		TElRSAKeyMaterial KeyInstance;
		byte[] BK;
		TElRSAOAEPAlgorithmIdentifier OAEPAlgId;
		bool Result;
		try
		{
			
			CryptoInstance = new TElRSAPublicKeyCrypto(FCryptoProviderManager, null);
			try
			{
				
				KeyInstance = new TElRSAKeyMaterial(FCryptoProviderManager, null);
				try
				{
					
					KeyInstance.Assign(Certificate.KeyMaterial);
					if (Recipient.KeyEncryptionAlgorithmIdentifier is TElRSAOAEPAlgorithmIdentifier)
					{
						OAEPAlgId = Recipient.KeyEncryptionAlgorithmIdentifier as TElRSAOAEPAlgorithmIdentifier;
						KeyInstance.MGFAlgorithm = MGF1AlgorithmByHash(OAEPAlgId.MGFHashAlgorithm);
						KeyInstance.HashAlgorithm = OAEPAlgId.HashAlgorithm;
					}
					CryptoInstance.KeyMaterial = KeyInstance;
					CryptoInstance.CryptoType = TSBRSAPublicKeyCryptoType.rsapktOAEP;
					BK = CloneArray(Recipient.EncryptedKey);
					B = 0;
					CryptoInstance.Decrypt(BK, 0, BK == null ? 0 : BK.Length, ref Key, 0, ref B);
					SetLength(ref Key, B);
					CryptoInstance.Decrypt(BK, 0, BK == null ? 0 : BK.Length, ref Key, 0, ref B);
					SetLength(ref Key, B);
					Result = true;
				}
				finally
				{
					
					FreeAndNil(ref KeyInstance);
				}
			}
			finally
			{
				
				FreeAndNil(ref CryptoInstance);
			}
		}
		catch (Exception E)
		{
			
			if (DefaultExceptionHandler(E, InternalObjectID))
				throw;
			Result = false;
		}
		return Result;
	}

	/// <summary>
	/// Parses the block written by EncryptGOST2001 and checks every tag and count. It requires the
	/// embedded parameter sets to equal the recipient identifier's, then decrypts with the sender's
	/// public point, the UKM and the MAC. Any structural mismatch returns false.
	/// </summary>
	protected internal bool DecryptGOST2001(TElX509Certificate Certificate, TElPKCS7Recipient Recipient, ref byte[] Key)
	{
		
		TElASN1ConstrainedTag asnTag, gostEncryptionBlock;
		byte[] TagData, CipheredKey, PublicPoint, UKM, CEK;
		TElAlgorithmIdentifier PublicParameters;
		TElGOST3410AlgorithmIdentifier GOSTIDs, GOSTIDentifier;
		TElGOST2001PublicKeyCrypto Crypto;
		int I = 0;
		bool Result = false;
		TagData = CloneArray(Recipient.EncryptedKey);
		asnTag = TElASN1ConstrainedTag.CreateInstance();
		try
		{
			
			// A negative load result means the buffer did not parse and the method returns false.
			if (asnTag.LoadFromBufferSingle(TagData, 0, TagData == null ? 0 : TagData.Length) >= 0)
			{
				if ((asnTag.Count != 1) || !(asnTag.GetField(0).CheckType(SB_ASN1_SEQUENCE, true)))
					return Result;
				gostEncryptionBlock = (asnTag.GetField(0) as TElASN1ConstrainedTag);
				// The outer sequence must hold exactly the key/MAC sequence and the tag-160 block.
				if ((gostEncryptionBlock.Count != 2) || !(gostEncryptionBlock.GetField(0).CheckType(SB_ASN1_SEQUENCE, true)) || !(gostEncryptionBlock.GetField(1).CheckType(160, true)))
					return Result;
				gostEncryptionBlock = (gostEncryptionBlock.GetField(0) as TElASN1ConstrainedTag);
				// The key sequence may have two or three fields; only the first two, ciphertext
				// and MAC, are read.
				if ((gostEncryptionBlock.Count < 2) || (gostEncryptionBlock.Count > 3))
					return Result;
				if (!gostEncryptionBlock.GetField(0).CheckType(SB_ASN1_OCTETSTRING, false))
					return Result;
				CipheredKey = (gostEncryptionBlock.GetField(0) as TElASN1SimpleTag).Content;
				if (!gostEncryptionBlock.GetField(1).CheckType(SB_ASN1_OCTETSTRING, false))
					return Result;
				CEK = (gostEncryptionBlock.GetField(1) as TElASN1SimpleTag).Content;
				// The tag-160 block must hold exactly three fields: the parameter set, the public
				// key section and the UKM octet string.
				gostEncryptionBlock = ((asnTag.GetField(0) as TElASN1ConstrainedTag).GetField(1) as TElASN1ConstrainedTag);
				if (gostEncryptionBlock.Count != 3)
					return Result;
				if (!gostEncryptionBlock.GetField(0).CheckType(6, false))
					return Result;
				UKM = (gostEncryptionBlock.GetField(0) as TElASN1SimpleTag).Content;
				if (!gostEncryptionBlock.GetField(2).CheckType(SB_ASN1_OCTETSTRING, false))
					return Result;
				UKM = (gostEncryptionBlock.GetField(2) as TElASN1SimpleTag).Content;
				if (!gostEncryptionBlock.GetField(1).CheckType(160, true))
					return Result;
				gostEncryptionBlock = (((asnTag.GetField(0) as TElASN1ConstrainedTag).GetField(1) as TElASN1ConstrainedTag).GetField(1) as TElASN1ConstrainedTag);
				if ((gostEncryptionBlock.Count != 2) || !(gostEncryptionBlock.GetField(0).CheckType(SB_ASN1_SEQUENCE, true)) || !(gostEncryptionBlock.GetField(1).CheckType(SB_ASN1_BITSTRING, false)))
					return Result;
				// The public key section's algorithm identifier must be a GOST identifier whose
				// public key, encryption and digest parameter sets all match the recipient's.
				PublicParameters = TElAlgorithmIdentifier.CreateFromTag((gostEncryptionBlock.GetField(0) as TElASN1ConstrainedTag));
				if (PublicParameters == null)
					return Result;
				try
				{
					
					if (!(PublicParameters is TElGOST3410AlgorithmIdentifier))
						return Result;
					GOSTIDs = PublicParameters as TElGOST3410AlgorithmIdentifier;
					GOSTIDentifier = Recipient.KeyEncryptionAlgorithmIdentifier as TElGOST3410AlgorithmIdentifier;
					if (!(CompareContent(GOSTIDs.PublicKeyParamSet, GOSTIDentifier.PublicKeyParamSet) && CompareContent(GOSTIDs.EncryptionParamSet, GOSTIDentifier.EncryptionParamSet) && CompareContent(GOSTIDs.DigestParamSet, GOSTIDentifier.DigestParamSet)))
						return Result;
				}
				finally
				{
					
					FreeAndNil(ref PublicParameters);
				}
				// The bit string content is passed through TrimZeros and then read as a simple
				// ASN.1 value from offset 0; the point must be 64 bytes.
				PublicPoint = TrimZeros((gostEncryptionBlock.GetField(1) as TElASN1SimpleTag).Content);
				PublicPoint = ASN1ReadSimpleValue(PublicPoint, ref I);
				if ((PublicPoint == null ? 0 : PublicPoint.Length) != 64)
					return Result;
				Crypto = new TElGOST2001PublicKeyCrypto();
				try
				{
					
					// The certificate supplies the private key, and the values parsed above supply
					// the peer point, UKM and MAC check value.
					Crypto.KeyMaterial = Certificate.KeyMaterial;
					Crypto.EphemeralKey = PublicPoint;
					Crypto.UKM = UKM;
					Crypto.CEKMAC = CEK;
					I = 0;
					Crypto.Decrypt(CipheredKey, 0, CipheredKey == null ? 0 : CipheredKey.Length, ref Key, 0, ref I);
					SetLength(ref Key, I);
					Crypto.Decrypt(CipheredKey, 0, CipheredKey == null ? 0 : CipheredKey.Length, ref Key, 0, ref I);
					SetLength(ref Key, I);
					// Success requires a non-empty decrypted key.
					Result = (I > 0);
				}
				finally
				{
					
					FreeAndNil(ref Crypto);
				}
			}
		}
		finally
		{
			
			FreeAndNil(ref asnTag);
		}
		return Result;
	}

	/// <summary>
	/// Reads the IV and parameter set from content parameters laid out as in the 28707 branch of
	/// SetupAlgorithmParams. Returns false when the outer tag count, the inner field count or a
	/// field type differs.
	/// </summary>
	protected internal bool ExtractGOSTKeyParameters(TElPKCS7EncryptedContent Content, ref byte[] ParamSet, ref byte[] IV)
	{
		
		TElASN1ConstrainedTag asnTag, algTag;
		bool Result = false;
		asnTag = TElASN1ConstrainedTag.CreateInstance();
		try
		{
			if (!asnTag.LoadFromBuffer(Content.ContentEncryptionAlgorithmParams))
				return Result;
			if ((asnTag.Count != 1) || !(asnTag.GetField(0).IsConstrained))
				return Result;
			algTag = (asnTag.GetField(0) as TElASN1ConstrainedTag);
			if ((algTag.Count != 2) || !(algTag.GetField(0).CheckType(SB_ASN1_OCTETSTRING, false)) || !(algTag.GetField(1).CheckType(6, false)))
				return Result;
			IV = (algTag.GetField(0) as TElASN1SimpleTag).Content;
			ParamSet = (algTag.GetField(1) as TElASN1SimpleTag).Content;
			Result = true;
		}
		finally
		{
			FreeAndNil(ref asnTag);
		}
		return Result;
	}

	/// <summary>
	/// Fills the caller-sized key and IV buffers with random bytes; a null buffer gets nothing.
	/// </summary>
	protected internal void GenerateContentKey(ref byte[] KeyBuffer, ref byte[] IVBuffer)
	{
		
		int I;
		int J;
		bool Par;
		SBRndGenerate(KeyBuffer, 0, KeyBuffer == null ? 0 : KeyBuffer.Length);
		SBRndGenerate(IVBuffer, 0, IVBuffer == null ? 0 : IVBuffer.Length);
		// For algorithms 28674 and 28675 each key byte is forced to odd parity by flipping bit 0
		// when its set-bit count is even. Example: 0x03 has two bits, becomes 0x02; 0x02 has one
		// and stays.
		if (((FAlgorithm == 28674) || (FAlgorithm == 28675)) && (KeyBuffer != null))
		{
			for (I = 0; I < KeyBuffer.Length; I++)
			{
				
				Par = false;
				J = 0;
				if (J <= 7)
				{
					int LastBit = 7;
					while (true)
					{
						
						if ((KeyBuffer[I] & (1 << J)) > 0)
							Par = !Par;
						if (J == LastBit)
							break;
						J++;
					}
				}
				if (!Par)
					KeyBuffer[I] = (byte) (KeyBuffer[I] ^ 1);
			}
		}
	}

	/// <summary>
	/// Encrypts InBuffer with FAlgorithm, using PKCS#5 padding, Key and IV. The caller supplies
	/// OutBuffer and OutSize, since only one Encrypt call is made. Returns false when no cipher is
	/// available for the code or a handled exception occurs.
	/// </summary>
	protected internal bool EncryptContent(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, byte[] Key, byte[] IV)
	{
		
		TElSymmetricCryptoFactory Factory;
		TElSymmetricCrypto Crypto;
		TElSymmetricKeyMaterial Parameters;
		TSBSymmetricCryptoMode Mode;
		bool Result = true;
		try
		{
			
			Factory = new TElSymmetricCryptoFactory();
			try
			{
				
				Factory.CryptoProviderManager = FCryptoProviderManager;
				// Algorithm 28673 uses the cipher's default mode, and every other code uses CBC.
				if (FAlgorithm != 28673)
					Mode = TSBSymmetricCryptoMode.cmCBC;
				else
					Mode = TSBSymmetricCryptoMode.cmDefault;
				Crypto = Factory.CreateInstance(FAlgorithm, Mode);
			}
			finally
			{
				
				FreeAndNil(ref Factory);
			}
			if (Crypto != null)
			{
				
				try
				{
					
					Parameters = new TElSymmetricKeyMaterial(null);
					try
					{
						
						Parameters.Key = Key;
						Parameters.IV = IV;
						Crypto.KeyMaterial = Parameters;
						Crypto.Padding = TSBSymmetricCipherPadding.cpPKCS5;
						Crypto.Encrypt(InBuffer, 0, InBuffer == null ? 0 : InBuffer.Length, ref OutBuffer, 0, ref OutSize);
					}
					finally
					{
						
						FreeAndNil(ref Parameters);
					}
				}
				finally
				{
					
					FreeAndNil(ref Crypto);
				}
			}
			else
				Result = false;
		}
		catch (Exception E)
		{
			
			if (DefaultExceptionHandler(E, InternalObjectID))
				throw;
			Result = false;
		}
		return Result;
	}

	/// <summary>
	/// Replaces the reference without freeing the previous storage; Destroy frees whatever storage
	/// FRecipients refers to at that time.
	/// </summary>
	protected internal void SetRecipients(TElCustomCertStorage Value)
	{
		FRecipients = Value;
	}

	protected internal void SetCryptoProviderManager(TElCustomCryptoProviderManager Value)
	{
		FCryptoProviderManager = Value;
	}

	/// <summary>
	/// Defaults to an empty in-memory recipient store, algorithm code 28675, PKCS#1 key transport
	/// and no key alignment.
	/// </summary>
	public TElSignedAndEnvelopedCMSMessage()
	{
		FRecipients = new TElMemoryCertStorage(null);
		FAlgorithm = 28675;
		FUseImplicitContentEncoding = false;
		FUseOAEP = false;
		FAlignEncryptedKey = false;
	}

	/// <summary>
	/// Frees the recipient storage before the base class tears down the message.
	/// </summary>
	public override void Destroy()
	{
		
		FreeAndNil(ref FRecipients);
		FRecipients = null;
		base.Destroy();
	}
	
	public TElCustomCryptoProviderManager CryptoProviderManager
	{
		get
		{
			return FCryptoProviderManager;
		}
		set
		{
			
			SetCryptoProviderManager(value);
		}
	}
	
	public TElCustomCertStorage Recipients
	{
		get
		{
			return FRecipients;
		}
		set
		{
			
			SetRecipients(value);
		}
	}
	
	/// <summary>
	/// Read directly by GenerateContentKey, EncryptContent and SetupAlgorithmParams, so it should
	/// be set before the content key is generated.
	/// </summary>
	public int Algorithm
	{
		get
		{
			return FAlgorithm;
		}
		set
		{
			FAlgorithm = value;
		}
	}
	
	public int BitsInKey
	{
		get
		{
			return FBitsInKey;
		}
		set
		{
			FBitsInKey = value;
		}
	}
	
	public bool UseImplicitContentEncoding
	{
		get
		{
			return FUseImplicitContentEncoding;
		}
		set
		{
			FUseImplicitContentEncoding = value;
		}
	}
	
	/// <summary>
	/// Only affects writing; reading follows the OID stored in each recipient record.
	/// </summary>
	public bool UseOAEP
	{
		get
		{
			return FUseOAEP;
		}
		set
		{
			FUseOAEP = value;
		}
	}
	
	/// <summary>
	/// Only RSA keys are padded; GOST keys are stored as built.
	/// </summary>
	public bool AlignEncryptedKey
	{
		get
		{
			return FAlignEncryptedKey;
		}
		set
		{
			FAlignEncryptedKey = value;
		}
	}
}
}
