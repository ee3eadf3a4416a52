/*
 * Boolean SOAP parameter stored as text: the setter writes "true" or "false", and the getter
 * parses the stored text on every read. LoadFromXML trims the element text after the base class
 * has read it, so surrounding whitespace is accepted. CreateParameterFromXML loads an element that
 * holds only text and runs the getter once to reject text that is not a boolean. It returns null
 * for child elements or invalid text, unless the default handler rethrows.
 */
using System;

namespace SBXMLSOAPClient {

using SBStrUtils;

using SBUtils;

using Element = SBXMLCore.TElXMLDOMElement;

using DOMNode = SBXMLCore.TElXMLDOMNode;

/* TElXMLSOAPBooleanParameter - encapsulates the Boolean value parameter */

public class TElXMLSOAPBooleanParameter : TElXMLSOAPBaseParameter
{
	/// <summary>
	/// Accepts "1" and "0" exactly, and "true" or "false" in any letter case; "TRUE" gives true,
	/// "0" gives false, and "yes" or an empty string throws.
	/// </summary>
	private bool GetValue()
	{
		bool result = false;
		result = (FStringValue == "1" || SBStrUtils.__Global.StringToLowerInvariant(FStringValue) == "true");
		// Becomes an error only when the text matched neither true form and neither false form.
		if ((!result && FStringValue != "0") && SBStrUtils.__Global.StringToLowerInvariant(FStringValue) != "false")
		{
			throw new EElXMLSOAPParameterError(729860, "Invalid boolean value");
		}
		return result;
	}

	private void SetValue(bool Value)
	{
		// Always writes the lowercase words, never "1" or "0".
		if (Value)
		{
			FStringValue = "true";
		}
		else
		{
			FStringValue = "false";
		}
	}

	public static new TElXMLSOAPCustomParameter CreateFromXML(Element Element)
	{
		return CreateParameterFromXML(TElXMLSOAPBooleanParameter.MetaClass.Instance, Element);
	}

	public static new TElXMLSOAPCustomParameter CreateParameterFromXML(TElXMLSOAPCustomParameter.MetaClass ParameterClass, Element Element)
	{
		{
			TElXMLSOAPCustomParameter result = null;
			DOMNode i;
			result = null;
			for (i = Element.FirstChild; i != null; i = i.NextSibling)
			{
				if (i.NodeType == 1)
					return result;
			}
			TElXMLSOAPBooleanParameter param = new TElXMLSOAPBooleanParameter();
			try
			{
				param.LoadFromXML(Element);
				// The result is discarded; the call only checks the text now, so invalid text
				// never becomes a parameter.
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
						// On a swallowed failure the instance is freed and null is returned.
						object TempObject = param;
						SBUtils.__Global.FreeAndNil(ref TempObject);
						param = (TElXMLSOAPBooleanParameter)TempObject;
					}
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Copies name, namespace URI, attributes and raw text, so the copy parses the same way.
	/// </summary>
	public override TElXMLSOAPCustomParameter Clone()
	{
		TElXMLSOAPCustomParameter result = null;
		TElXMLSOAPBooleanParameter tempvar = new TElXMLSOAPBooleanParameter();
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
		// Trimming runs after the base load, so element text " true " is read as "true".
		FStringValue = SBStrUtils.__Global.StringTrim(FStringValue);
	}

	/* TElXMLSOAPBooleanParameter Properties */
	public bool Value 
	{
		get { return GetValue(); }
		set { SetValue(value); }
	}

	public override TElXMLSOAPCustomParameter.MetaClass GetMetaClass()
	{
		return TElXMLSOAPBooleanParameter.MetaClass.Instance;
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
			return typeof(TElXMLSOAPBooleanParameter);
		}

		public override TElXMLSOAPCustomParameter CreateFromXML(Element Element)
		{
			return TElXMLSOAPBooleanParameter.CreateParameterFromXML(this, Element);
		}

		public override object @new()
		{
			return new TElXMLSOAPBooleanParameter();
		}
	}

}

}
