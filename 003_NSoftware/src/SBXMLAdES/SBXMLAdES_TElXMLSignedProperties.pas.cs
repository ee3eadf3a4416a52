/*
 * Holds an Id string plus two child property groups: signed signature properties and signed data
 * object properties. Both groups are created lazily by their getters, so LoadFromXML creates a
 * group only when its child element is present, and SaveToXML skips a group that was never
 * created. Clear frees both groups and sets them to null, so the next getter call builds a fresh,
 * empty one. IsEmpty and SaveToXML treat a null group the same as an empty one.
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
	
	
	public class TElXMLSignedProperties : SBXMLAdES.TElXMLAdESElement
	{
		protected string FID;
		
		/// <summary>
		/// Null until first read through SignedSignatureProperties, and again after Clear; when
		/// created it gets this element's version.
		/// </summary>
		protected SBXMLAdES.TElXMLSignedSignatureProperties FSignedSignatureProperties;
		
		protected SBXMLAdES.TElXMLSignedDataObjectProperties FSignedDataObjectProperties;
		
		protected override SBXMLAdES.TElXMLAdESElement CreateInstance(short AVersion)
		{
			SBXMLAdES.TElXMLAdESElement Result;
			Result = (SBXMLAdES.TElXMLAdESElement)(new SBXMLAdES.TElXMLSignedProperties(AVersion));
			return Result;
		}
		
		/// <summary>
		/// Lazy getter: on the first call it creates the group with FVersion, and after that it
		/// returns the same object until Clear or Destroy frees it.
		/// </summary>
		protected SBXMLAdES.TElXMLSignedDataObjectProperties GetSignedDataObjectProperties()
		{
			SBXMLAdES.TElXMLSignedDataObjectProperties Result;
			if (FSignedDataObjectProperties == null)
			{
				FSignedDataObjectProperties = new SBXMLAdES.TElXMLSignedDataObjectProperties(FVersion);
			}
			Result = FSignedDataObjectProperties;
			return Result;
		}
		
		/// <summary>
		/// Same lazy pattern as the data object getter: creates on the first call with FVersion and
		/// returns the stored object after that.
		/// </summary>
		protected SBXMLAdES.TElXMLSignedSignatureProperties GetSignedSignatureProperties()
		{
			SBXMLAdES.TElXMLSignedSignatureProperties Result;
			if (FSignedSignatureProperties == null)
			{
				FSignedSignatureProperties = new SBXMLAdES.TElXMLSignedSignatureProperties(FVersion);
			}
			Result = FSignedSignatureProperties;
			return Result;
		}
		
		public TElXMLSignedProperties(short AVersion)
			: this(AVersion, "SignedProperties", false)
		{
		}
		
		public TElXMLSignedProperties(short AVersion, string AName)
			: this(AVersion, AName, false)
		{
		}
		
		/// <summary>
		/// Both groups start null and are only built when a getter is first used, so a new instance
		/// holds no child objects.
		/// </summary>
		public TElXMLSignedProperties(short AVersion, string AName, bool SupportedV141)
			: base(AVersion, AName, SupportedV141)
		{
			FID = SBXMLDefs.__Global.EmptyXMLString;
			FSignedSignatureProperties = null;
			FSignedDataObjectProperties = null;
		}
		
		public override void Destroy()
		{
			{
				object tempObj_1 = FSignedSignatureProperties;
				SBUtils.__Global.FreeAndNil(ref tempObj_1);
				FSignedSignatureProperties = (TElXMLSignedSignatureProperties)(tempObj_1);
			}

			{
				object tempObj_2 = FSignedDataObjectProperties;
				SBUtils.__Global.FreeAndNil(ref tempObj_2);
				FSignedDataObjectProperties = (TElXMLSignedDataObjectProperties)(tempObj_2);
			}

			SBUtils.__Global.ReleaseString(ref FID);
			base.Destroy();
		}
		
		public override void Assign(SBXMLAdES.TElXMLAdESElement Source)
		{
			throw new SBXMLDefs.EElXMLAdESError("Not implemented");
		}
		
		/// <summary>
		/// Frees both groups and sets them to null instead of clearing their contents. Group
		/// objects obtained earlier from the getters are therefore released by this call.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			FID = SBXMLDefs.__Global.EmptyXMLString;
			{
				object tempObj_3 = FSignedSignatureProperties;
				SBUtils.__Global.FreeAndNil(ref tempObj_3);
				FSignedSignatureProperties = (TElXMLSignedSignatureProperties)(tempObj_3);
			}

			{
				object tempObj_4 = FSignedDataObjectProperties;
				SBUtils.__Global.FreeAndNil(ref tempObj_4);
				FSignedDataObjectProperties = (TElXMLSignedDataObjectProperties)(tempObj_4);
			}

		}
		
		public override bool IsEmpty()
		{
			bool Result;
			// A null group counts as empty, so a freshly built or cleared element is empty
			// whenever Id is also empty.
			Result = ((SBStrUtils.__Global.Length(FID) == 0) && ((FSignedSignatureProperties != null) ? FSignedSignatureProperties.IsEmpty() : true) && ((FSignedDataObjectProperties != null) ? FSignedDataObjectProperties.IsEmpty() : true));
			return Result;
		}
		
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			SBXMLCore.TElXMLDOMElement XMLChild;
			base.LoadFromXML(Element);
			// Id comes from the element's own attribute and is read before the child groups.
			FID = Element["Id"];
			XMLChild = SBXMLSec.__Global.FindChildElementXAdES(Element, "SignedSignatureProperties", FNamespaceURI);
			if (XMLChild != null)
			{
				// Uses the property rather than the field so the group is created on demand before
				// the XML is loaded into it.
				SignedSignatureProperties.LoadFromXML(XMLChild);
			}
			XMLChild = SBXMLSec.__Global.FindChildElementXAdES(Element, "SignedDataObjectProperties", FNamespaceURI);
			if (XMLChild != null)
			{
				SignedDataObjectProperties.LoadFromXML(XMLChild);
			}
		}
		
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement Result;
			Result = base.SaveToXML(Document, Formatter);
			// The Id attribute is set only when non-empty. Each group is appended only if it
			// exists and is not empty, so merely reading a getter does not make a group appear in
			// the output.
			if (SBStrUtils.__Global.Length(FID) > 0)
			{
				Result["Id"] = FID;
			}
			if ((FSignedSignatureProperties != null) && !FSignedSignatureProperties.IsEmpty())
			{
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FSignedSignatureProperties, Document);
			}
			if ((FSignedDataObjectProperties != null) && !FSignedDataObjectProperties.IsEmpty())
			{
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FSignedDataObjectProperties, Document);
			}
			return Result;
		}
		
		/// <summary>
		/// Returns or sets the identifier for the element.
		/// </summary>
		/// <remarks>
		/// This indentifier can then be used to reference this structure in the signature.
		/// </remarks>
		public string ID
		{
			get
			{
				return FID;
			}
			set
			{
				FID = value;
			}
		}
		
		/// <summary>
		/// Returns the signed signature attributes.
		/// </summary>
		/// <remarks>
		/// These are automatically created and are empty upon creation.
		/// </remarks>
		public SBXMLAdES.TElXMLSignedSignatureProperties SignedSignatureProperties
		{
			get
			{
				return GetSignedSignatureProperties();
			}
			set
			{
				FSignedSignatureProperties = value;
			}
		}
		
		/// <summary>
		/// Returns the signed data object attributes.
		/// </summary>
		/// <remarks>
		/// These are automatically created and are empty upon creation.
		/// </remarks>
		public SBXMLAdES.TElXMLSignedDataObjectProperties SignedDataObjectProperties
		{
			get
			{
				return GetSignedDataObjectProperties();
			}
			set
			{
				FSignedDataObjectProperties = value;
			}
		}
		
		public override TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return TElXMLSignedProperties.MetaClass.Instance;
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
				return typeof(TElXMLSignedProperties);
			}
			
			public object @new(short AVersion)
			{
				TElXMLAdESElement Result;
				Result = (TElXMLAdESElement)(new TElXMLSignedProperties(AVersion));
				return Result;
			}
			
			public object @new(short AVersion, string AName)
			{
				TElXMLAdESElement Result;
				Result = (TElXMLAdESElement)(new TElXMLSignedProperties(AVersion, AName));
				return Result;
			}
			
			//override
			public override object @new(short AVersion, string AName, bool SupportedV141)
			{
				TElXMLAdESElement Result;
				Result = (TElXMLAdESElement)(new TElXMLSignedProperties(AVersion, AName, SupportedV141));
				return Result;
			}
		}
	}
	
}
