/*
 * Gives WS-Security tokens an ID property that reads and writes the Id attribute of the token's
 * bound XML element through the shared WSUGetElementId and WSUSetElementId helpers, plus a
 * singleton metaclass that builds instances through each constructor form.
 */
using System;

namespace SBXMLWSSCore
{
	public class TElXMLWSSEBaseToken : TElXMLWSSEElement
	{
		/// <summary>
		/// Throws the token-not-loaded error until an XML element is bound, by LoadFromXML or by
		/// AddToken on a security header; after that it returns the first matching Id attribute, or
		/// an empty string when there is none.
		/// </summary>
		protected internal string GetID()
		{
			string Result;
			if (FXMLElement == null)
				throw new EElXMLWSSError(729346, SBXMLWSSCore.__Global.SWSSTokenNotLoaded);
			Result = __Global.WSUGetElementId(FXMLElement);
			return Result;
		}

		/// <summary>
		/// Uses the same loaded check as GetID; an existing Id attribute is overwritten, otherwise
		/// a wsu:Id attribute is added.
		/// </summary>
		protected internal void SetID(string Value)
		{
			if (FXMLElement == null)
				throw new EElXMLWSSError(729346, SBXMLWSSCore.__Global.SWSSTokenNotLoaded);
			__Global.WSUSetElementId(FXMLElement, Value);
		}

		public string ID { get { string Result = GetID(); return Result; } set { SetID(value); } }

		public override TElXMLWSSEElement.MetaClass GetMetaClass()
		{
			return TElXMLWSSEBaseToken.MetaClass.Instance;
		}

		public new class MetaClass : TElXMLWSSEElement.MetaClass
		{
			public static readonly TElXMLWSSEBaseToken.MetaClass Instance;

			protected MetaClass() {}

			static MetaClass() { Instance = new TElXMLWSSEBaseToken.MetaClass(); }

			public override System.Type ActualType() { return typeof(TElXMLWSSEBaseToken); }

			public override object @new() { return new TElXMLWSSEBaseToken(); }

			public override object @new(string AName) { return new TElXMLWSSEBaseToken(AName); }

			public override object @new(SBXMLCore.TElXMLDOMElement ParentElement) { return new TElXMLWSSEBaseToken(ParentElement); }

			public override object @new(SBXMLCore.TElXMLDOMElement ParentElement, string AName) { return new TElXMLWSSEBaseToken(ParentElement, AName); }
		}

		public TElXMLWSSEBaseToken() : base() {}

		public TElXMLWSSEBaseToken(string AName) : base(AName) {}

		public TElXMLWSSEBaseToken(SBXMLCore.TElXMLDOMElement ParentElement) : base(ParentElement) {}

		public TElXMLWSSEBaseToken(SBXMLCore.TElXMLDOMElement ParentElement, string AName) : base(ParentElement, AName) {}
	}
} // namespace SBXMLWSSCore
