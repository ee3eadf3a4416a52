/*
 * Holds a binary value as base64 text in the inherited FStringValue field. The Value setter
 * encodes bytes into that text, and the getter decodes it again on every read, so a bad string
 * only shows up when Value is read. CreateParameterFromXML builds an instance from an element that
 * holds only text, loads that text, and decodes it once as a check. It returns null when the
 * element has child elements or the text will not decode, unless the default handler asks for a
 * rethrow. The nested MetaClass singleton lets generic code create and parse this type by
 * reference.
 */
using System;

namespace SBXMLSOAPClient {

using SBUtils;

using SBXMLUtils;

using Element = SBXMLCore.TElXMLDOMElement;

using DOMNode = SBXMLCore.TElXMLDOMNode;

/* TElXMLSOAPBase64BinaryParameter - encapsulates the base64Binary parameter */

public class TElXMLSOAPBase64BinaryParameter : TElXMLSOAPBaseParameter
{
	/// <summary>
	/// Decodes FStringValue afresh each call with nothing cached, so setting StringValue directly
	/// changes what Value returns next.
	/// </summary>
	private byte[] GetValue()
	{
		byte[] result;
		result = new byte[]{};
		try
		{
			result = SBXMLUtils.__Global.ConvertFromBase64String(FStringValue);
		}
		catch (Exception E0)
		{
			// If the library-wide handler returns true, the original exception goes on unchanged;
			// otherwise it is replaced by a parameter error that quotes the offending text.
			if (SBBaseClasses.__Global.DefaultExceptionHandler(E0, ""))
			{
				{
					;
					throw;
				}
			}
			else
			{
				throw new EElXMLSOAPParameterError(729863, "Parameter value '{0}' is not a Base64 encoded binary", FStringValue);
			}
		}
		return result;
	}

	private void SetValue(byte[] Value)
	{
		// Overwrites the raw text, so StringValue afterwards shows the base64 form of the bytes.
		FStringValue = SBXMLUtils.__Global.ConvertToBase64String(Value);
	}

	public static new TElXMLSOAPCustomParameter CreateFromXML(Element Element)
	{
		return CreateParameterFromXML(TElXMLSOAPBase64BinaryParameter.MetaClass.Instance, Element);
	}

	public static new TElXMLSOAPCustomParameter CreateParameterFromXML(TElXMLSOAPCustomParameter.MetaClass ParameterClass, Element Element)
	{
		{
			TElXMLSOAPCustomParameter result = null;
			DOMNode i;
			result = null;
			// A child of DOM node type 1 is an element, so the content is structured XML rather
			// than a scalar, and null is returned before any object is made.
			for (i = Element.FirstChild; i != null; i = i.NextSibling)
			{
				if (i.NodeType == 1)
					return result;
			}
			TElXMLSOAPBase64BinaryParameter param = new TElXMLSOAPBase64BinaryParameter();
			try
			{
				param.LoadFromXML(Element);
				// The decoded bytes are thrown away; the call only checks the text, so bad base64
				// is rejected here rather than on the first read of Value.
				param.GetValue();
				result = param;
			}
			catch (Exception E0)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E0, ""))
				{
					{
						;
						throw;
					}
				}
				else
				{
					{
						object TempObject = param;
						// On a swallowed failure the half-loaded instance is freed and result
						// stays null, so the caller gets null instead of an exception.
						SBUtils.__Global.FreeAndNil(ref TempObject);
						param = (TElXMLSOAPBase64BinaryParameter)TempObject;
					}
				}
			}
			return result;
		}
	}

	/// <summary>
	/// The copy gets the name, namespace URI, attributes and encoded text, and decodes on its own
	/// afterwards.
	/// </summary>
	public override TElXMLSOAPCustomParameter Clone()
	{
		TElXMLSOAPCustomParameter result = null;
		TElXMLSOAPBase64BinaryParameter tempvar = new TElXMLSOAPBase64BinaryParameter();
		tempvar.ParameterName = FParameterName;
		tempvar.ParameterNamespaceURI = FParameterNamespaceURI;
		CloneAttributes(tempvar);
		tempvar.StringValue = FStringValue;
		result = tempvar;
		return result;
	}

	/* TElXMLSOAPBase64BinaryParameter Properties */
	public byte[] Value 
	{
		get { return GetValue(); }
		set { SetValue(value); }
	}

	public override TElXMLSOAPCustomParameter.MetaClass GetMetaClass()
	{
		return TElXMLSOAPBase64BinaryParameter.MetaClass.Instance;
	}

	/// <summary>
	/// The class reference for this type: Instance is created once by the static constructor, and
	/// the overrides report the type, make a blank instance and send XML parsing to this class's
	/// CreateParameterFromXML.
	/// </summary>
	public new class MetaClass : TElXMLSOAPBaseParameter.MetaClass
	{
		new public static readonly MetaClass Instance;

		protected MetaClass() : base()
		{
		}

		static MetaClass()
		{
			Instance = new MetaClass();
		}

		public override System.Type ActualType()
		{
			return typeof(TElXMLSOAPBase64BinaryParameter);
		}

		public override TElXMLSOAPCustomParameter CreateFromXML(Element Element)
		{
			return TElXMLSOAPBase64BinaryParameter.CreateParameterFromXML(this, Element);
		}

		public override object @new()
		{
			return new TElXMLSOAPBase64BinaryParameter();
		}
	}

}

internal static class TElXMLSOAPParameterClass {
	/// <summary>
	/// Has no initializer here, so it is null until some code assigns it.
	/// </summary>
	public static TElXMLSOAPCustomParameter.MetaClass BaseParameterClass;
}
}
