using System;
using SBWebDAVCommon;
using SBXMLCore;

namespace SBWebDAVServer
{
	/// <summary>
	/// The WebDAV request handlers the router (ProcessRequest) names and the response builders the
	/// report and MKCOL handlers call: LOCK/refresh/UNLOCK (RFC 4918 9.10/9.11), COPY/MOVE (9.8/9.9),
	/// PROPPATCH (9.2), ACL (RFC 3744 8.1) and REPORT dispatch, If-header lists (RFC 4918 10.4).
	/// </summary>
	public partial class TElWebDAVServer
	{
		/// <summary>Whether deleting a resource also removes its stored properties.</summary>
		public bool DeleteWithProperties
		{
			get { return FDeleteWithProperties; }
			set { FDeleteWithProperties = value; }
		}

		/// <summary>The file system the resources are kept in.</summary>
		public SBCustomFSAdapter.TElCustomFileSystemAdapter FileSystemAdapter
		{
			get { return FFSAdapter; }
			set { SetFileSystemAdapter(value); }
		}

		/// <summary>The list of active locks; without one the server does not lock.</summary>
		public TElWebDAVCustomLockList GlobalLockList
		{
			get { return FGlobalLockList; }
			set { SetGlobalLockList(value); }
		}

		/// <summary>Lock timeout (seconds) used when a LOCK request names none.</summary>
		public long DefaultLockTimeout
		{
			get { return FDefaultLockTimeout; }
			set { FDefaultLockTimeout = value; }
		}

		/// <summary>The HTTP(S) server engine the WebDAV server answers through.</summary>
		public SBHTTPSServer.TElHTTPSServer HTTPSServer
		{
			get { return FHTTPSServer; }
		}

		private string RequestHeader(string Name)
		{
			string S = SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(FCurrentRequest.CustomHeaders, Name);
			return S == null ? "" : S.Trim();
		}

		private static string DAVError(string Condition)
		{
			return "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\"><D:" + Condition + "/></D:error>";
		}

		// Loads the request body; null (and 400 set) when it is not XML or its root is not NS:Name.
		private TElXMLDOMElement LoadRequestRoot(TElXMLDOMDocument Doc, string NS, string Name)
		{
			try
			{
				FData.Position = 0;
				Doc.LoadFromStream(FData);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				DoStatusCode(400);
				return null;
			}
			TElXMLDOMElement Root = Doc.DocumentElement;
			if (Root == null || Root.LocalName != Name || Root.NamespaceURI != NS)
			{
				DoStatusCode(400);
				return null;
			}
			return Root;
		}

		private static void FreeObject(object Obj)
		{
			SBUtils.__Global.FreeAndNil(ref Obj);
		}

		/// <summary>
		/// One list of an If header (RFC 4918 10.4.2): true when every condition holds. A lock token
		/// holds when an active lock with that token covers the list's resource; an entity tag when
		/// it equals the resource's getetag; "Not" inverts the condition.
		/// </summary>
		private bool EvaluateIfHeaderList(ref IfHeaderContext Locals, TElWebDAVIfResource Resource)
		{
			if (Resource == null || Resource.Count == 0)
				return false;
			for (int i = 0; i < Resource.Count; i++)
			{
				TElWebDAVIfState State = Resource[i];
				bool Holds;
				if (State.AType == TSBWebDAVIfStateType.stLockToken)
				{
					TElWebDAVLock Lock = Locals.Server.FGlobalLockList != null ? Locals.Server.FGlobalLockList.Find(State.Value) : null;
					Holds = Lock != null && !Lock.Unlocked && Lock.LocksURL(Resource.URI);
				}
				else
				{
					string ETag = null;
					bool IsPrincipal = false;
					TElWebDAVProperty P = Locals.Server.GetProperty("DAV:", "getetag");
					Holds = P != null && Locals.Server.ResourceExists(Resource.URI, ref IsPrincipal)
						&& P.Read(Resource.URI, ref ETag) && ETag != null && StripETag(ETag) == StripETag(State.Value);
				}
				if (!State.Condition)
					Holds = !Holds;
				if (!Holds)
					return false;
			}
			return true;
		}

		private static string StripETag(string S)
		{
			S = (S ?? "").Trim();
			if (S.StartsWith("W/", StringComparison.Ordinal))
				S = S.Substring(2);
			return S.Trim('"');
		}

		// The Timeout header (RFC 4918 10.7): the first of its comma-separated values that parses,
		// else the default timeout.
		private long RequestedLockTimeout(long Default)
		{
			string H = RequestHeader("Timeout");
			foreach (string Part in H.Split(','))
			{
				string P = Part.Trim();
				if (P.Length == 0)
					continue;
				try
				{
					long T = TElWebDAVLock.StringToTimeout(P);
					if (T > 0)
						return T;
				}
				catch (EElWebDAVError)
				{
				}
			}
			return Default;
		}

		private string LockDiscoveryXML(TElWebDAVLock Lock)
		{
			return "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:prop xmlns:D=\"DAV:\"><D:lockdiscovery>" + Lock.ToXML(true, "D", true, false) + "</D:lockdiscovery></D:prop>";
		}

		// True when an active lock of the list overlaps the new one and the two cannot coexist
		// (either is exclusive).
		private bool LockConflicts(TElWebDAVLock NewLock)
		{
			for (int i = 0; i < FGlobalLockList.Count; i++)
			{
				TElWebDAVLock L = FGlobalLockList[i];
				if (L == null || L.Unlocked)
					continue;
				bool Overlaps = L.LocksURL(NewLock.URL) || NewLock.LocksURL(L.URL);
				if (Overlaps && !NewLock.CompatibleWith(L))
					return true;
			}
			return false;
		}

		/// <summary>
		/// LOCK with a lockinfo body: a write lock (exclusive or shared, depth 0 or infinity) on the
		/// request URL, an unmapped URL being created empty (201). Conflicting locks give 423.
		/// </summary>
		protected internal void ProcessLockReq()
		{
			if (FGlobalLockList == null)
			{
				DoStatusCode(501);
				return;
			}
			string URL = FCurrentRequest.URL;
			bool Restricted = false;
			bool Exists = ResourceExists(URL, ref Restricted);
			if (Exists && Restricted)
			{
				DoStatusCode(403);
				return;
			}
			int Privileges = 0;
			short Needed = Exists ? __Global.wdpWriteContent : __Global.wdpBind;
			if (DoGetUserPrivileges(URL, ref Privileges) && (Privileges & Needed) != Needed)
			{
				ReportNeedPrivileges(URL, Needed);
				return;
			}
			TSBWebDAVDepth Depth = TSBWebDAVDepth.wddInfinity;
			string DepthStr = RequestHeader("Depth");
			if (DepthStr.Length > 0)
			{
				try
				{
					Depth = SBWebDAVCommon.__Global.StrToDepth(DepthStr);
				}
				catch (EElWebDAVError)
				{
					Depth = TSBWebDAVDepth.wddOne;
				}
				if (Depth == TSBWebDAVDepth.wddOne)
				{
					DoStatusCode(400);
					return;
				}
			}
			TElXMLDOMDocument Doc = new TElXMLDOMDocument();
			try
			{
				TElXMLDOMElement Root = LoadRequestRoot(Doc, "DAV:", "lockinfo");
				if (Root == null)
					return;
				TElXMLDOMElement ScopeNode = SBXMLUtils.__Global.FindChildElementByLocalName(Root, "lockscope");
				TElXMLDOMElement TypeNode = SBXMLUtils.__Global.FindChildElementByLocalName(Root, "locktype");
				TElXMLDOMElement ScopeValue = ScopeNode != null ? SBWebDAVCommon.__Global.SingleChildElement(ScopeNode) : null;
				TElXMLDOMElement TypeValue = TypeNode != null ? SBWebDAVCommon.__Global.SingleChildElement(TypeNode) : null;
				if (ScopeValue == null || TypeValue == null || TypeValue.LocalName != "write"
					|| (ScopeValue.LocalName != "exclusive" && ScopeValue.LocalName != "shared"))
				{
					DoStatusCode(400);
					return;
				}
				TSBWebDAVLockScope Scope = ScopeValue.LocalName == "shared" ? TSBWebDAVLockScope.wlsShared : TSBWebDAVLockScope.wlsExclusive;
				string Owner = "";
				TElXMLDOMElement OwnerNode = SBXMLUtils.__Global.FindChildElementByLocalName(Root, "owner");
				if (OwnerNode != null)
				{
					TElXMLDOMElement Href = SBXMLUtils.__Global.FindChildElementByLocalName(OwnerNode, "href");
					Owner = System.Security.SecurityElement.Escape(((Href != null) ? Href.TextContent : OwnerNode.TextContent).Trim());
				}
				long Timeout = RequestedLockTimeout(FDefaultLockTimeout);

				FGlobalLockList.Enter(false);
				try
				{
					string IfStr = RequestHeader("If");
					if (IfStr.Length > 0)
					{
						TElWebDAVIfHeader IfH = new TElWebDAVIfHeader(URL);
						try
						{
							if (!IfH.Process(IfStr))
							{
								DoStatusCode(400);
								return;
							}
							if (!EvaluateIfHeader(IfH))
							{
								DoStatusCode(412);
								return;
							}
						}
						finally
						{
							FreeObject(IfH);
						}
					}
					TElWebDAVLock Lock = new TElWebDAVLock(URL, Owner, Scope, Depth, Timeout, __Global.SLockTokenPrefix + ":" + Guid.NewGuid().ToString());
					if (LockConflicts(Lock))
					{
						FreeObject(Lock);
						FRespXML = DAVError("no-conflicting-lock");
						DoStatusCode(423);
						return;
					}
					int Status = 200;
					if (!Exists)
					{
						if (!FFSAdapter.DirectoryExists(SBWebDAVCommon.__Global.URLExtractParent(URL)))
						{
							FreeObject(Lock);
							DoStatusCode(409);
							return;
						}
						Status = CreateEmptyFile();
						if (Status != 201)
						{
							FreeObject(Lock);
							DoStatusCode(Status);
							return;
						}
					}
					FGlobalLockList.Add(Lock);
					FCurrentResponse.CustomHeaders.Add("Lock-Token: <" + Lock.Token + ">");
					FRespXML = LockDiscoveryXML(Lock);
					DoStatusCode(Status);
				}
				finally
				{
					FGlobalLockList.Done();
				}
			}
			finally
			{
				FreeObject(Doc);
			}
		}

		/// <summary>
		/// LOCK without a body: refreshes the lock the If header names on the request URL with the
		/// requested (or the lock's own) timeout; 412 when the header names no such lock.
		/// </summary>
		protected internal void ProcessRefreshLockReq()
		{
			if (FGlobalLockList == null)
			{
				DoStatusCode(501);
				return;
			}
			string URL = FCurrentRequest.URL;
			string IfStr = RequestHeader("If");
			if (IfStr.Length == 0)
			{
				DoStatusCode(400);
				return;
			}
			TElWebDAVIfHeader IfH = new TElWebDAVIfHeader(URL);
			SBLists.ArrayList Locks = null;
			FGlobalLockList.Enter(false);
			try
			{
				if (!IfH.Process(IfStr))
				{
					DoStatusCode(400);
					return;
				}
				Locks = FGlobalLockList.FindAll(URL);
				TElWebDAVLock Lock = UnlockTokenProvided(URL, IfH, Locks);
				if (Lock == null || Lock.Unlocked)
				{
					FRespXML = DAVError("lock-token-matches-request-uri");
					DoStatusCode(412);
					return;
				}
				Lock.Refresh(RequestedLockTimeout(Lock.Timeout));
				FRespXML = LockDiscoveryXML(Lock);
				DoStatusCode(200);
			}
			finally
			{
				FGlobalLockList.Done();
				FreeObject(Locks);
				FreeObject(IfH);
			}
		}

		/// <summary>
		/// UNLOCK: removes the lock named by the Lock-Token header; 409 when that lock does not
		/// cover the request URL. Unlocking another owner's lock needs the unlock privilege.
		/// </summary>
		protected internal void ProcessUnlockReq()
		{
			if (FGlobalLockList == null)
			{
				DoStatusCode(501);
				return;
			}
			string URL = FCurrentRequest.URL;
			string Token = RequestHeader("Lock-Token");
			if (Token.StartsWith("<", StringComparison.Ordinal) && Token.EndsWith(">", StringComparison.Ordinal))
				Token = Token.Substring(1, Token.Length - 2).Trim();
			if (Token.Length == 0)
			{
				DoStatusCode(400);
				return;
			}
			FGlobalLockList.Enter(false);
			try
			{
				TElWebDAVLock Lock = FGlobalLockList.Find(Token);
				if (Lock == null || !Lock.LocksURL(URL))
				{
					FRespXML = DAVError("lock-token-matches-request-uri");
					DoStatusCode(409);
					return;
				}
				int Privileges = 0;
				if (!SBStrUtils.__Global.StringEquals(Lock.Owner, FUsername) && DoGetUserPrivileges(URL, ref Privileges)
					&& (Privileges & __Global.wdpUnlock) != __Global.wdpUnlock)
				{
					ReportNeedPrivileges(URL, __Global.wdpUnlock);
					return;
				}
				if (Lock.InUse)
				{
					DoStatusCode(423);
					return;
				}
				Lock.Unlock();
				FGlobalLockList.Remove(Lock);
				DoStatusCode(204);
			}
			finally
			{
				FGlobalLockList.Done();
			}
		}

		// The resource and, for a collection walked to Depth, its members: collections end with
		// "/". Null (and 500 set) when the listing fails.
		private SBStringList.TElStringList ListResourceTree(string URL, bool Recursive)
		{
			SBStringList.TElStringList Urls = new SBStringList.TElStringList();
			if (ResourceType(URL) != SBCustomFSAdapter.TSBFileType.sftDirectory)
			{
				Urls.Add(URL);
				return Urls;
			}
			string Base = SBWebDAVCommon.__Global.URLAddPostfixSlash(URL);
			Urls.Add(Base);
			if (!Recursive)
				return Urls;
			SBCustomFSAdapter.TElVFSEntryInformationList Entries = null;
			try
			{
				if (FFSAdapter.EnumDirectoryEntries(URL, "*", true, out Entries) != 0)
				{
					FreeObject(Urls);
					DoStatusCode(500);
					return null;
				}
				if (Entries != null)
					for (int i = 0; i < Entries.Count; i++)
						Urls.Add(Base + SBWebDAVCommon.__Global.URLFixSlashes(Entries[i].FullName)
							+ (Entries[i].FileType == SBCustomFSAdapter.TSBFileType.sftDirectory ? "/" : ""));
			}
			finally
			{
				FreeObject(Entries);
			}
			return Urls;
		}

		// Copies (and on a move removes) the writable stored properties of one resource. A collection
		// keeps them under its URL without the closing slash (as MKCOL and PROPPATCH store them).
		private void CopyResourceProperties(string SrcURL, string DestURL, bool MoveOp)
		{
			if (SrcURL.Length > 1 && SrcURL.EndsWith("/", StringComparison.Ordinal))
				SrcURL = SrcURL.Substring(0, SrcURL.Length - 1);
			if (DestURL.Length > 1 && DestURL.EndsWith("/", StringComparison.Ordinal))
				DestURL = DestURL.Substring(0, DestURL.Length - 1);
			for (int i = 0; i < PropertiesCount; i++)
			{
				TElWebDAVProperty P = GetPropertyByIndex(i);
				if (P.Protect || P.AsXML)
					continue;
				string Value = null;
				if (P.Read(SrcURL, ref Value) && Value != null)
					P.Write(DestURL, Value);
				if (MoveOp)
					P.Remove(SrcURL);
			}
		}

		/// <summary>
		/// COPY and MOVE (MoveOp): the resource, and for a collection its members (COPY with Depth 0
		/// copies the collection alone), go to the Destination URL. 201 when the destination was
		/// new, 204 when it was overwritten, 412 when it exists and Overwrite is F, 409 without a
		/// parent collection; members that fail are listed in a 207 multistatus.
		/// </summary>
		protected internal void ProcessCopyReq(bool MoveOp)
		{
			string SrcURL = FCurrentRequest.URL;
			string Dest = RequestHeader("Destination");
			if (Dest.Length == 0)
			{
				DoStatusCode(400);
				return;
			}
			string DestURL = SBEncoding.__Global.URLDecode(SBWebDAVCommon.__Global.URLExtractPath(Dest), false);
			bool Overwrite = !SBStrUtils.__Global.StringEquals(RequestHeader("Overwrite").ToUpperInvariant(), "F");
			bool Restricted = false;
			if (!ResourceExists(SrcURL, ref Restricted))
			{
				DoStatusCode(404);
				return;
			}
			if (Restricted)
			{
				DoStatusCode(403);
				return;
			}
			bool IsCollection = ResourceType(SrcURL) == SBCustomFSAdapter.TSBFileType.sftDirectory;
			TSBWebDAVDepth Depth = TSBWebDAVDepth.wddInfinity;
			string DepthStr = RequestHeader("Depth");
			if (DepthStr.Length > 0)
			{
				try
				{
					Depth = SBWebDAVCommon.__Global.StrToDepth(DepthStr);
				}
				catch (EElWebDAVError)
				{
					Depth = TSBWebDAVDepth.wddOne;
				}
				if (Depth == TSBWebDAVDepth.wddOne || (MoveOp && Depth != TSBWebDAVDepth.wddInfinity))
				{
					DoStatusCode(400);
					return;
				}
			}
			if (SBWebDAVCommon.__Global.URLComparePaths(SrcURL, DestURL) || (IsCollection && SBWebDAVCommon.__Global.URLChild(SrcURL, DestURL)))
			{
				DoStatusCode(403);
				return;
			}
			string DestParent = SBWebDAVCommon.__Global.URLExtractParent(DestURL);
			if (!FFSAdapter.DirectoryExists(DestParent))
			{
				DoStatusCode(409);
				return;
			}
			int Privileges = 0;
			if (DoGetUserPrivileges(DestParent, ref Privileges) && (Privileges & __Global.wdpBind) != __Global.wdpBind)
			{
				ReportNeedPrivileges(DestParent, __Global.wdpBind);
				return;
			}
			string SrcParent = SBWebDAVCommon.__Global.URLExtractParent(SrcURL);
			if (MoveOp && DoGetUserPrivileges(SrcParent, ref Privileges) && (Privileges & __Global.wdpUnbind) != __Global.wdpUnbind)
			{
				ReportNeedPrivileges(SrcParent, __Global.wdpUnbind);
				return;
			}
			bool DestIsPrincipal = false;
			bool DestExists = ResourceExists(DestURL, ref DestIsPrincipal);
			if (DestExists && (!Overwrite || DestIsPrincipal))
			{
				DoStatusCode(DestIsPrincipal ? 403 : 412);
				return;
			}
			if (FGlobalLockList != null)
			{
				string IfStr = RequestHeader("If");
				SBLists.ArrayList Locks = null;
				TElWebDAVLock Lock = null;
				int Status = 0;
				FGlobalLockList.Enter(false);
				try
				{
					// A move takes the source away (its locks must be submitted); both operations
					// write the destination.
					if ((MoveOp && !UnlockURL(SrcURL, IfStr, ref Locks, ref Lock, ref Status, ref FRespXML))
						|| (FreeLocks(ref Locks) && !UnlockURL(DestURL, IfStr, ref Locks, ref Lock, ref Status, ref FRespXML)))
					{
						DoStatusCode(Status);
						return;
					}
				}
				finally
				{
					FGlobalLockList.Done();
					FreeLocks(ref Locks);
				}
			}
			if (DestExists)
			{
				SBStringList.TElStringList Old = ListResourceTree(DestURL, true);
				if (Old == null)
					return;
				try
				{
					Old.Sort(new TURLDeleteCompare());
					for (int i = 0; i < Old.Count; i++)
						if (ResourceDelete(Old[i]) != 0)
						{
							DoStatusCode(500);
							return;
						}
				}
				finally
				{
					FreeObject(Old);
				}
			}
			SBStringList.TElStringList Urls = ListResourceTree(SrcURL, Depth == TSBWebDAVDepth.wddInfinity);
			if (Urls == null)
				return;
			SBStringList.TElStringList ToDelete = new SBStringList.TElStringList();
			string Failed = "";
			try
			{
				Urls.Sort(new TURLCopyCompare());
				string SrcBase = IsCollection ? SBWebDAVCommon.__Global.URLAddPostfixSlash(SrcURL) : SrcURL;
				string DestBase = IsCollection ? SBWebDAVCommon.__Global.URLAddPostfixSlash(DestURL) : DestURL;
				for (int i = 0; i < Urls.Count; i++)
				{
					string From = Urls[i];
					string To = DestBase + From.Substring(SrcBase.Length);
					if (ResourceCopy(From, To, MoveOp, ToDelete, true) != 0)
						Failed += "<d:response><d:href>" + System.Security.SecurityElement.Escape(To) + "</d:href><d:status>HTTP/1.1 500 Internal Server Error</d:status></d:response>";
					else
						CopyResourceProperties(From, To, MoveOp);
				}
				if (MoveOp)
				{
					ToDelete.Sort(new TURLDeleteCompare());
					for (int i = 0; i < ToDelete.Count; i++)
						FFSAdapter.DirectoryRemove(ToDelete[i]);
					if (FGlobalLockList != null)
					{
						FGlobalLockList.Enter(false);
						try
						{
							// Locks stay with the URL they were taken on: the moved source's go.
							for (int i = FGlobalLockList.Count - 1; i >= 0; i--)
							{
								TElWebDAVLock L = FGlobalLockList[i];
								if (L != null && SBWebDAVCommon.__Global.URLChild(SrcURL, L.URL))
									FGlobalLockList.Remove(L);
							}
						}
						finally
						{
							FGlobalLockList.Done();
						}
					}
				}
			}
			finally
			{
				FreeObject(Urls);
				FreeObject(ToDelete);
			}
			if (Failed.Length > 0)
			{
				FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><d:multistatus xmlns:d=\"DAV:\">" + Failed + "</d:multistatus>";
				DoStatusCode(207);
				return;
			}
			DoStatusCode(DestExists ? 204 : 201);
		}

		private static bool FreeLocks(ref SBLists.ArrayList Locks)
		{
			object Tmp = Locks;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			Locks = null;
			return true;
		}

		/// <summary>
		/// PROPPATCH: the set and remove instructions of a propertyupdate body, in document order,
		/// applied all or nothing (CreatePropPatchResponse); unknown properties that are set are
		/// added as dead properties, removing an unknown one is no error. Answered with 207.
		/// </summary>
		protected internal void ProcessProppatchReq()
		{
			string URL = FCurrentRequest.URL;
			bool Restricted = false;
			if (!ResourceExists(URL, ref Restricted))
			{
				DoStatusCode(404);
				return;
			}
			int Privileges = 0;
			if (DoGetUserPrivileges(URL, ref Privileges) && (Privileges & __Global.wdpWriteProps) != __Global.wdpWriteProps)
			{
				ReportNeedPrivileges(URL, __Global.wdpWriteProps);
				return;
			}
			if (FGlobalLockList != null)
			{
				SBLists.ArrayList Locks = null;
				TElWebDAVLock Lock = null;
				int Status = 0;
				FGlobalLockList.Enter(false);
				try
				{
					if (!UnlockURL(URL, RequestHeader("If"), ref Locks, ref Lock, ref Status, ref FRespXML))
					{
						DoStatusCode(Status);
						return;
					}
				}
				finally
				{
					FGlobalLockList.Done();
					FreeLocks(ref Locks);
				}
			}
			TElXMLDOMDocument Doc = new TElXMLDOMDocument();
			TElXMLDOMDocument RespDoc = new TElXMLDOMDocument();
			SBXMLCharsets.TElXMLUTF8Codec Codec = new SBXMLCharsets.TElXMLUTF8Codec();
			Codec.WriteBOM = false;
			SBLists.ArrayList SetProps = new SBLists.ArrayList();
			SBLists.ArrayList RemoveProps = new SBLists.ArrayList();
			SBStringList.TElStringList Values = new SBStringList.TElStringList();
			try
			{
				TElXMLDOMElement Root = LoadRequestRoot(Doc, "DAV:", "propertyupdate");
				if (Root == null)
					return;
				for (TElXMLDOMNode Op = Root.FirstChild; Op != null; Op = Op.NextSibling)
				{
					if (Op.NodeType != (int)SBXMLDefs.TXMLNodeType.xeElement)
						continue;
					bool IsSet = Op.LocalName == "set";
					if ((!IsSet && Op.LocalName != "remove") || Op.NamespaceURI != "DAV:")
					{
						DoStatusCode(400);
						return;
					}
					TElXMLDOMElement PropNode = SBXMLUtils.__Global.FindChildElementByLocalName(Op as TElXMLDOMElement, "prop");
					if (PropNode == null)
					{
						DoStatusCode(400);
						return;
					}
					for (TElXMLDOMNode N = PropNode.FirstChild; N != null; N = N.NextSibling)
					{
						if (N.NodeType != (int)SBXMLDefs.TXMLNodeType.xeElement)
							continue;
						TElWebDAVProperty P = GetProperty(N.NamespaceURI, N.LocalName);
						if (P == null && IsSet)
						{
							P = new TElWebDAVProperty(this, N.NamespaceURI, N.LocalName, false, false, false, false, false, false, false, true);
							AddProperty(P);
						}
						if (P == null)
							continue;
						// A later instruction on the same property replaces an earlier one.
						int k = SetProps.IndexOf(P);
						if (k >= 0)
						{
							SetProps.RemoveAt(k);
							Values.Remove(k);
						}
						RemoveProps.Remove(P);
						if (IsSet)
						{
							SetProps.Add(P);
							Values.Add((N as TElXMLDOMElement).InnerXML);
						}
						else
							RemoveProps.Add(P);
					}
				}
				SBLists.ArrayList All = new SBLists.ArrayList();
				try
				{
					for (int i = 0; i < SetProps.Count; i++)
						All.Add(SetProps[i]);
					for (int i = 0; i < RemoveProps.Count; i++)
						All.Add(RemoveProps[i]);
					TElXMLDOMElement Multi = RespDoc.CreateElementNS("DAV:", AppendPrefix("DAV:", "multistatus"));
					RespDoc.AppendChild(Multi);
					Multi.AppendChild(CreatePropPatchResponse(RespDoc, URL, All, Values, null));
				}
				finally
				{
					FreeObject(All);
				}
				RespDoc.SaveToStream(FResponse, 0, Codec);
				DoStatusCode(207);
			}
			finally
			{
				FreeObject(Doc);
				FreeObject(RespDoc);
				FreeObject(Codec);
				FreeObject(SetProps);
				FreeObject(RemoveProps);
				FreeObject(Values);
			}
		}

		/// <summary>
		/// ACL (RFC 3744 8.1): the ace elements of the acl body are handed to OnSetACL, which
		/// stores them or names the precondition they break (answered 403 with that error).
		/// </summary>
		protected internal void ProcessACLReq()
		{
			string URL = FCurrentRequest.URL;
			if (!ACLOptions.UseACL || ACLOptions.FOnSetACL == null)
			{
				DoStatusCode(405);
				return;
			}
			bool Restricted = false;
			if (!ResourceExists(URL, ref Restricted))
			{
				DoStatusCode(404);
				return;
			}
			int Privileges = 0;
			if (DoGetUserPrivileges(URL, ref Privileges) && (Privileges & __Global.wdpWriteACL) != __Global.wdpWriteACL)
			{
				ReportNeedPrivileges(URL, __Global.wdpWriteACL);
				return;
			}
			TElXMLDOMDocument Doc = new TElXMLDOMDocument();
			SBLists.ArrayList Aces = new SBLists.ArrayList();
			try
			{
				TElXMLDOMElement Root = LoadRequestRoot(Doc, "DAV:", "acl");
				if (Root == null)
					return;
				for (TElXMLDOMNode N = Root.FirstChild; N != null; N = N.NextSibling)
				{
					if (N.NodeType != (int)SBXMLDefs.TXMLNodeType.xeElement || N.LocalName != "ace")
						continue;
					TElWebDAVACE Ace = new TElWebDAVACE();
					Aces.Add(Ace);
					try
					{
						Ace.LoadFromXML(N as TElXMLDOMElement);
					}
					catch (EElWebDAVError)
					{
						DoStatusCode(400);
						return;
					}
				}
				TSBWebDAVACLError Error = TSBWebDAVACLError.waeNone;
				int Status = 200;
				ACLOptions.FOnSetACL(this, URL, FPrincipal, Aces, ref Error, ref Status);
				if (Error != TSBWebDAVACLError.waeNone)
				{
					FRespXML = DAVError(ACLErrorToString(Error));
					DoStatusCode(Status == 200 ? 403 : Status);
					return;
				}
				DoStatusCode(Status);
			}
			finally
			{
				for (int i = 0; i < Aces.Count; i++)
					((TElWebDAVACE)Aces[i]).Free();
				FreeObject(Aces);
				FreeObject(Doc);
			}
		}

		/// <summary>
		/// REPORT: dispatched by the root element of the body to the CardDAV/CalDAV query and
		/// multiget reports, the free-busy query and the ACL principal reports; any other report is
		/// refused with 403 and the supported-report precondition (RFC 3253 3.6).
		/// </summary>
		protected internal void ProcessReportReq()
		{
			string URL = FCurrentRequest.URL;
			bool Restricted = false;
			if (!ResourceExists(URL, ref Restricted))
			{
				DoStatusCode(404);
				return;
			}
			TSBWebDAVDepth Depth = TSBWebDAVDepth.wddZero;
			string DepthStr = RequestHeader("Depth");
			if (DepthStr.Length > 0)
			{
				try
				{
					Depth = SBWebDAVCommon.__Global.StrToDepth(DepthStr);
				}
				catch (EElWebDAVError)
				{
					DoStatusCode(400);
					return;
				}
			}
			int Privileges = -1;
			DoGetUserPrivileges(URL, ref Privileges);
			TElXMLDOMDocument Doc = new TElXMLDOMDocument();
			try
			{
				try
				{
					FData.Position = 0;
					Doc.LoadFromStream(FData);
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					DoStatusCode(400);
					return;
				}
				TElXMLDOMElement Root = Doc.DocumentElement;
				if (Root == null)
				{
					DoStatusCode(400);
					return;
				}
				string Name = Root.LocalName, NS = Root.NamespaceURI;
				bool Principals = ACLOptions.UseACL && ACLOptions.PrincipalBackend != null;
				if (NS == "urn:ietf:params:xml:ns:carddav" && CardDAVOptions.UseCardDAV && (Name == "addressbook-query" || Name == "addressbook-multiget"))
					ProcessAddressBookQueryReport(Depth, Root);
				else if (NS == "urn:ietf:params:xml:ns:caldav" && CalDAVOptions.UseCalDAV && (Name == "calendar-query" || Name == "calendar-multiget" || Name == "free-busy-query"))
					ProcessCalendarQueryReport(Depth, Root);
				else if (NS == "DAV:" && Principals && Name == "acl-principal-prop-set" && ACLOptions.FOnGetACL != null)
					ProcessACLPrincipalPropSetReport(Depth, Root);
				else if (NS == "DAV:" && Principals && Name == "principal-match")
					ProcessPrincipalMatchReport(Depth, Root, Privileges);
				else if (NS == "DAV:" && Principals && Name == "principal-property-search")
					ProcessPrincipalPropertySearchReport(Depth, Root, Privileges);
				else if (NS == "DAV:" && Principals && Name == "principal-search-property-set")
					ProcessPrincipalSearchPropertySetReport(Depth, Root);
				else
				{
					FRespXML = DAVError("supported-report");
					DoStatusCode(403);
				}
			}
			finally
			{
				FreeObject(Doc);
			}
		}

		/// <summary>
		/// Writes the properties set in an extended MKCOL (RFC 5689) and returns the propstat of the
		/// mkcol-response: the failing property's status (403 protected, 409 not stored) and 424 for
		/// the others, or 200 for each when all were written. Entries without a property (a name
		/// the server has no handler for) are left out.
		/// </summary>
		protected internal TElXMLDOMElement buildMultiStatusResponse(TElXMLDOMDocument Doc, string URL, SBLists.ArrayList Props, SBStringList.TElStringList Values)
		{
			SBLists.ArrayList Known = new SBLists.ArrayList();
			SBStringList.TElStringList KnownValues = new SBStringList.TElStringList();
			try
			{
				for (int i = 0; i < Props.Count; i++)
					if (Props[i] != null)
					{
						Known.Add(Props[i]);
						KnownValues.Add(Values[i]);
					}
				TElXMLDOMElement Result = CreateWritePropStat(Doc, URL, Known, KnownValues);
				if (Result != null)
					return Result;
				Result = Doc.CreateElementNS("DAV:", AppendPrefix("DAV:", "propstat"));
				for (int i = 0; i < Known.Count; i++)
				{
					TElWebDAVProperty P = (TElWebDAVProperty)Known[i];
					TElXMLDOMElement PropNode = Doc.CreateElement(AppendPrefix("DAV:", "prop"));
					Result.AppendChild(PropNode);
					PropNode.AppendChild(Doc.CreateElementNS(P.NS, AppendPrefix(P.NS, P.Name)));
					TElXMLDOMElement Status = Doc.CreateElement(AppendPrefix("DAV:", "status"));
					Status.TextContent = "HTTP/1.1 200 OK";
					PropNode.AppendChild(Status);
				}
				return Result;
			}
			finally
			{
				FreeObject(Known);
				FreeObject(KnownValues);
			}
		}

		/// <summary>
		/// Writes the properties given with MKCALENDAR; null when all were stored, else the propstat
		/// naming the one that failed.
		/// </summary>
		protected internal TElXMLDOMElement BuildPropertiesResponse(TElXMLDOMDocument Doc, string URL, SBLists.ArrayList Props, SBStringList.TElStringList Values)
		{
			return CreateWritePropStat(Doc, URL, Props, Values);
		}

		/// <summary>The 507 response that ends an address-book query cut at its limit (RFC 6352 8.6.1).</summary>
		protected internal TElXMLDOMElement CreateLimitExceededResponse(TElXMLDOMDocument Doc, string URL)
		{
			return DoStat507(Doc, URL);
		}

		/// <summary>The 507 response that ends a principal search cut at MatchingPrincipalsLimit.</summary>
		protected internal TElXMLDOMElement BuildSearchLimitResponse(TElXMLDOMDocument Doc, string URL)
		{
			return DoStat507(Doc, URL);
		}

		/// <summary>
		/// The response of one principal in acl-principal-prop-set: the asked properties read with
		/// the user's privileges on that principal (all when none are reported).
		/// </summary>
		protected internal TElXMLDOMElement BuildPrincipalPropSetResponse(TElXMLDOMDocument Doc, string URL, SBLists.ArrayList Props, SBLists.TSBDisposableObjectList NotFound)
		{
			int Privileges = -1;
			if (!DoGetUserPrivileges(URL, ref Privileges))
				Privileges = -1;
			return CreatePropFindResponse(Doc, URL, Privileges, Props, NotFound, true, false, null);
		}

		/// <summary>The response of one matching member in principal-match.</summary>
		protected internal TElXMLDOMElement BuildPrincipalMatchResponse(TElXMLDOMDocument Doc, string URL, int Privileges, SBLists.ArrayList Props, SBLists.TSBDisposableObjectList NotFound)
		{
			return CreatePropFindResponse(Doc, URL, Privileges, Props, NotFound, true, false, null);
		}

		/// <summary>The response of one principal found by principal-property-search.</summary>
		protected internal TElXMLDOMElement BuildPrincipalSearchResponse(TElXMLDOMDocument Doc, string URL, int Privileges, SBLists.ArrayList Props, SBLists.TSBDisposableObjectList NotFound)
		{
			return CreatePropFindResponse(Doc, URL, Privileges, Props, NotFound, true, false, null);
		}

		/// <summary>
		/// principal-property-search matching (RFC 3744 9.4): the principal's value of the property
		/// contains the match string, compared without regard to case.
		/// </summary>
		protected internal bool PrincipalMatchesProperty(string PrincipalURL, TElWebDAVProperty Prop, string Value)
		{
			string S = null;
			if (Prop == null || !Prop.Read(PrincipalURL, ref S) || S == null)
				return false;
			return S.IndexOf((Value ?? "").Trim(), StringComparison.OrdinalIgnoreCase) >= 0;
		}

		/// <summary>
		/// One FREEBUSY period (RFC 5545 3.3.9): a start and either an end date-time or a duration
		/// after the start, separated by "/". False when either part does not parse.
		/// </summary>
		protected internal bool ParseCalDAVFreeBusyPeriod(string Value, ref DateTime Start, ref DateTime End)
		{
			string S = (Value ?? "").Trim();
			int Slash = S.IndexOf('/');
			if (Slash <= 0 || Slash == S.Length - 1)
				return false;
			string Second = S.Substring(Slash + 1);
			try
			{
				Start = SBWebDAVCommon.__Global.CalDAVTimeToDateTime(S.Substring(0, Slash));
				if (Second[0] == 'P' || Second[0] == '+' || Second[0] == '-')
				{
					bool Negative = false;
					int W = 0, D = 0, H = 0, M = 0, Sec = 0;
					if (!ParseCalDAVDuration(Second, ref Negative, ref W, ref D, ref H, ref M, ref Sec) || Negative)
						return false;
					End = CalDAVDurationToDateTime(Start, false, W, D, H, M, Sec);
				}
				else
					End = SBWebDAVCommon.__Global.CalDAVTimeToDateTime(Second);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				return false;
			}
			return Start != DateTime.MinValue && End >= Start;
		}

		/// <summary>
		/// The property names of an address-data request as a list of its own (the caller frees
		/// it): trimmed, empty names and repeats left out.
		/// </summary>
		protected internal SBStringList.TElStringList StringToStringList(SBStringList.TElStringList Names)
		{
			SBStringList.TElStringList Result = new SBStringList.TElStringList();
			if (Names != null)
				for (int i = 0; i < Names.Count; i++)
				{
					string N = (Names[i] ?? "").Trim();
					if (N.Length > 0 && Result.IndexOf(N) < 0)
						Result.Add(N);
				}
			return Result;
		}

		/// <summary>
		/// Writes a received vCard/iCalendar body (already checked and hashed) to the file the PUT
		/// opened: 507 with the quota error when the file system reports its quota used up, 500 on
		/// any other failure.
		/// </summary>
		protected internal void StoreResourceData(System.IO.MemoryStream Data)
		{
			if (FCurrentFile == null)
			{
				DoStatusCode(500);
				return;
			}
			byte[] Buffer = new byte[Math.Max(1, FSendBufferSize)];
			int Read;
			while ((Read = Data.Read(Buffer, 0, Buffer.Length)) > 0)
			{
				int Res = 0;
				int Written = FFSAdapter.FileWrite(FCurrentFile, Buffer, 0, Read, ref Res);
				if (Res == 103456)
				{
					FRespXML = "<?xml version=\"1.0\"?><error xmlns=\"DAV:\"><quota-not-exceeded/></error>";
					DoStatusCode(507);
					return;
				}
				if (Res != 0 || Written != Read)
				{
					DoStatusCode(500);
					return;
				}
				FUploaded += Read;
			}
		}
	}
}
