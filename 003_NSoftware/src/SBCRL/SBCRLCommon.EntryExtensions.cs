/*
 * Models the extensions attached to a single CRL entry and converts them to and from an ASN.1 tag
 * tree. The file also holds shared constants, a lazily created CRL object factory and the CRL
 * exception type. LoadFromTag walks a SEQUENCE of extension SEQUENCEs and hands each OID, critical
 * flag and OCTET STRING payload to AddExtension. AddExtension routes the four known entry
 * extensions into dedicated objects and flags them in the FIncluded bitmask, and keeps every other
 * extension in a list. SaveToTag writes the flagged known extensions first and the listed ones
 * after, and Assign copies by saving a source and loading the result back. The reason code and CRL
 * number classes encode and decode their DER payload bytes directly.
 */
using System;
using SBConstants;
using SBASN1Tree;
using SBBaseClasses;
using SBX509Ext;
using SBUtils;
using System.Collections;

#pragma warning disable 1591, 660, 661
#region Global Declarations
namespace SBCRL
{
    /// <summary>
    /// Holds the constants of this namespace. The crl* flags form two separate bitmasks that reuse
    /// the same values: one group runs from crlAuthorityKeyIdentifier to
    /// crlIssuingDistributionPoint (1 to 16), and the other from crlReasonCode to
    /// crlCertificateIssuer (1 to 8). Only the second group is tested by TElCRLEntryExtensions in
    /// this code, so a value of 1 names a different extension depending on which mask it is read
    /// against.
    /// </summary>
    public class __Global
    {
        /// <summary>
        /// Indicates that no specific instruction has been included in this entry.
        /// </summary>
        public const TElInstructionCode icNone = TElInstructionCode.icNone;
        /// <summary>
        /// Indicates that the certificate should be reverted to its issuer.
        /// </summary>
        public const TElInstructionCode icCallIssuer = TElInstructionCode.icCallIssuer;
        /// <summary>
        /// Indicates that this certificate should be rejected.
        /// </summary>
        public const TElInstructionCode icReject = TElInstructionCode.icReject;
        /// <summary>
        /// Default objects creation mode.
        /// </summary>
        public const TSBCRLObjectFactoryMode cofmDefault = TSBCRLObjectFactoryMode.cofmDefault;
        /// <summary>
        /// Raw certificates are preferred (if possible).
        /// </summary>
        public const TSBCRLObjectFactoryMode cofmPreferRaw = TSBCRLObjectFactoryMode.cofmPreferRaw;
        /// <summary>
        /// Standard certificates are preferred (if possible).
        /// </summary>
        public const TSBCRLObjectFactoryMode cofmPreferStandard = TSBCRLObjectFactoryMode.cofmPreferStandard;
        /// <summary>
        /// 8705
        /// The CRL has invalid format.
        /// </summary>
		public const int SB_CRL_ERROR_INVALID_FORMAT = 8705;
        /// <summary>
        /// 8706
        /// The certificate or a CRL is not signed using a supported signature algorithm.
        /// </summary>
        public const int SB_CRL_ERROR_BAD_SIGNATURE_ALGORITHM = 8706;
        /// <summary>
        /// 8707
        /// Issuer of the CRL could not be found or verified.
        /// </summary>
        public const int SB_CRL_ERROR_INVALID_ISSUER = 8707;
        /// <summary>
        /// 8708
        /// The CRL's signature could not be verified.
        /// </summary>
        public const int SB_CRL_ERROR_INVALID_SIGNATURE = 8708;
        /// <summary>
        /// 8709
        /// Unsupported CRL version (V3 or above).
        /// </summary>
        public const int SB_CRL_ERROR_UNSUPPORTED_VERSION = 8709;
        /// <summary>
        /// 8710
        /// The CRL was signed using unsupported algorithm.
        /// </summary>
        public const int SB_CRL_ERROR_UNSUPPORTED_ALGORITHM = 8710;
        /// <summary>
        /// 8711
        /// The CRL was signed using invalid certificate.
        /// </summary>
        public const int SB_CRL_ERROR_INVALID_CERTIFICATE = 8711;
        /// <summary>
        /// 8712
        /// An entry or extension already exists in the list.
        /// </summary>
        public const int SB_CRL_ERROR_ALREADY_EXISTS = 8712;
        /// <summary>
        /// 8713
        /// An entry or extension was not found in the list.
        /// </summary>
        public const int SB_CRL_ERROR_NOT_FOUND = 8713;
        /// <summary>
        /// 8714
        /// Private key is not found.
        /// </summary>
        public const int SB_CRL_ERROR_PRIVATE_KEY_NOT_FOUND = 8714;
        /// <summary>
        /// 8715
        /// CRL can not be signed using the specified certificate.
        /// </summary>
        public const int SB_CRL_ERROR_UNSUPPORTED_CERTIFICATE = 8715;
        /// <summary>
        /// 8716
        /// Internal error.
        /// </summary>
        public const int SB_CRL_ERROR_INTERNAL_ERROR = 8716;
        /// <summary>
        /// 8717
        /// Buffer is too small.
        /// </summary>
        public const int SB_CRL_ERROR_BUFFER_TOO_SMALL = 8717;
        /// <summary>
        /// 8718
        /// Nothing to verify.
        /// </summary>
        public const int SB_CRL_ERROR_NOTHING_TO_VERIFY = 8718;
        /// <summary>
        /// 8719
        /// No signed CRL data found.
        /// </summary>
        public const int SB_CRL_ERROR_NO_SIGNED_CRL_FOUND = 8719;
        /// <summary>
        /// 8720
        /// Unexpected operation: class is abstract.
        /// </summary>
        public const int SB_CRL_ERROR_ABSTRACT_ERROR = 8720;
        /// <summary>
        /// Authority Key Identifier
        /// </summary>
		public const short crlAuthorityKeyIdentifier = 1;
        /// <summary>
        /// Issuer Alternative Name
        /// </summary>
        public const short crlIssuerAlternativeName = 2;
        /// <summary>
        /// CRL Number is present in the CRL or its entry.
        /// </summary>
        public const short crlCRLNumber = 4;
        /// <summary>
        /// The list is a delta CRL
        /// </summary>
        public const short crlDeltaCRLIndicator = 8;
        /// <summary>
        /// Issuing Distribution Point is present in the CRL or its entry.
        /// </summary>
        public const short crlIssuingDistributionPoint = 16;
        /// <summary>
        /// Reason Code is included.
        /// </summary>
        public const short crlReasonCode = 1;
        /// <summary>
        /// Hold Instruction Code is included.
        /// </summary>
        public const short crlHoldInstructionCode = 2;
        /// <summary>
        /// Invalidity Date is included.
        /// </summary>
        public const short crlInvalidityDate = 4;
        /// <summary>
        /// Certificate Issuer is included.
        /// </summary>
        public const short crlCertificateIssuer = 8;
        /// <summary>
        /// Unknown crl file format.
        /// </summary>
        public const int crlfUnknown = 0;
        /// <summary>
        /// File is in DER format.
        /// </summary>
        public const int crlfDER = 1;
        /// <summary>
        /// File is in text PEM format.
        /// </summary>
        public const int crlfPEM = 2;
        internal const double YEAR2050 = 54789.0;
        internal const string SInvalidCRL = "Invalid CRL";
        /// <summary>
        /// Message thrown by TElCRLNumberCRLExtension.GetNumber when the stored number has five or
        /// more bytes.
        /// </summary>
        internal const string SNumberTooLong = "Number is too long to fit into 32 bit integer";
        internal const string SInvalidCRLEntry = "Invalid CRL entry";
        internal const string SCannotCloneAbstractObject = "Cannot clone abstract CRL object";
        /// <summary>
        /// Message used by TElCRLObjectFactory.CreateDefaultCRLObject when Mode holds a value other
        /// than the three cases it handles.
        /// </summary>
        internal const string SInconsistentCRLFactoryMode = "Inconsistent CRL factory mode";

        /// <summary>
        /// Returns the process-wide factory, creating it on first use. The outer null test lets
        /// later calls skip the lock. The test is repeated inside the global lock so that two
        /// threads that both pass the first test still create and register only one instance.
        /// </summary>
        public static TElCRLObjectFactory CRLObjectFactory()
        {
            if (G_CRLObjectFactory == null)
            {
                SBUtils.__Global.AcquireGlobalLock();
                try
                {
                    if (G_CRLObjectFactory == null)
                    {
                        G_CRLObjectFactory = new TElCRLObjectFactory();
                        SBUtils.__Global.RegisterGlobalObject(G_CRLObjectFactory);
                    }
                }
                finally
                {
                    // Released in finally so that an exception from the constructor or from
                    // registration does not leave the global lock held.
                    SBUtils.__Global.ReleaseGlobalLock();
                }
            }
            return G_CRLObjectFactory;
        }

        /// <summary>
        /// Raw OID content bytes without tag and length. AddExtension compares incoming OIDs byte
        /// for byte against the entry-extension ones, and the GetOID overrides return them.
        /// </summary>
        internal static SBConstants.TByteArrayConst SB_OID_EXT_AUTHORITYKEYIDENTIFIER = (SBConstants.TByteArrayConst)"U\u001D#";
        internal static SBConstants.TByteArrayConst SB_OID_EXT_ISSUERALTERNATIVENAME = (SBConstants.TByteArrayConst)"U\u001D\u0012";
        internal static SBConstants.TByteArrayConst SB_OID_EXT_CRLNUMBER = (SBConstants.TByteArrayConst)"U\u001D\u0014";
        internal static SBConstants.TByteArrayConst SB_OID_EXT_DELTACRLINDICATOR = (SBConstants.TByteArrayConst)"U\u001D\u001B";
        internal static SBConstants.TByteArrayConst SB_OID_EXT_ISSUINGDISTRIBUTIONPOINT = (SBConstants.TByteArrayConst)"U\u001D\u001C";
        internal static SBConstants.TByteArrayConst SB_OID_EXT_REASONCODE = (SBConstants.TByteArrayConst)"U\u001D\u0015";
        internal static SBConstants.TByteArrayConst SB_OID_EXT_HOLDINSTRUCTIONCODE = (SBConstants.TByteArrayConst)"U\u001D\u0017";
        internal static SBConstants.TByteArrayConst SB_OID_EXT_INVALIDITYDATE = (SBConstants.TByteArrayConst)"U\u001D\u0018";
        internal static SBConstants.TByteArrayConst SB_OID_EXT_CERTIFICATEISSUER = (SBConstants.TByteArrayConst)"U\u001D\u001D";
        /// <summary>
        /// Backing field of CRLObjectFactory; it stays null until the first call to that method.
        /// </summary>
        internal static TElCRLObjectFactory G_CRLObjectFactory = null;
        internal static SBConstants.TByteArrayConst SB_OID_EXT_HIC_NONE = (SBConstants.TByteArrayConst)"";
        internal static SBConstants.TByteArrayConst SB_OID_EXT_HIC_CALLISSUER = (SBConstants.TByteArrayConst)"";
        internal static SBConstants.TByteArrayConst SB_OID_EXT_HIC_REJECT = (SBConstants.TByteArrayConst)"";
    }
}
#endregion
namespace SBCRL
{
    /// <summary>
    /// Keeps the extensions of one revoked-certificate entry. The four dedicated extension objects
    /// exist from construction until Destroy, whether or not their bit is set in FIncluded; the
    /// bit, not the object, decides whether SaveToTag writes them. Extensions with any other OID
    /// are owned by FOtherExtensions and freed by ClearList or SetOtherCount.
    /// </summary>
    public class TElCRLEntryExtensions : SBBaseClasses.TSBDisposableBase
    {
        internal TElReasonCodeCRLExtension FReasonCode;
        internal TElHoldInstructionCodeCRLExtension FHoldInstructionCode;
        internal TElInvalidityDateCRLExtension FInvalidityDate;
        internal TElCertificateIssuerCRLExtension FCertificateIssuer;
        internal SBLists.ArrayList FOtherExtensions;
        /// <summary>
        /// Bitmask of crlReasonCode, crlHoldInstructionCode, crlInvalidityDate and
        /// crlCertificateIssuer. AddExtension sets bits, Assign resets the whole mask to zero
        /// before reloading, and no method here clears a single bit.
        /// </summary>
        internal int FIncluded;
        /// <summary>
        /// Copied onto each extension just before it is saved, so a change takes effect on the next
        /// SaveToTag call.
        /// </summary>
        internal bool FSaveDefaultASN1Tags;
        /// <summary>
        /// Set only after LoadFromTag has parsed every extension without a format error.
        /// </summary>
        internal bool FLoaded;
        /// <summary>
        /// Frees each stored extension before emptying the list, because the list holds the owning
        /// references. With an empty list stop is -1, the do-while guard fails and nothing is
        /// freed; the same loop idiom is used throughout this file.
        /// </summary>
        internal void ClearList()
        {
            int i;
            {int stop = FOtherExtensions.Count - 1; i = 0; if (i <= stop) do
            {
                (FOtherExtensions[i] as TElCustomExtension).Free();
            } while (i++ != stop);}
            FOtherExtensions.Clear();
        }

        /// <summary>
        /// Parses a DER SEQUENCE whose children are SEQUENCE { OID, optional BOOLEAN critical,
        /// OCTET STRING value }. It returns 0 on success, or SB_CRL_ERROR_INVALID_FORMAT at the
        /// first malformed child. Extensions before that child have already gone through
        /// AddExtension, so a failed load can leave a partial set with some Included bits set. An
        /// empty SEQUENCE adds nothing and returns 0.
        /// </summary>
        internal int LoadFromTag(TElASN1ConstrainedTag Tag)
        {
            int result;
            TElASN1ConstrainedTag SingleExtTag;
            byte[] OIDArray = null;
            bool UnusedCritical;
            int ExtIndex;
            int StartIndex;
            result = (int)__Global.SB_CRL_ERROR_INVALID_FORMAT;
            if (Tag.TagId != 0x30)
                return result;
            {int stop = Tag.Count - 1; ExtIndex = 0; if (ExtIndex <= stop) do
            {
                if ((!Tag.GetField(ExtIndex).IsConstrained || (Tag.GetField(ExtIndex).TagId != 0x30)))
                    return result;
                SingleExtTag = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(ExtIndex)));
                // Both the OID and the value are required, so a child holding only an OID is
                // rejected.
                if (SingleExtTag.Count < 2)
                    return result;
                if ((SingleExtTag.GetField(0).IsConstrained || (SingleExtTag.GetField(0).TagId != 0x06)))
                    return result;
                OIDArray = ((SBASN1Tree.TElASN1SimpleTag)(SingleExtTag.GetField(0))).Content;
                // Three fields means the critical BOOLEAN sits between the OID and the value, so
                // the value is read from index 2. Any other count takes the else branch and reads
                // index 1. With four or more fields, index 1 must then be an OCTET STRING and the
                // later fields are ignored.
                if (SingleExtTag.Count == 3)
                {
                    if ((SingleExtTag.GetField(1).IsConstrained || (SingleExtTag.GetField(1).TagId != 0x01)))
                        return result;
                    // Critical is true only when the BOOLEAN has at least one content byte and the
                    // first one is non-zero. For example, content {FF} gives true, while {00} or
                    // an empty BOOLEAN gives false.
                    UnusedCritical = ((((SBASN1Tree.TElASN1SimpleTag)(SingleExtTag.GetField(1))).Content != null ? ((System.Array)((SBASN1Tree.TElASN1SimpleTag)(SingleExtTag.GetField(1))).Content).Length : 0) > 0) && (((SBASN1Tree.TElASN1SimpleTag)(SingleExtTag.GetField(1))).Content[0] != 0);
                    StartIndex = 2;
                }
                else
                {
                    // An absent critical field means false, the DER default for this field.
                    UnusedCritical = false;
                    StartIndex = 1;
                }
                if ((SingleExtTag.GetField(StartIndex).IsConstrained || (SingleExtTag.GetField(StartIndex).TagId != 0x04)))
                    return result;
                // Passes the OCTET STRING content without its own tag and length, so Value holds
                // the extension's inner DER encoding, such as the ENUMERATED that the reason code
                // parser expects.
                AddExtension(OIDArray, UnusedCritical, (byte[])((SBASN1Tree.TElASN1SimpleTag)(SingleExtTag.GetField(StartIndex))).Content);
            } while (ExtIndex++ != stop);}
            FLoaded = true;
            result = (int)0;

            return result;
        }

        /// <summary>
        /// Turns Tag into a SEQUENCE and writes the extensions as its children in a fixed order:
        /// reason code, hold instruction code, invalidity date, certificate issuer, then the other
        /// extensions in list order. This order holds whatever order they were loaded in. A known
        /// extension is written only when its Included bit is set, so setting a bit by hand writes
        /// that object's current state even if nothing was loaded into it.
        /// </summary>
        internal void SaveToTag(TElASN1ConstrainedTag Tag)
        {
            TElASN1ConstrainedTag SingleExtTag;
            int i;
            Tag.TagId = 0x30;
            if ((FIncluded & (int)__Global.crlReasonCode) == (int)__Global.crlReasonCode)
            {
                // AddField(true) appends a child and returns its index; GetField resolves that
                // index to the constrained tag the extension then fills.
                SingleExtTag = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
                // Pushed down before each save because every extension object carries its own
                // SaveDefaultASN1Tags setting.
                FReasonCode.SaveDefaultASN1Tags = FSaveDefaultASN1Tags;
                FReasonCode.SaveToTag(SingleExtTag);
            }
            if ((FIncluded & (int)__Global.crlHoldInstructionCode) == (int)__Global.crlHoldInstructionCode)
            {
                SingleExtTag = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
                FHoldInstructionCode.SaveDefaultASN1Tags = FSaveDefaultASN1Tags;
                FHoldInstructionCode.SaveToTag(SingleExtTag);
            }
            if ((FIncluded & (int)__Global.crlInvalidityDate) == (int)__Global.crlInvalidityDate)
            {
                SingleExtTag = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
                FInvalidityDate.SaveDefaultASN1Tags = FSaveDefaultASN1Tags;
                FInvalidityDate.SaveToTag(SingleExtTag);
            }
            if ((FIncluded & (int)__Global.crlCertificateIssuer) == (int)__Global.crlCertificateIssuer)
            {
                SingleExtTag = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
                FCertificateIssuer.SaveDefaultASN1Tags = FSaveDefaultASN1Tags;
                FCertificateIssuer.SaveToTag(SingleExtTag);
            }
            {int stop = OtherCount - 1; i = 0; if (i <= stop) do
            {
                SingleExtTag = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
                this[i].SaveDefaultASN1Tags = FSaveDefaultASN1Tags;
                this[i].SaveToTag(SingleExtTag);
            } while (i++ != stop);}
        }

        /// <summary>
        /// Overload covering the whole arrays; a null OID or Value is passed with length 0.
        /// </summary>
        internal int AddExtension(byte[] OID, bool Critical, byte[] Value)
        {
            return AddExtension(OID, 0, OID != null ? ((System.Array)OID).Length : 0, Critical, Value, 0, Value != null ? ((System.Array)Value).Length : 0);
        }

        /// <summary>
        /// Routes an extension by comparing the OID range with the four known entry-extension OIDs.
        /// For reason code, hold instruction code and certificate issuer, the existing object is
        /// freed and replaced by a new one, so references taken earlier from the matching property
        /// must not be used after this call. Any other OID creates a new TElCustomExtension
        /// appended to FOtherExtensions, so the same unknown OID added twice is kept twice. The
        /// result is always 0.
        /// </summary>
        internal int AddExtension(byte[] OID, int OIDStartIndex, int OIDLen, bool Critical, byte[] Value, int ValueStartIndex, int ValueLen)
        {
            int result;
            TElCustomExtension ResultObject;
            object tmp;
            if (SBUtils.__Global.CompareContent(OID, OIDStartIndex, OIDLen, (byte[])__Global.SB_OID_EXT_REASONCODE))
            {
                // FreeAndNil takes a ref object, so the field is copied to tmp, freed, and the
                // nulled value copied back before the replacement is created.
                tmp = FReasonCode;
                SBUtils.__Global.FreeAndNil(ref tmp);
                FReasonCode = (TElReasonCodeCRLExtension)tmp;
                FReasonCode = new TElReasonCodeCRLExtension();
                FIncluded = (FIncluded | (int)__Global.crlReasonCode);
                ResultObject = FReasonCode;
            }
            else if (SBUtils.__Global.CompareContent(OID, OIDStartIndex, OIDLen, (byte[])__Global.SB_OID_EXT_HOLDINSTRUCTIONCODE))
            {
                tmp = FHoldInstructionCode;
                SBUtils.__Global.FreeAndNil(ref tmp);
                FHoldInstructionCode = (TElHoldInstructionCodeCRLExtension)tmp;
                
                FHoldInstructionCode = new TElHoldInstructionCodeCRLExtension();
                FIncluded = (FIncluded | (int)__Global.crlHoldInstructionCode);
                ResultObject = FHoldInstructionCode;
            }
            else if (SBUtils.__Global.CompareContent(OID, OIDStartIndex, OIDLen, (byte[])__Global.SB_OID_EXT_INVALIDITYDATE))
            {
                // Unlike the other known extensions, the invalidity date object is reused rather
                // than recreated, so the Value, OID and Critical assignments below overwrite its
                // previous state in place.
                FIncluded = (FIncluded | (int)__Global.crlInvalidityDate);
                ResultObject = FInvalidityDate;
            }
            else if (SBUtils.__Global.CompareContent(OID, OIDStartIndex, OIDLen, (byte[])__Global.SB_OID_EXT_CERTIFICATEISSUER))
            {
                tmp = FCertificateIssuer;
                SBUtils.__Global.FreeAndNil(ref tmp);
                FCertificateIssuer = (TElCertificateIssuerCRLExtension)tmp;
                FCertificateIssuer = new TElCertificateIssuerCRLExtension();
                FIncluded = (FIncluded | (int)__Global.crlCertificateIssuer);
                ResultObject = FCertificateIssuer;
            }
            else
            {
                ResultObject = new TElCustomExtension();
                FOtherExtensions.Add(ResultObject);
            }
            // Value, OID and Critical are assigned last, in the same way on every branch, so known
            // and unknown extensions receive the payload bytes through identical assignments.
            ResultObject.Value = SBUtils.__Global.CloneArray(Value, ValueStartIndex, ValueLen);
            ResultObject.SetOID2(OID, OIDStartIndex, OIDLen);
            ResultObject.Critical = Critical;
            result = 0;
            return result;
        }

        internal int GetOtherCount()
        {
            int result;
            result = FOtherExtensions.Count;
            return result;
        }

        /// <summary>
        /// Resizes the list of other extensions. Growing appends blank TElCustomExtension objects,
        /// and shrinking frees the surplus before removing it. For example, with 5 items and Value
        /// 2, the objects at 2, 3 and 4 are freed and RemoveRange(2, 3) drops them. A Value equal
        /// to the current count changes nothing.
        /// </summary>
        internal void SetOtherCount(int Value)
        {
            int i;
            while (FOtherExtensions.Count < Value)
                FOtherExtensions.Add(new TElCustomExtension());

            if (FOtherExtensions.Count > Value)
            {
                {int stop = FOtherExtensions.Count - 1; i = Value; if (i <= stop) do
                {
                    (FOtherExtensions[i] as TElCustomExtension).Free();
                } while (i++ != stop);}
                FOtherExtensions.RemoveRange(Value, FOtherExtensions.Count - Value);
            }
        }

        /// <summary>
        /// Returns an entry with the specified index. 
        /// </summary>
        /// <param name="Index">The index of the entry. </param>
        /// <returns>
        /// Created extension or null.
        /// The object has the lifetime of the containing CRL entry.
        /// </returns>
		public TElCustomExtension GetOther(int Index)
        {
            TElCustomExtension result;
            result = FOtherExtensions[Index] as TElCustomExtension;
            return result;
        }

        /// <summary>
        /// Creates all four known extension objects up front with Included at zero, so their
        /// properties return objects before any load while SaveToTag writes none of them until a
        /// bit is set.
        /// </summary>
        public TElCRLEntryExtensions()
            : base()
        {
            FOtherExtensions = new SBLists.ArrayList();
            FReasonCode = new TElReasonCodeCRLExtension();
            FHoldInstructionCode = new TElHoldInstructionCodeCRLExtension();
            FInvalidityDate = new TElInvalidityDateCRLExtension();
            FCertificateIssuer = new TElCertificateIssuerCRLExtension();
            FSaveDefaultASN1Tags = false;
            FLoaded = false;
        }

        /// <summary>
        /// Frees the other extensions before the list that holds them, then each known extension,
        /// and calls the base Destroy last.
        /// </summary>
        public override void Destroy()
        {
            object tmp;
            ClearList();
            tmp = FReasonCode;
            SBUtils.__Global.FreeAndNil(ref tmp);
            FReasonCode = (TElReasonCodeCRLExtension)tmp;
            tmp = FHoldInstructionCode;
            SBUtils.__Global.FreeAndNil(ref tmp);
            FHoldInstructionCode = (TElHoldInstructionCodeCRLExtension)tmp;
            tmp = FInvalidityDate;
            SBUtils.__Global.FreeAndNil(ref tmp);
            FInvalidityDate = (TElInvalidityDateCRLExtension)tmp;
            tmp = FCertificateIssuer;
            SBUtils.__Global.FreeAndNil(ref tmp);
            FCertificateIssuer = (TElCertificateIssuerCRLExtension)tmp;
            tmp = FOtherExtensions;
            SBUtils.__Global.FreeAndNil(ref tmp);
            FOtherExtensions = (SBLists.ArrayList)tmp;
            base.Destroy();
        }

        /// <summary>
        /// Copies Source by encoding it into a temporary SEQUENCE and parsing that back, so only
        /// what Source would save is copied. Known extensions whose bit is clear in Source are
        /// skipped, and this object's known extensions absent from Source keep their objects but
        /// lose their Included bits. Source is saved before anything here is cleared, so assigning
        /// an object to itself keeps its content. A null Source leaves this object unchanged, and
        /// the LoadFromTag result is ignored.
        /// </summary>
        public void Assign(TElCRLEntryExtensions Source)
        {
            if (Source != null)
            {
                TElASN1ConstrainedTag Tag = new TElASN1ConstrainedTag();
                try
                {
                    Source.SaveToTag(Tag);
                    ClearList();
                    FIncluded = 0;
                    LoadFromTag(Tag);
                }
                finally
                {
                    object tmp = Tag;
                    SBUtils.__Global.FreeAndNil(ref tmp);
                    Tag = (TElASN1ConstrainedTag)tmp;
                }
            }
        }

		/// <summary>
		/// Returns whatever object FReasonCode holds now. AddExtension and Assign can replace the
		/// hold instruction code, reason code and certificate issuer objects, so rereading these
		/// properties is needed after such calls.
		/// </summary>
		public TElReasonCodeCRLExtension ReasonCode
        {
            get
            {
                return FReasonCode;
            }
        }

		public TElHoldInstructionCodeCRLExtension HoldInstructionCode
        {
            get
            {
                return FHoldInstructionCode;
            }
        }

        /// <summary>
        /// Unlike the other three known extensions, this object survives AddExtension and Assign;
        /// only its state changes.
        /// </summary>
        public TElInvalidityDateCRLExtension InvalidityDate
        {
            get
            {
                return FInvalidityDate;
            }
        }
        public TElCertificateIssuerCRLExtension CertificateIssuer
        {
            get
            {
                return FCertificateIssuer;
            }
        }
        /// <summary>
        /// Returns an entry with the specified index. 
        /// </summary>
        /// <remarks>
        /// Do not free the object returned.
        /// It is valid only during the workflow of the containing CRL entry.
        /// </remarks>
        /// <param name="Index">The index of the entry. </param>
        /// <returns>
        /// Created extension or null.
        /// The object has the lifetime of the containing CRL entry.
        /// </returns>
		[System.Runtime.CompilerServices.IndexerName("OtherExtensions")]
        public TElCustomExtension this[int Index]
        {
            get
            {
                return GetOther(Index);
            }
        }

        /// <summary>
        /// Setting this resizes the list through SetOtherCount, which frees the objects it removes.
        /// </summary>
        public int OtherCount
        {
            get
            {
                return GetOtherCount();
            }
            set
            {
                SetOtherCount(value);
            }
        }
        /// <summary>
        /// Indicates which extensions are included in this entry.
        /// </summary>
        /// <remarks>
        /// It is a bitmask of values listed below:
        /// crlReasonCode            : Reason Code is included.
        /// crlHoldInstructionCode   : Hold Instruction Code is included.
        /// crlInvalidityDate        : Invalidity Date is included.
        /// crlCertificateIssuer     : Certificate Issuer is included.
        /// </remarks>
		public int Included
        {
            get
            {
                return FIncluded;
            }
            // Writing the mask directly decides which known extensions SaveToTag emits; no
            // extension object is created or reset.
            set
            {
                FIncluded = value;
            }
        }

		public bool SaveDefaultASN1Tags
			{
            get
            {
                return FSaveDefaultASN1Tags;
            }
            set
            {
                FSaveDefaultASN1Tags = value;
            }
        }
    }

    /// <summary>
    /// Reason code entry extension whose Reason holds a single power-of-two flag rather than the
    /// wire code, where wire code n maps to 2 to the power n. RemoveFromCRL is a separate flag that
    /// forces wire code 8 on save when it is set.
    /// </summary>
    public class TElReasonCodeCRLExtension : TElCustomExtension
    {
        private int FReason;
        private bool FRemoveFromCRL;
        protected internal override void Clear()
        {
            // Defaults to 1, the flag that corresponds to wire code 0.
            FReason = 1;
            FRemoveFromCRL = false;
        }
        protected internal override byte[] GetOID()
        {
            byte[] result;
            result = (byte[])__Global.SB_OID_EXT_REASONCODE;
            return result;
        }
        /// <summary>
        /// Ignores the value; GetOID always returns the reason code OID.
        /// </summary>
        protected internal override void SetOID(byte[] Value)
        {
        }
        /// <summary>
        /// Parses a DER ENUMERATED (tag 0x0A) and keeps only its first content byte. Payloads
        /// shorter than three bytes, or with another tag, leave Reason at 1, and a zero length byte
        /// reads as code 0. Codes 0 to 10 map through ReasonMap; for example, 0A 01 03 gives code 3
        /// and Reason 8, and code 8 also sets RemoveFromCRL. A code above 10 keeps Reason 1 and
        /// clears RemoveFromCRL, while codes 0 to 10 other than 8 leave RemoveFromCRL as it was.
        /// </summary>
        protected internal override void SetValue(byte[] Value)
        {
            byte Code;
            int[] ReasonMap = new int[]{ 1, 2, 4, 8, 16, 32, 64, 128, 256, 512, 1024 };
            // The base class receives the raw bytes first, and the fields below are then derived
            // from them.
            base.SetValue(Value);
            FReason = 1;
            if ((Value != null ? ((System.Array)Value).Length : 0) > 2 && Value[0] == (byte)0x0A)
            {
                if (Value[1] < 1)
                    Code = (byte)0;
                else
                    Code = Value[2];
                if (Code <= 0x0A)
                {
                    FReason = ReasonMap[Code];
                    if (Code == 8)
                        FRemoveFromCRL = true;
                }
                else
                    FRemoveFromCRL = false;
            }
        }
        /// <summary>
        /// Maps Reason back to a wire code and always emits three bytes: 0A 01 and then the code.
        /// RemoveFromCRL takes precedence over Reason. Reason values not listed in the chain, such
        /// as a combination of several flags, give code 0; for example, Reason 16 gives 0A 01 04.
        /// </summary>
        protected internal override byte[] GetValue()
        {
            byte[] result = default(byte[]);
            byte Code;
            if (FRemoveFromCRL)
                Code = (byte)8;
            else
            {
                if (FReason == 1)
                    Code = (byte)0;
                else
                    if (FReason == 2)
                    Code = (byte)1;
                else
                        if (FReason == 4)
                    Code = (byte)2;
                else
                            if (FReason == 8)
                    Code = (byte)3;
                else
                                if (FReason == 16)
                    Code = (byte)4;
                else
                                    if (FReason == 32)
                    Code = (byte)5;
                else
                                        if (FReason == 64)
                    Code = (byte)6;
                else
                                            if (FReason == 256)
                    Code = (byte)8;
                else
                                                if (FReason == 512)
                    Code = (byte)9;
                else
                                                    if (FReason == 1024)
                    Code = (byte)10;
                else
                                                        Code = (byte)0;
            }
            SBUtils.__Global.SetLength(ref result, 3);
            result[0] = (byte)0x0A;
            result[1] = 1;
            result[2] = Code;
            return result;
        }

		public int Reason
        {
            get
            {
                return FReason;
            }
            set
            {
                FReason = value;
            }
        }

		public bool RemoveFromCRL
			{
            get
            {
                return FRemoveFromCRL;
            }
            set
            {
                FRemoveFromCRL = value;
            }
        }
    }
    /// <summary>
    /// CRL number extension that stores the INTEGER content bytes in FBinaryNumber, most
    /// significant byte first, with Number as a 32-bit view of them.
    /// </summary>
    public class TElCRLNumberCRLExtension : TElCustomExtension
    {
        private byte[] FBinaryNumber;
        protected internal override void Clear()
        {
            // An empty array stands for 0 in both GetValue and GetNumber.
            FBinaryNumber = SBUtils.__Global.EmptyArray();
        }
        protected internal override byte[] GetOID()
        {
            byte[] result;
            result = (byte[])__Global.SB_OID_EXT_CRLNUMBER;
            return result;
        }
        protected internal override void SetOID(byte[] Value)
        {
        }
        /// <summary>
        /// Accepts only a DER INTEGER (tag 0x02) with a single-byte length and takes the content
        /// from offset 2. For example, 02 02 01 00 gives l = 2 and FBinaryNumber {01, 00}. Input
        /// that is too short, has another tag, or has a length byte larger than the bytes that
        /// follow returns early and keeps the previous FBinaryNumber.
        /// </summary>
        protected internal override void SetValue(byte[] Value)
        {
            int l;
            byte[] s = null;
            base.SetValue(Value);
            if ((Value != null ? ((System.Array)Value).Length : 0) < 2 || Value[0] != (byte)0x02)
                return;
            l = Value[1];
            if (l > ((System.Array)Value).Length - 2)
                return;
            SBUtils.__Global.SetLength(ref s, l);
            SBUtils.__Global.SBMove(Value, 2, s, 0, l);
            FBinaryNumber = s;
        }
        /// <summary>
        /// Encodes FBinaryNumber as a DER INTEGER with a one-byte length, writing the bytes as
        /// stored with no sign byte added. An empty number is written as 02 01 00.
        /// </summary>
        protected internal override byte[] GetValue()
        {
            byte[] result;
            result = default(byte[]);
            if ((FBinaryNumber != null ? ((System.Array)FBinaryNumber).Length : 0) == 0)
            {
                SBUtils.__Global.SetLength(ref result, 3);
                result[0] = (byte)0x02;
                result[1] = 1;
                result[2] = 0;
            }
            else
            {
                SBUtils.__Global.SetLength(ref result, 2 + (FBinaryNumber != null ? ((System.Array)FBinaryNumber).Length : 0));
                result[0] = (byte)0x02;
                result[1] = (byte)(FBinaryNumber != null ? ((System.Array)FBinaryNumber).Length : 0);
                SBUtils.__Global.SBMove(FBinaryNumber, 0, result, 2, (FBinaryNumber != null ? ((System.Array)FBinaryNumber).Length : 0));
            }
            return result;
        }
        /// <summary>
        /// Builds the value from the last byte backwards, shifting each earlier byte 8 bits
        /// further. For example, {01, 00} gives 0x00 shifted by 0 and then 0x01 shifted by 8, so
        /// 256. Up to four bytes are accepted, and five or more throw EElCRLError. Bytes are not
        /// sign-extended, so {80} yields 128, while four bytes with the top bit set wrap to a
        /// negative int.
        /// </summary>
        protected internal int GetNumber()
        {
            int result;
            int i;
            int j;
            if ((FBinaryNumber != null ? ((System.Array)FBinaryNumber).Length : 0) == 0)
                result = 0;
            else
            {
                if ((FBinaryNumber != null ? ((System.Array)FBinaryNumber).Length : 0) < 5)
                {
                    result = 0;
                    i = 0;
                    {int stop = 1; j = (FBinaryNumber != null ? ((System.Array)FBinaryNumber).Length : 0)
                            ; if (j >= stop) do
                    {
                        result |= (Int32)((uint)FBinaryNumber[j - 1 + 0] << i);
                        i += 8;
                    } while (j-- != stop);}
                }
                else
                    throw new EElCRLError(__Global.SNumberTooLong);
            }
            return result;
        }
        /// <summary>
        /// Zero stores an empty array. Otherwise the four-byte buffer from GetBytes32 is trimmed of
        /// its leading zero bytes, and the remaining 4 - start bytes become the number. The loop
        /// stops before 4 because a non-zero Value has at least one non-zero byte.
        /// </summary>
        protected internal void SetNumber(int Value)
        {
            byte[] buf;
            int start;
            if (Value == 0)
                SBUtils.__Global.SetLength(ref FBinaryNumber, 0);
            else
            {
                buf = SBUtils.__Global.GetBytes32((UInt32)Value);
                start = 0;
                while ((buf[start] == 0) && (start < 4))
                    start++;
                SBUtils.__Global.SetLength(ref FBinaryNumber, 4 - start);
                SBUtils.__Global.SBMove(buf, start, FBinaryNumber, 0, FBinaryNumber != null ? ((System.Array)FBinaryNumber).Length : 0);
                SBUtils.__Global.ReleaseArray(ref buf);
            }
        }
        protected internal void SetBinaryNumber(byte[] V)
        {
            FBinaryNumber = SBUtils.__Global.CloneArray(V);
        }

        public int Number
        {
            get
            {
                return GetNumber();
            }
            set
            {
                SetNumber(value);
            }
        }

        public byte[] BinaryNumber
        {
            get
            {
                // Returns the stored array itself, so changing its bytes changes the number.
                return FBinaryNumber;
            }
            set
            {
                SetBinaryNumber(value);
            }
        }
    }
    /// <summary>
    /// Creates CRL objects, each built with a null owner component. Mode decides which concrete
    /// type CreateDefaultCRLObject returns, while the two other create methods ignore it.
    /// </summary>
    [SBTypes.PopulateAsyncMethods(true)]
    public class TElCRLObjectFactory : SBBaseClasses.TSBComponentBase
    {
        /// <summary>
        /// the factory mode
        /// </summary>
        protected internal TSBCRLObjectFactoryMode FMode;
        public TElCRLObjectFactory() : base()
        {
            FMode = TSBCRLObjectFactoryMode.cofmDefault;
        }

        /// <summary>
        /// cofmDefault and cofmPreferStandard both produce a TElCertificateRevocationList, and
        /// cofmPreferRaw produces a TElRawCRL. Any other Mode value throws EElCRLError with
        /// SB_CRL_ERROR_INTERNAL_ERROR.
        /// </summary>
        public TElAbstractCRL CreateDefaultCRLObject()
        {
            TElAbstractCRL result;
            switch (FMode)
            {
                case TSBCRLObjectFactoryMode.cofmDefault:
                case TSBCRLObjectFactoryMode.cofmPreferStandard:
                    result = new TElCertificateRevocationList((SBBaseClasses.Component)null);
                    break;
                case TSBCRLObjectFactoryMode.cofmPreferRaw:
                    result = new TElRawCRL((SBBaseClasses.Component)null);
                    break;
                default:
                    throw new EElCRLError((int)(__Global.SB_CRL_ERROR_INTERNAL_ERROR), __Global.SInconsistentCRLFactoryMode
                        );
            }
            return result;
        }

        public TElRawCRL CreateRawCRLObject()
        {
            TElRawCRL result;
            result = new TElRawCRL((SBBaseClasses.Component)null);
            return result;
        }

        public TElCertificateRevocationList CreateStandardCRLObject()
        {
            TElCertificateRevocationList result;
            result = new TElCertificateRevocationList((SBBaseClasses.Component)null);
            return result;
        }

        public TSBCRLObjectFactoryMode Mode
			{
            get
            {
                return FMode;
            }
            set
            {
                FMode = value;
            }
        }
    }

    /// <summary>
    /// Exception class which indicates some error that occured while 
    /// processing the CRL concerned.
    /// </summary>
    public class EElCRLError : SBBaseClasses.ESecureBlackboxError
	{
		/// <summary>
		/// Each constructor only forwards its arguments to the base constructor with the same
		/// parameter list.
		/// </summary>
		public EElCRLError(string AMessage)
			: base(AMessage)
		{
		}

		public EElCRLError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage)
		{
		}

		public EElCRLError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElCRLError(int AErrorCode, string AMessage, System.Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElCRLError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElCRLError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElCRLError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElCRLError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElCRLError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElCRLError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElCRLError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElCRLError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElCRLError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElCRLError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElCRLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

        public EElCRLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElCRLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElCRLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElCRLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
    }
}
