/*
 * Models the XML-DSig SignedInfo, SignatureValue, SignatureMethod and Object elements, plus a list
 * of Object instances and a SignatureProperties subtype. Each element class follows the same
 * cycle: LoadFromXML first calls Clear, checks the element's local name and namespace or "ds"
 * prefix, stores the source in FXMLElement, then reads attributes and children. SaveToXML builds a
 * fresh element in the signature namespace, writes only non-empty values and hands child elements
 * to the TElXMLCustomFormatter helpers. SignedInfo frees its signature method and frees its
 * reference list only when it created that list itself. Object and the object list free or dispose
 * the children they hold.
 */
using System;
using System.Runtime.CompilerServices;
namespace SBXMLSig
{
    #region TElXMLSignedInfo 
    /// <summary>
    /// Represents the SignedInfo element.
    /// </summary>
	public class TElXMLSignedInfo : SBXMLCore.TElXMLCustomElement
	{
        #region Implementaion
        /// <summary>
        /// Holds the Id attribute; an empty value means no Id is written on save.
        /// </summary>
        protected internal string FID;
        protected internal string FCanonicalizationMethod;
        /// <summary>
        /// Holds the PrefixList of the InclusiveNamespaces child of CanonicalizationMethod; it is
        /// written only when a canonicalization method is also set.
        /// </summary>
        protected internal string FInclNSPrefixList;
        /// <summary>
        /// Holds the prefix passed to AddPrefixes for the InclusiveNamespaces element on save;
        /// Clear leaves it unchanged.
        /// </summary>
        protected internal string FExclCanonPrefix;
        protected internal TElXMLSignatureMethodType FSignatureMethod;
        /// <summary>
        /// May be created here or supplied by the caller; FOwnReferences records which, and only an
        /// owned list is freed.
        /// </summary>
        protected internal SBXMLSec.TElXMLReferenceList FReferences;
        /// <summary>
        /// Holds an extra reference that SaveToXML writes among the ordinary references; it is
        /// freed by Clear and Destroy.
        /// </summary>
        protected internal SBXMLSec.TElXMLReference FSigPropRef;
        /// <summary>
        /// Position among FReferences before which FSigPropRef is written; -1, or any value outside
        /// the list, places it after all references.
        /// </summary>
        protected internal int FSigPropRefIndex;
        /// <summary>
        /// True only when GetReferences created FReferences, so that Clear, Destroy and
        /// SetReferences free it; a list given through SetReferences stays with the caller.
        /// </summary>
        protected internal bool FOwnReferences;

		/// <summary>
		/// Creates the list on first access and marks it as owned, so reading References never
		/// yields null.
		/// </summary>
		protected internal SBXMLSec.TElXMLReferenceList GetReferences()
		{
		    if (FReferences == null)
		    {
		        FReferences = new SBXMLSec.TElXMLReferenceList();
		        FOwnReferences = true;
		    }
		    SBXMLSec.TElXMLReferenceList result = FReferences;
		    return result;
		}

		/// <summary>
		/// Creates an empty signature method on first access; whatever instance ends up in
		/// FSignatureMethod, created here or set through the property, is freed by Clear and
		/// Destroy.
		/// </summary>
		protected internal TElXMLSignatureMethodType GetSignatureMethod()
		{
		    if (FSignatureMethod == null)
		        FSignatureMethod = new TElXMLSignatureMethodType();
		    TElXMLSignatureMethodType result = FSignatureMethod;
		    return result;
		}

		/// <summary>
		/// Assigning the list already held returns at once, so an owned list is not freed while it
		/// is still in use.
		/// </summary>
		protected internal void SetReferences(SBXMLSec.TElXMLReferenceList Value)
        {
            if (Value == FReferences )
	            return;
 	        if (FOwnReferences )
 	        {
 	            // FreeAndNil takes an object by reference, so the typed field is copied into an
 	            // object variable, freed, and the nulled value is cast back.
 	            object tmpRef = FReferences;
	            SBUtils.__Global.FreeAndNil(ref tmpRef);
	            FReferences = (SBXMLSec.TElXMLReferenceList) tmpRef;
 	        }
            // The new list, including null, is never owned; the next read of References with null
            // stored creates a new owned list.
            FOwnReferences = false;
	        FReferences = Value;
        }
        #endregion

        #region ClassBody
        /// <summary>
        /// Starts with empty strings, no signature method or references, and the default exclusive
        /// canonicalization prefix "ec".
        /// </summary>
        public TElXMLSignedInfo()
        {
            FID = SBXMLDefs.__Global.EmptyXMLString;
            FCanonicalizationMethod = SBXMLDefs.__Global.EmptyXMLString;
            FInclNSPrefixList = SBXMLDefs.__Global.EmptyXMLString;
            FExclCanonPrefix = "ec";
            FSignatureMethod = null;
            FReferences = null;
            FOwnReferences = false;
            FSigPropRef = null;
            FSigPropRefIndex = -1;
        }
        /// <summary>
        /// A list not owned is only dropped, never freed, since its owner is elsewhere.
        /// </summary>
        public override void Destroy()
        {
            object tmpMethod = FSignatureMethod;
            SBUtils.__Global.FreeAndNil(ref tmpMethod);
            FSignatureMethod = (TElXMLSignatureMethodType) tmpMethod;
            if (FOwnReferences)
            {
                object tmpReferences = FReferences;
                SBUtils.__Global.FreeAndNil(ref tmpReferences);
                FReferences = (SBXMLSec.TElXMLReferenceList) tmpReferences;
            }
            else
                FReferences = null;
            object tmpSigPropRef = FSigPropRef;
            SBUtils.__Global.FreeAndNil(ref tmpSigPropRef);
            FSigPropRef = (SBXMLSec.TElXMLReference) tmpSigPropRef;
            // The strings are released through ReleaseString before the base class is destroyed.
            SBUtils.__Global.ReleaseString( ref FID );
            SBUtils.__Global.ReleaseString( ref FCanonicalizationMethod );
            SBUtils.__Global.ReleaseString( ref FInclNSPrefixList );
            SBUtils.__Global.ReleaseString( ref FExclCanonPrefix );
            base.Destroy();
        }

        /// <summary>
        /// Resets signed info object to its initial state.
        /// </summary>
        /// <remarks>
        /// Resets signed info object.
        /// </remarks>
        public override void Clear()
        {
            // The base state is cleared first, then the fields are reset; FExclCanonPrefix keeps
            // its value so a custom prefix survives a reload.
            base.Clear();
            FID = SBXMLDefs.__Global.EmptyXMLString;
            FCanonicalizationMethod = SBXMLDefs.__Global.EmptyXMLString;
            FInclNSPrefixList = SBXMLDefs.__Global.EmptyXMLString;
            object tmpSigPropRef = FSigPropRef;
            SBUtils.__Global.FreeAndNil(ref tmpSigPropRef);
            FSigPropRef = (SBXMLSec.TElXMLReference) tmpSigPropRef;
            object tmpMethod = FSignatureMethod;
            SBUtils.__Global.FreeAndNil(ref tmpMethod);
            FSignatureMethod = (TElXMLSignatureMethodType) tmpMethod;
            // Follows the same ownership rule as Destroy: only an owned list is freed, a borrowed
            // one is just dropped.
            if (FOwnReferences)
            {
                object tmpReferences = FReferences;
                SBUtils.__Global.FreeAndNil(ref tmpReferences);
                FReferences = (SBXMLSec.TElXMLReferenceList) tmpReferences;
            }
            else
                FReferences = null;
            // Resetting the index matters because a stale index would place a later SigPropRef
            // inside the references.
            FSigPropRefIndex = -1;
            FOwnReferences = false;
        }
        
        /// <summary>
        /// Checks if the signature info object is empty.
        /// </summary>
        /// <returns>signature info object's emptiness state</returns>
        /// <remarks>
        /// The property indicates the emptiness state of signature info object.
        /// </remarks>
        public bool IsEmpty()
        {
            // Null fields count as empty, and InclusiveNamespacesPrefixList and the exclusive
            // prefix are ignored; for example, a SignedInfo holding only a prefix list still
            // reports empty.
            bool result = (FID != null ? FID.Length : 0) == 0 && (FCanonicalizationMethod != null ? FCanonicalizationMethod.Length : 0) == 0 && (FSignatureMethod  != null ? FSignatureMethod.IsEmpty() : true) && (FReferences != null ? FReferences.Count <= 0 : true) && FSigPropRef == null;
            return result;
        }

        /// <summary>
        /// Loads SignedInfo from XML node.
        /// </summary>
        /// <param name="Element">XML element to load data from.</param>
        /// <remarks>
        /// This function loads SignedInfo information from the specified XML node.
        /// </remarks>
        public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
        {
            TElXMLSignedInfo _this = this;
            // Clear runs before the argument checks, so a null or wrong element still discards the
            // previous contents before the exception.
            Clear();
            if (Element == null) 
                throw new SBXMLDefs.EElXMLSecurityError(725006, "No XML element available.");
            // With && binding tighter than ||, the element is rejected when the local name
            // differs, or when both the namespace differs and the prefix is not "ds"; so
            // "ds:SignedInfo" in another namespace is accepted, while "SignedInfo" with prefix "x"
            // in another namespace is not.
            if (Element.LocalName != "SignedInfo" || Element.NamespaceURI != "http://www.w3.org/2000/09/xmldsig#" && Element.Prefix != "ds")
                throw new SBXMLDefs.EElXMLSecurityError(725009, "Invalid XML element: expected {0}:{1} element", "ds", "SignedInfo");
            FXMLElement = Element;
            // A missing Id attribute leaves FID as whatever the indexer returns.
            FID = Element["Id"];
            SBXMLCore.TElXMLDOMElement OutputMethodElement = SBXMLSec.__Global.FindChildElementSig(Element, "CanonicalizationMethod");
            SBXMLCore.TElXMLDOMNode child;
            if (OutputMethodElement != null)
            {
                FCanonicalizationMethod = OutputMethodElement["Algorithm"];
                child = OutputMethodElement.FirstChild;
                // Only an InclusiveNamespaces element in the exclusive canonicalization namespace
                // is read; text (type 3) and comment (type 8) nodes are skipped, and any other
                // node, including other elements, raises a transform error.
                while (child != null)
                {
                    if (child.NodeType == 1 && child.LocalName == "InclusiveNamespaces" && child.NamespaceURI == "http://www.w3.org/2001/10/xml-exc-c14n#")
                        FInclNSPrefixList = ((SBXMLCore.TElXMLDOMElement) child)["PrefixList"];
                    else if (child.NodeType != 3 && child.NodeType != 8)
                        throw new SBXMLDefs.EElXMLTransformError(725009, "Invalid XML element.");
                    child = child.NextSibling;
                }
            }
            // The same variable is reused to hold the SignatureMethod child; when that child is
            // absent, FSignatureMethod stays null after Clear.
            OutputMethodElement = SBXMLSec.__Global.FindChildElementSig(Element, "SignatureMethod");
            if (OutputMethodElement != null)
            {
                // Going through the property creates the signature method object before loading
                // into it.
                _this.SignatureMethod.LoadFromXML(OutputMethodElement);
            }
            // All direct children are scanned, so Reference elements are collected in document
            // order wherever they sit among the other children.
            child = Element.FirstChild;
            while (child != null)
            {
                if (child.NodeType == 1 && child.LocalName == "Reference" && (child.NamespaceURI == "http://www.w3.org/2000/09/xmldsig#" || child.Prefix == "ds"))
                {
                    SBXMLSec.TElXMLReference reference = new SBXMLSec.TElXMLReference();
                    // The reference is added to the list before it is loaded, so if its
                    // LoadFromXML throws it is still held by the owned list and freed by a later
                    // Clear or Destroy.
                    _this.References.Add(reference);
                    reference.LoadFromXML((SBXMLCore.TElXMLDOMElement) child);
                }
                child = child.NextSibling;
            }
        }

        /// <summary>
        /// Saves SignedInfo to XML node.
        /// </summary>
        /// <param name="Document">XML Document object to be used to create the SignedInfo element.</param>
        /// <param name="Formatter">XML formatter to be used to output the XML.</param>
        /// <remarks>
        /// This function stores SignedInfo to the specified XML node.
        /// </remarks>
        public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
        {
            // A null document raises an error before anything is created or changed.
            if (Document == null)
	            throw new SBXMLDefs.EElXMLSecurityError(725002, "No XML document available.");
            SBXMLCore.TElXMLDOMElement result = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "SignedInfo");
            // The new element replaces any previously loaded one in FXMLElement.
            FXMLElement = result;
            if ((FID != null ? FID.Length : 0) > 0)
	            result["Id"] = FID;
            SBXMLCore.TElXMLDOMElement C14NElement;
            // CanonicalizationMethod, and with it InclusiveNamespaces, is written only when an
            // algorithm is set; a prefix list alone produces nothing.
            if ((FCanonicalizationMethod != null ? FCanonicalizationMethod.Length : 0) > 0)
            {
                C14NElement = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "CanonicalizationMethod");
                C14NElement["Algorithm"] = FCanonicalizationMethod;
                // The InclusiveNamespaces child is appended while result is pushed on the
                // formatter, and the matching Pop must come before C14NElement itself is appended
                // to result; the Push and Pop are kept paired even when no prefix list is written.
                SBXMLCore.TElXMLCustomFormatter.Push(Formatter, result);
                if ((FInclNSPrefixList != null ? FInclNSPrefixList.Length : 0) > 0)
                {
                    SBXMLCore.TElXMLDOMElement InclNSElement = Document.CreateElementNS("http://www.w3.org/2001/10/xml-exc-c14n#", "InclusiveNamespaces");
                    // Declares the exclusive canonicalization namespace on InclusiveNamespaces
                    // under FExclCanonPrefix, "ec" unless changed.
                    SBXMLUtils.__Global.AddPrefixes(InclNSElement, FExclCanonPrefix, "http://www.w3.org/2001/10/xml-exc-c14n#");
                    InclNSElement["PrefixList"] = FInclNSPrefixList;
                    SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, C14NElement, InclNSElement);
                }
                SBXMLCore.TElXMLCustomFormatter.Pop(Formatter);
                SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, result, C14NElement);
            }
            try
            {
                // Reads the field rather than the property, so saving does not create an empty
                // signature method, and an empty one is omitted.
                if (FSignatureMethod != null && !FSignatureMethod.IsEmpty())
                    SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, result, FSignatureMethod, Document);
                bool sigPropRefAppended = false;
                if (FReferences != null)
                {
                    // The loop writes each reference in order and inserts SigPropRef just before
                    // the reference at FSigPropRefIndex; with three references and index 1 the
                    // output is Reference0, SigPropRef, Reference1, Reference2.
                    int i = 0;
                    int limit = FReferences.Count - 1;
                    if (i <= limit)
                    {
                        // The Pascal-style loop raises the bound by one and stops on inequality,
                        // so it runs Count times and is skipped entirely when the list is empty.
                        limit++;
                        do
                        {
                            if (FSigPropRef != null && i == FSigPropRefIndex)
                            {
                                SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, result, FSigPropRef, Document);
                                sigPropRefAppended = true;
                            }
                            SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, result, FReferences[i], Document);
                            i++;
                        }
                        while (i != limit);
                    }
                }
                // Covers an index of -1, an index at or past the end, and a null or empty
                // reference list; in each case SigPropRef goes after all references.
                if (FSigPropRef != null && !sigPropRefAppended)
                    SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, result, FSigPropRef, Document);
            }
            catch (System.Exception)
            {
                // On any failure while appending children, the partly built element is freed and
                // the same exception is rethrown, so the caller gets no element.
                object tmpResult = result;
                SBUtils.__Global.FreeAndNil(ref tmpResult);
                result = (SBXMLCore.TElXMLDOMElement) tmpResult;
                throw;
            }
            return result;
        }
        #endregion

        #region PublicProperties

        /// <summary>
        /// Specifies ID of the SignedInfo element.
        /// </summary>
        /// <remarks>
        /// This property specifies ID of the SignedInfo element.
        /// </remarks>
        public string ID
        {
            // Returns the stored value as is, which may be empty but is set to an empty string by
            // the constructor and Clear.
            get { return FID; }
            set { FID = value; }
        }

        /// <summary>
        /// Canonicalization algorithm.
        /// </summary>
        /// <remarks>
        /// This property specifies canonicalization algorithm used to compute signed info hash.
        /// </remarks>
        public string CanonicalizationMethod
        {
            get { return FCanonicalizationMethod; }
            set { FCanonicalizationMethod = value; }
        }

        /// <summary>
        /// Prefix used for Exclusive canonicalization.
        /// </summary>
        /// <remarks>
        /// This property specifies prefix used for Exclusive canonicalization.
        /// </remarks>
        public string ExclusiveCanonicalizationPrefix
        {
            get { return FExclCanonPrefix; }
            set { FExclCanonPrefix = value; }
        }

        /// <summary>
        /// Namespaces to include during exclusive canonicalization.
        /// </summary>
        /// <remarks>
        /// This property specifies namespaces to include during exclusive canonicalization.
        /// </remarks>
        public string InclusiveNamespacesPrefixList
        {
            get { return FInclNSPrefixList; }
            set { FInclNSPrefixList = value; }
        }

        /// <summary>
        /// Signature method.
        /// </summary>
        /// <remarks>
        /// This property specifies the algorithm used to produce the signature.
        /// </remarks>
        public TElXMLSignatureMethodType SignatureMethod
        {
            get
            {
                TElXMLSignedInfo _this = this;
                // Reading this property creates an empty signature method when none exists;
                // SaveToXML still omits it while it stays empty.
                return _this.GetSignatureMethod();
            }
            // The setter stores the instance directly and from then on Clear and Destroy free it.
            set { FSignatureMethod = value; }
        }

        /// <summary>
        /// A list of references.
        /// </summary>
        /// <remarks>
        /// Returns the list of references in the signature.
        /// </remarks>
        public SBXMLSec.TElXMLReferenceList References
        {
            get
            {
                TElXMLSignedInfo _this = this;
                // Never returns null; the first read creates an owned list.
                return _this.GetReferences();
            }
            set
            {
                TElXMLSignedInfo _this = this;
                // Passes the list to SetReferences, which frees any owned list and keeps the new
                // one without taking ownership.
                _this.SetReferences(value);
            }
        }

        /// <summary>
        /// Signature property reference.
        /// </summary>
        /// <remarks>
        /// This property returns signature properties reference.
        /// </remarks>
        public SBXMLSec.TElXMLReference SigPropRef
        {
            // Read-only here; it holds only what has been placed in FSigPropRef and is freed with
            // this object.
            get { return FSigPropRef; }
        }
        #endregion
    }
    #endregion

    #region TElXMLSignatureValue
	/// <summary>
	/// Represents the SignatureValue element.
	/// </summary>
	public class TElXMLSignatureValue : SBXMLCore.TElXMLCustomElement
	{
        #region Implementaion
        /// <summary>
        /// Holds the Id attribute of SignatureValue; empty means it is not written.
        /// </summary>
        protected internal string FID;
        /// <summary>
        /// Holds the raw signature bytes; they are base64-decoded on load and base64-encoded on
        /// save.
        /// </summary>
        protected internal byte[] FValue;

		/// <summary>
		/// Stores the result of CloneArray on the given array rather than the caller's array
		/// reference itself.
		/// </summary>
		protected internal void SetValue(byte[] v)
		{
			FValue = SBUtils.__Global.CloneArray( v );
		}
		#endregion

        #region ClassBody
		public TElXMLSignatureValue()
		{
		    FID = SBXMLDefs.__Global.EmptyXMLString;
		    // The value starts as a zero-length array, which IsEmpty and SaveToXML treat as no
		    // value.
		    SBUtils.__Global.SetLength( ref FValue, 0 );
		}
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString( ref FID );
            SBUtils.__Global.ReleaseArray( ref FValue );
	        base.Destroy();
        }
		public override void Clear()
        {
            // Clears the base state, then resets the Id and shortens the value to zero length.
            base.Clear();
            FID = SBXMLDefs.__Global.EmptyXMLString;
            SBUtils.__Global.SetLength( ref FValue, 0 );
        }
		public bool IsEmpty()
        {
            // Null and zero-length are both empty; for example an element with an Id but no bytes
            // is not empty.
            bool result = (FID != null ? FID.Length : 0) == 0 && (FValue != null ? FValue.Length : 0) == 0;
            return result;
        }
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
        {
            // Clear runs first, so a failed load leaves an empty value rather than the previous
            // one.
            Clear();
            if (Element == null) 
                throw new SBXMLDefs.EElXMLSecurityError(725006, "No XML element available.");
            // Accepts the element when the local name matches and either the namespace is the
            // signature namespace or the prefix is "ds", the same rule as SignedInfo.
            if (Element.LocalName != "SignatureValue" || Element.NamespaceURI != "http://www.w3.org/2000/09/xmldsig#" && Element.Prefix != "ds")
                throw new SBXMLDefs.EElXMLSecurityError(725009, "Invalid XML element: expected {0}:{1} element", "ds", "SignatureValue");
	        FXMLElement = Element;
            FID = Element["Id"];
            // The element's text is taken through GetStrictTextFromXMLElement and decoded from
            // base64 into FValue.
            FValue = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement(Element));
        }

		/// <summary>
		/// A null document raises an error; otherwise the element always gets created, even with no
		/// Id and no value.
		/// </summary>
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
        {
            string SignatureValue = null;
            if (Document == null) 
                throw new SBXMLDefs.EElXMLSecurityError(725002, "No XML document available.");
            SBXMLCore.TElXMLDOMElement result = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "SignatureValue");
            FXMLElement = result;
            if ((FID != null ? FID.Length : 0) > 0)
                result["Id"] = FID;
            try
            {
                // With an empty value the element is saved with no text content at all.
                if ((FValue != null ? FValue.Length : 0) > 0)
                {
                    SignatureValue = SBXMLUtils.__Global.ConvertToBase64String( FValue );
		    	    // The encoded text is appended through the formatter instead of directly, so
		    	    // formatting applies to it.
		    	    SBXMLCore.TElXMLCustomFormatter.AppendText( Formatter, result, SignatureValue, 1 );
                }
		    }
		    finally
		    {
                // Releases the temporary encoded string whether or not AppendText throws.
                SBUtils.__Global.ReleaseString( ref SignatureValue );
            }		
        	return result;
        }
        #endregion

        #region PublicProperties

        /// <summary>
        /// ID of the signature value.
        /// </summary>
        /// <remarks>
        /// This property specifies signature value name.
        /// </remarks>
        public string ID
        {
            get { return FID; }
            set { FID = value; }
        }

        /// <summary>
        /// Signature value for the document hash.
        /// </summary>
        /// <remarks>
        /// This property specifies signature value for the document hash.
        /// </remarks>
        public byte[] Value
        {
            // Returns the stored array itself, so changes made to it by the caller affect this
            // object.
            get { return FValue; }
            set
            {
                TElXMLSignatureValue _this = this;
                // The setter goes through SetValue, so the stored array is the CloneArray result.
                _this.SetValue(value);
            }
        }
        #endregion
	}
    #endregion

    #region TElXMLSignatureMethodType
	/// <summary>
	/// Represents the SignatureMethod element of the type.
	/// </summary>
	public class TElXMLSignatureMethodType : SBXMLCore.TElXMLCustomElement
	{
        #region Implementaion
        /// <summary>
        /// Holds the Algorithm attribute; an empty value is not written on save.
        /// </summary>
        protected internal string FAlgorithm;
        /// <summary>
        /// Zero means no HMACOutputLength child; only positive values are written.
        /// </summary>
        protected internal int FHMACOutputLength;
        /// <summary>
        /// Holds at most one parameter object, created on load from ParametersR3411 or
        /// RSAPSSParams, or set through the property; it is freed by Clear and Destroy.
        /// </summary>
        protected internal SBXMLSec.TElXMLAlgorithmParameters FParameters;
        #endregion

        #region ClassBody
		/// <summary>
		/// Starts empty: no algorithm, no output length and no parameters.
		/// </summary>
		public TElXMLSignatureMethodType()
		{
		    FAlgorithm = SBXMLDefs.__Global.EmptyXMLString;
		    FParameters = null;
		    FHMACOutputLength = 0;
		}
        public override void Destroy()
        {
            object tmpParameters = FParameters;
            SBUtils.__Global.FreeAndNil(ref tmpParameters);
            FParameters = (SBXMLSec.TElXMLAlgorithmParameters) tmpParameters;
            SBUtils.__Global.ReleaseString(ref FAlgorithm);
            base.Destroy();
        }
        public override void Clear()
        {
            // The parameters object is freed and nulled, so a following load always starts without
            // parameters.
            base.Clear();
            FAlgorithm = SBXMLDefs.__Global.EmptyXMLString;
            FHMACOutputLength = 0;
            object tmpParameters = FParameters;
            SBUtils.__Global.FreeAndNil(ref tmpParameters);
            FParameters = (SBXMLSec.TElXMLAlgorithmParameters) tmpParameters;
        }

		public bool IsEmpty()
        {
            // FParameters is ignored; a method with only parameters counts as empty, and
            // SignedInfo.SaveToXML then leaves the whole SignatureMethod out.
            bool result = (FAlgorithm != null ? FAlgorithm.Length : 0) == 0 && !(FHMACOutputLength > 0);
            return result;
        }
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
        {
            // Clearing first also frees any previous parameters, which the type checks below
            // depend on.
            Clear(); 
            if (Element == null) 
                throw new SBXMLDefs.EElXMLSecurityError(725006, "No XML element available.");
            // Uses the same rule as the other elements: the name must match and the namespace must
            // be the signature namespace or the prefix "ds".
            if (Element.LocalName != "SignatureMethod" || Element.NamespaceURI != "http://www.w3.org/2000/09/xmldsig#" && Element.Prefix != "ds")
                throw new SBXMLDefs.EElXMLSecurityError(725009, "Invalid XML element: expected {0}:{1} element", "ds", "SignatureMethod");
            FXMLElement = Element;
            FAlgorithm = Element["Algorithm"];
            SBXMLCore.TElXMLDOMElement HMACOutputLengthElement = SBXMLSec.__Global.FindChildElementSig(Element, "HMACOutputLength");
            if (HMACOutputLengthElement != null)
            {
                // The child's text is trimmed and parsed with StrToInt; for example " 160 " gives
                // 160, and the error for text that does not parse comes from StrToInt.
                FHMACOutputLength = SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(HMACOutputLengthElement)));
            }
            // The variable is reused for the ParametersR3411 child searched by namespace and
            // prefix in the cpxmlsec namespace.
            HMACOutputLengthElement = SBXMLUtils.__Global.FindChildElement(Element, "ParametersR3411", "urn:ietf:params:xml:ns:cpxmlsec", "cpxmlsec");
            if (HMACOutputLengthElement != null)
            {			
		        // Clear has just nulled FParameters, so this block always creates a new
		        // TElXMLGOSTR3411Parameters; the type check only matters if this block is reached
		        // with parameters already set.
		        if (FParameters == null)
			        FParameters = new SBXMLSec.TElXMLGOSTR3411Parameters();
		        else if (!(FParameters is SBXMLSec.TElXMLGOSTR3411Parameters))												   
			        throw new SBXMLDefs.EElXMLError(725009, "Invalid XML element.");
		        FParameters.LoadFromXML(HMACOutputLengthElement);
            }
            // The variable is reused again for the RSAPSSParams child in the xmldsig-more
            // namespace.
            HMACOutputLengthElement = SBXMLUtils.__Global.FindChildElement(Element, "RSAPSSParams", "http://www.w3.org/2007/05/xmldsig-more#", "pss");
            if (HMACOutputLengthElement != null)
            {			
		        // If ParametersR3411 was already loaded, FParameters holds the other type and this
		        // check throws, so an element carrying both parameter children is rejected.
		        if (FParameters == null)
			        FParameters = new SBXMLSec.TElXMLRSAPSSParameters();
		        else if (!(FParameters is SBXMLSec.TElXMLRSAPSSParameters))	 
			        throw new SBXMLDefs.EElXMLError(725009, "Invalid XML element.");
		        FParameters.LoadFromXML(HMACOutputLengthElement);
	        }
        }
		/// <summary>
		/// Writes the element, then the Algorithm attribute, then the HMACOutputLength child, then
		/// the parameters, in that fixed order.
		/// </summary>
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
        {
       		SBXMLCore.TElXMLDOMElement HMACOutputLength;
		    string HMACOutputLengthStr = null;
            if (Document == null) 
                throw new SBXMLDefs.EElXMLSecurityError(725002, "No XML document available.");
            SBXMLCore.TElXMLDOMElement result = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "SignatureMethod");
            FXMLElement = result;
            if ((FAlgorithm != null ? FAlgorithm.Length : 0) > 0)
                result["Algorithm"] = FAlgorithm;
            try
            {
                // A zero or negative length writes no HMACOutputLength child.
                if (FHMACOutputLength > 0)
                {
                    HMACOutputLength = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "HMACOutputLength");
                    HMACOutputLengthStr = SBStrUtils.__Global.IntToStr(FHMACOutputLength);
                    // The number is written as decimal text, for example 160 becomes "160".
                    SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, result, HMACOutputLength, HMACOutputLengthStr, 0);
                }
            }
            finally
            {
                // Releases the temporary number string whether or not appending fails.
                SBUtils.__Global.ReleaseString(ref HMACOutputLengthStr);
            }
            // Parameters are appended whenever present, even when the algorithm is empty.
            if (FParameters != null)
            {
                SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, result, FParameters, Document);			
            }
            return result;
        }
        #endregion

        #region PublicProperties

        /// <summary>
        /// Signature algorithm type.
        /// </summary>
        /// <remarks>
        /// This property indicates signature algorithm type.
        /// </remarks>
        public string Algorithm
        {
            get { return FAlgorithm; }
            set { FAlgorithm = value; }
        }

        /// <summary>
        /// Length of HMAC output.
        /// </summary>
        /// <remarks>
        /// This property indicates length of HMAC output.
        /// </remarks>
        public int HMACOutputLength
        {
            get { return FHMACOutputLength; }
            // No range check is made; only values above zero affect IsEmpty and SaveToXML.
            set { FHMACOutputLength = value; }
        }

        /// <summary>
        /// Parameters for the specified signature and key algorithms.
        /// </summary>
        /// <remarks>
        /// This property indicates parameters for the specified signature and key algorithms.
        /// </remarks>
        public SBXMLSec.TElXMLAlgorithmParameters Parameters
        {
            get { return FParameters; }
            // The setter stores the instance without freeing the previous one; whatever is stored
            // is later freed by Clear and Destroy.
            set { FParameters = value; }
        }
        #endregion
	}
    #endregion

    #region TElXMLObjectList
	/// <summary>
	/// Represents the list of TElXMLObject objects.
	/// </summary>
	public class TElXMLObjectList : SBBaseClasses.TSBDisposableBase
	{
        #region Implementaion
        /// <summary>
        /// Holds the TElXMLObject items; the list frees them in Clear and Delete.
        /// </summary>
        protected internal SBLists.ArrayList FObjects;
        protected internal int GetCount()
        {
            int result = FObjects.Count;
            return result;
        }
        /// <summary>
        /// Valid indexes run from 0 to Count - 1; anything else raises an error carrying the index.
        /// </summary>
        protected internal TElXMLObject GetObjects(int Index)
        {
            TElXMLObjectList _this = this;
            TElXMLObject result;
            if (Index >= 0 && Index < _this.Count)
                result = FObjects[Index] as TElXMLObject;
            else
                throw new SBXMLDefs.EElXMLSecurityError(724995, "Index out of bounds ({0}).", Index);
            return result;
        }
        #endregion

        #region ClassBody
        /// <summary>
        /// The backing list is created here and freed only in Destroy, so it is never null between
        /// the two.
        /// </summary>
        public TElXMLObjectList()
        {
            FObjects = new SBLists.ArrayList();
        }
        public override void Destroy()
        {
            TElXMLObjectList _this = this;
            // Clear frees every object before the backing list itself is freed.
            _this.Clear();
            object tmpObjects = FObjects;
            SBUtils.__Global.FreeAndNil(ref tmpObjects);
            FObjects = (SBLists.ArrayList) tmpObjects;
            base.Destroy();
        }
        /// <summary>
        /// A null object is not stored and -1 is returned; otherwise the result is the index
        /// assigned by FObjects.Add.
        /// </summary>
        public int Add(TElXMLObject AObject)
        {
            int result;
            if (AObject != null)
                result = FObjects.Add(AObject);
            else
                result = -1;
            return result;
        }
        /// <summary>
        /// Frees each object and nulls its slot, then empties the list; an empty list skips the
        /// loop.
        /// </summary>
        public void Clear()
        {
            int i = 0;
            int limit = FObjects.Count - 1;
            if (i <= limit)
            {
                // The bound is raised by one and the loop stops on inequality, so it runs exactly
                // Count times.
                limit++;
                do
                {
                    (FObjects[i] as TElXMLObject).Free();
                    FObjects[i] = null;
                    i++;
                }
                while (i != limit);
            }
            // Runs even when the list was already empty, leaving Count at zero.
            FObjects.Clear();
        }
        
        /// <summary>
        /// Number of objects in the list.
        /// </summary>
        /// <remarks>
        /// This property indicates number of objects in the list.
        /// </remarks>
        public int Count
        {
            get
            {
                TElXMLObjectList _this = this;
                return _this.GetCount();
            }
        }
        /// <summary>
        /// Frees the object before removing its slot; an index outside 0 to Count - 1 raises an
        /// error and leaves the list unchanged.
        /// </summary>
        public void Delete(int Index)
        {
            TElXMLObjectList _this = this;
            if (Index >= 0 && Index < _this.Count)
            {
                (FObjects[Index] as TElXMLObject).Free();
                FObjects.RemoveAt(Index);
            }
            else
                throw new SBXMLDefs.EElXMLSecurityError(724995, "Index out of bounds ({0}).", Index);
        }
        /// <summary>
        /// A null object is ignored without error, and the index goes to FObjects.Insert without
        /// the range check used by Delete and GetObjects.
        /// </summary>
        public void Insert(int Index, TElXMLObject AObject)
        {
            if (AObject != null)
                FObjects.Insert(Index, AObject);
        }
        
        /// <summary>
        /// Indexed access to objects.
        /// </summary>
        /// <remarks>
        /// Use this property to iterate through the collection of objects.
        /// </remarks>
        [System.Runtime.CompilerServices.IndexerName("Objects")]
        public TElXMLObject this[int Index]
        {
            get
            {
                TElXMLObjectList _this = this;
                return _this.GetObjects(Index);
            }
        }
        /// <summary>
        /// Returns the same item as the Objects indexer, with the same bounds check.
        /// </summary>
        [ System.Runtime.CompilerServices.SpecialName ]
        public TElXMLObject get_ObjectsDefault(int Index)
        {
            TElXMLObjectList _this = this;
            return _this.GetObjects(Index);
        }
        #endregion
	}
    #endregion

    #region TElXMLObject
	/// <summary>
	/// Represents the XML Object element of the type.
	/// </summary>
	public class TElXMLObject : SBXMLCore.TElXMLCustomElement
	{
        #region Implementaion
        /// <summary>
        /// Holds the Id, MimeType and Encoding attributes; empty values are not written on save.
        /// </summary>
        protected internal string FID;
        protected internal string FMimeType;
        protected internal string FEncoding;
        /// <summary>
        /// Holds, in document order, parsed TElXMLSignatureProperties, TElXMLManifest and
        /// TElXMLSignature instances and cloned DOM nodes for all other kept content.
        /// </summary>
        protected internal SBLists.ArrayList FDataList;

		/// <summary>
		/// Disposes each item that implements IDisposable, nulls its slot, then empties the list;
		/// other items are only dropped.
		/// </summary>
		protected internal void ClearData()
		{
			int i = 0;
			int limit = FDataList.Count - 1;
			if (i <= limit)
			{
				limit++;
				do
				{
					if (FDataList[i] is System.IDisposable) 
						(FDataList[i] as System.IDisposable).Dispose();
					FDataList[i] = null;
					i++;
				}
				while (i != limit);
			}			
			FDataList.Clear();
		}
        #endregion

        #region ClassBody
		/// <summary>
		/// The data list is created here, so IsEmpty and ClearData can read its count without a
		/// null check.
		/// </summary>
		public TElXMLObject()
		{
		    FDataList = new SBLists.ArrayList();
		    FID = SBXMLDefs.__Global.EmptyXMLString;
		    FMimeType = SBXMLDefs.__Global.EmptyXMLString;
		    FEncoding = SBXMLDefs.__Global.EmptyXMLString;
		}
        public override void Destroy()
        {
            // The items are disposed before the list holding them is freed.
            ClearData();
            object tmpDataList = FDataList;
            SBUtils.__Global.FreeAndNil(ref tmpDataList);
            FDataList = (SBLists.ArrayList) tmpDataList;
            SBUtils.__Global.ReleaseString(ref FID);
            SBUtils.__Global.ReleaseString(ref FMimeType);
            SBUtils.__Global.ReleaseString(ref FEncoding);
            base.Destroy();
        }
        public override void Clear()
        {
            base.Clear();
            // The data is cleared after the base state and before the attributes are reset.
            ClearData();
            FID = SBXMLDefs.__Global.EmptyXMLString;
            FMimeType = SBXMLDefs.__Global.EmptyXMLString;
            FEncoding = SBXMLDefs.__Global.EmptyXMLString;
        }

		public bool IsEmpty()
        {
            // The object is empty only when all three attributes are empty and the data list holds
            // nothing.
            bool result = (FID != null ? FID.Length : 0) == 0 && (FMimeType != null ? FMimeType.Length : 0) == 0 && (FEncoding != null ? FEncoding.Length : 0) == 0 && FDataList.Count == 0;
            return result;
        }
		
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			// Clear runs first, so earlier data is disposed even if the element is then rejected.
			Clear(); 
            if (Element == null) 
                throw new SBXMLDefs.EElXMLSecurityError(725006, "No XML element available.");
            // Accepts the element when the name is Object and the namespace is the signature
            // namespace or the prefix is "ds".
            if (Element.LocalName != "Object" || Element.NamespaceURI != "http://www.w3.org/2000/09/xmldsig#" && Element.Prefix != "ds")
                throw new SBXMLDefs.EElXMLSecurityError(725009, "Invalid XML element: expected {0}:{1} element", "ds", "Object");
			FXMLElement = Element;
			FID = Element["Id"];
			FMimeType = Element["MimeType"];
			FEncoding = Element["Encoding"];
			SBXMLCore.TElXMLDOMNode node = Element.FirstChild;
			while (node != null)
			{
				// Only elements in the signature namespace or with the "ds" prefix are parsed into
				// typed objects; unknown ones of that kind are kept as deep clones.
				if (node.NodeType == 1 && (node.NamespaceURI == "http://www.w3.org/2000/09/xmldsig#" || node.Prefix == "ds"))
				{
					if (node.LocalName == "SignatureProperties")
					{
                        TElXMLSignatureProperties prop = new TElXMLSignatureProperties();
						// Each parsed item is added before it is loaded, so an item whose load
						// throws is still disposed by a later ClearData.
						FDataList.Add(prop);
                        prop.LoadFromXML((SBXMLCore.TElXMLDOMElement) node);
					}
					else if (node.LocalName == "Manifest")
					{
                        TElXMLManifest manif = new TElXMLManifest();
						FDataList.Add(manif);
                        manif.LoadFromXML((SBXMLCore.TElXMLDOMElement) node);
					}
					else if (node.LocalName == "Signature")
					{
                        TElXMLSignature sig = new TElXMLSignature();
						FDataList.Add(sig);
                        sig.LoadFromXML((SBXMLCore.TElXMLDOMElement) node);
					}
					else
						FDataList.Add(node.CloneNode(true));
				}
				else
				{
					// Whitespace-only text nodes are dropped, so "\n  " between children is not
					// kept, while text with content, comments and elements of other namespaces are
					// cloned.
					string trimmedValue = node.NodeType != 3 ? null : SBStrUtils.__Global.StringTrim(node.NodeValue);
					if (node.NodeType != 3 || (trimmedValue != null ? trimmedValue.Length : 0) > 0)
						FDataList.Add(node.CloneNode(true));
				}
				node = node.NextSibling;
			}
		}
		
		/// <summary>
		/// Writes the attributes, then each data item in list order.
		/// </summary>
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (Document == null) 
				throw new SBXMLDefs.EElXMLSecurityError(725002, "No XML document available.");
			SBXMLCore.TElXMLDOMElement result = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "Object");
			FXMLElement = result;
			if ((FID != null ? FID.Length : 0) > 0)
				result["Id"] = FID;
			if ((FMimeType != null ? FMimeType.Length : 0) > 0)
				result["MimeType"] = FMimeType;
			if ((FEncoding != null ? FEncoding.Length : 0) > 0)
				result["Encoding"] = FEncoding;
			// Items of any type not handled below are skipped without error.
			int limit = FDataList.Count - 1;
			int i = 0;
			if (i <= limit)
			{
				limit++;
				do
				{
					if (FDataList[i] is TElXMLSignatureProperties)
					{
						SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, result, FDataList[i] as TElXMLSignatureProperties, Document);
					}
					else if (FDataList[i] is TElXMLManifest)
					{
						// A manifest is saved directly with result pushed on the formatter and
						// appended only after the Pop, unlike the other typed items which go
						// through AppendElement.
						SBXMLCore.TElXMLCustomFormatter.Push(Formatter, result);
                        SBXMLCore.TElXMLDOMElement tmpNode = (FDataList[i] as TElXMLManifest).SaveToXML(Document, Formatter);
						SBXMLCore.TElXMLCustomFormatter.Pop(Formatter);
						SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, result, tmpNode);
					}
					else if (FDataList[i] is TElXMLSignature)
					{
						SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, result, FDataList[i] as TElXMLSignature, Document);
					}
					else if (FDataList[i] is SBXMLCore.TElXMLDOMNode)
					{
						// DOM nodes are cloned into the target document and appended directly,
						// bypassing the formatter.
						result.AppendChild((FDataList[i] as SBXMLCore.TElXMLDOMNode).CloneNode(true, Document));
					}
					i++;
				}
				while (i != limit);
			}			
			return result;
		}
		#endregion

        #region PublicProperties

        /// <summary>
        /// ID of the object.
        /// </summary>
        /// <remarks>
        /// This property specifies object name.
        /// </remarks>
        public string ID
        {
            get { return FID; }
            set { FID = value; }
        }

        /// <summary>
        /// MIME type of the object.
        /// </summary>
        /// <remarks>
        /// This property specifies MIME type of the object.
        /// </remarks>
        public string MimeType
        {
            get { return FMimeType; }
            set { FMimeType = value; }
        }

        /// <summary>
        /// Object encoding declaration.
        /// </summary>
        /// <remarks>
        /// This property indicates objects data encoding.
        /// </remarks>
        public string Encoding
        {
            get { return FEncoding; }
            set { FEncoding = value; }
        }

        /// <summary>
        /// List of objects.
        /// </summary>
        /// <remarks>
        /// This property indicates objects stored within.
        /// </remarks>
        public SBLists.ArrayList DataList
        {
            // Returns the live list, so items added or removed through it are saved by SaveToXML
            // and disposed by Clear and Destroy.
            get { return FDataList; }
        }
        #endregion
	}
    #endregion

    #region TElXMLSignatureProperties
	/// <summary>
	/// Represents the  XML Signature Properties element of the type.
	/// </summary>
	public class TElXMLSignatureProperties : SBXMLSec.TElXMLProperties
	{
        #region ClassBody
		/// <summary>
		/// Sets the name prefix, namespace and prefix fields of the base properties class to
		/// "Signature", the signature namespace and "ds".
		/// </summary>
		public TElXMLSignatureProperties()
		{
		    FNamePrefix = "Signature";
		    FNamespaceURI = "http://www.w3.org/2000/09/xmldsig#";
		    FPrefix = "ds";
		}
        #endregion
	}
    #endregion
}
