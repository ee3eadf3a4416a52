/*
 * Holds one URI paired with a language tag, and maps it to and from an XML element whose text is
 * the URI and whose xml:lang attribute is the language. It works like the multi-language string
 * node but has no normalization option, and its default element name is "URI". Assign copies both
 * fields, Clear releases them, and the nested MetaClass singleton creates instances for generic
 * node code.
 */
using System;
using SBUtils;
using SBXMLDefs;
using SBXMLUtils;
using SBXMLCore;

namespace SBTrustedListCore
{
    public class TElTSLMultiLangURI : TElTSLNode
    {
		protected internal string FURI;
		
		protected internal string FLanguage;
		
		#region Properties
		
		public string Language
		{
			get { return this.FLanguage; }
			set { this.FLanguage = value; }
		}
		
		public string URI
		{
			get { return this.FURI; }
			set { this.FURI = value; }
		}
		
		#endregion
		
		public TElTSLMultiLangURI() : this("URI")
		{
		}

		public TElTSLMultiLangURI(string AXMLName) : base(AXMLName)
		{
			FURI = SBStrUtils.__Global.EmptyString;
			FLanguage = SBStrUtils.__Global.EmptyString;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FURI);
			SBUtils.__Global.ReleaseString(ref FLanguage);
			base.Destroy();
		}
		
		public override void Assign(TElTSLNode Source)
		{
			// Only a TElTSLMultiLangURI or a subclass is accepted; any other node type throws
			// before anything is copied.
			if (!(Source is TElTSLMultiLangURI))
				throw new EElTSLError(741381, "Invalid type cast");
			
			base.Assign(Source);
			
			FLanguage = (Source as TElTSLMultiLangURI).FLanguage;
			FURI = (Source as TElTSLMultiLangURI).FURI;
		}
		
		public override void Clear()
		{
			base.Clear();
			SBUtils.__Global.ReleaseString(ref FURI);
			SBUtils.__Global.ReleaseString(ref FLanguage);
		}
		
		public override bool IsEmpty()
		{
			bool result;

			// Empty only when both the URI and the language are null or zero-length.
			result = ((FURI == null || FURI.Length == 0)
				 && (FLanguage == null || FLanguage.Length == 0));
			return result;
		}

		public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
		{
			base.LoadFromXML(Element, ATSLVersion);
			// The language comes from the standard xml:lang attribute, looked up by the XML
			// namespace and the local name "lang".
			FLanguage = SBXMLUtils.__Global.XMLStringToString(Element.GetAttributeNS("http://www.w3.org/XML/1998/namespace", "lang"));
			// The URI is taken from the element's text and converted without normalization.
			FURI = SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.GetStrictTextFromXMLElement(Element));
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement result;

			result = base.SaveToXML(Document, Formatter);
			
			// The attribute is set before the text is appended, and it is written even when the
			// language is empty.
			result.SetAttributeNS("http://www.w3.org/XML/1998/namespace", "xml:lang", SBXMLUtils.__Global.StringToXMLString(FLanguage));

			TElXMLCustomFormatter.AppendText(Formatter, result, SBXMLUtils.__Global.StringToXMLString(FURI));
			
			return result;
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
				return typeof(TElTSLMultiLangURI);
			}
			
			public object @new()
			{
				return new TElTSLMultiLangURI();
			}

			public override object @new(string AXMLName)
			{
				return new TElTSLMultiLangURI(AXMLName);
			}
		}
		
		public override TElTSLNode.MetaClass GetMetaClass()
		{
			return TElTSLMultiLangURI.MetaClass.Instance;
		}
    }
}
