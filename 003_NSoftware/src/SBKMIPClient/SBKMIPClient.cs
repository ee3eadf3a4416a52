/*
 * Delegate types for a KMIP client's events. One reports a parse error, and the other twelve each
 * hand a handler the typed response of one finished operation, from Query through Validate. Every
 * one takes the raising object as Sender first, and none returns a value.
 */
namespace SBKMIPClient
{
    /// <summary>
    /// TryContinue is passed by ref, so the raising code sees whatever the handler assigns once the
    /// call returns. The handler gets only the error text, with no position or exception object.
    /// </summary>
    public delegate void TSBKMIPParsingErrorEvent(object Sender, string ErrorMessage, ref bool TryContinue);
    public delegate void TSBKMIPQueryCompletedEvent(object Sender, SBKMIPOperations.TElKMIPQueryResponse Response);
    public delegate void TSBKMIPRNGRetrieveCompletedEvent(object Sender, SBKMIPOperations.TElKMIPRNGRetrieveResponse Response);
    public delegate void TSBKMIPRNGSeedCompletedEvent(object Sender, SBKMIPOperations.TElKMIPRNGSeedResponse Response);
    public delegate void TSBKMIPReCertifyCompletedEvent(object Sender, SBKMIPOperations.TElKMIPReCertifyResponse Response);
    public delegate void TSBKMIPRecoverObjectCompletedEvent(object Sender, SBKMIPOperations.TElKMIPRecoverResponse Response);
    public delegate void TSBKMIPRegisterObjectCompletedEvent(object Sender, SBKMIPOperations.TElKMIPRegisterResponse Response);
    public delegate void TSBKMIPRekeyCompletedEvent(object Sender, SBKMIPOperations.TElKMIPRekeyResponse Response);
    public delegate void TSBKMIPRekeyKeyPairCompletedEvent(object Sender, SBKMIPOperations.TElKMIPRekeyKeyPairResponse Response);
    public delegate void TSBKMIPRevokeObjectCompletedEvent(object Sender, SBKMIPOperations.TElKMIPRevokeResponse Response);
    public delegate void TSBKMIPSignCompletedEvent(object Sender, SBKMIPOperations.TElKMIPSignResponse Response);
    public delegate void TSBKMIPSignatureVerifyCompletedEvent(object Sender, SBKMIPOperations.TElKMIPSignatureVerifyResponse Response);
    public delegate void TSBKMIPValidateCompletedEvent(object Sender, SBKMIPOperations.TElKMIPValidateResponse Response);
}
