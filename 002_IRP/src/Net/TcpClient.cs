using System;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

using IRP.Common.Interface;
using IRP.Common.Enumerator;
using System.Collections.Generic;
using System.Linq;

namespace IRP.Net
{
    public class TcpClient: ITcp, IDisposable
    {
        #region private member variables
        private const int READ_BUF_SIZE = 128;
        private Socket _ownersocket;
        private List<IPEndPoint> _clienteplist;
        private IPEndPoint _clientep;
        private NetworkStream _rawstream;
        private SslStream _securestream;
        private X509Certificate2 _servercert;
        private X509Certificate2 _clientcert;
        private bool _connected;
        private bool _issecure;
        private bool _verifypeercert = true;
        private string _hostname = "";
        private ITrustValidation _trustValidation;
        #endregion

        #region public properties
        /// <summary>
        /// Tcp connection state
        /// </summary>
        public bool Connected
        {
            get { return _connected && _ownersocket.Connected; }
        }

        /// <summary>
        /// SSL/TLS is started.
        /// </summary>
        public bool Issecure
        {
            get { return _issecure; }
        }

        /// <summary>
        /// Peer certificate verify flag
        /// </summary>
        public bool VerifyPeerCert
        {
            get { return _verifypeercert; }
            set { _verifypeercert = value; }
        }
        public ITrustValidation TrustValidation { get => _trustValidation; set => _trustValidation = value; }

        /// <summary>
        /// Optionally set client TLS certificate.
        /// It is presented during the TLS handshake.
        /// </summary>
        public X509Certificate2 Clientcert
        {
            get { return _clientcert; }
            set { this._clientcert = value; }
        }

        /// <summary>
        /// Server certificate info.
        /// </summary>
        public string PeerCertInfo
        {
            get
            {
                if (_servercert == null)
                    return string.Empty;
                return _servercert.Subject;
            }
        }

        public string ProtocolInfo
        {
            get
            {
                if (!Issecure)
                    return "UNSECURED";
                else
                    return string.Format("Protocol: {0}", _securestream.SslProtocol).ToUpper();
            }
        }

        public string CipherSuite
        {
            get
            {
                if (!Issecure)
                    return "NONE";
                else
                    return string.Format("{0}_{1}_{2}",
                    _securestream.KeyExchangeAlgorithm,
                    _securestream.CipherAlgorithm,
                    _securestream.HashAlgorithm).ToUpper();
            }
        }
        /// <summary>
        /// Remote connection information for connected client.
        /// Useful for server-side accepted connections.
        /// May be null in unconnected state
        /// </summary>
        public EndPoint RemoteEndPoint { get { return _ownersocket?.RemoteEndPoint ?? null; } }
        #endregion

        #region Constructor
        /// <summary>
        /// Tcp connection constructor
        /// </summary>
        /// <param name="host">remote address</param>
        /// <param name="port">port number</param>
        /// <exception cref="ArgumentNullException">thrown if host is null</exception>
        /// <exception cref="ArgumentOutOfRangeException">thrown if port number is outside of range</exception>
        public TcpClient(string host, int port)
        {
            _clienteplist = new List<IPEndPoint>();
            if (host == null)
                throw new ArgumentNullException("hostname");

            _hostname = host;
            if ((port < IPEndPoint.MinPort) || (port > IPEndPoint.MaxPort))
            {
                throw new ArgumentOutOfRangeException("port");
            }

            IPAddress ip;
            if (IPAddress.TryParse(host, out ip))
            {
                _clienteplist.Add(new IPEndPoint(ip, port));
            }
            else
            {
                foreach (var addr in Dns.GetHostAddresses(host))
                {
                    _clienteplist.Add(new IPEndPoint(addr, port));
                }
            }
        }

        public TcpClient(IPEndPoint clientep)
        {
            _clienteplist = new List<IPEndPoint>();
            if (clientep == null)
                throw new ArgumentNullException("Client end-point");

            _clienteplist.Add(clientep);
        }

        public TcpClient(List<IPEndPoint> endPoints)
        {
            _clienteplist = new List<IPEndPoint>();
            if (endPoints == null || !endPoints.Any())
                throw new ArgumentNullException("Client end-point");

            _clienteplist.AddRange(endPoints);
        }

        #endregion

        #region public member functions

        /// <summary>
        /// Connect to the remote server at clientEP and return a connected socket.
        /// This method throws <see cref="SocketException" /> on any connection
        /// failure.If implicitTls is true, then begin the TLS subsystem prior to
        /// returning.
        /// </summary>
        /// <param name="implicitTls">Start TLS before returning?</param>
        /// <exception cref="SocketException">thrown when no connection established</exception>
        public void Connect(bool implicitTls = false)
        {
            if (_ownersocket != null && _connected == true)
            {
                Console.WriteLine("Socket is already connected");
                throw new SocketException((int)SocketError.IsConnected);
            }

            var taskList = new List<Task<Socket>>();
            Console.WriteLine($"Is client ep list null? {_clienteplist == null || _clienteplist.Count == 0}");
            foreach (var ep in _clienteplist)
            {
                taskList.Add(Task.Run(() =>
                {
                    var socket = new Socket(ep.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                    socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 3000);
                    socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, 3000);
                    socket.Connect(ep);
                    return socket;
                }));
            }
            var socketT = FirstSuccess(taskList);
            _ownersocket = socketT.Result;
            if (_ownersocket == null || !_ownersocket.Connected)
            {
                Console.WriteLine("None of the connection is succeful.");
                throw new SocketException((int)SocketError.NotConnected);
            }
            _connected = true;

            /* Set up Stream-Based I/O */
            _rawstream = new NetworkStream(_ownersocket, ownsSocket: true);

            if (implicitTls)
            {
                try
                {
                    StartTLS();
                }
                catch (Exception)
                {
                    _ownersocket?.Close();
                    _connected = false;
                    throw;
                }
            }
        }

        ///<summary>
        /// Asynchronously connect to the remote server at clientEP
        /// and return a connected socket. This method throws
        /// <see cref="SocketException"/> on any connection failure. If
        /// implicitTls is true, then begin the TLS subsystem prior to
        /// returning.
        /// </summary>
        /// <param name="implicitTls">Start TLS before returning?</param>
        /// <exception cref="SocketException">thrown when no connection established</exception>
        public Task ConnectAsync(bool implicitTls = false)
        {
            return Task.Run(() =>
            {
                Connect(implicitTls);
            });
        }

        /// <summary>
        /// Receive a block of data from the remote server.
        /// This read method may return whatever data is available,
        /// potentially a few bytes.
        /// Use <see cref="System.IO.StreamReader" /> if you would prefer
        /// the ReadLine() method.
        /// </summary>
        /// <param name="timeout">specify read timeout in milliseconds</param>
        /// <param name="flushStream"><c>true</c> to flush all pending writes in the stream, otherwise <c>false</c>.</param>
        /// <returns></returns>
        public byte[] Receive(int timeout, bool flushStream = false)
        {
            if (_ownersocket == null || _connected == false)
                throw new InvalidOperationException("Client not connected");

            var buf = new byte[READ_BUF_SIZE];
            var ret = new byte[] { };
            var count = 0;
            var offset = 0;

            if (_issecure && _securestream != null)
            {
                if (flushStream)
                {
                    _securestream.Flush();
                }
                _securestream.ReadTimeout = timeout;
                count = _securestream.Read(buf, offset, READ_BUF_SIZE);
                ret = buf;
                Array.Resize(ref ret, count);
            }
            else
            {
                if (flushStream)
                {
                    _rawstream.Flush();
                }
                _rawstream.ReadTimeout = timeout;
                count = _rawstream.Read(buf, offset, READ_BUF_SIZE);
                ret = buf;
                Array.Resize(ref ret, count);
            }

            return ret;
        }

        /// <summary>
        /// Receive a block of data from the remote server.
        /// This read method may return whatever data is available,
        /// potentially a few bytes.
        /// Use <see cref="System.IO.StreamReader" /> if you would prefer
        /// the ReadLine() method.
        /// </summary>
        /// <param name="timeout">specify read timeout in milliseconds</param>
        /// <param name="cancellationToken">Task cancellation token</param>
        /// <param name="flushStream"><c>true</c> to flush all pending writes in the stream, otherwise <c>false</c>.</param>
        /// <returns></returns>
        public Task<byte[]> ReceiveAsync(int timeout, CancellationToken cancellationToken, bool flushStream = false)
        {
            return Task.Run(() =>
            {
                return Receive(timeout, flushStream);
            });
        }

        /// <summary>
        /// Write data to the remote server.
        /// Refer to .NET documentation for Stream.Write<param name="data"></param> for parameter usage.
        ///</summary>
        /// <param name="data">array of bytes to write</param>
        /// <param name="index">offset at which to begin writing into the underlying stream</param>
        /// <param name="size">total bytes to write</param>
        public void Send(byte[] data, int index, int size)
        {
            if (_ownersocket == null || _connected == false)
                throw new InvalidOperationException("Client not connected");

            if (_issecure && _securestream != null)
            {
                _securestream.Write(data, index, size);
                _securestream.Flush();
            }
            else
            {
                _rawstream.Write(data, index, size);
                _rawstream.Flush();
            }
        }
        /// <summary>
        /// Write data to the remote server.
        /// Refer to .NET documentation for Stream.Write<param name="data"></param> for parameter usage.
        ///</summary>
        /// <param name="data">array of bytes to write</param>
        /// <param name="index">offset at which to begin writing into the underlying stream</param>
        /// <param name="size">total bytes to write</param>
        /// <param name="cancellationToken">Task cancellation token</param>
        public Task SendAsync(byte[] data, int index, int size, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                Send(data, index, size);
            });
        }

        /// <summary>
        /// Start TLS on the current socket when not using implicitTls.
        /// This method may be used on any current connection.
        /// This method blocks until the TLS handshake is completed,
        /// so it can be used immediately following a call to Connect().
        /// </summary>
        public void StartTLS()
        {
            if (_ownersocket == null || _connected == false)
                throw new InvalidOperationException("Client not connected");

            /* Set up SSL.
               The cert verify callback decides about the server cert;
               when peer verification is off, all certs are considered valid.
               Setting keepStreamOpen to true is important to TCP version
               which uses the same stream object for all read/write operations */

            _securestream = new SslStream(_rawstream, true, ServerCertValidation);
            X509Certificate2Collection clients = null;
            if (Clientcert != null)
            {
                clients = new X509Certificate2Collection();
                clients.Add(Clientcert);
            }
            try
            {
                _securestream.AuthenticateAsClient(_hostname, clients,
                                                    SslProtocols.Tls12,
                                                    checkCertificateRevocation: _verifypeercert);
                _issecure = true;
            }
            catch (AuthenticationException e)
            {
                Console.WriteLine("Authenication exception: " +
                                  (e.InnerException?.Message ?? e.Message) + ".");
                Dispose();
                throw;
            }
        }

        ///<summary>
        /// Start TLS on the current socket.
        /// This method may be used on any current connection.
        /// This method blocks until the TLS handshake is completed,
        /// so it can be used immediately following a call to Connect().
        /// </summary>
        public Task StartTLSAsync()
        {
            return Task.Run(() =>
            {
                StartTLS();
            });
        }

        public void Dispose()
        {
            try
            {
                if (_securestream != null)
                {
                    _securestream.Close();
                    _securestream.Dispose();
                    _securestream = null;
                }

                if (_rawstream != null)
                {
                    _rawstream.Close();
                    _rawstream.Dispose();
                    _rawstream = null;
                }

                if (_ownersocket != null && _connected == true)
                {
                    try
                    {
                        _ownersocket.Shutdown(SocketShutdown.Both);
                    }
                    finally
                    {
                        _ownersocket.Close();
                        _ownersocket = null;
                        _connected = false;
                    }
                }

                GC.SuppressFinalize(this);
            }
            catch { }
        }
        #endregion
        #region private helper functions

        /// <summary>
        ///  The following method is invoked by the RemoteCertificateValidationDelegate.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="certificate"></param>
        /// <param name="chain"></param>
        /// <param name="sslPolicyErrors"></param>
        /// <returns></returns>
        private bool ServerCertValidation(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            /*
             * if we are not verifying, consider all server certs valid.
             */
            _servercert = (X509Certificate2)certificate;

            if (!_verifypeercert)
                return true;

            if (_trustValidation == null)
                return sslPolicyErrors == SslPolicyErrors.None;

            return _trustValidation.ValidateTrust(_servercert);
        }

        // Return the first task that completes successfully.
        private async Task<Socket> FirstSuccess(IEnumerable<Task<Socket>> tasks)
        {
            var taskList = new List<Task<Socket>>(tasks);
            Task<Socket> firstCompleted = null;

            while (taskList.Count > 0)
            {
                var fastestTask = await Task.WhenAny(taskList);
                if (fastestTask.Status == TaskStatus.RanToCompletion && fastestTask.Result != null && fastestTask.Result.Connected)
                {
                    firstCompleted = fastestTask;
                    break;
                }
                else
                {
                    taskList.Remove(fastestTask);
                }
            }

            return firstCompleted != null ? firstCompleted.Result : null;
        }
        #endregion
    }
}
