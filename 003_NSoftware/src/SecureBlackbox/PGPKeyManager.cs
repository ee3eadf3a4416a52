/*
 * Wraps one PGP key, held as a TSBPGPKeyB, and provides the operations to manage it: generating
 * keys and key pairs, importing and exporting through files, streams and byte arrays, binding and
 * revoking user IDs, adding, removing and revoking subkeys, changing passphrase or protection, and
 * checking subkey bindings. Most operations act on the key's native secret key when one is
 * present, fall back to its native public key, and raise ErrorInvalidKey when neither is there. A
 * key that holds only a public part can be certified or revoked only when SigningKey carries a
 * secret key. Every export applies the shared armor, armorHeaders and armorBoundary settings to
 * the native key just before saving. The hashAlgorithm setting reaches signatures through the
 * OnBeforeSign handler during generation, and runtime properties are read and written by name
 * through the nested Descriptor singleton.
 */
using System;
using System.IO;

using SBPGPKeys;

namespace SecureBlackbox
{
    [SBComponentAttribute("PGPKeyManager", 515, "")]
    public class PGPKeyManager : SBComponentBase
    {
        /// <summary>
        /// Error codes passed to SysUtils.RaiseError. The first two report a bad argument or a
        /// missing key. The others report problems with the key itself: an unusable key, a missing
        /// public or secret part, a failed lookup, or a subkey where a primary key is needed.
        /// </summary>
        private const int ErrorInvalidParameter = 1048577;
        private const int ErrorInvalidState = 1048578;
        private const int ErrorInvalidKey = 27262978;
        private const int ErrorNoPublicKey = 27262979;
        private const int ErrorNoSecretKey = 27262980;
        private const int ErrorNotFound = 27262981;
        private const int ErrorSubkeyNotSupported = 27262982;

        /// <summary>
        /// Result codes for Validate. Validate starts at ValidityUnknown and replaces it only once
        /// the key holds a native secret or public key.
        /// </summary>
        private const int ValidityValidated = 0;
        private const int ValidityNotStrictlyValidated = 1;
        private const int ValidityInternalFailure = 3;
        private const int ValidityUnknown = 4;

        /// <summary>
        /// The managed key. This component owns it: SetKey copies into it, and SetKey(null) and
        /// Dispose free it. It stays null until a setter, a GeneratePair or GenerateLegacy call, or
        /// an Import* call creates it.
        /// </summary>
        protected TSBPGPKeyB key;
        /// <summary>
        /// A second key whose native secret key signs certifications and revocations when the
        /// managed key has only a public part. BindUser and the Revoke* methods raise
        /// ErrorNoSecretKey in that case if it is missing.
        /// </summary>
        protected TSBPGPKeyB signingKey;
        /// <summary>
        /// Exposed by name only through the TempPath runtime property.
        /// </summary>
        protected string tempPath;
        /// <summary>
        /// Passed as the armor flag to every SaveToFile and SaveToStream call made by the export
        /// methods.
        /// </summary>
        protected bool armor;
        /// <summary>
        /// When non-empty, copied into ArmorHeaders.Text of the native key or keyring entry being
        /// exported. The assignment stays on that key object after the export. An empty value
        /// leaves whatever headers the key already has.
        /// </summary>
        protected string armorHeaders;
        /// <summary>
        /// Same rule as armorHeaders: copied into ArmorBoundary only when non-empty, and it stays
        /// on the native key afterwards.
        /// </summary>
        protected string armorBoundary;
        /// <summary>
        /// Hash algorithm name that SBPGPKeys_OnBeforeSign converts with PGPHashAlgorithmFromStr.
        /// An empty value leaves each signature's own hash algorithm unchanged.
        /// </summary>
        protected string hashAlgorithm;
        /// <summary>
        /// Set only when the constructor's Owner is an SBComponentOwner; otherwise it stays null.
        /// </summary>
        protected SBComponentOwner ownerComponent;

        /// <summary>
        /// Handler attached to the temporary secret key in Generate, GeneratePair and
        /// GenerateLegacy. It overrides the hash algorithm of each signature made during
        /// generation, provided hashAlgorithm is non-empty. The parameter named cert is the
        /// signature about to be made.
        /// </summary>
        protected void SBPGPKeys_OnBeforeSign(object sender, SBPGPKeys.TElPGPSignature cert, object tag)
        {
            if (!string.IsNullOrEmpty(this.hashAlgorithm))
                cert.HashAlgorithm = SBPGPUtilsBase.Unit.PGPHashAlgorithmFromStr(this.hashAlgorithm);
        }

        /// <summary>
        /// Returns the live field, not a copy, so changes made through the returned object act on
        /// the managed key directly. It returns null while no key is set.
        /// </summary>
        public TSBPGPKeyB GetKey()
        {
            return this.key;
        }

        /// <summary>
        /// A non-null value is copied with Assign into an instance this component owns, created on
        /// first use. The caller keeps ownership of its own object. A null value frees the held key
        /// instead.
        /// </summary>
        public void SetKey(TSBPGPKeyB value)
        {
            if (value != null)
            {
                if (this.key == null)
                    this.key = new TSBPGPKeyB();
                this.key.Assign(value);
            }
            else
            {
                if (this.key != null)
                {
                    // FreeAndNil takes a ref object, so the field goes through an object
                    // temporary. The cast back stores whatever FreeAndNil left in the temporary
                    // into the field.
                    object tempObject;
                    tempObject = this.key;
                    SysUtils.FreeAndNil(ref tempObject);
                    this.key = (TSBPGPKeyB)tempObject;
                }
            }
        }

        /// <summary>
        /// Returns the live signing key field, or null when none is set.
        /// </summary>
        public TSBPGPKeyB GetSigningKey()
        {
            return this.signingKey;
        }

        /// <summary>
        /// Follows the same rules as SetKey: copy into an owned instance on non-null, free the held
        /// instance on null.
        /// </summary>
        public void SetSigningKey(TSBPGPKeyB value)
        {
            if (value != null)
            {
                if (this.signingKey == null)
                    this.signingKey = new TSBPGPKeyB();
                this.signingKey.Assign(value);
            }
            else
            {
                if (this.signingKey != null)
                {
                    object tempObject;
                    tempObject = this.signingKey;
                    SysUtils.FreeAndNil(ref tempObject);
                    this.signingKey = (TSBPGPKeyB)tempObject;
                }
            }
        }

        public string GetTempPath()
        {
            return this.tempPath;
        }

        public void SetTempPath(string value)
        {
            this.tempPath = value;
        }

        /// <summary>
        /// Matches property names case-insensitively because the third argument of string.Compare
        /// is true. Values are formatted through the descriptor singleton, and unknown names go to
        /// the base class. TempPath is read through its property accessor; the other names read
        /// their fields directly.
        /// </summary>
        override protected string GetRuntimeProperty(string PropName)
        {
            string result;
            if (string.Compare(PropName, "TempPath", true) == 0)
            {
                result = PGPKeyManager.Descriptor.Instance.FormatValue(this.TempPath);
            }
            else if (string.Compare(PropName, "Armor", true) == 0)
            {
                result = PGPKeyManager.Descriptor.Instance.FormatValue(this.armor);
            }
            else if (string.Compare(PropName, "ArmorHeaders", true) == 0)
            {
                result = PGPKeyManager.Descriptor.Instance.FormatValue(this.armorHeaders);
            }
            else if (string.Compare(PropName, "ArmorBoundary", true) == 0)
            {
                result = PGPKeyManager.Descriptor.Instance.FormatValue(this.armorBoundary);
            }
            else if (string.Compare(PropName, "HashAlgorithm", true) == 0)
            {
                result = PGPKeyManager.Descriptor.Instance.FormatValue(this.hashAlgorithm);
            }
            else
            {
                result = base.GetRuntimeProperty(PropName);
            }
            return result;
        }

        /// <summary>
        /// Counterpart of GetRuntimeProperty, using the same case-insensitive matching. Armor is
        /// parsed with false as the fallback passed to ParseBool. Unknown names go to the base
        /// class.
        /// </summary>
        override protected void SetRuntimeProperty(string PropName, string e)
        {
            if (string.Compare(PropName, "TempPath", true) == 0)
                this.TempPath = PGPKeyManager.Descriptor.Instance.ParseString(e);
            else if (string.Compare(PropName, "Armor", true) == 0)
                this.armor = PGPKeyManager.Descriptor.Instance.ParseBool(e, false);
            else if (string.Compare(PropName, "ArmorHeaders", true) == 0)
                this.armorHeaders = PGPKeyManager.Descriptor.Instance.ParseString(e);
            else if (string.Compare(PropName, "ArmorBoundary", true) == 0)
                this.armorBoundary = PGPKeyManager.Descriptor.Instance.ParseString(e);
            else if (string.Compare(PropName, "HashAlgorithm", true) == 0)
                this.hashAlgorithm = PGPKeyManager.Descriptor.Instance.ParseString(e);
            else
                base.SetRuntimeProperty(PropName, e);
        }

        /// <summary>
        /// Protected wrapper over GetTempPath and SetTempPath, marked as a runtime property.
        /// </summary>
        [SBRuntimePropertyAttribute]
        protected string TempPath { get { return GetTempPath(); } set { SetTempPath(value); } }

        /// <summary>
        /// Keeps Owner as ownerComponent only when its type fits. Otherwise the field keeps its
        /// default of null.
        /// </summary>
        public PGPKeyManager(object Owner, object Collection)
            : base(Owner, Collection)
        {
            if (Owner is SBComponentOwner)
            {
                this.ownerComponent = (SBComponentOwner)Owner;
            }
            // Both keys start null, so Generate and every export, edit, revoke and validate call
            // raises ErrorInvalidState until Key is assigned or a generator or import call creates
            // a key.
            this.key = null;
            this.signingKey = null;
            this.armor = false;
            // Empty strings mean "leave as is": every use of these three fields checks
            // string.IsNullOrEmpty first.
            this.armorHeaders = "";
            this.armorBoundary = "";
            this.hashAlgorithm = "";
        }

        /// <summary>
        /// Frees both owned keys before base disposal. Each goes through the same object-temporary
        /// pattern used by the setters.
        /// </summary>
        override public void Dispose()
        {
            object tempObject;
            tempObject = this.key;
            SysUtils.FreeAndNil(ref tempObject);
            this.key = (TSBPGPKeyB)tempObject;
            tempObject = this.signingKey;
            SysUtils.FreeAndNil(ref tempObject);
            this.signingKey = (TSBPGPKeyB)tempObject;
            base.Dispose();
        }

        /// <summary>
        /// Static shortcut that applies ControlThrowsExceptionsDefault to the shared descriptor
        /// instance.
        /// </summary>
        static public void ControlThrowsExceptions()
        {
            ControlThrowsExceptionsDefault(PGPKeyManager.Descriptor.Instance);
        }

        /// <summary>
        /// Static shortcut that applies AssignDefaultPropertyValuesDefault to the shared descriptor
        /// instance.
        /// </summary>
        static public void AssignDefaultPropertyValues()
        {
            AssignDefaultPropertyValuesDefault(PGPKeyManager.Descriptor.Instance);
        }

        /// <summary>
        /// Generates a fresh secret key from settings already stored on Key: curve, QBits, key hash
        /// algorithm, timestamp, packet format, passphrase, size, algorithm, user name, expiry and
        /// protection. The result then replaces Key's secret part. Key must already be set and have
        /// a non-empty Username, unlike GeneratePair and GenerateLegacy, which create the holder
        /// themselves.
        /// </summary>
        [SBSerializableMethodAttribute("Generate")]
        public void Generate()
        {
            object tempObject;
            if (this.key == null)
                SysUtils.RaiseError(ErrorInvalidState, "No key provided");
            if (SysUtils.IsEmpty(this.key.Username))
                SysUtils.RaiseError(ErrorInvalidState, "No user name is included in the key");
            // A temporary native key. The finally block frees it whether generation succeeds or
            // fails, so the result survives only through AssignSecretKey.
            TElPGPSecretKey rkey = new TElPGPSecretKey();
            try
            {
                try
                {
                    rkey.Curve = this.key.FCurve;
                    rkey.QBits = this.key.QBits;
                    rkey.KeyHashAlgorithm = SBPGPUtilsBase.Unit.PGPHashAlgorithmFromStr(this.key.KeyHashAlgorithm);
                    rkey.Timestamp = SysUtils.ToDateTime(this.key.Timestamp);
                    rkey.UseOldPackets = this.key.OldPacketFormat;
                    // The handler is attached before Generate so that signatures produced during
                    // generation pick up the hashAlgorithm override.
                    rkey.OnBeforeSign += new TSBPGPBeforeSignEvent(this.SBPGPKeys_OnBeforeSign);
                    rkey.Generate(this.key.Passphrase, this.key.BitsInKey, SBPGPUtilsBase.Unit.PGPPublicKeyAlgorithmFromStr(this.key.PublicKeyAlgorithm), this.key.Username, this.key.OldPacketFormat, this.key.Expires);
                    // After generation the key is unlocked with Key's passphrase and re-protected
                    // with that same passphrase. The protection type, symmetric algorithm and hash
                    // algorithm named on Key are applied this way rather than through Generate.
                    rkey.Passphrase = this.key.Passphrase;
                    rkey.ChangeProtection(this.key.Passphrase, SBPGPUtilsBase.Unit.PGPProtectionTypeFromStr(this.key.Protection), SBPGPUtilsBase.Unit.PGPSymmetricAlgorithmFromStr(this.key.EncryptionAlgorithm), SBPGPUtilsBase.Unit.PGPHashAlgorithmFromStr(this.key.HashAlgorithm));
                    this.key.AssignSecretKey(rkey);
                }
                catch (Exception ex)
                {
                    // Any failure in the steps above, including a failing AssignSecretKey, is
                    // raised again through RaiseFromException with a generation failure message.
                    SBErrorUtils.RaiseFromException(ex, "Failed to generate a key");
                }
            }
            finally
            {
                tempObject = rkey;
                SysUtils.FreeAndNil(ref tempObject);
                rkey = (TElPGPSecretKey)tempObject;
            }
        }

        /// <summary>
        /// Generates a primary key with a subkey from explicit arguments and stores the result in
        /// Key, creating the holder if none exists. Each algorithm string may carry a curve after a
        /// colon. For example, "X:Y" gives algorithm "X" and curve "Y", while a plain "X" gives no
        /// curve.
        /// </summary>
        [SBSerializableMethodAttribute("GeneratePair")]
        public void GeneratePair(string username, string publicKeyAlgorithm, int bitsInKey, string subkeyAlgorithm, int subkeyBitsInKey, string passphrase, int expires)
        {
            object tempObject;
            string[] parts;
            // The user name must be non-empty and expires must be zero or more. Both checks run
            // before any key object is created.
            if (SysUtils.IsEmpty(username))
                SysUtils.RaiseError(ErrorInvalidParameter, "The user name is empty");
            if (expires < 0)
                SysUtils.RaiseError(ErrorInvalidParameter, "The value of expires must not be negative");
            string FPublicKeyAlgorithm;
            string PublicKeyCurve = "";
            // If the split returns null or no parts, the whole argument is used as the algorithm
            // name and the curve stays empty.
            parts = SysUtils.SplitString(publicKeyAlgorithm, ':', true);
            if (parts != null && parts.Length > 0)
            {
                FPublicKeyAlgorithm = parts[0];
                if (parts.Length > 1)
                {
                    PublicKeyCurve = parts[1];
                }
            }
            else
            {
                FPublicKeyAlgorithm = publicKeyAlgorithm;
            }
            string FSubkeyAlgorithm;
            string SubkeyAlgorithmCurve = "";
            parts = SysUtils.SplitString(subkeyAlgorithm, ':', true);
            if (parts != null && parts.Length > 0)
            {
                FSubkeyAlgorithm = parts[0];
                if (parts.Length > 1)
                {
                    SubkeyAlgorithmCurve = parts[1];
                }
            }
            else
            {
                FSubkeyAlgorithm = subkeyAlgorithm;
            }
            TElPGPSecretKey rkey = new TElPGPSecretKey();
            try
            {
                // Curve choice: the pair EDDSA with ECDH always gets the fixed curve value 5,
                // ignoring any curve text. Otherwise the primary key's curve wins over the
                // subkey's curve. With neither, Curve keeps its default. Algorithm names are
                // compared case-sensitively, so "eddsa" does not take the fixed branch.
                if (FPublicKeyAlgorithm == "EDDSA" && FSubkeyAlgorithm == "ECDH")
                {
                    rkey.Curve = 5;
                }
                else
                {
                    if (!string.IsNullOrEmpty(PublicKeyCurve))
                    {
                        rkey.Curve = SBPGPUtilsBase.Unit.PGPCurveFromOid(PublicKeyCurve);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(SubkeyAlgorithmCurve))
                        {
                            rkey.Curve = SBPGPUtilsBase.Unit.PGPCurveFromOid(SubkeyAlgorithmCurve);
                        }
                    }
                }
                rkey.OnBeforeSign += new TSBPGPBeforeSignEvent(this.SBPGPKeys_OnBeforeSign);
                // Both sizes and both algorithm codes go into a single Generate call. The curve,
                // if any, was set on rkey beforehand.
                rkey.Generate(passphrase, bitsInKey, SBPGPUtilsBase.Unit.PGPPublicKeyAlgorithmFromStr(FPublicKeyAlgorithm), subkeyBitsInKey, SBPGPUtilsBase.Unit.PGPPublicKeyAlgorithmFromStr(FSubkeyAlgorithm), username, expires);
                // Creates the holder on demand, so GeneratePair works on a freshly constructed
                // component.
                if (this.key == null)
                    this.key = new TSBPGPKeyB();
                this.key.AssignSecretKey(rkey);
            }
            finally
            {
                tempObject = rkey;
                SysUtils.FreeAndNil(ref tempObject);
                rkey = (TElPGPSecretKey)tempObject;
            }
        }

        /// <summary>
        /// Generates a single key with a fixed algorithm code of 1. The fifth Generate argument,
        /// which Generate fills from OldPacketFormat, is passed as true here. The same argument
        /// checks as GeneratePair apply, and the holder is created on demand.
        /// </summary>
        [SBSerializableMethodAttribute("GenerateLegacy")]
        public void GenerateLegacy(string username, int bitsInKey, string passphrase, int expires)
        {
            object tempObject;
            if (SysUtils.IsEmpty(username))
                SysUtils.RaiseError(ErrorInvalidParameter, "The user name is empty");
            if (expires < 0)
                SysUtils.RaiseError(ErrorInvalidParameter, "The value of expires must not be negative");
            TElPGPSecretKey rkey = new TElPGPSecretKey();
            try
            {
                rkey.OnBeforeSign += new TSBPGPBeforeSignEvent(this.SBPGPKeys_OnBeforeSign);
                rkey.Generate(passphrase, bitsInKey, 1, username, true, expires);
                if (this.key == null)
                    this.key = new TSBPGPKeyB();
                this.key.AssignSecretKey(rkey);
            }
            finally
            {
                tempObject = rkey;
                SysUtils.FreeAndNil(ref tempObject);
                rkey = (TElPGPSecretKey)tempObject;
            }
        }

        /// <summary>
        /// Writes the whole key to a file. A secret key is preferred over the public key, so a key
        /// holding both exports its secret part. Subkeys are refused, and a key with neither native
        /// part raises ErrorInvalidKey.
        /// </summary>
        [SBSerializableMethodAttribute("ExportToFile")]
        public void ExportToFile(string filename)
        {
            if (this.key == null)
                SysUtils.RaiseError(ErrorInvalidState, "No key provided");
            if (SysUtils.IsEmpty(filename))
                SysUtils.RaiseError(ErrorInvalidParameter, "The filename is not set");
            // This check comes after the null-key check, because reading IsSubkey on a null key
            // would throw before the intended error.
            if (this.key.IsSubkey)
                SysUtils.RaiseError(ErrorSubkeyNotSupported, "The operation is not supported on a subkey");
            if (this.key.NativeSecretKey is TElPGPSecretKey)
            {
                if (!string.IsNullOrEmpty(this.armorHeaders))
                    ((TElPGPSecretKey)this.key.NativeSecretKey).ArmorHeaders.Text = this.armorHeaders;
                if (!string.IsNullOrEmpty(this.armorBoundary))
                    ((TElPGPSecretKey)this.key.NativeSecretKey).ArmorBoundary = this.armorBoundary;
                ((TElPGPSecretKey)this.key.NativeSecretKey).SaveToFile(filename, this.armor);
            }
            else
            {
                if (this.key.NativePublicKey is TElPGPPublicKey)
                {
                    if (!string.IsNullOrEmpty(this.armorHeaders))
                        ((TElPGPPublicKey)this.key.NativePublicKey).ArmorHeaders.Text = this.armorHeaders;
                    if (!string.IsNullOrEmpty(this.armorBoundary))
                        ((TElPGPPublicKey)this.key.NativePublicKey).ArmorBoundary = this.armorBoundary;
                    ((TElPGPPublicKey)this.key.NativePublicKey).SaveToFile(filename, this.armor);
                }
                else
                    SysUtils.RaiseError(ErrorInvalidKey, "Invalid key");
            }
        }

        /// <summary>
        /// Writes only the public part. Both native parts, when present, are added to a temporary
        /// keyring, and its first public entry is saved. Because PublicCount is checked after
        /// adding a secret key, a key holding only a secret part can still export its public side
        /// through the keyring.
        /// </summary>
        [SBSerializableMethodAttribute("ExportPublicToFile")]
        public void ExportPublicToFile(string filename)
        {
            object tempObject;
            if (SysUtils.IsEmpty(filename))
                SysUtils.RaiseError(ErrorInvalidParameter, "The filename is not set");
            if (this.key == null)
                SysUtils.RaiseError(ErrorInvalidState, "No key provided");
            TElPGPKeyring Kr = new TElPGPKeyring(null);
            try
            {
                if (this.key.NativeSecretKey is TElPGPSecretKey)
                    Kr.AddSecretKey(((TElPGPSecretKey)this.key.NativeSecretKey));
                if (this.key.NativePublicKey is TElPGPPublicKey)
                    Kr.AddPublicKey(((TElPGPPublicKey)this.key.NativePublicKey));
                // With no public entry the method raises ErrorNoPublicKey. Armor settings are
                // applied to the keyring entry, not to the managed key.
                if (Kr.PublicCount > 0)
                {
                    if (!string.IsNullOrEmpty(this.armorHeaders))
                        Kr[0].ArmorHeaders.Text = this.armorHeaders;
                    if (!string.IsNullOrEmpty(this.armorBoundary))
                        Kr[0].ArmorBoundary = this.armorBoundary;
                    Kr[0].SaveToFile(filename, this.armor);
                }
                else
                    SysUtils.RaiseError(ErrorNoPublicKey, "No public key is available");
            }
            finally
            {
                tempObject = Kr;
                SysUtils.FreeAndNil(ref tempObject);
                Kr = (TElPGPKeyring)tempObject;
            }
        }

        /// <summary>
        /// Loads a key file by first trying it as a secret key and then as a public key. Exceptions
        /// from each attempt are swallowed, and only when both fail does the method raise
        /// ErrorInvalidKey. Key is created or assigned only after a load succeeds.
        /// </summary>
        [SBSerializableMethodAttribute("ImportFromFile")]
        public void ImportFromFile(string filename)
        {
            TElPGPSecretKey skey;
            TElPGPPublicKey pkey;
            if (SysUtils.IsEmpty(filename))
                SysUtils.RaiseError(ErrorInvalidParameter, "The filename is not set");
            bool AOK;
            AOK = false;
            // AOK records whether an attempt succeeded. It gates the public-key attempt and the
            // final error.
            skey = new TElPGPSecretKey();
            object tempObject;
            try
            {
                skey.LoadFromFile(filename);
                if (this.key == null)
                    this.key = new TSBPGPKeyB();
                this.key.AssignSecretKey(skey);
                AOK = true;
            }
            catch (Exception)
            {
            }
            finally
            {
                tempObject = skey;
                SysUtils.FreeAndNil(ref tempObject);
                skey = (TElPGPSecretKey)tempObject;
            }
            // The public-key attempt reopens the file from its name, so it starts from the
            // beginning no matter how far the secret-key attempt read.
            if (!AOK)
            {
                pkey = new TElPGPPublicKey();
                try
                {
                    pkey.LoadFromFile(filename);
                    if (this.key == null)
                        this.key = new TSBPGPKeyB();
                    this.key.AssignPublicKey(pkey);
                    AOK = true;
                }
                catch (Exception)
                {
                }
                finally
                {
                    tempObject = pkey;
                    SysUtils.FreeAndNil(ref tempObject);
                    pkey = (TElPGPPublicKey)tempObject;
                }
            }
            if (!AOK)
                SysUtils.RaiseError(ErrorInvalidKey, "Invalid key data");
        }

        /// <summary>
        /// Writes the whole key at the stream's current position, preferring the secret part. The
        /// stream is neither rewound nor closed here. Validation order: stream, key presence,
        /// subkey, native part.
        /// </summary>
        [SBSerializableMethodAttribute("ExportToStream")]
        public void ExportToStream(Stream outputStream)
        {
            if (outputStream == null)
                SysUtils.RaiseError(ErrorInvalidParameter, "No output stream provided");
            if (this.key == null)
                SysUtils.RaiseError(ErrorInvalidState, "No key provided");
            if (this.key.IsSubkey)
                SysUtils.RaiseError(ErrorSubkeyNotSupported, "The operation is not supported on a subkey");
            // Raising here when neither native part is present lets the else branch below cast
            // NativePublicKey without checking it again.
            if ((!(this.key.NativeSecretKey is TElPGPSecretKey)) && (!(this.key.NativePublicKey is TElPGPPublicKey)))
                SysUtils.RaiseError(ErrorInvalidKey, "Invalid key");
            Stream IntOutStream = outputStream;
            if (this.key.NativeSecretKey is TElPGPSecretKey)
            {
                if (!string.IsNullOrEmpty(this.armorHeaders))
                    ((TElPGPSecretKey)this.key.NativeSecretKey).ArmorHeaders.Text = this.armorHeaders;
                if (!string.IsNullOrEmpty(this.armorBoundary))
                    ((TElPGPSecretKey)this.key.NativeSecretKey).ArmorBoundary = this.armorBoundary;
                ((TElPGPSecretKey)this.key.NativeSecretKey).SaveToStream(IntOutStream, this.armor);
            }
            else
            {
                if (!string.IsNullOrEmpty(this.armorHeaders))
                    ((TElPGPPublicKey)this.key.NativePublicKey).ArmorHeaders.Text = this.armorHeaders;
                if (!string.IsNullOrEmpty(this.armorBoundary))
                    ((TElPGPPublicKey)this.key.NativePublicKey).ArmorBoundary = this.armorBoundary;
                ((TElPGPPublicKey)this.key.NativePublicKey).SaveToStream(IntOutStream, this.armor);
            }
        }

        /// <summary>
        /// Stream version of ExportPublicToFile. It builds the same temporary keyring, raises
        /// ErrorNoPublicKey when the keyring has no public entry, and writes the first entry at the
        /// stream's current position.
        /// </summary>
        [SBSerializableMethodAttribute("ExportPublicToStream")]
        public void ExportPublicToStream(Stream outputStream)
        {
            object tempObject;
            if (outputStream == null)
                SysUtils.RaiseError(ErrorInvalidParameter, "No output stream provided");
            if (this.key == null)
                SysUtils.RaiseError(ErrorInvalidState, "No key provided");
            TElPGPKeyring Kr = new TElPGPKeyring(null);
            try
            {
                if (this.key.NativeSecretKey is TElPGPSecretKey)
                    Kr.AddSecretKey(((TElPGPSecretKey)this.key.NativeSecretKey));
                if (this.key.NativePublicKey is TElPGPPublicKey)
                    Kr.AddPublicKey(((TElPGPPublicKey)this.key.NativePublicKey));
                if (Kr.PublicCount == 0)
                    SysUtils.RaiseError(ErrorNoPublicKey, "No public key is available");
                Stream IntOutStream = outputStream;
                if (!string.IsNullOrEmpty(this.armorHeaders))
                    Kr[0].ArmorHeaders.Text = this.armorHeaders;
                if (!string.IsNullOrEmpty(this.armorBoundary))
                    Kr[0].ArmorBoundary = this.armorBoundary;
                Kr[0].SaveToStream(IntOutStream, this.armor);
            }
            finally
            {
                tempObject = Kr;
                SysUtils.FreeAndNil(ref tempObject);
                Kr = (TElPGPKeyring)tempObject;
            }
        }

        /// <summary>
        /// Loads a key from a stream, trying it first as a secret key and then as a public key.
        /// Swallowed failures and a final ErrorInvalidKey follow the same pattern as
        /// ImportFromFile.
        /// </summary>
        [SBSerializableMethodAttribute("ImportFromStream")]
        public void ImportFromStream(Stream inputStream)
        {
            object tempObject;
            TElPGPSecretKey skey;
            TElPGPPublicKey pkey;
            if (inputStream == null)
                SysUtils.RaiseError(ErrorInvalidParameter, "No input stream provided");
            bool AOK;
            AOK = false;
            Stream IntInStream = inputStream;
            skey = new TElPGPSecretKey();
            try
            {
                // Each attempt rewinds to offset 0, so the key data must start at the beginning of
                // the stream. Anything the caller placed before the current position is read as
                // well.
                SBStreams.__Global.SetStreamPosition(IntInStream, 0L);
                skey.LoadFromStream(IntInStream);
                if (this.key == null)
                    this.key = new TSBPGPKeyB();
                this.key.AssignSecretKey(skey);
                AOK = true;
            }
            catch (Exception)
            {
            }
            finally
            {
                tempObject = skey;
                SysUtils.FreeAndNil(ref tempObject);
                skey = (TElPGPSecretKey)tempObject;
            }
            if (!AOK)
            {
                pkey = new TElPGPPublicKey();
                try
                {
                    // Rewinding again is needed because the failed secret-key attempt may have
                    // consumed part of the stream.
                    SBStreams.__Global.SetStreamPosition(IntInStream, 0L);
                    pkey.LoadFromStream(IntInStream);
                    if (this.key == null)
                        this.key = new TSBPGPKeyB();
                    this.key.AssignPublicKey(pkey);
                    AOK = true;
                }
                catch (Exception)
                {
                }
                finally
                {
                    tempObject = pkey;
                    SysUtils.FreeAndNil(ref tempObject);
                    pkey = (TElPGPPublicKey)tempObject;
                }
            }
            if (!AOK)
                SysUtils.RaiseError(ErrorInvalidKey, "Invalid key data");
        }

        /// <summary>
        /// Returns the whole key as bytes, preferring the secret part, in the same order and with
        /// the same checks as ExportToFile. The subkey check sits inside try so that the temporary
        /// MemoryStream is still freed when it raises.
        /// </summary>
        [SBSerializableMethodAttribute("Export")]
        public byte[] Export()
        {
            object tempObject;
            if (this.key == null)
                SysUtils.RaiseError(ErrorInvalidState, "No key provided");
            MemoryStream OutStream = new MemoryStream();
            byte[] Result = default(byte[]);
            try
            {
                if (this.key.IsSubkey)
                    SysUtils.RaiseError(ErrorSubkeyNotSupported, "The operation is not supported on a subkey");
                if (this.key.NativeSecretKey is TElPGPSecretKey)
                {
                    if (!string.IsNullOrEmpty(this.armorHeaders))
                        ((TElPGPSecretKey)this.key.NativeSecretKey).ArmorHeaders.Text = this.armorHeaders;
                    if (!string.IsNullOrEmpty(this.armorBoundary))
                        ((TElPGPSecretKey)this.key.NativeSecretKey).ArmorBoundary = this.armorBoundary;
                    ((TElPGPSecretKey)this.key.NativeSecretKey).SaveToStream(OutStream, this.armor);
                    // The bytes are taken from the temporary stream right after saving, before the
                    // finally block frees that stream.
                    Result = SBStreams.__Global.StreamReadAll(OutStream);
                }
                else
                {
                    if (this.key.NativePublicKey is TElPGPPublicKey)
                    {
                        if (!string.IsNullOrEmpty(this.armorHeaders))
                            ((TElPGPPublicKey)this.key.NativePublicKey).ArmorHeaders.Text = this.armorHeaders;
                        if (!string.IsNullOrEmpty(this.armorBoundary))
                            ((TElPGPPublicKey)this.key.NativePublicKey).ArmorBoundary = this.armorBoundary;
                        ((TElPGPPublicKey)this.key.NativePublicKey).SaveToStream(OutStream, this.armor);
                        Result = SBStreams.__Global.StreamReadAll(OutStream);
                    }
                    else
                        SysUtils.RaiseError(ErrorInvalidKey, "Invalid key");
                }
            }
            finally
            {
                tempObject = OutStream;
                SysUtils.FreeAndNil(ref tempObject);
                OutStream = (MemoryStream)tempObject;
            }
            return Result;
        }

        /// <summary>
        /// Byte-array version of ExportPublicToStream. The return inside try hands back bytes that
        /// were already read. The finally block then frees both the keyring and the stream before
        /// the caller receives the array.
        /// </summary>
        [SBSerializableMethodAttribute("ExportPublic")]
        public byte[] ExportPublic()
        {
            object tempObject;
            if (this.key == null)
                SysUtils.RaiseError(ErrorInvalidState, "No key provided");
            TElPGPKeyring Kr = new TElPGPKeyring(null);
            MemoryStream OutStream = new MemoryStream();
            try
            {
                if (this.key.NativeSecretKey is TElPGPSecretKey)
                    Kr.AddSecretKey(((TElPGPSecretKey)this.key.NativeSecretKey));
                if (this.key.NativePublicKey is TElPGPPublicKey)
                    Kr.AddPublicKey(((TElPGPPublicKey)this.key.NativePublicKey));
                if (Kr.PublicCount == 0)
                    SysUtils.RaiseError(ErrorNoPublicKey, "No public key is available");
                if (!string.IsNullOrEmpty(this.armorHeaders))
                    Kr[0].ArmorHeaders.Text = this.armorHeaders;
                if (!string.IsNullOrEmpty(this.armorBoundary))
                    Kr[0].ArmorBoundary = this.armorBoundary;
                Kr[0].SaveToStream(OutStream, this.armor);
                return SBStreams.__Global.StreamReadAll(OutStream);
            }
            finally
            {
                tempObject = Kr;
                SysUtils.FreeAndNil(ref tempObject);
                Kr = (TElPGPKeyring)tempObject;
                tempObject = OutStream;
                SysUtils.FreeAndNil(ref tempObject);
                OutStream = (MemoryStream)tempObject;
            }
        }

        /// <summary>
        /// Copies the blob into a temporary MemoryStream and runs the same secret-then-public
        /// loading sequence as ImportFromStream. ErrorInvalidKey is raised only after the stream
        /// has been freed and both attempts have failed.
        /// </summary>
        [SBSerializableMethodAttribute("Import")]
        public void Import(byte[] keyBlob)
        {
            object tempObject;
            TElPGPSecretKey skey;
            TElPGPPublicKey pkey;
            bool AOK;
            AOK = false;
            MemoryStream tmps = new MemoryStream();
            try
            {
                SBStreams.__Global.StreamWrite(tmps, keyBlob);
                // Writing leaves the position at the end, so the stream is rewound before the
                // first load.
                SBStreams.__Global.SetStreamPosition(tmps, 0L);
                skey = new TElPGPSecretKey();
                try
                {
                    skey.LoadFromStream(tmps);
                    if (this.key == null)
                        this.key = new TSBPGPKeyB();
                    this.key.AssignSecretKey(skey);
                    AOK = true;
                }
                catch (Exception)
                {
                }
                finally
                {
                    tempObject = skey;
                    SysUtils.FreeAndNil(ref tempObject);
                    skey = (TElPGPSecretKey)tempObject;
                }
                if (!AOK)
                {
                    pkey = new TElPGPPublicKey();
                    try
                    {
                        // Rewound again so that the public-key attempt sees the blob from its
                        // start.
                        SBStreams.__Global.SetStreamPosition(tmps, 0L);
                        pkey.LoadFromStream(tmps);
                        if (this.key == null)
                            this.key = new TSBPGPKeyB();
                        this.key.AssignPublicKey(pkey);
                        AOK = true;
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        tempObject = pkey;
                        SysUtils.FreeAndNil(ref tempObject);
                        pkey = (TElPGPPublicKey)tempObject;
                    }
                }
            }
            finally
            {
                tempObject = tmps;
                SysUtils.FreeAndNil(ref tempObject);
                tmps = (MemoryStream)tempObject;
            }
            if (!AOK)
                SysUtils.RaiseError(ErrorInvalidKey, "Invalid key data");
        }

        /// <summary>
        /// Adds a user ID to the primary key. A native secret key binds the user itself. A
        /// public-only key needs SigningKey's secret key, which certifies the new user ID and
        /// attaches the signature to it. The subkey check runs inside try so that the temporary
        /// user ID is freed when it raises.
        /// </summary>
        [SBSerializableMethodAttribute("BindUser")]
        public void BindUser(string username)
        {
            object tempObject;
            if (SysUtils.IsEmpty(username))
                SysUtils.RaiseError(ErrorInvalidParameter, "The user name is empty");
            if (this.key == null)
                SysUtils.RaiseError(ErrorInvalidState, "No key provided");
            TElPGPUserID u = new TElPGPUserID();
            try
            {
                u.Name = username;
                if (this.key.IsSubkey)
                    SysUtils.RaiseError(ErrorSubkeyNotSupported, "The operation is not supported on a subkey");
                if (this.key.NativeSecretKey is TElPGPSecretKey)
                {
                    ((TElPGPSecretKey)this.key.NativeSecretKey).BindUser(u);
                }
                else
                {
                    if (this.key.NativePublicKey is TElPGPPublicKey)
                    {
                        // The secret-key check happens before the signature object is created, so
                        // a missing signer leaves nothing to free in this branch.
                        TElPGPSignature sig;
                        int UID;
                        if (((this.signingKey == null) || (this.signingKey.NativeSecretKey == null)))
                            SysUtils.RaiseError(ErrorNoSecretKey, "No secret key is available");
                        sig = new TElPGPSignature();
                        try
                        {
                            // Stamps the certification with the current UTC time before signing.
                            sig.CreationTime = SBUtils.__Global.DateTimeUtcNow();
                            // The user ID is added first because Sign and AddSignature both need
                            // the key's own user ID entry, looked up by the index AddUserID
                            // returns, rather than the temporary u.
                            UID = ((TElPGPPublicKey)this.key.NativePublicKey).AddUserID(u);
                            this.signingKey.NativeSecretKey.Sign(((TElPGPPublicKey)this.key.NativePublicKey), ((TElPGPPublicKey)this.key.NativePublicKey).get_UserIDs(UID), sig, sig.CertificationType);
                            ((TElPGPPublicKey)this.key.NativePublicKey).get_UserIDs(UID).AddSignature(sig);
                        }
                        finally
                        {
                            tempObject = sig;
                            SysUtils.FreeAndNil(ref tempObject);
                            sig = (TElPGPSignature)tempObject;
                        }
                    }
                    else
                        SysUtils.RaiseError(ErrorInvalidKey, "Invalid key");
                }
            }
            finally
            {
                tempObject = u;
                SysUtils.FreeAndNil(ref tempObject);
                u = (TElPGPUserID)tempObject;
            }
        }

        /// <summary>
        /// Generates a new subkey and attaches it to the primary key. With a native secret key, the
        /// subkey is protected with whatever Passphrase that key currently holds. With only a
        /// public key, a subkey is generated with an empty passphrase and just its public part is
        /// added. The generated secret half is freed with the temporary.
        /// </summary>
        [SBSerializableMethodAttribute("AddSubkey")]
        public void AddSubkey(int bitsInKey, string algorithm, int expires)
        {
            object tempObject;
            if (this.key == null)
                SysUtils.RaiseError(ErrorInvalidState, "No key provided");
            if (this.key.IsSubkey)
                SysUtils.RaiseError(ErrorSubkeyNotSupported, "The operation is not supported on a subkey");
            TElPGPSecretSubkey ssubkey;
            if (this.key.NativeSecretKey is TElPGPSecretKey)
            {
                ssubkey = new TElPGPSecretSubkey();
                try
                {
                    ssubkey.Generate(this.key.NativeSecretKey.Passphrase, bitsInKey, SBPGPUtilsBase.Unit.PGPPublicKeyAlgorithmFromStr(algorithm), true, expires);
                    ((TElPGPSecretKey)this.key.NativeSecretKey).AddSubkey(ssubkey);
                }
                finally
                {
                    tempObject = ssubkey;
                    SysUtils.FreeAndNil(ref tempObject);
                    ssubkey = (TElPGPSecretSubkey)tempObject;
                }
            }
            else
            {
                if (this.key.NativePublicKey is TElPGPPublicKey)
                {
                    ssubkey = new TElPGPSecretSubkey();
                    try
                    {
                        ssubkey.Generate("", bitsInKey, SBPGPUtilsBase.Unit.PGPPublicKeyAlgorithmFromStr(algorithm), true, expires);
                        ((TElPGPPublicKey)this.key.NativePublicKey).AddSubkey(ssubkey.PublicKey);
                    }
                    finally
                    {
                        tempObject = ssubkey;
                        SysUtils.FreeAndNil(ref tempObject);
                        ssubkey = (TElPGPSecretSubkey)tempObject;
                    }
                }
                else
                    SysUtils.RaiseError(ErrorInvalidKey, "Invalid key");
            }
        }

        /// <summary>
        /// Removes a subkey by index from whichever native part is present, secret first. This
        /// method does not range-check the index; that is left to the native key's RemoveSubkey.
        /// </summary>
        [SBSerializableMethodAttribute("RemoveSubkey")]
        public void RemoveSubkey(int subkeyIndex)
        {
            if (this.key == null)
                SysUtils.RaiseError(ErrorInvalidState, "No key provided");
            if (this.key.IsSubkey)
                SysUtils.RaiseError(ErrorSubkeyNotSupported, "The operation is not supported on a subkey");
            if (this.key.NativeSecretKey is TElPGPSecretKey)
            {
                ((TElPGPSecretKey)this.key.NativeSecretKey).RemoveSubkey(subkeyIndex);
            }
            else
            {
                if (this.key.NativePublicKey is TElPGPPublicKey)
                {
                    ((TElPGPPublicKey)this.key.NativePublicKey).RemoveSubkey(subkeyIndex);
                }
                else
                    SysUtils.RaiseError(ErrorInvalidKey, "Invalid key");
            }
        }

        /// <summary>
        /// Removes a user ID by index. With a secret key it acts on that key's PublicKey and raises
        /// ErrorNoPublicKey when there is none. The index is passed on without a range check here.
        /// </summary>
        [SBSerializableMethodAttribute("RemoveUser")]
        public void RemoveUser(int usernameIndex)
        {
            if (this.key == null)
                SysUtils.RaiseError(ErrorInvalidState, "No key provided");
            if (this.key.IsSubkey)
                SysUtils.RaiseError(ErrorSubkeyNotSupported, "The operation is not supported on a subkey");
            if (this.key.NativeSecretKey is TElPGPSecretKey)
            {
                if (((TElPGPSecretKey)this.key.NativeSecretKey).PublicKey == null)
                    SysUtils.RaiseError(ErrorNoPublicKey, "No public key is available");
                ((TElPGPSecretKey)this.key.NativeSecretKey).PublicKey.RemoveUserID(usernameIndex);
            }
            else
            {
                if (this.key.NativePublicKey is TElPGPPublicKey)
                {
                    ((TElPGPPublicKey)this.key.NativePublicKey).RemoveUserID(usernameIndex);
                }
                else
                    SysUtils.RaiseError(ErrorInvalidKey, "Invalid key");
            }
        }

        /// <summary>
        /// Tests a passphrase by placing it on the native secret key and asking PassphraseValid.
        /// The finally block restores the previous passphrase whatever the result, or if an
        /// exception occurs, so the key's stored passphrase is unchanged. The secret key is used
        /// through its base type, so no type check is needed here.
        /// </summary>
        [SBSerializableMethodAttribute("CheckPassphrase")]
        public bool CheckPassphrase(string passphrase)
        {
            string SavePassphrase;
            if (this.key == null)
                SysUtils.RaiseError(ErrorInvalidState, "No key provided");
            if (this.key.NativeSecretKey == null)
                SysUtils.RaiseError(ErrorNoSecretKey, "No secret key is available");
            SavePassphrase = this.key.NativeSecretKey.Passphrase;
            try
            {
                this.key.NativeSecretKey.Passphrase = passphrase;
                return this.key.NativeSecretKey.PassphraseValid();
            }
            finally
            {
                this.key.NativeSecretKey.Passphrase = SavePassphrase;
            }
        }

        /// <summary>
        /// Unlocks with oldPassphrase and re-protects with newPassphrase using the ptNormal
        /// protection type. Unlike CheckPassphrase, nothing is restored afterwards: oldPassphrase
        /// stays assigned to the key before the change.
        /// </summary>
        [SBSerializableMethodAttribute("ChangePassphrase")]
        public void ChangePassphrase(string oldPassphrase, string newPassphrase)
        {
            if (this.key == null)
                SysUtils.RaiseError(ErrorInvalidState, "No key provided");
            if (this.key.NativeSecretKey == null)
                SysUtils.RaiseError(ErrorNoSecretKey, "No secret key is available");
            this.key.NativeSecretKey.Passphrase = oldPassphrase;
            this.key.NativeSecretKey.ChangePassphrase(newPassphrase, SBPGPConstants.TSBPGPProtectionType.ptNormal);
        }

        /// <summary>
        /// Same unlocking step as ChangePassphrase, but with a caller-chosen protection type given
        /// as an int. The encryption and hash algorithms are given by name and converted with the
        /// PGPUtils helpers.
        /// </summary>
        [SBSerializableMethodAttribute("ChangeProtection")]
        public void ChangeProtection(string oldPassphrase, string newPassphrase, [SBParamTypeAttribute("PGPProtectionType")] int protection, string encryptionAlgorithm, string hashAlgorithm)
        {
            if (this.key == null)
                SysUtils.RaiseError(ErrorInvalidState, "No key provided");
            if (this.key.NativeSecretKey == null)
                SysUtils.RaiseError(ErrorNoSecretKey, "No secret key is available");
            this.key.NativeSecretKey.Passphrase = oldPassphrase;
            this.key.NativeSecretKey.ChangeProtection(newPassphrase, SBPGPUtilsBase.Unit.PGPProtectionTypeFromStr(protection), SBPGPUtilsBase.Unit.PGPSymmetricAlgorithmFromStr(encryptionAlgorithm), SBPGPUtilsBase.Unit.PGPHashAlgorithmFromStr(hashAlgorithm));
        }

        /// <summary>
        /// Starts from the key's own Valid value. For a primary key already rated validated or not
        /// strictly validated, it checks every subkey binding signature. A verified binding that is
        /// strictly valid lifts the result from not strictly validated to validated. A verification
        /// exception turns the result into ValidityInternalFailure and stops the scan.
        /// </summary>
        [SBSerializableMethodAttribute("Validate")]
        public int Validate()
        {
            if (this.key == null)
                SysUtils.RaiseError(ErrorInvalidState, "No key provided");
            int SubkeyIndex;
            int SigIndex;
            TElPGPPublicKey PK;
            int Result = ValidityUnknown;
            // Key.Valid is read only when a native part exists; without one the method raises
            // ErrorInvalidKey rather than returning ValidityUnknown.
            if (this.key.NativeSecretKey != null || this.key.NativePublicKey != null)
            {
                Result = this.key.Valid;
                if (this.key.IsSubkey == false && (Result == ValidityNotStrictlyValidated || Result == ValidityValidated))
                {
                    // This method prefers the public part, unlike the other operations. It falls
                    // back to the secret key's PublicKey only when no native public key is held.
                    if (this.key.NativePublicKey != null)
                        PK = ((TElPGPPublicKey)this.key.NativePublicKey);
                    else
                        PK = ((TElPGPSecretKey)this.key.NativeSecretKey).PublicKey;
                    if (PK != null)
                    {
                        {
                            // Loop bounds are inclusive. A key with no subkeys gives a bound of
                            // -1, so the loop body never runs and Result keeps Key.Valid.
                            int stop1 = PK.SubkeyCount - 1;
                            for (SubkeyIndex = 0; SubkeyIndex <= stop1; SubkeyIndex++)
                            {
                                {
                                    int stop2 = PK[SubkeyIndex].SignatureCount - 1;
                                    for (SigIndex = 0; SigIndex <= stop2; SigIndex++)
                                    {
                                        if (PK[SubkeyIndex][SigIndex].IsSubkeyBinding())
                                        {
                                            try
                                            {
                                                // Verify is evaluated before the Result test, so it
                                                // runs even once Result is already
                                                // ValidityValidated, and an exception from it still
                                                // yields ValidityInternalFailure. Trace: Valid is 1
                                                // and the first binding verifies with StrictlyValid
                                                // true, giving 0. Later bindings no longer change
                                                // the result.
                                                if (PK.Verify(PK[SubkeyIndex], PK[SubkeyIndex][SigIndex]) && Result != ValidityValidated)
                                                {
                                                    Result = ValidityNotStrictlyValidated;
                                                    if (PK[SubkeyIndex][SigIndex].StrictlyValid)
                                                        Result = ValidityValidated;
                                                }
                                            }
                                            catch (Exception)
                                            {
                                                Result = ValidityInternalFailure;
                                                // This break leaves only the signature loop. The
                                                // check after it stops the subkey loop as well.
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (Result == ValidityInternalFailure)
                                    break;
                            }
                        }
                    }
                }
            }
            else
                SysUtils.RaiseError(ErrorInvalidKey, "Invalid key");
            return Result;
        }

        /// <summary>
        /// Revokes the primary key with a signature timestamped now in UTC. A secret key revokes
        /// its own PublicKey. A public-only key is revoked by SigningKey's secret key, which must
        /// be present. The temporary signature object is freed afterwards in either case.
        /// </summary>
        [SBSerializableMethodAttribute("RevokeKey")]
        public void RevokeKey()
        {
            object tempObject;
            if (this.key == null)
                SysUtils.RaiseError(ErrorInvalidState, "No key provided");
            if (this.key.IsSubkey)
                SysUtils.RaiseError(ErrorSubkeyNotSupported, "The operation is not supported on a subkey");
            TElPGPSignature revsig;
            if (this.key.NativeSecretKey is TElPGPSecretKey)
            {
                revsig = new TElPGPSignature();
                try
                {
                    revsig.CreationTime = SBUtils.__Global.DateTimeUtcNow();
                    this.key.NativeSecretKey.Revoke(((TElPGPSecretKey)this.key.NativeSecretKey).PublicKey, revsig);
                }
                finally
                {
                    tempObject = revsig;
                    SysUtils.FreeAndNil(ref tempObject);
                    revsig = (TElPGPSignature)tempObject;
                }
            }
            else
            {
                if (this.key.NativePublicKey is TElPGPPublicKey)
                {
                    if (((this.signingKey == null) || (this.signingKey.NativeSecretKey == null)))
                        SysUtils.RaiseError(ErrorNoSecretKey, "No secret key is available");
                    revsig = new TElPGPSignature();
                    try
                    {
                        revsig.CreationTime = SBUtils.__Global.DateTimeUtcNow();
                        this.signingKey.NativeSecretKey.Revoke(((TElPGPPublicKey)this.key.NativePublicKey), revsig);
                    }
                    finally
                    {
                        tempObject = revsig;
                        SysUtils.FreeAndNil(ref tempObject);
                        revsig = (TElPGPSignature)tempObject;
                    }
                }
                else
                    SysUtils.RaiseError(ErrorInvalidKey, "Invalid key");
            }
        }

        /// <summary>
        /// Revokes the subkey at subkeyIndex, which must lie in 0 to SubkeyCount - 1 of the
        /// relevant public key. Example: with 2 subkeys, index 2 raises ErrorInvalidParameter. In
        /// the public-only branch the index is checked before the signer, so a bad index is
        /// reported first.
        /// </summary>
        [SBSerializableMethodAttribute("RevokeSubkey")]
        public void RevokeSubkey(int subkeyIndex)
        {
            object tempObject;
            if (this.key == null)
                SysUtils.RaiseError(ErrorInvalidState, "No key provided");
            if (this.key.IsSubkey)
                SysUtils.RaiseError(ErrorSubkeyNotSupported, "The operation is not supported on a subkey");
            TElPGPSignature revsig;
            if (this.key.NativeSecretKey is TElPGPSecretKey)
            {
                if (((subkeyIndex < 0) || (subkeyIndex >= ((TElPGPSecretKey)this.key.NativeSecretKey).PublicKey.SubkeyCount)))
                    SysUtils.RaiseError(ErrorInvalidParameter, "Invalid subkey index");
                revsig = new TElPGPSignature();
                try
                {
                    revsig.CreationTime = SBUtils.__Global.DateTimeUtcNow();
                    this.key.NativeSecretKey.Revoke(((TElPGPSecretKey)this.key.NativeSecretKey).PublicKey[subkeyIndex], revsig);
                }
                finally
                {
                    tempObject = revsig;
                    SysUtils.FreeAndNil(ref tempObject);
                    revsig = (TElPGPSignature)tempObject;
                }
            }
            else
            {
                if (this.key.NativePublicKey is TElPGPPublicKey)
                {
                    if (((subkeyIndex < 0) || (subkeyIndex >= ((TElPGPPublicKey)this.key.NativePublicKey).SubkeyCount)))
                        SysUtils.RaiseError(ErrorInvalidParameter, "Invalid subkey index");
                    if (((this.signingKey == null) || (this.signingKey.NativeSecretKey == null)))
                        SysUtils.RaiseError(ErrorNoSecretKey, "No secret key is available");
                    revsig = new TElPGPSignature();
                    try
                    {
                        revsig.CreationTime = SBUtils.__Global.DateTimeUtcNow();
                        this.signingKey.NativeSecretKey.Revoke(((TElPGPPublicKey)this.key.NativePublicKey)[subkeyIndex], revsig);
                    }
                    finally
                    {
                        tempObject = revsig;
                        SysUtils.FreeAndNil(ref tempObject);
                        revsig = (TElPGPSignature)tempObject;
                    }
                }
                else
                    SysUtils.RaiseError(ErrorInvalidKey, "Invalid key");
            }
        }

        /// <summary>
        /// Finds the first subkey whose KeyID2Str(KeyID(), true) text equals keyID and revokes it.
        /// String.Compare here is case-sensitive, so keyID must match that text exactly. If no
        /// subkey matches, the method raises ErrorNotFound before any signer check.
        /// </summary>
        [SBSerializableMethodAttribute("RevokeSubkeybyID")]
        public void RevokeSubkeybyID(string keyID)
        {
            object tempObject;
            if (this.key == null)
                SysUtils.RaiseError(ErrorInvalidState, "No key provided");
            if (this.key.IsSubkey)
                SysUtils.RaiseError(ErrorSubkeyNotSupported, "The operation is not supported on a subkey");
            TElPGPSignature revsig;
            int i;
            int Idx;
            string id;
            if (this.key.NativeSecretKey is TElPGPSecretKey)
            {
                Idx = -1;
                {
                    int stop3 = ((TElPGPSecretKey)this.key.NativeSecretKey).PublicKey.SubkeyCount - 1;
                    for (i = 0; i <= stop3; i++)
                    {
                        id = SBPGPUtils.__Global.KeyID2Str(((TElPGPSecretKey)this.key.NativeSecretKey).PublicKey[i].KeyID(), true);
                        if (String.Compare(id,keyID) == 0)
                        {
                            Idx = i;
                            break;
                        }
                    }
                }
                if (Idx == -1)
                    SysUtils.RaiseError(ErrorNotFound, "No subkey found with the specified key ID");
                revsig = new TElPGPSignature();
                try
                {
                    revsig.CreationTime = SBUtils.__Global.DateTimeUtcNow();
                    this.key.NativeSecretKey.Revoke(((TElPGPSecretKey)this.key.NativeSecretKey).PublicKey[Idx], revsig);
                }
                finally
                {
                    tempObject = revsig;
                    SysUtils.FreeAndNil(ref tempObject);
                    revsig = (TElPGPSignature)tempObject;
                }
            }
            else
            {
                if (this.key.NativePublicKey is TElPGPPublicKey)
                {
                    Idx = -1;
                    {
                        int stop4 = ((TElPGPPublicKey)this.key.NativePublicKey).SubkeyCount - 1;
                        for (i = 0; i <= stop4; i++)
                        {
                            id = SBPGPUtils.__Global.KeyID2Str(((TElPGPPublicKey)this.key.NativePublicKey)[i].KeyID(), true);
                            if (String.Compare(id,keyID) == 0)
                            {
                                Idx = i;
                                break;
                            }
                        }
                    }
                    if (Idx == -1)
                        SysUtils.RaiseError(ErrorNotFound, "No subkey found with the specified key ID");
                    if (((this.signingKey == null) || (this.signingKey.NativeSecretKey == null)))
                        SysUtils.RaiseError(ErrorNoSecretKey, "No secret key is available");
                    revsig = new TElPGPSignature();
                    try
                    {
                        revsig.CreationTime = SBUtils.__Global.DateTimeUtcNow();
                        this.signingKey.NativeSecretKey.Revoke(((TElPGPPublicKey)this.key.NativePublicKey)[Idx], revsig);
                    }
                    finally
                    {
                        tempObject = revsig;
                        SysUtils.FreeAndNil(ref tempObject);
                        revsig = (TElPGPSignature)tempObject;
                    }
                }
                else
                    SysUtils.RaiseError(ErrorInvalidKey, "Invalid key");
            }
        }

        /// <summary>
        /// Revokes the user ID at userIndex, which must lie in 0 to UserIDCount - 1. Example: with
        /// 1 user ID, only index 0 is accepted. A secret key signs for itself; a public-only key
        /// needs SigningKey's secret key. The fourth Revoke argument is passed as null.
        /// </summary>
        [SBSerializableMethodAttribute("RevokeUser")]
        public void RevokeUser(int userIndex)
        {
            object tempObject;
            if (this.key == null)
                SysUtils.RaiseError(ErrorInvalidState, "No key provided");
            if (this.key.IsSubkey)
                SysUtils.RaiseError(ErrorSubkeyNotSupported, "The operation is not supported on a subkey");
            TElPGPSignature revsig;
            if (this.key.NativeSecretKey is TElPGPSecretKey)
            {
                if (((userIndex < 0) || (userIndex >= ((TElPGPSecretKey)this.key.NativeSecretKey).PublicKey.UserIDCount)))
                    SysUtils.RaiseError(ErrorInvalidParameter, "Invalid user index");
                revsig = new TElPGPSignature();
                try
                {
                    revsig.CreationTime = SBUtils.__Global.DateTimeUtcNow();
                    this.key.NativeSecretKey.Revoke(((TElPGPSecretKey)this.key.NativeSecretKey).PublicKey, ((TElPGPSecretKey)this.key.NativeSecretKey).PublicKey.get_UserIDs(userIndex), revsig, null);
                }
                finally
                {
                    tempObject = revsig;
                    SysUtils.FreeAndNil(ref tempObject);
                    revsig = (TElPGPSignature)tempObject;
                }
            }
            else
            {
                if (this.key.NativePublicKey is TElPGPPublicKey)
                {
                    if (((userIndex < 0) || (userIndex >= ((TElPGPPublicKey)this.key.NativePublicKey).UserIDCount)))
                        SysUtils.RaiseError(ErrorInvalidParameter, "Invalid user index");
                    if (((this.signingKey == null) || (this.signingKey.NativeSecretKey == null)))
                        SysUtils.RaiseError(ErrorNoSecretKey, "No secret key is available");
                    revsig = new TElPGPSignature();
                    try
                    {
                        revsig.CreationTime = SBUtils.__Global.DateTimeUtcNow();
                        this.signingKey.NativeSecretKey.Revoke(((TElPGPPublicKey)this.key.NativePublicKey), ((TElPGPPublicKey)this.key.NativePublicKey).get_UserIDs(userIndex), revsig, null);
                    }
                    finally
                    {
                        tempObject = revsig;
                        SysUtils.FreeAndNil(ref tempObject);
                        revsig = (TElPGPSignature)tempObject;
                    }
                }
                else
                    SysUtils.RaiseError(ErrorInvalidKey, "Invalid key");
            }
        }

        /// <summary>
        /// Revokes the first user ID whose Name equals name under a case-sensitive String.Compare.
        /// With duplicate names, only the first match is revoked, and no match raises
        /// ErrorNotFound. The signer rules are the same as in RevokeUser.
        /// </summary>
        [SBSerializableMethodAttribute("RevokeUserByName")]
        public void RevokeUserByName(string name)
        {
            object tempObject;
            if (this.key == null)
                SysUtils.RaiseError(ErrorInvalidState, "No key provided");
            if (this.key.IsSubkey)
                SysUtils.RaiseError(ErrorSubkeyNotSupported, "The operation is not supported on a subkey");
            TElPGPSignature revsig;
            int i;
            int Idx;
            if (this.key.NativeSecretKey is TElPGPSecretKey)
            {
                Idx = -1;
                {
                    int stop5 = ((TElPGPSecretKey)this.key.NativeSecretKey).PublicKey.UserIDCount - 1;
                    for (i = 0; i <= stop5; i++)
                    {
                        if (String.Compare(((TElPGPSecretKey)this.key.NativeSecretKey).PublicKey.get_UserIDs(i).Name,name) == 0)
                        {
                            Idx = i;
                            break;
                        }
                    }
                }
                if (Idx == -1)
                    SysUtils.RaiseError(ErrorNotFound, "The user with the specified name was not found");
                revsig = new TElPGPSignature();
                try
                {
                    revsig.CreationTime = SBUtils.__Global.DateTimeUtcNow();
                    this.key.NativeSecretKey.Revoke(((TElPGPSecretKey)this.key.NativeSecretKey).PublicKey, ((TElPGPSecretKey)this.key.NativeSecretKey).PublicKey.get_UserIDs(Idx), revsig, null);
                }
                finally
                {
                    tempObject = revsig;
                    SysUtils.FreeAndNil(ref tempObject);
                    revsig = (TElPGPSignature)tempObject;
                }
            }
            else
            {
                if (this.key.NativePublicKey is TElPGPPublicKey)
                {
                    Idx = -1;
                    {
                        int stop6 = ((TElPGPPublicKey)this.key.NativePublicKey).UserIDCount - 1;
                        for (i = 0; i <= stop6; i++)
                        {
                            if (String.Compare(((TElPGPPublicKey)this.key.NativePublicKey).get_UserIDs(i).Name,name) == 0)
                            {
                                Idx = i;
                                break;
                            }
                        }
                    }
                    if (Idx == -1)
                        SysUtils.RaiseError(ErrorNotFound, "The user with the specified name was not found");
                    if (((this.signingKey == null) || (this.signingKey.NativeSecretKey == null)))
                        SysUtils.RaiseError(ErrorNoSecretKey, "No secret key is available");
                    revsig = new TElPGPSignature();
                    try
                    {
                        revsig.CreationTime = SBUtils.__Global.DateTimeUtcNow();
                        this.signingKey.NativeSecretKey.Revoke(((TElPGPPublicKey)this.key.NativePublicKey), ((TElPGPPublicKey)this.key.NativePublicKey).get_UserIDs(Idx), revsig, null);
                    }
                    finally
                    {
                        tempObject = revsig;
                        SysUtils.FreeAndNil(ref tempObject);
                        revsig = (TElPGPSignature)tempObject;
                    }
                }
                else
                    SysUtils.RaiseError(ErrorInvalidKey, "Invalid key");
            }
        }

        /// <summary>
        /// The getter returns the live key; the setter copies through SetKey, and assigning null
        /// frees the held key.
        /// </summary>
        public TSBPGPKeyB Key { get { return GetKey(); } set { SetKey(value); } }

        /// <summary>
        /// Same getter and setter rules as Key, applied to the signing key.
        /// </summary>
        public TSBPGPKeyB SigningKey { get { return GetSigningKey(); } set { SetSigningKey(value); } }

        /// <summary>
        /// Every instance reports the same shared descriptor singleton.
        /// </summary>
        override public SBObjectBase.Descriptor GetDescriptor()
        {
            return PGPKeyManager.Descriptor.Instance;
        }

        static public void ControlThrowsExceptionsDefault(SBObjectBase.Descriptor descriptor)
        {
            SBObjectBase.ControlThrowsExceptionsDefault(descriptor);
        }

        static public void AssignDefaultPropertyValuesDefault(SBObjectBase.Descriptor descriptor)
        {
            SBObjectBase.AssignDefaultPropertyValuesDefault(descriptor);
        }

        /// <summary>
        /// Per-type descriptor that formats and parses runtime property values and creates
        /// PGPKeyManager instances. The protected constructor and the static Instance keep one
        /// shared descriptor for the type.
        /// </summary>
        public class Descriptor : SBComponentBase.Descriptor
        {
            public static readonly PGPKeyManager.Descriptor Instance;

            protected Descriptor()
            {
            }

            /// <summary>
            /// The static constructor fills Instance before first use, so every static shortcut and
            /// GetDescriptor sees the same object.
            /// </summary>
            static Descriptor()
            {
                Instance = new PGPKeyManager.Descriptor();
            }

            override public Type GetObjectType()
            {
                return typeof(PGPKeyManager);
            }

            /// <summary>
            /// Factory used in place of calling the constructor directly. It passes Owner and
            /// Collection through unchanged.
            /// </summary>
            override public object CreateInstance(object Owner, object Collection)
            {
                return new PGPKeyManager(Owner, Collection);
            }

            override public void ControlThrowsExceptions()
            {
                PGPKeyManager.ControlThrowsExceptionsDefault(this);
            }

            override public void AssignDefaultPropertyValues()
            {
                PGPKeyManager.AssignDefaultPropertyValuesDefault(this);
            }
        }
    }
}
