/*
 * Holds one text value paired with a language tag, and maps it to and from an XML element whose
 * text is the value and whose xml:lang attribute is the language. Loading and saving run the base
 * node step first, then read or write the text and the attribute. Assign copies all three fields
 * from another instance, and Clear resets them. The nested MetaClass singleton, returned by
 * GetMetaClass, lets generic node code create instances without naming the type.
 */
using System;
using SBUtils;
using SBXMLDefs;
using SBXMLUtils;
using SBXMLCore;

namespace SBTrustedListCore
{
	public class TElTSLMultiLangString : TElTSLNode
	{
		protected internal string FValue;
		
		protected internal string FLanguage;
		
		/// <summary>
		/// When true, LoadFromXML passes this flag to XMLStringToString so the loaded text is
		/// normalized; SaveToXML converts the value without it.
		/// </summary>
		protected internal bool FNormalizedString;
		
		public TElTSLMultiLangString() : this("", false)
		{
		}
		
		public TElTSLMultiLangString(string AXMLName) : this(AXMLName, false)
		{
		}

		public TElTSLMultiLangString(string AXMLName, bool ANormalizedString) : base(AXMLName)
		{
			FValue = SBStrUtils.__Global.EmptyString;
			FLanguage = SBStrUtils.__Global.EmptyString;
			FNormalizedString = ANormalizedString;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FValue);
			SBUtils.__Global.ReleaseString(ref FLanguage);
			base.Destroy();
		}

		public override void Assign(TElTSLNode Source)
		{
			// A source that is not this type or a subclass throws before the base copy runs, so a
			// failed call leaves this node unchanged.
			if (!(Source is TElTSLMultiLangString))
				throw new EElTSLError(741381, "Invalid type cast");
			
			base.Assign(Source);
			
			FLanguage = (Source as TElTSLMultiLangString).FLanguage;
			FValue = (Source as TElTSLMultiLangString).FValue;
			FNormalizedString = (Source as TElTSLMultiLangString).FNormalizedString;
		}
		
		public override void Clear()
		{
			base.Clear();
			SBUtils.__Global.ReleaseString(ref FValue);
			SBUtils.__Global.ReleaseString(ref FLanguage);
			
			// Resetting the flag means a node built with normalization on no longer normalizes on
			// its next load after Clear.
			FNormalizedString = false;
		}
		
		public override bool IsEmpty()
		{
			bool result;

			// Empty only when both the value and the language are null or zero-length, so a node
			// holding just a language tag counts as non-empty.
			result = ((FValue == null || FValue.Length == 0)
				 && (FLanguage == null || FLanguage.Length == 0));

			return result;
		}

		public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
		{
			base.LoadFromXML(Element, ATSLVersion);
			
			FValue = SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.GetStrictTextFromXMLElement(Element), FNormalizedString);
			// The language is read from the standard xml:lang attribute, looked up by the XML
			// namespace and the local name "lang", and is not normalized.
			FLanguage = SBXMLUtils.__Global.XMLStringToString(Element.GetAttributeNS("http://www.w3.org/XML/1998/namespace", "lang"));
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement result;

			result = base.SaveToXML(Document, Formatter);
			
			TElXMLCustomFormatter.AppendText(Formatter, result, SBXMLUtils.__Global.StringToXMLString(FValue));
			
			// The attribute is set on every save, including when the language is empty.
			result.SetAttributeNS("http://www.w3.org/XML/1998/namespace", "xml:lang", SBXMLUtils.__Global.StringToXMLString(FLanguage));
			
			return result;
		}

		public string Language
		{
			get { return this.FLanguage; }
			set { this.FLanguage = value; }
		}

		public string Value
		{
			get { return FValue; }
			set { FValue = value; }
		}
		

		public class MetaClass : TElTSLNode.MetaClass
		{
			public static readonly MetaClass Instance;

				
            static MetaClass()
			{
				Instance = new MetaClass();
			}

            protected MetaClass() { }

			public override Type ActualType()
            {
				return typeof(TElTSLMultiLangString);
			}
			
			public object @new()
			{
				return new TElTSLMultiLangString();
			}

			public override object @new(string AXMLName)
			{
				return new TElTSLMultiLangString(AXMLName);
			}
			
			public object @new(string AXMLName, bool ANormalizedString)
			{
				return new TElTSLMultiLangString(AXMLName, ANormalizedString);
			}
		}
		
		public override TElTSLNode.MetaClass GetMetaClass()
		{
			return TElTSLMultiLangString.MetaClass.Instance;
		}
	}
}
