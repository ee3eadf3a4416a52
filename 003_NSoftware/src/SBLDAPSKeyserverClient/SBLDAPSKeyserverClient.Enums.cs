/*
 * Enums for an LDAP keyserver client: the key attributes it names, numbered 0 to 11, and whether a
 * search is by email, short ID or long ID.
 */
namespace SBLDAPSKeyserverClient
{
    public enum TSBLDAPSKeyserverAttribute : int
    {
        lkaCertID = 0,
        lkaDisabled = 1,
        lkaKeyID = 2,
        lkaKeyType = 3,
        lkaUserID = 4,
        lkaKeyCreateTime = 5,
        lkaSignerID = 6,
        lkaRevoked = 7,
        lkaSubKeyID = 8,
        lkaSubKeyID32 = 9,
        lkaKeySize = 10,
        lkaKeyExpireTime = 11,
    }
    public enum TSBSearchRequestType : int
    {
        srtEmail = 0,
        srtShortID = 1,
        srtLongID = 2,
    }
}
