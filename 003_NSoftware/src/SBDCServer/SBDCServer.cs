/*
 * Server-side handling of one incoming DC request. It defines a server error type and
 * TElDCSingleServerRequest, which loads the request state, checks its signature messages and
 * builds a trusted state from them. BeginProcess must run first: it sets FInState from a node tree
 * or an existing state, then calls PreprocessState. PreprocessState asks the owner's
 * FOnSignatureFound callback which signatures to accept. It calls ValidateSignature for each
 * accepted one, which hashes the signed messages and hands the digest to a handler found by name.
 * It then reads parameters and certificate options from the trusted messages into fields exposed
 * by the properties. Destroy frees the objects this request allocated, and frees FInState only
 * when FOwnsState is set.
 */
using System;
using System.IO;

using SBDC;
using SBDCEnc;
using SBRDN;
using SBHashFunction;
using SBCryptoProv;
using SBDumper;
using SBBaseClasses;

namespace SBDCServer
{
	/// <summary>
	/// Error raised by the DC server code; every constructor forwards its arguments unchanged to
	/// the matching ESecureBlackboxError constructor, so codes and message formatting behave
	/// exactly as in the base class.
	/// </summary>
	public class EElDCServerError : ESecureBlackboxError
	{
		public EElDCServerError(string AMessage)
			: base(AMessage)
		{
		}

        public EElDCServerError(int AErrorCode, string AMessage) 
			: base(AErrorCode, AMessage)
		{
		}

        public EElDCServerError(int AErrorCode, int ASupplErrorCode, string AMessage) 
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

        public EElDCServerError(int AErrorCode, string AMessage, Exception InnerException)
            : base(AErrorCode, AMessage, InnerException)
		{
		}
        
        public EElDCServerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
            : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

        /// <summary>
        /// Format-string variants pass the format and parameters through; building the final
        /// message text is left to the base constructor.
        /// </summary>
        public EElDCServerError(int AErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, AMessageFormat, Param1)
		{
		}

        public EElDCServerError(int AErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, AMessageFormat, Param1)
		{
		}

        public EElDCServerError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

        public EElDCServerError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

        public EElDCServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

        public EElDCServerError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

        public EElDCServerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

        public EElDCServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

        public EElDCServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

        public EElDCServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

        public EElDCServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

        public EElDCServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

        public EElDCServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

        public EElDCServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	/// <summary>
	/// Adds no members; everything it offers comes from __Global.
	/// </summary>
	public class Unit : __Global
	{
		public Unit() 
		{
		}
	}  // Unit
	
	
	/// <summary>
	/// Per-request processing object, owned by a TElDCStandardServer whose events, handlers and
	/// security settings it reads throughout.
	/// </summary>
	public class TElDCSingleServerRequest : TSBDisposableBase
	{
		/// <summary>
		/// Untrusted state as received; loaded from a node, cloned, or borrowed from the caller
		/// depending on which BeginProcess overload ran.
		/// </summary>
		protected internal TElDCAsyncState FInState;
		/// <summary>
		/// Created in the constructor and filled by PreprocessState; only messages placed here feed
		/// Parameters, RequestedCertificates and SigningCertInfo.
		/// </summary>
		protected internal TElDCAsyncState FInStateTrusted;
		/// <summary>
		/// Decides whether Destroy frees FInState; false when the caller's state object is used
		/// directly.
		/// </summary>
		protected internal bool FOwnsState;
		
		/// <summary>
		/// Receives the Pars of every parameters message found in the trusted state, so several
		/// such messages accumulate into this one object.
		/// </summary>
		protected internal TElRelativeDistinguishedName FParameters;
		/// <summary>
		/// Defaults to rcoSigningOnly and is overwritten by each operation request message, so the
		/// last one in the trusted list wins.
		/// </summary>
		protected internal TSBDCRequestedCertificatesOption FRequestedCertificates;
		protected internal TElRelativeDistinguishedName FSigningCertInfo;
		/// <summary>
		/// Must be set before BeginProcess, since PreprocessState and ValidateSignature read its
		/// events, handlers and SecurityParameters.
		/// </summary>
		protected internal TElDCStandardServer FOwner;
		/// <summary>
		/// Builds a fresh state from a parsed node tree, takes ownership of it, then runs the
		/// signature and parameter pass.
		/// </summary>
		protected internal void  BeginProcess(TElDCNode Root)
		{
			// Logging runs only when a dumper exists, its level is not ddlNone and Root is
			// present; loading happens regardless.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && Root != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSingleServerRequest", "BeginProcess", "Root Name: " + Root.Name);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSingleServerRequest", "BeginProcess", "Root Value: " + Root.Value);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSingleServerRequest", "BeginProcess", "Root NodeCount: " + SBStrUtils.__Global.IntToStr(Root.NodeCount));
			}

			FInState = new TElDCAsyncState();
			try
			{
				FInState.LoadFromNode(Root);
				FOwnsState = true;
			}
			catch (Exception)
			{
				object Obj = FInState;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FInState = (TElDCAsyncState)Obj;
				throw;
			}
			PreprocessState();
		}
		
		/// <summary>
		/// Starts processing from an existing state, either copying it (owned) or referencing it
		/// directly (borrowed).
		/// </summary>
		protected internal void  BeginProcess(TElDCAsyncState State, bool CloneState)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
			{
				if (State != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSingleServerRequest", "BeginProcess", "State StateType: " + State.StateType);
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DC", "SBDCServer", "TElDCSingleServerRequest", "BeginProcess", "State UserData:");
					SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DC", "SBDCServer", "TElDCSingleServerRequest", "BeginProcess", State.UserData, 0, (State.UserData != null) ? ((System.Array) State.UserData).Length : 0);
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSingleServerRequest", "BeginProcess", "State Generator: " + State.Generator);
				}
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSingleServerRequest", "BeginProcess", "CloneState: " + SBUtils.__Global.SBBoolToStr(CloneState));
			}

			if (CloneState)
			{
				FInState = new TElDCAsyncState();
				try
				{
					FInState = State.Clone();
					FOwnsState = true;
				}
				catch (Exception)
				{
					object Obj = FInState;
					SBUtils.__Global.FreeAndNil(ref Obj);
					FInState = (TElDCAsyncState)Obj;
					throw;
				}
			}
			else
			{
				// Borrowed state: Destroy will not free it, so the caller must keep it alive for
				// as long as this request uses it.
				FInState = State;
				FOwnsState = false;
			}
			PreprocessState();
		}
		
		/// <summary>
		/// Runs after FInState is set. It selects the signatures the host accepts, validates them
		/// into FInStateTrusted (or copies everything when unsigned input is allowed), and then
		/// reads known parameters from the trusted messages.
		/// </summary>
		protected internal void  PreprocessState()
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone  && FInState != null)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSingleServerRequest", "BeginProcess", "FInState Messages Count: " + SBStrUtils.__Global.IntToStr(FInState.Messages.Count)); 			

			int i;
			SBLists.ArrayList SigMsgs = new SBLists.ArrayList();
			try
			{
				bool Trusted;
				
				// Each signature message is offered to FOnSignatureFound; Trusted starts true, so
				// with no handler attached every signature is accepted.
				for (i = 0; i <= FInState.Messages.Count - 1; i++)
					if (FInState.Messages[i] is TElDCSignatureMessage)
					{
						Trusted = true;
						if (FOwner.FOnSignatureFound != null)
							FOwner.FOnSignatureFound(this, ((FInState.Messages[i] as TElDCSignatureMessage).SignatureType), 
								((FInState.Messages[i] as TElDCSignatureMessage).SignatureParams), ref Trusted);
						if (Trusted)
							SigMsgs.Add(FInState.Messages[i]);
					}
				
				// The trusted state is initialised from FInState through Assign before any
				// messages are added to it.
				FInStateTrusted.Assign(FInState, false);
				if (SigMsgs.Count > 0)
				{
					for (i = 0; i <= SigMsgs.Count - 1; i++)
					{
						try
						{
							ValidateSignature(SigMsgs[i] as TElDCSignatureMessage, FInStateTrusted);
						}
						catch (Exception)
						{
							// Failures from signatures before the last are swallowed and the loop
							// moves on; a failure of the last one is rethrown regardless of how
							// earlier ones went.
							if (i == SigMsgs.Count - 1)
								throw;
						}
					}
				}
				else
				{
					// Reached when no signature was accepted, including when signatures exist but
					// the callback declined all of them; with RequireSignature set the request is
					// then rejected.
					if (FOwner.SecurityParameters.RequireSignature)
						throw new EElDCServerError("Unsigned request received");
					for (i = 0; i <= FInState.Messages.Count - 1; i++)
						FInStateTrusted.Messages.Add(FInState.Messages[i], true);
				}
				
				// Parameters come only from the trusted state. With two operation request
				// messages, SigningCertInfo and RequestedCertificates end up from the later one.
				for (i = 0; i <= FInStateTrusted.Messages.Count - 1; i++)
					if (FInStateTrusted.Messages[i] is TElDCParametersMessage)
						(FInStateTrusted.Messages[i] as TElDCParametersMessage).Pars.CopyTo(FParameters);
					else if (FInStateTrusted.Messages[i] is TElDCOperationRequestMessage)
						ExtractKnownRequestParameters(FInStateTrusted.Messages[i] as TElDCOperationRequestMessage);
			}
			finally
			{
				// The temporary list is released whether or not validation threw.
				object Obj = SigMsgs;
				SBUtils.__Global.FreeAndNil(ref Obj);
				SigMsgs = (SBLists.ArrayList)Obj;
			}
		}
		
		/// <summary>
		/// Finds a handler for the signature type, collects the target messages, and hashes their
		/// IDs and canonical encodings with the named algorithm. After the handler's check returns,
		/// it adds those messages to TrustedState.
		/// </summary>
		protected internal void  ValidateSignature(TElDCSignatureMessage SigMsg, TElDCAsyncState TrustedState)
		{
            int i, j;
            SBLists.ArrayList SigObjects;
			TElHashFunction Hash;
			int HashAlg;
			MemoryStream Stream;
			byte[] data;
			byte[] Hashed;
			TElDCServerRequestSignatureHandler Sig;
			bool Found;
			TElDCSigMessageSortComparer Comparator;
			object Obj;

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone  && SigMsg != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSingleServerRequest", "ValidateSignature", "SigMsg SignatureType: " + SigMsg.SignatureType); 			
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSingleServerRequest", "ValidateSignature", "SigMsg Signature: " + SBUtils.__Global.BinaryToString(SigMsg.Signature));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSingleServerRequest", "ValidateSignature", "SigMsg SignatureParams: " + SBStrUtils.__Global.IntToStr(SigMsg.SignatureParams.Count));
				for (i = 0; i <= SigMsg.SignatureParams.Count - 1; i++)
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSingleServerRequest", "ValidateSignature", SigMsg.SignatureParams[i]);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSingleServerRequest", "ValidateSignature", "SigMsg Targets: " + SBStrUtils.__Global.IntToStr(SigMsg.Targets.Count));
				for (i = 0; i <= SigMsg.Targets.Count - 1; i++)
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSingleServerRequest", "ValidateSignature", SigMsg.Targets[i]);
			}

			SigObjects = new SBLists.ArrayList();
			try
			{
				// The first registered handler whose name equals SignatureType is used; the
				// FOnSignatureHandlerNeeded event is asked only when none matches.
				Sig = null;
				for (i = 0; i <= FOwner.RequestSignatureHandlerCount - 1; i++)
					if (SBStrUtils.__Global.StringEquals(FOwner.get_RequestSignatureHandlers(i).GetName(), SigMsg.SignatureType))
					{
						Sig = FOwner.get_RequestSignatureHandlers(i);
						break;
					}
				if ((Sig == null) && (FOwner.FOnSignatureHandlerNeeded != null))
					FOwner.FOnSignatureHandlerNeeded(FOwner, SigMsg.SignatureType, SigMsg.SignatureParams, ref Sig);
				if (Sig == null)
					throw new EElDCServerError(string.Format("Unsupported signature format ({0})", new object[]{SigMsg.SignatureType}));
				
				// Targets are resolved against FInState, not the trusted state. Every message with
				// a matching ID is added, so targets ["a"] with two messages of ID "a" yields
				// both, and any target matching nothing aborts the check.
				for (i = 0; i <= SigMsg.Targets.Count - 1; i++)
				{
					Found = false;
					for (j = 0; j <= FInState.Messages.Count - 1; j++)
						if (SBStrUtils.__Global.StringEquals(FInState.Messages[j].ID, SigMsg.Targets[i]))
						{
							SigObjects.Add(FInState.Messages[j]);
							Found = true;
						}
					if (!Found)
						throw new EElDCServerError("Bad signature target");
				}

				// Only the first HashAlg parameter is read. If its OID lookup throws and
				// DefaultExceptionHandler returns false, HashAlg keeps this value and the check
				// below rejects the signature.
				HashAlg = 32767; // Unknown alg
				for (i = 0; i <= SigMsg.SignatureParams.Count - 1; i++)
					if (SBStrUtils.__Global.StringEquals(SigMsg.SignatureParams.Name(i), "HashAlg"))
					{
						try
						{
							HashAlg = SBConstants.__Global.GetAlgorithmByOID(SBStrUtils.__Global.StrToOID(SigMsg.SignatureParams.Value(i)), false);
						}
						catch (Exception e)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(e, InternalObjectID))
								throw;
						}
						break;
					}
				if (HashAlg == 32767)
					throw new EElDCServerError("Unsupported hash algorithm");

				// Sorting puts the collected messages into the comparer's order before hashing, so
				// the digest follows that order rather than the order of Targets.
				Comparator = new TElDCSigMessageSortComparer();
				try
				{
                    SigObjects.Sort(Comparator);
				}
				finally
				{
					Obj = Comparator;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Comparator = (TElDCSigMessageSortComparer)Obj;
				}
				// No crypto provider is passed, so the hash object is built with a null provider.
				Hash = new TElHashFunction(HashAlg, (TElCustomCryptoProvider)null);
				try
				{
					Stream = new MemoryStream();
					try
					{
						// Each message contributes its ID as UTF-8 followed by its canonical DC
						// encoding. For a message with ID "m1" encoding to 40 bytes, Update is
						// called first with 2 bytes, then with 40.
						for (i = 0; i <= SigObjects.Count - 1; i++)
						{
							// Truncating the stream each pass keeps only the current message's
							// encoding in it.
							Stream.SetLength(0);
							(SigObjects[i] as TElDCBaseMessage).SaveToStream(Stream, SBDCCanonEnc.__Global.DCCanonEncoding(), "");
							data = SBStrUtils.__Global.StrToUTF8((SigObjects[i] as TElDCBaseMessage).ID);
							Hash.Update(data);
							// The data array is reused: resized to the encoded length and filled
							// from the start of the stream.
							SBUtils.__Global.SetLength(ref data, (int)Stream.Length);
							Stream.Position = 0;
							Stream.Read(data, 0, (data != null) ? ((System.Array) data).Length : 0);
							Hash.Update(data);
						}
					}
					finally
					{
						Obj = Stream;
						SBUtils.__Global.FreeAndNil(ref Obj);
						Stream = (MemoryStream)Obj;
					}
					Hashed = Hash.Finish();
				}
				finally
				{
					Obj = Hash;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Hash = (TElHashFunction)Obj;
				}

				// The handler gets the raw signature, the digest, the algorithm and the
				// parameters; messages become trusted only when this call returns without
				// throwing.
				Sig.ValidateSignature(SigMsg.Signature, Hashed, HashAlg, SigMsg.SignatureParams);
				for (i = 0; i <= SigObjects.Count - 1; i++)
					TrustedState.Messages.Add(SigObjects[i] as TElDCBaseMessage, true);
			}
			finally
			{
				Obj = SigObjects;
				SBUtils.__Global.FreeAndNil(ref Obj);
				SigObjects = (SBLists.ArrayList)Obj;
			}

			// Logs the resulting trusted state.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone  && TrustedState != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSingleServerRequest", "BeginProcess", "TrustedState StateType: " + TrustedState.StateType);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DC", "SBDCServer", "TElDCSingleServerRequest", "BeginProcess", "TrustedState UserData:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DC", "SBDCServer", "TElDCSingleServerRequest", "BeginProcess", TrustedState.UserData, 0, (TrustedState.UserData != null) ? ((System.Array) TrustedState.UserData).Length : 0);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSingleServerRequest", "BeginProcess", "TrustedState Generator: " + TrustedState.Generator);
			}
		}

		/// <summary>
		/// Copies the signing certificate description and the requested certificate option from an
		/// operation request message into this request's fields.
		/// </summary>
		protected internal void  ExtractKnownRequestParameters(TElDCOperationRequestMessage Msg)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && Msg != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSingleServerRequest", "ExtractKnownRequestParameters", "Msg Operation: " + SBStrUtils.__Global.IntToStr((int) Msg.Operation));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSingleServerRequest", "ExtractKnownRequestParameters", "Msg OperationID: " + Msg.OperationID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DC", "SBDCServer", "TElDCSingleServerRequest", "ExtractKnownRequestParameters", "Msg Source:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DC", "SBDCServer", "TElDCSingleServerRequest", "ExtractKnownRequestParameters", Msg.Source, 0, (Msg.Source != null) ? ((System.Array) Msg.Source).Length : 0);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSingleServerRequest", "ExtractKnownRequestParameters", "Msg HashAlgorithm:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSingleServerRequest", "ExtractKnownRequestParameters", Msg.HashAlgorithm, 0, (Msg.HashAlgorithm != null) ? ((System.Array) Msg.HashAlgorithm).Length : 0);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCSingleServerRequest", "ExtractKnownRequestParameters", "Msg TransactionID: " + Msg.TransactionID);
			}
			
			// Assign copies into the existing FSigningCertInfo object, so references to
			// SigningCertInfo obtained earlier stay valid.
			FSigningCertInfo.Assign(Msg.SigningCertInfo);
			FRequestedCertificates = Msg.RequestedCertificates;
		}

        /// <summary>
        /// Allocates the objects this request always owns; FInState stays nil until BeginProcess
        /// supplies it.
        /// </summary>
        public TElDCSingleServerRequest(TElDCStandardServer Owner)
		{
			this.FInState = null;
			FOwnsState = false;
			
			FParameters = new TElRelativeDistinguishedName();
			FOwner = Owner;
			
			FInStateTrusted = new TElDCAsyncState();
			FRequestedCertificates = TSBDCRequestedCertificatesOption.rcoSigningOnly;
			FSigningCertInfo = new TElRelativeDistinguishedName();
		}

		/// <summary>
		/// FInState is freed only if this request created it; the parameter, trusted state and
		/// certificate info objects are always freed here.
		/// </summary>
		public override void  Destroy()
		{
			object Obj;
			if (FInState != null && FOwnsState)
			{
				Obj = FInState;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FInState = (TElDCAsyncState)Obj;
			}
			
			Obj = FParameters;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FParameters = (TElRelativeDistinguishedName)Obj;
			Obj = FInStateTrusted;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FInStateTrusted = (TElDCAsyncState)Obj;
			Obj = FSigningCertInfo;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FSigningCertInfo = (TElRelativeDistinguishedName)Obj;

			base.Destroy();
		}
		/// <summary>
		/// Returns the live internal object rather than a copy; it is filled by PreprocessState and
		/// freed by Destroy.
		/// </summary>
		public TElRelativeDistinguishedName Parameters
		{
			get
			{
				return FParameters;
			}
			
		}
		/// <summary>
		/// rcoSigningOnly unless a trusted operation request message set another option.
		/// </summary>
		public TSBDCRequestedCertificatesOption RequestedCertificates
		{
			get
			{
				return FRequestedCertificates;
			}
		}

		/// <summary>
		/// Empty unless a trusted operation request message supplied signing certificate info; the
		/// object is freed by Destroy.
		/// </summary>
		public TElRelativeDistinguishedName SigningCertInfo
		{
			get
			{
				return FSigningCertInfo;
			}
		}
	} 
}
