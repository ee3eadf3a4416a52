using System;
using System.IO;
using SBWebDAVClient;
using SBWebDAVCommon;
using SBHTTPSWebDAVClient;

/// <summary>Events of Webdavclient its core (sbx200gz) raises.</summary>
public partial interface sbx200gy
{
	void FireCertificateValidate(string address, bool[] accept);
	void FireError(int errorCode, string description);
	void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
	void FireListEntry(string filename);
	void FireOperationError(string URL, string status, string error, string description);
	void FireProgress(long total, long current, bool[] cancel);
}

/// <summary>
/// The WebDAV client core Webdavclient calls: the library's WebDAV client (TElWebDAVClient) over its HTTPS
/// transport (TElHTTPSWebDAVClient), with the TLS/proxy settings and certificate lists of the TLS client core base
/// (sbx200bq). Locks are kept as their XML text ("CurrentLocks", one lock per line) and sent with every changing
/// request; errors the server reports per resource (207 multi-status) reach the owner as OperationError events;
/// each resource of a listing is handed to the owner as the current list entry (ListEntry event) while it fires.
/// </summary>
[sbx200jc("WebDAVClient", 2049, "")]
public class sbx200gz : sbx200bq
{
	protected sbx200gy owner;
	protected TElHTTPSWebDAVClient https;
	protected TElWebDAVClient client;
	protected TElWebDAVLockList locks;
	protected int lockScope;
	protected int lockDepth;
	protected int lockTimeout;
	protected bool moveToRename;
	protected bool overwriteOnCopy;
	protected bool overwriteOnMove;
	protected SecureBlackbox.SimpleWebDAVEntry listEntry;
	protected int errorOrigin;
	protected int errorSeverity;

	public sbx200gz(object ownerObject, object data) : base(ownerObject, data)
	{
		if (ownerObject is sbx200gy)
		{
			owner = (sbx200gy)ownerObject;
		}
		https = new TElHTTPSWebDAVClient();
		client = new TElWebDAVClient();
		client.HTTPSWebDAVClient = https;
		base.b(https);
		https.OnError += new SBUtils.TSBErrorEvent(this.HandleError);
		https.OnProgress += new SBTypes.TSBProgressEvent(this.HandleProgress);
		locks = null;
		lockScope = 0;
		lockDepth = 0;
		lockTimeout = 1000000;
		moveToRename = true;
		overwriteOnCopy = false;
		overwriteOnMove = false;
	}

	public override void cj()
	{
		object disposable = client;
		sbx200jo.a(ref disposable);
		client = null;
		disposable = https;
		sbx200jo.a(ref disposable);
		https = null;
		locks = null;
		base.cj();
	}

	#region Events

	protected override void ae(string address, bool[] accept)
	{
		if (owner != null)
		{
			owner.FireCertificateValidate(address, accept);
		}
	}

	protected override void af(string operationId, string hashAlgorithm, string parameters, string data, string[] signedData)
	{
		if (owner != null)
		{
			owner.FireExternalSign(operationId, hashAlgorithm, parameters, data, signedData);
		}
	}

	protected void HandleError(object sender, int errorCode, bool fatal, bool remote)
	{
		errorSeverity = fatal ? 2 : 1;
		errorOrigin = remote ? 1 : 0;
		if (owner != null)
		{
			owner.FireError(errorCode, "");
		}
	}

	protected void HandleProgress(object sender, long total, long current, ref bool cancel)
	{
		if (owner != null)
		{
			bool[] cancelRef = sbx200jo.b(cancel);
			owner.FireProgress(total, current, cancelRef);
			cancel = sbx200jo.a(cancelRef);
		}
	}

	/// <summary>The per-resource failures of a multi-status answer, one OperationError event each.</summary>
	protected void ReportErrors(TElWebDAVErrorList errors)
	{
		if (errors == null || owner == null)
		{
			return;
		}
		for (int i = 0; i < errors.Count; i++)
		{
			owner.FireOperationError(errors[i].URL, errors[i].Status, errors[i].Error, errors[i].Description);
		}
	}

	#endregion

	#region Helpers

	protected void CheckActive()
	{
		if (!https.Active)
		{
			sbx200jo.b(1048579, "The client is not connected");
		}
	}

	protected static void CheckURL(string url, string message)
	{
		if (SBStrUtils.__Global.StringIsEmpty(url))
		{
			sbx200jo.b(1048577, message);
		}
	}

	/// <summary>A lock from its XML ("&lt;activelock&gt;..." as ToXML writes it); the library reads the activelock of a container element.</summary>
	protected static TElWebDAVLock LockFromText(string text)
	{
		SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument();
		SBXMLCore.TElXMLDOMElement element = SBXMLUtils.__Global.ParseElementFromXMLString("<lockdiscovery>" + text + "</lockdiscovery>", document);
		if (element == null)
		{
			sbx200jo.b(1048577, "Invalid lock string");
		}
		return TElWebDAVLock.LoadFromXML(element);
	}

	/// <summary>A PROPFIND/PROPPATCH property: "&lt;ns&gt;..&lt;/ns&gt;&lt;name&gt;..&lt;/name&gt;&lt;value&gt;..&lt;/value&gt;", a leading "-" marks one to remove.</summary>
	protected static void ParseProperties(string text, TElWebDAVPropertyInfoList list, TElWebDAVPropertyInfoList removeList)
	{
		SBStringList.TElStringList lines = new SBStringList.TElStringList();
		SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument();
		lines.Text = text;
		for (int i = 0; i < lines.Count; i++)
		{
			string line = lines[i];
			bool remove = line.StartsWith("-", StringComparison.Ordinal);
			if (remove)
			{
				line = line.Substring(1);
			}
			SBXMLCore.TElXMLDOMElement prop = SBXMLUtils.__Global.ParseElementFromXMLString("<prop>" + line + "</prop>", document);
			string ns = ChildText(prop, "ns");
			string name = ChildText(prop, "name");
			string value = ChildText(prop, "value");
			if (SBStrUtils.__Global.StringIsEmpty(name) || SBStrUtils.__Global.StringIsEmpty(ns))
			{
				sbx200jo.b(1048577, "Wrong input data format");
			}
			TElWebDAVPropertyInfo info = new TElWebDAVPropertyInfo(ns, name, value);
			if (remove && removeList != null)
			{
				removeList.Add(info);
			}
			else
			{
				list.Add(info);
			}
		}
	}

	private static string ChildText(SBXMLCore.TElXMLDOMElement parent, string localName)
	{
		SBXMLCore.TElXMLDOMElement child = SBXMLUtils.__Global.FindChildElementByLocalName(parent, localName);
		return child != null ? child.TextContent : "";
	}

	/// <summary>One line per property: "&lt;ns&gt;..&lt;/ns&gt;&lt;name&gt;..&lt;/name&gt;&lt;value&gt;..&lt;/value&gt;&lt;status&gt;..&lt;/status&gt;".</summary>
	protected static string FormatProperties(TElWebDAVPropertyInfoList list)
	{
		System.Text.StringBuilder result = new System.Text.StringBuilder();
		for (int i = 0; i < list.Count; i++)
		{
			result.Append(string.Format("<ns>{0}</ns><name>{1}</name><value>{2}</value><status>{3}</status>", list[i].NS, list[i].Name, list[i].Value, list[i].Status));
			result.Append("\r\n");
		}
		return result.ToString();
	}

	protected static TSBWebDAVDepth DepthOf(int value)
	{
		switch (value)
		{
			case 0: return TSBWebDAVDepth.wddZero;
			case 1: return TSBWebDAVDepth.wddOne;
			case 2: return TSBWebDAVDepth.wddInfinity;
		}
		sbx200jo.b(1048577, "Invalid lock depth");
		return TSBWebDAVDepth.wddZero;
	}

	protected static TSBWebDAVLockScope ScopeOf(int value)
	{
		switch (value)
		{
			case 0: return TSBWebDAVLockScope.wlsExclusive;
			case 1: return TSBWebDAVLockScope.wlsShared;
		}
		sbx200jo.b(1048577, "Invalid lock scope");
		return TSBWebDAVLockScope.wlsExclusive;
	}

	protected string List(string url, bool recursive, bool includeFiles, bool includeDirectories)
	{
		CheckActive();
		System.Text.StringBuilder result = new System.Text.StringBuilder();
		TElWebDAVObjectList objects = new TElWebDAVObjectList();
		try
		{
			a(0, "WebDAVClient.BeforeListDirectory.WebDAVClient", client);
			client.List(url, objects, recursive ? TSBWebDAVDepth.wddInfinity : TSBWebDAVDepth.wddOne);
			for (int i = 0; i < objects.Count; i++)
			{
				TElWebDAVStorageObject item = objects[i];
				if (item.Collection ? !includeDirectories : !includeFiles)
				{
					continue;
				}
				if (result.Length > 0)
				{
					result.Append("\r\n");
				}
				result.Append(item.FullURL);
				if (owner != null)
				{
					string modified = SBUtils.__Global.DateTimeToUTCTime(item.LastModified, false);
					listEntry = new SecureBlackbox.SimpleWebDAVEntry();
					listEntry.SetDisplayName(item.DisplayName);
					listEntry.SetATime(modified);
					listEntry.SetCTime(modified);
					listEntry.SetMTime(modified);
					listEntry.SetContentType(item.ContentType);
					listEntry.SetDirectory(item.Collection);
					listEntry.SetETag(item.ETag);
					listEntry.SetHasETag(!SBStrUtils.__Global.StringIsEmpty(item.ETag));
					listEntry.SetFullURL(item.FullURL);
					listEntry.SetParentURL(item.ParentURL);
					listEntry.SetSize(item.ContentLength);
					listEntry.SetSupportsExclusiveLock(item.SupportsExclusiveLock);
					listEntry.SetSupportsSharedLock(item.SupportsSharedLock);
					listEntry.SetURL(item.URL);
					try
					{
						owner.FireListEntry(item.FullURL);
					}
					finally
					{
						listEntry = null;
					}
				}
			}
		}
		catch (Exception e)
		{
			sbx200ki.a(e, "Failed to enumerate directory");
		}
		return result.ToString();
	}

	#endregion

	#region Properties

	/// <summary>CurrentLocks: the held locks as XML, one per line.</summary>
	public string s()
	{
		if (locks == null)
		{
			return "";
		}
		System.Text.StringBuilder result = new System.Text.StringBuilder();
		for (int i = 0; i < locks.Count; i++)
		{
			if (i > 0)
			{
				result.Append("\r\n");
			}
			result.Append(locks[i].ToXML(true, "", true, client.AllowHashSignInURL));
		}
		return result.ToString();
	}

	/// <summary>CurrentLocks: one lock's XML per line; empty drops them all.</summary>
	public void f(string value)
	{
		locks = null;
		if (SBStrUtils.__Global.StringIsEmpty(value))
		{
			return;
		}
		SBStringList.TElStringList lines = new SBStringList.TElStringList();
		lines.Text = value;
		if (lines.Count == 0)
		{
			return;
		}
		TElWebDAVLockList list = new TElWebDAVLockList();
		for (int i = 0; i < lines.Count; i++)
		{
			list.Add(LockFromText(lines[i]));
		}
		locks = list;
	}

	public bool y() { return client.EncodeURL; }
	public new void a(bool value) { client.EncodeURL = value; }
	public int r() { return lockTimeout; }
	public void e(int value) { lockTimeout = value; }
	public int p() { return lockDepth; }
	public int o() { return lockScope; }
	public bool z() { return moveToRename; }
	public void b(bool value) { moveToRename = value; }
	public bool aa() { return overwriteOnCopy; }
	public void c(bool value) { overwriteOnCopy = value; }
	public bool ab() { return overwriteOnMove; }
	public void d(bool value) { overwriteOnMove = value; }
	public string k() { return https.RequestParameters.Password; }
	public void d(string value) { https.RequestParameters.Password = value; }
	public string j() { return https.RequestParameters.Username; }
	public void c(string value) { https.RequestParameters.Username = value; }
	public string m() { return client.Owner; }
	public void e(string value) { client.Owner = value; }
	public string n() { return client.BaseURL; }
	public bool u() { return https.Active; }
	/// <summary>The resource being reported by the ListEntry event (null outside it).</summary>
	public SecureBlackbox.SimpleWebDAVEntry t() { return listEntry; }

	protected override string cb(string name)
	{
		if (SBStrUtils.__Global.StringEquals(name, "LockScope", true)) return lockScope.ToString();
		if (SBStrUtils.__Global.StringEquals(name, "LockDepth", true)) return lockDepth.ToString();
		if (SBStrUtils.__Global.StringEquals(name, "UseOptionsForExistenceCheck", true)) return client.UseOptionsForExistenceCheck ? "True" : "False";
		return base.cb(name);
	}

	protected override void cc(string name, string value)
	{
		if (SBStrUtils.__Global.StringEquals(name, "LockScope", true))
		{
			ScopeOf(sbx200jo.i(value));
			lockScope = sbx200jo.i(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "LockDepth", true))
		{
			DepthOf(sbx200jo.i(value));
			lockDepth = sbx200jo.i(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "UseOptionsForExistenceCheck", true))
		{
			client.UseOptionsForExistenceCheck = SBStrUtils.__Global.StringEquals(value, "True", true);
		}
		else
		{
			base.cc(name, value);
		}
	}

	#endregion

	#region Operations

	/// <summary>Connect: sets the base URL of the WebDAV folder, which probes the server (OPTIONS) and so opens the session.</summary>
	public void i(string url)
	{
		CheckURL(url, "The URL is empty");
		if (https.Active)
		{
			sbx200jo.b(1048579, "The component is already connected");
		}
		base.a(https);
		ds();
		try
		{
			a(0, "WebDAVClient.BeforeOpenConnection.WebDAVClient", client);
			client.BaseURL = url;
			bii.a(https.ConnectionInfo);
		}
		catch (Exception e)
		{
			sbx200ki.a(e, "Connection failed");
		}
		finally
		{
			if (bia.ProxyType == 3)
			{
				bia.ResponseHeaders = https.WebTunnelResponseHeaders.Text;
				bia.ResponseBody = https.WebTunnelResponseBody;
			}
		}
	}

	/// <summary>Disconnect: cancels a running request and closes the session (nothing when not connected).</summary>
	public void af()
	{
		if (!https.Active)
		{
			return;
		}
		try
		{
			client.CancelRequest();
			https.Close(true);
		}
		catch (Exception e)
		{
			sbx200ki.a(e, "Disconnect failed");
		}
	}

	/// <summary>UploadFile.</summary>
	public void c(string localFile, string url)
	{
		CheckURL(localFile, "Local filename is empty");
		CheckURL(url, "The URL is empty");
		CheckActive();
		TElWebDAVErrorList errors = new TElWebDAVErrorList();
		try
		{
			a(0, "WebDAVClient.BeforeUploadFile.WebDAVClient", client);
			client.UploadFile(localFile, url, locks, errors);
		}
		catch (Exception e)
		{
			sbx200ki.a(e, "Failed to upload the file");
		}
		ReportErrors(errors);
	}

	/// <summary>UploadStream.</summary>
	public void a(Stream localStream, string url)
	{
		if (localStream == null)
		{
			sbx200jo.b(1048577, "No local stream has been provided");
		}
		CheckURL(url, "The URL is empty");
		CheckActive();
		TElWebDAVErrorList errors = new TElWebDAVErrorList();
		try
		{
			a(0, "WebDAVClient.BeforeUploadStream.WebDAVClient", client);
			client.UploadStream(localStream, url, SBTypes.TSBFileTransferMode.ftmOverwrite, -1, locks, errors);
		}
		catch (Exception e)
		{
			sbx200ki.a(e, "Failed to upload the file");
		}
		ReportErrors(errors);
	}

	/// <summary>DownloadFile.</summary>
	public void d(string url, string localFile)
	{
		CheckURL(localFile, "Local filename is empty");
		CheckURL(url, "The URL is empty");
		CheckActive();
		try
		{
			a(0, "WebDAVClient.BeforeDownloadFile.WebDAVClient", client);
			client.DownloadFile(url, localFile);
		}
		catch (Exception e)
		{
			sbx200ki.a(e, "Failed to download the file");
		}
	}

	/// <summary>DownloadStream.</summary>
	public void a(string url, Stream localStream)
	{
		if (localStream == null)
		{
			sbx200jo.b(1048577, "No local stream has been provided");
		}
		CheckURL(url, "The URL is empty");
		CheckActive();
		try
		{
			a(0, "WebDAVClient.BeforeDownloadFile.WebDAVClient", client);
			client.DownloadStream(url, localStream, SBTypes.TSBFileTransferMode.ftmOverwrite, -1);
		}
		catch (Exception e)
		{
			sbx200ki.a(e, "Failed to download the file");
		}
	}

	/// <summary>DeleteFile.</summary>
	public void j(string url) { Delete(url, "WebDAVClient.BeforeDeleteFile.WebDAVClient"); }

	/// <summary>DeleteDir.</summary>
	public void k(string url) { Delete(url, "WebDAVClient.BeforeDeleteDir.WebDAVClient"); }

	protected void Delete(string url, string notification)
	{
		CheckURL(url, "The URL is empty");
		CheckActive();
		TElWebDAVErrorList errors = new TElWebDAVErrorList();
		try
		{
			a(0, notification, client);
			client.DeleteObject(url, locks, errors);
		}
		catch (Exception e)
		{
			sbx200ki.a(e, "Failed to delete the object");
		}
		ReportErrors(errors);
	}

	/// <summary>DirExists (false when the check fails).</summary>
	public bool l(string url)
	{
		CheckURL(url, "The URL is empty");
		CheckActive();
		try
		{
			a(0, "WebDAVClient.BeforeDirExists.WebDAVClient", client);
			return client.DirectoryExists(url);
		}
		catch (Exception)
		{
			return false;
		}
	}

	/// <summary>FileExists (false when the check fails).</summary>
	public bool m(string url)
	{
		CheckURL(url, "The URL is empty");
		CheckActive();
		try
		{
			a(0, "WebDAVClient.BeforeFileExists.WebDAVClient", client);
			return client.FileExists(url);
		}
		catch (Exception)
		{
			return false;
		}
	}

	/// <summary>GetFileSize (-1 when it can't be had).</summary>
	public long n(string url)
	{
		CheckURL(url, "The URL is empty");
		CheckActive();
		try
		{
			a(0, "WebDAVClient.BeforeGetFileSize.WebDAVClient", client);
			return client.GetFileSize(url);
		}
		catch (Exception)
		{
			return -1;
		}
	}

	/// <summary>ListDir: the full URLs of the folder's resources, CRLF-separated.</summary>
	public string a(string url, bool includeFiles, bool includeDirectories) { return List(url, false, includeFiles, includeDirectories); }

	/// <summary>ListDirRecursive.</summary>
	public string b(string url, bool includeFiles, bool includeDirectories) { return List(url, true, includeFiles, includeDirectories); }

	/// <summary>MakeDir.</summary>
	public void o(string url)
	{
		CheckURL(url, "The URL is empty");
		CheckActive();
		try
		{
			a(0, "WebDAVClient.BeforeMakeDir.WebDAVClient", client);
			client.CreateCollection(url, locks);
		}
		catch (Exception e)
		{
			sbx200ki.a(e, "Failed to create the directory");
		}
	}

	/// <summary>Rename (by MOVE when MoveToRename is set).</summary>
	public void e(string sourceUrl, string destinationUrl)
	{
		CheckURL(sourceUrl, "The source URL is empty");
		CheckURL(destinationUrl, "The destination URL is not set");
		CheckActive();
		try
		{
			a(0, "WebDAVClient.BeforeRenameFile.WebDAVClient", client);
			client.Rename(sourceUrl, destinationUrl, moveToRename, locks);
		}
		catch (Exception e)
		{
			sbx200ki.a(e, "Failed to rename the object");
		}
	}

	/// <summary>Copy (overwriting as OverwriteOnCopy says).</summary>
	public void f(string sourceUrl, string destinationUrl)
	{
		CheckURL(sourceUrl, "The source URL is empty");
		CheckURL(destinationUrl, "The destination URL is not set");
		CheckActive();
		TElWebDAVErrorList errors = new TElWebDAVErrorList();
		try
		{
			a(0, "WebDAVClient.BeforeCopy.WebDAVClient", client);
			client.CopyObject(sourceUrl, destinationUrl, overwriteOnCopy, locks, errors);
		}
		catch (Exception e)
		{
			sbx200ki.a(e, "Failed to copy the object");
		}
		ReportErrors(errors);
	}

	/// <summary>MoveFile (overwriting as OverwriteOnMove says).</summary>
	public void g(string sourceUrl, string destinationUrl)
	{
		CheckURL(sourceUrl, "The source URL is empty");
		CheckURL(destinationUrl, "The destination URL is not set");
		CheckActive();
		TElWebDAVErrorList errors = new TElWebDAVErrorList();
		try
		{
			a(0, "WebDAVClient.BeforeMove.WebDAVClient", client);
			client.MoveObject(sourceUrl, destinationUrl, overwriteOnMove, locks, errors);
		}
		catch (Exception e)
		{
			sbx200ki.a(e, "Failed to move the object");
		}
		ReportErrors(errors);
	}

	/// <summary>Lock: locks the resource (scope, depth, timeout and owner as set) and returns the lock's XML.</summary>
	public string p(string url)
	{
		CheckURL(url, "The URL is empty");
		CheckActive();
		string result = "";
		try
		{
			a(0, "WebDAVClient.BeforeLock.WebDAVClient", client);
			TElWebDAVLock held = client.Lock(url, client.Owner, ScopeOf(lockScope), DepthOf(lockDepth), lockTimeout);
			result = held.ToXML(true, "", true, client.AllowHashSignInURL);
		}
		catch (Exception e)
		{
			sbx200ki.a(e, "Operation failed");
		}
		return result;
	}

	/// <summary>Unlock: releases the lock given as its XML.</summary>
	public void h(string url, string lockText)
	{
		CheckURL(url, "The URL is empty");
		CheckURL(lockText, "No lock string specified");
		CheckActive();
		TElWebDAVErrorList errors = new TElWebDAVErrorList();
		try
		{
			a(0, "WebDAVClient.BeforeUnlock.WebDAVClient", client);
			client.Unlock(url, LockFromText(lockText), errors);
		}
		catch (Exception e)
		{
			sbx200ki.a(e, "Operation failed");
		}
		ReportErrors(errors);
	}

	/// <summary>RefreshLock: renews the lock given as its XML.</summary>
	public void i(string url, string lockText)
	{
		CheckURL(url, "The URL is empty");
		CheckURL(lockText, "No lock string specified");
		CheckActive();
		try
		{
			a(0, "WebDAVClient.BeforeRefreshLock.WebDAVClient", client);
			client.RefreshLock(url, LockFromText(lockText));
		}
		catch (Exception e)
		{
			sbx200ki.a(e, "Operation failed");
		}
	}

	/// <summary>
	/// CustomRequest: PROPFIND reads the listed properties (all of them when none is listed) and returns them with
	/// their status; PROPPATCH sets the listed properties and removes the "-" marked ones. Other methods are refused.
	/// </summary>
	public string a(string url, string method, string properties)
	{
		CheckActive();
		try
		{
			if (SBStrUtils.__Global.StringEquals("PROPFIND", method, true))
			{
				TElWebDAVPropertyInfoList list = new TElWebDAVPropertyInfoList();
				if (SBStrUtils.__Global.StringIsEmpty(properties))
				{
					client.ReadAllProperties(url, list);
				}
				else
				{
					ParseProperties(properties, list, null);
					client.ReadProperties(url, list);
				}
				return FormatProperties(list);
			}
			if (SBStrUtils.__Global.StringEquals("PROPPATCH", method, true))
			{
				TElWebDAVPropertyInfoList set = new TElWebDAVPropertyInfoList();
				TElWebDAVPropertyInfoList remove = new TElWebDAVPropertyInfoList();
				ParseProperties(properties, set, remove);
				client.ChangeProperties(url, set, remove, locks);
				return "";
			}
		}
		catch (sbx200n)
		{
			throw;
		}
		catch (Exception e)
		{
			sbx200ki.a(e, "Operation failed");
		}
		sbx200jo.b(1048577, "Unsupported request method");
		return "";
	}

	#endregion

	public override sbx200t.lj cd()
	{
		return sbx200gz.ClassInfo.Instance;
	}

	/// <summary>The class registration entry of the WebDAV client core (creates instances, registers through the base).</summary>
	public class ClassInfo : sbx200bq.ml
	{
		public static readonly sbx200gz.ClassInfo Instance = new sbx200gz.ClassInfo();

		protected ClassInfo()
		{
		}

		public override Type ce()
		{
			return typeof(sbx200gz);
		}

		public override object cf(object ownerObject, object data)
		{
			return new sbx200gz(ownerObject, data);
		}
	}
}
