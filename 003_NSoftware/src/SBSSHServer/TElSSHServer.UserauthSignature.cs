/*
 * Checks the signature a client sends for SSH2 public-key or host-based user authentication
 * against the key blob the client offered. The key blob's algorithm name is read first and must
 * agree with the requested algorithm. Registered auth handlers are then asked in order, and if
 * none claims the request, one built-in branch per key type parses the key and signature, rebuilds
 * the signed data through ComputeUserauthHash or ComputeUserauthDigest, and runs a detached
 * verification. The X.509 ECDSA, ssh-rsa, ssh-dss and RSA-2048 certificate branches use FPeerCert,
 * so the peer certificate must already be set. Any exception ends in DefaultExceptionHandler,
 * which either rethrows or makes the result false.
 */
using SBAlgorithmIdentifier;
using SBBaseClasses;
using SBConstants;
using SBCryptoProv;
using SBDumper;
using SBPublicKeyCrypto;
using SBSSHCommon;
using SBUtils;
using SBX509;
using System;

namespace SBSSHServer
{
	public partial class TElSSHServer : TElSSHClass
	{
		/// <summary>
		/// Returns true only when an auth handler sets result through its ref argument or a
		/// VerifyDetached call returns pkvrSuccess; every other path leaves result false.
		/// ClientUsername, ClientHostname and PublicKeyAuth are used only through the context
		/// handed to the hash builders.
		/// </summary>
		protected internal bool SSH2ValidateUserauthSignature(byte[] Username, byte[] ServiceName, byte[] AlgName, byte[] KeyBlob,
			byte[] Signature, byte[] ClientUsername, byte[] ClientHostname, bool PublicKeyAuth = true)
		{
			bool result = false;
			var cnt = this;
			// The context bundles the request fields for ComputeUserauthHash,
			// ComputeUserauthDigest and the Report methods; it is passed by ref so those callees
			// can change it, and ctx.Src is released in the final cleanup.
			var ctx = new TUserauthSignatureContext { Server = this, Username = Username, ServiceName = ServiceName, PublicKeyAuth = PublicKeyAuth
				, AlgName = AlgName, KeyBlob = KeyBlob, ClientHostname = ClientHostname, ClientUsername = ClientUsername
				};
			byte[] buffer = null;
			byte[] alg2 = null;
			byte[] keyP = null;
			byte[] keyQ = null;
			byte[] keyG = null;
			byte[] keyY = null;
			byte[] b2 = null;
			byte[] b1 = null;
			byte[] keyE = null;
			byte[] keyN = null;
			byte[] hash = null;
			// lr receives from ReadSSH2MPInt the count of header bytes that come before each
			// value, so the cursor can step past the whole field.
			int lr = 0;
			int lb3 = 0;
			int lval = 0;
			TElX509Certificate cert = null;
			int lb2 = 0;
			TElPublicKeyCrypto rsa;
			TElPublicKeyMaterial key;
			// obj is a scratch variable: FreeAndNil takes an object by ref, so each verifier, key
			// or certificate is moved into obj, freed, then cast back so the typed local is
			// cleared as well.
			object obj;
			// Writes an entry trace only when a dumper exists and its level is not ddlNone.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, cnt.InternalObjectID, "SSH", "SBSSHServer",
					"TElSSHServer", "SSH2ValidateUserauthSignature", "");
			int index = 0;
			// lindex starts as the end bound for reads inside KeyBlob; a null blob gives 0.
			// Branches later reuse lindex as a signature offset and as an encoded length, but only
			// after their last KeyBlob read.
			int lindex = ctx.KeyBlob != null ? ctx.KeyBlob.Length : 0;
			try
			{
				try
				{
					// The first SSH string in the key blob is its algorithm name; buffer holds it
					// and selects the branch below.
					buffer = SBSSHUtils.__Global.ReadBuffer(ctx.KeyBlob, index, lindex);
					// For the rsa-sha2-256 and rsa-sha2-512 algorithm names, a key blob that names
					// the plain RSA key type is accepted too, because those names sign with an
					// ordinary RSA key.
					if (SBUtils.__Global.CompareContent(ctx.AlgName, SBSSHConstants.__Global.SSH_RSA_SHA256_ID) || SBUtils.__Global.CompareContent(ctx.AlgName, SBSSHConstants.__Global.SSH_RSA_SHA512_ID))
						alg2 = SBSSHConstants.__Global.SSH_RSA_ID;
					else
						alg2 = SBUtils.__Global.EmptyArray();
					//check that algorithm names are the same
					if (!SBUtils.__Global.CompareContent(buffer, ctx.AlgName) && !SBUtils.__Global.CompareContent(buffer, alg2))
						ReportUnsupportedKey(ref ctx);
					// Moves the cursor past the 4-byte length and the name. For example, a 7-byte
					// name leaves index at 11, where the first key field starts.
					index += 4 + (buffer != null ? buffer.Length : 0);

					// Handlers are fetched by increasing index until GetAuthHandler returns null
					// or one handler reports that it handled the request. The userauth hash is
					// rebuilt for every handler called.
					int n2 = 0;
					bool handled = false;
					TElSSHAuthHandler handler;
					do
					{
						handler = cnt.GetAuthHandler(n2);
						n2++;
						// auth handler found - process the request
						if (handler != null)
							handled = handler.ServerValidateClientSignature(buffer, ctx.KeyBlob, Signature, ComputeUserauthHash(ref ctx, false), ref result);
					} while (!((handler == null) || handled));

					// A handler that claimed the request decides the outcome alone; the built-in
					// branches below run only when no handler claimed it.
					if (handled)
					{
						if (!result)
							ReportInvalidSignature(ref ctx);
					}
					else if (SBUtils.__Global.CompareContent(buffer, SBSSHConstants.__Global.SSH_DSS_ID))
					{        // validate public key (DSA)
						// reading p,q,g,y
						keyP = SBSSHUtils.__Global.ReadSSH2MPInt(ctx.KeyBlob, index, lindex, ref lr);
						// Each field is read at index, bounded by lindex, and the cursor moves by
						// the value length plus lr. After Y no advance is needed because it is the
						// last DSA field.
						index += (keyP != null ? keyP.Length : 0) + lr;
						keyQ = SBSSHUtils.__Global.ReadSSH2MPInt(ctx.KeyBlob, index, lindex, ref lr);
						index += (keyQ != null ? keyQ.Length : 0) + lr;
						keyG = SBSSHUtils.__Global.ReadSSH2MPInt(ctx.KeyBlob, index, lindex, ref lr);
						index += (keyG != null ? keyG.Length : 0) + lr;
						keyY = SBSSHUtils.__Global.ReadSSH2MPInt(ctx.KeyBlob, index, lindex, ref lr);
						// The signature blob starts with its own algorithm name, which must also
						// be the DSS id.
						buffer = SBSSHUtils.__Global.ReadBuffer(Signature, 0, Signature != null ? Signature.Length : 0);
						if (!SBUtils.__Global.CompareContent(buffer, SBSSHConstants.__Global.SSH_DSS_ID))
							ReportInvalidSignature(ref ctx);
						// The raw signature string is read at a fixed offset 11, whereas the RSA
						// branches compute their offset from the name length.
						buffer = SBSSHUtils.__Global.ReadBuffer(Signature, 11, Signature != null ? Signature.Length : 0);
						if ((buffer != null ? buffer.Length : 0) != 40)
							ReportInvalidSignature(ref ctx);
						// The 40-byte body is split into two 20-byte halves: bytes 0–19 go to b2
						// and bytes 20–39 go to b1. Both are then passed to EncodeDSASignature in
						// that order.
						SBUtils.__Global.SetLength(ref b2, 20);
						SBUtils.__Global.SetLength(ref b1, 20);
						SBUtils.__Global.SBMove(buffer, 0, b2, 0, 20);
						SBUtils.__Global.SBMove(buffer, 20, b1, 0, 20);
						// The DSS digest comes from the overload with a false flag; the handler
						// loop uses the same flag.
						hash = ComputeUserauthHash(ref ctx, false);
						// The local rsa holds whichever verifier the branch needs; here it is a
						// DSA verifier.
						rsa = new TElDSAPublicKeyCrypto(TSBPublicKeyCryptoSystemType.cstDSA, FCryptoProviderManager, null);
						key = new TElDSAKeyMaterial(FCryptoProviderManager, null);
						try
						{
							((TElDSAKeyMaterial)key).P = keyP;
							((TElDSAKeyMaterial)key).Q = keyQ;
							((TElDSAKeyMaterial)key).G = keyG;
							((TElDSAKeyMaterial)key).Y = keyY;
							// lindex starts at 0 and is passed by ref. After the first encoding,
							// buffer is resized to the reported lindex and the encoding is written
							// again into it, then trimmed to the final lindex. This sizes the
							// output from the length the first pass reports.
							lindex = 0;
							SBUtils.__Global.EncodeDSASignature(b2, b1, ref buffer, ref lindex);
							SBUtils.__Global.SetLength(ref buffer, lindex);
							SBUtils.__Global.EncodeDSASignature(b2, b1, ref buffer, ref lindex);
							SBUtils.__Global.SetLength(ref buffer, lindex);
							// InputIsHash tells the verifier that hash is already the digest, so
							// it is not hashed again.
							rsa.InputIsHash = true;
							rsa.KeyMaterial = key;
							// Any verification result other than pkvrSuccess counts as failure.
							result = rsa.VerifyDetached(hash, 0, hash != null ? hash.Length : 0, buffer, 0, buffer != null ? buffer.Length : 0) == TSBPublicKeyVerificationResult.pkvrSuccess;
						}
						finally
						{
							// The verifier and the key material are freed even if verification
							// throws; both were created in this branch and are owned by it.
							obj = rsa;
							SBUtils.__Global.FreeAndNil(ref obj);
							rsa = (TElPublicKeyCrypto)obj;
							obj = key;
							SBUtils.__Global.FreeAndNil(ref obj);
							key = (TElPublicKeyMaterial)obj;
						}
					}
					else if (SBUtils.__Global.CompareContent(buffer, SBSSHConstants.__Global.SSH_RSA_ID) || SBUtils.__Global.CompareContent(buffer, SBSSHConstants.__Global.SSH_RSA_SHA256_ID) || SBUtils.__Global.CompareContent(buffer, SBSSHConstants.__Global.SSH_RSA_SHA512_ID))
					{        // validate public key (RSA)
						// reading e,n
						keyE = SBSSHUtils.__Global.ReadSSH2MPInt(ctx.KeyBlob, index, lindex, ref lr);
						index += (keyE != null ? keyE.Length : 0) + lr;
						keyN = SBSSHUtils.__Global.ReadSSH2MPInt(ctx.KeyBlob, index, lindex, ref lr);
						// The digest is chosen from the signature's own algorithm name, not from
						// AlgName: ssh-rsa gives SHA-1, and the rsa-sha2 names give SHA-256 or
						// SHA-512.
						buffer = SBSSHUtils.__Global.ReadBuffer(Signature, 0, Signature != null ? Signature.Length : 0);
						if (SBUtils.__Global.CompareContent(buffer, SBSSHConstants.__Global.SSH_RSA_ID))
							lval = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
						else if (SBUtils.__Global.CompareContent(buffer, SBSSHConstants.__Global.SSH_RSA_SHA256_ID))
							lval = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
						else if (SBUtils.__Global.CompareContent(buffer, SBSSHConstants.__Global.SSH_RSA_SHA512_ID))
							lval = SBConstants.__Global.SB_ALGORITHM_DGST_SHA512;
						else
							ReportInvalidSignature(ref ctx);
						// The signature bytes start right after the name string. For a 7-byte
						// name, lb3 = 7 + 4 = 11.
						lb3 = (buffer != null ? buffer.Length : 0) + 4;
						buffer = SBSSHUtils.__Global.ReadBuffer(Signature, lb3, Signature != null ? Signature.Length : 0);
						// A signature longer than the modulus length plus one byte is rejected
						// before verification.
						if ((buffer != null ? buffer.Length : 0) > (keyN != null ? keyN.Length : 0) + 1)
							ReportInvalidSignature(ref ctx);
						// The userauth hash is computed with the digest selected above (lval) and
						// the true flag.
						hash = ComputeUserauthHash(ref ctx, lval, true);
						rsa = new TElRSAPublicKeyCrypto(TSBPublicKeyCryptoSystemType.cstRSA, FCryptoProviderManager, null);
						key = new TElRSAKeyMaterial(FCryptoProviderManager, null);
						try
						{
							((TElRSAKeyMaterial)key).LoadPublic(keyN, 0, keyN != null ? keyN.Length : 0, keyE, 0, keyE != null ? keyE.Length : 0);
							rsa.InputIsHash = true;
							rsa.KeyMaterial = key;
							rsa.HashAlgorithm = lval;
							((TElRSAPublicKeyCrypto)rsa).UseAlgorithmPrefix = false;
							result = rsa.VerifyDetached(hash, 0, hash != null ? hash.Length : 0, buffer, 0, buffer != null ? buffer.Length : 0) == TSBPublicKeyVerificationResult.pkvrSuccess;
						}
						finally
						{
							obj = rsa;
							SBUtils.__Global.FreeAndNil(ref obj);
							rsa = (TElPublicKeyCrypto)obj;
							obj = key;
							SBUtils.__Global.FreeAndNil(ref obj);
							key = (TElPublicKeyMaterial)obj;
						}
					}
					else if (SBUtils.__Global.CompareContent(buffer, SBSSHConstants.__Global.SSH_CONST_BUF_X509V3_SIGN_RSA))
					{        // validate public key (RSA with X.509 certificate)
						// The certificate is created here and owned by this branch; the outer
						// finally frees it after the inner verifier.
						cert = new TElX509Certificate((TSBComponentBase)null);
						try
						{
							// load X.509 certificate from blob
							cert.LoadFromBuffer(ctx.KeyBlob, index, lindex - index);
							// The certificate inside the blob must carry an RSA key, or the
							// signature is reported as invalid.
							if (cert.PublicKeyAlgorithm != SBConstants.__Global.SB_CERT_ALGORITHM_ID_RSA_ENCRYPTION)
								ReportInvalidSignature(ref ctx);
							buffer = SBSSHUtils.__Global.ReadBuffer(Signature, 0, Signature != null ? Signature.Length : 0);
							if (!SBUtils.__Global.CompareContent(buffer, SBSSHConstants.__Global.SSH_CONST_BUF_X509V3_SIGN_RSA))
								ReportInvalidSignature(ref ctx);
							// The signature body is read at a fixed offset 19, past the
							// signature's name string.
							buffer = SBSSHUtils.__Global.ReadBuffer(Signature, 19, Signature != null ? Signature.Length : 0);
							byte[] modulus = ((TElRSAKeyMaterial)cert.KeyMaterial).PublicModulus;
							// A signature longer than the certificate's RSA modulus is rejected.
							if ((buffer != null ? buffer.Length : 0) > (modulus != null ? modulus.Length : 0))
								ReportInvalidSignature(ref ctx);
							hash = ComputeUserauthHash(ref ctx, true);
							rsa = new TElRSAPublicKeyCrypto(TSBPublicKeyCryptoSystemType.cstRSA, FCryptoProviderManager, null);
							try
							{
								rsa.InputIsHash = true;
								((TElRSAPublicKeyCrypto)rsa).UseAlgorithmPrefix = false;
								// The certificate's key material is borrowed rather than copied,
								// so only the verifier is freed in the inner finally and the
								// certificate frees its own key.
								rsa.KeyMaterial = cert.KeyMaterial;
								result = rsa.VerifyDetached(hash, 0, hash != null ? hash.Length : 0, buffer, 0, buffer != null ? buffer.Length : 0) == TSBPublicKeyVerificationResult.pkvrSuccess;
							}
							finally
							{
								obj = rsa;
								SBUtils.__Global.FreeAndNil(ref obj);
								rsa = (TElPublicKeyCrypto)obj;
							}
						}
						finally
						{
							obj = cert;
							SBUtils.__Global.FreeAndNil(ref obj);
							cert = (TElX509Certificate)obj;
						}
					}
					else if (SBUtils.__Global.CompareContent(buffer, SBSSHConstants.__Global.SSH_CONST_BUF_X509V3_SIGN_DSS))
					{
						cert = new TElX509Certificate((TSBComponentBase)null);
						try
						{
							// For the DSS certificate, everything in KeyBlob from index to its end
							// (lindex - index bytes) is parsed as the certificate.
							cert.LoadFromBuffer(ctx.KeyBlob, index, lindex - index);
							if (cert.PublicKeyAlgorithm != SBConstants.__Global.SB_CERT_ALGORITHM_ID_DSA)
								ReportInvalidSignature(ref ctx);
							buffer = SBSSHUtils.__Global.ReadBuffer(Signature, 0, Signature != null ? Signature.Length : 0);
							if (!SBUtils.__Global.CompareContent(buffer, SBSSHConstants.__Global.SSH_CONST_BUF_X509V3_SIGN_DSS))
								ReportInvalidSignature(ref ctx);
							// As in the plain DSS branch, the body must be exactly 40 bytes, split
							// into two 20-byte halves.
							buffer = SBSSHUtils.__Global.ReadBuffer(Signature, 19, Signature != null ? Signature.Length : 0);
							if ((buffer != null ? buffer.Length : 0) != 40)
								ReportInvalidSignature(ref ctx);
							SBUtils.__Global.SetLength(ref b2, 20);
							SBUtils.__Global.SetLength(ref b1, 20);
							SBUtils.__Global.SBMove(buffer, 0, b2, 0, 20);
							SBUtils.__Global.SBMove(buffer, 20, b1, 0, 20);
							hash = ComputeUserauthHash(ref ctx, false);
							rsa = new TElDSAPublicKeyCrypto(TSBPublicKeyCryptoSystemType.cstDSA, FCryptoProviderManager, null);
							try
							{
								lindex = 0;
								SBUtils.__Global.EncodeDSASignature(b2, b1, ref buffer, ref lindex);
								SBUtils.__Global.SetLength(ref buffer, lindex);
								SBUtils.__Global.EncodeDSASignature(b2, b1, ref buffer, ref lindex);
								SBUtils.__Global.SetLength(ref buffer, lindex);
								rsa.InputIsHash = true;
								// The DSA key comes from the certificate and is not freed here.
								rsa.KeyMaterial = cert.KeyMaterial;
								result = rsa.VerifyDetached(hash, 0, hash != null ? hash.Length : 0, buffer, 0, buffer != null ? buffer.Length : 0) == TSBPublicKeyVerificationResult.pkvrSuccess;
							}
							finally
							{
								obj = rsa;
								SBUtils.__Global.FreeAndNil(ref obj);
								rsa = (TElPublicKeyCrypto)obj;
							}
						}
						finally
						{
							obj = cert;
							SBUtils.__Global.FreeAndNil(ref obj);
							cert = (TElX509Certificate)obj;
						}
					}
					else if (SBUtils.__Global.CompareMem(buffer, 0, SBSSHConstants.__Global.SSH_ECDSA_ID, 0, SBSSHConstants.__Global.SSH_ECDSA_ID != null ? SBSSHConstants.__Global.SSH_ECDSA_ID.Length : 0))
					{
						// validate ECDSA key
						keyP = SBSSHUtils.__Global.ReadSSH2MPInt(ctx.KeyBlob, index, lindex, ref lr);
						// lb2 stays -1 unless the curve name read from the key blob matches one of
						// the 14 identifier strings (indices 0 to 13). The matching index later
						// selects both the verifier type and the curve from
						// SSH2EllipticCurvesConversionTable.
						lb2 = -1;
						lb3 = 13;
						for (n2 = 0; n2 <= lb3; n2++)
						{
							if (SBUtils.__Global.CompareContent(keyP, SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[n2])))
							{
								lb2 = n2;
								break;
							}
						}
						// A curve name that matches no entry is reported as an unsupported key.
						if (lb2 == -1)
							ReportUnsupportedKey(ref ctx);
						// The cursor moves past the curve name; the next mpint, kept in keyQ, is
						// the public point.
						index += (keyP != null ? keyP.Length : 0) + lr;
						keyQ = SBSSHUtils.__Global.ReadSSH2MPInt(ctx.KeyBlob, index, lindex, ref lr);
						buffer = SBSSHUtils.__Global.ReadBuffer(Signature, 0, Signature != null ? Signature.Length : 0);
						if (!SBUtils.__Global.CompareMem(buffer, 0, SBSSHConstants.__Global.SSH_ECDSA_ID, 0, SBSSHConstants.__Global.SSH_ECDSA_ID != null ? SBSSHConstants.__Global.SSH_ECDSA_ID.Length : 0))
							ReportInvalidSignature(ref ctx);
						// The fixed offset of the inner signature blob depends on the signature's
						// prefix: 25 when Signature starts with SSHKEY_PREFIX_ECDSA_CURVE25519,
						// otherwise 23.
						if (SBUtils.__Global.ArrayStartsWith(SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA_CURVE25519, Signature))
							lindex = 25;
						else
							lindex = 23;
						// The inner blob holds two SSH strings: the first goes to b2, and the
						// second, which starts after b2's 4-byte length and its data, goes to b1.
						buffer = SBSSHUtils.__Global.ReadBuffer(Signature, lindex, Signature != null ? Signature.Length : 0);
						b2 = SBSSHUtils.__Global.ReadBuffer(buffer, 0, buffer != null ? buffer.Length : 0);
						b1 = SBSSHUtils.__Global.ReadBuffer(buffer, 0 + (b2 != null ? b2.Length : 0) + 4, buffer != null ? buffer.Length : 0);
						// Indices 1 and 8 select P-384 with SHA-384; indices 2, 9, 10 and 11
						// select P-521 with SHA-512; every other index, including 0, selects P-256
						// with SHA-256.
						switch (lb2)
						{
							case 1:
							case 8:
								rsa = new TElECDSAPublicKeyCrypto(TSBPublicKeyCryptoSystemType.cstECDSA_P384, FCryptoProviderManager, null);
								hash = ComputeUserauthDigest(ref ctx, SBConstants.__Global.SB_ALGORITHM_DGST_SHA384);
								break;
							case 2:
							case 9:
							case 10:
							case 11:
								rsa = new TElECDSAPublicKeyCrypto(TSBPublicKeyCryptoSystemType.cstECDSA_P521, FCryptoProviderManager, null);
								hash = ComputeUserauthDigest(ref ctx, SBConstants.__Global.SB_ALGORITHM_DGST_SHA512);
								break;
							default:
								rsa = new TElECDSAPublicKeyCrypto(TSBPublicKeyCryptoSystemType.cstECDSA_P256, FCryptoProviderManager, null);
								hash = ComputeUserauthDigest(ref ctx, SBConstants.__Global.SB_ALGORITHM_DGST_SHA256);
								break;
						}
						// The key material is created after the switch, so the finally below frees
						// both the verifier and this key.
						key = new TElECKeyMaterial(FCryptoProviderManager, null);
						try
						{
							try
							{
								((TElECKeyMaterial)key).Curve = SBSSHConstants.__Global.SSH2EllipticCurvesConversionTable[lb2];
							}
							catch (Exception __exception1)
							{
								// If lb2 cannot be mapped to a curve, the failure is logged at
								// debug level and reported as an invalid signature.
								var ex = __exception1;
								if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
									SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, cnt.InternalObjectID, "SSHServer", "SBSSHServer", "TElSSHServer", "SSH2ValidateUserauthSignature", ex);
								ReportInvalidSignature(ref ctx);
							}
							((TElECKeyMaterial)key).Q = keyQ;
							lindex = 0;
							SBUtils.__Global.EncodeDSASignature(b2, b1, ref buffer, ref lindex);
							SBUtils.__Global.SetLength(ref buffer, lindex);
							SBUtils.__Global.EncodeDSASignature(b2, b1, ref buffer, ref lindex);
							SBUtils.__Global.SetLength(ref buffer, lindex);
							rsa.InputIsHash = true;
							rsa.KeyMaterial = key;
							result = rsa.VerifyDetached(hash, 0, hash != null ? hash.Length : 0, buffer, 0, buffer != null ? buffer.Length : 0) == TSBPublicKeyVerificationResult.pkvrSuccess;
						}
						finally
						{
							obj = rsa;
							SBUtils.__Global.FreeAndNil(ref obj);
							rsa = (TElPublicKeyCrypto)obj;
							obj = key;
							SBUtils.__Global.FreeAndNil(ref obj);
							key = (TElPublicKeyMaterial)obj;
						}
					}
					else if (SBUtils.__Global.CompareMem(buffer, 0, SBSSHConstants.__Global.SSH_ED25519_ID, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_ED25519_ID))
						|| SBUtils.__Global.CompareMem(buffer, 0, SBSSHConstants.__Global.SSH_ED448_ID, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_ED448_ID)))
					{ // validate EdDSA key
						// lb2 is set to 12 for Ed25519 and 13 for Ed448. Later it chooses both the
						// key variant and the signature offset.
						if (SBUtils.__Global.CompareMem(buffer, 0, SBSSHConstants.__Global.SSH_ED25519_ID, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_ED25519_ID)))
							lb2 = 12;
						else
							lb2 = 13;
						// The field after the name in the key blob is the public key, kept in
						// keyP.
						keyP = SBSSHUtils.__Global.ReadSSH2MPInt(ctx.KeyBlob, index, lindex, ref lr);
						// Signature
						keyQ = SBSSHUtils.__Global.ReadBuffer(Signature, 0, Signature != null ? Signature.Length : 0);
						// The signature's name must match the key blob's name over the length of
						// the shorter of the two.
						if (!SBUtils.__Global.CompareMem(buffer, 0, keyQ, 0, (int)SBUtils.__Global.Min(buffer != null ? buffer.Length : 0, keyQ != null ? keyQ.Length : 0)))
							ReportInvalidSignature(ref ctx);
						// The signature bytes start at offset 15 for Ed25519 and 13 for Ed448, and
						// run to the end of Signature.
						if (lb2 == 12)
							lindex = 15;
						else
							lindex = 13;
						// Here hash is produced by ComputeUserauthDigest and passed to
						// VerifyDetached as the message. InputIsHash is not set on this verifier.
						buffer = SBSSHUtils.__Global.ReadBuffer(Signature, lindex, Signature != null ? Signature.Length : 0);
						hash = ComputeUserauthDigest(ref ctx, 29182);
						rsa = new TElEdDSAPublicKeyCrypto(FCryptoProviderManager, null);
						try
						{
							// The key is nested inside the verifier's try, so it is freed first
							// and the verifier afterwards.
							key = new TElEdDSAKeyMaterial(FCryptoProviderManager, null);
							try
							{
								if (lb2 == 12)
									((TElEdDSAKeyMaterial)key).Variant = TSBEdDSAAlgorithmVariant.edvEd25519;
								else
									((TElEdDSAKeyMaterial)key).Variant = TSBEdDSAAlgorithmVariant.edvEd448;

								((TElEdDSAKeyMaterial)key).PublicShare = keyP;
								// The public share and variant must be set before the key is
								// attached to the verifier.
								rsa.KeyMaterial = key;
								result = rsa.VerifyDetached(hash, 0, hash != null ? hash.Length : 0, buffer, 0, buffer != null ? buffer.Length : 0) == TSBPublicKeyVerificationResult.pkvrSuccess;
							}
							finally
							{
								obj = key;
								SBUtils.__Global.FreeAndNil(ref obj);
								key = (TElPublicKeyMaterial)obj;
							}
						}
						finally
						{
							obj = rsa;
							SBUtils.__Global.FreeAndNil(ref obj);
							rsa = (TElPublicKeyCrypto)obj;
						}
					}
					else if (SBUtils.__Global.CompareMem(buffer, 0, SBSSHConstants.__Global.SSH_X509V3_ECDSA_SHA2_ID, 0, SBSSHConstants.__Global.SSH_X509V3_ECDSA_SHA2_ID != null ? SBSSHConstants.__Global.SSH_X509V3_ECDSA_SHA2_ID.Length : 0))
					{
						// For the X.509 ECDSA name, the part after the fixed prefix is the curve
						// identifier, matched against the same 14 identifier strings as the plain
						// ECDSA branch.
						int prefixLength = SBSSHConstants.__Global.SSH_X509V3_ECDSA_SHA2_ID != null ? SBSSHConstants.__Global.SSH_X509V3_ECDSA_SHA2_ID.Length : 0;
						buffer = SBStrUtils.__Global.SBCopy(buffer, prefixLength, (buffer != null ? buffer.Length : 0) - prefixLength);
						lb2 = -1;
						lb3 = 13;
						for (n2 = 0; n2 <= lb3; n2++)
						{
							if (SBUtils.__Global.CompareContent(buffer, SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[n2])))
							{
								lb2 = n2;
								break;
							}
						}
						if (lb2 == -1)
							ReportUnsupportedKey(ref ctx);
						// This branch and the ssh-rsa, ssh-dss and RSA-2048 certificate branches
						// after it verify with FPeerCert's key, not with a key read from KeyBlob.
						// FPeerCert must therefore be set before this method is called.
						if (FPeerCert == null)
							ReportInvalidSignature(ref ctx);
						// The peer certificate's key algorithm must pass ECDSACheckAlgorithm.
						if (!cnt.ECDSACheckAlgorithm(FPeerCert.PublicKeyAlgorithm))
							ReportInvalidSignature(ref ctx);
						buffer = SBSSHUtils.__Global.ReadBuffer(Signature, 0, Signature != null ? Signature.Length : 0);
						if (!SBUtils.__Global.CompareMem(buffer, 0, SBSSHConstants.__Global.SSH_ECDSA_ID, 0, SBSSHConstants.__Global.SSH_ECDSA_ID != null ? SBSSHConstants.__Global.SSH_ECDSA_ID.Length : 0))
							ReportInvalidSignature(ref ctx);
						if (SBUtils.__Global.ArrayStartsWith(SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA_CURVE25519, Signature))
							lindex = 25;
						else
							lindex = 23;
						buffer = SBSSHUtils.__Global.ReadBuffer(Signature, lindex, Signature != null ? Signature.Length : 0);
						b2 = SBSSHUtils.__Global.ReadBuffer(buffer, 0, buffer != null ? buffer.Length : 0);
						b1 = SBSSHUtils.__Global.ReadBuffer(buffer, 0 + (b2 != null ? b2.Length : 0) + 4, buffer != null ? buffer.Length : 0);
						switch (lb2)
						{
							case 1:
							case 8:
								rsa = new TElECDSAPublicKeyCrypto(TSBPublicKeyCryptoSystemType.cstECDSA_P384, FCryptoProviderManager, null);
								hash = ComputeUserauthDigest(ref ctx, SBConstants.__Global.SB_ALGORITHM_DGST_SHA384);
								break;
							case 2:
							case 9:
							case 10:
							case 11:
								rsa = new TElECDSAPublicKeyCrypto(TSBPublicKeyCryptoSystemType.cstECDSA_P521, FCryptoProviderManager, null);
								hash = ComputeUserauthDigest(ref ctx, SBConstants.__Global.SB_ALGORITHM_DGST_SHA512);
								break;
							default:
								rsa = new TElECDSAPublicKeyCrypto(TSBPublicKeyCryptoSystemType.cstECDSA_P256, FCryptoProviderManager, null);
								hash = ComputeUserauthDigest(ref ctx, SBConstants.__Global.SB_ALGORITHM_DGST_SHA256);
								break;
						}
						try
						{
							lindex = 0;
							SBUtils.__Global.EncodeDSASignature(b2, b1, ref buffer, ref lindex);
							SBUtils.__Global.SetLength(ref buffer, lindex);
							SBUtils.__Global.EncodeDSASignature(b2, b1, ref buffer, ref lindex);
							SBUtils.__Global.SetLength(ref buffer, lindex);
							rsa.InputIsHash = true;
							// The peer certificate's key is borrowed, so only the verifier is
							// freed in the finally.
							rsa.KeyMaterial = FPeerCert.KeyMaterial;
							result = rsa.VerifyDetached(hash, 0, hash != null ? hash.Length : 0, buffer, 0, buffer != null ? buffer.Length : 0) == TSBPublicKeyVerificationResult.pkvrSuccess;
						}
						finally
						{
							obj = rsa;
							SBUtils.__Global.FreeAndNil(ref obj);
							rsa = (TElPublicKeyCrypto)obj;
						}
					}
					else if (SBUtils.__Global.CompareMem(buffer, 0, SBSSHConstants.__Global.SSH_X509V3_SSH_RSA_ID, 0, SBSSHConstants.__Global.SSH_X509V3_SSH_RSA_ID != null ? SBSSHConstants.__Global.SSH_X509V3_SSH_RSA_ID.Length : 0))
					{      // validate certificate
						// The signature's name must be ssh-rsa, and its body, which follows the
						// name's length field, must be no longer than the certificate's modulus.
						if (FPeerCert == null)
							ReportInvalidSignature(ref ctx);
						if (FPeerCert.PublicKeyAlgorithm != SBConstants.__Global.SB_CERT_ALGORITHM_ID_RSA_ENCRYPTION)
							ReportInvalidSignature(ref ctx);
						buffer = SBSSHUtils.__Global.ReadBuffer(Signature, 0, Signature != null ? Signature.Length : 0);
						if (!SBUtils.__Global.CompareContent(buffer, SBSSHConstants.__Global.SSH_RSA_ID))
							ReportInvalidSignature(ref ctx);
						buffer = SBSSHUtils.__Global.ReadBuffer(Signature, (buffer != null ? buffer.Length : 0) + 4, Signature != null ? Signature.Length : 0);
						byte[] modulus = ((TElRSAKeyMaterial)FPeerCert.KeyMaterial).PublicModulus;
						if ((buffer != null ? buffer.Length : 0) > (modulus != null ? modulus.Length : 0))
							ReportInvalidSignature(ref ctx);
						// The userauth hash uses the true flag, with no digest id passed.
						hash = ComputeUserauthHash(ref ctx, true);
						rsa = new TElRSAPublicKeyCrypto(TSBPublicKeyCryptoSystemType.cstRSA, FCryptoProviderManager, null);
						try
						{
							rsa.InputIsHash = true;
							((TElRSAPublicKeyCrypto)rsa).UseAlgorithmPrefix = false;
							rsa.KeyMaterial = FPeerCert.KeyMaterial;
							result = rsa.VerifyDetached(hash, 0, hash != null ? hash.Length : 0, buffer, 0, buffer != null ? buffer.Length : 0) == TSBPublicKeyVerificationResult.pkvrSuccess;
						}
						finally
						{
							obj = rsa;
							SBUtils.__Global.FreeAndNil(ref obj);
							rsa = (TElPublicKeyCrypto)obj;
						}
					}
					else if (SBUtils.__Global.CompareMem(buffer, 0, SBSSHConstants.__Global.SSH_X509V3_SSH_DSS_ID, 0, SBSSHConstants.__Global.SSH_X509V3_SSH_DSS_ID != null ? SBSSHConstants.__Global.SSH_X509V3_SSH_DSS_ID.Length : 0))
					{
						if (FPeerCert == null)
							ReportInvalidSignature(ref ctx);
						if (FPeerCert.PublicKeyAlgorithm != SBConstants.__Global.SB_CERT_ALGORITHM_ID_DSA)
							ReportInvalidSignature(ref ctx);
						buffer = SBSSHUtils.__Global.ReadBuffer(Signature, 0, Signature != null ? Signature.Length : 0);
						if (!SBUtils.__Global.CompareContent(buffer, SBSSHConstants.__Global.SSH_DSS_ID))
							ReportInvalidSignature(ref ctx);
						buffer = SBSSHUtils.__Global.ReadBuffer(Signature, (buffer != null ? buffer.Length : 0) + 4, Signature != null ? Signature.Length : 0);
						if ((buffer != null ? buffer.Length : 0) != 40)
							ReportInvalidSignature(ref ctx);
						// The signature body must be exactly 40 bytes. It is then split into two
						// 20-byte halves, and the hash used for verification is computed with the
						// false flag.
						hash = ComputeUserauthHash(ref ctx, true);
						// unpack SSH2 signature
						SBUtils.__Global.SetLength(ref b2, 20);
						SBUtils.__Global.SetLength(ref b1, 20);
						SBUtils.__Global.SBMove(buffer, 0, b2, 0, 20);
						SBUtils.__Global.SBMove(buffer, 20, b1, 0, 20);
						hash = ComputeUserauthHash(ref ctx, false);
						rsa = new TElDSAPublicKeyCrypto(TSBPublicKeyCryptoSystemType.cstDSA, FCryptoProviderManager, null);
						try
						{
							lindex = 0;
							SBUtils.__Global.EncodeDSASignature(b2, b1, ref buffer, ref lindex);
							SBUtils.__Global.SetLength(ref buffer, lindex);
							SBUtils.__Global.EncodeDSASignature(b2, b1, ref buffer, ref lindex);
							SBUtils.__Global.SetLength(ref buffer, lindex);
							rsa.InputIsHash = true;
							rsa.KeyMaterial = FPeerCert.KeyMaterial;
							result = rsa.VerifyDetached(hash, 0, hash != null ? hash.Length : 0, buffer, 0, buffer != null ? buffer.Length : 0) == TSBPublicKeyVerificationResult.pkvrSuccess;
						}
						finally
						{
							obj = rsa;
							SBUtils.__Global.FreeAndNil(ref obj);
							rsa = (TElPublicKeyCrypto)obj;
						}
					}
					else if (SBUtils.__Global.CompareMem(buffer, 0, SBSSHConstants.__Global.SSH_X509V3_RSA2048_SHA2_ID, 0, SBSSHConstants.__Global.SSH_X509V3_RSA2048_SHA2_ID != null ? SBSSHConstants.__Global.SSH_X509V3_RSA2048_SHA2_ID.Length : 0))
					{
						if (FPeerCert == null)
							ReportInvalidSignature(ref ctx);
						if (FPeerCert.PublicKeyAlgorithm != SBConstants.__Global.SB_CERT_ALGORITHM_ID_RSA_ENCRYPTION)
							ReportInvalidSignature(ref ctx);
						// Accepted only if the certificate's modulus is at least 256 bytes (2048
						// bits), the signature's name equals SSH_RSA2048_ID, and the signature is
						// at least as long as the modulus.
						byte[] modulus = ((TElRSAKeyMaterial)FPeerCert.KeyMaterial).PublicModulus;
						if ((modulus != null ? modulus.Length : 0) < 256)
							ReportInvalidSignature(ref ctx);
						buffer = SBSSHUtils.__Global.ReadBuffer(Signature, 0, Signature != null ? Signature.Length : 0);
						if (!SBUtils.__Global.CompareContent(buffer, SBSSHConstants.__Global.SSH_RSA2048_ID))
							ReportInvalidSignature(ref ctx);
						buffer = SBSSHUtils.__Global.ReadBuffer(Signature, (buffer != null ? buffer.Length : 0) + 4, Signature != null ? Signature.Length : 0);
						modulus = ((TElRSAKeyMaterial)FPeerCert.KeyMaterial).PublicModulus;
						if ((buffer != null ? buffer.Length : 0) < (modulus != null ? modulus.Length : 0))
							ReportInvalidSignature(ref ctx);
						// The hash is built with SHA-256 and the true flag, and verified as a
						// PKCS#1 v1.5 RSA signature (cstRSAPKCS15).
						hash = ComputeUserauthHash(ref ctx, SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, true);
						rsa = new TElRSAPublicKeyCrypto(TSBPublicKeyCryptoSystemType.cstRSAPKCS15, FCryptoProviderManager, null);
						try
						{
							rsa.InputIsHash = true;
							((TElRSAPublicKeyCrypto)rsa).UseAlgorithmPrefix = false;
							rsa.KeyMaterial = FPeerCert.KeyMaterial;
							result = rsa.VerifyDetached(hash, 0, hash != null ? hash.Length : 0, buffer, 0, buffer != null ? buffer.Length : 0) == TSBPublicKeyVerificationResult.pkvrSuccess;
						}
						finally
						{
							obj = rsa;
							SBUtils.__Global.FreeAndNil(ref obj);
							rsa = (TElPublicKeyCrypto)obj;
						}
					}
					else
						throw new EElSSHError("Unsupported public key algorithm");
				}
				finally
				{
					// The byte arrays are released on every path, whether verification succeeds,
					// fails or throws, and ctx.Src is released with them.
					SBUtils.__Global.ReleaseArray(ref buffer);
					SBUtils.__Global.ReleaseArray(ref ctx.Src);
					SBUtils.__Global.ReleaseArray(ref keyP);
					SBUtils.__Global.ReleaseArray(ref keyQ);
					SBUtils.__Global.ReleaseArray(ref keyG);
					SBUtils.__Global.ReleaseArray(ref keyY);
					SBUtils.__Global.ReleaseArray(ref b2);
					SBUtils.__Global.ReleaseArray(ref b1);
					SBUtils.__Global.ReleaseArray(ref keyE);
					SBUtils.__Global.ReleaseArray(ref keyN);
					SBUtils.__Global.ReleaseArray(ref hash);
				}
			}
			catch (Exception __exception2)
			{
				var ex = __exception2;
				// Every exception in this method ends here, including the unsupported-algorithm
				// error. DefaultExceptionHandler decides whether to rethrow; if it does not, the
				// method returns false.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, cnt.InternalObjectID))
					throw;
				result = false;
			}
			return result;
		}
	}
}
