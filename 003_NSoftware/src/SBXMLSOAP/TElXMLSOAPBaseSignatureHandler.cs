/*
 * Builds XML-DSig signatures inside a SOAP message and validates them, with one handler object
 * moving from a building state to a loaded state. While building, AddReference records target
 * elements or streams in a private reference list, giving elements an Id when asked. Sign picks
 * key data and a signature method, and InternalSign runs a TElXMLSigner that writes the signature
 * under a parent element. LoadFromXML then reloads that element into a TElXMLVerifier and sets
 * FCalculated, after which References and KeyName read from the verifier and the Validate
 * overloads try keys until one gives a status other than NoKey. The InitiateAsyncSign overloads
 * wrap Sign between BeginAsyncOperation and EndAsyncOperation to return an async state, which
 * CompleteAsyncSign later finishes and reloads.
 */
using System;
using System.Collections.Generic;
using System.IO;
#pragma warning disable 1591

namespace SBXMLSOAP
{
	/// <summary>
	/// Base handler for one XML-DSig signature in a SOAP message: the same instance first collects
	/// references and signs, then, after LoadFromXML, wraps a verifier for the written or received
	/// signature. Subclasses can hook in through the virtual reference, Id, event and
	/// ResolveReferences methods.
	/// </summary>
	public class TElXMLSOAPBaseSignatureHandler : TElXMLSOAPCustomSignatureHandler
	{
		/// <summary>
		/// Verifier for the loaded signature; null until LoadFromXML runs, and freed and recreated
		/// by Reset on every reload.
		/// </summary>
		protected SBXMLSig.TElXMLVerifier FVerifier;
		/// <summary>
		/// References collected before signing; created lazily by GetReferences and freed by Reset,
		/// so a reload drops them in favour of the verifier's list.
		/// </summary>
		protected SBXMLSec.TElXMLReferenceList FReferences;
		/// <summary>
		/// Created once in the constructor and freed only in Destroy; Reset just empties it.
		/// LoadCertificates fills it with the certificates carried in the signature's KeyInfo, and
		/// the parameterless Validate tries them as keys.
		/// </summary>
		protected SBCustomCertStorage.TElCustomCertStorage FCertificates;
		/// <summary>
		/// Result of the last Validate call: the certificate that produced a status other than
		/// NoKey, or null. Each Validate overload clears it and FSignerKeyData before searching.
		/// </summary>
		protected SBX509.TElX509Certificate FSignerCertificate;
		protected SBXMLSec.TElXMLKeyInfoData FSignerKeyData;
		
		/// <summary>
		/// Key name passed to the signer by InternalSign; once a signature is loaded, GetKeyName
		/// reads the verifier's value instead.
		/// </summary>
		protected string FKeyName;
		
		/// <summary>
		/// Digest method for new references and an input for choosing a signature method from a
		/// certificate. It is read when a reference is created, so changing it later does not touch
		/// references already added.
		/// </summary>
		protected short FReferencesDigestMethod;
		
		protected TSBXMLSOAPPrepareSignatureEvent FOnPrepareSignature;
		protected TSBXMLSOAPBeforeSignEvent FOnBeforeSign;
		protected TSBXMLSOAPAfterSignEvent FOnAfterSign;

		/// <summary>
		/// Processor for XAdES properties: a caller-supplied signer while building, or a verifier
		/// created by LoadFromXML. FOwnXAdESProcessor decides whether Reset and SetXAdESProcessor
		/// free it or only drop it.
		/// </summary>
		protected SBXMLAdESIntf.TElXAdESProcessor FXAdESProcessor;
		protected bool FOwnXAdESProcessor;

		// Async stuff
		protected SBDC.TElDCAsyncState FAsyncState;
		
		/// <summary>
		/// While set, InternalSign starts an async signature instead of saving a finished one.
		/// BeginAsyncOperation sets it; EndAsyncOperation and Reset clear it.
		/// </summary>
		protected bool FAsyncMode;
		/// <summary>
		/// Parameters and extra data handed to the signer's InitiateAsyncSign; overloads without
		/// them pass null or an empty array. The state that call returns is kept in FAsyncState,
		/// which Reset leaves alone, so EndAsyncOperation can still return it after Sign reloads
		/// the signature.
		/// </summary>
		protected SBDCSec.TElDCParameters FAsyncPars;
		protected byte[] FAsyncData;
		
		/// <summary>
		/// Builds every element reference added through InternalAddReference, stamping the current
		/// digest method; stream references from AddReference(Stream, string) are built directly
		/// and do not pass through this method.
		/// </summary>
		protected virtual SBXMLSec.TElXMLReference CreateStandardReference()
		{
			SBXMLSec.TElXMLReference Result = new SBXMLSec.TElXMLReference();
			Result.DigestMethod = FReferencesDigestMethod;
			return Result;
		}
		
		/// <summary>
		/// InternalAddReference treats a null or empty result as an element without an Id.
		/// </summary>
		protected virtual string GetStandardElementId(SBXMLCore.TElXMLDOMElement Element)
		{
			string Result = SBXMLUtils.__Global.GetElementId(Element);
			return Result;
		}
		
		/// <summary>
		/// Null elements are rejected with the same 725003 error the AddReference overloads use for
		/// a null wrapper.
		/// </summary>
		protected virtual void SetStandardElementId(SBXMLCore.TElXMLDOMElement Element, string Value)
		{
			if (Element == null)
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(725003, "No XML element available.");

			Element.SetAttribute("Id", Value);
		}
		
		/// <summary>
		/// Copies certificates from every X509Data entry in the loaded signature's KeyInfo into
		/// FCertificates, both the single certificate and any attached storage. It needs FVerifier
		/// to have loaded the signature, which is why LoadFromXML calls it right after Load.
		/// </summary>
		protected virtual void LoadCertificates()
		{
			SBXMLSec.TElXMLKeyInfoX509Data X509Data;
			int i;
			
			for (i = 0; i <= FVerifier.Signature.KeyInfo.Count - 1; i++)
			{
				if (FVerifier.Signature.KeyInfo[i] is SBXMLSec.TElXMLKeyInfoX509Data)
				{
					X509Data = FVerifier.Signature.KeyInfo[i] as SBXMLSec.TElXMLKeyInfoX509Data;
					if (X509Data.Certificate != null)
						FCertificates.Add(X509Data.Certificate, true);

					if (X509Data.CertStorage != null)
						X509Data.CertStorage.ExportTo(FCertificates);
				}
			}
		}
		
		/// <summary>
		/// Empty hook run last in LoadFromXML, after certificates are collected; subclasses can
		/// override it to link the verifier's references to their content before validation.
		/// </summary>
		protected virtual void ResolveReferences()
		{
		}
		
		/// <summary>
		/// Raised after the signer is configured with references, key data and methods, and before
		/// GenerateSignature or GenerateSignatureAsync is called.
		/// </summary>
		protected virtual void DoPrepareSignature(SBXMLSig.TElXMLSigner Signer)
		{
			if (FOnPrepareSignature != null)
				FOnPrepareSignature(this, Signer);
		}
		
		/// <summary>
		/// Raised after signature generation and before the signer saves into the document or
		/// starts the async operation.
		/// </summary>
		protected virtual void DoBeforeSign(SBXMLSig.TElXMLSigner Signer)
		{
			if (FOnBeforeSign != null)
				FOnBeforeSign(this, Signer);
		}
		
		/// <summary>
		/// Raised once Save or the async start has run, while the signer still exists, just before
		/// its signature element is returned.
		/// </summary>
		protected virtual void DoAfterSign(SBXMLSig.TElXMLSigner Signer)
		{
			if (FOnAfterSign != null)
				FOnAfterSign(this, Signer);
		}
		
		/// <summary>
		/// Turns an element into a reference and appends it to References, returning its index. A
		/// root element, whose parent is the document, gets an empty URI, which in XML-DSig refers
		/// to the whole document. Any other element keeps an existing Id; without one it takes
		/// CustomId, then a generated Id if allowed, and otherwise the call throws.
		/// </summary>
		protected int InternalAddReference(SBXMLCore.TElXMLDOMElement Element, string CustomId, 
			bool AutoGenerateId)
		{
			int Result = 0;

		    if (IsCalculated)
		        throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729603, "Cannot sign (signature already calculated)");
		    
            if (Element == null)
                throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(725003, "No XML element available.");

			SBXMLSec.TElXMLReference Ref;
            string ElementId;
            if ((Element.ParentNode is SBXMLCore.TElXMLDOMDocument))
            {
                ElementId = "";
            }
            else
            {
                ElementId = GetStandardElementId(Element);
                // Example: an element with no Id, an empty CustomId, AutoGenerateId true and a
                // random value of 40213 gets Id id-40213 and reference URI #id-40213. A CustomId
                // is used only when the element has no Id of its own.
                if ((ElementId ?? "").Length <= 0)
                {
                    if ((CustomId ?? "").Length > 0)
                        ElementId = CustomId;
                    else if (AutoGenerateId)
                        ElementId = "id-" + SBStrUtils.__Global.IntToStr(SBRandom.__Global.SBRndGenerate(2147483647));
                    else
                        throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729606, "The target element doesn't have an Id");
                    
                    // The Id is written onto the element so the URI fragment can be resolved when
                    // the signature is computed and later verified.
                    SetStandardElementId(Element, ElementId);
                }
                
                // Only element Ids get the fragment prefix; the root case keeps its empty URI.
                ElementId = "#" + ElementId;
            }
            
			Ref = CreateStandardReference();
			Ref.URI = ElementId;
			Ref.URINode = Element;
			Result = References.Add(Ref);
			return Result;
		}
		
		/// <summary>
		/// Runs one TElXMLSigner over the collected references and writes the signature under
		/// ParentElement, returning the new signature element. The signer is given the handler's
		/// reference list and is freed in the finally block on every path, so the element is read
		/// from it before that happens.
		/// </summary>
		protected SBXMLCore.TElXMLDOMElement InternalSign(SBXMLCore.TElXMLDOMElement ParentElement, 
			SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, 
			bool IncludeKey)
		{
			SBXMLSig.TElXMLSigner Signer = null;
			SBXMLCore.TElXMLDOMNode ParentNode;
			try
			{
				Signer = new SBXMLSig.TElXMLSigner(null);
				Signer.CryptoProviderManager = CryptoProviderManager;
				// Only a XAdES signer is attached; after LoadFromXML the processor is a verifier
				// and is skipped here. Qualifying properties are generated when the caller has not
				// supplied them.
				if (FXAdESProcessor is SBXMLAdESIntf.TElXAdESSigner)
				{
					Signer.XAdESProcessor = FXAdESProcessor as SBXMLAdESIntf.TElXAdESSigner;
					if (Signer.XAdESProcessor.QualifyingProperties == null)
						Signer.XAdESProcessor.Generate();
				}

				Signer.References = References;
				// Fixed signature type and canonicalization values used for every signature this
				// handler builds.
				Signer.SignatureType = 4;
				Signer.CanonicalizationMethod = 1;
				Signer.SignatureMethod = SignatureMethod;
				Signer.IncludeKey = IncludeKey;
				Signer.KeyData = KeyData;
				Signer.KeyName = FKeyName;
				// Event order: prepare, then generation, then before-sign, then save or async
				// start, then after-sign.
				DoPrepareSignature(Signer);
				// In async mode nothing is saved with Save: the signer's InitiateAsyncSign gets
				// the stored parameters, ParentNode and extra data, and its returned state is kept
				// for EndAsyncOperation.
				if (FAsyncMode)
					Signer.GenerateSignatureAsync();
				else
					Signer.GenerateSignature();
				
				DoBeforeSign(Signer);
				ParentNode = ParentElement;
				if (FAsyncMode)
					FAsyncState = Signer.InitiateAsyncSign(FAsyncPars, ref ParentNode, FAsyncData);
				else
					Signer.Save(ref ParentNode);
				
				DoAfterSign(Signer);
				return Signer.Signature.XMLElement;
			}
			finally
			{
				object SignerObj = Signer;
				SBUtils.__Global.FreeAndNil(ref SignerObj);
				Signer = (SBXMLSig.TElXMLSigner)SignerObj;
			}
		}
		
		/// <summary>
		/// Maps the verifier's checks to a status using whatever KeyData the caller has set on
		/// FVerifier. A valid signature value is then checked reference by reference, stopping at
		/// the first bad digest. A failed signature check reports NoKey when the verifier still
		/// needs key data, which the Validate overloads treat as the signal to try the next key.
		/// </summary>
		protected TSBXMLSOAPSignatureValidationStatus InternalValidate()
		{
			int i;
			TSBXMLSOAPSignatureValidationStatus Result;
			if (FVerifier.ValidateSignature())
			{
				Result = TSBXMLSOAPSignatureValidationStatus.Valid;
				for (i = 0; i <= FVerifier.References.Count - 1; i++)
				{
					if (!FVerifier.ValidateReference(FVerifier.References[i]))
					{
						Result = TSBXMLSOAPSignatureValidationStatus.InvalidReferenceDigest;
						break;
					}
				}
			}
			else if (FVerifier.KeyDataNeeded)
			{
				Result = TSBXMLSOAPSignatureValidationStatus.NoKey;
			}
			else
			{
				Result = TSBXMLSOAPSignatureValidationStatus.InvalidSignature;
			}
			
			return Result;
		}
		
		/// <summary>
		/// Before a signature is loaded this returns the name set for signing; afterwards it
		/// returns the name read from the loaded signature.
		/// </summary>
		protected string GetKeyName()
		{
			string Result;
			if ((IsCalculated) && (FVerifier != null))
			{
				Result = FVerifier.KeyName;
			}
			else
			{
				Result = FKeyName;
			}
			
			return Result;
		}
		
		/// <summary>
		/// Returns the verifier's references once a signature is loaded, and otherwise the private
		/// building list, created on first access so References is never null before signing. Reset
		/// frees the private list, so an object returned earlier must not be kept across a reload.
		/// </summary>
		protected SBXMLSec.TElXMLReferenceList GetReferences()
		{
			SBXMLSec.TElXMLReferenceList Result;
			if ((FCalculated) && (FVerifier != null))
			{
				Result = FVerifier.References;
			}
			else
			{
				if (FReferences == null)
					FReferences = new SBXMLSec.TElXMLReferenceList();
				
				Result = FReferences;
			}
			
			return Result;
		}
		
		/// <summary>
		/// Rejected once a signature exists, because the name only reaches the document during
		/// signing.
		/// </summary>
		protected void SetKeyName(string Value)
		{
			if (IsCalculated)
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729603, "Cannot sign (signature already calculated)");

			FKeyName = Value;
		}
		
		/// <summary>
		/// Assigning the current processor again returns early, so an owned processor is not freed
		/// and then kept. An owned previous processor is freed; a borrowed one is only dropped. The
		/// ownership flag is not changed here, so set OwnXAdESProcessor to match the new value.
		/// </summary>
		protected void SetXAdESProcessor(SBXMLAdESIntf.TElXAdESProcessor Value)
		{
			if (Value == FXAdESProcessor)
				return;

			if (FOwnXAdESProcessor)
			{
				object ProcessorObj = FXAdESProcessor;
				SBUtils.__Global.FreeAndNil(ref ProcessorObj);
				FXAdESProcessor = (SBXMLAdESIntf.TElXAdESProcessor)ProcessorObj;
			}

			FXAdESProcessor = Value;
		}

		/// <summary>
		/// Puts the handler into async mode for the Sign call that follows. FAsyncState is cleared
		/// so only the state created by this run is handed back.
		/// </summary>
		protected void BeginAsyncOperation(SBDCSec.TElDCParameters Pars, byte[] AdditionalData)
		{
			FAsyncMode = true;
			FAsyncPars = Pars;
			FAsyncState = null;
			FAsyncData = (byte[])SBUtils.__Global.CloneArray(AdditionalData);
		}

		/// <summary>
		/// Clears the parameters and leaves async mode, also when Sign failed before reaching
		/// Reset through LoadFromXML.
		/// </summary>
		protected SBDC.TElDCAsyncState EndAsyncOperation()
		{
			FAsyncMode = false;
			FAsyncPars = null;
			return FAsyncState;
		}

		public TElXMLSOAPBaseSignatureHandler() : this(null)
		{
		}

		/// <summary>
		/// Starts in the building state with an empty in-memory certificate store, digest method
		/// value 1 and async mode off.
		/// </summary>
		public TElXMLSOAPBaseSignatureHandler(SBBaseClasses.TSBComponentBase Owner)
			: base(Owner)
		{
			FCertificates = new SBCustomCertStorage.TElMemoryCertStorage(null);
	
			FReferencesDigestMethod = 1;
			FAsyncMode = false;
		}
		
		/// <summary>
		/// Reset runs first so the verifier, references and an owned XAdES processor are freed
		/// before the certificate store that Reset only empties.
		/// </summary>
		public override void Destroy()
		{
			Reset();
			object CertificatesObj = FCertificates;
			SBUtils.__Global.FreeAndNil(ref CertificatesObj);
			FCertificates = (SBCustomCertStorage.TElCustomCertStorage)CertificatesObj;
			SBUtils.__Global.ReleaseString(ref FKeyName);
			base.Destroy();
		}
		
		/// <summary>
		/// Hides the base static GetName and reports this class's handler name through its
		/// metaclass.
		/// </summary>
		public static new string GetName()
		{
			return GetHandlerName(MetaClass.Instance);
		}

		/// <summary>
		/// Switches the handler to the loaded state for SignatureElement: earlier objects are freed
		/// by Reset, FCalculated is set, and a fresh verifier with an owned XAdES verifier is
		/// attached. Load must come before LoadCertificates, which reads the KeyInfo it parses.
		/// Every Sign overload ends here, so after signing the handler holds the signature it just
		/// wrote.
		/// </summary>
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement SignatureElement, TElXMLSOAPMessage Msg)
		{
			Reset();
			FSOAPMessage = Msg;
			FXMLElement = SignatureElement;
			FCalculated = true;
			
			FVerifier = new SBXMLSig.TElXMLVerifier(null);

			// A processor supplied for signing has just been freed or dropped by Reset and is
			// replaced by this handler-owned verifier.
			FOwnXAdESProcessor = true;
			FXAdESProcessor = new SBXMLAdESIntf.TElXAdESVerifier(null);
			FVerifier.XAdESProcessor = FXAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier;
				
			FVerifier.Load(SignatureElement);
			LoadCertificates();
			ResolveReferences();
		}
		
		/// <summary>
		/// Calls the base Reset first, then frees the verifier and the private references and
		/// empties the certificate store without freeing it. FAsyncState, FAsyncPars and FKeyName
		/// are kept.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			object Obj = FReferences;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FReferences = (SBXMLSec.TElXMLReferenceList)Obj;
			Obj = FVerifier;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FVerifier = (SBXMLSig.TElXMLVerifier)Obj;
			FCertificates.Clear();
			FSignerCertificate = null;
			FSignerKeyData = null;
			FAsyncMode = false;

			// An owned processor is freed; a borrowed one is only released from this handler,
			// leaving its owner to free it.
			if (FOwnXAdESProcessor)
			{
				Obj = FXAdESProcessor;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FXAdESProcessor = (SBXMLAdESIntf.TElXAdESProcessor)Obj;
			}
			else
				FXAdESProcessor = null;
		}

		/// <summary>
		/// Async overloads without a certificate pass null with IncludeKey and IncludeKeyValue
		/// false and IncludeDataParams 0. Sign accepts a null certificate only in async mode, where
		/// it signs with no key data and the fixed method value 2.
		/// </summary>
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLCore.TElXMLDOMElement ParentElement)
		{
			return InitiateAsyncSign(ParentElement, (SBX509.TElX509Certificate)null, false, false, 0);
		}
		
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLCore.TElXMLDOMElement ParentElement, 
			SBX509.TElX509Certificate Certificate)
		{
			return InitiateAsyncSign(ParentElement, Certificate, true);
		}

		/// <summary>
		/// The shorter overloads fill in IncludeKeyValue true and IncludeDataParams 8, the same
		/// defaults the Sign overloads use.
		/// </summary>
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLCore.TElXMLDOMElement ParentElement, 
			SBX509.TElX509Certificate Certificate, bool IncludeKey)
		{
			return InitiateAsyncSign(ParentElement, Certificate, IncludeKey, true, (short)8);
		}

		/// <summary>
		/// Each full overload wraps the matching Sign call between BeginAsyncOperation and
		/// EndAsyncOperation; this one runs with no parameters and an empty extra-data array, and
		/// returns the state InternalSign stored.
		/// </summary>
		public virtual SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLCore.TElXMLDOMElement ParentElement, 
			SBX509.TElX509Certificate Certificate, bool IncludeKey, bool IncludeKeyValue, 
			short IncludeDataParams)
		{
			SBDC.TElDCAsyncState Result;
			BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
			try
			{
				Sign(ParentElement, Certificate, IncludeKey, IncludeKeyValue, IncludeDataParams);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}

		public SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLCore.TElXMLDOMElement ParentElement, 
			SBCustomCertStorage.TElCustomCertStorage CertStorage)
		{
			return InitiateAsyncSign(ParentElement, CertStorage, true);
		}

		public SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLCore.TElXMLDOMElement ParentElement, 
			SBCustomCertStorage.TElCustomCertStorage CertStorage, bool IncludeKey)
		{
			return InitiateAsyncSign(ParentElement, CertStorage, IncludeKey, true, (short)8);
		}

		/// <summary>
		/// Same wrapper for certificate storage; the signature method follows the first certificate
		/// in the storage.
		/// </summary>
		public virtual SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLCore.TElXMLDOMElement ParentElement, 
			SBCustomCertStorage.TElCustomCertStorage CertStorage, bool IncludeKey, 
			bool IncludeKeyValue, short IncludeDataParams)
		{
			SBDC.TElDCAsyncState Result;
			BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
			try
			{
				Sign(ParentElement, CertStorage, IncludeKey, IncludeKeyValue, IncludeDataParams);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}

		/// <summary>
		/// Same wrapper with caller-chosen key data and an explicit signature method.
		/// </summary>
		public virtual SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLCore.TElXMLDOMElement ParentElement, 
			SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, bool IncludeKey)
		{
			SBDC.TElDCAsyncState Result;
			BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
			try
			{
				Sign(ParentElement, KeyData, SignatureMethod, IncludeKey);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}

		/// <summary>
		/// Overloads that take Pars pass them on to the signer's async start through FAsyncPars
		/// instead of null.
		/// </summary>
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, 
			SBXMLCore.TElXMLDOMElement ParentElement)
		{
			return InitiateAsyncSign(Pars, ParentElement, (SBX509.TElX509Certificate)null, false, false, 0);
		}
		
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, 
			SBXMLCore.TElXMLDOMElement ParentElement, SBX509.TElX509Certificate Certificate)
		{
			return InitiateAsyncSign(Pars, ParentElement, Certificate, true);
		}

		public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, 
			SBXMLCore.TElXMLDOMElement ParentElement, SBX509.TElX509Certificate Certificate, 
			bool IncludeKey)
		{
			return InitiateAsyncSign(Pars, ParentElement, Certificate, IncludeKey, true, (short)8);
		}

		public virtual SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, 
			SBXMLCore.TElXMLDOMElement ParentElement, SBX509.TElX509Certificate Certificate, 
			bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams)
		{
			SBDC.TElDCAsyncState Result;
			BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
			try
			{
				Sign(ParentElement, Certificate, IncludeKey, IncludeKeyValue, IncludeDataParams);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}

		public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, 
			SBXMLCore.TElXMLDOMElement ParentElement, SBCustomCertStorage.TElCustomCertStorage CertStorage)
		{
			return InitiateAsyncSign(Pars, ParentElement, CertStorage, true);
		}

		public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, 
			SBXMLCore.TElXMLDOMElement ParentElement, SBCustomCertStorage.TElCustomCertStorage CertStorage, 
			bool IncludeKey)
		{
			return InitiateAsyncSign(Pars, ParentElement, CertStorage, IncludeKey, true, (short)8);
		}

		public virtual SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, 
			SBXMLCore.TElXMLDOMElement ParentElement, SBCustomCertStorage.TElCustomCertStorage CertStorage, 
			bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams)
		{
			SBDC.TElDCAsyncState Result;
			BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
			try
			{
				Sign(ParentElement, CertStorage, IncludeKey, IncludeKeyValue, IncludeDataParams);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}

		public virtual SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, 
			SBXMLCore.TElXMLDOMElement ParentElement, SBXMLSec.TElXMLKeyInfoData KeyData, 
			short SignatureMethod, bool IncludeKey)
		{
			SBDC.TElDCAsyncState Result;
			BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
			try
			{
				Sign(ParentElement, KeyData, SignatureMethod, IncludeKey);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}

		/// <summary>
		/// Overloads ending in AdditionalData pass it on to the signer's async start as extra data
		/// instead of an empty array.
		/// </summary>
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLCore.TElXMLDOMElement ParentElement, 
			SBX509.TElX509Certificate Certificate, bool IncludeKey, 
			bool IncludeKeyValue, short IncludeDataParams, byte[] AdditionalData)
		{
			SBDC.TElDCAsyncState Result;
			BeginAsyncOperation(null, AdditionalData);
			try
			{
				Sign(ParentElement, Certificate, IncludeKey, IncludeKeyValue, IncludeDataParams);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}

		public SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLCore.TElXMLDOMElement ParentElement, 
			SBCustomCertStorage.TElCustomCertStorage CertStorage, bool IncludeKey, 
			bool IncludeKeyValue, short IncludeDataParams, byte[] AdditionalData)
		{
			SBDC.TElDCAsyncState Result;
			BeginAsyncOperation(null, AdditionalData);
			try
			{
				Sign(ParentElement, CertStorage, IncludeKey, IncludeKeyValue, IncludeDataParams);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}

		public SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLCore.TElXMLDOMElement ParentElement, 
			SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, bool IncludeKey, byte[] AdditionalData)
		{
			SBDC.TElDCAsyncState Result;
			BeginAsyncOperation(null, AdditionalData);
			try
			{
				Sign(ParentElement, KeyData, SignatureMethod, IncludeKey);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}

		public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, 
			SBXMLCore.TElXMLDOMElement ParentElement, SBX509.TElX509Certificate Certificate, 
			bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams, byte[] AdditionalData)
		{
			SBDC.TElDCAsyncState Result;
			BeginAsyncOperation(Pars, AdditionalData);
			try
			{
				Sign(ParentElement, Certificate, IncludeKey, IncludeKeyValue, IncludeDataParams);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}

		public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, 
			SBXMLCore.TElXMLDOMElement ParentElement, SBCustomCertStorage.TElCustomCertStorage CertStorage, 
			bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams, byte[] AdditionalData)
		{
			SBDC.TElDCAsyncState Result;
			BeginAsyncOperation(Pars, AdditionalData);
			try
			{
				Sign(ParentElement, CertStorage, IncludeKey, IncludeKeyValue, IncludeDataParams);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}

		public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, 
			SBXMLCore.TElXMLDOMElement ParentElement, SBXMLSec.TElXMLKeyInfoData KeyData, 
			short SignatureMethod, bool IncludeKey, byte[] AdditionalData)
		{
			SBDC.TElDCAsyncState Result;
			BeginAsyncOperation(Pars, AdditionalData);
			try
			{
				Sign(ParentElement, KeyData, SignatureMethod, IncludeKey);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}

		/// <summary>
		/// Finishes a signature started by InitiateAsyncSign. FXMLElement is set by the LoadFromXML
		/// at the end of Sign, so this must run on the handler that started the operation or one
		/// loaded from that element. A fresh signer completes the signature in the owner document
		/// using State, then LoadFromXML reloads the element so the verifier reflects the completed
		/// signature.
		/// </summary>
		public override void CompleteAsyncSign(SBDC.TElDCAsyncState State)
		{
			SBXMLSig.TElXMLSigner Signer = null;
			if (FXMLElement == null || FXMLElement.OwnerDocument == null)
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729605, "Cannot complete async sign (no signature)");

			try
			{
				Signer = new SBXMLSig.TElXMLSigner(null);
				Signer.CryptoProviderManager = CryptoProviderManager;
				Signer.CompleteAsyncSign(FXMLElement.OwnerDocument, State);
				LoadFromXML(FXMLElement, FSOAPMessage);
			}
			finally
			{
				object SignerObj = Signer;
				SBUtils.__Global.FreeAndNil(ref SignerObj);
				Signer = (SBXMLSig.TElXMLSigner)SignerObj;
			}
		}
		
		/// <summary>
		/// The shorter Sign overloads default to IncludeKey true, IncludeKeyValue true and
		/// IncludeDataParams 8.
		/// </summary>
		public void Sign(SBXMLCore.TElXMLDOMElement ParentElement, SBX509.TElX509Certificate Certificate)
		{
			Sign(ParentElement, Certificate, true);
		}

		public void Sign(SBXMLCore.TElXMLDOMElement ParentElement, SBX509.TElX509Certificate Certificate, bool IncludeKey)
		{
			Sign(ParentElement, Certificate, IncludeKey, true, (short)8);
		}
		
		/// <summary>
		/// Signs with one certificate. Checks run in a fixed order: not yet calculated, attached to
		/// a message, at least one reference, then a certificate unless in async mode. The
		/// signature method is chosen from the certificate's public key algorithm and the digest
		/// method, and the temporary X509 key info is freed after InternalSign returns.
		/// </summary>
		public virtual void Sign(SBXMLCore.TElXMLDOMElement ParentElement, SBX509.TElX509Certificate Certificate, 
			bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams)
		{
			SBXMLSec.TElXMLKeyInfoX509Data X509Data;
			short Method;
			SBXMLCore.TElXMLDOMElement SavedElement = null;

		    if (IsCalculated)
		        throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729603, "Cannot sign (signature already calculated)");
		    
            if (FSOAPMessage == null)
                throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729602, "The signature handler is not attached to the envelope");
            
            if (References.Count == 0)
                throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729607, "Nothing to sign");
            
            if ((Certificate == null) && (!FAsyncMode))
                throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729608, "No certificate");
            
			if (Certificate != null)
			{
				X509Data = new SBXMLSec.TElXMLKeyInfoX509Data(false, FCryptoProviderManager, null);
				try
				{
					X509Data.Certificate = Certificate;
					X509Data.IncludeDataParams = IncludeDataParams;
					X509Data.IncludeKeyValue = IncludeKeyValue;
					Method = SBXMLSec.__Global.ChooseSignatureMethodByCertificateAlgorithm(
						Certificate.PublicKeyAlgorithm, FReferencesDigestMethod, false);
					SavedElement = InternalSign(ParentElement, X509Data, Method, IncludeKey);
				}
				finally
				{
					object X509DataObj = X509Data;
					SBUtils.__Global.FreeAndNil(ref X509DataObj);
					X509Data = (SBXMLSec.TElXMLKeyInfoX509Data)X509DataObj;
				}
			}
			else
			{
				// Async run without a certificate: no key data and the fixed method value 2 are
				// passed to the signer.
				SavedElement = InternalSign(ParentElement, null, 2, IncludeKey);
			}
			
			// Reloading the saved element moves the handler to the loaded state, which also drops
			// the private references and the XAdES processor set for signing.
			LoadFromXML(SavedElement, FSOAPMessage);
		}
		
		public void Sign(SBXMLCore.TElXMLDOMElement ParentElement, SBCustomCertStorage.TElCustomCertStorage CertStorage)
		{
			Sign(ParentElement, CertStorage, true);
		}

		public void Sign(SBXMLCore.TElXMLDOMElement ParentElement, 
			SBCustomCertStorage.TElCustomCertStorage CertStorage, bool IncludeKey)
		{
			Sign(ParentElement, CertStorage, IncludeKey, true, (short)8);
		}
		
		/// <summary>
		/// Signs with certificate storage placed in the key info. A null or empty storage is
		/// rejected before any object is created, and the signature method follows the certificate
		/// at index 0.
		/// </summary>
		public virtual void Sign(SBXMLCore.TElXMLDOMElement ParentElement, 
			SBCustomCertStorage.TElCustomCertStorage CertStorage, bool IncludeKey, 
			bool IncludeKeyValue, short IncludeDataParams)
		{
			SBXMLSec.TElXMLKeyInfoX509Data X509Data;
			short Method;
			SBXMLCore.TElXMLDOMElement SavedElement = null;

		    if (IsCalculated)
		        throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729603, "Cannot sign (signature already calculated)");
		    
            if (FSOAPMessage == null)
                throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729602, "The signature handler is not attached to the envelope");
            
            if (References.Count == 0)
                throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729607, "Nothing to sign");
            
            if (CertStorage == null || (CertStorage.Count == 0))
                throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729608, "No certificate");
            
			X509Data = new SBXMLSec.TElXMLKeyInfoX509Data(false, FCryptoProviderManager, null);
			try
			{
				X509Data.CertStorage = CertStorage;
				X509Data.IncludeDataParams = IncludeDataParams;
				X509Data.IncludeKeyValue = IncludeKeyValue;
				if (CertStorage.Count > 0)
				{
					Method = SBXMLSec.__Global.ChooseSignatureMethodByCertificateAlgorithm(
						CertStorage[0].PublicKeyAlgorithm, FReferencesDigestMethod, false);
				}
				else
				{
					throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729608, "No certificate");
				}
				
				SavedElement = InternalSign(ParentElement, X509Data, Method, IncludeKey);
			}
			finally
			{
				object X509DataObj = X509Data;
				SBUtils.__Global.FreeAndNil(ref X509DataObj);
				X509Data = (SBXMLSec.TElXMLKeyInfoX509Data)X509DataObj;
			}
			
			LoadFromXML(SavedElement, FSOAPMessage);
		}
		
		/// <summary>
		/// Signs with caller-owned key data and an explicit signature method; the key data is not
		/// freed here.
		/// </summary>
		public virtual void Sign(SBXMLCore.TElXMLDOMElement ParentElement, 
			SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, bool IncludeKey)
		{
			SBXMLCore.TElXMLDOMElement SavedElement = null;

		    if (IsCalculated)
		        throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729603, "Cannot sign (signature already calculated)");
		    
            if (FSOAPMessage == null)
                throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729602, "The signature handler is not attached to the envelope");
            
            if (References.Count == 0)
                throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729607, "Nothing to sign");
            
            if (KeyData == null)
                throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729609, "No key data");
            
			SavedElement = InternalSign(ParentElement, KeyData, SignatureMethod, IncludeKey);
			LoadFromXML(SavedElement, FSOAPMessage);
		}
		
		/// <summary>
		/// Searches for a key among the certificates collected from the signature, then among its
		/// other key info. A temporary X509 key info is assigned to the verifier and its
		/// certificate swapped per attempt; the first status other than NoKey ends the search and
		/// records the signer. If every attempt reports NoKey, NoKey is returned.
		/// </summary>
		public TSBXMLSOAPSignatureValidationStatus Validate()
		{
			SBXMLSec.TElXMLKeyInfoX509Data X509Data;
			SBX509.TElX509Certificate Cert;
			int i;
			TSBXMLSOAPSignatureValidationStatus Result = TSBXMLSOAPSignatureValidationStatus.NoKey;
			// The license check runs before any state changes, so a rejected call leaves earlier
			// signer results untouched.
			SBUtils.__Global.CheckLicenseKey();
            if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(4)) 
              throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");

			FSignerCertificate = null;
			FSignerKeyData = null;
			if (!IsCalculated || (FVerifier == null))
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729604, "Cannot validate (signature is not calculated)");

			X509Data = new SBXMLSec.TElXMLKeyInfoX509Data(false, CryptoProviderManager, null);

			FVerifier.KeyData = X509Data;
			try
			{
				// The certificate at the index that get_Chains(0) returns is tried first. Example:
				// with A, B and C stored and that index being 1, B is tried, then the loop tries A
				// and C and skips B.
				if (FCertificates.ChainCount > 0)
				{
					Cert = FCertificates[FCertificates.get_Chains(0)];
					X509Data.Certificate = Cert;
					Result = InternalValidate();
					if (Result != TSBXMLSOAPSignatureValidationStatus.NoKey)
					{
						FSignerCertificate = FVerifier.SignerCertificate;
						return Result;
					}
				}
				else
				{
					Cert = null;
				}
				
				for (i = 0; i <= FCertificates.Count - 1; i++)
				{
					if (FCertificates[i] != Cert)
					{
						X509Data.Certificate = FCertificates[i];
						Result = InternalValidate();
						if (Result != TSBXMLSOAPSignatureValidationStatus.NoKey)
						{
							FSignerCertificate = FVerifier.SignerCertificate;
							return Result;
						}
					}
				}
			}
			finally
			{
				object X509DataObj = X509Data;
				SBUtils.__Global.FreeAndNil(ref X509DataObj);
				X509Data = (SBXMLSec.TElXMLKeyInfoX509Data)X509DataObj;
				// Clearing KeyData in the finally block keeps the verifier from holding the
				// temporary key info after it is freed.
				FVerifier.KeyData = null;
			}
			
			// Key info entries from the signature itself are tried next; X509 entries are skipped
			// because their certificates were already tried through FCertificates.
			for (i = 0; i <= FVerifier.Signature.KeyInfo.Count - 1; i++)
			{
				if ((FVerifier.Signature.KeyInfo[i] is SBXMLSec.TElXMLKeyInfoData) && !(FVerifier.Signature.KeyInfo[i] is SBXMLSec.TElXMLKeyInfoX509Data))
				{
					FVerifier.KeyData = FVerifier.Signature.KeyInfo[i] as SBXMLSec.TElXMLKeyInfoData;
					Result = InternalValidate();
					FVerifier.KeyData = null;
					if (Result != TSBXMLSOAPSignatureValidationStatus.NoKey)
					{
						FSignerKeyData = FVerifier.Signature.KeyInfo[i] as SBXMLSec.TElXMLKeyInfoData;
						return Result;
					}
				}
			}
			return Result;
		}
		
		/// <summary>
		/// Checks with exactly one certificate. The temporary key info is freed after the single
		/// check, and SignerCertificate is set only when the result is not NoKey.
		/// </summary>
		public TSBXMLSOAPSignatureValidationStatus Validate(SBX509.TElX509Certificate Certificate)
		{
			SBXMLSec.TElXMLKeyInfoX509Data X509Data;
			SBUtils.__Global.CheckLicenseKey();
            if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(4)) 
              throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");

			FSignerCertificate = null;
			FSignerKeyData = null;
			if (Certificate == null)
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729608, "No certificate");

		    if (!IsCalculated || (FVerifier == null))
		        throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729604, "Cannot validate (signature is not calculated)");
		    
			X509Data = new SBXMLSec.TElXMLKeyInfoX509Data(false, CryptoProviderManager, null);
			X509Data.Certificate = Certificate;
			FVerifier.KeyData = X509Data;
			TSBXMLSOAPSignatureValidationStatus Result;
			try
			{
				Result = InternalValidate();
			}
			finally
			{
				object X509DataObj = X509Data;
				SBUtils.__Global.FreeAndNil(ref X509DataObj);
				X509Data = (SBXMLSec.TElXMLKeyInfoX509Data)X509DataObj;
			}
			
			if (Result != TSBXMLSOAPSignatureValidationStatus.NoKey)
				FSignerCertificate = FVerifier.SignerCertificate;

			return Result;
		}
		
		/// <summary>
		/// Checks with caller-supplied key data, which stays owned by the caller; on a result other
		/// than NoKey it becomes SignerKeyData.
		/// </summary>
		public TSBXMLSOAPSignatureValidationStatus Validate(SBXMLSec.TElXMLKeyInfoData KeyData)
		{
			SBUtils.__Global.CheckLicenseKey();
            if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(4)) 
              throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");

			FSignerCertificate = null;
			FSignerKeyData = null;
			if (KeyData == null)
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729609, "No key data");

		    if (!IsCalculated || (FVerifier == null))
		        throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729604, "Cannot validate (signature is not calculated)");
		    
			FVerifier.KeyData = KeyData;
			TSBXMLSOAPSignatureValidationStatus Result = InternalValidate();
			if (Result != TSBXMLSOAPSignatureValidationStatus.NoKey)
				FSignerKeyData = KeyData;

			return Result;
		}
		
		/// <summary>
		/// Tries the signature's own certificates and key info first, then each certificate in
		/// KnownCertificates. The search goes on only after NoKey or InvalidReferenceDigest; any
		/// other status from the first pass is returned at once.
		/// </summary>
		public TSBXMLSOAPSignatureValidationStatus Validate(SBCustomCertStorage.TElCustomCertStorage KnownCertificates)
		{
			SBXMLSec.TElXMLKeyInfoX509Data X509Data;
			int i;
			SBUtils.__Global.CheckLicenseKey();
            if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(4)) 
              throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");

			TSBXMLSOAPSignatureValidationStatus Result = Validate();
			if ((Result != TSBXMLSOAPSignatureValidationStatus.NoKey) && (Result != TSBXMLSOAPSignatureValidationStatus.InvalidReferenceDigest))
				return Result;
			
			X509Data = new SBXMLSec.TElXMLKeyInfoX509Data(false, CryptoProviderManager, null);
			FVerifier.KeyData = X509Data;
			try
			{
				// The last attempt's status is returned. Example: the first pass gives
				// InvalidReferenceDigest; with an empty KnownCertificates that status is returned,
				// while with two known certificates that both give NoKey the result becomes NoKey.
				for (i = 0; i <= KnownCertificates.Count - 1; i++)
				{
					X509Data.Certificate = KnownCertificates[i];
					Result = InternalValidate();
					if (Result != TSBXMLSOAPSignatureValidationStatus.NoKey)
					{
						FSignerCertificate = FVerifier.SignerCertificate;
						return Result;
					}
				}
			}
			finally
			{
				object X509DataObj = X509Data;
				SBUtils.__Global.FreeAndNil(ref X509DataObj);
				X509Data = (SBXMLSec.TElXMLKeyInfoX509Data)X509DataObj;
				FVerifier.KeyData = null;
			}
			
			return Result;
		}
		
		/// <summary>
		/// The element must already carry an Id unless it is the root; otherwise the call throws
		/// 729606.
		/// </summary>
		public int AddReference(SBXMLCore.TElXMLDOMElement Element)
		{
			int Result = InternalAddReference(Element, "", false);
			return Result;
		}

		/// <summary>
		/// With AutoGenerateId true, an element without an Id gets a random id- value written onto
		/// it.
		/// </summary>
		public int AddReference(SBXMLCore.TElXMLDOMElement Element, bool AutoGenerateId)
		{
			int Result = InternalAddReference(Element, "", AutoGenerateId);
			return Result;
		}

		/// <summary>
		/// CustomId is used only if the element has no Id already.
		/// </summary>
		public int AddReference(SBXMLCore.TElXMLDOMElement Element, string CustomId)
		{
			int Result = InternalAddReference(Element, CustomId, false);
			return Result;
		}
		
		/// <summary>
		/// The wrapper-element forms reject a null wrapper, then pass its XMLElement on.
		/// </summary>
		public int AddReference(SBXMLCore.TElXMLCustomElement Element)
		{
			if (Element == null)
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(725003, "No XML element available.");

			int Result = InternalAddReference(Element.XMLElement, "", false);
			return Result;
		}

		public int AddReference(SBXMLCore.TElXMLCustomElement Element, bool AutoGenerateId)
		{
			if (Element == null)
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(725003, "No XML element available.");

			int Result = InternalAddReference(Element.XMLElement, "", AutoGenerateId);
			return Result;
		}

		public int AddReference(SBXMLCore.TElXMLCustomElement Element, string CustomId)
		{
			if (Element == null)
				throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(725003, "No XML element available.");

			int Result = InternalAddReference(Element.XMLElement, CustomId, false);
			return Result;
		}

		/// <summary>
		/// Adds a reference whose digest is taken from Stream, with FileNameURI used as the URI
		/// exactly as given. The reference is built here rather than by CreateStandardReference, so
		/// overrides of that method do not affect stream references.
		/// </summary>
		public int AddReference(Stream Stream, string FileNameURI)
		{
			if (IsCalculated)
		        throw new SBXMLSOAPCore.EElXMLSOAPSecurityError(729603, "Cannot sign (signature already calculated)");
		    
            SBXMLSec.TElXMLReference Ref = new SBXMLSec.TElXMLReference();
			Ref.DigestMethod = FReferencesDigestMethod;
			Ref.URI = FileNameURI;
			Ref.URIStream = Stream;
			int Result = References.Add(Ref);
			return Result;
		}
		
		/// <summary>
		/// Null until a signature has been signed or loaded.
		/// </summary>
		public SBXMLSig.TElXMLVerifier Verifier
		{
			get
			{
				return FVerifier;
			}
		}
		
		public SBXMLSec.TElXMLReferenceList References
		{
			get
			{
				return GetReferences();
			}
		}
		
		/// <summary>
		/// Holds the certificates collected from the loaded signature; the store itself lives as
		/// long as the handler.
		/// </summary>
		public SBCustomCertStorage.TElCustomCertStorage Certificates
		{
			get
			{
				return FCertificates;
			}
		}
		
		public string KeyName
		{
			get
			{
				return GetKeyName();
			}
			set
			{
				SetKeyName(value);
			}
		}
		
		/// <summary>
		/// Set by the Validate overloads that try certificates, and cleared at the start of every
		/// Validate.
		/// </summary>
		public SBX509.TElX509Certificate SignerCertificate
		{
			get
			{
				return FSignerCertificate;
			}
		}
		
		/// <summary>
		/// Set by Validate when non-X509 key info from the signature, or key data passed by the
		/// caller, yields a status other than NoKey.
		/// </summary>
		public SBXMLSec.TElXMLKeyInfoData SignerKeyData
		{
			get
			{
				return FSignerKeyData;
			}
		}
		
		/// <summary>
		/// There is no calculation guard: a change affects only references added and certificates
		/// signed afterwards. Example: add a reference, set a new value, then sign with a
		/// certificate; that reference keeps its original digest method while the signature method
		/// is chosen with the new one.
		/// </summary>
		public short ReferencesDigestMethod
		{
			get
			{
				return FReferencesDigestMethod;
			}
			set
			{
				FReferencesDigestMethod = value;
			}
		}

		/// <summary>
		/// A TElXAdESSigner set here before Sign is attached to the signer; after loading this
		/// returns the handler-owned XAdES verifier.
		/// </summary>
		public SBXMLAdESIntf.TElXAdESProcessor XAdESProcessor
		{
			get
			{
				return FXAdESProcessor;
			}
			set
			{
				SetXAdESProcessor(value);
			}
		}

		/// <summary>
		/// Decides whether Reset and the XAdESProcessor setter free the current processor.
		/// LoadFromXML sets it to true.
		/// </summary>
		public bool OwnXAdESProcessor
		{
			get
			{
				return FOwnXAdESProcessor;
			}
			set
			{
				FOwnXAdESProcessor = value;
			}
		}
		
		/// <summary>
		/// The events are multicast: Delegate.Combine and Delegate.Remove add and remove individual
		/// handlers.
		/// </summary>
		public event TSBXMLSOAPPrepareSignatureEvent OnPrepareSignature
		{
			add
			{
				FOnPrepareSignature = (TSBXMLSOAPPrepareSignatureEvent)Delegate.Combine(FOnPrepareSignature, value);
			}
			remove
			{
				FOnPrepareSignature = (TSBXMLSOAPPrepareSignatureEvent)Delegate.Remove(FOnPrepareSignature, value);
			}
		}
		
		public event TSBXMLSOAPBeforeSignEvent OnBeforeSign
		{
			add
			{
				FOnBeforeSign = (TSBXMLSOAPBeforeSignEvent)Delegate.Combine(FOnBeforeSign, value);
			}
			remove
			{
				FOnBeforeSign = (TSBXMLSOAPBeforeSignEvent)Delegate.Remove(FOnBeforeSign, value);
			}
		}

		public event TSBXMLSOAPAfterSignEvent OnAfterSign
		{
			add
			{
				FOnAfterSign = (TSBXMLSOAPAfterSignEvent)Delegate.Combine(FOnAfterSign, value);
			}
			remove
			{
				FOnAfterSign = (TSBXMLSOAPAfterSignEvent)Delegate.Remove(FOnAfterSign, value);
			}
		}

		public override TElXMLSOAPCustomSignatureHandler.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		/// <summary>
		/// The metaclass argument is not consulted, so every caller gets the same fixed name.
		/// </summary>
		public static string GetHandlerName(TElXMLSOAPCustomSignatureHandler.MetaClass Meta)
		{
			return "XML-DSIG Signature Handler";
		}

		/// <summary>
		/// Metaclass used to identify and create this handler type; Instance is the single shared
		/// object, built in the static constructor.
		/// </summary>
		public new class MetaClass : TElXMLSOAPCustomSignatureHandler.MetaClass
		{
			
			public static readonly MetaClass Instance;
			
			protected MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new TElXMLSOAPBaseSignatureHandler.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElXMLSOAPBaseSignatureHandler);
			}

			public override object @new(SBBaseClasses.TSBComponentBase Owner)
			{
				return new TElXMLSOAPBaseSignatureHandler(Owner);
			}

			public override object @new()
			{
				return new TElXMLSOAPBaseSignatureHandler();
			}

			public override string GetName()
			{
				return TElXMLSOAPBaseSignatureHandler.GetHandlerName(this);
			}
		}
	}
}
