/*
 * Lists the members of a Dropbox shared file or folder. Each method builds a JSON request, posts
 * it to one of the sharing endpoints, and turns the response into membership objects that are
 * appended to a list the caller passes in. The folder method starts a listing from a shared folder
 * ID, an action set and a page limit. The file method continues a listing from a cursor. Both
 * methods parse the "users", "groups" and "invitees" arrays in the same way, use LiberalMode to
 * decide whether a bad entry is skipped or stops the call, and return the response cursor with a
 * HasMore flag derived from it.
 */
using System;

using System.Collections.Generic;



using SBConstants;

using SBUtils;

using SBProgress;

using SBRDN;

using SBX509;

using SBHTTPSConnection;

using SBHTTPTypes;

using SBHTTPUtils;

using SBHTTPConnection;

using SBHTTPConnectionClient;

using SBBaseCustomDataStorage;

using SBCustomCertStorage;

using SBDataStorage;

using SBStrUtils;


using SBPEM;

using SBPKCS10;

using SBPKCS8;

using SBPKIUtils;

using SBX509Ext;

using SBPublicKeyCrypto;

using SBStringList;

using SBDsStd;

using SBCustomCrypto;

using SBRSA;

using SBPFXDataStorage;

using SBX509Utils;

using SBConverter;

using SBJSON;

using SBJSONRDN;

using SBPluginConstants;

using SBAzureKeyVaultDataStorage;

using SBPCRE2;

using SBDumper;

using SBTrace;

using SBBaseClasses;

using SBStrList;

using SBDsUtil;

using SBDsObjects;

using SBSymmetricCryptoCore;

using SBDERUtils;

using SBPBKDF2;

using SBPrivateKeyCrypto;

using SBSymmetricCrypto;

using SBCustomCertStorageBase;

using SBASN;

using SBAsymmetricCrypto;

using SBCRLStorage;

using SBSMIMEUtil;

using SBPGPUtil;

using SBCryptoProv;

using SBEncoding;

using SBUIUtil;

using SBKI;

using SBRandomStDsUnit;

using SBURIUtils;

using SBCAPI;

using SBJOSEUtils;

using SBCPP;

using SBSSHKeyStorage;

using SBDH;

using SBSSHPropBag;

using SBSSHCommon;

using SBSSHChannels;


using SBLDAPUtils;

using SBMIME;

using SBASN1Tree;

using SBMessages;

using SBMessageStorage;

using SBSSHKeyUtil;

using SBSSHKeyPairStorage;

using SBSSHKeyCertStorage;

using SBSSHClient;

using SBSGNDataStorage;

using SBZX509;

using SBECCommon;

using SBUnicode;

using SBLDAPProperty;

using SBLDAPConnection;

using SBLDAPStorage;

using SBHTTPDigest;

using SBDropboxDataStorage;

namespace SBDropboxDataStorage
{
public partial class TElDropboxDataStorage : TElCustomDataStorage
{

	/// <summary>
	/// Fetches the next page of file members for Cursor. Users, then groups, then invitees are
	/// appended to List, and the method never clears List. A caller can therefore pass the same
	/// list on each call to collect every page. NewCursor and HasMore are assigned only when
	/// parsing finishes; if an error is thrown they keep the caller's values.
	/// </summary>
	protected internal void SharingListFileMembersContinue(string Cursor, SBLists.ArrayList List, ref string NewCursor, ref bool HasMore)
	{
		// The Dumper check comes first, so the trace string is only built when debug dumping is
		// active. The same guard is used on every trace below.
		if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembersContinue", (("Cursor: " + Cursor)));
		}
		// These are declared outside the loops so each catch block can free the object that was
		// being loaded when the failure happened.
		TElDropboxUserMembershipInfo User = null;
		TElDropboxGroupMembershipInfo Group = null;
		TElDropboxInviteeMembershipInfo Invitee = null;
		// FreeAndNil takes a ref object. Each typed variable is copied into Tmp, freed, and the
		// nulled Tmp is cast back so the typed variable ends up null.
		object Tmp;
		// The request is created before the outer try, and the outer finally frees it on every
		// path, including when PerformPost throws.
		SBJSON.TElJsonObject Req = new SBJSON.TElJsonObject();
		try
		{
			Req.SetStringValue("cursor", Cursor);
			// The returned entity is owned here and is released in the inner finally once parsing
			// ends, whether parsing succeeds or fails.
			SBJSON.TElJsonEntity Resp = PerformPost("https://api.dropboxapi.com/2/sharing/list_file_members/continue", Req, "application/json", 200, false);
			try
			{
				// Any response that is not a JSON object is rejected with error 129060 before any
				// field is read, whatever LiberalMode is set to. This includes an array, a plain
				// value or null.
				if (!(Resp is SBJSON.TElJsonObject))
				{
					throw new EElDropboxDataStorageError((int)129060, (("Invalid JSON response")));
				}
				// A missing "users" key is allowed: when the array is absent, the null check skips
				// this section and no error is raised.
				SBJSON.TElJsonArray Arr = (((SBJSON.TElJsonObject)Resp) as SBJSON.TElJsonObject).GetArrayIfExists("users");
				if (Arr != null)
				{
					for (int i = (int)(0); i <= (int)(Arr.Length - 1); i++)
					{
						// An element that is not a JSON object is skipped silently. This does not
						// depend on LiberalMode.
						if (Arr[i] is SBJSON.TElJsonObject)
						{
							// A new object is created for each element, so a failed load never
							// leaves a half-filled object in the list.
							User = new TElDropboxUserMembershipInfo();
							try
							{
								User.LoadFromJSON((((SBJSON.TElJsonObject)Arr[i]) as SBJSON.TElJsonObject));
								// The item reaches List only if LoadFromJSON returned without
								// throwing.
								List.Add(User);
							}
							catch (System.Exception E)
							{
								if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
								{
									SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembersContinue", E);
								}
								// Frees only the object that failed to load. Items added to List
								// earlier stay there.
								Tmp = User;
								SBUtils.__Global.FreeAndNil(ref Tmp);
								User = (TElDropboxUserMembershipInfo)Tmp;
								// In liberal mode a broken entry is logged and dropped, and the
								// loop moves on. Otherwise the whole call fails with 129060, and
								// List keeps the entries already added, so a caller that retries
								// should not reuse it as is.
								if (!LiberalMode)
								{
									throw new EElDropboxDataStorageError((int)129060, (("Invalid JSON response")));
								}
							}
						}
					}
				}
				// Groups are appended only after all users, which keeps List ordered by kind
				// within one page.
				Arr = (((SBJSON.TElJsonObject)Resp) as SBJSON.TElJsonObject).GetArrayIfExists("groups");
				if (Arr != null)
				{
					for (int i1 = (int)(0); i1 <= (int)(Arr.Length - 1); i1++)
					{
						if (Arr[i1] is SBJSON.TElJsonObject)
						{
							Group = new TElDropboxGroupMembershipInfo();
							try
							{
								Group.LoadFromJSON((((SBJSON.TElJsonObject)Arr[i1]) as SBJSON.TElJsonObject));
								List.Add(Group);
							}
							catch (System.Exception E1)
							{
								if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
								{
									SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembersContinue", E1);
								}
								Tmp = Group;
								SBUtils.__Global.FreeAndNil(ref Tmp);
								Group = (TElDropboxGroupMembershipInfo)Tmp;
								if (!LiberalMode)
								{
									throw new EElDropboxDataStorageError((int)129060, (("Invalid JSON response")));
								}
							}
						}
					}
				}
				// Invitees are parsed last and follow the same skip-or-throw rule as users and
				// groups.
				Arr = (((SBJSON.TElJsonObject)Resp) as SBJSON.TElJsonObject).GetArrayIfExists("invitees");
				if (Arr != null)
				{
					for (int i2 = (int)(0); i2 <= (int)(Arr.Length - 1); i2++)
					{
						if (Arr[i2] is SBJSON.TElJsonObject)
						{
							Invitee = new TElDropboxInviteeMembershipInfo();
							try
							{
								Invitee.LoadFromJSON((((SBJSON.TElJsonObject)Arr[i2]) as SBJSON.TElJsonObject));
								List.Add(Invitee);
							}
							catch (System.Exception E2)
							{
								if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
								{
									SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembersContinue", E2);
								}
								Tmp = Invitee;
								SBUtils.__Global.FreeAndNil(ref Tmp);
								Invitee = (TElDropboxInviteeMembershipInfo)Tmp;
								if (!LiberalMode)
								{
									throw new EElDropboxDataStorageError((int)129060, (("Invalid JSON response")));
								}
							}
						}
					}
				}
				// A missing "cursor" key becomes the empty string.
				string _031_ = (((SBJSON.TElJsonObject)Resp) as SBJSON.TElJsonObject).GetStringValue("cursor", "");
				NewCursor = _031_;
				// HasMore depends only on the cursor length. For example, a cursor of "abc" has
				// length 3, so HasMore is true; an absent cursor gives "" and length 0, so HasMore
				// is false.
				HasMore =  (NewCursor == null ? 0 :  NewCursor.Length) > (int)(0);
			}
			finally
			{
				// The response is freed before the request, because this finally is nested inside
				// the one that frees Req.
				Tmp = Resp;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Resp = (SBJSON.TElJsonEntity)Tmp;
			}
		}
		finally
		{
			Tmp = Req;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			Req = (SBJSON.TElJsonObject)Tmp;
		}
		// This dump runs only after a successful call. It prints every item in List, including
		// items the caller added before this call.
		if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
		{
			if (List != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembersContinue", (("List:")));
				for (int i3 = (int)(0); i3 <= (int)(List.Count - 1); i3++)
				{
					// An item can match at most one of these three type tests, so each entry is
					// printed under one heading.
					if (List[i3] is TElDropboxUserMembershipInfo)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembersContinue", (("UserAccountID: " + ((TElDropboxUserMembershipInfo)List[i3]).UserAccountID)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembersContinue", (("UserTeamMemberID: " + ((TElDropboxUserMembershipInfo)List[i3]).UserTeamMemberID)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembersContinue", (("Initials: " + ((TElDropboxUserMembershipInfo)List[i3]).Initials)));
					}
					if (List[i3] is TElDropboxGroupMembershipInfo)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembersContinue", (("GroupName: " + ((TElDropboxGroupMembershipInfo)List[i3]).GroupName)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembersContinue", (("GroupID: " + ((TElDropboxGroupMembershipInfo)List[i3]).GroupID)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembersContinue", (("Initials: " + ((TElDropboxGroupMembershipInfo)List[i3]).Initials)));
					}
					if (List[i3] is TElDropboxInviteeMembershipInfo)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembersContinue", (("InviteeEmail: " + ((TElDropboxInviteeMembershipInfo)List[i3]).InviteeEmail)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembersContinue", (("Initials: " + ((TElDropboxInviteeMembershipInfo)List[i3]).Initials)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembersContinue", (("UserAccountID: " + ((TElDropboxInviteeMembershipInfo)List[i3]).UserAccountID)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembersContinue", (("UserTeamMemberID: " + ((TElDropboxInviteeMembershipInfo)List[i3]).UserTeamMemberID)));
					}
				}
			}
			// The cursor and flag are traced after the list so the log shows the page contents
			// before the continuation state.
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembersContinue", (("NewCursor: " + NewCursor)));
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembersContinue", (("HasMore: " + SBUtils.__Global.SBBoolToStr(HasMore))));
		}
	}

	/// <summary>
	/// Starts listing the members of the shared folder SharedFolderID and fills List with users,
	/// groups and invitees, in that order. Cursor is output only: its incoming value is never read
	/// and is overwritten from the response. Cursor and HasMore are left unchanged if the call
	/// throws.
	/// </summary>
	protected internal void SharingListFolderMembers(string SharedFolderID, SBBaseClasses.TElSet Actions, int Limit, SBLists.ArrayList List, ref string Cursor, ref bool HasMore)
	{
		// Only the folder ID and limit are traced here; the actions are traced later, once they
		// have been converted to JSON.
		if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", (("SharedFolderID: " + SharedFolderID)));
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", (("Limit: " + SBStrUtils.__Global.IntToStr(Limit))));
		}
		TElDropboxUserMembershipInfo User = null;
		TElDropboxGroupMembershipInfo Group = null;
		TElDropboxInviteeMembershipInfo Invitee = null;
		object Tmp;
		SBJSON.TElJsonObject Req = new SBJSON.TElJsonObject();
		try
		{
			// The folder ID is sent as the "shared_folder_id" string exactly as given.
			Req.SetStringValue("shared_folder_id", SharedFolderID);
			if (Actions != new object[]{})
			{
				// The action set is converted to a JSON array with the module's helper, attached
				// to the request, and then freed in the finally whether or not SetArray succeeds.
				SBJSON.TElJsonArray tempRConv = __Global.UserActionsToJsonArray(Actions);
				if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
				{
					// Write() serializes the converted array, so the trace shows the actions
					// exactly as they are attached to the request.
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", (("Actions: " + tempRConv.Write())));
				}
				try
				{
					Req.SetArray("actions", tempRConv);
				}
				finally
				{
					Tmp = tempRConv;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					tempRConv = (SBJSON.TElJsonArray)Tmp;
				}
			}
			// Limit is sent as given, with no range check here. Any bounds are left to the
			// server's reply.
			Req.SetIntegerValue("limit", Limit);
			// As in the file method, the response is freed by the inner finally, and a non-object
			// reply is rejected below.
			SBJSON.TElJsonEntity Resp = PerformPost("https://api.dropboxapi.com/2/sharing/list_folder_members", Req, "application/json", 200, false);
			try
			{
				if (!(Resp is SBJSON.TElJsonObject))
				{
					throw new EElDropboxDataStorageError((int)129060, (("Invalid JSON response")));
				}
				// Users, groups and invitees are parsed the same way as in the file method.
				// Missing arrays are skipped, and non-object elements are ignored.
				SBJSON.TElJsonArray Arr = (((SBJSON.TElJsonObject)Resp) as SBJSON.TElJsonObject).GetArrayIfExists("users");
				if (Arr != null)
				{
					for (int i = (int)(0); i <= (int)(Arr.Length - 1); i++)
					{
						if (Arr[i] is SBJSON.TElJsonObject)
						{
							User = new TElDropboxUserMembershipInfo();
							try
							{
								User.LoadFromJSON((((SBJSON.TElJsonObject)Arr[i]) as SBJSON.TElJsonObject));
								List.Add(User);
							}
							catch (System.Exception E)
							{
								if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
								{
									SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", E);
								}
								Tmp = User;
								SBUtils.__Global.FreeAndNil(ref Tmp);
								User = (TElDropboxUserMembershipInfo)Tmp;
								// A failed entry is dropped in liberal mode. Otherwise the call
								// aborts with 129060, and List keeps the entries already added.
								if (!LiberalMode)
								{
									throw new EElDropboxDataStorageError((int)129060, (("Invalid JSON response")));
								}
							}
						}
					}
				}
				// The groups section runs even if no "users" array was present, because each
				// section only checks its own key.
				Arr = (((SBJSON.TElJsonObject)Resp) as SBJSON.TElJsonObject).GetArrayIfExists("groups");
				if (Arr != null)
				{
					for (int i1 = (int)(0); i1 <= (int)(Arr.Length - 1); i1++)
					{
						if (Arr[i1] is SBJSON.TElJsonObject)
						{
							Group = new TElDropboxGroupMembershipInfo();
							try
							{
								Group.LoadFromJSON((((SBJSON.TElJsonObject)Arr[i1]) as SBJSON.TElJsonObject));
								List.Add(Group);
							}
							catch (System.Exception E1)
							{
								if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
								{
									SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", E1);
								}
								Tmp = Group;
								SBUtils.__Global.FreeAndNil(ref Tmp);
								Group = (TElDropboxGroupMembershipInfo)Tmp;
								if (!LiberalMode)
								{
									throw new EElDropboxDataStorageError((int)129060, (("Invalid JSON response")));
								}
							}
						}
					}
				}
				// Invitee entries go through the same load, free-on-failure and LiberalMode steps
				// as the two sections above.
				Arr = (((SBJSON.TElJsonObject)Resp) as SBJSON.TElJsonObject).GetArrayIfExists("invitees");
				if (Arr != null)
				{
					for (int i2 = (int)(0); i2 <= (int)(Arr.Length - 1); i2++)
					{
						if (Arr[i2] is SBJSON.TElJsonObject)
						{
							Invitee = new TElDropboxInviteeMembershipInfo();
							try
							{
								Invitee.LoadFromJSON((((SBJSON.TElJsonObject)Arr[i2]) as SBJSON.TElJsonObject));
								List.Add(Invitee);
							}
							catch (System.Exception E2)
							{
								if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
								{
									SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", E2);
								}
								Tmp = Invitee;
								SBUtils.__Global.FreeAndNil(ref Tmp);
								Invitee = (TElDropboxInviteeMembershipInfo)Tmp;
								if (!LiberalMode)
								{
									throw new EElDropboxDataStorageError((int)129060, (("Invalid JSON response")));
								}
							}
						}
					}
				}
				// A missing "cursor" key yields "", which is then stored in the caller's Cursor.
				string _079_ = (((SBJSON.TElJsonObject)Resp) as SBJSON.TElJsonObject).GetStringValue("cursor", "");
				Cursor = _079_;
				// For example, a returned cursor of "xyz" sets HasMore to true, while an empty
				// cursor sets it to false. No other response field affects HasMore.
				HasMore =  (Cursor == null ? 0 :  Cursor.Length) > (int)(0);
			}
			finally
			{
				Tmp = Resp;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Resp = (SBJSON.TElJsonEntity)Tmp;
			}
		}
		finally
		{
			Tmp = Req;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			Req = (SBJSON.TElJsonObject)Tmp;
		}
		// The final trace runs only when the request and parsing both completed without throwing.
		if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
		{
			if (List != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", (("List:")));
				for (int i3 = (int)(0); i3 <= (int)(List.Count - 1); i3++)
				{
					if (List[i3] is TElDropboxUserMembershipInfo)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", (("UserAccountID: " + ((TElDropboxUserMembershipInfo)List[i3]).UserAccountID)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", (("UserTeamMemberID: " + ((TElDropboxUserMembershipInfo)List[i3]).UserTeamMemberID)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", (("Initials: " + ((TElDropboxUserMembershipInfo)List[i3]).Initials)));
					}
					if (List[i3] is TElDropboxGroupMembershipInfo)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", (("GroupName: " + ((TElDropboxGroupMembershipInfo)List[i3]).GroupName)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", (("GroupID: " + ((TElDropboxGroupMembershipInfo)List[i3]).GroupID)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", (("Initials: " + ((TElDropboxGroupMembershipInfo)List[i3]).Initials)));
					}
					if (List[i3] is TElDropboxInviteeMembershipInfo)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", (("InviteeEmail: " + ((TElDropboxInviteeMembershipInfo)List[i3]).InviteeEmail)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", (("Initials: " + ((TElDropboxInviteeMembershipInfo)List[i3]).Initials)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", (("UserAccountID: " + ((TElDropboxInviteeMembershipInfo)List[i3]).UserAccountID)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", (("UserTeamMemberID: " + ((TElDropboxInviteeMembershipInfo)List[i3]).UserTeamMemberID)));
					}
				}
			}
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", (("Cursor: " + Cursor)));
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", (("HasMore: " + SBUtils.__Global.SBBoolToStr(HasMore))));
		}
	}
}}
