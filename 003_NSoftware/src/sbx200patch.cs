/*
 * Builds signature records from Office signature handlers, and generates and checks one-time
 * passwords. sbx200dx.a resets every field through c, tests the handler's runtime type, and copies
 * that handler's details into fields that the public properties read back, some of them formatted
 * through sbx200jo.d or a hash-name lookup. sbx200dy and sbx200dz are typed lists that create
 * items of one type and cast stored items back to it. sbx200d1 keeps a key secret, a password
 * length and an optional base time, and builds a fresh HOTP or TOTP client from them on each call.
 * sbx200d3 keeps its own user list, a delta and a base time, finds a user by id, and checks the
 * password with the HOTP or TOTP server class chosen by that user's algorithm value.
 */
using System;
using SBOffice;
using SBOfficeSecurity;
using SBOTPClient;
using SBOTPServer;

/// <summary>
/// Flat record of one signature's details. The properties only read these fields; within this class
/// the fields change through c, a and j.
/// </summary>
[sbx200jd("OfficeSignature", 4353, "")]
public class sbx200dx : sbx200hl {
    /// <summary>
    /// Signature kind: 0 after a reset or when a matches no branch, 1 or 2 for the binary handlers,
    /// 3 for Open XML, 4 for XPS and 5 for OpenOffice.
    /// </summary>
    public  int cie;
    /// <summary>
    /// UTC signing time, from handlers that expose SignatureTime; the binary CryptoAPI branch and
    /// both invalid-signature branches leave it as the empty date.
    /// </summary>
    public  System.DateTime b;
    /// <summary>
    /// Digest method code as the handler reports it; g turns it into a hash name. The reset value
    /// is 3.
    /// </summary>
    public  short cif;
    public  bool d;
    public  bool cig;
    public  bool cih;
    public  bool cii;
    /// <summary>
    /// Signature info text and comments are filled only by the Open XML and binary XML branches.
    /// </summary>
    public  string cij;
    public  string cik;
    /// <summary>
    /// Expire and sign times are filled only by the binary CryptoAPI branch.
    /// </summary>
    public  System.DateTime cil;
    public  System.DateTime cim;
    public  string l;
    /// <summary>
    /// Starts at 1, and a sets it to 4 only for the two invalid-signature handlers.
    /// </summary>
    public  int cin;
    public  int cio;
    public  int cip;
    /// <summary>
    /// Error message, set only from an invalid-signature handler.
    /// </summary>
    public  string ciq;
    public  int q;
    /// <summary>
    /// The type tests run in order, and the first match wins. A handler type that would also pass a
    /// later test takes the earlier branch.
    /// </summary>
    public  void a(TElOfficeCustomSignatureHandler handler) {
        sbx200dx self = this;
        // Resetting first means that fields the chosen branch does not touch hold defaults, not
        // values from an earlier handler. For example, cij is empty again when a CryptoAPI handler
        // follows an Open XML one on the same record.
        self.c();
        // Invalid-signature handlers only set the kind, set cin to 4 and keep the error message;
        // times, digest and flags stay at their reset values.
        if (handler is TElOfficeOpenXMLInvalidSignatureHandler) {
            cie = 3;
            cin = 4;
            ciq = ((TElOfficeOpenXMLInvalidSignatureHandler)(handler)).ErrorMessage;
        }
        else if (handler is TElOfficeBinaryInvalidSignatureHandler) {
            cie = 1;
            cin = 4;
            ciq = ((TElOfficeBinaryInvalidSignatureHandler)(handler)).ErrorMessage;
        }
        else if (handler is TElOfficeOpenXMLBaseSignatureHandler) {
            // The time is read for any Open XML base handler before the subtype split. A base
            // handler that is neither subtype below keeps b but leaves cie at 0.
            b = ((TElOfficeOpenXMLBaseSignatureHandler)(handler)).SignatureTime.ValueUTC;
            if (handler is TElOfficeOpenXMLSignatureHandler) {
                cie = 3;
                cif = ((TElOfficeOpenXMLSignatureHandler)(handler)).DigestMethod;
                cii = ((TElOfficeOpenXMLSignatureHandler)(handler)).SignatureInfoV1.Included;
                cij = ((TElOfficeOpenXMLSignatureHandler)(handler)).SignatureInfoV1.SignatureText;
                cik = ((TElOfficeOpenXMLSignatureHandler)(handler)).SignatureInfoV1.SignatureComments;
                d = ((TElOfficeOpenXMLSignatureHandler)(handler)).IsDocumentSigned();
                cih = ((TElOfficeOpenXMLSignatureHandler)(handler)).IsCorePropertiesSigned();
            }
            else {
                // XPS is the only branch that sets cig.
                if (handler is TElOfficeOpenXPSSignatureHandler) {
                    cie = 4;
                    cif = ((TElOfficeOpenXPSSignatureHandler)(handler)).DigestMethod;
                    cih = ((TElOfficeOpenXPSSignatureHandler)(handler)).IsCorePropertiesSigned();
                    d = ((TElOfficeOpenXPSSignatureHandler)(handler)).IsDocumentSigned();
                    cig = ((TElOfficeOpenXPSSignatureHandler)(handler)).IsSignatureOriginSigned();
                }
            }
        }
        else if (handler is TElOfficeBinaryCryptoAPISignatureHandler) {
            cie = 1;
            cim = ((TElOfficeBinaryCryptoAPISignatureHandler)(handler)).SignTime;
            cil = ((TElOfficeBinaryCryptoAPISignatureHandler)(handler)).ExpireTime;
        }
        else if (handler is TElOfficeBinaryXMLSignatureHandler) {
            cie = 2;
            b = ((TElOfficeBinaryXMLSignatureHandler)(handler)).SignatureTime.ValueUTC;
            cif = ((TElOfficeBinaryXMLSignatureHandler)(handler)).DigestMethod;
            cii = ((TElOfficeBinaryXMLSignatureHandler)(handler)).SignatureInfoV1.Included;
            cij = ((TElOfficeBinaryXMLSignatureHandler)(handler)).SignatureInfoV1.SignatureText;
            cik = ((TElOfficeBinaryXMLSignatureHandler)(handler)).SignatureInfoV1.SignatureComments;
        }
        else {
            // A handler that matches none of the tested types leaves the whole record at its reset
            // values.
            if (handler is TElOpenOfficeSignatureHandler) {
                cie = 5;
                b = ((TElOpenOfficeSignatureHandler)(handler)).SignatureTime.ValueUTC;
                cif = ((TElOpenOfficeSignatureHandler)(handler)).DigestMethod;
                d = ((TElOpenOfficeSignatureHandler)(handler)).IsDocumentSigned();
            }
        }
    }

    /// <summary>
    /// Holds the default state, used by the constructor and at the start of a. Dates get SBUtils'
    /// empty date, which f, p and r format like any other stored date.
    /// </summary>
    public  void c() {
        cie = 0;
        b = SBUtils.__Global.EmptyDateTime();
        cif = 3;
        d = false;
        cig = false;
        cih = false;
        cii = false;
        cij = "";
        cik = "";
        cil = SBUtils.__Global.EmptyDateTime();
        cim = SBUtils.__Global.EmptyDateTime();
        l = "";
        cin = 1;
        cio = 3;
        cip = 0;
        ciq = "";
        q = 0;
    }

    /// <summary>
    /// Factory for a blank record of this type. It copies nothing; j does the copying.
    /// </summary>
    public override sbx200hl i() {
        sbx200hl result = new sbx200dx();
        return result;
    }

    /// <summary>
    /// Copies all seventeen fields from source. Each cast below needs source to be an sbx200dx; for
    /// a non-null source of another type, the cast would throw InvalidCastException.
    /// </summary>
    public override void j(sbx200hl source) {
        if (!(source is sbx200dx)) {
            sbx200jo.c();
        }
        cie = ((sbx200dx)(source)).cie;
        b = ((sbx200dx)(source)).b;
        cif = ((sbx200dx)(source)).cif;
        d = ((sbx200dx)(source)).d;
        cig = ((sbx200dx)(source)).cig;
        cih = ((sbx200dx)(source)).cih;
        cii = ((sbx200dx)(source)).cii;
        // Strings are assigned by reference, which suffices because C# strings are immutable.
        cij = ((sbx200dx)(source)).cij;
        cik = ((sbx200dx)(source)).cik;
        cil = ((sbx200dx)(source)).cil;
        cim = ((sbx200dx)(source)).cim;
        l = ((sbx200dx)(source)).l;
        cin = ((sbx200dx)(source)).cin;
        cio = ((sbx200dx)(source)).cio;
        cip = ((sbx200dx)(source)).cip;
        ciq = ((sbx200dx)(source)).ciq;
        q = ((sbx200dx)(source)).q;
    }

    public  int e() {
        int result = cie;
        return result;
    }

    /// <summary>
    /// Formats the signing time b through sbx200jo.d. For CryptoAPI and invalid handlers, it
    /// formats the empty date in the same way.
    /// </summary>
    public  string f() {
        string result = sbx200jo.d(b);
        return result;
    }

    /// <summary>
    /// Two-step mapping: SBXMLSec's DigestMethodToHashAlgorithm turns the stored digest code into
    /// an algorithm id, and sbx200kj.d turns that id into the returned string.
    /// </summary>
    public  string g() {
        string result = sbx200kj.d(SBXMLSec.__Global.DigestMethodToHashAlgorithm(cif));
        return result;
    }

    public  bool h() {
        bool result = d;
        return result;
    }

    /// <summary>
    /// Reads cig. It differs from the j(source) override above only by its empty parameter list.
    /// </summary>
    public  bool j() {
        bool result = cig;
        return result;
    }

    public  bool k() {
        bool result = cih;
        return result;
    }

    public  bool m() {
        bool result = cii;
        return result;
    }

    public  string n() {
        string result = cij;
        return result;
    }

    public  string o() {
        string result = cik;
        return result;
    }

    /// <summary>
    /// SignTime reads cim through this method, and ExpireTime reads cil through r.
    /// </summary>
    public  string p() {
        string result = sbx200jo.d(cim);
        return result;
    }

    public  string r() {
        string result = sbx200jo.d(cil);
        return result;
    }

    public  string s() {
        string result = l;
        return result;
    }

    public  int t() {
        int result = cin;
        return result;
    }

    public  int u() {
        int result = cio;
        return result;
    }

    public  int v() {
        int result = cip;
        return result;
    }

    public  string w() {
        string result = ciq;
        return result;
    }

    public  int x() {
        int result = q;
        return result;
    }

    /// <summary>
    /// Calls c, so a new record reports the same values as a reset one: kind 0, cin 1, cio 3, and
    /// empty strings and dates.
    /// </summary>
    public  sbx200dx() {
        sbx200dx self = this;
        self.c();
    }

    public override void cj() {
        base.cj();
    }

    /// <summary>
    /// The properties from here on each read one field through its accessor method. Some carry an
    /// sbx200jl name that differs from the property name.
    /// </summary>
    [sbx200jl("OfficeSignatureType")]
    public
        int SignatureType
        {
            get
            {
                sbx200dx self = this;
                return self.e();
            }
        }

    public
        string SignatureTime
        {
            get
            {
                sbx200dx self = this;
                return self.f();
            }
        }

    public
        string HashAlgorithm
        {
            get
            {
                sbx200dx self = this;
                return self.g();
            }
        }

    public
        bool DocumentSigned
        {
            get
            {
                sbx200dx self = this;
                return self.h();
            }
        }

    public
        bool SignatureOriginSigned
        {
            get
            {
                sbx200dx self = this;
                return self.j();
            }
        }

    public
        bool CorePropertiesSigned
        {
            get
            {
                sbx200dx self = this;
                return self.k();
            }
        }

    public
        bool SignatureInfoIncluded
        {
            get
            {
                sbx200dx self = this;
                return self.m();
            }
        }

    public
        string SignatureInfoText
        {
            get
            {
                sbx200dx self = this;
                return self.n();
            }
        }

    public
        string SignatureInfoComments
        {
            get
            {
                sbx200dx self = this;
                return self.o();
            }
        }

    /// <summary>
    /// ExpireTime reads cil through r, while SignTime below reads cim through p.
    /// </summary>
    public
        string ExpireTime
        {
            get
            {
                sbx200dx self = this;
                return self.r();
            }
        }

    public
        string SignTime
        {
            get
            {
                sbx200dx self = this;
                return self.p();
            }
        }

    public
        string SubjectRDN
        {
            get
            {
                sbx200dx self = this;
                return self.s();
            }
        }

    [sbx200jl("QualifiedStatus")]
    public
        int Qualified
        {
            get
            {
                sbx200dx self = this;
                return self.x();
            }
        }

    /// <summary>
    /// Reads cin: 4 after an invalid-signature handler, 1 after a reset, or whatever j copied.
    /// </summary>
    [sbx200jl("SignatureValidity")]
    public
        int SignatureValidationResult
        {
            get
            {
                sbx200dx self = this;
                return self.t();
            }
        }

    /// <summary>
    /// Reads cio, which c sets to 3.
    /// </summary>
    [sbx200jl("ChainValidity")]
    public
        int ChainValidationResult
        {
            get
            {
                sbx200dx self = this;
                return self.u();
            }
        }

    public
        int ChainValidationDetails
        {
            get
            {
                sbx200dx self = this;
                return self.v();
            }
        }

    /// <summary>
    /// Returns ciq: the error message kept from an invalid-signature handler, or empty.
    /// </summary>
    public
        string ValidationLog
        {
            get
            {
                sbx200dx self = this;
                return self.w();
            }
        }

}

/// <summary>
/// Typed list of signature records. a makes a new empty list of this type, b makes a new blank
/// item, and the indexer casts stored items back to sbx200dx.
/// </summary>
[sbx200jf("OfficeSignatureList", "OfficeSignature")]
public class sbx200dy : sbx200jp, System.Collections.IList {
    public override sbx200jp a() {
        sbx200jp result = new sbx200dy();
        return result;
    }

    public override sbx200hl b() {
        sbx200hl result = new sbx200dx();
        return result;
    }

    /// <summary>
    /// The cast throws InvalidCastException if the item stored at index is not an sbx200dx.
    /// </summary>
    public  sbx200dx a(int index) {
        sbx200dy self = this;
        sbx200dx result = (sbx200dx)self.j(index);
        return result;
    }

    public  sbx200dy() : base() {
    }

    public override void cj() {
        base.cj();
    }

    /// <summary>
    /// Accepts another list of the same type; the type check comes before source is handed to
    /// base.c.
    /// </summary>
    public override void c(sbx200jp source) {
        if (!(source is sbx200dy)) {
            sbx200jo.c();
        }
        base.c(source);
    }

    /// <summary>
    /// IndexerName gives the indexer's compiled property the name Signatures instead of the default
    /// Item. That name is what languages without C# indexer syntax see.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Signatures")]
    public sbx200dx this[int index] {
        get {
            sbx200dy self = this;
            return self.a(index);
        }
    }

}

/// <summary>
/// Same pattern as sbx200dy but with sbx200ig items; only the item type, the list type it checks
/// for and the indexer name differ.
/// </summary>
[sbx200jf("OfficeSignedPartList", "OfficeSignedPart")]
public class sbx200dz : sbx200jp, System.Collections.IList {
    public override sbx200jp a() {
        sbx200jp result = new sbx200dz();
        return result;
    }

    public override sbx200hl b() {
        sbx200hl result = new sbx200ig();
        return result;
    }

    /// <summary>
    /// The cast throws InvalidCastException if the item stored at index is not an sbx200ig.
    /// </summary>
    public  sbx200ig a(int index) {
        sbx200dz self = this;
        sbx200ig result = (sbx200ig)self.j(index);
        return result;
    }

    public  sbx200dz() : base() {
    }

    public override void cj() {
        base.cj();
    }

    public override void c(sbx200jp source) {
        if (!(source is sbx200dz)) {
            sbx200jo.c();
        }
        base.c(source);
    }

    /// <summary>
    /// The compiled indexer property is named SignedParts instead of Item.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("SignedParts")]
    public sbx200ig this[int index] {
        get {
            sbx200dz self = this;
            return self.a(index);
        }
    }

}

/// <summary>
/// OTP client state: key secret cis, password length cit and base time d. Each password call checks
/// the secret and the length, builds a fresh library client from them, and passes that client to
/// sbx200jo.a by reference in a finally block.
/// </summary>
[sbx200jc("OTPClient", 4611, "")]
public class sbx200d1 : sbx200kg {
    /// <summary>
    /// Owner, set only when the owner passed to the constructor is an sbx200d0; otherwise it stays
    /// null.
    /// </summary>
    protected  sbx200d0 cir;
    protected  byte[] cis;
    /// <summary>
    /// Password length, 8 from the constructor. A value at or below 0 is reported when a password
    /// is requested, before any client is built.
    /// </summary>
    protected  int cit;
    /// <summary>
    /// Base time for TOTP. The empty date makes GenerateTOTPPassword call the parameterless
    /// GetPassword.
    /// </summary>
    protected  System.DateTime d;

    /// <summary>
    /// Returns the stored array itself, so a caller that changes its elements changes the secret
    /// used for later passwords.
    /// </summary>
    public  byte[] f() {
        byte[] result = cis;
        return result;
    }

    public  void a(byte[] keySecret) {
        cis = SBUtils.__Global.CloneArray(keySecret);
    }

    /// <summary>
    /// Overload for a slice of a larger buffer: offset and count pick the bytes handed to
    /// CloneArray.
    /// </summary>
    public  void a(byte[] keySecret, int offset, int count) {
        cis = SBUtils.__Global.CloneArray(keySecret, offset, count);
    }

    public  int g() {
        int result = cit;
        return result;
    }

    /// <summary>
    /// Has no range check; a length of 0 or less is caught only when a password is generated.
    /// </summary>
    public  void a(int passwordLength) {
        cit = passwordLength;
    }

    public  string h() {
        string result = sbx200jo.d(d);
        return result;
    }

    /// <summary>
    /// Parses the text with sbx200jo.w; h formats it back with sbx200jo.d.
    /// </summary>
    public  void a(string baseTime) {
        d = sbx200jo.w(baseTime);
    }

    /// <summary>
    /// Name-based getter. BaseTime is handled here and converted through the nu descriptor; any
    /// other name goes to base.cb.
    /// </summary>
    protected override string cb(string name) {
        sbx200d1 self = this;
        string result;
        if (SBStrUtils.__Global.StringEquals(name, "BaseTime", true)) {
            result = sbx200d1.nu.a.a(self.BaseTime);
        }
        else {
            result = base.cb(name);
        }
        return result;
    }

    /// <summary>
    /// Name-based setter that mirrors cb. BaseTime text goes through nu.a.b into the property;
    /// other names go to base.cc.
    /// </summary>
    protected override void cc(string name, string value) {
        sbx200d1 self = this;
        if (SBStrUtils.__Global.StringEquals(name, "BaseTime", true)) {
            self.BaseTime = sbx200d1.nu.a.b(value);
        }
        else {
            base.cc(name, value);
        }
    }

    /// <summary>
    /// Protected and marked sbx200ji. Outside code reaches it by name through cb and cc.
    /// </summary>
    [sbx200ji]
    protected
        string BaseTime
        {
            get
            {
                sbx200d1 self = this;
                return self.h();
            }
            set
            {
                sbx200d1 self = this;
                self.a(value);
            }
        }

    /// <summary>
    /// With the defaults (empty secret, length 8, empty base time), both generate methods hit the
    /// "Key secret is empty" report until KeySecret is set.
    /// </summary>
    public  sbx200d1(object owner, object context) : base(owner, context) {
        if (owner is sbx200d0) {
            cir = (sbx200d0)(owner);
        }
        cis = SBUtils.__Global.EmptyArray();
        cit = 8;
        d = SBUtils.__Global.EmptyDateTime();
        sbx200k8.a().j();
    }

    public override void cj() {
        base.cj();
    }

    /// <summary>
    /// Both pass the shared nu descriptor to the static b or a below, which forward it to sbx200t.
    /// </summary>
    public static void e() {
        b(((sbx200t.lj)(sbx200d1.nu.a)));
    }

    public static void c() {
        a(((sbx200t.lj)(sbx200d1.nu.a)));
    }

    /// <summary>
    /// The guards run in order: a null or empty secret is reported first, then a length at or below
    /// 0. The client is built from the current cis and cit, so changing them between calls affects
    /// only the next password.
    /// </summary>
    [sbx200jg("GenerateHOTPPassword")]
    public  string b(int counter) {
        byte[] secret = cis;
        int secretLength;
        if (secret != null) {
            secretLength = secret.Length;
        }
        else {
            secretLength = 0;
        }
        // A null cis gives secretLength 0, so null and a zero-length array take the same path.
        if (secretLength == 0) {
            sbx200jo.b(1048578, "Key secret is empty");
        }
        if (cit <= 0) {
            sbx200jo.b(1048578, "The password length is not set or is negative");
        }
        TElHOTPClient client = new TElHOTPClient(cis, cit);
        string password = default(string);
        // Only GetPassword sits inside the catch. Its exceptions go to sbx200ki.a, and if that
        // returns, password keeps its default null and null is returned.
        try {
            try {
                password = client.GetPassword(counter);
            }
            catch (Exception ex) {
                sbx200ki.a(ex);
            }

        }
        finally {
            // Runs whether GetPassword succeeded or not. The client goes through sbx200jo.a by
            // reference and is reassigned from whatever that call leaves.
            object instance = client;
            sbx200jo.a(ref instance);
            client = ((TElHOTPClient)(instance));
        }
        return password;
    }

    /// <summary>
    /// Same guards as the HOTP method, after which interval and hashAlgorithm configure a fresh
    /// TOTP client. sbx200p7.a converts the hash name outside the inner catch, so an exception
    /// there skips sbx200ki.a but still reaches the finally block.
    /// </summary>
    [sbx200jg("GenerateTOTPPassword")]
    public  string a(int interval, string hashAlgorithm) {
        byte[] secret = cis;
        int secretLength;
        if (secret != null) {
            secretLength = secret.Length;
        }
        else {
            secretLength = 0;
        }
        if (secretLength == 0) {
            sbx200jo.b(1048578, "Key secret is empty");
        }
        if (cit <= 0) {
            sbx200jo.b(1048578, "The password length is not set or is negative");
        }
        TElTOTPClient client = new TElTOTPClient(cis, cit);
        string password = default(string);
        try {
            client.HashAlgorithm = sbx200p7.a(hashAlgorithm);
            client.TimeInterval = interval;
            try {
                // An empty base time uses the parameterless GetPassword. Any other d, for example
                // one set through BaseTime, is passed to GetPassword(d) instead.
                if (SBUtils.__Global.IsEmptyDateTime(d)) {
                    password = client.GetPassword();
                }
                else {
                    password = client.GetPassword(d);
                }
            }
            catch (Exception ex) {
                sbx200ki.a(ex);
            }

        }
        finally {
            object instance = client;
            sbx200jo.a(ref instance);
            client = ((TElTOTPClient)(instance));
        }
        return password;
    }

    /// <summary>
    /// The getter returns the stored array through f; the setter goes through a(byte[]).
    /// </summary>
    public
        byte[] KeySecret
		{
			get
			{
				sbx200d1 self = this;
				return self.f();
			}
			set
			{
				sbx200d1 self = this;
				self.a(value);
			}
		}

    /// <summary>
    /// The setter accepts any value; checking waits until a password is generated.
    /// </summary>
    public
        int PasswordLength
		{
			get
			{
				sbx200d1 self = this;
				return self.g();
			}
			set
			{
				sbx200d1 self = this;
				self.a(value);
			}
		}

    /// <summary>
    /// Every instance reports the same shared descriptor, nu.a.
    /// </summary>
    public override sbx200t.lj cd() {
        sbx200t.lj result = ((sbx200t.lj)(sbx200d1.nu.a));
        return result;
    }

    public static void b(sbx200t.lj info) {
        sbx200t.b(info);
    }

    public static void a(sbx200t.lj info) {
        sbx200t.a(info);
    }

    /// <summary>
    /// Single shared descriptor for sbx200d1, with a protected constructor and one static instance,
    /// a. ce reports the type, cf builds a client for a given owner and context, and cg and ch
    /// forward this descriptor to the static b and a.
    /// </summary>
    public class nu : sbx200kg.li {
        public static readonly sbx200d1.nu a = new sbx200d1.nu();
        protected  nu() : base() {
        }

        public override System.Type ce() {
            System.Type result = typeof(sbx200d1);
            return result;
        }

        /// <summary>
        /// Returns a new client on each call. Whether cir is set depends on the owner's type.
        /// </summary>
        public override object cf(object owner, object context) {
            object result = new sbx200d1(owner, context);
            return result;
        }

        public override void cg() {
            sbx200d1.b(((sbx200t.lj)(this)));
        }

        public override void ch() {
            sbx200d1.a(((sbx200t.lj)(this)));
        }

    }

}


/// <summary>
/// OTP server. civ is the list it owns and searches, and ciw is what Users returns: either civ
/// itself or null. cix is the delta given to every server object, and ciy is an optional fixed time
/// for TOTP checks.
/// </summary>
[sbx200jc("OTPServer", 4612, "")]
public class sbx200d3 : sbx200kg {
    protected  sbx200d2 ciu;
    protected  sbx200ap civ;
    protected  sbx200ap ciw;
    /// <summary>
    /// Starts null; cj passes it through sbx200jo.a along with civ.
    /// </summary>
    protected  sbx200hx d;
    /// <summary>
    /// Delta given to each TElTOTPServer or TElHOTPServer. The constructor does not set it, so it
    /// starts at 0.
    /// </summary>
    protected  int cix;
    protected  System.DateTime ciy;

    public  sbx200ap f() {
        sbx200ap result = ciw;
        return result;
    }

    /// <summary>
    /// Setter for Users. The reference check makes assigning back the list that Users returned a
    /// no-op, so civ is never passed to its own c. A non-null list is passed to civ.c and ciw
    /// points at civ again, so the server keeps its own list object rather than the caller's.
    /// </summary>
    public  void a(sbx200ap users) {
        if (!ReferenceEquals(users, ciw)) {
            if (users != null) {
                civ.c(((sbx200jp)users));
                ciw = civ;
            }
            else {
                // Password checks search civ, not ciw. After null is assigned, civ is empty and
                // every lookup reports that the user is not found.
                civ.Clear();
                ciw = null;
            }
        }
    }

    public  int g() {
        int result = cix;
        return result;
    }

    /// <summary>
    /// Accepts any int, including negatives; the value is only passed on as server.Delta.
    /// </summary>
    public  void a(int delta) {
        cix = delta;
    }

    public  string h() {
        string result = sbx200jo.d(ciy);
        return result;
    }

    public  void a(string baseTime) {
        ciy = sbx200jo.w(baseTime);
    }

    protected override string cb(string name) {
        sbx200d3 self = this;
        string result;
        if (SBStrUtils.__Global.StringEquals(name, "Delta", true)) {
            // Delta is widened to long for the nv converter; BaseTime goes through its string
            // overload.
            result = sbx200d3.nv.a.a((long)self.Delta);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "BaseTime", true)) {
            result = sbx200d3.nv.a.a(self.BaseTime);
        }
        else {
            result = base.cb(name);
        }
        return result;
    }

    protected override void cc(string name, string value) {
        sbx200d3 self = this;
        if (SBStrUtils.__Global.StringEquals(name, "Delta", true)) {
            // The current Delta is passed to the converter along with the text.
            self.Delta = sbx200d3.nv.a.a(value, self.Delta);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "BaseTime", true)) {
            self.BaseTime = sbx200d3.nv.a.b(value);
        }
        else {
            base.cc(name, value);
        }
    }

    [sbx200ji]
    protected
        int Delta
    {
        get
        {
            sbx200d3 self = this;
            return self.g();
        }
        set
        {
            sbx200d3 self = this;
            self.a(value);
        }
    }

    [sbx200ji]
    protected
        string BaseTime
    {
        get
        {
            sbx200d3 self = this;
            return self.h();
        }
        set
        {
            sbx200d3 self = this;
            self.a(value);
        }
    }

    /// <summary>
    /// civ is created here and ciw points at it, so Users starts non-null and empty. ciy starts
    /// empty, so TOTP checks use the current UTC time until BaseTime is set.
    /// </summary>
    public  sbx200d3(object owner, object context) : base(owner, context) {
        if (owner is sbx200d2) {
            ciu = (sbx200d2)(owner);
        }
        d = null;
        civ = new sbx200ap();
        ciw = civ;
        ciy = SBUtils.__Global.EmptyDateTime();
        sbx200k8.a().j();
    }

    /// <summary>
    /// Passes civ and then d to sbx200jo.a by reference, storing back whatever that leaves, before
    /// base.cj runs.
    /// </summary>
    public override void cj() {
        object instance = civ;
        sbx200jo.a(ref instance);
        civ = ((sbx200ap)(instance));
        instance = d;
        sbx200jo.a(ref instance);
        d = ((sbx200hx)(instance));
        base.cj();
    }

    public static void e() {
        b(((sbx200t.lj)(sbx200d3.nv.a)));
    }

    public static void c() {
        a(((sbx200t.lj)(sbx200d3.nv.a)));
    }

    /// <summary>
    /// Linear scan over civ that compares each user's c() with userId through StringEquals.
    /// Algorithm 1 calls the four-argument overload (HOTP) with r(), o() and n() as keySecret,
    /// passwordLength and counter. Algorithm 2 calls the five-argument overload (TOTP), with n() as
    /// interval and m() as hashAlgorithm.
    /// </summary>
    [sbx200jg("IsPasswordValid")]
    public  bool a(string userId, string password) {
        sbx200d3 self = this;
        bool found;
        bool valid = false;
        found = false;
        int count = civ.Count;
        for (int index = 0; index < count; index++) {
            if (SBStrUtils.__Global.StringEquals(civ.a(index).c(), userId, true)) {
                switch (civ.a(index).OtpAlgorithm) {
                    case 1:
                        valid = self.a(civ.a(index).r(), civ.a(index).o(), civ.a(index).n(), password);
                        break;
                    case 2:
                        valid = self.a(civ.a(index).r(), civ.a(index).o(), civ.a(index).n(), civ.a(index).m(), password);
                        break;
                    default:
                        // continue skips a user with any other algorithm value and keeps scanning.
                        // For entries [alice alg 3, alice alg 1], the second entry is checked;
                        // found stays false only if no entry with that id has algorithm 1 or 2.
                        continue;
                }
                // The first matching user with a known algorithm ends the search, so later entries
                // with the same id are not tried even when this password failed.
                found = true;
                break;
            }
        }
        // A missing user is reported here, while a wrong password just returns false.
        if (!(found)) {
            sbx200jo.b(25165825, "User not found");
        }
        return valid;
    }

    /// <summary>
    /// Builds a TOTP server with the current delta and checks against UTCNow when no base time is
    /// set, or against ciy otherwise. The hash name is converted inside the inner try, so a failure
    /// there goes to sbx200ki.a, and if that returns the result stays false.
    /// </summary>
    [sbx200jg("IsTOTPPasswordValid")]
    public  bool a(byte[] keySecret, int passwordLength, int interval, string hashAlgorithm, string password) {
        TElTOTPServer server;
        bool valid = false;
        server = new TElTOTPServer(null);
        try {
            server.Delta = cix;
            try {
                if (SBUtils.__Global.IsEmptyDateTime(ciy)) {
                    valid = server.IsPasswordValid(keySecret, passwordLength, interval, sbx200p7.a(hashAlgorithm), password, SBUtils.__Global.UTCNow());
                }
                else {
                    valid = server.IsPasswordValid(keySecret, passwordLength, interval, sbx200p7.a(hashAlgorithm), password, ciy);
                }
            }
            catch (Exception ex) {
                sbx200ki.a(ex);
            }

        }
        finally {
            // Runs on every path; the server goes through sbx200jo.a by reference and is
            // reassigned from what that call leaves.
            object instance = server;
            sbx200jo.a(ref instance);
            server = ((TElTOTPServer)(instance));
        }
        return valid;
    }

    /// <summary>
    /// Same shape as the TOTP check but without a time. counter is passed straight through, and cix
    /// becomes the server's Delta.
    /// </summary>
    [sbx200jg("IsHOTPPasswordValid")]
    public  bool a(byte[] keySecret, int passwordLength, int counter, string password) {
        TElHOTPServer server;
        bool valid = false;
        server = new TElHOTPServer(null);
        try {
            server.Delta = cix;
            try {
                valid = server.IsPasswordValid(keySecret, passwordLength, counter, password);
            }
            catch (Exception ex) {
                sbx200ki.a(ex);
            }

        }
        finally {
            object instance = server;
            sbx200jo.a(ref instance);
            server = ((TElHOTPServer)(instance));
        }
        return valid;
    }

    /// <summary>
    /// The getter returns ciw, which is civ or null. The setter hands the new list to a(sbx200ap).
    /// </summary>
    public
        sbx200ap Users
		{
			get
			{
				sbx200d3 self = this;
				return self.f();
			}
			set
			{
				sbx200d3 self = this;
				self.a(value);
			}
		}

    /// <summary>
    /// Every instance reports the shared descriptor nv.a.
    /// </summary>
    public override sbx200t.lj cd() {
        sbx200t.lj result = ((sbx200t.lj)(sbx200d3.nv.a));
        return result;
    }

    public static void b(sbx200t.lj info) {
        sbx200t.b(info);
    }

    public static void a(sbx200t.lj info) {
        sbx200t.a(info);
    }

    /// <summary>
    /// Single shared descriptor for sbx200d3, built the same way as nu. cf creates a server whose
    /// ciu is set only for an sbx200d2 owner.
    /// </summary>
    public class nv : sbx200kg.li {
        public static readonly sbx200d3.nv a = new sbx200d3.nv();
        protected  nv() : base() {
        }

        public override System.Type ce() {
            System.Type result = typeof(sbx200d3);
            return result;
        }

        public override object cf(object owner, object context) {
            object result = new sbx200d3(owner, context);
            return result;
        }

        public override void cg() {
            sbx200d3.b(((sbx200t.lj)(this)));
        }

        public override void ch() {
            sbx200d3.a(((sbx200t.lj)(this)));
        }

    }

}
