/*
 * Pre-sign and password callbacks; the password returns through Res.
 */
namespace SBPGPKeys
{
    public delegate void TSBPGPBeforeSignEvent(object Sender, TElPGPSignature Signature, object Subject);
    public delegate void TSBPGPPasswordEvent(object Sender, object UserData, ref string Res);
}
