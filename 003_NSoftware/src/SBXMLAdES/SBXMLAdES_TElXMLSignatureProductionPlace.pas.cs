/*
 * Stores where a signature was produced as four optional strings: city, state or province, postal
 * code and country name. They move to and from XML as child elements of the same names, trimmed on
 * load and written only when non-empty. They also move to and from a distinguished-name string
 * through a relative distinguished name and a mapper from CreateProductionPlaceRDNMapper.
 * LoadFromDNString sets a field for each recognised OID in the parsed name. SaveToDNString builds
 * one entry per non-empty field and hands the set to the mapper. Both DN methods create the mapper
 * and the RDN themselves and free them in a finally block.
 */
using System;
using SBXMLSec;
using SBXMLCore;
using SBXMLUtils;
using SBRDN;
using SBTypes;
using SBX509;
using SBConstants;
using SBStrUtils;
using SBUtils;
using SBXMLDefs;
using SBAlgorithmicUtils;
using SBASN1;

namespace SBXMLAdES
{
	using TSBBoolean = System.Boolean;
	
	
	public class TElXMLSignatureProductionPlace : SBXMLAdES.TElXMLAdESElement
	{
		/// <summary>
		/// An empty string in any of the four place fields means that part is absent; such fields
		/// are skipped by SaveToXML and SaveToDNString.
		/// </summary>
		protected string FPostalCode;
		
		protected string FStateOrProvince;
		
		protected string FCountryName;
		
		protected string FCity;
		
		protected override SBXMLAdES.TElXMLAdESElement CreateInstance(short AVersion)
		{
			SBXMLAdES.TElXMLAdESElement Result;
			Result = (SBXMLAdES.TElXMLAdESElement)(new SBXMLAdES.TElXMLSignatureProductionPlace(AVersion));
			return Result;
		}
		
		public TElXMLSignatureProductionPlace(short AVersion)
			: this(AVersion, "SignatureProductionPlace", false)
		{
		}
		
		public TElXMLSignatureProductionPlace(short AVersion, string AName)
			: this(AVersion, AName, false)
		{
		}
		
		/// <summary>
		/// All four fields start empty, so a new instance reports IsEmpty as true.
		/// </summary>
		public TElXMLSignatureProductionPlace(short AVersion, string AName, bool SupportedV141)
			: base(AVersion, AName, SupportedV141)
		{
			FCity = SBXMLDefs.__Global.EmptyXMLString;
			FStateOrProvince = SBXMLDefs.__Global.EmptyXMLString;
			FPostalCode = SBXMLDefs.__Global.EmptyXMLString;
			FCountryName = SBXMLDefs.__Global.EmptyXMLString;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FCity);
			SBUtils.__Global.ReleaseString(ref FStateOrProvince);
			SBUtils.__Global.ReleaseString(ref FPostalCode);
			SBUtils.__Global.ReleaseString(ref FCountryName);
			base.Destroy();
		}
		
		/// <summary>
		/// Copies all four strings after the base fields. A source of any other type raises
		/// EElXMLAdESError before anything changes.
		/// </summary>
		public override void Assign(SBXMLAdES.TElXMLAdESElement Source)
		{
			if (!(Source is TElXMLSignatureProductionPlace))
			{
				throw new SBXMLDefs.EElXMLAdESError((int)(726275), "Invalid type cast");
			}
			base.Assign(Source);
			FCity = ((TElXMLSignatureProductionPlace)(Source)).FCity;
			FStateOrProvince = ((TElXMLSignatureProductionPlace)(Source)).FStateOrProvince;
			FPostalCode = ((TElXMLSignatureProductionPlace)(Source)).FPostalCode;
			FCountryName = ((TElXMLSignatureProductionPlace)(Source)).FCountryName;
		}
		
		public override void Clear()
		{
			base.Clear();
			FCity = SBXMLDefs.__Global.EmptyXMLString;
			FStateOrProvince = SBXMLDefs.__Global.EmptyXMLString;
			FPostalCode = SBXMLDefs.__Global.EmptyXMLString;
			FCountryName = SBXMLDefs.__Global.EmptyXMLString;
		}
		
		public override bool IsEmpty()
		{
			bool Result;
			// True only when all four fields are empty; any single non-empty field makes the place
			// non-empty.
			Result = ((((SBStrUtils.__Global.Length(FCity) == 0) && (SBStrUtils.__Global.Length(FStateOrProvince) == 0)) && (SBStrUtils.__Global.Length(FPostalCode) == 0)) && (SBStrUtils.__Global.Length(FCountryName) == 0));
			return Result;
		}
		
		/// <summary>
		/// Each child is looked up in this element's namespace. A missing child leaves its field
		/// unchanged, so loading into a used object can keep old values.
		/// </summary>
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			SBXMLCore.TElXMLDOMElement XMLChild;
			base.LoadFromXML(Element);
			XMLChild = SBXMLSec.__Global.FindChildElementXAdES(Element, "City", FNamespaceURI);
			if (XMLChild != null)
			{
				FCity = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(XMLChild));
			}
			XMLChild = SBXMLSec.__Global.FindChildElementXAdES(Element, "StateOrProvince", FNamespaceURI);
			if (XMLChild != null)
			{
				FStateOrProvince = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(XMLChild));
			}
			XMLChild = SBXMLSec.__Global.FindChildElementXAdES(Element, "PostalCode", FNamespaceURI);
			if (XMLChild != null)
			{
				FPostalCode = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(XMLChild));
			}
			XMLChild = SBXMLSec.__Global.FindChildElementXAdES(Element, "CountryName", FNamespaceURI);
			if (XMLChild != null)
			{
				FCountryName = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(XMLChild));
			}
		}
		
		/// <summary>
		/// Children are written in the order City, StateOrProvince, PostalCode, CountryName. For
		/// example, with only City and CountryName set, the output holds just those two children.
		/// </summary>
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement Result;
			SBXMLCore.TElXMLDOMElement XMLChild;
			Result = base.SaveToXML(Document, Formatter);
			if (SBStrUtils.__Global.Length(FCity) > 0)
			{
				XMLChild = Document.CreateElementNS(FNamespaceURI, "City");
				SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, XMLChild, FCity);
			}
			if (SBStrUtils.__Global.Length(FStateOrProvince) > 0)
			{
				XMLChild = Document.CreateElementNS(FNamespaceURI, "StateOrProvince");
				SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, XMLChild, FStateOrProvince);
			}
			if (SBStrUtils.__Global.Length(FPostalCode) > 0)
			{
				XMLChild = Document.CreateElementNS(FNamespaceURI, "PostalCode");
				SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, XMLChild, FPostalCode);
			}
			if (SBStrUtils.__Global.Length(FCountryName) > 0)
			{
				XMLChild = Document.CreateElementNS(FNamespaceURI, "CountryName");
				SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, XMLChild, FCountryName);
			}
			return Result;
		}
		
		/// <summary>
		/// Loads information about production place from a string consisting of DN in LDAP format.
		/// </summary>
		/// <param name="Value">
		/// String to load information from.</param>
		public void LoadFromDNString(string Value)
		{
			SBRDN.TElRelativeDistinguishedName RDN;
			SBXMLSec.TElXMLDescriptorMap Map;

			RDN = null;
			Map = null;

			// The mapper is created before the try block and the RDN just after it. Once inside
			// try, both are freed in finally, whether parsing succeeds or throws.
			Map = SBXMLAdES.__Global.CreateProductionPlaceRDNMapper();
			RDN = new SBRDN.TElRelativeDistinguishedName();
			try
			{
				// The mapper parses the DN text into OID and value entries in the RDN, and the
				// loop below matches those entries to fields by OID.
				Map.LoadFromDNString(RDN, Value);
				{
					// The loop bound is Count minus 1. An empty RDN gives -1 and the body never
					// runs; with 3 entries, i runs 0, 1, 2.
					int _TmpUInt_0 = unchecked((int)((uint)(int)(RDN.Count - 1)));
					int i = (int)(0);
					if (i <= _TmpUInt_0)
					{
						int _TmpUInt_1 = unchecked((int)((uint)(int)(_TmpUInt_0 + 1)));
						do
						{
							// Each entry's OID is compared by content with the four known OIDs,
							// and entries with other OIDs are ignored. If an OID repeats, the last
							// entry wins because later assignments overwrite earlier ones. Fields
							// with no matching entry keep their previous values.
							if (SBUtils.__Global.CompareContent(RDN.get_OIDs(i), SBXMLAdES.__Global.SB_INTERNAL_OID_CITY_NAME))
							{
								FCity = SBRDN.__Global.GetRDNStringValue(RDN, i);
							}
							else if (SBUtils.__Global.CompareContent(RDN.get_OIDs(i), SBConstants.__Global.SB_CERT_OID_STATE_OR_PROVINCE))
							{
								FStateOrProvince = SBRDN.__Global.GetRDNStringValue(RDN, i);
							}
							else if (SBUtils.__Global.CompareContent(RDN.get_OIDs(i), SBConstants.__Global.SB_CERT_OID_POSTAL_CODE))
							{
								FPostalCode = SBRDN.__Global.GetRDNStringValue(RDN, i);
							}
							else if (SBUtils.__Global.CompareContent(RDN.get_OIDs(i), SBConstants.__Global.SB_CERT_OID_COUNTRY))
							{
								FCountryName = SBRDN.__Global.GetRDNStringValue(RDN, i);
							}
							i++;
						}
						while (i != _TmpUInt_1);
					}
				}
			}
			finally
			{
				{
					object tempObj_1 = Map;
					SBUtils.__Global.FreeAndNil(ref tempObj_1);
					Map = (SBXMLSec.TElXMLDescriptorMap)(tempObj_1);
				}

				{
					object tempObj_2 = RDN;
					SBUtils.__Global.FreeAndNil(ref tempObj_2);
					RDN = (SBRDN.TElRelativeDistinguishedName)(tempObj_2);
				}
			}
		}
		
		/// <summary>
		/// Serializes production place information into a string using DN format.
		/// </summary>
		/// <returns>
		/// Serialized production place information.</returns>
		public string SaveToDNString()
		{
			string Result;
			SBRDN.TElRelativeDistinguishedName RDN;
			SBXMLSec.TElXMLDescriptorMap Map;

			// Both locals are assigned null before try because C# requires them to be definitely
			// assigned for use in finally, which also runs if a constructor inside try throws.
			RDN = null;
			Map = null;

			try
			{
				Map = SBXMLAdES.__Global.CreateProductionPlaceRDNMapper();

				RDN = new SBRDN.TElRelativeDistinguishedName();

				// Only non-empty fields become entries, in the order city, state or province,
				// postal code, country. Each value is converted to UTF-8 bytes and added with the
				// same string type 12.
				if (SBStrUtils.__Global.Length(FCity) > 0)
				{
					RDN.Add(SBXMLAdES.__Global.SB_INTERNAL_OID_CITY_NAME, SBStrUtils.__Global.StrToUTF8(FCity), 12);
				}
				if (SBStrUtils.__Global.Length(FStateOrProvince) > 0)
				{
					RDN.Add(SBConstants.__Global.SB_CERT_OID_STATE_OR_PROVINCE, SBStrUtils.__Global.StrToUTF8(FStateOrProvince), (int)(12));
				}
				if (SBStrUtils.__Global.Length(FPostalCode) > 0)
				{
					RDN.Add(SBConstants.__Global.SB_CERT_OID_POSTAL_CODE, SBStrUtils.__Global.StrToUTF8(FPostalCode), (int)(12));
				}
				if (SBStrUtils.__Global.Length(FCountryName) > 0)
				{
					RDN.Add(SBConstants.__Global.SB_CERT_OID_COUNTRY, SBStrUtils.__Global.StrToUTF8(FCountryName), (int)(12));
				}
				// The mapper turns the collected entries back into DN text. For example, with only
				// City and CountryName set, it receives an RDN with two entries.
				Result = (string)(Map.SaveToDNString(RDN));
				return Result;
			}
			finally
			{
				{
					object tempObj_3 = Map;
					SBUtils.__Global.FreeAndNil(ref tempObj_3);
					Map = (SBXMLSec.TElXMLDescriptorMap)(tempObj_3);
				}

				{
					object tempObj_4 = RDN;
					SBUtils.__Global.FreeAndNil(ref tempObj_4);
					RDN = (SBRDN.TElRelativeDistinguishedName)(tempObj_4);
				}
			}
		}
		
		/// <summary>
		/// Returns or sets the name of the city element of the signature production
		/// place.
		/// </summary>
		public string City
		{
			get
			{
				return FCity;
			}
			set
			{
				FCity = value;
			}
		}
		
		/// <summary>
		/// Returns or sets the Short code identifying the state or province of the signature
		/// production place.
		/// </summary>
		public string StateOrProvince
		{
			get
			{
				return FStateOrProvince;
			}
			set
			{
				FStateOrProvince = value;
			}
		}
		
		/// <summary>
		/// Returns or sets the Short code identifying the postal code of the signature
		/// production place.
		/// </summary>
		public string PostalCode
		{
			get
			{
				return FPostalCode;
			}
			set
			{
				FPostalCode = value;
			}
		}
		
		/// <summary>
		/// Returns or sets the Short code identifying the country of the signature.production
		/// place.
		/// </summary>
		public string CountryName
		{
			get
			{
				return FCountryName;
			}
			set
			{
				FCountryName = value;
			}
		}
		
		public override TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return TElXMLSignatureProductionPlace.MetaClass.Instance;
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
				return typeof(TElXMLSignatureProductionPlace);
			}
			
			public object @new(short AVersion)
			{
				TElXMLAdESElement Result;
				Result = (TElXMLAdESElement)(new TElXMLSignatureProductionPlace(AVersion));
				return Result;
			}
			
			public object @new(short AVersion, string AName)
			{
				TElXMLAdESElement Result;
				Result = (TElXMLAdESElement)(new TElXMLSignatureProductionPlace(AVersion, AName));
				return Result;
			}
			
			//override
			public override object @new(short AVersion, string AName, bool SupportedV141)
			{
				TElXMLAdESElement Result;
				Result = (TElXMLAdESElement)(new TElXMLSignatureProductionPlace(AVersion, AName, SupportedV141));
				return Result;
			}
		}
	}
	
}
