/*
 * Holds the children of an XML-DSig KeyInfo element as an ordered list of item objects, with the
 * key name and the Id attribute kept as plain strings outside that list. LoadFromXML clears the
 * object and checks the element's name, namespace and prefix. It then turns each child node into a
 * typed item chosen by namespace and local name, and lets that item parse the node. SaveToXML
 * rebuilds the element from the Id, the key name and the items in list order. SetKeyData replaces
 * all contents with one key data item, first adding any key-value item it derives from a
 * certificate or PGP key. The list owns and frees its items, except the one referenced by
 * FKeyData, which is only dropped from the list.
 */
using SBXMLCore;
using SBXMLDefs;
using SBLists;
using System;

namespace SBXMLSec
{
	public class TElXMLKeyInfo : TElXMLCustomElement
	{
		/// <summary>
		/// Local name, namespace and prefix the element must match exactly in LoadFromXML;
		/// SaveToXML uses the name and namespace, not the prefix.
		/// </summary>
		protected internal string FName;
		protected internal string FNamespaceURI;
		protected internal string FPrefix;
		/// <summary>
		/// Content of the ds:KeyName child; it is not kept as an item in FItems.
		/// </summary>
		protected internal string FKeyName;
		protected internal string FID;
		/// <summary>
		/// Item set by SetKeyData; ClearItems and Delete remove it from the list without freeing
		/// it.
		/// </summary>
		protected internal TElXMLKeyInfoData FKeyData;
		protected internal ArrayList FItems;
		/// <summary>
		/// Passed to the items that LoadFromXML and SetKeyData create; setting it later does not
		/// change items already built.
		/// </summary>
		protected internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;

		protected internal void ClearItems()
		{
			int I;
			int stop = FItems.Count - 1;
			I = 0;
			if (I <= stop)
			{
				stop++;
				do
				{
					if ((TElXMLKeyInfoItem)FItems[I] != FKeyData)
						((TElXMLKeyInfoItem)FItems[I]).Free();
					FItems[I] = null;
					++I;
				} while (I != stop);
			}
			FItems.Clear();
		}

		protected internal int GetCount() { return FItems.Count; }

		protected internal TElXMLKeyInfoItem GetItems(int Index)
		{
			// Uses the Count property, so an index of -1 or Count raises the library's own error
			// rather than the ArrayList exception.
			if ((Index >= 0) && (Index < Count))
				return (TElXMLKeyInfoItem)FItems[Index];
			else
				throw new EElXMLError(724995, "Index out of bounds ({0}).", Index);
		}

		public TElXMLKeyInfo() : base()
		{
			FName = "KeyInfo";
			FNamespaceURI = "http://www.w3.org/2000/09/xmldsig#";
			FPrefix = "ds";
			FItems = new ArrayList();
			FKeyName = SBXMLDefs.__Global.EmptyXMLString;
			FID = SBXMLDefs.__Global.EmptyXMLString;
			FCryptoProviderManager = null;
			FKeyData = null;
		}

		public TElXMLKeyInfo(string AKeyName) : this()
		{
			FKeyName = AKeyName;
		}

		/// <summary>
		/// ClearItems must run before the list is freed, because it needs the list to reach the
		/// items.
		/// </summary>
		public override void Destroy()
		{
			ClearItems();
			object tmpItems = FItems;
			SBUtils.__Global.FreeAndNil(ref tmpItems);
			FItems = (ArrayList)tmpItems;
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseString(ref FNamespaceURI);
			SBUtils.__Global.ReleaseString(ref FPrefix);
			SBUtils.__Global.ReleaseString(ref FKeyName);
			SBUtils.__Global.ReleaseString(ref FID);
			FKeyData = null;
			base.Destroy();
		}

		public int Add(TElXMLKeyInfoItem Item)
		{
			int _result;
			// A null item is not stored, and -1 tells the caller so; SetKeyData relies on this
			// when given null.
			if (Item != null)
				_result = FItems.Add(Item);
			else
				_result = -1;
			return _result;
		}

		public void Insert(int Index, TElXMLKeyInfoItem Item)
		{
			// A null item is ignored silently, while a bad index surfaces as the ArrayList's own
			// range exception.
			if (Item != null)
				FItems.Insert(Index, Item);
		}

		public void Delete(int Index)
		{
			if ((Index >= 0) && (Index < Count))
			{
				// Only FKeyData escapes freeing; every other item is freed before its slot is
				// removed.
				if ((TElXMLKeyInfoItem)FItems[Index] != FKeyData)
					((TElXMLKeyInfoItem)FItems[Index]).Free();
				FItems.RemoveAt(Index);
			}
			else
				throw new EElXMLError(724995, "Index out of bounds ({0}).", Index);
		}

		public void Exchange(int Index1, int Index2)
		{
			// Equal indexes return before the bounds checks, so Exchange(3, 3) succeeds even on an
			// empty list.
			if (Index1 == Index2)
				return;
			if ((Index1 < 0) || (Index1 >= Count))
				throw new EElXMLError(724995, "Index out of bounds ({0}).", Index1);
			if ((Index2 < 0) || (Index2 >= Count))
				throw new EElXMLError(724995, "Index out of bounds ({0}).", Index2);
			TElXMLKeyInfoItem temp;
			temp = (TElXMLKeyInfoItem)FItems[Index1];
			FItems[Index1] = (TElXMLKeyInfoItem)FItems[Index2];
			FItems[Index2] = temp;
		}

		public override void Clear()
		{
			// The base state is reset before the items, so the object is fully empty before
			// LoadFromXML or SetKeyData refill it.
			base.Clear();
			ClearItems();
			FKeyData = null;
			FKeyName = SBXMLDefs.__Global.EmptyXMLString;
			FID = SBXMLDefs.__Global.EmptyXMLString;
		}

		/// <summary>
		/// Returns true only when there is no key name, no Id, and every item (and FKeyData, if
		/// set) is symmetric or HMAC data. An empty list with empty strings gives true; a single
		/// X509 item gives false.
		/// </summary>
		public bool IsEmpty()
		{
			bool _result;
			_result = (FKeyName == null || FKeyName.Length == 0) && (FID == null || FID.Length == 0);
			if (!_result)
				return _result;
			int I;
			int stop = FItems.Count - 1;
			I = 0;
			if (I <= stop)
			{
				stop++;
				do
				{
					if (!((FItems[I] is TElXMLKeyInfoSymmetricData) || (FItems[I] is TElXMLKeyInfoHMACData)))
					{
						_result = false;
						return _result;
					}
					++I;
				} while (I != stop);
			}
			if ((FKeyData != null) && (!((FKeyData is TElXMLKeyInfoSymmetricData) || (FKeyData is TElXMLKeyInfoHMACData))))
			{
				_result = false;
				return _result;
			}
			return _result;
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			TElXMLDOMNode tmpNode;
			TElXMLKeyInfoItem NewItem;

			Clear();
			if (Element == null)
				throw new EElXMLError(725003, "No XML element available.");

			// The prefix is compared too, so a KeyInfo element in the right namespace but under a
			// prefix other than "ds" is rejected.
			if ((Element.LocalName != FName) || (Element.NamespaceURI != FNamespaceURI) || (Element.Prefix != FPrefix))
				throw new EElXMLError(725009, "Invalid XML element: expected {0}:{1} element", FPrefix, FName);

			FXMLElement = Element;
			// Read after Clear, so a missing attribute replaces any earlier Id.
			FID = Element["Id"];

			tmpNode = Element.FirstChild;
			while (tmpNode != null)
			{
				NewItem = null;
				// Known ds children get typed items; other ds children fall through to the generic
				// node item at the end of this branch.
				if ((tmpNode.NodeType == 1) &&
					tmpNode.NamespaceURI == "http://www.w3.org/2000/09/xmldsig#" &&
					tmpNode.Prefix == "ds")
				{
					if (tmpNode.LocalName == "KeyName")
					{
						// The trimmed text is stored as a string and no item is created, so
						// KeyName never reaches FItems.
						FKeyName = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(tmpNode as TElXMLDOMElement));
					}
					else if (tmpNode.LocalName == "KeyValue")
					{
						// Each recognised child overwrites NewItem, so the last recognised key
						// type wins. The outer KeyValue node, not this child, is what the item
						// later parses. If no child is recognised, NewItem stays null and nothing
						// is added.
						TElXMLDOMNode tmpNode2 = tmpNode.FirstChild;
						while (tmpNode2 != null)
						{
							if (tmpNode2.NodeType == 1)
							{
								if (tmpNode2.LocalName == "RSAKeyValue")
									NewItem = new TElXMLKeyInfoRSAData(true, FCryptoProviderManager, null);
								else if (tmpNode2.LocalName == "DSAKeyValue")
									NewItem = new TElXMLKeyInfoDSAData(true, FCryptoProviderManager, null);
								else if (tmpNode2.LocalName == "GOSTKeyValue")
									NewItem = new TElXMLKeyInfoGOST2001Data(true, FCryptoProviderManager, null);
								else if (tmpNode2.LocalName == "ECKeyValue" || tmpNode2.LocalName == "ECDSAKeyValue")
									NewItem = new TElXMLKeyInfoECData(true, FCryptoProviderManager, null);
								else if (tmpNode2.LocalName == "DHKeyValue")
									NewItem = new TElXMLKeyInfoDHData(true, FCryptoProviderManager, null);
							}
							tmpNode2 = tmpNode2.NextSibling;
						}
					}
					else if (tmpNode.LocalName == "X509Data")
					{
						NewItem = new TElXMLKeyInfoX509Data(true, FCryptoProviderManager, null);
					}
					else if (tmpNode.LocalName == "PGPData")
					{
						NewItem = new TElXMLKeyInfoPGPData(true, FCryptoProviderManager, null);
					}
					else if (tmpNode.LocalName == "RetrievalMethod")
					{
						NewItem = new TElXMLKeyInfoRetrievalMethod();
					}
					else
					{
						NewItem = new TElXMLKeyInfoNode(false);
					}
				}
				else if ((tmpNode.NodeType == 1) &&
						tmpNode.NamespaceURI == "http://www.w3.org/2001/04/xmlenc#" &&
						tmpNode.Prefix == "xenc")
				{
					if (tmpNode.LocalName == "AgreementMethod")
					{
						NewItem = new TElXMLKeyInfoAgreementMethod();
						((TElXMLKeyInfoAgreementMethod)NewItem).CryptoProviderManager = FCryptoProviderManager;
					}
					else
					{
						NewItem = new TElXMLKeyInfoNode(false);
					}
				}
				else if ((tmpNode.NodeType == 1) &&
						tmpNode.NamespaceURI == "http://www.w3.org/2009/xmlenc11#" &&
						tmpNode.Prefix == "xenc11")
				{
					if (tmpNode.LocalName == "DerivedKey")
					{
						NewItem = new TElXMLKeyInfoDerivedKeyData(true, FCryptoProviderManager, null);
					}
					else
					{
						NewItem = new TElXMLKeyInfoNode(false);
					}
				}
				else
				{
					// Any non-element node, such as whitespace text or a comment, and any element
					// in another namespace, is kept as a generic node item.
					NewItem = new TElXMLKeyInfoNode(false);
				}
				if (NewItem != null)
				{
					// A node that fails to parse frees its new item before the exception
					// propagates, so the list never holds a half-loaded item; items already added
					// stay.
					try
					{
						NewItem.LoadFromXML(tmpNode);
					}
					catch (Exception)
					{
						object tmpItem = NewItem;
						SBUtils.__Global.FreeAndNil(ref tmpItem);
						NewItem = (TElXMLKeyInfoItem)tmpItem;
						throw;
					}
					Add(NewItem);
				}

				tmpNode = tmpNode.NextSibling;
			}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement _result;
			TElXMLDOMElement KeyNameElement;
			TElXMLDOMNode Node;
			int I;
			// The element is created with the name and namespace only, and FXMLElement points to
			// it before the children are added.
			_result = Document.CreateElementNS(FNamespaceURI, FName);
			FXMLElement = _result;
			try
			{
				if (FID != null && FID.Length > 0) _result["Id"] = this.FID;
				if (FKeyName != null && FKeyName.Length > 0)
				{
					KeyNameElement = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "KeyName");
					TElXMLCustomFormatter.AppendElementWithText(Formatter, _result, KeyNameElement, this.FKeyName, 0);
				}

				int stop = FItems.Count - 1;
				I = 0;
				if (I <= stop)
				{
					stop++;
					do
					{
						// The formatter is given the KeyInfo element as context only while each
						// item saves itself.
						TElXMLCustomFormatter.Push(Formatter, _result);
						Node = ((TElXMLKeyInfoItem)FItems[I]).SaveToXML(Document, Formatter);
						TElXMLCustomFormatter.Pop(Formatter);
						if (Node != null)
						{
							// Without a formatter, or for a non-element node, the result is
							// appended as it is.
							if (Formatter != null && Node is TElXMLDOMElement)
								TElXMLCustomFormatter.AppendElement(Formatter, _result, ((TElXMLDOMElement)Node));
							else
								_result.AppendChild(Node);
						}
						++I;
					} while (I != stop);
				}
			}
			catch (Exception)
			{
				// On any failure the partly built element is freed and the exception is rethrown,
				// so no element is returned.
				object tmpElement = _result;
				SBUtils.__Global.FreeAndNil(ref tmpElement);
				_result = (TElXMLDOMElement)tmpElement;
				throw;
			}

			return _result;
		}

		public void ExtractAllCertificates(SBCustomCertStorage.TElCustomCertStorage Storage)
		{
			TElXMLKeyInfoX509Data X509;
			int I;
			int stop = FItems.Count - 1;
			I = 0;
			if (I <= stop)
			{
				stop++;
				do
				{
					if ((FItems[I] as TElXMLKeyInfoItem) is TElXMLKeyInfoX509Data)
					{
						X509 = (FItems[I] as TElXMLKeyInfoX509Data);
						// A single certificate is added only if the storage does not already hold
						// it. A whole cert storage is exported as is, with no duplicate check
						// here.
						if ((X509.Certificate != null) && (Storage.IndexOf(X509.Certificate) < 0))
							Storage.Add(X509.Certificate, true);
						if (X509.CertStorage != null)
							X509.CertStorage.ExportTo(Storage);
					}
					++I;
				} while (I != stop);
			}
		}

		public bool IsCertificatePresent(SBX509.TElX509Certificate Cert)
		{
			TElXMLKeyInfoX509Data X509;
			int I;
			bool _result = false;
			if (Cert == null)
				return _result;

			int stop = FItems.Count - 1;
			I = 0;
			if (I <= stop)
			{
				stop++;
				do
				{
					if ((FItems[I] as TElXMLKeyInfoItem) is TElXMLKeyInfoX509Data)
					{
						X509 = (FItems[I] as TElXMLKeyInfoX509Data);
						// Matches either the item's single certificate or any certificate in its
						// storage; a null Cert returns false before the loop.
						if ((X509.Certificate != null) && (Cert.Equals(X509.Certificate))
							|| (X509.CertStorage != null) && (X509.CertStorage.IsPresent(Cert)))
						{
							_result = true;
							return _result;
						}
					}
					++I;
				} while (I != stop);
			}
			return _result;
		}

		public void SetKeyData(TElXMLKeyInfoData KeyData)
		{
			SBX509.TElX509Certificate Certificate, CertificateCopy;
			TElXMLKeyInfoX509Data X509Item;
			TElXMLKeyInfoDSAData DSAItem;
			TElXMLKeyInfoRSAData RSAItem;
			TElXMLKeyInfoGOST2001Data GOST2001Item;
			TElXMLKeyInfoECData ECItem;

			SBPGPKeys.TElPGPCustomPublicKey PGPPublicKey;
			SBPublicKeyCrypto.TElPublicKeyMaterial PublicKeyMaterial;
			object tmpObject;

			// Clear frees the previous items (all but the old FKeyData) before the new item takes
			// its place.
			Clear();
			FKeyData = KeyData;

			if (KeyData is TElXMLKeyInfoRSAData)
			{
				((TElXMLKeyInfoRSAData)FKeyData).Update();
			}
			else if (KeyData is TElXMLKeyInfoDSAData)
			{
				((TElXMLKeyInfoDSAData)FKeyData).Update();
			}
			else if (!(KeyData is TElXMLKeyInfoECData))
			{
				// EC data skips Update; for all remaining types, only X509 and PGP data get extra
				// processing.
				if (KeyData is TElXMLKeyInfoX509Data)
				{
					X509Item = ((TElXMLKeyInfoX509Data)FKeyData);
					X509Item.Update();

					// The source certificate comes from the single certificate if set. Otherwise
					// it comes from the storage: the certificate at the index that get_Chains(0)
					// returns when chains exist, else index 0.
					if (X509Item.Certificate != null)
						Certificate = X509Item.Certificate;
					else if (X509Item.CertStorage != null && X509Item.CertStorage.Count > 0)
					{
						if (X509Item.CertStorage.ChainCount > 0)
							Certificate = X509Item.CertStorage[X509Item.CertStorage.get_Chains(0)];
						else
							Certificate = X509Item.CertStorage[0];
					}
					else
						Certificate = null;

					if (Certificate != null && X509Item.IncludeKeyValue)
					{
						// The key material is copied from a clone made with this object's crypto
						// provider manager, and the clone is freed in finally.
						CertificateCopy = new SBX509.TElX509Certificate(null);
						try
						{
							CertificateCopy.CryptoProviderManager = FCryptoProviderManager;
							Certificate.Clone(CertificateCopy, false);

							// The public key algorithm code picks which key-value item is built.
							// Codes without a branch build nothing, and only the X509 item is
							// added.
							if (CertificateCopy.PublicKeyAlgorithm == 4)
							{
								DSAItem = new TElXMLKeyInfoDSAData(true, FCryptoProviderManager, null);
								DSAItem.FDSAKeyMaterial.Assign(CertificateCopy.KeyMaterial);
								DSAItem.Update();
								this.Add(DSAItem);
								// Records the generated item on the X509 data; the item itself is
								// stored in FItems ahead of the X509 item.
								X509Item.FGeneratedKeyValue = DSAItem;
							}
							else if (CertificateCopy.PublicKeyAlgorithm == 24 ||
								CertificateCopy.PublicKeyAlgorithm == 26)
							{
								GOST2001Item = new TElXMLKeyInfoGOST2001Data(true, FCryptoProviderManager, null);
								GOST2001Item.FGOST2001KeyMaterial.Assign(CertificateCopy.KeyMaterial);
								GOST2001Item.Update();
								this.Add(GOST2001Item);
								X509Item.FGeneratedKeyValue = GOST2001Item;
							}
							else if (CertificateCopy.PublicKeyAlgorithm == 21)
							{
								ECItem = new TElXMLKeyInfoECData(true, FCryptoProviderManager, null);
								ECItem.FECKeyMaterial.Assign(CertificateCopy.KeyMaterial);
								this.Add(ECItem);
								X509Item.FGeneratedKeyValue = ECItem;
							}
							else if (CertificateCopy.PublicKeyAlgorithm == 0 || 
								CertificateCopy.PublicKeyAlgorithm == 12 || 
								CertificateCopy.PublicKeyAlgorithm == 11)
							{
								RSAItem = new TElXMLKeyInfoRSAData(true, FCryptoProviderManager, null);
								RSAItem.FRSAKeyMaterial.Assign(CertificateCopy.KeyMaterial);
								RSAItem.Update();
								this.Add(RSAItem);
								X509Item.FGeneratedKeyValue = RSAItem;
							}
						}
						finally
						{
							tmpObject = CertificateCopy;
							SBUtils.__Global.FreeAndNil(ref tmpObject);
							CertificateCopy = (SBX509.TElX509Certificate)tmpObject;
						}
					}
				}
				else if (KeyData is TElXMLKeyInfoPGPData)
				{
					((TElXMLKeyInfoPGPData)FKeyData).Update();
					// The public key comes from FPublicKey if set, otherwise from the public part
					// of a secret key or secret subkey.
					PGPPublicKey = null;
					if (((TElXMLKeyInfoPGPData)KeyData).FPublicKey != null)
						PGPPublicKey = ((TElXMLKeyInfoPGPData)KeyData).FPublicKey;
					else if (((TElXMLKeyInfoPGPData)KeyData).FSecretKey != null)
					{
						if (((TElXMLKeyInfoPGPData)KeyData).FSecretKey is SBPGPKeys.TElPGPSecretKey)
							PGPPublicKey = ((SBPGPKeys.TElPGPSecretKey)((TElXMLKeyInfoPGPData)KeyData).FSecretKey).PublicKey;
						else if (((TElXMLKeyInfoPGPData)KeyData).FSecretKey is SBPGPKeys.TElPGPSecretSubkey)
							PGPPublicKey = ((SBPGPKeys.TElPGPSecretSubkey)((TElXMLKeyInfoPGPData)KeyData).FSecretKey).PublicKey;
					}
					if (PGPPublicKey != null && ((TElXMLKeyInfoPGPData)FKeyData).IncludeKeyValue)
					{
						PublicKeyMaterial = PGPPublicKey.ExportKeyMaterial();
						if (PublicKeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial)
						{
							DSAItem = new TElXMLKeyInfoDSAData(true, FCryptoProviderManager, null);
							// The new item's own default material is freed and replaced by the
							// exported material, which the item then holds.
							tmpObject = DSAItem.FDSAKeyMaterial;
							SBUtils.__Global.FreeAndNil(ref tmpObject);
							DSAItem.FDSAKeyMaterial = (SBPublicKeyCrypto.TElDSAKeyMaterial)PublicKeyMaterial;
							DSAItem.Update();
							this.Add(DSAItem);
						}
						else if (PublicKeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)
						{
							RSAItem = new TElXMLKeyInfoRSAData(true, FCryptoProviderManager, null);
							tmpObject = RSAItem.FRSAKeyMaterial;
							SBUtils.__Global.FreeAndNil(ref tmpObject);
							RSAItem.FRSAKeyMaterial = (SBPublicKeyCrypto.TElRSAKeyMaterial)PublicKeyMaterial;
							RSAItem.Update();
							this.Add(RSAItem);
						}
						else
						{
							// Exported material that is neither DSA nor RSA is freed, since no
							// item takes it over.
							tmpObject = PublicKeyMaterial;
							SBUtils.__Global.FreeAndNil(ref tmpObject);
							PublicKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)tmpObject;
						}
					}
				}
			}

			// Added last, so any generated key-value item comes before the key data in list order
			// and in saved XML.
			this.Add(KeyData);
		}

		// properties
		public int Count { get { return GetCount(); } }
		/// <summary>
		/// Makes the indexer visible as Items to other .NET languages.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElXMLKeyInfoItem this[int Index] { get { return GetItems(Index); } }
		// the default indexed property as a method
		public TElXMLKeyInfoItem get_ItemsDefault(int Index) { return GetItems(Index); }
		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
		{
			get { return FCryptoProviderManager; }
			set { FCryptoProviderManager = value; }
		}

		/// <summary>
		/// Stored as given. LoadFromXML trims the text it reads, but this setter does not.
		/// </summary>
		public string KeyName
		{
			get
			{
				return FKeyName;
			}
			set
			{
				FKeyName = value;
			}
		}

		/// <summary>
		/// Written as the "Id" attribute on save; an empty or null value omits the attribute.
		/// </summary>
		public string ID
		{
			get
			{
				return FID;
			}
			set
			{
				FID = value;
			}
		}
	}
}
