namespace SBXMLCore
{
	/// <summary>
	/// Node-type codes under the names the callers use; the values are the DOM node types, as
	/// in __Global (ntElement = 1 ... ntNotation = 12) and as TElXMLDOMNode.NodeType returns them.
	/// </summary>
	public static class TElXMLNodeType
	{
		public const int ntElement = __Global.ntElement;
		public const int ntAttribute = __Global.ntAttribute;
		public const int ntText = __Global.ntText;
		public const int ntCData = __Global.ntCDataSection;
		public const int ntEntityReference = __Global.ntEntityReference;
		public const int ntEntity = __Global.ntEntity;
		public const int ntProcessingInstruction = __Global.ntProcessingInstruction;
		public const int ntComment = __Global.ntComment;
		public const int ntDocument = __Global.ntDocument;
		public const int ntDocumentType = __Global.ntDocumentType;
		public const int ntDocumentFragment = __Global.ntDocumentFragment;
		public const int ntNotation = __Global.ntNotation;
	}

	public static class TBAXMLNodeType
	{
		public const int ntElement = __Global.ntElement;
	}

	public static class XMLNodeType
	{
		public const int ntElement = __Global.ntElement;
		public const int ntProcessingInstruction = __Global.ntProcessingInstruction;
		public const int ntComment = __Global.ntComment;
	}

	public static class TXMLNodeType
	{
		public const int Element = __Global.ntElement;
		public const int ntElement = __Global.ntElement;
		public const int xeElement = __Global.ntElement;
		public const int xeAttribute = __Global.ntAttribute;
		public const int xeEntityReference = __Global.ntEntityReference;
	}

	public static class TXmlNodeType
	{
		public const int Element = __Global.ntElement;
		public const int xntElement = __Global.ntElement;
	}

	public static class TSBXMLNodeType
	{
		public const int ElementNode = __Global.ntElement;
	}

	/// <summary>
	/// Delay-load bits, as __Global.dlmCDATA, dlmComment and dlmText: a node kind whose bit is
	/// clear in the load mask is skipped at parse time and read from the stream when asked for.
	/// </summary>
	public static class TDelayedLoadModes
	{
		public const short dlmCDATADelayedLoad = __Global.dlmCDATA;
		public const short dlmCommentDelayedLoad = __Global.dlmComment;
		public const short dlmTextDelayedLoad = __Global.dlmText;
	}

	/// <summary>
	/// Load masks for LoadFromStream's DataToLoad; xlEncoding loads every kind of data.
	/// </summary>
	public static class TSBXMLNodeLoad
	{
		public const short xlEncoding = __Global.LoadAllData;
	}

	/// <summary>
	/// Parse mask for the text of an attribute value: its text is always kept.
	/// </summary>
	public static class TXMLParsingMode
	{
		public const short xpAttrValue = __Global.LoadAllData;
	}

	/// <summary>
	/// Saving methods, numbered as SBXMLDefs xcm* (general = 0). smCanonical and smC14N are the two
	/// methods that keep the document's own form of an attribute (its parsed quote char, and &amp;apos;
	/// for that quote inside the value, as TElXMLDOMText writes it): the plain save (0) and minimal
	/// canonicalisation (5). The C14N methods (1-4, 6, 7) always quote with '"'.
	/// </summary>
	public static class TXMLSavingMode
	{
		public const short smGeneral = SBXMLDefs.__Global.xcmNone;
		public const short smCanonical = SBXMLDefs.__Global.xcmNone;
		public const short smC14N = SBXMLDefs.__Global.xcmMinCanon;
	}
}

namespace SBXMLDefs
{
	public static class TXMLNodeType
	{
		public const int ntElementNode = SBXMLCore.__Global.ntElement;
		public const int xeElement = SBXMLCore.__Global.ntElement;
		public const int IntXMLElementNode = SBXMLCore.__Global.ntElement;
		public const int ntAttribute = SBXMLCore.__Global.ntAttribute;
		public const int xeAttribute = SBXMLCore.__Global.ntAttribute;
		public const int xeEntityReference = SBXMLCore.__Global.ntEntityReference;
	}
}

namespace SBXMLDOMCore
{
	public static class TElXMLDOMNodeType
	{
		public const int xedElement = SBXMLCore.__Global.ntElement;
	}
}

namespace SBOfficeXMLCore
{
	public static class TXMLDOMNodeType
	{
		public const int ELEMENT_NODE = SBXMLCore.__Global.ntElement;
	}
}

namespace SBOffice
{
	public static class TSBDOMNodeType
	{
		public const int ntELEMENT = SBXMLCore.__Global.ntElement;
	}
}

namespace SBXMLPath
{
	/// <summary>
	/// XPath expression-node kinds, numbered as TElXPathNode's tn constants (7 is a step,
	/// 16 a parenthesised expression).
	/// </summary>
	public static class TXPATH_NODE_TYPE
	{
		public const short xnt_UnionExpr = 2;
		public const short xnt_PathExpr = 3;
		public const short xnt_AbsoluteLocationPath = 5;
		public const short xnt_RelativeLocationPath = 6;
		public const short xnt_ParenthesisExpr = 16;
		public const short xnt_Number = 19;
	}
}

namespace SBXMLPath
{
	/// <summary>
	/// Delay-load mask of XPath's compound text nodes: their text and CDATA parts are always
	/// (re)loaded.
	/// </summary>
	public static class TSBDelayLoadMode
	{
		public const short dlData = SBXMLCore.__Global.LoadAllData;
	}
}

namespace SBXMLParser
{
	/// <summary>
	/// Load mask for a strict, complete parse: all data kept.
	/// </summary>
	public static class TSBXMLParserMode
	{
		public const short pmStrict = SBXMLCore.__Global.LoadAllData;
	}
}

namespace SBXMLCharsets
{
	using System.IO;

	public partial class TElXML8BitCodec
	{
		public TElXML8BitCodec() : this((Stream)null)
		{
		}

		/// <summary>
		/// A codec for the named charset (e.g. "utf-7", "windows-1252"), with no stream yet.
		/// </summary>
		public TElXML8BitCodec(string aEncoding) : base((Stream)null)
		{
			SetCharsetName(aEncoding);
		}
	}
}

namespace SBXMLSec
{
	/// <summary>
	/// Text kinds passed to the formatter for element text: ilIndentBefore is base64 data, which
	/// the formatter puts on its own indented line (SBXMLDefs ttBase64).
	/// </summary>
	public static class TextItemLayout
	{
		public const short ilIndentBefore = SBXMLDefs.__Global.ttBase64;
	}
}

namespace SBXMLCore
{
	public partial class __Global
	{
		/// <summary>
		/// Text kinds passed with element text to the formatter's OnFormatText: plain text (the
		/// SBXMLDefs ttNormal kind) and text meant as character data.
		/// </summary>
		public const short tntNone = SBXMLDefs.__Global.ttNormal;
		public const short fetText = SBXMLDefs.__Global.ttNormal;
		public const short fetCData = 2;
	}
}

namespace SBXMLTree
{
	/// <summary>
	/// DOM node-type codes under the tree unit's name.
	/// </summary>
	public class __Global
	{
		public const int ntElement = SBXMLCore.__Global.ntElement;
		public const int ntAttribute = SBXMLCore.__Global.ntAttribute;
	}
}

namespace SBXMLAdES
{
	/// <summary>
	/// Encoding codes of encapsulated PKI data (TElXMLEncapsulatedPKIData.Encoding): DER, CER,
	/// BER, PER, XER. etMIME names the base64 text of DER data the revocation values write,
	/// saved with the DER Encoding URI.
	/// </summary>
	public static class TBAXMLEncodingType
	{
		public const short etDER = 1;
		public const short etCER = 2;
		public const short etBER = 3;
		public const short etPER = 4;
		public const short etXER = 5;
		public const short etMIME = etDER;
	}
}

namespace SBXMLDefs
{
	/// <summary>
	/// Signature types as TElXMLSigner.SignatureType holds them (bit values: 1 detached,
	/// 2 enveloping, 4 enveloped). A counter signature is a kind of its own (8); the signer
	/// treats it as detached, its references point into the countersigned signature.
	/// </summary>
	public static class TElXMLSignatureType
	{
		public const short stDetached = 1;   // SBXMLSec.__Global.xstDetached
		public const short stEnveloping = 2; // SBXMLSec.__Global.xstEnveloping
		public const short stEnveloped = 4;  // SBXMLSec.__Global.xstEnveloped
		public const short stCounterSignature = 8;
	}
}
