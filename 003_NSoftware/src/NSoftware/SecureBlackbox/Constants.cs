/*
 * Defines groups of integer constants: error bases and error codes, plus option values for error
 * origin and severity, file transfer and copy modes, case conversion, SSL/TLS versions, transport
 * configurations, operation status, revocation checks, message encoding and conversion mode. Each
 * group is a class that holds only public const ints and a default constructor. Every group except
 * ErrorBases, ErrorCodes and ConversionMode carries an sbx200jk attribute whose argument is the
 * class's own name.
 */
using System;
namespace nsoftware.SecureBlackbox {
/// <summary>
/// General is 0x00100000, and the component bases rise in steps of 0x00100000 from 0x01000000 to
/// 0x02900000; Component27 then moves up to 0x03000000, and Component28 follows one step later.
/// </summary>
public class ErrorBases {
public const int General = 1048576;
public const int Component01 = 16777216; // 0x01000000
public const int Component02 = 17825792; // 0x01100000
public const int Component03 = 18874368; // 0x01200000
public const int Component04 = 19922944; // 0x01300000
public const int Component05 = 20971520; // 0x01400000
public const int Component06 = 22020096; // 0x01500000
public const int Component07 = 23068672; // 0x01600000
public const int Component08 = 24117248; // 0x01700000
public const int Component09 = 25165824; // 0x01800000
public const int Component10 = 26214400; // 0x01900000
public const int Component11 = 27262976; // 0x01A00000
public const int Component12 = 28311552; // 0x01B00000
public const int Component13 = 29360128; // 0x01C00000
public const int Component14 = 30408704; // 0x01D00000
public const int Component15 = 31457280; // 0x01E00000
public const int Component16 = 32505856; // 0x01F00000
public const int Component17 = 33554432; // 0x02000000
public const int Component18 = 34603008; // 0x02100000
public const int Component19 = 35651584; // 0x02200000
public const int Component20 = 36700160; // 0x02300000
public const int Component21 = 37748736; // 0x02400000
public const int Component22 = 38797312; // 0x02500000
public const int Component23 = 39845888; // 0x02600000
public const int Component24 = 40894464; // 0x02700000
public const int Component25 = 41943040; // 0x02800000
public const int Component26 = 42991616; // 0x02900000
public const int Component27 = 50331648; // 0x03000000
public const int Component28 = 51380224; // 0x03100000
public ErrorBases () {}
}
/// <summary>
/// Each code is General plus an offset: 1 to 8 for the general codes, and 0x101 or 0x102 for the
/// file codes; for example, InvalidValue is 1048576 + 4 = 1048580, the code AuthenticationState
/// reports on a bad load.
/// </summary>
public class ErrorCodes {
public const int UnsupportedOperation = 1048577; // 0x00100001
public const int InvalidState = 1048578; // 0x00100002
public const int InvalidParameter = 1048579; // 0x00100003
public const int InvalidValue = 1048580; // 0x00100004
public const int OperationFailed = 1048581; // 0x00100005
public const int NotFound = 1048582; // 0x00100006
public const int AlreadyExists = 1048583; // 0x00100007
public const int Cancelled = 1048584; // 0x00100008
public const int FileNotFound = 1048833; // 0x00100101
public const int FileAccessDenied = 1048834; // 0x00100102
public ErrorCodes () {}
}
[sbx200jk("ErrorOriginType")]
public class ErrorOriginType {
public const int Local = 0;
public const int Remote = 1;
public ErrorOriginType () {}
}
[sbx200jk("ErrorSeverityType")]
public class ErrorSeverityType {
public const int Info = 0;
public const int Warning = 1;
public const int Fatal = 2;
public ErrorSeverityType () {}
}
[sbx200jk("FileTransferMode")]
public class FileTransferMode {
public const int Undefined = 0;
public const int Binary = 1;
public const int Text = 2;
public const int TextUnix = 3;
public const int TextWindows = 4;
public const int TextMac = 5;
public const int TextAuto = 6;
public FileTransferMode () {}
}
[sbx200jk("FileCopyMode")]
public class FileCopyMode {
public const int Copy = 0;
public const int Move = 1;
public const int CopyDelete = 2;
public FileCopyMode () {}
}
[sbx200jk("CaseConversionType")]
public class CaseConversionType {
public const int None = 0;
public const int Lower = 1;
public const int Upper = 2;
public CaseConversionType () {}
}
/// <summary>
/// Each version is a distinct power of two, so versions combine by OR; for example, TLS12 | TLS13 =
/// 16 + 32 = 48.
/// </summary>
[sbx200jk("SSLVersion")]
public class SSLVersion {
public const int SSL2 = 1;
public const int SSL3 = 2;
public const int TLS1 = 4;
public const int TLS11 = 8;
public const int TLS12 = 16; // 0x00000010
public const int TLS13 = 32; // 0x00000020
public SSLVersion () {}
}
[sbx200jk("SecureTransportPredefinedConfiguration")]
public class SecureTransportPredefinedConfiguration {
public const int Default = 0;
public const int Compatible = 1;
public const int Insecure = 2;
public const int Secure = 3;
public SecureTransportPredefinedConfiguration () {}
}
/// <summary>
/// Values here start at 1 rather than 0, so 0 matches no named status.
/// </summary>
[sbx200jk("OperationStatusType")]
public class OperationStatusType {
public const int Info = 1;
public const int Warning = 2;
public const int Error = 3;
public const int Fatal = 4;
public const int Progress = 5;
public const int Success = 6;
public const int Cancelled = 7;
public OperationStatusType () {}
}
/// <summary>
/// The Any and All options come in both orders (AnyCRLOrOCSP = 7, AnyOCSPOrCRL = 8), so the two are
/// distinct values.
/// </summary>
[sbx200jk("RevocationCheckOption")]
public class RevocationCheckOption {
public const int None = 0;
public const int Auto = 1;
public const int AllCRL = 2;
public const int AllOCSP = 3;
public const int AllCRLAndOCSP = 4;
public const int AnyCRL = 5;
public const int AnyOCSP = 6;
public const int AnyCRLOrOCSP = 7;
public const int AnyOCSPOrCRL = 8;
public RevocationCheckOption () {}
}
[sbx200jk("MessageEncoding")]
public class MessageEncoding {
public const int Default = 0;
public const int Binary = 1;
public const int Base64 = 2;
public MessageEncoding () {}
}
/// <summary>
/// Unlike its neighbours, this group has no sbx200jk attribute.
/// </summary>
public class ConversionMode {
public const int Auto = 0;
public const int Enabled = 1;
public const int Disabled = 2;
public ConversionMode () {}
}

}
