/*
 * Handles incoming SAML messages for a service provider. It works out which binding carried a
 * request or response, turns the extracted XML into a typed SAML object with a signature handler
 * bound to the IdP signing certificate, and checks its version, issue time and destination, plus
 * InResponseTo and status for responses. Detection runs first from inside each Load method. Both
 * read FCurrentRequest.URL and the body stream FData, and the response path stores the relay state
 * in FRelayState, which GetRequestedResourceURL later prefers over the URL. The other methods look
 * up sessions, gate resource delivery and write metadata, cached through the lock-guarded session
 * manager when enabled.
 */
using System;
using System.IO;
using SBBaseClasses;
using SBHTTPSServer;
using SBX509;
using SBUtils;
using SBTypes;
using SBDumper;
using SBStrUtils;
using SBEncoding;
using SBXMLSAMLProtocol;
using SBXMLSAMLCore;
using SBXMLSAMLBind;
using SBXMLSAMLMetadata;
using SBXMLSAMLCommon;
using SBXMLCore;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBEncoding.__Global;
using static SBXMLSAMLCore.__Global;
using static SBDumper.__Global;

namespace SBSAMLServiceProvider
{
	public partial class TElSAMLServiceProvider : TElTransportControlBase
	{
		/// <summary>
		/// Copies the typed reference into an object local so it can be passed by ref to
		/// FreeAndNil, then clears the caller's own variable so later code in the caller sees null.
		/// </summary>
		private static void ReleaseObject<T>(ref T obj) where T : class
		{
			object instance = obj;
			SBUtils.__Global.FreeAndNil(ref instance);
			obj = null;
		}

		/// <summary>
		/// Scans the session manager linearly while holding its lock and returns the index of the
		/// first session whose SAMLSession equals S, or -1 when none does; a match returns from
		/// inside the try, so the finally still unlocks but only the not-found result is dumped.
		/// </summary>
		protected internal int FindBySAMLSession(string S)
		{
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "FindBySAMLSession", "S: " + S);
			}

			int i = 0;
			int result = -1;
			FSessionMgr.Lock();
			try
			{
				int cnt = FSessionMgr.Count;
				for (i = 0; i <= cnt - 1; i++)
				{
					// Every stored item is cast to TElSAMLSPSession; an item of another type would
					// raise InvalidCastException while the lock is held, and the finally would
					// still release it.
					if (StringEquals(S, ((TElSAMLSPSession)(FSessionMgr[i])).SAMLSession))
					{
						result = i;
						return result;
					}
				}
			}
			finally
			{
				FSessionMgr.Unlock();
			}

			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "FindBySAMLSession", "Result: " + IntToStr(result));
			}

			return result;
		}

		/// <summary>
		/// Uses the relay state when it is non-empty, otherwise the current request URL, then
		/// URL-decodes it and strips the FURL prefix; e.g. FURL "/sp" and relay state
		/// "/sp/docs%2Fa" decode to "/sp/docs/a" and yield "/docs/a".
		/// </summary>
		protected internal string GetRequestedResourceURL()
		{
			string requestURI;
			if (FRelayState != null && FRelayState.Length > 0)
			{
				requestURI = FRelayState;
			}
			else requestURI = FCurrentRequest.URL;

			requestURI = URLDecode(requestURI, false);
			if (StringStartsWith(requestURI, FURL))
			{
				// The offset is the length of FURL, or 0 when FURL is null, so the remainder
				// starts right after the matched prefix.
				requestURI = StringSubstring(requestURI, (FURL != null) ? FURL.Length : 0 + 0);
			}

			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "GetRequestedResourceURL", "Result: " + requestURI);
			}

			return requestURI;
		}

		/// <summary>
		/// Only the SOAP binding is accepted for requests; any other detected binding gives
		/// StatusCode 400 and null. Policy rejections (version, issue time, destination, handler
		/// veto) instead build a SAML error response via CreateResponse and return null with
		/// StatusCode left at 0, so callers must tell these cases apart.
		/// </summary>
		protected internal TElSAMLRequestAbstractType LoadRequest(string[] Destinations, ref int StatusCode)
		{
			int i;
			TElXMLDOMDocument doc;
			MemoryStream strm;
			byte[] buf;
			TElSAMLBinding binding;
			short bindingType;
			string res = null;
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "LoadRequest", "Destinations:");
				if (Destinations != null)
				for (i = 0; i < Destinations.Length; i++)
				{
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "LoadRequest", Destinations[i]);
				}

			}

			TElSAMLRequestAbstractType Result = null;
			StatusCode = 0;
			bool freeResult = true;
			// DetectRequestBindingType throws when nothing matches, so the else branch below only
			// sees redirect (8) or POST (16) requests, which are detected but refused here.
			bindingType = DetectRequestBindingType();
			if (bindingType == 2)
			{
				binding = new TElSAMLSOAPBinding();
				try
				{
					(binding as TElSAMLSOAPBinding).OnXMLPrepared += this.FOnBindingXMLPreparedEvent;
					if (FOnBeforeBindingUse != null)
						FOnBeforeBindingUse(this, binding, TSBSAMLBindingMode.sbmIncomingRequest);

					// The whole body stream is read as text; the binding extracts the SAML message
					// XML from the SOAP envelope into res.
					var s = StreamToStr(FData);
					res = (binding as TElSAMLSOAPBinding).LoadRequest(s);
					ReleaseString(ref s);
				}
				finally
				{
					// The binding is freed even if LoadRequest throws; res already holds the
					// extracted XML by then.
					ReleaseObject(ref binding);
				}
			}
			else
			{
				StatusCode = 400;
				if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone)
				{
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "LoadRequest", "StatusCode: " + IntToStr(StatusCode));
				}

				return Result;
			}

			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "LoadRequest", "Res: " + res);
			}

			doc = new TElXMLDOMDocument();
			try
			{
				strm = new MemoryStream();
				try
				{
					buf = BytesOfString(res);
					strm.Write(buf, 0, (buf != null) ? buf.Length : 0);
					// Writing leaves the stream at its end, so it is rewound before parsing;
					// without this LoadFromStream would see no data.
					strm.Position = 0;
					ReleaseArray(ref buf);
					doc.LoadFromStream(strm);
				}
				finally
				{
					ReleaseObject(ref strm);
				}

				// GetInstance picks the concrete request type from the document; null means the
				// root is not a recognized request, answered with 400.
				Result = TElSAMLRequestAbstractType.GetInstance(doc);
				if (Result == null)
				{
					StatusCode = 400;
					if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone)
					{
						Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "LoadRequest", "StatusCode: " + IntToStr(StatusCode));
					}

					return Result;
				}

				// Tag keeps the DOM document with the result, which is how doc stays alive on the
				// successful path; doc is freed here only when an exception escapes.
				Result.Tag = doc;
				FCurrentSession.Request = Result;
				try
				{
					// The handler is configured with the IdP certificate and reference validation
					// before LoadFromXML, so it is in place while the XML is loaded.
					Result.Handler = new TElSAMLSignatureHandler();
					(Result.Handler as TElSAMLSignatureHandler).Certificate = FIDPSigningCertificate;
					(Result.Handler as TElSAMLSignatureHandler).ValidateReferences = true;
					Result.LoadFromXML(doc.DocumentElement);
					if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone)
					{
						Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "LoadRequest", "Result Version: " + Result.Version);
						Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "LoadRequest", "Result IssueInstant: " + SBXMLSAMLCore.__Global.DateTimeToString(Result.IssueInstant));
						Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "LoadRequest", "Result Destination: " + Result.Destination);
					}

					// The version must be exactly "2.0"; anything else gets a
					// Responder/VersionMismatch response.
					if (!StringEquals(Result.Version, "2.0"))
					{
						CreateResponse("urn:oasis:names:tc:SAML:2.0:status:Responder", "urn:oasis:names:tc:SAML:2.0:status:VersionMismatch");
						return null;
					}

					// Both times are converted to Unix seconds and the absolute difference is
					// used, so skew in either direction counts; e.g. with FMaxIssueInstantTimeDiff
					// 300, an IssueInstant 400 seconds ahead gives 400 > 300 and RequestDenied.
					var diff = DateTimeToUnixTime(Result.IssueInstant) - DateTimeToUnixTime(CurrentDateTime());
					if (Math.Abs(diff) > FMaxIssueInstantTimeDiff)
					{
						CreateResponse("urn:oasis:names:tc:SAML:2.0:status:Responder", "urn:oasis:names:tc:SAML:2.0:status:RequestDenied");
						return null;
					}

					// An empty Destination is accepted outright; a non-empty one must equal one of
					// Destinations, so with Destinations null any non-empty value is denied.
					string Source = Result.Destination;
					int DestinationLen = Source != null ? Source.Length : 0;
					var Destination = (DestinationLen == 0);
					if (!Destination && Destinations != null)
					for (i = 0; i < Destinations.Length; i++)
					{
						if (StringEquals(Result.Destination, Destinations[i]))
						{
							Destination = true;
							break;
						}

					}

					if (!Destination)
					{
						CreateResponse("urn:oasis:names:tc:SAML:2.0:status:Responder", "urn:oasis:names:tc:SAML:2.0:status:RequestDenied");
						return null;
					}

					// The OnRequestReceived handler can veto the request by clearing allow, which
					// produces RequestDenied.
					var allow = true;
					if (FOnRequestReceived != null)
					{
						FOnRequestReceived(this, Result, ref allow);
					}

					if (!allow)
					{
						CreateResponse("urn:oasis:names:tc:SAML:2.0:status:Responder", "urn:oasis:names:tc:SAML:2.0:status:RequestDenied");
						return null;
					}

					// Cleared only once every check has passed; each early return leaves it true
					// so the finally below releases Result.
					freeResult = false;
				}
				finally
				{
					if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone)
					{
						Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "LoadRequest", "FreeResult: " + SBBoolToStr(freeResult));
					}

					if (freeResult)
					{
						ReleaseObject(ref Result);
					}

				}

			}
			catch (Exception)
			{
				// The document is freed and the exception rethrown; if the failure came after
				// GetInstance, the inner finally has already released Result.
				ReleaseObject(ref doc);
				throw;
			}

			return Result;
		}

		/// <summary>
		/// Accepts an artifact (32), a POST (16) or a redirect (8) response. RequestID and
		/// Destination are the expected InResponseTo and Destination values, each checked only when
		/// the response carries a non-empty one. Unlike LoadRequest, check failures here return
		/// null with an HTTP status code instead of building a SAML response.
		/// </summary>
		protected internal TElSAMLStatusResponseType LoadResponse(string RequestID, string Destination, ref int StatusCode)
		{
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "LoadResponse", "RequestID: " + RequestID);
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "LoadResponse", "Destination: " + Destination);
			}

			TElXMLDOMDocument doc;
			MemoryStream strm;
			byte[] buf;
			TElSAMLBinding binding;
			string s, log, source, res;
			TElSAMLArtifact artifactObj;
			byte[] artifact;
			TElSAMLStatusResponseType Result = null;
			StatusCode = 0;
			bool freeResult = true;
			var bindingType = DetectResponseBindingType();
			if (bindingType == 32)
			{
				binding = new TElSAMLRedirectBinding();
				try
				{
					(binding as TElSAMLRedirectBinding).OnXMLPrepared += this.FOnBindingXMLPreparedEvent;
					if (FOnBeforeBindingUse != null)
						FOnBeforeBindingUse(this, binding, TSBSAMLBindingMode.sbmIncomingResponse);

					// The artifact comes from the query string of the URL, and the relay state is
					// kept in FRelayState for GetRequestedResourceURL.
					artifact = (binding as TElSAMLRedirectBinding).LoadArtifact(FCurrentRequest.URL);
					FRelayState = (binding as TElSAMLRedirectBinding).RelayState;
				}
				finally
				{
					ReleaseObject(ref binding);
				}

				artifactObj = new TElSAMLArtifact();
				try
				{
					artifactObj.LoadFromBuffer(artifact);
					// CalculateIDPSourceID runs first so IDPSourceID is current; an artifact whose
					// SourceID differs gives StatusCode 500 and null before any resolution is
					// tried.
					CalculateIDPSourceID();
					if (!CompareMem(artifactObj.SourceID, IDPSourceID))
					{
						StatusCode = 500;
						return Result;
					}

				}
				finally
				{
					ReleaseObject(ref artifactObj);
				}

				// The raw artifact bytes are converted to a string and passed to ResolveArtifact,
				// whose result is the response XML handled like the other bindings.
				log = StringOfBytes(artifact);
				res = ResolveArtifact(log);
				ReleaseString(ref log);
				ReleaseArray(ref artifact);
			}
			else if (bindingType == 16)
			{
				binding = new TElSAMLPOSTBinding();
				try
				{
					(binding as TElSAMLPOSTBinding).OnXMLPrepared += this.FOnBindingXMLPreparedEvent;
					(binding as TElSAMLPOSTBinding).Mode = TSBSAMLPOSTBindingMode.spmServer;
					if (FOnBeforeBindingUse != null)
						FOnBeforeBindingUse(this, binding, TSBSAMLBindingMode.sbmIncomingResponse);

					s = StreamToStr(FData);
					res = (binding as TElSAMLPOSTBinding).LoadResponse(s);
					ReleaseString(ref s);
					FRelayState = (binding as TElSAMLPOSTBinding).RelayState;
				}
				finally
				{
					ReleaseObject(ref binding);
				}
			}
			else if (bindingType == 8)
			{
				binding = new TElSAMLRedirectBinding();
				try
				{
					(binding as TElSAMLRedirectBinding).OnXMLPrepared += this.FOnBindingXMLPreparedEvent;
					if (FOnBeforeBindingUse != null)
						FOnBeforeBindingUse(this, binding, TSBSAMLBindingMode.sbmIncomingResponse);

					res = (binding as TElSAMLRedirectBinding).LoadResponse(FCurrentRequest.URL);
					FRelayState = (binding as TElSAMLRedirectBinding).RelayState;
				}
				finally
				{
					ReleaseObject(ref binding);
				}
			}
			else
			{
				StatusCode = 400;
				return Result;
			}

			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "LoadResponse", "Res: " + res);
			}

			doc = new TElXMLDOMDocument();
			try
			{
				strm = new MemoryStream();
				try
				{
					// Same parse sequence as LoadRequest: bytes into a memory stream, rewound
					// before LoadFromStream.
					buf = BytesOfString(res);
					strm.Write(buf, 0, (buf != null) ? buf.Length : 0);
					strm.Position = 0;
					ReleaseArray(ref buf);
					doc.LoadFromStream(strm);
				}
				finally
				{
					ReleaseObject(ref strm);
				}

				// A null here means the document root is not a recognized response element,
				// reported as 400.
				Result = TElSAMLResponseElement.GetInstance(doc);
				if (Result == null)
				{
					StatusCode = 400;
					return Result;
				}

				try
				{
					Result.Tag = doc;
					Result.Handler = new TElSAMLSignatureHandler();
					(Result.Handler as TElSAMLSignatureHandler).Certificate = FIDPSigningCertificate;
					(Result.Handler as TElSAMLSignatureHandler).ValidateReferences = true;
					Result.LoadFromXML(doc.DocumentElement);
					if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone)
					{
						Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "LoadResponse", "Result Version: " + Result.Version);
						Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "LoadResponse", "Result IssueInstant: " + SBXMLSAMLCore.__Global.DateTimeToString(Result.IssueInstant));
						Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "LoadResponse", "Result InResponseTo: " + Result.InResponseTo);
						// The status code is read only when dumping; the same value drives the
						// success check below.
						Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "LoadResponse", "Result Status: " + Result.Status.StatusCode.Value);
					}

					if (!StringEquals(Result.Version, "2.0"))
					{
						StatusCode = 400;
						return null;
					}

					var diff = DateTimeToUnixTime(Result.IssueInstant) - DateTimeToUnixTime(CurrentDateTime());
					if (Math.Abs(diff) > FMaxIssueInstantTimeDiff)
					{
						StatusCode = 400;
						return null;
					}

					// An empty InResponseTo is accepted; a non-empty one must equal RequestID,
					// e.g. "id-1" against "id-2" gives 400.
					source = Result.InResponseTo;
					int len = source != null ? source.Length : 0;
					if (len > 0 && !StringEquals(Result.InResponseTo, RequestID))
					{
						StatusCode = 400;
						return null;
					}

					// Destination follows the same rule: empty passes, non-empty must match the
					// expected Destination.
					source = Result.Destination;
					len = source != null ? source.Length : 0;
					if (len > 0 && !StringEquals(Result.Destination, Destination))
					{
						StatusCode = 400;
						return null;
					}

					// Both the full Success URN and "samlp:Success" count as success. A failure
					// status does not stop the load: without an OnResponderError handler the
					// response is returned with StatusCode 0, and with one the handler starts from
					// 400 and an empty redirect location and may change both.
					if (!StringEquals(Result.Status.StatusCode.Value, "urn:oasis:names:tc:SAML:2.0:status:Success") && !StringEquals(Result.Status.StatusCode.Value, "samlp:Success"))
					{
						if (FOnResponderError != null)
						{
							StatusCode = 400;
							FErrorRedirectLocation = EmptyString;
							FOnResponderError(this, Result.Status, ref StatusCode, ref FErrorRedirectLocation);
						}

					}

					freeResult = false;
				}
				finally
				{
					if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone)
					{
						Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "LoadResponse", "FreeResult: " + SBBoolToStr(freeResult));
					}

					if (freeResult)
						ReleaseObject(ref Result);

				}

			}
			catch (Exception)
			{
				ReleaseObject(ref doc);
				throw;
			}

			return Result;
		}

		/// <summary>
		/// Checks the URL first, mapping a redirect response to 8 and an artifact to 32, then the
		/// body for a POST response (16); 1 is the no-match value and leads to an EElSAMLSPError.
		/// </summary>
		protected internal short DetectResponseBindingType()
		{
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "DetectResponseBindingType", "FCurrentRequest URL: " + FCurrentRequest.URL);
			}

			string s;
			byte[] buf;
			TSBSAMLDataType bindingType;
			short Result = (short)1;
			bindingType = TElSAMLRedirectBinding.Detect(FCurrentRequest.URL, out s);
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "DetectResponseBindingType", "DataType: " + IntToStr((int)bindingType));
			}

			if (bindingType == TSBSAMLDataType.sbsdResponse)
			{
				Result = (short)8;
				return Result;
			}
			else if (bindingType == TSBSAMLDataType.sbsdArtifact)
			{
				Result = (short)32;
				return Result;
			}

			buf = StreamToArray(FData);
			try
			{
				// Rewinds the body after copying it so later readers, such as StreamToStr in the
				// Load methods, start at the beginning.
				FData.Position = 0;
				bindingType = TElSAMLPOSTBinding.Detect(buf, out s);
				if (bindingType == TSBSAMLDataType.sbsdResponse)
				{
					Result = (short)16;
					return Result;
				}

			}
			finally
			{
				ReleaseArray(ref buf);
			}

			// No binding matched, so detection fails with an exception rather than a code.
			if (Result == 1)
				throw new EElSAMLSPError("Wrong binding type");

			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "DetectResponseBindingType", "Result: " + IntToStr((int)Result));
			}

			return Result;
		}

		/// <summary>
		/// Tries in order the URL as a redirect request (8), the body as a POST request (16), then
		/// the body text as a SOAP request (2); the first match wins and no match throws.
		/// </summary>
		protected internal short DetectRequestBindingType()
		{
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "DetectRequestBindingType", "FCurrentRequest URL: " + FCurrentRequest.URL);
			}

			string s, asString;
			byte[] buf;
			short Result = (short)1;
			if (TElSAMLRedirectBinding.Detect(FCurrentRequest.URL, out s) == TSBSAMLDataType.sbsdRequest)
			{
				Result = (short)8;
			}
			else
			{
				buf = StreamToArray(FData);
				try
				{
					// Rewound for the same reason as in DetectResponseBindingType, since
					// LoadRequest reads FData again.
					FData.Position = 0;
					if (TElSAMLPOSTBinding.Detect(buf, out s) == TSBSAMLDataType.sbsdRequest)
					{
						Result = (short)16;
					}
					else
					{
						asString = StringOfBytes(buf);
						if (TElSAMLSOAPBinding.Detect(asString, out s) == TSBSAMLDataType.sbsdRequest)
						{
							Result = (short)2;
						}

						ReleaseString(ref asString);
					}

				}
				finally
				{
					ReleaseArray(ref buf);
				}
			}

			if (Result == 1)
				throw new EElSAMLSPError("Wrong binding type");

			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "DetectRequestBindingType", "Result: " + IntToStr((int)Result));
			}

			return Result;
		}

		/// <summary>
		/// The stage is stored on the current session before the handler runs, so the handler sees
		/// the new stage already applied.
		/// </summary>
		protected internal void ChangeSessionStage(TSBSAMLSPStage Stage)
		{
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ChangeSessionStage", "Stage: " + IntToStr((int)Stage));
			}

			FCurrentSession.Stage = Stage;
			if (FOnChangeSessionStage != null)
			{
				FOnChangeSessionStage(this, FCurrentSession, Stage);
			}

		}

		/// <summary>
		/// For authenticated-user access, the decoded and prefix-stripped URL must equal
		/// FRequestedPath, e.g. "/docs/a" against "/docs/b" gives 403. In that case FSupplyResource
		/// stays unchanged; in all other cases it is set to true.
		/// </summary>
		protected internal void SupplyResource()
		{
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SupplyResource", "Supply Resource");
			}

			if (FAccessLevel == TSBSAMLAccessLevel.salAuthenticatedUsers)
			{
				string RequestURI = this.GetRequestedResourceURL();
				try
				{
					if (!StringEquals(RequestURI, FRequestedPath))
					{
						SetResponseStatus(403);
						return;
					}

				}
				finally
				{
					ReleaseString(ref RequestURI);
				}
			}

			FSupplyResource = true;
		}

		protected internal void SupplyMetadata()
		{
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SupplyMetadata", "Supply Metadata");
			}

			// Caching applies only while active, with FCacheMetadata set and a session manager
			// present; otherwise metadata is serialized fresh for each request.
			if (Active && FCacheMetadata && FSessionMgr != null)
			{
				// The lock is held only around reading and storing the cache, not while
				// SaveMetadata runs.
				FSessionMgr.Lock();
				MemoryStream strm;
				byte[] cache;
				try
				{
					cache = FSessionMgr.GetCachedMetadata();
				}
				finally
				{
					FSessionMgr.Unlock();
				}

				if (((cache != null) ? cache.Length : 0) == 0)
				{
					strm = new MemoryStream();
					try
					{
						SaveMetadata(strm);
						strm.Position = 0;
						// The cache array is sized to the serialized length and filled from the
						// rewound stream, then stored so later requests reuse these bytes.
						SetLength(ref cache, (int)strm.Length);
						strm.Read(cache, 0, (cache != null) ? cache.Length : 0);
					}
					finally
					{
						ReleaseObject(ref strm);
					}

					FSessionMgr.Lock();
					try
					{
						FSessionMgr.SetCachedMetadata(cache);
					}
					finally
					{
						FSessionMgr.Unlock();
					}
				}

				// Cached or newly built bytes are written unchanged to the response body.
				FResponse.Write(cache, 0, (cache != null) ? cache.Length : 0);
			}
			else
			{
				SaveMetadata(FResponse);
			}

			// Both paths finish with an XML content type and status 200.
			FCurrentResponse.ContentType = "application/xml";
			SetResponseStatus(200);
		}
	}
}
