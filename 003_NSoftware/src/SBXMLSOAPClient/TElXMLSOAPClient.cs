/*
 * Builds a SOAP request envelope from an operation name, a namespace and a tree of parameters,
 * posts it through an HTTP client that the caller assigns, and parses the reply into a DOM
 * document, a SOAP message, response parameters or faults. GenerateMessage or one of the
 * LoadMessage overloads creates the request. SendMessage and SendMessageWithAttachments generate
 * the request only if none exists, discard the previous response, post, and then call
 * ProcessReply. ProcessReply moves FResponseType through Stream, XMLDocument and SOAPMessage and
 * stops as soon as it reaches ExpectedResponseType. The component frees the objects it creates,
 * but it only references the HTTP client.
 */
using System;
using System.IO;

using SBUtils;
using SBLists;
using SBStreams;
using SBTypes;
using SBBaseClasses;
using SBXMLDefs;
using SBXMLCore;
using SBXMLSOAPCore;
using SBXMLSOAP;
using SBHTTPSClient;
using SBHTTPSCommon;
using SBXMLSec;

namespace SBXMLSOAPClient
{
	/// <summary>
	/// A stateful component that holds one request and one response at a time. Each send replaces
	/// the previous response, and the request persists until it is cleared, regenerated or
	/// reloaded.
	/// </summary>
	[PopulateAsyncMethods(true)]
	public class TElXMLSOAPClient : TSBControlBase
	{
		/// <summary>
		/// Sets defaults: SOAP version 1, utf-8 encoding, expected response type SOAPMessage and
		/// empty parameter trees. The HTTP client stays null and must be assigned before any send.
		/// </summary>
		public TElXMLSOAPClient(TSBComponentBase AOwner)
		{
			FXMLDocument = null;
			FSOAPMessage = null;
			FSOAPVersion = 1;
			FSOAPPrefix = SBXMLDefs.__Global.EmptyXMLString;
			FMessageNSMap = new TElXMLNamespaceMap(true, true);
			FOperationName = SBXMLDefs.__Global.EmptyXMLString;
			FOperationNamespaceURI = SBXMLDefs.__Global.EmptyXMLString;
			FOperationResponseName = SBXMLDefs.__Global.EmptyXMLString;
			FOperationResponseNamespaceURI = SBXMLDefs.__Global.EmptyXMLString;
			FOperationResponseXMLElement = null;
			FEncoding = "utf-8";
			FMimeType = "";
			FSOAPAction = "";
			// Separates an action that was explicitly assigned, even as an empty string, from one
			// never assigned. When the flag is set, the action is emitted even if it is empty.
			FSOAPActionIsSet = false;
			FRootParameter = new TElXMLSOAPCompoundParameter();
			FResponseRootParameter = new TElXMLSOAPCompoundParameter();
			FHTTPStatusCode = 0;
			FExpectedResponseType = TSBXMLSOAPResponseType.SOAPMessage;
			FResponseType = TSBXMLSOAPResponseType.None;
			FResponseStream = null;
			FResponseXMLDocument = null;
			FResponseSOAPMessage = null;
			FFaults = new SBLists.ArrayList();
			FURL = "";
		}

		public TElXMLSOAPClient() : this(null)
		{
		}

		/// <summary>
		/// The request document and the message built over it. Both are null until GenerateMessage
		/// or LoadMessage runs, and a send regenerates them only while either one is null.
		/// </summary>
		protected TElXMLDOMDocument FXMLDocument;
		protected TElXMLSOAPMessage FSOAPMessage;
		/// <summary>
		/// Value 1 selects text/xml with a SOAPAction header. Any other value selects
		/// application/soap+xml with the action carried as a content-type parameter.
		/// </summary>
		protected short FSOAPVersion;
		protected string FSOAPPrefix;
		/// <summary>
		/// Each prefix/URI pair in this map is declared as an xmlns attribute on the envelope by
		/// GenerateMessage.
		/// </summary>
		protected TElXMLNamespaceMap FMessageNSMap;
		protected string FOperationName;
		protected string FOperationNamespaceURI;
		/// <summary>
		/// When these response names are empty, ProcessReply falls back to names derived from the
		/// operation name and namespace.
		/// </summary>
		protected string FOperationResponseName;
		protected string FOperationResponseNamespaceURI;
		/// <summary>
		/// Points into the response document, so ClearResponse drops it before freeing that
		/// document.
		/// </summary>
		protected TElXMLDOMElement FOperationResponseXMLElement;
		protected string FEncoding;
		protected string FMimeType;
		protected string FSOAPAction;
		protected bool FSOAPActionIsSet;
		protected TElXMLSOAPCompoundParameter FRootParameter;
		protected TElXMLSOAPCompoundParameter FResponseRootParameter;
		protected int FHTTPStatusCode;
		/// <summary>
		/// The stage at which ProcessReply stops parsing. Stream keeps only the raw body, and
		/// XMLDocument skips SOAP parsing.
		/// </summary>
		protected TSBXMLSOAPResponseType FExpectedResponseType;
		protected TSBXMLSOAPResponseType FResponseType;
		/// <summary>
		/// Receives the raw reply body because it is assigned as the HTTP client's OutputStream
		/// during a send.
		/// </summary>
		protected MemoryStream FResponseStream;
		protected TElXMLDOMDocument FResponseXMLDocument;
		protected TElXMLSOAPMessage FResponseSOAPMessage;
		/// <summary>
		/// Owns TElXMLSOAPFault objects, which are filled only for 5xx replies and freed by
		/// ClearFaults.
		/// </summary>
		protected SBLists.ArrayList FFaults;
		/// <summary>
		/// Never freed here, because the component does not create the client.
		/// </summary>
		protected TElHTTPSClient FHTTPClient;
		protected string FURL;

		/// <summary>
		/// When either handler is assigned, CreateFormatter builds a formatter that forwards to
		/// both.
		/// </summary>
		protected TSBXMLFormatElementEvent FOnFormatElement = null;
		protected TSBXMLFormatTextEvent FOnFormatText = null;

		/// <summary>
		/// Clear runs first because it still calls Clear on the namespace map and the root
		/// parameter, so those objects must be freed only afterwards.
		/// </summary>
		public override void Destroy()
		{
			Clear();
			
			object temp = FMessageNSMap;
			SBUtils.__Global.FreeAndNil(ref temp);
			FMessageNSMap = null;
			temp = FRootParameter;
			SBUtils.__Global.FreeAndNil(ref temp);
			FRootParameter = null;
			temp = FResponseRootParameter;
			SBUtils.__Global.FreeAndNil(ref temp);
			FResponseRootParameter = null;
			temp = FFaults;
			SBUtils.__Global.FreeAndNil(ref temp);
			FFaults = null;
			FHTTPClient = null;
			SBUtils.__Global.ReleaseString(ref FSOAPPrefix);
			SBUtils.__Global.ReleaseString(ref FOperationName);
			SBUtils.__Global.ReleaseString(ref FOperationNamespaceURI);
			SBUtils.__Global.ReleaseString(ref FOperationResponseName);
			SBUtils.__Global.ReleaseString(ref FOperationResponseNamespaceURI);
			FOperationResponseXMLElement = null;
			SBUtils.__Global.ReleaseString(ref FEncoding);
			SBUtils.__Global.ReleaseString(ref FMimeType);
			SBUtils.__Global.ReleaseString(ref FSOAPAction);
			SBUtils.__Global.ReleaseString(ref FURL);
			
			base.Destroy();
		}

		/// <summary>
		/// Resets the request, the response and the settings to the constructor defaults.
		/// ExpectedResponseType, the HTTP client and the format event handlers keep their current
		/// values.
		/// </summary>
		public void Clear()
		{
			{
				ClearMessage();
				ClearResponse();
			}
			FRootParameter.Clear();
			FOperationName = SBXMLDefs.__Global.EmptyXMLString;
			FOperationNamespaceURI = SBXMLDefs.__Global.EmptyXMLString;
			FOperationResponseName = SBXMLDefs.__Global.EmptyXMLString;
			FOperationResponseNamespaceURI = SBXMLDefs.__Global.EmptyXMLString;
			FEncoding = "utf-8";
			FMimeType = "";
			FSOAPAction = "";
			FSOAPActionIsSet = false;
			FMessageNSMap.Clear();
			FSOAPVersion = 1;
			FSOAPPrefix = SBXMLDefs.__Global.EmptyXMLString;
			FURL = "";
		}

		protected void SetHTTPClient(TElHTTPSClient Value)
		{
			if (FHTTPClient != Value)
			{
				FHTTPClient = Value;
			}
		}

		/// <summary>
		/// Marks the action as explicitly set even for an empty string, so the header or action
		/// parameter is still sent. Clear resets the mark.
		/// </summary>
		protected void SetSOAPAction(string Value)
		{
			FSOAPAction = Value;
			FSOAPActionIsSet = true;
		}

		/// <summary>
		/// Frees the faults, raw stream, response document and response message, then resets the
		/// status code to 0 and the response type to None.
		/// </summary>
		public void ClearResponse()
		{
			{
				ClearFaults();
			}
			FOperationResponseXMLElement = null;
			
			object temp = FResponseStream;
			SBUtils.__Global.FreeAndNil(ref temp);
			FResponseStream = null;
			temp = FResponseXMLDocument;
			SBUtils.__Global.FreeAndNil(ref temp);
			FResponseXMLDocument = null;
			temp = FResponseSOAPMessage;
			SBUtils.__Global.FreeAndNil(ref temp);
			FResponseSOAPMessage = null;
			FResponseRootParameter.Clear();
			FResponseType = TSBXMLSOAPResponseType.None;
			FHTTPStatusCode = 0;
			
			// The client's OutputStream pointed at the stream that was just freed, so it is
			// detached before any later request can write into it.
			if (FHTTPClient != null)
			{
				FHTTPClient.OutputStream = null;
			}
		}

		/// <summary>
		/// Frees each fault and then empties the list. With an empty list, stop is -1 and the loop
		/// body is skipped.
		/// </summary>
		protected void ClearFaults()
		{
			int i = 0;
			{
				int stop = FFaults.Count - 1;
				if (i <= stop)
				{
					do
					{
						(FFaults[i] as TElXMLSOAPFault).Free();
						FFaults[i] = null;
						i++;
					} while (i != stop + 1);
				}
			}
			FFaults.Clear();
		}

		protected void ClearMessage()
		{
			object temp = FSOAPMessage;
			SBUtils.__Global.FreeAndNil(ref temp);
			FSOAPMessage = null;
			temp = FXMLDocument;
			SBUtils.__Global.FreeAndNil(ref temp);
			FXMLDocument = null;
		}

		/// <summary>
		/// Builds a new request. The envelope comes first, then the extra namespace declarations
		/// and a Body with the SOAP encodingStyle attribute, then one operation element named
		/// OperationName in OperationNamespaceURI, whose children are written from the root
		/// parameters. Settings changed after this call do not reach the request until it is
		/// regenerated.
		/// </summary>
		public void GenerateMessage()
		{
			{
				ClearMessage();
			}
			FXMLDocument = new TElXMLDOMDocument();
			FSOAPMessage = new TElXMLSOAPMessage(null);
			

			// A null or empty prefix uses the overload without a prefix, so TElXMLSOAPMessage
			// chooses the envelope prefix.
			if ((FSOAPPrefix != null ? FSOAPPrefix.Length : 0) > 0)
			{
				FSOAPMessage.CreateEnvelope(FXMLDocument, FSOAPVersion, FSOAPPrefix);
			}
			else
			{
				FSOAPMessage.CreateEnvelope(FXMLDocument, FSOAPVersion);
			}
			{
				int stop = FMessageNSMap.Count - 1;
				int i = 0;
				if (i <= stop)
				{
					do
					{
						// The map item is the prefix and get_URI gives its URI. For example,
						// prefix "ns1" with URI "urn:a" yields the attribute xmlns:ns1="urn:a".
						FSOAPMessage.Envelope.XMLElement.SetAttributeNS("", "xmlns:" + FMessageNSMap[i], FMessageNSMap.get_URI(i));
						i++;
					} while (i != stop + 1);
				}
			}
			// The formatter is null when no format event is assigned, and the null is passed on to
			// AppendElement and SaveItemsToXML.
			TElXMLCustomFormatter formatter = CreateFormatter();
			try
			{
				FSOAPMessage.Envelope.CreateBody();
				FSOAPMessage.Envelope.Body.XMLElement.SetAttributeNS(FSOAPMessage.Envelope.XMLElement.NamespaceURI, "encodingStyle", "http://schemas.xmlsoap.org/soap/encoding/");
				
				TElXMLDOMElement ActualParent = FXMLDocument.CreateElementNS(FOperationNamespaceURI, FOperationName);
				TElXMLCustomFormatter.AppendElement(formatter, FSOAPMessage.Envelope.Body.XMLElement, ActualParent);
				// Refreshes the Body's entry list so that it includes the operation element just
				// appended.
				FSOAPMessage.Envelope.Body.ReloadEntries();
				FRootParameter.SaveItemsToXML(ActualParent, FXMLDocument, formatter);
			}
			finally
			{
				
				object temp = formatter;
				SBUtils.__Global.FreeAndNil(ref temp);
				formatter = null;
			}
		}

		/// <summary>
		/// Returns a new TElXMLFormatter only when at least one format event is assigned, and null
		/// otherwise. The caller owns the result and frees it.
		/// </summary>
		protected TElXMLCustomFormatter CreateFormatter()
		{
			TElXMLCustomFormatter result = default(TElXMLCustomFormatter);
			if ((FOnFormatText != null || FOnFormatElement != null))
			{
				result = new TElXMLFormatter();
				((TElXMLFormatter)result).OnFormatElement = FOnFormatElement;
				((TElXMLFormatter)result).OnFormatText = FOnFormatText;
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Copies each top-level node of ADocument into a new internal document, cloning with the
		/// deep flag set. The caller keeps ownership of ADocument.
		/// </summary>
		public void LoadMessage(TElXMLDOMDocument ADocument)
		{
			{
				ClearMessage();
			}
			FXMLDocument = new TElXMLDOMDocument();
			FSOAPMessage = new TElXMLSOAPMessage(null);
			TElXMLDOMNode child = ADocument.FirstChild;
			while (child!= null)
			{
				FXMLDocument.AppendChild(child.CloneNode(true, FXMLDocument));
				child = child.NextSibling;
			}
			FSOAPMessage.LoadFromXML(FXMLDocument);
		}

		/// <summary>
		/// The previous request is freed before parsing, so a parse error leaves no earlier message
		/// to fall back on.
		/// </summary>
		public void LoadMessage(Stream AStream)
		{
			{
				ClearMessage();
			}
			FXMLDocument = new TElXMLDOMDocument();
			FSOAPMessage = new TElXMLSOAPMessage(null);
			FXMLDocument.LoadFromStream(AStream);
			FSOAPMessage.LoadFromXML(FXMLDocument);
		}

		/// <summary>
		/// Works like the stream overload, but reads from the named file.
		/// </summary>
		public void LoadMessage(string AFileName)
		{
			{
				ClearMessage();
			}
			FXMLDocument = new TElXMLDOMDocument();
			FSOAPMessage = new TElXMLSOAPMessage(null);
			FXMLDocument.LoadFromFile(AFileName);
			FSOAPMessage.LoadFromXML(FXMLDocument);
		}

		/// <summary>
		/// Sends the request as a single-part POST and then parses the reply according to
		/// ExpectedResponseType.
		/// </summary>
		public void SendMessage()
		{
			if ((FXMLDocument == null || FSOAPMessage == null))
			{
				GenerateMessage();
			}
			// Runs before the client check, so the previous response is discarded even when the
			// call then throws for a missing client.
			ClearResponse();
			if (FHTTPClient == null)
			{
				throw new EElXMLSOAPError(0xB2302, "HTTPClient is missing");
			}
			MemoryStream outputStream = new MemoryStream();
			string contentType = default(string);
			try
			{
				FXMLDocument.SaveToStream(outputStream, 0, FEncoding);
				// Rewinds the serialized request so that Post reads it from the start.
				outputStream.Position = 0L;
				FResponseStream = new MemoryStream();
				try
				{
					FHTTPClient.OutputStream = FResponseStream;
					if (FSOAPVersion == 1)
					{
						// For example, with an empty MimeType and Encoding "utf-8", the content
						// type becomes "text/xml; charset=utf-8".
						contentType = (FMimeType != null && FMimeType.Length > 0) ? FMimeType : "text/xml";
						if ((FEncoding != null ? FEncoding.Length : 0) > 0)
						{
							contentType = contentType + "; charset=" + FEncoding;
						}
						FHTTPClient.RequestParameters.ContentType = contentType;
						if ((FSOAPActionIsSet || (FSOAPAction != null ? FSOAPAction.Length : 0) > 0))
						{
							TElHTTPUtils.SetHeaderByName(FHTTPClient.RequestParameters.CustomHeaders, "SOAPAction", FSOAPAction);
						}
					}
					else
					{
						// For example, with Encoding "utf-8" and SOAPAction "urn:Op", the content
						// type becomes "application/soap+xml; charset=utf-8; action="urn:Op"".
						contentType = (FMimeType != null && FMimeType.Length > 0) ? FMimeType : "application/soap+xml";
						if ((FEncoding != null ? FEncoding.Length : 0) > 0)
						{
							contentType = contentType + "; charset=" + FEncoding;
						}
						if ((FSOAPActionIsSet || (FSOAPAction != null ? FSOAPAction.Length : 0) > 0))
						{
							contentType = contentType + "; action=\"" + FSOAPAction + "\"";
						}
						FHTTPClient.RequestParameters.ContentType = contentType;
					}
					// The status code is stored for ProcessReply, which checks its range.
					FHTTPStatusCode = FHTTPClient.Post(FURL, outputStream, false);
				}
				catch (Exception)
				{
					
					// On any failure the half-filled response stream is freed before rethrowing,
					// so ResponseStream is null afterwards.
					object temp = FResponseStream;
					SBUtils.__Global.FreeAndNil(ref temp);
					FResponseStream = null;
					throw;
				}
			}
			finally
			{
				
				object temp = outputStream;
				SBUtils.__Global.FreeAndNil(ref temp);
				outputStream = null;
				SBUtils.__Global.ReleaseString(ref contentType);
			}
			// Runs after the finally block, so the request stream is already freed while the reply
			// is parsed.
			ProcessReply();
		}

		public void SendSOAPMessage()
		{
			SendMessage();
		}

		/// <summary>
		/// Wraps a single content stream in a temporary part list, which is freed after sending.
		/// CloseStream is passed through to that part.
		/// </summary>
		public void SendMessageWithAttachment(string PrimaryMessageID, string ContentID, string ContentType, Stream ContentStream, bool CloseStream)
		{
			TElHTTPMultipartWriterList Parts = new TElHTTPMultipartWriterList();
			try
			{
				Parts.AddContentStream(ContentID, ContentType, ContentStream, CloseStream);
				SendMessageWithAttachments(PrimaryMessageID, "", "", Parts);
			}
			finally
			{
				
				object temp = Parts;
				SBUtils.__Global.FreeAndNil(ref temp);
				Parts = null;
			}
		}

		/// <summary>
		/// Sends with an empty start info and an empty related type, so the body part's type falls
		/// back to the bare MIME type.
		/// </summary>
		public void SendMessageWithAttachments(string PrimaryMessageID, TElHTTPMultipartWriterList PartsList)
		{
			SendMessageWithAttachments(PrimaryMessageID, "", "", PartsList);
		}

		/// <summary>
		/// Sends a multipart/related POST whose first part is the serialized SOAP request, followed
		/// by the caller's parts.
		/// </summary>
		public void SendMessageWithAttachments(string PrimaryMessageID, string RelatedStartInfo, string RelatedType, TElHTTPMultipartWriterList PartsList)
		{
			if ((FXMLDocument == null || FSOAPMessage == null))
			{
				GenerateMessage();
			}
			ClearResponse();
			if (FHTTPClient == null)
			{
				throw new EElXMLSOAPError(0xB2302, "HTTPClient is missing");
			}
			if (PartsList == null)
			{
				throw new EElXMLSOAPError(0xB2303, "Invalid PartsList parameter");
			}
			string ContentType = "";
			// When RelatedType is empty, it becomes the bare MIME type without charset or action.
			// For example, with version 1 and no MimeType, the related type is "text/xml" while
			// the part's type is "text/xml; charset=utf-8".
			string BodyPartContentType = RelatedType;
			MemoryStream BodyStream = new MemoryStream();
			try
			{
				TElHTTPMultipartWriterPart BodyPart = default(TElHTTPMultipartWriterPart);
				FXMLDocument.SaveToStream(BodyStream, 0, FEncoding);
				BodyStream.Position = 0L;
				FResponseStream = new MemoryStream();
				try
				{
					FHTTPClient.OutputStream = FResponseStream;
					if (FSOAPVersion == 1)
					{
						ContentType = (FMimeType != null && FMimeType.Length > 0) ? FMimeType : "text/xml";
						if ((BodyPartContentType == null || BodyPartContentType.Length == 0))
						{
							BodyPartContentType = ContentType;
						}
						if ((FEncoding != null ? FEncoding.Length : 0) > 0)
						{
							ContentType = ContentType + "; charset=" + FEncoding;
						}
						if ((FSOAPActionIsSet || (FSOAPAction != null ? FSOAPAction.Length : 0) > 0))
						{
							TElHTTPUtils.SetHeaderByName(FHTTPClient.RequestParameters.CustomHeaders, "SOAPAction", FSOAPAction);
						}
					}
					else
					{
						ContentType = (FMimeType != null && FMimeType.Length > 0) ? FMimeType : "application/soap+xml";
						if ((BodyPartContentType == null || BodyPartContentType.Length == 0))
						{
							BodyPartContentType = ContentType;
						}
						if ((FEncoding != null ? FEncoding.Length : 0) > 0)
						{
							ContentType = ContentType + "; charset=" + FEncoding;
						}
						if ((FSOAPActionIsSet || (FSOAPAction != null ? FSOAPAction.Length : 0) > 0))
						{
							ContentType = ContentType + "; action=\"" + FSOAPAction + "\"";
						}
					}
					BodyPart = new TElHTTPMultipartWriterPart();
					// Inserting at index 0 makes the SOAP body the first part. The finally block
					// below deletes it, so the caller's list ends with its original contents.
					PartsList.Insert(0, BodyPart);
					BodyPart.ContentID = PrimaryMessageID;
					BodyPart.ContentType = ContentType;
					BodyPart.ContentTransferEncoding = "8bit";
					BodyPart.Stream = BodyStream;
					// BodyStream is freed in this method's own finally block, so the part must not
					// close it.
					BodyPart.CloseStream = false;
					try
					{
						FHTTPStatusCode = FHTTPClient.PostMultipart(FURL, TSBHTTPMultipartMode.hmpRelated, PrimaryMessageID, RelatedStartInfo, BodyPartContentType, PartsList);
					}
					finally
					{
						PartsList.Delete(0);
					}
				}
				catch (Exception)
				{
					
					object temp = FResponseStream;
					SBUtils.__Global.FreeAndNil(ref temp);
					FResponseStream = null;
					throw;
				}
			}
			finally
			{
				
				object temp = BodyStream;
				SBUtils.__Global.FreeAndNil(ref temp);
				BodyStream = null;
				SBUtils.__Global.ReleaseString(ref ContentType);
				SBUtils.__Global.ReleaseString(ref BodyPartContentType);
			}
			ProcessReply();
		}

		/// <summary>
		/// Lets a caller feed in a reply obtained elsewhere. A non-null stream is copied into a new
		/// ResponseStream that replaces the old one, while a null stream keeps the current one.
		/// Parsing past the Stream stage reads HTTPClient.IsResponseMultipart, so a client must be
		/// assigned.
		/// </summary>
		public void ProcessReply(int AHTTPStatusCode, Stream AResponseStream)
		{
			FHTTPStatusCode = AHTTPStatusCode;
			if (AResponseStream != null)
			{
				object temp = FResponseStream;
				SBUtils.__Global.FreeAndNil(ref temp);
				FResponseStream = null;
				FResponseStream = new MemoryStream();
				SBStreams.__Global.CopyStream(AResponseStream, FResponseStream, 0L, AResponseStream.Length, true);
			}
			ProcessReply();
		}

		/// <summary>
		/// Advances FResponseType one stage at a time and returns as soon as it equals
		/// ExpectedResponseType. Each stage's object stays available through its property.
		/// </summary>
		protected void ProcessReply()
		{
			FResponseType = TSBXMLSOAPResponseType.Stream;
			// Accepts 2xx and 5xx status codes. For example, 404 throws with the code attached
			// while the response type stays Stream, and 500 goes on to fault parsing.
			if (!((FHTTPStatusCode >= 200 && FHTTPStatusCode <= 299) || (FHTTPStatusCode >= 500 && FHTTPStatusCode <= 599)))
			{
				throw new EElXMLSOAPError(0xB2301, FHTTPStatusCode, String.Format("Unexpected HTTP status code: {0}", FHTTPStatusCode));
			}
			if (FResponseType == FExpectedResponseType)
			{
				return;
			}
			TElXMLSOAPFault Fault = default(TElXMLSOAPFault);
			TElXMLDOMElement E = default(TElXMLDOMElement);
			int i;
			// For a multipart reply, the client extracts the processed message into a temporary
			// stream, which is freed in the finally block. Otherwise FResponseStream is parsed
			// directly.
			bool deleteStream = FHTTPClient.IsResponseMultipart;
			Stream MessageStream = default(Stream);
			if (deleteStream)
			{
				MessageStream = new MemoryStream();
				FHTTPClient.GetProcessedOutput(MessageStream);
			}
			else
			{
				MessageStream = FResponseStream;
			}
			try
			{
				FResponseXMLDocument = new TElXMLDOMDocument();
				try
				{
					// Rewinds because the stream was just written, which leaves its position at
					// the end.
					MessageStream.Position = 0L;
					FResponseXMLDocument.LoadFromStream(MessageStream);
				}
				catch (Exception)
				{
					
					// On a parse error, ResponseXMLDocument becomes null and ResponseType stays
					// Stream.
					object temp = FResponseXMLDocument;
					SBUtils.__Global.FreeAndNil(ref temp);
					FResponseXMLDocument = null;
					throw;
				}
				FResponseType = TSBXMLSOAPResponseType.XMLDocument;
				if (FResponseType == FExpectedResponseType)
				{
					return;
				}
				FResponseSOAPMessage = new TElXMLSOAPMessage(null);
				try
				{
					FResponseSOAPMessage.LoadFromXML(FResponseXMLDocument);
				}
				catch (Exception)
				{
					
					object temp = FResponseSOAPMessage;
					SBUtils.__Global.FreeAndNil(ref temp);
					FResponseSOAPMessage = null;
					throw;
				}
				FResponseType = TSBXMLSOAPResponseType.SOAPMessage;
				// For 5xx replies, each Body entry is loaded as a fault, and
				// OperationResponseXMLElement stays null.
				if (FHTTPStatusCode >= 500)
				{
					{
						int stop = FResponseSOAPMessage.Envelope.Body.EntryCount - 1;
						i = 0;
						if (i <= stop)
						{
							do
							{
								E = FResponseSOAPMessage.Envelope.Body[i].XMLElement;
								// The fault is created with the reply's SOAP version and envelope
								// namespace.
								Fault = new TElXMLSOAPFault(FResponseSOAPMessage.SOAPVersion, FResponseSOAPMessage.Envelope.NamespaceURI);
								try
								{
									Fault.LoadFromXML(E);
									FFaults.Add(Fault);
								}
								catch (Exception E1)
								{
								
									// An entry that fails to load is freed and skipped, unless
									// DefaultExceptionHandler returns true, in which case the
									// error is rethrown.
									if (SBBaseClasses.__Global.DefaultExceptionHandler(E1, InternalObjectID))
									{
										throw;
									}
									
									object temp = Fault;
									SBUtils.__Global.FreeAndNil(ref temp);
									Fault = null;
								}
								i++;
							} while (i != stop + 1);
						}
					}
				}
				else
				{
					{
						int stop = FResponseSOAPMessage.Envelope.Body.EntryCount - 1;
						i = 0;
						if (i <= stop)
						{
							do
							{
								E = FResponseSOAPMessage.Envelope.Body[i].XMLElement;
								// Matches when the namespace equals OperationResponseNamespaceURI,
								// or that URI is empty and the namespace equals
								// OperationNamespaceURI, and the local name equals
								// OperationResponseName or, when that name is empty, OperationName
								// plus "Response" or "Return". For example, OperationName
								// "GetPrice" matches "GetPriceResponse". Because the loop does not
								// stop, the last match wins.
								if ((E.NamespaceURI == FOperationResponseNamespaceURI || ((FOperationResponseNamespaceURI != null ? FOperationResponseNamespaceURI.Length : 0) == 0 && E.NamespaceURI == FOperationNamespaceURI)) && (E.LocalName == FOperationResponseName || ((FOperationResponseName != null ? FOperationResponseName.Length : 0) == 0 && (E.LocalName == FOperationName + "Response" || E.LocalName == FOperationName + "Return"))))
								{
									FOperationResponseXMLElement = E;
								}
								i++;
							} while (i != stop + 1);
						}
					}
					if ((FOperationResponseXMLElement == null && FResponseSOAPMessage.Envelope.Body.EntryCount > 0))
					{
						// Without a match, the first Body entry is used as the operation response.
						FOperationResponseXMLElement = FResponseSOAPMessage.Envelope.Body[0].XMLElement;
					}
					if (FOperationResponseXMLElement != null)
					{
						// The response parameters are read from this element.
						FResponseRootParameter.LoadItemsFromXML(FOperationResponseXMLElement);
					}
				}
			}
			finally
			{
				if (deleteStream)
				{
					
					object temp = MessageStream;
					SBUtils.__Global.FreeAndNil(ref temp);
					MessageStream = null;
				}
			}
		}

		public int AddParameter(TElXMLSOAPCustomParameter Param)
		{
			int result = FRootParameter.Add(Param);
			return result;
		}

		public int AddStringParameter(string ParamName, string Value)
		{
			// Uses OperationNamespaceURI as it stands at call time, so that property should be set
			// before parameters are added. NEL normalization is on.
			int result = AddStringParameter(ParamName, OperationNamespaceURI, Value, true);
			return result;
		}

		public int AddStringParameter(string ParamName, string ParamNamespaceURI, string Value)
		{
			// Always passes true for NEL normalization.
			int result = FRootParameter.AddString(ParamName, ParamNamespaceURI, Value, true);
			return result;
		}

		public int AddStringParameter(string ParamName, string ParamNamespaceURI, string Value, bool NormalizeNEL)
		{
			int result = FRootParameter.AddString(ParamName, ParamNamespaceURI, Value, NormalizeNEL);
			return result;
		}

		public int AddBooleanParameter(string ParamName, bool Value)
		{
			int result = AddBooleanParameter(ParamName, OperationNamespaceURI, Value);
			return result;
		}

		public int AddBooleanParameter(string ParamName, string ParamNamespaceURI, bool Value)
		{
			int result = FRootParameter.AddBoolean(ParamName, ParamNamespaceURI, Value);
			return result;
		}

		public int AddIntegerParameter(string ParamName, int Value)
		{
			int result = AddIntegerParameter(ParamName, OperationNamespaceURI, Value);
			return result;
		}

		public int AddIntegerParameter(string ParamName, string ParamNamespaceURI, int Value)
		{
			int result = FRootParameter.AddInteger(ParamName, ParamNamespaceURI, Value);
			return result;
		}

		public int AddInt64Parameter(string ParamName, long Value)
		{
			int result = AddInt64Parameter(ParamName, OperationNamespaceURI, Value);
			return result;
		}

		public int AddInt64Parameter(string ParamName, string ParamNamespaceURI, long Value)
		{
			int result = FRootParameter.AddInt64(ParamName, ParamNamespaceURI, Value);
			return result;
		}

		public int AddDoubleParameter(string ParamName, double Value)
		{
			int result = AddDoubleParameter(ParamName, OperationNamespaceURI, Value);
			return result;
		}

		public int AddDoubleParameter(string ParamName, string ParamNamespaceURI, double Value)
		{
			int result = FRootParameter.AddDouble(ParamName, ParamNamespaceURI, Value);
			return result;
		}

		public int AddDateTimeParameter(string ParamName, DateTime Value)
		{
			int result = AddDateTimeParameter(ParamName, OperationNamespaceURI, Value);
			return result;
		}

		public int AddDateTimeParameter(string ParamName, string ParamNamespaceURI, DateTime Value)
		{
			int result = FRootParameter.AddDateTime(ParamName, ParamNamespaceURI, Value);
			return result;
		}

		public int AddBase64BinaryParameter(string ParamName, byte[] Value)
		{
			int result = AddBase64BinaryParameter(ParamName, OperationNamespaceURI, Value);
			return result;
		}

		public int AddBase64BinaryParameter(string ParamName, string ParamNamespaceURI, byte[] Value)
		{
			int result = FRootParameter.AddBase64Binary(ParamName, ParamNamespaceURI, Value);
			return result;
		}

		public int AddCompoundParameter(string ParamName)
		{
			int result = AddCompoundParameter(ParamName, OperationNamespaceURI);
			return result;
		}

		public int AddCompoundParameter(string ParamName, string ParamNamespaceURI)
		{
			int result = FRootParameter.AddCompound(ParamName, ParamNamespaceURI);
			return result;
		}

		protected int GetParameterCount()
		{
			int result = FRootParameter.Count;
			return result;
		}

		protected TElXMLSOAPCustomParameter GetParameter(int Index)
		{
			TElXMLSOAPCustomParameter result = FRootParameter[Index];
			return result;
		}

		public void DeleteParameter(int Index)
		{
			FRootParameter.Delete(Index);
		}

		protected string GetParameterName(int Index)
		{
			string result = FRootParameter[Index].ParameterName;
			return result;
		}

		protected string GetParameterValue(int Index)
		{
			TElXMLSOAPCustomParameter param = FRootParameter[Index];
			// Parameters that are not TElXMLSOAPBaseParameter, such as compound ones, yield an
			// empty string.
			string result = (param is TElXMLSOAPBaseParameter) ? ((TElXMLSOAPBaseParameter)param).StringValue : SBXMLDefs.__Global.EmptyXMLString;
			return result;
		}

		protected int GetResponseParameterCount()
		{
			int result = FResponseRootParameter.Count;
			return result;
		}

		protected TElXMLSOAPCustomParameter GetResponseParameter(int Index)
		{
			TElXMLSOAPCustomParameter result = FResponseRootParameter[Index];
			return result;
		}

		protected string GetResponseParameterName(int Index)
		{
			string result = FResponseRootParameter[Index].ParameterName;
			return result;
		}

		protected string GetResponseParameterValue(int Index)
		{
			TElXMLSOAPCustomParameter param = FResponseRootParameter[Index];
			string result = (param is TElXMLSOAPBaseParameter) ? ((TElXMLSOAPBaseParameter)param).StringValue : SBXMLDefs.__Global.EmptyXMLString;
			return result;
		}

		protected int GetFaultCount()
		{
			int result = FFaults.Count;
			return result;
		}

		protected TElXMLSOAPFault GetFault(int Index)
		{
			TElXMLSOAPFault result = default(TElXMLSOAPFault);
			// Indexes outside 0 to FaultCount-1 throw, with the index included in the error.
			if ((Index >= 0 && Index < FFaults.Count))
			{
				result = FFaults[Index] as TElXMLSOAPFault;
			}
			else
			{
				throw new EElXMLSOAPError(0xB1003, "Index out of bounds ({0}).", Index);
			}
			return result;
		}

		protected string GetFaultActor()
		{
			// This getter and the two below report only the first fault, and give an empty string
			// when there are no faults.
			string result = (FFaults.Count > 0) ? (FFaults[0] as TElXMLSOAPFault).FaultActor : SBXMLDefs.__Global.EmptyXMLString;
			return result;
		}

		protected string GetFaultCode()
		{
			string result = (FFaults.Count > 0) ? (FFaults[0] as TElXMLSOAPFault).FaultCode : SBXMLDefs.__Global.EmptyXMLString;
			return result;
		}

		protected string GetFaultString()
		{
			string result = (FFaults.Count > 0) ? (FFaults[0] as TElXMLSOAPFault).FaultString : SBXMLDefs.__Global.EmptyXMLString;
			return result;
		}

		public TElXMLDOMDocument XMLDocument
		{
			// Null until GenerateMessage or LoadMessage runs.
			get { return FXMLDocument; }
		}

		public TElXMLSOAPMessage SOAPMessage
		{
			get { return FSOAPMessage; }
		}

		/// <summary>
		/// Takes effect at the next GenerateMessage, and also selects the content-type scheme at
		/// send time.
		/// </summary>
		public short SOAPVersion
		{
			get { return FSOAPVersion; }
			set { FSOAPVersion = value; }
		}

		public string SOAPPrefix
		{
			get { return FSOAPPrefix; }
			set { FSOAPPrefix = value; }
		}

		public TElXMLNamespaceMap MessageNamespaces
		{
			get { return FMessageNSMap; }
		}

		public string OperationName
		{
			get { return FOperationName; }
			set { FOperationName = value; }
		}

		public string OperationNamespaceURI
		{
			get { return FOperationNamespaceURI; }
			set { FOperationNamespaceURI = value; }
		}

		public string OperationResponseName
		{
			get { return FOperationResponseName; }
			set { FOperationResponseName = value; }
		}

		public string OperationResponseNamespaceURI
		{
			get { return FOperationResponseNamespaceURI; }
			set { FOperationResponseNamespaceURI = value; }
		}

		public string Encoding
		{
			get { return FEncoding; }
			set { FEncoding = value; }
		}

		public string MimeType
		{
			get { return FMimeType; }
			set { FMimeType = value; }
		}
		
		public string SOAPAction
		{
			get { return FSOAPAction; }
			set { SetSOAPAction(value); }
		}


		public TElXMLSOAPCompoundParameter RootParameter
		{
			get { return FRootParameter; }
		}

		public int ParameterCount
		{
			get { return GetParameterCount(); }
		}

		[System.Runtime.CompilerServices.IndexerName("Parameters")]
		public TElXMLSOAPCustomParameter this[int Index]
		{
			get { return GetParameter(Index); }
		}

		public string get_ParameterNames(int Index)
		{
			return GetParameterName(Index);
		}

		public string get_ParameterValues(int Index)
		{
			return GetParameterValue(Index);
		}

		public int HTTPStatusCode
		{
			get { return FHTTPStatusCode; }
		}

		public TSBXMLSOAPResponseType ExpectedResponseType
		{
			get { return FExpectedResponseType; }
			set { FExpectedResponseType = value; }
		}

		/// <summary>
		/// Shows how far ProcessReply got: None, Stream, XMLDocument or SOAPMessage.
		/// </summary>
		public TSBXMLSOAPResponseType ResponseType
		{
			get { return FResponseType; }
		}

		public MemoryStream ResponseStream
		{
			// The raw body written by the client. For a multipart reply this is not the stream
			// that was parsed as XML.
			get { return FResponseStream; }
		}

		public TElXMLDOMDocument ResponseXMLDocument
		{
			get { return FResponseXMLDocument; }
		}

		public TElXMLSOAPMessage ResponseSOAPMessage
		{
			get { return FResponseSOAPMessage; }
		}

		public TElXMLDOMElement OperationResponseXMLElement
		{
			get { return FOperationResponseXMLElement; }
		}

		public TElXMLSOAPCompoundParameter ResponseRootParameter
		{
			get { return FResponseRootParameter; }
		}

		public int ResponseParameterCount
		{
			get { return GetResponseParameterCount(); }
		}

		public TElXMLSOAPCustomParameter get_ResponseParameters(int Index)
		{
			return GetResponseParameter(Index);
		}

		public string get_ResponseParameterNames(int Index)
		{
			return GetResponseParameterName(Index);
		}

		public string get_ResponseParameterValues(int Index)
		{
			return GetResponseParameterValue(Index);
		}

		public int FaultCount
		{
			get { return GetFaultCount(); }
		}

		public TElXMLSOAPFault get_Faults(int Index)
		{
			return GetFault(Index);
		}

		public string FaultActor
		{
			get { return GetFaultActor(); }
		}

		public string FaultCode
		{
			get { return GetFaultCode(); }
		}

		public string FaultString
		{
			get { return GetFaultString(); }
		}

		/// <summary>
		/// Must be assigned before sending, and is not freed by Destroy.
		/// </summary>
		public TElHTTPSClient HTTPClient
		{
			get { return FHTTPClient; }
			set { SetHTTPClient(value); }
		}

		public string URL
		{
			get { return FURL; }
			set { FURL = value; }
		}

		public event TSBXMLFormatTextEvent OnFormatText
		{
			// Handlers are combined, so several can be attached at once. Assigning any handler
			// makes requests use a formatter.
			add { FOnFormatText = (TSBXMLFormatTextEvent)Delegate.Combine(FOnFormatText, value);}
			remove { FOnFormatText = (TSBXMLFormatTextEvent)Delegate.Remove(FOnFormatText, value);}
		}

		public event TSBXMLFormatElementEvent OnFormatElement
		{
			add { FOnFormatElement = (TSBXMLFormatElementEvent)Delegate.Combine(FOnFormatElement, value);}
			remove { FOnFormatElement = (TSBXMLFormatElementEvent)Delegate.Remove(FOnFormatElement, value);}
		}
	}
}
