/*
 * Looks up the byte-array tag constant for a KMIP tag name given as a string. It does this with a
 * long else-if chain: each candidate name is first passed through CamelCaseIfNeed with the
 * caller's UseCamelCase flag, then compared with Value through StringEquals. The search is split
 * into two chains. The first always runs. The second is entered only if Result is still null or
 * zero-length once the first has finished, and it ends in an EElKMIPError for a name neither chain
 * holds. The method reads only the tag and tag-name constants of the partial __Global class and
 * keeps no state of its own, so calls need no particular order.
 */
using System;
using System.Security.Principal;
using SecureBlackbox.Base;

namespace SBKMIPEncodingCommon
{
#pragma warning disable 1591

	public partial class __Global {
 
		/// <summary>
		/// Returns the tag bytes for Value, or throws EElKMIPError when no test succeeds.
		/// UseCamelCase defaults to true and is passed unchanged to every CamelCaseIfNeed call, so
		/// within one call every candidate is spelled the same way. The name accepted for each tag
		/// is whatever CamelCaseIfNeed returns for that flag. The search is linear, and each test
		/// converts its constant again, so a name near the end pays for every earlier conversion
		/// and comparison.
		/// </summary>
		public static byte[] TagValueByName(string Value, bool UseCamelCase = true)
		{
			// Result starts as the library's empty array, and the test after the first chain
			// relies on that starting value: while Result is still null or zero-length, no branch
			// there has matched. If this line set Result to a non-empty array, the second chain
			// and its throw would be skipped for every name the first chain lacks. Such names
			// would then return that array instead of raising an error.
			byte[] Result = SBUtils.__Global.EmptyArray();
			// Each test calls CamelCaseIfNeed again rather than reusing a stored spelling, and the
			// else-if form stops at the first test that succeeds. The first chain has no final
			// else. A name it does not hold therefore leaves the chain with Result unchanged, and
			// control moves on to the emptiness test.
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_ACTIVATION_DATE, UseCamelCase)))
			{
				// Worked case: for a Value equal to the converted ACTIVATION_DATE name, this is
				// the first and only test run in the chain. Result takes the constant and every
				// later else-if is skipped. The second chain is then entered only if that constant
				// is itself null or empty.
				Result = (byte[])(SB_KMIP_TAG_ACTIVATION_DATE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_APPLICATION_DATA, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_APPLICATION_DATA);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_APPLICATION_NAMESPACE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_APPLICATION_NAMESPACE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_APPLICATION_SPECIFIC_INFORMATION, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_APPLICATION_SPECIFIC_INFORMATION);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_ARCHIVE_DATE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_ARCHIVE_DATE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_ASYNCHRONOUS_CORRELATION_VALUE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_ASYNCHRONOUS_CORRELATION_VALUE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_ASYNCHRONOUS_INDICATOR, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_ASYNCHRONOUS_INDICATOR);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_ATTRIBUTE, UseCamelCase)))
			{
				// ATTRIBUTE, ATTRIBUTE_INDEX, ATTRIBUTE_NAME and ATTRIBUTE_VALUE are four separate
				// branches with four separate constants, so editing one leaves the others
				// untouched. ATTRIBUTE is the 8th test in the chain, so a match here costs eight
				// CamelCaseIfNeed calls and eight comparisons.
				Result = (byte[])(SB_KMIP_TAG_ATTRIBUTE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_ATTRIBUTE_INDEX, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_ATTRIBUTE_INDEX);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_ATTRIBUTE_NAME, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_ATTRIBUTE_NAME);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_ATTRIBUTE_VALUE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_ATTRIBUTE_VALUE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_AUTHENTICATION, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_AUTHENTICATION);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_BATCH_COUNT, UseCamelCase)))
			{
				// The four BATCH_ branches sit together, but their order affects only cost: each
				// branch assigns just its own constant, and once one succeeds the remaining batch
				// tests are not evaluated. BATCH_COUNT is the 13th test.
				Result = (byte[])(SB_KMIP_TAG_BATCH_COUNT);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_BATCH_ERROR_CONTINUATION_OPTION, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_BATCH_ERROR_CONTINUATION_OPTION);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_BATCH_ITEM, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_BATCH_ITEM);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_BATCH_ORDER_OPTION, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_BATCH_ORDER_OPTION);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_BLOCK_CIPHER_MODE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_BLOCK_CIPHER_MODE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_CANCELLATION_RESULT, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_CANCELLATION_RESULT);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_CERTIFICATE, UseCamelCase)))
			{
				// The CERTIFICATE_ names that start here are separate from the X509_CERTIFICATE_
				// names and from the bare ISSUER_ and SUBJECT_ names further down. Each name has
				// its own tag-name constant and tag constant, so moving or changing one family's
				// branches does not touch another's.
				Result = (byte[])(SB_KMIP_TAG_CERTIFICATE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_CERTIFICATE_IDENTIFIER, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_CERTIFICATE_IDENTIFIER);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_CERTIFICATE_ISSUER, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_CERTIFICATE_ISSUER);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_CERTIFICATE_ISSUER_ALTERNATIVE_NAME, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_CERTIFICATE_ISSUER_ALTERNATIVE_NAME);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_CERTIFICATE_ISSUER_DISTINGUISHED_NAME, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_CERTIFICATE_ISSUER_DISTINGUISHED_NAME);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_CERTIFICATE_REQUEST, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_CERTIFICATE_REQUEST);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_CERTIFICATE_REQUEST_TYPE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_CERTIFICATE_REQUEST_TYPE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_CERTIFICATE_SUBJECT, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_CERTIFICATE_SUBJECT);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_CERTIFICATE_SUBJECT_ALTERNATIVE_NAME, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_CERTIFICATE_SUBJECT_ALTERNATIVE_NAME);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_CERTIFICATE_SUBJECT_DISTINGUISHED_NAME, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_CERTIFICATE_SUBJECT_DISTINGUISHED_NAME);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_CERTIFICATE_TYPE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_CERTIFICATE_TYPE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_CERTIFICATE_VALUE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_CERTIFICATE_VALUE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_COMMON_TEMPLATE_ATTRIBUTE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_COMMON_TEMPLATE_ATTRIBUTE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_COMPROMISE_DATE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_COMPROMISE_DATE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_COMPROMISE_OCCURRENCE_DATE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_COMPROMISE_OCCURRENCE_DATE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_CONTACT_INFORMATION, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_CONTACT_INFORMATION);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_CREDENTIAL, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_CREDENTIAL);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_CREDENTIAL_TYPE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_CREDENTIAL_TYPE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_CREDENTIAL_VALUE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_CREDENTIAL_VALUE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_CRITICALITY_INDICATOR, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_CRITICALITY_INDICATOR);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_CRT_COEFFICIENT, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_CRT_COEFFICIENT);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_CRYPTOGRAPHIC_ALGORITHM, UseCamelCase)))
			{
				// The five CRYPTOGRAPHIC_ names are tests 40 through 44: ALGORITHM,
				// DOMAIN_PARAMETERS, LENGTH, PARAMETERS, USAGE_MASK. A Value matching USAGE_MASK
				// has already caused 43 failed conversions and comparisons before this group's
				// last test succeeds.
				Result = (byte[])(SB_KMIP_TAG_CRYPTOGRAPHIC_ALGORITHM);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_CRYPTOGRAPHIC_DOMAIN_PARAMETERS, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_CRYPTOGRAPHIC_DOMAIN_PARAMETERS);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_CRYPTOGRAPHIC_LENGTH, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_CRYPTOGRAPHIC_LENGTH);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_CRYPTOGRAPHIC_PARAMETERS, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_CRYPTOGRAPHIC_PARAMETERS);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_CRYPTOGRAPHIC_USAGE_MASK, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_CRYPTOGRAPHIC_USAGE_MASK);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_CUSTOM_ATTRIBUTE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_CUSTOM_ATTRIBUTE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed("D", UseCamelCase)))
			{
				// This test passes a string literal, not a SB_KMIP_TAGNAME_ constant, to
				// CamelCaseIfNeed. The accepted spelling is therefore whatever that call makes of
				// "D" under the caller's flag, and it is defined only here. Changing a shared
				// tag-name constant cannot reach this branch, and editing the literal changes only
				// what this method accepts. It is the 46th test.
				Result = (byte[])(SB_KMIP_TAG_D);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_DEACTIVATION_DATE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_DEACTIVATION_DATE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_DERIVATION_DATA, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_DERIVATION_DATA);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_DERIVATION_METHOD, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_DERIVATION_METHOD);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_DERIVATION_PARAMETERS, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_DERIVATION_PARAMETERS);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_DESTROY_DATE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_DESTROY_DATE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_DIGEST, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_DIGEST);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_DIGEST_VALUE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_DIGEST_VALUE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_ENCRYPTION_KEY_INFORMATION, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_ENCRYPTION_KEY_INFORMATION);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed("G", UseCamelCase)))
			{
				// Another literal-based test, built the same way as the "D" branch above. Its
				// accepted spelling lives only in this method, not in any tag-name constant.
				Result = (byte[])(SB_KMIP_TAG_G);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_HASHING_ALGORITHM, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_HASHING_ALGORITHM);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_INITIAL_DATE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_INITIAL_DATE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_INITIALIZATION_VECTOR, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_INITIALIZATION_VECTOR);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_ISSUER, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_ISSUER);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_ITERATION_COUNT, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_ITERATION_COUNT);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_IVCOUNTERNONCE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_IVCOUNTERNONCE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed("J", UseCamelCase)))
			{
				// The literal "J" sits between IVCOUNTERNONCE and the KEY_ names, as the 62nd
				// test. Like the other one-letter literals, it is still routed through
				// CamelCaseIfNeed with the caller's flag.
				Result = (byte[])(SB_KMIP_TAG_J);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_KEY, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_KEY);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_KEY_BLOCK, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_KEY_BLOCK);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_KEY_COMPRESSION_TYPE, UseCamelCase)))
			{
				// KEY_COMPRESSION_TYPE through KEY_WRAPPING_SPECIFICATION run in sequence after
				// KEY and KEY_BLOCK. KEY_ROLE_TYPE is missing from this run because it is placed
				// later, among the R names. A search for it therefore passes through this whole
				// group first.
				Result = (byte[])(SB_KMIP_TAG_KEY_COMPRESSION_TYPE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_KEY_FORMAT_TYPE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_KEY_FORMAT_TYPE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_KEY_MATERIAL, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_KEY_MATERIAL);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_KEY_PART_IDENTIFIER, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_KEY_PART_IDENTIFIER);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_KEY_VALUE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_KEY_VALUE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_KEY_WRAPPING_DATA, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_KEY_WRAPPING_DATA);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_KEY_WRAPPING_SPECIFICATION, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_KEY_WRAPPING_SPECIFICATION);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_LAST_CHANGE_DATE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_LAST_CHANGE_DATE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_LEASE_TIME, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_LEASE_TIME);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_LINK, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_LINK);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_LINK_TYPE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_LINK_TYPE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_LINKED_OBJECT_IDENTIFIER, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_LINKED_OBJECT_IDENTIFIER);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_MACSIGNATURE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_MACSIGNATURE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_MACSIGNATURE_KEY_INFORMATION, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_MACSIGNATURE_KEY_INFORMATION);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_MAXIMUM_ITEMS, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_MAXIMUM_ITEMS);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_MAXIMUM_RESPONSE_SIZE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_MAXIMUM_RESPONSE_SIZE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_MESSAGE_EXTENSION, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_MESSAGE_EXTENSION);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_MODULUS, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_MODULUS);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_NAME, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_NAME);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_NAME_TYPE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_NAME_TYPE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_NAME_VALUE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_NAME_VALUE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_OBJECT_GROUP, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_OBJECT_GROUP);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_OBJECT_TYPE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_OBJECT_TYPE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_OFFSET, UseCamelCase)))
			{
				// OFFSET here, the 88th test, is a different branch from OFFSET_ITEMS in the
				// second chain. A Value spelled for OFFSET_ITEMS fails this test and every other
				// first-chain test before the second chain can match it.
				Result = (byte[])(SB_KMIP_TAG_OFFSET);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_OPAQUE_DATA_TYPE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_OPAQUE_DATA_TYPE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_OPAQUE_DATA_VALUE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_OPAQUE_DATA_VALUE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_OPAQUE_OBJECT, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_OPAQUE_OBJECT);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_OPERATION, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_OPERATION);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_OPERATION_POLICY_NAME, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_OPERATION_POLICY_NAME);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed("P", UseCamelCase)))
			{
				// The literal "P" and the PRIME_EXPONENT_P constant on the next tests are separate
				// branches. Only the literal's spelling is fixed in this method; the others come
				// from shared constants.
				Result = (byte[])(SB_KMIP_TAG_P);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_PADDING_METHOD, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_PADDING_METHOD);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_PRIME_EXPONENT_P, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_PRIME_EXPONENT_P);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_PRIME_EXPONENT_Q, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_PRIME_EXPONENT_Q);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_PRIME_FIELD_SIZE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_PRIME_FIELD_SIZE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_PRIVATE_EXPONENT, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_PRIVATE_EXPONENT);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_PRIVATE_KEY, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_PRIVATE_KEY);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_PRIVATE_KEY_TEMPLATE_ATTRIBUTE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_PRIVATE_KEY_TEMPLATE_ATTRIBUTE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_PRIVATE_KEY_UNIQUE_IDENTIFIER, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_PRIVATE_KEY_UNIQUE_IDENTIFIER);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_PROCESS_START_DATE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_PROCESS_START_DATE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_PROTECT_STOP_DATE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_PROTECT_STOP_DATE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_PROTOCOL_VERSION, UseCamelCase)))
			{
				// PROTOCOL_VERSION, PROTOCOL_VERSION_MAJOR and PROTOCOL_VERSION_MINOR are tests
				// 105, 106 and 107. A lookup of the minor name makes 107 CamelCaseIfNeed calls in
				// total.
				Result = (byte[])(SB_KMIP_TAG_PROTOCOL_VERSION);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_PROTOCOL_VERSION_MAJOR, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_PROTOCOL_VERSION_MAJOR);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_PROTOCOL_VERSION_MINOR, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_PROTOCOL_VERSION_MINOR);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_PUBLIC_EXPONENT, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_PUBLIC_EXPONENT);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_PUBLIC_KEY, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_PUBLIC_KEY);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_PUBLIC_KEY_TEMPLATE_ATTRIBUTE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_PUBLIC_KEY_TEMPLATE_ATTRIBUTE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_PUBLIC_KEY_UNIQUE_IDENTIFIER, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_PUBLIC_KEY_UNIQUE_IDENTIFIER);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_PUT_FUNCTION, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_PUT_FUNCTION);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed("Q", UseCamelCase)))
			{
				// The literal "Q" is followed by Q_STRING and QLENGTH, which use constants. The
				// three are tested in that order, as tests 113, 114 and 115.
				Result = (byte[])(SB_KMIP_TAG_Q);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_Q_STRING, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_Q_STRING);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_QLENGTH, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_QLENGTH);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_QUERY_FUNCTION, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_QUERY_FUNCTION);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_RECOMMENDED_CURVE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_RECOMMENDED_CURVE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_REPLACED_UNIQUE_IDENTIFIER, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_REPLACED_UNIQUE_IDENTIFIER);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_REQUEST_HEADER, UseCamelCase)))
			{
				// The six REQUEST_ and RESPONSE_ header, message and payload names are tests 119
				// to 124. Each maps only to its own constant, so the request side and the response
				// side can be changed independently.
				Result = (byte[])(SB_KMIP_TAG_REQUEST_HEADER);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_REQUEST_MESSAGE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_REQUEST_MESSAGE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_REQUEST_PAYLOAD, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_REQUEST_PAYLOAD);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_RESPONSE_HEADER, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_RESPONSE_HEADER);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_RESPONSE_MESSAGE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_RESPONSE_MESSAGE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_RESPONSE_PAYLOAD, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_RESPONSE_PAYLOAD);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_RESULT_MESSAGE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_RESULT_MESSAGE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_RESULT_REASON, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_RESULT_REASON);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_RESULT_STATUS, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_RESULT_STATUS);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_REVOCATION_MESSAGE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_REVOCATION_MESSAGE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_REVOCATION_REASON, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_REVOCATION_REASON);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_REVOCATION_REASON_CODE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_REVOCATION_REASON_CODE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_KEY_ROLE_TYPE, UseCamelCase)))
			{
				// KEY_ROLE_TYPE sits among the R names, away from the other KEY_ branches. In a
				// linear chain, position only sets how many tests run before it, here 131, so the
				// result does not depend on where it is placed.
				Result = (byte[])(SB_KMIP_TAG_KEY_ROLE_TYPE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_SALT, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_SALT);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_SECRET_DATA, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_SECRET_DATA);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_SECRET_DATA_TYPE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_SECRET_DATA_TYPE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_SERIAL_NUMBER, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_SERIAL_NUMBER);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_SERVER_INFORMATION, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_SERVER_INFORMATION);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_SPLIT_KEY, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_SPLIT_KEY);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_SPLIT_KEY_METHOD, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_SPLIT_KEY_METHOD);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_SPLIT_KEY_PARTS, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_SPLIT_KEY_PARTS);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_SPLIT_KEY_THRESHOLD, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_SPLIT_KEY_THRESHOLD);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_STATE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_STATE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_STORAGE_STATUS_MASK, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_STORAGE_STATUS_MASK);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_SYMMETRIC_KEY, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_SYMMETRIC_KEY);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_TEMPLATE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_TEMPLATE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_TEMPLATE_ATTRIBUTE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_TEMPLATE_ATTRIBUTE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_TIME_STAMP, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_TIME_STAMP);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_UNIQUE_BATCH_ITEM_ID, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_UNIQUE_BATCH_ITEM_ID);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_UNIQUE_IDENTIFIER, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_UNIQUE_IDENTIFIER);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_USAGE_LIMITS, UseCamelCase)))
			{
				// USAGE_LIMITS and its COUNT, TOTAL and UNIT names are tests 149 to 152. As
				// elsewhere, the parent name and its members are separate branches with separate
				// constants.
				Result = (byte[])(SB_KMIP_TAG_USAGE_LIMITS);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_USAGE_LIMITS_COUNT, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_USAGE_LIMITS_COUNT);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_USAGE_LIMITS_TOTAL, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_USAGE_LIMITS_TOTAL);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_USAGE_LIMITS_UNIT, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_USAGE_LIMITS_UNIT);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_USERNAME, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_USERNAME);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_VALIDITY_DATE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_VALIDITY_DATE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_VALIDITY_INDICATOR, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_VALIDITY_INDICATOR);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_VENDOR_EXTENSION, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_VENDOR_EXTENSION);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_VENDOR_IDENTIFICATION, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_VENDOR_IDENTIFICATION);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_WRAPPING_METHOD, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_WRAPPING_METHOD);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed("X", UseCamelCase)))
			{
				// The literals "X" and "Y" are tests 159 and 160. Like the other one-letter
				// literals, their accepted spelling is defined here rather than by a tag-name
				// constant.
				Result = (byte[])(SB_KMIP_TAG_X);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed("Y", UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_Y);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_PASSWORD, UseCamelCase)))
			{
				// From PASSWORD on, the chain no longer follows alphabetical order. A new name can
				// be added at any point before the chain ends. If its converted name equals one
				// already tested earlier, the earlier branch wins and the new one is never
				// reached.
				Result = (byte[])(SB_KMIP_TAG_PASSWORD);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_DEVICE_IDENTIFIER, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_DEVICE_IDENTIFIER);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_ENCODING_OPTION, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_ENCODING_OPTION);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_EXTENSION_INFORMATION, UseCamelCase)))
			{
				// The four EXTENSION_ branches start at test 164. EXTENSION_TAG maps a name to the
				// tag constant for that tag name; this method does not inspect it beyond that.
				Result = (byte[])(SB_KMIP_TAG_EXTENSION_INFORMATION);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_EXTENSION_NAME, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_EXTENSION_NAME);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_EXTENSION_TAG, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_EXTENSION_TAG);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_EXTENSION_TYPE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_EXTENSION_TYPE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_FRESH, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_FRESH);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_MACHINE_IDENTIFIER, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_MACHINE_IDENTIFIER);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_MEDIA_IDENTIFIER, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_MEDIA_IDENTIFIER);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_NETWORK_IDENTIFIER, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_NETWORK_IDENTIFIER);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_OBJECT_GROUP_MEMBER, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_OBJECT_GROUP_MEMBER);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_CERTIFICATE_LENGTH, UseCamelCase)))
			{
				// CERTIFICATE_LENGTH, test 173, appears far from the other CERTIFICATE_ branches.
				// A search for it first fails every earlier certificate test.
				Result = (byte[])(SB_KMIP_TAG_CERTIFICATE_LENGTH);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_DIGITAL_SIGNATURE_ALGORITHM, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_DIGITAL_SIGNATURE_ALGORITHM);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_CERTIFICATE_SERIAL_NUMBER, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_CERTIFICATE_SERIAL_NUMBER);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_DEVICE_SERIAL_NUMBER, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_DEVICE_SERIAL_NUMBER);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_ISSUER_ALTERNATIVE_NAME, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_ISSUER_ALTERNATIVE_NAME);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_ISSUER_DISTINGUISHED_NAME, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_ISSUER_DISTINGUISHED_NAME);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_SUBJECT_ALTERNATIVE_NAME, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_SUBJECT_ALTERNATIVE_NAME);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_SUBJECT_DISTINGUISHED_NAME, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_SUBJECT_DISTINGUISHED_NAME);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_X509_CERTIFICATE_IDENTIFIER, UseCamelCase)))
			{
				// The three X509_CERTIFICATE_ names are tests 181 to 183. They use their own
				// constants, apart from the CERTIFICATE_IDENTIFIER, CERTIFICATE_ISSUER and
				// CERTIFICATE_SUBJECT branches earlier in the chain.
				Result = (byte[])(SB_KMIP_TAG_X509_CERTIFICATE_IDENTIFIER);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_X509_CERTIFICATE_ISSUER, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_X509_CERTIFICATE_ISSUER);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_X509_CERTIFICATE_SUBJECT, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_X509_CERTIFICATE_SUBJECT);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_KEY_VALUE_LOCATION, UseCamelCase)))
			{
				// KEY_VALUE_LOCATION and its VALUE and TYPE names, then KEY_VALUE_PRESENT, form
				// tests 184 to 187. They are kept apart from the earlier KEY_VALUE branch.
				Result = (byte[])(SB_KMIP_TAG_KEY_VALUE_LOCATION);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_KEY_VALUE_LOCATION_VALUE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_KEY_VALUE_LOCATION_VALUE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_KEY_VALUE_LOCATION_TYPE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_KEY_VALUE_LOCATION_TYPE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_KEY_VALUE_PRESENT, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_KEY_VALUE_PRESENT);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_ORIGINAL_CREATION_DATE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_ORIGINAL_CREATION_DATE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_PGP_KEY, UseCamelCase)))
			{
				// PGP_KEY and PGP_KEY_VERSION are tests 189 and 190. Each is matched on its own
				// full converted name.
				Result = (byte[])(SB_KMIP_TAG_PGP_KEY);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_PGP_KEY_VERSION, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_PGP_KEY_VERSION);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_ALTERNATIVE_NAME, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_ALTERNATIVE_NAME);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_ALTERNATIVE_NAME_VALUE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_ALTERNATIVE_NAME_VALUE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_ALTERNATIVE_NAME_TYPE, UseCamelCase)))
			{
				Result = (byte[])(SB_KMIP_TAG_ALTERNATIVE_NAME_TYPE);
			}
			else
			if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_DATA, UseCamelCase)))
			{
				// DATA is the last of the first chain's 194 tests. A name found here, or a name
				// that is not here, has already caused 194 CamelCaseIfNeed calls and 194
				// comparisons by this point.
				Result = (byte[])(SB_KMIP_TAG_DATA);
			}
			// This test detects that no first-chain branch matched, because Result still has its
			// starting value. Checking both null and zero length covers either form of that value.
			// Without this guard, names held only by the second chain would return the empty
			// starting array instead of their constant.
			if((((byte[])(Result))) == null || (((System.Array)(((byte[])(Result)))).Length) == 0)
			{
				// The second chain starts at test 195. It repeats the same convert-and-compare
				// pattern, but unlike the first chain it ends in a throw rather than falling
				// through.
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_SIGNATURE_DATA, UseCamelCase)))
				{
					// Worked case: for a Value equal to the converted SIGNATURE_DATA name, all 194
					// first-chain tests fail, Result stays empty, the guard admits control, and
					// this first test of the second chain succeeds. That is 195 conversions and
					// comparisons in all.
					Result = (byte[])(SB_KMIP_TAG_SIGNATURE_DATA);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_DATA_LENGTH, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_DATA_LENGTH);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_RANDOM_IV, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_RANDOM_IV);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_MAC_DATA, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_MAC_DATA);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_ATTESTATION_TYPE, UseCamelCase)))
				{
					// The ATTESTATION_ names are spread through this chain: ATTESTATION_TYPE here
					// is test 199, while MEASUREMENT, ASSERTION, CAPABLE_INDICATOR and CAPABILITY
					// come later. Each is still its own branch.
					Result = (byte[])(SB_KMIP_TAG_ATTESTATION_TYPE);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_NONCE, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_NONCE);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_NONCE_ID, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_NONCE_ID);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_NONCE_VALUE, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_NONCE_VALUE);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_ATTESTATION_MEASUREMENT, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_ATTESTATION_MEASUREMENT);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_ATTESTATION_ASSERTION, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_ATTESTATION_ASSERTION);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_IV_LENGTH, UseCamelCase)))
				{
					// IV_LENGTH, TAG_LENGTH, FIXED_FIELD_LENGTH, COUNTER_LENGTH,
					// INITIAL_COUNTER_VALUE and INVOCATION_FIELD_LENGTH are tests 205 to 210.
					// INITIAL_COUNTER_VALUE here is a different branch from INITIAL_DATE in the
					// first chain.
					Result = (byte[])(SB_KMIP_TAG_IV_LENGTH);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_TAG_LENGTH, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_TAG_LENGTH);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_FIXED_FIELD_LENGTH, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_FIXED_FIELD_LENGTH);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_COUNTER_LENGTH, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_COUNTER_LENGTH);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_INITIAL_COUNTER_VALUE, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_INITIAL_COUNTER_VALUE);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_INVOCATION_FIELD_LENGTH, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_INVOCATION_FIELD_LENGTH);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_ATTESTATION_CAPABLE_INDICATOR, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_ATTESTATION_CAPABLE_INDICATOR);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_OFFSET_ITEMS, UseCamelCase)))
				{
					// OFFSET_ITEMS and LOCATED_ITEMS are tests 212 and 213. They are reached only
					// after OFFSET and every other first-chain test has failed.
					Result = (byte[])(SB_KMIP_TAG_OFFSET_ITEMS);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_LOCATED_ITEMS, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_LOCATED_ITEMS);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_CORRELATION_VALUE, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_CORRELATION_VALUE);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_INIT_INDICATOR, UseCamelCase)))
				{
					// INIT_INDICATOR and FINAL_INDICATOR are tests 215 and 216, placed right after
					// CORRELATION_VALUE. That name is separate from
					// ASYNCHRONOUS_CORRELATION_VALUE, the 6th test of the first chain.
					Result = (byte[])(SB_KMIP_TAG_INIT_INDICATOR);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_FINAL_INDICATOR, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_FINAL_INDICATOR);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_RNG_PARAMETERS, UseCamelCase)))
				{
					// RNG_PARAMETERS starts the run of random-generator names, tests 217 to 222.
					// RNG_MODE is not in this run; it appears later, near the end of the chain.
					Result = (byte[])(SB_KMIP_TAG_RNG_PARAMETERS);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_RNG_ALGORITHM, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_RNG_ALGORITHM);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_DRBG_ALGORITHM, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_DRBG_ALGORITHM);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_FIPS186_VARIATION, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_FIPS186_VARIATION);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_PREDICTION_RESISTANCE, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_PREDICTION_RESISTANCE);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_RANDOM_NUMBER_GENERATOR, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_RANDOM_NUMBER_GENERATOR);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_VALIDATION_INFORMATION, UseCamelCase)))
				{
					// The VALIDATION_ names span tests 223 to 234. VALIDATION_INFORMATION and
					// VALIDATION_PROFILE each have their own branch apart from the other members.
					Result = (byte[])(SB_KMIP_TAG_VALIDATION_INFORMATION);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_VALIDATION_AUTHORITY_TYPE, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_VALIDATION_AUTHORITY_TYPE);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_VALIDATION_AUTHORITY_COUNTRY, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_VALIDATION_AUTHORITY_COUNTRY);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_VALIDATION_AUTHORITY_URI, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_VALIDATION_AUTHORITY_URI);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_VALIDATION_VERSION_MAJOR, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_VALIDATION_VERSION_MAJOR);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_VALIDATION_VERSION_MINOR, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_VALIDATION_VERSION_MINOR);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_VALIDATION_TYPE, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_VALIDATION_TYPE);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_VALIDATION_LEVEL, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_VALIDATION_LEVEL);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_VALIDATION_CERTIFICATE_IDENTIFIER, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_VALIDATION_CERTIFICATE_IDENTIFIER);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_VALIDATION_CERTIFICATE_URI, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_VALIDATION_CERTIFICATE_URI);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_VALIDATION_VENDOR_URI, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_VALIDATION_VENDOR_URI);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_VALIDATION_PROFILE, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_VALIDATION_PROFILE);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_PROFILE_INFORMATION, UseCamelCase)))
				{
					// PROFILE_INFORMATION, PROFILE_NAME, SERVER_URI and SERVER_PORT are tests 235
					// to 238. The server names here are separate from SERVER_INFORMATION in the
					// first chain.
					Result = (byte[])(SB_KMIP_TAG_PROFILE_INFORMATION);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_PROFILE_NAME, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_PROFILE_NAME);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_SERVER_URI, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_SERVER_URI);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_SERVER_PORT, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_SERVER_PORT);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_STREAMING_CAPABILITY, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_STREAMING_CAPABILITY);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_ASYNCHRONOUS_CAPABILITY, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_ASYNCHRONOUS_CAPABILITY);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_ATTESTATION_CAPABILITY, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_ATTESTATION_CAPABILITY);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_UNWRAP_MODE, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_UNWRAP_MODE);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_DESTROY_ACTION, UseCamelCase)))
				{
					// DESTROY_ACTION, test 243, is a different branch from DESTROY_DATE in the
					// first chain. SHREDDING_ALGORITHM follows it as test 244.
					Result = (byte[])(SB_KMIP_TAG_DESTROY_ACTION);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_SHREDDING_ALGORITHM, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_SHREDDING_ALGORITHM);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_RNG_MODE, UseCamelCase)))
				{
					// RNG_MODE sits here as test 245, not with the other RNG_ names. A search for
					// it passes that earlier group first.
					Result = (byte[])(SB_KMIP_TAG_RNG_MODE);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_CLIENT_REGISTRATION_METHOD, UseCamelCase)))
				{
					Result = (byte[])(SB_KMIP_TAG_CLIENT_REGISTRATION_METHOD);
				}
				else
				if(SBStrUtils.__Global.StringEquals(Value, CamelCaseIfNeed(SB_KMIP_TAGNAME_CAPABILITY_INFORMATION, UseCamelCase)))
				{
					// CAPABILITY_INFORMATION is the 247th and last test. A name reaching it has
					// already been compared 246 times.
					Result = (byte[])(SB_KMIP_TAG_CAPABILITY_INFORMATION);
				}
				else
				{
					// A Value that matches neither chain ends here, after all 247 tests have
					// failed. Callers that want a fallback for unknown names must catch
					// EElKMIPError. The cast to Exception only widens the reference type.
					throw ((Exception)(new SBKMIPConstants.EElKMIPError("Unknown Tag Name")));
				}
			}
			// Reached only after some branch has assigned Result. A name that matches no branch in
			// either chain leaves through the throw above instead.
			return Result;
		}
	}

#pragma warning restore 1591
}
