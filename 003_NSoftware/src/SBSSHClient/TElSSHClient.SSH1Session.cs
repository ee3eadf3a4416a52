/*
 * Runs the SSH1 cipher handshake, SSH1 packet encryption and compression, SSH1 pty-mode encoding
 * and channel bookkeeping, and dispatches decrypted SSH2 packets to their layer handlers.
 * SSH1GenerateSessionKey reads the cipher number in FSSH1Params.Cipher and stores the cipher
 * objects and key material in FSSH1* fields. The encrypt and decrypt methods reuse those objects
 * for every packet, so key generation must run before any packet is processed. Channels live in
 * FChannels and are numbered through FLastChannelIndex, which the connect, create, lookup and
 * close methods all share. Inbound SSH2 packets are decompressed if needed, routed by their first
 * byte, and then counted in FSSH2ServerSequenceNumber.
 */
using System;
using SBCryptoProv;
using SBSymmetricCrypto;
using SBZlib;
using SBSSHCommon;
using SBSSHTerm;
using SBDumper;
using static SBUtils.__Global;
using static SBRandom.__Global;
using static SBBaseClasses.__Global;
using static SBZlib.__Global;
using static SBSSHConstants.__Global;

namespace SBSSHClient
{
	
	    public partial class TElSSHClient : TElSSHClass
	    {
		    /// <summary>
		    /// Fills a 32-byte session key, maps the SSH1 cipher number to an algorithm index,
		    /// cipher id, mode and key length, then builds one decrypting and one encrypting cipher
		    /// object from the first KeySize key bytes; triple DES instead gets three single-stage
		    /// objects per direction, and cipher 0 gets none.
		    /// </summary>
		    protected internal void SSH1GenerateSessionKey()
		    {
			    int i;
			    TElSymmetricCryptoFactory Factory;
			    int cid;
			    int KeySize;
			    TSBSymmetricCryptoMode Mode;
			    byte[] MD5 = null;
			
			    // Every one of the 32 SessionKey bytes is refilled on each call, even when the
			    // chosen cipher uses fewer bytes.
			    for (i = 0; i <= 31; i++)
				    FSSH1Params.SessionKey[i] = (byte) SBRndGenerate(256);
			
			    Mode = TSBSymmetricCryptoMode.cmDefault;
			    // This cipher-number-to-index mapping (3→0, 6→1, 2→15, 5→11, 1→12, 0→14) must
			    // match the FEncryptionAlgorithms checks in SSH1ChooseCipher, or a cipher could be
			    // chosen that this switch does not set up.
			    switch (FSSH1Params.Cipher)
			    {
				    case 3: // triple DES
					    FEncryptionAlgorithmCS = 0;
					    cid = 28675;
					    Mode = TSBSymmetricCryptoMode.cmCBC;
					    // The 24 bytes are later cut into three 8-byte keys, one for each
					    // single-stage object.
					    KeySize = 24;
					    break;
				    case 6: 
					    FEncryptionAlgorithmCS = 1;
					    cid = 28688;
					    Mode = TSBSymmetricCryptoMode.cmCBC;
					    KeySize = 32;
					    break;
				    case 2: 
					    FEncryptionAlgorithmCS = 15;
					    cid = 28674;
					    Mode = TSBSymmetricCryptoMode.cmCBC;
					    KeySize = 8;
					    break;
				    case 5: 
					    FEncryptionAlgorithmCS = 11;
					    cid = 28673;
					    Mode = TSBSymmetricCryptoMode.cmDefault;
					    KeySize = 16;
					    break;
				    case 1: 
					    FEncryptionAlgorithmCS = 12;
					    cid = 28692;
					    Mode = TSBSymmetricCryptoMode.cmCFB8;
					    KeySize = 16;
					    break;
				    case 0: // no encryption
					    FEncryptionAlgorithmCS = 14;
					    cid = 28682;
					    KeySize = 0;
					    Mode = TSBSymmetricCryptoMode.cmDefault;
					    break;
				    // An unknown cipher returns here, so the SC, MAC and public-key algorithm
				    // fields below are left unchanged.
				    default: 
					    DoError(7);
					    CloseByError("Unsupported cipher");
					    return ;
				    
			    }
			
			    FEncryptionAlgorithmSC = FEncryptionAlgorithmCS;
			    FMacAlgorithmCS = 4;
			    FMacAlgorithmSC = 4;
			    FPublicKeyAlgorithm = 1;
			    // 28682 is the id given to cipher 0 above, so only the no-encryption case skips
			    // key setup and falls to the branch that nulls both cipher objects.
			    if (cid != 28682)
			    {
				    // Copies the first KeySize session-key bytes; for example, KeySize 16 takes
				    // SessionKey[0..15].
				    SetLength(ref MD5, KeySize);
				    SBMove(FSSH1Params.SessionKey, 0, MD5, 0, KeySize);
				    Factory = new TElSymmetricCryptoFactory();
				    try
				    {
					    Factory.CryptoProviderManager = FCryptoProviderManager;
					    
					    try
					    {
						    FSSH1InputKey = new TElSymmetricKeyMaterial((TElCustomCryptoProvider) null);
						    FSSH1OutputKey = new TElSymmetricKeyMaterial((TElCustomCryptoProvider) null);

						    // For triple DES, each direction is three separate objects created
						    // with id 28674 in the same mode, each with its own 8-byte key and
						    // zero IV, rather than a single object built from cid.
						    if (cid == 28675)
						    {
							    FSSH1InputKey2 = new TElSymmetricKeyMaterial((TElCustomCryptoProvider) null);
							    FSSH1InputKey3 = new TElSymmetricKeyMaterial((TElCustomCryptoProvider) null);
							    FSSH1OutputKey2 = new TElSymmetricKeyMaterial((TElCustomCryptoProvider) null);
							    FSSH1OutputKey3 = new TElSymmetricKeyMaterial((TElCustomCryptoProvider) null);
							    FSSH1InputCrypto = Factory.CreateInstance(28674, Mode);
							    FSSH1InputCrypto2 = Factory.CreateInstance(28674, Mode);
							    FSSH1InputCrypto3 = Factory.CreateInstance(28674, Mode);
							    FSSH1OutputCrypto = Factory.CreateInstance(28674, Mode);
							    FSSH1OutputCrypto2 = Factory.CreateInstance(28674, Mode);
							    FSSH1OutputCrypto3 = Factory.CreateInstance(28674, Mode);
							    
							    // Key bytes 0–7, 8–15 and 16–23 go to stages 1, 2 and 3; the input
							    // and output sides use the same slices.
							    FSSH1InputKey.Key = SubArray(MD5, 0, 8);
							    FSSH1InputKey2.Key = SubArray(MD5, 8, 8);
							    FSSH1InputKey3.Key = SubArray(MD5, 16, 8);
							    FSSH1InputKey.IV = ZeroArray(8);
							    FSSH1InputKey2.IV = ZeroArray(8);
							    FSSH1InputKey3.IV = ZeroArray(8);
							    FSSH1OutputKey.Key = SubArray(MD5, 0, 8);
							    FSSH1OutputKey2.Key = SubArray(MD5, 8, 8);
							    FSSH1OutputKey3.Key = SubArray(MD5, 16, 8);
							    FSSH1OutputKey.IV = ZeroArray(8);
							    FSSH1OutputKey2.IV = ZeroArray(8);
							    FSSH1OutputKey3.IV = ZeroArray(8);
							    
						    } 
						    else 
						    {
							    FSSH1InputCrypto = Factory.CreateInstance(cid, Mode);
							    FSSH1OutputCrypto = Factory.CreateInstance(cid, Mode);
							    FSSH1InputKey.Key = MD5;
							    // The IV is a zero block sized to the created object's BlockSize,
							    // so it fits whatever block length the id produces.
							    FSSH1InputKey.IV = ZeroArray(FSSH1InputCrypto.BlockSize);
							    FSSH1OutputKey.Key = MD5;
							    FSSH1OutputKey.IV = ZeroArray(FSSH1OutputCrypto.BlockSize);
							    
						    }
					    }
					    catch (System.Exception E)
					    {
						    if (DefaultExceptionHandler(E, InternalObjectID))
							    throw;
					    }
					    if ((FSSH1InputCrypto == null) || (FSSH1OutputCrypto == null))
					    {
						    DoError(7);
						    CloseByError("Unsupported cipher");
						    return ;
					    }
					    // Padding is turned off because callers pass exact block multiples, and
					    // the length of each Update result must equal its input length.
					    FSSH1InputCrypto.KeyMaterial = FSSH1InputKey;
					    FSSH1OutputCrypto.KeyMaterial = FSSH1OutputKey;
					    FSSH1InputCrypto.Padding = TSBSymmetricCipherPadding.cpNone;
					    FSSH1OutputCrypto.Padding = TSBSymmetricCipherPadding.cpNone;
					    FSSH1InputCrypto.InitializeDecryption();
					    FSSH1OutputCrypto.InitializeEncryption();
					    // Middle stages run the opposite way to the outer ones: input stage 2
					    // encrypts while input stages 1 and 3 decrypt, and output stage 2 decrypts
					    // while output stages 1 and 3 encrypt.
					    if (cid == 28675)
					    {
						    FSSH1InputCrypto2.KeyMaterial = FSSH1InputKey2;
						    FSSH1InputCrypto3.KeyMaterial = FSSH1InputKey3;
						    FSSH1OutputCrypto2.KeyMaterial = FSSH1OutputKey2;
						    FSSH1OutputCrypto3.KeyMaterial = FSSH1OutputKey3;
						    FSSH1InputCrypto2.Padding = TSBSymmetricCipherPadding.cpNone;
						    FSSH1InputCrypto3.Padding = TSBSymmetricCipherPadding.cpNone;
						    FSSH1OutputCrypto2.Padding = TSBSymmetricCipherPadding.cpNone;
						    FSSH1OutputCrypto3.Padding = TSBSymmetricCipherPadding.cpNone;
						    FSSH1InputCrypto2.InitializeEncryption();
						    FSSH1InputCrypto3.InitializeDecryption();
						    FSSH1OutputCrypto2.InitializeDecryption();
						    FSSH1OutputCrypto3.InitializeEncryption();
					    }
				    }
				    finally
				    {
					    object tempObject;
					    tempObject = Factory; FreeAndNil(ref tempObject); Factory = (TElSymmetricCryptoFactory) tempObject;
				    }
			    }
			    else
			    {
				    // With no encryption, both main objects are null, and the packet methods copy
				    // bytes through unchanged.
				    FSSH1InputCrypto = null;
				    FSSH1OutputCrypto = null;
			    }
		    }
		
		    /// <summary>
		    /// Decrypts Size bytes from InBuffer into OutBuffer using the objects set up by
		    /// SSH1GenerateSessionKey, chosen by FSSH1Params.Cipher.
		    /// </summary>
		    protected internal void SSH1DecryptPacket(byte[] InBuffer, ref byte[] OutBuffer, int Size)
		    {
			    uint IVLength;
			    int OutLen, i;

			    byte[] TempBuf = null;
			    byte[] TempBuf2 = null;
			
			    // OutLen starts at Size and is passed by ref, so each Update call can report how
			    // many bytes it produced.
			    IVLength = (uint) Size;
			    OutLen = Size;
			    // With cipher 0, OutBuffer must already hold at least Size bytes, because nothing
			    // resizes it here.
			    if (FSSH1Params.Cipher == 0)
			    {
				    SBMove(InBuffer, 0, OutBuffer, 0, Size);
			    }
			    else
			    {
				    try
				    {
				    SetLength(ref TempBuf, (int) IVLength);
				    if (FSSH1Params.Cipher == 3)
				    {
					    // Undoes the output chain in reverse: stage 3 decrypts, stage 2 encrypts
					    // in place in TempBuf, then stage 1 decrypts into OutBuffer.
					    FSSH1InputCrypto3.DecryptUpdate(InBuffer, 0, Size, ref TempBuf, 0, ref OutLen);
					    FSSH1InputCrypto2.EncryptUpdate(TempBuf, 0, OutLen, ref TempBuf, 0, ref OutLen);
					    FSSH1InputCrypto.DecryptUpdate(TempBuf, 0, Size, ref OutBuffer, 0, ref OutLen);
					    
				    } 
				    else if (FSSH1Params.Cipher == 6)
				    {
					    SetLength(ref TempBuf2, Size);
					    // Reverses the bytes inside each 4-byte group, for example i=0 reads byte
					    // 3 and i=5 reads byte 6; Size must be a multiple of 4, or the last
					    // group's index goes past the buffer end.
					    for (i = 0; i <= (Size-1); i++)
						    TempBuf[i] = InBuffer[(i & 0xFFFFFFFC) + (3 - (i & 0x03))];
					    
					    FSSH1InputCrypto.DecryptUpdate(TempBuf, 0, Size, ref TempBuf2, 0, ref OutLen);
					    
					    // Applies the same 4-byte reversal to the decrypted data, restoring the
					    // order in which it goes out.
					    for (i = 0; i <= (Size-1); i++)
						    OutBuffer[i] = TempBuf2[(i & 0xFFFFFFFC) + (3 - (i & 0x03))];
				    }
				    else
				    {
					    // Decrypts into a scratch buffer and then copies only the OutLen bytes
					    // produced.
					    FSSH1InputCrypto.DecryptUpdate(InBuffer, 0, Size, ref TempBuf, 0, ref OutLen);
					    SBMove(TempBuf, 0, OutBuffer, 0, OutLen);
					    
				    }
			    }
			    finally
			    {
				    // Both scratch buffers are released even if decryption throws; TempBuf2 is
				    // only allocated for cipher 6.
				    ReleaseArray(ref TempBuf);
				    ReleaseArray(ref TempBuf2);
			    }}
		    }
		
		    /// <summary>
		    /// Mirrors SSH1DecryptPacket: it encrypts Size bytes with the output objects, using the
		    /// same per-cipher special cases.
		    /// </summary>
		    protected internal void SSH1EncryptPacket(byte[] InBuffer, ref byte[] OutBuffer, int Size)
		    {
			    uint IVLength;
			    int OutLen, i;

			    byte[] TempBuf = null;
			    byte[] TempBuf2 = null;
			
			    IVLength = (uint) Size;
			    OutLen = Size;
			    if (FSSH1Params.Cipher == 0)
			    {
				    SBMove(InBuffer, 0, OutBuffer, 0, Size);
			    }
			    else
			    {
				    try
				    {
				    if (FSSH1Params.Cipher == 3)
				    {
					    SetLength(ref TempBuf, (int) IVLength);
					    // Stage 1 encrypts into OutBuffer, stage 2 decrypts that into TempBuf, and
					    // stage 3 encrypts TempBuf back into OutBuffer, which is the reverse of
					    // the input chain.
					    FSSH1OutputCrypto.EncryptUpdate(InBuffer, 0, Size, ref OutBuffer, 0, ref OutLen);
					    FSSH1OutputCrypto2.DecryptUpdate(OutBuffer, 0, OutLen, ref TempBuf, 0, ref OutLen);
					    FSSH1OutputCrypto3.EncryptUpdate(TempBuf, 0, Size, ref OutBuffer, 0, ref OutLen);
					    
				    } 
				    else if (FSSH1Params.Cipher == 6)
				    {
					    SetLength(ref TempBuf, Size);
					    SetLength(ref TempBuf2, Size);
					    // Uses the same 4-byte reversal as decryption before and after the cipher,
					    // so Size must again be a multiple of 4.
					    for (i = 0; i <= (Size-1); i++)
						    TempBuf[i] = InBuffer[(i & 0xFFFFFFFC) + (3 - (i & 0x03))];
					    
					    FSSH1OutputCrypto.EncryptUpdate(TempBuf, 0, Size, ref TempBuf2, 0, ref OutLen);
					    
					    for (i = 0; i <= (Size-1); i++)
						    OutBuffer[i] = TempBuf2[(i & 0xFFFFFFFC) + (3 - (i & 0x03))];
				    }
				    else
				    {
					    // Unlike decryption, the general case writes straight into OutBuffer
					    // without a scratch copy.
					    FSSH1OutputCrypto.EncryptUpdate(InBuffer, 0, Size, ref OutBuffer, 0, ref OutLen);
					    
				    }
			    }
			    finally
			    {
				    ReleaseArrays(ref TempBuf, ref TempBuf2);
				    
			    }}
		    }
		
		    /// <summary>
		    /// Compresses the whole InBuffer with the SSH1 compression context and copies the
		    /// result into OutBuffer starting at OutIndex, reporting its length in OutSize; a null
		    /// InBuffer is treated as zero bytes.
		    /// </summary>
		    protected internal void SSH1CompressPacket(byte[] InBuffer, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		    {
			    byte[] CompressedBuffer = null;
			    int localBufLen;
			    if (InBuffer == null)
			    	localBufLen = 0;
			    else
			    	localBufLen = InBuffer.Length;
			    uint OutBufLen, InBufLen = (uint) localBufLen;
			    // The scratch buffer gets 255 bytes of headroom over the input, for example 100
			    // input bytes get 355.
			    OutBufLen = ((uint) (InBufLen + 255));
			    SetLength(ref CompressedBuffer, (int) OutBufLen);
			    // OutBufLen goes in as the scratch capacity and comes back as the number of
			    // compressed bytes written.
			    Compress(ref FSSH1CompressionCtx, InBuffer, InBufLen, ref CompressedBuffer, ref OutBufLen);
			    // OutBuffer must have room for OutIndex plus the compressed length, because it is
			    // not resized here.
			    SBMove(CompressedBuffer, 0, OutBuffer, OutIndex, (int) OutBufLen);
			    OutSize = (int) OutBufLen;
			    ReleaseArray(ref CompressedBuffer);
		    }
		
		    /// <summary>
		    /// Decompresses InBuffer with the SSH1 decompression context, handing output to
		    /// DecomprFunc.
		    /// </summary>
		    protected internal void SSH1DecompressPacket(byte[] InBuffer)
		    {
			    // Empties FDecompressionBuffer first, so output from an earlier packet does not
			    // remain ahead of this one.
			    SetLength(ref FDecompressionBuffer, 0);
			    int localInLen3;
			    if (InBuffer == null)
			    	localInLen3 = 0;
			    else
			    	localInLen3 = InBuffer.Length;
			    int InLen = localInLen3;
			    DecompressEx(ref FSSH1DecompressionCtx, InBuffer, (uint) InLen, new TSBZLibOutputFunc(this.DecomprFunc), null);
		    }
		
		    /// <summary>
		    /// Builds the SSH1 terminal-mode block: pairs of one-byte mode code and one-byte value,
		    /// then input and output speeds and a terminating 0.
		    /// </summary>
		    protected internal byte[] SSH1EncodePtyModes(TElTerminalInfo TerminalInfo)
		    {
			    byte[] AdditionalBytes;
			    byte[] AdditionalBytes2;
			    int Pos;
			    int Pos2;
			    int i;
			    Int16 curMode;
			    byte[] Result = EmptyArray();
			    
			    Pos2 = 0;
			    if (TerminalInfo == null)
			    {
				    // Without terminal info, the 47 default code/value pairs take 94 bytes, and
				    // the 11-byte trailer brings the total to exactly 105.
				    SetLength(ref Result, 105);
				    for (i = 0; i <= 46; i++)
				    {
					    Result[Pos2] = PtyCodesFirsts[i];
					    Result[Pos2 + 1] = PtyCodesSeconds[i];
					    Pos2 += 2;
				    }
			    }
			    else
			    {
				    SetLength(ref Result, 327);
				    // Queries codes 1 to 159; only codes that have a value add a pair, so Pos2
				    // counts just the pairs written.
				    for (i = 1; i <= 159; i++)
				    {
					    try
					    {
						    curMode = TerminalInfo[(Int16) i];
						    // -32768 means the mode is unset; such modes are left out entirely.
						    if (curMode != -32768)
						    {
							    Result[Pos2] = (byte) i;
							    // The cast keeps only the low byte of the value, so for example
							    // 300 is written as 44.
							    Result[Pos2 + 1] = (byte) curMode;
							    Pos2 += 2;
						    }
					    }
					    catch (System.Exception E)
					    {
						    // If the handler does not rethrow, the failing code is skipped and the
						    // loop goes on with the next one.
						    if (DefaultExceptionHandler(E, InternalObjectID))
							    throw;
					    }
				    }
			    }

 			    // The trailer is 11 bytes: 192 plus a 4-byte speed, 193 plus a 4-byte speed, and
 			    // 0.
 			    Pos = Pos2;
			    Result[Pos] = 192; // input speed
			    AdditionalBytes = GetBytes32(38400u);
			    SBMove(AdditionalBytes, 0, Result, Pos + 1, 4);
			    Result[Pos + 5] = 193; // output speed
			    AdditionalBytes2 = GetBytes32(38400u);
			    SBMove(AdditionalBytes2, 0, Result, Pos + 6, 4);
			    Result[Pos + 10] = 0; // terminating mode.
			    // The array keeps its preallocated length, so any bytes after the terminator are
			    // returned too.
			    return Result;
		    }
		
		    /// <summary>
		    /// Chooses one SSH1 cipher from the server's bit mask, in the fixed preference order 3,
		    /// 6, 2, 5, 1, 0, taking only ciphers whose FEncryptionAlgorithms entry is enabled.
		    /// </summary>
		    protected internal uint SSH1ChooseCipher(uint Ciphers)
		    {
			    uint result;
			    bool[] SupCiphers = new bool[8];
			    int i;
			    
			    for (i = 0; i <= 7; i++)
			    {
				    // Bit i of Ciphers means cipher number i is offered; bits above 7 are ignored.
				    SupCiphers[i] = ((Ciphers >> i) & ((uint)1)) == (uint)1;
			    }
			    // For example, Ciphers 0x24 offers ciphers 2 and 5; with FEncryptionAlgorithms[15]
			    // set, the result is 2.
			    if (SupCiphers[3] && (FEncryptionAlgorithms[0]))
				    result = 3;
			    else if (SupCiphers[6] && (FEncryptionAlgorithms[1]))
				    result = 6;
			    else if (SupCiphers[2] && (FEncryptionAlgorithms[15]))
				    result = 2;
			    else if (SupCiphers[5] && (FEncryptionAlgorithms[11]))
				    result = 5;
			    else if (SupCiphers[1] && (FEncryptionAlgorithms[12]))
				    result = 1;
			    else if (SupCiphers[0] && (FEncryptionAlgorithms[14]))
				    result = 0;
			    else
			    {
				    // Failure also returns 0, the same value as the no-encryption choice, so
				    // callers learn of the failure from the error and close rather than from the
				    // value.
				    result = 0;
				    DoError(7);
				    CloseByError("Unsupported cipher");
			    }
			    return result;
		    }
		
		    /// <summary>
		    /// Unlike cipher choice, this returns a set of flags: every method that both the
		    /// server's mask and FAuthenticationTypes allow.
		    /// </summary>
		    protected internal int SSH1ChooseAuth(int Ciphers)
		    {
			    int result;
			    bool[] SupCiphers = new bool[8];
			    int i;
			    
			    for (i = 0; i <= 7; i++)
			    {
				    SupCiphers[i] = (((Ciphers >> i) & 1) == 1);
			    }
			    result = 0;
			    // Server bits 3, 2, 4 and 1 map to local flags 4, 2, 8 and 1; for example, Ciphers
			    // 0x0C with FAuthenticationTypes 6 gives 6.
			    if (SupCiphers[3] && ((FAuthenticationTypes & 4) > 0))
				    result |= 4;
			    if (SupCiphers[2] && ((FAuthenticationTypes & 2) > 0))
				    result |= 2;
			    if (SupCiphers[4] && ((FAuthenticationTypes & 8) > 0))
				    result |= 8;
			    if (SupCiphers[1] && ((FAuthenticationTypes & 1) > 0))
				    result |= 1;
			    // An empty result raises error 8 and closes the session, but 0 is still returned.
			    if (result == 0)
			    {
				    DoError(8);
				    CloseByError("Unsupported AUTH type");
			    }
			    return result;
		    }
		
		    /// <summary>
		    /// Closes one side of a channel and removes the channel only after both sides are
		    /// closed; Client selects whether Channel is a local or a remote number.
		    /// </summary>
		    protected internal void SSH1CloseChannel(uint Channel, bool Client)
		    {
			    TElSSHClientTunnelConnection ShannelChannel;

			    ShannelChannel = Client ? SSH1GetTunnelConnectionByLocalChannel(Channel) : SSH1GetTunnelConnectionByRemoteChannel(Channel);
			    // An unknown channel number is ignored.
			    if (ShannelChannel == null)
				    return ;
			    // The other side is already closed, so this close finishes the channel, and it is
			    // taken out of both FChannels and its tunnel's list.
			    if ((Client && ShannelChannel.RemoteChannelClosed) || ((!Client) && (ShannelChannel.LocalChannelClosed)))
			    {
				    FChannels.Remove(ShannelChannel);
				    ShannelChannel.Tunnel.ConnectionsList.Remove(ShannelChannel);
				    // A locked connection is not freed here; FDirtyFlag records that it has
				    // already been removed.
				    if (ShannelChannel.FLockFlag)
					    ShannelChannel.FDirtyFlag = true;
				    else
				    {
					    object tempObject;
					    tempObject = ShannelChannel; FreeAndNil(ref tempObject); ShannelChannel = (TElSSHClientTunnelConnection) tempObject;
				    }
			    }
			    else if ((Client && (!ShannelChannel.RemoteChannelClosed)))
				    ShannelChannel.SetLocalChannelClosed(true);
			    else if ((!Client) && (!ShannelChannel.LocalChannelClosed))
				    ShannelChannel.RemoteChannelClosed = true;
		    }
		
		    /// <summary>
		    /// Opens a channel for a local port-forward tunnel and sends the SSH1 port-open
		    /// request; any other tunnel type gets tunnel error 703.
		    /// </summary>
		    protected internal void SSH1ConnectTunnel(TElCustomSSHTunnel Tunnel, object Data)
		    {
		    	TElSSHClientTunnelConnection NewChannel;
		    	uint AChannel = 0;

			    if (!(Tunnel is TElLocalPortForwardSSHTunnel))
			    {
				    DoTunnelError(Tunnel, 703, Data);
				    return ;
			    }
			    // Numbering restarts when no channels exist: an empty list gives local channel 1,
			    // and otherwise FLastChannelIndex 5 gives 6.
			    if (FChannels.Count == 0)
				    AChannel = 0;
			    else
				    AChannel = (uint) FLastChannelIndex;
			    FLastChannelIndex = (int) (AChannel + 1);
			    NewChannel = new TElSSHClientTunnelConnection();
			    NewChannel.LocalChannel = (uint) (FLastChannelIndex);
			    // The server's channel number is not known yet, because the open request is only
			    // being sent now.
			    NewChannel.RemoteChannel = 0xFFFFFFFF;
			    NewChannel.Parent = this;
			    NewChannel.Data = Data;
			    NewChannel.Tunnel = Tunnel;
			    FChannels.Add(NewChannel);
			    NewChannel.Tunnel.ConnectionsList.Add((TElSSHTunnelConnection)(NewChannel));
			    SSH1SendPortOpen(NewChannel.LocalChannel, (Tunnel as TElLocalPortForwardSSHTunnel).ToHost, (ushort) ((Tunnel as TElLocalPortForwardSSHTunnel).ToPort), EmptyArray());
		    }
		
		    /// <summary>
		    /// Registers a channel that the server opened, using the same local numbering as
		    /// SSH1ConnectTunnel, and returns the new local number.
		    /// </summary>
		    protected internal uint SSH1CreateServerClientChannel(uint ServerChannel, int TunnelIndex, ref TElSSHClientTunnelConnection Connection)
		    {
			    uint AChannel = 0;
			    if (FChannels.Count == 0)
				    AChannel = 0;
			    else
				    AChannel = (uint)FLastChannelIndex;
			    AChannel = AChannel + 1;
			    FLastChannelIndex = (int)AChannel;
			    // Any object already passed in is freed and replaced, so callers must not keep
			    // using the old reference.
			    if (Connection != null)
			    {
				    object tempObject;
				    tempObject = Connection; FreeAndNil(ref tempObject); Connection = (TElSSHClientTunnelConnection) tempObject;
			    }
			    Connection = new TElSSHClientTunnelConnection();
			    Connection.LocalChannel = AChannel;
			    Connection.RemoteChannel = ServerChannel;
			    Connection.Parent = this;
			    // TunnelIndex must be a valid index into FTunnelList.
			    Connection.Tunnel = FTunnelList[TunnelIndex];
			    FChannels.Add(Connection);
			    Connection.Tunnel.ConnectionsList.Add((TElSSHTunnelConnection)(Connection));
			    return AChannel;
		    }
		
		    /// <summary>
		    /// Linear scan that returns the first connection with this local number, or null if
		    /// there is none.
		    /// </summary>
		    protected internal TElSSHClientTunnelConnection SSH1GetTunnelConnectionByLocalChannel(uint Channel)
		    {
			    int i;
				TElSSHClientTunnelConnection result = null;
			    
			    for (i = 0; i <= FChannels.Count - 1; i++)
			    {
				    if ((FChannels[i] as TElSSHClientTunnelConnection).LocalChannel == Channel)
				    {
					    result = FChannels[i] as TElSSHClientTunnelConnection;
					    break;
				    }
			    }
			    return result;
		    }
		
		    /// <summary>
		    /// Same scan as the local lookup, but matches RemoteChannel.
		    /// </summary>
		    protected internal TElSSHClientTunnelConnection SSH1GetTunnelConnectionByRemoteChannel(uint Channel)
		    {
			    int i;
				TElSSHClientTunnelConnection result = null;
			    
			    for (i = 0; i <= FChannels.Count - 1; i++)
			    {
				    if ((FChannels[i] as TElSSHClientTunnelConnection).RemoteChannel == Channel)
				    {
					    result = FChannels[i] as TElSSHClientTunnelConnection;
					    break;
				    }
			    }
			    return result;
		    }
		
		    /// <summary>
		    /// Takes a decrypted SSH2 payload, decompresses it when compression is active, routes
		    /// it by its first byte to the user-auth, connection or transport handlers, then
		    /// advances the server sequence number.
		    /// </summary>
		    protected internal void SSH2ParseOnTransportLayer(byte[] Buffer, int Size)
		    {
			    byte[] DecomprFromBuffer;
			    byte[] DBuffer;
			    
			    // A negative Size closes the session before any decompression or logging.
			    if (Size < 0)
			    {
				    DoError(6);
				    CloseByError("Invalid packet");
				    return ;
			    }
			    // Decompression applies only after the session is established and zlib is
			    // initialized, and only for compression algorithms 1 and 2.
			    if ((FSSH2Params.CompAlgorithmSC == 1 || FSSH2Params.CompAlgorithmSC == 2) && (FSSH2State == TSBSSHState.ssEstablished) && (FSSH2ZlibInitialized))
			    {
				    try
				    {
					    SSH2DecompressPacket(Buffer, Size);
					    DecomprFromBuffer = FDecompressionBuffer;
				    }
				    catch (System.Exception E)
				    {
					    // If the handler does not rethrow, error 106 closes the session, and the
					    // sequence number is not advanced.
					    if (DefaultExceptionHandler(E, InternalObjectID))
						    throw;
					    DoError(106);
					    CloseByError(E.Message);
					    return ;
				    }
				    {
					    DBuffer = FDecompressionBuffer;
					    int localDBufLen;
					    if (DBuffer == null)
					    	localDBufLen = 0;
					    else
					    	localDBufLen = DBuffer.Length;
					    // From here on, Size is the decompressed length, not the received length.
					    Size = localDBufLen;
				    }
			    }
			    else
				    DecomprFromBuffer = Buffer;
			    if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
			    {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseOnTransportLayer", "Packet="+SBStrUtils.__Global.IntToStr(DecomprFromBuffer[0])); 
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseOnTransportLayer", DecomprFromBuffer, 0, Size);
			    }
			    // An empty payload has no message number to route on.
			    if (Size < 1)
			    {
				    DoError(6);
				    CloseByError("Invalid packet");
				    return ;
			    }
			    // Numbers 50–79 go to user authentication and 80–127 go to the connection layer;
			    // everything else is handled as transport below.
			    if ((DecomprFromBuffer[0] >= 50) && (DecomprFromBuffer[0] <= 79))
			    {
				    SSH2ParseOnUserauthLayer(DecomprFromBuffer, Size);
			    }
			    else if ((DecomprFromBuffer[0] >= 80) && (DecomprFromBuffer[0] <= 127))
			    {
				    SSH2ParseOnConnectionLayer(DecomprFromBuffer, Size);
			    }
			    else
			    {
				    int algid;
				    switch (DecomprFromBuffer[0])
				    {
					    case SSH_MSG_DISCONNECT: 
						    SSH2ParseServerDisconnect(DecomprFromBuffer, Size);
						    break;
					    // IGNORE and UNIMPLEMENTED are accepted and dropped, but still counted in
					    // the sequence number.
					    case SSH_MSG_IGNORE: 
						    break;
					    case SSH_MSG_UNIMPLEMENTED: 
						    break;
					    case SSH_MSG_DEBUG: 
						    SSH2ParseServerDebug(DecomprFromBuffer, Size);
						    break;
					    case SSH_MSG_SERVICE_ACCEPT: 
						    SSH2ParseServerServiceAccept(DecomprFromBuffer, Size);
						    break;
					    case SSH_MSG_KEXINIT: 
						    SSH2ParseKexInit(DecomprFromBuffer, Size);
						    break;

					    case 30: 
						    SSH2ParseKexRSAPubKey(DecomprFromBuffer, Size);
						    break;
					    // Number 31 means different replies depending on the negotiated key
					    // exchange, so KexAlgorithm picks the parser; an algid matching none of
					    // these drops the packet.
					    case 31: 
						    algid = FSSH2Params.KexAlgorithm;
						    if ((algid == 1) || (algid == 2) ||
							    (algid >= 24 && algid <= 27) ||
							    (algid == 28))
							    SSH2ParseKexDHReply(DecomprFromBuffer, Size);
						    else if ((algid == 0) || (algid == 3))
							    SSH2ParseKexDHGexGroup(DecomprFromBuffer, Size);
						    else if ((algid >= 6) && (algid <= 18))
							    SSH2ParseKexECDHReply(DecomprFromBuffer, Size);
						    else if (algid == 19)
							    SSH2ParseKexC25519Reply(DecomprFromBuffer, Size);
						    else if (algid == 20)
							    SSH2ParseKexC448Reply(DecomprFromBuffer, Size);
						    break;
					    case 32: 
						    SSH2ParseKexRSADone(DecomprFromBuffer, Size);
						    break;
					    case 33: 
						    SSH2ParseKexDHGexReply(DecomprFromBuffer, Size);
						    break;
					    case SSH_MSG_NEWKEYS: 
						    SSH2ParseServerNewkeys(DecomprFromBuffer, Size);
						    break;
					    default: 
					    {
							// An unknown transport message closes the session, yet the sequence
							// number below is still incremented.
							DoError(3);
							CloseByError("Invalid packet");
							break;
							}
				    }
			    }
			    // Incremented once for every packet that got past the size checks, whether
			    // handled, ignored or rejected.
			    FSSH2ServerSequenceNumber++;
		    }
		
		    /// <summary>
		    /// Routes user-authentication replies; once authentication has passed, every message in
		    /// this range is dropped.
		    /// </summary>
		    protected internal void SSH2ParseOnUserauthLayer(byte[] Buffer, int Size)
		    {
			    if (FSSH2AuthenticationPassed)
				    return ;
			    switch (Buffer[0])
			    {
				    case SSH_MSG_USERAUTH_SUCCESS: 
					    SSH2ParseServerUserauthSuccess(Buffer, Size);
					    break;
				    case SSH_MSG_USERAUTH_FAILURE: 
					    SSH2ParseServerUserauthFailure(Buffer, Size);
					    break;
				    case SSH_MSG_USERAUTH_BANNER: 
					    SSH2ParseServerUserauthBanner(Buffer, Size);
					    break;
				    // This one message number has three meanings, chosen by the last method tried
				    // (2, 16 or 4); after any other method it is dropped.
				    case SSH_MSG_USERAUTH_PK_OK: 
				    {
						if (FSSH2LastUserauthMethod == 2)
							SSH2ParseServerUserauthPKOK(Buffer, Size);
						else if (FSSH2LastUserauthMethod == 16)
							SSH2ParseServerUserauthInfoRequest(Buffer, Size);
						else if (FSSH2LastUserauthMethod == 4)
							SSH2ParseServerUserauthPasswdChangeReq(Buffer, Size);
					    break;
				    }
			    }
		    }
		
		    /// <summary>
		    /// Routes connection-layer messages to their handlers; numbers in 80–127 not listed
		    /// here are dropped without error.
		    /// </summary>
		    protected internal void SSH2ParseOnConnectionLayer(byte[] Buffer, int Size)
		    {
			    switch (Buffer[0])
			    {
				    case SSH_MSG_GLOBAL_REQUEST: 
					    SSH2ParseServerGlobalRequest(Buffer, Size);
					    break;
				    case SSH_MSG_REQUEST_SUCCESS: 
					    SSH2ParseServerRequestSuccess(Buffer, Size);
					    break;
				    case SSH_MSG_REQUEST_FAILURE: 
					    SSH2ParseServerRequestFailure(Buffer, Size);
					    break;
				    case SSH_MSG_CHANNEL_OPEN: 
					    SSH2ParseServerChannelOpen(Buffer, Size);
					    break;
				    case SSH_MSG_CHANNEL_OPEN_CONFIRMATION: 
					    SSH2ParseServerChannelOpenConfirmation(Buffer, Size);
					    break;
				    case SSH_MSG_CHANNEL_OPEN_FAILURE: 
					    SSH2ParseServerChannelOpenFailure(Buffer, Size);
					    break;
				    case SSH_MSG_CHANNEL_WINDOW_ADJUST: 
					    SSH2ParseServerChannelWindowAdjust(Buffer, Size);
					    break;
				    case SSH_MSG_CHANNEL_DATA: 
					    SSH2ParseServerChannelData(Buffer, Size);
					    break;
				    case SSH_MSG_CHANNEL_EXTENDED_DATA: 
					    SSH2ParseServerChannelExtendedData(Buffer, Size);
					    break;
				    case SSH_MSG_CHANNEL_EOF: 
					    SSH2ParseServerChannelEOF(Buffer, Size);
					    break;
				    case SSH_MSG_CHANNEL_CLOSE: 
					    SSH2ParseServerChannelClose(Buffer, Size);
					    break;
				    case SSH_MSG_CHANNEL_REQUEST: 
					    SSH2ParseServerChannelRequest(Buffer, Size);
					    break;
				    case SSH_MSG_CHANNEL_SUCCESS: 
					    SSH2ParseServerChannelSuccess(Buffer, Size);
					    break;
				    case SSH_MSG_CHANNEL_FAILURE: 
					    SSH2ParseServerChannelFailure(Buffer, Size);
					    break;
			    }
		    }
	    }
}
