/*
 * Declares authentication event signatures and a three-valued result enum whose values are
 * re-exported as constants. It also defines numeric auth error codes and their message texts.
 */
using System;
using SBDC;
using SBX509;

namespace SBDCAuth
{
	/// <summary>
	/// DoContinue is passed by ref, so a handler can write back whether the start goes ahead.
	/// </summary>
	public delegate void TSBDCAuthStartEvent(object Sender, byte[] Data, DateTime StartTime, ref bool DoContinue);

	public enum TSBAuthResult
	{
		arSuccess		= 0x0000,
		arFailure		= 0x0001,
		arFurtherAuthNeeded		= 0x0002,
	}


	/// <summary>
	/// Cert is passed by ref, so the handler supplies the signing certificate through it.
	/// </summary>
	public delegate void TSBDCAuthSigningCertNeededEvent(object Sender, byte[] Data, DateTime StartTime, ref TElX509Certificate Cert);

	public static class __Global 	{
		public const TSBAuthResult arSuccess = TSBAuthResult.arSuccess;
		public const TSBAuthResult arFailure = TSBAuthResult.arFailure;
		public const TSBAuthResult arFurtherAuthNeeded = TSBAuthResult.arFurtherAuthNeeded;
		/// <summary>
		/// Base for the auth error codes, each of which adds an offset. For example,
		/// SB_AUTH_ERROR_INVALID_AUTH_TOKEN = 0x1100 + 0x0006 = 0x1106 (4358).
		/// </summary>
		public const int SB_AUTH_ERROR = 0x1100;
		public const int SB_AUTH_ERROR_UNSUPPORTED_OPERATION = SB_AUTH_ERROR + 0x0001;
		public const int SB_AUTH_ERROR_TOKEN_READONLY = SB_AUTH_ERROR + 0x0002;
		public const int SB_AUTH_ERROR_OBJECT_NOT_INITIALIZED = SB_AUTH_ERROR + 0x0003;
		public const int SB_AUTH_ERROR_BAD_ASYNC_STATE = SB_AUTH_ERROR + 0x0004;
		public const int SB_AUTH_ERROR_CANCELLED_BY_USER = SB_AUTH_ERROR + 0x0005;
		public const int SB_AUTH_ERROR_INVALID_AUTH_TOKEN = SB_AUTH_ERROR + 0x0006;
		public const int SB_DC_AUTH_NONCE_LENGTH = 8;
		internal const string STokenReadOnly = "The token is read-only";
		internal const string SObjectNotInitialized = "Object is not initialized";
		internal const string SBadAsyncState = "Bad async state";
		internal const string SCancelledByUser = "Cancelled by user";
		internal const string SInvalidAuthToken = "Invalid auth token";

	}
}
