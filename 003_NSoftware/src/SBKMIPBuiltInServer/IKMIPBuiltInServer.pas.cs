/*
 * Keeps managed objects in a file-backed key storage and serves KMIP requests against it. The
 * storage file is opened, or created if missing, when a request starts, and at the finish it is
 * committed on success and then closed. Creation handles only symmetric keys: it validates the
 * template attributes, picks or generates a storage key ID, creates the key material, builds the
 * object's attributes including a lifecycle state derived from its dates, and saves them. Event
 * hooks let a host adjust key-generation parameters and observe generated keys and certificates,
 * and batch undo relabels successful results.
 */
using System;
using SBKMIPServer;
using SBKMIPAttributes;
using SBKMIPOperations;
using SBKMIPCommon;
using SBStrUtils;
using SBKMIPMessage;
using SBX509;
using SBPKCS10;
using SBX509Ex;
using SBSymmetricCrypto;
using SBPublicKeyCrypto;
using SBCryptoProv;
using SBUtils;
using SBDumper;
using SBUniversalCertStorage;
using SBRandom;
namespace SBKMIPBuiltInServer
{
	public partial class TElKMIPBuiltInServer : TElKMIPBaseServer
	{
		/// <summary>
		/// Every batch item whose ResultStatus is 0 (KMIP Success) becomes 3 (KMIP Operation
		/// Undone); items with any other status are left as they are.
		/// </summary>
		protected internal override void DoUndoResponeses(TElKMIPResponseMessage ResponseMessage)
		{
			int i;
			int StopValue;
			StopValue = ResponseMessage.BatchCount - 1;
			i = 0;
			// With BatchCount 0, StopValue is -1, so this guard skips the loop; otherwise the
			// increment makes StopValue an exclusive bound, and the do-while stops after index
			// BatchCount-1.
			if (i <= StopValue)
			{
				StopValue++;
				do
				{
					if (ResponseMessage[i].ResultStatus == 0)
					{
						ResponseMessage[i].ResultStatus = 3;
					}
					i++;
				} while (!(i == StopValue));
			}
		}

		/// <summary>
		/// Storage must be open before AutoStateChange runs, so it works against the loaded file;
		/// Created only chooses which debug message is written.
		/// </summary>
		protected internal override void DoStartProcess()
		{
			bool Created;
			TElKMIPBuiltInServer Self = this;
			Created = false;
			// The file check goes through the current file-system adapter, so Open is reached only
			// when FFileName already exists there; otherwise a new storage is created under that
			// name.
			if (Self.CurrentFSAdapter().FileExists(FFileName))
			{
				FStorage.Open(FFileName);
			}
			else
			{
				FStorage.CreateNew(true, FFileName);
				Created = true;
			}

			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
			{
				if (Created)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoStartProcess", "Create new storage");
				}
				else
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoStartProcess", "Open existing storage");
				}
			}

			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoStartProcess", "Calling of AutoStateChange");
			Self.AutoStateChange();
		}

		/// <summary>
		/// Close runs on every call, but Commit only when Success is true, so a failed request
		/// closes the storage without committing its changes, as the second log message says.
		/// </summary>
		protected internal override void DoFinishProcess(bool Success)
		{
			TElKMIPBuiltInServer Self = this;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
			{
				if (Success)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoFinishProcess", "Close storage with save changes");
				}
				else
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoFinishProcess", "Close storage without save changes");
				}
			}

			if (Success)
			{
				FStorage.Commit();
			}

			FStorage.Close();
		}

		/// <summary>
		/// The three values are passed by ref, so a handler can replace the algorithm, length and
		/// default curve; with no handler they come back unchanged.
		/// </summary>
		protected internal void DoBeforeGenerateKey(long ConnectionId, ref int KeyAlgorithm, ref int KeyLength, ref int DefaultECCurve)
		{
			if (FOnBeforeGenerateKey != null)
			{
				FOnBeforeGenerateKey(this, ConnectionId, ref KeyAlgorithm, ref KeyLength, ref DefaultECCurve);
			}
		}

		/// <summary>
		/// Gives a handler the certificate and its request before the certificate is generated;
		/// with no handler set, nothing happens.
		/// </summary>
		protected internal void DoBeforeGenerateCertificate(long ConnectionId, TElX509CertificateEx Cert, TElCertificateRequest CertificateRequest)
		{
			if (FOnBeforeGenerateCertificate != null)
			{
				FOnBeforeGenerateCertificate(this, ConnectionId, Cert, CertificateRequest);
			}
		}

		/// <summary>
		/// Reports a generated key with its unique identifier to the handler, if one is set.
		/// </summary>
		protected internal void DoAfterGenerateKey(long ConnectionId, string UniqueIdentifier, TElPublicKeyMaterial Key)
		{
			if (FOnAfterGenerateKey != null)
			{
				FOnAfterGenerateKey(this, ConnectionId, UniqueIdentifier, Key);
			}
		}

		protected internal void DoAfterGenerateCertificate(long ConnectionId, string UniqueIdentifier, TElX509Certificate Cert)
		{
			if (FOnAfterGenerateCertificate != null)
			{
				FOnAfterGenerateCertificate(this, ConnectionId, UniqueIdentifier, Cert);
			}
		}

		/// <summary>
		/// Success starts false and becomes true only after the attributes are saved and
		/// CreateObject is called. Every failure path sends a FailureResponse and returns, and the
		/// finally block frees CurrAttrs on each of those returns.
		/// </summary>
		protected internal override void DoCreateObject(TElKMIPCreateRequest RequestOperation, ref bool Success)
		{
			TElKMIPBuiltInServer Self = this;
			string UniqueIdentifier;
			TElKMIPAttribute Attr;
			TElKMIPTemplateAttribute CurrAttrs;
			int KMIPAlgorithm;
			int Algorithm;
			int KeyLength;
			DateTime CreationDate;
			DateTime ActivationDate;
			DateTime DeactivationDate;
			TElKMIPCryptographicParametersAttribute CP;
			byte[] KeyID;
			byte[] StorageKeyID;
			bool KeyIDWasEmpty;
			int RowIndex;
			int i;
			int StopValue;
			object Obj;
			// The request is dumped only when a dumper exists and its level is nonzero, so these
			// calls add no work otherwise.
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateObject", "Execution of the request to generate a new Managed Cryptographic Object");
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateObject", "Object Type: " + SBStrUtils.__Global.IntToStr(RequestOperation.ObjectType));
				if (RequestOperation.TemplateAttribute.Count > 0)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateObject", "Template Attributes:");
					StopValue = RequestOperation.TemplateAttribute.Count - 1;
					i = 0;
					if (i <= StopValue)
					{
						StopValue++;
						do
						{
							SBKMIPAttributes.__Global.DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateObject", RequestOperation.TemplateAttribute[i]);
							i++;
						} while (!(i == StopValue));
					}
				}
				else
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateObject", "Template Attributes: empty");
				}
			}

			Success = false;
			RowIndex = -1;
			// The duplicate-name check runs before CurrAttrs is allocated, so this early return
			// has nothing to free.
			if (!Self.CheckObjectNames(RequestOperation.TemplateAttribute))
			{
				Self.FailureResponse(RequestOperation.Operation, 7, "Object with the same Name attribute value already exists", RequestOperation.UniqueID, null);
				return;
			}

			CurrAttrs = new TElKMIPTemplateAttribute();
			try
			{
				// The usage mask is required and is the first attribute placed in CurrAttrs.
				Attr = RequestOperation.TemplateAttribute.GetItemByName("Cryptographic Usage Mask", 0);
				if (Attr != null)
				{
					CurrAttrs.Add(Attr);
				}
				else
				{
					Self.FailureResponse(RequestOperation.Operation, 1, "Cryptographic usage mask is not set", RequestOperation.UniqueID, null);
					return;
				}
				Attr = RequestOperation.TemplateAttribute.GetItemByName("Cryptographic Algorithm", 0);
				if (Attr != null)
				{
					KMIPAlgorithm = (Attr as TElKMIPCryptographicAlgorithmAttribute).Value;
				}
				else
				{
					Self.FailureResponse(RequestOperation.Operation, 1, "Cryptographic algorithm is not set", RequestOperation.UniqueID, null);
					return;
				}
				// A missing length becomes 0 and is passed by ref to the algorithm conversion
				// below, which can change it.
				Attr = RequestOperation.TemplateAttribute.GetItemByName("Cryptographic Length", 0);
				if (Attr != null)
				{
					KeyLength = (Attr as TElKMIPCryptographicLengthAttribute).Value;
				}
				else
				{
					KeyLength = 0;
				}
				UniqueIdentifier = Self.GenerateUniqueIdentifier("");
				CreationDate = SBUtils.__Global.DateTimeNow();
				Attr = RequestOperation.TemplateAttribute.GetItemByName("Activation Date", 0);
				if (Attr != null)
				{
					ActivationDate = (Attr as TElKMIPActivationDateAttribute).Value;
				}
				else
				{
					// A missing activation date equals the creation date, so it is not after
					// creation, and the state logic below makes the key Active.
					ActivationDate = CreationDate;
				}

				Attr = RequestOperation.TemplateAttribute.GetItemByName("Deactivation Date", 0);
				if (Attr != null)
				{
					DeactivationDate = (Attr as TElKMIPDeactivationDateAttribute).Value;
				}
				else
				{
					// An empty deactivation date means none is set, and no Deactivation Date
					// attribute is added later.
					DeactivationDate = SBUtils.__Global.EmptyDateTime();
				}
				KeyIDWasEmpty = false;
				KeyID = SBUtils.__Global.EmptyArray();
				// The first common attribute named by either SB_OBJPROP_ID or SB_KEYPROP_ID
				// supplies the requested storage key ID.
				StopValue = RequestOperation.TemplateAttribute.Count - 1;
				i = 0;
				if (i <= StopValue)
				{
					StopValue++;
					do
					{
						if ((RequestOperation.TemplateAttribute[i] as TElKMIPCommonAttribute) != null && (SBStrUtils.__Global.StringEquals((RequestOperation.TemplateAttribute[i] as TElKMIPCommonAttribute).Name, SBUtils.__Global.StringOfBytes((byte[])SBCryptoProv.__Global.SB_OBJPROP_ID)) || SBStrUtils.__Global.StringEquals((RequestOperation.TemplateAttribute[i] as TElKMIPCommonAttribute).Name, SBUtils.__Global.StringOfBytes((byte[])SBCryptoProv.__Global.SB_KEYPROP_ID))))
						{
							KeyID = SBUtils.__Global.BytesOfString((RequestOperation.TemplateAttribute[i] as TElKMIPCommonAttribute).Value);
							break;
						}
						i++;
					} while (!(i == StopValue));
				}
				// If no ID was supplied, random 10-character strings are drawn until neither
				// FindKey nor Find matches one. KeyIDWasEmpty records this so the chosen ID can be
				// written back as an attribute.
				if (((KeyID == null) ? 0 : KeyID.Length) == 0)
				{
					KeyIDWasEmpty = true;
					do
					{
						KeyID = SBUtils.__Global.BytesOfString(SBRandom.__Global.SBRndString(10));
					} while (!((FStorage.FindKey(KeyID) == -1) && (FStorage.Find(KeyID) == -1)));
				}
				// Only object type 2 (a KMIP Symmetric Key) goes on. Types 5, 7, 8 and 9 get
				// status 5, and any other type gets status 7.
				switch (RequestOperation.ObjectType)
				{
					case 2:
						break;
					case 5:
					case 7:
					case 8:
					case 9:
						Self.FailureResponse(RequestOperation.Operation, 5, "Operation not supported", RequestOperation.UniqueID, null);
						return;
					default:
						Self.FailureResponse(RequestOperation.Operation, 7, "Illegal object type", RequestOperation.UniqueID, null);
						return;
				}

				// A result of 32767 means the KMIP algorithm has no symmetric mapping. Any
				// exception from CreateKey becomes a status-10 failure carrying the exception
				// message.
				Algorithm = SBKMIPCommon.__Global.SymmetricKeyAlgorithmFromKMIP(KMIPAlgorithm, ref KeyLength);
				if (Algorithm != 32767)
				{
					try
					{
						RowIndex = FStorage.CreateKey(Algorithm, KeyLength, KeyID);
						// The ID is read back from the created row and cloned because storage may
						// keep a different ID from the one requested; the comparison below depends
						// on this copy.
						StorageKeyID = SBUtils.__Global.CloneArray(((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[RowIndex].KeyID);
					}
					catch (Exception E)
					{
						Self.FailureResponse(RequestOperation.Operation, 10, E.Message, RequestOperation.UniqueID, null);
						return;
					}
				}
				else
				{
					Self.FailureResponse(RequestOperation.Operation, 7, "Illegal algorithm for symmetric key", RequestOperation.UniqueID, null);
					return;
				}

				Self.CopyAttributes(RequestOperation.TemplateAttribute, CurrAttrs);
				CurrAttrs.AddUniqueIdentifier(UniqueIdentifier);
				CurrAttrs.AddObjectType(2);
				// The algorithm and length are taken from the stored key material, not from the
				// request, so the saved attributes describe the key that was actually created.
				CurrAttrs.AddCryptographicAlgorithm(SBKMIPCommon.__Global.KMIPSymmetricKeyAlgorithm((((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[RowIndex] as TElSymmetricKeyMaterial).Algorithm));
				CurrAttrs.AddCryptographicLength((((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[RowIndex] as TElSymmetricKeyMaterial).Bits);
				CurrAttrs.AddInitialDate(CreationDate);
				CurrAttrs.AddLastChangeDate(CreationDate);
				CurrAttrs.AddOriginalCreationDate(CreationDate);
				CurrAttrs.AddFresh(true);
				// State example with creation at 10:00: a deactivation at 09:00 is not after
				// creation, giving 3 (Deactivated); a deactivation at 12:00 with activation at
				// 11:00 gives 1 (Pre-Active); with no activation date, activation equals creation,
				// giving 2 (Active).
				if (!SBUtils.__Global.IsEmptyDateTime(ActivationDate))
				{
					CurrAttrs.AddActivationDate(ActivationDate);
				}
				if (!SBUtils.__Global.IsEmptyDateTime(DeactivationDate))
				{
					CurrAttrs.AddDeactivationDate(DeactivationDate);
					if (!SBUtils.__Global.DateTimeAfter(DeactivationDate, CreationDate))
					{
						CurrAttrs.AddState(3);
					}
					else if (!SBUtils.__Global.DateTimeAfter(ActivationDate, CreationDate))
					{
						CurrAttrs.AddState(2);
					}
					else
					{
						CurrAttrs.AddState(1);
					}
				}
				else if (!SBUtils.__Global.DateTimeAfter(ActivationDate, CreationDate))
				{
					CurrAttrs.AddState(2);
				}
				else
				{
					CurrAttrs.AddState(1);
				}

				// A generated ID is added as a new SB_OBJPROP_ID attribute. A supplied ID that
				// storage changed is overwritten in the first matching attribute, so the saved
				// attributes point to the real key.
				if (KeyIDWasEmpty)
				{
					CurrAttrs.AddCommonAttribute(SBUtils.__Global.StringOfBytes((byte[])SBCryptoProv.__Global.SB_OBJPROP_ID), SBUtils.__Global.StringOfBytes(StorageKeyID));
				}
				else if (!SBUtils.__Global.CompareMem(KeyID, StorageKeyID))
				{
					StopValue = CurrAttrs.Count - 1;
					i = 0;
					if (i <= StopValue)
					{
						StopValue++;
						do
						{
							if ((CurrAttrs[i] as TElKMIPCommonAttribute) != null && (SBStrUtils.__Global.StringEquals((CurrAttrs[i] as TElKMIPCommonAttribute).Name, SBUtils.__Global.StringOfBytes((byte[])SBCryptoProv.__Global.SB_OBJPROP_ID)) || SBStrUtils.__Global.StringEquals((CurrAttrs[i] as TElKMIPCommonAttribute).Name, SBUtils.__Global.StringOfBytes((byte[])SBCryptoProv.__Global.SB_KEYPROP_ID))))
							{
								(CurrAttrs[i] as TElKMIPCommonAttribute).Value = SBUtils.__Global.StringOfBytes(StorageKeyID);
								break;
							}
							i++;
						} while (!(i == StopValue));
					}
				}
				// An existing Cryptographic Parameters attribute has its algorithm overwritten
				// with the stored key's algorithm; if there is none, one is built with that
				// algorithm and added.
				Attr = CurrAttrs.GetItemByName("Cryptographic Parameters", 0);
				if (Attr != null)
				{
					(Attr as TElKMIPCryptographicParametersAttribute).CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPSymmetricKeyAlgorithm((((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[RowIndex] as TElSymmetricKeyMaterial).Algorithm);
				}
				else
				{
					CP = new TElKMIPCryptographicParametersAttribute();
					try
					{
						CP.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPSymmetricKeyAlgorithm((((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[RowIndex] as TElSymmetricKeyMaterial).Algorithm);
						CurrAttrs.Add(CP);
					}
					finally
					{
						Obj = CP;
						SBUtils.__Global.FreeAndNil(ref Obj);
						CP = null;
					}
				}

				// The attributes are saved for the new storage row first, and the object response
				// is built only if saving succeeds; otherwise the result is status 256 and Success
				// stays false.
				if (Self.SaveAtributes(1, RowIndex, CurrAttrs))
				{
					Self.CreateObject(0, RequestOperation.ObjectType, UniqueIdentifier, CurrAttrs, RequestOperation.UniqueID, null, null);
					Success = true;
				}
				else
				{
					Self.FailureResponse(RequestOperation.Operation, 256, "Error saving data", RequestOperation.UniqueID, null);
				}
			}
			finally
			{
				Obj = CurrAttrs;
				SBUtils.__Global.FreeAndNil(ref Obj);
				CurrAttrs = null;
			}
		}
	} // Class
} // Namespace
