/*
 * 32-bit integer SOAP parameter stored as text. The getter parses it with StrToInt on every read,
 * and the setter writes the decimal text with IntToStr. LoadFromXML trims the element text.
 * CreateParameterFromXML loads an element that holds only text and parses it once, returning null
 * for child elements or unparsable text, unless the default handler rethrows.
 */
using System;

namespace SBXMLSOAPClient {

using SBStrUtils;

using SBUtils;

using Element = SBXMLCore.TElXMLDOMElement;

using DOMNode = SBXMLCore.TElXMLDOMNode;

/* TElXMLSOAPIntegerParameter - encapsulates the integer parameter */

public class TElXMLSOAPIntegerParameter : TElXMLSOAPBaseParameter 
{
	/// <summary>
	/// Parses on each read; any exception from StrToInt ends in the same "not a number" parameter
	/// error that the 64-bit and double parameters use.
	/// </summary>
	private int GetValue()
	{
		int result = 0;
		try
		{
			result = SBStrUtils.__Global.StrToInt(FStringValue);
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

	private void SetValue(int Value)
	{
		// Replaces the raw text with IntToStr's rendering of the value.
		FStringValue = SBStrUtils.__Global.IntToStr(Value);
	}

	public static new TElXMLSOAPCustomParameter CreateFromXML(Element Element)
	{
		return CreateParameterFromXML(TElXMLSOAPIntegerParameter.MetaClass.Instance, Element);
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
			TElXMLSOAPIntegerParameter param = new TElXMLSOAPIntegerParameter();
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
						param = (TElXMLSOAPIntegerParameter)TempObject;
					}
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Copies name, namespace URI, attributes and raw text into a new integer parameter.
	/// </summary>
	public override TElXMLSOAPCustomParameter Clone()
	{
		TElXMLSOAPCustomParameter result = null;
		TElXMLSOAPIntegerParameter tempvar = new TElXMLSOAPIntegerParameter();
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

	/* TElXMLSOAPIntegerParameter Properties */
	public int Value 
	{
		get { return GetValue(); }
		set { SetValue(value); }
	}

	public override TElXMLSOAPCustomParameter.MetaClass GetMetaClass()
	{
		return TElXMLSOAPIntegerParameter.MetaClass.Instance;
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
			return typeof(TElXMLSOAPIntegerParameter);
		}

		public override TElXMLSOAPCustomParameter CreateFromXML(Element Element)
		{
			return TElXMLSOAPIntegerParameter.CreateParameterFromXML(this, Element);
		}

		public override object @new()
		{
			return new TElXMLSOAPIntegerParameter();
		}
	}

}

}
