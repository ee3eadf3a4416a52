/*
 * Declares two timestamp-validation callback types and a three-state validity enum.
 */
namespace SBXMLAdESIntf
{
using SBTSPClient;
using SBX509;
public delegate void TSBXAdESTimestampValidationResultEvent(object Sender, TElClientTSPInfo TSPInfo, int TimestampType, bool SignatureValid, TSBCertificateValidity ChainValidity, int ChainReason);
public delegate void TSBXAdESTimestampValidationStartEvent(object Sender, TElClientTSPInfo TSPInfo, int TimestampType, ref bool ValidateSignature, ref bool ValidateChain);
#nullable disable
/// <summary>
/// xsvInvalid is 0, xsvIncomplete 1 and xsvValid 2. XAVGood and xvValid are also 2, so
/// Enum.ToString on a valid value may print any of these names.
/// </summary>
public enum TSBXAdESValidity : int
{
	xsvInvalid,
	xsvIncomplete,
	xsvValid,
	// other names the callers use
	xvValid = xsvValid,
	XAVGood = xsvValid
}
#nullable restore
#pragma warning restore
}
