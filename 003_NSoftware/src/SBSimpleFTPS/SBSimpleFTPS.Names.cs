using System;
using SBTypes;

namespace SBSimpleFTPS
{
	/// <summary>
	/// Entry kinds the client compares TElFTPFileInfo.FileType with; the same values as the
	/// listing parsers write (fetDirectory, fetFile ... of __Global).
	/// </summary>
	public static class TElFTPFileType
	{
		public const short ftUnknown = 0;
		public const short ftDirectory = 1;
		public const short ftFile = 2;
		public const short ftSymlink = 3;
		public const short ftSpecial = 4;
		public const short ftCurrentDirectory = 5;
		public const short ftParentDirectory = 6;
	}

	/// <summary>
	/// The multi-file operations' names for the OperationErrorHandling values: raise on the first
	/// failure, or go on and report nothing at the end.
	/// </summary>
	public static class TSBFTPClientOperationErrorHandlingAction
	{
		public const TSBOperationErrorHandling ftpehaTryAll = TSBOperationErrorHandling.oehTryAllItems;
		public const TSBOperationErrorHandling ftpehaRaise = TSBOperationErrorHandling.oehStopOnFailure;
		public const TSBOperationErrorHandling ftpehaIgnore = TSBOperationErrorHandling.oehIgnoreErrors;
	}

	/// <summary>The formatted-message forms the client raises with (params in a Pascal-style array).</summary>
	public partial class EElFTPSError
	{
		public EElFTPSError(int AErrorCode, string AMessageFormat, object[] Params)
			: base(AErrorCode, FormatMessage(AMessageFormat, Params))
		{
		}

		public EElFTPSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, object[] Params)
			: base(AErrorCode, ASupplErrorCode, FormatMessage(AMessageFormat, Params))
		{
		}

		internal static string FormatMessage(string AMessageFormat, object[] Params)
		{
			if (Params == null || Params.Length == 0)
				return AMessageFormat;
			return String.Format(SBBaseClasses.__Global.UnifyFormatString(AMessageFormat), Params);
		}
	}
}
