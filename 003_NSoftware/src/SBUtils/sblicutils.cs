using System;
using System.Collections.Generic;
using SBRandom;
using SBUtils;
using SBBaseClasses;
using SBLists;

namespace SBUtils {
	public partial class __Global {
		
		internal static TElSet ExtractLicenseTypes(byte[] BuildType) {
			byte b0 = 0, b1 = 0;
			byte[] flags = new byte[11];
			SBMove(BuildType, 0, flags, 0, Math.Min(11, BuildType == null ? 0 : BuildType.Length));
			TElSet result = new TElSet();
			Checksum(flags[0], flags[1], flags[2], flags[3], flags[4], flags[5], flags[6], flags[7], flags[8], ref b0, ref b1);
			if (flags[9] != b0 || flags[10] != b1)
				return result;
			if (!FlagsEnabled(flags[0], flags[1], flags[2], flags[3], flags[4], flags[5], flags[6], flags[7], flags[8], DotNetFlags))
				return result;
			if (FlagsEnabled(flags[0], flags[1], flags[2], flags[3], flags[4], flags[5], flags[6], flags[7], flags[8], PKIBBoxFlags))
				result += new object[] { TSBLicenseType.ltPKI };
			if (FlagsEnabled(flags[0], flags[1], flags[2], flags[3], flags[4], flags[5], flags[6], flags[7], flags[8], SSLBBoxCFlags))
				result += new object[] { TSBLicenseType.ltSSLC };
			if (FlagsEnabled(flags[0], flags[1], flags[2], flags[3], flags[4], flags[5], flags[6], flags[7], flags[8], SSLBBoxSFlags))
				result += new object[] { TSBLicenseType.ltSSLS };
			if (FlagsEnabled(flags[0], flags[1], flags[2], flags[3], flags[4], flags[5], flags[6], flags[7], flags[8], SSHBBoxCFlags))
				result += new object[] { TSBLicenseType.ltSSHC };
			if (FlagsEnabled(flags[0], flags[1], flags[2], flags[3], flags[4], flags[5], flags[6], flags[7], flags[8], SSHBBoxSFlags))
				result += new object[] { TSBLicenseType.ltSSHS };
			if (FlagsEnabled(flags[0], flags[1], flags[2], flags[3], flags[4], flags[5], flags[6], flags[7], flags[8], SFTPBBoxFlags))
				result += new object[] { TSBLicenseType.ltSFTP };
			if (FlagsEnabled(flags[0], flags[1], flags[2], flags[3], flags[4], flags[5], flags[6], flags[7], flags[8], PGPBBoxFlags))
				result += new object[] { TSBLicenseType.ltPGP };
			if (FlagsEnabled(flags[0], flags[1], flags[2], flags[3], flags[4], flags[5], flags[6], flags[7], flags[8], MIMEBBoxFlags))
				result += new object[] { TSBLicenseType.ltMIME };
			if (FlagsEnabled(flags[0], flags[1], flags[2], flags[3], flags[4], flags[5], flags[6], flags[7], flags[8], TrialFlags))
				result += new object[] { TSBLicenseType.ltTrial };
			if (FlagsEnabled(flags[0], flags[1], flags[2], flags[3], flags[4], flags[5], flags[6], flags[7], flags[8], SFTPBBoxSFlags))
				result += new object[] { TSBLicenseType.ltSFTPS };
			if (FlagsEnabled(flags[0], flags[1], flags[2], flags[3], flags[4], flags[5], flags[6], flags[7], flags[8], PDFBBoxFlags))
				result += new object[] { TSBLicenseType.ltPDF };
			if (FlagsEnabled(flags[0], flags[1], flags[2], flags[3], flags[4], flags[5], flags[6], flags[7], flags[8], XMLBBoxFlags))
				result += new object[] { TSBLicenseType.ltXML };
			if (FlagsEnabled(flags[0], flags[1], flags[2], flags[3], flags[4], flags[5], flags[6], flags[7], flags[8], FTPSBBoxFlags))
				result += new object[] { TSBLicenseType.ltFTPSC };
			if (FlagsEnabled(flags[0], flags[1], flags[2], flags[3], flags[4], flags[5], flags[6], flags[7], flags[8], HTTPSBBoxFlags))
				result += new object[] { TSBLicenseType.ltHTTPC };
			if (FlagsEnabled(flags[0], flags[1], flags[2], flags[3], flags[4], flags[5], flags[6], flags[7], flags[8], BizTalkFlags))
				result += new object[] { TSBLicenseType.ltBizTalk };
			return result;
		}
		internal static string TrimSpaces(string K) {
			int i;
			TElSet b = new TElSet(new object[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f', 'A', 'B', 'C', 'D', 'E', 'F' });
			string v = "";
			if (K != null)
				for (i = 0; i < K.Length; i++)
					if (TElSet.op_In(K[i], b))
						v += new string(K[i], 1);
			return v;
		}

		private struct PackageSets {
			public TElSet TrialPackages;
			public TElSet OpenPackages;
		}

		private static byte HexCharToByte(byte Ch) {
			byte result;
			if (Ch >= 48 && Ch <= 57)
				result = (byte)(Ch - SB_SWS_C_7977C858);
			else if (Ch >= 65 && Ch <= 70)
				result = (byte)(Ch - SB_SWS_C_BDC27D7D);
			else if (Ch >= 97 && Ch <= 102)
				result = (byte)(Ch - 87);
			else
				throw new EConvertError("String contains non-hexadecimal characters");
			return result;
		}

		private static void RegisterProcessingUnit(int Index, TElSwSBaseProcessingUnit.MetaClass U) {
			TElSwSBaseProcessingUnit unit;
			unit = U.@new() as TElSwSBaseProcessingUnit;
			RegisterGlobalObject(unit);
			G_SwSProcessingUnits[Index] = unit;
		}
		private static string FilterHexChars(ref PackageSets packages, string K) {
			int i;
			TElSet b = new TElSet(new object[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f', 'A', 'B', 'C', 'D', 'E', 'F' });
            string result = "";
			int _to_ = (K == null ? 0 : K.Length) - 1;
			i = 0;
			if (i <= _to_)
				do {
					if (TElSet.op_In(K[i], b))
						result = result + new string(K[i], 1);
				} while (i++ != _to_);
			return result;
		}

		private static void AddPackages(ref PackageSets packages, byte C, TSBLicenseType P1, TSBLicenseType P2) {
			if (C >> 4 == 1)
            	packages.TrialPackages = packages.TrialPackages + new object[] { P1 };
            else if (C >> 4 == 2)
            	packages.OpenPackages = packages.OpenPackages + new object[] { P1 };
            if ((C & 0x0F) == 1)
            	packages.TrialPackages = packages.TrialPackages + new object[] { P2 };
            else if ((C & 0x0F) == 2)
            	packages.OpenPackages = packages.OpenPackages + new object[] { P2 };
        }

	}




#if !DELPHI_NET
	
	
	public class TElBits {
		private bool[] FValues;
		
		private bool GetBits(int Index) {
			bool result;
			if ((Index >= 0) && (Index < (FValues == null ? 0 : FValues.Length)))
				result = FValues[Index];
			else
				throw new System.ArgumentOutOfRangeException("Index out of range");
			return result;
		}
		private void SetBits(int Index, bool Value) {
			if ((Index >= 0) && (Index < (FValues == null ? 0 : FValues.Length)))
				FValues[Index] = Value;
			else
				throw new System.ArgumentOutOfRangeException("Index out of range");
		}
		private int GetSize() {
			int result = (FValues == null ? 0 : FValues.Length);
			return result;
		}
		private void SetSize(int Value) {
			__Global.SetLength(ref this.FValues, Value);
		}
		public TElBits() {
			__Global.SetLength(ref this.FValues, 0);
		}
		[System.Runtime.CompilerServices.IndexerName("Bits")]
		public bool this[int Index] { 
			get { return GetBits(Index); } 
			set { SetBits(Index, value); } 
			}
		public int Size { 
			get { return GetSize(); } 
			set { SetSize(value); }
			}
			
	}

#endif
	
	public class TElSwSLicenseInformation : TElSwSBaseLicenseInformation {
    	internal int FKeyVersion;
        internal byte[] FMagic;
        internal DateTime FCreated;
        internal string FLicensee;
        internal byte[] FSerialNumber;
        internal TElIntegerArray FIncludedVersions;
        internal TElIntegerArray FExcludedVersions;
        internal DateTime FUseFromTime;
        internal DateTime FUseToTime;
        internal DateTime FBuiltFromTime;
        internal DateTime FBuiltToTime;
        internal TElIntegerArray FIncludedEditions;
        internal TElIntegerArray FExcludedEditions;
        internal TElIntegerArray FIncludedPackages;
        internal TElIntegerArray FExcludedPackages;
        internal object FExecutables;
		internal long FT1;
        internal long FT2;
        internal long FValidationFailures;
        internal DateTime FCachedBuiltTime;

        public TElSwSLicenseInformation() 
		{
			FKeyVersion = 0;
			FMagic = __Global.EmptyArray();
			FCreated = __Global.EmptyDateTime();
			FLicensee = "";
			FSerialNumber = __Global.EmptyArray();
			FIncludedVersions = new TElIntegerArray();
			FExcludedVersions = new TElIntegerArray();
			FUseFromTime = __Global.EmptyDateTime();
			FUseToTime = __Global.EmptyDateTime();
			FBuiltFromTime = __Global.EmptyDateTime();
			FBuiltToTime = __Global.EmptyDateTime();
			FIncludedEditions = new TElIntegerArray();
			FExcludedEditions = new TElIntegerArray();
			FIncludedPackages = new TElIntegerArray();
			FExcludedPackages = new TElIntegerArray();
			FExecutables = new TElByteArrayList();
			FValidationFailures = 0;
		}
		public override void Destroy() {
			object O;
			O = FIncludedVersions;  __Global.FreeAndNil(ref O); FIncludedVersions = (TElIntegerArray)O;
            O = FExcludedVersions; __Global.FreeAndNil(ref O);  FExcludedVersions = (TElIntegerArray)O;
            O = FIncludedEditions; __Global.FreeAndNil(ref O);  FIncludedEditions = (TElIntegerArray)O;
            O = FExcludedEditions; __Global.FreeAndNil(ref O);  FExcludedEditions = (TElIntegerArray)O;
            O = FIncludedPackages; __Global.FreeAndNil(ref O);  FIncludedPackages = (TElIntegerArray)O;
            O = FExcludedPackages; __Global.FreeAndNil(ref O);  FExcludedPackages = (TElIntegerArray)O;
            O = FExecutables; __Global.FreeAndNil(ref O);       FExecutables = O;
            base.Destroy();
        }
	}
    
    
    public class TElSwSBaseLicenseInformation : TSBDisposableBase {
        public TElSwSBaseLicenseInformation() : base() { }

    }
    
    

#if !DELPHI_NET
    
    internal class NeoExchangeState {
    	private byte[] FRemoteRandom, FRandomSalt, FState;
        private bool FInner;
    	private void InternalGenerateState() {
            byte[] param = null, magic;
            byte[] uid = null;

            __Global.SetLength(ref param, 0);
            if (FInner)
                param = __Global.SBConcatArrays(this.GetRandom(), FRemoteRandom);
            else
                param = __Global.SBConcatArrays(FRemoteRandom, this.GetRandom());
            magic = __Global.BytesOfString("SBNFA");

            uint uidV = 0;
            __Global.SetLength(ref uid, 4);
            uid[0] = (byte)(uidV >> 24 & 255);
            uid[1] = (byte)(uidV >> 16 & 255);
            uid[2] = (byte)(uidV >> 8 & 255);
            uid[3] = (byte)(uidV & 255);

            param = __Global.SBConcatArrays(param, magic, uid);

            FState = __Global.EatAndDigest(param);

        }
        private byte[] InternalGetRandom() {
            byte[] F = __Global.EatAndDigest(__Global.SBConcatArrays(FRandomSalt, __Global.BytesOfString("20.0.8260.0"), __Global.BytesOfString("EBED47F9C66AA419")));
            int i;
            byte[] result = default(byte[]);
            __Global.SetLength(ref result, 32);
            int _to_ = 31;
            i = 0;
            if (i <= _to_) {
                do {
                    result[i] = (byte)(F[i] ^ F[i + 32]);
                } while (i++ != _to_);
            }
            __Global.ReleaseArray(ref F);
            return result;
        }
        private byte[] CalculateVerificator(byte[] Salt, byte[] Data, bool Beginning) {
            uint R;
            int i;
            byte[] result = null;
            byte V;
            byte[] tmp = default(byte[]);
            if ((FState == null ? 0 : FState.Length) < 64) {
                __Global.SetLength(ref tmp, 64);
                SBRandom.__Global.SBRndGenerate(tmp, 0, (tmp == null ? 0 : tmp.Length));
                return tmp;
            }
            if (Beginning)
                R = 19088743;
            else
                R = 1732584193;
            int _to_ = (FState == null ? 0 : FState.Length) - 1;
            i = 0;
            if (i <= _to_) {
                do {
                    R = R + FState[i];
                } while (i++ != _to_);
            }
            R = R % 258 + 12;
            if (Beginning)
                V = (byte)(65);
            else
                V = (byte)(153);
            __Global.SetLength(ref result, 512);
            __Global.FillChar(result, (result == null ? 0 : result.Length), V, 0);
            __Global.SBMove(Salt, 0, result, 0, (int)(__Global.Min((long)(Salt == null ? 0 : Salt.Length), (long)(result == null ? 0 : result.Length))));
            int _to_1 = (int)(R - 1);
            i = 0;
            if (i <= _to_1) {
                do {
                    result = __Global.EatAndDigest(__Global.SBConcatArrays(result, FState, Data));
                } while (i++ != _to_1);
            }
            tmp = result;
            return tmp;
        }
        private void SeedState(byte[] Data) {
            uint R;
            int i, size;
            byte[] tmp = null;
            if ((FState == null ? 0 : FState.Length) < 64) {
                __Global.SetLength(ref FState, 64);
                SBRandom.__Global.SBRndGenerate(FState, 0, (FState == null ? 0 : FState.Length));
                return;
            }
            R = 832058007;
            int _to_ = (FState == null ? 0 : FState.Length) - 1;
            i = 0;
            if (i <= _to_) {
                do {
                    R = (uint)((int)R + FState[i] * 37);
                } while (i++ != _to_);
            }
            R = R % 170 + 16;
            size = (int)(__Global.Max((long)(Data == null ? 0 : Data.Length), 512L));
            __Global.SetLength(ref tmp, size);
            __Global.FillChar(tmp, (tmp == null ? 0 : tmp.Length), (byte)(112), 0);
            __Global.SBMove(Data, 0, tmp, 0, (Data == null ? 0 : Data.Length));
            int _to_1 = (int)(R - 1);
            i = 0;
            if (i <= _to_1) {
                do {
                    tmp = __Global.EatAndDigest(__Global.SBConcatArrays(tmp, FState));
                } while (i++ != _to_1);
            }
            FState = tmp;
        }
        public NeoExchangeState(byte[] RemoteRandom, bool Inner) { 
            __Global.SetLength(ref this.FRemoteRandom, (RemoteRandom == null ? 0 : RemoteRandom.Length));
            __Global.SBMove(RemoteRandom, 0, this.FRemoteRandom, 0, (FRemoteRandom == null ? 0 : FRemoteRandom.Length));
            __Global.SetLength(ref FRandomSalt, 16);
            SBRandom.__Global.SBRndGenerate(FRandomSalt, 0, (FRandomSalt == null ? 0 : FRandomSalt.Length));
            FInner = Inner;
            InternalGenerateState();
        }
        public NeoExchangeState(byte[] RemoteRandom, byte[] RandomSalt, bool Inner) { 
            __Global.SetLength(ref this.FRemoteRandom, (RemoteRandom == null ? 0 : RemoteRandom.Length));
            __Global.SBMove(RemoteRandom, 0, this.FRemoteRandom, 0, (FRemoteRandom == null ? 0 : FRemoteRandom.Length));
            __Global.SetLength(ref this.FRandomSalt, (RandomSalt == null ? 0 : RandomSalt.Length));
            __Global.SBMove(RandomSalt, 0, this.FRandomSalt, 0, (FRandomSalt == null ? 0 : FRandomSalt.Length));
            FInner = Inner;
            InternalGenerateState();
        }
        public byte[] BeginExchange(byte[] Salt, byte[] RequestData) { 
            byte[] t;
            t = CalculateVerificator(Salt, RequestData, true);
            SeedState(t);
            return t;
        }
        public byte[] EndExchange(byte[] Salt, byte[] RequestData, byte[] ResponseData) { 
            byte[] t;
            t = CalculateVerificator(Salt, __Global.SBConcatArrays(RequestData, ResponseData), false);
            SeedState(t);
            return t;
        }
        public byte[] GetRandom() { 
            byte[] result;
            result = InternalGetRandom();
            return result;
        }
        public byte[] GetRandomSalt() { return FRandomSalt; }
    }

#endif

#if !DELPHI_NET
    internal class TSBGlobalObjectListElement {
        public object FObject;
        public TSBRegisterObjectNotifyFunc FNotifyFunc;
		public int FDisposeOrder;
    }
#endif

	
	internal class NeoInnerLayerEndpoint {
    	protected internal static void ConnectOuterLayer(IOuterLayer Intf, byte[] Random, int StartIndex, int Len) {
    		byte[] b, c = null;
    		try {
    			__Global.G_NeoExchangeIntf = Intf;
                if (__Global.G_NeoExchangeState == null) {
                    __Global.SetLength(ref c, Len);
                    __Global.SBMove(Random, 0, c, 0, (c == null ? 0 : c.Length));
                    __Global.G_NeoExchangeState = new NeoExchangeState(c, true);
                    __Global.RegisterGlobalObject(__Global.G_NeoExchangeState);
                    b = __Global.G_NeoExchangeState.GetRandom();
                    b = __Global.SBConcatArrays(b, __Global.EatAndDigest(__Global.SBConcatArrays(c, b)));
                    if (__Global.G_NeoExchangeIntf != null)
                        __Global.G_NeoExchangeIntf.Ack(b);
                }

    		} catch (Exception E) {
    			throw new Exception("Connection failed: " + E.Message);
    		}
    	}
	}
	
	
	
	
	

#if !DELPHI_NET

	internal class TElSwSBaseProcessingUnit {

        public TElSwSBaseProcessingUnit() : base() { }
        
        public virtual int Process(ArrayList Stack) { int result = 0; return result; }
        public virtual TElSwSBaseProcessingUnit.MetaClass GetMetaClass() { return TElSwSBaseProcessingUnit.MetaClass.Instance; }
        public class MetaClass {

            protected MetaClass() { }
            
            public virtual System.Type ActualType() { return typeof(TElSwSBaseProcessingUnit); }
            public virtual object @new() { return new TElSwSBaseProcessingUnit(); }
            public readonly static MetaClass Instance;

            static MetaClass() {
                Instance = new MetaClass();
            }
        }

	}
	
	
   	
    // descendant of TElSwSBaseProcessingUnit
	internal class TElSwSFailingProcessingUnit : TElSwSBaseProcessingUnit {
        public override int Process(ArrayList Stack) {
			int result = -1;
			return result;
		}
        public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass() { return TElSwSFailingProcessingUnit.MetaClass.Instance; }
        public new class MetaClass : TElSwSBaseProcessingUnit.MetaClass {

            protected MetaClass() { }
            
            public override System.Type ActualType() { return typeof(TElSwSFailingProcessingUnit); }
            public override object @new() { return new TElSwSFailingProcessingUnit(); }
            public readonly static new MetaClass Instance;

            static MetaClass() {
                Instance = new MetaClass();
            }
        }

	}


#endif


}
