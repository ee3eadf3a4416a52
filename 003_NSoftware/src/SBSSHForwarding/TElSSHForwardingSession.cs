/*
 * Runs one SSH client connection on its own thread on behalf of a forwarding owner. Execute opens
 * a socket using the owner's network settings, drives the SSH handshake, and then runs a receive
 * loop that also sends keep-alives and queued messages. Everything is torn down in nested finally
 * blocks. The client's events are wired to this object's On* handlers, which move bytes through
 * the socket and pass each client event on to the owner's handlers: the arguments go into FLast*
 * fields and a parameterless Do* method is called under FGuiCS. Connection and tunnel-state lists
 * have their own locks, and FCS serializes calls into the client. Virtual hooks let subclasses act
 * at each stage.
 */
using System;
using SBThreading;
using SBSSHCommon;
using SBSSHKeyStorage;
using SBStringList;
using SBSecureBlackbox;
using SBBaseClasses;
using SBTypes;
using SBUtils;
using SBLists;
using SBSSHTunnels;
using SBSSHClient;
using System.Threading;
using SBSocketCommon;
using SBSocket;

namespace SBSSHForwarding
{
	public class TElSSHForwardingSession : TElThread, IDisposable, SBBaseClasses.IElDisposalTarget
	{
		internal SBSSHCommon.TSSHReceiveEvent FOnReceive;
		internal SBSSHCommon.TSSHSendEvent FOnSend;

		/// <summary>
		/// Scratch slots that carry one event's arguments into the parameterless Do* methods. The
		/// On* handlers fill them while holding FGuiCS, so two events never overwrite each other's
		/// values mid-call.
		/// </summary>
		internal SBSSHKeyStorage.TElSSHKey FLastKey;
		internal int FLastInt;
		internal int FLastInt2;
		internal SBStringList.TElStringList FLastStrList1;
		internal SBStringList.TElStringList FLastStrList2;
		internal bool[] FLastBits;
		internal bool FLastBool;
		internal object FLastObj;
		internal string FLastStr1;
		internal string FLastStr2;
		internal byte[] FLastBuf1;
		internal byte[] FLastBuf2;
		/// <summary>
		/// Live forwarded connections, guarded by FConnListCS. Destroy waits until this list is
		/// empty.
		/// </summary>
		internal SBLists.ArrayList FConnections;
		internal TElSSHForwardedConnection FLastConn;
		internal TElSSHForwardingTunnel FLastFwdTunnel;
		/// <summary>
		/// Tunnel states, guarded by FStatesCS. CloseTunnel removes entries from it, and
		/// ActiveTunnelsExist scans it for any active one.
		/// </summary>
		internal SBLists.ArrayList FStates;
		internal SBThreading.TElCriticalSection FStatesCS;
		internal SBSSHCommon.TElShellSSHTunnel FShellTunnel;
		/// <summary>
		/// Queue filled by ScheduleSpecialMessage and drained by the Execute loop, both under FCS.
		/// </summary>
		internal SBLists.ArrayList FScheduledSpecialMessages;

		protected internal SBBaseClasses.TElDisposalHelper FDisposalHelper = new SBBaseClasses.TElDisposalHelper();

		protected internal TElSSHCustomForwarding FOwner;
		protected internal SBSSHClient.TElSSHClient FClient;
		protected internal SBSocket.TElSocket FSocket;
		/// <summary>
		/// Shared by FClient and FShellTunnel, so the shell channel is registered with the same
		/// client.
		/// </summary>
		protected internal SBSSHCommon.TElSSHTunnelList FTunnelList = new SBSSHCommon.TElSSHTunnelList((SBBaseClasses.Component)null);
		protected internal string FUsername;
		protected internal string FPassword;
		protected internal int FForwardedPort;
		protected internal string FDestHost;
		protected internal int FDestPort;
		/// <summary>
		/// Set by send, receive, close and error paths. Any true value ends both the handshake loop
		/// and the main loop in Execute.
		/// </summary>
		protected internal bool FError;
		protected internal bool FNonFatalError;
		protected internal int FLastNonFatalError;
		protected internal TSBSSHConnectionEvent FOnConnectionOpen;
		protected internal TSBSSHConnectionEvent FOnConnectionChange;
		protected internal TSBSSHConnectionEvent FOnConnectionRemove;
		/// <summary>
		/// Held around every Do* call, so owner event handlers never run concurrently from this
		/// session.
		/// </summary>
		protected internal SBThreading.TElCriticalSection FGuiCS;
		protected internal int FChannelCount;
		/// <summary>
		/// Serializes calls into FClient, which is built with ThreadSafe = false. The session
		/// thread takes it around DataAvailable, and other threads take it in RenegotiateCiphers
		/// and the message queue methods.
		/// </summary>
		protected internal SBThreading.TElCriticalSection FCS;
		protected internal SBThreading.TElCriticalSection FConnListCS;
		protected internal string FKbdIntName = "";
		protected internal string FKbdIntInstruction = "";
		protected internal bool FFlushCachedData = true;
		/// <summary>
		/// FCloseCalled and FCloseWait together choose the argument passed to FSocket.Close when
		/// Execute finishes.
		/// </summary>
		protected internal bool FCloseWait;
		protected internal bool FCloseCalled;
		/// <summary>
		/// Refreshed on every successful send and receive. Keep-alive and inactivity checks in
		/// Execute measure from this tick.
		/// </summary>
		protected internal uint FLastActivityTick;

		/// <summary>
		/// FreeAndNil takes a ref object, so the typed field is copied into an object slot, freed,
		/// and then assigned back from whatever is left in that slot, cast to T.
		/// </summary>
		private static void FreeAndNilField<T>(ref T Field) where T : class
		{
			object Obj = Field;
			SBUtils.__Global.FreeAndNil(ref Obj);
			Field = Obj as T;
		}

		/// <summary>
		/// Goes through the thread's Synchronize. DoSynchronize, which every handler here uses,
		/// instead calls the method directly on the current thread.
		/// </summary>
		protected internal void MySynchronize(SBThreading.TThreadMethod AMethod)
		{
			Synchronize(AMethod);
		}

		protected internal void DoSynchronize(SBThreading.TThreadMethod Func)
		{
			Func();
		}

		/// <summary>
		/// Records the server software name on the owner, then lets the owner's handler decide.
		/// Validate is copied into FLastBool and back out, so a handler that leaves it unchanged
		/// keeps the client's original verdict.
		/// </summary>
		protected internal void OnClientKeyValidate(object Sender, SBSSHKeyStorage.TElSSHKey ServerKey, ref System.Boolean Validate)
		{
			if (FOwner != null)
			{
				FOwner.FServerSoftwareName = FClient.ServerSoftwareName;
			}

			if (FOwner.FOnKeyValidate == null)
			{
				return;
			}

			FGuiCS.Acquire();
			try
			{
				FLastKey = ServerKey;
				FLastBool = Validate;
				DoSynchronize(DoKeyValidate);
				Validate = FLastBool;
			}
			finally
			{
				FGuiCS.Release();
			}
		}


		/// <summary>
		/// Forwards only when the owner has a handler. The success event carries no data, so no
		/// FLast* slot is filled.
		/// </summary>
		protected internal void OnClientAuthSuccess(object Sender)
		{
			if (FOwner.FOnAuthenticationSuccess == null)
			{
				return;
			}

			FGuiCS.Acquire();
			try
			{
				DoSynchronize(DoAuthSuccess);
			}
			finally
			{
				FGuiCS.Release();
			}
		}


		protected internal void OnClientAuthFailed(object Sender, int AuthType)
		{
			if (FOwner.FOnAuthenticationFailed == null)
			{
				return;
			}

			FGuiCS.Acquire();
			try
			{
				FLastInt = AuthType;
				DoSynchronize(DoAuthFailed);
			}
			finally
			{
				FGuiCS.Release();
			}
		}


		/// <summary>
		/// Writes the whole buffer through the socket in pieces. Example: for 1000 bytes, if the
		/// first Send writes 600, Offset becomes 600 and TotalCount 400, and the next pass sends
		/// the rest. A pass that sends zero bytes sets FError and stops. When CanSend fails, the
		/// loop yields with Sleep(0) and tries again. Nothing is sent unless the socket State is 4.
		/// </summary>
		protected internal void OnClientSend(object Sender, byte[] Buffer)
		{
			int SendCount = 0;

			try
			{
				if (FSocket.State != 4)
				{
					return;
				}

				// A null buffer counts as zero bytes, so the loop is skipped and only the activity
				// tick is refreshed.
				int TotalCount = Buffer != null ? Buffer.Length : 0;
				int Offset = 0;

				while (TotalCount > 0)
				{
					if (FSocket.CanSend(200))
					{
						FSocket.Send(Buffer, Offset, TotalCount, 100, ref SendCount);
						if (SendCount == 0)
						{
							FError = true;
							break;
						}

						Offset += SendCount;
						TotalCount -= SendCount;
					}
					else
					{
						Thread.Sleep(0);
					}
				}

				FLastActivityTick = SBUtils.__Global.GetTickCount();
			}
			catch (Exception E)
			{
				// The default handler decides whether the exception propagates. If it does not,
				// the failure is recorded in FError instead.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
				{
					throw;
				}

				FError = true;
			}
		}


		/// <summary>
		/// Fills the client's buffer straight from the socket, waiting up to 200 for data. A
		/// nonzero return code, or a zero-byte read, sets FError, which ends Execute's loops. The
		/// activity tick is refreshed whenever the return code is zero.
		/// </summary>
		protected internal void OnClientReceive(object Sender, ref byte[] Buffer, int MaxSize, out int Written)
		{
			Written = 0;

			try
			{
				int retCode = FSocket.Receive(ref Buffer, MaxSize, 200, ref Written);

				if (retCode != 0)
				{
					FError = true;
				}
				else
				{
					if (Written == 0)
					{
						FError = true;
					}

					FLastActivityTick = SBUtils.__Global.GetTickCount();
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
				{
					throw;
				}

				FError = true;
			}
		}


		/// <summary>
		/// The client closing the connection only raises FError. Execute's loops notice it and run
		/// the normal teardown.
		/// </summary>
		protected internal void OnClientClose(object Sender)
		{
			FError = true;
		}


		/// <summary>
		/// Reports the code through the owner's TriggerOnError, but only when the owner has an
		/// error handler. After reporting, FError is set so the session stops.
		/// </summary>
		protected internal void OnClientError(object Sender, int ErrorCode)
		{
			if (!FOwner.OnErrorAssigned())
			{
				return;
			}

			FGuiCS.Acquire();
			try
			{
				FLastInt = ErrorCode;
				DoSynchronize(DoError);
			}
			finally
			{
				FGuiCS.Release();
			}

			FError = true;
		}


		/// <summary>
		/// Same reporting as OnClientError, but it sets FNonFatalError, which no loop in Execute
		/// checks, so the session keeps running.
		/// </summary>
		protected internal void OnClientNonFatalError(object Sender, int ErrorCode)
		{
			if (!FOwner.OnErrorAssigned())
			{
				return;
			}

			FGuiCS.Acquire();
			try
			{
				FLastInt = ErrorCode;
				DoSynchronize(DoError);
			}
			finally
			{
				FGuiCS.Release();
			}

			FNonFatalError = true;
		}


		protected internal void OnClientAuthKeyboard(object Sender, SBStringList.TElStringList Prompts, bool[] Echo,
			SBStringList.TElStringList Responses)
		{
			if (FOwner.FOnAuthenticationKeyboard == null)
			{
				return;
			}

			// The keyboard-interactive name and instruction are read from the client before the
			// owner's handler runs, so the handler can read them from this session.
			FKbdIntName = FClient.KbdIntName;
			FKbdIntInstruction = FClient.KbdIntInstruction;

			FGuiCS.Acquire();
			try
			{
				// Responses is handed to the handler as the same list object, so the handler fills
				// it in place and the client reads the answers from it.
				FLastStrList1 = Prompts;
				FLastStrList2 = Responses;
				FLastBits = Echo;
				DoSynchronize(DoAuthKeyboard);
			}
			finally
			{
				FGuiCS.Release();
			}
		}


		protected internal void OnClientAuthStart(object Sender, System.Int32 SupportedAuths)
		{
			if (FOwner.FOnAuthenticationStart == null)
			{
				return;
			}

			FGuiCS.Acquire();
			try
			{
				FLastInt = SupportedAuths;
				DoSynchronize(DoAuthStart);
			}
			finally
			{
				FGuiCS.Release();
			}
		}


		protected internal void OnClientAuthAttempt(object Sender, System.Int32 AuthType, object AuthParam)
		{
			if (FOwner.FOnAuthenticationAttempt == null)
			{
				return;
			}

			FGuiCS.Acquire();
			try
			{
				FLastInt = AuthType;
				FLastObj = AuthParam;
				DoSynchronize(DoAuthAttempt);
			}
			finally
			{
				FGuiCS.Release();
			}
		}


		/// <summary>
		/// Passes CloneArray results of the text and language to the handler rather than the
		/// client's own arrays.
		/// </summary>
		protected internal void OnClientBanner(object Sender, System.Byte[] Text, System.Byte[] Language)
		{
			if (FOwner.FOnBanner == null)
			{
				return;
			}

			FGuiCS.Acquire();
			try
			{
				FLastBuf1 = SBUtils.__Global.CloneArray(Text);
				FLastBuf2 = SBUtils.__Global.CloneArray(Language);
				DoSynchronize(DoBanner);
			}
			finally
			{
				FGuiCS.Release();
			}
		}


		protected internal void OnClientDebugData(object Sender, System.Byte[] Buffer)
		{
			if (FOwner.FOnDebugData == null)
			{
				return;
			}

			FGuiCS.Acquire();
			try
			{
				FLastBuf1 = SBUtils.__Global.CloneArray(Buffer);
				DoSynchronize(DoDebugData);
			}
			finally
			{
				FGuiCS.Release();
			}
		}


		protected internal void OnClientPrivateKeyNeeded(object Sender, SBSSHKeyStorage.TElSSHKey Key, ref System.Boolean Skip)
		{
			if (FOwner.FOnPrivateKeyNeeded == null)
			{
				return;
			}

			FGuiCS.Acquire();
			try
			{
				FLastKey = Key;
				FLastBool = Skip;
				DoSynchronize(DoPrivateKeyNeeded);
				Skip = FLastBool;
			}
			finally
			{
				FGuiCS.Release();
			}
		}


		protected internal void OnClientCiphersNegotiated(object Sender)
		{
			if (FOwner.FOnCiphersNegotiated == null)
			{
				return;
			}

			FGuiCS.Acquire();
			try
			{
				DoSynchronize(DoCiphersNegotiated);
			}
			finally
			{
				FGuiCS.Release();
			}
		}


		/// <summary>
		/// Prompt, NewPassword and Cancel round-trip through FLastStr1, FLastStr2 and FLastBool.
		/// The values the handler leaves in them are copied back into the ref parameters after the
		/// call.
		/// </summary>
		protected internal void OnClientPasswordChangeRequest(object Sender, System.String Prompt, ref System.String NewPassword,
			ref System.Boolean Cancel)
		{
			if (FOwner.FOnPasswordChangeRequest == null)
			{
				return;
			}

			FGuiCS.Acquire();
			try
			{
				FLastStr1 = Prompt;
				FLastStr2 = NewPassword;
				FLastBool = Cancel;
				DoSynchronize(DoPasswordChangeRequest);
				NewPassword = FLastStr2;
				Cancel = FLastBool;
			}
			finally
			{
				FGuiCS.Release();
			}
		}


		protected internal void OnClientKexInitReceived(object Sender, SBStringList.TElStringList KexLines)
		{
			if (FOwner.FOnKexInitReceived == null)
			{
				return;
			}

			FGuiCS.Acquire();
			try
			{
				FLastStrList1 = KexLines;
				DoSynchronize(DoKexInitReceived);
			}
			finally
			{
				FGuiCS.Release();
			}
		}

		/// <summary>
		/// Raised for a single forwarded connection. The owner's connection-error handler receives
		/// this session as sender, not the owner.
		/// </summary>
		protected internal void OnConnectionError(TElSSHForwardedConnection Conn, int ErrorCode)
		{
			if (FOwner.FOnConnectionError != null)
			{
				FGuiCS.Acquire();
				try
				{
					FLastConn = Conn;
					FLastInt = ErrorCode;
					DoSynchronize(DoConnectionError);
				}
				finally
				{
					FGuiCS.Release();
				}
			}
		}


		protected internal void OnShellTunnelOpen(object Sender, SBSSHCommon.TElSSHTunnelConnection TunnelConnection)
		{
		}


		protected internal void OnShellTunnelClose(object Sender, SBSSHCommon.TElSSHTunnelConnection TunnelConnection)
		{
		}


		protected internal void OnShellTunnelError(object Sender, int Error, object Data)
		{
		}


		protected internal void DoOpen()
		{
			FOwner.FOnOpen(FOwner);
		}


		protected internal void DoClose()
		{
			FOwner.FOnClose(FOwner);
		}


		protected internal void DoKeyValidate()
		{
			FOwner.FOnKeyValidate(FOwner, FLastKey, ref FLastBool);
		}


		protected internal void DoAuthSuccess()
		{
			FOwner.FOnAuthenticationSuccess(FOwner);
		}


		protected internal void DoAuthFailed()
		{
			FOwner.FOnAuthenticationFailed(FOwner, FLastInt);
		}


		protected internal void DoAuthKeyboard()
		{
			FOwner.FOnAuthenticationKeyboard(FOwner, FLastStrList1, FLastBits, FLastStrList2);
		}


		protected internal void DoAuthStart()
		{
			FOwner.FOnAuthenticationStart(FOwner, FLastInt);
		}


		protected internal void DoAuthAttempt()
		{
			FOwner.FOnAuthenticationAttempt(FOwner, FLastInt, FLastObj);
		}


		protected internal void DoBanner()
		{
			FOwner.FOnBanner(FOwner, FLastBuf1, FLastBuf2);
		}


		protected internal void DoDebugData()
		{
			FOwner.FOnDebugData(FOwner, FLastBuf1);
		}


		protected internal void DoPrivateKeyNeeded()
		{
			FOwner.FOnPrivateKeyNeeded(FOwner, FLastKey, ref FLastBool);
		}


		protected internal void DoCiphersNegotiated()
		{
			FOwner.FOnCiphersNegotiated(FOwner);
		}


		protected internal void DoPasswordChangeRequest()
		{
			FOwner.FOnPasswordChangeRequest(FOwner, FLastStr1, ref FLastStr2, ref FLastBool);
		}


		protected internal void DoKexInitReceived()
		{
			FOwner.FOnKexInitReceived(FOwner, FLastStrList1);
		}


		/// <summary>
		/// Passes the stored code with both flags true to the owner's TriggerOnError.
		/// </summary>
		protected internal void DoError()
		{
			FOwner.TriggerOnError(FLastInt, true, true);
		}


		/// <summary>
		/// Called without FGuiCS or FLast* slots, so the connection is passed to the owner's
		/// handler directly, with this session as sender.
		/// </summary>
		protected internal void DoConnectionWork(TElSSHForwardedConnection Conn)
		{
			if (FOwner.FOnConnectionWork != null)
			{
				FOwner.FOnConnectionWork(this, Conn);
			}
		}


		protected internal void DoBeforeConnecting()
		{
			FOwner.FOnBeforeConnecting(FOwner, FClient, FSocket);
		}


		/// <summary>
		/// Lock order is FConnListCS, then FGuiCS. The connection is added before the open event
		/// fires, so the handler already sees it in the list.
		/// </summary>
		protected internal void AddConnectionToList(TElSSHForwardedConnection Conn)
		{
			FConnListCS.Acquire();
			try
			{
				FConnections.Add(Conn);
				if (FOwner.FOnConnectionOpen != null)
				{
					FGuiCS.Acquire();
					try
					{
						FLastConn = Conn;
						DoSynchronize(DoConnectionOpenSync);
					}
					finally
					{
						FGuiCS.Release();
					}
				}
			}
			finally
			{
				FConnListCS.Release();
			}
		}


		/// <summary>
		/// The close event fires before removal, so the handler still sees the connection in the
		/// list. Removal is what eventually lets Destroy stop waiting.
		/// </summary>
		protected internal void RemoveConnectionFromList(TElSSHForwardedConnection Conn)
		{
			FConnListCS.Acquire();
			try
			{
				if (FOwner.FOnConnectionClose != null)
				{
					FGuiCS.Acquire();
					try
					{
						FLastConn = Conn;
						DoSynchronize(DoConnectionCloseSync);
					}
					finally
					{
						FGuiCS.Release();
					}
				}

				FConnections.Remove(Conn);
			}
			finally
			{
				FConnListCS.Release();
			}
		}


		protected internal void RefreshConnection(TElSSHForwardedConnection Conn)
		{
			if (FOwner.FOnConnectionChange != null)
			{
				FGuiCS.Acquire();
				try
				{
					FLastConn = Conn;
					DoSynchronize(DoConnectionChangeSync);
				}
				finally
				{
					FGuiCS.Release();
				}
			}
		}


		protected internal void RefreshConnectionList()
		{
			return;
		}


		protected internal void DoConnectionOpenSync()
		{
			FOwner.FOnConnectionOpen(FOwner, FLastConn);
		}


		protected internal void DoConnectionChangeSync()
		{
			FOwner.FOnConnectionChange(FOwner, FLastConn);
		}


		protected internal void DoConnectionCloseSync()
		{
			FOwner.FOnConnectionClose(FOwner, FLastConn);
		}


		protected internal void DoConnectionsRefreshSync()
		{
			FOwner.FOnConnectionsRefresh(FOwner);
		}


		protected internal void DoTunnelOpenSync()
		{
			FOwner.FOnTunnelOpen(FOwner, FLastFwdTunnel);
		}


		protected internal void DoTunnelCloseSync()
		{
			FOwner.FOnTunnelClose(FOwner, FLastFwdTunnel);
		}


		protected internal void DoConnectionError()
		{
			FOwner.FOnConnectionError(this, FLastConn, FLastInt);
		}


		/// <summary>
		/// Copies the owner's algorithm tables index by index: 37 encryption, 3 compression, 41
		/// public key, 29 key exchange and 21 MAC entries, each with its priority. It then copies
		/// the scalar client settings.
		/// </summary>
		protected internal void SetupSSHClient()
		{
			int i;

			int[] AuthTypes = new int[]
			{
				16,
				2,
				4,
				8
			};

			for (i = 0; i <= 36; i++)
			{
				FClient.set_EncryptionAlgorithms((Int16) i, FOwner.get_EncryptionAlgorithms((Int16) i));
				FClient.set_EncryptionAlgorithmPriorities((Int16) i, FOwner.get_EncryptionAlgorithmPriorities((Int16) i));
			}

			for (i = 0; i <= 2; i++)
			{
				FClient.set_CompressionAlgorithms((Int16) i, FOwner.get_CompressionAlgorithms((Int16) i));
				FClient.set_CompressionAlgorithmPriorities((Int16) i, FOwner.get_CompressionAlgorithmPriorities((Int16) i));
			}

			for (i = 0; i <= 40; i++)
			{
				FClient.set_PublicKeyAlgorithms((Int16) i, FOwner.get_PublicKeyAlgorithms((Int16) i));
				FClient.set_PublicKeyAlgorithmPriorities((Int16) i, FOwner.get_PublicKeyAlgorithmPriorities((Int16) i));
			}

			for (i = 0; i <= 28; i++)
			{
				FClient.set_KexAlgorithms((Int16) i, FOwner.get_KexAlgorithms((Int16) i));
				FClient.set_KexAlgorithmPriorities((Int16) i, FOwner.get_KexAlgorithmPriorities((Int16) i));
			}

			for (i = 0; i <= 20; i++)
			{
				FClient.set_MacAlgorithms((Int16) i, FOwner.get_MacAlgorithms((Int16) i));
				FClient.set_MacAlgorithmPriorities((Int16) i, FOwner.get_MacAlgorithmPriorities((Int16) i));
			}

			FClient.KeyStorage = FOwner.KeyStorage;
			FClient.AuthenticationTypes = FOwner.AuthenticationTypes;
			FClient.Versions = FOwner.Versions;
			FClient.ClientUserName = FOwner.ClientUsername;
			FClient.ClientHostName = FOwner.ClientHostname;
			FClient.UserName = FOwner.Username;
			FClient.Password = FOwner.Password;
			FClient.SoftwareName = FOwner.SoftwareName;
			FClient.ForceCompression = FOwner.ForceCompression;
			FClient.CompressionLevel = FOwner.CompressionLevel;
			FClient.AutoAdjustCiphers = FOwner.AutoAdjustCiphers;
			// Kept false because CloseTunnel checks the owner's FCloseIfNoActiveTunnels and ends
			// the session itself.
			FClient.CloseIfNoActiveTunnels = false;
			FClient.UseUTF8 = FOwner.UseUTF8;
			FClient.RequestPasswordChange = FOwner.RequestPasswordChange;
			FClient.AuthAttempts = FOwner.AuthAttempts;
			FClient.SSHAuthOrder = FOwner.FSSHAuthOrder;
			FClient.TrustedKeys = FOwner.FTrustedKeys;
			FClient.CryptoProviderManager = FOwner.FCryptoProviderManager;
			FClient.DefaultWindowSize = FOwner.FDefaultWindowSize;
			FClient.MinWindowSize = FOwner.FMinWindowSize;
			FClient.MaxSSHPacketSize = FOwner.FMaxSSHPacketSize;
			FClient.CertAuthMode = FOwner.FCertAuthMode;
			FClient.ObfuscateHandshake = FOwner.ObfuscateHandshake;
			FClient.ObfuscationPassword = FOwner.ObfuscationPassword;

			// Copies the priority of each of the four auth type codes in AuthTypes through the
			// client's indexer.
			for (i = 0; i <= 3; i++)
			{
				FClient[AuthTypes[i]] = FOwner.GetAuthTypePrioritiesInt(AuthTypes[i]);
			}
		}


		/// <summary>
		/// Holds FCS so the renegotiation does not interleave with DataAvailable on the session
		/// thread.
		/// </summary>
		protected internal void RenegotiateCiphers()
		{
			FCS.Acquire();
			try
			{
				FClient.RenegotiateCiphers();
			}
			finally
			{
				FCS.Release();
			}
		}


		/// <summary>
		/// Called only after the handshake succeeds, so the owner sees the algorithms actually
		/// negotiated.
		/// </summary>
		protected internal void CopySessionInfo()
		{
			if (FOwner != null)
			{
				FOwner.FKexAlgorithm = FClient.KexAlgorithm;
				FOwner.FCompressionAlgorithmCS = FClient.CompressionAlgorithmClientToServer;
				FOwner.FCompressionAlgorithmSC = FClient.CompressionAlgorithmServerToClient;
				FOwner.FEncryptionAlgorithmCS = FClient.EncryptionAlgorithmClientToServer;
				FOwner.FEncryptionAlgorithmSC = FClient.EncryptionAlgorithmServerToClient;
				FOwner.FMacAlgorithmCS = FClient.MacAlgorithmClientToServer;
				FOwner.FMacAlgorithmSC = FClient.MacAlgorithmServerToClient;
				FOwner.FPublicKeyAlgorithm = FClient.PublicKeyAlgorithm;
				FOwner.FVersion = FClient.Version;
			}
		}


		/// <summary>
		/// Runs before Execute's success check, so the server key and software name reach the owner
		/// even when the handshake fails.
		/// </summary>
		protected internal void CopyNegotiationInfo()
		{
			if (FOwner != null)
			{
				FClient.ServerKey.Copy(ref FOwner.FServerKey);
				FOwner.FServerSoftwareName = FClient.ServerSoftwareName;
			}
		}


		protected internal virtual void OpenTunnel(TElSSHForwardingTunnel Tunnel)
		{
		}


		/// <summary>
		/// Finds the first state matching the tunnel and removes it under FStatesCS. It then closes
		/// it outside the lock. FFwdTunnel is cleared before the state is freed. If no active
		/// tunnel remains and the owner asks for it, FError ends the session. A tunnel with no
		/// matching state is ignored.
		/// </summary>
		protected internal virtual void CloseTunnel(TElSSHForwardingTunnel Tunnel)
		{
			TElSSHTunnelState State = null;
			int Index = -1;

			FStatesCS.Acquire();
			try
			{
				for (int i = 0; i <= FStates.Count - 1; i++)
				{
					if ((FStates[i] as TElSSHTunnelState).Matches(Tunnel))
					{
						State = FStates[i] as TElSSHTunnelState;
						Index = i;
						break;
					}
				}

				if (Index >= 0)
				{
					FStates.RemoveAt(Index);
				}
			}
			finally
			{
				FStatesCS.Release();
			}

			if (State != null)
			{
				InternalCloseTunnel(State);
				State.FFwdTunnel = null;
				FreeAndNilField(ref State);

				if ((!ActiveTunnelsExist()) && (FOwner.FCloseIfNoActiveTunnels))
				{
					FError = true;
				}
			}
		}


		protected internal virtual void InternalCloseTunnel(TElSSHTunnelState State)
		{
		}


		protected internal void SetAuthAttempts(int Value)
		{
			FClient.AuthAttempts = Value;
		}


		protected internal void SetUsername(string Value)
		{
			FClient.UserName = Value;
		}


		protected internal void SetPassword(string Value)
		{
			FClient.Password = Value;
		}


		/// <summary>
		/// Attaches the shell tunnel to the shared tunnel list and hooks its events before Open, so
		/// the client handles the channel.
		/// </summary>
		protected internal void OpenShellChannel()
		{
			FShellTunnel.TunnelList = FTunnelList;
			FShellTunnel.OnOpen += OnShellTunnelOpen;
			FShellTunnel.OnClose += OnShellTunnelClose;
			FShellTunnel.OnError += OnShellTunnelError;

			FShellTunnel.Open(null);
		}


		/// <summary>
		/// Closes only the first shell connection, and does nothing when none is open.
		/// </summary>
		protected internal void CloseShellChannel()
		{
			if (FShellTunnel.ConnectionCount > 0)
				FShellTunnel[0].Close(false);
		}


		/// <summary>
		/// Only queues the message; the Execute loop sends it on its next pass.
		/// </summary>
		protected internal void ScheduleSpecialMessage(int Code, byte[] Buffer, int StartIndex, int Count)
		{
			FCS.Acquire();
			try
			{
				FScheduledSpecialMessages.Add(new TElSSHScheduledSpecialMessage(Code, Buffer, StartIndex, Count));
			}
			finally
			{
				FCS.Release();
			}
		}


		protected internal void ClearScheduledSpecialMessages()
		{
			FCS.Acquire();
			try
			{
				FScheduledSpecialMessages.Clear();
			}
			finally
			{
				FCS.Release();
			}
		}


		/// <summary>
		/// Copies address, proxy, web tunnel and socket settings from the owner, calls KnockOpen,
		/// and then connects with the owner's SocketTimeout. A nonzero result is thrown with the
		/// code in the message. Execute then reports error 24577 and rethrows.
		/// </summary>
		protected void ConnectViaSocket()
		{
			FSocket.Address = FOwner.Address;
			FSocket.Port = FOwner.Port;
			FSocket.UseIPv6 = FOwner.UseIPv6;

			FSocket.UseSocks = FOwner.UseSocks;
			FSocket.SocksAuthentication = FOwner.SocksAuthentication;
			FSocket.SocksPassword = FOwner.SocksPassword;
			FSocket.SocksUserCode = FOwner.SocksUserCode;
			FSocket.SocksPort = FOwner.SocksPort;
			FSocket.SocksServer = FOwner.SocksServer;
			FSocket.SocksPort = FOwner.SocksPort;
			FSocket.SocksVersion = FOwner.SocksVersion;
			FSocket.SocksUseIPv6 = FOwner.SocksUseIPv6;

			FSocket.UseWebTunneling = FOwner.UseWebTunneling;
			FSocket.WebTunnelAddress = FOwner.WebTunnelAddress;
			FSocket.WebTunnelPort = FOwner.WebTunnelPort;
			FSocket.WebTunnelAuthentication = FOwner.WebTunnelAuthentication;
			FSocket.WebTunnelUserId = FOwner.WebTunnelUserId;
			FSocket.WebTunnelPassword = FOwner.WebTunnelPassword;
			FSocket.WebTunnelRequestHeaders.Assign(FOwner.WebTunnelRequestHeaders);

			FSocket.ApplySettings(FOwner.SocketSettings);
			FOwner.KnockOpen(FSocket.Address);
			int ret = FSocket.Connect(FOwner.SocketTimeout);
			if (ret != 0)
				throw new EElSSHForwardingError(String.Format("SSH connection error ({0})", ret));
		}


		/// <summary>
		/// Order of work: BeforeConnecting, socket connect, handshake loop, CopyNegotiationInfo,
		/// success check, CopySessionInfo, optional shell channel, SessionConnected, open event,
		/// main loop. Teardown in finally blocks runs SessionDisconnected, CloseShellChannel,
		/// client and socket close, KnockClose, SocketDisconnected, OnSessionTerminate and the
		/// close event, even after exceptions.
		/// </summary>
		protected override void Execute()
		{
			try
			{
				try
				{
					BeforeConnecting();
					// Flags and the channel count are reset before each connect, so stale values
					// from an earlier run cannot end the new loops.
					FError = false;
					FNonFatalError = false;
					FChannelCount = 0;
					try
					{
						ConnectViaSocket();
					}
					catch (Exception)
					{
						OnClientError(this, 24577);
						throw;
					}

					// Start of the session timeout window. Example: with FSessionTimeout 30000 and
					// a start tick of 1000, a tick of 31001 gives a diff of 30001, which sets
					// FError and ends the handshake loop.
					uint FStartTick = SBUtils.__Global.GetTickCount();
					FClient.Open();

					if(FClient.ObfuscateHandshake)
						FClient.DataAvailable();

					// Pumps incoming data until the client becomes active, fails or the thread is
					// told to terminate. A FSessionTimeout of 0 disables the time limit.
					while (!FClient.Active && !FError && !Terminated)
					{
						if (FSocket.CanReceive(FOwner.SocketTimeout))
						{
							FClient.DataAvailable();
						}

						if (FOwner.FSessionTimeout != 0)
						{
							uint CurTick = SBUtils.__Global.GetTickCount();
							if (SBUtils.__Global.TickDiff(FStartTick, CurTick) > (uint)FOwner.FSessionTimeout)
							{
								FError = true;
							}
						}
					}

					CopyNegotiationInfo();

					if (FError || (!FClient.Active))
					{
						throw new EElSSHForwardingError("SSH connection failed");
					}

					CopySessionInfo();

					if (FOwner.FEstablishShellChannel)
					{
						OpenShellChannel();
					}

					try
					{
						SessionConnected();

						if (FOwner.FOnOpen != null)
						{
							FGuiCS.Acquire();
							try
							{
								DoSynchronize(DoOpen);
							}
							finally
							{
								FGuiCS.Release();
							}
						}

						try
						{
							// Runs while the client is active, the socket State is 4, no error is
							// set and the thread is not terminated. Each pass waits up to 500 for
							// data.
							while (FClient.Active && FSocket.State == 4 && !FError && !Terminated)
							{
								if (FSocket.CanReceive(500))
								{
									FCS.Acquire();
									try
									{
										FClient.DataAvailable();
									}
									finally
									{
										FCS.Release();
									}
								}

								// Sends an ignore message once the activity gap exceeds
								// FGlobalKeepAlivePeriod. A period of 0 or less turns this off.
								if ((FOwner.FGlobalKeepAlivePeriod > 0) && (SBUtils.__Global.TickDiff(FLastActivityTick, SBUtils.__Global.GetTickCount()) >
									(uint)FOwner.FGlobalKeepAlivePeriod))
								{
									FCS.Acquire();
									try
									{
										FClient.SendIgnore();
									}
									finally
									{
										FCS.Release();
									}
								}

								// Only entries with FCode 2 are sent, as ignore messages carrying
								// their data. All other codes are discarded when the queue is
								// cleared in the finally block.
								if (FScheduledSpecialMessages.Count > 0)
								{
									FCS.Acquire();
									try
									{
										try
										{
											for (int i = 0; i <= FScheduledSpecialMessages.Count - 1; i++)
											{
												if (((FScheduledSpecialMessages[i] as TElSSHScheduledSpecialMessage).FCode == 2))
												{
													FClient.SendIgnore((FScheduledSpecialMessages[i] as TElSSHScheduledSpecialMessage).FData, 0,
														(FScheduledSpecialMessages[i] as TElSSHScheduledSpecialMessage).FData != null
														? (FScheduledSpecialMessages[i] as TElSSHScheduledSpecialMessage).FData.Length : 0);
												}
											}
										}
										finally
										{
											ClearScheduledSpecialMessages();
										}
									}
									finally
									{
										FCS.Release();
									}
								}

								// When the gap exceeds FInactivityPeriod, this return still runs
								// every enclosing finally block, so the session is fully closed
								// and the owner is notified.
								if (FOwner.FInactivityPeriod > 0 && SBUtils.__Global.TickDiff(FLastActivityTick, SBUtils.__Global.GetTickCount()) >
									(uint)FOwner.FInactivityPeriod)
								{
									return;
								}
							}
						}
						finally
						{
							SessionDisconnected();
							CloseShellChannel();
						}
					}
					finally
					{
						if (FClient.Active)
						{
							FClient.Close(true);
						}

						// Close uses !FCloseWait only when Close was requested while the socket
						// State is still 4. Every other path calls Close(true).
						if (FCloseCalled && (FSocket.State == 4))
						{
							FSocket.Close(!FCloseWait);
						}
						else
						{
							FSocket.Close(true);
						}
						
						FOwner.KnockClose(FSocket.Address);
                        SocketDisconnected();
                    }
				}
				finally
				{
					// The owner is told about termination before its close handler runs.
					if (FOwner != null)
					{
						FOwner.OnSessionTerminate(this);

						if (FOwner.FOnClose != null)
						{
							FGuiCS.Acquire();
							try
							{
								DoSynchronize(DoClose);
							}
							finally
							{
								FGuiCS.Release();
							}
						}
					}
				}
			}
			catch (Exception E)
			{
				// Exceptions that the default handler does not rethrow are swallowed here, so the
				// thread simply ends.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
				{
					throw;
				}
			}
		}


		/// <summary>
		/// Hook run at the end of the constructor, after the client, socket, locks and lists exist.
		/// </summary>
		protected virtual void Initialize()
		{
		}


		/// <summary>
		/// Hook run by Destroy after connections drain and before the session's objects are freed.
		/// </summary>
		protected virtual void FinalizeSession()
		{
		}


		/// <summary>
		/// Runs before ConnectViaSocket, which afterwards assigns the socket's address, proxy and
		/// tunnel settings from the owner.
		/// </summary>
		protected virtual void BeforeConnecting()
		{
			if ((FOwner != null) && (FOwner.FOnBeforeConnecting != null))
			{
				FGuiCS.Acquire();
				try
				{
					DoSynchronize(DoBeforeConnecting);
				}
				finally
				{
					FGuiCS.Release();
				}
			}
		}


		/// <summary>
		/// SessionConnected runs after the handshake, before the open event. SessionDisconnected
		/// and SocketDisconnected run during Execute's teardown.
		/// </summary>
		protected virtual void SessionConnected()
		{
		}


		protected virtual void SessionDisconnected()
		{
		}


		protected virtual void SocketDisconnected()
		{
		}


		/// <summary>
		/// Returns true if any tunnel state is active. An empty list yields false.
		/// </summary>
		protected bool ActiveTunnelsExist()
		{
			bool Result = false;

			FStatesCS.Acquire();
			try
			{
				for (int i = 0; i <= FStates.Count - 1; i++)
				{
					if ((FStates[i] as TElSSHTunnelState).FActive)
					{
						Result = true;
						break;
					}
				}
			}
			finally
			{
				FStatesCS.Release();
			}

			return Result;
		}


		/// <summary>
		/// base(true) creates the thread suspended, so the client, socket, locks and lists all
		/// exist before Execute can run. Owner may be null, in which case its speed limits and
		/// client settings are not copied here.
		/// </summary>
		public TElSSHForwardingSession(TElSSHCustomForwarding Owner) : base(true)
		{
			// Every client callback is routed to the On* handlers. OnSend and OnReceive make
			// FSocket the client's transport.
			FClient = new SBSSHClient.TElSSHClient((SBBaseClasses.Component)null);
			FClient.TunnelList = FTunnelList;

			FClient.OnKeyValidate += OnClientKeyValidate;
			FClient.OnAuthenticationSuccess += OnClientAuthSuccess;
			FClient.OnAuthenticationKeyboard += OnClientAuthKeyboard;
			FClient.OnAuthenticationFailed += OnClientAuthFailed;
			FClient.OnAuthenticationStart += OnClientAuthStart;
			FClient.OnAuthenticationAttempt += OnClientAuthAttempt;
			FClient.OnBanner += OnClientBanner;
			FClient.OnSend += OnClientSend;
			FClient.OnReceive += OnClientReceive;
			FClient.OnCloseConnection += OnClientClose;
			FClient.OnError += OnClientError;
			FClient.OnDebugData += OnClientDebugData;
			FClient.OnPrivateKeyNeeded += OnClientPrivateKeyNeeded;
			FClient.OnCiphersNegotiated += OnClientCiphersNegotiated;
			FClient.OnPasswordChangeRequest += OnClientPasswordChangeRequest;
			FClient.OnKexInitReceived += OnClientKexInitReceived;
			FClient.CloseIfNoActiveTunnels = false;
			// The client does no locking of its own. FCS is what keeps calls from other threads
			// off it.
			FClient.ThreadSafe = false;

			FSocket = new SBSocket.TElSocket();
			FSocket.SocketType = 0;
			if (Owner != null)
			{
				FSocket.IncomingSpeedLimit = Owner.IncomingSpeedLimit;
				FSocket.OutgoingSpeedLimit = Owner.OutgoingSpeedLimit;
			}

			// Seeded here so keep-alive and inactivity checks do not fire as soon as the loop
			// starts.
			FLastActivityTick = SBUtils.__Global.GetTickCount();

			FGuiCS = new SBThreading.TElCriticalSection();
			FCS = new SBThreading.TElCriticalSection();
			FConnListCS = new SBThreading.TElCriticalSection();
			FOwner = Owner;
			FConnections = new SBLists.ArrayList();
			FStates = new SBLists.ArrayList();
			FStatesCS = new SBThreading.TElCriticalSection();

			FCloseCalled = false;
			FCloseWait = true;

			FShellTunnel = new SBSSHCommon.TElShellSSHTunnel((SBBaseClasses.Component)null);
			FScheduledSpecialMessages = new SBLists.ArrayList();

			// Initialize comes last so a subclass override sees a fully built session.
			if (Owner != null)
				SetupSSHClient();
			Initialize();
		}

        /// <summary>
        /// This passes a null owner, so the main constructor skips the owner-dependent settings.
        /// </summary>
        public TElSSHForwardingSession(bool CreateSuspended) : this((TElSSHCustomForwarding)null) { }

        /// <summary>
        /// Drops queued messages, then yields until every connection has been removed via
        /// RemoveConnectionFromList. After that it runs FinalizeSession and frees the lists, locks,
        /// client, socket and shell tunnel.
        /// </summary>
        public virtual void Destroy()
		{
			ClearScheduledSpecialMessages();
			while (FConnections.Count > 0)
				Thread.Sleep(0);
			FinalizeSession();
			FreeAndNilField(ref FScheduledSpecialMessages);
			FreeAndNilField(ref FConnections);
			FreeAndNilField(ref FStates);
			FreeAndNilField(ref FStatesCS);
			FreeAndNilField(ref FTunnelList);
			FreeAndNilField(ref FClient);
			FreeAndNilField(ref FSocket);
			FreeAndNilField(ref FShellTunnel);
			FreeAndNilField(ref FConnListCS);
			FreeAndNilField(ref FGuiCS);
			FreeAndNilField(ref FCS);
		}

		/// <summary>
		/// Delegates to FDisposalHelper, passing this object as the disposal target.
		/// </summary>
		public void Dispose()
		{
			FDisposalHelper.DisposeOfMe(this, true);
		}

		public string Username
		{
			get { return FUsername; }
			// The setter writes straight to the SSH client through SetUsername.
			set
			{
				SetUsername(value);
			}	// property Username
		}

		public string Password
		{
			get { return FPassword; }
			// The setter writes straight to the SSH client through SetPassword.
			set
			{
				SetPassword(value);
			}	// property Password
		}

		public int ForwardedPort
		{
			get { return FForwardedPort;}
			set
			{
				FForwardedPort = value;
			}	// property ForwardedPort
		}

		public string DestHost
		{
			get { return FDestHost;}
			set
			{
				FDestHost = value;
			}	// property DestHost
		}

		public int DestPort
		{
			get { return FDestPort;}
			set
			{
				FDestPort = value;
			}	// property DestPort
		}

		#region Events

		public event TSBSSHConnectionEvent OnConnectionOpen
		{
			add
			{
				// Delegate.Combine with a null field yields just the new delegate, and Remove
				// yields null once the last handler is gone.
				FOnConnectionOpen = (TSBSSHConnectionEvent)Delegate.Combine(FOnConnectionOpen, value);
			}
			remove
			{
				FOnConnectionOpen = (TSBSSHConnectionEvent)Delegate.Remove(FOnConnectionOpen, value);
			}
		}

		public event TSBSSHConnectionEvent OnConnectionChange
		{
			add
			{
				FOnConnectionChange = (TSBSSHConnectionEvent)Delegate.Combine(FOnConnectionChange, value);
			}
			remove
			{
				FOnConnectionChange = (TSBSSHConnectionEvent)Delegate.Remove(FOnConnectionChange, value);
			}
		}
	
		public event TSBSSHConnectionEvent OnConnectionRemove
		{
			add
			{
				FOnConnectionRemove = (TSBSSHConnectionEvent)Delegate.Combine(FOnConnectionRemove, value);
			}
			remove
			{
				FOnConnectionRemove = (TSBSSHConnectionEvent)Delegate.Remove(FOnConnectionRemove, value);
			}
		}

		public event SBSSHCommon.TSSHReceiveEvent OnReceive
		{
			add
			{
				FOnReceive = (SBSSHCommon.TSSHReceiveEvent)Delegate.Combine(FOnReceive, value);
			}
			remove
			{
				FOnReceive = (SBSSHCommon.TSSHReceiveEvent)Delegate.Remove(FOnReceive, value);
			}
		}

		public event SBSSHCommon.TSSHSendEvent OnSend
		{
			add
			{
				FOnSend = (SBSSHCommon.TSSHSendEvent)Delegate.Combine(FOnSend, value);
			}
			remove
			{
				FOnSend = (SBSSHCommon.TSSHSendEvent)Delegate.Remove(FOnSend, value);
			}
		}

		#endregion

		/// <summary>
		/// Returns the shared MetaClass singleton for this session type.
		/// </summary>
		public override TElThread.MetaClass GetMetaClass()
		{ return MetaClass.Instance; }

		// TElSSHForwardingSession.MetaClass

		public new class MetaClass : TElThread.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			protected MetaClass() : base() { }

			public override Type ActualType()
			{ return typeof(TElSSHForwardingSession); }

			/// <summary>
			/// Creates a session bound to the given owner, so the owner's settings are copied in.
			/// </summary>
			public virtual object @new(TElSSHCustomForwarding Owner)
			{ return new TElSSHForwardingSession(Owner); } // TElSSHForwardingSession.MetaClass.new

			/// <summary>
			/// Goes through the bool constructor, which passes a null owner whatever value is
			/// given.
			/// </summary>
			public override object @new(bool CreateSuspended)
			{ return new TElSSHForwardingSession(CreateSuspended); } // TElSSHForwardingSession.MetaClass.new
		} // TElSSHForwardingSession.MetaClass
	} // TElSSHForwardingSession
} // SBSSHForwarding
