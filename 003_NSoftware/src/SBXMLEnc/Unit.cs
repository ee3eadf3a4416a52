/*
 * Models the CipherData and CipherReference parts of XML Encryption, and provides a base for
 * decryption transforms that leave excepted EncryptedData elements alone, along with this
 * namespace's error codes and message strings. Each element class follows one pattern: LoadFromXML
 * clears the object, checks the element's local name and its namespace or prefix, then reads its
 * children. SaveToXML builds a fresh element in the given document and appends children through
 * the formatter. CipherData holds inline cipher bytes or a lazily created CipherReference, which
 * holds a URI and a lazily created transform chain. The transform base owns a list of Except
 * entries that it reads, writes and uses to filter EncryptedData nodes.
 */
using System;
using System.Runtime.CompilerServices;
using SBUtils;
using SBLists;
using SBBaseClasses;
using SBXMLCore;
using SBXMLDefs;
using SBXMLSec;
using SBXMLTransform;
using SBXMLUtils;

namespace SBXMLEnc
{
	public class __Global
	{
		// key encryption kinds, as SBXMLSec names them
		public const short xetKeyTransport = SBXMLSec.__Global.xetKeyTransport;
		public const short xetKeyWrap = SBXMLSec.__Global.xetKeyWrap;
		public const short xedtElement = SBXMLSec.__Global.xedtElement;
		public const short xemAES = SBXMLSec.__Global.xemAES;
		public const short xktRSAOAEP = SBXMLSec.__Global.xktRSAOAEP;

		/// <summary>
		/// Error codes for this namespace; success is zero and the failures sit in the 0x85xx
		/// range, with 0x85FF as the catch-all.
		/// </summary>
		public const int SB_XML_ENC_ERROR_OK = 0x00000000;

		public const int SB_XML_ENC_ERROR_NO_ENCRYPTEDDATA = 0x8501;

		public const int SB_XML_ENC_ERROR_BAD_DECRYPTED_DATA = 0x8502;

		public const int SB_XML_ENC_ERROR_UNSUPPORTED_HASH_ALGORITHM = 0x8505;

		public const int SB_XML_ENC_ERROR_BAD_KEYSIZE = 0x8506;

		public const int SB_XML_ENC_ERROR_BAD_KEY_LENGTH = 0x8507;

		public const int SB_XML_ENC_ERROR_NO_DOCUMENT = 0x8508;

		public const int SB_XML_ENC_ERROR_INVALID_KEY = 0x8530;

		public const int SB_XML_ENC_ERROR_NO_KEY_DATA = 0x8532;

		public const int SB_XML_ENC_ERROR_INVALID_KEY_DATA = 0x8533;

		public const int SB_XML_ENC_ERROR_INVALID_KEK = 0x8550;

		public const int SB_XML_ENC_ERROR_KEK_NO_KEY_DATA = 0x8552;

		public const int SB_XML_ENC_ERROR_KEK_INVALID_KEY_DATA = 0x8553;

		public const int SB_XML_ENC_ERROR_UNKNOWN = 0x85FF;

		internal static readonly byte[] KeyWrap_TripleDES_IV =  {0x4A, 0xDD, 0xA2, 0x2C, 0x79, 0xE8, 0x21, 0x05};

		internal static readonly byte[] KeyWrap_AES_IV =  {0xA6, 0xA6, 0xA6, 0xA6, 0xA6, 0xA6, 0xA6, 0xA6};

		/// <summary>
		/// The literal "0x" is followed by the code in lowercase hex, so error code 0x8502 is
		/// formatted as "0x8502".
		/// </summary>
		internal const string SFXMLDecryptTransformFailed = "Decryption transform failed. Error code: 0x{0:x}";

		internal const string SFXMLBinDecryptTransformFailed = "Binary decryption transform failed. Error code: 0x{0:x}";

		internal const string SXMLBadAESKeyLength = "The length of AES key is either 128, 192 or 256 bits.";

		internal const string SXMLBadCamelliaKeyLength = "The length of Camellia key is either 128, 192 or 256 bits.";

		internal const string SXMLBadEncryptedData = "The encrypted data is corrupted or Key is incorrect.";

		internal const string SXMLBadEncryptedWrappedKey = "The encrypted data in Key Wrap is corrupted or Key Encryption Key (KEK) is incorrect.";

		internal const string SXMLBadAESWrappedKeyLength = "The length of the data in Key Wrap must be 8, 16, 24 and etc. bytes.";

		internal const string SXMLBadAESEncryptedWrappedKeyLength = "The length of the encrypted data in Key Wrap must be 16, 24, 32 and etc. bytes.";

		internal const string SXMLIncorrectKeyWrapMethod = "The Key Wrap method is incorrect for the current Key Encryption Key (KEK).";

		internal const string SXMLBadTripleDESWrappedKeyLength = "The length of the data in Wrapped Key is either 16, 24 or 32 bytes.";

		internal const string SXMLBadTripleDESEncryptedWrappedKeyLength = "The length of the data in Encrypted Wrapped Key is either 32, 40 or 48 bytes.";

		internal const string SXMLBadEncryptionMethod = "The encryption method is incorrect.";

		internal const string SXMLBadKeyWrapMethod = "The Key Wrap method is incorrect.";

		internal const string SXMLNotSupportedAlgorithm = "Unsupported algorithm";

		internal const string SXMLNotSupportedKEKAlgorithm = "Unsupported Key Encryption Key (KEK) algorithm";

		internal const string SXMLNotSupportedHashAlgorithm = "Unsupported hash algorithm";

		internal const string SXMLNoCipherValue = "CipherValue is missing";

		internal const string SXMLEncryptedDataNotLoaded = "EncryptedData not loaded";

		internal const string SXMLNoKeyDataAvailable = "No key data available.";

		internal const string SXMLInvalidKeyData = "Invalid key data.";

		internal const string SXMLNoKEKDataAvailable = "No Key Encryption Key (KEK) data available.";

		internal const string SXMLInvalidKEKData = "Invalid Key Encryption Key (KEK) data.";

		internal const string SXMLCannotEncryptAttribute = "Cann't encrypt attribute.";

		internal const string SXMLNodeEncBadExternalMode = "xedtExternal mode not allowed for Node encryption";

		internal const string SXMLNodeListEncBadElementMode = "xedtElement mode not allowed for Node list encryption";

		internal const string SXMLNodeListEncBadExternalMode = "xedtExternal mode not allowed for Node list encryption";

		internal const string SXMLBinaryEncBadElementMode = "xedtElement mode not allowed for Binary encryption";

		internal const string SXMLBinaryEncBadContentMode = "xedtContent mode not allowed for Binary encryption";

		internal const string SXMLInvalidDecryptionTransformResult = "Decryption transform returned binary data";
		public static void Initialize()
		{
		}

		internal static void InternalInitialize()
		{
		}

		internal static void InternalFinalize()
		{
		}
	}


	/// <summary>
	/// Inherits every constant from __Global, so callers can reach them as Unit members as well.
	/// </summary>
	public class Unit : __Global
	{
	}

	/// <summary>
	/// Holds the content of an xenc:CipherData element, which is inline cipher bytes, a
	/// CipherReference, or both when loaded from XML.
	/// </summary>
	public class TElXMLCipherData : TElXMLCustomElement
	{
		/// <summary>
		/// Node type value that this code passes to the formatter when appending the CipherValue
		/// child element.
		/// </summary>
		private const int xetChildNode = 1;

		protected internal byte[] FCipherValue;
		protected internal TElXMLCipherReference FCipherReference;

		/// <summary>
		/// Creates the reference on first use, so the CipherReference getter never returns null,
		/// even after the setter was given null.
		/// </summary>
		protected internal TElXMLCipherReference GetCipherReference()
		{
			if (FCipherReference == null)
			{
				FCipherReference = new TElXMLCipherReference();
			}

			return FCipherReference;
		}
		public TElXMLCipherData()
		{
			SBUtils.Unit.SetLength(ref FCipherValue, 0);
			FCipherReference = null;
		}

		/// <summary>
		/// Frees the owned reference before the base teardown, so a reference handed to the
		/// CipherReference setter is freed along with this object.
		/// </summary>
		public override void Destroy()
		{
			object Ref = FCipherReference;
			SBUtils.Unit.FreeAndNil(ref Ref);
			FCipherReference = null;
			SBUtils.Unit.ReleaseArray(ref FCipherValue);
			base.Destroy();
		}

		/// <summary>
		/// Also frees the reference object, so a reference obtained earlier must not be used after
		/// Clear.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			SBUtils.Unit.SetLength(ref FCipherValue, 0);
			object Ref = FCipherReference;
			SBUtils.Unit.FreeAndNil(ref Ref);
			FCipherReference = null;
		}

		/// <summary>
		/// True only when there are no cipher bytes and the reference is absent or itself empty;
		/// the reference's own CipherValue does not count.
		/// </summary>
		public bool IsEmpty()
		{
			return ((FCipherValue == null || FCipherValue.Length == 0) && ((FCipherReference == null) || FCipherReference.IsEmpty()));
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			// Clears first so that bytes or a reference from an earlier load do not survive when
			// the new element lacks them.
			this.Clear();
			if (Element == null)
			{
				throw new EElXMLEncryptedDataStructureError(725003, "No XML element available.");
			}

			// Accepts the element when its local name is CipherData and either its namespace URI
			// is xmlenc or its prefix is "xenc"; a wrong local name is always rejected.
			if (((Element.LocalName != "CipherData") || ((Element.NamespaceURI != "http://www.w3.org/2001/04/xmlenc#") && (Element.Prefix != "xenc"))))
			{
				throw new EElXMLEncryptedDataStructureError(725009, "Invalid XML element.");
			}

			FXMLElement = Element;
			TElXMLDOMElement CVElement = SBXMLSec.Unit.FindChildElementEnc(Element, "CipherValue");
			if (CVElement != null)
			{
				// Takes the strict text of the CipherValue child and Base64-decodes it into the
				// cipher bytes.
				FCipherValue = SBXMLUtils.Unit.ConvertFromBase64String(SBXMLUtils.Unit.GetStrictTextFromXMLElement(CVElement));
			}

			TElXMLDOMElement CRElement = SBXMLSec.Unit.FindChildElementEnc(Element, "CipherReference");
			if (CRElement != null)
			{
				// Reading the CipherReference property creates the reference lazily, so both
				// children are loaded if both are present.
				this.CipherReference.LoadFromXML(CRElement);
			}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result;
			string CVContent = null;
			if (Document == null)
			{
				throw new EElXMLEncryptionError(725002, "No XML document available.");
			}

			Result = Document.CreateElementNS("http://www.w3.org/2001/04/xmlenc#", "CipherData");
			FXMLElement = Result;

			try
			{				
				// Inline bytes take priority: when CipherValue is non-empty, the reference is not
				// written even if it is set.
				if ((FCipherValue != null)  && (FCipherValue.Length > 0))
				{
					TElXMLDOMElement CVElement = Document.CreateElementNS("http://www.w3.org/2001/04/xmlenc#", "CipherValue");
					CVContent = SBXMLUtils.Unit.ConvertToBase64String(FCipherValue);
					TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, CVElement, CVContent, xetChildNode);
				}
				else if ((FCipherReference != null) && (!FCipherReference.IsEmpty()))
				{
					TElXMLCustomFormatter.AppendElement(Formatter, Result, FCipherReference, Document);
				}
				else
				{
					// With neither bytes nor a non-empty reference, the half-built element is
					// freed and error 726041 is thrown, so no empty CipherData is emitted.
					object Ref = Result;
					SBUtils.Unit.FreeAndNil(ref Ref);
					Result = null;
					throw new EElXMLEncryptionError(726041, __Global.SXMLNoCipherValue);
				}
			}
			finally
			{
				// Runs on both paths and releases the Base64 text once it has been appended.
				SBUtils.Unit.ReleaseString(ref CVContent);
			}
			
			return Result;
		}

		public byte[] CipherValue
		{
			get { return FCipherValue; }
			// Stores the array as given; compare the CipherReference setter, which passes the
			// value through CloneArray.
			set { FCipherValue = value; }
		}
		
		public TElXMLCipherReference CipherReference
		{
			get { return this.GetCipherReference(); }
			set { FCipherReference = value; }
		}
	}

	/// <summary>
	/// Holds an xenc:CipherReference: the URI of the cipher data and an optional chain of
	/// transforms to apply to what it points at.
	/// </summary>
	public class TElXMLCipherReference : TElXMLCustomElement
	{
		protected internal byte[] FCipherValue;
		protected internal TElXMLTransformChain FTransformChain;
		protected internal string FURI;

		/// <summary>
		/// Lazily creates the chain with the xmlenc namespace, so the TransformChain getter never
		/// returns null.
		/// </summary>
		protected internal TElXMLTransformChain GetTransformChain()
		{
			if (FTransformChain == null)
			{
				FTransformChain = new TElXMLTransformChain("http://www.w3.org/2001/04/xmlenc#");
			}

			return FTransformChain;
		}
		protected internal void SetCipherValue(byte[] Value)
		{
			// The CipherValue setter routes through CloneArray here, unlike CipherData, which
			// keeps the caller's array.
			FCipherValue = SBUtils.Unit.CloneArray(Value);
		}


		public TElXMLCipherReference()
		{
			FURI = SBXMLDefs.Unit.EmptyXMLString;
			SBUtils.Unit.SetLength(ref FCipherValue, 0);
			FTransformChain = null;
		}

		public override void Destroy()
		{
			object Ref = FTransformChain;
			SBUtils.Unit.FreeAndNil(ref Ref);
			FTransformChain = null;
			SBUtils.Unit.ReleaseArray(ref FCipherValue);
			SBUtils.Unit.ReleaseString(ref FURI);
			base.Destroy();
		}

		public override void Clear()
		{
			base.Clear();
			FURI = SBXMLDefs.Unit.EmptyXMLString;
			SBUtils.Unit.SetLength(ref FCipherValue, 0);
			object Ref = FTransformChain;
			SBUtils.Unit.FreeAndNil(ref Ref);
			FTransformChain = null;
		}

		public bool IsEmpty()
		{
			// Empty means no URI and no non-empty transform chain; CipherValue is not checked.
			return ((FURI == null || FURI.Length == 0) && ((FTransformChain == null) || FTransformChain.IsEmpty()));
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			TElXMLDOMElement transforms ;
			Clear();
			if (Element == null)
			{
				throw new EElXMLEncryptedDataStructureError(725003, "No XML element available.");
			}

			if (((Element.LocalName != "CipherReference") || ((Element.NamespaceURI != "http://www.w3.org/2001/04/xmlenc#") && (Element.Prefix != "xenc"))))
			{
				throw new EElXMLEncryptedDataStructureError(725009, "Invalid XML element.");
			}

			FXMLElement = Element;
			// The URI comes straight from the attribute, with no check of its form.
			FURI = Element["URI"];
			// Only a Transforms child is read; other children are ignored.
			transforms = SBXMLSec.Unit.FindChildElementEnc(Element, "Transforms");
			if (transforms != null)
			{
				this.TransformChain.LoadFromXML(transforms);
			}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result;

			if (Document == null)
			{
				throw new EElXMLEncryptionError(725002, "No XML document available.");
			}

			Result = Document.CreateElementNS("http://www.w3.org/2001/04/xmlenc#", "CipherReference");
			FXMLElement = Result;
			// The URI attribute is written only when non-empty, so an empty URI round-trips as a
			// missing attribute.
			if (FURI != null && FURI.Length > 0)
			{
				Result["URI"] = FURI;
			}

			try
			{						
				if ((FTransformChain != null) && (!FTransformChain.IsEmpty()))
				{
					TElXMLCustomFormatter.AppendElement(Formatter, Result, FTransformChain, Document);
				}
			}
			catch (Exception)
			{
				// If appending the transforms throws, the new element is freed before the
				// exception is rethrown, so the caller never receives a partly built element.
				object Ref = Result;
				SBUtils.Unit.FreeAndNil(ref Ref);
				Result = null;
				throw ;
			}

			return Result;
		}

		public byte[] CipherValue
		{
			get { return FCipherValue; }
			set { this.SetCipherValue(value); }
		}
		public TElXMLTransformChain TransformChain
		{
			get { return this.GetTransformChain(); }
			set { FTransformChain = value; }
		}
		public string URI
		{
			get { return FURI; }
			set { FURI = value; }
		}
	}

	/// <summary>
	/// Sets the inherited name prefix, namespace and prefix so that the TElXMLProperties base works
	/// with the xmlenc namespace and "xenc" prefix.
	/// </summary>
	public class TElXMLEncryptionProperties : TElXMLProperties
	{
		public TElXMLEncryptionProperties()
		{
			FNamePrefix = "Encryption";
			FNamespaceURI = "http://www.w3.org/2001/04/xmlenc#";
			FPrefix = "xenc";

		}
	}

	/// <summary>
	/// One Except entry of a decryption transform; the URI names an EncryptedData element that
	/// decryption must leave untouched.
	/// </summary>
	public class TElXMLDecryptionExcept : TSBDisposableBase
	{
		protected string FID;
		protected string FURI;

		public TElXMLDecryptionExcept()
		{
			FID = SBXMLDefs.Unit.EmptyXMLString;
			FURI = SBXMLDefs.Unit.EmptyXMLString;
		}

		public override void Destroy()
		{
			SBUtils.Unit.ReleaseString(ref FID);
			SBUtils.Unit.ReleaseString(ref FURI);
			base.Destroy();
		}

		/// <summary>
		/// Returns a new, separate object carrying the same ID and URI, so the clone can be added
		/// to another transform that will free it on its own.
		/// </summary>
		public TElXMLDecryptionExcept Clone()
		{
			TElXMLDecryptionExcept Result = new TElXMLDecryptionExcept();
			Result.FID = FID;
			Result.FURI = FURI;
			return Result;
		}

		public string ID
		{
			get { return FID; }
			set { FID = value; }
		}
		
		public string URI
		{
			get { return FURI; }
			set { FURI = value; }
		}
	}

	public abstract class TElXMLCustomDecryptionTransform : TElXMLTransform
	{
		private const int xetChildNode = 1;
		private const int xetText = 3;
		private const int xetComment = 8;

		/// <summary>
		/// Owns its TElXMLDecryptionExcept entries: ClearDecryptionExcept and Delete call Free on
		/// them, so callers must not free an entry after adding it.
		/// </summary>
		protected internal ArrayList FExcepts;
		protected internal TElXMLKeyInfoData FKeyData;
		protected internal TSBXMLDecryptKeyDataEvent FOnKeyData;

		/// <summary>
		/// Frees every entry and then empties the list; called by Clear and Destroy.
		/// </summary>
		protected internal void ClearDecryptionExcept()
		{
			int I;

			for (I = 0; I <= FExcepts.Count - 1; I++)
			{
				(FExcepts[I] as TElXMLDecryptionExcept).Free();
				FExcepts[I] = null;
			}

			FExcepts.Clear();
		}

		protected internal int GetCount()
		{
			int Result = FExcepts.Count;
			return Result;
		}

		/// <summary>
		/// Selects every xenc:EncryptedData at or below the node's document, then drops those
		/// matching an Except. For example, with Excepts "#a" and "b", only "#a" is used, since "b"
		/// does not start with '#'. Any element whose Id, id or ID attribute equals the id
		/// extracted from "#a" is removed.
		/// </summary>
		protected internal TElXMLNodeSet GetEncryptedDataElements(TElXMLDOMNode Node)
		{
			TElXMLNamespaceMap NSMap;
			TElXMLDOMNode I;
			TElXMLDOMElement Item;
			TElXMLNodeSet Result;

			string Id = null;
			NSMap = new TElXMLNamespaceMap();
			try
			{
				NSMap.AddNamespace("xenc", "http://www.w3.org/2001/04/xmlenc#");
				// The "//" path searches from the document root, so elements outside the given
				// node's subtree are also returned.
				Result = Node.SelectNodes("//xenc:EncryptedData", NSMap);
				if (Result == null)
					return Result;
				for (int J = 0; J <= FExcepts.Count - 1; J++)
				{
					Id = (FExcepts[J] as TElXMLDecryptionExcept).URI;
					if (((Id == null) || (Id.Length == 0)) || (Id[0] != '#'))
					{
						continue;
					}

					if (SBXMLUtils.Unit.ExtractIdFromLocalURI(Id, out Id) && (Id != null && Id.Length > 0))
					{
						// Walks backwards so that deleting index J2 does not shift the entries not
						// yet visited.
						for (int J2 = Result.Count - 1; J2 >= 0; J2--)
						{
							I = Result[J2];
							if (I.NodeType == xetChildNode)
							{
								Item = I as TElXMLDOMElement;
								if (((Item["Id"] == Id) || (Item["id"] == Id)) || (Item["ID"] == Id))
								{
									Result.Delete(J2);
								}
							}
						}
					}
				}
			}
			finally
			{
				object Ref = NSMap;
				SBUtils.Unit.FreeAndNil(ref Ref);
				NSMap = null;
				SBUtils.Unit.ReleaseString(ref Id);
			}
			return Result;
		}
		public TElXMLDecryptionExcept GetExcept(int Index)
		{
			TElXMLDecryptionExcept Result;

			if ((Index >= 0) && (Index < FExcepts.Count))
			{
				Result = FExcepts[Index] as TElXMLDecryptionExcept;
			}
			else
			{
				throw new EElXMLTransformError(724995, "Index out of bounds ({0}).", Index);
			}
			
			return Result;
		}


		/// <summary>
		/// FTransformProperties gets an empty set here; the derived classes are the ones that
		/// define what the transform does.
		/// </summary>
		public TElXMLCustomDecryptionTransform()
		{
			FTransformProperties = new TElSet();
			FExcepts = new ArrayList();
		}

		public override void Destroy()
		{
			this.ClearDecryptionExcept();
			object Ref = FExcepts;
			SBUtils.Unit.FreeAndNil(ref Ref);
			FExcepts = null;
			base.Destroy();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			// Walks the direct children: each Except element adds an entry from its Id and URI
			// attributes, text and comment nodes are skipped, and any other child throws 725009.
			TElXMLDOMNode child = Element.FirstChild;
			while (child != null)
			{
				if (((child.NodeType == xetChildNode) && (child.LocalName == "Except")))
				{					
					TElXMLDOMElement ei = child as TElXMLDOMElement;
					this.Add(ei["Id"], ei["URI"]);
				}
				else
				// unknown element
				{
					if ((child.NodeType != xetText) && (child.NodeType != xetComment))
					{
						throw new EElXMLTransformError(725009, "Invalid XML element.");
					}
				}
				child = child.NextSibling;
			}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result;
			TElXMLDOMElement currExceptElement;
			TElXMLDecryptionExcept currException;

			Result = base.SaveToXML(Document, Formatter);
			for (int i = 0; i <= this.Count - 1; i++)
			{
				// Except elements are written in the decrypt# namespace, not xmlenc; Id is written
				// only when non-empty, while URI is always written.
				currExceptElement = Document.CreateElementNS("http://www.w3.org/2002/07/decrypt#", "Except");
				currException = FExcepts[i] as TElXMLDecryptionExcept;
				if (currException.ID != null && currException.ID.Length > 0)
				{
					currExceptElement["Id"] = currException.ID;
				}
				currExceptElement["URI"] = currException.URI;
				TElXMLCustomFormatter.AppendElement(Formatter, Result, currExceptElement);
			}
			return Result;
		}

		/// <summary>
		/// Returns the new index, or -1 when given null, in which case nothing is added.
		/// </summary>
		public int Add(TElXMLDecryptionExcept AExcept)
		{			
			int Result = -1;
			if (AExcept != null)
			{
				Result = FExcepts.Add(AExcept);
			}
			return Result;
		}

		/// <summary>
		/// Always creates and adds a new entry, even if an entry with the same ID or URI already
		/// exists.
		/// </summary>
		public int Add(string ExceptID, string ExceptURI)
		{
			int Result;

			TElXMLDecryptionExcept E = new TElXMLDecryptionExcept();
			E.ID = ExceptID;
			E.URI = ExceptURI;
			Result = this.Add(E);
			return Result;
		}

		public void Insert(int Index, TElXMLDecryptionExcept AExcept)
		{
			// No bounds check here; ArrayList.Insert itself throws ArgumentOutOfRangeException for
			// an index outside 0..Count.
			FExcepts.Insert(Index, AExcept);
		}

		/// <summary>
		/// Frees the entry before removing it, so a reference previously obtained through the
		/// indexer becomes invalid.
		/// </summary>
		public void Delete(int Index)
		{
			if ((Index >= 0) && (Index < FExcepts.Count))
			{
				(FExcepts[Index] as TElXMLDecryptionExcept).Free();
				FExcepts.RemoveAt(Index);
			}
			else
			{
				throw new EElXMLTransformError(724995, "Index out of bounds ({0}).", Index);
			}
		}

		public override void Clear()
		{
			base.Clear();
			this.ClearDecryptionExcept();
		}

		public int Count
		{
			get { return this.GetCount(); }
		}
		
		/// <summary>
		/// The indexer is exposed under the name Excepts and throws 724995 for an index outside
		/// 0..Count-1.
		/// </summary>
		[IndexerName("Excepts")]
		public TElXMLDecryptionExcept this[int Index]
		{
			get { return this.GetExcept(Index); }
		}
		public TElXMLKeyInfoData KeyData
		{
			get { return FKeyData; }
			set { FKeyData = value; }
		}

		/// <summary>
		/// Handlers are combined into one multicast delegate held in FOnKeyData.
		/// </summary>
		public event TSBXMLDecryptKeyDataEvent OnKeyData
		{
			add
			{
				FOnKeyData = Delegate.Combine(FOnKeyData, value) as TSBXMLDecryptKeyDataEvent;
			}
			remove
			{
				FOnKeyData = Delegate.Remove(FOnKeyData, value) as TSBXMLDecryptKeyDataEvent;
			}
		}

		public override TElXMLTransform.MetaClass GetMetaClass()
		{
			return TElXMLCustomDecryptionTransform.MetaClass.Instance;
		}

		public new class MetaClass : TElXMLTransform.MetaClass
		{
			public static readonly TElXMLCustomDecryptionTransform.MetaClass Instance = new TElXMLCustomDecryptionTransform.MetaClass();

			protected MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElXMLCustomDecryptionTransform);
			}

			public override object @new()
			{
				throw new Exception("abstract method");
			}
		}
	}


}
