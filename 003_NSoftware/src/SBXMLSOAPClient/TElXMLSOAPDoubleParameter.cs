/*
 * Double SOAP parameter stored as text. The getter parses the stored text on every read, and the
 * setter writes it back, both independent of the machine's culture settings. LoadFromXML trims the
 * element text first. CreateParameterFromXML loads an element that holds only text and parses it
 * once, returning null for child elements or text that is not a number, unless the default handler
 * rethrows.
 */
using System;

namespace SBXMLSOAPClient {

using SBStrUtils;

using SBUtils;

using Element = SBXMLCore.TElXMLDOMElement;

using DOMNode = SBXMLCore.TElXMLDOMNode;

/* TElXMLSOAPDoubleParameter - encapsulates the double parameter */

public class TElXMLSOAPDoubleParameter : TElXMLSOAPBaseParameter 
{
	/// <summary>
	/// For example, "1.5" gives 1.5, while "abc" or an empty string fails to parse and ends in the
	/// parameter error below.
	/// </summary>
	private double GetValue()
	{
		double result = 0;
		try
		{
			// Parsed with the invariant culture, so the accepted decimal separator does not depend
			// on the machine's regional settings.
			result = double.Parse(FStringValue, System.Globalization.CultureInfo.InvariantCulture);
		}
		catch (Exception E0)
		{
			// If the handler returns true the parse exception goes on unchanged; otherwise it is
			// wrapped as a "not a number" parameter error.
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

	/// <summary>
	/// For example, 0.25 is stored as "0.25".
	/// </summary>
	private void SetValue(double Value)
	{
		// Written with the invariant culture too, so "1.5" is produced whatever the machine's
		// settings.
		FStringValue = System.Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);
	}

	public static new TElXMLSOAPCustomParameter CreateFromXML(Element Element)
	{
		return CreateParameterFromXML(TElXMLSOAPDoubleParameter.MetaClass.Instance, Element);
	}

	public static new TElXMLSOAPCustomParameter CreateParameterFromXML(TElXMLSOAPCustomParameter.MetaClass ParameterClass, Element Element)
	{
		{
			TElXMLSOAPCustomParameter result = null;
			DOMNode i;
			result = null;
			// Any element child makes this return null before an instance is built.
			for (i = Element.FirstChild; i != null; i = i.NextSibling)
			{
				if (i.NodeType == 1)
					return result;
			}
			TElXMLSOAPDoubleParameter param = new TElXMLSOAPDoubleParameter();
			try
			{
				param.LoadFromXML(Element);
				// The parsed number is discarded; the call only makes sure the loaded text is
				// numeric.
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
						param = (TElXMLSOAPDoubleParameter)TempObject;
					}
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Copies name, namespace URI, attributes and raw text into a new double parameter.
	/// </summary>
	public override TElXMLSOAPCustomParameter Clone()
	{
		TElXMLSOAPCustomParameter result = null;
		TElXMLSOAPDoubleParameter tempvar = new TElXMLSOAPDoubleParameter();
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
		// Trimming after the base load strips whitespace the element text may carry.
		FStringValue = SBStrUtils.__Global.StringTrim(FStringValue);
	}

	/* TElXMLSOAPDoubleParameter Properties */
	public double Value 
	{
		get { return GetValue(); }
		set { SetValue(value); }
	}

	public override TElXMLSOAPCustomParameter.MetaClass GetMetaClass()
	{
		return TElXMLSOAPDoubleParameter.MetaClass.Instance;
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
			return typeof(TElXMLSOAPDoubleParameter);
		}

		public override TElXMLSOAPCustomParameter CreateFromXML(Element Element)
		{
			return TElXMLSOAPDoubleParameter.CreateParameterFromXML(this, Element);
		}

		public override object @new()
		{
			return new TElXMLSOAPDoubleParameter();
		}
	}

}

}
