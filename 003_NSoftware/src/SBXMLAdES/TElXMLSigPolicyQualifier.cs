/*
 * Represents a signature policy qualifier in one of three forms, chosen by FQualifierType: 1 is a
 * single SPURI child, 2 is a single SPUserNotice child, and 0 is generic content handled by the
 * TElXMLAnyType base. LoadFromXML picks the form from the children present and falls back to 0
 * unless the element has exactly one child element. IsEmpty and SaveToXML dispatch on the same
 * code. Both typed children are created in the constructor and live as long as the object,
 * whichever form is in use.
 */
using System;
using SBUtils;
using SBXMLDefs;
using SBXMLCore;

namespace SBXMLAdES {
	public class TElXMLSigPolicyQualifier : TElXMLAnyType {
		/// <summary>
		/// 0 means generic base-class content, 1 the SPURI child and 2 the SPUserNotice child; any
		/// other value behaves like 0 in IsEmpty and SaveToXML.
		/// </summary>
		protected int FQualifierType;
		protected TElXMLSPURI FSigPolicyURI;
		protected TElXMLSPUserNotice FSigPolicyUserNotice;

		protected override TElXMLAdESElement CreateInstance(short AVersion) {
			TElXMLAdESElement result = new TElXMLSigPolicyQualifier(AVersion); return result;
		}

		public TElXMLSigPolicyQualifier(short AVersion) : this(AVersion, "SigPolicyQualifier", false) {
		}

		public TElXMLSigPolicyQualifier(short AVersion, string AName) : this(AVersion, AName, false) {
		}

		public TElXMLSigPolicyQualifier(short AVersion, string AName, bool SupportedV141 /*= false*/) : base(AVersion, AName, SupportedV141) {
			FQualifierType = 0;
			FSigPolicyURI = new TElXMLSPURI(AVersion);
			FSigPolicyUserNotice = new TElXMLSPUserNotice(AVersion);
		}

		public override void Destroy() {
			object fXMLSPURI = (object) FSigPolicyURI;
			SBUtils.__Global.FreeAndNil(ref fXMLSPURI);
			FSigPolicyURI = (TElXMLSPURI) fXMLSPURI;
			fXMLSPURI = (object) FSigPolicyUserNotice;
			SBUtils.__Global.FreeAndNil(ref fXMLSPURI);
			FSigPolicyUserNotice = (TElXMLSPUserNotice) fXMLSPURI;
			base.Destroy();
		}

		public override void Assign(TElXMLAdESElement Source) {
			if (!(Source is TElXMLSigPolicyQualifier)) throw new SBXMLDefs.EElXMLAdESError(726275, "Invalid type cast");
			base.Assign(Source);
			FQualifierType = (Source as TElXMLSigPolicyQualifier).FQualifierType;
			// The typed children are copied into this object's own instances, so the source and
			// the copy share no child objects.
			FSigPolicyURI.Assign((Source as TElXMLSigPolicyQualifier).FSigPolicyURI);
			FSigPolicyUserNotice.Assign((Source as TElXMLSigPolicyQualifier).FSigPolicyUserNotice);
		}

		public override void Clear() {
			base.Clear();
			FQualifierType = 0;
			FSigPolicyURI.Clear();
			FSigPolicyUserNotice.Clear();
		}

		public override bool IsEmpty() {
			bool result;
			// Only the child matching the current type is consulted, so data left in the other
			// typed child does not affect the result.
			if (FQualifierType == 1)
			result = FSigPolicyURI.IsEmpty();
			else if (FQualifierType == 2)
			result = FSigPolicyUserNotice.IsEmpty();
			else
			result = base.IsEmpty();
			return result;
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element) {
			base.LoadFromXML(Element);
			FQualifierType = 0;
			SBXMLCore.TElXMLDOMElement Temp;
			Temp = SBXMLSec.__Global.FindChildElementXAdES(Element, "SPURI", FNamespaceURI);
			if (Temp != null) {
				FSigPolicyURI.LoadFromXML(Temp);
				FQualifierType = 1;
			}

			// This check runs after SPURI, so an element holding both children would end as type
			// 2, but the count check below then resets it to 0.
			Temp = SBXMLSec.__Global.FindChildElementXAdES(Element, "SPUserNotice", FNamespaceURI);
			if (Temp != null) {
				FSigPolicyUserNotice.LoadFromXML(Temp);
				FQualifierType = 2;
			}

			// For example, a single SPURI child gives a count of 1 and keeps type 1, while SPURI
			// plus SPUserNotice gives 2 and the type falls to 0. Only element nodes are counted,
			// so whitespace between tags does not change the result. A typed child that was loaded
			// stays filled even after the fallback.
			if (FQualifierType != 0) {
				SBXMLCore.TElXMLDOMNode Node;
				int ElementCount = 0;
				Node = Element.FirstChild;
				while (Node != null) {
					if (Node.NodeType == 1)
					ElementCount++;
					Node = Node.NextSibling;
				}

				if (ElementCount != 1)
				FQualifierType = 0;
			}

		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter) {
			SBXMLCore.TElXMLDOMElement result;
			if (FQualifierType == 1) {
				// The typed forms build the element with ParentSaveToXML instead of base.SaveToXML
				// and then append only the matching child; type 0 goes through base.SaveToXML.
				result = this.ParentSaveToXML(Document, Formatter);
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, result, FSigPolicyURI, Document);
			}
			else if (FQualifierType == 2) {
				result = this.ParentSaveToXML(Document, Formatter);
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, result, FSigPolicyUserNotice, Document);
			}
			else
			result = base.SaveToXML(Document, Formatter);
			return result;
		}

		public int QualifierType {
			get {
				int result = FQualifierType;
				return result;
			}

			set {
				// Setting the type does not change either child; it only selects which one IsEmpty
				// and SaveToXML use.
				FQualifierType = value;
			}

		}

		public TElXMLSPURI SigPolicyURI {
			get {
				TElXMLSPURI result = FSigPolicyURI;
				return result;
			}

		}

		public TElXMLSPUserNotice SigPolicyUserNotice {
			get {
				TElXMLSPUserNotice result = FSigPolicyUserNotice;
				return result;
			}

		}

		public override TElXMLAdESElement.MetaClass GetMetaClass() {
			return TElXMLSigPolicyQualifier.MetaClass.Instance;
		}

		public new class MetaClass : TElXMLAnyType.MetaClass {
			public static readonly MetaClass Instance;
			protected MetaClass() {
			}

			static MetaClass() {
				Instance = new MetaClass();
			}

			public override System.Type ActualType() {
				return typeof(TElXMLSigPolicyQualifier);
			}

			public object @new(short AVersion) {
				object result = new TElXMLSigPolicyQualifier(AVersion);
				return result;
			}

			public object @new(short AVersion, string AName) {
				object result = new TElXMLSigPolicyQualifier(AVersion, AName);
				return result;
			}

			public override object @new(short AVersion, string AName, bool SupportedV141) {
				object result = new TElXMLSigPolicyQualifier(AVersion, AName, SupportedV141);
				return result;
			}

		}

	}
}
