/*
 * Produces a PKCS#7 signature over a hash that a DC server request supplies. Sign reads signing
 * settings from the request's InputPars and takes the signing certificate from CertStorage. It
 * then configures a TElMessageSigner to treat its input as a hash, optionally attaches a timestamp
 * client obtained through OnTSPClientNeeded, lets OnSignerPrepared adjust the signer, and returns
 * the encoded message. Certificates chosen for the reply are written into the Keys RDN.
 * IsOperationSupported limits the handler to the PKCS#7 sign operation and to accepted operation
 * IDs, and CertStorage must be assigned before Sign can succeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SBBaseClasses;
using SBCustomCertStorage;
using SBDC;
using SBDCDef;
using SBDCServer;
using SBDumper;
using SBMessages;
using SBPKCS7Utils;
using SBRDN;
using SBTSPClient;
using SBX509;

namespace SBDCPKCS7
{
	public class TElDCPKCS7SignOperationHandler : TElDCSignOperationHandler
	{
		protected internal TElCustomCertStorage FCertStorage;
		protected internal TSBDCPKCS7SignerPreparedEvent FOnSignerPrepared;
		protected internal TSBDCPKCS7TSPClientNeededEvent FOnTSPClientNeeded;
		
		/// <summary>
		/// This per-call holder lets the static helpers reach the request parameters and the signer
		/// being built without keeping them on the handler itself.
		/// </summary>
		class SignContext
		{
			public TElRelativeDistinguishedName InputPars = null;
			public TElMessageSigner Signer = null;
		}
		

		/// <summary>
		/// Returns CloneArray of the value of the first InputPars entry whose OID equals ParamID.
		/// If nothing matches, it returns CloneArray of Def, and an empty InputPars (Count 0, so
		/// tempVar is -1) skips the loop entirely.
		/// </summary>
		static byte[] GetInputParam(SignContext a, byte[] ParamID, byte[] Def)
		{
			byte[] Result = new byte[0];
			var tempVar = a.InputPars.Count - 1;
			int I = 0;
			if (I <= tempVar)
			{
				var tempVar2 = tempVar + 1;
				do
				{
					if (SBUtils.__Global.CompareContent(ParamID, a.InputPars.get_OIDs(I)))
					{
						Result = SBUtils.__Global.CloneArray(a.InputPars[I]);
						return Result;
					}
					I++;
				} while (!(I == tempVar2));
			}
			Result = SBUtils.__Global.CloneArray(Def);
			return Result;
		}

		/// <summary>
		/// An absent parameter reaches DCByteArrayToBool as an empty array, with Def passed as its
		/// fallback argument.
		/// </summary>
		static bool GetBoolInputParam(SignContext a, byte[] ParamID, bool Def)
		{
			bool Result = SBDC.__Global.DCByteArrayToBool(GetInputParam(a, ParamID, SBUtils.__Global.EmptyArray()), Def);
			return Result;
		}

		/// <summary>
		/// Attrs is left untouched when the parameter is missing or empty; otherwise the whole
		/// value goes to LoadFromBuffer.
		/// </summary>
		static void LoadAttributesFromInputParam(SignContext a, byte[] ParamID, TElPKCS7Attributes Attrs)
		{
			byte[] Buf = GetInputParam(a, ParamID, SBUtils.__Global.EmptyArray());
			if (Buf != null && Buf.Length > 0)
			{
				Attrs.LoadFromBuffer(Buf, 0, Buf.Length);
			}
		}
		/// <summary>
		/// Sets or clears only the Option bit, so other bits are kept. Example: options 17 with
		/// Option 16 and Value false gives 17 &amp; ~16 = 1.
		/// </summary>
		static void SetSigningOption(SignContext a, short Option, bool Value)
		{
			if (Value)
			{
				a.Signer.SigningOptions = (short)(a.Signer.SigningOptions | Option);
			}
			else
			{
				a.Signer.SigningOptions = (short)(a.Signer.SigningOptions & ~Option);
			}
		}

		/// <summary>
		/// Data is a precomputed hash and HashAlg is the OID of the algorithm that produced it. The
		/// return value is the encoded signed message, and Keys receives the signing certificate
		/// and any extra certificates.
		/// </summary>
		protected internal override byte[] Sign(byte[] Data, byte[] HashAlg, TSBDCRequestedCertificatesOption RequestedCertificates, TElRelativeDistinguishedName SigningCertInfo, TElRelativeDistinguishedName InputPars, TElRelativeDistinguishedName Keys, TElRelativeDistinguishedName OutputPars)
		{
			SignContext a = new SignContext();
			
			byte[] Result = null;
			int I = 0;
			int ErrorCode = 0;
			TElX509Certificate Cert = null;
			TElMemoryCertStorage CertsOut = null;
			int RespLen = 0;
			bool CreateTSPClient = false;
			byte[] TimestampServiceID = new byte[0];
			TElCustomTSPClient TSPClient = null;
			TElDCPKCS7SignParameters SignPars = null;
			
			// This is assigned first because the helpers and the dump below read the parameters
			// through the context.
			a.InputPars = InputPars;
			// Stops before any work when a license key is set but does not enable this package.
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && ! SBUtils.__Global.SwSPackageIncluded(26))
			{
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			// The data is dumped at trace level and everything else at debug level. A null Data or
			// HashAlg is dumped with length zero.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DC", "SBDCPKCS7", "TElDCPKCS7SignOperationHandler", "Sign", "Data:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DC", "SBDCPKCS7", "TElDCPKCS7SignOperationHandler", "Sign", Data, 0, Data != null ? Data.Length : 0);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCPKCS7", "TElDCPKCS7SignOperationHandler", "Sign", "HashAlg:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCPKCS7", "TElDCPKCS7SignOperationHandler", "Sign", HashAlg, 0, HashAlg != null ? HashAlg.Length : 0);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCPKCS7", "TElDCPKCS7SignOperationHandler", "Sign", "RequestedCertificates: " + SBStrUtils.__Global.IntToStr((int)RequestedCertificates));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCPKCS7", "TElDCPKCS7SignOperationHandler", "Sign", "SigningCertInfo Count: " + SBStrUtils.__Global.IntToStr(SigningCertInfo.Count));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCPKCS7", "TElDCPKCS7SignOperationHandler", "Sign", "InputPars Count: " + SBStrUtils.__Global.IntToStr(a.InputPars.Count));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCPKCS7", "TElDCPKCS7SignOperationHandler", "Sign", "Keys Count: " + SBStrUtils.__Global.IntToStr(Keys.Count));
			}
			// The storage is the source of the signing certificate, so Sign cannot proceed without
			// it.
			if (FCertStorage == null)
				throw new EElDCPKCS7SignOperationHandlerError(131078, "No signing certificate");
			Cert = null;
			// CertsOut collects the extra certificates that PrepareCertificates returns. The outer
			// finally frees it only after its entries have been copied into Keys.
			CertsOut = new TElMemoryCertStorage(null);
			try
			{
				PrepareCertificates(RequestedCertificates, SigningCertInfo, FCertStorage, ref Cert, CertsOut);
				// If PrepareCertificates leaves Cert null, the result is the same
				// missing-certificate error as an unset storage.
				if (Cert == null)
					throw new EElDCPKCS7SignOperationHandlerError(131078, "No signing certificate");
				SignPars = new TElDCPKCS7SignParameters();
				try
				{
					// Every value applied to the signer below comes from these loaded request
					// parameters.
					SignPars.LoadFromRDN(a.InputPars);
					a.Signer = new TElMessageSigner(null);
					try
					{
						a.Signer.InputIsHash = true;
						a.Signer.SignatureType = TSBMessageSignatureType.mstPublicKey;
						a.Signer.CertStorage = FCertStorage;
						// This must match the algorithm that produced Data, because the signer is
						// told its input is already a hash.
						a.Signer.HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(HashAlg);
						// The request's custom attributes are copied into the signer's signed and
						// unsigned attribute sets.
						SignPars.CustomSignedAttributes.Copy(a.Signer.AuthenticatedAttributes);
						SignPars.CustomUnsignedAttributes.Copy(a.Signer.UnauthenticatedAttributes);
						a.Signer.ContentType = SBUtils.__Global.CloneArray(SignPars.ContentType);
						a.Signer.SigningTime = SignPars.SigningTime;
						a.Signer.IncludeCertificates = SignPars.IncludeCertsToSgnData;
						a.Signer.IncludeChain = SignPars.IncludeCertChain;
						a.Signer.UseUndefSize = SignPars.UseUndefSize;
						a.Signer.UsePSS = SignPars.UsePSS;
						// Each bit is driven by the SignPars flag named on its line, and bits not
						// set here keep the signer's defaults.
						SetSigningOption(a, 32, SignPars.UseGeneralizedTimeFormat);
						SetSigningOption(a, 1, SignPars.InsertMessageDigests);
						SetSigningOption(a, 2, SignPars.IgnoreTimestampFailure);
						SetSigningOption(a, 16, SignPars.InsertSigningTime);
						// CreateTSPClient starts as true. A handler may supply a client, or set
						// the flag to false, which aborts signing. If the flag stays true and
						// TSPClient stays null, no client is assigned here.
						if (SignPars.Timestamp)
						{
							TimestampServiceID = SignPars.TimestampServiceID;
							CreateTSPClient = true;
							TSPClient = null;
							if (FOnTSPClientNeeded != null)
								FOnTSPClientNeeded(this, TimestampServiceID, ref TSPClient, ref CreateTSPClient);
							if (!CreateTSPClient)
								throw new EElDCPKCS7SignOperationHandlerError("Failed to acquire a TSP client object");
							if (TSPClient != null)
							{
								// The timestamp hash is set separately from the signature hash,
								// taken from TimestampHashAlgorithm.
								TSPClient.HashAlgorithm = SignPars.TimestampHashAlgorithm;
								a.Signer.TSPClient = TSPClient;
							}
						}
						// This runs after every request-driven setting, so changes made by the
						// handler take effect.
						if (FOnSignerPrepared != null)
							FOnSignerPrepared(this, a.Signer);
						RespLen = 0;
						// The first call runs with Result still null and RespLen at 0. Only
						// RespLen is used from it, to size Result before the second call, whose
						// error code is the one checked.
						a.Signer.Sign(Data, 0, Data != null ? Data.Length : 0, Result, 0, ref RespLen, true);
						SBUtils.__Global.SetLength(ref Result, RespLen);
						ErrorCode = a.Signer.Sign(Data, 0, Data != null ? Data.Length : 0, Result, 0, ref RespLen, true);
						if (ErrorCode != 0)
							throw new EElDCPKCS7SignOperationHandlerError(string.Format("Signing failed (error code: {0})", ErrorCode));
						// Trims Result to the length that the second call reported.
						SBUtils.__Global.SetLength(ref Result, RespLen);
					}
					finally
					{
						{
							// The signer is freed whether or not signing threw, and then the
							// SignPars finally runs.
							object tempObj = a.Signer;
							SBUtils.__Global.FreeAndNil(ref tempObj);
							a.Signer = (TElMessageSigner)tempObj;
						}
					}
				}
				finally
				{
					{
						object tempObj2 = SignPars;
						SBUtils.__Global.FreeAndNil(ref tempObj2);
						SignPars = (TElDCPKCS7SignParameters)tempObj2;
					}
				}
				// The signing certificate goes into Keys only when certificates were requested.
				// Every entry in CertsOut is added regardless, under SB_OID_DC_CERTIFICATE.
				if (RequestedCertificates != TSBDCRequestedCertificatesOption.rcoNone)
				{
					AddCertToRDN(Cert, Keys, SBDCPKIConstants.__Global.SB_OID_DC_SIGNING_CERTIFICATE);
				}
				var tempVar = CertsOut.Count - 1;
				I = 0;
				if (I <= tempVar)
				{
					var tempVar2 = tempVar + 1;
					do
					{
						AddCertToRDN(CertsOut[I], Keys, SBDCPKIConstants.__Global.SB_OID_DC_CERTIFICATE);
						I++;
					} while (!(I == tempVar2));
				}
			}
			finally
			{
				{
					object tempObj3 = CertsOut;
					SBUtils.__Global.FreeAndNil(ref tempObj3);
					CertsOut = (TElMemoryCertStorage)tempObj3;
				}
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCPKCS7", "TElDCPKCS7SignOperationHandler", "Sign", "Result:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCPKCS7", "TElDCPKCS7SignOperationHandler", "Sign", Result, 0, Result != null ? Result.Length : 0);
			}
			return Result;
		}
		
		/// <summary>
		/// Only dcPKCS7Sign qualifies. A non-empty ID must be in FAcceptedOperationIDs, while an
		/// empty or null ID passes when the list is empty. Example: with list {"a"}, "a" gives true
		/// and "b" or "" gives false; with an empty list, "" gives true and "b" gives false.
		/// </summary>
		protected internal override bool IsOperationSupported(TSBDCOperation Operation, string OperationID)
		{
			bool Result = false;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCPKCS7", "TElDCPKCS7SignOperationHandler", "IsOperationSupported", "Operation: " + SBStrUtils.__Global.IntToStr((int)Operation));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCPKCS7", "TElDCPKCS7SignOperationHandler", "IsOperationSupported", "OperationID: " + OperationID);
			}
			Result = Operation == TSBDCOperation.dcPKCS7Sign;
			if (Result)
			{
				if (OperationID != null && OperationID.Length > 0)
					Result = (FAcceptedOperationIDs.IndexOf(OperationID) >= 0);
				else
					Result = FAcceptedOperationIDs.Count == 0 ? true : FAcceptedOperationIDs.IndexOf(OperationID) >= 0;
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCPKCS7", "TElDCPKCS7SignOperationHandler", "IsOperationSupported", "Result: " + SBUtils.__Global.SBBoolToStr(Result));
			return Result;
		}
		
		/// <summary>
		/// Sign fails until CertStorage is assigned.
		/// </summary>
		public TElDCPKCS7SignOperationHandler()
		{
			FCertStorage = null;
		}
		
		public override void Destroy()
		{
			// Drops the reference without freeing it, so whoever assigned the storage keeps
			// ownership.
			FCertStorage = null;
			base.Destroy();
		}
		
		public TElCustomCertStorage CertStorage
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
		
		/// <summary>
		/// When several handlers are attached, each one sees the ref values left by the handler
		/// before it.
		/// </summary>
		public event TSBDCPKCS7TSPClientNeededEvent OnTSPClientNeeded
		{
			add
			{
				FOnTSPClientNeeded = (TSBDCPKCS7TSPClientNeededEvent)Delegate.Combine(FOnTSPClientNeeded, value);
			}
			remove
			{
				FOnTSPClientNeeded = (TSBDCPKCS7TSPClientNeededEvent)Delegate.Remove(FOnTSPClientNeeded, value);
			}
		}
		
		public event TSBDCPKCS7SignerPreparedEvent OnSignerPrepared
		{
			add
			{
				FOnSignerPrepared = (TSBDCPKCS7SignerPreparedEvent)Delegate.Combine(FOnSignerPrepared, value);
			}
			remove
			{
				FOnSignerPrepared = (TSBDCPKCS7SignerPreparedEvent)Delegate.Remove(FOnSignerPrepared, value);
			}
		}
	} // ClassDef
}
