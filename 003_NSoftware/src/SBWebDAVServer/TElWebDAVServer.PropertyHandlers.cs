/*
 * Implements the server's per-property callbacks: reading a whole file into memory, choosing which
 * registered properties apply to a resource, and reading, writing and removing dead properties
 * kept as tags through the file-system adapter FFSAdapter. Most handlers follow one path: log the
 * inputs when the dumper is active, classify the URL with ResourceType, then either answer from
 * the principal backend and the ACLOptions events, or hand a key built from namespace and name to
 * FFSAdapter. Write, read and remove build the same key, so they address the same stored value.
 * Several handlers fill the XML element passed in rather than returning a string, and each reports
 * its outcome through the Success ref parameter.
 */
using System;
using System.Collections;
using System.IO;

using SBBaseClasses;
using SBWebDAVCommon;
using SBConstants;
using SBUtils;
using SBDumper;
using SBASN1;
using SBASN1Tree;
using SBDERUtils;
using SBSiTrPolicy;
using SBHTTPConnectionServer;
using SBHTTPCommon;
using SBHTTPConst;
using SBHTTPAuth;
using SBSimpleServer;
using SBWebConnectionServer;
using SBWebServer;
using SBX509;
using SBLDAPMessages;
using SBLDAPClient;
using SBHTTP2Tunnel;
using SBCustomFSAdapter;
using SBWebDAVServer;
using SBXMLCore;

namespace SBWebDAVServer
{
	public partial class TElWebDAVServer : TElTransportControlBase
	{

		/// <summary>
		/// Appends every byte of the resource at URL to Strm, reading in 100 KB chunks, and returns
		/// true only if the open and every read succeed. Strm is neither cleared nor rewound, so
		/// data goes in at its current position.
		/// </summary>
		protected internal bool ReadAllFile(string URL, MemoryStream Strm)
		{
			bool ReadAllFile = false;
			TElWebDAVServer _self = this;
			object FP = null;
			int RL;
			byte[] Buf = null;
			int FSResult = 0;
			if (SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == 0))
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ReadAllFile", "URL: " + URL);
			ReadAllFile = false;
			// A nonzero open result returns false before the buffer exists, so the finally block,
			// and with it FileClose, is not entered on this path.
			if (FFSAdapter.FileOpen(URL, 1, TSBFileShareMode.ssmDenyWrite, ref FP) != 0)
				return ReadAllFile;
			try
			{
				// The 102400-byte buffer is reused for every read. For a 130,000-byte file, the
				// first read returns 102,400 and the second 27,600, and each is written with its
				// own RL. The third read returns 0, which ends the loop.
				SBUtils.__Global.SetLength(ref Buf, 102400);
				do
				{
					// A nonzero FSResult returns false at once. Chunks already written stay in
					// Strm, so callers must not rely on its content after a false result.
					RL = FFSAdapter.FileRead(FP, Buf, 0, ((System.Array)Buf).Length, ref FSResult);
					if (FSResult != 0)
						return ReadAllFile;
					if (RL > 0)
						Strm.Write(Buf, 0, RL);
				}
				while (!(RL <= 0));
			}
			finally
			{
				// Close and buffer release sit in finally, so they also run on the early return
				// after a read error.
				FFSAdapter.FileClose(FP);
				SBUtils.__Global.ReleaseArray(ref Buf);
			}
			// Reached only when the loop ended with RL <= 0 and no adapter error, which is treated
			// as end of file.
			ReadAllFile = true;
			// The dump of the whole stream runs only at trace level and can be as large as the
			// file.
			if (SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == 0) && Strm != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ReadAllFile", "Strm:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ReadAllFile", Strm);
			}
			return ReadAllFile;
		}

		/// <summary>
		/// Appends to List the entries of FPropList that apply to URL. A property flagged
		/// Principal, AddressBook or Calendar is added only when the resource has a matching kind,
		/// and a property with none of these flags is always added. Example: a Calendar-only
		/// property on an address book fails all three flag branches, and it also fails the last
		/// branch because its Calendar flag is set, so it is left out. The else-if chain adds each
		/// property at most once per call. List is not cleared first, so existing entries stay.
		/// </summary>
		protected internal void BuildPropnameList(string URL, SBLists.ArrayList List)
		{
			TElWebDAVServer _self = this;
			int I;
			int _for;
			TElWebDAVProperty Prop;
			bool isPrincipal = false;
			bool isAddressBook = false;
			bool isCalendar = false;
			if (SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == 0))
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "BuildPropnameList", "URL: " + URL);
			// ResourceType sets the three kind flags for URL, and the chain below tests them in
			// the order principal, address book, calendar.
			_self.ResourceType(URL, ref isPrincipal, ref isAddressBook, ref isCalendar);
			// With _for = Count - 1, an empty FPropList gives _for = -1, so the guard skips the
			// loop body entirely.
			_for = FPropList.Count - 1;
			I = 0;
			if (I <= _for)
				do
				{
					Prop = FPropList[I] as TElWebDAVProperty;
					if (isPrincipal && Prop.Principal)
						List.Add(Prop);
					else if (isAddressBook && Prop.AddressBook)
						List.Add(Prop);
					else if (isCalendar && Prop.Calendar)
						List.Add(Prop);
					else if (!Prop.Principal && !Prop.AddressBook && !Prop.Calendar)
						List.Add(Prop);
					I++;
				}
				while (I <= _for);
			// At debug level, logs the resulting count and each selected property's NS, Name and
			// Description.
			if (SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == 0) && List != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "BuildPropnameList", "List: " + SBStrUtils.__Global.IntToStr(List.Count));
				_for = List.Count - 1;
				I = 0;
				if (I <= _for)
					do
					{
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "BuildPropnameList", "NS : " + (List[I] as TElWebDAVProperty).NS);
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "BuildPropnameList", "Name : " + (List[I] as TElWebDAVProperty).Name);
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "BuildPropnameList", "Description : " + (List[I] as TElWebDAVProperty).Description);
						I++;
					}
					while (I <= _for);
			}
		}

		/// <summary>
		/// Stores a property value as a file tag. Principal URLs are refused with Success = false
		/// and no storage call. For other URLs the key for NS "DAV:" and Name "displayname" is
		/// "&lt;ns&gt;DAV:&lt;/ns&gt;&lt;name&gt;displayname&lt;/name&gt;", and WriteFileTag stores
		/// Value under it. Success is true only when the adapter returns 0.
		/// </summary>
		protected internal void DoWriteProperty(object Sender, string URL, string NS, string Name, string Value, ref bool Success)
		{
			TElWebDAVServer _self = this;
			string Tag;
			int FSResult;
			bool isPrincipal = false;
			if (SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == 0))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoWriteProperty", "URL: " + URL);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoWriteProperty", "NS: " + NS);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoWriteProperty", "Name: " + Name);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoWriteProperty", "Value: " + Value);
			}
			// The principal check runs before any tag is built, so principal resources never reach
			// tag storage through this handler.
			_self.ResourceType(URL, ref isPrincipal);
			if (isPrincipal)
			{
				Success = false;
				return;
			}
			// NS and Name are concatenated exactly as given. DoReadProperty and DoRemoveProperty
			// build the key the same way, so a value written here is found under the same pair.
			Tag = "<ns>" + NS + "</ns>" + "<name>" + Name + "</name>";
			FSResult = FFSAdapter.WriteFileTag(URL, Tag, Value);
			Success = FSResult == 0;
			// Adapter result 103474 is raised as EElWebDAVServerError instead of being reported
			// through Success.
			if (FSResult == 103474)
				throw new EElWebDAVServerError(178694, 103474, "FileSystemAdapter events are not set");
			SBUtils.__Global.ReleaseString(ref Tag);
			if (SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == 0))
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoWriteProperty", "Success: " + SBUtils.__Global.SBBoolToStr(Success));
		}

		/// <summary>
		/// Reads one property value. For principal URLs, a fixed set of DAV: properties is answered
		/// here. displayname and getetag come from the principal backend's record for URL and fail
		/// when no record is found. getcontentlanguage returns an empty string, getcontenttype
		/// returns "application/xml" and getcontentlength returns "0". Any other name fails. Other
		/// URLs read the stored tag under the usual key. The result always goes into Value, and
		/// Element is not used.
		/// </summary>
		protected internal void DoReadProperty(object Sender, string URL, string NS, string Name, ref string Value, TElXMLDOMElement Element, ref bool Success)
		{
			TElWebDAVServer _self = this;
			string Tag;
			int FSResult;
			bool isPrincipal = false;
			if (SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == 0))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoReadProperty", "URL: " + URL);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoReadProperty", "NS: " + NS);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoReadProperty", "Name: " + Name);
			}
			_self.ResourceType(URL, ref isPrincipal);
			if (isPrincipal)
			{
				// Success starts as true, and each branch that cannot answer sets it back to
				// false.
				Success = true;
				TElWebDAVPrincipal Principal;
				// Each branch needs both the namespace and the name to match, so a displayname in
				// a namespace other than DAV: falls through to the final else and fails.
				if (SBStrUtils.__Global.StringEquals(NS, "DAV:") && SBStrUtils.__Global.StringEquals(Name, "displayname"))
				{
					Principal = _self.ACLOptions.PrincipalBackend.FindPrincipalByURL(URL);
					if (Principal != null)
						Value = Principal.DisplayName;
					else
						Success = false;
				}
				else
					if (SBStrUtils.__Global.StringEquals(NS, "DAV:") && SBStrUtils.__Global.StringEquals(Name, "getcontentlanguage"))
						Value = SBStrUtils.__Global.EmptyString;
					else if (SBStrUtils.__Global.StringEquals(NS, "DAV:") && SBStrUtils.__Global.StringEquals(Name, "getcontenttype"))
						Value = "application/xml";
					else if (SBStrUtils.__Global.StringEquals(NS, "DAV:") && SBStrUtils.__Global.StringEquals(Name, "getcontentlength"))
						Value = "0";
					else if (SBStrUtils.__Global.StringEquals(NS, "DAV:") && SBStrUtils.__Global.StringEquals(Name, "getetag"))
					{
						Principal = _self.ACLOptions.PrincipalBackend.FindPrincipalByURL(URL);
						if (Principal != null)
							Value = Principal.ETag;
						else
							Success = false;
					}
					else
						Success = false;
			}
			else
			{
				Tag = "<ns>" + NS + "</ns>" + "<name>" + Name + "</name>";
				// The adapter fills Value through the ref argument, and Success reflects only
				// whether the result code is 0.
				FSResult = FFSAdapter.ReadFileTag(URL, Tag, ref Value);
				Success = FSResult == 0;
				// Result 103474 becomes an exception here too, through the message-only
				// constructor.
				if (FSResult == 103474)
					throw new EElWebDAVServerError("FileSystemAdapter events are not set");
				SBUtils.__Global.ReleaseString(ref Tag);
			}
			if (SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == 0))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoReadProperty", "Value: " + Value);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoReadProperty", "Success: " + SBUtils.__Global.SBBoolToStr(Success));
			}
		}

		/// <summary>
		/// Deletes the tag stored under the NS/Name key for URL. As with writes, principal URLs
		/// return Success = false without touching storage.
		/// </summary>
		protected internal void DoRemoveProperty(object Sender, string URL, string NS, string Name, ref bool Success)
		{
			TElWebDAVServer _self = this;
			string Tag;
			int FSResult;
			bool isPrincipal = false;
			if (SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == 0))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoRemoveProperty", "URL: " + URL);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoRemoveProperty", "NS: " + NS);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoRemoveProperty", "Name: " + Name);
			}
			_self.ResourceType(URL, ref isPrincipal);
			if (isPrincipal)
			{
				Success = false;
				return;
			}
			Tag = "<ns>" + NS + "</ns>" + "<name>" + Name + "</name>";
			FSResult = FFSAdapter.DeleteFileTag(URL, Tag);
			Success = FSResult == 0;
			// Result 103474 raises EElWebDAVServerError instead of returning a false Success.
			if (FSResult == 103474)
				throw new EElWebDAVServerError("FileSystemAdapter events are not set");
			SBUtils.__Global.ReleaseString(ref Tag);
			if (SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == 0))
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoRemoveProperty", "Success: " + SBUtils.__Global.SBBoolToStr(Success));
		}

		/// <summary>
		/// Accepts any write and reports success without storing anything. URL, NS, Name and Value
		/// are ignored.
		/// </summary>
		protected internal void DoSuccessStubWriteValue(object Sender, string URL, string NS, string Name, string Value, ref bool Success)
		{
			Success = true;
		}

		/// <summary>
		/// Accepts any removal and reports success without deleting anything.
		/// </summary>
		protected internal void DoSuccessStubRemove(object Sender, string URL, string NS, string Name, ref bool Success)
		{
			Success = true;
		}

		/// <summary>
		/// Gets the owner principal of URL from the FOnReadOwner event. Success is false when no
		/// handler is assigned or the handler leaves Owner null. When an Element is supplied, a
		/// DAV: href child holding Owner.URL is appended to it. Otherwise Owner.URL is returned in
		/// Value, so exactly one of the two outputs is filled.
		/// </summary>
		protected internal void DoOwnerReadValue(object Sender, string URL, string NS, string Name, ref string Value, TElXMLDOMElement Element, ref bool Success)
		{
			TElWebDAVServer _self = this;
			TElWebDAVPrincipal Owner = null;
			TElXMLDOMElement E;
			if (SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == 0))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoOwnerReadValue", "URL: " + URL);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoOwnerReadValue", "NS: " + NS);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoOwnerReadValue", "Name: " + Name);
			}
			if (_self.ACLOptions.FOnReadOwner != null)
			{
				_self.ACLOptions.FOnReadOwner(this, URL, ref Owner);
				if (Owner == null)
				{
					Success = false;
					return;
				}
				if (Element != null)
				{
					// The child is created by Element's owner document, with its qualified name
					// from AppendPrefix, so it can be appended to Element.
					E = Element.OwnerDocument.CreateElementNS("DAV:", _self.AppendPrefix("DAV:", "href"));
					E.TextContent = Owner.URL;
					Element.AppendChild(E);
				}
				else
					Value = Owner.URL;
				Success = true;
			}
			else
				Success = false;
			if (SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == 0))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoOwnerReadValue", "Value: " + Value);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoOwnerReadValue", "Success: " + SBUtils.__Global.SBBoolToStr(Success));
			}
		}

		/// <summary>
		/// Uses the same FOnReadOwner lookup as DoOwnerReadValue, with no separate group event, and
		/// reports only Owner.Groups[0]. An owner with no groups leaves both Element and Value
		/// untouched but still sets Success to true, which yields an empty property. Groups after
		/// the first are not reported.
		/// </summary>
		protected internal void DoGroupReadValue(object Sender, string URL, string NS, string Name, ref string Value, TElXMLDOMElement Element, ref bool Success)
		{
			TElWebDAVServer _self = this;
			TElWebDAVPrincipal Owner = null;
			TElXMLDOMElement E;
			if (SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == 0))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoGroupReadValue", "URL: " + URL);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoGroupReadValue", "NS: " + NS);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoGroupReadValue", "Name: " + Name);
			}
			if (_self.ACLOptions.FOnReadOwner != null)
			{
				_self.ACLOptions.FOnReadOwner(this, URL, ref Owner);
				if (Owner == null)
				{
					Success = false;
					return;
				}
				// The else binds to the inner Element test, so with zero groups neither branch
				// runs.
				if (Owner.Groups.Count > 0)
					if (Element != null)
					{
						E = Element.OwnerDocument.CreateElementNS("DAV:", _self.AppendPrefix("DAV:", "href"));
						E.TextContent = Owner.Groups[0];
						Element.AppendChild(E);
					}
					else
						Value = Owner.Groups[0];
				Success = true;
			}
			else
				Success = false;
			if (SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == 0))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoGroupReadValue", "Value: " + Value);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoGroupReadValue", "Success: " + SBUtils.__Global.SBBoolToStr(Success));
			}
		}

		/// <summary>
		/// Gets the privilege bitmask CP for FPrincipal on URL from FOnReadCurrentUserPrivileges.
		/// For each set privilege it appends to Element a DAV:privilege element that wraps a child
		/// named for that privilege. Output order follows the order of the tests, not bit order.
		/// Example: CP = 73 (64 + 8 + 1) yields read-current-user-privilege-set, write-properties
		/// and bind, plus read or write where the wdpRead or wdpWrite mask shares a bit with 73.
		/// </summary>
		protected internal void DoCurrentUserPrivilegeSetReadValue(object Sender, string URL, string NS, string Name, ref string Value, TElXMLDOMElement Element, ref bool Success)
		{
			TElWebDAVServer _self = this;
			int CP = 0;
			TElXMLDOMDocument D;
			TElXMLDOMElement P, C;
			if (SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == 0))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoCurrentUserPrivilegeSetReadValue", "URL: " + URL);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoCurrentUserPrivilegeSetReadValue", "NS: " + NS);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoCurrentUserPrivilegeSetReadValue", "Name: " + Name);
			}
			if (_self.ACLOptions.FOnReadCurrentUserPrivileges != null)
			{
				_self.ACLOptions.FOnReadCurrentUserPrivileges(this, URL, FPrincipal, ref CP);
				// Without bit 64 the property fails at once, leaving Element unchanged, and the
				// closing log is skipped.
				if ((CP & 64) != 64)
				{
					Success = false;
					return;
				}
				if (SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == 0))
					if (Element.OwnerDocument != null)
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoCurrentUserPrivilegeSetReadValue", "Element OwnerDocument: " + Element.OwnerDocument.InnerXML);
				// Element must be non-null from here on, because its owner document creates every
				// node.
				D = Element.OwnerDocument;
				// wdpRead and wdpWrite are masks tested with > 0, so any single bit they share
				// with CP emits the element.
				if ((CP & __Global.wdpRead) > 0)
				{
					P = D.CreateElementNS("DAV:", _self.AppendPrefix("DAV:", "privilege"));
					Element.AppendChild(P);
					C = D.CreateElementNS("DAV:", _self.AppendPrefix("DAV:", "read"));
					P.AppendChild(C);
				}
				if ((CP & 32) > 0)
				{
					P = D.CreateElementNS("DAV:", _self.AppendPrefix("DAV:", "privilege"));
					Element.AppendChild(P);
					C = D.CreateElementNS("DAV:", _self.AppendPrefix("DAV:", "read-acl"));
					P.AppendChild(C);
				}
				if ((CP & 64) > 0)
				{
					P = D.CreateElementNS("DAV:", _self.AppendPrefix("DAV:", "privilege"));
					Element.AppendChild(P);
					C = D.CreateElementNS("DAV:", _self.AppendPrefix("DAV:", "read-current-user-privilege-set"));
					P.AppendChild(C);
				}
				if ((CP & __Global.wdpWrite) > 0)
				{
					P = D.CreateElementNS("DAV:", _self.AppendPrefix("DAV:", "privilege"));
					Element.AppendChild(P);
					C = D.CreateElementNS("DAV:", _self.AppendPrefix("DAV:", "write"));
					P.AppendChild(C);
				}
				if ((CP & 1) > 0)
				{
					P = D.CreateElementNS("DAV:", _self.AppendPrefix("DAV:", "privilege"));
					Element.AppendChild(P);
					C = D.CreateElementNS("DAV:", _self.AppendPrefix("DAV:", "write-properties"));
					P.AppendChild(C);
				}
				if ((CP & 2) > 0)
				{
					P = D.CreateElementNS("DAV:", _self.AppendPrefix("DAV:", "privilege"));
					Element.AppendChild(P);
					C = D.CreateElementNS("DAV:", _self.AppendPrefix("DAV:", "write-content"));
					P.AppendChild(C);
				}
				if ((CP & 4) > 0)
				{
					P = D.CreateElementNS("DAV:", _self.AppendPrefix("DAV:", "privilege"));
					Element.AppendChild(P);
					C = D.CreateElementNS("DAV:", _self.AppendPrefix("DAV:", "write-acl"));
					P.AppendChild(C);
				}
				if ((CP & 8) > 0)
				{
					P = D.CreateElementNS("DAV:", _self.AppendPrefix("DAV:", "privilege"));
					Element.AppendChild(P);
					C = D.CreateElementNS("DAV:", _self.AppendPrefix("DAV:", "bind"));
					P.AppendChild(C);
				}
				if ((CP & 16) > 0)
				{
					P = D.CreateElementNS("DAV:", _self.AppendPrefix("DAV:", "privilege"));
					Element.AppendChild(P);
					C = D.CreateElementNS("DAV:", _self.AppendPrefix("DAV:", "unbind"));
					P.AppendChild(C);
				}
				if ((CP & 128) > 0)
				{
					P = D.CreateElementNS("DAV:", _self.AppendPrefix("DAV:", "privilege"));
					Element.AppendChild(P);
					C = D.CreateElementNS("DAV:", _self.AppendPrefix("DAV:", "unlock"));
					P.AppendChild(C);
				}
				Success = true;
			}
			else
				Success = false;
			if (SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == 0))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoCurrentUserPrivilegeSetReadValue", "Value: " + Value);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoCurrentUserPrivilegeSetReadValue", "Success: " + SBUtils.__Global.SBBoolToStr(Success));
			}
		}
		/// <summary>
		/// Builds the supported-privilege tree from the mask SP that DoGetSupportedPrivileges
		/// returns, and fails if that call returns false. If SP has any wdpAll bit, the hhm element
		/// for wdpAll is appended and becomes the parent; otherwise the entries go directly under
		/// Element. PrivilegesArray is called three times with one flag set in a different position
		/// each time. The first list becomes the entries, the second is nested under the wdpRead
		/// entry and the third under the wdpWrite entry.
		/// </summary>
		protected internal void DoSupportedPrivilegeSetReadValue(object Sender, string URL, string NS, string Name, ref string Value, TElXMLDOMElement Element, ref bool Success)
		{
			TElWebDAVServer _self = this;
			int SP = 0;
			TElXMLDOMDocument D;
			TElXMLDOMElement P, C, S;
			int I;
			short[] PA;
			short[] SPA, SSPA;
			short[] CSPA = null;
			if (SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == 0))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoSupportedPrivilegeSetReadValue", "URL: " + URL);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoSupportedPrivilegeSetReadValue", "NS: " + NS);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoSupportedPrivilegeSetReadValue", "Name: " + Name);
			}
			if (!_self.DoGetSupportedPrivileges(URL, ref SP))
			{
				Success = false;
				return;
			}
			if (SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == 0))
				if (Element.OwnerDocument != null)
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoSupportedPrivilegeSetReadValue", "Element OwnerDocument: " + Element.OwnerDocument.InnerXML);
			D = Element.OwnerDocument;
			// Entries are appended to P, so whether P is the wdpAll element or Element itself
			// decides the tree depth.
			if ((SP & __Global.wdpAll) > 0)
			{
				P = _self.hhm(D, __Global.wdpAll);
				Element.AppendChild(P);
			}
			else
				P = Element;
			// SP is cast to short, so only its low 16 bits reach PrivilegesArray.
			PA = __Global.PrivilegesArray((short)SP, true, false, false);
			SPA = __Global.PrivilegesArray((short)SP, false, true, false);
			SSPA = __Global.PrivilegesArray((short)SP, false, false, true);
			if (PA != null)
			{
				for (I = 0; I < PA.Length; I++)
				{
					C = _self.hhm(D, PA[I]);
					P.AppendChild(C);
					// CSPA is reused across iterations, so for entries other than read and write
					// it is reset to length 0. Otherwise the previous entry's sub-list would be
					// nested under them.
					if (PA[I] == __Global.wdpRead)
						CSPA = SPA;
					else if (PA[I] == __Global.wdpWrite)
						CSPA = SSPA;
					else
						SBUtils.__Global.SetLength(ref CSPA, 0);
					// The null check also covers a null list returned by PrivilegesArray.
					if (CSPA != null && CSPA.Length > 0)
					{
						for (int i = 0; i < CSPA.Length; i++)
						{
							S = _self.hhm(D, CSPA[i]);
							C.AppendChild(S);
						}
					}
				}
			}
			// Success is true even when PA is null, leaving only the wdpAll element or nothing at
			// all.
			Success = true;
			if (SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == 0))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoSupportedPrivilegeSetReadValue", "Value: " + Value);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoSupportedPrivilegeSetReadValue", "Success: " + SBUtils.__Global.SBBoolToStr(Success));
			}
		}
		/// <summary>
		/// Creates a fresh restrictions object, lets FOnGetACLRestrictions fill it for URL and
		/// FPrincipal if a handler is assigned, and writes it into Element with SaveToXML. Without
		/// a handler, the object's initial state is saved. If the handler or SaveToXML throws,
		/// Success is left unset, but R is still freed.
		/// </summary>
		protected internal void DoAclRestrictionsReadValue(object Sender, string URL, string NS, string Name, ref string Value, TElXMLDOMElement Element, ref bool Success)
		{
			TElWebDAVServer _self = this;
			TElWebDAVACLRestrictions R;
			if (SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == 0))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoAclRestrictionsReadValue", "URL: " + URL);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoAclRestrictionsReadValue", "NS: " + NS);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoAclRestrictionsReadValue", "Name: " + Name);
			}
			R = new TElWebDAVACLRestrictions();
			try
			{
				if (_self.ACLOptions.FOnGetACLRestrictions != null)
					_self.ACLOptions.FOnGetACLRestrictions(this, URL, FPrincipal, R);
				R.SaveToXML(Element);
				Success = true;
			}
			finally
			{
				// FreeAndNil takes its argument by ref as object, so R is routed through
				// DisposeObj and the nulled result is cast back.
				object DisposeObj = R;
				SBUtils.__Global.FreeAndNil(ref DisposeObj);
				R = (TElWebDAVACLRestrictions)DisposeObj;
			}
		}
	}
}
