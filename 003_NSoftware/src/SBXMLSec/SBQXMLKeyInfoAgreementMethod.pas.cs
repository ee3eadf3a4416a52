/*
 * Models an xenc AgreementMethod: an algorithm URI, an optional base64 KA-Nonce, an optional
 * ds:DigestMethod and two nested key infos for originator and recipient. The property getters
 * create the key infos lazily and give each one the current crypto provider manager plus the xenc
 * element name, namespace and prefix. LoadFromXML fills the key infos through those getters, and
 * SaveToXML writes only those that exist and are not empty. Destroy frees whichever key infos are
 * held at that time.
 */
using System;
namespace SBXMLSec
{
	using SBCryptoProv;
	
	using SBXMLUtils;
	using SBXMLDefs;
	using SBXMLCore;
	using SBUtils;
	using SBXMLEnc;
	using static SBUtils.__Global;
	
	public class TElXMLKeyInfoAgreementMethod : TElXMLKeyInfoItem
	{
		protected internal string FAlgorithm;
		protected internal string FDigestMethod;
		protected internal byte[] FKANonce;
		protected internal TElXMLKeyInfo FOriginatorKeyInfo;
		protected internal TElXMLKeyInfo FRecipientKeyInfo;
		protected internal TElCustomCryptoProviderManager FCryptoProviderManager;
		
		/// <summary>
		/// The key info is created on first access with the manager held at that moment. Setting
		/// CryptoProviderManager later does not reach a key info that already exists.
		/// </summary>
		protected internal TElXMLKeyInfo GetRecipientKeyInfo()
		{
			if (FRecipientKeyInfo == null)
			{
				FRecipientKeyInfo = new TElXMLKeyInfo();
				FRecipientKeyInfo.FCryptoProviderManager = FCryptoProviderManager;
				FRecipientKeyInfo.FName = "RecipientKeyInfo";
				FRecipientKeyInfo.FNamespaceURI = "http://www.w3.org/2001/04/xmlenc#";
				FRecipientKeyInfo.FPrefix = "xenc";
			}
			
			return FRecipientKeyInfo;
		}
		
		protected internal TElXMLKeyInfo GetOriginatorKeyInfo()
		{
			if (FOriginatorKeyInfo == null)
			{
				FOriginatorKeyInfo = new TElXMLKeyInfo();
				FOriginatorKeyInfo.CryptoProviderManager = FCryptoProviderManager;
				FOriginatorKeyInfo.FName = "OriginatorKeyInfo";
				FOriginatorKeyInfo.FNamespaceURI = "http://www.w3.org/2001/04/xmlenc#";
				FOriginatorKeyInfo.FPrefix = "xenc";
			}
			
			return FOriginatorKeyInfo;
		}
		
		protected internal void SetKANonce(byte[] Value)
		{
			// Stores the result of CloneArray rather than the caller's array reference.
			FKANonce = CloneArray(Value);
		}

		
		public override void LoadFromXML(TElXMLDOMNode Element)
		{
			TElXMLDOMElement Node;
			
			// The scalar fields are reset before validation, so a rejected element leaves them
			// empty. The key infos are not reset and keep their earlier content unless the new
			// element supplies replacements.
			SetLength(ref FKANonce, 0);
			FAlgorithm = SBXMLDefs.__Global.EmptyXMLString;
			FDigestMethod = SBXMLDefs.__Global.EmptyXMLString;
			
			if (Element == null)
				throw new EElXMLEncryptedDataStructureError(725003, "No XML element available.");
			// Rejects non-elements and wrong local names. The namespace test passes if either the
			// xenc namespace URI or the xenc prefix matches.
			if ((!(Element is TElXMLDOMElement) || (Element.LocalName != "AgreementMethod")) || 
				((Element.NamespaceURI != "http://www.w3.org/2001/04/xmlenc#") && (Element.Prefix != "xenc")))
				throw new EElXMLEncryptedDataStructureError(725009, "Invalid XML element: expected {0}:{1} element", "xenc", "AgreementMethod");
			
			FAlgorithm = (Element as TElXMLDOMElement)["Algorithm"];

			Node = __Global.FindChildElementEnc(Element as TElXMLDOMElement, "KA-Nonce");
			if (Node != null)
				FKANonce = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement(Node));
			
			Node = __Global.FindChildElementSig(Element as TElXMLDOMElement, "DigestMethod");
			if (Node != null)
				FDigestMethod = Node["Algorithm"];
			
			Node = __Global.FindChildElementEnc(Element as TElXMLDOMElement, "OriginatorKeyInfo");
			// Going through the property rather than the field creates the key info on demand
			// before loading into it.
			if (Node != null)
				OriginatorKeyInfo.LoadFromXML(Node);
			
			Node = __Global.FindChildElementEnc(Element as TElXMLDOMElement, "RecipientKeyInfo");
			if (Node != null)
				RecipientKeyInfo.LoadFromXML(Node);
		}
		
		public override TElXMLDOMNode SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter = null)
		{
			if (Document == null)
				throw new EElXMLError(725002, "No XML document available.");
			
			TElXMLDOMElement Node;
			string TempB64;
			
			TElXMLDOMNode Result = Document.CreateElementNS("http://www.w3.org/2001/04/xmlenc#", "AgreementMethod");
			// Algorithm, KA-Nonce and DigestMethod are each written only when non-empty, in that
			// order and before the key infos.
			if ((FAlgorithm == null ? 0 : FAlgorithm.Length) > 0)
				(Result as TElXMLDOMElement)["Algorithm"] = FAlgorithm;

			if ((FKANonce == null ? 0 : FKANonce.Length) > 0)
			{
				Node = Document.CreateElementNS("http://www.w3.org/2001/04/xmlenc#", "KA-Nonce");
				TempB64 = SBXMLUtils.__Global.ConvertToBase64String(FKANonce);

				TElXMLCustomFormatter.AppendElementWithText(Formatter, Result as TElXMLDOMElement, Node, TempB64, 1);
			}

			if ((FDigestMethod == null ? 0 : FDigestMethod.Length) > 0)
			{
				Node = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "DigestMethod");
				Node["Algorithm"] = FDigestMethod;

				TElXMLCustomFormatter.AppendElement(Formatter, Result as TElXMLDOMElement, Node);
			}
			
			// The formatter is pushed on the new element while the key infos are appended and
			// popped afterwards. If any step throws, the partly built element is freed and the
			// exception is rethrown, so the caller never receives it.
			try
			{
				TElXMLCustomFormatter.Push(Formatter, Result as TElXMLDOMElement);
				// A key info that was only created by its getter and never filled is still empty,
				// so it is skipped here.
				if ((FOriginatorKeyInfo != null) && (!FOriginatorKeyInfo.IsEmpty()))
				{
					Node = FOriginatorKeyInfo.SaveToXML(Document, Formatter);
					TElXMLCustomFormatter.AppendElement(Formatter, Result as TElXMLDOMElement, Node);
				}
				
				if ((FRecipientKeyInfo != null) && (!FRecipientKeyInfo.IsEmpty()))
				{
					Node = FRecipientKeyInfo.SaveToXML(Document);
					TElXMLCustomFormatter.AppendElement(Formatter, Result as TElXMLDOMElement, Node);
				}
				
				TElXMLCustomFormatter.Pop(Formatter);
			}
			catch (Exception)
			{
				object TempObject = Result;
				FreeAndNil(ref TempObject);
				Result = (TElXMLDOMNode) TempObject;
				throw;
			}
			
			return Result;
		}
		
		public TElXMLKeyInfoAgreementMethod() : base()
		{
			FAlgorithm = SBXMLDefs.__Global.EmptyXMLString;
			FDigestMethod = SBXMLDefs.__Global.EmptyXMLString;
			SetLength(ref FKANonce, 0);
			FOriginatorKeyInfo = null;
			FRecipientKeyInfo = null;
			FCryptoProviderManager = null;
		}
		
		public override void Destroy()
		{
			object TempObject = FOriginatorKeyInfo;
			FreeAndNil(ref TempObject);
			FOriginatorKeyInfo = (TElXMLKeyInfo) TempObject;

			TempObject = FRecipientKeyInfo;
			FreeAndNil(ref TempObject);
			FRecipientKeyInfo = (TElXMLKeyInfo) TempObject;

			ReleaseArray(ref FKANonce);
			ReleaseString(ref FAlgorithm);
			ReleaseString(ref FDigestMethod);
			base.Destroy();
		}
		
		public string Algorithm
		{
			get { return FAlgorithm; }
			set { FAlgorithm = value; }
		}
		
		public string DigestMethod
		{
			get { return FDigestMethod; }
			set { FDigestMethod = value; }
		}
		
		public byte[] KANonce
		{
			get { return FKANonce; }
			set { SetKANonce(value); }
		}
		
		public TElCustomCryptoProviderManager CryptoProviderManager
		{
			get { return FCryptoProviderManager; }
			set { FCryptoProviderManager = value; }
		}
		
		public TElXMLKeyInfo OriginatorKeyInfo
		{
			get { return GetOriginatorKeyInfo(); }
			set { FOriginatorKeyInfo = value; }
		}
		
		public TElXMLKeyInfo RecipientKeyInfo
		{
			get { return GetRecipientKeyInfo(); }
			set { FRecipientKeyInfo = value; }
		}
	}
}
