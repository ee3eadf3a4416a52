/*
 * Stores, finds and deletes PGP public keys on an LDAP keyserver, building on the generic LDAP
 * client this class derives from. Each public search, add and remove first calls
 * FindBaseKeyspaceDN. It finds and caches the keyspace DN and the server details, and picks the
 * attribute name that holds key data; later calls reuse these cached values. Searches turn a key
 * ID, an email or a filter object into an LDAP filter, and SearchKey fetches the matching entries
 * and merges their key data into a keyring. Add turns a key into attribute lists with BuildAttrs
 * and tries a replace before creating the entry, while Remove deletes the entry named by the key's
 * 16-character ID.
 */
using System;
using System.IO;
using SBLDAPSKeyserverCommon;
using SBLDAPSClient;
using SBLDAPSCore;
using SBPGPKeys;
using SBAttributes;
using SBConstants;
using SBDumper;
using SBTypes;
using SBUtils;
using SBPGPUtils;
using SBStrUtils;
using SBX509;
using SBUniTypes;
using SBBaseClasses;
using SBLists;
using SBDataStreamsRTL;
using static SBDumper.__Global;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBPGPUtils.__Global;
using static SBLDAPSCore.__Global;

// Type of search request
enum TSBSearchRequestType {
  srtUnknown,
  srtShortID,
  srtLongID,
  srtEmail
}

namespace SBLDAPSKeyserverClient {
[PopulateAsyncMethods(true)]  
public class TElLDAPSKeyserverClient : TElLDAPSClient {
/// <summary>
/// Name of the LDAP attribute holding the key data: "pgpKey" from the constructor, or "pgpKeyV2"
/// when the fallback server info reports a positive version. Searches and BuildAttrs both read it,
/// so it must be set by FindBaseKeyspaceDN before either runs.
/// </summary>
private string FPGPKeyStr;
/// <summary>
/// Cached search base for all key entries; empty means not yet found, and FindBaseKeyspaceDN
/// returns early once it is filled.
/// </summary>
private string FBaseKeyspaceDN;
private string FServerSoftwareName;
private string FServerSoftwareVersion;
/// <summary>
/// Number of search attempts made when a search returns no entries; with zero or less, SearchKey
/// sends no request at all.
/// </summary>
private int FKeySearchRetryCount;
private bool FIncludeSubkeys;
private bool FIncludeDisabledKeys;
private bool FIncludeRevokedKeys;

/// <summary>
/// Boxes the typed reference into an object so the non-generic library FreeAndNil can release it,
/// then writes the result back into the caller's variable.
/// </summary>
private static void FreeAndNil<T>(ref T Obj) where T : class {
  object O = Obj;
  SBUtils.__Global.FreeAndNil(ref O);
  Obj = (T)O;
}

/// <summary>
/// Escapes the characters that have meaning in an LDAP search filter as a backslash plus two hex
/// digits, so user input can't alter the filter. For example "a*b" becomes "a\2ab". A null input is
/// returned as null.
/// </summary>
private static String EscapeFilterValue(String Value) {
  if (Value == null)
    return Value;
  System.Text.StringBuilder SB = new System.Text.StringBuilder(Value.Length);
  foreach (char C in Value) {
    switch (C) {
      case '\\': SB.Append("\\5c"); break;
      case '*': SB.Append("\\2a"); break;
      case '(': SB.Append("\\28"); break;
      case ')': SB.Append("\\29"); break;
      case '\0': SB.Append("\\00"); break;
      default: SB.Append(C); break;
    }
  }
  return SB.ToString();
}

/// <summary>
/// Runs at most one full lookup per instance, because a non-empty DN makes it return at once. It
/// first reads the root entry's namingContexts and looks for a cn=pgpServerInfo entry under each
/// one, using pgp-prefixed attribute names. If the root entry returns nothing, it reads
/// cn=pgpServerInfo directly with unprefixed names. It throws error 1 when neither path yields a
/// DN.
/// </summary>
private void  FindBaseKeyspaceDN() {
  TElLDAPResponse R = null;
  TElLDAPResponse R2 = null;
  if ((Dumper != null) && (Dumper.Level != TSBDumperDetailLevel.ddlNoDetails))
    Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSKeyserverClient", "TElLDAPSKeyserverClient", "FindBaseKeyspaceDN", "FBaseKeyspaceDN: " + FBaseKeyspaceDN);
  if (!String.IsNullOrEmpty(FBaseKeyspaceDN))
    return;
  
  try
  {
    R = Search("", TSBLDAPScope.scBase, "", new String[] {"namingContexts"}, false);
      if ((R != null) && (R.Count > 0)) {
        TElLDAPPartialAttribute Attr = ((TElLDAPSearchEntryMessage)(R[0])).get_ByType("namingContexts");
        if (Attr.Count > 0)
        {
          for (int i = 0; i < Attr.Count; i++)
          {
            try {
              // A context without a server info entry raises a no-such-object error, which the
              // catch turns into a move to the next context; any other LDAP error is rethrown.
              R2 = Search("cn=pgpServerInfo," + Attr[i].ToString(), TSBLDAPScope.scBase, "", new String[] {"pgpBaseKeySpaceDN", "pgpVersion", "pgpSoftware"}, false);
              if ((R2 != null) && (R2.Count > 0)) {
                TElLDAPPartialAttribute InfoAttr = ((TElLDAPSearchEntryMessage)(R2[0])).get_ByType("pgpBaseKeySpaceDN");
                if (InfoAttr.Count > 0)
                  FBaseKeyspaceDN = InfoAttr[0].ToString();
                InfoAttr = ((TElLDAPSearchEntryMessage)(R2[0])).get_ByType("pgpVersion");
                if (InfoAttr.Count > 0)
                  FServerSoftwareVersion = InfoAttr[0].ToString();
                InfoAttr = ((TElLDAPSearchEntryMessage)(R2[0])).get_ByType("pgpSoftware");
                if (InfoAttr.Count > 0)
                  FServerSoftwareName = InfoAttr[0].ToString();
                if ((Dumper != null) && (Dumper.Level != TSBDumperDetailLevel.ddlNoDetails)) {
                  Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSKeyserverClient", "TElLDAPSKeyserverClient", "FindBaseKeyspaceDN", "FBaseKeyspaceDN: " + FBaseKeyspaceDN);
                  Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSKeyserverClient", "TElLDAPSKeyserverClient", "FindBaseKeyspaceDN", "FServerSoftwareVersion: " + FServerSoftwareVersion);
                  Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSKeyserverClient", "TElLDAPSKeyserverClient", "FindBaseKeyspaceDN", "FServerSoftwareName: " + FServerSoftwareName);
                }
              }
            }
            catch (EElLDAPSClientError E) {
              if (NoSuchObject(E))
                continue;
              throw;
            } finally {
              FreeAndNil(ref R2);
            }
            // The first context that supplies a DN wins, and later contexts are not queried.
            if (!String.IsNullOrEmpty(FBaseKeyspaceDN))
              break;
          }
        }
      } else {
        // Only this fallback path can switch the key attribute name, based on the numeric server
        // version.
        try {
          R2 = Search("cn=pgpServerInfo", TSBLDAPScope.scBase, "", new String[] {"baseKeySpaceDN", "version", "software"}, false);
          if ((R2 != null) && (R2.Count > 0)) {
            TElLDAPPartialAttribute Attr = ((TElLDAPSearchEntryMessage)(R2[0])).get_ByType("baseKeySpaceDN");
            if (Attr.Count > 0)
              FBaseKeyspaceDN = Attr[0].ToString();
            Attr = ((TElLDAPSearchEntryMessage)(R2[0])).get_ByType("version");
            if (Attr.Count > 0) {
              FServerSoftwareVersion = Attr[0].ToString();
              try {
                // A version that fails to parse as a number is passed to the library's default
                // exception handler, which decides whether it is rethrown; if it isn't, the
                // attribute name stays "pgpKey".
                if (StrToInt(Attr[0].ToString()) > 0)
                  FPGPKeyStr = "pgpKeyV2";
              } catch (Exception E) {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                  throw;
              }
            }
            Attr = ((TElLDAPSearchEntryMessage)(R2[0])).get_ByType("software");
            if (Attr.Count > 0)
              FServerSoftwareName = Attr[0].ToString();
            if ((Dumper != null) && (Dumper.Level != TSBDumperDetailLevel.ddlNoDetails)) {
              Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSKeyserverClient", "TElLDAPSKeyserverClient", "FindBaseKeyspaceDN", "FBaseKeyspaceDN: " + FBaseKeyspaceDN);
              Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSKeyserverClient", "TElLDAPSKeyserverClient", "FindBaseKeyspaceDN", "FServerSoftwareVersion: " + FServerSoftwareVersion);
            }
          }
        } finally {
          FreeAndNil(ref R2);
        }
      }
    } finally {
      FreeAndNil(ref R);
    }
    if (String.IsNullOrEmpty(FBaseKeyspaceDN))
      throw new EElLDAPSKeyserverClientError(1, "Can not get base keyspace DN");
}

/// <summary>
/// Triggers the lookup, then does a substring test on the cached software name; BuildAttrs uses the
/// answer to decide whether to add pgpSubKeyID32.
/// </summary>
private bool IsPGPUniversalServer() {
  FindBaseKeyspaceDN();
  bool Result = StringIndexOf(FServerSoftwareName, "PGP Universal Server") >= 0;
  if ((Dumper != null) && (Dumper.Level != TSBDumperDetailLevel.ddlNoDetails))
    Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSKeyserverClient", "TElLDAPSKeyserverClient", "IsPGPUniversalServer", "Result: " + SBUtils.__Global.SBBoolToStr(Result));
  return Result;
}

/// <summary>
/// The ref parameter is only read here. An '@' anywhere after the first character means an email.
/// Otherwise the length decides: 16 characters is a long ID and 8 is a short ID. Any other length,
/// including null or empty, throws error 2.
/// </summary>
private TSBSearchRequestType DetectSearchIDType(ref String ID) {
TSBSearchRequestType Result;

  if ((Dumper != null) && (Dumper.Level != TSBDumperDetailLevel.ddlNoDetails))
    Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSKeyserverClient", "TElLDAPSKeyserverClient", "DetectSearchIDType", "ID: " + ID);
  if (StringIndexOf(ID, '@') > 0)
    Result = TSBSearchRequestType.srtEmail;
  else {
    switch (ID == null ? 0 : ID.Length) {
      case 16 : {
        Result = TSBSearchRequestType.srtLongID;
      }
      break;
      case 8 : {
        Result = TSBSearchRequestType.srtShortID;
      }
      break;
      default:
        throw new EElLDAPSKeyserverClientError(2, "Wrong search parameter (%s)", ID);
    }
  }
  if ((Dumper != null) && (Dumper.Level != TSBDumperDetailLevel.ddlNoDetails))
    Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSKeyserverClient", "TElLDAPSKeyserverClient", "DetectSearchIDType", "Result: " + IntToStr((int)(Result)));
  return Result;
}

/// <summary>
/// Searches the subtree under the cached DN, asking only for the key attribute. The first value of
/// that attribute in each returned entry is loaded into a temporary keyring. The merged keys are
/// then exported into the caller's keyring, and the temporary one is always freed.
/// </summary>
private void  SearchKey(TElPGPKeyring KeyRing, String FilterStr) {
  if ((Dumper != null) && (Dumper.Level != TSBDumperDetailLevel.ddlNoDetails))
    Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSKeyserverClient", "TElLDAPSKeyserverClient", "SearchKey", "FilterStr: " + FilterStr);
  MemoryStream MS = null;
  TElLDAPResponse R = null;
  TElPGPKeyring KR = null;

  try
  {
  KR = new TElPGPKeyring();
    int i = FKeySearchRetryCount;
    // An empty or null response uses up one attempt and the search is repeated. With the default
    // count of 2, a server that returns nothing twice leaves the caller's keyring unchanged, and
    // no error is raised.
    while (i > 0) {
      try
      {
        R = Search(FBaseKeyspaceDN, TSBLDAPScope.scSubTree, FilterStr, new String[] {FPGPKeyStr}, false);
      if ((R != null) && (R.Count > 0)) {
          for (int j = 0; j <= R.Count - 1; j++) {
            Byte[] B = ((TElLDAPSearchEntryMessage)(R[j])).get_ByType(FPGPKeyStr)[0].Value;
              try
              {
                MS = new MemoryStream(B);
                if ((Dumper != null) && (Dumper.Level != TSBDumperDetailLevel.ddlNoDetails)) {
                  Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "LDAP", "SBLDAPSKeyserverClient", "TElLDAPSKeyserverClient", "SearchKey", "KeyRing Value:");
                  Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "LDAP", "SBLDAPSKeyserverClient", "TElLDAPSKeyserverClient", "SearchKey", MS);
                }
                KR.Load(MS, null, false);
              } finally {
                FreeAndNil(ref MS);
              }
            }
            // The first non-empty response ends the retry loop.
            break;
          } else {
            i--;
          }
        } finally {
          FreeAndNil(ref R);
        }
      }
      KR.ExportTo(KeyRing);
  } finally {
    FreeAndNil(ref KR);
  }
}

/// <summary>
/// Tests for error code 32, the LDAP result code for noSuchObject. The base-DN lookup and Add use
/// it to tell a missing entry apart from other failures.
/// </summary>
private bool NoSuchObject(EElLDAPSClientError Ex) {
bool Result;

  if ((Dumper != null) && (Dumper.Level != TSBDumperDetailLevel.ddlNoDetails))
    Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSKeyserverClient", "TElLDAPSKeyserverClient", "NoSuchObject", "ErrorCode: " + IntToStr(Ex.ErrorCode));
  Result = Ex.ErrorCode == 32;
  return Result;
}

private String DateTime2LDAPTime(DateTime DT) {
String Result;

  if ((Dumper != null) && (Dumper.Level != TSBDumperDetailLevel.ddlNoDetails))
    Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSKeyserverClient", "TElLDAPSKeyserverClient", "DateTime2LDAPTime", "DT: " + DateTimeToString(DT));
  // Formats the time as a four-digit year followed by two-digit month, day, hour, minute and
  // second and a trailing Z, with no separators. The value is formatted as given, with no
  // time-zone conversion.
  Result = String.Format("{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}Z", DT.Year, DT.Month, DT.Day, DT.Hour, DT.Minute, DT.Second);
  if ((Dumper != null) && (Dumper.Level != TSBDumperDetailLevel.ddlNoDetails))
    Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSKeyserverClient", "TElLDAPSKeyserverClient", "DateTime2LDAPTime", "Result: " + Result);
  return Result;
}

/// <summary>
/// Builds one LDAP attribute per key property, all tagged with the given modify operation. The
/// caller owns the returned attributes and must free each one, as Add does.
/// </summary>
private TElLDAPPartialAttribute[] BuildAttrs(TElPGPPublicKey Key, TSBLDAPModifyOperation Operation) {
MemoryStream MS = null;
TElLDAPPartialAttribute Attr;
byte[] KeyID = new byte[8];
String sBits;
SBLists.ArrayList A = null;
TElLDAPPartialAttribute[] Result = null;

  if ((Dumper != null) && (Dumper.Level != TSBDumperDetailLevel.ddlNoDetails)) {
    Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSKeyserverClient", "TElLDAPSKeyserverClient", "BuildAttrs", "Operation: " + IntToStr((int)(Operation)));
    Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSKeyserverClient", "TElLDAPSKeyserverClient", "BuildAttrs", "Key BitsInKey: " + IntToStr(Key.BitsInKey));
  }
  A = new SBLists.ArrayList();

  try
  {
  // The key size is zero-padded to five digits, so 2048 bits is stored as "02048".
  sBits = String.Format("{0:D5}", Key.BitsInKey);
    if (sBits[0] == ' ') {
      sBits = sBits.Remove(0, 1);
      sBits = "0" + sBits;
    }
  KeyID = Key.KeyID();
    if ((Dumper != null) && (Dumper.Level != TSBDumperDetailLevel.ddlNoDetails)) {
      Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSKeyserverClient", "TElLDAPSKeyserverClient", "BuildAttrs", "Key KeyID: " + KeyID2Str(KeyID, false));
      Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSKeyserverClient", "TElLDAPSKeyserverClient", "BuildAttrs", "Key Timestamp: " + DateTimeToString(Key.Timestamp));
      Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSKeyserverClient", "TElLDAPSKeyserverClient", "BuildAttrs", "Key Expires: " + IntToStr(Key.Expires));
      Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSKeyserverClient", "TElLDAPSKeyserverClient", "BuildAttrs", "Key Revoked: " + SBUtils.__Global.SBBoolToStr(Key.Revoked));
      Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSKeyserverClient", "TElLDAPSKeyserverClient", "BuildAttrs", "Key PublicKeyAlgorithm: " + IntToStr(Key.PublicKeyAlgorithm));
      Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSKeyserverClient", "TElLDAPSKeyserverClient", "BuildAttrs", "Key SignatureCount: " + IntToStr(Key.SignatureCount));
      Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSKeyserverClient", "TElLDAPSKeyserverClient", "BuildAttrs", "Key UserIDCount: " + IntToStr(Key.UserIDCount));
      Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPSKeyserverClient", "TElLDAPSKeyserverClient", "BuildAttrs", "Key SubkeyCount: " + IntToStr(Key.SubkeyCount));
    }
    A.Add(AttrFromString("objectClass", "pgpKeyInfo", Operation));
    A.Add(AttrFromString("pgpDisabled", "0", Operation));
    A.Add(AttrFromString("pgpCertID", SBPGPUtils.__Global.KeyID2Str(KeyID, false), Operation));
    A.Add(AttrFromString("pgpKeyID", SBPGPUtils.__Global.KeyID2Str(KeyID, true), Operation));
    A.Add(AttrFromString("pgpKeyCreateTime", DateTime2LDAPTime(Key.Timestamp), Operation));
    A.Add(AttrFromString("pgpKeySize", sBits, Operation));
    // A positive Expires value is a day count added to the creation time, so 30 gives a time 30
    // days after creation. Zero or less stores the fixed value below instead.
    if (Key.Expires > 0)
      A.Add(AttrFromString("pgpKeyExpireTime", DateTime2LDAPTime(Key.Timestamp.AddDays(Key.Expires)), Operation));
    else
      A.Add(AttrFromString("pgpKeyExpireTime", "19700101000000Z", Operation));
    if (Key.Revoked)
      A.Add(AttrFromString("pgpRevoked", "1", Operation));
    else
      A.Add(AttrFromString("pgpRevoked", "0", Operation));
    // Algorithm numbers 1 to 3 are labelled RSA; every other algorithm gets the single label
    // "DSS/DH".
    switch (Key.PublicKeyAlgorithm) {
      // RSA, RSA encrypt-only, RSA sign-only
      case 1 :
      case 2 :
      case 3 :
        A.Add(AttrFromString("pgpKeyType", "RSA", Operation));
        break;
      default:
        A.Add(AttrFromString("pgpKeyType", "DSS/DH", Operation));
        break;
    }
    // With no signatures, pgpSignerID falls back to the key's own ID in the same 16-character form
    // used for pgpCertID.
    if (Key.SignatureCount > 0) {
      Attr = new TElLDAPPartialAttribute("pgpSignerID", Operation);
    for (int i = 0; i <= Key.SignatureCount - 1; i++) {
        // The key's own signatures (Key[i] is the subkey indexer of a public key).
        KeyID = ((TElPGPCustomPublicKey)Key)[i].SignerKeyID();
        Attr.Add(BytesOfString(KeyID2Str(KeyID, true)));
      }
      A.Add(Attr);
    } else
      A.Add(AttrFromString("pgpSignerID", SBPGPUtils.__Global.KeyID2Str(KeyID, false), Operation));
    if (Key.UserIDCount > 0) {
      Attr = new TElLDAPPartialAttribute("pgpUserID", Operation);
    for (int i = 0; i <= Key.UserIDCount - 1; i++)
        Attr.Add(SBUtils.__Global.BytesOfString(Key.get_UserIDs(i).Name));
      A.Add(Attr);
    }
    if (Key.SubkeyCount > 0) {
      Attr = new TElLDAPPartialAttribute("pgpSubKeyID", Operation);
    for (int i = 0; i <= Key.SubkeyCount - 1; i++) {
        KeyID = Key[i].KeyID();
        Attr.Add(SBUtils.__Global.BytesOfString(KeyID2Str(KeyID, false)));
      }
      A.Add(Attr);
    }
    // The key is serialized into memory, and only the first Length bytes of the stream's buffer
    // are copied. The buffer can be larger than the data written.
    MS = new MemoryStream();
    Key.SaveToStream(MS, true);
    A.Add(AttrFromBuffer(FPGPKeyStr, CloneArray(GetMemoryStreamBuffer(MS), 0, (int)MS.Length), Operation));
    // The short-form subkey IDs are added only for servers whose software name contains "PGP
    // Universal Server", and only when the key has subkeys.
    if (IsPGPUniversalServer() && (Key.SubkeyCount > 0)) {
      Attr = new TElLDAPPartialAttribute("pgpSubKeyID32", Operation);
    for (int i = 0; i <= Key.SubkeyCount - 1; i++) {
        KeyID = Key[i].KeyID();
        Attr.Add(SBUtils.__Global.BytesOfString(KeyID2Str(KeyID, true)));
      }
      A.Add(Attr);
    }
    Result = new TElLDAPPartialAttribute [A.Count ];
    for (int i = 0; i <= A.Count - 1; i++)
      Result[i] = A[i] as TElLDAPPartialAttribute;
  } finally {
    FreeAndNil(ref A);
    sBits = "";
  }
return Result;
}

private String GetServerSoftwareName() {
String Result;

  FindBaseKeyspaceDN();
  Result = FServerSoftwareName;
  return Result;
}

private String GetServerSoftwareVersion() {
String Result;

  FindBaseKeyspaceDN();
  Result = FServerSoftwareVersion;
  return Result;
}

/// <summary>
/// The defaults search for "pgpKey" data, make two search attempts, and exclude subkeys, disabled
/// keys and revoked keys from ID searches.
/// </summary>
public TElLDAPSKeyserverClient() : base() {
  FBaseKeyspaceDN = "";
  FPGPKeyStr = "pgpKey";
  FKeySearchRetryCount = 2;
  FIncludeSubkeys = false;
  FIncludeDisabledKeys = false;
  FIncludeRevokedKeys = false;
}

public override void Destroy() {
  FBaseKeyspaceDN = "";
  FPGPKeyStr = "";
  FServerSoftwareName = "";
  FServerSoftwareVersion = "";
  base.Destroy();
}

/// <summary>
/// Creates a new keyring for the caller, who owns it, and fills it through the ref overload.
/// </summary>
public TElPGPKeyring Search(String ID) {
TElPGPKeyring Result = null;

  FindBaseKeyspaceDN();
  Result = new TElPGPKeyring();
  Search(ref Result, ID);
  return Result;
}

/// <summary>
/// Builds the filter from the ID and the three Include flags. A leading "0x" is removed before the
/// ID type is detected. With the defaults, "0xABCDEF12" gives
/// "(&amp;(pgpKeyID=ABCDEF12)(pgpDisabled=0)(pgpRevoked=0))". With both Include flags set, there is
/// no "(&amp;" wrapper and the filter is just "(pgpKeyID=ABCDEF12)".
/// </summary>
public void  Search(ref TElPGPKeyring KeyRing, String ID) {
String FilterStr = null;

  FindBaseKeyspaceDN();
  String _ID = ID;
  if (StringIndexOf(_ID, "0x") == 0)
    _ID = StringRemove(_ID, 0, 2);
  // The "(&" opener and the ")" closer further down share the same condition, so the parentheses
  // always balance.
  if (!FIncludeDisabledKeys || !FIncludeRevokedKeys)
    FilterStr += "(&";
  TSBSearchRequestType IDType = DetectSearchIDType(ref _ID);
  String FilterID = EscapeFilterValue(_ID);
  switch (IDType) {
    case TSBSearchRequestType.srtEmail :
      // The escaped email is matched as a substring of any user ID. A '*' typed by the user is
      // escaped, so it matches only a literal asterisk.
      FilterStr += "(pgpUserID=*" + FilterID + "*)";
      break;
    case TSBSearchRequestType.srtShortID :
      if (FIncludeSubkeys)
        FilterStr += "(|(pgpKeyID=" + FilterID + ")(pgpSubKeyID32=" + FilterID + "))";
      else
        FilterStr += "(pgpKeyID=" + FilterID + ")";
      break;
    case TSBSearchRequestType.srtLongID :
      if (FIncludeSubkeys)
        FilterStr += "(|(pgpCertID=" + FilterID + ")(pgpSubKeyID=" + FilterID + "))";
      else
        FilterStr += "(pgpCertID=" + FilterID + ")";
      break;
  }
  if (!FIncludeDisabledKeys)
    FilterStr += "(pgpDisabled=0)";
  if (!FIncludeRevokedKeys)
    FilterStr += "(pgpRevoked=0)";
  if (!FIncludeDisabledKeys || !FIncludeRevokedKeys)
    FilterStr += ")";
  SearchKey(KeyRing, FilterStr);
  FilterStr = "";
  _ID = "";
}

/// <summary>
/// An empty filter is rejected with error 3 before any network traffic. The filter object's string
/// form is sent as is, so the Include flags do not apply to it.
/// </summary>
public TElPGPKeyring Search(TElLDAPSKeyserverSearchFilter Filter) {
TElPGPKeyring Result = null;

  if (Filter.IsEmpty)
    throw new EElLDAPSKeyserverClientError(3, "Can not use search filter without conditions");
  FindBaseKeyspaceDN();
  Result = new TElPGPKeyring();
  SearchKey(Result, Filter.ToString());
  return Result;
}

public void  Search(ref TElPGPKeyring KeyRing, TElLDAPSKeyserverSearchFilter Filter) {
  if (Filter.IsEmpty)
    throw new EElLDAPSKeyserverClientError(3, "Can not use search filter without conditions");
  FindBaseKeyspaceDN();
  SearchKey(KeyRing, Filter.ToString());
}

/// <summary>
/// The entry DN is built from the key's 16-character ID under the cached keyspace DN, matching the
/// DN that Add creates.
/// </summary>
public void  Remove(TElPGPPublicKey Key) {
byte[] KeyID = new byte[8];

  FindBaseKeyspaceDN();
  KeyID = Key.KeyID();
  base.Remove("pgpCertID=" + KeyID2Str(KeyID, false) + "," + FBaseKeyspaceDN);
}

/// <summary>
/// Only a 16-character ID is accepted once any "0x" prefix is removed. A shorter ID can't name an
/// entry because the DN uses pgpCertID. The error message reports the ID as the caller passed it.
/// </summary>
public override void  Remove(String KeyID) {
  FindBaseKeyspaceDN();
  String _KeyID = KeyID;
  if (StringIndexOf(_KeyID, "0x") == 0)
    _KeyID = StringRemove(_KeyID, 0, 2);
  switch (_KeyID == null ? 0 : _KeyID.Length) {
    case 16 :
      base.Remove("pgpCertID=" + _KeyID + "," + FBaseKeyspaceDN);
      break;
    default:
      throw new EElLDAPSKeyserverClientError(2, "Wrong search parameter (%s)", KeyID);
  }
  _KeyID = "";
}

public void  Add(TElPGPPublicKey Key) {
TElLDAPPartialAttribute[] Attrs = null;
TElLDAPPartialAttribute[] Attrs2 = null;
String DN = null;
bool NoSuchEntry;
byte[] KeyID = new byte[8];

  try  {
  NoSuchEntry = false;
    // Two attribute sets are built: a replace set, used to update an existing entry, and a plain
    // set, used to create a new one. Both depend on FPGPKeyStr, which is set by the base DN
    // lookup, so the lookup is done first.
    FindBaseKeyspaceDN();
    Attrs = BuildAttrs(Key, TSBLDAPModifyOperation.moReplace);
    Attrs2 = BuildAttrs(Key, TSBLDAPModifyOperation.moNone);
    KeyID = Key.KeyID();
    DN = "pgpCertID=" + KeyID2Str(KeyID, false) + "," + FBaseKeyspaceDN;
    // Updating an existing entry is tried first. Only a no-such-object failure leads to creating
    // the entry, and any other LDAP error is rethrown.
    try {
      Modify(DN, Attrs);
    } catch (EElLDAPSClientError E) {
      if (NoSuchObject(E))
        NoSuchEntry = true;
      else
        throw;
    }
    if (NoSuchEntry)
      Add(DN, Attrs2);
  } finally {
    // Each attribute from both sets is freed whether the modify, the add or the attribute building
    // succeeded or failed.
    if (Attrs != null) {
      for (int i = 0; i < Attrs.Length; i ++)
        FreeAndNil(ref Attrs[i]);
    }
    if (Attrs2 != null) {
      for (int i = 0; i < Attrs2.Length; i ++)
        FreeAndNil(ref Attrs2[i]);
    }
    ReleaseAttributes(ref Attrs);
    ReleaseAttributes(ref Attrs2);
    ReleaseString(ref DN);
  }
}

/// <summary>
/// Reading this can cause network traffic, because it runs the base DN lookup on first use.
/// </summary>
public String ServerSoftwareName {
get {
    return GetServerSoftwareName();
  }
}
public String ServerSoftwareVersion {
get {
    return GetServerSoftwareVersion();
  }
}
/// <summary>
/// Values of zero or less make every search return no keys without contacting the server.
/// </summary>
public int KeySearchRetryCount {
get {
    return FKeySearchRetryCount;
  }
set {
    FKeySearchRetryCount = value;
  }
}
/// <summary>
/// When true, ID searches also match subkey IDs through an OR with pgpSubKeyID32 or pgpSubKeyID.
/// </summary>
public Boolean IncludeSubkeys {
get {
    return FIncludeSubkeys;
  }
set {
    FIncludeSubkeys = value;
  }
}
public Boolean IncludeDisabledKeys {
get {
    return FIncludeDisabledKeys;
  }
set {
    FIncludeDisabledKeys = value;
  }
}
public Boolean IncludeRevokedKeys {
get {
    return FIncludeRevokedKeys;
  }
set {
    FIncludeRevokedKeys = value;
  }
}
}
}
