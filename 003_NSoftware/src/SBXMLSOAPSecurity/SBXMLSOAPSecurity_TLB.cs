/*
 * Signs SOAP messages by placing an XML signature inside a SOAP security Signature element in the
 * envelope header. The handler also reads such signatures back. Before a signature is calculated,
 * the actor, mustUnderstand and id settings live in fields. Afterwards they are read and written
 * straight on the wrapper element. Every Sign and InitiateAsyncSign entry point builds the wrapper
 * first, then hands it to the base handler as the parent. The global class registers this handler
 * and the WS-Security handler with the SOAP layer so that incoming signatures can be matched to a
 * handler type.
 */
using System;
using SBBaseClasses;
using SBXMLCore;
using SBXMLSOAP;
using SBXMLSec;
using SBXMLDefs;
using SBUtils;
using SBXMLUtils;
using SBXMLSOAPCore;
using SBXMLTransform;
using SBDC;
using SBDCSec;
using SBX509;
using SBCustomCertStorage;

namespace SBXMLSOAPSecurity
{
	/// <summary>
	/// A SOAP signature handler whose parent element is always its own wrapper in the envelope
	/// header, so overloads that take a caller-supplied parent are rejected.
	/// </summary>
	public class TElXMLSOAPSignatureHandler : TElXMLSOAPBaseSignatureHandler
	{
		/// <summary>
		/// Pending attribute values. They are used only while FCalculated is false, and copied onto
		/// the wrapper when CreateSOAPSignatureElement builds it.
		/// </summary>
		protected string FActor;
		protected string FMustUnderstand;
		protected string FID;

		/// <summary>
		/// Element ids are resolved through the SOAP security id helper rather than a plain id
		/// attribute, so references and the ids they point at agree.
		/// </summary>
		protected override string GetStandardElementId(TElXMLDOMElement Element)
		{
			return SBXMLSOAPCore.__Global.SOAPSecGetElementId(Element);
		}
		protected override void SetStandardElementId(TElXMLDOMElement Element, string Value)
		{
			SBXMLSOAPCore.__Global.SOAPSecSetElementId(Element, Value);
		}
		/// <summary>
		/// Each reference the base creates gets a canonicalization transform appended to its chain,
		/// after any transforms the base already added.
		/// </summary>
		protected override TElXMLReference CreateStandardReference() {
			TElXMLReference Result = base.CreateStandardReference();
			Result.TransformChain.Add(new TElXMLC14NTransform((short)1));
			return Result;
		}
		/// <summary>
		/// After the base resolves what it can, each still-unresolved reference gets a node here. A
		/// reference with an empty URI, when HasURI is set, points at the document root element. A
		/// local-id URI is looked up first under the signature element, then across the whole
		/// envelope.
		/// </summary>
		protected override void ResolveReferences()
		{
			TElXMLReferenceList CurRefList;
			TElXMLReference CurRef;
			string ID = null;
			base.ResolveReferences();
			// Without references there is nothing to resolve, so the method returns early.
			CurRefList = References;
			if (CurRefList == null)
				return;
			for (int I = 0; I < CurRefList.Count; I++)
			{
				CurRef = CurRefList[I];
				if (!CurRef.IsURIResolved())
				{
					// The empty-URI case is checked first; a local-id lookup is tried only when
					// the URI is not empty or HasURI is false.
					if (((CurRef.URI == null) || (CurRef.URI.Length == 0)) && (CurRef.HasURI))
						CurRef.URINode = FXMLElement.OwnerDocument.DocumentElement;
					else if ((SBXMLUtils.__Global.ExtractIdFromLocalURI(CurRef.URI, out ID)) && ((ID != null) && (ID.Length > 0)))
						{
							// The search starts inside the signature's own subtree; the
							// envelope-wide search runs only when that finds nothing.
							CurRef.URINode = SBXMLUtils.__Global.FindElementById(FXMLElement, ID, "http://schemas.xmlsoap.org/soap/security/2000-12");
							if (CurRef.URINode == null)
								CurRef.URINode = SBXMLUtils.__Global.FindElementById(FSOAPMessage.Envelope.XMLElement, ID, "http://schemas.xmlsoap.org/soap/security/2000-12");
						}
				}
			}
			SBUtils.__Global.ReleaseString(ref ID);
		}


		/// <summary>
		/// Builds the wrapper Signature element and appends it as the last child of the envelope
		/// header, creating the header if the envelope has none. It throws when the handler is not
		/// attached to a message with an envelope. The actor and mustUnderstand attributes go in
		/// the envelope's namespace; id is set without a namespace. Each is written only when its
		/// field is non-null and non-empty.
		/// </summary>
		protected TElXMLDOMElement CreateSOAPSignatureElement()
		{
			TElXMLDOMElement Result;
			if ((FSOAPMessage == null) || (FSOAPMessage.Envelope == null))
				throw new EElXMLSOAPSecurityError(729602, "The signature handler is not attached to the envelope");
			if (FSOAPMessage.Envelope.Header == null)
				FSOAPMessage.Envelope.CreateHeader();
			Result = FSOAPMessage.Envelope.XMLElement.OwnerDocument.CreateElementNS("http://schemas.xmlsoap.org/soap/security/2000-12", "SOAP-SEC:Signature");
			FSOAPMessage.Envelope.Header.XMLElement.AppendChild(Result);
			if ((FActor != null) && (FActor.Length > 0))
				Result.SetAttributeNS(FSOAPMessage.Envelope.NamespaceURI, "actor", FActor);
			if ((FMustUnderstand != null) && (FMustUnderstand.Length > 0))
				Result.SetAttributeNS(FSOAPMessage.Envelope.NamespaceURI, "mustUnderstand", FMustUnderstand);
			if ((FID != null) && (FID.Length > 0))
				Result.SetAttribute("id", FID);
			return Result;
		}


		public static bool IsSignatureSupported(TElXMLDOMElement SignatureElement) {			
			return IsSignatureSupportedImpl(MetaClass.Instance, SignatureElement);
 		}

		/// <summary>
		/// Before calculation this returns the stored field. After it, the value comes from the
		/// wrapper element, and an exception is thrown if the element or envelope is missing.
		/// </summary>
		protected string GetActor()
		{
			string Result;
			if (!FCalculated)
				Result = FActor;
			else
			{
				if ((FXMLElement == null) || (FSOAPMessage == null) || (FSOAPMessage.Envelope == null))
					throw new EElXMLSOAPSecurityError(729611, __Global.SSOAPFailedToModifySignatureElement);
				Result = FXMLElement.GetAttributeNS(FSOAPMessage.Envelope.NamespaceURI, "actor");
			}
			return Result;
		}
		
		/// <summary>
		/// Follows the same two-state rule as GetActor: the field before calculation, the wrapper's
		/// mustUnderstand attribute in the envelope namespace after.
		/// </summary>
		protected string GetMustUnderstand()
		{
			string Result;
			if (!FCalculated)
				Result = FMustUnderstand;
			else
			{
				if ((FXMLElement == null) || (FSOAPMessage == null) || (FSOAPMessage.Envelope == null))
					throw new EElXMLSOAPSecurityError(729611, __Global.SSOAPFailedToModifySignatureElement);
				Result = FXMLElement.GetAttributeNS(FSOAPMessage.Envelope.NamespaceURI, "mustUnderstand");
			}
			return Result;
		}

		/// <summary>
		/// Needs only the wrapper element after calculation, because id is a plain attribute with
		/// no envelope namespace.
		/// </summary>
		protected string GetID()
		{
			string Result;
			if (!FCalculated)
				Result = FID;
			else
			{
				if (FXMLElement == null)
					throw new EElXMLSOAPSecurityError(729611, __Global.SSOAPFailedToModifySignatureElement);
				Result = FXMLElement.GetAttribute("id");
			}
			return Result;
		}
		
		/// <summary>
		/// Once calculated, a new actor is written onto the wrapper rather than kept in the field.
		/// So setting Actor after signing changes the header block that was signed.
		/// </summary>
		protected void SetActor(string Value)
		{
			if (!FCalculated)
				FActor = Value;
			else
			{
				if ((FXMLElement == null) || (FSOAPMessage == null) || (FSOAPMessage.Envelope == null))
					throw new EElXMLSOAPSecurityError(729611, __Global.SSOAPFailedToModifySignatureElement);
				FXMLElement.SetAttributeNS(FSOAPMessage.Envelope.NamespaceURI, "actor", Value);
			}
		}

		/// <summary>
		/// Follows the same two-state rule as SetActor, for the mustUnderstand attribute.
		/// </summary>
		protected void SetMustUnderstand(string Value)
		{
			if (!FCalculated)
				FMustUnderstand = Value;
			else
			{
				if ((FXMLElement == null) || (FSOAPMessage == null) || (FSOAPMessage.Envelope == null))
					throw new EElXMLSOAPSecurityError(729611, __Global.SSOAPFailedToModifySignatureElement);
				FXMLElement.SetAttributeNS(FSOAPMessage.Envelope.NamespaceURI, "mustUnderstand", Value);
			}
		}

		/// <summary>
		/// After calculation this writes the wrapper's plain id attribute and needs no envelope.
		/// </summary>
		protected void SetID(string Value)
		{
			if (!FCalculated)
				FID = Value;
			else
			{
				if (FXMLElement == null)
					throw new EElXMLSOAPSecurityError(729611, __Global.SSOAPFailedToModifySignatureElement);
				FXMLElement.SetAttribute("id", Value);
			}
		}


		/// <summary>
		/// New handlers default MustUnderstand to "1". A wrapper built with these defaults carries
		/// mustUnderstand="1" unless the caller changes it before signing.
		/// </summary>
		public TElXMLSOAPSignatureHandler(TSBComponentBase Owner) : base(Owner)
		{
			FActor = SBXMLDefs.__Global.EmptyXMLString;
			FID = SBXMLDefs.__Global.EmptyXMLString;
			FMustUnderstand = "1";
		}
		
		public TElXMLSOAPSignatureHandler() : this(null)
		{}
		
		/// <summary>
		/// Releases the two pending strings before the base tears down.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FActor);
			SBUtils.__Global.ReleaseString(ref FID);
			base.Destroy();
		}

		public static string GetName() {
			return GetNameImpl(MetaClass.Instance);
		}

		/// <summary>
		/// If given the SOAP security wrapper, the method moves along its children until the loop's
		/// test stops. When a child remains, that child, rather than the wrapper, goes to the base
		/// loader. Afterwards FXMLElement is moved up to the parent element, so the handler holds
		/// the wrapper in both cases. The getters and setters then read the wrapper's attributes.
		/// </summary>
		public override void LoadFromXML(TElXMLDOMElement SignatureElement, TElXMLSOAPMessage Msg)
		{
			TElXMLDOMNode SignatureChild;
			// A null element is rejected before anything is inspected.
			if (SignatureElement == null)
				throw new EElXMLSOAPSecurityError(725003, "No XML element available.");
			if ((SignatureElement.LocalName == "Signature") && (SignatureElement.NamespaceURI == "http://schemas.xmlsoap.org/soap/security/2000-12")) {
				SignatureChild = SignatureElement.FirstChild;
				while ((SignatureChild != null) && ((SignatureChild.NodeType != 1) && (SignatureChild.LocalName != "Signature")) && 
					(SignatureChild.NamespaceURI != "http://www.w3.org/2000/09/xmldsig#"))
					SignatureChild = SignatureChild.NextSibling;
				if (SignatureChild != null)
					SignatureElement = (TElXMLDOMElement)SignatureChild;
			}
			base.LoadFromXML(SignatureElement, Msg);
			if ((FXMLElement != null) && (FXMLElement.ParentNode is TElXMLDOMElement))
				FXMLElement = FXMLElement.ParentNode as TElXMLDOMElement;
		}
		
		/// <summary>
		/// Restores the same field defaults as the constructor after the base has reset its own
		/// state.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			FActor = SBXMLDefs.__Global.EmptyXMLString;
			FID = SBXMLDefs.__Global.EmptyXMLString;
			FMustUnderstand = "1";
		}

		/// <summary>
		/// Uses no certificate and turns off key and key-value inclusion. It passes through to the
		/// four-argument overload.
		/// </summary>
		public TElDCAsyncState InitiateAsyncSign() {
			return InitiateAsyncSign((TElX509Certificate)null, false, false, 0);
		}

		public TElDCAsyncState InitiateAsyncSign(TElX509Certificate Certificate) {
			return InitiateAsyncSign(Certificate, true);
		}

		public TElDCAsyncState InitiateAsyncSign(TElX509Certificate Certificate, bool  IncludeKey) {
			return InitiateAsyncSign(Certificate, IncludeKey, true, 8);
		}

		/// <summary>
		/// Wraps the synchronous Sign between BeginAsyncOperation and EndAsyncOperation.
		/// EndAsyncOperation runs in finally, so the async operation is closed even when Sign
		/// throws; the exception still propagates and no state is returned in that case.
		/// </summary>
		public TElDCAsyncState InitiateAsyncSign(TElX509Certificate Certificate, bool  IncludeKey, bool  IncludeKeyValue, short IncludeDataParams) {
			TElDCAsyncState Result;
			BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
			try {
				Sign(Certificate, IncludeKey, IncludeKeyValue, IncludeDataParams);
			}
			finally {
				Result = EndAsyncOperation();
			}
			return Result;
		}

		public TElDCAsyncState InitiateAsyncSign(TElCustomCertStorage CertStorage) {
			return InitiateAsyncSign(CertStorage, true);
		}

		public TElDCAsyncState InitiateAsyncSign(TElCustomCertStorage CertStorage, bool  IncludeKey) {
			return InitiateAsyncSign(CertStorage, IncludeKey, true, 8);
		}

		public TElDCAsyncState InitiateAsyncSign(TElCustomCertStorage CertStorage, bool  IncludeKey, bool  IncludeKeyValue, short IncludeDataParams) {
			TElDCAsyncState Result;
			BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
			try {
				Sign(CertStorage, IncludeKey, IncludeKeyValue, IncludeDataParams);
			}
			finally {
				Result = EndAsyncOperation();
			}
			return Result;
		}

		public TElDCAsyncState InitiateAsyncSign(TElXMLKeyInfoData KeyData, short SignatureMethod, bool  IncludeKey) {
			TElDCAsyncState Result;
			BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
			try {
				Sign(KeyData, SignatureMethod, IncludeKey);
			}
			finally {
				Result = EndAsyncOperation();
			}
			return Result;
		}

		/// <summary>
		/// Rejected because this handler chooses its own parent, the header wrapper. Every
		/// ParentElement overload here throws the same error.
		/// </summary>
		public override TElDCAsyncState InitiateAsyncSign(TElXMLDOMElement ParentElement, TElX509Certificate Certificate, bool  IncludeKey, bool IncludeKeyValue, 
			short IncludeDataParams)
		{
			throw new EElXMLSOAPSecurityError(729612, __Global.SSOAPInvalidParametersCombination);
		}
						
		public override TElDCAsyncState InitiateAsyncSign(TElXMLDOMElement ParentElement, TElCustomCertStorage CertStorage, bool IncludeKey, bool IncludeKeyValue, 
			short IncludeDataParams)
		{
			throw new EElXMLSOAPSecurityError(729612, __Global.SSOAPInvalidParametersCombination);
		}
						
		public override TElDCAsyncState InitiateAsyncSign(TElXMLDOMElement ParentElement, TElXMLKeyInfoData KeyData, short SignatureMethod, bool IncludeKey)
		{
			throw new EElXMLSOAPSecurityError(729612, __Global.SSOAPInvalidParametersCombination);
		}
						

		/// <summary>
		/// Same as the parameterless form, but the DC parameters are passed to BeginAsyncOperation.
		/// </summary>
		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars) {
			return InitiateAsyncSign(Pars, (TElX509Certificate)null, false, false, 0);
		}

		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElX509Certificate Certificate) {
			return InitiateAsyncSign(Pars, Certificate, true);
		}

		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElX509Certificate Certificate, bool  IncludeKey) {
			return InitiateAsyncSign(Pars, Certificate, IncludeKey, true, 8);
		}

		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElX509Certificate Certificate, bool  IncludeKey, bool  IncludeKeyValue, short IncludeDataParams) {
			TElDCAsyncState Result;
			BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
			try {
				Sign(Certificate, IncludeKey, IncludeKeyValue, IncludeDataParams);
			}
			finally {
				Result = EndAsyncOperation();
			}
			return Result;
		}

		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElCustomCertStorage CertStorage) {
			return InitiateAsyncSign(Pars, CertStorage, true);
		}

		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElCustomCertStorage CertStorage, bool  IncludeKey) {
			return InitiateAsyncSign(Pars, CertStorage, IncludeKey, true, 8);
		}

		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElCustomCertStorage CertStorage, bool  IncludeKey, bool  IncludeKeyValue, short IncludeDataParams) {
			TElDCAsyncState Result;
			BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
			try {
				Sign(CertStorage, IncludeKey, IncludeKeyValue, IncludeDataParams);
			}
			finally {
				Result = EndAsyncOperation();
			}
			return Result;
		}

		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElXMLKeyInfoData KeyData, short SignatureMethod, bool  IncludeKey) {
			TElDCAsyncState Result;
			BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
			try {
				Sign(KeyData, SignatureMethod, IncludeKey);
			}
			finally {
				Result = EndAsyncOperation();
			}
			return Result;
		}

		public override TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElXMLDOMElement ParentElement, TElX509Certificate Certificate, bool  IncludeKey, bool IncludeKeyValue, 
			short IncludeDataParams)
		{
			throw new EElXMLSOAPSecurityError(729612, __Global.SSOAPInvalidParametersCombination);
		}
						
		public override TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElXMLDOMElement ParentElement, TElCustomCertStorage CertStorage, bool IncludeKey, bool IncludeKeyValue, 
			short IncludeDataParams)
		{
			throw new EElXMLSOAPSecurityError(729612, __Global.SSOAPInvalidParametersCombination);
		}
						
		public override TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElXMLDOMElement ParentElement, TElXMLKeyInfoData KeyData, short SignatureMethod, bool IncludeKey)
		{
			throw new EElXMLSOAPSecurityError(729612, __Global.SSOAPInvalidParametersCombination);
		}
						

		/// <summary>
		/// The AdditionalData overloads forward the caller's bytes to BeginAsyncOperation in place
		/// of an empty array.
		/// </summary>
		public TElDCAsyncState InitiateAsyncSign(TElX509Certificate Certificate, bool  IncludeKey, bool  IncludeKeyValue, short IncludeDataParams, byte[] AdditionalData) {
			TElDCAsyncState Result;
			BeginAsyncOperation(null, AdditionalData);
			try {
				Sign(Certificate, IncludeKey, IncludeKeyValue, IncludeDataParams);
			}
			finally {
				Result = EndAsyncOperation();
			}
			return Result;
		}

		public TElDCAsyncState InitiateAsyncSign(TElCustomCertStorage CertStorage, bool  IncludeKey, bool  IncludeKeyValue, short IncludeDataParams, byte[] AdditionalData) {
			TElDCAsyncState Result;
			BeginAsyncOperation(null, AdditionalData);
			try {
				Sign(CertStorage, IncludeKey, IncludeKeyValue, IncludeDataParams);
			}
			finally {
				Result = EndAsyncOperation();
			}
			return Result;
		}

		public TElDCAsyncState InitiateAsyncSign(TElXMLKeyInfoData KeyData, short SignatureMethod, bool  IncludeKey, byte[] AdditionalData) {
			TElDCAsyncState Result;
			BeginAsyncOperation(null, AdditionalData);
			try {
				Sign(KeyData, SignatureMethod, IncludeKey);
			}
			finally {
				Result = EndAsyncOperation();
			}
			return Result;
		}

		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElX509Certificate Certificate, bool  IncludeKey, bool  IncludeKeyValue, short IncludeDataParams, 
			byte[] AdditionalData) {
			TElDCAsyncState Result;
			BeginAsyncOperation(Pars, AdditionalData);
			try {
				Sign(Certificate, IncludeKey, IncludeKeyValue, IncludeDataParams);
			}
			finally {
				Result = EndAsyncOperation();
			}
			return Result;
		}

		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElCustomCertStorage CertStorage, bool  IncludeKey, bool  IncludeKeyValue, short IncludeDataParams, 
			byte[] AdditionalData) {
			TElDCAsyncState Result;
			BeginAsyncOperation(Pars, AdditionalData);
			try {
				Sign(CertStorage, IncludeKey, IncludeKeyValue, IncludeDataParams);
			}
			finally {
				Result = EndAsyncOperation();
			}
			return Result;
		}

		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElXMLKeyInfoData KeyData, short SignatureMethod, bool IncludeKey, byte[] AdditionalData) {
			TElDCAsyncState Result;
			BeginAsyncOperation(Pars, AdditionalData);
			try {
				Sign(KeyData, SignatureMethod, IncludeKey);
			}
			finally {
				Result = EndAsyncOperation();
			}
			return Result;
		}

		/// <summary>
		/// Includes the key by default; the IncludeKey overload then adds key-value inclusion and
		/// data params 8.
		/// </summary>
		public void Sign(TElX509Certificate Certificate) {
			Sign(Certificate, true);
		}

		public void Sign(TElX509Certificate Certificate, bool IncludeKey) {
			Sign(Certificate, IncludeKey, true, 8);
		}

		/// <summary>
		/// The wrapper is created before signing. If the base signer throws, it is detached from
		/// the header so a failed attempt leaves no empty Signature block behind. The exception is
		/// then rethrown unchanged.
		/// </summary>
		public void Sign(TElX509Certificate Certificate, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams) {
			TElXMLDOMElement FSignatureElement = CreateSOAPSignatureElement();
			try {
				base.Sign(FSignatureElement, Certificate, IncludeKey, IncludeKeyValue, IncludeDataParams);
			}
			catch (Exception) {
				FSignatureElement.ParentNode.RemoveChild(FSignatureElement);
				throw;
			}
		}

		public void Sign(TElCustomCertStorage CertStorage) {
			Sign(CertStorage, true);
		}

		public void Sign(TElCustomCertStorage CertStorage, bool IncludeKey) {
			Sign(CertStorage, IncludeKey, true, 8);
		}

		/// <summary>
		/// Same create, sign and detach-on-failure sequence as the certificate form, with the
		/// signing key taken from a certificate storage.
		/// </summary>
		public void Sign(TElCustomCertStorage CertStorage, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams) {
			TElXMLDOMElement FSignatureElement = CreateSOAPSignatureElement();
			try {
				base.Sign(FSignatureElement, CertStorage, IncludeKey, IncludeKeyValue, IncludeDataParams);
			}
			catch (Exception) {
				FSignatureElement.ParentNode.RemoveChild(FSignatureElement);
				throw;
			}
		}

		/// <summary>
		/// Signs with explicit key data and signature method. It follows the same wrapper cleanup
		/// on failure.
		/// </summary>
		public void Sign(TElXMLKeyInfoData KeyData, short SignatureMethod, bool IncludeKey) {
			TElXMLDOMElement FSignatureElement = CreateSOAPSignatureElement();

			try {
				base.Sign(FSignatureElement, KeyData, SignatureMethod, IncludeKey);
			}
			catch (Exception) {
				FSignatureElement.ParentNode.RemoveChild(FSignatureElement);
				throw;
			}
		}

		/// <summary>
		/// The base parent-element signing entry points are closed off, so callers must use the
		/// overloads that build the wrapper.
		/// </summary>
		public override void Sign(TElXMLDOMElement ParentElement, TElX509Certificate Certificate, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams)
		{
			throw new EElXMLSOAPSecurityError(729612, __Global.SSOAPInvalidParametersCombination);
		}
						
		public override void Sign(TElXMLDOMElement ParentElement, TElCustomCertStorage CertStorage, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams)
		{
			throw new EElXMLSOAPSecurityError(729612, __Global.SSOAPInvalidParametersCombination);
		}
						
		public override void Sign(TElXMLDOMElement ParentElement, TElXMLKeyInfoData KeyData, short SignatureMethod, bool IncludeKey)
		{
			throw new EElXMLSOAPSecurityError(729612, __Global.SSOAPInvalidParametersCombination);
		}
						
		
		/// <summary>
		/// The ID, Actor and MustUnderstand properties route through the two-state getters and
		/// setters. Their meaning shifts from pending settings to live element attributes once the
		/// signature is calculated.
		/// </summary>
		public string ID
		{
			get { return GetID(); }
			set { SetID(value); }
		}
		public string Actor
		{
			get { return GetActor(); }
			set { SetActor(value); }
		}
		public string MustUnderstand
		{
			get { return GetMustUnderstand(); }
			set { SetMustUnderstand(value); }
		}
		/// <summary>
		/// Returns the shared metaclass singleton for the SOAP layer's handler registry.
		/// </summary>
		public override TElXMLSOAPCustomSignatureHandler.MetaClass GetMetaClass() { return MetaClass.Instance; }

		/// <summary>
		/// Accepts either the SOAP security wrapper itself or an element whose parent is that
		/// wrapper. This matches both forms that LoadFromXML handles. A null element gives false
		/// rather than an exception.
		/// </summary>
		public static bool IsSignatureSupportedImpl(TElXMLSOAPCustomSignatureHandler.MetaClass Meta, TElXMLDOMElement SignatureElement) {
			if (SignatureElement == null)
				return false;
			if ((SignatureElement.ParentNode is TElXMLDOMElement) && (SignatureElement.ParentNode.LocalName == "Signature") &&
				(SignatureElement.ParentNode.NamespaceURI == "http://schemas.xmlsoap.org/soap/security/2000-12"))
				return true;
			return (SignatureElement.LocalName == "Signature") && (SignatureElement.NamespaceURI == "http://schemas.xmlsoap.org/soap/security/2000-12");
		}

		/// <summary>
		/// The name is constant for this handler type.
		/// </summary>
		public static string GetNameImpl(TElXMLSOAPCustomSignatureHandler.MetaClass Meta) {
			return "SOAP Signature Handler";
		}

		/// <summary>
		/// A class-level descriptor registered with the SOAP layer. It lets the registry test
		/// elements and create handlers without an existing instance.
		/// </summary>
		public new class MetaClass : TElXMLSOAPBaseSignatureHandler.MetaClass
		{
			/// <summary>
			/// Holds the single instance used for registration, unregistration and GetMetaClass;
			/// the constructor is protected, so no other instance is made from outside.
			/// </summary>
			public static readonly MetaClass Instance = new MetaClass();

			protected MetaClass() { }

			public override Type ActualType() { return typeof(TElXMLSOAPSignatureHandler); }

			/// <summary>
			/// Delegates to the static implementation so instance and metaclass checks give the
			/// same answer.
			/// </summary>
			protected internal override bool IsSignatureSupported(TElXMLDOMElement SignatureElement) { 
				return TElXMLSOAPSignatureHandler.IsSignatureSupportedImpl(this, SignatureElement);
			}

			/// <summary>
			/// A factory used by the registry. The parameterless form gives a handler with a null
			/// owner.
			/// </summary>
			public override object @new(TSBComponentBase Owner)
			{
				return new TElXMLSOAPSignatureHandler(Owner);
			}

			public override object @new() { return new TElXMLSOAPSignatureHandler(); }

			public override string GetName() {
				return TElXMLSOAPSignatureHandler.GetNameImpl(this);
			}
		}
	}
	/// <summary>
	/// Holds message texts, aliases of the certificate embedding modes, and the one-time
	/// registration of the signature handlers.
	/// </summary>
	public class __Global { 
	internal const string SSOAPFailedToModifySignatureElement = "Failed to modify signature element";
	internal const string SSOAPInvalidParametersCombination = "This combination of parameters could not be used for this signature handler";
	internal const string SSOAPFailedToChangeSecurityHeaderBlock = "Failed to change security header block for calculated signature";

    /// <summary>
    /// Re-exports the enum values under short names; each constant equals the matching
    /// TSBXMLWSSEmbedCertificate member.
    /// </summary>
    public const  TSBXMLWSSEmbedCertificate InSignature = TSBXMLWSSEmbedCertificate.InSignature;
    public const  TSBXMLWSSEmbedCertificate InBinarySecurityToken = TSBXMLWSSEmbedCertificate.InBinarySecurityToken;
    public const  TSBXMLWSSEmbedCertificate InSignedBinarySecurityToken = TSBXMLWSSEmbedCertificate.InSignedBinarySecurityToken;
    public const  TSBXMLWSSEmbedCertificate InBinarySecurityTokenAndSignature = TSBXMLWSSEmbedCertificate.InBinarySecurityTokenAndSignature;
    public const  TSBXMLWSSEmbedCertificate None = TSBXMLWSSEmbedCertificate.None;

    internal static bool Initialized = false;

    /// <summary>
    /// The flag is set before registration, so repeated calls register the handlers only once.
    /// </summary>
    public static void Initialize()
    {
      if (Initialized) return;
      Initialized = true;
      SBXMLSOAPSecurity.__Global.InternalInitialize();
    }

    /// <summary>
    /// Registers this handler and the WS-Security handler with the SOAP layer, in that order.
    /// </summary>
    internal static void InternalInitialize()
    {
        SBXMLSOAP.__Global.RegisterSecurityHandler(TElXMLSOAPSignatureHandler.MetaClass.Instance);
        SBXMLSOAP.__Global.RegisterSecurityHandler(TElXMLWSSSignatureHandler.MetaClass.Instance);
    }

    /// <summary>
    /// Unregisters the same two handlers. It does not clear Initialized, so a later Initialize call
    /// will not register them again.
    /// </summary>
    internal static void InternalFinalize()
    {
      SBXMLSOAP.__Global.UnregisterSecurityHandler(TElXMLSOAPSignatureHandler.MetaClass.Instance);
      SBXMLSOAP.__Global.UnregisterSecurityHandler(TElXMLWSSSignatureHandler.MetaClass.Instance);
    }
  }
  /// <summary>
  /// Exposes the global members through an empty subclass.
  /// </summary>
  public class Unit : __Global { }

}
