/*
 * Models WebDAV write locks, property descriptors and namespace prefixes. TElWebDAVLock holds a
 * lock's URL, owner, token, scope, depth and timeout. At construction it sets its expiry to the
 * current UTC Unix time plus the timeout. It converts to and from activelock XML, Timeout header
 * text and bracketed token header forms, and LocksURL, CompatibleWith and ConflictsWith decide how
 * locks on paths interact. TElWebDAVPropertyInfoList owns its TElWebDAVPropertyInfo items and
 * frees them only in Destroy. TElWebDAVNamespacePrefixMap derives each namespace's letter prefix
 * from its position in a sorted list, so adding or removing a namespace can change the prefixes of
 * others.
 */
using SBWebDAVCommon;
using System;
using System.Collections.Generic;
using System.Linq;
namespace SBWebDAVCommon
{
	/// <summary>
	/// Represents a lock.
	/// </summary>
	public class TElWebDAVLock : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// locked URL
		/// </summary>
		protected internal string FURL;
		/// <summary>
		/// lock owner
		/// </summary>
		protected internal string FOwner;
		/// <summary>
		/// lock token
		/// </summary>
		protected internal string FToken;
		/// <summary>
		/// lock scope
		/// </summary>
		protected internal TSBWebDAVLockScope FScope;
		/// <summary>
		/// lock depth
		/// </summary>
		protected internal TSBWebDAVDepth FDepth;
		/// <summary>
		/// lock timeout
		/// </summary>
		protected internal long FTimeout;
		/// <summary>
		/// lock unlock time
		/// </summary>
		protected internal System.DateTime FUnlockTime;
		/// <summary>
		/// indicates if the lock is unlocked
		/// </summary>
		protected internal bool FUnlocked;
		/// <summary>
		/// indicates if the lock is in use
		/// </summary>
		protected internal bool FInUse;
		/// <summary>
		/// Builds the If header form of the token: a bare token "abc" becomes "(&lt;abc&gt;)",
		/// while one that already starts with "&lt;", such as "&lt;abc&gt;", is only wrapped in
		/// parentheses, giving "(&lt;abc&gt;)".
		/// </summary>
		protected internal string GetIfHeader()
		{
			string result;
			if (!SBStrUtils.__Global.StringStartsWith(FToken, "<"))
			{
				result = "(<" + FToken + ">)";
			}
			else
			{
				result = "(" + FToken + ")";
			}
			return result;
		}
		/// <summary>
		/// Same bracketing as GetIfHeader but without parentheses, so "abc" and "&lt;abc&gt;" both
		/// give "&lt;abc&gt;"; ToString returns this form.
		/// </summary>
		protected internal string GetHeaderValue()
		{
			string result;
			if (!SBStrUtils.__Global.StringStartsWith(FToken, "<"))
			{
				result = "<" + FToken + ">";
			}
			else
			{
				result = FToken;
			}
			return result;
		}
		/// <summary>
		/// Seconds left until FUnlockTime, clamped at zero: a lock expiring 300 s from now gives
		/// 300, and one already past its unlock time gives 0.
		/// </summary>
		protected internal long GetTTL()
		{
			long ttl;
			ttl = SBUtils.__Global.DateTimeToUnixTime(FUnlockTime) - SBUtils.__Global.DateTimeToUnixTime(SBUtils.__Global.UTCNow());
			if (ttl < 0)
			{
				ttl = 0;
			}
			long result = ttl;
			return result;
		}
		/// <summary>
		/// Once the unlock time is reached, FUnlocked is set and stays true, so a later Refresh
		/// that moves FUnlockTime forward does not make Unlocked false again.
		/// </summary>
		protected internal bool GetUnlocked()
		{
			if (SBUtils.__Global.DateTimeToUnixTime(FUnlockTime) - SBUtils.__Global.DateTimeToUnixTime(SBUtils.__Global.UTCNow()) <= 0)
			{
				FUnlocked = true;
			}
			bool result = FUnlocked;
			return result;
		}
		/// Constructor
		public TElWebDAVLock(string URL, string Owner, TSBWebDAVLockScope Scope, TSBWebDAVDepth Depth, long Timeout, string Token) : base()
		{
			TSBWebDAVDepth depthValue = Depth;
			int depthValid;
			// Only zero and infinity depths are accepted; any other depth throws before any field
			// is set, which is what lets LocksURL treat other depths as an internal error.
			if (depthValue != TSBWebDAVDepth.wddZero && depthValue != TSBWebDAVDepth.wddInfinity)
			{
				depthValid = 0;
			}
			else
			{
				depthValid = 1;
			}
			if (depthValid == 0)
			{
				throw new EElWebDAVError(178689, "Invalid depth parameter");
			}
			FURL = URL;
			FOwner = Owner;
			FScope = Scope;
			FDepth = Depth;
			FTimeout = Timeout;
			FToken = Token;
			FUnlocked = false;
			FInUse = false;
			// Timeout is in seconds added to the current Unix time, so a timeout of 600 expires
			// ten minutes after construction and a timeout of 0 makes Unlocked true at once.
			FUnlockTime = SBUtils.__Global.UnixTimeToDateTime(SBUtils.__Global.DateTimeToUnixTime(SBUtils.__Global.UTCNow()) + FTimeout);
		}
		/// Destructor
		public override void Destroy()
		{
			FURL = "";
			FOwner = "";
			FToken = "";
			base.Destroy();
		}
		/// Creates a "Second-" style timeout value.
		public static string TimeoutToString(int Timeout)
		{
			string result;
			// Zero or negative means no expiry: 0 gives "Infinite", 300 gives "Second-300".
			if (Timeout <= 0)
				result = "Infinite";
			else
				result = "Second-" + SBStrUtils.__Global.IntToStr((int)Timeout);
			return result;
		}
		/// Converts a "Second-" style timeout value to a number.
		public static long StringToTimeout(string S)
		{
			string lcaseValue;
			int dashPos;
			long result;
			try {
				// Matching is case-insensitive and looks for "infinite" or "infinity" anywhere in
				// the text, mapping either to 4100000000; otherwise the text after the first dash
				// is parsed, so "Second-600" gives 600.
				lcaseValue = S.ToLower();
				if (SBStrUtils.__Global.StringIndexOf(lcaseValue, "infinite") >= 0 || SBStrUtils.__Global.StringIndexOf(lcaseValue, "infinity") >= 0)
				{
					result = 4100000000L;
				}
				else
				{
					dashPos = SBStrUtils.__Global.StringIndexOf(lcaseValue, '-');
					result = (long)(SBStrUtils.__Global.StrToInt64(SBStrUtils.__Global.StringSubstring(lcaseValue, dashPos + 1)));
				}
			}
			catch (Exception E) {
				// Any failure inside the try, including a null S or non-numeric digits, is either
				// rethrown as is when DefaultExceptionHandler returns true, or replaced by an
				// "Invalid timeout" EElWebDAVError.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				else
					throw new EElWebDAVError(178691, "Invalid timeout");
			}
			lcaseValue = "";
			return result;
		}
		/// Creates a token from a lock discovery property PROPFIND response structure.
		public static string ReadTokenFromXML(System.IO.Stream Strm)
		{
			// Walks the root element down through lockdiscovery, activelock and locktoken,
			// throwing if any level is missing. It returns the inner XML of the locktoken's href
			// child, or of locktoken itself when there is no href.
			SBXMLCore.TElXMLDOMDocument doc;
			SBXMLCore.TElXMLDOMNode node;
			SBXMLCore.TElXMLDOMNode node2;
			string result = "";
			doc = new SBXMLCore.TElXMLDOMDocument();
			try {
				doc.LoadFromStream(Strm);
				if (!doc.HasChildNodes())
				{
					throw new EElWebDAVError(178177, "Invalid XML structure");
				}
				node = doc.DocumentElement;
				node = SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "lockdiscovery");
				if (node == null)
				{
					throw new EElWebDAVError(178177, "Invalid XML structure");
				}
				node = SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "activelock");
				if (node == null)
				{
					throw new EElWebDAVError(178177, "Invalid XML structure");
				}
				node = SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "locktoken");
				if (node == null)
				{
					throw new EElWebDAVError(178177, "Invalid XML structure");
				}
				node2 = SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "href");
				if (node2 == null)
				{
					result = ((node as SBXMLCore.TElXMLDOMElement)).InnerXML;
				}
				else
				{
					result = ((node2 as SBXMLCore.TElXMLDOMElement)).InnerXML;
				}
			}
			finally {
				// The document is freed in finally, so it is released whether the token was found
				// or an error was thrown; the round trip through object is needed because
				// FreeAndNil takes a ref object.
				object docObj = doc;
				SBUtils.__Global.FreeAndNil(ref docObj);
				doc = (SBXMLCore.TElXMLDOMDocument)docObj;
			}
			return result;
		}
		/// Loads the object from an XML element.
		public static TElWebDAVLock LoadFromXML(SBXMLCore.TElXMLDOMElement Elem)
		{
			TElWebDAVLock result;
			SBXMLCore.TElXMLDOMElement lockInfo;
			SBXMLCore.TElXMLDOMElement node;
			SBXMLCore.TElXMLDOMElement innerNode;
			string URL;
			string Owner;
			string Token;
			TSBWebDAVLockScope Scope;
			TSBWebDAVDepth Depth;
			long Timeout;
			// Elem must contain an activelock child with lockroot/href, locktoken, lockscope,
			// depth and timeout; any of these missing throws. Owner is optional and becomes ""
			// when absent.
			lockInfo = SBXMLUtils.__Global.FindChildElementByLocalName(Elem, "activelock");
			if (lockInfo == null)
			{
				throw new EElWebDAVError(178178, "Invalid serialized XML structure");
			}
			node = SBXMLUtils.__Global.FindChildElementByLocalName(lockInfo, "lockroot");
			if (node == null)
			{
				throw new EElWebDAVError(178178, "Invalid serialized XML structure");
			}
			node = SBXMLUtils.__Global.FindChildElementByLocalName(node, "href");
			if (node == null)
			{
				throw new EElWebDAVError(178178, "Invalid serialized XML structure");
			}
			URL = node.InnerXML;
			node = SBXMLUtils.__Global.FindChildElementByLocalName(lockInfo, "owner");
			if (node == null)
			{
				Owner = "";
			}
			else
			{
				// Owner and token both prefer the inner XML of an href child and fall back to the
				// element's own inner XML.
				innerNode = SBXMLUtils.__Global.FindChildElementByLocalName(node, "href");
				if (innerNode == null)
				{
					Owner = node.InnerXML;
				}
				else
				{
					Owner = innerNode.InnerXML;
				}
			}
			node = SBXMLUtils.__Global.FindChildElementByLocalName(lockInfo, "locktoken");
			if (node == null)
			{
				throw new EElWebDAVError(178178, "Invalid serialized XML structure");
			}
			innerNode = SBXMLUtils.__Global.FindChildElementByLocalName(node, "href");
			if (innerNode == null)
			{
				Token = node.InnerXML;
			}
			else
			{
				Token = innerNode.InnerXML;
			}
			node = SBXMLUtils.__Global.FindChildElementByLocalName(lockInfo, "lockscope");
			if (node == null)
			{
				throw new EElWebDAVError(178178, "Invalid serialized XML structure");
			}
			// StrToScope gets the lockscope element's inner XML, which in ToXML output is a child
			// element such as the scope name written as an empty tag, not plain text.
			Scope = (TSBWebDAVLockScope)(__Global.StrToScope(node.InnerXML));
			node = SBXMLUtils.__Global.FindChildElementByLocalName(lockInfo, "depth");
			if (node == null)
			{
				throw new EElWebDAVError(178178, "Invalid serialized XML structure");
			}
			// A depth string that StrToDepth maps to something other than zero or infinity makes
			// the constructor below throw.
			Depth = (TSBWebDAVDepth)(__Global.StrToDepth(node.InnerXML));
			node = SBXMLUtils.__Global.FindChildElementByLocalName(lockInfo, "timeout");
			if (node == null)
			{
				throw new EElWebDAVError(178178, "Invalid serialized XML structure");
			}
			// The loaded lock's expiry restarts from now plus this timeout, so saving and
			// reloading a lock moves its unlock time.
			Timeout = (long)(TElWebDAVLock.StringToTimeout(node.InnerXML));
			result = new TElWebDAVLock(URL, Owner, Scope, Depth, Timeout, Token);
			URL = "";
			Owner = "";
			Token = "";
			return result;
		}
		/// Clones the object.
		public object Clone()
		{
			TElWebDAVLock Clone;
			object result;
			// The constructor computes a fresh unlock time, which is then overwritten so the clone
			// expires at the same moment as this lock. FUnlocked is not copied, so an explicit
			// Unlock does not carry over.
			Clone = new TElWebDAVLock(FURL, FOwner, FScope, FDepth, FTimeout, FToken);
			Clone.FInUse = FInUse;
			Clone.FUnlockTime = FUnlockTime;
			result = Clone;
			return result;
		}
		/// Serializes the object to a string.
		public string ToXML(bool WithToken = false, string NS = "", bool EncodeURL = false, bool AllowHashSign = false)
		{
			TElWebDAVLock _this = this;
			string url;
			if (EncodeURL)
			{
				// With EncodeURL set, the lockroot URL is passed through URLEncodeEx, and
				// AllowHashSign is forwarded to it.
				url = __Global.URLEncodeEx(FURL, AllowHashSign);
			}
			else
			{
				url = FURL;
			}
			string nsValue = NS;
			int nsLength;
			// A null or empty NS produces unprefixed element names; any other value is used as the
			// prefix on every element.
			if (NS != null)
			{
				nsLength = nsValue.Length;
			}
			else
			{
				nsLength = 0;
			}
			string token = "";
			string result;
			if (nsLength > 0) {
				// Without WithToken an empty locktoken/href pair is still written, keeping the
				// structure that LoadFromXML requires; such XML loads back with an empty token.
				if (WithToken)
				{
					token = "<" + NS + ":locktoken><" + NS + ":href>" + FToken + "</" + NS + ":href></" + NS + ":locktoken>";
				}
				else
				{
					token = "<" + NS + ":locktoken><" + NS + ":href></" + NS + ":href></" + NS + ":locktoken>";
				}
				// The timeout written is the remaining TTL, not the original timeout: a 600 s lock
				// serialized 100 s after creation writes "Second-500". Owner is always wrapped in
				// an href element.
				result = "<" + NS + ":activelock><" + NS + ":locktype><" + NS + ":write/></" + NS + ":locktype>" + "<" + NS + ":lockscope><" + NS + ":" + __Global.ScopeToStr(FScope) + "/></" + NS + ":lockscope>" + "<" + NS + ":depth>" + __Global.DepthToStr(FDepth) + "</" + NS + ":depth>" + "<" + NS + ":owner>" + "<" + NS + ":href>" + FOwner + "</" + NS + ":href></" + NS + ":owner>" + "<" + NS + ":timeout>" + TimeoutToString((int)(_this.GetTTL())) + "</" + NS + ":timeout>" + token + "<" + NS + ":lockroot><" + NS + ":href>" + url + "</" + NS + ":href></" + NS + ":lockroot></" + NS + ":activelock>";
			}
			else 
			{
				if (WithToken)
				{
					token = "<locktoken><href>" + FToken + "</href></locktoken>";
				}
				else
				{
					token = "<locktoken><href></href></locktoken>";
				}
				result = "<activelock><locktype><write/></locktype>" + "<lockscope><" + __Global.ScopeToStr(FScope) + "/></lockscope>" + "<depth>" + __Global.DepthToStr(FDepth) + "</depth>" + "<owner><href>" + FOwner + "</href></owner>" + "<timeout>" + TimeoutToString((int)(_this.GetTTL())) + "</timeout>" + token + "<lockroot><href>" + url + "</href></lockroot></activelock>";
			}
			url = "";
			token = "";
			return result;
		}
		/// Serializes the object to an XML node.
		public void SaveToXML(SBXMLCore.TElXMLDOMDocument Doc, SBXMLCore.TElXMLDOMNode Base, bool WithToken = true, bool EncodeURL = false)
		{
			TElWebDAVLock _this = this;
			SBXMLCore.TElXMLDOMElement node;
			// The XML is built as a string using Base's own prefix, so the new activelock element
			// shares Base's namespace prefix; it is then parsed into an element owned by Doc and
			// appended under Base.
			node = (SBXMLCore.TElXMLDOMElement)(SBXMLUtils.__Global.ParseElementFromXMLString(_this.ToXML(WithToken, Base.Prefix, EncodeURL, false), Doc));
			Base.AppendChild(node);
		}
		/// Checks if the lock applies to a URL.
		public bool LocksURL(string URL)
		{
			bool result;
			// Depth zero covers only the exact path. Depth infinity covers the same path or any
			// child that URLChild accepts. Other depths cannot occur because the constructor
			// rejects them.
			if ((int)FDepth == (int)TSBWebDAVDepth.wddZero)
			{
				result = __Global.URLComparePaths(FURL, URL);
			}
			else if ((int)FDepth == (int)TSBWebDAVDepth.wddInfinity)
			{
				result = !__Global.URLComparePaths(FURL, URL) ? __Global.URLChild(FURL, URL) : true;
			}
			else 
			{
				throw new EElWebDAVError("Internal error");
			}
			return result;
		}
		/// Checks if the lock is compatible with another lock on the same resource.
		public bool CompatibleWith(TElWebDAVLock Lock)
		{
			// Two locks are compatible only when both are shared; an exclusive lock on either side
			// is never compatible.
			bool result = (int)FScope == (int)TSBWebDAVLockScope.wlsShared && (int)Lock.Scope == (int)TSBWebDAVLockScope.wlsShared;
			return result;
		}
		/// Checks if the lock conflicts with another lock.
		public bool ConflictsWith(TElWebDAVLock Lock)
		{
			// A conflict needs the other lock to be exclusive and to cover this lock's URL; this
			// lock's own scope and depth are not considered.
			bool result = (int)Lock.Scope == (int)TSBWebDAVLockScope.wlsExclusive && Lock.LocksURL(FURL);
			return result;
		}
		/// Refreshes the lock.
		public void Refresh(long Timeout)
		{
			// Only the unlock time moves; FTimeout keeps its original value and an already set
			// FUnlocked flag is not cleared.
			FUnlockTime = SBUtils.__Global.UnixTimeToDateTime(SBUtils.__Global.DateTimeToUnixTime(SBUtils.__Global.UTCNow()) + Timeout);
		}
		/// Marks the lock as unlocked.
		public void Unlock()
		{
			// After this, Unlocked reports true whatever the unlock time.
			FUnlocked = true;
		}
		/// Marks the lock as "in use".
		public bool BeginUse()
		{
			bool result;
			// Test-and-set: the first caller gets true and later callers get false until EndUse
			// clears the flag.
			if (!FInUse)
			{
				FInUse = true;
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		/// Marks the lock as "not in use".
		public void EndUse()
		{
			FInUse = false;
		}
		public override string ToString()
		{
			TElWebDAVLock _this = this;
			string result = _this.GetHeaderValue();
			return result;
		}
		/// URL of the locked resource.
		public string URL { get { return FURL; } }
		/// Lock owner.
		public string Owner { get { return FOwner; } }
		/// Lock token.
		public string Token { get { return FToken; } }
		/// Lock scope.
		public TSBWebDAVLockScope Scope { get { return FScope; } }
		/// Lock depth.
		public TSBWebDAVDepth Depth { get { return FDepth; } }
		/// Lock time-to-live value.
		public long TTL { get { TElWebDAVLock _this = this; return _this.GetTTL(); } }
		/// Lock timeout value.
		public long Timeout { get { return FTimeout; } }
		/// Lock expiration time.
		public System.DateTime UnlockTime { get { return FUnlockTime; } }
		/// Indicates if the lock has expired.
		public bool Unlocked { get { TElWebDAVLock _this = this; return _this.GetUnlocked(); } }
		/// Indicates if the lock is in use.
		public bool InUse { get { return FInUse; } }
		/// Creates an If header value from the lock.
		public string ToIfHeader { get { TElWebDAVLock _this = this; return _this.GetIfHeader(); } }
	}
	/// Represents a list of WebDAV property descriptors.
	public class TElWebDAVPropertyInfoList : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Holds TElWebDAVPropertyInfo objects owned by this list. Clear and Remove only drop
		/// references, while Destroy frees every item still held.
		/// </summary>
		protected internal SBLists.ArrayList FList;
		protected internal int GetCount()
		{
			int result = FList.Count;
			return result;
		}
		protected internal TElWebDAVPropertyInfo GetItem(int index)
		{
			// The `as` cast gives null if a stored item is not a TElWebDAVPropertyInfo.
			TElWebDAVPropertyInfo result = FList[index] as TElWebDAVPropertyInfo;
			return result;
		}
		/// Constructor.
		public TElWebDAVPropertyInfoList()
		{
			FList = new SBLists.ArrayList();
		}
		/// Destructor.
		public override void Destroy()
		{
			int I;
			int stop;
			I = 0;
			// Each remaining item is freed before the ArrayList itself, so callers must not keep
			// using descriptors obtained from the list after Destroy.
			stop = FList.Count - 1;
			if (stop >= I)
			{
				do
				{
					(FList[I] as TElWebDAVPropertyInfo).Free();
					I++;
				}
				while (I != stop + 1);
			}
			object listObj = FList;
			SBUtils.__Global.FreeAndNil(ref listObj);
			FList = (SBLists.ArrayList)listObj;
			base.Destroy();
		}
		/// Clears the list.
		public void Clear()
		{
			FList.Clear();
		}
		/// Adds a property descriptor.
		public void Add(TElWebDAVPropertyInfo PropInfo)
		{
			FList.Add(PropInfo);
		}
		/// Removes a property descriptor.
		public void Remove(TElWebDAVPropertyInfo PropInfo)
		{
			FList.Remove(PropInfo);
		}
		/// Finds a property descriptor.
		public TElWebDAVPropertyInfo Find(string NS, string Name)
		{
			TElWebDAVPropertyInfoList _this = this;
			int I;
			TElWebDAVPropertyInfo result = null;
			int stop = _this.Count - 1;
			I = 0;
			if (stop >= I)
			{
				do
				{
					// Linear search with exact, case-sensitive comparison of both namespace and
					// name; the first match is returned, or null when none matches or the list is
					// empty.
					if (_this[I].NS == NS && _this[I].Name == Name)
					{
						result = _this[I];
						return result;
					}
					I++;
				}
				while (I != stop + 1);
			}
			return result;
		}
		/// Contains the number of items in the collection.
		public int Count { get { TElWebDAVPropertyInfoList _this = this; return _this.GetCount(); } }
		/// Provides access to the individual items in the collection.
		public TElWebDAVPropertyInfo this[int index] { get { TElWebDAVPropertyInfoList _this = this; return _this.GetItem(index); } }
	}
	/// Represents a property descriptor.
	public class TElWebDAVPropertyInfo : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Starts false and is only changed through the Inited setter.
		/// </summary>
		protected internal bool FInited;
		protected internal string FNS;
		protected internal string FName;
		protected internal string FValue;
		protected internal string FStatus;
		protected internal SBStringList.TElStringList FHrefs;
		protected internal string FDescription;
		/// Constructor.
		public TElWebDAVPropertyInfo(string NS, string Name, string Value = "") : base()
		{
			FInited = false;
			FNS = NS;
			FName = Name;
			FValue = Value;
			// Status and Description start empty, and Hrefs is a new list owned by this descriptor
			// and freed in Destroy.
			FStatus = SBStrUtils.__Global.EmptyString;
			FHrefs = new SBStringList.TElStringList();
			FDescription = SBStrUtils.__Global.EmptyString;
		}
		/// Destructor.
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FNS);
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseString(ref FValue);
			SBUtils.__Global.ReleaseString(ref FStatus);
			SBUtils.__Global.ReleaseString(ref FDescription);
			object hrefsObj = FHrefs;
			SBUtils.__Global.FreeAndNil(ref hrefsObj);
			FHrefs = (SBStringList.TElStringList)hrefsObj;
			base.Destroy();
		}
		/// Clones the descriptor.
		public TElWebDAVPropertyInfo Clone()
		{
			TElWebDAVPropertyInfo _this = this;
			// The clone gets NS, Name, Value, Status and a copy of the Hrefs entries; Description
			// and Inited are not copied, so the clone starts with an empty Description and Inited
			// false.
			TElWebDAVPropertyInfo result = new TElWebDAVPropertyInfo(_this.NS, _this.Name, _this.Value);
			result.FStatus = FStatus;
			result.FHrefs.Assign(FHrefs);
			return result;
		}
		public bool Inited { get { return FInited; } set { FInited = value; } }
		public string NS { get { return FNS; } set { FNS = value; } }
		public string Name { get { return FName; } set { FName = value; } }
		public string Value { get { return FValue; } set { FValue = value; } }
		public string Status { get { return FStatus; } set { FStatus = value; } }
		public SBStringList.TElStringList Hrefs { get { return FHrefs; } }
		public string Description { get { return FDescription; } set { FDescription = value; } }
	}
	/// Represents a namespace prefix map.
	public class TElWebDAVNamespacePrefixMap : SBBaseClasses.TSBDisposableBase
	{
		/// The list storing the prefixes
		protected internal SBStringList.TElStringList FList;
		/// Constructor
		public TElWebDAVNamespacePrefixMap(bool WithDAV) : base()
		{
			TElWebDAVNamespacePrefixMap _this = this;
			// The list is sorted before anything is added, so Find reports each namespace's
			// position in sort order, and GetPrefix turns that position into a prefix.
			FList = new SBStringList.TElStringList();
			FList.Sorted = true;
			if (WithDAV)
			{
				// With only these two entries, "DAV:" sorts first and gets prefix "A", and the
				// carddav namespace gets "B".
				_this.AddNS("DAV:");
				_this.AddNS("urn:ietf:params:xml:ns:carddav");
			}
		}
		/// Destructor
		public override void Destroy()
		{
			object listObj = FList;
			SBUtils.__Global.FreeAndNil(ref listObj);
			FList = (SBStringList.TElStringList)listObj;
			base.Destroy();
		}
		/// Removes all namespaces
		public void Clear()
		{
			FList.Clear();
		}
		/// Adds a namespace
		public void AddNS(string NS)
		{
			int I = 0;
			// Adding a namespace that is already present does nothing, so each namespace has
			// exactly one position.
			if (!FList.Find(NS, ref I))
			{
				FList.Add(NS);
			}
		}
		/// Removes a namespace
		public void RemoveNS(string NS)
		{
			int I = 0;
			// Removing an absent namespace does nothing; removing a present one shifts every later
			// namespace down one position and so changes its prefix.
			if (FList.Find(NS, ref I))
			{
				FList.RemoveAt(I);
			}
		}
		/// Retrieves the prefix of a namespace
		public string GetPrefix(string NS)
		{
			// An unknown namespace gives an empty prefix. Positions 0 to 25 give one letter, such
			// as 2 giving "C". Higher positions give two letters from I / 26 and I % 26: 26 gives
			// "BA" and 27 gives "BB".
			int I = 0;
			string result = "";
			if (FList.Find(NS, ref I))
			{
				if (I >= 0 && I <= 25)
				{
					result += new string("ABCDEFGHIJKLMNOPQRSTUVWXYZ"[I + 1 - 1], 1);
				}
				else if (I >= 26 && I <= 676)
				{
					result += new string("ABCDEFGHIJKLMNOPQRSTUVWXYZ"[(I + 1 - 1) / 26], 1) + new string("ABCDEFGHIJKLMNOPQRSTUVWXYZ"[(I + 1 - 1) % 26], 1);
				}
				else 
				{
					// Positions beyond the two-letter range throw a plain System.Exception.
					throw new System.Exception("TElWebDAVNamespacePrefixMap supports only 2-character prefixes");
				}
			}
			return result;
		}
	}
}
