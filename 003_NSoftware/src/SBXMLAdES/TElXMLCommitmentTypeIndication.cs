/*
 * Models a commitment type indication with three parts: an object identifier, either an
 * all-signed-data-objects flag or a list of object reference strings, and a list of qualifier
 * elements. LoadFromXML fills these parts from a DOM element. SaveToXML writes them under the
 * element the base class creates. Assign, Clear and IsEmpty treat the parts as one unit. The
 * nested MetaClass singleton and CreateInstance let the base type build instances of this type
 * without naming it.
 */
using System;

using SBASN1;
using SBASN1Tree;

using SBUtils;
using SBXMLDefs;
using SBXMLUtils;
using SBXMLSec;

namespace SBXMLAdES
{
	public class TElXMLCommitmentTypeIndication : TElXMLAdESElement
	{
		/// <summary>
		/// When true, SaveToXML writes an AllSignedDataObjects marker and skips every
		/// ObjectReference entry.
		/// </summary>
		protected bool FAllSignedDataObjects;
		protected TElXMLObjectIdentifier FCommitmentTypeId;
		protected TElXMLAnyTypeList FCommitmentTypeQualifiers;
		/// <summary>
		/// Plain strings, one per ObjectReference element; LoadFromXML trims each one, and
		/// SaveToXML writes them unchanged.
		/// </summary>
		protected SBStringList.TElStringList FObjectReference;
		protected override TElXMLAdESElement CreateInstance(short AVersion)
		{
			TElXMLAdESElement result = new TElXMLCommitmentTypeIndication(AVersion);
			return result;
		}
		public TElXMLCommitmentTypeIndication(short AVersion) : this(AVersion, "CommitmentTypeIndication",  false)
		{
		}
		public TElXMLCommitmentTypeIndication(short AVersion, string AName) : this(AVersion, AName,  false)
		{
		}
		public TElXMLCommitmentTypeIndication(short AVersion, string AName, bool SupportedV141) : base(AVersion, AName,  SupportedV141)
		{
			// The owned objects exist from construction on, so the other methods use them without
			// null checks.
			FCommitmentTypeId = new TElXMLObjectIdentifier(AVersion, "CommitmentTypeId");
			FCommitmentTypeQualifiers = new TElXMLAnyTypeList();
			FObjectReference = new SBStringList.TElStringList();
			FAllSignedDataObjects = false;
		}

		public override void Destroy()
		{
			// Each owned object passes through an object variable because FreeAndNil takes a ref
			// object; the cast writes the helper's result back into the typed field.
			object o1 = FObjectReference;
			SBUtils.__Global.FreeAndNil(ref o1);
			FObjectReference = (SBStringList.TElStringList)o1;
			o1 = FCommitmentTypeId;
			SBUtils.__Global.FreeAndNil(ref o1);
			FCommitmentTypeId = (TElXMLObjectIdentifier)o1;
			o1 = FCommitmentTypeQualifiers;
			SBUtils.__Global.FreeAndNil(ref o1);
			FCommitmentTypeQualifiers = (TElXMLAnyTypeList)o1;
			base.Destroy();
		}

		public override void Assign(TElXMLAdESElement Source)
		{
			// A null Source also fails this test, so it raises the same error rather than a null
			// reference.
			if (!(Source is TElXMLCommitmentTypeIndication))
			{
				throw new SBXMLDefs.EElXMLAdESError(726275, "Invalid type cast");
			}
			base.Assign(Source);
			FCommitmentTypeId.Assign(((TElXMLAdESElement)(Source as TElXMLCommitmentTypeIndication).FCommitmentTypeId));
			// Qualifiers are copied with this element's version, not the source's.
			FCommitmentTypeQualifiers.Assign((Source as TElXMLCommitmentTypeIndication).FCommitmentTypeQualifiers, FVersion);
			// The reference list is copied through its Text form, so the two elements do not share
			// one list.
			FObjectReference.Text = (Source as TElXMLCommitmentTypeIndication).FObjectReference.Text;
			FAllSignedDataObjects = (Source as TElXMLCommitmentTypeIndication).FAllSignedDataObjects;
		}

		public override void Clear()
		{
			base.Clear();
			FCommitmentTypeId.Clear();
			FCommitmentTypeQualifiers.Clear();
			FObjectReference.Clear();
			FAllSignedDataObjects = false;
		}

		public override bool IsEmpty()
		{
			// Empty only when all four parts are empty; a lone ObjectReference or a true flag
			// makes it non-empty.
			bool result=!(FAllSignedDataObjects) && FCommitmentTypeId.IsEmpty() && FCommitmentTypeQualifiers.Count == 0 && FObjectReference.Count == 0;
			return result;
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			// Nothing is cleared first: children that are found replace or extend the current
			// state, and missing ones leave it as it was.
			SBXMLCore.TElXMLDOMElement childElement=SBXMLSec.__Global.FindChildElementXAdES(Element, "CommitmentTypeId", FNamespaceURI);
			if (childElement != null)
			{
				FCommitmentTypeId.LoadFromXML(childElement);
			}
			childElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "AllSignedDataObjects", FNamespaceURI);
			if (childElement != null)
			{
				// The flag is only raised here; an element without the marker keeps a previously
				// set true value.
				FAllSignedDataObjects = true;
			}
			SBXMLCore.TElXMLDOMNode tmpChild=Element.FirstChild;
			while (tmpChild != null)
			{
				// ObjectReference is matched by lower-cased local name among direct children, so
				// neither namespace nor letter case is checked, unlike the other lookups, which
				// pass FNamespaceURI. Each match is appended, so loading the same element twice
				// gives twice the entries.
				if (tmpChild.NodeType == SBXMLCore.TSBXMLNodeType.ElementNode && SBStrUtils.__Global.StringToLowerInvariant(tmpChild.LocalName) == "objectreference")
				{
					FObjectReference.Add(SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement((SBXMLCore.TElXMLDOMElement)tmpChild)));
				}
				tmpChild = (SBXMLCore.TElXMLDOMNode)tmpChild.NextSibling;
			}
			childElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "CommitmentTypeQualifiers", FNamespaceURI);
			if (childElement != null)
			{
				tmpChild = childElement.FirstChild;
				while (tmpChild != null)
				{
					if (tmpChild.NodeType == SBXMLCore.TSBXMLNodeType.ElementNode && SBStrUtils.__Global.StringToLowerInvariant(tmpChild.LocalName) == "commitmenttypequalifier")
					{
						// Each qualifier is parsed into a fresh element; if parsing throws, that
						// element is freed and the exception rethrown, so only fully loaded
						// qualifiers reach the list, while those added earlier stay.
						TElXMLCommitmentTypeQualifier tmpElement=new TElXMLCommitmentTypeQualifier(FVersion);
						try
						{
							tmpElement.LoadFromXML((SBXMLCore.TElXMLDOMElement)tmpChild);
							FCommitmentTypeQualifiers.Add(tmpElement);
						}
						catch (System.Exception)
						{
							object o2 = tmpElement;
							SBUtils.__Global.FreeAndNil(ref o2);
							tmpElement = (TElXMLCommitmentTypeQualifier)o2;
							throw;
						}
					}
					tmpChild = (SBXMLCore.TElXMLDOMNode)tmpChild.NextSibling;
				}
			}
		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement Child;
			SBXMLCore.TElXMLDOMElement Result=base.SaveToXML(Document, Formatter);
			SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FCommitmentTypeId, Document);
			// Marker and references exclude each other on output: with the flag set, references
			// held in the list are not written.
			if (FAllSignedDataObjects)
			{
				Child = Document.CreateElementNS(FNamespaceURI, "AllSignedDataObjects");
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, Child);
			}
			else
			{
				int i=0;
				int kVarLimit = FObjectReference.Count;
				while (i < kVarLimit)
				{
					Child = Document.CreateElementNS(FNamespaceURI, "ObjectReference");
					SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, Child, FObjectReference[i], 0);
					i++;
				}
			}
			// The wrapper is written only when at least one qualifier exists, so an empty list
			// leaves no empty element.
			if (FCommitmentTypeQualifiers.Count > 0)
			{
				Child = Document.CreateElementNS(FNamespaceURI, "CommitmentTypeQualifiers");
				// Result is pushed while qualifiers are appended to the still-detached Child, then
				// popped before Child itself is attached; Push and Pop must stay paired.
				SBXMLCore.TElXMLCustomFormatter.Push(Formatter, Result);
				int i=0;
				int kVarLimit = FCommitmentTypeQualifiers.Count;
				while (i < kVarLimit)
				{
					// Every stored qualifier is renamed before saving, whatever name it carried.
					FCommitmentTypeQualifiers[i].FName = "CommitmentTypeQualifier";
					SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Child, FCommitmentTypeQualifiers[i], Document);
					i++;
				}
				SBXMLCore.TElXMLCustomFormatter.Pop(Formatter);
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, Child);
			}
			return Result;
		}

		public bool AllSignedDataObjects
		{
			get { return FAllSignedDataObjects; }
			set { FAllSignedDataObjects = value; }
		}
		public TElXMLObjectIdentifier CommitmentTypeId
		{
			get { return FCommitmentTypeId; }
		}
		public TElXMLAnyTypeList CommitmentTypeQualifiers
		{
			get { return FCommitmentTypeQualifiers; }
		}
		public SBStringList.TElStringList ObjectReference
		{
			get { return FObjectReference; }
		}
		public override TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return TElXMLCommitmentTypeIndication.MetaClass.Instance;
		}

		public class MetaClass : TElXMLAdESElement.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			protected MetaClass() : base()
			{
			}
			public override System.Type ActualType()
			{
				return typeof(TElXMLCommitmentTypeIndication);
			}
			public object @new(short AVersion)
			{
				object result = new TElXMLCommitmentTypeIndication(AVersion);
				return result;
			}
			public object @new(short AVersion, string AName)
			{
				return new TElXMLCommitmentTypeIndication(AVersion, AName);
			}
			public override object @new(short AVersion, string AName, bool SupportedV141)
			{
				return new TElXMLCommitmentTypeIndication(AVersion, AName,  SupportedV141);
			}
		}
	}
}
