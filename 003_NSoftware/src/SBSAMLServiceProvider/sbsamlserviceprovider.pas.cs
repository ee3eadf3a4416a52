/*
 * Handles each HTTP request that reaches the SAML service provider, routing it by request URL and
 * by the stage of the current session. Unprotected, non-special URLs are served as plain resources
 * and the metadata URL returns metadata. In the initial stage the code handles assertion consumer,
 * artifact resolution and single logout URLs, and any other URL starts a new authentication
 * request. An established session can send a logout request through one of three bindings, and a
 * session in the logout stage accepts the reply and is then destroyed. ProcessResponse checks an
 * authentication response, takes the NameID and session indexes from its single assertion, and
 * then supplies the resource. All steps share FCurrentRequest, FCurrentResponse and
 * FCurrentSession, and each step advances the session through ChangeSessionStage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SBUtils;
using SBXMLCore;
using SBXMLSAMLBind;
using SBTypes;
using SBStrUtils;
using SBXMLSAMLCommon;
using SBEncoding;
using SBXMLSAMLCore;
using SBXMLSAMLProtocol;
using SBX509;
using SBCustomCertStorage;
using SBHTTPSServer;
using SBBaseClasses;
using SBXMLSAMLMetadata;
using SBDumper;
using SBSAMLServiceProvider;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBDumper.__Global;
namespace SBSAMLServiceProvider
{
	public partial class TElSAMLServiceProvider : TElTransportControlBase
	{
		/// <summary>
		/// Boxes the reference into an object variable so the non-generic SBUtils FreeAndNil can be
		/// called for any class type, then casts whatever that call left back into the caller's
		/// variable.
		/// </summary>
		private static void FreeAndNil<T>(ref T Obj) where T : class
		{
			object Temp = Obj;
			SBUtils.__Global.FreeAndNil(ref Temp);
			Obj = (T)Temp;
		}
		
		protected internal void ProcessRequest()
		{
			TElSAMLServiceProvider Self = this;
			TElXMLDOMDocument XMLDoc = null;
			TElXMLDOMElement XMLNode = null;
			TElSAMLLogoutRequestElement LReq = null;
			TElSAMLStatusResponseType Resp = null;
			TElSAMLLogoutResponseElement LogoutResp = null;
			TElSAMLArtifactResolveElement ArtRReq = null;
			TElSAMLNameIDElement Name = null;
			TElSAMLBinding Binding = null;
			TElSAMLSignatureHandler SigH = null;
			TElSAMLEncryptionHandler EncH = null;
			TElSAMLEndpoint Elp = null;
			string s;
			string Res = null;
			string[] UR = null;
			string SaveStr;
			byte[] SaveRes = null;
			byte[] Art = null;
			int Status = 0;
			if ((Dumper != null) && (Dumper.Level > 0))
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessRequest", "FCurrentRequest URL: " + FCurrentRequest.URL);
			}
			EncH = null;
			SigH = null;
			// The OnResourceRequested handler gets both flags by reference, so it can override the
			// special check and the protection flag for this URL.
			bool IsSpecial = Self.IsResourceSpecial(FCurrentRequest.URL);
			if (FOnResourceRequested != null)
			{
				FOnResourceRequested(this, FCurrentRequest.URL, ref FProtected, ref IsSpecial);
			}
			// A URL that is neither protected nor special is served directly, with no SAML
			// exchange and no stage check.
			if (!FProtected && !IsSpecial)
			{
				Self.SupplyResource();
				return;
			}
			// The metadata URL is only reached here when it is protected or special; otherwise the
			// branch above has already served it as an ordinary resource.
			if (StringEquals(FMetadataURL, FCurrentRequest.URL))
			{
				Self.SupplyMetadata();
				return;
			}
			if ((Dumper != null) && (Dumper.Level > 0))
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessRequest", "FProtected: " + SBUtils.__Global.SBBoolToStr(FProtected));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessRequest", "FCurrentSession Stage: " + SBStrUtils.__Global.IntToStr((int)(FCurrentSession.Stage)));
			}
			if (FCurrentSession.Stage == TSBSAMLSPStage.spsInitial)
			{
				// These comparisons use the whole request URL, so a URL carrying a query string
				// matches none of them and falls through to a new authentication request.
				if (StringEquals(FACS, FCurrentRequest.URL))
				{
					Self.ProcessResponse();
				}
				else if (StringEquals(FARS, FCurrentRequest.URL))
				{
					if (FArtifactStorage == null)
					{
						throw new EElSAMLSPError("ArtifactStorage property is not assigned");
					}
					// The list of accepted destinations holds one entry, the full artifact
					// resolution URL built from FURL and FARS.
					SetLength(ref UR, 1);
					UR[0] = FURL + FARS;
					TElSAMLRequestAbstractType X = Self.LoadRequest(UR, ref Status);
					if (X == null)
					{
						// A positive Status from LoadRequest becomes the HTTP status; zero or
						// below falls back to 400.
						if (Status > 0)
						{
							Self.SetResponseStatus(Status);
						}
						else
						{
							Self.SetResponseStatus(400);
						}
						return;
					}
					try
					{
						// Only an ArtifactResolve message is accepted at this URL; any other
						// request type gets 400 without a stage change.
						if (!(X is TElSAMLArtifactResolveElement))
						{
							Self.SetResponseStatus(400);
							return;
						}
						Self.ChangeSessionStage(TSBSAMLSPStage.spsArtifactResolveRecv);
						ArtRReq = X as TElSAMLArtifactResolveElement;
						SBXMLSAMLBind.TElSAMLArtifact ART = new SBXMLSAMLBind.TElSAMLArtifact();
						try
						{
							if ((Dumper != null) && (Dumper.Level > 0))
							{
								Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessRequest", "ArtifactResolve Artifact: " + ArtRReq.Artifact);
							}
							// The artifact text is turned into bytes and parsed, and its SourceID
							// must equal this provider's SourceID; otherwise a
							// Requester/UnknownPrincipal response is produced instead.
							Art = BytesOfString(ArtRReq.Artifact);
							ART.LoadFromBuffer(Art);
							ReleaseArray(ref Art);
							if (!CompareContent(ART.SourceID, Self.SourceID))
							{
								Self.CreateResponse("urn:oasis:names:tc:SAML:2.0:status:Requester", "urn:oasis:names:tc:SAML:2.0:status:UnknownPrincipal");
								return;
							}
							// The message handle selects the XML that the artifact binding branch
							// stored in FArtifactStorage when it sent a logout request.
							FArtifact = FArtifactStorage.Get(ART.MessageHandle);
							if ((Dumper != null) && (Dumper.Level > 0))
							{
								Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessRequest", "FArtifact: " + FArtifact);
							}
						}
						finally
						{
							FreeAndNil(ref ART);
						}
						Self.CreateResponse("urn:oasis:names:tc:SAML:2.0:status:Success");
						Self.ChangeSessionStage(TSBSAMLSPStage.spsArtifactResponseSent);
					}
					finally
					{
						SigH = X.Handler as TElSAMLSignatureHandler;
						if (SigH != null)
						{
							FreeAndNil(ref SigH);
						}
					}
				}
				else if (StringEquals(FSLS, FCurrentRequest.URL))
				{
					SetLength(ref UR, 1);
					UR[0] = FURL + FSLS;
					TElSAMLRequestAbstractType X = Self.LoadRequest(UR, ref Status);
					if (X == null)
					{
						if (Status > 0)
						{
							Self.SetResponseStatus(Status);
						}
						else
						{
							Self.SetResponseStatus(400);
						}
						return;
					}
					try
					{
						if (!(X is TElSAMLLogoutRequestElement))
						{
							Self.SetResponseStatus(400);
							return;
						}
						Self.ChangeSessionStage(TSBSAMLSPStage.spsLogoutRequestRecv);
						LReq = X as TElSAMLLogoutRequestElement;
						int ReqCnt = 0;
						// Each session index named in the logout request is removed from the
						// session manager, and ReqCnt counts only those that were found and freed.
						for (int i = 0, ForLimit = LReq.SessionIndexes.Count - 1; i <= ForLimit; i++)
						{
							TElSAMLSession Ses = FSessionMgr.Remove(LReq.SessionIndexes[i]);
							if (Ses != null)
							{
								FreeAndNil(ref Ses);
								ReqCnt++;
							}
						}
						// ReqCnt can never exceed the index count. With 3 indexes of which 2 are
						// found, the response is Responder/PartialLogout. With 0 indexes, 0 equals
						// 0 and the response is Success.
						if (ReqCnt == LReq.SessionIndexes.Count)
						{
							Self.CreateResponse("urn:oasis:names:tc:SAML:2.0:status:Success");
						}
						else if (ReqCnt < LReq.SessionIndexes.Count)
						{
							Self.CreateResponse("urn:oasis:names:tc:SAML:2.0:status:Responder", "urn:oasis:names:tc:SAML:2.0:status:PartialLogout");
						}
						Self.ChangeSessionStage(TSBSAMLSPStage.spsLogoutResponseSent);
					}
					finally
					{
						SigH = X.Handler as TElSAMLSignatureHandler;
						if (SigH != null)
						{
							FreeAndNil(ref SigH);
						}
					}
				}
				else
				{
					// Any other URL in the initial stage begins single sign-on.
					Self.SendAuthnRequest();
				}
			}
			else if (FProtected && (FCurrentSession.Stage == TSBSAMLSPStage.spsAuthnRequestSent))
			{
				Self.SendAuthnRequest();
			}
			else if (FCurrentSession.Stage == TSBSAMLSPStage.spsAuthnRequestSent)
			{
				Self.ProcessResponse();
			}
			else if (FCurrentSession.Stage == TSBSAMLSPStage.spsSessionEstablished)
			{
				if (StringEquals(FLogoutPage, FCurrentRequest.URL))
				{
					// Looks up the identity provider's logout endpoint for the configured outgoing
					// binding; with no such endpoint the request ends with 500.
					Elp = Self.GetIDPSLO(FSPToIDPBinding);
					if (Elp == null)
					{
						Self.SetResponseStatus(500);
						return;
					}
					LReq = new TElSAMLLogoutRequestElement();
					try
					{
						// The generated ID is kept on the session and later handed to LoadResponse
						// when the logout reply arrives.
						FCurrentSession.LogoutRequestID = SBXMLSAMLCore.__Global.GenerateID();
						LReq.Version = "2.0";
						LReq.ID = FCurrentSession.LogoutRequestID;
						LReq.IssueInstant = SBXMLSAMLCore.__Global.CurrentDateTime();
						LReq.Destination = Elp.Location;
						LReq.Issuer = new TElSAMLIssuerElement();
						// A null or empty FIssuer falls back to the provider's metadata URL as
						// issuer value.
						if ((FIssuer != null) && (FIssuer.Length > 0))
						{
							LReq.Issuer.Value = FIssuer;
						}
						else
						{
							LReq.Issuer.Value = FURL + FMetadataURL;
						}
						if (FCurrentSession.NameID is TElSAMLNameIDElement)
						{
							Name = new TElSAMLNameIDElement();
							Name.Assign(FCurrentSession.NameID);
							LReq.NameID = Name;
						}
						else if (FCurrentSession.NameID is TElSAMLEncryptedIDElement)
						{
						}
						for (int i = 0, ForLimit = FCurrentSession.SessionIndexes.Count - 1; i <= ForLimit; i++)
						{
							LReq.SessionIndexes.Add(FCurrentSession.SessionIndexes[i]);
						}
						// The signing handler is kept in SigH as well as on the request, so the
						// finally block can free it.
						if (FSignLogoutRequests)
						{
							SigH = new TElSAMLSignatureHandler();
							SigH.Certificate = FSigningCertificate;
							SigH.CertStorage = FCertStorage;
							LReq.Handler = SigH;
							LReq.Signed = true;
						}
						// The event runs after all fields are set and before serialization, so
						// changes made by the handler appear in the sent XML.
						if (FOnRequestPrepared != null)
						{
							FOnRequestPrepared(this, LReq);
						}
						XMLDoc = new TElXMLDOMDocument();
						try
						{
							XMLNode = LReq.SaveToXML(XMLDoc);
							XMLDoc.AppendChild(XMLNode);
							if ((Dumper != null) && (Dumper.Level > 0))
							{
								Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessRequest", "FSPToIDPBinding: " + SBStrUtils.__Global.IntToStr((int)(FSPToIDPBinding)));
							}
							// Binding value 8 sends the request by redirect, 16 by an auto-posting
							// HTML page, and 32 by artifact. Any other value writes no response
							// body, but the stage still moves to LogoutRequestSent.
							if (FSPToIDPBinding == 8)
							{
								Binding = new TElSAMLRedirectBinding();
								try
								{
									Binding.OnXMLPrepared += FOnBindingXMLPreparedEvent;
									(Binding as TElSAMLRedirectBinding).URL = Elp.Location;
									if (FOnBeforeBindingUse != null)
									{
										FOnBeforeBindingUse(this, Binding, TSBSAMLBindingMode.sbmOutgoingRequest);
									}
									Res = Binding.SaveRequest(XMLDoc);
									// The redirect binding returns the full target URL, so the
									// reply is a 302 with that URL as Location.
									Self.SetResponseStatus(302);
									FCurrentResponse.Location = Res;
								}
								finally
								{
									FreeAndNil(ref Binding);
								}
							}
							else if (FSPToIDPBinding == 16)
							{
								Binding = new TElSAMLPOSTBinding();
								try
								{
									Binding.OnXMLPrepared += FOnBindingXMLPreparedEvent;
									(Binding as TElSAMLPOSTBinding).URL = Elp.Location;
									(Binding as TElSAMLPOSTBinding).Mode = SBXMLSAMLBind.TSBSAMLPOSTBindingMode.spmServer;
									if (FOnBeforeBindingUse != null)
									{
										FOnBeforeBindingUse(this, Binding, TSBSAMLBindingMode.sbmOutgoingRequest);
									}
									// In server mode the POST binding returns an HTML page, which
									// is written as UTF-8 to the response body with a text/html
									// content type.
									Res = Binding.SaveRequest(XMLDoc);
									if ((Dumper != null) && (Dumper.Level > 0))
									{
										Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessRequest", "Res: " + Res);
									}
									SaveRes = StrToUTF8(Res);
									FResponse.Write(SaveRes, 0, (SaveRes != null) ? SaveRes.Length : 0);
									FCurrentResponse.ContentType = "text/html";
								}
								finally
								{
									FreeAndNil(ref Binding);
								}
							}
							else if (FSPToIDPBinding == 32)
							{
								if (FArtifactStorage == null)
								{
									throw new EElSAMLSPError("ArtifactStorage property is not assigned");
								}
								SBXMLSAMLBind.TElSAMLArtifact ART = new SBXMLSAMLBind.TElSAMLArtifact();
								try
								{
									// The artifact is built from the provider's metadata URL with
									// endpoint index 1.
									ART.Initialize(FURL + FMetadataURL);
									ART.EndPointIndex = 1;
									int TL = 0;
									// The first SaveToBuffer call, given an empty buffer, reports
									// the needed size in TL. The buffer is then resized to TL, and
									// the second call fills it.
									SaveRes = EmptyArray();
									ART.SaveToBuffer(ref SaveRes, ref TL);
									SetLength(ref SaveRes, TL);
									ART.SaveToBuffer(ref SaveRes, ref TL);
									if ((Dumper != null) && (Dumper.Level > 0))
									{
										Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessRequest", "Artifact Value:");
										Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessRequest", SaveRes, 0, (SaveRes != null) ? SaveRes.Length : 0);
									}
									Binding = new TElSAMLRedirectBinding();
									try
									{
										Binding.OnXMLPrepared += FOnBindingXMLPreparedEvent;
										(Binding as TElSAMLRedirectBinding).URL = Elp.Location;
										(Binding as TElSAMLRedirectBinding).RelayState = FURL + FCurrentRequest.URL;
										if (FOnBeforeBindingUse != null)
										{
											FOnBeforeBindingUse(this, Binding, TSBSAMLBindingMode.sbmOutgoingRequest);
										}
										Res = Binding.SaveArtifact(SaveRes);
										ReleaseArray(ref SaveRes);
										if ((Dumper != null) && (Dumper.Level > 0))
										{
											Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessRequest", "Res: " + Res);
										}
										// The serialized logout request is stored under the
										// artifact's message handle, so the identity provider's
										// later ArtifactResolve at the resolution URL can retrieve
										// it.
										FArtifactStorage.Add(ART.MessageHandle, SBXMLSAMLCommon.__Global.XMLDocToStr(XMLDoc));
										Self.SetResponseStatus(302);
										FCurrentResponse.Location = Res;
									}
									finally
									{
										FreeAndNil(ref Binding);
									}
								}
								finally
								{
									FreeAndNil(ref ART);
								}
							}
							ReleaseString(ref Res);
							ReleaseArray(ref SaveRes);
						}
						finally
						{
							FreeAndNil(ref XMLDoc);
						}
					}
					finally
					{
						if (LReq.Handler != null)
						{
							FreeAndNil(ref SigH);
						}
						FreeAndNil(ref LReq);
					}
					// The stage only changes if building and sending the request raised no
					// exception, because this line follows the finally blocks.
					Self.ChangeSessionStage(TSBSAMLSPStage.spsLogoutRequestSent);
					return;
				}
				else
				{
					Self.SupplyResource();
				}
			}
			else if (FCurrentSession.Stage == TSBSAMLSPStage.spsLogoutRequestSent)
			{
				SaveStr = FCurrentRequest.URL;
				if ((Dumper != null) && (Dumper.Level > 0))
				{
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessRequest", "URL: " + SaveStr);
				}
				// The query string is cut off before comparing, so "/sls?SAMLResponse=..."
				// compares as "/sls". A logout reply arriving at any other URL gets 400.
				int Pos = StringIndexOf(SaveStr, '?');
				if (Pos >= 0)
				{
					SaveStr = StringSubstring(SaveStr, 0, Pos - 0);
				}
				if (!StringEquals(FSLS, SaveStr))
				{
					Self.SetResponseStatus(400);
					return;
				}
				// The stage is set before the response is loaded, so it stays at
				// LogoutResponseReceived even when loading fails.
				Self.ChangeSessionStage(TSBSAMLSPStage.spsLogoutResponseReceived);
				Resp = Self.LoadResponse(FCurrentSession.LogoutRequestID, FURL + FSLS, ref Status);
				if (Resp == null || !(Resp is TElSAMLLogoutResponseElement))
				{
					if (Status > 0)
					{
						Self.SetResponseStatus(Status);
					}
					else
					{
						Self.SetResponseStatus(400);
					}
					return;
				}
				LogoutResp = Resp as TElSAMLLogoutResponseElement;
				try
				{
					// The OnResponseReceived handler can veto the reply through Result, giving
					// 400; the response object is freed in the finally block either way.
					bool Result = true;
					if (FOnResponseReceived != null)
					{
						FOnResponseReceived(this, LogoutResp, ref Result);
					}
					if (!Result)
					{
						Self.SetResponseStatus(400);
						return;
					}
				}
				finally
				{
					FreeAndNil(ref LogoutResp);
				}
				s = FRedirectOnLogoutPage;
				// A null or empty redirect page yields a plain 200; otherwise the client is sent
				// to that page with a 302.
				if ((s == null ? 0 : s.Length) == 0)
				{
					Self.SetResponseStatus(200);
				}
				else
				{
					FCurrentResponse.Location = FRedirectOnLogoutPage;
					Self.SetResponseStatus(302);
				}
				// OnLogout and OnSessionDestroy run while the session still exists, so handlers
				// can read it and can change the outgoing response.
				if (FOnLogout != null)
				{
					FOnLogout(this, FCurrentSession, FCurrentResponse);
				}
				if (FOnSessionDestroy != null)
				{
					FOnSessionDestroy(this, FCurrentSession);
				}
				// If the session manager does not hold the session, the reply becomes 500 and
				// FCurrentSession is left in place.
				TElSAMLSession Ses = FSessionMgr.Remove(FCurrentSession.Session);
				if (Ses == null)
				{
					Self.SetResponseStatus(500);
					return;
				}
				FreeAndNil(ref FCurrentSession);
			}
			else
			{
				Self.SetResponseStatus(400);
				return;
			}
		}
		
		protected internal void ProcessResponse()
		{
			TElSAMLServiceProvider Self = this;
			int Status = 0;
			if ((Dumper != null) && (Dumper.Level > 0))
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessResponse", "FCurrentRequest URL: " + FCurrentRequest.URL);
			}
			// Any query string is stripped, so a response delivered with parameters still matches
			// the assertion consumer URL.
			int R = StringIndexOf(FCurrentRequest.URL, '?');
			string s;
			if (R >= 0)
			{
				s = StringSubstring(FCurrentRequest.URL, 0, R - 0);
			}
			else
			{
				s = FCurrentRequest.URL;
			}
			if (!StringEquals(FACS, s))
			{
				Self.SetResponseStatus(400);
				return;
			}
			// The stage is set before LoadResponse runs, so a rejected response leaves the session
			// at ResponseReceived.
			Self.ChangeSessionStage(TSBSAMLSPStage.spsResponseReceived);
			if ((Dumper != null) && (Dumper.Level > 0))
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessResponse", "FCurrentSession AuthnRequestID: " + FCurrentSession.AuthnRequestID);
			}
			// The response is matched against the ID of the authentication request stored on the
			// session and against the full assertion consumer URL.
			TElSAMLStatusResponseType Resp = Self.LoadResponse(FCurrentSession.AuthnRequestID, FURL + FACS, ref Status);
			if (Resp == null || !(Resp is TElSAMLResponseElement))
			{
				if (Status > 0)
				{
					Self.SetResponseStatus(Status);
				}
				else
				{
					Self.SetResponseStatus(400);
				}
				return;
			}
			TElSAMLResponseElement AuthnResp = Resp as TElSAMLResponseElement;
			try
			{
				if ((Dumper != null) && (Dumper.Level > 0))
				{
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessResponse", "Response AssertionCount: " + SBStrUtils.__Global.IntToStr(AuthnResp.AssertionCount));
				}
				// A response without assertions is rejected. Exactly one assertion is processed
				// below. With two or more, this block is skipped and only the OnResponseReceived
				// handler sees the response.
				if (AuthnResp.AssertionCount == 0)
				{
					Self.SetResponseStatus(400);
					return;
				}
				else if (AuthnResp.AssertionCount == 1)
				{
					//processing the retrieved assertion and attr.
					TElSAMLAssertionElement Assertion = null;
					// An encrypted assertion is decrypted with FEncryptionCertificate and then
					// used directly as the assertion. If decryption does not succeed, an
					// EElSAMLSPError is thrown.
					if (AuthnResp[0] is TElSAMLEncryptedAssertionElement)
					{
						TElSAMLEncryptedAssertionElement TempEncAssertion = AuthnResp[0] as TElSAMLEncryptedAssertionElement;
						TElSAMLEncryptionHandler Enc = new TElSAMLEncryptionHandler();
						try
						{
							Enc.Certificate = FEncryptionCertificate;
							TempEncAssertion.Handler = Enc;
							TempEncAssertion.Decrypt();
							if (TempEncAssertion.Decrypted)
							{
								Assertion = TempEncAssertion;
							}
							else
							{
								throw new EElSAMLSPError("Decryption error {0}");
							}
						}
						finally
						{
							FreeAndNil(ref Enc);
							// The handler is detached in the finally block, so the assertion keeps
							// no reference to the freed encryption handler.
							TempEncAssertion.Handler = null;
						}
					}
					else
					{
						Assertion = AuthnResp[0] as TElSAMLAssertionElement;
					}
					// When a one-time-use cache is set, an assertion already in it is rejected
					// with 400 as a replay; otherwise it is recorded before any further checks.
					if (FAssertionsOneTimeUseCache != null)
					{
						if (FAssertionsOneTimeUseCache.Find(Assertion))
						{
							Self.SetResponseStatus(400);
							return;
						}
						FAssertionsOneTimeUseCache.Add(Assertion);
					}
					if (Assertion.Subject != null)
					{
						if (Assertion.Subject.ID is TElSAMLNameIDElement)
						{
							// The NameID is copied into a new element that the session owns, since
							// the response and its assertion are freed at the end of this method.
							TElSAMLNameIDElement Name = new TElSAMLNameIDElement();
							Name.Assign(Assertion.Subject.ID);
							FCurrentSession.NameID = Name;
						}
						else if (Assertion.Subject.ID is TElSAMLEncryptedIDElement)
						{
						}
					}
					if ((Dumper != null) && (Dumper.Level > 0))
					{
						Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessResponse", "FCurrentSession NameID: " + FCurrentSession.NameID.TextValue);
					}
					// Every AuthnStatement adds its SessionIndex to the session. These indexes are
					// later copied into the logout request the provider sends.
					for (int i = 0, ForLimit = Assertion.StatementCount - 1; i <= ForLimit; i++)
					{
						if (Assertion[i] is TElSAMLAuthnStatementElement)
						{
							TElSAMLAuthnStatementElement AuthnStat = Assertion[i] as TElSAMLAuthnStatementElement;
							FCurrentSession.SessionIndexes.Add(AuthnStat.SessionIndex);
							if ((Dumper != null) && (Dumper.Level > 0))
							{
								Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessResponse", "Added SessionIndex: " + AuthnStat.SessionIndex);
							}
						}
					}
				}
				// The OnResponseReceived handler can reject the response through bres, which gives
				// 400 and stops before the resource is supplied.
				bool bres = true;
				if (FOnResponseReceived != null)
				{
					FOnResponseReceived(this, AuthnResp, ref bres);
				}
				if (!bres)
				{
					Self.SetResponseStatus(400);
					return;
				}
			}
			finally
			{
				// Any object attached to the response's Tag is freed together with the response.
				if (AuthnResp.Tag != null)
				{
					object Tag = AuthnResp.Tag;
					FreeAndNil(ref Tag);
				}
				FreeAndNil(ref AuthnResp);
			}
			// The session only reaches ResourceSupplied, and the resource is only served, when
			// every check above passed without an early return.
			Self.ChangeSessionStage(TSBSAMLSPStage.spsResourceSupplied);
			Self.SupplyResource();
		}
	}
}
