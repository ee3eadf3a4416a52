/*
 * Reads and writes XML key-info elements: an RSA key value, PGP data, an XML Encryption 1.1
 * derived key and a retrieval method, plus an abstract base for algorithm parameters. Each
 * LoadFromXML first checks the element's local name and its namespace or prefix. It then reads
 * Base64 or text values from the children into fields. Each SaveToXML builds the matching
 * unattached element tree in the given document, optionally laid out by a formatter. The RSA and
 * PGP classes keep raw values in fields apart from their key objects, and Update copies those
 * values from the key objects, so call Update before SaveToXML when a key was set directly. The
 * RSA, PGP and derived-key classes each expose a singleton MetaClass that can create instances
 * through either constructor.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using SBX509;
using SBX509Ext;
using SBASN1;
using SBASN1Tree;
using SBStrUtils;
using SBUtils;
using SBXMLDefs;
using SBConstants;
using SBEncryptedInfo;
using SBRandom;
using SBPublicKeyCrypto;
using SBRSA;
using SBDSA;
using SBSymmetricCrypto;
using SBMath;
using SBXMLUtils;
using SBCryptoProv;
using SBAES;
using SBCryptoProvDI;
using SBHMAC;
using SBHashFunction;
using SBXMLCore;
using SBLists;
using System.Security.Cryptography;
using SBPGPKeys;

#pragma warning disable CS1591

namespace SBXMLSec
{
	/// <summary>
	/// Holds an RSA public key for a ds:KeyValue element in two forms: raw modulus and exponent
	/// bytes, which SaveToXML writes, and an RSA key material object, which LoadFromXML fills and
	/// Update reads from.
	/// </summary>
	public class TElXMLKeyInfoRSAData : TElXMLKeyInfoAsymmetricData
	{
		/// <summary>
		/// Created by each constructor and freed by Destroy whatever OwnResources says.
		/// </summary>
		protected internal TElRSAKeyMaterial FRSAKeyMaterial;
		
		/// <summary>
		/// Exponent bytes, set by LoadFromXML from Base64 text or by Update from the key material;
		/// starts as an empty array.
		/// </summary>
		protected internal byte[] FExponent;
		
		/// <summary>
		/// Modulus bytes, kept under the same rules as FExponent; LoadFromXML requires both to be
		/// non-empty.
		/// </summary>
		protected internal byte[] FModulus;
		
		public override void  LoadFromXML(TElXMLDOMNode Element)
		{
			TElXMLDOMElement DSAKeyValue = default(TElXMLDOMElement);
			TElXMLDOMNode DSAChildNode = default(TElXMLDOMNode);
			
			byte[] PubKey = null;
			
			// Both fields are emptied before any check, so values from an earlier load never
			// survive into a failed one.
			SBUtils.__Global.SetLength(ref FModulus, 0);
			SBUtils.__Global.SetLength(ref FExponent, 0);
			if (Element == null)
			{
				throw new EElXMLError(725003, "No XML element available.");
			}
			// Throws unless Element is a DOM element named KeyValue whose namespace is the XML
			// Signature namespace or whose prefix is ds; either of those two is enough.
			if (!((Element is TElXMLDOMElement) ? Element.LocalName != "KeyValue" : true) ? Element.NamespaceURI != "http://www.w3.org/2000/09/xmldsig#" && Element.Prefix != "ds" : true)
			{
				throw new EElXMLError(725009, "Invalid XML element: expected {0}:{1} element", "ds", "KeyValue");
			}
			// The RSAKeyValue child is required; its absence is an error rather than an empty key.
			DSAKeyValue = __Global.FindChildElementSig(Element as TElXMLDOMElement, "RSAKeyValue");
			if (DSAKeyValue == null)
			{
				throw new EElXMLError(725010, "XML element '{0}' not found.", "RSAKeyValue");
			}
			
			try
			{
				
				// Walks every child of RSAKeyValue. Modulus and Exponent in the signature
				// namespace (or with prefix ds) are decoded from Base64, and any other such
				// element throws. A repeated Modulus or Exponent overwrites the earlier value.
				for (DSAChildNode = DSAKeyValue.FirstChild; DSAChildNode != null; DSAChildNode = DSAChildNode.NextSibling)
				{
					if (DSAChildNode.NodeType == 1 ? !(DSAChildNode.NamespaceURI == "http://www.w3.org/2000/09/xmldsig#") ? DSAChildNode.Prefix == "ds" : true : false)
					{
						if (DSAChildNode.LocalName == "Modulus")
						{
							FModulus = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement((DSAChildNode as TElXMLDOMElement)));
						}
						else
						{
							if (DSAChildNode.LocalName == "Exponent")
							{
								FExponent = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement((DSAChildNode as TElXMLDOMElement)));
							}
							else
							{
								throw new EElXMLError(725009, "Invalid XML element.");
							}
						}
					}
					else
					{
						// Node type 3 is text and 8 is a comment, so whitespace and comments
						// between children are allowed; any other node, including an element from
						// a foreign namespace, throws.
						if ((DSAChildNode.NodeType == 3) ? false : !(DSAChildNode.NodeType == 8))
						{
							throw new EElXMLError(725008, "Invalid XML node.");
						}
					}
				}
				// Throws if either modulus or exponent is empty, e.g. an RSAKeyValue holding only
				// a Modulus.
				if (!((FModulus != null ? FModulus.Length : 0) <= 0) ? (FExponent != null ? FExponent.Length : 0) <= 0 : true)
				{
					throw new EElXMLError(725009, "Invalid XML element.");
				}
				int PubKeyLen = 0;
				// The return value of this first call is ignored and only PubKeyLen is used, to
				// size PubKey. The second call does the encoding into that buffer, and its failure
				// is reported as an invalid public key.
				SBRSA.__Global.EncodePublicKey(FModulus, FExponent, (byte[])SBConstants.__Global.SB_OID_RSAENCRYPTION, ref PubKey, ref PubKeyLen, false);
				SBUtils.__Global.SetLength(ref PubKey, PubKeyLen);
				if (!SBRSA.__Global.EncodePublicKey(FModulus, FExponent, (byte[])SBConstants.__Global.SB_OID_RSAENCRYPTION, ref PubKey, ref PubKeyLen, false))
				{
					throw new EElPublicKeyCryptoError(725761, "Invalid public key");
				}
				
				// PEM handling is switched off because PubKey holds the binary output of
				// EncodePublicKey, not PEM text.
				FRSAKeyMaterial.PEMEncode = false;
				FRSAKeyMaterial.LoadPublic(PubKey, 0, PubKeyLen);
			}
			finally
			{
				// Runs on success and on failure, so the intermediate encoded key buffer is
				// released either way.
				SBUtils.__Global.ReleaseArray(ref PubKey);
			}
		}
		
		/// <summary>
		/// Builds KeyValue/RSAKeyValue with Modulus then Exponent from the stored byte fields, not
		/// from the key material, so Update must run first if the key material was changed
		/// directly. The KeyValue element is returned unattached for the caller to place.
		/// </summary>
		public override TElXMLDOMNode SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter = null)
		{
			if (Document == null)
			{
				throw new EElXMLError(725002, "No XML document available.");
			}
			
			TElXMLDOMNode result = null;
			string PEMModulus = null, PEMExponent = null;
			TElXMLDOMElement Modulus = null, TempElement = null;
			
			try
			{
				PEMModulus = SBXMLUtils.__Global.ConvertToBase64String(__Global.ToCryptoBinary(FModulus));
				PEMExponent = SBXMLUtils.__Global.ConvertToBase64String(__Global.ToCryptoBinary(FExponent));
				
				
				result = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "KeyValue");
				Modulus = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "RSAKeyValue");
				
				// The formatter context is pushed with KeyValue while Modulus and Exponent go into
				// RSAKeyValue, and it is popped before RSAKeyValue itself is appended to KeyValue.
				TElXMLCustomFormatter.Push(Formatter, result as TElXMLDOMElement);
				TempElement = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "Modulus");
				TElXMLCustomFormatter.AppendElementWithText(Formatter, Modulus, TempElement, PEMModulus, TextItemLayout.ilIndentBefore);
				TempElement = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "Exponent");
				TElXMLCustomFormatter.AppendElementWithText(Formatter, Modulus, TempElement, PEMExponent, TextItemLayout.ilIndentBefore);
				TElXMLCustomFormatter.Pop(Formatter);
				
				TElXMLCustomFormatter.AppendElement(Formatter, result as TElXMLDOMElement, Modulus);
			}
			finally
			{
				// The Base64 strings are released whether or not building the elements succeeded.
				SBUtils.__Global.ReleaseString(ref PEMModulus);
				SBUtils.__Global.ReleaseString(ref PEMExponent);
				
			}
			
			return result;
		}
		
		/// <summary>
		/// Both constructors create fresh key material, using the given provider manager and
		/// provider in the second, and start with an empty modulus and exponent.
		/// </summary>
		public TElXMLKeyInfoRSAData(bool OwnResources) : 
			base(OwnResources)
		{
			FRSAKeyMaterial = new TElRSAKeyMaterial();
			SBUtils.__Global.SetLength(ref FModulus, 0);
			SBUtils.__Global.SetLength(ref FExponent, 0);
		}
		
		public TElXMLKeyInfoRSAData(bool AOwnResources, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) : 
			base(AOwnResources, Manager, Prov)
		{
			FRSAKeyMaterial = new TElRSAKeyMaterial(Manager, Prov);
			SBUtils.__Global.SetLength(ref FModulus, 0);
			SBUtils.__Global.SetLength(ref FExponent, 0);
		}
		
		public override void  Destroy()
		{
			object Obj = FRSAKeyMaterial;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FRSAKeyMaterial = (TElRSAKeyMaterial)Obj;
			SBUtils.__Global.ReleaseArray(ref FModulus);
			SBUtils.__Global.ReleaseArray(ref FExponent);
			base.Destroy();
		}
		
		/// <summary>
		/// Copies the public modulus and exponent out of the key material into the fields that
		/// SaveToXML reads. If reading either one throws, both fields are emptied before the
		/// exception is rethrown, so a half-updated pair is never kept.
		/// </summary>
		public void  Update()
		{
			try
			{
				FModulus = SBUtils.__Global.CloneArray(FRSAKeyMaterial.PublicModulus);
				FExponent = SBUtils.__Global.CloneArray(FRSAKeyMaterial.PublicExponent);
			}
			catch (Exception)
			{
				SBUtils.__Global.SetLength(ref FModulus, 0);
				SBUtils.__Global.SetLength(ref FExponent, 0);
				throw;
			}
		}
		
		public TElRSAKeyMaterial RSAKeyMaterial
		{
			get
			{
				return FRSAKeyMaterial;
			}
		}
		
		public byte[] Exponent
		{
			get
			{
				return FExponent;
			}
		}
		
		public byte[] Modulus
		{
			get
			{
				return FModulus;
			}
		}
		
		/// <summary>
		/// Singleton class reference that creates RSA key-info objects through either constructor;
		/// GetMetaClass returns it, so code holding only the base type can make another object of
		/// the same kind.
		/// </summary>
		public class MetaClass : TElXMLKeyInfoAsymmetricData.MetaClass
		{
			public static readonly MetaClass Instance;
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			protected MetaClass() : base()
			{
			}
			
			public override Type ActualType()
			{
				return typeof(TElXMLKeyInfoRSAData);
			}
			
			public override object @new(bool OwnResources)
			{
				return new TElXMLKeyInfoRSAData(OwnResources);
			}
			
			public override object @new(bool AOwnResources, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			{
				return new TElXMLKeyInfoRSAData(AOwnResources, Manager, Prov);
			}
		}
		
		public override TElXMLKeyInfoData.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
	}
	
	// ======================== TElXMLKeyInfoPGPData ======================//
	
	public class TElXMLKeyInfoPGPData : TElXMLKeyInfoAsymmetricData
	{
		/// <summary>
		/// Zero, the constructor default, makes SaveToXML write a PGPKeyID element; any other value
		/// leaves it out.
		/// </summary>
		protected internal short FIncludeDataParam;
		
		protected internal bool FIncludeKeyValue;
		
		/// <summary>
		/// Keys and passphrase are stored as given by the setters; Destroy frees the two keys only
		/// when OwnResources is set.
		/// </summary>
		protected internal TElPGPCustomPublicKey FPublicKey;
		
		protected internal TElPGPCustomSecretKey FSecretKey;
		
		protected internal string FPassphrase;
		
		/// <summary>
		/// Key ID bytes, filled from a PGPKeyID element by LoadFromXML or from the chosen public
		/// key by Update.
		/// </summary>
		protected internal byte[] FKeyID;
		
		/// <summary>
		/// Raw key packets in document order, one entry per PGPKeyPacket element.
		/// </summary>
		protected internal TElByteArrayList FKeyPackets;
		
		protected internal int GetKeyPacketCount()
		{
			int result = FKeyPackets.Count;
			
			return result;
		}
		
		public override void  LoadFromXML(TElXMLDOMNode Element)
		{
			TElXMLDOMNode PGPDataChildNode = default(TElXMLDOMNode);
			
			byte[] Buf = null;
			
			// Key ID and packet list are cleared first, so a load replaces earlier content rather
			// than adding to it.
			SBUtils.__Global.SetLength(ref FKeyID, 0);
			FKeyPackets.Clear();
			
			if (Element == null)
			{
				throw new EElXMLError(725003, "No XML element available.");
			}
			// Same name and namespace-or-prefix check as the RSA loader, for PGPData.
			if (!((Element is TElXMLDOMElement) ? Element.LocalName != "PGPData" : true) ? Element.NamespaceURI != "http://www.w3.org/2000/09/xmldsig#" && Element.Prefix != "ds" : true)
			{
				throw new EElXMLError(725009, "Invalid XML element: expected {0}:{1} element", "ds", "PGPData");
			}
			try
			{
				
				// Unlike the RSA loader, this loop skips non-element nodes, elements from other
				// namespaces and unknown signature elements without error. A repeated PGPKeyID
				// keeps only the last value, while every PGPKeyPacket is added in order.
				for (PGPDataChildNode = Element.FirstChild; PGPDataChildNode != null; PGPDataChildNode = PGPDataChildNode.NextSibling)
				{
					if (PGPDataChildNode.NodeType == 1 ? !(PGPDataChildNode.NamespaceURI == "http://www.w3.org/2000/09/xmldsig#") ? PGPDataChildNode.Prefix == "ds" : true : false)
					{
						if (PGPDataChildNode.LocalName == "PGPKeyID")
						{
							FKeyID = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement((PGPDataChildNode as TElXMLDOMElement)));
						}
						else
						{
							if (PGPDataChildNode.LocalName == "PGPKeyPacket")
							{
								Buf = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement((PGPDataChildNode as TElXMLDOMElement)));
								FKeyPackets.Add(Buf);
							}
						}
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Buf);
			}
		}
		
		/// <summary>
		/// Builds PGPData with an optional PGPKeyID followed by one Base64 PGPKeyPacket per stored
		/// packet. With no packets and a nonzero IncludeDataParam, the element is empty.
		/// </summary>
		public override TElXMLDOMNode SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter = null)
		{
			TElXMLKeyInfoPGPData self = this;
			
			TElXMLDOMElement Element = null;
			string PEMData = null;
			if (Document == null)
			{
				throw new EElXMLError(725002, "No XML document available.");
			}
			int i = 0;
			
			TElXMLDOMNode result = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "PGPData");
			
			try
			{
				
				if (0 == self.IncludeDataParam)
				{
					Element = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "PGPKeyID");
					
					PEMData = SBXMLUtils.__Global.ConvertToBase64String(FKeyID);
					TElXMLCustomFormatter.AppendElementWithText(Formatter, result as TElXMLDOMElement, Element, PEMData, TextItemLayout.ilIndentBefore);
				}
				
				var stop = FKeyPackets.Count - 1;
				for (i = 0; i <= stop; i++)
				{
					Element = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "PGPKeyPacket");
					
					// Reads through the indexer, so each index passes the bounds check in
					// GetKeyPackets.
					PEMData = SBXMLUtils.__Global.ConvertToBase64String(self[i]);
					TElXMLCustomFormatter.AppendElementWithText(Formatter, result as TElXMLDOMElement, Element, PEMData, TextItemLayout.ilIndentBefore);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref PEMData);
			}
			return result;
		}
		
		/// <summary>
		/// Index must run from 0 to KeyPacketCount - 1. For example, with two packets stored, index
		/// 2 or -1 throws error 724995 with the index in its message.
		/// </summary>
		public byte[] GetKeyPackets(int Index)
		{
			var self = this;
			
			byte[] result = null;
			if (Index >= 0 ? Index < self.KeyPacketCount : false)
			{
				result = FKeyPackets[Index];
			}
			else
			{
				throw new SBXMLDefs.EElXMLError(724995, "Index out of bounds ({0}).", Index);
			}
			return result;
		}
		
		/// <summary>
		/// Both constructors set the same defaults: key ID written on save, no keys, an empty
		/// passphrase, an empty key ID and an empty packet list.
		/// </summary>
		public TElXMLKeyInfoPGPData(bool OwnResources) : 
			base(OwnResources)
		{
			FIncludeDataParam = 0;
			FIncludeKeyValue = true;
			FKeyPackets = new TElByteArrayList();
			FPublicKey = null;
			FSecretKey = null;
			FPassphrase = SBStrUtils.__Global.EmptyString;
			SBUtils.__Global.SetLength(ref FKeyID, 0);
		}
		
		public TElXMLKeyInfoPGPData(bool AOwnResources, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) : 
			base(AOwnResources, Manager, Prov)
		{
			FIncludeDataParam = 0;
			FIncludeKeyValue = true;
			FKeyPackets = new TElByteArrayList();
			FPublicKey = null;
			FSecretKey = null;
			FPassphrase = SBStrUtils.__Global.EmptyString;
			SBUtils.__Global.SetLength(ref FKeyID, 0);
		}
		
		/// <summary>
		/// Keys are freed only when this object owns its resources; otherwise the references are
		/// just dropped and the caller keeps the keys. The packet list, key ID and passphrase are
		/// released in either case.
		/// </summary>
		public override void  Destroy()
		{
			TElXMLKeyInfoPGPData self = this;
			object Obj;
			
			if (self.OwnResources)
			{
				Obj = FPublicKey;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FPublicKey = (TElPGPCustomPublicKey)Obj;
				Obj = FSecretKey;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FSecretKey = (TElPGPCustomSecretKey)Obj;
			}
			else
			{
				FPublicKey = null;
				FSecretKey = null;
			}
			Obj = FKeyPackets;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FKeyPackets = (TElByteArrayList)Obj;
			SBUtils.__Global.ReleaseArray(ref FKeyID);
			SBUtils.__Global.ReleaseString(ref FPassphrase, true);
			base.Destroy();
		}
		
		/// <summary>
		/// Sets KeyID from a public key. An explicit PublicKey wins; otherwise the public key of a
		/// SecretKey that is a TElPGPSecretKey or TElPGPSecretSubkey is used. When no public key is
		/// found, FKeyID keeps its previous value, for example one read by LoadFromXML.
		/// </summary>
		public void  Update()
		{
			var KeyID = new byte[8];
			TElPGPCustomPublicKey PublicKeyLocal = null;
			if (FPublicKey != null)
			{
				PublicKeyLocal = FPublicKey;
			}
			else if (FSecretKey != null)
			{
				if ((FSecretKey) is TElPGPSecretKey)
				{
					PublicKeyLocal = (FSecretKey as TElPGPSecretKey).PublicKey;
				}
				else if ((FSecretKey) is TElPGPSecretSubkey)
				{
					PublicKeyLocal = (FSecretKey as TElPGPSecretSubkey).PublicKey;
				}
				else
				{
					PublicKeyLocal = null;
				}
			}
			else
			{
				PublicKeyLocal = null;
			}
			if (PublicKeyLocal != null)
			{
				// FKeyID is resized to the length of the returned ID and the bytes are copied in;
				// a null ID gives an empty FKeyID.
				KeyID = PublicKeyLocal.KeyID();
				SBUtils.__Global.SetLength(ref FKeyID, KeyID != null ? KeyID.Length : 0);
				SBUtils.__Global.SBMove(KeyID, 0, FKeyID, 0, FKeyID != null ? FKeyID.Length : 0);
			}
		}
		
		public short IncludeDataParam
		{
			set
			{
				FIncludeDataParam = value;
			}
			get
			{
				return FIncludeDataParam;
			}
		}
		
		public bool IncludeKeyValue
		{
			set
			{
				FIncludeKeyValue = value;
			}
			get
			{
				return FIncludeKeyValue;
			}
		}
		
		public TElPGPCustomPublicKey PublicKey
		{
			set
			{
				FPublicKey = value;
			}
			get
			{
				return FPublicKey;
			}
		}
		
		public TElPGPCustomSecretKey SecretKey
		{
			set
			{
				FSecretKey = value;
			}
			get
			{
				return FSecretKey;
			}
		}
		
		public string Passphrase
		{
			set
			{
				FPassphrase = value;
			}
			get
			{
				return FPassphrase;
			}
		}
		
		public byte[] KeyID
		{
			get
			{
				return FKeyID;
			}
		}
		
		public int KeyPacketCount
		{
			get
			{
				var self = this;
				return self.GetKeyPacketCount();
			}
		}
		
		/// <summary>
		/// Indexer named KeyPackets, bounds-checked through GetKeyPackets.
		/// </summary>
		[IndexerName("KeyPackets")]
		
		public byte[] this [int Index]
		{
			get
			{
				var self = this;
				return self.GetKeyPackets(Index);
			}
		}
		
		/// <summary>
		/// Singleton factory for PGP key-info objects, returned by GetMetaClass.
		/// </summary>
		public class MetaClass : TElXMLKeyInfoAsymmetricData.MetaClass
		{
			public static readonly MetaClass Instance;
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			protected MetaClass() : base()
			{
			}
			
			public override Type ActualType()
			{
				return typeof(TElXMLKeyInfoPGPData);
			}
			
			public override object @new(bool OwnResources)
			{
				return new TElXMLKeyInfoPGPData(OwnResources);
			}
			
			public override object @new(bool AOwnResources, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			{
				return new TElXMLKeyInfoPGPData(AOwnResources, Manager, Prov);
			}
		}
		
		public override TElXMLKeyInfoData.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
	}
	
	/// <summary>
	/// Models an xenc11 DerivedKey element: a key derivation method object, optional names and
	/// attributes, and symmetric key material that Derive fills.
	/// </summary>
	public class TElXMLKeyInfoDerivedKeyData : TElXMLKeyInfoData
	{
		/// <summary>
		/// Receives the derived key and the IV. Destroy frees whatever object is held at that time,
		/// and the Key setter replaces it without freeing the earlier one.
		/// </summary>
		protected internal TElSymmetricKeyMaterial FKey;
		
		protected internal string FDerivedKeyName;
		
		protected internal string FMasterKeyName;
		
		protected internal string FRecipient;
		
		protected internal string FId;
		
		protected internal string FType;
		
		/// <summary>
		/// Owned derivation method; both constructors set it to ConcatKDF by default.
		/// </summary>
		protected internal TElXMLKeyInfoKeyDerivationMethod FKeyDerivationMethod;
		
		/// <summary>
		/// Frees the current method before storing the new one, so this object takes ownership of
		/// KDMethod, which is freed by a later replacement or by Destroy.
		/// </summary>
		protected internal void  SetKeyDerivationMethod(TElXMLKeyInfoKeyDerivationMethod KDMethod)
		{
			if (FKeyDerivationMethod != null)
			{
				object Obj = FKeyDerivationMethod;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FKeyDerivationMethod = (TElXMLKeyInfoKeyDerivationMethod)Obj;
			}
			FKeyDerivationMethod = KDMethod;
		}
		
		public override void  LoadFromXML(TElXMLDOMNode Element)
		{
			TElXMLDOMNode DerivedKeyChild = default(TElXMLDOMNode);
			
			if (Element == null)
			{
				throw new EElXMLError(725003, "No XML element available.");
			}
			// Same check as the signature loaders, but against the XML Encryption 1.1 namespace or
			// the prefix xenc11.
			if (!((Element is TElXMLDOMElement) ? Element.LocalName != "DerivedKey" : true) ? Element.NamespaceURI != "http://www.w3.org/2009/xmlenc11#" && Element.Prefix != "xenc11" : true)
			{
				throw new EElXMLError(725009, "Invalid XML element: expected {0}:{1} element", "xenc11", "DerivedKey");
			}
			
			// Id, Type and Recipient are read from attributes before the children, and whatever
			// the attribute indexer returns is stored.
			FId = ((Element as TElXMLDOMElement)["Id"]);
			FType = ((Element as TElXMLDOMElement)["Type"]);
			FRecipient = ((Element as TElXMLDOMElement)["Recipient"]);
			// Non-element nodes and elements outside xenc11 are skipped. Within xenc11 only
			// KeyDerivationMethod, DerivedKeyName and MasterKeyName are allowed, and anything else
			// throws; a repeated child overwrites the earlier value.
			for (DerivedKeyChild = Element.FirstChild; DerivedKeyChild != null; DerivedKeyChild = DerivedKeyChild.NextSibling)
			{
				if (DerivedKeyChild.NodeType == 1 ? !(DerivedKeyChild.NamespaceURI == "http://www.w3.org/2009/xmlenc11#") ? DerivedKeyChild.Prefix == "xenc11" : true : false)
				{
					if (DerivedKeyChild.LocalName == "KeyDerivationMethod")
					{
						string Algo;
						Algo = ((DerivedKeyChild as TElXMLDOMElement)["Algorithm"]);
						// The Algorithm URI picks the method class, ConcatKDF or PBKDF2, which
						// then parses its own content; any other URI throws before a method object
						// is made.
						if (SBStrUtils.__Global.StringEquals(Algo, "http://www.w3.org/2009/xmlenc11#ConcatKDF"))
						{
							FKeyDerivationMethod = new TElXMLKeyInfoConcatKDFDerivationMethod();
						}
						else
						{
							if (SBStrUtils.__Global.StringEquals(Algo, "http://www.w3.org/2009/xmlenc11#pbkdf2"))
							{
								FKeyDerivationMethod = new TElXMLKeyInfoPBKDF2DerivationMethod();
							}
							else
							{
								throw new EElXMLError(725009, "Invalid XML element.");
							}
						}
						FKeyDerivationMethod.LoadFromXML((DerivedKeyChild as TElXMLDOMElement));
					}
					else
					{
						if (DerivedKeyChild.LocalName == "DerivedKeyName")
						{
							FDerivedKeyName = ((DerivedKeyChild as TElXMLDOMElement).TextContent);
						}
						else
						{
							if (DerivedKeyChild.LocalName == "MasterKeyName")
							{
								FMasterKeyName = ((DerivedKeyChild as TElXMLDOMElement).TextContent);
							}
							else
							{
								throw new EElXMLError(725009, "Invalid XML element.");
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Writes DerivedKey with the xenc11 prefix declared on it, then the derivation method,
		/// DerivedKeyName and MasterKeyName in that order. Attributes and names are written only
		/// when non-empty, while the method element is always written.
		/// </summary>
		public override TElXMLDOMNode SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter = null)
		{
			TElXMLDOMElement Element = null;
			if (Document == null)
			{
				throw new EElXMLError(725002, "No XML document available.");
			}
			TElXMLDOMNode result = Document.CreateElementNS("http://www.w3.org/2009/xmlenc11#", "DerivedKey");
			SBXMLUtils.__Global.AddPrefixes((result as TElXMLDOMElement), "xenc11", "http://www.w3.org/2009/xmlenc11#");
			if ((FId != null ? FId.Length : 0) > 0)
			{
				(result as TElXMLDOMElement).SetAttribute("Id", FId);
			}
			if ((FType != null ? FType.Length : 0) > 0)
			{
				(result as TElXMLDOMElement).SetAttribute("Type", FType);
			}
			if ((FRecipient != null ? FRecipient.Length : 0) > 0)
			{
				(result as TElXMLDOMElement).SetAttribute("Recipient", FRecipient);
			}
			Element = FKeyDerivationMethod.SaveToXML(Document, Formatter);
			result.AppendChild(Element);
			if (!SBStrUtils.__Global.StringIsEmpty(FDerivedKeyName))
			{
				Element = Document.CreateElementNS("http://www.w3.org/2009/xmlenc11#", "DerivedKeyName");
				Element.TextContent = FDerivedKeyName;
				result.AppendChild(Element);
			}
			
			if (!SBStrUtils.__Global.StringIsEmpty(FMasterKeyName))
			{
				Element = Document.CreateElementNS("http://www.w3.org/2009/xmlenc11#", "MasterKeyName");
				Element.TextContent = FMasterKeyName;
				result.AppendChild(Element);
			}
			return result;
		}
		
		/// <summary>
		/// Both constructors set empty names and attributes and a ConcatKDF method; the second
		/// passes the provider manager and provider to the key material.
		/// </summary>
		public TElXMLKeyInfoDerivedKeyData(bool OwnResources) : 
			base(OwnResources)
		{
			FKey = new TElSymmetricKeyMaterial((TElCustomCryptoProvider) null);
			FKeyDerivationMethod = new TElXMLKeyInfoConcatKDFDerivationMethod();
			FDerivedKeyName = SBXMLDefs.__Global.EmptyXMLString;
			FMasterKeyName = SBXMLDefs.__Global.EmptyXMLString;
			FRecipient = SBXMLDefs.__Global.EmptyXMLString;
			FId = SBXMLDefs.__Global.EmptyXMLString;
			FType = SBXMLDefs.__Global.EmptyXMLString;
		}
		
		public TElXMLKeyInfoDerivedKeyData(bool AOwnResources, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) : 
			base(AOwnResources, Manager, Prov)
		{
			FKey = new TElSymmetricKeyMaterial(Manager, Prov);
			FKeyDerivationMethod = new TElXMLKeyInfoConcatKDFDerivationMethod();
			FDerivedKeyName = SBXMLDefs.__Global.EmptyXMLString;
			FMasterKeyName = SBXMLDefs.__Global.EmptyXMLString;
			FRecipient = SBXMLDefs.__Global.EmptyXMLString;
			FId = SBXMLDefs.__Global.EmptyXMLString;
			FType = SBXMLDefs.__Global.EmptyXMLString;
		}
		
		public override void  Destroy()
		{
			object Obj = FKey;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FKey = (TElSymmetricKeyMaterial)Obj;
			Obj = FKeyDerivationMethod;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FKeyDerivationMethod = (TElXMLKeyInfoKeyDerivationMethod)Obj;
			SBUtils.__Global.ReleaseString(ref FDerivedKeyName);
			SBUtils.__Global.ReleaseString(ref FMasterKeyName);
			SBUtils.__Global.ReleaseString(ref FRecipient);
			SBUtils.__Global.ReleaseString(ref FId);
			SBUtils.__Global.ReleaseString(ref FType);
			base.Destroy();
		}
		
		/// <summary>
		/// Rejects any method that is neither ConcatKDF nor PBKDF2 (subclasses of either pass). It
		/// then hands SharedSecret and KeyDataLen to the method and stores the method's output as
		/// the key in FKey.
		/// </summary>
		public void  Derive(byte[] SharedSecret, int KeyDataLen)
		{
			if (FKeyDerivationMethod is TElXMLKeyInfoConcatKDFDerivationMethod ? false : !(FKeyDerivationMethod is TElXMLKeyInfoPBKDF2DerivationMethod))
			{
				throw new SBXMLDefs.EElXMLError(726042, "Specified key derivation method is not supported");
			}
			FKey.Key = FKeyDerivationMethod.Derive(SharedSecret, KeyDataLen);
		}
		
		/// <summary>
		/// Delegates to the key material, so the IV is kept in the same object as the derived key.
		/// </summary>
		public void  GenerateIV(int IVLen)
		{
			FKey.GenerateIV(IVLen);
		}
		
		public TElSymmetricKeyMaterial Key
		{
			set
			{
				FKey = value;
			}
			get
			{
				return FKey;
			}
		}
		
		public string DerivedKeyName
		{
			set
			{
				FDerivedKeyName = value;
			}
			get
			{
				return FDerivedKeyName;
			}
		}
		
		public string MasterKeyName
		{
			set
			{
				FMasterKeyName = value;
			}
			get
			{
				return FMasterKeyName;
			}
		}
		
		public string Recipient
		{
			set
			{
				FRecipient = value;
			}
			get
			{
				return FRecipient;
			}
		}
		
		public string Id
		{
			set
			{
				FId = value;
			}
			get
			{
				return FId;
			}
		}
		
		public string AType
		{
			set
			{
				FType = value;
			}
			get
			{
				return FType;
			}
		}
		
		/// <summary>
		/// Setting this frees the previous method (see SetKeyDerivationMethod), so a caller must
		/// not keep using the old one.
		/// </summary>
		public TElXMLKeyInfoKeyDerivationMethod KeyDerivationMethod
		{
			set
			{
				var self = this;
				self.SetKeyDerivationMethod(value);
			}
			get
			{
				return FKeyDerivationMethod;
			}
		}
		
		/// <summary>
		/// Singleton factory for derived-key objects, returned by GetMetaClass.
		/// </summary>
		public class MetaClass : TElXMLKeyInfoData.MetaClass
		{
			public static readonly MetaClass Instance;
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			protected MetaClass() : base()
			{
			}
			
			public override Type ActualType()
			{
				return typeof(TElXMLKeyInfoDerivedKeyData);
			}
			
			public override object @new(bool OwnResources)
			{
				return new TElXMLKeyInfoDerivedKeyData(OwnResources);
			}
			
			public override object @new(bool AOwnResources, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			{
				return new TElXMLKeyInfoDerivedKeyData(AOwnResources, Manager, Prov);
			}
		}
		
		public override TElXMLKeyInfoData.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
	}
	
	//========= TElXMLKeyInfoRetrievalMethod ==========//
	
	public class TElXMLKeyInfoRetrievalMethod : TElXMLKeyInfoItem
	{
		/// <summary>
		/// Type attribute of RetrievalMethod, stored as read or as set.
		/// </summary>
		private string FDataType;
		
		private string FURI;
		
		/// <summary>
		/// After the usual name and namespace check, only the Type and URI attributes are read.
		/// </summary>
		public override void  LoadFromXML(TElXMLDOMNode Element)
		{
			//the content of RetrievalMethod is to be ignored
			
			if (Element == null)
			{
				throw new EElXMLError(725003, "No XML element available.");
			}
			if (!((Element is TElXMLDOMElement) ? Element.LocalName != "RetrievalMethod" : true) ? Element.NamespaceURI != "http://www.w3.org/2000/09/xmldsig#" && Element.Prefix != "ds" : true)
			{
				throw new EElXMLError(725009, "Invalid XML element: expected {0}:{1} element", "ds", "RetrievalMethod");
			}
			
			FDataType = ((Element as TElXMLDOMElement)["Type"]);
			FURI = ((Element as TElXMLDOMElement)["URI"]);
		}
		
		/// <summary>
		/// Writes a RetrievalMethod element that has no children, setting Type and URI only when
		/// they are non-empty, so a default object gives a bare element.
		/// </summary>
		public override TElXMLDOMNode SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter = null)
		{
			TElXMLDOMNode result = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "RetrievalMethod");
			if ((FDataType != null ? FDataType.Length : 0) > 0)
			{
				(result as TElXMLDOMElement)["Type"] = FDataType;
			}
			if ((FURI != null ? FURI.Length : 0) > 0)
			{
				(result as TElXMLDOMElement)["URI"] = FURI;
			}
			return result;
		}
		
		/// <summary>
		/// Both attributes start as the empty XML string, so a new object saves no attributes.
		/// </summary>
		public TElXMLKeyInfoRetrievalMethod() : 
			base()
		{
			FDataType = SBXMLDefs.__Global.EmptyXMLString;
			FURI = SBXMLDefs.__Global.EmptyXMLString;
		}
		
		public override void  Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FDataType);
			SBUtils.__Global.ReleaseString(ref FURI);
			base.Destroy();
		}
		
		public string DataType
		{
			set
			{
				FDataType = value;
			}
			get
			{
				return FDataType;
			}
		}
		
		public string URI
		{
			set
			{
				FURI = value;
			}
			get
			{
				return FURI;
			}
		}
	}

	//============== TElXMLAlgorithmParameters =================//
	public abstract class TElXMLAlgorithmParameters : TElXMLCustomElement
	{
		
		/// <summary>
		/// Subclasses must supply a copy of themselves and a conversion to crypto provider
		/// parameters; this base holds no state of its own.
		/// </summary>
		public abstract TElXMLAlgorithmParameters Clone();
		
		public abstract TElCPParameters GetCryptoProviderParameters();
		
		protected TElXMLAlgorithmParameters()
		{
		}
	}
}
