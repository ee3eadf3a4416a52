using System;
using SBConstants;
using SBUtils;
using SBX509;
using SBPublicKeyCrypto;
using SBASN1;
using SBRDN;
using SBOCSPCommon;
using SBTypes;
using SBSHA;

namespace SBOCSPCommon
{
    public class __Global
    {
		public const short oseSuccessful = (short)(0);
		public const short oseMalformedRequest = (short)(1);
		public const short oseInternalError = (short)(2);
		public const short oseTryLater = (short)(3);
		public const short oseUnused1 = (short)(4);
		public const short oseSigRequired = (short)(5);
		public const short oseUnauthorized = (short)(6);
		public const short csGood = (short)(0);
		public const short csRevoked = (short)(1);
		public const short csUnknown = (short)(2);
		public const short ritName = (short)(0);
		public const short ritKeyHash = (short)(1);
		public const int ERROR_FACILITY_OCSP = (int)(77824);
		public const int ERROR_OCSP_PROTOCOL_ERROR_FLAG = (int)(2048);
		public const int SB_OCSP_ERROR_NO_CERTIFICATES = (int)(79873L);
		public const int SB_OCSP_ERROR_NO_ISSUER_CERTIFICATES = (int)(79874L);
		public const int SB_OCSP_ERROR_WRONG_DATA = (int)(79875L);
		public const int SB_OCSP_ERROR_NO_EVENT_HANDLER = (int)(79876L);
		public const int SB_OCSP_ERROR_NO_PARAMETERS = (int)(79877L);
		public const int SB_OCSP_ERROR_NO_REPLY = (int)(79878L);
		public const int SB_OCSP_ERROR_WRONG_SIGNATURE = (int)(79879L);
		public const int SB_OCSP_ERROR_UNSUPPORTED_ALGORITHM = (int)(79880L);
		public const int SB_OCSP_ERROR_INVALID_RESPONSE = (int)(79881L);
		public const int SB_OCSP_ERROR_WRONG_HTTP_REPLY = (int)(79882L);
		public static readonly SBConstants.TByteArrayConst SB_OCSP_OID_BASIC_RESPONSE = (SBConstants.TByteArrayConst)("1.3.6.1.5.5.7.48.1.1");
		public static readonly SBConstants.TByteArrayConst SB_OCSP_OID_NONCE = (SBConstants.TByteArrayConst)("1.3.6.1.5.5.7.48.1.2");
		public static readonly SBConstants.TByteArrayConst SB_OCSP_OID_OCSP_RESPONSE = (SBConstants.TByteArrayConst)("1.3.6.1.5.5.7.48.1");
		public static readonly SBConstants.TByteArrayConst SB_OID_OCSP_RESPONSE = (SBConstants.TByteArrayConst)("1.3.6.1.5.5.7.16.2");
        
        public static int ReasonFlagToEnum(int Value)
        {
            int Result;
            switch (Value)
            {
                case 1:
                case 3:
                    Result = 0;
                    break;
                case 2:
                    Result = 1;
                    break;
                case 4:
                    Result = 2;
                    break;
                case 8:
                    Result = 3;
                    break;
                case 16:
                    Result = 4;
                    break;
                case 32:
                    Result = 5;
                    break;
                case 64:
                    Result = 6;
                    break;
                case 128:
                    Result = 0;
                    break;
                case 256:
                    Result = 8;
                    break;
                case 512:
                    Result = 9;
                    break;
                case 1024:
                    Result = 10;
                    break;
                default:
                    Result = 0;
                    break;
                    }
            return Result;
        }
        
        public static int EnumToReasonFlag(int Value)
        {
            int Result;
            switch (Value)
            {
                case 1:
                    Result = 2;
                    break;
                case 2:
                    Result = 4;
                    break;
                case 3:
                    Result = 8;
                    break;
                case 4:
                    Result = 16;
                    break;
                case 5:
                    Result = 32;
                    break;
                case 6:
                    Result = 64;
                    break;
                case 8:
                    Result = 256;
                    break;
                case 9:
                    Result = 512;
                    break;
                case 10:
                    Result = 1024;
                    break;
                default:
                    Result = 1;
                    break;
                    }
            return Result;
        }
        
        public static byte[] ReadAsnInteger(byte[] IntBuf)
        {
            byte[] Result = null;
            if ((IntBuf != null ? IntBuf.Length : 0) > 0 && IntBuf[0] == 0) {
                SBUtils.__Global.SetLength(ref Result, IntBuf.Length - 1);
                if (IntBuf.Length > 1) {
                    SBUtils.__Global.SBMove(IntBuf, 1, Result, 0, (Result != null ? Result.Length : 0));
                }
                
            } else {
                Result = SBUtils.__Global.CloneArray(IntBuf);
            }
            
            return Result;
        }
        
        public static string GetOCSPServerErrorStr(short Code)
        {
            string Result;
            switch (Code)
            {
                case oseSuccessful:
                    Result = "success";
                    break;
                case oseMalformedRequest:
                    Result = "malformed request";
                    break;
                case oseInternalError:
                    Result = "internal error";
                    break;
                case oseTryLater:
                    Result = "try later";
                    break;
                case oseUnused1:
                    Result = "unused";
                    break;
                case oseSigRequired:
                    Result = "signature required";
                    break;
                case oseUnauthorized:
                    Result = "unauthorized";
                    break;
                default:
                    Result = "unknown";
                    break;
                    }
            return Result;
        }
        
    }

    public class EElOCSPError : SBBaseClasses.ESecureBlackboxError
    {
        public EElOCSPError(string AMessage) : base(AMessage)
        {
        }
        
        public EElOCSPError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }
        
        public EElOCSPError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }
        
        public EElOCSPError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }
        
        public EElOCSPError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }
        
        public EElOCSPError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }
        
        public EElOCSPError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }
        
        public EElOCSPError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElOCSPError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElOCSPError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElOCSPError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElOCSPError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        
        public EElOCSPError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        
        public EElOCSPError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }
        
        public EElOCSPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        
        public EElOCSPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        
        public EElOCSPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElOCSPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElOCSPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }
    public class Unit : __Global
    {
    }
}
namespace SBOCSPCommon
{
    public class EElOCSPParseError : SBBaseClasses.ESecureBlackboxError
    {
        public EElOCSPParseError(string AMessage) : base(AMessage)
        {
        }
        
        public EElOCSPParseError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }
        
        public EElOCSPParseError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }
        
        public EElOCSPParseError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }
        
        public EElOCSPParseError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }
        
        public EElOCSPParseError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }
        
        public EElOCSPParseError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }
        
        public EElOCSPParseError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElOCSPParseError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElOCSPParseError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElOCSPParseError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElOCSPParseError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        
        public EElOCSPParseError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        
        public EElOCSPParseError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }
        
        public EElOCSPParseError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        
        public EElOCSPParseError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        
        public EElOCSPParseError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElOCSPParseError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElOCSPParseError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }
    internal static class TElOCSPServerError
    {
		public static short Value;
	}
    
}

namespace SBOCSPCommon
{
    internal static class TElOCSPCertificateStatus
    {
		public static short Value;
	}
}


namespace SBOCSPCommon
{
    internal static class TElResponderIDType
    {
		public static short Value;
	}
}

namespace SBOCSPCommon
{
    internal static class TElOCSPReplyArray
    {
		public static short[] Values;
    }
}
