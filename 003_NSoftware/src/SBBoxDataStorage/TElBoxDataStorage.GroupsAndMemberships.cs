/*
 * Calls a remote REST API for groups, group memberships and file or folder items. Each request
 * method builds a URL through a compose helper and issues one request through PerformGet,
 * PerformPut, PerformPost or PerformDelete. It then compares the status code with the single
 * success code that method expects; any other code, together with the response, goes to
 * RaiseServerError. GroupGet, GroupUpdate and ObjectGet can load the response into a caller's
 * object and then hand the JSON to FreeAndNil, while ObjectRestore does that only when loading
 * throws. Debug tracing goes through the global Dumper, and only when a dumper exists and its
 * level is non-zero.
 */
using System;
using SBDataStorage;
using SBDumper;
using SBJSON;

namespace SBBoxDataStorage
{
	public partial class TElBoxDataStorage : TElCustomDataStorage
    {
        /// <summary>
        /// Reads one group. It passes an empty sub-path and the caller's Fields to GroupComposeUrl,
        /// GETs that URL and accepts only status 200.
        /// </summary>
        protected internal TElJsonObject GroupGet(string GroupId, string Fields, TElBoxGroup Obj)
        {
            // This guard keeps the argument strings from being built when tracing is off. Every
            // method here uses the same pattern.
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupGet", "GroupId: " + GroupId);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupGet", "Fields: " + Fields);
                if (Obj == null)
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupGet", "Obj: NULL");
                }
            }
            string URL = GroupComposeUrl(GroupId, SBStrUtils.__Global.EmptyString, Fields);
            int StatusCode;
            TElJsonObject Result;
            // The second argument is the slot that ObjectGet fills with an ETag, and it is left
            // empty here. The parsed response comes back through the out parameter.
            StatusCode = PerformGet(URL, SBStrUtils.__Global.EmptyString, false, out Result);
            // Only 200 counts as success, so even another 2xx code is passed on. Result goes by
            // ref, so RaiseServerError can replace or clear it before this method carries on.
            if (StatusCode != 200)
            {
                RaiseServerError(StatusCode, ref Result);
            }
            // The URL is released only after the status check, and outside any finally block.
            SBUtils.__Global.ReleaseString(ref URL);
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
            {
                if (Result != null)
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupGet", "Result: " + Result.Text);
                }
            }
            // With a target object, the JSON is loaded into it with the second Load argument set
            // to true. The finally block hands Result to FreeAndNil even if Load throws. Result is
            // then re-read from Temp, because FreeAndNil works on the object-typed copy, so the
            // return value is whatever FreeAndNil leaves there. A caller that passes Obj should
            // therefore read the group from Obj.
            if (Obj != null)
            {
                try
                {
                    Obj.Load(Result, true);
                }
                finally
                {
                    object Temp = Result;
                    SBUtils.__Global.FreeAndNil(ref Temp);
                    Result = (TElJsonObject)Temp;
                }
            }
            return Result;
        }
        /// <summary>
        /// Lists groups. Empty id and empty sub-path give GroupComposeUrl's collection URL, with
        /// the caller's Fields as the only variable part. Success is 200, and the parsed JSON is
        /// always returned to the caller.
        /// </summary>
        protected internal TElJsonObject GroupList(string Fields)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupList", "Fields: " + Fields);
            }
            string URL = GroupComposeUrl(SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, Fields);
            int StatusCode;
            TElJsonObject Result;
            StatusCode = PerformGet(URL, SBStrUtils.__Global.EmptyString, false, out Result);
            if (StatusCode != 200)
            {
                RaiseServerError(StatusCode, ref Result);
            }
            SBUtils.__Global.ReleaseString(ref URL);
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
            {
                if (Result != null)
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupList", "Result: " + Result.Text);
                }
            }
            return Result;
        }
        /// <summary>
        /// Sends Changes as a JSON body in a PUT to the group's URL. No Fields are sent, and only
        /// status 200 counts as success. The optional Obj handling matches GroupGet.
        /// </summary>
        protected internal TElJsonObject GroupUpdate(string GroupId, TElJsonObject Changes, TElBoxGroup Obj)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupUpdate", "GroupId: " + GroupId);
                if (Changes != null)
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupUpdate", "Changes: " + Changes.Text);
                }
                if (Obj == null)
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupUpdate", "Obj: NULL");
                }
            }
            string URL = GroupComposeUrl(GroupId, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString);
            // This method owns the body stream, and the finally block below frees it on every
            // path.
            System.IO.MemoryStream Body = new System.IO.MemoryStream();
            int StatusCode;
            TElJsonObject Result;
            try
            {
                // Writing Changes moves the stream position to the end. Rewinding to 0 lets the
                // PUT read the JSON from its first byte instead of sending nothing.
                Changes.Write(Body);
                SBStreams.__Global.SetStreamPosition(Body, 0);
                // The content type is given explicitly because the body is a raw stream rather
                // than a JSON object.
                StatusCode = PerformPut(URL, SBStrUtils.__Global.EmptyString, Body, "application/json", false, out Result);
                if (StatusCode != 200)
                {
                    RaiseServerError(StatusCode, ref Result);
                }
            }
            finally
            {
                // Here the URL release sits in the finally block, unlike in GroupGet. Body and URL
                // are released whether the PUT succeeds, returns an error status or throws.
                object Temp = Body;
                SBUtils.__Global.FreeAndNil(ref Temp);
                SBUtils.__Global.ReleaseString(ref URL);
            }
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
            {
                if (Result != null)
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupUpdate", "Result: " + Result.Text);
                }
            }
            // As in GroupGet, the response is loaded into Obj and then handed to FreeAndNil. The
            // return value is whatever FreeAndNil leaves in Temp.
            if (Obj != null)
            {
                try
                {
                    Obj.Load(Result, true);
                }
                finally
                {
                    object Temp = Result;
                    SBUtils.__Global.FreeAndNil(ref Temp);
                    Result = (TElJsonObject)Temp;
                }
            }
            return Result;
        }
        /// <summary>
        /// Builds the membership URL from the fixed base. It adds "/" plus the id when one is
        /// given, then always adds "?", then an optional "fields=" pair. For example, MembershipId
        /// "123" with Fields "id" gives base + "/123?fields=" + URLEncode("id") + "&amp;". Both
        /// empty gives base + "?".
        /// </summary>
        protected internal string MembershipComposeUrl(string MembershipId, string Fields)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipComposeUrl", "MembershipId: " + MembershipId);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipComposeUrl", "Fields: " + Fields);
            }
            System.Text.StringBuilder SB = new System.Text.StringBuilder("https://api.box.com/2.0/group_memberships");
            // An empty id leaves the bare collection URL, which MembershipCreate uses for its
            // POST.
            if (!SBStrUtils.__Global.StringIsEmpty(MembershipId))
            {
                SB.Append('/');
                SB.Append(MembershipId);
            }
            // "?" is appended on every path and "&" follows the fields pair. The result therefore
            // always ends in "?" or "&".
            SB.Append('?');
            if (!SBStrUtils.__Global.StringIsEmpty(Fields))
            {
                SB.Append("fields");
                SB.Append('=');
                // The whole Fields list is encoded as one query value.
                SB.Append(SBEncoding.__Global.URLEncode(Fields));
                SB.Append('&');
            }
            // The string is taken from the builder before the builder is handed to FreeAndNil.
            string Result = SB.ToString();
            object Temp = SB;
            SBUtils.__Global.FreeAndNil(ref Temp);
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipComposeUrl", "Result: " + Result);
            }
            return Result;
        }
        /// <summary>
        /// Creates a membership by POSTing Props to the collection URL. Props goes to PerformPost
        /// as a JSON object rather than being serialised to a stream here, unlike the update
        /// methods. Only 201 counts as success, and the caller receives the response.
        /// </summary>
        protected internal TElJsonObject MembershipCreate(TElJsonObject Props, string Fields)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
            {
                if (Props != null)
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipCreate", "Props: " + Props.Text);
                }
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipCreate", "Fields: " + Fields);
            }
            string URL = MembershipComposeUrl(SBStrUtils.__Global.EmptyString, Fields);
            int StatusCode;
            TElJsonObject Result;
            StatusCode = PerformPost(URL, SBStrUtils.__Global.EmptyString, Props, false, out Result);
            if (StatusCode != 201)
            {
                RaiseServerError(StatusCode, ref Result);
            }
            SBUtils.__Global.ReleaseString(ref URL);
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
            {
                if (Result != null)
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipCreate", "Result: " + Result.Text);
                }
            }
            return Result;
        }
        /// <summary>
        /// Sends DELETE to one membership. No Fields are sent, the flag argument is true, as in
        /// ObjectPurge, and only 204 counts as success. Result is used only for the error path, and
        /// nothing is returned.
        /// </summary>
        protected internal void MembershipDelete(string MembershipId)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipDelete", "MembershipId: " + MembershipId);
            }
            string URL = MembershipComposeUrl(MembershipId, SBStrUtils.__Global.EmptyString);
            TElJsonObject Result;
            int StatusCode = PerformDelete(URL, SBStrUtils.__Global.EmptyString, true, out Result);
            if (StatusCode != 204)
            {
                RaiseServerError(StatusCode, ref Result);
            }
            SBUtils.__Global.ReleaseString(ref URL);
        }
        /// <summary>
        /// Reads one membership. Unlike MembershipDelete and MembershipUpdate, it passes the
        /// caller's Fields into the URL. Only 200 counts as success, and the parsed JSON goes
        /// straight back to the caller.
        /// </summary>
        protected internal TElJsonObject MembershipGet(string MembershipId, string Fields)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipGet", "MembershipId: " + MembershipId);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipGet", "Fields: " + Fields);
            }
            string URL = MembershipComposeUrl(MembershipId, Fields);
            int StatusCode;
            TElJsonObject Result;
            StatusCode = PerformGet(URL, SBStrUtils.__Global.EmptyString, false, out Result);
            if (StatusCode != 200)
            {
                RaiseServerError(StatusCode, ref Result);
            }
            SBUtils.__Global.ReleaseString(ref URL);
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
            {
                if (Result != null)
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipGet", "Result: " + Result.Text);
                }
            }
            return Result;
        }
        /// <summary>
        /// Lists a group's memberships through the group URL with the "/memberships" sub-path,
        /// rather than through MembershipComposeUrl. Only 200 counts as success.
        /// </summary>
        protected internal TElJsonObject MembershipListByGroup(string GroupId, string Fields)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipListByGroup", "GroupId: " + GroupId);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipListByGroup", "Fields: " + Fields);
            }
            string URL = GroupComposeUrl(GroupId, "/memberships", Fields);
            int StatusCode;
            TElJsonObject Result;
            StatusCode = PerformGet(URL, SBStrUtils.__Global.EmptyString, false, out Result);
            if (StatusCode != 200)
            {
                RaiseServerError(StatusCode, ref Result);
            }
            SBUtils.__Global.ReleaseString(ref URL);
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
            {
                if (Result != null)
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipListByGroup", "Result: " + Result.Text);
                }
            }
            return Result;
        }
        /// <summary>
        /// Mirrors MembershipListByGroup, but on the user side: UserComposeUrl builds the URL with
        /// the same "/memberships" sub-path. Only 200 counts as success.
        /// </summary>
        protected internal TElJsonObject MembershipListByUser(string UserId, string Fields)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipListByUser", "UserId: " + UserId);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipListByUser", "Fields: " + Fields);
            }
            string URL = UserComposeUrl(UserId, "/memberships", Fields);
            int StatusCode;
            TElJsonObject Result;
            StatusCode = PerformGet(URL, SBStrUtils.__Global.EmptyString, false, out Result);
            if (StatusCode != 200)
            {
                RaiseServerError(StatusCode, ref Result);
            }
            SBUtils.__Global.ReleaseString(ref URL);
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
            {
                if (Result != null)
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipListByUser", "Result: " + Result.Text);
                }
            }
            return Result;
        }
        /// <summary>
        /// Follows the same PUT sequence as GroupUpdate, but has no target object. The response is
        /// therefore always returned to the caller, who must dispose of it.
        /// </summary>
        protected internal TElJsonObject MembershipUpdate(string MembershipId, TElJsonObject Changes)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipUpdate", "MembershipId: " + MembershipId);
                if (Changes != null)
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipUpdate", "Changes: " + Changes.Text);
                }
            }
            string URL = MembershipComposeUrl(MembershipId, SBStrUtils.__Global.EmptyString);
            // The stream is freed in the finally block along with the URL. The rewind before the
            // PUT matters here for the same reason as in GroupUpdate.
            System.IO.MemoryStream Body = new System.IO.MemoryStream();
            int StatusCode;
            TElJsonObject Result;
            try
            {
                Changes.Write(Body);
                SBStreams.__Global.SetStreamPosition(Body, 0);
                StatusCode = PerformPut(URL, SBStrUtils.__Global.EmptyString, Body, "application/json", false, out Result);
                if (StatusCode != 200)
                {
                    RaiseServerError(StatusCode, ref Result);
                }
            }
            finally
            {
                object Temp = Body;
                SBUtils.__Global.FreeAndNil(ref Temp);
                SBUtils.__Global.ReleaseString(ref URL);
            }
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
            {
                if (Result != null)
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipUpdate", "Result: " + Result.Text);
                }
            }
            return Result;
        }
        /// <summary>
        /// Copies a file or folder by POSTing a request to the item's "/copy" sub-path. ETag goes
        /// in the header slot, and only 201 counts as success. The caller receives the response
        /// JSON.
        /// </summary>
        protected internal TElJsonObject ObjectCopy(string ObjectId, string ETag, string NewParentId, string NewName, string Fields, bool ObjectIsFolder)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectCopy", "ObjectId: " + ObjectId);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectCopy", "ETag: " + ETag);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectCopy", "NewParentId: " + NewParentId);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectCopy", "NewName: " + NewName);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectCopy", "Fields: " + Fields);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectCopy", "ObjectIsFolder: " + SBUtils.__Global.SBBoolToStr(ObjectIsFolder));
            }
            string URL;
            // The flag picks the folder or file URL builder. FileComposeUrl also takes a fourth
            // argument, which is false here.
            if (ObjectIsFolder)
            {
                URL = FolderComposeUrl(ObjectId, "/copy", Fields);
            }
            else
            {
                URL = FileComposeUrl(ObjectId, "/copy", Fields, false);
            }
            // For NewParentId "42" and NewName "copy.txt", the body holds parent {"id":"42"} and
            // name "copy.txt". If NewName is empty, the name key is left out.
            TElJsonObject InputData = new TElJsonObject();
            int StatusCode;
            TElJsonObject Result;
            try
            {
                InputData["parent"] = new TElJsonObject();
                ((TElJsonObject)InputData["parent"]).SetStringValue("id", NewParentId);
                if (!SBStrUtils.__Global.StringIsEmpty(NewName))
                {
                    InputData.SetStringValue("name", NewName);
                }
                // Unlike the membership calls, this POST carries the caller's ETag in the second
                // argument.
                StatusCode = PerformPost(URL, ETag, InputData, false, out Result);
                if (StatusCode != 201)
                {
                    RaiseServerError(StatusCode, ref Result);
                }
            }
            finally
            {
                // The finally block releases the URL and frees InputData, including its nested
                // parent object, even when the POST throws.
                SBUtils.__Global.ReleaseString(ref URL);
                object Temp = InputData;
                SBUtils.__Global.FreeAndNil(ref Temp);
            }
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
            {
                if (Result != null)
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectCopy", "Result: " + Result.Text);
                }
            }
            return Result;
        }
        /// <summary>
        /// Reads a file or folder, from the trash when Trashed is set. ETag goes to PerformGet, and
        /// only 200 counts as success. If Obj is given, the result is loaded into it and then
        /// handed to FreeAndNil.
        /// </summary>
        protected internal TElJsonObject ObjectGet(string ObjectId, string ETag, string Fields, bool ObjectIsFolder, bool Trashed, TElBoxDataStorageObject Obj)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectGet", "ObjectId: " + ObjectId);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectGet", "ETag: " + ETag);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectGet", "Fields: " + Fields);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectGet", "ObjectIsFolder: " + SBUtils.__Global.SBBoolToStr(ObjectIsFolder));
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectGet", "Trashed: " + SBUtils.__Global.SBBoolToStr(Trashed));
                if (Obj == null)
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectGet", "Obj: NULL");
                }
            }
            string URL;
            string TrashFolder;
            // Trashed adds the "/trash" sub-path. For example, a trashed folder becomes
            // FolderComposeUrl(ObjectId, "/trash", Fields), and a live file becomes
            // FileComposeUrl(ObjectId, "", Fields, false).
            if (Trashed)
            {
                TrashFolder = "/trash";
            }
            else
            {
                TrashFolder = SBStrUtils.__Global.EmptyString;
            }
            if (ObjectIsFolder)
            {
                URL = FolderComposeUrl(ObjectId, TrashFolder, Fields);
            }
            else
            {
                URL = FileComposeUrl(ObjectId, TrashFolder, Fields, false);
            }
            int StatusCode;
            TElJsonObject Result;
            // Unlike GroupGet, this method does not release the URL after the call.
            StatusCode = PerformGet(URL, ETag, false, out Result);
            if (StatusCode != 200)
            {
                RaiseServerError(StatusCode, ref Result);
            }
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
            {
                if (Result != null)
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectGet", "Result: " + Result.Text);
                }
            }
            if (Obj != null)
            {
                try
                {
                    // The second Load argument is true only when Fields is non-empty. So Fields ""
                    // loads with false and Fields "name,size" loads with true. Result is then
                    // handed to FreeAndNil as in GroupGet.
                    Obj.Load(Result, !SBStrUtils.__Global.StringIsEmpty(Fields));
                }
                finally
                {
                    object Temp = Result;
                    SBUtils.__Global.FreeAndNil(ref Temp);
                    Result = (TElJsonObject)Temp;
                }
            }
            return Result;
        }
        /// <summary>
        /// Sends DELETE to the "/trash" sub-path of a file or folder, with ETag and the flag true.
        /// Only 204 counts as success. Nothing is returned.
        /// </summary>
        protected internal void ObjectPurge(string ObjectId, string ETag, bool ObjectIsFolder)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectPurge", "ObjectId: " + ObjectId);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectPurge", "ETag: " + ETag);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectPurge", "ObjectIsFolder: " + SBUtils.__Global.SBBoolToStr(ObjectIsFolder));
            }
            string URL;
            if (ObjectIsFolder)
            {
                URL = FolderComposeUrl(ObjectId, "/trash", SBStrUtils.__Global.EmptyString);
            }
            else
            {
                URL = FileComposeUrl(ObjectId, "/trash", SBStrUtils.__Global.EmptyString, false);
            }
            TElJsonObject Result;
            int StatusCode = PerformDelete(URL, ETag, true, out Result);
            if (StatusCode != 204)
            {
                RaiseServerError(StatusCode, ref Result);
            }
            // Nothing is returned, so the error-path response is handed to FreeAndNil here.
            object Temp = Result;
            SBUtils.__Global.FreeAndNil(ref Temp);
        }
        /// <summary>
        /// POSTs to the item's plain URL with a fixed field list so that the reply carries the full
        /// item record. NewName and NewParentId are optional. Only 201 counts as success.
        /// </summary>
        protected internal TElJsonObject ObjectRestore(string ObjectId, string NewParentId, string NewName, bool ObjectIsFolder, TElBoxDataStorageObject Obj)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectRestore", "ObjectId: " + ObjectId);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectRestore", "NewParentId: " + NewParentId);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectRestore", "NewName: " + NewName);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectRestore", "ObjectIsFolder: " + SBUtils.__Global.SBBoolToStr(ObjectIsFolder));
                if (Obj == null)
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectRestore", "Obj: NULL");
                }
            }
            string URL;
            if (ObjectIsFolder)
            {
                URL = FolderComposeUrl(ObjectId, SBStrUtils.__Global.EmptyString, "sequence_id,etag,name,created_at,modified_at,description,size,created_by,modified_by,trashed_at,purged_at,content_created_at,content_modified_at,owned_by,shared_link,folder_upload_email,parent,path_collection,item_status,sync_state,has_collaborations");
            }
            else
            {
                URL = FileComposeUrl(ObjectId, SBStrUtils.__Global.EmptyString, "sequence_id,etag,name,created_at,modified_at,description,size,created_by,modified_by,trashed_at,purged_at,content_created_at,content_modified_at,owned_by,shared_link,folder_upload_email,parent,path_collection,item_status,sync_state,has_collaborations", false);
            }
            TElJsonObject InputData;
            int StatusCode;
            TElJsonObject Result = null;
            // If both values are empty, the body is null and the POST carries no JSON. Otherwise
            // only the supplied keys are set. For example, NewName "a.txt" alone gives just name
            // "a.txt", with no parent object.
            if (SBStrUtils.__Global.StringIsEmpty(NewParentId) && SBStrUtils.__Global.StringIsEmpty(NewName))
            {
                InputData = null;
            }
            else
            {
                InputData = new TElJsonObject();
                if (!SBStrUtils.__Global.StringIsEmpty(NewName))
                {
                    InputData.SetStringValue("name", NewName);
                }
                if (!SBStrUtils.__Global.StringIsEmpty(NewParentId))
                {
                    InputData["parent"] = new TElJsonObject();
                    ((TElJsonObject)InputData["parent"]).SetStringValue("id", NewParentId);
                }
            }
            try
            {
                // The POST runs inside try so the URL and InputData are released even if it
                // throws. This also covers the case where InputData is null. The status check runs
                // only after the finally block.
                StatusCode = PerformPost(URL, SBStrUtils.__Global.EmptyString, InputData, false, out Result);
            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref URL);
                object Temp = InputData;
                SBUtils.__Global.FreeAndNil(ref Temp);
            }
            if (StatusCode != 201)
            {
                RaiseServerError(StatusCode, ref Result);
            }
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
            {
                if (Result != null)
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectRestore", "Result: " + Result.Text);
                }
            }
            // This block uses catch rather than finally. On success, Result is both loaded into
            // Obj and returned, so the caller owns it. Only when Load throws is Result handed to
            // FreeAndNil before the exception is rethrown.
            if (Obj != null)
            {
                try
                {
                    Obj.Load(Result, true);
                }
                catch (Exception)
                {
                    object Temp = Result;
                    SBUtils.__Global.FreeAndNil(ref Temp);
                    Result = (TElJsonObject)Temp;
                    throw;
                }
            }
            return Result;
        }
    }
}
