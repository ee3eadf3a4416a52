/*
 * Builds the single PLAIN message from the user name and password stored in the inherited value
 * list, and marks itself complete after sending it. The challenge is ignored, and any call after
 * the first returns an empty response.
 */
using System;
using SBUtils;
using System.Security.Cryptography;
using SBX509;


namespace SBSASL
{
    public class TElSASLPlainClient : TElSASLClient
    {
        /// <summary>
        /// Set by the first ProcessChallenge call and never cleared, so the credentials are sent
        /// once per instance.
        /// </summary>
        internal bool FComplete;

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
            bool Result = FComplete;
            return Result;
        }

        protected internal override string GetMechanismName()
        {
            string Result = __Global.SB_SASL_MECHANISM_PLAIN;
            return Result;
        }

        public TElSASLPlainClient() : base()
        {
            FComplete = false;
        }

        public override void ProcessChallenge(byte[] Challenge, out byte[] Response)
        {
            byte[] UName;
            byte[] UPasswd;
            int L;

            Response = null;
            UName = SBUtils.__Global.EmptyArray();
            UPasswd = SBUtils.__Global.EmptyArray();
            if (!FComplete)
            {
                UName = SBUtils.__Global.BytesOfString(RequestValue("UserName"));
                UPasswd = SBUtils.__Global.BytesOfString(RequestValue("Password"));
                // Two extra bytes hold the zero separators: user "bob" with password "pw" gives 7
                // bytes, 00 62 6F 62 00 70 77.
                SBUtils.__Global.SetLength(ref Response, ((UName != null) ? ((System.Array)UName).Length : 0) + ((UPasswd != null) ? ((System.Array)UPasswd).Length : 0) + 2);
                int tmpIndex0 = 0;
                // The leading zero stands for an empty authorization identity placed before the
                // user name.
                Response[tmpIndex0] = (byte)0;
                tmpIndex0++;
                L = ((UName != null) ? ((System.Array)UName).Length : 0);
                if (L > 0)
                {
                    SBUtils.__Global.SBMove(UName, 0, Response, tmpIndex0, L);
                    tmpIndex0 += L;
                }
                // This zero separates user name from password and is written even when the user
                // name is empty.
                Response[tmpIndex0] = (byte)0;
                tmpIndex0++;
                L = ((UPasswd != null) ? ((System.Array)UPasswd).Length : 0);
                if (L > 0)
                {
                    // The password ends the message with no trailing separator, so tmpIndex0 is
                    // not advanced again.
                    SBUtils.__Global.SBMove(UPasswd, 0, Response, tmpIndex0, L);
                }
                FComplete = true;
            }
            else
            {
                // Calls after completion still hand back a non-null, zero-length array.
                SBUtils.__Global.SetLength(ref Response, 0);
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


        public override TElSASLClient.MetaClass GetMetaClass() { return TElSASLPlainClient.MetaClass.Instance; }

        public new class MetaClass : TElSASLClient.MetaClass
        {
            public static readonly MetaClass Instance = new MetaClass();
            protected MetaClass() { }

            public override Type ActualType() { return typeof(TElSASLPlainClient); }
            public override object @new() { return new TElSASLPlainClient(); }
        }
    }
}
