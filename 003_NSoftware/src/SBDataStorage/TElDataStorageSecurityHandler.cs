/*
 * Declares two types. TElDSReadObjectProps is an internal holder that bundles a destination
 * stream, a storage object, an untyped data value and a security handler. Each of these is set
 * once in the constructor and read only through properties. EElDataStorageSecurityHandlerError is
 * the exception type for security handler failures, and every one of its constructors forwards its
 * arguments unchanged to ESecureBlackboxError.
 */
using System;
using SBCustomCertStorage;
using SBBaseClasses;
using SBUtils;
using SBConstants;
using SBTypes;
using SBASN1Tree;
using SBCrypto;
using SBASN1;
using SBPKCS7;
using SBRDN;
using SBX509;
using SBRSA;
using SBPublicKeyCrypto;
using SBMessages;

namespace SBDataStorage {
/// <summary>
/// Bundles the inputs of one object read so they travel together as a single value; only the
/// constructor sets the fields.
/// </summary>
internal class TElDSReadObjectProps : TSBDisposableBase {
protected internal System.IO.Stream FDestStream;
protected internal TElCustomDataStorageObject FObj;
/// <summary>
/// Typed as object, so any value or null can ride along, and readers must cast it themselves.
/// </summary>
protected internal object FData;
protected internal TElCustomDataStorageSecurityHandler FHandler;

/// <summary>
/// Stores the four references as given, with no null check and no change to the stream.
/// </summary>
public TElDSReadObjectProps(System.IO.Stream DestStream, TElCustomDataStorageObject Obj, object Data, TElCustomDataStorageSecurityHandler Handler)
                                                                                                                                                : base() {
FDestStream = DestStream;
FObj = Obj;
FData = Data;
FHandler = Handler;
}

public System.IO.Stream DestStream { get {
return FDestStream;
} }public TElCustomDataStorageObject Obj { get {
return FObj;
} }public object Data { get {
return FData;
} }public TElCustomDataStorageSecurityHandler Handler { get {
return FHandler;
} }};
/// <summary>
/// Each constructor only forwards its arguments to the base constructor of the same shape and adds
/// no state. The overloads differ in whether they carry an error code, a supplementary code, an
/// inner exception, a flag or format parameters.
/// </summary>
public class EElDataStorageSecurityHandlerError : ESecureBlackboxError {
public EElDataStorageSecurityHandlerError(string AMessage)
                                          : base(AMessage) {
}
public EElDataStorageSecurityHandlerError(int AErrorCode, string AMessage)
                                          : base(AErrorCode,AMessage) {
}
public EElDataStorageSecurityHandlerError(int AErrorCode, int ASupplErrorCode, string AMessage)
                                          : base(AErrorCode,ASupplErrorCode,AMessage) {
}
/// <summary>
/// Keeps the causing exception attached, so the first failure stays reachable when the error
/// surfaces as this type.
/// </summary>
public EElDataStorageSecurityHandlerError(int AErrorCode, string AMessage, Exception InnerException)
                                          : base(AErrorCode,AMessage,InnerException) {
}
public EElDataStorageSecurityHandlerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
                                          : base(AErrorCode,AMessage,AInsertErrorCodeToMessage) {
}
/// <summary>
/// From here on, the message is a format string, and its parameters follow it to the base in the
/// same order.
/// </summary>
public EElDataStorageSecurityHandlerError(int AErrorCode, string AMessageFormat, string Param1)
                                          : base(AErrorCode,AMessageFormat,Param1) {
}
public EElDataStorageSecurityHandlerError(int AErrorCode, string AMessageFormat, int Param1)
                                          : base(AErrorCode,AMessageFormat,Param1) {
}
public EElDataStorageSecurityHandlerError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
                                          : base(AErrorCode,AMessageFormat,Param1,Param2) {
}
public EElDataStorageSecurityHandlerError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
                                          : base(AErrorCode,AMessageFormat,Param1,Param2) {
}
public EElDataStorageSecurityHandlerError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
                                          : base(AErrorCode,AMessageFormat,Param1,Param2) {
}
public EElDataStorageSecurityHandlerError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
                                          : base(AErrorCode,AMessageFormat,Param1,Param2) {
}
public EElDataStorageSecurityHandlerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
                                          : base(AErrorCode,AMessageFormat,Param1,Param2,Param3) {
}
public EElDataStorageSecurityHandlerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
                                          : base(AErrorCode,AMessageFormat,Param1,Param2,Param3) {
}
public EElDataStorageSecurityHandlerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
                                          : base(AErrorCode,AMessageFormat,Param1,Param2,Param3,Param4) {
}
/// <summary>
/// These overloads carry a supplementary code beside the main one, placed ahead of the format
/// string.
/// </summary>
public EElDataStorageSecurityHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
                                          : base(AErrorCode,ASupplErrorCode,AMessageFormat,Param1) {
}
public EElDataStorageSecurityHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
                                          : base(AErrorCode,ASupplErrorCode,AMessageFormat,Param1) {
}
public EElDataStorageSecurityHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
                                          : base(AErrorCode,ASupplErrorCode,AMessageFormat,Param1,Param2) {
}
public EElDataStorageSecurityHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
                                          : base(AErrorCode,ASupplErrorCode,AMessageFormat,Param1,Param2) {
}
public EElDataStorageSecurityHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
                                          : base(AErrorCode,ASupplErrorCode,AMessageFormat,Param1,Param2) {
}
}
}
