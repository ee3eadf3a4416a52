/*
 * Scans a certificate storage for the next certificate that meets a set of search criteria.
 * Criteria is a bit mask that selects which tests run: issuer and subject RDN, validity dates, key
 * and signature algorithm, key size, authority and subject key identifiers, key usage, e-mail
 * addresses, serial number, public key hash and whole-certificate hash. Each test reads the
 * matching property set on this object. FindNext keeps its position in FLastIndex between calls,
 * so repeated calls walk the storage forward, and assigning Criteria moves that position back to
 * the start. Options bit 1 makes every enabled test mandatory; without it, one passing test is
 * enough.
 */
using System;
using System.ComponentModel;

using SBHashFunction;
using SBRDN;
using SBX509;
using SBASN1Tree;
using SBSHA256;
using SBCryptoProv;
using SBASN1;
using SBPKCS12;
using SBPEM;
using SBConstants;
using SBUtils;
using SBStringList;
using SBTypes;
using SBBaseClasses;
using SBLists;

namespace SBCustomCertStorage
{
    /// <summary>
    /// This class incapsulates the certificate lookup query results.
    /// 
    /// </summary>
    public class TElCertificateLookup : TSBControlBase
	{
		/// <summary>
		/// Bit mask of enabled tests. Bits 0 to 12 select, in the order FindNext checks them:
		/// issuer, subject, dates, public key algorithm, signature algorithm, key size, authority
		/// key id, subject key id (0x80), key usage (0x100), e-mail (0x200), serial (0x400), public
		/// key hash (0x800) and certificate hash (0x1000).
		/// </summary>
		protected internal int FCriteria;
		/// <summary>
		/// Bit 0 chooses strict RDN comparison over the non-strict one, bit 1 requires all enabled
		/// tests to pass, and bit 2 compares RDNs through their string forms.
		/// </summary>
		protected internal short FOptions;
		protected internal TElRelativeDistinguishedName FIssuerRDN;
		protected internal TElRelativeDistinguishedName FSubjectRDN;
		protected internal DateTime FValidFrom;
		protected internal DateTime FValidTo;
		protected internal int FPublicKeyAlgorithm;
		protected internal int FSignatureAlgorithm;
		protected internal int FPublicKeySizeMin;
		protected internal int FPublicKeySizeMax;
		protected internal Byte[] FAuthorityKeyIdentifier;
		protected internal Byte[] FSubjectKeyIdentifier;
		protected internal int FKeyUsage;
		protected internal TElStringList FEmailAddresses;
		protected internal Byte[] FSerialNumber;
		protected internal Byte[] FPublicKeyHash;
		protected internal int FPublicKeyHashAlgorithm;
		protected internal Byte[] FCertificateHash;
		protected internal int FCertificateHashAlgorithm;
		/// <summary>
		/// The date test matches this against exact values, not single bits. Only the values 1 to
		/// 7, each listed in FindNext, choose a comparison; any other value, including 0, lets
		/// every certificate pass the date test.
		/// </summary>
		protected internal short FDateLookupOptions;
		protected internal TSBKeySizeLookupOption FKeySizeLookupOption;
		protected internal short FKeyUsageLookupOptions;
		/// <summary>
		/// Index of the last certificate FindNext examined, or -1 before the first call; the next
		/// search starts at FLastIndex + 1.
		/// </summary>
		protected internal int FLastIndex;

		/// <summary>
		/// Returns the index of the next matching certificate after FLastIndex, or -1 when the end
		/// of Storage is reached without a match. With Options bit 1 clear, a certificate matches
		/// when any enabled test passes. With it set, the first failing test skips the certificate,
		/// and a certificate that passes every enabled test matches as long as at least one test
		/// was enabled. If Criteria is 0, Suitable never becomes true and the result is -1.
		/// </summary>
		protected internal virtual int FindNext(TElCustomCertStorage Storage)
		{
var Result = default(int);
			Result = -1;

			var i = FLastIndex + 1;
			while (i < Storage.Count)
			{
				// Recorded before any test runs, so the continue statements below, which abandon
				// this certificate, still advance the position and a later call never revisits it.
				FLastIndex = i;
				var Cert = Storage[i];

var Suitable = false;

				// Advanced here, before the tests, because each continue jumps straight back to
				// the loop condition; this is why a match returns i - 1.
				i++;
				if ((FCriteria & ((1 << (0))) ) == ((1 << (0))))
				{
var CurrMatch = default(bool);
					// The RDN comparison function is chosen from Options bit 2 (string form) and
					// bit 0 (strict), giving four variants; the subject test below uses the same
					// choice.
					if ((FOptions & (1 << (2))) == (1 << (2)))
					{
						if ((FOptions & ((1 << (0))) ) == ((1 << (0))))
							CurrMatch = SBRDN.__Global.CompareRDNAsStrings(FIssuerRDN, Cert.IssuerRDN);
						else
							CurrMatch = SBRDN.__Global.NonstrictCompareRDNAsStrings(FIssuerRDN, Cert.IssuerRDN);
					}
					else if ((FOptions & ((1 << (0))) ) == ((1 << (0))))
						CurrMatch = SBRDN.__Global.CompareRDN(FIssuerRDN, Cert.IssuerRDN);
					else
						CurrMatch = SBRDN.__Global.NonstrictCompareRDN(FIssuerRDN, Cert.IssuerRDN);

					// With Options bit 1 set, a failed test drops the certificate at once and the
					// remaining tests are never evaluated; every later test repeats this step.
					if (!CurrMatch && (FOptions & ((1 << (1))) ) == ((1 << (1))))
					{
						continue;
					}

					Suitable = (Suitable || CurrMatch);
				}

				if ((FCriteria & ((1 << (1))) ) == ((1 << (1))))
				{
var CurrMatch = default(bool);
					if ((FOptions & (1 << (2))) == (1 << (2)))
					{
						if ((FOptions & ((1 << (0))) ) == ((1 << (0))))
							CurrMatch = SBRDN.__Global.CompareRDNAsStrings(FSubjectRDN, Cert.SubjectRDN);
						else
							CurrMatch = SBRDN.__Global.NonstrictCompareRDNAsStrings(FSubjectRDN, Cert.SubjectRDN);
					}
					else if ((FOptions & ((1 << (0))) ) == ((1 << (0))))
						CurrMatch = SBRDN.__Global.CompareRDN(FSubjectRDN, Cert.SubjectRDN);
					else
						CurrMatch = SBRDN.__Global.NonstrictCompareRDN(FSubjectRDN, Cert.SubjectRDN);

					if (!CurrMatch && (FOptions & ((1 << (1))) ) == ((1 << (1))))
					{
						continue;
					}

					Suitable = (Suitable || CurrMatch);
				}

				if ((FCriteria & ((1 << (2))) ) == ((1 << (2))))
				{
var CurrMatch = default(bool);
					// The certificate's validity span is compared with this object's ValidFrom and
					// ValidTo. Example: with mode 5 (bits 0 and 2) and ValidFrom at day 10, a
					// certificate valid from day 1 to day 20 matches, since it starts on or before
					// that day and ends on or after it. Mode 3 instead matches certificates lying
					// wholly before or wholly after the ValidFrom..ValidTo span.
					if (FDateLookupOptions == (1 << (0)))
						CurrMatch = (Cert.ValidFrom <= FValidFrom) && (Cert.ValidTo <= FValidFrom);
					else if (FDateLookupOptions == ((1 << (0)) | (1 << (2))) )
						CurrMatch = (Cert.ValidFrom <= FValidFrom) && (Cert.ValidTo >= FValidFrom);
					else if (FDateLookupOptions == ((1 << (0)) | (1 << (1)) | (1 << (2))) )
						CurrMatch = (Cert.ValidFrom <= FValidFrom) && (Cert.ValidTo >= FValidTo);
					else if (FDateLookupOptions == ((1 << (1)) | (1 << (2))) )
						CurrMatch = (Cert.ValidFrom >= FValidFrom) && (Cert.ValidTo >= FValidTo);
					else if (FDateLookupOptions == (1 << (2)) )
						CurrMatch = (Cert.ValidFrom >= FValidFrom) && (Cert.ValidTo <= FValidTo);
					else if (FDateLookupOptions == ((1 << (0)) | (1 << (1)) ))
						CurrMatch = (Cert.ValidTo <= FValidFrom) || (Cert.ValidFrom >= FValidTo);
					else if (FDateLookupOptions == (1 << (1) ))
						CurrMatch = (Cert.ValidFrom >= FValidTo) && (Cert.ValidTo >= FValidTo);
					else
						CurrMatch = true;

					if (!CurrMatch && (FOptions & ((1 << (1))) ) == ((1 << (1))))
					{
						continue;
					}

					Suitable = (Suitable || CurrMatch);
				}

				if ((FCriteria & ((1 << (3))) ) == ((1 << (3))))
				{
var CurrMatch = Cert.PublicKeyAlgorithm == FPublicKeyAlgorithm;

					if (!CurrMatch && (FOptions & ((1 << (1))) ) == ((1 << (1))))
					{
						continue;
					}

					Suitable = (Suitable || CurrMatch);
				}

				if ((FCriteria & ((1 << (4))) ) == ((1 << (4))))
				{
var CurrMatch = Cert.SignatureAlgorithm == FSignatureAlgorithm;

					if (!CurrMatch && (FOptions & ((1 << (1))) ) == ((1 << (1))))
					{
						continue;
					}

					Suitable = (Suitable || CurrMatch);
				}

				if ((FCriteria & ((1 << (5))) ) == ((1 << (5))))
				{
var CurrMatch = default(bool);
					// ksloSmaller uses only PublicKeySizeMax, ksloGreater uses only
					// PublicKeySizeMin, and ksloBetween uses both bounds inclusively. For example,
					// between 1024 and 4096 matches a key size of 2048. Any other option value
					// fails the test.
					if (FKeySizeLookupOption == TSBKeySizeLookupOption.ksloSmaller)
						CurrMatch = Cert.GetPublicKeySize() <= FPublicKeySizeMax;
					else if (FKeySizeLookupOption == TSBKeySizeLookupOption.ksloGreater)
						CurrMatch = Cert.GetPublicKeySize() >= FPublicKeySizeMin;
					else if (FKeySizeLookupOption == TSBKeySizeLookupOption.ksloBetween)
						CurrMatch = ((Cert.GetPublicKeySize() <= FPublicKeySizeMax) && (Cert.GetPublicKeySize() >= FPublicKeySizeMin));
					else
						CurrMatch = false;

					if (!CurrMatch && (FOptions & ((1 << (1))) ) == ((1 << (1))))
					{
						continue;
					}

					Suitable = (Suitable || CurrMatch);
				}

				if ((FCriteria & ((1 << (6))) ) == ((1 << (6))))
				{
// The identifier is compared only when bit 0 of the certificate's Included mask is set; otherwise
// the && short-circuits and the test fails without reading the extension.
var CurrMatch = ((1 << (0))) == (Cert.Extensions.Included & ((1 << (0))) ) && SBUtils.__Global.CompareContent(FAuthorityKeyIdentifier, Cert.Extensions.AuthorityKeyIdentifier.KeyIdentifier);

					if (!CurrMatch && (FOptions & ((1 << (1))) ) == ((1 << (1))))
					{
						continue;
					}

					Suitable = (Suitable || CurrMatch);
				}

				if ((FCriteria & (0x80)) == (0x80))
				{
// Same pattern as the authority key test, but gated on Included bit 1 and compared against
// SubjectKeyIdentifier.
var CurrMatch = ((1 << (1))) == (Cert.Extensions.Included & ((1 << (1))) ) && SBUtils.__Global.CompareContent(FSubjectKeyIdentifier, Cert.Extensions.SubjectKeyIdentifier.KeyIdentifier);

					if (!CurrMatch && (FOptions & ((1 << (1))) ) == ((1 << (1))))
					{
						continue;
					}

					Suitable = (Suitable || CurrMatch);
				}

				if ((FCriteria & (0x100)) == (0x100))
				{
// In the all-required branch, usages not requested in KeyUsage are ignored. The certificate must
// carry the key usage extension (Included bit 2), and every requested bit from 0 to 8 must be set
// on it. For example, KeyUsage 0x21 asks for DigitalSignature and KeyCertSign.
var CurrMatch = default(bool);
					// KeyUsageLookupOptions bit 0 requires every requested usage; without it, any
					// one requested usage is enough.
					if ((FKeyUsageLookupOptions & ((1 << (0))) ) == ((1 << (0))))
						CurrMatch = (((1 << (2))) == (Cert.Extensions.Included & ((1 << (2))))) && (((FKeyUsage & (1 << (0))) != (1 << (0))) || Cert.Extensions.KeyUsage.DigitalSignature) && (((FKeyUsage & (1 << (1))) != (1 << (1))) || Cert.Extensions.KeyUsage.NonRepudiation) && (((FKeyUsage & (1 << (2))) != (1 << (2))) || Cert.Extensions.KeyUsage.KeyEncipherment) && (((FKeyUsage & (1 << (3))) != (1 << (3))) || Cert.Extensions.KeyUsage.DataEncipherment) && (((FKeyUsage & (1 << (4))) != (1 << (4))) || Cert.Extensions.KeyUsage.KeyAgreement) && (((FKeyUsage & (1 << (5))) != (1 << (5))) || Cert.Extensions.KeyUsage.KeyCertSign) && (((FKeyUsage & (1 << (6))) != (1 << (6))) || Cert.Extensions.KeyUsage.CRLSign) && (((FKeyUsage & (1 << (7))) != (1 << (7))) || Cert.Extensions.KeyUsage.EncipherOnly) && (((FKeyUsage & (1 << (8))) != (1 << (8))) || Cert.Extensions.KeyUsage.DecipherOnly);
					else
						CurrMatch = ((((1 << (2))) == (Cert.Extensions.Included & ((1 << (2))))) && ((FKeyUsage & (1 << (0))) == (1 << (0))) && Cert.Extensions.KeyUsage.DigitalSignature) || (((FKeyUsage & (1 << (1))) == (1 << (1))) && Cert.Extensions.KeyUsage.NonRepudiation) || (((FKeyUsage & (1 << (2))) == (1 << (2))) && Cert.Extensions.KeyUsage.KeyEncipherment) || (((FKeyUsage & (1 << (3))) == (1 << (3))) && Cert.Extensions.KeyUsage.DataEncipherment) || (((FKeyUsage & (1 << (4))) == (1 << (4))) && Cert.Extensions.KeyUsage.KeyAgreement) || (((FKeyUsage & (1 << (5))) == (1 << (5))) && Cert.Extensions.KeyUsage.KeyCertSign) || (((FKeyUsage & (1 << (6))) == (1 << (6))) && Cert.Extensions.KeyUsage.CRLSign) || (((FKeyUsage & (1 << (7))) == (1 << (7))) && Cert.Extensions.KeyUsage.EncipherOnly) || (((FKeyUsage & (1 << (8))) == (1 << (8))) && Cert.Extensions.KeyUsage.DecipherOnly);

					if (!CurrMatch && (FOptions & ((1 << (1))) ) == ((1 << (1))))
					{
						continue;
					}

					Suitable = (Suitable || CurrMatch);
				}

				if ((FCriteria & (0x200)) == (0x200))
				{
// Addresses are first compared byte for byte with the values of the subject RDN's e-mail
// attribute. Only if none of those match are the RFC 822 names in the subject alternative name
// extension compared as strings, and only when Included bit 6 (0x40) is set.
var CurrMatch = false;

var Content = new TElByteArrayList();
					// GetValuesByOID collects every e-mail value in the subject, so a subject
					// holding several addresses has each one checked against the whole
					// EmailAddresses list.
					Cert.SubjectRDN.GetValuesByOID((byte[])SBConstants.__Global.SB_CERT_OID_EMAIL, Content);
					for (int i1 = 0, j = Content.Count - 1; i1 <= j; ++i1)
					{
						for (int i2 = 0, j2 = FEmailAddresses.Count - 1; i2 <= j2; ++i2)
						{
							if (SBUtils.__Global.CompareMem(SBUtils.__Global.BytesOfString(FEmailAddresses[i2]), Content[i1]))
							{
								CurrMatch = true;
								break;
							}
						}
					}

					if (!CurrMatch)
					{
						if ((Cert.Extensions.Included & (0x40)) == (0x40))
						{
							for (int i3 = 0, j = Cert.Extensions.SubjectAlternativeName.Content.Count - 1; i3 <= j; ++i3)
							{
								// Alternative name entries with a null or empty RFC 822 name are
								// skipped.
								if (Cert.Extensions.SubjectAlternativeName.Content[i3].RFC822Name != null && Cert.Extensions.SubjectAlternativeName.Content[i3].RFC822Name.Length > 0)
								{
									for (int i1 = 0, j1 = FEmailAddresses.Count - 1; i1 <= j1; ++i1)
									{
										if (SBUtils.__Global.CompareStr(Cert.Extensions.SubjectAlternativeName.Content[i3].RFC822Name, FEmailAddresses[i1]) == 0)
										{
											CurrMatch = true;
											break;
										}
									}

									if (CurrMatch)
										break;
								}
							}
						}
					}

					if (!CurrMatch && (FOptions & ((1 << (1))) ) == ((1 << (1))))
					{
						continue;
					}

					Suitable = (Suitable || CurrMatch);
				}

				if ((FCriteria & (0x400)) == (0x400))
				{
var CurrMatch = SBX509.__Global.SerialNumberCorresponds(Cert, FSerialNumber);

					if (!CurrMatch && (FOptions & ((1 << (1))) ) == ((1 << (1))))
					{
						continue;
					}

					Suitable = (Suitable || CurrMatch);
				}

				if ((FCriteria & (0x800)) == (0x800))
				{
var tmpVar = default(Byte[]);
					tmpVar = SBUtils.__Global.EmptyArray();
var Hash = tmpVar;
					try
					{
var Offset = 0;
						// The hasher is freed in the finally block whether hashing succeeds or
						// throws.
						var Hasher = new TElHashFunction(FPublicKeyHashAlgorithm, (TElCustomCryptoProvider)null);
						try
						{
							// The first call is made with an empty buffer and reports the blob
							// size in Offset. The buffer is then sized to Offset, and the second
							// call fills it before it is hashed.
							Cert.GetPublicKeyBlob(ref Hash, ref Offset);
							SBUtils.__Global.SetLength(ref Hash, Offset);
							Cert.GetPublicKeyBlob(ref Hash, ref Offset);
							Hasher.Update(Hash, 0, Offset);
							Hash = Hasher.Finish();
						}
						finally
						{
var tmpVar2 = default(object);
							tmpVar2 = Hasher;
							SBUtils.__Global.FreeAndNil(ref tmpVar2);
							Hasher = (TElHashFunction)tmpVar2;
						}
					}
					catch (Exception E)
					{
						// If the default handler returns false, the exception is absorbed and the
						// comparison below runs with whatever Hash holds at that point.
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
							throw;
					}

// PublicKeyHash can only match if the caller computed it with PublicKeyHashAlgorithm over the same
// public key blob.
var CurrMatch = SBUtils.__Global.CompareContent(Hash, FPublicKeyHash);

					if (!CurrMatch && (FOptions & ((1 << (1))) ) == ((1 << (1))))
					{
						continue;
					}

					Suitable = (Suitable || CurrMatch);
				}

				if ((FCriteria & (0x1000)) == (0x1000))
				{
var tmpVar = default(Byte[]);
					tmpVar = SBUtils.__Global.EmptyArray();
var Hash = tmpVar;
					try
					{
var Offset = 0;
						// Uses the same two-pass sizing as the public key test, but over the whole
						// certificate as written by SaveToBuffer, hashed with
						// CertificateHashAlgorithm and compared with CertificateHash.
						var Hasher = new TElHashFunction(FCertificateHashAlgorithm, (TElCustomCryptoProvider)null);
						try
						{
							Cert.SaveToBuffer(ref Hash, ref Offset);
							SBUtils.__Global.SetLength(ref Hash, Offset);
							Cert.SaveToBuffer(ref Hash, ref Offset);
							Hasher.Update(Hash, 0, Offset);
							Hash = Hasher.Finish();
						}
						finally
						{
var tmpVar2 = default(object);
							tmpVar2 = Hasher;
							SBUtils.__Global.FreeAndNil(ref tmpVar2);
							Hasher = (TElHashFunction)tmpVar2;
						}
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
							throw;
					}

var CurrMatch = SBUtils.__Global.CompareContent(Hash, FCertificateHash);

					if (!CurrMatch && (FOptions & ((1 << (1))) ) == ((1 << (1))))
					{
						continue;
					}

					Suitable = (Suitable || CurrMatch);
				}

				if (Suitable)
				{
					// i was already incremented, so the certificate just examined sits at i - 1,
					// which equals FLastIndex.
					Result = i - 1;
					break;
				}
			}

			return Result;
		}//TElCertificateLookup.FindNext
		
		/// <summary>
		/// Setting the criteria also restarts the search, so the next FindNext begins again at
		/// index 0.
		/// </summary>
		protected internal void SetCriteria(int Value)
		{
			FCriteria = Value;
			FLastIndex = -1;
		}//TElCertificateLookup.SetCriteria
		
		/// <summary>
		/// The byte-array criteria in this and the following setters store the result of CloneArray
		/// rather than keeping the caller's reference.
		/// </summary>
		protected internal void SetAuthorityKeyIdentifier(byte[] V)
		{
FAuthorityKeyIdentifier = SBUtils.__Global.CloneArray(V);
		}//TElCertificateLookup.SetAuthorityKeyIdentifier
		
		protected internal void SetSubjectKeyIdentifier(byte[] V)
		{
FSubjectKeyIdentifier = SBUtils.__Global.CloneArray(V);
		}//TElCertificateLookup.SetSubjectKeyIdentifier
		
		protected internal void SetSerialNumber(byte[] V)
		{
FSerialNumber = SBUtils.__Global.CloneArray(V);
		}//TElCertificateLookup.SetSerialNumber
		
		protected internal void SetPublicKeyHash(byte[] V)
		{
FPublicKeyHash = SBUtils.__Global.CloneArray(V);
		}//TElCertificateLookup.SetPublicKeyHash
		
		protected internal void SetCertificateHash(byte[] V)
		{
FCertificateHash = SBUtils.__Global.CloneArray(V);
		}//TElCertificateLookup.SetCertificateHash
		
		/// <summary>
		/// Creates the two RDN holders and the e-mail list, so that IssuerRDN, SubjectRDN and
		/// EmailAddresses, which have no setters, can be filled in place. PublicKeyHashAlgorithm
		/// starts at a fixed algorithm constant, while CertificateHashAlgorithm starts at 0.
		/// </summary>
		public TElCertificateLookup(SBBaseClasses.Component AOwner)
		{
			FLastIndex = -1;
FIssuerRDN = new TElRelativeDistinguishedName();
FSubjectRDN = new TElRelativeDistinguishedName();
FEmailAddresses = new TElStringList();
			FPublicKeyHashAlgorithm = 28929;
		}//TElCertificateLookup.Create
		
	    public TElCertificateLookup() : this(null)
	    {
	    }
		
		/// <summary>
		/// Frees the three objects the constructor created, passing each through FreeAndNil and
		/// writing the result back into its field before the base teardown.
		/// </summary>
		public override void  Destroy()
		{
var tmpVar = default(object);
tmpVar = FIssuerRDN;
SBUtils.__Global.FreeAndNil(ref tmpVar);
FIssuerRDN = (TElRelativeDistinguishedName)tmpVar;
tmpVar = FSubjectRDN;
SBUtils.__Global.FreeAndNil(ref tmpVar);
FSubjectRDN = (TElRelativeDistinguishedName)tmpVar;
tmpVar = FEmailAddresses;
			SBUtils.__Global.FreeAndNil(ref tmpVar);
FEmailAddresses = (TElStringList)tmpVar;
			base.Destroy();
		}//TElCertificateLookup.Destroy
		
		public Byte[] AuthorityKeyIdentifier
		{
			get { return FAuthorityKeyIdentifier; }
			set { SetAuthorityKeyIdentifier(value); }
		}//TElCertificateLookup.set_AuthorityKeyIdentifier
		
		public Byte[] SubjectKeyIdentifier
		{
			get { return FSubjectKeyIdentifier; }
			set { SetSubjectKeyIdentifier(value); }
		}//TElCertificateLookup.set_SubjectKeyIdentifier
		
		public Byte[] SerialNumber
		{
			get { return FSerialNumber; }
			set { SetSerialNumber(value); }
		}//TElCertificateLookup.set_SerialNumber
		
		public Byte[] PublicKeyHash
		{
			get { return FPublicKeyHash; }
			set { SetPublicKeyHash(value); }
		}//TElCertificateLookup.set_PublicKeyHash
		
		public Byte[] CertificateHash
		{
			get { return FCertificateHash; }
			set { SetCertificateHash(value); }
		}//TElCertificateLookup.set_CertificateHash

		/// <summary>
		/// Storage query criterea.
		/// </summary>
		public int Criteria
		{
			get { return FCriteria; }
			set { SetCriteria(value); }
		}//TElCertificateLookup.set_Criteria

		/// <summary>
		/// Stores match options. This property is a combination of match flags.
		/// </summary>
		public short Options
		{
			get { return FOptions; }
			set { FOptions = value; }
		}//TElCertificateLookup.get_Options
		
		/// <summary>
		/// Search Issuer RDN
		/// </summary>
		public TElRelativeDistinguishedName IssuerRDN
		{
			// Getter only: callers fill the returned RDN object, and FindNext reads that same
			// object when Criteria bit 0 is set.
			get { return FIssuerRDN; }
		}//TElCertificateLookup.get_IssuerRDN
		
		/// <summary>
		/// Search Subject RDN
		/// </summary>
		public TElRelativeDistinguishedName SubjectRDN
		{
			get { return FSubjectRDN; }
		}//TElCertificateLookup.get_SubjectRDN
		
		/// <summary>
		/// Lookup valid from
		/// </summary>
		public DateTime ValidFrom
		{
			get { return FValidFrom; }
			set { FValidFrom = value; }
		}//TElCertificateLookup.set_ValidFrom
		
		/// <summary>
		/// Lookup valid to
		/// </summary>
		public DateTime ValidTo
		{
			get { return FValidTo; }
			set { FValidTo = value; }
		}//TElCertificateLookup.set_ValidTo
		
		/// <summary>
		/// Lookup public key algorithm
		/// </summary>
		public int PublicKeyAlgorithm
		{
			get { return FPublicKeyAlgorithm; }
			set { FPublicKeyAlgorithm = value; }
		}//TElCertificateLookup.set_PublicKeyAlgorithm
		
		/// <summary>
		/// Lookup signature algorithm
		/// </summary>
		public int SignatureAlgorithm
		{
			get { return FSignatureAlgorithm; }
			set { FSignatureAlgorithm = value; }
		}//TElCertificateLookup.set_SignatureAlgorithm

		/// <summary>
		/// Lookup public key size range.
		/// To specify a lower limit, assign a minimum size value to this property and set KeySizeLookupOption to ksloGreater. 
		/// To specify a high limit, set KeySizeLookupOption to ksloSmaller and assign the maximum allowed size to PublicKeySizeMax. 
		/// To specify a range, set KeySizeLookupOption to ksloBetween and assign minimum allowed key size to this property and
		/// PublicKeySizeMax to maximum allowed key size.
		/// </summary>
		public int PublicKeySizeMin
		{
			get { return FPublicKeySizeMin; }
			set { FPublicKeySizeMin = value; }
		}//TElCertificateLookup.set_PublicKeySizeMin
		
		/// <summary>
		/// See the description for PublicKeySizeMin.
		/// </summary>
		public int PublicKeySizeMax
		{
			get { return FPublicKeySizeMax; }
			set { FPublicKeySizeMax = value; }
		}//TElCertificateLookup.set_PublicKeySizeMax

		/// <summary>
		/// Lookup key usage extension value (if valid)
		/// </summary>
		public int KeyUsage
		{
			get { return FKeyUsage; }
			set { FKeyUsage = value; }
		}//TElCertificateLookup.set_KeyUsage
		
		/// <summary>
		/// Lookup email addresses (as string)
		/// </summary>
		public TElStringList EmailAddresses
		{
			// Getter only: callers add addresses to this list. Any single address that matches the
			// subject e-mail attribute or a subject alternative RFC 822 name passes the e-mail
			// test.
			get { return FEmailAddresses; }
		}//TElCertificateLookup.get_EmailAddresses
		
		/// <summary>
		/// Selects hash algorithm used during lookup by PublicKeyHash criterea.
		/// </summary>
		public int PublicKeyHashAlgorithm
		{
			get { return FPublicKeyHashAlgorithm; }
			set { FPublicKeyHashAlgorithm = value; }
		}//TElCertificateLookup.set_PublicKeyHashAlgorithm
		
		/// <summary>
		/// Selects hash algorithm used during lookup by CertificateHash criterea. 
		/// </summary>
		public int CertificateHashAlgorithm
		{
			get { return FCertificateHashAlgorithm; }
			set { FCertificateHashAlgorithm = value; }
		}//TElCertificateLookup.set_CertificateHashAlgorithm
		
		/// <summary>
		/// A combination of TSBDateLookupOptions constants.
		/// </summary>
		public short DateLookupOptions
		{
			get { return FDateLookupOptions; }
			set { FDateLookupOptions = value; }
		}//TElCertificateLookup.set_DateLookupOptions
		
		/// <summary>
		/// Determines how to lookup certificate(s) with public key(s)
		/// of particular size if csfPKSizeRangeOk flag is set.
		/// </summary>
		public TSBKeySizeLookupOption KeySizeLookupOption
		{
			get { return FKeySizeLookupOption; }
			set { FKeySizeLookupOption = value; }
		}//TElCertificateLookup.set_KeySizeLookupOption
		
		/// <summary>
		/// Read only by the key usage test (Criteria bit 8), and only its bit 0.
		/// </summary>
		public short KeyUsageLookupOptions
		{
			get { return FKeyUsageLookupOptions; }
			set { FKeyUsageLookupOptions = value; }
		}//TElCertificateLookup.set_KeyUsageLookupOptions
	}
}
