/*
 * Manages the life of an SSH client connection. The constructor sets default limits and leaves the
 * SSH1 cipher slots empty. Open resets per-connection state under the shared write lock and may
 * send the identification string at once. Close takes the same lock before PerformClose closes
 * channels, sends a disconnect and hands off to the base class, and Destroy frees the lists,
 * big-number values, cipher objects and IV buffers the client holds. PublicKeyToKeyMaterial turns
 * a server key blob, either certificate-wrapped or a plain SSH key, into public key material and
 * can run key validation on it.
 */
namespace SBSSHClient
{
/// <summary>
///	<para>The class that implements the SSH client protocol.</para>
/// </summary>
public partial class TElSSHClient : SBSSHCommon.TElSSHClass
{
	
	/// <summary>
	/// Builds public key material from a server key blob whose first field is a length-prefixed
	/// algorithm name. DefaultAlg selects the parse: 2, 3 and 21 through 36 go through an X.509
	/// certificate, and every other value goes through a plain SSH key blob. It returns null when
	/// parsing fails and the exception handler does not rethrow. ValidationResult changes only when
	/// FireOnKeyValidate is true and DoKeyValidate runs; otherwise the caller's value is left as it
	/// was.
	/// </summary>
	protected internal SBPublicKeyCrypto.TElPublicKeyMaterial PublicKeyToKeyMaterial(byte[] Key, int DefaultAlg, bool FireOnKeyValidate, ref bool ValidationResult)
	{
		byte[] PublicKeyBlob = null;
		byte[] AlgName = null;
		SBX509.TElX509Certificate Certificate = null;
		SBSSHKeyStorage.TElSSHKey SSHKey = null;
		int CurveIndex = 0;
		int BlobLength = 0;
		SBPublicKeyCrypto.TElPublicKeyMaterial Result = null;
		try
		{
			try
			{
				// AlgName holds the name bytes after the 4-byte prefix, so the name field spans 4
				// + AlgName.Length bytes; every later offset is computed from that.
				AlgName = SBSSHUtils.__Global.ReadBuffer(Key, 0, (Key == null) ? 0 : ((System.Array)Key).Length);
				if ((DefaultAlg == 2) || (DefaultAlg == 3))
				{
					// Everything after the name field is the certificate, so its length is the
					// total length minus 4 minus the name length.
					SBUtils.__Global.SetLength(ref PublicKeyBlob, ((Key == null) ? 0 : ((System.Array)Key).Length) - 4 - ((AlgName == null) ? 0 : ((System.Array)AlgName).Length));
					SBUtils.__Global.SBMove(Key, 4 + ((AlgName == null) ? 0 : ((System.Array)AlgName).Length), PublicKeyBlob, 0, (PublicKeyBlob == null) ? 0 : ((System.Array)PublicKeyBlob).Length);
				}
				else if ((DefaultAlg >= 21) && (DefaultAlg <= 36))
				{
					// This branch expects a 4-byte field at name end (L + 4), a certificate length
					// at L + 8 and the certificate at L + 12. For a 7-byte name the fields sit at
					// 11 and 15, and the copy starts at offset 19. The first field must be between
					// 1 and 1000.
					BlobLength = (int) SBSSHUtils.__Global.ReadLength(Key, ((AlgName == null) ? 0 : AlgName.Length) + 4, (Key == null) ? 0 : Key.Length);
					if ((BlobLength == 0) || (BlobLength > 1000))
					{
						throw new SBSSHCommon.EElSSHError("Wrong request format");
					}
					BlobLength = (int) SBSSHUtils.__Global.ReadLength(Key, ((AlgName == null) ? 0 : AlgName.Length) + 8, (Key == null) ? 0 : Key.Length);
					// Caps the certificate length at 32768 before allocating, so a forged length
					// cannot force a huge buffer.
					if (BlobLength > 32768)
					{
						throw new SBSSHCommon.EElSSHError("Wrong request format");
					}
					SBUtils.__Global.SetLength(ref PublicKeyBlob, BlobLength);
					SBUtils.__Global.SBMove(Key, ((AlgName == null) ? 0 : AlgName.Length) + 12, PublicKeyBlob, 0, BlobLength);
				}
			}
			catch (System.Exception E)
			{
				// DefaultExceptionHandler decides whether the exception propagates; only when it
				// returns false does parsing fall back.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
				{
					throw;
				}
				// For the certificate codes a malformed wrapper is not fatal. The name is taken
				// from SSH2PublicStrings and the whole Key is treated as the certificate. For
				// other codes the method returns null here.
				if ((DefaultAlg == 2) || (DefaultAlg == 3) || ((DefaultAlg >= 21) && (DefaultAlg <= 36)))
				{
					AlgName = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2PublicStrings[DefaultAlg]);
					PublicKeyBlob = Key;
				}
				else
				{
					return Result;
				}
			}
			if ((DefaultAlg == 2) || (DefaultAlg == 3) || ((DefaultAlg >= 21) && (DefaultAlg <= 36)))
			{
				try
				{
					Certificate = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
					try
					{
						Certificate.LoadFromBuffer(PublicKeyBlob, 0, (PublicKeyBlob == null) ? 0 : ((System.Array)PublicKeyBlob).Length);
						// The key material is cloned because the certificate that owns the
						// original is freed in the finally block below.
						Result = Certificate.KeyMaterial.Clone() as SBPublicKeyCrypto.TElPublicKeyMaterial;
						if (FireOnKeyValidate)
						{
							// Validation handlers receive a TElSSHKey, so the certificate is
							// imported into a temporary key object that is freed right after
							// DoKeyValidate.
							SSHKey = new SBSSHKeyStorage.TElSSHKey();
							try
							{
								SSHKey.Import(Certificate);
								DoKeyValidate(SSHKey, ref ValidationResult);
							}
							finally
							{
								object TempObj = SSHKey;
								SBUtils.__Global.FreeAndNil(ref TempObj);
								SSHKey = TempObj as SBSSHKeyStorage.TElSSHKey;
							}
						}
					}
					finally
					{
						object TempObj1 = Certificate;
						SBUtils.__Global.FreeAndNil(ref TempObj1);
						Certificate = TempObj1 as SBX509.TElX509Certificate;
					}
				}
				catch (System.Exception Ex)
				{
					// A failure in loading or validation is swallowed unless the handler asks to
					// rethrow. If the clone succeeded before validation failed, that clone is
					// still returned.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(Ex, this.InternalObjectID))
					{
						throw;
					}
				}
			}
			else
			{
				SBUtils.__Global.SetLength(ref PublicKeyBlob, ((Key == null) ? 0 : ((System.Array)Key).Length) - 4 - ((AlgName == null) ? 0 : ((System.Array)AlgName).Length));
				SBUtils.__Global.SBMove(Key, 4 + ((AlgName == null) ? 0 : ((System.Array)AlgName).Length), PublicKeyBlob, 0, (PublicKeyBlob == null) ? 0 : ((System.Array)PublicKeyBlob).Length);
				SSHKey = new SBSSHKeyStorage.TElSSHKey();
				try
				{
					// The whole Key, including its name field, is handed to LoadPublicKeyFromBlob;
					// key material is built only when that call returns zero.
					if (SSHKey.LoadPublicKeyFromBlob(SBUtils.__Global.StringOfBytes(AlgName), Key, 0, (Key == null) ? 0 : ((System.Array)Key).Length) == 0)
					{
						if (FireOnKeyValidate)
						{
							// Validation runs before the Algorithm check, so handlers see every
							// successfully loaded key, even one whose Algorithm matches none of
							// the branches below and yields null.
							DoKeyValidate(SSHKey, ref ValidationResult);
						}
						if (SSHKey.Algorithm == 0)
						{
							// Algorithm 0 is loaded from the modulus and exponent. If LoadPublic
							// fails and is not rethrown, the half-built material is freed and null
							// is returned.
							Result = new SBPublicKeyCrypto.TElRSAKeyMaterial(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
							try
							{
								(Result as SBPublicKeyCrypto.TElRSAKeyMaterial).LoadPublic(SSHKey.RSAPublicModulus, 0, (SSHKey.RSAPublicModulus == null) ? 0 : ((System.Array)SSHKey.RSAPublicModulus).Length, SSHKey.RSAPublicExponent, 0, (SSHKey.RSAPublicExponent == null) ? 0 : ((System.Array)SSHKey.RSAPublicExponent).Length);
							}
							catch (System.Exception Ex)
							{
								if (SBBaseClasses.__Global.DefaultExceptionHandler(Ex, this.InternalObjectID))
								{
									throw;
								}
								object TempObj = Result;
								SBUtils.__Global.FreeAndNil(ref TempObj);
								Result = TempObj as SBPublicKeyCrypto.TElPublicKeyMaterial;
							}
						}
						else if (SSHKey.Algorithm == 1)
						{
							// Algorithm 1 is loaded from the four DSS values P, Q, G and Y, with
							// the same free-and-return-null handling on failure.
							Result = new SBPublicKeyCrypto.TElDSAKeyMaterial(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
							try
							{
								(Result as SBPublicKeyCrypto.TElDSAKeyMaterial).ImportPublicKey(SSHKey.DSSP, 0, (SSHKey.DSSP == null) ? 0 : ((System.Array)SSHKey.DSSP).Length, SSHKey.DSSQ, 0, (SSHKey.DSSQ == null) ? 0 : ((System.Array)SSHKey.DSSQ).Length, SSHKey.DSSG, 0, (SSHKey.DSSG == null) ? 0 : ((System.Array)SSHKey.DSSG).Length, SSHKey.DSSY, 0, (SSHKey.DSSY == null) ? 0 : ((System.Array)SSHKey.DSSY).Length);
							}
							catch (System.Exception Ex)
							{
								if (SBBaseClasses.__Global.DefaultExceptionHandler(Ex, this.InternalObjectID))
								{
									throw;
								}
								object TempObj1 = Result;
								SBUtils.__Global.FreeAndNil(ref TempObj1);
								Result = TempObj1 as SBPublicKeyCrypto.TElPublicKeyMaterial;
							}
						}
						else if (SSHKey.Algorithm == 2)
						{
							Result = new SBPublicKeyCrypto.TElECKeyMaterial(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
							// The curve index is DefaultAlg minus 8 only for codes 8 through 20,
							// and 0 otherwise. For example, DefaultAlg 10 gives index 2, so entry
							// 2 of SSH2EllipticCurvesConversionTable is used.
							if ((DefaultAlg >= 8) && (DefaultAlg <= 20))
							{
								CurveIndex = DefaultAlg - 8;
							}
							try
							{
								(Result as SBPublicKeyCrypto.TElECKeyMaterial).Curve = SBSSHConstants.__Global.SSH2EllipticCurvesConversionTable[CurveIndex];
							}
							catch (System.Exception Ex)
							{
								// A failed curve assignment, such as an index past the table, is
								// logged only at debug level and not rethrown; the method returns
								// null at once.
								if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent))
								{
									SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSHClient", "SBSSHClient", "TElSSHClient", 
										"PublicKeyToKeyMaterial", Ex);
								}
								object TempObj2 = Result;
								SBUtils.__Global.FreeAndNil(ref TempObj2);
								Result = TempObj2 as SBPublicKeyCrypto.TElPublicKeyMaterial;
								return Result;
							}
							try
							{
								(Result as SBPublicKeyCrypto.TElECKeyMaterial).ImportPublicKey(SSHKey.ECCQX, 0, (SSHKey.ECCQX == null) ? 0 : ((System.Array)SSHKey.ECCQX).Length, SSHKey.ECCQY, 0, (SSHKey.ECCQY == null) ? 0 : ((System.Array)SSHKey.ECCQY).Length);
							}
							catch (System.Exception Ex)
							{
								// A failed point import is also logged and not rethrown. Result is
								// freed to null and returned through the common exit.
								if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent))
								{
									SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSHClient", "SBSSHClient", "TElSSHClient", 
										"PublicKeyToKeyMaterial", Ex);
								}
								object TempObj3 = Result;
								SBUtils.__Global.FreeAndNil(ref TempObj3);
								Result = TempObj3 as SBPublicKeyCrypto.TElPublicKeyMaterial;
							}
						}
					}
				}
				finally
				{
					object TempObj4 = SSHKey;
					SBUtils.__Global.FreeAndNil(ref TempObj4);
					SSHKey = TempObj4 as SBSSHKeyStorage.TElSSHKey;
				}
			}
		}
		finally
		{
			// The temporary name and blob buffers are released on every exit path, including early
			// returns and rethrows.
			SBUtils.__Global.ReleaseArray(ref AlgName);
			SBUtils.__Global.ReleaseArray(ref PublicKeyBlob);
		}
		return Result;
	}
	
	/// <summary>
	/// Reports whether a key exchange is running; Open and the constructor both reset the flag to
	/// false.
	/// </summary>
	protected internal bool GetIsKexActive()
	{
		bool Result;
		Result = FKexActive;
		return Result;
	}
	
	protected internal override void DoCloseConnection()
	{
		base.DoCloseConnection();
	}
	
	/// <summary>
	/// True only when the server-to-client encryption code is one of the six values 31 through 36.
	/// </summary>
	protected internal bool IsInboundEncryptionAEAD()
	{
		bool Result;
		Result = (FSSH2Params.EncryptionAlgorithmSC == 31) || (FSSH2Params.EncryptionAlgorithmSC == 32) || (FSSH2Params.EncryptionAlgorithmSC == 33) || (FSSH2Params.EncryptionAlgorithmSC == 34) || (FSSH2Params.EncryptionAlgorithmSC == 35) || (FSSH2Params.EncryptionAlgorithmSC == 36);
		return Result;
	}
	
	/// <summary>
	/// True only for server-to-client MAC codes 19 and 20.
	/// </summary>
	protected internal bool IsInboundMacETM()
	{
		bool Result;
		Result = ((FSSH2Params.MacAlgorithmSC == 19) || (FSSH2Params.MacAlgorithmSC == 20));
		return Result;
	}
	
	/// <summary>
	/// True only for server-to-client MAC codes 16, 17 and 18.
	/// </summary>
	protected internal bool IsInboundMacAEAD()
	{
		bool Result;
		Result = ((FSSH2Params.MacAlgorithmSC == 16) || (FSSH2Params.MacAlgorithmSC == 17) || (FSSH2Params.MacAlgorithmSC == 18));
		return Result;
	}
	
	
	/// <summary>
	///	<para>Fires when the server's key validation is required.</para>
	/// </summary>
	/// <remarks>
	///	<para>The event is fired when the client receives the server's host key and needs to validate it.</para>
	///	<para>Handle this event to validate the server's key.</para>
	/// </remarks>
	public override event SBSSHCommon.TSSHKeyValidateEvent OnKeyValidate
	{
		add
		{
			base.OnKeyValidate += value;
		}
		
		remove
		{
			base.OnKeyValidate -= value;
		}
		
	}
	
	
	/// <summary>
	///	<para>This event is fired when the authentication has completed successfully.</para>
	/// </summary>
	public override event SBTypes.TNotifyEvent OnAuthenticationSuccess
	{
		add
		{
			base.OnAuthenticationSuccess += value;
		}
		
		remove
		{
			base.OnAuthenticationSuccess -= value;
		}
		
	}
	
	
	/// <summary>
	///	<para>This event is fired when another authentication attempt has failed.</para>
	/// </summary>
	public override event SBSSHCommon.TSSHAuthenticationFailedEvent OnAuthenticationFailed
	{
		add
		{
			base.OnAuthenticationFailed += value;
		}
		
		remove
		{
			base.OnAuthenticationFailed -= value;
		}
		
	}
	
	
	/// <summary>
	///	<para>This event is fired when the keyboard-interactive authentication dialog occurs.</para>
	/// </summary>
	/// <remarks>
	///	<para>This event is fired when the keyboard-interactive authentication dialog occurs.
	///SSH provides an extensive framework for a variety of authentication methods.
	///One of these methods is the keyboard-interactive authentication.</para>
	/// </remarks>
	public override event SBSSHCommon.TSSHAuthenticationKeyboardEvent OnAuthenticationKeyboard
	{
		add
		{
			base.OnAuthenticationKeyboard += value;
		}
		
		remove
		{
			base.OnAuthenticationKeyboard -= value;
		}
		
	}
	
	
	/// <summary>
	///	<para>This event is fired when the authentication starts.</para>
	/// </summary>
	/// <remarks>
	///	<para>This event is fired when the authentication starts.
	///SSH connections must be successfully authenticated in order to be established.
	///After authentication has completed successfully, the connection is considered valid.</para>
	/// </remarks>
	public override event SBSSHCommon.TSSHAuthenticationStartEvent OnAuthenticationStart
	{
		add
		{
			base.OnAuthenticationStart += value;
		}
		
		remove
		{
			base.OnAuthenticationStart -= value;
		}
		
	}
	
	
	/// <summary>
	///	<para>This event is fired when a new authentication attempt is started.</para>
	/// </summary>
	public override event SBSSHCommon.TSSHAuthenticationAttemptEvent OnAuthenticationAttempt
	{
		add
		{
			base.OnAuthenticationAttempt += value;
		}
		
		remove
		{
			base.OnAuthenticationAttempt -= value;
		}
		
	}
	
	
	/// <summary>
	///	<para>This event is fired when a banner has been received.</para>
	/// </summary>
	public override event SBSSHCommon.TSSHBannerEvent OnBanner
	{
		add
		{
			base.OnBanner += value;
		}
		
		remove
		{
			base.OnBanner -= value;
		}
		
	}
	
	/// <summary>
	/// Shuts the connection down without taking the shared lock; Close wraps it with the lock.
	/// FClosing makes a nested call during shutdown do nothing, and the finally block clears the
	/// flag so a later connection can be closed again.
	/// </summary>
	public void PerformClose(bool Forced, string CloseReason)
	{
		if (!FClosing)
		{
			FClosing = true;
			try
			{
				if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent))
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "PerformClose", 
						"Closing SSH client");
				}
				TElSSHClientTunnelConnection Channel = null;
				int i = 0;
				// The loop runs only when FChannels has at least one entry: stop becomes Count,
				// and i walks from 0 up to Count - 1.
				int stop = FChannels.Count - 1;
				if (i <= stop)
				{
					stop++;
					do
					{
						Channel = FChannels[i] as TElSSHClientTunnelConnection;
						// On SSH2 every channel is closed. On SSH1, shell and command tunnels are
						// left out, and any other version value closes none.
						if ((FVersion == 2) || ((FVersion == 1) && !(Channel.Tunnel is SBSSHCommon.TElShellSSHTunnel) && !(Channel.Tunnel is SBSSHCommon.TElCommandSSHTunnel)))
						{
							Channel.Close(false);
						}
						i++;
					}
					while (i != stop);
				}
				// A forced close skips all goodbye messages. A graceful close on SSH1 sends EOF
				// before the disconnect, while SSH2 sends a single disconnect with the
				// by-application reason code.
				if (!Forced)
				{
					if (FVersion == 1)
					{
						SSH1SendEOF();
						SSH1SendDisconnect(SBUtils.__Global.BytesOfString(CloseReason));
					}
					else
					{
						SSH2SendDisconnect(SBSSHConstants.__Global.SSH2_DISCONNECT_BY_APPLICATION, SBUtils.__Global.BytesOfString(CloseReason));
					}
				}
				// base.Close is called instead of Close so the overridden Close and its lock are
				// not entered again. The state then returns to csBefore so the client can be
				// opened anew.
				base.Close(Forced);
				FClientState = SBSSHClient.TSSHClientState.csBefore;
			}
			finally
			{
				FClosing = false;
			}
		}
	}
	
	public TElSSHClient(SBBaseClasses.Component AOwner)
	{
		// Sets defaults for a new client: 256 KiB maximum packet size, a 2048-byte minimum and
		// 2,048,000-byte default window, one authentication attempt, and five authentication
		// priorities all zero.
		FAuthenticationTypes = 22;
		SBMath.__Global.LCreate(out FSSH1ServerRSAParams.Modulus);
		SBMath.__Global.LCreate(out FSSH1ServerRSAParams.PublicExponent);
		SBMath.__Global.LCreate(out FSSH1HostRSAParams.Modulus);
		SBMath.__Global.LCreate(out FSSH1HostRSAParams.PublicExponent);
		FSSH1Params.SessionID = new byte[16];
		FSSH1Params.SessionKey = new byte[32];
		FDebugLevel = 1;
		FCloseIfNoActiveTunnels = false;
		FCertAuthMode = SBSSHClient.TSBSSHCertAuthMode.camAuto;
		FMaxSSHPacketSize = 262144;
		FRequestedRemoteForwardings = new SBLists.ArrayList() ;
		FAutoAdjustCiphers = true;
		FSSH1ZlibInitialized = false;
		FSSH2ZlibInitialized = false;
		FRenegotiating = false;
		FRequestPasswordChange = false;
		FPasswordChangeRequested = false;
		FAuthAttempts = 1;
		// SetLength allocates five slots, and the loop writes zero to each index from 0 to 4.
		SBUtils.__Global.SetLength(ref FAuthPriorities, 5);
		int i = 0;
		int stop = ((FAuthPriorities == null) ? 0 : FAuthPriorities.Length) - 1;
		if (i <= stop)
		{
			stop++;
			do
			{
				FAuthPriorities[i] = 0;
				i++;
			}
			while (i != stop);
		}
		FAuthOrder = SBSSHCommon.TSBSSHAuthOrder.aoDefault;
		FMinWindowSize = 2048;
		FDefaultWindowSize = 2048000;
		FKexActive = false;
		FForwardKexinit = false;
		FSSH1InputCrypto = null;
		FSSH1InputCrypto2 = null;
		FSSH1InputCrypto3 = null;
		FSSH1InputKey = null;
		FSSH1InputKey2 = null;
		FSSH1InputKey3 = null;
		FSSH1OutputCrypto = null;
		FSSH1OutputCrypto2 = null;
		FSSH1OutputCrypto3 = null;
		FSSH1OutputKey = null;
		FSSH1OutputKey2 = null;
		FSSH1OutputKey3 = null;
		// Both IVs start empty; Destroy releases them with ReleaseArray.
		SBUtils.__Global.SetLength(ref FClientIV, 0);
		SBUtils.__Global.SetLength(ref FServerIV, 0);
		FEarlyIdString = false;
	}
	
	public TElSSHClient() : this((SBBaseClasses.Component)null)
	{
	}
	
	/// <summary>
	/// Frees the resources this class owns before base.Destroy runs. The null checks skip cipher
	/// and key slots that were never created.
	/// </summary>
	public override void Destroy()
	{
		object TempObj = FRequestedRemoteForwardings;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		FRequestedRemoteForwardings = TempObj as SBLists.ArrayList;
		SBMath.__Global.LDestroy(ref FSSH1HostRSAParams.Modulus);
		SBMath.__Global.LDestroy(ref FSSH1HostRSAParams.PublicExponent);
		SBMath.__Global.LDestroy(ref FSSH1ServerRSAParams.Modulus);
		SBMath.__Global.LDestroy(ref FSSH1ServerRSAParams.PublicExponent);
		if (FSSH1InputCrypto != null)
		{
			object TempObj1 = FSSH1InputCrypto;
			SBUtils.__Global.FreeAndNil(ref TempObj1);
			FSSH1InputCrypto = TempObj1 as SBSymmetricCrypto.TElSymmetricCrypto;
		}
		if (FSSH1InputCrypto2 != null)
		{
			object TempObj2 = FSSH1InputCrypto2;
			SBUtils.__Global.FreeAndNil(ref TempObj2);
			FSSH1InputCrypto2 = TempObj2 as SBSymmetricCrypto.TElSymmetricCrypto;
		}
		if (FSSH1InputCrypto3 != null)
		{
			object TempObj3 = FSSH1InputCrypto3;
			SBUtils.__Global.FreeAndNil(ref TempObj3);
			FSSH1InputCrypto3 = TempObj3 as SBSymmetricCrypto.TElSymmetricCrypto;
		}
		if (FSSH1InputKey != null)
		{
			object TempObj4 = FSSH1InputKey;
			SBUtils.__Global.FreeAndNil(ref TempObj4);
			FSSH1InputKey = TempObj4 as SBSymmetricCrypto.TElSymmetricKeyMaterial;
		}
		if (FSSH1InputKey2 != null)
		{
			object TempObj5 = FSSH1InputKey2;
			SBUtils.__Global.FreeAndNil(ref TempObj5);
			FSSH1InputKey2 = TempObj5 as SBSymmetricCrypto.TElSymmetricKeyMaterial;
		}
		if (FSSH1InputKey3 != null)
		{
			object TempObj6 = FSSH1InputKey3;
			SBUtils.__Global.FreeAndNil(ref TempObj6);
			FSSH1InputKey3 = TempObj6 as SBSymmetricCrypto.TElSymmetricKeyMaterial;
		}
		if (FSSH1OutputCrypto != null)
		{
			object TempObj7 = FSSH1OutputCrypto;
			SBUtils.__Global.FreeAndNil(ref TempObj7);
			FSSH1OutputCrypto = TempObj7 as SBSymmetricCrypto.TElSymmetricCrypto;
		}
		if (FSSH1OutputCrypto2 != null)
		{
			object TempObj8 = FSSH1OutputCrypto2;
			SBUtils.__Global.FreeAndNil(ref TempObj8);
			FSSH1OutputCrypto2 = TempObj8 as SBSymmetricCrypto.TElSymmetricCrypto;
		}
		if (FSSH1OutputCrypto3 != null)
		{
			object TempObj9 = FSSH1OutputCrypto3;
			SBUtils.__Global.FreeAndNil(ref TempObj9);
			FSSH1OutputCrypto3 = TempObj9 as SBSymmetricCrypto.TElSymmetricCrypto;
		}
		if (FSSH1OutputKey2 != null)
		{
			object TempObj10 = FSSH1OutputKey2;
			SBUtils.__Global.FreeAndNil(ref TempObj10);
			FSSH1OutputKey2 = TempObj10 as SBSymmetricCrypto.TElSymmetricKeyMaterial;
		}
		if (FSSH1OutputKey3 != null)
		{
			object TempObj11 = FSSH1OutputKey3;
			SBUtils.__Global.FreeAndNil(ref TempObj11);
			FSSH1OutputKey3 = TempObj11 as SBSymmetricCrypto.TElSymmetricKeyMaterial;
		}
		SBUtils.__Global.ReleaseArray(ref FClientIV);
		SBUtils.__Global.ReleaseArray(ref FServerIV);
		// Zlib state is finalized only when one of the compression flags shows it was set up.
		if (FSSH1ZlibInitialized || FSSH2ZlibInitialized)
		{
			FinalizeZlib();
		}
		base.Destroy();
	}
	
	/// <summary>
	/// Prepares the client for a new connection. It checks the license, seeds the random generator,
	/// then resets parsing, protocol, server detection and counter state while holding the shared
	/// write lock.
	/// </summary>
	public void Open()
	{
		SBUtils.__Global.CheckLicenseKey();
		// Throws a license error only when a key is set and none of packages 13, 14 and 15 is
		// included; with no key set this check passes.
		if (SBUtils.__Global.SwSLicenseKeySet() && (!SBUtils.__Global.SwSPackageIncluded(13)) && (!SBUtils.__Global.SwSPackageIncluded(14)) && (!SBUtils.__Global.SwSPackageIncluded(15)))
		{
			string strmsg = "Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.";
			throw new SBBaseClasses.EElLicenseError(strmsg);
		}
		if (SBUtils.__Global.GetTimeLen() != 1)
		{
			SBSSHClient.__Global.TickCounter();
		}
		SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
		// The write lock keeps other users of the shared resource out while state is reset; Done
		// in the finally block releases it even when the early send throws.
		GetSharedResource().WaitToWrite();
		try
		{
			// Compression state left over from a previous session is finalized before the counters
			// and buffers are reset.
			if (FSSH1ZlibInitialized || FSSH2ZlibInitialized)
			{
				FinalizeZlib();
			}
			FInBufferIndex = 0;
			FInBufferNeeded = 255;
			FClientState = SBSSHClient.TSSHClientState.csBefore;
			SBUtils.__Global.SetLength(ref FServerSoftwareName, 0);
			FServerCloseReason = "";
			FLastError = 0;
			FSSH1State = SBSSHCommon.TSSH1State.stNotEncrypted;
			FSSH2State = SBSSHCommon.TSBSSHState.ssNotEncrypted;
			FLastChannelIndex = 0;
			// ClearChannels runs after FLastChannelIndex is zeroed, so channel numbering for the
			// new session starts again from zero.
			ClearChannels();
			FSSH1ClientLastMessage = -1;
			FSSH1ServerLastMessage = -1;
			FSSH2ClientSequenceNumber = 0;
			FSSH2ServerSequenceNumber = 0;
			FSSH2Params.EncCSBlockSize = 0;
			FSSH2Params.EncSCBlockSize = 0;
			FSSH2AuthenticationPassed = false;
			SBUtils.__Global.SetLength(ref FInSpool, 0);
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "Open", 
					"Opening SSH client");
			}
			FErrorString = "";
			FIsTectia = false;
			FIsNewTectia = false;
			FIsFreeSSHD = false;
			FIsFreSSH = false;
			FIsTectiaExtremeSwitch = false;
			FIsOpenSSH = false;
			FIsPMPServer = false;
			FIsZServer = false;
			FIsf7u12 = false;
			FIsServUServer = false;
			FIsMaverick = false;
			FWrkArdCerts = false;
			FKexInitSent = false;
			FRenegotiating = false;
			// The symmetric cipher order is rebuilt on each Open, after the server-detection flags
			// are cleared.
			ArrangeSymmetricCiphers();
			FKbdIntName = "";
			FKbdIntInstruction = "";
			FPasswordChangeRequested = false;
			FServerKey.Clear();
			FTotalBytesSent = 0L;
			FTotalBytesReceived = 0L;
			FKexActive = false;
			FObfuscationSeedSent = false;
			FPreferredRSAPublicKeyAlg = 1;
			SSH2ResetPacketBatch();
			// With FEarlyIdString set, the client sends its identification string without waiting
			// for the server. Version 2 is chosen when bit 2 of FVersions is set, and version 1
			// otherwise.
			if (FEarlyIdString)
			{
				if ((FVersions & 2) == 2)
				{
					FVersion = 2;
				}
				else
				{
					FVersion = 1;
				}
				if (FObfuscateHandshake)
				{
					// If sending the seed fails and the handler does not rethrow, error 102 is
					// raised and the connection is closed through CloseByError.
					try
					{
						SendObfuscationSeed();
					}
					catch (System.Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
						{
							throw;
						}
						DoError(102);
						CloseByError("Cannot initialize obfuscation");
					}
				}
				SendIdentificationString(false);
			}
		}
		finally
		{
			GetSharedResource().Done();
		}
	}
	
	/// <summary>
	///	<para>Closes the SSH connection.</para>
	/// </summary>
	public override void Close(bool Forced = false)
	{
		// Takes the shared write lock around PerformClose so a close cannot interleave with Open
		// or other writers, and releases the lock in the finally block.
		GetSharedResource().WaitToWrite();
		try
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "Close", 
					"Closing the connection");
				if (Forced)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "Close", 
						"This is a forced (quiet/non-graceful) closure");
				}
			}
			// The fixed reason text goes into the disconnect message that a graceful close sends.
			PerformClose(Forced, "Connection closed");
		}
		finally
		{
			GetSharedResource().Done();
		}
	}
}
}
