/*
 * Models XAdES elements that identify a certificate, CRL or OCSP response by its digest, plus a
 * commitment-type qualifier and an owning list of timestamps. Each element class reads its
 * children from a DOM element by looking them up by name in its own namespace. It writes them back
 * by appending them through a formatter to the element that the base SaveToXML produces. Its
 * IsMatch tests a real certificate, CRL or OCSP response against the stored digest and
 * identifiers. Child objects are owned: Destroy frees them before calling the base, and Clear
 * resets or frees them.
 */
using System;
using System.Runtime.CompilerServices;

using SBUtils;

namespace SBXMLAdES
{
	/// <summary>
	/// Certificate reference made of a digest of the whole certificate, an issuer/serial pair and
	/// an optional URI attribute. The URI attribute is blocked when FVersion is 1.
	/// </summary>
	public class TElXMLCertID : TElXMLAdESElement
	{
		/// <summary>
		/// Created in the constructor and freed only in Destroy, so the CertDigest property never
		/// returns null while the object is alive.
		/// </summary>
		protected TElXMLDigestAlgAndValue FCertDigest;
		protected SBXMLSec.TElXMLIssuerSerial FIssuerSerial;
		/// <summary>
		/// Holds the value of the URI attribute. It stays empty for FVersion 1 because SetURI
		/// rejects it and LoadFromXML ignores it.
		/// </summary>
		protected string FURI;
		/// <summary>
		/// Uses the one-argument constructor, so the copy gets the default name "Cert" and
		/// SupportedV141 false, whatever name this instance was built with.
		/// </summary>
		protected override TElXMLAdESElement CreateInstance(short AVersion)
		{
			TElXMLAdESElement result = new TElXMLCertID(AVersion);
			return result;
		}
		/// <summary>
		/// Throws before assigning when FVersion is 1, so the field keeps its old value on a
		/// rejected set.
		/// </summary>
		protected void SetURI(string Value)
		{
			if (FVersion == 1)
			{
				throw new SBXMLDefs.EElXMLAdESError(726278, "Property not supported in specified XAdES version.");
			}
			FURI = Value;
		}
		
		public TElXMLCertID(short AVersion) : this(AVersion, "Cert", false)
		{
		}
		
		public TElXMLCertID(short AVersion, string AName) : this(AVersion, AName, false)
		{
		}
		
		/// <summary>
		/// Both children are built here with the same version and namespace as this element,
		/// because LoadFromXML and SaveToXML use them without null checks.
		/// </summary>
		public TElXMLCertID(short AVersion, string AName, bool SupportedV141) : base(AVersion, AName, SupportedV141)
		{
			FCertDigest = new TElXMLDigestAlgAndValue(AVersion, "CertDigest");
			FIssuerSerial = new SBXMLSec.TElXMLIssuerSerial("IssuerSerial", FNamespaceURI, "");
			FURI = SBXMLDefs.__Global.EmptyXMLString;
		}

		/// <summary>
		/// Owned children are freed first and base.Destroy runs last, so the base tears down after
		/// the fields that depend on it are gone.
		/// </summary>
		public override void Destroy()
		{
			object tempObject1 = FIssuerSerial;
			SBUtils.__Global.FreeAndNil(ref tempObject1);
            FIssuerSerial = ((SBXMLSec.TElXMLIssuerSerial)tempObject1);
			object tempObject2 = FCertDigest;
			SBUtils.__Global.FreeAndNil(ref tempObject2);
            FCertDigest = ((TElXMLDigestAlgAndValue)tempObject2);
			SBUtils.__Global.ReleaseString(ref FURI);
			base.Destroy();
		}
		
		/// <summary>
		/// Always throws, so callers cannot copy a certificate reference through Assign.
		/// </summary>
		public override void Assign(TElXMLAdESElement Source)
		{
			throw new SBXMLDefs.EElXMLAdESError("Not implemented");
		}
		
		/// <summary>
		/// Children are cleared in place rather than freed, so the CertDigest and IssuerSerial
		/// properties stay usable after Clear.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			FCertDigest.Clear();
			FIssuerSerial.Clear();
			FURI = SBXMLDefs.__Global.EmptyXMLString;
		}
		
		/// <summary>
		/// Only the digest and the issuer/serial decide emptiness; a reference that has just a URI
		/// still counts as empty.
		/// </summary>
		public override bool IsEmpty()
		{
			bool result = FCertDigest.IsEmpty() && FIssuerSerial.IsEmpty();
			return result;
		}
		
		/// <summary>
		/// A missing CertDigest or IssuerSerial child is skipped, and that child keeps whatever it
		/// held before, so call Clear first to load into a fresh state.
		/// </summary>
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			if (FVersion == 1)
			{
				FURI = "";
			}
			else
			{
				FURI = Element["URI"];
			}
			SBXMLCore.TElXMLDOMElement tempObject = SBXMLSec.__Global.FindChildElementXAdES(Element, "CertDigest", FNamespaceURI);
			if (tempObject != null)
			{
				FCertDigest.LoadFromXML(tempObject);
			}
			tempObject = SBXMLSec.__Global.FindChildElementXAdES(Element, "IssuerSerial", FNamespaceURI);
			if (tempObject != null)
			{
				FIssuerSerial.LoadFromXML(tempObject);
			}
		}
		
		/// <summary>
		/// URI is written only for versions other than 1 and only when it is non-empty. The digest
		/// and the issuer/serial are always appended in that order.
		/// </summary>
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement result = base.SaveToXML(Document, Formatter);
			if (FVersion != 1 && FURI != null && FURI.Length > 0)
			{
				result["URI"] = FURI;
			}
			SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, result, FCertDigest, Document);
			SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, result, FIssuerSerial, Document);
			return result;
		}
		
		/// <summary>
		/// Strict matching: equal to IsMatch(Cert, false), so an empty stored serial number never
		/// matches.
		/// </summary>
		public bool IsMatch(SBX509.TElX509Certificate Cert)
		{
			bool IsMatchRet;
			IsMatchRet = IsMatch(Cert, false);
			return IsMatchRet;
		}
		
		/// <summary>
		/// Returns true only when the certificate's digest equals CertDigest.DigestValue and its
		/// issuer RDN matches loosely. The serial numbers must also be equal, unless LiberalMode is
		/// set and the stored serial is empty. A null certificate returns false.
		/// </summary>
		public bool IsMatch(SBX509.TElX509Certificate Cert, bool LiberalMode)
		{
			SBHashFunction.TElHashFunction vHash = default(SBHashFunction.TElHashFunction);
            byte[] tmpCert; byte[] tmpCertSerial;
			bool result = false;
            if (Cert == null)
				return result;
            // SHA-1 and MD5 digests come straight from the certificate's own hash getters and are
            // turned into 20-byte and 16-byte arrays. Any other algorithm URI is hashed below over
            // the raw certificate bytes.
            if (CertDigest.DigestMethod == "http://www.w3.org/2000/09/xmldsig#sha1")
            {
                tmpCert = SBUtils.__Global.DigestToBinary160(Cert.GetHashSHA1());
                if (!SBUtils.__Global.CompareMem(CertDigest.DigestValue, tmpCert))
                {
                    SBUtils.__Global.ReleaseArray(ref tmpCert);
					return result;
                }
                SBUtils.__Global.ReleaseArray(ref tmpCert);
            }
            else if (CertDigest.DigestMethod == "http://www.w3.org/2001/04/xmldsig-more#md5")
            {
                tmpCert = SBUtils.__Global.DigestToBinary128(Cert.GetHashMD5());
                if (!SBUtils.__Global.CompareMem(CertDigest.DigestValue, tmpCert))
                {
                    SBUtils.__Global.ReleaseArray(ref tmpCert);
					return result;
                }
                SBUtils.__Global.ReleaseArray(ref tmpCert);
            }
			else
			{
				// The URI is mapped to a hash algorithm, and the first CertificateSize bytes of
				// CertificateBinary are hashed. The hash object is freed in finally, even when the
				// comparison returns early.
				try
				{
					vHash = new SBHashFunction.TElHashFunction(SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.URIToDigestMethod(CertDigest.DigestMethod)), (SBCryptoProv.TElCustomCryptoProvider)null);
					try
					{
						vHash.Update(Cert.CertificateBinary, 0, Cert.CertificateSize);
						tmpCert = vHash.Finish();
						if (!SBUtils.__Global.CompareMem(CertDigest.DigestValue, tmpCert))
						{
							SBUtils.__Global.ReleaseArray(ref tmpCert);
							return result;
						}
						SBUtils.__Global.ReleaseArray(ref tmpCert);
					}
					finally
					{
						object tempObject = vHash;
						SBUtils.__Global.FreeAndNil(ref tempObject);
						vHash = ((SBHashFunction.TElHashFunction)tempObject);
					}
				}
                catch (Exception E)
				{
                    // Any exception from building or running the hash goes to the default handler.
                    // If the handler returns true the exception is rethrown; otherwise the match
                    // simply fails.
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
						throw;
					return result;
				}
			}
			// The issuer check is reached only after the digest has matched. An issuer mismatch
			// leaves result false without comparing serials.
			if (SBRDN.__Global.NonstrictCompareRDNAsStrings(IssuerSerial.IssuerRDN, Cert.IssuerRDN))
			{
				// Example: a loaded reference with no serial number matches a certificate from the
				// same issuer in liberal mode, but fails in strict mode because an empty serial
				// never equals a real one.
				if ((IssuerSerial.SerialNumber == null || IssuerSerial.SerialNumber.Length == 0) && LiberalMode)
					result = true;
				else
				{
					// Both serials go through ToCryptoBinary before CompareContent, so the two
					// sides are compared in the same form.
					tmpCert = SBXMLSec.__Global.ToCryptoBinary(Cert.SerialNumber);
					tmpCertSerial = SBXMLSec.__Global.ToCryptoBinary(IssuerSerial.SerialNumber);
					if (SBUtils.__Global.CompareContent(tmpCert, tmpCertSerial))
						result = true;
					SBUtils.__Global.ReleaseArray(ref tmpCert);
					SBUtils.__Global.ReleaseArray(ref tmpCertSerial);
				}
			}
			return result;
		}
		
		public TElXMLDigestAlgAndValue CertDigest{
			get { return FCertDigest; }
		}
		
		public SBXMLSec.TElXMLIssuerSerial IssuerSerial{
			get { return FIssuerSerial; }
		}
		
		public string URI{
			get { return FURI; }
			set { SetURI(value); }
		}
		
		#region Metaclass
		public class MetaClass : TElXMLAdESElement.MetaClass
		{
			public static readonly MetaClass Instance;
			protected MetaClass()
			{
			}
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElXMLCertID);
			}

			public object @new(short AVersion)
			{
				return new TElXMLCertID(AVersion);
			}

			public object @new(short AVersion, string AName)
			{
				return new TElXMLCertID(AVersion, AName);
			}

            public override object @new(short AVersion, string AName, bool SupportedV141)
			{
				return new TElXMLCertID(AVersion, AName, SupportedV141);
			}
		}
		public override TElXMLAdESElement.MetaClass GetMetaClass() 
		{
			return TElXMLCertID.MetaClass.Instance;
		}
		
		#endregion
	}
	
	/// <summary>
	/// Variant of the certificate reference that stores the issuer/serial as raw bytes carried in a
	/// base64 IssuerSerialV2 child, instead of an issuer/serial object.
	/// </summary>
	public class TElXMLCertIDV2 : TElXMLAdESElement
	{
		protected TElXMLDigestAlgAndValue FCertDigest;
		/// <summary>
		/// Raw issuer/serial bytes. They are set to zero length on construction and on Clear, and
		/// the IssuerSerialV2 property replaces the array without copying it.
		/// </summary>
		protected byte[] FIssuerSerialV2;
		protected string FURI;
		protected override TElXMLAdESElement CreateInstance(short AVersion)
		{
			TElXMLAdESElement result = new TElXMLCertIDV2(AVersion);
			return result;
		}
		
		
		public TElXMLCertIDV2(short AVersion) : this(AVersion, "Cert", false)
		{
		}
		
		public TElXMLCertIDV2(short AVersion, string AName) : this(AVersion, AName, false)
		{
		}
		
		public TElXMLCertIDV2(short AVersion, string AName, bool SupportedV141) : base(AVersion, AName, SupportedV141)
		{
			FCertDigest = new TElXMLDigestAlgAndValue(AVersion, "CertDigest");
			SBUtils.__Global.SetLength(ref FIssuerSerialV2, 0);
			FURI = SBXMLDefs.__Global.EmptyXMLString;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FIssuerSerialV2);
			object tempObject = FCertDigest;
			SBUtils.__Global.FreeAndNil(ref tempObject);
            FCertDigest = ((TElXMLDigestAlgAndValue)tempObject);
			SBUtils.__Global.ReleaseString(ref FURI);
			base.Destroy();
		}
		
		public override void Assign(TElXMLAdESElement Source)
		{
			throw new SBXMLDefs.EElXMLAdESError("Not implemented");
		}
		
		public override void Clear()
		{
			base.Clear();
			FCertDigest.Clear();
			SBUtils.__Global.SetLength(ref FIssuerSerialV2, 0);
			FURI = SBXMLDefs.__Global.EmptyXMLString;
		}
		
		public override bool IsEmpty()
		{
			// A null array and a zero-length array both count as empty, and the URI is not
			// considered.
			bool result = FCertDigest.IsEmpty() && (FIssuerSerialV2 == null || FIssuerSerialV2.Length == 0);
			return result;
		}
		
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			// Unlike TElXMLCertID, the URI attribute is read whatever the version is, and the URI
			// setter performs no version check.
			FURI = Element["URI"];
			SBXMLCore.TElXMLDOMElement tempObject = SBXMLSec.__Global.FindChildElementXAdES(Element, "CertDigest", FNamespaceURI);
			if (tempObject != null)
			{
				FCertDigest.LoadFromXML(tempObject);
			}
			tempObject = SBXMLSec.__Global.FindChildElementXAdES(Element, "IssuerSerialV2", FNamespaceURI);
			if (tempObject != null)
			{
				// The element text is read and base64-decoded into a new array that replaces the
				// old one; the old array is not released here.
				FIssuerSerialV2 = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement(tempObject));
			}
		}
		
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement result = base.SaveToXML(Document, Formatter);
            SBXMLCore.TElXMLDOMElement tempElem;
            string base64str;
			if (FURI != null && FURI.Length > 0)
			{
				result["URI"] = FURI;
			}
			SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, result, FCertDigest, Document);
			// IssuerSerialV2 is written only when bytes are present. It is built as a new
			// namespaced element whose text is the base64 form of the stored bytes.
			if (FIssuerSerialV2 != null && FIssuerSerialV2.Length > 0)
			{
				tempElem = Document.CreateElementNS(FNamespaceURI, "IssuerSerialV2");
				base64str = SBXMLUtils.__Global.ConvertToBase64String(FIssuerSerialV2);
				SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, result, tempElem, base64str, 1);
			}
			return result;
		}
		
		/// <summary>
		/// Compares only the certificate's digest with CertDigest, using the same three algorithm
		/// branches and exception handling as TElXMLCertID.IsMatch. IssuerSerialV2 and URI play no
		/// part in the result.
		/// </summary>
		public bool IsMatch(SBX509.TElX509Certificate Cert)
		{
			SBHashFunction.TElHashFunction vHash = default(SBHashFunction.TElHashFunction);
            byte[] sha1; byte[] md5; byte[] tmpCert;
			bool result = false;
            if (Cert == null)
				return result;
            if (CertDigest.DigestMethod == "http://www.w3.org/2000/09/xmldsig#sha1")
            {
                sha1 = SBUtils.__Global.DigestToBinary160(Cert.GetHashSHA1());
                if (!SBUtils.__Global.CompareMem(CertDigest.DigestValue, sha1))
                {
                    SBUtils.__Global.ReleaseArray(ref sha1);
					return result;
                }
                SBUtils.__Global.ReleaseArray(ref sha1);
            }
            else if (CertDigest.DigestMethod == "http://www.w3.org/2001/04/xmldsig-more#md5")
            {
                md5 = SBUtils.__Global.DigestToBinary128(Cert.GetHashMD5());
                if (!SBUtils.__Global.CompareMem(CertDigest.DigestValue, md5))
                {
                    SBUtils.__Global.ReleaseArray(ref md5);
					return result;
                }
                SBUtils.__Global.ReleaseArray(ref md5);
            }
			else
			{
				try
				{
					vHash = new SBHashFunction.TElHashFunction(SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.URIToDigestMethod(CertDigest.DigestMethod)), (SBCryptoProv.TElCustomCryptoProvider)null);
					try
					{
						vHash.Update(Cert.CertificateBinary, 0, Cert.CertificateSize);
                        tmpCert = vHash.Finish();
						if (!SBUtils.__Global.CompareMem(CertDigest.DigestValue, tmpCert))
						{
							SBUtils.__Global.ReleaseArray(ref tmpCert);
							return result;
						}
						SBUtils.__Global.ReleaseArray(ref tmpCert);
					}
					finally
					{
						object tempObject = vHash;
						SBUtils.__Global.FreeAndNil(ref tempObject);
						vHash = ((SBHashFunction.TElHashFunction)tempObject);
					}
				}
                catch (Exception E)
				{
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
						throw;
					return result;
				}
			}
			// Reached only when the digest comparison did not return early.
			result = true;
			return result;
		}
		
		public TElXMLDigestAlgAndValue CertDigest{
			get { return FCertDigest; }
		}
		
		public byte[] IssuerSerialV2{
			get { return FIssuerSerialV2; }
			set { FIssuerSerialV2 = value; }
		}
		
		public string URI{
			get { return FURI; }
			set { FURI = value; }
		}
		
		#region Metaclass
		public class MetaClass : TElXMLAdESElement.MetaClass
		{
			public static readonly MetaClass Instance;
			protected MetaClass()
			{
			}
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElXMLCertIDV2);
			}

			public object @new(short AVersion)
			{
				return new TElXMLCertIDV2(AVersion);
			}

			public object @new(short AVersion, string AName)
			{
				return new TElXMLCertIDV2(AVersion, AName);
			}

            public override object @new(short AVersion, string AName, bool SupportedV141)
			{
				return new TElXMLCertIDV2(AVersion, AName, SupportedV141);
			}
		}
		public override TElXMLAdESElement.MetaClass GetMetaClass() 
		{
			return TElXMLCertIDV2.MetaClass.Instance;
		}
		
		#endregion
	}
	
	/// <summary>
	/// CRL reference made of a digest of the encoded CRL and an optional CRL identifier holding the
	/// issuer.
	/// </summary>
	public class TElXMLCRLRef : TElXMLAdESElement
	{
		protected TElXMLDigestAlgAndValue FDigestAlgAndValue;
		protected TElXMLCRLIdentifier FCRLIdentifier;
		/// <summary>
		/// Creates the identifier on first access, so the CRLIdentifier property, LoadFromXML and
		/// IsMatch never see null. SaveToXML and IsEmpty read the field directly and treat null as
		/// absent.
		/// </summary>
		protected TElXMLCRLIdentifier GetCRLIdentifier()
		{
			if (FCRLIdentifier == null)
				FCRLIdentifier = new TElXMLCRLIdentifier(FVersion);
			TElXMLCRLIdentifier result = FCRLIdentifier;
			return result;
		}
		
		public TElXMLCRLRef(short AVersion) : this(AVersion, "CRLRef", false)
		{
		}
		
		public TElXMLCRLRef(short AVersion, string AName) : this(AVersion, AName, false)
		{
		}
		
		public TElXMLCRLRef(short AVersion, string AName, bool SupportedV141) : base(AVersion, AName, SupportedV141)
		{
			// The digest is created eagerly and is always present. The identifier starts as null
			// and is created lazily by GetCRLIdentifier.
			FDigestAlgAndValue = new TElXMLDigestAlgAndValue(AVersion);
			FCRLIdentifier = null;
		}

		public override void Destroy()
		{
			object tempObject1 = FDigestAlgAndValue;
			SBUtils.__Global.FreeAndNil(ref tempObject1);
            FDigestAlgAndValue = ((TElXMLDigestAlgAndValue)tempObject1);
			object tempObject2 = FCRLIdentifier;
			SBUtils.__Global.FreeAndNil(ref tempObject2);
            FCRLIdentifier = ((TElXMLCRLIdentifier)tempObject2);
			base.Destroy();
		}
		
		public override void Assign(TElXMLAdESElement Source)
		{
			throw new SBXMLDefs.EElXMLAdESError("Not implemented");
		}
		
		public override void Clear()
		{
			base.Clear();
			FDigestAlgAndValue.Clear();
			object tempObject = FCRLIdentifier;
			// The identifier is freed rather than cleared. The next read of CRLIdentifier rebuilds
			// a fresh one through GetCRLIdentifier.
			SBUtils.__Global.FreeAndNil(ref tempObject);
            FCRLIdentifier = ((TElXMLCRLIdentifier)tempObject);
		}
		
		public override bool IsEmpty()
		{
			// A null identifier counts as empty, so a reference whose identifier was never created
			// is empty when its digest is empty.
			bool result = FDigestAlgAndValue.IsEmpty() && ((FCRLIdentifier != null) ? FCRLIdentifier.IsEmpty() : true);
			return result;
		}
		
		/// <summary>
		/// Returns true only when the digest of the CRL's saved encoding equals the stored digest
		/// value and the issuer in CRLIdentifier matches the CRL issuer loosely. A null CRL returns
		/// false.
		/// </summary>
		public bool IsMatch(SBCRL.TElAbstractCRL ACRL)
		{
			byte[] Buffer = null;
			int BufSize;
			SBRDN.TElRelativeDistinguishedName CRLIssuer;
			bool result = false;
            if (ACRL == null)
				return result;
			try
			{
				BufSize = 0;
				// The first SaveToBuffer call, made with size zero, is used to learn the size; the
				// buffer is then sized and the CRL is saved again. The second SetLength trims the
				// buffer to the size that the call reports.
				ACRL.SaveToBuffer(ref Buffer, ref BufSize);
				SBUtils.__Global.SetLength(ref Buffer, BufSize);
				ACRL.SaveToBuffer(ref Buffer, ref BufSize);
				SBUtils.__Global.SetLength(ref Buffer, BufSize);
                // Buffer is replaced by its digest, computed with the algorithm named by the
                // stored DigestMethod URI. The finally block releases whichever array Buffer holds
                // at that moment.
                Buffer = SBXMLSec.__Global.CalculateDigest(Buffer, SBXMLSec.__Global.URIToDigestMethod(DigestAlgAndValue.DigestMethod));
				if (!SBUtils.__Global.CompareMem(DigestAlgAndValue.DigestValue, Buffer))
					return result;
				CRLIssuer = new SBRDN.TElRelativeDistinguishedName();
				try
				{
					// The issuer text from the identifier is parsed into a temporary RDN, which
					// the inner finally frees on every path.
					SBXMLSec.__Global.ExtractRDN(CRLIdentifier.Issuer, CRLIssuer);
					if (!SBRDN.__Global.NonstrictCompareRDNAsStrings(CRLIssuer, ACRL.Issuer))
						return result;
				}
				finally
				{
					object tempObject = CRLIssuer;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					CRLIssuer = ((SBRDN.TElRelativeDistinguishedName)tempObject);
				}
				result = true;
			}
			finally
			{
                SBUtils.__Global.ReleaseArray(ref Buffer);
			}
			return result;
		}

        public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
            SBXMLCore.TElXMLDOMElement tempObject;
            base.LoadFromXML(Element);
			tempObject = SBXMLSec.__Global.FindChildElementXAdES(Element, "DigestAlgAndValue", FNamespaceURI);
			if (tempObject != null)
			{
				FDigestAlgAndValue.LoadFromXML(tempObject);
			}
			tempObject = SBXMLSec.__Global.FindChildElementXAdES(Element, "CRLIdentifier", FNamespaceURI);
			if (tempObject != null)
			{
				CRLIdentifier.LoadFromXML(tempObject);
			}
		}
		
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement result = base.SaveToXML(Document, Formatter);
			SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, result, FDigestAlgAndValue, Document);
			// The identifier is written only when it exists and is non-empty, whereas the digest
			// element is always appended.
			if (FCRLIdentifier != null && !FCRLIdentifier.IsEmpty())
			{
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, result, FCRLIdentifier, Document);
			}
			return result;
		}
		
		public TElXMLDigestAlgAndValue DigestAlgAndValue{
			get { return FDigestAlgAndValue; }
		}
		
		public TElXMLCRLIdentifier CRLIdentifier{
			get { return GetCRLIdentifier(); }
			set { FCRLIdentifier = value; }
		}

        #region Metaclass
		public class MetaClass : TElXMLAdESElement.MetaClass
		{
			public static readonly MetaClass Instance;
			protected MetaClass()
			{
			}
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElXMLCRLRef);
			}

			public object @new(short AVersion)
			{
				return new TElXMLCRLRef(AVersion);
			}

            public object @new(short AVersion, string AName)
			{
				return new TElXMLCRLRef(AVersion, AName);
			}
        
            public override object @new(short AVersion, string AName, bool SupportedV141)
			{
				return new TElXMLCRLRef(AVersion, AName, SupportedV141);
			}
		}
		public override TElXMLAdESElement.MetaClass GetMetaClass() 
		{
			return TElXMLCRLRef.MetaClass.Instance;
		}
		
		#endregion
	}
	
	/// <summary>
	/// OCSP response reference made of an always-present OCSP identifier and an optional digest of
	/// the encoded response.
	/// </summary>
	public class TElXMLOCSPRef : TElXMLAdESElement
	{
		protected TElXMLDigestAlgAndValue FDigestAlgAndValue;
		protected TElXMLOCSPIdentifier FOCSPIdentifier;
		
        protected override TElXMLAdESElement CreateInstance(short AVersion)
		{
			TElXMLAdESElement result = new TElXMLOCSPRef(AVersion);
			return result;
		}
		
		/// <summary>
		/// Creates the digest on first access. IsEmpty and SaveToXML check the field for null, so
		/// an untouched digest is neither counted nor written.
		/// </summary>
		protected TElXMLDigestAlgAndValue GetDigestAlgAndValue()
		{
			if (FDigestAlgAndValue == null)
				FDigestAlgAndValue = new TElXMLDigestAlgAndValue(FVersion);
			TElXMLDigestAlgAndValue result = FDigestAlgAndValue;
			return result;
		}
		
		public TElXMLOCSPRef(short AVersion) : this(AVersion, "OCSPRef", false)
		{
		}
		
		public TElXMLOCSPRef(short AVersion, string AName) : this(AVersion, AName, false)
		{
		}
		
		public TElXMLOCSPRef(short AVersion, string AName, bool SupportedV141) : base(AVersion, AName, SupportedV141)
		{
			// Here the identifier is created eagerly and the digest lazily, which is the reverse
			// of TElXMLCRLRef.
			FOCSPIdentifier = new TElXMLOCSPIdentifier(AVersion);
			FDigestAlgAndValue = null;
		}
		
		public override void Destroy()
		{
			object tempObject1 = FDigestAlgAndValue;
			SBUtils.__Global.FreeAndNil(ref tempObject1);
            FDigestAlgAndValue = ((TElXMLDigestAlgAndValue)tempObject1);
			object tempObject2 = FOCSPIdentifier;
			SBUtils.__Global.FreeAndNil(ref tempObject2);
            FOCSPIdentifier = ((TElXMLOCSPIdentifier)tempObject2);
			base.Destroy();
		}
		
		public override void Assign(TElXMLAdESElement Source)
		{
			throw new SBXMLDefs.EElXMLAdESError("Not implemented");
		}
		
		public override void Clear()
		{
			base.Clear();
			// The digest is freed and set to null rather than cleared. The identifier is cleared
			// in place because the OCSPIdentifier property has no setter to replace it.
			object tempObject = FDigestAlgAndValue;
			SBUtils.__Global.FreeAndNil(ref tempObject);
            FDigestAlgAndValue = ((TElXMLDigestAlgAndValue)tempObject);
			FOCSPIdentifier.Clear();
		}
		
		public override bool IsEmpty()
		{
			// Emptiness follows the identifier, and the digest counts only if it exists and is
			// non-empty.
			bool result = FOCSPIdentifier.IsEmpty() && ((FDigestAlgAndValue != null) ? FDigestAlgAndValue.IsEmpty() : true);
			return result;
		}

        public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
            SBXMLCore.TElXMLDOMElement tempObject;
			base.LoadFromXML(Element);
			tempObject = SBXMLSec.__Global.FindChildElementXAdES(Element, "DigestAlgAndValue", FNamespaceURI);
			if (tempObject != null)
			{
				// Goes through the property rather than the field, so a digest object is created
				// when a DigestAlgAndValue child is present.
				DigestAlgAndValue.LoadFromXML(tempObject);
			}
			tempObject = SBXMLSec.__Global.FindChildElementXAdES(Element, "OCSPIdentifier", FNamespaceURI);
			if (tempObject != null)
			{
				OCSPIdentifier.LoadFromXML(tempObject);
			}
		}
		
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement result = base.SaveToXML(Document, Formatter);
			SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, result, FOCSPIdentifier, Document);
			// The identifier is always appended before the digest. The digest follows only when it
			// exists and holds data.
			if (FDigestAlgAndValue != null && !FDigestAlgAndValue.IsEmpty())
			{
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, result, FDigestAlgAndValue, Document);
			}
			return result;
		}
		
		/// <summary>
		/// Returns true only when the digest of the saved response equals the stored digest value;
		/// the OCSP identifier is not checked. Reading DigestAlgAndValue here creates the digest
		/// object if it is null.
		/// </summary>
		public bool IsMatch(SBOCSPClient.TElOCSPResponse OCSPResponse)
		{
			byte[] Buffer = null;
			int BufSize;
			bool result = false;
            if (OCSPResponse == null)
				return result;
			try
			{
				BufSize = 0;
				// Same two-pass pattern as the CRL: a call with size zero to learn the length,
				// then a save into a buffer of that size, then trimming to the reported size.
				OCSPResponse.Save(ref Buffer, 0, ref BufSize);
				SBUtils.__Global.SetLength(ref Buffer, BufSize);
				OCSPResponse.Save(ref Buffer, 0, ref BufSize);
				SBUtils.__Global.SetLength(ref Buffer, BufSize);
                Buffer = SBXMLSec.__Global.CalculateDigest(Buffer, SBXMLSec.__Global.URIToDigestMethod(DigestAlgAndValue.DigestMethod));
				if (!SBUtils.__Global.CompareMem(DigestAlgAndValue.DigestValue, Buffer))
					return result;
				result = true;
			}
			finally
			{
                SBUtils.__Global.ReleaseArray(ref Buffer);
			}
			return result;
		}
		
		public TElXMLDigestAlgAndValue DigestAlgAndValue{
			get { return GetDigestAlgAndValue(); }
			set { FDigestAlgAndValue = value; }
		}
		
		public TElXMLOCSPIdentifier OCSPIdentifier{
			get { return FOCSPIdentifier; }
		}
		
		#region Metaclass
		public class MetaClass : TElXMLAdESElement.MetaClass
		{
			public static readonly MetaClass Instance;
			protected MetaClass()
			{
			}
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElXMLOCSPRef);
			}

			public object @new(short AVersion)
			{
				return new TElXMLOCSPRef(AVersion);
			}

            public object @new(short AVersion, string AName)
			{
				return new TElXMLOCSPRef(AVersion, AName);
			}

            public override object @new(short AVersion, string AName, bool SupportedV141)
			{
				return new TElXMLOCSPRef(AVersion, AName, SupportedV141);
			}
		}
		public override TElXMLAdESElement.MetaClass GetMetaClass() 
		{
			return TElXMLOCSPRef.MetaClass.Instance;
		}
		
		#endregion
	}
	
	
	/// <summary>
	/// Qualifier element that adds nothing to TElXMLAnyType except its default name
	/// "CommitmentTypeQualifier" and its own factory.
	/// </summary>
	public class TElXMLCommitmentTypeQualifier : TElXMLAnyType
	{
		protected override TElXMLAdESElement CreateInstance(short AVersion)
		{
			TElXMLAdESElement result = new TElXMLCommitmentTypeQualifier(AVersion);
			return result;
		}
		
		public TElXMLCommitmentTypeQualifier(short AVersion) : this(AVersion, "CommitmentTypeQualifier", false)
		{
		}
		
		public TElXMLCommitmentTypeQualifier(short AVersion, string AName) : this(AVersion, AName, false)
		{
		}
		
		public TElXMLCommitmentTypeQualifier(short AVersion, string AName, bool SupportedV141) : base(AVersion, AName, SupportedV141)
		{
		}
		
		#region Metaclass
		/// <summary>
		/// Declared with new because it hides the MetaClass inherited from TElXMLAnyType.
		/// GetMetaClass returns this singleton.
		/// </summary>
		public new class MetaClass : TElXMLAnyType.MetaClass
		{
			public static readonly MetaClass Instance;
			protected MetaClass()
			{
			}
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElXMLCommitmentTypeQualifier);
			}

			public object @new(short AVersion)
			{
				return new TElXMLCommitmentTypeQualifier(AVersion);
			}

            public object @new(short AVersion, string AName)
			{
				return new TElXMLCommitmentTypeQualifier(AVersion, AName);
			}

            public override object @new(short AVersion, string AName, bool SupportedV141)
			{
				return new TElXMLCommitmentTypeQualifier(AVersion, AName, SupportedV141);
			}
		}
		public override TElXMLAdESElement.MetaClass GetMetaClass() 
		{
			return TElXMLCommitmentTypeQualifier.MetaClass.Instance;
		}
		
		#endregion
	}
	
	/// <summary>
	/// List that owns its timestamps: Delete, Clear and Destroy free the items they remove.
	/// </summary>
	public class TElXMLCustomTimestampList : SBBaseClasses.TSBDisposableBase
	{
		protected SBLists.ArrayList FTimestamps;
		protected int GetCount()
		{
			int result = FTimestamps.Count;
			return result;
		}
		
		/// <summary>
		/// Valid indexes are 0 to Count-1; any other index throws an EElXMLAdESError that includes
		/// the index.
		/// </summary>
		protected virtual TElXMLCustomTimestamp GetTimestamp(int Index)
		{
			TElXMLCustomTimestamp result;
			if (Index >= 0 && Index < Count)
				result = (TElXMLCustomTimestamp)FTimestamps[Index];
			else
				throw new SBXMLDefs.EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
			return result;
		}
		
		[IndexerName("Timestamp")]
		public TElXMLCustomTimestamp this[int Index] {
			get { return GetTimestamp(Index); }
		}
		
		public TElXMLCustomTimestampList()
		{
			FTimestamps = new SBLists.ArrayList();
		}

		public override void Destroy()
		{
			// Clear runs first so that every held timestamp is freed before the list itself.
			Clear();
			object tempObject = FTimestamps;
			SBUtils.__Global.FreeAndNil(ref tempObject);
            FTimestamps = ((SBLists.ArrayList)tempObject);
			base.Destroy();
		}
		
		/// <summary>
		/// A null timestamp is not stored and yields -1. Otherwise the new item's index from the
		/// underlying list is returned, and the list takes ownership.
		/// </summary>
		public virtual int Add(TElXMLCustomTimestamp ATimestamp)
		{
			int result;
			if (ATimestamp != null)
				result = FTimestamps.Add(ATimestamp);
			else
				result = -1;
			return result;
		}
		
		/// <summary>
		/// Adds the item at Index with no null check and no range check of its own.
		/// </summary>
		public virtual void Insert(int Index, TElXMLCustomTimestamp ATimestamp)
		{
			FTimestamps.Insert(Index, ATimestamp);
		}
		
		/// <summary>
		/// The item is freed before it is removed. A caller holding the same reference must not use
		/// it after Delete.
		/// </summary>
		public void Delete(int Index)
		{
			if (Index >= 0 && Index < Count)
			{
				((TElXMLCustomTimestamp)FTimestamps[Index]).Free();
				FTimestamps.RemoveAt(Index);
			}
			else
				throw new SBXMLDefs.EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
		}
		
		/// <summary>
		/// Each item is freed and its slot set to null before the list is emptied.
		/// </summary>
		public void Clear()
		{
            int i;
            int stop;
			stop = FTimestamps.Count-1;
			i = 0;
			if (stop >= i)
			{
				// stop is raised from Count-1 to Count, so the do-while visits indexes 0 to
				// Count-1. When the list is empty, the stop >= i test skips the loop.
				stop++;
				do
				{
					((TElXMLCustomTimestamp)FTimestamps[i]).Free();
					FTimestamps[i] = null;
					i++;
				} while (i != stop);
			}
			FTimestamps.Clear();
		}
		
		public int Count{
			get { return GetCount(); }
		}
	}
}
