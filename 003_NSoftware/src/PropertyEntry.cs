/// <summary>
/// PropertyEntry holds a title, a key byte array and two TElRelativeDistinguishedName sets, and
/// moves the title and both sets to and from an ASN.1 tag. SaveToTag clears the tag and sets it to
/// tag 48. It then adds three tag-48 children: one wrapping a single tag-12 field with the UTF-8
/// title, then the plain set, then the encrypted set. LoadFromTag expects exactly that shape and
/// otherwise calls sbx200jo.b with 51380226. The key is not written or read by either method. The
/// constructor creates both sets before Reset empties everything. cj passes both sets through
/// sbx200jo.a before base.cj. The Key setter goes through SBUtils CloneArray, while the getter
/// returns the stored field.
/// </summary>
public class PropertyEntry : sbx200s {
    protected string title;
    protected SBRDN.TElRelativeDistinguishedName properties;
    protected SBRDN.TElRelativeDistinguishedName encryptedProperties;
    protected byte[] key;
    protected byte[] GetKey() {
        byte[] result = key;
        return result;
    }
    protected void SetKey(byte[] value) {
        key = SBUtils.__Global.CloneArray(value);
    }
    public PropertyEntry() {
        properties = new SBRDN.TElRelativeDistinguishedName();
        encryptedProperties = new SBRDN.TElRelativeDistinguishedName();
        Reset();
    }
    public override void cj() {
        object obj = properties;
        sbx200jo.a(ref obj);
        properties = (SBRDN.TElRelativeDistinguishedName) obj;
        obj = encryptedProperties;
        sbx200jo.a(ref obj);
        encryptedProperties = (SBRDN.TElRelativeDistinguishedName) obj;
        base.cj();
    }
    public void Reset() {
        title = "";
        key = SBUtils.__Global.EmptyArray();
        properties.Clear();
        encryptedProperties.Clear();
    }
    public void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag tag) {
        tag.Clear();
        tag.TagId = 48;
        SBASN1Tree.TElASN1ConstrainedTag field = (SBASN1Tree.TElASN1ConstrainedTag) tag.GetField(tag.AddField(true));
        field.TagId = 48;
        SBASN1Tree.TElASN1SimpleTag titleTag = (SBASN1Tree.TElASN1SimpleTag) field.GetField(field.AddField(false));
        titleTag.TagId = 12;
        titleTag.Content = SBStrUtils.__Global.StrToUTF8(title);
        field = (SBASN1Tree.TElASN1ConstrainedTag) tag.GetField(tag.AddField(true));
        field.TagId = 48;
        properties.SaveToTag(field);
        field = (SBASN1Tree.TElASN1ConstrainedTag) tag.GetField(tag.AddField(true));
        field.TagId = 48;
        encryptedProperties.SaveToTag(field);
    }
    public void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag tag) {
        if (tag.Count != 3 || !tag.GetField(0).CheckType(48, true) || !tag.GetField(1).CheckType(48, true) || !tag.GetField(2).CheckType(48, true)) {
            sbx200jo.b(51380226, "Unsupported document format");
        }
        SBASN1Tree.TElASN1ConstrainedTag field = (SBASN1Tree.TElASN1ConstrainedTag) tag.GetField(0);
        if (field.Count != 1 || !field.GetField(0).CheckType(12, false)) {
            sbx200jo.b(51380226, "Unsupported document format");
        }
        title = SBStrUtils.__Global.UTF8ToStr(((SBASN1Tree.TElASN1SimpleTag) field.GetField(0)).Content);
        field = (SBASN1Tree.TElASN1ConstrainedTag) tag.GetField(1);
        properties.LoadFromTag(field, false);
        field = (SBASN1Tree.TElASN1ConstrainedTag) tag.GetField(2);
        encryptedProperties.LoadFromTag(field, false);
    }
    public string Title {
        get {
            return title;
        }
        set {
            title = value;
        }
    }
    public SBRDN.TElRelativeDistinguishedName Prop {
        get {
            return properties;
        }
    }
    public SBRDN.TElRelativeDistinguishedName EncProp {
        get {
            return encryptedProperties;
        }
    }
    public byte[] Key {
        get {
            return GetKey();
        }
        set {
            SetKey(value);
        }
    }
}
