/*
 * Represents the service-information part of a trusted-list entry as a node in a tree. It holds a
 * type identifier string, a status string with its starting time, and child nodes for names,
 * digital identities, definition URIs, supply points and extensions. The constructor creates each
 * child once. Clear, Assign, LoadFromXML and SaveToXML then work on those same child objects in
 * place, and Destroy frees them. LoadFromXML picks the namespace from its version argument, while
 * SaveToXML uses the node's own FTSLVersion and passes it down to each child before writing it.
 */
using System;
using SBTSLPubCommon;
using SBX509;
using SBSymmetricCrypto;
using SBPublicKeyCrypto;
using SBPDFGraph;
using SBUtils;
using SBXMLCore;
using SBConstants;
using SBXMLUtils;
using SBPKCS11;
using SBStrUtils;
using SBMIME;
using SBPKCS10;
using SBCryptoProv;
using SBASN1Tree;
using SBCustomCertStorage;
using SBTSLCommon;
namespace SBTrustedListCore
{
public class TElTSLTSPServiceInformation : TElTSLNode
{

	/// <summary>
	/// Both string fields start as the empty string and go back to it on Clear; IsEmpty treats null
	/// and zero length alike.
	/// </summary>
	protected internal String FServiceTypeIdentifier;
	protected internal TElTSLInternationalNames FServiceName;
	protected internal TElTSLDigitalIdentityList FServiceDigitalIdentity;
	protected internal String FServiceStatus;
	/// <summary>
	/// Reset to EmptyDateTime by the constructor and by Clear, but IsEmpty never looks at it.
	/// </summary>
	protected internal DateTime FStatusStartingTime;
	protected internal TElTSLMultiLangURIList FSchemeServiceDefinitionURI;
	protected internal TElTSLServiceSupplyPoints FServiceSupplyPoints;
	protected internal TElTSLMultiLangURIList FTSPServiceDefinitionURI;
	protected internal TElTSLExtensionList FServiceInformationExtensions;
	public TElTSLTSPServiceInformation() : 
			this("ServiceInformation")
	{
	}

	/// <summary>
	/// The given name goes to the base node, and the parameterless constructor passes
	/// "ServiceInformation". Child names are fixed here, except for the identity list and supply
	/// points, which use their own default constructors.
	/// </summary>
	public TElTSLTSPServiceInformation(String AXMLName) : 
			base(AXMLName)
	{
		FServiceTypeIdentifier = SBStrUtils.__Global.EmptyString;
		FServiceName = new TElTSLInternationalNames("ServiceName");
		FServiceDigitalIdentity = new TElTSLDigitalIdentityList();
		FServiceStatus = SBStrUtils.__Global.EmptyString;
		FStatusStartingTime = SBUtils.__Global.EmptyDateTime();
		FSchemeServiceDefinitionURI = new TElTSLMultiLangURIList("SchemeServiceDefinitionURI");
		FServiceSupplyPoints = new TElTSLServiceSupplyPoints();
		FTSPServiceDefinitionURI = new TElTSLMultiLangURIList("TSPServiceDefinitionURI");
		FServiceInformationExtensions = new TElTSLExtensionList("ServiceInformationExtensions");
	}

	/// <summary>
	/// FreeAndNil takes a ref object, so each child passes through TempObj and the cast back stores
	/// the result in the field. Afterwards the child fields are left as TempObj returns them, so
	/// the object should not be used again.
	/// </summary>
	public override void  Destroy()
	{
		object TempObj;
		TempObj = FServiceName;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		FServiceName = (TElTSLInternationalNames) TempObj;
		TempObj = FServiceDigitalIdentity;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		FServiceDigitalIdentity = (TElTSLDigitalIdentityList) TempObj;
		TempObj = FSchemeServiceDefinitionURI;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		FSchemeServiceDefinitionURI = (TElTSLMultiLangURIList) TempObj;
		TempObj = FServiceSupplyPoints;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		FServiceSupplyPoints = (TElTSLServiceSupplyPoints) TempObj;
		TempObj = FTSPServiceDefinitionURI;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		FTSPServiceDefinitionURI = (TElTSLMultiLangURIList) TempObj;
		TempObj = FServiceInformationExtensions;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		FServiceInformationExtensions = (TElTSLExtensionList) TempObj;
		SBUtils.__Global.ReleaseString(ref FServiceTypeIdentifier);
		SBUtils.__Global.ReleaseString(ref FServiceStatus);
		base.Destroy();
	}

	/// <summary>
	/// The type check runs before base.Assign, so a wrong source changes nothing before the
	/// exception. Strings and the date are copied as values. Each child is filled through its own
	/// Assign, so this node keeps its own child instances.
	/// </summary>
	public override void  Assign(TElTSLNode Source)
	{
		if (!(Source is TElTSLTSPServiceInformation))
		{
			throw new EElTSLError(741381, "Invalid type cast");
		}
		base.Assign(Source);
		TElTSLTSPServiceInformation SourceSI = ((TElTSLTSPServiceInformation) Source);
		FServiceTypeIdentifier = SourceSI.FServiceTypeIdentifier;
		FServiceName.Assign(SourceSI.FServiceName);
		FServiceDigitalIdentity.Assign(SourceSI.FServiceDigitalIdentity);
		FServiceStatus = SourceSI.FServiceStatus;
		FStatusStartingTime = SourceSI.FStatusStartingTime;
		FSchemeServiceDefinitionURI.Assign(SourceSI.FSchemeServiceDefinitionURI);
		FServiceSupplyPoints.Assign(SourceSI.FServiceSupplyPoints);
		FTSPServiceDefinitionURI.Assign(SourceSI.FTSPServiceDefinitionURI);
		FServiceInformationExtensions.Assign(SourceSI.FServiceInformationExtensions);
	}

	/// <summary>
	/// Returns the node to its constructed state without reallocating any children, so references
	/// obtained from the read-only properties stay valid.
	/// </summary>
	public override void  Clear()
	{
		base.Clear();
		SBUtils.__Global.ReleaseString(ref FServiceTypeIdentifier);
		FServiceName.Clear();
		FServiceDigitalIdentity.Clear();
		SBUtils.__Global.ReleaseString(ref FServiceStatus);
		FStatusStartingTime = SBUtils.__Global.EmptyDateTime();
		FSchemeServiceDefinitionURI.Clear();
		FServiceSupplyPoints.Clear();
		FTSPServiceDefinitionURI.Clear();
		FServiceInformationExtensions.Clear();
	}

	/// <summary>
	/// Returns true only when both strings are null or empty and all seven children report empty.
	/// Because the date is skipped, a node whose only content is a StatusStartingTime still counts
	/// as empty.
	/// </summary>
	public override bool IsEmpty()
	{
		return (FServiceTypeIdentifier == null || FServiceTypeIdentifier.Length == 0) && FServiceName.IsEmpty() && FServiceDigitalIdentity.IsEmpty() && (FServiceStatus == null || FServiceStatus.Length == 0) && FSchemeServiceDefinitionURI.IsEmpty() && FServiceSupplyPoints.IsEmpty() && FTSPServiceDefinitionURI.IsEmpty() && FServiceInformationExtensions.IsEmpty();
	}

	/// <summary>
	/// Each child element is looked up by name in the namespace for ATSLVersion. A missing element
	/// leaves the current value as it is, so loading into a node that was not cleared can mix old
	/// and new data.
	/// </summary>
	public override void  LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
	{
		base.LoadFromXML(Element, ATSLVersion);
		TElXMLDOMElement TempElement1;
		String TSLNamespaceURI = __Global.GetTSLNamespaceURI(ATSLVersion);
		TempElement1 = SBXMLUtils.__Global.FindChildElement(Element, "ServiceTypeIdentifier", TSLNamespaceURI);
		if (TempElement1 != null)
		{
			FServiceTypeIdentifier = SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.GetStrictTextFromXMLElement(TempElement1));
		}
		TempElement1 = SBXMLUtils.__Global.FindChildElement(Element, "ServiceName", TSLNamespaceURI);
		if (TempElement1 != null)
		{
			FServiceName.LoadFromXML(TempElement1, ATSLVersion);
		}
		TempElement1 = SBXMLUtils.__Global.FindChildElement(Element, "ServiceDigitalIdentity", TSLNamespaceURI);
		if (TempElement1 != null)
		{
			FServiceDigitalIdentity.LoadFromXML(TempElement1, ATSLVersion);
		}
		TempElement1 = SBXMLUtils.__Global.FindChildElement(Element, "ServiceStatus", TSLNamespaceURI);
		if (TempElement1 != null)
		{
			FServiceStatus = SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.GetStrictTextFromXMLElement(TempElement1));
		}
		TempElement1 = SBXMLUtils.__Global.FindChildElement(Element, "StatusStartingTime", TSLNamespaceURI);
		if (TempElement1 != null)
		{
			// A missing StatusStartingTime element keeps the previous date, which after
			// construction or Clear is EmptyDateTime.
			FStatusStartingTime = SBXMLUtils.__Global.XMLStringToDateTime(SBXMLUtils.__Global.GetStrictTextFromXMLElement(TempElement1));
		}
		TempElement1 = SBXMLUtils.__Global.FindChildElement(Element, "SchemeServiceDefinitionURI", TSLNamespaceURI);
		if (TempElement1 != null)
		{
			FSchemeServiceDefinitionURI.LoadFromXML(TempElement1, ATSLVersion);
		}
		TempElement1 = SBXMLUtils.__Global.FindChildElement(Element, "ServiceSupplyPoints", TSLNamespaceURI);
		if (TempElement1 != null)
		{
			FServiceSupplyPoints.LoadFromXML(TempElement1, ATSLVersion);
		}
		TempElement1 = SBXMLUtils.__Global.FindChildElement(Element, "TSPServiceDefinitionURI", TSLNamespaceURI);
		if (TempElement1 != null)
		{
			FTSPServiceDefinitionURI.LoadFromXML(TempElement1, ATSLVersion);
		}
		TempElement1 = SBXMLUtils.__Global.FindChildElement(Element, "ServiceInformationExtensions", TSLNamespaceURI);
		if (TempElement1 != null)
		{
			FServiceInformationExtensions.LoadFromXML(TempElement1, ATSLVersion);
		}
	}

	/// <summary>
	/// The namespace comes from the FTSLVersion field rather than a parameter, and each child gets
	/// the same version just before it is appended. The order of the appends is the order of the
	/// elements in the output.
	/// </summary>
	public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
	{
		TElXMLDOMElement TempElement;
		String tmp;
		String TSLNamespaceURI;
		TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
		TSLNamespaceURI = __Global.GetTSLNamespaceURI(FTSLVersion);
		TempElement = Document.CreateElementNS(TSLNamespaceURI, "ServiceTypeIdentifier");
		tmp = SBXMLUtils.__Global.StringToXMLString(FServiceTypeIdentifier);
		// ServiceTypeIdentifier is written even when it is empty, so an unset identifier produces
		// an empty element rather than none.
		SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, TempElement, tmp, 0);
		FServiceName.FTSLVersion = FTSLVersion;
		// ServiceName and ServiceDigitalIdentity are appended whether or not they are empty,
		// unlike the four lists written later.
		SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FServiceName, Document);
		FServiceDigitalIdentity.FTSLVersion = FTSLVersion;
		SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FServiceDigitalIdentity, Document);
		TempElement = Document.CreateElementNS(TSLNamespaceURI, "ServiceStatus");
		tmp = SBXMLUtils.__Global.StringToXMLString(FServiceStatus);
		SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, TempElement, tmp, 0);
		TempElement = Document.CreateElementNS(TSLNamespaceURI, "StatusStartingTime");
		// The date is always written with seconds, including when it still holds EmptyDateTime.
		tmp = SBXMLUtils.__Global.DateTimeToXMLString(FStatusStartingTime, SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSeconds);
		SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, TempElement, tmp, 0);
		// The four optional lists are skipped when empty, so a node with only the required values
		// produces six child elements.
		if (!FSchemeServiceDefinitionURI.IsEmpty())
		{
			FSchemeServiceDefinitionURI.FTSLVersion = FTSLVersion;
			SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FSchemeServiceDefinitionURI, Document);
		}
		if (!FServiceSupplyPoints.IsEmpty())
		{
			FServiceSupplyPoints.FTSLVersion = FTSLVersion;
			SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FServiceSupplyPoints, Document);
		}
		if (!FTSPServiceDefinitionURI.IsEmpty())
		{
			FTSPServiceDefinitionURI.FTSLVersion = FTSLVersion;
			SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FTSPServiceDefinitionURI, Document);
		}
		if (!FServiceInformationExtensions.IsEmpty())
		{
			FServiceInformationExtensions.FTSLVersion = FTSLVersion;
			SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FServiceInformationExtensions, Document);
		}
		return Result;
	}

	/// <summary>
	/// Only the two strings and the date have setters. The children are exposed through read-only
	/// properties, so callers edit their contents in place.
	/// </summary>
	public String ServiceTypeIdentifier
	{
		get
		{
			return FServiceTypeIdentifier;
		}

		set
		{
			FServiceTypeIdentifier = value;
		}
	}

	public TElTSLInternationalNames ServiceName
	{
		get
		{
			return FServiceName;
		}
	}

	public TElTSLDigitalIdentityList ServiceDigitalIdentity
	{
		get
		{
			return FServiceDigitalIdentity;
		}
	}

	public String ServiceStatus
	{
		get
		{
			return FServiceStatus;
		}

		set
		{
			FServiceStatus = value;
		}
	}

	public DateTime StatusStartingTime
	{
		get
		{
			return FStatusStartingTime;
		}

		set
		{
			FStatusStartingTime = value;
		}
	}

	public TElTSLMultiLangURIList SchemeServiceDefinitionURI
	{
		get
		{
			return FSchemeServiceDefinitionURI;
		}
	}

	public TElTSLServiceSupplyPoints ServiceSupplyPoints
	{
		get
		{
			return FServiceSupplyPoints;
		}
	}

	public TElTSLMultiLangURIList TSPServiceDefinitionURI
	{
		get
		{
			return FTSPServiceDefinitionURI;
		}
	}

	public TElTSLExtensionList ServiceInformationExtensions
	{
		get
		{
			return FServiceInformationExtensions;
		}
	}

	/// <summary>
	/// Returns the shared metaclass, so code holding only a TElTSLNode can find and create this
	/// concrete type.
	/// </summary>
	public override TElTSLNode.MetaClass GetMetaClass()
	{
		return TElTSLTSPServiceInformation.MetaClass.Instance;
	}

	#region TElTSLTSPServiceInformation class metadata

	/// <summary>
	/// Declared with new to hide the base metaclass. The static constructor creates the single
	/// Instance once, and the protected constructor blocks other instances from outside the class
	/// and its subclasses.
	/// </summary>
	public new class MetaClass : TElTSLNode.MetaClass
	{
		public static readonly TElTSLTSPServiceInformation.MetaClass Instance;
		protected MetaClass() : base()
		{
		}

		static MetaClass()
		{
			{
				Instance = new TElTSLTSPServiceInformation.MetaClass();
			}
		}

		public override System.Type ActualType()
		{
			return typeof(TElTSLTSPServiceInformation);
		}

		/// <summary>
		/// This overload is not an override, so it is reached only through this metaclass type and
		/// creates a node with the default element name.
		/// </summary>
		public object @new()
		{
			return new TElTSLTSPServiceInformation();
		}

		/// <summary>
		/// Override reached through the base metaclass; it creates a node whose element name is
		/// AXMLName.
		/// </summary>
		public override object @new(String AXMLName)
		{
			return new TElTSLTSPServiceInformation(AXMLName);
		}
	}
	#endregion

}
}
