using System;
using SBXMLCore;
using SBXMLSec;
using SBXMLSig;

namespace SBOfficeXMLCore
{
	/// <summary>
	/// The Office signature information (SignatureInfoV1, namespace
	/// http://schemas.microsoft.com/office/2006/digsig) kept in the "idOfficeObject" object of a
	/// document signature, with the optional SignatureInfoV2 addresses and the signature line
	/// images, which go into the "idValidSigLnImg" and "idInvalidSigLnImg" objects as base64
	/// text. Every object written is also covered by a reference of the signature.
	/// </summary>
	public class TElOfficeXMLSignatureInfoV1 : TElXMLCustomElement
	{
		private const string DigSigNamespace = "http://schemas.microsoft.com/office/2006/digsig";
		private const string OfficeObjectId = "idOfficeObject";
		private const string ValidImageId = "idValidSigLnImg";
		private const string InvalidImageId = "idInvalidSigLnImg";
		private const string ObjectRefType = "http://www.w3.org/2000/09/xmldsig#Object";

		private bool FIncluded;
		private string FSetupID;
		private string FSignatureText;
		private string FSignatureImage;
		private string FSignatureComments;
		private string FSignatureProviderId;
		private string FSignatureProviderUrl;
		private int FSignatureType;
		private string FDelegateSuggestedSigner;
		private string FDelegateSuggestedSigner2;
		private string FDelegateSuggestedSignerEmail;
		private string FValidSignatureLnImage;
		private string FInvalidSignatureLnImage;
		private short FManifestDigestMethod;
		private TElOfficeXMLSignatureInfoV2 FSignatureInfoV2;

		public TElOfficeXMLSignatureInfoV1() : base()
		{
			FSignatureInfoV2 = new TElOfficeXMLSignatureInfoV2();
			Reset();
		}

		public override void Destroy()
		{
			if (FSignatureInfoV2 != null)
			{
				FSignatureInfoV2.Free();
				FSignatureInfoV2 = null;
			}
			base.Destroy();
		}

		private void Reset()
		{
			FIncluded = true;
			FSetupID = "";
			FSignatureText = "";
			FSignatureImage = "";
			FSignatureComments = "";
			FSignatureProviderId = "{00000000-0000-0000-0000-000000000000}";
			FSignatureProviderUrl = "";
			FSignatureType = 1;
			FDelegateSuggestedSigner = "";
			FDelegateSuggestedSigner2 = "";
			FDelegateSuggestedSignerEmail = "";
			FValidSignatureLnImage = "";
			FInvalidSignatureLnImage = "";
			FManifestDigestMethod = 0;
		}

		public override void Clear()
		{
			base.Clear();
			Reset();
			FSignatureInfoV2.Clear();
		}

		public void Assign(TElOfficeXMLSignatureInfoV1 Source)
		{
			if (Source == null)
			{
				Clear();
				return;
			}
			FIncluded = Source.FIncluded;
			FSetupID = Source.FSetupID;
			FSignatureText = Source.FSignatureText;
			FSignatureImage = Source.FSignatureImage;
			FSignatureComments = Source.FSignatureComments;
			FSignatureProviderId = Source.FSignatureProviderId;
			FSignatureProviderUrl = Source.FSignatureProviderUrl;
			FSignatureType = Source.FSignatureType;
			FDelegateSuggestedSigner = Source.FDelegateSuggestedSigner;
			FDelegateSuggestedSigner2 = Source.FDelegateSuggestedSigner2;
			FDelegateSuggestedSignerEmail = Source.FDelegateSuggestedSignerEmail;
			FValidSignatureLnImage = Source.FValidSignatureLnImage;
			FInvalidSignatureLnImage = Source.FInvalidSignatureLnImage;
			FManifestDigestMethod = Source.FManifestDigestMethod;
			FSignatureInfoV2.Address1 = Source.FSignatureInfoV2.Address1;
			FSignatureInfoV2.Address2 = Source.FSignatureInfoV2.Address2;
		}

		private static string Text(TElXMLDOMElement Parent, string Name)
		{
			TElXMLDOMElement E = SBXMLUtils.__Global.FindChildElement(Parent, Name, DigSigNamespace, "");
			return E == null ? "" : SBXMLUtils.__Global.GetStrictTextFromXMLElement(E);
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			Reset();
			if (Element == null)
				throw new SBOfficeCommon.EElOfficeXMLParseError(734211, "No XML element available");
			if (Element.LocalName != "SignatureInfoV1" || Element.NamespaceURI != DigSigNamespace)
				throw new SBOfficeCommon.EElOfficeXMLParseError(734210, "Invalid XML element");
			FXMLElement = Element;
			FSetupID = Text(Element, "SetupID");
			FSignatureText = Text(Element, "SignatureText");
			FSignatureImage = Text(Element, "SignatureImage");
			FSignatureComments = Text(Element, "SignatureComments");
			FSignatureProviderId = Text(Element, "SignatureProviderId");
			FSignatureProviderUrl = Text(Element, "SignatureProviderUrl");
			int Type;
			FSignatureType = int.TryParse(Text(Element, "SignatureType"), out Type) ? Type : 1;
			FDelegateSuggestedSigner = Text(Element, "DelegateSuggestedSigner");
			FDelegateSuggestedSigner2 = Text(Element, "DelegateSuggestedSigner2");
			FDelegateSuggestedSignerEmail = Text(Element, "DelegateSuggestedSignerEmail");
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if (Document == null)
				throw new SBOfficeCommon.EElOfficeXMLError(734212, "No XML document available");
			TElXMLDOMElement Result = Document.CreateElementNS(DigSigNamespace, "SignatureInfoV1");
			FXMLElement = Result;
			Version Os = Environment.OSVersion.Version;
			Add(Document, Formatter, Result, "SetupID", FSetupID);
			Add(Document, Formatter, Result, "SignatureText", FSignatureText);
			Add(Document, Formatter, Result, "SignatureImage", FSignatureImage);
			Add(Document, Formatter, Result, "SignatureComments", FSignatureComments);
			Add(Document, Formatter, Result, "WindowsVersion", Os.Major.ToString() + "." + Os.Minor.ToString());
			Add(Document, Formatter, Result, "OfficeVersion", "");
			Add(Document, Formatter, Result, "ApplicationVersion", "");
			Add(Document, Formatter, Result, "Monitors", "0");
			Add(Document, Formatter, Result, "HorizontalResolution", "0");
			Add(Document, Formatter, Result, "VerticalResolution", "0");
			Add(Document, Formatter, Result, "ColorDepth", "0");
			Add(Document, Formatter, Result, "SignatureProviderId", FSignatureProviderId);
			Add(Document, Formatter, Result, "SignatureProviderUrl", FSignatureProviderUrl);
			Add(Document, Formatter, Result, "SignatureProviderDetails", "9");
			Add(Document, Formatter, Result, "SignatureType", FSignatureType.ToString());
			if (!string.IsNullOrEmpty(FDelegateSuggestedSigner))
				Add(Document, Formatter, Result, "DelegateSuggestedSigner", FDelegateSuggestedSigner);
			if (!string.IsNullOrEmpty(FDelegateSuggestedSigner2))
				Add(Document, Formatter, Result, "DelegateSuggestedSigner2", FDelegateSuggestedSigner2);
			if (!string.IsNullOrEmpty(FDelegateSuggestedSignerEmail))
				Add(Document, Formatter, Result, "DelegateSuggestedSignerEmail", FDelegateSuggestedSignerEmail);
			if (FManifestDigestMethod != 0)
				Add(Document, Formatter, Result, "ManifestHashAlgorithm", SBXMLSec.__Global.DigestMethodToURI(FManifestDigestMethod));
			return Result;
		}

		private static void Add(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter, TElXMLDOMElement Parent, string Name, string Value)
		{
			TElXMLDOMElement E = Document.CreateElementNS(DigSigNamespace, Name);
			TElXMLCustomFormatter.AppendElementWithText(Formatter, Parent, E, Value ?? "", 0);
		}

		private static TElXMLObject TextObject(TElXMLDOMDocument Document, string ID, string Text)
		{
			TElXMLObject Obj = new TElXMLObject();
			Obj.ID = ID;
			Obj.DataList.Add(Document.CreateTextNode(Text));
			return Obj;
		}

		/// <summary>
		/// Adds the signature information objects to Objects: "idOfficeObject" holding the
		/// SignatureInfoV1 property (and SignatureInfoV2 when it has an address) for Target, and
		/// the signature line images when set. Nothing is added when the information is not
		/// included.
		/// </summary>
		public void CreateObjects(TElXMLObjectList Objects, string Target, TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if (!FIncluded)
				return;
			TElXMLObject Obj = new TElXMLObject();
			Obj.ID = OfficeObjectId;
			TElXMLSignatureProperties Props = new TElXMLSignatureProperties();
			TElXMLProperty Prop = new TElXMLProperty();
			Prop.ID = "idOfficeV1Details";
			Prop.Target = Target;
			Prop.PropertyNode = Document.CreateElement("dummy");
			Prop.OwnPropertyNode = true;
			Prop.PropertyNode.AppendChild(SaveToXML(Document, Formatter));
			Props.Add(Prop);
			if (!string.IsNullOrEmpty(FSignatureInfoV2.Address1) || !string.IsNullOrEmpty(FSignatureInfoV2.Address2))
			{
				TElXMLProperty Prop2 = new TElXMLProperty();
				Prop2.ID = "idOfficeV2Details";
				Prop2.Target = Target;
				Prop2.PropertyNode = Document.CreateElement("dummy");
				Prop2.OwnPropertyNode = true;
				Prop2.PropertyNode.AppendChild(FSignatureInfoV2.SaveToXML(Document, Formatter));
				Props.Add(Prop2);
			}
			Obj.DataList.Add(Props);
			Objects.Add(Obj);
			if (!string.IsNullOrEmpty(FValidSignatureLnImage))
				Objects.Add(TextObject(Document, ValidImageId, FValidSignatureLnImage));
			if (!string.IsNullOrEmpty(FInvalidSignatureLnImage))
				Objects.Add(TextObject(Document, InvalidImageId, FInvalidSignatureLnImage));
		}

		private static TElXMLReference ObjectReference(string ID, short DigestMethod)
		{
			TElXMLReference Ref = new TElXMLReference();
			Ref.URI = "#" + ID;
			Ref.RefType = ObjectRefType;
			Ref.DigestMethod = DigestMethod;
			return Ref;
		}

		/// <summary>
		/// Adds the references to the objects CreateObjects writes, with DigestMethod, which is
		/// also named as the manifest hash algorithm.
		/// </summary>
		public void CreateReferences(TElXMLReferenceList Refs, short DigestMethod)
		{
			FManifestDigestMethod = DigestMethod;
			if (!FIncluded)
				return;
			Refs.Add(ObjectReference(OfficeObjectId, DigestMethod));
			if (!string.IsNullOrEmpty(FValidSignatureLnImage))
				Refs.Add(ObjectReference(ValidImageId, DigestMethod));
			if (!string.IsNullOrEmpty(FInvalidSignatureLnImage))
				Refs.Add(ObjectReference(InvalidImageId, DigestMethod));
		}

		private static bool HasReference(TElXMLReferenceList Refs, string ID)
		{
			for (int i = 0; i < Refs.Count; i++)
				if (Refs.get_ReferenceDefault(i).URI == "#" + ID)
					return true;
			return false;
		}

		/// <summary>
		/// True when every object of the loaded information is covered by one of Refs, so none
		/// of it can have been changed without breaking the signature.
		/// </summary>
		public bool CheckReferences(TElXMLReferenceList Refs)
		{
			if (!FIncluded)
				return true;
			if (!HasReference(Refs, OfficeObjectId))
				return false;
			if (!string.IsNullOrEmpty(FValidSignatureLnImage) && !HasReference(Refs, ValidImageId))
				return false;
			if (!string.IsNullOrEmpty(FInvalidSignatureLnImage) && !HasReference(Refs, InvalidImageId))
				return false;
			return true;
		}

		private static string ObjectText(TElXMLObject Obj)
		{
			System.Text.StringBuilder Sb = new System.Text.StringBuilder();
			for (int i = 0; i < Obj.DataList.Count; i++)
				if (Obj.DataList[i] is TElXMLDOMNode)
					Sb.Append((Obj.DataList[i] as TElXMLDOMNode).NodeValue);
			return Sb.ToString().Trim();
		}

		/// <summary>
		/// Reads the information back from the objects of a signature; Included tells whether
		/// "idOfficeObject" was found.
		/// </summary>
		public void LoadFromObjectList(TElXMLObjectList Objects)
		{
			Clear();
			FIncluded = false;
			for (int i = 0; i < Objects.Count; i++)
			{
				TElXMLObject Obj = Objects[i];
				if (Obj.ID == ValidImageId)
					FValidSignatureLnImage = ObjectText(Obj);
				else if (Obj.ID == InvalidImageId)
					FInvalidSignatureLnImage = ObjectText(Obj);
				else if (Obj.ID == OfficeObjectId)
				{
					for (int j = 0; j < Obj.DataList.Count; j++)
					{
						TElXMLSignatureProperties Props = Obj.DataList[j] as TElXMLSignatureProperties;
						if (Props == null)
							continue;
						for (int k = 0; k < Props.Count; k++)
						{
							TElXMLDOMElement Node = Props.get_PropertiesDefault(k).PropertyNode;
							if (Node == null)
								continue;
							TElXMLDOMElement V1 = Node.LocalName == "SignatureInfoV1" ? Node : SBXMLUtils.__Global.FindChildElement(Node, "SignatureInfoV1", DigSigNamespace, "");
							if (V1 != null)
							{
								LoadFromXML(V1);
								FIncluded = true;
							}
							TElXMLDOMElement V2 = Node.LocalName == "SignatureInfoV2" ? Node : SBXMLUtils.__Global.FindChildElement(Node, "SignatureInfoV2", DigSigNamespace, "");
							if (V2 != null)
								FSignatureInfoV2.LoadFromXML(V2);
						}
					}
				}
			}
		}

		public bool Included { get { return FIncluded; } set { FIncluded = value; } }
		public string SetupID { get { return FSetupID; } set { FSetupID = value; } }
		public string SignatureText { get { return FSignatureText; } set { FSignatureText = value; } }
		public string SignatureImage { get { return FSignatureImage; } set { FSignatureImage = value; } }
		public string SignatureComments { get { return FSignatureComments; } set { FSignatureComments = value; } }
		public string SignatureProviderId { get { return FSignatureProviderId; } set { FSignatureProviderId = value; } }
		public string SignatureProviderUrl { get { return FSignatureProviderUrl; } set { FSignatureProviderUrl = value; } }
		public int SignatureType { get { return FSignatureType; } set { FSignatureType = value; } }
		public string DelegateSuggestedSigner { get { return FDelegateSuggestedSigner; } set { FDelegateSuggestedSigner = value; } }
		public string DelegateSuggestedSigner2 { get { return FDelegateSuggestedSigner2; } set { FDelegateSuggestedSigner2 = value; } }
		public string DelegateSuggestedSignerEmail { get { return FDelegateSuggestedSignerEmail; } set { FDelegateSuggestedSignerEmail = value; } }
		public string ValidSignatureLnImage { get { return FValidSignatureLnImage; } set { FValidSignatureLnImage = value; } }
		public string InvalidSignatureLnImage { get { return FInvalidSignatureLnImage; } set { FInvalidSignatureLnImage = value; } }
		public TElOfficeXMLSignatureInfoV2 SignatureInfoV2 { get { return FSignatureInfoV2; } }
	}
}
