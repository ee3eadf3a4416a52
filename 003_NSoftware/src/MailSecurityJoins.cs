// MailSecurityInfo / MailSecuritySettings wrappers: cores are the glue's S/MIME result object (SecureBlackbox.sbx200ct)
// and S/MIME settings object (SecureBlackbox.SMIMESettingsImpl, which the list wrapper names sbx200cx); their glue lists
// (sbx200ie, sbx200if) no file declares and are written here as the glue's other typed lists.
global using MailSecurityInfoCore = global::SecureBlackbox.sbx200ct;
global using sbx200ct = global::SecureBlackbox.sbx200ct;
global using MailSecuritySettingsCore = global::SecureBlackbox.SMIMESettingsImpl;
global using sbx200cx = global::SecureBlackbox.SMIMESettingsImpl;

namespace nsoftware.SecureBlackbox
{
	/// <summary>The GetXxx and copy names the MailSecurityInfo/MailSecuritySettings wrappers call.</summary>
	internal static class MailSecurityCoreNames
	{
		public static int GetChainValidationDetails(this global::SecureBlackbox.sbx200ct o) { return o.ChainValidationDetails; }
		public static int GetChainValidationResult(this global::SecureBlackbox.sbx200ct o) { return o.ChainValidationResult; }
		public static string GetClaimedSigningTime(this global::SecureBlackbox.sbx200ct o) { return o.ClaimedSigningTime; }
		public static bool GetEncrypted(this global::SecureBlackbox.sbx200ct o) { return o.Encrypted; }
		public static string GetEncryptionAlgorithm(this global::SecureBlackbox.sbx200ct o) { return o.EncryptionAlgorithm; }
		public static string GetHashAlgorithm(this global::SecureBlackbox.sbx200ct o) { return o.HashAlgorithm; }
		public static int GetSignatureValidationResult(this global::SecureBlackbox.sbx200ct o) { return o.SignatureValidationResult; }
		public static bool GetSigned(this global::SecureBlackbox.sbx200ct o) { return o.Signed; }
		public static string GetValidationLog(this global::SecureBlackbox.sbx200ct o) { return o.ValidationLog; }
		public static sbx200hl Duplicate(this global::SecureBlackbox.sbx200ct o) { return o.ex(); }

		public static sbx200hl CreateCopy(this global::SecureBlackbox.SMIMESettingsImpl o) { return o.ex(); }
	}
}

/// <summary>Glue list of S/MIME results (SecureBlackbox.sbx200ct).</summary>
public class sbx200ie : sbx200jp, System.Collections.IList
{
	public override sbx200jp a()
	{
		return new sbx200ie();
	}

	public override sbx200hl b()
	{
		return new global::SecureBlackbox.sbx200ct();
	}

	public override void c(sbx200jp source)
	{
		if (!(source is sbx200ie))
		{
			sbx200jo.c();
		}
		base.c(source);
	}
}

/// <summary>Glue list of S/MIME settings (SecureBlackbox.SMIMESettingsImpl).</summary>
public class sbx200if : sbx200jp, System.Collections.IList
{
	public override sbx200jp a()
	{
		return new sbx200if();
	}

	public override sbx200hl b()
	{
		return new global::SecureBlackbox.SMIMESettingsImpl();
	}

	public override void c(sbx200jp source)
	{
		if (!(source is sbx200if))
		{
			sbx200jo.c();
		}
		base.c(source);
	}
}
