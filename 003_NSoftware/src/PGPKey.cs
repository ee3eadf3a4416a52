[sbx200jd("PGPKey", 513, "")]
public partial class PGPKey : sbx200hl
{
    /// <summary>
    /// The key this object wraps. It holds either a main secret key copied by SetSecretKey or,
    /// after SetSecretSubkey, the subkey entry that lives inside mainSecretKey rather than a
    /// separate copy.
    /// </summary>
    protected internal SBPGPKeys.TElPGPCustomSecretKey secretKey;
    /// <summary>
    /// Public counterpart of secretKey. It holds either a main public key copy from SetPublicKey
    /// or, after SetPublicSubkey, the subkey entry inside mainPublicKey.
    /// </summary>
    protected internal SBPGPKeys.TElPGPCustomPublicKey publicKey;
    /// <summary>
    /// Assigned only by SetSecretSubkey: a private copy of the parent key stripped down to the
    /// single wrapped subkey, so that secretKey keeps a parent (Supkey) to verify against.
    /// </summary>
    protected internal SBPGPKeys.TElPGPSecretKey mainSecretKey;
    /// <summary>
    /// Assigned only by SetPublicSubkey, with the same one-subkey layout as mainSecretKey.
    /// </summary>
    protected internal SBPGPKeys.TElPGPPublicKey mainPublicKey;
    protected internal string username;
    /// <summary>
    /// This field and the ones below, down to protection, are cached values. The Set*Key methods
    /// copy them from a key; with no key wrapped they keep the defaults or whatever the property
    /// setters stored.
    /// </summary>
    protected internal int expires;
    protected internal int bitsInKey;
    protected internal string publicKeyAlgorithm;
    protected internal string keyHashAlgorithm;
    protected internal int qBits;
    protected internal int curve;
    protected internal string timestamp;
    protected internal bool oldPacketFormat;
    protected internal string hashAlgorithm;
    protected internal string encryptionAlgorithm;
    protected internal int protection;
    /// <summary>
    /// Read and written only when no secret key part can be reached through secretKey or publicKey;
    /// see GetPassphrase and SetPassphrase.
    /// </summary>
    protected internal string passphrase;
    /// <summary>
    /// Result code of the last validation. It is 4 after construction or Reset, 3 when a
    /// verification threw, 2 when signatures of the right kind existed but none verified, 1 when
    /// one verified, and 0 when a verified one was also StrictlyValid.
    /// </summary>
    protected internal int validity;
    protected internal bool revoked;
    /// <summary>
    /// True only while j is copying from another PGPKey. The setters use it to decide what to store
    /// in the copied key's Tag.
    /// </summary>
    protected internal bool assigning;

    /// <summary>
    /// Looks only at signatures on the first user ID. Certifications drive validity, and
    /// revocations drive revoked; the validity codes are described on the field.
    /// </summary>
    protected internal void ValidatePublicKey(SBPGPKeys.TElPGPPublicKey key)
    {
        // Cleared first so that a result from a previously wrapped key cannot survive. A key with
        // no user ID keeps 4 and not revoked.
        validity = 4;
        revoked = false;
        if (key.UserIDCount > 0)
        {
            bool hasCertification = false;
            int count = key.get_UserIDs(0).SignatureCount;
            for (int index = 0; index < count; index++)
            {
                if (key.get_UserIDs(0)[index].IsUserCertification())
                {
                    hasCertification = true;
                    try
                    {
                        // Verify runs for every certification, but once validity is 0 the second
                        // operand stops a later, non-strict match from lowering it to 1. A false
                        // result leaves validity unchanged.
                        if (key.Verify((SBPGPKeys.TElPGPCustomPublicKey)key, (SBPGPKeys.TElPGPCustomUser)key.get_UserIDs(0), key.get_UserIDs(0)[index]) && validity != 0)
                        {
                            validity = 1;
                            if (key.get_UserIDs(0)[index].StrictlyValid)
                            {
                                validity = 0;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                        // The break ends the scan, so signatures after the one that threw,
                        // including revocations, are never examined, and the check after the loop
                        // cannot change 3.
                        validity = 3;
                        break;
                    }
                }
                else if (key.get_UserIDs(0)[index].IsUserRevocation() && !revoked)
                {
                    revoked = key.RevocationVerify((SBPGPKeys.TElPGPCustomPublicKey)key, key.get_UserIDs(0)[index]);
                }
            }
            // Example: two certifications that both return false from Verify leave validity at 4
            // through the loop, and it becomes 2 here.
            if (hasCertification && validity == 4)
            {
                validity = 2;
            }
        }
    }

    /// <summary>
    /// Same scheme as ValidatePublicKey, but the signatures sit on the subkey itself and are
    /// verified by its parent key. A subkey without a Supkey keeps validity 4 and is not revoked.
    /// </summary>
    protected internal void ValidatePublicSubkey(SBPGPKeys.TElPGPPublicSubkey key)
    {
        validity = 4;
        revoked = false;
        if (key.Supkey != null)
        {
            bool hasBinding = false;
            int count = key.SignatureCount;
            for (int index = 0; index < count; index++)
            {
                if (key[index].IsSubkeyBinding())
                {
                    hasBinding = true;
                    try
                    {
                        if (key.Supkey.Verify((SBPGPKeys.TElPGPCustomPublicKey)key, key[index]) && validity != 0)
                        {
                            validity = 1;
                            if (key[index].StrictlyValid)
                            {
                                validity = 0;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                        validity = 3;
                        break;
                    }
                }
                else if ((key[index].IsKeyRevocation() || key[index].IsSubkeyRevocation()) && !revoked)
                {
                    revoked = key.Supkey.RevocationVerify((SBPGPKeys.TElPGPCustomPublicKey)key, key[index]);
                }
            }
            if (hasBinding && validity == 4)
            {
                validity = 2;
            }
        }
    }

    /// <summary>
    /// Puts the object back into the state the constructor produces, apart from assigning. Every
    /// Set*Key method calls it first.
    /// </summary>
    protected internal void Reset()
    {
        object holder;
        // A wrapped subkey is an entry inside mainSecretKey or mainPublicKey, so only the
        // references are dropped here. The main objects themselves go through sbx200jo.a below.
        if (!(secretKey is SBPGPKeys.TElPGPSecretSubkey || publicKey is SBPGPKeys.TElPGPPublicSubkey))
        {
            // A ref argument must be a variable of exactly type object, so each field goes through
            // holder and is cast back afterwards.
            holder = secretKey;
            sbx200jo.a(ref holder);
            secretKey = (SBPGPKeys.TElPGPCustomSecretKey)holder;
            holder = publicKey;
            sbx200jo.a(ref holder);
            publicKey = (SBPGPKeys.TElPGPCustomPublicKey)holder;
        }
        else
        {
            secretKey = null;
            publicKey = null;
        }
        holder = mainSecretKey;
        sbx200jo.a(ref holder);
        mainSecretKey = (SBPGPKeys.TElPGPSecretKey)holder;
        holder = mainPublicKey;
        sbx200jo.a(ref holder);
        mainPublicKey = (SBPGPKeys.TElPGPPublicKey)holder;
        // These defaults repeat the constructor's values; the two lists need to stay in step.
        validity = 4;
        revoked = false;
        username = "";
        expires = 0;
        qBits = 0;
        bitsInKey = 2048;
        publicKeyAlgorithm = sbx200qx.l(1);
        keyHashAlgorithm = sbx200qx.k(8);
        curve = 0;
        timestamp = "";
        oldPacketFormat = false;
        hashAlgorithm = sbx200qx.k(8);
        encryptionAlgorithm = sbx200qx.j(3);
        protection = 0;
        passphrase = "";
    }

    /// <summary>
    /// Copies another PGPKey into this one through the public setters, so this object ends up with
    /// its own copies of the source's key objects.
    /// </summary>
    public override void j(sbx200hl source)
    {
        // Only a PGPKey source is handled; anything else is passed to sbx200jo.c before the
        // as-cast.
        if (!(source is PGPKey))
        {
            sbx200jo.c();
        }
        PGPKey other = source as PGPKey;
        // While assigning is true, the setters copy the source key's Tag instead of storing the
        // source key object itself. The finally clears the flag even if a setter throws.
        assigning = true;
        try
        {
            if (other.NativeSecretKey != null)
            {
                // A secret key that is not a main TElPGPSecretKey is treated as a subkey, and the
                // source's mainSecretKey is supplied as its parent.
                if (other.NativeSecretKey is SBPGPKeys.TElPGPSecretKey)
                {
                    SetSecretKey(other.NativeSecretKey as SBPGPKeys.TElPGPSecretKey);
                }
                else
                {
                    SetSecretSubkey(other.NativeSecretKey as SBPGPKeys.TElPGPSecretSubkey, other.NativeMainSecretKey);
                }
            }

            if (other.NativePublicKey != null)
            {
                if (other.NativePublicKey is SBPGPKeys.TElPGPPublicKey)
                {
                    SetPublicKey(other.NativePublicKey as SBPGPKeys.TElPGPPublicKey);
                }
                else
                {
                    SetPublicSubkey(other.NativePublicKey as SBPGPKeys.TElPGPPublicSubkey, other.NativeMainPublicKey);
                }
            }

            // With no key in the source, the cached fields are copied directly. When a key exists,
            // the setters above have already derived them from it. validity and revoked are not
            // copied in this branch.
            if (other.NativeSecretKey == null && other.NativePublicKey == null)
            {
                username = other.username;
                expires = other.expires;
                bitsInKey = other.bitsInKey;
                publicKeyAlgorithm = other.publicKeyAlgorithm;
                keyHashAlgorithm = other.keyHashAlgorithm;
                qBits = other.qBits;
                curve = other.curve;
                timestamp = other.timestamp;
                oldPacketFormat = other.oldPacketFormat;
                hashAlgorithm = other.hashAlgorithm;
                encryptionAlgorithm = other.encryptionAlgorithm;
                protection = other.protection;
                passphrase = other.passphrase;
            }
        }
        finally
        {
            assigning = false;
        }
    }

    /// <summary>
    /// Returns a new PGPKey carrying only the constructor defaults.
    /// </summary>
    public override sbx200hl i()
    {
        return new PGPKey();
    }

    /// <summary>
    /// Wraps a private copy of key made through Assign. Later changes made through NativeSecretKey
    /// affect the copy, not the caller's object. A null key leaves the object as Reset left it.
    /// </summary>
    public void SetSecretKey(SBPGPKeys.TElPGPSecretKey key)
    {
        Reset();
        if (key != null)
        {
            SBPGPKeys.TElPGPSecretKey copy = new SBPGPKeys.TElPGPSecretKey();
            secretKey = copy;
            secretKey.Assign(key);
            // Outside j, Tag points at the caller's key. During j, the source copy's Tag already
            // points at that object, so a copy of a copy still points at the key first passed in
            // rather than at the intermediate copy.
            if (assigning)
            {
                secretKey.Tag = key.Tag;
            }
            else
            {
                secretKey.Tag = key;
            }

            // Validity comes from the copy's public part. A secret key without one keeps validity
            // 4 from Reset.
            if (copy.PublicKey != null)
            {
                ValidatePublicKey(copy.PublicKey);
            }

            if (key.PublicKey != null && key.PublicKey.UserIDCount > 0)
            {
                username = key.PublicKey.get_UserIDs(0).Name;
            }

            // These values are read from the argument rather than from the copy.
            expires = key.Expires;
            qBits = key.QBits;
            bitsInKey = key.BitsInKey;
            publicKeyAlgorithm = sbx200qx.l(key.PublicKeyAlgorithm);
            keyHashAlgorithm = sbx200qx.k(key.KeyHashAlgorithm);
            timestamp = sbx200jo.d(key.Timestamp);
            curve = key.Curve;
            oldPacketFormat = key.UseOldPackets;
            hashAlgorithm = sbx200qx.k(key.HashAlgorithm);
            encryptionAlgorithm = sbx200qx.j(key.EncryptionAlgorithm);
            protection = sbx200qx.a(key.Protection);
        }
    }

    /// <summary>
    /// Needs both arguments; if either is null, the object stays reset.
    /// </summary>
    public void SetSecretSubkey(SBPGPKeys.TElPGPSecretSubkey subkey, SBPGPKeys.TElPGPSecretKey mainKey)
    {
        Reset();
        if (subkey != null && mainKey != null)
        {
            // The parent is copied, then all of its subkeys are removed and only the given subkey
            // is added. mainSecretKey therefore holds exactly one subkey, and secretKey is that
            // entry, whose Supkey is the copied parent.
            mainSecretKey = new SBPGPKeys.TElPGPSecretKey();
            mainSecretKey.Assign((SBPGPKeys.TElPGPCustomSecretKey)mainKey);
            // Removing index 0 repeatedly until the count reaches zero empties the list regardless
            // of its size.
            while (mainSecretKey.SubkeyCount > 0)
            {
                mainSecretKey.RemoveSubkey(0);
            }

            int index = mainSecretKey.AddSubkey(subkey);
            secretKey = mainSecretKey[index];
            if (assigning)
            {
                secretKey.Tag = subkey.Tag;
            }
            else
            {
                secretKey.Tag = subkey;
            }

            // This is the entry inside mainSecretKey, so ValidatePublicSubkey checks it against
            // the copied parent.
            SBPGPKeys.TElPGPSecretSubkey copy = secretKey as SBPGPKeys.TElPGPSecretSubkey;
            if (copy.PublicKey != null)
            {
                ValidatePublicSubkey(copy.PublicKey);
            }

            // The user name comes from the parent's first user ID; the subkey itself is not asked
            // for one.
            if (mainKey.PublicKey != null && mainKey.PublicKey.UserIDCount > 0)
            {
                username = mainKey.PublicKey.get_UserIDs(0).Name;
            }

            expires = subkey.Expires;
            qBits = subkey.QBits;
            bitsInKey = subkey.BitsInKey;
            publicKeyAlgorithm = sbx200qx.l(subkey.PublicKeyAlgorithm);
            keyHashAlgorithm = sbx200qx.k(subkey.KeyHashAlgorithm);
            timestamp = sbx200jo.d(subkey.Timestamp);
            curve = subkey.Curve;
            oldPacketFormat = subkey.UseOldPackets;
            hashAlgorithm = sbx200qx.k(subkey.HashAlgorithm);
            encryptionAlgorithm = sbx200qx.j(subkey.EncryptionAlgorithm);
            protection = sbx200qx.a(subkey.Protection);
        }
    }

    /// <summary>
    /// Same copy-and-Tag pattern as SetSecretKey. The copy is always validated, because it was
    /// created just above.
    /// </summary>
    public void SetPublicKey(SBPGPKeys.TElPGPPublicKey key)
    {
        Reset();
        if (key != null)
        {
            publicKey = new SBPGPKeys.TElPGPPublicKey();
            publicKey.Assign(key);
            if (assigning)
            {
                publicKey.Tag = key.Tag;
            }
            else
            {
                publicKey.Tag = key;
            }

            ValidatePublicKey(publicKey as SBPGPKeys.TElPGPPublicKey);
            if (key.UserIDCount > 0)
            {
                username = key.get_UserIDs(0).Name;
            }

            expires = key.Expires;
            qBits = key.QBits;
            bitsInKey = key.BitsInKey;
            publicKeyAlgorithm = sbx200qx.l(key.PublicKeyAlgorithm);
            keyHashAlgorithm = sbx200qx.k(key.KeyHashAlgorithm);
            timestamp = sbx200jo.d(key.Timestamp);
            curve = key.Curve;
            oldPacketFormat = key.UseOldPackets;
            // The hash, encryption and protection values exist only on the secret part. Without a
            // secret part they keep the defaults from Reset.
            if (key.SecretKey != null)
            {
                hashAlgorithm = sbx200qx.k(key.SecretKey.HashAlgorithm);
                encryptionAlgorithm = sbx200qx.j(key.SecretKey.EncryptionAlgorithm);
                protection = sbx200qx.a(key.SecretKey.Protection);
            }
        }
    }

    /// <summary>
    /// Same layout as SetSecretSubkey: a private parent copy holding only this subkey, with
    /// publicKey pointing at that entry.
    /// </summary>
    public void SetPublicSubkey(SBPGPKeys.TElPGPPublicSubkey subkey, SBPGPKeys.TElPGPPublicKey mainKey)
    {
        Reset();
        if (subkey != null && mainKey != null)
        {
            mainPublicKey = new SBPGPKeys.TElPGPPublicKey();
            mainPublicKey.Assign((SBPGPKeys.TElPGPCustomPublicKey)mainKey);
            while (mainPublicKey.SubkeyCount > 0)
            {
                mainPublicKey.RemoveSubkey(0);
            }

            int index = mainPublicKey.AddSubkey(subkey);
            publicKey = mainPublicKey[index];
            if (assigning)
            {
                publicKey.Tag = subkey.Tag;
            }
            else
            {
                publicKey.Tag = subkey;
            }

            ValidatePublicSubkey(publicKey as SBPGPKeys.TElPGPPublicSubkey);
            if (mainKey.UserIDCount > 0)
            {
                username = mainKey.get_UserIDs(0).Name;
            }

            expires = subkey.Expires;
            qBits = subkey.QBits;
            bitsInKey = subkey.BitsInKey;
            publicKeyAlgorithm = sbx200qx.l(subkey.PublicKeyAlgorithm);
            keyHashAlgorithm = sbx200qx.k(subkey.KeyHashAlgorithm);
            timestamp = sbx200jo.d(subkey.Timestamp);
            curve = subkey.Curve;
            oldPacketFormat = subkey.UseOldPackets;
            // As in SetPublicKey, these three fields are read only from a linked secret part.
            if (subkey.SecretKey != null)
            {
                hashAlgorithm = sbx200qx.k(subkey.SecretKey.HashAlgorithm);
                encryptionAlgorithm = sbx200qx.j(subkey.SecretKey.EncryptionAlgorithm);
                protection = sbx200qx.a(subkey.SecretKey.Protection);
            }
        }
    }

    /// <summary>
    /// The secret key takes precedence over the public key. The result is "" when neither is set.
    /// </summary>
    public string GetKeyID()
    {
        if (secretKey != null)
        {
            return SBPGPUtils.__Global.KeyID2Str(secretKey.KeyID(), true);
        }
        if (publicKey != null)
        {
            return SBPGPUtils.__Global.KeyID2Str(publicKey.KeyID(), true);
        }
        return "";
    }

    public string GetKeyFP()
    {
        if (secretKey != null)
        {
            return SBPGPUtils.__Global.KeyFP2Str(secretKey.KeyFP());
        }
        if (publicKey != null)
        {
            return SBPGPUtils.__Global.KeyFP2Str(publicKey.KeyFP());
        }
        return "";
    }

    /// <summary>
    /// Answers only when the wrapped key is a main key, and reports its first subkey (index 0). A
    /// wrapped subkey makes both casts fail, so the result is "".
    /// </summary>
    public string GetSubkeyID()
    {
        SBPGPKeys.TElPGPSecretKey mainSecret = secretKey as SBPGPKeys.TElPGPSecretKey;
        SBPGPKeys.TElPGPPublicKey mainPublic = publicKey as SBPGPKeys.TElPGPPublicKey;
        if (mainSecret != null && mainSecret.SubkeyCount > 0)
        {
            return SBPGPUtils.__Global.KeyID2Str(mainSecret[0].KeyID(), true);
        }
        if (mainPublic != null && mainPublic.SubkeyCount > 0)
        {
            return SBPGPUtils.__Global.KeyID2Str(mainPublic[0].KeyID(), true);
        }
        return "";
    }

    public string GetSubkeyFP()
    {
        SBPGPKeys.TElPGPSecretKey mainSecret = secretKey as SBPGPKeys.TElPGPSecretKey;
        SBPGPKeys.TElPGPPublicKey mainPublic = publicKey as SBPGPKeys.TElPGPPublicKey;
        if (mainSecret != null && mainSecret.SubkeyCount > 0)
        {
            return SBPGPUtils.__Global.KeyFP2Str(mainSecret[0].KeyFP());
        }
        if (mainPublic != null && mainPublic.SubkeyCount > 0)
        {
            return SBPGPUtils.__Global.KeyFP2Str(mainPublic[0].KeyFP());
        }
        return "";
    }

    public string GetUsername()
    {
        return username;
    }

    public void SetUsername(string value)
    {
        username = value;
    }

    /// <summary>
    /// For a wrapped subkey this is the parent's key ID, or "" if there is no Supkey. For a main
    /// key it matches GetKeyID.
    /// </summary>
    public string GetPrimaryKeyID()
    {
        string result = "";
        if (secretKey is SBPGPKeys.TElPGPSecretSubkey)
        {
            SBPGPKeys.TElPGPSecretSubkey subkey = secretKey as SBPGPKeys.TElPGPSecretSubkey;
            if (subkey.Supkey != null)
            {
                result = SBPGPUtils.__Global.KeyID2Str(subkey.Supkey.KeyID(), true);
            }
        }
        else if (publicKey is SBPGPKeys.TElPGPPublicSubkey)
        {
            SBPGPKeys.TElPGPPublicSubkey subkey = publicKey as SBPGPKeys.TElPGPPublicSubkey;
            if (subkey.Supkey != null)
            {
                result = SBPGPUtils.__Global.KeyID2Str(subkey.Supkey.KeyID(), true);
            }
        }
        else
        {
            result = GetKeyID();
        }

        return result;
    }

    /// <summary>
    /// A main secret key whose public part is present also counts as public.
    /// </summary>
    public bool GetIsPublic()
    {
        return publicKey != null || (secretKey is SBPGPKeys.TElPGPSecretKey && (secretKey as SBPGPKeys.TElPGPSecretKey).PublicKey != null);
    }

    /// <summary>
    /// A main public key with a linked secret part also counts as secret.
    /// </summary>
    public bool GetIsSecret()
    {
        return secretKey != null || (publicKey is SBPGPKeys.TElPGPPublicKey && (publicKey as SBPGPKeys.TElPGPPublicKey).SecretKey != null);
    }

    public bool GetIsSubkey()
    {
        return secretKey is SBPGPKeys.TElPGPSecretSubkey || publicKey is SBPGPKeys.TElPGPPublicSubkey;
    }

    /// <summary>
    /// Uses the secret key when present, otherwise the public key. The result is false with no key.
    /// </summary>
    public bool GetCanSign()
    {
        if (secretKey != null)
        {
            return secretKey.IsSigningKey(true);
        }
        if (publicKey != null)
        {
            return publicKey.IsSigningKey(true);
        }
        return false;
    }

    public bool GetCanEncrypt()
    {
        if (secretKey != null)
        {
            return secretKey.IsEncryptingKey(true);
        }
        if (publicKey != null)
        {
            return publicKey.IsEncryptingKey(true);
        }
        return false;
    }

    /// <summary>
    /// Returns -1 when no key is wrapped.
    /// </summary>
    public int GetVersion()
    {
        if (secretKey != null)
        {
            return secretKey.Version;
        }
        if (publicKey != null)
        {
            return publicKey.Version;
        }
        return -1;
    }

    public int GetExpires()
    {
        return expires;
    }

    /// <summary>
    /// This setter and the similar ones below change only the cached field. The wrapped key object
    /// is not touched, unlike with SetEnabled or SetPassphrase.
    /// </summary>
    public void SetExpires(int value)
    {
        expires = value;
    }

    public int GetBitsInKey()
    {
        return bitsInKey;
    }

    public void SetBitsInKey(int value)
    {
        bitsInKey = value;
    }

    public string GetPublicKeyAlgorithm()
    {
        return publicKeyAlgorithm;
    }

    public void SetPublicKeyAlgorithm(string value)
    {
        publicKeyAlgorithm = value;
    }

    public string GetKeyHashAlgorithm()
    {
        return keyHashAlgorithm;
    }

    public void SetKeyHashAlgorithm(string value)
    {
        keyHashAlgorithm = value;
    }

    public int GetQBits()
    {
        return qBits;
    }

    public void SetQBits(int value)
    {
        qBits = value;
    }

    /// <summary>
    /// The curve is kept as the int stored by sbx200qx.e in SetCurve, or taken from a key, and is
    /// passed through sbx200qx.m on every read.
    /// </summary>
    public string GetCurve()
    {
        return sbx200qx.m(curve);
    }

    public void SetCurve(string value)
    {
        curve = sbx200qx.e(value);
    }

    public string GetTimestamp()
    {
        return timestamp;
    }

    public void SetTimestamp(string value)
    {
        timestamp = value;
    }

    public bool GetOldPacketFormat()
    {
        return oldPacketFormat;
    }

    public void SetOldPacketFormat(bool value)
    {
        oldPacketFormat = value;
    }

    /// <summary>
    /// Read live from the wrapped key rather than cached. The result is false when no key is
    /// wrapped.
    /// </summary>
    public bool GetEnabled()
    {
        if (secretKey != null)
        {
            return secretKey.Enabled;
        }
        if (publicKey != null)
        {
            return publicKey.Enabled;
        }
        return false;
    }

    /// <summary>
    /// Writes straight to the wrapped key object. With no key, the value is dropped.
    /// </summary>
    public void SetEnabled(bool value)
    {
        if (secretKey != null)
        {
            secretKey.Enabled = value;
        }
        else if (publicKey != null)
        {
            publicKey.Enabled = value;
        }
    }

    /// <summary>
    /// Reflects the last Validate call made by a setter. Direct property changes do not re-run it.
    /// </summary>
    public int GetValid()
    {
        return validity;
    }

    public string GetHashAlgorithm()
    {
        return hashAlgorithm;
    }

    public void SetHashAlgorithm(string value)
    {
        hashAlgorithm = value;
    }

    public string GetEncryptionAlgorithm()
    {
        return encryptionAlgorithm;
    }

    public void SetEncryptionAlgorithm(string value)
    {
        encryptionAlgorithm = value;
    }

    public int GetProtection()
    {
        return protection;
    }

    public void SetProtection(int value)
    {
        protection = value;
    }

    /// <summary>
    /// Looks in this order: the secret key, the main public key's secret part, the public subkey's
    /// secret part, and finally the local field. SetPassphrase follows the same order, so a value
    /// is read back from where it was written.
    /// </summary>
    public string GetPassphrase()
    {
        SBPGPKeys.TElPGPPublicKey mainPublic = publicKey as SBPGPKeys.TElPGPPublicKey;
        SBPGPKeys.TElPGPPublicSubkey publicSubkey = publicKey as SBPGPKeys.TElPGPPublicSubkey;
        if (secretKey != null)
        {
            return secretKey.Passphrase;
        }
        if (mainPublic != null && mainPublic.SecretKey != null)
        {
            return mainPublic.SecretKey.Passphrase;
        }
        if (publicSubkey != null && publicSubkey.SecretKey != null)
        {
            return publicSubkey.SecretKey.Passphrase;
        }
        return passphrase;
    }

    public void SetPassphrase(string value)
    {
        SBPGPKeys.TElPGPPublicKey mainPublic = publicKey as SBPGPKeys.TElPGPPublicKey;
        SBPGPKeys.TElPGPPublicSubkey publicSubkey = publicKey as SBPGPKeys.TElPGPPublicSubkey;
        if (secretKey != null)
        {
            secretKey.Passphrase = value;
        }
        else if (mainPublic != null && mainPublic.SecretKey != null)
        {
            mainPublic.SecretKey.Passphrase = value;
        }
        else if (publicSubkey != null && publicSubkey.SecretKey != null)
        {
            publicSubkey.SecretKey.Passphrase = value;
        }
        else
        {
            passphrase = value;
        }
    }

    /// <summary>
    /// The local passphrase field is never checked, so the result is false whenever no secret part
    /// can be reached.
    /// </summary>
    public bool GetPassphraseValid()
    {
        SBPGPKeys.TElPGPPublicKey mainPublic = publicKey as SBPGPKeys.TElPGPPublicKey;
        SBPGPKeys.TElPGPPublicSubkey publicSubkey = publicKey as SBPGPKeys.TElPGPPublicSubkey;
        if (secretKey != null)
        {
            return secretKey.PassphraseValid();
        }
        if (mainPublic != null && mainPublic.SecretKey != null)
        {
            return mainPublic.SecretKey.PassphraseValid();
        }
        if (publicSubkey != null && publicSubkey.SecretKey != null)
        {
            return publicSubkey.SecretKey.PassphraseValid();
        }
        return false;
    }

    public bool GetRevoked()
    {
        return revoked;
    }

    /// <summary>
    /// Each default here is repeated in Reset.
    /// </summary>
    public PGPKey() : base()
    {
        validity = 4;
        revoked = false;
        assigning = false;
        username = "";
        expires = 0;
        qBits = 0;
        bitsInKey = 2048;
        publicKeyAlgorithm = sbx200qx.l(1);
        keyHashAlgorithm = sbx200qx.k(8);
        curve = 0;
        timestamp = "";
        oldPacketFormat = false;
        hashAlgorithm = sbx200qx.k(8);
        encryptionAlgorithm = sbx200qx.j(3);
        protection = 0;
        passphrase = "";
    }

    [sbx200jg("", true)]
    public PGPKey(string data) : this()
    {
        sbx200ek loader = new sbx200ek(null, null);
        try
        {
            loader.e(data);
            j((sbx200hl)loader.Key);
        }
        finally
        {
            object holder = loader;
            sbx200jo.a(ref holder);
        }
    }

    /// <summary>
    /// Reset runs before base.cj so that the wrapped key objects go through sbx200jo.a first.
    /// </summary>
    public override void cj()
    {
        Reset();
        base.cj();
    }

    public string KeyID
    {
        get { return GetKeyID(); }
    }

    public string KeyFP
    {
        get { return GetKeyFP(); }
    }

    public string Username
    {
        get { return GetUsername(); }
        set { SetUsername(value); }
    }

    public string PrimaryKeyID
    {
        get { return GetPrimaryKeyID(); }
    }

    public string SubkeyID
    {
        get { return GetSubkeyID(); }
    }

    public string SubkeyFP
    {
        get { return GetSubkeyFP(); }
    }

    public bool IsPublic
    {
        get { return GetIsPublic(); }
    }

    public bool IsSecret
    {
        get { return GetIsSecret(); }
    }

    public bool IsSubkey
    {
        get { return GetIsSubkey(); }
    }

    public bool CanSign
    {
        get { return GetCanSign(); }
    }

    public bool CanEncrypt
    {
        get { return GetCanEncrypt(); }
    }

    public int Version
    {
        get { return GetVersion(); }
    }

    public int Expires
    {
        get { return GetExpires(); }
        set { SetExpires(value); }
    }

    public int BitsInKey
    {
        get { return GetBitsInKey(); }
        set { SetBitsInKey(value); }
    }

    public string PublicKeyAlgorithm
    {
        get { return GetPublicKeyAlgorithm(); }
        set { SetPublicKeyAlgorithm(value); }
    }

    public string KeyHashAlgorithm
    {
        get { return GetKeyHashAlgorithm(); }
        set { SetKeyHashAlgorithm(value); }
    }

    public int QBits
    {
        get { return GetQBits(); }
        set { SetQBits(value); }
    }

    public string Curve
    {
        get { return GetCurve(); }
        set { SetCurve(value); }
    }

    public string Timestamp
    {
        get { return GetTimestamp(); }
        set { SetTimestamp(value); }
    }

    public bool OldPacketFormat
    {
        get { return GetOldPacketFormat(); }
        set { SetOldPacketFormat(value); }
    }

    public bool Enabled
    {
        get { return GetEnabled(); }
        set { SetEnabled(value); }
    }

    [sbx200jl("PGPKeyValidity")]
    public int Valid
    {
        get { return GetValid(); }
    }

    public string HashAlgorithm
    {
        get { return GetHashAlgorithm(); }
        set { SetHashAlgorithm(value); }
    }

    public string EncryptionAlgorithm
    {
        get { return GetEncryptionAlgorithm(); }
        set { SetEncryptionAlgorithm(value); }
    }

    [sbx200jl("PGPProtectionType")]
    public int Protection
    {
        get { return GetProtection(); }
        set { SetProtection(value); }
    }

    public string Passphrase
    {
        get { return GetPassphrase(); }
        set { SetPassphrase(value); }
    }

    public bool PassphraseValid
    {
        get { return GetPassphraseValid(); }
    }

    public bool Revoked
    {
        get { return GetRevoked(); }
    }

    /// <summary>
    /// Returns the internal object itself, not a copy, so changes made through it act on this
    /// PGPKey. For a subkey, it is the entry held inside NativeMainSecretKey.
    /// </summary>
    [sbx200je(false)]
    public SBPGPKeys.TElPGPCustomSecretKey NativeSecretKey
    {
        get
        {
            return secretKey;
        }
    }

    /// <summary>
    /// Same as NativeSecretKey: the internal object itself, which for a subkey lives inside
    /// NativeMainPublicKey.
    /// </summary>
    public SBPGPKeys.TElPGPCustomPublicKey NativePublicKey
    {
        get
        {
            return publicKey;
        }
    }

    /// <summary>
    /// j passes this value to SetSecretSubkey as the parent when the source wraps a secret subkey.
    /// </summary>
    public SBPGPKeys.TElPGPSecretKey NativeMainSecretKey
    {
        get
        {
            return mainSecretKey;
        }
    }

    /// <summary>
    /// j passes this value to SetPublicSubkey as the parent when the source wraps a public subkey.
    /// </summary>
    public SBPGPKeys.TElPGPPublicKey NativeMainPublicKey
    {
        get
        {
            return mainPublicKey;
        }
    }
}
