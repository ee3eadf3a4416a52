/*
 * Holds an identifier string with a qualifier code, an optional description and a list of
 * documentation reference strings, and reads and writes them as Identifier, Description and
 * DocumentationReferences children. The qualifier code is 1 when there is no Qualifier attribute,
 * 2 for OIDAsURN and 3 for OIDAsURI. Loading throws on any other attribute value, and saving
 * throws on any other code. The reference list is created in the constructor and kept for the
 * object's lifetime: Assign copies its lines, Clear empties it and Destroy frees it.
 */
using System;
using SBUtils;
using SBXMLDefs;
using SBXMLCore;

namespace SBXMLAdES {
	public class TElXMLObjectIdentifier : TElXMLAdESElement {
		protected string FDescription;
		protected SBStringList.TElStringList FDocumentationReferences;
		protected string FIdentifier;
		/// <summary>
		/// 1 writes no Qualifier attribute, 2 writes OIDAsURN and 3 writes OIDAsURI; any other
		/// value makes SaveToXML throw.
		/// </summary>
		protected short FIdentifierQualifier;

		protected override TElXMLAdESElement CreateInstance(short AVersion) {
			TElXMLAdESElement result = new TElXMLObjectIdentifier(AVersion); return result;
		}

		public TElXMLObjectIdentifier(short AVersion) : this(AVersion, "ObjectIdentifier", false) {
		}

		public TElXMLObjectIdentifier(short AVersion, string AName) : this(AVersion, AName, false) {
		}

		public TElXMLObjectIdentifier(short AVersion, string AName, bool SupportedV141 /*= false*/) : base(AVersion, AName, SupportedV141) {
			FIdentifier = SBXMLDefs.__Global.EmptyXMLString;
			FIdentifierQualifier = 1;
			FDescription = SBXMLDefs.__Global.EmptyXMLString;
			// Created once here. The DocumentationReferences property has no setter, so callers
			// always edit this same list.
			FDocumentationReferences = new SBStringList.TElStringList();
		}

		public override void Destroy() {
			object fDocRefs = (object) FDocumentationReferences;
			SBUtils.__Global.FreeAndNil(ref fDocRefs);
			FDocumentationReferences = (SBStringList.TElStringList) fDocRefs;
			SBUtils.__Global.ReleaseString(ref FIdentifier);
			SBUtils.__Global.ReleaseString(ref FDescription);
			base.Destroy();
		}

		public override void Assign(TElXMLAdESElement Source) {
			if (!(Source is TElXMLObjectIdentifier)) throw new SBXMLDefs.EElXMLAdESError(726275, "Invalid type cast");
			base.Assign(Source);
			FIdentifier = (Source as TElXMLObjectIdentifier).FIdentifier;
			FIdentifierQualifier = (Source as TElXMLObjectIdentifier).FIdentifierQualifier;
			FDescription = (Source as TElXMLObjectIdentifier).FDescription;
			// Copies through Text, which gives this object its own list with the same lines
			// instead of sharing the source's list.
			FDocumentationReferences.Text = (Source as TElXMLObjectIdentifier).FDocumentationReferences.Text;
		}

		public override void Clear() {
			base.Clear();
			FIdentifier = SBXMLDefs.__Global.EmptyXMLString;
			FIdentifierQualifier = 1;
			FDescription = SBXMLDefs.__Global.EmptyXMLString;
			FDocumentationReferences.Clear();
		}

		public override bool IsEmpty() {
			// The qualifier is ignored here, so an object with only a qualifier set still counts
			// as empty. TElXMLDataObjectFormat.SaveToXML uses this result to decide whether to
			// write the child.
			bool result = string.IsNullOrEmpty(FIdentifier) && string.IsNullOrEmpty(FDescription) && (FDocumentationReferences.Count == 0);
			return result;
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element) {
			SBXMLCore.TElXMLDOMElement VElement;
			SBXMLCore.TElXMLDOMNode Node;
			string Qualifier = null;
			base.LoadFromXML(Element);
			try {
				VElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "Identifier", FNamespaceURI);
				if (VElement != null) {
					FIdentifier = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(VElement));
					// The attribute is trimmed and lowercased before comparison, so "OIDAsURN",
					// "oidasurn" and " OidAsUrn " all give 2, and a missing or blank attribute
					// gives 1.
					Qualifier = SBStrUtils.__Global.StringToLowerInvariant(SBStrUtils.__Global.StringTrim(VElement["Qualifier"]));
					// Any other non-empty value throws EElXMLAdESError, and FIdentifier has
					// already been overwritten with the new text by then.
					if (string.IsNullOrEmpty(Qualifier))
					FIdentifierQualifier = 1;
					else if (Qualifier == "oidasurn")
					FIdentifierQualifier = 2;
					else if (Qualifier == "oidasuri")
					FIdentifierQualifier = 3;
					else
					throw new SBXMLDefs.EElXMLAdESError(726276, "Qualifier type not supported.");
				}

				VElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "Description", FNamespaceURI);
				if (VElement != null)
				FDescription = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(VElement));
				VElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "DocumentationReferences", FNamespaceURI);
				if (VElement != null) {
					Node = VElement.FirstChild;
					while (Node != null) {
						// Only element nodes (node type 1) whose local name matches
						// DocumentationReference without regard to case are taken; text and other
						// nodes are skipped. Entries are appended, so loading without Clear adds
						// to the existing list.
						if ((Node.NodeType == 1) && (SBStrUtils.__Global.StringToLowerInvariant(Node.LocalName) == "documentationreference"))
						FDocumentationReferences.Add(SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(Node as SBXMLCore.TElXMLDOMElement)));
						Node = Node.NextSibling;
					}
				}
			}
			finally {
				SBUtils.__Global.ReleaseString(ref Qualifier);
			}
		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter) {
			SBXMLCore.TElXMLDOMElement VElement;
			SBXMLCore.TElXMLDOMElement RefElement;
			SBXMLCore.TElXMLDOMElement result = base.SaveToXML(Document, Formatter);
			VElement = Document.CreateElementNS(FNamespaceURI, "Identifier");
			// The qualifier is checked before any child is appended, so an unsupported code throws
			// without adding an Identifier child. The Identifier child itself is written even when
			// its text is empty.
			if (FIdentifierQualifier == 2)
			VElement["Qualifier"] = "OIDAsURN";
			else if (FIdentifierQualifier == 3)
			VElement["Qualifier"] = "OIDAsURI";
			else if (FIdentifierQualifier != 1)
			throw new SBXMLDefs.EElXMLAdESError(726276, "Qualifier type not supported.");
			SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, result, VElement, FIdentifier, 0);
			if (!string.IsNullOrEmpty(FDescription)) {
				VElement = Document.CreateElementNS(FNamespaceURI, "Description");
				SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, result, VElement, FDescription, 0);
			}

			if (FDocumentationReferences.Count > 0) {
				VElement = Document.CreateElementNS(FNamespaceURI, "DocumentationReferences");
				// The reference children are added to the container between Push and Pop with
				// result as the formatter's context. The container is attached to result only
				// after Pop.
				SBXMLCore.TElXMLCustomFormatter.Push(Formatter, result);
				int RefCount = FDocumentationReferences.Count;
				for (int i = 0; i < RefCount; i++) {
					RefElement = Document.CreateElementNS(FNamespaceURI, "DocumentationReference");
					SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, VElement, RefElement, FDocumentationReferences[i], 0);
				}

				SBXMLCore.TElXMLCustomFormatter.Pop(Formatter);
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, result, VElement);
			}

			return result;
		}

		public string Description {
			get {
				string result = FDescription;
				return result;
			}

			set {
				FDescription = value;
			}

		}

		public SBStringList.TElStringList DocumentationReferences {
			get {
				SBStringList.TElStringList result = FDocumentationReferences;
				return result;
			}

		}

		public string Identifier {
			get {
				string result = FIdentifier;
				return result;
			}

			set {
				FIdentifier = value;
			}

		}

		public short IdentifierQualifier {
			get {
				short result = FIdentifierQualifier;
				return result;
			}

			set {
				FIdentifierQualifier = value;
			}

		}

		public override TElXMLAdESElement.MetaClass GetMetaClass() {
			return TElXMLObjectIdentifier.MetaClass.Instance;
		}

		public new class MetaClass : TElXMLAdESElement.MetaClass {
			public static readonly MetaClass Instance;
			protected MetaClass() {
			}

			static MetaClass() {
				Instance = new MetaClass();
			}

			public override System.Type ActualType() {
				return typeof(TElXMLObjectIdentifier);
			}

			public object @new(short AVersion) {
				object result = new TElXMLObjectIdentifier(AVersion);
				return result;
			}

			public object @new(short AVersion, string AName) {
				object result = new TElXMLObjectIdentifier(AVersion, AName);
				return result;
			}

			public override object @new(short AVersion, string AName, bool SupportedV141) {
				object result = new TElXMLObjectIdentifier(AVersion, AName, SupportedV141);
				return result;
			}

		}

	}
}
