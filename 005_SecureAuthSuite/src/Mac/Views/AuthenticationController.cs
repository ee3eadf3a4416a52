using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Threading;
using AppKit;
using Foundation;
using IRP.Common;
using Secure.Auth.Suite.Common.Extensions;
using Secure.Auth.Suite.Common.Models.IRP;
using Secure.Auth.Suite.Mac.Extensions;
using Secure.Auth.Suite.Mac.Models;

namespace Secure.Auth.Suite.Mac.Views
{
    /// <summary>
    /// Sign in to the IRP server with domain, user id and password; on success the account is
    /// stored and the screen that asked is shown again, handed the connected client.
    /// </summary>
    [Register("AuthenticationController")]
    public class AuthenticationController : BaseController
    {
        private ViewState _returnTo = ViewState.Products;

        public static AuthenticationController NewInstance()
        {
            return NSStoryboard.FromName("Main", null).InstantiateControllerWithIdentifier("AuthenticationCtrl") as AuthenticationController;
        }

        public AuthenticationController(IntPtr handle) : base(handle)
        {
        }

        [Outlet]
        NSTextField TfDomain { get; set; }

        [Outlet]
        NSTextField TfUserId { get; set; }

        [Outlet]
        NSSecureTextField TfPassword { get; set; }

        [Outlet]
        NSTextField TfError { get; set; }

        [Outlet]
        NSButton BtnSignIn { get; set; }

        [Outlet]
        NSImageView ImgLoading { get; set; }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            ShowAccount();
        }

        /// <summary>
        /// The data is the screen to return to.
        /// </summary>
        public override void SetData(object data)
        {
            if (data is ViewState state)
                _returnTo = state;

            if (ViewLoaded)
                ShowAccount();
        }

        private void ShowAccount()
        {
            var account = _sharedActions?.SessionUser?.Account;
            if (account != null)
            {
                TfDomain.SetText(account.Domain);
                TfUserId.SetText(account.UserId);
            }

            TfPassword.SetText();
            TfError.Hide();
            ImgLoading.Hide();
            BtnSignIn.Enable();
        }

        private void ShowError(string message)
        {
            TfError.SetText(message);
            TfError.Show();
            ImgLoading.Hide();
            BtnSignIn.Enable();
        }

        [Action("OnSignInClicked:")]
        void OnSignInClicked(NSObject sender)
        {
            var domain = TfDomain.StringValue?.Trim();
            var userId = TfUserId.StringValue?.Trim();
            var password = TfPassword.StringValue;
            if (domain.IsNullOrEmpty() || userId.IsNullOrEmpty() || password.IsNullOrEmpty())
            {
                ShowError(Resources.ErrInvalidCredentials);
                return;
            }

            TfError.Hide();
            BtnSignIn.Disable();
            ImgLoading.Show();
            LockApp();

            ThreadPool.QueueUserWorkItem(_ =>
            {
                string error;
                try
                {
                    var client = IrpClient.Create(domain);
                    client.Connect(new Credential { EntityId = userId, Passphrase = password });
                    var user = client.GetUser();
                    InvokeOnMainThread(() => (_sharedActions as ParentViewController).SignIn(client, domain, user));
                    UnlockApp();
                    Navigate(_returnTo, client);
                    return;
                }
                catch (InvalidCredentialException e)
                {
                    log.Warn(e, $"Invalid credentials for {userId}");
                    error = Resources.ErrInvalidCredentials;
                }
                catch (Exception e) when (e is SocketException || e is IOException || e is AuthenticationException ||
                                          e.GetErrorMessage().StartsWith("No IRP service"))
                {
                    log.Error(e, $"Unable to connect to the IRP server of {domain}");
                    error = Resources.ErrIrpConnectionFailed;
                }
                catch (Exception e)
                {
                    e.PrintIrpFailureInfo(log);
                    log.Error(e, $"Authentication of {userId} failed");
                    error = Resources.ErrIrpAuthenticationFailed;
                }

                UnlockApp();
                RunOnUi(() => ShowError(error));
            });
        }
    }
}
