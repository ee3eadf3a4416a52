using System;
using System.IO;
using System.Net;
using SBXMLCore;
using SBSAML;

namespace SBXMLSAMLBind
{
	/// <summary>
	/// This class implements SAML HTTP POST Binding. See SAML Bindings and Profiles for definition of this concept.
	/// </summary>
	public class TElSAMLPOSTBinding : TElSAMLBinding
	{
		private string FURL;
		private string FRelayState;
		private string FFormTemplate;
		/// <summary>
		/// Base64 text of the message as it appears in the form, not decoded; Load fills it in
		/// client mode and Save sends it in client mode.
		/// </summary>
		private string FBody;
		/// <summary>
		/// Defaults to client mode, which is the mode Detect relies on when it creates a temporary
		/// binding.
		/// </summary>
		private TSBSAMLPOSTBindingMode FMode = TSBSAMLPOSTBindingMode.spmClient;
		/// <summary>
		/// When set, Load in client mode lets the handler extract the fields instead of using the
		/// built-in form scanner.
		/// </summary>
		private TSBSAMLPOSTBindingParseForm FOnParseForm;
		
		/// <summary>
		/// QS is the form or parameter name, either SAMLRequest or SAMLResponse. In server mode the
		/// document is serialized; in client mode Doc is only logged and the output comes from
		/// FBody and FRelayState.
		/// </summary>
		private string Save(TElXMLDOMDocument Doc, string QS)
		{
			string result;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLPOSTBinding", "Save", "Doc: " + Doc.InnerXML);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLPOSTBinding", "Save", "QS: " + QS);
			}

			if (FMode == TSBSAMLPOSTBindingMode.spmServer)
			{
				MemoryStream buf = new MemoryStream();
				
				try
				{
					// The canonical XML is passed to the base class's DoXMLPrepared before it is
					// encoded, so that hook sees the exact text that will be sent.
					string outerXML = Doc.DocumentElement.GetOuterXMLCanonical(1);
					DoXMLPrepared(outerXML);
					byte[] bytes = SBStrUtils.__Global.StrToUTF8(outerXML);
					SBUtils.__Global.ReleaseString(ref outerXML);
					buf.Write(bytes, 0, bytes.Length);
					SBUtils.__Global.ReleaseArray(ref bytes);
					buf.Position = 0;
					MemoryStream resultStream = new MemoryStream();
					
					try
					{
						// Base64 output contains only letters, digits, '+', '/' and '=', so it can
						// go into the value attribute without HTML encoding.
						__Global.Base64EncodeStream(buf, resultStream);
						resultStream.Position = 0;
						outerXML = SBXMLSAMLCore.__Global.StreamToStr(resultStream);
						string strHTMLPage = FFormTemplate;
						// URL and RelayState are HTML-encoded because they come from the caller;
						// %SAMLType% and %SAML% are substituted as they are.
						strHTMLPage = SBStrUtils.__Global.StringReplace(strHTMLPage, "%URL%", WebUtility.HtmlEncode(FURL));
						strHTMLPage = SBStrUtils.__Global.StringReplace(strHTMLPage, "%RelayState%", WebUtility.HtmlEncode(FRelayState));
						strHTMLPage = SBStrUtils.__Global.StringReplace(strHTMLPage, "%SAMLType%", QS);
						strHTMLPage = SBStrUtils.__Global.StringReplace(strHTMLPage, "%SAML%", outerXML);
						result = strHTMLPage;
						SBUtils.__Global.ReleaseString(ref outerXML);
					}
					finally
					{
						object t = resultStream;
						SBUtils.__Global.FreeAndNil(ref t);
						resultStream = (MemoryStream)t;
					}
				}
				finally
				{
					object t = buf;
					SBUtils.__Global.FreeAndNil(ref t);
					buf = (MemoryStream)t;
				}
			}
			else
			{
				// For example, QS "SAMLResponse", Body "abc" and RelayState "xyz" give
				// "SAMLResponse=abc&RelayState=xyz"; an empty or null RelayState leaves out the
				// second pair.
				string strQString = QS + "=" + SBEncoding.__Global.URLEncode(FBody);
				string local = FRelayState;
				int num;
				if (local != null)
				{
					num = local.Length;
				}
				else
				{
					num = 0;
				}
				if (num > 0)
				{
					strQString += "&RelayState=" + SBEncoding.__Global.URLEncode(FRelayState);
				}
				result = strQString;
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLPOSTBinding", "Save", "Result: " + result);
			}
			return result;
		}
		
		/// <summary>
		/// Returns the decoded SAML XML text and, as side effects, sets FURL, FRelayState and, in
		/// client mode, FBody. Any format problem is raised as EElSAMLError.
		/// </summary>
		private string Load(string Input, string QS)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLPOSTBinding", "Load", "Input: " + Input);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLPOSTBinding", "Load", "QS: " + QS);
			}
			string result;
			if (FMode == TSBSAMLPOSTBindingMode.spmServer)
			{
				// Input is treated as URL-encoded form parameters, so no action URL exists and
				// FURL is cleared.
				FURL = SBStrUtils.__Global.EmptyString;
				SBStringList.TElStringList List = new SBStringList.TElStringList();
				try
				{
					__Global.ParseHTTPParameters(Input, List);
					string value = List.Value(QS);
					if (SBStrUtils.__Global.StringIsEmpty(value))
					{
						throw new SBXMLSAMLCore.EElSAMLError("Wrong redirect data format");
					}
					// The value is URL-decoded first and then base64-decoded; an absent or empty
					// parameter has already been rejected above.
					result = SBEncoding.__Global.Base64DecodeString(SBEncoding.__Global.URLDecode(value, false));
					SBUtils.__Global.ReleaseString(ref value);
					FRelayState = SBEncoding.__Global.URLDecode(List.Value("RelayState"), false);
				}
				finally
				{
					object t = List;
					SBUtils.__Global.FreeAndNil(ref t);
					List = (SBStringList.TElStringList)t;
				}
			}
			else
			{
				if (FOnParseForm != null)
				{
					// The fields are passed by reference so the handler writes straight into them;
					// if several handlers are attached, each one sees the values left by the one
					// before it.
					FOnParseForm(this, Input, QS, ref FURL, ref FBody, ref FRelayState);
					string local = FURL;
					int num;
					if (local != null)
					{
						num = local.Length;
					}
					else
					{
						num = 0;
					}
					bool flag;
					if (num != 0)
					{
						local = FBody;
						int num2;
						if (local != null)
						{
							num2 = local.Length;
						}
						else
						{
							num2 = 0;
						}
						flag = num2 == 0;
					}
					else
					{
						flag = true;
					}
					// Both an action URL and a body are required; either one empty raises the
					// error.
					if (flag)
					{
						throw new SBXMLSAMLCore.EElSAMLError("Wrong HTML form format");
					}
					result = FBody;
				}
				else
				{
					// The scanner only recognises all-lowercase or all-uppercase tags and
					// attributes, and it expects double-quoted attribute values.
					int pos = SBStrUtils.__Global.StringIndexOf(Input, "<form ");
					if (pos < 0)
					{
						pos = SBStrUtils.__Global.StringIndexOf(Input, "<FORM ");
					}
					if (pos < 0)
					{
						throw new SBXMLSAMLCore.EElSAMLError("Wrong HTML form format");
					}
					int num3 = SBStrUtils.__Global.StringIndexOf(Input, "</form>");
					if (num3 < 0)
					{
						num3 = SBStrUtils.__Global.StringIndexOf(Input, "</FORM>");
					}
					if (num3 < 0)
					{
						throw new SBXMLSAMLCore.EElSAMLError("Wrong HTML form format");
					}
					// The closing tag must come after the opening one; the form text is then cut
					// from the opening tag up to the closing tag, not including it.
					if (num3 <= pos)
					{
						throw new SBXMLSAMLCore.EElSAMLError("Wrong HTML form format");
					}
					string bufStr = SBStrUtils.__Global.StringSubstring(Input, pos, num3 - pos);
					string strValue = SBStrUtils.__Global.EmptyString;
					pos = SBStrUtils.__Global.StringIndexOf(bufStr, "action=\"");
					if (pos < 0)
					{
						pos = SBStrUtils.__Global.StringIndexOf(bufStr, "ACTION=\"");
					}
					if (pos < 0)
					{
						throw new SBXMLSAMLCore.EElSAMLError("Wrong HTML form format");
					}
					// Skips the 8 characters of action=" so that copying starts at the first
					// character of the URL.
					int num4 = pos + 8;
					while (bufStr[num4] != '"' && num4 < num3)
					{
						strValue += bufStr[num4];
						num4++;
					}
					FURL = __Global.DecodeParam(strValue);
					// The input search starts after the action value, so an input tag placed
					// before the action attribute would not be seen.
					num3 = num4;
					bool isBody;
					do
					{
						// Each pass finds the next input tag and reads its text up to the closing
						// '>'. The loop ends when there are no more input tags.
						pos = SBStrUtils.__Global.StringIndexOf(bufStr, "<input ", num3);
						if (pos < 0)
						{
							pos = SBStrUtils.__Global.StringIndexOf(bufStr, "<INPUT ", num3);
						}
						if (pos >= 0)
						{
							num3 = SBStrUtils.__Global.StringIndexOf(bufStr, '>', pos + 7);
							if (num3 < 0)
							{
								throw (new SBXMLSAMLCore.EElSAMLError("Wrong HTML form format"));
							}
							string str = SBStrUtils.__Global.StringSubstring(bufStr, pos, num3 - pos);
							// The match is on QS anywhere in the tag after its start, so a tag
							// that contains both QS and RelayState counts as the body.
							if (SBStrUtils.__Global.StringIndexOf(str, QS) > 0)
							{
								isBody = true;
							}
							else
							{
								if (SBStrUtils.__Global.StringIndexOf(str, "RelayState") <= 0)
								{
									// In a do-while, continue jumps to the condition; pos is still
									// non-negative and num3 already points at this tag's '>', so
									// scanning goes on with the next input.
									continue;
								}
								isBody = false;
							}
							num4 = SBStrUtils.__Global.StringIndexOf(str, "value=\"");
							if (num4 < 0)
							{
								num4 = SBStrUtils.__Global.StringIndexOf(str, "VALUE=\"");
							}
							if (num4 < 0)
							{
								throw (new SBXMLSAMLCore.EElSAMLError("Wrong HTML form format"));
							}
							string buf1Str = SBStrUtils.__Global.EmptyString;
							// Skips the 7 characters of value=" to reach the first character of
							// the value.
							num4 += 7;
							while (str[num4] != '"' && num4 < ((str != null) ? str.Length : 0))
							{
								buf1Str += str[num4];
								num4++;
							}
							if (isBody)
							{
								FBody = buf1Str;
							}
							else
							{
								FRelayState = buf1Str;
							}
							if (((FRelayState != null) ? FRelayState.Length : 0) > 0)
							{
								FRelayState = __Global.DecodeParam(FRelayState);
							}
							SBUtils.__Global.ReleaseString(ref str);
						}
					}
					while (pos >= 0);
					// The returned XML is built from FBody, which keeps the form's raw value; if
					// no matching input was found, FBody keeps its earlier value.
					result = SBEncoding.__Global.Base64DecodeString(SBEncoding.__Global.URLDecode(FBody, false));
					SBUtils.__Global.ReleaseString(ref bufStr);
				}
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLPOSTBinding", "Load", "Result: " + result);
			}
			return result;
		}
		
		private void SetRelayState(string Value)
		{
			FRelayState = Value;
		}
		
		/// <summary>
		/// The default template submits itself when the page loads and also shows a Continue
		/// button. Save fills its four placeholders.
		/// </summary>
		public TElSAMLPOSTBinding()
		{
			FURL = SBStrUtils.__Global.EmptyString;
			FRelayState = SBStrUtils.__Global.EmptyString;
			FFormTemplate = "<html><head></head><body onload=\"document.createElement('form').submit.call(document.getElementById('sbb'))\"><form id=\"sbb\" name=\"sbb\" action=\"%URL%\" method=\"post\"><input type=\"hidden\" name=\"RelayState\" value=\"%RelayState%\"/><input type=\"hidden\" name=\"%SAMLType%\" value=\"%SAML%\"/><input type=\"submit\" value=\"Continue\"/></form></body></html>";
			FBody = SBStrUtils.__Global.EmptyString;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FURL);
			SBUtils.__Global.ReleaseString(ref FRelayState);
			SBUtils.__Global.ReleaseString(ref FFormTemplate);
			SBUtils.__Global.ReleaseString(ref FBody);
		}

		/// <summary>
		/// Returns sdtNone, sdtRequest or sdtResponse. Proto gets the root element's local name
		/// only when a form is present and its body decodes to XML. An exception raised while the
		/// temporary binding loads the form is not caught here and reaches the caller.
		/// </summary>
		public static TSBSAMLDataType Detect(byte[] Buf, out string Proto)
		{
			byte[] localBuf;
			int num;
			int pos;
			bool hasFormBody;
			Proto = SBStrUtils.__Global.EmptyString;
			TSBSAMLDataType dataType = TSBSAMLDataType.sdtNone;
			num = SBStrUtils.__Global.SBPos(__Global.SB_FORM_START_L, Buf, 0);
			if (num < 0)
			{
				num = SBStrUtils.__Global.SBPos(__Global.SB_FORM_START_H, Buf, 0);
			}
			// With a form, a missing closing tag or a closing tag that comes before the opening
			// one gives sdtNone.
			hasFormBody = (num >= 0);
			if (hasFormBody)
			{
				pos = SBStrUtils.__Global.SBPos(__Global.SB_FORM_END_L, Buf, 0);
				if (pos < 0)
				{
					pos = SBStrUtils.__Global.SBPos(__Global.SB_FORM_END_H, Buf, 0);
				}
				if (pos < 0)
				{
					return dataType;
				}
				else
				{
					if (pos <= num)
					{
						return dataType;
					}
					else
					{
						localBuf = SBStrUtils.__Global.SBCopy(Buf, num, pos - num);
						num = SBStrUtils.__Global.SBPos(__Global.SB_SAML_RESP, localBuf, 0);
						// The response marker is tested first, and only positions above 0 count,
						// so a marker at the very start of the form slice is ignored.
						if (num > 0)
						{
							dataType = TSBSAMLDataType.sdtResponse;
						}
						else
						{
							//SAMLRequest
							num = SBStrUtils.__Global.SBPos(__Global.SB_SAML_REQ, localBuf, 0);
							if (num > 0)
							{
								dataType = TSBSAMLDataType.sdtRequest;
							}
						}

						SBUtils.__Global.ReleaseArray(ref localBuf);
						if (dataType != TSBSAMLDataType.sdtNone)
						{
							// A new binding is in client mode, so LoadRequest/LoadResponse use the
							// HTML form scanner on the whole buffer and leave the encoded value in
							// Body.
							TElSAMLPOSTBinding postBind = new TElSAMLPOSTBinding();
							try
							{
								string localBufStr = SBUtils.__Global.StringOfBytes(Buf);
								if (dataType == TSBSAMLDataType.sdtRequest)
								{
									postBind.LoadRequest(localBufStr);
								}
								else
								{
									postBind.LoadResponse(localBufStr);
								}
								SBUtils.__Global.ReleaseString(ref localBufStr);
								TElXMLDOMDocument doc = new TElXMLDOMDocument();
								try
								{
									TElXMLDOMElement e = null;
									try
									{
										MemoryStream strBuf = new MemoryStream();
										try
										{
											// The decoded bytes are first parsed as a stream; if
											// that throws, e stays null and the string parse below
											// is tried.
											localBuf = SBEncoding.__Global.Base64DecodeArray(postBind.Body);
											strBuf.Write(localBuf, 0, localBuf.Length);
											SBUtils.__Global.ReleaseArray(ref localBuf);
											strBuf.Position = 0;
											doc.LoadFromStream(strBuf);
											e = doc.DocumentElement;
										}
										finally
										{
											object t = strBuf;
											SBUtils.__Global.FreeAndNil(ref t);
											strBuf = (MemoryStream)t;
										}
									}
									catch (Exception E)
									{
										if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)
										{
											SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "SAMLCommon", "SBXMLSAMLBind", "TElSAMLPOSTBinding", "Detect", E);
										}
										e = null;
									}
									if (e == null)
									{
										try
										{
											localBufStr = SBEncoding.__Global.Base64DecodeString(postBind.Body);
											e = SBXMLUtils.__Global.ParseElementFromXMLString(localBufStr, doc);
											SBUtils.__Global.ReleaseString(ref localBufStr);
										}
										catch (Exception E)
										{
											if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)
											{
												SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "SAMLCommon", "SBXMLSAMLBind", "TElSAMLPOSTBinding", "Detect", E);
											}
											// The type found from the markers is still returned,
											// but Proto stays empty because the root element could
											// not be parsed.
											return dataType;
										}
									}
									Proto = e.LocalName;
								}
								finally
								{
									object t = doc;
									SBUtils.__Global.FreeAndNil(ref t);
									doc = (TElXMLDOMDocument)t;
								}
							}
							finally
							{
								object t = postBind;
								SBUtils.__Global.FreeAndNil(ref t);
								postBind = (TElSAMLPOSTBinding)t;
							}
						}
					}
				}
			}
			else
			{
				// Without a form, the buffer is only searched for the non-form markers; no
				// decoding is tried and Proto stays empty.
				pos = SBStrUtils.__Global.SBPos(__Global.SB_SAML_RESP_P, Buf, 0);
				if (pos >= 0)
				{
					dataType = TSBSAMLDataType.sdtResponse;
				}
				else
				{
					pos = SBStrUtils.__Global.SBPos(__Global.SB_SAML_REQ_P, Buf, 0);
					if (pos >= 0)
					{
						dataType = TSBSAMLDataType.sdtRequest;
					}
				}
			}
			return dataType;
		}
		
		public override string GetName()
		{
			string result = "POST";
			return result;
		}
		
		/// <summary>
		/// Both Save wrappers run Save with the matching parameter name, so their output format
		/// depends on Mode.
		/// </summary>
		public override string SaveRequest(TElXMLDOMDocument Doc)
		{
			string result = Save(Doc, "SAMLRequest");
			return result;
		}
		
		public override string SaveResponse(TElXMLDOMDocument Doc)
		{
			string result = Save(Doc, "SAMLResponse");
			return result;
		}

		public override string LoadRequest(string Request)
		{
			string result = Load(Request, "SAMLRequest");
			return result;
		}
		
		public override string LoadResponse(string Response)
		{
			string result = Load(Response, "SAMLResponse");
			return result;
		}

		/// <summary>
		/// Holds the URL value. To be used by the SP client.
		/// </summary>
		public string URL
		{
			get
			{
				return FURL;
			}
			set
			{
				FURL = value;
			}
		}
		
		/// <summary>
		/// Holds the RelayState value.
		/// </summary>
		public string RelayState
		{
			get
			{
				return FRelayState;
			}
			set
			{
				SetRelayState(value);
			}
		}

		/// <summary>
		/// The template of the HTML form used by this component when sending requests or responses.
		/// </summary>
		public string FormTemplate
		{
			get
			{
				return FFormTemplate;
			}
			set
			{
				FFormTemplate = value;
			}
		}
		
		/// <summary>
		/// Holds the SAMLResponse or SAMLRequest value in external format. To be used by the SP client.
		/// </summary>
		public string Body
		{
			get
			{
				return FBody;
			}
			set
			{
				FBody = value;
			}
		}

		/// <summary>
		/// Specifies whether the binding works in client or in server mode.
		/// </summary>
		public TSBSAMLPOSTBindingMode Mode
		{
			get
			{
				return FMode;
			}
			set
			{
				FMode = value;
			}
		}
		
		/// <summary>
		/// Handlers are combined, so more than one can be attached.
		/// </summary>
		public event TSBSAMLPOSTBindingParseForm OnParseForm
		{
			add 
			{
				FOnParseForm = Delegate.Combine(FOnParseForm, value) as TSBSAMLPOSTBindingParseForm;
			}
			remove
			{
				FOnParseForm = Delegate.Remove(FOnParseForm, value) as TSBSAMLPOSTBindingParseForm;
			}
		}
	}
}
