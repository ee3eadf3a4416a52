/*
 * Holds the settings used to derive a key container's protection key: an algorithm OID, its
 * encoded parameters, and, for PBKDF2, the decoded salt, iteration count, key length and PRF.
 * LoadS2KParams reads an AlgorithmIdentifier tag and, when the OID is PBKDF2, decodes the
 * parameter bytes into the fields through ProcessPBKDF2Params. SaveS2KParams, Init and
 * RegenerateSalt rebuild FS2KParams through SavePBKDF2Params, so the encoded bytes follow the
 * current field values. The constructor calls Reset, so a new instance starts with empty arrays
 * and zero counts.
 */
using System;

namespace SBCryptoProvBuiltIn
{
    public class TElBuiltInCryptoKeyContainerFileProtectionS2KParams 
    {
        /* TElBuiltInCryptoKeyContainerFileProtectionS2KParams */
        protected internal byte[] FS2KAlgorithm; 
        protected internal byte[] FS2KParams; 
        protected internal byte[] FS2KSalt; 
        protected internal int  FS2KIterationCount; 
        protected internal int  FS2KKeyLength;
        protected internal int  FS2KPRF;


        /// <summary>
        /// Decodes a DER PBKDF2 parameter block. The buffer must hold exactly one SEQUENCE, which
        /// holds an OCTET STRING salt, an INTEGER iteration count, an optional INTEGER key length
        /// and an optional PRF AlgorithmIdentifier SEQUENCE, in that order. Each malformed case
        /// raises error 88138.
        /// </summary>
        protected internal void ProcessPBKDF2Params(byte[] Params)
        {
            SBASN1Tree.TElASN1ConstrainedTag Tag, PBKDF2Params;
            int I;
            byte[] RPRF = null;
            byte[] RPRFParams = null;
            Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try
            {
                // A null Params is passed with length 0, so it takes this same failure path rather
                // than throwing a null reference error.
                if (!(Tag.LoadFromBuffer(Params, 0, Params != null ? Params.Length : 0)))
                    throw new EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
                if ((Tag.Count != 1) || !Tag.GetField(0).CheckType(48, true))
                    throw new EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
                PBKDF2Params = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(0)));
                I = 0;
                if ((I >= PBKDF2Params.Count) || !PBKDF2Params.GetField(I).CheckType(4, false))
                    throw new EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
                FS2KSalt = ((SBASN1Tree.TElASN1SimpleTag)(PBKDF2Params.GetField(I))).Content;
                I = I + 1;
                if ((I >= PBKDF2Params.Count) || !PBKDF2Params.GetField(I).CheckType(2, false))
                    throw new EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
                FS2KIterationCount = (int)SBASN1Tree.__Global.ASN1ReadInteger(((SBASN1Tree.TElASN1SimpleTag)(PBKDF2Params.GetField(I))));
                I = I + 1;
                // The key length is optional. When it is absent, FS2KKeyLength keeps its earlier
                // value, which is 0 when called from LoadS2KParams because Reset runs first.
                if ((I < PBKDF2Params.Count) && PBKDF2Params.GetField(I).CheckType(2, false))
                {
                    FS2KKeyLength = (int)SBASN1Tree.__Global.ASN1ReadInteger(((SBASN1Tree.TElASN1SimpleTag)(PBKDF2Params.GetField(I))));
                    I = I + 1;
                }
                if ((I < PBKDF2Params.Count) && PBKDF2Params.GetField(I).CheckType(48, true))
                {
                    if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(PBKDF2Params.GetField(I), ref RPRF, ref RPRFParams, false) != 0)
                        throw new EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
                    I = I + 1;
                }
                else
                {
                    // The HMAC-SHA1 default applies only when no fields are left. A leftover field
                    // that is neither an INTEGER nor a SEQUENCE leaves RPRF null and is rejected
                    // by the check below.
                    if (I >= PBKDF2Params.Count)
                    {
                        RPRF = (byte[])(SBConstants.__Global.SB_OID_RSA_HMACSHA1);
                        RPRFParams = SBUtils.__Global.BytesOfString("\u0005\0");
                    }
                }
                // The PRF OID is kept only as an algorithm id. The OID bytes are released in the
                // finally block.
                FS2KPRF = SBConstants.__Global.GetAlgorithmByOID(RPRF, false);
                int DigestAlgorithm = SBConstants.__Global.GetHashAlgorithmByHMACAlgorithm(FS2KPRF);
                // Any field left after the optional ones means the block has more than the layout
                // accepts, so it is rejected.
                if (I < PBKDF2Params.Count)
                    throw new EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
            }
            finally
            {
				// The tag goes through an object local because FreeAndNil takes an object
				// reference parameter.
				object _Format = Tag; SBUtils.__Global.FreeAndNil(ref _Format); Tag = (SBASN1Tree.TElASN1ConstrainedTag)_Format;
                SBUtils.__Global.ReleaseArrays(ref RPRF, ref RPRFParams);
            }
        }


        /// <summary>
        /// Encodes SEQUENCE { salt, iteration count, PRF AlgorithmIdentifier } from the current
        /// fields. FS2KKeyLength is not written, and the PRF is always included, even when it is
        /// the default.
        /// </summary>
        protected internal byte[] SavePBKDF2Params()
        {
            SBASN1Tree.TElASN1ConstrainedTag PBKDF2Params = new SBASN1Tree.TElASN1ConstrainedTag();
            SBASN1Tree.TElASN1SimpleTag Tag;
            SBASN1Tree.TElASN1ConstrainedTag PRF;
            byte[] Buffer;
            int Idx;
            byte[] Result = default;
            try
            {
                PBKDF2Params.TagId = 48;
                Tag = ((SBASN1Tree.TElASN1SimpleTag)(PBKDF2Params.GetField(PBKDF2Params.AddField(false))));
                Tag.TagId = 4;
                Tag.Content = FS2KSalt;
                Tag = ((SBASN1Tree.TElASN1SimpleTag)(PBKDF2Params.GetField(PBKDF2Params.AddField(false))));
                Tag.TagId = 2;
                SBASN1Tree.__Global.ASN1WriteInteger(Tag, FS2KIterationCount);
                PRF = ((SBASN1Tree.TElASN1ConstrainedTag)(PBKDF2Params.GetField(PBKDF2Params.AddField(true))));
                PRF.TagId = 48;
                Buffer = SBConstants.__Global.GetOIDByAlgorithm(FS2KPRF);
                // The PRF identifier is saved with empty parameter bytes.
                SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(PRF, Buffer, SBUtils.__Global.EmptyArray(), 0, true);
                Idx = 0;
                // The first call takes the size of the encoding into Idx. The buffer is then
                // sized, the encoding is written from offset 0 and the buffer is trimmed to the
                // written length.
                PBKDF2Params.SaveToBuffer(ref Result, ref Idx);
                SBUtils.__Global.SetLength(ref Result, Idx);
                PBKDF2Params.SaveToBuffer(ref Result, 0, ref Idx);
                SBUtils.__Global.SetLength(ref Result, Idx);
            }
            finally
            {
				object _Format = PBKDF2Params; SBUtils.__Global.FreeAndNil(ref _Format); PBKDF2Params = (SBASN1Tree.TElASN1ConstrainedTag)_Format;
            }
            return Result;
        }


        public TElBuiltInCryptoKeyContainerFileProtectionS2KParams()
        {
            Reset();
        }


        /// <summary>
        /// Fills the salt with SaltSize random bytes and clears the key length. FS2KParams is then
        /// re-encoded with SavePBKDF2Params, whatever S2KAlgorithm is passed.
        /// </summary>
        public void Init(int S2KAlgorithm, int SaltSize, int IterationCount, int PRF)
        {
            FS2KAlgorithm = SBConstants.__Global.GetOIDByPBEAlgorithm(S2KAlgorithm);
            SBUtils.__Global.SetLength(ref FS2KSalt, SaltSize);
            SBRandom.__Global.SBRndGenerate(FS2KSalt, 0, FS2KSalt != null ? FS2KSalt.Length : 0);
            FS2KIterationCount = IterationCount;
            FS2KKeyLength = 0;
            FS2KPRF = PRF;
            FS2KParams = SavePBKDF2Params();
        }


        public void RegenerateSalt()
        {
            // Keeps the current salt length, or uses 16 when the salt is empty. For example, after
            // Reset the salt is 0 bytes long, so 16 new random bytes are made.
            SBUtils.__Global.SetLength(ref FS2KSalt, ((FS2KSalt != null ? FS2KSalt.Length : 0) > 0) ? (FS2KSalt != null ? FS2KSalt.Length : 0) : 16);
            SBRandom.__Global.SBRndGenerate(FS2KSalt, 0, FS2KSalt != null ? FS2KSalt.Length : 0);
            FS2KParams = SavePBKDF2Params();
        }


        public void Reset()
        {
            FS2KAlgorithm = SBUtils.__Global.EmptyArray();
            FS2KParams = SBUtils.__Global.EmptyArray();
            FS2KSalt = SBUtils.__Global.EmptyArray();
            FS2KIterationCount = (int)(0);
            FS2KKeyLength = (int)(0);
            FS2KPRF = 32767;
        }


        /// <summary>
        /// The byte arrays are shared by reference with Source, so both objects point to the same
        /// salt and parameter arrays until one of them replaces its array.
        /// </summary>
        public void Assign(TElBuiltInCryptoKeyContainerFileProtectionS2KParams Source)
        {
            FS2KAlgorithm = Source.FS2KAlgorithm;
            FS2KParams = Source.FS2KParams;
            FS2KSalt = Source.FS2KSalt;
            FS2KIterationCount = (int)(Source.FS2KIterationCount);
            FS2KKeyLength = (int)(Source.FS2KKeyLength);
            FS2KPRF = (int)(Source.FS2KPRF);
        }


        /// <summary>
        /// Reset runs first so that no decoded values from an earlier load survive. For a
        /// non-PBKDF2 OID, only the OID and the raw parameter bytes are kept.
        /// </summary>
        public void LoadS2KParams(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            byte[] vAlgID = null;
            byte[] vParams = null;
            Reset();
            if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(Tag, ref vAlgID, ref vParams, false) != 0)
                throw new EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
            FS2KAlgorithm = vAlgID;
            FS2KParams = vParams;
            if (SBUtils.__Global.CompareContent(FS2KAlgorithm, SBConstants.__Global.SB_OID_PBKDF2))
                ProcessPBKDF2Params(FS2KParams);
        }


        public void SaveS2KParams(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            // PBKDF2 parameters are re-encoded; for other algorithms the kept raw parameters are written.
            if (SBUtils.__Global.CompareContent(FS2KAlgorithm, SBConstants.__Global.SB_OID_PBKDF2))
                FS2KParams = SavePBKDF2Params();
            SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(Tag, FS2KAlgorithm, FS2KParams, 0, true);
        }


        /* TElBuiltInCryptoKeyContainerFileProtectionS2KParams.Get_S2KAlgorithm */
        public byte[] S2KAlgorithm { get { return FS2KAlgorithm; } }

        /* TElBuiltInCryptoKeyContainerFileProtectionS2KParams.Get_S2KParams */
        public byte[] S2KParams { get { return FS2KParams; } }

        /* TElBuiltInCryptoKeyContainerFileProtectionS2KParams.Get_S2KSalt */
        public byte[] S2KSalt { get { return FS2KSalt; } }

        /* TElBuiltInCryptoKeyContainerFileProtectionS2KParams.Get_S2KIterationCount */
        public int S2KIterationCount { get { return FS2KIterationCount; } }

        /* TElBuiltInCryptoKeyContainerFileProtectionS2KParams.Get_S2KKeyLength */
        public int S2KKeyLength { get { return FS2KKeyLength; } }

        /* TElBuiltInCryptoKeyContainerFileProtectionS2KParams.Get_S2KPRF */
        public int S2KPRF { get { return FS2KPRF; } }
    }      
}
