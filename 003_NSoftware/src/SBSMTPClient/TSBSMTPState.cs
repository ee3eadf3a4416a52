/*
 * SMTP DSN callbacks, which return envelope ID and options by ref, and connection state.
 */
namespace SBSMTPClient
{
    using SBStringList;

    public delegate void TSBSMTPDSNEnvIDGenerateEvent(object Sender, TElStringList RcptTo, ref string EnvID);
    public delegate void TSBSMTPDSNOptionsEvent(object Sender, string RcptTo, ref short Options);
    public enum TSBSMTPState { ssPlain, ssEncrypted }
}
