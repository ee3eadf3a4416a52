/*
 * Enums for LDAP modify operations, with moNone at 0, and for search scopes.
 */
using SBASN1Tree;

namespace SBLDAPSCore
{
    public enum TSBLDAPModifyOperation : int
    {
        moNone = 0,
        moAdd = 1,
        moDelete = 2,
        moReplace = 3,
    }
    public enum TSBLDAPScope : int
    {
        scBase = 0,
        scOneLevel = 1,
        scSubTree = 2,
    }
}
