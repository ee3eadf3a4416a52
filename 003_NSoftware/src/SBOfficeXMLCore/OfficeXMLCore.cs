/*
 * Provides an ordinal ID comparer for Office Open XML relationships and a Dublin Core simple
 * literal element that carries a text value and an optional language. The literal reads and writes
 * one element in the Dublin Core namespace, whose local name is fixed at construction. It maps the
 * lang attribute from the XML Schema instance namespace to Language and the element's text to
 * Value.
 */
namespace SBOfficeXMLCore
{
	using System;
	using System.Collections;

	using SBUtils;
	using SBMath;
	using SBConstants;
	using SBStructUtils;
	using SBStrUtils;
	using SBXMLConsts;
	using SBXMLDefs;
	using SBXMLCore;
	using SBOfficeCommon;
	using SBXMLTransform;

	public class Unit : __Global
	{
    }

	internal class TRelationshipSortById : System.Collections.IComparer
	{
		#region IComparer implementation

		/// <summary>
		/// Compares IDs by ordinal character codes, so "rId10" sorts before "rId2" because '1'
		/// precedes '2'; both arguments must be relationships or the casts throw.
		/// </summary>
		public int Compare(Object X, Object Y)
		{
			int result = 0;
			result = string.CompareOrdinal(((TElOfficeOpenXMLRelationship) X).ID, ((TElOfficeOpenXMLRelationship) Y).ID);
			return result;
		}

        #endregion
	}

	public class TElOfficeXMLDCSimpleLiteral : TElOfficeOpenXMLElement
	{
		private string FName;
		private string FLanguage;
		private string FValue;
		
		private void SetLanguage(string AValue)
		{
			FLanguage = AValue;
			// Setting a value through the properties marks the element modified; LoadFromXML and
			// Clear assign the fields directly and do not.
			FModified = true;
        }
		
		private void SetValue(string AValue)
		{
			FValue = AValue;
			FModified = true;
		}
		
		public TElOfficeXMLDCSimpleLiteral(string AName) : base()
		{
			FName = AName;
			FLanguage = SBStrUtils.__Global.EmptyString;
			FValue = SBXMLDefs.__Global.EmptyXMLString;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseString(ref FLanguage);
			SBUtils.__Global.ReleaseString(ref FValue);
			base.Destroy();
		}

		public override void Clear()
		{
			base.Clear();
			FLanguage = SBStrUtils.__Global.EmptyString;
			FValue = SBXMLDefs.__Global.EmptyXMLString;
        }

		/// <summary>
		/// Counts as empty only when both the language and the value are empty.
		/// </summary>
		public bool IsEmpty()
		{
			bool result = false;
			string t_language = FLanguage;
			string t_value = FValue;
			result = ((t_language != null) ? t_language.Length : 0) == 0 && ((t_value != null) ? t_value.Length : 0) == 0;
			return result;
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			Clear();
			if (Element == null)
				throw new EElOfficeXMLParseError(734211, "No XML element available");
			// The local name must equal the name given at construction, so a literal made for one
			// element rejects every other Dublin Core element.
			if (!(Element is TElXMLDOMElement) || Element.LocalName != FName || Element.NamespaceURI != "http://purl.org/dc/elements/1.1/")
				throw new EElOfficeXMLParseError(734210, "Invalid XML element");
			FXMLElement = Element;
			FLanguage = Element.GetAttributeNS("http://www.w3.org/2001/XMLSchema-instance", "lang");
			FValue = SBXMLUtils.__Global.GetStrictTextFromXMLElement(Element);
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement result = null;
			string t_language = null;
			string t_value = null;
			
			if (Document == null)
				throw new EElOfficeXMLError(734212, "No XML document available");
			
			result = Document.CreateElementNS("http://purl.org/dc/elements/1.1/", FName);
			FXMLElement = result;
			t_language = FLanguage;
			// An empty language or value is left out entirely, so saving a fresh literal yields an
			// empty element with no attribute.
			if (((t_language != null) ? t_language.Length : 0) > 0)
				result.SetAttributeNS("http://www.w3.org/2001/XMLSchema-instance", "lang", FLanguage);
			t_value = FValue;
			if (((t_value != null) ? t_value.Length : 0) > 0)
				TElXMLCustomFormatter.AppendText(Formatter, result, FValue , 0);
			return result;
		}

		#region Properties

		public string Language
		{
			get
			{
				return FLanguage;
			}
            set
			{
				SetLanguage(value);
			}
		}
		
		public string Value
		{
			get
			{
				return FValue;
			}
			set
			{
				SetValue(value);
			}
		}
        #endregion
    }
}
