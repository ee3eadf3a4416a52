using System;
using SBSftpCommon;

namespace SecureBlackbox
{
	/// <summary>
	/// Helpers of the readable components on the glue's: times as the glue's text (ISO 8601, "" for none), reply
	/// cells (one-element arrays) handed to the owner, invariant integer text, release, and the core exception.
	/// </summary>
	public static class SBComponentUtils
	{
		/// <summary>A time kept as the glue's text, as a .NET time ("" gives the empty time).</summary>
		public static DateTime DateTimeToDotNetTime(string Value)
		{
			return sbx200jo.w(Value);
		}

		/// <summary>A .NET time as the glue's text (the empty time gives "").</summary>
		public static string DotNetTimeToDateTime(DateTime Value)
		{
			return sbx200jo.d(Value);
		}

		public static bool[] BoolToBCB(bool Value)
		{
			return sbx200jo.b(Value);
		}

		public static bool BCBToBool(bool[] Value)
		{
			return sbx200jo.a(Value);
		}

		public static int[] SFTPErrorToPascal(int Value)
		{
			return sbx200jo.c(Value);
		}

		public static int PascalIntToSFTPError(int[] Value)
		{
			return sbx200jo.a(Value);
		}

		public static string[] StringToPascalString(string Value)
		{
			return sbx200jo.p(Value);
		}

		public static string PascalStringToString(string[] Value)
		{
			return sbx200jo.a(Value);
		}

		public static string IntToStr(long Value)
		{
			return sbx200jo.a(Value);
		}

		/// <summary>Clears the reference, then disposes the object when it is disposable.</summary>
		public static void FreeAndNil(ref object Obj)
		{
			SBUtils.__Global.FreeAndNil(ref Obj);
		}

		/// <summary>Raises the core exception with the code and text.</summary>
		public static void RaiseError(int ErrorCode, string Message)
		{
			sbx200jo.b(ErrorCode, Message);
		}
	}

	/// <summary>
	/// SFTP statuses (SSH_FX_*) both ways with the component's operation status the owner's handlers set (ostOk 1,
	/// ostNoSuchFile 2, ostAccessDenied 3, ostWriteProtect 4, ostUnsupported 5, ostInvalidParameter 6, ostEOF 7), the
	/// status text sent with it, and failures re-raised as the core exception with a context text.
	/// A status with no operation status of its own (SSH_FX_FAILURE and the rest) is 0 to the handler; 0 and any
	/// value the handlers don't know go back as SSH_FX_FAILURE.
	/// </summary>
	public static class SBErrorUtils
	{
		public static int SFTPStatusToError(int Status)
		{
			switch (Status)
			{
				case SBSftpCommon.__Global.SSH_FX_OK: return 1;
				case SBSftpCommon.__Global.SSH_FX_NO_SUCH_FILE:
				case SBSftpCommon.__Global.SSH_FX_NO_SUCH_PATH: return 2;
				case SBSftpCommon.__Global.SSH_FX_PERMISSION_DENIED: return 3;
				case SBSftpCommon.__Global.SSH_FX_WRITE_PROTECT: return 4;
				case SBSftpCommon.__Global.SSH_FX_OP_UNSUPPORTED: return 5;
				case SBSftpCommon.__Global.SSH_FX_INVALID_PARAMETER: return 6;
				case SBSftpCommon.__Global.SSH_FX_EOF: return 7;
				default: return 0;
			}
		}

		public static int ErrorToSFTPStatus(int Error)
		{
			switch (Error)
			{
				case 1: return SBSftpCommon.__Global.SSH_FX_OK;
				case 2: return SBSftpCommon.__Global.SSH_FX_NO_SUCH_FILE;
				case 3: return SBSftpCommon.__Global.SSH_FX_PERMISSION_DENIED;
				case 4: return SBSftpCommon.__Global.SSH_FX_WRITE_PROTECT;
				case 5: return SBSftpCommon.__Global.SSH_FX_OP_UNSUPPORTED;
				case 6: return SBSftpCommon.__Global.SSH_FX_INVALID_PARAMETER;
				case 7: return SBSftpCommon.__Global.SSH_FX_EOF;
				default: return SBSftpCommon.__Global.SSH_FX_FAILURE;
			}
		}

		/// <summary>The status text of an operation status ("" for ostOk).</summary>
		public static string ErrorToMessage(int Error)
		{
			switch (Error)
			{
				case 1: return "";
				case 2: return SBSimpleSFTPServer.__Global.SFileNotFound;
				case 3: return SBSimpleSFTPServer.__Global.SPermissionDenied;
				case 4: return "Write protected";
				case 5: return "Operation not supported";
				case 6: return "Invalid parameter";
				case 7: return "End of file";
				default: return SBSimpleSFTPServer.__Global.SOperationFailed;
			}
		}

		/// <summary>Raises the failure as the core exception, the context text before its message (keeps a library code).</summary>
		public static void RaiseFromException(Exception E, string Message)
		{
			sbx200ki.a(E, Message);
		}
	}
}
