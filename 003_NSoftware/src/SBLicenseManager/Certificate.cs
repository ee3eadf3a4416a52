/*
 * Wraps a native X.509 certificate object and exposes its fields as strings, byte arrays, flags
 * and integers. Each getter and setter reads or writes the native certificate directly, with
 * extension-backed values guarded by bits in Extensions.Included, and multi-valued extensions
 * travel as '|'-joined text. The key algorithm and curve names are cached in fields that start
 * empty and are filled lazily from the key data. Constructors either build a fresh certificate or
 * hand a new native object, a source and an optional password to a helper, and copying runs
 * through CreateNew, Assign and SetCertificate.
 */
using System.IO;

namespace SBLicenseManager
{
	[sbx200jd("Certificate", 257, "")]
	public class Certificate : ApiObject
	{
		/// <summary>
		/// The native certificate behind every accessor; it is created in each constructor and
		/// replaced by SetCertificate and cj, so readers must not hold on to an old instance.
		/// </summary>
		protected internal SBX509Ex.TElX509CertificateEx certificate;
		
		/// <summary>
		/// Cached key algorithm name; an empty value means GetKeyAlgorithm derives it from the
		/// certificate's PublicKeyAlgorithm on the next read.
		/// </summary>
		protected internal string keyAlgorithm;
		
		/// <summary>
		/// Cached curve name; an empty value means GetCurve tries to derive it from elliptic-curve
		/// key material on the next read.
		/// </summary>
		protected internal string curve;
		
		
		/// <summary>
		/// Lets the inherited CloneObject make a blank Certificate, which Assign then fills.
		/// </summary>
		public override ApiObject CreateNew()
		{
			return new Certificate();
		}
		
		protected internal void SetCertificate(SBX509Ex.TElX509CertificateEx source)
		{
			SetCertificate(source, true);
		}
		
		/// <summary>
		/// The old native object is passed through sbx200jo.a by reference before a new empty one
		/// takes its place. If the source has encoded data (CertificateSize &gt; 0) it is cloned
		/// whole, with the private key only when copyPrivateKey is true; otherwise only extensions,
		/// preferred hash, serial number, validity and the issuer and subject names are copied
		/// field by field, and copyPrivateKey has no effect. A null source throws at the size
		/// check.
		/// </summary>
		protected internal void SetCertificate(SBX509Ex.TElX509CertificateEx source, bool copyPrivateKey)
		{
			if (certificate != null)
			{
				object existing = certificate;
				sbx200jo.a(ref existing);
				certificate = (SBX509Ex.TElX509CertificateEx) existing;
			}
			certificate = new SBX509Ex.TElX509CertificateEx(null);
			if (source.CertificateSize > 0)
			{
				source.Clone(certificate, copyPrivateKey);
			}
			else
			{
				certificate.Extensions.Assign(source.Extensions);
				certificate.PreferredHashAlgorithm = source.PreferredHashAlgorithm;
				certificate.SerialNumber = source.SerialNumber;
				certificate.ValidFrom = source.ValidFrom;
				certificate.ValidTo = source.ValidTo;
				certificate.IssuerRDN.Assign(source.IssuerRDN);
				certificate.SubjectRDN.Assign(source.SubjectRDN);
			}
		}
		
		protected internal void SetCertificate(SBX509.TElX509Certificate source)
		{
			SetCertificate(source, true);
		}
		
		/// <summary>
		/// Same steps as the TElX509CertificateEx overload, except that the field-by-field branch
		/// leaves PreferredHashAlgorithm at the new object's default, since this source type is not
		/// read for it.
		/// </summary>
		protected internal void SetCertificate(SBX509.TElX509Certificate source, bool copyPrivateKey)
		{
			if (certificate != null)
			{
				object existing = certificate;
				sbx200jo.a(ref existing);
				certificate = (SBX509Ex.TElX509CertificateEx) existing;
			}
			certificate = new SBX509Ex.TElX509CertificateEx(null);
			if (source.CertificateSize > 0)
			{
				source.Clone(certificate, copyPrivateKey);
			}
			else
			{
				certificate.Extensions.Assign(source.Extensions);
				certificate.SerialNumber = source.SerialNumber;
				certificate.ValidFrom = source.ValidFrom;
				certificate.ValidTo = source.ValidTo;
				certificate.IssuerRDN.Assign(source.IssuerRDN);
				certificate.SubjectRDN.Assign(source.SubjectRDN);
			}
		}
		
		/// <summary>
		/// The save runs twice: the first call starts from a null buffer and a size of zero, and
		/// the second runs on the buffer returned by sbx200jo.a for the size the first call left in
		/// size.
		/// </summary>
		public byte[] GetBytes()
		{
			int size = 0;
			byte[] buffer = null;
			certificate.SaveToBuffer(ref buffer, ref size);
			buffer = sbx200jo.a(buffer, size);
			certificate.SaveToBuffer(ref buffer, ref size);
			buffer = sbx200jo.a(buffer, size);
			return buffer;
		}
		
		public bool GetIsCA()
		{
			// Bit 256 of Included guards the BasicConstraints extension; true needs both that bit
			// and the CA flag, so a certificate with the extension present but CA false reads as
			// false.
			return (256 & certificate.Extensions.Included) == 256 && certificate.Extensions.BasicConstraints.CA;
		}
		
		public void SetIsCA(bool value)
		{
			if (value)
			{
				certificate.Extensions.Included = certificate.Extensions.Included | 256;
				certificate.Extensions.BasicConstraints.CA = true;
			}
			else
			{
				// Turning CA off only clears bit 256 (-257 is ~256) and leaves the CA flag as it
				// was; GetIsCA still reads false because it checks the bit first.
				certificate.Extensions.Included = certificate.Extensions.Included & -257;
			}
		}
		
		public byte[] GetAuthorityKeyID()
		{
			// Bit 1 guards the authority key identifier; without it the value from sbx200jo.h is
			// returned instead of the identifier.
			if ((1 & certificate.Extensions.Included) == 1)
			{
				return certificate.Extensions.AuthorityKeyIdentifier.KeyIdentifier;
			}
			return sbx200jo.h();
		}
		
		/// <summary>
		/// Joins every DNS, URI and IP name of every distribution point with '|', skipping other
		/// name types and empty values, then drops the trailing separator; e.g. two points with
		/// URIs "a" and "b" build "a|b|" and return "a|b". Without bit 4096 the result is "".
		/// </summary>
		public string GetCRLDistributionPoints()
		{
			string result = "";
			if ((4096 & certificate.Extensions.Included) == 4096)
			{
				for (int pointIndex = 0; pointIndex < certificate.Extensions.CRLDistributionPoints.Count; pointIndex++)
				{
					SBX509Ext.TElDistributionPoint point = certificate.Extensions.CRLDistributionPoints[pointIndex];
					for (int nameIndex = 0; nameIndex < point.Name.Count; nameIndex++)
					{
						SBX509Ext.TElGeneralName name = point.Name[nameIndex];
						string location;
						if (name.NameType == SBX509Ext.TSBGeneralName.gnDNSName)
						{
							location = name.DNSName;
						}
						else if (name.NameType == SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier)
						{
							location = name.UniformResourceIdentifier;
						}
						else if (name.NameType == SBX509Ext.TSBGeneralName.gnIPAddress)
						{
							location = name.IpAddress;
						}
						else
						{
							location = "";
						}
						if (!string.IsNullOrEmpty(location))
						{
							result = string.Concat(result, location, "|");
						}
					}
				}
				if (!string.IsNullOrEmpty(result))
				{
					result = SBStrUtils.__Global.StringSubstring(result, 0, result.Length - 1);
				}
			}
			return result;
		}
		
		public void SetCRLDistributionPoints(string value)
		{
			// An empty value clears bit 4096 (-4097 is ~4096), removing the extension while
			// leaving the point list as it was.
			if (string.IsNullOrEmpty(value))
			{
				certificate.Extensions.Included = certificate.Extensions.Included & -4097;
			}
			else
			{
				string[] urls = SBStrUtils.__Global.StringSplit(value, '|', true);
				if (urls != null && urls.Length > 0)
				{
					certificate.Extensions.Included = certificate.Extensions.Included | 4096;
					// The list is resized to the number of parts and every point is rewritten with
					// one URI name, so DNS or IP names read by the getter come back as URIs after
					// a round trip.
					certificate.Extensions.CRLDistributionPoints.Count = urls.Length;
					for (int index = 0; index < urls.Length; index++)
					{
						SBX509Ext.TElDistributionPoint point = certificate.Extensions.CRLDistributionPoints[index];
						point.Included = 1;
						point.Name.Clear();
						point.Name.Add();
						point.Name[0].NameType = SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier;
						point.Name[0].UniformResourceIdentifier = urls[index];
					}
				}
				else
				{
					certificate.Extensions.Included = certificate.Extensions.Included & -4097;
				}
			}
		}
		
		public string GetCurve()
		{
			// Only derived when nothing is cached and the key is elliptic-curve; for other keys
			// the cached value, "" from a constructor, is returned.
			if (string.IsNullOrEmpty(curve) && certificate.KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial)
			{
				SBPublicKeyCrypto.TElECKeyMaterial ecKey = certificate.KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial;
				curve = sbx200kj.a(ecKey.Curve);
				// When sbx200kj.a gives no name, the curve's OID rendered as text is used instead.
				if (string.IsNullOrEmpty(curve))
				{
					curve = SBStrUtils.__Global.OIDToStr(ecKey.CurveOID);
				}
			}
			return curve;
		}
		
		public void SetCurve(string value)
		{
			curve = value;
		}
		
		public byte[] GetFingerprint()
		{
			// SHA-1 of the certificate, turned into a 160-bit (20-byte) array; GetKeyFingerprint
			// does the same over the key hash.
			return SBUtils.__Global.DigestToByteArray160(certificate.GetHashSHA1());
		}
		
		public byte[] GetKeyFingerprint()
		{
			return SBUtils.__Global.DigestToByteArray160(certificate.GetKeyHashSHA1());
		}
		
		/// <summary>
		/// Always "" here; FriendlyName has no other source.
		/// </summary>
		public string GetFriendlyName()
		{
			return "";
		}
		
		public string GetHashAlgorithm()
		{
			return sbx200kj.d(certificate.PreferredHashAlgorithm);
		}
		
		public void SetHashAlgorithm(string value)
		{
			certificate.PreferredHashAlgorithm = sbx200kj.e(value);
		}
		
		public string GetIssuer()
		{
			return sbx200kj.a(certificate.IssuerRDN);
		}

		public string GetIssuerRDN()
		{
			return certificate.IssuerRDN.SaveToDNString();
		}

		public void SetIssuerRDN(string value)
		{
			certificate.IssuerRDN.LoadFromDNString(value, true);
		}

		public string GetKeyAlgorithm()
		{
			// Cached after the first read, so a value set through SetKeyAlgorithm stays in place
			// even if it differs from the certificate's own key algorithm.
			if (string.IsNullOrEmpty(keyAlgorithm))
			{
				keyAlgorithm = sbx200kj.b(certificate.PublicKeyAlgorithm);
			}
			return keyAlgorithm;
		}

		public void SetKeyAlgorithm(string value)
		{
			keyAlgorithm = value;
		}

		public int GetKeyBits()
		{
			return certificate.GetPublicKeySize();
		}

		public int GetKeyUsage()
		{
			return sbx200kj.a(certificate.Extensions);
		}

		public void SetKeyUsage(int value)
		{
			sbx200kj.a(value, certificate.Extensions);
		}

		public bool GetKeyValid()
		{
			return certificate.IsKeyValid();
		}

		public string GetOCSPLocations()
		{
			string result = "";
			// Bit 8192 guards the authority information access list; only entries whose access
			// method equals the OCSP OID are read, and their DNS, URI or IP locations are joined
			// with '|' as in GetCRLDistributionPoints.
			if ((8192 & certificate.Extensions.Included) == 8192)
			{
				for (int index = 0; index < certificate.Extensions.AuthorityInformationAccess.Count; index++)
				{
					if (SBUtils.__Global.CompareContent(certificate.Extensions.AuthorityInformationAccess[index].AccessMethod, SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP))
					{
						SBX509Ext.TElAccessDescription description = certificate.Extensions.AuthorityInformationAccess[index];
						string location;
						if (description.AccessLocation.NameType == SBX509Ext.TSBGeneralName.gnDNSName)
						{
							location = description.AccessLocation.DNSName;
						}
						else if (description.AccessLocation.NameType == SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier)
						{
							location = description.AccessLocation.UniformResourceIdentifier;
						}
						else if (description.AccessLocation.NameType == SBX509Ext.TSBGeneralName.gnIPAddress)
						{
							location = description.AccessLocation.IpAddress;
						}
						else
						{
							location = "";
						}
						if (!string.IsNullOrEmpty(location))
						{
							result = string.Concat(result, location, "|");
						}
					}
				}
				if (!string.IsNullOrEmpty(result))
				{
					result = SBStrUtils.__Global.StringSubstring(result, 0, result.Length - 1);
				}
			}
			return result;
		}

		public void SetOCSPLocations(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				certificate.Extensions.Included = certificate.Extensions.Included & -8193;
			}
			else
			{
				string[] urls = SBStrUtils.__Global.StringSplit(value, '|', true);
				if (urls != null && urls.Length > 0)
				{
					certificate.Extensions.Included = certificate.Extensions.Included | 8192;
					// The whole access list is resized to the number of parts and every entry is
					// overwritten as an OCSP URI, so any entries with other access methods are
					// gone afterwards.
					certificate.Extensions.AuthorityInformationAccess.Count = urls.Length;
					for (int index = 0; index < urls.Length; index++)
					{
						SBX509Ext.TElAccessDescription description = certificate.Extensions.AuthorityInformationAccess[index];
						description.AccessMethod = (byte[]) SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP;
						description.AccessLocation.NameType = SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier;
						description.AccessLocation.UniformResourceIdentifier = urls[index];
					}
				}
				else
				{
					certificate.Extensions.Included = certificate.Extensions.Included & -8193;
				}
			}
		}

		public int GetOrigin()
		{
			// Always 0; Origin has no other source.
			return 0;
		}

		public string GetPolicyIDs()
		{
			// Starts as null rather than "": when bit 16 is set but the policy list is empty the
			// loop never runs and null is returned, while a cleared bit gives "".
			string result = null;
			if ((16 & certificate.Extensions.Included) == 16)
			{
				for (int index = 0; index < certificate.Extensions.CertificatePolicies.Count; index++)
				{
					// Each policy OID is rendered as text and followed by '|'; the last separator
					// is cut off below, so two policies "1.2" and "3.4" return "1.2|3.4".
					result = string.Concat(result, SBStrUtils.__Global.OIDToStr(certificate.Extensions.CertificatePolicies[index].PolicyIdentifier),
						"|");
				}
				if (!string.IsNullOrEmpty(result))
				{
					result = SBStrUtils.__Global.StringSubstring(result, 0, result.Length - 1);
				}
			}
			else
			{
				result = "";
			}
			return result;
		}

		public void SetPolicyIDs(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				certificate.Extensions.Included = certificate.Extensions.Included & -17;
			}
			else
			{
				string[] policies = SBStrUtils.__Global.StringSplit(value, '|', true);
				if (policies != null && policies.Length > 0)
				{
					certificate.Extensions.Included = certificate.Extensions.Included | 16;
					// The policy list is resized to the number of parts and each entry gets the
					// OID parsed from its part, replacing any earlier policies.
					certificate.Extensions.CertificatePolicies.Count = policies.Length;
					for (int index = 0; index < policies.Length; index++)
					{
						certificate.Extensions.CertificatePolicies[index].PolicyIdentifier = SBStrUtils.__Global.StrToOID(policies[index]);
					}
				}
				else
				{
					certificate.Extensions.Included = certificate.Extensions.Included & -17;
				}
			}
		}

		public byte[] GetPrivateKeyBytes()
		{
			return certificate.SaveKeyToBuffer("", 1);
		}

		public byte[] GetPublicKeyBytes()
		{
			return certificate.GetPublicKeyBlob();
		}

		public bool GetPrivateKeyExists()
		{
			return certificate.PrivateKeyExists;
		}

		public bool GetPrivateKeyExtractable()
		{
			return certificate.PrivateKeyExtractable;
		}

		public byte[] GetRSAModulus()
		{
			// Modulus and exponent exist only for RSA keys; any other key type yields the
			// sbx200jo.h value instead.
			if (certificate.KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)
			{
				return (certificate.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).PublicModulus;
			}
			return sbx200jo.h();
		}

		public byte[] GetRSAExponent()
		{
			if (certificate.KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)
			{
				return (certificate.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).PublicExponent;
			}
			return sbx200jo.h();
		}

		public bool GetSelfSigned()
		{
			return certificate.SelfSigned;
		}

		public byte[] GetSerialNumber()
		{
			return certificate.SerialNumber;
		}

		public void SetSerialNumber(byte[] value)
		{
			certificate.SerialNumber = sbx200jt.a(value);
		}

		public void SetSerialNumber(byte[] buffer, int offset, int count)
		{
			certificate.SerialNumber = sbx200jt.a(buffer, offset, count);
		}

		public string GetSigAlgorithm()
		{
			return sbx200kj.b(certificate.SignatureAlgorithm);
		}

		public string GetSubject()
		{
			return sbx200kj.a(certificate.SubjectRDN);
		}

		public string GetSubjectRDN()
		{
			return certificate.SubjectRDN.SaveToDNString();
		}

		public void SetSubjectRDN(string value)
		{
			certificate.SubjectRDN.LoadFromDNString(value, true);
		}

		public byte[] GetSubjectKeyID()
		{
			// Bit 2 guards the subject key identifier; without it the sbx200jo.h value is
			// returned.
			if ((2 & certificate.Extensions.Included) == 2)
			{
				return certificate.Extensions.SubjectKeyIdentifier.KeyIdentifier;
			}
			return sbx200jo.h();
		}

		public void SetSubjectKeyID(byte[] value)
		{
			// A null or empty value clears bit 2 (-3 is ~2) rather than storing an empty
			// identifier.
			if (value == null || value.Length == 0)
			{
				certificate.Extensions.Included = certificate.Extensions.Included & -3;
			}
			else
			{
				certificate.Extensions.Included = certificate.Extensions.Included | 2;
				certificate.Extensions.SubjectKeyIdentifier.KeyIdentifier = sbx200jt.a(value);
			}
		}

		public void SetSubjectKeyID(byte[] buffer, int offset, int count)
		{
			// The emptiness test looks at the whole buffer, not at count, so a non-empty buffer
			// with count 0 still sets bit 2.
			if (buffer == null || buffer.Length == 0)
			{
				certificate.Extensions.Included = certificate.Extensions.Included & -3;
			}
			else
			{
				certificate.Extensions.Included = certificate.Extensions.Included | 2;
				certificate.Extensions.SubjectKeyIdentifier.KeyIdentifier = sbx200jt.a(buffer, offset, count);
			}
		}

		public string GetValidFrom()
		{
			return sbx200jo.d(certificate.ValidFrom);
		}

		public void SetValidFrom(string value)
		{
			certificate.ValidFrom = sbx200jo.w(value);
		}

		public string GetValidTo()
		{
			return sbx200jo.d(certificate.ValidTo);
		}

		public void SetValidTo(string value)
		{
			certificate.ValidTo = sbx200jo.w(value);
		}

		/// <summary>
		/// A new certificate is valid from the current UTC time to one year later, and both caches
		/// start empty so their getters derive values from the key.
		/// </summary>
		public Certificate()
		{
			certificate = new SBX509Ex.TElX509CertificateEx(null);
			certificate.ValidFrom = SBUtils.__Global.DateTimeUtcNow();
			certificate.ValidTo = SBUtils.__Global.DateTimeAddYears(certificate.ValidFrom, 1);
			curve = "";
			keyAlgorithm = "";
		}

		[sbx200jg("", true)]
		public Certificate(string fileName)
		{
			certificate = new SBX509Ex.TElX509CertificateEx(null);
			curve = "";
			keyAlgorithm = "";
			// The caches are cleared before the native object is handed to sbx200rj.b; the
			// constructors without a password pass "".
			sbx200rj.b(certificate, fileName, "");
		}

		[sbx200jg("", true)]
		public Certificate(string fileName, string password)
		{
			certificate = new SBX509Ex.TElX509CertificateEx(null);
			curve = "";
			keyAlgorithm = "";
			sbx200rj.b(certificate, fileName, password);
		}

		[sbx200jg("", true)]
		public Certificate(Stream stream)
		{
			certificate = new SBX509Ex.TElX509CertificateEx(null);
			curve = "";
			keyAlgorithm = "";
			sbx200rj.b(certificate, stream, "");
		}

		[sbx200jg("", true)]
		public Certificate(Stream stream, string password)
		{
			certificate = new SBX509Ex.TElX509CertificateEx(null);
			curve = "";
			keyAlgorithm = "";
			sbx200rj.b(certificate, stream, password);
		}

		[sbx200jg("", true)]
		public Certificate(byte[] buffer, int offset, int count)
		{
			certificate = new SBX509Ex.TElX509CertificateEx(null);
			curve = "";
			keyAlgorithm = "";
			sbx200rj.b(certificate, buffer, offset, count, "");
		}

		[sbx200jg("", true)]
		public Certificate(byte[] buffer, int offset, int count, string password)
		{
			certificate = new SBX509Ex.TElX509CertificateEx(null);
			curve = "";
			keyAlgorithm = "";
			sbx200rj.b(certificate, buffer, offset, count, password);
		}

		[sbx200jg("", true)]
		public Certificate(byte[] certBuffer, int certOffset, int certCount, byte[] keyBuffer, int keyOffset, int keyCount, string password)
		{
			certificate = new SBX509Ex.TElX509CertificateEx(null);
			curve = "";
			keyAlgorithm = "";
			// Certificate and key come from separate buffers, each with its own offset and count,
			// and go to sbx200rj.a together with the password.
			sbx200rj.a(certificate, certBuffer, certOffset, certCount, keyBuffer, keyOffset, keyCount, password);
		}

		[sbx200jg("", true)]
		public Certificate(string certFile, string keyFile, string password)
		{
			certificate = new SBX509Ex.TElX509CertificateEx(null);
			curve = "";
			keyAlgorithm = "";
			sbx200rj.a(certificate, certFile, keyFile, password);
		}

		[sbx200jg("", true)]
		public Certificate(Stream certStream, Stream keyStream, string password)
		{
			certificate = new SBX509Ex.TElX509CertificateEx(null);
			curve = "";
			keyAlgorithm = "";
			sbx200rj.a(certificate, certStream, keyStream, password);
		}

		public override void cj()
		{
			// The native object goes through sbx200jo.a by reference and whatever comes back is
			// stored before base.cj runs.
			object existing = certificate;
			sbx200jo.a(ref existing);
			certificate = (SBX509Ex.TElX509CertificateEx) existing;
			base.cj();
		}

		public override void Assign(ApiObject source)
		{
			// For a source that is not a Certificate, sbx200jo.c is called before the cast.
			if (!(source is Certificate))
			{
				sbx200jo.c();
			}
			Certificate other = source as Certificate;
			// The one-argument SetCertificate passes true, so the private key is copied with the
			// certificate; the caches are then copied as they stand, even when empty.
			SetCertificate(other.NativeCertificate);
			curve = other.curve;
			keyAlgorithm = other.keyAlgorithm;
		}

		public byte[] Bytes
		{
			get
			{
				// Each read saves the certificate again, so callers get a newly built array every
				// time.
				return GetBytes();
			}
		}

		public string CRLDistributionPoints
		{
			get
			{
				return GetCRLDistributionPoints();
			}
			set
			{
				SetCRLDistributionPoints(value);
			}
		}

		public string Curve
		{
			get
			{
				return GetCurve();
			}
			set
			{
				SetCurve(value);
			}
		}

		public byte[] PrivateKeyBytes
		{
			get
			{
				return GetPrivateKeyBytes();
			}
		}

		public byte[] PublicKeyBytes
		{
			get
			{
				return GetPublicKeyBytes();
			}
		}

		public bool KeyValid
		{
			get
			{
				return GetKeyValid();
			}
		}

		public string KeyAlgorithm
		{
			get
			{
				return GetKeyAlgorithm();
			}
			set
			{
				SetKeyAlgorithm(value);
			}
		}

		public string SigAlgorithm
		{
			get
			{
				return GetSigAlgorithm();
			}
		}

		public string HashAlgorithm
		{
			get
			{
				return GetHashAlgorithm();
			}
			set
			{
				SetHashAlgorithm(value);
			}
		}

		public int KeyBits
		{
			get
			{
				return GetKeyBits();
			}
		}

		public byte[] RSAModulus
		{
			get
			{
				return GetRSAModulus();
			}
		}

		public byte[] RSAExponent
		{
			get
			{
				return GetRSAExponent();
			}
		}

		public byte[] Fingerprint
		{
			get
			{
				return GetFingerprint();
			}
		}

		public byte[] KeyFingerprint
		{
			get
			{
				return GetKeyFingerprint();
			}
		}

		public string FriendlyName
		{
			get
			{
				return GetFriendlyName();
			}
		}

		public byte[] SerialNumber
		{
			get
			{
				return GetSerialNumber();
			}
			set
			{
				SetSerialNumber(value);
			}
		}

		public string ValidFrom
		{
			get
			{
				return GetValidFrom();
			}
			set
			{
				SetValidFrom(value);
			}
		}

		public string ValidTo
		{
			get
			{
				return GetValidTo();
			}
			set
			{
				SetValidTo(value);
			}
		}

		public bool PrivateKeyExists
		{
			get
			{
				return GetPrivateKeyExists();
			}
		}

		public bool PrivateKeyExtractable
		{
			get
			{
				return GetPrivateKeyExtractable();
			}
		}

		public bool SelfSigned
		{
			get
			{
				return GetSelfSigned();
			}
		}

		public string OCSPLocations
		{
			get
			{
				return GetOCSPLocations();
			}
			set
			{
				SetOCSPLocations(value);
			}
		}

		public string PolicyIDs
		{
			get
			{
				return GetPolicyIDs();
			}
			set
			{
				SetPolicyIDs(value);
			}
		}

		public string Issuer
		{
			get
			{
				return GetIssuer();
			}
		}

		public string IssuerRDN
		{
			get
			{
				return GetIssuerRDN();
			}
			set
			{
				SetIssuerRDN(value);
			}
		}

		public string Subject
		{
			get
			{
				return GetSubject();
			}
		}

		public string SubjectRDN
		{
			get
			{
				return GetSubjectRDN();
			}
			set
			{
				SetSubjectRDN(value);
			}
		}

		public byte[] SubjectKeyID
		{
			get
			{
				return GetSubjectKeyID();
			}
			set
			{
				SetSubjectKeyID(value);
			}
		}

		public int KeyUsage
		{
			get
			{
				return GetKeyUsage();
			}
			set
			{
				SetKeyUsage(value);
			}
		}

		/// <summary>
		/// Backed by GetOrigin, which always returns 0.
		/// </summary>
		[sbx200je("", "", "Storage", "-linux", "always_writable")]
		public int Origin
		{
			get
			{
				return GetOrigin();
			}
		}

		[sbx200je(false)]
		public SBX509Ex.TElX509CertificateEx NativeCertificate
		{
			// Returns the live native object, not a copy, so changes made through it show in every
			// accessor of this Certificate.
			get { return certificate; }
		}
	}
}
