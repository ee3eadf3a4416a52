/*
 * Implements the XML-DSig building blocks for key info items and Reference elements.
 * TElXMLReference holds a Reference's Id, Type and URI, its transform chain, and its digest
 * method, parameters and value. It loads these from a DOM element and writes them back to one. The
 * referenced content comes from one of several sources: a byte array, a single node, a node set,
 * or a stream window. ProcessData runs that content through the transform chain into a hash
 * function. UpdateDigestValue wraps ProcessData to store the resulting digest, and its Mode
 * overloads recompute the digest under alternative handling of prefixed roots or base64
 * transforms.
 */
namespace SBXMLSec
{
	using System;
	using System.Diagnostics;
	using System.IO;

	using SBConstants;
	using SBCustomCertStorage;
	using SBCustomCertStorageConstants;
	using SBCryptoProv;
	using SBSHA1;
	using SBSHA2;
	using SBMD;
	using SBSHA3;
	using SBX509;
	using SBX509Ext;
	using SBPKCS11Defs;
	using SBPublicKeyCrypto;
	using SBRSA;
	using SBEncUtils;
	using SBDSA;
	using SBAES;
	using SBDES;
	using SBXMLTransform;
	using SBXMLEnc;
	using SBXDSP;
	using SBXMLCore;
	using SBTypes;
	using SBStrUtils;
	using SBUtils;
	using SBHMAC;
	using SBTSPCommon;
	using SBTSPCli;
	using SBWinUtils;
	using SBXMLDefs;
	using SBCAdESCli;
	using SBSPKINetDefs;
	using SBCMSCommon;
	using SBCMSTypes;
	using SBCAdES;
	using SBXAdESDef;
	using SBASN1;
	using SBASN1Tree;
	using SBHashFunction;
	using SBCMSUtils;
	using SBXMLUtils;

	/// <summary>
	/// Key info item that carries an optional crypto provider manager and an OwnResources flag, and
	/// exposes a metaclass for creating instances of its kind.
	/// </summary>
	public class TElXMLKeyInfoData : TElXMLKeyInfoItem
	{
		/// <summary>
		/// Only stored by the second constructor and dropped in Destroy; never freed by this class.
		/// </summary>
		protected SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;
		/// <summary>
		/// Stored and exposed through OwnResources; this class does not read it itself.
		/// </summary>
		protected bool FOwnResources;

		public TElXMLKeyInfoData(bool AOwnResources) 
		{
			FOwnResources = AOwnResources;
			FCryptoProviderManager = null;
		}

		/// <summary>
		/// Prov is accepted for signature compatibility with MetaClass.@new but is not stored.
		/// </summary>
		public TElXMLKeyInfoData(bool AOwnResources, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov) 
		{
			FOwnResources = AOwnResources;
			FCryptoProviderManager = Manager;
		}

		/// <summary>
		/// Drops the manager reference without freeing it, then lets the base class release itself.
		/// </summary>
		public override void Destroy()
		{
		    FCryptoProviderManager = null;
		    base.Destroy();
		}

		/// <summary>
		/// Metaclass of the key-info data kinds: each kind's metaclass creates its own instances.
		/// The base kind is abstract in use, so its metaclass only names the type.
		/// </summary>
		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected MetaClass()
			{
			}

			public virtual System.Type ActualType()
			{
				return typeof(TElXMLKeyInfoData);
			}

			public virtual object @new(bool OwnResources)
			{
				return new TElXMLKeyInfoData(OwnResources);
			}

			public virtual object @new(bool AOwnResources, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov)
			{
				return new TElXMLKeyInfoData(AOwnResources, Manager, Prov);
			}
		}

		/// <summary>
		/// Returns the shared singleton; being virtual, a derived kind can return its own metaclass
		/// so callers create instances of the right type.
		/// </summary>
		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		public bool OwnResources
		{
		    get
		    {
			    return FOwnResources;
		    }

		    set
		    {
			    FOwnResources = value;
		    }

		}
	}

	/// <summary>
	/// Base of key info items: both XML hooks do nothing here and produce no element.
	/// </summary>
	public class TElXMLKeyInfoItem : SBBaseClasses.TSBDisposableBase
	{
		public virtual void LoadFromXML(SBXMLCore.TElXMLDOMNode  Element)
		{
		}

		// SaveToXML returns element which is not appended to Document.
		public virtual SBXMLCore.TElXMLDOMNode  SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter = null)
		{
			// The base implementation always yields null, so callers must handle a missing
			// element.
			SBXMLCore.TElXMLDOMNode Result = null;
			return Result;
		}
	}

	/// <summary>
	/// Wrapper for a ds:Reference element. Resolved content is referenced, not owned: node, node
	/// set and stream are never freed by this class.
	/// </summary>
	public class TElXMLReference : SBXMLCore.TElXMLCustomElement
	{
		/// <summary>
		/// Default digest method, used by the constructor and Clear.
		/// </summary>
		private const short DigestMethodSHA1 = 1;
		/// <summary>
		/// Selecting this method makes the reference create TElXMLGOSTR3411Parameters for the
		/// digest.
		/// </summary>
		private const short DigestMethodGOSTR3411 = 8;

		protected short FDigestMethod;
		/// <summary>
		/// Raw digest bytes. They are decoded from base64 on load and encoded on save.
		/// </summary>
		protected byte[] FDigestValue;
		protected TElXMLAlgorithmParameters FDigestMethodParameters;
		protected string FID;
		protected string FRefType;
		protected string FURI;
		/// <summary>
		/// Literal referenced bytes. When non-empty, they take priority over every other content
		/// source in ProcessData.
		/// </summary>
		protected byte[] FURIData;
		protected SBXMLCore.TElXMLDOMNode FURINode;
		/// <summary>
		/// Node set hashed node by node, in order, by ProcessData.
		/// </summary>
		protected SBXMLCore.TElXMLNodeSet FURINodes;
		/// <summary>
		/// Stream read from FURIStreamOffset; the count limits how much is hashed.
		/// </summary>
		protected System.IO.Stream FURIStream;
		protected long FURIStreamOffset;
		/// <summary>
		/// Byte limit for the stream window, honoured only when positive and smaller than what
		/// remains after the offset.
		/// </summary>
		protected long FURIStreamCount;
		protected SBXMLTransform.TElXMLTransformChain FTransformChain;
		/// <summary>
		/// Invoked by ProcessData when no content source is resolved, letting a handler feed the
		/// hash itself.
		/// </summary>
		protected TSBXMLReferenceProcessDataEvent FOnProcessData;
		
		/// <summary>
		/// Specifies whether element has URI attribute.
		/// </summary>
		/// <remarks>
		/// If True exporter will insert URI attribute even
		/// if URI set to empty string.
		/// If False exported will omit URI attribute.
		/// </remarks>
		protected bool FHasURI;
		
		/// <summary>
		/// Specifies element has to process empty URIData correctly.
		/// </summary>
		protected bool FEmptyURIData;

		/// <summary>
		/// Lets typed fields be passed to the untyped FreeAndNil by round-tripping through an
		/// object local, so the field ends up null.
		/// </summary>
		private static void FreeAndNilObject<T>(ref T Obj) where T : class
		{
		    object Temp = Obj;
		    SBUtils.__Global.FreeAndNil(ref Temp);
		    Obj = (T)Temp;
		}

		/// <summary>
		/// Re-setting the current method is a no-op, so existing parameters survive. Any real
		/// change frees the old parameters and, for GOST R 34.11, creates fresh ones.
		/// </summary>
		protected void SetDigestMethod(short Value)
		{
		    if (FDigestMethod == Value)
		    {
			    return;
		    }

		    FDigestMethod = Value;
		    FreeAndNilObject(ref FDigestMethodParameters);
		    if (FDigestMethod == DigestMethodGOSTR3411)
		    {
			    FDigestMethodParameters = new TElXMLGOSTR3411Parameters();
		    }
		}

		/// <summary>
		/// Stores a copy, so later changes to the caller's array do not affect the digest; the
		/// getter, however, returns the internal array itself.
		/// </summary>
		protected void SetDigestValue(byte[] Value)
		{
		    FDigestValue = SBUtils.__Global.CloneArray(Value);
		}

		/// <summary>
		/// Any assignment, including an empty string, marks the URI attribute as present so
		/// SaveToXML writes URI="".
		/// </summary>
		protected void SetURI(string Value)
		{
		    FURI = Value;

		    /* Specify that reference element has URI attribute */
		    FHasURI = true;
		}

		/// <summary>
		/// The array is stored by reference. A null or zero-length value sets EmptyURIData, so
		/// ProcessData still hashes empty content instead of failing.
		/// </summary>
		protected void SetURIData(byte[] Value)
		{
		    FURIData = Value;

		    /* Specify that URIData is an empty bytearray */
		    FEmptyURIData = (FURIData?.Length ?? 0) == 0;
		}

		/// <summary>
		/// Clearing the flag also blanks the URI, keeping the two consistent for SaveToXML.
		/// </summary>
		protected void SetHasURI(bool Value)
		{
		    FHasURI = Value;
		    if (!FHasURI)
		    {
			    FURI = SBXMLDefs.__Global.EmptyXMLString;
		    }
		}

		/// <summary>
		/// Setting true replaces URIData with an empty array. Setting false leaves the data as it
		/// is.
		/// </summary>
		protected void SetEmptyURIData(bool Value)
		{
		    FEmptyURIData = Value;
		    if (FEmptyURIData)
		    {
			    FURIData = SBUtils.__Global.EmptyArray();
		    }
		}

		/// <summary>
		/// Convenience overload with no manager or provider.
		/// </summary>
		internal void UpdateDigestValue(int Mode)
		{
			UpdateDigestValue(Mode, (SBCryptoProv.TElCustomCryptoProviderManager) null, (SBCryptoProv.TElCustomCryptoProvider) null);
		}

		internal void UpdateDigestValue(int Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov)
		{
		    byte[] TransformedData = null;
		    SBUtils.__Global.SetLength(ref TransformedData, 0);

		    try
		    {
			    // Mode 1 re-digests the URI node as a standalone copy. Mode 2 re-digests with
			    // base64 transforms in old mode. Any other mode leaves DigestValue unchanged.
			    if (Mode == 1)
			    {
				    /* Copy a prefixed root element so that it carries its namespace declaration */
				    SBXMLCore.TElXMLDOMElement URIElement = URINode as SBXMLCore.TElXMLDOMElement;
				    // The copy is needed only when there are no literal bytes and the node is an
				    // element with a prefix and a non-empty namespace in scope. It must also
				    // either have a non-empty URI or not be the document root; otherwise the
				    // method returns without touching DigestValue.
				    bool NeedsCopy = (URIData?.Length ?? 0) == 0 && URIElement != null
					    && (URIElement.Prefix?.Length ?? 0) > 0
					    && (URIElement.GetCurrentNSURI("")?.Length ?? 0) > 0
					    && ((FURI?.Length ?? 0) > 0 || !(URINode.ParentNode is SBXMLCore.TElXMLDOMDocument));
				    if (!NeedsCopy)
				    {
					    return;
				    }

				    // The copy is built from the namespace URI in scope and the local name, with
				    // deep clones of all attributes and children, so the original tree is left
				    // unmodified.
				    SBXMLCore.TElXMLDOMElement CopyElement = URINode.OwnerDocument.CreateElementNS(URIElement.GetCurrentNSURI(""), URINode.LocalName);
				    for (int i = 0; i < URIElement.Attributes.Count; i++)
				    {
					    CopyElement.Attributes.Add(URIElement.Attributes.get_ItemDefault(i).CloneNode(true));
				    }

				    for (SBXMLCore.TElXMLDOMNode Child = URINode.FirstChild; Child != null; Child = Child.NextSibling)
				    {
					    CopyElement.AppendChild(Child.CloneNode(true));
				    }

				    try
				    {
					    // The original parent is passed along with the copy, and the copy is freed
					    // right after transforming even if the transform throws.
					    TransformedData = TransformChain.TransformData((SBXMLCore.TElXMLDOMNode)CopyElement, URINode.ParentNode, (short)1);
				    }
				    finally
				    {
					    FreeAndNilObject(ref CopyElement);
				    }

				    // Same error code and message as the empty-output check in ProcessData.
				    if ((TransformedData?.Length ?? 0) <= 0)
				    {
					    throw new EElXMLSecurityError(725506, "Transform chain returned no data");
				    }

				    // The digest is computed in one call from the transformed bytes rather than
				    // through ProcessData, since the copy is not one of the reference's sources.
				    FDigestValue = __Global.CalculateDigest(TransformedData, FDigestMethod, Manager, Prov);
			    }
			    else if (Mode == 2)
			    {
				    /* Recompute the digest with base64 transforms in old mode */
				    bool HasBase64Transform = false;
				    // Flags every base64 transform in the chain; if none exist, the digest would
				    // be identical, so the method returns early.
				    for (int i = 0; i < FTransformChain.Count; i++)
				    {
					    SBXMLTransform.TElXMLBase64Transform Base64Transform = FTransformChain.get_TransformsDefault(i) as SBXMLTransform.TElXMLBase64Transform;
					    if (Base64Transform != null)
					    {
						    Base64Transform.OldMode = true;
						    HasBase64Transform = true;
					    }
				    }

				    if (!HasBase64Transform)
				    {
					    return;
				    }

				    // The normal digest path runs with the flags set; the finally block restores
				    // OldMode to false even if hashing throws, so the chain is left as it was
				    // found.
				    try
				    {
					    UpdateDigestValue(Manager, Prov);
				    }
				    finally
				    {
					    for (int i = 0; i < FTransformChain.Count; i++)
					    {
						    SBXMLTransform.TElXMLBase64Transform Base64Transform = FTransformChain.get_TransformsDefault(i) as SBXMLTransform.TElXMLBase64Transform;
						    if (Base64Transform != null)
						    {
							    Base64Transform.OldMode = false;
						    }
					    }
				    }
			    }
		    }
		    finally
		    {
			    // Releases the transformed buffer on every path, including early returns.
			    SBUtils.__Global.ReleaseArray(ref TransformedData);
		    }
		}

		/// <summary>Updates the digest value with the given crypto provider manager (no provider).</summary>
		public void UpdateDigestValue(SBCryptoProv.TElCustomCryptoProviderManager Manager)
		{
		    UpdateDigestValue(Manager, (SBCryptoProv.TElCustomCryptoProvider) null);
		}

		/// <summary>Updates the digest value in the given canonicalization mode (0 default, 1 and 2 the variants tried by the verifier).</summary>
		internal void UpdateDigestValue(int Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager)
		{
		    UpdateDigestValue(Mode, Manager, (SBCryptoProv.TElCustomCryptoProvider) null);
		}

		/// <summary>
		/// Uses the default manager and provider.
		/// </summary>
		public void UpdateDigestValue()
		{
		    UpdateDigestValue((SBCryptoProv.TElCustomCryptoProviderManager) null, (SBCryptoProv.TElCustomCryptoProvider) null);
		}

		/// <summary>
		/// Updates digest value for reference element.
		/// </summary>
		/// <remarks><para>Dereferences URI of the element and applies transformation chain. The digest of the transformed
		/// data is assigned to DigestValue. If transformed data is empty raises EElXMLSecurityError exception with message
		/// 'Transform chain returned no data' and error code 725506.</para>
		/// <para>Uses specified crypto provider manager/provider pair to compute the digest value.</para></remarks>

		public void UpdateDigestValue(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov)
		{
		    SBHashFunction.TElHashFunction HashFunc;
		    SBCryptoProv.TElCPParameters HashAlgorithmParams = null;

		    try 
		    {
			    /* Create and exec HashFunction */
			    if (FDigestMethodParameters != null)
			    {
				    HashAlgorithmParams = FDigestMethodParameters.GetCryptoProviderParameters();
			    }

			    HashFunc = new SBHashFunction.TElHashFunction(__Global.DigestMethodToHashAlgorithm(FDigestMethod), HashAlgorithmParams, Manager, Prov);
		    }
		    finally 
		    {
			    // The parameter object converted from DigestMethodParameters is freed as soon as
			    // the hash function has been constructed, or if construction throws.
			    FreeAndNilObject(ref HashAlgorithmParams);
		    }

		    try 
		    {
			    // Canonicalization method 1 is used through the single-argument ProcessData; the
			    // hash function is freed even if processing fails.
			    ProcessData(HashFunc);
			    FDigestValue = HashFunc.Finish();
		    }
		    finally 
		    {
			    FreeAndNilObject(ref HashFunc);
		    }
		}

		/// <summary>
		/// Defaults: SHA-1, empty strings and data, no resolved content, and HasURI true, so a new
		/// reference writes URI="".
		/// </summary>
		public TElXMLReference() 
		{
			FTransformChain = new SBXMLTransform.TElXMLTransformChain("");
			FDigestMethod = DigestMethodSHA1;
			SBUtils.__Global.SetLength(ref FDigestValue, 0);
			FDigestMethodParameters = null;
			FID = SBXMLDefs.__Global.EmptyXMLString;
			FURI = SBXMLDefs.__Global.EmptyXMLString;
			FRefType = SBXMLDefs.__Global.EmptyXMLString;
			SBUtils.__Global.SetLength(ref FURIData, 0);
			FURINode = null;
			FURINodes = null;
			FURIStream = null;
			FURIStreamOffset = 0;
			FURIStreamCount = 0;
			FHasURI = true;
			FEmptyURIData = false;
		}

		/// <summary>
		/// Frees only owned objects (chain, parameters, arrays, strings); node, node set and stream
		/// references are dropped, not freed.
		/// </summary>
		public override void Destroy()
		{
		    FreeAndNilObject(ref FTransformChain);
		    FreeAndNilObject(ref FDigestMethodParameters);
		    SBUtils.__Global.ReleaseArray(ref FDigestValue);
		    SBUtils.__Global.ReleaseArray(ref FURIData);

		    /* Release all internal strings */
		    SBUtils.__Global.ReleaseString(ref FID);
		    SBUtils.__Global.ReleaseString(ref FURI);
		    SBUtils.__Global.ReleaseString(ref FRefType);

		    /* Release pointers */
		    FURINode = null;
		    FURINodes = null;
		    FURIStream = null;

		    /* Free base object */
		    base.Destroy();
		}

		/// <summary>
		/// Transforms, digest bytes, parameters and URIData are deep-copied; node, node set, stream
		/// and event handlers are shared with the source.
		/// </summary>
		public TElXMLReference Clone()
		{
		    TElXMLReference Result = new TElXMLReference();

		    // The default chain made by the constructor is freed before it is replaced, so it is
		    // not leaked.
		    FreeAndNilObject(ref Result.FTransformChain);
		    Result.FTransformChain = FTransformChain.CloneTransforms("");

		    /* Copy each field */
		    Result.FID = FID;
		    Result.FURI = FURI;
		    Result.FRefType = FRefType;

		    /* Copy flags */
		    Result.FHasURI = FHasURI;
		    Result.FEmptyURIData = FEmptyURIData;

		    /* Copy digest properties */
		    Result.FDigestMethod = FDigestMethod;
		    
		    Result.FDigestValue = SBUtils.__Global.CloneArray(FDigestValue);
		    if (FDigestMethodParameters != null)
		    {
			    Result.FDigestMethodParameters = FDigestMethodParameters.Clone();
		    }

		    /* Copy URI properties */
		    Result.FURIData = SBUtils.__Global.CloneArray(FURIData);

			Result.FURINode = FURINode;
			Result.FURINodes = FURINodes;
			Result.FURIStream = FURIStream;

			Result.FURIStreamOffset = FURIStreamOffset;
			Result.FURIStreamCount = FURIStreamCount;

			/* Copy event handlers */
			Result.FOnProcessData = FOnProcessData;

		    return Result;
		}

		/// <summary>
		/// Clears all internal structures.
		/// </summary>
		/// <remarks><para>Clears all internal structures.</para>
		/// <para>Note that the chain is cleared but is not freed. All the URINode, URINodes, and URIStream are
		/// cleared but not freed as the reference element is just a wrapper around an existing external structure.</para>
		/// <para>This is not the same as Destroy as destroyed element is removed and cannot be used again; while
		/// the element is just cleared which means it is reset to its default state.</para></remarks>

		public override void Clear()
		{
		    // Restores the constructor defaults, but the existing transform chain object is kept
		    // and emptied rather than replaced.
		    base.Clear();

		    FTransformChain.Clear();
		    FDigestMethod = DigestMethodSHA1;

		    SBUtils.__Global.SetLength(ref FDigestValue, 0);
		    FreeAndNilObject(ref FDigestMethodParameters);
		    FID = SBXMLDefs.__Global.EmptyXMLString;
		    FURI = SBXMLDefs.__Global.EmptyXMLString;
		    FRefType = SBXMLDefs.__Global.EmptyXMLString;
		    SBUtils.__Global.SetLength(ref FURIData, 0);
		    FURINode = null;
		    FURINodes = null;
		    FURIStream = null;
		    FURIStreamOffset = 0;
		    FURIStreamCount = 0;
		    FHasURI = true;
		    FEmptyURIData = false;
		}


		/// <summary>
		/// Loads Reference element from specified XML element in DOM.
		/// </summary>
		/// <param name="Element"><span class="propertyname">TElXMLDOMElement</span> that specifies DOM element that contains Reference. Element must be not null.</param>
		///
        public override  void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
		    // Clear runs first, so no state from a previous load survives. If an exception is
		    // thrown later, the object is left partly loaded.
		    TElXMLReference self = this;
		    Clear();
		    if (Element == null)
		    {
			    throw new EElXMLError(725003, "No XML element available.");
		    }

		    // Only the local name is checked; the element's namespace is not verified.
		    if (Element.LocalName != "Reference")
		    {
			    throw new EElXMLError(725009, "Invalid XML element: expected {0}:{1} element", "ds", "Reference");
		    }

		    FXMLElement = Element;

		    self.ID = Element["Id"];
		    FRefType = Element["Type"];
		    FURI = Element["URI"];
		    // An empty URI value is ambiguous. Checking for the attribute node tells URI=""
		    // (HasURI stays true) apart from no attribute (HasURI false).
		    if ((FURI?.Length ?? 0) == 0)
		    {
			    FHasURI = Element.GetAttributeNode("URI") != null;
		    }

		    /* Load transforms */
		    SBXMLCore.TElXMLDOMElement TempElement = __Global.FindChildElementSig(Element, "Transforms");
		    if (TempElement != null)
		    {
			    FTransformChain.LoadFromXML(TempElement);
		    }


		    /* Load DigestMethod. */
		    TempElement = __Global.FindChildElementSig(Element, "DigestMethod");
		    if (TempElement == null)
		    {
			    throw new EElXMLError(725010, "XML element '{0}' not found.", "Reference\\DigestMethod");
		    }

		    // DigestMethod is mandatory; its Algorithm URI is mapped to the internal method code.
		    FDigestMethod = __Global.URIToDigestMethod(TempElement["Algorithm"]);

		    /* Process cryptopro extensions */
		    if (FDigestMethod == DigestMethodGOSTR3411)
		    {
			    FDigestMethodParameters = new TElXMLGOSTR3411Parameters();
		    }

		    // A cpxmlsec ParametersR3411 child is accepted only when the method is GOST R 34.11,
		    // because only then do parameters exist to load into.
		    TempElement = SBXMLUtils.__Global.FindChildElement(TempElement, "ParametersR3411", "urn:ietf:params:xml:ns:cpxmlsec", "cpxmlsec");
		    if (TempElement != null)
		    {
			    if (!(FDigestMethodParameters is TElXMLGOSTR3411Parameters))
			    {
				    throw new EElXMLError(725009, "Invalid XML element.");
			    }
			    FDigestMethodParameters.LoadFromXML(TempElement);
		    }


		    /* Load DigestValue. */
		    TempElement = __Global.FindChildElementSig(Element, "DigestValue");
		    if (TempElement == null)
		    {
			    throw new EElXMLError(725010, "XML element '{0}' not found.", "Reference\\DigestValue");
		    }

		    // DigestValue is mandatory; its text is decoded from base64.
		    FDigestValue = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetTextFromXMLElement(TempElement));
		}

        /// <summary>
        /// Builds a new ds:Reference element with its children. The element itself is not appended
        /// to Document here, but it is remembered as FXMLElement.
        /// </summary>
        public override SBXMLCore.TElXMLDOMElement  SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
		    if (Document == null)
		    {
			    throw new EElXMLError(725002, "No XML document available.");
		    }

		    SBXMLCore.TElXMLDOMElement TempElement;
		    SBXMLCore.TElXMLDOMElement Result = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "Reference");
		    FXMLElement = Result;

		    /* Create Reference and its parameters */
		    if ((FID?.Length ?? 0) > 0)
		    {
			    Result["Id"] = FID;
		    }

		    if ((FRefType?.Length ?? 0) > 0)
		    {
			    Result["Type"] = FRefType;
		    }

		    // URI follows HasURI rather than the string, so an empty URI is still written when the
		    // flag is set.
		    if (FHasURI)
		    {
			    Result["URI"] = FURI;
		    }

		    // A Transforms element is emitted only when the chain has at least one transform.
		    if (FTransformChain.Count > 0)
		    {
                SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FTransformChain, Document);
            }


		    /* Create <DigestMethod> */
		    TempElement = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "DigestMethod");
		    TempElement["Algorithm"] = __Global.DigestMethodToURI(FDigestMethod);
            SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, TempElement);
		    // Digest parameters are nested inside DigestMethod, not beside it.
		    if (FDigestMethodParameters != null)
		    {
                SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, TempElement, FDigestMethodParameters, Document);
		    }


			/* Create <DigestValue> */
			TempElement = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "DigestValue");
			SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, TempElement, 
				SBXMLUtils.__Global.ConvertToBase64String(FDigestValue), 1);
		    return Result;
		}

		/// <summary>
		/// True when any content source is set, including the EmptyURIData flag; only in the
		/// unresolved case is OnProcessData consulted.
		/// </summary>
		public bool IsURIResolved()
		{
		    TElXMLReference self = this;
		    bool Result = (self.URINode != null) || ((self.URIData?.Length ?? 0) > 0) || FEmptyURIData || (self.URINodes != null) || (self.URIStream != null);
		    return Result;
		}

		/// <summary>
		/// Uses canonicalization method 1.
		/// </summary>
		public void ProcessData(SBHashFunction.TElHashFunction HashFunc)
		{
			TElXMLReference self = this;
			self.ProcessData(HashFunc, (short)1);
		}

		public void ProcessData(SBHashFunction.TElHashFunction HashFunc, short CanonicalizationMethod)
		{
			TElXMLReference self = this;
		    byte[] NodeData = null;
		    long RefDataSize;

		    // If a handler sets the flag to true, built-in processing is skipped and the handler
		    // is expected to have fed HashFunc. With several handlers, they all share the same
		    // flag.
		    if (FOnProcessData != null && !self.IsURIResolved())
		    {
			    bool processIt = false;

			    FOnProcessData(this, HashFunc, CanonicalizationMethod, ref processIt);
			    if (processIt)
			    {
				    return;
			    }
		    }

		    try 
		    {
			    // Source priority: non-empty URIData, then URINode, URINodes, URIStream, and
			    // finally the EmptyURIData flag.
			    if ((self.URIData?.Length ?? 0) > 0)
			    {
				    NodeData = self.TransformChain.TransformData(self.URIData, CanonicalizationMethod);
			    }
			    else if (self.URINode != null)
			    {
				    NodeData = self.TransformChain.TransformData(self.URINode, CanonicalizationMethod);
			    }
			    else if (self.URINodes != null)
			    {
				    // Each node is transformed separately and hashed in order. The branch returns
				    // before the empty-output check, so empty results are accepted here.
				    for (int i = 0; i < self.URINodes.Count; i++)
				    {
					    NodeData = self.TransformChain.TransformData(self.URINodes.get_NodeDefault(i), CanonicalizationMethod);
					    HashFunc.Update(NodeData, 0, NodeData?.Length ?? 0);
				    }
				    return;
			    }
			    else if (self.URIStream != null)
			    {
				    // Example: length 100, offset 10 leaves 90 bytes. A count of 50 limits the
				    // window to 50 bytes, while a count of 0 or 200 uses all 90.
				    FURIStream.Position = FURIStreamOffset;
				    if (self.TransformChain.Count == 0)
				    {
					    // With no transforms, the stream is hashed directly without buffering; the
					    // count is passed only when it narrows the window, otherwise 0.
					    HashFunc.UpdateStream(FURIStream, (FURIStreamCount > 0 && FURIStreamCount < FURIStream.Length - FURIStream.Position) ? FURIStreamCount : 0);
					    return;
				    }

				    RefDataSize = FURIStream.Length - FURIStream.Position;
				    if (FURIStreamCount > 0 && FURIStreamCount < RefDataSize)
				    {
					    RefDataSize = FURIStreamCount;
				    }

				    // With transforms, the window is read fully into memory so the chain can work
				    // on bytes.
				    SBUtils.__Global.SetLength(ref NodeData, (int)RefDataSize);
				    FURIStream.Read(NodeData, 0, (int)RefDataSize);
				    NodeData = self.TransformChain.TransformData(NodeData, CanonicalizationMethod);
			    }
			    else if (FEmptyURIData)
			    {
				    // Empty content is still passed through the chain, so transforms can
				    // contribute output.
				    NodeData = self.TransformChain.TransformData(SBUtils.__Global.EmptyArray(), CanonicalizationMethod);
			    }
			    else
			    {
				    // No source and no handler result means nothing can be digested.
				    throw new EElXMLSecurityError(725505, "Reference requires a context");
			    }

			    /* According to http://www.w3.org/TR/2001/REC-xmldsig-core-20010315/#sec-ReferenceProcessingModel:
				    "the result of an individual dereference/transform processing combination must produce an octet sequence
				    (or else an error should occur)" */
			    if ((NodeData?.Length ?? 0) <= 0 && (!FEmptyURIData) && self.URINode == null && self.URINodes == null && self.URIStream == null)
			    {
				    /* Transform chain MAY NOT be empty */
				    throw new EElXMLSecurityError(725506, "Transform chain returned no data");
			    }

			    HashFunc.Update(NodeData, 0, NodeData?.Length ?? 0);
		    }
		    finally 
		    {
			    SBUtils.__Global.ReleaseArray(ref NodeData);
		    }
		}

		/// <summary>
		/// Read-only; the chain is owned by the reference and freed in Destroy.
		/// </summary>
		public SBXMLTransform.TElXMLTransformChain TransformChain
		{
		    get
		    {
			    return FTransformChain;
		    }
		}
		
		public short DigestMethod
		{
		    get
		    {
			    return FDigestMethod;
		    }

		    set
		    {
				var self = this;
				self.SetDigestMethod(value);
		    }

		}

		public byte[] DigestValue
		{
		    get
		    {
			    return FDigestValue;
		    }

		    set
		    {
				var self = this;
				self.SetDigestValue(value);
		    }

		}

		/// <summary>
		/// Read-only; it is created or freed as a side effect of setting DigestMethod.
		/// </summary>
		public TElXMLAlgorithmParameters DigestMethodParameters
		{
		    get
		    {
			    return FDigestMethodParameters;
		    }
		}

		public string ID
		{
		    get
		    {
			    return FID;
		    }

		    set
		    {
			    FID = value;
		    }

		}

		public string URI
		{
		    get
		    {
			    return FURI;
		    }

		    set
		    {
				var self = this;
				self.SetURI(value);
		    }

		}

		public string RefType
		{
		    get
		    {
			    return FRefType;
		    }

		    set
		    {
			    FRefType = value;
		    }

		}

		public bool HasURI
		{
		    get
		    {
			    return FHasURI;
		    }

		    set
		    {
				var self = this;
				self.SetHasURI(value);
		    }

		}

		public bool EmptyURIData
		{
		    get
		    {
			    return FEmptyURIData;
		    }

		    set
		    {
				var self = this;
				self.SetEmptyURIData(value);
		    }

		}

		/// <summary>
		/// Setting this also updates EmptyURIData, as described at SetURIData.
		/// </summary>
		public byte[] URIData
		{
		    get
		    {
			    return FURIData;
		    }

		    set
		    {
				var self = this;
				self.SetURIData(value);
		    }

		}

		/// <summary>
		/// Not owned: Clear and Destroy drop the reference without freeing the node. URINodes and
		/// URIStream are handled the same way.
		/// </summary>
		public SBXMLCore.TElXMLDOMNode URINode
		{
		    get
		    {
			    return FURINode;
		    }

		    set
		    {
			    FURINode = value;
		    }

		}

		public SBXMLCore.TElXMLNodeSet URINodes
		{
		    get
		    {
			    return FURINodes;
		    }

		    set
		    {
			    FURINodes = value;
		    }

		}

		public System.IO.Stream URIStream
		{
		    get
		    {
			    return FURIStream;
		    }

		    set
		    {
			    FURIStream = value;
		    }

		}

		public long URIStreamOffset
		{
		    get
		    {
			    return FURIStreamOffset;
		    }

		    set
		    {
			    FURIStreamOffset = value;
		    }

		}

		public long URIStreamCount
		{
		    get
		    {
			    return FURIStreamCount;
		    }

		    set
		    {
			    FURIStreamCount = value;
		    }

		}
		/// <summary>
		/// Handlers are combined into one multicast delegate; ProcessData invokes it only for
		/// unresolved references.
		/// </summary>
		public event TSBXMLReferenceProcessDataEvent OnProcessData
        {
			add
			{
				FOnProcessData = (TSBXMLReferenceProcessDataEvent)Delegate.Combine(FOnProcessData, value);	
			}
			remove
			{
				FOnProcessData = (TSBXMLReferenceProcessDataEvent)Delegate.Remove(FOnProcessData, value);
			}
		}

	}
}
