// Stand-in for the IRP management server: listener, connections, Start_Tls and the administrator actions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace IrpServer
{
    public sealed class StandInServer : IDisposable
    {
        public readonly ServerSettings Settings;
        public readonly Pki Pki;
        public readonly Store Store;
        private TcpListener _listener;
        private readonly List<TcpClient> _connections = new List<TcpClient>();

        public StandInServer(ServerSettings settings)
        {
            Settings = settings;
            Pki = new Pki(settings.Organization, settings.Host);
            Store = new Store(settings);
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public void Log(string line)
        {
            if (!Settings.Quiet)
                Console.WriteLine(line);
        }

        public void Start()
        {
            _listener = new TcpListener(IPAddress.Parse(Settings.Host), Settings.Port);
            _listener.Start();
            if (!string.IsNullOrEmpty(Settings.CaFile))
                File.WriteAllText(Settings.CaFile, Pki.Ca.ExportCertificatePem() + "\n");
            new Thread(AcceptLoop) { IsBackground = true, Name = "irp-accept" }.Start();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                lock (_connections)
                    _connections.Add(client);
                new Thread(() => Serve(client)) { IsBackground = true, Name = "irp-session" }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            string peer = client.Client.RemoteEndPoint?.ToString();
            try
            {
                new Session(this, client.GetStream(), peer).Run();
            }
            catch (Exception e) when (e is IOException || e is AuthenticationException || e is ObjectDisposedException || e is SocketException)
            {
                Log($"{peer}: connection ended: {e.Message}");
            }
            finally
            {
                client.Dispose();
                lock (_connections)
                    _connections.Remove(client);
            }
        }

        /// <summary>Administrator approval of a pending node; pending certificate requests for it are signed now.</summary>
        public string Approve(string nodeId)
        {
            lock (Store.Lock)
            {
                var nodes = nodeId == "all"
                    ? Store.Nodes.Values.Where(n => n.Status == NodeStatus.Inactive).ToList()
                    : Store.Nodes.Values.Where(n => string.Equals(n.Id, nodeId, StringComparison.OrdinalIgnoreCase)).ToList();
                if (nodes.Count == 0)
                    return "no such node: " + nodeId;
                foreach (var node in nodes)
                {
                    node.Status = NodeStatus.Allowed;
                    foreach (var pending in Store.Certificates.Where(c => c.PendingCsr != null && string.Equals(c.Name, node.Id, StringComparison.OrdinalIgnoreCase)))
                        Session.Issue(this, pending);
                }
                return "approved: " + string.Join(", ", nodes.Select(n => n.Id));
            }
        }

        public string Block(string nodeId)
        {
            lock (Store.Lock)
            {
                if (!Store.Nodes.TryGetValue(nodeId, out var node))
                    return "no such node: " + nodeId;
                node.Status = NodeStatus.Blocked;
                return "blocked: " + node.Id;
            }
        }

        public string ListNodes()
        {
            lock (Store.Lock)
            {
                if (Store.Nodes.Count == 0)
                    return "no nodes";
                return string.Join(Environment.NewLine, Store.Nodes.Values.Select(n =>
                    $"{n.Id}  owner={n.Owner}  name={n.Name}  mac={n.MacId}  status={StatusName(n.Status)}"));
            }
        }

        public static string StatusName(int status) =>
            new[] { "INACTIVE (pending approval)", "ALLOWED", "PROVISIONED", "BLOCKED", "DEACTIVATED" }[status];

        public void Dispose()
        {
            _listener?.Stop();
            lock (_connections)
            {
                foreach (var c in _connections)
                    c.Dispose();
                _connections.Clear();
            }
        }
    }
}
