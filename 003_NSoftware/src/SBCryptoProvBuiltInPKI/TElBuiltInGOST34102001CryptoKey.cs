/*
 * Holds an elliptic-curve key for the built-in crypto provider: a private scalar D, public
 * coordinates QX and QY, and three parameter-set OIDs for the curve, digest and encryption
 * parameters, with the curve OID also loaded into an owned domain-parameter object. Key material
 * comes in through Generate, the Import methods or SetKeyProp, and goes out through the Export
 * methods or GetKeyProp; the Import methods hand Q and D to SetKeyProp, which keeps the public and
 * secret flags in step. ChangeByteOrder is applied whenever coordinates cross between the stored
 * fields and the 64-byte Q blob, and whenever D crosses the raw import or export format. When the
 * standard-format flag is set in Params, Import and Export instead use an ASN.1 SEQUENCE holding
 * an algorithm identifier, a SEQUENCE of the three parameter-set OIDs, a Q octet string and, for
 * secret keys, a D octet string. GetIsValid caches its outcome, and each method that changes key
 * material or parameters clears that cache.
 */
using System;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBUtils;
using SBTypes;
using SBConstants;
using SBECCommon;
using SBCryptoProvUtils;
using SBGOST341001;
using SBASN1Tree;
using SBPKCS7Utils;
using static SBCryptoProv.__Global;
using static SBConstants.__Global;
using static SBUtils.__Global;
using static SBCryptoProvUtils.__Global;

namespace SBCryptoProvBuiltInPKI
{
    using SBUtils = global::SBUtils.__Global;
    using SBConstants = global::SBConstants.__Global;
    using SBECCommon = global::SBECCommon.__Global;
    using SBGOST341001 = global::SBGOST341001.__Global;
    using SBPKCS7Utils = global::SBPKCS7Utils.__Global;

    /// <summary>
    /// The Is* properties report the FPublicKey and FSecretKey flags, not array lengths. SetKeyProp
    /// and Generate raise these flags. Reset and the start of Generate drop both, and ClearSecret
    /// drops the secret flag.
    /// </summary>
    internal class TElBuiltInGOST34102001CryptoKey : TElBuiltInCryptoKey
    {
        internal bool FPublicKey;
        internal bool FSecretKey;
        /// <summary>
        /// X coordinate of the public point, as produced by Generate or as left by ChangeByteOrder
        /// when SetKeyProp splits a Q blob; GetKeyProp(EC_Q) applies ChangeByteOrder again to
        /// rebuild the blob.
        /// </summary>
        internal byte[] FQX;
        /// <summary>
        /// Y coordinate, handled exactly like FQX but taken from and written to the second half of
        /// the Q blob.
        /// </summary>
        internal byte[] FQY;
        /// <summary>
        /// Q blob as last set by SetKeyProp(EC_Q) or rebuilt by GetKeyProp(EC_Q). Reset and
        /// Generate empty it, so it can lag behind FQX and FQY until GetKeyProp(EC_Q) runs again.
        /// </summary>
        internal byte[] FQ;
        /// <summary>
        /// Private scalar in stored order. The standard format carries it unchanged, while raw
        /// ImportSecret and ExportSecret pass it through ChangeByteOrder.
        /// </summary>
        internal byte[] FD;
        /// <summary>
        /// Owned by this key and freed in Destroy. LoadParamset sets its CurveOID, and Generate
        /// reads its A, B, X, Y, N, P and Field.
        /// </summary>
        internal TElECDomainParameters FDomainParameters;
        /// <summary>
        /// Curve OID bytes kept alongside FDomainParameters.CurveOID, so that export, GetKeyProp
        /// and Equals work with the exact bytes that were set.
        /// </summary>
        internal byte[] FParamSet;
        /// <summary>
        /// Digest parameter-set OID. It is stored and exported as given, without the check that
        /// LoadParamset applies to the curve.
        /// </summary>
        internal byte[] FDigestParamSet;
        internal byte[] FEncryptionParamSet;
        /// <summary>
        /// When true, GetIsValid returns FCachedKeyValidity without recomputing. Every path that
        /// changes key material or parameters resets both fields to false.
        /// </summary>
        internal bool FKeyValidityIsCached;
        internal bool FCachedKeyValidity;

        /// <summary>
        /// Accepts the OID only if it equals one of the six listed curve constants, and throws
        /// 88077 otherwise; on success it points the domain parameters at that curve.
        /// </summary>
        internal void LoadParamset(byte[] Paramset)
        {
            // The cache is cleared before the check, so even a rejected OID leaves it cleared.
            FKeyValidityIsCached = false;
            FCachedKeyValidity = false;

            if (!SBUtils.CompareContent(Paramset, SBConstants.SB_OID_EC_GOST_CP_TEST) && !SBUtils.CompareContent(Paramset, SBConstants.SB_OID_EC_GOST_CP_A) && !SBUtils.CompareContent(Paramset, SBConstants.SB_OID_EC_GOST_CP_B) && !SBUtils.CompareContent(Paramset, SBConstants.SB_OID_EC_GOST_CP_C) && !SBUtils.CompareContent(Paramset, SBConstants.SB_OID_EC_GOST_CP_XCHA) && !SBUtils.CompareContent(Paramset, SBConstants.SB_OID_EC_GOST_CP_XCHB)) throw new EElCryptoKeyError(88077, "Invalid property value");

            FDomainParameters.CurveOID = Paramset;
        }

        protected internal override bool GetIsPublic()
        {
            bool Result;
            Result = FPublicKey;
            return Result;
        }

        protected internal override bool GetIsSecret()
        {
            bool Result;
            Result = FSecretKey;
            return Result;
        }

        /// <summary>
        /// Both values are constants: the key always reports itself exportable and never
        /// persistent.
        /// </summary>
        protected internal override bool GetIsExportable()
        {
            bool Result;
            Result = true;
            return Result;
        }

        protected internal override bool GetIsPersistent()
        {
            bool Result;
            Result = false;
            return Result;
        }

        /// <summary>
        /// The checks run in order. The domain parameters must pass Check; if the public flag is
        /// set, both coordinates must be non-empty; if the secret flag is set, D must be non-empty.
        /// ValidateKey then decides the final result.
        /// </summary>
        protected internal override bool GetIsValid()
        {
            bool Result;
            if (FKeyValidityIsCached)
            {
                return FCachedKeyValidity;
            }

            // A failed Check skips every later test, but the false result is still cached below.
            Result = FDomainParameters.Check();

            if (Result)
            {
                if (FPublicKey)
                {
                    if (Result && (FQX != null ? FQX.Length : 0) > 0)
                        Result = true;
                    else
                        Result = false;
                    if (Result && (FQY != null ? FQY.Length : 0) > 0)
                        Result = true;
                    else
                        Result = false;
                }

                if (FSecretKey)
                {
                    if (Result && (FD != null ? FD.Length : 0) > 0)
                        Result = true;
                    else
                        Result = false;
                }

                // ValidateKey also runs when neither flag is set, and then receives whatever
                // arrays the fields hold, possibly empty ones.
                if (Result)
                    Result = Result && SBECCommon.ValidateKey(FDomainParameters, FD, FQX, FQY);
            }

            // Both a true and a false result are cached, so repeated calls stay cheap until the
            // next mutation.
            FCachedKeyValidity = Result;
            FKeyValidityIsCached = true;

            return Result;
        }

        /// <summary>
        /// Fixed algorithm constant. Equals and Matches compare it with Source.Algorithm as their
        /// first test, so only keys that report this same value can match.
        /// </summary>
        protected internal override int GetAlgorithm()
        {
            int Result;

            Result = 29706;

            return Result;
        }

        /// <summary>
        /// No container is attached: the key exists only in this object's fields.
        /// </summary>
        protected internal override TElCustomCryptoKeyContainer GetKeyContainer()
        {
            TElCustomCryptoKeyContainer Result = null;
            return Result;
        }

        /// <summary>
        /// Reports 512 whatever curve is loaded. Generate ignores its Bits argument, so nothing
        /// here depends on key material.
        /// </summary>
        protected internal override int GetBits()
        {
            int Result;
            Result = 512;

            return Result;
        }

        public TElBuiltInGOST34102001CryptoKey(TElCustomCryptoProvider CryptoProvider)
          : base(CryptoProvider)
        {
            // The domain parameters must exist before Reset, because Reset calls LoadParamset,
            // which writes FDomainParameters.CurveOID.
            FDomainParameters = new TElECDomainParameters();

            Reset();
        }

        public override void Destroy()
        {
            // FreeAndNil takes an object by reference, so the field goes through a local and is
            // written back after the call.
            object ADomainParameters = FDomainParameters;
            SBUtils.FreeAndNil(ref ADomainParameters);
            FDomainParameters = (TElECDomainParameters)ADomainParameters;

            SBUtils.ReleaseArray(ref FQX);
            SBUtils.ReleaseArray(ref FQY);
            SBUtils.ReleaseArray(ref FQ);
            SBUtils.ReleaseArray(ref FD);
            SBUtils.ReleaseArray(ref FParamSet);
            SBUtils.ReleaseArray(ref FDigestParamSet);
            SBUtils.ReleaseArray(ref FEncryptionParamSet);

            base.Destroy();
        }

        /// <summary>
        /// Empties Q, QX, QY and D and restores the default curve, digest and encryption parameter
        /// sets. It also clears both flags and the validity cache.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            SBUtils.SetLength(ref FQ, 0);
            SBUtils.SetLength(ref FQX, 0);
            SBUtils.SetLength(ref FQY, 0);
            SBUtils.SetLength(ref FD, 0);

            FParamSet = SB_OID_EC_GOST_CP_A;
            LoadParamset(SB_OID_EC_GOST_CP_A);

            FDigestParamSet = SB_OID_GOST_R3411_1994_PARAM_CP;
            FEncryptionParamSet = SB_OID_GOST_28147_1989_PARAM_CP_A;

            FPublicKey = false;
            FSecretKey = false;

            FKeyValidityIsCached = false;
            FCachedKeyValidity = false;
        }

        /// <summary>
        /// Any Params are applied through SetKeyProp first, so a curve named in Params is loaded
        /// before generation. The Bits argument is never read.
        /// </summary>
        public override void Generate(int Bits, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            var ASize = default(int);
            var BSize = default(int);
            var KeySize = default(int);

            if (Params != null)
                for (int i = 0, stop = Params.Count - 1; i <= stop; i++)
                    SetKeyProp
                            (Params.get_OIDs(i), Params[i]);

            // Flags are lowered before generating, so if a step below throws, the key is marked as
            // holding neither part.
            FPublicKey = false;
            FSecretKey = false;

            FKeyValidityIsCached = false;
            FCachedKeyValidity = false;

            // Generation needs a curve to be selected.
            if ((FParamSet != null ? FParamSet.Length : 0) == 0)
                throw new EElBuiltInCryptoProviderError(88077, "Invalid elliptic curve domain parameters");

            // With KeySize, ASize and BSize all zero, this first call only reports the buffer
            // sizes it needs, and its return value is ignored.
            KeySize = 0;

            // determining output buffer size
            SBGOST341001.Generate(FDomainParameters.A, FDomainParameters.B,
                         FDomainParameters.X, FDomainParameters.Y,
                         FDomainParameters.N, FDomainParameters.P, FDomainParameters.Field, ref FD, ref KeySize,
                         ref FQX, ref ASize, ref FQY, ref BSize);

            // Allocates the buffers at the sizes the size query reported.
            SetLength(ref FD, KeySize);
            SetLength(ref FQX, ASize);
            SetLength(ref FQY, BSize);

            // The second call fills the buffers and throws 88095 if it fails.
            if (!SBGOST341001.Generate(FDomainParameters.A, FDomainParameters.B, FDomainParameters.X, FDomainParameters.Y,
                   FDomainParameters.N, FDomainParameters.P, FDomainParameters.Field, ref FD, ref KeySize, ref FQX,
                   ref ASize, ref FQY, ref BSize))
                throw new EElBuiltInCryptoProviderError(88095, "Key generation failed");

            // Trims each buffer to the length the generator actually wrote.
            SetLength(ref FD, KeySize);
            SetLength(ref FQX, ASize);
            SetLength(ref FQY, BSize);

            // The old Q blob no longer matches the new coordinates. It is emptied here and rebuilt
            // on the next GetKeyProp(EC_Q).
            SetLength(ref FQ, 0);

            FPublicKey = true;
            FSecretKey = true;
        }

        /// <summary>
        /// Replaces the whole key with a public point: either a raw 64-byte Q blob or, with the
        /// standard-format flag, the ASN.1 structure that ExportPublic writes.
        /// </summary>
        public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
        {
            byte[] ATmpArray = null;

            try
            {
                // ClearPublic calls Reset, so this also drops D and restores the default parameter
                // sets before the curve and parameter sets passed in Params are applied.
                ClearPublic();

                if (Params != null)
                    for (int i = 0, stop = Params.Count - 1; i <= stop; i++)
                        SetKeyProp
                                (Params.get_OIDs(i), Params[i]);

                // The standard-format branch expects one SEQUENCE holding an AlgorithmIdentifier
                // SEQUENCE, a SEQUENCE of three OIDs and an OCTET STRING with Q. Any other shape
                // throws 88070.
                if (GetBoolParameter(Params, SB_KEYPROP_STD_FORMAT, false) == true)
                {
                    var ATag = new TElASN1ConstrainedTag();
                    try
                    {
                        // LoadFromBuffer must succeed and yield exactly one top-level element, and
                        // that element must be constructed with tag 48 (48 | 32 evaluates to 48).
                        if (ATag.LoadFromBuffer(Buffer, StartIndex, Size) && ATag.Count == 1 && ATag.GetField(0).CheckType((48 | 32), true))
                        {
                            TElASN1ConstrainedTag ASubTag = ((TElASN1ConstrainedTag)ATag.GetField(0));

                            // Tag 4 is the ASN.1 OCTET STRING, which carries the 64-byte Q blob.
                            if (ASubTag.Count == 3 && ASubTag.GetField(0).CheckType((48 | 32), true) && ASubTag.GetField(1).CheckType((48 | 32), true) && ASubTag.GetField(2).CheckType(4, false))
                            {
                                byte[] AAlgorithm = null;
                                byte[] AParams = null;

                                // A nonzero return means the AlgorithmIdentifier could not be
                                // parsed. The parameters returned in AParams are not used.
                                if (SBPKCS7Utils.ProcessAlgorithmIdentifier(((TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)ASubTag).GetField(0))), ref AAlgorithm, ref AParams, false) != 0)
                                    throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");

                                // A well-formed structure with a different algorithm OID throws
                                // 88085 instead of 88070, so callers can tell the two cases apart.
                                if (!SBUtils.CompareContent(AAlgorithm, SBConstants.SB_OID_GOST_R3410_2001))
                                    throw new EElBuiltInCryptoProviderError(88085, "Unsupported key format");

                                // The parameter SEQUENCE must hold exactly three OBJECT
                                // IDENTIFIERs (tag 6), in the order curve, digest, encryption.
                                if (((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)ASubTag).GetField(1)).Count != 3
                                    || !((TElASN1ConstrainedTag)ASubTag.GetField(1)).GetField(0)
                                    .CheckType(6, false)
                                    || !((TElASN1ConstrainedTag)ASubTag.GetField(1)).GetField(1)
                                    .CheckType(6, false)
                                    || !((TElASN1ConstrainedTag)ASubTag.GetField(1)).GetField(2)
                                    .CheckType(6, false))
                                    throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");

                                // The curve OID is stored in FParamSet and loaded into the domain
                                // parameters, so export and Equals name the curve loaded here.
                                FParamSet = ((TElASN1SimpleTag)(((TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)ASubTag).GetField(1)))
                                    .GetField(0))).Content;
                                // Throws 88077 if the curve OID is not one of the six that
                                // LoadParamset accepts.
                                LoadParamset(FParamSet);

                                // The digest and encryption OIDs are taken as they stand, without
                                // checking.
                                FDigestParamSet = ((TElASN1SimpleTag)(((TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)ASubTag).GetField(1)))
                                  .GetField(1))).Content;

                                FEncryptionParamSet = ((TElASN1SimpleTag)(((TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)ASubTag).GetField(1)))
                                        .GetField(2))).Content;

                                // SetKeyProp requires exactly 64 bytes. It splits them into QX and
                                // QY, applies ChangeByteOrder to each and raises the public flag.
                                SetKeyProp(SB_KEYPROP_EC_Q, ((TElASN1SimpleTag)(((TElASN1ConstrainedTag)ASubTag).GetField(2))).Content);
                            }
                            else
                                throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
                        }
                        else
                            throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
                    }
                    finally
                    {
                        // The tag tree is freed on every path, including each throw above.
                        object ATagObject = ATag;
                        SBUtils.FreeAndNil(ref ATagObject);
                    }
                }
                else
                {
                    // In the raw form the whole slice is treated as the Q blob, so Size must be
                    // 64; for example, Size 65 makes SetKeyProp throw 88077.
                    SBUtils.SetLength(ref ATmpArray, Size);
                    SBUtils.SBMove(Buffer, StartIndex, ATmpArray, 0, Size);

                    SetKeyProp(SB_KEYPROP_EC_Q, ATmpArray);
                }
            }
            finally
            {
                SBUtils.ReleaseArray(ref ATmpArray);
            }
        }

        /// <summary>
        /// Adds D to the key. In the raw form only D is read; the standard form reads Q, D and the
        /// three parameter sets.
        /// </summary>
        public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
        {
            byte[] ATmpArray = null;

            try
            {
                // Unlike ImportPublic, Params are applied before clearing, and ClearSecret empties
                // only D. The curve, the parameter sets and any public point survive, while a D
                // passed in Params is emptied again.
                if (Params != null)
                    for (int i = 0, stop = Params.Count - 1; i <= stop; i++)
                        SetKeyProp
                                (Params.get_OIDs(i), Params[i]);

                ClearSecret();

                if (GetBoolParameter(Params, SB_KEYPROP_STD_FORMAT, false) == true)
                {
                    var ATag = new TElASN1ConstrainedTag();
                    try
                    {
                        if (ATag.LoadFromBuffer(Buffer, StartIndex, Size) && ATag.Count == 1 && ATag.GetField(0).CheckType((48 | 32), true))
                        {
                            TElASN1ConstrainedTag ASubTag;
                            ASubTag = ((TElASN1ConstrainedTag)ATag.GetField(0));

                            // Four children are expected: the AlgorithmIdentifier SEQUENCE, the
                            // OID SEQUENCE, the Q OCTET STRING and then the D OCTET STRING.
                            if (ASubTag.Count == 4 && ASubTag.GetField(0).CheckType((48 | 32), true) && ASubTag.GetField(1).CheckType((48 | 32), true) && ASubTag.GetField(2).CheckType(4, false) && ASubTag.GetField(3).CheckType(4, false))

                            {
                                byte[] AAlgorithm = null;
                                byte[] AParams = null;

                                if (SBPKCS7Utils.ProcessAlgorithmIdentifier(((TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)ASubTag).GetField(0))), ref AAlgorithm, ref AParams, false) != 0)
                                    throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");

                                if (!SBUtils.CompareContent(AAlgorithm, SBConstants.SB_OID_GOST_R3410_2001))
                                    throw new EElBuiltInCryptoProviderError(88085, "Unsupported key format");

                                if (((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)ASubTag.GetField(1))).Count != 3
                                    || !((TElASN1ConstrainedTag)ASubTag.GetField(1)).GetField(0)
                                    .CheckType(6, false)
                                    || !((TElASN1ConstrainedTag)ASubTag.GetField(1)).GetField(1)
                                    .CheckType(6, false)
                                    || !((TElASN1ConstrainedTag)ASubTag.GetField(1)).GetField(2)
                                    .CheckType(6, false))
                                    throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");

                                // The same curve, digest and encryption extraction as in
                                // ImportPublic; LoadParamset rejects an unknown curve with 88077.
                                FParamSet = ((TElASN1SimpleTag)(((TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)ASubTag).GetField(1))).GetField(0))).Content;
                                LoadParamset(FParamSet);
                                FDigestParamSet = ((TElASN1SimpleTag)(((TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)ASubTag).GetField(1))).GetField(1))).Content;
                                FEncryptionParamSet = ((TElASN1SimpleTag)(((TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)ASubTag).GetField(1))).GetField(2))).Content;

                                SetKeyProp(SB_KEYPROP_EC_Q, ((TElASN1SimpleTag)(((TElASN1ConstrainedTag)ASubTag).GetField(2))).Content);
                                // D is stored as carried, with no ChangeByteOrder, unlike the raw
                                // branch below.
                                SetKeyProp(SB_KEYPROP_EC_D, ((TElASN1SimpleTag)(((TElASN1ConstrainedTag)ASubTag).GetField(3))).Content);
                            }
                            else
                                throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
                        }
                        else
                            throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
                    }
                    finally
                    {
                        object ATagObject = ATag;
                        SBUtils.FreeAndNil(ref ATagObject);
                    }
                }
                else
                {
                    // With Size 0 nothing is stored, so D stays empty and the secret flag stays
                    // false after ClearSecret.
                    SBUtils.SetLength(ref ATmpArray, Size);

                    if (Size > 0)
                    {
                        SBUtils.SBMove(Buffer, StartIndex, ATmpArray, 0, Size);
                        // Raw D passes through ChangeByteOrder before it is stored, the inverse of
                        // what raw ExportSecret applies.
                        SetKeyProp(SB_KEYPROP_EC_D, (SBUtils.ChangeByteOrder(ATmpArray)));
                    }
                }
            }
            finally
            {
                SBUtils.ReleaseArray(ref ATmpArray);
            }
        }

        /// <summary>
        /// Size is in/out. On input it is the caller's room; on output it is the bytes written or,
        /// when the room is too small, the size needed.
        /// </summary>
        public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
        {
            byte[] AQX = null;
            byte[] AQY = null;
            byte[] ATmpArray = null;

            try
            {
                if (GetBoolParameter(Params, SB_KEYPROP_STD_FORMAT, false) == true)
                {
                    // Called for its side effect: it rebuilds FQ from the current coordinates, so
                    // the size estimate below uses the real Q length.
                    GetKeyProp(SB_KEYPROP_EC_Q);

                    // The estimate adds a fixed 80 to the content lengths. For example, parameter
                    // OIDs totalling 27 bytes plus a 64-byte Q give 171.
                    int ARequiredSize = (FParamSet != null ? FParamSet.Length : 0) + (FQ != null ? FQ.Length : 0) + (FDigestParamSet != null ? FDigestParamSet.Length : 0) + (FEncryptionParamSet != null ? FEncryptionParamSet.Length : 0) + 80;

                    // In the standard format, Size 0 is a size query that returns the estimate. A
                    // nonzero Size below the estimate throws 88080 instead.
                    if (ARequiredSize <= Size)
                    {
                        var ATag = new TElASN1ConstrainedTag();
                        try
                        {
                            // Builds the same layout that ImportPublic parses, so output from this
                            // branch can be imported back.
                            ATag.TagId = 48;

                            TElASN1ConstrainedTag ASubTag;
                            ASubTag = ((TElASN1ConstrainedTag)ATag.GetField(ATag.AddField(true)));
                            ASubTag.TagId = 48;
                            // The algorithm identifier is written with empty parameters; the
                            // parameter sets follow in their own SEQUENCE.
                            SBPKCS7Utils.SaveAlgorithmIdentifier(ASubTag, SBConstants.SB_OID_GOST_R3410_2001, SBUtils.EmptyArray(), 0, true);

                            ASubTag = ((TElASN1ConstrainedTag)ATag.GetField(ATag.AddField(true)));
                            ASubTag.TagId = 48;

                            TElASN1SimpleTag AField;
                            AField = ((TElASN1SimpleTag)ASubTag.GetField(ASubTag.AddField(false)));
                            AField.TagId = 6;
                            AField.Content = FParamSet;

                            AField = ((TElASN1SimpleTag)ASubTag.GetField(ASubTag.AddField(false)));
                            AField.TagId = 6;
                            AField.Content = FDigestParamSet;

                            AField = ((TElASN1SimpleTag)ASubTag.GetField(ASubTag.AddField(false)));
                            AField.TagId = 6;
                            AField.Content = FEncryptionParamSet;

                            AField = ((TElASN1SimpleTag)ATag.GetField(ATag.AddField(false)));
                            AField.TagId = 4;
                            // Q is read fresh from the coordinates as a 64-byte blob when both are
                            // present, and is empty when neither is set.
                            AField.Content = GetKeyProp(SB_KEYPROP_EC_Q);

                            if (!ATag.SaveToBuffer(ref Buffer, ref Size))
                                throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
                        }
                        finally
                        {
                            object ATagObject = ATag;
                            SBUtils.FreeAndNil(ref ATagObject);
                        }
                    }
                    else
                        if (Size == 0)
                        Size = ARequiredSize;
                    else
                        throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
                }
                else
                {
                    // In the raw form, a key without a public part reports Size 0 and writes
                    // nothing.
                    if (!FPublicKey)
                    {
                        Size = 0;
                        return;
                    }

                    // The coordinates go through ChangeByteOrder and are laid out as X then Y, the
                    // same blob layout that raw ImportPublic expects.
                    AQX = SBUtils.ChangeByteOrder(GetKeyProp(SB_KEYPROP_EC_QX));
                    AQY = SBUtils.ChangeByteOrder(GetKeyProp(SB_KEYPROP_EC_QY));

                    // determining output buffer size
                    if ((AQX != null ? AQX.Length : 0) + (AQY != null ? AQY.Length : 0) > Size)
                    {
                        Size = (AQX != null ? AQX.Length : 0) + (AQY != null ? AQY.Length : 0);
                        return;
                    }

                    SBUtils.SetLength(ref ATmpArray, (AQX != null ? AQX.Length : 0) + (AQY != null ? AQY.Length : 0));

                    SBUtils.SBMove(AQX, 0, ATmpArray, 0, (AQX != null ? AQX.Length : 0));
                    SBUtils.SBMove(AQY, 0, ATmpArray, (AQX != null ? AQX.Length : 0), (AQY != null ? AQY.Length : 0));

                    Size = (ATmpArray != null ? ATmpArray.Length : 0);
                    // Data is written at StartIndex, and Size now holds the exact byte count.
                    SBUtils.SBMove(ATmpArray, 0, Buffer, StartIndex, Size);
                }
            }
            finally
            {
                SBUtils.ReleaseArray(ref AQX);
                SBUtils.ReleaseArray(ref AQY);
                SBUtils.ReleaseArray(ref ATmpArray);
            }
        }

        /// <summary>
        /// The same size protocol as ExportPublic. A key without a secret part reports Size 0 in
        /// both formats.
        /// </summary>
        public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
        {
            byte[] ATmpArray = null;

            try
            {
                if (!FSecretKey)
                {
                    Size = 0;
                    return;
                }

                if (GetBoolParameter(Params, SB_KEYPROP_STD_FORMAT, false) == true)
                {
                    // Refreshes FQ so that its length in the estimate below matches the current
                    // coordinates.
                    GetKeyProp(SB_KEYPROP_EC_Q);

                    // Like the public estimate, but it also counts the length of D.
                    int ARequiredSize = (FParamSet != null ? FParamSet.Length : 0) + (FD != null ? FD.Length : 0) + (FQ != null ? FQ.Length : 0) + (FDigestParamSet != null ? FDigestParamSet.Length : 0) + (FEncryptionParamSet != null ? FEncryptionParamSet.Length : 0) + 80;

                    if (ARequiredSize <= Size)
                    {
                        var ATag = new TElASN1ConstrainedTag();
                        try
                        {
                            ATag.TagId = 48;

                            TElASN1ConstrainedTag ASubTag;
                            ASubTag = ((TElASN1ConstrainedTag)ATag.GetField(ATag.AddField(true)));
                            ASubTag.TagId = 48;
                            SBPKCS7Utils.SaveAlgorithmIdentifier(ASubTag, SBConstants.SB_OID_GOST_R3410_2001, SBUtils.EmptyArray(), 0, true);

                            ASubTag = ((TElASN1ConstrainedTag)ATag.GetField(ATag.AddField(true)));
                            ASubTag.TagId = 48;

                            TElASN1SimpleTag AField;
                            AField = ((TElASN1SimpleTag)ASubTag.GetField(ASubTag.AddField(false)));
                            AField.TagId = 6;
                            AField.Content = FParamSet;

                            AField = ((TElASN1SimpleTag)ASubTag.GetField(ASubTag.AddField(false)));
                            AField.TagId = 6;
                            AField.Content = FDigestParamSet;

                            AField = ((TElASN1SimpleTag)ASubTag.GetField(ASubTag.AddField(false)));
                            AField.TagId = 6;
                            AField.Content = FEncryptionParamSet;

                            AField = ((TElASN1SimpleTag)ATag.GetField(ATag.AddField(false)));
                            AField.TagId = 4;
                            AField.Content = GetKeyProp(SB_KEYPROP_EC_Q);

                            AField = ((TElASN1SimpleTag)ATag.GetField(ATag.AddField(false)));
                            AField.TagId = 4;
                            // D is written as stored, with no byte-order change, which matches the
                            // standard branch of ImportSecret.
                            AField.Content = GetKeyProp(SB_KEYPROP_EC_D);

                            if (!ATag.SaveToBuffer(ref Buffer, ref Size))
                                throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
                        }
                        finally
                        {
                            object ATagObject = ATag;
                            SBUtils.FreeAndNil(ref ATagObject);
                        }
                    }
                    else
                        if (Size == 0)
                        Size = ARequiredSize;
                    else
                        throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
                }
                else
                {
                    // Raw D goes through ChangeByteOrder, the inverse of raw ImportSecret.
                    ATmpArray = SBUtils.ChangeByteOrder(GetKeyProp(SB_KEYPROP_EC_D));

                    // Too little room reports the needed size and returns without writing or
                    // throwing.
                    if ((ATmpArray != null ? ATmpArray.Length : 0) > Size)
                    {
                        Size = (ATmpArray != null ? ATmpArray.Length : 0);
                        return;
                    }

                    Size = (ATmpArray != null ? ATmpArray.Length : 0);
                    SBUtils.SBMove(ATmpArray, 0, Buffer, StartIndex, Size);
                }
            }
            finally
            {
                SBUtils.ReleaseArray(ref ATmpArray);
            }
        }

        /// <summary>
        /// The constructor resets the new key to defaults. Every field is then copied as a separate
        /// array, so later changes to either key do not affect the other. Params are not read.
        /// </summary>
        public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
        {
            TElBuiltInGOST34102001CryptoKey Result;
            Result = new TElBuiltInGOST34102001CryptoKey(FCryptoProvider);

            Result.FD = SBUtils.CloneArray(FD);
            Result.FQ = SBUtils.CloneArray(FQ);
            Result.FQX = SBUtils.CloneArray(FQX);
            Result.FQY = SBUtils.CloneArray(FQY);
            Result.FSecretKey = FSecretKey;
            Result.FPublicKey = FPublicKey;
            Result.FParamSet = SBUtils.CloneArray(FParamSet);
            // This points the clone's own domain parameters at the copied curve OID. It also
            // clears the clone's cache, which is why the cache fields are copied only afterwards.
            Result.LoadParamset(Result.FParamSet);
            Result.FDigestParamSet = SBUtils.CloneArray(FDigestParamSet);
            Result.FEncryptionParamSet = SBUtils.CloneArray(FEncryptionParamSet);
            Result.FKeyValidityIsCached = FKeyValidityIsCached;
            Result.FCachedKeyValidity = FCachedKeyValidity;

            return Result;
        }

        /// <summary>
        /// Makes a full clone and then strips D, so the copy keeps the public point and all three
        /// parameter sets.
        /// </summary>
        public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)
        {
            TElBuiltInGOST34102001CryptoKey Result;

            var AClone = Clone(Params);
            Result = AClone as TElBuiltInGOST34102001CryptoKey;
            Result.ClearSecret();

            return AClone;
        }

        public override void ClearPublic()
        {
            // Clearing the public part runs a full Reset, which also drops D and restores the
            // default parameter sets.
            Reset();
        }

        public override void ClearSecret()
        {
            // D becomes an empty array rather than null. The public point and parameter sets are
            // untouched.
            FD = SBUtils.EmptyArray();
            FSecretKey = false;

            FKeyValidityIsCached = false;
            FCachedKeyValidity = false;
        }

        /// <summary>
        /// Params are ignored, and D is compared unless PublicOnly is set. The other key is read
        /// through GetKeyProp, so its coordinates must be in the same stored byte order as this
        /// key's.
        /// </summary>
        public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = null)
        {
            bool Result;
            byte[] ATmpArray0 = default;

            try
            {
                Result = false;
                //Parameters not supported

                if (Algorithm != Source.Algorithm)
                    return Result;

                Result = true;

                ATmpArray0 = Source.GetKeyProp(SB_KEYPROP_EC_D);
                // Unless PublicOnly is set, D must match in length and in every byte; two keys
                // that both have an empty D pass this step.
                Result = Result && (PublicOnly || ((FD != null ? FD.Length : 0) == (ATmpArray0 != null ? ATmpArray0.Length : 0) && CompareMem(FD, 0, ATmpArray0, 0, (FD != null ? FD.Length : 0))));

                ATmpArray0 = Source.GetKeyProp(SB_KEYPROP_EC_QX);
                // Lengths are compared before CompareMem, so CompareMem only ever spans equal
                // lengths. A single mismatch anywhere makes the whole result false.
                Result = Result && (FQX != null ? FQX.Length : 0) == (ATmpArray0 != null ? ATmpArray0.Length : 0) && CompareMem(FQX, 0, ATmpArray0, 0, (FQX != null ? FQX.Length : 0));

                ATmpArray0 = Source.GetKeyProp(SB_KEYPROP_EC_QY);
                Result = Result && (FQY != null ? FQY.Length : 0) == (ATmpArray0 != null ? ATmpArray0.Length : 0) && CompareMem(FQY, 0, ATmpArray0, 0, (FQY != null ? FQY.Length : 0));

                ATmpArray0 = Source.GetKeyProp(SB_KEYPROP_GOST_R3410_PARAMSET);
                // The curve, digest and encryption OIDs must each be byte-equal to this key's
                // values.
                Result = Result && SBUtils.CompareContent(ATmpArray0, FParamSet);

                ATmpArray0 = Source.GetKeyProp(SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET);
                Result = Result && SBUtils.CompareContent(ATmpArray0, FDigestParamSet);

                ATmpArray0 = Source.GetKeyProp(SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET);
                Result = Result && SBUtils.CompareContent(ATmpArray0, FEncryptionParamSet);
            }
            finally
            {
                SBUtils.ReleaseArray(ref ATmpArray0);
            }

            return Result;
        }

        /// <summary>
        /// Compares the same data as Equals with PublicOnly set: algorithm, coordinates and the
        /// three parameter sets. D is never read.
        /// </summary>
        public override bool Matches(TElCustomCryptoKey Source, TElCPParameters Params = null)
        {
            bool Result;
            byte[] ATmpArray0 = default;

            try
            {
                Result = false;
                //Parameters not supported

                if (Algorithm != Source.Algorithm)
                    return Result;

                Result = true;

                ATmpArray0 = Source.GetKeyProp(SB_KEYPROP_EC_QX);
                Result = Result && (FQX != null ? FQX.Length : 0) == (ATmpArray0 != null ? ATmpArray0.Length : 0) && CompareMem(FQX, 0, ATmpArray0, 0, (FQX != null ? FQX.Length : 0));

                ATmpArray0 = Source.GetKeyProp(SB_KEYPROP_EC_QY);
                Result = Result && (FQY != null ? FQY.Length : 0) == (ATmpArray0 != null ? ATmpArray0.Length : 0) && CompareMem(FQY, 0, ATmpArray0, 0, (FQY != null ? FQY.Length : 0));

                ATmpArray0 = Source.GetKeyProp(SB_KEYPROP_GOST_R3410_PARAMSET);
                Result = Result && SBUtils.CompareContent(ATmpArray0, FParamSet);

                ATmpArray0 = Source.GetKeyProp(SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET);
                Result = Result && SBUtils.CompareContent(ATmpArray0, FDigestParamSet);

                ATmpArray0 = Source.GetKeyProp(SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET);
                Result = Result && SBUtils.CompareContent(ATmpArray0, FEncryptionParamSet);
            }
            finally
            {
                SBUtils.ReleaseArray(ref ATmpArray0);
            }

            return Result;
        }

        /// <summary>
        /// Dispatches on the PropID bytes. Array results are clones, so callers can change them
        /// freely, and unknown IDs fall through to the base class. Default is used only for the
        /// curve OID here; other missing values come back null.
        /// </summary>
        public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
        {
            byte[] Result = null;
            byte[] AParameters = null;
            byte[] ATemp = null;

            SBUtils.SetLength(ref AParameters, 0);
            SBUtils.SetLength(ref ATemp, 0);

            if (SBUtils.CompareContent(PropID, SB_KEYPROP_EC_CURVE))
            {
                // An empty curve OID yields the caller's Default.
                if ((FParamSet != null ? FParamSet.Length : 0) > 0)
                    Result = SBUtils.CloneArray(FParamSet);
                else
                    Result = Default;
            }
            else
                if (SBUtils.CompareContent(PropID, SB_KEYPROP_EC_CURVE_INT))
            {
                Result = GetBufferFromInteger(FDomainParameters.Curve);
            }
            else
                if (SBUtils.CompareContent(PropID, SB_KEYPROP_EC_FIELD))
            {
                // Returns the custom-field OID only when Field equals 24832; any other field value
                // yields null.
                if (FDomainParameters.Field == 24832)
                    Result = SB_OID_FLD_CUSTOM;
            }
            else
                    if (SBUtils.CompareContent(PropID, SB_KEYPROP_EC_FIELD_INT))
            {
                Result = GetBufferFromInteger(FDomainParameters.Field);
            }
            else
                        if (SBUtils.CompareContent(PropID, SB_KEYPROP_EC_FIELD_BITS))
            {
                Result = GetBufferFromInteger(FDomainParameters.FieldBits);
            }
            else
                            if (SBUtils.CompareContent(PropID, SB_KEYPROP_EC_SUBGROUP_BITS))
            {
                Result = GetBufferFromInteger(FDomainParameters.SubgroupBits);
            }
            else
                                if (SBUtils.CompareContent(PropID, SB_KEYPROP_EC_QX))
            {
                Result = SBUtils.CloneArray(FQX);
            }
            else
                                    if (SBUtils.CompareContent(PropID, SB_KEYPROP_EC_QY))
            {
                Result = SBUtils.CloneArray(FQY);
            }
            else
                                        if (SBUtils.CompareContent(PropID, SB_KEYPROP_EC_Q))
            {
                // Rebuilds FQ on every call as X then Y, each passed through ChangeByteOrder, the
                // inverse of the split in SetKeyProp(EC_Q). Two 32-byte coordinates give a 64-byte
                // result.
                SBUtils.SetLength(ref FQ, (FQX != null ? FQX.Length : 0) + (FQY != null ? FQY.Length : 0));
                AParameters = SBUtils.ChangeByteOrder(FQX);
                ATemp = SBUtils.ChangeByteOrder(FQY);
                SBUtils.SBMove(AParameters, 0, FQ, 0, (AParameters != null ? AParameters.Length : 0));
                SBUtils.SBMove(ATemp, 0, FQ, (AParameters != null ? AParameters.Length : 0), (ATemp != null ? ATemp.Length : 0));
                Result = SBUtils.CloneArray(FQ);
            }
            else
                                            if (SBUtils.CompareContent(PropID, SB_KEYPROP_EC_D))
            {
                Result = SBUtils.CloneArray(FD);
            }
            else
                                                if (SBUtils.CompareContent(PropID, SB_KEYPROP_EC_P))
            {
                // Each domain component returns null when it is empty, not Default.
                if ((FDomainParameters.P != null ? FDomainParameters.P.Length : 0) > 0)
                    Result = SBUtils.CloneArray(FDomainParameters.P);
            }
            else
                                                    if (SBUtils.CompareContent(PropID, SB_KEYPROP_EC_A))
            {
                if ((FDomainParameters.A != null ? FDomainParameters.A.Length : 0) > 0)
                    Result = SBUtils.CloneArray(FDomainParameters.A);
            }
            else
                                                        if (SBUtils.CompareContent(PropID, SB_KEYPROP_EC_B))
            {
                if ((FDomainParameters.B != null ? FDomainParameters.B.Length : 0) > 0)
                    Result = SBUtils.CloneArray(FDomainParameters.B);
            }
            else
                                                            if (SBUtils.CompareContent(PropID, SB_KEYPROP_EC_N))
            {
                if ((FDomainParameters.N != null ? FDomainParameters.N.Length : 0) > 0)
                    Result = SBUtils.CloneArray(FDomainParameters.N);
            }
            else
                                                                if (SBUtils.CompareContent(PropID, SB_KEYPROP_EC_X))
            {
                if ((FDomainParameters.X != null ? FDomainParameters.X.Length : 0) > 0)
                    Result = SBUtils.CloneArray(FDomainParameters.X);
            }
            else
                                                                    if (SBUtils.CompareContent(PropID, SB_KEYPROP_EC_Y))
            {
                if ((FDomainParameters.Y != null ? FDomainParameters.Y.Length : 0) > 0)
                    Result = SBUtils.CloneArray(FDomainParameters.Y);
            }
            else
                                                                        if (SBUtils.CompareContent(PropID, SB_KEYPROP_GOST_R3410_PARAMSET))
            {
                // The same bytes as the curve property, but with no fallback to Default.
                Result = SBUtils.CloneArray(FParamSet);
            }
            else
                                                                            if (SBUtils.CompareContent(PropID, SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
            {
                Result = SBUtils.CloneArray(FDigestParamSet);
            }
            else
                                                                                if (SBUtils.CompareContent(PropID, SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
            {
                Result = SBUtils.CloneArray(FEncryptionParamSet);
            }
            else
                Result = base.GetKeyProp(PropID, Default);

            SBUtils.ReleaseArray(ref AParameters);
            SBUtils.ReleaseArray(ref ATemp);

            return Result;
        }

        /// <summary>
        /// Every call clears the validity cache, even for properties that the base class handles.
        /// </summary>
        public override void SetKeyProp(byte[] PropID, byte[] Value)
        {
            FKeyValidityIsCached = false;
            FCachedKeyValidity = false;

            if (SBUtils.CompareContent(PropID, SB_KEYPROP_EC_CURVE))
            {
                // Both the curve ID and the parameter-set ID store the OID and validate it through
                // LoadParamset, which throws 88077 for an unknown curve.
                FParamSet = SBUtils.CloneArray(Value);
                LoadParamset(FParamSet);
            }
            else
                if (SBUtils.CompareContent(PropID, SB_KEYPROP_EC_QX))
            {
                // The public flag is raised only once both coordinates are non-empty, so setting
                // QX and then QY raises it on the second call. Empty values never lower it.
                FQX = SBUtils.CloneArray(Value);
                if ((FQY != null ? FQY.Length : 0) > 0)
                    FPublicKey = true;
            }
            else
                    if (SBUtils.CompareContent(PropID, SB_KEYPROP_EC_QY))
            {
                FQY = SBUtils.CloneArray(Value);
                if ((FQX != null ? FQX.Length : 0) > 0)
                    FPublicKey = true;
            }
            else
                        if (SBUtils.CompareContent(PropID, SB_KEYPROP_EC_Q))
            {
                // Q must be exactly 64 bytes. The check comes before any field is touched, so a
                // rejected value leaves the key unchanged.
                if ((Value != null ? Value.Length : 0) != 64)
                    throw new EElCryptoKeyError(88077, "Invalid property value");

                SBUtils.SetLength(ref FQ, (Value != null ? Value.Length : 0));
                // Each coordinate gets half the blob: 64 >> 1 = 32 bytes for X from offset 0 and
                // 32 bytes for Y from offset 32.
                SBUtils.SetLength(ref FQX, (Value != null ? Value.Length : 0) >> 1);
                SBUtils.SetLength(ref FQY, (Value != null ? Value.Length : 0) >> 1);
                SBUtils.SBMove(Value, 0, FQ, 0, (Value != null ? Value.Length : 0));
                SBUtils.SBMove(Value, 0, FQX, 0, (FQX != null ? FQX.Length : 0));
                SBUtils.SBMove(Value, (FQX != null ? FQX.Length : 0), FQY, 0, (FQY != null ? FQY.Length : 0));
                // Only the coordinates pass through ChangeByteOrder; FQ keeps the blob exactly as
                // given.
                FQX = SBUtils.ChangeByteOrder(FQX);
                FQY = SBUtils.ChangeByteOrder(FQY);
                FPublicKey = true;
            }
            else
                            if (SBUtils.CompareContent(PropID, SB_KEYPROP_EC_D))
            {
                FD = SBUtils.CloneArray(Value);
                // The secret flag is raised even when Value is empty.
                FSecretKey = true;
            }
            else
                                if (SBUtils.CompareContent(PropID, SB_KEYPROP_GOST_R3410_PARAMSET))
            {
                FParamSet = SBUtils.CloneArray(Value);
                LoadParamset(FParamSet);
            }
            else
                                    if (SBUtils.CompareContent(PropID, SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
            {
                // The digest and encryption parameter sets are stored without any check.
                FDigestParamSet = SBUtils.CloneArray(Value);
            }
            else
                                        if (SBUtils.CompareContent(PropID, SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
            {
                FEncryptionParamSet = SBUtils.CloneArray(Value);
            }
            else
                                        {
                base.SetKeyProp(PropID, Value);
            }
        }

        public override TElCustomCryptoKey.MetaClass GetMetaClass()
        {
            // Returns the one shared descriptor for this key class.
            return MetaClass.Instance;
        }

        public class MetaClass : TElBuiltInCryptoKey.MetaClass
        {
            public static readonly MetaClass Instance;

            protected MetaClass() : base()
            {
            }

            static MetaClass()
            {
                Instance = new MetaClass();
            }

            public override Type ActualType()
            {
                return typeof(TElBuiltInGOST34102001CryptoKey);
            }

            public override object @new(TElCustomCryptoProvider CryptoProvider)
            {
                return new TElBuiltInGOST34102001CryptoKey(CryptoProvider);
            }
        }
    }
}
