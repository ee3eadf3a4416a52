/*
 * Defines the WebDAV server error type and the CardDAV filter classes that turn text-match and
 * prop-filter XML elements into objects and back. TElCardDavPropFilter.LoadFromXML walks the
 * CardDAV children of a prop-filter element, creates a TElCardDavTextMatchFilter or
 * TElCardDavParamFilter for each, and lets that child load itself from its element. SaveToXML
 * reverses the walk: it creates the element by the child's type, appends it, then lets the child
 * fill it. A prop filter owns its sub-filters and frees them in Destroy. The load methods report
 * malformed input by returning false, except an unknown collation, which throws.
 */
using System;
using System.IO;

using SBXMLCore;

using SBUtils;

using SBCryptoProv;
using SBDigAlgs;
using SBDigCore;
using SBDSAConst;
using SBDSAMath;
using SBDSAPriv;
using SBDSAPub;

using SBRSABase;
using SBRSAConst;
using SBRSAPriv;
using SBRSAPub;

using SBECConst;
using SBECMath;
using SBECPriv;
using SBECPub;

using SBSymCrypto;
using SBCipher;

using SBConstants;
using SBLists;
using SBX509;
using SBX509Ext;
using SBCRL;
using SBPKCS7;
using SBPKCS12;
using SBCustomCertStorage;
using SBMemoryCertStorage;
using SBPEM;
using SBTrustManager;
using SBCertFilters;
using SBCertValidation;

using SBASN1Tree;
using SBASN1;
using SBPDFConst;
using SBPDFCore;
using SBPDFExtTypes;
using SBPDFSecurity;
using SBPDFOutput;
using SBPDFSecurityUtils;
using SBPDFSignatures;
using SBCMS;
using SBPDFStampers;

using SBSecureBlackbox;
using SBHTTPCommon;
using SBHTTPServer;
using SBWebSocketCommon;
using SBWebSocketServer;
using SBOAuthCommon;
using SBCustomOperation;
using SBWebDAVCommon;
using SBWebDAVServer;

using System;

namespace SBWebDAVCommon
{
	/// <summary>
	/// Empty subclass of the namespace's __Global that adds no members of its own.
	/// </summary>
	public class Unit : SBWebDAVCommon.__Global
	{
	}
	
	/// <summary>
	/// Server-side error type; each constructor passes its arguments unchanged to the base
	/// constructor with the same signature, so codes, supplementary codes, message formats and
	/// parameters behave exactly as in EElWebDAVError.
	/// </summary>
	public class EElWebDAVServerError : SBWebDAVCommon.EElWebDAVError
	{
		public EElWebDAVServerError(string AMessage) : base(AMessage)
		{
		}
		
		public EElWebDAVServerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
		
		public EElWebDAVServerError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElWebDAVServerError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElWebDAVServerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		public EElWebDAVServerError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElWebDAVServerError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElWebDAVServerError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElWebDAVServerError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElWebDAVServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElWebDAVServerError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElWebDAVServerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElWebDAVServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElWebDAVServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElWebDAVServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElWebDAVServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElWebDAVServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElWebDAVServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElWebDAVServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
	
	/// <summary>
	/// Holds one text-match condition: the text to compare, the comparison kind (contains, equals,
	/// starts-with, ends-with), the collation, and whether the result is negated.
	/// </summary>
	public class TElWebDAVTextMatchFilter : TElWebDAVFilter
	{
		public TElWebDAVTextMatchFilter(TElWebDAVFilter Parent) : base(Parent)
		{
			// An attribute missing from the XML leaves these values in place, so on a fresh object
			// a bare text-match element loads as a non-negated contains test with the element text
			// as value.
			FMatchType = TSBWebDAVFilterTextMatchType.wdfmContains;
			FNegateCondition = false;
			FValue = SBStrUtils.__Global.EmptyString;
			FNS = SBStrUtils.__Global.EmptyString;
		}

        /// <summary>
        /// Releases the two string fields before the base class tears down the rest.
        /// </summary>
        public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FValue);
			SBUtils.__Global.ReleaseString(ref FNS);
			base.Destroy();
		}

        public override bool LoadFromXML(TElXMLDOMElement Element)
		{
			TElXMLDOMAttr Attr = null;
			bool Result = false;

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNoDump)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVCommon", "SBWebDAVCommon", "TElWebDAVTextMatchFilter", "LoadFromXML", "Element: " + Element.InnerXML);
			
			Result = false;
			// Only the local name is checked, not the namespace, so a text-match element from any
			// namespace passes this test.
			if (!SBStrUtils.__Global.StringEquals(Element.LocalName, "text-match"))
				return Result;
			
			// Collation is optional, but an unrecognized value throws an EElWebDAVError rather
			// than returning false as the other attributes do.
			Attr = Element.GetAttributeNode("collation");
			if (Attr != null)
			{
				if (SBStrUtils.__Global.StringEquals(Attr.Value, "i;unicode-casemap"))
					FCollation = TSBWebDAVFilterTextMatchCollation.wdfcUnicode;
				else 
				if (SBStrUtils.__Global.StringEquals(Attr.Value, "i;ascii-casemap"))
					FCollation = TSBWebDAVFilterTextMatchCollation.wdfcAscii;
				else 
				if (SBStrUtils.__Global.StringEquals(Attr.Value, "i;octet"))
					FCollation = TSBWebDAVFilterTextMatchCollation.wdfcOctet;
				else 
					throw new SBWebDAVCommon.EElWebDAVError(178692, "Precondition error");
			}

			// Only yes or no are accepted; any other value makes the load return false, and a
			// collation already read above stays changed on the object.
			Attr = Element.GetAttributeNode("negate-condition");
			if (Attr != null)
			{
				if (SBStrUtils.__Global.StringEquals(Attr.Value, "yes"))
					FNegateCondition = true;
				else 
				if (SBStrUtils.__Global.StringEquals(Attr.Value, "no"))
					FNegateCondition = false;
				else 
					return Result;
			}

			// Maps the four match-type keywords to the enum; an unknown keyword returns false,
			// again leaving earlier fields changed.
			Attr = Element.GetAttributeNode("match-type");
			if (Attr != null)
			{
				if (SBStrUtils.__Global.StringEquals(Attr.Value, "contains"))
					FMatchType = TSBWebDAVFilterTextMatchType.wdfmContains;
				else 
				if (SBStrUtils.__Global.StringEquals(Attr.Value, "equals"))
					FMatchType = TSBWebDAVFilterTextMatchType.wdfmEquals;
				else 
				if (SBStrUtils.__Global.StringEquals(Attr.Value, "starts-with"))
					FMatchType = TSBWebDAVFilterTextMatchType.wdfmStartsWith;
				else 
				if (SBStrUtils.__Global.StringEquals(Attr.Value, "ends-with"))
					FMatchType = TSBWebDAVFilterTextMatchType.wdfmEndsWith;
				else 
					return Result;
			}

			// The whole text content becomes the match value, so an element with no text loads an
			// empty value.
			FValue = Element.TextContent;
			Result = true;
			return Result;
		}
		
		/// <summary>
		/// Writes collation and match-type every time, but negate-condition only when true, and the
		/// value as text content.
		/// </summary>
		public override void SaveToXML(TElXMLDOMElement Element)
		{
			string t = null;

			switch (FCollation)
			{
				default:
				{
					break;
				}

				case TSBWebDAVFilterTextMatchCollation.wdfcUnicode:
				{
					t = "i;unicode-casemap";
					break;
				}

				case TSBWebDAVFilterTextMatchCollation.wdfcAscii:
				{
					t = "i;ascii-casemap";
					break;
				}

				case TSBWebDAVFilterTextMatchCollation.wdfcOctet:
				{
					t = "i;octet";
					break;
				}
			}
			Element.SetAttribute("collation", t);
			SBUtils.__Global.ReleaseString(ref t);
			
			// Omitting the attribute when false still reads back as false on a freshly constructed
			// filter, because LoadFromXML only changes FNegateCondition when the attribute is
			// present.
			if (FNegateCondition)
				Element.SetAttribute("negate-condition", "yes");
			
			switch (FMatchType)
			{
				default:
				{
					break;
				}

				case TSBWebDAVFilterTextMatchType.wdfmContains:
				{
					t = "contains";
					break;
				}

				case TSBWebDAVFilterTextMatchType.wdfmEquals:
				{
					t = "equals";
					break;
				}

				case TSBWebDAVFilterTextMatchType.wdfmStartsWith:
				{
					t = "starts-with";
					break;
				}

				case TSBWebDAVFilterTextMatchType.wdfmEndsWith:
				{
					t = "ends-with";
					break;
				}
			}
			Element.SetAttribute("match-type", t);
			SBUtils.__Global.ReleaseString(ref t);

			// Text content replaces whatever children the element already had, so the caller
			// passes an empty text-match element.
			Element.TextContent = FValue;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNoDump)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVCommon", "SBWebDAVCommon", "TElWebDAVTextMatchFilter", "SaveToXML", "Element: " + Element.InnerXML);
		}
		
		public TSBWebDAVFilterTextMatchCollation Collation
		{
			get
			{
				return FCollation;
			}
			
			set
			{
				FCollation = value;
			}
		}
		
		public TSBWebDAVFilterTextMatchType MatchType
		{
			get
			{
				return FMatchType;
			}
			
			set
			{
				FMatchType = value;
			}
		}
		
		public bool NegateCondition
		{
			get
			{
				return FNegateCondition;
			}
			
			set
			{
				FNegateCondition = value;
			}
		}
		
		public string Value
		{
			get
			{
				return FValue;
			}
			
			set
			{
				FValue = value;
			}
		}

		/// <summary>
		/// Comparison collation; this class leaves it at the enum's default until a collation
		/// attribute or the setter changes it.
		/// </summary>
		protected internal TSBWebDAVFilterTextMatchCollation FCollation;
		protected internal TSBWebDAVFilterTextMatchType FMatchType;
		protected internal bool FNegateCondition;
		protected internal string FValue;
		/// <summary>
		/// Namespace URI string; empty in this class and set to the CardDAV namespace by
		/// TElCardDavTextMatchFilter.
		/// </summary>
		protected internal string FNS;
	}
	
	/// <summary>
	/// Text-match filter for CardDAV with unicode casemap as default collation and FNS set to the
	/// CardDAV namespace; loading and saving are inherited unchanged.
	/// </summary>
	public class TElCardDavTextMatchFilter : TElWebDAVTextMatchFilter
	{
		public TElCardDavTextMatchFilter(TElWebDAVFilter Parent) : base(Parent)
		{
			FCollation = TSBWebDAVFilterTextMatchCollation.wdfcUnicode;
			FNS = "urn:ietf:params:xml:ns:carddav";
		}
		
		public override void Destroy() 
		{
			base.Destroy();
		}
	}
	
	/// <summary>
	/// Filter on one named property: either it must be absent (IsNotDefined) or it carries
	/// sub-filters together with an anyof or allof test mode.
	/// </summary>
	public class TElCardDavPropFilter : TElWebDAVFilter
	{
		/// <summary>
		/// Returns null for an index outside 0..Count-1; with three sub-filters, index 3 or -1
		/// gives null instead of throwing.
		/// </summary>
		protected internal TElWebDAVFilter GetSubFilter(int Index)
		{
			TElWebDAVFilter Result = null;
			if (Index >= 0 && Index < FSubFilters.Count)
				Result = FSubFilters[Index] as TElWebDAVFilter;
			else
				Result = null;
			return Result;
		}

		protected internal int GetSubFilterCount()
		{
			int Result = 0;
			Result = FSubFilters.Count;
			return Result;
		}
		
		/// <summary>
		/// Anyof is the default, which is why SaveToXML writes a test attribute only for allof.
		/// </summary>
		public TElCardDavPropFilter(TElWebDAVFilter Parent) : base(Parent)
		{
			FTest = TSBWebDAVFilterTest.wdftAnyOf;
			FSubFilters = new SBLists.ArrayList();
			FIsNotDefined = false;
		}
		
		/// <summary>
		/// The prop filter owns every sub-filter in its list, including those added through
		/// AddSubFilter, and frees each before freeing the list.
		/// </summary>
		public override void Destroy() 
		{
			int i = 0;

			{
				// Loop idiom over 0..Count-1: with Count 3, stop starts at 2, becomes 3, and the
				// body runs for i 0, 1 and 2; with Count 0 the if skips the body entirely.
				int stop = FSubFilters.Count - 1;
				i = 0;
				if (i <= stop)
				{
					stop++;
					do
					{
						(FSubFilters[i] as TElWebDAVFilter).Free();
						i++;
					}
					while (i != stop);
				}
			}

			// FreeAndNil takes an object by reference, so the list goes through a temporary and
			// the result is copied back into the typed field.
			object FSubFilters1 = FSubFilters;
			SBUtils.__Global.FreeAndNil(ref FSubFilters1);
			FSubFilters = (SBLists.ArrayList)FSubFilters1;
			base.Destroy();
		}
		
		public override bool LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			SBXMLCore.TElXMLDOMAttr Attr = null;
			SBXMLCore.TElXMLDOMNode Ch = null;
			TElWebDAVFilter Flt = null;
			bool Result = false;

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNoDump)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVCommon", "SBWebDAVCommon", "TElCardDavPropFilter", "LoadFromXML", "Element: " + Element.InnerXML);
			
			Result = false;
			// Rejects any element whose local name is not prop-filter before touching the object.
			if (!SBStrUtils.__Global.StringEquals(Element.LocalName, "prop-filter"))
				return Result;
			
			// The name attribute is required; without it the load returns false with nothing else
			// read.
			Attr = Element.GetAttributeNode("name");
			if (Attr != null)
				FName = Attr.Value;
			else
				return Result;

			// The test attribute is optional and keeps the current mode when absent; any value
			// other than anyof or allof fails the load.
			Attr = Element.GetAttributeNode("test");
			if (Attr != null)
			{
				if (SBStrUtils.__Global.StringEquals(Attr.Value, "anyof"))
					FTest = TSBWebDAVFilterTest.wdftAnyOf;
				else 
				if (SBStrUtils.__Global.StringEquals(Attr.Value, "allof"))
					FTest = TSBWebDAVFilterTest.wdftAllOf;
				else 
					return Result;
			}

			// When is-not-defined is found, the children are not examined, so no sub-filters are
			// loaded for this element.
			if (SBXMLUtils.__Global.FindElementByName(Element, "is-not-defined", "urn:ietf:params:xml:ns:carddav") != null)
				FIsNotDefined = true;
			else
			{
				// Non-element children such as whitespace text are skipped; every element child
				// must be in the CardDAV namespace and be text-match or param-filter, or the load
				// returns false.
				for (Ch = Element.FirstChild; Ch != null; Ch = Ch.NextSibling)
				{
					if (Ch is SBXMLCore.TElXMLDOMElement)
					{
						if (SBStrUtils.__Global.StringEquals(Ch.NamespaceURI, "urn:ietf:params:xml:ns:carddav"))
						{
							if (SBStrUtils.__Global.StringEquals(Ch.LocalName, "text-match"))
								Flt = new TElCardDavTextMatchFilter(this);
							else if (SBStrUtils.__Global.StringEquals(Ch.LocalName, "param-filter"))
								Flt = new TElCardDavParamFilter(this);
							else
								return Result;
							
							// A child that fails to load is freed here, but children loaded before
							// it stay in FSubFilters and are freed later by Destroy.
							if (!Flt.LoadFromXML(Ch as SBXMLCore.TElXMLDOMElement))
							{
								object TempObj = Flt;
								SBUtils.__Global.FreeAndNil(ref TempObj);
								Flt = (TElWebDAVFilter)TempObj;
								return Result;
							}
							
							FSubFilters.Add(Flt);
						}
						else
							return Result;
					}
				}
			}
			
			Result = true;
			return Result;
		}
		
		/// <summary>
		/// Writes name, the test mode when not the default, then either an is-not-defined marker or
		/// one child element per sub-filter in list order.
		/// </summary>
		public override void SaveToXML(SBXMLCore.TElXMLDOMElement Element)
		{
			int i = 0;
			SBXMLCore.TElXMLDOMDocument Doc = null;
			SBXMLCore.TElXMLDOMElement El = null;
			TElWebDAVFilter i1 = null;

			Element.SetAttribute("name", FName);
			if (FTest == TSBWebDAVFilterTest.wdftAllOf)
				Element.SetAttribute("test", "allof");

			if (FIsNotDefined)
			{
				Doc = Element.OwnerDocument;
				Element.AppendChild(Doc.CreateElementNS("urn:ietf:params:xml:ns:carddav", "is-not-defined"));
			}
			else
			{
				{
					int stop = FSubFilters.Count - 1;
					i = 0;
					if (i <= stop)
					{
						stop++;
						do
						{
							Doc = Element.OwnerDocument;
							// Checks the text-match type first; TElCardDavTextMatchFilter derives
							// from TElWebDAVTextMatchFilter and so gets a text-match element, and
							// any sub-filter of another type throws.
							if ((FSubFilters[i] as TElWebDAVFilter) is TElWebDAVTextMatchFilter)
								El = Doc.CreateElementNS("urn:ietf:params:xml:ns:carddav", "text-match");
							else 
							if ((FSubFilters[i] as TElWebDAVFilter) is TElCardDavParamFilter)
								El = Doc.CreateElementNS("urn:ietf:params:xml:ns:carddav", "param-filter");
							else 
								throw new System.Exception("Internal error");
							
							// The new element is attached before the sub-filter writes its
							// attributes and content into it.
							Element.AppendChild(El);
							i1 = FSubFilters[i] as TElWebDAVFilter;
							i1.SaveToXML(El);
							i++;
						}
						while (i != stop);
					}
				}
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNoDump)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVCommon", "SBWebDAVCommon", "TElCardDavPropFilter", "SaveToXML", "Element: " + Element.InnerXML);
		}
		
		/// <summary>
		/// Returns the list index of the added filter; the prop filter takes ownership and frees it
		/// in Destroy.
		/// </summary>
		public int AddSubFilter(TElWebDAVFilter Filter)
		{
			int Result = 0;
			Result = FSubFilters.Add(Filter);
			return Result;
		}

		/// <summary>
		/// Out-of-range indexes are ignored; a removed filter is not freed here, so it is no longer
		/// released by Destroy.
		/// </summary>
		public void RemoveSubFilter(int Index)
		{
			if (Index >= 0 && Index < FSubFilters.Count)
				FSubFilters.RemoveAt(Index);
		}

		public TSBWebDAVFilterTest Test
		{
			get
			{
				return FTest;
			}
			
			set
			{
				FTest = value;
			}
		}

		public bool IsNotDefined
		{
			get
			{
				return FIsNotDefined;
			}
			
			set
			{
				FIsNotDefined = value;
			}
		}
		
		public int SubFilterCount
		{
			get
			{
				TElCardDavPropFilter Self = this;
				return Self.GetSubFilterCount();
			}
		}

        /// <summary>
        /// Read-only indexer exposed under the name SubFilters; like GetSubFilter it yields null
        /// outside the valid range.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("SubFilters")]
		public TElWebDAVFilter this[int Index]
		{
			get
			{
				TElCardDavPropFilter Self = this;
				return Self.GetSubFilter(Index);
			}
		}

		protected internal TSBWebDAVFilterTest FTest;
		protected internal SBLists.ArrayList FSubFilters;
		protected internal bool FIsNotDefined;
	}
}
