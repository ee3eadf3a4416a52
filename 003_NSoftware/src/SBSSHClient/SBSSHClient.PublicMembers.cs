/*
 * Properties, event accessors and public entry points of the SSH client, plus static helpers in
 * __Global. DataAvailable reads transport bytes into FInBuffer until FInBufferNeeded reaches zero,
 * then passes the buffer to AnalyseBuffer. RenegotiateCiphers, SendKeepAlive and SendIgnore send
 * SSH2 messages. Each of these entry points, when it does work, holds the shared resource from
 * WaitToWrite until Done in a finally block, so receiving and sending run one at a time. The nonce
 * builders keep per-direction high/low counter fields that persist between calls, so their order
 * of calls decides each nonce.
 */
using System;
using System.Collections.Generic;

namespace SBSSHClient
{
public partial class TElSSHClient : SBSSHCommon.TElSSHClass
{
	/// <summary>
	/// Reads at most FInBufferNeeded bytes per call and appends them at FInBufferIndex, so a packet
	/// can arrive over several calls; AnalyseBuffer decides what to expect next by resetting these
	/// two fields.
	/// </summary>
	public void DataAvailable()
	{
		int received;
		GetSharedResource().WaitToWrite();
		try
		{
			// While the handshake-seed mode is on and its seed is not yet sent, a call only sends
			// the seed and returns without reading; a failed send reports error 102 and closes
			// unless the global handler asks to rethrow.
			if (FObfuscateHandshake && !FObfuscationSeedSent)
			{
				try
				{
					SendObfuscationSeed();
				}
				catch (Exception e)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(e, InternalObjectID))
					{
						throw;
					}
					DoError(102);
					CloseByError("Cannot initialize obfuscation");
				}
				return;
			}
			
			// Nothing is requested, so no read is made and the pending bytes stay with the
			// transport.
			if (FInBufferNeeded == 0)
			{
				return;
			}
			
			int inBufferLength = (FInBuffer != null) ? FInBuffer.Length : 0;
			// FInBuffer grows to exactly index + needed; a request of 295936 bytes or more is
			// refused, and the connection is closed instead of the buffer growing.
			if (FInBufferNeeded + FInBufferIndex > inBufferLength)
			{
				// Resize the internal buffer if we are going to exceed the limit
				if (FInBufferNeeded + FInBufferIndex < 295936)
				{
					SBSSHCommon.__Global.SSHMemoryManager().ResizeArray(ref FInBuffer, FInBufferNeeded + FInBufferIndex, FUseArrayManager);
				}
				else
				{
					DoError(105);
					CloseByError("Invalid MAC");
					return;
				}
			}
			// FRecvBuffer is scratch space for one read, so it only needs room for FInBufferNeeded
			// bytes, not for what has already been gathered.
			int recvBufferLength = (FRecvBuffer != null) ? FRecvBuffer.Length : 0;
			if (recvBufferLength < FInBufferNeeded)
			{
				SBSSHCommon.__Global.SSHMemoryManager().ResizeArray(ref FRecvBuffer, FInBufferNeeded, FUseArrayManager);
			}
			DoReceive(ref FRecvBuffer, FInBufferNeeded, out received);
			// Copying before the received check is harmless, because a count of zero moves
			// nothing.
			SBUtils.__Global.SBMove(FRecvBuffer, 0, FInBuffer, FInBufferIndex, received);
			if (received > 0)
			{
				FInBufferIndex += received;
				FInBufferNeeded -= received;
				// Once the request is filled, AnalyseBuffer runs. In the csBefore state it also
				// runs after every partial read, so the buffer is inspected as it grows.
				if ((FInBufferNeeded <= 0) || (FClientState == TSSHClientState.csBefore))
				{
					AnalyseBuffer();
				}
			}
		}
		finally
		{
			GetSharedResource().Done();
		}
	}

	/// <summary>
	/// Does nothing when the client is inactive; otherwise starts a new key exchange under the
	/// shared lock.
	/// </summary>
	public override void RenegotiateCiphers()
	{
		if (!Active)
		{
			return;
		}
		GetSharedResource().WaitToWrite();
		try
		{
			// The flag is raised before the KEXINIT goes out, so code that handles the server's
			// reply can tell a renegotiation from the first exchange. FKexInitSent is set only if
			// the send returns without throwing.
			FRenegotiating = true;	// Set renegotiation indicator
			SSH2SendKexInit();
			FKexInitSent = true;
		}
		finally
		{
			GetSharedResource().Done();
		}
	}
	
	/// <summary>
	/// Sends a keep-alive channel request only on an active SSH2 session; for any other version, or
	/// when inactive, the call silently does nothing.
	/// </summary>
	public void SendKeepAlive(SBSSHCommon.TElSSHTunnelConnection Connection = null)
	{
		if ((Version == 2 ) && Active)
		{
			GetSharedResource().WaitToWrite();
			try
			{
				SBSSHCommon.TElSSHTunnelConnection target = null;
				if (Connection != null)
				{
					target = Connection;
				}
				else
				{
					// With no connection given, the first channel whose local and remote ids are
					// both assigned is used; uint.MaxValue marks an id that is not assigned.
					int channelCount = FChannels.Count;
					for (int i = 0; i < channelCount; i++)
					{
						if ((FChannels[i] as TElSSHClientTunnelConnection).LocalChannel != uint.MaxValue && (
						    (FChannels[i] as TElSSHClientTunnelConnection).RemoteChannel != uint.MaxValue))
						{
							target = FChannels[i] as SBSSHCommon.TElSSHTunnelConnection;
							break;
						}
					}
				}
				// If no channel qualifies, no keep-alive is sent and no error is raised.
				if (target != null)
				{
					uint remoteChannel = (target as TElSSHClientTunnelConnection).RemoteChannel;
					SSH2SendChannelRequestKeepAlive(remoteChannel);
				}
			}
			finally
			{
				GetSharedResource().Done();
			}
		}
	}
	
	/// <summary>
	/// Sends an SSH2 ignore message with an empty payload; like the keep-alive, it is skipped
	/// unless the session is SSH2 and active.
	/// </summary>
	public void SendIgnore()
	{
		if ((Version == 2 ) && Active)
		{
			GetSharedResource().WaitToWrite();
			try
			{
				SSH2SendIgnore(SBUtils.__Global.EmptyArray());
			}
			finally
			{
				GetSharedResource().Done();
			}
		}
	}
	
	/// <summary>
	/// Sends Count bytes of Data starting at StartIndex as the ignore payload.
	/// </summary>
	public void SendIgnore(byte[] Data, int StartIndex, int Count)
	{
		if ((Version == 2 ) && Active)
		{
			GetSharedResource().WaitToWrite();
			try
			{
				SSH2SendIgnore(SBUtils.__Global.CloneArray(Data, StartIndex, Count));
			}
			finally
			{
				GetSharedResource().Done();
			}
		}
	}
	
	public short Version
	{
		get
		{
			return FVersion;
		}
	}
	
	public string ServerCloseReason
	{
		get
		{
			return FServerCloseReason;
		}
	}
	
	public string ServerSoftwareName
	{
		get
		{
			return GetServerSoftwareName();
		}
	}
	
	public string ErrorString
	{
		get
		{
			return FErrorString;
		}
	}
	
	public string KbdIntName
	{
		get
		{
			return FKbdIntName;
		}
	}
	
	public string KbdIntInstruction
	{
		get
		{
			return FKbdIntInstruction;
		}
	}
	
	#region Indexed Property AuthTypePriorities
	/// <summary>
	/// Exposed under the name AuthTypePriorities so languages that use named indexers see it by
	/// that name; both accessors defer to the Get/Set methods.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("AuthTypePriorities")]
	public int this[int Index]
	{
		get
		{
			return GetAuthTypePriorities(Index);
		}
		
		set
		{
			SetAuthTypePriorities(Index, value);
		}
	}
	#endregion

	public override SBSSHKeyStorage.TElSSHKey ServerKey
	{
		get
		{
			return FServerKey;
		}
	}
	
	public SBSSHCommon.TSBSSHAuthOrder SSHAuthOrder
	{
		get
		{
			return FAuthOrder;
		}
		
		set
		{
			FAuthOrder = value;
		}
	}
	
	public short Versions
	{
		get
		{
			return FVersions;
		}
		
		set
		{
			FVersions = value;
		}
	}
	
	public string ClientUserName
	{
		get
		{
			return FClientUserName;
		}
		
		set
		{
			FClientUserName = value;
		}
	}
	
	public string ClientHostName
	{
		get
		{
			return FClientHostName;
		}
		
		set
		{
			FClientHostName = value;
		}
	}
	
	public int DefaultWindowSize
	{
		get
		{
			return FDefaultWindowSize;
		}
		
		set
		{
			FDefaultWindowSize = value;
		}
	}
	
	public int MinWindowSize
	{
		get
		{
			return FMinWindowSize;
		}
		
		set
		{
			FMinWindowSize = value;
		}
	}
	
	public int MaxSSHPacketSize
	{
		get
		{
			return FMaxSSHPacketSize;
		}
		
		set
		{
			FMaxSSHPacketSize = value;
		}
	}
	
	public override string UserName
	{
		get
		{
			return FUserName;
		}
		
		set
		{
			FUserName = value;
		}
	}
	
	public override string Password
	{
		get
		{
			return FPassword;
		}
		
		set
		{
			FPassword = value;
		}
	}
	
	public override SBSSHCommon.TElSSHTunnelList TunnelList
	{
		get
		{
			return GetTunnelList();
		}
		
		set
		{
			SetTunnelList(value);
		}
	}
	
	public override SBSSHKeyStorage.TElSSHCustomKeyStorage TrustedKeys
	{
		get
		{
			return FTrustedKeys;
		}
		
		set
		{
			SetTrustedKeys(value);
		}
	}
	
	#region Event OnPrivateKeyNeeded
	/// <summary>
	/// Combine and Remove build a multicast chain; removing a handler that is not in the chain
	/// leaves the chain unchanged, and removing the last one leaves null.
	/// </summary>
	public event SBSSHCommon.TSSHPrivateKeyNeededEvent OnPrivateKeyNeeded
	{
		add
		{
			FOnPrivateKeyNeeded = Delegate.Combine(FOnPrivateKeyNeeded, value) as SBSSHCommon.TSSHPrivateKeyNeededEvent;
		}
		
		remove
		{
			FOnPrivateKeyNeeded = Delegate.Remove(FOnPrivateKeyNeeded, value) as SBSSHCommon.TSSHPrivateKeyNeededEvent;
		}
	}
	#endregion

	#region Event OnSendCommandRequest
	public event SBSSHCommon.TSSHCommandExecutionEvent OnSendCommandRequest
	{
		add
		{
			FOnSendCommandRequest = Delegate.Combine(FOnSendCommandRequest, value) as SBSSHCommon.TSSHCommandExecutionEvent;
		}
		
		remove
		{
			FOnSendCommandRequest = Delegate.Remove(FOnSendCommandRequest, value) as SBSSHCommon.TSSHCommandExecutionEvent;
		}
	}
	#endregion

	#region Event OnPasswordChangeRequest
	public event SBSSHCommon.TSSHPasswordChangeRequestEvent OnPasswordChangeRequest
	{
		add
		{
			FOnPasswordChangeRequest = Delegate.Combine(FOnPasswordChangeRequest, value) as SBSSHCommon.TSSHPasswordChangeRequestEvent;
		}
		
		remove
		{
			FOnPasswordChangeRequest = Delegate.Remove(FOnPasswordChangeRequest, value) as SBSSHCommon.TSSHPasswordChangeRequestEvent;
		}
	}
	#endregion

	#region Event OnTunnelRequest
	public event SBSSHCommon.TSSHTunnelRequestEvent OnTunnelRequest
	{
		add
		{
			FOnTunnelRequest = Delegate.Combine(FOnTunnelRequest, value) as SBSSHCommon.TSSHTunnelRequestEvent;
		}
		
		remove
		{
			FOnTunnelRequest = Delegate.Remove(FOnTunnelRequest, value) as SBSSHCommon.TSSHTunnelRequestEvent;
		}
	}
	#endregion

	public bool ThreadSafe
	{
		get
		{
			return GetThreadSafe();
		}
		
		set
		{
			SetThreadSafe(value);
		}
	}
	
	public TSBSSHCertAuthMode CertAuthMode
	{
		get
		{
			return FCertAuthMode;
		}
		
		set
		{
			FCertAuthMode = value;
		}
	}
	
	public bool AutoAdjustCiphers
	{
		get
		{
			return FAutoAdjustCiphers;
		}
		
		set
		{
			FAutoAdjustCiphers = value;
		}
	}
	
	public bool RequestPasswordChange
	{
		get
		{
			return FRequestPasswordChange;
		}
		
		set
		{
			FRequestPasswordChange = value;
		}
	}
	
	public int AuthAttempts
	{
		get
		{
			return FAuthAttempts;
		}
		
		set
		{
			FAuthAttempts = value;
		}
	}
	
	public bool EarlyIdString
	{
		get
		{
			return FEarlyIdString;
		}
		
		set
		{
			FEarlyIdString = value;
		}
	}
	
	/// <summary>
	/// Returns the bytes from the SSH identifier up to, but not including, the first CR or LF after
	/// it, or up to Size if neither follows. Example: with the identifier at index 2 and a CR at
	/// index 20, the result is 18 bytes starting at index 2.
	/// </summary>
	private static byte[] ExtractIdentificationLine(byte[] Buffer, int Size)
	{
		int start = SBStrUtils.__Global.MemPos((byte[])SBSSHConstants.__Global.SSH_IDENTIFIER, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_IDENTIFIER), Buffer, Size);
		int lineEnd = -1;
		for (int i = start + 1; i < Size; i++)
		{
			byte current = Buffer[i];
			if ((current == (byte)13) || (current == (byte)10))
			{
				lineEnd = i;
				break;
			}
		}
		int length;
		if (lineEnd > 0)
		{
			length = lineEnd - start;
		}
		else
		{
			length = Size - start;
		}
		return SBUtils.__Global.CloneArray(Buffer, start, length);
	}

	/// <summary>
	/// Appends Alg to FPreferredSymCiphers only when the bool indexer reports it as set; there is
	/// no check for duplicates, so calling twice with the same Alg lists it twice. Example: [3]
	/// with Alg 5 set gives [3, 5].
	/// </summary>
	public void imj(int Alg)
	{
		TElSSHClient d = this;
		if (d[(short) Alg])
		{
			int[] a = FPreferredSymCiphers;
			int b;
			if (a != null)
			{
				b = ((System.Array) a).Length;
			}
			else
			{
				b = 0;
			}
			int c = b;
			SBUtils.__Global.SetLength(ref FPreferredSymCiphers, c + 1);
			FPreferredSymCiphers[c] = Alg;
		}
	}

	/// <summary>
	/// Sets the bool indexer to false for indices 0 through 36 inclusive. The do-while with b++
	/// works like a for loop up to and including b.
	/// </summary>
	public void imk()
	{
		TElSSHClient c = this;
		int a;
		int b = 36;
		a = 0;
		if (a <= b)
		{
			b++;
			do
			{
				c[(short) a] = false;
				a = a + 1;
			}
			while (a != b);
		}
	}

	/// <summary>
	/// Sets set_PublicKeyAlgorithms to false for indices 0 through 40 inclusive.
	/// </summary>
	public void iml()
	{
		TElSSHClient c = this;
		int a;
		int b = 40;
		a = 0;
		if (a <= b)
		{
			b++;
			do
			{
				c.set_PublicKeyAlgorithms((short) a, false);
				a = a + 1;
			}
			while (a != b);
		}
	}

	/// <summary>
	/// Sets set_KexAlgorithms to false for indices 0 through 28 inclusive.
	/// </summary>
	public void imm()
	{
		TElSSHClient c = this;
		int a;
		int b = 28;
		a = 0;
		if (a <= b)
		{
			b++;
			do
			{
				c.set_KexAlgorithms((short) a, false);
				a = a + 1;
			}
			while (a != b);
		}
	}

	/// <summary>
	/// Sets set_MacAlgorithms to false for indices 0 through 20 inclusive.
	/// </summary>
	public void imn()
	{
		TElSSHClient c = this;
		int a;
		int b = 20;
		a = 0;
		if (a <= b)
		{
			b++;
			do
			{
				c.set_MacAlgorithms((short) a, false);
				a = a + 1;
			}
			while (a != b);
		}
	}

	/// <summary>
	/// Runs the four clearing methods in turn, leaving every index each of them covers set to
	/// false.
	/// </summary>
	public void imo()
	{
		imk();
		iml();
		imm();
		imn();
	}

	/// <summary>
	/// Linear search of FTunnelList for the first TElX11ForwardSSHTunnel whose Target is the same
	/// object as Tunnel; the comparison is by reference. Returns null when the list is null or
	/// nothing matches.
	/// </summary>
	public SBSSHCommon.TElX11ForwardSSHTunnel imp(SBSSHCommon.TElCustomSSHTunnel Tunnel)
	{
		int a;
		SBSSHCommon.TElX11ForwardSSHTunnel b = null;
		if (FTunnelList != null)
		{
			int c = FTunnelList.Count - 1;
			a = 0;
			if (a <= c)
			{
				c++;
				do
				{
					if ((FTunnelList[a] is SBSSHCommon.TElX11ForwardSSHTunnel)
							&& (object)((SBSSHCommon.TElX11ForwardSSHTunnel)(FTunnelList[a])).Target == (object)Tunnel)
					{
						b = FTunnelList[a] as SBSSHCommon.TElX11ForwardSSHTunnel;
						break;
					}
					a = a + 1;
				}
				while (a != c);
			}
		}
		return b;
	}

	/// <summary>
	/// Always throws; it never returns normally.
	/// </summary>
	private static void RaiseSilentException()
	{
		throw new SBSSHCommon.EElSSHSilentException("Internally used and handled exception. Please ignore.");
	}
	
	/// <summary>
	/// Filters in place while keeping order. a is the write index and b the read index, then the
	/// array is cut to a. Example: [3, 7, 9] with Conf {3, 9} gives [3, 9]; a null array ends as
	/// length 0.
	/// </summary>
	private static void KeepConfiguredOnly(ref int[] SortedArray, SBBaseClasses.TElSet Conf)
	{
		int a = 0;
		int[] e = SortedArray;
		int f;
		if (e != null)
		{
			f = ((System.Array) e).Length;
		}
		else
		{
			f = 0;
		}
		int b;
		int c = f;
		int d = c - 1;
		b = 0;
		if (b <= d)
		{
			d++;
			do
			{
				if (SBBaseClasses.TElSet.op_In(SortedArray[b], Conf))
				{
					SortedArray[a] = SortedArray[b];
					a = a + 1;
				}
				b = b + 1;
			}
			while (b != d);
		}
		SBUtils.__Global.SetLength(ref SortedArray, a);
	}

	/// <summary>
	/// Builds a 12-byte client nonce: the first 4 bytes come from FClientIV when it has at least 4
	/// bytes, then the high and low counter words are written at offsets 4 and 8 through
	/// SwapUInt32.
	/// </summary>
	public byte[] ims()
	{
		int offset;
		byte[] nonce = default;
		SBUtils.__Global.SetLength(ref nonce, 12);
		if ((FClientIV != null) && (FClientIV.Length >= 4))
		{
			SBUtils.__Global.SBMove(FClientIV, 0, nonce, 0, 4);
		}
		// The first call seeds both counter words from IV bytes 4 and 8 without incrementing them;
		// every later call first advances the counter, then writes it.
		if (!FClientCounterSet)
		{
			FClientCounterHigh = SBUtils.__Global.SwapUInt32(FClientIV, 4);
			FClientCounterLow = SBUtils.__Global.SwapUInt32(FClientIV, 8);
			FClientCounterSet = true;
		}
		else
		{
			// A 64-bit increment built from two words. Example: low = uint.MaxValue and high = 5
			// gives low 0 and high 6; when both are at their maximum, both wrap to 0.
			if (FClientCounterLow == uint.MaxValue)
			{
				FClientCounterLow = 0;
				if (FClientCounterHigh == uint.MaxValue)
				{
					FClientCounterHigh = 0;
				}
				else
				{
					FClientCounterHigh = FClientCounterHigh + 1;
				}
			}
			else
			{
				FClientCounterLow = FClientCounterLow + 1;
			}
		}
		offset = 4;
		SBUtils.__Global.SwapUInt32(FClientCounterHigh, ref nonce, ref offset);
		offset = 8;
		SBUtils.__Global.SwapUInt32(FClientCounterLow, ref nonce, ref offset);
		return nonce;
	}

	/// <summary>
	/// Unlike ims, this takes the counter bytes before incrementing, so the nonce carries the
	/// current value and the stored counter moves on by one. It depends on the counter fields
	/// already being set, because it does not seed them from the IV.
	/// </summary>
	public byte[] imt()
	{
		byte[] lowBytes = null;
		byte[] highBytes = null;
		SBUtils.__Global.SwapUInt32(FClientCounterLow, ref lowBytes);
		SBUtils.__Global.SwapUInt32(FClientCounterHigh, ref highBytes);
		if (FClientCounterLow == uint.MaxValue)
		{
			FClientCounterLow = 0;
			if (FClientCounterHigh == uint.MaxValue)
			{
				FClientCounterHigh = 0;
			}
			else
			{
				FClientCounterHigh = FClientCounterHigh + 1;
			}
		}
		else
		{
			FClientCounterLow = FClientCounterLow + 1;
		}
		byte[] nonce = default;
		SBUtils.__Global.SetLength(ref nonce, 12);
		if ((FClientIV != null) && (FClientIV.Length >= 4))
		{
			SBUtils.__Global.SBMove(FClientIV, 0, nonce, 0, 4);
		}
		SBUtils.__Global.SBMove(highBytes, 0, nonce, 4, 4);
		SBUtils.__Global.SBMove(lowBytes, 0, nonce, 8, 4);
		return nonce;
	}

	/// <summary>
	/// Eight zero bytes followed by FSSH2ClientSequenceNumber at offset 8, so this nonce follows
	/// the packet sequence number and not the IV counter.
	/// </summary>
	public byte[] imu()
	{
		byte[] nonce = default;
		SBUtils.__Global.SetLength(ref nonce, 12);
		for (int i = 0; i <= 7; i++)
		{
			nonce[i] = (byte)0;
		}
		int offset = 8;
		SBUtils.__Global.SwapUInt32(FSSH2ClientSequenceNumber, ref nonce, ref offset);
		return nonce;
	}

	/// <summary>
	/// Server-direction copy of ims, using FServerIV and the server counter fields. The first call
	/// seeds from the IV, and later calls increment first.
	/// </summary>
	public byte[] imv()
	{
		int offset;
		byte[] nonce = default;
		SBUtils.__Global.SetLength(ref nonce, 12);
		if ((FServerIV != null) && (FServerIV.Length >= 4))
		{
			SBUtils.__Global.SBMove(FServerIV, 0, nonce, 0, 4);
		}
		if (!FServerCounterSet)
		{
			FServerCounterHigh = SBUtils.__Global.SwapUInt32(FServerIV, 4);
			FServerCounterLow = SBUtils.__Global.SwapUInt32(FServerIV, 8);
			FServerCounterSet = true;
		}
		else
		{
			if (FServerCounterLow == uint.MaxValue)
			{
				FServerCounterLow = 0;
				if (FServerCounterHigh == uint.MaxValue)
				{
					FServerCounterHigh = 0;
				}
				else
				{
					FServerCounterHigh = FServerCounterHigh + 1;
				}
			}
			else
			{
				FServerCounterLow = FServerCounterLow + 1;
			}
		}
		offset = 4;
		SBUtils.__Global.SwapUInt32(FServerCounterHigh, ref nonce, ref offset);
		offset = 8;
		SBUtils.__Global.SwapUInt32(FServerCounterLow, ref nonce, ref offset);
		return nonce;
	}

	/// <summary>
	/// Server-direction copy of imt: returns the current server counter, then advances it by one.
	/// </summary>
	public byte[] imw()
	{
		byte[] lowBytes = null;
		byte[] highBytes = null;
		SBUtils.__Global.SwapUInt32(FServerCounterLow, ref lowBytes);
		SBUtils.__Global.SwapUInt32(FServerCounterHigh, ref highBytes);
		if (FServerCounterLow == uint.MaxValue)
		{
			FServerCounterLow = 0;
			if (FServerCounterHigh == uint.MaxValue)
			{
				FServerCounterHigh = 0;
			}
			else
			{
				FServerCounterHigh = FServerCounterHigh + 1;
			}
		}
		else
		{
			FServerCounterLow = FServerCounterLow + 1;
		}
		byte[] nonce = default;
		SBUtils.__Global.SetLength(ref nonce, 12);
		if ((FServerIV != null) && (FServerIV.Length >= 4))
		{
			SBUtils.__Global.SBMove(FServerIV, 0, nonce, 0, 4);
		}
		SBUtils.__Global.SBMove(highBytes, 0, nonce, 4, 4);
		SBUtils.__Global.SBMove(lowBytes, 0, nonce, 8, 4);
		return nonce;
	}

	/// <summary>
	/// Server-direction copy of imu, built from FSSH2ServerSequenceNumber.
	/// </summary>
	public byte[] imx()
	{
		byte[] nonce = default;
		SBUtils.__Global.SetLength(ref nonce, 12);
		for (int i = 0; i <= 7; i++)
		{
			nonce[i] = (byte)0;
		}
		int offset = 8;
		SBUtils.__Global.SwapUInt32(FSSH2ServerSequenceNumber, ref nonce, ref offset);
		return nonce;
	}

	/// <summary>
	/// After loading Buf, the digits from A.Length up to P.Length are zeroed and A.Length is set to
	/// P.Length. Example: A.Length 3 and P.Length 5 zero Digits[3] and Digits[4]. With a null P, A
	/// stays as loaded.
	/// </summary>
	private static void LoadPaddedLInt(byte[] Buf, ref SBMath.TLInt A, SBMath.TLInt P)
	{
		SBUtils.__Global.PointerToLInt(ref A, Buf);
		if (P != null)
		{
			int targetLength = P.Length;
			for (int i = A.Length + 1; i <= targetLength; i++)
			{
				A.Digits[i - 1] = 0;
			}
			A.Length = P.Length;
		}
	}
}

/// <summary>
/// Enum aliases, server-name byte constants and helper routines shared across the client.
/// </summary>
public static class __Global
{
	public const TSSHClientState csBefore = TSSHClientState.csBefore;
	public const TSSHClientState csIdentificationLineReceived = TSSHClientState.csIdentificationLineReceived;
	public const TSSHClientState csIdentificationLineSent = TSSHClientState.csIdentificationLineSent;
	public const TSBSSHCertAuthMode camAuto = TSBSSHCertAuthMode.camAuto;
	public const TSBSSHCertAuthMode camStandard = TSBSSHCertAuthMode.camStandard;
	public const TSBSSHCertAuthMode camTectia = TSBSSHCertAuthMode.camTectia;
	public const TSBSSHCertAuthMode camRawPublicKey = TSBSSHCertAuthMode.camRawPublicKey;
	public const int SSH_OPEN_ADMINISTRATIVELY_PROHIBITED = (1);
	internal const int AuthTypeCount = 5;
	internal static readonly SBConstants.TByteArrayConst TECTIA_ID = "SSH Secure Shell";
	internal static readonly SBConstants.TByteArrayConst TECTIA_ID2 = "SSH Tectia Server";
	internal static readonly SBConstants.TByteArrayConst FREESSHD_ID = "WeOnlyDo";
	internal static readonly SBConstants.TByteArrayConst TECTIA_ES_ID = "SSH Secure Shell Toolkit";
	internal static readonly SBConstants.TByteArrayConst FRESSH_ID = "FreSSH";
	internal static readonly SBConstants.TByteArrayConst GLOBALSCAPESSH_ID = "GlobalScape";
	internal static readonly SBConstants.TByteArrayConst OPENSSH_ID = "OpenSSH";
	internal static readonly SBConstants.TByteArrayConst MIKROTIK29_ID = "Mikrotik_v2.9";
	internal static readonly SBConstants.TByteArrayConst WSFTP_ID = "WS_FTP";
	internal static readonly SBConstants.TByteArrayConst MODSFTP_ID = "mod_sftp/0.9";
	internal static readonly SBConstants.TByteArrayConst PMPSERVER_ID = "PMP SCP Server";
	internal static readonly SBConstants.TByteArrayConst ZSERVER_ID = "zFTPServer";
	internal static readonly SBConstants.TByteArrayConst F7U12_ID = "f7u12";
	internal static readonly SBConstants.TByteArrayConst FServU_ID = "Serv-U_";
	internal static readonly SBConstants.TByteArrayConst MAVERICK_ID = "Maverick_SSHD";
	/// <summary>
	/// Parallel arrays: index i pairs a method name with its constant, and AuthTypeCount matches
	/// their length. "publickey" appears twice, each time with its own constant.
	/// </summary>
	internal static readonly string[] AuthTypeNames = new string[]{"keyboard-interactive", "publickey", "password", "hostbased", "publickey"};
	internal static readonly int[] AuthTypeConsts = new int[]{16, 2, 4, 8, 128};
	internal static long G_TickCounter = (long) (0);
	internal static void TickCounter()
	{
		G_TickCounter++;
	}

	/// <summary>
	/// Hashes the buffer with the algorithm chosen by the numeric id; the hash object is freed in
	/// finally even if Update or Finish throws.
	/// </summary>
	internal static byte[] HashMD5(byte[] Buffer)
	{
		SBHashFunction.TElHashFunction hash = new SBHashFunction.TElHashFunction(28930, (SBCryptoProv.TElCustomCryptoProvider)null);
		try {
			hash.Update(Buffer);
			return hash.Finish();
		} finally {
			object instance = hash;
			SBUtils.__Global.FreeAndNil(ref instance);
		}
	}

	/// <summary>
	/// Prefixes S with a 4-byte length, most significant byte first. When the top bit of the first
	/// byte is set, a zero byte is inserted and counted in the length. Example: {0x80, 0x01} gives
	/// 00 00 00 03 00 80 01.
	/// </summary>
	internal static byte[] WriteInt(byte[] S)
	{
		int length = (S != null) ? S.Length : 0;
		bool padded = false;
		if ((length > 0) && (S[0] >= (byte)128))
		{
			length = length + 1;
			padded = true;
		}
		byte[] header = default;
		SBUtils.__Global.SetLength(ref header, 4);
		header[0] = (byte)(length >> 24);
		header[1] = (byte)((length >> 16) & 255);
		header[2] = (byte)((length >> 8) & 255);
		header[3] = (byte)(length & 255);
		byte[] result;
		if (padded)
		{
			byte[] zero = SBUtils.__Global.GetByteArrayFromByte((byte)0);
			result = SBUtils.__Global.SBConcatMultipleArrays(new byte[][]{header, zero, S});
			SBUtils.__Global.ReleaseArray(ref zero);
		}
		else
		{
			result = SBUtils.__Global.SBConcatArrays(header, S);
		}
		SBUtils.__Global.ReleaseArray(ref header);
		return result;
	}

	internal static int Max(int A, int B)
	{
		int result;
		if (A >= B)
		{
			result = A;
		}
		else
		{
			result = B;
		}
		return result;
	}

	/// <summary>
	/// Removes leading zero bytes within the first min(Length, ValLength) bytes. Unless
	/// StripLeading is set, one zero is kept in front when the next byte is above 128. Null or
	/// empty input is left as it is.
	/// </summary>
	internal static void TrimValueEx(ref byte[] Value, bool StripLeading, int ValLength)
	{
		if ((Value == null) || (Value.Length == 0))
		{
			return;
		}
		int count = (int) SBUtils.__Global.Min((long) (Value.Length), (long) (ValLength));
		int zeros = 0;
		while ((zeros <= count - 1) && (Value[zeros] == (byte)0))
		{
			zeros = zeros + 1;
		}
		int newLength;
		// Example: {0, 0, 0x90, 0x01} with ValLength 4 and StripLeading false: zeros is 2 and
		// newLength 2, then padding makes newLength 3, giving {0, 0x90, 0x01}. With StripLeading
		// true the result is {0x90, 0x01}.
		if (zeros > 0)
		{
			int dest = 0;
			newLength = count - zeros + 0;
			bool needsPad;
			if ((newLength > 0) && (Value[zeros] > (byte)128))
			{
				needsPad = true;
			}
			else
			{
				needsPad = Value.Length == 0;
			}
			if (needsPad && !StripLeading)
			{
				dest = dest + 1;
				newLength = newLength + 1;
				if (newLength > (count - zeros + dest))
				{
					SBUtils.__Global.SetLength(ref Value, newLength);
				}
				Value[0] = (byte)0;
			}
			else if (newLength > (count - zeros + dest))
			{
				SBUtils.__Global.SetLength(ref Value, newLength);
			}
			// The move runs after Value[0] is zeroed. The source starts at zeros and the
			// destination at dest, which is smaller, so the kept bytes shift left over the removed
			// zeros.
			SBUtils.__Global.SBMove(Value, zeros, Value, dest, count - zeros);
			if (newLength <= (count - zeros + dest))
			{
				SBUtils.__Global.SetLength(ref Value, newLength);
			}
		}
		else
		{
			bool needsPad;
			if ((Value.Length > 0) && (Value[zeros] > (byte)128))
			{
				needsPad = true;
			}
			else
			{
				needsPad = Value.Length == 0;
			}
			// With no leading zeros, a pad makes the array ValLength + 1 long and shifts the bytes
			// right by one, so that index 0 can hold the zero.
			if (needsPad && !StripLeading)
			{
				newLength = (int) SBUtils.__Global.Min((long) (Value.Length), (long) (ValLength));
				SBUtils.__Global.SetLength(ref Value, ValLength + 1);
				SBUtils.__Global.SBMove(Value, 0, Value, 1, newLength);
				Value[0] = (byte)0;
			}
			else
			{
				// Without a pad the array is simply resized to ValLength, which truncates longer
				// input and extends shorter input.
				SBUtils.__Global.SetLength(ref Value, ValLength);
			}
		}
	}
}

/// <summary>
/// Adds no members of its own; both constructors pass straight to the base tunnel list.
/// </summary>
public class TElSSHClientTunnelList : SBSSHCommon.TElSSHTunnelList
{
	public TElSSHClientTunnelList(SBBaseClasses.Component AOwner) : base(AOwner)
	{
	}

	public TElSSHClientTunnelList() : base()
	{
	}
}

}
