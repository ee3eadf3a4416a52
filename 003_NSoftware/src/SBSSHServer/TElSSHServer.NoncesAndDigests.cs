/*
 * Builds 12-byte nonces for each traffic direction, plus the byte material hashed to check a
 * client's user-authentication signature. Each direction has three nonce forms: a GCM form seeded
 * from the IV on its first call, a counter form that returns the value before advancing it, and a
 * sequence form built from the packet sequence number. The first two forms share one 64-bit
 * counter per direction, so calls to either advance the same state. The authentication helpers
 * fill a TUserauthSignatureContext, assemble the session ID and request fields into its Src, then
 * hash that or return it raw.
 */
using System;
using SBTypes;
using SBUtils;
using SBMath;
using SBHashFunction;
using SBCryptoProv;
using SBConstants;
using SBSSHCommon;
using SBSSHConstants;
using SBSSHUtils;

namespace SBSSHServer
{
	public partial class TElSSHServer : SBSSHCommon.TElSSHClass
	{
		/// <summary>
		/// Sentinel passed as HashAlg to ComputeUserauthDigest to make it return the assembled
		/// material unhashed instead of a digest.
		/// </summary>
		private const int NoDigestAlgorithm = 29182;

		/// <summary>
		/// Carries the inputs of one signature check into ComputeUserauthHash or
		/// ComputeUserauthDigest; because it is passed by ref, the caller sees the final Src
		/// afterwards.
		/// </summary>
		private struct TUserauthSignatureContext
		{
			/// <summary>
			/// Overwritten on each hash call: first with the session ID length, then with length,
			/// session ID and request joined, which is what gets hashed.
			/// </summary>
			public byte[] Src;
			public TElSSHServer Server;
			public byte[] Username;
			public byte[] ServiceName;
			/// <summary>
			/// Chooses the request layout: true builds the public-key form with a TRUE flag, false
			/// builds the host-based form that adds ClientHostname and ClientUsername.
			/// </summary>
			public bool PublicKeyAuth;
			public byte[] AlgName;
			public byte[] KeyBlob;
			public byte[] ClientHostname;
			public byte[] ClientUsername;
		}

		/// <summary>
		/// Each event accessor chains handlers into its matching F field with Delegate.Combine and
		/// Delegate.Remove, so several handlers can be attached; removing the last one leaves the
		/// field null, and removing one never added leaves it unchanged.
		/// </summary>
		public event TSSHBeforeOpenX11ForwardingEvent OnBeforeOpenX11Forwarding
		{
			add
			{
				FOnBeforeOpenX11Forwarding = (TSSHBeforeOpenX11ForwardingEvent)Delegate.Combine(FOnBeforeOpenX11Forwarding, value);
			}
			remove
			{
				FOnBeforeOpenX11Forwarding = (TSSHBeforeOpenX11ForwardingEvent)Delegate.Remove(FOnBeforeOpenX11Forwarding, value);
			}
		}

		public event TSSHOpenSessionEvent OnOpenSession
		{
			add
			{
				FOnOpenSession = (TSSHOpenSessionEvent)Delegate.Combine(FOnOpenSession, value);
			}
			remove
			{
				FOnOpenSession = (TSSHOpenSessionEvent)Delegate.Remove(FOnOpenSession, value);
			}
		}

		public event TSSHOpenShellEvent OnOpenShell
		{
			add
			{
				FOnOpenShell = (TSSHOpenShellEvent)Delegate.Combine(FOnOpenShell, value);
			}
			remove
			{
				FOnOpenShell = (TSSHOpenShellEvent)Delegate.Remove(FOnOpenShell, value);
			}
		}

		public event TSSHOpenCommandEvent OnOpenCommand
		{
			add
			{
				FOnOpenCommand = (TSSHOpenCommandEvent)Delegate.Combine(FOnOpenCommand, value);
			}
			remove
			{
				FOnOpenCommand = (TSSHOpenCommandEvent)Delegate.Remove(FOnOpenCommand, value);
			}
		}

		public event TSSHOpenSubsystemEvent OnOpenSubsystem
		{
			add
			{
				FOnOpenSubsystem = (TSSHOpenSubsystemEvent)Delegate.Combine(FOnOpenSubsystem, value);
			}
			remove
			{
				FOnOpenSubsystem = (TSSHOpenSubsystemEvent)Delegate.Remove(FOnOpenSubsystem, value);
			}
		}

		public event TSSHOpenClientForwardingEvent OnOpenClientForwarding
		{
			add
			{
				FOnOpenClientForwarding = (TSSHOpenClientForwardingEvent)Delegate.Combine(FOnOpenClientForwarding, value);
			}
			remove
			{
				FOnOpenClientForwarding = (TSSHOpenClientForwardingEvent)Delegate.Remove(FOnOpenClientForwarding, value);
			}
		}

		public event TSSHOpenServerForwardingEvent OnOpenServerForwarding
		{
			add
			{
				FOnOpenServerForwarding = (TSSHOpenServerForwardingEvent)Delegate.Combine(FOnOpenServerForwarding, value);
			}
			remove
			{
				FOnOpenServerForwarding = (TSSHOpenServerForwardingEvent)Delegate.Remove(FOnOpenServerForwarding, value);
			}
		}

		public event TSSHOpenX11ForwardingEvent OnOpenX11Forwarding
		{
			add
			{
				FOnOpenX11Forwarding = (TSSHOpenX11ForwardingEvent)Delegate.Combine(FOnOpenX11Forwarding, value);
			}
			remove
			{
				FOnOpenX11Forwarding = (TSSHOpenX11ForwardingEvent)Delegate.Remove(FOnOpenX11Forwarding, value);
			}
		}

		public event TSSHServerForwardingFailedEvent OnServerForwardingFailed
		{
			add
			{
				FOnServerForwardingFailed = (TSSHServerForwardingFailedEvent)Delegate.Combine(FOnServerForwardingFailed, value);
			}
			remove
			{
				FOnServerForwardingFailed = (TSSHServerForwardingFailedEvent)Delegate.Remove(FOnServerForwardingFailed, value);
			}
		}

		public event TSSHServerForwardingRequestEvent OnServerForwardingRequest
		{
			add
			{
				FOnServerForwardingRequest = (TSSHServerForwardingRequestEvent)Delegate.Combine(FOnServerForwardingRequest, value);
			}
			remove
			{
				FOnServerForwardingRequest = (TSSHServerForwardingRequestEvent)Delegate.Remove(FOnServerForwardingRequest, value);
			}
		}

		public event TSSHServerForwardingCancelEvent OnServerForwardingCancel
		{
			add
			{
				FOnServerForwardingCancel = (TSSHServerForwardingCancelEvent)Delegate.Combine(FOnServerForwardingCancel, value);
			}
			remove
			{
				FOnServerForwardingCancel = (TSSHServerForwardingCancelEvent)Delegate.Remove(FOnServerForwardingCancel, value);
			}
		}

		public event TSSHX11ForwardingRequestEvent OnX11ForwardingRequest
		{
			add
			{
				FOnX11ForwardingRequest = (TSSHX11ForwardingRequestEvent)Delegate.Combine(FOnX11ForwardingRequest, value);
			}
			remove
			{
				FOnX11ForwardingRequest = (TSSHX11ForwardingRequestEvent)Delegate.Remove(FOnX11ForwardingRequest, value);
			}
		}

		public event TSSHTerminalRequestEvent OnTerminalRequest
		{
			add
			{
				FOnTerminalRequest = (TSSHTerminalRequestEvent)Delegate.Combine(FOnTerminalRequest, value);
			}
			remove
			{
				FOnTerminalRequest = (TSSHTerminalRequestEvent)Delegate.Remove(FOnTerminalRequest, value);
			}
		}

		public event TSSHSpecialMessageEvent OnSpecialMessageReceived
		{
			add
			{
				FOnSpecialMessageReceived = (TSSHSpecialMessageEvent)Delegate.Combine(FOnSpecialMessageReceived, value);
			}
			remove
			{
				FOnSpecialMessageReceived = (TSSHSpecialMessageEvent)Delegate.Remove(FOnSpecialMessageReceived, value);
			}
		}

		public event TSSHEnvironmentVariableReceivedEvent OnEnvironmentVariableReceived
		{
			add
			{
				FOnEnvironmentVariableReceived = (TSSHEnvironmentVariableReceivedEvent)Delegate.Combine(FOnEnvironmentVariableReceived, value);
			}
			remove
			{
				FOnEnvironmentVariableReceived = (TSSHEnvironmentVariableReceivedEvent)Delegate.Remove(FOnEnvironmentVariableReceived, value);
			}
		}

		/// <summary>
		/// On the first call it takes the counter from IV bytes 4..11 without advancing it; later
		/// calls first add one to the 64-bit high:low counter. Either way it writes IV bytes 0..3,
		/// then the high word at offset 4 and the low word at offset 8.
		/// </summary>
		public byte[] NextServerGcmNonce()
		{
			int position;
			byte[] result = null;

			SBUtils.__Global.SetLength(ref result, 12);
			// If the IV holds fewer than four bytes, the first four bytes of the nonce keep
			// whatever SetLength left there.
			if ((FServerIV != null ? ((System.Array)FServerIV).Length : 0) >= 4)
			{
				SBUtils.__Global.SBMove(FServerIV, 0, result, 0, 4);
			}

			if (!FServerCounterSet)
			{
				FServerCounterHigh = SBUtils.__Global.SwapUInt32(FServerIV, 4);
				FServerCounterLow = SBUtils.__Global.SwapUInt32(FServerIV, 8);
				FServerCounterSet = true;
			}
			else
			{
				// A 64-bit increment done on two 32-bit words: the carry goes into the high word
				// only when low wraps. Example: low = 0xFFFFFFFF, high = 5 gives low = 0, high =
				// 6; both at maximum wrap to zero.
				if (FServerCounterLow == uint.MaxValue)
				{
					FServerCounterLow = 0;
					if (FServerCounterHigh == uint.MaxValue)
					{
						FServerCounterHigh = 0;
					}
					else
					{
						FServerCounterHigh = Convert.ToUInt32(Convert.ToInt64(FServerCounterHigh + 1));
					}
				}
				else
				{
					// Low is below uint.MaxValue here, so the +1 cannot overflow, and the
					// conversion through Int64 keeps the value unchanged.
					FServerCounterLow = Convert.ToUInt32(Convert.ToInt64(FServerCounterLow + 1));
				}
			}

			position = 4;
			SBUtils.__Global.SwapUInt32(FServerCounterHigh, ref result, ref position);
			position = 8;
			SBUtils.__Global.SwapUInt32(FServerCounterLow, ref result, ref position);
			return result;
		}

		/// <summary>
		/// Unlike NextServerGcmNonce, it never seeds from the IV and does not look at
		/// FServerCounterSet. The counter bytes are captured before the increment, so the nonce
		/// carries the old value. Example: high = 0, low = 7 returns a nonce ending in 0 and 7, and
		/// leaves low at 8.
		/// </summary>
		public byte[] NextServerCounterNonce()
		{
			byte[] lowBytes = null;
			byte[] highBytes = null;
			byte[] result = null;

			// Captured before the increment below; moving these two calls after it would shift
			// every nonce forward by one.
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
					FServerCounterHigh = Convert.ToUInt32(Convert.ToInt64(FServerCounterHigh + 1));
				}
			}
			else
			{
				FServerCounterLow = Convert.ToUInt32(Convert.ToInt64(FServerCounterLow + 1));
			}

			SBUtils.__Global.SetLength(ref result, 12);
			if ((FServerIV != null ? ((System.Array)FServerIV).Length : 0) >= 4)
			{
				SBUtils.__Global.SBMove(FServerIV, 0, result, 0, 4);
			}

			// Builds the same layout as the GCM form: four IV bytes, then the high word, then the
			// low word.
			SBUtils.__Global.SBMove(highBytes, 0, result, 4, 4);
			SBUtils.__Global.SBMove(lowBytes, 0, result, 8, 4);

			return result;
		}

		/// <summary>
		/// Reads FSSH2ServerSequenceNumber without changing it, so repeated calls return the same
		/// nonce until that number moves elsewhere.
		/// </summary>
		public byte[] GetServerSequenceNonce()
		{
			int index;
			byte[] result = null;

			SBUtils.__Global.SetLength(ref result, 12);
			// Bytes 0..7 are set to zero explicitly; only the last four bytes carry the sequence
			// number.
			for (index = 0; index <= 7; index++)
			{
				result[index] = 0;
			}
			index = 8;
			SBUtils.__Global.SwapUInt32(FSSH2ServerSequenceNumber, ref result, ref index);
			return result;
		}

		/// <summary>
		/// Mirrors NextServerGcmNonce with FClientIV and the client counter fields. The client and
		/// server counters are advanced independently.
		/// </summary>
		public byte[] NextClientGcmNonce()
		{
			int position;
			byte[] result = null;

			SBUtils.__Global.SetLength(ref result, 12);
			if ((FClientIV != null ? ((System.Array)FClientIV).Length : 0) >= 4)
			{
				SBUtils.__Global.SBMove(FClientIV, 0, result, 0, 4);
			}

			// The first call after FClientCounterSet is cleared returns the IV's own counter
			// unchanged; only later calls add one.
			if (!FClientCounterSet)
			{
				FClientCounterHigh = SBUtils.__Global.SwapUInt32(FClientIV, 4);
				FClientCounterLow = SBUtils.__Global.SwapUInt32(FClientIV, 8);
				FClientCounterSet = true;
			}
			else
			{
				if (FClientCounterLow == uint.MaxValue)
				{
					FClientCounterLow = 0;
					if (FClientCounterHigh == uint.MaxValue)
					{
						FClientCounterHigh = 0;
					}
					else
					{
						FClientCounterHigh = Convert.ToUInt32(Convert.ToInt64(FClientCounterHigh + 1));
					}
				}
				else
				{
					FClientCounterLow = Convert.ToUInt32(Convert.ToInt64(FClientCounterLow + 1));
				}
			}

			position = 4;
			SBUtils.__Global.SwapUInt32(FClientCounterHigh, ref result, ref position);
			position = 8;
			SBUtils.__Global.SwapUInt32(FClientCounterLow, ref result, ref position);
			return result;
		}

		/// <summary>
		/// Mirrors NextServerCounterNonce on the client counter: it returns the value from before
		/// the increment and does not seed from FClientIV.
		/// </summary>
		public byte[] NextClientCounterNonce()
		{
			byte[] lowBytes = null;
			byte[] highBytes = null;
			byte[] result = null;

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
					FClientCounterHigh = Convert.ToUInt32(Convert.ToInt64(FClientCounterHigh + 1));
				}
			}
			else
			{
				FClientCounterLow = Convert.ToUInt32(Convert.ToInt64(FClientCounterLow + 1));
			}

			SBUtils.__Global.SetLength(ref result, 12);

			if ((FClientIV != null ? ((System.Array)FClientIV).Length : 0) >= 4)
			{
				SBUtils.__Global.SBMove(FClientIV, 0, result, 0, 4);
			}

			SBUtils.__Global.SBMove(highBytes, 0, result, 4, 4);
			SBUtils.__Global.SBMove(lowBytes, 0, result, 8, 4);

			return result;
		}

		/// <summary>
		/// Eight zero bytes followed by FSSH2ClientSequenceNumber at offset 8; the sequence number
		/// itself is not changed.
		/// </summary>
		public byte[] GetClientSequenceNonce()
		{
			int index;
			byte[] result = null;

			SBUtils.__Global.SetLength(ref result, 12);
			for (index = 0; index <= 7; index++)
			{
				result[index] = 0;
			}
			index = 8;
			SBUtils.__Global.SwapUInt32(FSSH2ClientSequenceNumber, ref result, ref index);
			return result;
		}

		/// <summary>
		/// Throws EElSSHSilentException, whose message tells whoever sees it that it is handled
		/// internally.
		/// </summary>
		private static void RaiseSilentException()
		{
			throw new EElSSHSilentException("Internally used and handled exception. Please ignore.");
		}

		/// <summary>
		/// Always throws EElSSHError; Context is accepted but not read.
		/// </summary>
		private static void ReportUnsupportedKey(ref TUserauthSignatureContext Context)
		{
			throw new EElSSHError("Algorithm does not match key");
		}

		/// <summary>
		/// Always throws EElSSHError reporting a bad signature; Context is not read.
		/// </summary>
		private static void ReportInvalidSignature(ref TUserauthSignatureContext Context)
		{
			throw new EElSSHError("Invalid signature");
		}

		/// <summary>
		/// Builds the signed data as a uint32 session ID length, the session ID, then a request of
		/// byte 50, username, service name and the method fields, following SSH user-authentication
		/// signing order. It hashes that with HashAlg through the server's crypto provider manager.
		/// Any change to field order or encoding makes every signature check fail.
		/// </summary>
		private static byte[] ComputeUserauthHash(ref TUserauthSignatureContext Context, int HashAlg, bool AddOAEPPrefix)
		{
			byte[] request = null;
			byte[] part1 = null;
			byte[] part2 = null;
			byte[] part3 = null;
			byte[] part4 = null;
			byte[] part5 = null;
			byte[] part6 = null;
			byte[] digest = null;
			SBHashFunction.TElHashFunction hashFunction = null;
			object hashObject = null;

			// First, prepare hash material
			Context.Src = SBUtils.__Global.GetBytes32(Convert.ToUInt32((Context.Server.FSSH2Params.SessionID != null ? ((System.Array)Context.Server.FSSH2Params.SessionID).Length : 0)));

			part1 = SBSSHUtils.__Global.WriteString(Context.Username, false);
			part2 = SBSSHUtils.__Global.WriteString(Context.ServiceName, false);
			// Every field goes through WriteString, which gives the length-prefixed string form
			// the signed data expects. The leading byte is prepended without a prefix.
			request = SBUtils.__Global.SBConcatArrays((byte)50, part1, part2);
			SBUtils.__Global.ReleaseArray(ref part1);
			SBUtils.__Global.ReleaseArray(ref part2);

			if (Context.PublicKeyAuth)
			{
				part1 = request;
				// The public-key form places the TRUE boolean between the method name and the
				// algorithm name, as the signature-carrying request does.
				part2 = SBSSHUtils.__Global.WriteString((byte[])SBSSHConstants.__Global.SSH_CONST_BUF_PUBLICKEY, false);
				part3 = SBSSHUtils.__Global.WriteBoolean(true);
				part4 = SBSSHUtils.__Global.WriteString(Context.AlgName, false);
				part5 = SBSSHUtils.__Global.WriteString(Context.KeyBlob, false);
				request = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { part1, part2, part3, part4, part5 });
				SBUtils.__Global.ReleaseArray(ref part1);
				SBUtils.__Global.ReleaseArray(ref part2);
				SBUtils.__Global.ReleaseArray(ref part3);
				SBUtils.__Global.ReleaseArray(ref part4);
				SBUtils.__Global.ReleaseArray(ref part5);
			}
			else
			{
				part1 = request;
				// The host-based form has no boolean; it adds the client host name and client user
				// name after the key blob.
				part2 = SBSSHUtils.__Global.WriteString((byte[])SBSSHConstants.__Global.SSH_CONST_BUF_HOSTBASED, false);
				part3 = SBSSHUtils.__Global.WriteString(Context.AlgName, false);
				part4 = SBSSHUtils.__Global.WriteString(Context.KeyBlob, false);
				part5 = SBSSHUtils.__Global.WriteString(Context.ClientHostname, false);
				part6 = SBSSHUtils.__Global.WriteString(Context.ClientUsername, false);
				request = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { part1, part2, part3, part4, part5, part6 });
				SBUtils.__Global.ReleaseArray(ref part1);
				SBUtils.__Global.ReleaseArray(ref part2);
				SBUtils.__Global.ReleaseArray(ref part3);
				SBUtils.__Global.ReleaseArray(ref part4);
				SBUtils.__Global.ReleaseArray(ref part5);
				SBUtils.__Global.ReleaseArray(ref part6);
			}

			part1 = Context.Src;
			part2 = Context.Server.FSSH2Params.SessionID;
			// The session ID is joined after its own length prefix, which was stored in
			// Context.Src at the start.
			Context.Src = SBUtils.__Global.SBConcatArrays(part1, part2, request);
			SBUtils.__Global.ReleaseArray(ref part2);
			SBUtils.__Global.ReleaseArray(ref part1);
			SBUtils.__Global.ReleaseArray(ref request);

			// And step2: hash material
			hashFunction = new SBHashFunction.TElHashFunction(HashAlg, (SBCryptoProv.TElCPParameters)null, Context.Server.FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
			// The finally block frees the hash object even when Update or Finish throws, so a
			// failed hash still releases it.
			try
			{
				hashFunction.Update(Context.Src, 0, Context.Src != null ? ((System.Array)Context.Src).Length : 0);
				digest = hashFunction.Finish();
			}
			finally
			{
				hashObject = hashFunction;
				SBUtils.__Global.FreeAndNil(ref hashObject);
				hashFunction = (SBHashFunction.TElHashFunction)hashObject;
			}

			// Prepends the DER prefix that matches the digest algorithm, for SHA-1, SHA-256 and
			// SHA-512 only, so the result can be compared with a decoded RSA signature block.
			if (AddOAEPPrefix)
			{
				part3 = digest;
				if (HashAlg == (Int32)SBConstants.__Global.SB_ALGORITHM_DGST_SHA1)
				{
					digest = SBUtils.__Global.SBConcatArrays((byte[])SBSSHConstants.__Global.SSH_CONST_BUF_OAEP_PREFIX, part3);
				}
				else if (HashAlg == (Int32)SBConstants.__Global.SB_ALGORITHM_DGST_SHA256)
				{
					digest = SBUtils.__Global.SBConcatArrays((byte[])SBSSHConstants.__Global.SSH_CONST_BUF_OAEP_PREFIX_SHA256, part3);
				}
				else if (HashAlg == (Int32)SBConstants.__Global.SB_ALGORITHM_DGST_SHA512)
				{
					digest = SBUtils.__Global.SBConcatArrays((byte[])SBSSHConstants.__Global.SSH_CONST_BUF_OAEP_PREFIX_SHA512, part3);
				}
				SBUtils.__Global.ReleaseArray(ref part3);
			}

			return digest;
		}

		/// <summary>
		/// Convenience overload that fixes the digest to SHA-1 and leaves the prefix choice to the
		/// caller.
		/// </summary>
		private static byte[] ComputeUserauthHash(ref TUserauthSignatureContext Context, bool AddOAEPPrefix)
		{
			byte[] result = TElSSHServer.ComputeUserauthHash(ref Context, (Int32)SBConstants.__Global.SB_ALGORITHM_DGST_SHA1, AddOAEPPrefix);
			return result;
		}

		/// <summary>
		/// Same material as ComputeUserauthHash, but the hash is optional and no prefix is added.
		/// </summary>
		private static byte[] ComputeUserauthDigest(ref TUserauthSignatureContext Context, int HashAlg)
		{
			// Assembles the same length, session ID and request material as ComputeUserauthHash.
			byte[] request = null;
			byte[] part1 = null;
			byte[] part2 = null;
			byte[] part3 = null;
			byte[] part4 = null;
			byte[] part5 = null;
			byte[] part6 = null;
			byte[] digest = null;
			SBHashFunction.TElHashFunction hashFunction = null;
			object hashObject = null;

			// First, prepare hash material
			Context.Src = SBUtils.__Global.GetBytes32(Convert.ToUInt32((Context.Server.FSSH2Params.SessionID != null ? ((System.Array)Context.Server.FSSH2Params.SessionID).Length : 0)));

			part1 = SBSSHUtils.__Global.WriteString(Context.Username, false);
			part2 = SBSSHUtils.__Global.WriteString(Context.ServiceName, false);
			request = SBUtils.__Global.SBConcatArrays((byte)50, part1, part2);
			SBUtils.__Global.ReleaseArray(ref part1);
			SBUtils.__Global.ReleaseArray(ref part2);

			if (Context.PublicKeyAuth)
			{
				part1 = request;
				part2 = SBSSHUtils.__Global.WriteString((byte[])SBSSHConstants.__Global.SSH_CONST_BUF_PUBLICKEY, false);
				part3 = SBSSHUtils.__Global.WriteBoolean(true);
				part4 = SBSSHUtils.__Global.WriteString(Context.AlgName, false);
				part5 = SBSSHUtils.__Global.WriteString(Context.KeyBlob, false);
				request = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { part1, part2, part3, part4, part5 });
				SBUtils.__Global.ReleaseArray(ref part1);
				SBUtils.__Global.ReleaseArray(ref part2);
				SBUtils.__Global.ReleaseArray(ref part3);
				SBUtils.__Global.ReleaseArray(ref part4);
				SBUtils.__Global.ReleaseArray(ref part5);
			}
			else
			{
				part1 = request;
				part2 = SBSSHUtils.__Global.WriteString((byte[])SBSSHConstants.__Global.SSH_CONST_BUF_HOSTBASED, false);
				part3 = SBSSHUtils.__Global.WriteString(Context.AlgName, false);
				part4 = SBSSHUtils.__Global.WriteString(Context.KeyBlob, false);
				part5 = SBSSHUtils.__Global.WriteString(Context.ClientHostname, false);
				part6 = SBSSHUtils.__Global.WriteString(Context.ClientUsername, false);
				request = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { part1, part2, part3, part4, part5, part6 });
				SBUtils.__Global.ReleaseArray(ref part1);
				SBUtils.__Global.ReleaseArray(ref part2);
				SBUtils.__Global.ReleaseArray(ref part3);
				SBUtils.__Global.ReleaseArray(ref part4);
				SBUtils.__Global.ReleaseArray(ref part5);
				SBUtils.__Global.ReleaseArray(ref part6);
			}

			part1 = Context.Src;
			part2 = Context.Server.FSSH2Params.SessionID;
			Context.Src = SBUtils.__Global.SBConcatArrays(part1, part2, request);
			SBUtils.__Global.ReleaseArray(ref part2);
			SBUtils.__Global.ReleaseArray(ref part1);
			SBUtils.__Global.ReleaseArray(ref request);

			// And step2: hash material
			if (HashAlg != NoDigestAlgorithm)
			{
				hashFunction = new SBHashFunction.TElHashFunction(HashAlg, (SBCryptoProv.TElCPParameters)null, Context.Server.FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
				try
				{
					hashFunction.Update(Context.Src, 0, Context.Src != null ? ((System.Array)Context.Src).Length : 0);
					digest = hashFunction.Finish();
				}
				finally
				{
					hashObject = hashFunction;
					SBUtils.__Global.FreeAndNil(ref hashObject);
					hashFunction = (SBHashFunction.TElHashFunction)hashObject;
				}
			}
			else
			{
				digest = Context.Src;
			}

			return digest;
		}

		/// <summary>
		/// Loads Buf into A, then pads A with zero high digits to the digit count of P when P is
		/// given. Example: A.Length = 3 and P.Length = 5 clear Digits[3] and Digits[4] and set
		/// Length to 5. Length is set to P.Length in every case where P is not null.
		/// </summary>
		private static void LoadPaddedLInt(byte[] Buf, ref TLInt A, TLInt P)
		{
			SBUtils.__Global.PointerToLInt(ref A, Buf);
			if (P != null)
			{
				for (int i = A.Length + 1; i <= P.Length; i++)
					A.Digits[i - 1] = 0;
				A.Length = P.Length;
			}
		}

		/// <summary>
		/// Returns the index of the largest element not above Limit, skipping PrevIdx, or -1 when
		/// none qualifies, including a null or empty array. Example: {3, 8, 5}, PrevIdx 1, Limit 6
		/// picks 5 at index 2.
		/// </summary>
		private static int FindLargestIndexWithinLimit(int[] Arr, int PrevIdx, int Limit)
		{
			int result = 0;
			int maxValue = 0;
			int index = 0;
			result = -1;
			maxValue = int.MinValue;
			for (index = 0; index <= (Arr != null ? Arr.Length : 0) - 1; index++)
			{
				// The strict > keeps the first index among equal values. It also means an element
				// equal to int.MinValue is never chosen.
				if ((index != PrevIdx) && (Arr[index] > maxValue) && (Arr[index] <= Limit))
				{
					maxValue = Arr[index];
					result = index;
				}
			}
			return result;
		}

		/// <summary>
		/// Hashes the whole buffer with MD5 and copies the 16-byte result into a TMessageDigest128.
		/// </summary>
		private static SBTypes.TMessageDigest128 ComputeMD5Digest(byte[] Buffer)
		{
			SBTypes.TMessageDigest128 result = default(SBTypes.TMessageDigest128);
			SBHashFunction.TElHashFunction hashFunction = null;
			byte[] digest = null;
			object hashObject = null;
			hashFunction = new SBHashFunction.TElHashFunction((int)SBConstants.__Global.SB_ALGORITHM_DGST_MD5, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				hashFunction.Update(Buffer);
				digest = hashFunction.Finish();
				SBUtils.__Global.ByteArrayToDigest128(digest, 0, ref result);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref digest);
				hashObject = hashFunction;
				SBUtils.__Global.FreeAndNil(ref hashObject);
				hashFunction = (SBHashFunction.TElHashFunction)hashObject;
			}

			return result;
		}
	}
}
