/*
 * A multi-language URI list saved under the element name SchemeTypeCommunityRules, whose saved
 * form depends on the TSL version. Versions 4 and 5 keep the base list's URI elements, each with
 * its language. Any other version writes a plain URI list, so the language tags are dropped on
 * save.
 */
using System;
using SBUtils;
using SBXMLDefs;
using SBXMLCore;

namespace SBTrustedListCore
{
    public class TElTSLSchemeTypeCommunityRules : TElTSLMultiLangURIList
    {
        public TElTSLSchemeTypeCommunityRules() : base("SchemeTypeCommunityRules")
        {
        }


        public TElTSLSchemeTypeCommunityRules(string AXMLName) : base(AXMLName)
        {
        }
		
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement result = null;
			TElTSLURIList list;
			int i;
			TElTSLMultiLangURI uri;
			
			if (FTSLVersion == 4 || FTSLVersion == 5)
				result = base.SaveToXML(Document, Formatter);
			else
			{
				// For other versions the URIs are copied into a temporary TElTSLURIList that
				// carries the same version, which is then saved; its result is also stored in
				// FXMLElement. The finally block frees the temporary even if saving throws.
				list = new TElTSLURIList("SchemeTypeCommunityRules");
				
				try
				{
					list.FTSLVersion = FTSLVersion;
					
					for (i = 0; i < Count; i++)
					{
						uri = this[i];
						list.Add(uri.URI);
					}
					
					FXMLElement = list.SaveToXML(Document, Formatter);
					result = FXMLElement;
				}
				finally
				{
					object tempObj = list;
					SBUtils.__Global.FreeAndNil(ref tempObj);
					list = (TElTSLURIList)tempObj;
				}
			}
			
			return result;
		}

        public class MetaClass : TElTSLMultiLangURIList.MetaClass
		{
			public static readonly MetaClass Instance;

				
            static MetaClass()
			{
				Instance = new MetaClass();
			}

            protected MetaClass() { }

			public override Type ActualType()
            {
				return typeof(TElTSLSchemeTypeCommunityRules);
			}
			
			/// <summary>
			/// The new modifier hides the base parameterless factory, so the one that runs depends
			/// on the static type of the reference.
			/// </summary>
			public new object @new()
			{
				return new TElTSLSchemeTypeCommunityRules();
			}

			public override object @new(string AXMLName)
			{
				return new TElTSLSchemeTypeCommunityRules(AXMLName);
			}
		}
		
		public override TElTSLNode.MetaClass GetMetaClass()
		{
			return TElTSLSchemeTypeCommunityRules.MetaClass.Instance;
		}
    }
}
