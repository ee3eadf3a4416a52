using SBKMIPCommon;

namespace SBKMIPServer
{
	/// <summary>
	/// KMIP server.
	/// </summary>
	public class TElKMIPServer : TElKMIPBaseServer
	{
		/// <summary>
		/// This event is fired for validate authentication
		/// </summary>
		protected internal TSBKMIPAuthenticationValidateEvent FOnAuthenticationValidate;

		/// <summary>
		/// This event is fired when a request is received.
		/// </summary>
		protected internal TSBKMIPRequestEvent FOnRequest;

		/// <summary>
		/// This event is fired to undo responses.
		/// </summary>
		protected internal TSBKMIPUndoResponesesEvent FOnUndoResponeses;

		/// <summary>
		/// This event is fired when server start the operation process.
		/// </summary>
		protected internal TSBKMIPStartProcessEvent FOnStartProcess;

		/// <summary>
		/// This event is fired when server finish the operation process.
		/// </summary>
		protected internal TSBKMIPFinishProcessEvent FOnFinishProcess;

		/// <summary>
		/// This event is fired when a Client needs to create a managed object on the KMIP server.
		/// </summary>
		protected internal TSBKMIPCreateObjectEvent FOnCreateObject;

		/// <summary>
		/// This event is fired when a Client needs to create a managed asymmetric key pair on the KMIP server.
		/// </summary>
		protected internal TSBKMIPCreateKeyPairEvent FOnCreateKeyPair;

		/// <summary>
		/// This event is fired when a Client needs to register with the KMIP server a cryptographic object that was created by the client.
		/// </summary>
		protected internal TSBKMIPRegisterObjectEvent FOnRegisterObject;

		/// <summary>
		/// This event is fired when a Client needs to replace a key with a new key that has a different unique identifier, but with all other attributes set to the same values as the existing key.
		/// </summary>
		protected internal TSBKMIPRekeyEvent FOnRekey;

		/// <summary>
		/// This event is fired when a Client needs to generate a new public/private key pair for which the respective key properties of the replacement public/private key match those of an existing public/private key pair.
		/// </summary>
		protected internal TSBKMIPRekeyKeyPairEvent FOnRekeyKeyPair;

		/// <summary>
		/// This event is fired when a Client needs to derive a symmetric key from a managed object that holds a secret.
		/// </summary>
		protected internal TSBKMIPDeriveKeyEvent FOnDeriveKey;

		/// <summary>
		/// This event is fired when a Client needs to obtain a Client- or Server-generated certificate for a public key.
		/// </summary>
		protected internal TSBKMIPCertifyEvent FOnCertify;

		/// <summary>
		/// This event is fired when a Client needs to re-issue an existing certificate.
		/// </summary>
		protected internal TSBKMIPReCertifyEvent FOnReCertify;

		/// <summary>
		/// This event is fired when a Client needs to obtain the unique identifier of a managed object previously created by the Server using specific attribute values.
		/// </summary>
		protected internal TSBKMIPLocateEvent FOnLocate;

		/// <summary>
		/// This event is fired when a Client needs to compare attribute values included in the Request with those of the Key that is identified by the Unique Identifier.
		/// </summary>
		protected internal TSBKMIPCheckEvent FOnCheck;

		/// <summary>
		/// This event is fired when a Client needs to obtain a Server-managed cryptographic object, and any requested metadata, by specifying the Unique Identifier of the object.
		/// </summary>
		protected internal TSBKMIPGetObjectEvent FOnGetObject;

		/// <summary>
		/// This event is fired when a Client needs to obtain a list of one or more specific attributes of a Server-managed Managed Object.
		/// </summary>
		protected internal TSBKMIPGetAttributesEvent FOnGetAttributes;

		/// <summary>
		/// This event is fired when a Client needs to obtain the list of all Attributes associated with a Managed Object.
		/// </summary>
		protected internal TSBKMIPGetAttributeListEvent FOnGetAttributeList;

		/// <summary>
		/// This event is fired when a Client needs to add a new attribute instance to a Managed Object that is stored by the Server.
		/// </summary>
		protected internal TSBKMIPAddAttributeEvent FOnAddAttribute;

		/// <summary>
		/// This event is fired when a Client needs to modify the value of an attribute instance of a Managed Object that is stored by the Server without having to set an attribute to a new value.
		/// </summary>
		protected internal TSBKMIPModifyAttributeEvent FOnModifyAttribute;

		/// <summary>
		/// This event is fired when a Client needs to delete an attribute instance associated with a Managed Object that is stored by the Server.
		/// </summary>
		protected internal TSBKMIPDeleteAttributeEvent FOnDeleteAttribute;

		/// <summary>
		/// This event is fired when a Client needs to obtain a new ownership lease associated with a Managed Cryptographic Object on the Server.
		/// </summary>
		protected internal TSBKMIPObtainLeaseEvent FOnObtainLease;

		/// <summary>
		/// This event is fired when a Client needs to  obtain a new usage allocation for a quantity of consumable usage units associated with a Managed Cryptographic Object on the Server.
		/// </summary>
		protected internal TSBKMIPGetUsageAllocationEvent FOnGetUsageAllocation;

		/// <summary>
		/// This event is fired when a Client needs to indicate that a Managed Cryptographic Object should transition to the Active state.
		/// </summary>
		protected internal TSBKMIPActivateObjectEvent FOnActivateObject;

		/// <summary>
		/// This event is fired when a Client needs to revoke for a specific reason the use for the specified Managed Cryptographic Object.
		/// </summary>
		protected internal TSBKMIPRevokeObjectEvent FOnRevokeObject;

		/// <summary>
		/// This event is fired when a Client needs to destroy the key material for the specified Managed Cryptographic Object.
		/// </summary>
		protected internal TSBKMIPDestroyObjectEvent FOnDestroyObject;

		/// <summary>
		/// This event is fired when a Client needs to specify that a Managed Cryptographic Object MAY be moved to archival storage.
		/// </summary>
		protected internal TSBKMIPArchiveObjectEvent FOnArchiveObject;

		/// <summary>
		/// This event is fired when a Client needs to obtain access to a Managed Object that had been archived earlier.
		/// </summary>
		protected internal TSBKMIPRecoverObjectEvent FOnRecoverObject;

		/// <summary>
		/// This event is fired when a Client needs to validate a Certificate Chain.
		/// </summary>
		protected internal TSBKMIPValidateEvent FOnValidate;

		/// <summary>
		/// This event is fired when a Client needs to interrogate the Server to determine its capabilities and/or protocol mechanisms.
		/// </summary>
		protected internal TSBKMIPQueryEvent FOnQuery;

		/// <summary>
		/// This event is fired when a Client needs to interrogate the Server to determine what versions of the KMIP protocol it supports.
		/// </summary>
		protected internal TSBKMIPDiscoverVersionsEvent FOnDiscoverVersions;

		/// <summary>
		/// This event is fired when a Client needs to cancel an asynchronous operation that is either in-flight or is waiting for an external event to complete.
		/// </summary>
		protected internal TSBKMIPCancelEvent FOnCancel;

		/// <summary>
		/// This event is fired when a Client needs to poll the server to make sure the Server implementation is still functional.
		/// </summary>
		protected internal TSBKMIPPollEvent FOnPoll;

		/// <summary>
		/// This event is fired when a Client needs the server to encrypt clear text data by means of a Secret Data managed object, a Symmetric Key or an Asymmetric Key.
		/// </summary>
		protected internal TSBKMIPEncryptEvent FOnEncrypt;

		/// <summary>
		/// This event is fired when a Client needs the server to decrypt ciphertext data by means of a Secret Data managed object, a Symmetric Key or an Asymmetric Key.
		/// </summary>
		protected internal TSBKMIPDecryptEvent FOnDecrypt;

		/// <summary>
		/// This event is fired when a Client needs the server to create a signature for a message or digested message by means of a Secret Data managed object, a Symmetric Key or an Asymmetric Key.
		/// </summary>
		protected internal TSBKMIPSignEvent FOnSign;

		/// <summary>
		/// This event is fired when a Client needs the server to validate a signed message or signature of a digested message using a Secret Data managed object, a Symmetric Key or an Asymmetric Key.
		/// </summary>
		protected internal TSBKMIPSignatureVerifyEvent FOnSignatureVerify;

		/// <summary>
		/// This event is fired when a Client needs the server to create the Message Authentication Code of a message using a Secret Data managed object, a Symmetric Key or an Asymmetric Key.
		/// </summary>
		protected internal TSBKMIPMACEvent FOnMAC;

		/// <summary>
		/// This event is fired when a Client needs the server to validate the Message Authentication Code of a message using a Secret Data managed object, a Symmetric Key or an Asymmetric Key.
		/// </summary>
		protected internal TSBKMIPMACVerifyEvent FOnMACVerify;

		/// <summary>
		/// This event is fired when a Client needs the server to retrieve random bytes from the Server.
		/// </summary>
		protected internal TSBKMIPRNGRetrieveEvent FOnRNGRetrieve;

		/// <summary>
		/// This event is fired when a Client needs to seed the Server PRNG.
		/// </summary>
		protected internal TSBKMIPRNGSeedEvent FOnRNGSeed;

		/// <summary>
		/// This event is fired when a Client needs the server to generate digest efficiently for a large message or file.
		/// </summary>
		protected internal TSBKMIPHashEvent FOnHash;

		/// <summary>
		/// This event is fired when a Client needs to create a split key.
		/// </summary>
		protected internal TSBKMIPCreateSplitKeyEvent FOnCreateSplitKey;

		/// <summary>
		/// This event is fired when a Client needs to restore a cryptographic key that has been split into parts.
		/// </summary>
		protected internal TSBKMIPJoinSplitKeyEvent FOnJoinSplitKey;

		#region Events

		/// <summary>
		/// Every event in this region uses explicit accessors over the protected internal field.
		/// Derived classes and the assembly can then read or replace the handler chain directly,
		/// bypassing add and remove.
		/// </summary>
		public event TSBKMIPAuthenticationValidateEvent OnAuthenticationValidate
		{
			// Delegate.Combine with a null field returns the new handler alone. Adding the same
			// handler twice makes it run twice.
			add => FOnAuthenticationValidate = System.Delegate.Combine(FOnAuthenticationValidate, value) as TSBKMIPAuthenticationValidateEvent;
			// Delegate.Remove drops the last matching occurrence only. Removing the final handler
			// yields null, which the Do methods treat as unassigned.
			remove => FOnAuthenticationValidate = System.Delegate.Remove(FOnAuthenticationValidate, value) as TSBKMIPAuthenticationValidateEvent;
		}

		/// <summary>
		/// Follows the same Combine and Remove pattern as OnAuthenticationValidate.
		/// </summary>
		public event TSBKMIPRequestEvent OnRequest
		{
			// A handler added here sees every operation code before dispatch and may set Reject.
			add => FOnRequest = System.Delegate.Combine(FOnRequest, value) as TSBKMIPRequestEvent;
			remove => FOnRequest = System.Delegate.Remove(FOnRequest, value) as TSBKMIPRequestEvent;
		}

		public event TSBKMIPUndoResponesesEvent OnUndoResponeses
		{
			add => FOnUndoResponeses = System.Delegate.Combine(FOnUndoResponeses, value) as TSBKMIPUndoResponesesEvent;
			remove => FOnUndoResponeses = System.Delegate.Remove(FOnUndoResponeses, value) as TSBKMIPUndoResponesesEvent;
		}

		public event TSBKMIPStartProcessEvent OnStartProcess
		{
			add => FOnStartProcess = System.Delegate.Combine(FOnStartProcess, value) as TSBKMIPStartProcessEvent;
			remove => FOnStartProcess = System.Delegate.Remove(FOnStartProcess, value) as TSBKMIPStartProcessEvent;
		}

		public event TSBKMIPFinishProcessEvent OnFinishProcess
		{
			add => FOnFinishProcess = System.Delegate.Combine(FOnFinishProcess, value) as TSBKMIPFinishProcessEvent;
			remove => FOnFinishProcess = System.Delegate.Remove(FOnFinishProcess, value) as TSBKMIPFinishProcessEvent;
		}

		public event TSBKMIPCreateObjectEvent OnCreateObject
		{
			add => FOnCreateObject = System.Delegate.Combine(FOnCreateObject, value) as TSBKMIPCreateObjectEvent;
			remove => FOnCreateObject = System.Delegate.Remove(FOnCreateObject, value) as TSBKMIPCreateObjectEvent;
		}

		public event TSBKMIPCreateKeyPairEvent OnCreateKeyPair
		{
			add => FOnCreateKeyPair = System.Delegate.Combine(FOnCreateKeyPair, value) as TSBKMIPCreateKeyPairEvent;
			remove => FOnCreateKeyPair = System.Delegate.Remove(FOnCreateKeyPair, value) as TSBKMIPCreateKeyPairEvent;
		}

		public event TSBKMIPRegisterObjectEvent OnRegisterObject
		{
			add => FOnRegisterObject = System.Delegate.Combine(FOnRegisterObject, value) as TSBKMIPRegisterObjectEvent;
			remove => FOnRegisterObject = System.Delegate.Remove(FOnRegisterObject, value) as TSBKMIPRegisterObjectEvent;
		}

		public event TSBKMIPRekeyEvent OnRekey
		{
			add => FOnRekey = System.Delegate.Combine(FOnRekey, value) as TSBKMIPRekeyEvent;
			remove => FOnRekey = System.Delegate.Remove(FOnRekey, value) as TSBKMIPRekeyEvent;
		}

		public event TSBKMIPRekeyKeyPairEvent OnRekeyKeyPair
		{
			add => FOnRekeyKeyPair = System.Delegate.Combine(FOnRekeyKeyPair, value) as TSBKMIPRekeyKeyPairEvent;
			remove => FOnRekeyKeyPair = System.Delegate.Remove(FOnRekeyKeyPair, value) as TSBKMIPRekeyKeyPairEvent;
		}

		public event TSBKMIPDeriveKeyEvent OnDeriveKey
		{
			add => FOnDeriveKey = System.Delegate.Combine(FOnDeriveKey, value) as TSBKMIPDeriveKeyEvent;
			remove => FOnDeriveKey = System.Delegate.Remove(FOnDeriveKey, value) as TSBKMIPDeriveKeyEvent;
		}

		public event TSBKMIPCertifyEvent OnCertify
		{
			add => FOnCertify = System.Delegate.Combine(FOnCertify, value) as TSBKMIPCertifyEvent;
			remove => FOnCertify = System.Delegate.Remove(FOnCertify, value) as TSBKMIPCertifyEvent;
		}

		public event TSBKMIPReCertifyEvent OnReCertify
		{
			add => FOnReCertify = System.Delegate.Combine(FOnReCertify, value) as TSBKMIPReCertifyEvent;
			remove => FOnReCertify = System.Delegate.Remove(FOnReCertify, value) as TSBKMIPReCertifyEvent;
		}

		public event TSBKMIPLocateEvent OnLocate
		{
			add => FOnLocate = System.Delegate.Combine(FOnLocate, value) as TSBKMIPLocateEvent;
			remove => FOnLocate = System.Delegate.Remove(FOnLocate, value) as TSBKMIPLocateEvent;
		}

		public event TSBKMIPCheckEvent OnCheck
		{
			add => FOnCheck = System.Delegate.Combine(FOnCheck, value) as TSBKMIPCheckEvent;
			remove => FOnCheck = System.Delegate.Remove(FOnCheck, value) as TSBKMIPCheckEvent;
		}

		public event TSBKMIPGetObjectEvent OnGetObject
		{
			add => FOnGetObject = System.Delegate.Combine(FOnGetObject, value) as TSBKMIPGetObjectEvent;
			remove => FOnGetObject = System.Delegate.Remove(FOnGetObject, value) as TSBKMIPGetObjectEvent;
		}

		public event TSBKMIPGetAttributesEvent OnGetAttributes
		{
			add => FOnGetAttributes = System.Delegate.Combine(FOnGetAttributes, value) as TSBKMIPGetAttributesEvent;
			remove => FOnGetAttributes = System.Delegate.Remove(FOnGetAttributes, value) as TSBKMIPGetAttributesEvent;
		}

		public event TSBKMIPGetAttributeListEvent OnGetAttributeList
		{
			add => FOnGetAttributeList = System.Delegate.Combine(FOnGetAttributeList, value) as TSBKMIPGetAttributeListEvent;
			remove => FOnGetAttributeList = System.Delegate.Remove(FOnGetAttributeList, value) as TSBKMIPGetAttributeListEvent;
		}

		public event TSBKMIPAddAttributeEvent OnAddAttribute
		{
			add => FOnAddAttribute = System.Delegate.Combine(FOnAddAttribute, value) as TSBKMIPAddAttributeEvent;
			remove => FOnAddAttribute = System.Delegate.Remove(FOnAddAttribute, value) as TSBKMIPAddAttributeEvent;
		}

		public event TSBKMIPModifyAttributeEvent OnModifyAttribute
		{
			add => FOnModifyAttribute = System.Delegate.Combine(FOnModifyAttribute, value) as TSBKMIPModifyAttributeEvent;
			remove => FOnModifyAttribute = System.Delegate.Remove(FOnModifyAttribute, value) as TSBKMIPModifyAttributeEvent;
		}

		public event TSBKMIPDeleteAttributeEvent OnDeleteAttribute
		{
			add => FOnDeleteAttribute = System.Delegate.Combine(FOnDeleteAttribute, value) as TSBKMIPDeleteAttributeEvent;
			remove => FOnDeleteAttribute = System.Delegate.Remove(FOnDeleteAttribute, value) as TSBKMIPDeleteAttributeEvent;
		}

		public event TSBKMIPObtainLeaseEvent OnObtainLease
		{
			add => FOnObtainLease = System.Delegate.Combine(FOnObtainLease, value) as TSBKMIPObtainLeaseEvent;
			remove => FOnObtainLease = System.Delegate.Remove(FOnObtainLease, value) as TSBKMIPObtainLeaseEvent;
		}

		public event TSBKMIPGetUsageAllocationEvent OnGetUsageAllocation
		{
			add => FOnGetUsageAllocation = System.Delegate.Combine(FOnGetUsageAllocation, value) as TSBKMIPGetUsageAllocationEvent;
			remove => FOnGetUsageAllocation = System.Delegate.Remove(FOnGetUsageAllocation, value) as TSBKMIPGetUsageAllocationEvent;
		}

		public event TSBKMIPActivateObjectEvent OnActivateObject
		{
			add => FOnActivateObject = System.Delegate.Combine(FOnActivateObject, value) as TSBKMIPActivateObjectEvent;
			remove => FOnActivateObject = System.Delegate.Remove(FOnActivateObject, value) as TSBKMIPActivateObjectEvent;
		}

		public event TSBKMIPRevokeObjectEvent OnRevokeObject
		{
			add => FOnRevokeObject = System.Delegate.Combine(FOnRevokeObject, value) as TSBKMIPRevokeObjectEvent;
			remove => FOnRevokeObject = System.Delegate.Remove(FOnRevokeObject, value) as TSBKMIPRevokeObjectEvent;
		}

		public event TSBKMIPDestroyObjectEvent OnDestroyObject
		{
			add => FOnDestroyObject = System.Delegate.Combine(FOnDestroyObject, value) as TSBKMIPDestroyObjectEvent;
			remove => FOnDestroyObject = System.Delegate.Remove(FOnDestroyObject, value) as TSBKMIPDestroyObjectEvent;
		}

		public event TSBKMIPArchiveObjectEvent OnArchiveObject
		{
			add => FOnArchiveObject = System.Delegate.Combine(FOnArchiveObject, value) as TSBKMIPArchiveObjectEvent;
			remove => FOnArchiveObject = System.Delegate.Remove(FOnArchiveObject, value) as TSBKMIPArchiveObjectEvent;
		}

		public event TSBKMIPRecoverObjectEvent OnRecoverObject
		{
			add => FOnRecoverObject = System.Delegate.Combine(FOnRecoverObject, value) as TSBKMIPRecoverObjectEvent;
			remove => FOnRecoverObject = System.Delegate.Remove(FOnRecoverObject, value) as TSBKMIPRecoverObjectEvent;
		}

		public event TSBKMIPValidateEvent OnValidate
		{
			add => FOnValidate = System.Delegate.Combine(FOnValidate, value) as TSBKMIPValidateEvent;
			remove => FOnValidate = System.Delegate.Remove(FOnValidate, value) as TSBKMIPValidateEvent;
		}

		public event TSBKMIPQueryEvent OnQuery
		{
			add => FOnQuery = System.Delegate.Combine(FOnQuery, value) as TSBKMIPQueryEvent;
			remove => FOnQuery = System.Delegate.Remove(FOnQuery, value) as TSBKMIPQueryEvent;
		}

		public event TSBKMIPDiscoverVersionsEvent OnDiscoverVersions
		{
			add => FOnDiscoverVersions = System.Delegate.Combine(FOnDiscoverVersions, value) as TSBKMIPDiscoverVersionsEvent;
			remove => FOnDiscoverVersions = System.Delegate.Remove(FOnDiscoverVersions, value) as TSBKMIPDiscoverVersionsEvent;
		}

		public event TSBKMIPCancelEvent OnCancel
		{
			add => FOnCancel = System.Delegate.Combine(FOnCancel, value) as TSBKMIPCancelEvent;
			remove => FOnCancel = System.Delegate.Remove(FOnCancel, value) as TSBKMIPCancelEvent;
		}

		public event TSBKMIPPollEvent OnPoll
		{
			add => FOnPoll = System.Delegate.Combine(FOnPoll, value) as TSBKMIPPollEvent;
			remove => FOnPoll = System.Delegate.Remove(FOnPoll, value) as TSBKMIPPollEvent;
		}

		public event TSBKMIPEncryptEvent OnEncrypt
		{
			add => FOnEncrypt = System.Delegate.Combine(FOnEncrypt, value) as TSBKMIPEncryptEvent;
			remove => FOnEncrypt = System.Delegate.Remove(FOnEncrypt, value) as TSBKMIPEncryptEvent;
		}

		public event TSBKMIPDecryptEvent OnDecrypt
		{
			add => FOnDecrypt = System.Delegate.Combine(FOnDecrypt, value) as TSBKMIPDecryptEvent;
			remove => FOnDecrypt = System.Delegate.Remove(FOnDecrypt, value) as TSBKMIPDecryptEvent;
		}

		public event TSBKMIPSignEvent OnSign
		{
			add => FOnSign = System.Delegate.Combine(FOnSign, value) as TSBKMIPSignEvent;
			remove => FOnSign = System.Delegate.Remove(FOnSign, value) as TSBKMIPSignEvent;
		}

		public event TSBKMIPSignatureVerifyEvent OnSignatureVerify
		{
			add => FOnSignatureVerify = System.Delegate.Combine(FOnSignatureVerify, value) as TSBKMIPSignatureVerifyEvent;
			remove => FOnSignatureVerify = System.Delegate.Remove(FOnSignatureVerify, value) as TSBKMIPSignatureVerifyEvent;
		}

		public event TSBKMIPMACEvent OnMAC
		{
			add => FOnMAC = System.Delegate.Combine(FOnMAC, value) as TSBKMIPMACEvent;
			remove => FOnMAC = System.Delegate.Remove(FOnMAC, value) as TSBKMIPMACEvent;
		}

		public event TSBKMIPMACVerifyEvent OnMACVerify
		{
			add => FOnMACVerify = System.Delegate.Combine(FOnMACVerify, value) as TSBKMIPMACVerifyEvent;
			remove => FOnMACVerify = System.Delegate.Remove(FOnMACVerify, value) as TSBKMIPMACVerifyEvent;
		}

		public event TSBKMIPRNGRetrieveEvent OnRNGRetrieve
		{
			add => FOnRNGRetrieve = System.Delegate.Combine(FOnRNGRetrieve, value) as TSBKMIPRNGRetrieveEvent;
			remove => FOnRNGRetrieve = System.Delegate.Remove(FOnRNGRetrieve, value) as TSBKMIPRNGRetrieveEvent;
		}

		public event TSBKMIPRNGSeedEvent OnRNGSeed
		{
			add => FOnRNGSeed = System.Delegate.Combine(FOnRNGSeed, value) as TSBKMIPRNGSeedEvent;
			remove => FOnRNGSeed = System.Delegate.Remove(FOnRNGSeed, value) as TSBKMIPRNGSeedEvent;
		}

		public event TSBKMIPHashEvent OnHash
		{
			add => FOnHash = System.Delegate.Combine(FOnHash, value) as TSBKMIPHashEvent;
			remove => FOnHash = System.Delegate.Remove(FOnHash, value) as TSBKMIPHashEvent;
		}

		public event TSBKMIPCreateSplitKeyEvent OnCreateSplitKey
		{
			add => FOnCreateSplitKey = System.Delegate.Combine(FOnCreateSplitKey, value) as TSBKMIPCreateSplitKeyEvent;
			remove => FOnCreateSplitKey = System.Delegate.Remove(FOnCreateSplitKey, value) as TSBKMIPCreateSplitKeyEvent;
		}

		public event TSBKMIPJoinSplitKeyEvent OnJoinSplitKey
		{
			add => FOnJoinSplitKey = System.Delegate.Combine(FOnJoinSplitKey, value) as TSBKMIPJoinSplitKeyEvent;
			remove => FOnJoinSplitKey = System.Delegate.Remove(FOnJoinSplitKey, value) as TSBKMIPJoinSplitKeyEvent;
		}
		
		#endregion

		/// <summary>
		/// Runs before any operation is dispatched. The result is decided only by the application's
		/// handler; this class never accepts credentials on its own.
		/// </summary>
		protected internal override void DoAuthenticationValidate(
			TElKMIPCredentialList Authentications, ref bool Validate)
		{
			// Reset to false before the handler runs, so the caller's incoming value is always
			// discarded. A handler that returns without assigning Validate leaves the client
			// refused.
			Validate = false;

			// A null field means no handler is subscribed. Removing the last subscriber through
			// OnAuthenticationValidate also sets the field back to null.
			if (FOnAuthenticationValidate != null)
			{
				// If several handlers are subscribed, they run in the order they were added and
				// share the same ref variable. Each one sees the value left by the previous one,
				// and the last one to assign it decides the result. A later handler can therefore
				// overturn an earlier refusal.
				FOnAuthenticationValidate(this, Authentications, ref Validate);
			}
			else
			{
				// With no handler, this throws instead of falling back to accepting or refusing.
				// The exception leaves the method here, so the dump line below is never written
				// for this case.
				throw new SBKMIPConstants.EElKMIPError("Authentication validation handler is not assigned. " +
					"Please handle the OnAuthenticationValidate event and implement proper " +
					"authentication validation code there.");
			}

			// Logging happens only after a handler has returned normally. If a handler throws, no
			// validation result is dumped.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNoDetails)
			{
                // Records the final value after all handlers have run, not each handler's
                // individual answer.
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPServer", "DoAuthenticationValidate", "Validate result: " + SBUtils.__Global.SBBoolToStr(Validate));
            }
		}

		/// <summary>
		/// Reject is left exactly as the caller passed it when no handler is subscribed. The
		/// caller's initial value is therefore the default decision. Chained handlers share the ref
		/// in the same way as the validation event, so the last assignment wins.
		/// </summary>
		protected internal override void DoRequest(int Operation, TElKMIPCredentialList Authentications, ref bool Reject)
		{
			if (FOnRequest != null)
				FOnRequest(this, Operation, Authentications, ref Reject);
		}

		/// <summary>
		/// Only forwards the response message. With no subscriber, nothing is done with it here.
		/// </summary>
		protected internal override void DoUndoResponeses(SBKMIPMessage.TElKMIPResponseMessage ResponseMessage)
		{
			if (FOnUndoResponeses != null)
				FOnUndoResponeses(this, ResponseMessage);
		}
		/// <summary>
		/// Paired with DoFinishProcess. This class only forwards both calls and keeps no state
		/// between them.
		/// </summary>
		protected internal override void DoStartProcess()
		{
			if (FOnStartProcess != null)
				FOnStartProcess(this);
		}

		/// <summary>
		/// Success is passed by value, so a handler can observe the outcome but cannot change it.
		/// </summary>
		protected internal override void DoFinishProcess(bool Success)
		{
			if (FOnFinishProcess != null)
				FOnFinishProcess(this, Success);
		}

		/// <summary>
		/// This and every operation method below follow the same rule. With no subscriber, Success
		/// keeps whatever value the caller supplied and the request is not touched. With chained
		/// subscribers, each one sees the Success left by the one before it, and the last
		/// assignment is what the caller gets back.
		/// </summary>
		protected internal override void DoCreateObject(SBKMIPOperations.TElKMIPCreateRequest Request, ref bool Success)
		{
			if (FOnCreateObject != null)
				FOnCreateObject(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject. Success is unchanged when no handler is
		/// subscribed.
		/// </summary>
		protected internal override void DoCreateKeyPair(SBKMIPOperations.TElKMIPCreateKeyPairRequest Request, ref bool Success)
		{
			if (FOnCreateKeyPair != null)
				FOnCreateKeyPair(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoRegisterObject(SBKMIPOperations.TElKMIPRegisterRequest Request, ref bool Success)
		{
			if (FOnRegisterObject != null)
				FOnRegisterObject(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoRekey(SBKMIPOperations.TElKMIPRekeyRequest Request, ref bool Success)
		{
			if (FOnRekey != null)
				FOnRekey(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoRekeyKeyPair(SBKMIPOperations.TElKMIPRekeyKeyPairRequest Request, ref bool Success)
		{
			if (FOnRekeyKeyPair != null)
				FOnRekeyKeyPair(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoDeriveKey(SBKMIPOperations.TElKMIPDeriveKeyRequest Request, ref bool Success)
		{
			if (FOnDeriveKey != null)
				FOnDeriveKey(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoCertify(SBKMIPOperations.TElKMIPCertifyRequest Request, ref bool Success)
		{
			if (FOnCertify != null)
				FOnCertify(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoReCertify(SBKMIPOperations.TElKMIPReCertifyRequest Request, ref bool Success)
		{
			if (FOnReCertify != null)
				FOnReCertify(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoLocate(SBKMIPOperations.TElKMIPLocateRequest Request, ref bool Success)
		{
			if (FOnLocate != null)
				FOnLocate(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoCheck(SBKMIPOperations.TElKMIPCheckRequest Request, ref bool Success)
		{
			if (FOnCheck != null)
				FOnCheck(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoGetObject(SBKMIPOperations.TElKMIPGetRequest Request, ref bool Success)
		{
			if (FOnGetObject != null)
				FOnGetObject(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoGetAttributes(SBKMIPOperations.TElKMIPGetAttributesRequest Request, ref bool Success)
		{
			if (FOnGetAttributes != null)
				FOnGetAttributes(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoGetAttributeList(SBKMIPOperations.TElKMIPGetAttributeListRequest Request, ref bool Success)
		{
			if (FOnGetAttributeList != null)
				FOnGetAttributeList(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoAddAttribute(SBKMIPOperations.TElKMIPAddAttributeRequest Request, ref bool Success)
		{
			if (FOnAddAttribute != null)
				FOnAddAttribute(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoModifyAttribute(SBKMIPOperations.TElKMIPModifyAttributeRequest Request, ref bool Success)
		{
			if (FOnModifyAttribute != null)
				FOnModifyAttribute(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoDeleteAttribute(SBKMIPOperations.TElKMIPDeleteAttributeRequest Request, ref bool Success)
		{
			if (FOnDeleteAttribute != null)
				FOnDeleteAttribute(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoObtainLease(SBKMIPOperations.TElKMIPObtainLeaseRequest Request, ref bool Success)
		{
			if (FOnObtainLease != null)
				FOnObtainLease(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoGetUsageAllocation(SBKMIPOperations.TElKMIPGetUsageAllocationRequest Request, ref bool Success)
		{
			if (FOnGetUsageAllocation != null)
				FOnGetUsageAllocation(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoActivateObject(SBKMIPOperations.TElKMIPActivateRequest Request, ref bool Success)
		{
			if (FOnActivateObject != null)
				FOnActivateObject(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoRevokeObject(SBKMIPOperations.TElKMIPRevokeRequest Request, ref bool Success)
		{
			if (FOnRevokeObject != null)
				FOnRevokeObject(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoDestroyObject(SBKMIPOperations.TElKMIPDestroyRequest Request, ref bool Success)
		{
			if (FOnDestroyObject != null)
				FOnDestroyObject(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoArchiveObject(SBKMIPOperations.TElKMIPArchiveRequest Request, ref bool Success)
		{
			if (FOnArchiveObject != null)
				FOnArchiveObject(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoRecoverObject(SBKMIPOperations.TElKMIPRecoverRequest Request, ref bool Success)
		{
			if (FOnRecoverObject != null)
				FOnRecoverObject(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoValidate(SBKMIPOperations.TElKMIPValidateRequest Request, ref bool Success)
		{
			if (FOnValidate != null)
				FOnValidate(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoQuery(SBKMIPOperations.TElKMIPQueryRequest Request, ref bool Success)
		{
			if (FOnQuery != null)
				FOnQuery(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoDiscoverVersions(SBKMIPOperations.TElKMIPDiscoverVersionsRequest Request, ref bool Success)
		{
			if (FOnDiscoverVersions != null)
				FOnDiscoverVersions(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoCancel(SBKMIPOperations.TElKMIPCancelRequest Request, ref bool Success)
		{
			if (FOnCancel != null)
				FOnCancel(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoPoll(SBKMIPOperations.TElKMIPPollRequest Request, ref bool Success)
		{
			if (FOnPoll != null)
				FOnPoll(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoEncrypt(SBKMIPOperations.TElKMIPEncryptRequest Request, ref bool Success)
		{
			if (FOnEncrypt != null)
				FOnEncrypt(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoDecrypt(SBKMIPOperations.TElKMIPDecryptRequest Request, ref bool Success)
		{
			if (FOnDecrypt != null)
				FOnDecrypt(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoSign(SBKMIPOperations.TElKMIPSignRequest Request, ref bool Success)
		{
			if (FOnSign != null)
				FOnSign(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoSignatureVerify(SBKMIPOperations.TElKMIPSignatureVerifyRequest Request, ref bool Success)
		{
			if (FOnSignatureVerify != null)
				FOnSignatureVerify(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoMAC(SBKMIPOperations.TElKMIPMACRequest Request, ref bool Success)
		{
			if (FOnMAC != null)
				FOnMAC(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoMACVerify(SBKMIPOperations.TElKMIPMACVerifyRequest Request, ref bool Success)
		{
			if (FOnMACVerify != null)
				FOnMACVerify(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoRNGRetrieve(SBKMIPOperations.TElKMIPRNGRetrieveRequest Request, ref bool Success)
		{
			if (FOnRNGRetrieve != null)
				FOnRNGRetrieve(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoRNGSeed(SBKMIPOperations.TElKMIPRNGSeedRequest Request, ref bool Success)
		{
			if (FOnRNGSeed != null)
				FOnRNGSeed(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoHash(SBKMIPOperations.TElKMIPHashRequest Request, ref bool Success)
		{
			if (FOnHash != null)
				FOnHash(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoCreateSplitKey(SBKMIPOperations.TElKMIPCreateSplitKeyRequest Request, ref bool Success)
		{
			if (FOnCreateSplitKey != null)
				FOnCreateSplitKey(this, Request, ref Success);
		}

		/// <summary>
		/// Same forwarding rule as DoCreateObject.
		/// </summary>
		protected internal override void DoJoinSplitKey(SBKMIPOperations.TElKMIPJoinSplitKeyRequest Request, ref bool Success)
		{
			if (FOnJoinSplitKey != null)
				FOnJoinSplitKey(this, Request, ref Success);
		}

		/// <summary>
		/// Construction is delegated entirely to the base class. All handler fields start as null,
		/// so authentication will throw until OnAuthenticationValidate is subscribed.
		/// </summary>
		public TElKMIPServer(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner)
        {
		}

		/// <summary>
		/// Same as the owner constructor but without an owner component. Handlers still start
		/// unassigned.
		/// </summary>
		public TElKMIPServer() : base()
        {
		}
    }
}
