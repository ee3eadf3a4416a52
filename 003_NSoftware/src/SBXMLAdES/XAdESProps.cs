/*
 * Reads and writes two XAdES elements, UnsignedProperties and QualifyingPropertiesReference, and
 * keeps an owning list of the latter. Each element sets empty defaults in its constructor, fills
 * itself from a DOM element in LoadFromXML, and writes itself back through a formatter in
 * SaveToXML after the base class has made the element. Clear resets fields, and Destroy frees
 * owned children before calling the base Destroy. Each class has a singleton MetaClass that builds
 * instances through its @new overloads. Assign always throws for both elements, so copying between
 * instances is unsupported.
 */
namespace SBXMLAdES
{
using System;
using System.Collections;

using SBXMLDefs;
using SBXMLParser;
using SBUtils;
using SBTypes;
using SBXMLCore;
using SBXMLCert;
using SBPublicKeyCryptoProvider;
using SBPublicKeyCryptoKeys;
using SBRDN;
using SBX509;
using SBStrUtils;
using SBPDFDef;
using SBPDFWrt;
using SBPDFPage;
using SBPDF;
using SBPDFSignTemplatesInternal;
using SBPDFSignatures;
using SBCMSUtils;
using SBPublicKeyCryptography;
using SBCustomCertStorage;
using SBASN1Tree;
using SBASN1;
using SBLists;
using SBConstants;
using SBHashFunction;
using SBHashComputer;
using SBXMLTransform;
using SBPKIUtils;
using SBXMLUtils;
using SBCMSProcessing;
using SBJWKConstants;
using SBCAdESUtils;
using SBXMLEncUtils;
using SBXADESDefs;


/// <summary>
/// Holds an Id, signature properties that are created on first use, and a list of unsigned data
/// object properties.
/// </summary>
public class TElXMLUnsignedProperties : TElXMLAdESElement
{
	
	protected string FID;
	
	protected TElXMLUnsignedSignatureProperties FUnsignedSignatureProperties;
	
	/// <summary>
	/// Created in the constructor and only freed in Destroy, so IsEmpty and SaveToXML read Count
	/// without a null check.
	/// </summary>
	protected TElXMLAnyTypeList FUnsignedDataObjectProperties;
	
	protected override TElXMLAdESElement CreateInstance(short AVersion)
	{
		TElXMLAdESElement Result = new TElXMLUnsignedProperties(AVersion);
		return Result;
	}

	
	/// <summary>
	/// Creates the signature properties on first use with this element's version. Reading the
	/// public property therefore makes the field non-null, which can make SaveToXML write that
	/// child.
	/// </summary>
	protected TElXMLUnsignedSignatureProperties GetUnsignedSignatureProperties()
	{
		if (FUnsignedSignatureProperties == null)
		{
			FUnsignedSignatureProperties = new TElXMLUnsignedSignatureProperties(FVersion);
		}
		TElXMLUnsignedSignatureProperties Result = FUnsignedSignatureProperties;
		return Result;
	}

	
	
	public TElXMLUnsignedProperties(short AVersion) : 
		this(AVersion, "UnsignedProperties", false)
	{
	}
	
	public TElXMLUnsignedProperties(short AVersion, string AName) : 
		this(AVersion, AName, false)
	{
	}
	
	public TElXMLUnsignedProperties(short AVersion, string AName, bool SupportedV141) : 
		base(AVersion, AName, SupportedV141)
	{
		FID = SBXMLDefs.__Global.EmptyXMLString;
		FUnsignedDataObjectProperties = new TElXMLAnyTypeList();
		// Left null so that an instance that is never touched writes no
		// UnsignedSignatureProperties child.
		FUnsignedSignatureProperties = null;
	}
	

	
	public override void Destroy()
	{
		// FreeAndNil takes an object by ref, so the field goes through a temporary and the nulled
		// result is cast back.
		object _tmp1=FUnsignedSignatureProperties;
		SBUtils.__Global.FreeAndNil(ref _tmp1);
		FUnsignedSignatureProperties = (TElXMLUnsignedSignatureProperties)(_tmp1);
		
		object _tmp2=FUnsignedDataObjectProperties;
		SBUtils.__Global.FreeAndNil(ref _tmp2);
		FUnsignedDataObjectProperties = (TElXMLAnyTypeList)(_tmp2);
		SBUtils.__Global.ReleaseString(ref FID);
		base.Destroy();
	}

	
	public override void Assign(TElXMLAdESElement Source)
	{
		throw new SBXMLDefs.EElXMLAdESError("Not implemented");
	}

	
	/// <summary>
	/// Frees the signature properties, which the next access recreates. The data object list is
	/// only emptied, so the list object itself stays valid.
	/// </summary>
	public override void Clear()
	{
		base.Clear();
		FID = SBXMLDefs.__Global.EmptyXMLString;
		
		object _tmp3=FUnsignedSignatureProperties;
		SBUtils.__Global.FreeAndNil(ref _tmp3);
		FUnsignedSignatureProperties = (TElXMLUnsignedSignatureProperties)(_tmp3);
		FUnsignedDataObjectProperties.Clear();
	}

	
	public override bool IsEmpty()
	{
		// Empty only when Id is null or "", the signature properties are absent or empty, and the
		// data object list has no items. Any non-empty Id makes this false.
		bool Result = ((object)(FID) == null || FID.Length == 0) && 
			(FUnsignedSignatureProperties != null ? FUnsignedSignatureProperties.IsEmpty() : true) && 
			FUnsignedDataObjectProperties.Count == 0;
		return Result;
	}

	
	public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
	{
		TElXMLUnsignedProperties self = this;
		base.LoadFromXML(Element);
		FID = Element["Id"];
		SBXMLCore.TElXMLDOMElement ElementXAdES = SBXMLSec.__Global.FindChildElementXAdES(Element, "UnsignedSignatureProperties", FNamespaceURI);
		if (ElementXAdES != null)
		{
			// Goes through the property, so the signature properties are created here if they were
			// still null.
			self.UnsignedSignatureProperties.LoadFromXML(ElementXAdES);
		}
		ElementXAdES = SBXMLSec.__Global.FindChildElementXAdES(Element, "UnsignedDataObjectProperties", FNamespaceURI);
		if (ElementXAdES != null)
		{
			for (SBXMLCore.TElXMLDOMNode Child = ElementXAdES.FirstChild; Child != null; Child = Child.NextSibling)
			{
				// Matches the local name after lowercasing it, so any casing of the name matches.
				// The child's namespace is not checked.
				if (Child.NodeType == SBXMLCore.TXMLNodeType.ntElement && SBStrUtils.__Global.StringToLowerInvariant(Child.LocalName) == "unsigneddataobjectproperty")
				{
					TElXMLUnsignedDataObjectProperty DataObjectProperty = new TElXMLUnsignedDataObjectProperty(FVersion);
					// If loading fails, the half-loaded property is freed and the exception is
					// rethrown. Items added before the failure stay in the list.
					try
					{
						// The NodeType check above ensures this cast yields an element.
						DataObjectProperty.LoadFromXML(Child as SBXMLCore.TElXMLDOMElement);
						FUnsignedDataObjectProperties.Add(DataObjectProperty);
					}
					catch (Exception)
					{
						object _tmp4=DataObjectProperty;
						SBUtils.__Global.FreeAndNil(ref _tmp4);
						DataObjectProperty = (TElXMLUnsignedDataObjectProperty)(_tmp4);
						throw;
					}
				}
			}
		}
	}

	
	public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
	{
		SBXMLCore.TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
		if (!((object)(FID) == null) && FID.Length > 0)
		{
			Result["Id"] = FID;
		}
		// For XAdESForm 1, 2 or 3 the child is written only when it is non-empty, and for any
		// other form it is written even when empty. For example, an empty set at form 2 is
		// skipped, while an empty set at form 4 is written.
		if (FUnsignedSignatureProperties != null && ((FUnsignedSignatureProperties.XAdESForm == 1 || FUnsignedSignatureProperties.XAdESForm == 2 || FUnsignedSignatureProperties.XAdESForm == 3) ? !FUnsignedSignatureProperties.IsEmpty() : true))
		{
			SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FUnsignedSignatureProperties, Document);
		}
		if (FUnsignedDataObjectProperties.Count > 0)
		{
			
			// The wrapper element is created in the same namespace as this element.
			SBXMLCore.TElXMLDOMElement ListElm = Document.CreateElementNS(FNamespaceURI, 
				"UnsignedDataObjectProperties");
			// Result is pushed on the formatter while the items are appended to ListElm, and
			// popped before ListElm itself is attached to Result.
			SBXMLCore.TElXMLCustomFormatter.Push(Formatter, Result);
			int i = 0;
			int stop = FUnsignedDataObjectProperties.Count - 1;
			if (i <= stop)
			{
				// The guard skips an empty list. The do-while visits indexes 0 through stop
				// inclusive, because i++ != stop compares before incrementing.
				do
				{
					// Overwrites each stored item's FName before writing it, so the element name
					// is fixed whatever it was loaded or set as.
					FUnsignedDataObjectProperties[i].FName = "UnsignedDataObjectProperty";
					SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, ListElm, FUnsignedDataObjectProperties[i], Document);
				}
				while (i++ != stop);
			}
			SBXMLCore.TElXMLCustomFormatter.Pop(Formatter);
			SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, ListElm);
		}
		return Result;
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
	
	/// <summary>
	/// The getter creates the value on first use. Whatever the setter stores is later freed by
	/// Clear and Destroy.
	/// </summary>
	public TElXMLUnsignedSignatureProperties UnsignedSignatureProperties
	{
		get
		{
			
			TElXMLUnsignedProperties self = this;
			return self.GetUnsignedSignatureProperties();
		}
		set
		{
			FUnsignedSignatureProperties = value;
			
		}
	}
	
	public TElXMLAnyTypeList UnsignedDataObjectProperties
	{
		get
		{
			
			return FUnsignedDataObjectProperties;
		}
	}
	
	public class MetaClass : TElXMLAdESElement.MetaClass
	{
		
		public static readonly TElXMLUnsignedProperties.MetaClass Instance;
		
		protected MetaClass() : 
			base()
		{
		}
	
		/// <summary>
		/// The static constructor runs once, so every caller gets the same Instance.
		/// </summary>
		static MetaClass()
		{
			Instance = new MetaClass();
		}
		
		public override System.Type ActualType()
		{
			return typeof(TElXMLUnsignedProperties);
		}
	
		public object @new(short AVersion)
		{
			return new TElXMLUnsignedProperties(AVersion);
		}
	
		public object @new(short AVersion, string AName)
		{
			return new TElXMLUnsignedProperties(AVersion, AName);
		}
	
		/// <summary>
		/// Only this three-argument form overrides the base; the shorter overloads are new members.
		/// </summary>
		public override object @new(short AVersion, string AName, bool SupportedV141)
		{
			return new TElXMLUnsignedProperties(AVersion, AName, SupportedV141);
		}
			
	}
	
	
	public override TElXMLAdESElement.MetaClass GetMetaClass()
	{
		return TElXMLUnsignedProperties.MetaClass.Instance;
	}
}


public class TElXMLQualifyingPropertiesReference : TElXMLAdESElement
{
	
	protected string FID;
	
	protected string FURI;
	
	protected TElXMLTransformChain FTransformChain;
	
	/// <summary>
	/// Held by reference only. Clear and Destroy set it to null without freeing it, and it is
	/// neither loaded nor saved here.
	/// </summary>
	protected SBXMLCore.TElXMLDOMElement FQualifyingProperties;
	
	protected override TElXMLAdESElement CreateInstance(short AVersion)
	{
		TElXMLAdESElement Result = new TElXMLQualifyingPropertiesReference(AVersion);
		return Result;
	}

	
	
	public TElXMLQualifyingPropertiesReference(short AVersion) : 
		this(AVersion, "QualifyingPropertiesReference", false)
	{
	}
	
	public TElXMLQualifyingPropertiesReference(short AVersion, string AName) : 
		this(AVersion, AName, false)
	{
	}
	
	public TElXMLQualifyingPropertiesReference(short AVersion, string AName, bool SupportedV141) : 
		base(AVersion, AName, SupportedV141)
	{
		// The transform chain is created with this element's namespace.
		FTransformChain = new SBXMLTransform.TElXMLTransformChain(FNamespaceURI);
		FID = SBXMLDefs.__Global.EmptyXMLString;
		FURI = SBXMLDefs.__Global.EmptyXMLString;
		FQualifyingProperties = null;
	}
	

	
	public override void Destroy()
	{
		object _tmp5=FTransformChain;
		SBUtils.__Global.FreeAndNil(ref _tmp5);
		FTransformChain = (SBXMLTransform.TElXMLTransformChain)(_tmp5);
		SBUtils.__Global.ReleaseString(ref FID);
		SBUtils.__Global.ReleaseString(ref FURI);
		FQualifyingProperties = null;
		base.Destroy();
	}

	
	public override void Assign(TElXMLAdESElement Source)
	{
		throw new SBXMLDefs.EElXMLAdESError("Not implemented");
	}

	
	public override void Clear()
	{
		base.Clear();
		FID = SBXMLDefs.__Global.EmptyXMLString;
		FURI = SBXMLDefs.__Global.EmptyXMLString;
		FTransformChain.Clear();
		FQualifyingProperties = null;
	}

	
	/// <summary>
	/// Ignores FQualifyingProperties, so an instance holding only that element still counts as
	/// empty.
	/// </summary>
	public override bool IsEmpty()
	{
		bool Result = ((object)(FID) == null || FID.Length == 0) && 
			((object)(FURI) == null || FURI.Length == 0) && 
			FTransformChain.Count == 0;
		return Result;
	}

	
	public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
	{
		base.LoadFromXML(Element);
		FID = Element["Id"];
		FURI = Element["URI"];
		// The Transforms child is optional. When it is absent, the existing chain is left
		// unchanged rather than cleared.
		SBXMLCore.TElXMLDOMElement TransformsElm = SBXMLSec.__Global.FindChildElementXAdES(Element, "Transforms", FNamespaceURI);
		if (TransformsElm != null)
		{
			FTransformChain.LoadFromXML(TransformsElm);
		}
	}

	
	public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
	{
		SBXMLCore.TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
		// Writes an explicit default namespace declaration for this element's namespace.
		Result.SetAttributeNS("", "xmlns", FNamespaceURI);
		// URI is always written, even when empty, whereas Id is written only when non-empty.
		Result["URI"] = FURI;
		if (!((object)(FID) == null) && FID.Length > 0)
		{
			Result["Id"] = FID;
		}
		// The chain is appended even when it has no transforms.
		SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FTransformChain, Document);
		return Result;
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
			FURI = value;
			
		}
	}
	
	public TElXMLTransformChain TransformChain
	{
		get
		{
			return FTransformChain;
		}
	}
	
	public SBXMLCore.TElXMLDOMElement QualifyingProperties
	{
		get
		{
			return FQualifyingProperties;
		}
		set
		{
			FQualifyingProperties = value;
			
		}
	}
	
	public class MetaClass : TElXMLAdESElement.MetaClass
	{
		
		public static readonly TElXMLQualifyingPropertiesReference.MetaClass Instance;
		
		protected MetaClass() : 
			base()
		{
		}
	
		static MetaClass()
		{
			Instance = new MetaClass();
		}
		
		public override System.Type ActualType()
		{
			return typeof(TElXMLQualifyingPropertiesReference);
		}
	
		public object @new(short AVersion)
		{
			return new TElXMLQualifyingPropertiesReference(AVersion);
		}
	
		public object @new(short AVersion, string AName)
		{
			return new TElXMLQualifyingPropertiesReference(AVersion, AName);
		}
	
		public override object @new(short AVersion, string AName, bool SupportedV141)
		{
			return new TElXMLQualifyingPropertiesReference(AVersion, AName, SupportedV141);
		}
			
	}
	
	
	public override TElXMLAdESElement.MetaClass GetMetaClass()
	{
		return TElXMLQualifyingPropertiesReference.MetaClass.Instance;
	}
}


/// <summary>
/// An owning list: Delete, Clear and Destroy free the references it holds.
/// </summary>
public class TElXMLQualifyingPropertiesReferenceList : SBBaseClasses.TSBDisposableBase
{
	
	protected SBLists.ArrayList FQualifyingPropertiesRefs;

	
	protected int GetCount()
	{
		int Result = FQualifyingPropertiesRefs.Count;
		return Result;
	}
	
	/// <summary>
	/// Range-checked: an index outside 0..Count-1 raises error 724995 with the index in the
	/// message.
	/// </summary>
	protected TElXMLQualifyingPropertiesReference GetQualifyingPropertiesRef(int Index)
	{
		
		TElXMLQualifyingPropertiesReferenceList self = this;
		TElXMLQualifyingPropertiesReference Result;
		if (Index >= 0 && Index < self.Count)
		{
			Result = FQualifyingPropertiesRefs[Index] as TElXMLQualifyingPropertiesReference;
		}
		else
		{
			throw new SBXMLDefs.EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
		}
		return Result;
	}

	
	
	public TElXMLQualifyingPropertiesReferenceList() : 
		base()
	{
		FQualifyingPropertiesRefs = new SBLists.ArrayList();
	}
	

	
	/// <summary>
	/// Clear runs first so the items are freed before the ArrayList that holds them.
	/// </summary>
	public override void Destroy()
	{
		TElXMLQualifyingPropertiesReferenceList self = this;
		self.Clear();
		object _tmp6=FQualifyingPropertiesRefs;
		SBUtils.__Global.FreeAndNil(ref _tmp6);
		FQualifyingPropertiesRefs = (SBLists.ArrayList)(_tmp6);
		base.Destroy();
	}

	
	/// <summary>
	/// A null reference is not stored and returns -1. Otherwise the new item's index from the
	/// ArrayList is returned.
	/// </summary>
	public int Add(TElXMLQualifyingPropertiesReference AQualifyingPropertiesRef)
	{
		int Result;
		if (AQualifyingPropertiesRef != null)
		{
			Result = FQualifyingPropertiesRefs.Add(AQualifyingPropertiesRef);
		}
		else
		{
			Result = -1;
		}
		return Result;
	}

	
	/// <summary>
	/// No null or range check is done here, so the ArrayList's own rules apply.
	/// </summary>
	public void Insert(int Index, TElXMLQualifyingPropertiesReference AQualifyingPropertiesRef)
	{
		FQualifyingPropertiesRefs.Insert(Index, AQualifyingPropertiesRef);
	}

	
	/// <summary>
	/// Frees the item and then removes its slot, so later items shift down by one.
	/// </summary>
	public void Delete(int Index)
	{
		TElXMLQualifyingPropertiesReferenceList self = this;
		if (Index >= 0 && Index < self.Count)
		{
			(FQualifyingPropertiesRefs[Index] as TElXMLQualifyingPropertiesReference).Free();
			FQualifyingPropertiesRefs.RemoveAt(Index);
		}
		else
		{
			throw new SBXMLDefs.EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
		}
	}

	
	/// <summary>
	/// Frees each item and nulls its slot before emptying the ArrayList.
	/// </summary>
	public void Clear()
	{
		int i = 0;
		int stop = FQualifyingPropertiesRefs.Count - 1;
		if (i <= stop)
		{
			do
			{
				(FQualifyingPropertiesRefs[i] as TElXMLQualifyingPropertiesReference).Free();
				FQualifyingPropertiesRefs[i] = null;
			}
			while (i++ != stop);
		}
		FQualifyingPropertiesRefs.Clear();
	}

	
	
	public int Count
	{
		get
		{
			TElXMLQualifyingPropertiesReferenceList self = this;
			return self.GetCount();
		}
	}
	
	/// <summary>
	/// Sets the name the indexer is exposed under.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("QualifyingPropertiesReference")]
	public TElXMLQualifyingPropertiesReference this[int Index]
	{
		get
		{
			TElXMLQualifyingPropertiesReferenceList self = this;
			return self.GetQualifyingPropertiesRef(Index);
		}
	}
}


}
