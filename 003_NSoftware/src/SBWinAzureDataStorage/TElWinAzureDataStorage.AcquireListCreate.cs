namespace SBWinAzureDataStorage
{

	using TElDataStorageObjectList = SBDataStorage.TElDataStorageObjectList;

	using TElCustomDataStorageSecurityHandler = SBDataStorage.TElCustomDataStorageSecurityHandler;

	using TSBDataStorageProgressFunc = SBDataStorage.TSBDataStorageProgressFunc;

	using TSBDataStorageOperation = SBDataStorage.TSBDataStorageOperation;

	using TElCustomDataStorage = SBDataStorage.TElCustomDataStorage;

	using TSBProxyStreamReadWriteEvent = SBDataStorageUtils.TSBProxyStreamReadWriteEvent;

	using TElProxyStream = SBDataStorageUtils.TElProxyStream;

	using TElHTTPSClient = SBHTTPSClient.TElHTTPSClient;

	using TElStringList = SBStringList.TElStringList;

	public partial class TElWinAzureDataStorage : TElCustomDataStorage
	{
		protected internal void InternalListContainers(string Prefix, string SharedAccessSignature, TElWinAzureDataStorageContainerList Containers, TElStringList Headers, int MaxKeys, bool ListAll, ref string Marker)
		{
			// This alias points to the same object as this and is used for every call on the
			// instance.
			TElWinAzureDataStorage __self__ = this;
			string url;
			int resCode;
			TElStringList queryTerms;
			int newItems = 0;
			string marker;
			int maxResults;
			
			// The logging block runs only when a dumper exists and is enabled, so with logging off
			// the arguments are never formatted.
			if ((SBDumper.__Global.Dumper != null) && (!SBDumper.__Global.Dumper.Level.Equals(SBDumper.TSBDumperDetailLevel.ddlDisabled)))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self__.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalListContainers", "Prefix: " + Prefix);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self__.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalListContainers", "SharedAccessSignature: " + SharedAccessSignature);
				if (Containers != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self__.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalListContainers", "Containers:");
				    int stop = Containers.Count - 1;
				    if (stop >= 0)
				    	for (int i = 0; i <= stop; i++)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self__.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalListContainers", "Name: " + Containers[i].Name);
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self__.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalListContainers", "Address: " + Containers[i].Address);
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self__.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalListContainers", "LastModified: " + SBUtils.__Global.DateTimeToString(Containers[i].LastModified));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self__.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalListContainers", "ETag: " + Containers[i].ETag);
					}
				}
				
				if (Headers != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self__.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalListContainers", "Headers:");
				    int stop = Headers.Count - 1;
				    if (stop >= 0)
				    	for (int i = 0; i <= stop; i++)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self__.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalListContainers", Headers[i]);
					}
				}
				
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self__.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalListContainers", "MaxKeys: " + SBStrUtils.__Global.IntToStr(MaxKeys));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self__.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalListContainers", "ListAll: " + SBUtils.__Global.SBBoolToStr(ListAll));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self__.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalListContainers", "Marker: " + Marker);
			}
			
			// When listing everything, a stored Marker from the caller is ignored and the listing
			// starts from the first page. Paging from the marker happens only when a single page
			// is requested.
			if (ListAll)
			{
				marker = "";
			}
			else
			{
				marker = Marker;
			}
			
			maxResults = MaxKeys;
			// Each pass requests one page. The loop ends after one page in single-page mode, when
			// the server returns no continuation marker, or once MaxKeys items have been
			// collected.
			for (;;)
			{
				// Query terms are built fresh on every pass, because the marker term changes from
				// page to page.
				queryTerms = new TElStringList();
				try
				{
					queryTerms.Add("comp=list");
					if (!string.IsNullOrEmpty(Prefix))
					{
						queryTerms.Add("prefix=" + Prefix);
					}
					
					// An empty marker adds no marker term, so the request is for the first page.
					if (!string.IsNullOrEmpty(marker))
					{
						queryTerms.Add("marker=" + marker);
					}
					
					// A MaxKeys of zero or below sends no maxresults term and leaves the page size
					// to the server.
					if (MaxKeys > 0)
					{
						queryTerms.Add("maxresults=" + SBStrUtils.__Global.IntToStr(MaxKeys));
					}
					
					// The request must be prepared before the URL is built, and it is finalized
					// even if the GET throws, so that per-request state does not carry over into
					// the next page or call.
					__self__.PrepareHTTPRequest("GET", FAccountName, "", "", queryTerms, "", "", 0, Headers, SharedAccessSignature, "", null);
					url = __self__.GetHTTPPrefix();
					try
					{
						resCode = FHTTPClient.Get(url + __self__.GetResourceURL(true, FAccountName, "", "", queryTerms, SharedAccessSignature, false));
					}
					finally
					{
						__self__.FinalizeHTTPRequest();
					}
				}
				finally
				{
					// The query list is freed here on every path, including when the request
					// throws. queryTerms must not be used after this block.
					object queryTermsObj = queryTerms;
					SBUtils.__Global.FreeAndNil(ref queryTermsObj);
					queryTerms = (TElStringList)queryTermsObj;
				}
				
				// Any status other than 200 stops the whole listing, including in the middle of a
				// multi-page run. Containers added by earlier pages stay in the list.
				if (resCode != 200)
				{
					throw new EElWinAzureDataStorageError(129029, resCode, "HTTP request failed with code {0}, message is {1}", resCode, FHTTPClient.ServerReasonPhrase);
				}
				
				// This parses the response body from FOutputStream into Containers, replaces
				// marker with the server's continuation token, and sets newItems to the number of
				// entries added.
				__self__.ProcessContainerList(FOutputStream, Containers, ref marker, ref newItems);
				if (!ListAll)
				{
					// In single-page mode the new marker is handed back to the caller for use in
					// the next call. An empty value means the listing is complete.
					Marker = marker;
					break;
				}
				else
				{
					if (string.IsNullOrEmpty(marker))
					{
						break;
					}
					else
					{
						// The remaining budget is only tracked when a limit was given. For
						// example, with MaxKeys 100 and a first page of 60, 40 remain; after a
						// second page of 40, the budget reaches 0 and the loop stops.
						if (MaxKeys > 0)
						{
							maxResults = maxResults - newItems;
							if (maxResults <= 0)
							{
								break;
							}
						}
					}
				}
			}
			
			// This logs the value of Marker after the listing. It changes only in single-page
			// mode.
			if ((SBDumper.__Global.Dumper != null) && (!SBDumper.__Global.Dumper.Level.Equals(SBDumper.TSBDumperDetailLevel.ddlDisabled)))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self__.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalListContainers", "Marker: " + Marker);
			}
		}

		protected internal System.IO.Stream CreateProxyStream(System.IO.Stream BaseStream, long TotalBytes, bool UploadMode, TSBDataStorageProgressFunc ProgressFunc)
		{
			System.IO.Stream result = null;
			TElProxyStream proxyStream = null;
			
			// The proxy wraps the caller's stream and does not copy it, so the reads or writes
			// made through it reach the base stream directly.
			proxyStream = new TElProxyStream(BaseStream);
			// In upload mode the data leaves through reads of the source stream, so progress hooks
			// into reads. In download mode the received data is written into the target, so
			// progress hooks into writes.
			if (UploadMode)
			{
				proxyStream.OnAfterRead += new TSBProxyStreamReadWriteEvent(HandleProxyAfterRead);
			}
			else
			{
				proxyStream.OnAfterWrite += new TSBProxyStreamReadWriteEvent(HandleProxyAfterWrite);
			}
			
			result = proxyStream;
			
			// The counters live on this instance rather than on the proxy, so only one proxied
			// transfer per storage object can track progress at a time. Creating a second proxy
			// resets the counters of the first.
			FProxyProcessed = 0;
			FProxyTotal = TotalBytes;
			FProxyCurrProgressFunc = ProgressFunc;
			return result;
		}

		protected internal void HandleProxyAfterRead(object Sender, long Count)
		{
			TElWinAzureDataStorage __self__ = this;
			// Progress is reported before this chunk is added, so each callback sees the bytes
			// handed out by earlier reads, not by the current one. The first read therefore
			// reports 0, which gives the callback a chance to cancel before any of this chunk's
			// data goes further. If the two lines are swapped, the first report is no longer 0.
			__self__.ReportProgress(FProxyCurrProgressFunc, TSBDataStorageOperation.dsoWrite, FProxyTotal, FProxyProcessed);
			FProxyProcessed = FProxyProcessed + Count;
		}

		protected internal void HandleProxyAfterWrite(object Sender, long Count)
		{
			TElWinAzureDataStorage __self__ = this;
			// A total of -1 means the size was not known when the proxy was created. On the first
			// write the size is taken from the response's ContentLength, which is only available
			// once the download has started returning data.
			if (FProxyTotal == - 1)
			{
				FProxyTotal = FHTTPClient.ContentLength;
				// The zero-progress report is sent only when nothing has been counted yet. This
				// gives the callback one 0-of-total notice, with the real total, before the first
				// chunk is counted.
				if (FProxyProcessed == 0)
				{
					__self__.ReportProgress(FProxyCurrProgressFunc, TSBDataStorageOperation.dsoRead, FProxyTotal, 0);
				}
				
			}
			
			// Unlike the upload path, a download adds the chunk first and then reports. For
			// example, with chunks of 4096 and 1000 bytes the callbacks see 4096 and then 5096.
			FProxyProcessed = FProxyProcessed + Count;
			__self__.ReportProgress(FProxyCurrProgressFunc, TSBDataStorageOperation.dsoRead, FProxyTotal, FProxyProcessed);
		}

		/// <summary>
		/// A null callback means no progress is reported and the transfer can never be cancelled
		/// from here.
		/// </summary>
		protected internal void ReportProgress(TSBDataStorageProgressFunc ProgressFunc, TSBDataStorageOperation Operation, long Total, long Current)
		{
			if (ProgressFunc != null)
			{
				bool cancel = false;
				ProgressFunc(Operation, Total, Current, null, ref cancel);
				// Cancellation works by throwing from inside the stream event, which aborts the
				// read or write in progress. The exception reaches the caller of the transfer
				// method, not the callback.
				if (cancel)
				{
					throw new EElWinAzureDataStorageError(129042, "Operation interrupted by user");
				}
				
			}
			
		}

		/// <summary>
		/// Returns -1 when the stream cannot report its length, for example a non-seekable stream.
		/// Callers treat -1 as an unknown size, which the download progress path later replaces
		/// with the response's ContentLength.
		/// </summary>
		protected internal long TryGetStreamSize(System.IO.Stream Stream)
		{
			TElWinAzureDataStorage __self__ = this;
			long result = 0;
			// -1 is the "size unknown" marker, and it is also what the method returns if the
			// length lookup fails.
			result = - 1;
			
			try
			{
				result = Stream.Length;
			}
			catch (System.Exception __exception__)
			{
				var E = __exception__;
				
				// The exception is rethrown only when the shared handler asks for it. Otherwise it
				// is swallowed and the -1 preset above is returned.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, __self__.InternalObjectID))
				{
					throw;
				}
			}
			
			return result;
		}

		protected internal void SetHTTPClient(TElHTTPSClient Value)
		{
			FHTTPClient = Value;
		}

		protected override void Dispose(bool Disposing)
		{
			if (!FDisposed)
			{
				try
				{
					if (Disposing)
					{
						// Owned buffers are released only on explicit disposal. FDisposed makes a
						// second Dispose call do nothing.
						object obj = FOutputStream;
						SBUtils.__Global.FreeAndNil(ref obj);
						FOutputStream = (System.IO.MemoryStream)obj;
						obj = FAzHeaders;
						SBUtils.__Global.FreeAndNil(ref obj);
						FAzHeaders = (TElStringList)obj;
					}
					
					FDisposed = true;
				}
				finally
				{
					// The base class is disposed even if freeing the owned objects throws.
					base.Dispose(Disposing);
				}
			}
			
		}

		/// <summary>
		/// This is the default constructor for TElWinAzureDataStorage.
		/// </summary>
		/// <remarks>
		/// Use this constructor to initialize the base object.
		/// </remarks>
		public TElWinAzureDataStorage() : base()
		{
			FDevMode = false;
			// The header list and output buffer belong to this instance and are freed in Dispose.
			FAzHeaders = new TElStringList();
			FOutputStream = new System.IO.MemoryStream();
			FUseCRCCheck = false;
			// A value of -1 means no default maximum blob size is set.
			FDefaultMaxBlobSize = - 1;
			FUsePadding = true;
			FSecMetadataID = "eldosdefsecinfo";
			FContentLengthMetadataID = "eldoscontentlength";
			// The copy timeout is in milliseconds, so 30000 is 30 seconds.
			FCopyTimeout = 30000;
			FUseURLEncoding = true;
		}

		/// <summary>
		/// Acquires the existing object 
		/// </summary>
		/// <remarks>
		/// Returns instance of DataStorageObject class representing acquired object or NULL if object with specified name cannot be found 
		/// </remarks>
		/// <param name="ContainerName">
		/// Name of the container to locate object in 
		/// </param>
		/// <param name="ObjName">
		/// Object name 
		/// </param>
		/// <returns>
		/// TElWinAzureDataStorageObject 
		/// </returns>
		public TElWinAzureDataStorageObject AcquireObject(string ContainerName, string ObjName)
		{
			TElWinAzureDataStorageObject result;
			TElWinAzureDataStorage __self__ = this;
			result = __self__.AcquireObject(ContainerName, ObjName, (TElStringList)null);
			return result;
		}

		/// <summary>
		/// Acquires the existing object 
		/// </summary>
		/// <remarks>
		/// Returns instance of DataStorageObject class representing acquired object or NULL if object with specified name cannot be found 
		/// </remarks>
		/// <param name="ContainerName">
		/// Name of the container to locate object in 
		/// </param>
		/// <param name="ObjName">
		/// Object name 
		/// </param>
		/// <param name="Headers">
		/// Custom headers to be passed to the server on each request 
		/// </param>
		/// <returns>
		/// TElWinAzureDataStorageObject 
		/// </returns>
		public TElWinAzureDataStorageObject AcquireObject(string ContainerName, string ObjName, TElStringList Headers)
		{
			TElWinAzureDataStorageObject result;
			TElWinAzureBaseParams p = null;
			
			// The parameter object exists only for this call and is freed even if the lookup
			// throws. The result does not depend on it after this returns.
			p = new TElWinAzureBaseParams(ContainerName, ObjName, Headers);
			try
			{
				// The "as" cast returns null both when nothing was found and when the base class
				// returns a different object type.
				result = DSAcquireObject(p) as TElWinAzureDataStorageObject;
			}
			finally
			{
				object pObj = p;
				SBUtils.__Global.FreeAndNil(ref pObj);
				p = (TElWinAzureBaseParams)pObj;
			}
			
			return result;
		}

		/// <summary>
		/// Acquires the existing object 
		/// </summary>
		/// <remarks>
		/// Returns instance of DataStorageObject class representing acquired object or NULL if object with specified name cannot be found 
		/// </remarks>
		/// <param name="Container">
		/// Container to locate resource in 
		/// </param>
		/// <param name="ObjName">
		/// Object name 
		/// </param>
		/// <returns>
		/// TElWinAzureDataStorageObject 
		/// </returns>
		public TElWinAzureDataStorageObject AcquireObject(TElWinAzureDataStorageContainer Container, string ObjName)
		{
			TElWinAzureDataStorageObject result;
			TElWinAzureDataStorage __self__ = this;
			result = __self__.AcquireObject(Container.Name, ObjName, (TElStringList)null);
			return result;
		}

		/// <summary>
		/// Acquires the existing object 
		/// </summary>
		/// <remarks>
		/// Returns instance of DataStorageObject class representing acquired object or NULL if object with specified name cannot be found 
		/// </remarks>
		/// <param name="ContainerName">
		/// Container name to locate resource in 
		/// </param>
		/// <param name="ObjName">
		/// Object name 
		/// </param>
		/// <param name="SharedAccessSignature">
		/// SAS (if service SAS then without \'sr\' and signature terms, otherwise with them) 
		/// </param>
		/// <returns>
		/// TElWinAzureDataStorageObject 
		/// </returns>
		public TElWinAzureDataStorageObject AcquireObject(string ContainerName, string ObjName, string SharedAccessSignature)
		{
			TElWinAzureDataStorageObject result;
			TElWinAzureDataStorage __self__ = this;
			result = __self__.AcquireObject(ContainerName, ObjName, SharedAccessSignature, null);
			return result;
		}

		/// <summary>
		/// Acquires the existing object 
		/// </summary>
		/// <remarks>
		/// Returns instance of DataStorageObject class representing acquired object or NULL if object with specified name cannot be found 
		/// </remarks>
		/// <param name="Container">
		/// Container to locate resource in 
		/// </param>
		/// <param name="ObjName">
		/// Object name 
		/// </param>
		/// <param name="SharedAccessSignature">
		/// SAS (if service SAS then without \'sr\' and signature terms, otherwise with them) 
		/// </param>
		/// <returns>
		/// TElWinAzureDataStorageObject 
		/// </returns>
		public TElWinAzureDataStorageObject AcquireObject(TElWinAzureDataStorageContainer Container, string ObjName, string SharedAccessSignature)
		{
			TElWinAzureDataStorageObject result;
			TElWinAzureDataStorage __self__ = this;
			result = __self__.AcquireObject(Container.Name, ObjName, SharedAccessSignature, null);
			return result;
		}

		/// <summary>
		/// Acquires the existing object 
		/// </summary>
		/// <remarks>
		/// Returns instance of DataStorageObject class representing acquired object or NULL if object with specified name cannot be found 
		/// </remarks>
		/// <param name="ContainerName">
		/// Name of the container to locate object in 
		/// </param>
		/// <param name="ObjName">
		/// Object name 
		/// </param>
		/// <param name="SharedAccessSignature">
		/// SAS (if service SAS then without \'sr\' and signature terms, otherwise with them) 
		/// </param>
		/// <param name="Headers">
		/// Custom headers to be passed to the server on each request 
		/// </param>
		/// <returns>
		/// TElWinAzureDataStorageObject 
		/// </returns>
		public TElWinAzureDataStorageObject AcquireObject(string ContainerName, string ObjName, string SharedAccessSignature, TElStringList Headers)
		{
			TElWinAzureDataStorageObject result;
			TElWinAzureBaseParams p = null;
			
			p = new TElWinAzureBaseParams(ContainerName, ObjName, SharedAccessSignature, Headers);
			try
			{
				result = DSAcquireObject(p) as TElWinAzureDataStorageObject;
			}
			finally
			{
				object pObj = p;
				SBUtils.__Global.FreeAndNil(ref pObj);
				p = (TElWinAzureBaseParams)pObj;
			}
			
			return result;
		}

		/// <summary>
		/// Lists the existing objects 
		/// </summary>
		/// <param name="ContainerName">
		/// Name of the container to locate objects in 
		/// </param>
		/// <param name="Objects">
		/// Returns the object list being queried 
		/// </param>
		public void List(string ContainerName, TElDataStorageObjectList Objects)
		{
			TElWinAzureDataStorage __self__ = this;
			__self__.List(ContainerName, Objects, (TElStringList)null);
		}

		/// <summary>
		/// Lists the existing objects 
		/// </summary>
		/// <param name="ContainerName">
		/// Name of the container to locate objects in 
		/// </param>
		/// <param name="Objects">
		/// Returns the object list being queried 
		/// </param>
		/// <param name="Headers">
		/// Custom headers to be passed to the server on each request 
		/// </param>
		public void List(string ContainerName, TElDataStorageObjectList Objects, TElStringList Headers)
		{
			TElWinAzureObjectListParams p = null;
			
			// -1 as MaxCount means no limit is requested. Empty prefix and delimiter list every
			// object.
			p = new TElWinAzureObjectListParams(ContainerName, "", "", "", - 1, null, false, false, false, Headers);
			try
			{
				DSList(p, Objects);
			}
			finally
			{
				object pObj = p;
				SBUtils.__Global.FreeAndNil(ref pObj);
				p = (TElWinAzureObjectListParams)pObj;
			}
			
		}

		/// <summary>
		/// Lists the existing objects 
		/// </summary>
		/// <remarks>
		/// To make full listing from server continue listing until empty NamePrefix returned by server 
		/// </remarks>
		/// <param name="ContainerName">
		/// Name of the container to locate objects in 
		/// </param>
		/// <param name="Objects">
		/// Returns the object list being queried 
		/// </param>
		/// <param name="Prefix">
		/// A query char to signify return only those containers whose names begin with this value 
		/// </param>
		/// <param name="Delimiter">
		/// Sets a delimiter to restrict returned matches to the prefix up the next occurrence of the specified character delimiter 
		/// </param>
		/// <param name="MaxCount">
		/// Maximum number of returned records 
		/// </param>
		/// <param name="Prefixes">
		/// This will be filled with list of NamePrefix elements returned by server 
		/// </param>
		/// <param name="Headers">
		/// Custom headers to be passed to the server on each request 
		/// </param>
		public void List(string ContainerName, TElDataStorageObjectList Objects, string Prefix, string Delimiter, int MaxCount, TElStringList Prefixes, TElStringList Headers)
		{
			TElWinAzureDataStorage __self__ = this;
			__self__.List(ContainerName, Objects, Prefix, Delimiter, MaxCount, Prefixes, false, false, false, Headers);
		}

		/// <summary>
		/// Lists the existing objects by specified container 
		/// </summary>
		/// <remarks>
		/// To make full listing from server continue listing until empty NamePrefix returned by server 
		/// </remarks>
		/// <param name="ContainerName">
		/// Name of the container to locate objects in 
		/// </param>
		/// <param name="Objects">
		/// Returns the object list being queried 
		/// </param>
		/// <param name="Prefix">
		/// A query char to signify return only those containers whose names begin with this value 
		/// </param>
		/// <param name="Delimiter">
		/// Sets a delimiter to restrict returned matches to the prefix up the next occurrence of the specified character delimiter 
		/// </param>
		/// <param name="MaxCount">
		/// Maximum number of returned records 
		/// </param>
		/// <param name="Prefixes">
		/// This will be filled with list of NamePrefix elements returned by server 
		/// </param>
		/// <param name="IncludeSnapshots">
		/// Indicates whether or not include snapshots in list 
		/// </param>
		/// <param name="IncludeMetadata">
		/// Indicates whether or not include user-defined metadata in list 
		/// </param>
		/// <param name="IncludeUncommittedBlobs">
		/// Indicates whether or not include uncommitted blobs in list 
		/// </param>
		/// <param name="Headers">
		/// Custom headers to be passed to the server on each request 
		/// </param>
		public void List(string ContainerName, TElDataStorageObjectList Objects, string Prefix, string Delimiter, int MaxCount, TElStringList Prefixes, bool IncludeSnapshots, bool IncludeMetadata, bool IncludeUncommittedBlobs, TElStringList Headers)
		{
			TElWinAzureObjectListParams p = null;
			
			p = new TElWinAzureObjectListParams(ContainerName, "", Prefix, Delimiter, MaxCount, Prefixes, IncludeSnapshots, IncludeMetadata, IncludeUncommittedBlobs, Headers);
			try
			{
				DSList(p, Objects);
			}
			finally
			{
				object pObj = p;
				SBUtils.__Global.FreeAndNil(ref pObj);
				p = (TElWinAzureObjectListParams)pObj;
			}
			
		}

		/// <summary>
		/// Lists the existing objects 
		/// </summary>
		/// <param name="Container">
		/// Container to list 
		/// </param>
		/// <param name="Objects">
		/// Returns the object list being queried 
		/// </param>
		public void List(TElWinAzureDataStorageContainer Container, TElDataStorageObjectList Objects)
		{
			TElWinAzureDataStorage __self__ = this;
			__self__.List(Container.Name, Objects);
		}

		/// <summary>
		/// Lists the existing objects 
		/// </summary>
		/// <remarks>
		/// To make full listing from server continue listing until empty NamePrefix returned by server 
		/// </remarks>
		/// <param name="ContainerName">
		/// Container name to locate objects in 
		/// </param>
		/// <param name="SharedAccessSignature">
		/// SAS (if service SAS then without \'sr\' and signature terms, otherwise with them) 
		/// </param>
		/// <param name="Objects">
		/// Returns the object list being queried 
		/// </param>
		/// <param name="Headers">
		/// Custom headers to be passed to the server on each request 
		/// </param>
		public void List(string ContainerName, string SharedAccessSignature, TElDataStorageObjectList Objects, TElStringList Headers)
		{
			TElWinAzureDataStorage __self__ = this;
			__self__.List(ContainerName, SharedAccessSignature, Objects, "", "", - 1, null, false, false, false, Headers);
		}

		/// <summary>
		/// Lists the existing objects 
		/// </summary>
		/// <param name="ContainerName">
		/// Container name to locate objects in 
		/// </param>
		/// <param name="SharedAccessSignature">
		/// SAS (if service SAS then without \'sr\' and signature terms, otherwise with them) 
		/// </param>
		/// <param name="Objects">
		/// Returns the object list being queried 
		/// </param>
		/// <param name="Prefix">
		/// A query char to signify return only those containers whose names begin with this value 
		/// </param>
		/// <param name="Delimiter">
		/// Sets a delimiter to restrict returned matches to the prefix up the next occurrence of the specified character delimiter 
		/// </param>
		/// <param name="MaxCount">
		/// Maximum number of returned records 
		/// </param>
		/// <param name="Prefixes">
		/// This will be filled with list of NamePrefix elements returned by server 
		/// </param>
		/// <param name="Headers">
		/// Custom headers to be passed to the server on each request 
		/// </param>
		public void List(string ContainerName, string SharedAccessSignature, TElDataStorageObjectList Objects, string Prefix, string Delimiter, int MaxCount, TElStringList Prefixes, TElStringList Headers)
		{
			TElWinAzureDataStorage __self__ = this;
			__self__.List(ContainerName, SharedAccessSignature, Objects, Prefix, Delimiter, MaxCount, Prefixes, false, false, false, Headers);
		}

		/// <summary>
		/// Lists the existing objects by specified container 
		/// </summary>
		/// <remarks>
		/// To make full listing from server continue listing until empty NamePrefix returned by server 
		/// </remarks>
		/// <param name="ContainerName">
		/// Container name to locate objects in 
		/// </param>
		/// <param name="SharedAccessSignature">
		/// SAS (if service SAS then without \'sr\' and signature terms, otherwise with them) 
		/// </param>
		/// <param name="Objects">
		/// Returns the object list being queried 
		/// </param>
		/// <param name="Prefix">
		/// A query char to signify return only those containers whose names begin with this value 
		/// </param>
		/// <param name="Delimiter">
		/// Sets a delimiter to restrict returned matches to the prefix up the next occurrence of the specified character delimiter 
		/// </param>
		/// <param name="MaxCount">
		/// Maximum number of returned records 
		/// </param>
		/// <param name="Prefixes">
		/// This will be filled with list of NamePrefix elements returned by server 
		/// </param>
		/// <param name="IncludeSnapshots">
		/// Indicates whether or not include snapshots in list 
		/// </param>
		/// <param name="IncludeMetadata">
		/// Indicates whether or not include user-defined metadata in list 
		/// </param>
		/// <param name="IncludeUncommittedBlobs">
		/// Indicates whether or not include uncommitted blobs in list 
		/// </param>
		/// <param name="Headers">
		/// Custom headers to be passed to the server on each request 
		/// </param>
		public void List(string ContainerName, string SharedAccessSignature, TElDataStorageObjectList Objects, string Prefix, string Delimiter, int MaxCount, TElStringList Prefixes, bool IncludeSnapshots, bool IncludeMetadata, bool IncludeUncommittedBlobs, TElStringList Headers)
		{
			TElWinAzureObjectListParams p = null;
			
			p = new TElWinAzureObjectListParams(ContainerName, "", SharedAccessSignature, Prefix, Delimiter, MaxCount, Prefixes, IncludeSnapshots, IncludeMetadata, IncludeUncommittedBlobs, Headers);
			try
			{
				DSList(p, Objects);
			}
			finally
			{
				object pObj = p;
				SBUtils.__Global.FreeAndNil(ref pObj);
				p = (TElWinAzureObjectListParams)pObj;
			}
			
		}

		/// <summary>
		/// Lists the existing objects 
		/// </summary>
		/// <remarks>
		/// Property <see cref="SBWinAzureDataStorage.TElWinAzureDataStorage.MaxObjects">SBWinAzureDataStorage.TElWinAzureDataStorage.MaxObjects</see> value will be used to define maximum number of single request 
		/// </remarks>
		/// <param name="ContainerName">
		/// Name of the container to locate objects in 
		/// </param>
		/// <returns>
		/// string[] 
		/// </returns>
		public string[] List(string ContainerName)
		{
			string[] result = default(string[]);
			TElWinAzureDataStorage __self__ = this;
			result = __self__.List(ContainerName, (TElStringList)null);
			return result;
		}

		/// <summary>
		/// Lists the existing objects 
		/// </summary>
		/// <remarks>
		/// Property <see cref="SBWinAzureDataStorage.TElWinAzureDataStorage.MaxObjects">SBWinAzureDataStorage.TElWinAzureDataStorage.MaxObjects</see> value will be used to define maximum number of single request 
		/// </remarks>
		/// <param name="Container">
		/// Container to list 
		/// </param>
		/// <returns>
		/// string[] 
		/// </returns>
		public string[] List(TElWinAzureDataStorageContainer Container)
		{
			string[] result = default(string[]);
			TElWinAzureDataStorage __self__ = this;
			result = __self__.List(Container.Name, (TElStringList)null);
			return result;
		}

		/// <summary>
		/// Lists the existing objects 
		/// </summary>
		/// <remarks>
		/// Property <see cref="SBWinAzureDataStorage.TElWinAzureDataStorage.MaxObjects">SBWinAzureDataStorage.TElWinAzureDataStorage.MaxObjects</see> value will be used to define maximum number of single request 
		/// </remarks>
		/// <param name="ContainerName">
		/// Name of the container to locate objects in 
		/// </param>
		/// <param name="Headers">
		/// Custom headers to be passed to the server on each request 
		/// </param>
		/// <returns>
		/// string[] 
		/// </returns>
		public string[] List(string ContainerName, TElStringList Headers)
		{
			string[] result = default(string[]);
			
			// The temporary object list is freed before returning, so only the names are copied
			// out. The result holds strings, not object references.
			TElDataStorageObjectList objects = new TElDataStorageObjectList();
			try
			{
				List(ContainerName, objects, Headers);
				// An empty listing gives an array of length 0.
				SBUtils.__Global.SetLength(ref result, objects.Count);
				int stop = objects.Count - 1;
				if (stop >= 0)
					for (int i = 0; i <= stop; i++)
				{
					result[i] = objects[i].Name;
				}
			}
			finally
			{
				object objectsObj = objects;
				SBUtils.__Global.FreeAndNil(ref objectsObj);
				objects = (TElDataStorageObjectList)objectsObj;
			}
			
			return result;
		}

		/// <summary>
		/// Lists the existing objects 
		/// </summary>
		/// <param name="ContainerName">
		/// Name of the container to locate objects in 
		/// </param>
		/// <param name="Prefix">
		/// Prefix of the objects names to list 
		/// </param>
		/// <param name="MaxCount">
		/// Maximum number of returned records 
		/// </param>
		/// <returns>
		/// string[] 
		/// </returns>
		public string[] List(string ContainerName, string Prefix, int MaxCount)
		{
			string[] result = default(string[]);
			TElWinAzureDataStorage __self__ = this;
			result = __self__.List(ContainerName, Prefix, MaxCount, false, false, false, null);
			return result;
		}

		/// <summary>
		/// Lists the existing objects 
		/// </summary>
		/// <remarks>
		/// In case of versioning enabled, snapshots count as different blobs 
		/// </remarks>
		/// <param name="ContainerName">
		/// Name of the container to locate objects in 
		/// </param>
		/// <param name="Prefix">
		/// Prefix of the objects names to list 
		/// </param>
		/// <param name="MaxCount">
		/// Maximum number of returned records 
		/// </param>
		/// <param name="IncludeSnapshots">
		/// Indicates whether or not include snapshots in list 
		/// </param>
		/// <param name="IncludeMetadata">
		/// Indicates whether or not include user-defined metadata in list 
		/// </param>
		/// <param name="IncludeUncommittedBlobs">
		/// Indicates whether or not include uncommitted blobs in list 
		/// </param>
		/// <param name="Headers">
		/// Custom headers to be passed to the server on each request 
		/// </param>
		/// <returns>
		/// string[] 
		/// </returns>
		public string[] List(string ContainerName, string Prefix, int MaxCount, bool IncludeSnapshots, bool IncludeMetadata, bool IncludeUncommittedBlobs, TElStringList Headers)
		{
			string[] result = default(string[]);
			
			TElDataStorageObjectList objects = new TElDataStorageObjectList();
			try
			{
				List(ContainerName, objects, Prefix, "", MaxCount, null, IncludeSnapshots, IncludeMetadata, IncludeUncommittedBlobs, Headers);
				SBUtils.__Global.SetLength(ref result, objects.Count);
				int stop = objects.Count - 1;
				if (stop >= 0)
					for (int i = 0; i <= stop; i++)
				{
					result[i] = objects[i].Name;
				}
			}
			finally
			{
				object objectsObj = objects;
				SBUtils.__Global.FreeAndNil(ref objectsObj);
				objects = (TElDataStorageObjectList)objectsObj;
			}
			
			return result;
		}

		/// <summary>
		/// Lists the existing objects 
		/// </summary>
		/// <param name="ContainerName">
		/// Container name to locate objects in 
		/// </param>
		/// <param name="SharedAccessSignature">
		/// SAS (if service SAS then without \'sr\' and signature terms, otherwise with them) 
		/// </param>
		/// <returns>
		/// string[] 
		/// </returns>
		public string[] List(string ContainerName, string SharedAccessSignature)
		{
			string[] result = default(string[]);
			TElWinAzureDataStorage __self__ = this;
			result = __self__.List(ContainerName, SharedAccessSignature, "", - 1, false, false, false, null);
			return result;
		}

		/// <summary>
		/// Lists the existing objects 
		/// </summary>
		/// <param name="ContainerName">
		/// Container name to locate objects in 
		/// </param>
		/// <param name="SharedAccessSignature">
		/// SAS (if service SAS then without \'sr\' and signature terms, otherwise with them) 
		/// </param>
		/// <param name="Prefix">
		/// Prefix of the objects names to list 
		/// </param>
		/// <param name="MaxCount">
		/// Maximum number of returned records 
		/// </param>
		/// <param name="IncludeSnapshots">
		/// Indicates whether or not include snapshots in list 
		/// </param>
		/// <param name="IncludeMetadata">
		/// Indicates whether or not include user-defined metadata in list 
		/// </param>
		/// <param name="IncludeUncommittedBlobs">
		/// Indicates whether or not include uncommitted blobs in list 
		/// </param>
		/// <param name="Headers">
		/// Custom headers to be passed to the server on each request 
		/// </param>
		/// <returns>
		/// string[] 
		/// </returns>
		public string[] List(string ContainerName, string SharedAccessSignature, string Prefix, int MaxCount, bool IncludeSnapshots, bool IncludeMetadata, bool IncludeUncommittedBlobs, TElStringList Headers)
		{
			string[] result = default(string[]);
			
			TElDataStorageObjectList objects = new TElDataStorageObjectList();
			try
			{
				List(ContainerName, SharedAccessSignature, objects, Prefix, "", MaxCount, null, IncludeSnapshots, IncludeMetadata, IncludeUncommittedBlobs, Headers);
				SBUtils.__Global.SetLength(ref result, objects.Count);
				int stop = objects.Count - 1;
				if (stop >= 0)
					for (int i = 0; i <= stop; i++)
				{
					result[i] = objects[i].Name;
				}
			}
			finally
			{
				object objectsObj = objects;
				SBUtils.__Global.FreeAndNil(ref objectsObj);
				objects = (TElDataStorageObjectList)objectsObj;
			}
			
			return result;
		}

		/// <summary>
		/// Initializes list of objects in specified container 
		/// </summary>
		/// <remarks>
		/// Call <see cref="SBWinAzureDataStorage.TElWinAzureDataStorage.ListNext">SBWinAzureDataStorage.TElWinAzureDataStorage.ListNext</see> one or more times to obtain the list Call ListFinal to free allocated resources and to cancel list if it is not complete in case of external error 
		/// </remarks>
		/// <param name="ContainerName">
		/// Name of the container to locate objects in 
		/// </param>
		/// <returns>
		/// TElWinAzureDataStorageListState 
		/// </returns>
		public TElWinAzureDataStorageListState ListInit(string ContainerName)
		{
			TElWinAzureDataStorageListState result;
			// Empty SAS, prefix and delimiter mean that the whole container is listed with the
			// account credentials.
			result = new TElWinAzureDataStorageListState(ContainerName, "", "", "", null, false, false, false, null);
			return result;
		}

		/// <summary>
		/// Initializes list of objects in specified container 
		/// </summary>
		/// <remarks>
		/// Call <see cref="SBWinAzureDataStorage.TElWinAzureDataStorage.ListNext">SBWinAzureDataStorage.TElWinAzureDataStorage.ListNext</see> one or more times to obtain the list Call ListFinal to free allocated resources and to cancel list if it is not complete in case of external error 
		/// </remarks>
		/// <param name="ContainerName">
		/// Container name to locate objects in 
		/// </param>
		/// <param name="Prefix">
		/// A query char to signify return only those containers whose names begin with this value 
		/// </param>
		/// <param name="Delimiter">
		/// Sets a delimiter to restrict returned matches to the prefix up the next occurrence of the specified character delimiter 
		/// </param>
		/// <param name="Prefixes">
		/// This will be filled with list of NamePrefix elements returned by server 
		/// </param>
		/// <param name="Headers">
		/// Custom headers to be passed to the server on each request 
		/// </param>
		/// <returns>
		/// TElWinAzureDataStorageListState 
		/// </returns>
		public TElWinAzureDataStorageListState ListInit(string ContainerName, string Prefix, string Delimiter, TElStringList Prefixes, TElStringList Headers)
		{
			TElWinAzureDataStorageListState result;
			result = new TElWinAzureDataStorageListState(ContainerName, "", Prefix, Delimiter, Prefixes, false, false, false, Headers);
			return result;
		}

		/// <summary>
		/// Initializes list of objects in specified container 
		/// </summary>
		/// <remarks>
		/// Call <see cref="SBWinAzureDataStorage.TElWinAzureDataStorage.ListNext">SBWinAzureDataStorage.TElWinAzureDataStorage.ListNext</see> one or more times to obtain the list Call ListFinal to free allocated resources and to cancel list if it is not complete in case of external error 
		/// </remarks>
		/// <param name="ContainerName">
		/// Container name to locate objects in 
		/// </param>
		/// <param name="SharedAccessSignature">
		/// SAS (if service SAS then without \'sr\' and signature terms, otherwise with them) 
		/// </param>
		/// <param name="Prefix">
		/// A query char to signify return only those containers whose names begin with this value 
		/// </param>
		/// <param name="Delimiter">
		/// Sets a delimiter to restrict returned matches to the prefix up the next occurrence of the specified character delimiter 
		/// </param>
		/// <param name="Prefixes">
		/// This will be filled with list of NamePrefix elements returned by server 
		/// </param>
		/// <param name="IncludeSnapshots">
		/// Indicates whether or not include snapshots in list 
		/// </param>
		/// <param name="IncludeMetadata">
		/// Indicates whether or not include user-defined metadata in list 
		/// </param>
		/// <param name="IncludeUncommittedBlobs">
		/// Indicates whether or not include uncommitted blobs in list 
		/// </param>
		/// <param name="Headers">
		/// Custom headers to be passed to the server on each request 
		/// </param>
		/// <returns>
		/// TElWinAzureDataStorageListState 
		/// </returns>
		public TElWinAzureDataStorageListState ListInit(string ContainerName, string SharedAccessSignature, string Prefix, string Delimiter, TElStringList Prefixes, bool IncludeSnapshots, bool IncludeMetadata, bool IncludeUncommittedBlobs, TElStringList Headers)
		{
			TElWinAzureDataStorageListState result;
			result = new TElWinAzureDataStorageListState(ContainerName, SharedAccessSignature, Prefix, Delimiter, Prefixes, IncludeSnapshots, IncludeMetadata, IncludeUncommittedBlobs, Headers);
			return result;
		}

		/// <summary>
		/// Makes one or more query to the Windows Azure containers by specified state 
		/// </summary>
		/// <remarks>
		/// Property <see cref="SBWinAzureDataStorage.TElWinAzureDataStorage.MaxObjects">SBWinAzureDataStorage.TElWinAzureDataStorage.MaxObjects</see> value will be used to define maximum of query from single request 
		/// </remarks>
		/// <param name="State">
		/// List state 
		/// </param>
		/// <param name="Objects">
		/// List of objects to fill with results 
		/// </param>
		public void ListNext(TElWinAzureDataStorageListState State, TElDataStorageObjectList Objects)
		{
			TElWinAzureDataStorage __self__ = this;
			__self__.ListNext(State, Objects, - 1);
		}

		/// <summary>
		/// Makes one or more query to the Windows Azure containers by specified state 
		/// </summary>
		/// <remarks>
		/// MaxCount value (is updated if less then Property <see cref="SBWinAzureDataStorage.TElWinAzureDataStorage.MaxObjects">SBWinAzureDataStorage.TElWinAzureDataStorage.MaxObjects</see>) will be used to set limit to continuation marker if set to -1 it will be set to Property <see cref="SBWinAzureDataStorage.TElWinAzureDataStorage.MaxObjects">SBWinAzureDataStorage.TElWinAzureDataStorage.MaxObjects</see> value. 
		/// </remarks>
		/// <param name="State">
		/// List state 
		/// </param>
		/// <param name="Objects">
		/// List of objects to fill with results 
		/// </param>
		/// <param name="MaxCount">
		/// Maximum number of records in one response 
		/// </param>
		public void ListNext(TElWinAzureDataStorageListState State, TElDataStorageObjectList Objects, int MaxCount)
		{
			// A state whose listing has finished cannot be reused. Start a new listing with
			// ListInit.
			if (State.Completed())
			{
				throw new EElWinAzureDataStorageError(129031, "Listing has been completed by previous calls");
			}
			
			TElWinAzureObjectListParams p = null;
			
			// The last marker saved in the state makes this call resume where the previous
			// ListNext stopped.
			p = new TElWinAzureObjectListParams(State.FContainerName, "", State.FSharedAccessSignature, State.FPrefix, State.FDelimiter, MaxCount, State.FPrefixes, State.FIncludeSnapshots, State.FIncludeMetadata, State.FIncludeUncommittedBlobs, State.FHeaders, State.FLastMarker);
			try
			{
				DSList(p, Objects);
				// The marker is copied back only after DSList succeeds, so a failed call leaves
				// the state able to retry the same page.
				State.FLastMarker = p.FLastMarker;
				// Marking the state executed lets Completed tell a fresh state, whose marker is
				// also empty, apart from a finished one.
				State.FExecuted = true;
			}
			finally
			{
				object pObj = p;
				SBUtils.__Global.FreeAndNil(ref pObj);
				p = (TElWinAzureObjectListParams)pObj;
			}
			
		}

		/// <summary>
		/// Makes one or more query to the Windows Azure containers by specified state 
		/// </summary>
		/// <remarks>
		/// Property <see cref="SBWinAzureDataStorage.TElWinAzureDataStorage.MaxObjects">SBWinAzureDataStorage.TElWinAzureDataStorage.MaxObjects</see> value will be used to define maximum of query from single request 
		/// </remarks>
		/// <param name="State">
		/// List state 
		/// </param>
		/// <returns>
		/// string[] 
		/// </returns>
		public string[] ListNext(TElWinAzureDataStorageListState State)
		{
			string[] result = default(string[]);
			TElWinAzureDataStorage __self__ = this;
			result = __self__.ListNext(State, - 1);
			return result;
		}

		/// <summary>
		/// Makes one or more query to the Windows Azure containers by specified state 
		/// </summary>
		/// <remarks>
		/// MaxCount value (is updated if less then Property <see cref="SBWinAzureDataStorage.TElWinAzureDataStorage.MaxObjects">SBWinAzureDataStorage.TElWinAzureDataStorage.MaxObjects</see>) will be used to set limit to continuation marker if set to -1 it will be set to Property <see cref="SBWinAzureDataStorage.TElWinAzureDataStorage.MaxObjects">SBWinAzureDataStorage.TElWinAzureDataStorage.MaxObjects</see> value. 
		/// </remarks>
		/// <param name="State">
		/// List state 
		/// </param>
		/// <param name="MaxCount">
		/// Maximum number of records in one response 
		/// </param>
		/// <returns>
		/// string[] 
		/// </returns>
		public string[] ListNext(TElWinAzureDataStorageListState State, int MaxCount)
		{
			string[] result = default(string[]);
			
			TElDataStorageObjectList objects = new TElDataStorageObjectList();
			try
			{
				ListNext(State, objects, MaxCount);
				SBUtils.__Global.SetLength(ref result, objects.Count);
				// The loop is bounded by the result length, which SetLength just made equal to
				// objects.Count.
				int stop = (((result == null)) ? 0 : result.Length) - 1;
				if (stop >= 0)
					for (int i = 0; i <= stop; i++)
				{
					result[i] = objects[i].Name;
				}
			}
			finally
			{
				object objectsObj = objects;
				SBUtils.__Global.FreeAndNil(ref objectsObj);
				objects = (TElDataStorageObjectList)objectsObj;
			}
			
			return result;
		}

		/// <summary>
		/// Frees resources associated with s the list 
		/// </summary>
		/// <remarks>
		/// If some objects of the list was not read but are accessible through network they become unaccessible after this call because of list state was destroyed 
		/// </remarks>
		/// <param name="State">
		/// List state 
		/// </param>
		public void ListFinal(ref TElWinAzureDataStorageListState State)
		{
			// After this call the caller's reference is null, and the state must not be used for
			// further ListNext calls.
			object stateObj = State;
			SBUtils.__Global.FreeAndNil(ref stateObj);
			State = (TElWinAzureDataStorageListState)stateObj;
		}

		/// <summary>
		/// Creates a new empty blob 
		/// </summary>
		/// <param name="ContainerName">
		/// Name of the container to create blob in 
		/// </param>
		/// <param name="ObjName">
		/// Object name 
		/// </param>
		/// <returns>
		/// TElWinAzureDataStorageObject 
		/// </returns>
		public TElWinAzureDataStorageObject CreateObject(string ContainerName, string ObjName)
		{
			TElWinAzureDataStorageObject result;
			TElWinAzureDataStorage __self__ = this;
			// -1 as the initial size is passed through unchanged, together with empty content
			// properties, no metadata, no headers and no handler.
			result = __self__.CreateObject(ContainerName, ObjName, "", "", "", (TElStringList)null, (TElStringList)null, (TElCustomDataStorageSecurityHandler)null, - 1);
			return result;
		}

		/// <summary>
		/// Creates a new empty blob 
		/// </summary>
		/// <param name="Container">
		/// Container to create blob in 
		/// </param>
		/// <param name="ObjName">
		/// Object name 
		/// </param>
		/// <returns>
		/// TElWinAzureDataStorageObject 
		/// </returns>
		public TElWinAzureDataStorageObject CreateObject(TElWinAzureDataStorageContainer Container, string ObjName)
		{
			TElWinAzureDataStorageObject result;
			TElWinAzureDataStorage __self__ = this;
			result = __self__.CreateObject(Container.Name, ObjName, "", "", "", (TElStringList)null, (TElStringList)null, (TElCustomDataStorageSecurityHandler)null, - 1);
			return result;
		}

		/// <summary>
		/// Creates a new encrypted empty blob 
		/// </summary>
		/// <param name="ContainerName">
		/// Name of the container to create blob in 
		/// </param>
		/// <param name="ObjName">
		/// Object name 
		/// </param>
		/// <param name="Handler">
		/// Object data storage security handler, if not used set to NULL 
		/// </param>
		/// <returns>
		/// TElWinAzureDataStorageObject 
		/// </returns>
		public TElWinAzureDataStorageObject CreateObject(string ContainerName, string ObjName, TElCustomDataStorageSecurityHandler Handler)
		{
			TElWinAzureDataStorageObject result;
			TElWinAzureDataStorage __self__ = this;
			result = __self__.CreateObject(ContainerName, ObjName, "", "", "", (TElStringList)null, (TElStringList)null, Handler, - 1);
			return result;
		}

		/// <summary>
		/// Creates a new encrypted empty blob 
		/// </summary>
		/// <param name="Container">
		/// Container to create blob in 
		/// </param>
		/// <param name="ObjName">
		/// Object name 
		/// </param>
		/// <param name="Handler">
		/// Object data storage security handler, if not used set to NULL 
		/// </param>
		/// <returns>
		/// TElWinAzureDataStorageObject 
		/// </returns>
		public TElWinAzureDataStorageObject CreateObject(TElWinAzureDataStorageContainer Container, string ObjName, TElCustomDataStorageSecurityHandler Handler)
		{
			TElWinAzureDataStorageObject result;
			TElWinAzureDataStorage __self__ = this;
			result = __self__.CreateObject(Container.Name, ObjName, "", "", "", (TElStringList)null, (TElStringList)null, Handler, - 1);
			return result;
		}

		/// <summary>
		/// Creates a new blob with specified initial size 
		/// </summary>
		/// <remarks>
		/// It is useful for creating a huge blobs of a particular size. The InitialSize parameter sets the InitialSize  64 KB). If multiple readers access simultaneously the blob while new pages are being added the returned page ranges are inconsistent. 
		/// </remarks>
		/// <param name="ContainerName">
		/// Name of the container to save object in 
		/// </param>
		/// <param name="ObjName">
		/// Object name 
		/// </param>
		/// <param name="InitialSize">
		/// Initial size of new created blob. It must a multiple or (-1 to set maximal size) 
		/// </param>
		/// <returns>
		/// TElWinAzureDataStorageObject 
		/// </returns>
		public TElWinAzureDataStorageObject CreateObject(string ContainerName, string ObjName, long InitialSize)
		{
			TElWinAzureDataStorageObject result;
			TElWinAzureDataStorage __self__ = this;
			result = __self__.CreateObject(ContainerName, ObjName, "", "", "", (TElStringList)null, (TElStringList)null, (TElCustomDataStorageSecurityHandler)null, InitialSize);
			return result;
		}

		/// <summary>
		/// Creates a new blob with specified initial size 
		/// </summary>
		/// <remarks>
		/// It is useful for creating a huge blobs of a particular size. The initialSize parameter sets the size to be allocated for successive PutBlock operations (must be  64 KB). If multiple readers access simultaneously the blob while new pages are being added the returned page ranges are inconsistent. 
		/// </remarks>
		/// <param name="Container">
		/// Container to save object in 
		/// </param>
		/// <param name="ObjName">
		/// Object name 
		/// </param>
		/// <param name="InitialSize">
		/// Initial size of new created blob. It must a multiple of 512 or (-1 to set maximal size) 
		/// </param>
		/// <returns>
		/// TElWinAzureDataStorageObject 
		/// </returns>
		public TElWinAzureDataStorageObject CreateObject(TElWinAzureDataStorageContainer Container, string ObjName, long InitialSize)
		{
			TElWinAzureDataStorageObject result;
			TElWinAzureDataStorage __self__ = this;
			result = __self__.CreateObject(Container.Name, ObjName, "", "", "", (TElStringList)null, (TElStringList)null, (TElCustomDataStorageSecurityHandler)null, InitialSize);
			return result;
		}

		/// <summary>
		/// Creates a new encrypted blob with specified initial size 
		/// </summary>
		/// <remarks>
		/// It is useful for creating a huge blobs of a particular size. The initialSize parameter sets the size to be allocated for successive PutBlock operations (must be  64 KB). If multiple readers access simultaneously the blob while new pages are being added the returned page ranges are inconsistent. 
		/// </remarks>
		/// <param name="ContainerName">
		/// Name of the container to save object in 
		/// </param>
		/// <param name="ObjName">
		/// Object name 
		/// </param>
		/// <param name="Handler">
		/// Data storage security subsystem 
		/// </param>
		/// <param name="InitialSize">
		/// Initial size of new created blob. It must a multiple of 512 or (-1 to set maximal size) 
		/// </param>
		/// <returns>
		/// TElWinAzureDataStorageObject 
		/// </returns>
		public TElWinAzureDataStorageObject CreateObject(string ContainerName, string ObjName, TElCustomDataStorageSecurityHandler Handler, long InitialSize)
		{
			TElWinAzureDataStorageObject result;
			TElWinAzureDataStorage __self__ = this;
			result = __self__.CreateObject(ContainerName, ObjName, "", "", "", (TElStringList)null, (TElStringList)null, Handler, InitialSize);
			return result;
		}

		/// <summary>
		/// Creates a new encrypted blob with specified initial size 
		/// </summary>
		/// <remarks>
		/// It is useful for creating a huge blobs of a particular size. The InitialSize parameter sets the size to be allocated for successive PutBlock operations (must be  64 KB). If multiple readers access simultaneously the blob while new pages are being added the returned page ranges are inconsistent. 
		/// </remarks>
		/// <param name="Container">
		/// Container to save object in 
		/// </param>
		/// <param name="ObjName">
		/// Object name 
		/// </param>
		/// <param name="Handler">
		/// Data storage security subsystem 
		/// </param>
		/// <param name="InitialSize">
		/// Initial size of new created blob. It must a multiple of 512 or (-1 to set maximal size) 
		/// </param>
		/// <returns>
		/// TElWinAzureDataStorageObject 
		/// </returns>
		public TElWinAzureDataStorageObject CreateObject(TElWinAzureDataStorageContainer Container, string ObjName, TElCustomDataStorageSecurityHandler Handler, long InitialSize)
		{
			TElWinAzureDataStorageObject result;
			TElWinAzureDataStorage __self__ = this;
			result = __self__.CreateObject(Container.Name, ObjName, "", "", "", (TElStringList)null, (TElStringList)null, Handler, InitialSize);
			return result;
		}

		/// <summary>
		/// This method creates an object using the ContainerName and ObjName values and returning an TElWinAzureDataStorageObject instance ready for writing 
		/// </summary>
		/// <remarks>
		/// ContentType, ContentEncoding, ContentLanguage and Metadata values are saved within object and will be returned on subsequent query of object properties. Value if parameter Handler is specified data stream will be pased through it during write 
		/// </remarks>
		/// <param name="ContainerName">
		/// Name of the container to save object in 
		/// </param>
		/// <param name="ObjName">
		/// Object name 
		/// </param>
		/// <param name="ContentType">
		/// Stores content type of the object 
		/// </param>
		/// <param name="ContentEncoding">
		/// Stores content encoding of the object 
		/// </param>
		/// <param name="ContentLanguage">
		/// Stores content language of the object 
		/// </param>
		/// <param name="Metadata">
		/// Additional metadata for the object. Every string must has the following format: name=value 
		/// </param>
		/// <param name="Headers">
		/// Custom headers to be passed to the server on each request 
		/// </param>
		/// <param name="Handler">
		/// Data storage security subsystem 
		/// </param>
		/// <param name="InitialSize">
		/// Initial size of new created blob. It must a multiple of 512 or (-1 to set maximal size) 
		/// </param>
		/// <returns>
		/// TElWinAzureDataStorageObject 
		/// </returns>
		public TElWinAzureDataStorageObject CreateObject(string ContainerName, string ObjName, string ContentType, string ContentEncoding, string ContentLanguage, TElStringList Metadata, TElStringList Headers, TElCustomDataStorageSecurityHandler Handler, long InitialSize)
		{
			TElWinAzureDataStorage __self__ = this;
			// The existence check and the write are two separate requests, so another client can
			// create the same blob between them. The check only applies when overwriting is
			// disabled.
			if ((!FOverwrite) && __self__.ObjectExists(ContainerName, ObjName))
			{
				throw new EElWinAzureDataStorageError(129032, "Object already exists");
			}
			
			System.IO.MemoryStream inpStream = null;
			// An empty stream is written, so the blob is created with zero bytes of content.
			// InitialSize and the metadata are passed through unchanged.
			inpStream = new System.IO.MemoryStream();
			try
			{
				__self__.WriteObject(ContainerName, ObjName, inpStream, ContentType, ContentEncoding, ContentLanguage, Metadata, Headers, Handler, InitialSize);
				// The object is fetched again after writing, so the returned instance reflects
				// what the server stored. This costs one extra request.
				return __self__.AcquireObject(ContainerName, ObjName);
			}
			finally
			{
				object inpStreamObj = inpStream;
				SBUtils.__Global.FreeAndNil(ref inpStreamObj);
				inpStream = (System.IO.MemoryStream)inpStreamObj;
			}
		}

		/// <summary>
		/// This method creates an object using the ContainerName and ObjName values and returning an TElWinAzureDataStorageObject instance ready for writing 
		/// </summary>
		/// <remarks>
		/// ContentType, ContentEncoding, ContentLanguage and Metadata values are saved within object and will be returned on subsequent query of object properties Property <see cref="SBWinAzureDataStorage.TElWinAzureDataStorage.UseCRCCheck">SBWinAzureDataStorage.TElWinAzureDataStorage.UseCRCCheck</see> must be set to false, otherwise exception will be raised 
		/// </remarks>
		/// <param name="ContainerName">
		/// Container name to save object in 
		/// </param>
		/// <param name="ObjName">
		/// Object name 
		/// </param>
		/// <param name="ContentType">
		/// Stores content type of the object 
		/// </param>
		/// <param name="ContentEncoding">
		/// Stores content encoding of the object 
		/// </param>
		/// <param name="ContentLanguage">
		/// Stores content language of the object 
		/// </param>
		/// <param name="ContentMD5">
		/// Input content MD5 sum 
		/// </param>
		/// <param name="Metadata">
		/// Additional metadata for the object. Every string must has the following format: name=value 
		/// </param>
		/// <param name="Headers">
		/// Custom headers to be passed to the server on each request 
		/// </param>
		/// <param name="InitialSize">
		/// Initial size of new created blob. It must a multiple of 512 or (-1 to set maximal size) 
		/// </param>
		/// <returns>
		/// TElWinAzureDataStorageObject 
		/// </returns>
		public TElWinAzureDataStorageObject CreateObject(string ContainerName, string ObjName, string ContentType, string ContentEncoding, string ContentLanguage, string ContentMD5, TElStringList Metadata, TElStringList Headers, long InitialSize)
		{
			TElWinAzureDataStorage __self__ = this;
			if ((!FOverwrite) && __self__.ObjectExists(ContainerName, ObjName))
			{
				throw new EElWinAzureDataStorageError(129032, "Object already exists");
			}
			
			System.IO.MemoryStream inpStream = null;
			inpStream = new System.IO.MemoryStream();
			try
			{
				// This overload passes ContentMD5 and no security handler, so the content is
				// written without being passed through a handler.
				__self__.WriteObject(ContainerName, ObjName, inpStream, ContentType, ContentEncoding, ContentLanguage, ContentMD5, Metadata, Headers, InitialSize);
				return __self__.AcquireObject(ContainerName, ObjName);
			}
			finally
			{
				object inpStreamObj = inpStream;
				SBUtils.__Global.FreeAndNil(ref inpStreamObj);
				inpStream = (System.IO.MemoryStream)inpStreamObj;
			}
		}

		/// <summary>
		/// Creates an object 
		/// </summary>
		/// <remarks>
		/// This method creates an object using the ContainerName and ObjName values and returning an TElWinAzureDataStorageObject instance ready for writing 
		/// </remarks>
		/// <param name="ContainerName">
		/// Container name to save object in 
		/// </param>
		/// <param name="ObjName">
		/// Object name 
		/// </param>
		/// <param name="SharedAccessSignature">
		/// SAS (if service SAS then without \'sr\' and signature terms, otherwise with them) 
		/// </param>
		/// <returns>
		/// TElWinAzureDataStorageObject 
		/// </returns>
		public TElWinAzureDataStorageObject CreateObject(string ContainerName, string ObjName, string SharedAccessSignature)
		{
			TElWinAzureDataStorageObject result;
			TElWinAzureDataStorage __self__ = this;
			result = __self__.CreateObject(ContainerName, ObjName, "", "", "", null, null, SharedAccessSignature, null, - 1);
			return result;
		}

		/// <summary>
		/// Creates an object 
		/// </summary>
		/// <remarks>
		/// This method creates an object using the ContainerName and ObjName values and returning an TElWinAzureDataStorageObject instance ready for writing 
		/// </remarks>
		/// <param name="ContainerName">
		/// Container name to save object in 
		/// </param>
		/// <param name="ObjName">
		/// Object name 
		/// </param>
		/// <param name="SharedAccessSignature">
		/// SAS (if service SAS then without \'sr\' and signature terms, otherwise with them) 
		/// </param>
		/// <param name="Handler">
		/// Data storage security subsystem 
		/// </param>
		/// <returns>
		/// TElWinAzureDataStorageObject 
		/// </returns>
		public TElWinAzureDataStorageObject CreateObject(string ContainerName, string ObjName, string SharedAccessSignature, TElCustomDataStorageSecurityHandler Handler)
		{
			TElWinAzureDataStorageObject result;
			TElWinAzureDataStorage __self__ = this;
			result = __self__.CreateObject(ContainerName, ObjName, "", "", "", null, null, SharedAccessSignature, Handler, - 1);
			return result;
		}

		/// <summary>
		/// Creates an object 
		/// </summary>
		/// <remarks>
		/// This method creates an object using the ContainerName and ObjName values and returning an TElWinAzureDataStorageObject instance ready for writing 
		/// </remarks>
		/// <param name="ContainerName">
		/// Container name to save object in 
		/// </param>
		/// <param name="ObjName">
		/// Object name 
		/// </param>
		/// <param name="SharedAccessSignature">
		/// SAS (if service SAS then without \'sr\' and signature terms, otherwise with them) 
		/// </param>
		/// <param name="InitialSize">
		/// Initial size of new created blob. It must a multiple of 512 or (-1 to set maximal size) 
		/// </param>
		/// <returns>
		/// TElWinAzureDataStorageObject 
		/// </returns>
		public TElWinAzureDataStorageObject CreateObject(string ContainerName, string ObjName, long InitialSize, string SharedAccessSignature)
		{
			TElWinAzureDataStorageObject result;
			TElWinAzureDataStorage __self__ = this;
			result = __self__.CreateObject(ContainerName, ObjName, "", "", "", null, null, SharedAccessSignature, null, InitialSize);
			return result;
		}

		/// <summary>
		/// Creates an object 
		/// </summary>
		/// <remarks>
		/// This method creates an object using the ContainerName and ObjName values and returning an TElWinAzureDataStorageObject instance ready for writing 
		/// </remarks>
		/// <param name="ContainerName">
		/// Container name to save object in 
		/// </param>
		/// <param name="ObjName">
		/// Object name 
		/// </param>
		/// <param name="ContentType">
		/// Stores content type of the object 
		/// </param>
		/// <param name="ContentEncoding">
		/// Stores content encoding of the object 
		/// </param>
		/// <param name="ContentLanguage">
		/// Stores content language of the object 
		/// </param>
		/// <param name="Metadata">
		/// Additional metadata for the object. Every string must has the following format: name=value 
		/// </param>
		/// <param name="Headers">
		/// Custom headers to be passed to the server on each request 
		/// </param>
		/// <param name="SharedAccessSignature">
		/// SAS (if service SAS then without \'sr\' and signature terms, otherwise with them) 
		/// </param>
		/// <param name="Handler">
		/// Data storage security subsystem 
		/// </param>
		/// <param name="InitialSize">
		/// Initial size of new created blob. It must a multiple of 512 or (-1 to set maximal size) 
		/// </param>
		/// <returns>
		/// TElWinAzureDataStorageObject 
		/// </returns>
		public TElWinAzureDataStorageObject CreateObject(string ContainerName, string ObjName, string ContentType, string ContentEncoding, string ContentLanguage, TElStringList Metadata, TElStringList Headers, string SharedAccessSignature, TElCustomDataStorageSecurityHandler Handler, long InitialSize)
		{
			TElWinAzureDataStorage __self__ = this;
			// The SAS is used both for the existence check and for the write and fetch that
			// follow, so all three requests run under the same authorization.
			if ((!FOverwrite) && __self__.ObjectExists(ContainerName, ObjName, SharedAccessSignature))
			{
				throw new EElWinAzureDataStorageError(129032, "Object already exists");
			}
			
			System.IO.MemoryStream inpStream = null;
			inpStream = new System.IO.MemoryStream();
			try
			{
				__self__.WriteObject(ContainerName, ObjName, SharedAccessSignature, inpStream, ContentType, ContentEncoding, ContentLanguage, Metadata, Headers, Handler, InitialSize);
				return __self__.AcquireObject(ContainerName, ObjName, SharedAccessSignature);
			}
			finally
			{
				object inpStreamObj = inpStream;
				SBUtils.__Global.FreeAndNil(ref inpStreamObj);
				inpStream = (System.IO.MemoryStream)inpStreamObj;
			}
		}
	}
}
