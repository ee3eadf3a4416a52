/*
 * Signs data with a shared message signer, reading from a file, a stream or a byte array and
 * writing to a file, a stream or OutputBytes. It can produce PKCS#1, detached or enveloping
 * signatures, add countersignatures and timestamps, and run a two-step asynchronous signing flow
 * set up through ExternalCrypto. Each public operation first checks the input and output settings.
 * PrepareSigner then loads the signing certificate, chain, signed and unsigned attributes and the
 * timestamp client into messageSigner before the library call runs. TLS events from the HTTPS
 * client used for timestamping fill tlsInfo and tlsServerChain and let the owner overrule
 * certificate acceptance. Settings that have no public property are read and written by name
 * through cb and cc.
 */
using System;
using System.IO;
using System.Runtime;
using System.Runtime.Versioning;
using SBMDA;
  using SBConstants;
  using SBCustomCertStorage;
  using SBDC;
  using SBDCConstants;
  using SBDCDCTriples;
  using SBDCErrors;
  using SBDCExtCrypto;
  using SBDCExternalCrypto;
  using SBDCInterfaces;
  using SBDCRevCache;
  using SBDCRevChecker;
  using SBDCRevInfo;
  using SBDCSec;
  using SBDCULSigners;
  using SBError;
  using SBHTTPSClient;
  using SBHTTPTSPClient;
  using SBMessages;
  using SBPublicKeyCrypto;
  using SBSimpleSSL;
  using SBTSPClient;
  using SBUtils;
  using SBWinCertStorage;
  using SBX509;

  using SBAlgorithm;
  using SBASN1;
  using SBAttrUtils;
  using SBBeeCrypto;
  using SBCAdES;
  using SBCert;
  using SBCertValidator;
  using SBCMS;
  using SBCrypto;
  using SBDC;
  using SBDCJSONEnc;
  using SBDCXMLEnc;
  using SBDCSign;
  using SBDCULC;
  using SBHTTP;
  using SBHTTPCli;
  using SBJSONBase;
  using SBServer;
  using SBServerBase;
  using SBSimpleServer;
  using SBSSLClient;
  using SBSSLCommon;
  using SBSSLServer;
  using SBUtilsBase;
  using SBXMLCore;
  using SBXMLDefs;
  using SBXMLEnc;
  using SBXMLSec;
  using SBXMLSig;



#pragma warning disable
namespace secureblackbox {
	[sbx200jc("MessageSigner", 277, "")]
	public class sbx200c7 : sbx200kg {
		/// <summary>
		/// Set in the constructor only when the parent is an sbx200c6; it stays null otherwise, and
		/// every handler that fires owner events checks for null first.
		/// </summary>
		protected sbx200c6 owner;
		/// <summary>
		/// One signer instance is reused by every operation, so settings such as HashAlgorithm,
		/// UsePSS, ContentType and SigningTime carry over from one call to the next.
		/// </summary>
		protected SBMessages.TElMessageSigner messageSigner;
		/// <summary>
		/// Filled by PrepareSigner with the signing certificate and chain, assigned to
		/// messageSigner.CertStorage, and emptied again in the finally block of each signing,
		/// countersigning and timestamping operation.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage certStorage;
		protected SBHTTPTSPClient.TElHTTPTSPClient httpTspClient;
		protected SBTSPClient.TElFileTSPClient virtualTspClient;
		/// <summary>
		/// Empty means the TSP client takes messageSigner.HashAlgorithm; ConfigureTSPClient
		/// converts any other value with sbx200kj.e.
		/// </summary>
		protected string tspHashAlgorithm;
		/// <summary>
		/// Applied as an OID to the TSP client's ReqPolicy only when non-empty.
		/// </summary>
		protected string tspReqPolicy;
		protected SBHTTPSClient.TElHTTPSClient httpsClient;
		/// <summary>
		/// Its scheme prefix chooses the TSP client in CreateTSPClient; when sbx200jo.y accepts it,
		/// PrepareSigner sets no TSP client.
		/// </summary>
		protected string timestampServer;
		/// <summary>
		/// Each attribute list has a store, which the instance owns and which the getter returns,
		/// and a working field. The working field is either the store or null, and PrepareSigner
		/// reads only the working field.
		/// </summary>
		protected sbx200az signedAttributesStore;
		protected sbx200az signedAttributes;
		protected sbx200az unsignedAttributesStore;
		protected sbx200az unsignedAttributes;
		/// <summary>
		/// 1 selects SignPKCS1, 2 SignDetached and 3 SignEnveloping in the Sign entry point; the
		/// constructor sets 2.
		/// </summary>
		protected int signatureType;
		/// <summary>
		/// The setter passes a new certificate to the store and points signingCertificate at it. A
		/// null value leaves signingCertificate null, and that is what the getter then returns.
		/// </summary>
		protected sbx200w signingCertificateStore;
		protected sbx200w signingCertificate;
		/// <summary>
		/// Same pairing as the attribute lists: signingChain is the store or null, while the getter
		/// always returns the store.
		/// </summary>
		protected sbx200u signingChainStore;
		protected sbx200u signingChain;
		/// <summary>
		/// Input is taken in this order: inputFile when sbx200jo.y does not accept it, then
		/// inputBytes when inputStream is null, otherwise the caller's inputStream.
		/// </summary>
		protected string inputFile;
		/// <summary>
		/// Output is taken in this order: outputFile, then a new MemoryStream whose contents are
		/// copied into outputBytes when outputStream is null, otherwise the caller's outputStream.
		/// </summary>
		protected string outputFile;
		protected System.IO.Stream inputStream;
		protected System.IO.Stream outputStream;
		protected byte[] inputBytes;
		protected byte[] outputBytes;
		protected string tempPath;
		protected sbx200ab externalCrypto;
		/// <summary>
		/// Passed as DocumentID to the async request and used again to rebuild the async state from
		/// a reply in SignAsyncEnd and ExtractAsyncData.
		/// </summary>
		protected string asyncDocumentId;
		/// <summary>
		/// Reset to "" before the TimestampRequest notification. A handler can set it through the
		/// "TimestampResponse" config entry in cc, and HandleTimestampNeeded reads it back straight
		/// afterwards.
		/// </summary>
		protected string timestampResponse;
		protected sbx200ae proxy;
		protected sbx200af socketSettings;
		protected sbx200ag tlsSettings;
		/// <summary>
		/// Built over the same socket, proxy and TLS settings objects; it receives each validator
		/// in HandleCertValidatorPrepared and again in HandleCertValidatorFinished.
		/// </summary>
		protected sbx200k1 certValidationHelper;
		/// <summary>
		/// tlsClientChain points either at this store or is null; the TLS handlers load its
		/// certificates into tlsClientCertStorage once the server certificate is accepted.
		/// </summary>
		protected sbx200u tlsClientChainStore;
		protected sbx200u tlsClientChain;
		/// <summary>
		/// Cleared by PrepareSigner at the start of every prepared operation and filled from the
		/// server certificate inside the TLS validation handlers.
		/// </summary>
		protected sbx200u tlsServerChain;
		protected SBCustomCertStorage.TElMemoryCertStorage tlsClientCertStorage;
		/// <summary>
		/// Collects TLS results such as the validation log, chain validation result and details,
		/// and the client-auth flag; cb exposes them by name.
		/// </summary>
		protected sbx200br tlsInfo;

		/// <summary>
		/// Produces a raw RSA signature over the input with TElRSAPublicKeyCrypto. PrepareSigner is
		/// not called, so there is no private-key check here, no chain or attributes, no TSP
		/// client, and certStorage is left untouched.
		/// </summary>
		protected void SignPKCS1() {
			if (this.signingCertificate == null) {
				sbx200jo.b(1048578, "No signing certificate is provided");
			}
			var certificate = this.signingCertificate.NativeCertificate;
			// PKCS#1 mode works only with RSA key material; the certificate's key material object
			// is handed straight to the crypto object below.
			if (!(certificate.KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)) {
				sbx200jo.b(1048578, "PKCS#1 signature requires an RSA certificate");
			}
			System.IO.Stream input;
			// ownInput records whether this method created the stream. Only streams it created are
			// passed to sbx200jo.a in the finally block, and a caller's inputStream is never
			// passed.
			bool ownInput = true;
			if (!sbx200jo.y(this.inputFile)) {
				input = sbx200jo.o(this.inputFile);
			}
			else if (this.inputStream == null) {
				input = sbx200ki.a(this.inputBytes);
			}
			else {
				input = this.inputStream;
				ownInput = false;
			}
			try {
				// outputBytes is reset before signing starts, so a failed call does not leave the
				// previous result in place.
				this.outputBytes = sbx200jo.h();
				this.tlsInfo.ah();
				System.IO.Stream output;
				bool ownOutput = true;
				if (!sbx200jo.y(this.outputFile)) {
					output = sbx200jo.n(this.outputFile);
				}
				else if (this.outputStream == null) {
					output = new System.IO.MemoryStream();
				}
				else {
					output = this.outputStream;
					ownOutput = false;
				}
				try {
					SBPublicKeyCrypto.TElRSAPublicKeyCrypto crypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto();
					try {
						crypto.KeyMaterial = certificate.KeyMaterial;
						crypto.HashAlgorithm = this.messageSigner.HashAlgorithm;
						// InputIsHash false means the whole input is hashed with
						// messageSigner.HashAlgorithm before signing, so callers give the data
						// itself and not a digest.
						crypto.InputIsHash = false;
						// Hands the configured crypto object to this.a under a dotted label just
						// before signing, as the other operations do with their helper objects.
						this.a(0, "MessageSigner.BeforeSign.RSAPublicKeyCrypto", crypto);
						crypto.SignDetached(input, output, 0);
					}
					finally {
						object disposable = crypto;
						sbx200jo.a(ref disposable);
						crypto = (SBPublicKeyCrypto.TElRSAPublicKeyCrypto) disposable;
					}
				}
				finally {
					// The copy happens in finally, so whatever was written to the in-memory output
					// before a failure still reaches outputBytes. It runs only when neither an
					// output file nor an output stream was given.
					if (sbx200jo.y(this.outputFile) && this.outputStream == null) {
						this.outputBytes = sbx200ki.a(output);
					}
					if (ownOutput) {
						object disposable = output;
						sbx200jo.a(ref disposable);
						output = (System.IO.Stream) disposable;
					}
				}
			}
			finally {
				if (ownInput) {
					object disposable = input;
					sbx200jo.a(ref disposable);
					input = (System.IO.Stream) disposable;
				}
			}
		}
		
		/// <summary>
		/// Detached CMS signature: the third Sign argument true keeps the content out of the
		/// output. PrepareSigner(false) runs first so that a missing certificate or private key is
		/// reported before any stream is opened.
		/// </summary>
		protected void SignDetached() {
			this.PrepareSigner(false);
			this.outputBytes = sbx200jo.h();
			this.tlsInfo.ah();
			System.IO.Stream input;
			bool ownInput = true;
			if (!sbx200jo.y(this.inputFile)) {
				input = sbx200ki.e(this.inputFile);
			}
			else if (this.inputStream == null) {
				input = sbx200ki.b(this.inputBytes);
			}
			else {
				input = this.inputStream;
				ownInput = false;
			}
			try {
				System.IO.Stream output;
				bool ownOutput = true;
				if (!sbx200jo.y(this.outputFile)) {
					output = sbx200ki.d(this.outputFile);
				}
				else if (this.outputStream == null) {
					output = new System.IO.MemoryStream();
				}
				else {
					output = this.outputStream;
					ownOutput = false;
				}
				try {
					this.a(0, "MessageSigner.BeforeSign.MessageSigner", this.messageSigner);
					this.a(0, "MessageSigner.BeforeSign.HTTPSClient", this.httpsClient);
					this.a(0, "MessageSigner.BeforeSign.TSPClient", this.httpTspClient);
					this.a(0, "MessageSigner.BeforeSign.VirtualTSPClient", this.virtualTspClient);
					// A nonzero result code from the library is passed with a message to
					// sbx200jo.b.
					int result = this.messageSigner.Sign(input, output, true, 0);
					if (result != 0) {
						sbx200jo.b(result, "Failed to sign the file");
					}
				}
				finally {
					if (sbx200jo.y(this.outputFile) && this.outputStream == null) {
						this.outputBytes = sbx200ki.b(output);
					}
					if (ownOutput) {
						object disposable = output;
						sbx200jo.a(ref disposable);
						output = (System.IO.Stream) disposable;
					}
				}
			}
			finally {
				// Emptied whether signing succeeds or fails, so certificates loaded by
				// PrepareSigner do not stay attached to messageSigner.CertStorage between
				// operations.
				this.certStorage.Clear();
				if (ownInput) {
					object disposable = input;
					sbx200jo.a(ref disposable);
					input = (System.IO.Stream) disposable;
				}
			}
		}
		
		/// <summary>
		/// Identical to SignDetached except that Sign receives false, which asks for an enveloping
		/// signature that carries the content.
		/// </summary>
		protected void SignEnveloping() {
			this.PrepareSigner(false);
			this.outputBytes = sbx200jo.h();
			this.tlsInfo.ah();
			System.IO.Stream input;
			bool ownInput = true;
			if (!sbx200jo.y(this.inputFile)) {
				input = sbx200ki.e(this.inputFile);
			}
			else if (this.inputStream == null) {
				input = sbx200ki.b(this.inputBytes);
			}
			else {
				input = this.inputStream;
				ownInput = false;
			}
			try {
				System.IO.Stream output;
				bool ownOutput = true;
				if (!sbx200jo.y(this.outputFile)) {
					output = sbx200ki.d(this.outputFile);
				}
				else if (this.outputStream == null) {
					output = new System.IO.MemoryStream();
				}
				else {
					output = this.outputStream;
					ownOutput = false;
				}
				try {
					this.a(0, "MessageSigner.BeforeSign.MessageSigner", this.messageSigner);
					this.a(0, "MessageSigner.BeforeSign.HTTPSClient", this.httpsClient);
					this.a(0, "MessageSigner.BeforeSign.TSPClient", this.httpTspClient);
					this.a(0, "MessageSigner.BeforeSign.VirtualTSPClient", this.virtualTspClient);
					int result = this.messageSigner.Sign(input, output, false, 0);
					if (result != 0) {
						sbx200jo.b(result, "Failed to sign the file");
					}
				}
				finally {
					if (sbx200jo.y(this.outputFile) && this.outputStream == null) {
						this.outputBytes = sbx200ki.b(output);
					}
					if (ownOutput) {
						object disposable = output;
						sbx200jo.a(ref disposable);
						output = (System.IO.Stream) disposable;
					}
				}
			}
			finally {
				this.certStorage.Clear();
				if (ownInput) {
					object disposable = input;
					sbx200jo.a(ref disposable);
					input = (System.IO.Stream) disposable;
				}
			}
		}
		
		/// <summary>
		/// Copies the component state into messageSigner. isAsync true skips the certificate and
		/// private-key checks, so the async steps can run without a local key, but any certificate
		/// that is set is still added to certStorage.
		/// </summary>
		protected void PrepareSigner(bool isAsync) {
			if (!isAsync) {
				if (this.signingCertificate == null || this.signingCertificate.NativeCertificate == null) {
					sbx200jo.b(1048578, "No signing certificate is provided");
				}
				// Reached only after the null checks above; the private key must be present
				// because messageSigner signs locally in the non-async operations.
				if (!this.signingCertificate.NativeCertificate.PrivateKeyExists) {
					sbx200jo.b(1048581, "The certificate does not have an associated private key");
				}
			}
			this.tlsServerChain.Clear();
			// Storage is rebuilt from scratch each time, so certificates from an earlier call are
			// never mixed into the new signature.
			this.certStorage.Clear();
			if (this.signingCertificate != null) {
				this.certStorage.Add(this.signingCertificate.NativeCertificate, true);
			}
			// The loop bound comes from signingChainStore.Count while items are read from
			// signingChain. The two refer to the same object whenever signingChain is not null,
			// because the setter only ever points it at the store.
			if (this.signingChain != null) {
				int last = this.signingChainStore.Count - 1;
				int index = 0;
				// Counted loop over indices 0 to Count-1. For Count 3, last starts at 2, becomes
				// 3, and indices 0, 1 and 2 are visited. For Count 0, last is -1 and the body is
				// skipped.
				if (index <= last) {
					last++;
					do {
						this.certStorage.Add(this.signingChain[index].NativeCertificate, true);
						index++;
					} while (index != last);
				}
			}
			this.messageSigner.CertStorage = this.certStorage;
			if (this.signedAttributes != null) {
				// Sizing the library list first creates one slot per attribute; each slot then
				// gets its OID and exactly one value below.
				this.messageSigner.AuthenticatedAttributes.Count = this.signedAttributes.Count;
				int last = this.signedAttributes.Count - 1;
				int index = 0;
				if (index <= last) {
					last++;
					do {
						this.messageSigner.AuthenticatedAttributes[index] = SBStrUtils.__Global.StrToOID(this.signedAttributes.a(index).OID);
						byte[] value;
						// A nonzero Tag means the raw Value is wrapped by FormatAttributeValue
						// with that tag. Tag 0 means Value is taken as already encoded and added
						// unchanged.
						if (this.signedAttributes.a(index).Tag != 0) {
							value = SBASN1Tree.__Global.FormatAttributeValue(this.signedAttributes.a(index).Tag, this.signedAttributes.a(index).Value);
						}
						else {
							value = this.signedAttributes.a(index).Value;
						}
						this.messageSigner.AuthenticatedAttributes.get_Values(index).Add(value);
						index++;
					} while (index != last);
				}
			}
			if (this.unsignedAttributes != null) {
				// Same steps as the signed attributes, applied to the unauthenticated list.
				this.messageSigner.UnauthenticatedAttributes.Count = this.unsignedAttributes.Count;
				int last = this.unsignedAttributes.Count - 1;
				int index = 0;
				if (index <= last) {
					last++;
					do {
						this.messageSigner.UnauthenticatedAttributes[index] = SBStrUtils.__Global.StrToOID(this.unsignedAttributes.a(index).OID);
						byte[] value;
						if (this.unsignedAttributes.a(index).Tag != 0) {
							value = SBASN1Tree.__Global.FormatAttributeValue(this.unsignedAttributes.a(index).Tag, this.unsignedAttributes.a(index).Value);
						}
						else {
							value = this.unsignedAttributes.a(index).Value;
						}
						this.messageSigner.UnauthenticatedAttributes.get_Values(index).Add(value);
						index++;
					} while (index != last);
				}
			}
			// Clears the TSP client when no server is configured, so a client set by an earlier
			// call is not reused.
			if (!sbx200jo.y(this.timestampServer)) {
				this.messageSigner.TSPClient = this.CreateTSPClient();
			}
			else {
				this.messageSigner.TSPClient = null;
			}
			// Every messageSigner operation in this class hashes the actual input instead of
			// taking a precomputed digest.
			this.messageSigner.InputIsHash = false;
		}
		
		protected SBTSPClient.TElCustomTSPClient CreateTSPClient() {
			SBTSPClient.TElCustomTSPClient client = null;
			if (SBStrUtils.__Global.StringStartsWith(this.timestampServer, "http://", true) || SBStrUtils.__Global.StringStartsWith(this.timestampServer, "https://", true)) {
				// Applies the socket, proxy and TLS settings to the shared HTTPS client before
				// each use, so changes made through those properties between operations take
				// effect.
				sbx200o5.a(this.httpsClient, this.socketSettings, this.proxy, this.tlsSettings);
				this.am(this.httpsClient);
				this.httpTspClient.HTTPClient = this.httpsClient;
				this.httpTspClient.URL = this.timestampServer;
				this.ConfigureTSPClient(this.httpTspClient);
				client = this.httpTspClient;
			}
			else if (SBStrUtils.__Global.StringStartsWith(this.timestampServer, "virtual://", true)) {
				this.ConfigureTSPClient(this.virtualTspClient);
				// The virtual client is configured with the full server string and the signer's
				// hash algorithm name after ConfigureTSPClient has set its hash and policy.
				sbx200kj.a(this.virtualTspClient, this.timestampServer, sbx200kj.d(this.messageSigner.HashAlgorithm));
				client = this.virtualTspClient;
			}
			else {
				sbx200jo.b(1048584, "Unsupported timestamp type");
			}
			return client;
		}
		
		/// <summary>
		/// First half of async signing. It builds DC parameters from ExternalCrypto, starts the
		/// signature with InitiateAsyncSign, and returns the resulting async state serialized as a
		/// UTF-8 string for the external signing service.
		/// </summary>
		protected string SignAsyncBeginInternal(bool detached) {
			System.IO.Stream input;
			SBDC.TSBDCAsyncSignMethod asyncMethod;
			this.PrepareSigner(true);
			// ExternalCrypto.Method 1 selects asmPKCS7 and 0 selects asmPKCS1. Any other value
			// goes to sbx200jo.b, while asyncMethod already holds its asmPKCS1 default.
			asyncMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
			if (this.externalCrypto.Method == 1) {
				asyncMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS7;
			}
			else if (this.externalCrypto.Method == 0) {
				asyncMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
			}
			else {
				sbx200jo.b(1048578, "Unsupported async sign method");
			}
			string result;
			this.outputBytes = sbx200jo.h();
			this.tlsInfo.ah();
			SBDCSec.TElDCParameters parameters;
			SBDCSec.TElDCClientPSKRequestSignatureHandler signatureHandler;
			bool ownInput = true;
			if (!sbx200jo.y(this.inputFile)) {
				input = sbx200ki.e(this.inputFile);
			}
			else if (this.inputStream == null) {
				input = sbx200ki.b(this.inputBytes);
			}
			else {
				input = this.inputStream;
				ownInput = false;
			}
			try {
				System.IO.Stream output;
				bool ownOutput = true;
				if (!sbx200jo.y(this.outputFile)) {
					output = sbx200ki.d(this.outputFile);
				}
				else if (this.outputStream == null) {
					output = new System.IO.MemoryStream();
				}
				else {
					output = this.outputStream;
					ownOutput = false;
				}
				parameters = new SBDCSec.TElDCParameters();
				signatureHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
				try {
					signatureHandler.KeyID = this.externalCrypto.KeyID;
					signatureHandler.KeySecret = this.externalCrypto.KeySecret;
					string extraParameter = this.externalCrypto.ans;
					int extraLength;
					if (extraParameter != null) {
						extraLength = extraParameter.Length;
					}
					else {
						extraLength = 0;
					}
					// The extra parameter is added under the key "neocps" only when
					// ExternalCrypto.ans has text; null and "" both count as length 0.
					if (extraLength > 0) {
						parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(this.externalCrypto.ans), 0);
					}
					parameters.AsyncSignMethod = asyncMethod;
					// Requests the full certificate chain, and requests are authenticated with the
					// key ID and secret set on the signature handler above.
					parameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
					parameters.SecurityParameters.SignatureHandler = signatureHandler;
					parameters.SecurityParameters.UseAuthenticatedRequests = true;
					parameters.SecurityParameters.HashAlgorithm = this.externalCrypto.ano;
					parameters.PublicKeyAlgorithm = this.externalCrypto.anp;
					parameters.DocumentID = this.asyncDocumentId;
					SBDC.TElDCAsyncState state = null;
					try {
						this.a(0, "MessageSigner.BeforeSign.MessageSigner", this.messageSigner);
						this.a(0, "MessageSigner.BeforeSign.HTTPSClient", this.httpsClient);
						this.a(0, "MessageSigner.BeforeSign.TSPClient", this.httpTspClient);
						this.a(0, "MessageSigner.BeforeSign.VirtualTSPClient", this.virtualTspClient);
						this.a(0, "MessageSigner.BeforeSign.DCParameters", parameters);
						// ExternalCrypto.Data is passed as UTF-8 bytes, and state is filled
						// through the ref argument; detached comes from the caller, true for
						// signature type 2.
						int errorCode = this.messageSigner.InitiateAsyncSign(input, output, detached, parameters, SBStrUtils.__Global.StrToUTF8(this.externalCrypto.Data), ref state, 0);
						if (errorCode != 0) {
							sbx200jo.b(errorCode, "Failed to sign the file");
						}
						System.IO.MemoryStream stateStream = new System.IO.MemoryStream();
						byte[] stateBytes = null;
						try {
							// Mode 4 selects JSON encoding of the state and any other mode XML;
							// SignAsyncEndInternal and ExtractAsyncData pass the same Mode == 4
							// test when reading a reply.
							if (this.externalCrypto.Mode == 4) {
								state.SaveToStream(stateStream, SBDCJSONEnc.__Global.DCJSONEncoding());
							}
							else {
								state.SaveToStream(stateStream, SBDCXMLEnc.__Global.DCXMLEncoding());
							}
							// The stream is rewound before reading, and the buffer is sized to the
							// full stream length, so the whole serialized state is decoded.
							stateStream.Position = 0;
							stateBytes = sbx200jo.a(stateBytes, (int) stateStream.Length);
							stateStream.Read(stateBytes, 0, stateBytes != null ? stateBytes.Length : 0);
							result = SBStrUtils.__Global.UTF8ToStr(stateBytes);
						}
						finally {
							object disposable = stateStream;
							sbx200jo.a(ref disposable);
							stateStream = (System.IO.MemoryStream) disposable;
						}
					}
					finally {
						object disposable = state;
						sbx200jo.a(ref disposable);
						state = (SBDC.TElDCAsyncState) disposable;
					}
				}
				finally {
					object disposable = parameters;
					sbx200jo.a(ref disposable);
					parameters = (SBDCSec.TElDCParameters) disposable;
					disposable = signatureHandler;
					sbx200jo.a(ref disposable);
					signatureHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler) disposable;
					// Output written during the begin step is also copied to outputBytes when no
					// output file or stream was set.
					if (sbx200jo.y(this.outputFile) && this.outputStream == null) {
						this.outputBytes = sbx200ki.b(output);
					}
					if (ownOutput) {
						disposable = output;
						sbx200jo.a(ref disposable);
						output = (System.IO.Stream) disposable;
					}
				}
			}
			finally {
				this.certStorage.Clear();
				if (ownInput) {
					object disposable = input;
					sbx200jo.a(ref disposable);
					input = (System.IO.Stream) disposable;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Second half of async signing. It rebuilds the async state from the service reply and
		/// asyncDocumentId, then lets CompleteAsyncSign write the final signature from the same
		/// input to the output.
		/// </summary>
		protected void SignAsyncEndInternal(string asyncReply) {
			this.PrepareSigner(true);
			this.outputBytes = sbx200jo.h();
			this.tlsInfo.ah();
			System.IO.Stream input;
			bool ownInput = true;
			if (!sbx200jo.y(this.inputFile)) {
				input = sbx200ki.e(this.inputFile);
			}
			else if (this.inputStream == null) {
				input = sbx200ki.b(this.inputBytes);
			}
			else {
				input = this.inputStream;
				ownInput = false;
			}
			try {
				System.IO.Stream output;
				bool ownOutput = true;
				if (!sbx200jo.y(this.outputFile)) {
					output = sbx200ki.d(this.outputFile);
				}
				else if (this.outputStream == null) {
					output = new System.IO.MemoryStream();
				}
				else {
					output = this.outputStream;
					ownOutput = false;
				}
				try {
					// The final argument is true when ExternalCrypto.Mode is 4, matching the
					// encoding choice made in SignAsyncBeginInternal.
					SBDC.TElDCAsyncState state = sbx200k9.a(asyncReply, this.asyncDocumentId, this.externalCrypto.Mode == 4);
					try {
						this.a(0, "MessageSigner.BeforeSign.MessageSigner", this.messageSigner);
						this.a(0, "MessageSigner.BeforeSign.HTTPSClient", this.httpsClient);
						this.a(0, "MessageSigner.BeforeSign.TSPClient", this.httpTspClient);
						this.a(0, "MessageSigner.BeforeSign.VirtualTSPClient", this.virtualTspClient);
						int result = this.messageSigner.CompleteAsyncSign(input, output, state, 0);
						if (result != 0) {
							sbx200jo.b(result, "Failed to sign the file");
						}
					}
					finally {
						object disposable = state;
						sbx200jo.a(ref disposable);
						state = (SBDC.TElDCAsyncState) disposable;
					}
				}
				finally {
					if (sbx200jo.y(this.outputFile) && this.outputStream == null) {
						this.outputBytes = sbx200ki.b(output);
					}
					if (ownOutput) {
						object disposable = output;
						sbx200jo.a(ref disposable);
						output = (System.IO.Stream) disposable;
					}
				}
			}
			finally {
				this.certStorage.Clear();
				if (ownInput) {
					object disposable = input;
					sbx200jo.a(ref disposable);
					input = (System.IO.Stream) disposable;
				}
			}
		}
		
		/// <summary>
		/// Certificate check for the TLS connection to an HTTPS timestamp server. Only simple SSL
		/// clients are handled, and the accept decision is made once per chain, on its first
		/// certificate.
		/// </summary>
		protected void HandleCertificateValidate(object sender, SBX509.TElX509Certificate certificate, ref SBX509.TSBCertificateValidity validity, ref int reason) {
			if (!(sender is SBSimpleSSL.TElCustomSimpleSSLClient)) {
				return;
			}
			var client = sender as SBSimpleSSL.TElCustomSimpleSSLClient;
			this.tlsInfo.bjj = client.ConnectionInfo.ClientAuthRequested;
			// A certificate with no chain, or one equal to its chain's first entry, is treated as
			// the server's own certificate. Every other certificate in the chain is marked cvOk
			// here without going to the owner.
			if (certificate.Chain == null || certificate.Chain[0].Equals(certificate)) {
				sbx200kk.a(certificate, this.tlsServerChain, true);
				var isValid = validity == SBX509.TSBCertificateValidity.cvOk;
				// The initial accept value comes from whether the library already judged the
				// certificate cvOk. It is passed to FireTLSCertValidate as an array and read back
				// afterwards, so the outcome depends on what the array holds after the event.
				var accept = sbx200jo.b(isValid);
				if (this.owner != null) {
					this.owner.FireTLSCertValidate(client.RemoteHost, client.RemoteIP, accept);
				}
				if (sbx200jo.a(accept)) {
					validity = SBX509.TSBCertificateValidity.cvOk;
					// On acceptance the client certificates for TLS client authentication are
					// loaded, or the storage is emptied when TLSClientChain was set to null.
					if (this.tlsClientChain != null) {
						sbx200kk.a(this.tlsClientChain, this.tlsClientCertStorage, true);
					}
					else {
						this.tlsClientCertStorage.Clear();
					}
					client.ClientCertStorage = this.tlsClientCertStorage;
				}
				else {
					validity = SBX509.TSBCertificateValidity.cvInvalid;
				}
			}
			else {
				validity = SBX509.TSBCertificateValidity.cvOk;
			}
		}
		
		/// <summary>
		/// Passes each validator the HTTPS client prepares to certValidationHelper.a;
		/// HandleCertValidatorFinished later passes the same validator to certValidationHelper.b.
		/// </summary>
		protected void HandleCertValidatorPrepared(object sender, ref SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate) {
			this.certValidationHelper.a(validator);
		}
		
		protected void HandleCertValidatorFinished(object sender, SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, ref SBX509.TSBCertificateValidity validity, ref int reason) {
			if (!(sender is SBSimpleSSL.TElCustomSimpleSSLClient)) {
				return;
			}
			var client = sender as SBSimpleSSL.TElCustomSimpleSSLClient;
			// The validator log is appended to the existing tlsInfo.ValidationLog rather than
			// replacing it, so several validations in one operation add to one log.
			this.tlsInfo.ValidationLog = this.tlsInfo.ValidationLog + validator.InternalLogger.Log.Text;
			this.tlsInfo.ChainValidationResult = sbx200kj.a(validity);
			this.tlsInfo.ChainValidationDetails = sbx200kj.q(reason);
			this.tlsInfo.bjj = client.ConnectionInfo.ClientAuthRequested;
			sbx200kk.a(certificate, this.tlsServerChain, true);
			// The owner is asked only when TLSSettings.AutoValidateCertificates is on and an owner
			// exists; otherwise the validity reported by the validator stays as it is.
			if (this.TLSSettings.AutoValidateCertificates && !(this.owner == null)) {
				bool[] accept;
				if (validity == SBX509.TSBCertificateValidity.cvOk) {
					accept = sbx200jo.b(true);
				}
				else {
					accept = sbx200jo.b(false);
				}
				this.owner.FireTLSCertValidate(client.RemoteHost, client.RemoteIP, accept);
				if (sbx200jo.a(accept)) {
					validity = SBX509.TSBCertificateValidity.cvOk;
					if (this.tlsClientChain != null) {
						sbx200kk.a(this.tlsClientChain, this.tlsClientCertStorage, true);
					}
					else {
						this.tlsClientCertStorage.Clear();
					}
					client.ClientCertStorage = this.tlsClientCertStorage;
				}
				else {
					validity = SBX509.TSBCertificateValidity.cvInvalid;
				}
			}
			this.certValidationHelper.b(validator);
		}
		
		protected void HandleTimestampNeeded(object sender, System.IO.Stream request, System.IO.Stream response, ref bool success) {
			byte[] requestBytes = null;
			success = false;
			SBUtils.__Global.SetLength(ref requestBytes, (int) request.Length);
			// Rewinds the request stream and reads exactly Length bytes, so the whole request is
			// converted to text whatever the stream's position was.
			request.Position = 0;
			request.Read(requestBytes, 0, requestBytes != null ? requestBytes.Length : 0);
			string requestText = sbx200jo.b(requestBytes, 0, requestBytes != null ? requestBytes.Length : 0);
			this.timestampResponse = "";
			if (this.owner != null) {
				this.owner.FireNotification("TimestampRequest", requestText);
			}
			// Only a non-empty timestampResponse set during the notification counts; null and ""
			// leave success false.
			if ((this.timestampResponse != null ? this.timestampResponse.Length : 0) > 0) {
				try {
					byte[] responseBytes = sbx200jo.e(this.timestampResponse);
					response.Write(responseBytes, 0, responseBytes != null ? responseBytes.Length : 0);
					success = true;
				}
				catch (System.Exception ) {
				}
			}
		}
		
		/// <summary>
		/// Sets up a TSP client before use. The hash is the explicit TspHashAlgorithm when given,
		/// otherwise messageSigner.HashAlgorithm. ReqPolicy is only written when TspReqPolicy is
		/// non-empty, and this method never resets it.
		/// </summary>
		protected void ConfigureTSPClient(SBTSPClient.TElCustomTSPClient client) {
			if ((this.tspHashAlgorithm != null ? this.tspHashAlgorithm.Length : 0) == 0) {
				client.HashAlgorithm = this.messageSigner.HashAlgorithm;
			}
			else {
				client.HashAlgorithm = sbx200kj.e(this.tspHashAlgorithm);
			}
			if ((this.tspReqPolicy != null ? this.tspReqPolicy.Length : 0) > 0) {
				client.ReqPolicy = SBStrUtils.__Global.StrToOID(this.tspReqPolicy);
			}
		}
		
#region Properties
		/// <summary>
		/// The protected properties here are reached through the named config entries in cb and cc
		/// and not as public API.
		/// </summary>
		[sbx200ji]
		protected bool UseUndefSize {
			get {
				return this.k();
			}
			set {
				this.c(value);
			}
		}
		
		public bool k() {
			bool result = this.messageSigner.UseUndefSize;
			return result;
		}
		
		public void c(bool value) {
			this.messageSigner.UseUndefSize = value;
		}
		
		[sbx200ji]
		protected string ContentType {
			get {
				return this.m();
			}
			set {
				this.b(value);
			}
		}
		
		public string m() {
			// ContentType is kept in messageSigner as an OID value and converted to and from its
			// string form at each get and set.
			string result = SBStrUtils.__Global.OIDToStr(this.messageSigner.ContentType);
			return result;
		}
		
		public void b(string value) {
			this.messageSigner.ContentType = SBStrUtils.__Global.StrToOID(value);
		}
		[sbx200ji]
		protected bool UsePSS {
			get {
				return this.n();
			}
			set {
				this.d(value);
			}
		}
		
		public bool n() {
			bool result = this.messageSigner.UsePSS;
			return result;
		}
		
		public void d(bool value) {
			this.messageSigner.UsePSS = value;
		}
		
		[sbx200ji]
		protected string TempPath {
			get {
				return this.o();
			}
			set {
				this.c(value);
			}
		}
		
		public string o() {
			string result = this.tempPath;
			return result;
		}
		
		public void c(string value) {
			this.tempPath = value;
		}
		
		public sbx200ab p() {
			sbx200ab result = this.externalCrypto;
			return result;
		}
		
		public sbx200ae r() {
			sbx200ae result = this.proxy;
			return result;
		}
		
		public sbx200af s() {
			sbx200af result = this.socketSettings;
			return result;
		}
		public sbx200ag t() {
			sbx200ag result = this.tlsSettings;
			return result;
		}
		
		public sbx200u u() {
			sbx200u result = this.tlsClientChain;
			return result;
		}
		
		/// <summary>
		/// A different value is passed to tlsClientChainStore.c and the field is pointed at the
		/// store. Assigning the store itself is ignored, and null empties the store and sets the
		/// field to null.
		/// </summary>
		public void a(sbx200u value) {
			if (!object.ReferenceEquals(value, this.tlsClientChain)) {
				if (value != null) {
					this.tlsClientChainStore.c(value);
					this.tlsClientChain = this.tlsClientChainStore;
				}
				else {
					this.tlsClientChainStore.Clear();
					this.tlsClientChain = null;
				}
			}
		}
		
		public sbx200u v() {
			sbx200u result = this.tlsServerChain;
			return result;
		}
		[sbx200ji]
		protected string AsyncDocumentID {
			get {
				return this.w();
			}
			set {
				this.d(value);
			}
		}
		
		public string w() {
			string result = this.asyncDocumentId;
			return result;
		}
		
		public void d(string value) {
			this.asyncDocumentId = value;
		}
		
		/// <summary>
		/// Reads a setting by name, compared with StringEquals and the flag true. Every value is
		/// formatted through the nf.a factory's a overloads. Names not listed here go to base.cb.
		/// </summary>
		protected override string cb(string name) {
			string result;
			if (SBStrUtils.__Global.StringEquals(name, "UseUndefSize", true)) {
				result = ((sbx200kg.li) sbx200c7.nf.a).a(this.UseUndefSize);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "ContentType", true)) {
				result = ((sbx200kg.li) sbx200c7.nf.a).a(this.ContentType);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "UsePSS", true)) {
				result = ((sbx200kg.li) sbx200c7.nf.a).a(this.UsePSS);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true)) {
				result = ((sbx200kg.li) sbx200c7.nf.a).a(this.TempPath);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "TLSClientAuthRequested", true)) {
				result = ((sbx200kg.li) sbx200c7.nf.a).a(this.tlsInfo.ClientAuthRequested);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "TLSValidationLog", true)) {
				result = ((sbx200kg.li) sbx200c7.nf.a).a(this.tlsInfo.ValidationLog);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "TLSChainValidationResult", true)) {
				result = ((sbx200kg.li) sbx200c7.nf.a).a(this.tlsInfo.ChainValidationResult);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "TLSChainValidationDetails", true)) {
				result = ((sbx200kg.li) sbx200c7.nf.a).a(this.tlsInfo.ChainValidationDetails);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "AsyncDocumentID", true)) {
				result = ((sbx200kg.li) sbx200c7.nf.a).a(this.asyncDocumentId);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "TimestampResponse", true)) {
				result = ((sbx200kg.li) sbx200c7.nf.a).a(this.timestampResponse);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "TspHashAlgorithm", true)) {
				result = ((sbx200kg.li) sbx200c7.nf.a).a(this.tspHashAlgorithm);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "TspReqPolicy", true)) {
				result = ((sbx200kg.li) sbx200c7.nf.a).a(this.tspReqPolicy);
			}
			else {
				result = base.cb(name);
			}
			return result;
		}
		
		/// <summary>
		/// Writes a setting by name. Boolean entries are parsed with the current value as the
		/// second argument; unknown names go to base.cc.
		/// </summary>
		protected override void cc(string name, string value) {
			if (SBStrUtils.__Global.StringEquals(name, "UseUndefSize", true)) {
				this.UseUndefSize = ((sbx200kg.li) sbx200c7.nf.a).a(value, this.UseUndefSize);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "ContentType", true)) {
				this.ContentType = sbx200c7.nf.a.b(value);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "UsePSS", true)) {
				this.UsePSS = ((sbx200kg.li) sbx200c7.nf.a).a(value, this.UsePSS);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true)) {
				this.TempPath = sbx200c7.nf.a.b(value);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "AsyncDocumentID", true)) {
				// Sets the fields directly, bypassing the protected AsyncDocumentID property
				// setter, which assigns the same field.
				this.asyncDocumentId = sbx200c7.nf.a.b(value);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "TimestampResponse", true)) {
				this.timestampResponse = sbx200c7.nf.a.b(value);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "TspHashAlgorithm", true)) {
				this.tspHashAlgorithm = ((sbx200kg.li) sbx200c7.nf.a).a(value);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "TspReqPolicy", true)) {
				this.tspReqPolicy = ((sbx200kg.li) sbx200c7.nf.a).a(value);
			}
			else {
				base.cc(name, value);
			}
		}
		
		public string ac() {
			string result = this.inputFile;
			return result;
		}
		
		public void h(string value) {
			this.inputFile = value;
		}
		
		public string ad() {
			string result = this.outputFile;
			return result;
		}
		
		public void i(string value) {
			this.outputFile = value;
		}
		
		public System.IO.Stream ae() {
			System.IO.Stream result = this.inputStream;
			return result;
		}
		
		public void a(System.IO.Stream value) {
			this.inputStream = value;
		}
		
		public System.IO.Stream af() {
			System.IO.Stream result = this.outputStream;
			return result;
		}
		
		public void b(System.IO.Stream value) {
			this.outputStream = value;
		}
		
		public byte[] ag() {
			byte[] result = this.inputBytes;
			return result;
		}
		
		public void a(byte[] value) {
			// The value is passed through sbx200jo.a before it is stored as inputBytes.
			this.inputBytes = sbx200jo.a(value);
		}
		
		public byte[] ah() {
			byte[] result = this.outputBytes;
			return result;
		}
		
		public sbx200w ai() {
			sbx200w result = this.signingCertificate;
			return result;
		}
		
		public void a(sbx200w value) {
			// Assigning the current object is ignored. A new certificate is passed to
			// signingCertificateStore.j and the field is pointed at the store.
			if (!object.ReferenceEquals(value, this.signingCertificate)) {
				if (value != null) {
					this.signingCertificateStore.j(value);
					this.signingCertificate = this.signingCertificateStore;
				}
				else {
					// Clearing the certificate invalidates the native certificate held in the
					// store before the field is nulled, so PrepareSigner(false) will then reject
					// any signing attempt.
					if (this.signingCertificateStore.NativeCertificate != null) {
						this.signingCertificateStore.NativeCertificate.Invalidate();
					}
					this.signingCertificate = null;
				}
			}
		}
		
		public sbx200u aj() {
			sbx200u result = this.signingChainStore;
			return result;
		}
		
		public void b(sbx200u value) {
			// A null value only nulls signingChain, which makes PrepareSigner skip the chain. The
			// store keeps its entries and is still what the SigningChain getter returns.
			if (!object.ReferenceEquals(value, this.signingChainStore)) {
				if (value != null) {
					this.signingChainStore.c(value);
					this.signingChain = this.signingChainStore;
				}
				else {
					this.signingChain = null;
				}
			}
		}
		
		public int al() {
			int result = this.signatureType;
			return result;
		}
		
		public void a(int value) {
			this.signatureType = value;
		}
		
		public string am() {
			// The library's hash algorithm value is converted to and from its string name by the
			// sbx200kj.d and e pair.
			string result = sbx200kj.d(this.messageSigner.HashAlgorithm);
			return result;
		}
		
		public void j(string value) {
			this.messageSigner.HashAlgorithm = sbx200kj.e(value);
		}
		
		public string ao() {
			// Claimed signing time is kept on messageSigner and converted by the sbx200jo.d and w
			// pair on each access.
			string result = sbx200jo.d(this.messageSigner.SigningTime);
			return result;
		}
		
		public void k(string value) {
			this.messageSigner.SigningTime = sbx200jo.w(value);
		}
		
		public string @as() {
			string result = this.timestampServer;
			return result;
		}
		
		public void l(string value) {
			this.timestampServer = value;
		}
		
		public sbx200az at() {
			sbx200az result = this.signedAttributesStore;
			return result;
		}
		
		public void a(sbx200az value) {
			// Same pattern as the chain: a new list is passed to the store's c method. Null only
			// detaches the working field, so PrepareSigner adds no signed attributes.
			if (!object.ReferenceEquals(value, this.signedAttributesStore)) {
				if (value != null) {
					this.signedAttributesStore.c(value);
					this.signedAttributes = this.signedAttributesStore;
				}
				else {
					this.signedAttributes = null;
				}
			}
		}
		
		public sbx200az au() {
			sbx200az result = this.unsignedAttributesStore;
			return result;
		}
		
		public void b(sbx200az value) {
			// Mirror of the signed-attributes setter for the unauthenticated list.
			if (!object.ReferenceEquals(value, this.unsignedAttributesStore)) {
				if (value != null) {
					this.unsignedAttributesStore.c(value);
					this.unsignedAttributes = this.unsignedAttributesStore;
				}
				else {
					this.unsignedAttributes = null;
				}
			}
		}
#endregion

		/// <summary>
		/// Creates all helpers up front and wires the TLS and timestamp event handlers. The working
		/// fields for the chain, attribute lists and TLS client chain start out pointing at their
		/// stores, while signingCertificate starts null.
		/// </summary>
		public sbx200c7(object parent, object context) : base(parent, context) {
			if (parent is sbx200c6) {
				this.owner = (sbx200c6) parent;
			}
			this.inputFile = "";
			this.outputFile = "";
			this.inputStream = null;
			this.outputStream = null;
			this.tempPath = "";
			this.timestampServer = "";
			this.messageSigner = new SBMessages.TElMessageSigner(null);
			this.httpTspClient = new SBHTTPTSPClient.TElHTTPTSPClient();
			this.virtualTspClient = new SBTSPClient.TElFileTSPClient(null);
			this.virtualTspClient.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(this.HandleTimestampNeeded);
			this.httpsClient = new SBHTTPSClient.TElHTTPSClient();
			// The three TLS handlers only act on simple SSL clients; they fill tlsInfo and
			// tlsServerChain during HTTPS timestamp requests.
			this.httpsClient.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(this.HandleCertificateValidate);
			this.httpsClient.OnCertValidatorPrepared += new SBSSLClient.TSBSSLCertValidatorPreparedEvent(this.HandleCertValidatorPrepared);
			this.httpsClient.OnCertValidatorFinished += new SBSSLClient.TSBSSLCertValidatorFinishedEvent(this.HandleCertValidatorFinished);
			this.signedAttributesStore = new sbx200az();
			this.unsignedAttributesStore = new sbx200az();
			this.signingCertificateStore = new sbx200w();
			this.signingChainStore = new sbx200u();
			this.certStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
			this.externalCrypto = new sbx200ab();
			// Signature type 2 makes Sign produce a detached signature unless the caller chooses
			// otherwise.
			this.signatureType = 2;
			this.signingCertificate = null;
			this.signingChain = this.signingChainStore;
			this.signedAttributes = this.signedAttributesStore;
			this.unsignedAttributes = this.unsignedAttributesStore;
			if (parent is sbx200c6) {
				this.owner = (sbx200c6) parent;
			}
			this.proxy = new sbx200ae();
			this.socketSettings = new sbx200af();
			this.tlsSettings = new sbx200ag();
			this.certValidationHelper = new sbx200k1(this.socketSettings, this.proxy, this.tlsSettings);
			this.tlsClientChainStore = new sbx200u();
			this.tlsClientChain = this.tlsClientChainStore;
			this.tlsServerChain = new sbx200u();
			this.tlsClientCertStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
			this.tlsInfo = new sbx200br();
			this.asyncDocumentId = "";
			this.tspHashAlgorithm = "";
			this.tspReqPolicy = "";
			sbx200k8.a().j();
		}
		
		/// <summary>
		/// Hands each owned helper, store and settings object to sbx200jo.a, writes the returned
		/// reference back into its field, and finishes with base.cj.
		/// </summary>
		public override void cj() {
			object disposable;
			if (this.signingCertificateStore != null) {
				disposable = this.signingCertificateStore;
				sbx200jo.a(ref disposable);
				this.signingCertificateStore = (sbx200w) disposable;
			}
			disposable = this.signingChainStore;
			sbx200jo.a(ref disposable);
			this.signingChainStore = (sbx200u) disposable;
			disposable = this.messageSigner;
			sbx200jo.a(ref disposable);
			this.messageSigner = (SBMessages.TElMessageSigner) disposable;
			disposable = this.certStorage;
			sbx200jo.a(ref disposable);
			this.certStorage = (SBCustomCertStorage.TElMemoryCertStorage) disposable;
			disposable = this.httpTspClient;
			sbx200jo.a(ref disposable);
			this.httpTspClient = (SBHTTPTSPClient.TElHTTPTSPClient) disposable;
			disposable = this.virtualTspClient;
			sbx200jo.a(ref disposable);
			this.virtualTspClient = (SBTSPClient.TElFileTSPClient) disposable;
			disposable = this.httpsClient;
			sbx200jo.a(ref disposable);
			this.httpsClient = (SBHTTPSClient.TElHTTPSClient) disposable;
			disposable = this.signedAttributesStore;
			sbx200jo.a(ref disposable);
			this.signedAttributesStore = (sbx200az) disposable;
			disposable = this.unsignedAttributesStore;
			sbx200jo.a(ref disposable);
			this.unsignedAttributesStore = (sbx200az) disposable;
			disposable = this.signingCertificateStore;
			sbx200jo.a(ref disposable);
			this.signingCertificateStore = (sbx200w) disposable;
			disposable = this.signingChainStore;
			sbx200jo.a(ref disposable);
			this.signingChainStore = (sbx200u) disposable;
			disposable = this.externalCrypto;
			sbx200jo.a(ref disposable);
			this.externalCrypto = (sbx200ab) disposable;
			disposable = this.certValidationHelper;
			sbx200jo.a(ref disposable);
			this.certValidationHelper = (sbx200k1) disposable;
			disposable = this.tlsClientChainStore;
			sbx200jo.a(ref disposable);
			this.tlsClientChainStore = (sbx200u) disposable;
			disposable = this.tlsServerChain;
			sbx200jo.a(ref disposable);
			this.tlsServerChain = (sbx200u) disposable;
			disposable = this.tlsClientCertStorage;
			sbx200jo.a(ref disposable);
			this.tlsClientCertStorage = (SBCustomCertStorage.TElMemoryCertStorage) disposable;
			disposable = this.tlsInfo;
			sbx200jo.a(ref disposable);
			this.tlsInfo = (sbx200br) disposable;
			disposable = this.proxy;
			sbx200jo.a(ref disposable);
			this.proxy = (sbx200ae) disposable;
			disposable = this.socketSettings;
			sbx200jo.a(ref disposable);
			this.socketSettings = (sbx200af) disposable;
			disposable = this.tlsSettings;
			sbx200jo.a(ref disposable);
			this.tlsSettings = (sbx200ag) disposable;
			base.cj();
		}
		
		/// <summary>
		/// Both static helpers pass the singleton factory nf.a to the matching sbx200t registration
		/// routine.
		/// </summary>
		public static new void e() {
			sbx200c7.b(sbx200c7.nf.a);
		}
		
		public static new void c() {
			sbx200c7.a(sbx200c7.nf.a);
		}
		
		/// <summary>
		/// Sign entry point. It needs some input: a file, a stream or non-empty inputBytes. A file
		/// and a stream cannot both be set, an input file must exist, and an output file and an
		/// output stream cannot both be set. The operation is then chosen by signatureType.
		/// </summary>
		[sbx200jg("Sign")]
		public void av() {
			bool noInput;
			// Input counts as missing only when all three sources are absent. inputBytes may be
			// set alongside a file or a stream, and it is then ignored by the precedence rule.
			if (sbx200jo.y(this.inputFile) && this.inputStream == null && (this.inputBytes != null ? this.inputBytes.Length : 0) == 0) {
				noInput = true;
			}
			else {
				noInput = false;
			}
			if (noInput) {
				sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
			}
			if (!sbx200jo.y(this.inputFile) && !(this.inputStream == null)) {
				sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (!sbx200jo.y(this.inputFile) && !System.IO.File.Exists(this.inputFile)) {
				sbx200jo.b(28311553, "The input file does not exist");
			}
			if (!sbx200jo.y(this.outputFile) && !(this.outputStream == null)) {
				sbx200jo.b(1048578, "Either output filename or output stream should be specified, but not both");
			}
			// Type 1 goes to SignPKCS1, 2 to SignDetached and 3 to SignEnveloping; any other value
			// goes to sbx200jo.b.
			if (this.signatureType == 1) {
				this.SignPKCS1();
			}
			else if (this.signatureType == 2) {
				this.SignDetached();
			}
			else if (this.signatureType == 3) {
				this.SignEnveloping();
			}
			else {
				sbx200jo.b(1048578, "Unsupported signature type");
			}
		}
		
		/// <summary>
		/// Starts async signing and returns the serialized state. Only types 2 and 3 are allowed,
		/// and type 2 asks for a detached signature.
		/// </summary>
		[sbx200jg("SignAsyncBegin")]
		public string aw() {
			string result;
			if (this.signatureType != 2 && this.signatureType != 3) {
				sbx200jo.b(1048578, "Unsupported signature type");
			}
			bool noInput;
			if (sbx200jo.y(this.inputFile) && this.inputStream == null && (this.inputBytes != null ? this.inputBytes.Length : 0) == 0) {
				noInput = true;
			}
			else {
				noInput = false;
			}
			if (noInput) {
				sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
			}
			if (!sbx200jo.y(this.inputFile) && !(this.inputStream == null)) {
				sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (!sbx200jo.y(this.inputFile) && !System.IO.File.Exists(this.inputFile)) {
				sbx200jo.b(28311553, "The input file does not exist");
			}
			if (!sbx200jo.y(this.outputFile) && !(this.outputStream == null)) {
				sbx200jo.b(1048578, "Either output filename or output stream should be specified, but not both");
			}
			result = this.SignAsyncBeginInternal(this.signatureType == 2);
			return result;
		}
		
		/// <summary>
		/// Finishes async signing with the service reply. There is no signature-type check here;
		/// the reply and asyncDocumentId define the state that CompleteAsyncSign uses.
		/// </summary>
		[sbx200jg("SignAsyncEnd")]
		public void m(string asyncReply) {
			bool noInput;
			if (sbx200jo.y(this.inputFile) && this.inputStream == null && (this.inputBytes != null ? this.inputBytes.Length : 0) == 0) {
				noInput = true;
			}
			else {
				noInput = false;
			}
			if (noInput) {
				sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
			}
			if (!sbx200jo.y(this.inputFile) && !(this.inputStream == null)) {
				sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (!sbx200jo.y(this.inputFile) && !System.IO.File.Exists(this.inputFile)) {
				sbx200jo.b(28311553, "The input file does not exist");
			}
			if (!sbx200jo.y(this.outputFile) && !(this.outputStream == null)) {
				sbx200jo.b(1048578, "Either output filename or output stream should be specified, but not both");
			}
			this.SignAsyncEndInternal(asyncReply);
		}
		
		/// <summary>
		/// Adds a timestamp to an existing signature read from the input. It needs TimestampServer
		/// and a type other than 1, and PrepareSigner(false) requires a signing certificate with a
		/// private key.
		/// </summary>
		[sbx200jg("Timestamp")]
		public void ax() {
			if (sbx200jo.y(this.timestampServer)) {
				sbx200jo.b(1048578, "No timestamp server specified");
			}
			if (this.signatureType == 1) {
				sbx200jo.b(1048578, "The operation is not supported for this signature type");
			}
			bool noInput;
			if (sbx200jo.y(this.inputFile) && this.inputStream == null && (this.inputBytes != null ? this.inputBytes.Length : 0) == 0) {
				noInput = true;
			}
			else {
				noInput = false;
			}
			if (noInput) {
				sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
			}
			if (!sbx200jo.y(this.inputFile) && !(this.inputStream == null)) {
				sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (!sbx200jo.y(this.inputFile) && !System.IO.File.Exists(this.inputFile)) {
				sbx200jo.b(28311553, "The input file does not exist");
			}
			if (!sbx200jo.y(this.outputFile) && !(this.outputStream == null)) {
				sbx200jo.b(1048578, "Either output filename or output stream should be specified, but not both");
			}
			// Preparing here is what attaches the TSP client built from TimestampServer, which
			// messageSigner.Timestamp then uses.
			this.PrepareSigner(false);
			this.outputBytes = sbx200jo.h();
			this.tlsInfo.ah();
			System.IO.Stream input;
			bool ownInput = true;
			if (!sbx200jo.y(this.inputFile)) {
				input = sbx200ki.e(this.inputFile);
			}
			else if (this.inputStream == null) {
				input = sbx200ki.b(this.inputBytes);
			}
			else {
				input = this.inputStream;
				ownInput = false;
			}
			try {
				System.IO.Stream output;
				bool ownOutput = true;
				if (!sbx200jo.y(this.outputFile)) {
					output = sbx200ki.d(this.outputFile);
				}
				else if (this.outputStream == null) {
					output = new System.IO.MemoryStream();
				}
				else {
					output = this.outputStream;
					ownOutput = false;
				}
				try {
					this.a(0, "MessageSigner.BeforeSign.MessageSigner", this.messageSigner);
					this.a(0, "MessageSigner.BeforeSign.HTTPSClient", this.httpsClient);
					this.a(0, "MessageSigner.BeforeSign.TSPClient", this.httpTspClient);
					this.a(0, "MessageSigner.BeforeSign.VirtualTSPClient", this.virtualTspClient);
					int result = this.messageSigner.Timestamp(input, output, 0);
					if (result != 0) {
						sbx200jo.b(result, "Failed to countersign the file");
					}
				}
				finally {
					if (sbx200jo.y(this.outputFile) && this.outputStream == null) {
						this.outputBytes = sbx200ki.b(output);
					}
					if (ownOutput) {
						object disposable = output;
						sbx200jo.a(ref disposable);
						output = (System.IO.Stream) disposable;
					}
				}
			}
			finally {
				this.certStorage.Clear();
				if (ownInput) {
					object disposable = input;
					sbx200jo.a(ref disposable);
					input = (System.IO.Stream) disposable;
				}
			}
		}
		
		/// <summary>
		/// Adds a countersignature to an existing signature in the input, using the signing
		/// certificate, chain and attributes loaded by PrepareSigner(false). Signature type 1 is
		/// refused.
		/// </summary>
		[sbx200jg("Countersign")]
		public void ay() {
			if (this.signatureType == 1) {
				sbx200jo.b(1048578, "The operation is not supported for this signature type");
			}
			bool noInput;
			if (sbx200jo.y(this.inputFile) && this.inputStream == null && (this.inputBytes != null ? this.inputBytes.Length : 0) == 0) {
				noInput = true;
			}
			else {
				noInput = false;
			}
			if (noInput) {
				sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
			}
			if (!sbx200jo.y(this.inputFile) && !(this.inputStream == null)) {
				sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (!sbx200jo.y(this.inputFile) && !System.IO.File.Exists(this.inputFile)) {
				sbx200jo.b(28311553, "The input file does not exist");
			}
			if (!sbx200jo.y(this.outputFile) && !(this.outputStream == null)) {
				sbx200jo.b(1048578, "Either output filename or output stream should be specified, but not both");
			}
			this.PrepareSigner(false);
			this.outputBytes = sbx200jo.h();
			this.tlsInfo.ah();
			System.IO.Stream input;
			bool ownInput = true;
			if (!sbx200jo.y(this.inputFile)) {
				input = sbx200ki.e(this.inputFile);
			}
			else if (this.inputStream == null) {
				input = sbx200ki.b(this.inputBytes);
			}
			else {
				input = this.inputStream;
				ownInput = false;
			}
			try {
				System.IO.Stream output;
				bool ownOutput = true;
				if (!sbx200jo.y(this.outputFile)) {
					output = sbx200ki.d(this.outputFile);
				}
				else if (this.outputStream == null) {
					output = new System.IO.MemoryStream();
				}
				else {
					output = this.outputStream;
					ownOutput = false;
				}
				try {
					this.a(0, "MessageSigner.BeforeSign.MessageSigner", this.messageSigner);
					this.a(0, "MessageSigner.BeforeSign.HTTPSClient", this.httpsClient);
					this.a(0, "MessageSigner.BeforeSign.TSPClient", this.httpTspClient);
					this.a(0, "MessageSigner.BeforeSign.VirtualTSPClient", this.virtualTspClient);
					// Passes through the same hooks and the same failure path as signing, with the
					// result code passed to sbx200jo.b when nonzero.
					int result = this.messageSigner.Countersign(input, output, 0);
					if (result != 0) {
						sbx200jo.b(result, "Failed to countersign the file");
					}
				}
				finally {
					if (sbx200jo.y(this.outputFile) && this.outputStream == null) {
						this.outputBytes = sbx200ki.b(output);
					}
					if (ownOutput) {
						object disposable = output;
						sbx200jo.a(ref disposable);
						output = (System.IO.Stream) disposable;
					}
				}
			}
			finally {
				this.certStorage.Clear();
				if (ownInput) {
					object disposable = input;
					sbx200jo.a(ref disposable);
					input = (System.IO.Stream) disposable;
				}
			}
		}
		
		/// <summary>
		/// Reads an async reply without finishing the signature. The state is rebuilt the same way
		/// as in SignAsyncEnd, and its additional data is returned as a UTF-8 string.
		/// </summary>
		[sbx200jg("ExtractAsyncData")]
		public string n(string asyncReply) {
			SBDC.TElDCAsyncState state = sbx200k9.a(asyncReply, this.asyncDocumentId, this.externalCrypto.Mode == 4);
			try {
				this.a(0, "MessageSigner.BeforeExtractAsyncData.AsyncState", state);
				byte[] data = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(state);
				return SBStrUtils.__Global.UTF8ToStr(data);
			}
			finally {
				object disposable = state;
				sbx200jo.a(ref disposable);
				state = (SBDC.TElDCAsyncState) disposable;
			}
		}
		
#region Properties
		/// <summary>
		/// Specifies the name of the file with the data to be transformed.
		/// </summary>
		public string InputFile {
			get {
				return this.ac();
			}
			set {
				this.h(value);
			}
		}
		
		/// <summary>
		/// Specifies the name of the file where the data is going to be written.
		/// </summary>
		public string OutputFile {
			get {
				return this.ad();
			}
			set {
				this.i(value);
			}
		}
		
		/// <summary>
		/// Contains a reference to the managed stream object holding input data.
		/// </summary>
		public System.IO.Stream InputStream {
			get {
				return this.ae();
			}
			set {
				this.a(value);
			}
		}
		
		/// <summary>
		/// Contains a reference to the managed stream object holding output data.
		/// </summary>
		public System.IO.Stream OutputStream {
			get {
				return this.af();
			}
			set {
				this.b(value);
			}
		}
		
		/// <summary>
		/// Used to pass in-memory data to be transformed.
		/// </summary>
		public byte[] InputBytes {
			get {
				return this.ag();
			}
			set {
				this.a(value);
			}
		}
		
		/// <summary>
		/// Used to access in-memory transformation results.
		/// </summary>
		public byte[] OutputBytes {
			// Read-only; set at the start of each operation and filled only when neither
			// OutputFile nor OutputStream was given.
			get {
				return this.ah();
			}
		}
		
		/// <summary>
		/// Specifies the certificate to be used when creating the signature.
		/// </summary>
		public sbx200w SigningCertificate {
			get {
				return this.ai();
			}
			set {
				this.a(value);
			}
		}
		
		/// <summary>
		/// Contains the certificates that need to be included into the signature.
		/// </summary>
		public sbx200u SigningChain {
			get {
				// Always returns the store, even after null was assigned, so its entries can be
				// read while PrepareSigner ignores them.
				return this.aj();
			}
			set {
				this.b(value);
			}
		}
		
		/// <summary>
		/// Specifies the type of the signature to create.
		/// </summary>
		[sbx200jl("SignatureType")]
		public int SignatureType {
			// Valid values are 1, 2 and 3; the check happens when an operation runs, not when the
			// value is assigned.
			get {
				return this.al();
			}
			set {
				this.a(value);
			}
		}
		
		/// <summary>
		/// Specifies the algorithm to use when computing data hash.
		/// </summary>
		public string HashAlgorithm {
			get {
				return this.am();
			}
			set {
				this.j(value);
			}
		}
		
		/// <summary>
		/// Specifies the signing time that should be included alongside the signature.
		/// </summary>
		public string ClaimedSigningTime {
			get {
				return this.ao();
			}
			set {
				this.k(value);
			}
		}
		
		/// <summary>
		/// Specifies an external time-stamping service to be used during the signing operation (for signing types that support time-stamping).
		/// </summary>
		public string TimestampServer {
			get {
				return this.@as();
			}
			set {
				this.l(value);
			}
		}
		
		/// <summary>
		/// Points to the Signed Attributes list.
		/// </summary>
		public sbx200az SignedAttributes {
			get {
				return this.at();
			}
			set {
				this.a(value);
			}
		}
		
		/// <summary>
		/// Points to the Unsigned Attributes list.
		/// </summary>
		public sbx200az UnsignedAttributes {
			get {
				return this.au();
			}
			set {
				this.b(value);
			}
		}
		
		/// <summary>
		/// External signing service configuration.
		/// </summary>
		public sbx200ab ExternalCrypto {
			// Its Method, Mode, KeyID, KeySecret and Data values drive SignAsyncBegin, and its
			// Mode also drives how replies are read.
			get {
				return this.p();
			}
		}
		
		/// <summary>
		/// HTTP proxy settings component
		/// </summary>
		public sbx200ae Proxy {
			get {
				return this.r();
			}
		}
		
		/// <summary>
		/// Socket settings component that can be used to configure socket behavior.
		/// </summary>
		public sbx200af SocketSettings {
			get {
				return this.s();
			}
		}
		
		/// <summary>
		/// TLS protocol settings component
		/// </summary>
		public sbx200ag TLSSettings {
			get {
				return this.t();
			}
		}
		
		/// <summary>
		/// Contains a list of client certificates to be used for TLS client authentication.
		/// </summary>
		public sbx200u TLSClientChain {
			get {
				// Returns null after null was assigned, unlike SigningChain, because this getter
				// returns the working field rather than the store.
				return this.u();
			}
			set {
				this.a(value);
			}
		}
		
		/// <summary>
		/// Contains a list of server certificate chains.
		/// </summary>
		public sbx200u TLSServerChain {
			get {
				// Holds the server chain seen during the last prepared operation's HTTPS timestamp
				// request.
				return this.v();
			}
		}
#endregion

		/// <summary>
		/// Returns the shared factory singleton that registration and instance creation use.
		/// </summary>
		public override sbx200t.lj cd() {
			return sbx200c7.nf.a;
		}
		
		public static new void b(sbx200t.lj factory) {
			sbx200t.b(factory);
		}
		
		public static new void a(sbx200t.lj factory) {
			sbx200t.a(factory);
		}
		
		/// <summary>
		/// Factory for this class: ce reports the type, cf builds a new instance for a parent and
		/// context, and cg and ch register and unregister the singleton through the static helpers.
		/// </summary>
		public class nf : sbx200kg.li {
			public static readonly sbx200c7.nf a;
			protected nf() {
			}
			static nf() {
				// Created once in the static constructor; nf.a is the only instance, since the
				// instance constructor is protected.
				a = new sbx200c7.nf();
			}
			
			public override System.Type ce() {
				return typeof(sbx200c7);
			}
			
			public override object cf(object parent, object context) {
				return new sbx200c7(parent, context);
			}
			
			public override void cg() {
				sbx200c7.b(this);
			}
			
			public override void ch() {
				sbx200c7.a(this);
			}
		}
	}
}
