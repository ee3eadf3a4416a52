/*
 * Holds an FTP proxy's host, port, type and login as plain fields behind get/set properties, with
 * no validation. Strings start empty and Port and ProxyType start at 0. Destroy releases the three
 * strings before the base cleanup runs.
 */
namespace SBSimpleFTPS {
using System;
using SBSimpleFTPClient;
using SBSimpleFTPSClient;
using SBTypes;
using SBUtils;
using SBBaseClasses;

    public class TElFTPProxySettings : TSBDisposableBase {
        protected internal string FHost;
        protected internal string FPassword;
        protected internal int FPort;
        protected internal short FProxyType;
        protected internal string FUsername;

        public TElFTPProxySettings()
            : base() {
            FHost = SBStrUtils.__Global.EmptyString;
            FUsername = SBStrUtils.__Global.EmptyString;
            FPassword = SBStrUtils.__Global.EmptyString;
        }

        public override void Destroy() {
            SBUtils.__Global.ReleaseString(ref FHost);
            SBUtils.__Global.ReleaseString(ref  FPassword);
            SBUtils.__Global.ReleaseString(ref  FUsername);

            base.Destroy();
        }

        /// <summary>
        /// Copies all five fields from Source, password included. Source must not be null, since
        /// its fields are read directly.
        /// </summary>
        public virtual void Assign(TElFTPProxySettings Source) {
            this.FHost = Source.FHost;
            this.FPassword = Source.FPassword;
            this.FPort = Source.FPort;
            this.FProxyType = Source.FProxyType;
            this.FUsername = Source.FUsername;
        }

        public String Host {
            get { return FHost; }
            set { this.FHost = value; }
        }

        public String Password {
            get { return FPassword; }
            set { this.FPassword = value; }
        }

        public Int32 Port {
            get { return FPort; }
            set { this.FPort = value; }
        }

        public Int16 ProxyType {
            get { return FProxyType; }
            set { this.FProxyType = value; }
        }

        public String Username {
            get { return FUsername; }
            set { this.FUsername = value; }
        }

    }
}
