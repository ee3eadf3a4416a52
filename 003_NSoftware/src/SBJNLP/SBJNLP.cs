/*
 * Wraps an XML DOM document holding a Java Web Start descriptor and edits its root jnlp element:
 * the codebase and href attributes, the security child, and param entries under applet-desc. Every
 * accessor goes through GetJnlpElement, which throws EElJNLPError when the document has no jnlp
 * node, so a descriptor must be loaded with LoadFromStream before any of them is used. Reads treat
 * a missing attribute as an empty string. Writes create an attribute or element when it is absent.
 * SaveToStream serializes the document as UTF-8 through a codec made for that call.
 */
using System;
using System.IO;


using SBConstants;
using SBSimpleMIME;
using SBXMLCore;
using SBXMLDefs;
using SBJNLPLocalizedStrings;
using SBXMLDOMCore;
using SBXMLCharsets;
using SBBaseClasses;


#pragma warning disable CS1591
namespace SBJNLP
{
	/// <summary>
	/// Every constructor only forwards its arguments to ESecureBlackboxError. The JNLP code here
	/// throws it with code 225281 when the root element is missing.
	/// </summary>
	public class EElJNLPError : SBBaseClasses.ESecureBlackboxError
	{
		public EElJNLPError(string AMessage) : base(AMessage)
		{
		}

		public EElJNLPError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElJNLPError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElJNLPError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElJNLPError(int AErrorCode, string AMessage, Boolean AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElJNLPError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElJNLPError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElJNLPError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElJNLPError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElJNLPError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElJNLPError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElJNLPError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElJNLPError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElJNLPError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElJNLPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElJNLPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElJNLPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElJNLPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElJNLPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	} // class EElJNLPError


	/// <summary>
	/// Represents a Java project file (.jnlp)
	/// </summary>
	public class TElJNLPFile : TSBDisposableBase
	{
		/// <summary>
		/// The owned document is created in the constructor and freed in Destroy, which leaves the
		/// field null.
		/// </summary>
		protected TElXMLDOMDocument FDoc;

		/// <summary>
		/// Looks the root up on every call and never caches it. The as cast turns a non-element
		/// match into null, so a missing jnlp node and a non-element one both raise error 225281.
		/// </summary>
		private TElXMLDOMElement GetJnlpElement()
		{
			TElXMLDOMElement result = FDoc.FindNode("jnlp") as TElXMLDOMElement;
			if (result == null)
				throw new EElJNLPError(225281, "<jnlp> node not found");
			return result;
		} // GetJnlpElement

		private string GetJnlpCodebase()
		{
			return GetJnlpAttribute("codebase");
        } // GetJnlpCodebase

		private void SetJnlpCodebase(string Value)
		{
			SetJnlpAttribute("codebase", Value);
		} // SetJnlpCodebase

		private string GetJnlpHref()
		{
			return GetJnlpAttribute("href");
		} // GetJnlpHref

		private void SetJnlpHref( string Value )
		{
			SetJnlpAttribute("href", Value);
		} // SetJnlpHref

		/// <summary>
		/// A missing attribute and an empty one both read as an empty string, so callers cannot
		/// tell them apart. A missing jnlp element throws before any attribute is looked up.
		/// </summary>
		private string GetJnlpAttribute( string Name)
		{
			string result = null;
			TElXMLDOMNode node = GetJnlpElement();
			TElXMLDOMAttr attr = node.Attributes.GetNamedItem(Name) as TElXMLDOMAttr;
			if (attr == null)
				result = SBStrUtils.Unit.EmptyString;
			else
				result = attr.Value;
			return result;
		} // GetJnlpAttribute

		/// <summary>
		/// Reuses an existing attribute and only creates and attaches a new one when the name is
		/// absent, so repeated calls never add a duplicate.
		/// </summary>
		private void SetJnlpAttribute( string Name, string Value)
		{
			TElXMLDOMNode node = GetJnlpElement();
			TElXMLDOMAttr attr = node.Attributes.GetNamedItem(Name) as TElXMLDOMAttr;
			if (attr == null)
			{
				attr = FDoc.CreateAttribute(Name);
				node.Attributes.Add(attr);
			}
			attr.Value = Value;
		} // SetJnlpAttribute

		/// <summary>
		/// Constructs JNLP object.
		/// </summary>
		public TElJNLPFile() : base()
		{
			FDoc = new TElXMLDOMDocument();
		}

		/// <summary>
		/// Destructor
		/// </summary>
		public override void Destroy()
		{
			// FreeAndNil works on an object reference, so the field goes through a temporary and
			// is assigned back, which leaves FDoc null.
			object tmp = FDoc;
			SBUtils.Unit.FreeAndNil(ref tmp);
			FDoc = (TElXMLDOMDocument)(tmp);
			base.Destroy();
		}

		/// <summary>
		/// Loads a project from a stream.
		/// </summary>
		/// <param name="Stream">A stream to load the project from.</param>
		public void LoadFromStream(Stream Stream)
		{
			FDoc.LoadFromStream(Stream);
        }

		/// <summary>
		/// Saves a project to a stream.
		/// </summary>
		/// <param name="Stream">A stream to store the project to.</param>
        public void SaveToStream(Stream Stream)
		{
			// The codec lives only for this call. The finally block frees it even when
			// SaveToStream throws.
			TElXMLUTF8Codec codec = new TElXMLUTF8Codec();
			try
			{
				FDoc.SaveToStream(Stream, 0, codec);
			}
			finally
			{
				object tmp = codec;
				SBUtils.Unit.FreeAndNil(ref tmp);
				codec = (TElXMLUTF8Codec)(tmp);
			}
		} // SaveToStream

		/// <summary>
		/// None removes the whole security element, or does nothing when there is none; it never
		/// creates one. Every other value makes sure security holds an all-permissions child,
		/// creating security and that child as needed. Existing children are kept, and calling it
		/// twice adds nothing.
		/// </summary>
		public void SetSecurity(TSBJNLPSecurityValue Value)
		{
			TElXMLDOMNode node = GetJnlpElement();
			TElXMLDOMNode srcNode = node.FindNode("security");
			if (srcNode == null)
			{
				if (Value == TSBJNLPSecurityValue.None)
					return;
				srcNode = FDoc.CreateElement("security");
				node.AppendChild(srcNode);
			}
			if (Value == TSBJNLPSecurityValue.None)
				node.RemoveChild(srcNode);
			else
			{
				TElXMLDOMNode n = srcNode.FindNode("all-permissions");
				if (n == null)
				{
					n = FDoc.CreateElement("all-permissions");
					srcNode.AppendChild(n);
				}
			}
		} // SetSecurity	

		/// <summary>
		/// Sets the named appllet describing parameter value
		/// </summary>
		/// <param name="Name"></param>
		/// <param name="Value"></param>
		public void SetAppletDescParameter( string Name, string Value )
		{
			// Requires the jnlp element to already contain applet-desc, which is not created here.
			// The first direct child element named param whose name attribute matches Name
			// (StringEquals called with true) is updated. If none matches, a new param with a
			// double-quoted name attribute is appended at the end. Its value attribute is then set
			// or added, so SetAppletDescParameter("Mode", "x") on an empty applet-desc yields a
			// param with name "Mode" and value "x".
			TElXMLDOMElement paramElem = null;
			TElXMLDOMNode appletElem = GetJnlpElement().FindNode("applet-desc");
			TElXMLDOMNode n = null;
			TElXMLDOMAttr attr = null;
			TElXMLDOMNodeList nl = appletElem.ChildNodes;			
			string nm = null;
			// Only the first match is changed; later param elements with the same name are left
			// alone.
			for( int i = 0; i <= nl.Length-1; i++ )
			{
				n = nl[i];
				if (n.NodeType != TElXMLDOMNodeType.xedElement)
					continue;
				if (!SBStrUtils.Unit.StringEquals(n.NodeName,"param"))
					continue;
				nm = ( n as TElXMLDOMElement)["name"];
				if (!SBStrUtils.Unit.StringEquals(nm,Name, true))
					continue;
				paramElem = n as TElXMLDOMElement;
				break;
			}
			if (paramElem == null)
			{
				paramElem = FDoc.CreateElement("param");
				attr = FDoc.CreateAttribute("name");
				attr.Quote = '"';
				attr.Value = Name;
				paramElem.Attributes.Add(attr);
				appletElem.AppendChild(paramElem);
			}
			if (paramElem.HasAttribute("value"))
				paramElem["value"] = Value;
			else
			{
				attr = FDoc.CreateAttribute("value");
				attr.Quote = '"';
				attr.Value = Value;
				paramElem.Attributes.Add(attr);
			}
		} // SetAppletDescParameter


		/// <summary>
		/// Gets the root jnlp element of this file.
		/// </summary>
		public TElXMLDOMElement JnlpElement
		{
			// Reading this property throws EElJNLPError when no jnlp node exists.
			get
			{
				return GetJnlpElement();
			}
		} // JnlpElement

		/// <summary>
		/// Contains a base URI of this application
		/// </summary>
		public string JnlpCodebase
		{
			get
			{
				return GetJnlpCodebase();
			}
			set
			{
				SetJnlpCodebase(value);
			}
		} // JnlpCodebase

		/// <summary>
		/// Contains a URI from which this application has been launched
		/// </summary>
		public string JnlpHref
		{
			get
			{
				return GetJnlpHref();
			}
			set
			{
				SetJnlpHref(value);
			}
		} // JnlpHref


	} // class TElJNLPFile
}

#pragma warning restore CS1591
