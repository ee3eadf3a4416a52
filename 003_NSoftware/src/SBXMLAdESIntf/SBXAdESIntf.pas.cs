/*
 * Declares the unit's entry class, which inherits every constant and helper of __Global, along
 * with a comparer that orders XML DOM elements by RelativeIndex and a set of static holder
 * classes, each with one public mutable Value field. The holders' field types match the constant
 * groups in __Global: int for included properties, options, validity reasons and timestamp types,
 * and short for the validation-data detail flags.
 */
#region Using directives
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Dynamic;
using System.Linq.Expressions;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Xml.XPath;
using SecureBlackbox.Base;
using SBConstants;
using SBSimpleTypes;
using SecureBlackbox.Log;
using SBCustomCertStorage;
using SBCAdES;
using SBXAdESSignatureData;
using SBXMLCore;
using SBXMLDefs;
using SBUtils;
using SBXMLSec;
using SBX509;
using SBPKCS11;
using SBXAdESPreprocess;
using SBASN1;
using SBXAdESConsts;
using SBASN1Tree;
using SBArrayUtils; 
using SBXMLConsts;
using SBASNCutils;
using SBWinCertStorage;
using SBTSPCommon;
using SBTSPClient;
using SBConstantStrings;
using SBBlackboxCertStorage;
using SBXAdESProcs;
using SBXAdESPreprocessor;
using SBXAdESTypes;
using SBWorkingProtectedBuffers;
using SBASN1CAdES;
using SBStreamPair;
using SBSignedXMLOptions;
using SBXMLSsgn;
using SBNumberUtils;
using SBStringUtils;
using SBDateTime;
using SBMessageDigest;
using SBHash;
using SBBase64;
using SBXMLTransform;
using SBHashFunction;
using SBXMLCAdES;
using SBCAdESStampGeneratorIntf;
using SBTSPTypes;
using SBXMLSec4D83;
using SBASN1CAdESTypes;
using SBXMLSec4D;
using SBXMLEnc;
using SBXDSigProc;
using SBXDSigPreprocessor;
using SBXmlDsig;
using SBXmlEnc;
using SBTSP;
using SBXmlXPath;
using SBCMS;
using SBPKCS12;
using SBCryptoProv;
using SBCryptoProvTypes;
using SBXAdESVerifier;
using SBXMLXAdESVerifier;
using SBXAdESSigner;
using SBXMLXAdESSigner;
#endregion

namespace SBXMLAdESIntf
{
#region Using directives
	using SBXMLAdESIntf;
#endregion

	/// <summary>
	/// Has no members of its own; code reaches the xsv, xvr, xtt and other constants and
	/// ChooseWorstCertificateValidity through this inheritance.
	/// </summary>
	public class Unit : __Global
	{
	}


#region Compatibility





	/// <summary>
	/// Implements the non-generic IComparer, so it can be passed to sorts that hand elements over
	/// as object; both arguments must be TElXMLDOMElement instances, because a failed as-cast
	/// yields null and the RelativeIndex read then throws.
	/// </summary>
	internal class TXMLElementSortByRelativeIndex : IComparer
	{
		public int Compare(object X, object Y)
		{
			// The sign of the difference decides the order: RelativeIndex 3 against 5 gives -2, so
			// X sorts before Y, and equal indices give 0.
			int Result = (X as TElXMLDOMElement).RelativeIndex - (Y as TElXMLDOMElement).RelativeIndex;
			return Result;
		}

	}

#endregion
/// <summary>
/// Singular and plural holders share a field type, so TSBXAdESOption and TSBXAdESOptions both hold
/// an int.
/// </summary>
static class TElXAdESIncludedProperty {
	public static int Value;
}
static class TElXAdESIncludedProperties {
	public static int Value;
}
static class TSBXAdESOption {
	public static int Value;
}
static class TSBXAdESOptions {
	public static int Value;
}
static class TSBXAdESValidityReason {
	public static int Value;
}
static class TSBXAdESValidityReasons {
	public static int Value;
}
static class TSBXAdESTimestampType {
	public static int Value;
}
/// <summary>
/// The detail holders use short, matching the short xvrd, xvvd and xtvd flag constants in __Global,
/// whose largest single bit is 64.
/// </summary>
static class TSBXAdESValidationDataRefsDetail {
	public static short Value;
}
static class TSBXAdESValidationDataRefsDetails {
	public static short Value;
}
static class TSBXAdESValidationDataValuesDetail {
	public static short Value;
}
static class TSBXAdESValidationDataValuesDetails {
	public static short Value;
}
static class TSBXAdESTimestampValidationDataDetail {
	public static short Value;
}
static class TSBXAdESTimestampValidationDataDetails {
	public static short Value;
}
}
