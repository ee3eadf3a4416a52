/*
 * Builds the comma-separated SSH2 algorithm name-lists this client advertises, checks server
 * signatures against an X.509 certificate key, and raises a few client events. Each list writer
 * maps a table of algorithm indices (or, for compression, a fixed three-slot flag array) through a
 * constant string table. It joins the names with commas, trims the trailing comma and passes the
 * bytes to WriteString. The encryption and MAC CS and SC writers read separate sorted arrays, so
 * the two directions can differ. SSH2ValidateSignature picks RSA, DSA or ECDSA verification from
 * FSSH2Params.ServerHostKeyAlgorithm and returns false instead of throwing unless the default
 * exception handler asks for a rethrow.
 */
using System;

namespace SBSSHClient {
    public partial class TElSSHClient : SBSSHCommon.TElSSHClass {
        /// <summary>
        /// Each entry of FSortedPublicKeyAlgorithms is an index into SSH2PublicStrings, and names
        /// are appended in array order, so that order is the advertised preference. Example:
        /// entries naming "a" and "b" give "a,b," after the loop and "a,b" after trimming. A null
        /// or empty array yields an empty name-list, which is still passed through WriteString.
        /// </summary>
        protected internal byte[] WriteServerHostKeyAlgorithms() {
            int i;
            byte[] tmp;
            byte[] tmp1;
            byte[] result = SBUtils.__Global.EmptyArray();
            // The loop is entered only when the array has at least one entry; the do-while body
            // would otherwise index element 0 of an empty array.
            if ((FSortedPublicKeyAlgorithms != null ? ((System.Array)FSortedPublicKeyAlgorithms).Length : 0) - 1 >= 0) {
                {
                    int stop = FSortedPublicKeyAlgorithms != null ? ((System.Array)FSortedPublicKeyAlgorithms).Length : 0;
                    i = 0;
                    do {
                        tmp = result;
                        tmp1 = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2PublicStrings[FSortedPublicKeyAlgorithms[i]]);
                        // SBConcatArrays produces a new array holding the old result, the name and
                        // a trailing comma; the previous result and the name bytes are released
                        // right after.
                        result = SBUtils.__Global.SBConcatArrays(tmp, tmp1, SBConstants.__Global.CommaByteArray);
                        SBUtils.__Global.ReleaseArray(ref tmp);
                        SBUtils.__Global.ReleaseArray(ref tmp1);
                        i++;
                    } while (i != stop);
                }
            }
            // Drops the comma left after the last name; skipped when nothing was written, so the
            // length never goes below zero.
            if ((result != null ? ((System.Array)result).Length : 0) != 0) {
                SBUtils.__Global.SetLength(ref result, (result != null ? ((System.Array)result).Length : 0) - 1);
            }
            tmp = result;
            // WriteString gives the field its wire form from the joined bytes; the unwrapped
            // buffer is released afterwards.
            result = SBSSHUtils.__Global.WriteString(tmp, false);
            SBUtils.__Global.ReleaseArray(ref tmp);
            return result;
        }
        
        /// <summary>
        /// Same joining scheme as WriteServerHostKeyAlgorithms, but over
        /// FSortedEncryptionAlgorithms mapped through SSH2CipherStrings.
        /// </summary>
        protected internal byte[] WriteEncAlgorithmsCS() {
            int i;
            byte[] tmp;
            byte[] tmp1;
            byte[] result = SBUtils.__Global.EmptyArray();
            if ((FSortedEncryptionAlgorithms != null ? ((System.Array)FSortedEncryptionAlgorithms).Length : 0) - 1 >= 0) {
                {
                    int stop = FSortedEncryptionAlgorithms != null ? ((System.Array)FSortedEncryptionAlgorithms).Length : 0;
                    i = 0;
                    do {
                        tmp = result;
                        tmp1 = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CipherStrings[FSortedEncryptionAlgorithms[i]]);
                        result = SBUtils.__Global.SBConcatArrays(tmp, tmp1, SBConstants.__Global.CommaByteArray);
                        SBUtils.__Global.ReleaseArray(ref tmp);
                        SBUtils.__Global.ReleaseArray(ref tmp1);
                        i++;
                    } while (i != stop);
                }
            }
            if ((result != null ? ((System.Array)result).Length : 0) != 0) {
                SBUtils.__Global.SetLength(ref result, (result != null ? ((System.Array)result).Length : 0) - 1);
            }
            tmp = result;
            result = SBSSHUtils.__Global.WriteString(tmp, false);
            SBUtils.__Global.ReleaseArray(ref tmp);
            return result;
        }
        
        /// <summary>
        /// Counterpart of WriteEncAlgorithmsCS that reads FSortedRevEncryptionAlgorithms, so the
        /// two cipher lists can be ordered or filled independently.
        /// </summary>
        protected internal byte[] WriteEncAlgorithmsSC() {
            int i;
            byte[] tmp;
            byte[] tmp1;
            byte[] result = SBUtils.__Global.EmptyArray();
            if ((FSortedRevEncryptionAlgorithms != null ? ((System.Array)FSortedRevEncryptionAlgorithms).Length : 0) - 1 >= 0) {
                {
                    int stop = FSortedRevEncryptionAlgorithms != null ? ((System.Array)FSortedRevEncryptionAlgorithms).Length : 0;
                    i = 0;
                    do {
                        tmp = result;
                        tmp1 = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CipherStrings[FSortedRevEncryptionAlgorithms[i]]);
                        result = SBUtils.__Global.SBConcatArrays(tmp, tmp1, SBConstants.__Global.CommaByteArray);
                        SBUtils.__Global.ReleaseArray(ref tmp);
                        SBUtils.__Global.ReleaseArray(ref tmp1);
                        i++;
                    } while (i != stop);
                }
            }
            if ((result != null ? ((System.Array)result).Length : 0) != 0) {
                SBUtils.__Global.SetLength(ref result, (result != null ? ((System.Array)result).Length : 0) - 1);
            }
            tmp = result;
            result = SBSSHUtils.__Global.WriteString(tmp, false);
            SBUtils.__Global.ReleaseArray(ref tmp);
            return result;
        }
        
        /// <summary>
        /// Same joining scheme, over FSortedMacAlgorithms mapped through SSH2MacStrings.
        /// </summary>
        protected internal byte[] WriteMACAlgorithmsCS() {
            int i;
            byte[] tmp;
            byte[] tmp1;
            byte[] result = SBUtils.__Global.EmptyArray();
            if ((FSortedMacAlgorithms != null ? ((System.Array)FSortedMacAlgorithms).Length : 0) - 1 >= 0) {
                {
                    int stop = FSortedMacAlgorithms != null ? ((System.Array)FSortedMacAlgorithms).Length : 0;
                    i = 0;
                    do {
                        tmp = result;
                        tmp1 = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2MacStrings[FSortedMacAlgorithms[i]]);
                        result = SBUtils.__Global.SBConcatArrays(tmp, tmp1, SBConstants.__Global.CommaByteArray);
                        SBUtils.__Global.ReleaseArray(ref tmp);
                        SBUtils.__Global.ReleaseArray(ref tmp1);
                        i++;
                    } while (i != stop);
                }
            }
            if ((result != null ? ((System.Array)result).Length : 0) != 0) {
                SBUtils.__Global.SetLength(ref result, (result != null ? ((System.Array)result).Length : 0) - 1);
            }
            tmp = result;
            result = SBSSHUtils.__Global.WriteString(tmp, false);
            SBUtils.__Global.ReleaseArray(ref tmp);
            return result;
        }
        
        /// <summary>
        /// Counterpart of WriteMACAlgorithmsCS that reads FSortedRevMacAlgorithms instead, letting
        /// the two MAC lists differ.
        /// </summary>
        protected internal byte[] WriteMACAlgorithmsSC() {
            int i;
            byte[] tmp;
            byte[] tmp1;
            byte[] result = SBUtils.__Global.EmptyArray();
            if ((FSortedRevMacAlgorithms != null ? ((System.Array)FSortedRevMacAlgorithms).Length : 0) - 1 >= 0) {
                {
                    int stop = FSortedRevMacAlgorithms != null ? ((System.Array)FSortedRevMacAlgorithms).Length : 0;
                    i = 0;
                    do {
                        tmp = result;
                        tmp1 = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2MacStrings[FSortedRevMacAlgorithms[i]]);
                        result = SBUtils.__Global.SBConcatArrays(tmp, tmp1, SBConstants.__Global.CommaByteArray);
                        SBUtils.__Global.ReleaseArray(ref tmp);
                        SBUtils.__Global.ReleaseArray(ref tmp1);
                        i++;
                    } while (i != stop);
                }
            }
            if ((result != null ? ((System.Array)result).Length : 0) != 0) {
                SBUtils.__Global.SetLength(ref result, (result != null ? ((System.Array)result).Length : 0) - 1);
            }
            tmp = result;
            result = SBSSHUtils.__Global.WriteString(tmp, false);
            SBUtils.__Global.ReleaseArray(ref tmp);
            return result;
        }
        
        /// <summary>
        /// Compression comes from the fixed three-slot flag array FCompressionAlgorithms, and only
        /// slots set to true are written. When FRequestCompression is true the slots are visited 2,
        /// 1, 0, otherwise 0, 1, 2, so the flag reverses the preference order. Example: with all
        /// three flags set, the requesting case lists the names of slots 2, 1 and 0 in that order.
        /// </summary>
        protected internal byte[] WriteCompAlgorithmsCS() {
            int i;
            byte[] tmp;
            byte[] tmp1;
            byte[] result = SBUtils.__Global.EmptyArray();
            if (FRequestCompression) {
                {
                    int stop = 0;
                    i = 2;
                    if (i >= stop) {
                        // stop becomes -1 so the descending do-while still processes index 0
                        // before ending.
                        stop--;
                        do {
                            if (FCompressionAlgorithms[i]) {
                                tmp = result;
                                tmp1 = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CompStrings[i]);
                                result = SBUtils.__Global.SBConcatArrays(tmp, tmp1, SBConstants.__Global.CommaByteArray);
                                SBUtils.__Global.ReleaseArray(ref tmp);
                                SBUtils.__Global.ReleaseArray(ref tmp1);
                            }
                            i--;
                        } while (i != stop);
                    }
                }
            } else {
                {
                    int stop = 2;
                    i = 0;
                    if (i <= stop) {
                        // stop becomes 3 so the ascending do-while still processes index 2 before
                        // ending.
                        stop++;
                        do {
                            if (FCompressionAlgorithms[i]) {
                                tmp = result;
                                tmp1 = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CompStrings[i]);
                                result = SBUtils.__Global.SBConcatArrays(tmp, tmp1, SBConstants.__Global.CommaByteArray);
                                SBUtils.__Global.ReleaseArray(ref tmp);
                                SBUtils.__Global.ReleaseArray(ref tmp1);
                            }
                            i++;
                        } while (i != stop);
                    }
                }
            }
            if ((result != null ? ((System.Array)result).Length : 0) != 0) {
                SBUtils.__Global.SetLength(ref result, (result != null ? ((System.Array)result).Length : 0) - 1);
            }
            tmp = result;
            result = SBSSHUtils.__Global.WriteString(tmp, false);
            SBUtils.__Global.ReleaseArray(ref tmp);
            return result;
        }
        
        /// <summary>
        /// Builds the list from the same fields and in the same way as WriteCompAlgorithmsCS, so
        /// both directions get identical compression lists.
        /// </summary>
        protected internal byte[] WriteCompAlgorithmsSC() {
            int i;
            byte[] tmp;
            byte[] tmp1;
            byte[] result = SBUtils.__Global.EmptyArray();
            if (FRequestCompression) {
                {
                    int stop = 0;
                    i = 2;
                    if (i >= stop) {
                        stop--;
                        do {
                            if (FCompressionAlgorithms[i]) {
                                tmp = result;
                                tmp1 = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CompStrings[i]);
                                result = SBUtils.__Global.SBConcatArrays(tmp, tmp1, SBConstants.__Global.CommaByteArray);
                                SBUtils.__Global.ReleaseArray(ref tmp);
                                SBUtils.__Global.ReleaseArray(ref tmp1);
                            }
                            i--;
                        } while (i != stop);
                    }
                }
            } else {
                {
                    int stop = 2;
                    i = 0;
                    if (i <= stop) {
                        stop++;
                        do {
                            if (FCompressionAlgorithms[i]) {
                                tmp = result;
                                tmp1 = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CompStrings[i]);
                                result = SBUtils.__Global.SBConcatArrays(tmp, tmp1, SBConstants.__Global.CommaByteArray);
                                SBUtils.__Global.ReleaseArray(ref tmp);
                                SBUtils.__Global.ReleaseArray(ref tmp1);
                            }
                            i++;
                        } while (i != stop);
                    }
                }
            }
            if ((result != null ? ((System.Array)result).Length : 0) != 0) {
                SBUtils.__Global.SetLength(ref result, (result != null ? ((System.Array)result).Length : 0) - 1);
            }
            tmp = result;
            result = SBSSHUtils.__Global.WriteString(tmp, false);
            SBUtils.__Global.ReleaseArray(ref tmp);
            return result;
        }
        
        /// <summary>
        /// Writes an empty name-list; no language tags are offered in this direction.
        /// </summary>
        protected internal byte[] WriteLanguagesCS() {
            byte[] result = SBSSHUtils.__Global.WriteString(SBUtils.__Global.EmptyArray(), false);
            return result;
        }
        
        /// <summary>
        /// Writes an empty name-list, as WriteLanguagesCS does for the other direction.
        /// </summary>
        protected internal byte[] WriteLanguagesSC() {
            byte[] result = SBSSHUtils.__Global.WriteString(SBUtils.__Global.EmptyArray(), false);
            return result;
        }
        
        /// <summary>
        /// Verifies Signature over Hash with the public key of Cert, choosing the scheme by the
        /// negotiated FSSH2Params.ServerHostKeyAlgorithm. Returns false when the certificate's key
        /// algorithm does not fit the branch, when the curve cannot be found, when verification
        /// fails, or when the host key algorithm id matches no branch. SigAlg is read only in the
        /// ECDSA branch.
        /// </summary>
        protected internal bool SSH2ValidateSignature(byte[] SigAlg, byte[] Signature, byte[] Hash, SBX509.TElX509Certificate Cert) {
            TElSSHClient _this = this;
            
            SBPublicKeyCrypto.TElRSAPublicKeyCrypto RSA;
            SBPublicKeyCrypto.TElDSAPublicKeyCrypto DSA;
            SBPublicKeyCrypto.TElECDSAPublicKeyCrypto ECDSA;
            
            byte[] tmpSignature = null;
            byte[] R = null;
            byte[] S = null;
            byte[] encSignature = null;
            
            int dlen;
            int curveId;
            int i;
            string algName;
            bool ok = false;
            
            try {
                // Ids 21 and 23 share the RSA path; the certificate must report key algorithm id
                // 0.
                if (FSSH2Params.ServerHostKeyAlgorithm == 21 || FSSH2Params.ServerHostKeyAlgorithm == 23) {
                    if (SBX509.__Global.CertAlgorithmId(Cert.PublicKeyAlgorithm) != 0) {
                        return ok;
                    }
                    if (FSSH2Params.ServerHostKeyAlgorithm == 23) {
                        // For id 23 only, a modulus shorter than 256 bytes is rejected before any
                        // verification is attempted.
                        byte[] modulus = (Cert.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).PublicModulus;
                        if ((modulus != null ? ((System.Array)modulus).Length : 0) < 256) {
                            return ok;
                        }
                    }
                    
                    RSA = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(FCryptoProviderManager, null);
                    
                    try {
                        RSA.KeyMaterial = Cert.KeyMaterial;
                        // The raw Signature bytes go to VerifyDetached unchanged; ok is true only
                        // when it returns 0.
                        ok = RSA.VerifyDetached(Hash, 0, Hash != null ? ((System.Array)Hash).Length : 0, Signature, 0, Signature != null ? ((System.Array)Signature).Length : 0) == 0;
                    } finally {
                        object tmp = RSA;
                        // FreeAndNil takes a ref object, so the instance passes through an object
                        // temporary and the cleared reference is cast back.
                        SBUtils.__Global.FreeAndNil(ref tmp);
                        RSA = (SBPublicKeyCrypto.TElRSAPublicKeyCrypto)(tmp);
                    }
                } else if (FSSH2Params.ServerHostKeyAlgorithm == 22) {
                    // The DSA path requires the certificate to report key algorithm id 4.
                    if (SBX509.__Global.CertAlgorithmId(Cert.PublicKeyAlgorithm) != 4) {
                        return ok;
                    }
                    
                    // R and S are fixed at 20 bytes each and copied from Signature right after a
                    // prefix as long as SSH_X509V3_SSH_DSS_ID, with S directly following R.
                    // Example: with an n-byte prefix, R is bytes n to n+19 and S is n+20 to n+39.
                    SBUtils.__Global.SetLength(ref R, 20);
                    SBUtils.__Global.SetLength(ref S, 20);
                    
                    SBUtils.__Global.SBMove(Signature, SBSSHConstants.__Global.SSH_X509V3_SSH_DSS_ID != null ? ((System.Array)SBSSHConstants.__Global.SSH_X509V3_SSH_DSS_ID).Length : 0, R, 0, 20);
                    SBUtils.__Global.SBMove(Signature, (SBSSHConstants.__Global.SSH_X509V3_SSH_DSS_ID != null ? ((System.Array)SBSSHConstants.__Global.SSH_X509V3_SSH_DSS_ID).Length : 0) + 20, S, 0, 20);
                    
                    DSA = new SBPublicKeyCrypto.TElDSAPublicKeyCrypto(FCryptoProviderManager, null);
                    
                    try {
                        dlen = 0;
                        // The first EncodeSignature call starts with dlen 0 and is used for the
                        // size it leaves in dlen; tmpSignature is sized to that before the second
                        // call writes the encoded pair, which VerifyDetached then checks instead
                        // of the raw bytes.
                        DSA.EncodeSignature(R, 0, R != null ? ((System.Array)R).Length : 0, S, 0, S != null ? ((System.Array)S).Length : 0, ref tmpSignature, 0, ref dlen);
                        SBUtils.__Global.SetLength(ref tmpSignature, dlen);
                        DSA.EncodeSignature(R, 0, R != null ? ((System.Array)R).Length : 0, S, 0, S != null ? ((System.Array)S).Length : 0, ref tmpSignature, 0, ref dlen);
                        
                        DSA.KeyMaterial = Cert.KeyMaterial;
                        ok = DSA.VerifyDetached(Hash, 0, Hash != null ? ((System.Array)Hash).Length : 0, tmpSignature, 0, dlen) == 0;
                    } finally {
                        object tmp = DSA;
                        SBUtils.__Global.FreeAndNil(ref tmp);
                        DSA = (SBPublicKeyCrypto.TElDSAPublicKeyCrypto)(tmp);
                        // Releases the working buffers whether verification returned or threw.
                        SBUtils.__Global.ReleaseArrays(ref S, ref R, ref encSignature, ref tmpSignature);
                    }
                } else if (FSSH2Params.ServerHostKeyAlgorithm >= 24 && FSSH2Params.ServerHostKeyAlgorithm <= 36) {
                    if (!_this.ECDSACheckAlgorithm(Cert.PublicKeyAlgorithm)) {
                        return ok;
                    }
                    
                    curveId = -1;
                    // The curve comes from SigAlg: the text after its last '-' is matched against
                    // entries 0 to 13 of SSH2CurveIdentifierStrings, and the matching index
                    // becomes curveId. A name with no '-' or an unmatched suffix returns false.
                    algName = SBUtils.__Global.StringOfBytes(SigAlg);
                    i = SBStrUtils.__Global.StringLastIndexOf(algName, '-');
                    if (i < 0) {
                        return ok;
                    }
                    algName = SBStrUtils.__Global.StringSubstring(algName, i + 1);
                    for (i = 0; i <= 13; i++) {
                        if (SBUtils.__Global.CompareStr(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[i], algName) == 0) {
                            curveId = i;
                            break;
                        }
                    }
                    if (curveId == -1) {
                        return ok;
                    }
                    // Signature is read as two consecutive length-prefixed buffers; S is read from
                    // offset R's length plus 4, skipping R's own four-byte length field. Example:
                    // a 32-byte R places S's field at offset 36.
                    R = SBSSHUtils.__Global.ReadBuffer(Signature, 0, Signature != null ? ((System.Array)Signature).Length : 0);
                    S = SBSSHUtils.__Global.ReadBuffer(Signature, 0 + (R != null ? ((System.Array)R).Length : 0) + 4, Signature != null ? ((System.Array)Signature).Length : 0);
                    ECDSA = new SBPublicKeyCrypto.TElECDSAPublicKeyCrypto(FCryptoProviderManager, null);
                    try {
                        dlen = 0;
                        // Same size-then-encode pair of calls as in the DSA branch, turning R and
                        // S into one encoded signature.
                        ECDSA.EncodeSignature(R, 0, R != null ? ((System.Array)R).Length : 0, S, 0, S != null ? ((System.Array)S).Length : 0, ref tmpSignature, 0, ref dlen);
                        SBUtils.__Global.SetLength(ref tmpSignature, dlen);
                        ECDSA.EncodeSignature(R, 0, R != null ? ((System.Array)R).Length : 0, S, 0, S != null ? ((System.Array)S).Length : 0, ref tmpSignature, 0, ref dlen);
                        
                        // The hash algorithm is chosen by curve index: 1 and 8 share one value, 2,
                        // 9, 10 and 11 share another, and every other index takes the default.
                        // Example: curveId 9 selects 28934.
                        switch (curveId) {
                            case 1:
                            case 8:
                                ECDSA.HashAlgorithm = 28933;
                                break;
                            case 2:
                            case 9:
                            case 10:
                            case 11:
                                ECDSA.HashAlgorithm = 28934;
                                break;
                            default:
                                ECDSA.HashAlgorithm = 28932;
                                break;
                        }
                        
                        ECDSA.KeyMaterial = Cert.KeyMaterial;
                        ok = ECDSA.VerifyDetached(Hash, 0, Hash != null ? ((System.Array)Hash).Length : 0, tmpSignature, 0, dlen) == 0;
                    } finally {
                        object tmp = ECDSA;
                        SBUtils.__Global.FreeAndNil(ref tmp);
                        ECDSA = (SBPublicKeyCrypto.TElECDSAPublicKeyCrypto)(tmp);
                        SBUtils.__Global.ReleaseArray(ref tmpSignature);
                    }
                }
            } catch (System.Exception ex)
            {
            	// When the default handler returns true the exception propagates unchanged;
            	// otherwise it is swallowed and the check reports false.
            	if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, _this.InternalObjectID)) {
					throw;
				}
                ok = false;
            }
            
            return ok;
        }
        
        /// <summary>
        /// Logs ReasonLine at debug level when a dumper exists and its level is not ddlNone, then
        /// closes through PerformClose with false as the first argument and the same reason.
        /// </summary>
        protected internal void CloseByError(string ReasonLine) {
            TElSSHClient _this = this;
            
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.@Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "CloseByError", "Reason: " + ReasonLine);
            }
            _this.PerformClose(false, ReasonLine);
        }
        
        /// <summary>
        /// Forwards to FOnSendCommandRequest with the caller's Sender; nothing happens when no
        /// handler is assigned.
        /// </summary>
        protected internal void DoSendCommandRequest(object Sender, string Command, int CommandIdx) {
            if (FOnSendCommandRequest != null) {
                FOnSendCommandRequest(Sender, Command, CommandIdx);
            }
        }
        
        /// <summary>
        /// Adds nothing to the inherited behaviour; it only delegates to the base class.
        /// </summary>
        protected internal override void DoTunnelOpen(SBSSHCommon.TElSSHTunnelConnection Connection) {
            base.DoTunnelOpen(Connection);
        }
        
        /// <summary>
        /// Returns true unless the handler sets its abort flag. NewPass is passed by reference so
        /// the handler can supply the new password; with no handler it is left unchanged and the
        /// result is true.
        /// </summary>
        protected internal bool DoPasswordChangeRequest(string Prompt, ref string NewPass) {
            bool tmpAbort = false;

            if (FOnPasswordChangeRequest != null) {
                FOnPasswordChangeRequest(this, Prompt, ref NewPass, ref tmpAbort);
            }
            bool result = !(tmpAbort);
            return result;
        }
        
        /// <summary>
        /// Handled starts true, so the tunnel request counts as handled when no FOnTunnelRequest
        /// handler is assigned or when the handler leaves the flag alone.
        /// </summary>
        protected internal bool DoTunnelRequest(SBSSHCommon.TElCustomSSHTunnel Tunnel) {
            bool Handled = true;
    
            if (FOnTunnelRequest != null) {
                FOnTunnelRequest(this, Tunnel, ref Handled);
            }
            bool result = Handled;
            return result;
        }
    }
}
