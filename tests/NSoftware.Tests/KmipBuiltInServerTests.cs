using System;
using System.IO;
using System.Security.Cryptography;
using Xunit;
using SBKMIPAttributes;
using SBKMIPBuiltInServer;
using SBKMIPCommon;
using SBKMIPEncodingCommon;
using SBKMIPMessage;
using SBKMIPMessageEncoding;
using SBKMIPOperations;
using SBKMIPServerTransports;
using SBKMIPSimpleServer;
using C = SBKMIPConstants.__Global;

namespace NSoftware.Tests
{
	// The built-in KMIP server's request processing (not licence-gated) driven with requests that went
	// through TTLV, its responses read back through TTLV; the storage is a file in a temporary folder.
	public class KmipBuiltInServerTests : IDisposable
	{
		private readonly string Dir = Path.Combine(Path.GetTempPath(), "kmipbis-" + Guid.NewGuid().ToString("N"));
		private static readonly byte[] AesKey = new byte[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 };

		public KmipBuiltInServerTests() { Directory.CreateDirectory(Dir); }

		public void Dispose() { try { Directory.Delete(Dir, true); } catch (IOException) { } }

		private TElKMIPBuiltInServer NewServer()
		{
			TElKMIPBuiltInServer Server = new TElKMIPBuiltInServer();
			Server.InitServer(1, Path.Combine(Dir, "store.bin"), 1, 2);
			Server.OnAuthenticationValidate += (object s, long id, TElKMIPCredentialList a, ref bool v) => v = true;
			return Server;
		}

		private static TElKMIPRequestMessage NewMessage()
		{
			TElKMIPRequestMessage Msg = new TElKMIPRequestMessage(1, 2);
			Msg.BatchErrorContinuationOption = C.SB_KMIP_BATCH_ERROR_CONTINUATION_OPTION_STOP;
			Msg.BatchOrderOption = true;
			return Msg;
		}

		// Request -> TTLV -> request, processed, response -> TTLV -> response.
		private static TElKMIPResponseMessage Exchange(TElKMIPBuiltInServer Server, TElKMIPRequestMessage Request)
		{
			TElKMIPNode Node = new TElKMIPNode();
			Request.SaveToNode(Node);
			byte[] Bytes = null;
			new TElKMIPTTLVEncoder().Encode(Node, ref Bytes);
			Node = new TElKMIPNode();
			new TElKMIPTTLVEncoder().Decode(Bytes, Node);
			TElKMIPRequestMessage Received = new TElKMIPRequestMessage();
			Received.LoadFromNode(Node, true);

			TElKMIPResponseMessage Response = new TElKMIPResponseMessage();
			Server.Process(Received, ref Response);
			Node = new TElKMIPNode();
			Response.SaveToNode(Node);
			Bytes = null;
			new TElKMIPTTLVEncoder().Encode(Node, ref Bytes);
			Node = new TElKMIPNode();
			new TElKMIPTTLVEncoder().Decode(Bytes, Node);
			TElKMIPResponseMessage Back = new TElKMIPResponseMessage();
			Back.LoadFromNode(Node, true);
			return Back;
		}

		private static void AddRegisterAes(TElKMIPRequestMessage Msg, int UsageMask, string Name)
		{
			TElKMIPRegisterRequest Reg = (TElKMIPRegisterRequest)Msg[Msg.AddBatchItem(C.SB_KMIP_OPERATION_REGISTER)];
			Reg.ObjectType = C.SB_KMIP_OBJECT_TYPE_SYMMETRIC_KEY;
			TElKMIPSymmetricKeyObject Key = new TElKMIPSymmetricKeyObject(C.SB_KMIP_KEY_FORMAT_TYPE_RAW);
			Key.KeyBlock.KeyValue = new TElKMIPPlaintextKeyValue(AesKey);
			Key.KeyBlock.CryptographicAlgorithm = C.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_AES;
			Key.KeyBlock.CryptographicLength = 128;
			Reg.RegisteredObject = Key;
			Reg.TemplateAttribute.AddCryptographicUsageMask(UsageMask);
			Reg.TemplateAttribute.AddName(Name, C.SB_KMIP_NAME_TYPE_TEXT);
		}

		[Fact]
		public void RegisteredKeyIsKeptAndServedUntilRevokedAndDestroyed()
		{
			string ID;
			TElKMIPBuiltInServer Server = NewServer();
			TElKMIPRequestMessage Msg = NewMessage();
			AddRegisterAes(Msg, 0x0C, "key-1");
			Msg.AddBatchItem(C.SB_KMIP_OPERATION_GET); // no identifier: the one Register set
			TElKMIPGetAttributesRequest GA = (TElKMIPGetAttributesRequest)Msg[Msg.AddBatchItem(C.SB_KMIP_OPERATION_GET_ATTRIBUTES)];
			GA.AddAttributeName("State");
			GA.AddAttributeName("Name");
			TElKMIPResponseMessage Resp = Exchange(Server, Msg);

			Assert.Equal(3, Resp.BatchCount);
			for (int i = 0; i < 3; i++)
				Assert.Equal(0, Resp[i].ResultStatus);
			ID = ((TElKMIPRegisterResponse)Resp[0]).UniqueIdentifier;
			TElKMIPGetResponse Get = (TElKMIPGetResponse)Resp[1];
			Assert.Equal(ID, Get.UniqueIdentifier);
			TElKMIPSymmetricKeyObject Got = Assert.IsType<TElKMIPSymmetricKeyObject>(Get.ReturnedObject);
			Assert.Equal(AesKey, ((TElKMIPPlaintextKeyValue)Got.KeyBlock.KeyValue).KeyMaterial);
			Assert.Equal(C.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_AES, Got.KeyBlock.CryptographicAlgorithm);
			TElKMIPAttributesList Attrs = ((TElKMIPGetAttributesResponse)Resp[2]).Attributes;
			Assert.Equal(2, Attrs.Count);
			Assert.Equal(C.SB_KMIP_STATE_ACTIVE, ((TElKMIPStateAttribute)Attrs.GetItemByName("State")).Value);
			Assert.Equal("key-1", ((TElKMIPNameAttribute)Attrs.GetItemByName("Name")).NameValue);

			// A new server instance on the same file: the key was committed. Active keys are not
			// destroyed; revoked (deactivated) ones are, and are then gone.
			Server = NewServer();
			Msg = NewMessage();
			Msg.BatchErrorContinuationOption = C.SB_KMIP_BATCH_ERROR_CONTINUATION_OPTION_CONTINUE;
			((TElKMIPDestroyRequest)Msg[Msg.AddBatchItem(C.SB_KMIP_OPERATION_DESTROY)]).UniqueIdentifier = ID;
			TElKMIPRevokeRequest Revoke = (TElKMIPRevokeRequest)Msg[Msg.AddBatchItem(C.SB_KMIP_OPERATION_REVOKE)];
			Revoke.UniqueIdentifier = ID;
			Revoke.RevocationReason.ReasonCode = C.SB_KMIP_REVOCATION_REASON_CODE_SUPERSEDED;
			((TElKMIPDestroyRequest)Msg[Msg.AddBatchItem(C.SB_KMIP_OPERATION_DESTROY)]).UniqueIdentifier = ID;
			((TElKMIPGetRequest)Msg[Msg.AddBatchItem(C.SB_KMIP_OPERATION_GET)]).UniqueIdentifier = ID;
			Resp = Exchange(Server, Msg);
			Assert.Equal(4, Resp.BatchCount);
			Assert.Equal(C.SB_KMIP_RESULT_STATUS_FAILED, Resp[0].ResultStatus);
			Assert.Equal(C.SB_KMIP_RESULT_REASON_PERMISSION_DENIED, Resp[0].ResultReason);
			Assert.Equal(0, Resp[1].ResultStatus);
			Assert.Equal(0, Resp[2].ResultStatus);
			Assert.Equal(C.SB_KMIP_RESULT_REASON_ITEM_NOT_FOUND, Resp[3].ResultReason);
			Assert.Equal("Object not found", Resp[3].ResultMessage);
		}

		[Fact]
		public void HashAndMacAreComputedWithTheStoredKeyAndPartsJoin()
		{
			TElKMIPBuiltInServer Server = NewServer();
			TElKMIPRequestMessage Msg = NewMessage();
			AddRegisterAes(Msg, C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_MAC_GENERATE, "mac-key");
			TElKMIPMACRequest Mac = (TElKMIPMACRequest)Msg[Msg.AddBatchItem(C.SB_KMIP_OPERATION_MAC)];
			Mac.CryptographicParameters = new TElKMIPCryptographicParameters();
			Mac.CryptographicParameters.CryptographicAlgorithm = C.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_HMAC_SHA256;
			Mac.Data = new byte[] { 1, 2, 3 };
			TElKMIPHashRequest Hash = (TElKMIPHashRequest)Msg[Msg.AddBatchItem(C.SB_KMIP_OPERATION_HASH)];
			Hash.CryptographicParameters.HashingAlgorithm = C.SB_KMIP_HASHING_ALGORITHM_SHA256;
			Hash.Data = new byte[] { 0x61, 0x62 };
			Hash.InitIndicator = true;
			TElKMIPResponseMessage Resp = Exchange(Server, Msg);
			Assert.Equal(3, Resp.BatchCount);
			Assert.Equal(new HMACSHA256(AesKey).ComputeHash(new byte[] { 1, 2, 3 }), ((TElKMIPMACResponse)Resp[1]).MACData);
			byte[] Correlation = ((TElKMIPHashResponse)Resp[2]).CorrelationValue;
			Assert.NotEmpty(Correlation);

			Msg = NewMessage();
			Hash = (TElKMIPHashRequest)Msg[Msg.AddBatchItem(C.SB_KMIP_OPERATION_HASH)];
			Hash.CorrelationValue = Correlation;
			Hash.Data = new byte[] { 0x63 };
			Hash.FinalIndicator = true;
			Resp = Exchange(Server, Msg);
			Assert.Equal(0, Resp[0].ResultStatus);
			Assert.Equal(SHA256.HashData(new byte[] { 0x61, 0x62, 0x63 }), ((TElKMIPHashResponse)Resp[0]).Data);

			// The operation ended with Final: its correlation value is no longer known.
			Resp = Exchange(Server, Msg);
			Assert.Equal(C.SB_KMIP_RESULT_REASON_ITEM_NOT_FOUND, Resp[0].ResultReason);
		}
			[Fact]
		public void GeneratedKeyPairSignsAndTheLinkedPublicKeyVerifies()
		{
			TElKMIPBuiltInServer Server = NewServer();
			TElKMIPRequestMessage Msg = NewMessage();
			TElKMIPCreateKeyPairRequest Pair = (TElKMIPCreateKeyPairRequest)Msg[Msg.AddBatchItem(C.SB_KMIP_OPERATION_CREATE_KEYPAIR)];
			Pair.CommonTemplateAttribute.AddCryptographicAlgorithm(C.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_RSA);
			Pair.CommonTemplateAttribute.AddCryptographicLength(1024);
			Pair.PrivateKeyTemplateAttribute.AddCryptographicUsageMask(C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_SIGN);
			Pair.PublicKeyTemplateAttribute.AddCryptographicUsageMask(C.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_VERIFY);
			TElKMIPSignRequest Sign = (TElKMIPSignRequest)Msg[Msg.AddBatchItem(C.SB_KMIP_OPERATION_SIGN)]; // the private key's placeholder
			Sign.Data = new byte[] { 1, 2, 3 };
			TElKMIPResponseMessage Resp = Exchange(Server, Msg);
			Assert.Equal(0, Resp[1].ResultStatus);
			TElKMIPCreateKeyPairResponse Created = (TElKMIPCreateKeyPairResponse)Resp[0];
			byte[] Signature = ((TElKMIPSignResponse)Resp[1]).SignatureData;
			Assert.Equal(128, Signature.Length);

			Msg = NewMessage();
			Msg.BatchErrorContinuationOption = C.SB_KMIP_BATCH_ERROR_CONTINUATION_OPTION_CONTINUE;
			foreach (byte Last in new byte[] { 3, 4 })
			{
				TElKMIPSignatureVerifyRequest Verify = (TElKMIPSignatureVerifyRequest)Msg[Msg.AddBatchItem(C.SB_KMIP_OPERATION_SIGNATURE_VERIFY)];
				Verify.UniqueIdentifier = Created.PublicKeyUniqueIdentifier;
				Verify.Data = new byte[] { 1, 2, Last };
				Verify.SignatureData = Signature;
			}
			// The private key may not verify (its usage mask allows signing only).
			TElKMIPSignatureVerifyRequest Wrong = (TElKMIPSignatureVerifyRequest)Msg[Msg.AddBatchItem(C.SB_KMIP_OPERATION_SIGNATURE_VERIFY)];
			Wrong.UniqueIdentifier = Created.PrivateKeyUniqueIdentifier;
			Wrong.Data = new byte[] { 1 };
			Resp = Exchange(Server, Msg);
			Assert.Equal(C.SB_KMIP_VALIDITY_INDICATOR_VALID, ((TElKMIPSignatureVerifyResponse)Resp[0]).ValidityIndicator);
			Assert.Equal(C.SB_KMIP_VALIDITY_INDICATOR_INVALID, ((TElKMIPSignatureVerifyResponse)Resp[1]).ValidityIndicator);
			Assert.Equal(C.SB_KMIP_RESULT_REASON_PERMISSION_DENIED, Resp[2].ResultReason);
		}

		[Fact]
		public void RejectedRegisterEndsAStopBatchAndIsAnsweredAsAFailure()
		{
			TElKMIPBuiltInServer Server = NewServer();
			Server.OnRequest += (object s, long id, int Operation, TElKMIPCredentialList a, ref bool Reject) => Reject = Operation == C.SB_KMIP_OPERATION_REGISTER;
			TElKMIPRequestMessage Msg = NewMessage();
			AddRegisterAes(Msg, 0x0C, "refused");
			Msg.AddBatchItem(C.SB_KMIP_OPERATION_GET);
			TElKMIPResponseMessage Resp = Exchange(Server, Msg);
			// The failed Register reply carries no identifier and still goes out; under Stop the Get
			// after it is not run.
			Assert.Equal(1, Resp.BatchCount);
			Assert.Equal(C.SB_KMIP_RESULT_STATUS_FAILED, Resp[0].ResultStatus);
			Assert.Equal(C.SB_KMIP_RESULT_REASON_PERMISSION_DENIED, Resp[0].ResultReason);
			Assert.Equal("", ((TElKMIPRegisterResponse)Resp[0]).UniqueIdentifier);
		}

		[Fact]
		public void CompromisedKeyKeepsItsCompromiseDateUnderTheStandardName()
		{
			TElKMIPBuiltInServer Server = NewServer();
			TElKMIPRequestMessage Msg = NewMessage();
			AddRegisterAes(Msg, 0x0C, "leaked");
			string ID = ((TElKMIPRegisterResponse)Exchange(Server, Msg)[0]).UniqueIdentifier;

			Msg = NewMessage();
			TElKMIPRevokeRequest Revoke = (TElKMIPRevokeRequest)Msg[Msg.AddBatchItem(C.SB_KMIP_OPERATION_REVOKE)];
			Revoke.UniqueIdentifier = ID;
			Revoke.RevocationReason.ReasonCode = C.SB_KMIP_REVOCATION_REASON_CODE_KEY_COMPROMISE;
			Revoke.CompromiseOccurrenceDate = new DateTime(2024, 1, 2, 3, 4, 5);
			TElKMIPGetAttributesRequest GA = (TElKMIPGetAttributesRequest)Msg[Msg.AddBatchItem(C.SB_KMIP_OPERATION_GET_ATTRIBUTES)];
			GA.UniqueIdentifier = ID;
			GA.AddAttributeName("Compromise Date");
			TElKMIPResponseMessage Resp = Exchange(Server, Msg);
			Assert.Equal(2, Resp.BatchCount);
			Assert.Equal(0, Resp[0].ResultStatus);
			Assert.Equal(0, Resp[1].ResultStatus);
			TElKMIPAttributesList Attrs = ((TElKMIPGetAttributesResponse)Resp[1]).Attributes;
			Assert.Equal(1, Attrs.Count);
			Assert.Equal("Compromise Date", Attrs[0].Name);
			Assert.IsType<TElKMIPCompromiseDateAttribute>(Attrs[0]);
		}

		// The simple server's HTTP transport, its HTTP server reachable for a connection fed by hand.
		private sealed class TransportProbe : TElKMIPHTTPServerTransport
		{
			public SBHTTPSServer.TElSimpleHTTPSServer HttpServer { get { return FServer; } }
			public TransportProbe()
			{
				FServer = new HttpServerProbe();
				FServer.OnRequest += DoRequest;
			}
		}

		// Lists a hand-fed connection under its thread id, as accepting a socket would.
		private sealed class HttpServerProbe : SBHTTPSServer.TElSimpleHTTPSServer
		{
			public void Register(SBTCPServer.TElTCPServerClientThread Thread)
			{
				FConnections.Add(Thread);
				FConnectionsMap.Add(Thread.ThreadId.ToString(), Thread);
			}
		}

		private sealed class SimpleServerProbe : TElKMIPSimpleServer
		{
			public readonly TransportProbe Probe = new TransportProbe();
			public SimpleServerProbe()
			{
				FTransport = Probe;
				Probe.OnError += DoError;
				Probe.OnRequestReceived += DoRequestReceived;
			}
		}

		private sealed class HttpProbe : SBHTTPSServer.TElHTTPSServer
		{
			public void Receive(byte[] Data) { IntDoData(this, Data); }
		}

		// A connection of the simple HTTP server fed as its socket would feed it.
		private sealed class ConnectionProbe : SBHTTPSServer.TElSimpleHTTPSServerThread
		{
			protected override SBBaseClasses.TElTransportControlBase CreateTransport() { FHTTPS = new HttpProbe(); return FHTTPS; }
			public void Start(SBHTTPSServer.TElSimpleHTTPSServer Server) { Owner = Server; Setup(); }
			public void Receive(byte[] Data) { ((HttpProbe)FHTTPS).Receive(Data); }
		}

		[Fact]
		public void SimpleServerHandsPostedRequestsToTheBuiltInServerAndAnswersBehindTheLicence()
		{
			SimpleServerProbe Server = new SimpleServerProbe();
			Assert.Throws<SBKMIPConstants.EElKMIPError>(() => Server.Start(0)); // not initialised: no listener made
			Server.InitServer(Path.Combine(Dir, "simple.bin"), 1, 2);
			int Seen = 0;
			string Errors = "";
			Server.OnError += (string M) => Errors += M + ";";
			Server.OnAuthenticationValidate += (object s, long id, TElKMIPCredentialList a, ref bool v) => v = true;
			Server.OnRequest += (object s, long id, int Operation, TElKMIPCredentialList a, ref bool Reject) => Seen = Operation;

			TElKMIPRequestMessage Msg = NewMessage();
			AddRegisterAes(Msg, 0x0C, "k");
			TElKMIPNode Node = new TElKMIPNode();
			Msg.SaveToNode(Node);
			byte[] Body = null;
			new TElKMIPTTLVEncoder().Encode(Node, ref Body);
			byte[] Head = System.Text.Encoding.ASCII.GetBytes("POST /kmip HTTP/1.1\r\nHost: a\r\nContent-Type: application/octet-stream\r\nContent-Length: " + Body.Length + "\r\n\r\n");
			byte[] Request = new byte[Head.Length + Body.Length];
			Buffer.BlockCopy(Head, 0, Request, 0, Head.Length);
			Buffer.BlockCopy(Body, 0, Request, Head.Length, Body.Length);

			ConnectionProbe Conn = new ConnectionProbe();
			Conn.Start(Server.Probe.HttpServer);
			((HttpServerProbe)Server.Probe.HttpServer).Register(Conn);
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => Conn.Receive(Request));
			Assert.Equal("", Errors);
			Assert.Equal(C.SB_KMIP_OPERATION_REGISTER, Seen);
			Assert.True(File.Exists(Path.Combine(Dir, "simple.bin")));
		}
	}
}
