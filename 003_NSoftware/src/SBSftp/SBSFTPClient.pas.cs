/*
 * Handles the receiving side of an SFTP client session carried over an SSH tunnel channel, plus
 * sending bytes and firing status events. Incoming channel bytes are appended to FInBuffer and
 * AnalizeBuffer is run. ParseOnTransportLayer takes one packet whose first byte is the type code
 * and passes the rest to a parser for that type. ParseVersion checks the server's version against
 * the FVersions bit mask and reads the extensions it offers before opening the session.
 * ParseStatus, ParseHandle and ParseName match each reply to its pending request by id through
 * PopRequest. Results go out through events and, in synchronous mode, through the FLastSync*
 * fields and FSyncRequestComplete, which the Do* notifiers set after firing their events.
 */
using System;
namespace SBSftp {
	using SBSSHCommon;
	using SBBaseClasses;
	using SBStrUtils;
	using SBSftpCommon;
	using SBSSHUtils;
	using SBUtils;
	using SBSSHClient;
	using SBDumper;
	public partial class TElSftpClient : SBBaseClasses.TSBControlBase {
        /// <summary>
        /// Appends a received chunk at FInBufferIndex, which counts the valid bytes in FInBuffer,
        /// then runs AnalizeBuffer. The array grows only when the free space past the index is
        /// smaller than the chunk, and then only to exactly index plus chunk length.
        /// </summary>
        protected void HandleTunnelConnectionData(object Sender, System.Byte[] Buffer) {
        	TElSftpClient Self = this;
        	#region INLINED byte[] [of byte]
        	int BufferLen;
        	// A null chunk counts as zero bytes, so nothing is copied but the analysis still runs.
        	if (Buffer != null) {
        		BufferLen = ((System.Array) Buffer).Length;
        	}
        	else {
        		BufferLen = 0;
        	}
			#endregion
			int len =  BufferLen;
        	#region INLINED byte[] [of byte]
        	int InBufferLen;
        	if (FInBuffer != null) {
        		InBufferLen = ((System.Array) FInBuffer).Length;
        	}
        	else {
        		InBufferLen = 0;
        	}
			#endregion
        	// Example: FInBuffer length 100, index 90, and 20 bytes arrive. The free space is 10,
        	// which is less than 20, so the array is resized to 110, the data is copied to offset
        	// 90, and the index becomes 110.
        	if ((InBufferLen - FInBufferIndex) < len)
				SBUtils.__Global.SetLength(ref FInBuffer, FInBufferIndex + len);
			SBUtils.__Global.SBMove(Buffer, 0, FInBuffer, FInBufferIndex, len);
			FInBufferIndex += len;
			Self.AnalizeBuffer();
        }
        
        /// <summary>
        /// Extended-data chunks are not appended to FInBuffer. This only runs the analysis again
        /// over bytes already buffered.
        /// </summary>
        protected void HandleTunnelConnectionExtendedData(object Sender, System.Byte[] Buffer) {
        	TElSftpClient Self = this;
			
			Self.AnalizeBuffer();
		}
        
        /// <summary>
        /// Reports the closure as error 103 before DoCloseConnection, so OnError fires before
        /// OnCloseConnection.
        /// </summary>
        protected void HandleTunnelConnectionClose(object Sender, SBSSHCommon.TSSHCloseType CloseType) {
        	TElSftpClient Self = this;
        	Self.DoError(103, "Connection closed by lower level protocol");
        	Self.DoCloseConnection();
        }
        
        /// <summary>
        /// Same order as a close, with error code 102: the error event first, then the close
        /// notifications.
        /// </summary>
        protected void HandleTunnelConnectionError(object Sender, int Error) {
        	TElSftpClient Self = this;
        	Self.DoError(102, "Tunnel Error");
        	Self.DoCloseConnection();
        }

		/// <summary>
		/// Passes the byte range straight to the tunnel connection with no buffering on this side.
		/// </summary>
		protected void DoSend(byte[] Buffer, int StartIndex, int Size) {
			FTunnelConnection.SendData(Buffer, StartIndex, Size);
		}
		
		/// <summary>
		/// Sends two separate byte ranges in one call, so a caller can pass, for example, a header
		/// and a payload without first joining them into one array.
		/// </summary>
		protected void DoSend(byte[] Buffer1, int StartIndex1, int Size1, byte[] Buffer2, int StartIndex2, int Size2) {
			FTunnelConnection.SendData(Buffer1, StartIndex1, Size1, Buffer2, StartIndex2, Size2);
		}

		/// <summary>
		/// Marks the session active. OnOpenConnection fires only in asynchronous mode. In
		/// synchronous mode the last error and comment are cleared and the pending request is
		/// completed instead. Copying FSyncRequest into FSyncRequestComplete is the completion
		/// signal that every notifier in this class uses.
		/// </summary>
		protected void DoOpenConnection() {
			TElSftpClient Self = this;
			
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "DoOpenConnection", "SFTP conversation started");
			
			FActive = true;
			if ((FOnOpenConnection != null) && (!FSynchronousMode))
				FOnOpenConnection(this);
			if (Self.SynchronousMode) {
				FLastSyncError = 0;
				FLastSyncComment = "";
				FSyncRequestComplete = FSyncRequest;
			}
		}

		/// <summary>
		/// Fires OnOpenFile. In synchronous mode it also stores the handle. SBCopy is needed
		/// because ParseHandle releases its Handle array in a finally block right after this call
		/// returns.
		/// </summary>
		protected void DoOpenFile(byte[] Handle) {
			TElSftpClient Self = this;
			if (FOnOpenFile != null)
				FOnOpenFile(this, Handle);
			if (Self.SynchronousMode) {
				FLastSyncError = 0;
				FLastSyncComment = "";
				FSyncRequestComplete = FSyncRequest;
				FLastSyncHandle = SBStrUtils.__Global.SBCopy(Handle);
			}
		}
		
		/// <summary>
		/// Logs the error, fires OnError, and in synchronous mode records the code and comment as
		/// the result of the pending request.
		/// </summary>
		protected void DoError(int ErrorCode, string Comment) {
			TElSftpClient Self = this;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "DoError", "Reporting error: code=" + SBStrUtils.__Global.IntToStr(ErrorCode) + ", comment=" + Comment);
			if (FOnError != null)
				FOnError(this, ErrorCode, Comment);
			
			#region INLINED set([TSftpRequest.sftpChangeDir,TSftpRequest.sftpRealPath])
			bool IsChangeDir = FSyncRequest == TSftpRequest.sftpChangeDir;
			bool IsRealPath = FSyncRequest == TSftpRequest.sftpRealPath;
			#endregion
			// Completion is skipped for change-dir and real-path requests, and for a remove while
			// FRemovalManager exists, so those stay pending here. For example, a name reply
			// completes them, because ParseName sets FSyncRequestComplete itself. Example:
			// synchronous mode, request sftpRemove, removal manager present: the event fires but
			// no sync fields change.
			if ((Self.SynchronousMode) && (!(IsChangeDir || IsRealPath)) && ((FSyncRequest != TSftpRequest.sftpRemove) || (FRemovalManager == null))) {
				FLastSyncError = ErrorCode;
				FLastSyncComment = Comment;
				FSyncRequestComplete = FSyncRequest;
			}
		}
		
		/// <summary>
		/// Mirror of DoError for success. It uses the same skip rules, records error 0 and keeps
		/// the server's comment as FLastSyncComment.
		/// </summary>
		protected void DoSuccess(string Comment) {
			TElSftpClient Self = this;
			if (FOnSuccess != null)
				FOnSuccess(this, Comment);
			
			#region INLINED set([TSftpRequest.sftpChangeDir,TSftpRequest.sftpRealPath])
			bool IsChangeDir = FSyncRequest == TSftpRequest.sftpChangeDir;
			bool IsRealPath = FSyncRequest == TSftpRequest.sftpRealPath;
			#endregion
			if ((Self.SynchronousMode) && (!(IsChangeDir || IsRealPath)) && ((FSyncRequest != TSftpRequest.sftpRemove) || (FRemovalManager == null))) {
				FLastSyncError = 0;
				FLastSyncComment = Comment;
				FSyncRequestComplete = FSyncRequest;
			}
		}
		
		/// <summary>
		/// Clears FActive, fires OnCloseConnection, and drops all transfer managers through
		/// ClearTransfers. In synchronous mode it then completes any outstanding request with error
		/// 0 instead of leaving it pending.
		/// </summary>
		protected void DoCloseConnection() {
			TElSftpClient Self = this;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "DoCloseConnection", "SFTP conversation completed");
			
			FActive = false;
			if (FOnCloseConnection != null)
				FOnCloseConnection(this);
			Self.ClearTransfers();
			if (Self.SynchronousMode) {
				FLastSyncError = 0;
				FLastSyncComment = "";
				FSyncRequestComplete = FSyncRequest;
			}
		}

		/// <summary>
		/// P holds one packet of Size bytes, and byte 0 is the type code. Body is a copy of the
		/// remaining Size-1 bytes, and each parser receives Body together with Size-1. Example: a
		/// 13-byte packet of type 101 gives ParseStatus a 12-byte body. Types not listed in the
		/// switch are silently ignored. Body is always released in the finally block.
		/// </summary>
		protected void ParseOnTransportLayer(System.Byte[] P, int Size) {
			TElSftpClient Self = this;
			byte Code;
			System.Byte[] Body = null;
			try {
				Code = P[0];
				if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "ParseOnTransportLayer", "Received packet: " + SBStrUtils.__Global.IntToStr(Code) + " of " + SBStrUtils.__Global.IntToStr(Size) + " bytes");
				SBUtils.__Global.SetLength(ref Body, Size - 1);
				SBUtils.__Global.SBMove(P, 1, Body, 0, Size - 1);
				switch(Code) {
					case 2:
						Self.ParseVersion(Body, Size - 1);
						// FSelectedVersion stays 1 unless a version handler in ParseVersion chose
						// a value allowed by FVersions. Any other value sends a version-select
						// extension command. FVersion and FSFTPVersion change only if that command
						// reports success.
						if (FSelectedVersion != 1) {
							TElSftpVersionSelectExtension VersionSelectExtension = new TElSftpVersionSelectExtension();
							try {
								VersionSelectExtension.Version = FSelectedVersion;
								VersionSelectExtension.SaveToBuffer();
								if (Self.ExtensionCmd(SBUtils.__Global.StringOfBytes(VersionSelectExtension.ExtType), VersionSelectExtension.ExtData)) {
									FVersion = VersionSelectExtension.Version;
									FSFTPVersion = (uint) VersionSelectExtension.VersionInt;
								}
							}
							finally {
								// FreeAndNil takes an object by reference, so the typed local goes
								// through an object temporary and is assigned back. The same
								// pattern is used at every FreeAndNil call in this class.
								object __temp_object_13 = VersionSelectExtension;
								SBUtils.__Global.FreeAndNil(ref __temp_object_13);
								VersionSelectExtension = (TElSftpVersionSelectExtension) __temp_object_13;
							}
						}
						break;
					case 101:
					{
						Self.ParseStatus(Body, Size - 1);
						break;
					}
					case 102:
					{
						Self.ParseHandle(Body, Size - 1);
						break;
					}
					case 103:
					{
						Self.ParseData(Body, Size - 1);
						break;
					}
					case 104:
					{
						Self.ParseName(Body, Size - 1);
						break;
					}
					case 105:
					{
						Self.ParseAttrs(Body, Size - 1);
						break;
					}
					case 201:
					{
						Self.ParseExtendedReply(Body, Size - 1);
						break;
					}
				}
			}
			finally {
				SBUtils.__Global.ReleaseArray(ref Body);
			}
		}
		
		/// <summary>
		/// Reads the server's 4-byte version number, checks it against the enabled bits in
		/// FVersions, and parses the extension pairs that follow. It then sets per-server flags
		/// from the SSH server's software name. The connection opens only if version checking
		/// reached the end of the method. A rejected version returns early through RejectVersion or
		/// the error path.
		/// </summary>
		protected void ParseVersion(System.Byte[] P, int Size) {
			TElSftpClient Self = this;
			TElSftpNewlineExtension Newline;
			TElSftpSupportedExtension Sup;
			TElSftpVersionsExtension VersionsExt;
			TElSftpFilenameCharsetExtension FilenameCharsetExt;
			TElSftpFilenameTranslationExtension FilenameTranslateExt;
			TElSftpVendorIDExtension VendorIDExt;
			int i;
			System.Byte[] ExtensionType = null;
			System.Byte[] ExtensionData = null;
				
			string ServerName;
			string VersionList;
			try {
				if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)) {
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "ParseVersion", "");
					VersionList = "";
					// Bit n of FVersions enables version n: 0x01 is v0 and 0x40 is v6. This list
					// is built only for the debug log.
					if ((0x01 & FVersions) == 0x01) VersionList = VersionList + "v0 ";
					if ((0x02 & FVersions) == 0x02) VersionList = VersionList + "v1 ";
					if ((0x04 & FVersions) == 0x04) VersionList = VersionList + "v2 ";
					if ((0x08 & FVersions) == 0x08) VersionList = VersionList + "v3 ";
					if ((0x10 & FVersions) == 0x10) VersionList = VersionList + "v4 ";
					if ((0x20 & FVersions) == 0x20) VersionList = VersionList + "v5 ";
					if ((0x40 & FVersions) == 0x40) VersionList = VersionList + "v6 ";
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "ParseVersion", "We are configured to support the following versions: " + VersionList);
				}

				try {
					FSFTPVersion = SBSSHUtils.__Global.ReadLength(P, 0, Size);
					if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "ParseVersion", "Version ID provided by the server: " + SBStrUtils.__Global.IntToStr(FSFTPVersion));
					// A server version whose bit is enabled sets FVersion to a bit value. Versions
					// 0, 1 and 2 all map to 4, while 3 to 6 map to their own bit. Example: server
					// version 3 with 0x08 enabled gives FVersion 8; with 0x08 disabled,
					// RejectVersion is called and parsing stops.
					switch(FSFTPVersion) {
						case 0:
						case 1:
						{
							if ((0x02 & FVersions) == 0x02)
								FVersion = 4;
							else {
								Self.RejectVersion();
								return;
							}
							break;
						}
						case 2:
						{
							if ((0x04 & FVersions) == 0x04)
								FVersion = 4;
							else {
								Self.RejectVersion();
								return;
							}
							break;
						}
						case 3:
						{
							if ((0x08 & FVersions) == 0x08)
								FVersion = 8;
							else {
								Self.RejectVersion();
								return;
							}
							break;
						}
						case 4:
						{
							if ((0x10 & FVersions) == 0x10)
								FVersion = 16;
							else {
								Self.RejectVersion();
								return;
							}
							break;
						}
						case 5:
						{
							if ((0x20 & FVersions) == 0x20)
								FVersion = 32;
							else {
								Self.RejectVersion();
								return;
							}
							break;
						}
						case 6:
						{
							if ((0x40 & FVersions) == 0x40)
								FVersion = 64;
							else {
								Self.RejectVersion();
								return;
							}
							break;
						}
						// A version above 6 is fatal: error 100, the close notifications, then the
						// tunnel channel is closed.
						default:
						{
							Self.DoError(100, "Unsupported Protocol Version");
							Self.DoCloseConnection();
							FTunnelConnection.Close(false);
							return;
						}
					}
					// UTF-8 is switched off for version 3 and below unless FUseUTF8OnV3 is set.
					// Version 4 and above start with "utf8" as the filename charset, which a
					// charset extension below may replace.
					if ((FSFTPVersion <= 3) && (!FUseUTF8OnV3))
						FUseUTF8 = false;
					if (FSFTPVersion > 3)
						FExtendedProperties.FilenameCharset = "utf8";
					// Extensions start after the 4-byte version. Each entry is two length-prefixed
					// strings, the name then the data, and i moves forward by 4 plus each length.
					// Example: Size 30, a 10-byte name and 8-byte data move i from 4 to 18 to 30,
					// and the loop ends because no more than 4 bytes remain.
					i = 4;
					while (Size - i > 4) {
						ExtensionType = SBSSHUtils.__Global.ReadBuffer(P, i, Size);
						i += 4 + ((ExtensionType != null) ? ExtensionType.Length : 0);
						ExtensionData = SBSSHUtils.__Global.ReadBuffer(P, i, Size);
						i += 4 + ((ExtensionData != null) ? ExtensionData.Length : 0);
						// The newline extension is accepted under either of two names. A loaded
						// object is published in FExtendedProperties, sets FNewLineConvention and
						// is kept in FSFTPExt. If LoadFromBuffer returns false or throws, the
						// object is freed.
						if (SBUtils.__Global.CompareContent(ExtensionType, SBSftpCommon.__Global.SSH_EXT_NEWLINE) || SBUtils.__Global.CompareContent(ExtensionType, SBSftpCommon.__Global.SSH_EXT_NEWLINE_VANDYKE)) {
							Newline = new TElSftpNewlineExtension();
							Newline.ExtType = ExtensionType;
							Newline.ExtData = ExtensionData;
							try {
								if (Newline.LoadFromBuffer()) {
									FExtendedProperties.NewlineExtension = Newline;
									FExtendedProperties.NewlineAvailable = true;
									FNewLineConvention = Newline.Newline;
									FSFTPExt.Add(Newline);
								}
								else {
									object __temp_object_14 = Newline;
									SBUtils.__Global.FreeAndNil(ref __temp_object_14);
									Newline = (TElSftpNewlineExtension) __temp_object_14;
								}
							}
							catch (Exception E) {
								// The exception is rethrown only when DefaultExceptionHandler
								// returns true. Otherwise it is swallowed, and the unusable
								// extension object is freed so parsing continues with the next
								// entry.
								if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID)) {
									throw;
								}

								object __temp_object_15 = Newline;
								SBUtils.__Global.FreeAndNil(ref __temp_object_15);
								Newline = (TElSftpNewlineExtension) __temp_object_15;
							}
						}
						else
							if (SBUtils.__Global.CompareContent(ExtensionType, SBSftpCommon.__Global.SSH_EXT_SUPPORTED2) || SBUtils.__Global.CompareContent(ExtensionType, SBSftpCommon.__Global.SSH_EXT_SUPPORTED)) {
							Sup = new TElSftpSupportedExtension();
							Sup.ExtType = ExtensionType;
							Sup.ExtData = ExtensionData;
							try {
								if (Sup.LoadFromBuffer()) {
									FExtendedProperties.SupportedExtension = Sup;
									FExtendedProperties.SupportedAvailable = true;
									FSFTPExt.Add(Sup);
								}
								else {
									object __temp_object_16 = Sup;
									SBUtils.__Global.FreeAndNil(ref __temp_object_16);
									Sup = (TElSftpSupportedExtension) __temp_object_16;
								}
							}
							catch (Exception E2) {
								if (SBBaseClasses.__Global.DefaultExceptionHandler(E2, Self.InternalObjectID)) {
									throw;
								}

								object __temp_object_17 = Sup;
								SBUtils.__Global.FreeAndNil(ref __temp_object_17);
								Sup = (TElSftpSupportedExtension) __temp_object_17;
							}
						}
						else
							if (SBUtils.__Global.CompareContent(ExtensionType, SBSftpCommon.__Global.SSH_EXT_VERSIONS)) {
							VersionsExt = new TElSftpVersionsExtension();
							VersionsExt.ExtType = ExtensionType;
							VersionsExt.ExtData = ExtensionData;
							try {
								if (VersionsExt.LoadFromBuffer()) {
									FExtendedProperties.VersionsExtension = VersionsExt;
									FExtendedProperties.VersionsAvailable = true;
									FSFTPExt.Add(VersionsExt);
								}
								else {
									object __temp_object_18 = VersionsExt;
									SBUtils.__Global.FreeAndNil(ref __temp_object_18);
									VersionsExt = (TElSftpVersionsExtension) __temp_object_18;
								}
							}
							catch (Exception E3) {
								if (SBBaseClasses.__Global.DefaultExceptionHandler(E3, Self.InternalObjectID)) {
									throw;
								}

								object __temp_object_19 = VersionsExt;
								SBUtils.__Global.FreeAndNil(ref __temp_object_19);
								VersionsExt = (TElSftpVersionsExtension) __temp_object_19;
							}
							// The handler chooses from the server's list, starting from 1. If the
							// choice shares no bit with FVersions, it falls back to 1, which
							// ParseOnTransportLayer treats as no switch. This check uses
							// VersionsAvailable, so it also runs after a failed load if an earlier
							// entry had set that flag.
							if (FExtendedProperties.VersionsAvailable && (FOnVersionSelect != null)) {
								FSelectedVersion = 1;
								FOnVersionSelect(this, VersionsExt.Versions, ref FSelectedVersion);
								if ((FVersions & FSelectedVersion) == 0)
									FSelectedVersion = 1;
							}
						}
						else
							if (SBUtils.__Global.CompareContent(ExtensionType, SBSftpCommon.__Global.SSH_EXT_FILENAME_CHARSET)) {
							FilenameCharsetExt = new TElSftpFilenameCharsetExtension();
							try {
								FilenameCharsetExt.ExtType = ExtensionType;
								FilenameCharsetExt.ExtData = ExtensionData;
								if (FilenameCharsetExt.LoadFromBuffer() && (FSFTPVersion > 5)) {
									if (!FUseUTF8)
										FExtendedProperties.FilenameCharset = FilenameCharsetExt.Charset;
									FilenameTranslateExt = new TElSftpFilenameTranslationExtension();
									FilenameTranslateExt.DoTranslate = FUseUTF8;
									FilenameTranslateExt.SaveToBuffer();
									try {
										Self.ExtensionCmd(SBUtils.__Global.StringOfBytes(FilenameTranslateExt.ExtType), FilenameTranslateExt.ExtData);
									}
									finally {
										object __temp_object_21 = FilenameTranslateExt;
										SBUtils.__Global.FreeAndNil(ref __temp_object_21);
										FilenameTranslateExt = (TElSftpFilenameTranslationExtension) __temp_object_21;
									}
								}
							}
							finally {
								object __temp_object_22 = FilenameCharsetExt;
								SBUtils.__Global.FreeAndNil(ref __temp_object_22);
								FilenameCharsetExt = (TElSftpFilenameCharsetExtension) __temp_object_22;
							}
						}
						else
							if (SBUtils.__Global.CompareContent(ExtensionType, SBSftpCommon.__Global.SSH_EXT_VENDOR_ID)) {
							// The vendor-id extension is given the client's string decoding
							// settings before loading. Unlike the others, its LoadFromBuffer call
							// is not wrapped in a try block, so an exception reaches the outer
							// handler.
							VendorIDExt = new TElSftpVendorIDExtension();
							VendorIDExt.UseUTF8 = FUseUTF8;
							VendorIDExt.RemoteCharset = FRemoteCharset;
							VendorIDExt.CustomEncoding = FCustomEncoding;
							VendorIDExt.ExtType = ExtensionType;
							VendorIDExt.ExtData = ExtensionData;
							if (VendorIDExt.LoadFromBuffer()) {
								FExtendedProperties.VendorIDExtension = VendorIDExt;
								FExtendedProperties.VendorIDAvailable = true;
								FSFTPExt.Add(VendorIDExt);
							}
							else {
								object __temp_object_23 = VendorIDExt;
								SBUtils.__Global.FreeAndNil(ref __temp_object_23);
								VendorIDExt = (TElSftpVendorIDExtension) __temp_object_23;
							}
						}
						// Runs once for each extension entry, not once after the loop. A packet
						// with no extensions never reaches it. It fills an empty or null filename
						// charset with "utf8" when UTF-8 is in use.
						string CharsetName;
						#region INLINED string
						if (FExtendedProperties.FilenameCharset != null) {
							CharsetName =  FExtendedProperties.FilenameCharset;
						}
						else {
							CharsetName =  "";
						}
						#endregion
						int CharsetLength;
						#region INLINED length(string)
						if ((object)CharsetName != null) {
							CharsetLength = CharsetName.Length;
						}
						else {
							CharsetLength = 0;
						}
						#endregion
						if ((CharsetLength == 0) && FUseUTF8)
							FExtendedProperties.FilenameCharset = "utf8";
					}
				}
				catch (Exception E4) {
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E4, Self.InternalObjectID)) {
						throw;
					}

					Self.DoError(101, "Invalid Packet");
					Self.DoCloseConnection();
					FTunnelConnection.Close(false);
					return;
				}
				// Runs after the extension loop because the newline extension may have changed
				// FNewLineConvention.
				Self.AdjustServerNewLineConvention();
				// Only when the tunnel's SSH class is an SSH client: its server software name is
				// matched against fixed substrings, or exact strings for two flags, to set one
				// flag per recognised server software.
				if (Self.FTunnelConnection.Tunnel.TunnelList.SSHClass is TElSSHClient) {
					ServerName = (Self.FTunnelConnection.Tunnel.TunnelList.SSHClass as TElSSHClient).ServerSoftwareName;
					FOpenSSHServer = SBStrUtils.__Global.StringIndexOf(ServerName, "OpenSSH") >= 0;
					FFSecureServer = SBStrUtils.__Global.StringIndexOf(ServerName, "F-Secure") >= 0;
					FWSFTPServer5OrHigher = (SBStrUtils.__Global.StringIndexOf(ServerName, "WS_FTP-SSH_1.0") >= 0) || (SBStrUtils.__Global.StringIndexOf(ServerName, "WS_FTP-SSH_6") >= 0) || (SBStrUtils.__Global.StringIndexOf(ServerName, "WS_FTP-SSH_7") >= 0);
					FSSHDServer = SBUtils.__Global.CompareStr("SSHD", ServerName) == 0;
					FWinSSHDServer = SBUtils.__Global.CompareStr("WinSSHD", ServerName) == 0;
					FSshlibGlobalscapeServer = (SBStrUtils.__Global.StringIndexOf(ServerName, "sshlib Globalscape") >= 0) || (SBStrUtils.__Global.StringIndexOf(ServerName, "sshlib GlobalSCAPE") >= 0);
					FPlainSshlibServer = (SBStrUtils.__Global.StringIndexOf(ServerName, " sshlib") >= 0);
					FTitanMFTServer = (SBStrUtils.__Global.StringIndexOf(ServerName, "sshlibSrSshServer") >= 0);
					FModSftpServer = (SBStrUtils.__Global.StringIndexOf(ServerName, "mod_sftp/0.9") >= 0);
					FChaseHPServer = (SBStrUtils.__Global.StringIndexOf(ServerName, "OpenSSH_6.2p2+sftpfilecontrol-v1.3") >= 0);
					FMaverickServer = (SBStrUtils.__Global.StringIndexOf(ServerName, "Maverick_SSHD") >= 0);
					FCrushFTPSSHDServer = (SBStrUtils.__Global.StringIndexOf(ServerName, "CrushFTPSSHD") >= 0);
					FGoAnywhere6Server = (SBStrUtils.__Global.StringIndexOf(ServerName, "GoAnywhere6.") >= 0);
				}
				// A server version of 0 gets past the version switch but ends here with error 100
				// instead of opening the session.
				if ((FSFTPVersion > 0) && (FSFTPVersion <= 6))
					Self.DoOpenConnection();
				else {
					Self.DoError(100, "Unsupported Protocol Version");
					Self.DoCloseConnection();
				}
			}
			finally {
				// Both arrays hold the last entry read and are released however the method exits,
				// including early returns.
				SBUtils.__Global.ReleaseArray(ref ExtensionType);
				SBUtils.__Global.ReleaseArray(ref ExtensionData);
			}
		}
		
		/// <summary>
		/// Reads the request id, the server status code and, only if more than 8 bytes are present,
		/// a message string. Note that status holds the kind of the matched request (Info.Request),
		/// not the server's status code. Replies whose id has no pending request are dropped.
		/// </summary>
		protected void ParseStatus(System.Byte[] P, int Size) {
			TElSftpClient Self = this;
			uint id;
			int status;
			uint StatusCode;
			System.Byte[] Message = null;
			string Comment;
			TSBSftpRequestInfo Info = null;
			int Index = 0;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "ParseStatus", "");
			
			try {
				id = SBSSHUtils.__Global.ReadLength(P, 0, Size);
				StatusCode = SBSSHUtils.__Global.ReadLength(P, 4, Size);
				if (Size > 8)
					Message = SBSSHUtils.__Global.ReadBuffer(P, 8, Size);
			}
			catch (Exception E) {
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID)) {
					throw;
				}

				Self.DoError(101, "Invalid Packet");
				Self.DoCloseConnection();
				FTunnelConnection.Close(false);
				return;
			}
			// PopRequest removes the entry matching the id. Only its request kind is needed, so
			// the info object is freed right after it is read.
			Self.PopRequest(id, out Info);
			if (Info == null)
				return;
			status = (int) Info.Request;
			object __temp_object_24 = Info;
			SBUtils.__Global.FreeAndNil(ref __temp_object_24);
			Info = (TSBSftpRequestInfo) __temp_object_24;
			Comment = Self.DecodeString(Message);
			SBUtils.__Global.ReleaseArray(ref Message);
			// For kind 13, an active removal manager takes the status, and no error or success
			// event fires here. A failure under oehStopOnFailure terminates and frees the manager.
			// Any other result is forwarded to the manager.
			if ((status == 13) && (FRemovalManager != null)) {
				if ((StatusCode != 0) && (FOperationErrorHandling == SBTypes.TSBOperationErrorHandling.oehStopOnFailure)) {
					FRemovalManager.Terminate();
					object __temp_object_25 = FRemovalManager;
					SBUtils.__Global.FreeAndNil(ref __temp_object_25);
					FRemovalManager = (TElSftpRemovalManager) __temp_object_25;
				}
				else
					FRemovalManager.ProcessStatus(id, (int) StatusCode, Comment);
				return;
			}
			// For kind 5, the first transfer manager that claims the id handles the status. After
			// that, if FLastSyncError is 0 or 1, the status is reported as success. Example:
			// StatusCode 1 with FLastSyncError 0 becomes 0 before the events below.
			if (status == 5) {
				for (Index = 0; Index < FTransfers.Count; Index++) {
					if ((FTransfers[Index] as TElSftpTransferManager).ProcessStatus(id, (int) StatusCode, Comment)) {
						#region INLINED set([0,1])
						bool NoError = FLastSyncError == 0;
						bool NoData = FLastSyncError == 1;
						#endregion
						if ((NoError || NoData))
							StatusCode = 0;
						break;
					}
				}
			}
			#region INLINED set([5,6])
			bool IsRead = status == 5;
			bool IsWrite = status == 6;
			#endregion
			// With FSBB3Compatible set, kinds 5 and 6 produce no event. Every other case reports a
			// nonzero server code through DoError, using that code as the error code, and code 0
			// through DoSuccess.
			if (!(IsRead || IsWrite) || !FSBB3Compatible) {
				if (StatusCode != 0)
					Self.DoError(0 + (int) StatusCode, Comment);
				else
					Self.DoSuccess(Comment);
			}
			// Kind 6 goes to the transfer managers after the event is fired, the opposite order
			// from kind 5. The first manager that claims the id stops the search.
			if (status == 6) {
				for (Index = 0; Index < FTransfers.Count; Index++) {
					if ((FTransfers[Index] as TElSftpTransferManager).ProcessStatus(id, (int) StatusCode, Comment))
						break;
				}
			}
			// For kind 3, a status reply still removes one queued open-flags entry, as a handle
			// reply does in ParseHandle. Index is only reused here to receive the flags.
			if (status == 3)
				Self.PopOpenRequest(ref Index);
		}
		
		/// <summary>
		/// Reads the request id and the handle string. It pops and frees the matching request
		/// without checking its kind, then pops the flags of the oldest queued open request. The
		/// handle is reported through DoOpenFile, which copies it before the finally block releases
		/// it.
		/// </summary>
		protected void ParseHandle(System.Byte[] P, int Size) {
			TElSftpClient Self = this;
			uint id;
			System.Byte[] Handle = null;
			TSBSftpRequestInfo Info = null;
			int OpenFlags = 0;
			try {
				if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "ParseHandle", "");
				try {
					id = SBSSHUtils.__Global.ReadLength(P, 0, Size);
					Handle = SBSSHUtils.__Global.ReadBuffer(P, 4, Size);
				}
				catch (Exception E) {
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID)) {
						throw;
					}

					Self.DoError(101, "Invalid Packet");
					Self.DoCloseConnection();
					FTunnelConnection.Close(false);
					return;
				}
				Self.PopRequest(id, out Info);
				object __temp_object_26 = Info;
				SBUtils.__Global.FreeAndNil(ref __temp_object_26);
				Info = (TSBSftpRequestInfo) __temp_object_26;
				Self.PopOpenRequest(ref OpenFlags);
				// Open flag bit 64 causes the handle to be recorded with AddTextHandleToList.
				if ((OpenFlags & 64) == 64)
					Self.AddTextHandleToList(Handle);
				Self.DoOpenFile(Handle);
			}
			finally {
				SBUtils.__Global.ReleaseArray(ref Handle);
			}
		}
		
		/// <summary>
		/// Reads the request id and an entry count, builds one file info per entry, then sends them
		/// to the event for the kind of request that was matched.
		/// </summary>
		protected void ParseName(System.Byte[] P, int Size) {
			TElSftpClient Self = this;
			uint id;
			uint count;
			TElSftpFileInfo[] Infos = null;
			System.Byte[] Filename = null;
			System.Byte[] Attributes = null;
			int j;
			int bs;
			int k;
			try {
				if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "ParseName", "");
				j = 0;
				count = 0;
				try {
					id = SBSSHUtils.__Global.ReadLength(P, 0, Size);
					count = SBSSHUtils.__Global.ReadLength(P, 4, Size);
					// Each entry needs at least a 4-byte filename length, so a count above
					// (Size-8)/4 cannot fit and ends the session. Example: Size 48 allows at most
					// 10 entries.
					if (count > (uint) ((Size - 8) / 4)) {
						count = 0;
						Self.DoError(101, "Invalid Packet");
						Self.DoCloseConnection();
						FTunnelConnection.Close(false);
						return;
					}
					// All info objects are created before any parsing, so the error path can free
					// every one of them by count.
					Infos = new TElSftpFileInfo[(int) count];
					for (k = 0; k <= ((int) (count) - 1); k++) {
						Infos[k] = new TElSftpFileInfo();
					}
					j += 8;
					// Per entry: the filename, then, for versions below 4 only, the long name,
					// then the attributes. j moves forward by 4 plus each string length.
					for (k = 0; k <= ((int) (count) - 1); k++) {
						Filename = SBSSHUtils.__Global.ReadBuffer(P, j, Size);
						#region INLINED byte[] [of byte]
						int NameLen;
						if (Filename != null) {
							NameLen = ((System.Array) Filename).Length;
						}
						else {
							NameLen = 0;
						}
						#endregion
						bs = NameLen;
						Infos[k].Name = Self.DecodeString(Filename);
						j += bs + 4;
						if (FSFTPVersion < 4) {
							Filename = SBSSHUtils.__Global.ReadBuffer(P, j, Size);
							#region INLINED byte[] [of byte]
							int LongNameLen;
							if (Filename != null) {
								LongNameLen = ((System.Array) Filename).Length;
							}
							else {
								LongNameLen = 0;
							}
							#endregion
							bs = LongNameLen;
							Infos[k].LongName = Self.DecodeString(Filename);
							j += bs + 4;
						}
						// The attribute parser gets everything from j to the end of the packet.
						// The number of bytes it returns advances j to the next entry.
						SBUtils.__Global.SetLength(ref Attributes, Size - j);
						SBUtils.__Global.SBMove(P, j, Attributes, 0, Size - j);
						int AttrSize = Self.ParseFileAttributes(Attributes, Size, Infos[k].Attributes);
						j += AttrSize;
					}
				}
				catch (Exception E) {
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID)) {
						throw;
					}

					Self.DoError(101, "Invalid Packet");
					Self.DoCloseConnection();
					FTunnelConnection.Close(false);
					for (k = 0; k <= ((int) (count) - 1); k++) {
						Infos[k].Free();
					}
					return;
				}
				TSBSftpRequestInfo Info;
				// Replies with no matching pending request free their infos and are dropped.
				Self.PopRequest(id, out Info);
				if (Info == null) {
					for (k = 0; k <= ((int) (count) - 1); k++) {
						Infos[k].Free();
					}
					return;
				}
				// For kind 12, an empty reply sets FLastSyncError to 1.
				if ((Info.Request == 12) && (count == 0))
					FLastSyncError = 1;
				// Dispatch by request kind. Kinds 12 and 19 go to OnDirectoryListing. Kind 16
				// reports the first name through OnAbsolutePath and stores it as FLastSyncText.
				// Kind 200 uses OnDirectoryListing for more than one entry and OnName for exactly
				// one.
				if ((Info.Request == 12) && (FOnDirectoryListing != null))
					FOnDirectoryListing(this, Infos);
				else
					if (Info.Request == 16) {
					if (FOnAbsolutePath != null)
						FOnAbsolutePath(this, Infos[0].Name);
					FLastSyncText = Infos[0].Name;
				}
				else
						if (Info.Request == 200) {
					int InfoCount;
					#region INLINED length(array)
					if (Infos != null) {
						InfoCount = Infos.Length;
					}
					else {
						InfoCount = 0;
					}
					#endregion
					if ((InfoCount > 1) && (FOnDirectoryListing != null))
						FOnDirectoryListing(this, Infos);
					else
						if ((InfoCount == 1) && (FOnName != null))
						FOnName(this, Infos[0]);
				}
				else
							if ((Info.Request == 19) && (FOnDirectoryListing != null)) {
					FOnDirectoryListing(this, Infos);
				}
				if (Info != null) {
					object __temp_object_27 = Info;
					SBUtils.__Global.FreeAndNil(ref __temp_object_27);
					Info = (TSBSftpRequestInfo) __temp_object_27;
				}
				// The infos are freed as soon as the events return, so handlers must not keep
				// references to them.
				for (k = 0; k <= ((int) (count) - 1); k++) {
					Infos[k].Free();
				}
				// Set on every matched name reply, whether or not synchronous mode is on. This is
				// how change-dir and real-path requests, which DoError and DoSuccess skip, get
				// completed.
				FSyncRequestComplete = FSyncRequest;
			}
			finally {
				SBUtils.__Global.ReleaseArray(ref Filename);
				SBUtils.__Global.ReleaseArray(ref Attributes);
			}
		}
		
		/// <summary>
		/// Parses one attribute block according to the negotiated protocol version and returns the
		/// number of bytes it consumed, which ParseName adds to its read position.
		/// </summary>
		protected int ParseFileAttributes(System.Byte[] P, int Size, TElSftpFileAttributes Attributes) {
			int Result = 0;

			Result = Attributes.LoadFromBuffer(P, Size, (int) FSFTPVersion);
			return Result;
		}
	}
}
