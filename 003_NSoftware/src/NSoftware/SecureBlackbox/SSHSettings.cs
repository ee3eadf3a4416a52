/*
 * Holds SSH session settings in public fields behind get/set method pairs and public properties,
 * and copies a subset of them onto a TElSSHClass instance in SetTransportSecureShell. The property
 * setters only store values. The five algorithm lists are kept as raw strings and are read only
 * when SetTransportSecureShell calls the matching two-argument FSet overloads. Each overload turns
 * a comma- or semicolon-separated list of names, each optionally prefixed with + or -, into
 * per-index enable flags and descending priorities on the client. The stored list strings stay
 * unchanged.
 */
using SBUtils;
using SBSSHCommon;
using SBStrUtils;
using SBSSHConstants;
namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The fields are public, so code can write them directly and bypass the setters' checks. For
	/// example, FGetBaseConfiguration reports 0 for any stored value outside 0..3.
	/// </summary>
	[SBUtils.SBOwnType("SSHSettings", 2368, "")]
	public class SSHSettings : SBComponentBase
	{
		/// <summary>
		/// Kept in 0..3 when written through FSetBaseConfiguration. Direct writes can leave other
		/// values, which the getter then reports as 0.
		/// </summary>
		public int FBaseConfiguration;
		/// <summary>
		/// A bit set in which only bits 1 and 2 survive FSetVersions. The constructor sets it to 2,
		/// so only bit 2 is on by default.
		/// </summary>
		public short FVersions;
		/// <summary>
		/// Raw list strings, null until assigned. They are parsed only inside
		/// SetTransportSecureShell, so names that match no table entry go unnoticed until then, and
		/// even then they are skipped without error.
		/// </summary>
		public string FPublicKeyAlgorithms;
		public string FKexAlgorithms;
		public string FEncryptionAlgorithms;
		public string FMacAlgorithms;
		public string FCompressionAlgorithms;
		public bool FAutoAdjustCiphers;
		public int FCompressionLevel;
		public bool FForceCompression;
		public int FDefaultWindowSize;
		public int FMinWindowSize;
		public int FMaxSSHPacketSize;
		public bool FObfuscateHandshake;
		public string FObfuscationPassword;
		public string FSoftwareName;
		public bool FRequestPasswordChange;
		public int FHandshakeTimeout;
		public bool FLingerWhenClosing;
		
		/// <summary>
		/// The switch returns 0 for any value outside 0..3, so callers always receive one of the
		/// four known configurations.
		/// </summary>
		public int FGetBaseConfiguration() 
		{
			#region Main Code
			switch (FBaseConfiguration)
			{
				case 0: return 0;
				case 1: return 1;
				case 2: return 2;
				case 3: return 3;
				default: return 0;
			}
			#endregion

		}

		/// <summary>
		/// Values outside 0..3 call ErrorHelpers.ErrorRaise with code 1048580. The return after it
		/// is reached only if that call returns, and the field is left unchanged in that case.
		/// </summary>
		public void FSetBaseConfiguration([SBEnumType("SecureTransportPredefinedConfiguration")] int value) 
		{
			#region Main Code
			switch (value)
			{
				case 0: FBaseConfiguration = 0; return;
				case 1: FBaseConfiguration = 1; return;
				case 2: FBaseConfiguration = 2; return;
				case 3: FBaseConfiguration = 3; return;
				default: 
					ErrorHelpers.ErrorRaise(1048580, "Unsupported SSH base configuration");
					return;
			}
			#endregion

		}

		public int FGetVersions() 
		{
			#region Main Code
			return FVersions;
			#endregion

		}

		/// <summary>
		/// Rebuilds the field from zero and copies only bits 1 and 2, dropping all others. Example:
		/// value 7 gives 3, value 4 gives 0, and value 6 gives 2.
		/// </summary>
		public void FSetVersions(int value) 
		{
			#region Main Code
			FVersions = 0;
			if ((value & 1) != 0)
				FVersions = (short)(FVersions | 1);
			if ((value & 2) != 0)
				FVersions = (short)(FVersions | 2);
			#endregion

		}

		public string FGetPublicKeyAlgorithms() 
		{
			#region Main Code
			return FPublicKeyAlgorithms;
			#endregion

		}

		/// <summary>
		/// Only stores the string; it is checked and applied later by the two-argument overload
		/// with the same name.
		/// </summary>
		public void FSetPublicKeyAlgorithms(string value) 
		{
			#region Main Code
			FPublicKeyAlgorithms = value;
			#endregion

		}

		public string FGetKexAlgorithms() 
		{
			#region Main Code
			return FKexAlgorithms;
			#endregion

		}

		public void FSetKexAlgorithms(string value) 
		{
			#region Main Code
			FKexAlgorithms = value;
			#endregion

		}

		public string FGetEncryptionAlgorithms() 
		{
			#region Main Code
			return FEncryptionAlgorithms;
			#endregion

		}

		public void FSetEncryptionAlgorithms(string value) 
		{
			#region Main Code
			FEncryptionAlgorithms = value;
			#endregion

		}

		public string FGetMacAlgorithms() 
		{
			#region Main Code
			return FMacAlgorithms;
			#endregion

		}

		public void FSetMacAlgorithms(string value) 
		{
			#region Main Code
			FMacAlgorithms = value;
			#endregion

		}

		public string FGetCompressionAlgorithms() 
		{
			#region Main Code
			return FCompressionAlgorithms;
			#endregion

		}

		public void FSetCompressionAlgorithms(string value) 
		{
			#region Main Code
			FCompressionAlgorithms = value;
			#endregion

		}

		public bool FGetAutoAdjustCiphers() 
		{
			#region Main Code
			return FAutoAdjustCiphers;
			#endregion

		}

		public void FSetAutoAdjustCiphers(bool value) 
		{
			#region Main Code
			FAutoAdjustCiphers = value;
			#endregion

		}

		public int FGetCompressionLevel() 
		{
			#region Main Code
			return FCompressionLevel;
			#endregion

		}

		public void FSetCompressionLevel(int value) 
		{
			#region Main Code
			FCompressionLevel = value;
			#endregion

		}

		public bool FGetForceCompression() 
		{
			#region Main Code
			return FForceCompression;
			#endregion

		}

		public void FSetForceCompression(bool value) 
		{
			#region Main Code
			FForceCompression = value;
			#endregion

		}

		public int FGetDefaultWindowSize() 
		{
			#region Main Code
			return FDefaultWindowSize;
			#endregion

		}

		public void FSetDefaultWindowSize(int value) 
		{
			#region Main Code
			FDefaultWindowSize = value;
			#endregion

		}

		public int FGetMinWindowSize() 
		{
			#region Main Code
			return FMinWindowSize;
			#endregion

		}

		public void FSetMinWindowSize(int value) 
		{
			#region Main Code
			FMinWindowSize = value;
			#endregion

		}

		public int FGetMaxSSHPacketSize() 
		{
			#region Main Code
			return FMaxSSHPacketSize;
			#endregion

		}

		public void FSetMaxSSHPacketSize(int value) 
		{
			#region Main Code
			FMaxSSHPacketSize = value;
			#endregion

		}

		public bool FGetObfuscateHandshake() 
		{
			#region Main Code
			return FObfuscateHandshake;
			#endregion

		}

		public void FSetObfuscateHandshake(bool value) 
		{
			#region Main Code
			FObfuscateHandshake = value;
			#endregion

		}

		public string FGetObfuscationPassword() 
		{
			#region Main Code
			return FObfuscationPassword;
			#endregion

		}

		public void FSetObfuscationPassword(string value) 
		{
			#region Main Code
			FObfuscationPassword = value;
			#endregion

		}

		public string FGetSoftwareName() 
		{
			#region Main Code
			return FSoftwareName;
			#endregion

		}

		public void FSetSoftwareName(string value) 
		{
			#region Main Code
			FSoftwareName = value;
			#endregion

		}

		public bool FGetRequestPasswordChange() 
		{
			#region Main Code
			return FRequestPasswordChange;
			#endregion

		}

		public void FSetRequestPasswordChange(bool value) 
		{
			#region Main Code
			FRequestPasswordChange = value;
			#endregion

		}

		public int FGetHandshakeTimeout() 
		{
			#region Main Code
			return FHandshakeTimeout;
			#endregion

		}

		public void FSetHandshakeTimeout(int value) 
		{
			#region Main Code
			FHandshakeTimeout = value;
			#endregion

		}

		public string FGetClientInstallationID() 
		{
			#region Main Code
			return "";
			#endregion

		}

		public void FSetClientInstallationID(string value) 
		{
		}

		public bool FGetDoNotLookupCounterpartyPKHost() 
		{
			#region Main Code
			return false;
			#endregion

		}

		public void FSetDoNotLookupCounterpartyPKHost(bool value) 
		{
		}

		public string FGetSendKeyCheckHostRequest() 
		{
			#region Main Code
			return "";
			#endregion

		}

		public void FSetSendKeyCheckHostRequest(string value) 
		{
		}

		public string FGetOfflineCacheData() 
		{
			#region Main Code
			return "";
			#endregion

		}

		public void FSetOfflineCacheData(string value) 
		{
		}

		public string FGetOfflineEndpointID() 
		{
			#region Main Code
			return "";
			#endregion

		}

		public void FSetOfflineEndpointID(string value) 
		{
		}

		public string FGetConfigurationHandlerUsername() 
		{
			#region Main Code
			return "";
			#endregion

		}

		public void FSetConfigurationHandlerUsername(string value) 
		{
		}

		public bool FGetDisableSSHExtensions() 
		{
			#region Main Code
			return false;
			#endregion

		}

		public void FSetDisableSSHExtensions(bool value) 
		{
		}

		public bool FGetLingerWhenClosing() 
		{
			#region Main Code
			return FLingerWhenClosing;
			#endregion

		}

		public void FSetLingerWhenClosing(bool value) 
		{
			#region Main Code
			FLingerWhenClosing = value;
			#endregion

		}

		/// <summary>
		/// Applies a public-key list to the client over table indexes 0..40. Trace for "+x,-y;z":
		/// commas become semicolons, then splitting yields "+x", "-y" and "z". The first entry
		/// enables x with priority 10000, the second disables y without touching its priority, and
		/// the third enables z with priority 9999. Entries apply in order, so "-all;+x" leaves only
		/// x enabled.
		/// </summary>
		public void FSetPublicKeyAlgorithms(SBSSHCommon.TElSSHClass SecureClient, string s) 
		{
			#region Main Code
			// The priority counter starts at 10000 and drops by one per enabled name, so earlier
			// names in the list get larger numbers. Removals do not consume a number.
			int j = 10000;
			short k;
			
			string[] algs;

			// Treats commas and semicolons as the same separator, so both styles and mixed lists
			// split the same way.
			s = SBStrUtils.__Global.StringReplace(s, ",", ";");
			algs = SBStrUtils.__Global.StringSplit(s, ';', true);
			
			if (algs != null)
				foreach (string curr_alg in algs)
				{
					s = curr_alg;
					bool add = true;
					// A leading '-' turns the entry into a removal. A leading '+' or '-' is
					// stripped before the name lookup, and an entry with no prefix counts as an
					// addition.
					if (s[0] == '-')
						add = false;
					if (s[0] == '-' || s[0] == '+')
						s = SBStrUtils.__Global.StringRemove(s, 0, 1);
					// "all" sets every index to the same flag but assigns no priorities. The
					// lookup below still runs for "all" and only acts if a table entry equals it.
					if (s == "all")
						for (k = 0; k <= 40; k++)
							SecureClient.set_PublicKeyAlgorithms(k, add);

					// Linear search of the name table. The break stops at the first match, so each
					// entry affects at most one index, and an unmatched name changes nothing.
					for (k = 0; k <= 40; k++)
					{
						if (SBStrUtils.__Global.StringEquals(s, SBSSHConstants.__Global.SSH2PublicStrings[k], true))
						{
							SecureClient.set_PublicKeyAlgorithms(k, add);
							if (add)
							{
								// Only enabled entries receive a priority. Listing the same name
								// twice enables it again and overwrites its priority with the
								// later, smaller number.
								SecureClient.set_PublicKeyAlgorithmPriorities(k, j);
								j--;
							}
							break;
						}
					}
				}
			#endregion

		}

		/// <summary>
		/// Same parsing and priority scheme as FSetPublicKeyAlgorithms, over key exchange table
		/// indexes 0..28.
		/// </summary>
		public void FSetKexAlgorithms(SBSSHCommon.TElSSHClass SecureClient, string s) 
		{
			#region Main Code
			int j = 10000;
			short k;
			
			string[] algs;

			s = SBStrUtils.__Global.StringReplace(s, ",", ";");
			algs = SBStrUtils.__Global.StringSplit(s, ';', true);
			
			if (algs != null)
				foreach (string curr_alg in algs)
				{
					s = curr_alg;
					bool add = true;
					if (s[0] == '-')
						add = false;
					if (s[0] == '-' || s[0] == '+')
						s = SBStrUtils.__Global.StringRemove(s, 0, 1);
					if (s == "all")
						for (k = 0; k <= 28; k++)
							SecureClient.set_KexAlgorithms(k, add);
					for (k = 0; k <= 28; k++)
					{
						if (SBStrUtils.__Global.StringEquals(s, SBSSHConstants.__Global.SSH2KexStrings[k], true))
						{
							SecureClient.set_KexAlgorithms(k, add);
							if (add)
							{
								SecureClient.set_KexAlgorithmPriorities(k, j);
								j--;
							}
							break;
						}
					}
				}
			#endregion

		}

		/// <summary>
		/// Same scheme over cipher table indexes 0..36. Unlike the other lists, enable flags are
		/// set through the client's indexer, while priorities still use a setter method.
		/// </summary>
		public void FSetEncryptionAlgorithms(SBSSHCommon.TElSSHClass SecureClient, string s) 
		{
			#region Main Code
			int j = 10000;
			short k;
			
			string[] algs;

			s = SBStrUtils.__Global.StringReplace(s, ",", ";");
			algs = SBStrUtils.__Global.StringSplit(s, ';', true);
			
			if (algs != null)
				foreach (string curr_alg in algs)
				{
					s = curr_alg;
					bool add = true;
					if (s[0] == '-')
						add = false;
					if (s[0] == '-' || s[0] == '+')
						s = SBStrUtils.__Global.StringRemove(s, 0, 1);
					if (s == "all")
						for (k = 0; k <= 36; k++)
							SecureClient[k] = add;
					for (k = 0; k <= 36; k++)
					{
						if (SBStrUtils.__Global.StringEquals(s, SBSSHConstants.__Global.SSH2CipherStrings[k], true))
						{
							SecureClient[k] = add;
							if (add)
							{
								SecureClient.set_EncryptionAlgorithmPriorities(k, j);
								j--;
							}
							break;
						}
					}
				}
			#endregion

		}

		/// <summary>
		/// Same scheme over MAC table indexes 0..20.
		/// </summary>
		public void FSetMacAlgorithms(SBSSHCommon.TElSSHClass SecureClient, string s) 
		{
			#region Main Code
			int j = 10000;
			short k;
			
			string[] algs;

			s = SBStrUtils.__Global.StringReplace(s, ",", ";");
			algs = SBStrUtils.__Global.StringSplit(s, ';', true);
			
			if (algs != null)
				foreach (string curr_alg in algs)
				{
					s = curr_alg;
					bool add = true;
					if (s[0] == '-')
						add = false;
					if (s[0] == '-' || s[0] == '+')
						s = SBStrUtils.__Global.StringRemove(s, 0, 1);
					if (s == "all")
						for (k = 0; k <= 20; k++)
							SecureClient.set_MacAlgorithms(k, add);
					for (k = 0; k <= 20; k++)
					{
						if (SBStrUtils.__Global.StringEquals(s, SBSSHConstants.__Global.SSH2MacStrings[k], true))
						{
							SecureClient.set_MacAlgorithms(k, add);
							if (add)
							{
								SecureClient.set_MacAlgorithmPriorities(k, j);
								j--;
							}
							break;
						}
					}
				}
			#endregion

		}

		/// <summary>
		/// Same scheme over the three compression table indexes 0..2. With only three entries, the
		/// priorities assigned run from 10000 down to no lower than 9998.
		/// </summary>
		public void FSetCompressionAlgorithms(SBSSHCommon.TElSSHClass SecureClient, string s) 
		{
			#region Main Code
			int j = 10000;
			short k;
			
			string[] algs;

			s = SBStrUtils.__Global.StringReplace(s, ",", ";");
			algs = SBStrUtils.__Global.StringSplit(s, ';', true);
			
			if (algs != null)
				foreach (string curr_alg in algs)
				{
					s = curr_alg;
					bool add = true;
					if (s[0] == '-')
						add = false;
					if (s[0] == '-' || s[0] == '+')
						s = SBStrUtils.__Global.StringRemove(s, 0, 1);
					if (s == "all")
						for (k = 0; k <= 2; k++)
							SecureClient.set_CompressionAlgorithms(k, add);
					for (k = 0; k <= 2; k++)
					{
						if (SBStrUtils.__Global.StringEquals(s, SBSSHConstants.__Global.SSH2CompStrings[k], true))
						{
							SecureClient.set_CompressionAlgorithms(k, add);
							if (add)
							{
								SecureClient.set_CompressionAlgorithmPriorities(k, j);
								j--;
							}
							break;
						}
					}
				}
			#endregion

		}

		/// <summary>
		/// Sets defaults for the fields used elsewhere. The algorithm lists and the handshake
		/// password stay null, so SetTransportSecureShell skips list parsing for them until they
		/// are assigned.
		/// </summary>
		public SSHSettings() 
		{
			FVersions = 2;
			FBaseConfiguration = 0;
			FDefaultWindowSize = 2048000;
			FMinWindowSize = 2048;
			FMaxSSHPacketSize = 262144;
			FCompressionLevel = 6;
			FAutoAdjustCiphers = true;
			FHandshakeTimeout = 45;
			FLingerWhenClosing = false;
			FSoftwareName = "SecureBlackbox";
		}

		/// <summary>
		/// Only defers to the base class and does not restore the constructor's field values.
		/// </summary>
		public override void DoDefault() 
		{
			base.DoDefault();
		}

		/// <summary>
		/// Returns the raw stored bit set as short, while the Versions property exposes the same
		/// value as int.
		/// </summary>
		public short GetVersions() 
		{
			return FVersions;
		}

		/// <summary>
		/// Pushes settings onto the client in a fixed order: the five algorithm lists first, then
		/// the software name, compression and handshake values. Window sizes, packet size,
		/// versions, timeout, AutoAdjustCiphers, RequestPasswordChange and LingerWhenClosing are
		/// not applied here.
		/// </summary>
		public void SetTransportSecureShell(TElSSHClass SecureClient) 
		{
			FSetPublicKeyAlgorithms(SecureClient, FPublicKeyAlgorithms);
			FSetKexAlgorithms(SecureClient, FKexAlgorithms);
			FSetEncryptionAlgorithms(SecureClient, FEncryptionAlgorithms);
			FSetMacAlgorithms(SecureClient, FMacAlgorithms);
			FSetCompressionAlgorithms(SecureClient, FCompressionAlgorithms);
			// The software name is copied only when it is non-null and non-empty, so clearing
			// SoftwareName keeps whatever name the client already has instead of sending an empty
			// one.
			string temp_string = FSoftwareName;
			int temp_int;
			if (temp_string != null)
			{
				temp_int = temp_string.Length;
			}
			else
			{
				temp_int = 0;
			}
			if (temp_int > 0)
				SecureClient.SoftwareName = FSoftwareName;
			SecureClient.ForceCompression = FForceCompression;
			SecureClient.CompressionLevel = FCompressionLevel;
			SecureClient.ObfuscateHandshake = FObfuscateHandshake;
			SecureClient.ObfuscationPassword = FObfuscationPassword;
		}


		/// <summary>
		/// Each property delegates to its FGet/FSet pair, so range checks live only in those
		/// methods. Assigning BaseConfiguration an unsupported value raises the error from
		/// FSetBaseConfiguration.
		/// </summary>
		[SBEnumType("SecureTransportPredefinedConfiguration")]
		public int BaseConfiguration {
			get { return FGetBaseConfiguration(); }
			set { FSetBaseConfiguration(value); }
		}
		/// <summary>
		/// The setter masks to bits 1 and 2, so reading the property back can differ from what was
		/// assigned.
		/// </summary>
		public int Versions {
			get { return FGetVersions(); }
			set { FSetVersions(value); }
		}
		public string PublicKeyAlgorithms {
			get { return FGetPublicKeyAlgorithms(); }
			set { FSetPublicKeyAlgorithms(value); }
		}
		public string KexAlgorithms {
			get { return FGetKexAlgorithms(); }
			set { FSetKexAlgorithms(value); }
		}
		public string EncryptionAlgorithms {
			get { return FGetEncryptionAlgorithms(); }
			set { FSetEncryptionAlgorithms(value); }
		}
		public string MacAlgorithms {
			get { return FGetMacAlgorithms(); }
			set { FSetMacAlgorithms(value); }
		}
		public string CompressionAlgorithms {
			get { return FGetCompressionAlgorithms(); }
			set { FSetCompressionAlgorithms(value); }
		}
		public bool AutoAdjustCiphers {
			get { return FGetAutoAdjustCiphers(); }
			set { FSetAutoAdjustCiphers(value); }
		}
		public int CompressionLevel {
			get { return FGetCompressionLevel(); }
			set { FSetCompressionLevel(value); }
		}
		public bool ForceCompression {
			get { return FGetForceCompression(); }
			set { FSetForceCompression(value); }
		}
		public int DefaultWindowSize {
			get { return FGetDefaultWindowSize(); }
			set { FSetDefaultWindowSize(value); }
		}
		public int MinWindowSize {
			get { return FGetMinWindowSize(); }
			set { FSetMinWindowSize(value); }
		}
		public int MaxSSHPacketSize {
			get { return FGetMaxSSHPacketSize(); }
			set { FSetMaxSSHPacketSize(value); }
		}
		public bool ObfuscateHandshake {
			get { return FGetObfuscateHandshake(); }
			set { FSetObfuscateHandshake(value); }
		}
		public string ObfuscationPassword {
			get { return FGetObfuscationPassword(); }
			set { FSetObfuscationPassword(value); }
		}
		public string SoftwareName {
			get { return FGetSoftwareName(); }
			set { FSetSoftwareName(value); }
		}
		public bool RequestPasswordChange {
			get { return FGetRequestPasswordChange(); }
			set { FSetRequestPasswordChange(value); }
		}
		public int HandshakeTimeout {
			get { return FGetHandshakeTimeout(); }
			set { FSetHandshakeTimeout(value); }
		}
	}
}
