/*
 * Models a certified-role element that extends encapsulated PKI data with two optional children:
 * an X.509 attribute certificate and another attribute certificate of any type. Both children are
 * created only when first read through their properties, so a new object holds neither. Loading
 * from XML fills a child only when the matching element is found. Saving writes a child only when
 * it exists and is not empty, so just reading a property never adds an empty element to the
 * output. Clear and Destroy free both children and set them back to null, and the properties then
 * create them again on demand.
 */
namespace SBXMLAdES
{
	/// <summary>
	/// This attribute includes a listing of the names of signed roles under which a signer is signing.
	/// <para>Version 1.2 defines two types of attribute certificates, X509AttributeCertificate and OtherAttributeCertificate.</para>
	/// <para>X509AttributeCertificate defines X.509 version 2 Attribute Certificates as defined in RFC 3281.</para>
	/// <para>OtherAttributeCertificate allows other types of certificate to be used to support roles or attributes. When a non standard claim format needs to be passed OtherAttributeCertificate's XML Type attribute MUST be set to indicate the type name of the structure, e.g., saml:AssertionType.</para>
	/// </summary>
	public class TElXMLCertifiedRoleV2 : SBXMLAdES.TElXMLEncapsulatedPKIData
	{
		/// <summary>
		/// Null until first read through X509AttributeCertificate; this object owns it and frees it
		/// in Clear and Destroy.
		/// </summary>
		protected internal SBXMLAdES.TElXMLEncapsulatedPKIData FX509AttributeCertificate;
		protected internal SBXMLAdES.TElXMLAnyType FOtherAttributeCertificate;

		/// <summary>
		/// Builds a new instance of this type with the given version and the default CertifiedRole
		/// name.
		/// </summary>
		protected override SBXMLAdES.TElXMLAdESElement CreateInstance(short AVersion)
		{
			SBXMLAdES.TElXMLAdESElement Result = new SBXMLAdES.TElXMLCertifiedRoleV2(AVersion);
			return Result;
		}

		/// <summary>
		/// Creates the child on first call with this element's version and a fixed element name, so
		/// the property never returns null.
		/// </summary>
		protected SBXMLAdES.TElXMLEncapsulatedPKIData GetX509AttributeCertificate()
		{
			if (FX509AttributeCertificate == null)
			{
				FX509AttributeCertificate = new SBXMLAdES.TElXMLEncapsulatedPKIData(FVersion, "X509AttributeCertificate");
			}

			SBXMLAdES.TElXMLEncapsulatedPKIData Result = FX509AttributeCertificate;
			return Result;
		}

		protected SBXMLAdES.TElXMLAnyType GetOtherAttributeCertificate()
		{
			if (FOtherAttributeCertificate == null)
			{
				FOtherAttributeCertificate = new SBXMLAdES.TElXMLAnyType(FVersion, "OtherAttributeCertificate");
			}

			SBXMLAdES.TElXMLAnyType Result = FOtherAttributeCertificate;
			return Result;
		}

		public TElXMLCertifiedRoleV2(short AVersion) : this(AVersion, "CertifiedRole", false)
		{
		}

		public TElXMLCertifiedRoleV2(short AVersion, System.String AName) : this(AVersion, AName, false)
		{
		}

		public TElXMLCertifiedRoleV2(short AVersion, System.String AName, bool SupportedV141) : base(AVersion, AName, 
			SupportedV141)
		{
			// Both children start absent, so IsEmpty reports true and SaveToXML writes neither
			// until one is filled.
			FX509AttributeCertificate = null;
			FOtherAttributeCertificate = null;
		}

		public override SBXMLAdES.TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return SBXMLAdES.TElXMLCertifiedRoleV2.MetaClass.Instance;
		}

		public class MetaClass : SBXMLAdES.TElXMLEncapsulatedPKIData.MetaClass
		{
			public static readonly SBXMLAdES.TElXMLCertifiedRoleV2.MetaClass Instance;
			protected MetaClass()
			{
			}
			static MetaClass()
			{
				Instance = new SBXMLAdES.TElXMLCertifiedRoleV2.MetaClass();
			}
			public override System.Type ActualType()
			{
				return typeof(TElXMLCertifiedRoleV2);
			}

			public System.Object @new(short AVersion)
			{
				return new TElXMLCertifiedRoleV2(AVersion);
			}

			public System.Object @new(short AVersion, System.String AName)
			{
				return new TElXMLCertifiedRoleV2(AVersion, AName);
			}

			public override System.Object @new(short AVersion, System.String AName, bool SupportedV141)
			{
				return new TElXMLCertifiedRoleV2(AVersion, AName, SupportedV141);
			}
		}

		public override void Destroy()
		{
			object a = FX509AttributeCertificate;
			SBUtils.Unit.FreeAndNil(ref a);
			FX509AttributeCertificate = (SBXMLAdES.TElXMLEncapsulatedPKIData) a;
			a = FOtherAttributeCertificate;
			SBUtils.Unit.FreeAndNil(ref a);
			FOtherAttributeCertificate = (SBXMLAdES.TElXMLAnyType) a;
			base.Destroy();
		}

		public override void Assign(SBXMLAdES.TElXMLAdESElement Source)
		{
			SBXMLAdES.TElXMLCertifiedRoleV2 _Self = this;
			// A source that is not a certified role is rejected before any base state is copied,
			// so a failed call leaves this object unchanged.
			if (!(Source is SBXMLAdES.TElXMLCertifiedRoleV2))
			{
				throw new SBXMLDefs.EElXMLAdESError(726275, "Invalid type cast");
			}

			base.Assign(Source);
			SBXMLAdES.TElXMLCertifiedRoleV2 s = Source as SBXMLAdES.TElXMLCertifiedRoleV2;
			// Reads the source's fields rather than its properties, so copying never creates empty
			// children in the source; a target child is created only when there is something to
			// copy into it.
			if (s.FX509AttributeCertificate != null)
			{
				_Self.X509AttributeCertificate.Assign(s.FX509AttributeCertificate);
			}

			if (s.FOtherAttributeCertificate != null)
			{
				_Self.OtherAttributeCertificate.Assign(s.FOtherAttributeCertificate);
			}
		}

		public override void Clear()
		{
			base.Clear();
			object a = FX509AttributeCertificate;
			SBUtils.Unit.FreeAndNil(ref a);
			FX509AttributeCertificate = (SBXMLAdES.TElXMLEncapsulatedPKIData) a;
			a = FOtherAttributeCertificate;
			SBUtils.Unit.FreeAndNil(ref a);
			FOtherAttributeCertificate = (SBXMLAdES.TElXMLAnyType) a;
		}

		/// <summary>
		/// Only the two children are checked, and an absent child counts as empty; the inherited
		/// encapsulated data is not considered here.
		/// </summary>
		public override System.Boolean IsEmpty()
		{
			System.Boolean Result = (FX509AttributeCertificate != null ? FX509AttributeCertificate.IsEmpty() : true) && 
				(FOtherAttributeCertificate != null ? FOtherAttributeCertificate.IsEmpty() : true);
			return Result;
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			SBXMLAdES.TElXMLCertifiedRoleV2 _Self = this;
			base.LoadFromXML(Element);
			SBXMLCore.TElXMLDOMElement Node = SBXMLSec.Unit.FindChildElementXAdES(Element, "X509AttributeCertificate", FNamespaceURI);
			// The property is read only when the element exists, so a child missing from the XML
			// stays null after loading.
			if (Node != null)
			{
				_Self.X509AttributeCertificate.LoadFromXML(Node);
			}

			Node = SBXMLSec.Unit.FindChildElementXAdES(Element, "OtherAttributeCertificate", FNamespaceURI);
			if (Node != null)
			{
				_Self.OtherAttributeCertificate.LoadFromXML(Node);
			}
		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			// The null test avoids creating children just to save them, and the empty test skips
			// children that were read but never filled.
			if (FX509AttributeCertificate != null && !FX509AttributeCertificate.IsEmpty())
			{
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FX509AttributeCertificate, Document);
			}

			if (FOtherAttributeCertificate != null && !FOtherAttributeCertificate.IsEmpty())
			{
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FOtherAttributeCertificate, Document);
			}

			return Result;
		}

		public SBXMLAdES.TElXMLEncapsulatedPKIData X509AttributeCertificate
		{
			get
			{
				SBXMLAdES.TElXMLCertifiedRoleV2 _Self = this;
				return _Self.GetX509AttributeCertificate();
			}
		}

		public SBXMLAdES.TElXMLAnyType OtherAttributeCertificate
		{
			get
			{
				SBXMLAdES.TElXMLCertifiedRoleV2 _Self = this;
				return _Self.GetOtherAttributeCertificate();
			}
		}
	}
}
