using System;
using System.IO;

namespace SBWebDAVClient
{
	/// <summary>
	/// Holds state shared by all operations: the base and server URLs, capability flags read from
	/// DAV headers, the discovered principal and address book URLs, and caller event handlers that
	/// are attached to the HTTP client only for the calls that need them.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElWebDAVClient : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Performs every request; the public request methods check it first and throw an
		/// EElWebDAVClientError while it is null.
		/// </summary>
		protected internal SBHTTPSWebDAVClient.TElHTTPSWebDAVClient FHTTPSWebDAVClient;
		/// <summary>
		/// Base collection URL, stored with a trailing slash by AddSlash. ReadBaseParameters,
		/// ReadCurrentUserPrincipal and Upload(FilePath) use it, and so does List(Objects) when
		/// nothing has been listed yet. DoRedirection can replace it.
		/// </summary>
		protected internal string FBaseURL;
		protected internal string FServerURL;
		/// <summary>
		/// Default lock owner that Lock uses when its Owner argument is empty.
		/// </summary>
		protected internal string FOwner;
		/// <summary>
		/// Written with a trailing slash by List when SaveLastURL is true; List(Objects) lists it
		/// again.
		/// </summary>
		protected internal string FLastListedURL;
		/// <summary>
		/// When false, List frees entries whose BackLink flag is set instead of returning them.
		/// </summary>
		protected internal bool FIncludeBackLinks;
		/// <summary>
		/// When true, URLEncodeInt passes URLs through URLEncodeEx before each request; when false
		/// they are sent exactly as given.
		/// </summary>
		protected internal bool FEncodeURL;
		/// <summary>
		/// Bit set from DAV header tokens: token 1 sets 1, token 2 sets 2, token 3 sets 4.
		/// ReadBaseParameters resets it to 0 before each OPTIONS.
		/// </summary>
		protected internal short FSupportedClasses;
		/// <summary>
		/// Set when a DAV header lists access-control; SetBaseURL then runs principal discovery.
		/// </summary>
		protected internal bool FSupportsACL;
		/// <summary>
		/// Set from the addressbook token in DetectServerFeatures.
		/// </summary>
		protected internal bool FSupportsAddressBook;
		/// <summary>
		/// Set from the extended-mkcol token in DetectServerFeatures.
		/// </summary>
		protected internal bool FSupportsExtendedMkCol;
		/// <summary>
		/// Disk adapter created in the constructor; CurrentFSAdapter falls back to it when no
		/// adapter is assigned.
		/// </summary>
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter FDefaultFSAdapter;
		/// <summary>
		/// Caller-assigned adapter; when non-null it serves DownloadFile and UploadFile, and
		/// Destroy frees it.
		/// </summary>
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter FFileSystemAdapter;
		/// <summary>
		/// Clone of the single principal found by ReadCurrentUserPrincipal; null until that
		/// succeeds.
		/// </summary>
		protected internal TElWebDAVPrincipal FCurrentUserPrincipal;
		/// <summary>
		/// Set only when ReadCurrentUserPrincipal resolves exactly one principal.
		/// </summary>
		protected internal bool FAuthenticated;
		/// <summary>
		/// Set after a feature detection pass so ReadCurrentUserPrincipal does not repeat detection
		/// when OPTIONS already succeeded.
		/// </summary>
		protected internal bool FServerFeaturesDetected;
		/// <summary>
		/// Full URLs of child collections found under each addressbook home set;
		/// ReadCurrentUserPrincipal appends to it.
		/// </summary>
		protected internal SBStringList.TElStringList FAddressBookURLs;
		/// <summary>
		/// Caller's redirection handler; when set, DoRedirection hands the decision to it instead
		/// of rewriting FBaseURL.
		/// </summary>
		protected internal SBHTTPSClient.TSBHTTPRedirectionEvent FOnRedirection;
		/// <summary>
		/// Copied to the HTTP client in SetBaseURL and forwarded to URLEncodeEx by URLEncodeInt, so
		/// both layers treat '#' in URLs the same way.
		/// </summary>
		protected internal bool FAllowHashSignInURL;
		/// <summary>
		/// Chooses OPTIONS instead of HEAD for the first probe in FileExists and DirectoryExists.
		/// </summary>
		protected internal bool FUseOptionsForExistenceCheck;
		/// <summary>
		/// Attached to the HTTP client's OnDynamicDataNeeded only while UploadDynamic runs.
		/// </summary>
		protected internal SBHTTPSClient.TSBHTTPDynamicDataNeededEvent FOnDynamicDataNeeded;
		/// <summary>
		/// Attached to the HTTP client's OnData only while DownloadDynamic runs.
		/// </summary>
		protected internal SBUtils.TSBDataEvent FOnData;
		/// <summary>
		/// Sends OPTIONS to the base URL and reads capability flags from the response headers. Only
		/// the class bits are cleared first, so a failed OPTIONS leaves them at 0 while the boolean
		/// flags keep earlier values. A non-success status throws before FServerFeaturesDetected is
		/// set, so ReadCurrentUserPrincipal will run detection later from its own responses.
		/// </summary>
		protected internal void ReadBaseParameters()
		{
			FSupportedClasses = 0;
			System.IO.MemoryStream output = new System.IO.MemoryStream();
			try
			{
				// The HTTP client writes response bodies into OutputStream, so it must point at a
				// live stream before the request; this body is not used and the stream is freed in
				// finally.
				FHTTPSWebDAVClient.OutputStream = output;
				int status = FHTTPSWebDAVClient.Options(FBaseURL);
				if (!__Global.HTTPSuccess(status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
				// Must follow the request: DetectServerFeatures reads the DAV headers of the HTTP
				// client's most recent response.
				DetectServerFeatures();
				FServerFeaturesDetected = true;
			}
			finally
			{
				// FreeAndNil takes an object reference by ref, so the typed local goes through tmp
				// and is written back as null; the same three-line pattern frees temporaries
				// throughout the class.
				object tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
			}
		}
		/// <summary>
		/// Finds the signed-in principal and its address books. It reads current-user-principal
		/// from the base URL and lists that principal at depth zero. If exactly one principal comes
		/// back, it lists each of that principal's addressbook homes at depth one and records their
		/// child collections in FAddressBookURLs. Any request error propagates to the caller,
		/// SetBaseURL.
		/// </summary>
		protected internal void ReadCurrentUserPrincipal()
		{
			SBWebDAVCommon.TElWebDAVPropertyInfo prop = ReadProperty(FBaseURL, "current-user-principal");
			if (prop == null)
			{
				return;
			}
			string homeURL, principalURL;
			TElWebDAVPrincipalList principals;
			TElWebDAVObjectList objects;
			TElWebDAVStorageObject obj;
			int index, objIndex, last;
			// Debug tracing runs only when a dumper is installed with a level other than dlNone;
			// it writes values out and does not change any result.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVClient", "SBWebDAVClient", "TElWebDAVClient", "ReadCurrentUserPrincipal", "Prop NS: " + prop.NS);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVClient", "SBWebDAVClient", "TElWebDAVClient", "ReadCurrentUserPrincipal", "Prop Name: " + prop.Name);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVClient", "SBWebDAVClient", "TElWebDAVClient", "ReadCurrentUserPrincipal", "Prop Value: " + prop.Value);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVClient", "SBWebDAVClient", "TElWebDAVClient", "ReadCurrentUserPrincipal", "Prop Status: " + prop.Status);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVClient", "SBWebDAVClient", "TElWebDAVClient", "ReadCurrentUserPrincipal", "Prop Hrefs: " + SBStrUtils.__Global.IntToStr(prop.Hrefs.Count));
				// Acts as a for loop over 0..Count-1: last is raised to Count and the do-while
				// stops on reaching it, and the block is skipped when Count is 0. The same loop
				// shape recurs throughout the class.
				last = prop.Hrefs.Count - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVClient", "SBWebDAVClient", "TElWebDAVClient", "ReadCurrentUserPrincipal", prop.Hrefs[index]);
						index++;
					}
					while (index != last);
				}
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVClient", "SBWebDAVClient", "TElWebDAVClient", "ReadCurrentUserPrincipal", "Prop Description: " + prop.Description);
			}
			// Continues only when the value lacks 'unauthenticated' and exactly one href is
			// present; a value containing 'unauthenticated', or two hrefs, returns here with
			// FAuthenticated still false.
			if (SBStrUtils.__Global.StringIndexOf(prop.Value, "unauthenticated") < 0 ? !(prop.Hrefs.Count == 1) : true)
			{
				return;
			}
			principals = new TElWebDAVPrincipalList();
			int lastObj;
			object tmp;
			try
			{
				// A relative href such as /principals/u/ becomes FServerURL + href; an href that
				// already starts with http is used as is.
				principalURL = GetFullURL(prop.Hrefs[0]);
				// Depth zero asks for the principal resource itself, not its members.
				ListPrincipals(principalURL, principals, SBWebDAVCommon.TSBWebDAVDepth.wddZero);
				if (principals.Count == 1)
				{
					// Cloned because the principals list and its items are freed in the finally
					// block below.
					FCurrentUserPrincipal = principals[0].Clone();
					FAuthenticated = true;
					last = FCurrentUserPrincipal.AddressbookHomeSet.Count - 1;
					index = 0;
					if (index <= last)
					{
						last++;
						do
						{
							objects = new TElWebDAVObjectList();
							try
							{
								homeURL = GetFullURL(FCurrentUserPrincipal.AddressbookHomeSet[index]);
								// SaveLastURL false keeps this discovery listing from overwriting
								// LastListedURL.
								List(homeURL, objects, SBWebDAVCommon.TSBWebDAVDepth.wddOne, false);
								SBUtils.__Global.ReleaseString(ref homeURL);
								lastObj = objects.Count - 1;
								objIndex = 0;
								if (objIndex <= lastObj)
								{
									lastObj++;
									do
									{
										obj = objects[objIndex];
										// Only collections are recorded, and entries flagged
										// BackLink are skipped even though List includes them by
										// default.
										if (obj.Collection && !obj.BackLink)
										{
											FAddressBookURLs.Add(obj.FullURL);
										}
										objIndex++;
									}
									while (objIndex != lastObj);
								}
							}
							finally
							{
								tmp = objects;
								SBUtils.__Global.FreeAndNil(ref tmp);
								objects = (TElWebDAVObjectList)tmp;
							}
							index++;
						}
						while (index != last);
					}
				}
			}
			finally
			{
				tmp = principals;
				SBUtils.__Global.FreeAndNil(ref tmp);
				principals = (TElWebDAVPrincipalList)tmp;
			}
			// When OPTIONS failed in SetBaseURL, features are detected here from the headers of
			// the last request made above.
			if (!FServerFeaturesDetected)
			{
				DetectServerFeatures();
				FServerFeaturesDetected = true;
			}
		}
		/// <summary>
		/// Reads every DAV response header as a comma-separated token list, trimmed and without
		/// empty tokens, and records the tokens it recognises. Unknown tokens are ignored, and this
		/// method only sets flags, never clears them. Example: 'DAV: 1, 2, 3, access-control,
		/// addressbook' gives FSupportedClasses 1|2|4 = 7 and sets FSupportsACL and
		/// FSupportsAddressBook.
		/// </summary>
		protected internal void DetectServerFeatures()
		{
			SBStringList.TElStringTokenizer tokenizer;
			SBStringList.TElStringList tokens = default(SBStringList.TElStringList);
			SBStringList.TElStringList headers = new SBStringList.TElStringList();
			int tokenIndex, headerIndex, lastHeader, lastToken;
			object tmp;
			try
			{
				// Collects every DAV header, since a response may carry more than one and each
				// adds tokens.
				FHTTPSWebDAVClient.GetHeadersByName(FHTTPSWebDAVClient.ResponseHeaders, "DAV", headers);
				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVClient", "SBWebDAVClient", "TElWebDAVClient", "DetectServerFeatures", "Headers: " + SBStrUtils.__Global.IntToStr(headers.Count));
				}
				if (headers.Count > 0)
				{
					lastHeader = headers.Count - 1;
					headerIndex = 0;
					if (headerIndex <= lastHeader)
					{
						lastHeader++;
						do
						{
							if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone)
							{
								SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVClient", "SBWebDAVClient", "TElWebDAVClient", "DetectServerFeatures", headers[headerIndex]);
							}
							tokenizer = new SBStringList.TElStringTokenizer();
							try
							{
								tokenizer.SourceString = headers[headerIndex];
								tokenizer.ReturnEmptyTokens = false;
								tokenizer.TrimSpaces = true;
								tokenizer.Delimiters = ",";
								// Tokens are compared case-sensitively with ==, so
								// 'Access-Control' would not set FSupportsACL.
								tokens = tokenizer.GetAll();
								lastToken = tokens.Count - 1;
								tokenIndex = 0;
								if (tokenIndex <= lastToken)
								{
									lastToken++;
									do
									{
										if (tokens[tokenIndex] == "1")
										{
											FSupportedClasses |= 1;
										}
										else if (tokens[tokenIndex] == "2")
										{
											FSupportedClasses |= 2;
										}
										else if (tokens[tokenIndex] == "3")
										{
											// Class 3 is stored as value 4 so each class keeps its
											// own bit.
											FSupportedClasses |= 4;
										}
										else if (tokens[tokenIndex] == "addressbook")
										{
											FSupportsAddressBook = true;
										}
										else if (tokens[tokenIndex] == "extended-mkcol")
										{
											FSupportsExtendedMkCol = true;
										}
										else if (tokens[tokenIndex] == "access-control")
										{
											FSupportsACL = true;
										}
										tokenIndex++;
									}
									while (tokenIndex != lastToken);
								}
							}
							finally
							{
								tmp = tokens;
								SBUtils.__Global.FreeAndNil(ref tmp);
								tokens = (SBStringList.TElStringList)tmp;
								tmp = tokenizer;
								SBUtils.__Global.FreeAndNil(ref tmp);
								tokenizer = (SBStringList.TElStringTokenizer)tmp;
							}
							headerIndex++;
						}
						while (headerIndex != lastHeader);
					}
				}
			}
			finally
			{
				tmp = headers;
				SBUtils.__Global.FreeAndNil(ref tmp);
				headers = (SBStringList.TElStringList)tmp;
			}
		}
		/// <summary>
		/// Single point where outgoing request URLs are encoded; with FEncodeURL false the input is
		/// returned unchanged, otherwise URLEncodeEx is applied with the hash-sign setting.
		/// </summary>
		protected internal string URLEncodeInt(string S)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVClient", "SBWebDAVClient", "TElWebDAVClient", "URLEncodeInt", "S: " + S);
			}
			string result;
			if (FEncodeURL)
			{
				result = SBWebDAVCommon.__Global.URLEncodeEx(S, FAllowHashSignInURL);
			}
			else
			{
				result = S;
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVClient", "SBWebDAVClient", "TElWebDAVClient", "URLEncodeInt", "Result: " + result);
			}
			return result;
		}
		/// <summary>
		/// HEAD-based size lookup that GetFileSize uses as its fallback. It returns the
		/// Content-Length header as a 64-bit number, or -1 when the header is absent or fails to
		/// parse; a status HTTPSuccess rejects throws. Example: 'Content-Length: 1048576' returns
		/// 1048576.
		/// </summary>
		protected internal long GetFileSize2(string URL)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVClient", "SBWebDAVClient", "TElWebDAVClient", "GetFileSize2", "URL: " + URL);
			}
			System.IO.MemoryStream output;
			string lengthHeader;
			int status;
			long result = -1L;
			output = new System.IO.MemoryStream();
			try
			{
				FHTTPSWebDAVClient.OutputStream = output;
				status = FHTTPSWebDAVClient.Head(URLEncodeInt(URL));
				if (!__Global.HTTPSuccess(status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
				lengthHeader = FHTTPSWebDAVClient.GetHeaderByName(FHTTPSWebDAVClient.ResponseHeaders, "Content-Length");
				if (!SBStrUtils.__Global.StringIsEmpty(lengthHeader))
				{
					try
					{
						result = SBStrUtils.__Global.StrToInt64(lengthHeader);
					}
					catch (System.Exception ex)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
						{
							throw;
						}
						result = -1L;
					}
				}
			}
			finally
			{
				object tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
				lengthHeader = "";
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVClient", "SBWebDAVClient", "TElWebDAVClient", "GetFileSize2", "Result: " + SBStrUtils.__Global.IntToStr(result));
			}
			return result;
		}
		/// <summary>
		/// The caller's adapter wins; otherwise the built-in disk adapter is used.
		/// </summary>
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter CurrentFSAdapter()
		{
			SBCustomFSAdapter.TElCustomFileSystemAdapter result;
			if (FFileSystemAdapter == null)
			{
				result = FDefaultFSAdapter;
			}
			else
			{
				result = FFileSystemAdapter;
			}
			return result;
		}
		/// <summary>
		/// Hooked onto the HTTP client by SetHTTPSWebDAVClient. With no caller handler every
		/// redirect is followed and FBaseURL moves to the new location with a trailing slash, so
		/// later calls based on BaseURL use it. A caller handler decides alone, and FBaseURL stays
		/// unchanged.
		/// </summary>
		protected internal void DoRedirection(object Sender, string OldURL, ref string NewURL, ref bool AllowRedirection)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVClient", "SBWebDAVClient", "TElWebDAVClient", "DoRedirection", "OldURL: " + OldURL);
			}
			if (FOnRedirection != null)
			{
				FOnRedirection(this, OldURL, ref NewURL, ref AllowRedirection);
			}
			else
			{
				FBaseURL = __Global.AddSlash(NewURL);
				AllowRedirection = true;
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVClient", "SBWebDAVClient", "TElWebDAVClient", "DoRedirection", "NewURL: " + NewURL);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVClient", "SBWebDAVClient", "TElWebDAVClient", "DoRedirection", "AllowRedirection: " + SBUtils.__Global.SBBoolToStr(AllowRedirection));
			}
		}
		/// <summary>
		/// Sends a PROPFIND for the standard DAV properties at the given depth and turns each
		/// multistatus response into a TElWebDAVStorageObject appended to Objects. Entries rejected
		/// by ReadFromXML, and back-links when IncludeBackLinks is false, are freed instead.
		/// Objects is not cleared first, so results pile up across calls. A status HTTPSuccess
		/// rejects throws after the URL may already have been saved.
		/// </summary>
		protected internal void List(string URL, TElWebDAVObjectList Objects, SBWebDAVCommon.TSBWebDAVDepth Depth, bool SaveLastURL)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVClient", "SBWebDAVClient", "TElWebDAVClient", "List", "URL: " + URL);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVClient", "SBWebDAVClient", "TElWebDAVClient", "List", "Depth: " + SBStrUtils.__Global.IntToStr((int)Depth));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVClient", "SBWebDAVClient", "TElWebDAVClient", "List", "SaveLastURL: " + SBUtils.__Global.SBBoolToStr(SaveLastURL));
			}
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			System.IO.MemoryStream output = new System.IO.MemoryStream();
			TElWebDAVMultistatusResponse response = new TElWebDAVMultistatusResponse();
			TElWebDAVStorageObject obj;
			SBWebDAVCommon.TElWebDAVPropertyInfoList props = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
			int status, index, last;
			object tmp;
			try
			{
				if (SaveLastURL)
				{
					// Saved before the request, so LastListedURL changes even if the PROPFIND then
					// fails.
					FLastListedURL = __Global.AddSlash(URL);
				}
				// Indexes 1..10 read WebDAVStandardProperties[0..9], so ten standard property
				// names are requested in the DAV: namespace.
				last = 10;
				index = 1;
				if (index <= last)
				{
					last++;
					do
					{
						props.Add(new SBWebDAVCommon.TElWebDAVPropertyInfo("DAV:", SBWebDAVCommon.__Global.WebDAVStandardProperties[index - 1], ""));
						index++;
					}
					while (index != last);
				}
				FHTTPSWebDAVClient.OutputStream = output;
				status = FHTTPSWebDAVClient.PropFind(URLEncodeInt(URL), props, false, Depth);
				if (!__Global.HTTPSuccess(status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
				// Rewound after the HTTP client wrote the body so LoadFromStream parses from the
				// start.
				output.Position = 0L;
				response.LoadFromStream(output);
				last = response.Count - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						obj = new TElWebDAVStorageObject(this, URL);
						// An object is dropped when parsing fails, or when back-links are excluded
						// and this entry is one.
						if (!obj.ReadFromXML(response[index]) || (!FIncludeBackLinks && obj.BackLink))
						{
							tmp = obj;
							SBUtils.__Global.FreeAndNil(ref tmp);
							obj = (TElWebDAVStorageObject)tmp;
						}
						else
						{
							Objects.Add(obj);
						}
						index++;
					}
					while (index != last);
				}
			}
			finally
			{
				tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
				tmp = response;
				SBUtils.__Global.FreeAndNil(ref tmp);
				response = (TElWebDAVMultistatusResponse)tmp;
				tmp = props;
				SBUtils.__Global.FreeAndNil(ref tmp);
				props = (SBWebDAVCommon.TElWebDAVPropertyInfoList)tmp;
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone && Objects != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVClient", "SBWebDAVClient", "TElWebDAVClient", "List", "Objects: " + SBStrUtils.__Global.IntToStr(Objects.Count));
				last = Objects.Count - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVClient", "SBWebDAVClient", "TElWebDAVClient", "List", "URL: " + Objects[index].URL);
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVClient", "SBWebDAVClient", "TElWebDAVClient", "List", "FullURL: " + Objects[index].FullURL);
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVClient", "SBWebDAVClient", "TElWebDAVClient", "List", "DisplayName: " + Objects[index].DisplayName);
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVClient", "SBWebDAVClient", "TElWebDAVClient", "List", "ParentURL: " + Objects[index].ParentURL);
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVClient", "SBWebDAVClient", "TElWebDAVClient", "List", "CreationDate: " + SBUtils.__Global.DateTimeToString(Objects[index].CreationDate));
						index++;
					}
					while (index != last);
				}
			}
		}
		/// <summary>
		/// Lists LastListedURL again, or BaseURL when nothing has been listed yet, at depth one.
		/// </summary>
		public void List(TElWebDAVObjectList Objects)
		{
			if (SBStrUtils.__Global.StringIsEmpty(FLastListedURL))
			{
				List(FBaseURL, Objects);
			}
			else
			{
				List(FLastListedURL, Objects);
			}
		}
		public void List(string URL, TElWebDAVObjectList Objects)
		{
			List(URL, Objects, SBWebDAVCommon.TSBWebDAVDepth.wddOne);
		}
		/// <summary>
		/// The public overloads always save the URL as LastListedURL.
		/// </summary>
		public void List(string URL, TElWebDAVObjectList Objects, SBWebDAVCommon.TSBWebDAVDepth Depth)
		{
			List(URL, Objects, Depth, true);
		}
		/// <summary>
		/// A back-link object lists its ParentURL rather than its own FullURL; a non-collection
		/// throws before any request.
		/// </summary>
		public void List(TElWebDAVStorageObject Obj, TElWebDAVObjectList Objects)
		{
			if (!Obj.Collection)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178433, "Collection object or URL is expected as a parameter");
			}
			if (Obj.BackLink)
			{
				List(Obj.ParentURL, Objects);
			}
			else
			{
				List(Obj.FullURL, Objects);
			}
		}
		/// <summary>
		/// Assigning BaseURL does network work: it normalises the URL, computes FServerURL, sends
		/// OPTIONS, and may then discover the principal and address books. The HTTP client must
		/// already be assigned or this throws at once.
		/// </summary>
		protected internal void SetBaseURL(string S)
		{
			string proto = null;
			string username = null;
			string password = null;
			string host = null;
			string path = null;
			string anchor = null;
			string parameters = null;
			ushort port = (ushort)0;
			bool failed = false;
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			S = SBStrUtils.__Global.StringTrim(S);
			if (!SBStrUtils.__Global.StringStartsWith(S, "http", true))
			{
				if (FHTTPSWebDAVClient.SSLEnabled)
				{
					S = "https://" + S;
				}
				else
				{
					S = "http://" + S;
				}
			}
			// Copied before any request so the HTTP client and URLEncodeInt agree on '#' handling.
			FHTTPSWebDAVClient.AllowHashSignInURL = FAllowHashSignInURL;
			FBaseURL = __Global.AddSlash(S);
			SBStrUtils.__Global.ParseURL(FBaseURL, true, ref proto, ref username, ref password, ref host, ref port, ref path, ref anchor, ref parameters);
			FServerURL = proto + "://" + host;
			if (port != 0)
			{
				FServerURL = FServerURL + ":" + SBStrUtils.__Global.IntToStr((int)port);
			}
			else if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToLower(proto), "https"))
			{
				FServerURL += ":443";
			}
			try
			{
				// OPTIONS failures: a library error that Unauthorized matches propagates; any
				// other library error is swallowed with failed left false; any other exception
				// sets failed unless the default handler rethrows it.
				ReadBaseParameters();
				failed = false;
			}
			catch (SBBaseClasses.ESecureBlackboxError ex)
			{
				if (__Global.Unauthorized(ex))
				{
					throw;
				}
			}
			catch (System.Exception ex)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
				{
					throw;
				}
				failed = true;
			}
			// Discovery runs when OPTIONS failed, and then also performs feature detection, or
			// when the server listed access-control. FServerURL must already be set here because
			// GetFullURL builds principal URLs from it.
			if (failed || FSupportsACL)
			{
				ReadCurrentUserPrincipal();
			}
		}
		/// <summary>
		/// Each non-null assignment adds DoRedirection to that client's OnRedirection so redirects
		/// can update FBaseURL.
		/// </summary>
		protected internal void SetHTTPSWebDAVClient(SBHTTPSWebDAVClient.TElHTTPSWebDAVClient Value)
		{
			FHTTPSWebDAVClient = Value;
			if (Value != null)
			{
				FHTTPSWebDAVClient.OnRedirection += new SBHTTPSClient.TSBHTTPRedirectionEvent(DoRedirection);
			}
		}
		protected internal void SetFileSystemAdapter(SBCustomFSAdapter.TElCustomFileSystemAdapter Value)
		{
			FFileSystemAdapter = Value;
		}

		/// <summary>
		/// Defaults: URLs encoded, back-links included, HEAD used for existence checks, '#' not
		/// allowed in URLs. The default disk adapter and the address book list are created here.
		/// </summary>
		public TElWebDAVClient()
		{
			FBaseURL = SBStrUtils.__Global.EmptyString;
			FOwner = SBStrUtils.__Global.EmptyString;
			FLastListedURL = SBStrUtils.__Global.EmptyString;
			FIncludeBackLinks = true;
			FEncodeURL = true;
			FDefaultFSAdapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
			FAuthenticated = false;
			FCurrentUserPrincipal = null;
			FServerFeaturesDetected = false;
			FAddressBookURLs = new SBStringList.TElStringList();
			FAllowHashSignInURL = false;
			FUseOptionsForExistenceCheck = false;
		}

		/// <summary>
		/// Frees both adapters, including one the caller assigned through FileSystemAdapter, so
		/// that adapter must not be used elsewhere after this. FHTTPSWebDAVClient and
		/// FCurrentUserPrincipal are not freed by this method.
		/// </summary>
		public override void Destroy()
		{
			object o;
			o = FDefaultFSAdapter;
			SBUtils.__Global.FreeAndNil(ref o);
			FDefaultFSAdapter = (SBCustomFSAdapter.TElCustomFileSystemAdapter)o;
			o = FFileSystemAdapter;
			SBUtils.__Global.FreeAndNil(ref o);
			FFileSystemAdapter = (SBCustomFSAdapter.TElCustomFileSystemAdapter)o;
			SBUtils.__Global.ReleaseString(ref FBaseURL);
			SBUtils.__Global.ReleaseString(ref FOwner);
			SBUtils.__Global.ReleaseString(ref FLastListedURL);
			o = FAddressBookURLs;
			SBUtils.__Global.FreeAndNil(ref o);
			FAddressBookURLs = (SBStringList.TElStringList)o;
			base.Destroy();
		}

		/// <summary>
		/// Sends MKCOL; lock tokens from Locks become the If header so the change is accepted under
		/// existing locks. Only the HTTP status is checked.
		/// </summary>
		public void CreateCollection(string URL, TElWebDAVLockList Locks = null)
		{
			System.IO.MemoryStream output;
			string ifHeader = null;
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			if (Locks != null)
			{
				ifHeader = Locks.ToIfHeader;
			}
			output = new System.IO.MemoryStream();
			try
			{
				FHTTPSWebDAVClient.OutputStream = output;
				int status = FHTTPSWebDAVClient.MkCol(URLEncodeInt(URL), ifHeader);
				if (!__Global.HTTPSuccess(status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
			}
			finally
			{
				object tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
				SBUtils.__Global.ReleaseString(ref ifHeader);
			}
		}

		/// <summary>
		/// The child URL is Parent.FullURL + Name with no separator added, and the parent's locks
		/// are sent along.
		/// </summary>
		public void CreateCollection(TElWebDAVStorageObject Parent, string Name)
		{
			if (!Parent.Collection)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178433, "Collection object or URL is expected as a parameter");
			}
			CreateCollection(Parent.FullURL + Name, Parent.Locks);
		}

		/// <summary>
		/// Sends DELETE. On a 207 multistatus, and only when an Errors list is given, each response
		/// becomes a TElWebDAVErrorResponse appended to Errors.
		/// </summary>
		public void DeleteObject(string URL, TElWebDAVLockList Locks = null, TElWebDAVErrorList Errors = null)
		{
			System.IO.MemoryStream output;
			TElWebDAVMultistatusResponse response;
			TElWebDAVErrorResponse error;
			string ifHeader = null;
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			if (Locks != null)
			{
				ifHeader = Locks.ToIfHeader;
			}
			output = new System.IO.MemoryStream();
			int status, index, last;
			object tmp;
			try
			{
				FHTTPSWebDAVClient.OutputStream = output;
				status = FHTTPSWebDAVClient.Delete(URLEncodeInt(URL), ifHeader);
				output.Position = 0L;
				// Errors are filled before the status check, so the caller has them even if the
				// method then throws.
				if (status == 207 && !(Errors == null))
				{
					response = new TElWebDAVMultistatusResponse();
					response.LoadFromStream(output);
					try
					{
						last = response.Count - 1;
						index = 0;
						if (index <= last)
						{
							last++;
							do
							{
								error = new TElWebDAVErrorResponse(response[index]);
								Errors.Add(error);
								index++;
							}
							while (index != last);
						}
					}
					finally
					{
						tmp = response;
						SBUtils.__Global.FreeAndNil(ref tmp);
						response = (TElWebDAVMultistatusResponse)tmp;
					}
				}
				if (!__Global.HTTPSuccess(status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
			}
			finally
			{
				tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
				ifHeader = "";
			}
		}

		/// <summary>
		/// Sends the object's own locks as the If header.
		/// </summary>
		public void DeleteObject(TElWebDAVStorageObject Obj, TElWebDAVErrorList Errors = null)
		{
			DeleteObject(Obj.FullURL, Obj.Locks, Errors);
		}

		/// <summary>
		/// Sends COPY with infinite depth. Overwrite is passed through, and the per-resource errors
		/// of a 207 are collected as in DeleteObject.
		/// </summary>
		public void CopyObject(string SrcURL, string DestURL, bool Overwrite = false, TElWebDAVLockList Locks = null, TElWebDAVErrorList Errors = null)
		{
			System.IO.MemoryStream output;
			TElWebDAVMultistatusResponse response;
			TElWebDAVErrorResponse error;
			string ifHeader = null;
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			if (Locks != null)
			{
				ifHeader = Locks.ToIfHeader;
			}
			int status, index;
			// Whether the source is a collection is derived from the SrcURL string alone, not from
			// a server request.
			bool isCollection = SBWebDAVCommon.__Global.CollectionURL(SrcURL);
			output = new System.IO.MemoryStream();
			int last;
			object tmp;
			try
			{
				FHTTPSWebDAVClient.OutputStream = output;
				status = FHTTPSWebDAVClient.Copy(URLEncodeInt(SrcURL), URLEncodeInt(DestURL), SBWebDAVCommon.TSBWebDAVDepth.wddInfinity, Overwrite, isCollection, ifHeader);
				output.Position = 0L;
				if (status == 207 && !(Errors == null))
				{
					response = new TElWebDAVMultistatusResponse();
					response.LoadFromStream(output);
					try
					{
						last = response.Count - 1;
						index = 0;
						if (index <= last)
						{
							last++;
							do
							{
								error = new TElWebDAVErrorResponse(response[index]);
								Errors.Add(error);
								index++;
							}
							while (index != last);
						}
					}
					finally
					{
						tmp = response;
						SBUtils.__Global.FreeAndNil(ref tmp);
						response = (TElWebDAVMultistatusResponse)tmp;
					}
				}
				if (!__Global.HTTPSuccess(status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
			}
			finally
			{
				tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
				ifHeader = "";
			}
		}

		/// <summary>
		/// Uses the destination's locks, not the source's, for the If header.
		/// </summary>
		public void CopyObject(TElWebDAVStorageObject Src, TElWebDAVStorageObject Dest, bool Overwrite = false, TElWebDAVErrorList Errors = null)
		{
			CopyObject(Src.FullURL, Dest.FullURL, Overwrite, Dest.Locks, Errors);
		}

		/// <summary>
		/// Sends MOVE with infinite depth; the If header, 207 error collection and status check
		/// follow the same order as CopyObject.
		/// </summary>
		public void MoveObject(string SrcURL, string DestURL, bool Overwrite = false, TElWebDAVLockList Locks = null, TElWebDAVErrorList Errors = null)
		{
			System.IO.MemoryStream output;
			TElWebDAVMultistatusResponse response;
			TElWebDAVErrorResponse error;
			string ifHeader = null;
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			if (Locks != null)
			{
				ifHeader = Locks.ToIfHeader;
			}
			output = new System.IO.MemoryStream();
			int status, index, last;
			object tmp;
			try
			{
				FHTTPSWebDAVClient.OutputStream = output;
				status = FHTTPSWebDAVClient.Move(URLEncodeInt(SrcURL), URLEncodeInt(DestURL), SBWebDAVCommon.TSBWebDAVDepth.wddInfinity, Overwrite, ifHeader);
				output.Position = 0L;
				if (status == 207 && !(Errors == null))
				{
					response = new TElWebDAVMultistatusResponse();
					response.LoadFromStream(output);
					try
					{
						last = response.Count - 1;
						index = 0;
						if (index <= last)
						{
							last++;
							do
							{
								error = new TElWebDAVErrorResponse(response[index]);
								Errors.Add(error);
								index++;
							}
							while (index != last);
						}
					}
					finally
					{
						tmp = response;
						SBUtils.__Global.FreeAndNil(ref tmp);
						response = (TElWebDAVMultistatusResponse)tmp;
					}
				}
				if (!__Global.HTTPSuccess(status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
			}
			finally
			{
				tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
				ifHeader = "";
			}
		}

		/// <summary>
		/// Both source and destination may be locked, so a clone of the source locks merged with
		/// the destination locks supplies the If header. The clone is freed afterwards and neither
		/// object's list is changed.
		/// </summary>
		public void MoveObject(TElWebDAVStorageObject Src, TElWebDAVStorageObject Dest, bool Overwrite = false, TElWebDAVErrorList Errors = null)
		{
			TElWebDAVLockList locks = Src.Locks.Clone();
			locks.Merge(Dest.Locks);
			try
			{
				MoveObject(Src.FullURL, Dest.FullURL, Overwrite, locks, Errors);
			}
			finally
			{
				object tmp = locks;
				SBUtils.__Global.FreeAndNil(ref tmp);
				locks = (TElWebDAVLockList)tmp;
			}
		}

		/// <summary>
		/// MoveToRename true renames by moving to the parent URL plus NewName without overwrite.
		/// MoveToRename false only sets the DAV displayname property, leaving the URL as it was.
		/// </summary>
		public void Rename(string URL, string NewName, bool MoveToRename = true, TElWebDAVLockList Locks = null)
		{
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			if (MoveToRename)
			{
				try
				{
					MoveObject(URL, SBWebDAVCommon.__Global.URLExtractParent(URL) + NewName, false, Locks, (TElWebDAVErrorList)null);
				}
				catch (SBWebDAVCommon.EElWebDAVClientError ex)
				{
					// A client error whose ErrorCode is 403 is swallowed, so the method returns
					// normally with nothing renamed; any other error propagates.
					if (ex.ErrorCode != 403)
					{
						throw;
					}
				}
			}
			else
			{
				// displayname is set through a single-property PROPPATCH with the same locks.
				SetProperty(URL, new SBWebDAVCommon.TElWebDAVPropertyInfo("DAV:", "displayname", NewName), Locks);
			}
		}

		public void Rename(TElWebDAVStorageObject Obj, string NewName, bool MoveToRename = true)
		{
			Rename(Obj.FullURL, NewName, MoveToRename, Obj.Locks);
		}

		/// <summary>
		/// One PROPPATCH carries both the set and the remove lists; only the HTTP status is checked
		/// and the response body is discarded.
		/// </summary>
		public void ChangeProperties(string URL, SBWebDAVCommon.TElWebDAVPropertyInfoList SetProperties, SBWebDAVCommon.TElWebDAVPropertyInfoList RemoveProperties, TElWebDAVLockList Locks = null)
		{
			System.IO.MemoryStream output;
			string ifHeader = null;
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			if (Locks != null)
			{
				ifHeader = Locks.ToIfHeader;
			}
			output = new System.IO.MemoryStream();
			try
			{
				FHTTPSWebDAVClient.OutputStream = output;
				int status = FHTTPSWebDAVClient.PropPatch(URLEncodeInt(URL), SetProperties, RemoveProperties, ifHeader);
				if (!__Global.HTTPSuccess(status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
			}
			finally
			{
				object tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
				ifHeader = "";
			}
		}

		public void ChangeProperties(TElWebDAVStorageObject Obj, SBWebDAVCommon.TElWebDAVPropertyInfoList SetProperties, SBWebDAVCommon.TElWebDAVPropertyInfoList RemoveProperties)
		{
			ChangeProperties(Obj.FullURL, SetProperties, RemoveProperties, Obj.Locks);
		}

		/// <summary>
		/// Wraps PropInfo in a temporary one-item list for a PROPPATCH set with a null remove list.
		/// </summary>
		public void SetProperty(string URL, SBWebDAVCommon.TElWebDAVPropertyInfo PropInfo, TElWebDAVLockList Locks = null)
		{
			System.IO.MemoryStream output;
			SBWebDAVCommon.TElWebDAVPropertyInfoList props;
			string ifHeader = null;
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			if (Locks != null)
			{
				ifHeader = Locks.ToIfHeader;
			}
			output = new System.IO.MemoryStream();
			props = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
			try
			{
				props.Add(PropInfo);
				FHTTPSWebDAVClient.OutputStream = output;
				int status = FHTTPSWebDAVClient.PropPatch(URLEncodeInt(URL), props, null, ifHeader);
				if (!__Global.HTTPSuccess(status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
			}
			finally
			{
				object tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
				tmp = props;
				SBUtils.__Global.FreeAndNil(ref tmp);
				props = (SBWebDAVCommon.TElWebDAVPropertyInfoList)tmp;
				ifHeader = "";
			}
		}

		public void SetProperty(TElWebDAVStorageObject Obj, SBWebDAVCommon.TElWebDAVPropertyInfo PropInfo)
		{
			SetProperty(Obj.FullURL, PropInfo, Obj.Locks);
		}

		/// <summary>
		/// Mirror of SetProperty: the one-item list goes in the remove slot and the set slot is
		/// null.
		/// </summary>
		public void RemoveProperty(string URL, SBWebDAVCommon.TElWebDAVPropertyInfo PropInfo, TElWebDAVLockList Locks = null)
		{
			System.IO.MemoryStream output;
			SBWebDAVCommon.TElWebDAVPropertyInfoList props;
			string ifHeader = null;
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			if (Locks != null)
			{
				ifHeader = Locks.ToIfHeader;
			}
			output = new System.IO.MemoryStream();
			props = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
			try
			{
				props.Add(PropInfo);
				FHTTPSWebDAVClient.OutputStream = output;
				int status = FHTTPSWebDAVClient.PropPatch(URLEncodeInt(URL), null, props, ifHeader);
				if (!__Global.HTTPSuccess(status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
			}
			finally
			{
				object tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
				tmp = props;
				SBUtils.__Global.FreeAndNil(ref tmp);
				props = (SBWebDAVCommon.TElWebDAVPropertyInfoList)tmp;
				ifHeader = "";
			}
		}

		public void RemoveProperty(TElWebDAVStorageObject Obj, SBWebDAVCommon.TElWebDAVPropertyInfo PropInfo)
		{
			RemoveProperty(Obj.FullURL, PropInfo, Obj.Locks);
		}

		/// <summary>
		/// Fills values for the properties already in Properties from a depth-zero PROPFIND. Only
		/// the first response element is read, and returned names the caller did not request are
		/// ignored. Each matched property takes the status text of its propstat. Its value is the
		/// plain text when the element holds one text node, otherwise the element's OuterXML, which
		/// lets the ACL and address book helpers parse it again.
		/// </summary>
		public void ReadProperties(string URL, SBWebDAVCommon.TElWebDAVPropertyInfoList Properties)
		{
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			System.IO.MemoryStream output = new System.IO.MemoryStream();
			TElWebDAVMultistatusResponse response = new TElWebDAVMultistatusResponse();
			SBWebDAVCommon.TElWebDAVPropertyInfo prop;
			SBXMLCore.TElXMLDOMNode node, propNode;
			SBXMLCore.TElXMLDOMElement elem, hrefElem;
			string propStatus;
			try
			{
				FHTTPSWebDAVClient.OutputStream = output;
				int status = FHTTPSWebDAVClient.PropFind(URLEncodeInt(URL), Properties, false, SBWebDAVCommon.TSBWebDAVDepth.wddZero);
				// Only 207 Multi-Status is accepted; any other status, including 200, throws.
				if (status != 207)
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
				output.Position = 0L;
				response.LoadFromStream(output);
				if (response.Count == 0)
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
				}
				// A response may hold several propstat blocks, e.g. one with 200 for found
				// properties and one with 404 for missing ones; each block stamps its own status
				// on its properties.
				for (node = response[0].FirstChild; node != null; node = node.NextSibling)
				{
					if (node.LocalName == "propstat")
					{
						elem = SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "status");
						if (elem == null)
						{
							throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
						}
						propStatus = elem.TextContent;
						elem = SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "prop");
						if (elem == null)
						{
							throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
						}
						for (propNode = elem.FirstChild; propNode != null; propNode = propNode.NextSibling)
						{
							prop = Properties.Find(propNode.NamespaceURI, propNode.LocalName);
							if (prop != null)
							{
								prop.Status = propStatus;
								// NodeType 3 is a DOM text node: <displayname>Docs</displayname>
								// yields 'Docs', while <resourcetype><collection/></resourcetype>
								// yields the whole element's markup.
								if ((propNode as SBXMLCore.TElXMLDOMElement).ChildNodes.Length == 1 && (propNode as SBXMLCore.TElXMLDOMElement).ChildNodes[0].NodeType == 3)
								{
									prop.Value = (propNode as SBXMLCore.TElXMLDOMElement).TextContent;
								}
								else
								{
									prop.Value = (propNode as SBXMLCore.TElXMLDOMElement).OuterXML;
								}
								hrefElem = SBXMLUtils.__Global.FindChildElementByLocalName(propNode as SBXMLCore.TElXMLDOMElement, "href");
								if (hrefElem != null)
								{
									// Href children are also copied into prop.Hrefs, which
									// principal discovery and the ACL helpers read.
									__Global.HrefsToList(propNode as SBXMLCore.TElXMLDOMElement, prop.Hrefs, true);
								}
							}
						}
					}
				}
			}
			finally
			{
				object tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
				tmp = response;
				SBUtils.__Global.FreeAndNil(ref tmp);
				response = (TElWebDAVMultistatusResponse)tmp;
				propStatus = "";
			}
		}

		public void ReadProperties(TElWebDAVStorageObject Obj, SBWebDAVCommon.TElWebDAVPropertyInfoList Properties)
		{
			ReadProperties(Obj.FullURL, Properties);
		}

		/// <summary>
		/// Reads one DAV: property and returns a clone the caller owns, since the temporary list is
		/// freed on exit. A property the server leaves out still comes back, with its initial empty
		/// value.
		/// </summary>
		public SBWebDAVCommon.TElWebDAVPropertyInfo ReadProperty(string URL, string PropName)
		{
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			SBWebDAVCommon.TElWebDAVPropertyInfoList props = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
			try
			{
				props.Add(new SBWebDAVCommon.TElWebDAVPropertyInfo("DAV:", PropName, ""));
				ReadProperties(URL, props);
				// The clone is made before the finally block frees the list and the original
				// entry.
				return props[0].Clone();
			}
			finally
			{
				object tmp = props;
				SBUtils.__Global.FreeAndNil(ref tmp);
				props = (SBWebDAVCommon.TElWebDAVPropertyInfoList)tmp;
			}
		}

		public SBWebDAVCommon.TElWebDAVPropertyInfo ReadProperty(TElWebDAVStorageObject Obj, string PropName)
		{
			SBWebDAVCommon.TElWebDAVPropertyInfo result = ReadProperty(Obj.FullURL, PropName);
			return result;
		}

		/// <summary>
		/// Sends a PROPFIND without a property list at depth zero and appends one empty-valued
		/// entry per property name returned. It needs exactly one response element with propstat
		/// and prop children. Only the first propstat is read, and entries are added without
		/// checking for duplicates already in Properties.
		/// </summary>
		public void GetSupportedProperties(string URL, SBWebDAVCommon.TElWebDAVPropertyInfoList Properties)
		{
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			System.IO.MemoryStream output = new System.IO.MemoryStream();
			TElWebDAVMultistatusResponse response = new TElWebDAVMultistatusResponse();
			try
			{
				FHTTPSWebDAVClient.OutputStream = output;
				int status = FHTTPSWebDAVClient.PropFind(URLEncodeInt(URL), SBWebDAVCommon.TSBWebDAVDepth.wddZero);
				if (!__Global.HTTPSuccess(status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
				output.Position = 0L;
				response.LoadFromStream(output);
				// More than one response element, e.g. from a collection answering for its
				// members, is treated as malformed.
				if (response.Count != 1)
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
				}
				SBXMLCore.TElXMLDOMNode node;
				SBXMLCore.TElXMLDOMElement elem = SBXMLUtils.__Global.FindChildElementByLocalName(response[0] as SBXMLCore.TElXMLDOMElement, "propstat");
				if (elem == null)
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
				}
				elem = SBXMLUtils.__Global.FindChildElementByLocalName(elem, "prop");
				if (elem == null)
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
				}
				for (node = elem.FirstChild; node != null; node = node.NextSibling)
				{
					SBWebDAVCommon.TElWebDAVPropertyInfo prop = new SBWebDAVCommon.TElWebDAVPropertyInfo(node.NamespaceURI, node.LocalName, "");
					Properties.Add(prop);
				}
			}
			finally
			{
				object tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
				tmp = response;
				SBUtils.__Global.FreeAndNil(ref tmp);
				response = (TElWebDAVMultistatusResponse)tmp;
			}
		}

		/// <summary>
		/// This overload also reads values, because it delegates to ReadSupportedProperties rather
		/// than GetSupportedProperties.
		/// </summary>
		public void GetSupportedProperties(TElWebDAVStorageObject Obj, SBWebDAVCommon.TElWebDAVPropertyInfoList Properties)
		{
			ReadSupportedProperties(Obj.FullURL, Properties);
		}

		/// <summary>
		/// Two round trips: the names first, then their values through ReadProperties.
		/// </summary>
		public void ReadSupportedProperties(string URL, SBWebDAVCommon.TElWebDAVPropertyInfoList Properties)
		{
			GetSupportedProperties(URL, Properties);
			ReadProperties(URL, Properties);
		}

		public void ReadSupportedProperties(TElWebDAVStorageObject Obj, SBWebDAVCommon.TElWebDAVPropertyInfoList Properties)
		{
			ReadSupportedProperties(Obj.FullURL, Properties);
		}

		/// <summary>
		/// Sends a PROPFIND at depth one and merges only the first response element into
		/// Properties. Unlike ReadProperties, names missing from the list are added. The value is
		/// the text content, or InnerXML when that text is empty; e.g.
		/// &lt;resourcetype&gt;&lt;collection/&gt;&lt;/resourcetype&gt; has no text, so the value
		/// becomes '&lt;collection/&gt;'.
		/// </summary>
		public void ReadAllProperties(string URL, SBWebDAVCommon.TElWebDAVPropertyInfoList Properties)
		{
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			System.IO.MemoryStream output = new System.IO.MemoryStream();
			TElWebDAVMultistatusResponse response = new TElWebDAVMultistatusResponse();
			SBWebDAVCommon.TElWebDAVPropertyInfo prop;
			SBXMLCore.TElXMLDOMNode node, propNode;
			SBXMLCore.TElXMLDOMElement elem, hrefElem;
			string propStatus;
			try
			{
				FHTTPSWebDAVClient.OutputStream = output;
				// Exactly 207 is required, as in ReadProperties.
				int status = FHTTPSWebDAVClient.PropFind(URLEncodeInt(URL), Properties, true, SBWebDAVCommon.TSBWebDAVDepth.wddOne);
				if (status != 207)
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
				output.Position = 0L;
				response.LoadFromStream(output);
				if (response.Count == 0)
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
				}
				for (node = response[0].FirstChild; node != null; node = node.NextSibling)
				{
					if (node.LocalName == "propstat")
					{
						elem = SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "status");
						if (elem == null)
						{
							throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
						}
						propStatus = elem.TextContent;
						elem = SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "prop");
						if (elem == null)
						{
							throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
						}
						for (propNode = elem.FirstChild; propNode != null; propNode = propNode.NextSibling)
						{
							prop = Properties.Find(propNode.NamespaceURI, propNode.LocalName);
							if (prop == null)
							{
								prop = new SBWebDAVCommon.TElWebDAVPropertyInfo(propNode.NamespaceURI, propNode.LocalName, "");
								Properties.Add(prop);
							}
							prop.Status = propStatus;
							prop.Value = (propNode as SBXMLCore.TElXMLDOMElement).TextContent;
							string value = prop.Value;
							int valueLength;
							if (value != null)
							{
								valueLength = value.Length;
							}
							else
							{
								valueLength = 0;
							}
							if (valueLength == 0)
							{
								prop.Value = (propNode as SBXMLCore.TElXMLDOMElement).InnerXML;
							}
							hrefElem = SBXMLUtils.__Global.FindChildElementByLocalName(propNode as SBXMLCore.TElXMLDOMElement, "href");
							if (hrefElem != null)
							{
								__Global.HrefsToList(propNode as SBXMLCore.TElXMLDOMElement, prop.Hrefs, true);
							}
						}
					}
				}
			}
			finally
			{
				object tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
				tmp = response;
				SBUtils.__Global.FreeAndNil(ref tmp);
				response = (TElWebDAVMultistatusResponse)tmp;
				propStatus = "";
			}
		}

		public void ReadAllProperties(TElWebDAVStorageObject Obj, SBWebDAVCommon.TElWebDAVPropertyInfoList Properties)
		{
			ReadAllProperties(Obj.FullURL, Properties);
		}

		public void Upload(string FilePath, TElWebDAVLockList Locks = null, TElWebDAVErrorList Errors = null)
		{
			Upload(FilePath, FBaseURL + System.IO.Path.GetFileName(FilePath), Locks, Errors);
		}

		/// <summary>
		/// Only a collection can be the target folder; the file name is appended to its FullURL.
		/// </summary>
		public void Upload(string FilePath, TElWebDAVStorageObject Dest, TElWebDAVErrorList Errors = null)
		{
			if (!Dest.Collection)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178433, "Collection object or URL is expected as a parameter");
			}
			Upload(FilePath, Dest.FullURL + System.IO.Path.GetFileName(FilePath), Dest.Locks, Errors);
		}

		/// <summary>
		/// Streams the file with PUT, opened read-only with shared read access. Here the success
		/// check comes before the 207 parsing, so errors are collected only when the status passes
		/// HTTPSuccess.
		/// </summary>
		public void Upload(string FilePath, string DestURL, TElWebDAVLockList Locks = null, TElWebDAVErrorList Errors = null)
		{
			System.IO.FileStream file;
			System.IO.MemoryStream output;
			TElWebDAVMultistatusResponse response;
			TElWebDAVErrorResponse error;
			string ifHeader = null;
			if (1u - SBUtils.__Global.GetTimeLen() != 0u)
			{
				__Global.TickCounter();
			}
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			if (Locks != null)
			{
				ifHeader = Locks.ToIfHeader;
			}
			// Opened before the try block; if opening fails nothing has been allocated that needs
			// freeing.
			file = new System.IO.FileStream(FilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
			output = new System.IO.MemoryStream();
			int status, index, last;
			object tmp;
			try
			{
				FHTTPSWebDAVClient.OutputStream = output;
				status = FHTTPSWebDAVClient.Put(URLEncodeInt(DestURL), (System.IO.Stream)file, false, ifHeader);
				output.Position = 0L;
				if (!__Global.HTTPSuccess(status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
				if (status == 207 && !(Errors == null))
				{
					response = new TElWebDAVMultistatusResponse();
					response.LoadFromStream(output);
					try
					{
						last = response.Count - 1;
						index = 0;
						if (index <= last)
						{
							last++;
							do
							{
								error = new TElWebDAVErrorResponse(response[index]);
								Errors.Add(error);
								index++;
							}
							while (index != last);
						}
					}
					finally
					{
						tmp = response;
						SBUtils.__Global.FreeAndNil(ref tmp);
						response = (TElWebDAVMultistatusResponse)tmp;
					}
				}
			}
			finally
			{
				tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
				tmp = file;
				SBUtils.__Global.FreeAndNil(ref tmp);
				file = (System.IO.FileStream)tmp;
				ifHeader = "";
			}
		}

		/// <summary>
		/// A RestartFrom above -1 makes the PUT a partial write: RestartFrom 100 with Count 50 sets
		/// the content range to 100..149. The range fields live on the shared HTTP client and are
		/// reset to -1 in finally so later requests carry no range.
		/// </summary>
		public void Upload(byte[] Buffer, int StartIndex, int Count, string DestURL, long RestartFrom = -1L, TElWebDAVLockList Locks = null, TElWebDAVErrorList Errors = null)
		{
			System.IO.MemoryStream output;
			TElWebDAVMultistatusResponse response;
			TElWebDAVErrorResponse error;
			string ifHeader = null;
			if (1u - SBUtils.__Global.GetTimeLen() != 0u)
			{
				__Global.TickCounter();
			}
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			if (Locks != null)
			{
				ifHeader = Locks.ToIfHeader;
			}
			if (RestartFrom > -1L)
			{
				FHTTPSWebDAVClient.RequestParameters.ContentRangeStart = RestartFrom;
				FHTTPSWebDAVClient.RequestParameters.ContentRangeEnd = RestartFrom + Count - 1L;
			}
			output = new System.IO.MemoryStream();
			int status, index, last;
			object tmp;
			try
			{
				FHTTPSWebDAVClient.OutputStream = output;
				status = FHTTPSWebDAVClient.Put(URLEncodeInt(DestURL), Buffer, StartIndex, Count, ifHeader);
				output.Position = 0L;
				if (!__Global.HTTPSuccess(status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
				if (status == 207 && !(Errors == null))
				{
					response = new TElWebDAVMultistatusResponse();
					response.LoadFromStream(output);
					try
					{
						last = response.Count - 1;
						index = 0;
						if (index <= last)
						{
							last++;
							do
							{
								error = new TElWebDAVErrorResponse(response[index]);
								Errors.Add(error);
								index++;
							}
							while (index != last);
						}
					}
					finally
					{
						tmp = response;
						SBUtils.__Global.FreeAndNil(ref tmp);
						response = (TElWebDAVMultistatusResponse)tmp;
					}
				}
			}
			finally
			{
				FHTTPSWebDAVClient.RequestParameters.ContentRangeStart = -1L;
				FHTTPSWebDAVClient.RequestParameters.ContentRangeEnd = -1L;
				tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
				ifHeader = "";
			}
		}

		/// <summary>
		/// Byte data can only go to a document; a collection object throws before any request.
		/// </summary>
		public void Upload(byte[] Buffer, int StartIndex, int Count, TElWebDAVStorageObject Dest, long RestartFrom = -1L, TElWebDAVErrorList Errors = null)
		{
			if (Dest.Collection)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178434, "Document object or URL is expected as a parameter");
			}
			Upload(Buffer, StartIndex, Count, Dest.FullURL, RestartFrom, Dest.Locks, Errors);
		}

		/// <summary>
		/// RestartFrom may not exceed Stream.Length; a value equal to the length passes the check.
		/// When given, the stream is positioned there and the range runs to its end: length 1000
		/// with RestartFrom 400 sends bytes 400..999 with the content range 400..999.
		/// </summary>
		public void Upload(System.IO.Stream Stream, string DestURL, long RestartFrom = -1L, TElWebDAVLockList Locks = null, TElWebDAVErrorList Errors = null)
		{
			System.IO.MemoryStream output;
			TElWebDAVMultistatusResponse response;
			TElWebDAVErrorResponse error;
			string ifHeader = null;
			if (1u - SBUtils.__Global.GetTimeLen() != 0u)
			{
				__Global.TickCounter();
			}
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			if (Locks != null)
			{
				ifHeader = Locks.ToIfHeader;
			}
			// The length check runs before any stream or client state is changed.
			if (RestartFrom > Stream.Length)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178438, "Resume offset %d is too large", (int)RestartFrom);
			}
			if (RestartFrom > -1L)
			{
				Stream.Position = RestartFrom;
				FHTTPSWebDAVClient.RequestParameters.ContentRangeStart = RestartFrom;
				FHTTPSWebDAVClient.RequestParameters.ContentRangeEnd = Stream.Length - 1L;
			}
			output = new System.IO.MemoryStream();
			int status, index, last;
			object tmp;
			try
			{
				FHTTPSWebDAVClient.OutputStream = output;
				status = FHTTPSWebDAVClient.Put(URLEncodeInt(DestURL), Stream, false, ifHeader);
				output.Position = 0L;
				if (!__Global.HTTPSuccess(status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
				if (status == 207 && !(Errors == null))
				{
					response = new TElWebDAVMultistatusResponse();
					response.LoadFromStream(output);
					try
					{
						last = response.Count - 1;
						index = 0;
						if (index <= last)
						{
							last++;
							do
							{
								error = new TElWebDAVErrorResponse(response[index]);
								Errors.Add(error);
								index++;
							}
							while (index != last);
						}
					}
					finally
					{
						tmp = response;
						SBUtils.__Global.FreeAndNil(ref tmp);
						response = (TElWebDAVMultistatusResponse)tmp;
					}
				}
			}
			finally
			{
				FHTTPSWebDAVClient.RequestParameters.ContentRangeStart = -1L;
				FHTTPSWebDAVClient.RequestParameters.ContentRangeEnd = -1L;
				tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
				ifHeader = "";
			}
		}

		public void Upload(System.IO.Stream Stream, TElWebDAVStorageObject Dest, long RestartFrom = -1L, TElWebDAVErrorList Errors = null)
		{
			if (Dest.Collection)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178434, "Document object or URL is expected as a parameter");
			}
			Upload(Stream, Dest.FullURL, RestartFrom, Dest.Locks, Errors);
		}

		/// <summary>
		/// An explicit Locks list takes precedence over the object's own locks.
		/// </summary>
		public void UploadDynamic(TElWebDAVStorageObject Dest, TElWebDAVLockList Locks = null, TElWebDAVErrorList Errors = null)
		{
			if (Locks != null)
			{
				UploadDynamic(Dest.FullURL, Locks, Errors);
			}
			else
			{
				UploadDynamic(Dest.FullURL, Dest.Locks, Errors);
			}
		}

		public void UploadDynamic(string DestURL, TElWebDAVLockList Locks = null, TElWebDAVErrorList Errors = null)
		{
			UploadDynamic(DestURL, -1L, Locks, Errors);
		}

		/// <summary>
		/// The body is produced by the caller's OnDynamicDataNeeded handler while Put runs;
		/// ContentLength -1, the default, is passed through unchanged. This Put overload takes no
		/// lock argument, so the If header is added as a raw custom header instead.
		/// </summary>
		public void UploadDynamic(string DestURL, long ContentLength, TElWebDAVLockList Locks = null, TElWebDAVErrorList Errors = null)
		{
			if (1u - SBUtils.__Global.GetTimeLen() != 0u)
			{
				__Global.TickCounter();
			}
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			System.IO.MemoryStream output;
			string ifHeader;
			if (Locks != null)
			{
				ifHeader = Locks.ToIfHeader;
			}
			else
			{
				ifHeader = SBStrUtils.__Global.EmptyString;
			}
			output = new System.IO.MemoryStream();
			int index, status;
			TElWebDAVMultistatusResponse response;
			TElWebDAVErrorResponse error;
			int last;
			object tmp;
			try
			{
				if (!SBStrUtils.__Global.StringIsEmpty(ifHeader))
				{
					FHTTPSWebDAVClient.RequestParameters.CustomHeaders.Add("If: " + ifHeader);
				}
				FHTTPSWebDAVClient.OutputStream = output;
				FHTTPSWebDAVClient.OnDynamicDataNeeded += FOnDynamicDataNeeded;
				// The cast picks the base HTTP client's Put(URL, length) overload.
				status = ((SBHTTPSClient.TElHTTPSClient)FHTTPSWebDAVClient).Put(URLEncodeInt(DestURL), ContentLength);
				output.Position = 0L;
				if (!__Global.HTTPSuccess(status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
				if (status == 207 && !(Errors == null))
				{
					response = new TElWebDAVMultistatusResponse();
					response.LoadFromStream(output);
					try
					{
						last = response.Count - 1;
						index = 0;
						if (index <= last)
						{
							last++;
							do
							{
								error = new TElWebDAVErrorResponse(response[index]);
								Errors.Add(error);
								index++;
							}
							while (index != last);
						}
					}
					finally
					{
						tmp = response;
						SBUtils.__Global.FreeAndNil(ref tmp);
						response = (TElWebDAVMultistatusResponse)tmp;
					}
				}
			}
			finally
			{
				// The handler is detached here, so it does not stay attached when Put throws.
				FHTTPSWebDAVClient.OnDynamicDataNeeded -= FOnDynamicDataNeeded;
				// Clear drops every custom header on the shared client, not only the If header
				// added above.
				FHTTPSWebDAVClient.RequestParameters.CustomHeaders.Clear();
				tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
				SBUtils.__Global.ReleaseString(ref ifHeader);
			}
		}

		public void UploadDynamic(TElWebDAVStorageObject Dest, long ContentLength, TElWebDAVLockList Locks = null, TElWebDAVErrorList Errors = null)
		{
			if (Locks != null)
			{
				UploadDynamic(Dest.FullURL, ContentLength, Locks, Errors);
			}
			else
			{
				UploadDynamic(Dest.FullURL, ContentLength, Dest.Locks, Errors);
			}
		}

		/// <summary>
		/// Clearing OutputStream leaves the caller's OnData handler, attached only for this call,
		/// as the sole receiver of the body. Headers and the handler are removed again in finally.
		/// </summary>
		public void DownloadDynamic(string URL, TElWebDAVLockList Locks = null)
		{
			if (1u - SBUtils.__Global.GetTimeLen() != 0u)
			{
				__Global.TickCounter();
			}
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			string ifHeader;
			if (Locks != null)
			{
				ifHeader = Locks.ToIfHeader;
			}
			else
			{
				ifHeader = SBStrUtils.__Global.EmptyString;
			}
			try
			{
				FHTTPSWebDAVClient.OutputStream = null;
				FHTTPSWebDAVClient.OnData += FOnData;
				if (!SBStrUtils.__Global.StringIsEmpty(ifHeader))
				{
					FHTTPSWebDAVClient.RequestParameters.CustomHeaders.Add("If: " + ifHeader);
				}
				int status = FHTTPSWebDAVClient.Get(URLEncodeInt(URL));
				if (!__Global.HTTPSuccess(status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
			}
			finally
			{
				FHTTPSWebDAVClient.OnData -= FOnData;
				FHTTPSWebDAVClient.RequestParameters.CustomHeaders.Clear();
				SBUtils.__Global.ReleaseString(ref ifHeader);
			}
		}

		public void DownloadDynamic(TElWebDAVStorageObject Obj, TElWebDAVLockList Locks = null)
		{
			if (Locks != null)
			{
				DownloadDynamic(Obj.FullURL, Locks);
			}
			else
			{
				DownloadDynamic(Obj.FullURL, Obj.Locks);
			}
		}

		/// <summary>
		/// Overwrite true uses FileMode.Create, which truncates an existing file; false uses
		/// CreateNew, which throws IOException when the file exists. The file is created before the
		/// GET, so a failed request still leaves a file on disk.
		/// </summary>
		public void Download(string URL, string FilePath, bool Overwrite = true)
		{
			if (1u - SBUtils.__Global.GetTimeLen() != 0u)
			{
				__Global.TickCounter();
			}
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			System.IO.FileStream file = default(System.IO.FileStream);
			try
			{
				if (Overwrite)
				{
					file = new System.IO.FileStream(FilePath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
				}
				else
				{
					file = new System.IO.FileStream(FilePath, System.IO.FileMode.CreateNew, System.IO.FileAccess.Write, System.IO.FileShare.None);
				}
				FHTTPSWebDAVClient.OutputStream = file;
				int status = FHTTPSWebDAVClient.Get(URLEncodeInt(URL));
				if (!__Global.HTTPSuccess(status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
			}
			finally
			{
				if (file != null)
				{
					file.Close();
				}
				object tmp = file;
				SBUtils.__Global.FreeAndNil(ref tmp);
				file = (System.IO.FileStream)tmp;
			}
		}

		public void Download(TElWebDAVStorageObject Obj, string FilePath, bool Overwrite = true)
		{
			if (Obj.Collection)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178434, "Document object or URL is expected as a parameter");
			}
			Download(Obj.FullURL, FilePath, Overwrite);
		}

		/// <summary>
		/// With RestartFrom -1 no Range header is sent and the whole resource is fetched.
		/// </summary>
		public void Download(string URL, System.IO.Stream Stream, int Count, long RestartFrom = -1L)
		{
			Download(URL, Stream, Count, RestartFrom, (TElWebDAVLockList)null);
		}

		public void Download(TElWebDAVStorageObject Obj, System.IO.Stream Stream, int Count, long RestartFrom = -1L)
		{
			if (Obj.Collection)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178434, "Document object or URL is expected as a parameter");
			}
			Download(Obj.FullURL, Stream, Count, RestartFrom, (TElWebDAVLockList)null);
		}

		/// <summary>
		/// Writes the body into the caller's stream. RestartFrom picks a byte range: 100 with Count
		/// 50 sends 'Range: bytes=100-149', and Count 0 or less sends 'bytes=100-' for the rest.
		/// The Range and If headers are cleared in finally.
		/// </summary>
		public void Download(string URL, System.IO.Stream Stream, int Count, long RestartFrom, TElWebDAVLockList Locks)
		{
			if (1u - SBUtils.__Global.GetTimeLen() != 0u)
			{
				__Global.TickCounter();
			}
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			string ifHeader;
			if (Locks != null)
			{
				ifHeader = Locks.ToIfHeader;
			}
			else
			{
				ifHeader = SBStrUtils.__Global.EmptyString;
			}
			// The Range header goes in before the try block, and the finally block below still
			// removes it because it clears all custom headers.
			if (RestartFrom > -1L)
			{
				if (Count > 0)
				{
					FHTTPSWebDAVClient.RequestParameters.CustomHeaders.Add("Range: bytes=" + SBStrUtils.__Global.IntToStr(RestartFrom) + "-" + SBStrUtils.__Global.IntToStr(RestartFrom + Count - 1L));
				}
				else
				{
					FHTTPSWebDAVClient.RequestParameters.CustomHeaders.Add("Range: bytes=" + SBStrUtils.__Global.IntToStr(RestartFrom) + "-");
				}
			}
			try
			{
				FHTTPSWebDAVClient.OutputStream = Stream;
				if (!SBStrUtils.__Global.StringIsEmpty(ifHeader))
				{
					FHTTPSWebDAVClient.RequestParameters.CustomHeaders.Add("If: " + ifHeader);
				}
				int status = FHTTPSWebDAVClient.Get(URLEncodeInt(URL));
				if (!__Global.HTTPSuccess(status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
			}
			finally
			{
				FHTTPSWebDAVClient.RequestParameters.CustomHeaders.Clear();
				SBUtils.__Global.ReleaseString(ref ifHeader);
			}
		}

		public void Download(TElWebDAVStorageObject Obj, System.IO.Stream Stream, int Count, long RestartFrom, TElWebDAVLockList Locks)
		{
			if (Obj.Collection)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178434, "Document object or URL is expected as a parameter");
			}
			Download(Obj.FullURL, Stream, Count, RestartFrom, Locks);
		}

		/// <summary>
		/// Overwrites the local file and fetches from the start.
		/// </summary>
		public void DownloadFile(string URL, string LocalFileName)
		{
			DownloadFile(URL, LocalFileName, SBTypes.TSBFileTransferMode.ftmOverwrite);
		}

		public void DownloadFile(string URL, string LocalFileName, SBTypes.TSBFileTransferMode Mode)
		{
			DownloadFile(URL, LocalFileName, Mode, -1L);
		}

		/// <summary>
		/// Opens the local file through the current adapter and hands the stream to DownloadStream.
		/// Skip returns at once if the file exists. AppendToEnd and Resume open an existing file
		/// with a different mode value, and all other cases create it. For Resume with a
		/// RestartFrom, a local file shorter than RestartFrom is closed and rejected before any
		/// request.
		/// </summary>
		public void DownloadFile(string URL, string LocalFileName, SBTypes.TSBFileTransferMode Mode, long RestartFrom)
		{
			System.IO.Stream stream = null;
			SBCustomFSAdapter.TElCustomFileSystemAdapter adapter = CurrentFSAdapter();
			if (Mode == SBTypes.TSBFileTransferMode.ftmSkip && adapter.FileExists(LocalFileName))
			{
				return;
			}
			int res;
			SBTypes.TSBFileTransferMode mode = Mode;
			int appendOrResume;
			if (mode == SBTypes.TSBFileTransferMode.ftmAppendToEnd || mode == SBTypes.TSBFileTransferMode.ftmResume)
			{
				appendOrResume = 1;
			}
			else
			{
				appendOrResume = 0;
			}
			object tmp;
			// Every mode other than AppendToEnd and Resume takes this branch, and so do those two
			// when the local file does not exist yet.
			if (appendOrResume == 0 || !adapter.FileExists(LocalFileName))
			{
				res = adapter.GetFileStream(LocalFileName, 4u, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref stream);
				if (res != 0)
				{
					SBCustomFSAdapter.__Global.RaiseVFSAdapterError(res, LocalFileName);
				}
			}
			else if (Mode == SBTypes.TSBFileTransferMode.ftmAppendToEnd)
			{
				res = adapter.GetFileStream(LocalFileName, 10u, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref stream);
				if (res != 0)
				{
					SBCustomFSAdapter.__Global.RaiseVFSAdapterError(res, LocalFileName);
				}
			}
			else if (Mode == SBTypes.TSBFileTransferMode.ftmResume)
			{
				res = adapter.GetFileStream(LocalFileName, 10u, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref stream);
				if (res != 0)
				{
					SBCustomFSAdapter.__Global.RaiseVFSAdapterError(res, LocalFileName);
				}
				// E.g. a 300-byte local file with RestartFrom 400 throws, while RestartFrom 300
				// passes.
				if (RestartFrom != -1L && adapter.FileGetSize(stream) < RestartFrom)
				{
					stream.Close();
					tmp = stream;
					SBUtils.__Global.FreeAndNil(ref tmp);
					stream = (System.IO.Stream)tmp;
					throw new SBWebDAVCommon.EElWebDAVClientError(178438, "Resume offset %d is too large", (int)RestartFrom);
				}
			}
			else
			{
				return;
			}
			try
			{
				// The stream is closed and freed in finally even when the download fails.
				DownloadStream(URL, stream, Mode, RestartFrom);
			}
			finally
			{
				stream.Close();
				tmp = stream;
				SBUtils.__Global.FreeAndNil(ref tmp);
				stream = (System.IO.Stream)tmp;
			}
		}

		public void DownloadStream(string URL, System.IO.Stream LocalStream, SBTypes.TSBFileTransferMode Mode)
		{
			DownloadStream(URL, LocalStream, Mode, -1L);
		}

		/// <summary>
		/// AppendToEnd seeks to the end and fetches the whole remote file with no Range header.
		/// Resume takes the remote size from GetFileSize, throwing on -1, and resumes from
		/// RestartFrom or the local length, asking only for the missing tail. Example: remote 1000
		/// bytes, local 400, RestartFrom -1 gives offset 400, a seek to the end, and 'Range:
		/// bytes=400-999'.
		/// </summary>
		public void DownloadStream(string URL, System.IO.Stream LocalStream, SBTypes.TSBFileTransferMode Mode, long RestartFrom)
		{
			if (1u - SBUtils.__Global.GetTimeLen() != 0u)
			{
				__Global.TickCounter();
			}
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			long offset = 0L;
			long remoteSize = 0L;
			// Other modes leave the stream position unchanged and fetch everything.
			if (Mode == SBTypes.TSBFileTransferMode.ftmAppendToEnd)
			{
				LocalStream.Seek(0L, System.IO.SeekOrigin.End);
			}
			else if (Mode == SBTypes.TSBFileTransferMode.ftmResume)
			{
				remoteSize = GetFileSize(URL);
				if (remoteSize == -1L)
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178437, "Can not read file size");
				}
				if (RestartFrom != -1L)
				{
					offset = RestartFrom;
				}
				else
				{
					offset = LocalStream.Length;
				}
				// An offset beyond the local data would leave a gap in the file, so it is refused.
				if (offset > LocalStream.Length)
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178438, "Resume offset %d is too large", (int)offset);
				}
				if (RestartFrom != -1L)
				{
					LocalStream.Seek(RestartFrom, System.IO.SeekOrigin.Begin);
				}
				else
				{
					LocalStream.Seek(0L, System.IO.SeekOrigin.End);
				}
			}
			FHTTPSWebDAVClient.OutputStream = LocalStream;
			// Offset 0 means nothing is held locally, so a plain GET fetches the whole file.
			if (Mode == SBTypes.TSBFileTransferMode.ftmResume && offset > 0L)
			{
				FHTTPSWebDAVClient.RequestParameters.CustomHeaders.Add("Range: bytes=" + SBStrUtils.__Global.IntToStr(offset) + "-" + SBStrUtils.__Global.IntToStr(remoteSize - 1L));
			}
			int status;
			try
			{
				status = FHTTPSWebDAVClient.Get(URLEncodeInt(URL));
			}
			finally
			{
				// Headers are cleared before the status check, so a failed request cannot carry
				// the Range header into the next call.
				FHTTPSWebDAVClient.RequestParameters.CustomHeaders.Clear();
			}
			if (!__Global.HTTPSuccess(status))
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
			}
		}

		/// <summary>
		/// Overwrite mode with no restart offset.
		/// </summary>
		public void UploadFile(string LocalFileName, string URL, TElWebDAVLockList Locks, TElWebDAVErrorList Errors)
		{
			UploadFile(LocalFileName, URL, SBTypes.TSBFileTransferMode.ftmOverwrite, -1L, Locks, Errors);
		}

		public void UploadFile(string LocalFileName, string URL, SBTypes.TSBFileTransferMode Mode, TElWebDAVLockList Locks, TElWebDAVErrorList Errors)
		{
			UploadFile(LocalFileName, URL, Mode, -1L, Locks, Errors);
		}

		/// <summary>
		/// Opens the local file through the current adapter with mode value 1u and delegates to
		/// UploadStream; the stream is closed and freed afterwards even if the upload fails.
		/// </summary>
		public void UploadFile(string LocalFileName, string URL, SBTypes.TSBFileTransferMode Mode, long RestartFrom, TElWebDAVLockList Locks, TElWebDAVErrorList Errors)
		{
			System.IO.Stream stream = null;
			int res;
			SBCustomFSAdapter.TElCustomFileSystemAdapter adapter = CurrentFSAdapter();
			res = adapter.GetFileStream(LocalFileName, 1u, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref stream);
			if (res != 0)
			{
				SBCustomFSAdapter.__Global.RaiseVFSAdapterError(res, LocalFileName);
			}
			try
			{
				UploadStream(stream, URL, Mode, RestartFrom, Locks, Errors);
			}
			finally
			{
				stream.Close();
				object tmp = stream;
				SBUtils.__Global.FreeAndNil(ref tmp);
				stream = (System.IO.Stream)tmp;
			}
		}

		public void UploadStream(System.IO.Stream LocalStream, string URL, SBTypes.TSBFileTransferMode Mode, TElWebDAVLockList Locks, TElWebDAVErrorList Errors)
		{
			UploadStream(LocalStream, URL, Mode, -1L, Locks, Errors);
		}

		/// <summary>
		/// Resume, AppendToEnd and Skip first probe the remote size with GetFileSize; a failed
		/// probe the default handler does not rethrow counts as -1, meaning no remote file, and the
		/// whole stream is sent. When a remote file exists: Skip uploads nothing, AppendToEnd
		/// writes the stream after the remote end, and Resume sends only the part beyond the
		/// offset.
		/// </summary>
		public void UploadStream(System.IO.Stream LocalStream, string URL, SBTypes.TSBFileTransferMode Mode, long RestartFrom, TElWebDAVLockList Locks, TElWebDAVErrorList Errors)
		{
			System.IO.MemoryStream output;
			TElWebDAVMultistatusResponse response;
			TElWebDAVErrorResponse error;
			string ifHeader = null;
			if (1u - SBUtils.__Global.GetTimeLen() != 0u)
			{
				__Global.TickCounter();
			}
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			if (Locks != null)
			{
				ifHeader = Locks.ToIfHeader;
			}
			long remoteSize;
			bool needUpload = true;
			long offset = 0L;
			int status, index;
			if ((Mode == SBTypes.TSBFileTransferMode.ftmResume || Mode == SBTypes.TSBFileTransferMode.ftmAppendToEnd || Mode == SBTypes.TSBFileTransferMode.ftmSkip) || Mode == SBTypes.TSBFileTransferMode.ftmResume)
			{
				try
				{
					remoteSize = GetFileSize(URL);
				}
				catch (System.Exception ex)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
					{
						throw;
					}
					remoteSize = -1L;
				}
				if (remoteSize != -1L)
				{
					if (Mode == SBTypes.TSBFileTransferMode.ftmSkip)
					{
						needUpload = false;
					}
					else if (Mode == SBTypes.TSBFileTransferMode.ftmAppendToEnd)
					{
						offset = remoteSize;
						needUpload = true;
					}
					else if (Mode == SBTypes.TSBFileTransferMode.ftmResume)
					{
						// Resume example: remote 400, local 1000, RestartFrom -1 gives offset 400
						// and needUpload true; a local length of 400 or less makes needUpload
						// false and the method returns. A RestartFrom above the remote size
						// throws.
						needUpload = LocalStream.Length > remoteSize;
						if (RestartFrom == -1L)
						{
							offset = remoteSize;
						}
						else
						{
							offset = RestartFrom;
						}
						if (offset > remoteSize)
						{
							throw new SBWebDAVCommon.EElWebDAVClientError(178438, "Resume offset %d is too large", (int)offset);
						}
						if (offset != 0L)
						{
							LocalStream.Position = offset;
						}
					}
				}
			}
			if (!needUpload)
			{
				return;
			}
			// AppendToEnd with remote 400 and local 1000 sets the range 400..1399 and sends the
			// whole stream. Resume, with the stream already at position 400, gets
			// 400..(400+1000-400-1) = 400..999.
			if (offset > 0L)
			{
				if (Mode == SBTypes.TSBFileTransferMode.ftmAppendToEnd)
				{
					FHTTPSWebDAVClient.RequestParameters.ContentRangeStart = offset;
					FHTTPSWebDAVClient.RequestParameters.ContentRangeEnd = offset + LocalStream.Length - 1L;
				}
				else if (Mode == SBTypes.TSBFileTransferMode.ftmResume)
				{
					FHTTPSWebDAVClient.RequestParameters.ContentRangeStart = offset;
					FHTTPSWebDAVClient.RequestParameters.ContentRangeEnd = offset + LocalStream.Length - LocalStream.Position - 1L;
				}
			}
			output = new System.IO.MemoryStream();
			int last;
			object tmp;
			try
			{
				FHTTPSWebDAVClient.OutputStream = output;
				status = FHTTPSWebDAVClient.Put(URLEncodeInt(URL), LocalStream, false, ifHeader);
				output.Position = 0L;
				if (!__Global.HTTPSuccess(status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
				if (status == 207 && !(Errors == null))
				{
					response = new TElWebDAVMultistatusResponse();
					try
					{
						response.LoadFromStream(output);
						last = response.Count - 1;
						index = 0;
						if (index <= last)
						{
							last++;
							do
							{
								error = new TElWebDAVErrorResponse(response[index]);
								Errors.Add(error);
								index++;
							}
							while (index != last);
						}
					}
					finally
					{
						tmp = response;
						SBUtils.__Global.FreeAndNil(ref tmp);
						response = (TElWebDAVMultistatusResponse)tmp;
					}
				}
			}
			finally
			{
				tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
				// ContentRangeFullSize is reset as well, so the shared client keeps no range state
				// for the next request.
				FHTTPSWebDAVClient.RequestParameters.ContentRangeStart = -1L;
				FHTTPSWebDAVClient.RequestParameters.ContentRangeEnd = -1L;
				FHTTPSWebDAVClient.RequestParameters.ContentRangeFullSize = -1L;
				ifHeader = "";
			}
		}

		/// <summary>
		/// Asks the HTTP client to abort the request in progress; exceptions are dropped unless the
		/// default handler asks for a rethrow.
		/// </summary>
		public void CancelRequest()
		{
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			try
			{
				FHTTPSWebDAVClient.CancelRequest();
			}
			catch (System.Exception ex)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
				{
					throw;
				}
			}
		}

		public string GetFullURL(string URL)
		{
			string prefix = SBStrUtils.__Global.StringToLower(SBStrUtils.__Global.StringSubstring(URL, 0, 4));
			string result;
			if (SBStrUtils.__Global.StringEquals(prefix, "http"))
			{
				result = URL;
			}
			else
			{
				result = FServerURL + URL;
			}
			SBUtils.__Global.ReleaseString(ref prefix);
			return result;
		}

		/// <summary>
		/// Tries the getcontentlength property first. A propstat status that CheckStatusCode
		/// rejects throws; a missing or unparsable value falls back to the HEAD request in
		/// GetFileSize2, whose -1 is returned when it finds no Content-Length either.
		/// </summary>
		public long GetFileSize(string URL)
		{
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			SBWebDAVCommon.TElWebDAVPropertyInfoList props;
			SBWebDAVCommon.TElWebDAVPropertyInfo prop;
			long result = -1L;
			props = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
			try
			{
				props.Add(new SBWebDAVCommon.TElWebDAVPropertyInfo("DAV:", "getcontentlength", ""));
				ReadProperties(URL, props);
				prop = props[0];
				if (!SBWebDAVCommon.__Global.CheckStatusCode(prop.Status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178436, "Status code error: %s", prop.Status);
				}
				try
				{
					result = SBStrUtils.__Global.StrToInt64(prop.Value);
				}
				catch (System.Exception ex)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
					{
						throw;
					}
					result = -1L;
				}
			}
			finally
			{
				object tmp = props;
				SBUtils.__Global.FreeAndNil(ref tmp);
				props = (SBWebDAVCommon.TElWebDAVPropertyInfoList)tmp;
			}
			// -1 here means the PROPFIND gave no number, so a HEAD request is tried next.
			if (result == -1L)
			{
				result = GetFileSize2(URL);
			}
			return result;
		}

		public long GetFileSize(TElWebDAVStorageObject Obj)
		{
			long result = GetFileSize(Obj.FullURL);
			return result;
		}

		/// <summary>
		/// Classifies by substring: a resourcetype value containing 'collection' means a directory,
		/// any other value a file. A rejected propstat status throws instead of returning
		/// sftUnknown.
		/// </summary>
		public SBCustomFSAdapter.TSBFileType GetResourceType(string URL)
		{
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			SBWebDAVCommon.TElWebDAVPropertyInfoList props;
			SBWebDAVCommon.TElWebDAVPropertyInfo prop;
			SBCustomFSAdapter.TSBFileType result = SBCustomFSAdapter.TSBFileType.sftUnknown;
			props = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
			try
			{
				props.Add(new SBWebDAVCommon.TElWebDAVPropertyInfo("DAV:", "resourcetype", ""));
				ReadProperties(URL, props);
				prop = props[0];
				if (!SBWebDAVCommon.__Global.CheckStatusCode(prop.Status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178436, "Status code error: %s", prop.Status);
				}
				// The value is markup such as '<resourcetype><collection/></resourcetype>' for
				// folders and an empty element for plain documents.
				if (SBStrUtils.__Global.StringIndexOf(prop.Value, "collection") >= 0)
				{
					result = SBCustomFSAdapter.TSBFileType.sftDirectory;
				}
				else
				{
					result = SBCustomFSAdapter.TSBFileType.sftFile;
				}
			}
			finally
			{
				object tmp = props;
				SBUtils.__Global.FreeAndNil(ref tmp);
				props = (SBWebDAVCommon.TElWebDAVPropertyInfoList)tmp;
			}
			return result;
		}

		/// <summary>
		/// Probes the URL as given, without URLEncodeInt, using HEAD or OPTIONS. Only status
		/// exactly 200 leads to the resourcetype PROPFIND, so e.g. a 204 or 404 gives false without
		/// a second request.
		/// </summary>
		public bool FileExists(string URL)
		{
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			int status;
			SBCustomFSAdapter.TSBFileType fileType = SBCustomFSAdapter.TSBFileType.sftUnknown;
			if (FUseOptionsForExistenceCheck)
			{
				status = FHTTPSWebDAVClient.Options(URL);
			}
			else
			{
				status = FHTTPSWebDAVClient.Head(URL);
			}
			// GetResourceType can throw on a bad propstat status even though the probe answered
			// 200.
			if (status == 200)
			{
				fileType = GetResourceType(URL);
			}
			bool result = status == 200 && fileType == SBCustomFSAdapter.TSBFileType.sftFile;
			return result;
		}

		/// <summary>
		/// Same probe as FileExists, but only a directory result gives true.
		/// </summary>
		public bool DirectoryExists(string URL)
		{
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			int status;
			SBCustomFSAdapter.TSBFileType fileType = SBCustomFSAdapter.TSBFileType.sftUnknown;
			if (FUseOptionsForExistenceCheck)
			{
				status = FHTTPSWebDAVClient.Options(URL);
			}
			else
			{
				status = FHTTPSWebDAVClient.Head(URL);
			}
			if (status == 200)
			{
				fileType = GetResourceType(URL);
			}
			bool result = status == 200 && fileType == SBCustomFSAdapter.TSBFileType.sftDirectory;
			return result;
		}

		/// <summary>
		/// An empty Owner falls back to FOwner. The token comes from the Lock-Token header, or from
		/// the XML body when that header is missing. The returned lock stores the URL, owner,
		/// scope, depth, timeout and token, and the caller owns it.
		/// </summary>
		public SBWebDAVCommon.TElWebDAVLock Lock(string URL, string Owner = "", SBWebDAVCommon.TSBWebDAVLockScope Scope = SBWebDAVCommon.TSBWebDAVLockScope.wlsExclusive, SBWebDAVCommon.TSBWebDAVDepth Depth = SBWebDAVCommon.TSBWebDAVDepth.wddInfinity, int Timeout = 0)
		{
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			System.IO.MemoryStream output;
			string lockOwner, token;
			int status;
			SBWebDAVCommon.TElWebDAVLock result = null;
			if (SBStrUtils.__Global.StringIsEmpty(Owner))
			{
				lockOwner = FOwner;
			}
			else
			{
				lockOwner = Owner;
			}
			output = new System.IO.MemoryStream();
			try
			{
				FHTTPSWebDAVClient.OutputStream = output;
				status = FHTTPSWebDAVClient.Lock(URLEncodeInt(URL), "", lockOwner, Scope, Depth, Timeout);
				if (!__Global.HTTPSuccess(status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
				// The response body stays in the memory stream until the finally block, so the XML
				// fallback can read it.
				token = FHTTPSWebDAVClient.GetHeaderByName(FHTTPSWebDAVClient.ResponseHeaders, "Lock-Token");
				if (SBStrUtils.__Global.StringIsEmpty(token))
				{
					output.Position = 0L;
					token = SBWebDAVCommon.TElWebDAVLock.ReadTokenFromXML(output);
				}
				result = new SBWebDAVCommon.TElWebDAVLock(URL, lockOwner, Scope, Depth, Timeout, token);
			}
			finally
			{
				object tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
				lockOwner = "";
				token = "";
			}
			return result;
		}

		/// <summary>
		/// Returns null without a request when the object reports support for neither exclusive nor
		/// shared locks.
		/// </summary>
		public SBWebDAVCommon.TElWebDAVLock Lock(TElWebDAVStorageObject Obj, string Owner = "", SBWebDAVCommon.TSBWebDAVLockScope Scope = SBWebDAVCommon.TSBWebDAVLockScope.wlsExclusive, SBWebDAVCommon.TSBWebDAVDepth Depth = SBWebDAVCommon.TSBWebDAVDepth.wddInfinity, int Timeout = 0)
		{
			SBWebDAVCommon.TElWebDAVLock result;
			if (Obj.SupportsExclusiveLock == false && Obj.SupportsSharedLock == false)
			{
				result = null;
				return result;
			}
			result = Lock(Obj.FullURL, Owner, Scope, Depth, Timeout);
			return result;
		}

		public void Unlock(string URL, SBWebDAVCommon.TElWebDAVLock Lock)
		{
			Unlock(URL, Lock, (TElWebDAVErrorList)null);
		}

		/// <summary>
		/// Sends the lock's string form as the token. A 204 marks the lock object as unlocked, and
		/// a 207 with an Errors list records the per-resource errors. Any status HTTPSuccess
		/// rejects then throws, after the errors were collected.
		/// </summary>
		public void Unlock(string URL, SBWebDAVCommon.TElWebDAVLock Lock, TElWebDAVErrorList Errors)
		{
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			System.IO.MemoryStream output = new System.IO.MemoryStream();
			int status, index;
			TElWebDAVErrorResponse error;
			TElWebDAVMultistatusResponse response;
			int last;
			object tmp;
			try
			{
				FHTTPSWebDAVClient.OutputStream = output;
				status = FHTTPSWebDAVClient.Unlock(URLEncodeInt(URL), Lock.ToString());
				output.Position = 0L;
				if (status == 207 && !(Errors == null))
				{
					response = new TElWebDAVMultistatusResponse();
					response.LoadFromStream(output);
					try
					{
						last = response.Count - 1;
						index = 0;
						if (index <= last)
						{
							last++;
							do
							{
								error = new TElWebDAVErrorResponse(response[index]);
								Errors.Add(error);
								index++;
							}
							while (index != last);
						}
					}
					finally
					{
						tmp = response;
						SBUtils.__Global.FreeAndNil(ref tmp);
						response = (TElWebDAVMultistatusResponse)tmp;
					}
				}
				else if (status == 204)
				{
					// Only 204 updates the local lock object; another success status leaves it
					// marked as locked.
					Lock.Unlock();
				}
				if (!__Global.HTTPSuccess(status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
			}
			finally
			{
				tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
			}
		}

		/// <summary>
		/// Sends LOCK again with the lock's If header in the slot where Lock passes an empty
		/// string, and an empty owner. Scope, depth and timeout arguments are fixed, and the
		/// response body is discarded, so the lock object is not changed.
		/// </summary>
		public void RefreshLock(string URL, SBWebDAVCommon.TElWebDAVLock Lock)
		{
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			System.IO.MemoryStream output = new System.IO.MemoryStream();
			try
			{
				FHTTPSWebDAVClient.OutputStream = output;
				int status = FHTTPSWebDAVClient.Lock(URLEncodeInt(URL), Lock.ToIfHeader, "", SBWebDAVCommon.TSBWebDAVLockScope.wlsExclusive, SBWebDAVCommon.TSBWebDAVDepth.wddInfinity, 0);
				if (!__Global.HTTPSuccess(status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
			}
			finally
			{
				object tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
			}
		}

		/// <summary>
		/// Reads principal-collection-set and appends its hrefs to URLs as the server gave them,
		/// without GetFullURL; a rejected propstat status throws.
		/// </summary>
		public void PrincipalCollectionSet(string URL, SBStringList.TElStringList URLs)
		{
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			SBWebDAVCommon.TElWebDAVPropertyInfoList props = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
			try
			{
				props.Add(new SBWebDAVCommon.TElWebDAVPropertyInfo("DAV:", "principal-collection-set", ""));
				ReadProperties(URL, props);
				SBWebDAVCommon.TElWebDAVPropertyInfo prop = props[0];
				if (!SBWebDAVCommon.__Global.CheckStatusCode(prop.Status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178436, "Status code error: %s", prop.Status);
				}
				int index;
				int last = prop.Hrefs.Count - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						URLs.Add(prop.Hrefs[index]);
						index++;
					}
					while (index != last);
				}
			}
			finally
			{
				object tmp = props;
				SBUtils.__Global.FreeAndNil(ref tmp);
				props = (SBWebDAVCommon.TElWebDAVPropertyInfoList)tmp;
			}
		}

		/// <summary>
		/// Asks for display name, resource type, alternate URIs, principal URL, group membership,
		/// principal address and addressbook-home-set at the given depth. It builds one principal
		/// per response and frees any that ReadFromXML rejects. List is appended to, not cleared.
		/// </summary>
		public void ListPrincipals(string URL, TElWebDAVPrincipalList List, SBWebDAVCommon.TSBWebDAVDepth Depth)
		{
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			System.IO.MemoryStream output = new System.IO.MemoryStream();
			TElWebDAVMultistatusResponse response = new TElWebDAVMultistatusResponse();
			TElWebDAVPrincipal principal;
			SBWebDAVCommon.TElWebDAVPropertyInfoList props = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
			int status, index, last;
			object tmp;
			try
			{
				props.Add(new SBWebDAVCommon.TElWebDAVPropertyInfo("DAV:", "displayname", ""));
				props.Add(new SBWebDAVCommon.TElWebDAVPropertyInfo("DAV:", "resourcetype", ""));
				props.Add(new SBWebDAVCommon.TElWebDAVPropertyInfo("DAV:", "alternate-URI-set", ""));
				props.Add(new SBWebDAVCommon.TElWebDAVPropertyInfo("DAV:", "principal-URL", ""));
				props.Add(new SBWebDAVCommon.TElWebDAVPropertyInfo("DAV:", "group-member-set", ""));
				props.Add(new SBWebDAVCommon.TElWebDAVPropertyInfo("DAV:", "group-membership", ""));
				props.Add(new SBWebDAVCommon.TElWebDAVPropertyInfo("urn:ietf:params:xml:ns:carddav", "principal-address", ""));
				props.Add(new SBWebDAVCommon.TElWebDAVPropertyInfo("urn:ietf:params:xml:ns:carddav", "addressbook-home-set", ""));
				FHTTPSWebDAVClient.OutputStream = output;
				status = FHTTPSWebDAVClient.PropFind(URLEncodeInt(URL), props, false, Depth);
				if (!__Global.HTTPSuccess(status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
				output.Position = 0L;
				response.LoadFromStream(output);
				last = response.Count - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						principal = new TElWebDAVPrincipal();
						if (!principal.ReadFromXML(response[index]))
						{
							tmp = principal;
							SBUtils.__Global.FreeAndNil(ref tmp);
							principal = (TElWebDAVPrincipal)tmp;
						}
						else
						{
							List.Add(principal);
						}
						index++;
					}
					while (index != last);
				}
			}
			finally
			{
				tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
				tmp = response;
				SBUtils.__Global.FreeAndNil(ref tmp);
				response = (TElWebDAVMultistatusResponse)tmp;
				tmp = props;
				SBUtils.__Global.FreeAndNil(ref tmp);
				props = (SBWebDAVCommon.TElWebDAVPropertyInfoList)tmp;
			}
		}

		/// <summary>
		/// First step of a cursor over an ACL principal-prop-set REPORT. It requires status 207,
		/// and an empty multistatus returns false with Ctx unassigned. Otherwise the parsed
		/// response is kept in a new context, the first response's values are written into
		/// Properties, and true is returned. Ctx must later go to AclPrincipalPropSetClose, which
		/// frees the stored response.
		/// </summary>
		public bool AclPrincipalPropSetFirst(ref object Ctx, string URL, SBWebDAVCommon.TElWebDAVPropertyInfoList Properties)
		{
			System.IO.MemoryStream output;
			TElWebDAVMultistatusResponse response;
			SBWebDAVCommon.TElWebDAVPropertyInfo prop;
			SBXMLCore.TElXMLDOMNode node, propNode;
			SBXMLCore.TElXMLDOMElement elem, hrefElem;
			string propStatus = null;
			int status;
			bool result = false;
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			output = new System.IO.MemoryStream();
			response = new TElWebDAVMultistatusResponse();
			try
			{
				FHTTPSWebDAVClient.OutputStream = output;
				status = FHTTPSWebDAVClient.AclPrincipalPropSetReport(URLEncodeInt(URL), Properties);
				if (status != 207)
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
				output.Position = 0L;
				response.LoadFromStream(output);
				if (response.Count == 0)
				{
					return result;
				}
				// P starts at 1 because response 0 is read right here; Next continues from index
				// 1.
				Ctx = new TElCardDavReportContext();
				(Ctx as TElCardDavReportContext).Resp = response;
				(Ctx as TElCardDavReportContext).P = 1;
				for (node = response[0].FirstChild; node != null; node = node.NextSibling)
				{
					if (node.LocalName == "propstat")
					{
						elem = SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "status");
						if (elem == null)
						{
							throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
						}
						propStatus = elem.TextContent;
						elem = SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "prop");
						if (elem == null)
						{
							throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
						}
						for (propNode = elem.FirstChild; propNode != null; propNode = propNode.NextSibling)
						{
							prop = Properties.Find(propNode.NamespaceURI, propNode.LocalName);
							if (prop != null)
							{
								prop.Status = propStatus;
								prop.Value = (propNode as SBXMLCore.TElXMLDOMElement).TextContent;
								hrefElem = SBXMLUtils.__Global.FindChildElementByLocalName(propNode as SBXMLCore.TElXMLDOMElement, "href");
								if (hrefElem != null)
								{
									__Global.HrefsToList(propNode as SBXMLCore.TElXMLDOMElement, prop.Hrefs, true);
								}
							}
						}
					}
				}
				result = true;
			}
			finally
			{
				object tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
				SBUtils.__Global.ReleaseString(ref propStatus);
			}
			return result;
		}

		/// <summary>
		/// Reads the response at the cursor into Properties and advances the cursor. Only
		/// properties already in the list are updated, so values from earlier steps remain where a
		/// later response lacks them.
		/// </summary>
		public bool AclPrincipalPropSetNext(object Ctx, SBWebDAVCommon.TElWebDAVPropertyInfoList Properties)
		{
			TElCardDavReportContext ctx = Ctx as TElCardDavReportContext;
			SBXMLCore.TElXMLDOMNode node, propNode;
			SBXMLCore.TElXMLDOMElement elem, hrefElem;
			SBWebDAVCommon.TElWebDAVPropertyInfo prop;
			string propStatus;
			// Returns false once P reaches Resp.Count; e.g. a three-entry response gives true for
			// P 1 and 2, then false.
			bool result = ctx.P >= 0 && ctx.P < ctx.Resp.Count;
			if (!result)
			{
				return result;
			}
			node = ctx.Resp[ctx.P].FirstChild;
			ctx.P = ctx.P + 1;
			for (; node != null; node = node.NextSibling)
			{
				if (node.LocalName == "propstat")
				{
					elem = SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "status");
					if (elem == null)
					{
						throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
					}
					propStatus = elem.TextContent;
					elem = SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "prop");
					if (elem == null)
					{
						throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
					}
					for (propNode = elem.FirstChild; propNode != null; propNode = propNode.NextSibling)
					{
						prop = Properties.Find(propNode.NamespaceURI, propNode.LocalName);
						if (prop != null)
						{
							prop.Status = propStatus;
							prop.Value = (propNode as SBXMLCore.TElXMLDOMElement).TextContent;
							hrefElem = SBXMLUtils.__Global.FindChildElementByLocalName(propNode as SBXMLCore.TElXMLDOMElement, "href");
							if (hrefElem != null)
							{
								__Global.HrefsToList(propNode as SBXMLCore.TElXMLDOMElement, prop.Hrefs, true);
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Frees the stored multistatus and then the context; a null Ctx, as left by a First call
		/// that found nothing, is ignored.
		/// </summary>
		public void AclPrincipalPropSetClose(object Ctx)
		{
			if (Ctx != null)
			{
				TElWebDAVMultistatusResponse resp;
				TElCardDavReportContext ctx = Ctx as TElCardDavReportContext;
				resp = ctx.Resp;
				object tmp = resp;
				SBUtils.__Global.FreeAndNil(ref tmp);
				resp = (TElWebDAVMultistatusResponse)tmp;
				tmp = ctx;
				SBUtils.__Global.FreeAndNil(ref tmp);
				ctx = (TElCardDavReportContext)tmp;
			}
		}

		/// <summary>
		/// Cursor over a principal-property-search REPORT that matches MatchProperties against
		/// Matches, optionally against the principal collection set. Unlike the other First
		/// methods, the context is created before the empty check, so Ctx is set even when false is
		/// returned and still needs PrincipalPropertySearchClose.
		/// </summary>
		public bool PrincipalPropertySearchFirst(ref object Ctx, string URL, SBWebDAVCommon.TElWebDAVPropertyInfoList MatchProperties, SBStringList.TElStringList Matches, SBWebDAVCommon.TElWebDAVPropertyInfoList Properties, bool ApplyToPrincipalCollectionSet)
		{
			System.IO.MemoryStream output;
			TElWebDAVMultistatusResponse response;
			SBWebDAVCommon.TElWebDAVPropertyInfo prop;
			SBXMLCore.TElXMLDOMNode node, propNode;
			SBXMLCore.TElXMLDOMElement elem, hrefElem;
			string propStatus = null;
			int status;
			bool result = false;
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			output = new System.IO.MemoryStream();
			response = new TElWebDAVMultistatusResponse();
			try
			{
				FHTTPSWebDAVClient.OutputStream = output;
				status = FHTTPSWebDAVClient.PrincipalPropertySearchReport(URLEncodeInt(URL), MatchProperties, Matches, Properties, ApplyToPrincipalCollectionSet);
				if (status != 207)
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
				output.Position = 0L;
				response.LoadFromStream(output);
				// The context takes the response, so from here on its release depends on the Close
				// call.
				Ctx = new TElCardDavReportContext();
				(Ctx as TElCardDavReportContext).Resp = response;
				(Ctx as TElCardDavReportContext).P = 1;
				if (response.Count == 0)
				{
					return result;
				}
				for (node = response[0].FirstChild; node != null; node = node.NextSibling)
				{
					if (node.LocalName == "propstat")
					{
						elem = SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "status");
						if (elem == null)
						{
							throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
						}
						propStatus = elem.TextContent;
						elem = SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "prop");
						if (elem == null)
						{
							throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
						}
						for (propNode = elem.FirstChild; propNode != null; propNode = propNode.NextSibling)
						{
							prop = Properties.Find(propNode.NamespaceURI, propNode.LocalName);
							if (prop != null)
							{
								prop.Status = propStatus;
								prop.Value = (propNode as SBXMLCore.TElXMLDOMElement).TextContent;
								hrefElem = SBXMLUtils.__Global.FindChildElementByLocalName(propNode as SBXMLCore.TElXMLDOMElement, "href");
								if (hrefElem != null)
								{
									__Global.HrefsToList(propNode as SBXMLCore.TElXMLDOMElement, prop.Hrefs, true);
								}
							}
						}
					}
				}
				result = true;
			}
			finally
			{
				object tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
				SBUtils.__Global.ReleaseString(ref propStatus);
			}
			return result;
		}

		/// <summary>
		/// Advances the search cursor exactly as AclPrincipalPropSetNext does.
		/// </summary>
		public bool PrincipalPropertySearchNext(object Ctx, SBWebDAVCommon.TElWebDAVPropertyInfoList Properties)
		{
			TElCardDavReportContext ctx = Ctx as TElCardDavReportContext;
			SBXMLCore.TElXMLDOMNode node, propNode;
			SBXMLCore.TElXMLDOMElement elem, hrefElem;
			SBWebDAVCommon.TElWebDAVPropertyInfo prop;
			string propStatus;
			bool result = ctx.P >= 0 && ctx.P < ctx.Resp.Count;
			if (!result)
			{
				return result;
			}
			node = ctx.Resp[ctx.P].FirstChild;
			ctx.P = ctx.P + 1;
			for (; node != null; node = node.NextSibling)
			{
				if (node.LocalName == "propstat")
				{
					elem = SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "status");
					if (elem == null)
					{
						throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
					}
					propStatus = elem.TextContent;
					elem = SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "prop");
					if (elem == null)
					{
						throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
					}
					for (propNode = elem.FirstChild; propNode != null; propNode = propNode.NextSibling)
					{
						prop = Properties.Find(propNode.NamespaceURI, propNode.LocalName);
						if (prop != null)
						{
							prop.Status = propStatus;
							prop.Value = (propNode as SBXMLCore.TElXMLDOMElement).TextContent;
							hrefElem = SBXMLUtils.__Global.FindChildElementByLocalName(propNode as SBXMLCore.TElXMLDOMElement, "href");
							if (hrefElem != null)
							{
								__Global.HrefsToList(propNode as SBXMLCore.TElXMLDOMElement, prop.Hrefs, true);
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Frees the response and context created by PrincipalPropertySearchFirst; null is ignored.
		/// </summary>
		public void PrincipalPropertySearchClose(object Ctx)
		{
			if (Ctx != null)
			{
				TElWebDAVMultistatusResponse resp;
				TElCardDavReportContext ctx = Ctx as TElCardDavReportContext;
				resp = ctx.Resp;
				object tmp = resp;
				SBUtils.__Global.FreeAndNil(ref tmp);
				resp = (TElWebDAVMultistatusResponse)tmp;
				tmp = ctx;
				SBUtils.__Global.FreeAndNil(ref tmp);
				ctx = (TElCardDavReportContext)tmp;
			}
		}

		/// <summary>
		/// Sends an ACL principal-match REPORT and turns each response into a storage object
		/// appended to Objects; entries ReadFromXML rejects are freed. Exactly 207 is required.
		/// </summary>
		public void PrincipalMatch(string URL, SBWebDAVCommon.TElWebDAVPropertyInfo PrincipalProperty, SBWebDAVCommon.TElWebDAVPropertyInfoList Properties, TElWebDAVObjectList Objects)
		{
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			System.IO.MemoryStream output = new System.IO.MemoryStream();
			TElWebDAVMultistatusResponse response = new TElWebDAVMultistatusResponse();
			TElWebDAVStorageObject obj;
			int status, index, last;
			object tmp;
			try
			{
				FHTTPSWebDAVClient.OutputStream = output;
				status = FHTTPSWebDAVClient.AclPrincipalMatchReport(URLEncodeInt(URL), PrincipalProperty, Properties);
				if (status != 207)
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
				output.Position = 0L;
				response.LoadFromStream(output);
				last = response.Count - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						obj = new TElWebDAVStorageObject(this, URL, true);
						if (!obj.ReadFromXML(response[index]))
						{
							tmp = obj;
							SBUtils.__Global.FreeAndNil(ref tmp);
							obj = (TElWebDAVStorageObject)tmp;
						}
						else
						{
							Objects.Add(obj);
						}
						index++;
					}
					while (index != last);
				}
			}
			finally
			{
				tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
			}
		}

		/// <summary>
		/// Requires status 200, not 207. Each entry must contain a DAV:prop with exactly one child
		/// element and a DAV:description. The child's namespace and local name, with the
		/// description text, become a new entry in Properties.
		/// </summary>
		public void PrincipalSearchPropertySet(string URL, SBWebDAVCommon.TElWebDAVPropertyInfoList Properties)
		{
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			System.IO.MemoryStream output = new System.IO.MemoryStream();
			TElWebDAVPrincipalSearchPropertySetResponse response = new TElWebDAVPrincipalSearchPropertySetResponse();
			try
			{
				FHTTPSWebDAVClient.OutputStream = output;
				SBWebDAVCommon.TElWebDAVPropertyInfo prop;
				SBXMLCore.TElXMLDOMElement propElem, descElem;
				int status = FHTTPSWebDAVClient.PrincipalSearchPropertySetReport(URLEncodeInt(URL));
				// A failing status throws before Properties is touched.
				if (status != 200)
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
				output.Position = 0L;
				response.LoadFromStream(output);
				int index;
				int last = response.Count - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						propElem = SBXMLUtils.__Global.FindElementByName(response[index] as SBXMLCore.TElXMLDOMElement, "prop", "DAV:");
						if (propElem == null)
						{
							throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
						}
						// A malformed entry throws after earlier entries were already added to
						// Properties.
						propElem = SBWebDAVCommon.__Global.SingleChildElement(propElem);
						if (propElem == null)
						{
							throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
						}
						descElem = SBXMLUtils.__Global.FindElementByName(response[index] as SBXMLCore.TElXMLDOMElement, "description", "DAV:");
						if (descElem == null)
						{
							throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
						}
						prop = new SBWebDAVCommon.TElWebDAVPropertyInfo(propElem.NamespaceURI, propElem.LocalName, "");
						prop.Description = descElem.TextContent;
						Properties.Add(prop);
						index++;
					}
					while (index != last);
				}
			}
			finally
			{
				object tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
			}
		}

		/// <summary>
		/// Reads inherited-acl-set and appends its hrefs to URLs as given; a rejected propstat
		/// status throws.
		/// </summary>
		public void InheritedAclSet(string URL, SBStringList.TElStringList URLs)
		{
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			SBWebDAVCommon.TElWebDAVPropertyInfoList props = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
			try
			{
				props.Add(new SBWebDAVCommon.TElWebDAVPropertyInfo("DAV:", "inherited-acl-set", ""));
				ReadProperties(URL, props);
				SBWebDAVCommon.TElWebDAVPropertyInfo prop = props[0];
				if (!SBWebDAVCommon.__Global.CheckStatusCode(prop.Status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178436, "Status code error: %s", prop.Status);
				}
				int index;
				int last = prop.Hrefs.Count - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						URLs.Add(prop.Hrefs[index]);
						index++;
					}
					while (index != last);
				}
			}
			finally
			{
				object tmp = props;
				SBUtils.__Global.FreeAndNil(ref tmp);
				props = (SBWebDAVCommon.TElWebDAVPropertyInfoList)tmp;
			}
		}

		/// <summary>
		/// Reads acl-restrictions and parses its value back into an element for
		/// Restrictions.LoadFromXML. ReadProperties keeps structured values as OuterXML, which is
		/// what makes this re-parse possible. A rejected propstat status throws before parsing.
		/// </summary>
		public void AclRestrictions(string URL, SBWebDAVCommon.TElWebDAVACLRestrictions Restrictions)
		{
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			SBWebDAVCommon.TElWebDAVPropertyInfoList props = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
			SBWebDAVCommon.TElWebDAVPropertyInfo prop;
			SBXMLCore.TElXMLDOMDocument doc;
			SBXMLCore.TElXMLDOMElement elem;
			object tmp;
			try
			{
				props.Add(new SBWebDAVCommon.TElWebDAVPropertyInfo("DAV:", "acl-restrictions", ""));
				ReadProperties(URL, props);
				prop = props[0];
				if (!SBWebDAVCommon.__Global.CheckStatusCode(prop.Status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178436, "Status code error: %s", prop.Status);
				}
				doc = new SBXMLCore.TElXMLDOMDocument();
				try
				{
					// The temporary document is freed right after loading, in the finally block
					// below.
					elem = SBXMLUtils.__Global.ParseElementFromXMLString(prop.Value, doc);
					Restrictions.LoadFromXML(elem);
				}
				finally
				{
					tmp = doc;
					SBUtils.__Global.FreeAndNil(ref tmp);
					doc = (SBXMLCore.TElXMLDOMDocument)tmp;
				}
			}
			finally
			{
				tmp = props;
				SBUtils.__Global.FreeAndNil(ref tmp);
				props = (SBWebDAVCommon.TElWebDAVPropertyInfoList)tmp;
			}
		}

		/// <summary>
		/// Same read-and-reparse path as AclRestrictions, for supported-privilege-set.
		/// </summary>
		public void SupportedPrivilegeSet(string URL, TElWebDAVSupportedPrivilegeSet PrivilegeSet)
		{
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			SBWebDAVCommon.TElWebDAVPropertyInfoList props = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
			SBWebDAVCommon.TElWebDAVPropertyInfo prop;
			SBXMLCore.TElXMLDOMDocument doc;
			SBXMLCore.TElXMLDOMElement elem;
			object tmp;
			try
			{
				props.Add(new SBWebDAVCommon.TElWebDAVPropertyInfo("DAV:", "supported-privilege-set", ""));
				ReadProperties(URL, props);
				prop = props[0];
				if (!SBWebDAVCommon.__Global.CheckStatusCode(prop.Status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178436, "Status code error: %s", prop.Status);
				}
				doc = new SBXMLCore.TElXMLDOMDocument();
				try
				{
					elem = SBXMLUtils.__Global.ParseElementFromXMLString(prop.Value, doc);
					PrivilegeSet.LoadFromXML(elem);
				}
				finally
				{
					tmp = doc;
					SBUtils.__Global.FreeAndNil(ref tmp);
					doc = (SBXMLCore.TElXMLDOMDocument)tmp;
				}
			}
			finally
			{
				tmp = props;
				SBUtils.__Global.FreeAndNil(ref tmp);
				props = (SBWebDAVCommon.TElWebDAVPropertyInfoList)tmp;
			}
		}

		/// <summary>
		/// Same read-and-reparse path for current-user-privilege-set, returning the parsed set's
		/// Value through Privileges.
		/// </summary>
		public void CurrentUserPrivilegeSet(string URL, ref int Privileges)
		{
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			SBWebDAVCommon.TElWebDAVPropertyInfoList props = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
			SBWebDAVCommon.TElWebDAVPropertyInfo prop;
			SBXMLCore.TElXMLDOMDocument doc;
			SBXMLCore.TElXMLDOMElement elem;
			TElWebDAVPrivilegeSet privilegeSet = new TElWebDAVPrivilegeSet();
			object tmp;
			try
			{
				props.Add(new SBWebDAVCommon.TElWebDAVPropertyInfo("DAV:", "current-user-privilege-set", ""));
				ReadProperties(URL, props);
				prop = props[0];
				if (!SBWebDAVCommon.__Global.CheckStatusCode(prop.Status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178436, "Status code error: %s", prop.Status);
				}
				doc = new SBXMLCore.TElXMLDOMDocument();
				try
				{
					elem = SBXMLUtils.__Global.ParseElementFromXMLString(prop.Value, doc);
					privilegeSet.LoadFromXML(elem);
					// Privileges is written only here, so it keeps the caller's value if any
					// earlier step throws.
					Privileges = privilegeSet.Value;
				}
				finally
				{
					tmp = doc;
					SBUtils.__Global.FreeAndNil(ref tmp);
					doc = (SBXMLCore.TElXMLDOMDocument)tmp;
				}
			}
			finally
			{
				tmp = privilegeSet;
				SBUtils.__Global.FreeAndNil(ref tmp);
				privilegeSet = (TElWebDAVPrivilegeSet)tmp;
				tmp = props;
				SBUtils.__Global.FreeAndNil(ref tmp);
				props = (SBWebDAVCommon.TElWebDAVPropertyInfoList)tmp;
			}
		}

		/// <summary>
		/// Same read-and-reparse path for the acl property, loaded into CurrentAcl.
		/// </summary>
		public void GetAcl(string URL, SBWebDAVCommon.TElWebDAVACL CurrentAcl)
		{
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			SBWebDAVCommon.TElWebDAVPropertyInfoList props = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
			SBWebDAVCommon.TElWebDAVPropertyInfo prop;
			SBXMLCore.TElXMLDOMDocument doc;
			SBXMLCore.TElXMLDOMElement elem;
			object tmp;
			try
			{
				props.Add(new SBWebDAVCommon.TElWebDAVPropertyInfo("DAV:", "acl", ""));
				ReadProperties(URL, props);
				prop = props[0];
				if (!SBWebDAVCommon.__Global.CheckStatusCode(prop.Status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178436, "Status code error: %s", prop.Status);
				}
				doc = new SBXMLCore.TElXMLDOMDocument();
				try
				{
					elem = SBXMLUtils.__Global.ParseElementFromXMLString(prop.Value, doc);
					CurrentAcl.LoadFromXML(elem);
				}
				finally
				{
					tmp = doc;
					SBUtils.__Global.FreeAndNil(ref tmp);
					doc = (SBXMLCore.TElXMLDOMDocument)tmp;
				}
			}
			finally
			{
				tmp = props;
				SBUtils.__Global.FreeAndNil(ref tmp);
				props = (SBWebDAVCommon.TElWebDAVPropertyInfoList)tmp;
			}
		}

		/// <summary>
		/// Entries marked protected or inherited are rejected before any request. After the ACL
		/// request, a non-200 status with a body is parsed as a DAV error and raised with its
		/// namespace and value. A non-200 status with an empty body returns without an exception.
		/// </summary>
		public void SetAcl(string URL, SBWebDAVCommon.TElWebDAVACL NewAcl)
		{
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			System.IO.MemoryStream output;
			TElWebDAVError error;
			SBXMLCore.TElXMLDOMDocument doc;
			int status, index;
			int last = NewAcl.Count - 1;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					// Every entry is checked before sending, so one bad entry stops the whole
					// request.
					if (NewAcl[index]._Protected || NewAcl[index]._Inherited)
					{
						throw new SBWebDAVCommon.EElWebDAVClientError(178440, "Protected and inherited ACEs can't be used in ACL change request");
					}
					index++;
				}
				while (index != last);
			}
			output = new System.IO.MemoryStream();
			error = new TElWebDAVError();
			object tmp;
			try
			{
				FHTTPSWebDAVClient.OutputStream = output;
				status = FHTTPSWebDAVClient.Acl(URLEncodeInt(URL), NewAcl);
				// The response body is parsed only on failure; a 200 body is ignored.
				if (status != 200 && output.Length > 0L)
				{
					doc = new SBXMLCore.TElXMLDOMDocument();
					try
					{
						output.Position = 0L;
						doc.LoadFromStream((System.IO.Stream)output);
						error.LoadFromXML(doc.DocumentElement);
					}
					finally
					{
						tmp = doc;
						SBUtils.__Global.FreeAndNil(ref tmp);
						doc = (SBXMLCore.TElXMLDOMDocument)tmp;
					}
					throw new SBWebDAVCommon.EElWebDAVClientError(178439, "Precondition failed: %s: %s", error.NS, error.Value);
				}
			}
			finally
			{
				tmp = error;
				SBUtils.__Global.FreeAndNil(ref tmp);
				error = (TElWebDAVError)tmp;
				tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
			}
		}

		/// <summary>
		/// Sends an extended MKCOL that carries display name, description and language. When the
		/// server returns a body, the DAV:mkcol-response/propstat/status text must pass
		/// CheckStatusCode, otherwise an error is thrown even though the HTTP status succeeded.
		/// </summary>
		public void CreateAddressBook(string URL, string DisplayName, string Description, string Lang, TElWebDAVLockList Locks = null)
		{
			System.IO.MemoryStream output;
			string ifHeader = null;
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			if (Locks != null)
			{
				ifHeader = Locks.ToIfHeader;
			}
			output = new System.IO.MemoryStream();
			int status;
			SBXMLCore.TElXMLDOMDocument doc;
			SBXMLCore.TElXMLDOMElement elem;
			object tmp;
			try
			{
				FHTTPSWebDAVClient.OutputStream = output;
				status = FHTTPSWebDAVClient.MkColEx(URLEncodeInt(URL), DisplayName, Description, Lang, ifHeader);
				if (!__Global.HTTPSuccess(status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
				// An empty body means the HTTP status alone decides success.
				if (output.Length > 0L)
				{
					doc = new SBXMLCore.TElXMLDOMDocument();
					try
					{
						output.Position = 0L;
						doc.LoadFromStream((System.IO.Stream)output);
						elem = SBXMLUtils.__Global.FindElementByName(doc.DocumentElement, "mkcol-response", "DAV:");
						if (elem == null)
						{
							throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
						}
						elem = SBXMLUtils.__Global.FindElementByName(elem, "propstat", "DAV:");
						if (elem == null)
						{
							throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
						}
						elem = SBXMLUtils.__Global.FindElementByName(elem, "status", "DAV:");
						if (elem == null)
						{
							throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
						}
						if (!SBWebDAVCommon.__Global.CheckStatusCode(elem.TextContent))
						{
							throw new SBWebDAVCommon.EElWebDAVClientError(178441, 0, "HTTP error: " + elem.TextContent);
						}
					}
					finally
					{
						tmp = doc;
						SBUtils.__Global.FreeAndNil(ref tmp);
						doc = (SBXMLCore.TElXMLDOMDocument)tmp;
					}
				}
			}
			finally
			{
				tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
				SBUtils.__Global.ReleaseString(ref ifHeader);
			}
		}

		/// <summary>
		/// The address book URL is Parent.FullURL + Name with no separator added; the parent must
		/// be a collection.
		/// </summary>
		public void CreateAddressBook(TElWebDAVStorageObject Parent, string Name, string DisplayName, string Description, string Lang)
		{
			if (!Parent.Collection)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178433, "Collection object or URL is expected as a parameter");
			}
			CreateAddressBook(Parent.FullURL + Name, DisplayName, Description, Lang, Parent.Locks);
		}

		/// <summary>
		/// Language defaults to 'en'.
		/// </summary>
		public void CreateAddressBook(string URL, string DisplayName, string Description, TElWebDAVLockList Locks = null)
		{
			CreateAddressBook(URL, DisplayName, Description, "en", Locks);
		}

		public void CreateAddressBook(TElWebDAVStorageObject Parent, string Name, string DisplayName, string Description)
		{
			CreateAddressBook(Parent, Name, DisplayName, Description, "en");
		}

		/// <summary>
		/// PUTs with content type text/vcard and a conditional header. An empty ETag sends
		/// If-None-Match: *, so the PUT succeeds only when no resource exists yet. A known ETag
		/// sends If-Match, so only that exact version is overwritten. On success ETag is replaced
		/// with the server's ETag header, and the conditional and content-type fields are cleared
		/// on the shared client in finally.
		/// </summary>
		public void UploadVCard(string URL, System.IO.Stream Strm, ref string ETag, TElWebDAVErrorList Errors = null, TElWebDAVLockList Locks = null)
		{
			string ifHeader = null;
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			System.IO.MemoryStream output = new System.IO.MemoryStream();
			int status, index;
			TElWebDAVMultistatusResponse response;
			TElWebDAVErrorResponse error;
			int last;
			object tmp;
			try
			{
				if (Locks != null)
				{
					ifHeader = Locks.ToIfHeader;
				}
				FHTTPSWebDAVClient.OutputStream = output;
				FHTTPSWebDAVClient.RequestParameters.ContentType = "text/vcard";
				if (SBStrUtils.__Global.StringIsEmpty(ETag))
				{
					// '*' matches any existing version, so this turns the PUT into a create-only
					// request.
					FHTTPSWebDAVClient.RequestParameters.IfNoneMatch = "*";
				}
				else
				{
					FHTTPSWebDAVClient.RequestParameters.IfMatch = ETag;
				}
				status = FHTTPSWebDAVClient.Put(URLEncodeInt(URL), Strm, false, ifHeader);
				output.Position = 0L;
				if (status == 207 && !(Errors == null))
				{
					response = new TElWebDAVMultistatusResponse();
					response.LoadFromStream(output);
					try
					{
						last = response.Count - 1;
						index = 0;
						if (index <= last)
						{
							last++;
							do
							{
								error = new TElWebDAVErrorResponse(response[index]);
								Errors.Add(error);
								index++;
							}
							while (index != last);
						}
					}
					finally
					{
						tmp = response;
						SBUtils.__Global.FreeAndNil(ref tmp);
						response = (TElWebDAVMultistatusResponse)tmp;
					}
				}
				if (!__Global.HTTPSuccess(status))
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
				// The new ETag may be empty if the server sends no ETag header; the next call
				// would then fall back to If-None-Match.
				ETag = FHTTPSWebDAVClient.GetHeaderByName(FHTTPSWebDAVClient.ResponseHeaders, "ETag");
			}
			finally
			{
				tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
				FHTTPSWebDAVClient.RequestParameters.IfNoneMatch = SBStrUtils.__Global.EmptyString;
				FHTTPSWebDAVClient.RequestParameters.IfMatch = SBStrUtils.__Global.EmptyString;
				FHTTPSWebDAVClient.RequestParameters.ContentType = SBStrUtils.__Global.EmptyString;
				SBUtils.__Global.ReleaseString(ref ifHeader);
			}
		}

		/// <summary>
		/// Serialises the card to memory, rewinds it, and uploads through the stream overload; ETag
		/// is handled there.
		/// </summary>
		public void UploadVCard(string URL, SBVCard.TElVCard VCard, ref string ETag, TElWebDAVErrorList Errors = null, TElWebDAVLockList Locks = null)
		{
			System.IO.MemoryStream data = new System.IO.MemoryStream();
			try
			{
				VCard.SaveToStream(data);
				data.Position = 0L;
				UploadVCard(URL, (System.IO.Stream)data, ref ETag, Errors, Locks);
			}
			finally
			{
				object tmp = data;
				SBUtils.__Global.FreeAndNil(ref tmp);
				data = (System.IO.MemoryStream)tmp;
			}
		}

		/// <summary>
		/// Count 0 and RestartFrom -1 fetch the whole resource with no Range header. A new card is
		/// assigned to VCard only after parsing succeeds, replacing the reference passed in.
		/// </summary>
		public void DownloadVCard(string URL, ref SBVCard.TElVCard VCard, TElWebDAVLockList Locks = null)
		{
			System.IO.MemoryStream data = new System.IO.MemoryStream();
			try
			{
				Download(URL, (System.IO.Stream)data, 0, -1L, Locks);
				data.Position = 0L;
				SBVCard.TElVCard card = new SBVCard.TElVCard();
				card.LoadFromStream(data);
				VCard = card;
			}
			finally
			{
				object tmp = data;
				SBUtils.__Global.FreeAndNil(ref tmp);
				data = (System.IO.MemoryStream)tmp;
			}
		}

		/// <summary>
		/// Reads three CardDAV properties in one PROPFIND. Description and max-resource-size are
		/// copied only when their status passes. supported-address-data is parsed again from its
		/// XML value, and each address-data-type element adds an entry with its content-type and
		/// version attributes.
		/// </summary>
		public void GetAddressBookInfo(string URL, TElCardDavAddressBookInfo Info)
		{
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			SBWebDAVCommon.TElWebDAVPropertyInfoList props = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
			SBWebDAVCommon.TElWebDAVPropertyInfo prop;
			TElCardDavSupportedAddressData addressData;
			SBXMLCore.TElXMLDOMDocument doc;
			SBXMLCore.TElXMLDOMNodeList nodes;
			int index, last;
			object tmp;
			try
			{
				props.Add(new SBWebDAVCommon.TElWebDAVPropertyInfo("urn:ietf:params:xml:ns:carddav", "addressbook-description", ""));
				props.Add(new SBWebDAVCommon.TElWebDAVPropertyInfo("urn:ietf:params:xml:ns:carddav", "supported-address-data", ""));
				props.Add(new SBWebDAVCommon.TElWebDAVPropertyInfo("urn:ietf:params:xml:ns:carddav", "max-resource-size", ""));
				ReadProperties(URL, props);
				prop = props.Find("urn:ietf:params:xml:ns:carddav", "addressbook-description");
				if (SBWebDAVCommon.__Global.CheckStatusCode(prop.Status))
				{
					Info.FDescription = prop.Value;
				}
				prop = props.Find("urn:ietf:params:xml:ns:carddav", "max-resource-size");
				if (SBWebDAVCommon.__Global.CheckStatusCode(prop.Status))
				{
					Info.FMaxResourceSize = SBStrUtils.__Global.StrToInt(prop.Value);
				}
				prop = props.Find("urn:ietf:params:xml:ns:carddav", "supported-address-data");
				// A failed status here returns after the description and size were already stored
				// in Info.
				if (!SBWebDAVCommon.__Global.CheckStatusCode(prop.Status))
				{
					return;
				}
				doc = new SBXMLCore.TElXMLDOMDocument();
				try
				{
					nodes = SBXMLUtils.__Global.ParseNodeListFromXMLString(prop.Value, doc);
					if (nodes != null)
					{
						last = nodes.Length - 1;
						index = 0;
						if (index <= last)
						{
							last++;
							do
							{
								// NodeType 1 is a DOM element node, so text and whitespace nodes
								// between elements are skipped.
								if (nodes.get_ItemDefault(index).NodeType == 1 && SBStrUtils.__Global.StringEquals(nodes.get_ItemDefault(index).LocalName, "address-data-type"))
								{
									addressData = new TElCardDavSupportedAddressData();
									addressData.FContentType = (nodes.get_ItemDefault(index) as SBXMLCore.TElXMLDOMElement).GetAttributeNS("urn:ietf:params:xml:ns:carddav", "content-type");
									addressData.FVersion = (nodes.get_ItemDefault(index) as SBXMLCore.TElXMLDOMElement).GetAttributeNS("urn:ietf:params:xml:ns:carddav", "version");
									Info.FSupportedAddressData.Add(addressData);
								}
								index++;
							}
							while (index != last);
						}
					}
				}
				finally
				{
					tmp = doc;
					SBUtils.__Global.FreeAndNil(ref tmp);
					doc = (SBXMLCore.TElXMLDOMDocument)tmp;
				}
			}
			finally
			{
				tmp = props;
				SBUtils.__Global.FreeAndNil(ref tmp);
				props = (SBWebDAVCommon.TElWebDAVPropertyInfoList)tmp;
			}
		}

		/// <summary>
		/// Cursor over an addressbook-query REPORT with Filter and Limit and no href list. Besides
		/// the requested properties, a CardDAV address-data element in the first response, which
		/// holds the vCard text, is added to Properties when the caller did not list it. Empty
		/// results return false with Ctx unassigned.
		/// </summary>
		public bool AddressBookQueryFirst(ref object Ctx, string URL, SBWebDAVCommon.TElWebDAVPropertyInfoList Properties, SBStringList.TElStringList AddressDataProps, SBWebDAVCommon.TElCardDavFilter Filter, int Limit, bool All = false, SBWebDAVCommon.TSBWebDAVDepth Depth = SBWebDAVCommon.TSBWebDAVDepth.wddInfinity)
		{
			System.IO.MemoryStream output;
			TElWebDAVMultistatusResponse response;
			SBWebDAVCommon.TElWebDAVPropertyInfo prop;
			SBXMLCore.TElXMLDOMNode node, propNode;
			SBXMLCore.TElXMLDOMElement elem, hrefElem;
			string propStatus = null;
			int status;
			bool result = false;
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			output = new System.IO.MemoryStream();
			response = new TElWebDAVMultistatusResponse();
			try
			{
				FHTTPSWebDAVClient.OutputStream = output;
				status = FHTTPSWebDAVClient.AddressBookReport(URLEncodeInt(URL), Properties, AddressDataProps, Filter, Limit, null, All, SBWebDAVCommon.TSBWebDAVDepth.wddOne);
				if (status != 207)
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
				output.Position = 0L;
				response.LoadFromStream(output);
				if (response.Count == 0)
				{
					return result;
				}
				Ctx = new TElCardDavReportContext();
				(Ctx as TElCardDavReportContext).Resp = response;
				(Ctx as TElCardDavReportContext).P = 1;
				for (node = response[0].FirstChild; node != null; node = node.NextSibling)
				{
					if (node.LocalName == "propstat")
					{
						elem = SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "status");
						if (elem == null)
						{
							throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
						}
						propStatus = elem.TextContent;
						elem = SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "prop");
						if (elem == null)
						{
							throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
						}
						for (propNode = elem.FirstChild; propNode != null; propNode = propNode.NextSibling)
						{
							prop = Properties.Find(propNode.NamespaceURI, propNode.LocalName);
							if (prop != null)
							{
								prop.Status = propStatus;
								prop.Value = (propNode as SBXMLCore.TElXMLDOMElement).TextContent;
								hrefElem = SBXMLUtils.__Global.FindChildElementByLocalName(propNode as SBXMLCore.TElXMLDOMElement, "href");
								if (hrefElem != null)
								{
									__Global.HrefsToList(propNode as SBXMLCore.TElXMLDOMElement, prop.Hrefs, true);
								}
							}
							else if (SBStrUtils.__Global.StringEquals(propNode.NamespaceURI, "urn:ietf:params:xml:ns:carddav") && SBStrUtils.__Global.StringEquals(propNode.LocalName, "address-data"))
							{
								prop = Properties.Find(propNode.NamespaceURI, propNode.LocalName);
								if (prop == null)
								{
									prop = new SBWebDAVCommon.TElWebDAVPropertyInfo("urn:ietf:params:xml:ns:carddav", "address-data", "");
									Properties.Add(prop);
								}
								prop.Status = propStatus;
								prop.Value = (propNode as SBXMLCore.TElXMLDOMElement).TextContent;
							}
						}
					}
				}
				result = true;
			}
			finally
			{
				object tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
				SBUtils.__Global.ReleaseString(ref propStatus);
			}
			return result;
		}

		/// <summary>
		/// Unlike First, address-data is updated here only if it is already in Properties, which
		/// First arranges when the first response carries it.
		/// </summary>
		public bool AddressBookQueryNext(object Ctx, SBWebDAVCommon.TElWebDAVPropertyInfoList Properties)
		{
			TElCardDavReportContext ctx = Ctx as TElCardDavReportContext;
			SBXMLCore.TElXMLDOMNode node, propNode;
			SBXMLCore.TElXMLDOMElement elem, hrefElem;
			SBWebDAVCommon.TElWebDAVPropertyInfo prop;
			string propStatus;
			bool result = ctx.P >= 0 && ctx.P < ctx.Resp.Count;
			if (!result)
			{
				return result;
			}
			node = ctx.Resp[ctx.P].FirstChild;
			ctx.P = ctx.P + 1;
			for (; node != null; node = node.NextSibling)
			{
				if (node.LocalName == "propstat")
				{
					elem = SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "status");
					if (elem == null)
					{
						throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
					}
					propStatus = elem.TextContent;
					elem = SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "prop");
					if (elem == null)
					{
						throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
					}
					for (propNode = elem.FirstChild; propNode != null; propNode = propNode.NextSibling)
					{
						prop = Properties.Find(propNode.NamespaceURI, propNode.LocalName);
						if (prop != null)
						{
							prop.Status = propStatus;
							prop.Value = (propNode as SBXMLCore.TElXMLDOMElement).TextContent;
							hrefElem = SBXMLUtils.__Global.FindChildElementByLocalName(propNode as SBXMLCore.TElXMLDOMElement, "href");
							if (hrefElem != null)
							{
								__Global.HrefsToList(propNode as SBXMLCore.TElXMLDOMElement, prop.Hrefs, true);
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Frees the stored response and context; a null Ctx is ignored.
		/// </summary>
		public void AddressBookQueryClose(object Ctx)
		{
			if (Ctx != null)
			{
				TElWebDAVMultistatusResponse resp;
				TElCardDavReportContext ctx = Ctx as TElCardDavReportContext;
				resp = ctx.Resp;
				object tmp = resp;
				SBUtils.__Global.FreeAndNil(ref tmp);
				resp = (TElWebDAVMultistatusResponse)tmp;
				tmp = ctx;
				SBUtils.__Global.FreeAndNil(ref tmp);
				ctx = (TElCardDavReportContext)tmp;
			}
		}

		/// <summary>
		/// Cursor over an addressbook-multiget REPORT for the given Hrefs, with no filter and limit
		/// 0; the first response, including the address-data handling, is read as in
		/// AddressBookQueryFirst.
		/// </summary>
		public bool AddressBookMultigetFirst(ref object Ctx, string URL, SBWebDAVCommon.TElWebDAVPropertyInfoList Properties, SBStringList.TElStringList AddressDataProps, SBStringList.TElStringList Hrefs, bool All = false, SBWebDAVCommon.TSBWebDAVDepth Depth = SBWebDAVCommon.TSBWebDAVDepth.wddInfinity)
		{
			System.IO.MemoryStream output;
			TElWebDAVMultistatusResponse response;
			SBWebDAVCommon.TElWebDAVPropertyInfo prop;
			SBXMLCore.TElXMLDOMNode node, propNode;
			SBXMLCore.TElXMLDOMElement elem, hrefElem;
			string propStatus = null;
			int status;
			bool result = false;
			if (FHTTPSWebDAVClient == null)
			{
				throw new SBWebDAVCommon.EElWebDAVClientError(178435, "You must set HTTPSWebDAVClient property first");
			}
			output = new System.IO.MemoryStream();
			response = new TElWebDAVMultistatusResponse();
			try
			{
				FHTTPSWebDAVClient.OutputStream = output;
				status = FHTTPSWebDAVClient.AddressBookReport(URLEncodeInt(URL), Properties, AddressDataProps, null, 0, Hrefs, All, Depth);
				if (status != 207)
				{
					throw new SBWebDAVCommon.EElWebDAVClientError(178441, status, "HTTP error", status);
				}
				output.Position = 0L;
				response.LoadFromStream(output);
				if (response.Count == 0)
				{
					return result;
				}
				Ctx = new TElCardDavReportContext();
				(Ctx as TElCardDavReportContext).Resp = response;
				(Ctx as TElCardDavReportContext).P = 1;
				for (node = response[0].FirstChild; node != null; node = node.NextSibling)
				{
					if (node.LocalName == "propstat")
					{
						elem = SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "status");
						if (elem == null)
						{
							throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
						}
						propStatus = elem.TextContent;
						elem = SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "prop");
						if (elem == null)
						{
							throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
						}
						for (propNode = elem.FirstChild; propNode != null; propNode = propNode.NextSibling)
						{
							prop = Properties.Find(propNode.NamespaceURI, propNode.LocalName);
							if (prop != null)
							{
								prop.Status = propStatus;
								prop.Value = (propNode as SBXMLCore.TElXMLDOMElement).TextContent;
								hrefElem = SBXMLUtils.__Global.FindChildElementByLocalName(propNode as SBXMLCore.TElXMLDOMElement, "href");
								if (hrefElem != null)
								{
									__Global.HrefsToList(propNode as SBXMLCore.TElXMLDOMElement, prop.Hrefs, true);
								}
							}
							else if (SBStrUtils.__Global.StringEquals(propNode.NamespaceURI, "urn:ietf:params:xml:ns:carddav") && SBStrUtils.__Global.StringEquals(propNode.LocalName, "address-data"))
							{
								prop = Properties.Find(propNode.NamespaceURI, propNode.LocalName);
								if (prop == null)
								{
									prop = new SBWebDAVCommon.TElWebDAVPropertyInfo("urn:ietf:params:xml:ns:carddav", "address-data", "");
									Properties.Add(prop);
								}
								prop.Status = propStatus;
								prop.Value = (propNode as SBXMLCore.TElXMLDOMElement).TextContent;
							}
						}
					}
				}
				result = true;
			}
			finally
			{
				object tmp = output;
				SBUtils.__Global.FreeAndNil(ref tmp);
				output = (System.IO.MemoryStream)tmp;
				SBUtils.__Global.ReleaseString(ref propStatus);
			}
			return result;
		}

		/// <summary>
		/// Advances the multiget cursor; address-data is refreshed only if already in Properties.
		/// </summary>
		public bool AddressBookMultigetNext(object Ctx, SBWebDAVCommon.TElWebDAVPropertyInfoList Properties)
		{
			TElCardDavReportContext ctx = Ctx as TElCardDavReportContext;
			SBXMLCore.TElXMLDOMNode node, propNode;
			SBXMLCore.TElXMLDOMElement elem, hrefElem;
			SBWebDAVCommon.TElWebDAVPropertyInfo prop;
			string propStatus;
			bool result = ctx.P >= 0 && ctx.P < ctx.Resp.Count;
			if (!result)
			{
				return result;
			}
			node = ctx.Resp[ctx.P].FirstChild;
			ctx.P = ctx.P + 1;
			for (; node != null; node = node.NextSibling)
			{
				if (node.LocalName == "propstat")
				{
					elem = SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "status");
					if (elem == null)
					{
						throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
					}
					propStatus = elem.TextContent;
					elem = SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "prop");
					if (elem == null)
					{
						throw new SBWebDAVCommon.EElWebDAVClientError(178177, "Invalid XML structure");
					}
					for (propNode = elem.FirstChild; propNode != null; propNode = propNode.NextSibling)
					{
						prop = Properties.Find(propNode.NamespaceURI, propNode.LocalName);
						if (prop != null)
						{
							prop.Status = propStatus;
							prop.Value = (propNode as SBXMLCore.TElXMLDOMElement).TextContent;
							hrefElem = SBXMLUtils.__Global.FindChildElementByLocalName(propNode as SBXMLCore.TElXMLDOMElement, "href");
							if (hrefElem != null)
							{
								__Global.HrefsToList(propNode as SBXMLCore.TElXMLDOMElement, prop.Hrefs, true);
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Frees the multiget response and context; a null Ctx is ignored.
		/// </summary>
		public void AddressBookMultigetClose(object Ctx)
		{
			if (Ctx != null)
			{
				TElWebDAVMultistatusResponse resp;
				TElCardDavReportContext ctx = Ctx as TElCardDavReportContext;
				resp = ctx.Resp;
				object tmp = resp;
				SBUtils.__Global.FreeAndNil(ref tmp);
				resp = (TElWebDAVMultistatusResponse)tmp;
				tmp = ctx;
				SBUtils.__Global.FreeAndNil(ref tmp);
				ctx = (TElCardDavReportContext)tmp;
			}
		}

		/// <summary>
		/// Null until principal discovery in SetBaseURL resolves exactly one principal.
		/// </summary>
		public TElWebDAVPrincipal CurrentUserPrincipal
		{
			get
			{
				return FCurrentUserPrincipal;
			}
		}

		/// <summary>
		/// True only after one principal was resolved; stays false when the server reports
		/// unauthenticated.
		/// </summary>
		public bool Authenticated
		{
			get
			{
				return FAuthenticated;
			}
		}

		/// <summary>
		/// Filled during principal discovery in SetBaseURL.
		/// </summary>
		public SBStringList.TElStringList AddressBookURLs
		{
			get
			{
				return FAddressBookURLs;
			}
		}

		/// <summary>
		/// The setter also hooks DoRedirection, so assign this before BaseURL.
		/// </summary>
		public SBHTTPSWebDAVClient.TElHTTPSWebDAVClient HTTPSWebDAVClient
		{
			get
			{
				return FHTTPSWebDAVClient;
			}
			set
			{
				SetHTTPSWebDAVClient(value);
			}
		}

		/// <summary>
		/// Read back as null while the built-in disk adapter is in use; CurrentFSAdapter hides the
		/// fallback.
		/// </summary>
		public SBCustomFSAdapter.TElCustomFileSystemAdapter FileSystemAdapter
		{
			get
			{
				return FFileSystemAdapter;
			}
			set
			{
				SetFileSystemAdapter(value);
			}
		}

		/// <summary>
		/// Assigning runs SetBaseURL, which sends requests and can throw.
		/// </summary>
		public string BaseURL
		{
			get
			{
				return FBaseURL;
			}
			set
			{
				SetBaseURL(value);
			}
		}

		public string Owner
		{
			get
			{
				return FOwner;
			}
			set
			{
				FOwner = value;
			}
		}

		/// <summary>
		/// Read-only; List updates it when it saves the listed URL.
		/// </summary>
		public string LastListedURL
		{
			get
			{
				return FLastListedURL;
			}
		}

		public bool IncludeBackLinks
		{
			get
			{
				return FIncludeBackLinks;
			}
			set
			{
				FIncludeBackLinks = value;
			}
		}

		public bool EncodeURL
		{
			get
			{
				return FEncodeURL;
			}
			set
			{
				FEncodeURL = value;
			}
		}

		/// <summary>
		/// Values 1, 2 and 4 mark DAV classes 1, 2 and 3 from the DAV header.
		/// </summary>
		public short SupportedClasses
		{
			get
			{
				return FSupportedClasses;
			}
		}

		public bool AllowHashSignInURL
		{
			get
			{
				return FAllowHashSignInURL;
			}
			set
			{
				FAllowHashSignInURL = value;
			}
		}

		public bool UseOptionsForExistenceCheck
		{
			get
			{
				return FUseOptionsForExistenceCheck;
			}
			set
			{
				FUseOptionsForExistenceCheck = value;
			}
		}

		/// <summary>
		/// A handler here replaces DoRedirection's default of following every redirect and moving
		/// BaseURL.
		/// </summary>
		public event SBHTTPSClient.TSBHTTPRedirectionEvent OnRedirection
		{
			add
			{
				FOnRedirection = (SBHTTPSClient.TSBHTTPRedirectionEvent)System.Delegate.Combine(FOnRedirection, value);
			}
			remove
			{
				FOnRedirection = (SBHTTPSClient.TSBHTTPRedirectionEvent)System.Delegate.Remove(FOnRedirection, value);
			}
		}

		/// <summary>
		/// Handlers are passed to the HTTP client only during UploadDynamic.
		/// </summary>
		public event SBHTTPSClient.TSBHTTPDynamicDataNeededEvent OnDynamicDataNeeded
		{
			add
			{
				FOnDynamicDataNeeded = (SBHTTPSClient.TSBHTTPDynamicDataNeededEvent)System.Delegate.Combine(FOnDynamicDataNeeded, value);
			}
			remove
			{
				FOnDynamicDataNeeded = (SBHTTPSClient.TSBHTTPDynamicDataNeededEvent)System.Delegate.Remove(FOnDynamicDataNeeded, value);
			}
		}

		/// <summary>
		/// Handlers receive body data only during DownloadDynamic.
		/// </summary>
		public event SBUtils.TSBDataEvent OnData
		{
			add
			{
				FOnData = (SBUtils.TSBDataEvent)System.Delegate.Combine(FOnData, value);
			}
			remove
			{
				FOnData = (SBUtils.TSBDataEvent)System.Delegate.Remove(FOnData, value);
			}
		}
	}
}
