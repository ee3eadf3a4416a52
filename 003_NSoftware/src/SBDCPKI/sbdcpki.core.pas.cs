/*
 * Two server-side signing handlers take a supplied hash and answer the request. The X.509 handler
 * returns a bare signature made with the signing certificate's key, and the CMS handler wraps the
 * hash in a signed CMS message and returns its encoded bytes. Both follow the same sequence:
 * license check, optional dump of the inputs, choice of the signing certificate and its chain
 * through PrepareCertificates, signing, and then adding the certificates to the Keys RDN. Each
 * call frees its temporary storage and helper objects in finally blocks, and either handler can
 * route signing through FOnRemoteSign in remote signing mode.
 */
using System;
using System.IO;

using SBDC;
using SBCustomCertStorage;
using SBPKCS7Utils;
using SBDCPKIConstants;
using SBX509;
using SBRDN;
using SBPublicKeyCrypto;
using SBDCDef;
using SBStrUtils;
using SBConstants;
using SBUtils;
namespace SBDCPKI
{
/// <summary>
/// Error type raised by the X.509 handler; every constructor only forwards its code, format and
/// arguments unchanged to the matching EElDCServerError constructor.
/// </summary>
internal class EElDCX509SignOperationHandlerError : SBDCServer.EElDCServerError
{

public EElDCX509SignOperationHandlerError(string AMessage) : base(AMessage)
{
}

public EElDCX509SignOperationHandlerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
{
}

public EElDCX509SignOperationHandlerError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
{
}

public EElDCX509SignOperationHandlerError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
{
}

public EElDCX509SignOperationHandlerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
{
}

public EElDCX509SignOperationHandlerError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
{
}

public EElDCX509SignOperationHandlerError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
{
}

public EElDCX509SignOperationHandlerError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
{
}

public EElDCX509SignOperationHandlerError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
{
}

public EElDCX509SignOperationHandlerError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
{
}

public EElDCX509SignOperationHandlerError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
{
}

public EElDCX509SignOperationHandlerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
{
}

public EElDCX509SignOperationHandlerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
{
}

public EElDCX509SignOperationHandlerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
{
}

public EElDCX509SignOperationHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
{
}

public EElDCX509SignOperationHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
{
}

public EElDCX509SignOperationHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
{
}

public EElDCX509SignOperationHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
{
}

public EElDCX509SignOperationHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
{
}
} // EElDCX509SignOperationHandlerError

/// <summary>
/// Produces a raw detached signature over a hash received from the client, choosing the RSA, DSA or
/// ECDSA engine from the signing certificate's key.
/// </summary>
public class TElDCX509SignOperationHandler : SBDCServer.TElDCSignOperationHandler
{
/// <summary>
/// Source of the signing certificate and its chain; it is only referenced here, and Destroy clears
/// the reference without freeing the storage, so the owner stays responsible for it.
/// </summary>
protected internal SBCustomCertStorage.TElCustomCertStorage FCertStorage;

protected internal override byte[] Sign(byte[] Data, byte[] HashAlg, SBDC.TSBDCRequestedCertificatesOption RequestedCertificates, SBRDN.TElRelativeDistinguishedName SigningCertInfo, SBRDN.TElRelativeDistinguishedName InputPars, SBRDN.TElRelativeDistinguishedName Keys, SBRDN.TElRelativeDistinguishedName OutputPars)
{
	byte[] result = null;
	int i;
	SBX509.TElX509Certificate cert;
	SBPublicKeyCrypto.TElPublicKeyCrypto k = null;
	SBCustomCertStorage.TElMemoryCertStorage st;
	SBDCDef.TElDCX509SignParameters sp = null;
	int saltLen;
	int mgfAlg;
	int trailer;
	int l;
	object obj;
	// The license test runs before anything else, so an unlicensed package fails before any input
	// is logged or any key is touched.
	SBUtils.__Global.CheckLicenseKey();
	if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(26))
	{
		throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
	}
	// Data is written at trace level while the other inputs are written at debug level, so a
	// debug-level dumper records everything except the data bytes.
	if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
	{
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DC", "SBDCPKI", "TElDCX509SignOperationHandler", "Sign", "Data:");
		SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DC", "SBDCPKI", "TElDCX509SignOperationHandler", "Sign", Data, 0, Data != null ? Data.Length : 0);
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCPKI", "TElDCX509SignOperationHandler", "Sign", "HashAlg:");
		SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCPKI", "TElDCX509SignOperationHandler", "Sign", HashAlg, 0, HashAlg != null ? HashAlg.Length : 0);
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCPKI", "TElDCX509SignOperationHandler", "Sign", "RequestedCertificates: " + SBStrUtils.__Global.IntToStr((int)RequestedCertificates));
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCPKI", "TElDCX509SignOperationHandler", "Sign", "SigningCertInfo Count: " + SBStrUtils.__Global.IntToStr(SigningCertInfo.Count));
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCPKI", "TElDCX509SignOperationHandler", "Sign", "InputPars Count: " + SBStrUtils.__Global.IntToStr(InputPars.Count));
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCPKI", "TElDCX509SignOperationHandler", "Sign", "Keys Count: " + SBStrUtils.__Global.IntToStr(Keys.Count));
	}
	// Without a storage the request is rejected unless remote signing mode is on, in which case
	// signing may proceed with no local certificate.
	if (FCertStorage == null && !FRemoteSigningMode)
	{
		throw new EElDCX509SignOperationHandlerError(131078, "No signing certificate");
	}
	cert = null;
	// Collects the extra certificates PrepareCertificates picks for RequestedCertificates; the
	// finally block below frees it after they have been copied into Keys.
	st = new SBCustomCertStorage.TElMemoryCertStorage(null);
	try
	{
		// Fills cert with the signing certificate chosen from FCertStorage using SigningCertInfo,
		// and fills st with the other certificates to return.
		PrepareCertificates(RequestedCertificates, SigningCertInfo, FCertStorage, ref cert, st);
		if (cert == null && !FRemoteSigningMode)
		{
			throw new EElDCX509SignOperationHandlerError(131078, "No signing certificate");
		}
		// Starts from an empty result, so the remote handler receives a zero-length buffer and the
		// local branch's first SignDetached call begins with an empty output.
		SBUtils.__Global.SetLength(ref result, 0);
		// In remote mode with a handler assigned, the hash goes to FOnRemoteSign and whatever it
		// writes becomes the signature; no local key or parameters are used.
		if (FRemoteSigningMode && FOnRemoteSign != null)
		{
			FOnRemoteSign(this, Data, ref result);
		}
		else
		{
			sp = new SBDCDef.TElDCX509SignParameters();
			try
			{
				// Reads the signing options, such as the PSS settings, from the request's input
				// parameter RDN.
				sp.LoadFromRDN(InputPars);
				// The engine is chosen by the certificate's algorithm code or by the runtime type
				// of its key material, so either indicator is enough to select a branch.
				if (cert.PublicKeyAlgorithm == 0 || cert.KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)
				{
					// RSA defaults to PKCS#1 signing with the algorithm prefix taken from HashAlg;
					// the PSS block below may switch the mode.
					k = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto();
					((k as SBPublicKeyCrypto.TElRSAPublicKeyCrypto)).CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPKCS1;
					((k as SBPublicKeyCrypto.TElRSAPublicKeyCrypto)).UseAlgorithmPrefix = true;
					((k as SBPublicKeyCrypto.TElRSAPublicKeyCrypto)).HashFuncOID = HashAlg;
					if (sp.UsePSS)
					{
						((k as SBPublicKeyCrypto.TElRSAPublicKeyCrypto)).CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPSS;
						// PSS values are resolved in layers. A positive request value wins,
						// otherwise a default applies: the key's salt size, MGF 513, or trailer 1.
						// For example, SaltSize 0, MGFAlgorithm 32767 and TrailerField 0 give the
						// key's salt, 513 and 1.
						if (sp.SaltSize > 0)
						{
							saltLen = sp.SaltSize;
						}
						else
						{
							saltLen = (cert.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).SaltSize;
						}
						// Both zero and 32767 count as "not given" for the MGF algorithm and fall
						// back to the default.
						if (sp.MGFAlgorithm > 0 && sp.MGFAlgorithm != 32767)
						{
							mgfAlg = sp.MGFAlgorithm;
						}
						else
						{
							mgfAlg = 513;
						}
						if (sp.TrailerField > 0)
						{
							trailer = sp.TrailerField;
						}
						else
						{
							trailer = 1;
						}
						// When the key itself is in PSS format and the request does not demand
						// fixed parameters, all three values come from the key and override
						// whatever the request asked for.
						if (!sp.FixedPSSParams && (cert.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).KeyFormat == SBPublicKeyCrypto.TSBRSAKeyFormat.rsaPSS)
						{
							saltLen = (cert.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).SaltSize;
							mgfAlg = (cert.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).MGFAlgorithm;
							trailer = (cert.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).TrailerField;
						}
						(k as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).SaltSize = saltLen;
						(k as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).MGFAlgorithm = mgfAlg;
						(k as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).TrailerField = trailer;
					}
				}
				else if ((cert.PublicKeyAlgorithm == 4 || cert.KeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial))
				{
					k = new SBPublicKeyCrypto.TElDSAPublicKeyCrypto();
				}
				else if ((cert.PublicKeyAlgorithm == 21 || cert.KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial))
				{
					k = new SBPublicKeyCrypto.TElECDSAPublicKeyCrypto();
				}
				try
				{
					k.KeyMaterial = cert.KeyMaterial;
					// The input is already a hash, so the engine signs Data as given and does not
					// hash it again; HashAlgorithm only tells it which digest was used.
					k.InputIsHash = true;
					k.HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(HashAlg);
					// Two-pass sizing: the first call, made with an empty buffer and l set to
					// zero, is used to learn the required length in l; the buffer is then sized,
					// filled by the second call and trimmed to the length actually written.
					l = 0;
					k.SignDetached(Data, 0, Data != null ? Data.Length : 0, ref result, 0, ref l);
					SBUtils.__Global.SetLength(ref result, l);
					k.SignDetached(Data, 0, Data != null ? Data.Length : 0, ref result, 0, ref l);
					SBUtils.__Global.SetLength(ref result, l);
				}
				finally
				{
					// The engine is freed even when signing throws; clearing k stops any later use
					// of the freed object.
					obj = k;
					SBUtils.__Global.FreeAndNil(ref obj);
					k = null;
				}
			}
			finally
			{
				obj = sp;
				SBUtils.__Global.FreeAndNil(ref obj);
				sp = null;
			}
		}
		// The signing certificate is added only when some certificates were requested and one was
		// found, which in remote mode may not be the case.
		if (RequestedCertificates != SBDC.TSBDCRequestedCertificatesOption.rcoNone && cert != null)
		{
			AddCertToRDN(cert, Keys, SBDCPKIConstants.__Global.SB_OID_DC_SIGNING_CERTIFICATE);
		}
		// Each chain certificate is copied into Keys under the plain certificate OID, apart from
		// the signing certificate's own OID.
		for (i = 0; i <= st.Count - 1; i++)
		{
			AddCertToRDN(st[i], Keys, SBDCPKIConstants.__Global.SB_OID_DC_CERTIFICATE);
		}
	}
	finally
	{
		// The temporary storage is freed only after its certificates have been read into Keys.
		obj = st;
		SBUtils.__Global.FreeAndNil(ref obj);
		st = null;
	}
	if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
	{
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCPKI", "TElDCX509SignOperationHandler", "Sign", "Result:");
		SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCPKI", "TElDCX509SignOperationHandler", "Sign", result, 0, result != null ? result.Length : 0);
	}
	return result;
}

public TElDCX509SignOperationHandler() : base()
{
	FCertStorage = null;
}

/// <summary>
/// Drops the storage reference before the base cleanup; the storage object itself is not freed
/// here.
/// </summary>
public override void Destroy()
{
	FCertStorage = null;
	base.Destroy();
}

public SBCustomCertStorage.TElCustomCertStorage CertStorage
{
	get
	{
		return FCertStorage;
	}
	set
	{
		FCertStorage = value;
	}
}
} // TElDCX509SignOperationHandler

}

namespace SBDCCMS
{
/// <summary>
/// Builds a CMS signed-data message around a supplied hash, signs it locally or remotely,
/// optionally timestamps it, and returns the saved message bytes.
/// </summary>
public class TElDCCMSSignOperationHandler : SBDCServer.TElDCSignOperationHandler
{
protected internal SBCustomCertStorage.TElCustomCertStorage FCertStorage;

/// <summary>
/// Called when a timestamp is requested, to obtain a TSP client for the service ID and to report
/// whether one could be supplied.
/// </summary>
protected internal TSBDCCMSTSPClientNeededEvent FOnTSPClientNeeded;

/// <summary>
/// Called with the fully configured message just before signing, so a handler can make last changes
/// to it.
/// </summary>
protected internal TSBDCCMSPreparedEvent FOnCMSPrepared;

protected internal override byte[] Sign(byte[] Data, byte[] HashAlg, SBDC.TSBDCRequestedCertificatesOption RequestedCertificates, SBRDN.TElRelativeDistinguishedName SigningCertInfo, SBRDN.TElRelativeDistinguishedName InputPars, SBRDN.TElRelativeDistinguishedName Keys, SBRDN.TElRelativeDistinguishedName OutputPars)
{
	// Holds the current signature and the input parameters so the static helpers can reach them
	// through a ref argument.
	TElDCCMSSignOperationHandler.SignContext locals = new TElDCCMSSignOperationHandler.SignContext();
	locals.InputPars = InputPars;
	byte[] result = null;
	int i;
	SBX509.TElX509Certificate cert;
	SBCMS.TElSignedCMSMessage sm;
	bool doTimestamp;
	byte[] tsid;
	bool success;
	SBTSPClient.TElCustomTSPClient tsp;
	SBCustomCertStorage.TElMemoryCertStorage st;
	SBDCDef.TElDCPKCS7SignParameters sp = null;
	System.IO.MemoryStream ms;
	object obj;
	SBUtils.__Global.CheckLicenseKey();
	if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(26))
	{
		throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
	}
	if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
	{
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "Sign", "Data:");
		SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "Sign", Data, 0, Data != null ? Data.Length : 0);
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "Sign", "HashAlg:");
		SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "Sign", HashAlg, 0, HashAlg != null ? HashAlg.Length : 0);
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "Sign", "RequestedCertificates: " + SBStrUtils.__Global.IntToStr((int)RequestedCertificates));
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "Sign", "SigningCertInfo Count: " + SBStrUtils.__Global.IntToStr(SigningCertInfo.Count));
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "Sign", "InputPars Count: " + SBStrUtils.__Global.IntToStr(locals.InputPars.Count));
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "Sign", "Keys Count: " + SBStrUtils.__Global.IntToStr(Keys.Count));
	}
	// Unlike the X.509 handler, the storage is required even in remote mode, because both local
	// and remote CMS signing need the certificate and pass the storage on.
	if (FCertStorage == null)
	{
		throw new EElDCCMSSignOperationHandlerError(131078, "No signing certificate");
	}
	cert = null;
	st = new SBCustomCertStorage.TElMemoryCertStorage(null);
	try
	{
		PrepareCertificates(RequestedCertificates, SigningCertInfo, FCertStorage, ref cert, st);
		if (cert == null)
		{
			throw new EElDCCMSSignOperationHandlerError(131078, "No signing certificate");
		}
		sp = new SBDCDef.TElDCPKCS7SignParameters();
		try
		{
			sp.LoadFromRDN(locals.InputPars);
			sm = new SBCMS.TElSignedCMSMessage();
			try
			{
				// The message is created over the received bytes and marked as already a hash, so
				// the signature's digest is taken to be these bytes.
				sm.CreateNew(Data, 0, Data != null ? Data.Length : 0);
				sm.Content.ContentIsHash = true;
				sm.AddSignature();
				// Only one signature is added, so index 0 is the one being configured.
				locals.Sig = sm[0];
				locals.Sig.DigestAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(HashAlg);
				// Each bit is set or cleared to match its parameter, so earlier SigningOptions
				// bits are overwritten by the request for the seven options listed here.
				SetSigningOption(ref locals, 1, sp.InsertMessageDigests);
				SetSigningOption(ref locals, 2, sp.InsertSigningTime);
				SetSigningOption(ref locals, 4, sp.InsertContentType);
				SetSigningOption(ref locals, 8, sp.UseGeneralizedTimeFormat);
				SetSigningOption(ref locals, 16, sp.IncludeCertsToSgnData);
				SetSigningOption(ref locals, 32, sp.InsertSigningCertificateAttr);
				SetSigningOption(ref locals, 128, sp.ForceSigningCertificateV2Usage);
				// A version of zero means "not set" and keeps the message's own default version.
				if (sp.SgnDataVersion != 0)
				{
					sm.ContentVersion = sp.SgnDataVersion;
				}
				
				// Attributes go from the parameter object into the signature, as Copy's target is
				// the signature's attribute list.
				sp.CustomSignedAttributes.Copy(locals.Sig.CustomSignedAttributes);
				sp.CustomUnsignedAttributes.Copy(locals.Sig.CustomUnsignedAttributes);
				locals.Sig.ContentType = SBUtils.__Global.CloneArray(sp.ContentType);
				locals.Sig.SigningTime = sp.SigningTime;
				sm.UseUndefSize = sp.UseUndefSize;
				locals.Sig.UsePSS = sp.UsePSS;
				// Runs after every request parameter has been applied and before signing, so the
				// handler's changes are included in what gets signed.
				if (FOnCMSPrepared != null)
				{
					FOnCMSPrepared(this, sm);
				}
				if (FRemoteSigningMode)
				{
					// Remote signing passes RemoteSignCallback, which forwards the value to be
					// signed to FOnRemoteSign.
					locals.Sig.SignRemote(cert, RemoteSignCallback, RemoteSigningParams.ExternalHashCalculation, this, FCertStorage);
				}
				else
				{
					locals.Sig.Sign(cert, FCertStorage);
				}
				doTimestamp = sp.Timestamp;
				// The timestamp is added after signing because it covers the finished signature.
				if (doTimestamp)
				{
					tsid = sp.TimestampServiceID;
					// success starts true and tsp null, so with no handler assigned the timestamp
					// step is skipped silently instead of failing.
					success = true; 
					tsp = null;
					if (FOnTSPClientNeeded != null)
					{
						FOnTSPClientNeeded(this, tsid, ref tsp, ref success);
					}
					if (!success)
					{
						throw new EElDCCMSSignOperationHandlerError("Failed to acquire a TSP client object");
					}
					// A handler may report success yet return no client; then no timestamp is
					// added and no error is raised.
					if (tsp != null)
					{
						tsp.HashAlgorithm = sp.TimestampHashAlgorithm;
						locals.Sig.AddTimestamp(tsp);
					}
				}
				// The message is saved to a memory stream and copied back into a byte array sized
				// to the stream's full length.
				ms = new System.IO.MemoryStream();
				try
				{
					sm.Save(ms);
					SBUtils.__Global.SetLength(ref result, (int)ms.Length);
					ms.Position = 0;
					ms.Read(result, 0, result != null ? result.Length : 0);
				}
				finally
				{
					obj = ms;
					SBUtils.__Global.FreeAndNil(ref obj);
					ms = null;
				}
			}
			finally
			{
				obj = sm;
				SBUtils.__Global.FreeAndNil(ref obj);
				sm = null;
			}
		}
		finally
		{
			obj = sp;
			SBUtils.__Global.FreeAndNil(ref obj);
			sp = null;
		}
		// Unlike the X.509 handler, cert is never null here, because the check above would already
		// have thrown.
		if (RequestedCertificates != SBDC.TSBDCRequestedCertificatesOption.rcoNone)
		{
			AddCertToRDN(cert, Keys, SBDCPKIConstants.__Global.SB_OID_DC_SIGNING_CERTIFICATE);
		}
		for (i = 0; i <= st.Count - 1; i++)
		{
			AddCertToRDN(st[i], Keys, SBDCPKIConstants.__Global.SB_OID_DC_CERTIFICATE);
		}
	}
	finally
	{
		obj = st;
		SBUtils.__Global.FreeAndNil(ref obj);
		st = null;
	}
	if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
	{
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "Sign", "Result:");
		SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "Sign", result, 0, result != null ? result.Length : 0);
	}
	return result;
}

/// <summary>
/// Accepts only the PKCS#7 sign operation and then filters by operation ID: a non-empty ID must be
/// in FAcceptedOperationIDs, and an empty or null ID passes when the list is empty or contains that
/// value.
/// </summary>
protected internal override bool IsOperationSupported(SBDC.TSBDCOperation Operation, string OperationID)
{
	bool result = false;
	if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
	{
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "IsOperationSupported", "Operation: " + SBStrUtils.__Global.IntToStr((int)Operation));
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "IsOperationSupported", "OperationID: " + OperationID);
	}
	result = Operation == SBDC.TSBDCOperation.dcPKCS7Sign;
	if (result)
	{
		if (OperationID != null && OperationID.Length > 0)
		{
			result = FAcceptedOperationIDs.IndexOf(OperationID) >= 0;
		}
		else
		{
			// For example, with an empty accepted list and no ID this yields true, while with a
			// list of one entry and no ID it yields true only if the list holds the empty value.
			result = !(FAcceptedOperationIDs.Count > 0) || FAcceptedOperationIDs.IndexOf(OperationID) >= 0;
		}
	}
	if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
	{
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCCMS", "TElDCCMSSignOperationHandler", "IsOperationSupported", "Result: " + SBUtils.__Global.SBBoolToStr(result));
	}
	return result;
}

/// <summary>
/// Always reports success; if no FOnRemoteSign handler is assigned, SignedHash comes back
/// unchanged.
/// </summary>
protected internal bool RemoteSignCallback(object Sender, object Param, byte[] Hash, ref byte[] SignedHash)
{
	if (FOnRemoteSign != null)
	{
		FOnRemoteSign(this, Hash, ref SignedHash);
	}
	bool result = true;
	return result;
}

public TElDCCMSSignOperationHandler() : base()
{
	FCertStorage = null;
}

public override void Destroy()
{
	FCertStorage = null;
	base.Destroy();
}

/// <summary>
/// Linear scan of the input parameters by OID. The first matching entry wins when OIDs repeat, and
/// the returned array is a copy, so callers may change it without affecting the RDN.
/// </summary>
private static byte[] GetVar(ref SignContext locals, byte[] ParamID, byte[] Def)
{
	int i;
	byte[] result = null;
	for (i = 0; i <= locals.InputPars.Count - 1; i++)
	{
		if (SBUtils.__Global.CompareContent(ParamID, locals.InputPars.get_OIDs(i)))
		{
			result = SBUtils.__Global.CloneArray(locals.InputPars[i]);
			return result;
		}
	}
	result = SBUtils.__Global.CloneArray(Def);
	return result;
}

private static bool GetVar(ref SignContext locals, byte[] ParamID, bool Def)
{
	bool result;
	// Looks up the raw value with an empty default and converts it with DCByteArrayToBool, passing
	// Def along to that conversion.
	result = SBDC.__Global.DCByteArrayToBool(GetVar(ref locals, ParamID, SBUtils.__Global.EmptyArray()), Def);
	return result;
}

/// <summary>
/// Loads attributes only when a non-empty value was found, so Attrs keeps its existing contents
/// when the parameter is missing or empty.
/// </summary>
private static void GetVar(ref SignContext locals, byte[] ParamID, SBPKCS7Utils.TElPKCS7Attributes Attrs)
{
	byte[] Val;
	Val = GetVar(ref locals, ParamID, SBUtils.__Global.EmptyArray());
	if (Val != null && Val.Length > 0)
	{
		Attrs.LoadFromBuffer(Val, 0, Val != null ? Val.Length : 0);
	}
}

/// <summary>
/// Sets or clears one bit of the signature's options. For example, options 3 with Option 2 and
/// Value false gives 3 &amp; ~2 = 1.
/// </summary>
private static void SetSigningOption(ref SignContext locals, int Option, bool Value)
{
	if (Value)
	{
		locals.Sig.SigningOptions = locals.Sig.SigningOptions | Option;
	}
	else
	{
		locals.Sig.SigningOptions = locals.Sig.SigningOptions & (~Option);
	}
}

public SBCustomCertStorage.TElCustomCertStorage CertStorage
{
	get
	{
		return FCertStorage;
	}
	set
	{
		FCertStorage = value;
	}
}

public event TSBDCCMSTSPClientNeededEvent OnTSPClientNeeded
{
	add
	{
		FOnTSPClientNeeded = (TSBDCCMSTSPClientNeededEvent)Delegate.Combine(FOnTSPClientNeeded, value);
	}
	remove
	{
		FOnTSPClientNeeded = (TSBDCCMSTSPClientNeededEvent)Delegate.Remove(FOnTSPClientNeeded, value);
	}
}

public event TSBDCCMSPreparedEvent OnCMSPrepared
{
	add
	{
		FOnCMSPrepared = (TSBDCCMSPreparedEvent)Delegate.Combine(FOnCMSPrepared, value);
	}
	remove
	{
		FOnCMSPrepared = (TSBDCCMSPreparedEvent)Delegate.Remove(FOnCMSPrepared, value);
	}
}

/// <summary>
/// Per-call state shared with the static helpers; as a struct it must be passed by ref so that
/// changes made through it reach the caller.
/// </summary>
private struct SignContext
{
public SBCMS.TElCMSSignature Sig;

public SBRDN.TElRelativeDistinguishedName InputPars;

} // SignContext
} // TElDCCMSSignOperationHandler

}
