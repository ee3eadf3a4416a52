/*
 * Answers OCSP requests. ProcessRequest decodes the request bytes (Base64 or raw) and has
 * ReadRequestFromASN1 parse the DER structure. For each certificate entry, the parser asks the
 * OnCertificateCheck handler for a status, and AddToReply encodes that status into FCertReplies.
 * ProcessRequest then picks a signing certificate and, if the request carries a signature, checks
 * it with ValidateSignature. It builds and signs the response with CalculateSignature and
 * optionally wraps it in an outer response envelope. Per-request state lives in instance fields,
 * so calls on one instance must not overlap.
 */
using System;
using System.Collections.Generic;
using SBASN1Tree;
using SBConstants;
using SBOCSPCommon;
using SBX509;
using SBPEM;
using SBPKCS7;
using SBPublicKeyCrypto;
using SBRandom;
using SBSimpleSymmetricCrypto;
using SBTypes;
using SBUtils;
using SBDSPublicKeyCrypto;
using SBRSA;
using SBCustomCertStorage;
using SBCryptoProv;
using SBASN1;
using SBBaseClasses;
using SBCMSCommon;
using SBHashFunction;
using SBCertStorage;
using SBEncoding;
namespace SBOCSPServer
{
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElOCSPServer : SBOCSPCommon.TElOCSPClass
	{
		/// <summary>
		/// Certificates taken from the optional certificate list in the request signature; cleared
		/// at the start of each ProcessRequest and read by ValidateSignature to find the verifying
		/// certificate.
		/// </summary>
		private SBCustomCertStorage.TElMemoryCertStorage FRequestCertificates;

		protected SBOCSPCommon.TSBCertificateOCSPCheckEvent FOnCertificateCheck;

		protected SBOCSPCommon.TSBOCSPSignatureValidateEvent FOnSignatureValidate;

		protected TSBOCSPSigningCertificatesNeededEvent FOnSigningCertificatesNeeded;

		/// <summary>
		/// Selects the responder ID form in the response: 0 writes the signer's subject name under
		/// tag 0xa1; any other value writes the hash of its public key under tag 0xa2.
		/// </summary>
		protected Int16 FResponderIdType;

		/// <summary>
		/// Nonce extension value copied from the request; when non-empty it is echoed back in the
		/// response extensions.
		/// </summary>
		protected byte[] FNonce;

		/// <summary>
		/// Header-less content of the most recent CertID sequence; AddToReply re-wraps it with a
		/// 0x30 header, so it must be set before each AddToReply call.
		/// </summary>
		protected byte[] FCertIDdata;

		/// <summary>
		/// One encoded SingleResponse per request entry, appended by AddToReply in request order
		/// and emitted as the response list.
		/// </summary>
		protected byte[][] FCertReplies;

		protected byte[] FSigAlgorithm;

		protected Int32 FHashAlgorithm;

		protected byte[] FSigValue;

		/// <summary>
		/// Offset and size of the tbsRequest element inside the decoded request bytes;
		/// ProcessRequest copies that byte range into FTBS for signature checking.
		/// </summary>
		protected Int32 FTBSOffset;

		protected Int32 FTBSSize;

		/// <summary>
		/// Exact signed bytes of the request, taken from the request buffer rather than re-encoded,
		/// so the signature check sees the original encoding.
		/// </summary>
		protected byte[] FTBS;

		/// <summary>
		/// Request signature bytes with any leading zero byte removed; a non-empty value is what
		/// triggers signature validation.
		/// </summary>
		protected byte[] FSignatureValue;

		/// <summary>
		/// Signature algorithm OID from the request signature, passed to the crypto factory and
		/// hash lookup in ValidateSignature.
		/// </summary>
		protected byte[] FSignatureAlg;

		/// <summary>
		/// Algorithm parameters for the request signature, parsed as PSS or DSA parameters in
		/// ValidateSignature. Reading a CertID algorithm identifier also writes this field, so the
		/// signature block must be parsed last.
		/// </summary>
		protected byte[] FSignatureAlgParams;

		/// <summary>
		/// When true, an unsigned request is answered with response status 6 and result 0x13807
		/// instead of a signed reply.
		/// </summary>
		protected Boolean FSignatureRequired;

		protected DateTime FProducedAt;

		/// <summary>
		/// Bit flags; bit 1 makes ProcessRequest add an explicit version field to the response
		/// data.
		/// </summary>
		protected Int32 FOptions;

		/// <summary>
		/// Algorithm used to sign responses; the value 0x7fff makes ChooseSignatureAlgorithm derive
		/// it from the signing key type instead.
		/// </summary>
		protected Int32 FSignatureAlgorithm;

		protected Int32 FTag;

		/// <summary>
		/// When true, ProcessRequest returns the bare signed basic response without the outer
		/// WriteResponse envelope.
		/// </summary>
		protected Boolean FProduceBasicRespOnly;

		/// <summary>
		/// Signs r with the private key of Cert using algorithm SigAlg and returns the signature
		/// bytes. Returns an empty array when the factory cannot create a crypto object for SigAlg.
		/// </summary>
		protected byte[] CalculateSignature(byte[] r, Int32 SigAlg, SBX509.TElX509Certificate Cert)
		{
			SBPublicKeyCrypto.TElPublicKeyCrypto PublicKeyCrypto;
			SBPublicKeyCrypto.TElPublicKeyCryptoFactory Factory;
			Int32 OutputLen;
			byte[] Result = default(byte[]);
			SBUtils.__Global.SetLength(ref Result, 0);
			// The factory only creates the crypto object and is freed immediately; the created
			// instance is used and freed separately below.
			Factory = new SBPublicKeyCrypto.TElPublicKeyCryptoFactory((SBCryptoProv.TElCustomCryptoProvider)(null));
			try
			{
				PublicKeyCrypto = Factory.CreateInstance(SigAlg);
			}
			finally
			{
				Object TempObj = Factory;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Factory = (SBPublicKeyCrypto.TElPublicKeyCryptoFactory)TempObj;
			}
			if (PublicKeyCrypto == null)
			{
				return Result;
			}
			try
			{
				// The crypto object receives the raw data and computes the hash itself.
				PublicKeyCrypto.InputIsHash = false;
				OutputLen = 0;
				// Key material is cast to the class matching the crypto object. For RSA, the
				// algorithm prefix is also turned on for the signature encoding.
				if (PublicKeyCrypto is SBPublicKeyCrypto.TElRSAPublicKeyCrypto)
				{
					(PublicKeyCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).KeyMaterial = Cert.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial;
					(PublicKeyCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).UseAlgorithmPrefix = true;
				}
				else if (PublicKeyCrypto is SBPublicKeyCrypto.TElDSAPublicKeyCrypto)
				{
					(PublicKeyCrypto as SBPublicKeyCrypto.TElDSAPublicKeyCrypto).KeyMaterial = Cert.KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial;
				}
				else if (PublicKeyCrypto is SBPublicKeyCrypto.TElDHPublicKeyCrypto)
				{
					(PublicKeyCrypto as SBPublicKeyCrypto.TElDHPublicKeyCrypto).KeyMaterial = Cert.KeyMaterial as SBPublicKeyCrypto.TElDHKeyMaterial;
				}
				else if (PublicKeyCrypto is SBPublicKeyCrypto.TElECDSAPublicKeyCrypto)
				{
					(PublicKeyCrypto as SBPublicKeyCrypto.TElECDSAPublicKeyCrypto).KeyMaterial = Cert.KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial;
				}
				else if (PublicKeyCrypto is SBPublicKeyCrypto.TElSRPPublicKeyCrypto)
				{
					(PublicKeyCrypto as SBPublicKeyCrypto.TElSRPPublicKeyCrypto).KeyMaterial = Cert.KeyMaterial as SBPublicKeyCrypto.TElSRPKeyMaterial;
				}
				else if (PublicKeyCrypto is SBPublicKeyCrypto.TElElGamalPublicKeyCrypto)
				{
					(PublicKeyCrypto as SBPublicKeyCrypto.TElElGamalPublicKeyCrypto).KeyMaterial = Cert.KeyMaterial as SBPublicKeyCrypto.TElElGamalKeyMaterial;
				}
				else
				{
					// Any other crypto type receives the key material without a cast.
					PublicKeyCrypto.KeyMaterial = Cert.KeyMaterial;
				}
				// The first call, with an empty buffer, gives the required length in OutputLen.
				// The buffer is sized to it, the second call fills it, and the final SetLength
				// trims to the length actually written.
				PublicKeyCrypto.SignDetached(r, 0, (r==null ? 0 : r.Length), ref Result, 0, ref OutputLen);
				SBUtils.__Global.SetLength(ref Result, OutputLen);
				PublicKeyCrypto.SignDetached(r, 0, (r==null ? 0 : r.Length), ref Result, 0, ref OutputLen);
				SBUtils.__Global.SetLength(ref Result, OutputLen);
			}
			finally
			{
				// Frees the crypto object even if signing throws, so exceptions from SignDetached
				// reach the caller without leaking it.
				Object TempObj1 = PublicKeyCrypto;
				SBUtils.__Global.FreeAndNil(ref TempObj1);
				PublicKeyCrypto = (SBPublicKeyCrypto.TElPublicKeyCrypto)TempObj1;
			}
			return Result;
		}

		/// <summary>
		/// Serialises every certificate in the storage and joins the encodings into one sequence,
		/// used as the certificate list of the basic response.
		/// </summary>
		protected byte[] WriteCertificates(SBCustomCertStorage.TElCustomCertStorage Certificates)
		{
			byte[] result = default(byte[]);
			byte[][] Buffers = null;
			Int32 i;
			SBX509.TElX509Certificate Cert;
			byte[] CertBytes = null;
			try
			{
				SBUtils.__Global.SetLength(ref Buffers, Certificates.Count);
				for (i = 0; i <= Certificates.Count - 1; i++)
				{
					// Index order is kept, so the output lists certificates in storage order; an
					// empty storage yields an empty sequence.
					Cert = Certificates[i] as SBX509.TElX509Certificate;
					SBUtils.__Global.SetLength(ref CertBytes, 0);
					Cert.SaveToBuffer(out CertBytes);
					Buffers[i] = CertBytes;
				}
				result = SBASN1.__Global.WriteArraySequence(Buffers);
				return result;
			}
			finally
			{
				Buffers = null;
				CertBytes = null;
			}
		}

		/// <summary>
		/// Verifies the request signature over FTBS using FSignatureValue, FSignatureAlg and
		/// FSignatureAlgParams set by ReadRequestFromASN1. Returns false when no certificate,
		/// crypto object or usable parameters are available. Only a completed verification passes
		/// through the OnSignatureValidate handler.
		/// </summary>
		protected Boolean ValidateSignature()
		{
			Boolean result = default(Boolean);
			TElOCSPServer iSelf = this;
			SBPublicKeyCrypto.TElPublicKeyCrypto PublicKeyCrypto;
			SBPublicKeyCrypto.TElPublicKeyCryptoFactory Factory;
			SBX509.TElX509Certificate Cert = default(SBX509.TElX509Certificate);
			Int32 HashAlgorithm = 0;
			Int32 SaltSize = 0;
			Int32 MGFAlgorithm = 0;
			Int32 MGFHashAlgorithm = 0;
			Int32 TrailerField = 0;
			Int32 Tag = 0;

			byte[] P = null;
			byte[] Q = null;
			byte[] G = null;
			byte[] YA = null;
			Byte[] buf = null;
			SBASN1Tree.TElASN1ConstrainedTag AlgParamReader;
			result = false;
			Cert = null;
			// The verifying certificate comes from the request's own certificate list; only when
			// that list is empty is the inherited OnCertificateNeeded handler asked for one.
			if (iSelf.RequestCertificates.Count > 0)
			{
				// The first certificate is used when there is only one, when no chains were built,
				// or when the first chain entry is -1; otherwise the certificate at index
				// get_Chains(0) is used.
				if (iSelf.RequestCertificates.Count == 1 || iSelf.RequestCertificates.ChainCount == 0 || iSelf.RequestCertificates.get_Chains(0) == -1)
				{
					Cert = (SBX509.TElX509Certificate)(iSelf.RequestCertificates[0] as SBX509.TElX509Certificate);
				}
				else
				{
					Cert = (SBX509.TElX509Certificate)(iSelf.RequestCertificates[iSelf.RequestCertificates.get_Chains(0)] as SBX509.TElX509Certificate);
				}
			}
			else if (FOnCertificateNeeded != null)
			{
				FOnCertificateNeeded(this, ref Cert);
			}
			// With no certificate the method returns false before OnSignatureValidate, so the
			// handler cannot approve such a request.
			if (Cert == null)
			{
				return result;
			}
			Factory = new SBPublicKeyCrypto.TElPublicKeyCryptoFactory((SBCryptoProv.TElCustomCryptoProvider)(null));
			try
			{
				PublicKeyCrypto = Factory.CreateInstance(FSignatureAlg);
			}
			finally
			{
				Object TempObj = Factory;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Factory = (SBPublicKeyCrypto.TElPublicKeyCryptoFactory)TempObj;
			}
			// An unsupported OID gives no crypto object, and the request then fails validation.
			if (PublicKeyCrypto == null)
			{
				return result;
			}
			PublicKeyCrypto.InputIsHash = false;
			// The hash is taken from the signature OID, and the crypto object hashes FTBS itself.
			PublicKeyCrypto.HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(FSignatureAlg);
			if (PublicKeyCrypto is SBPublicKeyCrypto.TElRSAPublicKeyCrypto)
			{
				(PublicKeyCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).KeyMaterial = Cert.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial;
				(PublicKeyCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).UseAlgorithmPrefix = true;
				// When the OID maps to algorithm 11, the parameters are read with ReadPSSParams
				// and copied into the RSA key material before verifying.
				if (SBConstants.__Global.GetAlgorithmByOID(FSignatureAlg, false) == 11)
				{
					// Unreadable parameters fail validation; the crypto object is not freed on
					// this path.
					if (!SBPublicKeyCrypto.TElRSAKeyMaterial.MetaClass.Instance.ReadPSSParams(FSignatureAlgParams, 0, (FSignatureAlgParams==null ? 0 : FSignatureAlgParams.Length), ref HashAlgorithm, ref SaltSize, ref MGFAlgorithm, ref MGFHashAlgorithm, ref TrailerField))
					{
						return result;
					}
					((PublicKeyCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).SaltSize = SaltSize;
					((PublicKeyCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).HashAlgorithm = HashAlgorithm;
					((PublicKeyCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).TrailerField = TrailerField;
					((PublicKeyCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).MGFAlgorithm = MGFAlgorithm;
				}
			}
			else if (PublicKeyCrypto is SBPublicKeyCrypto.TElDSAPublicKeyCrypto)
			{
				(PublicKeyCrypto as SBPublicKeyCrypto.TElDSAPublicKeyCrypto).KeyMaterial = Cert.KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial;
				// DSA keys are rebuilt from the algorithm parameters plus the public value stored
				// in the certificate's key material.
				AlgParamReader = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				try
				{
					// The parameters must be one SEQUENCE holding exactly three INTEGERs (tags 48
					// and 2); any other shape fails validation.
					if (!AlgParamReader.LoadFromBuffer(FSignatureAlgParams) || AlgParamReader.GetField(0).CheckType((Byte)(48), true) == false || ((SBASN1Tree.TElASN1ConstrainedTag)(AlgParamReader.GetField(0))).Count != 3 || ((SBASN1Tree.TElASN1ConstrainedTag)(AlgParamReader.GetField(0))).GetField(0).CheckType((Byte)(2), false) == false || ((SBASN1Tree.TElASN1ConstrainedTag)(AlgParamReader.GetField(0))).GetField(1).CheckType((Byte)(2), false) == false || ((SBASN1Tree.TElASN1ConstrainedTag)(AlgParamReader.GetField(0))).GetField(2).CheckType((Byte)(2), false) == false)
					{
						return result;
					}
					// The three INTEGERs are read in order as P, Q and G.
					P = SBOCSPCommon.__Global.ReadAsnInteger(((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(AlgParamReader.GetField(0))).GetField(0))).Content);
					Q = SBOCSPCommon.__Global.ReadAsnInteger(((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(AlgParamReader.GetField(0))).GetField(1))).Content);
					G = SBOCSPCommon.__Global.ReadAsnInteger(((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(AlgParamReader.GetField(0))).GetField(2))).Content);
					Tag = 0;
					// Two-pass save: the first call reports the size in Tag, then the buffer is
					// sized and filled.
					Cert.KeyMaterial.SavePublic(ref buf, 0, ref Tag);
					SBUtils.__Global.SetLength(ref buf, Tag);
					Cert.KeyMaterial.SavePublic(ref buf, 0, ref Tag);
					// The parser is reused for the saved public value, which must start with an
					// INTEGER; its content becomes YA.
					AlgParamReader.Clear();
					if (!AlgParamReader.LoadFromBuffer(buf) || AlgParamReader.GetField(0).CheckType((Byte)(2), false) == false)
					{
						return result;
					}
					// YA is imported with P, Q and G into the DSA key material that the crypto
					// object verifies with.
					YA = SBOCSPCommon.__Global.ReadAsnInteger(((SBASN1Tree.TElASN1SimpleTag)(AlgParamReader.GetField(0))).Content);
					((PublicKeyCrypto as SBPublicKeyCrypto.TElDSAPublicKeyCrypto).KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).ImportPublicKey(P, 0, (P==null ? 0 : P.Length), Q, 0, (Q==null ? 0 : Q.Length), G, 0, (G==null ? 0 : G.Length), YA, 0, (YA==null ? 0 : YA.Length));
				}
				finally
				{
					// The parser is freed on every path, including the early returns above.
					Object TempObj1 = AlgParamReader;
					SBUtils.__Global.FreeAndNil(ref TempObj1);
					AlgParamReader = (SBASN1Tree.TElASN1ConstrainedTag)TempObj1;
				}
			}
			else if (PublicKeyCrypto is SBPublicKeyCrypto.TElDHPublicKeyCrypto)
			{
				(PublicKeyCrypto as SBPublicKeyCrypto.TElDHPublicKeyCrypto).KeyMaterial = Cert.KeyMaterial as SBPublicKeyCrypto.TElDHKeyMaterial;
			}
			else if (PublicKeyCrypto is SBPublicKeyCrypto.TElECDSAPublicKeyCrypto)
			{
				(PublicKeyCrypto as SBPublicKeyCrypto.TElECDSAPublicKeyCrypto).KeyMaterial = Cert.KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial;
			}
			else if (PublicKeyCrypto is SBPublicKeyCrypto.TElSRPPublicKeyCrypto)
			{
				(PublicKeyCrypto as SBPublicKeyCrypto.TElSRPPublicKeyCrypto).KeyMaterial = Cert.KeyMaterial as SBPublicKeyCrypto.TElSRPKeyMaterial;
			}
			else if (PublicKeyCrypto is SBPublicKeyCrypto.TElElGamalPublicKeyCrypto)
			{
				(PublicKeyCrypto as SBPublicKeyCrypto.TElElGamalPublicKeyCrypto).KeyMaterial = Cert.KeyMaterial as SBPublicKeyCrypto.TElElGamalKeyMaterial;
			}
			else
			{
				// Other crypto types take the certificate key material without a cast.
				PublicKeyCrypto.KeyMaterial = Cert.KeyMaterial;
			}
			try
			{
				// VerifyDetached returning 0 is treated as a valid signature; any other code means
				// failure.
				result = (int)(PublicKeyCrypto.VerifyDetached(FTBS, 0, (FTBS==null ? 0 : FTBS.Length), FSignatureValue, 0, (FSignatureValue==null ? 0 : FSignatureValue.Length))) == 0;
			}
			finally
			{
				Object TempObj2 = PublicKeyCrypto;
				SBUtils.__Global.FreeAndNil(ref TempObj2);
				PublicKeyCrypto = (SBPublicKeyCrypto.TElPublicKeyCrypto)TempObj2;
			}
			// The handler receives the computed result by reference and may override it either
			// way.
			if (FOnSignatureValidate != null)
			{
				FOnSignatureValidate(this, ref result);
			}
			return result;
		}

		/// <summary>
		/// Builds one SingleResponse from FCertIDdata and the status values supplied by the
		/// OnCertificateCheck handler, and appends it to FCertReplies. CertID is not used in the
		/// encoding.
		/// </summary>
		protected void AddToReply(Int32 CertID, ref Int16 CertStatus, ref Int32 Reason, ref DateTime RevocationTime, ref DateTime ThisUpdate, ref DateTime NextUpdate)
		{
			// Revocation time and reason are packed into a struct for WriteRevokedInfo.
			TElOCSPServer.TRevocationInfo Locals = default(TElOCSPServer.TRevocationInfo);
			Locals.RevocationTime = RevocationTime;
			Locals.Reason = Reason;
			byte[][] Parts = null;
			byte[] RevInfo = null;
			byte[] Temp = null;
			try
			{
				// Three mandatory parts: CertID, certificate status and thisUpdate; a fourth is
				// added only when NextUpdate is set.
				SBUtils.__Global.SetLength(ref Parts, 3);
				// FCertIDdata was saved without its header, so it is wrapped in a 0x30 SEQUENCE
				// header again here.
				RevInfo = SBASN1.__Global.WritePrimitive(0x30, FCertIDdata);
				Parts[0] = RevInfo;
				SBUtils.__Global.SetLength(ref Temp, 0);
				// Status 0 writes an empty primitive under tag 0x80. Status 1 writes revocation
				// info under tag 0xa1. Any other value, for example 5, writes an empty primitive
				// under tag 0x82.
				switch (CertStatus)
				{
					case 0:
					Parts[1] = SBASN1.__Global.WritePrimitive(0x80, Temp);
					break;
					case 1:
					Parts[1] = WriteRevokedInfo(ref Locals);
					break;
					default:
					Parts[1] = SBASN1.__Global.WritePrimitive(0x82, Temp);
					break;
				};
				Parts[2] = SBASN1.__Global.WriteGeneralizedTime(ThisUpdate);
				// NextUpdate is omitted when it converts to OLE date 0, so that value means the
				// field is absent.
				if (SBUtils.__Global.DateTimeToOADate(NextUpdate) != 0)
				{
					SBUtils.__Global.SetLength(ref Parts, 4);
					// NextUpdate is wrapped in an explicit tag around its GeneralizedTime.
					Parts[3] = SBASN1.__Global.WriteExplicit(SBASN1.__Global.WriteGeneralizedTime(NextUpdate));
				}
				// The reply array grows by one per call; ProcessRequest empties it before parsing
				// each request.
				SBUtils.__Global.SetLength(ref FCertReplies, (FCertReplies==null ? 0 : FCertReplies.Length) + 1);
				FCertReplies[(FCertReplies==null ? 0 : FCertReplies.Length) - 1] = SBASN1.__Global.WriteArraySequence(Parts);
			}
			finally
			{
				RevInfo = null;
				Temp = null;
			}
		}

		/// <summary>
		/// Parses a DER OCSP request. It records the tbsRequest byte range, reports each
		/// certificate entry to OnCertificateCheck and AddToReply, keeps the nonce extension, and
		/// stores the signature and its certificates. Any structural mismatch throws through
		/// RaiseInvalidRequest, so parsing stops at the first error.
		/// </summary>
		protected void ReadRequestFromASN1(byte[] Request)
		{	
			TElOCSPServer iSelf = this;
			Int32 i, k, l;
			byte[] PubKeyAlg = null;
			byte[] IssuerNameHash = null;
			byte[] IssuerKeyHash = null;
			byte[] CertificateSN = null;
			SBASN1Tree.TElASN1ConstrainedTag Asn1Parser, OCSPRequest, List, SingleRequest, ExtendedRequest, Extension, CertReq, SigData;
			Int16 CertStatus = 0;
			Int32 Reason = 0;
			DateTime RevocationTime, ThisUpdate, NextUpdate;
			byte[] ExtID = null;
			byte[] ExtValue = null;
			SBX509.TElX509Certificate Cert;
			Int32 Tag;
			byte[] ms;
			Int32 res;
			RevocationTime = System.DateTime.MinValue;
			ThisUpdate = System.DateTime.MinValue;
			NextUpdate = System.DateTime.MinValue;
			ExtID = null;
			ExtValue = null;
			ms = null;
			Asn1Parser = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// A return value of -1 means the buffer did not hold a readable element.
				res = Asn1Parser.LoadFromBufferSingle(Request, 0, (Request==null ? 0 : Request.Length));
				if (res == -1)
				{
					RaiseInvalidRequest();
				}
				// The request must decode to exactly one constructed SEQUENCE (tag 48).
				if (Asn1Parser.Count != 1 || Asn1Parser.GetField(0).CheckType((Byte)(48), true) == false)
				{
					RaiseInvalidRequest();
				}
				OCSPRequest = (SBASN1Tree.TElASN1ConstrainedTag)(Asn1Parser.GetField(0));
				// The outer request holds the tbsRequest and at most one optional signature
				// element.
				if (OCSPRequest.Count < 1 || OCSPRequest.Count > 2)
				{
					RaiseInvalidRequest();
				}
				if (OCSPRequest.GetField(0).CheckType((Byte)(48), true) == false)
				{
					RaiseInvalidRequest();
				}
				List = (SBASN1Tree.TElASN1ConstrainedTag)(OCSPRequest.GetField(0));
				i = 0;
				// read Version
				if (i >= List.Count)
				{
					RaiseInvalidRequest();
				}
				// The offset and size of the whole tbsRequest element are recorded before any of
				// its fields are read; ProcessRequest later copies these bytes for signature
				// checking.
				FTBSOffset = (Int32)(List.TagOffset);
				FTBSSize = (Int32)(List.TagSize);
				// Optional [0] version (tag 160); when it holds one element, that element must be
				// an INTEGER equal to 0.
				if (List.GetField(i).CheckType((Byte)(160), true) == true)
				{
					Extension = (SBASN1Tree.TElASN1ConstrainedTag)(List.GetField(i));
					if (Extension.Count == 1)
					{
						if (Extension.GetField(0).CheckType((Byte)(2), false) == false)
						{
							RaiseInvalidRequest();
						}
						k = SBASN1Tree.__Global.ASN1ReadInteger((SBASN1Tree.TElASN1SimpleTag)(Extension.GetField(0)));
						if (k != 0)
						{
							RaiseInvalidRequest();
						}
					}
					i = i + 1;
				}
				// read RequestorName
				if (i >= List.Count)
				{
					RaiseInvalidRequest();
				}
				// Optional [1] requestor name (tag 161), which must wrap exactly one element; it
				// is loaded into the inherited FRequestorName.
				if (List.GetField(i).CheckType((Byte)(161), true) == true)
				{
					Extension = (SBASN1Tree.TElASN1ConstrainedTag)(List.GetField(i));
					if (Extension.Count != 1)
					{
						RaiseInvalidRequest();
					}
					FRequestorName.LoadFromTag(Extension.GetField(0));
					i = i + 1;
				}
				// read RequestList
				if (i >= List.Count)
				{
					RaiseInvalidRequest();
				}
				// The request list SEQUENCE is mandatory; every item must be a SEQUENCE of one or
				// two elements.
				if (List.GetField(i).CheckType((Byte)(48), true) == true)
				{
					Extension = (SBASN1Tree.TElASN1ConstrainedTag)(List.GetField(i));
					for (l = 0; l <= Extension.Count - 1; l++)
					{
						if (Extension.GetField(l).CheckType((Byte)(48), true) == true)
						{
							SingleRequest = (SBASN1Tree.TElASN1ConstrainedTag)(Extension.GetField(l));
							if (SingleRequest.Count < 1 || SingleRequest.Count > 2)
							{
								RaiseInvalidRequest();
							}
							// read reqCert
							if (SingleRequest.GetField(0).CheckType((Byte)(48), true) == true)
							{
								// A CertID must have exactly four fields: algorithm identifier,
								// issuer name hash, issuer key hash and serial number.
								CertReq = (SBASN1Tree.TElASN1ConstrainedTag)(SingleRequest.GetField(0));
								if (CertReq.Count != 4)
								{
									RaiseInvalidRequest();
								}
								// The content is saved without its own header; AddToReply adds the
								// SEQUENCE header back when writing the reply.
								CertReq.WriteHeader = false;
								Tag = 0;
								// Two-pass save: the first call reports the length in Tag, then
								// the buffer is sized and filled.
								CertReq.SaveToBuffer(ref FCertIDdata, ref Tag);
								SBUtils.__Global.SetLength(ref FCertIDdata, Tag);
								CertReq.SaveToBuffer(ref FCertIDdata, ref Tag);
								SBUtils.__Global.SetLength(ref FCertIDdata, Tag);
								// A non-zero return from ProcessAlgorithmIdentifier means the hash
								// algorithm identifier is invalid.
								if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(CertReq.GetField(0), ref PubKeyAlg, ref FSignatureAlgParams, false) != 0)
								{
									RaiseInvalidRequest();
								}
								// The two hashes must be OCTET STRINGs (tag 4) and the serial
								// number an INTEGER (tag 2).
								if (CertReq.GetField(1).CheckType((Byte)(4), false) == false || CertReq.GetField(2).CheckType((Byte)(4), false) == false || CertReq.GetField(3).CheckType((Byte)(2), false) == false)
								{
									RaiseInvalidRequest();
								}
								IssuerNameHash = ((SBASN1Tree.TElASN1SimpleTag)(CertReq.GetField(1))).Content;
								IssuerKeyHash = ((SBASN1Tree.TElASN1SimpleTag)(CertReq.GetField(2))).Content;
								CertificateSN = ((SBASN1Tree.TElASN1SimpleTag)(CertReq.GetField(3))).Content;
							}
							// Singlerequest extensions aren't supported to date
							if (FOnCertificateCheck != null)
							{
								// The handler fills status, reason and times by reference. Those
								// variables are not reset between entries, so values set for one
								// entry stay in place for the next unless the handler overwrites
								// them.
								FOnCertificateCheck(this, PubKeyAlg, IssuerNameHash, IssuerKeyHash, CertificateSN, ref CertStatus, ref Reason, ref RevocationTime, ref ThisUpdate, ref NextUpdate);
							}
							// The entry index l is passed along, and replies are appended in
							// request order.
							iSelf.AddToReply(l, ref CertStatus, ref Reason, ref RevocationTime, ref ThisUpdate, ref NextUpdate);
						}
						else
						{
							RaiseInvalidRequest();
						}
					}
					i = i + 1;
				}
				else
				{
					RaiseInvalidRequest();
				}
				// Optional [2] request extensions (tag 162): one SEQUENCE of extensions, each
				// holding an OID, an optional BOOLEAN and an OCTET STRING value.
				if (i < List.Count && List.GetField(i).CheckType((Byte)(162), true) == true)
				{
					Extension = (SBASN1Tree.TElASN1ConstrainedTag)(List.GetField(i));
					if (Extension.Count == 1 && Extension.GetField(0).CheckType((Byte)(48), true) == true)
					{
						Extension = (SBASN1Tree.TElASN1ConstrainedTag)(Extension.GetField(0));
						for (l = 0; l <= Extension.Count - 1; l++)
						{
							if (Extension.GetField(l).CheckType((Byte)(48), true) == true)
							{
								ExtendedRequest = (SBASN1Tree.TElASN1ConstrainedTag)(Extension.GetField(l));
								// k walks the optional fields, skipping the OID and BOOLEAN when
								// present; a missing field where one is required throws.
								k = 0;
								if (k >= ExtendedRequest.Count)
								{
									RaiseInvalidRequest();
								}
								if (ExtendedRequest.GetField(k).CheckType((Byte)(6), false) == true)
								{
									ExtID = ((SBASN1Tree.TElASN1SimpleTag)(ExtendedRequest.GetField(k))).Content;
									k = k + 1;
								}
								if (k >= ExtendedRequest.Count)
								{
									RaiseInvalidRequest();
								}
								if (ExtendedRequest.GetField(k).CheckType((Byte)(1), false) == true)
								{
									k = k + 1;
								}
								if (k >= ExtendedRequest.Count)
								{
									RaiseInvalidRequest();
								}
								if (ExtendedRequest.GetField(k).CheckType((Byte)(4), false) == true)
								{
									ExtValue = ((SBASN1Tree.TElASN1SimpleTag)(ExtendedRequest.GetField(k))).Content;
								}
								// Only the nonce extension is kept; other extensions are read and
								// ignored.
								if (SBUtils.__Global.CompareContent(ExtID, SBOCSPCommon.__Global.SB_OCSP_OID_NONCE))
								{
									FNonce = SBUtils.__Global.CloneArray(ExtValue);
								}
							}
						}
					}
					else
					{
						RaiseInvalidRequest();
					}
				}
				// read signature
				if (OCSPRequest.Count == 2 && OCSPRequest.GetField(1).CheckType((Byte)(160), true) == true)
				{
					// The signature block is a [0] element whose first child must be a SEQUENCE of
					// algorithm identifier, BIT STRING signature and optional certificates.
					if (((SBASN1Tree.TElASN1ConstrainedTag)(OCSPRequest.GetField(1))).GetField(0).CheckType((Byte)(48), true) == true)
					{
						SigData = (SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(OCSPRequest.GetField(1))).GetField(0));
						if (SigData.Count < 2)
						{
							RaiseInvalidRequest();
						}
						// The signature algorithm is stored in FSignatureAlg and its parameters
						// replace any value left in FSignatureAlgParams by a CertID.
						if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(SigData.GetField(0), ref FSignatureAlg, ref FSignatureAlgParams, false) != 0)
						{
							RaiseInvalidRequest();
						}
						if (SigData.GetField(1).CheckType((Byte)(3), false) == true)
						{
							FSignatureValue = ((SBASN1Tree.TElASN1SimpleTag)(SigData.GetField(1))).Content;
						}
						else
						{
							RaiseInvalidRequest();
						}
						// A leading zero byte of the BIT STRING content is dropped. For example,
						// content 00 AB CD becomes AB CD.
						if ((FSignatureValue==null ? 0 : FSignatureValue.Length) > 0 && FSignatureValue[0] == 0)
						{
							FSignatureValue = SBUtils.__Global.CloneArray(FSignatureValue, 1, (FSignatureValue==null ? 0 : FSignatureValue.Length) - 1);
						}
						// optional certs
						if (SigData.Count == 3 && SigData.GetField(2).CheckType((Byte)(160), true) == true)
						{
							// Optional [0] certificate list, which must wrap exactly one SEQUENCE
							// of certificates.
							CertReq = (SBASN1Tree.TElASN1ConstrainedTag)(SigData.GetField(2));
							if (CertReq.Count == 1 && CertReq.GetField(0).CheckType((Byte)(48), true) == true)
							{
								CertReq = (SBASN1Tree.TElASN1ConstrainedTag)(CertReq.GetField(0));
								// One certificate object is reloaded for each encoded element and
								// handed to FRequestCertificates.Add; it is freed once the loop
								// ends.
								Cert = new SBX509.TElX509Certificate((TSBComponentBase)(null));
								try
								{
									for (l = 0; l <= CertReq.Count - 1; l++)
									{
										Tag = 0;
										// Two-pass save of each certificate element: size first,
										// then contents.
										CertReq.GetField(l).SaveToBuffer(ref ms, ref Tag);
										SBUtils.__Global.SetLength(ref ms, Tag);
										CertReq.GetField(l).SaveToBuffer(ref ms, ref Tag);
										Cert.LoadFromBuffer(ms, 0, Tag);
										FRequestCertificates.Add(Cert, true);
									}
								}
								finally
								{
									Object TempObj = Cert;
									SBUtils.__Global.FreeAndNil(ref TempObj);
									Cert = (SBX509.TElX509Certificate)TempObj;
								}
							}
							else
							{
								RaiseInvalidRequest();
							}
						}
					}
					else
					{
						RaiseInvalidRequest();
					}
				}
			}
			finally
			{
				// The parser and temporary arrays are released whether parsing succeeds or throws.
				Object TempObj1 = Asn1Parser;
				SBUtils.__Global.FreeAndNil(ref TempObj1);
				Asn1Parser = (SBASN1Tree.TElASN1ConstrainedTag)TempObj1;
				PubKeyAlg = null;
				IssuerNameHash = null;
				IssuerKeyHash = null;
				CertificateSN = null;
				ExtID = null;
				ExtValue = null;
				ms = null;
			}
		}

		/// <summary>
		/// Sets defaults: certificates are included in responses, signatures are not required, no
		/// options are set, and the signing algorithm is left at 0x7fff so it is derived from the
		/// signing key.
		/// </summary>
		public TElOCSPServer(SBBaseClasses.TSBComponentBase Owner) : base()
		{
			FIncludeCertificates = true;
			FRequestCertificates = new SBCustomCertStorage.TElMemoryCertStorage((Component)(null));
			FSignatureRequired = false;
			// ProducedAt starts at the date that converts to OLE date 0.
			FProducedAt = SBUtils.__Global.DateTimeFromOADate(0.0);
			FOptions = 0;
			FHashAlgorithm = 0x7101;
			FSignatureAlgorithm = 0x7fff;
			ProduceBasicRespOnly = false;
		}

		public TElOCSPServer() : this(null)
		{
		}

		/// <summary>
		/// Frees the request certificate storage and releases the byte-array fields before the base
		/// class cleanup.
		/// </summary>
		public override void Destroy()
		{
			Object TempObj = FRequestCertificates;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FRequestCertificates = (SBCustomCertStorage.TElMemoryCertStorage)TempObj;
			SBUtils.__Global.ReleaseArrays(ref FNonce, ref FCertIDdata, ref FSigAlgorithm, ref FSigValue, ref FTBS, ref FSignatureValue, ref FSignatureAlg, ref FSignatureAlgParams);
			base.Destroy();
		}

		/// <summary>
		/// Takes an encoded OCSP request and writes a response into Reply. Returns 0 on success or
		/// one of the codes 0x13801, 0x13803, 0x13804 or 0x13807. Parse errors from
		/// ReadRequestFromASN1 are thrown rather than returned as codes.
		/// </summary>
		public Int32 ProcessRequest(byte[] Request, ref byte[] Reply)
		{
			TElOCSPServer iSelf = this;
			TElOCSPServer.TProcessRequestLocals Locals = default(TElOCSPServer.TProcessRequestLocals);
			Locals.iSelf = this;
			byte[] Buf = null;
			byte[][] Buffers = null;
			SBCustomCertStorage.TElCustomCertStorage SigningCertStore;
			Int32 i;
			Int32 Tag;
			Int32 ind;
			byte[] Req = null;
			Int32 ReqLen;
			Int32 Result;
			Result = 0;
			Buffers = null;
			Req = null;
			// Seeds the random generator with an empty array before any signing is done.
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			SigningCertStore = iSelf.SigningCertStorage;
			try
			{
				// Throws a licence error when a licence key is set but does not include the needed
				// package.
				SBUtils.__Global.CheckLicenseKey();
				if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(1))
				{
					throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
				}
				// ReqLen starts as the input length; the decoders overwrite it with the decoded
				// length, which then trims Req.
				ReqLen = (Request==null ? 0 : Request.Length);
				// Unicode Base64 is tested first, then plain Base64; input that is neither is
				// copied and parsed as binary DER.
				if (SBPEM.__Global.IsBase64UnicodeSequence(Request, 0, (Request==null ? 0 : Request.Length)))
				{
					SBUtils.__Global.SetLength(ref Req, (Request==null ? 0 : Request.Length));
					SBEncoding.__Global.Base64UnicodeDecode(Request, ref Req, ref ReqLen);
					SBUtils.__Global.SetLength(ref Req, ReqLen);
				} else 
				if (SBPEM.__Global.IsBase64Sequence(Request, 0, (Request==null ? 0 : Request.Length)))
				{
					SBUtils.__Global.SetLength(ref Req, (Request==null ? 0 : Request.Length));
					SBEncoding.__Global.Base64Decode(Request, ref Req, ref ReqLen);
					SBUtils.__Global.SetLength(ref Req, ReqLen);
				} else 
				{
					Req = SBUtils.__Global.CloneArray(Request);
				}
				// Without an OnCertificateCheck handler no status can be produced, so the method
				// returns 0x13804 without parsing.
				if (FOnCertificateCheck == null)
				{
					Result = 0x13804;
				} else 
				if ((Req==null ? 0 : Req.Length) == 0)
				{
					Result = 0x13803;
				}
				else
				{
					Locals.ResponderCert = null;
					// Per-request state is reset so replies, certificates, signature and nonce
					// from a previous call are not reused.
					SBUtils.__Global.SetLength(ref FCertReplies, 0);
					FRequestCertificates.Clear();
					SBUtils.__Global.SetLength(ref FSignatureValue, 0);
					SBUtils.__Global.SetLength(ref FNonce, 0);
					iSelf.ReadRequestFromASN1(Req);
					// When the configured signing storage is missing or empty, the
					// OnSigningCertificatesNeeded handler may supply one by reference.
					if ((SigningCertStore == null ? true : SigningCertStore.Count == 0) && FOnSigningCertificatesNeeded != null)
					{
						FOnSigningCertificatesNeeded(this, ref SigningCertStore);
					}
					if (SigningCertStore == null)
					{
						Result = 0x13801;
						return Result;
					}
					// The responder certificate is the first one in the storage that has a private
					// key; with none, 0x13801 is returned.
					for (i = 0; i <= SigningCertStore.Count - 1; i++)
					{
						if (SigningCertStore[i].PrivateKeyExists)
						{
							Locals.ResponderCert = (SBX509.TElX509Certificate)(SigningCertStore[i] as SBX509.TElX509Certificate);
							break;
						}
					}
					if (Locals.ResponderCert == null)
					{
						Result = 0x13801;
						return Result;
					}
					// The signed request bytes are cut out of the decoded buffer using the offset
					// and size recorded during parsing.
					SBUtils.__Global.SetLength(ref FTBS, FTBSSize);
					SBUtils.__Global.SBMove(Req, FTBSOffset, FTBS, 0, FTBSSize);
					// A present signature must verify; otherwise the reply is response status 6
					// with no body, and the result is 0x13807.
					if ((FSignatureValue==null ? 0 : FSignatureValue.Length) > 0)
					{
						if (!iSelf.ValidateSignature())
						{
							Reply = __Global.WriteResponse(6, Buf);
							Result = 0x13807;
							return Result;
						}
					}
					else if (FSignatureRequired)
					{
						// An unsigned request is rejected the same way when signatures are
						// required.
						Reply = __Global.WriteResponse(6, Buf);
						Result = 0x13807;
						return Result;
					}
					// Assembles the response data fields in order: optional version, responder ID,
					// production time, replies and optional nonce extension; ind tracks the next
					// free slot.
					ind = 0;
					SBUtils.__Global.SetLength(ref Buffers, 0);
					// Bit 1 of Options adds an explicit version INTEGER 0.
					if ((1 & FOptions) == 1)
					{
						SBUtils.__Global.SetLength(ref Buffers, ind + 1);
						Buffers[ind] = SBASN1.__Global.WriteExplicit(SBASN1.__Global.WriteInteger(0, (Byte)(2)));
						ind++;
					}
					SBUtils.__Global.SetLength(ref Buffers, ind + 1);
					if (iSelf.ResponderIdType == 0)
					{
						Buffers[ind] = SBASN1.__Global.WritePrimitive(0xa1, __Global.WriteName(Locals.ResponderCert.SubjectRDN));
					}
					else
					{
						Buffers[ind] = SBASN1.__Global.WritePrimitive(0xa2, SBASN1.__Global.WriteOctetString(__Global.publicKeyHash(Locals.ResponderCert)));
					}
					ind++;
					SBUtils.__Global.SetLength(ref Buffers, ind + 1);
					// The production time is the current UTC time.
					Buffers[ind] = SBASN1.__Global.WriteGeneralizedTime(System.DateTime.Now.ToUniversalTime());
					ind++;
					SBUtils.__Global.SetLength(ref Buffers, ind + 1);
					// Replies collected by AddToReply during parsing, in request order.
					Buffers[ind] = SBASN1.__Global.WriteArraySequence(FCertReplies);
					ind++;
					// The nonce from the request is echoed under tag 0xa1 only when one was
					// present.
					if ((FNonce==null ? 0 : FNonce.Length) > 0)
					{
						SBUtils.__Global.SetLength(ref Buffers, ind + 1);
						Buffers[ind] = SBASN1.__Global.WritePrimitive(0xa1, __Global.WriteNonce(FNonce));
						ind++;
					}
					// Buf now holds the encoded response data, which is signed below.
					Buf = SBASN1.__Global.WriteArraySequence(Buffers);
					// The array is reused for the basic response: data, algorithm and signature,
					// plus a fourth slot when certificates are included.
					if (iSelf.IncludeCertificates)
					{
						SBUtils.__Global.SetLength(ref Buffers, 4);
					}
					else
					{
						SBUtils.__Global.SetLength(ref Buffers, 3);
					}
					Buffers[0] = Buf;
					// The algorithm comes from the SignatureAlgorithm property, or from the
					// responder key type when that is 0x7fff.
					Tag = ChooseSignatureAlgorithm(ref Locals);
					Buffers[1] = __Global.WriteHashAlgorithm(SBConstants.__Global.GetOIDByAlgorithm(Tag), Locals.ResponderCert.KeyMaterial);
					// The signature covers exactly the encoded response data in Buf and is written
					// as a BIT STRING.
					Buffers[2] = SBASN1.__Global.WriteBitString(iSelf.CalculateSignature(Buf, Tag, Locals.ResponderCert));
					if (iSelf.IncludeCertificates)
					{
						// The certificates from the signing storage are included under a [0] tag.
						Buffers[3] = SBASN1.__Global.WritePrimitive(0xa0, iSelf.WriteCertificates(SigningCertStore));
					}
					try
					{
						Buf = SBASN1.__Global.WriteArraySequence(Buffers);
						// Either the bare basic response is returned, or it is wrapped by
						// WriteResponse with status 0.
						if (FProduceBasicRespOnly)
						{
							Reply = SBUtils.__Global.CloneArray(Buf);
						}
						else
						{
							Reply = __Global.WriteResponse(0, Buf);
						}
					}
					finally
					{
						SBUtils.__Global.ReleaseArray(ref Buf);
					}
					// Replies are cleared after a successful build; they are also reset at the
					// start of every call.
					Result = 0;
					SBUtils.__Global.SetLength(ref FCertReplies, 0);
				}
			}
			finally
			{
				// The decoded request copy is released on every exit path, including thrown parse
				// errors.
				SBUtils.__Global.ReleaseArray(ref Req);
				Buf = null;
				Buffers = null;
			}
			return Result;
		}

		/// <summary>
		/// 0 selects the responder ID by subject name; any other value selects it by public key
		/// hash.
		/// </summary>
		public Int16 ResponderIdType
		{
			get
			{
				return FResponderIdType;
			}
			set
			{
				FResponderIdType = value;
			}
		}

		/// <summary>
		/// Filled from the request during ProcessRequest; holds the certificates sent with the last
		/// parsed request.
		/// </summary>
		public SBCustomCertStorage.TElMemoryCertStorage RequestCertificates
		{
			get
			{
				return FRequestCertificates;
			}
		}

		/// <summary>
		/// 0x7fff means the signing algorithm is chosen from the responder key type.
		/// </summary>
		public Int32 SignatureAlgorithm
		{
			get
			{
				return FSignatureAlgorithm;
			}
			set
			{
				FSignatureAlgorithm = value;
			}
		}

		public Int32 Tag
		{
			get
			{
				return FTag;
			}
			set
			{
				FTag = value;
			}
		}

		/// <summary>
		/// Controls whether ProcessRequest omits the outer response envelope.
		/// </summary>
		public Boolean ProduceBasicRespOnly
		{
			get
			{
				return FProduceBasicRespOnly;
			}
			set
			{
				FProduceBasicRespOnly = value;
			}
		}

		public System.DateTime ProducedAt
		{
			get
			{
				return FProducedAt;
			}
			set
			{
				FProducedAt = value;
			}
		}

		/// <summary>
		/// Makes ProcessRequest reject requests that carry no signature.
		/// </summary>
		public Boolean SignatureRequired
		{
			get
			{
				return FSignatureRequired;
			}
			set
			{
				FSignatureRequired = value;
			}
		}

		/// <summary>
		/// Bit flags read by ProcessRequest; bit 1 adds the version field to responses.
		/// </summary>
		public Int32 Options
		{
			get
			{
				return FOptions;
			}
			set
			{
				FOptions = value;
			}
		}

		public Int32 IssuerHashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}
			set
			{
				FHashAlgorithm = value;
			}
		}

		/// <summary>
		/// Required: ProcessRequest returns 0x13804 without parsing when no handler is attached.
		/// The handler is called once per request entry and supplies its status and times.
		/// </summary>
		public event SBOCSPCommon.TSBCertificateOCSPCheckEvent OnCertificateCheck
		{
			add
			{
				FOnCertificateCheck = (SBOCSPCommon.TSBCertificateOCSPCheckEvent)System.Delegate.Combine(FOnCertificateCheck, value);
			}

			remove
			{
				FOnCertificateCheck = (SBOCSPCommon.TSBCertificateOCSPCheckEvent)System.Delegate.Remove(FOnCertificateCheck, value);
			}
		}

		/// <summary>
		/// Raised after each completed signature verification; the handler can change the result by
		/// reference.
		/// </summary>
		public event SBOCSPCommon.TSBOCSPSignatureValidateEvent OnSignatureValidate
		{
			add
			{
				FOnSignatureValidate = (SBOCSPCommon.TSBOCSPSignatureValidateEvent)System.Delegate.Combine(FOnSignatureValidate, value);
			}

			remove
			{
				FOnSignatureValidate = (SBOCSPCommon.TSBOCSPSignatureValidateEvent)System.Delegate.Remove(FOnSignatureValidate, value);
			}
		}

		/// <summary>
		/// Raised when the signing certificate storage is missing or empty; the handler may supply
		/// a storage by reference.
		/// </summary>
		public event TSBOCSPSigningCertificatesNeededEvent OnSigningCertificatesNeeded
		{
			add
			{
				FOnSigningCertificatesNeeded = (TSBOCSPSigningCertificatesNeededEvent)System.Delegate.Combine(FOnSigningCertificatesNeeded, value);
			}

			remove
			{
				FOnSigningCertificatesNeeded = (TSBOCSPSigningCertificatesNeededEvent)System.Delegate.Remove(FOnSigningCertificatesNeeded, value);
			}
		}

		/// <summary>
		/// Carries the revocation time and reason from AddToReply into WriteRevokedInfo.
		/// </summary>
		private struct TRevocationInfo
		{
			public System.DateTime RevocationTime;

			public Int32 Reason;
		}

		/// <summary>
		/// Encodes revocation info under tag 0xa1: the revocation time, followed by a [0] reason
		/// enumeration when a reason is given.
		/// </summary>
		private static byte[] WriteRevokedInfo(ref TElOCSPServer.TRevocationInfo Info)
		{
			byte[] result = default(byte[]);
			byte[] ReasonEnum = null;
			byte[][] ASN1Parts = null;
			try
			{
				SBUtils.__Global.SetLength(ref ASN1Parts, 1);
				ASN1Parts[0] = SBASN1.__Global.WriteGeneralizedTime(Info.RevocationTime);
				// Reason values of 0 or 1 leave the reason out. Larger flag values are mapped
				// through ReasonFlagToEnum and written as an ENUMERATED (tag 10).
				if (Info.Reason > 1)
				{
					SBUtils.__Global.SetLength(ref ReasonEnum, 3);
					ReasonEnum = SBASN1.__Global.WriteInteger(SBOCSPCommon.__Global.ReasonFlagToEnum(Info.Reason), (Byte)(10));
					SBUtils.__Global.SetLength(ref ASN1Parts, 2);
					ASN1Parts[1] = SBASN1.__Global.WritePrimitive(0xa0, ReasonEnum);
				}
				result = SBASN1.__Global.WritePrimitiveArraySeq(0xa1, ASN1Parts);
				return result;
			}
			finally
			{
				ReasonEnum = null;
				ASN1Parts = null;
			}
		}

		/// <summary>
		/// Throws an EElOCSPError; the parser uses it to stop at the first structural error.
		/// </summary>
		private static void RaiseInvalidRequest()
		{
			throw new SBOCSPCommon.EElOCSPError("");
		}

		/// <summary>
		/// Shares the server instance and the chosen responder certificate between ProcessRequest
		/// and ChooseSignatureAlgorithm.
		/// </summary>
		private struct TProcessRequestLocals
		{
			public TElOCSPServer iSelf;

			public SBX509.TElX509Certificate ResponderCert;
		}

		/// <summary>
		/// Returns the configured signing algorithm when one is set; otherwise maps the responder
		/// key material type to an algorithm constant. Key types outside the four checked return
		/// 0x7fff.
		/// </summary>
		private static Int32 ChooseSignatureAlgorithm(ref TElOCSPServer.TProcessRequestLocals Locals)
		{
			Int32 result = default(Int32);
			if (Locals.iSelf.FSignatureAlgorithm != 0x7fff)
			{
				result = Locals.iSelf.FSignatureAlgorithm;
			}
			else if (Locals.ResponderCert.KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)
			{
				result = 3;
			}
			else if (Locals.ResponderCert.KeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial)
			{
				result = 5;
			}
			else if (Locals.ResponderCert.KeyMaterial is SBPublicKeyCrypto.TElElGamalKeyMaterial)
			{
				result = 14;
			}
			else if (Locals.ResponderCert.KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial)
			{
				result = 15;
			}
			else
			{
				result = 0x7fff;
			}
			return result;
		}
	}
}
