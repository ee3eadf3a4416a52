/*
 * Represents a user notice made of an optional notice reference and an optional explicit text. The
 * element owns one TElXMLNoticeReference, which is created in the constructor with the same
 * version and freed in Destroy. Assign, Clear, LoadFromXML and SaveToXML each pass through to that
 * object for the reference part. On save, each part is written only if it holds data. On load, a
 * part is overwritten only when its child element is present.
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
	
	
	public class TElXMLSPUserNotice : SBXMLAdES.TElXMLAdESElement
	{
		protected string FExplicitText;
		
		/// <summary>
		/// Owned child object, created with the default name NoticeRef, which is also the child
		/// name LoadFromXML looks for.
		/// </summary>
		protected SBXMLAdES.TElXMLNoticeReference FNoticeRef;
		
		protected override SBXMLAdES.TElXMLAdESElement CreateInstance(short AVersion)
		{
			SBXMLAdES.TElXMLAdESElement Result;
			Result = (SBXMLAdES.TElXMLAdESElement)(new SBXMLAdES.TElXMLSPUserNotice(AVersion));
			return Result;
		}
		
		public TElXMLSPUserNotice(short AVersion)
			: this(AVersion, "SPUserNotice", false)
		{
		}
		
		public TElXMLSPUserNotice(short AVersion, string AName)
			: this(AVersion, AName, false)
		{
		}
		
		public TElXMLSPUserNotice(short AVersion, string AName, bool SupportedV141)
			: base(AVersion, AName, SupportedV141)
		{
			FExplicitText = SBXMLDefs.__Global.EmptyXMLString;
			// FVersion is read after the base constructor has run, so the child gets this
			// element's version.
			FNoticeRef = new SBXMLAdES.TElXMLNoticeReference(FVersion);
		}
		
		public override void Destroy()
		{
			{
				// FreeAndNil takes an object reference, so the field is passed through an object
				// temporary and then written back from it.
				object tempObj_1 = FNoticeRef;
				SBUtils.__Global.FreeAndNil(ref tempObj_1);
				FNoticeRef = (TElXMLNoticeReference)(tempObj_1);
			}

			SBUtils.__Global.ReleaseString(ref FExplicitText);
			base.Destroy();
		}
		
		public override void Assign(SBXMLAdES.TElXMLAdESElement Source)
		{
			if (!(Source is TElXMLSPUserNotice))
			{
				throw new SBXMLDefs.EElXMLAdESError((int)(726275), "Invalid type cast");
			}
			base.Assign(Source);
			FExplicitText = ((TElXMLSPUserNotice)(Source)).FExplicitText;
			// The owned reference is filled in place from the source's reference instead of being
			// replaced, so this element keeps owning its own object.
			FNoticeRef.Assign(((TElXMLSPUserNotice)(Source)).FNoticeRef);
		}
		
		public override void Clear()
		{
			base.Clear();
			FExplicitText = SBXMLDefs.__Global.EmptyXMLString;
			FNoticeRef.Clear();
		}
		
		public override bool IsEmpty()
		{
			bool Result;
			// A null reference counts as empty, so in that case the result depends only on the
			// explicit text.
			Result = ((SBStrUtils.__Global.Length(FExplicitText) == 0) && (((FNoticeRef != null)) ? FNoticeRef.IsEmpty() : true));
			return Result;
		}
		
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			SBXMLCore.TElXMLDOMElement XMLChild;
			base.LoadFromXML(Element);
			XMLChild = SBXMLSec.__Global.FindChildElementXAdES(Element, "NoticeRef", FNamespaceURI);
			if (XMLChild != null)
			{
				// Goes through the NoticeRef property, which returns the owned object; the XML is
				// loaded into that existing object.
				NoticeRef.LoadFromXML(XMLChild);
			}
			XMLChild = SBXMLSec.__Global.FindChildElementXAdES(Element, "ExplicitText", FNamespaceURI);
			if (XMLChild != null)
			{
				FExplicitText = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(XMLChild));
			}
		}
		
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement Result;
			SBXMLCore.TElXMLDOMElement XMLChild;
			Result = base.SaveToXML(Document, Formatter);
			// An empty notice reference produces no NoticeRef child. For example, with no
			// organization and no numbers, only ExplicitText is written, and only if it has text.
			if (!FNoticeRef.IsEmpty())
			{
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FNoticeRef, Document);
			}
			if (SBStrUtils.__Global.Length(FExplicitText) > 0)
			{
				XMLChild = Document.CreateElementNS(FNamespaceURI, "ExplicitText");
				SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, XMLChild, FExplicitText);
			}
			return Result;
		}
		
		/// <summary>
		/// Returns the notice reference.
		/// </summary>
		/// <remarks>
		/// If this element is empty, no notice reference is set.
		/// </remarks>
		public SBXMLAdES.TElXMLNoticeReference NoticeRef
		{
			get
			{
				return FNoticeRef;
			}
		}
		
		/// <summary>
		/// Returns or sets the explicit text.
		/// </summary>
		public string ExplicitText
		{
			get
			{
				return FExplicitText;
			}
			set
			{
				FExplicitText = value;
			}
		}
		
		public override TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return TElXMLSPUserNotice.MetaClass.Instance;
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
				return typeof(TElXMLSPUserNotice);
			}
			
			public object @new(short AVersion)
			{
				TElXMLAdESElement Result;
				Result = (TElXMLAdESElement)(new TElXMLSPUserNotice(AVersion));
				return Result;
			}
			
			public object @new(short AVersion, string AName)
			{
				TElXMLAdESElement Result;
				Result = (TElXMLAdESElement)(new TElXMLSPUserNotice(AVersion, AName));
				return Result;
			}
			
			//override
			public override object @new(short AVersion, string AName, bool SupportedV141)
			{
				TElXMLAdESElement Result;
				Result = (TElXMLAdESElement)(new TElXMLSPUserNotice(AVersion, AName, SupportedV141));
				return Result;
			}
		}
	}
	
}
