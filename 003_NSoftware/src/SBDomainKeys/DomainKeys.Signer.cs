/*
 * Produces a DKIM-Signature header for a mail message from a raw RSA private key. Callers set the
 * algorithms, canonicalization, header list and key, then pass the header through ProcessHeader
 * (followed by ProcessBodyLine for each body line) or pass the whole text through ProcessMessage,
 * and finally call Sign. Header text and body text go to separate running hash objects through
 * AddHash. Sign then appends the signature header itself to the header hash and signs the result.
 * FState enforces the order: properties that shape hashing can only change in the header stage,
 * and Sign, GetHash and ProcessBodyLine need the body stage.
 */
using System;
using System.Text;

using SBCryptoProv;
using SBHashFunction;
using SBMath;
using SBMIME;
using SBMIMEEnc;
using SBRSA;
using SBStrUtils;
using SBStringList;
using SBUtils;

namespace SBDomainKeys
{
    /// <summary>
    /// Methods return integer status codes rather than throwing. Only the guarded property setters
    /// throw, raising EElDomainKeysError.
    /// </summary>
    public class TElDomainKeysSigner : TElDomainKeysClass
    {
        // Properties.
        protected internal short FHCanonicalization;
        /// <summary>
        /// Each canonicalization value selects the simple or relaxed handling and also indexes
        /// CanonName in Sign, so only the values 0 and 1 can be formatted.
        /// </summary>
        protected internal short FBCanonicalization;
        /// <summary>
        /// FHashSHA1 and FHashSHA256 receive header text and the signature header, and their digest
        /// is what gets RSA-signed.
        /// </summary>
        protected internal TElHashFunction FHashSHA1;
        protected internal TElHashFunction FHashSHA256;
        /// <summary>
        /// The _L instances receive body bytes only. Sign finishes them to produce the bh= value.
        /// </summary>
        protected internal TElHashFunction FHashSHA1_L;
        protected internal TElHashFunction FHashSHA256_L;
        protected internal short FDigestAlgorithm;
        protected internal string FDomain;
        protected internal string FUserIdentity;
        /// <summary>
        /// Counts empty body lines seen by ProcessBodyLine that have not been hashed yet. They are
        /// written out only when a later non-empty line arrives, so trailing empty lines never
        /// reach the body hash.
        /// </summary>
        protected internal int FEmptyLines;
        /// <summary>
        /// Names of the header fields to sign, in the order they are hashed and listed in h=.
        /// </summary>
        protected internal TElStringList FHeaderFields;
        /// <summary>
        /// The modulus and the private exponent used by SBRSA Sign. Both must be non-empty before
        /// Sign will proceed.
        /// </summary>
        protected internal byte[] FKeyModulus;
        protected internal byte[] FKeyExponent;
        protected internal short FQueryType;
        protected internal string FSelector;
        protected internal short FSignatureAlgorithm;
        /// <summary>
        /// dksHeaders until a header has been parsed and hashed without error, then dksBody. Reset
        /// is the only way back.
        /// </summary>
        protected internal TSBDomainKeysSignerState FState;
        /// <summary>
        /// The decimal text that BodyHashLimit last accepted. It is written into the l= tag.
        /// </summary>
        protected internal string FBodyHashLimitString;
        /// <summary>
        /// Number of body bytes to hash. Zero means no limit, as every LNull check treats it.
        /// </summary>
        protected internal TLInt FBodyHashLimit;
        /// <summary>
        /// Body bytes already passed to the hash under the limit. It only grows, and stops growing
        /// once it equals FBodyHashLimit.
        /// </summary>
        protected internal TLInt FBodyHashDone;
        protected internal DateTime FSignatureExpiration;
        /// <summary>
        /// When set, Sign also emits a z= tag with copies of the signed field values.
        /// </summary>
        protected internal bool FCopiedFields;
        /// <summary>
        /// Parsed form of the last header, kept so that Sign can look up field bodies for z=.
        /// ParseAddresses is switched off, and addresses are parsed separately in ParseHeader.
        /// </summary>
        protected internal TElMessageHeader FParsedHeader;

        // and correspondent access methods.

        protected internal string GetBodyHashLimit()
        {
            // Returns the stored text, not FBodyHashLimit itself. Empty input to the setter leaves
            // both unchanged.
            return FBodyHashLimitString;
        }

        protected internal void SetBodyHashLimit(string Data)
        {
            // Empty input keeps the previous limit and the previous count of hashed bytes.
            if (SBStrUtils.__Global.StringIsEmpty(Data))
            {
                return;
            }
            // Both counters are zeroed before validation. Setting a limit mid-body therefore
            // restarts the count, and a rejected string leaves the limit at zero, meaning no
            // limit, with the text "0".
            SBMath.__Global.LInit(ref FBodyHashDone, "0");
            SBMath.__Global.LInit(ref FBodyHashLimit, "0");

            FBodyHashLimitString = "0";

            // Any character outside '0'..'9' ends the method here, with the zeroed state just set.
            for (int i = 0; i <= (Data.Length) - 1; i++)
            {
                // ASCII 0 = 48 decimal, 9 = 57.
                if ((Data[i] < 48) || (Data[i] > 57))
                {
                    return;
                }
            }
            string tempData = Data;
            TLInt digit;
            TLInt tempLInt;
            SBMath.__Global.LCreate(out digit);
            SBMath.__Global.LCreate(out tempLInt);
            try
            {
                // LInit takes hexadecimal text, as the DecToHex calls that feed it elsewhere show.
                // "A" is therefore ten, and each decimal digit is also a valid hex digit. Each
                // pass computes limit = limit*10 + digit, so "125" gives ((0*10+1)*10+2)*10+5 =
                // 125.
                while (!SBStrUtils.__Global.StringIsEmpty(tempData))
                {
                    SBMath.__Global.LInit(ref digit, "A");
                    SBMath.__Global.LMult(FBodyHashLimit, digit, ref tempLInt);
                    SBMath.__Global.LInit(ref digit, SBStrUtils.__Global.StringSubstring(tempData, 0, 1));
                    SBMath.__Global.LAdd(tempLInt, digit, ref FBodyHashLimit);
                    tempData = SBStrUtils.__Global.StringSubstring(tempData, 1);
                }
            }
            finally
            {
                SBMath.__Global.LDestroy(ref digit);
                SBMath.__Global.LDestroy(ref tempLInt);
            }
            // The text is stored only after the whole string has been converted.
            FBodyHashLimitString = Data;
        }

        /// <summary>
        /// Changing either canonicalization after the header has been hashed would make the header
        /// and body hashes disagree with the c= tag. Assigning the current value is allowed in any
        /// state.
        /// </summary>
        protected internal void SetHeaderCanonicalization(short Value)
        {
            if (FHCanonicalization != Value)
            {
                if (FState != TSBDomainKeysSignerState.dksHeaders)
                {
                    throw new EElDomainKeysError("Cannot change property value in the current state");
                }
                FHCanonicalization = Value;
            }
        }

        protected internal void SetBodyCanonicalization(short Value)
        {
            if (FBCanonicalization != Value)
            {
                if (FState != TSBDomainKeysSignerState.dksHeaders)
                {
                    throw new EElDomainKeysError("Cannot change property value in the current state");
                }
                FBCanonicalization = Value;
            }
        }
        
        /// <summary>
        /// The digest algorithm chooses which hash pair AddHash feeds, so it cannot change once
        /// data has been hashed.
        /// </summary>
        protected internal void SetDigestAlgorithm(short Value)
        {
            if (FDigestAlgorithm != Value)
            {
                if (FState != TSBDomainKeysSignerState.dksHeaders)
                {
                    throw new EElDomainKeysError("Cannot change property value in the current state");
                }
                FDigestAlgorithm = Value;
            }
        }

        /// <summary>
        /// Unlike the other guarded setters, there is no equality check, so any assignment outside
        /// the header stage throws. The list's contents are copied into FHeaderFields rather than
        /// the reference being kept.
        /// </summary>
        protected internal void SetHeaderFields(TElStringList Value)
        {
            if (FState != TSBDomainKeysSignerState.dksHeaders)
            {
                throw new EElDomainKeysError("Cannot change property value in the current state");
            }
            FHeaderFields.Assign(Value);
        }

        /// <summary>
        /// Query type and selector only affect the tag text that Sign builds, so they can change in
        /// any state. FQueryType indexes QueryName, whose only entry is at 0.
        /// </summary>
        protected internal void SetQueryType(short Value)
        {
            if (FQueryType != Value)
            {
                FQueryType = Value;
            }
        }

        protected internal void SetSelector(string Value)
        {
            FSelector = Value;
        }

        /// <summary>
        /// The value indexes the single-row SignName table in Sign, so only 0 formats without an
        /// index error.
        /// </summary>
        protected internal void SetSignatureAlgorithm(short Value)
        {
            if (FSignatureAlgorithm != Value)
            {
                FSignatureAlgorithm = Value;
            }
        }

        // Other methods.

        protected bool HashBody(string Body)
        {
            // Hashes a whole body string line by line into the body hash. Unlike ProcessBodyLine,
            // lines are hashed as given, with no whitespace removal and no deferral of empty
            // lines. Every line, including trailing empty ones, gets CRLF appended.
            int i, Size;
            bool HashEmptyLines = false;
            StringBuilder line;
            byte[] Data;
            TLInt realSize;

            SBMath.__Global.LCreate(out realSize);
            TElStringList BodyParts = new TElStringList();
            try
            {
                BodyParts.Text = Body;
                i = 0;
                while (i <= (BodyParts.Count - 1))
                {
                    line = new StringBuilder(BodyParts[i]);
                    // Runs once, at the first non-empty line, and only records that such a line
                    // has been seen.
                    if ((line.Length > 0) && (!HashEmptyLines))
                    {
                        HashEmptyLines = true;
                    }
                    line.Append("\r\n");
                    i++;
                    Data = SBUtils.__Global.BytesOfString(line.ToString());
                    Size = Data.Length;
                    // The limit clamp works like ProcessBodyLine's. For example, with limit 100,
                    // done 95 and a 10-byte line, 95+10 > 100, so Size becomes 100-95 = 5 and done
                    // becomes 100. Every later line then clamps to 0 bytes.
                    if (!SBMath.__Global.LNull(FBodyHashLimit))
                    {
                        SBMath.__Global.LInit(ref realSize, SBMath.__Global.DecToHex((uint)Size));
                        SBMath.__Global.LAdd(realSize, FBodyHashDone, ref realSize);
                        if (SBMath.__Global.LGreater(realSize, FBodyHashLimit))
                        {
                            SBMath.__Global.LSub(FBodyHashLimit, FBodyHashDone, ref realSize);
                            Size = __Global.HexToInt(SBMath.__Global.LToStr(realSize));
                        }
                        SBMath.__Global.LInit(ref realSize, SBMath.__Global.DecToHex((uint)Size));
                        SBMath.__Global.LAdd(realSize, FBodyHashDone, ref FBodyHashDone);
                    }
                    // Truncates the line's bytes to the clamped size. Without a limit, Size is
                    // unchanged.
                    SBUtils.__Global.SetLength(ref Data, Size);
                    AddHash(Data, true);
                }
                return true;
            }
            finally
            {
                object tempBodyParts = BodyParts;
                SBUtils.__Global.FreeAndNil(ref tempBodyParts);
                BodyParts = (TElStringList)tempBodyParts;
                SBMath.__Global.LDestroy(ref realSize);
            }
        }

        /// <summary>
        /// Feeds a single CRLF into the body hash or the header hash, as chosen by the caller.
        /// </summary>
        protected void HashEmptyLine(bool BodyHash)
        {
            AddHash((byte[])SBConstants.__Global.CRLFByteArray, BodyHash);
        }

        /// <summary>
        /// Splits the header text into lines and hands them to the list overload, which does the
        /// unfolding and selection.
        /// </summary>
        protected void HashHeader(string Header)
        {
            TElStringList Result = new TElStringList();
            try
            {
                Result.Text = Header;
                HashHeader(Result);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Hashes only the fields named in FHeaderFields, in that list's order, into the header
        /// hash. It works on a copy of the list, so the caller's list is not modified.
        /// </summary>
        protected void HashHeader(TElStringList Header)
        {
            int i, j;
            char ch;
            string tempString, tempString1;

            TElStringList Result = new TElStringList();
            try
            {
                Result.Assign(Header);
                // Remove folding.
                for (i = 1, j = 0; i < Result.Count; j++, i++)
                {
                    // Joins continuation lines (starting with tab or space) onto the field line
                    // above, putting back the CRLF that the split removed. The last line is
                    // merged as well.
                    while ((i < Result.Count) && (!SBStrUtils.__Global.StringIsEmpty(Result[i])))
                    {
                        // A non-empty line that does not start with a tab or space begins a new
                        // field, so merging stops. An empty line also stops merging.
                        ch = Result[i][0];
                        if ((ch != '\t') && (ch != ' '))
                        {
                            break;
                        }
                        Result[j] = Result[j] + "\r\n" + Result[i];
                        Result.RemoveAt(i);
                    }
                }
                // Wsp isn't allowed in header fields, so we remove WSP surroundings from the fields names.
                for (j = 0; j <= (FHeaderFields.Count - 1); j++)
                {
                    // The configured name plus a colon is compared with the start of each unfolded
                    // line, so "Subject" matches "Subject: hi" but not "Subject-X:".
                    tempString1 = SBStrUtils.__Global.StringTrim(FHeaderFields[j]) + ":";
                    // The search runs bottom-up, so the last occurrence of a field is hashed
                    // first. Removing the matched line means a name listed twice picks the next
                    // earlier occurrence on its second turn. A name with no match adds nothing.
                    for (i = Result.Count - 1; i >= 0; i--)
                    {
                        tempString = Result[i];
                        if (string.Compare(tempString1, 0, tempString, 0, tempString1.Length, SBConstants.__Global.BoolStringCompareOption[1]) == 0)
                        {
                            // Simple mode hashes the field exactly as unfolded, including its
                            // inner CRLFs, plus a closing CRLF.
                            if (FHCanonicalization == __Global.SB_DOMAINKEYS_CANONICALIZATION_SIMPLE)
                            {
                                tempString = tempString + "\r\n";
                            }
                            else
                            {
                                // Relaxed mode rebuilds the field as the configured name in lower
                                // case with a colon, followed by the value with leading whitespace
                                // trimmed and passed through RemoveWhiteSpaces.
                                tempString = SBStrUtils.__Global.StringToLower(tempString1) +
                                    __Global.RemoveWhiteSpaces(SBStrUtils.__Global.StringTrimStart(SBStrUtils.__Global.StringSubstring(tempString, tempString1.Length, tempString.Length))) + "\r\n";
                            }
                            AddHash(SBUtils.__Global.BytesOfString(tempString), false);
                            Result.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
            finally
            {
                object tempResult = Result;
                SBUtils.__Global.FreeAndNil(ref tempResult);
                Result = (TElStringList)tempResult;
            }
        }

        /// <summary>
        /// Parses the header and sets FDomain from the Sender address, or from the From address
        /// when Sender is absent. It returns 0 on success, 2 when the header or an address list
        /// cannot be parsed, 4 for an empty Sender, 5 for more than one Sender address, 6 for an
        /// address without '@', and 7 for a missing or empty From.
        /// </summary>
        protected int ParseHeader(TElStringList Header)
        {
            TElMessageHeaderField Field;
            TElMailAddressList Addr;
            int p;
            string tempString;
            int returnFunc;

            try
            {
                tempString = "us-ascii";
                if (FParsedHeader.Parse(SBUtils.__Global.AnsiStringOfString(Header.Text), ref tempString, false) != 0)
                {
                    returnFunc = 2;
                    return returnFunc;
                }
                // Sender takes precedence. When present it must hold exactly one address, and From
                // is then not consulted at all.
                Field = FParsedHeader.GetField("Sender", 0);
                if (Field != null)
                {
                    Addr = new TElMailAddressList();
                    try
                    {
                        if (Addr.Parse(Field.Body) != 0)
                        {
                            returnFunc = 2;
                            return returnFunc;
                        }
                        if (Addr.Count == 0)
                        {
                            returnFunc = 4;
                            return returnFunc;
                        }
                        if (Addr.Count > 1)
                        {
                            returnFunc = 5;
                            return returnFunc;
                        }
                        FDomain = Addr.GetAddress(0).Address;
                        p = SBStrUtils.__Global.StringIndexOf(FDomain, '@');
                        if (p >= 0)
                        {
                            // The domain is everything after the first '@' of the address.
                            FDomain = FDomain.Substring(p + 1);
                        }
                        else
                        {
                            returnFunc = 6;
                            return returnFunc;
                        }
                        // We have Sender, return now
                    }
                    finally
                    {
                        object tempAddr = Addr;
                        SBUtils.__Global.FreeAndNil(ref tempAddr);
                        Addr = (TElMailAddressList)tempAddr;
                    }
                }
                else
                {
                    // From may list several addresses. Only the first one supplies the domain.
                    Field = FParsedHeader.GetField("From", 0);
                    if (Field == null)
                    {
                        returnFunc = 7;
                        return returnFunc;
                    }
                    Addr = new TElMailAddressList();
                    try
                    {
                        if (Addr.Parse(Field.Body) != 0)
                        {
                            returnFunc = 2;
                            return returnFunc;
                        }
                        if (Addr.Count == 0)
                        {
                            returnFunc = 7;
                            return returnFunc;
                        }
                        FDomain = Addr.GetAddress(0).Address;
                        p = SBStrUtils.__Global.StringIndexOf(FDomain, '@');
                        if (p >= 0)
                        {
                            FDomain = FDomain.Substring(p + 1);
                        }
                        else
                        {
                            returnFunc = 6;
                            return returnFunc;
                        }
                    }
                    finally
                    {
                        object tempAddr = Addr;
                        SBUtils.__Global.FreeAndNil(ref tempAddr);
                        Addr = (TElMailAddressList)tempAddr;
                    }
                }

            }
            finally
            {
            }
            returnFunc = 0;
            return returnFunc;
        }

        /// <summary>
        /// The two pairs of hash objects share one digest type per pair. The plain ones are for
        /// header data and the _L ones for body data, and AddHash chooses between them. Reset then
        /// sets all defaults and the header stage.
        /// </summary>
        public TElDomainKeysSigner()
            : base()
        {
            FHeaderFields = new TElStringList();
            SBMath.__Global.LCreate(out FBodyHashLimit);
            SBMath.__Global.LCreate(out FBodyHashDone);
            FParsedHeader = new TElMessageHeader();
            FParsedHeader.ParseAddresses = false;
            FHashSHA1 = new TElHashFunction(28929, (TElCustomCryptoProvider)null);
            FHashSHA1_L = new TElHashFunction(28929, (TElCustomCryptoProvider)null);
            FHashSHA256 = new TElHashFunction(28932, (TElCustomCryptoProvider)null);
            FHashSHA256_L = new TElHashFunction(28932, (TElCustomCryptoProvider)null);
            Reset();
        }

        /// <summary>
        /// Reset runs first so the key arrays are released and the hash objects are reset before
        /// they are freed.
        /// </summary>
        public override void Destroy()
        {
            Reset();
            SBMath.__Global.LDestroy(ref FBodyHashLimit);
            SBMath.__Global.LDestroy(ref FBodyHashDone);
            object tempHeaderFields = FHeaderFields;
            SBUtils.__Global.FreeAndNil(ref tempHeaderFields);
            FHeaderFields = (TElStringList)tempHeaderFields;
            object tempParsedHeader = FParsedHeader;
            SBUtils.__Global.FreeAndNil(ref tempParsedHeader);
            FParsedHeader = (TElMessageHeader)tempParsedHeader;
            SBUtils.__Global.ReleaseString(ref FDomain);
            SBUtils.__Global.ReleaseString(ref FSelector);
            SBUtils.__Global.ReleaseString(ref FUserIdentity);
            object tempHashSHA1 = FHashSHA1;
            SBUtils.__Global.FreeAndNil(ref tempHashSHA1);
            FHashSHA1 = (TElHashFunction)tempHashSHA1;
            object tempHashSHA256 = FHashSHA256;
            SBUtils.__Global.FreeAndNil(ref tempHashSHA256);
            FHashSHA256 = (TElHashFunction)tempHashSHA256;
            object tempHashSHA1_L = FHashSHA1_L;
            SBUtils.__Global.FreeAndNil(ref tempHashSHA1_L);
            FHashSHA1_L = (TElHashFunction)tempHashSHA1_L;
            object tempHashSHA256_L = FHashSHA256_L;
            SBUtils.__Global.FreeAndNil(ref tempHashSHA256_L);
            FHashSHA256_L = (TElHashFunction)tempHashSHA256_L;
            base.Destroy();
        }

        /// <summary>
        /// Values of FDigestAlgorithm other than the two handled cases match no branch, so the data
        /// is not hashed anywhere.
        /// </summary>
        public void AddHash(byte[] Data, bool BodyHash)
        {
            switch (FDigestAlgorithm)
            {
                case __Global.SB_DOMAINKEYS_DIGEST_SHA1:
                    {
                        if (BodyHash)
                        {
                            FHashSHA1_L.Update(Data);
                        }
                        else
                        {
                            FHashSHA1.Update(Data);
                        }
                        break;
                    }
                case __Global.SB_DOMAINKEYS_DIGEST_SHA256:
                    {
                        if (BodyHash)
                        {
                            FHashSHA256_L.Update(Data);
                        }
                        else
                        {
                            FHashSHA256.Update(Data);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Returns canonicalized body text without hashing it. Empty lines are counted and written
        /// out only before the next non-empty line, so ["a","","","b","",""] gives
        /// "a\r\n\r\n\r\nb\r\n" and an all-empty list gives "".
        /// </summary>
        public string CanonicalizeBody(TElStringList Body)
        {
            int i, j, blanks;
            StringBuilder temp;
            string resultString, tempString;

            resultString = SBStrUtils.__Global.EmptyString;
            blanks = 0;
            temp = new StringBuilder();
            for (i = 0; i <= (Body.Count - 1); i++)
            {
                tempString = Body[i];
                // In relaxed mode RemoveWhiteSpaces runs before the emptiness test, so a line it
                // reduces to nothing counts as empty.
                if (FBCanonicalization != __Global.SB_DOMAINKEYS_CANONICALIZATION_SIMPLE)
                {
                    tempString = __Global.RemoveWhiteSpaces(tempString);
                }
                if (SBStrUtils.__Global.StringIsEmpty(tempString))
                {
                    blanks++;
                    continue;
                }
                for (j = blanks - 1; j >= 0; j--)
                {
                    temp.Append("\r\n");
                }
                blanks = 0;
                temp.Append(tempString);
                temp.Append("\r\n");
            }
            resultString = temp.ToString();
            object tempBuilder = temp;
            SBUtils.__Global.FreeAndNil(ref tempBuilder);
            temp = (StringBuilder)tempBuilder;
            return resultString;
        }

        /// <summary>
        /// Simple mode returns the joined lines unchanged. Relaxed mode joins continuation lines
        /// onto their field without a separator, passes each field through RemoveWhiteSpaces and a
        /// leading trim, and ends each one with CRLF. Unlike HashHeader, field names keep their
        /// case here and every field is kept.
        /// </summary>
        public string CanonicalizeHeader(TElStringList Header)
        {
            int i;
            char ch;
            StringBuilder Result, tempStr;
        
            string returnString;

            if (FHCanonicalization == __Global.SB_DOMAINKEYS_CANONICALIZATION_SIMPLE)
            {
                returnString = Header.Text;
                return returnString;
            }

            i = 0;

            Result = new StringBuilder();
            tempStr = new StringBuilder();
            while (i <= (Header.Count - 1))
            {
                tempStr.Append(Header[i]);
                i++;
                while ((i <= (Header.Count - 1)) && (!SBStrUtils.__Global.StringIsEmpty(Header[i])))
                {
                    ch = Header[i][0];
                    if ((ch != '\t') && (ch != ' '))
                    {
                        break;
                    }
                    tempStr.Append(Header[i]);
                    i++;
                }
                Result.Append(SBStrUtils.__Global.StringTrimStart(__Global.RemoveWhiteSpaces(tempStr.ToString())));
                // Clearing the builder's length reuses it for the next field instead of allocating
                // a new one.
                tempStr.Length = 0;
                Result.Append("\r\n");
            }
            returnString = Result.ToString();
            object tempBuilder = Result;
            SBUtils.__Global.FreeAndNil(ref tempBuilder);
            Result = (StringBuilder)tempBuilder;
            tempBuilder = tempStr;
            SBUtils.__Global.FreeAndNil(ref tempBuilder);
            tempStr = (StringBuilder)tempBuilder;
            return returnString;
        }

        /// <summary>
        /// Releases both key arrays. Sign returns 8 until a new key is set.
        /// </summary>
        public void ClearPrivateKey()
        {
            SBUtils.__Global.ReleaseArray(ref FKeyModulus);
            SBUtils.__Global.ReleaseArray(ref FKeyExponent);
        }

        /// <summary>
        /// Returns 1 outside the body stage and 10 for an unknown algorithm, leaving Hash empty in
        /// both cases. AddHash fills only the pair chosen by DigestAlgorithm, so only that
        /// HashAlgorithm yields a digest of the processed data.
        /// </summary>
        public int GetHash(short HashAlgorithm, bool BodyHash, out byte[] Hash)
        {
            Hash = SBUtils.__Global.EmptyArray();
            int returnValue;
            if (FState != TSBDomainKeysSignerState.dksBody)
            {
                returnValue = 1;
            }
            else
            {
                switch (HashAlgorithm)
                {
                    case __Global.SB_DOMAINKEYS_DIGEST_SHA1:
                        {
                            if (BodyHash)
                            {
                                Hash = FHashSHA1_L.Finish();
                            }
                            else
                            {
                                Hash = FHashSHA1.Finish();
                            }
                            returnValue = 0;
                            break;
                        }
                    case __Global.SB_DOMAINKEYS_DIGEST_SHA256:
                        {
                            if (BodyHash)
                            {
                                Hash = FHashSHA256_L.Finish();
                            }
                            else
                            {
                                Hash = FHashSHA256.Finish();
                            }
                            returnValue = 0;
                            break;
                        }
                    default:
                        {
                            returnValue = 10;
                            break;
                        }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Returns 1 outside the header stage, 2 for a null list, 3 for an empty list, and
        /// otherwise ParseHeader's code. Only success hashes the header and moves to the body
        /// stage, so a failed call can be retried with another header.
        /// </summary>
        public int ProcessHeader(TElStringList Header)
        {
            int rc;
            if (FState != TSBDomainKeysSignerState.dksHeaders)
            {
                rc = 1;
                return rc;
            }
            if (Header == null)
            {
                rc = 2;
                return rc;
            }
            if (Header.Count == 0)
            {
                rc = 3;
                return rc;
            }
            FState = TSBDomainKeysSignerState.dksHeaders;
            rc = ParseHeader(Header);
            if (rc == 0)
            {
                HashHeader(Header);
                FState = TSBDomainKeysSignerState.dksBody;
            }
            return rc;
        }

        /// <summary>
        /// Hashes one body line without its line ending. Returns 1 outside the body stage and 0
        /// otherwise.
        /// </summary>
        public int ProcessBodyLine(string S)
        {
            int rc;
            StringBuilder Buffer, temp;
            byte[] Data = null;
            TLInt Size;

            if (FState != TSBDomainKeysSignerState.dksBody)
            {
                rc = 1;
                return rc;
            }
            int iSize;
            SBMath.__Global.LCreate(out Size);
            // In relaxed mode the line goes through RemoveWhiteSpaces first, so a line it empties
            // is treated as an empty line.
            if (FBCanonicalization != __Global.SB_DOMAINKEYS_CANONICALIZATION_SIMPLE)
            {
                Buffer = new StringBuilder(__Global.RemoveWhiteSpaces(S));
            }
            else
            {
                Buffer = new StringBuilder(S);
            }
            SBUtils.__Global.SetLength(ref Data, 0);
            // An empty line is only counted here, because whether it is hashed depends on a
            // non-empty line coming later.
            if (Buffer.Length == 0)
            {
                FEmptyLines++;
                rc = 0;
            }
            else
            {
                // Pending empty lines are written out as one CRLF each, ahead of the current line
                // and under the same limit clamp. For example, with limit 10 and nothing hashed
                // yet, two pending lines add 4 bytes, making done 4. A following "abcdefgh" plus
                // CRLF is 10 bytes, 4+10 > 10, so only 6 bytes ("abcdef") are hashed and done
                // becomes 10.
                if (FEmptyLines > 0)
                {
                    temp = new StringBuilder();
                    while (FEmptyLines > 0)
                    {
                        temp.Append("\r\n");
                        FEmptyLines--;
                    }
                    Data = SBUtils.__Global.BytesOfString(temp.ToString());
                    iSize = Data.Length;
                    if (!SBMath.__Global.LNull(FBodyHashLimit))
                    {
                        SBMath.__Global.LInit(ref Size, SBMath.__Global.DecToHex((uint)iSize));
                        SBMath.__Global.LAdd(Size, FBodyHashDone, ref Size);
                        if (SBMath.__Global.LGreater(Size, FBodyHashLimit))
                        {
                            SBMath.__Global.LSub(FBodyHashLimit, FBodyHashDone, ref Size);
                            iSize = __Global.HexToInt(SBMath.__Global.LToStr(Size));
                        }
                        SBMath.__Global.LInit(ref Size, SBMath.__Global.DecToHex((uint)iSize));
                        SBMath.__Global.LAdd(FBodyHashDone, Size, ref FBodyHashDone);
                        SBUtils.__Global.SetLength(ref Data, iSize);
                    }
                    AddHash(Data, true);
                }
                // The line's own CRLF counts toward the limit and can be cut off by it.
                Buffer.Append("\r\n");
                Data = SBUtils.__Global.BytesOfString(Buffer.ToString());
                iSize = Data.Length;
                if (!SBMath.__Global.LNull(FBodyHashLimit))
                {
                    SBMath.__Global.LInit(ref Size, SBMath.__Global.DecToHex((uint)iSize));
                    SBMath.__Global.LAdd(Size, FBodyHashDone, ref Size);
                    if (SBMath.__Global.LGreater(Size, FBodyHashLimit))
                    {
                        SBMath.__Global.LSub(FBodyHashLimit, FBodyHashDone, ref Size);
                        iSize = __Global.HexToInt(SBMath.__Global.LToStr(Size));
                    }
                    SBMath.__Global.LInit(ref Size, SBMath.__Global.DecToHex((uint)iSize));
                    SBMath.__Global.LAdd(FBodyHashDone, Size, ref FBodyHashDone);
                }
                SBUtils.__Global.SetLength(ref Data, iSize);
                AddHash(Data, true);
                rc = 0;
            }
            SBMath.__Global.LDestroy(ref Size);
            return rc;
        }

        /// <summary>
        /// Splits the text at the first blank line, which is tried as CRLF CRLF and then as LF LF.
        /// It hashes the header portion and, if text follows the separator, the body through
        /// HashBody. Returns 1 outside the header stage, and otherwise ParseHeader's code.
        /// </summary>
        public int ProcessMessage(string MessageText)
        {
            int l, returnValue;
            string Body = null;
            string Header = null;
            TElStringList HeaderList;

            if (FState != TSBDomainKeysSignerState.dksHeaders)
            {
                returnValue = 1;
                return returnValue;
            }
            FState = TSBDomainKeysSignerState.dksHeaders;
            l = SBStrUtils.__Global.StringIndexOf(MessageText, "\r\n\r\n");
            int tempLength = 4;
            if (l < 0)
            {
                l = SBStrUtils.__Global.StringIndexOf(MessageText, "\n\n");
                tempLength = 2;
            }
            HeaderList = new TElStringList();
            // The header portion stops before the separator, and the body starts right after it,
            // whose length tempLength holds.
            Header = SBStrUtils.__Global.StringSubstring(MessageText, 0, l);
            HeaderList.Text = Header;
            returnValue = ParseHeader(HeaderList);
            if (returnValue == 0)
            {
                Body = SBStrUtils.__Global.StringSubstring(MessageText, l + tempLength, MessageText.Length);
                HashHeader(Header);
                FState = TSBDomainKeysSignerState.dksBody;
                // An empty body moves to the body stage without hashing any body bytes.
                if ((Body != null) && (Body.Length > 0))
                {
                    HashBody(Body);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Restores defaults: simple/simple canonicalization, SHA-1 digest, the RSA-SHA1 algorithm,
        /// no key, no header fields, no limit, no expiration and the header stage. FQueryType and
        /// FBodyHashLimitString are not touched here.
        /// </summary>
        public void Reset()
        {
            FHCanonicalization = __Global.SB_DOMAINKEYS_CANONICALIZATION_SIMPLE;
            FBCanonicalization = __Global.SB_DOMAINKEYS_CANONICALIZATION_SIMPLE;
            FDigestAlgorithm = __Global.SB_DOMAINKEYS_DIGEST_SHA1;
            FDomain = SBStrUtils.__Global.EmptyString;
            FUserIdentity = SBStrUtils.__Global.EmptyString;
            FEmptyLines = 0;
            FHeaderFields.Clear();
            ClearPrivateKey();
            FSelector = SBStrUtils.__Global.EmptyString;
            FSignatureAlgorithm = __Global.SB_DOMAINKEYS_ALGORITHM_RSASHA1;
            FHashSHA1.Reset();
            FHashSHA256.Reset();
            FHashSHA1_L.Reset();
            FHashSHA256_L.Reset();
            FState = TSBDomainKeysSignerState.dksHeaders;
            SBMath.__Global.LInit(ref FBodyHashLimit, "0");
            SBMath.__Global.LInit(ref FBodyHashDone, "0");
            FSignatureExpiration = SBUtils.__Global.EmptyDateTime();
            FCopiedFields = false;
            FParsedHeader.Clear();
        }

        /// <summary>
        /// The old key is cleared before validation, so a false return leaves no key set. The
        /// arrays are stored as copies.
        /// </summary>
        public bool SetPrivateKey(byte[] Modulus, byte[] Exponent)
        {
            ClearPrivateKey();
            if ((Modulus == null) || (Exponent == null) || (Modulus.Length == 0) || (Exponent.Length == 0))
            {
                return false;
            }
            FKeyModulus = SBUtils.__Global.CloneArray(Modulus);
            FKeyExponent = SBUtils.__Global.CloneArray(Exponent);
            return true;
        }

        /// <summary>
        /// Calls DecodePrivateKey twice. The first call, with empty arrays, only reports the three
        /// sizes. The second fills arrays of those sizes. Only the modulus and private exponent are
        /// kept, and the public exponent is discarded.
        /// </summary>
        public bool SetPrivateKey(byte[] Buffer)
        {
            ClearPrivateKey();
            // Size calculation. DecodePrivateKey gives the modulus, then the public exponent,
            // then the private exponent.
            int ModulusSize, PrivateExponentSize, PublicExponentSize;
            ModulusSize = 0; PrivateExponentSize = 0; PublicExponentSize = 0;
            byte[] nilArray = SBUtils.__Global.EmptyArray();
            SBRSA.__Global.DecodePrivateKey(Buffer,
                ref nilArray, ref ModulusSize,
                ref nilArray, ref PublicExponentSize,
                ref nilArray, ref PrivateExponentSize);
            // A zero size from the sizing pass means the buffer could not be decoded, and no
            // arrays are allocated.
            if (ModulusSize <= 0 || PublicExponentSize <= 0 || PrivateExponentSize <= 0)
            {
                return false;
            }
            FKeyModulus = new byte[ModulusSize];
            FKeyExponent = new byte[PrivateExponentSize];
            byte[] PublicExponent = new byte[PublicExponentSize];
            if (!SBRSA.__Global.DecodePrivateKey(Buffer,
                ref FKeyModulus, ref ModulusSize,
                ref PublicExponent, ref PublicExponentSize,
                ref FKeyExponent, ref PrivateExponentSize))
            {
                ClearPrivateKey();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the DKIM-Signature header as lines in Signature and returns 0. It returns 1
        /// outside the body stage, 9 without a selector, 6 without a domain, 8 without a key, and
        /// 10 if encoding or RSA signing fails. Lines are added in order: tags, h=, z=, l=, bh=,
        /// t=/x=. The b= line is added last, after the earlier lines have been hashed.
        /// </summary>
        public int Sign(TElStringList Signature)
        {
            string[,] SignName = new string[,] { { "rsa-sha1", "rsa-sha256" } };
            string[] CanonName = new string[] { "simple", "relaxed" };
            string[] QueryName = new string[] { "dns/txt" };
            byte[] SHAHeader = new byte[] { 0x30, 0x21, 0x30, 0x09, 0x06, 0x05, 0x2b, 0x0e, 0x03, 0x02, 0x1a, 0x05, 0x00, 0x04, 0x14 };
            byte[] SHA256Header = new byte[] { 0x30, 0x31, 0x30, 0x0d, 0x06, 0x09, 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x01, 0x05, 0x00, 0x04, 0x20 };
            byte[] Digest = null;
            byte[] Output = null;
            int i, OutputSize, rc;
            string Header, tempString = null;
            byte[] Data = null;
            StringBuilder Value;
            string Value2 = null;
            string tempString1;

            byte[] Hash = null;
            byte[] EncodedData;
            int Size;

            SBUtils.__Global.CheckLicenseKey();
            if (FState != TSBDomainKeysSignerState.dksBody)
            {
                rc = 1;
                return rc;
            }
            if (SBStrUtils.__Global.StringIsEmpty(FSelector))
            {
                rc = 9;
                return rc;
            }
            if (SBStrUtils.__Global.StringIsEmpty(FDomain))
            {
                rc = 6;
                return rc;
            }
            if ((FKeyModulus == null) || (FKeyExponent == null) ||
                (FKeyModulus.Length == 0) || (FKeyExponent.Length == 0))
            {
                rc = 8;
                return rc;
            }

            // Clearing happens only after the checks, so an early return leaves the caller's list
            // as it was.
            Signature.Clear();

            // The short properties index these tables directly. SignName has one row, so
            // SignatureAlgorithm must be 0 and DigestAlgorithm 0 or 1. Canonicalizations take 0 or
            // 1, and QueryType takes only 0.
            Header = string.Format("DKIM-Signature: v=1; a={0}; c={1}/{2}; q={3};",
                SignName[FSignatureAlgorithm, FDigestAlgorithm],
                CanonName[FHCanonicalization],
                CanonName[FBCanonicalization],
                QueryName[FQueryType]);
            Signature.Add(Header);
            if (SBStrUtils.__Global.StringIsEmpty(FUserIdentity))
            {
                // The default identity is stored in FUserIdentity, so the UserIdentity property
                // reports it after signing.
                FUserIdentity = "@" + FDomain;
            }
            Header = string.Format("\ts={0}; d={1}; i={2};", FSelector, FDomain, FUserIdentity);
            Signature.Add(Header);
            if (FHeaderFields.Count > 0)
            {
                Value = new StringBuilder();
                Value2 = "";
                // The first name is lower-cased without trimming, and later names are trimmed,
                // lower-cased and joined with ':'. For example, ["From"," To "] gives "from:to".
                for (i = 0; i <= (FHeaderFields.Count - 1); i++)
                {
                    if (Value.Length > 0)
                    {
                        Value.Append(':');
                        Value.Append(__Global.LowerCase(FHeaderFields[i].Trim()));
                    }
                    else
                    {
                        Value = new StringBuilder(__Global.LowerCase(FHeaderFields[i]));
                    }
                    // Only the first occurrence of each field in the parsed header is copied.
                    // Fields that are not found are listed in h= but add nothing to z=.
                    TElMessageHeaderField firstField = FParsedHeader.GetField(SBStrUtils.__Global.StringTrim(FHeaderFields[i]), 0);
                    if (firstField != null)
                    {
                        int argLength = 1;
                        SBUtils.__Global.SetLength(ref tempString, 0);
                        SBMIMEEnc.__Global.EncodeQuotedPrintableBodyForHeader(firstField.Body, ref argLength, 0, ref tempString);
                        // '|' separates the copied values in z=, so a literal '|' inside a value
                        // is written as =7C.
                        tempString1 = tempString.Replace("|", "=7C");
                        if (Value2 != "")
                        {
                            Value2 = Value2 + "|" + tempString1;
                        }
                        else
                        {
                            Value2 = tempString1;
                        }
                    }
                }
                Header = string.Format("\th={0};", Value);
                Signature.Add(Header);
                if (FCopiedFields && (Value2 != null) && (Value2.Length > 0))
                {
                    Header = string.Format("\tz={0};", Value2);
                    Signature.Add(Header);
                }
            }
            // Now hash
            switch (FDigestAlgorithm)
            {
                // Finishing the body hash here means the body stage is over for this hash object.
                case __Global.SB_DOMAINKEYS_DIGEST_SHA1:
                    Hash = FHashSHA1_L.Finish();
                    break;
                case __Global.SB_DOMAINKEYS_DIGEST_SHA256:
                    Hash = FHashSHA256_L.Finish();
                    break;
            }
            // Base64Encode is called first with an empty buffer to learn the output size, then
            // again into a buffer of that size.
            Size = 0;
            EncodedData = SBUtils.__Global.EmptyArray();
            SBEncoding.__Global.Base64Encode(Hash, ref EncodedData, ref Size, false);
            SBUtils.__Global.SetLength(ref EncodedData, Size);
            if (!SBEncoding.__Global.Base64Encode(Hash, ref EncodedData, ref Size, false))
            {
                rc = 10;
                return rc;
            }
            SBUtils.__Global.SetLength(ref EncodedData, Size);
            SBUtils.__Global.ReleaseArray(ref Hash);

            // l= is written only when a non-zero limit was set. It carries the decimal text given
            // to BodyHashLimit.
            if (!SBMath.__Global.LNull(FBodyHashLimit))
            {
                Header = string.Format("\tl={0};", FBodyHashLimitString);
                Signature.Add(Header);
            }

            Header = string.Format("\tbh={0};", SBUtils.__Global.StringOfBytes(EncodedData));
            Signature.Add(Header);
            Header = string.Format("\tt={0};",
                __Global.GetSecondsCount(DateTime.UtcNow));
            if (!SBUtils.__Global.IsEmptyDateTime(FSignatureExpiration))
            {
                // x= goes on the same line as t=, directly after its semicolon.
                Header += string.Format("x={0};", __Global.GetSecondsCount(FSignatureExpiration));
            }
            Signature.Add(Header);

            // prepare for hashing
            tempString1 = "DKIM-Signature:";
            tempString = Signature[0] + "\r\n";
            if (FHCanonicalization != __Global.SB_DOMAINKEYS_CANONICALIZATION_SIMPLE)
            {
                // Relaxed mode lower-cases the field name and skips the one character after the
                // colon before trimming and whitespace removal.
                tempString = SBStrUtils.__Global.StringToLower(tempString1) + __Global.RemoveWhiteSpaces(SBStrUtils.__Global.StringTrimStart(SBStrUtils.__Global.StringSubstring(tempString, tempString1.Length + 1, tempString.Length)));
            }
            // In simple mode the lines are joined with CRLF, keeping their leading tabs as
            // folding. In relaxed mode each later line is trimmed and joined to the previous one
            // with a single space.
            for (i = 1; i <= (Signature.Count - 1); i++)
            {
                tempString1 = Signature[i] + "\r\n";
                if (FHCanonicalization != __Global.SB_DOMAINKEYS_CANONICALIZATION_SIMPLE)
                {
                    tempString1 = SBStrUtils.__Global.StringTrimStart(__Global.RemoveWhiteSpaces(tempString1));
                    tempString = tempString + " " + tempString1;
                }
                else
                {
                    tempString += tempString1;
                }
                SBUtils.__Global.ReleaseString(ref tempString1);
            }
            if (FHCanonicalization != __Global.SB_DOMAINKEYS_CANONICALIZATION_SIMPLE)
            {
                tempString = tempString + " b=";
            }
            else
            {
                tempString = tempString + "\tb=";
            }
            AddHash(SBUtils.__Global.BytesOfString(tempString), false);

            // The fixed byte prefix for the chosen digest is placed before the digest, and the
            // combined block is what SBRSA Sign receives.
            switch (FDigestAlgorithm)
            {
                case __Global.SB_DOMAINKEYS_DIGEST_SHA1:
                    Digest = FHashSHA1.Finish();
                    SBUtils.__Global.SetLength(ref Data, SHAHeader.Length + Digest.Length);
                    SBUtils.__Global.SBMove(SHAHeader, 0, Data, 0, SHAHeader.Length);
                    SBUtils.__Global.SBMove(Digest, 0, Data, SHAHeader.Length, Digest.Length);
                    break;
                case __Global.SB_DOMAINKEYS_DIGEST_SHA256:
                    Digest = FHashSHA256.Finish();
                    SBUtils.__Global.SetLength(ref Data, SHA256Header.Length + Digest.Length);
                    SBUtils.__Global.SBMove(SHA256Header, 0, Data, 0, SHA256Header.Length);
                    SBUtils.__Global.SBMove(Digest, 0, Data, SHA256Header.Length, Digest.Length);
                    break;
            }
            SBUtils.__Global.ReleaseArray(ref Digest);
            // The signature buffer has the length of the modulus. OutputSize may come back changed
            // from Sign.
            OutputSize = FKeyModulus.Length;
            SBUtils.__Global.SetLength(ref Output, OutputSize);
            if (!SBRSA.__Global.Sign(Data, FKeyModulus, FKeyExponent, ref Output, ref OutputSize, (TElRSAAntiTimingParams)null))
            {
                rc = 10;
                return rc;
            }
            Size = 0;
            EncodedData = SBUtils.__Global.EmptyArray();
            SBEncoding.__Global.Base64Encode(Output, ref EncodedData, ref Size, false);
            SBUtils.__Global.SetLength(ref EncodedData, Size);
            if (!SBEncoding.__Global.Base64Encode(Output, ref EncodedData, ref Size, false))
            {
                rc = 10;
                return rc;
            }
            SBUtils.__Global.SetLength(ref EncodedData, Size);
            SBUtils.__Global.ReleaseArray(ref Output);
            // The b= line has no closing semicolon and is the last line of the signature.
            Header = string.Format("\tb={0}", SBUtils.__Global.StringOfBytes(EncodedData));
            Signature.Add(Header);
            rc = 0;
            return rc;
        }

        public short BodyCanonicalization
        {
            get { return FBCanonicalization; }
            // The setter throws EElDomainKeysError outside the header stage when the value
            // changes.
            set { SetBodyCanonicalization(value); }
        }

        public short HeaderCanonicalization
        {
            get { return FHCanonicalization; }
            set { SetHeaderCanonicalization(value); }
        }

        public short DigestAlgorithm
        {
            get { return FDigestAlgorithm; }
            set { SetDigestAlgorithm(value); }
        }

        /// <summary>
        /// Filled in by ParseHeader from the Sender or From address. Empty until a header has been
        /// parsed.
        /// </summary>
        public string Domain
        {
            get { return FDomain; }
        }

        /// <summary>
        /// Decimal digits only. Any other character sets the limit to zero, meaning no limit, and
        /// the text to "0".
        /// </summary>
        public string BodyHashLimit
        {
            get { return GetBodyHashLimit(); }
            set { SetBodyHashLimit(value); }
        }

        /// <summary>
        /// The getter returns the internal list itself, so editing it directly bypasses the state
        /// check in the setter.
        /// </summary>
        public TElStringList HeaderFields
        {
            get { return FHeaderFields; }
            set { SetHeaderFields(value); }
        }

        public short QueryType
        {
            get { return FQueryType; }
            set { SetQueryType(value); }
        }

        public string Selector
        {
            get { return FSelector; }
            set { SetSelector(value); }
        }

        public short SignatureAlgorithm
        {
            get { return FSignatureAlgorithm; }
            set { SetSignatureAlgorithm(value); }
        }

        /// <summary>
        /// A value other than the empty date makes Sign add an x= tag.
        /// </summary>
        public DateTime SignatureExpiration
        {
            get { return FSignatureExpiration; }
            set { FSignatureExpiration = value; }
        }

        public bool UseCopiedFields
        {
            get { return FCopiedFields; }
            set { FCopiedFields = value; }
        }

        /// <summary>
        /// Empty after Reset until Sign fills it with "@" plus the domain.
        /// </summary>
        public string UserIdentity
        {
            get { return FUserIdentity; }
        }
    }
}
