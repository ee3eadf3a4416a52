/*
 * Converts XML algorithm-parameter elements to and from fields for three cases: a GOST digest
 * parameter, RSA-PSS parameters and an xenc11 KeyDerivationMethod that keeps only its Algorithm
 * attribute. For the two parameter classes, LoadFromXML calls Clear first, checks the element's
 * local name and namespace, remembers the element in FXMLElement and then reads child text or
 * attributes. Their SaveToXML returns null when there is nothing beyond the defaults to write;
 * otherwise it builds a new element and records that element in FXMLElement. Clone copies only the
 * stored values, never the remembered element. GetCryptoProviderParameters turns the GOST
 * parameter URN into an OID entry, while the RSA-PSS class supplies nothing.
 */
using SBConstants;

using SBUtils;	
using SBStrUtils;   
using SBXMLUtils;  
using SBXMLDefs;  
using SBXMLCore;
using SBCryptoProv;
using static SBUtils.__Global;
namespace SBXMLSec
{
	/// <summary>Represents GOST r3411 algorithm parameters.</summary>
	public class TElXMLGOSTR3411Parameters : TElXMLAlgorithmParameters
	{
		/// <summary>
		/// Holds the trimmed text of a ParametersR3411 element. An empty or null value means there
		/// is no parameter, so SaveToXML and GetCryptoProviderParameters both return null.
		/// </summary>
		protected string FDigestParameter;
		
		public TElXMLGOSTR3411Parameters() : base()
		{
			FDigestParameter = SBXMLDefs.__Global.EmptyXMLString;
		}
		
		public override void Destroy()
		{
			ReleaseString(ref FDigestParameter);
			base.Destroy();
		}
		
		public override void Clear()
		{
			base.Clear();
			FDigestParameter = SBXMLDefs.__Global.EmptyXMLString;
		}
		
		public override TElXMLAlgorithmParameters Clone()
		{
			// Only the digest parameter is carried over, so the clone starts with no remembered
			// XML element.
			TElXMLAlgorithmParameters Result = new TElXMLGOSTR3411Parameters();
			(Result as TElXMLGOSTR3411Parameters).DigestParameter = FDigestParameter;
			return Result;
		}
		
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			// Clear runs before the checks, so a rejected element still leaves the parameter
			// empty.
			Clear();

			if (Element == null)
				throw new EElXMLError(725003, "No XML element available.");
			// Both the local name and the exact namespace URI must match; a matching prefix alone
			// is not accepted here.
			if ((Element.LocalName != "ParametersR3411") || (Element.NamespaceURI != "urn:ietf:params:xml:ns:cpxmlsec"))
				throw new EElXMLError(725009, "Invalid XML element: expected {0}:{1} element", "cpxmlsec", "ParametersR3411");

			FXMLElement = Element;
			// Leading and trailing whitespace from indented XML is trimmed, so it never reaches
			// URNStrToOID.
			FDigestParameter = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(Element));
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			// This test comes before the document check, so an empty parameter returns null even
			// when Document is null.
			if ((FDigestParameter == null ? 0 : FDigestParameter.Length) == 0)
				return null;
			if (Document == null)
				throw new EElXMLError(725002, "No XML document available.");

			TElXMLDOMElement Result = (TElXMLDOMElement)(Document.CreateElementNS("urn:ietf:params:xml:ns:cpxmlsec", "cpxmlsec:ParametersR3411"));
			FXMLElement = Result;
			TElXMLCustomFormatter.AppendText(Formatter, Result, FDigestParameter, 0);

			return Result;
		}
		
		public override TElCPParameters GetCryptoProviderParameters()
		{
			if ((FDigestParameter == null ? 0 : FDigestParameter.Length) == 0)
				return null;

			// The URN text is converted to OID bytes and added under the GOST digest parameter-set
			// key. The local OID array is released after Add.
			byte[] OID = __Global.URNStrToOID(FDigestParameter);
			TElCPParameters Result = new TElCPParameters();
			Result.Add((byte[])(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET), OID, 0);
			ReleaseArray(ref OID);
			
			return Result;
		}
		
		public string DigestParameter
		{
			get { return FDigestParameter; }
			set { FDigestParameter = value; }
		}
	}
	
	/// <summary>This component stores the RSAPSS algorithm parameters.</summary>
	public class TElXMLRSAPSSParameters : TElXMLAlgorithmParameters
	{
		/// <summary>
		/// The constructor, Clear and the all-default test in SaveToXML share the same defaults:
		/// digest method 3, mask generation function 513, salt length 32 and trailer field 1.
		/// </summary>
		protected internal short FDigestMethod;
		protected internal int FMaskGenerationFunction;
		protected internal int FSaltLength;
		protected internal int FTrailerField;
		
		public TElXMLRSAPSSParameters() : base()
		{
			FDigestMethod = 3;
			FMaskGenerationFunction = 513;
			FSaltLength = 32;
			FTrailerField = 1;
		}
		
		public override void Clear()
		{
			FDigestMethod = 3;
			FMaskGenerationFunction = 513;
			FSaltLength = 32;
			FTrailerField = 1;
			base.Clear();
		}
		
		public override TElXMLAlgorithmParameters Clone()
		{
			TElXMLAlgorithmParameters Result = new TElXMLRSAPSSParameters();
			(Result as TElXMLRSAPSSParameters).FDigestMethod = FDigestMethod;
			(Result as TElXMLRSAPSSParameters).FMaskGenerationFunction = FMaskGenerationFunction;
			(Result as TElXMLRSAPSSParameters).FSaltLength = FSaltLength;
			(Result as TElXMLRSAPSSParameters).FTrailerField = FTrailerField;
			return Result;
		}
		
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			TElXMLDOMElement TempEl;
			
			// Clear restores the defaults first, so every child that is missing keeps its default
			// value; a missing SaltLength stands for the digest size in bytes, as SaveToXML writes.
			Clear();
			
			if (Element == null)
				throw new EElXMLError(725003, "No XML element available.");
			if ((Element.LocalName != "RSAPSSParams") || (Element.NamespaceURI != "http://www.w3.org/2007/05/xmldsig-more#"))
				throw new EElXMLError(725009, "Invalid XML element: expected {0}:{1} element", "pss", "RSAPSSParams");
			
			FXMLElement = Element;
			
			// A top-level ds:DigestMethod is read first. A DigestMethod nested inside
			// MaskGenerationFunction is read later, so it wins when both are present.
			TempEl = SBXMLUtils.__Global.FindChildElement(Element, "DigestMethod", "http://www.w3.org/2000/09/xmldsig#", "ds");
			if ((TempEl != null) && TempEl.HasAttribute("Algorithm"))
				FDigestMethod = __Global.URIToDigestMethod(TempEl["Algorithm"]);

			TempEl = SBXMLUtils.__Global.FindChildElement(Element, "MaskGenerationFunction", "http://www.w3.org/2007/05/xmldsig-more#", "pss");
			if (TempEl != null)
			{
				if (TempEl.HasAttribute("Algorithm"))
					FMaskGenerationFunction = __Global.URIToMaskGenerationFunction(TempEl["Algorithm"]);

				TempEl = SBXMLUtils.__Global.FindChildElement(TempEl, "DigestMethod", "http://www.w3.org/2000/09/xmldsig#", "ds");
				if ((TempEl != null) && TempEl.HasAttribute("Algorithm"))
					FDigestMethod = __Global.URIToDigestMethod(TempEl["Algorithm"]);
			}

			// The fallback depends on the digest read above, so this step must stay after both
			// DigestMethod lookups. For example, if GetDigestSizeBits returns 256, shifting right
			// by 3 gives 32 bytes.
			TempEl = SBXMLUtils.__Global.FindChildElement(Element, "SaltLength", "http://www.w3.org/2007/05/xmldsig-more#", "pss");
			if (TempEl != null)
				FSaltLength = SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(TempEl)));
			else
				FSaltLength = GetDigestSizeBits(__Global.DigestMethodToHashAlgorithm(FDigestMethod)) >> 3;

			TempEl = SBXMLUtils.__Global.FindChildElement(Element, "TrailerField", "http://www.w3.org/2007/05/xmldsig-more#", "pss");
			if (TempEl != null)
				FTrailerField = SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(TempEl)));
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement TempEl;
			TElXMLDOMElement TempEl2;
			string Temp;

			// When every field equals its default, no element is built and the caller gets null.
			// This test compares the salt length with the fixed value 32, not with the digest size
			// used further down.
			if ((FDigestMethod == 3) && (FMaskGenerationFunction == 513) && (FSaltLength == 32) && (FTrailerField == 1))
				return null;

			TElXMLDOMElement Result = Document.CreateElementNS("http://www.w3.org/2007/05/xmldsig-more#", "pss:RSAPSSParams");
			FXMLElement = Result;

			if (FDigestMethod != 3)
			{
				TempEl = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "DigestMethod");
				TempEl["Algorithm"] = __Global.DigestMethodToURI(FDigestMethod);
			
				TElXMLCustomFormatter.AppendElement(Formatter, Result, TempEl);
			}

			if (FMaskGenerationFunction != 513)
			{
				TempEl = Document.CreateElementNS("http://www.w3.org/2007/05/xmldsig-more#", "MaskGenerationFunction");
				TempEl["Algorithm"] = __Global.MaskGenerationFunctionToURI(FMaskGenerationFunction);

				// When the mask generation function is also non-default, a non-default digest is
				// written twice: once at top level and again inside MaskGenerationFunction. These
				// are the two places LoadFromXML reads it from.
				if (FDigestMethod != 3)
				{
					TempEl2 = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "DigestMethod");
					TempEl2["Algorithm"] = __Global.DigestMethodToURI(FDigestMethod);

					TElXMLCustomFormatter.AppendElement(Formatter, TempEl, TempEl2);
				}
			
				TElXMLCustomFormatter.AppendElement(Formatter, Result, TempEl);
			}
			
			// SaltLength is omitted when it equals the digest size in bytes. For example, a
			// 512-bit digest gives 64, so a salt of 64 writes nothing, while a salt of 32 writes a
			// SaltLength element with text 32.
			if (FSaltLength != (GetDigestSizeBits(__Global.DigestMethodToHashAlgorithm(FDigestMethod)) >> 3))
			{
				TempEl = Document.CreateElementNS("http://www.w3.org/2007/05/xmldsig-more#", "SaltLength");

				Temp = SBStrUtils.__Global.IntToStr(FSaltLength);
				TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, TempEl, Temp, 0);
				ReleaseString(ref Temp);
			}

			if (FTrailerField != 1)
			{
				TempEl = Document.CreateElementNS("http://www.w3.org/2007/05/xmldsig-more#", "TrailerField");

				Temp = SBStrUtils.__Global.IntToStr(FTrailerField);
				TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, TempEl, Temp, 0);
				ReleaseString(ref Temp);
			}

			return (TElXMLDOMElement)Result;
		}
		
		public override TElCPParameters GetCryptoProviderParameters()
		{
			// RSA-PSS settings are not handed to the crypto provider through this class, so this
			// always returns null.
			return null;
		}
		
		public short DigestMethod
		{
			get { return FDigestMethod; }
			set { FDigestMethod = value; }
		}
		
		public int MaskGenerationFunction
		{
			get { return FMaskGenerationFunction; }
			set { FMaskGenerationFunction = value; }
		}
		
		public int SaltLength
		{
			get { return FSaltLength; }
			set { FSaltLength = value; }
		}
		
		public int TrailerField
		{
			get { return FTrailerField; }
			set { FTrailerField = value; }
		}
	}
	
	/// <summary>Represents an xenc11:KeyDerivationMethod element.</summary>
	public class TElXMLKeyInfoKeyDerivationMethod : TElXMLCustomElement
	{
		/// <summary>
		/// The value of the Algorithm attribute. It can be read from outside but is set only by
		/// LoadFromXML.
		/// </summary>
		protected string FAlgorithm;
		
		public TElXMLKeyInfoKeyDerivationMethod()
		{
			FAlgorithm = SBStrUtils.__Global.EmptyString;
		}
		
		public override void Destroy()
		{
			ReleaseString(ref FAlgorithm);
			base.Destroy();
		}
		
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			if (Element == null)
				throw new EElXMLError(725003, "No XML element available.");
			// The element is accepted when its local name is KeyDerivationMethod and either the
			// namespace matches or the prefix is xenc11.
			if ((Element.LocalName != "KeyDerivationMethod") || ((Element.NamespaceURI != "http://www.w3.org/2009/xmlenc11#") && (Element.Prefix != "xenc11")))
				throw new EElXMLError(725009, "Invalid XML element: expected {0}:{1} element", "xenc11", "KeyDerivationMethod");

			// No reset happens first, so the previous algorithm is replaced only after validation
			// passes.
			FAlgorithm = ((TElXMLDOMElement)Element)["Algorithm"];
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if (Document == null)
				throw new EElXMLError(725002, "No XML document available.");

			TElXMLDOMElement Result = Document.CreateElementNS("http://www.w3.org/2009/xmlenc11#", "KeyDerivationMethod");
			// The Algorithm attribute is written even when the stored value is empty.
			Result.SetAttribute("Algorithm", FAlgorithm);
			return Result;
		}
		
		/// <summary>
		/// This implementation ignores both arguments and returns null.
		/// </summary>
		public virtual byte[] Derive(byte[] SharedSecret, int KeyDataLen)
		{
			byte[] Result = default;
			return Result;
		}
		
		public string Algorithm
		{
			get { return FAlgorithm; }
		}
	}
}
