/*
 * Reads and writes Diffie-Hellman key data as a ds:KeyValue wrapping an xenc DHKeyValue with up to
 * six base64 children: P, Q, Generator, Public, Seed and PgenCounter. LoadFromXML empties all six
 * arrays, checks the wrapper, walks the DHKeyValue children and finally requires a non-empty
 * public value. SaveToXML writes each value whose string is non-empty after ToCryptoBinary and
 * base64 encoding. The nested MetaClass singleton lets generic code create instances through
 * either constructor without naming the type.
 */
using System;
using SBConstants;

using SBXMLUtils;   
using SBXMLEnc;
using SBUtils;
using SBXMLDefs;
using SBXMLCore;
using SBCryptoProv;
using SBStrUtils;
using static SBUtils.__Global;
namespace SBXMLSec
{
	/// <summary>
	/// This component represents Diffie-Hellman key data held in an XML &lt;DHKeyValue&gt; element.
	/// </summary>
	public class TElXMLKeyInfoDHData : TElXMLKeyInfoAsymmetricData
	{
		/// <summary>
		/// Each array holds the decoded bytes of the child element of the same name and stays at
		/// length zero when that element is absent.
		/// </summary>
		protected internal byte[] FP;
		protected internal byte[] FQ;
		protected internal byte[] FGenerator;
		protected internal byte[] FPublicKey;
		protected internal byte[] FSeed;
		protected internal byte[] FPgenCounter;
		
		public override void LoadFromXML(TElXMLDOMNode Element)
		{
			TElXMLDOMElement Node;
			TElXMLDOMNode Child;
			byte[] Tag = null;
			
			SetLength(ref FP, 0);
			SetLength(ref FQ, 0);
			SetLength(ref FGenerator, 0);
			SetLength(ref FPublicKey, 0);
			SetLength(ref FSeed, 0);
			SetLength(ref FPgenCounter, 0);
			
			if (Element == null)
				throw new EElXMLError(725003, "No XML element available.");
			// The outer element must be a KeyValue in the ds namespace or with the ds prefix; the
			// DH values sit one level down.
			if ((!(Element is TElXMLDOMElement) || (Element.LocalName != "KeyValue")) ||
				((Element.NamespaceURI != "http://www.w3.org/2000/09/xmldsig#") && (Element.Prefix != "ds")))
				throw new EElXMLError(725009, "Invalid XML element: expected {0}:{1} element", "ds", "KeyValue");
			
			// A missing DHKeyValue raises its own error code, 725010, distinct from the one for a
			// wrongly named outer element.
			Node = __Global.FindChildElementEnc(Element as TElXMLDOMElement, "DHKeyValue");
			if (Node == null)
				throw new EElXMLError(725010, "XML element '{0}' not found.", "DHKeyValue");
			
			try
			{
				Child = Node.FirstChild;
				// Every direct child is visited. Text nodes (type 3) and comments (type 8), such
				// as indentation, are skipped. Any other node that is not an xenc element,
				// including an element from another namespace, stops the load with error 725008.
				while (Child != null)
				{
					// An element (type 1) in the xenc namespace or with the xenc prefix is decoded
					// from base64 and stored by its local name. A repeated name overwrites the
					// earlier value, and an unknown name raises error 725009.
					if ((Child.NodeType == 1) && ((Child.NamespaceURI == "http://www.w3.org/2001/04/xmlenc#") || (Child.Prefix == "xenc")))
					{
						Tag = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement(Child as TElXMLDOMElement));
						
						if (Child.LocalName == "P")
							FP = Tag;
						else if (Child.LocalName == "Q")
							FQ = Tag;
						else if (Child.LocalName == "Generator")
							FGenerator = Tag;
						else if (Child.LocalName == "Public")
							FPublicKey = Tag;
						else if (Child.LocalName == "Seed")
							FSeed = Tag;
						else if (Child.LocalName == "PgenCounter")
							FPgenCounter = Tag;
						else
							throw new EElXMLError(725009, "Invalid XML element.");
					}
					else if ((Child.NodeType != 3) && (Child.NodeType != 8))
						throw new EElXMLError(725008, "Invalid XML node.");
					
					Child = Child.NextSibling;
				}
			}
			finally
			{
				ReleaseArray(ref Tag);
			}
			
			// Only the public value is required; P, Q, Generator, Seed and PgenCounter may all be
			// absent.
			if ((FPublicKey == null ? 0 : FPublicKey.Length) <= 0)
				throw new EElXMLError(725009, "Invalid XML element.");
		}
		
		public override TElXMLDOMNode SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter = null)
		{
			if (Document == null)
				throw new EElXMLError(725002, "No XML document available.");
			
			string PStr = default;
			string QStr = default;
			string GeneratorStr = default;
			string PublicKeyStr = default;
			string SeedStr = default;
			string PgenCounterStr = default;
			TElXMLDOMElement KeyValueNode;
			TElXMLDOMElement KeyElement;
			TElXMLDOMNode Result;
			try
			{
				// Each value passes through ToCryptoBinary before base64 encoding. Any value whose
				// resulting string is empty gets no element below.
				PStr = SBXMLUtils.__Global.ConvertToBase64String(__Global.ToCryptoBinary(FP));
				QStr = SBXMLUtils.__Global.ConvertToBase64String(__Global.ToCryptoBinary(FQ));
				GeneratorStr = SBXMLUtils.__Global.ConvertToBase64String(__Global.ToCryptoBinary(FGenerator));
				PublicKeyStr = SBXMLUtils.__Global.ConvertToBase64String(__Global.ToCryptoBinary(FPublicKey));
				SeedStr = SBXMLUtils.__Global.ConvertToBase64String(__Global.ToCryptoBinary(FSeed));
				PgenCounterStr = SBXMLUtils.__Global.ConvertToBase64String(__Global.ToCryptoBinary(FPgenCounter));
				Result = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "KeyValue");
				KeyValueNode = Document.CreateElementNS("http://www.w3.org/2001/04/xmlenc#", "DHKeyValue");
				
				// The formatter is pushed on the KeyValue element while the children go into
				// DHKeyValue. It is popped before DHKeyValue itself is appended to KeyValue.
				TElXMLCustomFormatter.Push(Formatter, Result as TElXMLDOMElement);
				// Children are written in the fixed order P, Q, Generator, Public, Seed,
				// PgenCounter, using the same local names LoadFromXML accepts.
				if ((PStr == null ? 0 : PStr.Length) > 0)
				{
					KeyElement = Document.CreateElementNS("http://www.w3.org/2001/04/xmlenc#", "P");
					
					TElXMLCustomFormatter.AppendElementWithText(Formatter, KeyValueNode, KeyElement, PStr, 1);
				}
				
				if ((QStr == null ? 0 : QStr.Length) > 0)
				{
					KeyElement = Document.CreateElementNS("http://www.w3.org/2001/04/xmlenc#", "Q");
					
					TElXMLCustomFormatter.AppendElementWithText(Formatter, KeyValueNode, KeyElement, QStr, 1);
				}
				
				if ((GeneratorStr == null ? 0 : GeneratorStr.Length) > 0)
				{
					KeyElement = Document.CreateElementNS("http://www.w3.org/2001/04/xmlenc#", "Generator");
					
					TElXMLCustomFormatter.AppendElementWithText(Formatter, KeyValueNode, KeyElement, GeneratorStr, 1);
				}
				
				if ((PublicKeyStr == null ? 0 : PublicKeyStr.Length) > 0)
				{
					KeyElement = Document.CreateElementNS("http://www.w3.org/2001/04/xmlenc#", "Public");
					
					TElXMLCustomFormatter.AppendElementWithText(Formatter, KeyValueNode, KeyElement, PublicKeyStr, 1);
				}
				
				if ((SeedStr == null ? 0 : SeedStr.Length) > 0)
				{
					KeyElement = Document.CreateElementNS("http://www.w3.org/2001/04/xmlenc#", "Seed");
					
					TElXMLCustomFormatter.AppendElementWithText(Formatter, KeyValueNode, KeyElement, SeedStr, 1);
				}
				
				if ((PgenCounterStr == null ? 0 : PgenCounterStr.Length) > 0)
				{
					KeyElement = Document.CreateElementNS("http://www.w3.org/2001/04/xmlenc#", "PgenCounter");
					
					TElXMLCustomFormatter.AppendElementWithText(Formatter, KeyValueNode, KeyElement, PgenCounterStr, 1);
				}
				
				TElXMLCustomFormatter.Pop(Formatter);
				TElXMLCustomFormatter.AppendElement(Formatter, Result as TElXMLDOMElement, KeyValueNode);
			}
			finally
			{
				// The base64 strings are released whether or not building the elements succeeded.
				ReleaseString(ref PStr);
				ReleaseString(ref QStr);
				ReleaseString(ref GeneratorStr);
				ReleaseString(ref PublicKeyStr);
				ReleaseString(ref SeedStr);
				ReleaseString(ref PgenCounterStr);
			}
			
			return Result;
		}
		
		public TElXMLKeyInfoDHData(bool OwnResources) : base(OwnResources)
		{
			// Both constructors start every array at length zero, the same state LoadFromXML
			// resets to before reading.
			SetLength(ref FP, 0);
			SetLength(ref FQ, 0);
			SetLength(ref FGenerator, 0);
			SetLength(ref FPublicKey, 0);
			SetLength(ref FSeed, 0);
			SetLength(ref FPgenCounter, 0);
		}
		
		public TElXMLKeyInfoDHData(bool AOwnResources, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) : base(AOwnResources, Manager, Prov)
		{
			SetLength(ref FP, 0);
			SetLength(ref FQ, 0);
			SetLength(ref FGenerator, 0);
			SetLength(ref FPublicKey, 0);
			SetLength(ref FSeed, 0);
			SetLength(ref FPgenCounter, 0);
		}
		
		public override void Destroy()
		{
			ReleaseArray(ref FP);
			ReleaseArray(ref FQ);
			ReleaseArray(ref FGenerator);
			ReleaseArray(ref FPublicKey);
			ReleaseArray(ref FSeed);
			ReleaseArray(ref FPgenCounter);
			base.Destroy();
		}
		
		/// <summary>
		/// The getters return the stored arrays themselves, so changes made through a returned
		/// array change this object. Since there are no setters, the values come only from
		/// LoadFromXML.
		/// </summary>
		public byte[] P
		{
			get { return FP; }
		}
		
		public byte[] Q
		{
			get { return FQ; }
		}
		
		public byte[] Generator
		{
			get { return FGenerator; }
		}
		
		public byte[] PublicKey
		{
			get { return FPublicKey; }
		}
		
		public byte[] Seed
		{
			get { return FSeed; }
		}
		
		public byte[] PgenCounter
		{
			get { return FPgenCounter; }
		}
		
		/// <summary>
		/// Returns the shared MetaClass singleton rather than creating a new object.
		/// </summary>
		public override TElXMLKeyInfoData.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
		public new class MetaClass : TElXMLKeyInfoAsymmetricData.MetaClass
		{
			public static readonly MetaClass Instance;
			
			protected MetaClass() : base() {}
			
			/// <summary>
			/// The static constructor builds the single Instance before the class is first used.
			/// </summary>
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			public override Type ActualType()
			{
				return typeof(TElXMLKeyInfoDHData);
			}
			
			public override object @new(bool OwnResources)
			{
				return new TElXMLKeyInfoDHData(OwnResources);
			}
			
			public override object @new(bool AOwnResources, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			{
				return new TElXMLKeyInfoDHData(AOwnResources, Manager, Prov);
			}
		}
	}
}
