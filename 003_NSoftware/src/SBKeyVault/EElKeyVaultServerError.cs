using System;
using SBJSON;

namespace SBKeyVault
{
	/// <summary>
	/// An error reply of the vault server: error 28677 (SB_KEY_VAULT_ERROR_SERVER_ERROR), the HTTP
	/// status as the supplementary code, and the server's own error code and text when its reply
	/// carried the usual JSON error body ({"error": {"code": ..., "message": ...}}).
	/// </summary>
	public class EElKeyVaultServerError : EElKeyVaultError
	{
		public EElKeyVaultServerError(int HttpStatus, string AMessage) : base(28677, HttpStatus, AMessage)
		{
		}

		/// <summary>
		/// Throws the server error for an HTTP reply other than the expected one. Details may be
		/// null (the body was not JSON).
		/// </summary>
		public static void Report(int HttpStatus, string HttpMessage, TElJsonObject Details)
		{
			string Text = "Server error " + HttpStatus.ToString();
			if (!SBStrUtils.__Global.StringIsEmpty(HttpMessage))
				Text = Text + " (" + HttpMessage + ")";
			TElJsonObject Error = Details != null ? Details.GetObjectIfExists("error") : null;
			if (Error != null)
			{
				string Code = Error.GetStringValue("code", "");
				string Message = Error.GetStringValue("message", "");
				if (Code.Length > 0)
					Text = Text + ": " + Code;
				if (Message.Length > 0)
					Text = Text + ": " + Message;
			}
			throw new EElKeyVaultServerError(HttpStatus, Text);
		}
	}
}
