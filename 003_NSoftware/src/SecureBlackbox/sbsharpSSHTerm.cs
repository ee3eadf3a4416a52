using System;
#if !SBFWORPHONE
#endif
using System.IO;

using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using SBHtmlUtils;
using SBStrUtils;
using SBArrayUtils;
using SBConstants;
using SBBase64;
using SBSSHCommon;
using SBSSHKeyStorage;
using SBSSHConstants;
using SBSSHConnection;
using SBSSHKnownHosts;
using SBSSHPacket;
using SBSSHKeysAlgorithm;
using SBSSHSubsystem;
using SBSSHSFTPClient;
using SBSSHTransport;
using SBTypes;
using SBX509;
using SBX509Extensions;
using SBX509Crl;
using SBPKCS12;
using SBUtils;
using SBCustomCertStorage;
using SBRDNHelper;
using SBStreams;
using SBCertValidation;

namespace SecureBlackbox
{
    [ActivationObject("SSHTerm", 2384, "")]
    public class SBxSSHTerm : SBxObject
    {

        public SBxTerminalInfo TermInfo;
        public int GetCols() { // as Integer
            int ____function_result = 0;
            if (TermInfo != null)
                ____function_result = TermInfo.GetCols();
            else
                ____function_result = 0;
            return ____function_result;
        }

        public void SetCols(int newValue) { // as Integer
            if (TermInfo != null)
                TermInfo.SetCols(newValue);
        }

        public int GetRows() { // as Integer
            int ____function_result = 0;
            if (TermInfo != null)
                ____function_result = TermInfo.GetRows();
            else
                ____function_result = 0;
            return ____function_result;
        }

        public void SetRows(int newValue) { // as Integer
            if (TermInfo != null)
                TermInfo.SetRows(newValue);
        }

        public int GetWidth() { // as Integer
            int ____function_result = 0;
            if (TermInfo != null)
                ____function_result = TermInfo.GetWidth();
            else
                ____function_result = 0;
            return ____function_result;
        }

        public void SetWidth(int newValue) { // as Integer
            if (TermInfo != null)
                TermInfo.SetWidth(newValue);
        }

        public int GetHeight() { // as Integer
            int ____function_result = 0;
            if (TermInfo != null)
                ____function_result = TermInfo.GetHeight();
            else
                ____function_result = 0;
            return ____function_result;
        }

        public void SetHeight(int newValue) { // as Integer
            if (TermInfo != null)
                TermInfo.SetHeight(newValue);
        }

        public string GetEnvironment() { // as String
            string ____function_result = null;
            if (TermInfo != null)
                ____function_result = TermInfo.GetEnvironment();
            else
                ____function_result = "";
            return ____function_result;
        }

        public void SetEnvironment(string newValue) { // as String
            if (TermInfo != null)
                TermInfo.SetEnvironment(newValue);
        }

        public string GetOpcodes() { // as String
            string ____function_result = null;
            if (TermInfo != null)
                ____function_result = TermInfo.GetOpcodes();
            else
                ____function_result = "";
            return ____function_result;
        }

        public void SetOpcodes(string newValue) { // as String
            if (TermInfo != null)
                TermInfo.SetOpcodes(newValue);
        }

        public string GetProtocol() { // as String
            string ____function_result = null;
            if (TermInfo != null)
                ____function_result = TermInfo.GetProtocol();
            else
                ____function_result = "";
            return ____function_result;
        }

        public void SetProtocol(string newValue) { // as String
            if (TermInfo != null)
                TermInfo.SetProtocol(newValue);
        }

        public bool GetRequestPty() { // as Boolean
            bool ____function_result = false;
            if (TermInfo != null)
                ____function_result = TermInfo.GetRequestPty();
            else
                ____function_result = false;
            return ____function_result;
        }

        public void SetRequestPty(bool newValue) { // as Boolean
            if (TermInfo != null)
                TermInfo.SetRequestPty(newValue);
        }

        public byte[] GetEOLChar() { // as byte[]
            byte[] ____function_result = null;
            if (TermInfo != null)
                ____function_result = TermInfo.GetEOLChar();
            else
                ____function_result = SBxUtils.EmptyBytes();
            return ____function_result;
        }

        public void SetEOLChar(byte[] newValue) { // as byte[]
            if (TermInfo != null)
                TermInfo.SetEOLChar(newValue);
        }

        public  SBxSSHTerm() {
            TermInfo = null;
        }

        public override void Dispose() {
            TermInfo = null;
            base.Dispose();
        }

        public void SetObject(object oValue) { // as object
            Reset();
            if (oValue is SBxTerminalInfo)
                TermInfo = (SBxTerminalInfo)oValue;
        }

        public void Reset() {
            if (TermInfo != null) {
                TermInfo = null;
            }
        }

        public int Cols {
            get { return GetCols(); }
            set { SetCols(value); }
        }

        public int Rows {
            get { return GetRows(); }
            set { SetRows(value); }
        }

        public int Width {
            get { return GetWidth(); }
            set { SetWidth(value); }
        }

        public int Height {
            get { return GetHeight(); }
            set { SetHeight(value); }
        }

        public string Environment {
            get { return GetEnvironment(); }
            set { SetEnvironment(value); }
        }

        public string Opcodes {
            get { return GetOpcodes(); }
            set { SetOpcodes(value); }
        }

        public string Protocol {
            get { return GetProtocol(); }
            set { SetProtocol(value); }
        }

        public bool RequestPty {
            get { return GetRequestPty(); }
            set { SetRequestPty(value); }
        }

        public byte[] EOLChar {
            get { return GetEOLChar(); }
            set { SetEOLChar(value); }
        }

    }

    [ActivationComponent("SSHKeyManager", 1538, "")]
    public class SBxSSHKeyManager : SBxCEManager
    {

        protected SBxSSHKey FKey;
        protected SBxCertificate FCertObject;
        protected SBxCertificate FCertificate;
        protected SBxCryptoKey FCryptoKeyObject;
        protected SBxCryptoKey FCryptoKey;
        protected string FTempPath;
        protected int FKeyFormat;
        protected SBxSSHKeyManagerEvents FEvents;
        public SBxSSHKey GetKey() {
            SBxSSHKey ____function_result = FKey;
            return ____function_result;
        }

        public void SetKey(SBxSSHKey oValue) {
            if (oValue == null) {
                if (FKey != null) {
                    object tmpRef_FKey = FKey;
                    SBxUtils.Free(ref tmpRef_FKey);
                    FKey = (SBxSSHKey)tmpRef_FKey;
                }
            } else {
                if (FKey == null)
                    FKey = new SBxSSHKey();
                FKey.Assign((SBxObject)oValue);
            }
        }

        public string GetTempPath() { // as string
            string ____function_result = FTempPath;
            return ____function_result;
        }

        public void SetTempPath(string oValue) { // as string
            FTempPath = oValue;
        }

        public SBxCertificate GetCertificate() {
            SBxCertificate ____function_result = FCertificate;
            return ____function_result;
        }

        public void SetCertificate(SBxCertificate oValue) {
            if (!Object.ReferenceEquals(oValue, FCertificate)) {
                if (oValue != null) {
                    FCertObject.Assign((SBxObject)oValue);
                    FCertificate = FCertObject;
                } else {
                    FCertificate = null;
                }
            }
        }

        public SBxCryptoKey GetCryptoKey() {
            SBxCryptoKey ____function_result = FCryptoKey;
            return ____function_result;
        }

        public void SetCryptoKey(SBxCryptoKey oValue) {
            if (!Object.ReferenceEquals(oValue, FCryptoKey)) {
                if (oValue != null) {
                    FCryptoKeyObject.Assign((SBxObject)oValue);
                    FCryptoKey = FCryptoKeyObject;
                } else {
                    FCryptoKey = null;
                }
            }
        }

        public int GetKeyFormat() { // as integer
            int ____function_result = FKeyFormat;
            return ____function_result;
        }

        public void SetKeyFormat(int oValue) { // as integer
            FKeyFormat = oValue;
        }

        protected override string ObjPropToStr(string Name) {
            string ____function_result = null;
            if (SBStrUtils.__Global.StringEquals(Name, "TempPath", true))
                ____function_result = KeyManagerClass.Instance.EncodeString(TempPath);
            else
                if (SBStrUtils.__Global.StringEquals(Name, "KeyFormat", true))
                    ____function_result = KeyManagerClass.Instance.EncodeInt((long)KeyFormat);
                else
                    ____function_result = base.ObjPropToStr(Name);
            return ____function_result;
        }

        protected override void StrToObjProp(string Name, string Value) {
            if (SBStrUtils.__Global.StringEquals(Name, "TempPath", true))
                TempPath = KeyManagerClass.Instance.DecodeString(Value);
            else
                if (SBStrUtils.__Global.StringEquals(Name, "KeyFormat", true))
                    KeyFormat = KeyManagerClass.Instance.DecodeInt(Value, KeyFormat);
                else
                    base.StrToObjProp(Name, Value);
        }

        [ActivationProperty]
        protected string TempPath {
            get { return GetTempPath(); }
            set { SetTempPath(value); }
        }

        [ActivationProperty]
        protected int KeyFormat {
            get { return GetKeyFormat(); }
            set { SetKeyFormat(value); }
        }

        public  SBxSSHKeyManager(object InstanceOwner, object EventSink) : base(InstanceOwner, EventSink) {
            FCertObject = new SBxCertificate();
            FCertificate = null;
            FCryptoKeyObject = new SBxCryptoKey();
            FCryptoKey = null;
            FKey = null;
            FTempPath = "";
            FKeyFormat = -1;
        }

        public override void Dispose() {
            object tmpRef_FKey = FKey;
            SBxUtils.Free(ref tmpRef_FKey);
            FKey = (SBxSSHKey)tmpRef_FKey;
            object tmpRef_FCryptoKeyObject = FCryptoKeyObject;
            SBxUtils.Free(ref tmpRef_FCryptoKeyObject);
            FCryptoKeyObject = (SBxCryptoKey)tmpRef_FCryptoKeyObject;
            object tmpRef_FCertObject = FCertObject;
            SBxUtils.Free(ref tmpRef_FCertObject);
            FCertObject = (SBxCertificate)tmpRef_FCertObject;
            base.Dispose();
        }

        public static void InitAttrs() {
            RegisterClass((SBxComponentBase.ComponentClass)KeyManagerClass.Instance);
        }

        public static void InitAttrsDone() {
            AfterConstruction((SBxComponentBase.ComponentClass)KeyManagerClass.Instance);
        }

        [ActivationMethod("ExportBytes")]
        public byte[] ExportBytes([ActivationDescription("SSHKeyType")] int KeyType, string ExportPassword) { // as array of Byte
            if (FKey == null)
                SBxUtils.SetLastErrorAndException(1048578, "No key provided");
            int Size = 0;
            int RC = 0;
            var OldKeyFormat = FKey.InnerKey.KeyFormat;
            if (FKeyFormat != -1)
                FKey.InnerKey.KeyFormat = SBxSSHKeyHelper.KeyFormatFromInt(FKeyFormat);
            FKey.InnerKey.PreserveLoadedKeyParams = true;
            byte[] Result = null;
            try {
                switch (KeyType) {
                    case 0:
                        if (!FKey.IsPrivate)
                            SBxUtils.SetLastErrorAndException(34603009, "No SSH private key");
                        Size = 0;
                        FKey.InnerKey.SavePrivateKey(ref Result, ref Size, ExportPassword);
                        Result = SBxUtils.CopyBytes(Result, Size);
                        RC = FKey.InnerKey.SavePrivateKey(ref Result, ref Size, ExportPassword);
                        if (RC != 0)
                            SBxUtils.RaiseError(34603009, "Failed to export ssh key: {0}", new object[] { RC });
                        Result = SBxUtils.CopyBytes(Result, Size);
                        break;
                    case 1:
                        if (!FKey.IsPublic)
                            SBxUtils.SetLastErrorAndException(34603009, "No SSH public key");
                        Size = 0;
                        FKey.InnerKey.SavePublicKey(ref Result, ref Size, SBTypes.TSBEOLMarker.emCRLF);
                        Result = SBxUtils.CopyBytes(Result, Size);
                        RC = FKey.InnerKey.SavePublicKey(ref Result, ref Size, SBTypes.TSBEOLMarker.emCRLF);
                        if (RC != 0)
                            SBxUtils.RaiseError(34603009, "Failed to export ssh key: {0}", new object[] { RC });
                        Result = SBxUtils.CopyBytes(Result, Size);
                        break;
                    default:
                        SBxUtils.SetLastErrorAndException(1048577, "Unsupported key type");
                        break;
                }
            } finally {
                FKey.InnerKey.KeyFormat = OldKeyFormat;
            }
            return Result;
        }

        [ActivationMethod("ExportToFile")]
        public void ExportToFile([ActivationDescription("SSHKeyType")] int KeyType, string FileName, string ExportPassword) {
            if (FKey == null)
                SBxUtils.SetLastErrorAndException(1048578, "No key provided");
            int RC = 0;
            var OldKeyFormat = FKey.InnerKey.KeyFormat;
            if (FKeyFormat != -1)
                FKey.InnerKey.KeyFormat = SBxSSHKeyHelper.KeyFormatFromInt(FKeyFormat);
            FKey.InnerKey.PreserveLoadedKeyParams = true;
            try {
                switch (KeyType) {
                    case 0:
                        if (FKey.IsPrivate) {
                            RC = FKey.InnerKey.SavePrivateKey(FileName, ExportPassword);
                            if (RC != 0)
                                SBxUtils.RaiseError(34603009, "Failed to export ssh key: {0}", new object[] { RC });
                        } else
                            SBxUtils.SetLastErrorAndException(34603009, "No SSH private key");
                        break;
                    case 1:
                        if (FKey.IsPublic) {
                            RC = FKey.InnerKey.SavePublicKey(FileName, SBTypes.TSBEOLMarker.emCRLF);
                            if (RC != 0)
                                SBxUtils.RaiseError(34603009, "Failed to export ssh key: {0}", new object[] { RC });
                        } else
                            SBxUtils.SetLastErrorAndException(34603009, "No SSH public key");
                        break;
                    default:
                        SBxUtils.SetLastErrorAndException(1048577, "Unsupported key type");
                        break;
                }
            } finally {
                FKey.InnerKey.KeyFormat = OldKeyFormat;
            }
        }

        [ActivationMethod("ExportToStream")]
        public void ExportToStream([ActivationDescription("SSHKeyType")] int KeyType, Stream OutputStream, string ExportPassword) {
            if (FKey == null)
                SBxUtils.SetLastErrorAndException(1048578, "No key provided");
            Stream S = null;
            int RC = 0;
            var OldKeyFormat = FKey.InnerKey.KeyFormat;
            if (FKeyFormat != -1)
                FKey.InnerKey.KeyFormat = SBxSSHKeyHelper.KeyFormatFromInt(FKeyFormat);
            FKey.InnerKey.PreserveLoadedKeyParams = true;
            try {
                switch (KeyType) {
                    case 0:
                        if (!FKey.IsPrivate)
                            SBxUtils.SetLastErrorAndException(34603009, "No SSH private key");
                        S = OutputStream;
                        RC = FKey.InnerKey.SavePrivateKey(S, ExportPassword);
                        if (RC != 0)
                            SBxUtils.RaiseError(34603009, "Failed to export ssh key: {0}", new object[] { RC });
                        break;
                    case 1:
                        if (!FKey.IsPublic)
                            SBxUtils.SetLastErrorAndException(34603009, "No SSH public key");
                        S = OutputStream;
                        RC = FKey.InnerKey.SavePublicKey(S, SBTypes.TSBEOLMarker.emCRLF);
                        if (RC != 0)
                            SBxUtils.RaiseError(34603009, "Failed to export ssh key: {0}", new object[] { RC });
                        break;
                    default:
                        SBxUtils.SetLastErrorAndException(1048577, "Unsupported key type");
                        break;
                }
            } finally {
                FKey.InnerKey.KeyFormat = OldKeyFormat;
            }
        }

        [ActivationMethod("ImportBytes")]
        public void ImportBytes(byte[] Value, string Password) { // as array of Byte
            int RC = 0;
            bool KeyOk = false;
            if (FKey == null)
                FKey = new SBxSSHKey();
            try {
                RC = FKey.InnerKey.LoadPrivateKey(Value, Value != null ? Value.Length : 0, Password);
                if (RC == 0)
                    KeyOk = true;
            } catch (Exception) {
            }
            if (!KeyOk) {
                try {
                    RC = FKey.InnerKey.LoadPublicKey(Value, Value != null ? Value.Length : 0);
                    if (RC != 0)
                        SBxUtils.SetLastErrorAndException(RC, "Failed to load key");
                } catch (Exception E) {
                    object tmpRef_FKey = FKey;
                    SBxUtils.Free(ref tmpRef_FKey);
                    FKey = (SBxSSHKey)tmpRef_FKey;
                    SBxErrorHelper.RaiseFrom(E, "Failed to load key");
                }
            }
        }

        [ActivationMethod("ImportFromFile")]
        public void ImportFromFile(string FileName, string Password) {
            int RC = 0;
            bool KeyOk = false;
            if (FKey == null)
                FKey = new SBxSSHKey();
            try {
                RC = FKey.InnerKey.LoadPrivateKey(FileName, Password);
                if (RC == 0)
                    KeyOk = true;
            } catch (Exception) {
            }
            if (!KeyOk) {
                try {
                    RC = FKey.InnerKey.LoadPublicKey(FileName);
                    if (RC != 0)
                        SBxUtils.SetLastErrorAndException(RC, "Failed to load key");
                } catch (Exception E) {
                    object tmpRef_FKey = FKey;
                    SBxUtils.Free(ref tmpRef_FKey);
                    FKey = (SBxSSHKey)tmpRef_FKey;
                    SBxErrorHelper.RaiseFrom(E, "Failed to load key");
                }
            }
        }

        [ActivationMethod("ImportFromStream")]
        public void ImportFromStream(Stream Input, string Password) {
            Stream S = null;
            int RC = 0;
            bool KeyOk = false;
            if (FKey == null)
                FKey = new SBxSSHKey();
            S = Input;
            try {
                SBStreams.__Global.SetStreamPosition(S, 0L);
                RC = FKey.InnerKey.LoadPrivateKey(S, Password);
                if (RC == 0)
                    KeyOk = true;
            } catch (Exception) {
            }
            if (!KeyOk) {
                try {
                    SBStreams.__Global.SetStreamPosition(S, 0L);
                    RC = FKey.InnerKey.LoadPublicKey(S);
                    if (RC != 0)
                        SBxUtils.SetLastErrorAndException(RC, "Failed to load key");
                } catch (Exception E) {
                    object tmpRef_FKey = FKey;
                    SBxUtils.Free(ref tmpRef_FKey);
                    FKey = (SBxSSHKey)tmpRef_FKey;
                    SBxErrorHelper.RaiseFrom(E, "Failed to load key");
                }
            }
        }

        public void GenerateCertificate() {
            if (FKey == null)
                SBxUtils.SetLastErrorAndException(1048578, "No key provided");
            if (FKey.NativeKey.Certificate == null)
                SBxUtils.SetLastErrorAndException(1048578, "No key certificate has been provided");
            FCertObject.AssignNative(FKey.NativeKey.Certificate);
            FCertificate = FCertObject;
        }

        public void GenerateKeyMaterial() {
            if (FKey == null)
                SBxUtils.SetLastErrorAndException(1048578, "No key provided");
            if (FKey.NativeKey.KeyMaterial != null) {
                FCryptoKeyObject.AssignNative((SBCustomCrypto.TElKeyMaterial)FKey.NativeKey.KeyMaterial);
                FCryptoKey = FCryptoKeyObject;
            } else if (FKey.NativeKey.Certificate != null && FKey.NativeKey.Certificate.KeyMaterial != null) {
                FCryptoKeyObject.AssignNative((SBCustomCrypto.TElKeyMaterial)FKey.NativeKey.Certificate.KeyMaterial);
                FCryptoKey = FCryptoKeyObject;
            } else
                SBxUtils.SetLastErrorAndException(1048578, "No key crypto key has been provided");
        }

        public void GenerateKeyPair(string Algorithm, string Curve, string Family, int KeySize) {
            int al = SBxSSHKeyHelper.AlgorithmFromName(Algorithm);
            if (al == 65535)
                SBxUtils.SetLastErrorAndException(1048577, "Unsupported key algorithm");
            if (FKey == null)
                FKey = new SBxSSHKey();
            int curve = SBxSSHKeyHelper.CurveFromName(Curve);
            switch (al) {
                case 0:
                case 1:
                    try {
                        FKey.InnerKey.Generate(al, KeySize);
                    } catch (Exception E1) {
                        object tmpRef_FKey1 = FKey;
                        SBxUtils.Free(ref tmpRef_FKey1);
                        FKey = (SBxSSHKey)tmpRef_FKey1;
                        SBxErrorHelper.RaiseFrom(E1, "Failed to generate key");
                    }
                    break;
                case 2:
                    if (!SBStrUtils.__Global.StringIsEmpty(Curve) && curve == 32767)
                        SBxUtils.SetLastErrorAndException(1048577, "Unsupported curve");
                    try {
                        if (curve == 32767)
                            FKey.InnerKey.Generate(al, KeySize);
                        else
                            FKey.InnerKey.GenerateEC(curve);
                    } catch (Exception E2) {
                        object tmpRef_FKey2 = FKey;
                        SBxUtils.Free(ref tmpRef_FKey2);
                        FKey = (SBxSSHKey)tmpRef_FKey2;
                        SBxErrorHelper.RaiseFrom(E2, "Failed to generate key");
                    }
                    break;
                case 3:
                    if (SBStrUtils.__Global.StringIsEmpty(Curve))
                        SBxUtils.SetLastErrorAndException(1048577, "Curve is not set");
                    if (curve != 12 && curve != 13)
                        SBxUtils.SetLastErrorAndException(1048577, "Unsupported curve");
                    try {
                        FKey.InnerKey.GenerateEdDSA(curve);
                    } catch (Exception E3) {
                        object tmpRef_FKey3 = FKey;
                        SBxUtils.Free(ref tmpRef_FKey3);
                        FKey = (SBxSSHKey)tmpRef_FKey3;
                        SBxErrorHelper.RaiseFrom(E3, "Failed to generate key");
                    }
                    break;
            }
        }

        public byte[] GetBinaryParameter(string Key) { // as array of Byte
            byte[] ____function_result = null;
            SBxUtils.SetLastErrorAndException(1048580, "Unsupported key parameter");
            return ____function_result;
        }

        public string GetStringParameter(string Key) { // as string
            string ____function_result = null;
            if (FKey == null)
                SBxUtils.SetLastErrorAndException(1048578, "No key provided");
            string Result = null;
            if (SBStrUtils.__Global.StringEquals(Key, "Headers", true))
                Result = KeyManagerClass.Instance.EncodeString(FKey.InnerKey.Headers.Text);
            else
                SBxUtils.SetLastErrorAndException(1048580, "Unsupported key parameter");
            ____function_result = Result;
            return ____function_result;
        }

        public void SetBinaryParameter(string Key, byte[] Value) { // as array of Byte
            SBxUtils.SetLastErrorAndException(1048580, "Unsupported key parameter");
        }

        public void SetStringParameter(string Key, string Value) { // as string
            if (FKey == null)
                SBxUtils.SetLastErrorAndException(1048578, "No key provided");
            if (SBStrUtils.__Global.StringEquals(Key, "Headers", true))
                FKey.InnerKey.Headers.Text = KeyManagerClass.Instance.DecodeString(Value);
            else
                SBxUtils.SetLastErrorAndException(1048580, "Unsupported key parameter");
        }

        public void ImportCertificate() {
            if (FCertificate == null || FCertificate.NativeCertificate == null)
                SBxUtils.SetLastErrorAndException(1048578, "No certificate provided");
            if (FKey == null)
                FKey = new SBxSSHKey();
            FKey.InnerKey.Import(FCertificate.NativeCertificate);
        }

        public void ImportKeyMaterial() {
            if (FCryptoKey != null && FCryptoKey.NativeKey != null) {
                int TempType = 0;
                if (FCryptoKey.Private)
                    TempType = 2;
                else if (FCryptoKey.Public)
                    TempType = 1;
                else
                    SBxUtils.SetLastErrorAndException(1048578, "Invalid key type");
                if (FKey == null)
                    FKey = new SBxSSHKey();
                var pvt1 = new SBxCryptoKeyManager(null, null);
                try {
                    pvt1.Key = FCryptoKey;
                    byte[] pvt1_blob = pvt1.ExportBytes(3, TempType);
                    int RC = 0;
                    try {
                        if (FCryptoKey.Private)
                            RC = FKey.InnerKey.LoadPrivateKey(pvt1_blob, pvt1_blob != null ? pvt1_blob.Length : 0, "");
                        else
                            RC = FKey.InnerKey.LoadPublicKey(pvt1_blob, pvt1_blob != null ? pvt1_blob.Length : 0);
                    } catch (Exception E) {
                        RC = -1;
                        object tmpRef_FKey = FKey;
                        SBxUtils.Free(ref tmpRef_FKey);
                        FKey = (SBxSSHKey)tmpRef_FKey;
                        SBxErrorHelper.RaiseFrom(E, "Failed to import key");
                    }
                    if (RC != 0)
                        SBxUtils.SetLastErrorAndException(1048578, "Invalid key");
                } finally {
                    object tmpRef_pvt1 = pvt1;
                    SBxUtils.Free(ref tmpRef_pvt1);
                    pvt1 = (SBxCryptoKeyManager)tmpRef_pvt1;
                }
            } else
                SBxUtils.SetLastErrorAndException(1048578, "No key provided");
        }

        public SBxSSHKey Key {
            get { return GetKey(); }
            set { SetKey(value); }
        }

        public SBxCertificate Certificate {
            get { return GetCertificate(); }
            set { SetCertificate(value); }
        }

        public SBxCryptoKey CryptoKey {
            get { return GetCryptoKey(); }
            set { SetCryptoKey(value); }
        }

        public override SBxComponentBase.ComponentClass GetComponentClass() {
            return KeyManagerClass.Instance;
        }

        public static void RegisterClass(SBxComponentBase.ComponentClass ClassInfo) {
            SBxComponentBase.RegisterClass(ClassInfo);
        }

        public static void AfterConstruction(SBxComponentBase.ComponentClass ClassInfo) {
            SBxComponentBase.AfterConstruction(ClassInfo);
        }

        public class KeyManagerClass : SBxCEManager.ManagerClass
        {
            public static readonly KeyManagerClass Instance;

            protected KeyManagerClass() {
            }

            static KeyManagerClass() {
                Instance = new KeyManagerClass();
            }

            public override Type GetComponentType() {
                return typeof(SBxSSHKeyManager);
            }

            public override object CreateInstance(object InstanceOwner, object EventSink) {
                return new SBxSSHKeyManager(InstanceOwner, EventSink);
            }

            public override void DoRegister() {
                SBxSSHKeyManager.RegisterClass((SBxComponentBase.ComponentClass)this);
            }

            public override void DoAfterConstruction() {
                SBxSSHKeyManager.AfterConstruction((SBxComponentBase.ComponentClass)this);
            }
        }

    }
}
