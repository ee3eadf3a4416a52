/*
 * Gives a disposable base class a license string property and a free-form Tag. The license is not
 * stored here: it is read from and written to the key held in SBUtils.__Global.
 */
using System;
using SBUtils;
namespace SBBaseClasses
{
    public class TSBControlBase : TSBDisposableBase
    {
        private Object FTag;
        private String GetRuntimeLicense()
        {
            String Result;
            Result = SBUtils.__Global.GetRuntimeKey();
            return Result;
        }
        private void SetRuntimeLicense(String S)
        {
            // null, empty and "-" all lead to SetLicenseKey with an empty string; any other value
            // is passed on as given.
            if (((S != null) ? S.Length : 0) > (int) 0 && (String.CompareOrdinal(S, "-") != (int) 0))
                SBUtils.__Global.SetLicenseKey(S);
            else
                SBUtils.__Global.SetLicenseKey("");
        }
        public String RuntimeLicense
        {
            get
            {
                return GetRuntimeLicense();
            }
            set
            {
                SetRuntimeLicense(value);
            }
        }
        public Object Tag
        {
            get
            {
                return FTag;
            }
            set
            {
                FTag = value;
            }
        }
        public TSBControlBase() : base()
        {
        }
        public TSBControlBase(String rtk) : this()
        {
            // Unlike the setter, a null or empty rtk leaves the key as it was, and "-" is passed
            // on unchanged.
            if (((( rtk != null) ? rtk.Length : 0)) != (int) 0)
                SBUtils.__Global.SetLicenseKey(rtk);
        }
    }
}
