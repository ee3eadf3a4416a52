/*
 * Authenticates a signing party in two rounds. The first round builds a request holding a
 * timestamp, a random nonce and optional caller data, encodes it as ASN.1 and wraps it in a PKCS#1
 * sign request. The second round unpacks the response state, re-parses the embedded request, picks
 * a certificate and checks the returned signature over the request bytes. CreateFirstState and
 * CreateTBSRequest produce the outgoing request. ProcessState drives ProcessTBSRequest, the two
 * event hooks and ValidateAuthSignature, and on success yields a token. Settings are read from
 * fields set through properties, and FServerCertStorage is shared state that each ProcessState
 * call empties and refills.
 */
using System;

using SBCustomCertStorage;
using SBX509;
using SBASN1Tree;
using SBHashFunction;
using SBDC;
using SBDCSec;
using SBDCDef;
using SBPublicKeyCrypto;
using SBLists;
using SBDumper;

namespace SBDCAuth
{
	/// <summary>
	/// Concrete authenticator for TElCustomAuthenticator's start/continue pair; apart from
	/// configuration and event handlers, its only mutable state is the contents of
	/// FServerCertStorage.
	/// </summary>
	public class TElBasicDCAuthenticator : TElCustomAuthenticator
	{
		/// <summary>
		/// Hash algorithm id used to hash the outgoing request and handed to the PSK parameters;
		/// verification instead uses the algorithm reported in the response.
		/// </summary>
		protected int FHashAlgorithm;
		/// <summary>
		/// Caller-supplied storage that is neither created nor freed here; when it has an entry at
		/// FSigningCertIndex, that certificate verifies the response in preference to one carried
		/// in it.
		/// </summary>
		protected TElCustomCertStorage FCertStorage;
		/// <summary>
		/// Created in the constructor and freed in Destroy; ProcessState clears it, then adds the
		/// first entry of each certificate list found in the response.
		/// </summary>
		protected TElCustomCertStorage FServerCertStorage;

		/// <summary>
		/// Index into FCertStorage; values outside 0..Count-1 are ignored, so for example -1 turns
		/// the configured certificate off.
		/// </summary>
		protected int FSigningCertIndex;

		// PSK params
		protected string FKeyID;
		/// <summary>
		/// Handed to the PSK signature handler with FKeyID, and only has effect when FKeyID is
		/// non-empty.
		/// </summary>
		protected string FKeySecret;

		/// <summary>
		/// Invoked by DoAuthStart after the embedded request has parsed; a handler can veto the
		/// attempt.
		/// </summary>
		protected TSBDCAuthStartEvent FOnAuthStart;
		/// <summary>
		/// Invoked by DoSigningCertNeeded only when neither FCertStorage nor the response supplied
		/// a certificate.
		/// </summary>
		protected TSBDCAuthSigningCertNeededEvent FOnSigningCertNeeded;

		/// <summary>
		/// Routes through an object-typed local because a ref T cannot be passed where a ref object
		/// is expected; whatever the global helper leaves there is cast back into the caller's
		/// variable.
		/// </summary>
		private static void FreeAndNil<T>(ref T Obj) where T : class
		{
			object Temp = Obj;
			SBUtils.__Global.FreeAndNil(ref Temp);
			Obj = (T)Temp;
		}

		/// <summary>
		/// Builds a fresh request, hashes it with FHashAlgorithm, and asks the default factory for
		/// a PKCS#1 sign request carrying both the hash and the request bytes.
		/// </summary>
		protected override TElDCAsyncState CreateFirstState(byte[] Data)
		{
			var TBSRequest = CreateTBSRequest(SBUtils.__Global.UTCNow(), Data);
			var Hash = TElHashFunction.Hash(FHashAlgorithm, TBSRequest, 0, TBSRequest == null ? 0 : TBSRequest.Length);
			string Error = null;

			TElDCParameters Params = null;
			TElDCClientPSKRequestSignatureHandler Handler = null;

			// A null or empty KeyID leaves Params null, so the factory gets no security parameters
			// and requests are not PSK-authenticated.
			if ((FKeyID != null) && (FKeyID.Length > 0))
			{
				Params = new TElDCParameters();
				Handler = new TElDCClientPSKRequestSignatureHandler();

				Handler.KeyID = FKeyID;
				Handler.KeySecret = FKeySecret;

				Params.AsyncSignMethod = TSBDCAsyncSignMethod.asmPKCS1;
				Params.RequestedCertificates = TSBDCRequestedCertificatesOption.rcoChain;
				Params.SecurityParameters.SignatureHandler = Handler;
				Params.SecurityParameters.UseAuthenticatedRequests = true;
				Params.SecurityParameters.HashAlgorithm = FHashAlgorithm;
			}

			try
			{
				return SBDCDef.__Global.DefaultDCRequestFactory().CreatePKCS1SignRequest("",
					Hash, FHashAlgorithm, true, TBSRequest, Params, ref Error);
			}
			finally
			{
				// Runs whether or not the factory throws; both objects are still null when PSK is
				// off.
				FreeAndNil(ref Handler);
				FreeAndNil(ref Params);
			}
		}

		/// <summary>
		/// Returns arFailure with no token when the factory rejects the state, no certificate is
		/// found, or the signature fails; throws EElAuthenticatorError when the embedded request is
		/// malformed or the start handler refuses. Certificate order:
		/// FCertStorage[FSigningCertIndex], else Certs[0], else the OnSigningCertNeeded handler.
		/// </summary>
		protected override TSBAuthResult ProcessState(TElDCAsyncState State,
          ref TElDCAsyncState NextState, ref TElDCAuthToken AuthToken)
		{
			byte[] Hash = null;
			byte[] Signature = null;
			byte[] TBS = null;
			int HashAlg = 0;
			TSBAuthResult Result = TSBAuthResult.arFailure;
			NextState = null;
			AuthToken = null;
			TElX509Certificate CurrentCert = null;
			bool OwnCert = false;

			// Emptied first so ServerCertStorage reflects only this response, even when processing
			// fails later on.
			FServerCertStorage.Clear();
			var Chain = new TElByteArrayList();
			var Certs = new TElByteArrayList();
			try
			{
				try
				{
					SBDCDef.__Global.DefaultDCRequestFactory().ProcessPKCS1SignResponse(State, ref Hash, ref HashAlg,
						ref Signature, ref TBS, Chain, Certs);
				}
				catch (EElDCProcessingError E)
				{
					// Factory errors are written at debug detail only when a dumper is active,
					// then reported as failure instead of rethrown; the outer finally still frees
					// both lists.
					if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
						SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
							"DC", "SBDCAuth", "TElBasicDCAuthenticator", "ProcessState", E);
					return Result;
				}

				DateTime Time = default(DateTime);
				byte[] Data = null;
				// TBS must have the exact shape CreateTBSRequest writes; anything else aborts with
				// an exception rather than a failure result.
				if (!ProcessTBSRequest(TBS, ref Time, ref Data))
					throw new EElAuthenticatorError(4356, "Bad async state");

				// this can be used by application to reject authentication, so place it after TBSRequest check
				if (!DoAuthStart(Data, Time))
					throw new EElAuthenticatorError(4357, "Cancelled by user");

				// Only Certs[0] is examined; OwnCert records that CurrentCert was created here and
				// must be freed in the outer finally.
				if (Certs.Count > 0)
				{
					var CurrentChainValue = Certs[0];
					CurrentCert = new TElX509Certificate();
					try
					{
						CurrentCert.LoadFromBuffer(CurrentChainValue, 0, CurrentChainValue == null ? 0 : CurrentChainValue.Length);

						OwnCert = true;
						FServerCertStorage.Add(CurrentCert, false);
					}
					catch (Exception E)
					{
						FreeAndNil(ref CurrentCert);
						// When the handler does not ask for a rethrow, processing goes on with no
						// certificate taken from the response.
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
							throw;
					}

					// a configured signing certificate takes precedence; the supplied one is then only stored
					if (OwnCert && (FCertStorage != null) && (FSigningCertIndex >= 0) && (FSigningCertIndex < FCertStorage.Count))
					{
						FreeAndNil(ref CurrentCert);
						OwnCert = false;
					}
				}

				// A certificate taken from FCertStorage belongs to that storage, so OwnCert stays
				// false and it is not freed here.
				if ((CurrentCert == null) && (FCertStorage != null) && (FSigningCertIndex >= 0) && (FSigningCertIndex < FCertStorage.Count))
				{
					CurrentCert = FCertStorage[FSigningCertIndex];
				}

				// A certificate returned by the event handler is not freed by this method either.
				if (CurrentCert == null)
					CurrentCert = DoSigningCertNeeded(Data, Time);

				if (CurrentCert == null)
					return Result;

				// Only Chain[0] is loaded; it is stored for the caller and takes no part in
				// verification.
				if (Chain.Count > 0)
				{
					var CurrentChainValue = Chain[0];
					var NewCert = new TElX509Certificate();
					try
					{
						NewCert.LoadFromBuffer(CurrentChainValue, 0, CurrentChainValue == null ? 0 : CurrentChainValue.Length);
						FServerCertStorage.Add(NewCert, false);
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
							throw;
					}
					finally
					{
						FreeAndNil(ref NewCert);
					}
				}

				// HashAlg and Signature come from the response; a token is composed only when the
				// signature over TBS verifies.
				if (!ValidateAuthSignature(CurrentCert, TBS, HashAlg, Hash, Signature))
					return Result;

				var BasicToken = new TElBasicDCAuthToken();
				AuthToken = BasicToken;
				BasicToken.Compose(TBS, HashAlg, Signature);

				Result = TSBAuthResult.arSuccess;
			}
			finally
			{
				FreeAndNil(ref Chain);
				FreeAndNil(ref Certs);
				// Frees CurrentCert only when it came from the response and was not dropped in
				// favour of a configured certificate.
				if (OwnCert)
					FreeAndNil(ref CurrentCert);
			}
			return Result;
		}

		/// <summary>
		/// Encodes SEQUENCE { INTEGER 0, GeneralizedTime of Time, OCTET STRING nonce, optional
		/// OCTET STRING copy of Data }, where 48, 2, 24 and 4 are the ASN.1 universal tags for
		/// these types. Null or empty Data gives three fields, otherwise four; ProcessTBSRequest
		/// accepts only these two shapes.
		/// </summary>
		protected byte[] CreateTBSRequest(DateTime Time, byte[] Data)
		{
			byte[] Nonce = null;
			// An 8-byte random nonce per call makes two requests with the same time and data
			// differ.
			SBUtils.__Global.SetLength(ref Nonce, 8);
			SBRandom.__Global.SBRndGenerate(Nonce, 0, Nonce == null ? 0 : Nonce.Length);

			byte[] Result = null;
			var Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Tag.TagId = 48;

				TElASN1SimpleTag SubTag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
				SubTag.TagId = 2;
				SubTag.Content = SBUtils.__Global.GetByteArrayFromByte(0);

				SubTag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
				SubTag.TagId = 24;
				SubTag.Content = SBASN1.__Global.WriteGeneralizedTime(Time);
				SubTag.WriteHeader = false;

				SubTag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
				SubTag.TagId = 4;
				SubTag.Content = Nonce;

				if (Data != null && Data.Length > 0)
				{
					SubTag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
					SubTag.TagId = 4;
					SubTag.Content = SBUtils.__Global.CloneArray(Data);
				}

				// Serialized in two passes: the first call, made with no buffer, sets Size; the
				// buffer is grown to it, the second call writes, and the last SetLength trims to
				// the written length.
				int Size = 0;
				Tag.SaveToBuffer(ref Result, 0, ref Size);
				SBUtils.__Global.SetLength(ref Result, Size);
				Tag.SaveToBuffer(ref Result, 0, ref Size);
				SBUtils.__Global.SetLength(ref Result, Size);
			}
			finally
			{
				FreeAndNil(ref Tag);
			}

			return Result;
		}

		/// <summary>
		/// Returns false, leaving Time and Data untouched, unless the buffer holds exactly one
		/// SEQUENCE of three or four fields typed INTEGER, GeneralizedTime, OCTET STRING and
		/// optional OCTET STRING, with the INTEGER equal to 0.
		/// </summary>
		protected bool ProcessTBSRequest(byte[] Request, ref DateTime Time, ref byte[] Data)
		{
			bool Result = false;

			var Outer = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Outer.LoadFromBuffer(Request, 0, Request == null ? 0 : Request.Length))
					return Result;

				if ((Outer.Count != 1) || !Outer.GetField(0).CheckType(0x30, true))
					return Result;

				var Inner = (TElASN1ConstrainedTag)Outer.GetField(0);
				if ((Inner.Count < 3) || (Inner.Count > 4) ||
					!Inner.GetField(0).CheckType(0x02, false) ||
					!Inner.GetField(1).CheckType(0x18, false) ||
					!Inner.GetField(2).CheckType(0x04, false) ||
					((Inner.Count == 4) && !Inner.GetField(3).CheckType(0x04, false)))
					return Result;

				if (SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)(Inner.GetField(0))) != 0)
					return Result;

				// The nonce is only type-checked and not returned. Example: a request written with
				// five data bytes has Count 4 and yields a copy of them; one written with null or
				// empty data has Count 3 and yields an empty array.
				Time = SBUtils.__Global.GeneralizedTimeToDateTime(SBStrUtils.__Global.UTF8ToStr(((TElASN1SimpleTag)(Inner.GetField(1))).Content));
				if (Inner.Count == 4)
					Data = SBUtils.__Global.CloneArray(((TElASN1SimpleTag)(Inner.GetField(3))).Content);
				else
					Data = SBUtils.__Global.EmptyArray();
				Result = true;
			}
			finally
			{
				FreeAndNil(ref Outer);
			}

			return Result;
		}

		/// <summary>
		/// Accept starts true, so with no handler every request is accepted; with several handlers
		/// the ref flag passes from one to the next and the last write wins.
		/// </summary>
		protected bool DoAuthStart(byte[] Data, DateTime StartTime)
		{
			bool Accept = true;
			if (FOnAuthStart != null)
				FOnAuthStart(this, Data, StartTime, ref Accept);

			return Accept;
		}

		/// <summary>
		/// Returns null when no handler is attached or none assigns a certificate; ProcessState
		/// uses the result without freeing it.
		/// </summary>
		protected TElX509Certificate DoSigningCertNeeded(byte[] Data, DateTime StartTime)
		{
			TElX509Certificate Result = null;
			if (FOnSigningCertNeeded != null)
				FOnSigningCertNeeded(this, Data, StartTime, ref Result);

			return Result;
		}

		/// <summary>
		/// Checks Signature as PKCS#1 over TBS; with InputIsHash false the verifier hashes TBS
		/// itself using HashAlgorithm. Only a VerifyDetached result of 0 counts as success, and an
		/// exception the default handler swallows yields false.
		/// </summary>
		protected bool ValidateAuthSignatureRSA(TElX509Certificate Cert, byte[] TBS, int HashAlgorithm, byte[] Hash, byte[] Signature)
		{
			bool Result = false;
			try
			{
				var Verifier = new TElRSAPublicKeyCrypto();
				try
				{
					Verifier.KeyMaterial = Cert.KeyMaterial;
					Verifier.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;
					Verifier.HashAlgorithm = HashAlgorithm;
					Verifier.InputIsHash = false;

					Result = Verifier.VerifyDetached(TBS, 0, TBS == null ? 0 : TBS.Length,
						Signature, 0, Signature == null ? 0 : Signature.Length) == 0;
				}
				finally
				{
					FreeAndNil(ref Verifier);
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
			}
			return Result;
		}

		/// <summary>
		/// Same contract as the RSA path, but the key goes into a separate TElECKeyMaterial via
		/// Assign, which this method owns and frees after verifying.
		/// </summary>
		protected bool ValidateAuthSignatureECDSA(TElX509Certificate Cert, byte[] TBS, int HashAlgorithm, byte[] Hash, byte[] Signature)
		{
			bool Result = false;
			try
			{
				var Verifier = new TElECDSAPublicKeyCrypto();
				try
				{
					var Material = new TElECKeyMaterial();
					try
          {
						Material.Assign(Cert.KeyMaterial);

						Verifier.InputIsHash = false;

						Verifier.KeyMaterial = Material;
						Verifier.HashAlgorithm = HashAlgorithm;

						Result = Verifier.VerifyDetached(TBS, 0, TBS == null ? 0 : TBS.Length,
							Signature, 0, Signature == null ? 0 : Signature.Length) == 0;
					}
					finally
					{
						FreeAndNil(ref Material);
					}
				}
				finally
				{
					FreeAndNil(ref Verifier);
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
			}
			return Result;
		}

		/// <summary>
		/// Picks the verifier by the runtime type of the certificate's key material, and any other
		/// key type fails; ProcessState returns before reaching this when it has no certificate, so
		/// Cert is never null from there.
		/// </summary>
		protected bool ValidateAuthSignature(TElX509Certificate Cert, byte[] TBS, int HashAlgorithm, byte[] Hash, byte[] Signature)
		{
			bool Result;
			if (Cert.KeyMaterial is TElRSAKeyMaterial)
				Result = ValidateAuthSignatureRSA(Cert, TBS, HashAlgorithm, Hash, Signature);
			else if (Cert.KeyMaterial is TElECKeyMaterial)
				Result = ValidateAuthSignatureECDSA(Cert, TBS, HashAlgorithm, Hash, Signature);
			else
				Result = false;

			return Result;
		}

		/// <summary>
		/// SigningCertIndex 0 makes the first certificate of a later-assigned CertStorage the
		/// default verifier.
		/// </summary>
		public TElBasicDCAuthenticator()
			: base()
		{
			FHashAlgorithm = 28932;
			FSigningCertIndex = 0;
			FServerCertStorage = new TElMemoryCertStorage();
		}

		/// <summary>
		/// Only FServerCertStorage is freed; CertStorage belongs to the caller.
		/// </summary>
		public override void Destroy()
		{
			FreeAndNil(ref FServerCertStorage);

			base.Destroy();
		}

		public int HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}
			set
			{
				FHashAlgorithm = value;
			}
		}

		/// <summary>
		/// Only the reference is kept, so the storage must stay alive while ContinueAuthentication
		/// may use it.
		/// </summary>
		public TElCustomCertStorage CertStorage
		{
			get
			{
				return FCertStorage;
			}
			set
			{
				FCertStorage = value;
			}
		}

		public int SigningCertIndex
		{
			get
			{
				return FSigningCertIndex;
			}
			set
			{
				FSigningCertIndex = value;
			}
		}

		/// <summary>
		/// Read-only; its contents are replaced by every ProcessState run.
		/// </summary>
		public TElCustomCertStorage ServerCertStorage
		{
			get
			{
				return FServerCertStorage;
			}
		}

		/// <summary>
		/// A non-empty value makes CreateFirstState build PSK-authenticated requests.
		/// </summary>
		public string KeyID
		{
			get
			{
				return FKeyID;
			}
			set
			{
				FKeyID = value;
			}
		}

		public string KeySecret
		{
			get
			{
				return FKeySecret;
			}
			set
			{
				FKeySecret = value;
			}
		}

		/// <summary>
		/// Custom accessors combine handlers into the backing field that DoAuthStart invokes.
		/// </summary>
		public event TSBDCAuthStartEvent OnAuthStart
		{
			add
			{
				FOnAuthStart = (TSBDCAuthStartEvent)Delegate.Combine(FOnAuthStart, value);
			}
			remove
			{
				FOnAuthStart = (TSBDCAuthStartEvent)Delegate.Remove(FOnAuthStart, value);
			}
		}

		public event TSBDCAuthSigningCertNeededEvent OnSigningCertNeeded
		{
			add
			{
				FOnSigningCertNeeded = (TSBDCAuthSigningCertNeededEvent)Delegate.Combine(FOnSigningCertNeeded, value);
			}
			remove
			{
				FOnSigningCertNeeded = (TSBDCAuthSigningCertNeededEvent)Delegate.Remove(FOnSigningCertNeeded, value);
			}
		}
	}
}
