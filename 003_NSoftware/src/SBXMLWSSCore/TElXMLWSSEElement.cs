/*
 * Base for WS-Security header elements that wrap a DOM element: each instance records the local
 * name it expects and a namespace that defaults to the WS-Security extension namespace.
 * LoadFromXML clears the instance, checks the element's name and namespace against those fields
 * and binds it. SaveToXML and the parent-only constructor throw a not-supported error. The nested
 * MetaClass is a singleton factory whose creation methods throw here and are overridden by
 * subclasses to construct their own type.
 */
using System;

namespace SBXMLWSSCore
{
	public abstract class TElXMLWSSEElement : SBXMLCore.TElXMLCustomElement
	{
		protected internal string FName;
		
		protected internal string FNamespaceURI;

		public TElXMLWSSEElement() : this(SBXMLDefs.__Global.EmptyXMLString) {}

		public TElXMLWSSEElement(string AName)
		{
			FName = AName;
			FNamespaceURI = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
		}

		public TElXMLWSSEElement(SBXMLCore.TElXMLDOMElement ParentElement)
		{
			throw new EElXMLWSSError(729093, "This operation is not supported");
		}

		/// <summary>
		/// Creates a new element named AName in the parent's document and appends it as the
		/// parent's last child, so the instance is already bound when construction finishes.
		/// </summary>
		public TElXMLWSSEElement(SBXMLCore.TElXMLDOMElement ParentElement, string AName)
		{
			if (ParentElement == null)
				throw new EElXMLWSSError(725003, "No XML element available.");
			FName = AName;
			FNamespaceURI = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
			FXMLElement = ParentElement.OwnerDocument.CreateElementNS("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd", FName);
			ParentElement.AppendChild(FXMLElement);
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseString(ref FNamespaceURI);
			base.Destroy();
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			// Clear runs before the null and name checks, so a rejected element still leaves the
			// instance emptied; subclasses that override Clear, such as the security header, are
			// reset here too.
			Clear();
			if (Element == null)
				throw new EElXMLWSSError(725003, "No XML element available.");
			if ((Element.LocalName != FName) || 
				(Element.NamespaceURI != FNamespaceURI))
				throw new EElXMLWSSError(725009, "Invalid XML element.");
			FXMLElement = Element;
		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			throw new EElXMLWSSError(729093, "This operation is not supported");
		}

		public virtual TElXMLWSSEElement.MetaClass GetMetaClass()
		{
			return TElXMLWSSEElement.MetaClass.Instance;
		}

		public class MetaClass
		{
			public static readonly TElXMLWSSEElement.MetaClass Instance;

			protected MetaClass() {}

			static MetaClass() { Instance = new TElXMLWSSEElement.MetaClass(); }

			public virtual System.Type ActualType() { return typeof(TElXMLWSSEElement); }

			public virtual object @new() { throw new System.Exception("abstract method"); }

			public virtual object @new(string AName) { throw new System.Exception("abstract method"); }

			public virtual object @new(SBXMLCore.TElXMLDOMElement ParentElement) { throw new System.Exception("abstract method"); }

			public virtual object @new(SBXMLCore.TElXMLDOMElement ParentElement, string AName) { throw new System.Exception("abstract method"); }
		}
	}
} // namespace SBXMLWSSCore
