/*
 * Authentication kinds, simple or SASL, and a hook that receives a search message and its ASN.1
 * filter tag.
 */
using SBLDAPSCore;
using SBASN1Tree;

namespace SBLDAPSClient
{
    public enum TSBLDAPAuthenticationType : int
    {
        autSimple = 0,
        autSASL = 1,
    }
    public delegate void TSBLDAPCustomSearchFilterEvent(object Sender, SBLDAPSCore.TElLDAPSearchMessage Msg, TElASN1ConstrainedTag FilterTag);

}
