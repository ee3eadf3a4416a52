/*
 * Holds the X509Data part of an XML signature key info: issuer/serial pairs, subject names,
 * subject key identifiers (SKIs), certificates and a CRL, each group switched on by one bit of
 * IncludeDataParams. LoadFromXML parses a ds:X509Data element into the internal lists and sets a
 * bit for each group it finds. SaveToXML writes back only the groups whose bits are set. Update
 * rebuilds the issuer, subject and SKI lists from Certificate or CertStorage, so it has to run
 * after those are assigned for the saved lists to reflect them. Destroy frees the lists, and frees
 * the certificate objects only when OwnResources is set.
 */
using System;
using SBUtils;
using SBLists;
using SBXMLDefs;
using SBXMLCore;
using SBCustomCertStorage;
using SBX509;
using SBRDN;
using SBStrUtils;
using SBXMLUtils;
using SBBaseClasses;
using SBCryptoProv;

namespace SBXMLSec
{
	public class TElXMLKeyInfoX509Data : TElXMLKeyInfoAsymmetricData
	{
		/// <summary>
		/// This is the single certificate used when CertStorage is null. LoadFromXML leaves a lone
		/// parsed certificate here and moves it into the storage once a second one arrives.
		/// </summary>
		protected internal TElX509Certificate FCertificate;
		protected internal TElCustomCertStorage FCertStorage;
		/// <summary>
		/// Bit mask choosing the groups SaveToXML writes: 1 issuer serials, 2 SKIs, 4 subject
		/// names, 8 certificates, 16 CRL. The constructors set 13 = 1 + 4 + 8.
		/// </summary>
		protected internal Int16 FIncludeDataParams;
		protected internal bool FIncludeKeyValue;
		/// <summary>
		/// Holds TElXMLIssuerSerial objects that this class frees in ClearIssuerSerials and
		/// Destroy.
		/// </summary>
		protected internal ArrayList FIssuerSerials;
		/// <summary>
		/// Holds TElRelativeDistinguishedName objects, one per X509SubjectName entry, freed in
		/// ClearSubjectRDNs.
		/// </summary>
		protected internal ArrayList FSubjectRDNs;
		protected internal TElByteArrayList FSKIs;
		/// <summary>
		/// Raw CRL bytes decoded from an X509CRL child, and empty when there is none.
		/// </summary>
		protected internal byte[] FCRLData;
		protected internal TElXMLKeyInfoData FGeneratedKeyValue;
		/// <summary>
		/// SaveToXML copies this onto each issuer serial just before writing it.
		/// </summary>
		protected internal bool FHexSerialNumber;

		/// <summary>
		/// Each entry is freed before the list is emptied, because clearing the list alone would
		/// only drop the references.
		/// </summary>
		protected internal void ClearIssuerSerials()
		{
			int i;
			int LastIndex;

			LastIndex = FIssuerSerials.Count - 1;
			for (i = 0; i <= LastIndex; i++)
			{
				(FIssuerSerials[i] as TElXMLIssuerSerial).Free();
				FIssuerSerials[i] = null;
			}
			FIssuerSerials.Clear();
		}

		protected internal void ClearSubjectRDNs()
		{
			int i;
			int LastIndex;

			LastIndex = FSubjectRDNs.Count - 1;
			for (i = 0; i <= LastIndex; i++)
			{
				(FSubjectRDNs[i] as TElRelativeDistinguishedName).Free();
				FSubjectRDNs[i] = null;
			}
			FSubjectRDNs.Clear();
		}

		/// <summary>
		/// Empties the parsed or derived groups and drops GeneratedKeyValue without freeing it.
		/// Certificate, CertStorage, IncludeDataParams and IncludeKeyValue are left as they are, so
		/// certificates loaded afterwards are added to whatever those already hold.
		/// </summary>
		protected internal void Clear()
		{
			TElXMLKeyInfoX509Data obj = this;

			obj.ClearIssuerSerials();
			obj.ClearSubjectRDNs();
			FSKIs.Clear();
			SBUtils.__Global.SetLength(ref FCRLData, 0);
			FGeneratedKeyValue = null;
		}

		protected internal int GetIssuerSerialCount()
		{
			int Result;

			Result = FIssuerSerials.Count;
			return Result;
		}

		protected internal int GetSubjectRDNCount()
		{
			int Result;

			Result = FSubjectRDNs.Count;
			return Result;
		}

		protected internal int GetSKICount()
		{
			int Result;

			Result = FSKIs.Count;
			return Result;
		}

		/// <summary>
		/// An element qualifies by local name X509Data plus either the xmldsig namespace or the
		/// prefix ds. Children are matched the same way, and unrecognised ones are skipped.
		/// </summary>
		public override void LoadFromXML(TElXMLDOMNode Element)
		{
			TElXMLKeyInfoX509Data obj = this;
			TElXMLDOMNode ChildElement;
			TElRelativeDistinguishedName RDN;
			TElXMLIssuerSerial IssuerSerial;
			byte[] DN = null;

			// Clear runs before the null check, so a failed load still leaves the lists empty.
			obj.Clear();
			if (Element == null)
				throw new EElXMLError(725003, "No XML element available.");
			if (((Element is TElXMLDOMElement) ? (Element.LocalName != "X509Data") : true) ||
				(Element.NamespaceURI != "http://www.w3.org/2000/09/xmldsig#" && Element.Prefix != "ds"))
			{
				throw new EElXMLError(725009, "Invalid XML element: expected {0}:{1} element", "ds",
					"X509Data");
			}
			// Flags start at zero so that only the groups actually present are written again by
			// SaveToXML. For example, one X509SubjectName and one X509Certificate child yield 4 |
			// 8 = 12.
			FIncludeDataParams = 0;
			try
			{
				for (ChildElement = Element.FirstChild;
					ChildElement != null;
					ChildElement = ChildElement.NextSibling)
				{
					if (ChildElement.NodeType == TXmlNodeType.xntElement &&
						(ChildElement.NamespaceURI == "http://www.w3.org/2000/09/xmldsig#" ||
						ChildElement.Prefix == "ds"))
					{
						TElX509Certificate Cert;

						if (ChildElement.LocalName == "X509IssuerSerial")
						{
							IssuerSerial = new TElXMLIssuerSerial();
							IssuerSerial.LoadFromXML(ChildElement as TElXMLDOMElement);
							// An issuer serial with neither an issuer name nor a serial number is
							// freed and discarded rather than stored.
							if ((IssuerSerial.IssuerRDN.Count > 0) ||
								(IssuerSerial.SerialNumber != null ? IssuerSerial.SerialNumber.Length : 0)
								> 0)
							{
								FIssuerSerials.Add(IssuerSerial);
								FIncludeDataParams = (Int16)(FIncludeDataParams | 1);
							}
							else
							{
								object tempRefObj = IssuerSerial;
								SBUtils.__Global.FreeAndNil(ref tempRefObj);
								IssuerSerial = (TElXMLIssuerSerial)tempRefObj;
							}
						}
						else
						{
							if (ChildElement.LocalName == "X509SubjectName")
							{
								RDN = new TElRelativeDistinguishedName();
								// The subject name text is trimmed and parsed into RDN attributes,
								// and text that yields no attributes is dropped.
								__Global.ExtractRDN(SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(ChildElement as TElXMLDOMElement)), RDN);
								if (RDN.Count > 0)
								{
									FSubjectRDNs.Add(RDN);
									FIncludeDataParams = (Int16)(FIncludeDataParams | 4);
								}
								else
								{
									object tempRefObj2 = RDN;
									SBUtils.__Global.FreeAndNil(ref tempRefObj2);
									RDN = (TElRelativeDistinguishedName)tempRefObj2;
								}
							}
							else
							{
								if (ChildElement.LocalName == "X509SKI")
								{
									// Empty base64 content is ignored and leaves bit 2 unset.
									DN =
										SBXMLUtils.__Global.ConvertFromBase64String(
											SBXMLUtils.__Global.GetStrictTextFromXMLElement(ChildElement as TElXMLDOMElement));
									if ((DN != null ? DN.Length : 0) > 0)
									{
										FSKIs.Add(DN);
										FIncludeDataParams = (Int16)(FIncludeDataParams | 2);
									}
								}
								else
								{
									if (ChildElement.LocalName == "X509Certificate")
									{
										DN =
											SBXMLUtils.__Global.ConvertFromBase64String(
												SBXMLUtils.__Global.GetStrictTextFromXMLElement(ChildElement as TElXMLDOMElement));
										if ((DN != null ? DN.Length : 0) > 0)
										{
											Cert = new TElX509Certificate(null);
											Cert.CryptoProviderManager = FCryptoProviderManager;
											// A certificate that fails to load is freed and the
											// exception propagates, leaving the children parsed
											// before it in place.
											try
											{
												Cert.LoadFromBuffer(DN, 0, DN != null? DN.Length : 0);
												FIncludeDataParams = (Int16)(FIncludeDataParams | 8);
											}
											catch (Exception)
											{
												object tempRefObj3 = Cert;
												SBUtils.__Global.FreeAndNil(ref tempRefObj3);
												Cert = (TElX509Certificate)tempRefObj3;
												throw;
											}
											// Parsed certificates are created here, so the object
											// now owns its certificate resources and Destroy will
											// free them.
											FOwnResources = true;
											// The first certificate goes to Certificate. When a
											// second arrives, a memory storage is created if
											// needed, the first is added to it and Certificate
											// becomes null, and every later one is added to the
											// storage. With three certificates, all three end up
											// in CertStorage; if CertStorage was already set, even
											// the first goes there.
											if (FCertificate != null)
											{
												if (FCertStorage == null)
												{
													FCertStorage = new TElMemoryCertStorage(null);
													FCertStorage.CryptoProviderManager = FCryptoProviderManager;
												}
												FCertStorage.Add(FCertificate, true);
												object tempRefObj4 = FCertificate;
												SBUtils.__Global.FreeAndNil(ref tempRefObj4);
												FCertificate = (TElX509Certificate)tempRefObj4;
												FCertStorage.Add(Cert, true);
												object tempRefObj5 = Cert;
												SBUtils.__Global.FreeAndNil(ref tempRefObj5);
												Cert = (TElX509Certificate)tempRefObj5;
											}
											else
											{
												if (FCertStorage == null)
													FCertificate = Cert;
												else
												{
													FCertStorage.Add(Cert, true);
													object tempRefObj6 = Cert;
													SBUtils.__Global.FreeAndNil(ref tempRefObj6);
													Cert = (TElX509Certificate)tempRefObj6;
												}
											}
										}
									}
									else
									{
										if (ChildElement.LocalName == "X509CRL")
										{
											// The last X509CRL child wins, and bit 16 is set even
											// when its content decodes to nothing.
											FCRLData =
												SBXMLUtils.__Global.ConvertFromBase64String(
													SBXMLUtils.__Global.GetStrictTextFromXMLElement(ChildElement as TElXMLDOMElement));
											FIncludeDataParams = (Int16)(FIncludeDataParams | 16);
										}
									}
								}
							}
						}
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref DN);

			}
		}

		/// <summary>
		/// Returns null when no group bit is set, so callers must handle an absent element.
		/// Otherwise children are written in the fixed order: issuer serials, SKIs, subject names,
		/// certificates, CRL.
		/// </summary>
		public override TElXMLDOMNode SaveToXML(TElXMLDOMDocument Document,
			TElXMLCustomFormatter Formatter = null)
		{
			TElXMLKeyInfoX509Data obj = this;
			TElXMLDOMElement Element;
			TElXMLDOMNode Result;
			int i;
			byte[] DN = null;
			string B64 = null;

			if (Document == null)
				throw new EElXMLError(725002, "No XML document available.");
			if (FIncludeDataParams == 0)
			{
				Result = null;
				return Result;
			}
			Result = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "X509Data");
			try
			{
				int LastIndex;

				if (((1 & obj.IncludeDataParams) > 0))
				{
					LastIndex = FIssuerSerials.Count - 1;
					for (i = 0; i <= LastIndex; i++)
					{
						(FIssuerSerials[i] as TElXMLIssuerSerial).HexSerialNumber = obj.HexSerialNumber;
						TElXMLCustomFormatter.AppendElement(Formatter, Result as TElXMLDOMElement,
							FIssuerSerials[i] as TElXMLIssuerSerial, Document);
					}
				}
				if (((2 & obj.IncludeDataParams) > 0))
				{
					LastIndex = FSKIs.Count - 1;
					for (i = 0; i <= LastIndex; i++)
					{
						Element = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "X509SKI");
						B64 = SBXMLUtils.__Global.ConvertToBase64String(FSKIs[i]);
						TElXMLCustomFormatter.AppendElementWithText(Formatter, Result as TElXMLDOMElement, Element,
							B64, 1);
					}
				}
				if (((4 & obj.IncludeDataParams) > 0))
				{
					LastIndex = FSubjectRDNs.Count - 1;
					for (i = 0; i <= LastIndex; i++)
					{
						Element = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "X509SubjectName");
						B64 = __Global.FormatRDN(FSubjectRDNs[i] as TElRelativeDistinguishedName);
						TElXMLCustomFormatter.AppendElementWithText(Formatter, Result as TElXMLDOMElement, Element,
							B64, 0);
					}
				}
				if (((8 & obj.IncludeDataParams) > 0))
				{
					// When a storage is present it is the only certificate source written, and
					// Certificate is not emitted separately even if it is absent from the storage.
					if (FCertStorage != null)
					{
						LastIndex = FCertStorage.Count - 1;
						for (i = 0; i <= LastIndex; i++)
						{
							Element = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#",
								"X509Certificate");
							// Copies CertificateSize bytes of the certificate binary into a buffer
							// of that length, then base64-encodes it.
							SBUtils.__Global.SetLength(ref DN, (int)FCertStorage[i].CertificateSize);
							SBUtils.__Global.SBMove(FCertStorage[i].CertificateBinary, 0, DN, 0, (int)FCertStorage[i].CertificateSize);
							B64 = SBXMLUtils.__Global.ConvertToBase64String(DN);
							TElXMLCustomFormatter.AppendElementWithText(Formatter, Result as TElXMLDOMElement,
								Element, B64, 1);
						}
					}
					else
					{
						if (FCertificate != null)
						{
							Element = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#",
								"X509Certificate");
							SBUtils.__Global.SetLength(ref DN, (int)obj.Certificate.CertificateSize);
							SBUtils.__Global.SBMove(obj.Certificate.CertificateBinary, 0, DN, 0, (int)obj.Certificate.CertificateSize);
							B64 = SBXMLUtils.__Global.ConvertToBase64String(DN);
							TElXMLCustomFormatter.AppendElementWithText(Formatter, Result as TElXMLDOMElement,
								Element, B64, 1);
						}
					}
				}
				if (((16 & obj.IncludeDataParams) > 0))
				{
					// Bit 16 alone does not produce an element, because an empty CRL buffer is
					// skipped.
					if ((obj.CRLData != null ? obj.CRLData.Length : 0) > 0)
					{
						Element = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "X509CRL");
						B64 = SBXMLUtils.__Global.ConvertToBase64String(FCRLData);
						TElXMLCustomFormatter.AppendElementWithText(Formatter, Result as TElXMLDOMElement, Element,
							B64, 1);
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref DN);
				SBUtils.__Global.ReleaseString(ref B64);
			}
			return Result;
		}

		/// <summary>
		/// Valid indexes run from 0 to IssuerSerialCount - 1, and anything else raises EElXMLError
		/// 724995.
		/// </summary>
		public TElRelativeDistinguishedName GetIssuerRDNs(int Index)
		{
			TElRelativeDistinguishedName Result;
			TElXMLKeyInfoX509Data obj = this;

			if (Index >= 0 && Index < obj.IssuerSerialCount)
				Result = (FIssuerSerials[Index] as TElXMLIssuerSerial).IssuerRDN;
			else
				throw new EElXMLError(724995, "Index out of bounds ({0}).", Index);
			return Result;
		}

		/// <summary>
		/// Uses the same bounds rule as GetIssuerRDNs, over the issuer serial list.
		/// </summary>
		public byte[] GetSerialNumbers(int Index)
		{
			byte[] Result;
			TElXMLKeyInfoX509Data obj = this;

			if (Index >= 0 && Index < obj.IssuerSerialCount)
				Result = (FIssuerSerials[Index] as TElXMLIssuerSerial).SerialNumber;
			else
				throw new EElXMLError(724995, "Index out of bounds ({0}).", Index);
			return Result;
		}

		public TElRelativeDistinguishedName GetSubjectRDNs(int Index)
		{
			TElRelativeDistinguishedName Result;
			TElXMLKeyInfoX509Data obj = this;

			if (Index >= 0 && Index < obj.SubjectRDNCount)
				Result = FSubjectRDNs[Index] as TElRelativeDistinguishedName;
			else
				throw new EElXMLError(724995, "Index out of bounds ({0}).", Index);
			return Result;
		}

		/// <summary>
		/// Bounds are checked against SKICount, which can differ from the other counts because SKIs
		/// are added only for non-empty X509SKI children or for certificates whose extensions pass
		/// the test in Update.
		/// </summary>
		public byte[] GetSKIs(int Index)
		{
			byte[] Result;
			TElXMLKeyInfoX509Data obj = this;

			if (Index >= 0 && Index < obj.SKICount)
				Result = FSKIs[Index];
			else
				throw new EElXMLError(724995, "Index out of bounds ({0}).", Index);
			return Result;
		}

		/// <summary>
		/// Issuer serials, subject names and certificates (13) are included by default, but not
		/// SKIs or the CRL. Both constructors set the same defaults.
		/// </summary>
		public TElXMLKeyInfoX509Data(bool OwnResources)
			: base(OwnResources)
		{
			FIncludeDataParams = 13;
			FIncludeKeyValue = true;
			FIssuerSerials = new ArrayList();
			FSubjectRDNs = new ArrayList();
			FSKIs = new TElByteArrayList();
			SBUtils.__Global.SetLength(ref FCRLData, 0);
			FHexSerialNumber = false;
			FCertificate = null;
			FCertStorage = null;
			FGeneratedKeyValue = null;
		}

		public TElXMLKeyInfoX509Data(bool AOwnResources, TElCustomCryptoProviderManager Manager,
			TElCustomCryptoProvider Prov)
			: base(AOwnResources, Manager, Prov)
		{
			FIncludeDataParams = 13;
			FIncludeKeyValue = true;
			FIssuerSerials = new ArrayList();
			FSubjectRDNs = new ArrayList();
			FSKIs = new TElByteArrayList();
			SBUtils.__Global.SetLength(ref FCRLData, 0);
			FHexSerialNumber = false;
			FCertificate = null;
			FCertStorage = null;
			FGeneratedKeyValue = null;
		}

		/// <summary>
		/// Certificate and CertStorage are freed only when OwnResources is true, which LoadFromXML
		/// forces after parsing a certificate. Otherwise the references are just dropped. The lists
		/// and their entries are freed in every case before base.Destroy runs.
		/// </summary>
		public override void Destroy()
		{
			TElXMLKeyInfoX509Data obj = this;

			object tempRefObj;

			if (obj.OwnResources)
			{
				tempRefObj = FCertificate;
				SBUtils.__Global.FreeAndNil(ref tempRefObj);
				FCertificate = (TElX509Certificate)tempRefObj;
				tempRefObj = FCertStorage;
				SBUtils.__Global.FreeAndNil(ref tempRefObj);
				FCertStorage = (TElCustomCertStorage)tempRefObj;
			}
			else
			{
				FCertificate = null;
				FCertStorage = null;
			}
			obj.ClearIssuerSerials();
			tempRefObj = FIssuerSerials;
			SBUtils.__Global.FreeAndNil(ref tempRefObj);
			FIssuerSerials = (ArrayList)tempRefObj;
			obj.ClearSubjectRDNs();
			tempRefObj = FSubjectRDNs;
			SBUtils.__Global.FreeAndNil(ref tempRefObj);
			FSubjectRDNs = (ArrayList)tempRefObj;
			tempRefObj = FSKIs;
			SBUtils.__Global.FreeAndNil(ref tempRefObj);
			FSKIs = (TElByteArrayList)tempRefObj;
			SBUtils.__Global.ReleaseArray(ref FCRLData);
			FGeneratedKeyValue = null;
			base.Destroy();
		}

		/// <summary>
		/// Replaces the issuer serial, subject name and SKI lists with entries taken from
		/// CertStorage, or from Certificate when there is no storage, and also empties CRLData.
		/// IncludeDataParams is not changed, so SKIs filled in here are written only if bit 2 is
		/// set.
		/// </summary>
		public void Update()
		{
			TElXMLKeyInfoX509Data obj = this;
			TElXMLIssuerSerial IssuerSerial;
			TElRelativeDistinguishedName RDN;

			obj.Clear();
			if (FCertStorage != null)
			{
				// With a storage set, a separately assigned Certificate must also be in it;
				// otherwise error 725762 is raised after the lists have already been cleared.
				if ((FCertificate != null) && (FCertStorage.IndexOf(FCertificate) < 0))
				{
					throw new EElXMLSecurityError(725762,
						"Signing Certificate not present in the Certificate Storage");
				}
				int i;
				int LastIndex;

				LastIndex = FCertStorage.Count - 1;
				for (i = 0; i <= LastIndex; i++)
				{
					IssuerSerial = new TElXMLIssuerSerial();
					// Issuer names and serial numbers are copied through Assign and CloneArray
					// rather than taking the certificate's objects.
					IssuerSerial.IssuerRDN.Assign(FCertStorage[i].IssuerRDN);
					IssuerSerial.SerialNumber = SBUtils.__Global.CloneArray(FCertStorage[i].SerialNumber);
					FIssuerSerials.Add(IssuerSerial);
					RDN = new TElRelativeDistinguishedName();
					RDN.Assign(FCertStorage[i].SubjectRDN);
					FSubjectRDNs.Add(RDN);
					// An SKI entry is added only when bit value 2 of the extensions' Included mask
					// is set, so SKICount can be smaller than the certificate count.
					if (((2 & FCertStorage[i].Extensions.Included) > 0))
						FSKIs.Add(FCertStorage[i].Extensions.SubjectKeyIdentifier.KeyIdentifier);
				}
			}
			else
			{
				if (FCertificate != null)
				{
					IssuerSerial = new TElXMLIssuerSerial();
					IssuerSerial.IssuerRDN.Assign(obj.Certificate.IssuerRDN);
					IssuerSerial.SerialNumber = SBUtils.__Global.CloneArray(obj.Certificate.SerialNumber);
					FIssuerSerials.Add(IssuerSerial);
					RDN = new TElRelativeDistinguishedName();
					RDN.Assign(obj.Certificate.SubjectRDN);
					FSubjectRDNs.Add(RDN);
					if (((2 & obj.Certificate.Extensions.Included) > 0))
					{
						FSKIs.Add(obj.Certificate.Extensions.SubjectKeyIdentifier.KeyIdentifier);
					}
				}
			}
		}

		/// <summary>
		/// Any Int16 is accepted without checking, and SaveToXML ignores bits other than 1, 2, 4, 8
		/// and 16.
		/// </summary>
		public Int16 IncludeDataParams
		{
			get
			{
				return FIncludeDataParams;
			}
			set
			{
				FIncludeDataParams = value;
			}
		}

		public bool IncludeKeyValue
		{
			get
			{
				return FIncludeKeyValue;
			}
			set
			{
				FIncludeKeyValue = value;
			}
		}

		/// <summary>
		/// Setting this does not rebuild the lists; Update has to be called afterwards.
		/// </summary>
		public TElX509Certificate Certificate
		{
			get
			{
				return FCertificate;
			}
			set
			{
				FCertificate = value;
			}
		}

		/// <summary>
		/// As with Certificate, assigning a storage leaves the lists unchanged until Update runs.
		/// </summary>
		public TElCustomCertStorage CertStorage
		{
			get
			{
				return FCertStorage;
			}
			set
			{
				FCertStorage = value;
			}
		}


		public bool HexSerialNumber
		{
			get
			{
				return FHexSerialNumber;
			}
			set
			{
				FHexSerialNumber = value;
			}
		}


		public int IssuerSerialCount
		{
			get
			{
				TElXMLKeyInfoX509Data obj = this;

				return obj.GetIssuerSerialCount();
			}
		}


		public int SubjectRDNCount
		{
			get
			{
				TElXMLKeyInfoX509Data obj = this;

				return obj.GetSubjectRDNCount();
			}
		}


		public int SKICount
		{
			get
			{
				TElXMLKeyInfoX509Data obj = this;

				return obj.GetSKICount();
			}
		}

		/// <summary>
		/// Exposed as an indexer named IssuerRDNs that delegates to GetIssuerRDNs and its bounds
		/// check.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("IssuerRDNs")]
		public TElRelativeDistinguishedName this[int Index]
		{
			get
			{
				TElXMLKeyInfoX509Data obj = this;

				return obj.GetIssuerRDNs(Index);
			}
		}

		/// <summary>
		/// These SpecialName methods look like indexed-property getters, and each forwards to its
		/// bounds-checked Get method.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public byte[] get_SerialNumbers(int Index)
		{
			TElXMLKeyInfoX509Data obj = this;

			return obj.GetSerialNumbers(Index);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public TElRelativeDistinguishedName get_SubjectRDNs(int Index)
		{
			TElXMLKeyInfoX509Data obj = this;

			return obj.GetSubjectRDNs(Index);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public byte[] get_SKIs(int Index)
		{
			TElXMLKeyInfoX509Data obj = this;

			return obj.GetSKIs(Index);
		}

		public byte[] CRLData
		{
			get
			{
				return FCRLData;
			}
		}

		public TElXMLKeyInfoData GeneratedKeyValue
		{
			get
			{
				return FGeneratedKeyValue;
			}
		}

		public override TElXMLKeyInfoData.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		new public class MetaClass : TElXMLKeyInfoAsymmetricData.MetaClass
		{

			new public static readonly MetaClass Instance = new MetaClass();


			protected MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElXMLKeyInfoX509Data);
			}

			public override object @new(bool OwnResources)
			{
				return new TElXMLKeyInfoX509Data(OwnResources);
			}

			public override object @new(bool AOwnResources, TElCustomCryptoProviderManager Manager,
				TElCustomCryptoProvider Prov)
			{
				return new TElXMLKeyInfoX509Data(AOwnResources, Manager, Prov);
			}

		}
	}
}
