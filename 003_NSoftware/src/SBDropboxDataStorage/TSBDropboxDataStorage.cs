/*
 * Exposes configuration properties of the Dropbox storage, adds a helper that builds names for
 * copies, and defines an account-info object filled from account JSON. Each property setter stores
 * its value as given, with no range or null checks. TElDropboxAccountInfo is bound to an owning
 * storage. Its Load parses the account JSON into fields, and Refresh asks the storage to reload
 * the account by passing its own ID and itself to UsersGetAccount. Destroy releases the strings
 * and detaches the storage, so a later Refresh throws error 129043 through GetStorage.
 */
namespace SBDropboxDataStorage
{
    public partial class TElDropboxDataStorage : SBDataStorage.TElCustomDataStorage
    {
        /// <summary>
        /// Like the properties below, this is a plain field accessor. A null or empty value is
        /// stored unchanged.
        /// </summary>
        public string RedirectURL
        {
            get { return FRedirectUrl; }
            set { FRedirectUrl = value; }
        }

        public bool LiberalMode
        {
            get { return FLiberalMode; }
            set { FLiberalMode = value; }
        }

        public TSBDropboxMetadataLocation MetadataLocation
        {
            get { return FMetadataLocation; }
            set { FMetadataLocation = value; }
        }

        /// <summary>
        /// Stored as given. No leading dot is added or removed here.
        /// </summary>
        public string MetadataExtension
        {
            get { return FMetadataExtension; }
            set { FMetadataExtension = value; }
        }

        public string MetadataDirName
        {
            get { return FMetadataDirName; }
            set { FMetadataDirName = value; }
        }

        public bool PickMetadataOnList
        {
            get { return FPickMetadataOnList; }
            set { FPickMetadataOnList = value; }
        }

        public bool HideMetadataObjects
        {
            get { return FHideMetadataObjects; }
            set { FHideMetadataObjects = value; }
        }

        /// <summary>
        /// No validation is done, so zero or a negative number is stored as it is.
        /// </summary>
        public long ChunkedUploadThreshold
        {
            get { return FChunkedUploadThreshold; }
            set { FChunkedUploadThreshold = value; }
        }

        /// <summary>
        /// Stored as given. Nothing here checks it against ChunkedUploadThreshold or requires it to
        /// be positive.
        /// </summary>
        public long ChunkedUploadChunkSize
        {
            get { return FChunkedUploadChunkSize; }
            set { FChunkedUploadChunkSize = value; }
        }

        /// <summary>
        /// Stored as a plain int with no range check.
        /// </summary>
        public int AsyncOperationTimeout
        {
            get { return FAsyncOperationTimeout; }
            set { FAsyncOperationTimeout = value; }
        }

        /// <summary>
        /// Overrides the base storage's property, but keeps the value in this class's own field.
        /// </summary>
        public override bool EmbeddedMetadataMode
        {
            get { return FEmbeddedMetadataMode; }
            set { FEmbeddedMetadataMode = value; }
        }

        public override bool Overwrite
        {
            get { return FOverwrite; }
            set { FOverwrite = value; }
        }

        /// <summary>
        /// Builds a copy name from a suffix index. For example, "a.txt" with index 0 gives
        /// "a.txt.copy", and index 2 gives "a.txt.copy.2". The suffix goes after any extension, and
        /// a negative index yields a name like "a.txt.copy.-1".
        /// </summary>
        private static string GetCopyName(string OrigName, int NameIdx)
        {
            string result;
            if (NameIdx == 0)
            {
                result = OrigName + ".copy";
            }
            else
            {
                result = OrigName + ".copy." + SBStrUtils.__Global.IntToStr(NameIdx);
            }
            return result;
        }
    }

    /// <summary>
    /// Holds one Dropbox account's profile and team details, taken from account JSON.
    /// </summary>
    public class TElDropboxAccountInfo : SBBaseClasses.TSBDisposableBase
    {
        protected internal string FAbbreviatedName;
        protected internal string FAccountID;
        protected internal TSBDropboxAccountType FAccountType;
        protected internal string FCountry;
        protected internal bool FDisabled;
        protected internal string FDisplayName;
        protected internal string FEmail;
        protected internal bool FEmailVerified;
        protected internal string FFamiliarName;
        protected internal string FGivenName;
        protected internal bool FIsPaired;
        protected internal string FLocale;
        protected internal string FProfilePhotoUrl;
        protected internal string FReferralLink;
        /// <summary>
        /// The owning storage. Refresh reaches it through GetStorage, and Destroy sets it to null.
        /// </summary>
        protected internal TElDropboxDataStorage FStorage;
        protected internal string FSurname;
        protected internal string FTeamID;
        protected internal string FTeamMemberID;
        protected internal string FTeamName;
        /// <summary>
        /// This and the next two policies stay at their Unknown values unless Load sees a team
        /// member with a team "sharing_policies" object.
        /// </summary>
        protected internal TSBDropboxSharedFolderJoinPolicy FTeamSharedFolderJoinPolicy;
        protected internal TSBDropboxSharedFolderMemberPolicy FTeamSharedFolderMemberPolicy;
        protected internal TSBDropboxSharedLinkCreatePolicy FTeamSharedLinkCreatePolicy;

        /// <summary>
        /// Starts every string empty and every enum at Unknown, so an account that was never loaded
        /// reads as blank instead of null.
        /// </summary>
        public TElDropboxAccountInfo(TElDropboxDataStorage AStorage)
        {
            FStorage = AStorage;
            FAbbreviatedName = SBStrUtils.__Global.EmptyString;
            FAccountID = SBStrUtils.__Global.EmptyString;
            FAccountType = TSBDropboxAccountType.datUnknown;
            FCountry = SBStrUtils.__Global.EmptyString;
            FDisabled = false;
            FDisplayName = SBStrUtils.__Global.EmptyString;
            FEmail = SBStrUtils.__Global.EmptyString;
            FEmailVerified = false;
            FFamiliarName = SBStrUtils.__Global.EmptyString;
            FGivenName = SBStrUtils.__Global.EmptyString;
            FIsPaired = false;
            FLocale = SBStrUtils.__Global.EmptyString;
            FProfilePhotoUrl = SBStrUtils.__Global.EmptyString;
            FReferralLink = SBStrUtils.__Global.EmptyString;
            FSurname = SBStrUtils.__Global.EmptyString;
            FTeamID = SBStrUtils.__Global.EmptyString;
            FTeamMemberID = SBStrUtils.__Global.EmptyString;
            FTeamName = SBStrUtils.__Global.EmptyString;
            FTeamSharedFolderJoinPolicy = TSBDropboxSharedFolderJoinPolicy.djpUnknown;
            FTeamSharedFolderMemberPolicy = TSBDropboxSharedFolderMemberPolicy.dmpUnknown;
            FTeamSharedLinkCreatePolicy = TSBDropboxSharedLinkCreatePolicy.dcpUnknown;
        }

        /// <summary>
        /// No fields are reset before parsing. Any member or object absent from the new JSON keeps
        /// its previous value; for example, a response without "name" leaves all five name fields
        /// as they were.
        /// </summary>
        protected internal void Load(SBJSON.TElJsonObject Data)
        {
            // Read without a default, unlike most of the members below.
            FAccountID = Data.GetStringValue("account_id");

            SBJSON.TElJsonObject ContainerObj;
            // The account type is the ".tag" of a nested object, not a plain string value.
            SBJSON.TElJsonObject CheckObj = Data.GetObjectIfExists("account_type");
            if (CheckObj != null)
            {
                FAccountType = __Global.StrToAccountType(CheckObj.GetStringValue(".tag"));
            }
            FCountry = Data.GetStringValue("country", SBStrUtils.__Global.EmptyString);
            FDisabled = Data.GetBooleanValue("disabled", false);
            FEmail = Data.GetStringValue("email", SBStrUtils.__Global.EmptyString);
            FEmailVerified = Data.GetBooleanValue("email_verified", false);
            FIsPaired = Data.GetBooleanValue("is_paired", false);
            FLocale = Data.GetStringValue("locale", SBStrUtils.__Global.EmptyString);
            FProfilePhotoUrl = Data.GetStringValue("profile_photo_url", SBStrUtils.__Global.EmptyString);
            FReferralLink = Data.GetStringValue("referral_link", SBStrUtils.__Global.EmptyString);
            FTeamMemberID = Data.GetStringValue("team_member_id", SBStrUtils.__Global.EmptyString);

            // All five name parts come from the nested "name" object, and each defaults to empty.
            ContainerObj = Data.GetObjectIfExists("name");
            if (ContainerObj != null)
            {
                FAbbreviatedName = ContainerObj.GetStringValue("abbreviated_name", SBStrUtils.__Global.EmptyString);
                FDisplayName = ContainerObj.GetStringValue("display_name", SBStrUtils.__Global.EmptyString);
                FFamiliarName = ContainerObj.GetStringValue("familiar_name", SBStrUtils.__Global.EmptyString);
                FGivenName = ContainerObj.GetStringValue("given_name", SBStrUtils.__Global.EmptyString);
                FSurname = ContainerObj.GetStringValue("surname", SBStrUtils.__Global.EmptyString);
            }

            // Team data is parsed only when team_member_id is non-empty. A "team" object in the
            // JSON of an account without a team member ID is ignored.
            if (!SBStrUtils.__Global.StringIsEmpty(FTeamMemberID))
            {
                ContainerObj = Data.GetObjectIfExists("team");
                if (ContainerObj != null)
                {
                    // Read without defaults, unlike the member fields above.
                    FTeamID = ContainerObj.GetStringValue("id");
                    FTeamName = ContainerObj.GetStringValue("name");

                    // ContainerObj is reused to step down from "team" into "sharing_policies". The
                    // three policy objects are all read from that inner object.
                    ContainerObj = ContainerObj.GetObjectIfExists("sharing_policies");
                    if (ContainerObj != null)
                    {
                        CheckObj = ContainerObj.GetObjectIfExists("shared_folder_join_policy");
                        if (CheckObj != null)
                        {
                            // Each policy is the ".tag" of its own nested object, mapped by a
                            // helper. A missing tag passes an empty string to that helper.
                            FTeamSharedFolderJoinPolicy = __Global.StrToSharedFolderJoinPolicy(CheckObj.GetStringValue(".tag", SBStrUtils.__Global.EmptyString));
                        }
                        CheckObj = ContainerObj.GetObjectIfExists("shared_folder_member_policy");
                        if (CheckObj != null)
                        {
                            FTeamSharedFolderMemberPolicy = __Global.StrToSharedFolderMemberPolicy(CheckObj.GetStringValue(".tag", SBStrUtils.__Global.EmptyString));
                        }
                        CheckObj = ContainerObj.GetObjectIfExists("shared_link_create_policy");
                        if (CheckObj != null)
                        {
                            FTeamSharedLinkCreatePolicy = __Global.StrToSharedLinkCreatePolicy(CheckObj.GetStringValue(".tag", SBStrUtils.__Global.EmptyString));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the string fields are released. The enums and booleans keep their values. Clearing
        /// FStorage makes any later Refresh fail with 129043.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FAbbreviatedName);
            SBUtils.__Global.ReleaseString(ref FAccountID);
            SBUtils.__Global.ReleaseString(ref FCountry);
            SBUtils.__Global.ReleaseString(ref FDisplayName);
            SBUtils.__Global.ReleaseString(ref FEmail);
            SBUtils.__Global.ReleaseString(ref FFamiliarName);
            SBUtils.__Global.ReleaseString(ref FGivenName);
            SBUtils.__Global.ReleaseString(ref FLocale);
            SBUtils.__Global.ReleaseString(ref FProfilePhotoUrl);
            SBUtils.__Global.ReleaseString(ref FReferralLink);
            SBUtils.__Global.ReleaseString(ref FSurname);
            SBUtils.__Global.ReleaseString(ref FTeamID);
            SBUtils.__Global.ReleaseString(ref FTeamMemberID);
            SBUtils.__Global.ReleaseString(ref FTeamName);

            FStorage = null;
            base.Destroy();
        }

        /// <summary>
        /// Sends the current account ID and this instance to the storage. This method itself does
        /// not parse or change any field.
        /// </summary>
        public void Refresh()
        {
            GetStorage().UsersGetAccount(FAccountID, this);
        }

        public string AbbreviatedName
        {
            get { return FAbbreviatedName; }
        }

        public string AccountID
        {
            get { return FAccountID; }
        }

        public string Country
        {
            get { return FCountry; }
        }

        public bool Disabled
        {
            get { return FDisabled; }
        }

        public string DisplayName
        {
            get { return FDisplayName; }
        }

        public string Email
        {
            get { return FEmail; }
        }

        public bool EmailVerified
        {
            get { return FEmailVerified; }
        }

        public string FamiliarName
        {
            get { return FFamiliarName; }
        }

        public string GivenName
        {
            get { return FGivenName; }
        }

        public bool IsPaired
        {
            get { return FIsPaired; }
        }

        public string Locale
        {
            get { return FLocale; }
        }

        public string ProfilePhotoUrl
        {
            get { return FProfilePhotoUrl; }
        }

        public string ReferralLink
        {
            get { return FReferralLink; }
        }

        public string Surname
        {
            get { return FSurname; }
        }

        public string TeamID
        {
            get { return FTeamID; }
        }

        public string TeamMemberID
        {
            get { return FTeamMemberID; }
        }

        public string TeamName
        {
            get { return FTeamName; }
        }

        public TSBDropboxSharedFolderJoinPolicy TeamSharedFolderJoinPolicy
        {
            get { return FTeamSharedFolderJoinPolicy; }
        }

        public TSBDropboxSharedFolderMemberPolicy TeamSharedFolderMemberPolicy
        {
            get { return FTeamSharedFolderMemberPolicy; }
        }

        public TSBDropboxSharedLinkCreatePolicy TeamSharedLinkCreatePolicy
        {
            get { return FTeamSharedLinkCreatePolicy; }
        }

        /// <summary>
        /// Another name for AccountID that returns the same field.
        /// </summary>
        public string UID
        {
            get { return FAccountID; }
        }

        /// <summary>
        /// Throws 129043 when the storage was never assigned or has been cleared by Destroy.
        /// </summary>
        protected internal TElDropboxDataStorage GetStorage()
        {
            if (FStorage == null)
            {
                throw new EElDropboxDataStorageError(129043, "No owner storage assigned");
            }
            TElDropboxDataStorage result = FStorage;
            return result;
        }
    }
}
