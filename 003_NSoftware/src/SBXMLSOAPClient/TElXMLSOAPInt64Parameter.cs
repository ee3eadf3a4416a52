/*
 * 64-bit integer SOAP parameter stored as text. The getter parses it with StrToInt64 on every
 * read, and the setter writes the decimal text with IntToStr. LoadFromXML trims the element text.
 * CreateParameterFromXML loads an element that holds only text and parses it once, returning null
 * for child elements or unparsable text, unless the default handler rethrows.
 */
using System;

namespace SBXMLSOAPClient {

using SBStrUtils;

using SBUtils;

using Element = SBXMLCore.TElXMLDOMElement;

using DOMNode = SBXMLCore.TElXMLDOMNode;

/* TElXMLSOAPInt64Parameter - encapsulates the long integer parameter */

public class TElXMLSOAPInt64Parameter : TElXMLSOAPBaseParameter
{
	/// <summary>
	/// Parses on each read; any exception StrToInt64 raises ends in the "not a number" parameter
	/// error below, unless the handler asks for a rethrow.
	/// </summary>
	private long GetValue()
	{
		long result = 0;
		try
		{
			result = SBStrUtils.__Global.StrToInt64(FStringValue);
		}
		catch (Exception E0)
		{
			// A true result from the handler rethrows the original exception; otherwise it is
			// replaced by a parameter error quoting the text.
			if (SBBaseClasses.__Global.DefaultExceptionHandler(E0, ""))
			{
				{
					;
					throw;
				}
			}
			else
			{
				throw new EElXMLSOAPParameterError(729861, "Parameter value '{0}' is not a number", FStringValue);
			}
		}
		return result;
	}

	private void SetValue(long Value)
	{
		// Replaces the raw text with IntToStr's rendering of the value.
		FStringValue = SBStrUtils.__Global.IntToStr(Value);
	}

	public static new TElXMLSOAPCustomParameter CreateFromXML(Element Element)
	{
		return CreateParameterFromXML(TElXMLSOAPInt64Parameter.MetaClass.Instance, Element);
	}

	public static new TElXMLSOAPCustomParameter CreateParameterFromXML(TElXMLSOAPCustomParameter.MetaClass ParameterClass, Element Element)
	{
		{
			TElXMLSOAPCustomParameter result = null;
			DOMNode i;
			result = null;
			for (i = Element.FirstChild; i != null; i = i.NextSibling)
			{
				// Any element child makes this return null before an instance is built.
				if (i.NodeType == 1)
					return result;
			}
			TElXMLSOAPInt64Parameter param = new TElXMLSOAPInt64Parameter();
			try
			{
				param.LoadFromXML(Element);
				// The parsed value is discarded; the call only checks the loaded text.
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
						// On a swallowed failure the instance is freed and null is returned.
						SBUtils.__Global.FreeAndNil(ref TempObject);
						param = (TElXMLSOAPInt64Parameter)TempObject;
					}
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Copies name, namespace URI, attributes and raw text into a new 64-bit parameter.
	/// </summary>
	public override TElXMLSOAPCustomParameter Clone()
	{
		TElXMLSOAPCustomParameter result = null;
		TElXMLSOAPInt64Parameter tempvar = new TElXMLSOAPInt64Parameter();
		tempvar.ParameterName = FParameterName;
		tempvar.ParameterNamespaceURI = FParameterNamespaceURI;
		CloneAttributes(tempvar);
		tempvar.StringValue = FStringValue;
		result = tempvar;
		return result;
	}

	public override void LoadFromXML(Element Element)
	{
		base.LoadFromXML(Element);
		// Trims after the base load so that whitespace around the digits reaches the parser
		// already removed.
		FStringValue = SBStrUtils.__Global.StringTrim(FStringValue);
	}

	/* TElXMLSOAPInt64Parameter Properties */
	public long Value 
	{
		get { return GetValue(); }
		set { SetValue(value); }
	}

	public override TElXMLSOAPCustomParameter.MetaClass GetMetaClass()
	{
		return TElXMLSOAPInt64Parameter.MetaClass.Instance;
	}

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
			return typeof(TElXMLSOAPInt64Parameter);
		}

		public override TElXMLSOAPCustomParameter CreateFromXML(Element Element)
		{
			return TElXMLSOAPInt64Parameter.CreateParameterFromXML(this, Element);
		}

		public override object @new()
		{
			return new TElXMLSOAPInt64Parameter();
		}
	}

}

}
