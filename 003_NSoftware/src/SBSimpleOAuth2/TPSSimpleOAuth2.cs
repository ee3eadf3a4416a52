/*
 * Declares the simple OAuth2 client's browser-launch and wait callbacks, together with its error
 * codes and message texts. The texts include three HTML pages served back to the browser.
 */
using System;
using SBMessages;
using SBUtils;
using SBHTTPConnectionClient;
using SBHTTPCommon;
using SBConstants;
using TimeSpan = System.TimeSpan;

namespace SBSimpleOAuth2
{
	public delegate void TSBSimpleOAuth2LaunchBrowserEvent(System.Object Sender, string URL);
	/// <summary>
	/// TimeLeft counts down the remaining wait, and the handler sets Stop to end the wait early.
	/// </summary>
	public delegate void TSBSimpleOAuth2WaitEvent(System.Object Sender, UInt32 TimeLeft, ref bool Stop);

	public static class __Global
	{
		/// <summary>
		/// 2560 is 0xA00, and each code below is this flag plus 1 to 9 (0xA01 to 0xA09), so every
		/// code has the flag bits set.
		/// </summary>
		public const int ERROR_OAUTH2_SIMPLE_ERROR_FLAG = 2560;
		public const int SB_SIMPLE_OAUTH2_ERROR_NO_HTTPS_CLIENT = 2561;
		public const int SB_SIMPLE_OAUTH2_ERROR_AUTH_NOT_STARTED = 2562;
		public const int SB_SIMPLE_OAUTH2_ERROR_INVALID_AUTH_CODE = 2563;
		public const int SB_SIMPLE_OAUTH2_ERROR_AUTH_FAILED = 2564;
		public const int SB_SIMPLE_OAUTH2_ERROR_NO_LAUNCH_BROWSER_HANDLER = 2565;
		public const int SB_SIMPLE_OAUTH2_ERROR_TIMEOUT = 2566;
		public const int SB_SIMPLE_OAUTH2_ERROR_CANCELLED = 2567;
		public const int SB_SIMPLE_OAUTH2_ERROR_EXPIRED = 2568;
		public const int SB_SIMPLE_OAUTH2_ERROR_INVALID_GRANT_TYPE = 2569;

        /// <summary>
        /// The message texts follow the same order as the error codes above, from missing HTTP
        /// client to invalid grant type.
        /// </summary>
        internal const string SHttpClientNotFound = "Property TElSimpleOAuth2Client.HTTPClient does not point to a transport component";
		internal const string SAuthorizationNotStarted = "Authorization not started; call StartAuthorization() method first";
		internal const string SEmptyAuthorizationCode = "Authorization code could not be empty";
		internal const string SAuthorizationFailed = "Authorization failed";
		internal const string SNoLaunchBrowserHandler = "No TElSimpleOAuth2Client.OnLaunchBrowser event handler available";
		internal const string SAuthorizationTimedOut = "Timeout exceeded while waiting for authorization code";
		/// <summary>
		/// Pages returned to the browser after a success or a failure.
		/// </summary>
		internal const string SDefaultSuccessResponse = "<html><head><title>Authorization succeeded</title></head><body><center><h1 style=\"color:green\">Authorization succeeded</h1>Please close the tab or window</center></body></html>";
		internal const string SDefaultFailureResponse = "<html><head><title>Authorization failed</title></head><body><center><h1 style=\"color:red\">Authorization failed</h1>Please close the tab or window</center></body></html>";
		/// <summary>
		/// The script replaces the first "#" in the page URL with "?" and reloads that URL after
		/// 500 ms, so values passed after the fragment marker are sent again as query parameters.
		/// For example, /cb#code=x becomes /cb?code=x.
		/// </summary>
		internal const string SDefaultAnchorCatchPage = "<html><head><link rel=\"icon\" href=\"data:,\"></head>"
			+ "<body><script>function sendAnchor() { var newurl = document.URL.replace(\"#\", \"?\"); setTimeout(() => { window.location.href = newurl; }, 500); } window.onload = sendAnchor;</script></body></html>";
		internal const string SAuthorizationCancelled = "The user has cancelled the autothorization process";
		internal const string SEmptyCustomParamName = "Name of custom parameter must not be empty";
		/// <summary>
		/// Uses a .NET composite format slot {0} for the expiry time, not the printf-style markers
		/// used in other message strings.
		/// </summary>
		internal const string SAccessTokenExpired = "Current access token has expired at {0} (UTC)";
		internal const string SInvalidGrantType = "Invalid or inappropriate grant type";
    }
}
