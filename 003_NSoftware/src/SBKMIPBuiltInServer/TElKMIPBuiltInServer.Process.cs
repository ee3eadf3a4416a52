using System;

using SBDumper;
using SBUtils;
using SBRDN;
using SBCrypto;
using SBKMIPCommon;
using SBKMIPMessage;
using SBKMIPOperations;
using SBX509;
using SBMUID;
using SBPEMUtils;
using SBKMIP;
using SBASN1Tree;
using SBStrUtils;
using SBBlowfish;
using SBCustomCertStorage;
using SBCustomAttributes;
using SBBaseCustomAttributes;
using SBAES;
using SBKMIPSearch;
using SBConstants;
using SBCustomCryptoProvider;
using SBSHA2;
using SBVariantRecordset;
using SBSHA3;
using SBMAC;
using SBTwofish;
using SBStringUtilsLite;
using SBKMIPAttributes;
using SBXMLDefs;
using SBRSA;
using SBConvert;
using SBMD;
using SBPGPKeys;
using SBCryptoProvBuiltIn;
using SBPGPDefs;
using SBDSA;
using SBPGP;
using SBMD5;
using SBConverter;
using SBKMIPTemplates;
using SBDumpProvider;
using SBUniversalCertStorage;
using SBSHA;
using SBConstantsEx;
using SBPGPCommon;
using SBSHA1;
using System.Numerics;
using SBBaseClasses;
using SBCustomFSAdapter;
using SBKMIPServer;
using SBDiskFSAdapter;

namespace SBKMIPBuiltInServer
{
	/// <summary>
	/// This class is responsible for performing KMIP server-side operations.
	/// </summary>
	public partial class TElKMIPBuiltInServer : TElKMIPBaseServer
	{

		public
		TElKMIPBuiltInServer(SBBaseClasses.TSBComponentBase AOwner)
		{
			FDefaultFSAdapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
			// No custom adapter is set at construction; the disk adapter created above is the
			// default.
			FFileSystemAdapter = null;
			// The storage gets the same built-in crypto provider this server owns, so both are
			// freed together in Destroy.
			FStorage = new SBUniversalCertStorage.TElUniversalCertStorage();
			FCryptoProv = new SBCryptoProvBuiltIn.TElBuiltInCryptoProvider();
			FStorage.CryptoProvider = FCryptoProv;
			FSavingEncryptList =new SBKMIPBuiltInServer.TElKMIPSavingEncryptList();
			FSavingSignList = new SBKMIPBuiltInServer.TElKMIPSavingSignList();
			FSavingHashList = new SBKMIPBuiltInServer.TElKMIPSavingHashList();
			FCACertificate = null;
		}

		public
		TElKMIPBuiltInServer()
		 : this((SBBaseClasses.TSBComponentBase)(null))
		{
		}

		public override void Destroy()
		{
			// Each field is passed to FreeAndNil through an object temporary because the ref
			// parameter is typed object; the cast back stores the nulled value, so every field
			// ends up null. base.Destroy is called only after all owned objects are freed.
			object tmpObject = FDefaultFSAdapter;
			SBUtils.__Global.FreeAndNil(ref tmpObject);
			FDefaultFSAdapter = (SBCustomFSAdapter.TElCustomFileSystemAdapter)(tmpObject);
			tmpObject = FFileSystemAdapter;
			SBUtils.__Global.FreeAndNil(ref tmpObject);
			FFileSystemAdapter = (SBCustomFSAdapter.TElCustomFileSystemAdapter)(tmpObject);
			tmpObject = FStorage;
			SBUtils.__Global.FreeAndNil(ref tmpObject);
			FStorage = (SBUniversalCertStorage.TElUniversalCertStorage)(tmpObject);
			tmpObject = FSavingEncryptList;
			SBUtils.__Global.FreeAndNil(ref tmpObject);
			FSavingEncryptList = (SBKMIPBuiltInServer.TElKMIPSavingEncryptList)(tmpObject);
			tmpObject = FSavingSignList;
			SBUtils.__Global.FreeAndNil(ref tmpObject);
			FSavingSignList = (SBKMIPBuiltInServer.TElKMIPSavingSignList)(tmpObject);
			tmpObject = FSavingHashList;
			SBUtils.__Global.FreeAndNil(ref tmpObject);
			FSavingHashList = (SBKMIPBuiltInServer.TElKMIPSavingHashList)(tmpObject);
			tmpObject = FCACertificate;
			SBUtils.__Global.FreeAndNil(ref tmpObject);
			FCACertificate = (SBX509Ex.TElX509CertificateEx)(tmpObject);
			base.Destroy();
		}

		protected internal override void DoCreateSplitKey(TElKMIPCreateSplitKeyRequest RequestOperation, ref bool Success)
		{
			// Request details are only logged when a dumper is installed and its level is above
			// none; nothing here changes the outcome.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateSplitKey", "Execution of the request to generate a new split key and register all the splits as individual new Managed Cryptographic Objects");
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateSplitKey", "Object Type: " + SBStrUtils.__Global.IntToStr((int)(RequestOperation.ObjectType)));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateSplitKey", "UniqueIdentifier: " + RequestOperation.UniqueIdentifier);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateSplitKey", "Split Key Parts: " + SBStrUtils.__Global.IntToStr(RequestOperation.SplitKeyParts));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateSplitKey", "Split Key Threshold: " + SBStrUtils.__Global.IntToStr(RequestOperation.SplitKeyThreshold));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateSplitKey", "Split Key Method: " + SBStrUtils.__Global.IntToStr((int)(RequestOperation.SplitKeyMethod)));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateSplitKey", "Prime Field Size:");
				// PrimeFieldSize may be null, in which case a zero length is passed so the dump
				// writes no bytes.
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateSplitKey", RequestOperation.PrimeFieldSize, 0, (RequestOperation.PrimeFieldSize == null) ? 0 : (int)(((System.Array)(RequestOperation.PrimeFieldSize)).Length));
				if (RequestOperation.TemplateAttribute.Count > 0)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateSplitKey", "Template Attributes:");
					int i = 0;
					// Bounds of the do-while: stop is Count - 1, incremented to Count, so indices
					// 0 through Count - 1 are visited. The stop >= 0 guard keeps an empty list
					// from entering the body.
					int stop = (int)(RequestOperation.TemplateAttribute.Count) - 1;
					if (stop >= 0)
					{
						stop++;
						do
						{
							SBKMIPAttributes.__Global.DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateSplitKey", RequestOperation.TemplateAttribute[i]);
							i++;
						} while (i != stop);
					}
				}
				else
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateSplitKey", "Template Attributes: empty");
				}
			}
			// Split-key creation is not implemented: after the optional logging the request always
			// fails with result reason 5 and Success is false.
			Success = false;
			FailureResponse(RequestOperation.Operation, 5, "Operation not supported", null, null);
		}

		protected internal override void DoJoinSplitKey(TElKMIPJoinSplitKeyRequest RequestOperation, ref bool Success)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoJoinSplitKey", "Execution of the request to generate a new split key and register all the splits as individual new Managed Cryptographic Objects");
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoJoinSplitKey", "Object Type: " + SBStrUtils.__Global.IntToStr((int)(RequestOperation.ObjectType)));
				if (RequestOperation.UniqueIdentifiersCount > 0)
				{
					string tmpStr = "UniqueIdentifiers: ";
					// Loop stops one short of the last identifier so every entry but the last gets
					// a trailing ", " and the last is appended bare. With 3 ids, stop is 1 and
					// becomes 2 after the increment, giving "a, b, " then "c". With 1 id, stop is
					// -1, the loop is skipped and only the single id is written.
					int stop = (int)(RequestOperation.UniqueIdentifiersCount) - 2;
					int i = 0;
					if (stop >= 0)
					{
						stop++;
						do
						{
							tmpStr = tmpStr + RequestOperation[i] + ", ";
							i++;
						} while (i != stop);
					}
					tmpStr = tmpStr + RequestOperation[(int)(RequestOperation.UniqueIdentifiersCount - 1)];
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoJoinSplitKey", tmpStr);
				}
				else
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoJoinSplitKey", "UniqueIdentifiers: empty");
				}
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoJoinSplitKey", "Secret Data Type: " + SBStrUtils.__Global.IntToStr(RequestOperation.SecretDataType));
				if (RequestOperation.TemplateAttribute.Count > 0)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoJoinSplitKey", "Template Attributes:");
					int i = 0;
					int stop = (int)(RequestOperation.TemplateAttribute.Count) - 1;
					if (stop >= 0)
					{
						stop++;
						do
						{
							SBKMIPAttributes.__Global.DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoJoinSplitKey", RequestOperation.TemplateAttribute[i]);
							i++;
						} while (i != stop);
					}
				}
				else
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoJoinSplitKey", "Template Attributes: empty");
				}
			}
			// Joining split keys is likewise always rejected with reason 5, whatever the request
			// contains.
			Success = false;
			FailureResponse(RequestOperation.Operation, 5, "Operation not supported", null, null);
		}

		public
		void InitServer(long ConnectionId, string FileName, int MajorProtocolVersion, int MinorProtocolVersion, TElKMIPNonce Nonce = null)
		{
			// Base initialisation runs first; the per-connection fields and the three saving lists
			// are then reset so nothing from a previous connection carries into this one.
			base.InitServer(MajorProtocolVersion, MinorProtocolVersion, Nonce);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "InitServer", "FileName: " + FileName);
			}
			FConnectionId = ConnectionId;
			FFileName = FileName;
			FSavingEncryptList.Clear();
			FSavingSignList.Clear();
			FSavingHashList.Clear();
		}

		public override void Process(TElKMIPRequestMessage Request, ref TElKMIPResponseMessage Response)
		{
			base.Process(Request, ref Response);
		}

		public SBCustomFSAdapter.TElCustomFileSystemAdapter FileSystemAdapter
		{
			get
			{
				return FFileSystemAdapter;
			}

			set
			{
				SetFileSystemAdapter(value);
			}
		}

		public SBX509Ex.TElX509CertificateEx CACertificate
		{
			get
			{
				return FCACertificate;
			}

			set
			{
				SetCACertificate(value);
			}
		}

		public event TSBKMIPBuiltInAuthenticationValidateEvent OnAuthenticationValidate
		{
			add
			{
				// Handlers are chained with Delegate.Combine, so several subscribers may be
				// attached and each is removed individually.
				FOnAuthenticationValidate = (TSBKMIPBuiltInAuthenticationValidateEvent)(System.Delegate.Combine(FOnAuthenticationValidate, value));
			}

			remove
			{
				FOnAuthenticationValidate = (TSBKMIPBuiltInAuthenticationValidateEvent)(System.Delegate.Remove(FOnAuthenticationValidate, value));
			}
		}

		public event TSBKMIPBuiltInRequestEvent OnRequest
		{
			add
			{
				FOnRequest = (TSBKMIPBuiltInRequestEvent)(System.Delegate.Combine(FOnRequest, value));
			}

			remove
			{
				FOnRequest = (TSBKMIPBuiltInRequestEvent)(System.Delegate.Remove(FOnRequest, value));
			}
		}

		public event TSBKMIPBuiltInDestroyActionEvent OnDestroyAction
		{
			add
			{
				FOnDestroyAction = (TSBKMIPBuiltInDestroyActionEvent)(System.Delegate.Combine(FOnDestroyAction, value));
			}

			remove
			{
				FOnDestroyAction = (TSBKMIPBuiltInDestroyActionEvent)(System.Delegate.Remove(FOnDestroyAction, value));
			}
		}

		public event TSBKMIPBuiltInBeforeGenerateKeyEvent OnBeforeGenerateKey
		{
			add
			{
				FOnBeforeGenerateKey = (TSBKMIPBuiltInBeforeGenerateKeyEvent)(System.Delegate.Combine(FOnBeforeGenerateKey, value));
			}

			remove
			{
				FOnBeforeGenerateKey = (TSBKMIPBuiltInBeforeGenerateKeyEvent)(System.Delegate.Remove(FOnBeforeGenerateKey, value));
			}
		}

		public event TSBKMIPBuiltInBeforeGenerateCertificateEvent OnBeforeGenerateCertificate
		{
			add
			{
				FOnBeforeGenerateCertificate = (TSBKMIPBuiltInBeforeGenerateCertificateEvent)(System.Delegate.Combine(FOnBeforeGenerateCertificate, value));
			}

			remove
			{
				FOnBeforeGenerateCertificate = (TSBKMIPBuiltInBeforeGenerateCertificateEvent)(System.Delegate.Remove(FOnBeforeGenerateCertificate, value));
			}
		}

		public event TSBKMIPBuiltInAfterGenerateKeyEvent OnAfterGenerateKey
		{
			add
			{
				FOnAfterGenerateKey = (TSBKMIPBuiltInAfterGenerateKeyEvent)(System.Delegate.Combine(FOnAfterGenerateKey, value));
			}

			remove
			{
				FOnAfterGenerateKey = (TSBKMIPBuiltInAfterGenerateKeyEvent)(System.Delegate.Remove(FOnAfterGenerateKey, value));
			}
		}

		public event TSBKMIPBuiltInAfterGenerateCertificateEvent OnAfterGenerateCertificate
		{
			add
			{
				FOnAfterGenerateCertificate = (TSBKMIPBuiltInAfterGenerateCertificateEvent)(System.Delegate.Combine(FOnAfterGenerateCertificate, value));
			}

			remove
			{
				FOnAfterGenerateCertificate = (TSBKMIPBuiltInAfterGenerateCertificateEvent)(System.Delegate.Remove(FOnAfterGenerateCertificate, value));
			}
		}

		/// <summary>
		/// Tests a stored attribute value, given as raw bytes, against one search parameter,
		/// decoding the bytes according to SearchParam.DataType.
		/// </summary>
		public bool gsv(TElKMIPSearchParam SearchParam, byte[] Value)
		{
			bool result = false;
			int i;
			ushort Year;
			ushort Month;
			ushort Day;
			ushort MinYear;
			ushort MinMonth;
			ushort MinDay;
			ushort MaxYear;
			ushort MaxMonth;
			ushort MaxDay;
			ushort Hr;
			ushort Mins;
			ushort Secs;
			ushort MSecs;
			// Unrecognised DataType values fall through with result still false, so they never
			// match.
			switch (SearchParam.DataType) 
			{
				case 0:
					// The raw bytes are turned into a string before comparing, so the stored value
					// must hold the same byte sequence as the search text.
					result = SBStrUtils.__Global.StringEquals(SearchParam.StringValue, SBUtils.__Global.StringOfBytes(Value));
					break;
				case 1:
					i = GetIntegerValue(Value);
					// Count of 1 means exact equality with MinIntValue; any other count is treated
					// as an inclusive range, e.g. Min 10, Max 20 matches 10 and 20.
					if (SearchParam.Count == 1)
					{
						result = SearchParam.MinIntValue == i;
					}
					else
					{
						result = (SearchParam.MinIntValue) <= i && (i <= SearchParam.MaxIntValue);
					}
					break;
				case 2:
					SBStrUtils.__Global.DecodeDateTime(GetDateTimeValue(Value), out Year, out Month, out Day, out Hr, out Mins, out Secs, out MSecs);
					if (SearchParam.Count == 1)
					{
						// With a single value, the stored date must fall on the same calendar day;
						// hours, minutes, seconds and milliseconds play no part.
						SBStrUtils.__Global.DecodeDateTime(SearchParam.MinDateTimeValue, out MinYear, out MinMonth, out MinDay, out Hr, out Mins, out Secs, out MSecs);
						result = MinYear == Year && MinMonth == Month && MinDay == Day;
					}
					else
					{
						SBStrUtils.__Global.DecodeDateTime(SearchParam.MinDateTimeValue, out MinYear, out MinMonth, out MinDay, out Hr, out Mins, out Secs, out MSecs);
						SBStrUtils.__Global.DecodeDateTime(SearchParam.MaxDateTimeValue, out MaxYear, out MaxMonth, out MaxDay, out Hr, out Mins, out Secs, out MSecs);
						// Range match by calendar date only, inclusive at both ends: the day must
						// be on or after Min's day and on or before Max's day, compared year, then
						// month, then day. Times are decoded into scratch variables and ignored,
						// so 2020-05-01 23:59 still matches a Max of 2020-05-01 00:00.
						result = (MinYear < Year || (MinYear == Year && MinMonth < Month) || (MinYear == Year && MinMonth == Month && MinDay <= Day)) && (MaxYear > Year || (MaxYear == Year && MaxMonth > Month) || (MaxYear == Year && MaxMonth == Month && MaxDay >= Day));
					}
					break;
				case 3:
					result = SearchParam.BoolValue == GetBooleanValue(Value);
					break;
				case 4:
					result = SBUtils.__Global.CompareContent(SearchParam.ByteValue, Value);
					break;
			}
			return result;
		}
	}

}
