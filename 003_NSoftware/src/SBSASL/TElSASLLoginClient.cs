/*
 * Runs the LOGIN exchange as three ProcessChallenge calls tracked by FStep: an empty response,
 * then the user name bytes, then the password bytes. The challenge content is never inspected, and
 * both values come from the inherited value list that the UserName and Password properties set.
 */
using System;
using SBUtils;
using System.Security.Cryptography;
using SBX509;


namespace SBSASL
{
    public class TElSASLLoginClient : TElSASLClient
    {
        /// <summary>
        /// Values 0, 1 and 2 select the empty, user name and password replies; 3 means the exchange
        /// is done.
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
            // True only after three calls, once the password has been sent.
            bool Result = FStep > 2;
            return Result;
        }

        protected internal override string GetMechanismName()
        {
            string Result = __Global.SB_SASL_MECHANISM_LOGIN;
            return Result;
        }

        public TElSASLLoginClient() : base()
        {
            FStep = 0;
        }

        public override void ProcessChallenge(byte[] Challenge, out byte[] Response)
        {
            byte[] Dummy = null;

            Response = null;
            SBUtils.__Global.SetLength(ref Response, 0);
            SBUtils.__Global.SetLength(ref Dummy, 0);
            // FStep 3 or higher matches no case, so extra calls return the empty Response created
            // above.
            switch (FStep)
            {
                case 0:
                    FStep++;
                    break;
                case 1:
                    {
                        // An unset user name is read as the empty string, giving an empty response
                        // rather than an error; the password step behaves the same way.
                        Response = SBUtils.__Global.BytesOfString(RequestValue("UserName"));
                        FStep++;
                        break;
                    }
                case 2:
                    {
                        Response = SBUtils.__Global.BytesOfString(RequestValue("Password"));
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


        public override TElSASLClient.MetaClass GetMetaClass() { return TElSASLLoginClient.MetaClass.Instance; }

        public new class MetaClass : TElSASLClient.MetaClass
        {
            public static readonly MetaClass Instance = new MetaClass();
            protected MetaClass() { }

            public override Type ActualType() { return typeof(TElSASLLoginClient); }
            public override object @new() { return new TElSASLLoginClient(); }
        }
    }
}
