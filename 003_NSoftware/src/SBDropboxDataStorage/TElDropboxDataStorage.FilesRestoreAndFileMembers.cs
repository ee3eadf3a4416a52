/*
 * Wraps several Dropbox API v2 endpoints: restoring a file revision, saving a URL into a file with
 * job-status polling, listing Paper documents with cursor paging, and adding, updating or removing
 * file members. Each method fills a JSON payload, sends it through PerformPost to a fixed endpoint
 * that expects status 200, checks the JSON reply, and frees the reply and the payload in nested
 * finally blocks. When a dumper is set and its level is not none, inputs and results are written
 * at debug level. FilesSaveURL returns a job id that FilesSaveURLCheckJobStatus accepts.
 * PaperDocsList returns a cursor that PaperDocsListContinue accepts.
 */
using System;
using System.IO;
using SBUtils;
using SBConstants;
using SBTypes;
using SBX509;
using SBJSON;
using SBHTTPConstants;
using SBHTTPUtils;
using SBHTTPConnection;
using SBHTTPClient;
using SBHTTPServer;
using SBTimestampUtils;
using SBCloudUtils;
using SBDataStorage;
using SBStringList;
using SBCloudHTTP;
using SBDumper;
using SBStrUtils;
using SBRandom;
using SBMessages;

namespace SBDropboxDataStorage
{
	public partial class TElDropboxDataStorage : TElCustomDataStorage
	{
		/// <summary>
		/// Posts the path and revision, then builds a new file object from the reply. Returns null
		/// if the reply is not a JSON object, or if loading fails while LiberalMode is on;
		/// otherwise the load error is rethrown. The returned object is not freed here.
		/// </summary>
		protected internal TElDropboxDataStorageFileSystemObject FilesRestore(string Path, string Rev)
		{
			TElDropboxDataStorage self = this;
			// Logging is skipped when no dumper is set or its level is none, so these strings are
			// only built when they will actually be written.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(FilesRestore), "Path: " + Path);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(FilesRestore), "Rev: " + Rev);
			}
			TElJsonObject aJSONPayload = new TElJsonObject();
			try
			{
				TElJsonEntity aJSONResult;
				aJSONPayload.SetStringValue("path", Path);
				aJSONPayload.SetStringValue("rev", Rev);
				aJSONResult = self.PerformPost("https://api.dropboxapi.com/2/files/restore", aJSONPayload, "application/json", 200, false);
				// This inner finally frees the reply even when a load error is rethrown below.
				try
				{
					TElDropboxDataStorageFileSystemObject Result = null;
					if (aJSONResult is TElJsonObject)
					{
						try
						{
							// Result is assigned before LoadFromJSON so the catch block can free
							// an object that was only partly loaded.
							Result = new TElDropboxDataStorageFile(this);
							((TElDropboxDataStorageFile)Result).LoadFromJSON(aJSONResult as TElJsonObject);
						}
						catch (Exception E)
						{
							// FreeAndNil clears only the local obj and not Result, so Result is
							// set to null explicitly in the liberal branch below.
							object obj = Result;
							SBUtils.__Global.FreeAndNil(ref obj);
							if (self.LiberalMode)
							{
								if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
								{
									SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(FilesRestore), E);
								}
								Result = null;
							}
							else
							{
								// A bare throw keeps the original exception and its stack trace.
								throw;
							}
						}
					}
					else
					{
						Result = null;
					}
					// Result is logged only when it is non-null, so a null result from a
					// non-object reply or a liberal failure logs nothing here.
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && Result != null)
					{
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(FilesRestore), "Result Name: " + Result.Name);
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(FilesRestore), "Result PathDisplay: " + Result.PathDisplay);
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(FilesRestore), "Result SearchMatchType: " + SBStrUtils.__Global.IntToStr((int)Result.SearchMatchType));
					}
					return Result;
				}
				finally
				{
					object obj = aJSONResult;
					SBUtils.__Global.FreeAndNil(ref obj);
				}
			}
			finally
			{
				object obj = aJSONPayload;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
		}


		/// <summary>
		/// Asks Dropbox to save the resource at URL into Path. Returns an empty string when the
		/// reply's .tag is "complete", or the async_job_id value when the tag is "async_job_id". A
		/// non-object reply raises 129060, and any other tag raises 129035. Example: a reply with
		/// .tag "async_job_id" and async_job_id "J1" returns "J1". Because the id is read with an
		/// empty default, a job reply that has no id field also returns an empty string.
		/// </summary>
		protected internal string FilesSaveURL(string Path, string URL)
		{
			TElDropboxDataStorage self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(FilesSaveURL), "Path: " + Path);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(FilesSaveURL), "URL: " + URL);
			}
			TElJsonObject aJSONPayload = new TElJsonObject();
			// Result is declared outside the try so it can still be logged after both JSON objects
			// have been freed.
			string Result;
			try
			{
				TElJsonEntity aJSONResult;
				string tag;
				aJSONPayload.SetStringValue("path", Path);
				aJSONPayload.SetStringValue("url", URL);
				aJSONResult = self.PerformPost("https://api.dropboxapi.com/2/files/save_url", aJSONPayload, "application/json", 200, false);
				try
				{
					if (!(aJSONResult is TElJsonObject))
					{
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					}
					// A missing .tag reads as "", which matches neither branch and therefore
					// raises "Unexpected message".
					tag = (aJSONResult as TElJsonObject).GetStringValue(".tag", "");
					if ((SBStrUtils.__Global.StringEquals(tag, "complete")))
					{
						Result = "";
					}
					else
					{
						if ((SBStrUtils.__Global.StringEquals(tag, "async_job_id")))
						{
							Result = (aJSONResult as TElJsonObject).GetStringValue("async_job_id", "");
						}
						else
						{
							throw new EElDropboxDataStorageError(129035, "Unexpected message");
						}
					}
				}
				finally
				{
					object obj = aJSONResult;
					SBUtils.__Global.FreeAndNil(ref obj);
				}
			}
			finally
			{
				object obj = aJSONPayload;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
			// Only the plain string is used here, because the JSON objects it came from are
			// already freed.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(FilesSaveURL), "Result: " + Result);
			}
			return Result;
		}


		/// <summary>
		/// Checks a job id from FilesSaveURL. Returns true for a "complete" tag and false for
		/// "in_progress". A false result means the job is still running, so the same id can be
		/// checked again. A non-object reply raises 129060, and any other tag raises 129035.
		/// </summary>
		protected internal bool FilesSaveURLCheckJobStatus(string AsyncJobID)
		{
			TElDropboxDataStorage self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(FilesSaveURLCheckJobStatus), "AsyncJobID: " + AsyncJobID);
			}
			TElJsonObject aJSONPayload;
			TElJsonEntity aJSONResult;
			string tag;
			// Starts as false; every branch of the tag check either assigns it or throws.
			bool done = false;
			aJSONPayload = new TElJsonObject();
			try
			{
				aJSONPayload.SetStringValue("async_job_id", AsyncJobID);
				aJSONResult = self.PerformPost("https://api.dropboxapi.com/2/files/save_url/check_job_status", aJSONPayload, "application/json", 200, false);
				try
				{
					if (!(aJSONResult is TElJsonObject))
					{
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					}
					tag = (aJSONResult as TElJsonObject).GetStringValue(".tag", "");
					if ((SBStrUtils.__Global.StringEquals(tag, "complete")))
					{
						done = true;
					}
					else
					{
						if ((SBStrUtils.__Global.StringEquals(tag, "in_progress")))
						{
							done = false;
						}
						else
						{
							throw new EElDropboxDataStorageError(129035, "Unexpected message");
						}
					}
				}
				finally
				{
					object obj = aJSONResult;
					SBUtils.__Global.FreeAndNil(ref obj);
				}
			}
			finally
			{
				object obj = aJSONPayload;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(FilesSaveURLCheckJobStatus), "Result: " + SBUtils.__Global.SBBoolToStr(done));
			}
			return done;
		}


		/// <summary>
		/// Sends the filter, sort mode, sort order and MaxCount as the page limit, then appends the
		/// returned document ids to ObjectIDs without clearing it first. The reply's cursor value
		/// and has_more flag are written to Cursor and HasMore only after every id has been
		/// handled. If an exception escapes, both ref arguments keep the values they had on entry.
		/// </summary>
		protected internal void PaperDocsList(TSBDropboxDocumentFilter FilterBy, TSBDropboxDocumentSortMode SortBy, TSBDropboxDocumentSortOrder SortOrder, TElStringList ObjectIDs, int MaxCount, ref string Cursor, ref bool HasMore)
		{
			TElDropboxDataStorage self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(PaperDocsList), "FilterBy: " + SBStrUtils.__Global.IntToStr((int)FilterBy));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(PaperDocsList), "SortBy: " + SBStrUtils.__Global.IntToStr((int)SortBy));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(PaperDocsList), "SortOrder: " + SBStrUtils.__Global.IntToStr((int)SortOrder));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(PaperDocsList), "MaxCount: " + SBStrUtils.__Global.IntToStr(MaxCount));
			}
			TElJsonObject aJSONPayload = new TElJsonObject();
			try
			{
				TElJsonEntity aJSONResult;
				TElJsonArray docIDs;
				TElJsonObject aCursor;
				string newCursor;
				bool more;
				int I;
				int stop;
				// The enum values are turned into request strings by the __Global helpers.
				aJSONPayload.SetStringValue("filter_by", __Global.DocumentFilterToStr(FilterBy));
				aJSONPayload.SetStringValue("sort_by", __Global.DocumentSortModeToStr(SortBy));
				aJSONPayload.SetStringValue("sort_order", __Global.DocumentSortOrderToStr(SortOrder));
				aJSONPayload.SetIntegerValue("limit", MaxCount);
				aJSONResult = self.PerformPost("https://api.dropboxapi.com/2/paper/docs/list", aJSONPayload, "application/json", 200, false);
				try
				{
					if (!(aJSONResult is TElJsonObject))
					{
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					}
					// All four reply fields are read before the loop, so the new cursor and flag
					// are taken from the same reply as the ids.
					docIDs = (aJSONResult as TElJsonObject).GetArray("doc_ids");
					aCursor = (aJSONResult as TElJsonObject).GetObject("cursor");
					newCursor = aCursor.GetStringValue("value");
					more = (aJSONResult as TElJsonObject).GetBooleanValue("has_more");
					stop = (docIDs.Length - 1);
					I = (int)0;
					if (I <= stop)
					{
						stop++;
						do
						{
							// Array elements that are not plain values, such as nested objects or
							// arrays, are skipped silently whatever LiberalMode is.
							if (docIDs[I] is TElJsonValue)
							{
								try
								{
									ObjectIDs.Add((docIDs[I] as TElJsonValue).AsString);
								}
								catch (Exception E)
								{
									if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
									{
										SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(PaperDocsList), E);
									}
									if (!self.LiberalMode)
									{
										throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
									}
								}
							}
							I++;
						}
						while (I != stop);
					}
					// The cursor is assigned only here, after the loop, so it is still unchanged
					// if an id above raised an error.
					Cursor = newCursor;
					HasMore = more;
				}
				finally
				{
					object obj = aJSONResult;
					SBUtils.__Global.FreeAndNil(ref obj);
				}
			}
			finally
			{
				object obj = aJSONPayload;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				// This lists every entry in ObjectIDs, including entries that were there before
				// the call, because the list is not cleared.
				if (ObjectIDs != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(PaperDocsList), "ObjectIDs:");
					int I;
					int stop;
					stop = ObjectIDs.Count - 1;
					I = (int)0;
					if (I <= stop)
					{
						stop++;
						do
						{
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(PaperDocsList), ObjectIDs[I]);
							I++;
						}
						while (I != stop);
					}
				}
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(PaperDocsList), "Cursor: " + Cursor);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(PaperDocsList), "HasMore: " + SBUtils.__Global.SBBoolToStr(HasMore));
			}
		}


		/// <summary>
		/// Fetches the next page for a cursor from PaperDocsList or an earlier call. The parsing
		/// rules are the same as in PaperDocsList: ids are appended, non-value elements are
		/// skipped, and LiberalMode decides whether a bad id is dropped or raises 129060.
		/// </summary>
		protected internal void PaperDocsListContinue(string Cursor, TElStringList ObjectIDs, ref string NewCursor, ref bool HasMore)
		{
			TElDropboxDataStorage self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(PaperDocsListContinue), "Cursor: " + Cursor);
			}
			TElJsonObject aJSONPayload = new TElJsonObject();
			try
			{
				TElJsonObject aCursor;
				TElJsonEntity aJSONResult;
				TElJsonArray docIDs;
				string newCursor;
				bool more;
				int I;
				int stop;
				// The cursor is the only field sent. Filter, sort order and limit are not sent
				// again.
				aJSONPayload.SetStringValue("cursor", Cursor);
				aJSONResult = self.PerformPost("https://api.dropboxapi.com/2/paper/docs/list/continue", aJSONPayload, "application/json", 200, false);
				try
				{
					if (!(aJSONResult is TElJsonObject))
					{
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					}
					docIDs = (aJSONResult as TElJsonObject).GetArray("doc_ids");
					aCursor = (aJSONResult as TElJsonObject).GetObject("cursor");
					newCursor = aCursor.GetStringValue("value");
					more = (aJSONResult as TElJsonObject).GetBooleanValue("has_more");
					stop = (docIDs.Length - 1);
					I = (int)0;
					if (I <= stop)
					{
						stop++;
						do
						{
							if (docIDs[I] is TElJsonValue)
							{
								try
								{
									ObjectIDs.Add((docIDs[I] as TElJsonValue).AsString);
								}
								catch (Exception E)
								{
									if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
									{
										SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(PaperDocsListContinue), E);
									}
									if (!self.LiberalMode)
									{
										throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
									}
								}
							}
							I++;
						}
						while (I != stop);
					}
					// The next cursor goes to NewCursor, and the Cursor argument is left
					// unchanged, so the caller passes NewCursor into the next call.
					NewCursor = newCursor;
					HasMore = more;
				}
				finally
				{
					object obj = aJSONResult;
					SBUtils.__Global.FreeAndNil(ref obj);
				}
			}
			finally
			{
				object obj = aJSONPayload;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				if (ObjectIDs != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(PaperDocsListContinue), "ObjectIDs:");
					int I;
					int stop;
					stop = ObjectIDs.Count - 1;
					I = (int)0;
					if (I <= stop)
					{
						stop++;
						do
						{
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(PaperDocsListContinue), ObjectIDs[I]);
							I++;
						}
						while (I != stop);
					}
				}
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(PaperDocsListContinue), "NewCursor: " + NewCursor);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(PaperDocsListContinue), "HasMore: " + SBUtils.__Global.SBBoolToStr(HasMore));
			}
		}


		/// <summary>
		/// Shares a file with a list of users. Identifier must start with "id:", otherwise error
		/// 129030 is raised before any request is built. Each user becomes a member object, and the
		/// reply is freed without being read.
		/// </summary>
		protected internal void SharingAddFileMember(string Identifier, TElStringList Users, string InvitationMessage, bool IsComment, bool Quiet, TSBDropboxObjectAccessLevel AccessLevel)
		{
			TElDropboxDataStorage self = this;
			int I;
			int stop;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(SharingAddFileMember), "Identifier: " + Identifier);
				if (Users != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(SharingAddFileMember), "Users:");
					stop = Users.Count - 1;
					I = (int)0;
					if (I <= stop)
					{
						stop++;
						do
						{
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(SharingAddFileMember), Users[I]);
							I++;
						}
						while (I != stop);
					}
				}
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(SharingAddFileMember), "InvitationMessage: " + InvitationMessage);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(SharingAddFileMember), "IsComment: " + SBUtils.__Global.SBBoolToStr(IsComment));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(SharingAddFileMember), "Quiet: " + SBUtils.__Global.SBBoolToStr(Quiet));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(SharingAddFileMember), "AccessLevel: " + SBStrUtils.__Global.IntToStr((int)AccessLevel));
			}
			TElJsonObject aJSONPayload, aJSONMember;
			TElJsonArray aJSONMembers;
			TElJsonEntity aJSONResult;
			aJSONPayload = new TElJsonObject();
			try
			{
				// The prefix check is case-sensitive only as far as StringStartsWith is. Paths are
				// rejected here, so only ids reach the request.
				if (!(SBStrUtils.__Global.StringStartsWith(Identifier, "id:")))
				{
					throw new EElDropboxDataStorageError(129030, "File ID expected");
				}
				aJSONPayload.SetStringValue("file", Identifier);
				aJSONMembers = new TElJsonArray();
				try
				{
					// An empty Users list leaves the loop skipped, so an empty members array is
					// sent.
					stop = Users.Count - 1;
					I = (int)0;
					if (I <= stop)
					{
						stop++;
						do
						{
							aJSONMember = new TElJsonObject();
							if ((SBStrUtils.__Global.StringStartsWith(Users[I], "dbid:")) || (SBStrUtils.__Global.StringIndexOf(Users[I], '@') < 0))
							{
								aJSONMember.SetStringValue(".tag", "dropbox_id");
								aJSONMember.SetStringValue("dropbox_id", Users[I]);
							}
							else
							{
								aJSONMember.SetStringValue(".tag", "email");
								aJSONMember.SetStringValue("email", Users[I]);
							}
							aJSONMembers.Append(aJSONMember);
							I++;
						}
						while (I != stop);
					}
					aJSONPayload.SetArray("members", aJSONMembers);
				}
				finally
				{
					// The local array is freed on every path, including when building a member
					// throws before SetArray runs.
					object obj = aJSONMembers;
					SBUtils.__Global.FreeAndNil(ref obj);
				}
				// custom_message is added only when the text is non-empty, so null and "" both
				// leave the field out.
				if ((InvitationMessage != null ? InvitationMessage.Length : 0) > 0)
				{
					aJSONPayload.SetStringValue("custom_message", InvitationMessage);
				}
				// quiet, access_level and add_message_as_comment are always sent, whatever their
				// values.
				aJSONPayload.SetBooleanValue("quiet", Quiet);
				aJSONPayload.SetStringValue("access_level", __Global.ObjectAccessLevelToStr(AccessLevel));
				aJSONPayload.SetBooleanValue("add_message_as_comment", IsComment);
				aJSONResult = self.PerformPost("https://api.dropboxapi.com/2/sharing/add_file_member", aJSONPayload, "application/json", 200, false);
				// The reply is not inspected; the call succeeds on whatever PerformPost accepts
				// for status 200.
				try
				{
				}
				finally
				{
					object obj = aJSONResult;
					SBUtils.__Global.FreeAndNil(ref obj);
				}
			}
			finally
			{
				object obj = aJSONPayload;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
		}


		/// <summary>
		/// Removes one member from a file. Unlike the add and update methods, Identifier is sent
		/// without an "id:" prefix check. The user is classified with the same dbid/'@' rule, and a
		/// reply that is not a JSON object raises 129060. The reply's fields are not read.
		/// </summary>
		protected internal void SharingRemoveFileMember2(string Identifier, string User)
		{
			TElDropboxDataStorage self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(SharingRemoveFileMember2), "Identifier: " + Identifier);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(SharingRemoveFileMember2), "User: " + User);
			}
			TElJsonObject aJSONPayload, aJSONUser;
			TElJsonEntity aJSONResult;
			aJSONPayload = new TElJsonObject();
			try
			{
				aJSONPayload.SetStringValue("file", Identifier);
				aJSONUser = new TElJsonObject();
				try
				{
					if ((SBStrUtils.__Global.StringStartsWith(User, "dbid:")) || (SBStrUtils.__Global.StringIndexOf(User, '@') < 0))
					{
						aJSONUser.SetStringValue(".tag", "dropbox_id");
						aJSONUser.SetStringValue("dropbox_id", User);
					}
					else
					{
						aJSONUser.SetStringValue(".tag", "email");
						aJSONUser.SetStringValue("email", User);
					}
					// The member object is attached before the finally block frees the local; an
					// error while building it still frees it.
					aJSONPayload.SetObject("member", aJSONUser);
				}
				finally
				{
					object obj = aJSONUser;
					SBUtils.__Global.FreeAndNil(ref obj);
				}
				aJSONResult = self.PerformPost("https://api.dropboxapi.com/2/sharing/remove_file_member_2", aJSONPayload, "application/json", 200, false);
				try
				{
					// Only the reply's shape is checked; none of its fields are read.
					if (!(aJSONResult is TElJsonObject))
					{
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					}
				}
				finally
				{
					object obj = aJSONResult;
					SBUtils.__Global.FreeAndNil(ref obj);
				}
			}
			finally
			{
				object obj = aJSONPayload;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
		}


		/// <summary>
		/// Posts only the file identifier, with true as the last PerformPost argument, unlike the
		/// other requests in this class. The reply is freed without being examined.
		/// </summary>
		protected internal void SharingUnshareFile(string Identifier)
		{
			TElDropboxDataStorage self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(SharingUnshareFile), "Identifier: " + Identifier);
			}
			TElJsonObject aJSONPayload = new TElJsonObject();
			try
			{
				TElJsonEntity aJSONResult;
				aJSONPayload.SetStringValue("file", Identifier);
				aJSONResult = self.PerformPost("https://api.dropboxapi.com/2/sharing/unshare_file", aJSONPayload, "application/json", 200, true);
				try
				{
				}
				finally
				{
					object obj = aJSONResult;
					SBUtils.__Global.FreeAndNil(ref obj);
				}
			}
			finally
			{
				object obj = aJSONPayload;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
		}


		/// <summary>
		/// Changes one member's access level on a file. Identifier must start with "id:", otherwise
		/// 129030 is raised before any request. The user is classified as a Dropbox id or an email
		/// by the same rule as SharingAddFileMember. The request passes true as the last
		/// PerformPost argument, and the reply is not read.
		/// </summary>
		protected internal void SharingUpdateFileMember(string Identifier, string User, TSBDropboxObjectAccessLevel AccessLevel)
		{
			TElDropboxDataStorage self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(SharingUpdateFileMember), "Identifier: " + Identifier);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(SharingUpdateFileMember), "User: " + User);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", nameof(TElDropboxDataStorage), nameof(SharingUpdateFileMember), "AccessLevel: " + SBStrUtils.__Global.IntToStr((int)AccessLevel));
			}
			TElJsonObject aJSONPayload, aJSONMember;
			TElJsonEntity aJSONResult;
			aJSONPayload = new TElJsonObject();
			try
			{
				if (!(SBStrUtils.__Global.StringStartsWith(Identifier, "id:")))
				{
					throw new EElDropboxDataStorageError(129030, "File ID expected");
				}
				aJSONPayload.SetStringValue("file", Identifier);
				aJSONMember = new TElJsonObject();
				try
				{
					if ((SBStrUtils.__Global.StringStartsWith(User, "dbid:")) || (SBStrUtils.__Global.StringIndexOf(User, '@') < 0))
					{
						aJSONMember.SetStringValue(".tag", "dropbox_id");
						aJSONMember.SetStringValue("dropbox_id", User);
					}
					else
					{
						aJSONMember.SetStringValue(".tag", "email");
						aJSONMember.SetStringValue("email", User);
					}
					aJSONPayload.SetObject("member", aJSONMember);
				}
				finally
				{
					object obj = aJSONMember;
					SBUtils.__Global.FreeAndNil(ref obj);
				}
				// access_level is added after the member object, and the order of fields in the
				// payload has no effect on how the payload is built.
				aJSONPayload.SetStringValue("access_level", __Global.ObjectAccessLevelToStr(AccessLevel));
				aJSONResult = self.PerformPost("https://api.dropboxapi.com/2/sharing/update_file_member", aJSONPayload, "application/json", 200, true);
				try
				{
				}
				finally
				{
					object obj = aJSONResult;
					SBUtils.__Global.FreeAndNil(ref obj);
				}
			}
			finally
			{
				object obj = aJSONPayload;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
		}
	}
}
