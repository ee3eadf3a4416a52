/*
 * Plain string SOAP parameter: Value reads and writes the stored text directly, with no
 * conversion. Unlike the typed parameters, this one does not trim on load, so whitespace stays
 * exactly as read from the element. CreateParameterFromXML accepts only elements without child
 * elements and has no check step, so its only failure path is an exception raised while loading.
 */
using System;

namespace SBXMLSOAPClient {

using SBUtils;

using Element = SBXMLCore.TElXMLDOMElement;

using DOMNode = SBXMLCore.TElXMLDOMNode;

/* TElXMLSOAPStringParameter - encapsulates the base string parameter */

public class TElXMLSOAPStringParameter : TElXMLSOAPBaseParameter
{
	/* TElXMLSOAPStringParameter : TElXMLSOAPBaseParameter */

	public static new TElXMLSOAPCustomParameter CreateFromXML(Element Element)
	{
		return CreateParameterFromXML(TElXMLSOAPStringParameter.MetaClass.Instance, Element);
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
			TElXMLSOAPStringParameter param = new TElXMLSOAPStringParameter();
			try
			{
				param.LoadFromXML(Element);
				result = param;
			}
			catch (Exception E0)
			{
				// If the handler returns true the load exception goes on; otherwise the instance
				// is freed and null is returned.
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
						SBUtils.__Global.FreeAndNil(ref TempObject);
						param = (TElXMLSOAPStringParameter)TempObject;
					}
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Copies name, namespace URI, attributes and text into a new string parameter.
	/// </summary>
	public override TElXMLSOAPCustomParameter Clone()
	{
		TElXMLSOAPCustomParameter result = null;
		TElXMLSOAPStringParameter tempvar = new TElXMLSOAPStringParameter();
		tempvar.ParameterName = FParameterName;
		tempvar.ParameterNamespaceURI = FParameterNamespaceURI;
		CloneAttributes(tempvar);
		tempvar.StringValue = FStringValue;
		result = tempvar;
		return result;
	}

	/* TElXMLSOAPStringParameter Properties */
	public string Value 
	{
		// Returns the same field as StringValue, so the two properties are always equal.
		get { return FStringValue; }
		set { FStringValue = value; }
	}

	public override TElXMLSOAPCustomParameter.MetaClass GetMetaClass()
	{
		return TElXMLSOAPStringParameter.MetaClass.Instance;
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
			return typeof(TElXMLSOAPStringParameter);
		}

		public override TElXMLSOAPCustomParameter CreateFromXML(Element Element)
		{
			return TElXMLSOAPStringParameter.CreateParameterFromXML(this, Element);
		}

		public override object @new()
		{
			return new TElXMLSOAPStringParameter();
		}
	}

}

}
