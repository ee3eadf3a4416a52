/*
 * Holds the protocol-independent state and helpers of an SSL/TLS/DTLS endpoint that subclasses
 * drive: cipher-suite, priority, compression and version settings with preset configurations,
 * event handler storage, and the DTLS and TLS 1.3 routines those subclasses call. Outgoing DTLS
 * handshake messages are kept in a flight list, sent through the overridable
 * TLS1SendDataOnRecordLayer and resent when the retransmission timer fires. Incoming fragments are
 * buffered in a second list, checked for completeness, reassembled into canonical messages and
 * freed once a flight is completed. Replay state is two 64-slot sliding windows of record sequence
 * numbers, one for the current epoch and one for the previous. TLS 1.3 secrets come from HKDF
 * extract/expand over HMAC, combined with locally generated key shares.
 */
using System;

using SBTypes;
using SBUtils;
using SBX509;
using SBConstants;
using SBSSLConstants;

namespace SBSSLCommon
{
	public partial class TElSSLClass : SBBaseClasses.TElTransportControlBase, IElSSLCertificateHandlerContainer
	{
		/// <summary>
		/// Returned by GetActive and the Active property; Reset clears it.
		/// </summary>
		protected internal bool FActive;
		protected internal short FCompressionAlgorithm;
		/// <summary>
		/// Two slots indexed 0..1, reached through Get/SetCompressionAlgorithms; the constructor
		/// enables slot 0 and disables slot 1.
		/// </summary>
		protected internal bool[] FCompressionAlgorithms;
		protected internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;
		/// <summary>
		/// Returned by CurrentVersion; Reset sets it to 1.
		/// </summary>
		protected internal short FVersion;
		protected internal SBSSLConstants.TSSLVersion FClientMaxVersion;
		protected internal bool FEnabled;
		/// <summary>
		/// One bit per cipher-suite index 0..241 (the constructor sets Size to 242); a set bit
		/// means the suite is enabled.
		/// </summary>
		protected internal SBUtils.TElBits FCipherSuites;
		/// <summary>
		/// Parallel to FCipherSuites: one priority value per index, filled in tiers 0 to 5 by the
		/// constructor and by SetupDefaultConfiguration.
		/// </summary>
		protected internal int[] FCipherSuitePriorities;
		/// <summary>
		/// Bit mask of allowed versions; VersionEnabled accepts a value only when every one of its
		/// bits is also set here.
		/// </summary>
		protected internal short FVersions;
		/// <summary>
		/// Handlers are found by certificate type in GetCertTypeHandler; Destroy frees only this
		/// list, not the handlers in it.
		/// </summary>
		protected internal SBLists.ArrayList FCertTypeHandlers;
		protected internal byte[] FCompressionResult;
		protected internal byte[] FDecompressionResult;
		protected internal SBSSLConstants.TSSLVersion FSSLVersion;
		protected internal TSBRenegotiationAttackPreventionMode FRenegotiationAttackPreventionMode;
		protected internal SBUtils.TSBDataEvent FOnData;
		protected internal SBUtils.TSBReceiveEvent FOnReceive;
		protected internal SBUtils.TSBSendEvent FOnSend;
		protected internal SBUtils.TSBOpenConnectionEvent FOnOpenConnection;
		protected internal SBTypes.TNotifyEvent FOnCiphersNegotiated;
		protected internal SBUtils.TSBErrorEvent FOnError;
		protected internal SBX509.TSBCertificateValidateEvent FOnCertificateValidate;
		protected internal SBPublicKeyCrypto.TSBRawPublicKeyValidateEvent FOnRawPublicKeyValidate;
		protected internal TSBExtensionsReceivedEvent FOnExtensionsReceived;
		protected internal TSBExtensionsPreparedEvent FOnExtensionsPrepared;
		protected internal TSBSSLRemoteSignEvent FOnRemoteSign;
		protected internal SBUtils.TSBDataExEvent FOnDataEx;
		protected internal SBUtils.TSBSendExEvent FOnSendEx;
		protected internal short FOptions;
		/// <summary>
		/// Outgoing DTLS flight items; DTLSFlushFlight sends the whole list each time, and
		/// DTLSInitFlight frees every item before clearing it.
		/// </summary>
		protected internal SBLists.ArrayList FDTLSFlight;
		/// <summary>
		/// Buffered incoming flight items, handshake fragments and ChangeCipherSpec records alike;
		/// the completeness checks and DTLSAssembleCanonicalPacket scan it linearly.
		/// </summary>
		protected internal SBLists.ArrayList FDTLSIncomingFlight;
		/// <summary>
		/// Outgoing handshake message counter, advanced by DTLSIncHandshakeMessageSeq and zeroed by
		/// Reset.
		/// </summary>
		protected internal int FDTLSHandshakeMessageSeq;
		/// <summary>
		/// Highest incoming handshake message sequence seen so far; DTLSCompleteFlight raises it to
		/// the largest value in the incoming flight.
		/// </summary>
		protected internal int FDTLSIncomingHandshakeMessageSeq;
		/// <summary>
		/// 64 flags where slot i records whether record sequence FDTLSPacketWindowStart + i has
		/// arrived in the current epoch.
		/// </summary>
		protected internal bool[] FDTLSPacketWindow;
		protected internal long FDTLSPacketWindowStart;
		/// <summary>
		/// Same layout for the previous epoch; DTLSSavePacketWindow copies the current window here.
		/// </summary>
		protected internal bool[] FDTLSPrevPacketWindow;
		protected internal long FDTLSPrevPacketWindowStart;
		/// <summary>
		/// Created only when RetransmissionTimerNeeded returns true during construction; otherwise
		/// null, and the timer methods skip their work.
		/// </summary>
		protected internal TElSSLRetransmissionTimer FDTLSRetransmissionTimer;
		protected internal bool FUseDTLS;
		protected internal int FDatagramSize;
		protected internal bool FSplitLongData;
		protected internal bool FUseRetransmissionTimer;
		/// <summary>
		/// Lock taken by EnterCS/LeaveCS, but only while FUseDTLS is true.
		/// </summary>
		protected internal SBSharedResource.TElSharedResource FSharedResource;
		protected internal int FTimerValue;
		protected internal bool FAutoAdjustTimerValue;
		protected internal long FTotalBytesSent;
		protected internal long FTotalBytesReceived;
		protected internal bool FHeartbeatAllowResponse;
		protected internal bool FHeartbeatAllowRequest;
		/// <summary>
		/// Random payload of the last heartbeat request built by CreateHeartbeatRequest, kept so a
		/// response can be matched against it.
		/// </summary>
		protected internal byte[] FHeartbeatPayload;
		protected internal SBTypes.TNotifyEvent FOnKeepAliveResponse;
		/// <summary>
		/// Owned TElSSLKeyShareInfo objects; GenerateECDHEKeyShare appends and ClearKeyShareInfos
		/// frees them.
		/// </summary>
		protected internal SBLists.ArrayList FKeyShareInfos;
		protected internal TElSSLConnectionInfo FConnectionInfo;
		protected internal SBPublicKeyCrypto.TElRemoteSigningParams FRemoteSigningParams;

		/// <summary>
		/// Encodes a public key as an X.509 SubjectPublicKeyInfo: a DER SEQUENCE of the algorithm
		/// identifier followed by the key bytes wrapped in a BIT STRING. The algorithm identifier
		/// object is created here and freed in the finally block whether or not encoding succeeds.
		/// </summary>
		protected internal byte[] WriteSubjectPublicKeyInfo(SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial)
		{
			byte[][] values = null;
			int pos;
			byte[] pubBytes = null;
			SBAlgorithmIdentifier.TElAlgorithmIdentifier algID;
			byte[] algIDBytes = null;

			algID = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(KeyMaterial.Algorithm);
			try
			{
				// For RSA keys RawPublicKey is switched on before any save call, so both the
				// parameters and the public key below are written with the flag set.
				if (KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)
				{
					(KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).RawPublicKey = true;
				}

				// Key parameters are stored into algID before algID is serialized, so they end up
				// inside the algorithm identifier bytes.
				KeyMaterial.SaveParameters(algID);

				pos = 0;
				// Two-pass save: the code takes pos after the first call as the buffer length,
				// sizes pubBytes to it, then calls again to fill the buffer and trims to the final
				// pos.
				KeyMaterial.SavePublic(ref pubBytes, 0, ref pos);
				SBUtils.__Global.SetLength(ref pubBytes, pos);
				KeyMaterial.SavePublic(ref pubBytes, 0, ref pos);
				SBUtils.__Global.SetLength(ref pubBytes, pos);
				
				// The raw key bytes become the BIT STRING content, the second element of the
				// sequence.
				pubBytes = SBASN1.__Global.WriteBitString(pubBytes);

				pos = 0;
				// Same two-pass pattern as the key: the first call yields the length in pos, the
				// second writes the encoded identifier.
				algID.SaveToBuffer(ref algIDBytes, ref pos);
				SBUtils.__Global.SetLength(ref algIDBytes, pos);
				algID.SaveToBuffer(ref algIDBytes, ref pos);
				SBUtils.__Global.SetLength(ref algIDBytes, pos);

				SBUtils.__Global.SetLength(ref values, 2);
				values[0] = algIDBytes;
				values[1] = pubBytes;

				// values holds exactly two elements, so the result is SEQUENCE {
				// algorithmIdentifier, BIT STRING publicKey }.
				return SBASN1.__Global.WriteArraySequence(values);
			}
			finally
			{
				// Temporary buffers are released even when an exception escapes; the returned
				// sequence was already built from them.
				SBUtils.__Global.ReleaseArrays(ref pubBytes, ref algIDBytes);
				values = null;
				object temp_0 = algID;
				SBUtils.__Global.FreeAndNil(ref temp_0);
				algID = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)temp_0;
			}
		}

		/// <summary>
		/// Builds a 35-byte heartbeat request: type byte 1, a two-byte payload length of 16 (bytes
		/// 0x00, 0x10), then 32 random bytes of which the first 16 are the payload and the last 16
		/// are padding.
		/// </summary>
		protected internal byte[] CreateHeartbeatRequest()
		{
			byte[] res = null;

			SBUtils.__Global.SetLength(ref res, 35);
			res[0] = 1;
			res[1] = 0;
			res[2] = 16;
			// Randomness covers indices 3..34, i.e. 35 - 3 = 32 bytes: payload and padding in one
			// call.
			SBRandom.__Global.SBRndGenerate(res, 3, ( (res != null) ? res.Length : 0 ) - 3);
			// Only the 16 payload bytes at offset 3 are remembered; the padding is not kept.
			FHeartbeatPayload = SBStrUtils.__Global.SBCopy(res, 3, 16);

			return res;
		}

		/// <summary>
		/// Builds a heartbeat response echoing Payload: type byte 2, the payload length big-endian,
		/// the payload itself, then 16 random padding bytes.
		/// </summary>
		protected internal byte[] CreateHeartbeatResponse(byte[] Payload)
		{
			byte[] res = null;

			// 19 = 1 type byte + 2 length bytes + 16 padding bytes; e.g. a 16-byte payload gives a
			// 35-byte response.
			const int nonPayloadSize = 19;

			SBUtils.__Global.SetLength(ref res, nonPayloadSize + ( (Payload != null) ? Payload.Length : 0 ));
			res[0] = 2;
			// Length is written big-endian in two bytes, so only the low 16 bits of Payload.Length
			// are encoded; a 300-byte payload gives 0x01, 0x2C.
			res[1] = (byte)(((Payload != null) ? Payload.Length : 0) >> 8 & 0xFF);
			res[2] = (byte)(((Payload != null) ? Payload.Length : 0) & 0xFF);
			// A null Payload copies nothing and produces a 19-byte response declaring length 0.
			SBUtils.__Global.SBMove(Payload, 0, res, 3, (Payload != null) ? Payload.Length : 0);
			// Random fill starts right after the payload and runs to the end of the buffer, which
			// is always exactly the 16 padding bytes.
			SBRandom.__Global.SBRndGenerate(res, 3 + ( (Payload != null) ? Payload.Length : 0 ), ( (res != null) ? res.Length : 0 ) - 3 - ( (Payload != null) ? Payload.Length : 0 ));

			return res;
		}

		/// <summary>
		/// Factory hook called from the constructor; an override therefore runs before any derived
		/// constructor body and must not rely on state set there.
		/// </summary>
		protected internal virtual TElSSLConnectionInfo CreateConnectionInfo()
		{
			TElSSLConnectionInfo result = new TElSSLConnectionInfo(this);

			return result;
		}

		/// <summary>
		/// Raises OnExtensionsReceived with this object as sender; does nothing when no handler is
		/// attached.
		/// </summary>
		protected internal void DoExtensionsReceived(TSBSSLExtensionDisposition Disp)
		{
			if (FOnExtensionsReceived != null)
			{
				FOnExtensionsReceived(this, Disp);
			}
		}

		/// <summary>
		/// Raises OnExtensionsPrepared with this object as sender; does nothing when no handler is
		/// attached.
		/// </summary>
		protected internal void DoExtensionsPrepared(TSBSSLExtensionDisposition Disp)
		{
			if (FOnExtensionsPrepared != null)
			{
				FOnExtensionsPrepared(this, Disp);
			}
		}

		/// <summary>
		/// Frees every buffered incoming flight item and then empties the list, so items must not
		/// be referenced after this call.
		/// </summary>
		protected internal void DTLSInitIncomingFlight()
		{
			int i;

			for (i = 0; i <= FDTLSIncomingFlight.Count - 1; i++)
			{
				((TElDTLSFlightItem)(FDTLSIncomingFlight[i])).Free();
			}

			FDTLSIncomingFlight.Clear();
		}

		/// <summary>
		/// Frees every outgoing flight item and empties the list; after this DTLSFlushFlight and
		/// the timer handler have nothing to resend.
		/// </summary>
		protected internal void DTLSInitFlight()
		{
			int i;

			for (i = 0; i <= FDTLSFlight.Count - 1; i++)
			{
				((TElDTLSFlightItem)(FDTLSFlight[i])).Free();
			}

			FDTLSFlight.Clear();
		}

		/// <summary>
		/// Resends the whole outgoing flight in list order and then restarts the retransmission
		/// timer.
		/// </summary>
		protected internal void DTLSFlushFlight()
		{
			int i;

			for (i = 0; i <= FDTLSFlight.Count - 1; i++)
			{
				// Epoch 0 items are handed to the record layer with Encrypted = false; items from
				// any later epoch are sent with Encrypted = true.
				if (((TElDTLSFlightItem)(FDTLSFlight[i])).Epoch == 0)
				{
					TLS1SendDataOnRecordLayer(((TElDTLSFlightItem)(FDTLSFlight[i])).ContentType, ((TElDTLSFlightItem)(FDTLSFlight[i])).Data, 0, ( (((TElDTLSFlightItem)(FDTLSFlight[i])).Data != null) ? ((TElDTLSFlightItem)(FDTLSFlight[i])).Data.Length : 0 ), ((TElDTLSFlightItem)(FDTLSFlight[i])).Epoch, false);
				}
				else
				{
					TLS1SendDataOnRecordLayer(((TElDTLSFlightItem)(FDTLSFlight[i])).ContentType, ((TElDTLSFlightItem)(FDTLSFlight[i])).Data, 0, ( (((TElDTLSFlightItem)(FDTLSFlight[i])).Data != null) ? ((TElDTLSFlightItem)(FDTLSFlight[i])).Data.Length : 0 ), ((TElDTLSFlightItem)(FDTLSFlight[i])).Epoch, true);
				}
			}

			// Restarting here means every flush, including one triggered by the timer, arms the
			// next retransmission.
			DTLSStartRetransmissionTimer();
		}

		/// <summary>
		/// Base implementation does nothing; subclasses that track record sequence numbers override
		/// it.
		/// </summary>
		protected internal virtual void DTLSResetSequenceNumber(bool Own)
		{

		}

		/// <summary>
		/// True when the incoming flight holds at least one handshake fragment of the given type;
		/// ChangeCipherSpec items never match.
		/// </summary>
		protected internal bool DTLSHandshakePacketPresent(int PktType)
		{
			int i;
			bool result = false;

			for (i = 0; i <= FDTLSIncomingFlight.Count - 1; i++)
			{
				if (((TElDTLSFlightItem)(FDTLSIncomingFlight[i])).HandshakeType == PktType && ((TElDTLSFlightItem)(FDTLSIncomingFlight[i])).ContentType == TSSL3ContentType.ctHandshake)
				{
					result = true;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Returns the message sequence of the first incoming handshake fragment of type PktType,
		/// or -1 when none is buffered.
		/// </summary>
		protected internal int DTLSGetHandshakePacketSeq(int PktType)
		{
			int i;
			int result = -1;

			for (i = 0; i <= FDTLSIncomingFlight.Count - 1; i++)
			{
				if (((TElDTLSFlightItem)(FDTLSIncomingFlight[i])).HandshakeType == PktType && ((TElDTLSFlightItem)(FDTLSIncomingFlight[i])).ContentType == TSSL3ContentType.ctHandshake)
				{
					result = ((TElDTLSFlightItem)(FDTLSIncomingFlight[i])).MessageSeq;
					break;
				}
			}

			return result;
		}
		
		/// <summary>
		/// Reverse lookup: returns the handshake type of the first incoming handshake fragment
		/// carrying message sequence Seq, or -1 when there is none.
		/// </summary>
		protected internal int DTLSGetHandshakePacketBySeq(int Seq)
		{
			int i;
			int result = -1;

			for (i = 0; i <= FDTLSIncomingFlight.Count - 1; i++)
			{
				if (((TElDTLSFlightItem)(FDTLSIncomingFlight[i])).MessageSeq == Seq && ((TElDTLSFlightItem)(FDTLSIncomingFlight[i])).ContentType == TSSL3ContentType.ctHandshake)
				{
					result = ((TElDTLSFlightItem)(FDTLSIncomingFlight[i])).HandshakeType;
					break;
				}
			}

			return result;
		}
		
		/// <summary>
		/// Decides whether all bytes of the handshake message of type PktType have arrived, by
		/// checking that its buffered fragments cover 0..Length with no gap.
		/// </summary>
		protected internal bool DTLSHandshakePacketCompleted(int PktType)
		{
			int i;
			SBLists.ArrayList fragments;
			int offset;
			bool result = false;

			// Temporary list of references only; freeing it in the finally block does not free the
			// flight items themselves.
			fragments = new SBLists.ArrayList();
			try
			{
				for (i = 0; i <= FDTLSIncomingFlight.Count - 1; i++)
				{
					if (((TElDTLSFlightItem)(FDTLSIncomingFlight[i])).HandshakeType == PktType && ((TElDTLSFlightItem)(FDTLSIncomingFlight[i])).ContentType == TSSL3ContentType.ctHandshake)
					{
						fragments.Add(FDTLSIncomingFlight[i]);
					}
				}

				// The gap check below needs the fragments in ascending offset order.
				fragments.Sort(new TFlightItemFragmentOffsetSortFunc());

				// No fragments of this type means the message is not complete.
				if (fragments.Count == 0)
				{
					result = false;
					return result;
				}

				offset = 0;
				for (i = 0; i <= fragments.Count - 1; i++)
				{
					// A fragment starting beyond the covered end leaves a gap; e.g. covered 0..40
					// and next fragment at 50 returns false.
					if (((TElDTLSFlightItem)(fragments[i])).FragmentOffset > offset)
					{
						result = false;
						return result;
					}

					// Overlaps and duplicates are allowed: the covered end only grows. With Length
					// 100 and fragments (0,40), (30,50), (80,20) the end goes 40, 80, 100.
					offset = (int)(SBUtils.__Global.Max(offset, ((TElDTLSFlightItem)(fragments[i])).FragmentOffset + ((TElDTLSFlightItem)(fragments[i])).FragmentLength));
				}

				// Completion compares the covered end with the total message length taken from the
				// first fragment; a zero-length message with one empty fragment counts as
				// complete.
				result = offset == (fragments[0] as TElDTLSFlightItem).Length;
			}
			finally
			{
				object temp_0 = fragments;
				SBUtils.__Global.FreeAndNil(ref temp_0);
				fragments = (SBLists.ArrayList)temp_0;
			}

			return result;
		}

		/// <summary>
		/// Checks that every handshake message with sequence FirstSeq..LastSeq has fully arrived,
		/// optionally also requiring a buffered ChangeCipherSpec. Completeness of each sequence is
		/// judged through its handshake type via DTLSGetHandshakePacketBySeq and
		/// DTLSHandshakePacketCompleted.
		/// </summary>
		protected internal bool DTLSHandshakePacketRangeCompleted(int FirstSeq, int LastSeq, bool ChangeCipherSpecNeeded = false)
		{
			int i;
			int seq;
			bool[] seqPresent = null;
			bool result = false;
			bool ccPresent;
			bool accIncomplete = true;
			int absent;
			bool completed = true;
			int type;

			// Bit 2 of Options selects a tolerant mode that counts missing sequence numbers and
			// accepts one gap when a ChangeCipherSpec record is buffered.
			if ((Options & 2) != 0)
			{
				// One flag per sequence number in the range, e.g. FirstSeq 3 and LastSeq 5 give
				// three flags for 3, 4 and 5.
				SBUtils.__Global.SetLength(ref seqPresent, LastSeq - FirstSeq + 1);
				if (seqPresent != null)
				{
					for (i = 0; i < seqPresent.Length; i++)
					{
						seqPresent[i] = false;
					}
				}

				ccPresent = false;
				accIncomplete = false;
				for (i = 0; i <= FDTLSIncomingFlight.Count - 1; i++)
				{
					seq = ((TElDTLSFlightItem)(FDTLSIncomingFlight[i])).MessageSeq;
					if (seq >= FirstSeq && seq <= LastSeq && ((TElDTLSFlightItem)(FDTLSIncomingFlight[i])).ContentType == TSSL3ContentType.ctHandshake)
					{
						// Any present sequence whose message is still fragmented makes the whole
						// range incomplete, regardless of how many sequences are missing.
						type = this.DTLSGetHandshakePacketBySeq(seq);
						if (!DTLSHandshakePacketCompleted(type))
						{
							accIncomplete = true;
						}

						// Indexing is relative to FirstSeq, so sequence 4 in a range starting at 3
						// sets slot 1.
						seqPresent[seq - FirstSeq] = true;
					}
					else if (((TElDTLSFlightItem)(FDTLSIncomingFlight[i])).ContentType == TSSL3ContentType.ctChangeCipherSpec)
					{
						ccPresent = true;
					}
				}

				absent = 0;
				if (seqPresent != null)
				{
					for (i = 0; i < seqPresent.Length; i++)
					{
						if (!seqPresent[i])
						{
							absent++;
						}
					}
				}

				// Passes when nothing is missing, or exactly one sequence is missing and a
				// ChangeCipherSpec is present, and in both cases no present message is partial.
				// E.g. range 3..5 with 4 absent passes only if a ChangeCipherSpec was received.
				result = ((absent == 1 && ccPresent) || absent == 0) && !accIncomplete;
			}
			else
			{
				// Strict mode: every sequence in the range must resolve to a complete message. An
				// absent sequence yields type -1, which has no fragments and so fails.
				for (i = FirstSeq; i <= LastSeq; i++)
				{
					type = DTLSGetHandshakePacketBySeq(i);
					completed = DTLSHandshakePacketCompleted(type);
					if (!completed)
					{
						result = false;
						break;
					}
				}

				// result ends up equal to the last completion check; when the range is empty
				// (LastSeq below FirstSeq) the loop does not run and completed stays true.
				result = completed;
			}

			// The extra ChangeCipherSpec requirement is applied only after the range itself
			// passed, and in either mode.
			if (result && ChangeCipherSpecNeeded)
			{
				result = false;
				for (i = 0; i <= FDTLSIncomingFlight.Count - 1; i++)
				{
					if (((TElDTLSFlightItem)(FDTLSIncomingFlight[i])).ContentType == TSSL3ContentType.ctChangeCipherSpec)
					{
						result = true;
						break;
					}
				}
			}

			SBUtils.__Global.ReleaseArray(ref seqPresent);

			return result;
		}

		/// <summary>
		/// Rebuilds a handshake message of type PktType from its buffered fragments as if it had
		/// arrived unfragmented: a 12-byte header with fragment offset 0 and fragment length equal
		/// to the full length, followed by the body. Returns an empty array when no fragment of the
		/// type is buffered.
		/// </summary>
		protected internal byte[] DTLSAssembleCanonicalPacket(int PktType)
		{
			int i;
			SBLists.ArrayList fragments;
			byte[] result = SBUtils.__Global.EmptyArray();

			fragments = new SBLists.ArrayList();
			try
			{
				for (i = 0; i <= FDTLSIncomingFlight.Count - 1; i++)
				{
					// Unlike the completeness checks, this match looks only at HandshakeType, not
					// at the content type.
					if (((TElDTLSFlightItem)(FDTLSIncomingFlight[i])).HandshakeType == PktType)
					{
						fragments.Add(FDTLSIncomingFlight[i]);
					}
				}

				fragments.Sort(new TFlightItemFragmentOffsetSortFunc());

				if (fragments.Count == 0)
				{
					return result;
				}

				// Buffer is the 12-byte header plus the full message length from the first
				// fragment; e.g. Length 300 gives 312 bytes.
				SBUtils.__Global.SetLength(ref result, (fragments[0] as TElDTLSFlightItem).Length + 12);

				for (i = 0; i <= fragments.Count - 1; i++)
				{
					// Each fragment is copied to its own offset after the header, so overlapping
					// fragments simply overwrite the same bytes and order does not change the
					// outcome.
					SBUtils.__Global.SBMove((fragments[i] as TElDTLSFlightItem).FData, 0, result, (fragments[i] as TElDTLSFlightItem).FFragmentOffset + 12, (fragments[i] as TElDTLSFlightItem).FFragmentLength);
				}

				// Header layout: type (1 byte), length (3 bytes big-endian), message sequence (2
				// bytes), fragment offset (3 bytes, 0), fragment length (3 bytes, same as length).
				result[0] = (byte)(fragments[0] as TElDTLSFlightItem).HandshakeType;
				result[1] = (byte)((fragments[0] as TElDTLSFlightItem).Length >> 16 & 0xFF);
				result[2] = (byte)((fragments[0] as TElDTLSFlightItem).Length >> 8 & 0xFF);
				result[3] = (byte)((fragments[0] as TElDTLSFlightItem).Length & 0xFF);
				result[4] = (byte)((fragments[0] as TElDTLSFlightItem).MessageSeq >> 8 & 0xFF);
				result[5] = (byte)((fragments[0] as TElDTLSFlightItem).MessageSeq & 0xFF);
				result[6] = 0;
				result[7] = 0;
				result[8] = 0;
				// Fragment length repeats the three length bytes; for Length 300 both fields are
				// 0x00, 0x01, 0x2C.
				result[9] = result[1];
				result[10] = result[2];
				result[11] = result[3];
			}
			finally
			{
				object temp_0 = fragments;
				SBUtils.__Global.FreeAndNil(ref temp_0);
				fragments = (SBLists.ArrayList)temp_0;
			}

			return result;
		}

		/// <summary>
		/// Marks the current incoming flight as consumed: remembers the highest message sequence it
		/// contained, then frees all its items.
		/// </summary>
		protected internal void DTLSCompleteFlight()
		{
			int i;
			int max;

			// Starting from the stored value means the counter never decreases, even when the
			// flight is empty or holds only older sequences.
			max = FDTLSIncomingHandshakeMessageSeq;
			for (i = 0; i <= FDTLSIncomingFlight.Count - 1; i++)
			{
				if (((TElDTLSFlightItem)(FDTLSIncomingFlight[i])).MessageSeq > max)
				{
					max = ((TElDTLSFlightItem)(FDTLSIncomingFlight[i])).MessageSeq;
				}
			}

			FDTLSIncomingHandshakeMessageSeq = max;

			// Must come after the scan, since it frees the items the scan reads.
			DTLSInitIncomingFlight();
		}

		/// <summary>
		/// Marks all 64 slots of the current-epoch window as not received and moves the window back
		/// to start at sequence 0.
		/// </summary>
		protected internal void DTLSResetPacketWindow()
		{
			int i;

			for (i = 0; i <= 63; i++)
			{
				FDTLSPacketWindow[i] = false;
			}

			FDTLSPacketWindowStart = 0;
		}

		/// <summary>
		/// Same reset for the previous-epoch window.
		/// </summary>
		protected internal void DTLSResetPrevPacketWindow()
		{
			int i;

			for (i = 0; i <= 63; i++)
			{
				FDTLSPrevPacketWindow[i] = false;
			}

			FDTLSPrevPacketWindowStart = 0;
		}

		/// <summary>
		/// Copies the current window and its start into the previous-epoch slots, so records of the
		/// old epoch can still be checked after the current window is reset.
		/// </summary>
		protected internal void DTLSSavePacketWindow()
		{
			int i;

			for (i = 0; i <= 63; i++)
			{
				FDTLSPrevPacketWindow[i] = FDTLSPacketWindow[i];
			}

			FDTLSPrevPacketWindowStart = FDTLSPacketWindowStart;
		}

		/// <summary>
		/// Replay test against the 64-entry window of the chosen epoch. Sequences below the window
		/// start count as already received, sequences at or beyond start + 64 count as new, and
		/// those in between read their slot; e.g. start 100: seq 90 true, seq 170 false, seq 130
		/// reads slot 30.
		/// </summary>
		protected internal bool DTLSIsPacketReceived(long SeqNum, bool PrevEpoch)
		{
			bool result;

			if (PrevEpoch)
			{
				if (SeqNum < FDTLSPrevPacketWindowStart)
				{
					result = true;
				}
				else if (SeqNum >= FDTLSPrevPacketWindowStart + 64L)
				{
					result = false;
				}
				else
				{
					result = FDTLSPrevPacketWindow[(int)(SeqNum - FDTLSPrevPacketWindowStart)];
				}
			}
			else
			{
				if (SeqNum < FDTLSPacketWindowStart)
				{
					result = true;
				}
				else if (SeqNum >= FDTLSPacketWindowStart + 64L)
				{
					result = false;
				}
				else
				{
					result = FDTLSPacketWindow[(int)(SeqNum - FDTLSPacketWindowStart)];
				}
			}

			return result;
		}

		/// <summary>
		/// Records SeqNum as received in the chosen epoch window, sliding the window forward when
		/// SeqNum lies past its end. Sequence numbers below the window start are ignored.
		/// </summary>
		protected internal void DTLSUpdatePacketWindow(long SeqNum, bool PrevEpoch)
		{
			long newPacketWindowStart;
			long offs;
			int i;

			if (PrevEpoch)
			{
				// Within the window only the matching slot is set; the window does not move.
				if (SeqNum >= FDTLSPrevPacketWindowStart && SeqNum < FDTLSPrevPacketWindowStart + 64L)
				{
					FDTLSPrevPacketWindow[(int)(SeqNum - FDTLSPrevPacketWindowStart)] = true;
				}
				else if (SeqNum >= FDTLSPrevPacketWindowStart + 64L)
				{
					// Move the window
					newPacketWindowStart = SeqNum - 64L + 1L;
					// New start puts SeqNum in the last slot. E.g. start 0 and SeqNum 70: new
					// start 7, offs 7.
					offs = newPacketWindowStart - FDTLSPrevPacketWindowStart;

					// Shifts surviving flags down by offs: with offs 7 slots 7..63 move to 0..56.
					// When offs is 64 or more the upper bound is negative and nothing is copied.
					for (i = 0; i <= 64L - offs - 1L; i++)
					{
						FDTLSPrevPacketWindow[i] = FDTLSPrevPacketWindow[(int)(i + offs)];
					}

					// Clears the slots vacated by the shift, 57..63 for offs 7, or all 64 when
					// offs is 64 or more.
					for (i = (int)SBUtils.__Global.Max(0L, 64L - offs); i <= 63; i++)
					{
						FDTLSPrevPacketWindow[i] = false;
					}

					FDTLSPrevPacketWindowStart = newPacketWindowStart;
					// SeqNum - new start is 63, so the newest record always lands in the top slot.
					FDTLSPrevPacketWindow[(int)(SeqNum - FDTLSPrevPacketWindowStart)] = true;
				}
			}
			else
			{
				// Current-epoch branch: same rules as the previous-epoch branch above.
				if (SeqNum >= FDTLSPacketWindowStart && SeqNum < FDTLSPacketWindowStart + 64L)
				{
					FDTLSPacketWindow[(int)(SeqNum - FDTLSPacketWindowStart)] = true;
				}
				else if (SeqNum >= FDTLSPacketWindowStart + 64L)
				{
					// Move the window
					newPacketWindowStart = SeqNum - 64L + 1L;
					// E.g. start 1000 and SeqNum 1100: new start 1037, offs 37; slots 37..63 move
					// to 0..26 and 27..63 are cleared.
					offs = newPacketWindowStart - FDTLSPacketWindowStart;

					for (i = 0; i <= 64L - offs - 1L; i++)
					{
						FDTLSPacketWindow[i] = FDTLSPacketWindow[(int)(i + offs)];
					}

					for (i = (int)SBUtils.__Global.Max(0L, 64L - offs); i <= 63; i++)
					{
						FDTLSPacketWindow[i] = false;
					}

					FDTLSPacketWindowStart = newPacketWindowStart;
					// Index resolves to 63 here as well.
					FDTLSPacketWindow[(int)(SeqNum - FDTLSPacketWindowStart)] = true;
				}
			}
		}

		/// <summary>
		/// Restarts the retransmission timer, stopping it first if it is running so the full
		/// interval counts from now. Does nothing unless UseRetransmissionTimer is set and a timer
		/// was created.
		/// </summary>
		protected internal void DTLSStartRetransmissionTimer()
		{
			if (FUseRetransmissionTimer && FDTLSRetransmissionTimer != null)
			{
				if (FDTLSRetransmissionTimer.Enabled)
				{
					FDTLSRetransmissionTimer.Stop();
				}

				FDTLSRetransmissionTimer.Start();
			}
		}

		/// <summary>
		/// Stops the timer only when retransmission is enabled, a timer exists and it is running.
		/// </summary>
		protected internal void DTLSStopRetransmissionTimer()
		{
			if (FUseRetransmissionTimer && FDTLSRetransmissionTimer != null && FDTLSRetransmissionTimer.Enabled)
			{
				FDTLSRetransmissionTimer.Stop();
			}
		}

		/// <summary>
		/// Timer callback: under the DTLS lock, resends the pending flight if the timer is still
		/// enabled and the flight is not empty.
		/// </summary>
		protected internal void HandleDTLSRetransmissionTimer(object Sender)
		{
			EnterCS();
			try
			{
				// Checking Enabled inside the lock skips a tick that raced with a stop done by
				// another thread holding the lock.
				if (FDTLSRetransmissionTimer.Enabled && FDTLSFlight.Count > 0)
				{
					// Stopped first because DTLSFlushFlight restarts it, giving a fresh interval
					// after each resend.
					DTLSStopRetransmissionTimer();
					DTLSFlushFlight();
				}
			}
			finally
			{
				LeaveCS();
			}
		}

		/// <summary>
		/// Base implementation sends nothing; DTLSFlushFlight relies on a subclass override to put
		/// data on the wire.
		/// </summary>
		protected internal virtual void TLS1SendDataOnRecordLayer(TSSL3ContentType ContentType, byte[] Buffer, int StartIndex, int Len, int Epoch, bool Encrypted)
		{
		}

		protected internal virtual void DTLSIncHandshakeMessageSeq()
		{
			FDTLSHandshakeMessageSeq++;
		}

		/// <summary>
		/// Base returns false, so the base constructor creates no retransmission timer unless a
		/// subclass overrides this.
		/// </summary>
		protected internal virtual bool RetransmissionTimerNeeded()
		{
			bool result = false;
			return result;
		}

		protected internal virtual void SetOnReceive(SBUtils.TSBReceiveEvent Handler)
		{
			FOnReceive = Handler;
		}

		protected internal virtual SBUtils.TSBReceiveEvent GetOnReceive()
		{
			SBUtils.TSBReceiveEvent result = FOnReceive;
			return result;
		}

		/// <summary>
		/// Clears the same eleven indices that SetCipherSuite refuses to change while UseDTLS is
		/// true.
		/// </summary>
		protected internal void DisableNonDTLSCipherSuites()
		{
			FCipherSuites[3] = false;
			FCipherSuites[4] = false;
			FCipherSuites[36] = false;
			FCipherSuites[0] = false;
			FCipherSuites[1] = false;
			FCipherSuites[2] = false;
			FCipherSuites[30] = false;
			FCipherSuites[42] = false;
			FCipherSuites[56] = false;
			FCipherSuites[60] = false;
			FCipherSuites[64] = false;
		}

		/// <summary>
		/// Bit-mask containment test: true when every bit of Ver is set in FVersions. With
		/// FVersions 48, Ver 16 gives 16 &amp; 48 = 16, true; Ver 8 gives 0, false. Ver 0 passes
		/// for any mask.
		/// </summary>
		protected internal bool VersionEnabled(short Ver)
		{
			bool result = (Ver & FVersions) == (int)(Ver);
			return result;
		}

		/// <summary>
		/// Same containment test against an explicit mask instead of FVersions.
		/// </summary>
		protected internal bool VersionIncluded(short Ver, short Versions)
		{
			bool result = (Ver & Versions) == (int)(Ver);
			return result;
		}

		/// <summary>
		/// TLS 1.3 suites occupy indices 237 to 241 of the cipher-suite table.
		/// </summary>
		protected internal bool IsTLS13CipherSuite(int Index)
		{
			bool result = Index == 237 || Index == 238 || Index == 239 || Index == 240 || Index == 241;
			return result;
		}

		/// <summary>
		/// Frees every key share and empties the list; the finally block clears the list even if
		/// freeing an item throws.
		/// </summary>
		protected internal void ClearKeyShareInfos()
		{
			int i;

			try
			{
				for (i = 0; i <= FKeyShareInfos.Count - 1; i++)
				{
					(FKeyShareInfos[i] as TElSSLKeyShareInfo).Free();
				}
			}
			finally
			{
				FKeyShareInfos.Clear();
			}
		}

		/// <summary>
		/// Generates an ephemeral EC key pair on the curve mapped from the TLS group index, stores
		/// copies of its private and public values in a new TElSSLKeyShareInfo, and returns that
		/// entry's index in FKeyShareInfos.
		/// </summary>
		protected internal int GenerateECDHEKeyShare(int GroupIndex)
		{
			SBPublicKeyCrypto.TElECKeyMaterial keyMaterial;
			TElSSLKeyShareInfo result;
			byte[] buf = null;
			int pos;

			keyMaterial = new SBPublicKeyCrypto.TElECKeyMaterial();
			try
			{
				keyMaterial.Curve = __Global.GetCurveByTlsCurve(GroupIndex);
				keyMaterial.Generate();

				result = new TElSSLKeyShareInfo();
				result.KexAlgorithm = GroupIndex;

				pos = 0;
				// Two-pass save of the private value: the first call gives the length in pos, the
				// second fills the sized buffer.
				keyMaterial.SaveSecret(ref buf, 0, ref pos);
				SBUtils.__Global.SetLength(ref buf, pos);
				keyMaterial.SaveSecret(ref buf, 0, ref pos);
				SBUtils.__Global.SetLength(ref buf, pos);

				// Cloned because buf is reused for the public value below.
				result.PrivateValue = SBUtils.__Global.CloneArray(buf);

				pos = 0;
				keyMaterial.SavePublic(ref buf, 0, ref pos);
				SBUtils.__Global.SetLength(ref buf, pos);
				keyMaterial.SavePublic(ref buf, 0, ref pos);
				SBUtils.__Global.SetLength(ref buf, pos);

				result.PublicValue = SBUtils.__Global.CloneArray(buf);

				// The key material is freed in the finally block; the share keeps only its own
				// byte copies.
				return FKeyShareInfos.Add(result);
			}
			finally
			{
				object temp_0 = keyMaterial;
				SBUtils.__Global.FreeAndNil(ref temp_0);
				keyMaterial = (SBPublicKeyCrypto.TElECKeyMaterial)temp_0;
			}
		}

		/// <summary>
		/// HKDF-Extract: PRK = HMAC(Salt, IKM). An empty or null salt is replaced by a zero string
		/// as long as the hash output, e.g. 32 zero bytes for a 256-bit digest.
		/// </summary>
		protected internal byte[] HKDFExtract(int HashAlg, byte[] Salt, byte[] IKM)
		{
			SBHashFunction.TElHashFunction func;
			SBHashFunction.TElHMACKeyMaterial km;
			byte[] temp = null;
			byte[] result;

			km = new SBHashFunction.TElHMACKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				if ((( (Salt != null) ? Salt.Length : 0 ) > 0))
				{
					km.Key = Salt;
				}
				else
				{
					// Digest size is reported in bits, so shifting right by 3 converts it to
					// bytes.
					SBUtils.__Global.SetLength(ref temp, SBHashFunction.TElHashFunction.GetDigestSizeBits(HashAlg, (SBCryptoProv.TElCustomCryptoProvider)null) >> 3);
					SBUtils.__Global.FillChar(temp, 0, (byte)( (temp != null) ? temp.Length : 0 ), 0);
					km.Key = temp;
				}

				// Callers may pass a plain hash algorithm; it is mapped to the matching HMAC
				// algorithm so the same identifier works for both.
				if (!SBConstants.__Global.IsMACAlgorithm(HashAlg))
				{
					HashAlg = SBConstants.__Global.GetHMACAlgorithmByHashAlgorithm(HashAlg);
				}

				func = new SBHashFunction.TElHashFunction(HashAlg, km);
				try
				{
					// A null IKM is hashed as an empty input.
					func.Update(IKM, 0, ( (IKM != null) ? IKM.Length : 0 ));
					result = func.Finish();
				}
				finally
				{
					object temp_0 = func;
					SBUtils.__Global.FreeAndNil(ref temp_0);
					func = (SBHashFunction.TElHashFunction)temp_0;
				}
			}
			finally
			{
				object temp_0 = km;
				SBUtils.__Global.FreeAndNil(ref temp_0);
				km = (SBHashFunction.TElHMACKeyMaterial)temp_0;
			}

			return result;
		}

		/// <summary>
		/// HKDF-Expand: T(i) = HMAC(PRK, T(i-1) | Info | i) for i = 1.., concatenated and cut to
		/// NeededLen bytes.
		/// </summary>
		protected internal byte[] HKDFExpand(int HashAlg, byte[] PRK, byte[] Info, int NeededLen)
		{
			int dgstLength;
			int outLen;
			int i;
			byte[] prevRes = null;
			byte[] result = null;
			SBHashFunction.TElHashFunction func;
			SBHashFunction.TElHMACKeyMaterial km;
			byte[] inc = null;

			dgstLength = SBHashFunction.TElHashFunction.GetDigestSizeBits(HashAlg, (SBCryptoProv.TElCustomCryptoProvider)null) >> 3;
			// The block counter is a single byte, so output is limited to 255 blocks; for a
			// 32-byte digest NeededLen above 8160 throws.
			if (NeededLen > 255 * dgstLength)
			{
				throw new EElSSLError(75797, "Invalid parameter");
			}

			// A pseudo-random key shorter than one digest is rejected with the same error code.
			if ((( (PRK != null) ? PRK.Length : 0 ) < dgstLength))
			{
				throw new EElSSLError(75797, "Invalid parameter");
			}

			km = new SBHashFunction.TElHMACKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				km.Key = PRK;
				if (!SBConstants.__Global.IsMACAlgorithm(HashAlg))
				{
					HashAlg = SBConstants.__Global.GetHMACAlgorithmByHashAlgorithm(HashAlg);
				}

				func = new SBHashFunction.TElHashFunction(HashAlg, km);
				try
				{
					// Rounds up to whole blocks: NeededLen 40 with a 32-byte digest gives 2
					// blocks, NeededLen 32 gives 1.
					outLen = ( NeededLen - 1 ) / dgstLength + 1;
					SBUtils.__Global.SetLength(ref prevRes, 0);
					SBUtils.__Global.SetLength(ref inc, 1);
					SBUtils.__Global.SetLength(ref result, 0);

					for (i = 0; i <= outLen - 1; i++)
					{
						// Counter starts at 1 and is written as one byte, matching the 255-block
						// limit checked above.
						inc[0] = (byte)(i + 1);

						// Reset reuses the keyed HMAC object for each block; T(0) is empty, so the
						// first block hashes only Info and the counter.
						func.Reset();
						func.Update(prevRes);

						func.Update(Info);
						func.Update(inc);
						prevRes = func.Finish();
						result = SBUtils.__Global.SBConcatArrays(result, prevRes);
					}
				}
				finally
				{
					object temp_0 = func;
					SBUtils.__Global.FreeAndNil(ref temp_0);
					func = (SBHashFunction.TElHashFunction)temp_0;
				}
			}
			finally
			{
				object temp_0 = km;
				SBUtils.__Global.FreeAndNil(ref temp_0);
				km = (SBHashFunction.TElHMACKeyMaterial)temp_0;
			}

			// Truncation: two 32-byte blocks become 40 bytes when NeededLen is 40.
			SBUtils.__Global.SetLength(ref result, NeededLen);
			return result;
		}

		/// <summary>
		/// TLS 1.3 HKDF-Expand-Label: builds the HkdfLabel structure (2-byte output length,
		/// length-prefixed "tls13 " + label, length-prefixed context) and expands Secret with it.
		/// </summary>
		protected internal byte[] HKDFExpandLabel(int HashAlg, byte[] Secret, byte[] Lbl, byte[] HashValue, int NeededLen)
		{
			TElSSLClass temp = this;

			byte[] hkdfLabel = null;
			byte[] tempLabel = null;
			byte[] result;

			// Output length is written big-endian in two bytes, e.g. 32 becomes 0x00, 0x20.
			hkdfLabel = SBUtils.__Global.GetByteArrayFromBytes((byte)(NeededLen >> 8 & 0xFF), (byte)(NeededLen & 0xFF));
			tempLabel = SBUtils.__Global.SBConcatArrays(SBStrUtils.__Global.StrToUTF8("tls13 "), Lbl);
			// One-byte length prefix of the full label; "tls13 " plus "derived" gives 13.
			hkdfLabel = SBUtils.__Global.SBConcatArrays(hkdfLabel, (byte)(( (tempLabel != null) ? tempLabel.Length : 0 )));
			hkdfLabel = SBUtils.__Global.SBConcatArrays(hkdfLabel, tempLabel);
			// Context hash is also prefixed with one length byte; an empty or null HashValue gives
			// a 0 prefix and no bytes after it.
			hkdfLabel = SBUtils.__Global.SBConcatArrays(hkdfLabel, (byte)(( (HashValue != null) ? HashValue.Length : 0 )));
			hkdfLabel = SBUtils.__Global.SBConcatArrays(hkdfLabel, HashValue);

			result = temp.HKDFExpand(HashAlg, Secret, hkdfLabel, NeededLen);
			return result;
		}

		/// <summary>
		/// Derive-Secret: expands Secret with the given label and the hash of the concatenated
		/// transcript Msgs, producing one digest length of output.
		/// </summary>
		protected internal byte[] TLS13DeriveSecret(int HashAlg, byte[] Secret, byte[] Lbl, byte[] Msgs)
		{
			TElSSLClass temp = this;
			byte[] transcriptHash;
			byte[] result;

			transcriptHash = SBHashFunction.TElHashFunction.Hash(HashAlg, Msgs, 0, (( (Msgs != null) ? Msgs.Length : 0 ) ));
			result = temp.HKDFExpandLabel(HashAlg, Secret, Lbl, transcriptHash, SBHashFunction.TElHashFunction.GetDigestSizeBits(HashAlg, (SBCryptoProv.TElCustomCryptoProvider)null) >> 3);
			return result;
		}

		/// <summary>
		/// Walks the TLS 1.3 key schedule up to the requested stage and returns that stage's
		/// secret: early = Extract(zeros, PSK), handshake = Extract(ExpandLabel(early, "derived",
		/// Hash("")), DHE), master = Extract(ExpandLabel(handshake, "derived", Hash("")), zeros).
		/// </summary>
		protected internal byte[] TLS13DerivePrincipalSecret(TSBTLS13SecrecyLevel Level, int HashAlg, byte[] PSKCompound, byte[] DHECompound)
		{
			TElSSLClass temp = this;
			int l;
			byte[] zeros = null;
			byte[] res;
			byte[] tempVar;
			byte[] emptyMsgsHash;

			l = SBHashFunction.TElHashFunction.GetDigestSizeBits(HashAlg, (SBCryptoProv.TElCustomCryptoProvider)null) >> 3;
			SBUtils.__Global.SetLength(ref zeros, l);
			SBUtils.__Global.FillChar(zeros, 0, (byte)( (zeros != null) ? zeros.Length : 0 ), 0);

			// Without a pre-shared key a zero string of digest length takes its place as input
			// keying material.
			tempVar = (( (PSKCompound != null) ? PSKCompound.Length : 0 ) > 0) ? PSKCompound : zeros;
			res = temp.HKDFExtract(HashAlg, zeros, tempVar);

			// Early stage stops after the first extract.
			if (Level == TSBTLS13SecrecyLevel.slEarly)
			{
				return res;
			}

			// Hash of the empty message string is the context for both "derived" expansions.
			emptyMsgsHash = SBHashFunction.TElHashFunction.Hash(HashAlg, SBUtils.__Global.EmptyArray(), 0, 0);
			res = temp.HKDFExpandLabel(HashAlg, res, SBStrUtils.__Global.StrToUTF8("derived"), emptyMsgsHash, l);
			// Missing DHE input is replaced by zeros, as the PSK was.
			tempVar = (( (DHECompound != null) ? DHECompound.Length : 0 ) > 0) ? DHECompound : zeros;
			res = temp.HKDFExtract(HashAlg, res, tempVar);

			if (Level == TSBTLS13SecrecyLevel.slHandshake)
			{
				return res;
			}

			res = temp.HKDFExpandLabel(HashAlg, res, SBStrUtils.__Global.StrToUTF8("derived"), emptyMsgsHash, l);
			res = temp.HKDFExtract(HashAlg, res, zeros);

			// Any level other than early, handshake or master yields an empty array.
			if (Level == TSBTLS13SecrecyLevel.slMaster)
			{
				return res;
			}

			SBUtils.__Global.SetLength(ref res, 0);

			return res;
		}

		/// <summary>
		/// Computes the ECDHE shared secret from the local private value and the peer's key share.
		/// Group 29 uses the 25519 scalar multiplication into 32 bytes, group 30 the 448 one into
		/// 56 bytes, and other groups go through the EC key material and ECDH crypto object.
		/// </summary>
		protected internal byte[] TLS13CalculateSharedECDHESecret(TElSSLKeyShareInfo LocalShare, TElSSLKeyShare RemoteShare)
		{
			SBPublicKeyCrypto.TElECKeyMaterial keyMat;
			SBPublicKeyCrypto.TElECDHPublicKeyCrypto crypto;
			int len;
			byte[] res = null;

			if (LocalShare.KexAlgorithm == 29)
			{
				SBUtils.__Global.SetLength(ref res, 32);
				SBEdMath.__Global.CryptoScalarMult25519(LocalShare.PrivateValue, RemoteShare.FShare, res);
			}
			else if (LocalShare.KexAlgorithm == 30)
			{
				SBUtils.__Global.SetLength(ref res, 56);
				SBEdMath.__Global.CryptoScalarMult448(LocalShare.PrivateValue, RemoteShare.FShare, res);
			}
			else
			{
				// Generic curve path: the local private value is loaded on the curve mapped from
				// the group, and the peer share is passed as the input of Decrypt to obtain the
				// shared value.
				keyMat = new SBPublicKeyCrypto.TElECKeyMaterial();
				try
				{
					keyMat.Curve = __Global.GetCurveByTlsCurve(LocalShare.KexAlgorithm);
					keyMat.LoadSecret(LocalShare.PrivateValue, 0, (( (LocalShare.PrivateValue != null) ? LocalShare.PrivateValue.Length : 0 ) ));
					crypto = new SBPublicKeyCrypto.TElECDHPublicKeyCrypto();
					try
					{
						crypto.KeyMaterial = keyMat;
						len = 0;
						// Two-pass call: the first yields the needed length in len, the second
						// writes into the sized buffer.
						crypto.Decrypt(RemoteShare.Share, 0, ( (RemoteShare.Share != null) ? RemoteShare.Share.Length : 0 ), ref res, 0, ref len);
						SBUtils.__Global.SetLength(ref res, len);
						crypto.Decrypt(RemoteShare.Share, 0, ( (RemoteShare.Share != null) ? RemoteShare.Share.Length : 0 ), ref res, 0, ref len);
						SBUtils.__Global.SetLength(ref res, len);
					}
					finally
					{
						object temp_0 = crypto;
						SBUtils.__Global.FreeAndNil(ref temp_0);
						crypto = (SBPublicKeyCrypto.TElECDHPublicKeyCrypto)temp_0;
					}
				}
				finally
				{
					object temp_0 = keyMat;
					SBUtils.__Global.FreeAndNil(ref temp_0);
					keyMat = (SBPublicKeyCrypto.TElECKeyMaterial)temp_0;
				}
			}

			return res;
		}

		/// <summary>
		/// Computes the FFDHE shared secret for one of the five groups listed in
		/// SB_TLS13_FFDHE_GROUP_CONSTS, left-padded with zeros to the prime's length.
		/// </summary>
		protected internal byte[] TLS13CalculateSharedFFDHESecret(TElSSLKeyShareInfo LocalShare, TElSSLKeyShare RemoteShare)
		{
			byte[] res = null;
			SBPublicKeyCrypto.TElDHKeyMaterial keyMat = new SBPublicKeyCrypto.TElDHKeyMaterial();
			SBPublicKeyCrypto.TElDHPublicKeyCrypto crypto;
			int len;
			int i;

			try
			{
				for (i = 0; i <= 4; i++)
				{
					if (LocalShare.KexAlgorithm == __Global.SB_TLS13_FFDHE_GROUP_CONSTS[i])
					{
						break;
					}
				}

				// An unknown group produces 32 random bytes instead of raising an error, so the
				// handshake goes on with a value the peer cannot share.
				if (i >= 5)
				{
					SBUtils.__Global.SetLength(ref res, 32);
					SBRandom.__Global.SBRndGenerate(res, 0, ( (res != null) ? res.Length : 0 ));
					return res;
				}

				// Prime and generator come from the tables at the same index as the matched group.
				keyMat.P = SBEncoding.__Global.Base16DecodeString(__Global.SB_TLS13_FFDHE_PRIMES[i]);
				keyMat.G = SBUtils.__Global.GetByteArrayFromByte(__Global.SB_TLS13_FFDHE_GENERATORS[i]);
				keyMat.PeerY = RemoteShare.Share;

				// A peer value failing the range check in TLSvAtLeastOneByteLessThan also yields
				// 32 random bytes rather than an exception.
				if (!TLSvAtLeastOneByteLessThan(keyMat.P, RemoteShare.Share))
				{
					SBUtils.__Global.SetLength(ref res, 32);
					SBRandom.__Global.SBRndGenerate(res, 0, ( (res != null) ? res.Length : 0 ));
					return res;
				}

				crypto = new SBPublicKeyCrypto.TElDHPublicKeyCrypto((SBCryptoProv.TElCustomCryptoProvider)null);
				try
				{
					crypto.KeyMaterial = keyMat;
					// Raw mode; the local private value is the Decrypt input and PeerY supplies
					// the other side.
					crypto.CryptoType = SBPublicKeyCrypto.TSBDHPublicKeyCryptoType.dhpktRaw;
					len = 0;
					// Same two-pass sizing as elsewhere: the first call reports len, the second
					// fills res.
					crypto.Decrypt(LocalShare.PrivateValue, 0, ( (LocalShare.PrivateValue != null) ? LocalShare.PrivateValue.Length : 0 ), ref res, 0, ref len);
					SBUtils.__Global.SetLength(ref res, len);
					crypto.Decrypt(LocalShare.PrivateValue, 0, ( (LocalShare.PrivateValue != null) ? LocalShare.PrivateValue.Length : 0 ), ref res, 0, ref len);
					SBUtils.__Global.SetLength(ref res, len);
				}
				finally
				{
					object temp_0 = crypto;
					SBUtils.__Global.FreeAndNil(ref temp_0);
					crypto = (SBPublicKeyCrypto.TElDHPublicKeyCrypto)temp_0;
				}

				// Restores leading zero bytes so the result is as long as the prime, e.g. a
				// 255-byte value for a 256-byte prime gains one 0x00 in front.
				while (( ( (res != null) ? res.Length : 0 ) < ( (keyMat.P != null) ? keyMat.P.Length : 0 ) ))
				{
					res = SBUtils.__Global.SBConcatArrays((byte)0, res);
				}
			}
			finally
			{
				object temp_0 = keyMat;
				SBUtils.__Global.FreeAndNil(ref temp_0);
				keyMat = (SBPublicKeyCrypto.TElDHKeyMaterial)temp_0;
			}

			return res;
		}

		/// <summary>
		/// Checks that a signature scheme code fits the key type: RSA keys accept ten listed codes,
		/// EC keys accept three codes each tied to one curve, EdDSA keys accept two codes each tied
		/// to a variant.
		/// </summary>
		protected internal bool SigSchemeMatchesKey(int SigScheme, SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial, bool EnforceExtendedReqs)
		{
			bool result = (KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial && (SigScheme == 513 || SigScheme == 1025 || SigScheme == 1281 || SigScheme == 1537 || SigScheme == 2052 || SigScheme == 2053 || SigScheme == 2065 || SigScheme == 2057 || SigScheme == 2064 || SigScheme == 2054)) ||
				(KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial && ((SigScheme == 1027 && (KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).Curve == 25101) || (SigScheme == 1283 && (KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).Curve == 25102) || (SigScheme == 1539 && (KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).Curve == 25103))) ||
				(KeyMaterial is SBPublicKeyCrypto.TElEdDSAKeyMaterial && ((SigScheme == 2055 && (KeyMaterial as SBPublicKeyCrypto.TElEdDSAKeyMaterial).Variant == SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519) || (SigScheme == 2056 && (KeyMaterial as SBPublicKeyCrypto.TElEdDSAKeyMaterial).Variant == SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd448)));
			// With EnforceExtendedReqs an RSA key is limited to the six codes for which
			// ExtractAlgsFromSigScheme sets PSS, and code 513 is refused for any key.
			if (result && EnforceExtendedReqs)
			{
				if (KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial && SigScheme != 2052 && SigScheme != 2053 && SigScheme != 2054 && SigScheme != 2057 && SigScheme != 2064 && SigScheme != 2065)
					result = false;
				if (SigScheme == 513)
					result = false;
			}

			return result;
		}

		/// <summary>
		/// Splits a signature scheme code into hash algorithm, public-key algorithm, PSS flag and
		/// curve. Returns false and sets both algorithms to 32767 for an unknown code.
		/// </summary>
		protected internal bool ExtractAlgsFromSigScheme(int SigScheme, ref int SigHashAlg, ref int SigPKAlg, ref bool PSS, ref int Curve)
		{
			bool result = true;

			// PSS and Curve are cleared first so every branch leaves them defined; only the EC,
			// EdDSA and PSS cases set them again.
			PSS = false;
			Curve = 0;

			switch (SigScheme)
			{
				case 513: 
					{
						SigHashAlg = 28929;
						SigPKAlg = 29697;
						break;
					}
				case 1025: 
					{
						SigHashAlg = 28932;
						SigPKAlg = 29697;
						break;
					}
				case 1281: 
					{
						SigHashAlg = 28933;
						SigPKAlg = 29697;
						break;
					}
				case 1537: 
					{
						SigHashAlg = 28934;
						SigPKAlg = 29697;
						break;
					}
				case 1027: 
					{
						SigHashAlg = 28932;
						SigPKAlg = 29702;
						Curve = 25101;
						break;
					}
				case 1283: 
					{
						SigHashAlg = 28933;
						SigPKAlg = 29702;
						Curve = 25102;
						break;
					}
				case 1539: 
					{
						SigHashAlg = 28934;
						SigPKAlg = 29702;
						Curve = 25103;
						break;
					}
				case 2052: 
					{
						SigHashAlg = 28932;
						SigPKAlg = 29697;
						PSS = true;
						break;
					}
				case 2053: 
					{
						SigHashAlg = 28933;
						SigPKAlg = 29697;
						PSS = true;
						break;
					}
				case 2054: 
					{
						SigHashAlg = 28934;
						SigPKAlg = 29697;
						PSS = true;
						break;
					}
				case 2055: 
					{
						SigHashAlg = 28934;
						SigPKAlg = 29707;
						Curve = 25167;
						break;
					}
				case 2056: 
					{
						SigHashAlg = 28934;
						SigPKAlg = 29707;
						Curve = 25168;
						break;
					}
				case 2057: 
					{
						SigHashAlg = 28932;
						SigPKAlg = 29697;
						PSS = true;
						break;
					}
				case 2064: 
					{
						SigHashAlg = 28933;
						SigPKAlg = 29697;
						PSS = true;
						break;
					}
				case 2065: 
					{
						SigHashAlg = 28934;
						SigPKAlg = 29697;
						PSS = true;
						break;
					}
				default: 
					{
						// Unknown codes still overwrite both outputs, so callers cannot rely on
						// their previous values after a false result.
						SigHashAlg = 32767;
						SigPKAlg = 32767;
						result = false;
						break;
					}
			}

			return result;
		}

		protected internal virtual short GetVersion()
		{
			short result = FVersion;
			return result;
		}

		protected internal virtual void SetVersion(short Value)
		{
			FVersion = Value;
		}

		protected internal virtual short GetVersions()
		{
			short result = FVersions;
			return result;
		}

		protected internal virtual void SetVersions(short Value)
		{
			FVersions = Value;
		}

		protected internal virtual TSSLVersion GetSSLVersion()
		{
			TSSLVersion result = FSSLVersion;
			return result;
		}

		protected internal virtual void SetSSLVersion(TSSLVersion Value)
		{
			FSSLVersion = Value;
		}

		protected internal void SetCryptoProviderManager(SBCryptoProv.TElCustomCryptoProviderManager Value)
		{
			FCryptoProviderManager = Value;
		}

		/// <summary>
		/// Reads the enabled flag of one suite; indices above 241 (the last of the 242 slots) raise
		/// EElSSLError.
		/// </summary>
		public bool GetCipherSuite(short Index)
		{
			if (Index > 241)
			{
				throw new EElSSLError("Invalid cipher suite index [" + SBUtils.__Global.IntToStr(Index) + "]");
			}

			bool result = FCipherSuites[Index];
			return result;
		}

		/// <summary>
		/// Sets the enabled flag of one suite after the same range check.
		/// </summary>
		public void SetCipherSuite(short Index, bool Value)
		{
			if (Index > 241)
			{
				throw new EElSSLError("Invalid cipher suite index [" + SBUtils.__Global.IntToStr(Index) + "]");
			}

			// In DTLS mode the indices cleared by DisableNonDTLSCipherSuites are left untouched
			// without any error, so they cannot be re-enabled while UseDTLS is true.
			if (FUseDTLS && (Index == 3 || Index == 36 || Index == 4 || Index == 0 || Index == 1 || Index == 2 || Index == 30 || Index == 42 || Index == 56 || Index == 60 || Index == 64))
			{
				return;
			}

			FCipherSuites[Index] = Value;
		}

		/// <summary>
		/// Reads the priority of one suite with the same upper range check as the enable flags.
		/// </summary>
		public int GetCipherSuitePriority(short Index)
		{
			if (Index > 241)
			{
				throw new EElSSLError("Invalid cipher suite index [" + SBUtils.__Global.IntToStr(Index) + "]");
			}

			int result = FCipherSuitePriorities[Index];
			return result;
		}

		public void SetCipherSuitePriority(short Index, int Value)
		{
			if (Index > 241)
			{
				throw new EElSSLError("Invalid cipher suite index [" + SBUtils.__Global.IntToStr(Index) + "]");
			}

			FCipherSuitePriorities[Index] = Value;
		}

		/// <summary>
		/// Only indices 0 and 1 are valid; anything else raises EElSSLError.
		/// </summary>
		public bool GetCompressionAlgorithms(short Index)
		{
			if (Index < 0 || Index > 1)
			{
				throw new EElSSLError("Invalid compression algorithm index [" + SBUtils.__Global.IntToStr(Index) + "]");
			}

			bool result = FCompressionAlgorithms[Index];
			return result;
		}

		public void SetCompressionAlgorithms(short Index, bool Value)
		{
			if (Index < 0 || Index > 1)
			{
				throw new EElSSLError("Invalid compression algorithm index [" + SBUtils.__Global.IntToStr(Index) + "]");
			}

			FCompressionAlgorithms[Index] = Value;
		}

		public TElSSLClass GetControl()
		{
			TElSSLClass result = this;
			return result;
		}

		/// <summary>
		/// Linear search for the first handler whose type equals CertType; returns null when none
		/// is registered.
		/// </summary>
		public TElSSLCertificateTypeHandler GetCertTypeHandler(TElSSLCertificateType CertType)
		{
			int i = 0;
			TElSSLCertificateTypeHandler result = null;

			while (i < FCertTypeHandlers.Count && (FCertTypeHandlers[i] as TElSSLCertificateTypeHandler).GetCertificateType() != CertType)
			{
				i++;
			}

			if (i < FCertTypeHandlers.Count)
			{
				result = FCertTypeHandlers[i] as TElSSLCertificateTypeHandler;
			}

			return result;
		}

		/// <summary>
		/// Adds a handler only if the list does not already contain it, so each handler is
		/// registered at most once.
		/// </summary>
		public void AddCertTypeHandler(TElSSLCertificateTypeHandler Handler)
		{
			if (FCertTypeHandlers.IndexOf(Handler) == -1)
			{
				FCertTypeHandlers.Add(Handler);
			}
		}

		/// <summary>
		/// Removing a handler that was never added does nothing.
		/// </summary>
		public void RemoveCertTypeHandler(TElSSLCertificateTypeHandler Handler)
		{
			FCertTypeHandlers.Remove(Handler);
		}

		/// <summary>
		/// Datagram sizes below 90 raise EElSSLError; the constructor default is 2048.
		/// </summary>
		protected internal void SetDatagramSize(int Value)
		{
			if (Value < 90)
			{
				throw new EElSSLError("Invalid datagram size");
			}

			FDatagramSize = Value;
		}

		/// <summary>
		/// Values of 0 or less are ignored, as is any value when no timer exists; in both cases
		/// TimerValue keeps its old value without an error.
		/// </summary>
		protected internal void SetTimerValue(int Value)
		{
			if (Value > 0 && FDTLSRetransmissionTimer != null)
			{
				FTimerValue = Value;
				FDTLSRetransmissionTimer.Interval = Value;
			}
		}

		/// <summary>
		/// Base implementation reports 0; subclasses supply the real limit.
		/// </summary>
		protected internal virtual int GetMaxDataSize()
		{
			int result = 0;
			return result;
		}

		public virtual bool UseDTLS
		{
			get
			{ return FUseDTLS; }
			set
			{ FUseDTLS = value; }
		}

		public virtual int DatagramSize
		{
			get
			{ return FDatagramSize; }
			set
			{ SetDatagramSize(value); }
		}

		public virtual int MaxDataSize
		{
			get
			{ return GetMaxDataSize(); }
		}

		public virtual bool SplitLongData
		{
			get
			{ return FSplitLongData; }
			set
			{ FSplitLongData = value; }
		}

		public virtual bool UseRetransmissionTimer
		{
			get
			{ return FUseRetransmissionTimer; }
			set
			{ FUseRetransmissionTimer = value; }
		}

		public virtual int TimerValue
		{
			get
			{ return FTimerValue; }
			set
			{ SetTimerValue(value); }
		}

		public virtual bool AutoAdjustTimerValue
		{
			get
			{ return FAutoAdjustTimerValue; }
			set
			{ FAutoAdjustTimerValue = value; }
		}

		/// <summary>
		/// Takes the shared lock only in DTLS mode, where the retransmission timer callback can run
		/// alongside other calls; outside DTLS mode it does nothing.
		/// </summary>
		public void EnterCS()
		{
			if (FUseDTLS)
			{
				FSharedResource.WaitToWrite();
			}
		}

		/// <summary>
		/// Must pair with EnterCS under the same UseDTLS setting, since the release is likewise
		/// skipped when UseDTLS is false.
		/// </summary>
		public void LeaveCS()
		{
			if (FUseDTLS)
			{
				FSharedResource.Done();
			}
		}

		/// <summary>
		/// Sets up defaults: all 242 suites enabled and then a fixed set disabled, the tiered
		/// priority table, version mask 48, compression slot 0 only, 2048-byte datagrams and empty
		/// DTLS flights and windows.
		/// </summary>
		public TElSSLClass(SBBaseClasses.Component Owner)
		{
			int i;

			FCipherSuites = new SBUtils.TElBits();
			FCipherSuites.Size = 242;
			for (i = 0; i <= 241; i++)
			{
				FCipherSuites[i] = true;
			}

			// Same priority tiers that SetupDefaultConfiguration later rewrites.
			SBUtils.__Global.SetLength(ref FCipherSuitePriorities, 242);
			for (i = 0; i <= 241; i++)
			{
				FCipherSuitePriorities[i] = 0;
			}

			FCipherSuitePriorities[30] = 1;
			FCipherSuitePriorities[31] = 1;
			FCipherSuitePriorities[32] = 1;
			FCipherSuitePriorities[33] = 1;
			FCipherSuitePriorities[34] = 1;
			FCipherSuitePriorities[35] = 1;
			FCipherSuitePriorities[36] = 1;
			FCipherSuitePriorities[37] = 1;
			FCipherSuitePriorities[38] = 1;
			FCipherSuitePriorities[39] = 1;
			FCipherSuitePriorities[40] = 1;
			FCipherSuitePriorities[41] = 1;
			FCipherSuitePriorities[42] = 1;
			FCipherSuitePriorities[43] = 1;
			FCipherSuitePriorities[73] = 1;
			FCipherSuitePriorities[49] = 1;
			FCipherSuitePriorities[55] = 1;
			FCipherSuitePriorities[104] = 1;
			FCipherSuitePriorities[105] = 1;
			FCipherSuitePriorities[106] = 1;
			FCipherSuitePriorities[107] = 1;
			FCipherSuitePriorities[119] = 1;
			FCipherSuitePriorities[120] = 1;
			FCipherSuitePriorities[131] = 1;
			FCipherSuitePriorities[132] = 1;
			FCipherSuitePriorities[172] = 1;
			FCipherSuitePriorities[197] = 1;
			FCipherSuitePriorities[198] = 1;
			FCipherSuitePriorities[178] = 1;

			FCipherSuitePriorities[3] = 2;
			FCipherSuitePriorities[5] = 2;
			FCipherSuitePriorities[6] = 2;
			FCipherSuitePriorities[8] = 2;
			FCipherSuitePriorities[10] = 2;
			FCipherSuitePriorities[7] = 2;
			FCipherSuitePriorities[9] = 2;
			FCipherSuitePriorities[11] = 2;
			FCipherSuitePriorities[14] = 2;
			FCipherSuitePriorities[15] = 2;
			FCipherSuitePriorities[18] = 2;
			FCipherSuitePriorities[19] = 2;
			FCipherSuitePriorities[22] = 2;
			FCipherSuitePriorities[23] = 2;
			FCipherSuitePriorities[26] = 2;
			FCipherSuitePriorities[27] = 2;
			FCipherSuitePriorities[57] = 2;
			FCipherSuitePriorities[61] = 2;
			FCipherSuitePriorities[65] = 2;
			FCipherSuitePriorities[74] = 2;
			FCipherSuitePriorities[75] = 2;
			FCipherSuitePriorities[76] = 2;
			FCipherSuitePriorities[84] = 2;
			FCipherSuitePriorities[89] = 2;
			FCipherSuitePriorities[94] = 2;
			FCipherSuitePriorities[99] = 2;
			FCipherSuitePriorities[4] = 2;
			FCipherSuitePriorities[56] = 2;
			FCipherSuitePriorities[60] = 2;
			FCipherSuitePriorities[64] = 2;

			FCipherSuitePriorities[44] = 3;
			FCipherSuitePriorities[45] = 3;
			FCipherSuitePriorities[46] = 3;
			FCipherSuitePriorities[47] = 3;
			FCipherSuitePriorities[48] = 3;
			FCipherSuitePriorities[50] = 3;
			FCipherSuitePriorities[51] = 3;
			FCipherSuitePriorities[52] = 3;
			FCipherSuitePriorities[53] = 3;
			FCipherSuitePriorities[54] = 3;
			FCipherSuitePriorities[58] = 3;
			FCipherSuitePriorities[59] = 3;
			FCipherSuitePriorities[62] = 3;
			FCipherSuitePriorities[63] = 3;
			FCipherSuitePriorities[66] = 3;
			FCipherSuitePriorities[67] = 3;
			FCipherSuitePriorities[68] = 3;
			FCipherSuitePriorities[69] = 3;
			FCipherSuitePriorities[70] = 3;
			FCipherSuitePriorities[71] = 3;
			FCipherSuitePriorities[72] = 3;
			FCipherSuitePriorities[77] = 3;
			FCipherSuitePriorities[78] = 3;
			FCipherSuitePriorities[79] = 3;
			FCipherSuitePriorities[80] = 3;
			FCipherSuitePriorities[81] = 3;
			FCipherSuitePriorities[82] = 3;
			FCipherSuitePriorities[16] = 3;
			FCipherSuitePriorities[17] = 3;
			FCipherSuitePriorities[20] = 3;
			FCipherSuitePriorities[21] = 3;
			FCipherSuitePriorities[85] = 3;
			FCipherSuitePriorities[86] = 3;
			FCipherSuitePriorities[87] = 3;
			FCipherSuitePriorities[90] = 3;
			FCipherSuitePriorities[91] = 3;
			FCipherSuitePriorities[92] = 3;
			FCipherSuitePriorities[95] = 3;
			FCipherSuitePriorities[96] = 3;
			FCipherSuitePriorities[97] = 3;
			FCipherSuitePriorities[100] = 3;
			FCipherSuitePriorities[101] = 3;
			FCipherSuitePriorities[102] = 3;
			FCipherSuitePriorities[12] = 3;
			FCipherSuitePriorities[13] = 3;
			FCipherSuitePriorities[24] = 3;
			FCipherSuitePriorities[25] = 3;
			FCipherSuitePriorities[28] = 3;
			FCipherSuitePriorities[29] = 3;

			FCipherSuitePriorities[109] = 4;
			FCipherSuitePriorities[110] = 4;
			FCipherSuitePriorities[111] = 4;
			FCipherSuitePriorities[112] = 4;
			FCipherSuitePriorities[115] = 4;
			FCipherSuitePriorities[116] = 4;
			FCipherSuitePriorities[135] = 4;
			FCipherSuitePriorities[136] = 4;
			FCipherSuitePriorities[139] = 4;
			FCipherSuitePriorities[140] = 4;
			FCipherSuitePriorities[155] = 4;
			FCipherSuitePriorities[156] = 4;
			FCipherSuitePriorities[163] = 4;
			FCipherSuitePriorities[164] = 4;
			FCipherSuitePriorities[121] = 4;
			FCipherSuitePriorities[122] = 4;
			FCipherSuitePriorities[125] = 4;
			FCipherSuitePriorities[126] = 4;
			FCipherSuitePriorities[129] = 4;
			FCipherSuitePriorities[130] = 4;
			FCipherSuitePriorities[143] = 4;
			FCipherSuitePriorities[144] = 4;
			FCipherSuitePriorities[147] = 4;
			FCipherSuitePriorities[148] = 4;
			FCipherSuitePriorities[149] = 4;
			FCipherSuitePriorities[150] = 4;
			FCipherSuitePriorities[153] = 4;
			FCipherSuitePriorities[154] = 4;
			FCipherSuitePriorities[207] = 4;
			FCipherSuitePriorities[208] = 4;
			FCipherSuitePriorities[211] = 4;
			FCipherSuitePriorities[212] = 4;
			FCipherSuitePriorities[213] = 4;
			FCipherSuitePriorities[214] = 4;
			FCipherSuitePriorities[217] = 4;
			FCipherSuitePriorities[218] = 4;
			FCipherSuitePriorities[221] = 4;
			FCipherSuitePriorities[222] = 4;
			FCipherSuitePriorities[223] = 4;
			FCipherSuitePriorities[224] = 4;
			FCipherSuitePriorities[167] = 4;
			FCipherSuitePriorities[168] = 4;
			FCipherSuitePriorities[169] = 4;
			FCipherSuitePriorities[173] = 4;
			FCipherSuitePriorities[174] = 4;
			FCipherSuitePriorities[175] = 4;
			FCipherSuitePriorities[181] = 4;
			FCipherSuitePriorities[182] = 4;
			FCipherSuitePriorities[185] = 4;
			FCipherSuitePriorities[186] = 4;
			FCipherSuitePriorities[187] = 4;
			FCipherSuitePriorities[188] = 4;
			FCipherSuitePriorities[191] = 4;
			FCipherSuitePriorities[192] = 4;
			FCipherSuitePriorities[195] = 4;
			FCipherSuitePriorities[196] = 4;
			FCipherSuitePriorities[201] = 4;
			FCipherSuitePriorities[202] = 4;
			FCipherSuitePriorities[205] = 4;
			FCipherSuitePriorities[206] = 4;

			FCipherSuitePriorities[159] = 5;
			FCipherSuitePriorities[160] = 5;
			FCipherSuitePriorities[137] = 5;
			FCipherSuitePriorities[138] = 5;
			FCipherSuitePriorities[133] = 5;
			FCipherSuitePriorities[134] = 5;
			FCipherSuitePriorities[117] = 5;
			FCipherSuitePriorities[118] = 5;
			FCipherSuitePriorities[113] = 5;
			FCipherSuitePriorities[114] = 5;
			FCipherSuitePriorities[123] = 5;
			FCipherSuitePriorities[124] = 5;
			FCipherSuitePriorities[127] = 5;
			FCipherSuitePriorities[128] = 5;
			FCipherSuitePriorities[141] = 5;
			FCipherSuitePriorities[142] = 5;
			FCipherSuitePriorities[145] = 5;
			FCipherSuitePriorities[146] = 5;
			FCipherSuitePriorities[151] = 5;
			FCipherSuitePriorities[152] = 5;
			FCipherSuitePriorities[209] = 5;
			FCipherSuitePriorities[210] = 5;
			FCipherSuitePriorities[215] = 5;
			FCipherSuitePriorities[216] = 5;
			FCipherSuitePriorities[219] = 5;
			FCipherSuitePriorities[220] = 5;
			FCipherSuitePriorities[225] = 5;
			FCipherSuitePriorities[226] = 5;
			FCipherSuitePriorities[170] = 5;
			FCipherSuitePriorities[171] = 5;
			FCipherSuitePriorities[176] = 5;
			FCipherSuitePriorities[177] = 5;
			FCipherSuitePriorities[179] = 5;
			FCipherSuitePriorities[180] = 5;
			FCipherSuitePriorities[183] = 5;
			FCipherSuitePriorities[184] = 5;
			FCipherSuitePriorities[189] = 5;
			FCipherSuitePriorities[190] = 5;
			FCipherSuitePriorities[193] = 5;
			FCipherSuitePriorities[194] = 5;
			FCipherSuitePriorities[199] = 5;
			FCipherSuitePriorities[200] = 5;
			FCipherSuitePriorities[203] = 5;
			FCipherSuitePriorities[204] = 5;
			FCipherSuitePriorities[237] = 5;
			FCipherSuitePriorities[238] = 5;
			FCipherSuitePriorities[239] = 5;

			// This disable list equals the first part of the one in SetupCompatibleConfiguration,
			// so a fresh object is a little less restrictive than the compatible preset.
			FCipherSuites[0] = false;
			FCipherSuites[1] = false;
			FCipherSuites[2] = false;
			FCipherSuites[227] = false;
			FCipherSuites[228] = false;
			FCipherSuites[229] = false;
			FCipherSuites[7] = false;
			FCipherSuites[6] = false;
			FCipherSuites[56] = false;
			FCipherSuites[57] = false;
			FCipherSuites[58] = false;
			FCipherSuites[59] = false;
			FCipherSuites[60] = false;
			FCipherSuites[61] = false;
			FCipherSuites[62] = false;
			FCipherSuites[63] = false;
			FCipherSuites[64] = false;
			FCipherSuites[65] = false;
			FCipherSuites[66] = false;
			FCipherSuites[67] = false;
			FCipherSuites[149] = false;
			FCipherSuites[150] = false;
			FCipherSuites[151] = false;
			FCipherSuites[152] = false;
			FCipherSuites[153] = false;
			FCipherSuites[154] = false;
			FCipherSuites[155] = false;
			FCipherSuites[156] = false;
			FCipherSuites[159] = false;
			FCipherSuites[160] = false;
			FCipherSuites[163] = false;
			FCipherSuites[164] = false;
			FCipherSuites[207] = false;
			FCipherSuites[208] = false;
			FCipherSuites[209] = false;
			FCipherSuites[210] = false;
			FCipherSuites[211] = false;
			FCipherSuites[212] = false;
			FCipherSuites[213] = false;
			FCipherSuites[214] = false;
			FCipherSuites[215] = false;
			FCipherSuites[216] = false;
			FCipherSuites[217] = false;
			FCipherSuites[218] = false;
			FCipherSuites[219] = false;
			FCipherSuites[220] = false;
			FCipherSuites[221] = false;
			FCipherSuites[222] = false;
			FCipherSuites[223] = false;
			FCipherSuites[224] = false;
			FCipherSuites[225] = false;
			FCipherSuites[226] = false;
			FCipherSuites[68] = false;
			FCipherSuites[69] = false;
			FCipherSuites[70] = false;
			FCipherSuites[71] = false;
			FCipherSuites[72] = false;
			FCipherSuites[73] = false;
			FCipherSuites[74] = false;
			FCipherSuites[75] = false;
			FCipherSuites[76] = false;
			FCipherSuites[77] = false;
			FCipherSuites[78] = false;
			FCipherSuites[79] = false;
			FCipherSuites[80] = false;
			FCipherSuites[81] = false;
			FCipherSuites[82] = false;
			FCipherSuites[14] = false;
			FCipherSuites[16] = false;
			FCipherSuites[17] = false;
			FCipherSuites[30] = false;
			FCipherSuites[31] = false;
			FCipherSuites[32] = false;
			FCipherSuites[33] = false;
			FCipherSuites[34] = false;
			FCipherSuites[42] = false;
			FCipherSuites[43] = false;
			FCipherSuites[45] = false;
			FCipherSuites[46] = false;
			FCipherSuites[49] = false;
			FCipherSuites[51] = false;
			FCipherSuites[52] = false;
			FCipherSuites[55] = false;
			FCipherSuites[83] = false;
			FCipherSuites[88] = false;
			FCipherSuites[93] = false;
			FCipherSuites[98] = false;
			FCipherSuites[103] = false;
			FCipherSuites[104] = false;
			FCipherSuites[105] = false;
			FCipherSuites[106] = false;
			FCipherSuites[107] = false;
			FCipherSuites[172] = false;
			FCipherSuites[197] = false;
			FCipherSuites[198] = false;
			FCipherSuites[178] = false;
			FCipherSuites[3] = false;
			FCipherSuites[36] = false;
			FCipherSuites[37] = false;
			FCipherSuites[5] = false;
			FCipherSuites[8] = false;
			FCipherSuites[10] = false;
			FCipherSuites[9] = false;
			FCipherSuites[18] = false;
			FCipherSuites[22] = false;
			FCipherSuites[26] = false;
			FCipherSuites[35] = false;
			FCipherSuites[38] = false;
			FCipherSuites[39] = false;
			FCipherSuites[40] = false;
			FCipherSuites[41] = false;
			FCipherSuites[108] = false;
			FCipherSuites[119] = false;
			FCipherSuites[120] = false;
			FCipherSuites[131] = false;
			FCipherSuites[132] = false;
			FCipherSuites[157] = false;
			FCipherSuites[158] = false;
			FCipherSuites[165] = false;
			FCipherSuites[166] = false;
			FCipherSuites[161] = false;
			FCipherSuites[162] = false;
			// The replay windows must be 64 entries long because every window routine indexes
			// slots 0..63.
			SBUtils.__Global.SetLength(ref FDTLSPacketWindow, 64);
			SBUtils.__Global.SetLength(ref FDTLSPrevPacketWindow, 64);

			FCertTypeHandlers = new SBLists.ArrayList();
			// Same version mask that Configure applies for spcDefault.
			FVersions = 48;
			SBUtils.__Global.SetLength(ref FCompressionAlgorithms, 2);
			FCompressionAlgorithms[0] = true;
			FCompressionAlgorithms[1] = false;
			FOptions = 0;

			FDTLSFlight = new SBLists.ArrayList();
			FDTLSIncomingFlight = new SBLists.ArrayList();
			FDatagramSize = 2048;
			FSplitLongData = false;
			// Virtual call during construction: an override runs before the derived constructor
			// body, so it must decide from state that already exists.
			if (RetransmissionTimerNeeded())
			{
				FDTLSRetransmissionTimer = new TElSSLRetransmissionTimer();
				FTimerValue = 1000;
				FDTLSRetransmissionTimer.Interval = FTimerValue;
				// The timer calls HandleDTLSRetransmissionTimer, which resends the flight under
				// EnterCS.
				FDTLSRetransmissionTimer.OnTimer += HandleDTLSRetransmissionTimer;
			}
			else
			{
				FDTLSRetransmissionTimer = null;
			}

			// Even when a timer was created, the start and stop routines do nothing until
			// UseRetransmissionTimer is set.
			FUseRetransmissionTimer = false;
			FAutoAdjustTimerValue = true;
			FSharedResource = new SBSharedResource.TElSharedResource();
			FUseDTLS = false;
			FTotalBytesSent = 0L;
			FTotalBytesReceived = 0L;
			FRenegotiationAttackPreventionMode = TSBRenegotiationAttackPreventionMode.rapmCompatible;
			FHeartbeatAllowResponse = false;
			FHeartbeatAllowRequest = false;
			FHeartbeatPayload = SBUtils.__Global.EmptyArray();
			// Built after the fields above are set, so an overridden CreateConnectionInfo sees the
			// configured state.
			FConnectionInfo = CreateConnectionInfo();
			FRemoteSigningParams = new SBPublicKeyCrypto.TElRemoteSigningParams();
			// -1 as the certificate index before any remote signing setup.
			FRemoteSigningParams.CertificateIndex = -1;
			FKeyShareInfos = new SBLists.ArrayList();
		}

		public TElSSLClass() : 
			this(null)
		{
		}

		/// <summary>
		/// Tears down in dependency order: the timer is stopped before the flights it resends are
		/// freed, flight items are freed before their lists, and key shares are freed before their
		/// list.
		/// </summary>
		public override void Destroy()
		{
			TElSSLClass temp = this;

			DTLSStopRetransmissionTimer();
			DTLSInitFlight();

			object temp_0 = FDTLSFlight;
			SBUtils.__Global.FreeAndNil(ref temp_0);
			FDTLSFlight = (SBLists.ArrayList)temp_0;

			DTLSInitIncomingFlight();

			temp_0 = FDTLSIncomingFlight;
			SBUtils.__Global.FreeAndNil(ref temp_0);
			FDTLSIncomingFlight = (SBLists.ArrayList)temp_0;

			temp_0 = FSharedResource;
			SBUtils.__Global.FreeAndNil(ref temp_0);
			FSharedResource = (SBSharedResource.TElSharedResource)temp_0;

			// The timer object is freed after the shared resource; it was stopped at the top, so
			// its callback no longer resends.
			temp_0 = FDTLSRetransmissionTimer;
			SBUtils.__Global.FreeAndNil(ref temp_0);
			FDTLSRetransmissionTimer = (TElSSLRetransmissionTimer)temp_0;

			temp_0 = FCipherSuites;
			SBUtils.__Global.FreeAndNil(ref temp_0);
			FCipherSuites = (SBUtils.TElBits)temp_0;

			temp_0 = FCertTypeHandlers;
			SBUtils.__Global.FreeAndNil(ref temp_0);
			FCertTypeHandlers = (SBLists.ArrayList)temp_0;

			temp_0 = FConnectionInfo;
			SBUtils.__Global.FreeAndNil(ref temp_0);
			FConnectionInfo = (TElSSLConnectionInfo)temp_0;

			temp_0 = FRemoteSigningParams;
			SBUtils.__Global.FreeAndNil(ref temp_0);
			FRemoteSigningParams = (SBPublicKeyCrypto.TElRemoteSigningParams)temp_0;

			// ClearKeyShareInfos needs the list to still exist, hence it runs before the list is
			// freed.
			temp.ClearKeyShareInfos();
			temp_0 = FKeyShareInfos;
			SBUtils.__Global.FreeAndNil(ref temp_0);
			FKeyShareInfos = (SBLists.ArrayList)temp_0;

			SBUtils.__Global.ReleaseArray(ref FCompressionAlgorithms);
			SBUtils.__Global.ReleaseArray(ref FCipherSuitePriorities);
			SBUtils.__Global.ReleaseArray(ref FCompressionResult);
			SBUtils.__Global.ReleaseArray(ref FDecompressionResult);
			SBUtils.__Global.ReleaseArray(ref FHeartbeatPayload);
			SBUtils.__Global.ReleaseArray(ref FDTLSPacketWindow);
			SBUtils.__Global.ReleaseArray(ref FDTLSPrevPacketWindow);

			// Base destruction runs last, after all state owned by this class is released.
			base.Destroy();
		}

		/// <summary>
		/// Applies a preset: baseline renegotiation and heartbeat settings, the default priority
		/// table, then a suite set and version mask chosen by the preset.
		/// </summary>
		public virtual void Configure(TSBSSLPredefinedConfiguration Configuration)
		{
			SetupBaseConfiguration();
			SetupDefaultConfiguration();
			switch (Configuration)
			{
				case TSBSSLPredefinedConfiguration.spcDefault: 
				case TSBSSLPredefinedConfiguration.spcCompatible: 
				{
					SetupCompatibleConfiguration();
					// spcDefault and spcCompatible share the same suite set and differ only in the
					// version mask, 48 versus 28.
					if (Configuration == TSBSSLPredefinedConfiguration.spcDefault)
						FVersions = 48;
					else
						FVersions = 28;
					break;
				}
				case TSBSSLPredefinedConfiguration.spcComprehensiveInsecure: 
				{
					SetupInsecureConfiguration();
					FVersions = 63;
					break;
				}
				case TSBSSLPredefinedConfiguration.spcHighlySecure: 
				{
					// Strict renegotiation mode first, then the secure suite set, which itself
					// starts from the compatible set.
					SetupTrustedConfiguration();
					SetupSecureConfiguration();
					FVersions = 60;
					break;
				}
			}
		}

		/// <summary>
		/// Copies the configurable settings of Tpl onto this object, going through the public
		/// setters so their checks apply.
		/// </summary>
		public virtual void AssignFromTemplate(TElSSLClass Tpl)
		{
			int i;

			for (i = 0; i <= 241; i++)
			{
				// Goes through the indexer, so SetCipherSuite's DTLS filter applies using this
				// object's current UseDTLS value, since UseDTLS is copied only after this loop.
				this[(short)(i)] = Tpl[(short)(i)];
				set_CipherSuitePriorities((short)(i), Tpl.get_CipherSuitePriorities((short)(i)));
			}

			UseDTLS = Tpl.UseDTLS;
			DatagramSize = Tpl.DatagramSize;
			SplitLongData = Tpl.SplitLongData;
			UseRetransmissionTimer = Tpl.UseRetransmissionTimer;
			// Copied through SetTimerValue, so it has no effect when this object has no
			// retransmission timer.
			TimerValue = Tpl.TimerValue;
			AutoAdjustTimerValue = Tpl.AutoAdjustTimerValue;

			for (i = 0; i <= 1; i++)
			{
				set_CompressionAlgorithms((short)(i), Tpl.get_CompressionAlgorithms((short)(i)));
			}

			Versions = Tpl.Versions;
			Options = Tpl.Options;
			RenegotiationAttackPreventionMode = Tpl.RenegotiationAttackPreventionMode;
		}

		/// <summary>
		/// Clears per-connection state between sessions; configuration, DTLS flights and replay
		/// windows are left as they are.
		/// </summary>
		public virtual void Reset()
		{
			FActive = false;
			FCompressionAlgorithm = 0;
			FVersion = 1;
			FClientMaxVersion.Major = 0;
			FClientMaxVersion.Minor = 0;
			FEnabled = true;
			SBUtils.__Global.SetLength(ref FCompressionResult, 0);
			SBUtils.__Global.SetLength(ref FDecompressionResult, 0);
			FSSLVersion.Major = 0;
			FSSLVersion.Minor = 0;
			FDTLSHandshakeMessageSeq = 0;
			FDTLSIncomingHandshakeMessageSeq = 0;
		}

		/// <summary>
		/// Base implementation returns an empty array; subclasses that support exporters override
		/// it.
		/// </summary>
		public virtual byte[] GenerateExporter(byte[] Lbl, byte[] Context, int Len)
		{
			byte[] result = SBUtils.__Global.EmptyArray();
			return result;
		}

		/// <summary>
		/// Base Open, DataAvailable and Close do nothing; subclasses implement the protocol.
		/// </summary>
		public override void Open()
		{
		}

		public override void DataAvailable()
		{
		}

		public override void Close(bool Silent)
		{
		}

		public override bool GetActive()
		{
			bool result = FActive;
			return result;
		}

		/// <summary>
		/// Indexer exposed under the name CipherSuites; both accessors go through the range-checked
		/// Get/SetCipherSuite, including the DTLS filter on set.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("CipherSuites")]
		public bool this[short Index]
		{
			get
			{ TElSSLClass temp = this; return temp.GetCipherSuite(Index); }
			set
			{ TElSSLClass temp = this; temp.SetCipherSuite(Index, value); }
		}

		/// <summary>
		/// Indexed accessor pair for priorities, delegating to the range-checked
		/// GetCipherSuitePriority and SetCipherSuitePriority.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int get_CipherSuitePriorities(short Index)
		{
			TElSSLClass temp = this;
			return temp.GetCipherSuitePriority(Index);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void set_CipherSuitePriorities(short Index, int value)
		{
			TElSSLClass temp = this; temp.SetCipherSuitePriority(Index, value);
		}

		/// <summary>
		/// Indexed accessor pair for compression flags, delegating to the 0..1 range-checked
		/// methods.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool get_CompressionAlgorithms(short Index)
		{
			TElSSLClass temp = this;
			return temp.GetCompressionAlgorithms(Index);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void set_CompressionAlgorithms(short Index, bool value)
		{
			TElSSLClass temp = this; temp.SetCompressionAlgorithms(Index, value);
		}

		public bool Active
		{
			get
			{ return GetActive(); }
		}

		public short CurrentVersion
		{
			get
			{ return (short)(FVersion); }
		}

		public short CompressionAlgorithm
		{
			get
			{ return (short)(FCompressionAlgorithm); }
		}

		public long TotalBytesSent
		{
			get
			{ return FTotalBytesSent; }
		}

		public long TotalBytesReceived
		{
			get
			{ return FTotalBytesReceived; }
		}

		public TElSSLConnectionInfo ConnectionInfo
		{
			get
			{ return FConnectionInfo; }
		}

		public SBPublicKeyCrypto.TElRemoteSigningParams RemoteSigningParams
		{
			get
			{ return FRemoteSigningParams; }
		}

		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
		{
			get
			{ return FCryptoProviderManager; }
			set
			{ SetCryptoProviderManager(value); }
		}

		public virtual short Versions
		{
			get
			{ return FVersions; }
			set
			{ FVersions = value; }
		}

		public short Options
		{
			get
			{ return FOptions; }
			set
			{ FOptions = value; }
		}

		public TSBRenegotiationAttackPreventionMode RenegotiationAttackPreventionMode
		{
			get
			{ return FRenegotiationAttackPreventionMode; }
			set
			{ FRenegotiationAttackPreventionMode = value; }
		}

		/// <summary>
		/// Each event stores its handlers in the matching F field by combining and removing
		/// delegates, so several handlers can be attached and the Do methods call them all.
		/// </summary>
		public event SBUtils.TSBSendEvent OnSend
		{
			add
			{ FOnSend = System.Delegate.Combine(FOnSend, value) as SBUtils.TSBSendEvent;  }
			remove
			{ FOnSend = System.Delegate.Remove(FOnSend, value) as SBUtils.TSBSendEvent;  }
		}

		public event SBUtils.TSBSendExEvent OnSendEx
		{
			add
			{ FOnSendEx = System.Delegate.Combine(FOnSendEx, value) as SBUtils.TSBSendExEvent;  }
			remove
			{ FOnSendEx = System.Delegate.Remove(FOnSendEx, value) as SBUtils.TSBSendExEvent;  }
		}

		public event SBUtils.TSBReceiveEvent OnReceive
		{
			add
			{ FOnReceive = System.Delegate.Combine(FOnReceive, value) as SBUtils.TSBReceiveEvent;  }
			remove
			{ FOnReceive = System.Delegate.Remove(FOnReceive, value) as SBUtils.TSBReceiveEvent;  }
		}

		public event SBUtils.TSBDataEvent OnData
		{
			add
			{ FOnData = System.Delegate.Combine(FOnData, value) as SBUtils.TSBDataEvent;  }
			remove
			{ FOnData = System.Delegate.Remove(FOnData, value) as SBUtils.TSBDataEvent;  }
		}

		public event SBUtils.TSBDataExEvent OnDataEx
		{
			add
			{ FOnDataEx = System.Delegate.Combine(FOnDataEx, value) as SBUtils.TSBDataExEvent;  }
			remove
			{ FOnDataEx = System.Delegate.Remove(FOnDataEx, value) as SBUtils.TSBDataExEvent;  }
		}

		public event SBUtils.TSBOpenConnectionEvent OnOpenConnection
		{
			add
			{ FOnOpenConnection = System.Delegate.Combine(FOnOpenConnection, value) as SBUtils.TSBOpenConnectionEvent;  }
			remove
			{ FOnOpenConnection = System.Delegate.Remove(FOnOpenConnection, value) as SBUtils.TSBOpenConnectionEvent;  }
		}

		public event SBX509.TSBCertificateValidateEvent OnCertificateValidate
		{
			add
			{ FOnCertificateValidate = System.Delegate.Combine(FOnCertificateValidate, value) as SBX509.TSBCertificateValidateEvent;  }
			remove
			{ FOnCertificateValidate = System.Delegate.Remove(FOnCertificateValidate, value) as SBX509.TSBCertificateValidateEvent;  }
		}

		public event SBPublicKeyCrypto.TSBRawPublicKeyValidateEvent OnRawPublicKeyValidate
		{
			add
			{ FOnRawPublicKeyValidate = System.Delegate.Combine(FOnRawPublicKeyValidate, value) as SBPublicKeyCrypto.TSBRawPublicKeyValidateEvent;  }
			remove
			{ FOnRawPublicKeyValidate = System.Delegate.Remove(FOnRawPublicKeyValidate, value) as SBPublicKeyCrypto.TSBRawPublicKeyValidateEvent;  }
		}

		public event SBTypes.TNotifyEvent OnCiphersNegotiated
		{
			add
			{ FOnCiphersNegotiated = System.Delegate.Combine(FOnCiphersNegotiated, value) as SBTypes.TNotifyEvent;  }
			remove
			{ FOnCiphersNegotiated = System.Delegate.Remove(FOnCiphersNegotiated, value) as SBTypes.TNotifyEvent;  }
		}

		public event SBUtils.TSBErrorEvent OnError
		{
			add
			{ FOnError = System.Delegate.Combine(FOnError, value) as SBUtils.TSBErrorEvent;  }
			remove
			{ FOnError = System.Delegate.Remove(FOnError, value) as SBUtils.TSBErrorEvent;  }
		}

		public event TSBExtensionsReceivedEvent OnExtensionsReceived
		{
			add
			{ FOnExtensionsReceived = System.Delegate.Combine(FOnExtensionsReceived, value) as TSBExtensionsReceivedEvent;  }
			remove
			{ FOnExtensionsReceived = System.Delegate.Remove(FOnExtensionsReceived, value) as TSBExtensionsReceivedEvent;  }
		}

		public event TSBExtensionsPreparedEvent OnExtensionsPrepared
		{
			add
			{ FOnExtensionsPrepared = System.Delegate.Combine(FOnExtensionsPrepared, value) as TSBExtensionsPreparedEvent;  }
			remove
			{ FOnExtensionsPrepared = System.Delegate.Remove(FOnExtensionsPrepared, value) as TSBExtensionsPreparedEvent;  }
		}

		public event SBTypes.TNotifyEvent OnKeepAliveResponse
		{
			add
			{ FOnKeepAliveResponse = System.Delegate.Combine(FOnKeepAliveResponse, value) as SBTypes.TNotifyEvent;  }
			remove
			{ FOnKeepAliveResponse = System.Delegate.Remove(FOnKeepAliveResponse, value) as SBTypes.TNotifyEvent;  }
		}

		public event TSBSSLRemoteSignEvent OnRemoteSign
		{
			add
			{ FOnRemoteSign = System.Delegate.Combine(FOnRemoteSign, value) as TSBSSLRemoteSignEvent;  }
			remove
			{ FOnRemoteSign = System.Delegate.Remove(FOnRemoteSign, value) as TSBSSLRemoteSignEvent;  }
		}

		/// <summary>
		/// Returns the shared MetaClass instance used to create objects of this class.
		/// </summary>
		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		/// <summary>
		/// Accepts a peer DH value only when it has the same length as the prime, is strictly less
		/// than the prime minus one (byte-wise big-endian, the prime being odd), and has a nonzero
		/// byte before the last one.
		/// Values 0..255 therefore fail.
		/// </summary>
		private static bool TLSvAtLeastOneByteLessThan(byte[] Prime, byte[] PublicValue)
		{
			int i;
			bool result = false;

			if ((( (PublicValue != null) ? PublicValue.Length : 0 ) != ( (Prime != null) ? Prime.Length : 0 ) )) 
			{
				return result;
			}

			for (i = 0; i <= ((Prime != null) ? Prime.Length : 0 ) - 1; i++)
			{
				// The last prime byte is lowered by one, which gives the last byte of prime minus
				// one because the prime is odd. E.g. a last prime byte of 0x07 makes a value
				// ending 0x06 equal and not less.
				if ((((uint)(PublicValue[i]))) < (((uint)(Prime[i])) - ((i == Prime.Length - 1) ? 1u : 0u)))
				{
					result = true;
					break;
				}
				else if ((((uint)(PublicValue[i]))) > (((uint)(Prime[i])) - ((i == Prime.Length - 1) ? 1u : 0u)))
				{
					return result;
				}
			}

			// Equal to prime minus one, or larger, is rejected.
			if (!result)
			{
				return result;
			}

			result = false;
			// Scans every byte except the last; all zero there means the value is at most 255 and
			// is rejected.
			for (i = 0; i <= ( (PublicValue != null) ? PublicValue.Length : 0 ) - 2; i++)
			{
				if (PublicValue[i] != 0)
				{
					result = true;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Rebuilds the priority table only, with the same tiers the constructor writes; enable
		/// flags are not changed.
		/// </summary>
		public void SetupDefaultConfiguration()
		{
			int i;

			SBUtils.__Global.SetLength(ref FCipherSuitePriorities, 242);
			for (i = 0; i <= 241; i++)
			{
				FCipherSuitePriorities[i] = 0;
			}

			FCipherSuitePriorities[30] = 1;
			FCipherSuitePriorities[31] = 1;
			FCipherSuitePriorities[32] = 1;
			FCipherSuitePriorities[33] = 1;
			FCipherSuitePriorities[34] = 1;
			FCipherSuitePriorities[35] = 1;
			FCipherSuitePriorities[36] = 1;
			FCipherSuitePriorities[37] = 1;
			FCipherSuitePriorities[38] = 1;
			FCipherSuitePriorities[39] = 1;
			FCipherSuitePriorities[40] = 1;
			FCipherSuitePriorities[41] = 1;
			FCipherSuitePriorities[42] = 1;
			FCipherSuitePriorities[43] = 1;
			FCipherSuitePriorities[73] = 1;
			FCipherSuitePriorities[49] = 1;
			FCipherSuitePriorities[55] = 1;
			FCipherSuitePriorities[104] = 1;
			FCipherSuitePriorities[105] = 1;
			FCipherSuitePriorities[106] = 1;
			FCipherSuitePriorities[107] = 1;
			FCipherSuitePriorities[119] = 1;
			FCipherSuitePriorities[120] = 1;
			FCipherSuitePriorities[131] = 1;
			FCipherSuitePriorities[132] = 1;
			FCipherSuitePriorities[172] = 1;
			FCipherSuitePriorities[197] = 1;
			FCipherSuitePriorities[198] = 1;
			FCipherSuitePriorities[178] = 1;

			FCipherSuitePriorities[3] = 2;
			FCipherSuitePriorities[5] = 2;
			FCipherSuitePriorities[6] = 2;
			FCipherSuitePriorities[8] = 2;
			FCipherSuitePriorities[10] = 2;
			FCipherSuitePriorities[7] = 2;
			FCipherSuitePriorities[9] = 2;
			FCipherSuitePriorities[11] = 2;
			FCipherSuitePriorities[14] = 2;
			FCipherSuitePriorities[15] = 2;
			FCipherSuitePriorities[18] = 2;
			FCipherSuitePriorities[19] = 2;
			FCipherSuitePriorities[22] = 2;
			FCipherSuitePriorities[23] = 2;
			FCipherSuitePriorities[26] = 2;
			FCipherSuitePriorities[27] = 2;
			FCipherSuitePriorities[57] = 2;
			FCipherSuitePriorities[61] = 2;
			FCipherSuitePriorities[65] = 2;
			FCipherSuitePriorities[74] = 2;
			FCipherSuitePriorities[75] = 2;
			FCipherSuitePriorities[76] = 2;
			FCipherSuitePriorities[84] = 2;
			FCipherSuitePriorities[89] = 2;
			FCipherSuitePriorities[94] = 2;
			FCipherSuitePriorities[99] = 2;
			FCipherSuitePriorities[4] = 2;
			FCipherSuitePriorities[56] = 2;
			FCipherSuitePriorities[60] = 2;
			FCipherSuitePriorities[64] = 2;

			FCipherSuitePriorities[44] = 3;
			FCipherSuitePriorities[45] = 3;
			FCipherSuitePriorities[46] = 3;
			FCipherSuitePriorities[47] = 3;
			FCipherSuitePriorities[48] = 3;
			FCipherSuitePriorities[50] = 3;
			FCipherSuitePriorities[51] = 3;
			FCipherSuitePriorities[52] = 3;
			FCipherSuitePriorities[53] = 3;
			FCipherSuitePriorities[54] = 3;
			FCipherSuitePriorities[58] = 3;
			FCipherSuitePriorities[59] = 3;
			FCipherSuitePriorities[62] = 3;
			FCipherSuitePriorities[63] = 3;
			FCipherSuitePriorities[66] = 3;
			FCipherSuitePriorities[67] = 3;
			FCipherSuitePriorities[68] = 3;
			FCipherSuitePriorities[69] = 3;
			FCipherSuitePriorities[70] = 3;
			FCipherSuitePriorities[71] = 3;
			FCipherSuitePriorities[72] = 3;
			FCipherSuitePriorities[77] = 3;
			FCipherSuitePriorities[78] = 3;
			FCipherSuitePriorities[79] = 3;
			FCipherSuitePriorities[80] = 3;
			FCipherSuitePriorities[81] = 3;
			FCipherSuitePriorities[82] = 3;
			FCipherSuitePriorities[16] = 3;
			FCipherSuitePriorities[17] = 3;
			FCipherSuitePriorities[20] = 3;
			FCipherSuitePriorities[21] = 3;
			FCipherSuitePriorities[85] = 3;
			FCipherSuitePriorities[86] = 3;
			FCipherSuitePriorities[87] = 3;
			FCipherSuitePriorities[90] = 3;
			FCipherSuitePriorities[91] = 3;
			FCipherSuitePriorities[92] = 3;
			FCipherSuitePriorities[95] = 3;
			FCipherSuitePriorities[96] = 3;
			FCipherSuitePriorities[97] = 3;
			FCipherSuitePriorities[100] = 3;
			FCipherSuitePriorities[101] = 3;
			FCipherSuitePriorities[102] = 3;
			FCipherSuitePriorities[12] = 3;
			FCipherSuitePriorities[13] = 3;
			FCipherSuitePriorities[24] = 3;
			FCipherSuitePriorities[25] = 3;
			FCipherSuitePriorities[28] = 3;
			FCipherSuitePriorities[29] = 3;

			FCipherSuitePriorities[109] = 4;
			FCipherSuitePriorities[110] = 4;
			FCipherSuitePriorities[111] = 4;
			FCipherSuitePriorities[112] = 4;
			FCipherSuitePriorities[115] = 4;
			FCipherSuitePriorities[116] = 4;
			FCipherSuitePriorities[135] = 4;
			FCipherSuitePriorities[136] = 4;
			FCipherSuitePriorities[139] = 4;
			FCipherSuitePriorities[140] = 4;
			FCipherSuitePriorities[155] = 4;
			FCipherSuitePriorities[156] = 4;
			FCipherSuitePriorities[163] = 4;
			FCipherSuitePriorities[164] = 4;
			FCipherSuitePriorities[121] = 4;
			FCipherSuitePriorities[122] = 4;
			FCipherSuitePriorities[125] = 4;
			FCipherSuitePriorities[126] = 4;
			FCipherSuitePriorities[129] = 4;
			FCipherSuitePriorities[130] = 4;
			FCipherSuitePriorities[143] = 4;
			FCipherSuitePriorities[144] = 4;
			FCipherSuitePriorities[147] = 4;
			FCipherSuitePriorities[148] = 4;
			FCipherSuitePriorities[149] = 4;
			FCipherSuitePriorities[150] = 4;
			FCipherSuitePriorities[153] = 4;
			FCipherSuitePriorities[154] = 4;
			FCipherSuitePriorities[207] = 4;
			FCipherSuitePriorities[208] = 4;
			FCipherSuitePriorities[211] = 4;
			FCipherSuitePriorities[212] = 4;
			FCipherSuitePriorities[213] = 4;
			FCipherSuitePriorities[214] = 4;
			FCipherSuitePriorities[217] = 4;
			FCipherSuitePriorities[218] = 4;
			FCipherSuitePriorities[221] = 4;
			FCipherSuitePriorities[222] = 4;
			FCipherSuitePriorities[223] = 4;
			FCipherSuitePriorities[224] = 4;
			FCipherSuitePriorities[167] = 4;
			FCipherSuitePriorities[168] = 4;
			FCipherSuitePriorities[169] = 4;
			FCipherSuitePriorities[173] = 4;
			FCipherSuitePriorities[174] = 4;
			FCipherSuitePriorities[175] = 4;
			FCipherSuitePriorities[181] = 4;
			FCipherSuitePriorities[182] = 4;
			FCipherSuitePriorities[185] = 4;
			FCipherSuitePriorities[186] = 4;
			FCipherSuitePriorities[187] = 4;
			FCipherSuitePriorities[188] = 4;
			FCipherSuitePriorities[191] = 4;
			FCipherSuitePriorities[192] = 4;
			FCipherSuitePriorities[195] = 4;
			FCipherSuitePriorities[196] = 4;
			FCipherSuitePriorities[201] = 4;
			FCipherSuitePriorities[202] = 4;
			FCipherSuitePriorities[205] = 4;
			FCipherSuitePriorities[206] = 4;

			FCipherSuitePriorities[159] = 5;
			FCipherSuitePriorities[160] = 5;
			FCipherSuitePriorities[137] = 5;
			FCipherSuitePriorities[138] = 5;
			FCipherSuitePriorities[133] = 5;
			FCipherSuitePriorities[134] = 5;
			FCipherSuitePriorities[117] = 5;
			FCipherSuitePriorities[118] = 5;
			FCipherSuitePriorities[113] = 5;
			FCipherSuitePriorities[114] = 5;
			FCipherSuitePriorities[123] = 5;
			FCipherSuitePriorities[124] = 5;
			FCipherSuitePriorities[127] = 5;
			FCipherSuitePriorities[128] = 5;
			FCipherSuitePriorities[141] = 5;
			FCipherSuitePriorities[142] = 5;
			FCipherSuitePriorities[145] = 5;
			FCipherSuitePriorities[146] = 5;
			FCipherSuitePriorities[151] = 5;
			FCipherSuitePriorities[152] = 5;
			FCipherSuitePriorities[209] = 5;
			FCipherSuitePriorities[210] = 5;
			FCipherSuitePriorities[215] = 5;
			FCipherSuitePriorities[216] = 5;
			FCipherSuitePriorities[219] = 5;
			FCipherSuitePriorities[220] = 5;
			FCipherSuitePriorities[225] = 5;
			FCipherSuitePriorities[226] = 5;
			FCipherSuitePriorities[170] = 5;
			FCipherSuitePriorities[171] = 5;
			FCipherSuitePriorities[176] = 5;
			FCipherSuitePriorities[177] = 5;
			FCipherSuitePriorities[179] = 5;
			FCipherSuitePriorities[180] = 5;
			FCipherSuitePriorities[183] = 5;
			FCipherSuitePriorities[184] = 5;
			FCipherSuitePriorities[189] = 5;
			FCipherSuitePriorities[190] = 5;
			FCipherSuitePriorities[193] = 5;
			FCipherSuitePriorities[194] = 5;
			FCipherSuitePriorities[199] = 5;
			FCipherSuitePriorities[200] = 5;
			FCipherSuitePriorities[203] = 5;
			FCipherSuitePriorities[204] = 5;
			FCipherSuitePriorities[237] = 5;
			FCipherSuitePriorities[238] = 5;
			FCipherSuitePriorities[239] = 5;
		}

		/// <summary>
		/// Enables all 242 suites and then disables the constructor's list plus a further set,
		/// including TLS 1.3 indices 239..241.
		/// </summary>
		public void SetupCompatibleConfiguration()
		{
			int i;

			for (i = 0; i <= 241; i++)
				FCipherSuites[i] = true;

			FCipherSuites[0] = false;
			FCipherSuites[1] = false;
			FCipherSuites[2] = false;
			FCipherSuites[227] = false;
			FCipherSuites[228] = false;
			FCipherSuites[229] = false;
			FCipherSuites[7] = false;
			FCipherSuites[6] = false;
			FCipherSuites[56] = false;
			FCipherSuites[57] = false;
			FCipherSuites[58] = false;
			FCipherSuites[59] = false;
			FCipherSuites[60] = false;
			FCipherSuites[61] = false;
			FCipherSuites[62] = false;
			FCipherSuites[63] = false;
			FCipherSuites[64] = false;
			FCipherSuites[65] = false;
			FCipherSuites[66] = false;
			FCipherSuites[67] = false;
			FCipherSuites[149] = false;
			FCipherSuites[150] = false;
			FCipherSuites[151] = false;
			FCipherSuites[152] = false;
			FCipherSuites[153] = false;
			FCipherSuites[154] = false;
			FCipherSuites[155] = false;
			FCipherSuites[156] = false;
			FCipherSuites[159] = false;
			FCipherSuites[160] = false;
			FCipherSuites[163] = false;
			FCipherSuites[164] = false;
			FCipherSuites[207] = false;
			FCipherSuites[208] = false;
			FCipherSuites[209] = false;
			FCipherSuites[210] = false;
			FCipherSuites[211] = false;
			FCipherSuites[212] = false;
			FCipherSuites[213] = false;
			FCipherSuites[214] = false;
			FCipherSuites[215] = false;
			FCipherSuites[216] = false;
			FCipherSuites[217] = false;
			FCipherSuites[218] = false;
			FCipherSuites[219] = false;
			FCipherSuites[220] = false;
			FCipherSuites[221] = false;
			FCipherSuites[222] = false;
			FCipherSuites[223] = false;
			FCipherSuites[224] = false;
			FCipherSuites[225] = false;
			FCipherSuites[226] = false;
			FCipherSuites[68] = false;
			FCipherSuites[69] = false;
			FCipherSuites[70] = false;
			FCipherSuites[71] = false;
			FCipherSuites[72] = false;
			FCipherSuites[73] = false;
			FCipherSuites[74] = false;
			FCipherSuites[75] = false;
			FCipherSuites[76] = false;
			FCipherSuites[77] = false;
			FCipherSuites[78] = false;
			FCipherSuites[79] = false;
			FCipherSuites[80] = false;
			FCipherSuites[81] = false;
			FCipherSuites[82] = false;
			FCipherSuites[14] = false;
			FCipherSuites[16] = false;
			FCipherSuites[17] = false;
			FCipherSuites[30] = false;
			FCipherSuites[31] = false;
			FCipherSuites[32] = false;
			FCipherSuites[33] = false;
			FCipherSuites[34] = false;
			FCipherSuites[42] = false;
			FCipherSuites[43] = false;
			FCipherSuites[45] = false;
			FCipherSuites[46] = false;
			FCipherSuites[49] = false;
			FCipherSuites[51] = false;
			FCipherSuites[52] = false;
			FCipherSuites[55] = false;
			FCipherSuites[83] = false;
			FCipherSuites[88] = false;
			FCipherSuites[93] = false;
			FCipherSuites[98] = false;
			FCipherSuites[103] = false;
			FCipherSuites[104] = false;
			FCipherSuites[105] = false;
			FCipherSuites[106] = false;
			FCipherSuites[107] = false;
			FCipherSuites[172] = false;
			FCipherSuites[197] = false;
			FCipherSuites[198] = false;
			FCipherSuites[178] = false;
			FCipherSuites[3] = false;
			FCipherSuites[36] = false;
			FCipherSuites[37] = false;
			FCipherSuites[5] = false;
			FCipherSuites[8] = false;
			FCipherSuites[10] = false;
			FCipherSuites[9] = false;
			FCipherSuites[18] = false;
			FCipherSuites[22] = false;
			FCipherSuites[26] = false;
			FCipherSuites[35] = false;
			FCipherSuites[38] = false;
			FCipherSuites[39] = false;
			FCipherSuites[40] = false;
			FCipherSuites[41] = false;
			FCipherSuites[108] = false;
			FCipherSuites[119] = false;
			FCipherSuites[120] = false;
			FCipherSuites[131] = false;
			FCipherSuites[132] = false;
			FCipherSuites[157] = false;
			FCipherSuites[158] = false;
			FCipherSuites[165] = false;
			FCipherSuites[166] = false;
			FCipherSuites[161] = false;
			FCipherSuites[162] = false;
			FCipherSuites[15] = false;
			FCipherSuites[19] = false;
			FCipherSuites[21] = false;
			FCipherSuites[23] = false;
			FCipherSuites[25] = false;
			FCipherSuites[47] = false;
			FCipherSuites[53] = false;
			FCipherSuites[84] = false;
			FCipherSuites[85] = false;
			FCipherSuites[86] = false;
			FCipherSuites[87] = false;
			FCipherSuites[94] = false;
			FCipherSuites[95] = false;
			FCipherSuites[96] = false;
			FCipherSuites[97] = false;
			FCipherSuites[111] = false;
			FCipherSuites[112] = false;
			FCipherSuites[115] = false;
			FCipherSuites[116] = false;
			FCipherSuites[125] = false;
			FCipherSuites[126] = false;
			FCipherSuites[129] = false;
			FCipherSuites[130] = false;
			FCipherSuites[135] = false;
			FCipherSuites[136] = false;
			FCipherSuites[139] = false;
			FCipherSuites[140] = false;
			FCipherSuites[147] = false;
			FCipherSuites[148] = false;
			FCipherSuites[168] = false;
			FCipherSuites[169] = false;
			FCipherSuites[174] = false;
			FCipherSuites[175] = false;
			FCipherSuites[181] = false;
			FCipherSuites[182] = false;
			FCipherSuites[185] = false;
			FCipherSuites[186] = false;
			FCipherSuites[191] = false;
			FCipherSuites[192] = false;
			FCipherSuites[195] = false;
			FCipherSuites[196] = false;
			FCipherSuites[201] = false;
			FCipherSuites[202] = false;
			FCipherSuites[205] = false;
			FCipherSuites[206] = false;
			FCipherSuites[233] = false;
			FCipherSuites[234] = false;
			FCipherSuites[235] = false;
			FCipherSuites[236] = false;
			FCipherSuites[239] = false;
			FCipherSuites[240] = false;
			FCipherSuites[241] = false;
		}

		/// <summary>
		/// Enables everything except indices 0, 1, 2 and 227..229, which every preset and the
		/// constructor disable.
		/// </summary>
		public void SetupInsecureConfiguration()
		{
			int i;

			for (i = 0; i <= 241; i++)
			{
				FCipherSuites[i] = true;
			}

			FCipherSuites[0] = false;
			FCipherSuites[1] = false;
			FCipherSuites[2] = false;
			FCipherSuites[227] = false;
			FCipherSuites[228] = false;
			FCipherSuites[229] = false;
		}

		/// <summary>
		/// Starts from the compatible set and clears a further group of indices, some of them
		/// already off.
		/// </summary>
		public void SetupSecureConfiguration()
		{
			SetupCompatibleConfiguration();
			FCipherSuites[83] = false;
			FCipherSuites[84] = false;
			FCipherSuites[88] = false;
			FCipherSuites[89] = false;
			FCipherSuites[93] = false;
			FCipherSuites[94] = false;
			FCipherSuites[98] = false;
			FCipherSuites[99] = false;
			FCipherSuites[103] = false;
			FCipherSuites[104] = false;
			FCipherSuites[3] = false;
			FCipherSuites[4] = false;
			FCipherSuites[36] = false;
			FCipherSuites[42] = false;
		}

		/// <summary>
		/// Common baseline for every preset: compatible renegotiation handling, heartbeats off in
		/// both directions and no stored payload.
		/// </summary>
		public void SetupBaseConfiguration()
		{
			FRenegotiationAttackPreventionMode = TSBRenegotiationAttackPreventionMode.rapmCompatible;
			FHeartbeatAllowResponse = false;
			FHeartbeatAllowRequest = false;
			FHeartbeatPayload = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Switches only the renegotiation mode to strict; cipher suites are left to the caller.
		/// </summary>
		public void SetupTrustedConfiguration()
		{
			FRenegotiationAttackPreventionMode = TSBRenegotiationAttackPreventionMode.rapmStrict;
		}

		/// <summary>
		/// Factory that reports the runtime type and creates instances; the single instance is
		/// exposed through GetMetaClass.
		/// </summary>
		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected MetaClass()
			{
			}

			public virtual System.Type ActualType()
			{
				return typeof(TElSSLClass);
			}

			public object @new(SBBaseClasses.Component Owner)
			{
				return new TElSSLClass(Owner);
			}

			/// <summary>
			/// Parameterless creation goes through the constructor that passes a null owner.
			/// </summary>
			public virtual object @new()
			{
				return new TElSSLClass();
			}
		}
	}
}
