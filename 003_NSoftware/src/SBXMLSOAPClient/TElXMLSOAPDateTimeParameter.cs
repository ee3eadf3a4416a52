/*
 * DateTime SOAP parameter stored as XML date/time text. The setter formats a DateTime using the
 * DateTimeFormat field and the IncludeTimeZone flag, while the getter parses the stored text on
 * every read without using either setting. LoadFromXML trims the element text, and
 * CreateParameterFromXML loads an element that holds only text, parsing it once to reject
 * malformed dates. It returns null for child elements or bad text unless the default handler
 * rethrows.
 */
using System;

namespace SBXMLSOAPClient {

using SBStrUtils;

using SBUtils;

using SBXMLUtils;

using Element = SBXMLCore.TElXMLDOMElement;

using DOMNode = SBXMLCore.TElXMLDOMNode;

/* TElXMLSOAPDateTimeParameter - encapsulates the DateTime parameter */

public class TElXMLSOAPDateTimeParameter : TElXMLSOAPBaseParameter 
{
	/// <summary>
	/// Consulted only when Value is set; the getter ignores it.
	/// </summary>
	private TSBXMLDateTimeFormat FDateTimeFormat;
	/// <summary>
	/// Chooses which DateTimeToXMLString call SetValue makes.
	/// </summary>
	private bool FIncludeTimeZone;

	private DateTime GetValue()
	{
		DateTime result = new System.DateTime();
		try
		{
			// The text is parsed afresh each read, so a format changed later does not affect
			// reading text that is already stored.
			result = SBXMLUtils.__Global.XMLStringToDateTime(FStringValue);
		}
		catch (Exception E0)
		{
			// If the handler returns true the parse exception goes on unchanged; otherwise it
			// becomes a parameter error that quotes the text.
			if (SBBaseClasses.__Global.DefaultExceptionHandler(E0, ""))
			{
				{
					;
					throw;
				}
			}
			else
			{
				throw new EElXMLSOAPParameterError(729862, "Parameter value '{0}' is not a properly formatted DateTime", FStringValue);
			}
		}
		return result;
	}

	private void SetValue(DateTime Value)
	{
		// When true, only the format is passed; when false, an extra fixed argument is passed
		// along with the format.
		if (FIncludeTimeZone)
		{
			FStringValue = SBXMLUtils.__Global.DateTimeToXMLString(Value, FDateTimeFormat);
		}
		else
		{
			FStringValue = SBXMLUtils.__Global.DateTimeToXMLString(Value, FDateTimeFormat, -1000);
		}
	}

	public TElXMLSOAPDateTimeParameter() : base()
	{
		// Defaults: date and time with seconds, time zone included.
		FDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSeconds;
		FIncludeTimeZone = true;
	}

	public static new TElXMLSOAPCustomParameter CreateFromXML(Element Element)
	{
		return CreateParameterFromXML(TElXMLSOAPDateTimeParameter.MetaClass.Instance, Element);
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
			TElXMLSOAPDateTimeParameter param = new TElXMLSOAPDateTimeParameter();
			try
			{
				param.LoadFromXML(Element);
				// The parsed date is discarded; the call only checks the text at load time.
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
						param = (TElXMLSOAPDateTimeParameter)TempObject;
					}
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Copies name, namespace URI, attributes, text and DateTimeFormat; the copy's IncludeTimeZone
	/// is its constructor default.
	/// </summary>
	public override TElXMLSOAPCustomParameter Clone()
	{
		TElXMLSOAPCustomParameter result = null;
		TElXMLSOAPDateTimeParameter tempvar = new TElXMLSOAPDateTimeParameter();
		tempvar.ParameterName = FParameterName;
		tempvar.ParameterNamespaceURI = FParameterNamespaceURI;
		CloneAttributes(tempvar);
		tempvar.StringValue = FStringValue;
		tempvar.DateTimeFormat = FDateTimeFormat;
		result = tempvar;
		return result;
	}

	public override void LoadFromXML(Element Element)
	{
		base.LoadFromXML(Element);
		// Trimming after the base load lets whitespace around the date in the element pass
		// parsing.
		FStringValue = SBStrUtils.__Global.StringTrim(FStringValue);
	}

	/* TElXMLSOAPDateTimeParameter Properties */
	public DateTime Value 
	{
		get { return GetValue(); }
		set { SetValue(value); }
	}
	/// <summary>
	/// Affects only later Value sets; the stored text is not rewritten.
	/// </summary>
	public TSBXMLDateTimeFormat DateTimeFormat 
	{
		get { return FDateTimeFormat; }
		set { FDateTimeFormat = value; }
	}

	/// <summary>
	/// Like DateTimeFormat, this takes effect only on the next Value set.
	/// </summary>
	public bool IncludeTimeZone 
	{
		get { return FIncludeTimeZone; }
		set { FIncludeTimeZone = value; }
	}

	public override TElXMLSOAPCustomParameter.MetaClass GetMetaClass()
	{
		return TElXMLSOAPDateTimeParameter.MetaClass.Instance;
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
			return typeof(TElXMLSOAPDateTimeParameter);
		}

		public override object @new()
		{
			return new TElXMLSOAPDateTimeParameter();
		}

		public override TElXMLSOAPCustomParameter CreateFromXML(Element Element)
		{
			return TElXMLSOAPDateTimeParameter.CreateParameterFromXML(this, Element);
		}
	}

}

}
