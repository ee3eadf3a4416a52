/*
 * Random-data component over SBRandom. It seeds the generator from bytes, a string, an int or the
 * time, and produces byte arrays, ints, strings and passwords. Strings from c use the alphabet in
 * cts when it is set; the constructor makes cts empty, and Alphabet reads and writes it. Password
 * generation instead builds its character set from the flags on each call. The nested oo singleton
 * creates instances and reports the type.
 */
using System;

[sbx200jc("Rnd", 5384, "")]
public class sbx200e5 : sbx200kg {
    /// <summary>
    /// Stays null unless the owner passed to the constructor is an sbx200e4.
    /// </summary>
    protected sbx200e4 ctr;
    /// <summary>
    /// Empty makes c call the one-argument SBRndString; otherwise its characters are the allowed
    /// set.
    /// </summary>
    protected string cts;
    public string f() {
        return cts;
    }
    public void a(string alphabet) {
        cts = alphabet;
    }
    protected override string cb(string name) {
        return base.cb(name);
    }
    protected override void cc(string name, string value) {
        base.cc(name, value);
    }
    public sbx200e5(object owner, object state) : base(owner, state) {
        if (owner is sbx200e4) {
            ctr = (sbx200e4)owner;
        }
        cts = "";
        sbx200k8.a().j();
    }
    public override void cj() {
        base.cj();
    }
    public static void e() {
        b(sbx200e5.oo.a);
    }
    public static void c() {
        a(sbx200e5.oo.a);
    }
    [sbx200jg("SeedBytes")]
    public void a(byte[] seed) {
        SBRandom.__Global.SBRndSeed(seed);
    }
    [sbx200jg("SeedString")]
    public void b(string seed) {
        SBRandom.__Global.SBRndSeed(seed);
    }
    [sbx200jg("SeedInt")]
    public void a(int seed) {
        // The int goes into a 4-byte buffer via SwapUInt32 at index 0, and that buffer seeds the
        // generator; negatives wrap on the uint cast, so -1 becomes 0xFFFFFFFF.
        int index;
        byte[] buffer = null;
        index = 0;
        buffer = sbx200jo.a(buffer, 4);
        SBUtils.__Global.SwapUInt32((uint)seed, ref buffer, ref index);
        SBRandom.__Global.SBRndSeed(buffer);
    }
    [sbx200jg("SeedTime")]
    public void g() {
        SBRandom.__Global.SBRndSeedTime();
    }
    [sbx200jg("NextBytes")]
    public byte[] b(int count) {
        byte[] buffer = null;
        buffer = sbx200jo.a(buffer, count);
        int length;
        // If sbx200jo.a gives null, length 0 is passed and null is returned.
        if (buffer != null) {
            length = buffer.Length;
        } else {
            length = 0;
        }
        SBRandom.__Global.SBRndGenerate(buffer, 0, length);
        return buffer;
    }
    [sbx200jg("NextString")]
    public string c(int length) {
        string result;
        if (SBStrUtils.__Global.StringIsEmpty(cts)) {
            result = SBRandom.__Global.SBRndString(length);
        } else {
            result = SBRandom.__Global.SBRndString(length, cts);
        }
        return result;
    }
    [sbx200jg("NextPass")]
    public string a(bool lowerCase, bool upperCase, bool digits, bool specials, int length) {
        // Classes are appended in a fixed order; for example, digits alone give 10 characters and
        // all four give 26+26+10+15 = 77.
        string chars = "";
        if (lowerCase) {
            chars += "abcdefghijklmnopqrstuvwxyz";
        }
        if (upperCase) {
            chars += "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        }
        if (digits) {
            chars += "0123456789";
        }
        if (specials) {
            chars += "#!_&$%()?*^[]{}";
        }
        if (SBStrUtils.__Global.StringIsEmpty(chars)) {
            // Reports code 1048577 with the message when every flag is false.
            sbx200jo.b(1048577, "Need set at least one mask option");
        }
        string result = SBRandom.__Global.SBRndString(length, chars);
        return result;
    }
    [sbx200jg("NextInt")]
    public int h() {
        byte[] buffer = null;
        buffer = sbx200jo.a(buffer, 4);
        int length;
        if (buffer != null) {
            length = buffer.Length;
        } else {
            length = 0;
        }
        SBRandom.__Global.SBRndGenerate(buffer, 0, length);
        // The four random bytes are read back as a uint and cast to int, so negative results are
        // possible.
        int result = (int)SBUtils.__Global.SwapUInt32(buffer, 0);
        return result;
    }
    /// <summary>
    /// Reseeds from the time, the same call as g.
    /// </summary>
    [sbx200jg("Randomize")]
    public void j() {
        SBRandom.__Global.SBRndSeedTime();
    }
    public string Alphabet {
        get {
            return f();
        }
        set {
            a(value);
        }
    }
    public override sbx200t.lj cd() {
        return sbx200e5.oo.a;
    }
    public static void b(sbx200t.lj info) {
        sbx200t.b(info);
    }
    public static void a(sbx200t.lj info) {
        sbx200t.a(info);
    }
    public class oo : sbx200kg.li {
        public static readonly sbx200e5.oo a;
        protected oo() {
        }
        static oo() {
            a = new sbx200e5.oo();
        }
        public override System.Type ce() {
            return typeof(sbx200e5);
        }
        public override object cf(object owner, object state) {
            return new sbx200e5(owner, state);
        }
        public override void cg() {
            sbx200e5.b(this);
        }
        public override void ch() {
            sbx200e5.a(this);
        }
    }
}
