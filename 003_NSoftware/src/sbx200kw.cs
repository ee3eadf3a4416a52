/*
 * Holds the settings for producing a XAdES signature and transfers them onto a TElXAdESSigner and
 * a TElXMLSigner. A caller gets a signer through a(bool) or passes one in through
 * a(TElXAdESSigner, string). l then copies version, form, digest methods, policy, roles,
 * production place, timestamp client and event handlers onto it, lets ApplyProfile fill in profile
 * defaults, and calls Generate before setting prefixes, IDs, data object formats and commitment
 * indications. The a, b and c overloads that take a TElXMLSigner adjust the signed-properties
 * reference, the key data and the references for the chosen profile. Settings can also be read and
 * written by name through ck, cl and cm, and ownsSigner decides whether the current signer is
 * passed to sbx200jo.a when it is replaced or when cj runs.
 */
using System;
using System.IO;

public class sbx200kw : sbx200k2
{
	/// <summary>
	/// Delegate chains built by the OnStoreCertificate, OnStoreCRL, OnStoreOCSPResponse and
	/// OnTimestampNeeded accessors; each Handle method invokes its chain only when it is non-null,
	/// so with no subscriber storeInfo simply makes the round trip unchanged.
	/// </summary>
	protected sbx200k3 storeCertificateHandler = null;
	protected sbx200k4 storeCRLHandler = null;
	protected sbx200k5 storeOCSPResponseHandler = null;
	protected sbx200k7 timestampNeededHandler = null;

	/// <summary>
	/// Either created here by a(bool) or supplied by the caller; ownsSigner records which, and only
	/// an owned signer is passed to sbx200jo.a before being replaced in a(bool), t,
	/// a(TElXAdESSigner, string) and cj.
	/// </summary>
	protected SBXMLAdESIntf.TElXAdESSigner signer;
	protected bool ownsSigner;

	protected SBHTTPSClient.TElHTTPSClient httpClient;
	protected SBHTTPTSPClient.TElHTTPTSPClient httpTSPClient;
	protected SBTSPClient.TElFileTSPClient fileTSPClient;
	/// <summary>
	/// Created on first use by GetTmpXMLDocument and used as the owner document when role and
	/// commitment XML is built.
	/// </summary>
	protected SBXMLCore.TElXMLDOMDocument tmpXMLDocument;

	/// <summary>
	/// Filled by a(sbx200w, sbx200u), handed to the signer in l, and cleared again by cn.
	/// </summary>
	protected SBCustomCertStorage.TElMemoryCertStorage signingCertificates;

	/// <summary>
	/// Kept in sbx200ky's short form; the int properties XAdESVersion and XAdESForm convert through
	/// sbx200ky on every get and set.
	/// </summary>
	protected short xadesVersion;
	protected short xadesForm;
	/// <summary>
	/// When sbx200jo.e reports true for this value, l signs with the current UTC time instead.
	/// </summary>
	protected System.DateTime claimedSigningTime;
	protected string timestampServer;
	protected string tspHashAlgorithm;
	protected string tspReqPolicy;
	protected bool ignoreTimestampFailure;
	protected string productionPlace;
	protected string sigPolicyID;
	protected string sigPolicyDescription;
	protected byte[] sigPolicyHash;
	protected string sigPolicyHashAlgorithm;
	protected string sigPolicyURI;
	protected string sigPolicyExplicitText;
	/// <summary>
	/// Kept as an int array; the SigPolicyNoticeNumbers string property converts to and from a
	/// comma separated list, while SigPolicyNoticeNumbersIntArr exposes the array itself.
	/// </summary>
	protected int[] sigPolicyNoticeNumbers;
	protected string sigPolicyNoticeOrganization;
	protected string claimedRoleText;
	protected string claimedRolesXML;
	protected SBXMLAdES.TElXMLDataObjectFormatList dataObjectFormats;
	protected SBXMLAdES.TElXMLCommitmentTypeIndicationList commitmentTypeIndications;
	/// <summary>
	/// These five fields are applied to the TElXMLSigner's SigPropRef in a(TElXMLSigner), except
	/// the index, which l passes to the signer; a canonicalization method of 0 means no transform
	/// is added.
	/// </summary>
	protected string signedPropertiesReferenceID;
	protected string signedPropertiesReferenceHashAlgorithm;
	protected int signedPropertiesReferenceIndex;
	protected int signedPropertiesReferenceCanonicalizationMethod;
	protected string signedPropertiesReferenceInclusiveNamespacesPrefixList;
	/// <summary>
	/// Each of these per-purpose hash algorithm names falls back to the algorithm passed to l when
	/// sbx200jo.y reports true for it.
	/// </summary>
	protected string signingCertificatesHashAlgorithm;
	protected string validationDataRefsHashAlgorithm;
	/// <summary>
	/// Stored in sbx200ky's representation and shown as strings by the matching properties;
	/// ApplyProfile overwrites refsTimestampType and validationDataRefsDetails on the signer for
	/// the long-term profiles.
	/// </summary>
	protected short refsTimestampType;
	protected short validationDataRefsDetails;
	protected short validationDataValuesDetails;
	protected short timestampValidationDataDetails;
	protected int timestampCanonicalizationMethod;
	protected bool includeKnownRevocationInfoToSignature;
	protected string xadesPrefix;
	protected string xadesV141Prefix;
	protected string signedPropertiesID;
	protected string signedSignaturePropertiesID;
	protected string qualifyingPropertiesID;
	/// <summary>
	/// Profile name matched by ApplyProfile, AdjustVersionForProfile, b and c; when sbx200jo.y
	/// reports true for it, each of them returns without changes.
	/// </summary>
	protected string profile;
	/// <summary>
	/// Reply text for the virtual timestamp path: HandleTimestampNeeded clears it before calling
	/// the subscriber, and besides that handler only cm with the name TimestampResponse writes it,
	/// so an OnTimestampNeeded subscriber supplies the reply that way.
	/// </summary>
	protected string timestampResponse;

	protected SBTSPClient.TElCustomTSPClient GetTSPClient()
	{
		SBTSPClient.TElCustomTSPClient result = null;

		if (SBStrUtils.__Global.StringStartsWith(timestampServer, "http://", true) || SBStrUtils.__Global.StringStartsWith(timestampServer, "https://", true))
		{
			result = httpTSPClient;
		}
		else
		{
			if (SBStrUtils.__Global.StringStartsWith(timestampServer, "virtual://", true))
			{
				result = fileTSPClient;
			}
			else
			{
				sbx200jo.b(1048584, "Unsupported timestamp type");
			}
		}

		return result;
	}

	/// <summary>
	/// Used by ApplyProfile when no timestamp server is configured. It overwrites httpTSPClient's
	/// URL with a fixed built-in address, and that URL stays on the shared client until x copies
	/// timestampServer onto it again.
	/// </summary>
	protected SBTSPClient.TElCustomTSPClient GetDefaultTSPClient()
	{
		httpTSPClient.URL = "https://freetsa.org/tsr";
		SBTSPClient.TElCustomTSPClient result = httpTSPClient;
		return result;
	}

	/// <summary>
	/// The form and version getters and setters convert between the public int values and the
	/// stored short values through sbx200ky.
	/// </summary>
	protected int GetXAdESForm()
	{
		int result = sbx200ky.g(xadesForm);
		return result;
	}

	protected int GetXAdESVersion()
	{
		int result = sbx200ky.h(xadesVersion);
		return result;
	}

	protected void SetXAdESForm(int form)
	{
		xadesForm = sbx200ky.c(form);
	}

	protected void SetXAdESVersion(int version)
	{
		xadesVersion = sbx200ky.d(version);
	}

	/// <summary>
	/// Converted through sbx200jo in both directions; the stored DateTime is what l checks with
	/// sbx200jo.e to choose between the claimed time and now.
	/// </summary>
	protected string GetClaimedSigningTime()
	{
		string result = sbx200jo.d(claimedSigningTime);
		return result;
	}

	protected void SetClaimedSigningTime(string time)
	{
		claimedSigningTime = sbx200jo.w(time);
	}

	/// <summary>
	/// The incoming array is passed through sbx200jo.a before it is stored; cm also reaches this
	/// setter through the SigPolicyHash property.
	/// </summary>
	protected void SetSigPolicyHash(byte[] hash)
	{
		sigPolicyHash = sbx200jo.a(hash);
	}

	/// <summary>
	/// Builds a comma separated list from sigPolicyNoticeNumbers; a null or empty array gives an
	/// empty string.
	/// </summary>
	protected string GetSigPolicyNoticeNumbers()
	{
		int i;

		string s = "";

		int[] ia_1 = sigPolicyNoticeNumbers;

		int ilen_2 = 0;
		if (ia_1 != null)
		{
			ilen_2 = ia_1.Length;
		}
		// imax_0 is the last index. The check plus the increment turn the do-while into a loop
		// over 0..Length-1, and the loop is skipped for an empty array.
		int imax_0 = ilen_2 - 1;

		i = 0;
		if (i <= imax_0)
		{
			imax_0++;

			do
			{
				// Every number is preceded by a comma, so {1, 2} becomes ",1,2" at this point.
				s = s + "," + sbx200jo.a(sigPolicyNoticeNumbers[i]);
				i++;
			} while (!(i == imax_0));
		}
		string s_1 = s;

		int len1_0 = 0;
		if (s != null)
		{
			len1_0 = s_1.Length;
		}
		if (len1_0 > 0)
		{
			string s_3 = s;
			// The span starts one past sbx200jo.k() and is one character shorter than s, which is
			// the size of the text without its leading comma; for ",1,2" that is three characters.
			int start_0 = sbx200jo.k() + 1;
			string s_4 = s;
			int len_4 = 0;
			if (s != null)
			{
				len_4 = s_4.Length;
			}
			s = sbx200jo.a(s_3, start_0, (len_4 - 1));
		}

		return s;
	}

	/// <summary>
	/// Parses a comma separated list into sigPolicyNoticeNumbers, growing the array by one element
	/// per token. Example: "1,2" yields token "1" with remainder "2", and then "2" as the last
	/// token, giving {1, 2}.
	/// </summary>
	protected void SetSigPolicyNoticeNumbers(string numbers)
	{
		string s, s1_0;
		int i, a_0;
		int[] ia = null;

		// Starts from an array sized 0 by sbx200jo.a, so null or empty input leaves that array as
		// the result.
		ia = sbx200jo.a(ia, 0);

		s = numbers;

		while (true)
		{
			string s_0 = s;
			int len_3 = 0;
			if (s != null)
			{
				len_3 = s_0.Length;
			}
			if (!(len_3 > 0))
			{
				break;
			}

			i = sbx200jo.a(s, ",");
			// A comma found at or above sbx200jo.k() splits off the text before it as the token
			// and keeps the text after it. Otherwise the whole remainder is the last token, and
			// the emptied string ends the loop.
			if (i >= sbx200jo.k())
			{
				s1_0 = sbx200jo.a(s, sbx200jo.k(), (i - sbx200jo.k()));
				s = sbx200jo.a(s, (i + 1));
			}
			else
			{
				s1_0 = s;
				s = "";
			}
			// Each token is converted by sbx200jo.i and stored at the old length after the array
			// has been resized to that length plus one.
			a_0 = sbx200jo.i(s1_0);

			int[] ia_0 = ia;
			int ilen_1 = 0;
			if (ia != null)
			{
				ilen_1 = ia_0.Length;
			}
			i = ilen_1;
			ia = sbx200jo.a(ia, (i + 1));
			ia[i] = a_0;
		}

		sigPolicyNoticeNumbers = ia;
	}

	/// <summary>
	/// Accepts the name when sbx200jo.y reports true for it, or when sbx200kj.e converts it without
	/// throwing; otherwise sbx200jo.b is called with the unsupported-hash code and tspHashAlgorithm
	/// keeps its old value. Unlike the three setters below, the converted value is not also mapped
	/// to an XML digest method.
	/// </summary>
	protected void SetTspHashAlgorithm(string algorithm)
	{
		if (sbx200jo.y(algorithm) == true)
		{
			tspHashAlgorithm = algorithm;
		}
		else
		{
			try
			{
				sbx200kj.e(algorithm);
				tspHashAlgorithm = algorithm;
			}
			catch (System.Exception)
			{
				sbx200jo.b(1048580, "Unsupported hash algorithm");
				return;
			}
		}
	}

	protected void SetTspReqPolicy(string policy)
	{
		tspReqPolicy = policy;
	}

	/// <summary>
	/// Both the sbx200kj.e conversion and HashAlgorithmToDigestMethod must succeed, because l later
	/// turns the stored name into a digest method the same way; if either fails, the old value is
	/// kept. SetSigningCertificatesHashAlgorithm and SetValidationDataRefsHashAlgorithm follow the
	/// same rule.
	/// </summary>
	protected void SetSignedPropertiesReferenceHashAlgorithm(string algorithm)
	{
		if (sbx200jo.y(algorithm) == true)
		{
			signedPropertiesReferenceHashAlgorithm = algorithm;
		}
		else
		{
			try
			{
				SBXMLSec.__Global.HashAlgorithmToDigestMethod(sbx200kj.e(algorithm));
				signedPropertiesReferenceHashAlgorithm = algorithm;
			}
			catch (System.Exception)
			{
				sbx200jo.b(1048580, "Unsupported hash algorithm");
				return;
			}
		}
	}

	protected void SetSigningCertificatesHashAlgorithm(string algorithm)
	{
		if (sbx200jo.y(algorithm) == true)
		{
			signingCertificatesHashAlgorithm = algorithm;
		}
		else
		{
			try
			{
				SBXMLSec.__Global.HashAlgorithmToDigestMethod(sbx200kj.e(algorithm));
				signingCertificatesHashAlgorithm = algorithm;
			}
			catch (System.Exception)
			{
				sbx200jo.b(1048580, "Unsupported hash algorithm");
				return;
			}
		}
	}

	protected void SetValidationDataRefsHashAlgorithm(string algorithm)
	{
		if (sbx200jo.y(algorithm) == true)
		{
			validationDataRefsHashAlgorithm = algorithm;
		}
		else
		{
			try
			{
				SBXMLSec.__Global.HashAlgorithmToDigestMethod(sbx200kj.e(algorithm));
				validationDataRefsHashAlgorithm = algorithm;
			}
			catch (System.Exception)
			{
				sbx200jo.b(1048580, "Unsupported hash algorithm");
				return;
			}
		}
	}

	/// <summary>
	/// sbx200ky produces and parses the string form. The setters pass the current stored value to
	/// sbx200ky along with the text, and the same pattern repeats for the three details settings
	/// below.
	/// </summary>
	protected string GetRefsTimestampType()
	{
		string result = sbx200ky.d(refsTimestampType);
		return result;
	}

	protected void SetRefsTimestampType(string value)
	{
		refsTimestampType = sbx200ky.d(value, refsTimestampType);
	}

	protected string GetValidationDataRefsDetails()
	{
		string result = sbx200ky.c(validationDataRefsDetails);
		return result;
	}

	protected void SetValidationDataRefsDetails(string value)
	{
		validationDataRefsDetails = sbx200ky.c(value, validationDataRefsDetails);
	}

	protected string GetValidationDataValuesDetails()
	{
		string result = sbx200ky.b(validationDataValuesDetails);
		return result;
	}

	protected void SetValidationDataValuesDetails(string value)
	{
		validationDataValuesDetails = sbx200ky.b(value, validationDataValuesDetails);
	}

	protected string GetTimestampValidationDataDetails()
	{
		string result = sbx200ky.a(timestampValidationDataDetails);
		return result;
	}

	protected void SetTimestampValidationDataDetails(string value)
	{
		timestampValidationDataDetails = sbx200ky.a(value, timestampValidationDataDetails);
	}

	/// <summary>
	/// Created on first use and then reused, so all role and commitment XML built by this object
	/// shares one document until cj passes it to sbx200jo.a.
	/// </summary>
	protected SBXMLCore.TElXMLDOMDocument GetTmpXMLDocument()
	{
		if (tmpXMLDocument == null)
		{
			tmpXMLDocument = new SBXMLCore.TElXMLDOMDocument();
		}
		SBXMLCore.TElXMLDOMDocument result = tmpXMLDocument;
		return result;
	}

	/// <summary>
	/// Adds the text role when claimedRoleText is non-empty. Separately, it adds roles parsed from
	/// claimedRolesXML by sbx200ky.a, using a TElXMLClaimedRole template and the element name
	/// ClaimedRole, so both sources can end up in the same list. The signer must be set, because
	/// its XAdESVersion is read.
	/// </summary>
	protected void FillClaimedRoles(SBXMLAdES.TElXMLClaimedRolesList roles)
	{
		sbx200kw me = this;

		if (SBStrUtils.__Global.StringIsEmpty(claimedRoleText) == false)
		{
			roles.AddText(signer.XAdESVersion, me.TmpXMLDocument, claimedRoleText);
		}
		if (SBStrUtils.__Global.StringIsEmpty(claimedRolesXML) == false)
		{
			sbx200ky.a(claimedRolesXML, me.TmpXMLDocument, roles,
				new SBXMLAdES.TElXMLClaimedRole(signer.XAdESVersion), "ClaimedRole");
		}
	}

	/// <summary>
	/// Raises the signer's version from 3 to 4 for every XAdES.BASELINE profile and leaves any
	/// other version or profile alone. l calls this right after copying xadesVersion to the signer,
	/// so the check sees the configured value.
	/// </summary>
	protected void AdjustVersionForProfile()
	{
		if (sbx200jo.y(profile) || signer == null)
		{
			return;
		}

		if (signer.XAdESVersion != 3)
		{
			return;
		}

		if (SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-B", true) ||
			SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-T", true) ||
			SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LT", true) ||
			SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LTA", true) ||
			SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-B", true) ||
			SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-T", true) ||
			SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LT", true) ||
			SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LTA", true))
		{
			signer.XAdESVersion = 4;
		}
	}

	/// <summary>
	/// Fills in what the chosen profile needs on top of the settings l has already copied, and l
	/// calls it just before Generate. The form is remapped only while the signer still has form 2,
	/// a timestamp client is added only when none is set, and the ES.Factura role and policy text
	/// are added only when those fields were left empty, so explicit settings take precedence over
	/// these defaults.
	/// </summary>
	protected void ApplyProfile()
	{
		sbx200kw me = this;

		if (sbx200jo.y(profile) || signer == null)
		{
			return;
		}

		// Form table, starting from form 2: ES.Factura and BR.AD_RB map to 3, BASELINE-T and
		// BR.AD_RT to 4, BR.AD_RV to 5, BASELINE-LT and BR.AD_RC to 7, and BASELINE-LTA and
		// BR.AD_RA to 8. BASELINE-E-B, -E-T, -E-LT and -E-LTA map to 9, 11, 15 and 16, while
		// BASELINE-B has no entry and keeps form 2.
		if (signer.XAdESForm == 2)
		{
			if (SBStrUtils.__Global.StringEquals(profile, "ES.Factura", true) ||
				SBStrUtils.__Global.StringEquals(profile, "BR.AD_RB_v2_3", true) ||
				SBStrUtils.__Global.StringEquals(profile, "BR.AD_RB_v2_4", true))
			{
				signer.XAdESForm = 3;
			}
			else if (SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-T", true) ||
				SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v2_3", true) ||
				SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v2_4", true))
			{
				signer.XAdESForm = 4;
			}
			else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RV_v2_3", true) ||
				SBStrUtils.__Global.StringEquals(profile, "BR.AD_RV_v2_4", true))
			{
				signer.XAdESForm = 5;
			}
			else if (SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LT", true) ||
				SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_3", true) ||
				SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_4", true))
			{
				signer.XAdESForm = 7;
			}
			else if (SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LTA", true) ||
				SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_3", true) ||
				SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_4", true))
			{
				signer.XAdESForm = 8;
			}
			else if (SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-B", true))
			{
				signer.XAdESForm = 9;
			}
			else if (SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-T", true))
			{
				signer.XAdESForm = 11;
			}
			else if (SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LT", true))
			{
				signer.XAdESForm = 15;
			}
			else if (SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LTA", true))
			{
				signer.XAdESForm = 16;
			}
		}

		// Profiles that need a timestamp get a client when l did not assign one. x first
		// configures the clients; then an empty timestampServer, as judged by sbx200jo.y, selects
		// the built-in default HTTP address, and any other value lets GetTSPClient pick by scheme.
		if (signer.TSPClient == null && (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v2_3", true) ||
			SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v2_4", true) ||
			SBStrUtils.__Global.StringEquals(profile, "BR.AD_RV_v2_3", true) ||
			SBStrUtils.__Global.StringEquals(profile, "BR.AD_RV_v2_4", true) ||
			SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_3", true) ||
			SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_4", true) ||
			SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_3", true) ||
			SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_4", true) ||
			SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-T", true) ||
			SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LT", true) ||
			SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LTA", true) ||
			SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-T", true) ||
			SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LT", true) ||
			SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LTA", true)))
		{
			me.x();
			if (sbx200jo.y(timestampServer) == true)
			{
				signer.TSPClient = me.GetDefaultTSPClient();
			}
			else
			{
				signer.TSPClient = me.GetTSPClient();
			}
		}

		if (SBStrUtils.__Global.StringEquals(profile, "ES.Factura", true))
		{
			// The default role is added only when neither claimed role field is set. The Included
			// bit is 4 with SignerRoleV2 for extended forms and 1 with SignerRole otherwise,
			// chosen from the signer's form after the remapping above.
			if (sbx200jo.y(claimedRoleText) == true && sbx200jo.y(claimedRolesXML) == true)
			{
				int included = signer.Included;
				if (SBXMLAdES.__Global.IsExtendedXAdESForm(signer.XAdESForm) == true)
				{
					included |= 4;
					signer.SignerRoleV2.ClaimedRoles.AddText(signer.XAdESVersion, me.TmpXMLDocument, "emisor");
				}
				else
				{
					included |= 1;
					signer.SignerRole.ClaimedRoles.AddText(signer.XAdESVersion, me.TmpXMLDocument, "emisor");
				}
				signer.Included = included;
			}

			// The default policy identifier and description are written only when the user left
			// them empty.
			if (sbx200jo.y(sigPolicyID) == true)
			{
				signer.PolicyId.SigPolicyId.Identifier = "http://www.facturae.es/politica_de_firma_formato_facturae/politica_de_firma_formato_facturae_v3_1.pdf";
				signer.PolicyId.SigPolicyId.IdentifierQualifier = 1;
			}

			if (sbx200jo.y(sigPolicyDescription) == true)
			{
				signer.PolicyId.SigPolicyId.Description = "Pol\u00edtica de Firma FacturaE v3.1";
			}

			byte[] ba_0 = sigPolicyHash;
			int len_1 = 0;
			if (ba_0 != null)
			{
				len_1 = ba_0.Length;
			}
			// When sigPolicyHash is empty, the digest method code 1 and a fixed digest value are
			// written; otherwise whatever l set stays in place.
			if (len_1 == 0)
			{
				signer.PolicyId.SigPolicyHash.DigestMethod = SBXMLSec.__Global.DigestMethodToURI(1);
				signer.PolicyId.SigPolicyHash.DigestValue = SBXMLUtils.__Global.ConvertFromBase64String("Ohixl6upD6av8N7pEvDABhEL6hM=");
			}
		}

		// Each BR.AD_R profile name selects its own policy OID, policy URI and hash, all written
		// by a(string, string, string); a BR.AD_R name not listed here changes nothing.
		if (SBStrUtils.__Global.StringStartsWith(profile, "BR.AD_R", true))
		{
			if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RB_v2_3", true))
			{
				me.a("2.16.76.1.7.1.6.2.3", "http://politicas.icpbrasil.gov.br/PA_AD_RB_v2_3.xml",
					"2938c3a45d7d852d03727ccb96680bdd21eea47481b31a824b1cb880fa3537bb");
			}
			else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RB_v2_4", true))
			{
				me.a("2.16.76.1.7.1.6.2.4", "http://politicas.icpbrasil.gov.br/PA_AD_RB_v2_4.xml",
				    "5025d98b42613378a8a3487da97d3420a273e1649a01550cfcff37b60d9cd2f9");
			}
			else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v2_3", true))
			{
				me.a("2.16.76.1.7.1.7.2.3", "http://politicas.icpbrasil.gov.br/PA_AD_RT_v2_3.xml",
					"92fd78dd52609b3a5c18eb0e9252af692f715e276748f13b9c1002bc829e34fc");
			}
			else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v2_4", true))
			{
				me.a("2.16.76.1.7.1.7.2.4", "http://politicas.icpbrasil.gov.br/PA_AD_RT_v2_4.xml",
					"1f48463d3b92848b4dde164b3a412d3a4b1e3b6f7fe82a617d107caf72dda424");
			}
			else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RV_v2_3", true))
			{
				me.a("2.16.76.1.7.1.8.2.3", "http://politicas.icpbrasil.gov.br/PA_AD_RV_v2_3.xml",
					"84ced3bcb196dcd42cd5cc3b8dfff113eb82f8363a8d2a00d31830ecd390c625");
			}
			else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RV_v2_4", true))
			{
				me.a("2.16.76.1.7.1.8.2.4", "http://politicas.icpbrasil.gov.br/PA_AD_RV_v2_4.xml",
					"2cfd46baf03d2c7a6c65982488704c9fd5f3c252473857f47a4552a90c533402");
			}
			else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_3", true))
			{
				me.a("2.16.76.1.7.1.9.2.3", "http://politicas.icpbrasil.gov.br/PA_AD_RC_v2_3.xml",
					"bfe934260df0160b4d27dc0824391313fccf703cf0190635b30adbe3383ee53e");
			}
			else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_4", true))
			{
				me.a("2.16.76.1.7.1.9.2.4", "http://politicas.icpbrasil.gov.br/PA_AD_RC_v2_4.xml",
					"96cce61b254c5c9afb774c06dc4e2b49b72483a3606567019f74af356ead0d21");
			}
			else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_3", true))
			{
				me.a("2.16.76.1.7.1.10.2.3", "http://politicas.icpbrasil.gov.br/PA_AD_RA_v2_3.xml",
					"1eae5cb2f90a106ddc914e42e82ef7049f838939c0a44332f4383d47b003af17");
			}
			else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_4", true))
			{
				me.a("2.16.76.1.7.1.10.2.4", "http://politicas.icpbrasil.gov.br/PA_AD_RA_v2_4.xml",
					"7045390ca06c09f511f1df2afb4d870c614e1f655de1ede2bde1fb8fbaf90da0");
			}
		}
		// Long-term profiles force ReferenceTimestampType 3 and ValidationDataRefsDetails 0 on the
		// signer, overriding the values l copied from refsTimestampType and
		// validationDataRefsDetails.
		if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_3", true) ||
			SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_4", true) ||
			SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_3", true) ||
			SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_4", true) ||
			SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LT", true) ||
			SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LTA", true) ||
			SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LT", true) ||
			SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LTA", true))
		{
			signer.ReferenceTimestampType = 3;
			signer.ValidationDataRefsDetails = 0;
		}
	}

	/// <summary>
	/// Copies this object's trust, revocation and connection settings into the validator through
	/// a(sbx200kx) before elg.a is called with it.
	/// </summary>
	protected void HandleBeforeCertificateValidate(object sender, SBX509.TElX509Certificate certificate, SBCertValidator.TElX509CertificateValidator validator)
	{
		sbx200kw me = this;

		me.a(validator);
		elg.a(validator);
		validator.LookupCRLByNameIfDPNotPresent = true;
	}

	/// <summary>
	/// Appends the validator's log text to elj instead of replacing it, so the logs of several
	/// certificates validated during one signing build up. elh and eli keep only the latest
	/// validity and reason, converted through sbx200kj.
	/// </summary>
	protected void HandleAfterCertificateValidate(object sender, SBX509.TElX509Certificate certificate, SBCertValidator.TElX509CertificateValidator validator, SBX509.TSBCertificateValidity validity, int reason)
	{
		elj += validator.InternalLogger.Log.Text;
		elh = sbx200kj.a(validity);
		eli = sbx200kj.q(reason);
		elg.b(validator);
	}

	/// <summary>
	/// Passes the certificate bytes, together with storeInfo split by sbx200jo.p, to the
	/// subscriber, then rebuilds storeInfo from that array through sbx200jo.a so changes made by
	/// the subscriber come back. A null certificate returns before storeInfo is touched.
	/// </summary>
	protected void HandleStoreCertificate(object sender, SBX509.TElX509Certificate certificate, ref string storeInfo)
	{
		if (certificate == null)
		{
			return;
		}
		byte[] b = certificate.CertificateBinary;
		string[] sa = sbx200jo.p(storeInfo);

		if (storeCertificateHandler != null)
		{
			storeCertificateHandler(b, sa);
		}
		storeInfo = sbx200jo.a(sa);
	}

	/// <summary>
	/// Same round trip as HandleStoreCertificate, with the CRL saved to a buffer first.
	/// </summary>
	protected void HandleStoreCRL(object sender, SBCRL.TElAbstractCRL crl, ref string storeInfo)
	{
		if (crl == null)
		{
			return;
		}
		byte[] b = crl.SaveToBuffer();
		string[] sa = sbx200jo.p(storeInfo);

		if (storeCRLHandler != null)
		{
			storeCRLHandler(b, sa);
		}
		storeInfo = sbx200jo.a(sa);
	}

	protected void HandleStoreOCSPResponse(object sender, SBOCSPClient.TElOCSPResponse response, ref string storeInfo)
	{
		string[] sa;
		byte[] b = null;
		if (response == null)
		{
			return;
		}
		int sz = 0;
		// The first Save runs with a null buffer and sz 0. b is then sized to the resulting sz for
		// the second Save, and the final SetLength cuts b to the sz that call reports.
		response.Save(ref b, 0, ref sz);
		SBUtils.__Global.SetLength(ref b, sz);
		response.Save(ref b, 0, ref sz);
		SBUtils.__Global.SetLength(ref b, sz);
		sa = sbx200jo.p(storeInfo);
		if (storeOCSPResponseHandler != null)
		{
			storeOCSPResponseHandler(b, sa);
		}
		storeInfo = sbx200jo.a(sa);
	}

	/// <summary>
	/// Serves requests from fileTSPClient. The request stream is read from position 0 into a
	/// buffer, turned into text by sbx200jo.b and passed to the OnTimestampNeeded subscriber. The
	/// reply comes back through timestampResponse, which is cleared first so that a reply left over
	/// from an earlier request is never reused.
	/// </summary>
	protected void HandleTimestampNeeded(object sender, System.IO.Stream request, System.IO.Stream response, ref bool success)
	{
		byte[] bufSrc = null;
		success = false;

		SBUtils.__Global.SetLength(ref bufSrc, (int)request.Length);

		request.Position = 0;

		request.Read(bufSrc, 0, (int)request.Length);

		string strDoc = sbx200jo.b(bufSrc, 0, bufSrc.Length);

		timestampResponse = "";

		if (timestampNeededHandler != null)
		{
			timestampNeededHandler(this, strDoc);
		}

		string sh = timestampResponse;

		int len0 = 0;
		if (timestampResponse != null)
		{
			len0 = sh.Length;
		}

		// success becomes true only after a non-empty reply has been converted by sbx200jo.e and
		// written. A conversion or write exception is swallowed and leaves success false, so with
		// no subscriber the request ends unsuccessfully.
		if (len0 > 0)
		{
			try
			{
				byte[] ba = sbx200jo.e(timestampResponse);
				response.Write(ba, 0, (int)ba.Length);
				success = true;
			}
			catch (System.Exception)
			{
			}
		}
	}

	/// <summary>
	/// Wires the HTTP timestamp client to httpClient and starts both timestamp clients with the
	/// same hash algorithm code 0x7104, which x also restores when tspHashAlgorithm is empty. No
	/// signer exists yet, so a(bool) or a(TElXAdESSigner, string) must supply one before l can run.
	/// </summary>
	public sbx200kw()
	{
		sbx200kw me = this;

		signer = null;
		ownsSigner = false;
		me.httpTSPClient = new SBHTTPTSPClient.TElHTTPTSPClient();
		me.httpClient = new SBHTTPSClient.TElHTTPSClient();
		me.a(me.httpClient);
		me.httpTSPClient.HTTPClient = me.httpClient;
		me.httpTSPClient.HashAlgorithm = 0x7104;
		me.fileTSPClient = new SBTSPClient.TElFileTSPClient(null);
		me.fileTSPClient.HashAlgorithm = me.httpTSPClient.HashAlgorithm;
		me.fileTSPClient.OnTimestampNeeded += me.HandleTimestampNeeded;
		me.tmpXMLDocument = null;
		me.signingCertificates = new SBCustomCertStorage.TElMemoryCertStorage(null);
		me.xadesVersion = 3;
		// Form 2 is the only starting form that ApplyProfile remaps, and version 3 is the only one
		// AdjustVersionForProfile raises.
		me.xadesForm = 2;
		me.timestampServer = "";
		me.ignoreTimestampFailure = false;
		me.tspHashAlgorithm = "";
		me.tspReqPolicy = "";
		me.xadesPrefix = "xades";
		me.xadesV141Prefix = "xadesv141";
		me.signedPropertiesID = "";
		me.signedSignaturePropertiesID = "";
		me.qualifyingPropertiesID = "";
		me.productionPlace = "";
		me.sigPolicyID = "";
		me.sigPolicyDescription = "";
		me.sigPolicyHash = sbx200jo.h();
		me.sigPolicyHashAlgorithm = "";
		me.sigPolicyURI = "";
		me.sigPolicyExplicitText = "";
		me.sigPolicyNoticeNumbers = new int[0];
		me.claimedRoleText = "";
		me.claimedRolesXML = "";
		me.dataObjectFormats = new SBXMLAdES.TElXMLDataObjectFormatList();
		me.commitmentTypeIndications = new SBXMLAdES.TElXMLCommitmentTypeIndicationList();
		me.signedPropertiesReferenceID = sbx200jo.i();
		me.signedPropertiesReferenceHashAlgorithm = sbx200jo.i();
		// -1 is passed to the signer unchanged by l unless the user sets another index.
		me.signedPropertiesReferenceIndex = -1;
		me.signedPropertiesReferenceCanonicalizationMethod = 0;
		me.signedPropertiesReferenceInclusiveNamespacesPrefixList = sbx200jo.i();
		me.signingCertificatesHashAlgorithm = sbx200jo.i();
		me.validationDataRefsHashAlgorithm = sbx200jo.i();
		me.refsTimestampType = 0;
		// The details settings start at 63, 63 and 7; their string forms come from sbx200ky.
		me.validationDataRefsDetails = 63;
		me.validationDataValuesDetails = 63;
		me.timestampValidationDataDetails = 7;
		me.timestampCanonicalizationMethod = 1;
		me.includeKnownRevocationInfoToSignature = false;
		me.profile = "";
	}

	/// <summary>
	/// Passes the signer to sbx200jo.a only when it is owned and drops the reference in either
	/// case. Each object this class created then goes through the same call, with its field set
	/// from the result, before base.cj runs.
	/// </summary>
	public override void cj()
	{
		sbx200kw me = this;

		object tobj_0 = null;
		if (ownsSigner)
		{
			tobj_0 = signer;
			sbx200jo.a(ref tobj_0);
			signer = (SBXMLAdESIntf.TElXAdESSigner)tobj_0;
		}
		signer = null;
		tobj_0 = dataObjectFormats;
		sbx200jo.a(ref tobj_0);
		dataObjectFormats = (SBXMLAdES.TElXMLDataObjectFormatList)tobj_0;
		tobj_0 = commitmentTypeIndications;
		sbx200jo.a(ref tobj_0);
		commitmentTypeIndications = (SBXMLAdES.TElXMLCommitmentTypeIndicationList)tobj_0;
		tobj_0 = tmpXMLDocument;
		sbx200jo.a(ref tobj_0);
		tmpXMLDocument = (SBXMLCore.TElXMLDOMDocument)tobj_0;
		tobj_0 = httpTSPClient;
		sbx200jo.a(ref tobj_0);
		httpTSPClient = (SBHTTPTSPClient.TElHTTPTSPClient)tobj_0;
		tobj_0 = fileTSPClient;
		sbx200jo.a(ref tobj_0);
		fileTSPClient = (SBTSPClient.TElFileTSPClient)tobj_0;
		tobj_0 = httpClient;
		sbx200jo.a(ref tobj_0);
		httpClient = (SBHTTPSClient.TElHTTPSClient)tobj_0;
		tobj_0 = signingCertificates;
		sbx200jo.a(ref tobj_0);
		signingCertificates = (SBCustomCertStorage.TElMemoryCertStorage)tobj_0;
		base.cj();
	}

	// Checks if a property is valid.
	public override bool ck(string name)
	{
		// True when base.ck knows the name, when it is one of the names listed here, or when
		// sbx200ky.d or sbx200ky.c accepts it; those two are the same checks cl and cm use to
		// route names to DataObjectFormats and CommitmentTypeIndications.
		bool result = (base.ck(name) || SBStrUtils.__Global.StringEquals(name, "XAdESPrefix", true) || SBStrUtils.__Global.StringEquals(name, "XAdESv141Prefix", true) ||
			SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceID", true) || SBStrUtils.__Global.StringEquals(name, "SignedPropertiesID", true) ||
			SBStrUtils.__Global.StringEquals(name, "SignedSignaturePropertiesID", true) || SBStrUtils.__Global.StringEquals(name, "QualifyingPropertiesID", true) ||
			SBStrUtils.__Global.StringEquals(name, "ProductionPlace", true) || SBStrUtils.__Global.StringEquals(name, "SigPolicyID", true) ||
			SBStrUtils.__Global.StringEquals(name, "SigPolicyDescription", true) || SBStrUtils.__Global.StringEquals(name, "SigPolicyHash", true) ||
			SBStrUtils.__Global.StringEquals(name, "SigPolicyHashAlgorithm", true) || SBStrUtils.__Global.StringEquals(name, "SigPolicyURI", true) ||
			SBStrUtils.__Global.StringEquals(name, "SigPolicyExplicitText", true) || SBStrUtils.__Global.StringEquals(name, "SigPolicyNoticeNumbers", true) ||
			SBStrUtils.__Global.StringEquals(name, "SigPolicyNoticeOrganization", true) || SBStrUtils.__Global.StringEquals(name, "ClaimedRoleText", true) ||
			SBStrUtils.__Global.StringEquals(name, "ClaimedRolesXML", true) || sbx200ky.d(name) || sbx200ky.c(name) ||
			SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceHashAlgorithm", true) || SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceIndex", true) ||
			SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceCanonicalizationMethod", true) || SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceInclusiveNamespacesPrefixList", true)
			|| SBStrUtils.__Global.StringEquals(name, "SigningCertificatesHashAlgorithm", true) || SBStrUtils.__Global.StringEquals(name, "RefsTimestampType", true) ||
			SBStrUtils.__Global.StringEquals(name, "ValidationDataRefsHashAlgorithm", true) || SBStrUtils.__Global.StringEquals(name, "ValidationDataRefsDetails", true) ||
			SBStrUtils.__Global.StringEquals(name, "ValidationDataValuesDetails", true) || SBStrUtils.__Global.StringEquals(name, "TimestampValidationDataDetails", true) ||
			SBStrUtils.__Global.StringEquals(name, "TimestampCanonicalizationMethod", true) || SBStrUtils.__Global.StringEquals(name, "IgnoreTimestampFailure", true) ||
			SBStrUtils.__Global.StringEquals(name, "TspHashAlgorithm", true) || SBStrUtils.__Global.StringEquals(name, "TspReqPolicy", true) ||
			SBStrUtils.__Global.StringEquals(name, "TimestampResponse", true) || SBStrUtils.__Global.StringEquals(name, "IncludeKnownRevocationInfoToSignature", true));

		return result;
	}

	// Gets the value of a setting.
	public override string cl(string name)
	{
		sbx200kw me = this;

		string result;
		// Each branch converts the property through sbx200t.lj.akm.a, and names not matched here
		// go to base.cl. The sbx200ky.d and sbx200ky.c checks sit between the fixed names, so a
		// name that matched an earlier StringEquals never reaches them.
		if (SBStrUtils.__Global.StringEquals(name, "XAdESPrefix", true))
		{
			result = sbx200t.lj.akm.a(me.XAdESPrefix);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "XAdESv141Prefix", true))
		{
			result = sbx200t.lj.akm.a(me.XAdESV141Prefix);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceID", true))
		{
			result = sbx200t.lj.akm.a(me.SignedPropertiesReferenceID);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesID", true))
		{
			result = sbx200t.lj.akm.a(me.SignedPropertiesID);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SignedSignaturePropertiesID", true))
		{
			result = sbx200t.lj.akm.a(me.SignedSignaturePropertiesID);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "QualifyingPropertiesID", true))
		{
			result = sbx200t.lj.akm.a(me.QualifyingPropertiesID);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "ProductionPlace", true))
		{
			result = sbx200t.lj.akm.a(me.ProductionPlace);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyID", true))
		{
			result = sbx200t.lj.akm.a(me.SigPolicyID);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyDescription", true))
		{
			result = sbx200t.lj.akm.a(me.SigPolicyDescription);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyHash", true))
		{
			result = sbx200t.lj.akm.a(me.SigPolicyHash);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyHashAlgorithm", true))
		{
			result = sbx200t.lj.akm.a(me.SigPolicyHashAlgorithm);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyURI", true))
		{
			result = sbx200t.lj.akm.a(me.SigPolicyURI);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyExplicitText", true))
		{
			result = sbx200t.lj.akm.a(me.SigPolicyExplicitText);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyNoticeNumbers", true))
		{
			result = sbx200t.lj.akm.a(me.SigPolicyNoticeNumbersIntArr);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyNoticeOrganization", true))
		{
			result = sbx200t.lj.akm.a(me.SigPolicyNoticeOrganization);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "ClaimedRoleText", true))
		{
			result = sbx200t.lj.akm.a(me.ClaimedRoleText);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "ClaimedRolesXML", true))
		{
			result = sbx200t.lj.akm.a(me.ClaimedRolesXML);
		}
		else if (sbx200ky.d(name))
		{
			result = sbx200t.lj.akm.a(sbx200ky.a(me.DataObjectFormats, name));
		}
		else if (sbx200ky.c(name))
		{
			result = sbx200t.lj.akm.a(sbx200ky.a(me.CommitmentTypeIndications, name));
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceHashAlgorithm", true))
		{
			result = sbx200t.lj.akm.a(me.SignedPropertiesReferenceHashAlgorithm);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceIndex", true))
		{
			result = sbx200t.lj.akm.a(me.SignedPropertiesReferenceIndex);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceCanonicalizationMethod", true))
		{
			result = sbx200t.lj.akm.a(me.SignedPropertiesReferenceCanonicalizationMethod);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceInclusiveNamespacesPrefixList", true))
		{
			result = sbx200t.lj.akm.a(me.SignedPropertiesReferenceInclusiveNamespacesPrefixList);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SigningCertificatesHashAlgorithm", true))
		{
			result = sbx200t.lj.akm.a(me.SigningCertificatesHashAlgorithm);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "RefsTimestampType", true))
		{
			result = sbx200t.lj.akm.a(me.RefsTimestampType);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "ValidationDataRefsHashAlgorithm", true))
		{
			result = sbx200t.lj.akm.a(me.ValidationDataRefsHashAlgorithm);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "ValidationDataRefsDetails", true))
		{
			result = sbx200t.lj.akm.a(me.ValidationDataRefsDetails);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "ValidationDataValuesDetails", true))
		{
			result = sbx200t.lj.akm.a(me.ValidationDataValuesDetails);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "TimestampValidationDataDetails", true))
		{
			result = sbx200t.lj.akm.a(me.TimestampValidationDataDetails);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "TimestampCanonicalizationMethod", true))
		{
			result = sbx200t.lj.akm.a(me.TimestampCanonicalizationMethod);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "IgnoreTimestampFailure", true))
		{
			result = sbx200t.lj.akm.a(me.IgnoreTimestampFailure);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "TspHashAlgorithm", true))
		{
			result = sbx200t.lj.akm.a(me.TspHashAlgorithm);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "TspReqPolicy", true))
		{
			result = sbx200t.lj.akm.a(me.TspReqPolicy);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "TimestampResponse", true))
		{
			// Reads the field directly, so it returns whatever the last timestamp exchange or cm
			// left there.
			result = sbx200t.lj.akm.a(timestampResponse);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "IncludeKnownRevocationInfoToSignature", true))
		{
			result = sbx200t.lj.akm.a(me.IncludeKnownRevocationInfoToSignature);
		}
		else
		{
			result = base.cl(name);
		}

		return result;
	}

	// Sets the value of a setting.
	public override void cm(string name, string value)
	{
		sbx200kw me = this;

		// Strings pass through sbx200t.lj.akm.b. Numeric, boolean, byte and array settings use
		// sbx200t.lj.akm.a with the current value as the second argument, and anything unmatched
		// goes to base.cm. Hash algorithm names go through their property setters, so an
		// unsupported name is reported by sbx200jo.b rather than stored.
		if (SBStrUtils.__Global.StringEquals(name, "XAdESPrefix", true))
		{
			me.XAdESPrefix = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "XAdESv141Prefix", true))
		{
			me.XAdESV141Prefix = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceID", true))
		{
			me.SignedPropertiesReferenceID = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesID", true))
		{
			me.SignedPropertiesID = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SignedSignaturePropertiesID", true))
		{
			me.SignedSignaturePropertiesID = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "QualifyingPropertiesID", true))
		{
			me.QualifyingPropertiesID = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "ProductionPlace", true))
		{
			me.ProductionPlace = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyID", true))
		{
			me.SigPolicyID = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyDescription", true))
		{
			me.SigPolicyDescription = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyHash", true))
		{
			me.SigPolicyHash = sbx200t.lj.akm.a(value, me.SigPolicyHash);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyHashAlgorithm", true))
		{
			me.SigPolicyHashAlgorithm = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyURI", true))
		{
			me.SigPolicyURI = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyExplicitText", true))
		{
			me.SigPolicyExplicitText = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyNoticeNumbers", true))
		{
			// Sets the array directly, bypassing the comma parser in SetSigPolicyNoticeNumbers.
			me.SigPolicyNoticeNumbersIntArr = sbx200t.lj.akm.a(value, new int[0]);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyNoticeOrganization", true))
		{
			me.SigPolicyNoticeOrganization = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "ClaimedRoleText", true))
		{
			me.ClaimedRoleText = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "ClaimedRolesXML", true))
		{
			me.ClaimedRolesXML = sbx200t.lj.akm.b(value);
		}
		else if (sbx200ky.d(name))
		{
			sbx200ky.a(me.DataObjectFormats, name, sbx200t.lj.akm.b(value));
		}
		else if (sbx200ky.c(name))
		{
			// Commitment entries need TmpXMLDocument, which is created on first use.
			sbx200ky.a(me.CommitmentTypeIndications, me.TmpXMLDocument, name, sbx200t.lj.akm.b(value));
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceHashAlgorithm", true))
		{
			me.SignedPropertiesReferenceHashAlgorithm = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceIndex", true))
		{
			me.SignedPropertiesReferenceIndex = sbx200t.lj.akm.a(value, me.SignedPropertiesReferenceIndex);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceCanonicalizationMethod", true))
		{
			me.SignedPropertiesReferenceCanonicalizationMethod = sbx200t.lj.akm.a(value, me.SignedPropertiesReferenceCanonicalizationMethod);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceInclusiveNamespacesPrefixList", true))
		{
			me.SignedPropertiesReferenceInclusiveNamespacesPrefixList = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SigningCertificatesHashAlgorithm", true))
		{
			me.SigningCertificatesHashAlgorithm = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "RefsTimestampType", true))
		{
			me.RefsTimestampType = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "ValidationDataRefsHashAlgorithm", true))
		{
			me.ValidationDataRefsHashAlgorithm = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "ValidationDataRefsDetails", true))
		{
			me.ValidationDataRefsDetails = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "ValidationDataValuesDetails", true))
		{
			me.ValidationDataValuesDetails = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "TimestampValidationDataDetails", true))
		{
			me.TimestampValidationDataDetails = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "TimestampCanonicalizationMethod", true))
		{
			me.TimestampCanonicalizationMethod = sbx200t.lj.akm.a(value, me.TimestampCanonicalizationMethod);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "IgnoreTimestampFailure", true))
		{
			me.IgnoreTimestampFailure = sbx200t.lj.akm.a(value, me.IgnoreTimestampFailure);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "TspHashAlgorithm", true))
		{
			me.TspHashAlgorithm = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "TspReqPolicy", true))
		{
			me.TspReqPolicy = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "TimestampResponse", true))
		{
			// This is how an OnTimestampNeeded subscriber hands back the reply that
			// HandleTimestampNeeded reads.
			timestampResponse = sbx200t.lj.akm.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "IncludeKnownRevocationInfoToSignature", true))
		{
			me.IncludeKnownRevocationInfoToSignature = sbx200t.lj.akm.a(value, me.IncludeKnownRevocationInfoToSignature);
		}
		else
		{
			base.cm(name, value);
		}
	}	

	/// <summary>
	/// Copies the trust lists, revocation and chain options, and the proxy, socket and TLS settings
	/// into the validator, followed by the XAdES-specific settings that only sbx200kz carries. A
	/// validator that is not an sbx200kz first leads to a call to sbx200jo.c().
	/// </summary>
	public void a(sbx200kx validator)
	{
		sbx200kw me = this;

		if ((validator is sbx200kz) == false)
		{
			sbx200jo.c();
		}

		validator.TrustedCertificates = me.TrustedCertificates;
		validator.BlockedCertificates = me.BlockedCertificates;
		validator.KnownCertificates = me.KnownCertificates;
		validator.KnownCRLs = me.KnownCRLs;
		validator.KnownOCSPs = me.KnownOCSPs;

		validator.GracePeriod = me.GracePeriod;
		validator.RevocationCheck = me.RevocationCheck;
		validator.OfflineMode = me.OfflineMode;
		validator.ForceCompleteChainValidation = me.ForceCompleteChainValidation;
		validator.TolerateMinorChainIssues = me.TolerateMinorChainIssues;
		validator.IgnoreChainValidationErrors = me.IgnoreChainValidationErrors;
		validator.UseSystemCertificates = me.UseSystemCertificates;
		validator.IgnoreSystemTrust = me.IgnoreSystemTrust;
		validator.UseMsCtl = me.UseMsCtl;
		validator.Proxy.j(me.Proxy);
		validator.SocketSettings.j(me.SocketSettings);
		validator.TLSSettings.j(me.TLSSettings);
		sbx200kz ce = validator as sbx200kz;
		ce.TLSClientChain = me.TLSClientChain;
		ce.TLSCertificateValidByDefault = me.TLSCertificateValidByDefault;
		ce.UseValidatorSettingsForTLSValidation = me.UseValidatorSettingsForTLSValidation;

		// The version is copied only when it is 4; otherwise the validator keeps its own value.
		if (me.XAdESVersion == 4)
		{
			ce.XAdESVersion = me.XAdESVersion;
		}
		ce.TspHashAlgorithm = me.TspHashAlgorithm;
		ce.TspReqPolicy = me.TspReqPolicy;
		ce.ValidationDataRefsDetails = me.ValidationDataRefsDetails;
		ce.ValidationDataValuesDetails = me.ValidationDataValuesDetails;
		ce.TimestampValidationDataDetails = me.TimestampValidationDataDetails;
		ce.TimestampCanonicalizationMethod = me.TimestampCanonicalizationMethod;
		ce.IncludeKnownRevocationInfoToSignature = me.IncludeKnownRevocationInfoToSignature;
	}

	/// <summary>
	/// Reverse direction of a(sbx200kx): after validation, copies the connection info, the log and
	/// the chain results from the validator back into this object.
	/// </summary>
	public void b(sbx200kx validator)
	{
		sbx200kw me = this;

		if ((validator is sbx200kz) == false)
		{
			sbx200jo.c();
		}

		sbx200kz de = validator as sbx200kz;
		me.ConnectionInfo.j(de.ConnectionInfo);
		me.ValidationLog = de.ValidationLog;
		me.ChainValidationResult = de.ChainValidationResult;
		me.ChainValidationDetails = de.ChainValidationDetails;
	}

	/// <summary>
	/// Besides running base.cn, empties the signing certificate list so that a later l does not
	/// carry old certificates.
	/// </summary>
	public override void cn()
	{
		base.cn();
		signingCertificates.Clear();
	}

	/// <summary>
	/// Rebuilds the list from scratch: the signing certificate first, when it has a native
	/// certificate, then the chain through sbx200kk.a.
	/// </summary>
	public void a(sbx200w certificate, sbx200u chain)
	{
		signingCertificates.Clear();
		if (certificate != null && certificate.NativeCertificate != null)
		{
			signingCertificates.Add(certificate.NativeCertificate, false);
		}
		sbx200kk.a(chain, signingCertificates, false, false);
	}

	/// <summary>
	/// Replaces the current signer with a new one, passing a previous owned signer to sbx200jo.a
	/// first. The owned argument decides whether this new signer will be passed to sbx200jo.a later
	/// on; l is what configures it.
	/// </summary>
	public SBXMLAdESIntf.TElXAdESSigner a(bool owned = true)
	{
		sbx200kw me = this;

		object tobj_0 = null;
		if (ownsSigner)
		{
			tobj_0 = signer;
			sbx200jo.a(ref tobj_0);
			signer = (SBXMLAdESIntf.TElXAdESSigner)tobj_0;
		}
		ownsSigner = owned;

		signer = new SBXMLAdESIntf.TElXAdESSigner(null);
		SBXMLAdESIntf.TElXAdESSigner result = me.signer;
		return result;
	}

	/// <summary>
	/// Handles an owned signer as a(bool) does, clears the reference and the ownership flag, then
	/// calls ce.
	/// </summary>
	public void t()
	{
		sbx200kw me = this;

		object tobj_0 = null;
		if (ownsSigner)
		{
			tobj_0 = signer;
			sbx200jo.a(ref tobj_0);
			signer = (SBXMLAdESIntf.TElXAdESSigner)tobj_0;
		}
		signer = null;
		ownsSigner = false;
		me.ce();
	}

	/// <summary>
	/// Copies every setting onto the signer, and the order matters. The version must be set before
	/// AdjustVersionForProfile, which reads it. All explicit settings come before ApplyProfile,
	/// which only fills gaps, and Generate comes before the prefixes, IDs, formats and indications
	/// set on QualifyingProperties. The signer must already be set, and hashAlgorithm must convert
	/// through sbx200kj.e and HashAlgorithmToDigestMethod.
	/// </summary>
	public void l(string hashAlgorithm)
	{
		sbx200kw me = this;

		me.ce();

		int included;
		SBXMLAdES.TElXMLSigPolicyQualifier ppolicyQualifier;
		SBXMLAdES.TElXMLDataObjectFormat pformat;
		SBXMLAdES.TElXMLCommitmentTypeIndication pindication;
		// digestMethod is the fallback for the signed-properties reference, the signing
		// certificates and the validation data refs whenever sbx200jo.y reports true for their own
		// algorithm names.
		short digestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(sbx200kj.e(hashAlgorithm));
		signer.XAdESVersion = me.xadesVersion;
		me.AdjustVersionForProfile();
		// The form comes from xadesForm, not from the profile; ApplyProfile may remap it later.
		signer.XAdESForm = me.xadesForm;
		signer.OfflineMode = me.ekq;
		signer.GracePeriod = me.eko;
		signer.SignedPropertiesReferenceIndex = me.signedPropertiesReferenceIndex;
		if (sbx200jo.y(me.signedPropertiesReferenceHashAlgorithm) == true)
		{
			signer.SignedPropertiesReferenceDigestMethod = digestMethod;
		}
		else
		{
			signer.SignedPropertiesReferenceDigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(sbx200kj.e(me.signedPropertiesReferenceHashAlgorithm));
		}
		if (sbx200jo.y(me.signingCertificatesHashAlgorithm) == true)
		{
			signer.SigningCertificatesDigestMethod = digestMethod;
		}
		else
		{
			signer.SigningCertificatesDigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(sbx200kj.e(me.signingCertificatesHashAlgorithm));
		}
		signer.SigningCertificates = me.signingCertificates;
		signer.ForceCompleteChainValidation = me.ekr;
		signer.ReferenceTimestampType = me.refsTimestampType;
		signer.ValidationDataRefsDetails = me.validationDataRefsDetails;
		if (sbx200jo.y(me.validationDataRefsHashAlgorithm) == true)
		{
			signer.ValidationDataRefsDigestMethod = digestMethod;
		}
		else
		{
			signer.ValidationDataRefsDigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(sbx200kj.e(me.validationDataRefsHashAlgorithm));
		}
		signer.ValidationDataValuesDetails = me.validationDataValuesDetails;
		signer.TimestampValidationDataDetails = me.timestampValidationDataDetails;
		signer.TimestampCanonicalizationMethod = sbx200ky.f(me.timestampCanonicalizationMethod);

		// Each call to l adds one more subscription of these handlers to the signer it works on.
		signer.OnBeforeCertificateValidate += me.HandleBeforeCertificateValidate;
		signer.OnAfterCertificateValidate += me.HandleAfterCertificateValidate;
		signer.OnStoreCertificate += me.HandleStoreCertificate;
		signer.OnStoreCRL += me.HandleStoreCRL;
		signer.OnStoreOCSPResponse += me.HandleStoreOCSPResponse;

		// A client is attached here only when a server is configured and XAdESFormGreaterOrEqual
		// reports a form of at least 4. Otherwise TSPClient is cleared, and ApplyProfile may still
		// add a client for timestamped profiles.
		if (sbx200jo.y(me.timestampServer) == false && SBXMLAdES.__Global.XAdESFormGreaterOrEqual(me.xadesForm, 4) == true)
		{
			me.x();
			signer.TSPClient = me.GetTSPClient();
		}
		else
		{
			signer.TSPClient = null;
		}

		// Included starts from 0 and collects bits: 8 on extended forms or 2 otherwise for the
		// production place, and 4 or 1 for claimed roles. Example: a production place plus a role
		// on a non-extended form gives 2 | 1 = 3.
		signer.Included = 0;
		if (SBStrUtils.__Global.StringIsEmpty(me.productionPlace) == false)
		{
			included = signer.Included;
			if (SBXMLAdES.__Global.IsExtendedXAdESForm(me.xadesForm) == true)
			{
				included |= 8;
				signer.ProductionPlaceV2.LoadFromDNString(me.productionPlace);
			}
			else
			{
				included |= 2;
				signer.ProductionPlace.LoadFromDNString(me.productionPlace);
			}
			signer.Included = included;
		}
		signer.PolicyId.SigPolicyId.Identifier = me.sigPolicyID;
		signer.PolicyId.SigPolicyId.Description = me.sigPolicyDescription;
		byte[] hashBuf = me.sigPolicyHash;
		int len0 = 0;
		if (hashBuf != null)
		{
			len0 = hashBuf.Length;
		}
		// The policy hash is copied only when both its algorithm and its bytes are present; either
		// one alone is ignored.
		if (SBStrUtils.__Global.StringIsEmpty(me.sigPolicyHashAlgorithm) == false && len0 > 0)
		{
			signer.PolicyId.SigPolicyHash.DigestValue = SBUtils.__Global.CloneArray(me.sigPolicyHash);
			signer.PolicyId.SigPolicyHash.DigestMethod =
				SBXMLSec.__Global.DigestMethodToURI(SBXMLSec.__Global.HashAlgorithmToDigestMethod(sbx200kj.e(me.sigPolicyHashAlgorithm)));
		}

		// Qualifier type 1 carries the policy URI and type 2 the user notice, and each is added as
		// a separate qualifier.
		if (SBStrUtils.__Global.StringIsEmpty(me.sigPolicyURI) == false)
		{
			ppolicyQualifier = new SBXMLAdES.TElXMLSigPolicyQualifier(signer.XAdESVersion);
			signer.PolicyId.SigPolicyQualifiers.Add(ppolicyQualifier);
			ppolicyQualifier.QualifierType = 1;
			ppolicyQualifier.SigPolicyURI.URI = me.sigPolicyURI;
		}

		int[] ia0 = me.sigPolicyNoticeNumbers;
		int len1 = 0;
		if (ia0 != null)
		{
			len1 = ia0.Length;
		}
		// A user notice is added when any of explicit text, organization or notice numbers is
		// present; the other parts are copied even when empty.
		if ((SBStrUtils.__Global.StringIsEmpty(me.sigPolicyExplicitText) == false || SBStrUtils.__Global.StringIsEmpty(me.sigPolicyNoticeOrganization) == false) || len1 > 0)
		{
			ppolicyQualifier = new SBXMLAdES.TElXMLSigPolicyQualifier(signer.XAdESVersion);
			signer.PolicyId.SigPolicyQualifiers.Add(ppolicyQualifier);
			ppolicyQualifier.QualifierType = 2;
			ppolicyQualifier.SigPolicyUserNotice.ExplicitText = me.sigPolicyExplicitText;
			ppolicyQualifier.SigPolicyUserNotice.NoticeRef.Organization = me.sigPolicyNoticeOrganization;
			ppolicyQualifier.SigPolicyUserNotice.NoticeRef.NoticeNumbers = me.sigPolicyNoticeNumbers;
		}

		if (SBStrUtils.__Global.StringIsEmpty(me.claimedRoleText) == false || SBStrUtils.__Global.StringIsEmpty(me.claimedRolesXML) == false)
		{
			included = signer.Included;
			if (SBXMLAdES.__Global.IsExtendedXAdESForm(me.xadesForm) == true)
			{
				included |= 4;
				me.FillClaimedRoles(signer.SignerRoleV2.ClaimedRoles);
			}
			else
			{
				included |= 1;
				me.FillClaimedRoles(signer.SignerRole.ClaimedRoles);
			}
			signer.Included = included;
		}
		signer.IgnoreTimestampFailure = me.ignoreTimestampFailure;
		signer.IgnoreChainValidationErrors = me.ekt;
		// When sbx200jo.e reports true for claimedSigningTime, the current UTC time is used
		// instead.
		if (sbx200jo.e(me.claimedSigningTime))
		{
			signer.SigningTime = SBUtils.__Global.DateTimeUtcNow();
		}
		else
		{
			signer.SigningTime = claimedSigningTime;
		}
		me.ApplyProfile();
		signer.Generate();

		// The prefixes go through sbx200ky.a. The three IDs are set only when sbx200jo.y reports
		// false for them, and otherwise the values present after Generate are left as they are.
		signer.QualifyingProperties.XAdESPrefix = sbx200ky.a(xadesPrefix);
		signer.QualifyingProperties.XAdESv141Prefix = sbx200ky.a(xadesV141Prefix);
		if (!sbx200jo.y(me.qualifyingPropertiesID))
		{
			signer.QualifyingProperties.ID = me.qualifyingPropertiesID;
		}
		if (!sbx200jo.y(me.signedPropertiesID))
		{
			signer.QualifyingProperties.SignedProperties.ID = me.signedPropertiesID;
		}
		if (!sbx200jo.y(me.signedSignaturePropertiesID))
		{
			signer.QualifyingProperties.SignedProperties.SignedSignatureProperties.ID = me.signedSignaturePropertiesID;
		}
		// Non-empty formats and indications are cloned for the signer's version, which
		// AdjustVersionForProfile may have raised, and the clones are what get added to the
		// signer.
		for (int i_0 = 0, stop_2 = me.dataObjectFormats.Count - 1; i_0 <= stop_2; i_0++)
		{
			pformat = me.dataObjectFormats[i_0];
			if (!pformat.IsEmpty())
			{
				signer.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats.Add(pformat.Clone(signer.XAdESVersion) as SBXMLAdES.TElXMLDataObjectFormat);
			}
		}
		for (int i_0 = 0, stop_2 = me.commitmentTypeIndications.Count - 1; i_0 <= stop_2; i_0++)
		{
			pindication = me.commitmentTypeIndications[i_0];
			if (!pindication.IsEmpty())
			{
				signer.QualifyingProperties.SignedProperties.SignedDataObjectProperties.CommitmentTypeIndications.Add(pindication.Clone(signer.XAdESVersion) as SBXMLAdES.TElXMLCommitmentTypeIndication);
			}
		}

		me.ConnectionInfo.ah();
	}

	/// <summary>
	/// Works with a caller's signer. A previous owned signer goes to sbx200jo.a, and ownership is
	/// cleared so that cj and later replacements only drop the reference; l then configures the new
	/// signer.
	/// </summary>
	public void a(SBXMLAdESIntf.TElXAdESSigner externalSigner, string hashAlgorithm)
	{
		sbx200kw me = this;

		object tobj_0 = null;
		if (ownsSigner)
		{
			tobj_0 = signer;
			sbx200jo.a(ref tobj_0);
			signer = (SBXMLAdESIntf.TElXAdESSigner)tobj_0;
		}
		ownsSigner = false;

		signer = externalSigner;
		me.l(hashAlgorithm);
	}

	/// <summary>
	/// Adjusts the signed-properties reference: it sets the ID when signedPropertiesReferenceID is
	/// set and adds a canonicalization transform when the method is non-zero. The prefix list is
	/// attached only when one is set and the transform's method, after conversion by sbx200ky.f, is
	/// 3 or 4. A null signer returns at once.
	/// </summary>
	public void a(SBXMLSig.TElXMLSigner xmlSigner)
	{
		if (xmlSigner == null)
		{
			return;
		}

		if (sbx200jo.y(signedPropertiesReferenceID) == false)
		{
			xmlSigner.Signature.SignedInfo.SigPropRef.ID = signedPropertiesReferenceID;
		}
		if (signedPropertiesReferenceCanonicalizationMethod != 0)
		{
			SBXMLTransform.TElXMLC14NTransform transform = new SBXMLTransform.TElXMLC14NTransform(sbx200ky.f(signedPropertiesReferenceCanonicalizationMethod));
			xmlSigner.Signature.SignedInfo.SigPropRef.TransformChain.Add(transform);

			if (!(sbx200jo.y(signedPropertiesReferenceInclusiveNamespacesPrefixList)) &&
				 (transform.CanonicalizationMethod == 3 ||
				    transform.CanonicalizationMethod == 4))
			{
				transform.InclusiveNamespacesPrefixList = signedPropertiesReferenceInclusiveNamespacesPrefixList;
			}
		}
	}

	/// <summary>
	/// For ES.Factura with X509 key data, an IncludeDataParams value of exactly 13 becomes 8; any
	/// other value is kept, and other profiles are not touched. xmlSigner is read without a null
	/// check whenever a profile is set.
	/// </summary>
	public void b(SBXMLSig.TElXMLSigner xmlSigner)
	{

		if (sbx200jo.y(profile))
		{
			return;
		}

		if (SBStrUtils.__Global.StringEquals(profile, "ES.Factura", true) && xmlSigner.KeyData is SBXMLSec.TElXMLKeyInfoX509Data)
		{
			SBXMLSec.TElXMLKeyInfoX509Data x509info = xmlSigner.KeyData as SBXMLSec.TElXMLKeyInfoX509Data;
			if (x509info.IncludeDataParams == 13)
			{
				x509info.IncludeDataParams = 8;
			}
		}
	}

	/// <summary>
	/// Applies profile-driven changes to the references: first the automatic data object formats,
	/// then, for ES.Factura, a reference to KeyInfo.
	/// </summary>
	public void c(SBXMLSig.TElXMLSigner xmlSigner)
	{
		if (sbx200jo.y(profile))
		{
			return;
		}

		SBXMLSec.TElXMLReference preference;
		SBXMLAdES.TElXMLDataObjectFormat pformat;
		string refURI;
		int i_0;
		bool refFound;
		// Runs only when a signer exists and the user configured no data object formats. One
		// format is added per reference, pointing at "#" plus the reference ID, and a reference
		// without an ID first gets a random "Reference-" ID. Example: three references give three
		// text/xml formats, and under ES.Factura only the first one gets a description.
		if (signer != null && dataObjectFormats.Count == 0 &&
			(SBStrUtils.__Global.StringEquals(profile, "ES.Factura", true) || SBStrUtils.__Global.StringStartsWith(profile, "BR.AD_R", true) ||
				SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-B", true) || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-T", true) ||
				SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LT", true) || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LTA", true) ||
				SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-B", true) || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-T", true) ||
				SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LT", true) || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LTA", true)))
		{
			for (i_0 = 0; i_0 <= xmlSigner.References.Count - 1; i_0++)
			{
				preference = xmlSigner.References[i_0];
				if (SBStrUtils.__Global.StringIsEmpty(preference.ID))
				{
					preference.ID = "Reference-" + sbx200jo.a(SBRandom.__Global.SBRndGenerate(0x7FFFFFFF));
				}
				pformat = new SBXMLAdES.TElXMLDataObjectFormat(signer.XAdESVersion);
				signer.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats.Add(pformat);
				pformat.ObjectReference = "#" + preference.ID;
				pformat.MimeType = "text/xml";
				if ((SBStrUtils.__Global.StringEquals(profile, "ES.Factura", true) && i_0 == 0))
				{
					pformat.Description = "Factura electr\u00f3nica";
				}
			}
		}

		// ES.Factura requires a reference whose URI is "#" plus the KeyInfo ID, and a missing
		// KeyInfo ID is generated first. Example: KeyInfo ID KI1 with no reference to "#KI1"
		// leaves refFound false, so a new reference to "#KI1" is appended.
		if (SBStrUtils.__Global.StringEquals(profile, "ES.Factura", true))
		{
			refFound = false;
			if (!SBStrUtils.__Global.StringIsEmpty(xmlSigner.Signature.KeyInfo.ID))
			{
				refURI = "#" + xmlSigner.Signature.KeyInfo.ID;
				for (i_0 = 0; i_0 <= xmlSigner.References.Count - 1; i_0++)
				{
					preference = xmlSigner.References[i_0];
					if (preference.URI == refURI)
					{
						refFound = true;
						break;
					}
				}
			}
			if (refFound == false)
			{
				if (SBStrUtils.__Global.StringIsEmpty(xmlSigner.Signature.KeyInfo.ID))
				{
					xmlSigner.Signature.KeyInfo.ID = "KeyInfo-" + sbx200jo.a(SBRandom.__Global.SBRndGenerate(0x7FFFFFFF));
				}
				refURI = "#" + xmlSigner.Signature.KeyInfo.ID;
				preference = new SBXMLSec.TElXMLReference();
				xmlSigner.References.Add(preference);
				// The new reference copies References[0].DigestMethod, so at least one reference
				// must exist before c runs.
				preference.DigestMethod = xmlSigner.References[0].DigestMethod;
				preference.URI = refURI;
			}
		}
	}

	public void d(SBXMLSig.TElXMLSigner xmlSigner)
	{
	}

	public SBXMLCore.TElXMLDOMDocument TmpXMLDocument
	{
		get
		{
			sbx200kw me = this;

			return me.GetTmpXMLDocument();
		}
	}

	/// <summary>
	/// Null until a(bool) or a(TElXAdESSigner, string) runs, and null again after t or cj.
	/// </summary>
	public SBXMLAdESIntf.TElXAdESSigner XAdESSigner
	{
		get
		{
			return signer;
		}
	}

	public SBCustomCertStorage.TElMemoryCertStorage NativeSigningCertificates
	{
		get
		{
			return signingCertificates;
		}
	}

	/// <summary>
	/// Prepares both timestamp clients from the current settings; l and ApplyProfile call it before
	/// choosing a client. An empty tspHashAlgorithm restores the 0x7104 default, while an empty
	/// tspReqPolicy leaves whatever ReqPolicy was set before.
	/// </summary>
	public void x()
	{
		sbx200kw me = this;

		int len0 = 0;
		if (tspHashAlgorithm != null)
		{
			len0 = tspHashAlgorithm.Length;
		}
		if (len0 > 0)
		{
			me.httpTSPClient.HashAlgorithm = sbx200kj.e(me.tspHashAlgorithm);
		}
		else
		{
			me.httpTSPClient.HashAlgorithm = 0x7104;
		}
		int len1 = 0;
		if (tspReqPolicy != null)
		{
			len1 = tspReqPolicy.Length;
		}
		if (len1 > 0)
		{
			me.httpTSPClient.ReqPolicy = SBStrUtils.__Global.StrToOID(me.tspReqPolicy);
		}
		me.httpTSPClient.URL = me.timestampServer;
		me.b(me.httpClient);

		if (SBStrUtils.__Global.StringStartsWith(timestampServer, "virtual://", true))
		{
			sbx200kj.a(me.fileTSPClient, me.timestampServer, sbx200kj.d(me.httpTSPClient.HashAlgorithm));
		}
	}

	/// <summary>
	/// Evaluated on every read, so a timestampServer with an unsupported scheme reaches sbx200jo.b
	/// here as well.
	/// </summary>
	public SBTSPClient.TElCustomTSPClient TSPClient
	{
		get
		{
			sbx200kw me = this;
			return me.GetTSPClient();
		}
	}

	public int XAdESVersion
	{
		get
		{
			sbx200kw me = this;
			return me.GetXAdESVersion();
		}
		set
		{
			sbx200kw me = this;
			me.SetXAdESVersion(value);
		}
	}

	public int XAdESForm
	{
		get
		{
			sbx200kw me = this;
			return me.GetXAdESForm();
		}
		set
		{
			sbx200kw me = this;
			me.SetXAdESForm(value);
		}
	}

	public string ClaimedSigningTime
	{
		get
		{
			sbx200kw me = this;
			return me.GetClaimedSigningTime();
		}
		set
		{
			sbx200kw me = this;

			me.SetClaimedSigningTime(value);
		}
	}

	/// <summary>
	/// Plain storage; x and GetTSPClient read it only when a client is needed, so a change takes
	/// effect at the next l or ApplyProfile.
	/// </summary>
	public string TimestampServer
	{
		get
		{
			return timestampServer;
		}
		set
		{
			timestampServer = value;
		}
	}

	public string Profile
	{
		get
		{
			return profile;
		}
		set
		{
			profile = value;
		}
	}

	public bool IgnoreTimestampFailure
	{
		get
		{
			return ignoreTimestampFailure;
		}
		set
		{
			ignoreTimestampFailure = value;
		}
	}

	public string TspHashAlgorithm
	{
		get
		{
			return tspHashAlgorithm;
		}
		set
		{
			sbx200kw me = this;
			me.SetTspHashAlgorithm(value);
		}
	}

	public string TspReqPolicy
	{
		get
		{
			return tspReqPolicy;
		}
		set
		{
			sbx200kw me = this;
			me.SetTspReqPolicy(value);
		}
	}

	public string XAdESPrefix
	{
		get
		{
			return xadesPrefix;
		}
		set
		{
			xadesPrefix = value;
		}
	}

	public string XAdESV141Prefix
	{
		get
		{
			return xadesV141Prefix;
		}
		set
		{
			xadesV141Prefix = value;
		}
	}

	public string SignedPropertiesID
	{
		get
		{
			return signedPropertiesID;
		}
		set
		{
			signedPropertiesID = value;
		}
	}

	public string SignedSignaturePropertiesID
	{
		get
		{
			return signedSignaturePropertiesID;
		}
		set
		{
			signedSignaturePropertiesID = value;
		}
	}

	public string QualifyingPropertiesID
	{
		get
		{
			return qualifyingPropertiesID;
		}
		set
		{
			qualifyingPropertiesID = value;
		}
	}

	public string ProductionPlace
	{
		get
		{
			return productionPlace;
		}
		set
		{
			productionPlace = value;
		}
	}

	public string SigPolicyID
	{
		get
		{
			return sigPolicyID;
		}
		set
		{
			sigPolicyID = value;
		}
	}

	public string SigPolicyDescription
	{
		get
		{
			return sigPolicyDescription;
		}
		set
		{
			sigPolicyDescription = value;
		}
	}

	public byte[] SigPolicyHash
	{
		get
		{
			return sigPolicyHash;
		}
		set
		{
			sbx200kw me = this;

			me.SetSigPolicyHash(value);
		}
	}

	public string SigPolicyHashAlgorithm
	{
		get
		{
			return sigPolicyHashAlgorithm;
		}
		set
		{
			sigPolicyHashAlgorithm = value;
		}
	}

	public string SigPolicyURI
	{
		get
		{
			return sigPolicyURI;
		}
		set
		{
			sigPolicyURI = value;
		}
	}

	public string SigPolicyExplicitText
	{
		get
		{
			return sigPolicyExplicitText;
		}
		set
		{
			sigPolicyExplicitText = value;
		}
	}

	/// <summary>
	/// A string view of the same array that SigPolicyNoticeNumbersIntArr exposes, converted on each
	/// access.
	/// </summary>
	public string SigPolicyNoticeNumbers
	{
		get
		{
			sbx200kw me = this;

			return me.GetSigPolicyNoticeNumbers();
		}
		set
		{
			sbx200kw me = this;

			me.SetSigPolicyNoticeNumbers(value);
		}
	}

	public int[] SigPolicyNoticeNumbersIntArr
	{
		get
		{
			return sigPolicyNoticeNumbers;
		}
		set
		{
			sigPolicyNoticeNumbers = value;
		}
	}

	public string SigPolicyNoticeOrganization
	{
		get
		{
			return sigPolicyNoticeOrganization;
		}
		set
		{
			sigPolicyNoticeOrganization = value;
		}
	}

	public string ClaimedRoleText
	{
		get
		{
			return claimedRoleText;
		}
		set
		{
			claimedRoleText = value;
		}
	}

	public string ClaimedRolesXML
	{
		get
		{
			return claimedRolesXML;
		}
		set
		{
			claimedRolesXML = value;
		}
	}

	/// <summary>
	/// cm edits this list through sbx200ky.a, and l copies its non-empty entries to the signer.
	/// </summary>
	public SBXMLAdES.TElXMLDataObjectFormatList DataObjectFormats
	{
		get
		{
			return dataObjectFormats;
		}
	}

	public SBXMLAdES.TElXMLCommitmentTypeIndicationList CommitmentTypeIndications
	{
		get
		{
			return commitmentTypeIndications;
		}
	}

	public string SignedPropertiesReferenceID
	{
		get
		{
			return signedPropertiesReferenceID;
		}
		set
		{
			signedPropertiesReferenceID = value;
		}
	}

	public string SignedPropertiesReferenceHashAlgorithm
	{
		get
		{
			return signedPropertiesReferenceHashAlgorithm;
		}
		set
		{
			sbx200kw me = this;

			me.SetSignedPropertiesReferenceHashAlgorithm(value);
		}
	}

	public int SignedPropertiesReferenceIndex
	{
		get
		{
			return signedPropertiesReferenceIndex;
		}
		set
		{
			signedPropertiesReferenceIndex = value;
		}
	}

	public int SignedPropertiesReferenceCanonicalizationMethod
	{
		get
		{
			return signedPropertiesReferenceCanonicalizationMethod;
		}
		set
		{
			signedPropertiesReferenceCanonicalizationMethod = value;
		}
	}

	public string SignedPropertiesReferenceInclusiveNamespacesPrefixList
	{
		get
		{
			return signedPropertiesReferenceInclusiveNamespacesPrefixList;
		}
		set
		{
			signedPropertiesReferenceInclusiveNamespacesPrefixList = value;
		}
	}

	public string SigningCertificatesHashAlgorithm
	{
		get
		{
			return signingCertificatesHashAlgorithm;
		}
		set
		{
			sbx200kw me = this;

			me.SetSigningCertificatesHashAlgorithm(value);
		}
	}

	public string RefsTimestampType
	{
		get
		{
			sbx200kw me = this;

			return me.GetRefsTimestampType();
		}
		set
		{
			sbx200kw me = this;
			me.SetRefsTimestampType(value);
		}
	}

	/// <summary>
	/// The stored value without the string conversion that RefsTimestampType applies.
	/// </summary>
	public short RefsTimestampTypeNative
	{
		get
		{
			return refsTimestampType;
		}
	}

	public string ValidationDataRefsHashAlgorithm
	{
		get
		{
			return validationDataRefsHashAlgorithm;
		}
		set
		{
			sbx200kw me = this;
			me.SetValidationDataRefsHashAlgorithm(value);
		}
	}

	public string ValidationDataRefsDetails
	{
		get
		{
			sbx200kw me = this;

			return me.GetValidationDataRefsDetails();
		}
		set
		{
			sbx200kw me = this;
			me.SetValidationDataRefsDetails(value);
		}
	}

	public string ValidationDataValuesDetails
	{
		get
		{
			sbx200kw me = this;
			return me.GetValidationDataValuesDetails();
		}
		set
		{
			sbx200kw me = this;
			me.SetValidationDataValuesDetails(value);
		}
	}

	public string TimestampValidationDataDetails
	{
		get
		{
			sbx200kw me = this;
			return me.GetTimestampValidationDataDetails();
		}
		set
		{
			sbx200kw me = this;
			me.SetTimestampValidationDataDetails(value);
		}
	}

	public int TimestampCanonicalizationMethod
	{
		get
		{
			return timestampCanonicalizationMethod;
		}
		set
		{
			timestampCanonicalizationMethod = value;
		}
	}

	public bool IncludeKnownRevocationInfoToSignature
	{
		get
		{
			return includeKnownRevocationInfoToSignature;
		}
		set
		{
			includeKnownRevocationInfoToSignature = value;
		}
	}

	/// <summary>
	/// Each event accessor combines or removes delegates in the matching field, and the Handle
	/// methods read that field at call time.
	/// </summary>
	public event sbx200k3 OnStoreCertificate
	{
		add { storeCertificateHandler = System.Delegate.Combine(storeCertificateHandler, value) as sbx200k3; }

		remove { storeCertificateHandler = System.Delegate.Remove(storeCertificateHandler, value) as sbx200k3; }
	}

	public event sbx200k4 OnStoreCRL
	{
		add { storeCRLHandler = System.Delegate.Combine(storeCRLHandler, value) as sbx200k4; }

		remove { storeCRLHandler = System.Delegate.Remove(storeCRLHandler, value) as sbx200k4; }
	}

	public event sbx200k5 OnStoreOCSPResponse
	{
		add { storeOCSPResponseHandler = System.Delegate.Combine(storeOCSPResponseHandler, value) as sbx200k5; }

		remove { storeOCSPResponseHandler = System.Delegate.Remove(storeOCSPResponseHandler, value) as sbx200k5; }
	}

	public event sbx200k7 OnTimestampNeeded
	{
		add { timestampNeededHandler = System.Delegate.Combine(timestampNeededHandler, value) as sbx200k7; }

		remove { timestampNeededHandler = System.Delegate.Remove(timestampNeededHandler, value) as sbx200k7; }
	}

    /// <summary>
    /// Writes one BR.AD_R policy: the OID becomes a urn:oid: identifier with qualifier 2, the
    /// digest method code is 3, and the digest is the third argument converted by sbx200jo.e. A URI
    /// qualifier is appended on each call, next to any qualifier l added from sigPolicyURI.
    /// </summary>
    public void a(string policyOID, string policyURI, string policyHash) {
        signer.PolicyId.SigPolicyId.Identifier = "urn:oid:" + policyOID;
        signer.PolicyId.SigPolicyId.IdentifierQualifier = 2;
        signer.PolicyId.SigPolicyHash.DigestMethod = SBXMLSec.__Global.DigestMethodToURI(3);
        signer.PolicyId.SigPolicyHash.DigestValue = sbx200jo.e(policyHash);
        SBXMLAdES.TElXMLSigPolicyQualifier az = new SBXMLAdES.TElXMLSigPolicyQualifier(signer.XAdESVersion);
        signer.PolicyId.SigPolicyQualifiers.Add(az);
        az.QualifierType = 1;
        az.SigPolicyURI.URI = policyURI;
    }
}
