/*
 * Holds the next-update date of a trusted list and maps it to XML in one of two layouts, chosen by
 * TSL version. In version 1 the date is the element's own text. In any other version it sits in a
 * child element named "dateTime", in that version's TSL namespace. The EmptyDateTime value marks
 * the node as unset, both for IsEmpty and after Clear.
 */
using System;
using SBUtils;
using SBXMLDefs;
using SBXMLUtils;
using SBXMLCore;

namespace SBTrustedListCore
{
    public class TElTSLNextUpdate : TElTSLNode
    {
		protected internal System.DateTime FValue;
		
		public TElTSLNextUpdate() : this("NextUpdate")
		{
		}

		public TElTSLNextUpdate(string AXMLName) : base(AXMLName)
		{
			FValue = SBUtils.__Global.EmptyDateTime();
        }
        
        public override void Destroy()
		{
			base.Destroy();
		}
		
		public override void Assign(TElTSLNode Source)
		{
			if (!(Source is TElTSLNextUpdate))
				throw new EElTSLError(741381, "Invalid type cast");
			
			base.Assign(Source);

			FValue = (Source as TElTSLNextUpdate).FValue;
		}
		
		public override void Clear()
		{
			base.Clear();
			FValue = SBUtils.__Global.EmptyDateTime();
		}
		
		public override bool IsEmpty()
		{
			bool result = SBUtils.__Global.IsEmptyDateTime(FValue);
			return result;
		}

		public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
		{
			TElXMLDOMElement NEl;
			base.LoadFromXML(Element, ATSLVersion);

			// Version 1 parses the element text directly. In other versions, if no dateTime child
			// is found, FValue keeps its previous value instead of being reset.
			if (ATSLVersion == (short)(1))
				FValue = SBXMLUtils.__Global.XMLStringToDateTime(SBXMLUtils.__Global.GetStrictTextFromXMLElement(Element));
			else
			{
				NEl = SBXMLUtils.__Global.FindChildElement(Element, "dateTime", __Global.GetTSLNamespaceURI(ATSLVersion));

				if (NEl != null)
					FValue = SBXMLUtils.__Global.XMLStringToDateTime(SBXMLUtils.__Global.GetStrictTextFromXMLElement(NEl));
			}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement result;
			TElXMLDOMElement tmpElement;
			String str;

			result = base.SaveToXML(Document, Formatter);
			
			// The date is formatted with seconds, and the string is built before the version check
			// because both layouts use it.
			str = SBXMLUtils.__Global.DateTimeToXMLString(FValue, TSBXMLDateTimeFormat.xdfDateTimeWithSeconds);
			
			// Saving reads the node's FTSLVersion field instead of taking a version argument, so
			// that field must be set before this call.
			if (FTSLVersion == (short)(1))
				TElXMLCustomFormatter.AppendText(Formatter, result, str);
			else
			{
                // In versions other than 1 an empty date writes no dateTime child, which leaves
                // the element empty; version 1 writes the text whatever the date is.
                if (!(SBUtils.__Global.IsEmptyDateTime(FValue)))
                {
				    tmpElement = Document.CreateElementNS(__Global.GetTSLNamespaceURI(FTSLVersion), "dateTime");
				    TElXMLCustomFormatter.AppendElementWithText(Formatter, result, tmpElement, str);
                }
			}
			
			return result;
		}
		
		public System.DateTime Value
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
				return typeof(TElTSLNextUpdate);
			}
			
			public object @new()
			{
				return new TElTSLNextUpdate();
			}

			public override object @new(string AXMLName)
			{
				return new TElTSLNextUpdate(AXMLName);
			}
		}
		
		public override TElTSLNode.MetaClass GetMetaClass()
		{
			return TElTSLNextUpdate.MetaClass.Instance;
		}
    }
}
