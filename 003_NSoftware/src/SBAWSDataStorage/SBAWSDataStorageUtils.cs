/*
 * Converts a single S3 access-control grant between its object form and a grant XML fragment.
 * LoadFromXML accepts a string, a stream or an already parsed element. The string form goes
 * through a memory stream and the stream form through a parsed document, so all three end in the
 * element overload. SaveToXML writes the fields back out, choosing the grantee markup from
 * GranteeType and the permission keyword from Permission. Grantees and permissions that match no
 * known value are kept as raw text in CustomGrantee and CustomPermission, so an unrecognized grant
 * can be read and written again.
 */
namespace SBAWSDataStorage
{
	using System.IO;
	using SBBaseClasses;
	using SBUtils;
	using SBStrUtils;
	using SBXMLCore;
	using static SBUtils.__Global;
	using static SBStrUtils.__Global;
	
	/// <summary>
	/// Holds one grantee and one permission. Which grantee fields are written depends on
	/// FGranteeType: for example, only FEmail for email grantees and only FGroupURI for generic
	/// groups.
	/// </summary>
	public class TElAWSS3AccessControlGrant : TSBDisposableBase
	{
	    protected internal TSBAWSS3AccessControlGranteeType FGranteeType;
	    protected internal string FUserID;
	    protected internal string FUserDisplayName;
	    protected internal string FGroupURI;
	    protected internal string FEmail;
	    protected internal TSBAWSS3AccessControlPermission FPermission;
	    /// <summary>
	    /// Used only when FPermission is acpUnknown; SaveToXML then writes it as the permission
	    /// text.
	    /// </summary>
	    protected internal string FCustomPermission;
	    /// <summary>
	    /// Used only when FGranteeType is acqtUnknown. It holds the grant's opening tag plus the
	    /// whole grantee element, not just the grantee.
	    /// </summary>
	    protected internal string FCustomGrantee;

		public TElAWSS3AccessControlGrant()
		{
			TElAWSS3AccessControlGrant __self = this;
			// Reset gives every field a defined starting value, so a new grant has an unknown type
			// and empty strings rather than nulls.
			__self.Reset();
		}
		
		public void Reset()
		{
			FGranteeType = TSBAWSS3AccessControlGranteeType.acqtUnknown;
			FCustomGrantee = "";
			FUserID = "";
			FUserDisplayName = "";
			FGroupURI = "";
			FEmail = "";
			FPermission = TSBAWSS3AccessControlPermission.acpUnknown;
			FCustomPermission = "";
		}

		public string SaveToXML()
		{
			TElAWSS3AccessControlGrant __self = this;
			string ret = null;
			// The opening tag set here is replaced in the unknown-grantee case, because
			// CustomGrantee as built by LoadFromXML already begins with the opening grant tag.
			string tmp = "<Grant>";

			//grantee part
			switch (FGranteeType)
			{
				case TSBAWSS3AccessControlGranteeType.acgtCanonicalUser:
					tmp =  tmp + "<Grantee xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:type=\"CanonicalUser\"><ID>";
					tmp =  tmp + FUserID;
					tmp =  tmp + "</ID><DisplayName>";
					tmp =  tmp + FUserDisplayName;
					tmp =  tmp + "</DisplayName></Grantee>";
					break;
				case TSBAWSS3AccessControlGranteeType.acgtAmazonCustomerByEmail:
					tmp =  tmp + "<Grantee xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:type=\"AmazonCustomerByEmail\"><EmailAddress>";
					tmp =  tmp + FEmail;
					tmp =  tmp + "</EmailAddress></Grantee>";
					break;
				case TSBAWSS3AccessControlGranteeType.acgtGroup:
					tmp =  tmp + "<Grantee xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:type=\"Group\"><URI>";
					tmp =  tmp + FGroupURI;
					tmp =  tmp + "</URI></Grantee>";
					break;
				// The three well-known groups are written as ordinary Group grantees with a fixed
				// URI, ignoring FGroupURI. LoadFromXML maps these URIs back to the same enum
				// values.
				case TSBAWSS3AccessControlGranteeType.acgtAuthenticatedUsersGroup:
					tmp =  tmp + "<Grantee xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:type=\"Group\"><URI>";
					tmp =  tmp + "http://acs.amazonaws.com/groups/global/AuthenticatedUsers";
					tmp =  tmp + "</URI></Grantee>";
					break;
				case TSBAWSS3AccessControlGranteeType.acgtAllUsersGroup:
					tmp =  tmp + "<Grantee xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:type=\"Group\"><URI>";
					tmp =  tmp + "http://acs.amazonaws.com/groups/global/AllUsers";
					tmp =  tmp + "</URI></Grantee>";
					break;
				case TSBAWSS3AccessControlGranteeType.acgtLogDeliveryGroup:
					tmp =  tmp + "<Grantee xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:type=\"Group\"><URI>";
					tmp =  tmp + "http://acs.amazonaws.com/groups/s3/LogDelivery";
					tmp =  tmp + "</URI></Grantee>";
					break;
				case TSBAWSS3AccessControlGranteeType.acqtUnknown:
					// Replaces rather than appends. For example, a loaded grant whose grantee type
					// was "Foo" saves as its stored opening tag and Foo grantee element, followed
					// by the permission.
					tmp = FCustomGrantee;
					break;
			}

			//permission part
			switch (__self.Permission)
			{
				case TSBAWSS3AccessControlPermission.acpRead:
					ret = "READ";
					break;
				case TSBAWSS3AccessControlPermission.acpWrite:
					ret = "WRITE";
					break;
				case TSBAWSS3AccessControlPermission.acpReadACP:
					ret = "READ_ACP";
					break;
				case TSBAWSS3AccessControlPermission.acpWriteACP:
					ret = "WRITE_ACP";
					break;
				case TSBAWSS3AccessControlPermission.acpFullControl:
					ret = "FULL_CONTROL";
					break;
				case TSBAWSS3AccessControlPermission.acpUnknown:
					// An unknown permission writes CustomPermission verbatim, so a keyword the
					// loader did not recognize is written back unchanged.
					ret = FCustomPermission;
					break;
			}

			// Every grantee branch ends here, so the permission element and closing tag are
			// appended after whichever grantee text was chosen.
			tmp = tmp + "<Permission>" + ret + "</Permission></Grant>";

			return tmp;
		}

		public void LoadFromXML(string Xml)
		{
			TElAWSS3AccessControlGrant __self = this;
			MemoryStream stream = new MemoryStream();
			try
			{
				// The string is encoded as UTF-8 to match the encoding that the stream overload
				// asks the parser for.
				byte[] utfString = StrToUTF8(Xml);
				stream.Write(utfString, 0, utfString != null ? utfString.Length : 0);
				// Rewinds after writing; without it, the parser would start at the end of the
				// stream and find no data.
				stream.Position = 0;
				__self.LoadFromXML(stream);
			}
			finally
			{
				object __tempValue0 = stream;
				FreeAndNil(ref __tempValue0);
				stream = (MemoryStream)__tempValue0;
			}
		}

		public void LoadFromXML(Stream XmlStream)
		{
			TElAWSS3AccessControlGrant __self = this;
			TElXMLDOMDocument doc = new TElXMLDOMDocument();
			try
			{
				// Parses the stream as UTF-8 and hands the root element to the element overload.
				// The document is freed in finally whether or not parsing or loading throws.
				doc.LoadFromStream(XmlStream, false, 4, "utf-8", false);
				__self.LoadFromXML(doc.DocumentElement);
			}
			finally 
			{
				object __tempValue0 = doc;
				FreeAndNil(ref __tempValue0);
				doc = (TElXMLDOMDocument)__tempValue0;
			}
		}

		public void LoadFromXML(TElXMLDOMElement Elem)
		{
			TElAWSS3AccessControlGrant __self = this;
			string granteeType = null;
			string val = null;
			string rawType = null;
			TElXMLDOMNode grantee, node;

			// Rejects any root other than Grant with error 129035 before touching any state, so a
			// wrong element leaves the previous values intact.
			if (CompareStr(Elem.LocalName, "Grant") != 0)
				throw new EElAWSS3Error(129035, "Unexpected message");

			// Clears every field, so values from an earlier load do not survive when the new XML
			// lacks an element.
			__self.Reset();

			grantee = Elem.FindNode("Grantee");
			if (grantee != null)
			{
				// The type attribute is looked up by the XML Schema instance namespace, not by
				// prefix. The raw value is kept for rebuilding a custom grantee, and a lowercased
				// copy is used for matching.
				node = grantee.Attributes.GetNamedItemNS("http://www.w3.org/2001/XMLSchema-instance", "type");
				if (node != null)
				{
					rawType = node.NodeValue;
					granteeType = LowerCase(rawType);
				}

				// All four child values are read whatever the type, so a CanonicalUser grantee
				// that also carries a URI still fills GroupURI.
				node = grantee.FindNode("ID");
				FUserID = __Global.GetNodeInnerXML(node);
				node = grantee.FindNode("DisplayName");
				FUserDisplayName = __Global.GetNodeInnerXML(node);
				node = grantee.FindNode("URI");
				FGroupURI = __Global.GetNodeInnerXML(node);
				node = grantee.FindNode("EmailAddress");
				FEmail = __Global.GetNodeInnerXML(node);
			}

			node = Elem.FindNode("Permission");
			val = __Global.GetNodeInnerXML(node);

			// Group grantees are refined by their URI, compared in lower case. For example, a URI
			// ending in "/global/AllUsers" gives acgtAllUsersGroup, while any other URI stays
			// acgtGroup with FGroupURI kept.
			if (CompareStr(granteeType, "group") == 0)
			{
				string s = LowerCase(FGroupURI);

				if (CompareStr(s, "http://acs.amazonaws.com/groups/global/authenticatedusers") == 0)
					FGranteeType = TSBAWSS3AccessControlGranteeType.acgtAuthenticatedUsersGroup;
				else if (CompareStr(s, "http://acs.amazonaws.com/groups/global/allusers") == 0)
					FGranteeType = TSBAWSS3AccessControlGranteeType.acgtAllUsersGroup;
				else if (CompareStr(s, "http://acs.amazonaws.com/groups/s3/logdelivery") == 0)
					FGranteeType = TSBAWSS3AccessControlGranteeType.acgtLogDeliveryGroup;
				else
					FGranteeType = TSBAWSS3AccessControlGranteeType.acgtGroup;
			}
			else if (CompareStr(granteeType, "canonicaluser") == 0)
				FGranteeType = TSBAWSS3AccessControlGranteeType.acgtCanonicalUser;
			else if (CompareStr(granteeType, "amazoncustomerbyemail") == 0)
				FGranteeType = TSBAWSS3AccessControlGranteeType.acgtAmazonCustomerByEmail;
			else
			{
				// Any other type leaves GranteeType at acqtUnknown from Reset and stores the
				// grantee for verbatim output. The stored text is the opening grant tag, then a
				// Grantee element with the namespace declaration, the original type attribute if
				// present, and the grantee's inner XML. With no Grantee element, only the opening
				// tag is stored.
				FCustomGrantee = "<Grant>";
				if (grantee != null)
				{
					FCustomGrantee = FCustomGrantee + "<Grantee xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"";
					if (rawType != null)
						FCustomGrantee = FCustomGrantee + " xsi:type=\"" + rawType + "\"";
					FCustomGrantee = FCustomGrantee + ">" + ((TElXMLDOMElement)grantee).InnerXML + "</Grantee>";
				}
			}

			// Permission keywords are matched exactly as written, without lowercasing. Anything
			// else is kept in CustomPermission with acpUnknown.
			if (CompareStr(val, "READ") == 0)
				FPermission = TSBAWSS3AccessControlPermission.acpRead;
			else if (CompareStr(val, "WRITE") == 0)
				FPermission = TSBAWSS3AccessControlPermission.acpWrite;
			else if (CompareStr(val, "READ_ACP") == 0)
				FPermission = TSBAWSS3AccessControlPermission.acpReadACP;
			else if (CompareStr(val, "WRITE_ACP") == 0)
				FPermission = TSBAWSS3AccessControlPermission.acpWriteACP;
			else if (CompareStr(val, "FULL_CONTROL") == 0)
				FPermission = TSBAWSS3AccessControlPermission.acpFullControl;
			else
			{
				FPermission = TSBAWSS3AccessControlPermission.acpUnknown;
				FCustomPermission = val;
			}
		}

		public TSBAWSS3AccessControlGranteeType GranteeType
		{
			get
			{
				return FGranteeType;
			}

			set
			{
				FGranteeType = value;
			}
		}

		public string UserID
		{
			get
			{
				return FUserID;
			}

			set
			{
				FUserID = value;
			}
		}

		public string UserDisplayName
		{
			get
			{
				return FUserDisplayName;
			}

			set
			{
				FUserDisplayName = value;
			}
		}

		public string GroupURI
		{
			get
			{
				return FGroupURI;
			}

			set
			{
				FGroupURI = value;
			}
		}

		public string Email
		{
			get
			{
				return FEmail;
			}

			set
			{
				FEmail = value;
			}
		}

		public TSBAWSS3AccessControlPermission Permission
		{
			get
			{
				return FPermission;
			}

			set
			{
				FPermission = value;
			}
		}

		public string CustomPermission
		{
			get
			{
				return FCustomPermission;
			}

			set
			{
				FCustomPermission = value;
			}
		}

		/// <summary>
		/// When set by hand for an acqtUnknown grant, the value must start with the grant's opening
		/// tag, since SaveToXML writes it in place of that tag.
		/// </summary>
		public string CustomGrantee
		{
			get
			{
				return FCustomGrantee;
			}

			set
			{
				FCustomGrantee = value;
			}
		}
		
	}
	
	
	internal static class TSBAWSS3DataStorageOption
	{
		public static int hob;
	}
	
	
	internal static class TSBAWSS3DataStorageOptions
	{
		public static int hoc;
	}
}
