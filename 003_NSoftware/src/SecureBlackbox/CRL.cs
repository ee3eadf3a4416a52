using System.IO;
using System.ComponentModel;
using SBUtils;
using SBConstants;

namespace SecureBlackbox
{
	/// <summary>
	///The properties of a CRL.
	///This type contains information about the CRL file that has been downloaded or loaded
	/// from file.
	///</summary>
	[sbx200jd("CRL", 263, "")]
	public class CRL : sbx200hl
	{
		protected string location;
		/// <summary>
		/// Owned by this object and released in cj. NativeCRL exposes the same instance, not a
		/// copy.
		/// </summary>
		protected SBCRLEx.TElCertificateRevocationListEx nativeCRL;

		public override void j(sbx200hl source)
		{
			if (!((object)source is CRL))
			{
				sbx200jo.c();
			}
			// The source's native CRL is copied into this object's existing native instance
			// through Assign, so the target keeps its own native object.
			nativeCRL.Assign((SBCRL.TElAbstractCRL)(((object)source as CRL).nativeCRL));
			location = (((object)source as CRL).location);
		}

		public override sbx200hl i()
		{
			sbx200hl result = new CRL();
			return result;
		}

		public string GetLocation()
		{
			string result = location;
			return result;
		}

		public byte[] GetBytes()
		{
			byte[] result = nativeCRL.SaveToBuffer();
			return result;
		}

		public string GetIssuerRDN()
		{
			string result = nativeCRL.Issuer.SaveToDNString();
			return result;
		}

		public string GetIssuer()
		{
			string result = sbx200kj.a(nativeCRL.Issuer);
			return result;
		}

		public string GetThisUpdate()
		{
			string result = sbx200jo.d(nativeCRL.ThisUpdate);
			return result;
		}

		public string GetNextUpdate()
		{
			string result = sbx200jo.d(nativeCRL.NextUpdate);
			return result;
		}

		public int GetEntryCount()
		{
			int result = nativeCRL.Count;
			return result;
		}

		public byte[] GetTBS()
		{
			byte[] result = nativeCRL.TBS;
			return result;
		}

		public string GetSigAlgorithm()
		{
			string result = sbx200kj.b(nativeCRL.SignatureAlgorithm);
			return result;
		}

		public byte[] GetCAKeyID()
		{
			byte[] result;
			// The key identifier is read only when bit 0 of Included is set. Otherwise the value
			// comes from sbx200jo.h.
			if ((1 & nativeCRL.Extensions.Included) == 1)
			{
				result = nativeCRL.Extensions.AuthorityKeyIdentifier.KeyIdentifier;
			}
			else
			{
				result = sbx200jo.h();
			}
			return result;
		}

		public void SetCAKeyID(byte[] value)
		{
			int length;
			if (value != null)
			{
				length = value.Length;
			}
			else
			{
				length = 0;
			}
			// A null or zero-length value removes the extension instead of storing an empty
			// identifier.
			if (length > 0)
			{
				// OR with 1 sets bit 0 and leaves the other flags. For example, 4 | 1 = 5.
				nativeCRL.Extensions.Included = nativeCRL.Extensions.Included | 1;
				nativeCRL.Extensions.AuthorityKeyIdentifier.KeyIdentifier = value;
			}
			else
			{
				// 65534 clears bit 0 and keeps bits 1 to 15. For example, 5 & 65534 = 4.
				nativeCRL.Extensions.Included = nativeCRL.Extensions.Included & 65534;
			}
		}
		/// <summary>
		///Creates a new CRL object.
		///</summary>
		public CRL()
		{
			nativeCRL = new SBCRLEx.TElCertificateRevocationListEx((SBBaseClasses.Component)null);
		}

		/// <summary>
		///Creates a new CRL object loaded from the given location.
		///</summary>
		[sbx200jg("", true)]
		public CRL(string location)
		{
			nativeCRL = new SBCRLEx.TElCertificateRevocationListEx((SBBaseClasses.Component)null);
			sbx200rj.a((SBCRL.TElCertificateRevocationList)nativeCRL, location);
			// Only this constructor records where the CRL came from.
			this.location = (location);
		}

		/// <summary>
		///Creates a new CRL object loaded from a stream.
		///</summary>
		[sbx200jg("", true)]
		public CRL(System.IO.Stream stream)
		{
			nativeCRL = new SBCRLEx.TElCertificateRevocationListEx((SBBaseClasses.Component)null);
			sbx200rj.a((SBCRL.TElCertificateRevocationList)nativeCRL, stream);
			// Location reads this object's own field, so the field keeps its default and a
			// stream-loaded CRL has no location.
			location = (Location);
		}

		/// <summary>
		///Creates a new CRL object loaded from a part of a byte array.
		///</summary>
		[sbx200jg("", true)]
		public CRL(byte[] buffer, int offset, int size)
		{
			nativeCRL = new SBCRLEx.TElCertificateRevocationListEx((SBBaseClasses.Component)null);
			// The location is not set here either.
			sbx200rj.a((SBCRL.TElCertificateRevocationList)nativeCRL, buffer, offset, size);
		}

		///Disposes the object.
		public override void cj()
		{
			object o = nativeCRL;
			sbx200jo.a(ref o);
			nativeCRL = (SBCRLEx.TElCertificateRevocationListEx)o;
			base.cj();
		}

		/// <summary>
		/// The URL of the CRL.
		///</summary>
		public string Location
		{
			get
			{
				return GetLocation();
			}
		}

		/// <summary>
		/// Contains the bytes of the CRL.
		///</summary>
		public byte[] Bytes
		{
			get
			{
				return GetBytes();
			}
		}

		/// <summary>
		/// Contains the distinguished name of the CRL issuer.
		///</summary>
		public string IssuerRDN
		{
			get
			{
				return GetIssuerRDN();
			}
		}

		/// <summary>
		/// Contains the CRL issuer name.
		///</summary>
		public string Issuer
		{
			get
			{
				return GetIssuer();
			}
		}

		/// <summary>
		/// The date of the current CRL release.
		///</summary>
		public string ThisUpdate
		{
			get
			{
				return GetThisUpdate();
			}
		}

		/// <summary>
		/// The date of the next CRL release.
		///</summary>
		public string NextUpdate
		{

			get
			{
				return GetNextUpdate();
			}
		}

		/// <summary>
		/// Contains the count of the entries in the CRL.
		///</summary>
		public int EntryCount
		{

			get
			{
				return GetEntryCount();
			}
		}

		/// <summary>
		/// Contains the CRL fields that are signed by the signature.
		///</summary>
		public byte[] TBS
		{

			get
			{
				return GetTBS();
			}
		}

		/// <summary>
		/// Contains the signature algorithm used for CRL signing.
		///</summary>
		public string SigAlgorithm
		{

			get
			{
				return GetSigAlgorithm();
			}
		}
		/// <summary>
		/// Contains the key identifier extracted from the CRLs Authority Key Identifier extension.
		///</summary>
		public byte[] CAKeyID
		{

			get
			{
				return GetCAKeyID();
			}
			set
			{
				SetCAKeyID(value);
			}
		}
		///Contains the native CRL object.
		[sbx200je(false)]
		public SBCRLEx.TElCertificateRevocationListEx NativeCRL
		{ 
      get { return nativeCRL; } 
		}
	}




}
