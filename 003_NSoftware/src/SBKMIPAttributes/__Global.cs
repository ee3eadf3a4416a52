/*
 * Writes readable diagnostic lines about KMIP attribute objects and cryptographic parameter
 * records to the shared dumper held in SBDumper.__Global. Both methods first check that a global
 * dumper exists and that its own level is not dlNone, so callers can invoke them unconditionally
 * and pay almost nothing when dumping is off. DumperKMIPAttribute writes four fields that every
 * attribute has, then picks one branch by runtime type to write that type's extra fields.
 * Integers, booleans and dates go through the SBStrUtils and SBUtils conversion helpers, and byte
 * arrays go through WriteBinary. DumperKMIPCryptographicParameters writes, under a header line,
 * the same thirteen labelled fields as the cryptographic-parameters attribute branch, but for a
 * standalone parameters object.
 */
using System;

using SBUtils;
using SBStrUtils;
using SBDumper;
using System.Xml.Serialization;
using System.Linq;

namespace SBKMIPAttributes
{
	/// <summary>
	/// Static holder for the KMIP dump helpers; it has no state of its own and reads only
	/// SBDumper.__Global.Dumper.
	/// </summary>
	public class __Global
	{

		/// <summary>
		/// Dumps one attribute as a series of labelled lines, all tagged with the caller's Level,
		/// ObjectId and source names passed through unchanged. Output is the four common fields,
		/// then the fields for the first type test in the if/else chain that matches. If one of the
		/// listed types derives from another, the earlier test wins and the later branch never runs
		/// for it. New attribute types need their own branch placed before the final else, or they
		/// are reported as unknown.
		/// </summary>
		public static void DumperKMIPAttribute(SBDumper.TSBDumperDetailLevel Level, string ObjectId, string SourcePackage, string SourceModule, string SourceClass, string SourceMethod, SBKMIPAttributes.TElKMIPAttribute KMIPAttribute)
		{
			
			// The gate compares the dumper's own configured Level, not the Level argument, which
			// is only forwarded to each write. When the dumper is null or set to dlNone, nothing
			// is written at all, not even the NULL marker below.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.dlNone)
			{
				// A null attribute is not an error here; it produces the single "Attribute: NULL"
				// line and no other output.
				if (KMIPAttribute != null)
				{
					// These four lines are written for every non-null attribute, including ones
					// that fall through to the unknown-type branch, so each dump begins with the
					// same header fields.
					SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Name: " + KMIPAttribute.Name);
					// The Index is printed as a plain decimal integer through IntToStr.
					SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Index: " + SBStrUtils.__Global.IntToStr( KMIPAttribute.Index));
					// The boolean flags go through SBBoolToStr, so their text matches the other
					// boolean fields this file writes.
					SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "ReadOnly: " + SBUtils.__Global.SBBoolToStr( KMIPAttribute.ReadOnly));
					SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Multiple: " + SBUtils.__Global.SBBoolToStr( KMIPAttribute.Multiple));
					// Each branch repeats the `as` cast for every field. The cast cannot yield
					// null inside its branch, because the preceding `is` test has already
					// confirmed the runtime type.
					if (KMIPAttribute is SBKMIPAttributes.TElKMIPCommonAttribute)
					{
						// Value is joined to the label by C# string concatenation, which treats a
						// null operand as empty, so a null value prints just "Value: " rather than
						// throwing.
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Value: " + (KMIPAttribute as SBKMIPAttributes.TElKMIPCommonAttribute).Value);
					}
					else if (KMIPAttribute is SBKMIPAttributes.TElKMIPStringAttribute)
					{
						// Same output shape as the common-attribute branch; only the type test
						// differs, so both produce a single "Value:" line.
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Value: " + (KMIPAttribute as SBKMIPAttributes.TElKMIPStringAttribute).Value);
					}
					else if (KMIPAttribute is SBKMIPAttributes.TElKMIPNameAttribute)
					{
						// The name type is written as its raw integer code, not as a symbolic
						// name, so reading the dump requires the numeric KMIP enumeration.
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Type: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPNameAttribute).NameType));
						// NameValue is concatenated directly, so a null name prints as an empty
						// value after the label.
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Value: " + (KMIPAttribute as SBKMIPAttributes.TElKMIPNameAttribute).NameValue);
					}
					else if (KMIPAttribute is SBKMIPAttributes.TElKMIPIntegerAttribute)
					{
						// The integer value is written in decimal via IntToStr, with no unit or
						// enumeration lookup.
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Value: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPIntegerAttribute).Value));
					}
					// Cryptographic Parameters Attribute
					else if (KMIPAttribute is SBKMIPAttributes.TElKMIPCryptographicParametersAttribute)
					{
						// All thirteen fields are written in a fixed order that mirrors
						// DumperKMIPCryptographicParameters. Changing a label or the order in one
						// place without the other makes the two dumps of the same data differ.
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Block Cipher Mode: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPCryptographicParametersAttribute).BlockCipherMode));
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Padding Method: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPCryptographicParametersAttribute).PaddingMethod));
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Hashing Algorithm: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPCryptographicParametersAttribute).HashingAlgorithm));
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Key Role Type: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPCryptographicParametersAttribute).KeyRoleType));
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Digital Signature Algorithm: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPCryptographicParametersAttribute).DigitalSignatureAlgorithm));
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Cryptographic Algorithm: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPCryptographicParametersAttribute).CryptographicAlgorithm));
						// RandomIV is the only boolean in this group; every other field here is an
						// integer code or length printed via IntToStr.
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Random IV: " + SBUtils.__Global.SBBoolToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPCryptographicParametersAttribute).RandomIV));
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "IV Length: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPCryptographicParametersAttribute).IVLength));
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Tag Length: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPCryptographicParametersAttribute).TagLength));
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Fixed Field Length: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPCryptographicParametersAttribute).FixedFieldLength));
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Invocation Field Length: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPCryptographicParametersAttribute).InvocationFieldLength));
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Counter Length: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPCryptographicParametersAttribute).CounterLength));
						// The initial counter value is written in decimal like the lengths above
						// it, so large values appear in full rather than in hex.
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Initial Counter Value: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPCryptographicParametersAttribute).InitialCounterValue));
					}
					// Cryptographic Domain Parameters Attribute
					else if (KMIPAttribute is SBKMIPAttributes.TElKMIPCryptographicDomainParametersAttribute)
					{
						// Both domain parameters are written as integers; the curve is its numeric
						// code, not a curve name.
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Q Length: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPCryptographicDomainParametersAttribute).QLength));
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Recommended Curve: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPCryptographicDomainParametersAttribute).RecommendedCurve));
					}
					// X509 Certificate Identifier Attribute
					else if (KMIPAttribute is SBKMIPAttributes.TElKMIPX509CertificateIdentifierAttribute)
					{
						// Binary fields are written as a label line followed by a separate
						// WriteBinary call, so the bytes appear on their own beneath the label.
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Issuer Distinguished Name:");
						// WriteBinary receives the whole array from offset 0. The length is taken
						// through a System.Array cast when the array is non-null and set to 0 when
						// it is null, so a missing issuer name gives an empty dump instead of a
						// NullReferenceException.
						SBDumper.__Global.Dumper.WriteBinary(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, (KMIPAttribute as SBKMIPAttributes.TElKMIPX509CertificateIdentifierAttribute).IssuerDistinguishedName, 0, (KMIPAttribute as SBKMIPAttributes.TElKMIPX509CertificateIdentifierAttribute).IssuerDistinguishedName != null ? ((System.Array) (KMIPAttribute as SBKMIPAttributes.TElKMIPX509CertificateIdentifierAttribute).IssuerDistinguishedName).Length : 0);
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Certificate Serial Number:");
						// The serial number uses the same null-to-zero-length guard, so either
						// field may be absent without stopping the rest of the dump.
						SBDumper.__Global.Dumper.WriteBinary(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, (KMIPAttribute as SBKMIPAttributes.TElKMIPX509CertificateIdentifierAttribute).CertificateSerialNumber, 0, (KMIPAttribute as SBKMIPAttributes.TElKMIPX509CertificateIdentifierAttribute).CertificateSerialNumber != null ? ((System.Array) (KMIPAttribute as SBKMIPAttributes.TElKMIPX509CertificateIdentifierAttribute).CertificateSerialNumber).Length : 0);
					}
					// X509 Certificate Subject Attribute
					else if (KMIPAttribute is SBKMIPAttributes.TElKMIPX509CertificateSubjectAttribute)
					{
						int I = 0;
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Subject Distinguished Name:");
						// The subject distinguished name is dumped as raw bytes with the same
						// null-safe length as the other binary fields.
						SBDumper.__Global.Dumper.WriteBinary(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, (KMIPAttribute as SBKMIPAttributes.TElKMIPX509CertificateSubjectAttribute).SubjectDistinguishedName, 0, (KMIPAttribute as SBKMIPAttributes.TElKMIPX509CertificateSubjectAttribute).SubjectDistinguishedName != null ? ((System.Array) (KMIPAttribute as SBKMIPAttributes.TElKMIPX509CertificateSubjectAttribute).SubjectDistinguishedName).Length : 0);
						// LD starts as the last valid index. With a count of 0, LD is -1, the I <=
						// LD test fails and no alternative names are written. Any positive count
						// enters the loop.
						int LD =  (KMIPAttribute as SBKMIPAttributes.TElKMIPX509CertificateSubjectAttribute).SubjectAlternativeNameCount - 1;
						I = 0;
						if (I <= LD)
						{
							LD =  LD + 1;
							do
							{
								SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Subject Alternative Name:");
								// The attribute's indexer yields the I-th alternative name as a
								// byte array. A null entry is dumped with length 0, so one empty
								// slot does not stop the remaining names from being written.
								SBDumper.__Global.Dumper.WriteBinary(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, (KMIPAttribute as SBKMIPAttributes.TElKMIPX509CertificateSubjectAttribute)[I], 0, (KMIPAttribute as SBKMIPAttributes.TElKMIPX509CertificateSubjectAttribute)[I] != null ? ((System.Array) (KMIPAttribute as SBKMIPAttributes.TElKMIPX509CertificateSubjectAttribute)[I]).Length : 0);
								// The exit test is I == LD, so the loop relies on the count being
								// captured once in LD before the loop starts.
								I++;
							}
							while(!(I == LD));
						}
					}
					// X509 Certificate Issuer Attribute
					else if (KMIPAttribute is SBKMIPAttributes.TElKMIPX509CertificateIssuerAttribute)
					{
						int I = 0;
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Issuer Distinguished Name:");
						// The issuer distinguished name is written before any alternative names,
						// with the same null-to-zero-length guard.
						SBDumper.__Global.Dumper.WriteBinary(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, (KMIPAttribute as SBKMIPAttributes.TElKMIPX509CertificateIssuerAttribute).IssuerDistinguishedName, 0, (KMIPAttribute as SBKMIPAttributes.TElKMIPX509CertificateIssuerAttribute).IssuerDistinguishedName != null ? ((System.Array) (KMIPAttribute as SBKMIPAttributes.TElKMIPX509CertificateIssuerAttribute).IssuerDistinguishedName).Length : 0);
						// Same count-minus-one pattern as the subject branch: a count of 0 leaves
						// LD at -1 and skips the loop entirely.
						int LD =  (KMIPAttribute as SBKMIPAttributes.TElKMIPX509CertificateIssuerAttribute).IssuerAlternativeNameCount - 1;
						I = 0;
						if (I <= LD)
						{
							// Restores LD to the count so the do-while visits indexes 0 through
							// count - 1, one label and one binary dump per issuer alternative
							// name.
							LD =  LD + 1;
							do
							{
								SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Issuer Alternative Name:");
								// Each issuer alternative name comes from the attribute's indexer
								// and is dumped in full, or with length 0 if that entry is null.
								SBDumper.__Global.Dumper.WriteBinary(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, (KMIPAttribute as SBKMIPAttributes.TElKMIPX509CertificateIssuerAttribute)[I], 0, (KMIPAttribute as SBKMIPAttributes.TElKMIPX509CertificateIssuerAttribute)[I] != null ? ((System.Array) (KMIPAttribute as SBKMIPAttributes.TElKMIPX509CertificateIssuerAttribute)[I]).Length : 0);
								I++;
							}
							while(!(I == LD));
						}
					}
					// Digest Attribute
					else if (KMIPAttribute is SBKMIPAttributes.TElKMIPDigestAttribute)
					{
						// The digest is written in three parts: the hashing algorithm code, the
						// digest bytes under their own label, and the key format type code after
						// them.
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Hashing Algorithm: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPDigestAttribute).HashingAlgorithm));
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Digest Value:");
						// DigestValue uses the same null guard as the certificate fields, so an
						// unset digest shows the label with an empty binary dump.
						SBDumper.__Global.Dumper.WriteBinary(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, (KMIPAttribute as SBKMIPAttributes.TElKMIPDigestAttribute).DigestValue, 0, (KMIPAttribute as SBKMIPAttributes.TElKMIPDigestAttribute).DigestValue != null ? ((System.Array) (KMIPAttribute as SBKMIPAttributes.TElKMIPDigestAttribute).DigestValue).Length : 0);
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Key Format Type: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPDigestAttribute).KeyFormatType));
					}
					// Usage Limits Attribute
					else if (KMIPAttribute is SBKMIPAttributes.TElKMIPUsageLimitsAttribute)
					{
						// The three usage-limit fields are each written as integers. The unit is
						// its numeric code, so the total and count must be read against that code.
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Usage Limits Total: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPUsageLimitsAttribute).ULTotal));
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Usage Limits Count: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPUsageLimitsAttribute).ULCount));
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Usage Limits Unit: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPUsageLimitsAttribute).ULUnit));
					}
					// Date Time Attribute
					else if (KMIPAttribute is SBKMIPAttributes.TElKMIPDateTimeAttribute)
					{
						// The timestamp is formatted by SBUtils DateTimeToString, so its text
						// follows whatever format that helper produces.
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Value: " + SBUtils.__Global.DateTimeToString( (KMIPAttribute as SBKMIPAttributes.TElKMIPDateTimeAttribute).Value));
					}
					// Revocation Reason Attribute
					else if (KMIPAttribute is SBKMIPAttributes.TElKMIPRevocationReasonAttribute)
					{
						// The reason code is written as an integer, and the free-text message
						// follows on its own line; a null message prints as an empty value.
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Revocation Reason Code: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPRevocationReasonAttribute).ReasonCode));
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Revocation Message: " + (KMIPAttribute as SBKMIPAttributes.TElKMIPRevocationReasonAttribute).Message);
					}
					// Boolean Attribute
					else if (KMIPAttribute is SBKMIPAttributes.TElKMIPBooleanAttribute)
					{
						// Boolean attributes use SBBoolToStr, keeping their text consistent with
						// the ReadOnly and Multiple lines above.
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Value: " + SBUtils.__Global.SBBoolToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPBooleanAttribute).Value));
					}
					// Link Attribute
					else if (KMIPAttribute is SBKMIPAttributes.TElKMIPLinkAttribute)
					{
						// The link type is written as its numeric code, and the linked object's
						// identifier is written as text on the next line.
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Link Type: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPLinkAttribute).LinkType));
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Object Identifier: " + (KMIPAttribute as SBKMIPAttributes.TElKMIPLinkAttribute).ObjectIdentifier);
					}
					// Application Specific Information Attribute
					else if (KMIPAttribute is SBKMIPAttributes.TElKMIPApplicationSpecificInformationAttribute)
					{
						// Namespace and data are both concatenated as text, so either can be null
						// and still produce its label line.
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Application Namespace: " + (KMIPAttribute as SBKMIPAttributes.TElKMIPApplicationSpecificInformationAttribute).ApplicationNamespace);
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Application Data: " + (KMIPAttribute as SBKMIPAttributes.TElKMIPApplicationSpecificInformationAttribute).ApplicationData);
					}
					// Alternative Name Attribute
					else if (KMIPAttribute is SBKMIPAttributes.TElKMIPAlternativeNameAttribute)
					{
						// Written the same way as the name-attribute branch: the numeric type code
						// first, then the textual value.
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Type: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPAlternativeNameAttribute).NameType));
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Value: " + (KMIPAttribute as SBKMIPAttributes.TElKMIPAlternativeNameAttribute).NameValue);
					}
					// Key Value Location Attribute
					else if (KMIPAttribute is SBKMIPAttributes.TElKMIPKeyValueLocationAttribute)
					{
						// The location type is an integer code, and the location value is written
						// as text after it.
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Location Type: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPKeyValueLocationAttribute).LocationType));
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Location Value: " + (KMIPAttribute as SBKMIPAttributes.TElKMIPKeyValueLocationAttribute).LocationValue);
					}
					// RNG Parameters Attribute
					else if (KMIPAttribute is SBKMIPAttributes.TElKMIPRNGParametersAttribute)
					{
						// All eight RNG fields are written in a fixed order. Seven are integer
						// codes or lengths via IntToStr, and PredictionResistance is the boolean
						// written last.
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "RNG Algorithm: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPRNGParametersAttribute).RNGAlgorithm));
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Cryptographic Algorithm: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPRNGParametersAttribute).CryptographicAlgorithm));
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Cryptographic Length: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPRNGParametersAttribute).CryptographicLength));
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Hashing Algorithm: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPRNGParametersAttribute).HashingAlgorithm));
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "DRBG Algorithm: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPRNGParametersAttribute).DRBGAlgorithm));
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Recommended Curve: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPRNGParametersAttribute).RecommendedCurve));
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "FIPS186 Variation: " + SBStrUtils.__Global.IntToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPRNGParametersAttribute).FIPS186Variation));
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "PredictionResistance: " + SBUtils.__Global.SBBoolToStr( (KMIPAttribute as SBKMIPAttributes.TElKMIPRNGParametersAttribute).PredictionResistance));
					}
					// unknown type attribute
					else
					{
						// Reached only when none of the type tests match. The four common lines
						// have already been written, so an unknown attribute still shows its name,
						// index and flags.
						SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Unknowm type of Attribute");
					}
				}
				else
				{
					// Written when a null attribute is passed while dumping is active.
					SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Attribute: NULL");
				}
			}
		}

		/// <summary>
		/// Dumps a standalone cryptographic parameters object with the same gate as the attribute
		/// dumper. It adds a header line so the thirteen fields can be told apart from the
		/// surrounding output.
		/// </summary>
		public static void DumperKMIPCryptographicParameters(SBDumper.TSBDumperDetailLevel Level, string ObjectId, string SourcePackage, string SourceModule, string SourceClass, string SourceMethod, SBKMIPAttributes.TElKMIPCryptographicParameters CryptographicParameters)
		{
			
			// The same gate as the attribute dumper: the dumper's own level decides whether
			// anything is written, and the Level argument is only passed along.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.dlNone)
			{
				if (CryptographicParameters != null)
				{
					// The header line is unique to this method. The attribute branch writes the
					// same fields without it, because the common Name line already identifies the
					// attribute.
					SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Cryptographic Parameters:");
					SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Block Cipher Mode: " + SBStrUtils.__Global.IntToStr( CryptographicParameters.BlockCipherMode));
					SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Padding Method: " + SBStrUtils.__Global.IntToStr( CryptographicParameters.PaddingMethod));
					SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Hashing Algorithm: " + SBStrUtils.__Global.IntToStr( CryptographicParameters.HashingAlgorithm));
					SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Key Role Type: " + SBStrUtils.__Global.IntToStr( CryptographicParameters.KeyRoleType));
					SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Digital Signature Algorithm: " + SBStrUtils.__Global.IntToStr( CryptographicParameters.DigitalSignatureAlgorithm));
					SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Cryptographic Algorithm: " + SBStrUtils.__Global.IntToStr( CryptographicParameters.CryptographicAlgorithm));
					// As in the attribute branch, RandomIV is the only boolean here; the remaining
					// fields are integers printed via IntToStr.
					SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Random IV: " + SBUtils.__Global.SBBoolToStr( CryptographicParameters.RandomIV));
					SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "IV Length: " + SBStrUtils.__Global.IntToStr( CryptographicParameters.IVLength));
					SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Tag Length: " + SBStrUtils.__Global.IntToStr( CryptographicParameters.TagLength));
					SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Fixed Field Length: " + SBStrUtils.__Global.IntToStr( CryptographicParameters.FixedFieldLength));
					SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Invocation Field Length: " + SBStrUtils.__Global.IntToStr( CryptographicParameters.InvocationFieldLength));
					SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Counter Length: " + SBStrUtils.__Global.IntToStr( CryptographicParameters.CounterLength));
					// The field list ends with the initial counter value, matching the last line
					// of the attribute branch, so both dumps of the same data stay comparable.
					SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Initial Counter Value: " + SBStrUtils.__Global.IntToStr( CryptographicParameters.InitialCounterValue));
				}
				else
				{
					// A null parameters object produces this single line instead of the header and
					// fields, and only when the dumper is present and active.
					SBDumper.__Global.Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Cryptographic Parameters: NULL");
				}
			}
		}
	}
}
