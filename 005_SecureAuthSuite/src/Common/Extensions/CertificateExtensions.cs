/*
 * Converts between PEM text and DER bytes and reads fields out of X509Certificate2 objects.
 * ParseCertificate strips the PEM armour through PemToDer and loads the bytes, and DerToPem does
 * the reverse. Both build their BEGIN and END lines from the PemHeader value's description,
 * obtained through GetEnumDescription. The subject and issuer accessors either ask the framework
 * for a typed name, or format the distinguished name one attribute per line and pick out a single
 * attribute with GetProperty. ComputeDNHash gives a fixed-length fingerprint of a distinguished
 * name.
 */
using Secure.Auth.Suite.Common.Models;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Secure.Auth.Suite.Common.Extensions
{
    public static class CertificateExtensions
    {
        public static X509Certificate2 ParseCertificate(this string certContent)
        {
            // Only the Certificate label is stripped; PEM of another type keeps its armour lines,
            // and FromBase64String then throws a FormatException.
            var derEncodedCert = certContent.PemToDer(PemHeader.Certificate);
            return new X509Certificate2(derEncodedCert);
        }

        public static byte[] PemToDer(this string pemStr, PemHeader pemLabel)
        {
            var pemHeader = "-----BEGIN " + pemLabel.GetEnumDescription() + "-----";
            var pemFooter = "-----END " + pemLabel.GetEnumDescription() + "-----";
            // Removes the armour lines and both Windows and Unix line breaks so that only Base64
            // remains; any other non-Base64 text makes FromBase64String throw a FormatException.
            var base64Str = pemStr
                .Replace(pemHeader, "")
                .Replace(pemFooter, "")
                .Replace("\r\n", "")
                .Replace("\n", "").Trim();
            return Convert.FromBase64String(base64Str);
        }

        public static string ToPemEncodeBase64(this byte[] data)
        {
            // Always uses the CertificateRequest label, whatever the bytes contain.
            return data.DerToPem(PemHeader.CertificateRequest);
        }

        public static string DerToPem(this byte[] data, PemHeader pemLabel)
        {
            var pemHeader = "-----BEGIN " + pemLabel.GetEnumDescription() + "-----";
            var pemFooter = "-----END " + pemLabel.GetEnumDescription() + "-----";

            var sb = new StringBuilder();
            sb.AppendLine(pemHeader);
            // InsertLineBreaks wraps the Base64 at 76 characters per line, and each AppendLine
            // adds Environment.NewLine, so the output ends with a line break after the footer.
            sb.AppendLine(Convert.ToBase64String(data, Base64FormattingOptions.InsertLineBreaks));
            sb.AppendLine(pemFooter);

            return sb.ToString();
        }

        public static string SerialNumber(this X509Certificate2 certificate)
        {
            return certificate.SerialNumber;
        }

        public static DateTime ValidTo(this X509Certificate2 certificate)
        {
            return certificate.NotAfter;
        }

        public static DateTime ValidFrom(this X509Certificate2 certificate)
        {
            return certificate.NotBefore;
        }

        public static string UPN(this X509Certificate2 certificate, Boolean forIssuer = false)
        {
            // GetNameInfo reads from the subject name, or from the issuer name when forIssuer is
            // true.
            return certificate.GetNameInfo(X509NameType.UpnName, forIssuer);
        }

        public static string DNSName(this X509Certificate2 certificate, Boolean forIssuer = false)
        {
            return certificate.GetNameInfo(X509NameType.DnsName, forIssuer);
        }

        public static string RFC822Name(this X509Certificate2 certificate, Boolean forIssuer = false)
        {
            return certificate.GetNameInfo(X509NameType.EmailName, forIssuer);
        }

        public static string SimpleName(this X509Certificate2 certificate, Boolean forIssuer = false)
        {
            return certificate.GetNameInfo(X509NameType.SimpleName, forIssuer);
        }

        public static string CommonName(this X509Certificate2 certificate, Boolean forIssuer = false)
        {
            // Example: a subject formatted as the lines CN=Server01 and O=Org gives Server01 here
            // and Org from Organization. Matching uses the code plus the equals sign, so a CN=
            // line is never taken for Country.
            return GetProperty(certificate.GetDistinguishedName(forIssuer), "CN");
        }

        public static string Email(this X509Certificate2 certificate, Boolean forIssuer = false)
        {
            // Relies on the formatted name showing the e-mail attribute with the code E; if it is
            // rendered any other way, this returns an empty string.
            return GetProperty(certificate.GetDistinguishedName(forIssuer), "E");
        }

        public static string UserId(this X509Certificate2 certificate, Boolean forIssuer = false)
        {
            return GetProperty(certificate.GetDistinguishedName(forIssuer), "UID");
        }

        public static string Country(this X509Certificate2 certificate, Boolean forIssuer = false)
        {
            return GetProperty(certificate.GetDistinguishedName(forIssuer), "C");
        }

        public static string Locality(this X509Certificate2 certificate, Boolean forIssuer = false)
        {
            return GetProperty(certificate.GetDistinguishedName(forIssuer), "L");
        }

        public static string Organization(this X509Certificate2 certificate, Boolean forIssuer = false)
        {
            return GetProperty(certificate.GetDistinguishedName(forIssuer), "O");
        }

        public static string OrganizationUnit(this X509Certificate2 certificate, Boolean forIssuer = false)
        {
            return GetProperty(certificate.GetDistinguishedName(forIssuer), "OU");
        }

        private static string GetDistinguishedName(this X509Certificate2 certificate, Boolean forIssuer = false)
        {
            // Format(true) puts each relative distinguished name on its own line, which is what
            // lets GetProperty test each attribute by its prefix.
            return forIssuer == false
                ? certificate.SubjectName.Format(true)
                : certificate.IssuerName.Format(true);
        }

        private static string GetProperty(string fullName, string property)
        {
            // Splits on every line-break style and returns the first line that starts with the
            // attribute code and an equals sign, with that prefix removed. When there are several
            // OU lines, only the first is returned, and a missing attribute gives an empty string
            // rather than null.
            foreach (var name in fullName.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None))
                if (name.StartsWith(property + "="))
                    return name.Replace(property + "=", "");

            return string.Empty;
        }

        public static X509Certificate2 ToXCert(this byte[] content)
        {
            // The byte constructor accepts the DER form produced by PemToDer.
            return new X509Certificate2(content);
        }

        public static string ComputeDNHash(this X509Certificate2 cert, Boolean forIssuer = false)
        {
            // Hashes the DER encoding of the name rather than its text form, so display formatting
            // does not affect the value. SHA-256 gives 32 bytes, which Base64 renders as 44
            // characters.
            var content = forIssuer ? cert.IssuerName.RawData : cert.SubjectName.RawData;
            using (var sha256 = System.Security.Cryptography.SHA256.Create())
            {
                byte[] dnHash = sha256.ComputeHash(content);
                return Convert.ToBase64String(dnHash);
            }
        }
    }
}
