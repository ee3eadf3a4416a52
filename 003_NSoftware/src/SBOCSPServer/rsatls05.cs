/*
 * Builds DER-encoded pieces of an OCSP response: the nonce extension, a distinguished name, the
 * outer response with its status and optional basic-response body, an algorithm identifier whose
 * parameters depend on the key, and a SHA-1 hash of a certificate's public key. Most helpers
 * encode their parts with the SBASN1 writers into byte arrays and wrap them in a SEQUENCE, then
 * release the temporary arrays. The helpers share no state; publicKeyHash relies on SHA1Digest.
 */
using System;
using SBConstants;
using SBUtils;
using SBX509;
using SBPublicKeyCrypto;
using SBASN1;
using SBRDN;
using SBOCSPCommon;
using SBTypes;
using SBSHA;

namespace SBOCSPServer
{
	public static class __Global
	{
		public const int osoIncludeVersion = 1;
		/// <summary>
		/// Compared with the result of GetSigAlgorithmByOID in WriteHashAlgorithm to choose which
		/// parameter encoding follows the OID.
		/// </summary>
		private const int SigAlgorithmRsaPss = 11;
		private const int SigAlgorithmRsaOaep = 12;
        /// <summary>
        /// Produces SEQUENCE { SEQUENCE { nonce OID, OCTET STRING value } }, an extension list
        /// holding the single nonce extension.
        /// </summary>
        internal static byte[] WriteNonce(byte[] value)
        {
            byte[] Result;
            byte[][] Sequence = null;
             try {
                SBUtils.__Global.SetLength(ref Sequence, 2);
                Sequence[0] = SBASN1.__Global.WriteOID((byte[])SBOCSPCommon.__Global.SB_OCSP_OID_NONCE);
                Sequence[1] = SBASN1.__Global.WriteOctetString(value);
                Result = SBASN1.__Global.WriteArraySequence(Sequence);
                // The array is shrunk to one slot and reused to wrap the finished extension in the
                // outer SEQUENCE.
                SBUtils.__Global.SetLength(ref Sequence, 1);
                Sequence[0] = Result;
                return SBASN1.__Global.WriteArraySequence(Sequence);
            } finally {
                Result = null;
                Sequence = null;
            }
        }
        
        internal static byte[] WriteName(SBRDN.TElRelativeDistinguishedName n)
        {
            SBASN1Tree.TElASN1ConstrainedTag aSNTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            int Tag = 0;
            byte[] Result = null;
             try {
                n.SaveToTag(aSNTag);
                // The first SaveToBuffer call starts with a zero size and no buffer to learn the
                // needed length in Tag; the buffer is then sized, filled, and trimmed to the
                // length written back.
                Tag = 0;
                aSNTag.SaveToBuffer(ref Result, ref  Tag);
                SBUtils.__Global.SetLength(ref Result, Tag);
                aSNTag.SaveToBuffer(ref Result, ref  Tag);
                SBUtils.__Global.SetLength(ref Result, Tag);
            } finally {
                // FreeAndNil takes an object by reference, so the tag goes through an object
                // variable and is copied back afterwards.
                object tagObject = aSNTag;
                SBUtils.__Global.FreeAndNil(ref tagObject);
                aSNTag = (SBASN1Tree.TElASN1ConstrainedTag)tagObject;
            }
            return Result;
        }
        
        /// <summary>
        /// With an empty or null body the result is SEQUENCE { status } alone; otherwise it is
        /// SEQUENCE { status, explicit SEQUENCE { basic-response OID, OCTET STRING b } }.
        /// </summary>
        internal static byte[] WriteResponse(int rs, byte[] b)
        {
            byte[] Result;
            byte[][] Seq = null;
            byte[] Status = null;
            byte[] Body = null;
             try {
                SBUtils.__Global.SetLength(ref Seq, 2);
                SBUtils.__Global.SetLength(ref Status, 3);
                // Bytes 10, 1, rs form a DER ENUMERATED of length one; only the low 8 bits of rs
                // are kept, so rs = 0 yields 0A 01 00.
                Status[0] = 10;
                Status[1] = 1;
                Status[2] = (byte)rs;
                if ((b != null ? b.Length : 0) > 0) {
                    Seq[0] = SBASN1.__Global.WriteOID((byte[])SBOCSPCommon.__Global.SB_OCSP_OID_BASIC_RESPONSE);
                    Seq[1] = SBASN1.__Global.WriteOctetString(b);
                    Body = SBASN1.__Global.WriteExplicit(SBASN1.__Global.WriteArraySequence(Seq));
                    // The OID and octet-string parts are freed and the array emptied so it can be
                    // rebuilt for the outer SEQUENCE.
                    SBUtils.__Global.ReleaseArrays(ref Seq[0], ref Seq[1]);
                    SBUtils.__Global.SetLength(ref Seq, 0);
                }
                
                SBUtils.__Global.SetLength(ref Seq, 1);
                Seq[0] = Status;
                if ((b != null ? b.Length : 0) > 0) {
                    SBUtils.__Global.SetLength(ref Seq, 2);
                    Seq[1] = Body;
                }
                
                Result = SBASN1.__Global.WriteArraySequence(Seq);
                SBUtils.__Global.ReleaseArray(ref Seq[0]);
                // A second element exists only when a body was added, so only then is it released.
                if ((Seq != null ? Seq.Length : 0) == 2) {
                    SBUtils.__Global.ReleaseArray(ref Seq[1]);
                }
                
            } finally {
                Seq = null;
                SBUtils.__Global.ReleaseArrays(ref Status, ref Body);
            }
            return Result;
        }
        
        internal static byte[] SHA1Digest(byte[] d)
        {
            TMessageDigest160 hash = SBSHA.__Global.HashSHA1(d);
            byte[] Result = SBUtils.__Global.DigestToBinary160(hash);
            return Result;
        }
        
        /// <summary>
        /// Builds an AlgorithmIdentifier SEQUENCE { OID, parameters }: DSA keys give SEQUENCE { P,
        /// Q, G }, an OID that maps to the PSS or OAEP constant gives RSA parameters taken from the
        /// key, and anything else gives NULL.
        /// </summary>
        internal static byte[] WriteHashAlgorithm(byte[] Hash_Oid, TElPublicKeyMaterial KeyMaterial)
        {
            byte[] Result;
            byte[][] Seq = null;
            byte[][] KeySeq = null;
             try {
                SBUtils.__Global.SetLength(ref Seq, 2);
                Seq[0] = SBASN1.__Global.WriteOID(Hash_Oid);
                // The key type is tested before the OID, so a DSA key always gets P, Q, G
                // parameters whatever the OID is.
                if ((object)KeyMaterial is TElDSAKeyMaterial)
                {
                    SBUtils.__Global.SetLength(ref KeySeq, 3);
                    KeySeq[0] = SBASN1.__Global.WriteInteger((KeyMaterial as TElDSAKeyMaterial).P, 2);
                    KeySeq[1] = SBASN1.__Global.WriteInteger((KeyMaterial as TElDSAKeyMaterial).Q, 2);
                    KeySeq[2] = SBASN1.__Global.WriteInteger((KeyMaterial as TElDSAKeyMaterial).G, 2);
                    Seq[1] = SBASN1.__Global.WriteArraySequence(KeySeq);
                } else if (SBConstants.__Global.GetSigAlgorithmByOID(Hash_Oid) == SigAlgorithmRsaPss)
                Seq[1] = TElRSAKeyMaterial.MetaClass.Instance.WritePSSParams((KeyMaterial as TElRSAKeyMaterial).HashAlgorithm, (KeyMaterial as TElRSAKeyMaterial).SaltSize, (KeyMaterial as TElRSAKeyMaterial).MGFAlgorithm, (KeyMaterial as TElRSAKeyMaterial).TrailerField);
                else if (SBConstants.__Global.GetSigAlgorithmByOID(Hash_Oid) == SigAlgorithmRsaOaep)
                Seq[1] = TElRSAKeyMaterial.MetaClass.Instance.WriteOAEPParams((KeyMaterial as TElRSAKeyMaterial).HashAlgorithm, (KeyMaterial as TElRSAKeyMaterial).MGFAlgorithm, (KeyMaterial as TElRSAKeyMaterial).StrLabel);
                else
                    Seq[1] = SBASN1.__Global.WriteNULL();
                
                Result = SBASN1.__Global.WriteArraySequence(Seq);
                SBUtils.__Global.ReleaseArrays(ref Seq[0], ref Seq[1]);
                // KeySeq has three entries only when the DSA branch filled it.
                if ((KeySeq != null ? KeySeq.Length : 0) == 3) {
                    SBUtils.__Global.ReleaseArrays(ref KeySeq[0], ref KeySeq[1], ref KeySeq[2]);
                }
                
            } finally {
                Seq = null;
                KeySeq = null;
            }
            return Result;
        }
        
        /// <summary>
        /// Hashes the certificate's public key blob with SHA-1, giving a 20-byte value, and frees
        /// the blob afterwards.
        /// </summary>
        internal static byte[] publicKeyHash(SBX509.TElX509Certificate cert)
        {
            byte[] pbk = null;
            cert.GetPublicKeyBlob(out pbk);
            byte[] res = SHA1Digest(pbk);
            SBUtils.__Global.ReleaseArray(ref pbk);
            return res;
        }
        
    }

}
