using Secure.Auth.Suite.Common.Models.IRP;

namespace Secure.Auth.Suite.Mac.Models
{
    /// <summary>
    /// The screens of the popover.
    /// </summary>
    public enum ViewState
    {
        Products,
        Settings,
        DeviceDetail,
        DeviceRegistration,
        Accounts,
        Authentication
    }

    public enum ToastType
    {
        SUCCESS,
        ERROR
    }

    /// <summary>
    /// What the parent screen offers its child screens: the signed-in user, the IRP connection and
    /// the toast.
    /// </summary>
    internal interface ISharedActions
    {
        SessionUser SessionUser { get; }

        IrpClient IrpClient { get; }

        /// <summary>
        /// Creates the client for the account's domain; authenticate says whether it signs in
        /// with the credential of this session or only connects.
        /// </summary>
        void OpenIRPConnection(bool authenticate);

        /// <summary>
        /// True when an authenticated connection to the server can be had.
        /// </summary>
        bool VerifyIrpConnection();

        /// <summary>
        /// Syncs account, products, profiles, trusted authorities and devices from the server;
        /// info is left empty on success and holds the error text otherwise.
        /// </summary>
        void SyncUserConfiguration(ref string info);

        /// <summary>
        /// May be called from any thread.
        /// </summary>
        void DisplayToast(ToastType type, string title, string message = null);
    }
}
