/*
 * Supplies the server's values for WebDAV, CardDAV and CalDAV properties through handlers that
 * share one shape: take the resource URL, then either fill the ref Value string or append child
 * XML to the supplied Element, and report through the ref Success flag. The file-system properties
 * (size, modified time, creation time) go through FFSAdapter with a temporary
 * TElVFSEntryInformation that is always freed in a finally block. The CardDAV and CalDAV
 * descriptive properties are built from fixed element lists, from CardDAVOptions and
 * CalDAVOptions, or from ACLOptions.PrincipalBackend. The address-data and calendar-data handlers
 * first read getcontenttype through DoReadProperty, then load the resource through ReadAllFile,
 * parse it, run EvaluateFilter against the request passed in Param, and write the serialized
 * result into Element. Debug output goes to the global dumper only when one exists and its level
 * is not dlNoDump.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

using SBUtils;
using SBConstants;
using SBStringList;
using SBWebDAVCommon;

using SBHTTPSCommon;
using SBHTTPSClient;
using SBHTTPSServer;
using SBCustomCertStorage;
using SBWebDAVPropTypes;
using SBWebDAVPropVals;
using SBWebDAVProp;
using SBDAV;
using SBAbstractDAVServer;
using SBCustomFSAdapter;
using SBX509;
using SBSimpleServer;
using SBCustomSocket;
using SBCustomServer;
using SBTypes;
using SBMIME;
using SBVCard;

namespace SBWebDAVServer
{
	public partial class TElWebDAVServer: SBBaseClasses.TElTransportControlBase
	{
		/// <summary>
		/// Asks the adapter for the entry's metadata and, when GetEntryInformation returns 0,
		/// writes info.Size as a decimal string (a 1024-byte file gives "1024"). Any non-zero
		/// return sets Success false and leaves Value as the caller passed it.
		/// </summary>
		protected internal void DoContentLengthReadValue(object Sender, string URL, string NS, string Name, ref string Value, 
			SBXMLCore.TElXMLDOMElement Element, ref bool Success)
		{
            // Every dump call in this file sits behind this same guard, so building the log
            // strings costs nothing when dumping is off.
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump)
                SBDumper.__Global.Dumper.WriteString(
                    SBDumper.TSBDumperDetailLevel.ddlDebug, 
                    this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoContentLengthReadValue", "URL: " + URL);

            // Starts as null so the finally block can run FreeAndNil even if the constructor
            // throws before the assignment.
            SBCustomFSAdapter.TElVFSEntryInformation info = null;

            try
            {
                info = new SBCustomFSAdapter.TElVFSEntryInformation();

                // Zero is the success code for the adapter calls in this file. Every other value
                // is treated as a failure, with no further distinction.
                if (FFSAdapter.GetEntryInformation(URL, info) == 0)
                {
                    Value = SBStrUtils.__Global.IntToStr(info.Size);
                    Success = true;
                }
                else
                    Success = false;
            }
            finally
            {
                // FreeAndNil takes a ref object, so the typed local is copied into an object
                // variable, freed, and copied back. info then holds whatever FreeAndNil left in
                // the temp.
                object tempObject2;
                tempObject2 = info;
                SBUtils.__Global.FreeAndNil(ref tempObject2);
                info = (SBCustomFSAdapter.TElVFSEntryInformation)tempObject2;
            }

            // Runs after the finally block, so it logs the outcome on both the success path and
            // the failure path. It is not reached if GetEntryInformation throws.
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump)
            {
                SBDumper.__Global.Dumper.WriteString(
                    SBDumper.TSBDumperDetailLevel.ddlDebug, 
                    this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoContentLengthReadValue", "Value: " + Value);
                SBDumper.__Global.Dumper.WriteString(
                    SBDumper.TSBDumperDetailLevel.ddlDebug, 
                    this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoContentLengthReadValue", "Success: " + SBUtils.__Global.SBBoolToStr(Success));
            }
        }

		/// <summary>
		/// Works like the content-length reader but reports info.DateModified, formatted by
		/// TElHTTPUtils.DateTimeToHTTPTime. A non-zero adapter result gives Success false and
		/// leaves Value unchanged.
		/// </summary>
		protected internal void DoLastModifiedReadValue(object Sender, string URL, string NS, string Name, ref string Value, 
			SBXMLCore.TElXMLDOMElement Element, ref bool Success)
		{
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump)
                SBDumper.__Global.Dumper.WriteString(
                    SBDumper.TSBDumperDetailLevel.ddlDebug, 
                    this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoLastModifiedReadValue", "URL: " + URL);

            SBCustomFSAdapter.TElVFSEntryInformation info = null;

            try
            {
                info = new SBCustomFSAdapter.TElVFSEntryInformation();

                if (FFSAdapter.GetEntryInformation(URL, info) == 0)
                {
                    // Uses the HTTP time format. The creation-date handlers use the ISO format
                    // from SBWebDAVCommon, so the two date properties are read and written in
                    // different string formats.
                    Value = SBHTTPSCommon.TElHTTPUtils.DateTimeToHTTPTime(info.DateModified);
                    Success = true;
                }
                else
                    Success = false;
            }
            finally
            {
                object tempObject2;
                tempObject2 = info;
                SBUtils.__Global.FreeAndNil(ref tempObject2);
                info = (SBCustomFSAdapter.TElVFSEntryInformation)tempObject2;
            }

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump)
            {
                SBDumper.__Global.Dumper.WriteString(
                    SBDumper.TSBDumperDetailLevel.ddlDebug, 
                    this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoLastModifiedReadValue", "Value: " + Value);
                SBDumper.__Global.Dumper.WriteString(
                    SBDumper.TSBDumperDetailLevel.ddlDebug, 
                    this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoLastModifiedReadValue", "Success: " + SBUtils.__Global.SBBoolToStr(Success));
            }
        }

		/// <summary>
		/// The reverse of the last-modified reader. It parses Value as an HTTP time into a fresh
		/// entry-information object and passes it to SetEntryInformation with 2 as the third
		/// argument. Success is true only when the adapter returns 0.
		/// </summary>
		protected internal void DoLastModifiedWriteValue(object Sender, string URL, string NS, string Name, string Value, 
			ref bool Success)
		{
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, 
                    this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoLastModifiedWriteValue", "URL: " + URL);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, 
                    this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoLastModifiedWriteValue", "Value: " + Value);
            }

            SBCustomFSAdapter.TElVFSEntryInformation info = null;

            try
            {
                info = new SBCustomFSAdapter.TElVFSEntryInformation();
                // Only DateModified is filled on this fresh object. If HTTPTimeToDateTime throws,
                // the finally block still frees info, and Success is not assigned by this method.
                info.DateModified = SBHTTPSCommon.TElHTTPUtils.HTTPTimeToDateTime(Value);

                // The creation-date writer passes 4 here instead of 2. That constant is the only
                // other difference between the two adapter calls.
                Success = FFSAdapter.SetEntryInformation(URL, info, 2) == 0;
            }
            finally
            {
                object tempObject2;
                tempObject2 = info;
                SBUtils.__Global.FreeAndNil(ref tempObject2);
                info = (SBCustomFSAdapter.TElVFSEntryInformation)tempObject2;
            }

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, 
                    this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoLastModifiedWriteValue", "Success: " + SBUtils.__Global.SBBoolToStr(Success));
        }

		/// <summary>
		/// Reports info.DateCreated in ISO form through DateTimeToISOTime, following the same get,
		/// format and free sequence as the other readers.
		/// </summary>
		protected internal void DoCreationDateReadValue(object Sender, string URL, string NS, string Name, ref string Value, 
			SBXMLCore.TElXMLDOMElement Element, ref bool Success)
		{
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, 
                    this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoCreationDateReadValue", "URL: " + URL);

            SBCustomFSAdapter.TElVFSEntryInformation info = null;

            try
            {
                info = new SBCustomFSAdapter.TElVFSEntryInformation();

                if (FFSAdapter.GetEntryInformation(URL, info) == 0)
                {
                    Value = SBWebDAVCommon.__Global.DateTimeToISOTime(info.DateCreated);
                    Success = true;
                }
                else
                    Success = false;
            }
            finally
            {
                object tempObject2;
                tempObject2 = info;
                SBUtils.__Global.FreeAndNil(ref tempObject2);
                info = (SBCustomFSAdapter.TElVFSEntryInformation)tempObject2;
            }

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump)
            {
                SBDumper.__Global.Dumper.WriteString(
                    SBDumper.TSBDumperDetailLevel.ddlDebug, 
                    this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoCreationDateReadValue", "Value: " + Value);
                SBDumper.__Global.Dumper.WriteString(
                    SBDumper.TSBDumperDetailLevel.ddlDebug, 
                    this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoCreationDateReadValue", "Success: " + SBUtils.__Global.SBBoolToStr(Success));
            }
        }

		/// <summary>
		/// Parses Value with ISOTimeToDateTime into DateCreated and stores it through
		/// SetEntryInformation with 4 as the third argument. The result follows the same
		/// zero-means-success rule as the last-modified writer.
		/// </summary>
		protected internal void DoCreationDateWriteValue(object Sender, string URL, string NS, string Name, string Value, 
			ref bool Success)
		{
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, 
                    "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoCreationDateWriteValue", "URL: " + URL);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, 
                    "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoCreationDateWriteValue", "Value: " + Value);
            }

            SBCustomFSAdapter.TElVFSEntryInformation info = null;

            try
            {
                info = new SBCustomFSAdapter.TElVFSEntryInformation();
                // The parse uses the ISO format, which matches how DoCreationDateReadValue formats
                // the same field, so a value read out can be written back in the same form.
                info.DateCreated = SBWebDAVCommon.__Global.ISOTimeToDateTime(Value);

                Success = FFSAdapter.SetEntryInformation(URL, info, 4) == 0;
            }
            finally
            {
                object tempObject2;
                tempObject2 = info;
                SBUtils.__Global.FreeAndNil(ref tempObject2);
                info = (SBCustomFSAdapter.TElVFSEntryInformation)tempObject2;
            }

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, 
                    this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoCreationDateWriteValue", "Success: " + SBUtils.__Global.SBBoolToStr(Success));
        }

		/// <summary>
		/// Leaves Value alone and appends two CardDAV address-data-type children to Element, each
		/// carrying content-type "text/vcard". The first has version "3.0" and the second "4.0".
		/// Success is always set true.
		/// </summary>
		protected internal void DoSupportedAddressDataReadValue(object Sender, string URL, string NS, string Name, ref string Value, 
			SBXMLCore.TElXMLDOMElement Element, ref bool Success)
		{
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump)
                if (Element.OwnerDocument != null)
                    SBDumper.__Global.Dumper.WriteString(
                        SBDumper.TSBDumperDetailLevel.ddlTrace, 
                        this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoSupportedAddressDataReadValue", "Element OwnerDocument: " +
                        Element.OwnerDocument.InnerXML);

            SBXMLCore.TElXMLDOMDocument doc = Element.OwnerDocument;

            // The element is created in the CardDAV namespace, with its qualified name produced by
            // AppendPrefix for that namespace, and it belongs to the same owner document as
            // Element so that it can be appended there.
            SBXMLCore.TElXMLDOMElement ct = doc.CreateElementNS("urn:ietf:params:xml:ns:carddav", 
                AppendPrefix("urn:ietf:params:xml:ns:carddav", "address-data-type"));
            ct.SetAttributeNS("urn:ietf:params:xml:ns:carddav", "content-type", "text/vcard");
            ct.SetAttributeNS("urn:ietf:params:xml:ns:carddav", "version", "3.0");
            Element.AppendChild(ct);

            // Reuses the ct variable for the second entry. The first element is already attached
            // to Element, so rebinding the variable does not remove it.
            ct = doc.CreateElementNS("urn:ietf:params:xml:ns:carddav", 
                AppendPrefix("urn:ietf:params:xml:ns:carddav", "address-data-type"));
            ct.SetAttributeNS("urn:ietf:params:xml:ns:carddav", "content-type", "text/vcard");
            ct.SetAttributeNS("urn:ietf:params:xml:ns:carddav", "version", "4.0");
            Element.AppendChild(ct);

            Success = true;
        }

		/// <summary>
		/// Reports CardDAVOptions.MaxResourceSize when it is positive. A setting of zero or below
		/// is reported as int.MaxValue, so 500000 gives "500000" while 0 or -1 gives "2147483647".
		/// Success is always true.
		/// </summary>
		protected internal void DoMaxCardResourceSizeReadValue(object Sender, string URL, string NS, string Name, ref string Value, 
			SBXMLCore.TElXMLDOMElement Element, ref bool Success)
		{
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, 
                    this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoMaxCardResourceSizeReadValue", "CardDAVOptions MaxResourceSize: " +
                    SBStrUtils.__Global.IntToStr(this.CardDAVOptions.MaxResourceSize));

            int size;

            // Zero and negative settings are handled together, so the property never advertises a
            // limit of 0 or below.
            if (this.CardDAVOptions.MaxResourceSize > 0)
                size = this.CardDAVOptions.MaxResourceSize;
            else
                size = int.MaxValue;

            Value = SBStrUtils.__Global.IntToStr(size);
            Success = true;

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, 
                    this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoMaxCardResourceSizeReadValue", "Value: " + Value);
        }

		/// <summary>
		/// Same rule as the CardDAV handler but reads CalDAVOptions.MaxResourceSize: positive
		/// values are reported as-is, and anything else becomes int.MaxValue.
		/// </summary>
		protected internal void DoMaxCalResourceSizeReadValue(object Sender, string URL, string NS, string Name, ref string Value, 
			SBXMLCore.TElXMLDOMElement Element, ref bool Success)
		{
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, 
                    this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoMaxCalResourceSizeReadValue", "CalDAVOptions.MaxResourceSize: " +
                    SBStrUtils.__Global.IntToStr(this.CalDAVOptions.MaxResourceSize));

            int size;

            if (this.CalDAVOptions.MaxResourceSize > 0)
                size = this.CalDAVOptions.MaxResourceSize;
            else
                size = int.MaxValue;

            Value = SBStrUtils.__Global.IntToStr(size);
            Success = true;

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, 
                    this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoMaxCalResourceSizeReadValue", "Value: " + Value);
        }

		/// <summary>
		/// Asks the principal backend for the address-book home paths of the URL and appends one
		/// DAV:href per path, in list order. An empty list yields no children, but Success is still
		/// set true. This handler writes nothing to the dumper.
		/// </summary>
		protected internal void DoAddressBookHomeSetReadValue(object Sender, string URL, string NS, string Name, ref string Value, 
			SBXMLCore.TElXMLDOMElement Element, ref bool Success)
		{
			SBXMLCore.TElXMLDOMDocument doc = default(SBXMLCore.TElXMLDOMDocument);
			SBXMLCore.TElXMLDOMElement href = default(SBXMLCore.TElXMLDOMElement);

            // The list is owned here and freed in the finally block, including when
            // GetPrincipalAddressBookHomeSet throws. In that case the method never reaches the
            // Success assignment.
            SBStringList.TElStringList paths = new SBStringList.TElStringList();
            try {
			    ACLOptions.PrincipalBackend.GetPrincipalAddressBookHomeSet(URL, paths);

			    doc = Element.OwnerDocument;

			    // This loop is equivalent to iterating i from 0 to Count-1. For Count 3, upper
			    // starts at 2, the guard passes, upper becomes 3, and the do-while runs with i =
			    // 0, 1 and 2. For Count 0, upper is -1 and the guard skips the loop.
			    int upper = paths.Count - 1;
			    int i = 0;

			    if (i <= upper)
			    {
				    upper++;
				    do {
					    // Each href is created in the DAV: namespace and holds one path string as
					    // its text content.
					    href = doc.CreateElementNS("DAV:", AppendPrefix("DAV:", "href"));
					    href.TextContent = paths[i];
					    Element.AppendChild(href);
					    i++;
				    } while (i != upper);
			    }
            }
            finally {
                object tempObject = paths;
                SBUtils.__Global.FreeAndNil(ref tempObject);
                paths = (SBStringList.TElStringList)tempObject;
            }

            Success = true;
        }

		/// <summary>
		/// Looks up the principal for the URL and appends a single DAV:href containing
		/// principal.Address. When no principal is found, Success is set false and Element gets no
		/// children.
		/// </summary>
		protected internal void DoPrincipalAddressReadValue(object Sender, string URL, string NS, string Name, ref string Value, 
			SBXMLCore.TElXMLDOMElement Element, ref bool Success)
		{
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, 
                    this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoPrincipalAddressReadValue", "URL: " + URL);

			TElWebDAVPrincipal principal = this.ACLOptions.PrincipalBackend.FindPrincipalByURL(URL);
            // The early return skips the trace dump below, so a missing principal is visible in
            // the log only through the URL line above.
            if (principal == null)
            {
                Success = false;
                return;
            }

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump)
                if (Element.OwnerDocument != null)
                    SBDumper.__Global.Dumper.WriteString(
                        SBDumper.TSBDumperDetailLevel.ddlTrace, 
                        this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoPrincipalAddressReadValue", "Element OwnerDocument: " +
                        Element.OwnerDocument.InnerXML);

            SBXMLCore.TElXMLDOMDocument doc = Element.OwnerDocument;
			SBXMLCore.TElXMLDOMElement href = doc.CreateElementNS("DAV:", AppendPrefix("DAV:", "href"));
			href.TextContent = principal.Address;
			Element.AppendChild(href);

			Success = true;
		}
		
		/// <summary>
		/// Appends three CardDAV supported-collation children in a fixed order: i;ascii-casemap,
		/// i;unicode-casemap, then i;octet. Success is always true and Value is untouched.
		/// </summary>
		protected internal void DoCardSupportedCollationSetReadValue(object Sender, string URL, string NS, string Name, ref string Value, 
			SBXMLCore.TElXMLDOMElement Element, ref bool Success)
		{
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump)
                if (Element.OwnerDocument != null)
                    SBDumper.__Global.Dumper.WriteString(
                        SBDumper.TSBDumperDetailLevel.ddlTrace, 
                        this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoCardSupportedCollationSetReadValue", "Element OwnerDocument: " +
                        Element.OwnerDocument.InnerXML);

            SBXMLCore.TElXMLDOMDocument doc = Element.OwnerDocument;

            SBXMLCore.TElXMLDOMElement collation = doc.CreateElementNS("urn:ietf:params:xml:ns:carddav",
                AppendPrefix("urn:ietf:params:xml:ns:carddav", "supported-collation"));
			collation.TextContent = "i;ascii-casemap";
			Element.AppendChild(collation);

            collation = doc.CreateElementNS("urn:ietf:params:xml:ns:carddav",
                AppendPrefix("urn:ietf:params:xml:ns:carddav", "supported-collation"));
			collation.TextContent = "i;unicode-casemap";
			Element.AppendChild(collation);

            collation = doc.CreateElementNS("urn:ietf:params:xml:ns:carddav",
                AppendPrefix("urn:ietf:params:xml:ns:carddav", "supported-collation"));
			collation.TextContent = "i;octet";
			Element.AppendChild(collation);

			Success = true;
		}

		/// <summary>
		/// Identical to the CardDAV collation handler except that the elements are created in the
		/// CalDAV namespace.
		/// </summary>
		protected internal void DoCalSupportedCollationSetReadValue(object Sender, string URL, string NS, string Name, ref string Value, 
			SBXMLCore.TElXMLDOMElement Element, ref bool Success)
		{
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump)
                if (Element.OwnerDocument != null)
                    SBDumper.__Global.Dumper.WriteString(
                        SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoCalSupportedCollationSetReadValue", "Element OwnerDocument: " +
                        Element.OwnerDocument.InnerXML);

            SBXMLCore.TElXMLDOMDocument doc = Element.OwnerDocument;

            SBXMLCore.TElXMLDOMElement collation = doc.CreateElementNS("urn:ietf:params:xml:ns:caldav",
                AppendPrefix("urn:ietf:params:xml:ns:caldav", "supported-collation"));
			collation.TextContent = "i;ascii-casemap";
			Element.AppendChild(collation);

            collation = doc.CreateElementNS("urn:ietf:params:xml:ns:caldav",
                AppendPrefix("urn:ietf:params:xml:ns:caldav", "supported-collation"));
			collation.TextContent = "i;unicode-casemap";
			Element.AppendChild(collation);

            collation = doc.CreateElementNS("urn:ietf:params:xml:ns:caldav",
                AppendPrefix("urn:ietf:params:xml:ns:caldav", "supported-collation"));
			collation.TextContent = "i;octet";
			Element.AppendChild(collation);

			Success = true;
		}

		/// <summary>
		/// Produces the address-data text for one resource. The content type read through
		/// DoReadProperty must equal "text/vcard" according to StringEquals. The file is then
		/// parsed as a vCard, the filter of the request in Param is evaluated, and on a match the
		/// card is serialized into Element's text. A non-match leaves Element empty with Success
		/// true.
		/// </summary>
		protected internal void DoAddressDataReadValue(object Sender, string URL, string NS, string Name, ref string Value, 
			SBXMLCore.TElXMLDOMElement Element, object Param, ref bool Success)
		{
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, 
                    this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoAddressDataReadValue", "URL: " + URL);

            SBVCard.TElVCard vc = null;
            byte[] vc_Data = null;
			string ct = null;
			// Reuses the server's own property reader for getcontenttype. Its Success result is
			// kept, and a failure returns at once without any closing dump.
			DoReadProperty(this, URL, "DAV:", "getcontenttype", ref ct, null, ref Success);
			if (!Success)
				return;

			if (!SBStrUtils.__Global.StringEquals(ct, "text/vcard"))
			{
				Success = false;
				return;
			}

			// The card is created before the try so the outer finally frees it on every path,
			// including the early returns inside.
			vc = new TElVCard();
			try 
			{
				System.IO.MemoryStream stream = new System.IO.MemoryStream();
				try 
				{
					// ReadAllFile fills the memory stream. The position must be reset to 0
					// afterwards, otherwise LoadFromStream would start reading at the end of the
					// stream.
					ReadAllFile(URL, stream);
					stream.Position = 0;
					try 
					{
						// A parse exception is logged and turned into Success false. Its return
						// still runs both finally blocks, so the stream and the card are freed,
						// but the closing dump at the end is skipped.
						vc.LoadFromStream(stream);
					} 
					catch (Exception tmpException) 
					{
						if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump)
							SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoAddressDataReadValue", tmpException);
						Success = false;
						return;
					}
				} 
				finally 
				{
					object tempObject = stream;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					stream = (System.IO.MemoryStream)tempObject;
				}
                
                // Param carries the address-book request. The filter verdict is stored back on it
                // in EvaluationResult, so the caller can tell a non-matching card from a failed
                // read.
                TElWebDAVAddressBookRequest req = Param as TElWebDAVAddressBookRequest;

                req.EvaluationResult = EvaluateFilter(vc, req);
				if (req.EvaluationResult)
				{
					// When the request does not ask for all properties, req.Names is converted to
					// a string list and assigned to vc.Include before saving. The temporary list
					// is freed right after the assignment.
					if(!req.AllProp)
					{
						SBStringList.TElStringList sl = StringToStringList(req.Names);
						try
						{
							vc.Include.Assign(sl);
						}
						finally
						{
							object tempObject2 = sl;
							SBUtils.__Global.FreeAndNil(ref tempObject2);
							sl = (SBStringList.TElStringList)tempObject2;
						}
					}

					// A second stream, reusing the variable, receives the serialized card. The
					// first stream has already been freed by the inner finally block.
					stream = new System.IO.MemoryStream();
					try 
					{
						vc.SaveToStream(stream);
						stream.Position = 0;
                        
						// The buffer is sized to the stream's full length and filled in one Read
						// from position 0. The length is cast to int.
						SBUtils.__Global.SetLength(ref vc_Data, (int) stream.Length);
						stream.Read(vc_Data, 0, vc_Data != null ? vc_Data.Length : 0);
					} 
					finally 
					{
						object tempObject3 = stream;
						SBUtils.__Global.FreeAndNil(ref tempObject3);
						stream = (System.IO.MemoryStream)tempObject3;
					}

					// The bytes are decoded as UTF-8 into Element's text, then the buffer is
					// released. On this path Success keeps the true value that DoReadProperty set.
					Element.TextContent = SBStrUtils.__Global.UTF8ToStr(vc_Data);

                    SBUtils.__Global.ReleaseArray(ref vc_Data);
                }
                else
                    Success = true;
            }
            finally 
			{
				object tempObject4 = vc;
				SBUtils.__Global.FreeAndNil(ref tempObject4);
				vc = (SBVCard.TElVCard)tempObject4;
			}

            // Reached only on paths that did not return early: a match that was serialized, or a
            // non-match that was reported with Success true.
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump)
            {
                if (Element != null)
                    SBDumper.__Global.Dumper.WriteString(
                        SBDumper.TSBDumperDetailLevel.ddlDebug, 
                        this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoAddressDataReadValue", "Element TextContent: " + Element.TextContent);

                SBDumper.__Global.Dumper.WriteString(
                    SBDumper.TSBDumperDetailLevel.ddlDebug, 
                    this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoAddressDataReadValue", "Success: " + SBUtils.__Global.SBBoolToStr(Success));
            }
        }

		/// <summary>
		/// Works like the address-data handler but requires content type "text/calendar" and parses
		/// the resource into a TElVCalendar. A non-match returns early with Success true. The
		/// closing dump sits in the outer finally block, so it also runs after a parse failure or a
		/// non-match.
		/// </summary>
		protected internal void DoCalendarDataReadValue(object Sender, string URL, string NS, string Name, ref string Value, 
			SBXMLCore.TElXMLDOMElement Element, object Param, ref bool Success)
		{
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, 
                    this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoCalendarDataReadValue", "URL: " + URL);

			string ct = null;
			DoReadProperty(this, URL, "DAV:", "getcontenttype", ref ct, null, ref Success);
			if (!Success)
				return;

			if (!SBStrUtils.__Global.StringEquals(ct, "text/calendar"))
			{
				Success = false;
				return;
			}

			SBVCard.TElVCalendar vc = new TElVCalendar();
			try 
            {                
				// The stream is freed by its own finally block before filtering starts, so
				// everything after this point works only on the parsed calendar.
				System.IO.MemoryStream stream = new System.IO.MemoryStream();
				try 
				{
					ReadAllFile(URL, stream);
					stream.Position = 0;
					try 
					{
						vc.LoadFromStream(stream);
					} 
					catch (Exception tmpException) 
					{
                        if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump)
							SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoCalendarDataReadValue", tmpException);
						Success = false;
						return;
					}
				} 
				finally 
				{
					object tempObject = stream;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					stream = (System.IO.MemoryStream)tempObject;
				}

                // Param carries the calendar request. EvaluationResult is written back to it
                // before Element is touched.
                TElWebDAVCalendarRequest req = Param as TElWebDAVCalendarRequest;

                req.EvaluationResult = EvaluateFilter(vc, req);
				if (!req.EvaluationResult)
				{
					Success = true;
					return;
				}

				// The list is always created and freed here. It is only built from
				// BuildCompPropList and assigned to vc.Include when the request names a Comp that
				// is not AllComp. Otherwise the calendar is saved without any restriction.
				SBStringList.TElStringList sl = new SBStringList.TElStringList();
				try 
				{
					if(req.Comp != null && !req.Comp.AllComp)
					{
						BuildCompPropList(req.Comp, sl);
						vc.Include.Assign(sl);
					}
				} 
				finally 
				{
					object tempObject2 = sl;
					SBUtils.__Global.FreeAndNil(ref tempObject2);
					sl = (SBStringList.TElStringList)tempObject2;
				}

				// The calendar serializes straight to a string, unlike the vCard path, which goes
				// through a byte stream and UTF-8 decoding.
				Element.TextContent = vc.SaveToString();
			} 
			finally 
			{
				object tempObject3 = vc;
				SBUtils.__Global.FreeAndNil(ref tempObject3);
				vc = (SBVCard.TElVCalendar)tempObject3;

                // Because this dump sits inside the finally block, it also reports the Success
                // false of a parse failure and the non-match case, which the address-data handler
                // does not log.
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump)
                {
                    if (Element != null)
                        SBDumper.__Global.Dumper.WriteString(
                            SBDumper.TSBDumperDetailLevel.ddlDebug, 
                            this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoCalendarDataReadValue", "Element TextContent: " + Element.TextContent);
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, 
                        this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoCalendarDataReadValue", "Success: " + SBUtils.__Global.SBBoolToStr(Success));
                }
            }            
        }

		/// <summary>
		/// Sets content-type "text/calendar" and version "2.0" as CalDAV-namespace attributes on
		/// Element itself. The address-data counterpart instead appends child elements. Success is
		/// always true.
		/// </summary>
		protected internal void DoSupportedCalendarDataReadValue(object Sender, string URL, string NS, string Name, ref string Value, 
			SBXMLCore.TElXMLDOMElement Element, ref bool Success)
		{
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump)
                if (Element != null)
                    SBDumper.__Global.Dumper.WriteString(
                        SBDumper.TSBDumperDetailLevel.ddlTrace, 
                        this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoSupportedCalendarDataReadValue", "Element: " +
                        Element.InnerXML);

            Element.SetAttributeNS("urn:ietf:params:xml:ns:caldav", "content-type", "text/calendar");
			Element.SetAttributeNS("urn:ietf:params:xml:ns:caldav", "version", "2.0");

			Success = true;
		}

		/// <summary>
		/// Appends five CalDAV comp children in a fixed order: VEVENT, VTODO, VJOURNAL, VFREEBUSY,
		/// VTIMEZONE. Each child's name attribute is set through SetAttribute without a namespace.
		/// Success is always true.
		/// </summary>
		protected internal void DoSupportedCalendarComponentSetReadValue(object Sender, string URL, string NS, string Name, ref string Value, 
			SBXMLCore.TElXMLDOMElement Element, ref bool Success)
		{
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump)
                if (Element.OwnerDocument != null)
                    SBDumper.__Global.Dumper.WriteString(
                        SBDumper.TSBDumperDetailLevel.ddlTrace, 
                        this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoSupportedCalendarComponentSetReadValue", "Element OwnerDocument: " +
                        Element.OwnerDocument.InnerXML);

            SBXMLCore.TElXMLDOMDocument doc = Element.OwnerDocument;

			SBXMLCore.TElXMLDOMElement comp = doc.CreateElementNS("urn:ietf:params:xml:ns:caldav",
                AppendPrefix("urn:ietf:params:xml:ns:caldav", "comp"));
			comp.SetAttribute("name", "VEVENT");
			Element.AppendChild(comp);

			comp = doc.CreateElementNS("urn:ietf:params:xml:ns:caldav",
                AppendPrefix("urn:ietf:params:xml:ns:caldav", "comp"));
			comp.SetAttribute("name", "VTODO");
			Element.AppendChild(comp);

			comp = doc.CreateElementNS("urn:ietf:params:xml:ns:caldav",
                AppendPrefix("urn:ietf:params:xml:ns:caldav", "comp"));
            comp.SetAttribute("name", "VJOURNAL");
			Element.AppendChild(comp);

			comp = doc.CreateElementNS("urn:ietf:params:xml:ns:caldav",
                AppendPrefix("urn:ietf:params:xml:ns:caldav", "comp"));
			comp.SetAttribute("name", "VFREEBUSY");
			Element.AppendChild(comp);

			comp = doc.CreateElementNS("urn:ietf:params:xml:ns:caldav",
                AppendPrefix("urn:ietf:params:xml:ns:caldav", "comp"));
			comp.SetAttribute("name", "VTIMEZONE");
			Element.AppendChild(comp);

			Success = true;
		}

		/// <summary>
		/// Reports CalDAVOptions.MinDateTime as an XML date-time string, regardless of URL. Success
		/// is always true.
		/// </summary>
		protected internal void DoMinDataTimeReadValue(object Sender, string URL, string NS, string Name, ref string Value, 
			SBXMLCore.TElXMLDOMElement Element, ref bool Success)
		{
			Value = SBXMLUtils.__Global.DateTimeToXMLString(CalDAVOptions.MinDateTime);
			Success = true;

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump)
                SBDumper.__Global.Dumper.WriteString(
                    SBDumper.TSBDumperDetailLevel.ddlDebug, 
                    this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoMinDataTimeReadValue", "Value: " + Value);
        }

		/// <summary>
		/// The upper-bound counterpart: CalDAVOptions.MaxDateTime is formatted the same way, and
		/// Success is always true.
		/// </summary>
		protected internal void DoMaxDataTimeReadValue(object Sender, string URL, string NS, string Name, ref string Value, 
			SBXMLCore.TElXMLDOMElement Element, ref bool Success)
		{
			Value = SBXMLUtils.__Global.DateTimeToXMLString(CalDAVOptions.MaxDateTime);
			Success = true;

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump)
                SBDumper.__Global.Dumper.WriteString(
                    SBDumper.TSBDumperDetailLevel.ddlDebug, 
                    this.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoMaxDataTimeReadValue", "Value: " + Value);
        }
	}
}
