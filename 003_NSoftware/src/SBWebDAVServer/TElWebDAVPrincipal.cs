using System;

using SBBaseClasses;
using SBWebDAVCommon;
using SBStringList;
using SBStrUtils;
using SBUtils;
using SBDumper;

namespace SBWebDAVServer
{
	/// <summary>
	/// This class represents a user or a group of users in WebDAV server.
	/// </summary>
	public class TElWebDAVPrincipal : TSBDisposableBase, IDisposable
	{
		/// <summary>
		/// Fields are exposed as protected internal so other server classes can set them directly,
		/// bypassing the property setters.
		/// </summary>
		protected internal string FUsername;
		protected internal string FDisplayName;
		protected internal string FURL;
		protected internal TElStringList FGroups;
		protected internal TElStringList FAlternateURISet;
		protected internal bool FIsGroup;
		protected internal string FAddress;
		protected internal string FETag;

		public TElWebDAVPrincipal() : base()
		{
			// Both lists are created here and freed in Destroy, so Groups and AlternateURISet are
			// never null while the principal is alive.
			FAlternateURISet = new TElStringList();
			FGroups = new TElStringList();
			FUsername = SBStrUtils.__Global.EmptyString;
			FDisplayName = SBStrUtils.__Global.EmptyString;
			FAddress = SBStrUtils.__Global.EmptyString;
			FURL = SBStrUtils.__Global.EmptyString;
			FIsGroup = false;
			// Each new principal starts with a random 20-character ETag, so two fresh principals
			// never share one by default; callers must still change it on every edit.
			FETag = SBWebDAVCommon.__Global.GenerateRandomStr(20);
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FDisplayName);
			SBUtils.__Global.ReleaseString(ref FURL);
			SBUtils.__Global.ReleaseString(ref FUsername);
			SBUtils.__Global.ReleaseString(ref FAddress);
			// FreeAndNil takes an object by reference, so each list goes through a temporary and
			// the nulled result is written back to the field.
			object tempObject;
			tempObject = FAlternateURISet;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FAlternateURISet = (TElStringList)tempObject;
			tempObject = FGroups;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FGroups = (TElStringList)tempObject;
			base.Destroy();
		}
		
		/// <summary>
		/// Checks if this principal is a member of the group specified.
		/// </summary>
		/// <param name="URL">URL of the group to check if the principal is a member of.</param>
		/// <returns><strong>True</strong> if the principal is a member of the group.<br>
		/// <strong>False</strong> if the principal is not a member of the group.</returns>
		public bool MemberOf(string URL)
		{
			bool Result;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					"DAVServer", "SBWebDAVServer", "TElWebDAVPrincipal", "MemberOf", "URL: " + URL);

			// Membership is a plain scan of group URLs with StringEquals; an empty Groups list
			// always yields false.
			Result = false;
			for (int stop = FGroups.Count - 1, i = 0; i <= stop; i++)
			{
				if (SBStrUtils.__Global.StringEquals(FGroups[i], URL))
				{
					Result = true;
					return Result;
				}
			}

			return Result;
		}
		
		/// <summary>
		/// Adds the specified principal to the principal's group list.
		/// </summary>
		/// <param name="Principal">``TElWebDAVPrincipal`` class which the method adds to the groups.</param>
		/// <returns><strong>True</strong> if the operation is successful.<br>
		/// <strong>False</strong> if the principal is not a group.</returns>
		public bool AddToGroup(TElWebDAVPrincipal Principal)
		{
			bool Result;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					"DAVServer", "SBWebDAVServer", "TElWebDAVPrincipal", "AddToGroup", "Principal IsGroup: " + SBUtils.__Global.SBBoolToStr(Principal.IsGroup));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					"DAVServer", "SBWebDAVServer", "TElWebDAVPrincipal", "AddToGroup", "Principal URL: " + Principal.URL);
			}

			// Only group principals are added, and a URL already in Groups is not added twice, so
			// repeated calls return false without changing the list.
			Result = Principal.IsGroup && (Groups.IndexOf(Principal.URL) < 0);
			if (Result)
				Groups.Add(Principal.URL);

			return Result;
		}
		
		/// <summary>
		/// Username of the principal.
		/// </summary>
		public string Username
		{
			get
			{
				return FUsername;
			}
			set
			{
				FUsername = value;
			}
		}
		
		/// <summary>
		/// Display name of the principal.
		/// </summary>
		public string DisplayName
		{
			get
			{
				return FDisplayName;
			}
			set
			{
				FDisplayName = value;
			}
		}

		/// <summary>
		/// URL of the principal.
		/// </summary>
		public string URL
		{
			get
			{
				return FURL;
			}
			set
			{
				FURL = value;
			}
		}

		/// <summary>
		/// The list of alternate URLs for this principal. These may be URLs of external principals.
		/// </summary>
		public TElStringList AlternateURISet
		{
			get
			{
				return FAlternateURISet;
			}
		}

		/// <summary>
		/// List of groups the principal is a member of. These are principal URLs as well.
		/// </summary>
		public TElStringList Groups
		{
			get
			{
				return FGroups;
			}
		}
		
		/// <summary>
		/// Specifies whether the user is a group or not.
		/// </summary>
		public bool IsGroup
		{
			get
			{
				return FIsGroup;
			}
			set
			{
				FIsGroup = value;
			}
		}
		
		/// <summary>
		/// Address of the principal expressed as a vCard.
		/// </summary>
		public string Address
		{
			get
			{
				return FAddress;
			}
			set
			{
				FAddress = value;
			}
		}

		/// <summary>
		/// ETag of the principal which indicates whether a cached copy is an up-to-date copy of the resource. This value must change every time the principal is changed.
		/// </summary>
		public string ETag
		{
			get
			{
				return FETag;
			}
			set
			{
				FETag = value;
			}
		}
	}
}
