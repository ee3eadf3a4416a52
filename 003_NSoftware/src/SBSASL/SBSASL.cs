/*
 * SASL callbacks and security levels; GetValue's out parameter makes each handler assign Value.
 */
namespace SBSASL
{
    using SBStringList;

    public delegate void TSBSASLChallengeEvent(TElStringList Options);
    public delegate void TSBSASLGetValueEvent(string Name, out string Value);
    public enum TSBSASLSecurityLevel { saslAuthOnly, saslAuthIntegrity, saslAuthConfidentiality }
}
