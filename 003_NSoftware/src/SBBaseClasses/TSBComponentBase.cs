/*
 * Base component that exposes the library's global license key through RuntimeLicense and stores
 * an arbitrary Tag object. The license key is a process-wide value in SBUtils, so setting it on
 * one component affects every other one.
 */
namespace SBBaseClasses
{
	public class TSBComponentBase : TSBDisposableBase
	{
		private object FTag;

		private string GetRuntimeLicense()
		{
			string result;
			result = SBUtils.__Global.GetRuntimeKey();
		return result;
		}

		private void SetRuntimeLicense(string S)
		{
			// Null, empty or "-" clears the license by passing an empty string; any other value is
			// passed on as the key.
			if (S != null && S.Length > 0 && S != "-")
			{
				SBUtils.__Global.SetLicenseKey( S );
			}
			else
			{
				SBUtils.__Global.SetLicenseKey("");
			}
		}

		public TSBComponentBase()
		{
		}

		/// <summary>
		/// Only a non-empty rtk is applied; null or empty leaves the current global key untouched,
		/// unlike the RuntimeLicense setter, which clears it.
		/// </summary>
		public TSBComponentBase(string rtk)
		{
			if (rtk != null && rtk.Length != 0)
			{
				SBUtils.__Global.SetLicenseKey(rtk);
			}
		}

		public string RuntimeLicense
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

		public object Tag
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
	}
}
