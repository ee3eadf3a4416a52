using System;
using System.Net;
using System.Net.Sockets;
using Xunit;
using SBBaseClasses;
using SBDropboxDataStorage;
using SBHTTPSClient;
using SBJSON;
using G = SBDropboxDataStorage.__Global;

namespace NSoftware.Tests
{
	public class CloudStorageDropboxTests
	{
		class Account : TElDropboxAccountInfo
		{
			public Account() : base(null) { }
			public void LoadText(string Json) => Load((TElJsonObject)TElJsonEntity.Read(Json));
			public TSBDropboxAccountType Type => FAccountType;
		}

		[Fact]
		public void Dropbox_TagTextsRoundTrip()
		{
			foreach (TSBDropboxObjectAccessLevel v in Enum.GetValues(typeof(TSBDropboxObjectAccessLevel)))
				Assert.Equal(v, G.StrToObjectAccessLevel(G.ObjectAccessLevelToStr(v)));
			foreach (TSBDropboxSharedObjectVisibility v in Enum.GetValues(typeof(TSBDropboxSharedObjectVisibility)))
				Assert.Equal(v, G.StrToSharedObjectVisibility(G.SharedObjectVisibilityToStr(v)));
			foreach (TSBDropboxSharedLinkPolicy v in Enum.GetValues(typeof(TSBDropboxSharedLinkPolicy)))
				Assert.Equal(v, G.StrToSharedLinkPolicy(G.SharedLinkPolicyToStr(v)));
			Assert.Equal("viewer_no_comment", G.ObjectAccessLevelToStr(TSBDropboxObjectAccessLevel.alViewerNoComment));
			Assert.Equal("team_and_password", G.SharedObjectVisibilityToStr(TSBDropboxSharedObjectVisibility.sovTeamAndPassword));
			Assert.Equal("editors", G.ACLUpdatePolicyToStr(TSBDropboxACLUpdatePolicy.aupEditors));
			Assert.Equal("w640h480", G.ImageSizeToStr(TSBDropboxImageSize.disL));
			Assert.Equal("docs_created", G.DocumentFilterToStr(TSBDropboxDocumentFilter.dfCreated));
			// read ignoring case; unknown and "other" tags give the Unknown member
			Assert.Equal(TSBDropboxObjectAccessLevel.alEditor, G.StrToObjectAccessLevel("Editor"));
			Assert.Equal(TSBDropboxObjectAccessLevel.alUnknown, G.StrToObjectAccessLevel("other"));
			Assert.Equal(TSBDropboxPermissionDeniedReason.pdrFolderIsLimitedTeamFolder, G.ParsePermissionDeniedReasonLabel("folder_is_limited_team_folder"));
		}

		[Fact]
		public void Dropbox_ActionSetsToRequestArrays()
		{
			var set = new TElSet(TSBDropboxSharedFolderAction.sdaUnmount, TSBDropboxSharedFolderAction.sdaEditContents, TSBDropboxUserAction.uaRemove);
			TElJsonArray a = G.SharedFolderActionsToJsonArray(set);
			Assert.Equal("[\"edit_contents\",\"unmount\"]", a.Write());
			Assert.Equal(TSBDropboxSharedFolderAction.sdaUnmount, G.StrToSharedFolderAction(a.GetStringValue(1, "")));
			Assert.Equal("[\"remove\"]", G.UserActionsToJsonArray(set).Write());
			Assert.Equal("[\"create_link\"]", G.SharedFileActionsToJsonArray(new TElSet(TSBDropboxSharedFileAction.sfaCreateLink)).Write());
			Assert.Equal("[]", G.SharedFileActionsToJsonArray(null).Write());
		}

		[Fact]
		public void Dropbox_ResponsesParsed()
		{
			var folder = new TElDropboxDataStorageSharedFolder(null);
			folder.LoadFromJSON((TElJsonObject)TElJsonEntity.Read(
				"{\"access_type\":{\".tag\":\"viewer_no_comment\"},\"is_team_folder\":false,\"name\":\"dir\",\"shared_folder_id\":\"84528192421\"," +
				"\"policy\":{\"acl_update_policy\":{\".tag\":\"editors\"},\"shared_link_policy\":{\".tag\":\"members\"}," +
				"\"member_policy\":{\".tag\":\"anyone\"},\"resolved_member_policy\":{\".tag\":\"team\"}}}"));
			Assert.Equal(TSBDropboxObjectAccessLevel.alViewerNoComment, folder.AccessLevel);
			Assert.Equal(TSBDropboxACLUpdatePolicy.aupEditors, folder.AclUpdatePolicy);
			Assert.Equal(TSBDropboxSharedLinkPolicy.slpUsers, folder.SharedLinkPolicy);
			Assert.Equal((TSBDropboxObjectUserPolicy.oupAnyone, TSBDropboxObjectUserPolicy.oupTeam), (folder.MemberPolicy, folder.ResolvedMemberPolicy));

			var acc = new Account();
			acc.LoadText("{\"account_id\":\"dbid:AAH4f\",\"account_type\":{\".tag\":\"business\"},\"team_member_id\":\"dbmid:x\"," +
				"\"team\":{\"id\":\"dbtid:1\",\"name\":\"Acme\",\"sharing_policies\":{\"shared_folder_join_policy\":{\".tag\":\"from_team_only\"}," +
				"\"shared_folder_member_policy\":{\".tag\":\"team\"},\"shared_link_create_policy\":{\".tag\":\"default_team_only\"}}}}");
			Assert.Equal(TSBDropboxAccountType.datBusiness, acc.Type);
			Assert.Equal(TSBDropboxSharedFolderJoinPolicy.djpFromTeamOnly, acc.TeamSharedFolderJoinPolicy);
			Assert.Equal(TSBDropboxSharedFolderMemberPolicy.dmpTeam, acc.TeamSharedFolderMemberPolicy);
			Assert.Equal(TSBDropboxSharedLinkCreatePolicy.dcpDefaultTeampOnly, acc.TeamSharedLinkCreatePolicy);

			var e = new EElDropboxServerError(409, "Conflict", TElJsonEntity.Read(
				"{\"error_summary\":\"path/not_found/..\",\"error\":{\".tag\":\"path\"},\"user_message\":\"gone\"}"));
			Assert.Equal(("path", "path/not_found/.."), (e.ServerCode, e.ServerSummary));
			Assert.Contains("409 \"Conflict\"", e.Message);
			Assert.Contains("path/not_found/..", e.Message);
			Assert.Contains("gone", new EElDropboxServerError(400, "Bad Request", "gone").Message);
		}

		[Fact]
		public void Dropbox_RequestIsLicenceGated()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			try
			{
				var client = new TElHTTPSClient
				{
					UseHTTPProxy = true,
					HTTPProxyHost = "127.0.0.1",
					HTTPProxyPort = ((IPEndPoint)listener.LocalEndpoint).Port
				};
				var s = new TElDropboxDataStorage { HTTPClient = client, AccessToken = "token" };
				Assert.Throws<EElLicenseError>(() => s.RefreshSpaceUsage());
				Assert.Equal(0, s.SpaceUsed);
				Assert.False(listener.Pending());
			}
			finally
			{
				listener.Stop();
			}
		}
	}
}
