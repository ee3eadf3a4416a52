/*
 * Builds and runs the per-request pipeline of a WebDAV server that sits on an HTTP server.
 * SetupStandardProperties and SetupStandardMimeTypes fill the registered property list and the
 * extension-to-MIME map, and IntProcessHeaders later refuses to serve a request unless the first
 * ten standard DAV: properties are present. For each request, IntProcessHeaders resets the shared
 * per-request fields and runs the accept hook. IntProcessBodyPart then either buffers body chunks
 * in FData or streams them to an open file. IntBodyReceived hands any buffered body to OnRequest
 * and, for authorized requests with a body, processes the request and sends the response.
 */
using System;
using SBWebDAVCommon;
using SBHTTPSServer;
using SBCustomFSAdapter;
using SBWebDAVACL;
using SBWebDAVCalendar;
using SBUtils;
using SBBaseClasses;
using SBHashFunction;
using SBStringList;
using SBStrUtils;
using SBLists;

namespace SBWebDAVServer
{
	public partial class TElWebDAVServer : SBBaseClasses.TElTransportControlBase
	{
		/// <summary>
		/// Rebuilds FPropList from scratch: it frees and removes every registered property, then
		/// adds the core DAV: properties and the optional groups. Which groups appear depends on
		/// FMSCompatible, whether FOnQueryQuota is assigned, and the ACL, CardDAV and CalDAV
		/// options as they stand when this runs. Options changed later have no effect until the
		/// method is called again.
		/// </summary>
		protected internal void SetupStandardProperties()
		{
			TElWebDAVServer localThis = this;
			if ((SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == 0)))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, localThis.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "SetupStandardProperties", "Setup standard properties");
			SBWebDAVServer.TElWebDAVProperty prop;
			int i = 0;
			// The upper bound is computed once, before any property is freed, so the loop visits
			// each entry that existed at the start.
			int stop = (FPropList.Count - 1);
			while (i <= stop)
			{
				prop = FPropList[i] as SBWebDAVServer.TElWebDAVProperty;
				object TempObjProp0 = prop;
				// FreeAndNil works on an object reference, so the property goes through a
				// temporary and is cast back. The list entry itself still points at the freed
				// object until Clear runs.
				SBUtils.__Global.FreeAndNil(ref TempObjProp0);
				prop = (SBWebDAVServer.TElWebDAVProperty)((SBWebDAVServer.TElWebDAVProperty)TempObjProp0);
				i++;
			}
			// Clearing after the free loop removes the freed entries, so no later lookup can reach
			// a disposed property.
			FPropList.Clear();
			// displayname is the only property in this method that gets Search set and a
			// Description.
			prop = new SBWebDAVServer.TElWebDAVProperty(this, "DAV:", "displayname", true, false, false, false, false, false, false, true);
			prop.Search = true;
			prop.Description = "Full name";
			localThis.AddProperty(prop);
			// These properties are built with this as their first argument and get no handlers
			// here. How their values are read and stored is left to whatever the constructor wires
			// up for that argument.
			localThis.AddProperty(new SBWebDAVServer.TElWebDAVProperty(this, "DAV:", "getcontentlanguage", true, false, false, false, false, false, false, true));
			localThis.AddProperty(new SBWebDAVServer.TElWebDAVProperty(this, "DAV:", "getcontenttype", true, false, false, false, false, false, false, true));
			localThis.AddProperty(new SBWebDAVServer.TElWebDAVProperty(this, "DAV:", "getetag", true, false, false, false, false, false, false, true));
			// From here on, properties built with null as the first argument get their read, write
			// and remove behaviour only from the handlers attached explicitly right after
			// construction.
			prop = new SBWebDAVServer.TElWebDAVProperty(null, "DAV:", "creationdate", true, true, false, false, false, false, false, false);
			prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoCreationDateReadValue);
			prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoCreationDateWriteValue);
			prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
			localThis.AddProperty(prop);
			prop = new SBWebDAVServer.TElWebDAVProperty(null, "DAV:", "getlastmodified", true, true, false, false, false, false, false, false);
			prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoLastModifiedReadValue);
			prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoLastModifiedWriteValue);
			prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
			localThis.AddProperty(prop);
			prop = new SBWebDAVServer.TElWebDAVProperty(null, "DAV:", "getcontentlength", true, true, false, false, false, false, false, false);
			prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoContentLengthReadValue);
			prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
			prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
			localThis.AddProperty(prop);
			// resourcetype, lockdiscovery and supportedlock have the third flag set, unlike the
			// date and length properties above. Their writes and removals go to the same shared
			// stub handlers.
			prop = new SBWebDAVServer.TElWebDAVProperty(null, "DAV:", "resourcetype", true, true, true, false, false, false, false, false);
			prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoResourceTypeReadValue);
			prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
			prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
			localThis.AddProperty(prop);
			prop = new SBWebDAVServer.TElWebDAVProperty(null, "DAV:", "lockdiscovery", true, true, true, false, false, false, false, false);
			prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoLockdiscoveryReadValue);
			prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
			prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
			localThis.AddProperty(prop);
			prop = new SBWebDAVServer.TElWebDAVProperty(null, "DAV:", "supportedlock", true, true, true, false, false, false, false, false);
			prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoSupportedlockReadValue);
			prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
			prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
			localThis.AddProperty(prop);
			// These properties are in the urn:schemas-microsoft-com: namespace and are registered
			// only when MS compatibility is on. Each is built with this and then has its read
			// handler swapped.
			if (FMSCompatible)
			{
				prop = new SBWebDAVServer.TElWebDAVProperty(this, "urn:schemas-microsoft-com:", "Win32FileAttributes", true, false, false, false, false, false, false, true);
				// Detaching DoReadProperty before attaching the Win32 handler leaves only the
				// dedicated handler to answer reads of this property. C# ignores the -= if that
				// handler was never attached.
				prop.OnReadValue -= DoReadProperty;
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoWin32FileAttributesReadValue);
				localThis.AddProperty(prop);
				// Unlike Win32FileAttributes, the three Win32 time properties pass false as their
				// first flag.
				prop = new SBWebDAVServer.TElWebDAVProperty(this, "urn:schemas-microsoft-com:", "Win32CreationTime", false, false, false, false, false, false, false, true);
				prop.OnReadValue -= DoReadProperty;
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoWin32CreationTimeReadValue);
				localThis.AddProperty(prop);
				prop = new SBWebDAVServer.TElWebDAVProperty(this, "urn:schemas-microsoft-com:", "Win32LastAccessTime", false, false, false, false, false, false, false, true);
				prop.OnReadValue -= DoReadProperty;
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoWin32LastAccessTimeReadValue);
				localThis.AddProperty(prop);
				prop = new SBWebDAVServer.TElWebDAVProperty(this, "urn:schemas-microsoft-com:", "Win32LastModifiedTime", false, false, false, false, false, false, false, true);
				prop.OnReadValue -= DoReadProperty;
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoWin32LastModifiedTimeReadValue);
				localThis.AddProperty(prop);
			}
			// The quota properties are registered only when a quota query handler is assigned, so
			// clients see them only when the host can answer them.
			if (FOnQueryQuota != null)
			{
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "DAV:", "quota-available-bytes", true, true, false, false, false, false, false, false);
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoQuotaAvailableReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "DAV:", "quota-used-bytes", true, true, false, false, false, false, false, false);
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoQuotaUsedReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
			}
			// The ACL group needs both UseACL and a principal backend. With either one missing,
			// none of these properties is registered.
			if (localThis.ACLOptions.UseACL && localThis.ACLOptions.PrincipalBackend != null)
			{
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "DAV:", "alternate-URI-set", true, true, true, false, true, false, false, false);
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoAltURISetReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "DAV:", "principal-URL", true, true, true, true, true, false, false, false);
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoPrincipalURLReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "DAV:", "group-member-set", true, true, true, false, true, false, false, false);
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoGroupMemberSetReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "DAV:", "group-membership", true, true, true, false, true, false, false, false);
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoGroupMembershipReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
				// owner and group set the fourth flag, as principal-URL does. The other ACL
				// properties in this group leave it false.
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "DAV:", "owner", true, true, true, true, false, false, false, false);
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoOwnerReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "DAV:", "group", true, true, true, true, false, false, false, false);
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoGroupReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "DAV:", "current-user-privilege-set", true, true, true, false, false, false, false, false);
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoCurrentUserPrivilegeSetReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "DAV:", "supported-privilege-set", true, true, true, false, false, false, false, false);
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoSupportedPrivilegeSetReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "DAV:", "acl-restrictions", true, true, true, false, false, false, false, false);
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoAclRestrictionsReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
				// acl is the only ACL property with its own write handler (DoAclWriteValue). Every
				// other one in this group writes through the stub.
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "DAV:", "acl", true, true, true, false, false, false, false, false);
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoAclReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoAclWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "DAV:", "inherited-acl-set", true, true, true, false, false, false, false, false);
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoInheritedAclSetReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "DAV:", "principal-collection-set", true, true, true, false, false, false, false, false);
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoPrincipalCollectionSetReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "DAV:", "supported-report-set", true, true, true, false, false, false, false, false);
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoSupportedReportSetReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "DAV:", "current-user-principal", true, true, true, false, false, false, false, false);
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoCurrentUserPrincipalReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
			}
			// CardDAV properties use the urn:ietf:params:xml:ns:carddav namespace. Most set the
			// sixth flag, which the CalDAV group leaves false and replaces with the seventh.
			if (localThis.CardDAVOptions.UseCardDAV)
			{
				prop = new SBWebDAVServer.TElWebDAVProperty(this, "urn:ietf:params:xml:ns:carddav", "addressbook-description", true, false, false, false, false, true, false, true);
				localThis.AddProperty(prop);
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "urn:ietf:params:xml:ns:carddav", "supported-address-data", true, true, true, false, false, true, false, false);
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoSupportedAddressDataReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "urn:ietf:params:xml:ns:carddav", "max-resource-size", true, true, false, false, false, true, false, false);
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoMaxCardResourceSizeReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "urn:ietf:params:xml:ns:carddav", "addressbook-home-set", true, true, true, true, true, false, false, false);
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoAddressBookHomeSetReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
				// principal-address is built with this like the handler-less properties, yet it
				// also gets explicit read, write and remove handlers.
				prop = new SBWebDAVServer.TElWebDAVProperty(this, "urn:ietf:params:xml:ns:carddav", "principal-address", true, true, true, true, true, false, false, false);
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoPrincipalAddressReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "urn:ietf:params:xml:ns:carddav", "supported-collation-set", true, true, true, false, false, false, false, false);
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoCardSupportedCollationSetReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
				// address-data is read through OnReadExValue rather than OnReadValue, so its read
				// handler has a different signature from the rest.
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "urn:ietf:params:xml:ns:carddav", "address-data", true, true, true, false, false, false, false, false);
				prop.OnReadExValue += new SBWebDAVServer.TSBWebDAVPropertyReadExValueEvent(DoAddressDataReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
			}
			// The CalDAV group mirrors the CardDAV one. The first two properties are built with
			// this and get no handlers, and the rest get explicit read handlers and the shared
			// stubs.
			if (localThis.CalDAVOptions.UseCalDAV)
			{
				prop = new SBWebDAVServer.TElWebDAVProperty(this, "urn:ietf:params:xml:ns:caldav", "calendar-description", true, false, false, false, false, false, true, true);
				localThis.AddProperty(prop);
				prop = new SBWebDAVServer.TElWebDAVProperty(this, "urn:ietf:params:xml:ns:caldav", "calendar-timezone", true, false, false, false, false, false, true, true);
				localThis.AddProperty(prop);
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "urn:ietf:params:xml:ns:caldav", "supported-calendar-data", true, true, true, false, false, false, true, false);
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoSupportedCalendarDataReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "urn:ietf:params:xml:ns:caldav", "supported-calendar-component-set", true, true, true, false, false, false, true, false);
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoSupportedCalendarComponentSetReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "urn:ietf:params:xml:ns:caldav", "max-resource-size", true, true, false, false, false, false, true, false);
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoMaxCalResourceSizeReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "urn:ietf:params:xml:ns:caldav", "min-date-time", true, true, false, false, false, false, true, false);
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoMinDataTimeReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "urn:ietf:params:xml:ns:caldav", "max-date-time", true, true, false, false, false, false, true, false);
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoMaxDataTimeReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "urn:ietf:params:xml:ns:caldav", "max-instances", true, true, false, false, false, false, true, false);
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoMaxInstancesReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "urn:ietf:params:xml:ns:caldav", "max-attendees-per-instance", true, true, false, false, false, false, true, false);
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoMaxAttendeesPerInstanceReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "urn:ietf:params:xml:ns:caldav", "calendar-home-set", true, true, true, false, true, false, false, false);
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoCalendarHomeSetReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
				// supported-collation-set has the same local name as the CardDAV one but a
				// different namespace. When both protocols are enabled, both entries are
				// registered and stay distinct.
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "urn:ietf:params:xml:ns:caldav", "supported-collation-set", true, true, true, false, false, false, true, false);
				prop.OnReadValue += new SBWebDAVServer.TSBWebDAVPropertyReadValueEvent(DoCalSupportedCollationSetReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
				// Like address-data, calendar-data is read through OnReadExValue, and its seventh
				// flag is false, unlike the rest of the CalDAV group.
				prop = new SBWebDAVServer.TElWebDAVProperty(null, "urn:ietf:params:xml:ns:caldav", "calendar-data", true, true, true, false, false, false, false, false);
				prop.OnReadExValue += new SBWebDAVServer.TSBWebDAVPropertyReadExValueEvent(DoCalendarDataReadValue);
				prop.OnWriteValue += new SBWebDAVServer.TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new SBWebDAVServer.TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				localThis.AddProperty(prop);
			}
		}

		/// <summary>
		/// Adds the built-in extension-to-MIME mappings. Entries are appended, and the map is not
		/// cleared first.
		/// </summary>
		protected internal void SetupStandardMimeTypes()
		{
			TElWebDAVServer localThis = this;
			if ((SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == 0)))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, localThis.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "SetupStandardMimeTypes", "Setup standard MimeTypes");
			// Each entry is a name=value string with the extension on the left and the content
			// type on the right. For example, "jpg=image/jpeg" maps .jpg files to image/jpeg.
			FMIMETypesMap.Add("txt=text/plain");
			FMIMETypesMap.Add("html=text/html");
			FMIMETypesMap.Add("rtf=text/rtf");
			FMIMETypesMap.Add("xml=text/xml");
			FMIMETypesMap.Add("pdf=application/pdf");
			FMIMETypesMap.Add("zip=application/zip");
			FMIMETypesMap.Add("png=image/png");
			FMIMETypesMap.Add("jpg=image/jpeg");
			FMIMETypesMap.Add("vcf=text/vcard");
			FMIMETypesMap.Add("ics=text/calendar");
		}

		/// <summary>
		/// Runs once per request, after its headers arrive and before any body part. It validates
		/// the server setup, resets all per-request state, and lets OnBeforeRequest accept or
		/// reject the request. Accepted is reported back to the caller, and a rejection is answered
		/// at once.
		/// </summary>
		protected internal void IntProcessHeaders(SBHTTPSServer.TElHTTPServerRequestParams RequestInfo, bool SendHeaders, ref bool Accepted)
		{
			TElWebDAVServer localThis = this;
			// Only whether an Authorization header is present gets logged, as "(hidden)" or an
			// empty string. The credential value itself never reaches the dump.
			if ((SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == 0)))
			{
				if (RequestInfo != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, localThis.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "IntProcessHeaders", "RequestInfo URL: " + RequestInfo.URL);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, localThis.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "IntProcessHeaders", "RequestInfo RequireAuth: " + SBUtils.__Global.SBBoolToStr(RequestInfo.RequireAuth));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, localThis.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "IntProcessHeaders", "RequestInfo Authorization: " + (SBStrUtils.__Global.StringIsEmpty(RequestInfo.Authorization) ? "" : "(hidden)"));
				}
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, localThis.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "IntProcessHeaders", "SendHeaders: " + SBUtils.__Global.SBBoolToStr(SendHeaders));
			}
			FSendHeaders = SendHeaders;
			// A missing file system adapter is a configuration error, so it throws instead of
			// sending an HTTP status.
			if (FFSAdapter == null)
				throw new SBWebDAVCommon.EElWebDAVServerError("FileSystemAdapter property is not set");
			int i;
			// Checks indices 0 to 9 of WebDAVStandardProperties in the DAV: namespace. If any one
			// of them has been removed from the property list, the request is refused with an
			// exception.
			int stop_4 = 10;
			i = 1;
			while (i <= stop_4)
			{
				if (localThis.GetProperty("DAV:", SBWebDAVCommon.__Global.WebDAVStandardProperties[i - 1]) == null)
					throw new SBWebDAVCommon.EElWebDAVServerError("Not all standard WebDAV property classes set");
				i++;
			}
			// The current request and a fresh response object become shared state that the body
			// and processing methods below read and fill.
			FCurrentRequest = RequestInfo;
			FCurrentResponse = new SBHTTPSServer.TElHTTPServerResponseParams();
			// The URL is reduced to its path first and then decoded, so later lookups compare
			// plain decoded paths.
			FCurrentRequest.URL = SBEncoding.__Global.URLDecode(SBWebDAVCommon.__Global.URLExtractPath(FCurrentRequest.URL), false);
			// Every per-request field is reset here, so nothing from a previous request on this
			// server instance leaks into this one.
			FCurrentResponse.ContentLength = 0;
			FCurrentResponse.UseChunkedTransfer = false;
			// FData is emptied, so a bodyless request reaches OnRequest below with an empty
			// stream.
			FData.SetLength(0);
			FResponse.SetLength(0);
			FSkipData = false;
			FPutStarted = false;
			FPutURL = "";
			FPutVCard = false;
			FPutCal = false;
			FUploaded = 0;
			// An upload limit of -1 means no limit. IntProcessBodyPart only trims writes when the
			// value is 0 or above.
			FUploadLimit = -1;
			FRespXML = SBStrUtils.__Global.EmptyString;
			FCurrentFile = null;
			FCurrentLock = null;
			FRedirectToCalendar = false;
			FRedirectToAddressBook = false;
			// The running hash restarts, so it covers only the bytes this request writes to a
			// file.
			FCurrentHash.Reset();
			Accepted = true;
			// 403 is the status a rejection uses unless OnBeforeRequest sets another code through
			// its ref parameter.
			int statusCode = 403;
			string message = SBStrUtils.__Global.EmptyString;
			// When authentication is required but no Authorization header came, the stored user
			// name is released, so an earlier request's identity is not reused.
			if (FCurrentRequest.RequireAuth && SBStrUtils.__Global.StringIsEmpty(FCurrentRequest.Authorization))
			{
				SBUtils.__Global.ReleaseString(ref FUsername);
			}
			// The hook can flip Accepted and supply the status code and reason phrase used for the
			// rejection response.
			if (FOnBeforeRequest != null)
				FOnBeforeRequest(this, FCurrentRequest, ref Accepted, ref statusCode, ref message);
			if ((SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == 0)))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, localThis.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "IntProcessHeaders", "Accepted: " + SBUtils.__Global.SBBoolToStr(Accepted));
			// On rejection the response goes out immediately.
			if (!Accepted)
			{
				localThis.DoStatusCode(statusCode);
				FCurrentResponse.ReasonPhrase = message;
				localThis.SendResponse();
				// Setting FSkipData makes IntProcessBodyPart ignore any body that still arrives
				// for the rejected request.
				FSkipData = true;
				return ;
			}
			// A request with no body (ContentLength 0 or less and not chunked) gets OnRequest
			// here, because IntBodyReceived fires it only for requests that carried a body.
			if (FOnRequest != null && (FCurrentRequest.ContentLength <= 0) && !FCurrentRequest.Chunked)
				FOnRequest(this, FCurrentRequest, FData);
		}

		/// <summary>
		/// Handles one chunk of the request body. While no file PUT is in progress, or the PUT is a
		/// vCard or calendar upload, chunks are collected in FData. Otherwise each chunk goes
		/// straight to FCurrentFile through the adapter, trimmed to the remaining upload limit and
		/// hashed as it is written.
		/// </summary>
		protected internal void IntProcessBodyPart(byte[] Buffer)
		{
			TElWebDAVServer localThis = this;
			int toWrite;
			int written;
			int res = 0;
			if ((SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == 0)))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, localThis.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "IntProcessBodyPart", "Buffer:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, localThis.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "IntProcessBodyPart", Buffer, 0, (Buffer != null)?((System.Array)Buffer).Length:0);
			}
			// Once skipping is set by a rejection, a failed write or an exhausted limit, the rest
			// of the body is dropped silently.
			if (FSkipData)
				return ;
			// The condition reduces to: buffer unless a PUT has started and is neither a vCard nor
			// a calendar upload. A null buffer writes zero bytes.
			if (!FPutStarted || FPutStarted && FPutVCard || FPutStarted && FPutCal)
				FData.Write(Buffer, 0, (Buffer != null)?((System.Array)Buffer).Length:0);
			else
			{
				// With no limit (-1), the whole chunk is written.
				if (FUploadLimit == -1)
					toWrite = (Buffer != null)?((System.Array)Buffer).Length:0;
				else
				{
					// A limit already at 0 means earlier chunks used it up, so this and every
					// later chunk is skipped.
					if (FUploadLimit == 0)
					{
						FSkipData = true;
						return ;
					}
					// The chunk is cut to what the limit still allows, and the limit shrinks by
					// that amount. For example, a limit of 1000 with a 4096-byte chunk writes 1000
					// bytes and leaves 0, so the next chunk takes the skip branch above.
					toWrite = (int)SBUtils.__Global.Min(FUploadLimit, (Buffer != null)?((System.Array)Buffer).Length:0);
					FUploadLimit = FUploadLimit - toWrite;
				}
				// The adapter reports its status through res and returns the number of bytes it
				// actually wrote. Both are checked below.
				written = FFSAdapter.FileWrite(FCurrentFile, Buffer, 0, toWrite, ref res);
				// Adapter result code 103456 is answered with 507 and a DAV: error body, and the
				// rest of the upload is skipped.
				if (res == 103456)
				{
					localThis.DoStatusCode(507);
					FRespXML = "<?xml version=\"1.0\"?><error xmlns=\"DAV:\"><quota-not-exceeded/></error>";
					FSkipData = true;
				}
				else
					if (res != 0 || !(written == toWrite))
					{
						// Any other nonzero result, or a short write, becomes 500 and stops
						// further writes.
						localThis.DoStatusCode(500);
						FSkipData = true;
					}
					else
					{
						// Only fully written chunks feed the hash and the uploaded byte count, so
						// both match what is in the file.
						FCurrentHash.Update(Buffer, 0, toWrite);
						FUploaded = FUploaded + toWrite;
					}
			}
		}

		/// <summary>
		/// Runs after the whole body has arrived. It fires OnRequest for requests that carried a
		/// body and, when the request is authorized and not skipped, processes it and sends the
		/// response. For a bodyless request it does nothing.
		/// </summary>
		protected internal void IntBodyReceived()
		{
			TElWebDAVServer localThis = this;
			// FData is rewound, so OnRequest and ProcessRequest read the buffered body from its
			// start rather than from the end, where the writes left it.
			FData.Position = 0;
			// OnRequest fires here only for requests that carried a body. For requests with no
			// body it has already fired in IntProcessHeaders.
			if (FOnRequest != null && (FCurrentRequest.ContentLength > 0 || FCurrentRequest.Chunked))
				FOnRequest(this, FCurrentRequest, FData);
			// A rejected request or one whose upload failed has FSkipData set, so it is not
			// processed a second time here.
			if ((FCurrentRequest.ContentLength > 0 || FCurrentRequest.Chunked) && localThis.IsAuthorized() && !FSkipData)
			{
				localThis.ProcessRequest();
				localThis.SendResponse();
			}
		}
	}

}
