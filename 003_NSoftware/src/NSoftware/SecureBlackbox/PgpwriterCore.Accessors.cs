// The names Pgpwriter gives its core's side: the events the core raises on its owner are the PGP signer events
// (IPGPSignerEvents, which the readable core PGPWriterCore calls on its owner under the name PGPWriter); the supercore
// interceptions go to sbx200p; the core-side key list is the glue's PGP key list sbx200eo.
global using IPgpwriterEventSink = global::IPGPSignerEvents;
global using PGPWriter = global::IPGPSignerEvents;
global using ISecureBlackboxBase = global::nsoftware.SecureBlackbox.sbx200p;
global using PGPKeyListCore = global::SBUtils.sbx200eo;

using System;

/// <summary>The components' runtime set-up under the name Pgpwriter calls (sbx200f: a() and a(key)).</summary>
public static class RuntimeSetup
{
	public static void Initialize()
	{
		nsoftware.SecureBlackbox.sbx200f.a();
	}

	/// <summary>Hands the runtime licence key to the library's licence processing ("" leaves it as it is).</summary>
	public static void SetLicenseKey(string key)
	{
		nsoftware.SecureBlackbox.sbx200f.a(key);
	}
}

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The core of Pgpwriter: the readable PGP writer core PGPWriterCore under the accessor names the component calls
	/// (get_X/set_X on its GetX/SetX; key lists handed in and out as the glue's sbx200eo, external crypto as sbx200ab).
	/// </summary>
	public class PgpwriterCore : PGPWriterCore
	{
		public PgpwriterCore(object owner, object context) : base(owner, context)
		{
		}

		public object getSyncRoot() { return ft(); }
		public string get_Charset() { return ar(); }

		/// <summary>Keeps the error an event handler of the component raised as the core's reported error.</summary>
		public void addError(sbx200n error) { a(error); }

		public bool get_Armor() { return GetArmor(); }
		public void set_Armor(bool value) { SetArmor(value); }
		public string get_ArmorBoundary() { return GetArmorBoundary(); }
		public void set_ArmorBoundary(string value) { SetArmorBoundary(value); }
		public string get_ArmorHeaders() { return GetArmorHeaders(); }
		public void set_ArmorHeaders(string value) { SetArmorHeaders(value); }
		public bool get_Compress() { return GetCompress(); }
		public void set_Compress(bool value) { SetCompress(value); }
		public string get_CompressionAlgorithm() { return GetCompressionAlgorithm(); }
		public void set_CompressionAlgorithm(string value) { SetCompressionAlgorithm(value); }
		public int get_CompressionLevel() { return GetCompressionLevel(); }
		public void set_CompressionLevel(int value) { SetCompressionLevel(value); }
		public string get_EncryptionAlgorithm() { return GetEncryptionAlgorithm(); }
		public void set_EncryptionAlgorithm(string value) { SetEncryptionAlgorithm(value); }
		public string get_Filename() { return GetFilename(); }
		public void set_Filename(string value) { SetFilename(value); }
		public string get_HashAlgorithm() { return GetHashAlgorithm(); }
		public void set_HashAlgorithm(string value) { SetHashAlgorithm(value); }
		public bool get_InputIsText() { return GetInputIsText(); }
		public void set_InputIsText(bool value) { SetInputIsText(value); }
		public string get_Passphrase() { return GetPassphrase(); }
		public void set_Passphrase(string value) { SetPassphrase(value); }
		public int get_Protection() { return GetProtection(); }
		public void set_Protection(int value) { SetProtection(value); }
		public string get_Profile() { return GetProfile(); }
		public void set_Profile(string value) { SetProfile(value); }
		public string get_Timestamp() { return GetTimestamp(); }
		public void set_Timestamp(string value) { SetTimestamp(value); }

		public sbx200ab get_ExternalCrypto()
		{
			nsoftware.SecureBlackbox.ExternalCrypto crypto = GetExternalCrypto();
			return crypto != null ? crypto.Unwrap() : null;
		}

		public sbx200eo get_EncryptingKeys() { return GetEncryptingKeys(); }
		public void set_EncryptingKeys(sbx200eo value) { SetKeys(value, SetEncryptingKeys); }
		public sbx200eo get_SigningKeys() { return GetSigningKeys(); }
		public void set_SigningKeys(sbx200eo value) { SetKeys(value, SetSigningKeys); }

		/// <summary>
		/// A list the core handed out goes back as it is (setting it again changes nothing); the keys of another glue
		/// list are handed over in a working list, which the core copies (as it copies every list it is given).
		/// </summary>
		static void SetKeys(sbx200eo value, Action<PGPKeyList> set)
		{
			if (value == null || value is PGPKeyList)
			{
				set((PGPKeyList)value);
				return;
			}
			PGPKeyList list = new PGPKeyList();
			try
			{
				list.Assign(value);
				set(list);
			}
			finally
			{
				list.Dispose();
			}
		}
	}

	/// <summary>The name Pgpwriter calls on the core base to set its sync root.</summary>
	public static class PgpwriterCoreAccess
	{
		public static void setSyncRoot(this sbx200t core, object value)
		{
			core.h(value);
		}
	}
}
