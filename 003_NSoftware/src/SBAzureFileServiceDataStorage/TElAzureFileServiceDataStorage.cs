/*
 * Implements a data-storage backend over the Azure File service REST interface, built on the
 * custom data-storage base class. Each request path in this class follows the same sequence.
 * PrepareHTTPRequest resets the shared HTTP client and the in-memory response buffer, adds the
 * x-ms-date and x-ms-version headers and, unless a shared access signature is given, signs the
 * request with a SharedKey HMAC over canonicalized headers and resource. The caller then sends the
 * verb to a URL built by GetResourceURL and calls FinalizeHTTPRequest in a finally block. Listing
 * bodies are parsed as XML, while object properties and metadata come from response headers. The
 * DS* overrides supply the base class's acquire, list, delete, read, write and copy primitives,
 * and the public overloads fill in defaults and route into them.
 */
using System;
using System.IO;

using SBBaseClasses;
using SBConstants;
using SBCryptoProv;
using SBDataStorage;
using SBDataStorageUtils;
using SBDumper;
using SBEncoding;
using SBHTTPSClient;
using SBHTTPSCommon;
using SBHTTPSConstants;
using SBHashFunction;
using SBStrUtils;
using SBStringList;
using SBUtils;
using SBXMLCore;

namespace SBAzureFileServiceDataStorage
{
	/// <summary>
	/// Holds the account credentials, an externally supplied HTTP client and one reusable response
	/// buffer. All request helpers read and write these fields, so the preparation, execution,
	/// finalization and parsing of one request must run in sequence on the same instance.
	/// Overlapping calls would overwrite each other's headers, body and progress counters.
	/// </summary>
	public class TElAzureFileServiceDataStorage : TElCustomDataStorage
	{
		/// <summary>
		/// Storage account name, used in three places: as the host prefix in GetResourceURL, in the
		/// SharedKey Authorization value, and at the start of the canonicalized resource string.
		/// </summary>
		protected internal String FAccountName;
		
		/// <summary>
		/// Base64 text of the account key. CalculateSignature decodes it into the HMAC key, so it
		/// only matters for requests that are signed rather than carrying a shared access
		/// signature.
		/// </summary>
		protected internal String FAccountKey;
		
		protected internal bool FUseSSL;
		
		/// <summary>
		/// When true, GetResourceURL URL-encodes the object path. The canonicalized resource is
		/// built through the same method, so the signed path and the requested path match either
		/// way.
		/// </summary>
		protected internal bool FUseURLEncoding;
		
		/// <summary>
		/// Assigned from outside through the HTTPClient property and never created or freed by this
		/// class. PrepareHTTPRequest throws while it is null.
		/// </summary>
		protected internal TElHTTPSClient FHttpClient;

		/// <summary>
		/// Collects the x-ms- response headers of the latest request. PrepareHTTPRequest clears it
		/// and FinalizeHTTPRequest fills it.
		/// </summary>
		protected internal TElStringList FAzHeaders;

		/// <summary>
		/// Default response sink. It is truncated before each request and rewound afterwards, so
		/// the listing parsers and the server-error exceptions read the body from its start.
		/// </summary>
		protected internal MemoryStream FOutputStream;

		/// <summary>
		/// Lets ProcessObjectList accept a root element other than EnumerationResults instead of
		/// throwing; ProcessShareList ignores it.
		/// </summary>
		protected internal bool FLiberalMode;

		/// <summary>
		/// Metadata name, after the x-ms-meta- prefix, under which security metadata is stored.
		/// Header parsing separates that entry from ordinary metadata.
		/// </summary>
		protected internal String FSecMetadataID;

		/// <summary>
		/// Backing delegate for OnBeforeRequestSigning; PrepareHTTPRequest invokes it just before
		/// signing.
		/// </summary>
		protected internal TSBAzureFileServiceBeforeRequestSigningEvent FOnBeforeRequestSigning;
		
		/// <summary>
		/// Guards Dispose so the owned stream and list are freed only once.
		/// </summary>
		protected internal bool FDisposed;

		/// <summary>
		/// Bytes counted so far by the progress proxy of the current transfer; CreateProxyStream
		/// resets it to 0.
		/// </summary>
		protected internal long FProxyProcessed;

		/// <summary>
		/// Expected total for progress reports. A value of -1 means unknown until
		/// HandleProxyAfterWrite reads it from the response.
		/// </summary>
		protected internal long FProxyTotal;

		/// <summary>
		/// Progress callback of the current proxied transfer, stored by CreateProxyStream for the
		/// proxy event handlers.
		/// </summary>
		protected internal TSBDataStorageProgressFunc FProxyCurrProgressFunc;

		/// <summary>
		/// Replaces only the reference; the previous client is neither closed nor freed.
		/// </summary>
		protected internal void SetHTTPClient(TElHTTPSClient Value)
		{
			FHttpClient = Value;
		}

		/// <summary>
		/// Replaces every run of spaces and tabs with a single space and keeps all other
		/// characters, so header values canonicalize the same way regardless of spacing. For
		/// example, "a \t  b" becomes "a b". Leading and trailing runs also shrink to one space
		/// rather than being removed, and a null value gives an empty string.
		/// </summary>
		private string CollapseWhitespace(string Value)
		{
			bool InWhitespace;
            int I;
			var Result = "";
			InWhitespace = false;
            for (I = 0; I <= (Value != null ? Value.Length : 0) - 1; I++)
			{
				if (IsWhitespace(Value[I]))
				{
					if (!InWhitespace)
					{
						// Only the first blank of a run is emitted; InWhitespace suppresses the
						// rest until a non-blank character resets it.
						Result = Result + " ";
						InWhitespace = true;
					}
				}
				else
				{
					Result = Result + new String(Value[I], 1);
					InWhitespace = false;
				}
			}
			return Result;
		}

		/// <summary>
		/// Only space and horizontal tab count as blanks; line breaks pass through as ordinary
		/// characters.
		/// </summary>
		private static bool IsWhitespace(char C)
		{
			var Result = C == ' ' || C == '\x9';
			return Result;
		}

		/// <summary>
		/// Bundles the storage instance and the running hash, so the static helpers can reach the
		/// request headers and feed the same MAC.
		/// </summary>
		private struct SignatureContext
		{
			public TElAzureFileServiceDataStorage Storage;
			public TElHashFunction HF;
		}

		/// <summary>
		/// Finds a header among the client's custom request headers. Each stored name is
		/// lower-cased before comparison, so the argument must already be lower case. Returns the
		/// trimmed value of the first match, or an empty string when nothing matches.
		/// </summary>
		private static string GetRequestHeaderValue(ref SignatureContext a, string LowerCaseHeaderName)
		{
            int I;
			String Name = null, Value = null, TmpStr = "";
            for (I = 0; I <= a.Storage.FHttpClient.RequestParameters.CustomHeaders.Count - 1; I++)
			{
				// Entries that cannot be split at ':' are ignored rather than treated as a match.
				if (SBStrUtils.__Global.StringSplitPV(a.Storage.FHttpClient.RequestParameters.CustomHeaders[I], out Name, out Value, ':'))
				{
					Name = SBStrUtils.__Global.StringToLower(Name);
					if (SBUtils.__Global.CompareStr(Name, LowerCaseHeaderName) == 0)
					{
						TmpStr = SBStrUtils.__Global.StringTrim(Value);
						break;
					}
				}
			}
			SBUtils.__Global.ReleaseString(ref Name);
			SBUtils.__Global.ReleaseString(ref Value);
			return TmpStr;
		}

		/// <summary>
		/// Adds one field of the string to sign: the UTF-8 header value when present, then always a
		/// line feed. A missing header therefore still contributes an empty line and keeps the
		/// later fields in place.
		/// </summary>
		private static void HashHeaderValue(ref SignatureContext a, string LowerCaseHeaderName)
		{
			string Str = GetRequestHeaderValue(ref a, LowerCaseHeaderName);
			byte[] Bytes = SBStrUtils.__Global.StrToUTF8(Str);
			if ((Str != null ? Str.Length : 0) > 0)
			{
				a.HF.Update(Bytes);
			}
			a.HF.Update(SBConstants.__Global.LFByteArray);
			SBUtils.__Global.ReleaseArray(ref Bytes);
		}

		/// <summary>
		/// Readies the shared client for the next call, and the order matters. Custom headers are
		/// reset and refilled from Headers, x-ms-date and x-ms-version are appended, the
		/// OnBeforeRequestSigning handlers run, and only then is the signature computed over the
		/// headers as they stand. Anything a handler adds is therefore signed too. ContentType is
		/// always applied; ContentLength only for PUT and POST. Must be followed by the request
		/// call and FinalizeHTTPRequest.
		/// </summary>
		protected internal void PrepareHTTPRequest(String HTTPMethod, String Share, String ObjPath, TElStringList QueryParams,
			String ContentType, String ContentMD5, long ContentLength, TElStringList Headers, String SharedAccessSignature,
			String Version, Stream OutputStream)
		{
			string Signature;
			string Authorization;
			int I;
            string ResVersion;
            if (FHttpClient == null)
			{
				throw new EElAzureFileServiceDataStorageError(129039, "HTTP client not found");
			}
			// Keep-alive, at most three redirects and HTTP/1.1 are reapplied on every request,
			// overriding whatever the client held before.
			FHttpClient.KeepAlivePolicy = TSBHTTPKeepAlivePolicy.kapPreferKeepAlive;
			FHttpClient.MaxRedirections = 3;
			FHttpClient.HTTPVersion = TSBHTTPVersion.hvHTTP11;
			// Dropping the previous response's headers here means FAzHeaders only ever describes
			// the latest request.
			FAzHeaders.Clear();
			// The date is read once and reused for the x-ms-date header below, so the header and
			// the request parameter carry the same instant.
			FHttpClient.RequestParameters.Date = SBUtils.__Global.UTCNow();
			FHttpClient.RequestParameters.ContentType = ContentType;
			// Clearing first stops headers of the previous request from leaking into this one and
			// into its signature.
			FHttpClient.RequestParameters.CustomHeaders.Clear();
			if (Headers != null)
			{
				// Caller headers come first, so in the canonicalized header sort they carry lower
				// index tags than the standard headers added next.
				for (I = 0; I <= Headers.Count - 1; I++)
				{
					FHttpClient.RequestParameters.CustomHeaders.Add(Headers[I]);
				}
			}
			FHttpClient.RequestParameters.CustomHeaders.Add("x-ms-date: " + TElHTTPUtils.DateTimeToHTTPTime(FHttpClient.RequestParameters.Date));
			// An empty or null Version falls back to the built-in default API version.
			ResVersion =
				(Version != null ? Version.Length : 0) == 0 ? "2017-04-17"
				: Version;
			FHttpClient.RequestParameters.CustomHeaders.Add("x-ms-version: " + ResVersion);
			// Only PUT and POST carry a length. CalculateSignature applies the same verb test
			// before signing the length field.
			if (SBUtils.__Global.CompareStr(HTTPMethod, "PUT") == 0 || SBUtils.__Global.CompareStr(HTTPMethod, "POST") == 0)
			{
				FHttpClient.RequestParameters.ContentLength = ContentLength;
			}
			// Handlers receive the client after the standard headers are in place and before the
			// signature is computed.
			if (FOnBeforeRequestSigning != null)
			{
				FOnBeforeRequestSigning(this, FHttpClient);
			}
			// Without a shared access signature, the request is signed with the account key. With
			// one, the Authorization value is emptied and access rests on the signature that
			// GetResourceURL appends to the URL.
			if ((SharedAccessSignature != null ? SharedAccessSignature.Length : 0) == 0)
			{
				Signature = this.CalculateSignature(HTTPMethod, Share, ObjPath, QueryParams, ContentMD5);
				Authorization = "SharedKey " + FAccountName + ":" + Signature;
				FHttpClient.RequestParameters.Authorization = Authorization;
			}
			else
			{
				FHttpClient.RequestParameters.Authorization = "";
			}
			// The shared buffer is truncated even when a caller stream is supplied, so leftover
			// bytes from an earlier response can't be mistaken for this one's error body.
			FOutputStream.SetLength(0);
			// A null OutputStream sends the body to FOutputStream, which the listing and ACL
			// methods parse afterwards.
			if (OutputStream == null)
			{
				FHttpClient.OutputStream = FOutputStream;
			}
			else
			{
				FHttpClient.OutputStream = OutputStream;
			}
		}

		/// <summary>
		/// Runs after every request in a finally block. It rewinds FOutputStream so parsers and
		/// error objects read the body from offset zero, copies response headers that start with
		/// x-ms- into FAzHeaders, and closes the connection. A failure while closing goes to
		/// DefaultExceptionHandler and is rethrown only when that handler returns true; otherwise
		/// it is swallowed.
		/// </summary>
		protected internal void FinalizeHTTPRequest()
		{
			int I;
			FOutputStream.Position = 0;
			for (I = 0; I <= FHttpClient.ResponseHeaders.Count - 1; I++)
			{
				if (SBStrUtils.__Global.StringStartsWith(FHttpClient.ResponseHeaders[I], "x-ms-"))
				{
					FAzHeaders.Add(FHttpClient.ResponseHeaders[I]);
				}
			}
			try
			{
				FHttpClient.Close(true);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Scheme used for every URL; it is prepended to GetResourceURL's result, which never
		/// includes one.
		/// </summary>
		protected internal string GetHTTPPrefix()
		{
			string Result;
			if (FUseSSL)
			{
				Result = "https://";
			}
			else
			{
				Result = "http://";
			}
			return Result;
		}

		/// <summary>
		/// Builds the account host, share, object path and query string in that order. With
		/// IncludeHost false it returns only the path part, which GetCanonicalizedResourceString
		/// signs. Query values are URL-encoded, names are not, and entries that can't be split are
		/// copied verbatim. Example: account "acct", share "s", path "dir", params
		/// ["restype=directory"] and no SAS give
		/// "acct.file.core.windows.net/s/dir?restype=directory".
		/// </summary>
		protected internal String GetResourceURL(bool IncludeHost, String Share, String ObjPath, TElStringList QueryParams,
			String SharedAccessSignature)
		{
			int I;
			string Res = "", Nam = null, Val = "";
			if (IncludeHost)
			{
				// An empty account name raises an error instead of producing a host that begins
				// with a dot.
				if (SBStrUtils.__Global.StringIsEmpty(FAccountName))
				{
					throw new EElAzureFileServiceDataStorageError(129030,
						"AccountName must not be empty");
				}
				Res = FAccountName + ".file.core.windows.net";
			}
			if ((Share != null ? Share.Length : 0) > 0)
			{
				// Each non-empty part gets its own leading '/'. An empty share with a non-empty
				// path yields just "/path".
				Res = Res + "/" + Share;
			}
			if ((ObjPath != null ? ObjPath.Length : 0) > 0)
			{
				// Encoding applies to the whole path string, including any '/' separators it
				// contains, as URLEncode handles them.
				if (FUseURLEncoding)
				{
					Nam = SBEncoding.__Global.URLEncode(ObjPath);
				}
				else
				{
					Nam = ObjPath;
				}
				Res = Res + "/" + Nam;
			}
			// A query part is started when there are parameters, a SAS, or both.
			if ((QueryParams != null && QueryParams.Count > 0) || (SharedAccessSignature != null ? SharedAccessSignature.Length : 0) > 0)
			{
				Res = Res + "?";
				if (QueryParams != null)
				{
					for (I = 0; I <= QueryParams.Count - 1; I++)
					{
						// Splits each parameter into name and value; only the value is encoded.
						if (SBStrUtils.__Global.StringSplitPV(QueryParams[I], out Nam, out Val))
						{
							Res = Res + Nam + "=" + SBEncoding.__Global.URLEncode(Val);
						}
						else
						{
							Res = Res + QueryParams[I];
						}
						// Separators go between parameters only, never after the last one.
						if (I < QueryParams.Count - 1)
						{
							Res = Res + "&";
						}
					}
				}
				// The SAS is appended unencoded after an '&', so it must already be in
				// query-string form.
				if ((SharedAccessSignature != null ? SharedAccessSignature.Length : 0) > 0)
				{
					Res = Res + "&" + SharedAccessSignature;
				}
			}
			return Res;
		}

		/// <summary>
		/// Produces the resource part of the string to sign: "/" plus the account plus the
		/// host-less path, then one line per distinct query parameter name. Each parameter is
		/// tagged with its original index in hex, so duplicates keep their order after sorting and
		/// are then merged into one comma-separated value. Example: account "acct", share "s", path
		/// "dir" and params "restype=directory" and "comp=list" give
		/// "/acct/s/dir\ncomp:list\nrestype:directory".
		/// </summary>
		protected internal String GetCanonicalizedResourceString(String Share, String ObjPath, TElStringList QueryParams)
		{
			String ParamName = "", ParamValue = "", LNam = null, LVal = null, Str = "";
			int P;
			// When neither share nor path is given, the path is empty and the resource becomes
			// just the account followed by a slash.
			var Result = GetResourceURL(false, Share, ObjPath, null, "");
			if (Result == "")
			{
				Str = "/" + FAccountName + "/";
			}
			else
			{
				Str = "/" + FAccountName + Result;
			}
			if (QueryParams != null && QueryParams.Count > 0)
			{
				TElStringList LQP;
				LQP = new TElStringList();
				try
				{
					int I;
					for (I = 0; I <= QueryParams.Count - 1; I++)
					{
						if (!SBStrUtils.__Global.StringSplitPV(QueryParams[I], out LNam, out LVal))
						{
							continue;
						}
						// Names are trimmed and values only lose leading blanks. Names are not
						// lower-cased here, unlike header names.
						LNam = SBStrUtils.__Global.StringTrim(LNam);
						LVal = SBStrUtils.__Global.StringTrimStart(LVal);
						// IntToHex(I, 4) turns index 1 into "0001". The bracketed tag orders equal
						// names by position during the sort and is cut off again below; Result is
						// only scratch space at this point.
						Result = LNam + "[" + SBUtils.__Global.IntToHex(I, 4) + "]=" + LVal;
						LQP.Add(Result);
					}
					// Sorting puts parameter names in order; after that, entries with the same
					// name sit next to each other.
					LQP.Sort();
					ParamName = "";
					ParamValue = "";
					for (I = 0; I <= LQP.Count - 1; I++)
					{
						if (!SBStrUtils.__Global.StringSplitPV(LQP[I], out LNam, out LVal))
						{
							continue;
						}
						// Keeps the text before '[' to recover the bare parameter name.
						P = SBStrUtils.__Global.StringIndexOf(LNam, '[');
						LNam = SBStrUtils.__Global.StringSubstring(LNam, 0, P);
						// An entry with the same name as the previous one extends its
						// comma-separated value. A new name flushes the pending line and starts
						// another.
						if (string.Equals(LNam, ParamName))
						{
							ParamValue = ParamValue + "," + LVal;
						}
						else
						{
							if ((ParamValue != null ? ParamValue.Length : 0) > 0)
							{
								Str = Str + "\n" + ParamValue;
							}
							ParamValue = LNam + ":" + LVal;
							ParamName = LNam;
						}
					}
					// Flushes the last pending parameter line, which the loop never writes itself.
					if ((ParamValue != null ? ParamValue.Length : 0) > 0)
					{
						Str = Str + "\n" + ParamValue;
					}
				}
				finally
				{
					object Tmp = LQP;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					LQP = null;
				}
			}
			return Str;
		}

		/// <summary>
		/// Builds the canonicalized header block from the request's custom headers. Only names
		/// containing x-ms- are kept; names are trimmed and lower-cased and runs of blanks in
		/// values are collapsed. Entries are sorted with the same index-tag scheme used for query
		/// parameters, duplicates are joined by commas, and every line ends with a line feed.
		/// Example: "x-ms-version: V" and "x-ms-date: D" yield "x-ms-date:D\nx-ms-version:V\n";
		/// with no x-ms- headers the result is empty.
		/// </summary>
		protected internal String GetCanonicalizedHeadersString()
		{
			String LastHdrName = "", LastHdrValue = "",
				Str = null, LNam = null, LVal = null;
			int P;
			var Result = "";
			TElStringList Headers;
			Headers = new TElStringList();
			try
			{
				int I;
				for (I = 0; I <= FHttpClient.RequestParameters.CustomHeaders.Count - 1; I++)
				{
					Str = FHttpClient.RequestParameters.CustomHeaders[I];
					if (!SBStrUtils.__Global.StringSplitPV(Str, out LNam, out LVal, ':'))
					{
						continue;
					}
					LNam = SBStrUtils.__Global.LowerCase(SBStrUtils.__Global.StringTrim(LNam));
					LVal = SBStrUtils.__Global.StringTrimStart(LVal);
					// StringIndexOf looks for x-ms- anywhere in the name, not just at its start.
					if (SBStrUtils.__Global.StringIndexOf(LNam, "x-ms-") < 0)
					{
						continue;
					}
					// The index tag sits in the name part, and the value is stored with its blank
					// runs collapsed.
					Str = LNam + "[" + SBUtils.__Global.IntToHex(I, 4) + "]:" + CollapseWhitespace(LVal);
					Headers.Add(Str);
				}
				// After sorting, headers are in name order and repeated names are adjacent.
				Headers.Sort();
				LastHdrName = "";
				LastHdrValue = "";
				for (I = 0; I <= Headers.Count - 1; I++)
				{
					if (!SBStrUtils.__Global.StringSplitPV(Headers[I], out LNam, out LVal, ':'))
					{
						continue;
					}
					P = SBStrUtils.__Global.StringIndexOf(LNam, '[');
					LNam = SBStrUtils.__Global.StringSubstring(LNam, 0, P - 0);
					// Repeated header names are joined into one line with comma-separated values.
					if (string.Equals(LNam, LastHdrName))
					{
						LastHdrValue = LastHdrValue + "," + LVal;
					}
					else
					{
						// Each finished line gets a trailing line feed, unlike the resource
						// string, where each line is preceded by one.
						if ((LastHdrValue != null ? LastHdrValue.Length : 0) > 0)
						{
							Result = Result + LastHdrValue + "\n";
						}
						LastHdrValue = LNam + ":" + LVal;
						LastHdrName = LNam;
					}
				}
				if ((LastHdrValue != null ? LastHdrValue.Length : 0) > 0)
				{
					Result = Result + LastHdrValue + "\n";
				}
			}
			finally
			{
				object Tmp = Headers;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Headers = null;
			}
			return Result;
		}

		/// <summary>
		/// Computes the SharedKey signature: an HMAC keyed with the Base64-decoded account key,
		/// returned as Base64. Fields are fed to the hash one by one in this order: verb,
		/// content-encoding, content-language, content-length, content-md5, content type, an empty
		/// field, if-modified-since, if-match, if-none-match, if-unmodified-since, range. The
		/// canonicalized headers and resource follow. Changing the order or the formatting of any
		/// field makes the result differ from what the server recomputes.
		/// </summary>
		protected internal String CalculateSignature(String HTTPMethod, String Share, String ObjPath, TElStringList QueryParams,
			String ContentMD5)
		{
			SignatureContext a = new SignatureContext();
            
			TElHMACKeyMaterial KM;
			byte[] Data, Res;
			object Tmp;

			a.Storage = this;
			// The key material gets no explicit crypto provider. The nested finally blocks free
			// the hash object before the key material.
			KM = new TElHMACKeyMaterial((TElCustomCryptoProvider)null);
			try
			{
                KM.Key = SBUtils.__Global.BytesOfString(SBEncoding.__Global.Base64DecodeString(FAccountKey));
				a.HF = new TElHashFunction(29443, KM);
				try
				{
					Data = SBUtils.__Global.BytesOfString(HTTPMethod);
					// The verb is hashed as raw string bytes and closed by its own line feed.
					a.HF.Update(Data);
					SBUtils.__Global.ReleaseArray(ref Data);
					a.HF.Update(SBConstants.__Global.LFByteArray);
					HashHeaderValue(ref a, "content-encoding");
					HashHeaderValue(ref a, "content-language");
					// Content length is signed only for PUT or POST with a positive length;
					// otherwise the field stays empty. A zero-length body therefore signs an empty
					// field, not "0".
					if ((SBUtils.__Global.CompareStr(HTTPMethod, "PUT") == 0 || SBUtils.__Global.CompareStr(HTTPMethod, "POST") == 0)
						&& FHttpClient.RequestParameters.ContentLength > 0)
					{
						Data = SBUtils.__Global.BytesOfString(SBStrUtils.__Global.IntToStr(FHttpClient.RequestParameters.ContentLength));
						a.HF.Update(Data);
						SBUtils.__Global.ReleaseArray(ref Data);
					}
					a.HF.Update(SBConstants.__Global.LFByteArray);
					HashHeaderValue(ref a, "content-md5");
					// The content type comes from the request parameter set in PrepareHTTPRequest,
					// not from the custom headers.
					Data = SBStrUtils.__Global.StrToUTF8(FHttpClient.RequestParameters.ContentType);
					a.HF.Update(Data);
					SBUtils.__Global.ReleaseArray(ref Data);
					a.HF.Update(SBConstants.__Global.LFByteArray);
					// This extra line feed leaves an empty field between content type and
					// if-modified-since. The request date is signed through x-ms-date in the
					// canonicalized headers instead.
					a.HF.Update(SBConstants.__Global.LFByteArray);
					HashHeaderValue(ref a, "if-modified-since");
					HashHeaderValue(ref a, "if-match");
					HashHeaderValue(ref a, "if-none-match");
					HashHeaderValue(ref a, "if-unmodified-since");
					HashHeaderValue(ref a, "range");
					// The canonicalized headers already end with a line feed, so the resource
					// string follows directly without a separator.
					Data = SBStrUtils.__Global.StrToUTF8(this.GetCanonicalizedHeadersString());
					a.HF.Update(Data);
					SBUtils.__Global.ReleaseArray(ref Data);
					Data = SBStrUtils.__Global.StrToUTF8(
						this.GetCanonicalizedResourceString(Share, ObjPath, QueryParams));
					a.HF.Update(Data);
					SBUtils.__Global.ReleaseArray(ref Data);
					// Finish completes the MAC. The Base64 text is what PrepareHTTPRequest places
					// after "SharedKey account:".
					Res = a.HF.Finish();
					var Result = SBEncoding.__Global.Base64EncodeArray(Res, false);
					return Result;
				}
				finally
				{
					Tmp = a.HF;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					a.HF = null;
				}
			}
			finally
			{
				Tmp = KM;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				KM = null;
			}
		}

		/// <summary>
		/// Parses an EnumerationResults XML body and adds one entry to List for each Share element:
		/// name, last-modified time, ETag, quota and metadata. Any other root element raises an
		/// error regardless of LiberalMode. Children of Shares that are not Share elements are
		/// skipped.
		/// </summary>
		protected internal void ProcessShareList(Stream Stream, TElAzureFileServiceDataStorageShareList List)
		{
			TElXMLDOMDocument XDoc;
			TElXMLDOMNode XNode, ChildNode, TmpNode;
			String Name;
			String LastModifiedStr = null;
			String ETag = null;
			String QuotaStr;
			TElXMLDOMNodeList ShareNodes, MetaNodes;
			int Quota = 0;
			int I, J;
			XDoc = new TElXMLDOMDocument();
			var Metadata = new TElAzureFileServiceMetadata();
			try
			{
				// The body is read from Stream's current position. ListShares passes
				// FOutputStream, which FinalizeHTTPRequest has already rewound.
				XDoc.LoadFromStream(Stream, false, 4, "utf-8", false);
				if (SBUtils.__Global.CompareStr(XDoc.DocumentElement.LocalName, "EnumerationResults") != 0)
				{
					throw new EElAzureFileServiceDataStorageError(129035,
						"Unexpected message");
				}
				XNode = XDoc.DocumentElement.FindNode("Shares");
				if (XNode != null)
				{
					ShareNodes = XNode.ChildNodes;
					if (ShareNodes != null)
					{
						for (I = 0; I <= ShareNodes.Length - 1; I++)
						{
							XNode = ShareNodes[I];
							if (SBUtils.__Global.CompareStr(XNode.NodeName, "Share") != 0)
							{
								continue;
							}
							ChildNode = XNode.FindNode("Name");
							Name = __Global.GetNodeText(ChildNode);
							ChildNode = XNode.FindNode("Properties");
							if (ChildNode != null)
							{
								TmpNode = ChildNode.FindNode("Last-Modified");
								LastModifiedStr = __Global.GetNodeText(TmpNode);
								TmpNode = ChildNode.FindNode("Etag");
								ETag = __Global.GetNodeText(TmpNode);
								TmpNode = ChildNode.FindNode("Quota");
								QuotaStr = __Global.GetNodeText(TmpNode);
								// A missing or non-numeric quota is recorded as -1.
								if (!SBStrUtils.__Global.TryStrToInt(QuotaStr, out Quota))
								{
									Quota = -1;
								}
							}
							ChildNode = XNode.FindNode("Metadata");
							// One metadata object is reused for every share. Clearing it per share
							// keeps one share's entries from carrying over to the next.
							Metadata.Clear();
							MetaNodes = ChildNode.ChildNodes;
							if (MetaNodes != null)
							{
								for (J = 0; J <= MetaNodes.Length - 1; J++)
								{
									// Each child element's name becomes a metadata key and its
									// text becomes the value.
									Metadata.Add(MetaNodes[J].NodeName, __Global.GetNodeText(MetaNodes[J]));
								}
							}
							// Last-Modified arrives as HTTP date text and is converted here.
							List.AddShare(Name, TElHTTPUtils.HTTPTimeToDateTime(LastModifiedStr), ETag, Quota, Metadata);
						}
					}
				}
			}
			finally
			{
				object Tmp = XDoc;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				XDoc = null;
				Tmp = Metadata;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Metadata = null;
			}
		}

		/// <summary>
		/// Parses one page of a directory listing and returns the NextMarker text, which
		/// InternalList hands back as the continuation token. The root's DirectoryPath attribute
		/// becomes the parent directory of every entry. File elements become file objects sized
		/// from Content-Length (-1 when not numeric); Directory elements become folder objects;
		/// other elements are skipped. Each object is created for ShareName and added to List
		/// through AddToList.
		/// </summary>
		protected internal String ProcessObjectList(Stream Stream, String ShareName, TElDataStorageObjectList List)
		{
			TElXMLDOMDocument XDoc;
			TElXMLDOMNode XNode, XChildNode, XIntNode;
			TElXMLDOMNodeList Nodes;
			TElAzureFileServiceDataStorageObject NewObj;
			String Prefix, Value;
			int I;
			XDoc = new TElXMLDOMDocument();
			try
			{
				XDoc.LoadFromStream(Stream, false, 4, "utf-8", false);
				// In liberal mode a response with an unexpected root element is still parsed.
				if (SBUtils.__Global.CompareStr(XDoc.DocumentElement.LocalName, "EnumerationResults") != 0 && !FLiberalMode)
				{
					throw new EElAzureFileServiceDataStorageError(129035,
						"Unexpected message");
				}
				// The response must carry a DirectoryPath attribute on its root element.
				Prefix = XDoc.DocumentElement.GetAttributeNode("DirectoryPath").Value;
				XNode = XDoc.DocumentElement.FindNode("Entries");
				if (XNode != null)
				{
					Nodes = XNode.ChildNodes;
					if (Nodes != null)
					{
						for (I = 0; I <= Nodes.Length - 1; I++)
						{
							XNode = Nodes[I];
							if (SBUtils.__Global.CompareStr(XNode.NodeName, "File") == 0)
							{
								NewObj = new TElAzureFileServiceDataStorageFile(this, ShareName);
								NewObj.FParentDir = Prefix;
								XChildNode = XNode.FindNode("Name");
								NewObj.FName = __Global.GetNodeText(XChildNode);
								XChildNode = XNode.FindNode("Properties");
								// Without a Properties element, the file's size is left at its
								// initial value.
								if (XChildNode != null)
								{
									XIntNode = XChildNode.FindNode("Content-Length");
									((TElAzureFileServiceDataStorageFile)NewObj).FSize = SBStrUtils.__Global.StrToIntDef(__Global.GetNodeText(XIntNode), -1);
								}
								NewObj.AddToList(List);
							}
							else if (SBUtils.__Global.CompareStr(XNode.NodeName, "Directory") == 0)
							{
								NewObj = new TElAzureFileServiceDataStorageFolder(this, ShareName);
								NewObj.FParentDir = Prefix;
								XChildNode = XNode.FindNode("Name");
								NewObj.FName = __Global.GetNodeText(XChildNode);
								NewObj.AddToList(List);
							}
						}
					}
				}
				// NextMarker is read whether or not an Entries element was present.
				XNode = XDoc.DocumentElement.FindNode("NextMarker");
				Value = __Global.GetNodeText(XNode);
				var Result = Value;
				return Result;
			}
			finally
			{
				object Tmp = XDoc;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				XDoc = null;
			}
		}

		/// <summary>
		/// Builds a file or folder object from the headers of the last response rather than from a
		/// body. Path is split at its last '/': "a/b/c.txt" gives parent "a/b" and name "c.txt",
		/// while a path without '/' has an empty parent. ETag, Last-Modified and the
		/// server-encryption flag are read for both kinds; size and content properties only for
		/// files.
		/// </summary>
		protected internal TElAzureFileServiceDataStorageObject ProcessObjectFromHeader(
			TSBAzureFileServiceDataStorageObjectType ObjectType, String ShareName, String Path, String SharedAccessSignature,
			TElStringList Data)
		{
			TElAzureFileServiceDataStorageObject Result;
			int I;
            String Hdr, Nam, DateStr;
			String[] SubStrs;
			byte[] HTTPBody;
			TElAzureFileServiceObjectReadParams ReadParams;
			int P = SBStrUtils.__Global.StringLastIndexOf(Path, '/');
			string Dir, FName;
			if (P > -1)
			{
				Dir = SBStrUtils.__Global.StringSubstring(Path, 0, P);
				FName = SBStrUtils.__Global.StringSubstring(Path, P + 1);
			}
			else
			{
				Dir = SBStrUtils.__Global.EmptyString;
				FName = Path;
			}
			if (ObjectType == TSBAzureFileServiceDataStorageObjectType.otFile)
			{
				Result = new TElAzureFileServiceDataStorageFile(this, ShareName);
			}
			else
			{
				Result = new TElAzureFileServiceDataStorageFolder(this, ShareName);
			}
			Result.FParentDir = Dir;
			Result.FName = FName;
			// Header lookups are made by name on the client's current response headers, so this
			// method must run before another request replaces them.
			Result.FETag = FHttpClient.GetHeaderByName(FHttpClient.ResponseHeaders, "Etag");
			DateStr = FHttpClient.GetHeaderByName(FHttpClient.ResponseHeaders, "Last-Modified");
			if (!SBStrUtils.__Global.StringIsEmpty(DateStr))
			{
				Result.FLastModified = TElHTTPUtils.HTTPTimeToDateTime(DateStr);
			}
			// The object counts as encrypted only when x-ms-server-encrypted equals "true",
			// compared case-insensitively.
			Result.FEncrypted = SBStrUtils.__Global.StringEquals(FHttpClient.GetHeaderByName(FHttpClient.ResponseHeaders, "x-ms-server-encrypted"), "true", true);
			for (I = 0; I <= FHttpClient.ResponseHeaders.Count - 1; I++)
			{
				Hdr = FHttpClient.ResponseHeaders[I];
				// Metadata headers are matched case-insensitively on the x-ms-meta- prefix and
				// split at ':'. Only headers that split into exactly two parts are used, so a
				// header whose value contains ':' is skipped.
				if (SBStrUtils.__Global.StringStartsWith(Hdr, "x-ms-meta-", true))
				{
					SubStrs = SBStrUtils.__Global.StringSplit(Hdr, ':');
					if ((SubStrs != null ? SubStrs.Length : 0) == 2)
					{
						// Substring from 10 drops the ten characters of "x-ms-meta-".
						Nam = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(SubStrs[0], 10));
						// For files, the entry named by FSecMetadataID is kept apart as security
						// metadata, stored as the bytes of the header text, and marks the object
						// as secured. Every other entry goes to the ordinary metadata.
						if (ObjectType == TSBAzureFileServiceDataStorageObjectType.otFile && SBStrUtils.__Global.StringEquals(Nam, FSecMetadataID, true))
						{
							((TElAzureFileServiceDataStorageFile)Result).FSecMetadata =
								SBUtils.__Global.BytesOfString(SBStrUtils.__Global.StringTrim(SubStrs[1]));
							Result.FSecured = true;
						}
						else
						{
							Result.Metadata.Add(Nam, SBStrUtils.__Global.StringTrim(SubStrs[1]));
						}
					}
				}
			}
			if (ObjectType == TSBAzureFileServiceDataStorageObjectType.otFile)
			{
				((TElAzureFileServiceDataStorageFile)Result).FSize =
					SBStrUtils.__Global.StrToIntDef(FHttpClient.GetHeaderByName(FHttpClient.ResponseHeaders, "Content-Length"), -1);
				((TElAzureFileServiceDataStorageFile)Result).FContentType = FHttpClient.GetHeaderByName(FHttpClient.ResponseHeaders, "Content-Type");
				((TElAzureFileServiceDataStorageFile)Result).FContentMD5 = FHttpClient.GetHeaderByName(FHttpClient.ResponseHeaders, "Content-MD5");
				((TElAzureFileServiceDataStorageFile)Result).FContentEncoding = FHttpClient.GetHeaderByName(FHttpClient.ResponseHeaders, "Content-Encoding");
				((TElAzureFileServiceDataStorageFile)Result).FContentLanguage = FHttpClient.GetHeaderByName(FHttpClient.ResponseHeaders, "Content-Language");
				((TElAzureFileServiceDataStorageFile)Result).FContentDisposition = FHttpClient.GetHeaderByName(FHttpClient.ResponseHeaders, "Content-Disposition");
				// In embedded mode, security metadata lives inside the file content. A separate
				// read through DSGetEmbSecMetadata decides FSecured: any non-empty result marks
				// the file as secured.
				if (FEmbeddedMetadataMode)
				{
					HTTPBody = SBUtils.__Global.EmptyArray();
					ReadParams = new TElAzureFileServiceObjectReadParams(ShareName, Path, SharedAccessSignature);
					try
					{
						DSGetEmbSecMetadata(null, ReadParams, ref HTTPBody);
						if ((HTTPBody != null ? HTTPBody.Length : 0) > 0)
						{
							Result.FSecured = true;
						}
					}
					finally
					{
						object Tmp = ReadParams;
						SBUtils.__Global.FreeAndNil(ref Tmp);
						ReadParams = null;
					}
				}
			}
			return Result;
		}

		/// <summary>
		/// Wraps BaseStream so progress can be reported as bytes pass through. Uploads hook the
		/// proxy's reads; downloads hook its writes. Resetting the counters here ties the proxy
		/// fields to one transfer at a time; DSRawReadBlock frees the proxy after its request.
		/// </summary>
		protected internal Stream CreateProxyStream(Stream BaseStream, long TotalBytes, bool UploadMode,
			TSBDataStorageProgressFunc ProgressFunc)
		{
			Stream Result;
			TElProxyStream LStream;
			LStream = new TElProxyStream(BaseStream);
			if (UploadMode)
			{
				LStream.OnAfterRead += HandleProxyAfterRead;
			}
			else
			{
				LStream.OnAfterWrite += HandleProxyAfterWrite;
			}
			Result = LStream;
			// The counters and the callback are instance fields, so starting a second proxied
			// transfer replaces the first one's progress state.
			FProxyProcessed = 0;
			FProxyTotal = TotalBytes;
			FProxyCurrProgressFunc = ProgressFunc;
			return Result;
		}

		/// <summary>
		/// Calls ProgressFunc, when set, with a fresh Cancel flag. If the callback sets the flag,
		/// the operation aborts by throwing, which unwinds through the callers' finally blocks and
		/// their FinalizeHTTPRequest calls.
		/// </summary>
		protected internal void ReportProgress(TSBDataStorageProgressFunc ProgressFunc, TSBDataStorageOperation Operation, long Total,
			long Current)
		{
			bool Cancel;
			if (ProgressFunc != null)
			{
				Cancel = false;
				ProgressFunc(Operation, Total, Current, null, ref Cancel);
				if (Cancel)
				{
					throw new EElAzureFileServiceDataStorageError(129042,
						"Operation interrupted by user");
				}
			}
		}

		/// <summary>
		/// Returns the stream's length, or -1 when reading Length throws (as .NET streams without
		/// seek support do) and DefaultExceptionHandler does not ask for a rethrow.
		/// DSRawWriteObject treats -1 as an unknown size.
		/// </summary>
		protected internal long TryGetStreamSize(Stream Stream)
		{
			var Result = (long)-1;
			try
			{
				Result = Stream.Length;
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				{
					throw;
				}
			}
			return Result;
		}

		/// <summary>
		/// Upload progress: reports the count as it stood before this chunk, then adds Count.
		/// </summary>
		protected internal void HandleProxyAfterRead(object Sender, long Count)
		{
			ReportProgress(FProxyCurrProgressFunc, TSBDataStorageOperation.dsoWrite, FProxyTotal, FProxyProcessed);
			FProxyProcessed = FProxyProcessed + Count;
		}

		/// <summary>
		/// Download progress. When the total was given as -1, the first write takes it from the
		/// response's ContentLength and, if nothing has been counted yet, sends a zero report
		/// first. Each write then adds Count and reports the running total. Example: a 1000-byte
		/// body written in chunks of 600 and 400 reports 0, 600 and 1000, each out of 1000.
		/// </summary>
		protected internal void HandleProxyAfterWrite(object Sender, long Count)
		{
			if (FProxyTotal == -1)
			{
				FProxyTotal = FHttpClient.ContentLength;
				if (FProxyProcessed == 0)
				{
					ReportProgress(FProxyCurrProgressFunc, TSBDataStorageOperation.dsoRead, FProxyTotal, 0);
				}
			}
			FProxyProcessed = FProxyProcessed + Count;
			ReportProgress(FProxyCurrProgressFunc, TSBDataStorageOperation.dsoRead, FProxyTotal, FProxyProcessed);
		}

		/// <summary>
		/// Finds an object's properties with HEAD requests. For otFile or otUnknown it first probes
		/// for a file; for otFolder or otUnknown it then probes with restype=directory. The first
		/// 200 answer is turned into an object by ProcessObjectFromHeader inside the try, before
		/// FinalizeHTTPRequest runs. If no probe succeeds, a server error carrying the last status
		/// code is thrown.
		/// </summary>
		protected internal TElAzureFileServiceDataStorageObject GetObjectInfo(String ShareName, String Path,
			TSBAzureFileServiceDataStorageObjectType ObjectType, String SharedAccessSignature)
		{
			int Response;
			String URL;
			TElStringList Params;
			TElAzureFileServiceDataStorageObject Result;
			Response = 0;
			if (ObjectType == TSBAzureFileServiceDataStorageObjectType.otUnknown ||
				ObjectType == TSBAzureFileServiceDataStorageObjectType.otFile)
			{
				// The HEAD requests here send the SAS argument when one is given, and it is also
				// handed on to ProcessObjectFromHeader.
				PrepareHTTPRequest("HEAD", ShareName, Path, null, SBStrUtils.__Global.EmptyString,
					SBStrUtils.__Global.EmptyString, 0, null, SharedAccessSignature, SBStrUtils.__Global.EmptyString, null);
				URL = this.GetHTTPPrefix();
				try
				{
					// The shared access signature, when present, goes both into the URL and into
					// the object, where ProcessObjectFromHeader can use it for the
					// embedded-metadata read.
					Response = FHttpClient.Head(URL + GetResourceURL(true, ShareName, Path, null, SharedAccessSignature));
					if (Response == 200)
					{
						Result =
							ProcessObjectFromHeader(TSBAzureFileServiceDataStorageObjectType.otFile, ShareName, Path
								, SharedAccessSignature,
								FHttpClient.ResponseHeaders);
						return Result;
					}
				}
				finally
				{
					FinalizeHTTPRequest();
				}
			}
			// Reached for otUnknown when the file probe did not answer 200, so a path is tried as
			// a folder only after failing as a file.
			if (ObjectType == TSBAzureFileServiceDataStorageObjectType.otUnknown ||
				ObjectType == TSBAzureFileServiceDataStorageObjectType.otFolder)
			{
				Params = new TElStringList();
				try
				{
					// restype=directory both changes the request URL and is signed as part of the
					// canonicalized resource.
					Params.Add("restype=directory");
					PrepareHTTPRequest("HEAD", ShareName, Path, Params, SBStrUtils.__Global.EmptyString,
						SBStrUtils.__Global.EmptyString, 0, null,
						SharedAccessSignature, SBStrUtils.__Global.EmptyString, null);
					URL = this.GetHTTPPrefix();
					try
					{
						Response = FHttpClient.Head(URL + GetResourceURL(true, ShareName, Path, Params, SharedAccessSignature));
						if (Response == 200)
						{
							Result = ProcessObjectFromHeader(TSBAzureFileServiceDataStorageObjectType.otFolder, ShareName, Path
								, SharedAccessSignature,
								FHttpClient.ResponseHeaders);
							return Result;
						}
					}
					finally
					{
						FinalizeHTTPRequest();
					}
				}
				finally
				{
					object Tmp = Params;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					Params = null;
				}
			}
			// The error carries the reason phrase and the buffered body of the last probe.
			throw new EElAzureFileServiceServerError(Response, FHttpClient.ServerReasonPhrase, FOutputStream);
		}

		/// <summary>
		/// Fills Metadata with an object's security metadata and returns true. It returns false
		/// when an error occurs and DefaultExceptionHandler does not ask for a rethrow. Outside
		/// embedded mode it sends HEAD with comp=metadata and Base64-decodes the
		/// x-ms-meta-&lt;SecMetadataID&gt; header. In embedded mode it reads the metadata from the
		/// file content through DSGetEmbSecMetadata.
		/// </summary>
		protected internal bool GetObjectMetadata(String ShareName, String Path, String SharedAccessSignature,
			ref byte[] Metadata)
		{
			bool Result = true;
			int Response;
			String URL;
			TElStringList Params;
			TElAzureFileServiceObjectReadParams ReadParams;
			object Tmp;
			// Metadata is emptied before any request is made.
			SBUtils.__Global.SetLength(ref Metadata, 0);
			try
			{
				if (!FEmbeddedMetadataMode)
				{
					Params = new TElStringList();
					try
					{
						Params.Add("comp=metadata");
						PrepareHTTPRequest("HEAD", ShareName, Path, Params, SBStrUtils.__Global.EmptyString,
							SBStrUtils.__Global.EmptyString, 0, null,
							SharedAccessSignature, SBStrUtils.__Global.EmptyString, null);
						URL = this.GetHTTPPrefix();
						try
						{
							Response = FHttpClient.Head(URL + GetResourceURL(true, ShareName, Path, Params, SharedAccessSignature));
							// A non-200 status is thrown here and then handled by the catch below,
							// like any other failure.
							if (Response != 200)
							{
								throw new EElAzureFileServiceServerError(Response, FHttpClient.ServerReasonPhrase,
									FOutputStream);
							}
							// The header value is Base64-decoded here, matching the encoding
							// DSRawWriteObject uses when it writes the header.
							Metadata =
								SBEncoding.__Global.Base64DecodeArray(FHttpClient.GetHeaderByName(FHttpClient.ResponseHeaders,
									"x-ms-meta-" + FSecMetadataID));
						}
						finally
						{
							FinalizeHTTPRequest();
						}
					}
					finally
					{
						Tmp = Params;
						SBUtils.__Global.FreeAndNil(ref Tmp);
						Params = null;
					}
				}
				else
				{
					ReadParams = new TElAzureFileServiceObjectReadParams(ShareName, Path, SharedAccessSignature);
					try
					{
						DSGetEmbSecMetadata(null, ReadParams, ref Metadata);
					}
					finally
					{
						Tmp = ReadParams;
						SBUtils.__Global.FreeAndNil(ref Tmp);
						ReadParams = null;
					}
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				{
					throw;
				}
				Result = false;
			}
			return Result;
		}

		/// <summary>
		/// Fetches one page of a directory listing. restype=directory and comp=list are always
		/// sent; prefix, maxresults and marker only when set, so an ObjectCount of 0 or less leaves
		/// the page size to the server. Values are URL-encoded later by GetResourceURL. On 200 the
		/// body is parsed and Marker is replaced with the returned continuation token.
		/// </summary>
		protected internal void InternalList(String ShareName, String DirPath, String Prefix, int ObjectCount,
			TElDataStorageObjectList ObjList, String SharedAccessSignature, ref String Marker)
		{
			int Response;
			TElStringList Params;
			String URL;
			Params = new TElStringList();
			try
			{
				Params.Add("restype=directory");
				Params.Add("comp=list");
				if ((Prefix != null ? Prefix.Length : 0) > 0)
				{
					Params.Add("prefix=" + Prefix);
				}
				if (ObjectCount > 0)
				{
					Params.Add("maxresults=" + SBStrUtils.__Global.IntToStr(ObjectCount));
				}
				if ((Marker != null ? Marker.Length : 0) > 0)
				{
					Params.Add("marker=" + Marker);
				}
				PrepareHTTPRequest("GET", ShareName, DirPath, Params, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0, null,
					SharedAccessSignature, SBStrUtils.__Global.EmptyString, null);
				URL = this.GetHTTPPrefix();
				try
				{
					Response = FHttpClient.Get(URL + GetResourceURL(true, ShareName, DirPath, Params, SharedAccessSignature));
				}
				finally
				{
					FinalizeHTTPRequest();
				}
			}
			finally
			{
				object Tmp = Params;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Params = null;
			}
			// The status is checked after FinalizeHTTPRequest, so the error object sees the
			// rewound body.
			if (Response != 200)
			{
				throw new EElAzureFileServiceServerError(Response, FHttpClient.ServerReasonPhrase, FOutputStream);
			}
			Marker = ProcessObjectList(FOutputStream, ShareName, ObjList);
		}

		/// <summary>
		/// Creates a directory with PUT restype=directory, sending each metadata pair as an
		/// x-ms-meta- header. Success means status 201. The returned folder is built from the
		/// response headers, so its metadata reflects only what those headers carry.
		/// </summary>
		protected internal TElAzureFileServiceDataStorageFolder InternalCreateFolder(String ShareName, String Path,
			TElAzureFileServiceMetadata Metadata, String SharedAccessSignature)
		{
			int Response;
			TElStringList Params;
			TElStringList PutParams;
			int I;
            String URL;
            Params = new TElStringList();
			PutParams = new TElStringList();
			try
			{
				Params.Add("restype=directory");
				if (Metadata != null)
				{
					for (I = 0; I <= Metadata.Count - 1; I++)
					{
						// Metadata[I] is the key and get_Values(I) the value at the same position.
						PutParams.Add("x-ms-meta-" + Metadata[I] + ": " + Metadata.get_Values(I));
					}
				}
				PrepareHTTPRequest("PUT", ShareName, Path, Params, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0, PutParams,
					SharedAccessSignature, SBStrUtils.__Global.EmptyString, null);
				URL = this.GetHTTPPrefix();
				try
				{
					Response = FHttpClient.Put(URL + this.GetResourceURL(true, ShareName, Path, Params, SharedAccessSignature));
				}
				finally
				{
					FinalizeHTTPRequest();
				}
			}
			finally
			{
				object Tmp = Params;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Params = null;
				Tmp = PutParams;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				PutParams = null;
			}
			if (Response != 201)
			{
				throw new EElAzureFileServiceServerError(Response, FHttpClient.ServerReasonPhrase, FOutputStream);
			}
			TElAzureFileServiceDataStorageFolder Result =
				(TElAzureFileServiceDataStorageFolder)ProcessObjectFromHeader(TSBAzureFileServiceDataStorageObjectType.otFolder,
					ShareName, Path,
					SharedAccessSignature, FHttpClient.ResponseHeaders);
			return Result;
		}

		/// <summary>
		/// Base-class hook that resolves acquire parameters into an object through GetObjectInfo.
		/// Data must be TElAzureFileServiceAcquireParams, and DSFinishOperation is reached only
		/// when the lookup succeeds.
		/// </summary>
		protected internal override TElCustomDataStorageObject DSAcquireObject(object Data)
		{
			TElCustomDataStorageObject Result;
			DSStartOperation(TSBDataStorageOperation.dsoReadInfo);
			if (!(Data is TElAzureFileServiceAcquireParams))
			{
				throw new EElAzureFileServiceDataStorageError(129030,
					"Bad parameters");
			}
			Result = GetObjectInfo(((TElAzureFileServiceAcquireParams)Data).ShareName, ((TElAzureFileServiceAcquireParams)Data).Path,
				((TElAzureFileServiceAcquireParams)Data).ObjectType, ((TElAzureFileServiceAcquireParams)Data).SharedAccessSignature);
			DSFinishOperation(TSBDataStorageOperation.dsoReadInfo);
			return Result;
		}

		/// <summary>
		/// Lists one page for TElAzureFileServiceListParams. It passes the params' NextMarker as
		/// the start position and writes the new marker back into FNextMarker, which is how
		/// ListNext carries paging state between calls.
		/// </summary>
		protected internal override void DSList(object Data, TElDataStorageObjectList ObjList)
		{
			String ShareName;
			String Path;
			String Prefix;
			int MaxResults;
			String SharedAccessSignature;
			String Marker;
			DSStartOperation(TSBDataStorageOperation.dsoList);
			if (Data is TElAzureFileServiceListParams)
			{
				ShareName = ((TElAzureFileServiceListParams)Data).ShareName;
				Path = ((TElAzureFileServiceListParams)Data).Path;
				Prefix = ((TElAzureFileServiceListParams)Data).Prefix;
				MaxResults = ((TElAzureFileServiceListParams)Data).MaxResults;
				SharedAccessSignature = ((TElAzureFileServiceListParams)Data).SharedAccessSignature;
				Marker = ((TElAzureFileServiceListParams)Data).NextMarker;
				InternalList(ShareName, Path, Prefix, MaxResults, ObjList, SharedAccessSignature, ref Marker);
				((TElAzureFileServiceListParams)Data).FNextMarker = Marker;
			}
			else
			{
				throw new EElAzureFileServiceDataStorageError(129030,
					"Bad parameters");
			}
			DSFinishOperation(TSBDataStorageOperation.dsoList);
		}

		/// <summary>
		/// Frees an object of this storage and leaves the reference null; objects of other types
		/// are rejected before anything is freed.
		/// </summary>
		protected internal override void DSReleaseObject(ref TElCustomDataStorageObject Obj, object Data)
		{
			if (!(Obj is TElAzureFileServiceDataStorageObject))
			{
				throw new EElAzureFileServiceDataStorageError(129030,
					"Bad parameters");
			}
			object __temp0 = Obj;
			SBUtils.__Global.FreeAndNil(ref __temp0);
			Obj = (TElCustomDataStorageObject)__temp0;
		}

		/// <summary>
		/// Deletes a file or directory. The location comes from acquire parameters in Data when
		/// given; otherwise it comes from Obj, and then no SAS is used. Folders need
		/// restype=directory. The server must answer 202; on success Obj is freed and set to null,
		/// and on failure it is left as it was.
		/// </summary>
		protected internal override void DSDeleteObject(ref TElCustomDataStorageObject Obj, object Data)
		{
			int Response;
			String URL;
			String ShareName;
			String Path;
			TSBAzureFileServiceDataStorageObjectType ObjType;
			TElStringList Params;
			String SharedAccessSignature;
			object Tmp;
			DSStartOperation(TSBDataStorageOperation.dsoDelete);
			object AcqData = Data;
			// Parameters in Data take precedence, even when an object is also passed.
			if (AcqData is TElAzureFileServiceAcquireParams)
			{
				ShareName = ((TElAzureFileServiceAcquireParams)AcqData).ShareName;
				Path = ((TElAzureFileServiceAcquireParams)AcqData).Path;
				ObjType = ((TElAzureFileServiceAcquireParams)AcqData).ObjectType;
				SharedAccessSignature = ((TElAzureFileServiceAcquireParams)AcqData).SharedAccessSignature;
			}
			else if (Obj is TElAzureFileServiceDataStorageObject)
			{
				ShareName = ((TElAzureFileServiceDataStorageObject)Obj).ShareName;
				Path = ((TElAzureFileServiceDataStorageObject)Obj).FullName;
				ObjType = ((TElAzureFileServiceDataStorageObject)Obj).ObjectType;
				SharedAccessSignature = SBStrUtils.__Global.EmptyString;
			}
			else
			{
				throw new EElAzureFileServiceDataStorageError(129030,
					"Bad parameters");
			}
			Params = new TElStringList();
			try
			{
				if (ObjType == TSBAzureFileServiceDataStorageObjectType.otFolder)
				{
					Params.Add("restype=directory");
				}
				PrepareHTTPRequest("DELETE", ShareName, Path, Params, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0, null,
					SharedAccessSignature, SBStrUtils.__Global.EmptyString, null);
				URL = this.GetHTTPPrefix();
				try
				{
					Response = FHttpClient.Delete(URL + GetResourceURL(true, ShareName, Path, Params, SharedAccessSignature));
				}
				finally
				{
					FinalizeHTTPRequest();
				}
			}
			finally
			{
				Tmp = Params;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Params = null;
			}
			if (Response != 202)
			{
				throw new EElAzureFileServiceServerError(Response, FHttpClient.ServerReasonPhrase, FOutputStream);
			}
			DSFinishOperation(TSBDataStorageOperation.dsoDelete);
			if (Obj != null)
			{
				Tmp = Obj;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Obj = null;
			}
		}

		/// <summary>
		/// Returns security metadata, and only outside embedded mode. For a file object that is
		/// marked as secured but has nothing cached, it fetches the metadata once through
		/// GetObjectMetadata and stores it on the object, then returns a copy of whatever is
		/// cached. Without an object, the location comes from the parameters in Data.
		/// </summary>
		protected internal override bool DSGetSecMetadata(TElCustomDataStorageObject Obj, object Data, ref byte[] SecMetadata)
		{
			bool Result;
			if (FEmbeddedMetadataMode)
			{
				throw new EElAzureFileServiceDataStorageError(
					129027, "Attempt to access metadata files in embedded metadata mode");
			}
			if (Obj != null && !(Obj is TElAzureFileServiceDataStorageFile))
			{
				throw new EElAzureFileServiceDataStorageError(129067, "Invalid object kind");
			}
			TElAzureFileServiceDataStorageFile FObj;
			if (Obj != null)
			{
				FObj = (TElAzureFileServiceDataStorageFile)Obj;
				if (FObj.FSecured && (FObj.FSecMetadata != null ? FObj.FSecMetadata.Length : 0) == 0)
				{
					this.GetObjectMetadata(FObj.ShareName, FObj.FullName, SBStrUtils.__Global.EmptyString, ref FObj.FSecMetadata);
				}
				// A copy is returned, so callers can't change the bytes cached on the object.
				SecMetadata = SBUtils.__Global.CloneArray(FObj.FSecMetadata);
				Result = true;
			}
			else if (Data is TElAzureFileServiceBaseParams)
			{
				Result = GetObjectMetadata(((TElAzureFileServiceBaseParams)Data).ShareName, ((TElAzureFileServiceBaseParams)Data).Path,
					((TElAzureFileServiceBaseParams)Data).SharedAccessSignature, ref SecMetadata);
			}
			else
			{
				throw new EElAzureFileServiceDataStorageError(129030,
					"Bad parameters");
			}
			return Result;
		}

		/// <summary>
		/// Security metadata can't be updated on its own; this class writes it only together with
		/// content, in DSRawWriteObject.
		/// </summary>
		protected internal override void DSSetSecMetadata(byte[] SecMetadata, TElCustomDataStorageObject Obj, object Data)
		{
			throw new EElAzureFileServiceDataStorageError(129026, "Unsupported operation");
		}

		/// <summary>
		/// Partial writes are not offered; content is written as a whole through DSRawWriteObject.
		/// </summary>
		protected internal override void DSRawWriteBlock(Stream Stream, long Count, long Offset, byte[] SecMetadata, bool OverwriteMetadata,
			ref long Written, TElCustomDataStorageObject Obj, object Data, TSBDataStorageProgressFunc ProgressFunc)
		{
			throw new EElAzureFileServiceDataStorageError(129026, "Unsupported operation");
		}

		/// <summary>
		/// Uploads a stream in two phases. The first PUT creates the file with its declared length,
		/// content properties, security metadata and metadata headers, and must return 201. The
		/// second phase sends the data in ranges of 4 * 65536 = 262144 bytes with comp=range and
		/// x-ms-write: update; each range must also return 201, and progress is reported after each
		/// one. Parameters come from write params in Data or, failing that, from a file object,
		/// which carries no SAS.
		/// </summary>
		protected internal override void DSRawWriteObject(Stream Stream, long Count, byte[] SecMetadata, TElCustomDataStorageObject Obj,
			object Data, TSBDataStorageProgressFunc ProgressFunc)
		{
			int Response;
			String Prefix, Path, ContentType, ContentEncoding, ContentLanguage, ContentMD5, ContentDisposition;
			TElAzureFileServiceObjectWriteParams WParams;
			String URL;
			String SharedAccessSignature;
			TElAzureFileServiceMetadata Metadata;
			bool LastBlock;
			int ReadCount;
			TElStringList Params;
			TElStringList PutParams;
			long Pos, Sent, Total;
			byte[] Block= null;
			object Tmp;
			// In embedded mode, security metadata travels inside the content, so supplying it
			// separately is refused.
			if (FEmbeddedMetadataMode && ((SecMetadata != null? SecMetadata.Length : 0)) > 0)
			{
				throw new EElAzureFileServiceDataStorageError(
					129027,
					"Attempt to access metadata files in embedded metadata mode");
			}
			WParams = Data as TElAzureFileServiceObjectWriteParams;
			if (WParams != null)
			{
				Prefix = WParams.ShareName;
				Path = WParams.Path;
				ContentType = WParams.ContentType;
				ContentEncoding = WParams.ContentEncoding;
				ContentLanguage = WParams.ContentLanguage;
				ContentMD5 = WParams.ContentMD5;
				ContentDisposition = WParams.ContentDisposition;
				Metadata = WParams.Metadata;
				SharedAccessSignature = WParams.SharedAccessSignature;
			}
			else if (Obj is TElAzureFileServiceDataStorageFile)
			{
				Prefix = ((TElAzureFileServiceDataStorageFile)Obj).ShareName;
				Path = ((TElAzureFileServiceDataStorageFile)Obj).FullName;
				ContentType = ((TElAzureFileServiceDataStorageFile)Obj).ContentType;
				ContentEncoding = ((TElAzureFileServiceDataStorageFile)Obj).ContentEncoding;
				ContentLanguage = ((TElAzureFileServiceDataStorageFile)Obj).ContentLanguage;
				ContentMD5 = ((TElAzureFileServiceDataStorageFile)Obj).ContentMD5;
				ContentDisposition = ((TElAzureFileServiceDataStorageFile)Obj).ContentDisposition;
				Metadata = ((TElAzureFileServiceDataStorageFile)Obj).Metadata;
				SharedAccessSignature = SBStrUtils.__Global.EmptyString;
			}
			else
			{
				throw new EElAzureFileServiceDataStorageError(129030,
					"Bad parameters");
			}
			// -1 when the stream can't report its length.
			Total = TryGetStreamSize(Stream);
			Params = new TElStringList();
			PutParams = new TElStringList();
			try
			{
				PutParams.Add("x-ms-type: file");
				// The file has to be created at a size before ranges can be written into it. When
				// the size is unknown, a fixed declared length is used instead.
				if (Total >= 0)
				{
					PutParams.Add("x-ms-content-length: " + SBStrUtils.__Global.IntToStr(Total));
				}
				else
				{
					PutParams.Add("x-ms-content-length: " + "8589934592");
				}
				if (!SBStrUtils.__Global.StringIsEmpty(ContentType))
				{
					PutParams.Add("x-ms-content-type: " + ContentType);
				}
				if (!SBStrUtils.__Global.StringIsEmpty(ContentEncoding))
				{
					PutParams.Add("x-ms-content-encoding: " + ContentEncoding);
				}
				if (!SBStrUtils.__Global.StringIsEmpty(ContentLanguage))
				{
					PutParams.Add("x-ms-content-language: " + ContentLanguage);
				}
				if (!SBStrUtils.__Global.StringIsEmpty(ContentMD5))
				{
					PutParams.Add("x-ms-content-md5: " + ContentMD5);
				}
				if (!SBStrUtils.__Global.StringIsEmpty(ContentDisposition))
				{
					PutParams.Add("x-ms-content-disposition: " + ContentDisposition);
				}
				if ((SecMetadata != null ? SecMetadata.Length : 0) > 0)
				{
					// Security metadata is stored Base64-encoded under the
					// x-ms-meta-<SecMetadataID> header, the form GetObjectMetadata decodes.
					URL = "x-ms-meta-" + FSecMetadataID + ": " + SBEncoding.__Global.Base64EncodeArray(SecMetadata, false);
					PutParams.Add(URL);
					Params.Add(URL);
				}
				if (Metadata != null)
				{
					for (int I = 0; I <= Metadata.Count - 1; I++)
					{
						URL = "x-ms-meta-" + Metadata[I] + ": " + Metadata.get_Values(I);
						PutParams.Add(URL);
						Params.Add(URL);
					}
				}
				// A zero progress report goes out before the create request; the total may be -1
				// at this point.
				ReportProgress(ProgressFunc, TSBDataStorageOperation.dsoWrite, Total, 0);
				// The create request has no body; a ContentLength of 0 leaves the length field out
				// of its signature.
				PrepareHTTPRequest("PUT", Prefix, Path, null, ContentType, "", 0, PutParams, SharedAccessSignature, "", null);
				URL = this.GetHTTPPrefix();
				try
				{
					Response = FHttpClient.Put(URL + this.GetResourceURL(true, Prefix, Path, null, SharedAccessSignature));
				}
				finally
				{
					FinalizeHTTPRequest();
				}
			}
			finally
			{
				Tmp = PutParams;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				PutParams = null;
				Tmp = Params;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Params = null;
			}
			if (Response != 201)
			{
				throw new EElAzureFileServiceServerError(Response, FHttpClient.ServerReasonPhrase, FOutputStream);
			}
			// One reusable buffer of 262144 bytes holds each range in turn.
			SBUtils.__Global.SetLength(ref Block, 4 * 65536);
			LastBlock = false;
			Pos = 0;
			Sent = 0;
			PutParams = new TElStringList();
			Params = new TElStringList();
			try
			{
				Params.Add("comp=range");
				// Example: a 600000-byte stream goes out as bytes=0-262143, 262144-524287 and
				// 524288-599999; the last read comes back short, which ends the loop. A stream of
				// exactly 524288 bytes takes two full reads, then a third read returns 0 and
				// breaks out before any empty request is sent.
				while (!LastBlock)
				{
					ReadCount = SBStreams.__Global.StreamRead(Stream, ref Block, 0, 4 * 65536);
					if (ReadCount == 0)
					{
						break;
					}
					Sent = Sent + ReadCount;
					if (ReadCount < 4 * 65536)
					{
						LastBlock = true;
					}
					PutParams.Clear();
					// Range ends are inclusive, hence Pos + ReadCount - 1.
					PutParams.Add("x-ms-range: bytes=" + SBStrUtils.__Global.IntToStr(Pos) + "-" + SBStrUtils.__Global.IntToStr(Pos + ReadCount - 1));
					PutParams.Add("x-ms-write: update");
					// ReadCount becomes the content length, so the size of each range is also
					// covered by its signature.
					PrepareHTTPRequest("PUT", Prefix, Path, Params, ContentType, ContentMD5, ReadCount, PutParams,
						SharedAccessSignature, "", null);
					URL = this.GetHTTPPrefix();
					try
					{
						// Only the first ReadCount bytes of the buffer are sent, so stale bytes
						// beyond a short read never go out.
						Response = FHttpClient.Put(URL + this.GetResourceURL(true, Prefix, Path, Params, SharedAccessSignature), Block, 0,
							ReadCount);
					}
					finally
					{
						FinalizeHTTPRequest();
					}
					if (Response != 201)
					{
						throw new EElAzureFileServiceServerError(Response, FHttpClient.ServerReasonPhrase, FOutputStream);
					}
					// Pos advances only after the server has accepted the range, so the next range
					// starts exactly where this one ended.
					Pos = Pos + ReadCount;
					ReportProgress(ProgressFunc, TSBDataStorageOperation.dsoWrite, Total, Pos);
				}
			}
			finally
			{
				Tmp = PutParams;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				PutParams = null;
				Tmp = Params;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Params = null;
			}
			DSFinishOperation(TSBDataStorageOperation.dsoWrite);
		}

		/// <summary>
		/// Downloads a byte range, or the whole file, into Stream through a progress proxy. Offset
		/// and Size of -1 mean unspecified. When both are -1, no range header is sent; otherwise a
		/// missing offset becomes 0, and a Size of -1 or 0 leaves the range open-ended. Examples:
		/// Offset 100 and Size 50 give bytes=100-149; Offset -1 and Size 50 give bytes=0-49; Offset
		/// 100 and Size -1 give bytes=100-.
		/// </summary>
		protected internal override void DSRawReadBlock(long Offset, long Size, Stream Stream, ref long Read, TElCustomDataStorageObject Obj,
			object Data, TSBDataStorageProgressFunc ProgressFunc)
		{
			int Response;
			String ShareName;
			String Path;
			String SharedAccessSignature;
			TElAzureFileServiceObjectReadParams RParams;
			String Params;
			String URL;
			TElStringList Hdrs;
			Stream ProxyStream;
			RParams = Data as TElAzureFileServiceObjectReadParams;
			if (RParams != null)
			{
				ShareName = RParams.ShareName;
				Path = RParams.Path;
				SharedAccessSignature = RParams.SharedAccessSignature;
			}
			else if (Obj is TElAzureFileServiceDataStorageFile)
			{
				ShareName = ((TElAzureFileServiceDataStorageFile)Obj).ShareName;
				Path = ((TElAzureFileServiceDataStorageFile)Obj).FullName;
				SharedAccessSignature = SBStrUtils.__Global.EmptyString;
			}
			else
			{
				throw new EElAzureFileServiceDataStorageError(129030,
					"Bad parameters");
			}
			DSStartOperation(TSBDataStorageOperation.dsoRead);
			// Size doubles as the expected total for progress; -1 lets HandleProxyAfterWrite take
			// the total from the response.
			ProxyStream = CreateProxyStream(Stream, Size, false, ProgressFunc);
			Hdrs = new TElStringList();
			try
			{
				if (Offset != -1 || Size != -1)
				{
					Params = "bytes=";
					if (Offset == -1)
					{
						Offset = 0;
					}
					Params = Params + SBStrUtils.__Global.IntToStr(Offset) + "-";
					if (Size != -1 && Size != 0)
					{
						Params = Params + SBStrUtils.__Global.IntToStr(Offset + Size - 1);
					}
					// Sent as x-ms-range, so it lands in the canonicalized headers rather than in
					// the range field of the string to sign.
					Hdrs.Add("x-ms-range:" + Params);
				}
				this.PrepareHTTPRequest("GET", ShareName, Path, null, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0, Hdrs,
					SharedAccessSignature, SBStrUtils.__Global.EmptyString, ProxyStream);
				// An initial report with an unknown total.
				ReportProgress(ProgressFunc, TSBDataStorageOperation.dsoRead, -1, 0);
				URL = this.GetHTTPPrefix();
				try
				{
					Response = FHttpClient.Get(URL + this.GetResourceURL(true, ShareName, Path, null, SharedAccessSignature));
				}
				finally
				{
					FinalizeHTTPRequest();
				}
			}
			finally
			{
				object Tmp = Hdrs;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Hdrs = null;
				// The proxy is freed together with the header list, after the request has finished
				// writing through it.
				Tmp = ProxyStream;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				ProxyStream = null;
			}
			// 206 answers a ranged request and 200 a whole-file one; both are accepted.
			if (Response != 200 && Response != 206)
			{
				throw new EElAzureFileServiceServerError(Response, FHttpClient.ServerReasonPhrase, FOutputStream);
			}
			// An empty body causes no proxy writes, so a final zero-of-zero report is sent here
			// instead.
			if (FHttpClient.ContentLength == 0)
			{
				ReportProgress(ProgressFunc, TSBDataStorageOperation.dsoRead, 0, 0);
			}
			// Read is set to the destination stream's whole length, which includes any bytes it
			// held before this call.
			Read = Stream.Length;
			DSFinishOperation(TSBDataStorageOperation.dsoRead);
		}

		/// <summary>
		/// Whole-object read: passing -1 for both offset and size sends no range header, and the
		/// byte count is discarded.
		/// </summary>
		protected internal override void DSRawReadObject(Stream Stream, TElCustomDataStorageObject Obj, object Data,
			TSBDataStorageProgressFunc ProgressFunc)
		{
			long LZero = 0;
			DSRawReadBlock(-1, -1, Stream, ref LZero, Obj, Data, ProgressFunc);
		}

		/// <summary>
		/// Copies a file on the server with a PUT that carries x-ms-copy-source, the full source
		/// URL including the source SAS. With copy params, the destination is given explicitly.
		/// With only a file object, the copy goes to the same share under the first free name from
		/// GetCopyName. Success means status 202, and the result is built from the copy response's
		/// headers for the destination path.
		/// </summary>
		protected internal override TElCustomDataStorageObject DSRawCopyObject(TElCustomDataStorageObject Obj, object Data,
			byte[] SecMetadata, bool PreserveMetadata, TSBDataStorageProgressFunc ProgressFunc)
		{
			TElCustomDataStorageObject Result;
			int Response;
			int I;
			String Prefix, Path, DestPrefix, DestPath;
			String Name, SharedAccessSignature, DestSharedAccessSignature;
			TElAzureFileServiceMetadata Metadata;
			TElAzureFileServiceObjectCopyParams CPParams;
			int NameIdx;
			bool ObjPathFree;
			TElStringList Params;
			if (FEmbeddedMetadataMode && ((SecMetadata != null? SecMetadata.Length : 0)) > 0)
			{
				throw new EElAzureFileServiceDataStorageError(
					129027,
					"Attempt to access metadata files in embedded metadata mode");
			}
			this.DSStartOperation(TSBDataStorageOperation.dsoCopy);
			if (Data is TElAzureFileServiceObjectCopyParams)
			{
				CPParams = (TElAzureFileServiceObjectCopyParams)Data;
				Prefix = CPParams.ShareName;
				Path = CPParams.Path;
				DestPrefix = CPParams.DestShareName;
				DestPath = CPParams.DestPath;
				SharedAccessSignature = CPParams.SharedAccessSignature;
				DestSharedAccessSignature = CPParams.DestSharedAccessSignature;
				Metadata = CPParams.NewMetadata;
			}
			else if (Obj is TElAzureFileServiceDataStorageFile)
			{
				Prefix = ((TElAzureFileServiceDataStorageFile)Obj).ShareName;
				Path = ((TElAzureFileServiceDataStorageFile)Obj).FullName;
				DestPrefix = ((TElAzureFileServiceDataStorageFile)Obj).ShareName;
				ObjPathFree = false;
				NameIdx = 0;
				// Tries "name.copy", then "name.copy.1", "name.copy.2" and so on until
				// ObjectExists reports no file. A probe that fails for any reason also counts as
				// free, because ObjectExists returns false on every exception.
				do
				{
					DestPath = GetCopyName(Path, NameIdx);
					if (!this.ObjectExists(DestPrefix, DestPath, false))
					{
						ObjPathFree = true;
					}
					else
					{
						NameIdx++;
					}
				}
				while (!ObjPathFree);
				SharedAccessSignature = SBStrUtils.__Global.EmptyString;
				DestSharedAccessSignature = SBStrUtils.__Global.EmptyString;
				Metadata = null;
			}
			else
			{
				throw new EElAzureFileServiceDataStorageError(129030,
					"Bad parameters");
			}
			// The scheme is read once and used for both the copy source URL and the destination
			// request.
			String HTTPPrefix = this.GetHTTPPrefix();
			Params = new TElStringList();
			try
			{
				// The source is given as an absolute URL with scheme and host, because the server
				// fetches it itself.
				Params.Add("x-ms-copy-source: " + HTTPPrefix + this.GetResourceURL(true, Prefix, Path, null, SharedAccessSignature));
				if (Metadata != null)
				{
					for (I = 0; I <= Metadata.Count - 1; I++)
					{
						Name = "x-ms-meta-" + Metadata[I] + ": " + Metadata.get_Values(I);
						Params.Add(Name);
					}
				}
				// Only the destination request is signed; the source is reached through whatever
				// SAS is embedded in its URL.
				PrepareHTTPRequest("PUT", DestPrefix, DestPath, null, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0, Params,
					DestSharedAccessSignature, SBStrUtils.__Global.EmptyString, null);
				try
				{
					Response = FHttpClient.Put(HTTPPrefix + this.GetResourceURL(true, DestPrefix, DestPath, null,
						DestSharedAccessSignature));
					if (Response != 202)
					{
						throw new EElAzureFileServiceServerError(Response, FHttpClient.ServerReasonPhrase, FOutputStream);
					}
					Result = this.ProcessObjectFromHeader(TSBAzureFileServiceDataStorageObjectType.otFile, DestPrefix, DestPath,
						DestSharedAccessSignature, FHttpClient.ResponseHeaders);
				}
				finally
				{
					FinalizeHTTPRequest();
				}
			}
			finally
			{
				object Tmp = Params;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Params = null;
			}
			DSFinishOperation(TSBDataStorageOperation.dsoCopy);
			return Result;
		}

		/// <summary>
		/// Index 0 gives OrigName + ".copy"; any other index n gives OrigName + ".copy.n", for
		/// example "f.txt.copy.2".
		/// </summary>
		private static string GetCopyName(string OrigName, int NameIdx)
		{
			string Result;
			if (NameIdx == 0)
			{
				Result = OrigName + ".copy";
			}
			else
			{
				Result = OrigName + ".copy." + SBStrUtils.__Global.IntToStr(NameIdx);
			}
			return Result;
		}

		/// <summary>
		/// Frees the response buffer and the header list when disposing managed resources; the HTTP
		/// client is not freed here. The base class is disposed even if freeing throws, and
		/// FDisposed turns repeated calls into no-ops.
		/// </summary>
		protected override void Dispose(bool Disposing)
		{
			if (!FDisposed)
			{
				try
				{
					if (Disposing)
					{
						object Tmp = FOutputStream;
						SBUtils.__Global.FreeAndNil(ref Tmp);
						FOutputStream = null;
						Tmp = FAzHeaders;
						SBUtils.__Global.FreeAndNil(ref Tmp);
						FAzHeaders = null;
					}
					FDisposed = true;
				}
				finally
				{
					base.Dispose(Disposing);
				}
			}
		}

		/// <summary>
		/// Defaults are empty credentials, URL encoding and HTTPS on, and a built-in security
		/// metadata ID. No HTTP client is created, so HTTPClient must be assigned before the first
		/// request.
		/// </summary>
		public TElAzureFileServiceDataStorage()
			: base()
		{
			FAccountName = SBStrUtils.__Global.EmptyString;
			FAccountKey = SBStrUtils.__Global.EmptyString;
			FAzHeaders = new TElStringList();
			FOutputStream = new MemoryStream();
			FUseURLEncoding = true;
			FSecMetadataID = "eldosdefsecinfo";
			FUseSSL = true;
		}

		public TElAzureFileServiceDataStorageShare AcquireShare(String ShareName)
		{
			var Result = this.AcquireShare(ShareName, SBStrUtils.__Global.EmptyString);
			return Result;
		}

		/// <summary>
		/// Returns a share object only after ShareExists sees a 200 answer, and throws otherwise.
		/// The object holds only the name, with no ETag, quota or metadata loaded.
		/// </summary>
		public TElAzureFileServiceDataStorageShare AcquireShare(String ShareName, String SharedAccessSignature)
		{
			TElAzureFileServiceDataStorageShare Result;
            if (this.ShareExists(ShareName, SharedAccessSignature))
			{
				Result = new TElAzureFileServiceDataStorageShare(this);
				Result.FName = ShareName;
			}
			else
			{
				throw new EElAzureFileServiceDataStorageError(129051, "Share does not exist");
			}
			return Result;
		}

		/// <summary>
		/// Frees the share object and leaves the reference null.
		/// </summary>
		public void ReleaseShare(ref TElAzureFileServiceDataStorageShare Share)
		{
			object __temp0 = Share;
			SBUtils.__Global.FreeAndNil(ref __temp0);
			Share = (TElAzureFileServiceDataStorageShare)__temp0;
		}

		public void ListShares(TElAzureFileServiceDataStorageShareList Shares)
		{
			this.ListShares(Shares, SBStrUtils.__Global.EmptyString);
		}

		public void ListShares(TElAzureFileServiceDataStorageShareList Shares, String Prefix)
		{
			this.ListShares(Shares, Prefix, SBStrUtils.__Global.EmptyString);
		}

		/// <summary>
		/// Lists shares at the account root with comp=list and include=metadata, so each share's
		/// metadata comes back in the XML; a prefix narrows the list. Only one response page is
		/// read, since no marker is sent and none is returned.
		/// </summary>
		public void ListShares(TElAzureFileServiceDataStorageShareList Shares, String Prefix, String SharedAccessSignature)
		{
			int Response;
			TElStringList Params;
			String URL;
			Params = new TElStringList();
			try
			{
				Params.Add("comp=list");
				Params.Add("include=metadata");
				if ((Prefix != null ? Prefix.Length : 0) > 0)
				{
					Params.Add("prefix=" + Prefix);
				}
				// Empty share and path make the request target the account root, and the
				// canonicalized resource becomes "/account/" followed by the query lines.
				this.PrepareHTTPRequest("GET", SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, Params, SBStrUtils.__Global.EmptyString,
					SBStrUtils.__Global.EmptyString,
					0, null, SharedAccessSignature, SBStrUtils.__Global.EmptyString, null);
				URL = this.GetHTTPPrefix();
				try
				{
					Response = FHttpClient.Get(URL + this.GetResourceURL(true, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, Params,
						SharedAccessSignature));
				}
				finally
				{
					this.FinalizeHTTPRequest();
				}
			}
			finally
			{
				object Tmp = Params;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Params = null;
			}
			if (Response != 200)
			{
				throw new EElAzureFileServiceServerError(Response, FHttpClient.ServerReasonPhrase, FOutputStream);
			}
			this.ProcessShareList(FOutputStream, Shares);
		}

		public void ListShares(TElStringList Shares)
		{
			this.ListShares(Shares, SBStrUtils.__Global.EmptyString);
		}

		public void ListShares(TElStringList Shares, String Prefix)
		{
			this.ListShares(Shares, Prefix, SBStrUtils.__Global.EmptyString);
		}

		/// <summary>
		/// Fills Shares with names only. The list is cleared first, so it stays empty if the
		/// request throws.
		/// </summary>
		public void ListShares(TElStringList Shares, String Prefix, String SharedAccessSignature)
		{
			int I;
			TElAzureFileServiceDataStorageShareList List;
			Shares.Clear();
			List = new TElAzureFileServiceDataStorageShareList(this);
			try
			{
				this.ListShares(List, Prefix, SharedAccessSignature);
				for (I = 0; I <= List.Count - 1; I++)
				{
					Shares.Add(List[I].Name);
				}
			}
			finally
			{
				object Tmp = List;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				List = null;
			}
		}

		public String[] ListShares()
		{
			var Result = this.ListShares(SBStrUtils.__Global.EmptyString);
			return Result;
		}

		public String[] ListShares(String Prefix)
		{
			var Result = this.ListShares(Prefix, SBStrUtils.__Global.EmptyString);
			return Result;
		}

		/// <summary>
		/// The array has exactly as many names as the share list produced; an empty listing gives a
		/// zero-length array.
		/// </summary>
		public String[] ListShares(String Prefix, String SharedAccessSignature)
		{
			int I;
			String[] Result = default(String[]);
			TElAzureFileServiceDataStorageShareList List;
			List = new TElAzureFileServiceDataStorageShareList(this);
			try
			{
				this.ListShares(List, Prefix, SharedAccessSignature);
				SBUtils.__Global.SetLength(ref Result, List.Count);
				for (I = 0; I <= List.Count - 1; I++)
				{
					Result[I] = List[I].Name;
				}
			}
			finally
			{
				object Tmp = List;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				List = null;
			}
			return Result;
		}

		public TElAzureFileServiceDataStorageShare CreateShare(String ShareName)
		{
			var Result = this.CreateShare(ShareName, -1, null);
			return Result;
		}

		public TElAzureFileServiceDataStorageShare CreateShare(String ShareName, int Quota, TElAzureFileServiceMetadata Metadata)
		{
			var Result = CreateShare(ShareName, Quota, Metadata, SBStrUtils.__Global.EmptyString);
			return Result;
		}

		/// <summary>
		/// Creates a share with PUT restype=share and requires status 201. A quota is sent only
		/// when it is positive, but the returned object's quota is the argument as given, so -1
		/// when none was set. Its metadata is copied from the argument, while ETag and
		/// Last-Modified come from the response.
		/// </summary>
		public TElAzureFileServiceDataStorageShare CreateShare(String ShareName, int Quota, TElAzureFileServiceMetadata Metadata,
			String SharedAccessSignature)
		{
			int Response;
			TElStringList Params;
			TElStringList PutParams;
			int I;
			String URL;
			String LastModifiedStr;
			TElAzureFileServiceDataStorageShare Result;
			Params = new TElStringList();
			PutParams = new TElStringList();
			try
			{
				Params.Add("restype=share");
				if (Quota > 0)
				{
					PutParams.Add("x-ms-share-quota: " + SBStrUtils.__Global.IntToStr(Quota));
				}
				if (Metadata != null)
				{
					for (I = 0; I <= Metadata.Count - 1; I++)
					{
						PutParams.Add("x-ms-meta-" + Metadata[I] + ": " + Metadata.get_Values(I));
					}
				}
				this.PrepareHTTPRequest("PUT", ShareName, SBStrUtils.__Global.EmptyString, Params, SBStrUtils.__Global.EmptyString,
					SBStrUtils.__Global.EmptyString, 0, PutParams,
					SharedAccessSignature, SBStrUtils.__Global.EmptyString, null);
				URL = this.GetHTTPPrefix();
				try
				{
					Response = FHttpClient.Put(URL + this.GetResourceURL(true, ShareName, SBStrUtils.__Global.EmptyString, Params,
						SharedAccessSignature));
					if (Response != 201)
					{
						throw new EElAzureFileServiceServerError(Response, FHttpClient.ServerReasonPhrase, FOutputStream);
					}
					Result = new TElAzureFileServiceDataStorageShare(this);
					Result.FName = ShareName;
					Result.FQuota = Quota;
					Result.FMetadata.Assign(Metadata);
					Result.FETag = FHttpClient.GetHeaderByName(FHttpClient.ResponseHeaders, "Etag");
					LastModifiedStr = FHttpClient.GetHeaderByName(FHttpClient.ResponseHeaders, "Last-Modified");
					if (!SBStrUtils.__Global.StringIsEmpty(LastModifiedStr))
					{
						Result.FLastModified = TElHTTPUtils.HTTPTimeToDateTime(LastModifiedStr);
					}
				}
				finally
				{
					this.FinalizeHTTPRequest();
				}
			}
			finally
			{
				object Tmp = Params;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Params = null;
				Tmp = PutParams;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				PutParams = null;
			}
			return Result;
		}

		public void RefreshShareMetadata(ref TElAzureFileServiceDataStorageShare Share)
		{
			this.RefreshShareMetadata(ref Share, SBStrUtils.__Global.EmptyString);
		}

		/// <summary>
		/// Reloads a share's ETag, last-modified time and metadata with HEAD restype=share and
		/// comp=metadata. The metadata list is cleared and rebuilt from the x-ms-meta- response
		/// headers under the same rule as for objects, so headers that split into more than two
		/// parts at ':' are skipped.
		/// </summary>
		public void RefreshShareMetadata(ref TElAzureFileServiceDataStorageShare Share, String SharedAccessSignature)
		{
			int Response;
			String URL;
			TElStringList Params;
			String LastModifiedStr, Name, Value;
			int I;
			string[] SubStrs;
			Params = new TElStringList();
			try
			{
				Params.Add("restype=share");
				Params.Add("comp=metadata");
				this.PrepareHTTPRequest("HEAD", Share.Name, SBStrUtils.__Global.EmptyString, Params, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString,
					0, null,
					SharedAccessSignature, SBStrUtils.__Global.EmptyString, null);
				URL = this.GetHTTPPrefix();
				try
				{
					Response = FHttpClient.Head(URL + this.GetResourceURL(true, Share.Name, SBStrUtils.__Global.EmptyString, Params,
						SharedAccessSignature));
				}
				finally
				{
					this.FinalizeHTTPRequest();
				}
			}
			finally
			{
				object Tmp = Params;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Params = null;
			}
			if (Response != 200)
			{
				throw new EElAzureFileServiceServerError(Response, FHttpClient.ServerReasonPhrase, FOutputStream);
			}
			Share.FETag = FHttpClient.GetHeaderByName(FHttpClient.ResponseHeaders, "Etag");
			LastModifiedStr = FHttpClient.GetHeaderByName(FHttpClient.ResponseHeaders, "Last-Modified");
			if (!SBStrUtils.__Global.StringIsEmpty(LastModifiedStr))
			{
				Share.FLastModified = TElHTTPUtils.HTTPTimeToDateTime(LastModifiedStr);
			}
			// Clearing before the rebuild drops keys that no longer exist on the server.
			Share.Metadata.Clear();
			for (I = 0; I <= FHttpClient.ResponseHeaders.Count - 1; I++)
			{
				URL = FHttpClient.ResponseHeaders[I];
				if (SBStrUtils.__Global.StringStartsWith(URL, "x-ms-meta-", true))
				{
					SubStrs = SBStrUtils.__Global.StringSplit(URL, ':');
					if ((SubStrs != null? SubStrs.Length: 0) == 2)
					{
						Name = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(SubStrs[0], 10));
						Value = SBStrUtils.__Global.StringTrim(SubStrs[1]);
						Share.Metadata.Add(Name, Value);
					}
				}
			}
		}

		public void DeleteShare(String ShareName)
		{
			this.DeleteShare(ShareName, SBStrUtils.__Global.EmptyString);
		}

		/// <summary>
		/// Deletes a share with DELETE restype=share; any status other than 202 throws.
		/// </summary>
		public void DeleteShare(String ShareName, String SharedAccessSignature)
		{
			int Response;
			TElStringList Params;
			String URL;
			Params = new TElStringList();
			try
			{
				Params.Add("restype=share");
				this.PrepareHTTPRequest("DELETE", ShareName, SBStrUtils.__Global.EmptyString, Params, SBStrUtils.__Global.EmptyString,
					SBStrUtils.__Global.EmptyString, 0, null,
					SharedAccessSignature, SBStrUtils.__Global.EmptyString, null);
				URL = this.GetHTTPPrefix();
				try
				{
					Response = FHttpClient.Delete(URL + this.GetResourceURL(true, ShareName, SBStrUtils.__Global.EmptyString, Params,
						SharedAccessSignature));
				}
				finally
				{
					this.FinalizeHTTPRequest();
				}
			}
			finally
			{
				object Tmp = Params;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Params = null;
			}
			if (Response != 202)
			{
				throw new EElAzureFileServiceServerError(Response, FHttpClient.ServerReasonPhrase, FOutputStream);
			}
		}

		/// <summary>
		/// Frees the share object only after a successful delete; if the delete throws, the object
		/// is kept.
		/// </summary>
		public void DeleteShare(ref TElAzureFileServiceDataStorageShare Share)
		{
			this.DeleteShare(Share.Name);
			this.ReleaseShare(ref Share);
		}

		public void DeleteShare(ref TElAzureFileServiceDataStorageShare Share, String SharedAccessSignature)
		{
			this.DeleteShare(Share.Name, SharedAccessSignature);
			this.ReleaseShare(ref Share);
		}

		public bool ShareExists(String ShareName)
		{
			var Result = this.ShareExists(ShareName, SBStrUtils.__Global.EmptyString);
			return Result;
		}

		/// <summary>
		/// Probes with GET restype=share. Any status other than 200, authorization failures
		/// included, yields false, while transport errors still propagate as exceptions.
		/// </summary>
		public bool ShareExists(String ShareName, String SharedAccessSignature)
		{
			bool Result;
			int Response;
			TElStringList Params;
			String URL;
			Params = new TElStringList();
			try
			{
				Params.Add("restype=share");
				this.PrepareHTTPRequest("GET", ShareName, SBStrUtils.__Global.EmptyString, Params, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString,
					0, null,
					SharedAccessSignature, SBStrUtils.__Global.EmptyString, null);
				URL = this.GetHTTPPrefix();
				try
				{
					Response = FHttpClient.Get(URL + this.GetResourceURL(true, ShareName, SBStrUtils.__Global.EmptyString, Params,
						SharedAccessSignature));
				}
				finally
				{
					this.FinalizeHTTPRequest();
				}
			}
			finally
			{
				object Tmp = Params;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Params = null;
			}
			Result = Response == 200;
			return Result;
		}

		public bool ShareExists(TElAzureFileServiceDataStorageShare Share)
		{
			var Result = this.ShareExists(Share.Name);
			return Result;
		}

		public bool ShareExists(TElAzureFileServiceDataStorageShare Share, String SharedAccessSignature)
		{
			var Result = this.ShareExists(Share.Name, SharedAccessSignature);
			return Result;
		}

		public TElAzureFileServiceAccessPolicy GetShareACL(String ShareName)
		{
			var Result = this.GetShareACL(ShareName, SBStrUtils.__Global.EmptyString);
			return Result;
		}

		public TElAzureFileServiceAccessPolicy GetShareACL(TElAzureFileServiceDataStorageShare Share)
		{
			var Result = this.GetShareACL(Share.Name, SBStrUtils.__Global.EmptyString);
			return Result;
		}

		/// <summary>
		/// Reads the share's stored access policies with GET restype=share and comp=acl. Returns
		/// null when the body is empty, otherwise a new policy object parsed from the XML.
		/// </summary>
		public TElAzureFileServiceAccessPolicy GetShareACL(String ShareName, String SharedAccessSignature)
		{
			TElStringList Params;
			String URL;
			int Response;
			TElAzureFileServiceAccessPolicy Result = null;
			Params = new TElStringList();
			try
			{
				Params.Add("restype=share");
				Params.Add("comp=acl");
				this.PrepareHTTPRequest("GET", ShareName, SBStrUtils.__Global.EmptyString, Params, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString,
					0, null,
					SharedAccessSignature, SBStrUtils.__Global.EmptyString, null);
				URL = this.GetHTTPPrefix();
				try
				{
					Response = FHttpClient.Get(URL + this.GetResourceURL(true, ShareName, SBStrUtils.__Global.EmptyString, Params,
						SharedAccessSignature));
				}
				finally
				{
					this.FinalizeHTTPRequest();
				}
			}
			finally
			{
				object Tmp = Params;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Params = null;
			}
			if (Response != 200)
			{
				throw new EElAzureFileServiceServerError(Response, FHttpClient.ServerReasonPhrase, FOutputStream);
			}
			if (FOutputStream.Length > 0)
			{
				// FinalizeHTTPRequest has already rewound the buffer; it is rewound again before
				// parsing.
				FOutputStream.Position = 0;
				Result = new TElAzureFileServiceAccessPolicy();
				Result.LoadFromXml(FOutputStream);
			}
			return Result;
		}

		public TElAzureFileServiceAccessPolicy GetShareACL(TElAzureFileServiceDataStorageShare Share, String SharedAccessSignature)
		{
			var Result = this.GetShareACL(Share.Name, SharedAccessSignature);
			return Result;
		}

		public void SetShareACL(String ShareName, TElAzureFileServiceAccessPolicy Policy)
		{
			this.SetShareACL(ShareName, SBStrUtils.__Global.EmptyString, Policy);
		}

		public void SetShareACL(TElAzureFileServiceDataStorageShare Share, TElAzureFileServiceAccessPolicy Policy)
		{
			this.SetShareACL(Share.Name, SBStrUtils.__Global.EmptyString, Policy);
		}

		/// <summary>
		/// Serializes Policy to XML in memory and sends it with PUT restype=share and comp=acl; a
		/// null policy sends an empty body. The body length is passed to PrepareHTTPRequest, so it
		/// is signed as the content length. Success means status 200.
		/// </summary>
		public void SetShareACL(String ShareName, String SharedAccessSignature, TElAzureFileServiceAccessPolicy Policy)
		{
			TElStringList Params;
			String URL;
			int Response;
			MemoryStream MemBits;
			object Tmp;
			MemBits = new MemoryStream();
			try
			{
				if (Policy != null)
				{
					Policy.SaveToXml(MemBits);
					// The stream is rewound after writing, so the upload starts at the first byte
					// of the XML.
					MemBits.Position = 0;
				}
				Params = new TElStringList();
				try
				{
					Params.Add("restype=share");
					Params.Add("comp=acl");
					this.PrepareHTTPRequest("PUT", ShareName, SBStrUtils.__Global.EmptyString, Params, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString,
						MemBits.Length, null,
						SharedAccessSignature, SBStrUtils.__Global.EmptyString, null);
					URL = this.GetHTTPPrefix();
					try
					{
						Response = FHttpClient.Put(URL + this.GetResourceURL(true, ShareName, SBStrUtils.__Global.EmptyString, Params,
							SharedAccessSignature), MemBits, false);
					}
					finally
					{
						this.FinalizeHTTPRequest();
					}
				}
				finally
				{
					Tmp = Params;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					Params = null;
				}
			}
			finally
			{
				Tmp = MemBits;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				MemBits = null;
			}
			if (Response != 200)
			{
				throw new EElAzureFileServiceServerError(Response, FHttpClient.ServerReasonPhrase, FOutputStream);
			}
		}

		public void SetShareACL(TElAzureFileServiceDataStorageShare Share, String SharedAccessSignature,
			TElAzureFileServiceAccessPolicy Policy)
		{
			this.SetShareACL(Share.Name, SharedAccessSignature, Policy);
		}

		public TElAzureFileServiceDataStorageObject AcquireObject(String ShareName, String Path)
		{
			var Result = this.AcquireObject(ShareName, Path, SBStrUtils.__Global.EmptyString);
			return Result;
		}

		/// <summary>
		/// Probes the path as a file first and then as a folder (otUnknown) and returns whichever
		/// exists. Throws a server error when neither exists.
		/// </summary>
		public TElAzureFileServiceDataStorageObject AcquireObject(String ShareName, String Path,
			String SharedAccessSignature)
		{
			var AcqParams = new TElAzureFileServiceAcquireParams(ShareName, Path, SharedAccessSignature,
				TSBAzureFileServiceDataStorageObjectType.otUnknown);
			try
			{
				var Result = this.DSAcquireObject(((Object)AcqParams)) as TElAzureFileServiceDataStorageObject;
				return Result;
			}
			finally
			{
				object Tmp = AcqParams;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				AcqParams = null;
			}
		}

		public TElAzureFileServiceDataStorageFile AcquireFile(String ShareName, String Path)
		{
			var Result = this.AcquireFile(ShareName, Path, SBStrUtils.__Global.EmptyString);
			return Result;
		}

		/// <summary>
		/// Probes only for a file; a directory at the path does not satisfy it.
		/// </summary>
		public TElAzureFileServiceDataStorageFile AcquireFile(String ShareName, String Path, String SharedAccessSignature)
		{
			var AcqParams = new
				TElAzureFileServiceAcquireParams(ShareName, Path, SharedAccessSignature, TSBAzureFileServiceDataStorageObjectType.otFile);
			try
			{
				var Result = this.DSAcquireObject(((Object)AcqParams)) as TElAzureFileServiceDataStorageFile;
				return Result;
			}
			finally
			{
				object Tmp = AcqParams;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				AcqParams = null;
			}
		}

		public TElAzureFileServiceDataStorageFolder AcquireFolder(String ShareName, String Path)
		{
			var Result = this.AcquireFolder(ShareName, Path, SBStrUtils.__Global.EmptyString);
			return Result;
		}

		/// <summary>
		/// Probes only for a directory, with restype=directory.
		/// </summary>
		public TElAzureFileServiceDataStorageFolder AcquireFolder(String ShareName, String Path, String SharedAccessSignature)
		{
			var AcqParams = new
				TElAzureFileServiceAcquireParams(ShareName, Path, SharedAccessSignature, TSBAzureFileServiceDataStorageObjectType.otFolder);
			try
			{
				var Result = this.DSAcquireObject(((Object)AcqParams)) as TElAzureFileServiceDataStorageFolder;
				return Result;
			}
			finally
			{
				object Tmp = AcqParams;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				AcqParams = null;
			}
		}

		public void List(String ShareName, TElDataStorageObjectList Objects)
		{
			this.List(ShareName, Objects, SBStrUtils.__Global.EmptyString, -1);
		}

		public void List(String ShareName, TElDataStorageObjectList Objects, String Prefix, int MaxCount)
		{
			this.List(ShareName, Objects, Prefix, MaxCount, SBStrUtils.__Global.EmptyString);
		}

		/// <summary>
		/// Reads a single page from the share root (empty directory path). The continuation marker
		/// is discarded, so entries past the first page are not fetched; a MaxCount of 0 or less
		/// omits maxresults.
		/// </summary>
		public void List(String ShareName, TElDataStorageObjectList Objects, String Prefix, int MaxCount,
			String SharedAccessSignature)
		{
			TElAzureFileServiceListParams LParams;
			LParams = new TElAzureFileServiceListParams(ShareName, SBStrUtils.__Global.EmptyString, SharedAccessSignature, Prefix, MaxCount,
				SBStrUtils.__Global.EmptyString);
			try
			{
				this.DSList(((Object)LParams), Objects);
			}
			finally
			{
				object Tmp = LParams;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				LParams = null;
			}
		}

		public void List(TElAzureFileServiceDataStorageFolder Dir, TElDataStorageObjectList Objects)
		{
			this.List(Dir, Objects, SBStrUtils.__Global.EmptyString, -1);
		}

		public void List(TElAzureFileServiceDataStorageFolder Dir, TElDataStorageObjectList Objects, String Prefix, int MaxCount)
		{
			this.List(Dir, Objects, Prefix, MaxCount, SBStrUtils.__Global.EmptyString);
		}

		/// <summary>
		/// Same single-page listing, inside the folder's full path on its share.
		/// </summary>
		public void List(TElAzureFileServiceDataStorageFolder Dir, TElDataStorageObjectList Objects, String Prefix, int MaxCount,
			String SharedAccessSignature)
		{
			TElAzureFileServiceListParams LParams;
			LParams = new TElAzureFileServiceListParams(Dir.ShareName, Dir.FullName, SharedAccessSignature, Prefix, MaxCount,
				SBStrUtils.__Global.EmptyString);
			try
			{
				this.DSList(((Object)LParams), Objects);
			}
			finally
			{
				object Tmp = LParams;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				LParams = null;
			}
		}

		public String[] List(String ShareName)
		{
			var Result = this.List(ShareName, SBStrUtils.__Global.EmptyString, -1);
			return Result;
		}

		public String[] List(String ShareName, String Prefix, int MaxCount)
		{
			var Result = this.List(ShareName, Prefix, MaxCount, SBStrUtils.__Global.EmptyString);
			return Result;
		}

		/// <summary>
		/// Returns only the entry names, in the order the listing produced them.
		/// </summary>
		public String[] List(String ShareName, String Prefix, int MaxCount, String SharedAccessSignature)
		{
			int I;
			String[] Result = default(String[]);
			TElDataStorageObjectList List;
			List = new TElDataStorageObjectList();
			try
			{
				this.List(ShareName, List, Prefix, MaxCount, SharedAccessSignature);
				SBUtils.__Global.SetLength(ref Result, List.Count);
				for (I = 0; I <= List.Count - 1; I++)
				{
					Result[I] = List[I].Name;
				}
			}
			finally
			{
				object Tmp = List;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				List = null;
			}
			return Result;
		}

		public String[] List(TElAzureFileServiceDataStorageFolder Dir)
		{
			var Result = this.List(Dir, SBStrUtils.__Global.EmptyString, -1);
			return Result;
		}

		public String[] List(TElAzureFileServiceDataStorageFolder Dir, String Prefix, int MaxCount)
		{
			var Result = this.List(Dir, Prefix, MaxCount, SBStrUtils.__Global.EmptyString);
			return Result;
		}

		public String[] List(TElAzureFileServiceDataStorageFolder Dir, String Prefix, int MaxCount, String SharedAccessSignature)
		{
			int I;
			String[] Result = default(String[]);
			TElDataStorageObjectList List;
			List = new TElDataStorageObjectList();
			try
			{
				this.List(Dir, List, Prefix, MaxCount, SharedAccessSignature);
				SBUtils.__Global.SetLength(ref Result, List.Count);
				for (I = 0; I <= List.Count - 1; I++)
				{
					Result[I] = List[I].Name;
				}
			}
			finally
			{
				object Tmp = List;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				List = null;
			}
			return Result;
		}

		public TElAzureFileServiceDataStorageListState ListInit(String ShareName)
		{
			var Result = this.ListInit(ShareName, SBStrUtils.__Global.EmptyString);
			return Result;
		}

		public TElAzureFileServiceDataStorageListState ListInit(String ShareName, String Prefix)
		{
			var Result = this.ListInit(ShareName, Prefix, SBStrUtils.__Global.EmptyString);
			return Result;
		}

		/// <summary>
		/// Only creates the paging state; no request is sent until ListNext.
		/// </summary>
		public TElAzureFileServiceDataStorageListState ListInit(String ShareName, String Prefix, String SharedAccessSignature)
		{
			var Result = new TElAzureFileServiceDataStorageListState(ShareName, SBStrUtils.__Global.EmptyString, Prefix, SharedAccessSignature);
			return Result;
		}

		public TElAzureFileServiceDataStorageListState ListInit(TElAzureFileServiceDataStorageFolder Dir)
		{
			var Result = this.ListInit(Dir, SBStrUtils.__Global.EmptyString);
			return Result;
		}

		public TElAzureFileServiceDataStorageListState ListInit(TElAzureFileServiceDataStorageFolder Dir, String Prefix)
		{
			var Result = this.ListInit(Dir, Prefix, SBStrUtils.__Global.EmptyString);
			return Result;
		}

		public TElAzureFileServiceDataStorageListState ListInit(TElAzureFileServiceDataStorageFolder Dir, String Prefix,
			String SharedAccessSignature)
		{
			var Result = new TElAzureFileServiceDataStorageListState(Dir.ShareName, Dir.FullName, Prefix, SharedAccessSignature);
			return Result;
		}

		public void ListNext(TElAzureFileServiceDataStorageListState State, TElDataStorageObjectList Objects)
		{
			this.ListNext(State, Objects, -1);
		}

		/// <summary>
		/// Fetches the next page using the state's stored marker and saves the returned marker.
		/// Once State.Completed() reports true, further calls throw. The state is updated only when
		/// DSList succeeds, so a failed page can be retried from the same marker.
		/// </summary>
		public void ListNext(TElAzureFileServiceDataStorageListState State, TElDataStorageObjectList Objects, int MaxCount)
		{
			TElAzureFileServiceListParams LParams;
			if (State.Completed())
			{
				throw new EElAzureFileServiceDataStorageError(129031,
					"Listing has been completed by previous calls");
			}
			LParams = new TElAzureFileServiceListParams(State.FShareName, State.FDirPath, State.FSharedAccessSignature,
				State.FPrefix,
				MaxCount, State.FMarker);
			try
			{
				this.DSList(((Object)LParams), Objects);
				State.FMarker = LParams.NextMarker;
				State.FExecuted = true;
			}
			finally
			{
				object Tmp = LParams;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				LParams = null;
			}
		}

		public String[] ListNext(TElAzureFileServiceDataStorageListState State)
		{
			var Result = this.ListNext(State, -1);
			return Result;
		}

		/// <summary>
		/// The array is sized to the page's object count before being filled.
		/// </summary>
		public String[] ListNext(TElAzureFileServiceDataStorageListState State, int MaxCount)
		{
			int I;
			String[] Result = default(String[]);
			TElDataStorageObjectList Lst;
			Lst = new TElDataStorageObjectList();
			try
			{
				this.ListNext(State, Lst, MaxCount);
				SBUtils.__Global.SetLength(ref Result, Lst.Count);
				for (I = 0; I <= (Result != null? Result.Length: 0) - 1; I++)
				{
					Result[I] = Lst[I].Name;
				}
			}
			finally
			{
				object Tmp = Lst;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Lst = null;
			}
			return Result;
		}

		/// <summary>
		/// Frees the paging state and leaves the reference null.
		/// </summary>
		public void ListFinal(ref TElAzureFileServiceDataStorageListState State)
		{
			object __temp0 = State;
			SBUtils.__Global.FreeAndNil(ref __temp0);
			State = (TElAzureFileServiceDataStorageListState)__temp0;
		}

		public TElAzureFileServiceDataStorageObject CreateObject(String ShareName, String Path)
		{
			var Result = CreateObject(ShareName, Path, (TElCustomDataStorageSecurityHandler)null);
			return Result;
		}

		/// <summary>
		/// A folder is created directly. A file is created by writing empty content, which requires
		/// an actual upload.
		/// </summary>
		public TElAzureFileServiceDataStorageObject CreateObject(String ShareName, String Path, bool Folder)
		{
			TElAzureFileServiceDataStorageObject Result;
			if (Folder)
			{
				Result = this.CreateFolder(ShareName, Path, (TElAzureFileServiceMetadata)null);
			}
			else
			{
				Result = this.CreateObject(ShareName, Path, (TElCustomDataStorageSecurityHandler)null);
			}
			return Result;
		}

		public TElAzureFileServiceDataStorageObject CreateObject(String ShareName, String Path, TElCustomDataStorageSecurityHandler Handler)
		{
			var Result = this.CreateObject(ShareName, Path, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString
				, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, null, Handler);
			return Result;
		}

		public TElAzureFileServiceDataStorageObject CreateObject(String ShareName, String Path, String ContentType,
			String ContentEncoding, String ContentLanguage, String ContentMD5, String ContentDisposition,
			TElAzureFileServiceMetadata Metadata,
			TElCustomDataStorageSecurityHandler Handler)
		{
			var Result = CreateObject(ShareName, Path, ContentType, ContentEncoding, ContentLanguage, ContentMD5, ContentDisposition
				, Metadata, SBStrUtils.__Global.EmptyString, Handler);
			return Result;
		}

		/// <summary>
		/// Creates an empty file by writing a zero-length stream with the given properties and
		/// metadata. It then reads the file back with AcquireFile, so the result carries the values
		/// set by the server.
		/// </summary>
		public TElAzureFileServiceDataStorageObject CreateObject(String ShareName, String Path, String ContentType,
			String ContentEncoding, String ContentLanguage, String ContentMD5, String ContentDisposition,
			TElAzureFileServiceMetadata Metadata, String SharedAccessSignature,
			TElCustomDataStorageSecurityHandler Handler)
		{
			var MemBits = new MemoryStream();
			try
			{
				this.WriteObject(ShareName, Path, MemBits, ContentType, ContentEncoding, ContentLanguage, ContentMD5, ContentDisposition
					, Metadata, SharedAccessSignature, Handler);
				return this.AcquireFile(ShareName, Path, SharedAccessSignature);
			}
			finally
			{
				object Tmp = MemBits;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				MemBits = null;
			}
		}

		public TElAzureFileServiceDataStorageFolder CreateFolder(String ShareName, String Path)
		{
			var Result = CreateFolder(ShareName, Path, (TElAzureFileServiceMetadata)null);
			return Result;
		}

		public TElAzureFileServiceDataStorageFolder CreateFolder(String ShareName, String Path, TElAzureFileServiceMetadata Metadata)
		{
			var Result = CreateFolder(ShareName, Path, Metadata, SBStrUtils.__Global.EmptyString);
			return Result;
		}

		public TElAzureFileServiceDataStorageFolder CreateFolder(String ShareName, String Path, TElAzureFileServiceMetadata Metadata,
			String SharedAccessSignature)
		{
			var Result = this.InternalCreateFolder(ShareName, Path, Metadata, SharedAccessSignature);
			return Result;
		}

		public void DeleteObject(String ShareName, String Path)
		{
			this.DeleteObject(ShareName, Path, false);
		}

		public void DeleteObject(String ShareName, String Path, bool Folder)
		{
			this.DeleteObject(ShareName, Path, Folder, SBStrUtils.__Global.EmptyString);
		}

		/// <summary>
		/// Builds acquire parameters for the chosen kind and deletes by location. The null Obj
		/// makes DSDeleteObject take everything from the parameters.
		/// </summary>
		public void DeleteObject(String ShareName, String Path, bool Folder, String SharedAccessSignature)
		{
			TElAzureFileServiceAcquireParams Params;
			TElCustomDataStorageObject Obj;
			TSBAzureFileServiceDataStorageObjectType ObjType;
			if (Folder)
			{
				ObjType = TSBAzureFileServiceDataStorageObjectType.otFolder;
			}
			else
			{
				ObjType = TSBAzureFileServiceDataStorageObjectType.otFile;
			}
			Params = new TElAzureFileServiceAcquireParams(ShareName, Path, SharedAccessSignature, ObjType);
			try
			{
				Obj = null;
				DSDeleteObject(ref Obj, Params);
			}
			finally
			{
				object Tmp = Params;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Params = null;
			}
		}

		public void DeleteObject(ref TElAzureFileServiceDataStorageObject Obj)
		{
			this.DeleteObject(ref Obj, SBStrUtils.__Global.EmptyString);
		}

		/// <summary>
		/// Only file and folder objects of this storage are accepted. After a successful delete,
		/// the object is freed and the reference set to null.
		/// </summary>
		public void DeleteObject(ref TElAzureFileServiceDataStorageObject Obj, String SharedAccessSignature)
		{
			object __temp0;
			bool IsFolder;
			if (Obj is TElAzureFileServiceDataStorageFolder)
			{
				IsFolder = true;
			}
			else if (Obj is TElAzureFileServiceDataStorageFile)
			{
				IsFolder = false;
			}
			else
			{
				throw new EElAzureFileServiceDataStorageError(129047,
					"Unsupported operation");
			}
			DeleteObject(Obj.ShareName, Obj.FullName, IsFolder, SharedAccessSignature);
			__temp0 = Obj;
			SBUtils.__Global.FreeAndNil(ref __temp0);
			Obj = (TElAzureFileServiceDataStorageObject)__temp0;
		}

		public void DeleteFolder(String ShareName, String Path)
		{
			this.DeleteObject(ShareName, Path, true);
		}

		/// <summary>
		/// True when either a file or a folder exists at the path. Every exception, not only a
		/// missing object, becomes false, and it is logged at debug level when a dumper is active.
		/// </summary>
		public bool ObjectExists(String ShareName, String Path)
		{
			bool Result;
			TElAzureFileServiceDataStorageObject Obj;
			try
			{
				Obj = this.AcquireObject(ShareName, Path);
				try
				{
					Result = Obj != null;
				}
				finally
				{
					object Tmp = Obj;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					Obj = null;
				}
			}
			catch (Exception E)
			{
				Result = false;
				if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNothing))
				{
					SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud",
						"SBAzureFileServiceDataStorage", "TElAzureFileServiceDataStorage", "ObjectExists", E);
				}
			}
			return Result;
		}

		public bool ObjectExists(String ShareName, String Path, bool Folder)
		{
			var Result = this.ObjectExists(ShareName, Path, Folder, SBStrUtils.__Global.EmptyString);
			return Result;
		}

		/// <summary>
		/// Like the two-argument form, but probes only the requested kind and uses the given SAS.
		/// </summary>
		public bool ObjectExists(String ShareName, String Path, bool Folder, String SharedAccessSignature)
		{
			bool Result;
			TElAzureFileServiceDataStorageObject Obj;
			try
			{
				if (Folder)
				{
					Obj = this.AcquireFolder(ShareName, Path, SharedAccessSignature);
				}
				else
				{
					Obj = this.AcquireFile(ShareName, Path, SharedAccessSignature);
				}
				try
				{
					Result = Obj != null;
				}
				finally
				{
					object Tmp = Obj;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					Obj = null;
				}
			}
			catch (Exception E)
			{
				Result = false;
				if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNothing))
				{
					SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud",
						"SBAzureFileServiceDataStorage", "TElAzureFileServiceDataStorage", "ObjectExists", E);
				}
			}
			return Result;
		}

		public bool ObjectExists(TElAzureFileServiceDataStorageObject Obj)
		{
			var Result = this.ObjectExists(Obj, SBStrUtils.__Global.EmptyString);
			return Result;
		}

		/// <summary>
		/// Anything other than a file or folder object counts as not existing, and no request is
		/// sent for it.
		/// </summary>
		public bool ObjectExists(TElAzureFileServiceDataStorageObject Obj, String SharedAccessSignature)
		{
			bool Result;
			if (Obj is TElAzureFileServiceDataStorageFile)
			{
				Result = this.ObjectExists(Obj.ShareName, Obj.FullName, false, SharedAccessSignature);
			}
			else if (Obj is TElAzureFileServiceDataStorageFolder)
			{
				Result = this.ObjectExists(Obj.ShareName, Obj.FullName, true, SharedAccessSignature);
			}
			else
			{
				Result = false;
			}
			return Result;
		}

		public bool FolderExists(String ShareName, String Path)
		{
			var Result = this.ObjectExists(ShareName, Path, true);
			return Result;
		}

		public void RefreshObject(TElAzureFileServiceDataStorageObject Obj)
		{
			this.RefreshObject(Obj, SBStrUtils.__Global.EmptyString);
		}

		/// <summary>
		/// Fetches current properties with GetObjectInfo for the object's own kind and copies them
		/// into Obj through Assign.
		/// </summary>
		public void RefreshObject(TElAzureFileServiceDataStorageObject Obj, String SharedAccessSignature)
		{
			Obj.Assign(this.GetObjectInfo(Obj.ShareName, Obj.FullName, Obj.ObjectType, SharedAccessSignature));
		}

		public void WriteObject(String ShareName, String Path, Stream Data, TElCustomDataStorageSecurityHandler Handler)
		{
			this.WriteObject(ShareName, Path, Data, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString,
				SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, null, Handler);
		}

		public void WriteObject(String ShareName, String Path, Stream Data, String ContentType, String ContentEncoding,
			String ContentLanguage, String ContentMD5, String ContentDisposition,
			TElAzureFileServiceMetadata Metadata, TElCustomDataStorageSecurityHandler Handler)
		{
			this.WriteObject(ShareName, Path, Data, ContentType, ContentEncoding, ContentLanguage, ContentMD5, ContentDisposition,
				Metadata, SBStrUtils.__Global.EmptyString, Handler);
		}

		/// <summary>
		/// Packs the location and content properties into write parameters and passes them, with
		/// the security handler, to the base class's DSWriteObject.
		/// </summary>
		public void WriteObject(String ShareName, String Path, Stream Data, String ContentType, String ContentEncoding,
			String ContentLanguage, String ContentMD5, String ContentDisposition,
			TElAzureFileServiceMetadata Metadata, String SharedAccessSignature, TElCustomDataStorageSecurityHandler Handler)
		{
			TElAzureFileServiceObjectWriteParams WRParams;
			WRParams = new TElAzureFileServiceObjectWriteParams(ShareName, Path, SharedAccessSignature, ContentType,
				ContentEncoding,
				ContentLanguage, ContentMD5, ContentDisposition, Metadata);
			try
			{
				this.DSWriteObject(Data, 0, null, WRParams, Handler);
			}
			finally
			{
				object Tmp = WRParams;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				WRParams = null;
			}
		}

		public void WriteObject(TElAzureFileServiceDataStorageObject Obj, Stream Data, TElCustomDataStorageSecurityHandler Handler)
		{
			this.WriteObject(Obj, Data, SBStrUtils.__Global.EmptyString, Handler);
		}

		/// <summary>
		/// Only file objects are accepted. Their current content properties and metadata are sent
		/// again along with the new content.
		/// </summary>
		public void WriteObject(TElAzureFileServiceDataStorageObject Obj, Stream Data, String SharedAccessSignature,
			TElCustomDataStorageSecurityHandler Handler)
		{
			if (!(Obj is TElAzureFileServiceDataStorageFile))
			{
				throw new EElAzureFileServiceDataStorageError(129067, "Invalid object kind");
			}
			this.WriteObject(Obj.ShareName, Obj.FullName, Data, ((TElAzureFileServiceDataStorageFile)Obj).ContentType,
				((TElAzureFileServiceDataStorageFile)Obj).ContentEncoding, ((TElAzureFileServiceDataStorageFile)Obj).ContentLanguage,
				((TElAzureFileServiceDataStorageFile)Obj).ContentMD5, ((TElAzureFileServiceDataStorageFile)Obj).ContentDisposition
				, Obj.Metadata, SharedAccessSignature, Handler);
		}

		public void ReadObject(String ShareName, String Path, Stream Strm)
		{
			this.ReadObject(ShareName, Path, SBStrUtils.__Global.EmptyString, Strm);
		}

		/// <summary>
		/// Reads the whole file through the base class's DSReadObject. Any security handler it
		/// returns is freed here, because there is no object to keep it.
		/// </summary>
		public void ReadObject(String ShareName, String Path, String SharedAccessSignature, Stream Strm)
		{
			TElAzureFileServiceObjectReadParams ReadParams;
			TElCustomDataStorageSecurityHandler Handler;
			object Tmp;
			ReadParams = new TElAzureFileServiceObjectReadParams(ShareName, Path, SharedAccessSignature);
			try
			{
				Handler = null;
				this.DSReadObject(Strm, null, ReadParams, ref Handler);
				if (Handler != null)
				{
					Tmp = Handler;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					Handler = null;
				}
			}
			finally
			{
				Tmp = ReadParams;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				ReadParams = null;
			}
		}

		public void ReadObject(TElAzureFileServiceDataStorageFile Obj, Stream Strm)
		{
			this.ReadObject(Obj, SBStrUtils.__Global.EmptyString, Strm);
		}

		/// <summary>
		/// Starts with the handler already attached to Obj. If DSReadObject returns a different
		/// one, the old handler is freed and the new one attached, so Obj never holds more than one
		/// handler.
		/// </summary>
		public void ReadObject(TElAzureFileServiceDataStorageFile Obj, String SharedAccessSignature, Stream Strm)
		{
			TElAzureFileServiceObjectReadParams ReadParams;
			TElCustomDataStorageSecurityHandler Handler;
			object Tmp;
			if (Obj.FHandler != null)
			{
				Handler = Obj.FHandler;
			}
			else
			{
				Handler = null;
			}
			ReadParams = new TElAzureFileServiceObjectReadParams(Obj.ShareName, Obj.FullName, SharedAccessSignature);
			try
			{
				this.DSReadObject(Strm, Obj, ReadParams, ref Handler);
				if (Handler != null && Handler != Obj.FHandler)
				{
					if (Obj.FHandler != null)
					{
						Tmp = Obj.FHandler;
						SBUtils.__Global.FreeAndNil(ref Tmp);
						Obj.FHandler = null;
					}
					Obj.FHandler = Handler;
				}
			}
			finally
			{
				Tmp = ReadParams;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				ReadParams = null;
			}
		}

		public void ReadBlock(String ShareName, String Path, Stream Strm, long Offset, long Size, ref long Read)
		{
			this.ReadBlock(ShareName, Path, SBStrUtils.__Global.EmptyString, Strm, Offset, Size, ref Read);
		}

		/// <summary>
		/// Reads through DSReadBlock with the same -1 conventions for Offset and Size as
		/// DSRawReadBlock; any handler created along the way is freed.
		/// </summary>
		public void ReadBlock(String ShareName, String Path, String SharedAccessSignature, Stream Strm, long Offset, long Size,
			ref long Read)
		{
			TElAzureFileServiceObjectReadParams ReadParams;
			TElCustomDataStorageSecurityHandler Handler;
			object Tmp;
			ReadParams = new TElAzureFileServiceObjectReadParams(ShareName, Path, SharedAccessSignature);
			try
			{
				Handler = null;
				this.DSReadBlock(Offset, Size, Strm, ref Read, null, ReadParams, ref Handler);
				if (Handler != null)
				{
					Tmp = Handler;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					Handler = null;
				}
			}
			finally
			{
				Tmp = ReadParams;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				ReadParams = null;
			}
		}

		public void ReadBlock(TElAzureFileServiceDataStorageFile Obj, Stream Strm, long Offset, long Size, ref long Read)
		{
			this.ReadBlock(Obj, SBStrUtils.__Global.EmptyString, Strm, Offset, Size, ref Read);
		}

		/// <summary>
		/// Only the location is taken from Obj. Obj is not passed on, so its attached handler is
		/// neither used nor replaced.
		/// </summary>
		public void ReadBlock(TElAzureFileServiceDataStorageFile Obj, String SharedAccessSignature, Stream Strm, long Offset,
			long Size, ref long Read)
		{
			TElAzureFileServiceObjectReadParams ReadParams;
			TElCustomDataStorageSecurityHandler Handler;
			object Tmp;
			ReadParams = new TElAzureFileServiceObjectReadParams(Obj.ShareName, Obj.FullName, SharedAccessSignature);
			try
			{
				Handler = null;
				this.DSReadBlock(Offset, Size, Strm, ref Read, null, ReadParams, ref Handler);
				if (Handler != null)
				{
					Tmp = Handler;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					Handler = null;
				}
			}
			finally
			{
				Tmp = ReadParams;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				ReadParams = null;
			}
		}

		public TElCustomDataStorageObject CopyObject(String SourceShareName, String SourcePath, String DestShareName,
			String DestPath,
			TElAzureFileServiceMetadata NewMetadata, TElCustomDataStorageSecurityHandler NewHandler)
		{
			var Result = this.CopyObject(SourceShareName, SourcePath, SBStrUtils.__Global.EmptyString, DestShareName, DestPath
				, SBStrUtils.__Global.EmptyString, NewMetadata, NewHandler);
			return Result;
		}

		/// <summary>
		/// Copies to an explicit destination through the base class's DSCopyObject, each side with
		/// its own SAS; a handler it returns is freed here.
		/// </summary>
		public TElCustomDataStorageObject CopyObject(String SourceShareName, String SourcePath, String SharedAccessSignature,
			String DestShareName, String DestPath, String DestSharedAccessSignature,
			TElAzureFileServiceMetadata NewMetadata, TElCustomDataStorageSecurityHandler NewHandler)
		{
			TElAzureFileServiceObjectCopyParams CPParams;
			TElCustomDataStorageSecurityHandler Handler;
			TElCustomDataStorageObject Result;
			object Tmp;
			CPParams = new TElAzureFileServiceObjectCopyParams(SourceShareName, SourcePath, SharedAccessSignature,
				DestShareName, DestPath,
				DestSharedAccessSignature, NewMetadata);
			try
			{
				Handler = null;
				Result = this.DSCopyObject(null, CPParams, ref Handler, NewHandler);
				if (Handler != null)
				{
					Tmp = Handler;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					Handler = null;
				}
			}
			finally
			{
				Tmp = CPParams;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				CPParams = null;
			}
			return Result;
		}

		public TElCustomDataStorageObject CopyObject(TElAzureFileServiceDataStorageFile Obj, String DestShareName,
			String DestPath,
			TElAzureFileServiceMetadata NewMetadata, TElCustomDataStorageSecurityHandler NewHandler)
		{
			var Result = this.CopyObject(Obj.ShareName, Obj.FullName, SBStrUtils.__Global.EmptyString, DestShareName, DestPath, SBStrUtils.__Global.EmptyString
				, NewMetadata, NewHandler);
			return Result;
		}

		public TElCustomDataStorageObject CopyObject(TElAzureFileServiceDataStorageFile Obj, String SharedAccessSignature,
			String DestShareName, String DestPath, String DestSharedAccessSignature,
			TElAzureFileServiceMetadata NewMetadata, TElCustomDataStorageSecurityHandler NewHandler)
		{
			var Result = this.CopyObject(Obj.ShareName, Obj.FullName, SharedAccessSignature, DestShareName, DestPath
				, DestSharedAccessSignature, NewMetadata, NewHandler);
			return Result;
		}

		/// <summary>
		/// Must be non-empty before any request, because every request URL includes the host.
		/// </summary>
		public String AccountName
		{
			get
			{
				var Result = FAccountName;
				return Result;
			}
			set
			{
				FAccountName = value;
			}
		}

		/// <summary>
		/// Read at signing time, so a new value applies from the next request on.
		/// </summary>
		public String AccountKey
		{
			get
			{
				var Result = FAccountKey;
				return Result;
			}
			set
			{
				FAccountKey = value;
			}
		}

		public bool UseSSL
		{
			get
			{
				var Result = FUseSSL;
				return Result;
			}
			set
			{
				FUseSSL = value;
			}
		}

		public bool UseURLEncoding
		{
			get
			{
				var Result = FUseURLEncoding;
				return Result;
			}
			set
			{
				FUseURLEncoding = value;
			}
		}

		/// <summary>
		/// Setting goes through SetHTTPClient. Keep-alive, redirect and HTTP-version settings on
		/// this client are overwritten by every request.
		/// </summary>
		public TElHTTPSClient HTTPClient
		{
			get
			{
				var Result = FHttpClient;
				return Result;
			}
			set
			{
				this.SetHTTPClient(value);
			}
		}

		public bool LiberalMode
		{
			get
			{
				var Result = FLiberalMode;
				return Result;
			}
			set
			{
				FLiberalMode = value;
			}
		}

		/// <summary>
		/// Changing it after objects were written makes their security metadata be looked up under
		/// a different header name.
		/// </summary>
		public String SecMetadataID
		{
			get
			{
				var Result = FSecMetadataID;
				return Result;
			}
			set
			{
				FSecMetadataID = value;
			}
		}

		/// <summary>
		/// When on, security metadata lives in the file content instead of a header;
		/// DSGetSecMetadata, DSRawWriteObject and DSRawCopyObject then refuse separately supplied
		/// metadata.
		/// </summary>
		public override bool EmbeddedMetadataMode
		{
			get
			{
				var Result = FEmbeddedMetadataMode;
				return Result;
			}
			set
			{
				FEmbeddedMetadataMode = value;
			}
		}

		public override bool Overwrite
		{
			get
			{
				var Result = FOverwrite;
				return Result;
			}
			set
			{
				FOverwrite = value;
			}
		}

		/// <summary>
		/// Handlers run inside PrepareHTTPRequest after the standard headers are set and before
		/// signing; several handlers are combined and called in the order they were added.
		/// </summary>
		public event TSBAzureFileServiceBeforeRequestSigningEvent OnBeforeRequestSigning
		{
			add
			{
				FOnBeforeRequestSigning = (TSBAzureFileServiceBeforeRequestSigningEvent)Delegate.Combine(FOnBeforeRequestSigning, value);
			}
			remove
			{
				FOnBeforeRequestSigning = (TSBAzureFileServiceBeforeRequestSigningEvent)Delegate.Remove(FOnBeforeRequestSigning, value);
			}
		}
	}
}
