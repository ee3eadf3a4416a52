/*
 * Data holders for a device's account: its support contacts, auth type, passphrase, profiles and
 * the licensed products it can use.
 */
using System.Collections.Generic;
using IRP.Common.Enumerator;
using Secure.Auth.Suite.Common.Models.Data;

namespace Secure.Auth.Suite.Mac.Models
{
    class DeviceProduct
    {
        public string UserId { get; set; }
        public Product Type { get; set; }
        public string LicenseKey { get; set; }
        public bool IsAvailable { get; set; }
    }

    public class DeviceAccount : Account
    {
        internal AuthType AuthType;
        internal string Passphrase;
        internal string SupportEmail;
        internal string SupportPhone;
        internal string SupportName;
        /// <summary>
        /// The collections and SelectedProduct are created with the object, so they are never null
        /// right after construction.
        /// </summary>
        internal List<DeviceProduct> SupportedProducts = new List<DeviceProduct>();
        internal List<Profile> Profiles = new List<Profile>();
        internal DeviceProduct SelectedProduct = new DeviceProduct();
    }
}
