/*
 * Certificate list on sbx200jp. Its factories create sbx200u lists and sbx200w items, typed reads
 * go through the base getter so its hooks run, and copying from anything other than an sbx200u
 * leads to sbx200jo.c().
 */
using System.Collections;

[sbx200jf("CertificateList", "Certificate")]
public class sbx200u : sbx200jp, System.Collections.IList {
	
	public override sbx200jp a() {
		sbx200jp list = new sbx200u();
		return list;
	}
	
	public override sbx200hl b() {
		sbx200hl item = new sbx200w();
		return item;
	}
	
	public sbx200w a(int A_0) {
		sbx200u list = this;
		sbx200w item = (sbx200w)list.j(A_0);
		return item;
	}
	
	public sbx200u() {
	}
	
	public override void cj() {
		base.cj();
	}
	
	public override void c(sbx200jp A_0) {
		if (!(A_0 is sbx200u)) {
			sbx200jo.c();
		}
		base.c(A_0);
	}
	
	/// <summary>
	/// Returns the index of the first certificate matching a PKCS#7 issuer, or -1. For
	/// IssuerAndSerialNumber, the issuer RDN and the serial number are compared. Other issuer types
	/// compare subject key identifiers, but only for certificates whose extensions Included mask
	/// has bit 2 set.
	/// </summary>
	public int a(SBPKCS7Utils.TElPKCS7Issuer A_0) {
		sbx200u list = this;
		int index;
		SBX509.TElX509Certificate certificate;
		int result = -1;
		int last = list.Count - 1;
		for (index = 0; index <= last; index++) {
			certificate = list.a(index).NativeCertificate;
			if (A_0.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerialNumber) {
				if (SBRDN.__Global.CompareRDN(A_0.Issuer, certificate.IssuerRDN) && SBUtils.__Global.CompareContent(certificate.SerialNumber, A_0.SerialNumber)) {
					result = index;
					break;
				}
			} else if ((2 & certificate.Extensions.Included) == 2 && SBUtils.__Global.CompareContent(A_0.SubjectKeyIdentifier, certificate.Extensions.SubjectKeyIdentifier.KeyIdentifier)) {
				result = index;
				break;
			}
		}
		return result;
	}
	
	[System.Runtime.CompilerServices.IndexerName("Certificates")]
	public sbx200w this[int A_0] {
		get {
			sbx200u list = this;
			return list.a(A_0);
		}
	}
}
