using SBBaseClasses;
using SBLists;
using SBXMLCore;
using SBXMLSOAPCore;
using SBXMLWSSCore;
using SBDC;
namespace SBXMLSOAP
{
	/// <summary>
	/// Represents encrypted and/or signed SOAP message.
	/// </summary>
	public class TElXMLSOAPMessage : TSBControlBase
	{
		/// <summary>
		/// SOAP envelope.
		/// </summary>
		private TElXMLSOAPEnvelope FEnvelope;
		/// <summary>
		/// Signature handlers for the signatures included in the message.
		/// </summary>
		private ArrayList FSignatureHandlers;
		/// <summary>
		/// Signatures the message owns.
		/// </summary>
		private ArrayList FOwnSignatureHandlers;
		/// <summary>
		/// Security headers embedded into the message.
		/// </summary>
		private ArrayList FSecurityHeaders;
		/// <summary>
		/// Finds every ds:Signature element at any depth of the envelope, not only in the header,
		/// and wraps each in a handler that the message owns.
		/// </summary>
		private void ExtractSignatures()
		{
			// Extraction needs a loaded envelope element; this is the same check the public
			// methods run before touching the envelope.
			if ((FEnvelope == null) || (FEnvelope.XMLElement == null))
			{
				throw new EElXMLSOAPError(729105, "SOAP message is not loaded");
			}
			TElXMLNamespaceMap Namespaces = new TElXMLNamespaceMap();
			try
			{
				Namespaces.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
				TElXMLNodeSet Signatures = FEnvelope.XMLElement.SelectNodes(
					"//ds:Signature", Namespaces);
				try
				{
					// The guard before the do-while skips the loop when the node set is empty;
					// without it the body would run once with index 0.
					int  index = 0;
					if (index <= (Signatures.Count - 1))
					{
						do
						{
							if ((Signatures.get_NodeDefault(index) as TElXMLDOMElement) != null)
							{
								// Picks a handler registered for this kind of signature, falling
								// back to the base handler so that unknown signatures are still
								// listed.
								TElXMLSOAPCustomSignatureHandler handler = 
									__Global.GetSOAPSignatureHandler(Signatures.get_NodeDefault(index) as TElXMLDOMElement);
								if (handler == null)
								{
									handler = new TElXMLSOAPBaseSignatureHandler(null);
								}
								// If loading fails, the new handler is freed and the error is
								// passed on. Handlers already added stay in both lists until the
								// next Clear.
								try
								{
									handler.LoadFromXML(Signatures.get_NodeDefault(index) as TElXMLDOMElement, this);
									FSignatureHandlers.Add(handler);
									// Loaded handlers go into both lists, so Clear frees them
									// together with the message.
									FOwnSignatureHandlers.Add(handler);
								}
								catch
								{
									object tmp0 = handler;
									SBUtils.__Global.FreeAndNil(ref tmp0);
									handler = (TElXMLSOAPCustomSignatureHandler)tmp0;
									throw;
								}
							}
						}
						while (index++ != (Signatures.Count - 1));
					}
				}
				finally
				{
					// The node set and namespace map are local helpers and are freed on every
					// path, including when a handler fails to load.
					object tmp1 = Signatures;
					SBUtils.__Global.FreeAndNil(ref tmp1);
					Signatures = (TElXMLNodeSet)tmp1;
				}
			}
			finally
			{
				object tmp2 = Namespaces;
				SBUtils.__Global.FreeAndNil(ref tmp2);
				Namespaces = (TElXMLNamespaceMap)tmp2;
			}
		}

		/// <summary>
		/// Collects only header blocks named Security in the WS-Security 1.0 secext namespace.
		/// Other header blocks are left alone. A missing header is not an error and leaves the list
		/// empty.
		/// </summary>
		private void ExtractSecurityHeaders()
		{
			if ((FEnvelope == null) || (FEnvelope.XMLElement == null))
			{
				throw new EElXMLSOAPError(729105, "SOAP message is not loaded");
			}
			if (FEnvelope.Header == null)
			{
				return;
			}
			int  index, stop;
			stop = (FEnvelope.Header.BlockCount - 1);
			for (index = 0; index <= stop; ++index)
			{
				TElXMLDOMElement Element = FEnvelope.Header[index].XMLElement;
				if ((Element != null) 
					&& (Element.LocalName == "Security") 
					&& (Element.NamespaceURI == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd"))
				{
					TElXMLWSSESecurity Security = new TElXMLWSSESecurity();
					// The header object is owned by the message and freed in Clear; on a load
					// failure it is freed here and the error is passed on.
					try
					{
						Security.LoadFromHeaderBlock(FEnvelope.Header[index]);
						FSecurityHeaders.Add(Security);
					}
					catch
					{
						object tmp0 = Security;
						SBUtils.__Global.FreeAndNil(ref tmp0);
						Security = (TElXMLWSSESecurity)tmp0;
						throw;
					}
				}
			}
		}
		
		/// <summary>
		/// Access method for the SOAPVersion property.
		/// </summary>
		/// <returns>SOAP version used by the message.</returns>
		/// <remarks>
		/// The message must be loaded via LoadFromXML method or the envelope
		/// must be created before accessing this property.
		/// </remarks>
		protected short GetSOAPVersion()
		{
			// Only the envelope object is checked here, not its element, so the version can be
			// read as soon as an envelope exists.
			if (FEnvelope == null)
			{
				throw new EElXMLSOAPError(729105, "SOAP message is not loaded");
			}
			short Result = FEnvelope.SOAPVersion;
			return Result;
		}
		
		/// <summary>
		/// Access method for the IsSigned property.
		/// </summary>
		/// <returns>True if at least one signature is attached to the message.</returns>
		protected bool GetIsSigned()
		{
			// Counts every handler in the list, including ones added through AddSignature that
			// have not been calculated yet.
			bool Result = this.SignatureHandlerCount > 0;
			return Result;
		}
		
		/// <summary>
		/// Access method for the SignatureHandlerCount property.
		/// </summary>
		/// <returns>The number of signature handlers.</returns>
		protected int GetSignatureHandlerCount()
		{
			int Result = FSignatureHandlers.Count;
			return Result;
		}
		
		/// <summary>
		/// Access method for the SecurityHeaderCount property.
		/// </summary>
		/// <returns>The number of security headers available.</returns>
		protected int GetSecurityHeaderCount()
		{
			int Result = FSecurityHeaders.Count;
			return Result;
		}
		
		/// <summary>
		/// Access method for the SignatureHandlers default property.
		/// </summary>
		/// <param name="Index">Index of the signature handler to return.</param>
		/// <returns>Signature handler with the specified index.</returns>
		protected TElXMLSOAPCustomSignatureHandler GetSignatureHandler(int Index)
		{
			TElXMLSOAPCustomSignatureHandler Result;
			if ((Index >= 0) && (Index < FSignatureHandlers.Count))
			{
				Result = FSignatureHandlers[Index] as TElXMLSOAPCustomSignatureHandler;
			}
			else
			{
				throw new EElXMLSOAPError(724995, "Index out of bounds ({0}).", Index);
			}
			return Result;
		}
		
		/// <summary>
		/// Access method for the SecurityHeaders property.
		/// </summary>
		/// <param name="Index">Zero-based index of the header to process.</param>
		/// <returns>Security header at the specified position.</returns>
		protected TElXMLWSSESecurity GetSecurityHeader(int Index)
		{
			TElXMLWSSESecurity Result;
			if ((Index >= 0) && (Index < FSecurityHeaders.Count))
			{
				Result = FSecurityHeaders[Index] as TElXMLWSSESecurity;
			}
			else
			{
				throw new EElXMLSOAPError(724995, "Index out of bounds ({0}).", Index);
			}
			return Result;
		}
		
		/// <summary>
		/// Default constructor.
		/// </summary>
		public TElXMLSOAPMessage(TSBComponentBase AOwner) : base()
		{
			// The lists are created here and freed only in Destroy; Clear empties them but keeps
			// them for reuse.
			FSignatureHandlers = new ArrayList();
			FOwnSignatureHandlers = new ArrayList();
			FSecurityHeaders = new ArrayList();
			FEnvelope = null;
		}
		public TElXMLSOAPMessage() : this(null)
		{
		}
		
		/// <summary>
        /// Destroys the object and all it's sub-objects.
		/// </summary>
		/// <remarks>
		/// This method should be explicitly called by your code, before the last reference
        /// to the object falls out of scope.
		/// </remarks>
		public override void Destroy()
		{
			{
				// Clear runs first so that owned handlers and headers are freed while the lists
				// that hold them still exist.
				this.Clear();
				object tmp0 = FSignatureHandlers;
				SBUtils.__Global.FreeAndNil(ref tmp0);
				FSignatureHandlers = (ArrayList)tmp0;
				tmp0 = FOwnSignatureHandlers;
				SBUtils.__Global.FreeAndNil(ref tmp0);
				FOwnSignatureHandlers = (ArrayList)tmp0;
				tmp0 = FSecurityHeaders;
				SBUtils.__Global.FreeAndNil(ref tmp0);
				FSecurityHeaders = (ArrayList)tmp0;
			}
			base.Destroy();
		}
		
		/// <summary>
		/// Clears the message.
		/// </summary>
		/// <remarks>
		/// This method clears all the envelope structures from the message. It doesn't delete neither
		/// the DOM element nor the underlying DOM document, so they are to be cleared manually when
		/// necessary.
		/// </remarks>
		public void Clear()
		{
			// Frees the envelope wrapper only. The DOM element and document stay in place.
			int  index;
			{
				object tmp0 = FEnvelope;
				SBUtils.__Global.FreeAndNil(ref tmp0);
				FEnvelope = (TElXMLSOAPEnvelope)tmp0;
			}
			// Only owned handlers are freed. Caller-owned handlers are just dropped from
			// FSignatureHandlers and remain usable by their owner.
			int stop = (FOwnSignatureHandlers.Count - 1);
			for (index = 0; index <= stop; ++index)
			{
				((TElXMLSOAPCustomSignatureHandler)(FOwnSignatureHandlers[index])).Free();
				FOwnSignatureHandlers[index] = null;
			}
			FOwnSignatureHandlers.Clear();
			FSignatureHandlers.Clear();
			stop = (FSecurityHeaders.Count - 1);
			for (index = 0; index <= stop; ++index)
			{
				((TElXMLWSSESecurity)(FSecurityHeaders[index])).Free();
				FSecurityHeaders[index] = null;
			}
			FSecurityHeaders.Clear();
		}
		/// <summary>
		/// Creates a new SOAP envelope within the specified XML document.
		/// </summary>
		/// <param name="Document">XML document to add the envelope to.</param>
		/// <param name="Version">SOAP message version (1 - 1.1, 2 - 1.2).</param>
		/// <remarks>
		/// The method creates an envelope within the document. The Envelope element has the default namespace (either SOAP 1.1 or 1.2).
		/// </remarks>
		public void CreateEnvelope(TElXMLDOMDocument Document, short Version)
		{
			TElXMLSOAPMessage Self = this;
			// Version 1 gets the SOAP 1.1 prefix; any other value is treated as 1.2.
			if (Version == 1)
			{
				Self.CreateEnvelope(Document, Version, "SOAP-ENV");
			}
			else
			{
				Self.CreateEnvelope(Document, Version, "env");
			}
		}
		/// <summary>
		/// Creates a new SOAP envelope within the specified XML document.
		/// </summary>
		/// <param name="Document">XML document to add the envelope to.</param>
		/// <param name="Version">SOAP message version (1 - 1.1, 2 - 1.2).</param>
		/// <param name="SOAPPrefix">Namespace prefix to use in envelope header.</param>
		public void CreateEnvelope(TElXMLDOMDocument Document, short Version, string SOAPPrefix)
		{
			TElXMLSOAPMessage Self = this;
			// Clear runs before the checks, so even a call that throws leaves the message empty.
			Self.Clear();
			if (Document == null)
			{
				throw new EElXMLSOAPError(725002, "No XML document available.");
			}
			// The envelope has to become the root, so a document that already has a root element
			// is rejected.
			if (Document.DocumentElement != null)
			{
				throw new EElXMLSOAPError(729099, "The XML document already contains a DocumentElement");
			}
			FEnvelope = new TElXMLSOAPEnvelope(Document, Version, "");
			// Any version other than 1 gets the SOAP 1.2 namespace.
			if (Version == 1)
			{
				SBXMLUtils.__Global.AddPrefixes(FEnvelope.XMLElement, SOAPPrefix, "http://schemas.xmlsoap.org/soap/envelope/");
			}
			else
			{
				SBXMLUtils.__Global.AddPrefixes(FEnvelope.XMLElement, SOAPPrefix, SBXMLDefs.__Global.xmlSOAPEnvelopeNamespace_v1_2.DefaultVersion);
			}
		}
		
		/// <summary>
		/// Creates a new SOAP envelope within the specified XML element. 
		/// </summary>
		/// <param name="ParentElement">XML document element of the message.</param>
		/// <param name="Version">SOAP version used in creation of the message.</param>
		/// <remarks>
		/// This method creates a new SOAP envelope within the specified element. The Envelope element will have the SOAP 1.1 or 1.2 namespace as default.
		/// </remarks>
		public void CreateEnvelope(TElXMLDOMElement ParentElement, short Version)
		{
			TElXMLSOAPMessage Self = this;
			if (Version == 1)
			{
				Self.CreateEnvelope(ParentElement, Version, "SOAP-ENV");
			}
			else
			{
				Self.CreateEnvelope(ParentElement, Version, "env");
			}
		}
		
		/// <summary>
		/// Creates a new SOAP envelope within the specified XML element. 
		/// </summary>
		/// <param name="ParentElement">XML document element of the message.</param>
		/// <param name="Version">SOAP version used in creation of the message.</param>
		/// <param name="SOAPPrefix">Namespace prefix to use in envelope headers.</param>
		public void CreateEnvelope(TElXMLDOMElement ParentElement, short Version, string SOAPPrefix)
		{
			TElXMLSOAPMessage Self = this;
			// As with the document overload, the previous state is dropped before validation.
			Self.Clear();
			if (ParentElement == null)
			{
				throw new EElXMLSOAPError(725003, "No XML element available.");
			}
			FEnvelope = new TElXMLSOAPEnvelope(ParentElement, Version, "");
			if (Version == 1)
			{
				SBXMLUtils.__Global.AddPrefixes(FEnvelope.XMLElement, SOAPPrefix, "http://schemas.xmlsoap.org/soap/envelope/");
			}
			else
			{
				SBXMLUtils.__Global.AddPrefixes(FEnvelope.XMLElement, SOAPPrefix, SBXMLDefs.__Global.xmlSOAPEnvelopeNamespace_v1_2.DefaultVersion);
			}
		}
		
		/// <summary>
		/// Loads a SOAP message from the envelope element.
		/// </summary>
		/// <param name="Element">SOAP envelope element (this element is to be the DOM document root or DocumentElement).</param>
		public void LoadFromXML(TElXMLDOMElement Element)
		{
			TElXMLSOAPMessage Self = this;
			// The message is cleared before validation; after a failed load it is empty or only
			// partly loaded.
			Self.Clear();
			if (Element == null)
			{
				throw new EElXMLSOAPError(725003, "No XML element available.");
			}
			if (Element.LocalName != "Envelope")
			{
				throw new EElXMLSOAPError(725009, "Invalid XML element.");
			}
			
			short version;
			// The namespace decides the version: 1 for SOAP 1.1, 2 for SOAP 1.2. Anything else is
			// rejected even when the local name is Envelope.
			if (Element.NamespaceURI == "http://schemas.xmlsoap.org/soap/envelope/")
			{
				version = 1;
			}
			else if (SBXMLDefs.__Global.xmlSOAPEnvelopeNamespace_v1_2.IsEqual(Element.NamespaceURI))
			{
				version = 2;
			}
			else
			{
				throw new EElXMLSOAPError(725009, "Invalid XML element.");
			}
			
			FEnvelope = new TElXMLSOAPEnvelope(version, Element.NamespaceURI);
			FEnvelope.LoadFromXML(Element);
			
			// Security headers are read before signatures; both need the envelope loaded just
			// above.
			Self.ExtractSecurityHeaders();
			Self.ExtractSignatures();
		}
		
		/// <summary>
		/// Loads the message from an XML document.
		/// </summary>
		/// <param name="Document">XML Document object to use.</param>
		/// <remarks>
		/// This method loads the message from an XML document. The document must contain the
		/// SOAP envelope as the root element, so the message is loaded from the DocumentElement
		/// property.
		/// </remarks>
		public void LoadFromXML(TElXMLDOMDocument Document)
		{
			TElXMLSOAPMessage Self = this;
			// Clear here gives a null document the same outcome as a null element in the element
			// overload.
			if (Document == null)
			{
				Self.Clear();
				throw new EElXMLSOAPError(725002, "No XML document available.");
			}
			Self.LoadFromXML(Document.DocumentElement);
		}

		/// <summary>
		/// Completes the asynchronous signing operation.
		/// </summary>
		/// <param name="Handler">The signature handler performing the operation.</param>
		/// <param name="State">The async state holding the signature data.</param>
		public void CompleteAsyncSign(TElXMLSOAPCustomSignatureHandler Handler, TElDCAsyncState State)
		{
			// Passes the state to the handler unchanged; the handler does not need to be in this
			// message's list.
			Handler.CompleteAsyncSign(State);
		}

		
		/// <summary>
		/// Adds a signature to the message.
		/// </summary>
		/// <param name="Handler">The signature handler containing the signature to add.</param>
		/// <returns>Index of the signature.</returns>
		/// <remarks>
		/// The signature is owned by the caller, i.e. will not be destroyed when the message is
		/// destroyed.
		/// </remarks>
		public int AddSignature(TElXMLSOAPCustomSignatureHandler Handler)
		{
			TElXMLSOAPMessage Self = this;
			int Result = Self.AddSignature(Handler, false);
			return Result;
		}
		
		/// <summary>
		/// Adds a signature to the message.
		/// </summary>
		/// <param name="Handler">The signature handler containing the signature to add.</param>
		/// <param name="OwnHandler">True if the message is to own this signature handler.</param>
		/// <returns>The signature index.</returns>
		/// <remarks>
		/// If this parameter is set to True, the signature handler will be destroyed when the
		/// message is destroyed or cleared and the object should not be used after the call to
		/// AddSignature.
		/// </remarks>
		public int AddSignature(TElXMLSOAPCustomSignatureHandler Handler, bool OwnHandler)
		{
			if ((FEnvelope == null) || (FEnvelope.XMLElement == null))
			{
				throw new EElXMLSOAPError(729105, "SOAP message is not loaded");
			}
			// Signing is allowed when no SwS license key is set or when that key includes package
			// 4; otherwise the call throws.
			SBUtils.__Global.CheckLicenseKey();
			if (!SBUtils.__Global.SwSLicenseKeySet() || SBUtils.__Global.SwSPackageIncluded(4))
			{
				// Reset runs before the handler is attached, so any state it held before is
				// dropped.
				Handler.Reset();
				Handler.FSOAPMessage = this;
				// The returned index is the handler's position in FSignatureHandlers and can be
				// used with the SignatureHandlers indexer.
				int Result = FSignatureHandlers.Add(Handler);
				if (OwnHandler)
				{
					FOwnSignatureHandlers.Add(Handler);
				}
				return Result;
			}
			else
			{
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
		}
		
		/// <summary>
		/// Removes the signature from the collection.
		/// </summary>
		/// <param name="Index">Index of the signature to remove.</param>
		public void RemoveSignature(int Index)
		{
			// Going through the indexer means a bad index throws before anything is changed.
			TElXMLSOAPCustomSignatureHandler Handler = this[Index];
			// Only a calculated signature has an element in the document to detach; an
			// uncalculated handler is just dropped from the list.
			if (Handler.IsCalculated &&	(Handler.XMLElement != null) && (Handler.XMLElement.ParentNode != null))
			{
				Handler.XMLElement.ParentNode.RemoveChild(Handler.XMLElement);
			}
			FSignatureHandlers.RemoveAt(Index);
			// The handler is freed only if the message owns it; caller-owned handlers survive
			// removal.
			int idx = FOwnSignatureHandlers.IndexOf(Handler);
			if (idx >= 0)
			{
				FOwnSignatureHandlers.RemoveAt(idx);
				object tmp0 = Handler;
				SBUtils.__Global.FreeAndNil(ref tmp0);
				Handler = (TElXMLSOAPCustomSignatureHandler)tmp0;
			}
		}
		
		/// <summary>
		/// Add a security header to the message.
		/// </summary>
		/// <returns>Index of the new header in the header collection.</returns>
		public int AddSecurityHeader()
		{
			if ((FEnvelope == null) || (FEnvelope.XMLElement == null))
			{
				throw new EElXMLSOAPError(729105, "SOAP message is not loaded");
			}
			// A header block is created on demand, so a new envelope without a header can still
			// get a security header.
			if (FEnvelope.Header == null)
			{
				FEnvelope.CreateHeader();
			}
			TElXMLWSSESecurity Security = new TElXMLWSSESecurity(FEnvelope.Header.XMLElement);
			// The index comes from the list position, and the header is then registered as a block
			// of the envelope header.
			int Result = FSecurityHeaders.Add(Security);
			Security.HeaderBlock = FEnvelope.Header.LoadBlockFromXML(Security.XMLElement);
			return Result;
		}
		
		/// <summary>
		/// Removes a security header from the message.
		/// </summary>
		/// <param name="Index">Index of the header to remove.</param>
		/// <remarks>
		/// This method will also remove the header element from the envelope, and after that update the
		/// envelope structure accordingly.
		/// </remarks>
		public void RemoveSecurityHeader(int Index)
		{
			TElXMLSOAPMessage Self = this;
			TElXMLWSSESecurity Security = Self.get_SecurityHeaders(Index);
			// Detaches the element from the DOM; the state of the whole message is then rebuilt
			// from the DOM.
			if ((Security.XMLElement != null) && (Security.XMLElement.ParentNode != null))
			{
				Security.XMLElement.ParentNode.RemoveChild(Security.XMLElement);
			}
			// The element is read before LoadFromXML clears the envelope. Reloading frees all
			// owned handlers and headers and drops caller-owned handlers. Any reference or index
			// taken earlier is invalid after this, and signatures still in the DOM come back as
			// new handlers owned by the message.
			Self.LoadFromXML(FEnvelope.XMLElement);
		}
		
		/// <summary>
		/// Access to the envelope structure.
		/// </summary>
		/// <remarks>
		/// This property returns the envelope representation class loaded via LoadFromXML or created via
		/// CreateEnvelope methods.
		/// </remarks>
		public TElXMLSOAPEnvelope Envelope
		{
			get
			{
				// Null until CreateEnvelope or LoadFromXML succeeds, and null again after Clear.
				return FEnvelope;
			}
		}
		
		/// <summary>
		/// Access to the SOAP version.
		/// </summary>
		public short SOAPVersion
		{
			get
			{
				TElXMLSOAPMessage Self = this;
				return Self.GetSOAPVersion();
			}
		}

		/// <summary>
		/// Access to the IsSigned property.
		/// </summary>
		public bool IsSigned
		{
			get
			{
				TElXMLSOAPMessage Self = this;
				return Self.GetIsSigned();
			}
		}
		
		/// <summary>
		/// Access to the SignatureHandlerCount property.
		/// </summary>
		public int SignatureHandlerCount
		{
			get
			{
				TElXMLSOAPMessage Self = this;
				return Self.GetSignatureHandlerCount();
			}
		}
		
		/// <summary>
		/// Access to the SignatureHandlers default property.
		/// </summary>
		/// <param name="Index">Index of the signature handler to return.</param>
		/// <returns>Signature handler with the specified index.</returns>
		[System.Runtime.CompilerServices.IndexerName("SignatureHandlers")]
		public TElXMLSOAPCustomSignatureHandler this[int Index]
		{
			get
			{
				TElXMLSOAPMessage Self = this;
				return Self.GetSignatureHandler(Index);
			}
		}
		
		/// <summary>
		/// Access to the SecurityHeaderCount property.
		/// </summary>
		public int SecurityHeaderCount
		{
			get
			{
				TElXMLSOAPMessage Self = this;
				return Self.GetSecurityHeaderCount();
			}
		}
		
		/// <summary>
		/// Access to the SecurityHeaders property.
		/// </summary>
		/// <param name="Index">Zero-based index of the header to process.</param>
		/// <returns>Security header at the specified position.</returns>
		public TElXMLWSSESecurity get_SecurityHeaders(int Index)
		{
			TElXMLSOAPMessage Self = this;
			return Self.GetSecurityHeader(Index);
		}
	}
}
