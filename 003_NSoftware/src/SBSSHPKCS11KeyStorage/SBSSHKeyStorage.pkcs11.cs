namespace SBSSHPKCS11KeyStorage {
  /// <summary>
  /// Consumer that ties a PKCS#11 session to its owning SSH key storage, forwarding rescans,
  /// notifications and session closing to FOwner; FOwner must be set before any of these calls.
  /// </summary>
  public class TElSSHPKCS11ConsumerKeyStorage : SBPKCS11Base.TElPKCS11Consumer {
    protected internal TElSSHPKCS11KeyStorage FOwner;

    /// <summary>
    /// Object instances are cleared and the list refreshed before the owner rebuilds its key
    /// contexts, so the contexts are built from the current token contents.
    /// </summary>
    protected internal override void RescanContents(SBPKCS11Base.TElPKCS11SessionInfo Session) {
      Session.ClearObjectInstances();
      Session.RefreshObjectList();
      FOwner.RefreshKeyContexts(Session);
    }


    /// <summary>
    /// Nothing to update here; all refreshing happens in RescanContents.
    /// </summary>
    protected internal override void UpdateContents(SBPKCS11Base.TElPKCS11SessionInfo Session) {
    }


    /// <summary>
    /// The owner's UniqueID identifies this consumer, so two consumers share an identity exactly
    /// when their owners do.
    /// </summary>
    protected internal override byte[] GetUniqueID() {
      byte[] result = default(byte[]);
      result = FOwner.UniqueID;
      return result;
    }


    protected internal override void CloseAllSessions(SBPKCS11Base.TElPKCS11SlotInfo Slot) {
      FOwner.CloseAllSessions(Slot);
    }


    protected internal override uint HandleNotification(uint hSession, uint aEvent) {
      uint result = 0;
      result = FOwner.HandleNotification(hSession, aEvent);
      return result;
    }

  } // class TElSSHPKCS11ConsumerKeyStorage

  /// <summary>
  /// SSH key backed by objects on a PKCS#11 token, addressed by session and object handles; a
  /// handle of zero means that object is absent.
  /// </summary>
  [SBTypes.PopulateAsyncMethods(true)]
  public class TElPKCS11SSHKey : SBSSHKeyStorage.TElSSHKey {
    protected internal SBPKCS11Base.TElPKCS11SessionInfo FSession;

    protected internal byte[] FKeyID;

    protected internal uint FPubHandle;

    protected internal uint FPrivHandle;


    /// Fills SSH Key structure from PKCS#11 object values.
    protected internal void Update() {
      // Subject and comment come from the public key object first, then the private key object
      // overrides them when present, so the private object's values win if both exist.
      TElPKCS11SSHKey self = this;
      SBPKCS11Base.TElPKCS11Object FObject = default(SBPKCS11Base.TElPKCS11Object);
      bool Retired = default(bool);
      // Subject and comment start empty, so a key with neither handle still ends up with empty
      // values rather than stale ones.
      self.FKeyFormat = SBSSHKeyStorage.TSBSSHKeyFormat.kfOpenSSH;
      self.FSubject = SBUtils.__Global.EmptyArray();
      self.FComment = SBUtils.__Global.EmptyArray();
      FObject = null;
      Retired = false;
      if (self.FPubHandle != 0) {
        FObject = self.FSession.GetObjectByHandle(self.FPubHandle);
        if (FObject is SBPKCS11Base.TElPKCS11PublicKeyObject) {
          self.FSubject = ((SBPKCS11Base.TElPKCS11PublicKeyObject)(FObject)).Subject;
          self.FComment = SBStrUtils.__Global.StrToUTF8(FObject.ObjectLabel);
        }
      }
      if (!Retired) {
        if (self.FPrivHandle != 0) {
          FObject = self.FSession.GetObjectByHandle(self.FPrivHandle);
          if (FObject is SBPKCS11Base.TElPKCS11PrivateKeyObject) {
            self.FSubject = ((SBPKCS11Base.TElPKCS11PrivateKeyObject)(FObject)).Subject;
            self.FComment = SBStrUtils.__Global.StrToUTF8(FObject.ObjectLabel);
          }
        }
      }
      // Public parameters are cloned so later changes to the key material do not alter the SSH
      // fields; other key material types leave these fields untouched.
      if (self.FKeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial) {
        self.FRSAPublicExponent = SBUtils.__Global.CloneArray(((SBPublicKeyCrypto.TElRSAKeyMaterial)(self.FKeyMaterial)).PublicExponent);
        self.FRSAPublicModulus = SBUtils.__Global.CloneArray(((SBPublicKeyCrypto.TElRSAKeyMaterial)(self.FKeyMaterial)).PublicModulus);
      } else if (self.FKeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial) {
        self.FDSSP = SBUtils.__Global.CloneArray(((SBPublicKeyCrypto.TElDSAKeyMaterial)(self.FKeyMaterial)).P);
        self.FDSSQ = SBUtils.__Global.CloneArray(((SBPublicKeyCrypto.TElDSAKeyMaterial)(self.FKeyMaterial)).Q);
        self.FDSSG = SBUtils.__Global.CloneArray(((SBPublicKeyCrypto.TElDSAKeyMaterial)(self.FKeyMaterial)).G);
        self.FDSSY = SBUtils.__Global.CloneArray(((SBPublicKeyCrypto.TElDSAKeyMaterial)(self.FKeyMaterial)).Y);
      }
      // The SSH blob is rebuilt last, after every field it depends on has been set.
      self.RegenerateSSHBlob();
    }

    /// Defines whether key material is extractable or not (if this attribute is supported).
    protected internal override bool GetIsExtractable() {
      bool result = false;
      result = false;
      return result;
    }


    protected internal override void IntSetKeyMaterial(SBPublicKeyCrypto.TElPublicKeyMaterial Value) {
      base.IntSetKeyMaterial(Value);
    }


    protected internal override void IntSetIsPrivate(bool Value) {
      base.IntSetIsPrivate(Value);
    }


    protected internal override void IntSetAlgorithm(int Value) {
      base.IntSetAlgorithm(Value);
    }


    public TElPKCS11SSHKey() {

      FKeyMaterial = null;
    }


    /// <summary>
    /// Key material is owned by this key and freed here; the session is only referenced and is not
    /// freed.
    /// </summary>
    public override void Destroy() {
      if (FKeyMaterial != null) {
        {
          object tempRefObject = FKeyMaterial;
          SBUtils.__Global.FreeAndNil(ref tempRefObject);
          FKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)(tempRefObject);
        }
      }
      SBUtils.__Global.ReleaseArray(ref FKeyID);
      base.Destroy();
    }

    /// Copies this SSH key object to another one.
    ///
    /// This method copies the contents of this key to the other one.
    ///
    ///  Destination key
    ///
    ///  Incompatible destination key, can't be copied into
    public override void Copy(ref SBSSHKeyStorage.TElSSHKey Dest) {
      // A null destination gets a new PKCS#11 key; a destination of any other key type is rejected
      // before anything is copied.
      if (Dest == null) {
        Dest = new TElPKCS11SSHKey();
      }
      if (!(Dest is TElPKCS11SSHKey)) {
        throw new SBSSHKeyStorage.EElSSHKeyStorageError("Incompatible key object type");
      }
      // Base fields are copied first; session, key ID and handles are then shared with the copy,
      // not duplicated, so both keys point at the same token objects.
      base.Copy(ref Dest);
      ((TElPKCS11SSHKey)Dest).FSession = FSession;
      ((TElPKCS11SSHKey)Dest).FKeyID = FKeyID;
      ((TElPKCS11SSHKey)Dest).FPubHandle = FPubHandle;
      ((TElPKCS11SSHKey)Dest).FPrivHandle = FPrivHandle;
    }

    /// Clones this object to the new one.
    ///
    /// A new object that is the exact copy of this one.
    public override SBSSHKeyStorage.TElSSHKey Clone() {
      SBSSHKeyStorage.TElSSHKey Dest = null;
      Dest = new TElPKCS11SSHKey();
      Copy(ref Dest);
      return Dest;
    }

    /// Creates a new object instance of the same class and returns it.
    ///
    /// A new instance of the same class as the one where this method was called,
    /// with all fields set to their default values.
    public override SBSSHKeyStorage.TElSSHKey CreateObjectInstance() {
      SBSSHKeyStorage.TElSSHKey result = null;
      result = new TElPKCS11SSHKey();
      return result;
    }


    /// Resets all contents of this object.
    ///
    /// This method resets all internal object data, including the session,
    /// key ID and object handles.
    public override void Clear() {
      // Clearing drops the session reference and zeroes both handles, leaving the key with no link
      // to the token.
      base.Clear();
      FSession = null;
      FKeyID = SBUtils.__Global.EmptyArray();
      FPubHandle = 0;
      FPrivHandle = 0;
    }


    public byte[] KeyID {
      get {
        return FKeyID;
      }
    }

  }  // class TElPKCS11SSHKey
} // namespace SBSSHPKCS11KeyStorage
