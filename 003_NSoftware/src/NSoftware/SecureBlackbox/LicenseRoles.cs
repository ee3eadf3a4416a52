using System;
using System.Security.Cryptography;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Component licence check (LicenseCheck in the component files). A component passes its product code, its
	/// class and the runtime licence key it was given; the check stands on the library's licence
	/// (global::SBUtils.__Global.CheckLicenseKey): with no valid licence key set it raises the library's licence error
	/// (EElLicenseError). No key is made or decoded here.
	/// </summary>
	public class sbx200c
	{
		/// <summary>Checks the licence for the component; raises EElLicenseError when none is valid.</summary>
		public static void a(int A_0, Type A_1, string A_2)
		{
			global::SBUtils.__Global.CheckLicenseKey();
		}

		public static void a(int A_0, Type A_1, object A_2)
		{
			a(A_0, A_1, A_2 as string);
		}

		/// <summary>
		/// The runtime licence key for the component, as the library holds it; raises EElLicenseError when no valid
		/// licence is set.
		/// </summary>
		public static string a(int A_0, Type A_1, ref int A_2)
		{
			global::SBUtils.__Global.CheckLicenseKey();
			return global::SBUtils.__Global.GetRuntimeKey();
		}
	}

	/// <summary>
	/// Runtime set-up of the components (RuntimeSetup in the component files): a() prepares the core before a
	/// component is made, a(key) hands a component's runtime licence key to the library's licence processing
	/// (global::SBUtils.__Global.SetLicenseKey), which accepts only a valid key; "" (a component dropping its key) leaves the
	/// library's licence as it is.
	/// </summary>
	public class sbx200f
	{
		static readonly object setupLock = new object();
		static bool prepared;

		public static void a()
		{
			lock (setupLock)
			{
				if (prepared) return;
				// the charset registry the core's text conversions read
				global::SBChSConvCharsets.__Global.Initialize();
				prepared = true;
			}
		}

		public static void a(string A_0)
		{
			a();
			if (string.IsNullOrEmpty(A_0)) return;
			if (A_0 != global::SBUtils.__Global.GetRuntimeKey() || !global::SBUtils.__Global.SwSLicenseKeySet())
				global::SBUtils.__Global.SetLicenseKey(A_0);
		}
	}

	/// <summary>
	/// The node identifier of this machine (NodeIdProvider in the component files; the "NodeID" setting): upper-case
	/// hexadecimal of the SHA-256 digest of the machine's identifying bytes (global::SBUtils.__Global.GetC7), first 16 bytes.
	/// </summary>
	public class sbx200d
	{
		public static string a()
		{
			byte[] digest = SHA256.HashData(global::SBUtils.__Global.GetC7());
			return Convert.ToHexString(digest, 0, 16);
		}
	}

	/// <summary>A component that receives the core's supercore interceptions.</summary>
	public interface sbx200p
	{
		void FireSupercoreIntercept(int A_0, string A_1, object A_2);
	}

	/// <summary>Design-time "About" editor base of the components (no design surface on this platform).</summary>
	public class sbx200a
	{
	}
}
