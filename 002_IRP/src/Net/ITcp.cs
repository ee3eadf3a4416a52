/*
 * Declares a connection that offers paired synchronous and asynchronous methods for connecting
 * with optional implicit TLS, sending a slice of a byte array, receiving bytes within a timeout,
 * and starting TLS.
 */
using System.Threading;
using System.Threading.Tasks;

namespace IRP.Net
{
    public interface ITcp
    {
        void Connect(bool implicitTls = false);
        Task ConnectAsync(bool implicitTls = false);
        void Send(byte[] data, int index, int size);
        Task SendAsync(byte[] data, int index, int size, CancellationToken cancellationToken);
        byte[] Receive(int timeout, bool flushStream = false);
        Task<byte[]> ReceiveAsync(int timeout, CancellationToken cancellationToken, bool flushStream = false);
        void StartTLS();
        Task StartTLSAsync();
    }
}
