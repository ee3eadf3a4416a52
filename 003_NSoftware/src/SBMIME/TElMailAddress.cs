/*
 * Holds one mail address split into an alias and an address, plus free comments and a raw-mode
 * flag. Assigning Address, directly or through the two-argument constructor, runs ParseMail.
 * ParseMail finds the '@' and scans right and then left from it to build the address, and when a
 * '<' ends the left scan it takes the text before that '<' as the alias. Input with no '@' is
 * stored whole as the address and sets RawMode; Alias and Comments are plain stored values.
 */
namespace SBMIME {
    /// <summary>
    /// fAddress and fAlias are written together by ParseMail through SetAddress, so they stay a
    /// matched pair unless Alias is assigned afterwards.
    /// </summary>
    public class TElMailAddress : SBBaseClasses.TSBDisposableBase {
        protected internal string fAddress;
        protected internal string fAlias;
        protected internal string FComments;
        /// <summary>
        /// True when the last non-empty input held no '@' and was stored unsplit as the address;
        /// the RawMode setter can also change it directly.
        /// </summary>
        protected internal bool FRawMode;
        /// <summary>
        /// Returns true only when an '@' was found and the input was split; it returns false for
        /// null or empty input and for input without '@'. Both outputs are cleared first, so on
        /// false the alias is always empty.
        /// </summary>
        protected internal bool ParseMail(string InStr, ref string AAlias, ref string AAddress) {
            AAlias = SBStrUtils.__Global.EmptyString;
            AAddress = SBStrUtils.__Global.EmptyString;
            int Pos;
            int i;
            int L;
            bool q,
            qq;
            System.Text.StringBuilder St = null;
            bool result = false;
            string tmpStrOp1 = InStr;
            int tmpStrLen1 = tmpStrOp1?.Length ?? 0;
            // Null and empty input both count as length 0 here.
            if (tmpStrLen1 == 0) {
                return result;
            }
            // A negative Pos is taken as no '@', and the whole input becomes the address.
            Pos = __Global.FindChar(InStr, '@');
            if (Pos < 0) {
                AAddress = InStr;
                return result;
            }
            St = new System.Text.StringBuilder("@");
            try {
                i = Pos + 1;
                qq = false;
                string tmpStrOp2 = InStr;
                int tmpStrLen2 = tmpStrOp2?.Length ?? 0;
                L = tmpStrLen2 - 1;
                // Scanning stops at the first space or '>' outside brackets. Text between '(' and
                // ')' is dropped along with the brackets, and the flag does not nest, so the first
                // ')' ends any bracketed run.
                for (; i <= L; i++) {
                    char ch = InStr[i];
                    bool Stop = false;
                    switch (ch) {
                    case ' ':
                        if (!qq) {
                            Stop = true;
                        }
                        break;
                    case '(':
                        qq = true;
                        break;
                    case ')':
                        qq = false;
                        break;
                    case '>':
                        if (!qq) {
                            Stop = true;
                        }
                        break;
                    default:
                        if (!qq) {
                            St.Append(InStr[i]);
                        }
                        break;
                    }
                    if (Stop) {
                        break;
                    }
                }
                AAddress = St.ToString();
            } finally {
                { object tempRefParam3 = St; SBUtils.__Global.FreeAndNil(ref tempRefParam3); St = (System.Text.StringBuilder)tempRefParam3; }
            }
            // The scan left of '@' prepends characters until an unquoted, unbracketed '<'. Quote
            // marks are kept, and parentheses are kept only inside quotes. Going leftward, ')'
            // opens a comment and '(' closes it.
            St = new System.Text.StringBuilder();
            try {
                // When the loop breaks, i is left on the stopping '<'; when it runs past the
                // start, i is -1. The alias step below relies on this.
                i = Pos - 1;
                q = false;
                qq = false;
                for (; i >= 0; i--) {
                    char ch = InStr[i];
                    bool Stop = false;
                    switch (ch) {
                    // A quote inside a bracketed run is dropped without toggling q.
                    case '"':
                        if (!qq) {
                            q = !q;
                            AAddress = SBStrUtils.__Global.StringInsert(AAddress, 0, "\"");
                        }
                        break;
                    case '(':
                        if (!q) {
                            qq = false;
                        } else {
                            AAddress = SBStrUtils.__Global.StringInsert(AAddress, 0, "(");
                        }
                        break;
                    case ')':
                        if (!q) {
                            qq = true;
                        } else {
                            AAddress = SBStrUtils.__Global.StringInsert(AAddress, 0, ")");
                        }
                        break;
                    default:
                        switch (ch) {
                        // Unquoted spaces are dropped, so "john smith@x" gives "johnsmith@x" with
                        // no alias, because the loop ends with i at -1.
                        case ' ':
                            if (q) {
                                AAddress = SBStrUtils.__Global.StringInsert(AAddress, 0, " ");
                            }
                            break;
                        // A '<' inside a bracketed run but outside quotes neither stops the scan
                        // nor is kept.
                        case '<':
                            if (!(q || qq)) {
                                Stop = true;
                            }

                            if (q) {
                                AAddress = SBStrUtils.__Global.StringInsert(AAddress, 0, "<");
                            }
                            break;
                        default:
                            if (!qq) {
                                AAddress = SBStrUtils.__Global.StringInsert(AAddress, 0, InStr[i]);
                            }
                            break;
                        }
                        break;
                    }
                    if (Stop) {
                        break;
                    }
                }
                St.Append(AAddress);
                AAddress = St.ToString();
            } finally {
                { object tempRefParam4 = St; SBUtils.__Global.FreeAndNil(ref tempRefParam4); St = (System.Text.StringBuilder)tempRefParam4; }
            }
            if (i >= 0) {
                AAlias = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(InStr, 0, i));
                string tmpStrOp3 = AAlias;
                int tmpStrLen3 = tmpStrOp3?.Length ?? 0;
                // An alias that begins with a double quote is handed to ExtractQuotedStr with '"'
                // as both delimiters and backslash escape arguments; any other alias is kept
                // trimmed.
                if (tmpStrLen3 > 0 && AAlias[0] == '\"') {
                    AAlias = __Global.ExtractQuotedStr(AAlias, '\"', '\"', "\\\"", "\\\"", '\\', "\\\\");
                }
            }
            // This is reached whenever an '@' was found, even if the address ends up as just "@".
            result = true;
            return result;
        }
        /// <summary>
        /// Parse results go straight into fAlias and fAddress, so any earlier alias is replaced or
        /// cleared. RawMode becomes false after a split, true for non-empty input without '@', and
        /// is left unchanged for empty or null input.
        /// </summary>
        protected internal void SetAddress(string AAddress) {
            TElMailAddress _ = this;
            if (_.ParseMail(AAddress, ref _.fAlias, ref _.fAddress)) {
                _.FRawMode = false;
            } else if (!SBStrUtils.__Global.StringIsEmpty(_.fAddress)) {
                _.FRawMode = true;
            }

        }
        public TElMailAddress() : base() {
            this.fAlias = "";
            this.fAddress = "";
            this.FComments = "";
            this.FRawMode = false;
        }
        public TElMailAddress(string AAlias, string AAddress) : this() {
            TElMailAddress _ = this;
            _.SetAddress(AAddress);
            if (SBStrUtils.__Global.StringIsEmpty(_.fAlias) || !SBStrUtils.__Global.StringIsEmpty(AAlias)) {
                _.fAlias = AAlias;
            }
        }
        public override void Destroy() {
            SBUtils.__Global.ReleaseString(ref fAddress);
            SBUtils.__Global.ReleaseString(ref fAlias);
            SBUtils.__Global.ReleaseString(ref FComments);
            base.Destroy();
        }
        public void Clear() {
            TElMailAddress _ = this;
            _.fAddress = SBStrUtils.__Global.EmptyString;
            _.fAlias = SBStrUtils.__Global.EmptyString;
            _.FComments = SBStrUtils.__Global.EmptyString;
            _.FRawMode = false;
        }
        /// <summary>
        /// Strings are immutable, so sharing the references gives an independent copy; no parsing
        /// runs, and RawMode is copied as it stands.
        /// </summary>
        public TElMailAddress Clone() {
            TElMailAddress result = new TElMailAddress();
            TElMailAddress _ = this;
            TElMailAddress _Result = result;
            _Result.fAddress = _.fAddress;
            _Result.fAlias = _.fAlias;
            _Result.FComments = _.FComments;
            _Result.FRawMode = _.FRawMode;
            return result;
        }
        /// <summary>
        /// A null field counts as empty here, as it does in IsAlias.
        /// </summary>
        public bool IsAddress() {
            string tmpStrOp1 = fAddress;
            int tmpStrLen1 = tmpStrOp1?.Length ?? 0;
            bool result = tmpStrLen1 > 0;
            return result;
        }
        public bool IsAlias() {
            string tmpStrOp1 = fAlias;
            int tmpStrLen1 = tmpStrOp1?.Length ?? 0;
            bool result = tmpStrLen1 > 0;
            return result;
        }
        public string Alias {
            get {
                return fAlias;
            }
            // Stores the value unparsed. A later Address assignment overwrites it, so set Address
            // before Alias.
            set {
                fAlias = value;
            }
        }
        public string Address {
            get {
                return fAddress;
            }
            // Reparses as SetAddress does, which replaces or clears any alias set earlier.
            set {
                TElMailAddress _ = this;
                _.SetAddress(value);
            }
        }
        public string Comments {
            get {
                return FComments;
            }
            set {
                FComments = value;
            }
        }
        public bool RawMode {
            get {
                return FRawMode;
            }
            // Changes only the flag; the address and alias are not reparsed.
            set {
                TElMailAddress _ = this;
                _.FRawMode = value;
            }
        }
    }
}
