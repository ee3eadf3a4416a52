/*
 * Provides shared SAML helpers and classes that turn SAML Attribute and AttributeValue XML into
 * objects and back. The static class keeps a lazily built, process-wide namespace map with the
 * saml, samlp, md and ds prefixes. AppendPrefix and CreateElementNS use that map so that new
 * elements get the registered prefix. The class also holds stream readers, boolean text
 * conversion, random IDs and time helpers. TElSAMLAttributeElement reads Name, NameFormat and
 * FriendlyName, clones any other attributes and builds one value object per saml:AttributeValue
 * child. Every LoadFromXML here calls the virtual Clear first, so loading again drops the earlier
 * content.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using SBXMLCore;
using SBXMLUtils;
using SBUtils;
using SBStrUtils;
using SBRandom;
using SBLists;
using SBDumper;
using SBBaseClasses;
namespace SBXMLSAMLCore
{
	#region Global Constants
	/// <summary>
	/// Static helpers and constants shared by the SAML element classes; the namespace map and
	/// TimeZoneOffset fields are global state read by every caller.
	/// </summary>
	public class __Global
	{
		/// <summary>
		/// SAML bindings, as bit values so that sets of bindings can be kept in one number; the
		/// service provider compares them as 8 (redirect), 16 (POST) and 32 (artifact).
		/// </summary>
		public const short csbtNone = 0;
		public const short csbtSOAP = 2;
		public const short csbtPAOS = 4;
		public const short csbtRedirect = 8;
		public const short csbtPOST = 16;
		public const short csbtArtifact = 32;

		/// <summary>
		/// Aliases of enum members, so callers can write the bare member name without the enum
		/// type.
		/// </summary>
		public const TSBSAMLXMLSignatureValidity ssvValid = TSBSAMLXMLSignatureValidity.ssvValid;
			public const TSBSAMLXMLSignatureValidity ssvUnknown = TSBSAMLXMLSignatureValidity.ssvUnknown;
			public const TSBSAMLXMLSignatureValidity ssvCorrupted = TSBSAMLXMLSignatureValidity.ssvCorrupted;
			public const TSBSAMLXMLSignatureValidity ssvSignerNotFound = TSBSAMLXMLSignatureValidity.ssvSignerNotFound;
			public const TSBSAMLXMLSignatureValidity ssvFailure = TSBSAMLXMLSignatureValidity.ssvFailure;
			public const TSBSAMLXMLSignatureValidity ssvReferenceCorrupted = TSBSAMLXMLSignatureValidity.ssvReferenceCorrupted;
			public const TSBSAMLAuthnContextChoice sacV1 = TSBSAMLAuthnContextChoice.sacV1;
			public const TSBSAMLAuthnContextChoice sacV2 = TSBSAMLAuthnContextChoice.sacV2;
			public const TSBSAMLDecision sadnPermit = TSBSAMLDecision.sadnPermit;
			public const TSBSAMLDecision sadnDeny = TSBSAMLDecision.sadnDeny;
			public const TSBSAMLDecision sadnIndeterminate = TSBSAMLDecision.sadnIndeterminate;
			/// <summary>
			/// Chunk size in bytes (100 KiB) for each Read call in the three stream readers.
			/// </summary>
			public const int BUF_SZ = 102400;
			/// <summary>
			/// Values for TimeZoneOffset: 0 selects UTC, -1 selects local time in CurrentDateTime.
			/// </summary>
			public const int SB_SAML_TIMEZONE_UTC = 0x0;
			public const int SB_SAML_TIMEZONE_LOCAL = -1;
			public const string SAMLVersion = "2.0";
			public const string xmlSAMLAssertionNamespace = "urn:oasis:names:tc:SAML:2.0:assertion";
			public const string xmlSAMLProtocolNamespace = "urn:oasis:names:tc:SAML:2.0:protocol";
			public const string xmlSAMLMetadataNamespace = "urn:oasis:names:tc:SAML:2.0:metadata";
			public const string xmlSAMLProtocolNamespace11 = "urn:oasis:names:tc:SAML:1.1:protocol";
			public const string xmlSAMLMetadataNamespace11 = "urn:oasis:names:tc:SAML:1.1:metadata";
			public const string xmlSAMLProtocolNamespace10 = "urn:oasis:names:tc:SAML:1.0:protocol";
			public const string xmlSAMLAssertionNamespace10 = "urn:oasis:names:tc:SAML:1.0:assertion";
			public const string xmlSAMLMDPrefix = "md";
			public const string xmlSAMLNameIDFormatUnspecified = "urn:oasis:names:tc:SAML:1.1:nameid-format:unspecified";
			public const string xmlSAMLNameIDFormatEmailAddress11 = "urn:oasis:names:tc:SAML:1.1:nameid-format:emailAddress";
			public const string xmlSAMLNameIDFormatEmailAddress = "urn:oasis:names:tc:SAML:2.0:nameid-format:email";
			public const string xmlSAMLNameIDFormatX509SubjectName = "urn:oasis:names:tc:SAML:1.1:nameid-format:X509SubjectName";
			public const string xmlSAMLNameIDFormatWindowsDomainQualifiedName = "urn:oasis:names:tc:SAML:1.1:nameid-format:WindowsDomainQualifiedName";
			public const string xmlSAMLNameIDFormatKerberos = "urn:oasis:names:tc:SAML:2.0:nameid-format:kerberos";
			public const string xmlSAMLNameIDFormatEntity = "urn:oasis:names:tc:SAML:2.0:nameid-format:entity";
			public const string xmlSAMLNameIDFormatPersistent = "urn:oasis:names:tc:SAML:2.0:nameid-format:persistent";
			public const string xmlSAMLNameIDFormatTransient = "urn:oasis:names:tc:SAML:2.0:nameid-format:transient";
			public const string xmlSAMLKeyInfoConfirmationDataType = "saml:KeyInfoConfirmationDataType";
			public const string xmlSAMLPrefix = "saml";
			public const string xmlSAMLProtocolPrefix = "samlp";
			/// <summary>
			/// Message texts for EElSAMLError; SDecryptionError has a {0} placeholder that must be
			/// filled by formatting before use.
			/// </summary>
			public const string SNotImplemented = "Not implemented";
			public const string SMissingAttribute = "Missing required attribute";
			public const string SMissingElement = "Missing required element";
			public const string SInvalidAttributeValue = "Invalid attribute value";
			public const string SEncryptionError = "Encryption error";
			public const string SDecryptionError = "Decryption error {0}";
			public const string SInvalidTypeCast = "Invalid type cast";
			public const string SInvalidSignature = "Element signature is invalid";
			public const string SInvalidSignatureRefs = "Element signature references validation failed";
			public const string SInvalidSignatureCert = "Element signature certificate validation failed";
			public const string SPermit = "Permit";
			public const string SDeny = "Deny";
			public const string SIndeterminate = "Indeterminate";
			/// <summary>
			/// XMLStrToBool and BoolToXMLStr use the string forms; the char forms match the literal
			/// "1" and "0" that XMLStrToBool also accepts.
			/// </summary>
			public const string STrue1 = "true";
			public const char STrue2 = '1';
			public const string SFalse1 = "false";
			public const char SFalse2 = '0';

		/// <summary>
		/// Shared namespace map; it stays null until GetSAMLNSMap or Initialize builds it, and
		/// SetSAMLNSMap can replace it.
		/// </summary>
		public static TElXMLNamespaceMap G_SamlNSMap;
		public static TElXMLNamespaceMap GetSAMLNSMap() 
		{
			// Builds the map on first use, so callers need not call Initialize first; setting it
			// to null through SetSAMLNSMap makes the next call build it again.
			if ( G_SamlNSMap == null )
				InternalInitialize();
			TElXMLNamespaceMap result = G_SamlNSMap;
			return result;
		}
		
		
		/// <summary>
		/// The new map is used by every later AppendPrefix and CreateElementNS call in the process;
		/// no lock is taken here.
		/// </summary>
		public static void SetSAMLNSMap(TElXMLNamespaceMap Value) 
		{
			G_SamlNSMap = Value;
		}
		
		
		/// <summary>
		/// 0 means UTC and -1 means local time. CurrentDateTime returns local time only for exactly
		/// -1. DateTimeToString passes a positive value on as the offset argument and formats any
		/// value of 0 or below without one.
		/// </summary>
		public static int TimeZoneOffset = 0x0;
		/// <summary>
		/// Set only by Initialize; GetSAMLNSMap can build the map without setting it.
		/// </summary>
		internal static bool Inited = false;
		/// <summary>
		/// With the default map, the assertion namespace and "Attribute" give "saml:Attribute". A
		/// URI with no registered prefix, or with an empty one, gives the bare "Attribute".
		/// </summary>
		internal static string AppendPrefix(string URI, string Name)
		{
			string prefix = GetSAMLNSMap().FindPrefix(URI);
			string result;
			if ((((prefix) != null)?((prefix).Length):(0)) > 0)
				result = prefix + ":" + Name;
			else
				result = Name;
			SBUtils.__Global.ReleaseString(ref prefix);
			return result;
		}

		public static TElXMLDOMElement CreateElementNS(TElXMLDOMDocument Document, string URI, string Name)
		{
			// The element is always created in the given namespace; only its qualified name
			// depends on whether a prefix is found.
			TElXMLDOMElement result = Document.CreateElementNS(URI, AppendPrefix(URI, Name));
			return result;
		}

		/// <summary>
		/// <para>This function reads a string form the specified stream.</para>
		/// </summary>
		/// <param name="Input">
		/// <para>The stream to read the string from.</para>
		/// </param>
		/// <returns>
		/// <para>The string read from the stream.</para>
		/// </returns>
		public static string StreamToStr(Stream Input)
		{
			byte[] Buff = null;
			int Written;
			string result = "";
			SBUtils.__Global.SetLength(ref Buff, BUF_SZ);
			// Reads until Read returns 0 (end of stream), converting each chunk with StringOfBytes
			// and appending it to the result.
			do 
			{
				Written = Input.Read(Buff, 0, (Buff != null)?(Buff.Length):(0));
				if (Written > 0)
					result += SBUtils.__Global.StringOfBytes(Buff, 0, Written);
			}
			while (!(Written == 0));
			SBUtils.__Global.ReleaseArray(ref Buff);
			return result;
		}

		
		/// <summary>
		/// Reads the whole stream and decodes it chunk by chunk from UTF-8, appending each decoded
		/// chunk.
		/// </summary>
		public static string StreamToStrUTF8(Stream Input)
		{
			byte[] Buff = null;
			byte[] B = default(byte[]);
			int Written;
			string result = "";
			SBUtils.__Global.SetLength(ref Buff, BUF_SZ);
			do 
			{
				Written = Input.Read(Buff, 0, (Buff != null)?(Buff.Length):(0));
				if (Written > 0)
				{
					// UTF8ToStr takes a whole array, so a short read is copied to its exact size
					// first. For example, 500 bytes read are copied out so that stale bytes left
					// in Buff from a larger earlier read are not decoded.
					if (Written < ((Buff != null)?(Buff.Length):(0)))
					{
						B = SBStrUtils.__Global.SBCopy(Buff, 0, Written);
						result += SBStrUtils.__Global.UTF8ToStr(B);
						SBUtils.__Global.ReleaseArray(ref B);
					}
					else
						result += SBStrUtils.__Global.UTF8ToStr(Buff);
				}
			}
			while (!(Written == 0));
			SBUtils.__Global.ReleaseArray(ref Buff);
			return result;
		}
		
		
		/// <summary>
		/// Returns the whole stream as one array, grown by each chunk. For example, reads of 102400
		/// and 3000 bytes give a 105400-byte array; an empty stream gives a zero-length array
		/// rather than null.
		/// </summary>
		public static byte[] StreamToArray(Stream Input)
		{
			byte[] Buff = null;
			byte[] B = default(byte[]);
			int Written, Total;
			SBUtils.__Global.SetLength(ref B, 0);
			SBUtils.__Global.SetLength(ref Buff, BUF_SZ);
			do 
			{
				Written = Input.Read(Buff, 0, (Buff != null)?(Buff.Length):(0));
				if (Written > 0)
				{
					Total = (B != null)?(B.Length):(0);
					SBUtils.__Global.SetLength(ref B, Total + Written);
					SBUtils.__Global.SBMove(Buff, 0, B, Total, Written);
				}
			}
			while (!(Written == 0));
			SBUtils.__Global.ReleaseArray(ref Buff);
			return B;
		}

		public static TElXMLDOMElement SamlFindChildElement(TElXMLDOMElement Element, string Name, string NamespaceURI)
		{
			TElXMLDOMElement result = SBXMLUtils.__Global.FindChildElement(Element, Name, NamespaceURI, "");
			return result;
		}

		/// <summary>
		/// The list owns its items: each one is freed, then the list is emptied but kept. A null
		/// list is ignored.
		/// </summary>
		public static void FreeList(ArrayList List)
		{
			if (List == null)
				return;
			object O;
			for (int stop = List.Count - 1, i = 0x0; i <= stop; ++i)
			{
				O = List[i];
				object tmpfree0 = O;
				SBUtils.__Global.FreeAndNil(ref tmpfree0);
				O = tmpfree0;
			}
			List.Clear();
		}

		/// <summary>
		/// The match is exact and case-sensitive: only "true", "1", "false" and "0" are accepted.
		/// "True", padded text and null all throw EElSAMLError with SInvalidAttributeValue.
		/// </summary>
		public static bool XMLStrToBool(string S)
		{
			bool result;
			if ((S == STrue1)||(S == "1"))
				result = true;
			else if ((S == SFalse1)||(S == "0"))
				result = false;
			else
				throw new EElSAMLError(SInvalidAttributeValue);
			return result;
		}
		
		
		public static string BoolToXMLStr(bool B)
		{
			string result;
			if (B)
				result = STrue1;
			else
				result = SFalse1;
			return result;
		}

		/// <summary>
		/// Len is the number of random bytes, not the length of the result. The fixed "Id-" prefix
		/// makes the ID start with a letter, as XML ID values require.
		/// </summary>
		public static string GenerateID(int Len)
		{
			string result = "Id-" + RandomString(Len);
			return result;
		}

		public static string GenerateID()
		{
			string result = "Id-" + RandomString();
			return result;
		}

		/// <summary>
		/// Fills Len bytes from SBRndGenerate and converts them with BinaryToString; the result's
		/// length depends on that conversion.
		/// </summary>
		public static string RandomString(int Len)
		{
			byte[] IDBytes = null;
			SBUtils.__Global.SetLength(ref IDBytes, Len);
			SBRandom.__Global.SBRndGenerate(ref IDBytes, Len);
			string result = SBUtils.__Global.BinaryToString(IDBytes, 0, Len);
			SBUtils.__Global.ReleaseArray(ref IDBytes);
			return result;
		}
		
		
		/// <summary>
		/// Same as RandomString(Len) with a fixed 16 random bytes.
		/// </summary>
		public static string RandomString()
		{
			byte[] IDBytes = null;
			SBUtils.__Global.SetLength(ref IDBytes, 16);
			SBRandom.__Global.SBRndGenerate(ref IDBytes, 16);
			string result = SBUtils.__Global.BinaryToString(IDBytes, 0, 16);
			SBUtils.__Global.ReleaseArray(ref IDBytes);
			return result;
		}

		/// <summary>
		/// DT is formatted as given, with seconds. The offset overload is used only when
		/// TimeZoneOffset is positive, so both UTC (0) and local (-1) use the plain form.
		/// </summary>
		public static string DateTimeToString(DateTime DT)
		{
			string result;
			if (TimeZoneOffset <= 0x0)
				result = SBXMLUtils.__Global.DateTimeToXMLString(DT, TSBXMLDateTimeFormat.xdfDateTimeWithSeconds);
			else
				result = SBXMLUtils.__Global.DateTimeToXMLString(DT, TSBXMLDateTimeFormat.xdfDateTimeWithSeconds, TimeZoneOffset);
			return result;
		}
		
		
		/// <summary>
		/// Any TimeZoneOffset other than -1, including positive offsets, returns UTC now.
		/// </summary>
		public static DateTime CurrentDateTime()
		{
			DateTime result;
			if (TimeZoneOffset == SB_SAML_TIMEZONE_LOCAL)
				result = SBUtils.__Global.DateTimeNow();
			else
				result = SBUtils.__Global.DateTimeUtcNow();
			return result;
		}

		/// <summary>
		/// Guarded by Inited, but InternalInitialize checks the map itself, so it is harmless if
		/// GetSAMLNSMap has already built it.
		/// </summary>
		public static void Initialize()
		{
			if ( !Inited )
			{
				InternalInitialize();
				Inited = true;
			}
				
		}
		
		internal static void InternalInitialize()
		{
			// Double-checked locking: the outer check avoids taking the global lock once the map
			// exists. The inner check stops a second thread that waited on the lock from building
			// a second map.
			if ( G_SamlNSMap == null )
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if ( G_SamlNSMap == null )
					{
						G_SamlNSMap = new TElXMLNamespaceMap();
						SBUtils.__Global.RegisterGlobalObject(G_SamlNSMap);
						G_SamlNSMap.AddNamespace(xmlSAMLPrefix, xmlSAMLAssertionNamespace);
						G_SamlNSMap.AddNamespace(xmlSAMLProtocolPrefix, xmlSAMLProtocolNamespace);
						G_SamlNSMap.AddNamespace(xmlSAMLMDPrefix, xmlSAMLMetadataNamespace);
						G_SamlNSMap.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
		}

		internal static void InternalFinalize()
		{
		}

	}
	#endregion

	#region External Classes

	/// <summary>
	/// Object form of a saml:Attribute element. It owns its value objects and extra attributes, and
	/// frees them on Clear and Destroy.
	/// </summary>
	public class TElSAMLAttributeElement : TElSAMLAttributeType
	{
		protected ArrayList FValues;
		protected string FName;
		protected string FNameFormat;
		protected string FFriendlyName;
		protected ArrayList FArbitraryAttributes;
		/// <summary>
		/// An out-of-range index returns null instead of throwing.
		/// </summary>
		protected TElXMLDOMAttr GetArbitraryAttribute(int Index)
		{
			TElXMLDOMAttr result;
			if ((Index >= 0x0)&&(Index < FArbitraryAttributes.Count))
				result = FArbitraryAttributes[Index] as TElXMLDOMAttr;
			else
				result = null;
			return result;
		}

		protected int  GetArbitraryAttributeCount()
		{
			int result = FArbitraryAttributes.Count;
			return result;
		}

		protected TElSAMLAttributeValue GetValue(int Index)
		{
			TElSAMLAttributeValue result;
			if ((Index >= 0x0)&&(Index < FValues.Count))
				result = FValues[Index] as TElSAMLAttributeValue;
			else
				result = null;
			return result;
		}

		protected int  GetValueCount()
		{
			int result = FValues.Count;
			return result;
		}

		/// <summary>
		/// Frees the items and empties the lists but keeps the list objects, so the element can be
		/// reloaded after Clear; Destroy frees the lists afterwards.
		/// </summary>
		private void Cleanup()
		{
			__Global.FreeList(FArbitraryAttributes);
			__Global.FreeList(FValues);
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseString(ref FNameFormat);
			SBUtils.__Global.ReleaseString(ref FFriendlyName);
		}

		public TElSAMLAttributeElement(): base()
		{
			FValues = new ArrayList();
			FArbitraryAttributes = new ArrayList();
		}

		public override void Destroy()
		{
			
			Cleanup();
			object tmpfree0 = FValues;
			SBUtils.__Global.FreeAndNil(ref tmpfree0);
			FValues = (ArrayList)tmpfree0;
			tmpfree0 = FArbitraryAttributes;
			SBUtils.__Global.FreeAndNil(ref tmpfree0);
			FArbitraryAttributes = (ArrayList)tmpfree0;
			base.Destroy();
		}

		public override void Clear()
		{
			Cleanup();
			base.Clear();
		}

		/// <summary>
		/// Only the element's local name is checked, not its namespace.
		/// </summary>
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && Element != null)
				 SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAttributeElement", "LoadFromXML", (((("Element: ") + ( (Element.InnerXML) )))));
			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");
			if (Element.LocalName != "Attribute")
				throw new EElSAMLError(725009, "Invalid XML element.");
			// Clear is virtual, so in TElSAMLEncryptedAttributeElement this call also frees the
			// encrypted element; Decrypt works around that.
			Clear();
			FXMLElement = Element;
			// Name is required. When it is missing, the exception comes after Clear, so the object
			// is left empty except for FXMLElement.
			TElXMLDOMNode nd = Element.Attributes.GetNamedItem("Name");
			if (nd != null)
				FName = (nd as TElXMLDOMAttr).Value;
			else
				throw new EElSAMLError(__Global.SMissingAttribute);
			nd = Element.Attributes.GetNamedItem("NameFormat");
			if (nd != null)
				FNameFormat = (nd as TElXMLDOMAttr).Value;
			nd = Element.Attributes.GetNamedItem("FriendlyName");
			if (nd != null)
				FFriendlyName = (nd as TElXMLDOMAttr).Value;
			for (int stop = Element.Attributes.Count - 1, i = 0x0; i <= stop; ++i)
			{
				// Extra attributes are cloned, so they stay valid apart from the source element.
				// The unprefixed Name, NameFormat and FriendlyName are held in their own fields
				// and are not kept here.
				if ((Element.Attributes[i].NamespaceURI != __Global.xmlSAMLAssertionNamespace) &&
					(Element.Attributes[i].NodeName != "Name") &&
					(Element.Attributes[i].NodeName != "NameFormat") &&
					(Element.Attributes[i].NodeName != "FriendlyName"))
					FArbitraryAttributes.Add(Element.Attributes[i].CloneNode(true));
			}
			// A local map binds the "saml" prefix for the XPath query, so the query does not
			// depend on the prefixes used in the source document.
			TElXMLNodeSet nodeSet = null;
			TElXMLNamespaceMap nsMap = new TElXMLNamespaceMap();
			try
			{
				nsMap.AddNamespace(__Global.xmlSAMLPrefix, __Global.xmlSAMLAssertionNamespace);
				nodeSet = Element.SelectNodes("saml:AttributeValue", nsMap);
				if (nodeSet != null)
				{
					TElSAMLAttributeValue value;
					for (int stop = nodeSet.Count - 1, i = 0x0; i <= stop; ++i)
					{
						value = new TElSAMLAttributeValue();
						// A selected node that is not an AttributeValue element throws here;
						// values added before it stay in FValues.
						value.LoadFromXML(nodeSet[i] as TElXMLDOMElement);
						FValues.Add(value);
					}
				}
			}
			finally
			{
				// The node set and map are freed on every path, including when a value fails to
				// load.
				object tmpfree0 = nodeSet;
				SBUtils.__Global.FreeAndNil(ref tmpfree0);
				nodeSet = (TElXMLNodeSet)tmpfree0;
				tmpfree0 = nsMap;
				SBUtils.__Global.FreeAndNil(ref tmpfree0);
				nsMap = (TElXMLNamespaceMap)tmpfree0;
			}
		}

		/// <summary>
		/// Builds a new Attribute element in Document from the fields rather than reusing the
		/// loaded XML. Values are appended in list order.
		/// </summary>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && Document != null)
				 SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAttributeElement", "SaveToXML", (((("Document: ") + ( (Document.InnerXML) )))));
			TElXMLDOMElement result = __Global.CreateElementNS(Document, __Global.xmlSAMLAssertionNamespace, "Attribute");
			result.SetAttribute("Name", FName);
			if (FNameFormat != SBStrUtils.__Global.EmptyString)
				result.SetAttribute("NameFormat", FNameFormat);
			if (FFriendlyName != SBStrUtils.__Global.EmptyString)
				result.SetAttribute("FriendlyName", FFriendlyName);
			for (int stop = FArbitraryAttributes.Count - 1, i = 0x0; i <= stop; ++i)
			{
				TElXMLDOMAttr attr = FArbitraryAttributes[i] as TElXMLDOMAttr;
				// Extra attributes are written again under their qualified NodeName; any in the
				// assertion namespace are skipped.
				if (attr.NamespaceURI != __Global.xmlSAMLAssertionNamespace)
					result.SetAttributeNS(attr.NamespaceURI, attr.NodeName, attr.NodeValue);
			}
			TElXMLDOMElement subnode;
			for (int stop = FValues.Count - 1, i = 0x0; i <= stop; ++i)
			{
				subnode = (FValues[i] as TElSAMLAttributeValue).SaveToXML(Document, Formatter);
				result.AppendChild(subnode);
			}
			if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && result != null)
				 SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAttributeElement", "SaveToXML", (((("Result: ") + ( (result.InnerXML) )))));
			return result;
		}
		
		
		/// <summary>
		/// The list takes ownership: the attribute is freed by Clear or Destroy. The return value
		/// is its index.
		/// </summary>
		public int AddArbitraryAttribute(TElXMLDOMAttr Attr)
		{
			int result = FArbitraryAttributes.Add(Attr);
			return result;
		}
		
		
		/// <summary>
		/// An out-of-range index is ignored; the removed attribute is not freed here.
		/// </summary>
		public void RemoveArbitraryAttribute(int Index)
		{
			if ((Index >= 0x0)&&(Index < FArbitraryAttributes.Count))
			{
				FArbitraryAttributes.RemoveAt(Index);
			}
		}

		/// <summary>
		/// Appends an empty value and returns its index (0 on the first call), which the Values
		/// indexer uses to fill it in.
		/// </summary>
		public int AddValue()
		{
			int result = FValues.Add(new TElSAMLAttributeValue());
			return result;
		}

		/// <summary>
		/// An out-of-range index is ignored; the removed value object is not freed here.
		/// </summary>
		public void RemoveValue(int Index)
		{
			if ((Index >= 0x0)&&(Index < FValues.Count))
			{
				FValues.RemoveAt(Index);
			}
		}

		public string Name
		{
			get { return FName; }
			set { FName = value; }
		}

		public string NameFormat
		{
			get { return FNameFormat; }
			set { FNameFormat = value; }
		}

		public string FriendlyName
		{
			get { return FFriendlyName; }
			set { FFriendlyName = value; }
		}

		/// <summary>
		/// Read-only indexer exposed as Values; an out-of-range index gives null.
		/// </summary>
		[IndexerName("Values")]
		public TElSAMLAttributeValue this[int Index]
		{
			get
			{
				return GetValue(Index);
			}
		}

		public int ValueCount
		{
			get
			{
				return GetValueCount();
			}
		}
		
		public TElXMLDOMAttr get_ArbitraryAttributes(int Index)
		{
			return GetArbitraryAttribute(Index);
		}

		public int ArbitraryAttributeCount
		{
			get
			{
				return GetArbitraryAttributeCount();
			}
		}
	}

	/// <summary>
	/// Adds nothing to TElSAMLElement; TElSAMLAttributeElement derives from it.
	/// </summary>
	public class TElSAMLAttributeType : TElSAMLElement
	{
		public TElSAMLAttributeType(): base()
		{
		}

	}

	/// <summary>
	/// Contract for protecting an element and undoing it. Unprotect reports success as a bool and
	/// returns the result through Output. TElSAMLElement frees its handler on Destroy only when
	/// OwnHandler is true.
	/// </summary>
	public abstract class TElSAMLSecurityHandler : TSBDisposableBase
	{
		public abstract TElXMLDOMElement Protect(TElXMLDOMDocument Document, TElXMLDOMElement Node);
		public abstract bool Unprotect(TElXMLDOMDocument Document, TElXMLDOMElement Input, out TElXMLDOMElement Output);
		public abstract object Clone();
	}

	/// <summary>
	/// Holds one AttributeValue as raw inner XML, so child markup is kept as text and written back
	/// unchanged through InnerXML.
	/// </summary>
	public class TElSAMLAttributeValue : TElSAMLElement
	{
		protected string FValue;
		protected string FContentType;
		private void Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref FValue);
			SBUtils.__Global.ReleaseString(ref FContentType);
		}

		public TElSAMLAttributeValue(): base()
		{
		}

		public override void Destroy()
		{
			
			Cleanup();
			base.Destroy();
		}

		public override void Clear()
		{
			Cleanup();
			base.Clear();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && Element != null)
				 SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAttributeValue", "LoadFromXML", (((("Element: ") + ( (Element.InnerXML) )))));
			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");
			if (Element.LocalName != "AttributeValue")
				throw new EElSAMLError(725009, "Invalid XML element.");
			Clear();
			FXMLElement = Element;
			FValue = Element.InnerXML;
			// The type attribute is read from the XMLSchema namespace first, then from
			// XMLSchema-instance. SaveToXML always writes it back as xsi:type, whichever namespace
			// it came from.
			FContentType = Element.GetAttributeNS("http://www.w3.org/2001/XMLSchema", "type");
			if (SBStrUtils.__Global.StringIsEmpty(FContentType))
				FContentType = Element.GetAttributeNS("http://www.w3.org/2001/XMLSchema-instance", "type");
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && Document != null)
				 SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAttributeValue", "SaveToXML", (((("Document: ") + ( (Document.InnerXML) )))));
			TElXMLDOMElement result = __Global.CreateElementNS(Document, __Global.xmlSAMLAssertionNamespace, "AttributeValue");
			result.InnerXML = FValue;
			// A null or empty ContentType writes no type attribute.
			if ((((FContentType) != null)?((FContentType).Length):(0)) > 0)
				result.SetAttributeNS("http://www.w3.org/2001/XMLSchema-instance", "xsi:type", FContentType);
			if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && result != null)
				 SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAttributeValue", "SaveToXML", (((("Result: ") + ( (result.InnerXML) )))));
			return result;
		}

		public string Value
		{
			get { return FValue; }
			set { FValue = value; }
		}

		public string ContentType
		{
			get { return FContentType; }
			set { FContentType = value; }
		}
	}

	/// <summary>
	/// Base for SAML elements. It keeps the loaded DOM element, a user Tag and an optional security
	/// handler.
	/// </summary>
	public class TElSAMLElement : TElXMLCustomElement
	{
		protected object FTag;
		protected TElSAMLSecurityHandler FHandler;
		/// <summary>
		/// When true, Destroy frees FHandler; when false, the handler is left to whoever created
		/// it.
		/// </summary>
		protected bool FOwnHandler;
		protected string GetTextValue()
		{
			string result;
			if (FXMLElement != null)
				result = FXMLElement.InnerXML;
			else
				result = SBStrUtils.__Global.EmptyString;
			return result;
		}

		/// <summary>
		/// Requires a loaded element: FXMLElement must be non-null.
		/// </summary>
		protected void SetTextValue(string Value)
		{
			FXMLElement.InnerXML = Value;
		}

		public TElSAMLElement(): base()
		{
			FHandler = null;
			FOwnHandler = false;
		}

		public override void Destroy()
		{
			if ((FOwnHandler)&&(FHandler != null))
			{
				object tmpfree0 = FHandler;
				SBUtils.__Global.FreeAndNil(ref tmpfree0);
				FHandler = (TElSAMLSecurityHandler)tmpfree0;
			}
			base.Destroy();
		}

		/// <summary>
		/// Shares references rather than copying: both objects then point to the same handler and
		/// DOM element. FOwnHandler keeps its own value on this object.
		/// </summary>
		public virtual void Assign(TElSAMLElement Other)
		{
			FHandler = Other.FHandler;
			FXMLElement = Other.XMLElement;
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && Element != null)
				 SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLElement", "LoadFromXML", (((("Element: ") + ( (Element.InnerXML) )))));
			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");
			Clear();
			FXMLElement = Element;
		}

		/// <summary>
		/// Returns the element stored by LoadFromXML unchanged, not a new one in Document; it is
		/// null if nothing was loaded.
		/// </summary>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement result = FXMLElement;
			if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && result != null)
				 SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLElement", "SaveToXML", (((("Result: ") + ( (result.InnerXML) )))));
			return result;
		}

		public object Tag
		{
			get { return FTag; }
			set { FTag = value; }
		}

		public TElSAMLSecurityHandler Handler
		{
			get { return FHandler; }
			set { FHandler = value; }
		}

		public string TextValue
		{
			get
			{
				return GetTextValue();
			}
			set
			{
				SetTextValue(value);
			}
		}

		public bool OwnHandler
		{
			get { return FOwnHandler; }
			set { FOwnHandler = value; }
		}
	}

	/// <summary>
	/// Wraps an EncryptedAttribute. Its content is read through the inherited attribute loader only
	/// after Decrypt succeeds.
	/// </summary>
	public class TElSAMLEncryptedAttributeElement : TElSAMLAttributeElement
	{
		protected TElSAMLEncryptedElement FEncryptedElement;
		private void Cleanup()
		{
			object tmpfree0 = FEncryptedElement;
			SBUtils.__Global.FreeAndNil(ref tmpfree0);
			FEncryptedElement = (TElSAMLEncryptedElement)tmpfree0;
		}

		public TElSAMLEncryptedAttributeElement(): base()
		{
		}

		public override void Destroy()
		{
			
			Cleanup();
			base.Destroy();
		}

		public override void Clear()
		{
			Cleanup();
			base.Clear();
		}

		/// <summary>
		/// Performs no checks itself; the element is handed to TElSAMLEncryptedElement with the
		/// expected name EncryptedAttribute.
		/// </summary>
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			Clear();
			FXMLElement = Element;
			FEncryptedElement = new TElSAMLEncryptedElement();
			FEncryptedElement.ElementName = "EncryptedAttribute";
			FEncryptedElement.LoadFromXML(Element);
		}

		/// <summary>
		/// Requires FEncryptedElement, set by LoadFromXML or the EncryptedElement property; it
		/// writes the encrypted form, not the plain attribute fields.
		/// </summary>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement result = FEncryptedElement.SaveToXML(Document, Formatter);
			return result;
		}
		
		
		/// <summary>
		/// If decryption does not mark the element Decrypted, nothing is loaded and no error is
		/// raised here.
		/// </summary>
		public void Decrypt()
		{
			if (FEncryptedElement == null)
				throw new EElSAMLError(725009, "Invalid XML element.");
			
			FEncryptedElement.Decrypt();
			if (FEncryptedElement.Decrypted)
			{
				TElSAMLEncryptedElement enc = FEncryptedElement;
				// base.LoadFromXML calls the virtual Clear, which would free FEncryptedElement.
				// Setting the field to null first leaves Clear nothing to free, and the finally
				// block restores it.
				FEncryptedElement = null;
				try
				{
					base.LoadFromXML(enc.XMLElement);
				}
				finally
				{
					FEncryptedElement = enc;
				}
			}
		}

		/// <summary>
		/// An object assigned here is freed by Clear or Destroy; the setter does not free the
		/// previous one.
		/// </summary>
		public TElSAMLEncryptedElement EncryptedElement
		{
			get { return FEncryptedElement; }
			set { FEncryptedElement = value; }
		}
	}

	#endregion
}
