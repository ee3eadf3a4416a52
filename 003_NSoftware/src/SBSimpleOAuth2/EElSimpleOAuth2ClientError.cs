/*
 * Defines the error type for the simple OAuth2 client, derived from ESecureBlackboxError, with no
 * state or logic of its own. Every constructor hands its arguments unchanged to the base
 * constructor with the same parameter list, so message building and error-code handling happen in
 * the base class.
 */
using System;
using SBBaseClasses;

namespace SBSimpleOAuth2 {
/// <summary>
/// Being a distinct subtype lets callers catch OAuth2 client failures separately from other
/// ESecureBlackboxError errors.
/// </summary>
public class EElSimpleOAuth2ClientError : ESecureBlackboxError
{
  public EElSimpleOAuth2ClientError(string AMessage) : base(AMessage) {}
  public EElSimpleOAuth2ClientError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}

  public EElSimpleOAuth2ClientError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}

  /// <summary>
  /// This is the only overload that takes an inner exception, so it is the one to use when wrapping
  /// a failure that has already been caught.
  /// </summary>
  public EElSimpleOAuth2ClientError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
  public EElSimpleOAuth2ClientError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}

  /// <summary>
  /// The format overloads accept int and string parameters only in the listed orders; for example,
  /// a call with code, format, "a", 1, "b" matches none of them and will not compile.
  /// </summary>
  public EElSimpleOAuth2ClientError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
  public EElSimpleOAuth2ClientError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}

  public EElSimpleOAuth2ClientError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
  public EElSimpleOAuth2ClientError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
  public EElSimpleOAuth2ClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
  public EElSimpleOAuth2ClientError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

  public EElSimpleOAuth2ClientError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
  public EElSimpleOAuth2ClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

  /// <summary>
  /// Four format parameters are supported only when all four are ints and no supplementary code is
  /// given.
  /// </summary>
  public EElSimpleOAuth2ClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}

  /// <summary>
  /// Overloads with a supplementary error code take at most two format parameters.
  /// </summary>
  public EElSimpleOAuth2ClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
  public EElSimpleOAuth2ClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

  public EElSimpleOAuth2ClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
  public EElSimpleOAuth2ClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
  public EElSimpleOAuth2ClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
}
}
