/*
 * Models a notice reference as an organization name plus a list of integer notice numbers, and
 * converts it to and from XML. LoadFromXML reads the Organization child and the int children of
 * NoticeNumbers into the two fields, and SaveToXML writes both back under the element the base
 * class creates. The NoticeNumbers setter and Assign store copies of the array. Clear empties both
 * fields, and IsEmpty reports empty only when both are empty. The nested MetaClass singleton
 * builds instances from a version, a name and a flag.
 */
using System;
using SBXMLSec;
using SBXMLCore;
using SBXMLUtils;
using SBStrUtils;
using SBUtils;
using SBXMLDefs;
using SBAlgorithmicUtils;

namespace SBXMLAdES
{
	using TSBBoolean = System.Boolean;
	
	
	public class TElXMLNoticeReference : SBXMLAdES.TElXMLAdESElement
	{
		/// <summary>
		/// Notice numbers in document order; starts as a zero-length array and Clear resets it to
		/// one.
		/// </summary>
		protected int[] FNoticeNumbers;
		
		protected string FOrganization;
		
		protected override SBXMLAdES.TElXMLAdESElement CreateInstance(short AVersion)
		{
			SBXMLAdES.TElXMLAdESElement Result;
			Result = (SBXMLAdES.TElXMLAdESElement)(new SBXMLAdES.TElXMLNoticeReference(AVersion));
			return Result;
		}
		
		/// <summary>
		/// Stores a copy of the given array, so later changes to the caller's array don't reach
		/// this element. The NoticeNumbers getter, by contrast, returns the stored array itself.
		/// </summary>
		protected void SetNoticeNumbers(int[] Value)
		{
			FNoticeNumbers = (int[])(SBUtils.__Global.CloneArray(Value));
		}
		
		/// <summary>
		/// Uses NoticeRef as the element name and false for SupportedV141.
		/// </summary>
		public TElXMLNoticeReference(short AVersion)
			: this(AVersion, "NoticeRef", false)
		{
		}
		
		public TElXMLNoticeReference(short AVersion, string AName)
			: this(AVersion, AName, false)
		{
		}
		
		public TElXMLNoticeReference(short AVersion, string AName, bool SupportedV141)
			: base(AVersion, AName, SupportedV141)
		{
			FOrganization = SBXMLDefs.__Global.EmptyXMLString;
			SBUtils.__Global.SetLength(ref FNoticeNumbers, 0);
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FNoticeNumbers);
			SBUtils.__Global.ReleaseString(ref FOrganization);
			base.Destroy();
		}
		
		/// <summary>
		/// Copies the organization and a clone of the number array after the base fields. A source
		/// of any other type raises EElXMLAdESError before anything changes.
		/// </summary>
		public override void Assign(SBXMLAdES.TElXMLAdESElement Source)
		{
			if (!(Source is TElXMLNoticeReference))
			{
				throw new SBXMLDefs.EElXMLAdESError((int)(726275), "Invalid type cast");
			}
			base.Assign(Source);
			FOrganization = ((TElXMLNoticeReference)(Source)).FOrganization;
			FNoticeNumbers = (int[])(SBUtils.__Global.CloneArray(((TElXMLNoticeReference)(Source)).FNoticeNumbers));
		}
		
		public override void Clear()
		{
			base.Clear();
			FOrganization = SBXMLDefs.__Global.EmptyXMLString;
			SBUtils.__Global.SetLength(ref FNoticeNumbers, 0);
		}
		
		/// <summary>
		/// One non-empty part, either organization text or at least one notice number, makes the
		/// element non-empty.
		/// </summary>
		public override bool IsEmpty()
		{
			bool Result;
			Result = ((SBStrUtils.__Global.Length(FOrganization) == 0) && (((SBUtils.__Global.Length(FNoticeNumbers) == 0))));
			return Result;
		}
		
		/// <summary>
		/// A field whose child element is missing keeps its current value and is not reset.
		/// </summary>
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			SBXMLCore.TElXMLDOMElement XMLChild;
			SBXMLCore.TElXMLDOMNode XMLTmp;
			int I;
			int J;
			base.LoadFromXML(Element);
			// Organization text is trimmed of surrounding whitespace before it is stored.
			XMLChild = SBXMLSec.__Global.FindChildElementXAdES(Element, "Organization", FNamespaceURI);
			if (XMLChild != null)
			{
				FOrganization = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(XMLChild));
			}
			XMLChild = SBXMLSec.__Global.FindChildElementXAdES(Element, "NoticeNumbers", FNamespaceURI);
			if (XMLChild != null)
			{
				// The first pass only counts element children (DOM node type 1) whose local name
				// is int in any letter case, so the array can be sized once. Text nodes and other
				// elements are skipped.
				J = (int)(0);
				XMLTmp = XMLChild.FirstChild;
				while (XMLTmp != null)
				{
					if (XMLTmp.NodeType == 1)
					{
						{
							if (SBStrUtils.__Global.StringToLowerInvariant(XMLTmp.LocalName) == "int")
							{
								J = unchecked((int)(J + 1));
							}
						}
					}
					XMLTmp = XMLTmp.NextSibling;
				}
				// Example: the children <int>3</int>, a text node and <INT> 7 </INT> give a count
				// of 2, and the second pass fills the array with [3, 7].
				SBUtils.__Global.SetLength(ref FNoticeNumbers, (int)(J));
				J = (int)(0);
				XMLTmp = XMLChild.FirstChild;
				while (XMLTmp != null)
				{
					if (XMLTmp.NodeType == 1)
					{
						{
							if (SBStrUtils.__Global.StringToLowerInvariant(XMLTmp.LocalName) == "int")
							{
								// The text is trimmed before StrToInt, so whitespace around a
								// number is accepted.
								I = (int)(SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(XMLTmp as SBXMLCore.TElXMLDOMElement))));
								FNoticeNumbers[J] = (int)(I);
								J = unchecked((int)(J + 1));
							}
						}
					}
					XMLTmp = XMLTmp.NextSibling;
				}
				// Trims the array to the number of entries the second pass actually wrote.
				SBUtils.__Global.SetLength(ref FNoticeNumbers, (int)(J));
			}
		}
		
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement Result;
			SBXMLCore.TElXMLDOMElement XMLChild;
			SBXMLCore.TElXMLDOMElement XMLTmp;
			int I;
			// Organization is written even when empty, and NoticeNumbers is written even when it
			// holds no numbers.
			Result = base.SaveToXML(Document, Formatter);
			XMLChild = Document.CreateElementNS(FNamespaceURI, "Organization");
			SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, XMLChild, FOrganization);
			XMLChild = Document.CreateElementNS(FNamespaceURI, "NoticeNumbers");
			// The int children are appended to NoticeNumbers between Push and Pop of Result on the
			// formatter. NoticeNumbers itself is attached to Result only after Pop.
			SBXMLCore.TElXMLCustomFormatter.Push(Formatter, Result);
			{
				int _TmpUInt_0 = unchecked((int)((uint)(int)(SBUtils.__Global.Length(FNoticeNumbers) - 1)));
				I = (int)(0);
				if (I <= _TmpUInt_0)
				{
					int _TmpUInt_1 = unchecked((int)((uint)(int)(_TmpUInt_0 + 1)));
					do
					{
						XMLTmp = Document.CreateElementNS(FNamespaceURI, "int");
						SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, XMLChild, XMLTmp, SBStrUtils.__Global.IntToStr((int)(FNoticeNumbers[I])));
						I = (int)(I + 1);
					}
					while (I != _TmpUInt_1);
				}
			}
			SBXMLCore.TElXMLCustomFormatter.Pop(Formatter);
			SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, XMLChild);
			return Result;
		}
		
		/// <summary>
		/// Returns or sets the organization value.
		/// </summary>
		public string Organization
		{
			get
			{
				return FOrganization;
			}
			set
			{
				FOrganization = value;
			}
		}
		
		/// <summary>
		/// Returns or sets the numbers of the referenced notices.
		/// </summary>
		public int[] NoticeNumbers
		{
			get
			{
				return FNoticeNumbers;
			}
			set
			{
				SetNoticeNumbers(value);
			}
		}
		
		public override TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return TElXMLNoticeReference.MetaClass.Instance;
		}
		
		public class MetaClass : SBXMLAdES.TElXMLAdESElement.MetaClass
		{
			public static readonly MetaClass Instance;
			
			protected MetaClass()
			{
			}
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			//override
			public override System.Type ActualType()
			{
				return typeof(TElXMLNoticeReference);
			}
			
			public object @new(short AVersion)
			{
				TElXMLAdESElement Result;
				Result = (TElXMLAdESElement)(new TElXMLNoticeReference(AVersion));
				return Result;
			}
			
			public object @new(short AVersion, string AName)
			{
				TElXMLAdESElement Result;
				Result = (TElXMLAdESElement)(new TElXMLNoticeReference(AVersion, AName));
				return Result;
			}
			
			//override
			public override object @new(short AVersion, string AName, bool SupportedV141)
			{
				TElXMLAdESElement Result;
				Result = (TElXMLAdESElement)(new TElXMLNoticeReference(AVersion, AName, SupportedV141));
				return Result;
			}
		}
	}
	
}
