using System;

/// <summary>
/// The glue's SSH settings object ("SSHSettings", item of the list sbx200i4; SSHSettingsImpl of the SSHSettings wrapper,
/// the settings the SSH client/SFTP client cores hand out). Fields, defaults and the algorithm-list rules are those of its
/// readable twin, the core-side SSHSettings of SSHSettings.cs (LeftOut: declared under the wrapper's name, on the
/// other framework's component base): versions keep bits 1 and 2 only, base configuration 0..3, and a(TElSSHClass)
/// pushes the algorithm lists ("-all;x;+y", ',' or ';', earlier names higher priority), software name (when not empty),
/// compression and obfuscation into a connection. GSS, TrustAllKeys and UseAuthAgent are kept for the cores to read.
/// </summary>
[sbx200jd("SSHSettings", 2368, "")]
public class sbx200f1 : sbx200hl
{
	protected int baseConfiguration;
	protected short versions;
	protected bool fAutoAdjustCiphers;
	protected string fCompressionAlgorithms;
	protected int fCompressionLevel;
	protected int fDefaultWindowSize;
	protected string fEncryptionAlgorithms;
	protected bool fForceCompression;
	protected string fGSSAuthTypes;
	protected bool fGSSDelegateCreds;
	protected string fGSSHostname;
	protected string fGSSLib;
	protected string fGSSMechanisms;
	protected string fGSSProtocols;
	protected int fHandshakeTimeout;
	protected string fKexAlgorithms;
	protected string fMacAlgorithms;
	protected int fMaxSSHPacketSize;
	protected int fMinWindowSize;
	protected bool fObfuscateHandshake;
	protected string fObfuscationPassword;
	protected string fPublicKeyAlgorithms;
	protected bool fRequestPasswordChange;
	protected string fSoftwareName;
	protected bool fTrustAllKeys;
	protected bool fUseAuthAgent;

	public sbx200f1()
	{
		versions = 2;
		baseConfiguration = 0;
		fAutoAdjustCiphers = true;
		fCompressionAlgorithms = "";
		fCompressionLevel = 6;
		fDefaultWindowSize = 2048000;
		fEncryptionAlgorithms = "";
		fForceCompression = false;
		fGSSAuthTypes = "";
		fGSSDelegateCreds = false;
		fGSSHostname = "";
		fGSSLib = "";
		fGSSMechanisms = "";
		fGSSProtocols = "";
		fHandshakeTimeout = 45;
		fKexAlgorithms = "";
		fMacAlgorithms = "";
		fMaxSSHPacketSize = 262144;
		fMinWindowSize = 2048;
		fObfuscateHandshake = false;
		fObfuscationPassword = "";
		fPublicKeyAlgorithms = "";
		fRequestPasswordChange = false;
		fSoftwareName = "SecureBlackbox";
		fTrustAllKeys = false;
		fUseAuthAgent = false;
	}

	public override sbx200hl i()
	{
		return new sbx200f1();
	}

	public override void j(sbx200hl A_0)
	{
		if (!(A_0 is sbx200f1))
			sbx200jo.c();
		sbx200f1 s = (sbx200f1)A_0;
		versions = s.versions;
		baseConfiguration = s.baseConfiguration;
		fAutoAdjustCiphers = s.fAutoAdjustCiphers;
		fCompressionAlgorithms = s.fCompressionAlgorithms;
		fCompressionLevel = s.fCompressionLevel;
		fDefaultWindowSize = s.fDefaultWindowSize;
		fEncryptionAlgorithms = s.fEncryptionAlgorithms;
		fForceCompression = s.fForceCompression;
		fGSSAuthTypes = s.fGSSAuthTypes;
		fGSSDelegateCreds = s.fGSSDelegateCreds;
		fGSSHostname = s.fGSSHostname;
		fGSSLib = s.fGSSLib;
		fGSSMechanisms = s.fGSSMechanisms;
		fGSSProtocols = s.fGSSProtocols;
		fHandshakeTimeout = s.fHandshakeTimeout;
		fKexAlgorithms = s.fKexAlgorithms;
		fMacAlgorithms = s.fMacAlgorithms;
		fMaxSSHPacketSize = s.fMaxSSHPacketSize;
		fMinWindowSize = s.fMinWindowSize;
		fObfuscateHandshake = s.fObfuscateHandshake;
		fObfuscationPassword = s.fObfuscationPassword;
		fPublicKeyAlgorithms = s.fPublicKeyAlgorithms;
		fRequestPasswordChange = s.fRequestPasswordChange;
		fSoftwareName = s.fSoftwareName;
		fTrustAllKeys = s.fTrustAllKeys;
		fUseAuthAgent = s.fUseAuthAgent;
	}

	public override void cj()
	{
		base.cj();
	}

	/// <summary>A copy with this object's state (the wrapper's Clone).</summary>
	public object Clone()
	{
		return ex();
	}

	/// <summary>Base configuration 0..3 (SecureTransportPredefinedConfigurations); other values are refused.</summary>
	public int GetBaseConfiguration()
	{
		return baseConfiguration >= 0 && baseConfiguration <= 3 ? baseConfiguration : 0;
	}

	public void SetBaseConfiguration([sbx200jl("SecureTransportPredefinedConfiguration")] int A_0)
	{
		if (A_0 < 0 || A_0 > 3)
			sbx200jo.b(1048580, "Unsupported SSH base configuration");
		baseConfiguration = A_0;
	}

	/// <summary>SSH versions as bits: 1 = SSH1, 2 = SSH2; other bits are dropped.</summary>
	public int GetVersions()
	{
		return versions;
	}

	public void SetVersions(int A_0)
	{
		versions = (short)(A_0 & 3);
	}

	public bool GetAutoAdjustCiphers() { return fAutoAdjustCiphers; }
	public void SetAutoAdjustCiphers(bool A_0) { fAutoAdjustCiphers = A_0; }
	public bool AutoAdjustCiphers { get { return fAutoAdjustCiphers; } set { fAutoAdjustCiphers = value; } }

	public string GetCompressionAlgorithms() { return fCompressionAlgorithms; }
	public void SetCompressionAlgorithms(string A_0) { fCompressionAlgorithms = A_0; }
	public string CompressionAlgorithms { get { return fCompressionAlgorithms; } set { fCompressionAlgorithms = value; } }

	public int GetCompressionLevel() { return fCompressionLevel; }
	public void SetCompressionLevel(int A_0) { fCompressionLevel = A_0; }
	public int CompressionLevel { get { return fCompressionLevel; } set { fCompressionLevel = value; } }

	public int GetDefaultWindowSize() { return fDefaultWindowSize; }
	public void SetDefaultWindowSize(int A_0) { fDefaultWindowSize = A_0; }
	public int DefaultWindowSize { get { return fDefaultWindowSize; } set { fDefaultWindowSize = value; } }

	public string GetEncryptionAlgorithms() { return fEncryptionAlgorithms; }
	public void SetEncryptionAlgorithms(string A_0) { fEncryptionAlgorithms = A_0; }
	public string EncryptionAlgorithms { get { return fEncryptionAlgorithms; } set { fEncryptionAlgorithms = value; } }

	public bool GetForceCompression() { return fForceCompression; }
	public void SetForceCompression(bool A_0) { fForceCompression = A_0; }
	public bool ForceCompression { get { return fForceCompression; } set { fForceCompression = value; } }

	public string GetGSSAuthTypes() { return fGSSAuthTypes; }
	public void SetGSSAuthTypes(string A_0) { fGSSAuthTypes = A_0; }
	public string GSSAuthTypes { get { return fGSSAuthTypes; } set { fGSSAuthTypes = value; } }

	public bool GetGSSDelegateCreds() { return fGSSDelegateCreds; }
	public void SetGSSDelegateCreds(bool A_0) { fGSSDelegateCreds = A_0; }
	public bool GSSDelegateCreds { get { return fGSSDelegateCreds; } set { fGSSDelegateCreds = value; } }

	public string GetGSSHostname() { return fGSSHostname; }
	public void SetGSSHostname(string A_0) { fGSSHostname = A_0; }
	public string GSSHostname { get { return fGSSHostname; } set { fGSSHostname = value; } }

	public string GetGSSLib() { return fGSSLib; }
	public void SetGSSLib(string A_0) { fGSSLib = A_0; }
	public string GSSLib { get { return fGSSLib; } set { fGSSLib = value; } }

	public string GetGSSMechanisms() { return fGSSMechanisms; }
	public void SetGSSMechanisms(string A_0) { fGSSMechanisms = A_0; }
	public string GSSMechanisms { get { return fGSSMechanisms; } set { fGSSMechanisms = value; } }

	public string GetGSSProtocols() { return fGSSProtocols; }
	public void SetGSSProtocols(string A_0) { fGSSProtocols = A_0; }
	public string GSSProtocols { get { return fGSSProtocols; } set { fGSSProtocols = value; } }

	public int GetHandshakeTimeout() { return fHandshakeTimeout; }
	public void SetHandshakeTimeout(int A_0) { fHandshakeTimeout = A_0; }
	public int HandshakeTimeout { get { return fHandshakeTimeout; } set { fHandshakeTimeout = value; } }

	public string GetKexAlgorithms() { return fKexAlgorithms; }
	public void SetKexAlgorithms(string A_0) { fKexAlgorithms = A_0; }
	public string KexAlgorithms { get { return fKexAlgorithms; } set { fKexAlgorithms = value; } }

	public string GetMacAlgorithms() { return fMacAlgorithms; }
	public void SetMacAlgorithms(string A_0) { fMacAlgorithms = A_0; }
	public string MacAlgorithms { get { return fMacAlgorithms; } set { fMacAlgorithms = value; } }

	public int GetMaxSSHPacketSize() { return fMaxSSHPacketSize; }
	public void SetMaxSSHPacketSize(int A_0) { fMaxSSHPacketSize = A_0; }
	public int MaxSSHPacketSize { get { return fMaxSSHPacketSize; } set { fMaxSSHPacketSize = value; } }

	public int GetMinWindowSize() { return fMinWindowSize; }
	public void SetMinWindowSize(int A_0) { fMinWindowSize = A_0; }
	public int MinWindowSize { get { return fMinWindowSize; } set { fMinWindowSize = value; } }

	public bool GetObfuscateHandshake() { return fObfuscateHandshake; }
	public void SetObfuscateHandshake(bool A_0) { fObfuscateHandshake = A_0; }
	public bool ObfuscateHandshake { get { return fObfuscateHandshake; } set { fObfuscateHandshake = value; } }

	public string GetObfuscationPassword() { return fObfuscationPassword; }
	public void SetObfuscationPassword(string A_0) { fObfuscationPassword = A_0; }
	public string ObfuscationPassword { get { return fObfuscationPassword; } set { fObfuscationPassword = value; } }

	public string GetPublicKeyAlgorithms() { return fPublicKeyAlgorithms; }
	public void SetPublicKeyAlgorithms(string A_0) { fPublicKeyAlgorithms = A_0; }
	public string PublicKeyAlgorithms { get { return fPublicKeyAlgorithms; } set { fPublicKeyAlgorithms = value; } }

	public bool GetRequestPasswordChange() { return fRequestPasswordChange; }
	public void SetRequestPasswordChange(bool A_0) { fRequestPasswordChange = A_0; }
	public bool RequestPasswordChange { get { return fRequestPasswordChange; } set { fRequestPasswordChange = value; } }

	public string GetSoftwareName() { return fSoftwareName; }
	public void SetSoftwareName(string A_0) { fSoftwareName = A_0; }
	public string SoftwareName { get { return fSoftwareName; } set { fSoftwareName = value; } }

	public bool GetTrustAllKeys() { return fTrustAllKeys; }
	public void SetTrustAllKeys(bool A_0) { fTrustAllKeys = A_0; }
	public bool TrustAllKeys { get { return fTrustAllKeys; } set { fTrustAllKeys = value; } }

	public bool GetUseAuthAgent() { return fUseAuthAgent; }
	public void SetUseAuthAgent(bool A_0) { fUseAuthAgent = A_0; }
	public bool UseAuthAgent { get { return fUseAuthAgent; } set { fUseAuthAgent = value; } }

	/// <summary>TrustAllKeys under the name the SSH client core reads it (an unknown server key is then offered as accepted).</summary>
	public bool af() { return fTrustAllKeys; }

	public int BaseConfiguration { get { return GetBaseConfiguration(); } set { SetBaseConfiguration(value); } }
	public int Versions { get { return GetVersions(); } set { SetVersions(value); } }

	/// <summary>Applies the settings to an SSH connection (client or server) before it connects.</summary>
	public void a(SBSSHCommon.TElSSHClass A_0)
	{
		ApplyList(fPublicKeyAlgorithms, SBSSHConstants.__Global.SSH2PublicStrings, 40, A_0.set_PublicKeyAlgorithms, A_0.set_PublicKeyAlgorithmPriorities);
		ApplyList(fKexAlgorithms, SBSSHConstants.__Global.SSH2KexStrings, 28, A_0.set_KexAlgorithms, A_0.set_KexAlgorithmPriorities);
		ApplyList(fEncryptionAlgorithms, SBSSHConstants.__Global.SSH2CipherStrings, 36, A_0.set_EncryptionAlgorithms, A_0.set_EncryptionAlgorithmPriorities);
		ApplyList(fMacAlgorithms, SBSSHConstants.__Global.SSH2MacStrings, 20, A_0.set_MacAlgorithms, A_0.set_MacAlgorithmPriorities);
		ApplyList(fCompressionAlgorithms, SBSSHConstants.__Global.SSH2CompStrings, 2, A_0.set_CompressionAlgorithms, A_0.set_CompressionAlgorithmPriorities);
		if (!string.IsNullOrEmpty(fSoftwareName))
			A_0.SoftwareName = fSoftwareName;
		A_0.ForceCompression = fForceCompression;
		A_0.CompressionLevel = fCompressionLevel;
		A_0.ObfuscateHandshake = fObfuscateHandshake;
		A_0.ObfuscationPassword = fObfuscationPassword;
	}

	/// <summary>
	/// One algorithm list onto the connection's table (indices 0..last): entries split on ',' or ';', '-' disables,
	/// '+' or none enables; each enabled name gets the next lower priority from 10000; "all" switches the whole table.
	/// </summary>
	static void ApplyList(string list, string[] names, int last, Action<int, bool> enable, Action<int, int> priority)
	{
		if (string.IsNullOrEmpty(list))
			return;
		int next = 10000;
		string[] entries = SBStrUtils.__Global.StringSplit(SBStrUtils.__Global.StringReplace(list, ",", ";"), ';', true);
		if (entries == null)
			return;
		foreach (string entry in entries)
		{
			string name = entry;
			if (string.IsNullOrEmpty(name))
				continue;
			bool add = name[0] != '-';
			if (name[0] == '-' || name[0] == '+')
				name = SBStrUtils.__Global.StringRemove(name, 0, 1);
			if (name == "all")
				for (int k = 0; k <= last; k++)
					enable(k, add);
			for (int k = 0; k <= last && k < names.Length; k++)
			{
				if (SBStrUtils.__Global.StringEquals(name, names[k], true))
				{
					enable(k, add);
					if (add)
					{
						priority(k, next);
						next--;
					}
					break;
				}
			}
		}
	}
}
