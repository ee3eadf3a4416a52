/*
 * Builds and manages several XAdES signature parts: lists of certificate digests, signature policy
 * identifiers, counter-signatures and lists of encapsulated certificates. The certificate ID lists
 * compute a digest for each certificate. SHA-1 and MD5 come from the certificate's own hash
 * methods; any other algorithm is computed with a hash function over the encoded certificate
 * bytes. The first list type also records the issuer and serial number, and lookups return the
 * index of the first matching entry. The element subclasses call the base element first when
 * loading from or saving to an XML DOM, then handle their own children. The lists free their items
 * on Delete and Clear, and Destroy calls Clear before freeing the container.
 */
using System;
using System.Text;

using SBX509;
using SBXMLDefs;
using SBXMLCore;
using SBXMLSec;
using SBUtils;
using SBBaseClasses;
using SBHashFunction;
using SBCryptoProv;

namespace SBXMLAdES
{
	/// <summary>
	/// Codes and the SHA-1 URI shared by the classes below. AddCertificate compares its
	/// DigestMethod argument against the values 0 and 1 here to choose MD5 or SHA-1.
	/// </summary>
	internal static class XAdESRefsConsts
	{
		public const int ErrIndexOutOfBounds = 724995;
		public const int ErrInvalidTypeCast = 726275;
		public const int DigestMethodMD5 = 0;
		public const int DigestMethodSHA1 = 1;
		public const int XAdESVersion1 = 1;
		public const int EncodingBase64 = 1;
		public const int NodeTypeElement = 1;
		/// <summary>
		/// Used by the two-argument AddCertificate overloads, which always produce a SHA-1 digest
		/// whatever other overloads are used.
		/// </summary>
		public const string CertDigestMethodSHA1 = "http://www.w3.org/2000/09/xmldsig#sha1";
	}

	/// <summary>
	/// A plain owned collection of TElXMLCertID items rather than an XAdES element. Items added
	/// through Add, Insert or AddCertificate are freed by Delete, Clear and Destroy.
	/// </summary>
	public class TElXMLCertIDList : TSBDisposableBase
    {
		protected SBLists.ArrayList FCertIDs;
		
		/// <summary>
		/// Walks the list in order and returns the index of the first entry whose IsMatch accepts
		/// the certificate. It returns -1 for a null certificate or when nothing matches.
		/// LiberalMode is passed to IsMatch unchanged.
		/// </summary>
		protected int HasCertificate(TElX509Certificate ACertificate, bool LiberalMode)
		{
			int result = -1;
			
			if (ACertificate == null)
				return result;
			
			for (int i = 0; i < FCertIDs.Count; i++)
			{
				if ((FCertIDs[i] as TElXMLCertID).IsMatch(ACertificate, LiberalMode))
				{
					result = i;
					return result;
				}
			}
			
			return result;
		}

		/// <summary>
		/// The public form always uses strict matching (LiberalMode false).
		/// </summary>
		public int HasCertificate(TElX509Certificate ACertificate)
        {
			int RetVal = HasCertificate(ACertificate, false);
			return RetVal;
        }
		
		
		protected int GetCount()
		{
			int RetVal = FCertIDs.Count;
			return RetVal;
		}

		/// <summary>
		/// Index is checked against Count, so an out-of-range index throws ErrIndexOutOfBounds
		/// instead of returning null.
		/// </summary>
		protected TElXMLCertID GetCertID(int Index)
		{
			if (Index >= 0 && Index < Count)
				return FCertIDs[Index] as TElXMLCertID;
			else
				throw new EElXMLAdESError(
					XAdESRefsConsts.ErrIndexOutOfBounds,
					"Index out of bounds ({0}).", Index);
		}

		public TElXMLCertIDList()
        {
			FCertIDs = new SBLists.ArrayList();
		}

		/// <summary>
		/// Clear must run first so that each TElXMLCertID is freed while the container still holds
		/// the references.
		/// </summary>
		public override void Destroy()
		{
			Clear();
			object Temp = FCertIDs;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FCertIDs = (SBLists.ArrayList)Temp;
			base.Destroy();
		}

		/// <summary>
		/// Always stores a 20-byte SHA-1 digest with the SHA-1 URI. The serial number is stored
		/// with HexSerialNumber false, and the issuer RDN is filled through Assign from the
		/// certificate's IssuerRDN. Returns the new index, or -1 for a null certificate without
		/// changing the list.
		/// </summary>
		public int AddCertificate(TElX509Certificate ACertificate, short AXAdESVersion)
		{
			if (ACertificate == null)
			{
				int RetVal_ = -1;
				return RetVal_;
			}
			
			TElXMLCertID CertID = new TElXMLCertID(AXAdESVersion);
			
			CertID.CertDigest.DigestMethod = XAdESRefsConsts.CertDigestMethodSHA1;
			CertID.CertDigest.DigestValue = SBUtils.__Global.DigestToBinary160(ACertificate.GetHashSHA1());
			CertID.IssuerSerial.SerialNumber = ACertificate.SerialNumber;
			CertID.IssuerSerial.HexSerialNumber = false;
			CertID.IssuerSerial.IssuerRDN.Assign(ACertificate.IssuerRDN);
			
			int Result = FCertIDs.Add(CertID);
			
			return Result;
		}
		
		/// <summary>
		/// Same as the four-argument overload with HexSerialNumber set to false.
		/// </summary>
		public int AddCertificate(TElX509Certificate ACertificate, short DigestMethod, short AXAdESVersion)
        {
			int RetVal = AddCertificate(ACertificate, DigestMethod, false, AXAdESVersion);
			return RetVal;
        }
		
		/// <summary>
		/// The digest URI and value are derived from the same DigestMethod code. Code 1 gives SHA-1
		/// (20 bytes) and code 0 gives MD5 (16 bytes). Any other code is mapped to a hash
		/// algorithm, which is run over the first CertificateSize bytes of CertificateBinary. For
		/// example, DigestMethod 0 yields the MD5 URI and a 16-byte MD5 value.
		/// </summary>
		public int AddCertificate(TElX509Certificate ACertificate, short DigestMethod, bool HexSerialNumber, short AXAdESVersion)
		{
            if (ACertificate == null)
            {
                int RetVal_ = -1;
                return RetVal_;
            }

            TElXMLCertID CertID = new TElXMLCertID(AXAdESVersion);
            object Temp;
            try
            {
                CertID.CertDigest.DigestMethod = SBXMLSec.__Global.DigestMethodToURI(DigestMethod);
                if (DigestMethod == XAdESRefsConsts.DigestMethodSHA1)
                    CertID.CertDigest.DigestValue = SBUtils.__Global.DigestToBinary160(ACertificate.GetHashSHA1());
                else if (DigestMethod == XAdESRefsConsts.DigestMethodMD5)
                    CertID.CertDigest.DigestValue = SBUtils.__Global.DigestToBinary128(ACertificate.GetHashMD5());
                else
                {
                    // No crypto provider is passed. The hash object is freed in the finally block
                    // even when Update or Finish throws.
                    TElHashFunction Hash = new TElHashFunction(SBXMLSec.__Global.DigestMethodToHashAlgorithm(DigestMethod), (TElCustomCryptoProvider)null);
                    try
                    {
                        Hash.Update(ACertificate.CertificateBinary, 0, ACertificate.CertificateSize);
                        CertID.CertDigest.DigestValue = Hash.Finish();
                    }
                    finally
                    {
                        Temp = Hash;
                        SBUtils.__Global.FreeAndNil(ref Temp);
                        Hash = (TElHashFunction)Temp;
                    }
                }
                // Issuer and serial are filled only after the digest succeeds, all inside the try
                // block.
                CertID.IssuerSerial.SerialNumber = ACertificate.SerialNumber;
                CertID.IssuerSerial.HexSerialNumber = HexSerialNumber;
                CertID.IssuerSerial.IssuerRDN.Assign(ACertificate.IssuerRDN);
            }
            catch
            {
                // On any failure the half-built CertID is freed and the exception rethrown, so the
                // list never receives a partly filled entry.
                Temp = CertID;
                SBUtils.__Global.FreeAndNil(ref Temp);
                CertID = (TElXMLCertID)Temp;
                throw;
            }

            // Reached only after every field was set. The list then owns CertID.
            int Result = FCertIDs.Add(CertID);
            return Result;
		}

		/// <summary>
		/// The list takes ownership of ACertID; Delete or Clear will free it. A null argument
		/// returns -1 and leaves the list unchanged.
		/// </summary>
		public int Add(TElXMLCertID ACertID)
        {
			int RetVal;
			if (ACertID != null)
				RetVal = FCertIDs.Add(ACertID);
			else
				RetVal = -1;
			return RetVal;
        }

		/// <summary>
		/// An inserted item is owned by the list in the same way as one added with Add.
		/// </summary>
		public void Insert(int Index, TElXMLCertID ACertID)
        {
			FCertIDs.Insert(Index, ACertID);
        }

		/// <summary>
		/// The entry is freed before it is removed, and later entries shift down by one. For
		/// example, deleting index 1 of three entries moves the old index 2 to index 1.
		/// </summary>
		public void Delete(int Index)
		{	
			if (Index >= 0 && Index < Count)
			{
				(FCertIDs[Index] as TElXMLCertID).Free();
				FCertIDs.RemoveAt(Index);
			}
			else
			    throw new EElXMLAdESError(
					XAdESRefsConsts.ErrIndexOutOfBounds,
			    	"Index out of bounds ({0}).", Index);
		}
		
		/// <summary>
		/// Each entry is freed and its slot nulled before the list itself is emptied.
		/// </summary>
		public void Clear()
		{
			for (int i = 0; i < FCertIDs.Count; i++)
			{
				(FCertIDs[i] as TElXMLCertID).Free();
				FCertIDs[i] = null;
			}
			
			FCertIDs.Clear();
		}

		public int Count
        {
            get
            {
                return GetCount();
            }
        }
		
		/// <summary>
		/// Read-only indexer exposed under the name CertIDs. It goes through GetCertID, so a bad
		/// index throws.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("CertIDs")]
		public TElXMLCertID this[int Index]
        {
            get
            {
                return this.GetCertID(Index);
            }
        }
	}

	/// <summary>
	/// XAdES element, named SigningCertificateV2 by default, whose Cert children are TElXMLCertIDV2
	/// items. AddCertificate here fills only the digest and sets no issuer or serial, unlike
	/// TElXMLCertIDList.
	/// </summary>
	public class TElXMLCertIDListV2 : TElXMLAdESElement
	{
		protected SBLists.ArrayList FCertIDs;

		/// <summary>
		/// Returns a new empty element of this same type for the given version.
		/// </summary>
		protected override TElXMLAdESElement CreateInstance(short AVersion)
		{
			TElXMLAdESElement RetVal = new TElXMLCertIDListV2(AVersion);
			return RetVal;
		}

		protected int GetCount()
		{
			int RetVal = FCertIDs.Count;
			return RetVal;
		}

		protected TElXMLCertIDV2 GetCertID(int Index)
		{
			if (Index >= 0 && Index < Count)
				return FCertIDs[Index] as TElXMLCertIDV2;
			else
				throw new EElXMLAdESError(
					XAdESRefsConsts.ErrIndexOutOfBounds,
					"Index out of bounds ({0}).", Index);
		}

		public TElXMLCertIDListV2(short AVersion)
			: this(AVersion, "SigningCertificateV2", false)
		{
		}

		public TElXMLCertIDListV2(short AVersion, string AName)
			: this(AVersion, AName, false)
		{
		}

		/// <summary>
		/// The list is created after the base constructor has run.
		/// </summary>
		public TElXMLCertIDListV2(short AVersion, string AName, bool SupportedV141)
			: base(AVersion, AName, SupportedV141)
		{
			FCertIDs = new SBLists.ArrayList();
		}

		public override void Destroy()
		{
			Clear();
			object Temp = FCertIDs;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FCertIDs = (SBLists.ArrayList)Temp;
			base.Destroy();
		}

		public override void Assign(TElXMLAdESElement Source)
		{
			throw new EElXMLAdESError("Not implemented");
		}

		/// <summary>
		/// A null list counts as empty, as does a list with zero entries.
		/// </summary>
		public override bool IsEmpty()
		{
			bool RetVal = (FCertIDs == null) || (FCertIDs.Count == 0);
			return RetVal;
		}

		/// <summary>
		/// The base element is loaded first. Then each direct child that is an element (node type
		/// 1) with local name Cert becomes a TElXMLCertIDV2. Text and comment nodes are skipped,
		/// and the namespace of Cert is not checked.
		/// </summary>
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			TElXMLDOMNode Node = Element.FirstChild;
			while (Node != null)
			{
				if (Node.NodeType == XAdESRefsConsts.NodeTypeElement && Node.LocalName == "Cert")
				{
					// Each entry takes this element's version, not anything read from the child
					// node.
					TElXMLCertIDV2 CertID = new TElXMLCertIDV2(FVersion);
					try
					{
						CertID.LoadFromXML(Node as TElXMLDOMElement);
						this.Add(CertID);
					}
					catch
					{
						// A Cert that fails to load is freed and the exception propagates. Entries
						// loaded before it stay in the list.
						object Temp = CertID;
						SBUtils.__Global.FreeAndNil(ref Temp);
						CertID = (TElXMLCertIDV2)Temp;
						throw;
					}
				}
				Node = Node.NextSibling;
			}
		}

		/// <summary>
		/// The base creates the element. The entries are then appended through the formatter in
		/// list order, so the saved order matches the indexes.
		/// </summary>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);

			for (int i = 0; i <= (FCertIDs.Count - 1); i++)
			    TElXMLCustomFormatter.AppendElement(Formatter, Result, this[i], Document);

			return Result;
		}

		/// <summary>
		/// SHA-1 only, with no issuer or serial. Returns -1 for a null certificate.
		/// </summary>
		public int AddCertificate(TElX509Certificate ACertificate, short AXAdESVersion)
		{
			if (ACertificate == null)
			{
				int RetVal_ = -1;
				return RetVal_;
			}

			TElXMLCertIDV2 CertID = new TElXMLCertIDV2(AXAdESVersion);

			CertID.CertDigest.DigestMethod = XAdESRefsConsts.CertDigestMethodSHA1;
			CertID.CertDigest.DigestValue = SBUtils.__Global.DigestToBinary160(ACertificate.GetHashSHA1());

			int Result = FCertIDs.Add(CertID);

			return Result;
		}

		/// <summary>
		/// Digest selection is the same as TElXMLCertIDList.AddCertificate: 1 is SHA-1, 0 is MD5,
		/// and other codes are hashed over the certificate bytes. A failure frees CertID and
		/// rethrows before anything is added.
		/// </summary>
		public int AddCertificate(TElX509Certificate ACertificate, short DigestMethod, short AXAdESVersion)
		{
            if (ACertificate == null)
            {
                int RetVal_ = -1;
                return RetVal_;
            }

            TElXMLCertIDV2 CertID = new TElXMLCertIDV2(AXAdESVersion);
            object Temp;
            try
            {
                CertID.CertDigest.DigestMethod = SBXMLSec.__Global.DigestMethodToURI(DigestMethod);
                if (DigestMethod == XAdESRefsConsts.DigestMethodSHA1)
                    CertID.CertDigest.DigestValue = SBUtils.__Global.DigestToBinary160(ACertificate.GetHashSHA1());
                else if (DigestMethod == XAdESRefsConsts.DigestMethodMD5)
                    CertID.CertDigest.DigestValue = SBUtils.__Global.DigestToBinary128(ACertificate.GetHashMD5());
                else
                {
                    TElHashFunction Hash = new TElHashFunction(SBXMLSec.__Global.DigestMethodToHashAlgorithm(DigestMethod), (TElCustomCryptoProvider)null);
                    try
                    {
                        Hash.Update(ACertificate.CertificateBinary, 0, ACertificate.CertificateSize);
                        CertID.CertDigest.DigestValue = Hash.Finish();
                    }
                    finally
                    {
                        Temp = Hash;
                        SBUtils.__Global.FreeAndNil(ref Temp);
                        Hash = (TElHashFunction)Temp;
                    }
                }
            }
            catch
            {
                Temp = CertID;
                SBUtils.__Global.FreeAndNil(ref Temp);
                CertID = (TElXMLCertIDV2)Temp;
                throw;
            }

            int Result = FCertIDs.Add(CertID);
            return Result;
		}

		/// <summary>
		/// Returns the first index whose IsMatch accepts the certificate, or -1 for null or no
		/// match. There is no liberal mode here.
		/// </summary>
		public int HasCertificate(TElX509Certificate ACertificate)
		{
			int result = -1;
			if (ACertificate == null)
				return result;
			for (int i = 0; i < FCertIDs.Count; i++)
			{
				if ((FCertIDs[i] as TElXMLCertIDV2).IsMatch(ACertificate))
				{
					result = i;
					return result;
				}
			}
			return result;
		}

		public int Add(TElXMLCertIDV2 ACertID)
		{
			int RetVal;
			if (ACertID != null)
				RetVal = FCertIDs.Add(ACertID);
			else
				RetVal = -1;
			return RetVal;
		}

		public void Insert(int Index, TElXMLCertIDV2 ACertID)
		{
			FCertIDs.Insert(Index, ACertID);
		}

		public void Delete(int Index)
		{
			if (Index >= 0 && Index < Count)
			{
				(FCertIDs[Index] as TElXMLCertIDV2).Free();
				FCertIDs.RemoveAt(Index);
			}
			else
				throw new EElXMLAdESError(
					XAdESRefsConsts.ErrIndexOutOfBounds,
			    	"Index out of bounds ({0}).", Index);
		}

		/// <summary>
		/// The base state is cleared first. The null check lets Clear return early when the list is
		/// null.
		/// </summary>
		public override void Clear()
		{
			base.Clear();

			if (FCertIDs == null)
				return;

			for (int i = 0; i < FCertIDs.Count; i++)
			{
				(FCertIDs[i] as TElXMLCertIDV2).Free();
				FCertIDs[i] = null;
			}

			FCertIDs.Clear();
		}

		public int Count
        {
            get
            {
                return GetCount();
            }
        }

		[System.Runtime.CompilerServices.IndexerName("CertIDs")]
		public TElXMLCertIDV2 this[int Index]
        {
            get
            {
                return this.GetCertID(Index);
            }
        }
		
		public class MetaClass : TElXMLAdESElement.MetaClass
		{
			public static readonly MetaClass Instance;

			protected MetaClass() { }

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElXMLCertIDListV2);
			}

			public new object @new(short AVersion)
			{
				return new TElXMLCertIDListV2(AVersion);
			}
			
			public new object @new(short AVersion, string AName)
			{
				return new TElXMLCertIDListV2(AVersion, AName);
			}

			public override object @new(short AVersion, string AName, bool SupportedV141) 
			{
			  return new TElXMLCertIDListV2(AVersion, AName, SupportedV141);
			}
		}

		/// <summary>
		/// Every call returns the shared static instance.
		/// </summary>
		public override TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return TElXMLCertIDListV2.MetaClass.Instance;
		}
	}

	/// <summary>
	/// XAdES element that writes either an explicit SignaturePolicyId child or an empty
	/// SignaturePolicyImplied marker. FSignaturePolicyImplied chooses which one.
	/// </summary>
	public class TElXMLSignaturePolicyIdentifier : TElXMLAdESElement
	{
		/// <summary>
		/// Created on demand by the SignaturePolicyId getter, so it may be null until read.
		/// </summary>
		protected TElXMLSignaturePolicyId FSignaturePolicyId;
		/// <summary>
		/// When true, SaveToXML writes only the SignaturePolicyImplied marker and ignores
		/// FSignaturePolicyId.
		/// </summary>
		protected bool FSignaturePolicyImplied;
		
		protected override TElXMLAdESElement CreateInstance(short AVersion)
		{
			TElXMLAdESElement RetVal = new TElXMLSignaturePolicyIdentifier(AVersion);
			return RetVal;
		}

		/// <summary>
		/// Creating the object lazily lets callers fill its properties through the getter directly.
		/// Reading the getter therefore makes FSignaturePolicyId non-null from then on.
		/// </summary>
		protected TElXMLSignaturePolicyId GetSignaturePolicyId()
		{
			if (FSignaturePolicyId == null)
				FSignaturePolicyId = new TElXMLSignaturePolicyId(FVersion);
			
			TElXMLSignaturePolicyId RetVal = FSignaturePolicyId;
			return RetVal;
		}

		/// <summary>
		/// Turning implied mode off makes sure a policy id object exists. Turning it on leaves any
		/// existing object in place.
		/// </summary>
		protected void SetSignaturePolicyImplied(bool Value)
        {
			FSignaturePolicyImplied = Value;
			if (!FSignaturePolicyImplied && (FSignaturePolicyId == null))
				FSignaturePolicyId = new TElXMLSignaturePolicyId(FVersion);
        } 

		public TElXMLSignaturePolicyIdentifier(short AVersion)
			: this(AVersion, "SignaturePolicyIdentifier", false)
        {
        }

		public TElXMLSignaturePolicyIdentifier(short AVersion, string AName)
			: this(AVersion, AName, false)
        {
        }

		public TElXMLSignaturePolicyIdentifier(short AVersion, string AName, bool SupportedV141)
			: base(AVersion, AName, SupportedV141)
        {
			// Only version 1 starts in implied mode. For AVersion 1 the flag is true; for any
			// other version it is false and FSignaturePolicyId stays null until accessed.
			FSignaturePolicyImplied = (AVersion == XAdESRefsConsts.XAdESVersion1);
        }

        public override void Destroy()
        {
            object Temp = FSignaturePolicyId;
            SBUtils.__Global.FreeAndNil(ref Temp);
            FSignaturePolicyId = (TElXMLSignaturePolicyId)Temp;
            base.Destroy();
        }
        
		/// <summary>
		/// The type is checked before anything changes, so a wrong source throws ErrInvalidTypeCast
		/// with this object untouched. The own policy id is freed, and then the source's is copied
		/// only when the source has one; otherwise this one stays null.
		/// </summary>
		public override void Assign(TElXMLAdESElement Source)
        {
			TElXMLSignaturePolicyIdentifier Source_ = Source as TElXMLSignaturePolicyIdentifier;
			if (Source_ == null)
			{
				throw new EElXMLAdESError(XAdESRefsConsts.ErrInvalidTypeCast, "Invalid type cast");
			}
			
			base.Assign(Source);
            
			this.FSignaturePolicyImplied = Source_.FSignaturePolicyImplied;
			
			object Temp = this.FSignaturePolicyId;
			SBUtils.__Global.FreeAndNil(ref Temp);
			this.FSignaturePolicyId = (TElXMLSignaturePolicyId)Temp;
            // Goes through the getter, which creates a new policy id with this object's version
            // before Assign copies into it.
            if (Source_.FSignaturePolicyId != null)
				this.SignaturePolicyId.Assign(Source_.FSignaturePolicyId);
        }
        
		/// <summary>
		/// The flag is reset to the version default, the same rule the constructor uses.
		/// </summary>
		public override void Clear()
        {
            base.Clear();
            object Temp = FSignaturePolicyId;
            SBUtils.__Global.FreeAndNil(ref Temp);
            FSignaturePolicyId = (TElXMLSignaturePolicyId)Temp;
            FSignaturePolicyImplied = (FVersion == XAdESRefsConsts.XAdESVersion1);
        }
        
		/// <summary>
		/// Empty only when not implied and the policy id is missing or empty. For example, with the
		/// flag true the element is never empty.
		/// </summary>
		public override bool IsEmpty()
        {
            bool RetVal = ((FSignaturePolicyId == null) || FSignaturePolicyId.IsEmpty())
				&& !FSignaturePolicyImplied;
            return RetVal;
        } 
        
		/// <summary>
		/// The policy id is loaded when present. The flag is then set only by whether a
		/// SignaturePolicyImplied child exists, so it becomes false even for version 1 when that
		/// child is absent.
		/// </summary>
		public override void LoadFromXML(TElXMLDOMElement Element)
        {
            base.LoadFromXML(Element);
                
            TElXMLDOMElement Element_ = SBXMLSec.__Global.FindChildElementXAdES(Element, "SignaturePolicyId", this.FNamespaceURI);
            if (Element_ != null)
                this.SignaturePolicyId.LoadFromXML(Element_);
                
            Element_ = SBXMLSec.__Global.FindChildElementXAdES(Element, "SignaturePolicyImplied", this.FNamespaceURI);
            FSignaturePolicyImplied = (Element_ != null);
        }
        
		/// <summary>
		/// Writes exactly one of the two children, chosen by the flag.
		/// </summary>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			
			if (!FSignaturePolicyImplied)
			{
			    TElXMLCustomFormatter.AppendElement(Formatter, Result, FSignaturePolicyId, Document);
			}
			else
			{
				// An empty marker element in this element's namespace.
				TElXMLDOMElement SignaturePolicyImplied = Document.CreateElementNS(this.FNamespaceURI, "SignaturePolicyImplied");
			    TElXMLCustomFormatter.AppendElement(Formatter, Result, SignaturePolicyImplied);
			}
			
			return Result;
		}
        
		/// <summary>
		/// The setter stores the given object itself. Destroy, Clear and Assign later free whatever
		/// object is stored.
		/// </summary>
		public TElXMLSignaturePolicyId SignaturePolicyId
        {
            get
            {
                return this.GetSignaturePolicyId();
            }
            set
            {
                FSignaturePolicyId = value;
            }
        } 
        
		public bool SignaturePolicyImplied
        {
            get
            {
                return FSignaturePolicyImplied;                            
            }

            set
            {
                SetSignaturePolicyImplied(value);                          
            }
        }
		
		public class MetaClass : TElXMLAdESElement.MetaClass
		{
			public static readonly MetaClass Instance;

			protected MetaClass() { }

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElXMLSignaturePolicyIdentifier);
			}

			public new object @new(short AVersion)
			{
				return new TElXMLSignaturePolicyIdentifier(AVersion);
			}
			
			public new object @new(short AVersion, string AName)
			{
				return new TElXMLSignaturePolicyIdentifier(AVersion, AName);
			}

			public override object @new(short AVersion, string AName, bool SupportedV141) 
			{
			  return new TElXMLSignaturePolicyIdentifier(AVersion, AName, SupportedV141);
			}
		}

		public override TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return TElXMLSignaturePolicyIdentifier.MetaClass.Instance;
		}
	}
    
    /// <summary>
    /// XAdES element wrapping one Signature DOM element. It tracks whether that node is a private
    /// copy or part of a loaded document.
    /// </summary>
    public class TElXMLCounterSignature : TElXMLAdESElement
    {
		protected TElXMLDOMElement FSignature;
		/// <summary>
		/// True only when FSignature is a clone made by SetSignature. It is false when FSignature
		/// points into the document passed to LoadFromXML.
		/// </summary>
		protected bool FOwnSignatureNode;
		
		protected override TElXMLAdESElement CreateInstance(short AVersion)
		{
			TElXMLAdESElement RetVal = new TElXMLCounterSignature(AVersion);
			return RetVal;
		}

		/// <summary>
		/// Only an owned clone is freed. A borrowed node is just dropped, because it still belongs
		/// to its document tree.
		/// </summary>
		protected void FreeSignature()
		{
			if (FOwnSignatureNode)
			{
				object Temp = FSignature;
				SBUtils.__Global.FreeAndNil(ref Temp);
				FSignature = (TElXMLDOMElement)Temp;
			}
			else
				FSignature = null;
		}

		/// <summary>
		/// Setting the same reference again returns early, which keeps FreeSignature from freeing
		/// the node that is being assigned. Otherwise the value is deep-cloned and owned. Setting
		/// null frees the old node and leaves FSignature null.
		/// </summary>
		protected void SetSignature(TElXMLDOMElement Value)
        {
			if (Value == FSignature)
				return;

			FreeSignature();

			if (Value != null)
			{
				FSignature = Value.CloneNode(true) as TElXMLDOMElement;
				FOwnSignatureNode = true;
			}
		}
		
		public TElXMLCounterSignature(short AVersion)
			: this(AVersion, "CounterSignature", false)
		{
		}

		public TElXMLCounterSignature(short AVersion, string AName)
			: this(AVersion, AName, false)
		{
		}

		public TElXMLCounterSignature(short AVersion, string AName, bool SupportedV141)
			: base(AVersion, AName, SupportedV141)
		{
			FSignature = null;
			FOwnSignatureNode = false;
		}

		public override void Destroy()
		{
			FreeSignature();

			base.Destroy();
		}

		public override void Assign(TElXMLAdESElement Source)
		{
			throw new EElXMLAdESError("Not implemented");
		}

		public override void Clear()
		{
			base.Clear();
			FreeSignature();
		}

		public override bool IsEmpty()
		{
			bool RetVal = FSignature == null;
			return RetVal;
		}

		/// <summary>
		/// The Signature child is referenced, not cloned, and marked not owned. FreeSignature
		/// therefore never frees a node that belongs to the loaded document.
		/// </summary>
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			TElXMLDOMElement Element_ = SBXMLSec.__Global.FindChildElementSig(Element, "Signature");
			if (Element_ != null)
			{
				FOwnSignatureNode = false;
				FSignature = Element_;
			}
		}

		/// <summary>
		/// The stored node is cloned into the target document and the clone is appended. FSignature
		/// itself is never moved and can be saved again.
		/// </summary>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);

			if (FSignature != null)
			{
				TElXMLDOMElement Node = FSignature.CloneNode(true, Document) as TElXMLDOMElement;
			    TElXMLCustomFormatter.AppendElement(Formatter, Result, Node);
			}

			return Result;
		}

		/// <summary>
		/// The getter returns the stored node directly. The setter deep-clones through
		/// SetSignature.
		/// </summary>
		public TElXMLDOMElement Signature
		{
			get
			{
				return FSignature;
			}

			set
			{
				this.SetSignature(value);
			}
		}
		
		public class MetaClass : TElXMLAdESElement.MetaClass
		{
			public static readonly MetaClass Instance;

			protected MetaClass() { }

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElXMLCounterSignature);
			}

			public new object @new(short AVersion)
			{
				return new TElXMLCounterSignature(AVersion);
			}
			
			public new object @new(short AVersion, string AName)
			{
				return new TElXMLCounterSignature(AVersion, AName);
			}

			public override object @new(short AVersion, string AName, bool SupportedV141) 
			{
			  return new TElXMLCounterSignature(AVersion, AName, SupportedV141);
			}
		}

		public override TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return TElXMLCounterSignature.MetaClass.Instance;
		}
    }

	/// <summary>
	/// Owned collection of counter-signatures. Delete, Clear and Destroy free the items, just as in
	/// TElXMLCertIDList.
	/// </summary>
	public class TElXMLCounterSignatureList : TSBDisposableBase
    {
		protected SBLists.ArrayList FCounterSignatures;
		
		protected int GetCount()
		{
			int RetVal = FCounterSignatures.Count;
			return RetVal;
		}

		protected TElXMLCounterSignature GetCounterSignature(int Index)
		{
			if (Index >= 0 && Index < Count)
				return FCounterSignatures[Index] as TElXMLCounterSignature;
			else
				throw new EElXMLAdESError(
					XAdESRefsConsts.ErrIndexOutOfBounds,
					"Index out of bounds ({0}).", Index);
		}
		
		public TElXMLCounterSignatureList()
        {
			FCounterSignatures = new SBLists.ArrayList();
		}

		/// <summary>
		/// Items are freed through Clear before the container is freed.
		/// </summary>
		public override void Destroy()
		{
		    Clear();
			object Temp = FCounterSignatures;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FCounterSignatures = (SBLists.ArrayList)Temp;
			base.Destroy();
		}
		
		/// <summary>
		/// A null argument returns -1 without changing the list. Otherwise the list takes ownership
		/// of the item.
		/// </summary>
		public int Add(TElXMLCounterSignature ACounterSignature)
        {
			int RetVal;
			if (ACounterSignature != null)
				RetVal = FCounterSignatures.Add(ACounterSignature);
			else
				RetVal = -1;

			return RetVal;
        }

		public void Insert(int Index, TElXMLCounterSignature ACounterSignature)
        {
			FCounterSignatures.Insert(Index, ACounterSignature);
        }

		public void Delete(int Index)
		{	
			if (Index >= 0 && Index < Count)
			{
				(FCounterSignatures[Index] as TElXMLCounterSignature).Free();
				FCounterSignatures.RemoveAt(Index);
			}
			else
			    throw new EElXMLAdESError(
					XAdESRefsConsts.ErrIndexOutOfBounds,
			    	"Index out of bounds ({0}).", Index);
		}
		
		public void Clear()
		{
			for (int i = 0; i < FCounterSignatures.Count; i++)
			{
				(FCounterSignatures[i] as TElXMLCounterSignature).Free();
				FCounterSignatures[i] = null;
			}
			
			FCounterSignatures.Clear();
		}

		public int Count
        {
            get
            {
                return GetCount();
            }
        }
		
		/// <summary>
		/// Read-only indexer exposed under the name CounterSignature. A bad index throws
		/// ErrIndexOutOfBounds.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("CounterSignature")]
		public TElXMLCounterSignature this[int Index]
        {
            get
            {
                return this.GetCounterSignature(Index);
            }
        }
	}

	/// <summary>
	/// Extends the encapsulated PKI data list, which holds encoded certificate bytes. It adds
	/// FCerts, a cache of parsed certificates with the same indexes, filled only when an entry is
	/// read.
	/// </summary>
	public class TElXMLEncapsulatedX509Certificates : TElXMLEncapsulatedPKIDataList
    {
		/// <summary>
		/// Its slots may be null, and it may be shorter than Count until the higher indexes are
		/// read.
		/// </summary>
		protected SBLists.ArrayList FCerts;
  	
		/// <summary>
		/// Factory for new entries. A subclass overrides it to change the element type that
		/// AddCertificate stores.
		/// </summary>
		protected virtual TElXMLEncapsulatedPKIData CreatePKIData(short AXAdESVersion)
		{
			TElXMLEncapsulatedPKIData RetVal = new TElXMLEncapsulatedPKIData(AXAdESVersion);
			return RetVal;
		}

		/// <summary>
		/// Bounds are checked against the base list's Count. FCerts is then padded with nulls up to
		/// Index, and the certificate is parsed once from the stored bytes and cached. For example,
		/// with Count 3 and FCerts empty, reading index 2 grows FCerts to three null slots and
		/// fills only slot 2.
		/// </summary>
		protected TElX509Certificate GetCertificate(int Index)
		{
			TElX509Certificate Result;

			if ((Index < 0) || (Index >= this.Count))
				throw new EElXMLAdESError(
					XAdESRefsConsts.ErrIndexOutOfBounds,
					"Index out of bounds ({0}).", Index);

			if (Index >= FCerts.Count)
				while (Index >= FCerts.Count)
				FCerts.Add(null);

			Result = FCerts[Index] as TElX509Certificate;
			if (Result == null)
			{
				TElXMLEncapsulatedPKIData PKIData = GetPKIData(Index);
				Result = new TElX509Certificate((TSBComponentBase)null);
				try
				{
					// Null data is passed with length 0. If parsing throws, the new certificate is
					// freed and the slot stays null, so the next read tries again.
					Result.LoadFromBuffer(PKIData.Data, 0, PKIData.Data != null ? PKIData.Data.Length : 0);
					FCerts[Index] = Result;
				}
				catch
				{
					object Temp = Result;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Result = (TElX509Certificate)Temp;
					throw;
				}
			}
			return Result;
		}

		public TElXMLEncapsulatedX509Certificates()
        {
			FCerts = new SBLists.ArrayList();
		}

		public override void Destroy()
		{
			Clear();
			object Temp = FCerts;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FCerts = (SBLists.ArrayList)Temp;
			base.Destroy();
		}

		/// <summary>
		/// Stores the certificate's encoded bytes in a new entry. Every version other than 1 also
		/// sets Encoding to the base64 code. The cache is not touched, so a later indexed read
		/// returns a newly parsed certificate, not ACert.
		/// </summary>
		public int AddCertificate(TElX509Certificate ACert, short AXAdESVersion)
		{
			byte[] EncodedPKIData = ACert.CertificateBinary;
			TElXMLEncapsulatedPKIData PKIData = CreatePKIData(AXAdESVersion);
			PKIData.Data = EncodedPKIData;
			if (AXAdESVersion != XAdESRefsConsts.XAdESVersion1)
				PKIData.Encoding = XAdESRefsConsts.EncodingBase64;
			int RetVal = Add(PKIData);
			return RetVal;
        }
		
		/// <summary>
		/// Clears the base entries, then frees each cached certificate and empties the cache so
		/// that indexes stay aligned. A null cache returns early.
		/// </summary>
		public override void Clear()
		{
			base.Clear();

			if (FCerts == null)
				return;

			for (int i = 0; i < FCerts.Count; i++)
			{
				if (FCerts[i] != null)
				{
					(FCerts[i] as TElX509Certificate).Free();
					FCerts[i] = null;
				}
			}

			FCerts.Clear();
		}

		/// <summary>
		/// Read-only indexer exposed under the name Certificates. Each certificate is parsed on
		/// first access and the same object is returned afterwards.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Certificates")]
		public TElX509Certificate this[int Index]
        {
            get
            {
                return this.GetCertificate(Index);
            }
        }
    }

    /// <summary>
    /// Encapsulated PKI data element whose default name is CertifiedRole. Apart from the name it
    /// adds only its own factory and meta class.
    /// </summary>
    public class TElXMLCertifiedRole : TElXMLEncapsulatedPKIData
    {
		protected override TElXMLAdESElement CreateInstance(short AVersion)
        {
			TElXMLAdESElement RetVal = new TElXMLCertifiedRole(AVersion);
			return RetVal;
		}

		public TElXMLCertifiedRole(short AVersion)
			: this(AVersion, "CertifiedRole", false)
		{
		}

		public TElXMLCertifiedRole(short AVersion, string AName)
			: this(AVersion, AName, false)
        {
        }

		public TElXMLCertifiedRole(short AVersion, string AName, bool SupportedV141)
			: base(AVersion, AName, SupportedV141)
		{
		}
		
		public new class MetaClass : TElXMLEncapsulatedPKIData.MetaClass
		{
			public static readonly new MetaClass Instance;

			protected MetaClass() { }

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElXMLCertifiedRole);
			}

			public new object @new(short AVersion)
			{
				return new TElXMLCertifiedRole(AVersion);
			}
			
			public new object @new(short AVersion, string AName)
			{
				return new TElXMLCertifiedRole(AVersion, AName);
			}

			public override object @new(short AVersion, string AName, bool SupportedV141) 
			{
			  return new TElXMLCertifiedRole(AVersion, AName, SupportedV141);
			}
		}

		public override TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return TElXMLCertifiedRole.MetaClass.Instance;
		}
    }

    /// <summary>
    /// The same certificate list, except that CreatePKIData produces TElXMLCertifiedRole entries,
    /// so AddCertificate stores CertifiedRole elements.
    /// </summary>
    public class TElXMLCertifiedRolesList : TElXMLEncapsulatedX509Certificates
    {
		protected override TElXMLEncapsulatedPKIData CreatePKIData(short AXAdESVersion)
		{
			TElXMLEncapsulatedPKIData RetVal = new TElXMLCertifiedRole(AXAdESVersion);
			return RetVal;
		}

		public TElXMLCertifiedRolesList()
          : base()
		{
		}
    }
}
