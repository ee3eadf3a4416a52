/*
 * Holds the content of a DataObjectFormat element: a description, an object identifier, a MIME
 * type, an encoding and an ObjectReference attribute. It moves that content between these fields
 * and an XML DOM element. LoadFromXML reads the attribute and each optional child found in this
 * element's namespace, trimming the text. SaveToXML always writes the attribute but appends each
 * child only when it has content, in the order Description, ObjectIdentifier, MimeType, Encoding.
 * The nested identifier is created only on demand, so any code reading FObjectIdentifier directly
 * must allow for null.
 */
using System;
using SBUtils;
using SBXMLDefs;
using SBXMLCore;

namespace SBXMLAdES {
	public class TElXMLDataObjectFormat : TElXMLAdESElement {
		/// <summary>
		/// Stays null until the ObjectIdentifier getter runs, LoadFromXML finds an ObjectIdentifier
		/// child, or Assign copies from a source that has one. IsEmpty, Clear and SaveToXML all
		/// treat null as an empty identifier.
		/// </summary>
		protected TElXMLObjectIdentifier FObjectIdentifier;
		protected string FMimeType;
		protected string FDescription;
		protected string FObjectReference;
		protected string FEncoding;

		protected override TElXMLAdESElement CreateInstance(short AVersion) {
			TElXMLAdESElement result = new TElXMLDataObjectFormat(AVersion); return result;
		}

		/// <summary>
		/// Creates the identifier on the first call, using this element's version; later calls
		/// return the same instance, so edits made through the property are kept.
		/// </summary>
		protected TElXMLObjectIdentifier GetObjectIdentifier() {
			if (FObjectIdentifier == null)
			FObjectIdentifier = new TElXMLObjectIdentifier(FVersion);
			TElXMLObjectIdentifier result = FObjectIdentifier;
			return result;
		}

		public TElXMLDataObjectFormat(short AVersion) : this(AVersion, "DataObjectFormat", false) {
		}

		public TElXMLDataObjectFormat(short AVersion, string AName) : this(AVersion, AName, false) {
		}

		public TElXMLDataObjectFormat(short AVersion, string AName, bool SupportedV141 /*= false*/) : base(AVersion, AName, SupportedV141) {
			FDescription = SBXMLDefs.__Global.EmptyXMLString;
			FObjectReference = SBXMLDefs.__Global.EmptyXMLString;
			FMimeType = SBXMLDefs.__Global.EmptyXMLString;
			FEncoding = SBXMLDefs.__Global.EmptyXMLString;
			// Left null so that an element without an identifier allocates nothing;
			// GetObjectIdentifier creates it when needed.
			FObjectIdentifier = null;
		}

		public override void Destroy() {
			// FreeAndNil takes an object by reference, so the field is passed through a local and
			// the result is written back into the field.
			object fXMLObjIdentifier = (object) FObjectIdentifier;
			SBUtils.__Global.FreeAndNil(ref fXMLObjIdentifier);
			FObjectIdentifier = (TElXMLObjectIdentifier) fXMLObjIdentifier;
			SBUtils.__Global.ReleaseString(ref FDescription);
			SBUtils.__Global.ReleaseString(ref FObjectReference);
			SBUtils.__Global.ReleaseString(ref FMimeType);
			SBUtils.__Global.ReleaseString(ref FEncoding);
			base.Destroy();
		}

		public override void Assign(TElXMLAdESElement Source) {
			// Any source that is not a TElXMLDataObjectFormat is rejected before base.Assign runs,
			// so a failed call leaves this object untouched.
			if (!(Source is TElXMLDataObjectFormat)) throw new SBXMLDefs.EElXMLAdESError(726275, "Invalid type cast");
			base.Assign(Source);
			FDescription = (Source as TElXMLDataObjectFormat).FDescription;
			FObjectReference = (Source as TElXMLDataObjectFormat).FObjectReference;
			FMimeType = (Source as TElXMLDataObjectFormat).FMimeType;
			FEncoding = (Source as TElXMLDataObjectFormat).FEncoding;
			// The source's identifier is copied into this object's own instance, so the two
			// objects share nothing. When the source has no identifier, an existing local one is
			// cleared rather than freed, so references obtained earlier from the property stay
			// valid.
			if ((Source as TElXMLDataObjectFormat).FObjectIdentifier != null) {
				if (FObjectIdentifier == null)
				FObjectIdentifier = new TElXMLObjectIdentifier(FVersion);
				FObjectIdentifier.Assign((Source as TElXMLDataObjectFormat).FObjectIdentifier);
			}
			else if (FObjectIdentifier != null)
			FObjectIdentifier.Clear();
		}

		public override void Clear() {
			base.Clear();
			FDescription = SBXMLDefs.__Global.EmptyXMLString;
			// Cleared in place rather than freed, so anyone holding the property value keeps a
			// usable object.
			if (FObjectIdentifier != null)
			FObjectIdentifier.Clear();
			FObjectReference = SBXMLDefs.__Global.EmptyXMLString;
			FMimeType = SBXMLDefs.__Global.EmptyXMLString;
			FEncoding = SBXMLDefs.__Global.EmptyXMLString;
		}

		public override bool IsEmpty() {
			// The element is empty only when all four strings are null or empty and the identifier
			// is absent or itself empty. For example, setting only MimeType to "text/xml" makes it
			// non-empty.
			bool result = (!((!string.IsNullOrEmpty(FDescription)) || (!string.IsNullOrEmpty(FMimeType)) || (!string.IsNullOrEmpty(FEncoding)) || (!string.IsNullOrEmpty(FObjectReference)))) && ((FObjectIdentifier != null) ? FObjectIdentifier.IsEmpty() : true);
			return result;
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element) {
			TElXMLDataObjectFormat tmpThis = this;
			SBXMLCore.TElXMLDOMElement VElement;
			base.LoadFromXML(Element);
			// Read without a presence check, so the result always replaces the earlier value.
			FObjectReference = Element["ObjectReference"];
			VElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "Description", FNamespaceURI);
			// When a child is missing the field keeps its earlier value, so loading into an object
			// that was not cleared can mix old and new data.
			if (VElement != null)
			FDescription = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(VElement));
			VElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "ObjectIdentifier", FNamespaceURI);
			if (VElement != null) {
				// Going through the property allocates the identifier, and only when the XML
				// actually contains this child.
				tmpThis.ObjectIdentifier.LoadFromXML(VElement);
			}

			VElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "MimeType", FNamespaceURI);
			if (VElement != null)
			FMimeType = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(VElement));
			VElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "Encoding", FNamespaceURI);
			if (VElement != null)
			FEncoding = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(VElement));
		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter) {
			SBXMLCore.TElXMLDOMElement VElement;
			SBXMLCore.TElXMLDOMElement result = base.SaveToXML(Document, Formatter);
			// Written even when empty, unlike the child elements below, which are each skipped
			// when they have no content.
			result["ObjectReference"] = FObjectReference;
			if (!string.IsNullOrEmpty(FDescription)) {
				VElement = Document.CreateElementNS(FNamespaceURI, "Description");
				SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, result, VElement, FDescription, 0);
			}

			// An identifier that exists but is empty is skipped, so merely reading the
			// ObjectIdentifier property does not add an empty child to the output.
			if ((FObjectIdentifier != null) && (!FObjectIdentifier.IsEmpty())) {
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, result, FObjectIdentifier, Document);
			}

			if (!string.IsNullOrEmpty(FMimeType)) {
				VElement = Document.CreateElementNS(FNamespaceURI, "MimeType");
				SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, result, VElement, FMimeType, 0);
			}

			if (!string.IsNullOrEmpty(FEncoding)) {
				VElement = Document.CreateElementNS(FNamespaceURI, "Encoding");
				SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, result, VElement, FEncoding, 0);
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

		public TElXMLObjectIdentifier ObjectIdentifier {
			get {
				TElXMLObjectIdentifier result;
				TElXMLDataObjectFormat tmpThis = this;
				result = tmpThis.GetObjectIdentifier();
				return result;
			}

			set {
				// Replaces the reference without freeing the previous instance; Destroy later
				// frees whatever object is stored here.
				FObjectIdentifier = value;
			}

		}

		public string MimeType {
			get {
				string result = FMimeType;
				return result;
			}

			set {
				FMimeType = value;
			}

		}

		public string Encoding {
			get {
				string result = FEncoding;
				return result;
			}

			set {
				FEncoding = value;
			}

		}

		public string ObjectReference {
			get {
				string result = FObjectReference;
				return result;
			}

			set {
				FObjectReference = value;
			}

		}

		public override TElXMLAdESElement.MetaClass GetMetaClass() {
			return TElXMLDataObjectFormat.MetaClass.Instance;
		}

		public new class MetaClass : TElXMLAdESElement.MetaClass {
			public static readonly MetaClass Instance;
			protected MetaClass() {
			}

			static MetaClass() {
				Instance = new MetaClass();
			}

			public override System.Type ActualType() {
				return typeof(TElXMLDataObjectFormat);
			}

			public object @new(short AVersion) {
				object result = new TElXMLDataObjectFormat(AVersion);
				return result;
			}

			public object @new(short AVersion, string AName) {
				object result = new TElXMLDataObjectFormat(AVersion, AName);
				return result;
			}

			public override object @new(short AVersion, string AName, bool SupportedV141) {
				object result = new TElXMLDataObjectFormat(AVersion, AName, SupportedV141);
				return result;
			}

		}

	}
}
