using System;

namespace nsoftware.SecureBlackbox {
    ///<summary>Provides data for the component's `AsyncCompleted` event.</summary>
    public class WebsocketserverAsyncCompletedEventArgs : EventArgs {
        /// <summary>
        /// This type has no Charset and no ConnectionID, so it reports completion for the component
        /// as a whole; both values are read-only to handlers.
        /// </summary>
        internal int _ErrorCode;
        internal string _Description;

        ///<summary>An error or exception number.</summary>
        public int ErrorCode { get { return _ErrorCode; } }

        ///<summary>An error or exception description.</summary>
        public string Description { get { return _Description; } }

        public WebsocketserverAsyncCompletedEventArgs() { }
    }
}
