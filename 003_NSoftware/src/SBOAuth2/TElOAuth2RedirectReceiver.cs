/*
 * Runs a small single-request HTTP listener that catches an OAuth 2.0 redirect sent to a local
 * address and reads the authorization result from its request line. Activate binds and listens,
 * and the caller then polls Receive. Receive accepts one connection without blocking and splits
 * incoming bytes into header lines until the blank line that ends the header. It then raises
 * OnComplete, answers with ResponsePage and deactivates. The header lines stay in FHeader, and the
 * result properties parse the first line lazily, returning empty values or zero until Done is
 * true.
 */
using System;

using SBUtils;

namespace SBOAuth2
{
	using SBBaseClasses;
	using SBTypes;
    using SBStringList;
    using SBSocket;
    using SBStrUtils;

    public class TElOAuth2RedirectReceiver : TSBComponentBase
    {
        protected string FAccessToken;

        protected string FAuthorizationCode;

        /// <summary>
        /// Receive buffer, allocated to FBufferSize bytes by Activate and released by Deactivate;
        /// bytes from FBufferHead up to FBufferTail have been received but not yet split into
        /// lines.
        /// </summary>
        protected byte[] FBuffer;

        /// <summary>
        /// Offset of the first byte not yet consumed as a header line; it moves just past each CRLF
        /// found.
        /// </summary>
        protected int FBufferHead;

        protected int FBufferSize;

        /// <summary>
        /// Offset one past the last received byte; each new read is copied in here.
        /// </summary>
        protected int FBufferTail;

        /// <summary>
        /// Set once the blank line ending the HTTP header arrives; it gates every result getter and
        /// makes Receive return true at once.
        /// </summary>
        protected bool FDone;

        protected int FExpiresIn;

        /// <summary>
        /// Header lines in arrival order without their CRLF; entry 0 is the request line the
        /// parsers read. Null from construction or Reset until the next Activate.
        /// </summary>
        protected TElStringList FHeader;

        protected TElStringList FResponsePage;

        protected string FScope;

        protected TElSocket FSocket;

        protected int FSocketTimeout;

        protected string FState;

        protected string FTokenType;

        protected bool FUseIPv6;

        protected TNotifyEvent FOnComplete;

        /// <summary>
        /// Called from Receive after FDone is set and before the response page is sent, so handlers
        /// can read the results and still change ResponsePage.
        /// </summary>
        protected virtual void DoComplete()
        {
            if (FOnComplete != null)
                FOnComplete(this);
        }

        /// <summary>
        /// Returns empty until Done; while no token is stored it fills the token and the other
        /// implicit-grant fields through ParseImplicitResponse.
        /// </summary>
        protected string GetAccessToken()
        {
            string result;

            if (!FDone)
            {
                result = SBStrUtils.__Global.EmptyString;
                return result;
            }

            if (SBStrUtils.__Global.StringIsEmpty(FAccessToken))
                ParseImplicitResponse();

            result = FAccessToken;
            return result;
        }

        protected bool GetActive()
        {
            // Counts as active while a socket exists and is either seClosed, which Receive treats
            // as still waiting to accept, or seActive with a connection accepted.
            bool result = FSocket != null && (FSocket.State != SocketState.seClosed ?
			    FSocket.State == SocketState.seActive : true);
            return result;
        }

        protected string GetAuthorizationCode()
        {
            string result, URL;

            if (!FDone)
            {
                result = SBStrUtils.__Global.EmptyString;
                return result;
            }

            // Parsed only once: a stored code is returned as is, and with no header list (after
            // Reset) the stored value is returned without parsing.
            if (SBStrUtils.__Global.StringIsEmpty(FAuthorizationCode) && FHeader != null)
            {
                if (FHeader.Count == 0)
                    throw new EElOAuth2RedirectReceiverError("Incomplete HTTP header received");

                // The request line looks like "GET /cb?code=abc&state=xyz HTTP/1.1"; taking from
                // index 4 up to the last space gives "/cb?code=abc&state=xyz".
                URL = FHeader[0];
                if (SBStrUtils.__Global.StringStartsWith(URL, "GET ", true))
                    URL = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(URL, 4, 
					    SBStrUtils.__Global.StringLastIndexOf(URL, ' ') - 4 - 0));
                // A bare path is made absolute with a loopback host only so the URL helper can
                // find its query; the host is never used.
                if (SBStrUtils.__Global.StringStartsWith(URL, "/"))
                    URL = "http://127.0.0.1" + URL;

                // An empty query means the redirect carried neither a result nor an error, which
                // is reported as a format error.
                URL = __Global.GetQueryFromURL(URL);
                if (SBStrUtils.__Global.StringIsEmpty(URL))
                    throw new EElOAuth2Error(174082,
					    "Invalid OAuth response format: %s",
					    "No authorization result data");

                URL = SBStrUtils.__Global.StringRemove(URL, 0, 1);
                // An error parameter from the authorization server becomes an EElOAuth2ServerError
                // with the decoded error, description, URI and state, and the code stays unset.
                if (!SBStrUtils.__Global.StringIsEmpty(__Global.GetQueryParam(URL, "error")))
                    throw new EElOAuth2ServerError(SBEncoding.__Global.URLDecode(
					    __Global.GetQueryParam(URL, "error"), false), 
					    SBEncoding.__Global.URLDecode(__Global.GetQueryParam(URL, "error_description"), true),
					    SBEncoding.__Global.URLDecode(__Global.GetQueryParam(URL, "error_uri"), false),
					    SBEncoding.__Global.URLDecode(__Global.GetQueryParam(URL, "state"), false));

                FAuthorizationCode = SBEncoding.__Global.URLDecode(__Global.GetQueryParam(URL, "code"), false);
            }

            result = FAuthorizationCode;
            return result;
        }

        protected int GetExpiresIn()
        {
            int result;

            if (!FDone)
            {
                result = 0;
                return result;
            }

            // Parsing is keyed on an empty access token, so expires_in, scope and state are filled
            // in the same pass as the token.
            if (SBStrUtils.__Global.StringIsEmpty(FAccessToken))
                ParseImplicitResponse();
            
            result = FExpiresIn;
            return result;
        }

        protected string GetScope()
        {
            string result;

            if (!FDone)
            {
                result = SBStrUtils.__Global.EmptyString;
                return result;
            }

            if (SBStrUtils.__Global.StringIsEmpty(FAccessToken))
                ParseImplicitResponse();

            result = FScope;
            return result;
        }
        
        protected string GetState()
        {
            string result;

            if (!FDone)
            {
                result = SBStrUtils.__Global.EmptyString;
                return result;
            }

            if (SBStrUtils.__Global.StringIsEmpty(FAccessToken))
                ParseImplicitResponse();

            result = FState;
            return result;
        }
        
        protected string GetTokenType()
        {
            string result;

            if (!FDone)
            {
                result = SBStrUtils.__Global.EmptyString;
                return result;
            }

            // Unlike the other implicit-grant getters, this one checks the token type itself
            // before parsing.
            if (SBStrUtils.__Global.StringIsEmpty(FTokenType))
                ParseImplicitResponse();

            result = FTokenType;
            return result;
        }
        
        /// <summary>
        /// Reads the same request line as GetAuthorizationCode but takes the implicit-grant fields
        /// access_token, scope, state, token_type and expires_in. It throws when no header line is
        /// stored. When an error parameter is present, it throws a server error before storing
        /// anything.
        /// </summary>
        protected void ParseImplicitResponse()
        {
            if (FHeader == null || FHeader.Count == 0)
                throw new EElOAuth2RedirectReceiverError("Incomplete HTTP header received");

            string URL;

            URL = FHeader[0];
            if (SBStrUtils.__Global.StringStartsWith(URL, "GET ", true))
                URL = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(URL, 4, 
				    SBStrUtils.__Global.StringLastIndexOf(URL, ' ') - 4 - 0));
            if (SBStrUtils.__Global.StringStartsWith(URL, "/"))
                URL = "http://127.0.0.1" + URL;

            URL = __Global.GetQueryFromURL(URL);
            if (SBStrUtils.__Global.StringIsEmpty(URL))
                throw new EElOAuth2Error(174082,
				    "Invalid OAuth response format: %s",
				    "No authorization result data");
	
            URL = SBStrUtils.__Global.StringRemove(URL, 0, 1);
            if (!SBStrUtils.__Global.StringIsEmpty(__Global.GetQueryParam(URL, "error")))
                throw new EElOAuth2ServerError(SBEncoding.__Global.URLDecode(
				    __Global.GetQueryParam(URL, "error"), false), 
				    SBEncoding.__Global.URLDecode(__Global.GetQueryParam(URL, "error_description"), true),
				    SBEncoding.__Global.URLDecode(__Global.GetQueryParam(URL, "error_uri"), false),
				    SBEncoding.__Global.URLDecode(__Global.GetQueryParam(URL, "state"), false));
					
            FAccessToken = SBEncoding.__Global.URLDecode(__Global.GetQueryParam(URL, "access_token"), false);
            FScope = SBEncoding.__Global.URLDecode(__Global.GetQueryParam(URL, "scope"), false);
            FState = SBEncoding.__Global.URLDecode(__Global.GetQueryParam(URL, "state"), false);
            FTokenType = SBEncoding.__Global.URLDecode(__Global.GetQueryParam(URL, "token_type"), false);
            URL = SBEncoding.__Global.URLDecode(__Global.GetQueryParam(URL, "expires_in"), false);
            // A missing or non-numeric expires_in yields 0.
            FExpiresIn = SBStrUtils.__Global.StrToIntDef(URL, 0);
        }

        /// <summary>
        /// Writes a minimal HTTP 200 reply whose body is the ResponsePage text and then closes the
        /// accepted connection; Content-Length is the character count of that text.
        /// </summary>
        protected void SendResponse()
        {
            string R;
            byte[] B;
            int Sent, Written, Err;

            R = FResponsePage.Text;
            B = SBUtils.__Global.BytesOfString(string.Format(
				"HTTP/1.1 200 OK\r\nConnection: close\r\nContent-Length: {0}\r\n\r\n{1}", 
				R != null ? R.Length : 0, R));
            SBUtils.__Global.ReleaseString(ref R);
            
            Sent = SBUtils.__Global.ArrayLength(B);
            // Sent holds the bytes still to write, so the offset is the count already written.
            // Example: 500 bytes with a first write of 300 resumes at offset 300 with count 200.
            // Any socket error aborts with an exception.
            while (Sent != 0)
            {
                Written = 0;
                Err = FSocket.Send(B, SBUtils.__Global.ArrayLength(B) - Sent, Sent, SocketTimeout, ref Written);
                if (Err != 0)
                    throw new EElOAuth2RedirectReceiverError(174088, Err,
					    "Redirect receiver cannot sent the response page. Error: %d", Err);

                Sent -= Written;
            }

            FSocket.Close(false);
            
            SBUtils.__Global.ReleaseArray(ref B);
        }

        protected void SetSocketTimeout(int Value)
        {
            // Negative values are ignored and the previous timeout is kept.
            if (FSocketTimeout != Value && Value >= 0)
                FSocketTimeout = Value;
        }

        protected void SetResponsePage(TElStringList Value)
        {
            // Copies the lines into the list this object owns, so the caller keeps ownership of
            // Value.
            FResponsePage.Assign(Value);
        }

        /// <summary>
        /// The buffer stays empty and FHeader null until Activate; BufferSize defaults to 10240
        /// bytes and SocketTimeout to 60000.
        /// </summary>
        public TElOAuth2RedirectReceiver() : base()
        {
            FAuthorizationCode = SBStrUtils.__Global.EmptyString;
            SBUtils.__Global.SetLength(ref FBuffer, 0);
            FBufferHead = 0;
            FBufferSize = 10240;
            FBufferTail = 0;
            FDone = false;
            FHeader = null;
            FResponsePage = new TElStringList();
            FSocket = null;
            FSocketTimeout = 60000;
            FUseIPv6 = false;
        }

        public override void Destroy()
        {
            // Deactivate closes the socket and Reset frees the header list before the response
            // page itself is freed.
            Deactivate();
            Reset();
            object Page = FResponsePage;
            SBUtils.__Global.FreeAndNil(ref Page);
            FResponsePage = (TElStringList) Page;
            
            base.Destroy();
        }

        /// <summary>
        /// Listens on the host and port taken from the redirect URL; path and query are discarded,
        /// and a URL without a port falls back to 80.
        /// </summary>
        public void Activate(string URL)
        {
            string Protocol, Username, Password, ServerAddress, Path, URN, Query;
            ushort ServerPort;

            Protocol = SBStrUtils.__Global.EmptyString;
            Username = SBStrUtils.__Global.EmptyString;
            Password = SBStrUtils.__Global.EmptyString;
            ServerAddress = SBStrUtils.__Global.EmptyString;
            ServerPort = 0;
            Path = SBStrUtils.__Global.EmptyString;
            Query = SBStrUtils.__Global.EmptyString;
            URN = SBStrUtils.__Global.EmptyString;

            SBStrUtils.__Global.ParseURL(URL, false, ref Protocol, ref Username, ref Password, ref ServerAddress,
				ref ServerPort, ref Path, ref URN, ref Query);
            
            if (ServerPort == 0)
                ServerPort = 80;

            Activate(ServerAddress, ServerPort);

            SBUtils.__Global.ReleaseString(ref Protocol);
            SBUtils.__Global.ReleaseString(ref Username);
            SBUtils.__Global.ReleaseString(ref Password);
            SBUtils.__Global.ReleaseString(ref ServerAddress);
            SBUtils.__Global.ReleaseString(ref Path);
            SBUtils.__Global.ReleaseString(ref URN);
            SBUtils.__Global.ReleaseString(ref Query);
        }

        /// <summary>
        /// Starts from scratch: a live socket is closed and Reset clears earlier results before a
        /// new socket binds and listens.
        /// </summary>
        public void Activate(string LocalAddress, ushort LocalPort)
        {
            int Err;

            if (Active)
                Deactivate();

            Reset();

            FSocket = new TElSocket();
            try
            {
                FSocket.ListenBinding.LocalIntfAddress = LocalAddress;
                FSocket.ListenBinding.Port = LocalPort;
                FSocket.UseIPv6 = FUseIPv6;

                Err = FSocket.Bind();
                if (Err != 0)
                    throw new EElOAuth2RedirectReceiverError(174088, 
					    "Redirect receiver cannot bind to %s:%d. Error: %d",
					    FSocket.ListenBinding.LocalIntfAddress, FSocket.ListenBinding.Port, Err);

                Err = FSocket.Listen();
                if (Err != 0)
                    throw new EElOAuth2RedirectReceiverError(174088,
					    "Redirect receiver cannot listen on %s:%d. Error: %d",
					    FSocket.ListenBinding.LocalIntfAddress, FSocket.ListenBinding.Port, Err);
                }
            catch (Exception)
            {
                FSocket.Close(true);
                object Socket = FSocket;
                SBUtils.__Global.FreeAndNil(ref Socket);
                FSocket = (TElSocket) Socket;
                throw;
            }

            // Reset has just freed the header list, so a fresh one is made here. The buffer is
            // sized from BufferSize, so a change to BufferSize takes effect at the next Activate.
            if (FHeader == null)
                FHeader = new TElStringList();
            else
                FHeader.Clear();
            SBUtils.__Global.SetLength(ref FBuffer, FBufferSize);
        }

        /// <summary>
        /// Closes and frees the socket and drops the buffer, but keeps FHeader and the parsed
        /// results. The result properties therefore still work after Receive finishes and
        /// deactivates.
        /// </summary>
        public void Deactivate()
        {
            if (FSocket != null)
            {
                FSocket.Close(true);
                object Socket = FSocket;
                SBUtils.__Global.FreeAndNil(ref Socket);
                FSocket = (TElSocket) Socket;
            }
            
            SBUtils.__Global.ReleaseArray(ref FBuffer);

            FBufferHead = 0;
            FBufferTail = 0;
        }

        /// <summary>
        /// Non-blocking poll for repeated calls: it returns true once the full header has arrived
        /// and false while waiting, and it throws if not activated. A call accepts a pending
        /// connection when none is open, then reads all data available at that moment.
        /// </summary>
        public bool Receive()
        {
            int Read, Err, Head;
            byte[] B = null;
            bool result = FDone;

            if (FDone)
                return result;
            if (!Active)
                throw new EElOAuth2RedirectReceiverError("Redirect receiver is not active; call an Activate() method first");
            if (FSocket.State == SocketState.seClosed)
            {
                if (!FSocket.CanAccept(0))
                    return result;
                
                Err = FSocket.Accept(0);
                if (Err != 0)
                    throw new EElOAuth2RedirectReceiverError(174088, Err,
					    "Redirect receiver cannot accept incoming connection. Error: %d", Err);
            } 
            else if (FSocket.State != SocketState.seActive)
                return result;

            // Each read is limited to the free space after FBufferTail; reading zero bytes means
            // the peer closed before the header ended.
            while (FSocket.CanReceive(0))
            {
                Read = 0;
                SBUtils.__Global.SetLength(ref B, SBUtils.__Global.ArrayLength(FBuffer) - FBufferTail);
                Err = FSocket.Receive(ref B, SBUtils.__Global.ArrayLength(B), SocketTimeout, ref Read);
                if (Err == 0 && Read != 0)
                    SBUtils.__Global.SBMove(B, 0, FBuffer, FBufferTail, Read);
                SBUtils.__Global.ReleaseArray(ref B);

                if (Err != 0)
                    throw new EElOAuth2RedirectReceiverError(174088, Err,
					    "Redirect receiver cannot receive data. Error: %d", Err);
                if (Read == 0)
                    throw new EElOAuth2RedirectReceiverError(174087,
					    "Incomplete HTTP header received");

                FBufferTail += Read;

                Head = SBUtils.__Global.ArrayLength(FBuffer);
                while (true)
                {
                    // Searches for the next CRLF starting at FBufferHead; a negative result means
                    // the current line is still incomplete.
                    Read = SBStrUtils.__Global.SBPos("\r\n", FBuffer, FBufferHead);
                    if (Read < 0)
                    {
                        // A line that fills the whole buffer from offset 0 can never complete, so
                        // it is rejected.
                        if (FBufferHead == 0 && FBufferTail >= SBUtils.__Global.ArrayLength(FBuffer))
                            throw new EElOAuth2RedirectReceiverError(174087,
							    "Too long HTTP header line received. Maximum allowed length is %d bytes",
							    SBUtils.__Global.ArrayLength(FBuffer));

                        // Head holds the buffer length. Unconsumed bytes move to the front once
                        // the head passes three quarters of the buffer or the tail reaches the
                        // end; with 10240 bytes the threshold is 7680. The space after the moved
                        // data is zeroed.
                        if (FBufferHead > (Head >> 2) * 3 || FBufferTail >= Head)
                        {
                            SBUtils.__Global.SBMove(FBuffer, FBufferHead, FBuffer, 0, FBufferTail - FBufferHead);
                            FBufferTail -= FBufferHead;
                            FBufferHead = 0;
                            SBUtils.__Global.ZeroMemory(FBuffer, FBufferTail, Head - FBufferTail);
                        }

                        break;
                    }

                    // A CRLF right at the head is the empty line ending the header. Done is set
                    // before OnComplete so handlers can read results, and the reply is sent and
                    // the socket closed within the same call.
                    if (Read == FBufferHead)
                    {
                        FDone = true;
                        DoComplete();
                        SendResponse();
                        Deactivate();
                        result = true;
                        return result;
                    }

                    // Stores the line without its CRLF and moves the head just past it; for
                    // example, head 0 and a CRLF at 14 store 14 bytes and move the head to 16.
                    FHeader.Add(SBUtils.__Global.StringOfBytes(SBStrUtils.__Global.SBCopy(FBuffer, FBufferHead, Read - FBufferHead)));
                    FBufferHead += Read - FBufferHead + 2;
                }
            } /* while */

            return result;
        }

        /// <summary>
        /// Clears every parsed result and frees the header list, so the getters return empty values
        /// until a new header completes; the socket is left as is.
        /// </summary>
        public void Reset()
        {
            SBUtils.__Global.ReleaseString(ref FAccessToken);
            SBUtils.__Global.ReleaseString(ref FAuthorizationCode);
            FExpiresIn = 0;
            SBUtils.__Global.ReleaseString(ref FScope);
            SBUtils.__Global.ReleaseString(ref FState);
            SBUtils.__Global.ReleaseString(ref FTokenType);

            object Header = FHeader;
            SBUtils.__Global.FreeAndNil(ref Header);
            FHeader = (TElStringList) Header;

            FDone = false;
        }

        public string AccessToken {
            get {
                return GetAccessToken();
            }
        }

        public bool Active {
            get {
                return GetActive();
            }
        }

        public string AuthorizationCode {
            get {
                return GetAuthorizationCode();
            }
        }

        public bool Done {
            get {
                return FDone;
            }
        }

        public int ExpiresIn {
            get {
                return GetExpiresIn();
            }
        }

        /// <summary>
        /// Header and ReceivedHeaders return the same list, which is null before the first Activate
        /// and after Reset.
        /// </summary>
        public TElStringList Header {
            get {
                return FHeader;
            }
        }

        public TElStringList ReceivedHeaders {
            get {
                return FHeader;
            }
        }

        public string Scope {
            get {
                return GetScope();
            }
        }

        public string State {
            get {
                return GetState();
            }
        }

        public string TokenType {
            get {
                return GetTokenType();
            }
        }

        /// <summary>
        /// No range check here; the value is used when Activate allocates the buffer, and it also
        /// caps the length of a single header line.
        /// </summary>
        public int BufferSize {
            get {
                return FBufferSize;
            }
            set {
                FBufferSize = value;
            }
        }

        public TElStringList ResponsePage {
            get {
                return FResponsePage;
            }
            set {
                SetResponsePage(value);
            }
        }

        public bool UseIPv6 {
            get {
                return FUseIPv6;
            }
            set {
                FUseIPv6 = value;
            }
        }

        public int SocketTimeout {
            get {
                return FSocketTimeout;
            }
            set {
                SetSocketTimeout(value);
            }
        }

        public event TNotifyEvent OnComplete {
            add {
                FOnComplete += value;
            }
            remove {
                FOnComplete -= value;
            }
        }

    } /* TElOAuth2RedirectReceiver */
}
