/*
 * CRLEntryInfo holds one CRL revocation entry as plain fields and does no parsing of its own;
 * CRLManager.SelectEntry fills one shared instance from the chosen CRL entry. Each public property
 * forwards to a Get/Set pair over a field. j copies every field from another instance, and i only
 * makes a blank one, so the two together give a copy. SaveToXML and LoadFromXML turn the entry
 * into eight named child elements and back, so the element names and encodings in the two methods
 * must stay matched.
 */
using SBUtils;
using SBConstants;

namespace SecureBlackbox
{
	/// <summary>
	///The properties of an entry in the CRL file.
	///This type contains information about a revocation request in the CRL file that has
	/// been downloaded or loaded from file.
	///</summary>
	[sbx200jd("CRLEntryInfo", 283, "")]
	public class CRLEntryInfo : sbx200hl
	{
		/// <summary>
		/// The constructor sets this to 1, and CRLManager.SelectEntry sets it to 2 whenever it
		/// fills the entry from a CRL.
		/// </summary>
		protected internal int certStatus;
		/// <summary>
		/// The update and revocation dates are kept as strings and are not parsed; SelectEntry
		/// clears both update fields to "" because a CRL entry carries only a revocation date.
		/// </summary>
		protected internal string nextUpdate;
		protected internal string thisUpdate;
		protected internal string revocationDate;
		protected internal int revocationReason;
		/// <summary>
		/// The byte-array fields hold whatever reference they are given; nothing here copies the
		/// arrays.
		/// </summary>
		protected internal byte[] serialNumber;
		protected internal byte[] issuerName;
		protected internal byte[] issuerKey;

		/// <summary>
		/// Copies all eight fields from source, so after this call the two objects share the same
		/// three byte arrays.
		/// </summary>
		public override void j(sbx200hl source)
		{
			if (!((object)source is CRLEntryInfo))
			{
				sbx200jo.c();
			}
			certStatus = (((object)source as CRLEntryInfo).certStatus);
			nextUpdate = (((object)source as CRLEntryInfo).nextUpdate);
			thisUpdate = (((object)source as CRLEntryInfo).thisUpdate);
			revocationDate = (((object)source as CRLEntryInfo).revocationDate);
			revocationReason = (((object)source as CRLEntryInfo).revocationReason);
			serialNumber = (((object)source as CRLEntryInfo).serialNumber);
			issuerName = (((object)source as CRLEntryInfo).issuerName);
			issuerKey = (((object)source as CRLEntryInfo).issuerKey);
		}

		/// <summary>
		/// Returns a blank instance with constructor defaults, not a copy; a caller clones by
		/// calling i and then j on the result.
		/// </summary>
		public override sbx200hl i()
		{
			sbx200hl result = new CRLEntryInfo();
			return result;
		}

		public int GetCertStatus()
		{
			int result = certStatus;
			return result;
		}

		public string GetThisUpdate()
		{
			string result = thisUpdate;
			return result;
		}

		public string GetNextUpdate()
		{
			string result = nextUpdate;
			return result;
		}

		public string GetRevocationDate()
		{
			string result = revocationDate;
			return result;
		}

		public int GetRevocationReason()
		{
			int result = revocationReason;
			return result;
		}

		public byte[] GetSerialNumber()
		{
			byte[] result = serialNumber;
			return result;
		}

		public byte[] GetIssuerName()
		{
			byte[] result = issuerName;
			return result;
		}

		public byte[] GetIssuerKey()
		{
			byte[] result = issuerKey;
			return result;
		}

		public void SetCertStatus(int value)
		{
			certStatus = value;
		}

		public void SetThisUpdate(string value)
		{
			thisUpdate = value;
		}

		public void SetNextUpdate(string value)
		{
			nextUpdate = value;
		}

		public void SetRevocationDate(string value)
		{
			revocationDate = value;
		}

		public void SetRevocationReason(int value)
		{
			revocationReason = value;
		}

		/// <summary>
		/// Stores the caller's array as is, so later changes the caller makes to it also show
		/// through SerialNumber.
		/// </summary>
		public void SetSerialNumber(byte[] value)
		{
			serialNumber = value;
		}

		public void SetIssuerName(byte[] value)
		{
			issuerName = value;
		}

		public void SetIssuerKey(byte[] value)
		{
			issuerKey = value;
		}
		/// <summary>
		///Creates a new instance of the CRLEntryInfo class.
		///</summary>
		public CRLEntryInfo()
		{
			// Defaults: status 1, reason 0, empty date strings, and empty arrays from the same
			// helper that CRL.GetCAKeyID returns when no key identifier is included.
			certStatus = 1;
			nextUpdate = "";
			thisUpdate = "";
			revocationDate = "";
			revocationReason = 0;
			serialNumber = sbx200jo.h();
			issuerName = sbx200jo.h();
			issuerKey = sbx200jo.h();
		}

		///Disposes the object.
		public override void cj()
		{
			base.cj();
		}

		///Writes the entry into the given XML element.
		public void SaveToXML(SBXMLCore.TElXMLDOMDocument document, SBXMLCore.TElXMLDOMElement parent)
		{
			// Each field becomes a child element of parent, integers as text from sbx200jo.a and
			// byte arrays as Base64.
			SBXMLCore.TElXMLDOMElement element = document.CreateElement("CertStatus");
			element.TextContent = sbx200jo.a(certStatus);
			parent.AppendChild((SBXMLCore.TElXMLDOMNode)element);
			element = document.CreateElement("NextUpdate");
			element.TextContent = nextUpdate;
			parent.AppendChild((SBXMLCore.TElXMLDOMNode)element);
			element = document.CreateElement("ThisUpdate");
			element.TextContent = thisUpdate;
			parent.AppendChild((SBXMLCore.TElXMLDOMNode)element);
			element = document.CreateElement("RevocationDate");
			element.TextContent = revocationDate;
			parent.AppendChild((SBXMLCore.TElXMLDOMNode)element);
			element = document.CreateElement("RevocationReason");
			element.TextContent = sbx200jo.a(revocationReason);
			parent.AppendChild((SBXMLCore.TElXMLDOMNode)element);
			element = document.CreateElement("SerialNumber");
			// The byte arrays are Base64-encoded so binary data fits in element text; LoadFromXML
			// decodes them with Base64DecodeArray.
			element.TextContent = (SBEncoding.__Global.Base64EncodeArray(serialNumber, false));
			parent.AppendChild((SBXMLCore.TElXMLDOMNode)element);
			element = document.CreateElement("IssuerName");
			element.TextContent = (SBEncoding.__Global.Base64EncodeArray(issuerName, false));
			parent.AppendChild((SBXMLCore.TElXMLDOMNode)element);
			element = document.CreateElement("IssuerKey");
			element.TextContent = (SBEncoding.__Global.Base64EncodeArray(issuerKey, false));
			parent.AppendChild((SBXMLCore.TElXMLDOMNode)element);
		}

		///Reads the entry from the given XML element.
		public void LoadFromXML(SBXMLCore.TElXMLDOMElement parent)
		{
			// Every element is required; a missing one is reported through sbx200jo.b, and if that
			// throws, the fields already read keep their new values.
			SBXMLCore.TElXMLDOMNode node = parent.FindNode("CertStatus");
			if (node == null)
			{
				sbx200jo.b(28311575, "Wrong OCSP list structure");
			}
			// sbx200jo.i reads back the integer text that sbx200jo.a wrote in SaveToXML.
			certStatus = sbx200jo.i(((node as SBXMLCore.TElXMLDOMElement)).TextContent);
			node = parent.FindNode("NextUpdate");
			if (node == null)
			{
				sbx200jo.b(28311575, "Wrong OCSP list structure");
			}
			nextUpdate = ((node as SBXMLCore.TElXMLDOMElement)).TextContent;
			node = parent.FindNode("ThisUpdate");
			if (node == null)
			{
				sbx200jo.b(28311575, "Wrong OCSP list structure");
			}
			thisUpdate = ((node as SBXMLCore.TElXMLDOMElement)).TextContent;
			node = parent.FindNode("RevocationDate");
			if (node == null)
			{
				sbx200jo.b(28311575, "Wrong OCSP list structure");
			}
			revocationDate = ((node as SBXMLCore.TElXMLDOMElement)).TextContent;
			node = parent.FindNode("RevocationReason");
			if (node == null)
			{
				sbx200jo.b(28311575, "Wrong OCSP list structure");
			}
			revocationReason = sbx200jo.i(((node as SBXMLCore.TElXMLDOMElement)).TextContent);
			node = parent.FindNode("SerialNumber");
			if (node == null)
			{
				sbx200jo.b(28311575, "Wrong OCSP list structure");
			}
			// Decodes the Base64 text written by SaveToXML, replacing the array reference rather
			// than filling the old array.
			serialNumber = (SBEncoding.__Global.Base64DecodeArray(((node as SBXMLCore.TElXMLDOMElement)).TextContent));
			node = parent.FindNode("IssuerName");
			if (node == null)
			{
				sbx200jo.b(28311575, "Wrong OCSP list structure");
			}
			issuerName = (SBEncoding.__Global.Base64DecodeArray(((node as SBXMLCore.TElXMLDOMElement)).TextContent));
			node = parent.FindNode("IssuerKey");
			if (node == null)
			{
				sbx200jo.b(28311575, "Wrong OCSP list structure");
			}
			issuerKey = (SBEncoding.__Global.Base64DecodeArray(((node as SBXMLCore.TElXMLDOMElement)).TextContent));
		}

		/// <summary>
		/// Contains the This Update date.
		///</summary>
		public string ThisUpdate
		{

			get
			{
				return GetThisUpdate();
			}
			set
			{
				SetThisUpdate(value);
			}
		}

		/// <summary>
		/// Contains the Next Update date.
		///</summary>
		public string NextUpdate
		{

			get
			{
				return GetNextUpdate();
			}
			set
			{
				SetNextUpdate(value);
			}
		}

		/// <summary>
		/// Contains the certificate status.
		///</summary>
		public int CertStatus
		{

			// Holds the numeric status code; this class does not check it against any range.
			get
			{
				return GetCertStatus();
			}
			set
			{
				SetCertStatus(value);
			}
		}

		/// <summary>
		/// The date of the certificate revocation.
		///</summary>
		public string RevocationDate
		{

			get
			{
				return GetRevocationDate();
			}
			set
			{
				SetRevocationDate(value);
			}
		}

		/// <summary>
		/// Contains the certificate revocation reason.
		///</summary>
		public int RevocationReason
		{

			get
			{
				return GetRevocationReason();
			}
			// Holds the reason code as a plain integer; SelectEntry stores 0 when the CRL entry
			// has no reason extension.
			set
			{
				SetRevocationReason(value);
			}
		}

		/// <summary>
		/// The serial number of the certificate.
		///</summary>
		public byte[] SerialNumber
		{

			get
			{
				return GetSerialNumber();
			}
			set
			{
				SetSerialNumber(value);
			}
		}

		/// <summary>
		/// The name of the issuer of the certificate.
		///</summary>
		public byte[] IssuerName
		{

			get
			{
				return GetIssuerName();
			}
			set
			{
				SetIssuerName(value);
			}
		}

		/// <summary>
		/// The key of the issuer of the certificate.
		///</summary>
		public byte[] IssuerKey
		{

			get
			{
				return GetIssuerKey();
			}
			// Like the other array setters, this stores the given reference unchanged.
			set
			{
				SetIssuerKey(value);
			}
		}
	}




}
