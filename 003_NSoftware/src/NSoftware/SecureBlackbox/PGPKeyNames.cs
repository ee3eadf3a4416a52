// The glue list of PGP keys ("PGPKeyList", in SBUtils/sbx200en.cs) under the name the PGPKeyList wrapper gives it.
global using sbx200eo = global::SBUtils.sbx200eo;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The short names the PGPKey wrapper calls on its core, the glue PGP key object (root PGPKey, joined as sbx200el):
	/// the object's own GetXxx/SetXxx under them (the wrapper's property of each call named beside it).
	/// </summary>
	internal static class PGPKeyCoreNames
	{
		/// <summary>BitsInKey (get).</summary>
		public static int u(this global::PGPKey key)
		{
			return key.GetBitsInKey();
		}

		/// <summary>BitsInKey (set).</summary>
		public static void b(this global::PGPKey key, int value)
		{
			key.SetBitsInKey(value);
		}

		/// <summary>CanEncrypt (get).</summary>
		public static bool r(this global::PGPKey key)
		{
			return key.GetCanEncrypt();
		}

		/// <summary>CanSign (get).</summary>
		public static bool p(this global::PGPKey key)
		{
			return key.GetCanSign();
		}

		/// <summary>Curve (get).</summary>
		public static string y(this global::PGPKey key)
		{
			return key.GetCurve();
		}

		/// <summary>Curve (set).</summary>
		public static void d(this global::PGPKey key, string value)
		{
			key.SetCurve(value);
		}

		/// <summary>Enabled (get).</summary>
		public static bool ab(this global::PGPKey key)
		{
			return key.GetEnabled();
		}

		/// <summary>Enabled (set).</summary>
		public static void b(this global::PGPKey key, bool value)
		{
			key.SetEnabled(value);
		}

		/// <summary>EncryptionAlgorithm (get).</summary>
		public static string ae(this global::PGPKey key)
		{
			return key.GetEncryptionAlgorithm();
		}

		/// <summary>EncryptionAlgorithm (set).</summary>
		public static void g(this global::PGPKey key, string value)
		{
			key.SetEncryptionAlgorithm(value);
		}

		/// <summary>Expires (get).</summary>
		public static int t(this global::PGPKey key)
		{
			return key.GetExpires();
		}

		/// <summary>Expires (set).</summary>
		public static void a(this global::PGPKey key, int value)
		{
			key.SetExpires(value);
		}

		/// <summary>HashAlgorithm (get).</summary>
		public static string ad(this global::PGPKey key)
		{
			return key.GetHashAlgorithm();
		}

		/// <summary>HashAlgorithm (set).</summary>
		public static void f(this global::PGPKey key, string value)
		{
			key.SetHashAlgorithm(value);
		}

		/// <summary>IsPublic (get).</summary>
		public static bool m(this global::PGPKey key)
		{
			return key.GetIsPublic();
		}

		/// <summary>IsSecret (get).</summary>
		public static bool n(this global::PGPKey key)
		{
			return key.GetIsSecret();
		}

		/// <summary>IsSubkey (get).</summary>
		public static bool o(this global::PGPKey key)
		{
			return key.GetIsSubkey();
		}

		/// <summary>KeyFP (get).</summary>
		public static string f(this global::PGPKey key)
		{
			return key.GetKeyFP();
		}

		/// <summary>KeyHashAlgorithm (get).</summary>
		public static string w(this global::PGPKey key)
		{
			return key.GetKeyHashAlgorithm();
		}

		/// <summary>KeyID (get).</summary>
		public static string e(this global::PGPKey key)
		{
			return key.GetKeyID();
		}

		/// <summary>OldPacketFormat (get).</summary>
		public static bool aa(this global::PGPKey key)
		{
			return key.GetOldPacketFormat();
		}

		/// <summary>OldPacketFormat (set).</summary>
		public static void a(this global::PGPKey key, bool value)
		{
			key.SetOldPacketFormat(value);
		}

		/// <summary>Passphrase (get).</summary>
		public static string ag(this global::PGPKey key)
		{
			return key.GetPassphrase();
		}

		/// <summary>Passphrase (set).</summary>
		public static void h(this global::PGPKey key, string value)
		{
			key.SetPassphrase(value);
		}

		/// <summary>PassphraseValid (get).</summary>
		public static bool ah(this global::PGPKey key)
		{
			return key.GetPassphraseValid();
		}

		/// <summary>PrimaryKeyID (get).</summary>
		public static string k(this global::PGPKey key)
		{
			return key.GetPrimaryKeyID();
		}

		/// <summary>Protection (get).</summary>
		public static int af(this global::PGPKey key)
		{
			return key.GetProtection();
		}

		/// <summary>Protection (set).</summary>
		public static void d(this global::PGPKey key, int value)
		{
			key.SetProtection(value);
		}

		/// <summary>PublicKeyAlgorithm (get).</summary>
		public static string v(this global::PGPKey key)
		{
			return key.GetPublicKeyAlgorithm();
		}

		/// <summary>PublicKeyAlgorithm (set).</summary>
		public static void b(this global::PGPKey key, string value)
		{
			key.SetPublicKeyAlgorithm(value);
		}

		/// <summary>QBits (get).</summary>
		public static int x(this global::PGPKey key)
		{
			return key.GetQBits();
		}

		/// <summary>QBits (set).</summary>
		public static void c(this global::PGPKey key, int value)
		{
			key.SetQBits(value);
		}

		/// <summary>Revoked (get).</summary>
		public static bool ai(this global::PGPKey key)
		{
			return key.GetRevoked();
		}

		/// <summary>SubkeyFP (get).</summary>
		public static string h(this global::PGPKey key)
		{
			return key.GetSubkeyFP();
		}

		/// <summary>SubkeyID (get).</summary>
		public static string g(this global::PGPKey key)
		{
			return key.GetSubkeyID();
		}

		/// <summary>Timestamp (get).</summary>
		public static string z(this global::PGPKey key)
		{
			return key.GetTimestamp();
		}

		/// <summary>Username (get).</summary>
		public static string j(this global::PGPKey key)
		{
			return key.GetUsername();
		}

		/// <summary>Username (set).</summary>
		public static void a(this global::PGPKey key, string value)
		{
			key.SetUsername(value);
		}

		/// <summary>Valid (get).</summary>
		public static int ac(this global::PGPKey key)
		{
			return key.GetValid();
		}

		/// <summary>Version (get).</summary>
		public static int s(this global::PGPKey key)
		{
			return key.GetVersion();
		}
	}
}
