/*
 * Holds a signature production place as five optional text fields: street address, city, state or
 * province, postal code and country name. The fields move between three forms: XML child elements
 * through LoadFromXML and SaveToXML, a distinguished-name string through LoadFromDNString and
 * SaveToDNString, and direct property access. In each form a null or empty field counts as absent:
 * output skips it, and IsEmpty reports it as empty. Loading only overwrites fields present in the
 * input and leaves the others as they were. The MetaClass singleton lets the base type create
 * instances without naming this class.
 */
using System;

using SBConstants;
using SBRDN;
using SBUtils;
using SBXMLDefs;
using SBXMLUtils;
using SBXMLCore;

namespace SBXMLAdES
{
	public class TElXMLSignatureProductionPlaceV2 : TElXMLAdESElement
	{
		/// <summary>
		/// Any of the five fields may hold null or an empty string; every reader checks for null
		/// before taking the length, so both cases count as unset.
		/// </summary>
		protected string FPostalCode;
		protected string FStreetAddress;
		protected string FStateOrProvince;
		protected string FCountryName;
		protected string FCity;
		protected override TElXMLAdESElement CreateInstance(short AVersion)
		{
			TElXMLAdESElement result = new TElXMLSignatureProductionPlaceV2(AVersion);
			return result;
		}
		public TElXMLSignatureProductionPlaceV2(short AVersion) : this(AVersion, "SignatureProductionPlaceV2",  false)
		{
		}
		public TElXMLSignatureProductionPlaceV2(short AVersion, string AName) : this(AVersion, AName,  false)
		{
		}
		public TElXMLSignatureProductionPlaceV2(short AVersion, string AName, bool SupportedV141) : base(AVersion, AName,  SupportedV141)
		{
			// Fields start as EmptyXMLString, and Clear restores the same value.
			FStreetAddress = SBXMLDefs.__Global.EmptyXMLString;
			FCity = SBXMLDefs.__Global.EmptyXMLString;
			FStateOrProvince = SBXMLDefs.__Global.EmptyXMLString;
			FPostalCode = SBXMLDefs.__Global.EmptyXMLString;
			FCountryName = SBXMLDefs.__Global.EmptyXMLString;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FStreetAddress);
			SBUtils.__Global.ReleaseString(ref FCity);
			SBUtils.__Global.ReleaseString(ref FStateOrProvince);
			SBUtils.__Global.ReleaseString(ref FPostalCode);
			SBUtils.__Global.ReleaseString(ref FCountryName);
			base.Destroy();
		}

		public override void Assign(TElXMLAdESElement Source)
		{
			// A null Source fails this test too and raises the same error.
			if (!(Source is TElXMLSignatureProductionPlaceV2))
			{
				throw new SBXMLDefs.EElXMLAdESError(726275, "Invalid type cast");
			}
			base.Assign(Source);
			// Strings are immutable, so sharing the source's references is enough; a later setter
			// call on either object does not affect the other.
			FStreetAddress = (Source as TElXMLSignatureProductionPlaceV2).FStreetAddress;
			FCity = (Source as TElXMLSignatureProductionPlaceV2).FCity;
			FStateOrProvince = (Source as TElXMLSignatureProductionPlaceV2).FStateOrProvince;
			FPostalCode = (Source as TElXMLSignatureProductionPlaceV2).FPostalCode;
			FCountryName = (Source as TElXMLSignatureProductionPlaceV2).FCountryName;
		}

		public override void Clear()
		{
			base.Clear();
			FStreetAddress = SBXMLDefs.__Global.EmptyXMLString;
			FCity = SBXMLDefs.__Global.EmptyXMLString;
			FStateOrProvince = SBXMLDefs.__Global.EmptyXMLString;
			FPostalCode = SBXMLDefs.__Global.EmptyXMLString;
			FCountryName = SBXMLDefs.__Global.EmptyXMLString;
		}

		public override bool IsEmpty()
		{
			// Null and zero length are treated alike; for example, City null and CountryName
			// empty, with the other three empty, gives true.
			string strtmpcnd0 = FStreetAddress;
			int strtmppre0 = (strtmpcnd0 != null ? strtmpcnd0.Length : 0);
			string strtmpcnd1 = FCity;
			int strtmppre1 = (strtmpcnd1 != null ? strtmpcnd1.Length : 0);
			string strtmpcnd2 = FStateOrProvince;
			int strtmppre2 = (strtmpcnd2 != null ? strtmpcnd2.Length : 0);
			string strtmpcnd3 = FPostalCode;
			int strtmppre3 = (strtmpcnd3 != null ? strtmpcnd3.Length : 0);
			string strtmpcnd4 = FCountryName;
			int strtmppre4 = (strtmpcnd4 != null ? strtmpcnd4.Length : 0);
			bool result = strtmppre0 == 0 && strtmppre1 == 0 && strtmppre2 == 0 && strtmppre3 == 0 && strtmppre4 == 0;
			return result;
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			// The element is kept in FXMLElement after the base load.
			FXMLElement = Element;
			// Each child is looked up by name in FNamespaceURI, so their order in the document
			// does not matter. A missing child keeps the field's current value rather than
			// clearing it, and text that is found is trimmed.
			SBXMLCore.TElXMLDOMElement ChildElement=SBXMLSec.__Global.FindChildElementXAdES(Element, "City", FNamespaceURI);
			if (ChildElement != null)
			{
				FCity = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(ChildElement));
			}
			ChildElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "StreetAddress", FNamespaceURI);
			if (ChildElement != null)
			{
				FStreetAddress = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(ChildElement));
			}
			ChildElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "StateOrProvince", FNamespaceURI);
			if (ChildElement != null)
			{
				FStateOrProvince = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(ChildElement));
			}
			ChildElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "PostalCode", FNamespaceURI);
			if (ChildElement != null)
			{
				FPostalCode = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(ChildElement));
			}
			ChildElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "CountryName", FNamespaceURI);
			if (ChildElement != null)
			{
				FCountryName = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(ChildElement));
			}
		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement TempElement;
			SBXMLCore.TElXMLDOMElement Result=base.SaveToXML(Document, Formatter);
			// Children are written in the fixed order City, StreetAddress, StateOrProvince,
			// PostalCode, CountryName, only for non-empty fields. Values are written as stored,
			// without trimming, so a City set to " Rome " through the property keeps its spaces.
			string strtmpcnd0 = FCity;
			int strtmppre0 = (strtmpcnd0 != null ? strtmpcnd0.Length : 0);
			if (strtmppre0 > 0)
			{
				TempElement = Document.CreateElementNS(FNamespaceURI, "City");
				SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, TempElement, FCity, 0);
			}
			string strtmpcnd1 = FStreetAddress;
			int strtmppre1 = (strtmpcnd1 != null ? strtmpcnd1.Length : 0);
			if (strtmppre1 > 0)
			{
				TempElement = Document.CreateElementNS(FNamespaceURI, "StreetAddress");
				SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, TempElement, FStreetAddress, 0);
			}
			string strtmpcnd2 = FStateOrProvince;
			int strtmppre2 = (strtmpcnd2 != null ? strtmpcnd2.Length : 0);
			if (strtmppre2 > 0)
			{
				TempElement = Document.CreateElementNS(FNamespaceURI, "StateOrProvince");
				SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, TempElement, FStateOrProvince, 0);
			}
			string strtmpcnd3 = FPostalCode;
			int strtmppre3 = (strtmpcnd3 != null ? strtmpcnd3.Length : 0);
			if (strtmppre3 > 0)
			{
				TempElement = Document.CreateElementNS(FNamespaceURI, "PostalCode");
				SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, TempElement, FPostalCode, 0);
			}
			string strtmpcnd4 = FCountryName;
			int strtmppre4 = (strtmpcnd4 != null ? strtmpcnd4.Length : 0);
			if (strtmppre4 > 0)
			{
				TempElement = Document.CreateElementNS(FNamespaceURI, "CountryName");
				SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, TempElement, FCountryName, 0);
			}
			return Result;
		}
		/// <summary>
		/// Parses Value with the production-place mapper into a temporary RDN, then copies each
		/// entry whose OID matches one of the five fields. Entries with other OIDs are ignored, and
		/// a field whose OID is absent keeps its value. If an OID appears twice, the later entry
		/// wins because the loop overwrites in order. Values come from GetRDNStringValue and are
		/// not trimmed.
		/// </summary>
		public void LoadFromDNString(string Value)
		{
			SBRDN.TElRelativeDistinguishedName RDN;
			SBXMLSec.TElXMLDescriptorMap Mapper=__Global.CreateProductionPlaceRDNMapper();
			RDN = new SBRDN.TElRelativeDistinguishedName();
			// Mapper and RDN are freed in finally, so a parse error still releases both before the
			// exception leaves the method.
			try
			{
				Mapper.LoadFromDNString(RDN, Value);
				int i=0;
				int kVarLimit = RDN.Count;
				while (i < kVarLimit)
				{
					// The else chain lets each entry set at most one field; OIDs are compared by
					// content, not by reference.
					if (SBUtils.__Global.CompareContent(RDN.get_OIDs(i), SBConstants.__Global.SB_CERT_OID_STREET_ADDRESS))
					{
						FStreetAddress = SBRDN.__Global.GetRDNStringValue(RDN, i);
					}
					else
					{
						if (SBUtils.__Global.CompareContent(RDN.get_OIDs(i), __Global.SB_INTERNAL_OID_CITY_NAME))
						{
							FCity = SBRDN.__Global.GetRDNStringValue(RDN, i);
						}
						else
						{
							if (SBUtils.__Global.CompareContent(RDN.get_OIDs(i), SBConstants.__Global.SB_CERT_OID_STATE_OR_PROVINCE))
							{
								FStateOrProvince = SBRDN.__Global.GetRDNStringValue(RDN, i);
							}
							else
							{
								if (SBUtils.__Global.CompareContent(RDN.get_OIDs(i), SBConstants.__Global.SB_CERT_OID_POSTAL_CODE))
								{
									FPostalCode = SBRDN.__Global.GetRDNStringValue(RDN, i);
								}
								else
								{
									if (SBUtils.__Global.CompareContent(RDN.get_OIDs(i), SBConstants.__Global.SB_CERT_OID_COUNTRY))
									{
										FCountryName = SBRDN.__Global.GetRDNStringValue(RDN, i);
									}
								}
							}
						}
					}
					i++;
				}
			}
			finally
			{
				object o1 = Mapper;
				SBUtils.__Global.FreeAndNil(ref o1);
				Mapper = (SBXMLSec.TElXMLDescriptorMap)o1;
				o1 = RDN;
				SBUtils.__Global.FreeAndNil(ref o1);
				RDN = (SBRDN.TElRelativeDistinguishedName)o1;
			}
		}
		/// <summary>
		/// Builds a temporary RDN from the non-empty fields and lets the mapper render it as a DN
		/// string. Entries are added in the order street address, city, state or province, postal
		/// code, country, which differs from the XML order. For example, with only City and
		/// CountryName set, the RDN gets two entries, city first. Each value is converted to UTF-8
		/// bytes and added with the same third argument, 12.
		/// </summary>
		public string SaveToDNString()
		{
			string result = "";
			SBRDN.TElRelativeDistinguishedName RDN;
			SBXMLSec.TElXMLDescriptorMap Mapper=__Global.CreateProductionPlaceRDNMapper();
			RDN = new SBRDN.TElRelativeDistinguishedName();
			try
			{
				string strtmpcnd0 = FStreetAddress;
				int strtmppre0 = (strtmpcnd0 != null ? strtmpcnd0.Length : 0);
				if (strtmppre0 > 0)
				{
					RDN.Add((byte[])SBConstants.__Global.SB_CERT_OID_STREET_ADDRESS, SBStrUtils.__Global.StrToUTF8(FStreetAddress), 12);
				}
				string strtmpcnd1 = FCity;
				int strtmppre1 = (strtmpcnd1 != null ? strtmpcnd1.Length : 0);
				if (strtmppre1 > 0)
				{
					RDN.Add((byte[])__Global.SB_INTERNAL_OID_CITY_NAME, SBStrUtils.__Global.StrToUTF8(FCity), 12);
				}
				string strtmpcnd2 = FStateOrProvince;
				int strtmppre2 = (strtmpcnd2 != null ? strtmpcnd2.Length : 0);
				if (strtmppre2 > 0)
				{
					RDN.Add((byte[])SBConstants.__Global.SB_CERT_OID_STATE_OR_PROVINCE, SBStrUtils.__Global.StrToUTF8(FStateOrProvince), 12);
				}
				string strtmpcnd3 = FPostalCode;
				int strtmppre3 = (strtmpcnd3 != null ? strtmpcnd3.Length : 0);
				if (strtmppre3 > 0)
				{
					RDN.Add((byte[])SBConstants.__Global.SB_CERT_OID_POSTAL_CODE, SBStrUtils.__Global.StrToUTF8(FPostalCode), 12);
				}
				string strtmpcnd4 = FCountryName;
				int strtmppre4 = (strtmpcnd4 != null ? strtmpcnd4.Length : 0);
				if (strtmppre4 > 0)
				{
					RDN.Add((byte[])SBConstants.__Global.SB_CERT_OID_COUNTRY, SBStrUtils.__Global.StrToUTF8(FCountryName), 12);
				}
				// With every field empty, the mapper receives an empty RDN. If it throws, the
				// finally block still frees both objects and no result is returned.
				result = Mapper.SaveToDNString(RDN);
			}
			finally
			{
				object o2 = Mapper;
				SBUtils.__Global.FreeAndNil(ref o2);
				Mapper = (SBXMLSec.TElXMLDescriptorMap)o2;
				o2 = RDN;
				SBUtils.__Global.FreeAndNil(ref o2);
				RDN = (SBRDN.TElRelativeDistinguishedName)o2;
			}
			return result;
		}
		public string StreetAddress
		{
			get { return FStreetAddress; }
			// Setters store the value as given, with no trimming or null replacement, so null is
			// accepted and later reads treat it as empty.
			set { FStreetAddress = value; }
		}
		public string City
		{
			get { return FCity; }
			set { FCity = value; }
		}
		public string StateOrProvince
		{
			get { return FStateOrProvince; }
			set { FStateOrProvince = value; }
		}
		public string PostalCode
		{
			get { return FPostalCode; }
			set { FPostalCode = value; }
		}
		public string CountryName
		{
			get { return FCountryName; }
			set { FCountryName = value; }
		}
		public override TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return TElXMLSignatureProductionPlaceV2.MetaClass.Instance;
		}

		public class MetaClass : TElXMLAdESElement.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			protected MetaClass() : base()
			{
			}
			public override System.Type ActualType()
			{
				return typeof(TElXMLSignatureProductionPlaceV2);
			}
			public object @new(short AVersion)
			{
				object result = new TElXMLSignatureProductionPlaceV2(AVersion);
				return result;
			}
			public object @new(short AVersion, string AName)
			{
				return new TElXMLSignatureProductionPlaceV2(AVersion, AName);
			}
			public override object @new(short AVersion, string AName, bool SupportedV141)
			{
				return new TElXMLSignatureProductionPlaceV2(AVersion, AName,  SupportedV141);
			}
		}
	}
}
