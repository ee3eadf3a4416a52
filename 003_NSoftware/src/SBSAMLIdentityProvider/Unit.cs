/*
 * Provides shared members for the SAML identity provider. These are aliases for every
 * TSBSAMLIDPStage value, two integer option constants, error message texts, two HTML page bodies
 * and a helper that takes the path out of a URL. Unit derives from __Global and adds nothing, so
 * each member can be reached through either class name.
 */
using System.IO;

using SBUtils;

using SBXMLSAMLCore;
using SBSAMLMessages;
using SBSAMLXPDefs;

namespace  SBSAMLIdentityProvider
{
public class __Global
{
    /// <summary>
    /// Each constant equals the enum member of the same name, so code can name a stage without the
    /// enum prefix.
    /// </summary>
    public const TSBSAMLIDPStage idpsStart = TSBSAMLIDPStage.idpsStart;
    public const TSBSAMLIDPStage idpsIdPSSORecv = TSBSAMLIDPStage.idpsIdPSSORecv;
    public const TSBSAMLIDPStage idpsAuthnRequestRecv = TSBSAMLIDPStage.idpsAuthnRequestRecv;
    public const TSBSAMLIDPStage idpsChallengeSent = TSBSAMLIDPStage.idpsChallengeSent;
    public const TSBSAMLIDPStage idpsCredentialsRecv = TSBSAMLIDPStage.idpsCredentialsRecv;
    public const TSBSAMLIDPStage idpsResponseSent = TSBSAMLIDPStage.idpsResponseSent;
    public const TSBSAMLIDPStage idpsLoggedIn = TSBSAMLIDPStage.idpsLoggedIn;
    public const TSBSAMLIDPStage idpsLogoutRequestRecv = TSBSAMLIDPStage.idpsLogoutRequestRecv;
    public const TSBSAMLIDPStage idpsLogoutResponseSent = TSBSAMLIDPStage.idpsLogoutResponseSent;
    public const TSBSAMLIDPStage idpsArtifactResolveRecv = TSBSAMLIDPStage.idpsArtifactResolveRecv;
    public const TSBSAMLIDPStage idpsArtifactResponseSent = TSBSAMLIDPStage.idpsArtifactResponseSent;
    public const TSBSAMLIDPStage idpsAttributeQueryRecv = TSBSAMLIDPStage.idpsAttributeQueryRecv;
    public const TSBSAMLIDPStage idpsAttributeResponseSent = TSBSAMLIDPStage.idpsAttributeResponseSent;
    public const TSBSAMLIDPStage idpsFinish = TSBSAMLIDPStage.idpsFinish;
    public const int idcoMicrosoft = 1;
    public const int idcoGoogleNoLogout = 2;
    /// <summary>
    /// The message strings below are plain text with no format placeholders, so they can be passed
    /// to the error constructors as complete messages.
    /// </summary>
    internal const string SServerName = "SecureBlackbox SAML IDP";
    internal const string SNoSessionManager = "SessionManager property is not assigned";
    internal const string SWrongBinding = "Wrong binding type";
    internal const string SNoEndpointToSendResponse = "Can't find endpoint to send response to";
    internal const string SNoArtifactStorage = "ArtifactStorage property is not assigned";
    internal const string SNoAuthSource = "AuthSource property is not assigned";
    internal const string SIdentTypeNotSupported = "Identifier type if not supported by the storage";
    internal const string SInternalError = "Internal error";
    internal const string SAuthnContextClassRefIsNotPassive = "This AuthnContextClassRef value is not for passive authentication";
    internal const string SSPNotFound = "Failed to find SP in known list";
    /// <summary>
    /// The %URL% token sits inside the form's action attribute and is left unreplaced here; the
    /// form posts two fields, named login and password.
    /// </summary>
    internal const string SAuthFormTemplate = "<html><head><title>SecureBlackbox SAML Login</title></head><body><center><h1>Enter login credentials</h1><form action=\"%URL%\" method=\"post\">Login:<br/><input type=\"text\" name=\"login\"/><br/>Password:<br/><input type=\"password\" name=\"password\"/><br/><input type=\"submit\" value=\"Login\"/></form></center></body></html>";
    internal const string SIDPSSOPageContent = "<html><head><title>SecureBlackbox SAML IdP</title></head><body>IDP SSO stub page</body></html>";
    internal static string URLExtractPath(string URL)
    {
        string Protocol = SBStrUtils.__Global.EmptyString;
        string UserName = SBStrUtils.__Global.EmptyString;
        string Password = SBStrUtils.__Global.EmptyString;
        string Host = SBStrUtils.__Global.EmptyString;
        ushort Port = 0;
        string Path = SBStrUtils.__Global.EmptyString;
        string Query = SBStrUtils.__Global.EmptyString;
        string Fragment = SBStrUtils.__Global.EmptyString;
        try 
        {
            // Null, empty and any string not starting with '/' are all sent to ParseURL; only a
            // leading '/' skips parsing.
            if ((((URL != null) ? URL.Length : 0) <= 0 ? true : URL[0] != '/'))
            {
                SBStrUtils.__Global.ParseURL(URL, true, ref Protocol, ref UserName, ref Password, ref Host, ref Port, ref Path, ref Query, ref Fragment);
            }
            else
            {
                // A relative path is not parsed, so any query or fragment stays in the returned
                // string.
                Path = URL;
            }

            // The return value is taken before the finally block runs, so releasing Path below
            // does not change what the caller receives.
            return Path;
        }
        finally
        {
            // Every local filled by ParseURL is released here, whether parsing succeeded or threw.
            SBUtils.__Global.ReleaseString(ref Protocol);
            SBUtils.__Global.ReleaseString(ref UserName);
            SBUtils.__Global.ReleaseString(ref Password);
            SBUtils.__Global.ReleaseString(ref Host);
            SBUtils.__Global.ReleaseString(ref Path);
            SBUtils.__Global.ReleaseString(ref Query);
            SBUtils.__Global.ReleaseString(ref Fragment);
        }

    }
    
}

public class Unit : __Global
{
    public Unit()
        : base()
    {
    }
}
}
