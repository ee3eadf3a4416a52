/*
 * Base for the one-time password classes. It holds the key secret and password length in protected
 * fields that subclasses read directly, and provides virtual accessors for the secret.
 */
namespace SBOTPCommon
{
    using SBBaseClasses;
    using SBUtils;
    using static SBUtils.__Global;
    public class TElOTPClass : TSBComponentBase
    {
        protected byte[] FKeySecret;
        protected int FPasswordLen;

        protected virtual byte[] GetKeySecret()
        {

            // Returns the stored array itself, whereas SetKeySecret stores the CloneArray result.
            byte[] Result = FKeySecret;
            return Result;


        }

        protected virtual void SetKeySecret(byte[] Value)
        {

            FKeySecret = CloneArray(Value);


        }

        public TElOTPClass(TSBComponentBase Owner) : base()
        {
        }

        public TElOTPClass() : this(null)
        {
        }

        public override void Destroy()
        {
            base.Destroy();
        }

    }
}
