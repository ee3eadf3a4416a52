/*
 * Keeps a password vault: a titled, described list of named entries whose fields are stored either
 * in plain form or individually encrypted under an entry key. The whole vault is read and written
 * as an ASN.1 structure whose body can itself be encrypted under a vault key. Opening goes through
 * ReadFromStream or ReadFromBytes into LoadDocument, which checks the header and then loads
 * entries directly or through LoadProtectedEntries and LoadEncryptedEntries. Saving goes through
 * WriteToStream or WriteToBytes into SaveDocument and SaveEntries. The vault key and the entry key
 * are set directly or derived from a password and salt; when one is missing or does not fit,
 * RequestKey raises a key-needed event on the owner before the operation continues. Entry
 * operations find entries by title with FindEntry and decrypt or re-encrypt field values one at a
 * time through DecryptData and EncryptData.
 */
using System.IO;

[sbx200jc("PasswordVault", 5633, "")]
public class sbx200d5 : sbx200kg
{
  /// <summary>
  /// ASN.1 universal tag bytes used when building and checking the tree: INTEGER, OCTET STRING,
  /// UTF8String and the constructed SEQUENCE form (0x30).
  /// </summary>
  private const byte TagInteger = 2;
  private const byte TagOctetString = 4;
  private const byte TagUtf8String = 12;
  private const byte TagSequence = 48;

  /// <summary>
  /// Error codes passed to sbx200jo.b together with a message by the load, lookup and edit paths
  /// below.
  /// </summary>
  private const int ErrorFieldNotFound = 1048577;
  private const int ErrorInvalidKey = 1048578;
  private const int ErrorNotSupported = 1048580;
  private const int ErrorInputFileNotFound = 51380225;
  private const int ErrorUnsupportedFormat = 51380226;
  private const int ErrorEntryNotFound = 51380227;
  private const int ErrorEntryExists = 51380228;

  /// <summary>
  /// Names passed with each newly created decryptor or encryptor to the inherited a(0, name,
  /// object) call before that object is used.
  /// </summary>
  private const string BeforeDecryptName = "PasswordVault.BeforeDecrypt.MessageDecryptor";
  private const string BeforeEncryptName = "PasswordVault.BeforeEncrypt.MessageEncryptor";

  /// <summary>
  /// Handler fields filled by the OnKeyNeeded and OnEntryKeyNeeded event accessors.
  /// </summary>
  protected sbx200v2 keyNeededHandler;
  protected sbx200v3 entryKeyNeededHandler;
  /// <summary>
  /// Set by the constructor only when its first argument is an sbx200d4; while null, RequestKey
  /// cannot ask anyone and just returns true.
  /// </summary>
  protected sbx200d4 owner;
  protected string title;
  protected string description;
  /// <summary>
  /// Holds sbx200v4 objects in insertion or file order; FindEntry returns the first with a matching
  /// title, and AddEntry refuses a title that is already present.
  /// </summary>
  protected SBLists.ArrayList entries;
  /// <summary>
  /// Vault key used to encrypt and decrypt the whole body, either set directly through Key, which
  /// clears password, or derived from password and salt; an empty array means the document is saved
  /// unencrypted.
  /// </summary>
  protected byte[] key;
  protected string password;
  protected bool platformProtection;
  /// <summary>
  /// Key for individual encrypted fields, paired with entryPassword and entrySalt the way key is
  /// paired with password and salt; Reset clears it but keeps key.
  /// </summary>
  protected byte[] entryKey;
  protected string entryPassword;
  protected string salt;
  protected string entrySalt;
  /// <summary>
  /// Salt read by ChangeEntryPassword when deriving the new entry key.
  /// </summary>
  protected string newEntrySalt;
  /// <summary>
  /// useLocalMachineAccount and tempPath are only stored here and exposed through their getters,
  /// setters and the named-setting lookup in this class.
  /// </summary>
  protected bool useLocalMachineAccount;
  protected string tempPath;

  /// <summary>
  /// Descriptor for this component: reports the type, builds instances from an owner and
  /// parameters, and forwards its two hooks to the static b and a methods of sbx200d5.
  /// </summary>
  public class nw : sbx200kg.li
  {
    public static readonly sbx200d5.nw a;
    protected nw()
    {
    }

    static nw()
    {
      // Created once in the static constructor; cd and the static e and c methods all hand out
      // this same instance.
      a = new sbx200d5.nw();
    }

    public override System.Type ce()
    {
      return typeof(sbx200d5);
    }

    /// <summary>
    /// Builds a vault; owner is kept as the sbx200d4 owner only if it is of that type.
    /// </summary>
    public override object cf(object owner, object parameters)
    {
      return new sbx200d5(owner, parameters);
    }

    public override void cg()
    {
      sbx200d5.b(this);
    }

    public override void ch()
    {
      sbx200d5.a(this);
    }
  }

  /// <summary>
  /// Asks the owner's handler for a key before an operation needs it. A non-empty entryName raises
  /// the entry-key event for that entry, and an empty one raises the vault-key event; callers read
  /// key or entryKey afterwards. Returns the negation of what sbx200jo.a reports for the cancel
  /// holder given to the handler. With no owner it returns true, so callers go on with whatever key
  /// is already set.
  /// </summary>
  protected bool RequestKey(string entryName)
  {
    if (owner != null)
    {
      bool[] cancel = sbx200jo.b(false);
      if (!SBStrUtils.__Global.StringIsEmpty(entryName))
      {
        owner.FireEntryKeyNeeded(entryName, cancel);
      }
      else
      {
        owner.FireKeyNeeded(cancel);
      }

      return !sbx200jo.a(cancel);
    }

    return true;
  }

  /// <summary>
  /// Fixed six-byte signature, written as the first header field and compared byte for byte on
  /// load; changing any byte makes existing files fail with ErrorUnsupportedFormat.
  /// </summary>
  protected byte[] GetHeader()
  {
    byte[] header = null;
    SBUtils.__Global.SetLength(ref header, 6);
    header[0] = 241;
    header[1] = 186;
    header[2] = 81;
    header[3] = 2;
    header[4] = 1;
    header[5] = 0;
    return header;
  }

  protected int GetProtectionType()
  {
    return -1;
  }

  protected byte[] ProtectKey(byte[] keyData)
  {
    return SBUtils.__Global.EmptyArray();
  }

  protected bool TryUnprotectKey(byte[] data)
  {
    return false;
  }

  /// <summary>
  /// Appends one sbx200v4 for each SEQUENCE child of tag, handing the child to entry.b; children of
  /// other types are skipped without error. A tag that is not a SEQUENCE is reported as
  /// ErrorUnsupportedFormat.
  /// </summary>
  protected void LoadEntries(SBASN1Tree.TElASN1ConstrainedTag tag)
  {
    if (tag.TagId != TagSequence)
    {
      sbx200jo.b(ErrorUnsupportedFormat, "Unsupported document format");
    }

    for (int i = 0; i < tag.Count; i++)
    {
      if (tag.GetField(i).CheckType(TagSequence, true))
      {
        sbx200v4 entry = new sbx200v4();
        try
        {
          entry.b((SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(i));
          entries.Add(entry);
        }
        catch (System.Exception)
        {
          // When an entry fails to load, it is passed to sbx200jo.a and the exception is rethrown;
          // entries added before it stay in the list.
          object obj = entry;
          sbx200jo.a(ref obj);
          entry = (sbx200v4)obj;
          throw;
        }
      }
    }
  }

  /// <summary>
  /// Decrypts the body bytes with the vault key, parses the result as ASN.1 and loads the single
  /// SEQUENCE it must contain. A non-zero decrypt result is reported with that same code before any
  /// parsing starts.
  /// </summary>
  protected void LoadEncryptedEntries(byte[] data)
  {
    SBMessages.TElMessageDecryptor decryptor = new SBMessages.TElMessageDecryptor((SBBaseClasses.Component)null);
    byte[] buffer = null;
    object obj;
    try
    {
      a(0, BeforeDecryptName, decryptor);
      int size = data != null ? data.Length : 0;
      SBUtils.__Global.SetLength(ref buffer, size);
      int result = decryptor.Decrypt(data, ref buffer, ref size, key);
      if (result != 0)
      {
        sbx200jo.b(result, "Failed to decrypt the file");
      }

      // Trims the buffer to the decrypted length, so that, for example, 200 encrypted bytes
      // decrypting to 150 leave a 150-byte buffer and LoadFromBuffer sees no leftover bytes from
      // the input-sized allocation.
      SBUtils.__Global.SetLength(ref buffer, size);
      SBASN1Tree.TElASN1ConstrainedTag tag = new SBASN1Tree.TElASN1ConstrainedTag();
      try
      {
        tag.TagId = TagSequence;
        if (!tag.LoadFromBuffer(buffer, true))
        {
          sbx200jo.b(ErrorUnsupportedFormat, "Unsupported document format");
        }

        if (tag.Count == 1 && tag.GetField(0).CheckType(TagSequence, true))
        {
          LoadEntries((SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(0));
        }
        else
        {
          sbx200jo.b(ErrorUnsupportedFormat, "Unsupported document format");
        }
      }
      finally
      {
        // The tag here and the decryptor below are passed to sbx200jo.a inside finally blocks, so
        // this also happens when decryption or parsing fails.
        obj = tag;
        sbx200jo.a(ref obj);
        tag = (SBASN1Tree.TElASN1ConstrainedTag)obj;
      }
    }
    finally
    {
      obj = decryptor;
      sbx200jo.a(ref obj);
      decryptor = (SBMessages.TElMessageDecryptor)obj;
    }
  }

  /// <summary>
  /// Handles an encrypted body, which must be exactly a SEQUENCE of protection records followed by
  /// an OCTET STRING of encrypted entries. Each record must be an INTEGER type and an OCTET STRING
  /// of key data. The first record whose type equals GetProtectionType is tried with
  /// TryUnprotectKey, and on success the body is decrypted and platformProtection set. Exceptions
  /// in that attempt are swallowed, and the loop stops at the first matching record either way.
  /// </summary>
  protected void LoadProtectedEntries(SBASN1Tree.TElASN1ConstrainedTag tag)
  {
    if (tag.Count != 2 || !tag.GetField(0).CheckType(TagSequence, true) || !tag.GetField(1).CheckType(TagOctetString, false))
    {
      sbx200jo.b(ErrorUnsupportedFormat, "Unsupported document format");
    }

    platformProtection = false;
    SBASN1Tree.TElASN1ConstrainedTag protections = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(0);
    for (int i = 0; i < protections.Count; i++)
    {
      if (protections.GetField(i).CheckType(TagSequence, true))
      {
        SBASN1Tree.TElASN1ConstrainedTag protection = (SBASN1Tree.TElASN1ConstrainedTag)protections.GetField(i);
        if (protection.Count != 2 || !protection.GetField(0).CheckType(TagInteger, false) || !protection.GetField(1).CheckType(TagOctetString, false))
        {
          sbx200jo.b(ErrorUnsupportedFormat, "Unsupported document format");
        }

        if (SBASN1Tree.__Global.ASN1ReadInteger((SBASN1Tree.TElASN1SimpleTag)protection.GetField(0)) == GetProtectionType())
        {
          try
          {
            if (TryUnprotectKey(((SBASN1Tree.TElASN1SimpleTag)protection.GetField(1)).Content))
            {
              LoadEncryptedEntries(((SBASN1Tree.TElASN1SimpleTag)tag.GetField(1)).Content);
              platformProtection = true;
            }
          }
          catch (System.Exception)
          {
          }

          break;
        }
      }
    }

    // Fallback when no record unlocked the body: the vault key is requested, then the body is
    // decrypted with whatever key holds afterwards, so a wrong or empty key surfaces as the
    // decrypt error from LoadEncryptedEntries.
    if (!platformProtection)
    {
      RequestKey("");
      LoadEncryptedEntries(((SBASN1Tree.TElASN1SimpleTag)tag.GetField(1)).Content);
    }
  }

  /// <summary>
  /// Expects a two-field SEQUENCE holding a header and a body. The header must be exactly an OCTET
  /// STRING signature, an INTEGER encrypted flag, and UTF8String title and description, and the
  /// signature must equal GetHeader. Title and description are set before the body is read, so they
  /// stay set even if the body then fails. Flag 0 means a plain SEQUENCE of entries; any other
  /// value, such as the 1 SaveDocument writes, goes to LoadProtectedEntries.
  /// </summary>
  protected void LoadDocument(SBASN1Tree.TElASN1ConstrainedTag tag)
  {
    if (tag.Count != 2 || !tag.GetField(0).CheckType(TagSequence, true) || !tag.GetField(1).CheckType(TagSequence, true))
    {
      sbx200jo.b(ErrorUnsupportedFormat, "Unsupported document format");
    }

    SBASN1Tree.TElASN1ConstrainedTag header = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(0);
    bool valid = header.Count == 4
      && header.GetField(0).CheckType(TagOctetString, false)
      && header.GetField(1).CheckType(TagInteger, false)
      && header.GetField(2).CheckType(TagUtf8String, false)
      && header.GetField(3).CheckType(TagUtf8String, false);
    if (!valid)
    {
      sbx200jo.b(ErrorUnsupportedFormat, "Unsupported document format");
    }

    if (!SBUtils.__Global.CompareContent(((SBASN1Tree.TElASN1SimpleTag)header.GetField(0)).Content, GetHeader()))
    {
      sbx200jo.b(ErrorUnsupportedFormat, "Unsupported document format");
    }

    int encrypted = SBASN1Tree.__Global.ASN1ReadInteger((SBASN1Tree.TElASN1SimpleTag)header.GetField(1));
    title = SBStrUtils.__Global.UTF8ToStr(((SBASN1Tree.TElASN1SimpleTag)header.GetField(2)).Content);
    description = SBStrUtils.__Global.UTF8ToStr(((SBASN1Tree.TElASN1SimpleTag)header.GetField(3)).Content);
    if (encrypted == 0)
    {
      LoadEntries((SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(1));
    }
    else
    {
      LoadProtectedEntries((SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(1));
    }
  }

  /// <summary>
  /// Reset runs first, so the old title, description, entries and entry key are gone before
  /// parsing, while the vault key, password and salts are kept for decrypting an encrypted body.
  /// The loaded root must hold exactly one SEQUENCE, which is the document.
  /// </summary>
  protected void ReadFromStream(Stream stream)
  {
    Reset();
    SBASN1Tree.TElASN1ConstrainedTag tag = new SBASN1Tree.TElASN1ConstrainedTag();
    try
    {
      if (!tag.LoadFromStream(stream, true, 0L))
      {
        sbx200jo.b(ErrorUnsupportedFormat, "Unsupported document format");
      }

      if (tag.Count == 1 && tag.GetField(0).CheckType(TagSequence, true))
      {
        LoadDocument((SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(0));
      }
      else
      {
        sbx200jo.b(ErrorUnsupportedFormat, "Unsupported document format");
      }
    }
    finally
    {
      object obj = tag;
      sbx200jo.a(ref obj);
      tag = (SBASN1Tree.TElASN1ConstrainedTag)obj;
    }
  }

  /// <summary>
  /// Same steps as ReadFromStream, but parses an in-memory buffer.
  /// </summary>
  protected void ReadFromBytes(byte[] data)
  {
    Reset();
    SBASN1Tree.TElASN1ConstrainedTag tag = new SBASN1Tree.TElASN1ConstrainedTag();
    try
    {
      if (!tag.LoadFromBuffer(data, true))
      {
        sbx200jo.b(ErrorUnsupportedFormat, "Unsupported document format");
      }

      if (tag.Count == 1 && tag.GetField(0).CheckType(TagSequence, true))
      {
        LoadDocument((SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(0));
      }
      else
      {
        sbx200jo.b(ErrorUnsupportedFormat, "Unsupported document format");
      }
    }
    finally
    {
      object obj = tag;
      sbx200jo.a(ref obj);
      tag = (SBASN1Tree.TElASN1ConstrainedTag)obj;
    }
  }

  /// <summary>
  /// With an empty or null encryptionKey, the entry SEQUENCEs go straight into tag. Otherwise they
  /// are built in a separate SEQUENCE, serialized and encrypted, and tag receives an empty
  /// protections SEQUENCE followed by an OCTET STRING of ciphertext, the two-field shape
  /// LoadProtectedEntries reads back.
  /// </summary>
  protected void SaveEntries(SBASN1Tree.TElASN1ConstrainedTag tag, byte[] encryptionKey)
  {
    tag.TagId = TagSequence;
    int keyLength = encryptionKey != null ? encryptionKey.Length : 0;
    SBASN1Tree.TElASN1ConstrainedTag entriesTag;
    if (keyLength == 0)
    {
      entriesTag = tag;
    }
    else
    {
      entriesTag = new SBASN1Tree.TElASN1ConstrainedTag();
      entriesTag.TagId = TagSequence;
    }

    object obj;
    try
    {
      for (int i = 0; i < entries.Count; i++)
      {
        // AddField(true) adds a constructed child and returns its index; entry.a is then given
        // that child.
        SBASN1Tree.TElASN1ConstrainedTag entryTag = (SBASN1Tree.TElASN1ConstrainedTag)entriesTag.GetField(entriesTag.AddField(true));
        (entries[i] as sbx200v4).a(entryTag);
      }

      if (keyLength > 0)
      {
        SBASN1Tree.TElASN1ConstrainedTag protectionsTag = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
        protectionsTag.TagId = TagSequence;
        Stream plain = new MemoryStream();
        Stream encrypted = new MemoryStream();
        try
        {
          entriesTag.SaveToStream(plain);
          // Rewinds after writing so the encryptor reads the serialized entries from the start
          // rather than from the end.
          SBStreams.__Global.SetStreamPosition(plain, 0L);
          SBMessages.TElMessageEncryptor encryptor = new SBMessages.TElMessageEncryptor((SBBaseClasses.Component)null);
          try
          {
            a(0, BeforeEncryptName, encryptor);
            int result = encryptor.Encrypt(plain, encrypted, encryptionKey, 0L);
            if (result != 0)
            {
              sbx200jo.b(result, "Failed to encrypt the file");
            }
          }
          finally
          {
            obj = encryptor;
            sbx200jo.a(ref obj);
            encryptor = (SBMessages.TElMessageEncryptor)obj;
          }

          // The OCTET STRING is added after the protections SEQUENCE, keeping the field order that
          // LoadProtectedEntries checks.
          SBASN1Tree.TElASN1SimpleTag contentTag = (SBASN1Tree.TElASN1SimpleTag)tag.GetField(tag.AddField(false));
          contentTag.TagId = TagOctetString;
          contentTag.Content = SBStreams.__Global.StreamReadAll(encrypted);
        }
        finally
        {
          obj = plain;
          sbx200jo.a(ref obj);
          plain = (Stream)obj;
          obj = encrypted;
          sbx200jo.a(ref obj);
          encrypted = (Stream)obj;
        }
      }
    }
    finally
    {
      // entriesTag is released here only when this method created it; with no key it is the
      // caller's tag.
      if (keyLength > 0)
      {
        obj = entriesTag;
        sbx200jo.a(ref obj);
        entriesTag = (SBASN1Tree.TElASN1ConstrainedTag)obj;
      }
    }
  }

  /// <summary>
  /// Clears tag and rebuilds the whole document: a header SEQUENCE with the GetHeader signature, an
  /// INTEGER flag and the UTF-8 title and description, followed by the body that SaveEntries fills.
  /// The flag is 0 for an empty or null key and 1 otherwise, matching the test LoadDocument uses to
  /// choose plain or protected loading.
  /// </summary>
  protected void SaveDocument(SBASN1Tree.TElASN1ConstrainedTag tag, byte[] encryptionKey)
  {
    tag.Clear();
    tag.TagId = TagSequence;
    SBASN1Tree.TElASN1ConstrainedTag header = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
    header.TagId = TagSequence;
    SBASN1Tree.TElASN1SimpleTag field = (SBASN1Tree.TElASN1SimpleTag)header.GetField(header.AddField(false));
    field.TagId = TagOctetString;
    field.Content = GetHeader();
    field = (SBASN1Tree.TElASN1SimpleTag)header.GetField(header.AddField(false));
    field.TagId = TagInteger;
    int keyLength = encryptionKey != null ? encryptionKey.Length : 0;
    if (keyLength == 0)
    {
      field.Content = SBUtils.__Global.GetByteArrayFromByte((byte)0);
    }
    else
    {
      field.Content = SBUtils.__Global.GetByteArrayFromByte((byte)1);
    }

    field = (SBASN1Tree.TElASN1SimpleTag)header.GetField(header.AddField(false));
    field.TagId = TagUtf8String;
    field.Content = SBStrUtils.__Global.StrToUTF8(title);
    field = (SBASN1Tree.TElASN1SimpleTag)header.GetField(header.AddField(false));
    field.TagId = TagUtf8String;
    field.Content = SBStrUtils.__Global.StrToUTF8(description);
    SBASN1Tree.TElASN1ConstrainedTag body = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
    SaveEntries(body, encryptionKey);
  }

  /// <summary>
  /// Requests the vault key first. If the request is not cancelled, the current key is used, which
  /// still yields an unencrypted file when that key is empty. If it is cancelled, an empty key is
  /// passed and the document is saved in plain form.
  /// </summary>
  protected void WriteToStream(Stream stream)
  {
    SBASN1Tree.TElASN1ConstrainedTag tag = new SBASN1Tree.TElASN1ConstrainedTag();
    try
    {
      if (RequestKey(""))
      {
        SaveDocument(tag, key);
      }
      else
      {
        SaveDocument(tag, SBUtils.__Global.EmptyArray());
      }

      tag.SaveToStream(stream);
    }
    finally
    {
      object obj = tag;
      sbx200jo.a(ref obj);
      tag = (SBASN1Tree.TElASN1ConstrainedTag)obj;
    }
  }

  /// <summary>
  /// Chooses the key the same way as WriteToStream, then serializes into a byte array.
  /// </summary>
  protected byte[] WriteToBytes()
  {
    SBASN1Tree.TElASN1ConstrainedTag tag = new SBASN1Tree.TElASN1ConstrainedTag();
    int size;
    byte[] buffer = null;
    try
    {
      if (RequestKey(""))
      {
        SaveDocument(tag, key);
      }
      else
      {
        SaveDocument(tag, SBUtils.__Global.EmptyArray());
      }

      // The first SaveToBuffer call, made with a null buffer and size 0, is what sets size; the
      // result of sbx200jo.a(buffer, size) replaces the buffer before the second call writes into
      // it.
      size = 0;
      tag.SaveToBuffer(ref buffer, ref size);
      buffer = sbx200jo.a(buffer, size);
      tag.SaveToBuffer(ref buffer, ref size);
      buffer = sbx200jo.a(buffer, size);
    }
    finally
    {
      object obj = tag;
      sbx200jo.a(ref obj);
      tag = (SBASN1Tree.TElASN1ConstrainedTag)obj;
    }

    return buffer;
  }

  /// <summary>
  /// Passes each entry to sbx200jo.a before emptying the list; the list object itself is kept for
  /// reuse.
  /// </summary>
  protected void ClearEntries()
  {
    for (int i = 0; i < entries.Count; i++)
    {
      sbx200v4 entry = entries[i] as sbx200v4;
      object obj = entry;
      sbx200jo.a(ref obj);
      entry = (sbx200v4)obj;
    }

    entries.Clear();
  }

  /// <summary>
  /// Clears document content and the entry key and password. key, password, salts and the other
  /// settings are left as they are, which lets a preset vault key serve the next open.
  /// </summary>
  protected void Reset()
  {
    title = "";
    description = "";
    ClearEntries();
    entryKey = SBUtils.__Global.EmptyArray();
    entryPassword = "";
  }

  /// <summary>
  /// Scans the list by title using StringEquals with its flag set and returns the first match or
  /// null, so with duplicate titles only the earliest can be reached.
  /// </summary>
  protected sbx200v4 FindEntry(string entryName)
  {
    sbx200v4 result = null;
    for (int i = 0; i < entries.Count; i++)
    {
      sbx200v4 entry = entries[i] as sbx200v4;
      if (SBStrUtils.__Global.StringEquals(entry.Title, entryName, true))
      {
        result = entry;
        break;
      }
    }

    return result;
  }

  /// <summary>
  /// Decrypts one value with decryptionKey. The output buffer starts at the input length, and
  /// CloneArray copies only the size bytes the decryptor reports; for example, 64 input bytes
  /// decrypting to 20 return a 20-byte array. A non-zero result code is reported unchanged.
  /// </summary>
  protected byte[] DecryptData(byte[] data, byte[] decryptionKey)
  {
    SBMessages.TElMessageDecryptor decryptor = new SBMessages.TElMessageDecryptor((SBBaseClasses.Component)null);
    byte[] buffer = null;
    try
    {
      a(0, BeforeDecryptName, decryptor);
      int size = data != null ? data.Length : 0;
      SBUtils.__Global.SetLength(ref buffer, size);
      int result = decryptor.Decrypt(data, ref buffer, ref size, decryptionKey);
      if (result != 0)
      {
        sbx200jo.b(result, "Failed to decrypt data");
      }

      return SBUtils.__Global.CloneArray(buffer, 0, size);
    }
    finally
    {
      object obj = decryptor;
      sbx200jo.a(ref obj);
      decryptor = (SBMessages.TElMessageDecryptor)obj;
    }
  }

  /// <summary>
  /// Encrypts value with entryKey and stores it in EncProp. entryKey fits when it is non-empty and
  /// the entry has either no stored key or the same bytes. Otherwise the entry key is requested; on
  /// cancel the method returns false and leaves the entry unchanged. After a request, an empty
  /// entryKey, or one that differs from a stored entry key, is reported as ErrorInvalidKey. Returns
  /// true once the value is stored.
  /// </summary>
  protected bool SetEncryptedValue(sbx200v4 entry, string fieldName, byte[] value, int index)
  {
    bool result = false;
    int entryKeyLength = entryKey != null ? entryKey.Length : 0;
    bool keyMatches;
    if (entryKeyLength > 0)
    {
      byte[] currentKey = entry.Key;
      int currentKeyLength = currentKey != null ? currentKey.Length : 0;
      keyMatches = currentKeyLength != 0 ? SBUtils.__Global.CompareMem(entryKey, entry.Key) : true;
    }
    else
    {
      keyMatches = false;
    }

    if (!keyMatches)
    {
      if (RequestKey(entry.Title))
      {
        int newEntryKeyLength = entryKey != null ? entryKey.Length : 0;
        if (newEntryKeyLength == 0)
        {
          sbx200jo.b(ErrorInvalidKey, "Encryption key not set");
        }
        else
        {
          byte[] currentKey = entry.Key;
          int currentKeyLength = currentKey != null ? currentKey.Length : 0;
          if (currentKeyLength > 0 && !SBUtils.__Global.CompareMem(entryKey, entry.Key))
          {
            sbx200jo.b(ErrorInvalidKey, "Invalid encryption key");
          }
        }
      }
      else
      {
        return result;
      }
    }

    // An index of -1 appends a new encrypted field under fieldName; any other index is an existing
    // EncProp slot the caller found.
    byte[] encrypted = EncryptData(value, entryKey);
    if (index == -1)
    {
      entry.EncProp.Add(SBStrUtils.__Global.StrToUTF8(fieldName), encrypted, 0);
    }
    else
    {
      entry.EncProp[index] = encrypted;
    }

    result = true;
    return result;
  }

  /// <summary>
  /// Encrypts data in two passes. The first Encrypt call, with a null buffer and size 0, sets size;
  /// the buffer is allocated to that size, and the second call does the work. Only the second
  /// call's result code is checked, and a copy trimmed to the final size is returned.
  /// </summary>
  protected byte[] EncryptData(byte[] data, byte[] encryptionKey)
  {
    SBMessages.TElMessageEncryptor encryptor = new SBMessages.TElMessageEncryptor((SBBaseClasses.Component)null);
    byte[] buffer = null;
    byte[] result = null;
    try
    {
      a(0, BeforeEncryptName, encryptor);
      int size = 0;
      encryptor.Encrypt(data, ref buffer, ref size, encryptionKey);
      SBUtils.__Global.SetLength(ref buffer, size);
      int error = encryptor.Encrypt(data, ref buffer, ref size, encryptionKey);
      if (error == 0)
      {
        result = SBUtils.__Global.CloneArray(buffer, 0, size);
      }
      else
      {
        sbx200jo.b(error, "Failed to encrypt data");
      }
    }
    finally
    {
      object obj = encryptor;
      sbx200jo.a(ref obj);
      encryptor = (SBMessages.TElMessageEncryptor)obj;
    }

    return result;
  }

  public string m()
  {
    return title;
  }

  public void c(string value)
  {
    title = value;
  }

  public string n()
  {
    return description;
  }

  public void d(string value)
  {
    description = value;
  }

  /// <summary>
  /// Returns the stored array itself, not a copy.
  /// </summary>
  public byte[] o()
  {
    return key;
  }

  /// <summary>
  /// Stores a copy of value and clears password, so a later Salt change does not overwrite this
  /// directly set key.
  /// </summary>
  public void e(byte[] value)
  {
    key = SBUtils.__Global.CloneArray(value);
    password = "";
  }

  public string p()
  {
    return password;
  }

  /// <summary>
  /// An empty password empties key; otherwise key becomes a copy of sbx200v5.a(password, salt)
  /// using the current salt.
  /// </summary>
  public void e(string value)
  {
    password = value;
    if (SBStrUtils.__Global.StringIsEmpty(password))
    {
      key = SBUtils.__Global.EmptyArray();
    }
    else
    {
      key = SBUtils.__Global.CloneArray(sbx200v5.a(password, salt));
    }
  }

  public bool r()
  {
    return platformProtection;
  }

  /// <summary>
  /// Only false is accepted: setting true puts the flag back to false and reports
  /// ErrorNotSupported.
  /// </summary>
  public void a(bool value)
  {
    platformProtection = value;
    if (platformProtection)
    {
      platformProtection = false;
      sbx200jo.b(ErrorNotSupported, "Not supported on this platform");
    }
  }

  public byte[] s()
  {
    return entryKey;
  }

  /// <summary>
  /// Stores a copy and clears entryPassword, so a later EntrySalt change leaves this key alone.
  /// </summary>
  public void f(byte[] value)
  {
    entryKey = SBUtils.__Global.CloneArray(value);
    entryPassword = "";
  }

  public string t()
  {
    return entryPassword;
  }

  /// <summary>
  /// Derives entryKey from the password and entrySalt, not newEntrySalt; an empty password empties
  /// entryKey.
  /// </summary>
  public void f(string value)
  {
    entryPassword = value;
    if (SBStrUtils.__Global.StringIsEmpty(entryPassword))
    {
      entryKey = SBUtils.__Global.EmptyArray();
    }
    else
    {
      entryKey = SBUtils.__Global.CloneArray(sbx200v5.a(entryPassword, entrySalt));
    }
  }

  public string u()
  {
    return salt;
  }

  /// <summary>
  /// Re-derives key only when a password is set, so Password and Salt can be assigned in either
  /// order and give the same key.
  /// </summary>
  public void g(string value)
  {
    salt = value;
    if (!SBStrUtils.__Global.StringIsEmpty(password))
    {
      key = SBUtils.__Global.CloneArray(sbx200v5.a(password, salt));
    }
  }

  public string v()
  {
    return entrySalt;
  }

  /// <summary>
  /// Re-derives entryKey from entryPassword when one is set, mirroring the Salt setter.
  /// </summary>
  public void h(string value)
  {
    entrySalt = value;
    if (!SBStrUtils.__Global.StringIsEmpty(entryPassword))
    {
      entryKey = SBUtils.__Global.CloneArray(sbx200v5.a(entryPassword, entrySalt));
    }
  }

  public string w()
  {
    return newEntrySalt;
  }

  /// <summary>
  /// Only stored here; ChangeEntryPassword reads it.
  /// </summary>
  public void i(string value)
  {
    newEntrySalt = value;
  }

  public bool x()
  {
    return useLocalMachineAccount;
  }

  public void b(bool value)
  {
    useLocalMachineAccount = value;
  }

  public string y()
  {
    return tempPath;
  }

  public void j(string value)
  {
    tempPath = value;
  }

  /// <summary>
  /// Looks up one of five settings by name, compared with StringEquals and its flag set, and
  /// returns the text form the nw descriptor produces for it; any other name goes to the base
  /// class.
  /// </summary>
  protected override string cb(string A_0)
  {
    string result;
    if (SBStrUtils.__Global.StringEquals(A_0, "UseLocalMachineAccount", true))
    {
      result = ((sbx200kg.li)nw.a).a(UseLocalMachineAccount);
    }
    else if (SBStrUtils.__Global.StringEquals(A_0, "Salt", true))
    {
      result = ((sbx200kg.li)nw.a).a(Salt);
    }
    else if (SBStrUtils.__Global.StringEquals(A_0, "EntrySalt", true))
    {
      result = ((sbx200kg.li)nw.a).a(EntrySalt);
    }
    else if (SBStrUtils.__Global.StringEquals(A_0, "NewEntrySalt", true))
    {
      result = ((sbx200kg.li)nw.a).a(NewEntrySalt);
    }
    else if (SBStrUtils.__Global.StringEquals(A_0, "TempPath", true))
    {
      result = ((sbx200kg.li)nw.a).a(TempPath);
    }
    else
    {
      result = base.cb(A_0);
    }

    return result;
  }

  /// <summary>
  /// Counterpart of cb: converts A_1 through the nw descriptor and assigns through the protected
  /// properties, so setting Salt or EntrySalt this way also re-derives the matching key; unknown
  /// names go to the base class.
  /// </summary>
  protected override void cc(string A_0, string A_1)
  {
    if (SBStrUtils.__Global.StringEquals(A_0, "UseLocalMachineAccount", true))
    {
      UseLocalMachineAccount = ((sbx200kg.li)nw.a).a(A_1, UseLocalMachineAccount);
    }
    else if (SBStrUtils.__Global.StringEquals(A_0, "Salt", true))
    {
      Salt = nw.a.b(A_1);
    }
    else if (SBStrUtils.__Global.StringEquals(A_0, "EntrySalt", true))
    {
      EntrySalt = nw.a.b(A_1);
    }
    else if (SBStrUtils.__Global.StringEquals(A_0, "NewEntrySalt", true))
    {
      NewEntrySalt = nw.a.b(A_1);
    }
    else if (SBStrUtils.__Global.StringEquals(A_0, "TempPath", true))
    {
      TempPath = nw.a.b(A_1);
    }
    else
    {
      base.cc(A_0, A_1);
    }
  }

  /// <summary>
  /// These protected properties back the named settings in cb and cc and route through the same
  /// setters as the public API.
  /// </summary>
  [sbx200ji]
  protected string Salt
  {
    get
    {
      return u();
    }

    set
    {
      g(value);
    }
  }

  [sbx200ji]
  protected string EntrySalt
  {
    get
    {
      return v();
    }

    set
    {
      h(value);
    }
  }

  [sbx200ji]
  protected string NewEntrySalt
  {
    get
    {
      return w();
    }

    set
    {
      i(value);
    }
  }

  [sbx200ji]
  protected bool UseLocalMachineAccount
  {
    get
    {
      return x();
    }

    set
    {
      b(value);
    }
  }

  [sbx200ji]
  protected string TempPath
  {
    get
    {
      return y();
    }

    set
    {
      j(value);
    }
  }

  /// <summary>
  /// The owner is stored only when A_0 is an sbx200d4, which RequestKey needs to raise key events.
  /// Keys start as empty arrays and the strings start as empty strings.
  /// </summary>
  public sbx200d5(object A_0, object A_1) : base(A_0, A_1)
  {
    if (A_0 is sbx200d4)
    {
      owner = (sbx200d4)A_0;
    }

    title = "";
    description = "";
    entries = new SBLists.ArrayList();
    key = SBUtils.__Global.EmptyArray();
    password = "";
    platformProtection = false;
    entryKey = SBUtils.__Global.EmptyArray();
    entryPassword = "";
    salt = "";
    entrySalt = "";
    useLocalMachineAccount = false;
    tempPath = "";
    sbx200k8.a().j();
  }

  /// <summary>
  /// Releases every entry, then passes the list itself to sbx200jo.a, before handing over to the
  /// base class.
  /// </summary>
  public override void cj()
  {
    ClearEntries();
    object obj = entries;
    sbx200jo.a(ref obj);
    entries = (SBLists.ArrayList)obj;
    base.cj();
  }

  /// <summary>
  /// Passes the shared descriptor instance to the static b.
  /// </summary>
  public static void e()
  {
    sbx200d5.b(sbx200d5.nw.a);
  }

  /// <summary>
  /// Passes the shared descriptor instance to the static a.
  /// </summary>
  public static void c()
  {
    sbx200d5.a(sbx200d5.nw.a);
  }

  /// <summary>
  /// Reports ErrorInputFileNotFound when the file does not exist; the existence check is skipped
  /// when sbx200jo.y(fileName) is true. The opened stream is passed to sbx200jo.a in finally,
  /// whether ReadFromStream succeeds or fails.
  /// </summary>
  [sbx200jg("OpenFile")]
  public void o(string fileName)
  {
    if (!sbx200jo.y(fileName) && !File.Exists(fileName))
    {
      sbx200jo.b(ErrorInputFileNotFound, "The input file does not exist");
    }

    Stream stream = sbx200ki.e(fileName);
    try
    {
      ReadFromStream(stream);
    }
    finally
    {
      object obj = stream;
      sbx200jo.a(ref obj);
      stream = (Stream)obj;
    }
  }

  /// <summary>
  /// Reads from the caller's stream at its current position; the stream is not released here.
  /// </summary>
  [sbx200jg("OpenStream")]
  public void c(Stream stream)
  {
    ReadFromStream(stream);
  }

  [sbx200jg("OpenBytes")]
  public void g(byte[] data)
  {
    ReadFromBytes(data);
  }

  /// <summary>
  /// Opens the target through sbx200ki.c and writes the whole document; the stream goes to
  /// sbx200jo.a whether or not writing succeeds.
  /// </summary>
  [sbx200jg("SaveFile")]
  public void p(string fileName)
  {
    Stream stream = sbx200ki.c(fileName);
    try
    {
      WriteToStream(stream);
    }
    finally
    {
      object obj = stream;
      sbx200jo.a(ref obj);
      stream = (Stream)obj;
    }
  }

  [sbx200jg("SaveStream")]
  public void d(Stream stream)
  {
    WriteToStream(stream);
  }

  [sbx200jg("SaveBytes")]
  public byte[] ae()
  {
    return WriteToBytes();
  }

  /// <summary>
  /// Does what Reset does and also clears the vault key and password, which opening keeps; salts
  /// and other settings stay.
  /// </summary>
  [sbx200jg("Close")]
  public void af()
  {
    Reset();
    key = SBUtils.__Global.EmptyArray();
    password = "";
  }

  /// <summary>
  /// Joins entry titles with semicolons in list order; for example, entries titled Mail and Bank
  /// give "Mail;Bank", and an empty list gives an empty string.
  /// </summary>
  [sbx200jg("ListEntries")]
  public string ag()
  {
    string result = "";
    if (entries.Count > 0)
    {
      for (int i = 0; i < entries.Count; i++)
      {
        sbx200v4 entry = entries[i] as sbx200v4;
        result += entry.Title;
        if (i < entries.Count - 1)
        {
          result += ";";
        }
      }
    }

    return result;
  }

  /// <summary>
  /// Adds an empty entry with the given title, or reports ErrorEntryExists when FindEntry already
  /// finds that title.
  /// </summary>
  [sbx200jg("AddEntry")]
  public void q(string entryName)
  {
    sbx200v4 entry = FindEntry(entryName);
    if (entry == null)
    {
      entry = new sbx200v4();
      entry.Title = entryName;
      entries.Add(entry);
    }
    else
    {
      sbx200jo.b(ErrorEntryExists, "The entry with this name already exists");
    }
  }

  /// <summary>
  /// Removes the first entry with that title and passes it to sbx200jo.a; an unknown title is
  /// reported as ErrorEntryNotFound.
  /// </summary>
  [sbx200jg("RemoveEntry")]
  public void r(string entryName)
  {
    sbx200v4 entry = FindEntry(entryName);
    if (entry != null)
    {
      entries.Remove(entry);
      object obj = entry;
      sbx200jo.a(ref obj);
      entry = (sbx200v4)obj;
    }
    else
    {
      sbx200jo.b(ErrorEntryNotFound, "The entry with the specified name was not found");
    }
  }

  /// <summary>
  /// Drops every entry but keeps the title, description and keys.
  /// </summary>
  [sbx200jg("RemoveAllEntries")]
  public void ah()
  {
    ClearEntries();
  }

  /// <summary>
  /// Lists plain field names first, then the encrypted ones when includeEncrypted is set, all
  /// joined by semicolons. The separator between the groups is added only when both have names:
  /// plain user and url with encrypted pass give "user;url;pass", while no plain fields give just
  /// "pass".
  /// </summary>
  [sbx200jg("ListFields")]
  public string a(string entryName, bool includeEncrypted)
  {
    string result = "";
    sbx200v4 entry = FindEntry(entryName);
    if (entry != null)
    {
      for (int i = 0; i < entry.Prop.Count; i++)
      {
        result += SBStrUtils.__Global.UTF8ToStr(entry.Prop.get_OIDs(i));
        if (i < entry.Prop.Count - 1)
        {
          result += ";";
        }
      }

      if (includeEncrypted)
      {
        if (entry.Prop.Count > 0 && entry.EncProp.Count > 0)
        {
          result += ";";
        }

        for (int i = 0; i < entry.EncProp.Count; i++)
        {
          result += SBStrUtils.__Global.UTF8ToStr(entry.EncProp.get_OIDs(i));
          if (i < entry.EncProp.Count - 1)
          {
            result += ";";
          }
        }
      }
    }
    else
    {
      sbx200jo.b(ErrorEntryNotFound, "The entry with the specified name was not found");
    }

    return result;
  }

  /// <summary>
  /// Plain fields are searched first, so a name present in both lists returns the plain value. For
  /// an encrypted field, a key is requested up front when entryKey is empty or differs from the
  /// entry's stored key; otherwise decryption is tried with entryKey, and a key is requested only
  /// if that throws. After a successful request the entry keeps entryKey as its key. A cancelled
  /// request is reported as ErrorInvalidKey.
  /// </summary>
  [sbx200jg("GetEntryValue")]
  public byte[] a(string entryName, string fieldName)
  {
    sbx200v4 entry = FindEntry(entryName);
    byte[] result = null;
    if (entry != null)
    {
      bool found = false;
      for (int i = 0; i < entry.Prop.Count; i++)
      {
        if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.UTF8ToStr(entry.Prop.get_OIDs(i)), fieldName, true))
        {
          result = entry.Prop[i];
          found = true;
          break;
        }
      }

      if (!found)
      {
        for (int i = 0; i < entry.EncProp.Count; i++)
        {
          if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.UTF8ToStr(entry.EncProp.get_OIDs(i)), fieldName, true))
          {
            int entryKeyLength = entryKey != null ? entryKey.Length : 0;
            bool needKey;
            if (entryKeyLength == 0)
            {
              needKey = true;
            }
            else
            {
              byte[] currentKey = entry.Key;
              int currentKeyLength = currentKey != null ? currentKey.Length : 0;
              needKey = currentKeyLength > 0 && !SBUtils.__Global.CompareMem(entryKey, entry.Key);
            }

            if (needKey)
            {
              if (RequestKey(entry.Title))
              {
                result = DecryptData(entry.EncProp[i], entryKey);
                entry.Key = entryKey;
              }
              else
              {
                sbx200jo.b(ErrorInvalidKey, "Failed to decrypt data");
              }
            }
            else
            {
              try
              {
                result = DecryptData(entry.EncProp[i], entryKey);
              }
              catch (System.Exception)
              {
                if (RequestKey(entry.Title))
                {
                  result = DecryptData(entry.EncProp[i], entryKey);
                  entry.Key = entryKey;
                }
                else
                {
                  sbx200jo.b(ErrorInvalidKey, "Failed to decrypt data");
                }
              }
            }

            found = true;
            break;
          }
        }
      }

      if (!found)
      {
        sbx200jo.b(ErrorFieldNotFound, "The field with the specified name was not found");
      }
    }
    else
    {
      sbx200jo.b(ErrorEntryNotFound, "The entry with the specified name was not found");
    }

    return result;
  }

  /// <summary>
  /// Decodes the stored bytes as UTF-8.
  /// </summary>
  [sbx200jg("GetEntryValueStr")]
  public string b(string entryName, string fieldName)
  {
    return SBStrUtils.__Global.UTF8ToStr(a(entryName, fieldName));
  }

  /// <summary>
  /// Updates an existing field in place or moves it between the plain and encrypted lists. Plain to
  /// encrypted: the encrypted copy is appended first, and the plain field is removed only if
  /// SetEncryptedValue succeeded, so a cancelled key request leaves the old plain value. Encrypted
  /// to plain: the value goes into Prop and the encrypted field is removed, with no key needed. A
  /// new name is added to whichever list encrypted selects.
  /// </summary>
  [sbx200jg("SetEntryValue")]
  public void a(string entryName, string fieldName, byte[] value, bool encrypted)
  {
    sbx200v4 entry = FindEntry(entryName);
    if (entry != null)
    {
      for (int i = 0; i < entry.Prop.Count; i++)
      {
        if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.UTF8ToStr(entry.Prop.get_OIDs(i)), fieldName, true))
        {
          if (encrypted)
          {
            if (SetEncryptedValue(entry, fieldName, value, -1))
            {
              entry.Prop.Remove(i);
            }
          }
          else
          {
            entry.Prop[i] = value;
          }

          return;
        }
      }

      for (int i = 0; i < entry.EncProp.Count; i++)
      {
        if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.UTF8ToStr(entry.EncProp.get_OIDs(i)), fieldName, true))
        {
          if (encrypted)
          {
            SetEncryptedValue(entry, fieldName, value, i);
          }
          else
          {
            entry.Prop.Add(SBStrUtils.__Global.StrToUTF8(fieldName), value, 0);
            entry.EncProp.Remove(i);
          }

          return;
        }
      }

      if (encrypted)
      {
        SetEncryptedValue(entry, fieldName, value, -1);
      }
      else
      {
        entry.Prop.Add(SBStrUtils.__Global.StrToUTF8(fieldName), value, 0);
      }
    }
    else
    {
      sbx200jo.b(ErrorEntryNotFound, "The entry with the specified name was not found");
    }
  }

  [sbx200jg("SetEntryValueStr")]
  public void a(string entryName, string fieldName, string value, bool encrypted)
  {
    a(entryName, fieldName, SBStrUtils.__Global.StrToUTF8(value), encrypted);
  }

  /// <summary>
  /// Removes the first matching field, searching the plain list first; removing an encrypted field
  /// needs no key.
  /// </summary>
  [sbx200jg("RemoveField")]
  public void c(string entryName, string fieldName)
  {
    sbx200v4 entry = FindEntry(entryName);
    if (entry != null)
    {
      bool found = false;
      for (int i = 0; i < entry.Prop.Count; i++)
      {
        if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.UTF8ToStr(entry.Prop.get_OIDs(i)), fieldName, true))
        {
          entry.Prop.Remove(i);
          found = true;
          break;
        }
      }

      if (!found)
      {
        for (int i = 0; i < entry.EncProp.Count; i++)
        {
          if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.UTF8ToStr(entry.EncProp.get_OIDs(i)), fieldName, true))
          {
            entry.EncProp.Remove(i);
            found = true;
            break;
          }
        }
      }

      if (!found)
      {
        sbx200jo.b(ErrorFieldNotFound, "The field with the specified name was not found");
      }
    }
    else
    {
      sbx200jo.b(ErrorEntryNotFound, "The entry with the specified name was not found");
    }
  }

  /// <summary>
  /// Re-encrypts every encrypted field of the entry from the current entryKey to newKey. The
  /// current key is first tested by decrypting the first encrypted field, requesting a key up front
  /// or after a failed attempt as GetEntryValue does; a cancelled request returns with nothing
  /// changed. All fields are decrypted and re-encrypted into a separate list before any slot is
  /// overwritten, so an error partway through leaves the entry as it was.
  /// </summary>
  [sbx200jg("ChangeEntryKey")]
  public void a(string entryName, byte[] newKey)
  {
    sbx200v4 entry = FindEntry(entryName);
    if (entry != null)
    {
      if (entry.EncProp.Count > 0)
      {
        byte[] currentKey = entry.Key;
        int entryKeyLength = entryKey != null ? entryKey.Length : 0;
        bool needKey;
        if (entryKeyLength == 0)
        {
          needKey = true;
        }
        else
        {
          int currentKeyLength = currentKey != null ? currentKey.Length : 0;
          needKey = currentKeyLength > 0 && !SBUtils.__Global.CompareMem(entryKey, currentKey);
        }

        if (needKey)
        {
          if (RequestKey(entry.Title))
          {
            DecryptData(entry.EncProp[0], entryKey);
          }
          else
          {
            return;
          }
        }
        else
        {
          try
          {
            DecryptData(entry.EncProp[0], entryKey);
          }
          catch (System.Exception)
          {
            if (RequestKey(entry.Title))
            {
              DecryptData(entry.EncProp[0], entryKey);
            }
            else
            {
              return;
            }
          }
        }

        SBLists.TElByteArrayList reencrypted = new SBLists.TElByteArrayList();
        try
        {
          for (int i = 0; i < entry.EncProp.Count; i++)
          {
            byte[] plain = DecryptData(entry.EncProp[i], entryKey);
            reencrypted.Add(EncryptData(plain, newKey));
          }

          for (int i = 0; i < entry.EncProp.Count; i++)
          {
            entry.EncProp[i] = reencrypted[i];
          }

          // The entry keeps newKey, so later reads compare entryKey against it.
          entry.Key = newKey;
        }
        finally
        {
          object obj = reencrypted;
          sbx200jo.a(ref obj);
          reencrypted = (SBLists.TElByteArrayList)obj;
        }
      }
      else
      {
        // With no encrypted fields there is nothing to re-encrypt; the entry key is set from
        // sbx200jo.h() instead of newKey.
        entry.Key = sbx200jo.h();
      }
    }
    else
    {
      sbx200jo.b(ErrorEntryNotFound, "The entry with the specified name was not found");
    }

    // After the entry is updated, entryKey becomes a copy of newKey so later field operations use
    // it.
    entryKey = SBUtils.__Global.CloneArray(newKey);
  }

  /// <summary>
  /// Derives the new key from newPassword and newEntrySalt and re-keys the entry with it.
  /// entryPassword is then assigned directly, bypassing the EntryPassword setter, so entryKey keeps
  /// the key based on newEntrySalt instead of being re-derived with entrySalt.
  /// </summary>
  [sbx200jg("ChangeEntryPassword")]
  public void d(string entryName, string newPassword)
  {
    a(entryName, sbx200v5.a(newPassword, newEntrySalt));
    entryPassword = newPassword;
  }

  /// <summary>
  /// The public properties are thin wrappers over the getters and setters above, so the copying,
  /// clearing and derivation rules there apply to them.
  /// </summary>
  public string Title
  {
    get
    {
      return m();
    }

    set
    {
      c(value);
    }
  }

  public string Description
  {
    get
    {
      return n();
    }

    set
    {
      d(value);
    }
  }

  public byte[] Key
  {
    get
    {
      return o();
    }

    set
    {
      e(value);
    }
  }

  public string Password
  {
    get
    {
      return p();
    }

    set
    {
      e(value);
    }
  }

  public bool PlatformProtection
  {
    get
    {
      return r();
    }

    set
    {
      a(value);
    }
  }

  public byte[] EntryKey
  {
    get
    {
      return s();
    }

    set
    {
      f(value);
    }
  }

  public string EntryPassword
  {
    get
    {
      return t();
    }

    set
    {
      f(value);
    }
  }

  /// <summary>
  /// Accessors combine handlers into keyNeededHandler; RequestKey does not read this field but
  /// raises the event through the owner.
  /// </summary>
  [sbx200jj("KeyNeeded")]
  public event sbx200v2 OnKeyNeeded
  {
    add
    {
      keyNeededHandler = System.Delegate.Combine(keyNeededHandler, value) as sbx200v2;
    }

    remove
    {
      keyNeededHandler = System.Delegate.Remove(keyNeededHandler, value) as sbx200v2;
    }
  }

  [sbx200jj("EntryKeyNeeded")]
  public event sbx200v3 OnEntryKeyNeeded
  {
    add
    {
      entryKeyNeededHandler = System.Delegate.Combine(entryKeyNeededHandler, value) as sbx200v3;
    }

    remove
    {
      entryKeyNeededHandler = System.Delegate.Remove(entryKeyNeededHandler, value) as sbx200v3;
    }
  }

  /// <summary>
  /// Returns the shared nw descriptor instance.
  /// </summary>
  public override sbx200t.lj cd()
  {
    return sbx200d5.nw.a;
  }

  public static void b(sbx200t.lj A_0)
  {
    sbx200t.b(A_0);
  }

  public static void a(sbx200t.lj A_0)
  {
    sbx200t.a(A_0);
  }
}
