/*
 * Holds an issuer-and-serial element: the issuer DN in a TElRelativeDistinguishedName and the
 * serial number as bytes. LoadFromXML clears the object, checks the element name, then fills both
 * from the X509SerialNumber and X509IssuerName children. SaveToXML builds a new element with those
 * two children and writes the serial as hex or big-integer text according to HexSerialNumber. Both
 * methods record their element in FXMLElement.
 */
using SBBaseClasses;
using SBRDN;
using SBUtils;
using SBXMLCore;
using SBXMLDefs;
using SBXMLUtils;
using SBStrUtils;
using static SBUtils.__Global;
using static SBXMLUtils.__Global;
using static SBStrUtils.__Global;
using static SBXMLSec.__Global;

namespace SBXMLSec
{
public class TElXMLIssuerSerial : TElXMLCustomElement
{
	protected string FName;
	protected string FNamespaceURI;
	protected string FPrefix;
	protected TElRelativeDistinguishedName FIssuerRDN;
	protected byte[] FSerialNumber;
	protected bool FHexSerialNumber;

	/// <summary>
	/// Defaults to an X509IssuerSerial element in the XML Signature namespace with prefix ds; the
	/// other constructor takes all three values.
	/// </summary>
	public TElXMLIssuerSerial() : base()
	{
		FIssuerRDN = new TElRelativeDistinguishedName();
		FName = "X509IssuerSerial";
		FNamespaceURI = "http://www.w3.org/2000/09/xmldsig#";
		FPrefix = "ds";
		SetLength(ref FSerialNumber, 0);
		FHexSerialNumber = false;
	}

	public TElXMLIssuerSerial(string AName, string ANamespaceURI, string APrefix) : base()
	{
		FIssuerRDN = new TElRelativeDistinguishedName();
		FName = AName;
		FNamespaceURI = ANamespaceURI;
		FPrefix = APrefix;
		SetLength(ref FSerialNumber, 0);
		FHexSerialNumber = false;
	}

	public override void Destroy()
	{
		object tempObject;

		tempObject = FIssuerRDN;
		FreeAndNil(ref tempObject);
		FIssuerRDN = (TElRelativeDistinguishedName)tempObject;
		ReleaseArray(ref FSerialNumber);
		ReleaseString(ref FName);
		ReleaseString(ref FNamespaceURI);
		ReleaseString(ref FPrefix);
		base.Destroy();
	}

	public override void Clear()
	{
		base.Clear();
		FIssuerRDN.Clear();
		SetLength(ref FSerialNumber, 0);
	}

	public bool IsEmpty()
	{
		bool Result;
		// True only when the RDN has no attributes and the serial is null or zero-length.
		Result = (FIssuerRDN.Count == 0) && (FSerialNumber == null || FSerialNumber.Length == 0);
		return Result;
	}

	public override void LoadFromXML(TElXMLDOMElement Element)
	{
		TElXMLDOMElement node;

		// The object is cleared before any check, so a rejected element still leaves it empty.
		Clear();
		if (Element == null)
			throw new EElXMLSecurityError(725003, "No XML element available.");
		// The element is rejected when its local name differs, or when both namespace and prefix
		// differ; a matching prefix is enough even with another namespace.
		if ((Element is TElXMLDOMElement) && (
			(Element.LocalName != FName) ||
			(Element.NamespaceURI != FNamespaceURI) && (Element.Prefix != FPrefix)))
			throw new EElXMLSecurityError(725009, "Invalid XML element: expected {0}:{1} element", FPrefix, FName);
		FXMLElement = Element;
		node = FindChildElementSig(Element, "X509SerialNumber");
		if (node != null)
			FSerialNumber = ConvertBigIntToBinary(StringTrim(GetStrictTextFromXMLElement(node)), true);
		node = FindChildElementSig(Element, "X509IssuerName");
		if (node != null)
			ExtractRDN(GetStrictTextFromXMLElement(node), FIssuerRDN);
	}

	public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
	{
		string valueString = null;
		TElXMLDOMElement Result;
		TElXMLDOMElement child;

		if (Document == null)
			throw new EElXMLError(725002, "No XML document available.");
		Result = Document.CreateElementNS(FNamespaceURI, FName);
		FXMLElement = Result;

		try
		{
			// The outer element uses FNamespaceURI and FName, but both children are always created
			// in the XML Signature namespace.
			child = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "X509IssuerName");
			TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, child, FormatRDN(FIssuerRDN), 0);
			child = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "X509SerialNumber");
			if (HexSerialNumber)
				valueString = BinaryToString(FSerialNumber, 0, FSerialNumber != null ? FSerialNumber.Length : 0);
			else
				valueString = ConvertBinaryToBigInt(FSerialNumber, true);
			TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, child, valueString, 0);
		}
		finally
		{
			ReleaseString(ref valueString);
		}
		return Result;
	}

	/* TElXMLIssuerSerial.IssuerRDN */
	public TElRelativeDistinguishedName IssuerRDN
	{
		get { return FIssuerRDN; }
	}

	public byte[] SerialNumber
	{
		get { return FSerialNumber; }
		// Stores the caller's array as is, without copying.
		set { FSerialNumber = value; }
	}

	public bool HexSerialNumber
	{
		get { return FHexSerialNumber; }
		set { FHexSerialNumber = value; }
	}
}
}
