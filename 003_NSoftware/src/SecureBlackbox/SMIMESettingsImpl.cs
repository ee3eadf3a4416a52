/*
 * Holds S/MIME signing and encryption options as plain fields, with validating setters, default
 * values and copy support for the sbx200hl base. SetDefaults supplies the starting values and runs
 * from the constructor, from cj and from j when given null, so those three paths reach the same
 * state. Algorithm names are checked by looking up a numeric code with sbx200kj and testing it
 * against fixed lists, and the signature format is limited to 0 or 1. j copies every field
 * declared here from another SMIMESettingsImpl after base.j, while i creates a fresh default
 * instance.
 */
using System;
using SBUtils;

namespace SecureBlackbox
{
    /// <summary>
    /// Holds S/MIME signing and encryption settings.
    /// </summary>
    public class SMIMESettingsImpl : sbx200hl
    {
        /// <summary>
        /// These fields are protected internal and are written directly by j, SetDefaults and the
        /// BitsInKey setter, so those paths do not go through the validating setters.
        /// </summary>
        protected internal int bitsInKey;
        protected internal DateTime claimedSigningTime;
        protected internal bool encrypt;
        protected internal string encryptionAlgorithm;
        protected internal string hashAlgorithm;
        protected internal bool sign;
        protected internal int signatureFormat;
        protected internal bool signBeforeEncrypt;
        protected internal bool signMessageHeader;
        /// <summary>
        /// The AES128 and SHA256 defaults match the fallback values that SetEncryptionAlgorithm and
        /// SetHashAlgorithm store when sbx200jo.y(value) holds.
        /// </summary>
        protected internal void SetDefaults()
        {
            bitsInKey = 0;
            claimedSigningTime = sbx200jo.g();
            encrypt = false;
            encryptionAlgorithm = "AES128";
            hashAlgorithm = "SHA256";
            sign = false;
            signatureFormat = 0;
            signBeforeEncrypt = true;
            signMessageHeader = false;
        }

        /// <summary>
        /// Returns true only for the ten codes listed. Example: 28673 and 29956 pass, while 28680
        /// and 29953 fail.
        /// </summary>
        protected internal bool IsSupportedEncryptionAlgorithm(int algorithm)
        {
            bool bcs;
            bcs = (algorithm == 28673) || (algorithm == 28674)
                || (algorithm == 28675)
                || (algorithm == 28676)
                || (algorithm == 28677)
                || (algorithm == 28678)
                || (algorithm == 28679)
                || (algorithm == 29954)
                || (algorithm == 29955)
                || (algorithm == 29956);
            return bcs;
        }

        /// <summary>
        /// Returns true only for the sixteen codes listed, tested by equality and not by range.
        /// Example: 28929, 28930 and 28932 pass, but 28931 fails.
        /// </summary>
        protected internal bool IsSupportedHashAlgorithm(int algorithm)
        {
            bool bcs;
            bcs = (algorithm == 28930) || (algorithm == 28929)
                || (algorithm == 28932)
                || (algorithm == 28933)
                || (algorithm == 28934)
                || (algorithm == 28946)
                || (algorithm == 28944)
                || (algorithm == 28945)
                || (algorithm == 28947)
                || (algorithm == 28948)
                || (algorithm == 28949)
                || (algorithm == 28950)
                || (algorithm == 28951)
                || (algorithm == 28952)
                || (algorithm == 28953)
                || (algorithm == 28954);
            return bcs;
        }

        /// <summary>
        /// Given null, it restores defaults instead of copying. Otherwise base.j runs first, and
        /// then all nine fields are read from the source cast to SMIMESettingsImpl. A source of
        /// another type first goes to sbx200jo.c().
        /// </summary>
        public override void j(sbx200hl source)
        {
			SMIMESettingsImpl tthis = this;
            if (source == null)
            {
                tthis.SetDefaults();
                return;
            }

            if (!(source is SMIMESettingsImpl))
                sbx200jo.c();
            base.j(source);
            bitsInKey = (source as SMIMESettingsImpl).bitsInKey;
            claimedSigningTime = SBUtils.__Global.DateTimeClone((source as SMIMESettingsImpl).claimedSigningTime);
            encrypt = (source as SMIMESettingsImpl).encrypt;
            encryptionAlgorithm = (source as SMIMESettingsImpl).encryptionAlgorithm;
            hashAlgorithm = (source as SMIMESettingsImpl).hashAlgorithm;
            sign = (source as SMIMESettingsImpl).sign;
            signatureFormat = (source as SMIMESettingsImpl).signatureFormat;
            signBeforeEncrypt = (source as SMIMESettingsImpl).signBeforeEncrypt;
            signMessageHeader = (source as SMIMESettingsImpl).signMessageHeader;
        }

        /// <summary>
        /// Returns a new instance in its default state, not a copy of this one; j is what copies
        /// values.
        /// </summary>
        public override sbx200hl i()
        {
            sbx200hl result = new SMIMESettingsImpl();
            return result;
        }

        public SMIMESettingsImpl() : base()
        {
			SMIMESettingsImpl tthis = this;
            tthis.SetDefaults();
        }

        /// <summary>
        /// Defaults are restored before base.cj runs.
        /// </summary>
        public override void cj()
        {
			SMIMESettingsImpl tthis = this;
            tthis.SetDefaults();
            base.cj();
        }

        /// <summary>
        /// The string form is produced by sbx200jo.d, and SetClaimedSigningTime parses with
        /// sbx200jo.w. ClaimedSigningDateTime returns the stored DateTime without either
        /// conversion.
        /// </summary>
        public string GetClaimedSigningTime()
        {
            string result = sbx200jo.d(claimedSigningTime);
            return result;
        }

        public bool GetEncrypt()
        {
            bool result = encrypt;
            return result;
        }

        public string GetEncryptionAlgorithm()
        {
            string result = encryptionAlgorithm;
            return result;
        }

        public string GetHashAlgorithm()
        {
            string result = hashAlgorithm;
            return result;
        }

        public bool GetSign()
        {
            bool result = sign;
            return result;
        }

        public int GetSignatureFormat()
        {
            int result = signatureFormat;
            return result;
        }

        public bool GetSignBeforeEncrypt()
        {
            bool result = signBeforeEncrypt;
            return result;
        }

        public bool GetSignMessageHeader()
        {
            bool result = signMessageHeader;
            return result;
        }

        public void SetClaimedSigningTime(string value)
        {
            claimedSigningTime = sbx200jo.w(value);
        }

        public void SetEncrypt(bool value)
        {
            encrypt = value;
        }

        /// <summary>
        /// When sbx200jo.y(value) holds, the algorithm reverts to AES128 without any lookup.
        /// </summary>
        public void SetEncryptionAlgorithm(string value)
        {
			SMIMESettingsImpl tthis = this;
            if (sbx200jo.y(value))
            {
                encryptionAlgorithm = @"AES128";
                return;
            }

            // A lookup result of 32767, or a code outside the ten supported ones, fails with
            // 1048580. Example: 28673 is accepted and 28680 is not.
            int itcast = sbx200kj.g(value);
            if ((itcast == 32767) || !tthis.IsSupportedEncryptionAlgorithm(itcast))
                sbx200jo.b(1048580, @"Unsupported encryption algorithm");
            // The caller's text is stored as given, so GetEncryptionAlgorithm returns that
            // spelling rather than a name derived from the code.
            encryptionAlgorithm = value;
        }

        public void SetHashAlgorithm(string value)
        {
			SMIMESettingsImpl tthis = this;
            // Same pattern as SetEncryptionAlgorithm: it falls back to SHA256, looks up the name
            // with sbx200kj.e, rejects 32767 or any code outside the sixteen supported ones, and
            // stores the text unchanged.
            if (sbx200jo.y(value))
            {
                hashAlgorithm = @"SHA256";
                return;
            }

            int itcast = sbx200kj.e(value);
            if ((itcast == 32767) || !tthis.IsSupportedHashAlgorithm(itcast))
                sbx200jo.b(1048580, @"Unsupported hash algorithm");
            hashAlgorithm = value;
        }

        public void SetSign(bool value)
        {
            sign = value;
        }

        public void SetSignatureFormat(int value)
        {
            // Only 0 and 1 are accepted. For example, 2 fails with code 1048580.
            if ((value != 0) && (value != 1))
                sbx200jo.b(1048580, @"Unsupported signature format");
            signatureFormat = value;
        }

        public void SetSignBeforeEncrypt(bool value)
        {
            signBeforeEncrypt = value;
        }

        public void SetSignMessageHeader(bool value)
        {
            signMessageHeader = value;
        }

        /// <summary>
        /// Returns or sets the number of bits in the key.
        /// </summary>
        public int BitsInKey
        {
            get
            {
                return bitsInKey;
            }

            // No range check: any int, including 0 or a negative value, is stored as is.
            set
            {
                bitsInKey = value;
            }
        }

        /// <summary>
        /// Returns or sets the claimed signing time for the message.
        /// </summary>
        public string ClaimedSigningTime
        {
            get
            {
				SMIMESettingsImpl tthis = this;
                return tthis.GetClaimedSigningTime();
            }

            set
            {
				SMIMESettingsImpl tthis = this;
                tthis.SetClaimedSigningTime(value);
            }
        }

        /// <summary>
        /// Returns the claimed signing time for the message as <b>DateTime</b>.
        /// </summary>
        public DateTime ClaimedSigningDateTime
        {
            // Read-only view of the same field behind ClaimedSigningTime, without string
            // conversion.
            get
            {
                return claimedSigningTime;
            }
        }

        /// <summary>
        /// Specifies whether or not the message should be encrypted.
        /// </summary>
        public bool Encrypt
        {
            get
            {
				SMIMESettingsImpl tthis = this;
                return tthis.GetEncrypt();
            }

            set
            {
				SMIMESettingsImpl tthis = this;
                tthis.SetEncrypt(value);
            }
        }

        /// <summary>
        /// Contains or specifies the symmetric encryption algorithm.
        /// </summary>
        public string EncryptionAlgorithm
        {
            get
            {
				SMIMESettingsImpl tthis = this;
                return tthis.GetEncryptionAlgorithm();
            }

            set
            {
				SMIMESettingsImpl tthis = this;
                tthis.SetEncryptionAlgorithm(value);
            }
        }

        /// <summary>
        /// Contains or specifies the hash algorithm.
        /// </summary>
        public string HashAlgorithm
        {
            get
            {
				SMIMESettingsImpl tthis = this;
                return tthis.GetHashAlgorithm();
            }

            set
            {
				SMIMESettingsImpl tthis = this;
                tthis.SetHashAlgorithm(value);
            }
        }

        /// <summary>
        /// Specifies whether or not the message should be signed.
        /// </summary>
        public bool Sign
        {
            get
            {
				SMIMESettingsImpl tthis = this;
                return tthis.GetSign();
            }

            set
            {
				SMIMESettingsImpl tthis = this;
                tthis.SetSign(value);
            }
        }

        /// <summary>
        /// Returns or sets the signature format to use.
        /// </summary>
        public int SignatureFormat
        {
            get
            {
				SMIMESettingsImpl tthis = this;
                return tthis.GetSignatureFormat();
            }

            set
            {
				SMIMESettingsImpl tthis = this;
                tthis.SetSignatureFormat(value);
            }
        }

        /// <summary>
        /// Specifies whether the message is signed before it is encrypted.
        /// </summary>
        public bool SignBeforeEncrypt
        {
            get
            {
				SMIMESettingsImpl tthis = this;
                return tthis.GetSignBeforeEncrypt();
            }

            set
            {
				SMIMESettingsImpl tthis = this;
                tthis.SetSignBeforeEncrypt(value);
            }
        }

        /// <summary>
        /// When set to True, the message header is included into the signed message.
        /// </summary>
        public bool SignMessageHeader
        {
            get
            {
				SMIMESettingsImpl tthis = this;
                return tthis.GetSignMessageHeader();
            }

            set
            {
				SMIMESettingsImpl tthis = this;
                tthis.SetSignMessageHeader(value);
            }
        }
    }
}
