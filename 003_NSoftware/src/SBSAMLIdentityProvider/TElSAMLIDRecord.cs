/*
 * Holds one user's record: an email, an auth token and a dictionary of identifiers. The record
 * creates the dictionary in its constructor and frees it in Destroy, so the dictionary lives
 * exactly as long as the record.
 */
using SBUtils;

using SBDictionary;

namespace  SBSAMLIdentityProvider
{
 internal class TElSAMLIDRecord : SBBaseClasses.TSBDisposableBase
{
    private string FEmail;
    private string FAuthToken;
    private TElDictionary FIdentifiers;
    public TElSAMLIDRecord()
        : base()
    {
        FAuthToken = SBStrUtils.__Global.EmptyString;
        FIdentifiers = new TElDictionary();
    }
    
    public override void Destroy()
    {
        {
            // FreeAndNil takes an object by ref, so the typed field is copied into an object local
            // and whatever FreeAndNil leaves there is cast and written back to the field.
            object tempVar = FIdentifiers;
            SBUtils.__Global.FreeAndNil(ref tempVar);
            FIdentifiers = (TElDictionary)tempVar;
        }
        SBUtils.__Global.ReleaseString(ref FAuthToken);
    }
    
    /// <summary>
    /// Returns the record's own dictionary instance, not a copy, and Destroy frees it; callers must
    /// not keep it past the record's lifetime.
    /// </summary>
    public TElDictionary Identifiers
    {
        get
        {
            return FIdentifiers;
        }
    }
    
    public string AuthToken
    {
        get
        {
            return FAuthToken;
        }
        set
        {
            FAuthToken = value;
        }
    }
    
    public string Email
    {
        get
        {
            return FEmail;
        }
        set
        {
            FEmail = value;
        }
    }
    
}
}
