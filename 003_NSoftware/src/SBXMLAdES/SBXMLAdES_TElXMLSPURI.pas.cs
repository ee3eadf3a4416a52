/*
 * Holds a single URI string that is the text content of its own XML element, not of a child
 * element. LoadFromXML reads and trims that text after the base class has processed the element.
 * SaveToXML appends the URI as text to the element the base class returns. Clear resets the URI to
 * empty, and an empty URI is the only thing IsEmpty checks.
 */
using System;
using SBXMLSec;
using SBXMLCore;
using SBXMLUtils;
using SBStrUtils;
using SBUtils;
using SBXMLDefs;
using SBAlgorithmicUtils;

namespace SBXMLAdES
{
	using TSBBoolean = System.Boolean;
	
	
	public class TElXMLSPURI : SBXMLAdES.TElXMLAdESElement
	{
		/// <summary>
		/// The element's text value; starts as an empty string and Clear resets it to one.
		/// </summary>
		protected string FURI;
		
		protected override SBXMLAdES.TElXMLAdESElement CreateInstance(short AVersion)
		{
			SBXMLAdES.TElXMLAdESElement Result;
			Result = (SBXMLAdES.TElXMLAdESElement)(new SBXMLAdES.TElXMLSPURI(AVersion));
			return Result;
		}
		
		/// <summary>
		/// Uses SPURI as the element name and false for SupportedV141.
		/// </summary>
		public TElXMLSPURI(short AVersion)
			: this(AVersion, "SPURI", false)
		{
		}
		
		public TElXMLSPURI(short AVersion, string AName)
			: this(AVersion, AName, false)
		{
		}
		
		public TElXMLSPURI(short AVersion, string AName, bool SupportedV141)
			: base(AVersion, AName, SupportedV141)
		{
			FURI = SBXMLDefs.__Global.EmptyXMLString;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FURI);
			base.Destroy();
		}
		
		/// <summary>
		/// Only another TElXMLSPURI is accepted. Any other type raises EElXMLAdESError before the
		/// base fields are copied.
		/// </summary>
		public override void Assign(SBXMLAdES.TElXMLAdESElement Source)
		{
			if (!(Source is TElXMLSPURI))
			{
				throw new SBXMLDefs.EElXMLAdESError((int)(726275), "Invalid type cast");
			}
			base.Assign(Source);
			FURI = ((TElXMLSPURI)(Source)).FURI;
		}
		
		public override void Clear()
		{
			base.Clear();
			FURI = SBXMLDefs.__Global.EmptyXMLString;
		}
		
		public override bool IsEmpty()
		{
			bool Result;
			Result = (SBStrUtils.__Global.Length(FURI) == 0);
			return Result;
		}
		
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			// Takes the text directly inside the element and trims surrounding whitespace, so "
			// a/b.xml " is stored as "a/b.xml".
			FURI = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(Element));
		}
		
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement Result;
			Result = base.SaveToXML(Document, Formatter);
			// The URI is appended even when it is empty, so the element is still produced, just
			// without text.
			SBXMLCore.TElXMLCustomFormatter.AppendText(Formatter, Result, FURI);
			return Result;
		}
		
		/// <summary>
		/// Returns or sets the value of the element.
		/// </summary>
		/// <remarks>
		/// This value is actually a valid URI which points to the SP file.
		/// </remarks>
		public string URI
		{
			get
			{
				return FURI;
			}
			set
			{
				FURI = value;
			}
		}
		
		public override TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return TElXMLSPURI.MetaClass.Instance;
		}
		
		public class MetaClass : SBXMLAdES.TElXMLAdESElement.MetaClass
		{
			public static readonly MetaClass Instance;
			
			protected MetaClass()
			{
			}
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			//override
			public override System.Type ActualType()
			{
				return typeof(TElXMLSPURI);
			}
			
			public object @new(short AVersion)
			{
				TElXMLAdESElement Result;
				Result = (TElXMLAdESElement)(new TElXMLSPURI(AVersion));
				return Result;
			}
			
			public object @new(short AVersion, string AName)
			{
				TElXMLAdESElement Result;
				Result = (TElXMLAdESElement)(new TElXMLSPURI(AVersion, AName));
				return Result;
			}
			
			//override
			public override object @new(short AVersion, string AName, bool SupportedV141)
			{
				TElXMLAdESElement Result;
				Result = (TElXMLAdESElement)(new TElXMLSPURI(AVersion, AName, SupportedV141));
				return Result;
			}
		}
	}
	
}
