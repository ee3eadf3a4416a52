using System;

/// <summary>
/// Events of the WebSocket client component that its core (SecureBlackbox.WebSocketClientImpl) raises: the TLS
/// certificate check, external signing, the answer to a keep-alive ping and the text/binary data received.
/// </summary>
public interface sbx200g3
{
	void FireCertificateValidate(string address, bool[] accept);
	void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
	void FireKeepAliveResponse();
	void FireTextData(string data, bool isFinal);
	void FireBinaryData(byte[] data, bool isFinal);
}

/// <summary>
/// Receiving thread of the WebSocket client core: made once the upgrade succeeded, with the WebSocket client and the
/// socket the HTTPS client handed over. While the connection is active it waits for the socket to become readable and
/// hands the data to the WebSocket client (whose OnTextData/OnBinaryData/OnPong handlers raise the core's events).
/// Resume() starts it; Terminate() asks it to stop, after which it closes the WebSocket connection silently.
/// </summary>
public class sbx200we : SBThreading.TElThread
{
	// How long (milliseconds) one round waits for a readable socket: bounds how late Terminate() is noticed.
	private const int PollMilliseconds = 50;

	private SBWebSocketClient.TElWebSocketClient FClient;
	private SBSocket.TElSocket FSocket;

	public sbx200we(SBWebSocketClient.TElWebSocketClient client, SBSocket.TElSocket socket) : base(true)
	{
		FClient = client;
		FSocket = socket;
		FreeOnTerminate = false;
	}

	protected override void Execute()
	{
		try
		{
			while (!Terminated && FClient.Active)
			{
				if (FSocket.CanReceive(PollMilliseconds) && !Terminated)
				{
					FClient.DataAvailable();
				}
			}
		}
		catch (Exception)
		{
			// a broken connection ends the thread; sending on it then fails in the core with its own error
		}
		finally
		{
			try
			{
				FClient.Close(true);
			}
			catch (Exception)
			{
				// already closed
			}
		}
	}
}
