using System;
using SBBaseClasses;
using SBJSON;

namespace SBDropboxDataStorage
{
	/// <summary>
	/// Unit functions of the Dropbox storage: the texts of the Dropbox API v2 union tags (".tag"
	/// values and the plain-string form the requests send) for the unit's enums, both ways, and the
	/// server error messages. Each table holds the tag of enum value N at index N; index 0 is the
	/// enum's Unknown member, written as "" and read back for any text the table lacks (the
	/// service's "other" included). Tags are read ignoring case.
	/// </summary>
	public class __Global
	{
		internal const string SServerHttpErrorTemplate = "Dropbox server reports the following error: {0} \"{1}\"";
		internal const string SServerJsonErrorTemplate = "Dropbox server reports the following error: {0} \"{1}\"\r\nError summary: {2}\r\nMessage: {3}";
		internal const string SServerTextErrorTemplate = "Dropbox server reports the following error: {0} \"{1}\"\r\nMessage: {2}";

		// AccessLevel
		internal static readonly string[] CObjectAccessLevels = { "", "owner", "editor", "viewer", "viewer_no_comment" };
		// team_policies.SharedFolderMemberPolicy / sharing.MemberPolicy
		internal static readonly string[] CObjectUserPolicies = { "", "team", "anyone" };
		// sharing.AclUpdatePolicy
		internal static readonly string[] CACLUpdatePolicies = { "", "owner", "editors" };
		// sharing.SharedLinkPolicy
		internal static readonly string[] CSharedLinkPolicies = { "", "anyone", "members" };
		// users_common.AccountType
		internal static readonly string[] CAccountTypes = { "", "basic", "pro", "business" };
		// team_common.GroupManagementType
		internal static readonly string[] CGroupManagementTypes = { "", "user_managed", "company_managed", "system_managed" };
		// team_common.GroupType
		internal static readonly string[] CGroupTypes = { "", "team", "user_managed" };
		// sharing.PermissionDeniedReason
		internal static readonly string[] CPermissionDeniedReasons = { "", "user_not_same_team_as_owner", "user_not_allowed_by_owner",
			"target_is_indirect_member", "target_is_owner", "target_is_self", "target_not_active", "folder_is_limited_team_folder" };
		// files.SearchMode
		internal static readonly string[] CSearchModes = { "", "filename", "filename_and_content", "deleted_filename" };
		// files.ThumbnailSize: XS..XL are the 32x32, 64x64, 128x128, 640x480 and 1024x768 sizes;
		// disDefault is the API's own default, w64h64.
		internal static readonly string[] CImageSizes = { "", "w64h64", "w32h32", "w64h64", "w128h128", "w640h480", "w1024h768" };
		// paper.ListPaperDocsFilterBy, ListPaperDocsSortBy, ListPaperDocsSortOrder
		internal static readonly string[] CDocumentFilters = { "", "docs_accessed", "docs_created" };
		internal static readonly string[] CDocumentSortModes = { "", "accessed", "modified", "created" };
		internal static readonly string[] CDocumentSortOrders = { "", "ascending", "descending" };
		// sharing.FileAction
		internal static readonly string[] CSharedFileActions = { "", "edit_contents", "invite_viewer", "invite_viewer_no_comment",
			"unshare", "relinquish_membership", "create_link" };
		// sharing.FolderAction
		internal static readonly string[] CSharedFolderActions = { "", "change_options", "edit_contents", "invite_editor", "invite_viewer",
			"invite_viewer_no_comment", "relinquish_membership", "unmount", "unshare", "leave_a_copy", "create_link" };
		// sharing.MemberAction
		internal static readonly string[] CUserActions = { "", "leave_a_copy", "make_editor", "make_owner", "make_viewer",
			"make_viewer_no_comment", "remove" };
		// team_policies.SharedFolderJoinPolicy, SharedFolderMemberPolicy, SharedLinkCreatePolicy
		internal static readonly string[] CSharedFolderJoinPolicies = { "", "from_team_only", "from_anyone" };
		internal static readonly string[] CSharedFolderMemberPolicies = { "", "team", "anyone" };
		internal static readonly string[] CSharedLinkCreatePolicies = { "", "default_public", "default_team_only", "team_only" };
		// sharing.SharedLinkAccessFailureReason
		internal static readonly string[] CAccessFailureReasons = { "", "login_required", "email_verify_required", "password_required",
			"team_only", "owner_only" };
		// sharing.RequestedVisibility / ResolvedVisibility
		internal static readonly string[] CVisibilities = { "", "public", "team_only", "password", "team_and_password", "shared_folder_only" };

		public __Global()
		{
		}

		internal static string TagOf(string[] Table, int Value)
		{
			if (Value < 0 || Value >= Table.Length)
				return SBStrUtils.__Global.EmptyString;
			return Table[Value];
		}

		internal static int IndexOfTag(string[] Table, string Tag)
		{
			if (SBStrUtils.__Global.StringIsEmpty(Tag))
				return 0;
			for (int I = 1; I < Table.Length; I++)
			{
				if (SBStrUtils.__Global.StringEquals(Table[I], Tag, true))
					return I;
			}
			return 0;
		}

		/// <summary>
		/// The tags of the set's members of enum T, in the enum's order, as a JSON array of strings
		/// (the short form of a union member without value); a null set gives an empty array, members
		/// of other types and the Unknown member are skipped.
		/// </summary>
		internal static TElJsonArray ActionsToJsonArray<T>(TElSet Actions, string[] Table) where T : struct, Enum
		{
			TElJsonArray Result = new TElJsonArray();
			if ((object)Actions == null)
				return Result;
			bool[] Present = new bool[Table.Length];
			for (int I = 0; I < Actions.Count; I++)
			{
				if (Actions[I] is T)
				{
					int Index = Convert.ToInt32(Actions[I]);
					if (Index > 0 && Index < Table.Length)
						Present[Index] = true;
				}
			}
			for (int I = 1; I < Table.Length; I++)
			{
				if (Present[I])
					Result.Append(new TElJsonValue(Table[I]));
			}
			return Result;
		}

		/// <summary>The list's strings as a JSON array of strings, in order.</summary>
		internal static TElJsonArray StringListToJsonArray(SBStringList.TElStringList List)
		{
			TElJsonArray Result = new TElJsonArray();
			for (int I = 0; I < List.Count; I++)
				Result.Append(new TElJsonValue(List[I]));
			return Result;
		}

		internal static string FormatWithHttp(int AHttpStatus, string AHttpMessage)
		{
			return string.Format(SServerHttpErrorTemplate, AHttpStatus, AHttpMessage);
		}

		/// <summary>
		/// The reply's error_summary and user_message (either may be absent: ""); a null body gives
		/// the status-only text.
		/// </summary>
		internal static string FormatWithJson(int HttpStatus, string HttpMessage, TElJsonEntity ErrorData)
		{
			if (ErrorData == null)
				return FormatWithHttp(HttpStatus, HttpMessage);
			string Summary = SBStrUtils.__Global.EmptyString;
			string Msg = SBStrUtils.__Global.EmptyString;
			if (ErrorData is TElJsonObject)
			{
				Summary = (ErrorData as TElJsonObject).GetStringValue("error_summary", SBStrUtils.__Global.EmptyString);
				Msg = (ErrorData as TElJsonObject).GetStringValue("user_message", SBStrUtils.__Global.EmptyString);
			}
			return string.Format(SServerJsonErrorTemplate, HttpStatus, HttpMessage, Summary, Msg);
		}

		/// <summary>A plain-text reply body; an empty one gives the status-only text.</summary>
		internal static string FormatWithText(int HttpStatus, string HttpMessage, string ErrorText)
		{
			if (SBStrUtils.__Global.StringIsEmpty(ErrorText))
				return FormatWithHttp(HttpStatus, HttpMessage);
			return string.Format(SServerTextErrorTemplate, HttpStatus, HttpMessage, ErrorText);
		}

		public static string ObjectAccessLevelToStr(TSBDropboxObjectAccessLevel Value) { return TagOf(CObjectAccessLevels, (int)Value); }
		public static TSBDropboxObjectAccessLevel StrToObjectAccessLevel(string S) { return (TSBDropboxObjectAccessLevel)IndexOfTag(CObjectAccessLevels, S); }

		public static string ObjectUserPolicyToStr(TSBDropboxObjectUserPolicy Value) { return TagOf(CObjectUserPolicies, (int)Value); }
		public static TSBDropboxObjectUserPolicy StrToObjectUserPolicy(string S) { return (TSBDropboxObjectUserPolicy)IndexOfTag(CObjectUserPolicies, S); }

		public static string ACLUpdatePolicyToStr(TSBDropboxACLUpdatePolicy Value) { return TagOf(CACLUpdatePolicies, (int)Value); }
		public static TSBDropboxACLUpdatePolicy StrToACLUpdatePolicy(string S) { return (TSBDropboxACLUpdatePolicy)IndexOfTag(CACLUpdatePolicies, S); }

		public static string SharedLinkPolicyToStr(TSBDropboxSharedLinkPolicy Value) { return TagOf(CSharedLinkPolicies, (int)Value); }
		public static TSBDropboxSharedLinkPolicy StrToSharedLinkPolicy(string S) { return (TSBDropboxSharedLinkPolicy)IndexOfTag(CSharedLinkPolicies, S); }

		public static string SharedObjectVisibilityToStr(TSBDropboxSharedObjectVisibility Value) { return TagOf(CVisibilities, (int)Value); }
		public static TSBDropboxSharedObjectVisibility StrToSharedObjectVisibility(string S) { return (TSBDropboxSharedObjectVisibility)IndexOfTag(CVisibilities, S); }

		public static TSBDropboxAccountType StrToAccountType(string S) { return (TSBDropboxAccountType)IndexOfTag(CAccountTypes, S); }
		public static TSBDropboxGroupManagementType StrToGroupManagementType(string S) { return (TSBDropboxGroupManagementType)IndexOfTag(CGroupManagementTypes, S); }
		public static TSBDropboxGroupType StrToGroupType(string S) { return (TSBDropboxGroupType)IndexOfTag(CGroupTypes, S); }
		public static TSBDropboxPermissionDeniedReason ParsePermissionDeniedReasonLabel(string S) { return (TSBDropboxPermissionDeniedReason)IndexOfTag(CPermissionDeniedReasons, S); }
		public static TSBDropboxSharedObjectAccessFailureReason StrToObjectAccessFailureReason(string S) { return (TSBDropboxSharedObjectAccessFailureReason)IndexOfTag(CAccessFailureReasons, S); }
		public static TSBDropboxSharedFolderJoinPolicy StrToSharedFolderJoinPolicy(string S) { return (TSBDropboxSharedFolderJoinPolicy)IndexOfTag(CSharedFolderJoinPolicies, S); }
		public static TSBDropboxSharedFolderMemberPolicy StrToSharedFolderMemberPolicy(string S) { return (TSBDropboxSharedFolderMemberPolicy)IndexOfTag(CSharedFolderMemberPolicies, S); }
		public static TSBDropboxSharedLinkCreatePolicy StrToSharedLinkCreatePolicy(string S) { return (TSBDropboxSharedLinkCreatePolicy)IndexOfTag(CSharedLinkCreatePolicies, S); }

		public static string SearchModeToStr(TSBDropboxSearchMode Value) { return TagOf(CSearchModes, (int)Value); }
		public static string ImageSizeToStr(TSBDropboxImageSize Value) { return TagOf(CImageSizes, (int)Value); }
		public static string DocumentFilterToStr(TSBDropboxDocumentFilter Value) { return TagOf(CDocumentFilters, (int)Value); }
		public static string DocumentSortModeToStr(TSBDropboxDocumentSortMode Value) { return TagOf(CDocumentSortModes, (int)Value); }
		public static string DocumentSortOrderToStr(TSBDropboxDocumentSortOrder Value) { return TagOf(CDocumentSortOrders, (int)Value); }

		public static TSBDropboxSharedFileAction StrToSharedFileAction(string S) { return (TSBDropboxSharedFileAction)IndexOfTag(CSharedFileActions, S); }
		public static TSBDropboxSharedFolderAction StrToSharedFolderAction(string S) { return (TSBDropboxSharedFolderAction)IndexOfTag(CSharedFolderActions, S); }
		public static TSBDropboxUserAction StrToUserAction(string S) { return (TSBDropboxUserAction)IndexOfTag(CUserActions, S); }

		public static TElJsonArray SharedFileActionsToJsonArray(TElSet Actions) { return ActionsToJsonArray<TSBDropboxSharedFileAction>(Actions, CSharedFileActions); }
		public static TElJsonArray SharedFolderActionsToJsonArray(TElSet Actions) { return ActionsToJsonArray<TSBDropboxSharedFolderAction>(Actions, CSharedFolderActions); }
		public static TElJsonArray UserActionsToJsonArray(TElSet Actions) { return ActionsToJsonArray<TSBDropboxUserAction>(Actions, CUserActions); }
	}
}
