/*
 * Defines the exception types, shared constants and two XML-backed node classes for trusted-list
 * data. Both node classes derive from TElTSLNode and override the same cycle: Assign deep-copies
 * from another node of the same type, Clear and IsEmpty reset and test their own content,
 * LoadFromXML reads child elements after the base has read its part, and SaveToXML appends
 * children to the element the base creates. Before a child is saved, the parent copies its own
 * FTSLVersion into that child, so namespace selection through __Global.GetTSLNamespaceURI stays
 * consistent down the tree. Each node type has a MetaClass singleton that can create instances by
 * XML name.
 */
using System;
using System.Runtime.CompilerServices;
using SBCustomCertStorage;
using SBLists;
using SBStrUtils;
using SBUtils;
using SBX509;
using SBAsn1;
using SBAsn1Tree;
using SBPEM;
using SBPKCS12;
using SBX509Ext;
using SBX509ExtUtils;
using SBRSAUtils;
using SBDSAUtils;
using SBConstants;
using SBXMLConstants;
using SBXMLDefs;
using SBXMLUtils;
using SBXMLCore;
using SBEBCMP;
using SBEBCOMP;
using SBEBTRNFRMS;
using SBOIDs;
using SBASN1OIDHash;
using SBTSPCommon;
using SBBinarySearch;
using SBBinarySearchAsn1;
using SBBinarySearchBytes;
using SBBinarySearchDoubles;
using SBBinarySearchInteger;
using SBBinarySearchStrings;
using SBBinarySearchWord;
using SBDecimalCollection;
using SBInt64Collection;
using SBSingleCollection;
using SBWordCollection;
using SBScriptingValueStringCollection;
using SBJSONHash;
using SBMessages;
namespace SBTrustedListCore
{
/// <summary>
/// Exception raised for security-related trusted-list failures. Every constructor forwards its
/// arguments unchanged to the matching EElTSLError constructor and adds no state, so a catch of
/// EElTSLError also catches this type.
/// </summary>
public class EElTSLSecurityError : EElTSLError
{

	public EElTSLSecurityError(string AMessage) : base(AMessage)
	{
	}

	public EElTSLSecurityError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
	{
	}

	public EElTSLSecurityError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
	{
	}

	public EElTSLSecurityError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
	{
	}

	public EElTSLSecurityError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
	{
	}

	public EElTSLSecurityError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
	{
	}

	public EElTSLSecurityError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
	{
	}

	public EElTSLSecurityError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElTSLSecurityError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElTSLSecurityError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElTSLSecurityError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElTSLSecurityError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}

	public EElTSLSecurityError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}

	public EElTSLSecurityError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
	{
	}

	public EElTSLSecurityError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}

	public EElTSLSecurityError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}

	public EElTSLSecurityError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElTSLSecurityError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElTSLSecurityError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
}

/// <summary>
/// Root exception for trusted-list code, derived from ESecureBlackboxError. Each overload passes
/// its arguments straight to the base. The shown callers pass a {0}-style format with a parameter,
/// for example "Index out of bounds ({0})." with the offending index.
/// </summary>
public class EElTSLError : SBBaseClasses.ESecureBlackboxError
{
	public EElTSLError(String AMessage) : base(AMessage)
    {
    }

    public EElTSLError(int AErrorCode, String AMessage) 
		: base(AErrorCode, AMessage)
    {
    }

	public EElTSLError(int AErrorCode, int ASupplErrorCode, String AMessage) 
		: base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }

    public EElTSLError(int AErrorCode, String AMessage, Exception InnerException) :
		base(AErrorCode, AMessage, InnerException)
    {
    }

	public EElTSLError(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage) :
		base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {            
    }

	public EElTSLError(int AErrorCode, string AMessageFormat, string Param1) 
		: base(AErrorCode, AMessageFormat, Param1)
	{
	}

	public EElTSLError(int AErrorCode, string AMessageFormat, int Param1) 
		: base(AErrorCode, AMessageFormat, Param1)
	{
	}

	public EElTSLError(int AErrorCode, string AMessageFormat, string Param1, int Param2) 
		: base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElTSLError(int AErrorCode, string AMessageFormat, int Param1, string Param2) 
		: base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElTSLError(int AErrorCode, string AMessageFormat, int Param1, int Param2) 
		: base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElTSLError(int AErrorCode, string AMessageFormat, string Param1, string Param2) 
		: base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElTSLError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) 
		: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}

	public EElTSLError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) 
		: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}

	public EElTSLError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) 
		: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
	{
	}

	public EElTSLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) 
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}

	public EElTSLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) 
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}

	public EElTSLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) 
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElTSLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) 
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElTSLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) 
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
}

/// <summary>
/// Node that owns an ordered list of TElTSLTSPType entries. Entries held here are freed by
/// ClearProviders, Delete and Destroy, so an object passed to Add must not be freed or shared
/// elsewhere afterwards.
/// </summary>
public class TElTSLTrustServiceProviderList : TElTSLNode
{
	/// <summary>
	/// Holds TElTSLTSPType objects only; every reader casts with "as", so an entry of any other
	/// type would read back as null.
	/// </summary>
	protected internal ArrayList FProviders;

	/// <summary>
	/// Frees every entry, nulls its slot and then empties the list. Clear, Assign and Destroy all
	/// go through here, so an entry is never left referenced after it has been freed.
	/// </summary>
	protected internal void ClearProviders()
	{
		int i;
		{
			var stop = FProviders.Count - 1;
			for (i = 0; i <= stop; i++)
			{
				(FProviders[i] as TElTSLTSPType).Free();
				FProviders[i]= null;
			}
		}
		FProviders.Clear();
	}

	protected internal int GetCount()
	{
		int result;
		result = FProviders.Count;
		return result;
	}

	/// <summary>
	/// Valid indexes are 0 to Count-1. For example, with Count 3 an index of 3 or -1 throws
	/// EElTSLError with SB_TSL_ERROR_INDEX_OUT_OF_BOUNDS (741376 + 3 = 741379) instead of an
	/// ArrayList exception.
	/// </summary>
	protected internal TElTSLTSPType GetTrustServiceProvider(int Index)
	{
		TElTSLTSPType result;
		if ((Index >= 0) && (Index < Count))
		{
			result = FProviders[Index]as TElTSLTSPType;
		}
		else throw new EElTSLError(__Global.SB_TSL_ERROR_INDEX_OUT_OF_BOUNDS, "Index out of bounds ({0}).", Index);
		return result;
	}

	/// <summary>
	/// Uses "TrustServiceProviderList" as the default element name passed to the base node.
	/// </summary>
	public TElTSLTrustServiceProviderList() : this("TrustServiceProviderList")
	{
	}

	public TElTSLTrustServiceProviderList(string AXMLName) : base(AXMLName)
	{
		FProviders = new ArrayList();
	}

	/// <summary>
	/// Entries are freed before the list that holds them, and the base is torn down last. Freeing
	/// the list first would lose the only references to the entries.
	/// </summary>
	public override void Destroy()
	{
		ClearProviders();
		object TempObj = FProviders;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		FProviders = (ArrayList)TempObj;
		base.Destroy();
	}

	/// <summary>
	/// The type check runs before anything is changed, so a wrong source leaves this node
	/// untouched. After base.Assign, the existing entries are freed and each source entry is copied
	/// into a fresh TElTSLTSPType, so the two lists never share provider objects.
	/// </summary>
	public override void Assign(TElTSLNode Source)
	{
		if (!(Source is TElTSLTrustServiceProviderList))
		{
			throw new EElTSLError(__Global.SB_TSL_ERROR_INVALID_OBJECT_TYPE_PARAMETER, __Global.STSLInvalidTypeCast);
		}
		base.Assign(Source);
		ClearProviders();
		TElTSLTrustServiceProviderList lSource = Source as TElTSLTrustServiceProviderList;
		TElTSLTSPType lProvider;
		int i;
		
		{
			var stop = lSource.Count - 1;
			for (i = 0; i <= stop; i++)
			{
				lProvider = new TElTSLTSPType();
				lProvider.Assign(lSource[i]);
				FProviders.Add(lProvider);
			}
		}
	}

	/// <summary>
	/// Resets the base node state first, then frees all providers.
	/// </summary>
	public override void Clear()
	{
		base.Clear();
		ClearProviders();
	}

	/// <summary>
	/// Only the provider count decides emptiness; state held by the base node is not consulted.
	/// </summary>
	public override bool IsEmpty()
	{
		bool result;
		result = FProviders.Count == 0;
		return result;
	}

	/// <summary>
	/// Appends a default provider and returns its index, which ArrayList.Add gives as the old
	/// count. For example, on a list of 2 the result is 2.
	/// </summary>
	public int Add()
	{
		int result;
		result = FProviders.Add(new TElTSLTSPType());
		return result;
	}

	/// <summary>
	/// A null argument returns -1 and adds nothing. Otherwise FXMLName is set so the entry saves as
	/// a TrustServiceProvider element, and the list takes ownership of the object.
	/// </summary>
	public int Add(TElTSLTSPType Provider)
	{
		int result;
		if (Provider == null)
		{
			result = -1;
			return result;
		}
		Provider.FXMLName = "TrustServiceProvider";
		result = FProviders.Add(Provider);
		return result;
	}

	/// <summary>
	/// Passes straight to ArrayList.Insert. The index may range from 0 to Count, and ArrayList
	/// throws ArgumentOutOfRangeException outside that range. No null check is made and FXMLName is
	/// left as the caller set it.
	/// </summary>
	public void Insert(int Index, TElTSLTSPType Provider)
	{
		FProviders.Insert(Index, Provider);
	}

	/// <summary>
	/// Frees the entry before removing its slot. Indexes outside 0 to Count-1 raise the same
	/// EElTSLError as the indexer.
	/// </summary>
	public void Delete(int Index)
	{
		if ((Index >= 0) && (Index < Count))
		{
			(FProviders[Index]as TElTSLTSPType).Free();
			FProviders.RemoveAt(Index);
		}
		else throw new EElTSLError(__Global.SB_TSL_ERROR_INDEX_OUT_OF_BOUNDS, "Index out of bounds ({0}).", Index);
	}

	/// <summary>
	/// New providers are appended after any already present; the list is not cleared first. Only
	/// direct children are scanned. A child is taken when it is an element whose local name is
	/// TrustServiceProvider, whatever its namespace. Text and comment nodes are skipped.
	/// </summary>
	public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
	{
		base.LoadFromXML(Element, ATSLVersion);

		{
			TElXMLDOMNode node = Element.FirstChild;
			while (node != null)
			{
				TElTSLTSPType lTSP;
				if ((node.NodeType == SBXMLDefs.__Global.ELEMENT_NODE) && (node.LocalName == "TrustServiceProvider"))
				{
					lTSP = new TElTSLTSPType();
					// If a child fails to load, only the partly built provider is freed and the
					// exception is rethrown. Providers loaded from earlier siblings stay in the
					// list.
					try
					{
						lTSP.LoadFromXML(node as TElXMLDOMElement, ATSLVersion);
						FProviders.Add(lTSP);
					}
					catch (Exception)
					{
						object TempObj = lTSP;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						lTSP = (TElTSLTSPType)TempObj;
						throw;
					}
				}
				node = node.NextSibling;
			}
		}
	}

	/// <summary>
	/// The base creates this node's element, and each provider is appended to it in list order. An
	/// empty list yields the element with no children.
	/// </summary>
	public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
	{
		TElTSLTSPType lProvider;
		int i;
		TElXMLDOMElement result = base.SaveToXML(Document, Formatter);

		{
			var stop = FProviders.Count - 1;
			for (i = 0; i <= stop; i++)
			{
				lProvider = FProviders[i]as TElTSLTSPType;
				// Each provider inherits this list's version before it is saved, so its own
				// namespace lookups match its parent.
				lProvider.FTSLVersion = FTSLVersion;
				TElXMLCustomFormatter.AppendElement(Formatter, result, lProvider, Document);
			}
		}
		return result;
	}

	public int Count
	{
		get { return GetCount(); }
	}

	/// <summary>
	/// IndexerName gives the read-only indexer the name TrustServiceProviders for languages that
	/// see indexers as named properties. Access goes through GetTrustServiceProvider and its bounds
	/// check.
	/// </summary>
	[IndexerName("TrustServiceProviders")]
	public TElTSLTSPType this[int Index]
	{
		get { return GetTrustServiceProvider(Index); }
	}

	/// <summary>
	/// Returns the shared MetaClass singleton, letting generic node code create further instances
	/// of this type.
	/// </summary>
	public override TElTSLNode.MetaClass GetMetaClass()
	{
		return TElTSLTrustServiceProviderList.MetaClass.Instance;
	}

	public new class MetaClass : TElTSLNode.MetaClass
	{
		public static new readonly TElTSLTrustServiceProviderList.MetaClass Instance;

		protected MetaClass() : base()
		{
		}

		static MetaClass()
		{
			Instance = new TElTSLTrustServiceProviderList.MetaClass();
		}

		public override Type ActualType()
		{
			return typeof(TElTSLTrustServiceProviderList);
		}

		public object @new()
		{
			return new TElTSLTrustServiceProviderList();
		}

		public override object @new(string AXMLName)
		{
			return new TElTSLTrustServiceProviderList(AXMLName);
		}
	}
}

/// <summary>
/// Shared version numbers, error codes, URI and message strings, and the helpers that choose a
/// namespace and prefix by version.
/// </summary>
public class __Global
{
	/// <summary>
	/// Version numbers passed around as ATSLVersion and FTSLVersion. The two helpers below treat
	/// only TSL_v1 specially.
	/// </summary>
	public const short TSL_v1 = 1;
	public const short TSL_v2 = 2;
	public const short TSL_v3 = 3;
	public const short TSL_v4 = 4;
	public const short TSL_v5 = 5;

	// TSL error codes
	public const int ERROR_FACILITY_TSL = 741376;
	/// <summary>
	/// Error codes are offsets from a common base: general errors at base+1 to base+5, the XML
	/// block at base+256 = 741632 and the ASN.1 block at base+512 = 741888. For example,
	/// SB_TSL_ERROR_INVALID_XML_ELEMENT is 741632 + 13 = 741645.
	/// </summary>
	public const int SB_TSL_ERROR_BASE = 741376;
	public const int SB_TSL_ERROR_XML = SB_TSL_ERROR_BASE + 256;
	public const int SB_TSL_ERROR_ASN1 = SB_TSL_ERROR_BASE + 512;
	public const int SB_TSL_ERROR_INTERNAL_ERROR = SB_TSL_ERROR_BASE + 1;
	public const int SB_TSL_ERROR_NOT_IMPLEMENTED = SB_TSL_ERROR_BASE + 2;
	public const int SB_TSL_ERROR_INDEX_OUT_OF_BOUNDS = SB_TSL_ERROR_BASE + 3;
	public const int SB_TSL_ERROR_INVALID_PARAMATER = SB_TSL_ERROR_BASE + 4;
	public const int SB_TSL_ERROR_INVALID_OBJECT_TYPE_PARAMETER = SB_TSL_ERROR_BASE + 5;
	public const int SB_TSL_ERROR_NO_XML_ELEMENT_PARAMETER = SB_TSL_ERROR_XML + 11;
	public const int SB_TSL_ERROR_NO_XML_DOCUMENT_PARAMETER = SB_TSL_ERROR_XML + 12;
	public const int SB_TSL_ERROR_INVALID_XML_ELEMENT = SB_TSL_ERROR_XML + 13;

	/// <summary>
	/// Further codes inside the XML block, at offsets 14, 15 and 21 to 23 from SB_TSL_ERROR_XML.
	/// </summary>
	public const int SB_TSL_ERROR_NO_KEY_DATA= SB_TSL_ERROR_XML + 14;
	public const int SB_TSL_ERROR_NO_CERTIFICATE = SB_TSL_ERROR_XML + 15;
	public const int SB_TSL_ERROR_ASYNC_STATE_CERTIFICATE_LOAD_FAILED= SB_TSL_ERROR_XML + 21;
	public const int SB_TSL_ERROR_SIGNATURE_CALCULATED_CANT_SIGN= SB_TSL_ERROR_XML + 22;
	public const int SB_TSL_ERROR_SIGNATURE_NOT_CALCULATED_CANT_VALIDATE= SB_TSL_ERROR_XML + 23;
	
	// TSL constants
	public const string xmlTSLNamespace_v1_1_1 = "http://uri.etsi.org/02231/v1.1.1#";
	/// <summary>
	/// One of the two namespace URIs GetTSLNamespaceURI can return; the other is the v1.1.1 URI
	/// above.
	/// </summary>
	public const string xmlTSLNamespace_v2 = "http://uri.etsi.org/02231/v2#";

	/// <summary>
	/// Further URI constants used as namespace and tag values.
	/// </summary>
	public const string xmlTSLSvcInfoExt = "http://uri.etsi.org/TrstSvc/SvcInfoExt/eSigDir-1999-93-EC-TrustedList/#";
	public const string xmlTSLPrefix = "tsl";
	public const string xmlTSLAdditionalTypesNamespace = "http://uri.etsi.org/02231/v2/additionaltypes#";
	public const string xmlTSLTag02231 = "http://uri.etsi.org/02231/TSLTag";
	public const string xmlTSLTag19612 = "http://uri.etsi.org/19612/TSLTag";

	// Scheme types
	public const string xmlTSLTypeGeneric = "http://uri.etsi.org/TrstSvc/TSLType/generic";
	/// <summary>
	/// URI values for the list type, followed by status-detection, service-type and service-status
	/// values, all kept as plain string constants.
	/// </summary>
	public const string xmlTSLTypeSchemes = "http://uri.etsi.org/TrstSvc/TSLType/schemes";

	// Status detection
	public const string xmlTSLStatusDetnApproachActive = "http://uri.etsi.org/TrstSvc/TSLType/StatusDetn/active";
	public const string xmlTSLStatusDetnApproachPassive = "http://uri.etsi.org/TrstSvc/TSLType/StatusDetn/passive";
	public const string xmlTSLStatusDetnApproachDelinquent = "http://uri.etsi.org/TrstSvc/TSLType/StatusDetn/delinquent";
	public const string xmlTSLStatusDetnApproachList = "http://uri.etsi.org/TrstSvc/TSLType/StatusDetn/list";

	// Services
	public const string xmlTSLServiceTypeCAPKC = "http://uri.etsi.org/TrstSvc/Svctype/CA/PKC";
	public const string xmlTSLServiceTypeCAQC = "http://uri.etsi.org/TrstSvc/Svctype/CA/QC";
	public const string xmlTSLServiceTypeTSA = "http://uri.etsi.org/TrstSvc/Svctype/TSA";
	public const string xmlTSLServiceTypeCertStatusOCSP = "http://uri.etsi.org/TrstSvc/Svctype/Certstatus/OCSP";
	public const string xmlTSLServiceTypeCertStatusCRL = "http://uri.etsi.org/TrstSvc/Svctype/Certstatus/CRL";
	public const string xmlTSLServiceTypeRA = "http://uri.etsi.org/TrstSvc/Svctype/RA";
	public const string xmlTSLServiceTypeIdVerification = "http://uri.etsi.org/TrstSvc/Svctype/IdV";
	public const string xmlTSLServiceTypeCertGeneration = "http://uri.etsi.org/TrstSvc/Svctype/CGen";
	public const string xmlTSLServiceTypeAttrCA = "http://uri.etsi.org/TrstSvc/Svctype/ACA";
	public const string xmlTSLServiceTypeArchival = "http://uri.etsi.org/TrstSvc/Svctype/Archiv";
	public const string xmlTSLServiceTypeRegisteredEmail = "http://uri.etsi.org/TrstSvc/Svctype/REM";
	public const string xmlTSLServiceTypeKeyEscrow = "http://uri.etsi.org/TrstSvc/Svctype/KEscrow";
	public const string xmlTSLServiceTypePINPassword = "http://uri.etsi.org/TrstSvc/Svctype/PPwd";
	public const string xmlTSLServiceTypeSignaturePolicyAuthority = "http://uri.etsi.org/02231/Svctype/SignaturePolicyAuthority";
	public const string xmlTSLServiceTypeSupervision = "http://uri.etsi.org/TrstSvc/Svctype/supervision";
	public const string xmlTSLServiceTypeVoluntary = "http://uri.etsi.org/TrstSvc/Svctype/voluntary";
	public const string xmlTSLServiceTypeTSLIssuer = "http://uri.etsi.org/TrstSvd/Svctype/TSLIssuer";
	public const string xmlTSLServiceTypeUnspecified = "http://uri.etsi.org/TrstSvc/Svctype/unspecified";

	// Service statuses
	public const string xmlTSLServiceStatusInAccordance = "http://uri.etsi.org/TrstSvc/Svcstatus/inaccord";
	public const string xmlTSLServiceStatusExpired = "http://uri.etsi.org/TrstSvc/Svcstatus/expired";
	public const string xmlTSLServiceStatusSuspended = "http://uri.etsi.org/TrstSvc/Svcstatus/suspended";
	public const string xmlTSLServiceStatusRevoked = "http://uri.etsi.org/TrstSvc/Svcstatus/revoked";
	public const string xmlTSLServiceStatusNotInAccordance = "http://uri.etsi.org/TrstSvc/Svcstatus/notinaccord";
	public const string xmlTSLServiceStatusUnderSupervision = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/undersupervision";
	public const string xmlTSLServiceStatusSupervisionInCessation = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/supervisionincessation";
	public const string xmlTSLServiceStatusSupervisionCeased = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/supervisionceased";
	public const string xmlTSLServiceStatusSupervisionRevoked = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/supervisionrevoked";
	public const string xmlTSLServiceStatusAccredited = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/accredited";
	public const string xmlTSLServiceStatusAccreditationCeased = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/accreditationceased";
	public const string xmlTSLServiceStatusAccreditationRevoked = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/accreditationrevoked";
	public const string xmlTSLServiceStatusGranted = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/granted";
	public const string xmlTSLServiceStatusWithdrawn = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/withdrawn";
	public const string xmlTSLServiceStatusSetByNationalLaw = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/setbynationallaw";
	public const string xmlTSLServiceStatusRecognizedAtNationalLevel = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/recognisedatnationallevel";
	public const string xmlTSLServiceStatusDeprecatedByNationalLaw = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/deprecatedbynationallaw";
	public const string xmlTSLServiceStatusDeprecatedAtNationalLevel = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/deprecatedatnationallevel";

	// Scheme rules
	public const string xmlTSLSchemeRulesSupervision = "http://uri.etsi.org/TrstSvc/schemerules/Dir-1999-93-EC/supervision";
	/// <summary>
	/// Scheme-rule URIs, then the media type and EU list type constants.
	/// </summary>
	public const string xmlTSLSchemeRulesVoluntaryApproval = "http://uri.etsi.org/TrstSvc/schemerules/Dir-1999-93-EC/volapproval";

	// Media types
	public const string xmlTSLMediaTypePDF = "application/pdf";

	public const string xmlTSLTypeEUListOfTheLists = "http://uri.etsi.org/TrstSvc/TrustedList/TSLType/EUlistofthelists";
	public const string xmlTSLTypeEUGeneric = "http://uri.etsi.org/TrstSvc/TrustedList/TSLType/EUgeneric";

	/// <summary>
	/// Message texts. STSLInvalidTypeCast is the message both Assign overrides here pair with
	/// SB_TSL_ERROR_INVALID_OBJECT_TYPE_PARAMETER.
	/// </summary>
	public const string STSLInvalidTypeCast = "Invalid type cast";
	public const string STSLNoTagAvailable = "No ASN.1 tag available.";
	public const string STSLASN1UnsupportedVersion = "TSL version is not supported";
	public const string STSLInvalidTag = "Invalid ASN.1 tag";

	/// <summary>
	/// Only TSL_v1 maps to the v1.1.1 namespace. Every other value, including 3, 4, 5 and
	/// out-of-range values such as 0, maps to xmlTSLNamespace_v2. For example, version 5 yields the
	/// v2 namespace.
	/// </summary>
	public static string GetTSLNamespaceURI(short TSLVersion)
	{
		string result;
		if (TSLVersion == TSL_v1)
		{
			result = xmlTSLNamespace_v1_1_1;
		}
		else
		{
			result = xmlTSLNamespace_v2;
		}
		return result;
	}

	// // 
	// //   There's the need for the special naming approach for the items of extension, since it's not allowed
	// //   to define the prefix of the namespace twice. (The xmldsig namespace is defined elsewhere so
	// //   the prefix used for extensions must differ from the xmldsig.
	// // 
	internal static string GetTSLVersionedPrefix(short TSLVersion)
	{
		string result;
		// Follows the same split as GetTSLNamespaceURI, so a prefix always pairs with the
		// namespace chosen for the same version: "tsl_v111" for TSL_v1 and "tsl_v2" otherwise.
		if (TSLVersion == TSL_v1)
		{
			result = "tsl_v111";
		}
		else
		{
			result = "tsl_v2";
		}
		return result;
	}

	// number of the last implemented version, it is the only variable that must be modified to
	// add the new TSL version support.
	internal const short TSL_LAST_VERSION = TSL_v5;
}

/// <summary>
/// XML-related subclass of EElTSLError. Every constructor forwards unchanged to the base and adds
/// no state.
/// </summary>
public class EElTSLXMLError : EElTSLError
{

	public EElTSLXMLError(string AMessage) : base(AMessage)
	{
	}

	public EElTSLXMLError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
	{
	}

	public EElTSLXMLError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
	{
	}

	public EElTSLXMLError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
	{
	}

	public EElTSLXMLError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
	{
	}

	public EElTSLXMLError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
	{
	}

	public EElTSLXMLError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
	{
	}

	public EElTSLXMLError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElTSLXMLError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElTSLXMLError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElTSLXMLError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElTSLXMLError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}

	public EElTSLXMLError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}

	public EElTSLXMLError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
	{
	}

	public EElTSLXMLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}

	public EElTSLXMLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}

	public EElTSLXMLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElTSLXMLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElTSLXMLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
}

/// <summary>
/// Node made of two owned child nodes and a location string. All three are handled together by
/// Assign, Clear, IsEmpty, load and save.
/// </summary>
public class TElTSLOtherTSLPointer : TElTSLNode
{
	/// <summary>
	/// Created in the constructor and freed in Destroy, so it is non-null for the node's whole
	/// life.
	/// </summary>
	protected internal TElTSLServiceDigitalIdentityList FServiceDigitalIdentities;
	/// <summary>
	/// Starts as the empty string, which counts as empty in IsEmpty. It is always written on save,
	/// even when empty.
	/// </summary>
	protected internal string FTSLLocation;
	/// <summary>
	/// Owned child with the same lifetime as FServiceDigitalIdentities.
	/// </summary>
	protected internal TElTSLAdditionalInformation FAdditionalInformation;

	/// <summary>
	/// Uses "OtherTSLPointer" as the default element name.
	/// </summary>
	public TElTSLOtherTSLPointer() : this("OtherTSLPointer")
	{
	}

	/// <summary>
	/// Both children are created here, so the Assign, Clear, IsEmpty and save code can call them
	/// without null checks.
	/// </summary>
	public TElTSLOtherTSLPointer(string AXMLName) : base(AXMLName)
	{
		FServiceDigitalIdentities = new TElTSLServiceDigitalIdentityList();
		FAdditionalInformation = new TElTSLAdditionalInformation();
		FTSLLocation = SBStrUtils.__Global.EmptyString;
	}

	/// <summary>
	/// Frees both children and releases the string before the base teardown.
	/// </summary>
	public override void Destroy()
	{
		object TempObj = FServiceDigitalIdentities;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		FServiceDigitalIdentities = (TElTSLServiceDigitalIdentityList)TempObj;
		TempObj = FAdditionalInformation;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		FAdditionalInformation = (TElTSLAdditionalInformation)TempObj;
		SBUtils.__Global.ReleaseString(ref FTSLLocation);
		base.Destroy();
	}

	/// <summary>
	/// Rejects other types before any change. The children are copied into the existing objects
	/// through their own Assign, so the two pointers do not share children. The string reference is
	/// copied, which is harmless because .NET strings are immutable.
	/// </summary>
	public override void Assign(TElTSLNode Source)
	{
		if (!(Source is TElTSLOtherTSLPointer))
		{
			throw new EElTSLError(__Global.SB_TSL_ERROR_INVALID_OBJECT_TYPE_PARAMETER, __Global.STSLInvalidTypeCast);
		}
		base.Assign(Source);
		FServiceDigitalIdentities.Assign(((Source as TElTSLOtherTSLPointer)).FServiceDigitalIdentities);
		FTSLLocation = ((Source as TElTSLOtherTSLPointer)).FTSLLocation;
		FAdditionalInformation.Assign(((Source as TElTSLOtherTSLPointer)).FAdditionalInformation);
	}

	/// <summary>
	/// Empties the children in place rather than replacing them, keeping the non-null invariant.
	/// </summary>
	public override void Clear()
	{
		base.Clear();
		FServiceDigitalIdentities.Clear();
		FAdditionalInformation.Clear();
		SBUtils.__Global.ReleaseString(ref FTSLLocation);
	}

	/// <summary>
	/// True only when both children are empty and the location is null or "".
	/// </summary>
	public override bool IsEmpty()
	{
		bool result;
		result = FServiceDigitalIdentities.IsEmpty() && FAdditionalInformation.IsEmpty() && string.IsNullOrEmpty(FTSLLocation);
		return result;
	}

	/// <summary>
	/// The namespace is derived from ATSLVersion, so children written in the other version's
	/// namespace are not found. Every child is optional. A missing one leaves the current value
	/// unchanged, because nothing is cleared first.
	/// </summary>
	public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
	{
		TElXMLDOMElement lElement;
		string lNamespace;
		base.LoadFromXML(Element, ATSLVersion);
		lNamespace = __Global.GetTSLNamespaceURI(ATSLVersion);
		lElement = SBXMLUtils.__Global.FindChildElement(Element, "ServiceDigitalIdentities", lNamespace);
		if (lElement != null)
		{
			FServiceDigitalIdentities.LoadFromXML(lElement, ATSLVersion);
		}
		lElement = SBXMLUtils.__Global.FindChildElement(Element, "TSLLocation", lNamespace);
		if (lElement != null)
		{
			// Reads the element's text, then converts it from the XML string form to a plain
			// string.
			FTSLLocation = SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.GetStrictTextFromXMLElement(lElement));
		}
		lElement = SBXMLUtils.__Global.FindChildElement(Element, "AdditionalInformation", lNamespace);
		if (lElement != null)
		{
			FAdditionalInformation.LoadFromXML(lElement, ATSLVersion);
		}
	}

	/// <summary>
	/// Children are written in a fixed order: identities, then location, then additional
	/// information. Empty children are omitted, but the TSLLocation element is always emitted.
	/// </summary>
	public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
	{
		TElXMLDOMElement lLocation;
		string lNamespace;
		TElXMLDOMElement result = base.SaveToXML(Document, Formatter);
		lNamespace = __Global.GetTSLNamespaceURI(FTSLVersion);
		if (!FServiceDigitalIdentities.IsEmpty())
		{
			// Passes this node's version down so the child's save uses the same namespace.
			FServiceDigitalIdentities.FTSLVersion = FTSLVersion;
			TElXMLCustomFormatter.AppendElement(Formatter, result, FServiceDigitalIdentities, Document);
		}
		// Created in the namespace for FTSLVersion, matching the lookup LoadFromXML uses for the
		// same version.
		lLocation = Document.CreateElementNS(lNamespace, "TSLLocation");
		TElXMLCustomFormatter.AppendElementWithText(Formatter, result, lLocation, SBXMLUtils.__Global.StringToXMLString(FTSLLocation), 0);
		if (!FAdditionalInformation.IsEmpty())
		{
			FAdditionalInformation.FTSLVersion = FTSLVersion;
			TElXMLCustomFormatter.AppendElement(Formatter, result, FAdditionalInformation, Document);
		}
		return result;
	}

	/// <summary>
	/// Read-only; callers change the owned list in place and cannot replace it.
	/// </summary>
	public TElTSLServiceDigitalIdentityList ServiceDigitalIdentities
	{
		get { return FServiceDigitalIdentities; }
	}

	/// <summary>
	/// The setter stores the value as given. A null value is treated as empty by IsEmpty.
	/// </summary>
	public string TSLLocation
	{
		get { return FTSLLocation; }
		set { FTSLLocation = value; }
	}

	/// <summary>
	/// Read-only; the owned object is changed in place.
	/// </summary>
	public TElTSLAdditionalInformation AdditionalInformation
	{
		get { return FAdditionalInformation; }
	}

	/// <summary>
	/// Returns the shared MetaClass singleton for this type.
	/// </summary>
	public override TElTSLNode.MetaClass GetMetaClass()
	{
		return TElTSLOtherTSLPointer.MetaClass.Instance;
	}

	public new class MetaClass : TElTSLNode.MetaClass
	{
		public static new readonly TElTSLOtherTSLPointer.MetaClass Instance;

		protected MetaClass() : base()
		{
		}

		static MetaClass()
		{
			Instance = new TElTSLOtherTSLPointer.MetaClass();
		}

		public override Type ActualType()
		{
			return typeof(TElTSLOtherTSLPointer);
		}

		public object @new()
		{
			return new TElTSLOtherTSLPointer();
		}

		public override object @new(string AXMLName)
		{
			return new TElTSLOtherTSLPointer(AXMLName);
		}
	}
}


}
