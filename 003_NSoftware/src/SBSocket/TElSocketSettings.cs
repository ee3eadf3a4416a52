/*
 * Holds two flags, DualStack and ExpectHAProxyHeader, for the TElSocket given to the constructor;
 * the socket is stored but not read here, and both flags start false.
 */
namespace SBSocket
{
    using global::System;

    public class TElSocketSettings
    {
        private SBSocket.TElSocket FSocket;
        private Boolean FExpectHAProxyHeader;
        private Boolean FDualStack;

        public TElSocketSettings(SBSocket.TElSocket Socket)
        {
            FSocket = Socket;
            FDualStack = false;
        }

         public Boolean DualStack
        {
            get { return FDualStack; }

            set { FDualStack = value; }
        }

         public Boolean ExpectHAProxyHeader
        {
            get { return FExpectHAProxyHeader; }

            set { FExpectHAProxyHeader = value; }
        }
    }
}
