/*
 * Turns the SSL server into an HTTP(S) server whose public methods act on one client connection,
 * picked by a numeric connection ID. Each per-connection method takes the shared
 * FConnectionsAccess lock, finds the client thread with GetConnection, and hands the work to that
 * thread. Queries take the lock for reading; setting response data, status or filter and sending
 * WebSocket frames take it for writing. A request filter, set per connection or for the whole
 * server, can narrow the body returned to one URL-encoded form parameter or one multipart part.
 * Files come through a disk file system adapter whose base path is the document root.
 */
using System;
using System.IO;
using SBUtils;
using SBStrUtils;
using SBStringList;
using SBEncoding;
using SBTCPServer;
using SBSSLServer;
using SBCustomFSAdapter;
using SBDiskFSAdapter;
using SBHTTPSCommon;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBEncoding.__Global;

namespace SBHTTPSServer
{
	public  class TElSimpleHTTPSServer : TElSimpleSSLServer
	{
		
		/// <summary>
		/// Settings below are plain fields with matching properties; only the constructor gives
		/// them non-default values.
		/// </summary>
		protected internal string FTempDir;	
		protected internal bool FAllowKeepAlive;	
		protected internal string FAuthRealm;	
		protected internal bool FAuthBasic;	
		protected internal bool FAuthDigest;	
		protected internal int FAuthDigestExpire;	
		protected internal bool FCloseConnectionOnUnauthorizedData;	
		protected internal bool FSendForbiddenAuto;	
		protected internal bool FUseChunkedTransfer;	
		protected internal bool FUseCompression;	
		protected internal int FCompressionLevel;	
		/// <summary>
		/// Owns the document root (its BasePath) and opens files for OpenFileStream; it is created
		/// in the constructor and freed in Destroy.
		/// </summary>
		protected internal TElDiskFileSystemAdapter FDiskFSAdapter;	
		protected internal TElHTTPSUsers FUsers;	
		protected internal bool FAllowWebSockets;	
		protected internal bool FAllowCustomRequests;	
		protected internal bool FAllowOptionsResponseWithoutAuth;	
		protected internal string FHomePage;	
		/// <summary>
		/// Server-wide filter, used by the GetRequest* methods only when the connection has no
		/// filter of its own.
		/// </summary>
		protected internal string FRequestFilter;	
		protected internal TSBSimpleHTTPSServerFileErrorEvent FOnFileError;	
		protected internal TSBSimpleHTTPSServerRequestEvent FOnRequest;	
		protected internal TSBSimpleHTTPSServerAuthAttemptEvent FOnAuthAttempt;	
		protected internal TSBSimpleHTTPSWSBinaryDataEvent FOnWebSocketBinaryData;	
		protected internal TSBSimpleHTTPSWSTextDataEvent FOnWebSocketTextData;	
		protected internal TSBSimpleHTTPSWSPongEvent FOnWebSocketPong;	
		protected internal TSBSimpleHTTPSWSCloseConnectionEvent FOnWebSocketCloseConnection;
		/// <summary>
		/// Ensures Path ends in a separator, e.g. "docs" becomes "docs" plus PathSeparator. A path
		/// that already ends in either PathSeparator or PathSeparator2 is returned as is.
		/// </summary>
		protected internal string AppendSlash(string Path)
		{
			string Result = Path;
			if (!(StringEndsWith(Path, new string(FDiskFSAdapter.PathSeparator, 1))) && !(StringEndsWith(Path, new string(FDiskFSAdapter.PathSeparator2, 1))))
			{
				Result = Path + new string(FDiskFSAdapter.PathSeparator, 1);
			}
			return Result;
		}

		/// <summary>
		/// Opens FileName through the disk adapter with write sharing denied, and returns the
		/// stream the adapter supplies.
		/// </summary>
		protected internal Stream OpenFileStream(long ConnectionId, string FileName)
		{
			int dwResult = 0;
			Stream Result = null;
			dwResult = FDiskFSAdapter.GetFileStream(FileName, (uint)(1), TSBFileShareMode.ssmDenyWrite, ref Result);
			// A nonzero result is only acted on when an OnFileError handler exists. The stream is
			// freed and the handler gets the adapter's code; with no handler the adapter's stream
			// is returned whatever the code.
			if ((dwResult != 0) && (FOnFileError != null))
			{
				object __tmpFSequential = Result;
				FreeAndNil(ref __tmpFSequential);
				Result = (Stream)(__tmpFSequential);
				FOnFileError(this, ConnectionId, FileName, dwResult);
			}
			return Result;
		}

		/// <summary>
		/// Uses the NoLock lookup, so every caller takes FConnectionsAccess first, as the public
		/// methods below do. The ID is narrowed to int for the lookup. An unknown ID, or a thread
		/// of another type, raises EElSimpleHTTPSServerError rather than returning null.
		/// </summary>
		protected internal TElSimpleHTTPSServerThread GetConnection(long ConnectionId)
		{
			object tmp1 = this.GetClientThreadByIDNoLock((int)(ConnectionId));
			TElSimpleHTTPSServerThread Result = (tmp1 as TElSimpleHTTPSServerThread);
			if (Result == null)
			{
				throw new EElSimpleHTTPSServerError("Wrong HTTP(S) connection ID");
			}
			return Result;
		}

		/// <summary>
		/// The document root is not stored here; it is read from and written to the disk adapter's
		/// BasePath.
		/// </summary>
		protected internal string GetDocumentRoot()
		{
			string Result = FDiskFSAdapter.BasePath;
			return Result;
		}

		protected internal void SetDocumentRoot(string Value)
		{
			FDiskFSAdapter.BasePath = Value;
		}

		/// <summary>
		/// Every accepted connection gets a TElSimpleHTTPSServerThread, which is what
		/// GetConnection's cast expects.
		/// </summary>
		protected internal override TElTCPServerClientThread CreateSessionThread()
		{
			TElTCPServerClientThread Result = new TElSimpleHTTPSServerThread();
			return Result;
		}

		/// <summary>
		/// String form of the filter, with no stream. Position and Size are throwaway locals
		/// because they only change when a multipart part is picked out of a stream.
		/// </summary>
		protected internal byte[] FilterRequestElement(TElSimpleHTTPSServerThread Client, string DefRequestString, string Filter)
		{
			long TempPosition = 0L;
			long TempSize = 0L;
			byte[] Result = InternalFilterRequestElement(Client, DefRequestString, null, Filter, ref TempPosition, ref TempSize);
			return Result;
		}

		/// <summary>
		/// Stream form of the filter; DefRequestString is empty so the body is read from Stream.
		/// For a matched multipart part, Position and Size locate its content inside the stream.
		/// </summary>
		protected internal byte[] FilterRequestElement(TElSimpleHTTPSServerThread Client, Stream Stream, string Filter, ref long Position, ref long Size)
		{
			byte[] Result = InternalFilterRequestElement(Client, "", Stream, Filter, ref Position, ref Size);
			return Result;
		}

		/// <summary>
		/// Applies Filter to the request body and returns the selected element as UTF-8 bytes.
		/// "params" gives all parsed form fields as text; "params[2]" gives the third field by
		/// index; "params['name']" gives the value of field name. For multipart bodies, "parts[n]"
		/// or "parts['x']" picks a part by index, by name, or by file name. Any other filter
		/// returns the whole request string.
		/// </summary>
		protected internal byte[] InternalFilterRequestElement(TElSimpleHTTPSServerThread Client, string DefRequestString, Stream Stream, string Filter, ref long Position, ref long Size)
		{
			bool FFormEncoded = false;
			bool FMultipartFormEncoded = false;
			TElStringList fieldList = default(TElStringList);
			TElHTTPMultipartReaderList fieldList1 = default(TElHTTPMultipartReaderList);
			int I = 0;
			string T = default(string);
			string FProto = null;
			string FHost = null;
			string FPort = null;
			string FPath = null;
			string fname = null;
			string fvalue = null;
			string ftype = null;
			ushort NPort = 0;
			TElHTTPMultipartReaderPart fp = default(TElHTTPMultipartReaderPart);
			bool FExStream = false;
			byte[] Result = default(byte[]);
			string RequestString = null;
			RequestString = DefRequestString;
			FExStream = !(Stream == null);
			FFormEncoded = StringStartsWith(StringToLower(Client.Request.ContentType), "application/x-www-form-urlencoded");
			FMultipartFormEncoded = StringStartsWith(StringToLower(Client.Request.ContentType), "multipart/form-data");
			I = -1;
			// An empty body (an empty stream, or a null or empty string) falls back to the request
			// URL. The string ParseURL returns in ftype becomes the input, and it is treated as
			// form-encoded.
			if (((FExStream) && (Stream.Length == 0L)) || (((!FExStream) && (RequestString == null || RequestString.Length == 0))))
			{
				ParseURL(Client.Request.URL, true, ref FProto, ref FHost, ref FPort, ref FPath, ref NPort, ref fname, ref fvalue, ref ftype);
				FFormEncoded = true;
				RequestString = ftype;
			}
			// Multipart bodies are never URL-decoded, since their parts are read straight from the
			// request stream below.
			if (!FMultipartFormEncoded)
			{
				// Only the stream overload passes an empty string, so here the whole stream is
				// read from position 0 and decoded as UTF-8. Result is filled only as a buffer and
				// is replaced later.
				if ((FExStream) && (RequestString == ""))
				{
					Stream.Position = 0L;
					SetLength(ref Result, (int)(Stream.Length));
					Stream.Read(Result, 0, Result==null?0:Result.Length);
					RequestString = UTF8ToStr(Result);
				}
				RequestString = URLDecode(RequestString, FFormEncoded);
			}
			// FFormEncoded is tested first, so an empty body taken from the URL is parsed as form
			// fields even when the content type says multipart.
			if (FFormEncoded)
			{
				fieldList = new TElStringList();
				try
				{
					TElHTTPUtils.ParseHTTPParameters(RequestString, fieldList);
					if (StringEqualsIgnoreCase(Filter, "params"))
					{
						RequestString = fieldList.Text;
					}
					else if ((StringStartsWith(Filter, "params[")) || (StringStartsWith(Filter, "Params[")))
					{
						// The index is first tried as a number. Any failure, including a
						// non-number such as "'user'", drops into the catch, which tries the
						// quoted-name form.
						try
						{
							T = ExtractFilterIndex(Filter);
							I = StrToInt(T);
							// Out-of-range indexes raise inside the try, so they also reach the
							// catch. A bare number there is not quoted, so it becomes the format
							// error.
							if ((I < 0) || (I >= fieldList.Count))
							{
								throw new EElSimpleHTTPSServerError("Wrong request filter string format");
							}
							RequestString = fieldList[I];
						}
						catch
						{
							if ((StringStartsWith(T, "'")) && (StringEndsWith(T, "'")))
							{
								// Strips the surrounding quotes, e.g. "'user'" (6 chars) becomes
								// "user" (substring from 1, length 4).
								T = StringSubstring(T, 1, T==null?0:T.Length - 2);
								RequestString = fieldList.Value(T);
							}
							else
							{
								throw new EElSimpleHTTPSServerError("Wrong request filter string format");
							}
						}
					}
					Result = StrToUTF8(RequestString);
				}
				finally
				{
					// The field list is freed even when a format error escapes.
					object __tmpFTemporary16 = fieldList;
					FreeAndNil(ref __tmpFTemporary16);
					fieldList = (TElStringList)(__tmpFTemporary16);
				}
			}
			else if ((FMultipartFormEncoded) && ((StringStartsWith(Filter, "parts[")) || (StringStartsWith(Filter, "Parts["))))
			{
				// Multipart parsing always reads the connection's own request stream from its
				// start, not the Stream argument, which serves only to choose between returning
				// offsets and returning a copy.
				Stream S1 = Client.GetRequestStream();
				S1.Position = 0L;
				fieldList1 = Client.HTTPSServer.ParseMultipartFormData(Client.Request.ContentType, S1, false);
				try
				{
					try
					{
						T = ExtractFilterIndex(Filter);
						I = StrToInt(T);
						if ((I < 0) || (I >= fieldList1.Count))
						{
							throw new EElSimpleHTTPSServerError("Wrong request filter string format");
						}
						fp = fieldList1.get_ValuesByIndex(I);
					}
					catch
					{
						// A quoted key is looked up as a part name first, then as an uploaded file
						// name.
						if ((StringStartsWith(T, "'")) && (StringEndsWith(T, "'")))
						{
							T = StringSubstring(T, 1, T==null?0:T.Length - 2);
							fp = fieldList1[T];
							if (fp == null)
							{
								fp = fieldList1.get_ValuesByFileName(T);
							}
						}
						else
						{
							throw new EElSimpleHTTPSServerError("Wrong request filter string format");
						}
					}
					if (fp == null)
					{
						throw new EElSimpleHTTPSServerError("Wrong request filter string format");
					}
					// With a stream, only the part's location is returned and Result is left
					// empty. GetRequestStream then hands back the unchanged request stream, and
					// the caller reads Size bytes from Position. Without a stream, the part's
					// content is copied.
					if (FExStream)
					{
						Position = fp.ContentStartPos;
						Size = fp.ContentSize;
						Result = EmptyArray();
					}
					else
					{
						Result = CloneArray(fp.Content);
					}
				}
				finally
				{
					// The multipart reader list is freed on every path, including failed lookups.
					object __tmpFTemporary17 = fieldList1;
					FreeAndNil(ref __tmpFTemporary17);
					fieldList1 = (TElHTTPMultipartReaderList)(__tmpFTemporary17);
				}
			}
			else
			{
				Result = StrToUTF8(RequestString);
			}
			return Result;
		}
		
		/// <summary>
		/// Sets the defaults: keep-alive on, automatic forbidden replies on, unauthorized data
		/// closes the connection, no auth scheme enabled, compression level 6, home page
		/// "/index.html", no request filter.
		/// </summary>
		public TElSimpleHTTPSServer() : base()
		{
			FSendForbiddenAuto = true;
			FAuthRealm = "SecureBlackbox";
			FCloseConnectionOnUnauthorizedData = true;
			FTempDir = "";
			FAllowKeepAlive = true;
			FAuthBasic = false;
			FAuthDigest = false;
			FAuthDigestExpire = 20;
			FUseChunkedTransfer = false;
			FUseCompression = false;
			FCompressionLevel = 6;
			FAllowWebSockets = false;
			FAllowCustomRequests = false;
			FAllowOptionsResponseWithoutAuth = false;
			FHomePage = "/index.html";
			FRequestFilter = "";
			FDiskFSAdapter = new TElDiskFileSystemAdapter();
			FUsers = new TElHTTPSUsers(this);
			// The realm is copied into Users once. The AuthRealm property setter changes only
			// FAuthRealm, so Users keeps this value unless it is set there directly.
			FUsers.AuthRealm = FAuthRealm;
		}

		/// <summary>
		/// Frees the users and the disk adapter before the base class is torn down. After this,
		/// DocumentRoot and OpenFileStream have no adapter to use.
		/// </summary>
		public override void Destroy()
		{
			object __tmpFUsers = FUsers;
			FreeAndNil(ref __tmpFUsers);
			FUsers = (TElHTTPSUsers)(__tmpFUsers);
			object __tmpFDiskFSAdapter = FDiskFSAdapter;
			FreeAndNil(ref __tmpFDiskFSAdapter);
			FDiskFSAdapter = (TElDiskFileSystemAdapter)(__tmpFDiskFSAdapter);
			ReleaseString(ref FTempDir);
			ReleaseString(ref FAuthRealm);
			ReleaseString(ref FHomePage);
			ReleaseString(ref FRequestFilter);
			base.Destroy();
		}

		public string GetRequestUsername(long ConnectionId)
		{
			string Result = default(string);
			FConnectionsAccess.WaitToRead();
			try
			{
				TElSimpleHTTPSServerThread T = GetConnection(ConnectionId);
				Result = T.Username;
			}
			finally
			{
				FConnectionsAccess.Done();
			}
			return Result;
		}

		public Stream GetRequestStream(long ConnectionId)
		{
			long TempPosition = 0L;
			long TempSize = 0L;
			Stream Result = GetRequestStream(ConnectionId, ref TempPosition, ref TempSize);
			return Result;
		}

		/// <summary>
		/// Returns the connection's request stream, or the filtered element when a filter applies.
		/// Position and Size start as 0 and -1 and change only when a multipart part is found; a
		/// negative Size therefore means "use the stream as returned".
		/// </summary>
		public Stream GetRequestStream(long ConnectionId, ref long Position, ref long Size)
		{
			Position = 0L;
			Size = -1L;
			Stream Result = null;
			FConnectionsAccess.WaitToRead();
			try
			{
				TElSimpleHTTPSServerThread T = GetConnection(ConnectionId);
				string FilterX = null;
				byte[] P = default(byte[]);
				Result = T.GetRequestStream();
				// With no filter at either level, the raw stream is returned without parsing.
				if ((StringIsEmpty(FRequestFilter)) && (StringIsEmpty(T.RequestFilter)))
				{
					return Result;
				}
				// A per-connection filter overrides the server-wide one.
				if (!(StringIsEmpty(T.RequestFilter)))
				{
					FilterX = T.RequestFilter;
				}
				else
				{
					FilterX = FRequestFilter;
				}
				P = FilterRequestElement(T, Result, FilterX, ref Position, ref Size);
				// A non-empty filtered result replaces the connection's FContentStream contents
				// and is rewound, so the caller reads only the selected element. An empty result,
				// as for a multipart part found in a stream, leaves the original stream in place.
				if ((P != null) && (P.Length > 0))
				{
					T.FContentStream.SetLength(0L);
					T.FContentStream.Write(P, 0, P.Length);
					T.FContentStream.Position = 0L;
					Result = T.FContentStream;
				}
			}
			finally
			{
				FConnectionsAccess.Done();
			}
			return Result;
		}

		/// <summary>
		/// Like GetRequestStream but over the body as bytes. The bytes are decoded as UTF-8 before
		/// filtering, so a multipart part comes back as a copy of its content rather than as
		/// offsets.
		/// </summary>
		public byte[] GetRequestBytes(long ConnectionId)
		{
			byte[] Result = default(byte[]);
			FConnectionsAccess.WaitToRead();
			try
			{
				TElSimpleHTTPSServerThread T = GetConnection(ConnectionId);
				string FilterX = null;
				Result = T.GetRequestBytes();
				if ((StringIsEmpty(FRequestFilter)) && (StringIsEmpty(T.RequestFilter)))
				{
					return Result;
				}
				if (!(StringIsEmpty(T.RequestFilter)))
				{
					FilterX = T.RequestFilter;
				}
				else
				{
					FilterX = FRequestFilter;
				}
				Result = FilterRequestElement(T, UTF8ToStr(Result), FilterX);
			}
			finally
			{
				FConnectionsAccess.Done();
			}
			return Result;
		}

		/// <summary>
		/// String version: the filtered bytes are decoded back from UTF-8.
		/// </summary>
		public string GetRequestString(long ConnectionId)
		{
			string Result = default(string);
			FConnectionsAccess.WaitToRead();
			try
			{
				TElSimpleHTTPSServerThread T = GetConnection(ConnectionId);
				string FilterX = null;
				Result = T.GetRequestString();
				if ((StringIsEmpty(FRequestFilter)) && (StringIsEmpty(T.RequestFilter)))
				{
					return Result;
				}
				if (!(StringIsEmpty(T.RequestFilter)))
				{
					FilterX = T.RequestFilter;
				}
				else
				{
					FilterX = FRequestFilter;
				}
				Result = UTF8ToStr(FilterRequestElement(T, Result, FilterX));
			}
			finally
			{
				FConnectionsAccess.Done();
			}
			return Result;
		}

		/// <summary>
		/// A negative ID means the server-wide filter and needs no lock. Any other ID reads that
		/// connection's own filter, which may be empty even when the server-wide one is set.
		/// </summary>
		public string GetRequestFilter(long ConnectionId)
		{
			if (ConnectionId < 0L)
			{
				string Result__1 = FRequestFilter;
				return Result__1;
			}
			FConnectionsAccess.WaitToRead();
			try
			{
				TElSimpleHTTPSServerThread T = GetConnection(ConnectionId);
				string Result = T.RequestFilter;
				return Result;
			}
			finally
			{
				FConnectionsAccess.Done();
			}
		}

		/// <summary>
		/// Shortcut for the server-wide filter, used by the RequestFilter property.
		/// </summary>
		public string GetRequestFilter()
		{
			string Result = GetRequestFilter(-1L);
			return Result;
		}

		public string GetRequestHeader(long ConnectionId, string Header)
		{
			string Result = default(string);
			FConnectionsAccess.WaitToRead();
			try
			{
				TElSimpleHTTPSServerThread T = GetConnection(ConnectionId);
				Result = T.GetRequestHeader(Header);
			}
			finally
			{
				FConnectionsAccess.Done();
			}
			return Result;
		}

		/// <summary>
		/// Passes the thread's own success flag back to the caller.
		/// </summary>
		public bool SetResponseHeader(long ConnectionId, string Header, string Value)
		{
			bool Result = false;
			FConnectionsAccess.WaitToRead();
			try
			{
				TElSimpleHTTPSServerThread T = GetConnection(ConnectionId);
				Result = T.SetResponseHeader(Header, Value);
			}
			finally
			{
				FConnectionsAccess.Done();
			}
			return Result;
		}

		/// <summary>
		/// An empty content type is passed on, leaving the choice to the thread.
		/// </summary>
		public void SetResponseString(long ConnectionId, string Data)
		{
			SetResponseString(ConnectionId, Data, EmptyString);
		}

		/// <summary>
		/// Response setters take the write lock, since they change per-connection state.
		/// </summary>
		public void SetResponseString(long ConnectionId, string Data, string ContentType)
		{
			FConnectionsAccess.WaitToWrite();
			try
			{
				TElSimpleHTTPSServerThread T = GetConnection(ConnectionId);
				T.SetResponseString(Data, ContentType);
			}
			finally
			{
				FConnectionsAccess.Done();
			}
		}

		public void SetResponseFile(long ConnectionId, string FilePath)
		{
			SetResponseFile(ConnectionId, FilePath, EmptyString);
		}

		public void SetResponseFile(long ConnectionId, string FilePath, string ContentType)
		{
			FConnectionsAccess.WaitToWrite();
			try
			{
				TElSimpleHTTPSServerThread T = GetConnection(ConnectionId);
				T.SetResponseFile(FilePath, ContentType);
			}
			finally
			{
				FConnectionsAccess.Done();
			}
		}

		public void SetResponseBytes(long ConnectionId, byte[] Data)
		{
			SetResponseBytes(ConnectionId, Data, EmptyString);
		}

		public void SetResponseBytes(long ConnectionId, byte[] Data, string ContentType)
		{
			FConnectionsAccess.WaitToWrite();
			try
			{
				TElSimpleHTTPSServerThread T = GetConnection(ConnectionId);
				T.SetResponseBytes(Data, ContentType);
			}
			finally
			{
				FConnectionsAccess.Done();
			}
		}

		public void SetResponseStream(long ConnectionId, Stream Data, bool CloseStream)
		{
			SetResponseStream(ConnectionId, Data, CloseStream, EmptyString);
		}

		public void SetResponseStream(long ConnectionId, Stream Data, bool CloseStream, string ContentType)
		{
			FConnectionsAccess.WaitToWrite();
			try
			{
				TElSimpleHTTPSServerThread T = GetConnection(ConnectionId);
				T.SetResponseStream(Data, CloseStream, ContentType);
			}
			finally
			{
				FConnectionsAccess.Done();
			}
		}

		public void SetResponseStatus(long ConnectionId, int StatusCode)
		{
			FConnectionsAccess.WaitToWrite();
			try
			{
				TElSimpleHTTPSServerThread T = GetConnection(ConnectionId);
				T.SetResponseStatus(StatusCode);
			}
			finally
			{
				FConnectionsAccess.Done();
			}
		}

		/// <summary>
		/// A negative ID sets the server-wide filter without taking the lock. Other IDs set only
		/// that connection's filter, which then wins over the server-wide one in the GetRequest*
		/// methods.
		/// </summary>
		public void SetRequestFilter(long ConnectionId, string Filter)
		{
			if (ConnectionId < 0L)
			{
				FRequestFilter = Filter;
				return;
			}
			FConnectionsAccess.WaitToWrite();
			try
			{
				TElSimpleHTTPSServerThread T = GetConnection(ConnectionId);
				T.SetRequestFilter(Filter);
			}
			finally
			{
				FConnectionsAccess.Done();
			}
		}

		public void SetRequestFilter(string Filter)
		{
			SetRequestFilter(-1L, Filter);
		}

		/// <summary>
		/// WebSocket sends take the write lock, so they do not overlap with other writers on the
		/// connections. The frame itself is built by the connection thread.
		/// </summary>
		public void SendWSData(long ConnectionId, byte[] Buf)
		{
			FConnectionsAccess.WaitToWrite();
			try
			{
				TElSimpleHTTPSServerThread T = GetConnection(ConnectionId);
				T.SendWSData(Buf);
			}
			finally
			{
				FConnectionsAccess.Done();
			}
		}

		public void SendWSData(long ConnectionId, Stream Strm)
		{
			FConnectionsAccess.WaitToWrite();
			try
			{
				TElSimpleHTTPSServerThread T = GetConnection(ConnectionId);
				T.SendWSData(Strm);
			}
			finally
			{
				FConnectionsAccess.Done();
			}
		}

		public void SendWSText(long ConnectionId, string Text)
		{
			FConnectionsAccess.WaitToWrite();
			try
			{
				TElSimpleHTTPSServerThread T = GetConnection(ConnectionId);
				T.SendWSText(Text);
			}
			finally
			{
				FConnectionsAccess.Done();
			}
		}

		public void SendWSPing(long ConnectionId)
		{
			FConnectionsAccess.WaitToWrite();
			try
			{
				TElSimpleHTTPSServerThread T = GetConnection(ConnectionId);
				T.SendWSPing();
			}
			finally
			{
				FConnectionsAccess.Done();
			}
		}

		/// <summary>
		/// Reads and writes the disk adapter's BasePath directly, so it is valid only while the
		/// adapter exists.
		/// </summary>
		public string DocumentRoot
		{
			get { return GetDocumentRoot(); }
			set { SetDocumentRoot(value); }
		}

		public string TempDir
		{
			get { return FTempDir; }
			set { FTempDir = value; }
		}

		public string HomePage
		{
			get { return FHomePage; }
			set { FHomePage = value; }
		}

		/// <summary>
		/// Works on the server-wide filter through the negative-ID path, so it never locks and
		/// never touches a connection.
		/// </summary>
		public string RequestFilter
		{
			get { return GetRequestFilter(); }
			set { SetRequestFilter(value); }
		}

		/// <summary>
		/// Read-only: the collection is created by the constructor and freed in Destroy, and
		/// callers change its contents rather than replacing it.
		/// </summary>
		public TElHTTPSUsers Users
		{
			get { return FUsers; }
		}

		public bool AllowKeepAlive
		{
			get { return FAllowKeepAlive; }
			set { FAllowKeepAlive = value; }
		}

		public string AuthRealm
		{
			get { return FAuthRealm; }
			set { FAuthRealm = value; }
		}

		public bool AuthBasic
		{
			get { return FAuthBasic; }
			set { FAuthBasic = value; }
		}

		public bool AuthDigest
		{
			get { return FAuthDigest; }
			set { FAuthDigest = value; }
		}

		/// <summary>
		/// Defaults to 20; this class only stores the value.
		/// </summary>
		public int AuthDigestExpire
		{
			get { return FAuthDigestExpire; }
			set { FAuthDigestExpire = value; }
		}

		public bool CloseConnectionOnUnauthorizedData
		{
			get { return FCloseConnectionOnUnauthorizedData; }
			set { FCloseConnectionOnUnauthorizedData = value; }
		}

		public bool SendForbiddenAuto
		{
			get { return FSendForbiddenAuto; }
			set { FSendForbiddenAuto = value; }
		}

		public bool AllowWebSockets
		{
			get { return FAllowWebSockets; }
			set { FAllowWebSockets = value; }
		}

		public bool AllowCustomRequests
		{
			get { return FAllowCustomRequests; }
			set { FAllowCustomRequests = value; }
		}

		public bool AllowOptionsResponseWithoutAuth
		{
			get { return FAllowOptionsResponseWithoutAuth; }
			set { FAllowOptionsResponseWithoutAuth = value; }
		}

		public bool UseChunkedTransfer
		{
			get { return FUseChunkedTransfer; }
			set { FUseChunkedTransfer = value; }
		}

		public bool UseCompression
		{
			get { return FUseCompression; }
			set { FUseCompression = value; }
		}

		/// <summary>
		/// Defaults to 6; no range is checked when it is set.
		/// </summary>
		public int CompressionLevel
		{
			get { return FCompressionLevel; }
			set { FCompressionLevel = value; }
		}

		/// <summary>
		/// Raised by OpenFileStream with the connection ID, file name and the adapter's nonzero
		/// result.
		/// </summary>
		public event TSBSimpleHTTPSServerFileErrorEvent OnFileError
		{
			add { FOnFileError += value; }
			remove { FOnFileError -= value; }
		}

		public event TSBSimpleHTTPSServerRequestEvent OnRequest
		{
			add { FOnRequest += value; }
			remove { FOnRequest -= value; }
		}

		public event TSBSimpleHTTPSServerAuthAttemptEvent OnAuthAttempt
		{
			add { FOnAuthAttempt += value; }
			remove { FOnAuthAttempt -= value; }
		}

		public event TSBSimpleHTTPSWSBinaryDataEvent OnWebSocketBinaryData
		{
			add { FOnWebSocketBinaryData += value; }
			remove { FOnWebSocketBinaryData -= value; }
		}

		public event TSBSimpleHTTPSWSTextDataEvent OnWebSocketTextData
		{
			add { FOnWebSocketTextData += value; }
			remove { FOnWebSocketTextData -= value; }
		}

		public event TSBSimpleHTTPSWSPongEvent OnWebSocketPong
		{
			add { FOnWebSocketPong += value; }
			remove { FOnWebSocketPong -= value; }
		}

		public event TSBSimpleHTTPSWSCloseConnectionEvent OnWebSocketCloseConnection
		{
			add { FOnWebSocketCloseConnection += value; }
			remove { FOnWebSocketCloseConnection -= value; }
		}
		
		/// <summary>
		/// Returns the text between the first '[' and the first ']'. For "parts['a']", '[' is at 5
		/// and ']' at 9, giving "'a'". "params[]" or a ']' before the '[' gives a width below 1 and
		/// raises the format error.
		/// </summary>
		private static string ExtractFilterIndex(string Filter)
		{
			int StartPos = StringIndexOf(Filter, '[');
			int EndPos = StringIndexOf(Filter, ']');
			if ((EndPos - StartPos) < 1)
			{
				throw new EElSimpleHTTPSServerError("Wrong request filter string format");
			}
			string Result = StringSubstring(Filter, StartPos + 1, EndPos - StartPos - 1);
			return Result;
		}
	}
}
