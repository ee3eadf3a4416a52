/*
 * Takes the SSH2 client from authentication to open channels. It builds the public-key blobs for
 * publickey and hostbased userauth requests from the keys in FKeyStorage. It then walks
 * FTunnelList to open session channels and request remote port forwardings, and sends the shell,
 * command, subsystem or X11 request on each channel. The key methods share FSSH2LastKeyIndex and
 * FSSH2LastUserauthMethod with the rest of the class: each call tries one key, records the index
 * of the next one, and either sends a request or calls itself with that index. When the keys run
 * out, control goes to DoAuthenticationFailed and SSH2ParseServerUserauthFailure with the stored
 * server method list. SSH2CreateChannel numbers and registers each connection before a channel
 * open is sent; the shell, command, subsystem and X11 methods send to Connection.RemoteChannel and
 * cast Connection.Tunnel to their own tunnel type, so each must get a connection of that type.
 */
namespace SBSSHClient
{

using SBSSHCommon;
using SBSSHKeyStorage;
using SBX509;
using SBUtils;
using System;

public partial class TElSSHClient  : TElSSHClass
{
    // Performs a public key authentication (the userauth request part). 
    protected internal void SSH2EstablishAuthPublicKey(int KeyIndex)
    {
        // Tries the key at KeyIndex: it builds the key blob and algorithm name and sends a
        // publickey userauth request, or, for a key it cannot encode, calls itself with the next
        // index. An index equal to FKeyStorage.Count ends the current pass and may start another
        // pass at index 0 (see below); past the last pass it reports failure.
        TElSSHKey key;
        byte[] algID = null;
        byte[] pubKeyData = null;
        // The certificate parameter buffers are declared outside the try so the finally can
        // release them, whichever branch filled them.
        byte[] vExp2Ptr = null;
        byte[] vMod2Ptr = null;
        byte[] pPtr = null, qPtr = null, gPtr = null, yPtr = null;
        // A negative index is treated as an internal error; this check returns before the try, so
        // nothing is recorded or released.
        if (KeyIndex < 0)
        {
            DoError(200);
            CloseByError("Internal error");
            return;
        }
        if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
        {
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient",
                "TElSSHClient", "SSH2EstablishAuthPublicKey", "Key index: " + SBStrUtils.__Global.IntToStr(KeyIndex));
        }
        // Both fields are set before any key is looked at; FSSH2LastKeyIndex already holds the
        // index of the next key, e.g. trying key 0 stores 1, and the recursive skip below passes
        // it on.
        FSSH2LastUserauthMethod = 2;
        FSSH2LastKeyIndex = KeyIndex + 1;
        try
        {
            if (FKeyStorage != null)
            {
                // Key passes: when the index first reaches Count, FWrkArdFSecure1 is set and the
                // keys are tried again from 0. Once that flag is set, reaching Count can start one
                // more pass with FWrkArdCerts. With 3 keys the indices run 0,1,2, then 3 wraps to
                // 0 for the second pass, and 3 wraps again for the certificate pass or, if its
                // condition fails, falls to the failure branch.
                if (!FWrkArdFSecure1 && KeyIndex == FKeyStorage.Count)
                {
                    FWrkArdFSecure1 = true;
                    KeyIndex = 0;
                    FSSH2LastKeyIndex = 1;
                    if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                    {
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient",
                            "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.1");
                    }
                }
                else if ((FIsTectia && FCertAuthMode == TSBSSHCertAuthMode.camAuto || FCertAuthMode == TSBSSHCertAuthMode.camTectia || FIsOpenSSH && FCertAuthMode == TSBSSHCertAuthMode.camAuto) && !FWrkArdCerts && KeyIndex == FKeyStorage.Count)
                {
                    // Because && binds tighter than ||, the mode test reads (Tectia and camAuto)
                    // or camTectia or (OpenSSH and camAuto). It is combined with FWrkArdCerts
                    // being unset and the index being at Count.
                    FWrkArdCerts = true;
                    KeyIndex = 0;
                    FSSH2LastKeyIndex = 1;
                    if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                    {
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient",
                            "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.2");
                    }
                }
            }
            // If no wrap happened above, an index at or past Count, or a missing storage, goes to
            // the failure branch.
            if (FKeyStorage != null && KeyIndex < FKeyStorage.Count)
            {
                // A null slot closes the connection; the return still runs the finally, which
                // releases the locals.
                key = FKeyStorage[KeyIndex];
                if (key == null)
                {
                    DoError(200);
                    CloseByError("Internal error");
                    return;
                }
                // Stays false for any key this method cannot encode, which makes it skip to the
                // next index instead of sending.
                bool signAndSend = false;
                // Plain keys are only used outside the certificate pass. With FWrkArdCerts set, a
                // non-X.509 key matches neither this branch nor the kfX509 one, so it is skipped
                // and only certificates are retried.
                if (key.KeyFormat != TSBSSHKeyFormat.kfX509 && !FWrkArdCerts)
                {
                    if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                    {
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient",
                            "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.3");
                    }
                    // RSA
                    if (key.Algorithm == 0)
                    {
                        if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                        {
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient",
                                "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.4");
                        }
                        // Only the algorithm name sent in the request follows
                        // FPreferredRSAPublicKeyAlg: 40 picks the SHA-512 id, 39 the SHA-256 id,
                        // and anything else the plain RSA id. The key blob below is labelled with
                        // SSH_RSA_ID in every case.
                        if (FPreferredRSAPublicKeyAlg == 40)
                        {
                            algID = SBSSHConstants.__Global.SSH_RSA_SHA512_ID;
                        }
                        else if (FPreferredRSAPublicKeyAlg == 39)
                        {
                            algID = SBSSHConstants.__Global.SSH_RSA_SHA256_ID;
                        }
                        else
                        {
                            algID = SBSSHConstants.__Global.SSH_RSA_ID;
                        }
                        // The blob is string(SSH_RSA_ID), then mpint(e), then mpint(n); a null
                        // component is written with length 0.
                        byte[] temp = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_RSA_ID, false);
                        byte[] t2 = SBSSHUtils.__Global.WriteSSH2MPInt(key.RSAPublicExponent, key.RSAPublicExponent == null ? 0 : ((Array)key.RSAPublicExponent).Length);
                        byte[] t3 = SBSSHUtils.__Global.WriteSSH2MPInt(key.RSAPublicModulus, key.RSAPublicModulus == null ? 0 : ((Array)key.RSAPublicModulus).Length);
                        pubKeyData = SBUtils.__Global.SBConcatArrays(temp, t2, t3);
                        // The pieces are released as soon as they have been concatenated into
                        // pubKeyData.
                        SBUtils.__Global.ReleaseArray(ref temp);
                        SBUtils.__Global.ReleaseArray(ref t2);
                        SBUtils.__Global.ReleaseArray(ref t3);
                        signAndSend = true;
                    }
                    // DSS
                    else if (key.Algorithm == 1)
                    {
                        if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                        {
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient",
                                "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.5");
                        }
                        // DSS blob: string(algorithm), then p, q, g and y as SSH2 mpints in that
                        // order.
                        algID = SBSSHConstants.__Global.SSH_DSS_ID;
                        byte[] temp = SBSSHUtils.__Global.WriteString(algID, false);
                        byte[] t2 = SBSSHUtils.__Global.WriteSSH2MPInt(key.DSSP, key.DSSP == null ? 0 : ((Array)key.DSSP).Length);
                        byte[] t3 = SBSSHUtils.__Global.WriteSSH2MPInt(key.DSSQ, key.DSSQ == null ? 0 : ((Array)key.DSSQ).Length);
                        byte[] t4 = SBSSHUtils.__Global.WriteSSH2MPInt(key.DSSG, key.DSSG == null ? 0 : ((Array)key.DSSG).Length);
                        byte[] t5 = SBSSHUtils.__Global.WriteSSH2MPInt(key.DSSY, key.DSSY == null ? 0 : ((Array)key.DSSY).Length);
                        pubKeyData = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { temp, t2, t3, t4, t5 });
                        SBUtils.__Global.ReleaseArray(ref temp);
                        SBUtils.__Global.ReleaseArray(ref t2);
                        SBUtils.__Global.ReleaseArray(ref t3);
                        SBUtils.__Global.ReleaseArray(ref t4);
                        SBUtils.__Global.ReleaseArray(ref t5);
                        signAndSend = true;
                    }
                    // ECDSA
                    else if (key.Algorithm == 2)
                    {
                        if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                        {
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient",
                                "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.5.1");
                        }
                        // The curve name is looked up by key.CurveID and used twice: appended to
                        // SSH_ECDSA_ID to form the algorithm name, and written on its own as the
                        // second field of the blob.
                        byte[] curveName = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[key.CurveID]);
                        algID = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { SBSSHConstants.__Global.SSH_ECDSA_ID, curveName });
                        byte[] temp = SBSSHUtils.__Global.WriteString(algID, false);
                        byte[] t2 = SBSSHUtils.__Global.WriteString(curveName, false);
                        // The point is the byte 4 followed by X, then Y, which is the uncompressed
                        // elliptic-curve point form; it is written as one SSH string.
                        byte[] t3 = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { SBUtils.__Global.GetByteArrayFromByte(4), key.ECCQX, key.ECCQY });
                        byte[] t4 = SBSSHUtils.__Global.WriteString(t3, false);
                        pubKeyData = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { temp, t2, t4 });
                        SBUtils.__Global.ReleaseArray(ref temp);
                        SBUtils.__Global.ReleaseArray(ref t2);
                        SBUtils.__Global.ReleaseArray(ref t3);
                        SBUtils.__Global.ReleaseArray(ref t4);
                        SBUtils.__Global.ReleaseArray(ref curveName);
                        signAndSend = true;
                    }
                    // EdDSA
                    else if (key.Algorithm == 3)
                    {
                        if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                        {
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient",
                                "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.14");
                        }

                        // CurveID 12 selects the Ed25519 id and 13 the Ed448 id; any other value
                        // leaves an empty algorithm name, and the blob is still built and sent.
                        if (key.CurveID == 12)
                        {
                            algID = (byte[])SBSSHConstants.__Global.SSH_ED25519_ID;
                        }
                        else if (key.CurveID == 13)
                        {
                            algID = (byte[])SBSSHConstants.__Global.SSH_ED448_ID;
                        }
                        else
                        {
                            algID = SBUtils.__Global.EmptyArray();
                        }

                        byte[] temp = SBSSHUtils.__Global.WriteString(algID, false);
                        // EdDSA blob: string(algorithm) followed by the raw public key as a
                        // string, with no mpint encoding.
                        byte[] temp2 = SBSSHUtils.__Global.WriteString(key.EdPublic, false);
                        pubKeyData = SBUtils.__Global.SBConcatArrays(temp, temp2);
                        SBUtils.__Global.ReleaseArray(ref temp);
                        SBUtils.__Global.ReleaseArray(ref temp2);
                        signAndSend = true;
                    }
                    else
                    {
                        signAndSend = false;
                        if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                        {
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient",
                                "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.6");
                        }
                    }
                }
                else if (key.KeyFormat == TSBSSHKeyFormat.kfX509)
                {
                    // In camRawPublicKey mode the certificate only supplies the key: its
                    // parameters are extracted and sent as mpints under SSH_RSA_ID or SSH_DSS_ID,
                    // not the certificate itself.
                    if (CertAuthMode == TSBSSHCertAuthMode.camRawPublicKey)
                    {
                        // RSA
                        if (SBX509.__Global.CertAlgorithmId(key.Certificate.PublicKeyAlgorithm) == 0)
                        {
                            algID = SBSSHConstants.__Global.SSH_RSA_ID;
                            int vExp2Len = 0, vMod2Len = 0;
                            // GetRSAParams is called twice. The first call, with unsized buffers,
                            // supplies the lengths; the buffers are then sized with SetLength, and
                            // the second call fills them.
                            key.Certificate.GetRSAParams(ref vExp2Ptr, ref vExp2Len, ref vMod2Ptr, ref vMod2Len);
                            SBUtils.__Global.SetLength(ref vMod2Ptr, vMod2Len);
                            SBUtils.__Global.SetLength(ref vExp2Ptr, vExp2Len);
                            key.Certificate.GetRSAParams(ref vExp2Ptr, ref vExp2Len, ref vMod2Ptr, ref vMod2Len);
                            byte[] temp = SBSSHUtils.__Global.WriteString(algID, false);
                            // After the algorithm name come the modulus and then the exponent,
                            // each an mpint with the length returned by GetRSAParams.
                            byte[] t2 = SBSSHUtils.__Global.WriteSSH2MPInt(vMod2Ptr, vMod2Len);
                            byte[] t3 = SBSSHUtils.__Global.WriteSSH2MPInt(vExp2Ptr, vExp2Len);
                            pubKeyData = SBUtils.__Global.SBConcatArrays(temp, t2, t3);
                            SBUtils.__Global.ReleaseArray(ref temp);
                            SBUtils.__Global.ReleaseArray(ref t2);
                            SBUtils.__Global.ReleaseArray(ref t3);
                            signAndSend = true;
                        }
                        // DSA
                        else if (SBX509.__Global.CertAlgorithmId(key.Certificate.PublicKeyAlgorithm) == 4)
                        {
                            algID = SBSSHConstants.__Global.SSH_DSS_ID;
                            int pLen = 0, qLen = 0, gLen = 0, yLen = 0;
                            // Uses the same two-call pattern as RSA: lengths first, then SetLength
                            // on all four buffers, then the call that fills them.
                            key.Certificate.GetDSSParams(ref pPtr, ref pLen, ref qPtr, ref qLen, ref gPtr, ref gLen, ref yPtr, ref yLen);
                            SBUtils.__Global.SetLength(ref pPtr, pLen);
                            SBUtils.__Global.SetLength(ref qPtr, qLen);
                            SBUtils.__Global.SetLength(ref gPtr, gLen);
                            SBUtils.__Global.SetLength(ref yPtr, yLen);
                            key.Certificate.GetDSSParams(ref pPtr, ref pLen, ref qPtr, ref qLen, ref gPtr, ref gLen, ref yPtr, ref yLen);

                            byte[] temp = SBSSHUtils.__Global.WriteString(algID, false);
                            byte[] t2 = SBSSHUtils.__Global.WriteSSH2MPInt(pPtr, pLen);
                            byte[] t3 = SBSSHUtils.__Global.WriteSSH2MPInt(qPtr, qLen);
                            byte[] t4 = SBSSHUtils.__Global.WriteSSH2MPInt(gPtr, gLen);
                            byte[] t5 = SBSSHUtils.__Global.WriteSSH2MPInt(yPtr, yLen);
                            pubKeyData = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { temp, t2, t3, t4, t5 });
                            SBUtils.__Global.ReleaseArray(ref temp);
                            SBUtils.__Global.ReleaseArray(ref t2);
                            SBUtils.__Global.ReleaseArray(ref t3);
                            SBUtils.__Global.ReleaseArray(ref t4);
                            SBUtils.__Global.ReleaseArray(ref t5);
                            signAndSend = true;
                        }
                        else
                        {
                            // Curves currently not supported
                            signAndSend = false;
                        }
                    }
                    else if (!IsNewX509Algorithm(FPublicKeyAlgorithm))
                    {
                        // Older certificate algorithms (IsNewX509Algorithm false): the blob is the
                        // certificate's own encoding from SaveToBuffer. It is prefixed with the
                        // algorithm string except during the FWrkArdCerts pass, where the
                        // certificate bytes alone are sent.
                        if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                        {
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient",
                                "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.7");
                        }
                        byte[] t2;
                        // t2 is saved once and used by whichever branch matches the certificate's
                        // key algorithm: CertAlgorithmId 0 is handled as RSA, 4 as DSA, and
                        // anything else skips the key.
                        key.Certificate.SaveToBuffer(out t2);
                        // RSA
                        if (SBX509.__Global.CertAlgorithmId(key.Certificate.PublicKeyAlgorithm) == 0)
                        {
                            if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                            {
                                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient",
                                    "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.8");
                            }
                            algID = (byte[])SBSSHConstants.__Global.SSH_CONST_BUF_X509V3_SIGN_RSA;
                            if (!FWrkArdCerts)
                            {
                                byte[] temp = SBSSHUtils.__Global.WriteString(algID, false);
                                pubKeyData = SBUtils.__Global.SBConcatArrays(temp, t2);
                                SBUtils.__Global.ReleaseArray(ref temp);
                                SBUtils.__Global.ReleaseArray(ref t2);
                            }
                            else
                            {
                                // In the certificate pass the blob is a copy of the bare
                                // certificate bytes, with no algorithm string before them.
                                pubKeyData = SBStrUtils.__Global.SBCopy(t2);
                            }
                            signAndSend = true;
                        }
                        // DSA
                        else if (SBX509.__Global.CertAlgorithmId(key.Certificate.PublicKeyAlgorithm) == 4)
                        {
                            if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                            {
                                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient",
                                    "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.9");
                            }
                            algID = (byte[])SBSSHConstants.__Global.SSH_CONST_BUF_X509V3_SIGN_DSS;
                            if (!FWrkArdCerts)
                            {
                                byte[] temp = SBSSHUtils.__Global.WriteString(algID, false);
                                pubKeyData = SBUtils.__Global.SBConcatArrays(temp, t2);
                                SBUtils.__Global.ReleaseArray(ref temp);
                                SBUtils.__Global.ReleaseArray(ref t2);
                            }
                            else
                            {
                                pubKeyData = SBStrUtils.__Global.SBCopy(t2);
                            }
                            signAndSend = true;
                        }
                        else
                        {
                            signAndSend = false;
                        }
                    }
                    else
                    {
                        // Newer certificate algorithms: the name is chosen from
                        // FPublicKeyAlgorithm, with 21 to 23 giving fixed names and 24 to 36 the
                        // ECDSA form built from the key's curve name. The blob is string(name)
                        // followed by SaveCertsAndOCSPs(key).
                        if (FPublicKeyAlgorithm == 21)
                        {
                            algID = SBUtils.__Global.BytesOfString("x509v3-ssh-rsa");
                        }
                        else if (FPublicKeyAlgorithm == 22)
                        {
                            algID = SBUtils.__Global.BytesOfString("x509v3-ssh-dss");
                        }
                        else if (FPublicKeyAlgorithm == 23)
                        {
                            algID = SBUtils.__Global.BytesOfString("x509v3-rsa2048-sha256");
                        }
                        else if (FPublicKeyAlgorithm >= 24 && FPublicKeyAlgorithm <= 36)
                        {
                            algID = SBUtils.__Global.BytesOfString("x509v3-ecdsa-sha2-" + SBSSHConstants.__Global.SSH2CurveIdentifierStrings[key.CurveID]);
                        }

                        byte[] temp = SBSSHUtils.__Global.WriteString(algID, false);
                        byte[] t2 = SaveCertsAndOCSPs(key);
                        pubKeyData = SBUtils.__Global.SBConcatArrays(temp, t2);
                        SBUtils.__Global.ReleaseArrays(ref temp, ref t2);
                        signAndSend = true;
                    }
                }
                if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                {
                    if (signAndSend)
                    {
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient",
                            "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.10");
                    }
                    else
                    {
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient",
                            "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.11");
                    }
                }
                // A request is sent only when a blob was built; DoAuthenticationAttempt is raised
                // first, with method 2 and the key.
                if (signAndSend)
                {
                    DoAuthenticationAttempt(2, key);
                    SSH2SendUserauthRequestPublickey(algID, pubKeyData);
                }
                else
                {
                    // An unusable key is skipped by recursing with the already advanced index, one
                    // stack frame per skipped key; the same wrap checks apply when that index
                    // reaches Count.
                    SSH2EstablishAuthPublicKey(FSSH2LastKeyIndex);
                }

            }
            else
            {
                if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient",
                        "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.12");
                }
                // All passes are used up: the failure event is raised for method 2, and
                // FSSH2UserauthServerAlgs is handed to SSH2ParseServerUserauthFailure, with length
                // 0 if it is null.
                DoAuthenticationFailed(2);
                SSH2ParseServerUserauthFailure(FSSH2UserauthServerAlgs,
                    FSSH2UserauthServerAlgs == null ? 0 : ((Array)FSSH2UserauthServerAlgs).Length);
            }
        }
        finally
        {
            // Runs on every exit from the try, including the early return for a null key and the
            // recursive skip, and releases every buffer these locals may still hold.
            SBUtils.__Global.ReleaseArray(ref algID);
            SBUtils.__Global.ReleaseArray(ref pubKeyData);
            SBUtils.__Global.ReleaseArray(ref vExp2Ptr);
            SBUtils.__Global.ReleaseArray(ref vMod2Ptr);
            SBUtils.__Global.ReleaseArray(ref pPtr);
            SBUtils.__Global.ReleaseArray(ref qPtr);
            SBUtils.__Global.ReleaseArray(ref gPtr);
            SBUtils.__Global.ReleaseArray(ref yPtr);
        }
    }

    /// <summary>
    /// Hostbased counterpart of the publickey method, recorded as method 8. It tries the key at
    /// KeyIndex, sends that key's public key blob, and skips keys it cannot encode by calling
    /// itself with the next index. There is no multi-pass wrap here; an index at or past Count ends
    /// in DoAuthenticationFailed(8).
    /// </summary>
    protected internal void SSH2EstablishAuthHostbased(int KeyIndex)
    {
        TElSSHKey key;
        byte[] algID = null;
        byte[] signedData = null;
        if (KeyIndex < 0)
        {
            DoError(200);
            CloseByError("Internal error");
            return;
        }
        // Same bookkeeping as the publickey path, done before the try, so the next index is known
        // even if this key is skipped.
        FSSH2LastKeyIndex = KeyIndex + 1;
        FSSH2LastUserauthMethod = 8;
        try
        {
            if (FKeyStorage != null && KeyIndex < FKeyStorage.Count)
            {
                key = FKeyStorage[KeyIndex];
                if (key == null)
                {
                    DoError(200);
                    CloseByError("Internal error");
                    return;
                }
                // RSA
                if (key.Algorithm == 0)
                {
                    // RSA blob: string(SSH_RSA_ID), mpint(e), mpint(n). signedData holds this
                    // public key blob, not a signature.
                    algID = SBSSHConstants.__Global.SSH_RSA_ID;
                    byte[] temp = SBSSHUtils.__Global.WriteString(algID, false);
                    byte[] t2 = SBSSHUtils.__Global.WriteSSH2MPInt(key.RSAPublicExponent, key.RSAPublicExponent == null ? 0 : ((Array)key.RSAPublicExponent).Length);
                    byte[] t3 = SBSSHUtils.__Global.WriteSSH2MPInt(key.RSAPublicModulus, key.RSAPublicModulus == null ? 0 : ((Array)key.RSAPublicModulus).Length);
                    signedData = SBUtils.__Global.SBConcatArrays(temp, t2, t3);
                    SBUtils.__Global.ReleaseArray(ref temp);
                    SBUtils.__Global.ReleaseArray(ref t2);
                    SBUtils.__Global.ReleaseArray(ref t3);
                }
                // DSS
                else if (key.Algorithm == 1)
                {
                    // DSS blob: string(SSH_DSS_ID), then p, q, g and y as mpints.
                    algID = SBSSHConstants.__Global.SSH_DSS_ID;
                    byte[] temp = SBSSHUtils.__Global.WriteString(algID, false);
                    byte[] t2 = SBSSHUtils.__Global.WriteSSH2MPInt(key.DSSP, key.DSSP == null ? 0 : ((Array)key.DSSP).Length);
                    byte[] t3 = SBSSHUtils.__Global.WriteSSH2MPInt(key.DSSQ, key.DSSQ == null ? 0 : ((Array)key.DSSQ).Length);
                    byte[] t4 = SBSSHUtils.__Global.WriteSSH2MPInt(key.DSSG, key.DSSG == null ? 0 : ((Array)key.DSSG).Length);
                    byte[] t5 = SBSSHUtils.__Global.WriteSSH2MPInt(key.DSSY, key.DSSY == null ? 0 : ((Array)key.DSSY).Length);
                    signedData = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { temp, t2, t3, t4, t5 });
                    SBUtils.__Global.ReleaseArray(ref temp);
                    SBUtils.__Global.ReleaseArray(ref t2);
                    SBUtils.__Global.ReleaseArray(ref t3);
                    SBUtils.__Global.ReleaseArray(ref t4);
                    SBUtils.__Global.ReleaseArray(ref t5);
                }
                // ECDSA
                else if (key.Algorithm == 2)
                {
                    // The ECDSA blob matches the publickey path: an algorithm name made of
                    // SSH_ECDSA_ID plus the curve name, then the curve name again, then the point
                    // X||Y prefixed with the byte 4.
                    byte[] curveName = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[key.CurveID]);
                    algID = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { SBSSHConstants.__Global.SSH_ECDSA_ID, curveName });
                    byte[] temp = SBSSHUtils.__Global.WriteString(algID, false);
                    byte[] t2 = SBSSHUtils.__Global.WriteString(curveName, false);
                    byte[] t3 = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { SBUtils.__Global.GetByteArrayFromByte(4), key.ECCQX, key.ECCQY });
                    byte[] t4 = SBSSHUtils.__Global.WriteString(t3, false);
                    signedData = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { temp, t2, t4 });
                    SBUtils.__Global.ReleaseArray(ref temp);
                    SBUtils.__Global.ReleaseArray(ref t2);
                    SBUtils.__Global.ReleaseArray(ref t3);
                    SBUtils.__Global.ReleaseArray(ref t4);
                    SBUtils.__Global.ReleaseArray(ref curveName);
                }
                else
                {
                    // Only algorithm numbers 0, 1 and 2 are handled here; any other, such as 3, is
                    // skipped by recursing with the next index. The return bypasses the attempt
                    // event and the send, but the finally still runs.
                    SSH2EstablishAuthHostbased(FSSH2LastKeyIndex);
                    return;
                }
                DoAuthenticationAttempt(8, key);
                SSH2SendUserauthRequestHostbased(algID, signedData);
            }
            else
            {
                // No key is left at KeyIndex: failure is reported for method 8, and the stored
                // server method list is handed on as in the publickey path.
                DoAuthenticationFailed(8);
                SSH2ParseServerUserauthFailure(FSSH2UserauthServerAlgs,
                    FSSH2UserauthServerAlgs == null ? 0 : ((Array)FSSH2UserauthServerAlgs).Length);
            }
        }
        finally
        {
            SBUtils.__Global.ReleaseArray(ref algID);
            SBUtils.__Global.ReleaseArray(ref signedData);
        }
    }

    /// <summary>
    /// Keyboard-interactive needs no key selection, so the request is sent directly.
    /// </summary>
    protected internal void SSH2EstablishAuthKeyboardInteractive()
    {
        SSH2SendUserauthRequestKeyboardInteractive();
    }

    /// <summary>
    /// Starts the tunnel walk at the first entry of FTunnelList.
    /// </summary>
    protected internal void SSH2EstablishInteractiveSessions()
    {
        SSH2EstablishSingleInteractiveSession(0);
    }

    /// <summary>
    /// Handles one tunnel and, for tunnels that need no session channel, moves on by calling itself
    /// with the next index. A session-type tunnel stops the walk once its channel open is sent, and
    /// FLastTunnelIndex keeps the position reached.
    /// </summary>
    protected internal void SSH2EstablishSingleInteractiveSession(int TunnelIndex)
    {
        // Stored before the bounds checks, so it holds the last index asked for even when that
        // index is past the end.
        FLastTunnelIndex = TunnelIndex;
        if (FTunnelList == null)
        {
            return;
        }
        // The walk ends quietly once the index reaches Count; with 2 tunnels, for example, index 2
        // returns.
        if (FTunnelList.Count <= TunnelIndex)
        {
            return;
        }
        SBSSHCommon.TElCustomSSHTunnel tun = FTunnelList[TunnelIndex];
        // Null entries and tunnels without AutoOpen are passed over.
        if (tun != null && tun.AutoOpen)
        {
            // Shell, command and subsystem tunnels, and X11 tunnels with no Target, get a session
            // channel. An X11 tunnel with a Target falls to the last else and is skipped.
            if (tun is TElShellSSHTunnel || tun is TElCommandSSHTunnel || tun is TElSubsystemSSHTunnel || (tun is TElX11ForwardSSHTunnel && ((TElX11ForwardSSHTunnel)tun).Target == null))
            {
                SSH2EstablishSession(tun, null);
            }
            else if (tun is TElRemotePortForwardSSHTunnel)
            {
                // The tunnel is added to FRequestedRemoteForwardings before the tcpip-forward
                // global request goes out. The port is cast to ushort, so only values in 0..65535
                // arrive unchanged.
                FRequestedRemoteForwardings.Add(tun);
                SSH2SendGlobalRequestTcpIpForward(
                    SBUtils.__Global.BytesOfString(((TElRemotePortForwardSSHTunnel)tun).ToHost), (ushort)((TElRemotePortForwardSSHTunnel)tun).Port);
                SSH2EstablishSingleInteractiveSession(TunnelIndex + 1);
            }
            else if (tun is TElLocalPortForwardSSHTunnel)
            {
                // Local forwards send nothing to the server here, so the walk simply continues.
                SSH2EstablishSingleInteractiveSession(TunnelIndex + 1);
            }
            else
            {
                SSH2EstablishSingleInteractiveSession(TunnelIndex + 1);
            }
        }
        else
        {
            SSH2EstablishSingleInteractiveSession(TunnelIndex + 1);
        }
    }

    /// <summary>
    /// Creates and registers a new connection for Tunnel, attaches the caller's Data to it, and
    /// sends a session channel open using the connection's local channel number.
    /// </summary>
    protected internal void SSH2EstablishSession(TElCustomSSHTunnel Tunnel, object Data = null)
    {
        TElSSHClientTunnelConnection conn = null;
        // conn is null here, so SSH2CreateChannel only allocates and frees nothing.
        SSH2CreateChannel(Tunnel, ref conn);
        conn.Data = Data;
        SSH2SendChannelOpenSession(conn.LocalChannel);
    }

    /// <summary>
    /// With RequestTerminal set, a pty request is sent first and state 2 is set. Otherwise the
    /// tunnel's Environment is sent and the shell request follows at once, with state 6. The cast
    /// requires Connection.Tunnel to be a TElShellSSHTunnel.
    /// </summary>
    protected internal void SSH2EstablishShell(TElSSHClientTunnelConnection Connection)
    {
        if (((TElShellSSHTunnel)Connection.Tunnel).RequestTerminal)
        {
            Connection.InternalState = 2;
            // Every request path in these establish methods sets a local window of 32768 bytes on
            // the connection before sending.
            Connection.LocalWindowSize = 32768;
            SSH2SendChannelRequestPty(Connection.RemoteChannel);
        }
        else
        {
            Connection.LocalWindowSize = 32768;
            // The environment goes out before the shell request; InternalState changes to 6 only
            // between the two sends.
            SSH2SendEnvironment(Connection.RemoteChannel, ((TElShellSSHTunnel)Connection.Tunnel).Environment);
            Connection.InternalState = 6;
            SSH2SendChannelRequestShell(Connection.RemoteChannel);
        }
    }

    /// <summary>
    /// Command counterpart of the shell method: a pty request first when RequestTerminal is set,
    /// otherwise an exec request for the tunnel's ActiveCommand, with state 8.
    /// </summary>
    protected internal void SSH2EstablishCommand(TElSSHClientTunnelConnection Connection)
    {
        int idx;
        string command = null;
        try
        {
            if (((TElCommandSSHTunnel)Connection.Tunnel).RequestTerminal)
            {
                Connection.InternalState = 2;
                Connection.LocalWindowSize = 32768;
                SSH2SendChannelRequestPty(Connection.RemoteChannel);
            }
            else
            {
                Connection.LocalWindowSize = 32768;
                Connection.InternalState = 8;
                idx = ((TElCommandSSHTunnel)Connection.Tunnel).ActiveCommand;
                // An ActiveCommand at or past Commands.Count sends exec with an empty command and
                // raises no DoSendCommandRequest event; with 2 commands, for example, index 2
                // sends an empty string.
                if (idx < ((TElCommandSSHTunnel)Connection.Tunnel).Commands.Count)
                {
                    command = ((TElCommandSSHTunnel)Connection.Tunnel).Commands[idx];
                    DoSendCommandRequest((TElCommandSSHTunnel)Connection.Tunnel, command, idx);
                    SSH2SendChannelRequestExec(Connection.RemoteChannel, command);
                }
                else
                {
                    SSH2SendChannelRequestExec(Connection.RemoteChannel, "");
                }
                // When the server is flagged FIsPMPServer, the tunnel's DoOpen is raised here,
                // right after exec is sent.
                if (FIsPMPServer)
                {
                    Connection.Tunnel.DoOpen(Connection);
                }
            }
        }
        finally
        {
            // Runs on every path, including the terminal branch, where command stays null.
            SBUtils.__Global.ReleaseString(ref command);
        }
    }

    /// <summary>
    /// Sets state 9 and a 32768-byte window, then requests the subsystem named by the tunnel,
    /// converted to bytes with BytesOfString.
    /// </summary>
    protected internal void SSH2EstablishSubsystem(TElSSHClientTunnelConnection Connection)
    {
        Connection.InternalState = 9;
        Connection.LocalWindowSize = 32768;
        SSH2SendChannelRequestSubsystem(Connection.RemoteChannel, SBUtils.__Global.BytesOfString(((TElSubsystemSSHTunnel)Connection.Tunnel).Subsystem));
    }

    /// <summary>
    /// Same split as the shell method: a pty request first with state 2 when RequestTerminal is
    /// set. Otherwise state 10 is set and an x11 request goes out with the tunnel's authentication
    /// protocol, screen number and cookie.
    /// </summary>
    protected internal void SSH2EstablishX11(TElSSHClientTunnelConnection Connection)
    {
        if (((TElX11ForwardSSHTunnel)Connection.Tunnel).RequestTerminal)
        {
            Connection.InternalState = 2;
            Connection.LocalWindowSize = 32768;
            SSH2SendChannelRequestPty(Connection.RemoteChannel);
        }
        else
        {
            Connection.LocalWindowSize = 32768;
            Connection.InternalState = 10;
            SSH2SendChannelRequestX11(Connection.RemoteChannel,
                ((TElX11ForwardSSHTunnel)Connection.Tunnel).AuthenticationProtocol, ((TElX11ForwardSSHTunnel)Connection.Tunnel).ScreenNumber,
                ((TElX11ForwardSSHTunnel)Connection.Tunnel).Cookie);
        }
    }

    /// <summary>
    /// Allocates a connection for Tunnel, gives it the next local channel number, and registers it
    /// both in FChannels and with the tunnel. Any connection passed in is freed first and replaced
    /// by the new one.
    /// </summary>
    protected internal void SSH2CreateChannel(SBSSHCommon.TElCustomSSHTunnel Tunnel,
        ref TElSSHClientTunnelConnection Connection)
    {
        if (Connection != null)
        {
            // FreeAndNil takes an object reference, so the connection goes through obj and the
            // nulled value is copied back.
            object obj = Connection;
            SBUtils.__Global.FreeAndNil(ref obj);
            Connection = (TElSSHClientTunnelConnection)obj;
        }
        Connection = new TElSSHClientTunnelConnection();
        Connection.Tunnel = Tunnel;
        Connection.Parent = this;
        Connection.LocalChannelClosed = false;
        Connection.RemoteChannelClosed = false;
        // Local numbers count up from FLastChannelIndex: if it is 4, this connection gets 5 and
        // the counter ends at 5, so the next connection gets 6. The counter is incremented only
        // after both registrations.
        Connection.LocalChannel = (uint)(FLastChannelIndex + 1);
        // RemoteChannel starts at uint.MaxValue, because the server's channel number is not yet
        // known when the open request is sent.
        Connection.RemoteChannel = uint.MaxValue;
        Connection.InternalType = 0;
        Connection.InternalState = 0;
        // The connection is added to FChannels and then to the tunnel's own connection list, so
        // each holds a reference to it.
        FChannels.Add(Connection);
        Connection.Tunnel.AddConnection(Connection);
        FLastChannelIndex++;
    }

}

}
