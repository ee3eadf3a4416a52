using System;
using System.Collections.Generic;

#if MONOANDROID1
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
#endif


using SBUtils;
using static SBUtils.Unit;
using SBConstants;
using SBBaseClasses;
using SBCryptoProv;
using SBHashFunction;
using SBRandom;
using SBASN1;
using SBASN1Tree;
using SBMath;
using SBRSA;
using SBRSABlinding;
using SBDSA;
using SBPublicKeyCrypto;
using SBKeyedMAC;
using SBSSHCommon;
using SBSSHConstants;
using SBSSHKeyStorage;
using SBSSHUtils;
using SBSSHTransportLayer;
using SBSSHUserAuthentication;
using SBSSHConnectionProtocol;
using SBTuple;
using SBStrUtils;
using SBCustomCertStorage;
using SBX509;
using SBX509Extensions;
using SBDumper;

namespace SBSSHClient
{
    public partial class TElSSHClient: TElSSHClass
    {
        #region SSH1 Server side part

        protected internal void ParseServerIdentificationString(byte[] Buffer, int Size)
        {
            String verStr = null;
            byte[] b = null;
            byte[] versionString = null;

            if (Size < 8)
            {
                this.DoError((int)TSBSSHClientError.sscConnectionClosedBySever);
                return;
            }

            try
            {
                SBUtils.__Global.SetLength(ref versionString, Size - 4);
                SBUtils.__Global.SBMove(Buffer, 4, versionString, 0, Size - 4);

                int i = (int)SBStrUtils.__Global.MemPos(SBConstants.__Global.DashByteArray, SBUtils.__Global.ConstLength(SBConstants.__Global.DashByteArray), versionString, Size - 4);
                if (i < 0)
                {
                    this.DoError((int)TSBSSHClientError.sscConnectionClosedBySever);
                    return;
                }

                SBUtils.__Global.SetLength(ref b, i);
                SBUtils.__Global.SBMove(Buffer, 4, b, 0, i);

                if (SBUtils.__Global.CompareContent(b, SBSSHConstants.__Global.SSH_CONST_BUF_VERSION_STR_199) || SBUtils.__Global.CompareContent(b, SBSSHConstants.__Global.SSH_CONST_BUF_VERSION_STR_299))
                {
                    if (((int)TSBSSHProtocolVersion.SSH_PROTOVERS_2 & FVersions) == (int)TSBSSHProtocolVersion.SSH_PROTOVERS_2)
                        FVersion = (short)TSBSSHProtocolVersion.SSH_PROTOVERS_2;
                    else if (((int)TSBSSHProtocolVersion.SSH_PROTOVERS_1 & FVersions) == (int)TSBSSHProtocolVersion.SSH_PROTOVERS_1)
                        FVersion = (short)TSBSSHProtocolVersion.SSH_PROTOVERS_1;
                    else
                    {
                        this.DoError((int)TSBSSHClientError.sscProtocolVersionNotSupported);
                        return;
                    }
                }
                else
                if (SBUtils.__Global.CompareContent(b, SBSSHConstants.__Global.SSH_CONST_BUF_VERSION_STR_150))
                {
                    if (((int)TSBSSHProtocolVersion.SSH_PROTOVERS_1 & FVersions) == (int)TSBSSHProtocolVersion.SSH_PROTOVERS_1)
                        FVersion = (short)TSBSSHProtocolVersion.SSH_PROTOVERS_1;
                    else
                    {
                        this.DoError((int)TSBSSHClientError.sscProtocolVersionNotSupported);
                        return;
                    }
                }
                else
                if (SBUtils.__Global.CompareContent(b, SBSSHConstants.__Global.SSH_CONST_BUF_VERSION_STR_200))
                {
                    if (((int)TSBSSHProtocolVersion.SSH_PROTOVERS_2 & FVersions) == (int)TSBSSHProtocolVersion.SSH_PROTOVERS_2)
                        FVersion = (short)TSBSSHProtocolVersion.SSH_PROTOVERS_2;
                    else
                    {
                        this.DoError((int)TSBSSHClientError.sscProtocolVersionNotSupported);
                        return;
                    }
                }
                else
                {
                    this.DoError((int)TSBSSHClientError.sscProtocolVersionNotSupported);
                    return;
                }

                if (Size - i - 5 < 0)
                {
                    this.DoError((int)TSBSSHClientError.sscConnectionClosedBySever);
                    return;
                }

                SBUtils.__Global.SetLength(ref FServerSoftwareName, Size - i - 5);
                SBUtils.__Global.SBMove(Buffer, i + 5, FServerSoftwareName, 0, Size - i - 5);

                FHandshakeParams.ServerVersionString =
                    SBUtils.__Global.SBConcatMultipleArrays(SBUtils.__Global.BytesOfString("SSH-"), b, SBUtils.__Global.GetByteArrayFromByte((byte)'-'), FServerSoftwareName);

                if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNone))
                {
                    verStr = SBStrUtils.__Global.UTF8ToStr(b);
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ParseIdentificationString", "Server Identification Line received. Version=" + verStr + ", ServerName=" + SBStrUtils.__Global.UTF8ToStr(FServerSoftwareName));
                }
                FIsTectia = (SBStrUtils.__Global.SBPos(__Global.TECTIA_ID, FServerSoftwareName, 0) != -1) ||
                  (SBStrUtils.__Global.SBPos(__Global.TECTIA_ID2, FServerSoftwareName, 0) != -1);
                FIsNewTectia = (SBStrUtils.__Global.SBPos(__Global.TECTIA_ID2, FServerSoftwareName, 0) != -1);
                FIsFreeSSHD = (SBStrUtils.__Global.SBPos(__Global.FREESSHD_ID, FServerSoftwareName, 0) != -1);
                FIsFreSSH = (SBStrUtils.__Global.SBPos(__Global.FRESSH_ID, FServerSoftwareName, 0) != -1);
                FIsTectiaExtremeSwitch = (SBStrUtils.__Global.SBPos(__Global.TECTIA_ES_ID, FServerSoftwareName, 0) != -1);
                FIsOpenSSH = (SBStrUtils.__Global.SBPos(__Global.OPENSSH_ID, FServerSoftwareName, 0) != -1);
                FIsGlobalscapeSSH = (SBStrUtils.__Global.SBPos(__Global.GLOBALSCAPESSH_ID, FServerSoftwareName, 0) != -1);
                FIsMikrotik29 = (SBStrUtils.__Global.SBPos(__Global.MIKROTIK29_ID, FServerSoftwareName, 0) != -1);
                FIsWSFTP = (SBStrUtils.__Global.SBPos(__Global.WSFTP_ID, FServerSoftwareName, 0) != -1);
                FIsModSftp = (SBStrUtils.__Global.SBPos(__Global.MODSFTP_ID, FServerSoftwareName, 0) != -1);
                FIsPMPServer = (SBStrUtils.__Global.SBPos(__Global.PMPSERVER_ID, FServerSoftwareName, 0) != -1);
                FIsZServer = (SBStrUtils.__Global.SBPos(__Global.ZSERVER_ID, FServerSoftwareName, 0) != -1);
                FIsf7u12 = (SBStrUtils.__Global.SBPos(__Global.F7U12_ID, FServerSoftwareName, 0) != -1);
                FIsServUServer = (SBStrUtils.__Global.SBPos(__Global.FServU_ID, FServerSoftwareName, 0) != -1);
                FIsMaverick = (SBStrUtils.__Global.SBPos(__Global.MAVERICK_ID, FServerSoftwareName, 0) != -1);

                if (FIsTectia || FIsWSFTP)
                {
                    FCurMaxPacketSize = 32768;
                }
                else
                    FCurMaxPacketSize = FMaxSSHPacketSize;

                if (FIsFreeSSHD)
                    FLastChannelIndex = 1;
                if (FIsFreSSH || FIsGlobalscapeSSH)
                    FLastChannelIndex = -1;
                if (FIsTectiaExtremeSwitch)
                    FDefaultWindowSize = (int)SBUtils.__Global.Min(FDefaultWindowSize, 65536);
                if (FIsModSftp)
                    FMinWindowSize = __Global.Max(FMinWindowSize, 16384);
                if (FIsZServer)
                    FForwardKexinit = true;

                if (FIsServUServer)
                    FForwardKexinit = true;

                if (FEarlyIdString)
                {
                    FForwardKexinit = true;
                    AdjustCiphersForForwardKexInit();
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref b);
                SBUtils.__Global.ReleaseArray(ref versionString);
            }
        }

        protected internal void SSH1ParseServerPublicKey(byte[] Buffer, int Size)
        {
            if ((FSSH1ClientLastMessage != -1) || (Size < 12))
            {
                DoError((int)TSBSSHClientError.sscInvalidPacket);
                CloseByError("Invalid packet");
                return;
            }

            byte[] ehk = null;
            byte[] hk = null;
            byte[] sk2 = null;
            byte[] sk1 = null;
            byte[] secret = null;

            try
            {
                SBUtils.__Global.SBMove(Buffer, 1, FServerCookie, 0, 8);


                SBSSHUtils.__Global.ReadLength(Buffer, 1 + 8, Size);

                uint cipher, auth;
                bool keyAcceptable;

                int offset = 1 + 8 + 4;
                try
                {
                    ehk = SBSSHUtils.__Global.ReadSSH1MPInt(Buffer, offset, Size);
                    offset += (ehk != null ? ehk.Length : 0 ) + 2;
                    hk = SBSSHUtils.__Global.ReadSSH1MPInt(Buffer, offset, Size);
                    offset += (hk != null ? hk.Length : 0) + 2;

                    SBSSHUtils.__Global.ReadLength(Buffer, offset, Size);
                    offset += 4;
                    sk2 = SBSSHUtils.__Global.ReadSSH1MPInt(Buffer, offset, Size);
                    offset += (sk2 != null ? sk2.Length : 0) + 2;
                    sk1 = SBSSHUtils.__Global.ReadSSH1MPInt(Buffer, offset, Size);
                    offset += (sk1 != null ? sk1.Length : 0) + 2;
                    SBSSHUtils.__Global.ReadLength(Buffer, offset, Size);
                    offset += 4;
                    cipher = SBSSHUtils.__Global.ReadLength(Buffer, offset, Size);
                    offset += 4;
                    auth = SBSSHUtils.__Global.ReadLength(Buffer, offset, Size);
                }
                catch (Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                        throw;
                    DoError((int)TSBSSHClientError.sscInvalidPacket);
                    CloseByError("Invalid packet");
                    return;
                }

                TElSSHKey hostKey = new TElSSHKey();
                try
                {
                    hostKey.Algorithm = (int)TSBSSHKeyAlgorithm.ssaRSA_SSH1;
                    hostKey.RSAPublicExponent = sk2;
                    hostKey.RSAPublicModulus = sk1;
                    keyAcceptable = true;
                    DoKeyValidate(hostKey, ref keyAcceptable);
                }
                finally
                {
                    object hostKeyObj = hostKey;
                    SBUtils.__Global.FreeAndNil(ref hostKeyObj);
                    hostKey = (TElSSHKey)hostKeyObj;
                }

                if (!keyAcceptable)
                {
                    DoError((int)TSBSSHClientError.sscHostKeyNotVerifiable);
                    CloseByError("Host key not verifiable");
                    return;
                }


                SBUtils.__Global.SetLength(ref secret, (sk1 != null ? sk1.Length : 0) + (hk != null ? hk.Length : 0) + 8);
                SBUtils.__Global.SBMove(sk1, 0, secret, 0, sk1 != null ? sk1.Length : 0);
                SBUtils.__Global.SBMove(hk, 0, secret, (sk1 != null ? sk1.Length : 0), hk != null ? hk.Length : 0);
                SBUtils.__Global.SBMove(FServerCookie, 0, secret, (secret != null ? secret.Length : 0) - 8, 8);

                byte[] sessionId = __Global.HashMD5(secret);
                SBUtils.__Global.SBMove(sessionId, 0, FSSH1Params.SessionID, 0, 16);
                SBUtils.__Global.ReleaseArray(ref sessionId);

                try
                {
                    FSSH1Params.Cipher = (int)SSH1ChooseCipher(cipher);
                }
                catch (Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) throw;
                    DoError((int)TSBSSHClientError.sscUnsupportedCipher);
                    CloseByError("Unsupported cipher");
                    return;
                }

                try
                {
                    FSSH1Params.Auth = (int)SSH1ChooseAuth((int)auth);
                }
                catch (Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) throw;
                    DoError((int)TSBSSHClientError.sscAuthTypeNotSupported);
                    CloseByError("Unsupported AUTH type");
                    return;
                }

                SSH1GenerateSessionKey();

                SBUtils.__Global.PointerToLInt(ref FSSH1ServerRSAParams.Modulus, hk, hk != null ? hk.Length : 0);
                SBUtils.__Global.PointerToLInt(ref FSSH1ServerRSAParams.PublicExponent, ehk, ehk != null ? ehk.Length : 0);
                SBUtils.__Global.PointerToLInt(ref FSSH1HostRSAParams.Modulus, sk1, sk1 != null ? sk1.Length : 0);
                SBUtils.__Global.PointerToLInt(ref FSSH1HostRSAParams.PublicExponent, sk2, sk2 != null ? sk2.Length : 0);

                SSH1SendSessionKey();
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref ehk);
                SBUtils.__Global.ReleaseArray(ref hk);
                SBUtils.__Global.ReleaseArray(ref sk2);
                SBUtils.__Global.ReleaseArray(ref sk1);
                SBUtils.__Global.ReleaseArray(ref secret);
            }
        }

        protected internal void SSH1ParseServerSuccess()
        {
            switch (FSSH1ClientLastMessage)
            {
                case (int)TSSH1MessageType.SSH_CMSG_SESSION_KEY:
                    SSH1SendUser();
                    break;
                case (int)TSSH1MessageType.SSH_CMSG_AUTH_RSA_RESPONSE:
                case (int)TSSH1MessageType.SSH_CMSG_AUTH_PASSWORD:
                    SSH1LoginCompleted();
                    break;
                case (int)TSSH1MessageType.SSH_CMSG_AUTH_RHOSTS:
                    SSH1LoginCompleted();
                    break;
                case (int)TSSH1MessageType.SSH_CMSG_USER:
                    SSH1LoginCompleted();
                    break;
                case (int)TSSH1MessageType.SSH_CMSG_REQUEST_PTY:
                    SSH1PtyAllocated();
                    break;
                case (int)TSSH1MessageType.SSH_CMSG_EXEC_SHELL:
                    SSH1ShellAllocated();
                    break;
                case (int)TSSH1MessageType.SSH_CMSG_REQUEST_COMPRESSION:
                    SSH1CompressionAllowed(true);
                    break;
                case (int)TSSH1MessageType.SSH_CMSG_PORT_FORWARD_REQUEST:
                    SSH1PortForwardAllowed(true);
                    break;
                case (int)TSSH1MessageType.SSH_CMSG_X11_REQUEST_FORWARDING:
                    SSH1X11ForwardAllowed(true);
                    break;
                case (int)TSSH1MessageType.SSH_CMSG_AGENT_REQUEST_FORWARDING:
                    SSH1AgentForwardAllowed(true);
                    break;
                default:
                    DoError((int)TSBSSHClientError.sscInvalidPacket);
                    CloseByError("Invalid packet");
                    break;
            }
        }

        protected internal void SSH1ParseServerFailure()
        {
            switch (FSSH1ClientLastMessage)
            {
                case (int)TSSH1MessageType.SSH_CMSG_USER:
                    SSH1StartClientAuthentication();
                    break;
                case (int)TSSH1MessageType.SSH_CMSG_REQUEST_COMPRESSION:
                    SSH1CompressionAllowed(false);
                    break;
                case (int)TSSH1MessageType.SSH_CMSG_AUTH_RSA:
                    SSH1AuthRSAAllowed(false);
                    break;
                case (int)TSSH1MessageType.SSH_CMSG_AUTH_TIS:
                    SSH1AuthTISAllowed(false);
                    break;
                case (int)TSSH1MessageType.SSH_CMSG_PORT_FORWARD_REQUEST:
                    SSH1PortForwardAllowed(false);
                    break;
                case (int)TSSH1MessageType.SSH_CMSG_X11_REQUEST_FORWARDING:
                    SSH1X11ForwardAllowed(false);
                    break;
                case (int)TSSH1MessageType.SSH_CMSG_AGENT_REQUEST_FORWARDING:
                    SSH1AgentForwardAllowed(false);
                    break;
                case (int)TSSH1MessageType.SSH_CMSG_AUTH_RHOSTS_RSA:
                    SSH1AuthRhostsRSAAllowed(false);
                    break;
                case (int)TSSH1MessageType.SSH_CMSG_AUTH_PASSWORD:
                    SSH1AuthPasswordAllowed(false);
                    break;
                case (int)TSSH1MessageType.SSH_CMSG_AUTH_RHOSTS:
                    SSH1AuthRhostsAllowed(false);
                    break;
                case (int)TSSH1MessageType.SSH_CMSG_AUTH_RSA_RESPONSE:
                {
                    if (FCurrentRSAAuth == (int)TSBSSH1Auth.SSH_AUTH_RSA)
                        SSH1AuthRSAAllowed(false);
                    else
                    if (FCurrentRSAAuth == (int)TSBSSH1Auth.SSH_AUTH_RHOSTS_RSA)
                        SSH1AuthRhostsRSAAllowed(false);
                    else
                    {
                        DoError((int)TSBSSHClientError.sscInvalidPacket);
                        CloseByError("Invalid packet");
                    }
                }
                break;
                case (int)TSSH1MessageType.SSH_CMSG_REQUEST_PTY:
                    SSH1EstablishTunneling(0);
                    break;
                default:
                    DoError((int)TSBSSHClientError.sscInvalidPacket);
                    CloseByError("Invalid packet");
                    break;
            }
        }

        protected internal void SSH1ParseServerStdout(byte[] Buffer, int Size)
        {
            byte[] stdout = null;


            if (FSSH1ShellTunnelIndex != -1)
            {
                for (int i = 0, stop_ = FChannels.Count - 1; i <= stop_; i++)
                {
                    if (((FChannels[i] as TElSSHClientTunnelConnection).GetInternalType() == (int)TSBSSHSessionType.sstShell) ||
                      ((FChannels[i] as TElSSHClientTunnelConnection).GetInternalType() == (int)TSBSSHSessionType.sstSubsystem))
                    {

                        if (Size > 5)
                        {
                            SBUtils.__Global.SetLength(ref stdout, Size - 5);
                            SBUtils.__Global.SBMove(Buffer, 5, stdout, 0, Size - 5);
                            (FChannels[i] as TElSSHClientTunnelConnection).DoData(stdout);
                            SBUtils.__Global.ReleaseArray(ref stdout);
                        }
                        break;
                    }
                }
            }
        }

        protected internal void SSH1ParseServerStderr(byte[] Buffer, int Size)
        {
            byte[] stderr = null;

            if (FSSH1ShellTunnelIndex != -1)
            {
                for (int i = 0, stop_ = FChannels.Count - 1; i <= stop_; i++)
                {
                    if ((int)(FChannels[i] as TElSSHClientTunnelConnection).GetInternalType() == (int)TSBSSHSessionType.sstShell)
                    {
                        if (Size > 5)
                        {
                            SBUtils.__Global.SetLength(ref stderr, Size - 5);
                            SBUtils.__Global.SBMove(Buffer, 5, stderr, 0, Size - 5);
                            (FChannels[i] as TElSSHClientTunnelConnection).DoExtendedData(stderr);
                            SBUtils.__Global.ReleaseArray(ref stderr);
                        }
                        break;
                    }
                }
            }
        }

        protected internal void SSH1ParseServerAuthRSAChallenge(byte[] Buffer, int Size)
        {
            byte[] challenge;
            byte[] secret = null;
            TElSSHKey privateKey;
            int outSize;
            TElHashFunction hashFunc;
            byte[] hash;
            TElRSAPublicKeyCrypto publicKey;
            TElRSAKeyMaterial key;
            TSBSSHKeyFormat curkeyFormat;
            byte[] keyData = null;
            int keyDataAct;
            bool success;
            object objToFree;

            try
            {
                challenge = SBSSHUtils.__Global.ReadSSH1MPInt(Buffer, 1, Size);
            }
            catch (Exception E)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) throw;
                DoError((int)TSBSSHClientError.sscInvalidPacket);
                CloseByError("Invalid packet");
                return;
            }

            success = false;
            try
            {
                try
                {
                    publicKey = new TElRSAPublicKeyCrypto(FCryptoProviderManager, null);
                    try
                    {
                        key = new TElRSAKeyMaterial(FCryptoProviderManager, null);
                        try
                        {
                            privateKey = FKeyStorage[FLastKeyIndex];
                            if (privateKey == null)
                                throw new ESecureBlackboxError("");

                            curkeyFormat = privateKey.KeyFormat;
                            try
                            {
                                privateKey.KeyFormat = TSBSSHKeyFormat.kfBinary;
                                keyDataAct = 0;
                                privateKey.SavePrivateKey(ref keyData, ref keyDataAct, "");
                                SBUtils.__Global.SetLength(ref keyData, keyDataAct);
                                privateKey.SavePrivateKey(ref keyData, ref keyDataAct, "");
                            }
                            finally
                            {
                                privateKey.KeyFormat = curkeyFormat;
                            }

                            key.LoadSecret(keyData, 0, keyDataAct);
                            publicKey.KeyMaterial = key;

                            outSize = 0;
                            publicKey.Decrypt(challenge, 0, challenge != null ? challenge.Length : 0, ref secret, 0, ref outSize);
                            SBUtils.__Global.SetLength(ref secret, outSize);
                            publicKey.Decrypt(challenge, 0, challenge != null ? challenge.Length : 0, ref secret, 0, ref outSize);
                            SBUtils.__Global.SetLength(ref secret, outSize);

                            challenge = secret;

                            success = true;
                        }
                        finally
                        {
                            objToFree = key;
                            SBUtils.__Global.FreeAndNil(ref objToFree);
                            key = (TElRSAKeyMaterial)objToFree;
                        }
                    }
                    finally
                    {
                        objToFree = publicKey;
                        SBUtils.__Global.FreeAndNil(ref objToFree);
                        publicKey = (TElRSAPublicKeyCrypto)objToFree;
                    }
                }
                catch (Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) throw;
                    success = false;
                }

                if (!success || (challenge == null || challenge.Length != 32))
                {
                    DoError((int)TSBSSHClientError.sscInvalidRSAChallenge);
                    CloseByError("Invalid RSA challenge");
                    return;
                }

                hashFunc = new TElHashFunction(SBConstants.__Global.SB_ALGORITHM_DGST_MD5);
                try
                {
                    hashFunc.Update(challenge);
                    hashFunc.Update(FSSH1Params.SessionID, 0, 16);
                    hash = hashFunc.Finish();
                }
                finally
                {
                    objToFree = hashFunc;
                    SBUtils.__Global.FreeAndNil(ref objToFree);
                    hashFunc = (TElHashFunction)objToFree;
                }

                SSH1SendAuthRSAResponse(hash, 16);
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref challenge);
                SBUtils.__Global.ReleaseArray(ref secret);
                SBUtils.__Global.ReleaseArray(ref keyData);
            }
        }

        protected internal void SSH1ParseServerPortOpen(byte[] Buffer, int Size)
        {
            uint cId, cIdTunnel;
            String targetHost = "", epn = "";
            ushort p;
            int i;
            bool requestSuccess;
            TElSSHClientTunnelConnection conn = null;

            requestSuccess = false;
            cId = 0;
            try
            {
                try
                {
                    cId = SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);
                    targetHost = SBSSHUtils.__Global.ReadString(Buffer, (1 + 4), Size);
                    p = (ushort)SBSSHUtils.__Global.ReadLength(Buffer, (1 + 4 + 4 + (targetHost != null ? targetHost.Length : 0)), Size);
                    epn = SBSSHUtils.__Global.ReadString(Buffer, (1 + 4 + 4 + 4 + (targetHost != null ? targetHost.Length : 0)), Size);
                }
                catch (Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) throw;
                    DoError((int)TSBSSHClientError.sscInvalidPacket);
                    CloseByError("Invalid packet");
                    return;
                }

                requestSuccess = false;

                if (FTunnelList != null)
                {
                    for (i = 0; i <= FTunnelList.Count - 1; i++)
                    {
                        if ((FTunnelList[i] is TElRemotePortForwardSSHTunnel) && ((FTunnelList[i] as TElRemotePortForwardSSHTunnel).ToPort == p) && (SBUtils.__Global.CompareStr((FTunnelList[i] as TElRemotePortForwardSSHTunnel).ToHost, targetHost) == 0))
                        {
                            cIdTunnel = SSH1CreateServerClientChannel(cId, i, ref conn);
                            SSH1SendChannelOpenConfirmation(cId, cIdTunnel);
                            FTunnelList[i].DoOpen(conn);
                            requestSuccess = true;
                            break;
                        }
                    }
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref targetHost);
                SBUtils.__Global.ReleaseString(ref epn);
            }

            if (!requestSuccess)
            {
                SSH1SendChannelOpenFailure(cId);
            }
        }

        protected internal void SSH1ParseServerChannelData(byte[] Buffer, int Size)
        {
            uint cId;
            byte[] data = null;

            try
            {
                try
                {
                    cId = SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);
                    data = SBSSHUtils.__Global.ReadBuffer(Buffer, 5, Size);
                }
                catch (Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) throw;
                    DoError((int)TSBSSHClientError.sscInvalidPacket);
                    CloseByError("Invalid packet");
                    return;
                }

                TElSSHClientTunnelConnection conn = SSH1GetTunnelConnectionByLocalChannel(cId);
                if (conn != null)
                {
                    conn.DoData(data);
                }
                else
                {
                    DoError((int)TSBSSHClientError.sscInvalidPacket);
                    CloseByError("Invalid packet");
                    return;
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref data);
            }
        }

        protected internal void SSH1ParseServerChannelOpenConfirmation(byte[] Buffer, int Size)
        {
            if (Size < 4 + 5)
            {
                DoError((int)TSBSSHClientError.sscInvalidPacket);
                CloseByError("Invalid packet");
                return;
            }

            uint cId = SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);
            uint cIdTunnel = SBSSHUtils.__Global.ReadLength(Buffer, 1 + 4, Size);

            TElSSHClientTunnelConnection conn = SSH1GetTunnelConnectionByLocalChannel(cId);

            if (conn != null)
            {
                conn.SetRemoteChannel(cIdTunnel);
                conn.Tunnel.DoOpen(conn);
            }
            else
            {
                DoError((int)TSBSSHClientError.sscInvalidPacket);
                CloseByError("Invalid packet");
            }
        }

        protected internal void SSH1ParseServerChannelOpenFailure(byte[] Buffer, int Size)
        {
            if (Size < 5)
            {
                DoError((int)TSBSSHClientError.sscInvalidPacket);
                CloseByError("Invalid packet");
                return;
            }

            uint cId = SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);

            TElSSHClientTunnelConnection conn = SSH1GetTunnelConnectionByLocalChannel(cId);

            if (conn != null)
            {
                FChannels.Remove(conn);
                conn.Tunnel.ConnectionsList.Remove(conn);
                conn.Tunnel.DoError((int)TSBTunnelConnectionError.tceConnectionRejected, conn.Data);
                object connT = conn;
                SBUtils.__Global.FreeAndNil(ref connT);
                conn = (TElSSHClientTunnelConnection)connT;
            }
            else
            {
                DoError((int)TSBSSHClientError.sscInvalidPacket);
                CloseByError("Invalid packet");
            }
        }

        protected internal void SSH1ParseServerChannelClose(byte[] Buffer, int Size)
        {
            if (Size < 5)
            {
                DoError((int)TSBSSHClientError.sscInvalidPacket);
                CloseByError("Invalid packet");
                return;
            }

            uint cId = SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);
            TElSSHClientTunnelConnection conn = SSH1GetTunnelConnectionByLocalChannel(cId);

            if (conn == null)
            {
                DoError((int)TSBSSHClientError.sscInvalidPacket);
                CloseByError("Invalid packet");
                return;
            }

            SSH1SendChannelCloseConfirmation(conn.GetRemoteChannel());
            conn.DoClose(TSSHCloseType.ctReturn);
            SSH1CloseChannel(conn.GetRemoteChannel(), false);

            if (conn != null && !conn.GetLocalChannelClosed())
            {
                SSH1SendChannelClose(conn.GetRemoteChannel());
            }
        }

        protected internal void SSH1ParseServerChannelCloseConfirmation(byte[] Buffer, int Size)
        {
            if (Size < 5)
            {
                DoError((int)TSBSSHClientError.sscInvalidPacket);
                CloseByError("Invalid packet");
                return;
            }

            uint cId = SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);
            SSH1CloseChannel(cId, true);
        }

        #endregion
    }
}
