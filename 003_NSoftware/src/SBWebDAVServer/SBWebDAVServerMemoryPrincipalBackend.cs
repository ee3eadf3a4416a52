/*
 * Keeps WebDAV principals (users and groups) in memory and answers the lookups a DAV server makes
 * about them. Each principal lives in FList and is indexed twice, by URL in FByURLMap and by
 * display name in FByNameMap. The three collections must stay in step, so adds and removes change
 * them together under the write side of FMtx, while lookups take the read side. AddPrincipal
 * derives the principal's URL, contact address and, for TElWebDAVInMemoryPrincipal, its
 * address-book and calendar home sets from the configured prefixes, so changing those prefixes
 * affects only principals added afterwards. BeginRead, BeginWrite and Done expose the same lock so
 * callers can hold it across several calls, and each Begin call needs a matching Done.
 */
using System;
using SBLists;

using SBUtils;
using SBConstants;
using SBStrUtils;
using SBSharedResource;
using SBBaseClasses;
using SBDumper;

using SBWebDAVMessages;
using SBWebDAVAPI;
using SBWebDAVCommon;
using SBWebDAVServer;

using SBCustomCertStorage;
using SBHTTPCommon;
using SBHTTPServer;
using SBStringList;

using SBXMLCore;
using SBXMLUtils;

using SBDictionary;

using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBWebDAVCommon.__Global;

namespace SBWebDAVServer
{
	/// <summary>
	/// Adds per-principal home-set lists that AddPrincipal fills and the home-set queries copy out;
	/// Destroy frees both lists.
	/// </summary>
	public class TElWebDAVInMemoryPrincipal : TElWebDAVPrincipal
	{
		protected internal TElStringList FAddressBookHomeSet;
		protected internal TElStringList FCalendarHomeSet;

		public TElWebDAVInMemoryPrincipal() {
			FAddressBookHomeSet = new TElStringList();
			FCalendarHomeSet = new TElStringList();
		}

        public override void Destroy()
		{
            object tmpObj = FCalendarHomeSet;
            FreeAndNil(ref tmpObj);
            FCalendarHomeSet = (TElStringList)tmpObj;
            tmpObj = FAddressBookHomeSet;
            FreeAndNil(ref tmpObj);
            FAddressBookHomeSet = (TElStringList)tmpObj;
            base.Destroy();
		}

		public TElStringList AddressBookHomeSet
		{
			get { return FAddressBookHomeSet; }
		}

		public TElStringList CalendarHomeSet
		{
			get { return FCalendarHomeSet; }
		}
	}

	public class TElWebDAVPrincipalMemoryBackend : TElWebDAVPrincipalBackend
	{
		protected internal string FCardDAVPrefix;
		protected internal string FCalDAVPrefix;
		protected internal string FContactFileName;
		/// <summary>
		/// FList holds the principals themselves, and Destroy frees each entry; the two
		/// dictionaries only index the same objects.
		/// </summary>
		protected internal ArrayList FList;
		protected internal TElDictionary FByURLMap;
		protected internal TElDictionary FByNameMap;
		/// <summary>
		/// Reader/writer guard for FList and both maps.
		/// </summary>
		protected internal TElSharedResource FMtx;
		protected internal string FPrincipalBaseURL;
		protected internal string FGroupBaseURL;

		/// <summary>
		/// Lets code that holds only the base metaclass ask for the concrete type and create a
		/// fresh backend.
		/// </summary>
		public class MetaClass : TElWebDAVPrincipalBackend.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			protected MetaClass() { }

            public override Type ActualType()
				{ return typeof(TElWebDAVPrincipalMemoryBackend); }

            public override object @new()
				{ return new TElWebDAVPrincipalMemoryBackend(); }
		}

		public TElWebDAVPrincipalMemoryBackend()
		{
			FMtx = new TElSharedResource();

			FList = new ArrayList();
			FByURLMap = new TElDictionary();
			FByNameMap = new TElDictionary();
			// Defaults used by AddPrincipal and GetPrincipalCollectionSet; the setters can change
			// them before principals are added.
			FCardDAVPrefix = "/carddav/";
			FCalDAVPrefix = "/caldav/";
			FPrincipalBaseURL = "/users/";
			FGroupBaseURL = "/groups/";
			FContactFileName = "contacts.vcf";
		}
        
        /// <summary>
        /// Frees every principal still listed and then the two indexes, so no principal returned by
        /// an earlier lookup may be used afterwards.
        /// </summary>
        public override void Destroy()
        {
            int I;
            for (I = 0; I <= FList.Count - 1; I++)
            {
                (FList[I] as TElWebDAVPrincipal).Free();
            }
            object tmpObj = FByURLMap;
            FreeAndNil(ref tmpObj);
            FByURLMap = (TElDictionary)tmpObj;
            tmpObj = FByNameMap;
            FreeAndNil(ref tmpObj);
            FByNameMap = (TElDictionary)tmpObj;
            ReleaseString(ref FPrincipalBaseURL);
            ReleaseString(ref FGroupBaseURL);
            ReleaseString(ref FCardDAVPrefix);
            ReleaseString(ref FCalDAVPrefix);
            ReleaseString(ref FContactFileName);
            base.Destroy();
        }

        /// <summary>
        /// Begin and Done calls pair up; Done releases whichever side of FMtx was taken.
        /// </summary>
        public override void BeginRead()
		{
			FMtx.WaitToRead();
		}

        public override void BeginWrite()
		{
			FMtx.WaitToWrite();
		}

        public override void Done()
		{
			FMtx.Done();
		}

        /// <summary>
        /// Returns the principal's index in FList on success. The name key checked is the display
        /// name, or the username when the display name is empty, and that is the same value stored
        /// below once the default is applied. Example: a group with username "team" and no display
        /// name gets a URL built from "/groups/" and "team" with a trailing slash, and the display
        /// name "team".
        /// </summary>
        public override long AddPrincipal(TElWebDAVPrincipal Principal)
        {
            object Value = null;

            FMtx.WaitToWrite();

            long ret;
            try
            {
                string URL = GetPrincipalURL(Principal);

                // A duplicate URL or display name returns -1 and leaves the principal unchanged.
                if (FByURLMap.TryGetValue(URL, ref Value) || FByNameMap.ContainsKey((Principal.DisplayName == null || Principal.DisplayName.Length == 0) ? Principal.Username : Principal.DisplayName))
                {
                    ret = -1;
                    return ret;
                }

                // The backend overwrites URL and Address, replacing any values the caller set.
                Principal.URL = URL;

                // Address is the CardDAV prefix joined with the URL and the contact file name. For
                // in-memory principals the next two lines append one address-book home under the
                // CardDAV prefix and one calendar home under the CalDAV prefix; other principal
                // types skip them.
                Principal.Address = URLConcat(URLConcat(FCardDAVPrefix, URL), FContactFileName);

                (Principal as TElWebDAVInMemoryPrincipal)?.AddressBookHomeSet.Add(URLConcat(URLConcat(FCardDAVPrefix, URL), "addressbooks/"));
                (Principal as TElWebDAVInMemoryPrincipal)?.CalendarHomeSet.Add(URLConcat(URLConcat(FCalDAVPrefix, URL), "calendars/"));

                if (Principal.DisplayName == null || Principal.DisplayName.Length == 0)
                {
                    Principal.DisplayName = Principal.Username;
                }

                FByURLMap.Add(Principal.URL, Principal);
                // Display names are unique too; a taken name was refused above.
                FByNameMap.Add(Principal.DisplayName, Principal);

                // ArrayList.Add returns the new zero-based index, which is widened to long as the
                // result.
                ret = FList.Add(Principal);
            }
            finally
            {
                FMtx.Done();
            }

            return ret;
        }

        /// <summary>
        /// Both index entries are removed by the principal's current URL and DisplayName. Because
        /// of &amp;&amp;, a missing URL entry leaves the name map untouched. If the URL entry is
        /// removed but the name is missing, the result is false and the principal stays in FList.
        /// Nothing here frees the principal.
        /// </summary>
        public override bool RemovePrincipal(TElWebDAVPrincipal Principal)
		{
			FMtx.WaitToWrite();
			bool ret;
			try
			{
                ret = FByURLMap.Remove(Principal.URL) && FByNameMap.Remove(Principal.DisplayName);
				if (ret)
				{
					FList.Remove(Principal);
				}
			}
			finally
			{
				FMtx.Done();
			}
			return ret;
		}

        /// <summary>
        /// Looks the principal up by URL so that its display-name key and list entry can be removed
        /// too; returns false when the URL is not registered, and the removed principal is unlinked
        /// but not freed.
        /// </summary>
        public override bool RemovePrincipal(string URL)
        {
            object Value = null;

            FMtx.WaitToWrite();
            bool ret;
            TElWebDAVPrincipal Principal;
            try
            {
                if (!FByURLMap.TryGetValue(URL, ref Value))
                {
                    ret = false;
                    return ret;
                }
                Principal = Value as TElWebDAVPrincipal;
                FByURLMap.Remove(URL);
                FByNameMap.Remove(Principal.DisplayName);
                FList.Remove(Principal);
                ret = true;
            }
            finally
            {
                FMtx.Done();
            }
            return ret;
        }

        /// <summary>
        /// A principal exists when GetItem returns a non-null value for the URL key.
        /// </summary>
        public override bool PrincipalExists(string URL)
		{
			FMtx.WaitToRead();
			try
			{
                return FByURLMap.GetItem(URL) != null;
			}
			finally
			{
				FMtx.Done();
			}
		}

        public override TElWebDAVPrincipal FindPrincipalByURL(string URL)
		{
			FMtx.WaitToRead();
			try
			{
                return FByURLMap.GetItem(URL) as TElWebDAVPrincipal;
			}
			finally
			{
				FMtx.Done();
			}
		}

        /// <summary>
        /// Name is the display-name key, which equals the username for principals added without a
        /// display name.
        /// </summary>
        public override TElWebDAVPrincipal FindPrincipalByName(string Name)
		{
			FMtx.WaitToRead();
			try
			{
				return FByNameMap.GetItem(Name) as TElWebDAVPrincipal;
			}
			finally
			{
				FMtx.Done();
			}
		}

        /// <summary>
        /// For a group URL, appends the URL of every listed principal whose MemberOf reports
        /// membership in that group; List is appended to, not cleared. FindPrincipalByURL takes the
        /// read lock again inside this one. Returns false for an unknown URL or a non-group
        /// principal.
        /// </summary>
        public override bool GetGroupMemberSet(string URL, TElStringList List)
        {
            bool ret = false;
            FMtx.WaitToRead();
            try
            {
                TElWebDAVPrincipal Principal = FindPrincipalByURL(URL);
                if (Principal == null || !Principal.IsGroup)
                {
                    return ret;
                }
                TElWebDAVPrincipal curPrincipal;
                int I;
                for (I = 0; I <= FList.Count - 1; I++)
                {
                    curPrincipal = FList[I] as TElWebDAVPrincipal;
                    if (curPrincipal.MemberOf(Principal.URL))
                    {
                        List.Add(curPrincipal.URL);
                    }
                }
                ret = true;
            }
            finally
            {
                FMtx.Done();
            }
            return ret;
        }

        /// <summary>
        /// Copies the principal's own Groups entries into List; returns false only when the URL is
        /// unknown.
        /// </summary>
        public override bool GetGroupMembership(string URL, TElStringList List)
        {
            bool ret = false;
            FMtx.WaitToRead();
            try
            {
                TElWebDAVPrincipal Principal = FindPrincipalByURL(URL);
                if (Principal == null)
                {
                    return ret;
                }
                int I;
                for (I = 0; I <= Principal.Groups.Count - 1; I++)
                {
                    List.Add(Principal.Groups[I]);
                }
                ret = true;
            }
            finally
            {
                FMtx.Done();
            }
            return ret;
        }

        /// <summary>
        /// The URL argument is not used: every caller gets the user and group base URLs.
        /// </summary>
        public override bool GetPrincipalCollectionSet(string URL, TElStringList List)
		{
			FMtx.WaitToRead();
			try
			{
				List.Add(FPrincipalBaseURL);
				List.Add(FGroupBaseURL);
				return true;
			}
			finally
			{
				FMtx.Done();
			}
		}

		/// <summary>
		/// Returns false for unknown URLs and for principals that are not
		/// TElWebDAVInMemoryPrincipal, because only that type carries home sets.
		/// </summary>
		public override bool GetPrincipalAddressBookHomeSet(string URL, TElStringList List)
		{
			bool ret = false;
			FMtx.WaitToRead();
			try
			{
				TElWebDAVPrincipal Principal = FindPrincipalByURL(URL);
                if (Principal == null || !(Principal is TElWebDAVInMemoryPrincipal))
                {
					return ret;
				}
                TElWebDAVInMemoryPrincipal InM = Principal as TElWebDAVInMemoryPrincipal;
                int I;
                for (I = 0; I <= InM.AddressBookHomeSet.Count - 1; I++)
				{
                    List.Add(InM.AddressBookHomeSet[I]);
				}
				ret = true;
			}
			finally
			{
				FMtx.Done();
			}
			return ret;
		}

        /// <summary>
        /// Follows the same rules as the address-book query but reads the calendar home set.
        /// </summary>
        public override bool GetPrincipalCalendarHomeSet(string URL, TElStringList List)
		{
			bool ret = false;
            FMtx.WaitToRead();
			try
			{
				TElWebDAVPrincipal Principal = FindPrincipalByURL(URL);
				if (Principal == null || !(Principal is TElWebDAVInMemoryPrincipal))
				{
					return ret;
				}
				TElWebDAVInMemoryPrincipal InM = Principal as TElWebDAVInMemoryPrincipal;
				int I;
				for (I = 0; I <= InM.CalendarHomeSet.Count - 1; I++)
				{
                    List.Add(InM.CalendarHomeSet[I]);
				}
				ret = true;
			}
			finally
			{
				FMtx.Done();
			}
			return ret;
		}

        /// <summary>
        /// Appends the URL of each principal whose URL starts with the given URL, so passing a base
        /// URL selects the principals filed under it; always returns true.
        /// </summary>
        public override bool EnumPrincipals(string URL, TElStringList List)
		{
			FMtx.WaitToRead();
			try
			{
				int I;
				TElWebDAVPrincipal Pr;
				for (I = 0; I <= FList.Count - 1; I++)
				{
					Pr = FList[I] as TElWebDAVPrincipal;
					if (StringStartsWith(Pr.URL, URL))
                    {
						List.Add(Pr.URL);
					}
				}
				return true;
			}
			finally
			{
				FMtx.Done();
			}
		}

        /// <summary>
        /// The prefix setters take no lock and change only the URLs built by later AddPrincipal
        /// calls.
        /// </summary>
        public string CardDAVPrefix
		{
			get { return FCardDAVPrefix; }
			set { FCardDAVPrefix = value; }
		}

		public string CalDAVPrefix
		{
			get { return FCalDAVPrefix; }
			set { FCalDAVPrefix = value; }
		}

		public string PrincipalBaseURL
		{
			get { return FPrincipalBaseURL; }
			set { FPrincipalBaseURL = value; }
		}

		public string GroupBaseURL
		{
			get { return FGroupBaseURL; }
			set { FGroupBaseURL = value; }
		}

		public string ContactFileName
		{
			get { return FContactFileName; }
			set { FContactFileName = value; }
		}

        /// <summary>
        /// Groups go under FGroupBaseURL and users under FPrincipalBaseURL, keyed by Username, with
        /// "/" appended. Two principals of the same kind with the same username get the same URL,
        /// so the second AddPrincipal returns -1.
        /// </summary>
        protected internal string GetPrincipalURL(TElWebDAVPrincipal Principal)
        {
            string ret;
            if (Principal.IsGroup)
            {
                ret = URLConcat(FGroupBaseURL, Principal.Username);
            }
            else
            {
                ret = URLConcat(FPrincipalBaseURL, Principal.Username);
            }
            ret = ret + "/";

            return ret;
        }

        /// <summary>
        /// Returns the shared singleton metaclass.
        /// </summary>
        public override TElWebDAVPrincipalBackend.MetaClass GetMetaClass()
            { return MetaClass.Instance; }
    }
}
