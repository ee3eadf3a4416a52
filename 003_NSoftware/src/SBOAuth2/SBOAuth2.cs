/*
 * OAuth 2.0 grant types and PKCE modes, with pkceNone at 0 as the default.
 */
namespace SBOAuth2
{
    public enum TSBOAuth2GrantType : int
    {
        oauthAuthorizationCode = 0,
        oauthImplicit = 1,
        oauthResourceOwnerPassword = 2,
        oauthClientCredentials = 3,
    }

    public enum TSBOAuth2PKCEMode : int
    {
        pkceNone = 0,
        pkcePlain = 1,
        pkceS256 = 2,
    }
}
