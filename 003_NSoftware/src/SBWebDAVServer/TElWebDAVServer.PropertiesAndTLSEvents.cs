/*
 * Supplies string values for WebDAV and CalDAV properties that the server computes itself:
 * recurrence and attendee limits, active locks, the calendar home set, quota figures and Win32
 * attributes and timestamps. It also relays transport and TLS events to handlers assigned by the
 * user. The property readers share one signature: each fills the ref Value (or, for the calendar
 * home set, appends child nodes to Element) and reports the outcome through the ref Success flag.
 * The event relays forward their arguments with this server as the sender and, when a handler can
 * change them, pass the ref arguments back out. Around each step, every method writes diagnostics
 * to the global dumper only when that dumper exists and its level is not ddlNone.
 */
using System;
using System.Collections;

using SBWebDAVCommon;

using SBConstants;

namespace SBWebDAVServer
{
	public partial class TElWebDAVServer : SBBaseClasses.TElTransportControlBase 

	{

        /// <summary>
        /// Reports the CalDAV recurrence-instance limit as a decimal string and always sets Success
        /// to true.
        /// </summary>
        protected internal void DoMaxInstancesReadValue(object Sender, string URL, string NS, string Name, ref string Value, SBXMLCore.TElXMLDOMElement Element, ref bool Success)
        {
            int i;
            // A zero or negative option means no limit, so the largest Int32 is published instead.
            // For example, 50 gives "50", while 0 or -1 gives "2147483647".
            if (CalDAVOptions.MaxRecurrenceInstances > 0)
            {
                i = CalDAVOptions.MaxRecurrenceInstances;
            }
            else
            {
                i = Int32.MaxValue;
            }
            Value = SBStrUtils.__Global.IntToStr(i);
            Success = true;
            // The dumper is checked twice, for existence and for a level other than ddlNone, so no
            // log string is built when logging is off. Every method below uses the same guard.
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoMaxInstancesReadValue", "Value: " + Value);
            };
        }

	/// <summary>
	/// Reports the CalDAV per-instance attendee limit in the same way as the recurrence limit.
	/// Success is always true.
	/// </summary>
	protected internal void DoMaxAttendeesPerInstanceReadValue(object Sender, string URL, string NS, string Name, ref string Value, SBXMLCore.TElXMLDOMElement Element, ref bool Success)
	{
            int i;
            // As above, a non-positive option is published as Int32.MaxValue. A limit of 10 gives
            // "10", and 0 gives "2147483647".
            if (CalDAVOptions.MaxAttendeesPerInstance > 0)
            {
                i = CalDAVOptions.MaxAttendeesPerInstance;
            }
            else
            {
                i = Int32.MaxValue;
            }
            Value = SBStrUtils.__Global.IntToStr(i);
            Success = true;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoMaxAttendeesPerInstanceReadValue", "Value: " + Value);
            };
        }
	/// <summary>
	/// Builds the lockdiscovery property value by concatenating the XML of every lock that the
	/// global lock list holds for URL.
	/// </summary>
	protected internal void DoLockdiscoveryReadValue(object Sender, string URL, string NS, string Name, ref string Value, SBXMLCore.TElXMLDOMElement Element, ref bool Success)
	{
			SBLists.ArrayList LockList = null;

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoLockdiscoveryReadValue", "URL: " + URL);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoLockdiscoveryReadValue", "NS: " + NS);
			};

			// Success is set and Value is cleared before the lookup. When no lock list exists or
			// no locks match, the property reads as an empty string rather than as a failure.
			Success = true;

			Value = SBStrUtils.__Global.EmptyString;

			// Without a global lock list there is nothing to report. The empty, successful result
			// set above is returned.
			if (FGlobalLockList == null) {
				return;
			}

			try {
				// Enter runs outside the inner try, so Done in the finally runs only after the
				// lock list has actually been entered.
				FGlobalLockList.Enter(true);
				try {
					// FindAll returns a new list that this method owns. The finally frees it after
					// Done, so the list is not held past the lock section.
					LockList = FGlobalLockList.FindAll(URL);
					for (int i = 0; i < LockList.Count; i ++) {
						// Only exclusive and shared scopes produce output. A lock with any other
						// scope is skipped.
						switch( ((TElWebDAVLock)(LockList[i])).Scope) {
							case TSBWebDAVLockScope.wlsExclusive			 :{
								// The first ToXML argument is the publish flag for this lock's
								// scope. The prefix comes from the namespace map for the requested
								// namespace NS. Two exclusive locks yield two XML fragments
								// appended in list order.
								Value = Value + ((TElWebDAVLock)(LockList[i])).ToXML(FPublishExclusiveLocks, FNSMap.GetPrefix(NS), FMSCompatible, false);
								break;
							}

							case TSBWebDAVLockScope.wlsShared			 :{
								Value = Value + ((TElWebDAVLock)(LockList[i])).ToXML(FPublishSharedLocks, FNSMap.GetPrefix(NS), FMSCompatible, false);
								break;
							}
						}
					}
				} finally {
					// The lock list is left before the found list is freed, and both happen
					// whether or not ToXML throws.
					FGlobalLockList.Done();
					object listObj = LockList;
					SBUtils.__Global.FreeAndNil(ref listObj);
					LockList = (SBLists.ArrayList)listObj;
				}
			}
			catch (System.Exception E)
			{
				// The default handler decides whether the exception propagates. If it does not,
				// Success becomes false, but Value keeps whatever lock XML was appended before the
				// failure.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				else
					Success = false;
			}


			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoLockdiscoveryReadValue", "Value: " + Value);
			};
		}

	/// <summary>
	/// Unlike the other readers, this one writes its result as DAV:href children of Element and
	/// never assigns Value. The string list of hrefs is created here and freed in the finally.
	/// </summary>
	protected internal void DoCalendarHomeSetReadValue(object Sender, string URL, string NS, string Name, ref string Value, SBXMLCore.TElXMLDOMElement Element, ref bool Success)
	{
		SBXMLCore.TElXMLDOMDocument doc;
		SBXMLCore.TElXMLDOMElement valueElement;
		SBStringList.TElStringList list = new SBStringList.TElStringList();

		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoCalendarHomeSetReadValue", "URL: " + URL);
			// The owner document is dumped at trace level only, and only when one is attached.
			if (Element.OwnerDocument != null) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoCalendarHomeSetReadValue", "Element OwnerDocument: " + Element.OwnerDocument.InnerXML);
			}
		};

		try {
			// The principal backend fills the list with calendar home URLs for the principal at
			// URL.
			ACLOptions.PrincipalBackend.GetPrincipalCalendarHomeSet(URL, list);
			doc = Element.OwnerDocument;
			for (int i = 0; i < list.Count; i ++) {
				// Each href element is created in Element's own document, so it can be appended
				// there. A list of two URLs produces two DAV:href children in the same order.
				valueElement = doc.CreateElementNS("DAV:", AppendPrefix("DAV:", "href"));

				valueElement.TextContent = list[i];
				Element.AppendChild(valueElement);
			}
		} finally {	
			// The list is freed even if the backend or the XML calls throw. There is no catch
			// here, so an exception leaves this method before Success is set.
			object listObj = list;
			SBUtils.__Global.FreeAndNil(ref listObj);
			list = (SBStringList.TElStringList)listObj;
		}

		// Success is reached only after every href has been appended.
		Success = true;
	}

	/// <summary>
	/// Reports available quota bytes, taken from the query-quota handler.
	/// </summary>
	protected internal void DoQuotaAvailableReadValue(object Sender, string URL, string NS, string Name, ref string Value, SBXMLCore.TElXMLDOMElement Element, ref bool Success)
	{
			long Available = 0;
			long Used = 0;

			if (/* Assigned */ FOnQueryQuota != null)
			{
				// The handler fills both figures, but only Available is used here. The used-bytes
				// reader calls the handler again separately.
				FOnQueryQuota(this, ref Available, ref Used);
				Value = SBStrUtils.__Global.IntToStr(Available);
			}
			else
			{
				// Without a handler, available space is reported as the largest Int64,
				// "9223372036854775807".
				Value = SBStrUtils.__Global.IntToStr(Int64.MaxValue);
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoQuotaAvailableReadValue", "Value: " + Value);
			};
		}

	/// <summary>
	/// Reports used quota bytes, taken from the same query-quota handler as the available figure.
	/// </summary>
	protected internal void DoQuotaUsedReadValue(object Sender, string URL, string NS, string Name, ref string Value, SBXMLCore.TElXMLDOMElement Element, ref bool Success)
	{
			long Available;
			long Used;

			Available = 0;
			Used = 0;

			if (/* Assigned */ FOnQueryQuota != null)
			{
				// Both outputs start at 0, so a handler that leaves Used untouched yields "0".
				FOnQueryQuota(this, ref Available, ref Used);
				Value = SBStrUtils.__Global.IntToStr(Used);
			}
			else
			{
				// Without a handler, used space is reported as "0".
				Value = SBStrUtils.__Global.IntToStr(0);
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoQuotaUsedReadValue", "Value: " + Value);
			};
		}

	/// <summary>
	/// Reads the Win32 attribute bits for URL. A value resolved by the general property reader
	/// takes precedence over file-system data.
	/// </summary>
	protected internal void DoWin32FileAttributesReadValue(object Sender, string URL, string NS, string Name, ref string Value, SBXMLCore.TElXMLDOMElement Element, ref bool Success)
	{
			SBCustomFSAdapter.TElVFSEntryInformation Info;

		

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoWin32FileAttributesReadValue", "URL: " + URL);
			};

			// The general property reader is tried first. If it reports success, its Value is kept
			// unchanged.
			DoReadProperty(Sender, URL, NS, Name, ref Value, Element, ref Success);

			// Returning here also skips the trailing Value/Success dump, so only the URL is logged
			// for a resolved stored value.
			if (Success) {
				return;
			}

			// The entry-information object is created only when the file-system adapter must be
			// asked, and the finally frees it on every path.
			Info = new SBCustomFSAdapter.TElVFSEntryInformation();
			try {
				// A return code of 0 from the adapter means the entry was found. Any other code
				// sets Success to false and leaves Value as DoReadProperty left it.
				if (FFSAdapter.GetEntryInformation(URL, Info) == 0) { 
					// The attribute bits are published as a plain decimal integer string.
					Value = SBStrUtils.__Global.IntToStr(Info.Attributes);
					Success = true;
				} else {
					Success = false;
				}
			} finally {
				object infoObj = Info;
				SBUtils.__Global.FreeAndNil(ref infoObj);
				Info = (SBCustomFSAdapter.TElVFSEntryInformation)infoObj;
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoWin32FileAttributesReadValue", "Value: " + Value);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoWin32FileAttributesReadValue", "Success: " + SBUtils.__Global.SBBoolToStr(Success));
			};
		}

	/// <summary>
	/// Reads the creation time for URL: first from the general property reader, then from the
	/// file-system adapter.
	/// </summary>
	protected internal void DoWin32CreationTimeReadValue(object Sender, string URL, string NS, string Name, ref string Value, SBXMLCore.TElXMLDOMElement Element, ref bool Success)
	{
			SBCustomFSAdapter.TElVFSEntryInformation Info;

		

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoWin32CreationTimeReadValue", "URL: " + URL);
			};

			DoReadProperty(Sender, URL, NS, Name, ref Value, Element, ref Success);

			if (Success) {
				return;
			}

			Info = new SBCustomFSAdapter.TElVFSEntryInformation();
			try {
				if (FFSAdapter.GetEntryInformation(URL, Info) == 0) { 
					// DateCreated is formatted by the shared Win32 date-time formatter, the same
					// one used for the access and modification times.
					Value = SBWebDAVCommon.__Global.Win32DateTimeToStr(Info.DateCreated);
					Success = true;
				} else {
					Success = false;
				}
			} finally {
				object infoObj = Info;
				SBUtils.__Global.FreeAndNil(ref infoObj);
				Info = (SBCustomFSAdapter.TElVFSEntryInformation)infoObj;
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoWin32CreationTimeReadValue", "Value: " + Value);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoWin32CreationTimeReadValue", "Success: " + SBUtils.__Global.SBBoolToStr(Success));
			};
		}

	/// <summary>
	/// Reads the last access time for URL in the same two-stage way as the creation time.
	/// </summary>
	protected internal void DoWin32LastAccessTimeReadValue(object Sender, string URL, string NS, string Name, ref string Value, SBXMLCore.TElXMLDOMElement Element, ref bool Success)
	{
			SBCustomFSAdapter.TElVFSEntryInformation Info;

		

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoWin32LastAccessTimeReadValue", "URL: " + URL);
			};

			DoReadProperty(Sender, URL, NS, Name, ref Value, Element, ref Success);

			if (Success) {
				return;
			}

			Info = new SBCustomFSAdapter.TElVFSEntryInformation();
			try {
				if (FFSAdapter.GetEntryInformation(URL, Info) == 0) { 
					// DateAccessed is the field used here. Apart from that, the flow matches the
					// creation-time reader.
					Value = SBWebDAVCommon.__Global.Win32DateTimeToStr(Info.DateAccessed);
					Success = true;
				} else {
					Success = false;
				}
			} finally {
				object infoObj = Info;
				SBUtils.__Global.FreeAndNil(ref infoObj);
				Info = (SBCustomFSAdapter.TElVFSEntryInformation)infoObj;
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoWin32LastAccessTimeReadValue", "Value: " + Value);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoWin32LastAccessTimeReadValue", "Success: " + SBUtils.__Global.SBBoolToStr(Success));
			};
		}

	/// <summary>
	/// Reads the last modification time for URL in the same two-stage way. Only the DateModified
	/// field differs.
	/// </summary>
	protected internal void DoWin32LastModifiedTimeReadValue(object Sender, string URL, string NS, string Name, ref string Value, SBXMLCore.TElXMLDOMElement Element, ref bool Success)
	{
			SBCustomFSAdapter.TElVFSEntryInformation Info;

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoWin32LastModifiedTimeReadValue", "URL: " + URL);
			};

			DoReadProperty(Sender, URL, NS, Name, ref Value, Element, ref Success);

			if (Success) {
				return;
			}

			Info = new SBCustomFSAdapter.TElVFSEntryInformation();
			try {
				// A nonzero adapter code means failure. Success becomes false, and the caller sees
				// no value from the file system.
				if (FFSAdapter.GetEntryInformation(URL, Info) == 0) { 
					Value = SBWebDAVCommon.__Global.Win32DateTimeToStr(Info.DateModified);
					Success = true;
				} else {
					Success = false;
				}
			} finally {
				object infoObj = Info;
				SBUtils.__Global.FreeAndNil(ref infoObj);
				Info = (SBCustomFSAdapter.TElVFSEntryInformation)infoObj;
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoWin32LastModifiedTimeReadValue", "Value: " + Value);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoWin32LastModifiedTimeReadValue", "Success: " + SBUtils.__Global.SBBoolToStr(Success));
			};

		}

	/// <summary>
	/// Pulls incoming transport data from the user's receive handler into Buffer, up to MaxSize
	/// bytes.
	/// </summary>
	protected internal void DoReceive(object Sender, ref byte[] Buffer, int MaxSize, out int Written)
	{
			// Written starts at 0, so with no receive handler the caller sees zero bytes
			// delivered.
			Written = 0;
			if (/* Assigned */ FOnReceive != null)
			{
				FOnReceive(this, ref Buffer, MaxSize, out Written);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoReceive", "Buffer:");
				// At trace level the buffer is dumped from offset 0 for MaxSize bytes, and the
				// byte count from Written is logged at debug level.
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoReceive", Buffer, 0, MaxSize);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoReceive", "Written: " + SBStrUtils.__Global.IntToStr(Written));
			};
		}

	/// <summary>
	/// Logs the outgoing bytes before handing them to the user's send handler. A null buffer is
	/// dumped as zero length.
	/// </summary>
	protected internal void DoSend(object Sender, byte[] Buffer)
	{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoSend", "Buffer:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoSend", Buffer, 0, (Buffer == null) ? 0 : (((Array)Buffer).Length));
			};
			if (/* Assigned */ FOnSend != null)
			{
				FOnSend(this, Buffer);
			}
		}

	/// <summary>
	/// Virtual, so a derived server can change how TLS errors are handled. ErrorCode, Fatal and
	/// Remote are logged before the handler runs.
	/// </summary>
	protected internal virtual void DoSSLError(object Sender, int ErrorCode, bool Fatal, bool Remote)
	{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoSSLError", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoSSLError", "Fatal: " + SBUtils.__Global.SBBoolToStr(Fatal));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoSSLError", "Remote: " + SBUtils.__Global.SBBoolToStr(Remote));
			};
			if (/* Assigned */ FOnSSLError != null)
			{
				FOnSSLError(this, ErrorCode, Fatal, Remote);
			}
		}

	/// <summary>
	/// Forwards the connection-open notification. No diagnostics are written for it.
	/// </summary>
	protected internal void DoOpenConnection(object Sender)
	{
			if (/* Assigned */ FOnOpenConnection != null)
			{
				FOnOpenConnection(this);
			}
	}

	/// <summary>
	/// Logs the extension disposition as its integer value, then forwards it to the
	/// received-extensions handler.
	/// </summary>
	protected internal void DoExtensionsReceived(object Sender, SBSSLCommon.TSBSSLExtensionDisposition Disposition)
	{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoExtensionsReceived", "Disposition: " + SBStrUtils.__Global.IntToStr((int)(Disposition)));
			};
			if (/* Assigned */ FOnExtensionsReceived != null)
			{
				FOnExtensionsReceived(this, Disposition);
			}
		}

	/// <summary>
	/// Same as the received-extensions relay, but for extensions the local side has prepared.
	/// </summary>
	protected internal void DoExtensionsPrepared(object Sender, SBSSLCommon.TSBSSLExtensionDisposition Disposition)
	{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoExtensionsPrepared", "Disposition: " + SBStrUtils.__Global.IntToStr((int)(Disposition)));
			};
			if (/* Assigned */ FOnExtensionsPrepared != null)
			{
				FOnExtensionsPrepared(this, Disposition);
			}
	}

	/// <summary>
	/// Asks the user handler for a key matching the peer-supplied Identity. Without a handler, Key
	/// and CipherSuite pass back as the caller supplied them.
	/// </summary>
	protected internal void DoKeyNeeded(object Sender, byte[] Identity, ref byte[] Key, ref int CipherSuite)
	{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoKeyNeeded", "Identity:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoKeyNeeded",
					Identity, 0, (Identity == null) ? 0 : (((Array)Identity).Length));
			};

			if (/* Assigned */ FOnKeyNeeded != null)
			{
				FOnKeyNeeded(this, Identity, ref Key, ref CipherSuite);
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				// Only the key's length is logged, never its bytes, while the cipher suite number
				// is logged at debug level.
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoKeyNeeded", "Key length: " + SBStrUtils.__Global.IntToStr((Key == null) ? 0 : Key.Length));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoKeyNeeded", "CipherSuite: " + SBStrUtils.__Global.IntToStr(CipherSuite));
			};
	}

	/// <summary>
	/// Logs the close reason as an integer and forwards it to the close handler.
	/// </summary>
	protected internal void DoCloseConnection(object Sender, SBUtils.TSBCloseReason CloseReason)
	{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoCloseConnection", "CloseReason: " + SBStrUtils.__Global.IntToStr((int)(CloseReason)));
			};
			if (/* Assigned */ FOnCloseConnection != null)
			{
				FOnCloseConnection(this, CloseReason);
			}
	}

	/// <summary>
	/// Lets the user handler decide whether a renegotiation may proceed. Without a handler, Allow
	/// keeps the caller's value, and the final value is logged.
	/// </summary>
	protected internal void DoRenegotiationStart(object Sender, bool Safe, ref bool Allow)
	{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoRenegotiationStart", "Safe: " + SBUtils.__Global.SBBoolToStr(Safe));
			};
			if (/* Assigned */ FOnRenegotiationStart != null)
			{
				FOnRenegotiationStart(this, Safe, ref Allow);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoRenegotiationStart", "Allow: " + SBUtils.__Global.SBBoolToStr(Allow));
			};
		}

	/// <summary>
	/// Passes the client certificate URL extension and a certificate storage to the handler. The
	/// handler receives the same storage object the caller passed in.
	/// </summary>
	protected internal void DoCertificateURLs(object Sender, SBSSLCommon.TElClientCertURLsSSLExtension URLs, SBCustomCertStorage.TElMemoryCertStorage Certificates)
	{
			if (/* Assigned */ FOnCertificateURLs != null)
			{
				FOnCertificateURLs(this, URLs, Certificates);
			}
		}

	/// <summary>
	/// Forwards the notice that cipher negotiation has finished. No diagnostics are written.
	/// </summary>
	protected internal void DoCiphersNegotiated(object Sender)
	{
			if (/* Assigned */ FOnCiphersNegotiated != null)
			{
				FOnCiphersNegotiated(this);
			}
	}

    /// <summary>
    /// Validity defaults to invalid and Reason to 0 before the handler runs. With no handler
    /// assigned, every certificate is reported as invalid.
    /// </summary>
    protected internal void DoCertificateValidate(object Sender, SBX509.TElX509Certificate Certificate, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
	{
			Validity = SBX509.TSBCertificateValidity.cvInvalid;
			Reason = 0;
			if (/* Assigned */ FOnCertificateValidate != null)
			{
				FOnCertificateValidate(this, Certificate, ref Validity, ref Reason);
			}
	}

	/// <summary>
	/// Fetches SRP parameters for UserName from the user handler and returns false when no handler
	/// is assigned, leaving N, G, S and V as the caller supplied them.
	/// </summary>
	protected internal bool DoGetSrpDb(object Sender, string UserName, ref byte[] N, ref byte[] G, ref byte[] S, ref byte[] V)
	{
			bool result;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoGetSrpDb", "UserName: " + UserName);

			};
			if (/* Assigned */ FSRPDbNeeded != null)
			{
				result = FSRPDbNeeded(this, UserName, ref N, ref G, ref S, ref V);
			}
			else
			{
				result = false;
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				// N, G and S are dumped in full at trace level, while V is logged only by length.
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoGetSrpDb", "N:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoGetSrpDb",
					N, 0, (N == null) ? 0 : (((Array)N).Length));

				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoGetSrpDb", "G:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoGetSrpDb",
					G, 0, (G == null) ? 0 : (((Array)G).Length));

				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoGetSrpDb", "S:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoGetSrpDb",
					S, 0, (S == null) ? 0 : (((Array)S).Length));

				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoGetSrpDb", "V length: " + SBStrUtils.__Global.IntToStr((V == null) ? 0 : V.Length));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "DoGetSrpDb", "Result: " + SBUtils.__Global.SBBoolToStr(result));
			};
			return result;
		}

    }

}
