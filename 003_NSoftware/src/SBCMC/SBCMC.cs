/*
 * Maps CMC control-attribute OIDs to the classes that decode them, and implements the status-info
 * control attribute. Initialize must run first: InternalInitialize fills the AttrMap registry, and
 * CreateAttributeByOID uses it to pick a class by comparing OID bytes.
 * TElControlAttribute.CreateInstance turns a tagged attribute into an empty object of the matching
 * class, or of the generic base when no OID matches. LoadFromTagged keeps a reference to the
 * tagged attribute and, when there is exactly one value of the matching OID, hands its bytes to
 * LoadFromBuffer. TElCMCStatusInfoAttribute decodes and encodes its ASN.1 SEQUENCE with the ASN.1
 * tree classes, freeing the temporary tree in finally blocks.
 */
using System;
using SBUtils;
using SBASN1Tree;
using SBX509;
using SBASN1;
using SBPKCS10;
using SBSHA;
using SBMD2;
using SBMD5;
using SBSHA256;
using SBSHA512;
using SBSHA384;
using SBSHA224;
using SBConstants;
using SBA1Coding;
using SBA1Exts;
using SBLists;
using SBBlowfish;
using SBPEM;
using SBRandom;
using SBRC2;
using SBDSAKeyStorage;
using SBRSAKeyStorage;
using SBTypes;
using SBRSA;
using SBDSA;
using SBPPBES1;
using SBPPBES2;
using SBPKCS12;
using SBPFX;
using SBECDSA;
using SBCustomCertStorage;
using SBBase64;
using SBSHA1;
using SBECCUtils;
using SBMath;
using SBDH;
using SBCryptoProv;
using SBMD4;
using SBSHA2;
using SBSHA3;
using SBHMAC;
using SBHKDF;
using SBX509Ext;
using SBKeyStorage;
using SBSimpleSymmCrypto;
using SBHash;
using SBPDF;
using SBStrUtils;
using SBIDEA;
using SBCMS;
using SBPublicKeyCrypto;
using SBASN1Asn;
using SBMACUtils;
using SBAES;
using SBDES;
using SBCrypto;
using SBDTO;
using SBRijndael;
using SBCryptoProvComplement;
using SBASDataHashes;
using SBTwofish;
using SBDateTime;
using SBSMIME;
using SBSocket;

namespace SBCMC
{
    public partial class __Global
    {
        /// <summary>
        /// Aliases that expose enum members as plain constants on __Global, so callers can use them
        /// without naming the enum type.
        /// </summary>
        public const TSBFullPKIFormat fpfBinary = TSBFullPKIFormat.fpfBinary;
        public const TSBFullPKIFormat fpfBase64 = TSBFullPKIFormat.fpfBase64;

        public const TSBTaggedRequestType trtUnknown = TSBTaggedRequestType.trtUnknown;
        public const TSBTaggedRequestType trtPKCS10 = TSBTaggedRequestType.trtPKCS10;
        public const TSBTaggedRequestType trtCRMF = TSBTaggedRequestType.trtCRMF;
        public const TSBTaggedRequestType trtExternal = TSBTaggedRequestType.trtExternal;

        /// <summary>
        /// Codes for TElCMCStatusInfoAttribute.CMCStatus. SaveToBuffer writes the number as-is as
        /// the first INTEGER, and LoadFromBuffer keeps whatever integer it reads, so values outside
        /// 0..7 pass through unchecked.
        /// </summary>
        public const int SB_CMC_STATUS_SUCCESS = 0;
        public const int SB_CMC_STATUS_RESERVED = 1;
        public const int SB_CMC_STATUS_FAILED = 2;
        public const int SB_CMC_STATUS_PENDING = 3;
        public const int SB_CMC_STATUS_NO_SUPPORT = 4;
        public const int SB_CMC_STATUS_CONFIRM_REQUIRED = 5;
        public const int SB_CMC_STATUS_POP_REQUIRED = 6;
        public const int SB_CMC_STATUS_PARTIAL = 7;

        /// <summary>
        /// Codes for FailInfo. They are written as a bare INTEGER only when HasFailInfo is set, and
        /// are read back without any range check.
        /// </summary>
        public const int SB_CMC_FAIL_INFO_BAD_ALG = 0;
        public const int SB_CMC_FAIL_INFO_BAD_MESSAGE_CHECK = 1;
        public const int SB_CMC_FAIL_INFO_BAD_REQUEST = 2;
        public const int SB_CMC_FAIL_INFO_BAD_TIME = 3;
        public const int SB_CMC_FAIL_INFO_BAD_CERT_ID = 4;
        public const int SB_CMC_FAIL_INFO_UNSUPPORTED_EXT = 5;
        public const int SB_CMC_FAIL_INFO_MUST_ARCHIVE_KEYS = 6;
        public const int SB_CMC_FAIL_INFO_BAD_IDENTITY = 7;
        public const int SB_CMC_FAIL_INFO_POP_REQUIRED = 8;
        public const int SB_CMC_FAIL_INFO_POP_FAILED = 9;
        public const int SB_CMC_FAIL_INFO_NO_KEY_REUSE = 10;
        public const int SB_CMC_FAIL_INFO_INTERNAL_CA_ERROR = 11;
        public const int SB_CMC_FAIL_INFO_TRY_LATER = 12;
        public const int SB_CMC_FAIL_INFO_AUTH_DATA_FAIL = 13;

        public const int ppaDontPublish = 0;
        public const int ppaPleasePublish = 1;

        public const int ppmDontCare = 0;
        public const int ppmX500 = 1;
        public const int ppmWeb = 2;
        public const int ppmLDAP = 3;

        // Exception messages
        internal const string SNotImplemented = @"Not implemented";
        internal const string SWrongTagType = @"Wrong ASN.1 tag type";
        internal const string SValidityNotSet = @"At least one of NotBefore and NotAfter values must be present";
        internal const string SDummySigner = @"Dummy Signer";
        internal const string SExceptionInvalidFormat = @"Invalid full PKI request data";
        internal const string SExceptionWrongParametersSet = @"Wrong parameters set";
        internal const string SIndexOutOfRange = @"Index out of range";
        /// <summary>
        /// SWrongAttribute is the message for every structural mismatch the status-info decoder
        /// finds: a wrong tag type, a wrong element count, or an unparsable container.
        /// </summary>
        internal const string SWrongAttribute = @"Control attribute values is corrupted";

        internal const string SBodyListMissing = @"BodyList property should contain at least one value";
        internal const string SBodyPartPathMissing = @"BodyPartPath property should contain at least one value";
        internal const string SNoSigningCertificates = @"No signing certificates specified";
        internal const string SWrongCertificateRequestIndex = @"Wrong certificate request index (possibly non-PKCS#10 request referenced)";
        internal const string SEncryptionError = @"Encryption error {0}";
        internal const string SDecryptionError = @"Decryption error {0}";

        /// <summary>
        /// Header and footer text lines for text-armoured requests and responses.
        /// </summary>
        internal const string BEGIN_CERT_REQ = @"-----BEGIN NEW CERTIFICATE REQUEST-----";
        internal const string END_CERT_REQ = @"-----END NEW CERTIFICATE REQUEST-----";
        internal const string BEGIN_CERT_RESP = @"-----BEGIN CERTIFICATE RESPONSE-----";
        internal const string END_CERT_RESP = @"-----END CERTIFICATE RESPONSE-----";

        /// <summary>
        /// Runs InternalInitialize once per process. The flag is set before the registry is built,
        /// so any later call returns at once and leaves the existing AttrMap in place.
        /// </summary>
        public static void Initialize()
        {
            if (!bIsInited)
            {
                bIsInited = true;
                InternalInitialize();
            }
        }

        /// <summary>
        /// AttrMap holds one TElAttrControlRecord per registered OID. It stays null until
        /// InternalInitialize runs, so lookups need Initialize to have been called first.
        /// </summary>
        internal static bool bIsInited = false;
        internal static SBLists.ArrayList AttrMap;

        /// <summary>
        /// Appends a record without checking for duplicates. Because lookups return the first
        /// match, an OID registered twice resolves to the earlier class.
        /// </summary>
        internal static void RegisterAttributeControl(byte[] OID, TElControlAttribute.MetaClass Cls)
        {
        	TElAttrControlRecord R = new TElAttrControlRecord();
        	R.OID = OID;
        	R.Cls = Cls;
        	AttrMap.Add(R);
        }
        
        /// <summary>
        /// Walks the registry in insertion order and compares OID bytes with CompareMem. On the
        /// first match it asks the record's MetaClass for a fresh, unloaded instance; with no match
        /// it returns null.
        /// </summary>
        internal static TElControlAttribute CreateAttributeByOID(byte[] OID)
        {
        	TElControlAttribute Result = null;
        	int I = 0;
        	TElAttrControlRecord R;

        	// stop0 is Count - 1, so an empty registry gives -1 and the do-while body is skipped
        	// entirely; this guard-plus-do-while form is used for every loop in this file.
        	int stop0 = AttrMap.Count - 1;
        	if (I <= stop0) do
        	{
        		R = AttrMap[I] as TElAttrControlRecord;
        		if (SBUtils.__Global.CompareMem(R.OID, OID))
        		{
        			Result = R.Cls.@new() as TElControlAttribute;
        			return Result;
        		}
        		I++;
        	} while (I != stop0 + 1);
        	return Result;
        }

        /// <summary>
        /// Builds a DER BIT STRING from an integer flag set. Bits 128..1024 and bit 1 keep their
        /// positions, while bits 2..64 are mirrored inside the low byte.
        /// </summary>
        internal static byte[] WriteReasonFlags(int Flags)
        {
        	ushort I = 0;
        	byte[] Result;

        	if ((1024 & Flags) == 1024) I = (ushort)(I | 1024);
        	if ((512 & Flags) == 512) I = (ushort)(I | 512);
        	if ((256 & Flags) == 256) I = (ushort)(I | 256);
        	if ((128 & Flags) == 128) I = (ushort)(I | 128);
        	if ((1 & Flags) == 1) I = (ushort)(I | 1);
        	if ((2 & Flags) == 2) I = (ushort)(I | 64);
        	if ((4 & Flags) == 4) I = (ushort)(I | 32);
        	if ((8 & Flags) == 8) I = (ushort)(I | 16);
        	if ((16 & Flags) == 16) I = (ushort)(I | 8);
        	if ((32 & Flags) == 32) I = (ushort)(I | 4);
        	if ((64 & Flags) == 64) I = (ushort)(I | 2);
        	// A value above 255 needs two bytes. The 1088 from the example becomes big-endian 0x04
        	// 0x40, while Flags = 4 gives I = 32, written as the single byte 0x20.
        	if (I > 255)
        	{
        		Result = SBASN1.__Global.WriteBitString(SBUtils.__Global.GetByteArrayFromWordBE(I));
        	}
        	else Result = SBASN1.__Global.WriteBitString(SBUtils.__Global.GetByteArrayFromByte((byte)I));
        	return Result;
        }

        /// <summary>
        /// Accepts ASN.1 universal tag 23 (UTCTime) or 24 (GeneralizedTime) and parses the raw
        /// content bytes as text. Any other tag raises EElCertificateRequestError with
        /// SWrongAttribute.
        /// </summary>
        internal static DateTime ReadTime(TElASN1CustomTag Tag)
        {
        	if (Tag.CheckType(23, false))
        	{
        		return SBUtils.__Global.UTCTimeToDateTime(SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)(Tag)).Content), false);
        	}
        	else
        	{
        		if (Tag.CheckType(24, false))
        		{
        			return SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)(Tag)).Content));
        		}
        		else throw new EElCertificateRequestError(SWrongAttribute);
        	}
        }

        /// <summary>
        /// Creates a fresh registry and binds each known CMC control OID to its attribute class.
        /// Every OID and class is distinct here, so order matters only if entries are added later.
        /// </summary>
        internal static void InternalInitialize()
        {
        	AttrMap = new SBLists.ArrayList();
        	RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_STATUS_INFO, TElCMCStatusInfoAttribute.MetaClass.Instance);
        	RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_IDENTIFICATION, TElIdentificationAttribute.MetaClass.Instance);
        	RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_IDENTITY_PROOF, TElIdentityProofAttribute.MetaClass.Instance);
        	RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_DATA_RETURN, TElDataReturnAttribute.MetaClass.Instance);
        	RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_TRANSACTION_ID, TElTransactionIdentifierAttribute.MetaClass.Instance);
        	RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_SENDER_NONCE, TElSenderNonceAttribute.MetaClass.Instance);
        	RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_RECIPIENT_NONCE, TElRecipientNonceAttribute.MetaClass.Instance);
        	RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_ADD_EXTENSIONS, TElAddExtensionsAttribute.MetaClass.Instance);
        	RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_ENCRYPTED_POP, TElEncryptedPopAttribute.MetaClass.Instance);
        	RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_DECRYPTED_POP, TElDecryptedPopAttribute.MetaClass.Instance);
        	RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_LRA_POP_WITNESS, TElLraPopWitnessAttribute.MetaClass.Instance);
        	RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_GET_CERT, TElGetCertificateAttribute.MetaClass.Instance);
        	RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_GET_CRL, TElGetCRLAttribute.MetaClass.Instance);
        	RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_REVOKE_REQUEST, TElRevocationRequestAttribute.MetaClass.Instance);
        	RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_REG_INFO, TElRegistrationInformationAttribute.MetaClass.Instance);
        	RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_RESPONSE_INFO, TElResponseInformationAttribute.MetaClass.Instance);
        	RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_QUERY_PENDING, TElQueryPendingAttribute.MetaClass.Instance);
        	RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_POP_LINK_RANDOM, TElPopLinkRandomAttribute.MetaClass.Instance);
        	RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_POP_LINK_WITNESS, TElPopLinkWitnessAttribute.MetaClass.Instance);
        	RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_POP_LINK_WITNESS_V2, TElPopLinkWitnessV2Attribute.MetaClass.Instance);
        	RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_CONFIRM_CERT_ACCEPTANCE, TElConfirmCertAcceptanceAttribute.MetaClass.Instance);
        	RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_STATUS_INFO_V2, TElCMCStatusInfoV2Attribute.MetaClass.Instance);
        	RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_TRUSTED_ANCHORS, TElPublishTrustAnchorsAttribute.MetaClass.Instance);
        	RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_AUTH_DATA, TElAuthenticatedDataAttribute.MetaClass.Instance);
        	RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_BATCH_REQUESTS, TElBatchRequestsAttribute.MetaClass.Instance);
        	RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_BATCH_RESPONSES, TElBatchResponsesAttribute.MetaClass.Instance);
        	RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_PUBLISH_CERT, TElPublicationInformationAttribute.MetaClass.Instance);
        	RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_MOD_CERT_TEMPLATE, TElModCertificationRequestAttribute.MetaClass.Instance);
        	RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_CONTROL_PROCESSED, TElControlProcessedAttribute.MetaClass.Instance);
        	RegisterAttributeControl((byte[])SBConstants.__Global.SB_CMC_OID_IDENTITY_PROOF_V2, TElIdentityProofV2Attribute.MetaClass.Instance);
        }

        /// <summary>
        /// Frees every registry record and then the list itself, leaving AttrMap null. A lookup
        /// after this point would fail until the registry is rebuilt.
        /// </summary>
        internal static void InternalFinalize()
        {
        	TElAttrControlRecord R;
        	int I = 0;

        	int stop0 = AttrMap.Count - 1;
        	if (I <= stop0) do
        	{
        		R = AttrMap[I] as TElAttrControlRecord;
        		// FreeAndNil takes an object by ref, so the typed variable is boxed into an object
        		// local and then assigned back; this same pattern appears at every free in the
        		// file.
        		object tempObject = R;
        		SBUtils.__Global.FreeAndNil(ref tempObject);
        		R = (TElAttrControlRecord)tempObject;
        		I++;
        	} while (I != stop0 + 1);
        	object tempObject1 = AttrMap;
        	SBUtils.__Global.FreeAndNil(ref tempObject1);
        	AttrMap = (SBLists.ArrayList)tempObject1;
        }
    }

    /// <summary>
    /// Generic control attribute object.
    /// </summary>
	public class TElControlAttribute : SBBaseClasses.TSBDisposableBase {
    	/// <summary>
    	/// Reference to the tagged attribute passed to LoadFromTagged. It is not owned, so Destroy
    	/// only clears it and never frees it.
    	/// </summary>
    	private TElTaggedAttribute FTaggedAttr = null;
    	
    	/// <summary>
    	/// The base class returns an empty OID. Subclasses override this, and LoadFromTagged
    	/// compares the tagged attribute type against it to decide whether to decode.
    	/// </summary>
    	virtual protected byte[] GetOID()
    	{
    		byte[] Result = SBUtils.__Global.EmptyArray();
    		return Result;
    	}
    	
    	/// <summary>
    	/// Bounds-checks against GetValueCount, so with no tagged attribute loaded every index
    	/// throws. Otherwise it returns the raw bytes of the value at that index.
    	/// </summary>
    	private byte[] GetValue(int Index)
    	{
    		if (Index < 0 || Index >= GetValueCount())
    			throw new ArgumentOutOfRangeException(@"Index out of range");
    		byte[] Result = (FTaggedAttr.AttrValues[Index] as TElAttributeValue).Value;
    		return Result;
    	}
    	
    	/// <summary>
    	/// Returns zero before LoadFromTagged has been called; afterwards it is the number of
    	/// values in the stored tagged attribute.
    	/// </summary>
    	private int GetValueCount()
    	{
    		int Result;
    		if (FTaggedAttr == null)
    		{
    			Result = 0;
    		}
    		else Result = FTaggedAttr.AttrValues.Count;
    		return Result;
    	}
        /// <summary>
        /// Constructs the instance.
        /// </summary>
        public TElControlAttribute() {
        	FTaggedAttr = null;
        }
        /// <summary>
        /// Performs clean-up.
        /// </summary>
        /// 
        /// <remarks>
        /// This method serves as a destructor.
        /// Call this method to free the object when it is no longer needed.
        /// </remarks>
        public override void Destroy()
        {
        	FTaggedAttr = null;
            base.Destroy();
        }
        
        /// <summary>
        /// Static entry point: it goes through the base MetaClass and returns an instance chosen by
        /// the registry. The instance is not loaded; call LoadFromTagged on it to fill it.
        /// </summary>
        public static TElControlAttribute CreateInstance(TElTaggedAttribute Tagged)
        {
        	return MetaClass.Instance.CreateInstance(Tagged);
        }
        /// <summary>
        /// Stores the tagged attribute first, so the indexer exposes its values even when decoding
        /// is skipped.
        /// </summary>
        virtual public void LoadFromTagged(TElTaggedAttribute Tagged)
        {
        	FTaggedAttr = Tagged;
        	// Decodes only when there is exactly one value and its attribute type matches this
        	// class's OID. Any other case leaves the subclass fields at their constructor defaults
        	// without raising an error.
        	if (Tagged.AttrValues.Count == 1 && SBUtils.__Global.CompareMem(Tagged.AttrType, GetOID()))
        	{
        		TElAttributeValue V = Tagged.AttrValues[0] as TElAttributeValue;
            	// A null value is passed as size 0 instead of dereferencing its length. Whether
            	// that is accepted is up to the subclass's LoadFromBuffer.
            	LoadFromBuffer(V.Value, 0, V.Value == null ? 0 : V.Value.Length);
        	}
        }

        /// <summary>
        /// Saves the attribute value to a buffer.
        /// </summary>
        /// 
        /// <param name="Buffer">
        /// The buffer to save the value to.
        /// </param>
        /// <param name="StartIndex">
        /// The array index to write the data from.
        /// </param>
        /// <param name="Size">
        /// Serves as both input and output parameter - defines the length of buffer
        /// and gets written with a number of bytes written to it.
        /// </param> 
        /// 
        /// <returns>
        /// True if the save operation succeeds, False if the buffer length is insufficient.
        /// </returns>
        virtual public bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            throw new EElCertificateRequestError(__Global.SNotImplemented);
        }

        /// <summary>
        /// Loads the attribute value from a buffer.
        /// </summary>
        /// 
        /// <param name="Buffer">
        /// A buffer containing serialized information.
        /// </param>
        /// <param name="StartIndex">
        /// An index in the buffer to begin loading data with.
        /// </param>
        /// <param name="Size">
        /// Length of the buffer.
        /// </param>
        virtual public void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
        {
            throw new EElCertificateRequestError(__Global.SNotImplemented);
        }
        /// <summary>
        /// Describes ASN.1 Object Identifier of the attribute.
        /// </summary>
        public byte[] OID
        {
        	get {return GetOID();}
        }
        /// <summary>
        /// Contains a value at the specified index.
        /// </summary>
        /// 
        /// <param name="Index">
        /// The zero-based index of the value to return.
        /// </param>
        [System.Runtime.CompilerServices.IndexerName("Values")]
        public byte[] this[int Index]
        {
        	get {return GetValue(Index);}
        }
        /// <summary>
        /// Specifies the number of values available.
        /// </summary>
        public int ValueCount
        {
        	get {return GetValueCount();}
        }

        /// <exclude/>
        public virtual MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        /// <exclude/>
        public class MetaClass
        {
            /// <exclude/>
            public static readonly MetaClass Instance;

            /// <summary>
            /// Builds the single shared MetaClass instance once, when the type is first used. The
            /// constructor is protected, so only subclasses can create more.
            /// </summary>
            static MetaClass()
            {
            	Instance = new MetaClass();
            }
            /// <exclude/>
            protected MetaClass(){}

            /// <exclude/>
            public virtual System.Type ActualType()
            {
            	return typeof(TElControlAttribute);
            }

            /// <exclude/>
            public virtual object @new()
			{
			    // The factory the registry calls. Each subclass MetaClass overrides it to
			    // construct its own attribute type.
			    return new TElControlAttribute();
			}

        	/// <summary>
        	/// Constructs an appropriate instance from the tagged attribute.
        	/// </summary>
        	public virtual TElControlAttribute CreateInstance(TElTaggedAttribute Tagged)
        	{
        		// Ignores which MetaClass it is called on in practice, because
        		// CreateAttributeInstance picks the class by the attribute's OID.
        		return TElControlAttribute.CreateAttributeInstance(this, Tagged);
        	}
        }

		/// <exclude/>
		public static TElControlAttribute CreateAttributeInstance(TElControlAttribute.MetaClass Cls, TElTaggedAttribute Tagged)
		{
		    // Looks up the OID in the registry. When no class is registered for it, a generic
		    // TElControlAttribute is used, whose LoadFromTagged will not decode anything because
		    // its empty OID does not match.
		    var Ctrl = __Global.CreateAttributeByOID(Tagged.AttrType);
		    if (Ctrl == null)
		        Ctrl = new TElControlAttribute();
			return Ctrl;
		}

    }
    
    /// <summary>
    /// One registry entry that pairs an OID with the MetaClass used to create instances for it.
    /// </summary>
    internal class TElAttrControlRecord : System.Object {
    	private byte[] FOID;
    	
    	/// <summary>
    	/// Clones the OID so that later changes to the caller's array cannot alter the registry
    	/// key.
    	/// </summary>
    	private void SetOID(byte[] V) {FOID = SBUtils.__Global.CloneArray(V);}
    	private TElControlAttribute.MetaClass FCls;
		/// <summary>
		/// An OID that describes control attribute purposes.
		/// </summary>
		public byte[] OID
		{
			get {return FOID;}
			set {this.SetOID(value);}
		}
		public TElControlAttribute.MetaClass Cls {
			get { return FCls; }
			set { FCls = value; }
		}
    }
    
}// namespace SBCMC

namespace SBCMC
{
    #region TElCMCStatusInfoAttribute
    /// <summary>
    /// Contains CMC status information attribute information accessor based on <see cref="TElControlAttribute"/>.
    /// </summary>
    /// 
    /// <remarks>
    /// Used in CMC requests and responses and contains information about success or failure of
    /// the CMC control request. In case of failure, it contains failure cause, in case of 
    /// pending it contains pending reason.
    /// </remarks>
    public class TElCMCStatusInfoAttribute : TElControlAttribute
    {
        
    	/// <summary>
    	/// Decoded or to-be-encoded status fields. FHasFailInfo and FHasPendInfo select which
    	/// optional choice, if any, SaveToBuffer writes after the status string.
    	/// </summary>
    	private int FCMCStatus;
        private int[] FBodyList;
        private string FStatusString;
        private bool FHasFailInfo;
        private bool FHasPendInfo;
        private int FFailInfo;

        /// <summary>
        /// Owned by this attribute: Destroy frees whatever TElPendInfo is assigned here, including
        /// one set through the PendInfo property.
        /// </summary>
        private TElPendInfo FPendInfo;
        
    	protected override byte[] GetOID()
    	{
    		byte[] Result = (byte[]) SBConstants.__Global.SB_CMC_OID_STATUS_INFO;
    		return Result;
    	}
    	
    	private int GetCMCStatus()
    	{
    		int Result = this.FCMCStatus;
    		return Result;
    	}
    	
    	/// <summary>
    	/// Setter behind the CMCStatus property; it stores the value without validation.
    	/// </summary>
    	private void SetCMSStatus(int Value)
    	{
    		this.FCMCStatus = Value;
    	}
    	
    	/// <summary>
    	/// Returns the stored array itself, so changes made by the caller change this attribute.
    	/// Only the setter copies.
    	/// </summary>
    	private int[] GetBodyList()
    	{
    		int[] Result = this.FBodyList;
    		return Result;
    	}
    	
    	/// <summary>
    	/// Copies the array, so the caller's array and this attribute's list stay independent
    	/// afterwards.
    	/// </summary>
    	private void SetBodyList(int[] Value)
    	{
    		this.FBodyList = SBUtils.__Global.CloneArray(Value);
    	}
    	
    	private string GetStatusString()
    	{
    		string Result = this.FStatusString;
    		return Result;
    	}
    	
    	private void SetStatusString(string Value)
    	{
    		this.FStatusString = Value;
    	}
    	
    	private bool GetHasPendInfo()
    	{
    		bool Result = this.FHasPendInfo;
    		return Result;
    	}
    	
    	private void SetHasPendInfo(bool Value)
    	{
    		this.FHasPendInfo = Value;
    	}
    	
    	private bool GetHasFailInfo()
    	{
    		bool Result = this.FHasFailInfo;
    		return Result;
    	}
    	
    	private void SetHasFailInfo(bool Value)
    	{
    		this.FHasFailInfo = Value;
    	}
    	
    	private int GetFailInfo()
    	{
    		int Result = this.FFailInfo;
    		return Result;
    	}
    	
    	private void SetFailInfo(int Value)
    	{
    		this.FFailInfo = Value;
    	}
    	
    	private TElPendInfo GetPendInfo()
    	{
    		TElPendInfo Result = this.FPendInfo;
    		return Result;
    	}
    	
    	/// <summary>
    	/// Stores the reference without copying and without freeing any previous object; from then
    	/// on the attribute frees it in Destroy.
    	/// </summary>
    	private void SetPendInfo(TElPendInfo Value)
    	{
    		this.FPendInfo = Value;
    	}
        /// <summary>
        /// Constructs the instance.
        /// </summary>
        public TElCMCStatusInfoAttribute() {
        	// Starts with an empty body list. SaveToBuffer refuses to encode until BodyList has
        	// been given at least one entry.
        	FCMCStatus = __Global.SB_CMC_STATUS_SUCCESS;
        	SBUtils.__Global.SetLength(ref FBodyList, 0);
        	FStatusString = "";
        	FHasFailInfo = false;
        	FHasPendInfo = false;
        	FFailInfo = 0;
        	FPendInfo = null;
        }
        /// <summary>
        /// Performs clean-up.
        /// </summary>
        /// 
        /// <remarks>
        /// This method serves as a destructor.
        /// Call this method to free the object when it is no longer needed.
        /// </remarks>
        public override void Destroy()
        {
        	// Frees the owned pending-info object, if any, before the base class clears the
        	// tagged-attribute reference.
        	if (FPendInfo != null)
        	{
        		object tempObject = FPendInfo;
        		SBUtils.__Global.FreeAndNil(ref tempObject);
        		FPendInfo = (TElPendInfo)tempObject;
        	}
            base.Destroy();
        }
	    
        /// <summary>
        /// Encodes SEQUENCE { INTEGER status, SEQUENCE OF INTEGER bodyList, optional UTF8String
        /// statusString, optional failInfo INTEGER or pendInfo SEQUENCE }. It returns whatever the
        /// tree's SaveToBuffer reports for the given buffer and Size.
        /// </summary>
        public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
        {
        	bool Result = false;
        	TElASN1ConstrainedTag Seq, Seq2;
        	TElASN1SimpleTag Atag;
        	int I = 0;
        	
        	Seq = TElASN1ConstrainedTag.CreateInstance();
        	try
        	{
	        	Seq.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
	        	Atag = ((SBASN1Tree.TElASN1SimpleTag)(Seq.GetField(Seq.AddField(false))));
	        	SBASN1Tree.__Global.ASN1WriteInteger(Atag, FCMCStatus);
	        	// The body list check comes after the tree has been created, so the exception
	        	// leaves through the finally block, which frees the tree.
	        	if (FBodyList == null || FBodyList.Length == 0)
	        	{
	        		throw new EElCertificateRequestError(__Global.SBodyListMissing);
	        	}
	        	Seq2 = ((SBASN1Tree.TElASN1ConstrainedTag)(Seq.GetField(Seq.AddField(true))));
	        	Seq2.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
	        	int stop0 = FBodyList.Length - 1;
	        	// Writes one INTEGER per body list entry in array order. For example, BodyList =
	        	// {1, 5} produces a SEQUENCE of two INTEGERs, 1 and 5.
	        	if (I <= stop0) do
	        	{
	        		Atag = ((SBASN1Tree.TElASN1SimpleTag)(Seq2.GetField(Seq2.AddField(false))));
	        		SBASN1Tree.__Global.ASN1WriteInteger(Atag, FBodyList[I]);
	        		I++;
	        	} while (I != stop0 + 1);
	        	// An empty or null status string is omitted completely rather than encoded as an
	        	// empty UTF8String.
	        	if (FStatusString != null && FStatusString.Length > 0)
	        	{
	        		Atag = ((SBASN1Tree.TElASN1SimpleTag)(Seq.GetField(Seq.AddField(false))));
	        		// The content is the full encoding returned by WriteUTF8String, so the tag is
	        		// told not to add a header of its own; the pending token and time use the same
	        		// pattern below.
	        		Atag.WriteHeader = false;
	        		Atag.Content = SBASN1.__Global.WriteUTF8String(FStatusString);
	        	}
	        	// Fail info takes priority: if both flags are set, only the INTEGER is written and
	        	// the pending information is dropped.
	        	if (FHasFailInfo)
	        	{
	        		Atag = ((SBASN1Tree.TElASN1SimpleTag)(Seq.GetField(Seq.AddField(false))));
	        		SBASN1Tree.__Global.ASN1WriteInteger(Atag, FFailInfo);
	        	}
	        	else
	        	{
	        		if (FHasPendInfo)
	        		{
	        			// Pending info is a nested SEQUENCE of the token OCTET STRING followed by
	        			// the GeneralizedTime. It reads FPendInfo, so a PendInfo object must be
	        			// assigned when HasPendInfo is set.
	        			Seq2 = ((SBASN1Tree.TElASN1ConstrainedTag)(Seq.GetField(Seq.AddField(true))));
	        			Seq2.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
	        			Atag = ((SBASN1Tree.TElASN1SimpleTag)(Seq2.GetField(Seq2.AddField(false))));
	        			Atag.WriteHeader = false;
	        			Atag.Content = SBASN1.__Global.WriteOctetString(FPendInfo.PendToken);
	        			Atag = ((SBASN1Tree.TElASN1SimpleTag)(Seq2.GetField(Seq2.AddField(false))));
	        			Atag.WriteHeader = false;
	        			Atag.Content = SBASN1.__Global.WriteGeneralizedTime(FPendInfo.PendTime);
	        		}
	        	}
	        	// The whole encoding is produced here in one step. Size is passed by ref, so the
	        	// tree reports how many bytes it used or needs.
	        	Result = Seq.SaveToBuffer(ref Buffer, StartIndex, ref Size);
        	}
        	finally
        	{
        		// Frees the temporary tree whether encoding succeeded or threw.
        		object tempObject = Seq;
        		SBUtils.__Global.FreeAndNil(ref tempObject);
        		Seq = (TElASN1ConstrainedTag)tempObject;
        	}
        	
        	return Result;
        }
        
        /// <summary>
        /// Decodes the layout that SaveToBuffer writes. Fields that are absent from the input keep
        /// their previous values; nothing is reset first, so reusing an instance can carry over an
        /// old status string, flags or pending info.
        /// </summary>
        public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
        {
        	TElASN1ConstrainedTag Seq;
        	TElASN1ConstrainedTag Seq2;
        	TElASN1ConstrainedTag BodyListSeq;
        	TElASN1SimpleTag Atag;
        	TElASN1CustomTag C;
        	bool SSPresent;
        	int I = 0;

        	Seq = TElASN1ConstrainedTag.CreateInstance();
        	try
        	{
	        	// The buffer is parsed as a container whose only child must be the status
	        	// SEQUENCE. Parse failure, a wrong child count, or a non-constructed child all
	        	// raise SWrongAttribute.
	        	if (!Seq.LoadFromBuffer(Buffer, StartIndex, Size))
	        	{
	        		throw new EElCertificateRequestError(__Global.SWrongAttribute);
	        	}
	        	if (Seq.Count != 1 || !Seq.GetField(0).IsConstrained)
	        	{
	        		throw new EElCertificateRequestError(__Global.SWrongAttribute);
	        	}
	        	Seq2 = ((SBASN1Tree.TElASN1ConstrainedTag)(Seq.GetField(0)));
	        	// At least status and body list are required. The first must be primitive and the
	        	// second constructed, otherwise the casts below would fail.
	        	if (Seq2.Count < 2 || Seq2.GetField(0).IsConstrained || !Seq2.GetField(1).IsConstrained)
	        	{
	        		throw new EElCertificateRequestError(__Global.SWrongAttribute);
	        	}
	        	Atag = ((SBASN1Tree.TElASN1SimpleTag)(Seq2.GetField(0)));
	        	if (!Atag.CheckType(SBASN1Tree.__Global.SB_ASN1_INTEGER, false))
	        	{
	        		throw new EElCertificateRequestError(__Global.SWrongAttribute);
	        	}
	        	FCMCStatus = SBASN1Tree.__Global.ASN1ReadInteger(Atag);
	        	BodyListSeq = ((SBASN1Tree.TElASN1ConstrainedTag)(Seq2.GetField(1)));
	        	if (!BodyListSeq.CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true))
	        	{
	        		throw new EElCertificateRequestError(__Global.SWrongAttribute);
	        	}
	        	// The body list is sized to the element count before reading, so its length always
	        	// matches the encoded SEQUENCE.
	        	SBUtils.__Global.SetLength(ref FBodyList, BodyListSeq.Count);
	        	int stop0 = BodyListSeq.Count - 1;
	        	if (I <= stop0) do
	        	{
	        		if (BodyListSeq.GetField(I).IsConstrained)
	        		{
	        			I++;
	        			continue;
	        		}
	        		Atag = ((SBASN1Tree.TElASN1SimpleTag)(BodyListSeq.GetField(I)));
	        		FBodyList[I] = SBASN1Tree.__Global.ASN1ReadInteger(Atag);
	        		I++;
	        	} while (I != stop0 + 1);
	        	// A third element is either a UTF8String status string or directly the fail/pend
	        	// choice. The fourth element is read only after a status string, so with no status
	        	// string any fourth element is ignored.
	        	if (Seq2.Count > 2)
	        	{
	        		C = Seq2.GetField(2);
	        		if (C.CheckType(SBASN1Tree.__Global.SB_ASN1_UTF8STRING, false))
	        		{
	        			SSPresent = true;
	        			Atag = ((SBASN1Tree.TElASN1SimpleTag)(C));
	        			FStatusString = SBStrUtils.__Global.UTF8ToStr(Atag.Content);
	        		}
	        		else
	        		{
	        			SSPresent = false;
	        			ReadCMCStatusInfoChoice(C);
	        		}
	        		if (SSPresent && Seq2.Count == 4)
	        		{
	        			ReadCMCStatusInfoChoice(Seq2.GetField(3));
	        		}
	        	}
        	}
        	finally
        	{
        		object tempObject = Seq;
        		SBUtils.__Global.FreeAndNil(ref tempObject);
        		Seq = (TElASN1ConstrainedTag)tempObject;
        	}
        }
        
        /// <summary>
        /// Describes ASN.1 Object Identifier of the attribute.
        /// </summary>
        public byte[] OID
        {
        	get {return GetOID();}
        }
        /// <summary>
        /// Returns or sets the overall CMC request status.
        /// </summary>
        public int CMCStatus
        {
        	get {return GetCMCStatus();}
        	set {SetCMSStatus(value);}
        }
        /// <summary>
        /// Contains a list of body part numbers in original request describing the controls processed in this message.
        /// </summary>
        public int[] BodyList
        {
        	get {return GetBodyList();}
        	set {SetBodyList(value);}
        }
        /// <summary>
        /// Returns or sets the textual description of the CMC response status.
        /// </summary>
        public string StatusString
        {
        	get {return GetStatusString();}
        	set {SetStatusString(value);}
        }
        /// <summary>
        /// Returns, or sets, a flag whether the response message contains CMC pending information. 
        /// </summary>
        public bool HasPendInfo
        {
        	get {return GetHasPendInfo();}
        	set {SetHasPendInfo(value);}
        }
        /// <summary>
        /// Returns, or sets, a flag whether the response message contains CMC failure information.
        /// </summary>
        public bool HasFailInfo
        {
        	get {return GetHasFailInfo();}
        	set {SetHasFailInfo(value);}
        }
        /// <summary>
        /// Returns or sets the overall failure cause of the response.
        /// </summary>
        /// 
        /// <remarks>
        /// Possible values are SB_CMC_FAIL_INFO_BAD_ALG, SB_CMC_FAIL_INFO_INTERNAL_CA_ERROR and so on.
        /// </remarks>
        public int FailInfo
        {
        	get {return GetFailInfo();}
        	set {SetFailInfo(value);}
        }
        /// <summary>
        /// Contains CMC pending information.
        /// </summary>
        public TElPendInfo PendInfo
        {
        	get {return GetPendInfo();}
        	set {SetPendInfo(value);}
        }

        public override TElControlAttribute.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }
        

		/// <exclude/>
        public new class MetaClass : TElControlAttribute.MetaClass
        {
			/// <exclude/>
            public static new readonly MetaClass Instance;

			static MetaClass()
			{
				Instance = new TElCMCStatusInfoAttribute.MetaClass();
			}

			/// <exclude/>
            protected MetaClass(){}


            /// <exclude/>
            public override System.Type ActualType()
            {
            	return typeof(TElCMCStatusInfoAttribute);
            }

            /// <exclude/>
            public override object @new()
			{
			    return new TElCMCStatusInfoAttribute();
			}
        }
        
    	/// <summary>
    	/// Reads an INTEGER fail code and makes failure the only active choice by clearing the
    	/// pending flag.
    	/// </summary>
    	public void ReadCMCFailInfo(TElASN1SimpleTag Tag)
    	{
    		FFailInfo = SBASN1Tree.__Global.ASN1ReadInteger(Tag);
    		FHasPendInfo = false;
    		FHasFailInfo = true;
    	}
    	
    	/// <summary>
    	/// Builds a new pending-info object from a two-element SEQUENCE of an OCTET STRING token
    	/// and a GeneralizedTime. The flags change only after both parts are parsed.
    	/// </summary>
    	public void ReadCMCPendInfo(TElASN1ConstrainedTag Tag)
    	{
    		FPendInfo = new TElPendInfo();
    		try
    		{
    			TElASN1SimpleTag Atag = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(0)));
    			if (!Atag.CheckType(SBASN1Tree.__Global.SB_ASN1_OCTETSTRING, false))
    			{
    				throw new EElCertificateRequestError(__Global.SWrongAttribute);
    			}
    			// The token bytes and time are written to TElPendInfo's fields directly, not
    			// through its properties.
    			FPendInfo.FPendToken = Atag.Content;
    			Atag = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(1)));
    			if (!Atag.CheckType(SBASN1Tree.__Global.SB_ASN1_GENERALIZEDTIME, false))
    			{
    				throw new EElCertificateRequestError(__Global.SWrongAttribute);
    			}
    			FPendInfo.FPendTime = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(Atag.Content));
    			FHasPendInfo = true;
    			FHasFailInfo = false;
    		}
    		catch (Exception)
    		{
    			// On any parse error the new object is freed and FPendInfo is left null before the
    			// exception is rethrown, so a partly read pending info is never kept.
    			object tempObject = FPendInfo;
   				SBUtils.__Global.FreeAndNil(ref tempObject);
   				FPendInfo = (TElPendInfo)tempObject;
   				throw;
    		}
    	}

    	/// <summary>
    	/// Selects the choice by tag: an INTEGER means fail info, and a SEQUENCE means pending
    	/// info. A tag of any other type is accepted silently and changes nothing.
    	/// </summary>
    	public void ReadCMCStatusInfoChoice(TElASN1CustomTag Tag)
    	{
    		if (Tag.CheckType(SBASN1Tree.__Global.SB_ASN1_INTEGER, false))
    		{
    			ReadCMCFailInfo(((SBASN1Tree.TElASN1SimpleTag)(Tag)));
    		}
    		else if (Tag.CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true))
    		{
    			TElASN1ConstrainedTag Top = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag));
    			// Pending info must have exactly two elements, and the first must be an OCTET
    			// STRING; the GeneralizedTime check happens inside ReadCMCPendInfo.
    			if (Top.Count != 2)
    			{
    				throw new EElCertificateRequestError(__Global.SWrongAttribute);
    			}
    			if (Top.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_OCTETSTRING, false))
    			{
    				ReadCMCPendInfo(Top);
    			}
    			else throw new EElCertificateRequestError(__Global.SWrongAttribute);
    		}
    	}
    }
    #endregion
}
