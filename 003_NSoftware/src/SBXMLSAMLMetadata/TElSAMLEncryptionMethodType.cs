/*
 * Models an EncryptionMethod element, which holds an algorithm URI, a key size, OAEP parameters
 * and a digest method, and converts it to and from the XML DOM. LoadFromXML first clears the
 * object and checks the element name. It then reads the Algorithm attribute and the optional
 * KeySize, OAEPparams and DigestMethod children. SaveToXML writes the same data back and emits
 * each child only when its value is set. Both methods store the element they read or built in
 * FXMLElement.
 */
#pragma warning disable CS1591, CS0173

using SBConstants;
using SBUtils;
using SBXMLDefs;
using SBXMLCore;
using SBStrUtils;
using SBXMLSec;
using SBXMLUtils;
using SBXMLSAMLCore;
using static SBUtils.__Global;
using static SBXMLDefs.__Global;
using static SBStrUtils.__Global;
using static SBXMLSec.__Global;
using static SBXMLUtils.__Global;

namespace SBXMLSAMLMetadata
{
	public class TElSAMLEncryptionMethodType : TElSAMLElement
	{
		protected string FAlgorithm;
		protected int FKeySize;
		protected byte[] FOAEPparams;
		protected string FDigestMethod;
		
		/// <summary>
		/// Only the OAEPparams setter goes through this method. The getter returns the stored field
		/// directly.
		/// </summary>
		protected void SetOAEPparams(byte[] Value)
		{
			FOAEPparams = CloneArray(Value);
		}
		
		/// <summary>
		/// Starts from the same values that Clear assigns.
		/// </summary>
		public TElSAMLEncryptionMethodType() : base()
		{
			FAlgorithm = EmptyXMLString;
			FDigestMethod = EmptyXMLString;
			
			// SetLength helper method for byte arrays
			SetLength(ref FOAEPparams, 0);
			FKeySize = 0;
		}
		
		/// <summary>
		/// Releases the array and strings this object holds before the base cleanup runs.
		/// </summary>
		public override void Destroy()
		{
			ReleaseArray(ref FOAEPparams);
			ReleaseString(ref FAlgorithm);
			ReleaseString(ref FDigestMethod);
			
			base.Destroy();
		}
		
		/// <summary>
		/// Resets the base state first, then puts each field back to its constructor value.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			FAlgorithm = EmptyXMLString;
			FKeySize = 0;
			SetLength(ref FOAEPparams, 0);
			FDigestMethod = EmptyXMLString;
		}
		
		/// <summary>
		/// A null field counts as length zero, so null and empty are both treated as unset, and a
		/// negative key size also counts as unset. Example: no algorithm, KeySize -1, no OAEP bytes
		/// and no digest gives true, while KeySize 128 alone gives false.
		/// </summary>
		public bool IsEmpty()
		{
			string algorithm = FAlgorithm;
			string digestMethod = FDigestMethod;
			int keySize = FKeySize;
			byte[] oaepParams = FOAEPparams;
			int algorithmLength;
			if (algorithm != null)
				algorithmLength = algorithm.Length;
			else
				algorithmLength = 0;
			int digestMethodLength;
			if (digestMethod != null)
				digestMethodLength = digestMethod.Length;
			else
				digestMethodLength = 0;
			int oaepParamsLength;
			if (oaepParams != null)
				oaepParamsLength = oaepParams.Length;
			else
				oaepParamsLength = 0;
			return (algorithmLength == 0 && keySize <= 0 && oaepParamsLength == 0 && digestMethodLength == 0);
		}
		
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) && (Element != null))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", 
					"SBXMLSAMLMetadata", "TElSAMLEncryptionMethodType", "LoadFromXML", "Element: " + Element.InnerXML);
			// Clear runs before validation, so a null or misnamed element throws only after the
			// previous values are already wiped.
			Clear();
			if (Element == null)
				throw new EElXMLEncryptedDataStructureError(725003, "No XML element available.");
			// Only the local name is compared; the namespace is not checked.
			if (Element.LocalName != "EncryptionMethod")
				throw new EElXMLEncryptedDataStructureError(725009, "Invalid XML element.");
			FXMLElement = Element;
			FAlgorithm = Element["Algorithm"];
			// KeySize and OAEPparams are found with FindChildElementEnc and DigestMethod with
			// FindChildElementSig. SaveToXML writes them under the xmlenc and xmldsig namespaces.
			// A missing child leaves its cleared value in place.
			TElXMLDOMElement childElement = FindChildElementEnc(Element, "KeySize");
			if (childElement != null)
				FKeySize = StrToInt(StringTrim(GetStrictTextFromXMLElement(childElement)));
			childElement = FindChildElementEnc(Element, "OAEPparams");
			if (childElement != null)
				FOAEPparams = ConvertFromBase64String(GetStrictTextFromXMLElement(childElement));
			childElement = FindChildElementSig(Element, "DigestMethod");
			if (childElement != null)
				FDigestMethod = childElement["Algorithm"];
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			string strName = null;
			TElXMLDOMElement childElement;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) && (Document != null))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", 
					"SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLEncryptionMethodType", "SaveToXML", "Document: " + 
					Document.InnerXML);
			if (Document == null)
				throw new EElXMLEncryptionError(725002, "No XML document available.");
			// The new element is in the SAML metadata namespace. The formatter appends the
			// children to it, and it is returned to the caller.
			TElXMLDOMElement result = Document.CreateElementNS("urn:oasis:names:tc:SAML:2.0:metadata", 
				"EncryptionMethod");
			FXMLElement = result;
			// A null or empty algorithm writes no Algorithm attribute.
			if (FAlgorithm != null && FAlgorithm.Length > 0)
				result["Algorithm"] = FAlgorithm;
			try
			{
				// A key size of zero or less writes no KeySize child, which matches the rule in
				// IsEmpty.
				if (this.KeySize > 0)
				{
					childElement = Document.CreateElementNS("http://www.w3.org/2001/04/xmlenc#", "KeySize");
					strName = IntToStr(FKeySize);
					TElXMLCustomFormatter.AppendElementWithText(Formatter, result, childElement, strName, 0);
				}
				if (FOAEPparams != null && FOAEPparams.Length > 0)
				{
					childElement = Document.CreateElementNS("http://www.w3.org/2001/04/xmlenc#", "OAEPparams");
					strName = ConvertToBase64String(FOAEPparams);
					TElXMLCustomFormatter.AppendElementWithText(Formatter, result, childElement, strName, 1);
				}
				if (FDigestMethod != null && FDigestMethod.Length > 0)
				{
					childElement = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "DigestMethod");
					childElement["Algorithm"] = FDigestMethod;
					TElXMLCustomFormatter.AppendElement(Formatter, result, childElement);
				}
			}
			finally
			{
				// strName is released even if an append throws.
				ReleaseString(ref strName);
			}
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) && (result != null))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", 
					"SBXMLSAMLMetadata", "TElSAMLEncryptionMethodType", "SaveToXML", "Result: " + result.InnerXML);
			return result;
		}
		
		public string Algorithm
		{
			get
			{
				return FAlgorithm;
			}
			set
			{
				FAlgorithm = value;
			}
		}
		
		public int KeySize
		{
			get
			{
				return FKeySize;
			}
			set
			{
				FKeySize = value;
			}
		}
		
		/// <summary>
		/// The getter exposes the stored array itself, so changing its bytes changes this object.
		/// </summary>
		public byte[] OAEPparams
		{
			get
			{
				return FOAEPparams;
			}
			set
			{
				SetOAEPparams(value);
			}
		}
		
		public string DigestMethod
		{
			get
			{
				return FDigestMethod;
			}
			set
			{
				FDigestMethod = value;
			}
		}
	}
}
