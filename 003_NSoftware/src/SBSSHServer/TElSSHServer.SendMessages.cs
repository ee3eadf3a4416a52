/*
 * Builds and sends the server's outgoing SSH2 messages: key exchange init, new keys, extension
 * info, user-authentication replies, global request replies and unimplemented notices, and
 * switches in the negotiated keys and compression. Every sender writes its message type at
 * FOutBuffer[5] and its payload from offset 6, then passes the payload length, type byte included,
 * to SSH2SendOnTransportLayer. SSH2SendKexInit raises FKexInitSent, FAfterSendKexInit and
 * FNegotiationInProgress, and SSH2SendNewKeys lowers only the first two. SSH2ActualizeKeys moves
 * pending keys into FSSH2Params, and zlib contexts are created there or in
 * SSH2SendUserauthSuccess, depending on the compression code and FSSH2AuthenticationPassed.
 */
#pragma warning disable 1591

using System;

namespace SBSSHServer
{
	public partial class TElSSHServer : SBSSHCommon.TElSSHClass
	{
		/// <summary>
		/// Copies the pending MAC keys into FSSH2Params, installs the pending cipher keys and IVs,
		/// restarts compression when the negotiated codes require it, and refreshes both cipher
		/// block sizes.
		/// </summary>
		protected internal void SSH2ActualizeKeys() {
			TElSSHServer self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ActualizeKeys", "");
			}
			// Each MAC key array is resized to the pending key's length before the copy, so a null
			// pending key leaves an empty array rather than stale bytes.
			SBUtils.__Global.SetLength(ref FSSH2Params.MacKeyCS, (FPendingKeys as TElSSHPendingKeys).IKCS != null ? (FPendingKeys as TElSSHPendingKeys).IKCS.Length : 0);
			SBUtils.__Global.SBMove((FPendingKeys as TElSSHPendingKeys).IKCS, 0, FSSH2Params.MacKeyCS, 0, (FPendingKeys as TElSSHPendingKeys).IKCS != null ? (FPendingKeys as TElSSHPendingKeys).IKCS.Length : 0);
			SBUtils.__Global.SetLength(ref FSSH2Params.MacKeySC, (FPendingKeys as TElSSHPendingKeys).IKSC != null ? (FPendingKeys as TElSSHPendingKeys).IKSC.Length : 0);
			SBUtils.__Global.SBMove((FPendingKeys as TElSSHPendingKeys).IKSC, 0, FSSH2Params.MacKeySC, 0, (FPendingKeys as TElSSHPendingKeys).IKSC != null ? (FPendingKeys as TElSSHPendingKeys).IKSC.Length : 0);
			// The server encrypts with the SC key and IV pair and decrypts with the CS pair.
			self.SSH2SetEncryptionKeys((FPendingKeys as TElSSHPendingKeys).EKSC, (FPendingKeys as TElSSHPendingKeys).IVSC);
			self.SSH2SetDecryptionKeys((FPendingKeys as TElSSHPendingKeys).EKCS, (FPendingKeys as TElSSHPendingKeys).IVCS);
			// Code 1 starts compression at once, while code 2 starts it only after authentication
			// has passed; SSH2SendUserauthSuccess handles code 2 when authentication completes
			// later.
			if ((FSSH2Params.CompAlgorithmCS == 1 || FSSH2Params.CompAlgorithmSC == 1) || 
				(FSSH2AuthenticationPassed && (FSSH2Params.CompAlgorithmCS == 2 || FSSH2Params.CompAlgorithmSC == 2)))
			{
				// Any existing contexts are finalized first, so a rekey restarts both directions
				// from fresh zlib state.
				if (FZlibInitialized)
					self.FinalizeZlib();
				SBZlib.__Global.InitializeCompression(ref FSSH2CompressionCtx, FCompressionLevel);
				SBZlib.__Global.InitializeDecompression(ref FSSH2DecompressionCtx);
				FZlibInitialized = true;
			}
			// Block sizes are looked up by algorithm index, so an index outside
			// SSH2CipherBlockSizes throws here.
			FSSH2Params.EncCSBlockSize = SBSSHConstants.__Global.SSH2CipherBlockSizes[FSSH2Params.EncryptionAlgorithmCS];
			FSSH2Params.EncSCBlockSize = SBSSHConstants.__Global.SSH2CipherBlockSizes[FSSH2Params.EncryptionAlgorithmSC];
		}

		/// <summary>
		/// Lays out the KEXINIT payload: the type byte at offset 5, random cookie bytes from offset
		/// 6, ten name-lists from offset 22, then five zero bytes.
		/// </summary>
		protected internal void SSH2SendKexInit() {
			byte[] TmpBuf = null;
			int Len;
			int len;
			TElSSHServer self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				self.DoDebug("Executing SSH2SendKexInit", SBDumper.TSBDumperMessageType2.mtMarker);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2SendKexInit", "");
			}
			Len = 5;
			FOutBuffer[Len] = SBSSHConstants.__Global.SSH2_MSG_KEXINIT;
			for (int i = 0, _end_ = SBSSHConstants.__Global.SSH2_SERVER_COOKIE_SIZE - 1; i <= _end_; i++) {
				// Each cookie byte is kept in FServerCookie as well as written to the packet.
				FServerCookie[i] = (byte)(SBRandom.__Global.SBRndGenerate(255u));
				FOutBuffer[Len+i+1] = FServerCookie[i];
			}
			try {
				TmpBuf = self.WriteKexAlgorithms();
				// Offset 22 is the type byte's offset 5 plus 17, so the code places the name-lists
				// after sixteen cookie bytes.
				len = Len + 17;
				// The lists are appended in a fixed order: kex, host key, cipher, MAC, compression
				// and language, with the CS list before the SC list for each of the last four; the
				// order of the name-lists is fixed by the message format.
				SBUtils.__Global.SBMove(TmpBuf, 0, FOutBuffer, len, TmpBuf != null ? TmpBuf.Length : 0);
				len += TmpBuf != null ? TmpBuf.Length : 0;
				TmpBuf = self.WriteServerHostKeyAlgorithms();
				SBUtils.__Global.SBMove(TmpBuf, 0, FOutBuffer, len, TmpBuf != null ? TmpBuf.Length : 0);
				len += TmpBuf != null ? TmpBuf.Length : 0;
				TmpBuf = self.WriteEncAlgorithmsCS();
				SBUtils.__Global.SBMove(TmpBuf, 0, FOutBuffer, len, TmpBuf != null ? TmpBuf.Length : 0);
				len += TmpBuf != null ? TmpBuf.Length : 0;
				TmpBuf = self.WriteEncAlgorithmsSC();
				SBUtils.__Global.SBMove(TmpBuf, 0, FOutBuffer, len, TmpBuf != null ? TmpBuf.Length : 0);
				len += TmpBuf != null ? TmpBuf.Length : 0;
				TmpBuf = self.WriteMACAlgorithmsCS();
				SBUtils.__Global.SBMove(TmpBuf, 0, FOutBuffer, len, TmpBuf != null ? TmpBuf.Length : 0);
				len += TmpBuf != null ? TmpBuf.Length : 0;
				TmpBuf = self.WriteMACAlgorithmsSC();
				SBUtils.__Global.SBMove(TmpBuf, 0, FOutBuffer, len, TmpBuf != null ? TmpBuf.Length : 0);
				len += TmpBuf != null ? TmpBuf.Length : 0;
				TmpBuf = self.WriteCompAlgorithmsCS();
				SBUtils.__Global.SBMove(TmpBuf, 0, FOutBuffer, len, TmpBuf != null ? TmpBuf.Length : 0);
				len += TmpBuf != null ? TmpBuf.Length : 0;
				TmpBuf = self.WriteCompAlgorithmsSC();
				SBUtils.__Global.SBMove(TmpBuf, 0, FOutBuffer, len, TmpBuf != null ? TmpBuf.Length : 0);
				len += TmpBuf != null ? TmpBuf.Length : 0;
				TmpBuf = self.WriteLanguagesCS();
				SBUtils.__Global.SBMove(TmpBuf, 0, FOutBuffer, len, TmpBuf != null ? TmpBuf.Length : 0);
				len += TmpBuf != null ? TmpBuf.Length : 0;
				TmpBuf = self.WriteLanguagesSC();
				SBUtils.__Global.SBMove(TmpBuf, 0, FOutBuffer, len, TmpBuf != null ? TmpBuf.Length : 0);
				len += TmpBuf != null ? TmpBuf.Length : 0;
				// These five zeros are the first_kex_packet_follows boolean (false) and the
				// reserved 32-bit field of the SSH KEXINIT format.
				FOutBuffer[len] = 0;
				FOutBuffer[len + 1] = 0;
				FOutBuffer[len + 2] = 0;
				FOutBuffer[len + 3] = 0;
				FOutBuffer[len + 4] = 0;
				// Converts the end offset into the payload length. Example: if the lists end at
				// offset 322, the zeros fill 322..326, len becomes 317, and len + 5 = 322 bytes
				// are sent from offset 5.
				len -= 5;
				// Keeps an exact copy of the sent payload, type byte included, in
				// FHandshakeParams.ServerKexInit.
				SBUtils.__Global.SetLength(ref FHandshakeParams.ServerKexInit, len + 5);
				SBUtils.__Global.SBMove(FOutBuffer, 5, FHandshakeParams.ServerKexInit, 0, len + 5);
				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone)
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2SendKexInit", "ServerKexInit: " + SBStrUtils.__Global.UTF8ToStr(FHandshakeParams.ServerKexInit) );
				self.SSH2SendOnTransportLayer(len + 5);
				// The flags are set only after a successful send, so an exception from the
				// transport leaves them unchanged.
				FAfterSendKexInit = true;
				FKexInitSent = true;
				FNegotiationInProgress = true;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TmpBuf);
			}
		}

		/// <summary>
		/// Does nothing unless the kex algorithm code is 4 or 5, and both key storages must be
		/// assigned. Any lookup failure reports error 103 and disconnects with KEY_EXCHANGE_FAILED.
		/// </summary>
		protected internal void SSH2InitiateKeyExchange() {
			TElSSHServer self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2InitiateKeyExchange", "");
			}
			if (FSSH2Params.KexAlgorithm == 4 || FSSH2Params.KexAlgorithm == 5) {
				if (self.KeyStorage == null || self.KexKeyStorage == null)
				{
					self.DoError(103);
					self.CloseByError(SBSSHConstants.__Global.SSH2_DISCONNECT_KEY_EXCHANGE_FAILED, "Key exchange failed");
					return;
				}
				int Index;
				SBSSHKeyStorage.TElSSHKey Key;
				byte[] PubHostKeyMod = null, KexData = null;
				try {
					// The host key is chosen by PublicKeyAlgorithm. An exception from the lookup
					// is rethrown only when DefaultExceptionHandler returns true; otherwise it is
					// turned into a disconnect.
					Index = self.FindKeyByAlgorithm(self.PublicKeyAlgorithm);
					Key = self.KeyStorage[Index];
				} catch (Exception E) {
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID)) {
						throw;
					}
					self.DoError(103);
					self.CloseByError(SBSSHConstants.__Global.SSH2_DISCONNECT_KEY_EXCHANGE_FAILED, "Key exchange failed");
					return;
				}
				try {
					FAuthKeyIndex = Index;
					PubHostKeyMod = self.GetKeyBlob(Key);
					// Code 4 needs a kex key of at least 1024 bits, and code 5 needs one of at
					// least 2048 bits.
					int PrefKeyLen = FSSH2Params.KexAlgorithm == 4 ? 1024 : 2048;
					Index = -1;
					for (int i = 0, _end_ = self.KexKeyStorage.Count - 1; i <= _end_; i++) {
						// Takes the first key with Algorithm 0 that is large enough, not the
						// largest. Example: with keys of 768 and 4096 bits under code 4, index 1
						// is chosen.
						if (self.KexKeyStorage[i].Algorithm == 0 && self.KexKeyStorage[i].Bits >= PrefKeyLen) {
							Index = i;
							break;
						}
					}
					if (Index == -1)
					{
						self.DoError(103);
						self.CloseByError(SBSSHConstants.__Global.SSH2_DISCONNECT_KEY_EXCHANGE_FAILED, "Key exchange failed");
						return;
					}
					FKexKeyIndex = Index;
					Key = self.KexKeyStorage[Index];
					KexData = self.GetKeyBlob(Key);
					// PubHostKey is the host key blob behind a 4-byte length prefix, so a 279-byte
					// blob gives 283 bytes.
					byte[] pubHostKeyLen = SBUtils.__Global.GetBytes32(PubHostKeyMod != null ? (uint) PubHostKeyMod.Length : 0);
					FHandshakeParams.PubHostKey = SBUtils.__Global.SBConcatArrays(pubHostKeyLen, PubHostKeyMod);
					SBUtils.__Global.ReleaseArray(ref pubHostKeyLen);
					// The finally block below releases both blobs after the send.
					self.SSH2SendKexRSAPubKey(PubHostKeyMod, KexData);
				} finally {
					SBUtils.__Global.ReleaseArray(ref PubHostKeyMod);
					SBUtils.__Global.ReleaseArray(ref KexData);
				}
			}
		}

		/// <summary>
		/// Sends a one-byte NEWKEYS payload. FNegotiationInProgress stays set here.
		/// </summary>
		protected internal void SSH2SendNewKeys() {
			TElSSHServer self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				self.DoDebug("Executing SSH2SendNewKeys", SBDumper.TSBDumperMessageType2.mtMarker);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2SendNewKeys", "");
			}
			FOutBuffer[5] = SBSSHConstants.__Global.SSH2_MSG_NEWKEYS;
			self.SSH2SendOnTransportLayer(1);
			FKexInitSent = false;
			FAfterSendKexInit = false;
		}

		/// <summary>
		/// Sends EXT_INFO with one server-sig-algs extension that lists public key algorithms 39
		/// and 40 when they are enabled.
		/// </summary>
		protected internal void SSH2SendExtensions() {
			TElSSHServer self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				self.DoDebug("Executing SSH2SendExtensions", SBDumper.TSBDumperMessageType2.mtMarker);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2SendExtensions", "");
			}

			string ext = "";
			if (self.get_PublicKeyAlgorithms(39)) {
				ext += SBSSHConstants.__Global.SSH2PublicStrings[39] + ",";			
			}

			if (self.get_PublicKeyAlgorithms(40)) {
				ext += SBSSHConstants.__Global.SSH2PublicStrings[40] + ",";			
			}

			// Drops the trailing comma. If neither algorithm is enabled, the value is an empty
			// string.
			if (ext.Length > 0)
				ext = SBStrUtils.__Global.StringSubstring(ext, 0, ext.Length - 1);

			// Extension:
			// string    extension name ("server-sig-algs")
			// string    supported signing algorithm names
			var blob = SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString("server-sig-algs"), false);
			blob = SBUtils.__Global.SBConcatArrays(blob, SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString(ext), false));

			int tmpLen = blob != null ? blob.Length : 0;
			
			FOutBuffer[5] = SBSSHConstants.__Global.SSH2_MSG_EXT_INFO;
			// number of extensions (4 bytes)
			FOutBuffer[6] = 0; FOutBuffer[7] = 0; FOutBuffer[8] = 0; FOutBuffer[9] = 1;
			SBUtils.__Global.SBMove(blob, 0, FOutBuffer, 10, tmpLen );

			self.SSH2SendOnTransportLayer(1 + 4 + tmpLen);
			FExtensionsSent = true;
		}

		/// <summary>
		/// Sends USERAUTH_FAILURE as the string AuthToCont followed by the partial-success boolean.
		/// </summary>
		protected internal void SSH2SendUserauthFailure(byte[] AuthToCont, bool Partial) {
			TElSSHServer self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				self.DoDebug("Executing SSH2SendUserauthFailure", SBDumper.TSBDumperMessageType2.mtMarker);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2SendUserauthFailure", "");
			}
			FOutBuffer[5] = SBSSHConstants.__Global.SSH2_MSG_USERAUTH_FAILURE;
			byte[] tmp1;
			byte[] b = SBSSHUtils.__Global.WriteString(AuthToCont, false);
			byte[] c = SBSSHUtils.__Global.WriteBoolean(Partial);
			tmp1 = SBUtils.__Global.SBConcatArrays(b, c);
			SBUtils.__Global.ReleaseArray(ref b);
			SBUtils.__Global.ReleaseArray(ref c);
			int Len = tmp1 != null ? tmp1.Length : 0;
			SBUtils.__Global.SBMove(tmp1, 0, FOutBuffer, 6, tmp1 != null ? tmp1.Length : 0);
			SBUtils.__Global.ReleaseArray(ref tmp1);
			// On a non-partial failure, clears the stored user name, password, key blob, algorithm
			// name and client identity, and resets the last method to -1. The payload has already
			// been copied, so clearing these fields does not change the message.
			if (!Partial) {
				SBUtils.__Global.SetLength(ref FUserName, 0);
				SBUtils.__Global.SetLength(ref FPassword, 0);
				SBUtils.__Global.SetLength(ref FSSH2UserauthAlgName, 0);
				SBUtils.__Global.SetLength(ref FSSH2UserauthKeyBlob, 0);
				SBUtils.__Global.SetLength(ref FClientUserName, 0);
				SBUtils.__Global.SetLength(ref FClientHostName, 0);
				FSSH2LastUserauthMethod = -1;
			}
			self.SSH2SendOnTransportLayer(1 + Len);
		}

		/// <summary>
		/// Sends USERAUTH_SUCCESS, first sending a banner when a handler is set and the banner
		/// stage is bssAfterSuccess, so the banner reaches the client ahead of SUCCESS.
		/// </summary>
		protected internal void SSH2SendUserauthSuccess() {
			TElSSHServer self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				self.DoDebug("Executing SSH2SendUserauthSuccess", SBDumper.TSBDumperMessageType2.mtMarker);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2SendUserauthSuccess", "");
			}
			if (FOnAuthBanner != null && FBannerSendStage == TSBSSHBannerSendStage.bssAfterSuccess) {
				self.SSH2SendUserauthBanner();
			}
			FOutBuffer[5] = SBSSHConstants.__Global.SSH2_MSG_USERAUTH_SUCCESS;
			// Authentication, active state and the connection service are set before the send, so
			// they are already in place when SSH2SendOnTransportLayer runs.
			FSSH2AuthenticationPassed = true;
			self.FActive = true;
			FActiveService = TSSHServerProtService.spsConn;
			self.SSH2SendOnTransportLayer(1);
			// Code 2 compression contexts are created only after SUCCESS has been handed to the
			// transport layer, matching the code 2 condition in SSH2ActualizeKeys.
			if (FSSH2Params.CompAlgorithmCS == 2 || FSSH2Params.CompAlgorithmSC == 2) {
				if (FZlibInitialized)
					self.FinalizeZlib();
				SBZlib.__Global.InitializeCompression(ref FSSH2CompressionCtx, FCompressionLevel);
				SBZlib.__Global.InitializeDecompression(ref FSSH2DecompressionCtx);
				FZlibInitialized = true;
			}
		}

		/// <summary>
		/// Sends USERAUTH_BANNER. The text defaults to empty and the language to "en-US", and
		/// FOnAuthBanner may replace both; it also receives the user name and the last method.
		/// </summary>
		protected internal void SSH2SendUserauthBanner() {
			TElSSHServer self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				self.DoDebug("Executing SSH2SendUserauthBanner", SBDumper.TSBDumperMessageType2.mtMarker);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2SendUserauthBanner", "");
			}
			string Banner = null;
			SBUtils.__Global.SetLength(ref Banner, 0);
			byte[] Lang = SBUtils.__Global.BytesOfString("en-US");
			if (FOnAuthBanner != null) {
				FOnAuthBanner(this, FUserName, FSSH2LastUserauthMethod, ref Banner, ref Lang);
			}
			// The banner text goes through EncodeString before being written as an SSH string,
			// followed by the language tag.
			byte[] enc = self.EncodeString(Banner);
			FOutBuffer[5] = SBSSHConstants.__Global.SSH2_MSG_USERAUTH_BANNER;
			byte[] b = SBSSHUtils.__Global.WriteString(enc, false);
			byte[] c = SBSSHUtils.__Global.WriteString(Lang, false);
			byte[] tmp = SBUtils.__Global.SBConcatArrays(b, c);
			SBUtils.__Global.ReleaseArray(ref b);
			SBUtils.__Global.ReleaseArray(ref c);
			SBUtils.__Global.ReleaseArray(ref Lang);
			SBUtils.__Global.ReleaseArray(ref enc);
			int Len = tmp != null ? tmp.Length : 0;
			SBUtils.__Global.SBMove(tmp, 0, FOutBuffer, 6, tmp != null ? tmp.Length : 0);
			SBUtils.__Global.ReleaseArray(ref tmp);
			self.SSH2SendOnTransportLayer(1 + Len);
		}

		/// <summary>
		/// Sends USERAUTH_PK_OK, echoing the algorithm name and key blob stored from the client's
		/// request.
		/// </summary>
		protected internal void SSH2SendUserauthPkOk() {
			TElSSHServer self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				self.DoDebug("Executing SSH2SendUserauthPKOK", SBDumper.TSBDumperMessageType2.mtMarker);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2SendUserauthPkOk", "");
			}
			FOutBuffer[5] = SBSSHConstants.__Global.SSH2_MSG_USERAUTH_PK_OK;
			byte[] tmp;
			byte[] b = SBSSHUtils.__Global.WriteString(FSSH2UserauthAlgName, false);
			byte[] c = SBSSHUtils.__Global.WriteString(FSSH2UserauthKeyBlob, false);
			tmp = SBUtils.__Global.SBConcatArrays(b, c);
			SBUtils.__Global.ReleaseArray(ref b);
			SBUtils.__Global.ReleaseArray(ref c);
			int Len = tmp != null ? tmp.Length : 0;
			SBUtils.__Global.SBMove(tmp, 0, FOutBuffer, 6, tmp != null ? tmp.Length : 0);
			SBUtils.__Global.ReleaseArray(ref tmp);
			self.SSH2SendOnTransportLayer(1 + Len);
		}

		protected internal void SSH2SendUserauthChangePwdReq() {
			TElSSHServer self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				self.DoDebug("Executing SSH2SendUserauthChangePwdReq", SBDumper.TSBDumperMessageType2.mtMarker);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2SendUserauthChangePwdReq", "");
			}
			FOutBuffer[5] = SBSSHConstants.__Global.SSH2_MSG_USERAUTH_PASSWD_CHANGEREQ;
			byte[] tmp;
			byte[] b = SBSSHUtils.__Global.WriteString(FChangePwdPrompt, false);
			// Four zero bytes form an empty language-tag string after the prompt.
			byte[] c = SBUtils.__Global.GetBytes32(0u);
			tmp = SBUtils.__Global.SBConcatArrays(b, c);
			SBUtils.__Global.ReleaseArray(ref b);
			SBUtils.__Global.ReleaseArray(ref c);
			int Len = tmp != null ? tmp.Length : 0;
			SBUtils.__Global.SBMove(tmp, 0, FOutBuffer, 6, tmp != null ? tmp.Length : 0);
			SBUtils.__Global.ReleaseArray(ref tmp);
			self.SSH2SendOnTransportLayer(1 + Len);
		}

		/// <summary>
		/// Data is appended raw, without a length prefix. A null Data sends only the type byte.
		/// </summary>
		protected internal void SSH2SendRequestSuccess(byte[] Data) {
			TElSSHServer self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2SendRequestSuccess", "");
			}
			FOutBuffer[5] = SBSSHConstants.__Global.SSH2_MSG_GLOBAL_REQUEST_SUCCESS;
			int Len = Data != null ? Data.Length : 0;
			SBUtils.__Global.SBMove(Data, 0, FOutBuffer, 6, Len);
			self.SSH2SendOnTransportLayer(1 + Len);
		}

		protected internal void SSH2SendRequestFailure() {
			TElSSHServer self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2SendRequestFailure", "");
			}
			FOutBuffer[5] = SBSSHConstants.__Global.SSH2_MSG_GLOBAL_REQUEST_FAILURE;
			self.SSH2SendOnTransportLayer(1);
		}

		/// <summary>
		/// Sends UNIMPLEMENTED carrying the 4-byte sequence number of the rejected packet, and
		/// writes no dump trace.
		/// </summary>
		protected internal void SSH2SendUnimplemented(uint SeqNum) {
			TElSSHServer self = this;
			FOutBuffer[5] = SBSSHConstants.__Global.SSH2_MSG_UNIMPLEMENTED;
			byte[] tmp = SBUtils.__Global.GetBytes32(SeqNum);
			int Len = tmp != null ? tmp.Length : 0;
			SBUtils.__Global.SBMove(tmp, 0, FOutBuffer, 6, Len);
			SBUtils.__Global.ReleaseArray(ref tmp);
			self.SSH2SendOnTransportLayer(1 + Len);
		}

		/// <summary>
		/// Sets D to A^B mod C by working modulo M = 4369·C, scaling, and dividing back. Example:
		/// A=2, B=5, C=7 gives M=30583 and 32 mod M = 32; 32·4369 = 139808, and 139808 mod 30583 =
		/// 17476; 17476 / 4369 = 4, which equals 32 mod 7.
		/// </summary>
		protected internal void SSH2KexDHPower(SBMath.TLInt A, SBMath.TLInt B, SBMath.TLInt C, ref SBMath.TLInt D) {
			TElSSHServer self = this;
			try {
				SBMath.TLInt M;
				SBMath.__Global.LCreate(out M);
				SBMath.TLInt DTmp;
				SBMath.__Global.LCreate(out DTmp);
				try {
					SBMath.__Global.LMultSh(C, 4369u, ref M);
					SBMath.__Global.LMModPower(A, B, M, ref DTmp, null, null, false);
					SBMath.__Global.LMultSh(DTmp, 4369u, ref D);
					SBMath.__Global.LMod(D, M, ref DTmp);
					// The quotient goes into D, and the remainder, which is zero here, overwrites
					// M before M is destroyed.
					SBMath.__Global.LDivSh(DTmp, 4369u, D, M);
					SBMath.__Global.LTrim(ref D);
				} finally {
					SBMath.__Global.LDestroy(ref M);
					SBMath.__Global.LDestroy(ref DTmp);
				}
			} catch (Exception E) {
				// When the handler returns false the exception is swallowed, and D holds whatever
				// was written before the failure.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID)) {
					throw;
				}
			}
		}

		/// <summary>
		/// Joins the names of enabled kex indices 0..28 in index order, drops the trailing comma,
		/// and returns the list as a length-prefixed SSH string. With nothing enabled, the result
		/// is an empty string.
		/// </summary>
		protected internal byte[] WriteKexAlgorithms() {
			byte[] Tmp = SBUtils.__Global.EmptyArray();
			for (int i = 0; i <= 28; i++) {
				if (FKexAlgorithms[i]) {
					byte[] a = Tmp;
					byte[] b = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2KexStrings[i]);
					// Each step appends the name and then a comma, so two names produce "x,y,"
					// before trimming.
					Tmp = SBUtils.__Global.SBConcatArrays(a, b, SBConstants.__Global.CommaByteArray);
					SBUtils.__Global.ReleaseArray(ref a);
					SBUtils.__Global.ReleaseArray(ref b);
				}
			}
			if ((Tmp != null ? Tmp.Length : 0) != 0)
				SBUtils.__Global.SetLength(ref Tmp, (Tmp != null ? Tmp.Length : 0) - 1);
			byte[] TmpStr = Tmp;
			Tmp = SBSSHUtils.__Global.WriteString(TmpStr, false);
			SBUtils.__Global.ReleaseArray(ref TmpStr);
			return Tmp;
		}

		protected internal byte[] WriteServerHostKeyAlgorithms() {
			TElSSHServer self = this;
			byte[] Tmp = SBUtils.__Global.EmptyArray();
			for (int i = 0; i <= 40; i++) {
				// A host key algorithm is advertised only when it is enabled and
				// PublicKeyAvailable confirms a usable key for it.
				if (FPublicKeyAlgorithms[i] && self.PublicKeyAvailable(i)) {
					byte[] a = Tmp;
					byte[] b = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2PublicStrings[i]);
					Tmp = SBUtils.__Global.SBConcatArrays(a, b, SBConstants.__Global.CommaByteArray);
					SBUtils.__Global.ReleaseArray(ref a);
					SBUtils.__Global.ReleaseArray(ref b);
				}
			}
			if ((Tmp != null ? Tmp.Length : 0) != 0)
				SBUtils.__Global.SetLength(ref Tmp, (Tmp != null ? Tmp.Length : 0) - 1);
			byte[] TmpStr = Tmp;
			Tmp = SBSSHUtils.__Global.WriteString(TmpStr, false);
			SBUtils.__Global.ReleaseArray(ref TmpStr);
			return Tmp;
		}
	}
}
#pragma warning restore 1591
