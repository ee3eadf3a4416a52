/*
 * Holds a digest algorithm URI and the digest bytes, converting them to and from a DigestMethod
 * child with an Algorithm attribute and a DigestValue child with base64 text. The namespace of
 * both children depends on FVersion: version 1 uses this element's own namespace, and any other
 * version uses the XML-DSig namespace. The byte array is copied by Assign and by the DigestValue
 * setter, but the getter returns the stored array itself.
 */
using System;
using SBUtils;
using SBXMLDefs;
using SBXMLCore;

namespace SBXMLAdES {
	public class TElXMLDigestAlgAndValue : TElXMLAdESElement {
		protected string FDigestMethod;
		/// <summary>
		/// Set to a zero-length array by the constructor and by Clear; IsEmpty treats null and zero
		/// length alike.
		/// </summary>
		protected byte[] FDigestValue;

		protected override TElXMLAdESElement CreateInstance(short AVersion) {
			TElXMLAdESElement result = new TElXMLDigestAlgAndValue(AVersion); return result;
		}

		protected void SetDigestValue(byte[] Value) {
			// Stores a copy, so later changes to the caller's array do not reach this object.
			FDigestValue = SBUtils.__Global.CloneArray(Value);
		}

		public TElXMLDigestAlgAndValue(short AVersion) : this(AVersion, "DigestAlgAndValue", false) {
		}

		public TElXMLDigestAlgAndValue(short AVersion, string AName) : this(AVersion, AName, false) {
		}

		public TElXMLDigestAlgAndValue(short AVersion, string AName, bool SupportedV141 /*= false*/) : base(AVersion, AName, SupportedV141) {
			FDigestMethod = SBXMLDefs.__Global.EmptyXMLString;
			SBUtils.__Global.SetLength(ref FDigestValue, 0);
		}

		public override void Destroy() {
			SBUtils.__Global.ReleaseArray(ref FDigestValue);
			SBUtils.__Global.ReleaseString(ref FDigestMethod);
			base.Destroy();
		}

		public override void Assign(TElXMLAdESElement Source) {
			if (!(Source is TElXMLDigestAlgAndValue)) throw new SBXMLDefs.EElXMLAdESError(726275, "Invalid type cast");
			base.Assign(Source);
			FDigestMethod = (Source as TElXMLDigestAlgAndValue).FDigestMethod;
			FDigestValue = SBUtils.__Global.CloneArray((Source as TElXMLDigestAlgAndValue).FDigestValue);
		}

		public override void Clear() {
			base.Clear();
			FDigestMethod = SBXMLDefs.__Global.EmptyXMLString;
			SBUtils.__Global.SetLength(ref FDigestValue, 0);
		}

		public override bool IsEmpty() {
			// The element is empty only when there is no algorithm and no digest bytes; a digest
			// with a blank method still counts as content.
			bool result = (!((!string.IsNullOrEmpty(FDigestMethod)))) && (((FDigestValue != null) ? FDigestValue.Length : 0) == 0);
			return result;
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element) {
			SBXMLCore.TElXMLDOMElement VElement;
			base.LoadFromXML(Element);
			// Version 1 looks for the child in this element's namespace, and other versions use
			// the signature-namespace lookup; this matches the namespaces SaveToXML writes.
			if (FVersion == 1)
			VElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "DigestMethod", FNamespaceURI);
			else
			VElement = SBXMLSec.__Global.FindChildElementSig(Element, "DigestMethod");
			// When a child is absent the field keeps its earlier value, so loading does not reset
			// a field the XML leaves out.
			if (VElement != null)
			FDigestMethod = VElement["Algorithm"];
			if (FVersion == 1)
			VElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "DigestValue", FNamespaceURI);
			else
			VElement = SBXMLSec.__Global.FindChildElementSig(Element, "DigestValue");
			if (VElement != null)
			FDigestValue = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetTextFromXMLElement(VElement));
		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter) {
			SBXMLCore.TElXMLDOMElement VElement;
			string VText;
			SBXMLCore.TElXMLDOMElement result = base.SaveToXML(Document, Formatter);
			// Both children are always written, even when the method and value are empty, so the
			// output always has DigestMethod and DigestValue.
			if (FVersion == 1)
			VElement = Document.CreateElementNS(FNamespaceURI, "DigestMethod");
			else
			VElement = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "DigestMethod");
			VElement["Algorithm"] = FDigestMethod;
			SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, result, VElement);
			if (FVersion == 1)
			VElement = Document.CreateElementNS(FNamespaceURI, "DigestValue");
			else
			VElement = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "DigestValue");
			VText = SBXMLUtils.__Global.ConvertToBase64String(FDigestValue);
			SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, result, VElement, VText, 1);
			SBUtils.__Global.ReleaseString(ref VText);
			return result;
		}

		public string DigestMethod {
			get {
				string result = FDigestMethod;
				return result;
			}

			set {
				FDigestMethod = value;
			}

		}

		public byte[] DigestValue {
			get {
				// Returns the stored array, not a copy, so writing into it changes the digest that
				// this object will save.
				byte[] result = FDigestValue;
				return result;
			}

			set {
				SetDigestValue(value);
			}

		}

		public override TElXMLAdESElement.MetaClass GetMetaClass() {
			return TElXMLDigestAlgAndValue.MetaClass.Instance;
		}

		public new class MetaClass : TElXMLAdESElement.MetaClass {
			public static readonly MetaClass Instance;
			protected MetaClass() {
			}

			static MetaClass() {
				Instance = new MetaClass();
			}

			public override System.Type ActualType() {
				return typeof(TElXMLDigestAlgAndValue);
			}

			public object @new(short AVersion) {
				object result = new TElXMLDigestAlgAndValue(AVersion);
				return result;
			}

			public object @new(short AVersion, string AName) {
				object result = new TElXMLDigestAlgAndValue(AVersion, AName);
				return result;
			}

			public override object @new(short AVersion, string AName, bool SupportedV141) {
				object result = new TElXMLDigestAlgAndValue(AVersion, AName, SupportedV141);
				return result;
			}

		}

	}
}
