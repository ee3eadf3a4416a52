/*
 * Stores a license key string and the path of a key file, each behind a setter that only acts when
 * the new value differs from the stored one under CompareStr. Setting a non-empty file path first
 * opens and reads that file, then calls the key setter with a string built from the read buffer,
 * and only then records the path.
 */
using SBBaseClasses;
using System.IO;

namespace SBLicenseManager
{
	public class TElSBLicenseManager : TSBControlBase
	{
		private string FLicenseKey;
		private string FLicenseKeyFile;

		private void SetLicenseKey(string Value)
		{
			// A value equal to the stored one under CompareStr skips all work, so reassigning the
			// same key is a no-op.
			if (SBUtils.__Global.CompareStr(Value, this.FLicenseKey)  != 0)
			{
				if (Value != null && (Value).Length > 0)
				{
					this.SetLicenseKey(Value);
				}

				this.FLicenseKey = Value;
			}
		}

		private void SetLicenseKeyFile(string Value)
		{
			if (SBUtils.__Global.CompareStr(Value, this.FLicenseKeyFile)  != 0)
			{
				if (Value != null && (Value).Length > 0)
				{
					// A missing or unreadable file throws here, before FLicenseKeyFile is
					// assigned, so the previous path stays in place.
					FileStream KeyStream = new FileStream(Value, FileMode.Open, FileAccess.Read);
					byte[] Key = null;
					try
					{
						Key = new byte[(int)(KeyStream.Length)];
						KeyStream.Read(Key, 0, Key == null ? 0 : Key.Length);
					}
					finally
					{
						KeyStream.Close();
						Key = null;
					}
					SetLicenseKey(SBUtils.__Global.StringOfBytes(Key));
				}

				this.FLicenseKeyFile = Value;
			}
		}

		/// <summary>
		/// Both fields start as empty strings, so the getters return "" rather than null until null
		/// is assigned.
		/// </summary>
		public TElSBLicenseManager()
			: base()
		{
			FLicenseKey = "";
			FLicenseKeyFile = "";
		}

		public string LicenseKey
		{
			get { return FLicenseKey; }
			set { SetLicenseKey(value); }
		}

		public string LicenseKeyFile
		{
			get { return FLicenseKeyFile; }
			set { SetLicenseKeyFile(value); }
		}
	}
}
