using System;
using SBSSLCommon;

namespace SBSSLClient
{
	/// <summary>
	/// The SSL 2.0 pieces the client's halves call (SSL 2.0 draft, "The SSL Protocol", 1995):
	/// SERVER-HELLO and ERROR parsing, record decryption with its MAC check, the MAC, errors and
	/// the end of a session.
	/// </summary>
	public partial class TElSSLClient
	{
		/// <summary>
		/// SERVER-HELLO: session-id-hit, certificate type (1 = X.509), version, lengths of the
		/// certificate, cipher specs and connection id, then those fields. The certificate's key
		/// is taken (and validated), the server's specs that the client offered are kept in the
		/// client's order, and CLIENT-MASTER-KEY goes out.
		/// </summary>
		protected internal void SSL2ParseServerHello(byte[] Buffer)
		{
			int Len = (Buffer != null) ? Buffer.Length : 0;
			if (Len < 11)
			{
				SSL2Error(TSBAlertDescription.adUnexpectedMessage, false);
				return;
			}
			int CertLen = (Buffer[5] << 8) | Buffer[6];
			int SpecsLen = (Buffer[7] << 8) | Buffer[8];
			int ConnLen = (Buffer[9] << 8) | Buffer[10];
			if (11 + CertLen + SpecsLen + ConnLen > Len || SpecsLen % 3 != 0 || ConnLen < 16 || ConnLen > 32 || Buffer[2] != 1)
			{
				SSL2Error(TSBAlertDescription.adUnexpectedMessage, false);
				return;
			}
			FSSL2ServerCertificate = SBUtils.__Global.CloneArray(Buffer, 11, CertLen);
			FSSL2ConnectionID = SBUtils.__Global.CloneArray(Buffer, 11 + CertLen + SpecsLen, ConnLen);
			int Count = 0;
			TSSL2CipherSuite[] Chosen = new TSSL2CipherSuite[FSSL2ClientCipherSuites != null ? FSSL2ClientCipherSuites.Length : 0];
			for (int i = 0; i < Chosen.Length; i++)
				for (int j = 11 + CertLen; j < 11 + CertLen + SpecsLen; j += 3)
					if (Buffer[j] == FSSL2ClientCipherSuites[i].First && Buffer[j + 1] == FSSL2ClientCipherSuites[i].Second && Buffer[j + 2] == FSSL2ClientCipherSuites[i].Third)
					{
						Chosen[Count++] = FSSL2ClientCipherSuites[i];
						break;
					}
			if (Count == 0)
			{
				SSL2Error(TSBAlertDescription.adHandshakeFailure, false);
				return;
			}
			FSSL2ServerCipherSuites = new TSSL2CipherSuite[Count];
			Array.Copy(Chosen, FSSL2ServerCipherSuites, Count);
			FSSL2CurrentCipherSuite = FSSL2ServerCipherSuites[0];
			FSSL2State = TSSL2State.stServerHelloReceived;
			GetKeyFromCertificate(FSSL2ServerCertificate, true);
			if (FSessionClosed || FNegotiationFailed)
				return;
			SSL2SendClientMasterKey();
		}

		/// <summary>ERROR (msg 0): 1 no-cipher, 2 no-certificate, 4 bad-certificate, 6 unsupported-certificate-type.</summary>
		protected internal void SSL2ParseError(byte[] Buffer)
		{
			int Code = (Buffer != null && Buffer.Length >= 3) ? ((Buffer[1] << 8) | Buffer[2]) : 0;
			TSBAlertDescription Alert;
			switch (Code)
			{
				case 1: Alert = TSBAlertDescription.adHandshakeFailure; break;
				case 2: Alert = TSBAlertDescription.adNoCertificate; break;
				case 4: Alert = TSBAlertDescription.adBadCertificate; break;
				case 6: Alert = TSBAlertDescription.adUnsupportedCertificate; break;
				default: Alert = TSBAlertDescription.adUnexpectedMessage; break;
			}
			SSL2Error(Alert, true);
		}

		/// <summary>Ends an SSL 2.0 session on an error: the ERROR message unless the server sent one, the error, closing.</summary>
		protected internal void SSL2Error(TSBAlertDescription Alert, bool Remote)
		{
			if (!Remote)
				SSL2SendAlert(Alert);
			FNegotiationFailed = true;
			DoError(ConvertAlertDescriptionToErrorCode(Alert), true, Remote);
			DoCloseConnection(SBUtils.TSBCloseReason.crError);
		}

		/// <summary>
		/// Decrypts a record in place and checks its MAC (MD5 over the server's write key, the
		/// data with its padding and the server's sequence number); a mismatch is an error.
		/// </summary>
		protected internal void SSL2DecryptRecord(ref byte[] Buffer)
		{
			int Len = (Buffer != null) ? Buffer.Length : 0;
			byte[] Plain = new byte[Len + 64];
			int OutLen = Plain.Length;
			FInputCrypto.DecryptUpdate(Buffer, 0, Len, ref Plain, 0, ref OutLen);
			SBUtils.__Global.SetLength(ref Plain, OutLen);
			int MacLen = FSSL2CurrentCipherSuite.HashSize;
			if (OutLen < MacLen)
			{
				SSL2Error(TSBAlertDescription.adBadRecordMac, false);
				Buffer = SBUtils.__Global.EmptyArray();
				return;
			}
			byte[] Mac = null;
			SSL2CalcMACData(Plain, MacLen, OutLen - MacLen, TSSL2SequenceNumberOwner.snServer, ref Mac);
			if (!SBUtils.__Global.CompareMem(Mac, 0, Plain, 0, MacLen))
			{
				SSL2Error(TSBAlertDescription.adBadRecordMac, false);
				Buffer = SBUtils.__Global.EmptyArray();
				return;
			}
			Buffer = Plain;
		}

		/// <summary>
		/// MAC-DATA = MD5(secret, data, sequence number as 32 bits big-endian): the client write
		/// key and the client's counter for records sent, the client read key and the server's
		/// counter (already moved on for the record being read) for records received.
		/// </summary>
		protected internal void SSL2CalcMACData(byte[] Buffer, int StartIndex, int Size, TSSL2SequenceNumberOwner Owner, ref byte[] MAC)
		{
			long Seq = (Owner == TSSL2SequenceNumberOwner.snClient) ? FSSL2ClientSequenceNumber : FSSL2ServerSequenceNumber - 1;
			byte[] Secret = (Owner == TSSL2SequenceNumberOwner.snClient) ? FSSL2ClientWriteKey : FSSL2ClientReadKey;
			byte[] SeqBytes = new byte[] { (byte)(Seq >> 24), (byte)(Seq >> 16), (byte)(Seq >> 8), (byte)Seq };
			using (SBHashFunction.TElHashFunction H = new SBHashFunction.TElHashFunction(SBConstants.__Global.SB_ALGORITHM_DGST_MD5, (SBCryptoProv.TElCustomCryptoProvider)null))
			{
				H.Update(Secret, 0, Secret != null ? Secret.Length : 0);
				H.Update(Buffer, StartIndex, Size);
				H.Update(SeqBytes, 0, 4);
				MAC = H.Finish();
			}
		}

		/// <summary>SSL 2.0 has no closing message: the session is marked closed and its ciphers freed.</summary>
		protected internal void SSL2Finalize()
		{
			FSessionClosed = true;
			FSSL2State = TSSL2State.stAlone;
			ResetCryptos();
		}

		/// <summary>
		/// Called by Configure before the predefined configuration is applied. Its body is not
		/// among the unit's files and its callers show no effect it must have, so it does nothing.
		/// </summary>
		private void gpa()
		{
		}
	}
}
