/*
 * Sends one SOAP request over HTTP through the inherited HTTPS client and turns the reply into
 * readable results. SendMessage and SendMessageWithAttachments share one path: they clear the
 * previous call's results, build the request body with SOAPClient_PrepareMessage, set the
 * content-type headers with SOAPClient_PrepareRequest, post, and pass the reply to
 * SOAPClient_ProcessReply. The request body comes from a file, a stream or a byte array. It is
 * either copied raw or loaded as XML and, when it is not already an envelope, wrapped in a new
 * SOAP envelope. The reply is copied to the chosen output, its status code is checked, and it is
 * parsed into either the first body entry or a list of SOAP faults. FSOAPVersion is shared state:
 * it can be detected from the input or the reply, and it then drives headers and envelope creation
 * in later calls.
 */
using System;
using SBXMLCore;
using System.IO;
using SBUtils;
using SBSOAPUtils;
using SBXMLSOAPClient;
using SBXMLSOAP;
using SBStreams;
using SBStrUtils;
using SBLists;
using SBXMLUtils;
using SBHTTPSCommon;

#pragma warning disable 1591

namespace SecureBlackbox
{
	/// <summary>
	///   The component implements SOAP messaging over HTTP. 
	///  It's capable of sending and receiving messages that may have file attachments.
	///  The component can send messages to a URL address that represents a SOAP receiver client. Depending on the target service architecture, the URL address may point at a dispatcher, such a servlet, or at the actual SOAP service. 
	///  
	/// </summary>
	[SBUtils.SBGroupAttribute("SOAPClient", 925, "")]
	public class SOAPClient : SBHTTPOperation
	{
		/// <summary>
		/// Delegate chain kept by the OnBeforeSendAttachment add and remove accessors.
		/// </summary>
		private ONFSOAPMessageBeforeAttachmentSendEvent FOnBeforeSendAttachment = null;
		
		/// <summary>
		/// Delegate chain kept by the OnBeforeReceiveAttachment add and remove accessors.
		/// </summary>
		private ONFSOAPMessageAfterAttachmentReceiveEvent FOnBeforeReceiveAttachment = null;
		
		
		
					// properties
		private string FInputFile;
		/// <summary>
		/// Destination for the reply body; SOAPClient_ProcessReply passes it to
		/// ComponentUtils.PrepareOutput together with FOutputStream.
		/// </summary>
		private string FOutputFile;
		private string FAttachmentFile;
		/// <summary>
		/// Destination for each received attachment; a BeforeReceiveAttachment handler can change
		/// it between parts.
		/// </summary>
		private string FOutputAttachmentFile;
		private System.IO.Stream FInputStream;
		private System.IO.Stream FOutputStream;
		private System.IO.Stream FAttachmentStream; 
		private System.IO.Stream FOutputAttachmentStream;
		/// <summary>
		/// Used as the request body only when both FInputFile and FInputStream are empty.
		/// </summary>
		private byte[] FInputBytes;
		/// <summary>
		/// Filled by SOAPClient_ProcessReply from the reply body and reset to empty at the start of
		/// every send.
		/// </summary>
		private byte[] FOutputBytes;
		/// <summary>
		/// Used for an attachment only when both FAttachmentFile and FAttachmentStream are empty.
		/// </summary>
		private byte[] FAttachmentBytes;
		/// <summary>
		/// Holds the result of the last attachment part written, since each part overwrites it.
		/// </summary>
		private byte[] FOutputAttachmentBytes;
		/// <summary>
		/// Used twice: as the charset when saving the request XML and as the charset parameter of
		/// the Content-Type header; an empty value drops the parameter.
		/// </summary>
		private string FEncoding;
		private string FMimeType;
		private string FSOAPAction;
		/// <summary>
		/// 0 means detect, 1 selects the text/xml form with a SOAPAction header, and any other
		/// value selects application/soap+xml with an action parameter; it is overwritten from the
		/// parsed reply.
		/// </summary>
		private int FSOAPVersion;
		/// <summary>
		/// When true the SOAP action is sent even if FSOAPAction is empty.
		/// </summary>
		private bool FUseSOAPAction;
		/// <summary>
		/// When true the request body is copied byte for byte, with no XML check, no wrapping and
		/// no version detection.
		/// </summary>
		private bool FSkipInputProcessing;
		/// <summary>
		/// When true the reply is stored but not parsed, so no faults or operation response are
		/// available.
		/// </summary>
		private bool FSkipOutputParsing;
		private string FOperationName;
		private string FOperationNamespaceURI;
		private string FSOAPPrefix;
		private string FRelatedStartInfo;
		private string FRelatedType;
		private string FAttachmentFilename;
		private string FAttachmentContentDescription;
		private string FAttachmentContentId;
		private string FAttachmentContentType;
		/// <summary>
		/// Progress of reply handling: 0 before any accepted reply, 1 once the status code passed,
		/// 2 once the reply loaded as XML, 3 once it loaded as a SOAP message.
		/// </summary>
		private int FSOAPResponseType;
		/// <summary>
		/// Parsed reply document; FZOutputElement points into it, so both are cleared together.
		/// </summary>
		private TElXMLDOMDocument FInputZDoc;
		private TElXMLDOMElement FZOutputElement;
		/// <summary>
		/// Owned TElXMLSOAPFault objects from a fault reply, freed by SOAPClient_ClearFaults before
		/// the list is emptied.
		/// </summary>
		private ArrayList FSOAPFaults;

		#region constructors and destructors

		public SOAPClient(object Owner, object Base) : base(Owner, Base)
		{
			// All fields get their defaults here, before any property or send call can read them.
			InternalInitializeInstance();
		}

		#endregion constructors and destructors

		/// <summary>
		/// Called first by both send methods, so results from an earlier call never mix with the
		/// new one.
		/// </summary>
		private void SOAPClient_Dispose()
		{
			// Frees the fault objects but keeps the list itself, which SOAPClient_ProcessReply
			// refills.
			SOAPClient_ClearFaults();
			object vi = FInputZDoc;
			SBUtils.Unit.FreeAndNil(ref vi);
			FInputZDoc = (TElXMLDOMDocument)vi;
			// The element belonged to the document freed just above, so the pointer is dropped
			// with it.
			FZOutputElement = null;
			FSOAPResponseType = 0;
			FOutputBytes = new byte[0];
			FOutputAttachmentBytes = new byte[0];
		}

		private void SOAPClient_ClearFaults()
		{
			TElXMLSOAPFault vfault;
			int i;
			int stop;
			
			// Walks indexes 0 to Count-1 with a do-while: stop is raised by one so the loop ends
			// after the last index. With Count 3, stop goes from 2 to 3 and i takes 0, 1 and 2;
			// with an empty list the body is skipped.
			stop = FSOAPFaults.Count - 1;
			i = 0;
			if (i <= stop) {
			    stop++;
			    do {
			    	vfault = FSOAPFaults[i] as TElXMLSOAPFault;
					object vi = vfault;
					SBUtils.Unit.FreeAndNil(ref vi);
					vfault = (TElXMLSOAPFault)vi;
					i++;
			    } while (i != stop);
			}
			// Clears the list only after every entry has been freed, so no fault object is left
			// without an owner.
			FSOAPFaults.Clear();
		}

		/// <summary>
		/// Writes the request body into Output and rewinds Output to 0 so the later post reads it
		/// from the start. Giving both an input file and an input stream, or both an output file
		/// and an output stream, raises before any input is opened.
		/// </summary>
		private void SOAPClient_PrepareMessage(Stream Output)
		{
			// Prepare input
			if ((!SBUtils.Unit.IsEmpty(FInputFile)) && (FInputStream != null))
				SBUtils.Unit.SBRaiseLastError(0x100002, "Either input filename or input stream should be specified, but not both");
			
			// A named but missing input file is reported here instead of failing later inside the
			// file stream.
			if ((!SBUtils.Unit.IsEmpty(FInputFile)) && !File.Exists(FInputFile))
				SBUtils.Unit.SBRaiseLastError(0x2000001, "The input file does not exist");
			
			if ((!SBUtils.Unit.IsEmpty(FOutputFile)) && (FOutputStream != null))
				SBUtils.Unit.SBRaiseLastError(0x100002, "Either output filename or output stream should be specified, but not both");
			
			// Source order: the input file, then the caller's input stream, then a memory stream
			// over FInputBytes.
			Stream InStream;
			if (!SBUtils.Unit.IsEmpty(FInputFile))
				InStream = ComponentUtils.CreateFileStream(FInputFile);
			else if (FInputStream == null)
				InStream = ComponentUtils.CreateMemoryStream(FInputBytes);
			else
				InStream = FInputStream;
			
			try {
				// Raw mode: the input is sent as it is and FSOAPVersion stays as set.
				if (FSkipInputProcessing)
					SBStreams.__Global.CopyStream(InStream, Output, 0, SBStreams.__Global.StreamSize(InStream), false);
				else {
					TElXMLDOMDocument Document = new TElXMLDOMDocument();
					TElXMLDOMDocument SOAPDocument = null;
					TElXMLSOAPMessage SOAPMessage = new TElXMLSOAPMessage(null);
					try {
						try {
							// A document that is not well-formed XML ends the call here through
							// ExceptionOccurred.
							Document.LoadFromStream(InStream);
						} catch (Exception E) {
							ComponentUtils.ExceptionOccurred(E, "Failed to load the file");
						}
						
						// Becomes true when the XML is well-formed but is not accepted as a SOAP
						// message; such input is placed into the Body of a new envelope.
						bool NeedEncapsulate1 = false;
						try {
							SOAPMessage.LoadFromXML(Document);
							
							// In detect mode the version of a supplied envelope is taken over, so
							// later headers match it.
							if (FSOAPVersion == 0)
							{
								if (SOAPMessage.SOAPVersion == 1)
									FSOAPVersion = 1;
								else if (SOAPMessage.SOAPVersion == 2)
									FSOAPVersion = 2;
							}
						} catch (Exception) {
							NeedEncapsulate1 = true;
						}
						
						if (NeedEncapsulate1)
						{
							SOAPDocument = new TElXMLDOMDocument();
							
							short envelopeVersion;
							// Any value other than 1 builds a version-2 envelope, so with
							// FSOAPVersion 0 a plain XML document is wrapped as version 2.
							if (FSOAPVersion == 1)
								envelopeVersion = 1;
							else
								envelopeVersion = 2;
							// A configured SOAPPrefix is used for the envelope elements; otherwise
							// the message chooses its own.
							if (!SBUtils.Unit.IsEmpty(FSOAPPrefix))
								SOAPMessage.CreateEnvelope(SOAPDocument, envelopeVersion, FSOAPPrefix);
							else
								SOAPMessage.CreateEnvelope(SOAPDocument, envelopeVersion);
							SOAPMessage.Envelope.CreateBody();
							// Sets encodingStyle on the Body, in the envelope's own namespace.
							SOAPMessage.Envelope.Body.XMLElement.SetAttributeNS(SOAPMessage.Envelope.XMLElement.NamespaceURI, "encodingStyle", "http://schemas.xmlsoap.org/soap/encoding/");
							
							TElXMLDOMElement NewElement;
							// Wraps only when an operation name is set and the document root
							// differs from it in local name or namespace. Example: OperationName
							// "m:GetQuote" with root <Symbol> gives a new GetQuote element in
							// FOperationNamespaceURI holding a copy of the document's top-level
							// nodes. A root that is already GetQuote in that namespace is cloned
							// alone.
							if (!SBUtils.Unit.IsEmpty(FOperationName) && ((SBXMLCore.__Global.XMLGetLocalName(FOperationName) != Document.DocumentElement.LocalName) || (Document.DocumentElement.NamespaceURI != FOperationNamespaceURI)))
							{
								NewElement = SOAPDocument.CreateElementNS(FOperationNamespaceURI, FOperationName);
								// Copies every top-level node of the document, so the old root
								// element becomes a child of the operation element.
								for (TElXMLDOMNode ChildNode = Document.FirstChild; ChildNode != null; ChildNode = ChildNode.NextSibling)
									NewElement.AppendChild(ChildNode.CloneNode(true, SOAPDocument));
							}
							else
								NewElement = (TElXMLDOMElement)Document.DocumentElement.CloneNode(true, SOAPDocument);
							
							SOAPMessage.Envelope.Body.XMLElement.AppendChild(NewElement);
							// Rebuilds the Body's entry list so it includes the element just
							// appended.
							SOAPMessage.Envelope.Body.ReloadEntries();
							
							// The source document is freed and replaced by the envelope document;
							// SOAPDocument is then set to null so the finally block frees that
							// document only once.
							object vDocument = Document;
							SBUtils.Unit.FreeAndNil(ref vDocument);
							Document = (TElXMLDOMDocument)vDocument;
							Document = SOAPDocument;
							SOAPDocument = null;
						}
						
						CallDebugNotification(0, "SOAPClient.PrepareMessage.SOAPMessage", SOAPMessage);
						CallDebugNotification(0, "SOAPClient.PrepareMessage.XMLDocument", Document);
						
						// The envelope, or the original envelope document, is saved in the
						// FEncoding charset.
						Document.SaveToStream(Output, 0, FEncoding);
					} finally {
						object vSOAPMessage = SOAPMessage;
						SBUtils.Unit.FreeAndNil(ref vSOAPMessage);
						SOAPMessage = (TElXMLSOAPMessage)vSOAPMessage;
						object vDocument = Document;
						SBUtils.Unit.FreeAndNil(ref vDocument);
						Document = (TElXMLDOMDocument)vDocument;
						object vSOAPDocument = SOAPDocument; 
						SBUtils.Unit.FreeAndNil(ref vSOAPDocument);
						SOAPDocument = (TElXMLDOMDocument)vSOAPDocument;
					}
				}
			} finally {
				// Frees only a stream this method created; a stream supplied through InputStream
				// stays open for the caller.
				if ((InStream as object) != (FInputStream as object)) {
					object vInStream = InStream; 
					SBUtils.Unit.FreeAndNil(ref vInStream);
					InStream = (Stream)vInStream;
				}
			}
			Output.Position = 0;
		}

		/// <summary>
		/// Builds the Content-Type from FSOAPVersion. Example: version 1, no MimeType, utf-8 gives
		/// "text/xml; charset=utf-8" and a separate SOAPAction header. Version 0 or 2 with action
		/// "urn:a" gives "application/soap+xml; charset=utf-8; action=\"urn:a\"".
		/// </summary>
		private void SOAPClient_PrepareRequest()
		{
			if (FSOAPVersion == 1)
			{
				string header;
				if (!SBUtils.Unit.IsEmpty(FMimeType))
					header = FMimeType;
				else
					header = "text/xml";
				if (!SBUtils.Unit.IsEmpty(FEncoding))
					header = header + "; charset=" + FEncoding;
				FHTTPSClient.RequestParameters.ContentType = header;
				// For version 1 the action travels in a header, not in the Content-Type.
				if (FUseSOAPAction)
					SBHTTPSCommon.TElHTTPUtils.SetHeaderByName(FHTTPSClient.RequestParameters.CustomHeaders, "SOAPAction", FSOAPAction);
			}
			else
			{
				string header1;
				if (!SBUtils.Unit.IsEmpty(FMimeType))
					header1 = FMimeType;
				else
					header1 = "application/soap+xml";
				if (!SBUtils.Unit.IsEmpty(FEncoding))
					header1 = header1 + "; charset=" + FEncoding;
				if (FUseSOAPAction)
					header1 = header1 + "; action=\"" + FSOAPAction + "\"";
				FHTTPSClient.RequestParameters.ContentType = header1;
			}
		}

		/// <summary>
		/// Stores the reply, saves any attachments and checks the status code. It then parses the
		/// body into either FZOutputElement or FSOAPFaults and raises for a fault. Parse errors do
		/// not raise: they leave FSOAPResponseType at the last stage reached.
		/// </summary>
		private void SOAPClient_ProcessReply()
		{
			Stream InputStr;
			TElHTTPMultipartReaderList Parts = null;
			
			bool valueHasMultipart = FHTTPSClient.IsResponseMultipart;
			if (valueHasMultipart)
			{
				try
				{
					Parts = FHTTPSClient.MultipartResponse;
					// A multipart reply must have at least one part, and its first part must not
					// itself be multipart.
					if ((Parts.Count < 1) || Parts.get_ValuesByIndex(0).IsMultipart)
						throw new EElHTTPSContentError("This format is not supported. Please use MultipartOutput property instead.");
				}
				catch (Exception)
				{
					// Before the error is re-raised, the raw response is still written to the
					// output destination so the caller can inspect it.
					FOutputBytes = ComponentUtils.PrepareOutput(FHTTPSClient.OutputStream, FOutputFile, FOutputStream, BufferSize);
					throw;
				}
				
				// The first part carries the SOAP body; this memory stream is created here and
				// freed in the final block.
				InputStr = ComponentUtils.CreateMemoryStream(Parts.get_ValuesByIndex(0).Content);
			}
			else
				InputStr = FHTTPSClient.OutputStream;
			
			try
			{
				FOutputBytes = ComponentUtils.PrepareOutput(InputStr, FOutputFile, FOutputStream, BufferSize);
				if (valueHasMultipart)
				{
					// Parts from index 1 on are attachments. Before each part is written the
					// handler is called, so it can set a different OutputAttachmentFile or stream
					// for each part, and it can read the part's file name from
					// FAttachmentFilename.
					for (int i = 1; i <= Parts.Count - 1; i++) 
					{
						FAttachmentFilename = Parts.get_ValuesByIndex(i).FileName;
						
						SOAPClient_CallBeforeReceiveAttachment();
						
						FOutputAttachmentBytes = ComponentUtils.PrepareOutput(Parts.get_ValuesByIndex(i).Content, FOutputAttachmentFile, FOutputAttachmentStream, BufferSize);
					}
				}
				
				int sc = FHTTPSClient.ServerStatusCode;
				// Accepts 200 to 299 and 500 to 599; for example 302, 404 or 600 raise here, while
				// 503 goes on as a fault reply.
				if ((sc < 200) || ((sc > 299) && (sc < 500)) || (sc > 599))
					SBUtils.Unit.SBRaiseLastErrorFmt(0x2000101, "Unexpected HTTP status code: {0}", new object[] {sc});
				
				bool IsFault = false;
				
				// A 5xx status is expected to carry a SOAP fault, so the body is still parsed
				// before the error is raised.
				if (sc >= 500)
					IsFault = true;
				
				FSOAPResponseType = 1;
				
				// With parsing skipped, a fault reply raises a plain error with no code or
				// message.
				if (FSkipOutputParsing) {
					if (IsFault)
						SBUtils.Unit.SBRaiseLastError(0x2000102, "SOAP service failed");
					return;
				}
				// The document is kept after this method returns, because the OperationResponse
				// getters read from it.
				FInputZDoc = new TElXMLDOMDocument();
				try
				{
					// PrepareOutput has already read the stream, so it is rewound before parsing.
					InputStr.Position = 0;
					FInputZDoc.LoadFromStream(InputStr);
					FSOAPResponseType = 2;
					CallDebugNotification(0, "SOAPClient.ProcessReply.XMLDocument", FInputZDoc);
					TElXMLSOAPMessage SOAPMessage = new TElXMLSOAPMessage(null);
					TElXMLSOAPFault SOAPFault = null;
					try
					{
						SOAPMessage.LoadFromXML(FInputZDoc);
						FSOAPResponseType = 3;
						if (SOAPMessage.SOAPVersion == 1)
							FSOAPVersion = 1;
						else if (SOAPMessage.SOAPVersion == 2)
							FSOAPVersion = 2;
						
						// In a fault reply every body entry is tried as a fault, and entries that
						// do not load are freed and skipped. Otherwise only the first body entry
						// becomes the operation response, and an empty Body leaves it null.
						if (IsFault)
						{
							for (int i = 0; i <= SOAPMessage.Envelope.Body.EntryCount - 1; i++) 
							{
								TElXMLDOMElement entryElement = SOAPMessage.Envelope.Body[i].XMLElement;
								// A new fault object is built for each entry, using the message's
								// SOAP version and envelope namespace.
								SOAPFault = new TElXMLSOAPFault(SOAPMessage.SOAPVersion, SOAPMessage.Envelope.NamespaceURI);
								try {
									SOAPFault.LoadFromXML(entryElement);
									FSOAPFaults.Add(SOAPFault);
								} catch (Exception) {
									object vSOAPFault = SOAPFault;
									SBUtils.Unit.FreeAndNil(ref vSOAPFault);
									SOAPFault = (TElXMLSOAPFault)vSOAPFault;
								}
							}
						}
						else if (SOAPMessage.Envelope.Body.EntryCount > 0)
							FZOutputElement = SOAPMessage.Envelope.Body[0].XMLElement;
						CallDebugNotification(0, "SOAPClient.ProcessReply.SOAPMessage", SOAPMessage);
					}
					finally {
						object vSOAPMessage = SOAPMessage;
						SBUtils.Unit.FreeAndNil(ref vSOAPMessage);
						SOAPMessage = (TElXMLSOAPMessage)vSOAPMessage;
					}
				}
				catch (Exception) {
					object vInputZDoc = FInputZDoc;
					SBUtils.Unit.FreeAndNil(ref vInputZDoc);
					FInputZDoc = (TElXMLDOMDocument)vInputZDoc;
					FZOutputElement = null;
				}
				
				// The error is raised only after parsing, so the FaultCode and FaultString of the
				// first fault are already readable and can go into the message.
				if (IsFault)
				{
					if (!SBUtils.Unit.IsEmpty(FaultCode) && !SBUtils.Unit.IsEmpty(FaultString))
						SBUtils.Unit.SBRaiseLastErrorFmt(0x2000102, "SOAP service failed, code: {0}, message: {1}", new object[] {FaultCode, FaultString});
					else if (!SBUtils.Unit.IsEmpty(FaultCode))
						SBUtils.Unit.SBRaiseLastErrorFmt(0x2000102, "SOAP service failed, code: {0}", new object[] {FaultCode});
					else
						SBUtils.Unit.SBRaiseLastError(0x2000102, "SOAP service failed");
				}
			}
			finally {
				// Only the memory stream built from the first multipart part is freed; the
				// client's own output stream is left to the caller.
				if (valueHasMultipart) {
					object vInputStr = InputStr; 
					SBUtils.Unit.FreeAndNil(ref vInputStr);
					InputStr = (Stream)vInputStr;
				}
			}
		}

		/// <summary>
		/// The receive event is delivered through the event wrapper set by ClassSetEvents; with no
		/// Base, nothing is called.
		/// </summary>
		private void SOAPClient_CallBeforeReceiveAttachment()
		{
			if (Base != null) 
			{
				TElSOAPClientEventWrapper baseComp;
				baseComp = (Base as SBSOAPUtils.TElSOAPClientEventWrapper);
				baseComp.FireBeforeReceiveAttachment();
			}
		}

		/// <summary>
		/// Returns whether the attachment being added is the last one. Apply starts as true, and a
		/// handler sets it to false to ask for another pass. With no Base it stays true, so exactly
		/// one attachment is sent.
		/// </summary>
		private bool SOAPClient_CallBeforeSendAttachment()
		{
			bool[] Apply;
			
			bool Result = true;
			if (Base != null)
			{
				Apply = SBUtils.Unit.BooleanArr(true);
				TElSOAPClientEventWrapper baseComp;
				baseComp = (Base as SBSOAPUtils.TElSOAPClientEventWrapper);
				baseComp.FireBeforeSendAttachment(Apply);
				Result = SBUtils.Unit.BooleanFromArr(Apply);
			}
			return Result;
		}
		
		/// <summary>
		/// Reads the fault values. "FaultCount" is answered before the index check, so it still
		/// works when there are no faults. Other paths use an index if they have one, or fault 0 if
		/// not, and an index outside 0 to Count-1 raises. Text values are escaped with
		/// StringToXMLString before they are formatted.
		/// </summary>
		private string SOAPClient_GetConfig(string Path)
		{
			string result = default(string);
			
			try
			{
				if (SBStrUtils.__Global.StringEquals(Path, "FaultCount", true))
				{
					result = SControlConfiguration.Instance.ConfigAttrValueToStr(FSOAPFaults.Count);
					return result;
				}
				int Index;
				string BasePath;
				if (SBUtils.Unit.IsArrayedConfigPath(Path))
				{
					BasePath = SBUtils.Unit.GetBaseConfigPath(Path);
					Index = SBUtils.Unit.GetConfigPathIndex(Path);
				}
				else
				{
					BasePath = Path;
					Index = 0;
				}
				if ((Index < 0) || (Index >= FSOAPFaults.Count))
					SBUtils.Unit.SBRaiseLastError(0x100004, "Property index out of bound");
				
				TElXMLSOAPFault fault = FSOAPFaults[Index] as TElXMLSOAPFault;
				if (SBStrUtils.__Global.StringEquals(BasePath, "FaultXML", true))
					result = SControlConfiguration.Instance.ConfigAttrValueToStr(SBXMLUtils.__Global.StringToXMLString(fault.XMLElement.OuterXML));
				else if (SBStrUtils.__Global.StringEquals(BasePath, "FaultActor", true))
					result = SControlConfiguration.Instance.ConfigAttrValueToStr(SBXMLUtils.__Global.StringToXMLString(fault.FaultActor));
				else if (SBStrUtils.__Global.StringEquals(BasePath, "FaultCode", true))
					result = SControlConfiguration.Instance.ConfigAttrValueToStr(SBXMLUtils.__Global.StringToXMLString(fault.FaultCode));
				else if (SBStrUtils.__Global.StringEquals(BasePath, "FaultDetail", true))
					result = SControlConfiguration.Instance.ConfigAttrValueToStr(SBXMLUtils.__Global.StringToXMLString(fault.Detail));
				else if (SBStrUtils.__Global.StringEquals(BasePath, "FaultString", true))
					result = SControlConfiguration.Instance.ConfigAttrValueToStr(SBXMLUtils.__Global.StringToXMLString(fault.FaultString));
				else
					SBUtils.Unit.SetErrorAndRaise("Unknown config property name: " + Path);
			}
			catch (EElSOAPClientError) {
				// SOAP client errors pass through unchanged; any other error becomes an "Invalid
				// value" error through ExceptionOccurred.
				throw;
			}
			catch (System.Exception E) {
				ComponentUtils.ExceptionOccurred(E, 0x100004, "Invalid value");
			}
			return result;
		}
					
		/// <summary>
		/// Base is what the attachment callbacks cast and call, so events reach handlers only after
		/// this has stored a TElSOAPClientEventWrapper sender.
		/// </summary>
		protected override void ClassSetEvents(object Sender, object Base)
		{
			if (Sender is TElSOAPClientEventWrapper) {
				this.Base = Sender as TElSOAPClientEventWrapper;
			}
		}

		protected override void ClassResetEvents()
		{
			base.ClassResetEvents();
		}

		public string GetInputFile()
		{
			string result = FInputFile;
			return result;
		}
		
		public void SetInputFile(string value)
		{
			FInputFile = value;
		}

		public string GetOutputFile()
		{
			string result = FOutputFile;
			return result;
		}
		
		public void SetOutputFile(string value)
		{
			FOutputFile = value;
		}

		public string GetAttachmentFile()
		{
			string result = FAttachmentFile;
			return result;
		}
		
		public void SetAttachmentFile(string value)
		{
			FAttachmentFile = value;
		}

		public string GetOutputAttachmentFile()
		{
			string result = FOutputAttachmentFile;
			return result;
		}
		
		public void SetOutputAttachmentFile(string value)
		{
			FOutputAttachmentFile = value;
		}

		public System.IO.Stream GetInputStream()
		{
			System.IO.Stream result = FInputStream;
			return result;
		}
		
		public void SetInputStream(System.IO.Stream value)
		{
			FInputStream = value;
		}

		public System.IO.Stream GetOutputStream()
		{
			System.IO.Stream result = FOutputStream;
			return result;
		}
		
		public void SetOutputStream(System.IO.Stream value)
		{
			FOutputStream = value;
		}

		public System.IO.Stream GetAttachmentStream()
		{
			System.IO.Stream result = FAttachmentStream;
			return result;
		}
		
		public void SetAttachmentStream(System.IO.Stream value)
		{
			FAttachmentStream = value;
		}

		public System.IO.Stream GetOutputAttachmentStream()
		{
			System.IO.Stream result = FOutputAttachmentStream;
			return result;
		}
		
		public void SetOutputAttachmentStream(System.IO.Stream value)
		{
			FOutputAttachmentStream = value;
		}

		public byte[] GetInputBytes()
		{
			byte[] result = FInputBytes;
			return result;
		}
		
		public void SetInputBytes(byte[] value)
		{
			FInputBytes = SBUtils.Unit.CloneByteArray(value);
		}

		public byte[] GetOutputBytes()
		{
			byte[] result = FOutputBytes;
			return result;
		}

		public byte[] GetAttachmentBytes()
		{
			byte[] result = FAttachmentBytes;
			return result;
		}
		
		public void SetAttachmentBytes(byte[] value)
		{
			FAttachmentBytes = SBUtils.Unit.CloneByteArray(value);
		}

		public byte[] GetOutputAttachmentBytes()
		{
			byte[] result = FOutputAttachmentBytes;
			return result;
		}

		public string GetEncoding()
		{
			string result = FEncoding;
			return result;
		}
		
		public void SetEncoding(string value)
		{
			FEncoding = value;
		}

		public string GetMimeType()
		{
			string result = FMimeType;
			return result;
		}
		
		public void SetMimeType(string value)
		{
			FMimeType = value;
		}

		public string GetSOAPAction()
		{
			string result = FSOAPAction;
			return result;
		}
		
		public void SetSOAPAction(string value)
		{
			FSOAPAction = value;
		}

		public int GetSOAPVersion()
		{
			int result = FSOAPVersion;
			return result;
		}
		
		/// <summary>
		/// Values other than 1 and 2 fall back to 0, the detect mode.
		/// </summary>
		public void SetSOAPVersion([SBUtils.SBEnumType("SOAPProtocolVersion")] int value)
		{
			if ((value == 1) || (value == 2))
				FSOAPVersion = value;
			else
				FSOAPVersion = 0;
		}

		public string GetOperationName()
		{
			string result = FOperationName;
			return result;
		}
		
		public void SetOperationName(string value)
		{
			FOperationName = value;
		}

		public string GetOperationNamespaceURI()
		{
			string result = FOperationNamespaceURI;
			return result;
		}
		
		public void SetOperationNamespaceURI(string value)
		{
			FOperationNamespaceURI = value;
		}

		/// <summary>
		/// The OperationResponse getters return an empty string until a non-fault reply has been
		/// parsed and had at least one body entry; both the element and its document must exist.
		/// </summary>
		public string GetOperationResponseName()
		{
			string result;
			if ((FZOutputElement != null) && (FInputZDoc != null))
				result = SBXMLUtils.__Global.XMLStringToString(FZOutputElement.LocalName);
			else
				result = "";
			return result;
		}

		public string GetOperationResponseNamespaceURI()
		{
			string result;
			if ((FZOutputElement != null) && (FInputZDoc != null))
				result = SBXMLUtils.__Global.XMLStringToString(FZOutputElement.NamespaceURI);
			else
				result = "";
			return result;
		}

		public string GetOperationResponseXML()
		{
			string result;
			if ((FZOutputElement != null) && (FInputZDoc != null))
				result = SBXMLUtils.__Global.XMLStringToString(FZOutputElement.OuterXML);
			else
				result = "";
			return result;
		}

		public string GetOperationResponseTextContent()
		{
			string result;
			if ((FZOutputElement != null) && (FInputZDoc != null))
				result = SBXMLUtils.__Global.XMLStringToString(FZOutputElement.TextContent);
			else
				result = "";
			return result;
		}

		public int GetSOAPResponseType()
		{
			int result = FSOAPResponseType;
			return result;
		}

		/// <summary>
		/// The single-valued fault getters read only the first fault; the others are available
		/// through the indexed configuration paths.
		/// </summary>
		public string GetFaultActor()
		{
			string result;
			if (FSOAPFaults.Count > 0)
				result = (FSOAPFaults[0] as TElXMLSOAPFault).FaultActor;
			else
				result = "";
			return result;
		}

		public string GetFaultCode()
		{
			string result;
			if (FSOAPFaults.Count > 0)
				result = (FSOAPFaults[0] as TElXMLSOAPFault).FaultCode;
			else
				result = "";
			return result;
		}

		public string GetFaultDetail()
		{
			string result;
			if (FSOAPFaults.Count > 0)
				result = (FSOAPFaults[0] as TElXMLSOAPFault).Detail;
			else
				result = "";
			return result;
		}

		public string GetFaultString()
		{
			string result;
			if (FSOAPFaults.Count > 0)
				result = (FSOAPFaults[0] as TElXMLSOAPFault).FaultString;
			else
				result = "";
			return result;
		}
		
		/// <summary>
		/// Names are compared without regard to case. Any path starting with "Fault" goes to
		/// SOAPClient_GetConfig, so an unknown Fault name raises there and never reaches the base
		/// class.
		/// </summary>
		protected override string GetConfiguration(string Path)
		{
			string result;
			if (SBStrUtils.__Global.StringEquals(Path, "UseSOAPAction", true))
				result = SControlConfiguration.Instance.ConfigAttrValueToStr(FUseSOAPAction);
			else if (SBStrUtils.__Global.StringEquals(Path, "SOAPPrefix", true))
				result = SControlConfiguration.Instance.ConfigAttrValueToStr(FSOAPPrefix);
			else if (SBStrUtils.__Global.StringEquals(Path, "SkipInputProcessing", true))
				result = SControlConfiguration.Instance.ConfigAttrValueToStr(FSkipInputProcessing);
			else if (SBStrUtils.__Global.StringEquals(Path, "SkipOutputParsing", true))
				result = SControlConfiguration.Instance.ConfigAttrValueToStr(FSkipOutputParsing);
			else if (SBStrUtils.__Global.StringEquals(Path, "RelatedStartInfo", true))
				result = SControlConfiguration.Instance.ConfigAttrValueToStr(FRelatedStartInfo);
			else if (SBStrUtils.__Global.StringEquals(Path, "RelatedType", true))
				result = SControlConfiguration.Instance.ConfigAttrValueToStr(FRelatedType);
			else if (SBStrUtils.__Global.StringEquals(Path, "AttachmentFilename", true))
				result = SControlConfiguration.Instance.ConfigAttrValueToStr(FAttachmentFilename);
			else if (SBStrUtils.__Global.StringEquals(Path, "AttachmentContentDescription", true))
				result = SControlConfiguration.Instance.ConfigAttrValueToStr(FAttachmentContentDescription);
			else if (SBStrUtils.__Global.StringEquals(Path, "AttachmentContentId", true))
				result = SControlConfiguration.Instance.ConfigAttrValueToStr(FAttachmentContentId);
			else if (SBStrUtils.__Global.StringEquals(Path, "AttachmentContentType", true))
				result = SControlConfiguration.Instance.ConfigAttrValueToStr(FAttachmentContentType);
			else if (SBStrUtils.__Global.StringStartsWith(Path, "Fault", true))
				result = SOAPClient_GetConfig(Path);
			else
				result = base.GetConfiguration(Path);
			return result;
		}

		/// <summary>
		/// A boolean value that cannot be parsed keeps the current setting; fault paths are not
		/// handled here and go to the base class.
		/// </summary>
		protected override void SetConfiguration(string Path, string Value)
		{
			if (SBStrUtils.__Global.StringEquals(Path, "UseSOAPAction", true))
				FUseSOAPAction = SControlConfiguration.Instance.StrToBoolDef(Value, FUseSOAPAction);
			else if (SBStrUtils.__Global.StringEquals(Path, "SOAPPrefix", true))
				FSOAPPrefix = SControlConfiguration.Instance.ParseConfigAttrValueStr(Value);
			else if (SBStrUtils.__Global.StringEquals(Path, "SkipInputProcessing", true))
				FSkipInputProcessing = SControlConfiguration.Instance.StrToBoolDef(Value, FSkipInputProcessing);
			else if (SBStrUtils.__Global.StringEquals(Path, "SkipOutputParsing", true))
				FSkipOutputParsing = SControlConfiguration.Instance.StrToBoolDef(Value, FSkipOutputParsing);
			else if (SBStrUtils.__Global.StringEquals(Path, "RelatedStartInfo", true))
				FRelatedStartInfo = SControlConfiguration.Instance.ParseConfigAttrValueStr(Value);
			else if (SBStrUtils.__Global.StringEquals(Path, "RelatedType", true))
				FRelatedType = SControlConfiguration.Instance.ParseConfigAttrValueStr(Value);
			else if (SBStrUtils.__Global.StringEquals(Path, "AttachmentFilename", true))
				FAttachmentFilename = SControlConfiguration.Instance.ParseConfigAttrValueStr(Value);
			else if (SBStrUtils.__Global.StringEquals(Path, "AttachmentContentDescription", true))
				FAttachmentContentDescription = SControlConfiguration.Instance.ParseConfigAttrValueStr(Value);
			else if (SBStrUtils.__Global.StringEquals(Path, "AttachmentContentId", true))
				FAttachmentContentId = SControlConfiguration.Instance.ParseConfigAttrValueStr(Value);
			else if (SBStrUtils.__Global.StringEquals(Path, "AttachmentContentType", true))
				FAttachmentContentType = SControlConfiguration.Instance.ParseConfigAttrValueStr(Value);
			else
				base.SetConfiguration(Path, Value);
		}

		/// <summary>
		/// Defaults: utf-8 encoding, SOAP action header on, version detection, no parsed reply and
		/// an empty fault list.
		/// </summary>
		private void InternalInitializeInstance()
		{
			FOperationName = "";
			FOperationNamespaceURI = "";
			FOutputFile = "";
			FOutputAttachmentFile = "";
			FOutputStream = null;
			FOutputAttachmentStream = null;
			FInputFile = "";
			FInputStream = null;
			FAttachmentFile = "";
			FAttachmentStream = null;
			FInputBytes = new byte[0];
			FOutputBytes = new byte[0];
			FAttachmentBytes = new byte[0];
			FOutputAttachmentBytes = new byte[0];
			FEncoding = "utf-8";
			FMimeType = "";
			FSOAPAction = "";
			FSOAPVersion = 0;
			FUseSOAPAction = true;
			FSkipInputProcessing = false;
			FSkipOutputParsing = false;
			FSOAPPrefix = "";
			FRelatedStartInfo = "";
			FRelatedType = "";
			FAttachmentFilename = "";
			FAttachmentContentDescription = "";
			FAttachmentContentId = "";
			FAttachmentContentType = "";
			FSOAPResponseType = 0;
			FInputZDoc = null;
			FZOutputElement = null;
			FSOAPFaults = new ArrayList();
		}
		
		/// <summary>
		/// Frees the fault objects, the fault list itself and the reply document before the base
		/// class clears its own state.
		/// </summary>
		public override void Clear()
		{
			SOAPClient_ClearFaults();
			object vSOAPFaults = FSOAPFaults;
			SBUtils.Unit.FreeAndNil(ref vSOAPFaults);
			FSOAPFaults = (ArrayList)vSOAPFaults;
			object vInputZDoc = FInputZDoc;
			SBUtils.Unit.FreeAndNil(ref vInputZDoc);
			FInputZDoc = (TElXMLDOMDocument)vInputZDoc;
			FZOutputElement = null;
			base.Clear();
		}
		
		/// <summary>
		/// Uses the singleton configuration, the same instance GetControlConfigurationInstance
		/// returns.
		/// </summary>
		public static void ReportCloseDetected()
		{
		  ReportCloseDetected(SControlConfiguration.Instance);
		}
		
		public static void FinalizeComponent()
		{
		  FinalizeComponent(SControlConfiguration.Instance);
		}


		/// <summary>
		///  Sends a SOAP message to a specific URL 
		///  Use this method to send a SOAP message to a specific URL and receive a response. The response could be received into a memory buffer (to be accessed at OutputBytes), stream (to be read from OutputStream), or disk file (specified by OutputFile property).
		/// </summary>
		
		
		///  Parameters
		/// <param name="URL">
		///   URL of SOAP service. Could be a dispatcher that collects and routes incoming SOAP messages
		/// </param>
		[SBUtils.SBMethod("SendMessage")]
		public void SendMessage(string URL) 
		{
			// Resets results first, so a failed call leaves no output, response or faults from the
			// previous call.
			SOAPClient_Dispose();
			if (SBUtils.Unit.IsEmpty(URL))
				SBUtils.Unit.SBRaiseLastError(0x100001, "The URL is empty");
			try
			{
				System.IO.Stream InStream = new System.IO.MemoryStream();
				try
				{
					// The body is built before the client is prepared, so input errors raise
					// before any connection is made.
					SOAPClient_PrepareMessage(InStream);
					OnPrepareHTTPSClientBeforeSend();
					System.IO.Stream OutStream = new System.IO.MemoryStream();
					try
					{
						// The reply is collected in a memory stream that SOAPClient_ProcessReply
						// later copies to OutputBytes, OutputFile or OutputStream.
						FHTTPSClient.OutputStream = OutStream;
						// Headers are set after OnPrepareHTTPSClientBeforeSend, so these values
						// take effect even if that step changes request parameters.
						SOAPClient_PrepareRequest();
						CallDebugNotification(0, "SOAPClient.BeforeSendMessage.HTTPSClient", FHTTPSClient);
						FHTTPSClient.Post(URL, InStream, false);
						CallDebugNotification(0, "SOAPClient.AfterSendMessage.HTTPSClient", FHTTPSClient);
						// Runs only after a post that did not throw; a failed post skips straight
						// to the cleanup below.
						SOAPClient_ProcessReply();
					} finally {
						OnHTTPSClientPostFinished();
						// The client's output stream is detached before the memory stream is
						// freed.
						FHTTPSClient.Close(true);
						FHTTPSClient.OutputStream = null;
						object vOutStream = OutStream;
						SBUtils.Unit.FreeAndNil(ref vOutStream);
						OutStream = (System.IO.Stream)vOutStream;
					}
				} finally {
					object vInStream = InStream; 
					SBUtils.Unit.FreeAndNil(ref vInStream);
					InStream = (System.IO.Stream)vInStream;
				}
			} catch (EElSOAPClientError) {
				// SOAP client errors, including fault and status errors from reply processing,
				// reach the caller unchanged; any other error is reported as "Failed to send the
				// message".
				throw;
			} catch (System.Exception E) {
				ComponentUtils.ExceptionOccurred(E, "Failed to send the message");
			}
		}

		/// <summary>
		///  Sends a SOAP message, along with attachments, to a specific URL 
		///  Use this method to send a SOAP message, along with attachments, to a specific URL and receive a response. The response could be received into a memory buffer (to be accessed at OutputBytes), stream (to be read from OutputStream), or disk file (specified by OutputFile property).
		/// </summary>
		
		
		///  Parameters
		/// <param name="URL">
		///   URL of SOAP service. Could be a dispatcher that collects and routes incoming SOAP messages
		/// </param>
		
		/// <param name="AttachmentContentID">
		///   Content identifier of the main SOAP body
		/// </param>
		[SBUtils.SBMethod("SendMessageWithAttachments")]
		public void SendMessageWithAttachments(string URL, string AttachmentContentID) 
		{
			// Same flow as SendMessage, except the body becomes the root part of a
			// multipart/related request that also carries one or more attachment parts.
			SOAPClient_Dispose();
			if (SBUtils.Unit.IsEmpty(URL))
				SBUtils.Unit.SBRaiseLastError(0x100001, "The URL is empty");
			try
			{
				System.IO.Stream InStream;
				string relatedType;
				System.IO.Stream InputAttachmentStream;
				
				TElHTTPMultipartWriterList Writers = new TElHTTPMultipartWriterList();
				InStream = new System.IO.MemoryStream();
				try
				{
					SOAPClient_PrepareMessage(InStream);
					
					// Type of the related root: the RelatedType setting, then MimeType, then
					// text/xml for version 1 or application/soap+xml otherwise.
					relatedType = FRelatedType;
					if (SBUtils.Unit.IsEmpty(relatedType))
					{
						if (!SBUtils.Unit.IsEmpty(FMimeType))
							relatedType = FMimeType;
						else if (FSOAPVersion == 1)
							relatedType = "text/xml";
						else
							relatedType = "application/soap+xml";
					}
					
					TElHTTPMultipartWriterPart WriterPart;
					WriterPart = new TElHTTPMultipartWriterPart();
					Writers.Insert(0, WriterPart);
					WriterPart.ContentID = AttachmentContentID;
					// Called here so the root part gets the same Content-Type, including charset
					// and action, as a single-part request.
					SOAPClient_PrepareRequest();
					WriterPart.ContentType = FHTTPSClient.RequestParameters.ContentType;
					WriterPart.ContentTransferEncoding = "8bit";
					WriterPart.Stream = InStream;
					// The root part does not close InStream, because the finally block below frees
					// it.
					WriterPart.CloseStream = false;
					
					// Each pass fires BeforeSendAttachment, checks and opens one attachment
					// source, and adds it as a part; the loop ends when the handler leaves Apply
					// true. For example, a handler that returns false twice and then true sends
					// three attachments.
					do
					{
						 bool Added = SOAPClient_CallBeforeSendAttachment();
						
						if (!SBUtils.Unit.IsEmpty(FAttachmentFile) && (FAttachmentStream != null))
							SBUtils.Unit.SBRaiseLastError(0x100002, "Either input filename or input stream should be specified, but not both");
						
						if (!SBUtils.Unit.IsEmpty(FAttachmentFile) && !File.Exists(FAttachmentFile))
							SBUtils.Unit.SBRaiseLastError(0x2000001, "The input file does not exist");
						
						// Same source order as the body: AttachmentFile, then AttachmentStream,
						// then AttachmentBytes.
						if (!SBUtils.Unit.IsEmpty(FAttachmentFile))
							InputAttachmentStream = ComponentUtils.CreateFileStream(FAttachmentFile);
						else if (FAttachmentStream == null)
							InputAttachmentStream = ComponentUtils.CreateMemoryStream(FAttachmentBytes);
						else
							InputAttachmentStream = FAttachmentStream;
						
						// A caller's attachment stream is rewound, so it is always sent from its
						// start.
						InputAttachmentStream.Position = 0;
						
						// The last argument is true only for streams created in this loop, not for
						// the caller's AttachmentStream.
						int Index = Writers.AddContentStream(FAttachmentContentId, FAttachmentContentType, InputAttachmentStream, InputAttachmentStream != FAttachmentStream);
						TElHTTPMultipartWriterPart Writer = Writers[Index];
						Writer.Filename = FAttachmentFilename;
						Writer.ContentDescription = FAttachmentContentDescription;
						if (Added) break;
					} while (true);
					OnPrepareHTTPSClientBeforeSend();
					System.IO.Stream OutStream = new System.IO.MemoryStream();
					try
					{
						FHTTPSClient.OutputStream = OutStream;
						// Called a second time so the headers hold after
						// OnPrepareHTTPSClientBeforeSend, as in SendMessage.
						SOAPClient_PrepareRequest();
						CallDebugNotification(0, "SOAPClient.BeforeSendMessageWithAttachments.HTTPSClient", FHTTPSClient);
						CallDebugNotification(0, "SOAPClient.BeforeSendMessageWithAttachments.HTTPMultipartWriterList", Writers);
						// The root part is identified by AttachmentContentID, and RelatedStartInfo
						// and relatedType fill the multipart/related start-info and type.
						FHTTPSClient.PostMultipart(URL, TSBHTTPMultipartMode.hmpRelated, AttachmentContentID, FRelatedStartInfo, relatedType, Writers);
						CallDebugNotification(0, "SOAPClient.AfterSendMessageWithAttachments.HTTPSClient", FHTTPSClient);
						SOAPClient_ProcessReply();
					} finally {
						OnHTTPSClientPostFinished();
						FHTTPSClient.Close(true);
						FHTTPSClient.OutputStream = null;
						object vOutStream = OutStream;
						SBUtils.Unit.FreeAndNil(ref vOutStream);
						OutStream = (System.IO.Stream)vOutStream;
					}
				} finally {
					object vInStream = InStream; 
					SBUtils.Unit.FreeAndNil(ref vInStream);
					InStream = (System.IO.Stream)vInStream;
					object vWriters = Writers; 
					SBUtils.Unit.FreeAndNil(ref vWriters);
					Writers = (TElHTTPMultipartWriterList)vWriters;
				}
			} catch (EElSOAPClientError) {
				// Same error handling as SendMessage.
				throw;
			} catch (System.Exception E) {
				ComponentUtils.ExceptionOccurred(E, "Failed to send the message");
			}
		}
		
		#region Attributes

		public string InputFile 
		{
			get
			{
				return GetInputFile();
			}
			
			set
			{
				SetInputFile(value);
			}
		}

		public string OutputFile 
		{
			get
			{
				return GetOutputFile();
			}
			
			set
			{
				SetOutputFile(value);
			}
		}

		public string AttachmentFile 
		{
			get
			{
				return GetAttachmentFile();
			}
			
			set
			{
				SetAttachmentFile(value);
			}
		}

		public string OutputAttachmentFile 
		{
			get
			{
				return GetOutputAttachmentFile();
			}
			
			set
			{
				SetOutputAttachmentFile(value);
			}
		}

		public System.IO.Stream InputStream 
		{
			get
			{
				return GetInputStream();
			}
			
			set
			{
				SetInputStream(value);
			}
		}

		public System.IO.Stream OutputStream 
		{
			get
			{
				return GetOutputStream();
			}
			
			set
			{
				SetOutputStream(value);
			}
		}

		public System.IO.Stream AttachmentStream 
		{
			get
			{
				return GetAttachmentStream();
			}
			
			set
			{
				SetAttachmentStream(value);
			}
		}

		public System.IO.Stream OutputAttachmentStream 
		{
			get
			{
				return GetOutputAttachmentStream();
			}
			
			set
			{
				SetOutputAttachmentStream(value);
			}
		}

		public byte[] InputBytes 
		{
			get
			{
				return GetInputBytes();
			}
			
			set
			{
				SetInputBytes(value);
			}
		}

		/// <summary>
		/// Read-only; filled by reply processing during a send.
		/// </summary>
		public byte[] OutputBytes 
		{
			get
			{
				return GetOutputBytes();
			}
		}

		public byte[] AttachmentBytes 
		{
			get
			{
				return GetAttachmentBytes();
			}
			
			set
			{
				SetAttachmentBytes(value);
			}
		}

		public byte[] OutputAttachmentBytes 
		{
			get
			{
				return GetOutputAttachmentBytes();
			}
		}

		public string Encoding 
		{
			get
			{
				return GetEncoding();
			}
			
			set
			{
				SetEncoding(value);
			}
		}

		public string MimeType 
		{
			get
			{
				return GetMimeType();
			}
			
			set
			{
				SetMimeType(value);
			}
		}

		public string SOAPAction 
		{
			get
			{
				return GetSOAPAction();
			}
			
			set
			{
				SetSOAPAction(value);
			}
		}
		
		/// <summary>
		/// Reads return the version detected from the last input or reply, which may differ from
		/// the value set.
		/// </summary>
		[SBUtils.SBEnumType("SOAPProtocolVersion")]
		public int SOAPVersion 
		{
			get
			{
				return GetSOAPVersion();
			}
			
			set
			{
				SetSOAPVersion(value);
			}
		}
		
		/// <summary>
		/// Reports how far the last reply was processed, as kept in FSOAPResponseType.
		/// </summary>
		[SBUtils.SBEnumType("SOAPResponseTypeEnum")]
		public int SOAPResponseType 
		{
			get
			{
				return GetSOAPResponseType();
			}
		}

		public string OperationName 
		{
			get
			{
				return GetOperationName();
			}
			
			set
			{
				SetOperationName(value);
			}
		}

		public string OperationNamespaceURI 
		{
			get
			{
				return GetOperationNamespaceURI();
			}
			
			set
			{
				SetOperationNamespaceURI(value);
			}
		}

		public string OperationResponseName 
		{
			get
			{
				return GetOperationResponseName();
			}
		}

		public string OperationResponseNamespaceURI 
		{
			get
			{
				return GetOperationResponseNamespaceURI();
			}
		}

		public string OperationResponseXML 
		{
			get
			{
				return GetOperationResponseXML();
			}
		}

		public string OperationResponseTextContent 
		{
			get
			{
				return GetOperationResponseTextContent();
			}
		}

		public string FaultActor 
		{
			get
			{
				return GetFaultActor();
			}
		}

		public string FaultCode 
		{
			get
			{
				return GetFaultCode();
			}
		}

		public string FaultDetail 
		{
			get
			{
				return GetFaultDetail();
			}
		}

		public string FaultString 
		{
			get
			{
				return GetFaultString();
			}
		}

		#endregion Attributes
	
		#region Events
		
		/// <summary>
		/// Handlers receive the event through the wrapper set in ClassSetEvents, once per
		/// attachment while SendMessageWithAttachments builds its parts.
		/// </summary>
		[SBUtils.SBEvent("BeforeSendAttachment")]
		public event ONFSOAPMessageBeforeAttachmentSendEvent OnBeforeSendAttachment {
			add {
				FOnBeforeSendAttachment = Delegate.Combine(FOnBeforeSendAttachment, value) as ONFSOAPMessageBeforeAttachmentSendEvent;
			}
			remove {
				FOnBeforeSendAttachment = Delegate.Remove(FOnBeforeSendAttachment, value) as ONFSOAPMessageBeforeAttachmentSendEvent;
		  	}
		}
		
		
		/// <summary>
		/// Fires once for each received attachment part, before that part is written out.
		/// </summary>
		[SBUtils.SBEvent("BeforeReceiveAttachment")]
		public event ONFSOAPMessageAfterAttachmentReceiveEvent OnBeforeReceiveAttachment {
			add {
				FOnBeforeReceiveAttachment = Delegate.Combine(FOnBeforeReceiveAttachment, value) as ONFSOAPMessageAfterAttachmentReceiveEvent;
			}
			remove {
				FOnBeforeReceiveAttachment = Delegate.Remove(FOnBeforeReceiveAttachment, value) as ONFSOAPMessageAfterAttachmentReceiveEvent;
		  	}
		}
		
		#endregion Events

		/// <summary>
		/// Returns the shared singleton, so every SOAPClient uses one configuration object.
		/// </summary>
		public override ControlConfigurationBase GetControlConfigurationInstance()
		{
			return SControlConfiguration.Instance;
		}

		public static void ReportCloseDetected(ControlConfigurationBase Config)
		{
		  SBComponent.ReportCloseDetected(Config);
		}

		public static void FinalizeComponent(ControlConfigurationBase Config)
		{
		  SBComponent.FinalizeComponent(Config);
		}
		
		/// <summary>
        /// SOAPClient component configurations
        /// </summary>
		public new class SControlConfiguration : SBHTTPOperation.SControlConfiguration {
	        /// <summary> singleton type instance (for internal usage).</summary>
	        public new static readonly SControlConfiguration Instance = new SControlConfiguration();
	        
			/// <summary>
	        /// Basic constructor
	        /// </summary>
            protected SControlConfiguration() 
	        {
		    }
	    
	        /// <summary>
	        /// Type of the control being configured.
	        /// </summary>
	        public override System.Type GetControlType() {
		        // Tells the configuration framework which control type this configuration builds.
		        return typeof(SOAPClient);	
	        }
	    
	        /// <summary>
	        /// Creates instance of the configured control
	        /// </summary>		
		    /// <param name="Owner">The owner.</param>
            /// <param name="Base">The base.
            /// 
            /// </param>
		    /// <returns> the configured control instance.
            /// 
            /// </returns>
	        public override System.Object Construct(System.Object Owner, System.Object Base) {
	            // Builds a new client; the instance sets its defaults in its constructor.
	            return new SOAPClient(Owner, Base);
	        }
	    
	        /// <summary>
	        /// Reports "Close" for the virtual instance of the configured control.
	        /// </summary>
	        public override void ReportCloseDetected()
	        {
			    // Passes this configuration to the static SOAPClient helper, which forwards it to
			    // SBComponent.
			    SOAPClient.ReportCloseDetected(this);
	        }
	    
	        /// <summary>
	        /// Cleans up changes in the global state made by the control
	        /// </summary>
	        public override void FinalizeComponent()
	        {
			    // Passes this configuration to the static SOAPClient helper, which forwards it to
			    // SBComponent.
			    SOAPClient.FinalizeComponent(this);
	        }
		}
	}
}
