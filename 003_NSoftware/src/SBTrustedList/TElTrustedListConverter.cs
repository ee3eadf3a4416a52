/*
 * Converts trusted service list data between strings and structured values. It maps service status
 * URIs to the integer codes in TrustedListConst, splits and joins comma-separated lists, and
 * answers named property queries against a trusted list, one of its TSPs, a service and an
 * optional history instance. GetConfigProperty carries most of the logic: it tests the name
 * against a fixed chain of names in order. For a name ending in a bracketed suffix, it strips the
 * suffix with TransformPropertyName and looks up the matching entry through a TransformTSLName
 * overload or by index. GetQualifiers and the extension-list overload of TransformTSLName run
 * XPath queries over extension XML and join the URIs they find with commas. All members are static
 * and hold no state; the only shared state read is the global TSLManager logs.
 */
using System;

using SBUtils;
using SBStrUtils;
using SBStringList;
using SBTrustedListCore;
using SBTrustedList;

namespace SBTrustedList
{
	public class TElTrustedListConverter
	{
		/// <summary>
		/// Maps a status URI to a TrustedListConst code by testing it against each known URI in
		/// turn with SameStr. Two URI families are recognised: those under TrustedList/Svcstatus/
		/// map to codes 2 to 14, and the shorter Svcstatus/ ones map to 15 to 19. For example, a
		/// URI ending TrustedList/Svcstatus/granted yields ServiceStatusGranted, 2.
		/// </summary>
		public static int ServiceStatusFromString(string S)
		{
			int Result;

			// Null or empty input gives ServiceStatusNone (1), kept apart from an unrecognised
			// URI, which falls through to ServiceStatusUnknown (0).
			if (S == null || S.Length == 0)
				Result = SBTrustedList.TrustedListConst.ServiceStatusNone;
			else if (SBUtils.Unit.SameStr(S, "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/undersupervision"))
				Result = SBTrustedList.TrustedListConst.ServiceStatusSetByMemberStateUnderSupervision;
			else if (SBUtils.Unit.SameStr(S, "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/supervisionincessation"))
				Result = SBTrustedList.TrustedListConst.ServiceStatusSetByMemberStateSupervisionInCessation;
			else if (SBUtils.Unit.SameStr(S, "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/supervisionceased"))
				Result = SBTrustedList.TrustedListConst.ServiceStatusSetByMemberStateSupervisionCeased;
			else if (SBUtils.Unit.SameStr(S, "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/supervisionrevoked"))
				Result = SBTrustedList.TrustedListConst.ServiceStatusSetByMemberStateSupervisionRevoked;
			else if (SBUtils.Unit.SameStr(S, "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/accredited"))
				Result = SBTrustedList.TrustedListConst.ServiceStatusSetByMemberStateAccredited;
			else if (SBUtils.Unit.SameStr(S, "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/accreditationceased"))
				Result = SBTrustedList.TrustedListConst.ServiceStatusSetByMemberStateAccreditationCeased;
			else if (SBUtils.Unit.SameStr(S, "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/accreditationrevoked"))
				Result = SBTrustedList.TrustedListConst.ServiceStatusSetByMemberStateAccreditationRevoked;
			else if (SBUtils.Unit.SameStr(S, "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/granted"))
				Result = SBTrustedList.TrustedListConst.ServiceStatusGranted;
			else if (SBUtils.Unit.SameStr(S, "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/withdrawn"))
				Result = SBTrustedList.TrustedListConst.ServiceStatusWithdrawn;
			else if (SBUtils.Unit.SameStr(S, "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/setbynationallaw"))
				Result = SBTrustedList.TrustedListConst.ServiceStatusSetByMemberStateSetByNationalLaw;
			else if (SBUtils.Unit.SameStr(S, "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/recognisedatnationallevel"))
				Result = SBTrustedList.TrustedListConst.ServiceStatusSetByMemberStateRecognizedAtNationalLevel;
			else if (SBUtils.Unit.SameStr(S, "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/deprecatedbynationallaw"))
				Result = SBTrustedList.TrustedListConst.ServiceStatusSetByMemberStateDeprecatedByNationalLaw;
			else if (SBUtils.Unit.SameStr(S, "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/deprecatedatnationallevel"))
				Result = SBTrustedList.TrustedListConst.ServiceStatusSetByMemberStateDeprecatedAtNationalLevel;
			else if (SBUtils.Unit.SameStr(S, "http://uri.etsi.org/TrstSvc/Svcstatus/inaccord"))
				Result = SBTrustedList.TrustedListConst.ServiceStatusValidationSchemeMetInAccord;
			else if (SBUtils.Unit.SameStr(S, "http://uri.etsi.org/TrstSvc/Svcstatus/expired"))
				Result = SBTrustedList.TrustedListConst.ServiceStatusValidationSchemeMetByOperationExpired;
			else if (SBUtils.Unit.SameStr(S, "http://uri.etsi.org/TrstSvc/Svcstatus/suspended"))
				Result = SBTrustedList.TrustedListConst.ServiceStatusValidationSchemeMetBySuspendedOperation;
			else if (SBUtils.Unit.SameStr(S, "http://uri.etsi.org/TrstSvc/Svcstatus/revoked"))
				Result = SBTrustedList.TrustedListConst.ServiceStatusValidationSchemeMetByRevokedOperation;
			else if (SBUtils.Unit.SameStr(S, "http://uri.etsi.org/TrstSvc/Svcstatus/notinaccord"))
				Result = SBTrustedList.TrustedListConst.ServiceStatusValidationSchemeNotMetInAccord;
			else 
				Result = SBTrustedList.TrustedListConst.ServiceStatusUnknown;

			return Result;
		}

		/// <summary>
		/// Replaces the contents of StringList with the comma-separated items of Data, trimmed,
		/// with empty items dropped. For example, " a, ,b," gives "a" and "b". A null list does
		/// nothing at all. A null or empty Data leaves the list cleared and empty.
		/// </summary>
		public static void UpdateStringListFromString(string Data, SBStringList.TElStringList StringList)
		{
			if (StringList == null)
				return;
			
			// Clearing first makes the call a replacement, not an append, even when Data has no
			// items.
			StringList.Clear();

			string String = Data;
			
			int EndIndex;
			
			while (String != null && String.Length > 0)
			{
				// The check below treats any result under FirstIndex as "no comma". The Copy
				// arithmetic is written relative to FirstIndex, so it holds whichever base the
				// string helpers use.
				EndIndex = SBStrUtils.Str.Pos(String, ",");
				string Value;
				if (EndIndex >= SBStrUtils.Const.FirstIndex)
				{
					// Takes the text before the comma, EndIndex - FirstIndex characters long, then
					// keeps the text after the comma for the next pass.
					Value = SBStrUtils.Str.Copy(String, SBStrUtils.Const.FirstIndex, EndIndex - SBStrUtils.Const.FirstIndex);
					String = SBStrUtils.Str.Copy(String, EndIndex + 1);
				}
				else
				{
					Value = String;
					// With no comma left, the remainder is the last item; emptying String ends the
					// loop.
					String = "";
				}

				Value = SBStrUtils.Unicode.Trim(Value);

				// Dropping empty items after trimming means doubled, leading or trailing commas
				// add no blank entries.
				if (!SBStrUtils.Unicode.IsEmpty(Value))
					StringList.Add(Value);
			}
		}
		
		/// <summary>
		/// Joins the list items with commas, with no trimming or escaping; a null or empty list
		/// gives "". For example, "a" and "b" build "a,b," and the trailing comma is then cut to
		/// give "a,b". An item that itself contains a comma will come back as two items through
		/// UpdateStringListFromString.
		/// </summary>
		public static string UpdateStringFromStringList(SBStringList.TElStringList StringList)
		{
			string Result = "";

			if (StringList == null)
				return Result;

			for (int i = 0; i < StringList.Count; i++)
			{
				Result += StringList[i] + ",";
			}

			if (!SBStrUtils.Unicode.IsEmpty(Result))
				Result = SBStrUtils.Str.Copy(Result, SBStrUtils.Const.FirstIndex, Result.Length-1);

			return Result;
		}
		
		
		/// <summary>
		/// Returns true when PolicyID starts with "Qualified" or "TSL", compared with the third
		/// argument passed as true.
		/// </summary>
		public static bool IsQualifiedSignatureForEU(string PolicyID)
		{
			bool Result = SBStrUtils.__Global.StringStartsWith(PolicyID, "Qualified", true) || SBStrUtils.__Global.StringStartsWith(PolicyID, "TSL", true);

			return Result;
		}

		/// <summary>
		/// Returns the string value of a named property for the given list, TSP, service and
		/// optional history instance. The name is matched in a fixed order; the first branch whose
		/// test passes decides the result. Names with a bracketed suffix, such as TSLTSPName['en']
		/// or TSLSchemeExtensions[2], select one entry by language or by zero-based index, and give
		/// "" when nothing matches.
		/// </summary>
		public static string GetConfigProperty(string PropertyName, TElTrustServiceStatusList TrustedList, TElTSLTSPType TSP, 
			TElTSLTSPService Service, TElTSLServiceHistoryInstance History)
		{
			string TmpPropertyName = PropertyName;

			// The two log properties are answered before the null check below, so they work even
			// when no list, TSP or service is passed.
			if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLsRetrieveLog", true))
			{
				return SBTrustedList.__Global.TSLManager().RetrieveLog.Text;
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLsValidationLog", true))
			{
				return SBTrustedList.__Global.TSLManager().ValidationLog.Text;
			}

			string Result = "";

			// Any of the three main objects being null makes every other property read as "". This
			// happens before name matching, so an unknown name is not reported in that case.
			if (TrustedList == null || TSP == null || Service == null)
				return Result;

			if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "QualifiedStatus", true))
			{
				// A history instance, when given, takes precedence over the service's current
				// status.
				if (History != null)
					Result = History.ServiceStatus;
				else
					Result = Service.ServiceInformation.ServiceStatus;
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLXML", true))
			{
				Result = TrustedList.XMLDocument.DocumentElement.OuterXML;
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLVersionIdentifier", true))
			{
				Result = SBStrUtils.Str.IntToStr(TrustedList.SchemeInformation.TSLVersionIdentifier);
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLSequenceNumber", true))
			{
				Result = SBStrUtils.Str.IntToStr(TrustedList.SchemeInformation.TSLSequenceNumber);
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLType", true))
			{
				Result = TrustedList.SchemeInformation.TSLType;
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLSchemeName", true) && TrustedList.SchemeInformation.SchemeName.XMLElement != null)
			{
				Result = TrustedList.SchemeInformation.SchemeName.XMLElement.OuterXML;
			}
			else if (SBStrUtils.__Global.StringStartsWith(TmpPropertyName, "TSLSchemeName[", true))
			{
				// TransformPropertyName is evaluated first as an argument, turning
				// "TSLSchemeName['en']" into "en". TransformTSLName then returns the Value of the
				// first entry whose Language equals it, or "" if none does.
				Result = TransformTSLName(ref TmpPropertyName, TrustedList.SchemeInformation.SchemeName, TransformPropertyName(ref TmpPropertyName, "TSLSchemeName["));
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLSchemeOperatorName", true) && TrustedList.SchemeInformation.SchemeOperatorName.XMLElement != null)
			{
				Result = TrustedList.SchemeInformation.SchemeOperatorName.XMLElement.OuterXML;
			}
			else if (SBStrUtils.__Global.StringStartsWith(TmpPropertyName, "TSLSchemeOperatorName[", true))
			{
				Result = TransformTSLName(ref TmpPropertyName, TrustedList.SchemeInformation.SchemeOperatorName, TransformPropertyName(ref TmpPropertyName, "TSLSchemeOperatorName["));
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLSchemeOperatorAddress", true) && TrustedList.SchemeInformation.SchemeOperatorAddress.XMLElement != null)
			{
				Result = TrustedList.SchemeInformation.SchemeOperatorAddress.XMLElement.OuterXML;
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLSchemeInformationURI", true) && TrustedList.SchemeInformation.SchemeInformationURI.XMLElement != null)
			{
				Result = TrustedList.SchemeInformation.SchemeInformationURI.XMLElement.OuterXML;
			}
			else if (SBStrUtils.__Global.StringStartsWith(TmpPropertyName, "TSLSchemeInformationURI[", true))
			{
				Result = TransformTSLName(ref TmpPropertyName, TrustedList.SchemeInformation.SchemeInformationURI, TransformPropertyName(ref TmpPropertyName, "TSLSchemeInformationURI["));
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLStatusDeterminationApproach", true))
			{
				Result = TrustedList.SchemeInformation.StatusDeterminationApproach;
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLSchemeTypeCommunityRules", true) && TrustedList.SchemeInformation.SchemeTypeCommunityRules.XMLElement != null)
			{
				Result = TrustedList.SchemeInformation.SchemeTypeCommunityRules.XMLElement.OuterXML;
			}
			else if (SBStrUtils.__Global.StringStartsWith(TmpPropertyName, "TSLSchemeTypeCommunityRules[", true))
			{
				// The cast selects the TElTSLMultiLangURIList overload, so this branch returns the
				// URI field of the matching entry rather than a Value.
				Result = TransformTSLName(ref TmpPropertyName, (TElTSLMultiLangURIList)TrustedList.SchemeInformation.SchemeTypeCommunityRules, TransformPropertyName(ref TmpPropertyName, "TSLSchemeTypeCommunityRules["));
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLSchemeTerritory", true))
			{
				Result = TrustedList.SchemeInformation.SchemeTerritory;
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLPolicies", true))
			{
				// Concatenates the XML of every policy with no separator between them; no policies
				// gives "".
				for(int i = 0; i < TrustedList.SchemeInformation.PolicyOrLegalNotice.TSLPolicies.Count; i++)
				{
					Result += TrustedList.SchemeInformation.PolicyOrLegalNotice.TSLPolicies[i].XMLElement.OuterXML;
				}
			}
			else if (SBStrUtils.__Global.StringStartsWith(TmpPropertyName, "TSLPolicies[", true))
			{
				Result = TransformTSLName(ref TmpPropertyName, TrustedList.SchemeInformation.PolicyOrLegalNotice.TSLPolicies, TransformPropertyName(ref TmpPropertyName, "TSLPolicies["));
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLLegalNotices", true))
			{
				for(int i = 0; i < TrustedList.SchemeInformation.PolicyOrLegalNotice.TSLLegalNotices.Count; i++)
				{
					Result += TrustedList.SchemeInformation.PolicyOrLegalNotice.TSLLegalNotices[i].XMLElement.OuterXML;
				}
			}
			else if (SBStrUtils.__Global.StringStartsWith(TmpPropertyName, "TSLLegalNotices[", true))
			{
				Result = TransformTSLName(ref TmpPropertyName, TrustedList.SchemeInformation.PolicyOrLegalNotice.TSLLegalNotices, TransformPropertyName(ref TmpPropertyName, "TSLLegalNotices["));
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLHistoricalInformationPeriod", true))
			{
				Result = SBStrUtils.Str.IntToStr(TrustedList.SchemeInformation.HistoricalInformationPeriod);
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLListIssueDateTime", true))
			{
				Result = SBStrUtils.Str.DateTimeToStr(TrustedList.SchemeInformation.ListIssueDateTime);
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLNextUpdate", true))
			{
				Result = SBStrUtils.Str.DateTimeToStr(TrustedList.SchemeInformation.NextUpdate.Value);
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLDistributionPoints", true) && TrustedList.SchemeInformation.DistributionPoints.XMLElement != null)
			{
				Result = TrustedList.SchemeInformation.DistributionPoints.XMLElement.OuterXML;
			}
			else if (SBStrUtils.__Global.StringStartsWith(TmpPropertyName, "TSLDistributionPoints[", true))
			{
				// The suffix is parsed as an integer, with -1 for anything non-numeric. For
				// example, "TSLDistributionPoints[1]" reads entry 1, the second. A negative,
				// non-numeric or out-of-range index leaves the result "".
				int Val = SBStrUtils.Unicode.StringToIntDef(TransformPropertyName(ref TmpPropertyName, "TSLDistributionPoints["), -1);

				if (Val >= 0 && Val < TrustedList.SchemeInformation.DistributionPoints.Count)
					Result = TrustedList.SchemeInformation.DistributionPoints[Val];
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLSchemeExtensions", true) && TrustedList.SchemeInformation.SchemeExtensions.XMLElement != null)
			{
				Result = TrustedList.SchemeInformation.SchemeExtensions.XMLElement.OuterXML;
			}
			else if (SBStrUtils.__Global.StringStartsWith(TmpPropertyName, "TSLSchemeExtensions[", true))
			{
				int Val = SBStrUtils.Unicode.StringToIntDef(TransformPropertyName(ref TmpPropertyName, "TSLSchemeExtensions["), -1);

				if (Val >= 0 && Val < TrustedList.SchemeInformation.SchemeExtensions.Count)
					Result = TrustedList.SchemeInformation.SchemeExtensions[Val].XMLElement.OuterXML;
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLTSPXML", true) && TSP.XMLElement != null)
			{
				Result = TSP.XMLElement.OuterXML;
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLTSPName", true) && TSP.TSPInformation.TSPName.XMLElement != null)
			{
				Result = TSP.TSPInformation.TSPName.XMLElement.OuterXML;
			}
			else if (SBStrUtils.__Global.StringStartsWith(TmpPropertyName, "TSLTSPName[", true))
			{
				Result = TransformTSLName(ref TmpPropertyName, TSP.TSPInformation.TSPName, TransformPropertyName(ref TmpPropertyName, "TSLTSPName["));
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLTSPTradeName", true) && TSP.TSPInformation.TSPTradeName.XMLElement != null)
			{
				Result = TSP.TSPInformation.TSPTradeName.XMLElement.OuterXML;
			}
			else if (SBStrUtils.__Global.StringStartsWith(TmpPropertyName, "TSLTSPTradeName[", true))
			{
				Result = TransformTSLName(ref TmpPropertyName, TSP.TSPInformation.TSPTradeName, TransformPropertyName(ref TmpPropertyName, "TSLTSPTradeName["));
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLTSPInformationURI", true) && TSP.TSPInformation.TSPInformationURI.XMLElement != null)
			{
				Result = TSP.TSPInformation.TSPInformationURI.XMLElement.OuterXML;
			}
			else if (SBStrUtils.__Global.StringStartsWith(TmpPropertyName, "TSLTSPInformationURI[", true))
			{
				Result = TransformTSLName(ref TmpPropertyName, TSP.TSPInformation.TSPInformationURI, TransformPropertyName(ref TmpPropertyName, "TSLTSPInformationURI["));
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLTSPAddress", true) && TSP.TSPInformation.TSPAddress.XMLElement != null)
			{
				Result = TSP.TSPInformation.TSPAddress.XMLElement.OuterXML;
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLTSPInformationExtensions", true) && TSP.TSPInformation.TSPInformationExtensions.XMLElement != null)
			{
				Result = TSP.TSPInformation.TSPInformationExtensions.XMLElement.OuterXML;
			}
			else if (SBStrUtils.__Global.StringStartsWith(TmpPropertyName, "TSLTSPInformationExtensions[", true))
			{
				int Val = SBStrUtils.Unicode.StringToIntDef(TransformPropertyName(ref TmpPropertyName, "TSLTSPInformationExtensions["), -1);

				if (Val >= 0 && Val < TSP.TSPInformation.TSPInformationExtensions.Count)
					Result = TSP.TSPInformation.TSPInformationExtensions[Val].XMLElement.OuterXML;
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLTSPServiceXML", true) && Service.XMLElement != null)
			{
				Result = Service.XMLElement.OuterXML;
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLTSPServiceTypeIdentifier", true))
			{
				Result = Service.ServiceInformation.ServiceTypeIdentifier;
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLTSPServiceName", true) && Service.ServiceInformation.ServiceName.XMLElement != null)
			{
				Result = Service.ServiceInformation.ServiceName.XMLElement.OuterXML;
			}
			else if (SBStrUtils.__Global.StringStartsWith(TmpPropertyName, "TSLTSPServiceName[", true))
			{
				Result = TransformTSLName(ref TmpPropertyName, Service.ServiceInformation.ServiceName, TransformPropertyName(ref TmpPropertyName, "TSLTSPServiceName["));
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLTSPServiceStatus", true))
			{
				Result = Service.ServiceInformation.ServiceStatus;
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLTSPServiceStatusStartingTime", true))
			{
				Result = SBStrUtils.Str.DateTimeToStr(Service.ServiceInformation.StatusStartingTime);
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLTSPSchemeServiceDefinitionURI", true) && Service.ServiceInformation.SchemeServiceDefinitionURI.XMLElement != null)
			{
				Result = Service.ServiceInformation.SchemeServiceDefinitionURI.XMLElement.OuterXML;
			}
			else if (SBStrUtils.__Global.StringStartsWith(TmpPropertyName, "TSLTSPSchemeServiceDefinitionURI[", true))
			{
				Result = TransformTSLName(ref TmpPropertyName, Service.ServiceInformation.SchemeServiceDefinitionURI, TransformPropertyName(ref TmpPropertyName, "TSLTSPSchemeServiceDefinitionURI["));
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLTSPServiceDefinitionURI", true) && Service.ServiceInformation.TSPServiceDefinitionURI.XMLElement != null)
			{
				Result = Service.ServiceInformation.TSPServiceDefinitionURI.XMLElement.OuterXML;
			}
			else if (SBStrUtils.__Global.StringStartsWith(TmpPropertyName, "TSLTSPServiceDefinitionURI[", true))
			{
				Result = TransformTSLName(ref TmpPropertyName, Service.ServiceInformation.TSPServiceDefinitionURI, TransformPropertyName(ref TmpPropertyName, "TSLTSPServiceDefinitionURI["));
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLTSPServiceSupplyPoints", true) && Service.ServiceInformation.ServiceSupplyPoints.XMLElement != null)
			{
				Result = Service.ServiceInformation.ServiceSupplyPoints.XMLElement.OuterXML;
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLTSPServiceInformationExtensions", true) && Service.ServiceInformation.ServiceInformationExtensions.XMLElement != null)
			{
				Result = Service.ServiceInformation.ServiceInformationExtensions.XMLElement.OuterXML;
			}
			else if (SBStrUtils.__Global.StringStartsWith(TmpPropertyName, "TSLTSPServiceInformationExtensions[", true))
			{
				int Val = SBStrUtils.Unicode.StringToIntDef(TransformPropertyName(ref TmpPropertyName, "TSLTSPServiceInformationExtensions["), -1);

				if (Val >= 0 && Val < Service.ServiceInformation.ServiceInformationExtensions.Count)
					Result = Service.ServiceInformation.ServiceInformationExtensions[Val].XMLElement.OuterXML;
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLTSPServiceQualifiers", true))
			{
				// Reads the qualifier URIs from the service's current extensions as one
				// comma-separated string.
				Result = GetQualifiers(ref TmpPropertyName, Service.ServiceInformation.ServiceInformationExtensions);
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLTSPAdditionalServiceInformation", true))
			{
				// Uses the extension-list overload, which collects AdditionalServiceInformation
				// URIs rather than a language-keyed name.
				Result = TransformTSLName(ref TmpPropertyName, Service.ServiceInformation.ServiceInformationExtensions);
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLTSPHistoryInstance", true))
			{
				// Reports whether a history instance was passed, as the literal strings "True" or
				// "False".
				if (History != null)
					Result = "True";
				else
					Result = "False";
			}
			else if (History != null) 
			{
				if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLTSPHistoryInstanceXML", true) && History.XMLElement != null)
				{
					Result = History.XMLElement.OuterXML;
				}
				else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLTSPHistoryInstanceServiceTypeIdentifier", true))
				{
					Result = History.ServiceTypeIdentifier;
				}
				else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLTSPHistoryInstanceServiceName", true) && History.ServiceName.XMLElement != null)
				{
					Result = History.ServiceName.XMLElement.OuterXML;
				}
				else if (SBStrUtils.__Global.StringStartsWith(TmpPropertyName, "TSLTSPHistoryInstanceServiceName[", true))
				{
					Result = TransformTSLName(ref TmpPropertyName, History.ServiceName, TransformPropertyName(ref TmpPropertyName, "TSLTSPHistoryInstanceServiceName["));
				}
				else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLTSPHistoryInstanceServiceStatus", true))
				{
					Result = History.ServiceStatus;
				}
				else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLTSPHistoryInstanceServiceStatusStartingTime", true))
				{
					Result = SBStrUtils.Str.DateTimeToStr(History.StatusStartingTime);
				}
				else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLTSPHistoryInstanceServiceInformationExtensions", true) && History.ServiceInformationExtensions.XMLElement != null)
				{
					Result = History.ServiceInformationExtensions.XMLElement.OuterXML;
				}
				else if (SBStrUtils.__Global.StringStartsWith(TmpPropertyName, "TSLTSPHistoryInstanceServiceInformationExtensions[", true))
				{
					int Val = SBStrUtils.Unicode.StringToIntDef(TransformPropertyName(ref TmpPropertyName, "TSLTSPHistoryInstanceServiceInformationExtensions["), -1);

					if (Val >= 0 && Val < History.ServiceInformationExtensions.Count)
						Result = History.ServiceInformationExtensions[Val].XMLElement.OuterXML;
				}
				else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLTSPHistoryInstanceQualifiers", true))
				{
					// Same qualifier extraction as for the service, but over the history
					// instance's extensions.
					Result = GetQualifiers(ref TmpPropertyName, History.ServiceInformationExtensions);
				}
				else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLTSPHistoryInstanceAdditionalServiceInformation", true))
				{
					Result = TransformTSLName(ref TmpPropertyName, History.ServiceInformationExtensions);
				}
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLTSPHistoryInstanceQualifiers", true))
			{
				Result = "";
			}
			else if (SBStrUtils.__Global.StringEquals(TmpPropertyName, "TSLTSPHistoryInstanceAdditionalServiceInformation", true))
			{
				Result = "";
			}
			else
			{
				// Reached only when History is null and no earlier name matched.
				SBUtils.Unit.Exception("Unknown config property name: " + TmpPropertyName);
			}

			return Result;
		}

		/// <summary>
		/// Extracts the key inside brackets from a property name. It takes the text after Prefix
		/// and trims it. It then drops a trailing "]", then one trailing quote, then one leading
		/// quote, trimming after each step. For example, "TSLTSPName[ 'de' ]" gives " 'de' ]", then
		/// "'de' ]", "'de'", "'de" and finally "de". The two quote types are removed independently,
		/// so a mismatched pair such as "de' is also stripped.
		/// </summary>
		static private string TransformPropertyName(ref string PropertyName, string Prefix)
		{
			// The start position Prefix.Length + FirstIndex is the first character after the
			// prefix, whichever index base the string helpers use.
			string Result = SBStrUtils.Unicode.Trim(SBStrUtils.Str.Copy(PropertyName, Prefix.Length + SBStrUtils.Const.FirstIndex));

			if (SBStrUtils.__Global.StringEndsWith(Result, "]"))
				Result = SBStrUtils.Unicode.Trim(SBStrUtils.Str.Copy(Result, SBStrUtils.Const.FirstIndex, Result.Length - 1));

			if (SBStrUtils.__Global.StringEndsWith(Result, "'") || SBStrUtils.__Global.StringEndsWith(Result, "\""))
				Result = SBStrUtils.Unicode.Trim(SBStrUtils.Str.Copy(Result, SBStrUtils.Const.FirstIndex, Result.Length - 1));

			if (SBStrUtils.__Global.StringStartsWith(Result, "'") || SBStrUtils.__Global.StringStartsWith(Result, "\""))
				Result = SBStrUtils.Unicode.Trim(SBStrUtils.Str.Copy(Result, SBStrUtils.Const.FirstIndex + 1));

			return Result;
		}
		
		/// <summary>
		/// Linear search that returns the Value of the first entry whose Language matches. It
		/// returns "" on no match or an empty collection, so later duplicates of a language are
		/// never returned.
		/// </summary>
		static private string TransformTSLName(ref string PropertyName, TElTSLInternationalNames TSLInternationalNames, string Language)
		{
			for (int i = 0; i < TSLInternationalNames.Count; i++)
			{
				if (SBStrUtils.__Global.StringEquals(TSLInternationalNames[i].Language, Language, true))
				{
					return TSLInternationalNames[i].Value;
				}
			}
			
			return "";
		}
		
		/// <summary>
		/// Same first-match search as the overload above, over a multi-language string list.
		/// </summary>
		static private string TransformTSLName(ref string PropertyName, TElTSLMultiLangStringList TSLMultiLangInternationalNames, string Language)
		{
			for (int i = 0; i < TSLMultiLangInternationalNames.Count; i++)
			{
				if (SBStrUtils.__Global.StringEquals(TSLMultiLangInternationalNames[i].Language, Language, true))
				{
					return TSLMultiLangInternationalNames[i].Value;
				}
			}

			return "";
		}
		
		/// <summary>
		/// Same first-match search, but returns the entry's URI.
		/// </summary>
		static private string TransformTSLName(ref string PropertyName, TElTSLMultiLangURIList TSLMultiLangInternationalNames, string Language)
		{
			for (int i = 0; i < TSLMultiLangInternationalNames.Count; i++)
			{
				if (SBStrUtils.__Global.StringEquals(TSLMultiLangInternationalNames[i].Language, Language, true))
				{
					return TSLMultiLangInternationalNames[i].URI;
				}
			}

			return "";
		}

		/// <summary>
		/// Collects the uri attribute of every Qualifier element under the extension list's XML and
		/// joins them with commas. For example, two qualifiers with URIs A and B give "A,B". It
		/// returns "" when there is no XML element, no qualifier, or only empty uri values.
		/// </summary>
		static private string GetQualifiers(ref string PropertyName, TElTSLExtensionList ExtensionList)
		{
			string Result = "";
			
			if (ExtensionList.XMLElement == null)
				return Result;

			using (SBXMLCore.TElXMLNamespaceMap nsMap = new SBXMLCore.TElXMLNamespaceMap())
			{
				// The XPath below uses both the tsl and ext prefixes, so both must be bound in the
				// map before SelectNodes runs.
				nsMap.AddNamespace("tsl", "http://uri.etsi.org/02231/v2#");
				nsMap.AddNamespace("ext", "http://uri.etsi.org/TrstSvc/SvcInfoExt/eSigDir-1999-93-EC-TrustedList/#");

				using (SBXMLCore.TElXMLNodeSet nodeSet = ExtensionList.XMLElement.SelectNodes("tsl:Extension/ext:Qualifications/ext:QualificationElement/ext:Qualifiers/ext:Qualifier", nsMap))
				{
					for(int i = 0; i < nodeSet.Count; i++)
					{
						SBXMLCore.TElXMLDOMNode node = nodeSet[i];
						// Only element nodes carry the attribute; any other node in the set is
						// skipped.
						if (node is SBXMLCore.TElXMLDOMElement) 
						{
							string uri = ((node as SBXMLCore.TElXMLDOMElement))["uri"];
							if (!SBUtils.Unit.IsEmptyStr(uri)) 
							{
								Result += uri + ",";
							}
						}
					}
				}
			}
			
			// Removes the trailing comma left by the loop, as in UpdateStringFromStringList.
			if (!SBUtils.Unit.IsEmptyStr(Result))
				Result = SBStrUtils.Str.Copy(Result, SBStrUtils.Const.FirstIndex, Result.Length - 1);

			return Result;
		}

		/// <summary>
		/// Gathers the text content of each AdditionalServiceInformation URI element under the
		/// extension list and joins them with commas. It returns "" when the list has no XML
		/// element or no non-empty URI text. Only the tsl prefix is needed, since every step of
		/// this path is in that namespace.
		/// </summary>
		static private string TransformTSLName(ref string PropertyName, TElTSLExtensionList ExtensionList)
		{
			string Result = "";

			if (ExtensionList.XMLElement == null)
				return Result;

			using (SBXMLCore.TElXMLNamespaceMap nsMap = new SBXMLCore.TElXMLNamespaceMap())
			{
				nsMap.AddNamespace("tsl", "http://uri.etsi.org/02231/v2#");

				using (SBXMLCore.TElXMLNodeSet nodeSet = ExtensionList.XMLElement.SelectNodes("tsl:Extension/tsl:AdditionalServiceInformation/tsl:URI", nsMap))
				{
					for(int i = 0; i < nodeSet.Count; i++)
					{
						SBXMLCore.TElXMLDOMNode node = nodeSet[i];
						if (node is SBXMLCore.TElXMLDOMElement) 
						{
							string uri = (node as SBXMLCore.TElXMLDOMElement).TextContent;
							if (!SBUtils.Unit.IsEmptyStr(uri)) 
							{
								Result += uri + ",";
							}
						}
					}
				}
			}
			
			if (!SBUtils.Unit.IsEmptyStr(Result))
				Result = SBStrUtils.Str.Copy(Result, SBStrUtils.Const.FirstIndex, Result.Length - 1);

			return Result;
		}
	}
}
