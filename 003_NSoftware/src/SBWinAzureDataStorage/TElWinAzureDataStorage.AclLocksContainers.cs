/*
 * Implements the blob copy, lease, container and container access-list operations of an Azure
 * storage client. Each public overload either fills in default arguments and forwards to a fuller
 * overload, or builds one REST request itself. Those request builders follow one sequence: collect
 * query parameters and custom headers in temporary string lists, call PrepareHTTPRequest, send
 * through the shared FHTTPClient to GetHTTPPrefix plus GetResourceURL, call FinalizeHTTPRequest in
 * a finally block, then compare the status code with the one the operation expects. Results are
 * read afterwards from shared state: the lease ID from FHTTPClient response headers, the access
 * level from FAzHeaders and policy XML from FOutputStream. Temporary lists, streams and parameter
 * objects are freed in finally blocks, so they are released on failure too.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SBWinAzureDataStorage
{
	public partial class TElWinAzureDataStorage : SBDataStorage.TElCustomDataStorage
	{
		/// <summary>
		/// Copies a blob between containers with no access conditions and no extra request headers,
		/// returning the object produced by the copy path.
		/// </summary>
		public SBDataStorage.TElCustomDataStorageObject CopyObject(String SourceContainerName, String SourceName, String SharedAccessSignature, String DestContainerName, String DestName, String DestSharedAccessSignature, bool PreserveMetadata, SBStringList.TElStringList Metadata)
		{
			{
				TElWinAzureDataStorage __self = this;
				TElWinAzureObjectCopyParams aObjParams;
				SBDataStorage.TElCustomDataStorageObject Result;
				object FreeAndNil_tmp;
				SBDataStorage.TElCustomDataStorageSecurityHandler temp_Handler;
				// Both source and destination conditions are msoaNone, with DateTime.Now and an
				// empty ETag filling the matching timestamp and ETag arguments, and Headers passed
				// as null.
				aObjParams = new TElWinAzureObjectCopyParams(DestContainerName, DestName, DestSharedAccessSignature, SourceContainerName, SourceName, SharedAccessSignature, TSBWinAzureObjectAccessCondition.msoaNone,
					DateTime.Now, "", TSBWinAzureObjectAccessCondition.msoaNone, DateTime.Now, "", null, Metadata);
				try
				{
					// PreserveMetadata selects the raw copy path, called with an empty array and
					// true. Otherwise the general DSCopyObject path runs and may hand back a
					// security handler through its ref argument.
					if (PreserveMetadata)
					{
						Result = DSRawCopyObject(null, aObjParams, SBUtils.__Global.EmptyArray(), true, null);
					}
					else
					{
						temp_Handler = null;
						Result = __self.DSCopyObject(null, aObjParams, ref temp_Handler, null);
						// A handler returned by DSCopyObject is owned by this method and freed
						// before returning, so the caller never receives it.
						if (temp_Handler != null)
						{
							FreeAndNil_tmp = temp_Handler;
							SBUtils.__Global.FreeAndNil(ref FreeAndNil_tmp);
							temp_Handler = (SBDataStorage.TElCustomDataStorageSecurityHandler)(FreeAndNil_tmp);
						}
					}
				}
				finally
				{
					// The parameter object is freed whether the copy succeeded or threw, so any
					// exception from either copy path still leaves it released.
					FreeAndNil_tmp = aObjParams;
					SBUtils.__Global.FreeAndNil(ref FreeAndNil_tmp);
					aObjParams = (TElWinAzureObjectCopyParams)(FreeAndNil_tmp);
				}
				return Result;
			}
		}

		/// <summary>
		/// Same flow as the simpler overload, but the caller supplies the source and destination
		/// access conditions, their timestamps and ETags, and extra request headers, all stored in
		/// the parameter object.
		/// </summary>
		public SBDataStorage.TElCustomDataStorageObject CopyObject(string SourceContainerName, string SourceName, string SharedAccessSignature, string DestContainerName, string DestName, string DestSharedAccessSignature, TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, string ETag, TSBWinAzureObjectAccessCondition DestCondition, DateTime DestDateTime, string DestETag, bool PreserveMetadata, SBStringList.TElStringList Metadata, SBStringList.TElStringList Headers)
		{
			{
				TElWinAzureDataStorage __self = this;
				TElWinAzureObjectCopyParams aObjParams;
				SBDataStorage.TElCustomDataStorageObject Result;
				object FreeAndNil_tmp;
				SBDataStorage.TElCustomDataStorageSecurityHandler temp_Handler;
				aObjParams = new TElWinAzureObjectCopyParams(DestContainerName, DestName, DestSharedAccessSignature, SourceContainerName, SourceName, SharedAccessSignature, Condition, DateTime, ETag,
					DestCondition, DestDateTime, DestETag, Headers, Metadata);
				try
				{
					if (PreserveMetadata)
					{
						Result = DSRawCopyObject(null, aObjParams, SBUtils.__Global.EmptyArray(), true, null);
					}
					else
					{
						temp_Handler = null;
						Result = __self.DSCopyObject(null, aObjParams, ref temp_Handler, null);
						if (temp_Handler != null)
						{
							FreeAndNil_tmp = temp_Handler;
							SBUtils.__Global.FreeAndNil(ref FreeAndNil_tmp);
							temp_Handler = (SBDataStorage.TElCustomDataStorageSecurityHandler)(FreeAndNil_tmp);
						}
					}
				}
				finally
				{
					FreeAndNil_tmp = aObjParams;
					SBUtils.__Global.FreeAndNil(ref FreeAndNil_tmp);
					aObjParams = (TElWinAzureObjectCopyParams)(FreeAndNil_tmp);
				}
				return Result;
			}
		}

		/// <summary>
		/// Extends the previous overload with LeaseID and Wait, which are passed to the parameter
		/// object after Metadata. PreserveMetadata branching and handler cleanup work exactly as in
		/// the other overloads.
		/// </summary>
		public SBDataStorage.TElCustomDataStorageObject CopyObject(String SourceContainerName, String SourceName, String SharedAccessSignature, String DestContainerName, String DestName, String DestSharedAccessSignature, TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, String ETag, TSBWinAzureObjectAccessCondition DestCondition, DateTime DestDateTime, String DestETag, bool PreserveMetadata, SBStringList.TElStringList Metadata, SBStringList.TElStringList Headers, string LeaseID, bool Wait)
		{
			{
				TElWinAzureDataStorage __self = this;
				TElWinAzureObjectCopyParams aObjParams;
				SBDataStorage.TElCustomDataStorageObject Result;
				object FreeAndNil_tmp;
				SBDataStorage.TElCustomDataStorageSecurityHandler temp_Handler;
				aObjParams = new TElWinAzureObjectCopyParams(DestContainerName, DestName, DestSharedAccessSignature, SourceContainerName, SourceName, SharedAccessSignature, Condition, DateTime, ETag,
					DestCondition, DestDateTime, DestETag, Headers, Metadata, LeaseID, Wait);
				try
				{
					if (PreserveMetadata)
					{
						Result = DSRawCopyObject(null, aObjParams, SBUtils.__Global.EmptyArray(), true, null);
					}
					else
					{
						temp_Handler = null;
						Result = __self.DSCopyObject(null, aObjParams, ref temp_Handler, null);
						if (temp_Handler != null)
						{
							FreeAndNil_tmp = temp_Handler;
							SBUtils.__Global.FreeAndNil(ref FreeAndNil_tmp);
							temp_Handler = (SBDataStorage.TElCustomDataStorageSecurityHandler)(FreeAndNil_tmp);
						}
					}
				}
				finally
				{
					FreeAndNil_tmp = aObjParams;
					SBUtils.__Global.FreeAndNil(ref FreeAndNil_tmp);
					aObjParams = (TElWinAzureObjectCopyParams)(FreeAndNil_tmp);
				}
				return Result;
			}
		}

		public String GetObjectACL(string ContainerName, string Name)
		{
			TElWinAzureDataStorage __self = this;
			string Result = __self.GetObjectACL(ContainerName, Name, null);
			return Result;
		}

		public String GetObjectACL(TElWinAzureDataStorageObject Obj)
		{
			TElWinAzureDataStorage __self = this;
			string Result = __self.GetObjectACL(Obj.ContainerName, Obj.Name, null);
			return Result;
		}

		public string GetObjectACL(string ContainerName, string Name, SBStringList.TElStringList Headers)
		{
			throw new EElWinAzureDataStorageError(129033, "Not implemented");
		}

		public void SetObjectACL(string ContainerName, string Name, string ACL)
		{
			TElWinAzureDataStorage __self = this;
			__self.SetObjectACL(ContainerName, Name, ACL, null);
		}

		public void SetObjectACL(TElWinAzureDataStorageObject Obj, string ACL)
		{
			TElWinAzureDataStorage __self = this;
			__self.SetObjectACL(Obj.ContainerName, Obj.Name, ACL, null);
		}

		public void SetObjectACL(string ContainerName, string Name, string ACL, SBStringList.TElStringList Headers)
		{
			throw new EElWinAzureDataStorageError(129033, "Not implemented");
		}

		public String GetLocalETag(System.IO.Stream Stream)
		{
			throw new EElWinAzureDataStorageError(129033, "Not implemented");
		}

		public String GetLocalETag(string Filename)
		{
			throw new EElWinAzureDataStorageError(129033, "Not implemented");
		}

		public String GetRemoteETag(string ContainerName, string Name)
		{
			throw new EElWinAzureDataStorageError(129033, "Not implemented");
		}

		public String GetRemoteETag(TElWinAzureDataStorageObject Obj)
		{
			TElWinAzureDataStorage __self = this;
			string Result = __self.GetRemoteETag(Obj.ContainerName, Obj.Name, null);
			return Result;
		}

		public string GetRemoteETag(string ContainerName, string Name, SBStringList.TElStringList Headers)
		{
			throw new EElWinAzureDataStorageError(129033, "Not implemented");
		}

		public long GetObjectAllocatedSize(string ContainerName, string Name)
		{
			throw new EElWinAzureDataStorageError(129033, "Not implemented");
		}

		public void SetObjectAllocatedSize(string ContainerName, string Name, long Value)
		{
			throw new EElWinAzureDataStorageError(129033, "Not implemented");
		}

		/// <summary>
		/// Acquires a lease on a blob for Seconds seconds and returns the lease ID taken from the
		/// response. RenewObjectLock and UnlockObject need that ID later.
		/// </summary>
		public String LockObject(string ContainerName, string Name, int Seconds, string SharedAccessSignature)
		{
			TElWinAzureDataStorage __self = this;
			// The request is bracketed by DSStartOperation and DSFinishOperation with dsoLock, and
			// the finish call comes after both lists are freed.
			__self.DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoLock);
			SBStringList.TElStringList CustomHeaders = new SBStringList.TElStringList();
			SBStringList.TElStringList AdditionalParams = new SBStringList.TElStringList();
			String holder_base;
			int holder_base2;
			String Result;
			object FreeAndNil_tmp;
			object FreeAndNil_tmp2;
			try
			{
				// AdditionalParams is passed both to PrepareHTTPRequest and to GetResourceURL, so
				// the same comp=lease entry shapes the prepared request and the URL query.
				AdditionalParams.Add("comp=lease");
				CustomHeaders.Add("x-ms-lease-action: acquire");
				// Seconds is sent as decimal text, e.g. 60 becomes "x-ms-lease-duration: 60". No
				// range check is made here, so any value the service rejects surfaces as an HTTP
				// error below.
				CustomHeaders.Add("x-ms-lease-duration: " + SBStrUtils.__Global.IntToStr(Seconds));

				// The body is empty with length zero. The shared access signature is passed here
				// and again to GetResourceURL, so both calls must agree on it.
				__self.PrepareHTTPRequest("PUT", FAccountName, ContainerName, Name, AdditionalParams, "", "", 0, CustomHeaders, SharedAccessSignature, "2012-02-12", null);
				holder_base = __self.GetHTTPPrefix();
				try
				{
					holder_base2 = FHTTPClient.Put(holder_base + __self.GetResourceURL(true, FAccountName, ContainerName, Name, AdditionalParams, SharedAccessSignature, false), "");
				}
				finally
				{
					// FinalizeHTTPRequest runs even when Put throws, and it runs before the status
					// code is inspected.
					__self.FinalizeHTTPRequest();
				}
				// Both 201 and 200 count as success. Any other code, e.g. 409, raises error 129029
				// carrying the code and the server reason phrase.
				if ((holder_base2 != 201) && (holder_base2 != 200))
				{
					throw new EElWinAzureDataStorageError(129029, holder_base2, "HTTP request failed with code {0}, message is {1}", holder_base2, FHTTPClient.ServerReasonPhrase);
				}
				// The lease ID is read from the response headers still held by the shared
				// FHTTPClient. It must be read before any other request is sent on that client.
				Result = FHTTPClient.GetHeaderByName(FHTTPClient.ResponseHeaders, "x-ms-lease-id");
			}
			finally
			{
				FreeAndNil_tmp = AdditionalParams;
				SBUtils.__Global.FreeAndNil(ref FreeAndNil_tmp);
				AdditionalParams = (SBStringList.TElStringList)(FreeAndNil_tmp);
				FreeAndNil_tmp2 = CustomHeaders;
				SBUtils.__Global.FreeAndNil(ref FreeAndNil_tmp2);
				CustomHeaders = (SBStringList.TElStringList)(FreeAndNil_tmp2);
			}
			__self.DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoLock);
			return Result;
		}

		/// <summary>
		/// Renews an existing lease named by LeaseID, sending a new duration along with it. Unlike
		/// LockObject it returns nothing.
		/// </summary>
		public void RenewObjectLock(string ContainerName, string Name, int Seconds, string SharedAccessSignature, string LeaseID)
		{
			TElWinAzureDataStorage __self = this;
			__self.DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoLock);
			SBStringList.TElStringList CustomHeaders = new SBStringList.TElStringList();
			SBStringList.TElStringList AdditionalParams = new SBStringList.TElStringList();
			string holder_base;
			int holder_base2;
			object temp_Obj4;
			object temp_Obj5;
			try
			{
				AdditionalParams.Add("comp=lease");
				CustomHeaders.Add("x-ms-lease-action: renew");
				CustomHeaders.Add("x-ms-lease-duration: " + SBStrUtils.__Global.IntToStr(Seconds));
				// LeaseID is appended verbatim. A null or empty ID still yields the header, ending
				// right after the colon and space.
				CustomHeaders.Add("x-ms-lease-id: " + LeaseID);


				__self.PrepareHTTPRequest("PUT", FAccountName, ContainerName, Name, AdditionalParams, "", "", 0, CustomHeaders, SharedAccessSignature, "2012-02-12", null);
				holder_base = __self.GetHTTPPrefix();
				try
				{
					holder_base2 = FHTTPClient.Put(holder_base + __self.GetResourceURL(true, FAccountName, ContainerName, Name, AdditionalParams, SharedAccessSignature, false), "");
				}
				finally
				{
					__self.FinalizeHTTPRequest();
				}
				// Accepts 201 as well as 200, the same as LockObject.
				if ((holder_base2 != 201) && (holder_base2 != 200))
				{
					throw new EElWinAzureDataStorageError(129029, holder_base2, "HTTP request failed with code {0}, message is {1}", holder_base2, FHTTPClient.ServerReasonPhrase);
				}
			}
			finally
			{
				temp_Obj4 = AdditionalParams;
				SBUtils.__Global.FreeAndNil(ref temp_Obj4);
				AdditionalParams = (SBStringList.TElStringList)(temp_Obj4);
				temp_Obj5 = CustomHeaders;
				SBUtils.__Global.FreeAndNil(ref temp_Obj5);
				CustomHeaders = (SBStringList.TElStringList)(temp_Obj5);
			}
			__self.DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoLock);
		}

		/// <summary>
		/// Releases the lease named by LeaseID. No duration header is sent, and the operation is
		/// marked as dsoUnlock rather than dsoLock.
		/// </summary>
		public void UnlockObject(string ContainerName, string Name, string SharedAccessSignature, string LeaseID)
		{
			TElWinAzureDataStorage __self = this;
			__self.DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoUnlock);
			SBStringList.TElStringList CustomHeaders = new SBStringList.TElStringList();
			SBStringList.TElStringList AdditionalParams = new SBStringList.TElStringList();
			string holder_base;
			int holder_base2;
			object FreeAndNil_tmp;
			object FreeAndNil_tmp2;
			try
			{
				AdditionalParams.Add("comp=lease");
				CustomHeaders.Add("x-ms-lease-action: release");
				CustomHeaders.Add("x-ms-lease-id: " + LeaseID);

				__self.PrepareHTTPRequest("PUT", FAccountName, ContainerName, Name, AdditionalParams, "", "", 0, CustomHeaders, SharedAccessSignature, "2012-02-12", null);
				holder_base = __self.GetHTTPPrefix();
				try
				{
					holder_base2 = FHTTPClient.Put(holder_base + __self.GetResourceURL(true, FAccountName, ContainerName, Name, AdditionalParams, SharedAccessSignature, false), "");
				}
				finally
				{
					__self.FinalizeHTTPRequest();
				}
				// Only 200 is accepted here, unlike the acquire and renew calls, which also take
				// 201.
				if (holder_base2 != 200)
				{
					throw new EElWinAzureDataStorageError(129029, holder_base2, "HTTP request failed with code {0}, message is {1}", holder_base2, FHTTPClient.ServerReasonPhrase);
				}
			}
			finally
			{
				FreeAndNil_tmp = AdditionalParams;
				SBUtils.__Global.FreeAndNil(ref FreeAndNil_tmp);
				AdditionalParams = (SBStringList.TElStringList)(FreeAndNil_tmp);
				FreeAndNil_tmp2 = CustomHeaders;
				SBUtils.__Global.FreeAndNil(ref FreeAndNil_tmp2);
				CustomHeaders = (SBStringList.TElStringList)(FreeAndNil_tmp2);
			}
			__self.DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoUnlock);
		}

		// Container management

		public TElWinAzureDataStorageContainer AcquireContainer(String ContainerName)
		{
			TElWinAzureDataStorage __self = this;
			TElWinAzureDataStorageContainer Result;
			// Existence is checked with a real request first. The returned container object is
			// built locally, with only FName set here.
			if (__self.ContainerExists(ContainerName, (SBStringList.TElStringList)null))
			{
				Result = new TElWinAzureDataStorageContainer(this);
				Result.FName = ContainerName;
			}
			else
			{
				throw new EElWinAzureDataStorageError(129051, "Container does not exist");
			}
			return Result;
		}

		public TElWinAzureDataStorageContainer AcquireContainer(String ContainerName, String SharedAccessSignature)
		{
			TElWinAzureDataStorage __self = this;
			TElWinAzureDataStorageContainer Result;
			// With a signature, ContainerExists checks through its listing branch instead of a
			// HEAD request, so permission failures other than 404 propagate from there.
			if (__self.ContainerExists(ContainerName, SharedAccessSignature, null))
			{
				Result = new TElWinAzureDataStorageContainer(this);
				Result.FName = ContainerName;
			}
			else
			{
				throw new EElWinAzureDataStorageError(129051, "Container does not exist");
			}
			return Result;
		}

		/// <summary>
		/// FreeAndNil works on an object temporary, and the result is written back through the ref
		/// parameter. The caller's variable therefore receives whatever FreeAndNil leaves in that
		/// temporary.
		/// </summary>
		public void ReleaseContainer(ref TElWinAzureDataStorageContainer Container)
		{
			object FreeAndNil_tmp;
			FreeAndNil_tmp = Container;
			SBUtils.__Global.FreeAndNil(ref FreeAndNil_tmp);
			Container = (TElWinAzureDataStorageContainer)(FreeAndNil_tmp);
		}

		public TElWinAzureDataStorageContainer CreateContainer(String ContainerName)
		{
			TElWinAzureDataStorage __self = this;
			// Passing null headers selects the overload that sends an empty shared access
			// signature.
			TElWinAzureDataStorageContainer Result = __self.CreateContainer(ContainerName, (SBStringList.TElStringList)null);
			return Result;
		}

		public TElWinAzureDataStorageContainer CreateContainer(String ContainerName, SBStringList.TElStringList Headers)
		{
			TElWinAzureDataStorage __self = this;
			// The name is validated before the parameter list is allocated or any request is
			// prepared.
			__self.ValidateContainerName(ContainerName);
			string CHolder;
			int IHolder;
			SBStringList.TElStringList AdditionalParams = new SBStringList.TElStringList();
			TElWinAzureDataStorageContainer Result;
			object FreeAndNil_tmp;
			try
			{
				// Name is passed as empty to both the prepare and URL calls, so the PUT addresses
				// the container itself rather than a blob.
				AdditionalParams.Add("restype=container");
				__self.PrepareHTTPRequest("PUT", FAccountName, ContainerName, "", AdditionalParams, "", "", 0, Headers, "", "", null);

				CHolder = __self.GetHTTPPrefix();
				try
				{
					IHolder = FHTTPClient.Put(CHolder + __self.GetResourceURL(true, FAccountName, ContainerName, "", AdditionalParams, "", false), "");
				}
				finally
				{
					__self.FinalizeHTTPRequest();
				}
			}
			finally
			{
				FreeAndNil_tmp = AdditionalParams;
				SBUtils.__Global.FreeAndNil(ref FreeAndNil_tmp);
				AdditionalParams = (SBStringList.TElStringList)(FreeAndNil_tmp);
			}
			// The status is checked only after the list is freed. Only 201 counts as created, so a
			// response such as 409 for an existing container raises 129029.
			if (IHolder != 201)
			{
				throw new EElWinAzureDataStorageError(129029, IHolder, "HTTP request failed with code {0}, message is {1}", IHolder, FHTTPClient.ServerReasonPhrase);
			}
			Result = new TElWinAzureDataStorageContainer(this);
			Result.FName = ContainerName;
			// FLastModified is the local clock at return time, not a value taken from the server
			// response.
			Result.FLastModified = DateTime.Now;
			return Result;
		}

		public TElWinAzureDataStorageContainer CreateContainer(String ContainerName, String SharedAccessSignature)
		{
			TElWinAzureDataStorage __self = this;
			TElWinAzureDataStorageContainer Result = __self.CreateContainer(ContainerName, SharedAccessSignature, null);
			return Result;
		}

		public TElWinAzureDataStorageContainer CreateContainer(String ContainerName, String SharedAccessSignature, SBStringList.TElStringList Headers)
		{
			TElWinAzureDataStorage __self = this;
			__self.ValidateContainerName(ContainerName);
			string CHolder;
			int IHolder;
			SBStringList.TElStringList AdditionalParams = new SBStringList.TElStringList();
			TElWinAzureDataStorageContainer Result;
			object FreeAndNil_tmp;
			try
			{
				AdditionalParams.Add("restype=container");
				// The shared access signature goes both to PrepareHTTPRequest and into the URL
				// from GetResourceURL.
				__self.PrepareHTTPRequest("PUT", FAccountName, ContainerName, "", AdditionalParams, "", "", 0, Headers, SharedAccessSignature, "", null);
				CHolder = __self.GetHTTPPrefix();
				try
				{
					IHolder = FHTTPClient.Put(CHolder + __self.GetResourceURL(true, FAccountName, ContainerName, "", AdditionalParams, SharedAccessSignature, false), "");
				}
				finally
				{
					__self.FinalizeHTTPRequest();
				}
			}
			finally
			{
				FreeAndNil_tmp = AdditionalParams;
				SBUtils.__Global.FreeAndNil(ref FreeAndNil_tmp);
				AdditionalParams = (SBStringList.TElStringList)(FreeAndNil_tmp);
			}
			if (IHolder != 201)
			{
				throw new EElWinAzureDataStorageError(129029, IHolder, "HTTP request failed with code {0}, message is {1}", IHolder, FHTTPClient.ServerReasonPhrase);
			}
			Result = new TElWinAzureDataStorageContainer(this);
			Result.FName = ContainerName;
			Result.FLastModified = DateTime.Now;
			return Result;
		}

		public void DeleteContainer(String ContainerName)
		{
			TElWinAzureDataStorage __self = this;
			__self.DeleteContainer(ContainerName, (SBStringList.TElStringList)null);
		}

		/// <summary>
		/// The container object is released only after the delete returns. If the delete throws,
		/// the caller's object is left as it was.
		/// </summary>
		public void DeleteContainer(ref TElWinAzureDataStorageContainer Container)
		{
			TElWinAzureDataStorage __self = this;
			__self.DeleteContainer(Container.Name, (SBStringList.TElStringList)null);
			__self.ReleaseContainer(ref Container);
		}

		public void DeleteContainer(String ContainerName, SBStringList.TElStringList Headers)
		{
			TElWinAzureDataStorage __self = this;
			__self.DeleteContainer(ContainerName, "", Headers);
		}

		public void DeleteContainer(String ContainerName, String SharedAccessSignature)
		{
			TElWinAzureDataStorage __self = this;
			__self.DeleteContainer(ContainerName, SharedAccessSignature, null);
		}

		public void DeleteContainer(ref TElWinAzureDataStorageContainer Container, String SharedAccessSignature)
		{
			TElWinAzureDataStorage __self = this;
			__self.DeleteContainer(Container.Name, SharedAccessSignature, null);
			__self.ReleaseContainer(ref Container);
		}

		public void DeleteContainer(String ContainerName, String SharedAccessSignature, SBStringList.TElStringList Headers)
		{
			TElWinAzureDataStorage __self = this;
			string TmpStr;
			int IStatusCode;
			SBStringList.TElStringList AdditionalParams = new SBStringList.TElStringList();
			object FreeAndNil_tmp;
			try
			{
				AdditionalParams.Add("restype=container");
				// DELETE with restype=container and an empty blob name targets the whole
				// container.
				__self.PrepareHTTPRequest("DELETE", FAccountName, ContainerName, "", AdditionalParams, "", "", 0, Headers, SharedAccessSignature, "", null);
				TmpStr = __self.GetHTTPPrefix();
				try
				{
					IStatusCode = FHTTPClient.Delete(TmpStr + __self.GetResourceURL(true, FAccountName, ContainerName, "", AdditionalParams, SharedAccessSignature, false));
				}
				finally
				{
					__self.FinalizeHTTPRequest();
				}
			}
			finally
			{
				FreeAndNil_tmp = AdditionalParams;
				SBUtils.__Global.FreeAndNil(ref FreeAndNil_tmp);
				AdditionalParams = (SBStringList.TElStringList)(FreeAndNil_tmp);
			}
			// Only 202 counts as success. Any other code, even another 2xx such as 200 or 204,
			// raises 129029.
			if (IStatusCode != 202)
			{
				throw new EElWinAzureDataStorageError(129029, IStatusCode, "HTTP request failed with code {0}, message is {1}", IStatusCode, FHTTPClient.ServerReasonPhrase);
			}
		}

		public bool ContainerExists(String ContainerName)
		{
			TElWinAzureDataStorage __self = this;
			bool Result = __self.ContainerExists(ContainerName, (SBStringList.TElStringList)null);
			return Result;
		}

		public bool ContainerExists(TElWinAzureDataStorageContainer Obj)
		{
			TElWinAzureDataStorage __self = this;
			bool Result = __self.ContainerExists(Obj.Name, (SBStringList.TElStringList)null);
			return Result;
		}

		public bool ContainerExists(String ContainerName, SBStringList.TElStringList Headers)
		{
			TElWinAzureDataStorage __self = this;
			// Overloads without a signature pass an empty string, which sends the full overload
			// down its HEAD branch.
			bool Result = __self.ContainerExists(ContainerName, "", Headers);
			return Result;
		}

		public bool ContainerExists(String ContainerName, String SharedAccessSignature)
		{
			TElWinAzureDataStorage __self = this;
			bool Result = __self.ContainerExists(ContainerName, SharedAccessSignature, null);
			return Result;
		}

		public bool ContainerExists(TElWinAzureDataStorageContainer Obj, String SharedAccessSignature)
		{
			TElWinAzureDataStorage __self = this;
			bool Result = __self.ContainerExists(Obj.Name, SharedAccessSignature, null);
			return Result;
		}

		public bool ContainerExists(String ContainerName, String SharedAccessSignature, SBStringList.TElStringList Headers)
		{
			TElWinAzureDataStorage __self = this;
			string tmp_base;
			string TmpStr;
			int IStatusCode;
			SBStringList.TElStringList AdditionalParams;
			SBDataStorage.TElDataStorageObjectList Objects;
			object FreeAndNil_tmp;
			object FreeAndNil_tmp2;
			bool Result;
			// A null or empty signature takes the HEAD branch, e.g. both null and "" give length
			// 0. Any non-empty signature is checked by listing instead.
			tmp_base = SharedAccessSignature;
			if (((tmp_base == null) ? 0 : tmp_base.Length) == 0)
			{
				AdditionalParams = new SBStringList.TElStringList();
				try
				{
					AdditionalParams.Add("restype=container");
					__self.PrepareHTTPRequest("HEAD", FAccountName, ContainerName, "", AdditionalParams, "", "", 0, Headers, SharedAccessSignature, "", null);
					TmpStr = __self.GetHTTPPrefix();
					try
					{
						IStatusCode = FHTTPClient.Head(TmpStr + __self.GetResourceURL(true, FAccountName, ContainerName, "", AdditionalParams, SharedAccessSignature, false));
					}
					finally
					{
						__self.FinalizeHTTPRequest();
					}
				}
				finally
				{
					FreeAndNil_tmp = AdditionalParams;
					SBUtils.__Global.FreeAndNil(ref FreeAndNil_tmp);
					AdditionalParams = (SBStringList.TElStringList)(FreeAndNil_tmp);
				}
				// 200 maps to true and 404 to false. Any other code, e.g. 403, raises 129029
				// instead of returning a value.
				if (IStatusCode == 200)
				{
					Result = true;
				}
				else if (IStatusCode == 404)
				{
					Result = false;
				}
				else
				{
					throw new EElWinAzureDataStorageError(129029, IStatusCode, "HTTP request failed with code {0}, message is {1}", IStatusCode, FHTTPClient.ServerReasonPhrase);
				}
			}
			else
			{
				try
				{
					// List is called with a count of 1, and the filled list is freed unread. Only
					// whether List throws decides the result, so an empty container still counts
					// as existing.
					Objects = new SBDataStorage.TElDataStorageObjectList();
					try
					{
						__self.List(ContainerName, SharedAccessSignature, Objects, "", "", 1, null, false, false, false, null); // Случайным образом достаем один из блобов, если он есть - контейнер есть
					}
					finally
					{
						FreeAndNil_tmp2 = Objects;
						SBUtils.__Global.FreeAndNil(ref FreeAndNil_tmp2);
						Objects = (SBDataStorage.TElDataStorageObjectList)(FreeAndNil_tmp2);
					}
					Result = true;
				}
				catch (EElWinAzureDataStorageError E)
				{
					// Only an error whose ErrorCode is 404 means the container is absent. Every
					// other exception, including other EElWinAzureDataStorageError codes, is
					// rethrown unchanged.
					if (E.ErrorCode == 404)
					{
						Result = false;
					}
					else
					{
						throw;
					}
				}
			}
			return Result;
		}

		// === Containers ACL ===
		public TSBWinAzureContainerAccessLevel GetContainerACL(String ContainerName, TElWinAzureAccessPolicy Policy)
		{
			TElWinAzureDataStorage __self = this;
			TSBWinAzureContainerAccessLevel Result = __self.GetContainerACL(ContainerName, Policy, (SBStringList.TElStringList)null);
			return Result;
		}

		public TSBWinAzureContainerAccessLevel GetContainerACL(TElWinAzureDataStorageContainer Container, TElWinAzureAccessPolicy Policy)
		{
			TElWinAzureDataStorage __self = this;
			TSBWinAzureContainerAccessLevel Result = __self.GetContainerACL(Container.Name, Policy, (SBStringList.TElStringList)null);
			return Result;
		}

		public TSBWinAzureContainerAccessLevel GetContainerACL(String ContainerName, TElWinAzureAccessPolicy Policy, SBStringList.TElStringList Headers)
		{
			TElWinAzureDataStorage __self = this;
			TSBWinAzureContainerAccessLevel Result = __self.GetContainerACL(ContainerName, "", Policy, Headers);
			return Result;
		}

		public TSBWinAzureContainerAccessLevel GetContainerACL(String ContainerName, String SharedAccessSignature, TElWinAzureAccessPolicy Policy)
		{
			TElWinAzureDataStorage __self = this;
			TSBWinAzureContainerAccessLevel Result = __self.GetContainerACL(ContainerName, SharedAccessSignature, Policy, null);
			return Result;
		}

		public TSBWinAzureContainerAccessLevel GetContainerACL(TElWinAzureDataStorageContainer Container, String SharedAccessSignature, TElWinAzureAccessPolicy Policy)
		{
			TElWinAzureDataStorage __self = this;
			TSBWinAzureContainerAccessLevel Result = __self.GetContainerACL(Container.Name, SharedAccessSignature, Policy, null);
			return Result;
		}

		public TSBWinAzureContainerAccessLevel GetContainerACL(String ContainerName, String SharedAccessSignature, TElWinAzureAccessPolicy Policy, SBStringList.TElStringList Headers)
		{
			TElWinAzureDataStorage __self = this;
			string TmpStr;
			string TmpStr2;
			int I;
			SBStringList.TElStringList AdditionalParams = new SBStringList.TElStringList();
			int IStatusCode;
			TSBWinAzureContainerAccessLevel Result;
			object FreeAndNil_tmp;
			try
			{
				// restype=container plus comp=acl addresses the container's access list. The GET
				// returns the public-access level in a response header and any stored policies in
				// the body.
				AdditionalParams.Add("restype=container");
				AdditionalParams.Add("comp=acl");
				__self.PrepareHTTPRequest("GET", FAccountName, ContainerName, "", AdditionalParams, "", "", 0, Headers, SharedAccessSignature, "", null);

				TmpStr = __self.GetHTTPPrefix();
				try
				{
					IStatusCode = FHTTPClient.Get(TmpStr + __self.GetResourceURL(true, FAccountName, ContainerName, "", AdditionalParams, SharedAccessSignature, false));
				}
				finally
				{
					__self.FinalizeHTTPRequest();
				}
			}
			finally
			{
				FreeAndNil_tmp = AdditionalParams;
				SBUtils.__Global.FreeAndNil(ref FreeAndNil_tmp);
				AdditionalParams = (SBStringList.TElStringList)(FreeAndNil_tmp);
			}
			// Only 200 is accepted. Any other code raises 129029 before the headers or body are
			// looked at.
			if (IStatusCode != 200)
			{
				throw new EElWinAzureDataStorageError(129029, IStatusCode, "HTTP request failed with code {0}, message is {1}", IStatusCode, FHTTPClient.ServerReasonPhrase);
			}
			// calPrivate is the result when no public-access header is found among the response
			// headers.
			Result = TSBWinAzureContainerAccessLevel.calPrivate;

			{
				// FAzHeaders is scanned in order, and the loop stops at the first entry starting
				// with the public-access prefix, so later duplicates are ignored.
				int temp_4 = FAzHeaders.Count - 1;
				for (I = 0; I <= temp_4; I++)
				{
					if (SBStrUtils.__Global.StringStartsWith(FAzHeaders[I], "x-ms-blob-public-access: "))
					{
						TmpStr = FAzHeaders[I];
						// 25 is the length of the prefix, so "x-ms-blob-public-access: blob"
						// leaves "blob" and maps to calBlob, and "container" maps to calContainer.
						TmpStr2 = SBStrUtils.__Global.StringSubstring(TmpStr, 25); // Cut off 'x-ms-blob-public-access: '
						switch (TmpStr2)
						{
							case "container":
								Result = TSBWinAzureContainerAccessLevel.calContainer;
								break;
							case "blob":
								Result = TSBWinAzureContainerAccessLevel.calBlob;
								break;
							case "true":
								Result = TSBWinAzureContainerAccessLevel.calTrue;
								break;
							// Any other value gives calUnknown, including a case variant such as
							// "Blob" or an empty remainder, since the switch compares strings
							// exactly.
							default:
								Result = TSBWinAzureContainerAccessLevel.calUnknown;
								break;
						}
						break;
					}
				}
			}

			// The policy is loaded from the response body held in FOutputStream, rewound to the
			// start first. A null Policy or an empty body leaves the policy untouched.
			if ((Policy != null) && (FOutputStream.Length > 0))
			{
				FOutputStream.Position = 0;
				Policy.LoadFromXml(FOutputStream);
			}
			return Result;
		}

		public void SetContainerACL(String ContainerName, TSBWinAzureContainerAccessLevel AccessLevel, TElWinAzureAccessPolicy Policy)
		{
			TElWinAzureDataStorage __self = this;
			__self.SetContainerACL(ContainerName, AccessLevel, Policy, (SBStringList.TElStringList)null);
		}

		public void SetContainerACL(TElWinAzureDataStorageContainer Container, TSBWinAzureContainerAccessLevel AccessLevel, TElWinAzureAccessPolicy Policy)
		{
			TElWinAzureDataStorage __self = this;
			__self.SetContainerACL(Container.Name, AccessLevel, Policy, (SBStringList.TElStringList)null);
		}

		public void SetContainerACL(String ContainerName, TSBWinAzureContainerAccessLevel AccessLevel, TElWinAzureAccessPolicy Policy, SBStringList.TElStringList Headers)
		{
			TElWinAzureDataStorage __self = this;
			__self.SetContainerACL(ContainerName, "", AccessLevel, Policy, Headers);
		}

		public void SetContainerACL(String ContainerName, String SharedAccessSignature, TSBWinAzureContainerAccessLevel AccessLevel, TElWinAzureAccessPolicy Policy)
		{
			TElWinAzureDataStorage __self = this;
			__self.SetContainerACL(ContainerName, SharedAccessSignature, AccessLevel, Policy, null);
		}

		public void SetContainerACL(TElWinAzureDataStorageContainer Container, String SharedAccessSignature, TSBWinAzureContainerAccessLevel AccessLevel, TElWinAzureAccessPolicy Policy)
		{
			TElWinAzureDataStorage __self = this;
			__self.SetContainerACL(Container.Name, SharedAccessSignature, AccessLevel, Policy, null);
		}

		public void SetContainerACL(String ContainerName, String SharedAccessSignature, TSBWinAzureContainerAccessLevel AccessLevel, TElWinAzureAccessPolicy Policy, SBStringList.TElStringList Headers)
		{
			TElWinAzureDataStorage __self = this;
			string TmpStr;
			SBStringList.TElStringList AdditionalParams;
			int IStatusCode;
			SBStringList.TElStringList CustomHeaders;
			MemoryStream TmpXmlStream;
			object FreeAndNil_tmp;
			object FreeAndNil_tmp2;
			// calUnknown and calTrue can be returned by GetContainerACL but are refused here,
			// before any stream or list is allocated.
			if (AccessLevel == TSBWinAzureContainerAccessLevel.calUnknown
                || AccessLevel == TSBWinAzureContainerAccessLevel.calTrue)
			{
				throw new EElWinAzureDataStorageError(129082, "Invalid container access level");
			}
			TmpXmlStream = new MemoryStream();
			try
			{
				CustomHeaders = new SBStringList.TElStringList();
				try
				{
					if (Headers != null)
					{
						// The caller's headers are copied into a new list, so adding the
						// public-access header never changes the list passed in.
						CustomHeaders.Assign(Headers);
					}
					// calPrivate adds no public-access header, so the PUT carries no access level
					// and the container is left without public access.
					if (AccessLevel == TSBWinAzureContainerAccessLevel.calContainer)
					{
						CustomHeaders.Add("x-ms-blob-public-access: container");
					}
					else if (AccessLevel == TSBWinAzureContainerAccessLevel.calBlob)
					{
						CustomHeaders.Add("x-ms-blob-public-access: blob");
					}

					// With no Policy the stream stays empty and the request goes out with a
					// zero-length body. After saving, the stream is rewound so Put reads it from
					// the start.
					if (Policy != null)
					{
						Policy.SaveToXml(TmpXmlStream);
						TmpXmlStream.Position = 0;
					}
					AdditionalParams = new SBStringList.TElStringList();
					try
					{
						AdditionalParams.Add("restype=container");
						AdditionalParams.Add("comp=acl");
						// The XML stream's length is passed as the content length, so it must be
						// computed after SaveToXml has written the policy.
						__self.PrepareHTTPRequest("PUT", FAccountName, ContainerName, "", AdditionalParams, "", "", TmpXmlStream.Length, CustomHeaders, SharedAccessSignature, "", null);
						TmpStr = __self.GetHTTPPrefix();
						try
						{
							IStatusCode = FHTTPClient.Put(TmpStr + __self.GetResourceURL(true, FAccountName, ContainerName, "", AdditionalParams, SharedAccessSignature, false), TmpXmlStream, false);
						}
						finally
						{
							__self.FinalizeHTTPRequest();
						}
					}
					finally
					{
						FreeAndNil_tmp = AdditionalParams;
						SBUtils.__Global.FreeAndNil(ref FreeAndNil_tmp);
						AdditionalParams = (SBStringList.TElStringList)(FreeAndNil_tmp);
					}
				}
				finally
				{
					FreeAndNil_tmp2 = CustomHeaders;
					SBUtils.__Global.FreeAndNil(ref FreeAndNil_tmp2);
					CustomHeaders = (SBStringList.TElStringList)(FreeAndNil_tmp2);
				}
			}
			finally
			{
				// The stream is freed last, after the parameter and header lists, following the
				// nesting of the try blocks.
				FreeAndNil_tmp = TmpXmlStream;
				SBUtils.__Global.FreeAndNil(ref FreeAndNil_tmp);
				TmpXmlStream = (MemoryStream)(FreeAndNil_tmp);
			}
			// The status is checked only after every temporary is freed, and only 200 counts as
			// success.
			if (IStatusCode != 200)
			{
				throw new EElWinAzureDataStorageError(129029, IStatusCode, "HTTP request failed with code {0}, message is {1}", IStatusCode, FHTTPClient.ServerReasonPhrase);
			}
		}

		public void ListContainers(SBStringList.TElStringList Containers)
		{
			TElWinAzureDataStorage __self = this;
			__self.ListContainers(Containers, (SBStringList.TElStringList)null);
		}

		public void ListContainers(SBStringList.TElStringList Containers, SBStringList.TElStringList Headers)
		{
			TElWinAzureDataStorage __self = this;
			TElWinAzureDataStorageContainerList aCLst;
			int I;
			object FreeAndNil_tmp;
			// The caller's list is cleared before the request. If the listing throws, the list is
			// left empty rather than holding earlier names.
			Containers.Clear();
			aCLst = new TElWinAzureDataStorageContainerList();
			try
			{
				__self.ListContainers(aCLst, Headers);
				{
					int temp_5 = aCLst.Count - 1;
					for (I = 0; I <= temp_5; I++)
					{
						// Only the names are copied out; the container objects are freed together
						// with the temporary list.
						Containers.Add(aCLst[I].Name);
					}
				}
			}
			finally
			{
				FreeAndNil_tmp = aCLst;
				SBUtils.__Global.FreeAndNil(ref FreeAndNil_tmp);
				aCLst = (TElWinAzureDataStorageContainerList)(FreeAndNil_tmp);
			}
		}

		public void ListContainers(TElWinAzureDataStorageContainerList Containers)
		{
			TElWinAzureDataStorage __self = this;
			__self.ListContainers(Containers, (SBStringList.TElStringList)null);
		}

		public void ListContainers(TElWinAzureDataStorageContainerList Containers, SBStringList.TElStringList Headers)
		{
			TElWinAzureDataStorage __self = this;
			// Supplies an empty shared access signature to the signature-taking overload.
			__self.ListContainers("", Containers, Headers);
		}

		public void ListContainers(string SharedAccessSignature, SBStringList.TElStringList Containers)
		{
			TElWinAzureDataStorage __self = this;
			// Supplies null headers to the overload that takes a signature and a name list.
			__self.ListContainers(SharedAccessSignature, Containers, (SBStringList.TElStringList)null);
		}
	}
}
