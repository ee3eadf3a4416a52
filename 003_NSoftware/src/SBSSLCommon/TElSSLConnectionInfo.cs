/*
 * Holds a snapshot of a negotiated SSL/TLS connection: ciphersuite number, algorithm choices, key
 * and block sizes, both certificate chains, session ID and state flags, all exposed through
 * read-only properties except ValidationLog and ClientAuthRequested. Reset puts every field except
 * the validation log back to a blank state, and the constructor, InitializeNonSecure, Initialize
 * and Assign each call it before filling fields in. The two certificate storages are created once
 * in the constructor, emptied and refilled on each reset, and released in Destroy, so no reset or
 * initializer may run after Destroy. The name properties map stored enum or numeric codes to
 * display strings through switch tables, falling back to an unknown marker for codes they do not
 * list.
 */
using System;

using SBBaseClasses;
using SBSSLCommon;
using SBSSLConstants;
using SBCrypto;
using SBCustomCertStorage;
using SBUtils;

namespace SBSSLCommon {
/// <summary>
///   <para>Contains information about connection.</para>
/// </summary>
public class TElSSLConnectionInfo : TSBDisposableBase {
	/// <summary>
	/// Owning object passed to the constructor; it is only stored here and never read inside this
	/// class.
	/// </summary>
	protected TElSSLClass FOwner;

	/// <summary>
	/// Ciphersuite code, kept as int so Reset can store -1 for "none"; Initialize widens its short
	/// argument into it.
	/// </summary>
	protected int FCiphersuite;
	protected TSBEncryptAlgorithm FEncryptionAlgorithm;
	protected TSBKeyExchangeAlgorithm FKeyExchangeAlgorithm;
	protected TSBSignatureAlgorithm FSignatureAlgorithm;
	protected TSBDigestAlgorithm FDigestAlgorithm;
	protected short FVersion;
	protected bool FExportable;
	protected int FSymmetricKeyBits;
	protected int FPublicKeyBits;
	protected int FKeyExchangeKeyBits;
	protected int FSymmetricBlockSize;
	protected bool FAEADCipher;
	protected TElCustomCertStorage FClientChain;
	protected TElCustomCertStorage FServerChain;
	/// <summary>
	/// Never null after Reset, which stores an empty array; Initialize stores a clone of its
	/// argument.
	/// </summary>
	protected byte[] FSessionID;
	protected bool FResumedSession;
	protected bool FConnectionEstablished;
	protected bool FPFSCipher;
	protected bool FClientAuthenticated;
	protected bool FServerAuthenticated;
	protected bool FSecureConnection;
	/// <summary>
	/// Named-group code read by GetNamedECCurveName; 0 after Reset maps to "UNKNOWN".
	/// </summary>
	protected int FNamedECCurve;
	/// <summary>
	/// Set only through the ValidationLog property or Assign; Reset does not touch it, so a log
	/// survives reinitialization.
	/// </summary>
	protected String FValidationLog;
	protected bool FClientAuthRequested;

	
	/// <summary>
	/// Looks the code up in the global name table only for values 0 through 241; any other value,
	/// including the -1 that Reset stores, yields "Unknown".
	/// </summary>
	protected String GetCipherSuiteName() {
		String result;
		if (FCiphersuite >= 0 && FCiphersuite <= 241)
			result = SBSSLConstants.__Global.SSLCipherSuiteNames[FCiphersuite];
		else
			result = ("Unknown");
		return result;
	}
	
	/// <summary>
	/// Maps a cipher to its key length in bits; RC4, RC2 and DES depend on Exportable, the others
	/// ignore it. For example RC4 gives 40 when Exportable is true and 128 otherwise.
	/// </summary>
	protected int GetSymKeyBitsByAlg(TSBEncryptAlgorithm EncAlgorithm, bool Exportable)
	{
		int result;
		switch (EncAlgorithm) {
			case TSBEncryptAlgorithm.eaNULL:
				result = 0;
				break;
			case TSBEncryptAlgorithm.eaRC4: // rc4
				if (Exportable) {
					result = 40;
				} else {
					result = 128;
				}
				break;
			case TSBEncryptAlgorithm.eaRC2: // rc2cbc
				if (Exportable) {
					result = 40;
				} else {
					result = 128;
				}
				break;
			// Non-exportable DES reports 64 bits and exportable DES 40.
			case TSBEncryptAlgorithm.eaDES: // des40c or des
				if (Exportable) {
					result = 40;
				} else {
					result = 64;
				}
				break;
			// 3DES always reports 192, independent of Exportable.
			case TSBEncryptAlgorithm.ea3DES: // 3des
				result = 192;
				break;
			case TSBEncryptAlgorithm.eaIDEA: // idea
				result = 128;
				break;
			case TSBEncryptAlgorithm.eaAES128: // aes-128
				result = 128;
				break;
			case TSBEncryptAlgorithm.eaAES256: // aes-256
				result = 256;
				break;
			case TSBEncryptAlgorithm.eaCamellia128: // camellia-128
				result = 128;
				break;
			case TSBEncryptAlgorithm.eaCamellia256: // camellia-256
				result = 256;
				break;
			case TSBEncryptAlgorithm.eaSeed: // SEED
				result = 128;
				break;
			case TSBEncryptAlgorithm.eaAES128GCM: // aes-128-gcm
				result = 128;
				break;
			case TSBEncryptAlgorithm.eaAES256GCM: // aes-256-gcm
				result = 256;
				break;
			case TSBEncryptAlgorithm.eaCamellia128GCM: // camellia-128-gcm
				result = 128;
				break;
			case TSBEncryptAlgorithm.eaCamellia256GCM: // camellia-256-gcm
				result = 256;
				break;
			case TSBEncryptAlgorithm.eaAES128CCM: // aes-128-ccm
				result = 128;
				break;
			case TSBEncryptAlgorithm.eaAES128CCM8: // aes-128-ccm8
				result = 128;
				break;
			case TSBEncryptAlgorithm.eaChaCha20Poly1305: // ChaCha20-Poly1305
				result = 256;
				break;
			// Unlisted algorithms report 0, the same value as eaNULL, so callers cannot tell them
			// apart by this result.
			default:
				result = 0;
				break;
		}
		return result;
	}
	
	/// <summary>
	/// Maps a cipher to its block size in bytes: 0 for NULL and RC4, 8 for RC2, DES, 3DES and IDEA,
	/// and 16 for every other listed algorithm.
	/// </summary>
	protected int GetSymKeyBlockSizeByAlg(TSBEncryptAlgorithm EncAlgorithm) {
		int result;
		switch (EncAlgorithm) {
			case TSBEncryptAlgorithm.eaNULL:
				result = 0;
				break;
			case TSBEncryptAlgorithm.eaRC4: // rc4
				result = 0;
				break;
			case TSBEncryptAlgorithm.eaRC2: // rc2cbc
				result = 8;
				break;
			case TSBEncryptAlgorithm.eaDES: // des40c or des
				result = 8;
				break;
			case TSBEncryptAlgorithm.ea3DES: // 3des
				result = 8;
				break;
			case TSBEncryptAlgorithm.eaIDEA: // idea
				result = 8;
				break;
			case TSBEncryptAlgorithm.eaAES128: // aes-128
				result = 16;
				break;
			case TSBEncryptAlgorithm.eaAES256: // aes-256
				result = 16;
				break;
			case TSBEncryptAlgorithm.eaCamellia128: // camellia-128
				result = 16;
				break;
			case TSBEncryptAlgorithm.eaCamellia256: // camellia-256
				result = 16;
				break;
			case TSBEncryptAlgorithm.eaSeed: // SEED
				result = 16;
				break;
			case TSBEncryptAlgorithm.eaAES128GCM: // aes-128-gcm
				result = 16;
				break;
			case TSBEncryptAlgorithm.eaAES256GCM: // aes-256-gcm
				result = 16;
				break;
			case TSBEncryptAlgorithm.eaCamellia128GCM: // camellia-128-gcm
				result = 16;
				break;
			case TSBEncryptAlgorithm.eaCamellia256GCM: // camellia-256-gcm
				result = 16;
				break;
			case TSBEncryptAlgorithm.eaAES128CCM: // aes-128-ccm
				result = 16;
				break;
			case TSBEncryptAlgorithm.eaAES128CCM8: // aes-128-ccm8
				result = 16;
				break;
			// ChaCha20-Poly1305 is given 16 in this table, like the AES and Camellia modes.
			case TSBEncryptAlgorithm.eaChaCha20Poly1305: // ChaCha20-Poly1305
				result = 16;
				break;
			// Unlisted algorithms give 0, the same as the NULL and RC4 cases.
			default:
				result = 0;
				break;
		}
		return result;
	}
	
	/// <summary>
	/// Takes the public key size from the first certificate in the server chain; an empty chain
	/// yields 0. The chain must not be null, so this fails after Destroy.
	/// </summary>
	protected int GetPubKeyBits() {
		int result;
		if (FServerChain.Count > 0) {
			result = FServerChain[0].GetPublicKeySize();
		} else {
			result = 0;
		}
		return result;
	}
	
	/// <summary>
	/// Returns true for exactly seven algorithms: the four GCM modes, ChaCha20-Poly1305 and the two
	/// AES-128 CCM variants; every other value, including eaNULL, gives false.
	/// </summary>
	protected bool IsAEADCipher(TSBEncryptAlgorithm EncAlgorithm) {
		bool result;
		switch (EncAlgorithm) {
			case TSBEncryptAlgorithm.eaAES128GCM: 
			case TSBEncryptAlgorithm.eaAES256GCM: 
			case TSBEncryptAlgorithm.eaCamellia128GCM: 
			case TSBEncryptAlgorithm.eaCamellia256GCM: 
			case TSBEncryptAlgorithm.eaChaCha20Poly1305: 
			case TSBEncryptAlgorithm.eaAES128CCM: 
			case TSBEncryptAlgorithm.eaAES128CCM8: 
				result = true;
				break;
			default:
				result = false;
				break;
		}
		return result;
	}
	
	/// <summary>
	/// Maps the stored encryption algorithm to a fixed display string, read each time
	/// EncryptionAlgorithmName is accessed.
	/// </summary>
	protected String GetEncryptionAlgorithmName() {
		String result;
		switch (FEncryptionAlgorithm) {
			case TSBEncryptAlgorithm.eaNULL:
				result = ("NULL");
				break;
			case TSBEncryptAlgorithm.eaRC4:
				result = ("RC4");
				break;
			case TSBEncryptAlgorithm.eaRC2:
				result = ("RC2");
				break;
			case TSBEncryptAlgorithm.eaDES:
				result = ("DES");
				break;
			case TSBEncryptAlgorithm.ea3DES:
				result = ("3DES");
				break;
			case TSBEncryptAlgorithm.eaIDEA:
				result = ("IDEA");
				break;
			case TSBEncryptAlgorithm.eaAES128:
				result = ("AES128");
				break;
			case TSBEncryptAlgorithm.eaAES256:
				result = ("AES256");
				break;
			case TSBEncryptAlgorithm.eaCamellia128:
				result = ("Camellia128");
				break;
			case TSBEncryptAlgorithm.eaCamellia256:
				result = ("Camellia256");
				break;
			case TSBEncryptAlgorithm.eaSeed:
				result = ("Seed");
				break;
			case TSBEncryptAlgorithm.eaAES128GCM:
				result = ("AES128GCM");
				break;
			case TSBEncryptAlgorithm.eaAES256GCM:
				result = ("AES256GCM");
				break;
			case TSBEncryptAlgorithm.eaCamellia128GCM:
				result = ("Camellia128GCM");
				break;
			case TSBEncryptAlgorithm.eaCamellia256GCM:
				result = ("Camellia256GCM");
				break;
			case TSBEncryptAlgorithm.eaAES128CCM:
				result = ("AES128CCM");
				break;
			case TSBEncryptAlgorithm.eaAES128CCM8:
				result = ("AES128CCM8");
				break;
			case TSBEncryptAlgorithm.eaChaCha20Poly1305:
				result = ("ChaCha20Poly1305");
				break;
			// Uses upper-case "UNKNOWN", unlike GetCipherSuiteName, which returns "Unknown";
			// string comparisons must match the case of the property they read.
			default:
				result = ("UNKNOWN");
				break;
		}
		return result;
	}
	
	/// <summary>
	/// Maps the stored key-exchange enum to a hyphenated display string such as "ECDHE-RSA"; after
	/// Reset the value kaNULL gives "NULL".
	/// </summary>
	protected String GetKeyExchangeAlgorithmName() {
		String result;
		switch (FKeyExchangeAlgorithm) {
			case TSBKeyExchangeAlgorithm.kaNULL:
				result = ("NULL");
				break;
			case TSBKeyExchangeAlgorithm.kaRSA:
				result = ("RSA");
				break;
			case TSBKeyExchangeAlgorithm.kaDH:
				result = ("DH");
				break;
			case TSBKeyExchangeAlgorithm.kaDHE:
				result = ("DHE");
				break;
			case TSBKeyExchangeAlgorithm.kaDHanon:
				result = ("DH-ANON");
				break;
			case TSBKeyExchangeAlgorithm.kaPSK:
				result = ("PSK");
				break;
			case TSBKeyExchangeAlgorithm.kaDHEPSK:
				result = ("DHE-PSK");
				break;
			case TSBKeyExchangeAlgorithm.kaRSAPSK:
				result = ("RSA-PSK");
				break;
			case TSBKeyExchangeAlgorithm.kaSRP:
				result = ("SRP");
				break;
			case TSBKeyExchangeAlgorithm.kaECDH_ECDSA:
				result = ("ECDH-ECDSA");
				break;
			case TSBKeyExchangeAlgorithm.kaECDHE_ECDSA:
				result = ("ECDHE-ECDSA");
				break;
			case TSBKeyExchangeAlgorithm.kaECDH_RSA:
				result = ("ECDH-RSA");
				break;
			case TSBKeyExchangeAlgorithm.kaECDHE_RSA:
				result = ("ECDHE-RSA");
				break;
			case TSBKeyExchangeAlgorithm.kaECDH_anon:
				result = ("ECDH-ANON");
				break;
			case TSBKeyExchangeAlgorithm.kaECDHE_PSK:
				result = ("ECDHE-PSK");
				break;
			default:
				result = ("UNKNOWN");
				break;
		}
		return result;
	}
	
	/// <summary>
	/// After Reset the signature algorithm is saNull, so this returns "NULL" until a subclass or
	/// Assign sets another value.
	/// </summary>
	protected String GetSignatureAlgorithmName() {
		String result;
		switch (FSignatureAlgorithm) {
			case TSBSignatureAlgorithm.saAnonymous:
				result = ("Anonymous");
				break;
			case TSBSignatureAlgorithm.saRSA:
				result = ("RSA");
				break;
			case TSBSignatureAlgorithm.saDSA:
				result = ("DSA");
				break;
			case TSBSignatureAlgorithm.saECDSA:
				result = ("ECDSA");
				break;
			case TSBSignatureAlgorithm.saNull:
				result = ("NULL");
				break;
			default:
				result = ("UNKNOWN");
				break;
		}
		return result;
	}
	
	/// <summary>
	/// daSHA is reported as "SHA1"; all other names follow the enum member names.
	/// </summary>
	protected String GetDigestAlgorithmName() {
		String result;
		switch (FDigestAlgorithm) {
			case TSBDigestAlgorithm.daNULL:
				result = ("NULL");
				break;
			case TSBDigestAlgorithm.daMD5:
				result = ("MD5");
				break;
			case TSBDigestAlgorithm.daSHA:
				result = ("SHA1");
				break;
			case TSBDigestAlgorithm.daSHA256:
				result = ("SHA256");
				break;
			case TSBDigestAlgorithm.daSHA384:
				result = ("SHA384");
				break;
			case TSBDigestAlgorithm.daSHA512:
				result = ("SHA512");
				break;
			default:
				result = ("UNKNOWN");
				break;
		}
		return result;
	}
	
	/// <summary>
	/// Maps a named-group code to its name; codes 1 to 30 run without gaps, then 256 to 260 cover
	/// the finite-field groups, so 23 gives "SECP256R1" and 257 gives "FFDHE3072".
	/// </summary>
	protected String GetNamedECCurveName() {
		String result;
		switch (FNamedECCurve) {
			// The numbering matches the TLS named-group identifiers for elliptic curves.
			case 1:
				result = ("SECT163K1");
				break;
			case 2:
				result = ("SECT163R1");
				break;
			case 3:
				result = ("SECT163R2");
				break;
			case 4:
				result = ("SECT193R1");
				break;
			case 5:
				result = ("SECT193R2");
				break;
			case 6:
				result = ("SECT233K1");
				break;
			case 7:
				result = ("SECT233R1");
				break;
			case 8:
				result = ("SECT239K1");
				break;
			case 9:
				result = ("SECT283K1");
				break;
			case 10:
				result = ("SECT283R1");
				break;
			case 11:
				result = ("SECT409K1");
				break;
			case 12:
				result = ("SECT409R1");
				break;
			case 13:
				result = ("SECT571K1");
				break;
			case 14:
				result = ("SECT571R1");
				break;
			case 15:
				result = "SECP160K1";
				break;
			case 16:
				result = "SECP160R1";
				break;
			case 17:
				result = "SECP160R2";
				break;
			case 18:
				result = "SECP192K1";
				break;
			case 19:
				result = "SECP192R1";
				break;
			case 20:
				result = "SECP224K1";
				break;
			case 21:
				result = "SECP224R1";
				break;
			case 22:
				result = "SECP256K1";
				break;
			case 23:
				result = "SECP256R1";
				break;
			case 24:
				result = "SECP384R1";
				break;
			case 25:
				result = "SECP521R1";
				break;
			case 26:
				result = "BRAINPOOLP256R1";
				break;
			case 27:
				result = "BRAINPOOLP384R1";
				break;
			case 28:
				result = "BRAINPOOLP512R1";
				break;
			case 29:
				result = "X25519";
				break;
			case 30:
				result = "X448";
				break;
			// The codes jump from 30 to 256, so 31 through 255 fall through to "UNKNOWN".
			case 256:
				result = "FFDHE2048";
				break;
			case 257:
				result = "FFDHE3072";
				break;
			case 258:
				result = "FFDHE4096";
				break;
			case 259:
				result = "FFDHE6144";
				break;
			case 260:
				result = "FFDHE8192";
				break;
			// Covers 0, the value stored by Reset, and any code not listed above.
			default:
				result = ("UNKNOWN");
				break;
		}
		return result;
	}
	
	/// <summary>
	/// Both storages must exist before Reset runs, because Reset calls Clear on each of them.
	/// </summary>
	public TElSSLConnectionInfo(TElSSLClass Owner) {
		FOwner = Owner;
		FClientChain = new TElMemoryCertStorage(null);
		FServerChain = new TElMemoryCertStorage(null);
		Reset();
	}
	
	/// <summary>
	/// Frees both storages and leaves the fields null, then lets the base class finish its own
	/// teardown.
	/// </summary>
	public override void Destroy() {
		// FreeAndNil takes its argument by reference as object, so each storage goes through a
		// local object variable, and the result (null after freeing) is cast back into the field.
		object Storage = FClientChain;
		SBUtils.__Global.FreeAndNil(ref Storage);
		FClientChain = (TElCustomCertStorage)Storage;
		Storage = FServerChain;
		SBUtils.__Global.FreeAndNil(ref Storage);
		FServerChain = (TElCustomCertStorage)Storage;
		base.Destroy();
	}
	
	/// <summary>
	///   <para>Initializes the object from non-secure connection.</para>
	/// </summary>
	/// <remarks>   
	///   <para>This starndard method may be called when connection
	///   is non-secure, or if a non-standard transport is user,
	///   thus the SSL routines were not able to initialize the connection
	///   info object.</para>
	/// </remarks>
	public void InitializeNonSecure() {
		// Reset already clears FSecureConnection and FConnectionEstablished, so the object reads
		// as a blank, non-secure connection with empty chains.
		Reset();
		FSecureConnection = false;
	}
	
	/// <summary>
	///   <para>Initializes the contents of a connection info
	///   class from the cached information.</para>
	/// </summary>
	public virtual void Initialize(short Version, short Ciphersuite,
		TElCustomCertStorage ServerChain, TElCustomCertStorage ClientChain,
		byte[] SessionID, bool ResumedSession) {
		// Reset runs first, so any field this method does not assign, such as the algorithms, key
		// sizes and curve, keeps its Reset default.
		Reset();
		this.FCiphersuite = Ciphersuite;
		this.FVersion = Version;
		// A null chain is skipped and the matching storage stays empty, which then makes the
		// authentication flag below false.
		if (ClientChain != null)
			ClientChain.ExportTo(FClientChain);
		if (ServerChain != null)
			ServerChain.ExportTo(FServerChain);
		// Cloning means later changes to the caller's array do not alter the stored session ID.
		this.FSessionID = SBUtils.__Global.CloneArray(SessionID);
		this.FResumedSession = ResumedSession;
		// The client counts as authenticated whenever its chain holds at least one certificate.
		FClientAuthenticated = FClientChain.Count > 0;
		// Because Reset just set FSignatureAlgorithm to saNull, the signature test is false here,
		// so the result is true only when the server chain is non-empty and FVersion equals 32.
		FServerAuthenticated = (FServerChain.Count > 0) && ((FVersion == 32) || (FSignatureAlgorithm != TSBSignatureAlgorithm.saNull && FSignatureAlgorithm != TSBSignatureAlgorithm.saAnonymous));
		FConnectionEstablished = true;
		this.FSecureConnection = true;
	}
	
	/// <summary>
	///   <para>Performs a deep copy of another connection info class.</para>
	/// </summary>
	public virtual void Assign(TElSSLConnectionInfo Source) {
		// Resetting before the null check means Assign(null) leaves this object in the blank Reset
		// state rather than unchanged.
		Reset();
		if (Source == null)
			return;
		this.FCiphersuite = Source.FCiphersuite;
		this.FEncryptionAlgorithm = Source.FEncryptionAlgorithm;
		this.FKeyExchangeAlgorithm = Source.FKeyExchangeAlgorithm;
		this.FSignatureAlgorithm = Source.FSignatureAlgorithm;
		this.FDigestAlgorithm = Source.FDigestAlgorithm;
		this.FVersion = Source.FVersion;
		this.FExportable = Source.FExportable;
		this.FSymmetricKeyBits = Source.FSymmetricKeyBits;
		this.FPublicKeyBits = Source.FPublicKeyBits;
		this.FKeyExchangeKeyBits = Source.FKeyExchangeKeyBits;
		this.FSymmetricBlockSize = Source.FSymmetricBlockSize;
		this.FAEADCipher = Source.FAEADCipher;
		// Reset has just emptied both local storages, so they receive only the source's
		// certificates. The source chains must not be null, which fails if the source was
		// destroyed.
		Source.FClientChain.ExportTo(FClientChain);
		Source.FServerChain.ExportTo(FServerChain);
		// The array is assigned by reference, so after Assign both objects hold the same session
		// ID array instance.
		this.FSessionID = Source.FSessionID;
		this.FResumedSession = Source.FResumedSession;
		this.FConnectionEstablished = Source.FConnectionEstablished;
		this.FPFSCipher = Source.FPFSCipher;
		this.FClientAuthenticated = Source.FClientAuthenticated;
		this.FServerAuthenticated = Source.FServerAuthenticated;
		this.FSecureConnection = Source.FSecureConnection;
		this.FNamedECCurve = Source.FNamedECCurve;
		// Assign copies the validation log, while Reset leaves it alone.
		this.FValidationLog = Source.FValidationLog;
		FClientAuthRequested = Source.FClientAuthRequested;
	}
	
	/// <summary>
	///   <para>Resets connection info object to blank state.</para>
	/// </summary>
	public virtual void Reset() {
		// Reset touches FClientChain and FServerChain, so the constructor must create both
		// storages before calling it. The value -1 makes CiphersuiteName report "Unknown".
		// FValidationLog is not cleared here.
		this.FCiphersuite = -1;
		this.FEncryptionAlgorithm = TSBEncryptAlgorithm.eaNULL;
		this.FKeyExchangeAlgorithm = TSBKeyExchangeAlgorithm.kaNULL;
		this.FSignatureAlgorithm = TSBSignatureAlgorithm.saNull;
		this.FDigestAlgorithm = TSBDigestAlgorithm.daNULL;
		this.FVersion = 1;
		this.FExportable = false;
		this.FSymmetricKeyBits = 0;
		this.FPublicKeyBits = 0;
		this.FKeyExchangeKeyBits = 0;
		this.FSymmetricBlockSize = 0;
		this.FAEADCipher = false;
		this.FClientChain.Clear();
		this.FServerChain.Clear();
		// After Reset, SessionID returns an empty array rather than null.
		this.FSessionID = SBUtils.__Global.EmptyArray();
		this.FResumedSession = false;
		this.FPFSCipher = false;
		this.FConnectionEstablished = false;
		this.FSecureConnection = false;
		this.FClientAuthenticated = false;
		this.FServerAuthenticated = false;
		this.FNamedECCurve = 0;
		FClientAuthRequested = false;
	}
	
	/// <summary>
	///   <para>Selected ciphersuite number.</para>
	/// </summary>
	public int Ciphersuite {
		get {
			return FCiphersuite;
		}
	}
	
	/// <summary>
	///   <para>Contains the selected ciphersuite name.</para>
	/// </summary>
	public String CiphersuiteName {
		// Computed on each read from the current ciphersuite code; nothing is cached.
		get {
			return GetCipherSuiteName();
		}
	}
	
	/// <summary>
	///   <para>Selected encryption algoritm.</para>
	/// </summary>
	public TSBEncryptAlgorithm EncryptionAlgorithm {
		get {
			return FEncryptionAlgorithm;
		}
	}
	
	/// <summary>
	///   <para>Selected key exchange algorithm.</para>
	/// </summary>
	public TSBKeyExchangeAlgorithm KeyExchangeAlgorithm {
		get {
			return FKeyExchangeAlgorithm;
		}
	}
	
	/// <summary>
	///   <para>Selected signature algorithm.</para>
	/// </summary>
	public TSBSignatureAlgorithm SignatureAlgorithm {
		get {
			return FSignatureAlgorithm;
		}
	}
	
	/// <summary>
	///   <para>Selected hash algorithm.</para>
	/// </summary>
	public TSBDigestAlgorithm DigestAlgorithm {
		get {
			return FDigestAlgorithm;
		}
	}
	
	/// <summary>
	///   <para>Selected encryption algorithm name.</para>
	/// </summary>
	public String EncryptionAlgorithmName {
		get {
			return GetEncryptionAlgorithmName();
		}
	}
	
	/// <summary>
	///   <para>Selected key exchange algorithm name.</para>
	/// </summary>
	public String KeyExchangeAlgorithmName {
		get {
			return GetKeyExchangeAlgorithmName();
		}
	}
	
	/// <summary>
	///   <para>Selected signature algorithm name.</para>
	/// </summary>
	public String SignatureAlgorithmName {
		get {
			return GetSignatureAlgorithmName();
		}
	}
	
	/// <summary>
	///   <para>Selected hash algorithm name.</para>
	/// </summary>
	public String DigestAlgorithmName {
		get {
			return GetDigestAlgorithmName();
		}
	}
	
	/// <summary>
	///   <para>Selected SSL/TLS version.</para>
	/// </summary>
	public short Version {
		get {
			return FVersion;
		}
	}
	
	/// <summary>
	///   <para>True if the selected cipher is an exportable cipher.</para>
	/// </summary>
	public bool Exportable {
		get {
			return FExportable;
		}
	}
	
	/// <summary>
	///   <para>Bit size of symmetric key.</para>
	/// </summary>
	public int SymmetricKeyBits {
		get {
			return FSymmetricKeyBits;
		}
	}
	
	/// <summary>
	///   <para>Bit size of received public key.</para>
	/// </summary>
	public int PublicKeyBits {
		get {
			return FPublicKeyBits;
		}
	}
	
	/// <summary>
	///   <para>Bit size of shared key generated using key exchange algorithm.</para>
	/// </summary>
	public int KeyExchangeKeyBits {
		get {
			return FKeyExchangeKeyBits;
		}
	}
	
	/// <summary>
	/// Block size in bytes, set by Reset to 0 and copied by Assign; values follow the table in
	/// GetSymKeyBlockSizeByAlg.
	/// </summary>
	public int SymmetricBlockSize {
		get {
			return FSymmetricBlockSize;
		}
	}

	/// <summary>
	/// Flag copied by Assign and cleared by Reset; IsAEADCipher defines which algorithms count as
	/// AEAD.
	/// </summary>
	public bool AEADCipher {
		get {
			return FAEADCipher;
		}
	}

	/// <summary>
	///   <para>Certificates provided by client.</para>
	/// </summary>
	/// <remarks>
	///   <para>The first certificate is the clien't own certificate, the following ones
	///   are in an arbitrary order.</para>
	/// </remarks>
	public TElCustomCertStorage ClientChain {
		// Returns the internal storage itself, so changes made through it alter this object, and
		// the next Reset or initializer empties it.
		get {
			return FClientChain;
		}
	}
	
	/// <summary>
	///   <para>Certificates provided by server.</para>
	/// </summary>
	public TElCustomCertStorage ServerChain {
		get {
			return FServerChain;
		}
	}
	
	/// <summary>
	///   <para>Identifier of the current session.</para>
	/// </summary>
	public byte[] SessionID {
		// Returns the stored array itself, not a copy, so writes into it change this object's
		// session ID.
		get {
			return FSessionID;
		}
	}
	
	/// <summary>
	///   <para>True if the current session is a resumed session.</para>
	/// </summary>
	public bool ResumedSession {
		get {
			return FResumedSession;
		}
	}
	
	/// <summary>
	///   <para>True if the connection was sucessively established.</para>
	/// </summary>
	public bool ConnectionEstablished {
		get {
			return FConnectionEstablished;
		}
	}
	
	/// <summary>
	///   <para>True if the selected cipher provides perfect forward secrecy.</para>
	/// </summary>
	public bool PFSCipher {
		get {
			return FPFSCipher;
		}
	}
	
	/// <summary>
	///   <para>True if client has been authenticated during the handshake.</para>
	/// </summary>
	public bool ClientAuthenticated {
		get {
			return FClientAuthenticated;
		}
	}
	
	/// <summary>
	///   <para>True if server has been authenticated during the handshake.</para>
	/// </summary>
	public bool ServerAuthenticated {
		get {
			return FServerAuthenticated;
		}
	}

	/// <summary>
	///   <para>True if connection is secure.</para>
	/// </summary>
	public bool SecureConnection {
		get {
			return FSecureConnection;
		}
	}
	
	/// <summary>
	///   <para>Named elliptic curve used in ciphersuite.</para>
	/// </summary>
	public int NamedECCurve {
		get {
			return FNamedECCurve;
		}
	}
	
	/// <summary>
	///   <para>Named elliptic curve name used in ciphersuite.</para>
	/// </summary>
	public String NamedECCurveName {
		// Computed on each read from NamedECCurve through the switch table.
		get {
			return GetNamedECCurveName();
		}
	}
	
	/// <summary>
	///   <para>Chain validation log.</para>
	/// </summary>
	public String ValidationLog {
		// Setting it is the only way besides Assign to change the log, and Reset leaves the value
		// in place.
		get {
			return FValidationLog;
		}
		set {
			FValidationLog = value;
		}
	}

	/// <summary>
	///   <para>True if server has requested client's certificate.</para>
	/// </summary>
	public bool ClientAuthRequested {
		// Writable from outside; Reset and Assign are the only other places that change it.
		get {
			return FClientAuthRequested;
		}
		set {
			FClientAuthRequested = value;
		}
	}
}
}
