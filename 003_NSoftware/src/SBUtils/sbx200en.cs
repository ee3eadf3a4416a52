/*
 * Wraps an SBPGPKeys.TElPGPKeyring in a component (sbx200en) that mirrors the keyring's keys and
 * subkeys as sbx200el wrappers held in sbx200eo collections, one for public and one for secret
 * keys. Each operation that creates, loads, adds to, removes from, clears or closes the keyring
 * finishes by calling UpdateKeyLists. That method prunes wrappers whose native key has left the
 * keyring, then refreshes or creates a wrapper for every key and subkey, matching them through the
 * native key's Tag. "Opened" just means the keyring field is non-null, and most public operations
 * check it first. Save options are read and written by name through cb and cc, and the nested
 * class "of" supplies the class information used to create instances.
 */
using System;
using System.IO;
using SBUtils;
namespace SBUtils {
  #region Type Names

  // This section is only required to unify type names

  using string_ = String;
  using bool_ = Boolean;
  using sbyte_ = SByte;
  using byte_ = Byte;
  using char_ = Char;
  using short_ = Int16;
  using ushort_ = UInt16;
  using int_ = Int32;
  using uint_ = UInt32;
  using long_ = Int64;
  using ulong_ = UInt64;
  using float_ = Single;
  using double_ = Double;
  using decimal_ = Decimal;
  using ulongptr_ = UInt64;
  using longptr_ = UInt64;
  #endregion
  #region Helper Classes
  #region PGPKeyring class

  /// <summary>
  /// Keyring component: the keyring field holds the native data, and the four sbx200eo lists are
  /// views of it that UpdateKeyLists keeps in step with the keyring.
  /// </summary>
  [sbx200jc("PGPKeyring", 514, "")]
  public class sbx200en : sbx200kg {

    /// <summary>
    /// Set only when the constructor's owner object is an sbx200em; otherwise it stays null.
    /// </summary>
    protected sbx200em owner;

    /// <summary>
    /// Native keyring; null means closed, which is exactly what n(), and so Opened, tests.
    /// </summary>
    protected SBPGPKeys.TElPGPKeyring keyring;

    /// <summary>
    /// Wrappers for every public key and public subkey in the keyring, rebuilt by UpdateKeyLists.
    /// </summary>
    protected sbx200eo publicKeys;

    protected sbx200eo secretKeys;

    /// <summary>
    /// Filled only by Select and emptied by ClearSelection, which UpdateKeyLists calls, so any
    /// change to the keyring drops the current selection.
    /// </summary>
    protected sbx200eo selectedPublicKeys;

    protected sbx200eo selectedSecretKeys;

    /// <summary>
    /// The pinned key is a separate sbx200el built in the setter b, not the caller's own object.
    /// </summary>
    protected sbx200el pinnedKey;

    protected string tempPath;

    /// <summary>
    /// Passed as the armor flag to every keyring.Save call.
    /// </summary>
    protected bool_ armor;

    /// <summary>
    /// ArmorHeaders and ArmorBoundary are copied onto the keyring before saving only when
    /// non-empty, so empty strings keep whatever the keyring already holds.
    /// </summary>
    protected string armorHeaders;

    protected string armorBoundary;

    protected void ClearSelection() {
      this.selectedPublicKeys.Clear();
      this.selectedSecretKeys.Clear();
    }

    /// <summary>
    /// Returns the index in the keyring of the top-level secret key that owns the given key, or -1.
    /// For a subkey it scans every key's subkeys and also reports the subkey position through
    /// subkeyIndex; for a primary key subkeyIndex stays -1.
    /// </summary>
    protected int_ FindSecretKey(SBPGPKeys.TElPGPCustomSecretKey key, bool_ isSubkey, ref int_ subkeyIndex) {
      int_ keyIndex, subIndex;
      bool_ found;

      int_ ret = -1;

      // Reset up front so callers such as RemoveKey can use subkeyIndex < 0 to tell "primary key
      // or not found" from "subkey found".
      subkeyIndex = -1;

      int_ lastKey = keyring.SecretCount-1;
      for (keyIndex = 0; keyIndex <= lastKey; keyIndex++) {
        if (isSubkey) {
          found = false;
          int_ lastSubkey = keyring.get_SecretKeys(keyIndex).SubkeyCount-1;
          for (subIndex = 0; subIndex <= lastSubkey; subIndex++) {
            // The wrapper's native key is linked to the keyring entry through its Tag, compared
            // here with ==.
            if (key.Tag == keyring.get_SecretKeys(keyIndex)[subIndex]) {
              ret = keyIndex;
              subkeyIndex = subIndex;
              found = true;
              break;
            }
          }

          // The inner break only leaves the subkey loop, so this check is needed to stop the outer
          // scan at the first match.
          if (found)
            break;
        } else {
          if (key.Tag == keyring.get_SecretKeys(keyIndex)) {
            ret = keyIndex;
            break;
          }
        }
      }

      return ret;
    }

    /// <summary>
    /// Public-key counterpart of FindSecretKey, using the keyring indexer for public keys and the
    /// same -1 and subkeyIndex rules.
    /// </summary>
    protected int_ FindPublicKey(SBPGPKeys.TElPGPCustomPublicKey key, bool_ isSubkey, ref int_ subkeyIndex) {
      int_ keyIndex, subIndex;
      bool_ found;

      int_ ret = -1;

      subkeyIndex = -1;
      int_ lastKey = keyring.PublicCount-1;
      for (keyIndex = 0; keyIndex <= lastKey; keyIndex++) {
        if (isSubkey) {
          found = false;
          int_ lastSubkey = keyring[keyIndex].SubkeyCount-1;
          for (subIndex = 0; subIndex <= lastSubkey; subIndex++) {
            if (key.Tag == keyring[keyIndex][subIndex]) {
              ret = keyIndex;
              subkeyIndex = subIndex;
              found = true;
              break;
            }
          }

          if (found)
            break;
        } else {
          if (key.Tag == keyring[keyIndex]) {
            ret = keyIndex;
            break;
          }
        }
      }

      return ret;
    }

    /// <summary>
    /// Finds the position in the secretKeys list of the wrapper whose native key's Tag is the given
    /// keyring key, or -1; wrappers without a native secret key are skipped.
    /// </summary>
    protected int_ IndexOfSecretKey(SBPGPKeys.TElPGPCustomSecretKey key) {
      int_ index;

      int_ ret = -1;

      int_ last = this.secretKeys.Count-1;
      for (index = 0; index <= last; index++) {
        if ((this.secretKeys[index].NativeSecretKey != null)  && 
            (this.secretKeys[index].NativeSecretKey.Tag == key)) {
          ret = index;
          break;
        }
      }

      return ret;
    }

    /// <summary>
    /// Same search as IndexOfSecretKey over publicKeys. UpdateKeyLists uses it to decide between
    /// refreshing an existing wrapper and creating a new one.
    /// </summary>
    protected int_ IndexOfPublicKey(SBPGPKeys.TElPGPCustomPublicKey key) {
      int_ index;

      int_ ret = -1;

      int_ last = this.publicKeys.Count-1;
      for (index = 0; index <= last; index++) {
        if ((this.publicKeys[index].NativePublicKey != null)  && 
            (this.publicKeys[index].NativePublicKey.Tag == key)) {
          ret = index;
          break;
        }
      }

      return ret;
    }

    /// <summary>
    /// Removes the keyring entry behind a wrapper: a subkey from its parent, otherwise the whole
    /// key. The secret side is chosen whenever the wrapper has a native secret key. Nothing is
    /// removed when the key is not found, but the lists are still rebuilt.
    /// </summary>
    protected void RemoveKey(sbx200el key) {
      sbx200en self = this;
      int_ keyIndex, subkeyIndex = 0;

      if (key.NativeSecretKey != null)
      {
        keyIndex = self.FindSecretKey(key.NativeSecretKey, key.IsSubkey, ref subkeyIndex);
        if (keyIndex >= 0)
        {
          // subkeyIndex is -1 for a primary key, so this branch is taken only when FindSecretKey
          // matched a subkey.
          if (subkeyIndex >= 0)
          {
            this.keyring.get_SecretKeys(keyIndex).RemoveSubkey(subkeyIndex);
          }
          else
          {
            this.keyring.RemoveSecretKey(keyIndex);
          }
        }
      }
      else
      {
        keyIndex = self.FindPublicKey(key.NativePublicKey, key.IsSubkey, ref subkeyIndex);
        if (keyIndex >= 0)
        {
          if (subkeyIndex >= 0)
          {
            this.keyring[keyIndex].RemoveSubkey(subkeyIndex);
          }
          else
          {
            // RemovePublicKey is called with false; when it returns false, the message states that
            // the public key has an associated secret key.
            if (!this.keyring.RemovePublicKey(keyIndex, false))
            {
              sbx200jo.b(27262978, "Cannot remove public keys with an associated secret key");
            }
          }
        }
      }

      // Always runs, so the wrapper just removed is pruned from the lists because FindSecretKey or
      // FindPublicKey no longer finds it.
      self.UpdateKeyLists();
    }

    /// <summary>
    /// Resynchronises publicKeys and secretKeys with the keyring in two passes per side. First it
    /// drops wrappers whose key is gone, then it walks every key and its subkeys, either refreshing
    /// the matching wrapper or creating a new one. Existing wrappers keep their list positions, so
    /// references held by callers stay valid.
    /// </summary>
    protected void UpdateKeyLists() {
      sbx200en self = this;
      int_ keyIndex, subIndex, listIndex, subkeyIndex = 0;
      sbx200el key;

      // Any keyring change invalidates the Select results, so the selection lists are emptied
      // first.
      self.ClearSelection();

      // A closed keyring leaves nothing to mirror; this is also the path Close takes once the
      // keyring field is null.
      if (this.keyring == null)
      {
        this.secretKeys.Clear();
        this.publicKeys.Clear();
        return;
      }

      /* secret keys (incl. subkeys) */
      if (this.keyring.SecretCount == 0)
      {
        // With no secret keys left, every secret wrapper is stale, so the list is emptied without
        // searching.
        this.secretKeys.Clear();
      }
      else
      {
        keyIndex = 0;
        // The index advances only when an item is kept, because RemoveAt shifts later items down;
        // with [A,B,C] and B gone, index 1 is checked twice, first B (removed) and then C.
        while (keyIndex < this.secretKeys.Count)
        {
          key = this.secretKeys[keyIndex];
          listIndex = self.FindSecretKey(key.NativeSecretKey, key.IsSubkey, ref subkeyIndex);
          if (listIndex >= 0)
          {
            keyIndex++;
          }
          else
          {
            this.secretKeys.RemoveAt(keyIndex);
          }
        }

        // Second pass: every keyring key and each of its subkeys must end up with a wrapper in
        // secretKeys.
        int_ lastKey = this.keyring.SecretCount-1;
        for (keyIndex = 0; keyIndex <= lastKey; keyIndex++)
        {
          listIndex = self.IndexOfSecretKey(this.keyring.get_SecretKeys(keyIndex));
          if (listIndex >= 0)
          {
            // The existing wrapper is refreshed in place through its a method with the native key.
            this.secretKeys[listIndex].a(this.keyring.get_SecretKeys(keyIndex));
          }
          else
          {
            // If setting up the new wrapper throws, it is passed to sbx200jo.a and the exception
            // is rethrown, so the list is never given a partly built wrapper.
            key = new sbx200el();
            try {
              key.a(this.keyring.get_SecretKeys(keyIndex));
            } catch (Exception) {
              object keyObject = key;
              sbx200jo.a(ref keyObject);
              key = (sbx200el) keyObject;
              throw;
            }
            this.secretKeys.d(key);
          }

          // Subkey wrappers are set up with both the subkey and its parent key.
          int_ lastSubkey = this.keyring.get_SecretKeys(keyIndex).SubkeyCount-1;
          for (subIndex = 0; subIndex <= lastSubkey; subIndex++)
          {
            listIndex = self.IndexOfSecretKey(this.keyring.get_SecretKeys(keyIndex)[subIndex]);
            if (listIndex >= 0)
            {
              this.secretKeys[listIndex].a(this.keyring.get_SecretKeys(keyIndex)[subIndex], this.keyring.get_SecretKeys(keyIndex));
            }
            else
            {
              key = new sbx200el();
              try {
                key.a(this.keyring.get_SecretKeys(keyIndex)[subIndex], this.keyring.get_SecretKeys(keyIndex));
              } catch (Exception) {
                object subkeyObject = key;
                sbx200jo.a(ref subkeyObject);
                key = (sbx200el) subkeyObject;
                throw;
              }
              this.secretKeys.d(key);
            }
          }
        }
      }

      /* public keys (incl. subkeys) */
      if (this.keyring.PublicCount == 0)
      {
        // Public side, same scheme as the secret side above but using b for primary keys and the
        // keyring indexer for lookup.
        this.publicKeys.Clear();
      }
      else
      {
        // Same prune loop as for secret keys: the index only moves on when the wrapper's key is
        // still found.
        keyIndex = 0;
        while (keyIndex < this.publicKeys.Count)
        {
          key = this.publicKeys[keyIndex];
          listIndex = self.FindPublicKey(key.NativePublicKey, key.IsSubkey, ref subkeyIndex);
          if (listIndex >= 0)
          {
            keyIndex++;
          }
          else
          {
            this.publicKeys.RemoveAt(keyIndex);
          }
        }

        int_ lastKey = this.keyring.PublicCount-1;
        for (keyIndex = 0; keyIndex <= lastKey; keyIndex++)
        {
          listIndex = self.IndexOfPublicKey(this.keyring[keyIndex]);
          if (listIndex >= 0)
          {
            this.publicKeys[listIndex].b(this.keyring[keyIndex]);
          }
          else
          {
            key = new sbx200el();
            try {
              key.b(this.keyring[keyIndex]);
            } catch (Exception) {
              object keyObject = key;
              sbx200jo.a(ref keyObject);
              key = (sbx200el) keyObject;
              throw;
            }
            this.publicKeys.d(key);
          }

          int_ lastSubkey = this.keyring[keyIndex].SubkeyCount-1;
          for (subIndex = 0; subIndex <= lastSubkey; subIndex++)
          {
            listIndex = self.IndexOfPublicKey(this.keyring[keyIndex][subIndex]);
            if (listIndex >= 0)
            {
              this.publicKeys[listIndex].a(this.keyring[keyIndex][subIndex], this.keyring[keyIndex]);
            }
            else
            {
              key = new sbx200el();
              try {
                key.a(this.keyring[keyIndex][subIndex], this.keyring[keyIndex]);
              } catch (Exception) {
                object subkeyObject = key;
                sbx200jo.a(ref subkeyObject);
                key = (sbx200el) subkeyObject;
                throw;
              }
              this.publicKeys.d(key);
            }
          }
        }
      }
    }


    /// <summary>
    /// Getter behind PublicKeys. When the keyring is closed, sbx200jo.b is called with error
    /// 0x100003 before the list is returned.
    /// </summary>
    public sbx200eo h() {
      sbx200en self = this;
      if (!self.Opened)
      {
        sbx200jo.b(0x100003, "The keyring is not opened");
      }

      return this.publicKeys;
    }

    /// <summary>
    /// Getter behind SecretKeys, guarded by the same open check.
    /// </summary>
    public sbx200eo j() {
      sbx200en self = this;
      if (!self.Opened)
      {
        sbx200jo.b(0x100003, "The keyring is not opened");
      }

      return this.secretKeys;
    }

    /// <summary>
    /// Getter behind SelectedPublicKeys; the list holds only what the last Select produced.
    /// </summary>
    public sbx200eo k() {
      sbx200en self = this;
      if (!self.Opened)
      {
        sbx200jo.b(0x100003, "The keyring is not opened");
      }

      return this.selectedPublicKeys;
    }

    /// <summary>
    /// Getter behind SelectedSecretKeys, guarded by the same open check.
    /// </summary>
    public sbx200eo m() {
      sbx200en self = this;
      if (!self.Opened)
      {
        sbx200jo.b(0x100003, "The keyring is not opened");
      }

      return this.selectedSecretKeys;
    }

    /// <summary>
    /// Backs Opened: true exactly while a native keyring is held.
    /// </summary>
    public bool_ n() {

      return this.keyring != null;
    }

    public sbx200el o() {

      return this.pinnedKey;
    }

    /// <summary>
    /// Setter behind PinnedKey. Assigning the object already pinned does nothing; otherwise the old
    /// wrapper is released and a new wrapper is built from the given key. Assigning null just
    /// unpins.
    /// </summary>
    public void b(sbx200el key) {

      if (!ReferenceEquals(key, this.pinnedKey))
      {
        if (this.pinnedKey != null)
        {
          try {
            // The finally clears the field even if handling the old wrapper throws, so pinnedKey
            // never keeps pointing at it.
            object keyObject = this.pinnedKey;
            sbx200jo.a(ref keyObject);
            this.pinnedKey = (sbx200el) keyObject;
          } finally {
            this.pinnedKey = null;
          }
        }

        if (key != null)
        {
          // A new sbx200el is created and j is called with the argument, so the field never holds
          // the caller's reference itself.
          this.pinnedKey = new sbx200el();
          this.pinnedKey.j(key);
        }
      }
    }

    /// <summary>
    /// Both accessors go through p and a, so reading and writing by name in cb and cc behaves the
    /// same as the direct methods.
    /// </summary>
    [sbx200ji]
    protected string TempPath {
      get {
        sbx200en self = this;
        return self.p();
      }
      set {
        sbx200en self = this;
        self.a(value);
      }
    }

    public string p() {

      return this.tempPath;
    }

    public void a(string value) {

      tempPath = value;
    }

    /// <summary>
    /// Reads one of this class's options by name (TempPath, Armor, ArmorHeaders, ArmorBoundary) and
    /// converts it to a string through the class info of.a. Any other name goes to the base class.
    /// </summary>
    protected override string cb(string name) {
      sbx200en self = this;
      string ret;

      if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
        ret = sbx200en.of.a.a(self.TempPath);
      else if (SBStrUtils.__Global.StringEquals(name, "Armor", true))
        ret = sbx200en.of.a.a(this.armor);
      else if (SBStrUtils.__Global.StringEquals(name, "ArmorHeaders", true))
        ret = sbx200en.of.a.a(this.armorHeaders);
      else if (SBStrUtils.__Global.StringEquals(name, "ArmorBoundary", true))
        ret = sbx200en.of.a.a(this.armorBoundary);
      else
        ret = base.cb(name);

      return ret;
    }

    /// <summary>
    /// Writes an option by name from a string, the inverse of cb; Armor is parsed with false passed
    /// alongside the value. Unknown names go to the base class.
    /// </summary>
    protected override void cc(string name, string value) {
      sbx200en self = this;

      if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
        self.TempPath = sbx200en.of.a.b(value);
      else if (SBStrUtils.__Global.StringEquals(name, "Armor", true))
        this.armor = sbx200en.of.a.a(value, false);
      else if (SBStrUtils.__Global.StringEquals(name, "ArmorHeaders", true))
        this.armorHeaders = sbx200en.of.a.b(value);
      else if (SBStrUtils.__Global.StringEquals(name, "ArmorBoundary", true))
        this.armorBoundary = sbx200en.of.a.b(value);
      else
        base.cc(name, value);
    }

    /// <summary>
    /// Starts closed: the keyring is null and all four lists are empty. The armor options start as
    /// false and empty strings, so saving adds no headers or boundary until they are set.
    /// </summary>
    public sbx200en(object ownerObject, object param)
     : base(ownerObject, param) {

      if (ownerObject is sbx200em)
        owner = (sbx200em)ownerObject;
      keyring = null;
      this.publicKeys = new sbx200eo();
      this.secretKeys = new sbx200eo();
      this.selectedPublicKeys = new sbx200eo();
      this.selectedSecretKeys = new sbx200eo();

      pinnedKey = null;

      this.armor = false;
      armorHeaders = "";
      armorBoundary = "";
    }

    /// <summary>
    /// Closes the keyring if it is open, then in a finally releases the lists and the pinned key
    /// and calls base.cj, even when closing throws.
    /// </summary>
    public override void cj() {
      sbx200en self = this;

      try {
        if (self.Opened)
        {
          self.t();
        }
      } finally {
        object item = this.publicKeys;
        sbx200jo.a(ref item);
        this.publicKeys = (sbx200eo) item;

        item = this.secretKeys;
        sbx200jo.a(ref item);
        this.secretKeys = (sbx200eo) item;

        item = this.selectedPublicKeys;
        sbx200jo.a(ref item);
        this.selectedPublicKeys = (sbx200eo) item;

        item = this.selectedSecretKeys;
        sbx200jo.a(ref item);
        this.selectedSecretKeys = (sbx200eo) item;

        item = this.pinnedKey;
        sbx200jo.a(ref item);
        this.pinnedKey = (sbx200el) item;

        base.cj();
      }
    }

    /// <summary>
    /// Static hooks that pass this class's singleton class info to b and a, which forward it to
    /// sbx200t.
    /// </summary>
    public new static void e() {

      sbx200en.b(sbx200en.of.a);
    }

    public new static void c() {

      sbx200en.a(sbx200en.of.a);
    }

    /// Creates a new empty keyring
    ///
    /// This method is used to create a new empty keyring object.
    ///
    [sbx200jg("CreateNew")]
    public void s() {
      sbx200en self = this;

      // Creating a new keyring is refused while one is open, so Close must be called first.
      if (self.Opened)
      {
        sbx200jo.b(0x100003, "Cannot perform this operation on an open keyring");
      }

      // An empty keyring makes Opened true; UpdateKeyLists then empties the lists because both
      // counts are zero.
      keyring = new SBPGPKeys.TElPGPKeyring((SBBaseClasses.Component)null);
      self.UpdateKeyLists();
    }

    /// Loads a keyring from files
    ///
    /// This method loads a keyring from a separate pair of files storing
    /// the keyring's public and secret keys.
    ///
    [sbx200jg("Load")]
    public void a(string publicFile, string secretFile) {
      sbx200en self = this;

      if (self.Opened)
      {
        sbx200jo.b(0x100003, "Cannot perform this operation on an open keyring");
      }

      // The existence check is skipped for names where sbx200jo.y holds, so one of the two files
      // may be omitted.
      if (!sbx200jo.y(publicFile) && !File.Exists(publicFile))
      {
        sbx200jo.b(0x1A00001, "The public keyring file does not exist or cannot be accessed");
      }
      if (!sbx200jo.y(secretFile) && !File.Exists(secretFile))
      {
        sbx200jo.b(0x1A00001, "The secret keyring file does not exist or cannot be accessed");
      }

      // The keyring field is set before loading so Opened is true during UpdateKeyLists. On
      // failure the field goes through sbx200jo.a before sbx200ki.a reports the error with "Failed
      // to load the keyring".
      keyring = new SBPGPKeys.TElPGPKeyring((SBBaseClasses.Component)null);
      try {
        keyring.Load(publicFile, secretFile, true);

        self.UpdateKeyLists();
      } catch (Exception error) {
        object keyringObject = keyring;
        sbx200jo.a(ref keyringObject);
        keyring = (SBPGPKeys.TElPGPKeyring) keyringObject;

        sbx200ki.a(error, "Failed to load the keyring");
      }
    }


    /// Loads a keyring from streams
    ///
    /// This method loads a keyring from a pair of separate streams
    /// with public and secret keys, respectively.
    ///
    [sbx200jg("LoadFromStreams")]
    public void a(Stream publicStream, Stream secretStream) {
      sbx200en self = this;

      if (self.Opened)
      {
        sbx200jo.b(0x100003, "Cannot perform this operation on an open keyring");
      }

      // Same sequence as loading from files, but without existence checks on the streams.
      keyring = new SBPGPKeys.TElPGPKeyring((SBBaseClasses.Component)null);
      try {
        keyring.Load(publicStream, secretStream, true);

        self.UpdateKeyLists();
      } catch (Exception error) {
        object keyringObject = keyring;
        sbx200jo.a(ref keyringObject);
        keyring = (SBPGPKeys.TElPGPKeyring) keyringObject;

        sbx200ki.a(error, "Failed to load the keyring");
      }
    }

    /// Loads a keyring from byte arrays
    ///
    /// This method loads a keyring from a pair of byte arrays storing
    /// the keyring's public and secret keys.
    ///
    [sbx200jg("LoadFromBytes")]
    public void a(byte_[] publicBytes, byte_[] secretBytes) {
      byte_[] bytes;

      sbx200en self = this;
      MemoryStream publicStream = null;
      MemoryStream secretStream = null;

      if (self.Opened)
      {
        sbx200jo.b(0x100003, "Cannot perform this operation on an open keyring");
      }

      // An empty or null array produces no stream, so null is what Load receives for that side.
      bytes = publicBytes;
      int_ publicLength = (bytes != null)?bytes.Length:0;
      if (publicLength > 0)
      {
        publicStream = new MemoryStream();
        publicStream.Write(publicBytes, 0, (publicBytes != null)?publicBytes.Length:0);
        // Rewound so Load reads from the start of the bytes just written.
        publicStream.Position = 0;
      }
      try {
        bytes = secretBytes;
        int_ secretLength = (bytes != null)?bytes.Length:0;
        if (secretLength > 0)
        {
          secretStream = new MemoryStream();
          secretStream.Write(secretBytes, 0, (secretBytes != null)?secretBytes.Length:0);
          secretStream.Position = 0;
        }
        // Nested finally blocks release the secret stream and then the public stream whether
        // loading succeeds or fails.
        try {
          keyring = new SBPGPKeys.TElPGPKeyring((SBBaseClasses.Component)null);
          try {
            keyring.Load(publicStream, secretStream, true);

            self.UpdateKeyLists();
          } catch (Exception error) {
            object keyringObject = keyring;
            sbx200jo.a(ref keyringObject);
            keyring = (SBPGPKeys.TElPGPKeyring) keyringObject;

            sbx200ki.a(error, "Failed to load the keyring");
          }
        } finally {
          object secretObject = secretStream;
          sbx200jo.a(ref secretObject);
          secretStream = (MemoryStream) secretObject;
        }
      } finally {
        object publicObject = publicStream;
        sbx200jo.a(ref publicObject);
        publicStream = (MemoryStream) publicObject;
      }

    }

    [sbx200jg("Close")]
    public void t() {
      sbx200en self = this;

      if (!self.Opened)
      {
        sbx200jo.b(0x100003, "The keyring is not opened");
      }

      // The keyring field is handed to sbx200jo.a by reference and written back, and
      // UpdateKeyLists then rebuilds the lists or, if the field is null, clears them.
      object keyringObject = keyring;
      sbx200jo.a(ref keyringObject);
      keyring = (SBPGPKeys.TElPGPKeyring) keyringObject;

      self.UpdateKeyLists();
    }

    [sbx200jg("Save")]
    public void b(string publicFile, string secretFile) {
      sbx200en self = this;
      string value; int_ length;

      if (!self.Opened)
      {
        sbx200jo.b(0x100003, "The keyring is not opened");
      }
      // Only when both names satisfy sbx200jo.y is the "filename is not set" error raised, so
      // saving just the public or just the secret part is allowed.
      if (sbx200jo.y(publicFile) && sbx200jo.y(secretFile))
      {
        sbx200jo.b(0x100001, "The filename is not set");
      }

      value = this.armorHeaders;
      length = (value != null)?value.Length:0;
      if (length > 0)
      {
        keyring.ArmorHeaders.Text = this.armorHeaders;
      }

      value = this.armorBoundary;
      int_ boundaryLength = (value != null)?value.Length:0;
      if (boundaryLength > 0)
      {
        keyring.ArmorBoundary = this.armorBoundary;
      }

      // Saves with the current armor flag; the headers and boundary were applied just above.
      keyring.Save(publicFile, secretFile, this.armor);
    }

    [sbx200jg("SaveToBytes")]
    public byte_[] a(bool_ secret) {
      sbx200en self = this;

      if (!self.Opened)
      {
        sbx200jo.b(0x100003, "The keyring is not opened");
      }

      MemoryStream stream = new MemoryStream();
      byte_[] ret = default(byte_[]);
      try { string value; int_ headersLength, boundaryLength;

        value = this.armorHeaders;
        headersLength = (value != null)?value.Length:0;
        if (headersLength > 0)
        {
          keyring.ArmorHeaders.Text = this.armorHeaders;
        }

        value = this.armorBoundary;
        boundaryLength = (value != null)?value.Length:0;
        if (boundaryLength > 0)
        {
          keyring.ArmorBoundary = this.armorBoundary;
        }

        if (secret)
        {
          keyring.Save((Stream)null, stream, this.armor);
        }
        else
        {
          keyring.Save(stream, (Stream)null, this.armor);
        }

        stream.Position = 0;
        // The buffer is sized from the stream length cast to int, then filled from position 0 in
        // one Read.
        ret = sbx200jo.a(ret, (int_)(stream.Length));
        stream.Read(ret, 0, (ret != null)?ret.Length:0);
      } finally {
        object streamObject = stream;
        sbx200jo.a(ref streamObject);
        stream = (MemoryStream) streamObject;
      }
      return ret;
    }

    [sbx200jg("SaveToStreams")]
    public void b(Stream publicStream, Stream secretStream) {
      sbx200en self = this;
      string value; int_ length;

      if (!self.Opened)
      {
        sbx200jo.b(0x100003, "The keyring is not opened");
      }
      // At least one output stream is required; either one may be null to save only the other
      // half.
      if ((publicStream == null) && (secretStream == null))
      {
        sbx200jo.b(0x100001, "No output stream provided");
      }

      value = this.armorHeaders;
      length = (value != null)?value.Length:0;
      if (length > 0)
      {
        keyring.ArmorHeaders.Text = this.armorHeaders;
      }

      value = this.armorBoundary;
      int_ boundaryLength = (value != null)?value.Length:0;
      if (boundaryLength > 0)
      {
        keyring.ArmorBoundary = this.armorBoundary;
      }

      keyring.Save(publicStream, secretStream, this.armor);
    }


    [sbx200jg("Select")]
    public void a(string filter, bool_ secretOnly, int_ maxCount) {
      sbx200en self = this;
      int_ index;
      sbx200el key;

      if (!self.Opened)
      {
        sbx200jo.b(0x100003, "The keyring is not opened");
      }

      // Earlier selections are dropped first, so each call gives a fresh result.
      self.ClearSelection();
      SBLists.ArrayList list = new SBLists.ArrayList();
      try {
        // The keyring fills the temporary list, which is released in the finally whether or not
        // wrapping fails.
        keyring.ListKeys(false, filter, ref list);
        int_ last = list.Count-1;
        for (index = 0; index <= last; index++)
        {
          if (list[index] is SBPGPKeys.TElPGPSecretKey)
          {
            key = new sbx200el();
            try {
              key.a((SBPGPKeys.TElPGPSecretKey)(list[index]));
            } catch (Exception) {
              object keyObject = key;
              sbx200jo.a(ref keyObject);
              key = (sbx200el) keyObject;
              throw;
            }
            selectedSecretKeys.d(key);
            // The limit counts both lists together; with maxCount 2 and matches secret, public,
            // secret, the loop stops after the public key.
            if ((maxCount > 0) && ((selectedSecretKeys.Count + selectedPublicKeys.Count) >= maxCount))
              break;
          }
          // A list entry may pass both type tests, in which case it is checked against the limit
          // after each addition.
          if (!secretOnly && (list[index] is SBPGPKeys.TElPGPPublicKey))
          {
            key = new sbx200el();
            try {
              key.b((SBPGPKeys.TElPGPPublicKey)(list[index]));
            } catch (Exception) {
              object keyObject = key;
              sbx200jo.a(ref keyObject);
              key = (sbx200el) keyObject;
              throw;
            }
            selectedPublicKeys.d(key);
            if ((maxCount > 0) && ((selectedSecretKeys.Count + selectedPublicKeys.Count) >= maxCount))
              break;
          }
        }
      } finally {
        object listObject = list;
        sbx200jo.a(ref listObject);
        list = (SBLists.ArrayList) listObject;
      }

    }

    [sbx200jg("AddPinned")]
    public void u() {
      sbx200en self = this;

      if (!self.Opened)
      {
        sbx200jo.b(0x100003, "The keyring is not opened");
      }
      if (this.pinnedKey == null)
      {
        sbx200jo.b(0x100002, "This operation requires a key to be pinned");
      }
      // Subkeys cannot be added alone; only a pinned primary key is accepted.
      if (this.pinnedKey.IsSubkey)
      {
        sbx200jo.b(0x1A00006, "The operation is not supported on a subkey");
      }

      // A pinned key with a secret part is added as a secret key; otherwise its public part is
      // used, and a wrapper with neither is reported as "Invalid locked key".
      if (this.pinnedKey.NativeSecretKey != null)
      {
        keyring.AddSecretKey(this.pinnedKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey);
      }
      else
      {
        if (this.pinnedKey.NativePublicKey != null)
        {
          keyring.AddPublicKey(this.pinnedKey.NativePublicKey as SBPGPKeys.TElPGPPublicKey);
        }
        else
        {
          sbx200jo.b(27262978, "Invalid locked key");
        }
      }

      self.UpdateKeyLists();
    }

    [sbx200jg("AddFromFile")]
    public void c(string fileName) {
      sbx200en self = this;

      if (!self.Opened)
      {
        sbx200jo.b(0x100003, "The keyring is not opened");
      }

      // A temporary keyring is loaded and its keys exported into this one, then released in the
      // finally; the current keyring is not replaced.
      SBPGPKeys.TElPGPKeyring source = new SBPGPKeys.TElPGPKeyring((SBBaseClasses.Component)null);
      try {
        // An empty secret file name is passed, so only the public file is read.
        source.Load(fileName, "", true);
        source.ExportTo(keyring);

        self.UpdateKeyLists();
      } finally {
        object sourceObject = source;
        sbx200jo.a(ref sourceObject);
        source = (SBPGPKeys.TElPGPKeyring) sourceObject;
      }
    }

    [sbx200jg("AddFromFiles")]
    public void c(string publicFile, string secretFile) {
      sbx200en self = this;

      if (!self.Opened)
      {
        sbx200jo.b(0x100003, "The keyring is not opened");
      }

      // Same merge scheme as AddFromFile, but reading both a public and a secret file.
      SBPGPKeys.TElPGPKeyring source = new SBPGPKeys.TElPGPKeyring((SBBaseClasses.Component)null);
      try {
        source.Load(publicFile, secretFile, true);
        source.ExportTo(keyring);

        self.UpdateKeyLists();
      } finally {
        object sourceObject = source;
        sbx200jo.a(ref sourceObject);
        source = (SBPGPKeys.TElPGPKeyring) sourceObject;
      }
    }

    [sbx200jg("AddFromStream")]
    public void a(Stream stream) {
      sbx200en self = this;

      if (!self.Opened)
      {
        sbx200jo.b(0x100003, "The keyring is not opened");
      }

      // The stream is loaded as the public part, with null for the secret part.
      SBPGPKeys.TElPGPKeyring source = new SBPGPKeys.TElPGPKeyring((SBBaseClasses.Component)null);
      try {
        source.Load(stream, null, true);
        source.ExportTo(keyring);

        self.UpdateKeyLists();
      } finally {
        object sourceObject = source;
        sbx200jo.a(ref sourceObject);
        source = (SBPGPKeys.TElPGPKeyring) sourceObject;
      }
    }

    [sbx200jg("AddFromStreams")]
    public void c(Stream publicStream, Stream secretStream) {
      sbx200en self = this;

      if (!self.Opened)
      {
        sbx200jo.b(0x100003, "The keyring is not opened");
      }

      // Same merge scheme as AddFromStream, with separate public and secret streams.
      SBPGPKeys.TElPGPKeyring source = new SBPGPKeys.TElPGPKeyring((SBBaseClasses.Component)null);
      try {
        source.Load(publicStream, secretStream, true);
        source.ExportTo(keyring);

        self.UpdateKeyLists();
      } finally {
        object sourceObject = source;
        sbx200jo.a(ref sourceObject);
        source = (SBPGPKeys.TElPGPKeyring) sourceObject;
      }
    }

    [sbx200jg("RemovePublic")]
    public void a(int_ index) {
      sbx200en self = this;

      sbx200el key;

      if (!self.Opened)
      {
        sbx200jo.b(0x100003, "The keyring is not opened");
      }

      // The index refers to the publicKeys list, not the keyring; the wrapper is looked up first,
      // and RemoveKey then finds its keyring entry through the Tag.
      key = this.publicKeys[index];
      self.RemoveKey(key);
    }

    [sbx200jg("RemoveSecret")]
    public void b(int_ index) {
      sbx200en self = this;

      sbx200el key;

      if (!self.Opened)
      {
        sbx200jo.b(0x100003, "The keyring is not opened");
      }

      // The index refers to the secretKeys list; removing a secret entry goes through the secret
      // branch of RemoveKey.
      key = this.secretKeys[index];
      self.RemoveKey(key);
    }

    [sbx200jg("RemoveByID")]
    public void d(string keyId) {
      sbx200en self = this;

      if (!self.Opened)
      {
        sbx200jo.b(0x100003, "The keyring is not opened");
      }

      sbx200el key;

      // The secret list is searched first, so an ID present in both lists removes the secret
      // entry. An ID found in neither list does nothing.
      key = this.secretKeys.a(keyId);
      if (key == null)
      {
        key = this.publicKeys.a(keyId);
      }

      if (key != null)
      {
        self.RemoveKey(key);
      }
    }

    [sbx200jg("Clear")]
    public void v() {
      sbx200en self = this;

      if (!self.Opened)
      {
        sbx200jo.b(0x100003, "The keyring is not opened");
      }

      // Empties the native keyring but keeps it, so the keyring stays open with empty lists.
      keyring.Clear();
      self.UpdateKeyLists();
    }

    #region Property Stubs
    /// <summary>
    /// Each of the four list properties goes through an accessor that checks Opened, so reading
    /// them on a closed keyring reaches the error path.
    /// </summary>
    public sbx200eo PublicKeys {
      get {
        sbx200en self = this;
        return self.h();
      }
    }

    public sbx200eo SecretKeys {
      get {
        sbx200en self = this;
        return self.j();
      }
    }

    public sbx200eo SelectedPublicKeys {
      get {
        sbx200en self = this;
        return self.k();
      }
    }

    public sbx200eo SelectedSecretKeys {
      get {
        sbx200en self = this;
        return self.m();
      }
    }

    /// <summary>
    /// Unlike the lists, PinnedKey can be read and set while the keyring is closed.
    /// </summary>
    public sbx200el PinnedKey {
      get {
        sbx200en self = this;
        return self.o();
      }
      set {
        sbx200en self = this;
        self.b(value);
      }
    }

    public bool_ Opened {
      get {
        sbx200en self = this;
        return self.n();
      }
    }

    #endregion
    #region Static Methods

    /// <summary>
    /// Returns the singleton class info of.a, the same object the static hooks pass to sbx200t.
    /// </summary>
    public override sbx200t.lj cd() { return sbx200en.of.a; }

    public new static void b(sbx200t.lj classInfo) {
      sbx200t.b(classInfo);
    }

    public new static void a(sbx200t.lj classInfo) {
      sbx200t.a(classInfo);
    }

    #endregion

    #region Class Stubs

    /// <summary>
    /// Class info for sbx200en: ce reports the type, cf constructs a new instance from owner and
    /// param, and cg/ch forward this object to the static hooks.
    /// </summary>
    public class of : sbx200kg.li {
      /// <summary>
      /// Single shared instance; the constructor is protected, so this field is the only way to
      /// obtain it.
      /// </summary>
      public static readonly new sbx200en.of a = new sbx200en.of();

      protected of() {}

      public override Type ce() {
        return typeof(sbx200en);
      }

      public override object cf(object ownerObject, object param) {
        return new sbx200en(ownerObject, param);
      }

      public override void cg() {
        sbx200en.b(this);
      }

      public override void ch() {
        sbx200en.a(this);
      }

    }

    #endregion

  }

  #endregion

  #region KeyCollection class

  /// Provides key collection
  [sbx200jf("PGPKeyList", "PGPKey")]
  public class sbx200eo : sbx200jp, System.Collections.IList {

    /// <summary>
    /// Provides access to a key at the specified index
    /// </summary>
    /// <param name="index">Index of the key to return.</param>
    [System.Runtime.CompilerServices.IndexerName("Keys")]
    public sbx200el this[int_ index] {
      get {
        sbx200eo self = this;

        // The item from j is cast to sbx200el, so every item in this collection is expected to be
        // a key wrapper.
        return (sbx200el)(self.j(index));
      }
    }

    /// <summary>
    /// Replicates the object
    /// </summary>
    public override sbx200jp a() {
      // Returns a new empty sbx200eo; no items are copied here.
      sbx200jp ret = new sbx200eo();

      return ret;
    }

    /// <summary>
    /// Creates a collection item
    /// </summary>
    public override sbx200hl b() {
      // New items created through this collection are sbx200el key wrappers.
      sbx200hl ret = new sbx200el();

      return ret;
    }

    /// <summary>
    /// Returns the item at the specified index
    /// </summary>
    /// <param name="index">Index of the key to return.</param>
    public sbx200el a(int_ index) {
      sbx200eo self = this;

      sbx200el key;

      key = (sbx200el) self.j(index);

      return key;
    }

    public sbx200eo() : base() {
    }

    /// Frees resources associated with the object
    ///
    /// This method releases all the resources associated with the object and frees the memory
    /// allocated for the object itself.
    ///
    public override void cj() {

      base.cj();
    }

    public override void c(sbx200jp source) {

      // A source that is not an sbx200eo leads to sbx200jo.c before the base copy runs.
      if (!(source is sbx200eo))
      {
        sbx200jo.c();
      }
      base.c(source);
    }


    /// <summary>
    /// Linear search by KeyID through the shared StringEquals helper with its flag set to true.
    /// Returns the first match, or null when none matches or the list is empty.
    /// </summary>
    public sbx200el a(string keyId) {
      sbx200eo self = this;
      int_ index;
      sbx200el found = null;

      int_ last = self.Count-1;
      for (index = 0; index <= last; index++) {
        if (SBStrUtils.__Global.StringEquals(self.a(index).KeyID, keyId, true))
        {
          found = self.a(index);
          break;
        }
      }

      return found;
    }

  } // sbx200eo

  #endregion

  #endregion
} // SBUtils
