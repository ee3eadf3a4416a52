/*
 * Answers a CRAM-MD5 exchange in two calls to ProcessChallenge, counted by FStep. The first call
 * returns an empty response. The second takes the server challenge and returns the user name, a
 * space and the text form of an HMAC-MD5 of that challenge, keyed by the password. User name and
 * password come from the value list inherited from TElSASLClient, which the Password and UserName
 * properties write into, and Complete turns true once both steps have run.
 */
using System;
using SBUtils;
using System.Security.Cryptography;
using SBX509;


namespace SBSASL
{
    public class TElSASLCRAMMD5Client : TElSASLClient
    {
        /// <summary>
        /// Counts processed calls: 0 before the first call, 1 while waiting for the real challenge,
        /// 2 once the digest response has been built.
        /// </summary>
        internal int FStep;

        internal string GetPassword()
        {
            string Result;
            Result = this["Password"];
            return Result;
        }

        internal string GetUserName()
        {
            string Result;
            Result = this["UserName"];
            return Result;
        }

        internal void SetPassword(string AValue)
        {
            this["Password"] = AValue;
        }

        internal void SetUserName(string AValue)
        {
            this["UserName"] = AValue;
        }

        protected internal override bool GetComplete()
        {
            // True only after the second successful call, since only step 1 moves FStep from 1 to
            // 2.
            bool Result = FStep > 1;
            return Result;
        }

        protected internal override string GetMechanismName()
        {
            string Result = __Global.SB_SASL_MECHANISM_CRAM_MD5;
            return Result;
        }

        public TElSASLCRAMMD5Client() : base()
        {
            FStep = 0;
        }

        public override void ProcessChallenge(byte[] Challenge, out byte[] Response)
        {
            byte[] UPass;
            int L;
            SBTypes.TMessageDigest128 Dig;
            byte[] UName = null;

            Response = null;
            SBUtils.__Global.SetLength(ref Response, 0);
            SBUtils.__Global.SetLength(ref UName, 0);
            // With FStep at 2 or more no case matches, so later calls return the empty Response
            // set above.
            switch (FStep)
            {
                // The first call ignores Challenge, yields an empty response and moves on to step
                // 1.
                case 0:
                    FStep++;
                    break;
                case 1:
                    {
                        // An absent or zero-length challenge raises EElSASLError with the CRAM
                        // empty-challenge code and leaves FStep at 1, so the call may be repeated
                        // with a real challenge.
                        if (((Challenge != null) ? ((System.Array)Challenge).Length : 0) == 0)
                            throw new EElSASLError(__Global.SB_SASL_CRAM_ERROR_EMPTY_CHALLENGE, __Global.SEmptyChallenge);
                        // The one-argument RequestValue reads only the stored value list, so an
                        // unset password gives an empty key rather than an event call.
                        UPass = SBUtils.__Global.BytesOfString(RequestValue("Password"));
                        Dig = SBHMAC.__Global.HashMACMD5(Challenge, (uint)((Challenge != null) ? ((System.Array)Challenge).Length : 0), UPass);
                        UName = SBUtils.__Global.BytesOfString(RequestValue("UserName"));
                        L = ((UName != null) ? ((System.Array)UName).Length : 0);
                        // Room for the user name, one space and the digest text, which this sizing
                        // takes to be 32 bytes; for user name "bob" the response is 36 bytes, with
                        // the space at index 3 and digest text from index 4.
                        SBUtils.__Global.SetLength(ref Response, L + 33);
                        int tmpIndex0 = 0;
                        L = ((UName != null) ? ((System.Array)UName).Length : 0);
                        if (L > 0)
                        {
                            SBUtils.__Global.SBMove(UName, 0, Response, tmpIndex0, L);
                            tmpIndex0 += L;
                        }
                        Response[tmpIndex0] = (byte)' ';
                        tmpIndex0++;

                        // UName is reused to hold the digest rendered as a string, which is then
                        // copied into the tail of Response after the space.
                        UName = SBUtils.__Global.BytesOfString(SBUtils.__Global.DigestToStr128(Dig, true));

                        Buffer.BlockCopy(UName, 0, Response, tmpIndex0, UName.Length);

                        FStep++;
                        break;
                    }
            }
        }

        public string Password
        {
            get { return GetPassword(); }
            set { SetPassword(value); }
        }

        public string UserName
        {
            get { return GetUserName(); }
            set { SetUserName(value); }
        }


        public override TElSASLClient.MetaClass GetMetaClass() { return TElSASLCRAMMD5Client.MetaClass.Instance; }

        public new class MetaClass : TElSASLClient.MetaClass
        {
            public static readonly MetaClass Instance = new MetaClass();
            protected MetaClass() { }

            public override Type ActualType() { return typeof(TElSASLCRAMMD5Client); }
            public override object @new() { return new TElSASLCRAMMD5Client(); }
        }
    }
}
