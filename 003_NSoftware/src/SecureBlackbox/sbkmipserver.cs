/*
 * Wraps an inner KMIP simple server as a configurable component. Properties and config settings
 * are either stored here or passed straight to the inner server, and Start builds the encoder,
 * certificate storage and settings the inner server needs before it begins listening. Each inner
 * server event goes to a protected Do handler, which converts the arguments into plain strings,
 * ints and one-element arrays, forwards them to the outer KMIPServer owner through its Fire
 * methods, and copies changed values back. The certificate generation handlers share per-client
 * slots in FGeneratedCerts and FCertReqs keyed by client number: a handler fills the slot and
 * fires the outer event, during which user code can read or replace the slot through
 * GetClientCert, SetClientCert and GetClientCertRequest; the handler then reads the slot back and
 * empties it. The class info singleton at the end lets the component registry create instances by
 * type.
 */
using System;

using SBKMIPCommon;
using SBKMIPSimpleServer;
using SBKMIPMessageEncoding;
using SBKMIPMessageJSONEncoding;
using SBKMIPMessageXMLEncoding;
using SBPKCS10;
using SBX509Ext;
using SBCustomCertStorage;

namespace SecureBlackbox
{

[SBComponent("KMIPServer", 4867, "")]
public class TElKMIPServer : TElComponentImpl
{

/// <summary>
/// Multicast delegate lists maintained by the On event accessors near the end. The Do handlers
/// forward through FOutterServer rather than through these fields.
/// </summary>
protected TSBKMIPAuthAttemptEvent FOnAuthAttempt;
protected TSBKMIPRequestEvent FOnRequest;
protected TSBKMIPDestroyActionEvent FOnDestroyAction;
protected TSBKMIPBeforeGenerateKeyEvent FOnBeforeGenerateKey;
protected TSBKMIPBeforeGenerateCertEvent FOnBeforeGenerateCert;
protected TSBKMIPAfterGenerateKeyEvent FOnAfterGenerateKey;
protected TSBKMIPAfterGenerateCertEvent FOnAfterGenerateCert;
/// <summary>
/// Owner that receives every Fire call. The constructor sets it only when the owner is a
/// KMIPServer, and while it is null each Do handler skips its forwarding.
/// </summary>
protected KMIPServer FOutterServer;
/// <summary>
/// Inner protocol server. Most boolean properties read and write it directly, and Active reports
/// its state.
/// </summary>
protected TElKMIPSimpleServer FServer;
/// <summary>
/// Message encoder chosen by EncoderType. It is rebuilt on every Start, and Destroy frees it when
/// one exists.
/// </summary>
protected TElKMIPEncoder FEncoder;
protected int FPort;
protected int FEncoderType;
protected string FStorageFileName;
/// <summary>
/// Owned copy made by SetCACertificate. Start passes its native certificate to the inner server, or
/// null when unset.
/// </summary>
protected TSBClientServerCert FCACertificate;
protected TSBClientServerCert FGeneratedCert;
protected TSBClientServerCertRequest FCertRequest;
/// <summary>
/// Per-client slots keyed by client number. The certificate generation handlers fill them only for
/// the duration of the outer event.
/// </summary>
protected TSBClientServerCerts FGeneratedCerts;
protected TSBClientCertRequests FCertReqs;
/// <summary>
/// FUsers is the internal list that authentication searches. FUsersRef is what the Users getter
/// returns: either FUsers itself, or null after Users was set to null.
/// </summary>
protected TSBUserList FUsers;
protected TSBUserList FUsersRef;
/// <summary>
/// Same pairing as FUsers and FUsersRef. FCertStorage holds the copied certificates that Start
/// loads into FStorage.
/// </summary>
protected TSBCertificateList FCertStorage;
protected TSBCertificateList FCertStorageRef;
/// <summary>
/// Memory storage that Start creates from FCertStorage and hands to the inner server, and that Stop
/// frees again.
/// </summary>
protected TElMemoryCertStorage FStorage;
protected int FMajorProtocolVersion;
protected int FMinorProtocolVersion;
/// <summary>
/// Owned settings objects exposed read-only; Start applies them to the inner server through
/// ConfigureServerSettings.
/// </summary>
protected TSBSocketSettings FSocketSettings;
protected TSBTLSSettings FTLSSettings;
protected TSBKMIPServerExternalCrypto FExternalCrypto;
protected bool FDualStack;

/// <summary>
/// Forwards inner server errors to the outer owner with error code 0.
/// </summary>
protected void DoError(string Details )
{
    if ( FOutterServer != null)
        FOutterServer.FireError(0, Details);
}

/// <summary>
/// Forwards a request notification, naming the user by the first password credential; with null or
/// password-free credentials the user name stays empty. RequestAccepted is wrapped in a one-element
/// array so the outer handler can change it, and the array value is then copied back into the ref
/// parameter.
/// </summary>
protected void DoRequest(object Sender, long ClientNumber, int PayloadType, TElKMIPCredentialList Credentials, ref bool RequestAccepted )
{
    int i = 0;
    
    string UserName = "";
    
    if ( Credentials != null )
    {
        for (i = 0; i < Credentials.Count; i++)
        {
            if ( Credentials[i] is TElKMIPPasswordCredential)
            {
                UserName = ((TElKMIPPasswordCredential) (Credentials[i])).Username;
                break;
            }
        }
    }

    if ( FOutterServer != null)
    {
        bool[] RequestAccepted_ = SBImplUtils.BoolWrap(RequestAccepted);
        FOutterServer.FireRequest(ClientNumber, SBKMIPServerUtils.PayloadTypeFromInt(PayloadType), UserName, RequestAccepted_);
        RequestAccepted = SBImplUtils.BoolUnwrap(RequestAccepted_);
    }
}

/// <summary>
/// Lets the outer handler veto a destroy action. The object type and attribute name ints are
/// converted before firing, and ActionAllowed travels in and out through a one-element array.
/// </summary>
protected void DoDestroyAction(object Sender, long ClientNumber, string UniqueIdentifier, int ObjectType, int AttributeName, ref bool ActionAllowed )
{
    if ( FOutterServer != null)
    {
        bool[] ActionAllowed_ = SBImplUtils.BoolWrap(ActionAllowed);
        FOutterServer.FireDestroyAction(ClientNumber, UniqueIdentifier, SBKMIPServerUtils.ConvertEnumValue(ObjectType), SBKMIPServerUtils.ConvertEnumValue(AttributeName), ActionAllowed_);
        ActionAllowed = SBImplUtils.BoolUnwrap(ActionAllowed_);
    }
}

/// <summary>
/// Decides authentication in two stages. First it takes the username and password of the first
/// password credential and looks the name up in the internal FUsers list; on a match the stored
/// user checks the password and sets Accepted, and without a match Accepted keeps the value the
/// inner server passed in. Then the outer handler sees the user name, password and current decision
/// and may overwrite it. Example: user a is listed with password p and the client sends a with q,
/// so Accepted becomes false and stays false unless the handler sets it to true.
/// </summary>
protected void DoAuthAttempt(object Sender, long ClientNumber, TElKMIPCredentialList Credentials, ref bool Accepted )
{
    int i = 0;
    
    string UserName = "";
    
    string Password = "";
    
    for (i = 0; i < Credentials.Count; i++)
    {
        if ( Credentials[i] is TElKMIPPasswordCredential)
        {
            UserName = ((TElKMIPPasswordCredential) (Credentials[i])).Username;
            Password = ((TElKMIPPasswordCredential) (Credentials[i])).Password;
            break;
        }
    }

    // The loop stops at the first matching entry, so with duplicate user names only the earliest
    // one decides.
    for (i = 0; i < FUsers.Count; i++)
    {
        if ( SBStrUtils.__Global.StringEquals(FUsers[i].Username, UserName, true))
        {
            Accepted = FUsers[i].NativeUser.IsValidPassword(Password);
            break;
        }
    }

    // Runs even when no user matched, so the handler can accept names absent from the list.
    if ( FOutterServer != null)
    {
        bool[] Accepted_ = SBImplUtils.BoolWrap(Accepted);
        FOutterServer.FireAuthAttempt(ClientNumber, UserName, Password, Accepted_);
        Accepted = SBImplUtils.BoolUnwrap(Accepted_);
    }

}

/// <summary>
/// Exposes the key generation parameters to the outer handler as an algorithm name, a length and a
/// curve name. Afterwards it converts whatever the handler left back into the ints the inner server
/// uses, so values pass through the string conversions both ways even when the handler changes
/// nothing.
/// </summary>
protected void DoBeforeGenerateKey(object Sender, long ClientNumber, ref int Algorithm, ref int Length, ref int EllipticCurve )
{
    if ( FOutterServer != null)
    {
        string[] Algorithm_ = SBImplUtils.StrWrap(SBKMIPKeyCertTools.PublicKeyAlgorithmToString(Algorithm));
        int[] Length_ = SBImplUtils.IntWrap(Length);
        string[] EllipticCurve_ = SBImplUtils.StrWrap(SBKMIPKeyCertTools.CurveToString(EllipticCurve));
        
        FOutterServer.FireBeforeGenerateKey(ClientNumber, Algorithm_, Length_, EllipticCurve_);
        Algorithm = SBKMIPKeyCertTools.StringToPublicKeyAlgorithm(SBImplUtils.StrUnwrap(Algorithm_));
        Length = SBImplUtils.IntUnwrap(Length_);

        EllipticCurve = SBKMIPKeyCertTools.StringToCurve(SBImplUtils.StrUnwrap(EllipticCurve_));
    }

}

/// <summary>
/// Gives the outer handler a chance to edit a certificate before the inner server issues it.
/// Selected fields of RequestedCert are copied into a TSBClientServerCert stored in the client's
/// FGeneratedCerts slot, and the request is copied into FCertReqs. After the event, the slot
/// content, possibly replaced via SetClientCert, is written back onto RequestedCert. Multi-valued
/// extensions travel as '|'-joined strings, and the finally block empties both slots so nothing
/// outlives the event. Without an outer owner, RequestedCert is left untouched.
/// </summary>
protected void DoBeforeGenerateCert(object Sender, long ClientNumber, SBX509Ex.TElX509CertificateEx RequestedCert, TElCertificateRequest CertRequest )
{
    if ( FOutterServer != null)
    {
        int i = 0;
        
        int j = 0;
        
        string Location = "";
        TElDistributionPoint DistributionPoint;
        
        TElGeneralName GeneralName;
        TElAccessDescription AccessDescription;
        object ObjectToDestroy;

        if ( RequestedCert != null )
        {
            // The local object is released in finally whether or not SetProps throws.
            TSBClientServerCert Cert = new TSBClientServerCert();
            try
            {
                Cert.SerialNumber = RequestedCert.SerialNumber;
                Cert.SubjectRDN = RequestedCert.SubjectRDN.SaveToDNString();
                Cert.SubjectKeyID = RequestedCert.Extensions.SubjectKeyIdentifier.KeyIdentifier;
                Cert.HashAlgorithm =  SBKMIPKeyCertTools.THashAlgorithmToString(RequestedCert.PreferredHashAlgorithm);
                Cert.KeyUsage =  SBKMIPKeyCertTools.KeyUsageFromElements(RequestedCert.Extensions);
                
                // Each usable location of each distribution point is appended with a trailing '|',
                // and the last character is cut at the end. Example: names X and Y give "X|Y|" and
                // then "X|Y". Names of other types yield an empty location and are skipped.
                string CRLUrls = "";
                // The 4096 bit of Extensions.Included guards the CRL distribution points here, and
                // the write-back below sets or clears it.
                if ( ((4096 & RequestedCert.Extensions.Included) == 4096) )
                {
                    for (i = 0; i < RequestedCert.Extensions.CRLDistributionPoints.Count; i++)
                    {
                        DistributionPoint = RequestedCert.Extensions.CRLDistributionPoints[i];
                        for (j = 0; j < DistributionPoint.Name.Count; j++)
                        {
                            GeneralName = DistributionPoint.Name[j];
                            switch (GeneralName.NameType)
                            {
                                case TSBGeneralName.gnDNSName:
                                    Location = GeneralName.DNSName;
                                    break;
                                case TSBGeneralName.gnUniformResourceIdentifier:
                                    Location = GeneralName.UniformResourceIdentifier;
                                    break;
                                case TSBGeneralName.gnIPAddress:
                                    Location = GeneralName.IpAddress;
                                    break;
                                default:
                                    Location = "";
                                    break;
                            }

                            if ( Location != null && Location.Length > 0)
                                CRLUrls = CRLUrls + Location + "|";
                        }
                    }

                    if ( CRLUrls.Length > 0)
                        CRLUrls = SBStrUtils.__Global.StringSubstring(CRLUrls, 0, CRLUrls.Length - 1);
                }

                Cert.CRLDistributionPoints = CRLUrls;
                
                string OCSPURLs = "";
                // Same pattern for the 8192 bit and the authority information access list. Only
                // entries whose access method equals the OCSP method OID contribute.
                if ( ((8192 & RequestedCert.Extensions.Included) == 8192) )
                {
                    for (i = 0; i < RequestedCert.Extensions.AuthorityInformationAccess.Count; i++)
                    {
                        if ( SBUtils.__Global.CompareContent(RequestedCert.Extensions.AuthorityInformationAccess[i].AccessMethod, SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP))
                        {
                            AccessDescription = RequestedCert.Extensions.AuthorityInformationAccess[i];
                            if ( AccessDescription.AccessLocation.NameType == TSBGeneralName.gnDNSName)
                                Location = AccessDescription.AccessLocation.DNSName;
                            else if ( AccessDescription.AccessLocation.NameType == TSBGeneralName.gnUniformResourceIdentifier)
                                Location = AccessDescription.AccessLocation.UniformResourceIdentifier;
                            else if ( AccessDescription.AccessLocation.NameType == TSBGeneralName.gnIPAddress)
                                Location = AccessDescription.AccessLocation.IpAddress;
                            else
                                Location = "";
                            if ( Location != null && Location.Length > 0)
                                OCSPURLs = OCSPURLs + Location + "|";
                        }
                    }

                    if ( OCSPURLs.Length > 0)
                        OCSPURLs = SBStrUtils.__Global.StringSubstring(OCSPURLs, 0, OCSPURLs.Length - 1);
                }

                Cert.OCSPLocations = OCSPURLs;
                
                string CertPolicyIDs = "";
                // Policy OIDs are turned into text form and '|'-joined. The 16 bit gates this
                // extension here and on write-back.
                if ( ((16 & RequestedCert.Extensions.Included) == 16) )
                {
                    for (i = 0; i < RequestedCert.Extensions.CertificatePolicies.Count; i++)
                        CertPolicyIDs = CertPolicyIDs + SBStrUtils.__Global.OIDToStr(RequestedCert.Extensions.CertificatePolicies[i].PolicyIdentifier) + "|";

                    if ( CertPolicyIDs.Length > 0)
                        CertPolicyIDs = SBStrUtils.__Global.StringSubstring(CertPolicyIDs, 0, CertPolicyIDs.Length - 1);
                }

                Cert.PolicyIDs = CertPolicyIDs;
                // Validity dates travel as Unix times and are converted back after the event.
                Cert.ValidFrom = SBImplUtils.DateTimeToUnixTime(RequestedCert.ValidFrom);
                Cert.ValidTo = SBImplUtils.DateTimeToUnixTime(RequestedCert.ValidTo);

                FGeneratedCerts.SetProps(ClientNumber, Cert);
            }
            finally
            {
                ObjectToDestroy = Cert;
                SBImplUtils.FreeAndNil(ref ObjectToDestroy);
                Cert = (TSBClientServerCert) ObjectToDestroy;
            }

        }

        if ( CertRequest != null )
        {
            TSBClientServerCertRequest CertRequestCopy = new TSBClientServerCertRequest();
            try
            {
                // The request is copied into a fresh wrapper, so the slot holds its own object
                // rather than the inner server's request.
                CertRequestCopy.NativeRequest.Assign(CertRequest);

                FCertReqs.SetProps(ClientNumber, CertRequestCopy);
            }
            finally
            {
                ObjectToDestroy = CertRequestCopy;
                SBImplUtils.FreeAndNil(ref ObjectToDestroy);
                CertRequestCopy = (TSBClientServerCertRequest) ObjectToDestroy;
            }

        }

        // The try makes sure the slots are emptied even if the outer handler throws.
        try
        {
            FOutterServer.FireBeforeGenerateCert(ClientNumber);
            
            if ( RequestedCert != null )
            {
                // Reads whatever the slot holds after the event. If the handler left it empty, a
                // null result leaves RequestedCert as it was.
                TSBClientServerCert Cert = FGeneratedCerts.GetProps(ClientNumber);
                if ( Cert != null )
                {
                    RequestedCert.SerialNumber = Cert.SerialNumber;
                    RequestedCert.SubjectRDN.LoadFromDNString(Cert.SubjectRDN, true);

                    // An empty key ID clears the 2 bit. Otherwise the bit is set and a cloned
                    // buffer is stored, so the slot's bytes are not shared with the certificate.
                    if ( Cert.SubjectKeyID == null || Cert.SubjectKeyID.Length == 0)
                        RequestedCert.Extensions.Included = RequestedCert.Extensions.Included & ~2;
                    else
                    {
                        RequestedCert.Extensions.Included |= 2;
                        RequestedCert.Extensions.SubjectKeyIdentifier.KeyIdentifier = SBBufferUtils.CloneBuffer(Cert.SubjectKeyID);
                    }

                    RequestedCert.PreferredHashAlgorithm = SBKMIPKeyCertTools.StringToHashAlgorithm(Cert.HashAlgorithm);
                    SBKMIPKeyCertTools.KeyUsageToElements(Cert.KeyUsage, RequestedCert.Extensions);
                    string CRLUrls = Cert.CRLDistributionPoints;
                    if ( CRLUrls == null || CRLUrls.Length == 0)
                        RequestedCert.Extensions.Included = RequestedCert.Extensions.Included & ~4096;
                    else
                    {
                        // Each piece becomes its own distribution point with exactly one name,
                        // always of URI type, whatever name type it had when read. Example: "X|Y"
                        // yields two points naming X and Y. If splitting gives no pieces, the
                        // extension bit is cleared instead.
                        string[] CRLUrlsList = SBStrUtils.__Global.StringSplit(CRLUrls, '|', true);
                        if ( CRLUrlsList != null && CRLUrlsList.Length > 0)
                        {
                            RequestedCert.Extensions.Included |= 4096;
                            RequestedCert.Extensions.CRLDistributionPoints.Count = CRLUrlsList != null ? CRLUrlsList.Length : 0;
                            if ( CRLUrlsList != null )
                            {
                                for (i = 0; i <= (CRLUrlsList.Length) - (1); i++)
                                {
                                    DistributionPoint = RequestedCert.Extensions.CRLDistributionPoints[i];
                                    DistributionPoint.Included = 1;
                                    DistributionPoint.Name.Clear();
                                    DistributionPoint.Name.Add();
                                    DistributionPoint.Name[0].NameType = TSBGeneralName.gnUniformResourceIdentifier;
                                    DistributionPoint.Name[0].UniformResourceIdentifier = CRLUrlsList[i];
                                }
                            }

                        }
                        else
                            RequestedCert.Extensions.Included = RequestedCert.Extensions.Included & ~4096;
                    }

                    string OCSPURLs = Cert.OCSPLocations;
                    if ( OCSPURLs == null || OCSPURLs.Length == 0)
                        RequestedCert.Extensions.Included = RequestedCert.Extensions.Included & ~8192;
                    else
                    {
                        string[] OCSPURLsList = SBStrUtils.__Global.StringSplit(OCSPURLs, '|', true);
                        if ( OCSPURLsList != null && OCSPURLsList.Length > 0)
                        {
                            RequestedCert.Extensions.Included |= 8192;
                            // The list count is first resized to the number of pieces. Each OCSP
                            // location then becomes one access description with the OCSP method
                            // OID and a URI location.
                            RequestedCert.Extensions.AuthorityInformationAccess.Count = OCSPURLsList != null ? OCSPURLsList.Length : 0;
                            if ( OCSPURLsList != null )
                            {
                                for (i = 0; i <= (OCSPURLsList.Length) - (1); i++)
                                {
                                    AccessDescription = RequestedCert.Extensions.AuthorityInformationAccess[i];
                                    AccessDescription.AccessMethod = (byte[]) SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP;
                                    AccessDescription.AccessLocation.NameType = TSBGeneralName.gnUniformResourceIdentifier;
                                    AccessDescription.AccessLocation.UniformResourceIdentifier = OCSPURLsList[i];
                                }
                            }

                        }
                        else
                            RequestedCert.Extensions.Included = RequestedCert.Extensions.Included & ~8192;
                    }

                    string CertPolicyIDs = Cert.PolicyIDs;
                    if ( CertPolicyIDs == null || CertPolicyIDs.Length == 0)
                        RequestedCert.Extensions.Included = RequestedCert.Extensions.Included & ~16;
                    else
                    {
                        string[] CertPolicyIDsList = SBStrUtils.__Global.StringSplit(CertPolicyIDs, '|', true);
                        if ( CertPolicyIDsList != null && CertPolicyIDsList.Length > 0)
                        {
                            RequestedCert.Extensions.Included |= 16;
                            // Count is set before the loop so indexes 0 through count-1 exist.
                            // Each piece is parsed back into an OID.
                            RequestedCert.Extensions.CertificatePolicies.Count = CertPolicyIDsList != null ? CertPolicyIDsList.Length : 0;
                            if ( CertPolicyIDsList != null )
                            {
                                for (i = 0; i <= (CertPolicyIDsList.Length) - (1); i++)
                                    RequestedCert.Extensions.CertificatePolicies[i].PolicyIdentifier = SBStrUtils.__Global.StrToOID(CertPolicyIDsList[i]);
                            }

                        }
                        else
                            RequestedCert.Extensions.Included = RequestedCert.Extensions.Included & ~16;
                    }

                    RequestedCert.ValidFrom = SBImplUtils.UnixTimeToDateTime(Cert.ValidFrom);
                    RequestedCert.ValidTo = SBImplUtils.UnixTimeToDateTime(Cert.ValidTo);
                }

            }


        }
        finally
        {
            // FCertReqs is only unset when a request was stored above.
            FGeneratedCerts.UnsetProps(ClientNumber);
            if ( CertRequest != null )
                FCertReqs.UnsetProps(ClientNumber);
        }
    }

}

/// <summary>
/// Forwards the new key's identifier; the key material itself is not passed on.
/// </summary>
protected void DoAfterGenerateKey(object Sender, long ClientNumber, string UniqueIdentifier, SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial )
{
    if ( FOutterServer != null)
        FOutterServer.FireAfterGenerateKey(ClientNumber, UniqueIdentifier);
}

/// <summary>
/// Makes the freshly issued certificate readable from the outer handler. A clone goes into the
/// client's FGeneratedCerts slot, the event fires with the OCSP stapling nonce, and the slot is
/// emptied in finally even if the handler throws. With a null certificate the slot is not filled
/// before the event.
/// </summary>
protected void DoAfterGenerateCert(object Sender, long ClientNumber, string OCSPStaplingNonce, SBX509.TElX509Certificate GeneratedCert )
{
    if ( FOutterServer != null)
    {
        if ( GeneratedCert != null )
        {
            TSBClientServerCert Cert = new TSBClientServerCert();
            try
            {
                GeneratedCert.Clone(Cert.NativeCertificate, true);

                FGeneratedCerts.SetProps(ClientNumber, Cert);
            }
            finally
            {
                object ObjectToDestroy = Cert;
                SBImplUtils.FreeAndNil(ref ObjectToDestroy);
                Cert = (TSBClientServerCert) ObjectToDestroy;
            }
        }

        try
        {
            FOutterServer.FireAfterGenerateCert(ClientNumber, OCSPStaplingNonce);
        }
        finally
        {
            FGeneratedCerts.UnsetProps(ClientNumber);
        }
    }

}

public int GetPort()
{
    return FPort;
}

public void SetPort(int Value)
{
    FPort = Value;
}

public int GetEncoderType()
{
    return FEncoderType;
}

/// <summary>
/// Accepts only 0, 1 and 2, the values Start's switch maps to the TTLV, XML and JSON encoders. Any
/// other value raises an error and leaves the old type in place.
/// </summary>
public void SetEncoderType(int Value)
{
    if ( Value >= 0 && Value <= 2)
        FEncoderType = Value;
    else
        SBImplUtils.RaiseError(0x100004, "Unsupported encoder type");
}

public string GetStorageFileName()
{
    return FStorageFileName;
}

public void SetStorageFileName(string Value)
{
    FStorageFileName = Value;
}

public TSBUserList GetUsers()
{
    return FUsersRef;
}

/// <summary>
/// Copies the given list into the internal FUsers instead of keeping the caller's object, so later
/// changes to the caller's list do not reach authentication. Passing the list the getter returned
/// does nothing. Passing null clears FUsers and makes the getter return null.
/// </summary>
public void SetUsers(TSBUserList Value)
{
    if ( !object.ReferenceEquals(Value, FUsersRef))
    {
        if ( Value != null )
        {
            FUsers.Assign(Value);
            FUsersRef = FUsers;
        }
        else
        {
            FUsers.Clear();
            FUsersRef = null;
        }
    }
}

public TSBClientServerCert GetCACertificate()
{
    return FCACertificate;
}

/// <summary>
/// Replaces the held CA certificate with a private copy made by Assign. The previous copy is freed
/// first, and the field is forced to null in finally so a failing free still leaves no stale
/// reference. Passing null simply removes the certificate.
/// </summary>
public void SetCACertificate(TSBClientServerCert Value)
{
    if ( !object.ReferenceEquals(Value, FCACertificate))
    {
        if ( FCACertificate != null )
        {
            try
            {
                object ObjectToDestroy = FCACertificate;
                SBImplUtils.FreeAndNil(ref ObjectToDestroy);
                FCACertificate = (TSBClientServerCert) ObjectToDestroy;
            }
            finally
            {
                FCACertificate = null;
            }
        }

        if ( Value != null )
        {
            FCACertificate = new TSBClientServerCert();
            FCACertificate.Assign(Value);
        }

    }
}

public TSBCertificateList GetCertStorage()
{
    return FCertStorageRef;
}

/// <summary>
/// Same copy semantics as SetUsers; the copied list is what Start loads into the memory storage.
/// </summary>
public void SetCertStorage(TSBCertificateList Value)
{
    if ( !object.ReferenceEquals(Value, FCertStorageRef))
    {
        if ( Value != null )
        {
            FCertStorage.Assign(Value);
            FCertStorageRef = FCertStorage;
        }
        else
        {
            FCertStorage.Clear();
            FCertStorageRef = null;
        }
    }
}

public TSBClientServerCert GetGeneratedCert()
{
    return FGeneratedCert;
}

/// <summary>
/// Same replace-with-copy steps as SetCACertificate. Event handlers set this property and then call
/// SetClientCert to move it into the client's slot.
/// </summary>
public void SetGeneratedCert(TSBClientServerCert Value)
{
    if ( !object.ReferenceEquals(Value, FGeneratedCert))
    {
        if ( FGeneratedCert != null )
        {
            try
            {
                object ObjectToDestroy = FGeneratedCert;
                SBImplUtils.FreeAndNil(ref ObjectToDestroy);
                FGeneratedCert = (TSBClientServerCert) ObjectToDestroy;
            }
            finally
            {
                FGeneratedCert = null;
            }
        }

        if ( Value != null )
        {
            FGeneratedCert = new TSBClientServerCert();
            FGeneratedCert.Assign(Value);
        }

    }
}

/// <summary>
/// Holds the request last fetched by GetClientCertRequest; there is no setter.
/// </summary>
public TSBClientServerCertRequest GetCertificateRequest()
{
    return FCertRequest;
}

/// <summary>
/// Reads the live inner server state rather than a stored flag.
/// </summary>
public bool GetActive()
{
    return FServer.Active;
}

public int GetMajorProtocolVersion()
{
    return FMajorProtocolVersion;
}

public void SetMajorProtocolVersion(int Value)
{
    FMajorProtocolVersion = Value;
}

public int GetMinorProtocolVersion()
{
    return FMinorProtocolVersion;
}

public void SetMinorProtocolVersion(int Value)
{
    FMinorProtocolVersion = Value;
}

public bool GetAuthBasic()
{
    return FServer.AuthBasic;
}

public void SetAuthBasic(bool Value)
{
    FServer.AuthBasic = Value;
}

public bool GetAuthDigest()
{
    return FServer.AuthDigest;
}

public void SetAuthDigest(bool Value)
{
    FServer.AuthDigest = Value;
}

public bool GetSSLMode()
{
    return FServer.SSLMode;
}

public void SetSSLMode(bool Value)
{
    FServer.SSLMode = Value;
}

public bool GetUseChunkedTransfer()
{
    return FServer.UseChunkedTransfer;
}

public void SetUseChunkedTransfer(bool Value)
{
    FServer.UseChunkedTransfer = Value;
}

public bool GetUseCompression()
{
    return FServer.UseCompression;
}

public void SetUseCompression(bool Value)
{
    FServer.UseCompression = Value;
}

public TSBSocketSettings GetSocketSettings()
{
    return FSocketSettings;
}

public TSBTLSSettings GetTLSSettings()
{
    return FTLSSettings;
}

public TSBKMIPServerExternalCrypto GetExternalCrypto()
{
    return FExternalCrypto;
}

public bool GetDualStack()
{
    return FDualStack;
}

public void SetDualStack(bool Value)
{
    FDualStack = Value;
}

/// <summary>
/// Maps config setting names onto the protected config properties, formatting ints and booleans
/// through the class info. Names not listed here fall through to the base component.
/// </summary>
protected override string GetConfigSetting(string Name)
{
    string Result;
    if ( SBStrUtils.__Global.StringEquals(Name, "MajorProtocolVersion", true))
        Result = TKMIPServerClassInfo.Instance.FormatInt((long) MajorProtocolVersion);
    else if ( SBStrUtils.__Global.StringEquals(Name, "MinorProtocolVersion", true))
        Result = TKMIPServerClassInfo.Instance.FormatInt((long) MinorProtocolVersion);
    else if ( SBStrUtils.__Global.StringEquals(Name, "AuthBasic", true))
        Result = TKMIPServerClassInfo.Instance.FormatBool(AuthBasic);
    else if ( SBStrUtils.__Global.StringEquals(Name, "AuthDigest", true))
        Result = TKMIPServerClassInfo.Instance.FormatBool(AuthDigest);
    else if ( SBStrUtils.__Global.StringEquals(Name, "SSLMode", true))
        Result = TKMIPServerClassInfo.Instance.FormatBool(SSLMode);
    else if ( SBStrUtils.__Global.StringEquals(Name, "UseChunkedTransfer", true))
        Result = TKMIPServerClassInfo.Instance.FormatBool(UseChunkedTransfer);
    else if ( SBStrUtils.__Global.StringEquals(Name, "UseCompression", true))
        Result = TKMIPServerClassInfo.Instance.FormatBool(UseCompression);
    else if ( SBStrUtils.__Global.StringEquals(Name, "DualStack", true))
        Result = TKMIPServerClassInfo.Instance.FormatBool(DualStack);
    else
        Result = base.GetConfigSetting(Name);
    return Result;
}

/// <summary>
/// Mirror of GetConfigSetting. The value is parsed with the current property value passed to
/// ParseInt or ParseBool, then assigned through the property, so pass-through settings land on the
/// inner server.
/// </summary>
protected override void SetConfigSetting(string Name, string Value)
{
    if ( SBStrUtils.__Global.StringEquals(Name, "MajorProtocolVersion", true))
        MajorProtocolVersion = TKMIPServerClassInfo.Instance.ParseInt(Value, MajorProtocolVersion);
    else if ( SBStrUtils.__Global.StringEquals(Name, "MinorProtocolVersion", true))
        MinorProtocolVersion = TKMIPServerClassInfo.Instance.ParseInt(Value, MinorProtocolVersion);
    else if ( SBStrUtils.__Global.StringEquals(Name, "AuthBasic", true))
        AuthBasic = TKMIPServerClassInfo.Instance.ParseBool(Value, AuthBasic);
    else if ( SBStrUtils.__Global.StringEquals(Name, "AuthDigest", true))
        AuthDigest = TKMIPServerClassInfo.Instance.ParseBool(Value, AuthDigest);
    else if ( SBStrUtils.__Global.StringEquals(Name, "SSLMode", true))
        SSLMode = TKMIPServerClassInfo.Instance.ParseBool(Value, SSLMode);
    else if ( SBStrUtils.__Global.StringEquals(Name, "UseChunkedTransfer", true))
        UseChunkedTransfer = TKMIPServerClassInfo.Instance.ParseBool(Value, UseChunkedTransfer);
    else if ( SBStrUtils.__Global.StringEquals(Name, "UseCompression", true))
        UseCompression = TKMIPServerClassInfo.Instance.ParseBool(Value, UseCompression);
    else if ( SBStrUtils.__Global.StringEquals(Name, "DualStack", true))
        DualStack = TKMIPServerClassInfo.Instance.ParseBool(Value, DualStack);
    else
        base.SetConfigSetting(Name, Value);
}

/// <summary>
/// Protected config properties, reached only through the string setting methods above.
/// </summary>
[SBConfigProperty]
protected int MajorProtocolVersion {  get { return GetMajorProtocolVersion();} set{  SetMajorProtocolVersion(value);} }

[SBConfigProperty]
protected int MinorProtocolVersion {  get { return GetMinorProtocolVersion();} set{  SetMinorProtocolVersion(value);} }

[SBConfigProperty]
protected bool AuthBasic {  get { return GetAuthBasic();} set{  SetAuthBasic(value);} }

[SBConfigProperty]
protected bool AuthDigest {  get { return GetAuthDigest();} set{  SetAuthDigest(value);} }

[SBConfigProperty]
protected bool SSLMode {  get { return GetSSLMode();} set{  SetSSLMode(value);} }

[SBConfigProperty]
protected bool UseChunkedTransfer {  get { return GetUseChunkedTransfer();} set{  SetUseChunkedTransfer(value);} }

[SBConfigProperty]
protected bool UseCompression {  get { return GetUseCompression();} set{  SetUseCompression(value);} }

[SBConfigProperty]
protected bool DualStack {  get { return GetDualStack();} set{  SetDualStack(value);} }

/// <summary>
/// Builds the owned lists, creates the inner server with no owner and subscribes every Do handler
/// to its events. It then sets defaults: port 5696, encoder type 0, an empty storage file name,
/// protocol version 1.3 and dual stack off. Because the file name starts empty, Start raises an
/// error until it is set. The last step registers with the shared simple server singleton.
/// </summary>
public TElKMIPServer(object AOwner, object ROwner) : base( AOwner,  ROwner)
{
    // Any other owner type leaves FOutterServer null, which silences all forwarding.
    if  (  AOwner is KMIPServer )
    	FOutterServer  = (KMIPServer) AOwner;
    
    FCertStorage = new TSBCertificateList();
    FCertStorageRef = FCertStorage;
    FGeneratedCert = null;
    FCertRequest = null;
    FCACertificate = null;
    FGeneratedCerts = new TSBClientServerCerts();
    FCertReqs = new TSBClientCertRequests();
    FUsers = new TSBUserList();
    FUsersRef = FUsers;
    FServer = new TElKMIPSimpleServer((SBBaseClasses.TSBComponentBase) null);
    FServer.OnError += DoError;
    FServer.OnRequest += DoRequest;
    FServer.OnDestroyAction += DoDestroyAction;
    FServer.OnAuthenticationValidate += DoAuthAttempt;
    FServer.OnBeforeGenerateKey += DoBeforeGenerateKey;
    FServer.OnBeforeGenerateCertificate += DoBeforeGenerateCert;
    FServer.OnAfterGenerateKey += DoAfterGenerateKey;
    FServer.OnAfterGenerateCertificate += DoAfterGenerateCert;
    FPort = 5696;
    FEncoderType = 0;
    FStorageFileName = "";
    FMajorProtocolVersion = 1;
    FMinorProtocolVersion = 3;
    FDualStack = false;
    FSocketSettings =  new TSBSocketSettings();
    FTLSSettings =  new TSBTLSSettings();
    FExternalCrypto =  new TSBKMIPServerExternalCrypto();
    TSBSimpleServer.GetInstance().Register();
}

/// <summary>
/// Runs the base teardown first, then frees each owned object, including the inner server and the
/// current memory storage. The encoder is freed only when Start has created one.
/// </summary>
public override void Destroy()
{
    base.Destroy();
    object ObjectToDestroy = FGeneratedCerts;
    SBImplUtils.FreeAndNil(ref ObjectToDestroy);
    FGeneratedCerts = (TSBClientServerCerts) ObjectToDestroy;
    ObjectToDestroy = FCertReqs;
    SBImplUtils.FreeAndNil(ref ObjectToDestroy);
    FCertReqs = (TSBClientCertRequests) ObjectToDestroy;
    ObjectToDestroy = FUsers;
    SBImplUtils.FreeAndNil(ref ObjectToDestroy);
    FUsers = (TSBUserList) ObjectToDestroy;
    ObjectToDestroy = FCertStorage;
    SBImplUtils.FreeAndNil(ref ObjectToDestroy);
    FCertStorage = (TSBCertificateList) ObjectToDestroy;
    ObjectToDestroy = FStorage;
    SBImplUtils.FreeAndNil(ref ObjectToDestroy);
    FStorage = (TElMemoryCertStorage) ObjectToDestroy;
    ObjectToDestroy = FServer;
    SBImplUtils.FreeAndNil(ref ObjectToDestroy);
    FServer = (TElKMIPSimpleServer) ObjectToDestroy;
    ObjectToDestroy = FSocketSettings;
    SBImplUtils.FreeAndNil(ref ObjectToDestroy);
    FSocketSettings = (TSBSocketSettings) ObjectToDestroy;
    ObjectToDestroy = FTLSSettings;
    SBImplUtils.FreeAndNil(ref ObjectToDestroy);
    FTLSSettings = (TSBTLSSettings) ObjectToDestroy;
    ObjectToDestroy = FExternalCrypto;
    SBImplUtils.FreeAndNil(ref ObjectToDestroy);
    FExternalCrypto = (TSBKMIPServerExternalCrypto) ObjectToDestroy;
    if ( FEncoder != null)
    {
        ObjectToDestroy = FEncoder;
        SBImplUtils.FreeAndNil(ref ObjectToDestroy);
        FEncoder = (TElKMIPEncoder) ObjectToDestroy;
    }

}

/// <summary>
/// Adds the class info singleton to the component registry so instances can be created by type.
/// </summary>
public static void Register()
{
    RegisterClass(TKMIPServerClassInfo.Instance);
}

public static void Unregister()
{
    UnregisterClass(TKMIPServerClassInfo.Instance);
}

[SBMethod("Start")]
public void Start()
{
    
    // Start checks its preconditions first: a storage file name must be set and the server must
    // not already be running.
    if ( SBImplUtils.IsEmptyStr(FStorageFileName) )
        SBImplUtils.RaiseError(0x100002, "The storage filename is empty");

    if ( FServer.Active )
        SBImplUtils.RaiseError(0x100003, "The server is already in active state");

    // Any encoder from a previous run is freed, so a restart picks up the current EncoderType.
    if ( FEncoder != null)
    {
        object ObjectToDestroy = FEncoder;
        SBImplUtils.FreeAndNil(ref ObjectToDestroy);
        FEncoder = (TElKMIPEncoder) ObjectToDestroy;
    }

    // 1 selects XML, 2 selects JSON, and 0 or any other value falls to TTLV.
    switch ( FEncoderType)
    {
        case 1:
            FEncoder = new TElKMIPXMLEncoder();
            break;
        case 2:
            FEncoder = new TElKMIPJSONEncoder();
            break;
        default:
            FEncoder = new TElKMIPTTLVEncoder();
            break;
    }

    FServer.Encoder = FEncoder;

    if ( FCACertificate != null)
        FServer.CACertificate = FCACertificate.NativeCertificate;
    else
        FServer.CACertificate = null;

    // A new memory storage is created and filled from FCertStorage at this point in each Start.
    FStorage = new TElMemoryCertStorage((SBBaseClasses.Component) null);
    SBCertListUtils.AddCertsToStorage(FCertStorage, FStorage, true);
    FServer.CertStorage = FStorage;
    // Socket, TLS and dual stack settings are applied here, ahead of InitServer and Start.
    SBKMIPServerUtils.ConfigureServerSettings(FServer, SocketSettings, TLSSettings);
    FServer.DualStack = DualStack;
    // InitServer receives the storage file name and the major and minor protocol versions before
    // Start opens FPort.
    FServer.InitServer(FStorageFileName, FMajorProtocolVersion, FMinorProtocolVersion, null);

    FServer.Start(FPort);
}

[SBMethod("Stop")]
public void Stop()
{
    
    // Stop on an inactive server does nothing. The memory storage is freed only after the inner
    // server has stopped, and any exception from either step goes to SBError.HandleException with
    // a fixed message.
    if ( FServer.Active )
    {
        try
        {
            FServer.Stop();

            object ObjectToDestroy = FStorage;
            SBImplUtils.FreeAndNil(ref ObjectToDestroy);
            FStorage = (TElMemoryCertStorage) ObjectToDestroy;
        }
        catch ( System.Exception E )
        {
            SBError.HandleException(E, "Failed to stop the server");
        }
    }

}

/// <summary>
/// These three methods are meant for outer event handlers: they move data between a client's slot
/// and the GeneratedCert or CertificateRequest property. The slots are filled only while a
/// certificate generation event is being fired.
/// </summary>
[SBMethod("GetClientCert")]
public void GetClientCert(long ClientNumber)
{
    // Stores the slot object itself in FGeneratedCert, not a copy like the one SetGeneratedCert
    // makes.
    FGeneratedCert = FGeneratedCerts.GetProps(ClientNumber);
}

[SBMethod("SetClientCert")]
public void SetClientCert(long ClientNumber)
{
    // Puts the current GeneratedCert into the slot that DoBeforeGenerateCert reads back after the
    // event.
    FGeneratedCerts.SetProps(ClientNumber, FGeneratedCert);
}

[SBMethod("GetClientCertRequest")]
public void GetClientCertRequest(long ClientNumber)
{
    FCertRequest = FCertReqs.GetProps(ClientNumber);
}

public int Port
{
	get { return GetPort(); }
    set { SetPort(value); }
}

/// <summary>
/// Also exposed under the alias KMIPEncoderType.
/// </summary>
[SBPropertyAlias("KMIPEncoderType")]
public int EncoderType
{
	get { return GetEncoderType(); }
    set { SetEncoderType(value); }
}

public string StorageFileName
{
	get { return GetStorageFileName(); }
    set { SetStorageFileName(value); }
}

public TSBUserList Users
{
	get { return GetUsers(); }
    set { SetUsers(value); }
}

public TSBClientServerCert CACertificate
{
	get { return GetCACertificate(); }
    set { SetCACertificate(value); }
}

public TSBCertificateList CertStorage
{
	get { return GetCertStorage(); }
    set { SetCertStorage(value); }
}

public TSBClientServerCert GeneratedCert
{
	get { return GetGeneratedCert(); }
    set { SetGeneratedCert(value); }
}

public TSBClientServerCertRequest CertificateRequest
{
	get { return GetCertificateRequest(); }
}

public bool Active
{
	get { return GetActive(); }
}

public TSBSocketSettings SocketSettings
{
	get { return GetSocketSettings(); }
}

public TSBTLSSettings TLSSettings
{
	get { return GetTLSSettings(); }
}

public TSBKMIPServerExternalCrypto ExternalCrypto
{
	get { return GetExternalCrypto(); }
}

/// <summary>
/// The event accessors combine and remove delegates on the matching FOn field.
/// </summary>
[SBEvent("AuthAttempt")]
public event TSBKMIPAuthAttemptEvent OnAuthAttempt
{
    add { FOnAuthAttempt = (TSBKMIPAuthAttemptEvent) Delegate.Combine(FOnAuthAttempt, value); }
    remove { FOnAuthAttempt = (TSBKMIPAuthAttemptEvent) Delegate.Remove(FOnAuthAttempt, value); }
}

[SBEvent("Request")]
public event TSBKMIPRequestEvent OnRequest
{
    add { FOnRequest = (TSBKMIPRequestEvent) Delegate.Combine(FOnRequest, value); }
    remove { FOnRequest = (TSBKMIPRequestEvent) Delegate.Remove(FOnRequest, value); }
}

[SBEvent("DestroyAction")]
public event TSBKMIPDestroyActionEvent OnDestroyAction
{
    add { FOnDestroyAction = (TSBKMIPDestroyActionEvent) Delegate.Combine(FOnDestroyAction, value); }
    remove { FOnDestroyAction = (TSBKMIPDestroyActionEvent) Delegate.Remove(FOnDestroyAction, value); }
}

[SBEvent("BeforeGenerateKey")]
public event TSBKMIPBeforeGenerateKeyEvent OnBeforeGenerateKey
{
    add { FOnBeforeGenerateKey = (TSBKMIPBeforeGenerateKeyEvent) Delegate.Combine(FOnBeforeGenerateKey, value); }
    remove { FOnBeforeGenerateKey = (TSBKMIPBeforeGenerateKeyEvent) Delegate.Remove(FOnBeforeGenerateKey, value); }
}

[SBEvent("BeforeGenerateCert")]
public event TSBKMIPBeforeGenerateCertEvent OnBeforeGenerateCert
{
    add { FOnBeforeGenerateCert = (TSBKMIPBeforeGenerateCertEvent) Delegate.Combine(FOnBeforeGenerateCert, value); }
    remove { FOnBeforeGenerateCert = (TSBKMIPBeforeGenerateCertEvent) Delegate.Remove(FOnBeforeGenerateCert, value); }
}

[SBEvent("AfterGenerateKey")]
public event TSBKMIPAfterGenerateKeyEvent OnAfterGenerateKey
{
    add { FOnAfterGenerateKey = (TSBKMIPAfterGenerateKeyEvent) Delegate.Combine(FOnAfterGenerateKey, value); }
    remove { FOnAfterGenerateKey = (TSBKMIPAfterGenerateKeyEvent) Delegate.Remove(FOnAfterGenerateKey, value); }
}

[SBEvent("AfterGenerateCert")]
public event TSBKMIPAfterGenerateCertEvent OnAfterGenerateCert
{
    add { FOnAfterGenerateCert = (TSBKMIPAfterGenerateCertEvent) Delegate.Combine(FOnAfterGenerateCert, value); }
    remove { FOnAfterGenerateCert = (TSBKMIPAfterGenerateCertEvent) Delegate.Remove(FOnAfterGenerateCert, value); }
}

/// <summary>
/// Each instance reports the same class info singleton.
/// </summary>
public override TElObjectImpl.TObjectClassInfo GetClassInfo()
{
    return TKMIPServerClassInfo.Instance;
}

public static void RegisterClass(TElObjectImpl.TObjectClassInfo ClassInfo)
{
    TElObjectImpl.RegisterClass(ClassInfo);
}

public static void UnregisterClass(TElObjectImpl.TObjectClassInfo ClassInfo)
{
    TElObjectImpl.UnregisterClass(ClassInfo);
}

/// <summary>
/// Registry description of the component. Its single instance is built in the static constructor;
/// it creates TElKMIPServer objects and routes Register and Unregister to the component's static
/// methods.
/// </summary>
public class TKMIPServerClassInfo : TElComponentImpl.TComponentClassInfo
{
    public static readonly TKMIPServerClassInfo Instance;

    protected TKMIPServerClassInfo()
    {
    }

    static TKMIPServerClassInfo()
    {
        Instance = new TKMIPServerClassInfo();
    }

    public override System.Type GetClassType()
    {
        return typeof(TElKMIPServer);
    }

    public override object CreateObject(object AOwner, object ROwner)
    {
        return new TElKMIPServer(AOwner, ROwner);
    }

    public override void Register()
    {
        TElKMIPServer.RegisterClass(this);
    }

    public override void Unregister()
    {
        TElKMIPServer.UnregisterClass(this);
    }

}

}

}
