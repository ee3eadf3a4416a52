/*
 * Lets crypto-provider code run KMIP key-management operations as single blocking calls on one
 * session. Each public method calls InitRequest to open a batch on FClient, queues one or more
 * operations, and calls SendRequest. SendRequest encodes the batch with FEncoder and passes it to
 * FTransport. The transport's reply is decoded in DoGetResponse and handed back to FClient, which
 * raises a completion event for each operation. The Do...Completed handlers copy results into
 * session fields or set FErrorMessage. The public method then reads those fields, or throws
 * EElKMIPCryptoProviderError when FErrorMessage is non-empty. Because all results pass through
 * shared fields, a session carries one request at a time.
 */
using System;
using System.IO;

using SBConstants;
using SBCryptoProv;
using SBKMIPCommon;
using SBKMIPClient;
using SBKMIPOperations;
using SBKMIPAttributes;
using SBKMIPMessage;
using SBKMIPMessageEncoding;
using SBKMIPMessageXMLEncoding;
using SBKMIPMessageJSONEncoding;
using SBKMIPEncodingCommon;
using SBKMIPTransports;
using SBKMIPConstants;
using TSBKMIPObjectType = SBKMIPClient.TSBKMIPObjectType;
using SBStrUtils;
using SBUtils;
using SBStringList;
using SBLists;
using SBTypes;
using SBDumper;
using SBBaseClasses;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBConstants.__Global;
using static SBCryptoProv.__Global;

namespace SBCryptoProvKMIP
{
	/// <exclude/>
	[PopulateAsyncMethods(true)]
	public partial class TElKMIPSession : TSBDisposableBase
	{
		/// <summary>
		/// SetEncoderType keeps the encoder type and the encoder instance in step. The encoder
		/// serializes outgoing node trees in SendRequest and parses replies in DoGetResponse.
		/// </summary>
		TSBKMIPCryptoEncoderType FEncoderType;
		TElKMIPEncoder FEncoder;
		TSBKMIPCryptoTransportType FTransportType;
		/// <summary>
		/// The transport is created in the constructor and rebuilt by SetTransportType. Its
		/// OnGetResponse is always wired to DoGetResponse. Server host and port are stored on the
		/// transport, not in the session.
		/// </summary>
		TElKMIPTransport FTransport;
		/// <summary>
		/// Builds request batches. It dispatches parsed responses to the handlers that the
		/// constructor subscribes, one handler per operation type.
		/// </summary>
		TElKMIPClient FClient;
		/// <summary>
		/// Passed to every InitRequest call, so a change takes effect with the next request. The
		/// constructor sets the defaults to 1 and 3.
		/// </summary>
		int FMajorProtocolVersion;
		int FMinorProtocolVersion;
		/// <summary>
		/// When non-empty, InitRequest attaches a password credential to every batch. The
		/// constructor default is non-empty, so credentials are sent unless UserName is cleared.
		/// </summary>
		string FUserName;
		string FPassword;
		/// <summary>
		/// Set by create, register and locate responses; locate stores its first match here.
		/// FPublicUniqueIdentifier is set only by a key-pair create.
		/// </summary>
		string FUniqueIdentifier;
		string FPublicUniqueIdentifier;
		/// <summary>
		/// Holds the full result of the last successful Locate. RefreshObjectList walks it to fetch
		/// attributes for each object.
		/// </summary>
		string[] FUniqueIdentifiers;
		/// <summary>
		/// SendRequest clears this at the start of each round trip. Exceptions and non-success
		/// response statuses write into it, and the public methods treat a non-empty value as
		/// failure.
		/// </summary>
		string FErrorMessage;
		/// <summary>
		/// Cached query results. SetServerHost and SetServerPort empty them on a change, so the
		/// next ReadSupportedObjects or ReadSupportedOperations call re-queries the server.
		/// </summary>
		int[] FSupportedObjects;
		int[] FSupportedOperations;
		/// <summary>
		/// Attribute names from the last GetAttributeList response. AddEditAttribute uses them to
		/// choose between adding and modifying an attribute.
		/// </summary>
		string[] FAttributeList;
		/// <summary>
		/// Output of the last encrypt, decrypt, sign, verify, hash, MAC or random-retrieve
		/// response. Handlers replace the arrays with clones rather than writing into them, so
		/// arrays already returned to callers stay unchanged.
		/// </summary>
		byte[] FCorrelationValue;
		byte[] FData;
		/// <summary>
		/// DoSignatureVerifyCompleted maps the verify outcome to 0..3; Verify presets it to 3
		/// before sending.
		/// </summary>
		int FVerifyResult;
		/// <summary>
		/// A session-owned copy of the last fetched object. DoGetCompleted frees it on every Get
		/// response, and Destroy frees it too. The instance returned by ReadKey or ReadObject is
		/// therefore freed by the next Get on this session.
		/// </summary>
		TElKMIPObject FKMIPObject;
		/// <summary>
		/// A copy of the first attribute of the last GetAttributes response, kept only while
		/// FIsSaveAttribute is true.
		/// </summary>
		TElKMIPAttribute FKMIPAttribute;
		/// <summary>
		/// Key-container contexts that GetAttributes responses append while FIsSaveAttribute is
		/// false. RefreshObjectList clears the list before a new scan.
		/// </summary>
		ArrayList FAttributes;
		/// <summary>
		/// Callers set this before queuing GetAttributes. True keeps one attribute in
		/// FKMIPAttribute; false builds a summary context for each object in FAttributes.
		/// </summary>
		bool FIsSaveAttribute;

		/// <summary>
		/// SBUtils.FreeAndNil takes an object by reference. This routes a typed reference through a
		/// temporary and writes the result back, so the caller's field or local is updated.
		/// </summary>
		private static void FreeAndNil<T>(ref T Obj) where T : class
		{
			object Temp = Obj;
			SBUtils.__Global.FreeAndNil(ref Temp);
			Obj = (T)Temp;
		}

		/// <summary>
		/// Opens a new batch at the session's protocol version. When a user name is set, it adds a
		/// password credential and frees that credential object right after AddAuthentication.
		/// </summary>
		private void InitRequest()
		{
			FClient.InitRequest(FMajorProtocolVersion, FMinorProtocolVersion
				, false, false, 2, false);
			if (!StringIsEmpty(FUserName))
			{
				TElKMIPPasswordCredential Credential = new TElKMIPPasswordCredential(FUserName,
					FPassword);
				try
				{
					FClient.AddAuthentication(Credential);
				}
				finally
				{
					FreeAndNil(ref Credential);
				}
			}				
		}

		/// <summary>
		/// Completes the pending batch into a request message, converts it to a node tree, encodes
		/// it into a memory stream and hands the stream to the transport. Replies come back through
		/// OnGetResponse into DoGetResponse and then the completion handlers. Callers read results
		/// right after this returns, so they rely on the reply having been processed by then.
		/// Exceptions are caught and turned into FErrorMessage, so failures show up only there and
		/// this method does not throw for them.
		/// </summary>
		private void SendRequest()
		{
			FErrorMessage = "";
			TElKMIPRequestMessage Request = null;
			TElKMIPNode RootNode = null;
			MemoryStream Stream = null;
			try
			{
				Request = new TElKMIPRequestMessage();
				RootNode = new TElKMIPNode();
				Stream = new MemoryStream();
				// CompleteRequest fills the request message by reference with every operation
				// queued since InitRequest.
				FClient.CompleteRequest(ref Request);
				Request.SaveToNode(RootNode);
				FEncoder.Encode(RootNode, Stream);
				FTransport.PerformRequest(Stream);
			}
			catch (Exception E)
			{
				// Logs only when a dumper exists and its level is above ddlNone; the error message
				// is recorded either way.
				if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
				{
					SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlError, "", "KMIPClient", "SBCryptoProvKMIP", "TElKMIPSession", "SendRequest", E);
				}
				FErrorMessage = E.Message;
			}
			finally
			{
				// The request, node tree and stream are freed whether the send succeeded or
				// failed.
				FreeAndNil(ref Request);
				FreeAndNil(ref RootNode);
				FreeAndNil(ref Stream);
			}
		}

		/// <summary>
		/// Encodes the value as four bytes through a uint cast. Negative values keep their bit
		/// pattern; for example, -1 becomes the four bytes FF FF FF FF.
		/// </summary>
		private byte[] SetIntegerValue(int Value)
		{
			byte[] Result = GetBytes32((uint)Value);
			return Result;
		}

		/// <summary>
		/// Stores the time as a 64-bit Unix time. GetDateTimeValue reverses this with a big-endian
		/// 64-bit read.
		/// </summary>
		private byte[] SetDateTimeValue(DateTime Value)
		{
			byte[] Result = GetBytes64(DateTimeToUnixTime(Value));
			return Result;
		}

		/// <summary>
		/// Accepts exactly 8 bytes. Null, empty or any other length throws EElKMIPError, which
		/// AttributeFromByteArray turns into a null attribute.
		/// </summary>
		private DateTime GetDateTimeValue(byte[] Value)
		{
			DateTime Result;
			if ((Value != null ? Value.Length : 0) == 8)
			{
				Result = UnixTimeToDateTime(GetInt64BEFromByteArray(Value, 0));
			}
			else
			{
				throw new EElKMIPError("Invalid DateTime value");
			}
			return Result;
		}

		/// <summary>
		/// Encodes a boolean as a single byte, 1 for true and 0 for false.
		/// </summary>
		private byte[] SetBooleanValue(bool Value)
		{
			byte[] Result;
			if (Value)
			{
				Result = BytesOfString("\x1");
			}
			else
			{
				Result = BytesOfString("\x0");
			}
			return Result;
		}

		/// <summary>
		/// True only for exactly the single byte 1. For example, {0x02}, {0x01, 0x00}, empty and
		/// null all read as false.
		/// </summary>
		private bool GetBooleanValue(byte[] Value)
		{
			bool Result;
			if (CompareContent(Value, BytesOfString("\x1")))
			{
				Result = true;
			}
			else
			{
				Result = false;
			}
			return Result;
		}

		/// <summary>
		/// Converts an attribute to the byte form used by GetAttributeValue. Simple attribute kinds
		/// map directly to string, integer, time or boolean bytes. Any other attribute class is
		/// saved to a node and TTLV-encoded, whatever the session's encoder type.
		/// AttributeFromByteArray decodes that same form.
		/// </summary>
		private byte[] AttributeValueAsByteArray(TElKMIPAttribute Attribute)
		{
			byte[] Result = null;
			if (Attribute is TElKMIPStringAttribute)
			{
				Result = BytesOfString(((TElKMIPStringAttribute)Attribute).Value);
			}
			else if (Attribute is TElKMIPIntegerAttribute)
			{
				Result = SetIntegerValue(((TElKMIPIntegerAttribute)Attribute).Value);
			}
			else if (Attribute is TElKMIPDateTimeAttribute)
			{
				Result = SetDateTimeValue(((TElKMIPDateTimeAttribute)Attribute).Value);
			}
			else if (Attribute is TElKMIPBooleanAttribute)
			{
				Result = SetBooleanValue(((TElKMIPBooleanAttribute)Attribute).Value);
			}
			else if (Attribute is TElKMIPCommonAttribute)
			{
				Result = BytesOfString(((TElKMIPCommonAttribute)Attribute).Value);
			}
			else
			{
				TElKMIPNode Node = null;
				TElKMIPTTLVEncoder Encoder = null;
				try
				{
					Node = new TElKMIPNode();
					Encoder = new TElKMIPTTLVEncoder();
					Attribute.SaveToNode(Node, false);
					Encoder.Encode(Node, ref Result);
				}
				finally
				{
					FreeAndNil(ref Node);
					FreeAndNil(ref Encoder);
				}
			}
			return Result;
		}

		/// <summary>
		/// The inverse of AttributeValueAsByteArray. The factory creates the attribute class
		/// registered for Name, and the bytes are parsed according to that class. A null or empty
		/// value returns null without creating anything. Any exception while parsing, such as a
		/// time value that is not 8 bytes, frees the new attribute and returns null.
		/// AddEditAttribute reports a null result as "Unsupported attribute".
		/// </summary>
		private TElKMIPAttribute AttributeFromByteArray(string Name, byte[] Value, int Index = 0)
		{
			TElKMIPAttribute Result;
			if ((Value != null ? Value.Length : 0) == 0)
			{
				Result = null;
				return Result;
			}
			TElKMIPAttributeFactory Factory = null;
			try
			{
				Factory = new TElKMIPAttributeFactory();
				Result = Factory.CreateInstance(Name);
				try
				{
					// The type checks run in the same order as in AttributeValueAsByteArray, so
					// both directions pick the same encoding for a given class.
					if (Result is TElKMIPStringAttribute)
					{
						((TElKMIPStringAttribute)Result).Value = StringOfBytes(Value);
					}
					else if (Result is TElKMIPIntegerAttribute)
					{
						((TElKMIPIntegerAttribute)Result).Value = GetIntegerValue(Value);
					}
					else if (Result is TElKMIPDateTimeAttribute)
					{
						((TElKMIPDateTimeAttribute)Result).Value = GetDateTimeValue(Value);
					}
					else if (Result is TElKMIPBooleanAttribute)
					{
						((TElKMIPBooleanAttribute)Result).Value = GetBooleanValue(Value);
					}
					else if (Result is TElKMIPCommonAttribute)
					{
						((TElKMIPCommonAttribute)Result).Value = StringOfBytes(Value);
					}
					else
					{
						TElKMIPNode Node = null;
						TElKMIPTTLVEncoder Encoder = null;
						try
						{
							Node = new TElKMIPNode();
							Encoder = new TElKMIPTTLVEncoder();
							// Structured attributes arrive as the TTLV bytes that
							// AttributeValueAsByteArray produces, so a value read by
							// GetAttributeValue can be written back unchanged.
							Encoder.Decode(Value, Node);
							Result.LoadFromNode(Node);
						}
						finally
						{
							FreeAndNil(ref Node);
							FreeAndNil(ref Encoder);
						}
					}
					// The index is set after the value, so the default index of 0 also applies to
					// structured attributes.
					Result.Index = Index;
				}
				catch (Exception)
				{
					// The exception is swallowed; the caller only sees a null result.
					FreeAndNil(ref Result);
				}
			}
			finally
			{
				FreeAndNil(ref Factory);
			}
			return Result;
		}

		/// <summary>
		/// Turns the transport's raw reply into a response message and lets FClient raise the
		/// completion events. The stream is rewound first because its position may sit at the end
		/// after being filled. Any decoding or processing exception goes to FErrorMessage. The
		/// response message is freed afterwards, which is why handlers copy or clone anything they
		/// keep.
		/// </summary>
		private void DoGetResponse(object Sender, Stream Response)
		{
			TElKMIPResponseMessage Result = null;
			TElKMIPNode Node = null;
			try
			{
				Result = new TElKMIPResponseMessage();
				Node = new TElKMIPNode();
				Response.Position = 0;
				FEncoder.Decode(Response, Node);
				Result.LoadFromNode(Node, true);
				FClient.ProcessResponse(Result);
			}
			catch (Exception E)
			{
				if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
				{
					SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlError, "", "KMIPClient", "SBCryptoProvKMIP", "TElKMIPSession", "DoGetResponse", E);
				}
				FErrorMessage = E.Message;
			}
			finally
			{
				FreeAndNil(ref Result);
				FreeAndNil(ref Node);
			}
		}

		/// <summary>
		/// Each query asks for a single function, so only one of the two counts is non-zero. The
		/// &gt; 0 guards mean that a query for object types leaves the cached operation list
		/// untouched, and the reverse.
		/// </summary>
		private void DoQueryCompleted(object Sender, TElKMIPQueryResponse Response)
		{
			if (Response.ResultStatus == (int)TSBKMIPResult.rsOperationSuccess)
			{
				if (Response.ObjectTypeCount > 0)
				{
					SetLength(ref FSupportedObjects, Response.ObjectTypeCount);
					for (var I = 0; I < Response.ObjectTypeCount; I++)
					{
						FSupportedObjects[I] = Response.get_ObjectTypes(I);
					}
				}
				if (Response.OperationCount > 0)
				{
					SetLength(ref FSupportedOperations, Response.OperationCount);
					for (var I = 0; I < Response.OperationCount; I++)
					{
						FSupportedOperations[I] = Response[I];
					}
				}
			}
			else
			{
				FErrorMessage = Response.ResultMessage;
			}
		}

		/// <summary>
		/// Reports a failure for the whole message; the caller sees it through FErrorMessage.
		/// </summary>
		private void DoMessageFailed(object Sender, TElKMIPMessageFailedResponse Response)
		{
			FErrorMessage = Response.ResultMessage;
		}

		/// <summary>
		/// On success stores the new object's identifier for CreateKey.
		/// </summary>
		private void DoCreateObjectCompleted(object Sender, TElKMIPCreateResponse Response)
		{
			if (Response.ResultStatus == (int)TSBKMIPResult.rsOperationSuccess)
			{
				FUniqueIdentifier = Response.UniqueIdentifier;
			}
			else
			{
				FErrorMessage = Response.ResultMessage;
			}
		}

		/// <summary>
		/// Stores both identifiers of a new pair; the private key's identifier goes into
		/// FUniqueIdentifier.
		/// </summary>
		private void DoCreateKeyPairCompleted(object Sender, TElKMIPCreateKeyPairResponse Response)
		{
			if (Response.ResultStatus == (int)TSBKMIPResult.rsOperationSuccess)
			{
				FUniqueIdentifier = Response.PrivateKeyUniqueIdentifier;
				FPublicUniqueIdentifier = Response.PublicKeyUniqueIdentifier;
			}
			else
			{
				FErrorMessage = Response.ResultMessage;
			}
		}

		private void DoRegisterObjectCompleted(object Sender, TElKMIPRegisterResponse Response)
		{
			if (Response.ResultStatus == (int)TSBKMIPResult.rsOperationSuccess)
			{
				FUniqueIdentifier = Response.UniqueIdentifier;
			}
			else
			{
				FErrorMessage = Response.ResultMessage;
			}
		}

		/// <summary>
		/// The previous object is freed first, even when the new Get fails, so FKMIPObject is null
		/// after a failed Get. On success the factory creates an instance of the returned object's
		/// class and Assign copies into it. The copy is needed because DoGetResponse frees the
		/// response after processing.
		/// </summary>
		private void DoGetCompleted(object Sender, TElKMIPGetResponse Response)
		{
			TElKMIPObjectFactory Factory;

			if (FKMIPObject != null)
			{
				FreeAndNil(ref FKMIPObject);
			}
			if (Response.ResultStatus == (int)TSBKMIPResult.rsOperationSuccess)
			{
				Factory = new TElKMIPObjectFactory();
				try
				{
					FKMIPObject = Factory.CreateInstance(Response.ReturnedObject);
					FKMIPObject.Assign(Response.ReturnedObject);
				}
				catch (Exception E)
				{
					if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
					{
						SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlError, "", "KMIPClient", "SBCryptoProvKMIP", "TElKMIPSession", "DoGetCompleted", E);
					}
					FErrorMessage = E.Message;
				}
				finally
				{
					FreeAndNil(ref Factory);
				}
			}
			else
			{
				FErrorMessage = Response.ResultMessage;
			}
		}

		/// <summary>
		/// The arrays are cloned so they outlive the response message. The correlation value links
		/// later update and final calls to this operation.
		/// </summary>
		private void DoEncryptCompleted(object Sender, TElKMIPEncryptResponse Response)
		{
			if (Response.ResultStatus == (int)TSBKMIPResult.rsOperationSuccess)
			{
				FCorrelationValue = CloneArray(Response.CorrelationValue);
				FData = CloneArray(Response.Data);
			}
			else
			{
				FErrorMessage = Response.ResultMessage;
			}
		}

		private void DoDecryptCompleted(object Sender, TElKMIPDecryptResponse Response)
		{
			if (Response.ResultStatus == (int)TSBKMIPResult.rsOperationSuccess)
			{
				FCorrelationValue = CloneArray(Response.CorrelationValue);
				FData = CloneArray(Response.Data);
			}
			else
			{
				FErrorMessage = Response.ResultMessage;
			}
		}

		private void DoSignCompleted(object Sender, TElKMIPSignResponse Response)
		{
			if (Response.ResultStatus == (int)TSBKMIPResult.rsOperationSuccess)
			{
				FCorrelationValue = CloneArray(Response.CorrelationValue);
				FData = CloneArray(Response.SignatureData);
			}
			else
			{
				FErrorMessage = Response.ResultMessage;
			}
		}

		/// <summary>
		/// Maps the outcome to FVerifyResult. A valid indicator gives 0, an invalid indicator gives
		/// 1 and any other indicator gives 3. On a failed status, reason rrSignatureInvalid gives 2
		/// and any other reason gives 3.
		/// </summary>
		private void DoSignatureVerifyCompleted(object Sender, TElKMIPSignatureVerifyResponse Response)
		{
			if (Response.ResultStatus == (int)TSBKMIPResult.rsOperationSuccess)
			{
				FCorrelationValue = CloneArray(Response.CorrelationValue);
                FData = CloneArray(Response.Data);
                switch (Response.ValidityIndicator)
                {
                    case SBKMIPConstants.__Global.SB_KMIP_VALIDITY_INDICATOR_VALID:
                        FVerifyResult = 0;
                        break;
                    case SBKMIPConstants.__Global.SB_KMIP_VALIDITY_INDICATOR_INVALID:
                        FVerifyResult = 1;
                        break;
                    default:
                        FVerifyResult = 3;
                        break;
                }
			}
			else
			{
				FErrorMessage = Response.ResultMessage;
				// A failed status also sets FErrorMessage; Verify returns FVerifyResult without
				// throwing.
				if (Response.ResultReason == (int)TSBKMIPReason.rrSignatureInvalid)
				{
					FVerifyResult = 2;
				}
				else
				{
					FVerifyResult = 3;
				}
			}
		}

		/// <summary>
		/// Destroy returns no data, so only failures are recorded.
		/// </summary>
		private void DoDestroyCompleted(object Sender, TElKMIPDestroyResponse Response)
		{
			if (Response.ResultStatus != (int)TSBKMIPResult.rsOperationSuccess)
			{
				FErrorMessage = Response.ResultMessage;
			}
		}

		/// <summary>
		/// The list is resized to the reported count, so a zero count leaves it empty.
		/// AddEditAttribute then adds rather than modifies.
		/// </summary>
		private void DoGetAttributeListCompleted(object Sender, TElKMIPGetAttributeListResponse Response)
		{
			if (Response.ResultStatus == (int)TSBKMIPResult.rsOperationSuccess)
			{
				SetLength(ref FAttributeList, Response.AttributeNamesCount);
				for (var I = 0; I < Response.AttributeNamesCount; I++)
				{
					FAttributeList[I] = Response[I];
				}
			}
			else
			{
				FErrorMessage = Response.ResultMessage;
			}
		}

		/// <summary>
		/// Runs in one of two modes chosen by FIsSaveAttribute. With the flag set, it keeps a copy
		/// of the first returned attribute for GetAttributeValue and GetKeyAlgorithm. Without it,
		/// it condenses the response into one key-container context appended to FAttributes, which
		/// RefreshObjectList uses.
		/// </summary>
		private void DoGetAttributesCompleted(object Sender, TElKMIPGetAttributesResponse Response)
		{
			// Freed on every GetAttributes response, so a response with no attributes leaves this
			// null and GetAttributeValue falls back to its default.
			if (FKMIPAttribute != null)
			{
				FreeAndNil(ref FKMIPAttribute);
			}
			if (Response.ResultStatus == (int)TSBKMIPResult.rsOperationSuccess)
			{
				// A successful response with zero attributes adds no context in summary mode.
				if (Response.Attributes.Count > 0)
				{
					if (FIsSaveAttribute)
					{
						TElKMIPAttributeFactory Factory = new TElKMIPAttributeFactory();
						try
						{
							// Only the first attribute is kept. It is copied through the factory
							// because the response is freed afterwards.
							FKMIPAttribute = Factory.CreateInstance(Response.Attributes[0]);
							FKMIPAttribute.Assign(Response.Attributes[0]);
						}
						finally
						{
							FreeAndNil(ref Factory);
						}						
					}
					else
					{
						// Object type stays cotUnknown when no Object Type attribute comes back.
						// KeyID stays null, and Subject and Issuer stay empty arrays, when their
						// attributes are absent.
						TSBKMIPCryptoObjectType ObjectType = TSBKMIPCryptoObjectType.cotUnknown;
						byte[] KeyID = null;
						byte[] Subject = EmptyArray(), Issuer = EmptyArray();
						TElStringList Links = new TElStringList();
						try
						{
							for (var I = 0; I < Response.Attributes.Count; I++)
							{
								// Certificate, public-key, private-key and symmetric-key types map
								// to their own values; any other KMIP object type becomes cotData.
								if (Response.Attributes[I] is TElKMIPObjectTypeAttribute)
								{
									switch (((TElKMIPObjectTypeAttribute)Response.Attributes[I]).Value)
									{
										case (int)TSBKMIPObjectType.otCertificate:
											ObjectType = TSBKMIPCryptoObjectType.cotCert;
											break;
										case (int)TSBKMIPObjectType.otPublicKey:
											ObjectType = TSBKMIPCryptoObjectType.cotPubKey;
											break;
										case (int)TSBKMIPObjectType.otPrivateKey:
											ObjectType = TSBKMIPCryptoObjectType.cotPrivKey;
											break;
										case (int)TSBKMIPObjectType.otSymmetricKey:
											ObjectType = TSBKMIPCryptoObjectType.cotSymKey;
											break;
										default:
											ObjectType = TSBKMIPCryptoObjectType.cotData;
											break;
									}
								}
								// A common attribute whose name matches the SB_KEYPROP_ID string
								// supplies the key ID, the same attribute that RegisterObject
								// writes from ObjId. Later matches overwrite earlier ones.
								if ((Response.Attributes[I] is TElKMIPCommonAttribute) &&
									StringEquals(((TElKMIPCommonAttribute)Response.Attributes[I]).Name, StringOfBytes(SB_KEYPROP_ID)))
								{
									KeyID = CloneArray(BytesOfString(((TElKMIPCommonAttribute)Response.Attributes[I]).Value));
								}
								if (Response.Attributes[I] is TElKMIPX509CertificateSubjectAttribute)
								{
									Subject = CloneArray(((TElKMIPX509CertificateSubjectAttribute)Response.Attributes[I]).SubjectDistinguishedName);
								}
								if (Response.Attributes[I] is TElKMIPX509CertificateIssuerAttribute)
								{
									Issuer = CloneArray(((TElKMIPX509CertificateIssuerAttribute)Response.Attributes[I]).IssuerDistinguishedName);
								}
								if (Response.Attributes[I] is TElKMIPLinkAttribute)
								{
									// Only certificate, public-key and private-key links are
									// collected; other link types are skipped.
									if (((TElKMIPLinkAttribute)Response.Attributes[I]).LinkType == SB_KMIP_LINK_TYPE_CERTIFICATE ||
										((TElKMIPLinkAttribute)Response.Attributes[I]).LinkType == SB_KMIP_LINK_TYPE_PUBLIC_KEY ||
										((TElKMIPLinkAttribute)Response.Attributes[I]).LinkType == SB_KMIP_LINK_TYPE_PRIVATE_KEY)
									{
										Links.Add(((TElKMIPLinkAttribute)Response.Attributes[I]).ObjectIdentifier);
									}
								}
							}
							// One context per response, tagged with the response's object
							// identifier. Links is freed in the finally right after the context is
							// built.
							FAttributes.Add(new TElKMIPCryptoKeyContainerObjectContext(Response.UniqueIdentifier, ObjectType,
								KeyID, Subject, Issuer, Links));
						}
						finally
						{
							FreeAndNil(ref Links);
						}
					}
				}
			}
			else
			{
				FErrorMessage = Response.ResultMessage;
			}
		}

		/// <summary>
		/// Only failures are recorded; a successful add returns no data.
		/// </summary>
		private void DoAddAttributeCompleted(object Sender, TElKMIPAddAttributeResponse Response)
		{
			if (Response.ResultStatus != (int)TSBKMIPResult.rsOperationSuccess)
			{
				FErrorMessage = Response.ResultMessage;
			}
		}

		/// <summary>
		/// Only failures are recorded; a successful modify returns no data.
		/// </summary>
		private void DoModifyAttributeCompleted(object Sender, TElKMIPModifyAttributeResponse Response)
		{
			if (Response.ResultStatus != (int)TSBKMIPResult.rsOperationSuccess)
			{
				FErrorMessage = Response.ResultMessage;
			}
		}

		/// <summary>
		/// The identifier array is resized to the match count. The first match also goes into
		/// FUniqueIdentifier, and an empty string when there are none. For example, three matches
		/// set FUniqueIdentifiers to all three and FUniqueIdentifier to the first.
		/// </summary>
		private void DoLocateCompleted(object Sender, TElKMIPLocateResponse Response)
		{
			if (Response.ResultStatus == (int)TSBKMIPResult.rsOperationSuccess)
			{
				SetLength(ref FUniqueIdentifiers, Response.UniqueIdentifiersCount);
				if (Response.UniqueIdentifiersCount > 0)
				{
					FUniqueIdentifier = Response[0];
					for (var I = 0; I < Response.UniqueIdentifiersCount; I++)
					{
						FUniqueIdentifiers[I] = Response[I];
					}
				}
				else
				{
					FUniqueIdentifier = "";
				}
			}
			else
			{
				FErrorMessage = Response.ResultMessage;
			}
		}

		/// <summary>
		/// Same pattern as encryption: the correlation value continues a multi-part hash, and FData
		/// holds the digest on the final step.
		/// </summary>
		private void DoHashCompleted(object Sender, TElKMIPHashResponse Response)
		{
			if (Response.ResultStatus == (int)TSBKMIPResult.rsOperationSuccess)
			{
				FCorrelationValue = CloneArray(Response.CorrelationValue);
				FData = CloneArray(Response.Data);
			}
			else
			{
				FErrorMessage = Response.ResultMessage;
			}
		}

		/// <summary>
		/// MAC results come from MACData but land in FData like the other operations, so HashFinal
		/// reads them the same way.
		/// </summary>
		private void DoMACCompleted(object Sender, TElKMIPMACResponse Response)
		{
			if (Response.ResultStatus == (int)TSBKMIPResult.rsOperationSuccess)
			{
				FCorrelationValue = CloneArray(Response.CorrelationValue);
				FData = CloneArray(Response.MACData);
			}
			else
			{
				FErrorMessage = Response.ResultMessage;
			}
		}

		/// <summary>
		/// Seeding returns no data, so only failures are recorded.
		/// </summary>
		private void DoRNGSeedCompleted(object Sender, TElKMIPRNGSeedResponse Response)
		{
			if (Response.ResultStatus != (int)TSBKMIPResult.rsOperationSuccess)
			{
				FErrorMessage = Response.ResultMessage;
			}
		}

		/// <summary>
		/// The generated bytes are cloned into FData for RandomGenerate.
		/// </summary>
		private void DoRNGRetrieveCompleted(object Sender, TElKMIPRNGRetrieveResponse Response)
		{
			if (Response.ResultStatus == (int)TSBKMIPResult.rsOperationSuccess)
			{
				FData = CloneArray(Response.Data);
			}
			else
			{
				FErrorMessage = Response.ResultMessage;
			}
		}

		/// <summary>
		/// Does nothing when the type is unchanged. Otherwise it replaces the encoder. Any value
		/// other than XML or JSON falls back to TTLV, and FEncoderType is reset to kcetTTLV to
		/// match.
		/// </summary>
		private void SetEncoderType(TSBKMIPCryptoEncoderType Value)
		{
			if (FEncoderType != Value)
			{
				FreeAndNil(ref FEncoder);
				FEncoderType = Value;
				switch(Value)
				{
					case TSBKMIPCryptoEncoderType.kcetXML:
						FEncoder = new TElKMIPXMLEncoder();
						break;
					case TSBKMIPCryptoEncoderType.kcetJSON:
						FEncoder = new TElKMIPJSONEncoder();
						break;
					default:
						FEncoderType = TSBKMIPCryptoEncoderType.kcetTTLV;
						FEncoder = new TElKMIPTTLVEncoder();
						break;
				}
			}
		}

		/// <summary>
		/// On a change, it builds an HTTP transport, sets FTransportType to kcttHTTP, re-wires
		/// DoGetResponse and carries over the old host and port.
		/// </summary>
		private void SetTransportType(TSBKMIPCryptoTransportType Value)
		{
			if (FTransportType != Value)
			{
				string Host = FTransport.Host;
				int Port = FTransport.Port;
				FreeAndNil(ref FTransport);
				FTransportType = TSBKMIPCryptoTransportType.kcttHTTP;
				FTransport = new TElKMIPHTTPTransport();
				FTransport.OnGetResponse += DoGetResponse;
				FTransport.Host = Host;
				FTransport.Port = Port;
			}
		}
		private string GetServerHost()
		{
			string Result = FTransport.Host;
			return Result;
		}

		/// <summary>
		/// A host change clears both capability caches, so the next read queries the new server.
		/// Setting an equal host keeps them.
		/// </summary>
		private void SetServerHost(string Value)
		{
			if (!StringEquals(Value, FTransport.Host))
			{
				FTransport.Host = Value;
				SetLength(ref FSupportedObjects, 0);
				SetLength(ref FSupportedOperations, 0);
			}
		}

		private int GetServerPort()
		{
			int Result = FTransport.Port;
			return Result;
		}

		/// <summary>
		/// Same rule as SetServerHost: a different port clears the cached capabilities.
		/// </summary>
		private void SetServerPort(int Value)
		{
			if (Value != FTransport.Port)
			{
				FTransport.Port = Value;
				SetLength(ref FSupportedObjects, 0);
				SetLength(ref FSupportedOperations, 0);
			}
		}

		/// <summary>
		/// Removes the gathered contexts without resetting FIsSaveAttribute.
		/// </summary>
		private void ClearAttributes()
		{
			FAttributes.Clear();
		}

		/// <summary>
		/// Creates a TTLV encoder, an HTTP transport and a client, and subscribes every completion
		/// handler exactly once. The shared result fields are then set to empty defaults, protocol
		/// version 1.3 and the user name "anonymous" with an empty password.
		/// </summary>
		public TElKMIPSession()
		{
			FEncoderType = TSBKMIPCryptoEncoderType.kcetTTLV;
			FEncoder = new TElKMIPTTLVEncoder();

			FTransportType = TSBKMIPCryptoTransportType.kcttHTTP;
			FTransport = new TElKMIPHTTPTransport();
			FTransport.OnGetResponse += DoGetResponse;

			FClient = new TElKMIPClient();
			FClient.OnMessageFailed += DoMessageFailed;
			FClient.OnCreateObjectCompleted += DoCreateObjectCompleted;
			FClient.OnCreateKeyPairCompleted += DoCreateKeyPairCompleted;
			FClient.OnRegisterObjectCompleted += DoRegisterObjectCompleted;			
			FClient.OnQueryCompleted += DoQueryCompleted;
			FClient.OnGetObjectCompleted += DoGetCompleted;
			FClient.OnEncryptCompleted += DoEncryptCompleted;
			FClient.OnDecryptCompleted += DoDecryptCompleted;
			FClient.OnSignCompleted += DoSignCompleted;
			FClient.OnSignatureVerifyCompleted += DoSignatureVerifyCompleted;
			FClient.OnDestroyObjectCompleted += DoDestroyCompleted;
			FClient.OnGetAttributeListCompleted += DoGetAttributeListCompleted;
			FClient.OnGetAttributesCompleted += DoGetAttributesCompleted;
			FClient.OnAddAttributeCompleted += DoAddAttributeCompleted;
			FClient.OnModifyAttributeCompleted += DoModifyAttributeCompleted;
			FClient.OnLocateCompleted += DoLocateCompleted;
			FClient.OnHashCompleted += DoHashCompleted;
			FClient.OnMACCompleted += DoMACCompleted;
			FClient.OnRNGSeedCompleted += DoRNGSeedCompleted;
			FClient.OnRNGRetrieveCompleted += DoRNGRetrieveCompleted;			

			FMajorProtocolVersion = 1;
			FMinorProtocolVersion = 3;
			FUserName = "anonymous";
			FPassword = "";
			FUniqueIdentifier = "";
			FPublicUniqueIdentifier = "";
			FErrorMessage = "";
			SetLength(ref FSupportedObjects, 0);
			SetLength(ref FSupportedOperations, 0);
			SetLength(ref FAttributeList, 0);
			FAttributes = new ArrayList();
		}

		/// <summary>
		/// The client is freed before the transport and encoder. The context list is cleared, then
		/// freed. Any object previously returned by ReadKey or ReadObject is freed here through
		/// FKMIPObject.
		/// </summary>
		public override void Destroy()
		{
			FreeAndNil(ref FClient);
			FreeAndNil(ref FTransport);
			FreeAndNil(ref FEncoder);
			ClearAttributes();
			FreeAndNil(ref FAttributes);
			ReleaseArray(ref FSupportedObjects);
			ReleaseArray(ref FSupportedOperations);
			ReleaseArray(ref FAttributeList);
			if (FKMIPObject != null)
			{
				FreeAndNil(ref FKMIPObject);
			}
			if (FKMIPAttribute != null)
			{
				FreeAndNil(ref FKMIPAttribute);
			}
			base.Destroy();
		}

		/// <summary>
		/// Copies only configuration, not results or caches. The transport type is applied before
		/// host and port because SetTransportType carries the old host and port over, and the
		/// source's values then overwrite them. The host and port setters clear this session's
		/// caches only when the values differ.
		/// </summary>
		public void Assign(TElKMIPSession Source)
		{
			SetEncoderType(Source.EncoderType);
			SetTransportType(Source.TransportType);
			SetServerHost(Source.ServerHost);
			SetServerPort(Source.ServerPort);
			FMajorProtocolVersion = Source.MajorProtocolVersion;
			FMinorProtocolVersion = Source.MinorProtocolVersion;
			FUserName = Source.UserName;
			FPassword = Source.Password;
		}

		/// <summary>
		/// Queries the server when Update is true or the cache is empty; otherwise it serves the
		/// cache. The result is always a clone, so callers cannot alter the cache. If the server
		/// reports no object types, the cache stays empty and every call queries again.
		/// </summary>
		public int[] ReadSupportedObjects(bool Update)
		{
			int[] Result;
			if (Update || ((FSupportedObjects != null ? FSupportedObjects.Length : 0) == 0))
			{
				InitRequest();
				FClient.Query(new int[] 
				{(int)TSBKMIPQueryFunction.qfQueryObjects}
				, null);
				SendRequest();
				if (StringIsEmpty(FErrorMessage))
				{
					Result = CloneArray(FSupportedObjects);
				}
				else
				{
					throw new EElKMIPCryptoProviderError(FErrorMessage);
				}
			}
			else
			{
				Result = CloneArray(FSupportedObjects);
			}
			return Result;
		}

		/// <summary>
		/// Same caching rule as ReadSupportedObjects, but for the supported-operation list.
		/// </summary>
		public int[] ReadSupportedOperations(bool Update)
		{
			int[] Result;
			if (Update || ((FSupportedOperations != null ? FSupportedOperations.Length : 0) == 0))
			{
				InitRequest();
				FClient.Query(new int[] 
				{(int)TSBKMIPQueryFunction.qfQueryOperations}
				, null);
				SendRequest();
				if (StringIsEmpty(FErrorMessage))
				{
					Result = CloneArray(FSupportedOperations);
				}
				else
				{
					throw new EElKMIPCryptoProviderError(FErrorMessage);
				}
			}
			else
			{
				Result = CloneArray(FSupportedOperations);
			}
			return Result;
		}

		/// <summary>
		/// Creates a symmetric key on the server from a template of algorithm, optional length and
		/// a fixed usage mask. UniqueIdentifier is set to empty first, so the caller sees an empty
		/// value if the method throws. Bits of 0 or less leaves the length attribute out of the
		/// template.
		/// </summary>
		public void CreateKey(int Algorithm, int Bits, ref string UniqueIdentifier)
		{
			UniqueIdentifier = "";
			TElKMIPTemplateAttribute Template = new TElKMIPTemplateAttribute();
			try
			{
				// Set the algorithm 
				Template.AddCryptographicAlgorithm(SBKMIPCommon.__Global.KMIPSymmetricKeyAlgorithm(Algorithm));
				// Set the key size 
				if (Bits > 0)
				{
					Template.AddCryptographicLength(Bits);
				}

				Template.AddCryptographicUsageMask(911);
				InitRequest();
				FClient.CreateObject((int)TSBKMIPObjectType.otSymmetricKey, Template, null);
				SendRequest();
			}
			finally
			{
				FreeAndNil(ref Template);
			}
			// The template is already freed at this point; only the response outcome decides
			// between returning the identifier and throwing.
			if (StringIsEmpty(FErrorMessage))
			{
				UniqueIdentifier = FUniqueIdentifier;
			}
			else
			{
				throw new EElKMIPCryptoProviderError(FErrorMessage);
			}
		}

		/// <summary>
		/// Creates an asymmetric key pair from one shared template. A curve mapped to -1 adds no
		/// domain-parameter attribute. Both output identifiers are set to empty first, so the
		/// caller sees empty values on failure.
		/// </summary>
		public void CreateKeyPair(int Algorithm, int Bits, int RecommendedCurve,
			ref string PrivateUniqueIdentifier, ref string PublicUniqueIdentifier)
		{
			PrivateUniqueIdentifier = "";
			PublicUniqueIdentifier = "";
			TElKMIPTemplateAttribute Template = new TElKMIPTemplateAttribute();
			try
			{
				// Set the algorithm 
				Template.AddCryptographicAlgorithm(SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(Algorithm));
				// Set the key size 
				if (Bits > 0)
				{
					Template.AddCryptographicLength(Bits);
				}
				int Curve = SBKMIPCommon.__Global.KMIPEllipticCurve(RecommendedCurve);
				if (Curve != -1)
				{
					Template.AddCryptographicDomainParameters(0, Curve);
				}

				Template.AddCryptographicUsageMask(911);
				InitRequest();
				FClient.CreateKeyPair(Template, null, null, null);
				SendRequest();
			}
			finally
			{
				FreeAndNil(ref Template);
			}
			if (StringIsEmpty(FErrorMessage))
			{
				PrivateUniqueIdentifier = FUniqueIdentifier;
				PublicUniqueIdentifier = FPublicUniqueIdentifier;
			}
			else
			{
				throw new EElKMIPCryptoProviderError(FErrorMessage);
			}
		}

		/// <summary>
		/// Only symmetric-key, public-key, private-key and certificate objects are registered. Any
		/// other class returns with UniqueIdentifier empty and no request sent. A non-empty ObjId
		/// is stored as a common attribute named by SB_KEYPROP_ID, which RefreshObjectList later
		/// reads back as KeyID.
		/// </summary>
		public void RegisterObject(TElKMIPObject RegisteredObject, byte[] ObjId, ref string UniqueIdentifier)
		{
			UniqueIdentifier = "";
			int ObjType;
			if (RegisteredObject is TElKMIPSymmetricKeyObject)
			{
				ObjType = (int)TSBKMIPObjectType.otSymmetricKey;
			}
			else if (RegisteredObject is TElKMIPPublicKeyObject)
			{
				ObjType = (int)TSBKMIPObjectType.otPublicKey;
			}
			else if (RegisteredObject is TElKMIPPrivateKeyObject)
			{
				ObjType = (int)TSBKMIPObjectType.otPrivateKey;
			}
			else if (RegisteredObject is TElKMIPCertificateObject)
			{
				ObjType = (int)TSBKMIPObjectType.otCertificate;
			}
			else
			{
				return;
			}
			TElKMIPTemplateAttribute Template = new TElKMIPTemplateAttribute();
			try
			{
				Template.AddCryptographicUsageMask(911);				
				if ((ObjId != null) && (ObjId.Length) > 0)
				{
					Template.AddCommonAttribute(StringOfBytes(SB_KEYPROP_ID), StringOfBytes(ObjId));
				}
				InitRequest();
				FClient.RegisterObject(ObjType, RegisteredObject, Template, null);
				SendRequest();
			}
			finally
			{
				FreeAndNil(ref Template);
			}
			if (StringIsEmpty(FErrorMessage))
			{
				UniqueIdentifier = FUniqueIdentifier;
			}
			else
			{
				throw new EElKMIPCryptoProviderError(FErrorMessage);
			}
		}

		/// <summary>
		/// Sends both link additions in one batch. The private key gets a public-key link to the
		/// public identifier, and the public key gets a private-key link to the private identifier.
		/// </summary>
		public void CreateKeyLink(string PrivateUniqueIdentifier,
			string PublicUniqueIdentifier)
		{
			TElKMIPLinkAttribute PrivateLink = null, PublicLink = null;
			try
			{
				PrivateLink = new TElKMIPLinkAttribute(SB_KMIP_LINK_TYPE_PRIVATE_KEY, 
					PrivateUniqueIdentifier, 0);
				PublicLink = new TElKMIPLinkAttribute(SB_KMIP_LINK_TYPE_PUBLIC_KEY, 
					PublicUniqueIdentifier, 0);
				InitRequest();
				FClient.AddAttribute(PublicLink, PrivateUniqueIdentifier, null);
				FClient.AddAttribute(PrivateLink, PublicUniqueIdentifier, null);
				SendRequest();
			}
			finally
			{
				FreeAndNil(ref PrivateLink);
				FreeAndNil(ref PublicLink);
			}
		}
		
		/// <summary>
		/// Needs two round trips. A plain Get reveals the object's class and algorithm, then
		/// ReadKey fetches the object again in the matching key format. The first fetched object is
		/// freed when the second Get's response arrives.
		/// </summary>
		public TElKMIPObject ReadUnknownTypeKey(string UniqueIdentifier)
		{
			TElKMIPObject Result = null;
			InitRequest();
			FClient.GetObject(UniqueIdentifier, null, null);
			SendRequest();
			if (StringIsEmpty(FErrorMessage))
			{
				if (FKMIPObject is TElKMIPSymmetricKeyObject)
				{
					Result = ReadKey(UniqueIdentifier, 28706);
				}
				else if (FKMIPObject is TElKMIPPrivateKeyObject)
				{
					Result = ReadKey(UniqueIdentifier, SBKMIPCommon.__Global.PublicKeyAlgorithmFromKMIP(((TElKMIPPrivateKeyObject)FKMIPObject).KeyBlock.CryptographicAlgorithm));
				}
				else if (FKMIPObject is TElKMIPPublicKeyObject)
				{
					Result = ReadKey(UniqueIdentifier, SBKMIPCommon.__Global.PublicKeyAlgorithmFromKMIP(((TElKMIPPublicKeyObject)FKMIPObject).KeyBlock.CryptographicAlgorithm), true);
				}
				else
				{
					// Objects of other classes, such as certificates or data objects, throw here.
					throw new EElKMIPCryptoProviderError(88102, "Object is not a key");
				}
			}
			else
			{
				throw new EElKMIPCryptoProviderError(FErrorMessage);
			}
			return Result;
		}

        /// <summary>
        /// Chooses the key format from the algorithm code, using IsPublic to pick the public or
        /// private form for the RSA, DSA and EC cases. Codes for which IsSymmetricKeyAlgorithm is
        /// true get the symmetric format. Any other code throws before anything is sent.
        /// </summary>
        public TElKMIPObject ReadKey(string UniqueIdentifier, int Algorithm, bool IsPublic = false)
        {
            TElKMIPObject Result = null;
            InitRequest();
            switch (Algorithm)
            {
                case 29697:
                    if (IsPublic)
                    {
                        FClient.GetObject(UniqueIdentifier, (int) TSBKMIPKeyFormatType.kftRSAPublic, null, null);
                    }
                    else
                    {
                        FClient.GetObject(UniqueIdentifier, (int) TSBKMIPKeyFormatType.kftRSAPrivate, null, null);
                    }
                    break;
                case 29698:
                    if (IsPublic)
                    {
                        FClient.GetObject(UniqueIdentifier, (int) TSBKMIPKeyFormatType.kftDSAPublic, null, null);
                    }
                    else
                    {
                        FClient.GetObject(UniqueIdentifier, (int) TSBKMIPKeyFormatType.kftDSAPrivate, null, null);
                    }
                    break;
                case 29702:
                case 29701:
                    if (IsPublic)
                    {
                        FClient.GetObject(UniqueIdentifier, (int) TSBKMIPKeyFormatType.kftECPublic, null, null);
                    }
                    else
                    {
                        FClient.GetObject(UniqueIdentifier, (int) TSBKMIPKeyFormatType.kftECPrivate, null, null);
                    }
                    break;
                default:
                    if (IsSymmetricKeyAlgorithm(Algorithm))
                    {
                        FClient.GetObject(UniqueIdentifier, (int) TSBKMIPKeyFormatType.kftSymmetric, null, null);
                    }
                    else
                    {
                        throw new EElKMIPCryptoProviderError(88102,
                            "Object is not a key");
                    }
                    break;
            }
            SendRequest();
            if (StringIsEmpty(FErrorMessage))
			{
				// Returns the session-owned instance, not a copy; it stays valid only until the
				// next Get response or Destroy.
				Result = FKMIPObject;
			}
			else
			{
				throw new EElKMIPCryptoProviderError(FErrorMessage);
			}
            return Result;
        }

        /// <summary>
        /// Fetches the object in the server's default format; the returned instance is
        /// session-owned, as in ReadKey.
        /// </summary>
        public TElKMIPObject ReadObject(string UniqueIdentifier)
        {
            TElKMIPObject Result = null;
            InitRequest();
            FClient.GetObject(UniqueIdentifier, null, null);
            SendRequest();
            if (StringIsEmpty(FErrorMessage))
            {
                Result = FKMIPObject;
            }
            else
            {
                throw new EElKMIPCryptoProviderError(FErrorMessage);
            }
            return Result;
        }

		/// <summary>
		/// Reads the State attribute, with integer bytes of 0 as the default when it is missing.
		/// When the state reads as 2, it sets the Deactivation Date to one minute before the
		/// current UTC time; other states leave the object unchanged.
		/// </summary>
		public void DeactivateObjectIfActive(string UniqueIdentifier)
		{
			int State = GetIntegerValue(GetAttributeValue(UniqueIdentifier, BytesOfString
				("State"), SetIntegerValue(0)));
			if (2 == State)
			{
				AddEditAttribute(UniqueIdentifier, BytesOfString("Deactivation Date"), SetDateTimeValue
					(DateTimeAddMinutes(DateTimeUtcNow(), -1)));
			}
		}

		/// <summary>
		/// Sends a single destroy operation and throws on any reported failure.
		/// </summary>
		public void DestroyObject(string UniqueIdentifier)
        {
			InitRequest();
			FClient.DestroyObject(UniqueIdentifier, null);
			SendRequest();
			if (!StringIsEmpty(FErrorMessage))
			{
				throw new EElKMIPCryptoProviderError(FErrorMessage);
			}
		}

        /// <summary>
        /// Sends both destroys in one batch, private key first. A failure of either sets
        /// FErrorMessage, and the last one written is what the exception carries.
        /// </summary>
        public void DestroyKeyPair(string PrivateUniqueIdentifier, string PublicUniqueIdentifier)
        {
			InitRequest();
			FClient.DestroyObject(PrivateUniqueIdentifier, null);
			FClient.DestroyObject(PublicUniqueIdentifier, null);
			SendRequest();
			if (!StringIsEmpty(FErrorMessage))
			{
				throw new EElKMIPCryptoProviderError(FErrorMessage);
			}
		}

		/// <summary>
		/// Needs two round trips. The first fetches the object's attribute names. The second adds
		/// the attribute when its name is missing from that list, or modifies it when present. For
		/// example, "Deactivation Date" on an object without one is added, and sent again it is
		/// modified.
		/// </summary>
		public void AddEditAttribute(string UniqueIdentifier, byte[] Name, byte[] Value)
        {
			InitRequest();
			FClient.GetAttributeList(UniqueIdentifier, null);
			SendRequest();
			if (StringIsEmpty(FErrorMessage))
			{
				TElKMIPAttribute Attribute = null;
				int I;
				bool Found;
				// The name bytes are converted to a string and used both to create the attribute
				// and to search the list.
				string AttributeName = StringOfBytes(Name);
				Attribute = AttributeFromByteArray(AttributeName, Value);
				if (Attribute != null)
				{
					try
					{
						// Found stays true only when no listed name equals AttributeName, and true
						// selects AddAttribute.
						Found = true;
						for (I = 0; I <= (FAttributeList != null ? FAttributeList.Length : 0) - 1; I++)
						{
							if (StringEquals(AttributeName, FAttributeList[I]))
							{
								Found = false;
								break;
							}
						}
						// Starts a fresh batch for the write, separate from the list request.
						InitRequest();
						if (Found)
						{
							FClient.AddAttribute(Attribute, UniqueIdentifier, null);
						}
						else
						{
							FClient.ModifyAttribute(Attribute, UniqueIdentifier, null);
						}
						SendRequest();
					}
					finally
					{
						FreeAndNil(ref Attribute);
					}
				}
				else
				{
					// Reached when the value is empty, or the name or bytes could not be turned
					// into an attribute.
					FErrorMessage = "Unsupported attribute";
				}
			}
			// An error from either round trip ends in this throw.
			if (!StringIsEmpty(FErrorMessage))
			{
				throw new EElKMIPCryptoProviderError(FErrorMessage);
			}
		}

		/// <summary>
		/// Sets FIsSaveAttribute so the handler keeps the single returned attribute instead of
		/// building a context. The value is returned in the byte form of AttributeValueAsByteArray.
		/// Default is returned when the server sends back no attribute.
		/// </summary>
		public byte[] GetAttributeValue(string UniqueIdentifier, byte[] Name, byte[] Default)
        {
			string[] Names = null;
			byte[] Result;
			FIsSaveAttribute = true;
			InitRequest();
			SetLength(ref Names, 1);
			Names[0] = StringOfBytes(Name);
			FClient.GetAttributes(UniqueIdentifier, Names, null);
			SendRequest();
			if (StringIsEmpty(FErrorMessage))
			{
				if (FKMIPAttribute != null)
                {
                    Result = AttributeValueAsByteArray(FKMIPAttribute);
                }
                else
                {
                    Result = Default;
                }
			}
			else
			{
				throw new EElKMIPCryptoProviderError(FErrorMessage);
			}
			return Result;
		}

        /// <summary>
        /// Asks only for the Cryptographic Algorithm attribute. The symmetric mapping is tried
        /// first, and the public-key mapping when that yields 32767. 32767 is also the result when
        /// no algorithm attribute comes back.
        /// </summary>
        public int GetKeyAlgorithm(string UniqueIdentifier)
        {
			string[] Names = null;
			int Result;
			int Algorithm = 0;
			FIsSaveAttribute = true;
			InitRequest();
			SetLength(ref Names, 1);
			Names[0] = "Cryptographic Algorithm";
			FClient.GetAttributes(UniqueIdentifier, Names, null);
			SendRequest();
			if (StringIsEmpty(FErrorMessage))
			{
				if (FKMIPAttribute != null && FKMIPAttribute is TElKMIPCryptographicAlgorithmAttribute)
				{
					Result = SBKMIPCommon.__Global.SymmetricKeyAlgorithmFromKMIP(((TElKMIPCryptographicAlgorithmAttribute)FKMIPAttribute).Value, 
						ref Algorithm);
					if (Result == 32767)
					{
						Result = SBKMIPCommon.__Global.PublicKeyAlgorithmFromKMIP(((TElKMIPCryptographicAlgorithmAttribute)FKMIPAttribute).Value);
					}
				}
				else
				{
					Result = 32767;
				}
			}
			else
			{
				throw new EElKMIPCryptoProviderError(FErrorMessage);
			}
			return Result;
		}

		/// <summary>
		/// Locates an object that carries a link of the chosen type pointing at UniqueIdentifier.
		/// IsPublic selects a private-key link; otherwise a public-key link is used. Errors return
		/// an empty string instead of throwing. No match also gives an empty string, because
		/// DoLocateCompleted clears FUniqueIdentifier.
		/// </summary>
		public string FindAssociatedKey(String UniqueIdentifier, bool IsPublic)
        {
            TElKMIPAttributesList AttributeList = null;
			try
			{
				AttributeList = new TElKMIPAttributesList();
				if (IsPublic)
				{
					AttributeList.AddLink(SB_KMIP_LINK_TYPE_PRIVATE_KEY, UniqueIdentifier, 0);
				}
				else
				{
					AttributeList.AddLink(SB_KMIP_LINK_TYPE_PUBLIC_KEY, UniqueIdentifier, 0);
				}
				InitRequest();
				FClient.Locate(AttributeList, 1, 0, 1, 0, null);
				SendRequest();
				if (StringIsEmpty(FErrorMessage))
				{
					return FUniqueIdentifier;
				}
				else
				{
					return "";
				}
			}
			finally
			{
				FreeAndNil(ref AttributeList);
			}
		}

		/// <summary>
		/// Lists every object on the server. A filterless Locate collects the identifiers. Then one
		/// batch asks for five attributes per object, and each response appends a context to
		/// FAttributes. New contexts are added to List, so it receives copies. The return value is
		/// the number of located identifiers, even when List is null and no attributes are fetched.
		/// </summary>
		public int RefreshObjectList(ArrayList List)
		{
			int Result;
			string[] Names = null;
			FIsSaveAttribute = false;
			// Set before any request, so every response in this scan builds a context.
			ClearAttributes();
			InitRequest();
			FClient.Locate(null, 0, 0, 1, 0, null);
			SendRequest();
			if (StringIsEmpty(FErrorMessage))
			{
				Result = (FUniqueIdentifiers != null ? FUniqueIdentifiers.Length : 0);
				if ((Result > 0) && (List != null))
				{
					SetLength(ref Names, 5);
					Names[0] = "Object Type";
					Names[1] = "X.509 Certificate Subject";
					Names[2] = "X.509 Certificate Issuer";
					Names[3] = "Link";
					Names[4] = StringOfBytes(SB_KEYPROP_ID);
					// One batch covers all objects. For example, three identifiers give one
					// request with three GetAttributes operations and three handler calls.
					InitRequest();
					for (var I = 0; I < Result; I++)
					{
						FClient.GetAttributes(FUniqueIdentifiers[I], Names, null);
					}
					SendRequest();
					if (StringIsEmpty(FErrorMessage))
					{
						// Contexts are rebuilt from their fields, so List does not share entries
						// with FAttributes, which the next scan clears.
						for (var I = 0; I < FAttributes.Count; I++)
						{
							TElKMIPCryptoKeyContainerObjectContext Data = (TElKMIPCryptoKeyContainerObjectContext)FAttributes[I];
							List.Add(new TElKMIPCryptoKeyContainerObjectContext(Data.UniqueIdentifier, Data.ObjectType,
								Data.KeyID, Data.Subject, Data.Issuer, Data.Links));
						}
					}
					else
					{
						throw new EElKMIPCryptoProviderError(FErrorMessage);
					}
				}
			}
			else
			{
				throw new EElKMIPCryptoProviderError(FErrorMessage);
			}
			return Result;
		}

		/// <summary>
		/// Starts a multi-part encryption. Mode and padding codes mapped to -1 are left unset,
		/// while the tag length is always sent, 0 by default. The returned correlation value must
		/// be passed to EncryptUpdate and EncryptFinal.
		/// </summary>
		public byte[] EncryptInit(string UniqueIdentifier, int Mode, int Padding, byte[] IVCounterNonce = null,
			int TagSize = 0)
        {
			TElKMIPCryptographicParameters Parameters = new TElKMIPCryptographicParameters();
			try
			{
				int Value;
				Value = __Global.KMIPMode(Mode);
				if (Value != -1)
				{
					Parameters.BlockCipherMode = Value;
				}
				Value = __Global.KMIPPadding(Padding);
				if (Value != -1)
				{
					Parameters.PaddingMethod = Value;
				}
				Parameters.TagLength = TagSize;
				InitRequest();
				FClient.Encrypt(UniqueIdentifier, Parameters, null, IVCounterNonce, null, true, false, null);
				SendRequest();
				if (StringIsEmpty(FErrorMessage))
				{
					return FCorrelationValue;
				}
				else
				{
					throw new EElKMIPCryptoProviderError(FErrorMessage);
				}
			}
			finally
			{
				FreeAndNil(ref Parameters);
			}
		}

		/// <summary>
		/// Mirror of EncryptInit for decryption; the returned correlation value feeds DecryptUpdate
		/// and DecryptFinal.
		/// </summary>
		public byte[] DecryptInit(string UniqueIdentifier, int Mode, int Padding, byte[] IVCounterNonce = null,
			int TagSize = 0)
        {
			TElKMIPCryptographicParameters Parameters = new TElKMIPCryptographicParameters();
			try
			{
				int Value;
				Value = __Global.KMIPMode(Mode);
				if (Value != -1)
				{
					Parameters.BlockCipherMode = Value;
				}
				Value = __Global.KMIPPadding(Padding);
				if (Value != -1)
				{
					Parameters.PaddingMethod = Value;
				}
				Parameters.TagLength = TagSize;
				InitRequest();
				FClient.Decrypt(UniqueIdentifier, Parameters, null, IVCounterNonce, null, true, false, null);
				SendRequest();
				if (StringIsEmpty(FErrorMessage))
				{
					return FCorrelationValue;
				}
				else
				{
					throw new EElKMIPCryptoProviderError(FErrorMessage);
				}
			}
			finally
			{
				FreeAndNil(ref Parameters);
			}
		}

		/// <summary>
		/// Starts a multi-part signature with the algorithm and hash mapped to KMIP codes. The
		/// returned correlation value feeds SignUpdate and SignFinal.
		/// </summary>
		public byte[] SignInit(string UniqueIdentifier, int Algorithm, int HashAlgorithm)
		{
			TElKMIPCryptographicParameters Parameters = null;
			try
			{
				Parameters = new TElKMIPCryptographicParameters();
				Parameters.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(Algorithm);
				Parameters.HashingAlgorithm = SBKMIPCommon.__Global.KMIPHashAlgorithm(HashAlgorithm);
				InitRequest();
				FClient.Sign(UniqueIdentifier, Parameters, null, null, true, false, null);
				SendRequest();
				if (StringIsEmpty(FErrorMessage))
				{
					return FCorrelationValue;
				}
				else
				{
					throw new EElKMIPCryptoProviderError(FErrorMessage);
				}
			}
			finally
			{
				FreeAndNil(ref Parameters);
			}
		}

		/// <summary>
		/// Sends one chunk under the given correlation value. Nothing is returned, although the
		/// handler still replaces FData and FCorrelationValue.
		/// </summary>
		public void EncryptUpdate(string UniqueIdentifier, byte[] Data, byte[] CorrelationValue)
		{
			InitRequest();
			FClient.Encrypt(UniqueIdentifier, null, Data, null, CorrelationValue, false, false, null);
			SendRequest();
			if (!StringIsEmpty(FErrorMessage))
			{
				throw new EElKMIPCryptoProviderError(FErrorMessage);
			}
		}

		public void DecryptUpdate(string UniqueIdentifier, byte[] Data, byte[] CorrelationValue)
		{
			InitRequest();
			FClient.Decrypt(UniqueIdentifier, null, Data, null, CorrelationValue, false, false, null);
			SendRequest();
			if (!StringIsEmpty(FErrorMessage))
			{
				throw new EElKMIPCryptoProviderError(FErrorMessage);
			}
		}

		public void SignUpdate(string UniqueIdentifier, byte[] Data, byte[] CorrelationValue)
        {
			InitRequest();
			FClient.Sign(UniqueIdentifier, null, Data, CorrelationValue, false, false, null);
			SendRequest();
			if (!StringIsEmpty(FErrorMessage))
			{
				throw new EElKMIPCryptoProviderError(FErrorMessage);
			}
		}

		/// <summary>
		/// The final step carries no data and returns the result delivered in FData.
		/// </summary>
		public byte[] EncryptFinal(string UniqueIdentifier, byte[] CorrelationValue)
        {
			byte[] Result;
			InitRequest();
			FClient.Encrypt(UniqueIdentifier, null, null, null, CorrelationValue, false, true, null);
			SendRequest();
			if (StringIsEmpty(FErrorMessage))
			{
				Result = FData;
			}
			else
			{
				throw new EElKMIPCryptoProviderError(FErrorMessage);
			}
			return Result;
		}

		public byte[] DecryptFinal(string UniqueIdentifier, byte[] CorrelationValue)
        {
			byte[] Result;
			InitRequest();
			FClient.Decrypt(UniqueIdentifier, null, null, null, CorrelationValue, false, true, null);
			SendRequest();
			if (StringIsEmpty(FErrorMessage))
			{
				Result = FData;
			}
			else
			{
				throw new EElKMIPCryptoProviderError(FErrorMessage);
			}
			return Result;
		}

		public byte[] SignFinal(string UniqueIdentifier, byte[] CorrelationValue)
        {
			byte[] Result;
			InitRequest();
			FClient.Sign(UniqueIdentifier, null, null, CorrelationValue, false, true, null);
			SendRequest();
			if (StringIsEmpty(FErrorMessage))
			{
				Result = FData;
			}
			else
			{
				throw new EElKMIPCryptoProviderError(FErrorMessage);
			}
			return Result;
		}

		/// <summary>
		/// One-shot encryption with an empty parameter set. The returned array is the FData
		/// reference, not a clone.
		/// </summary>
		public byte[] Encrypt(string UniqueIdentifier, byte[] Data)
        {
			byte[] Result;
			TElKMIPCryptographicParameters Parameters = new TElKMIPCryptographicParameters();
			try
			{
				InitRequest();
                FClient.Encrypt(UniqueIdentifier, Parameters, Data, null, null, false, false, null);
                SendRequest();
			}
			finally
			{
				FreeAndNil(ref Parameters);
			}
			if (StringIsEmpty(FErrorMessage))
			{
				Result = FData;
			}
			else
			{
				throw new EElKMIPCryptoProviderError(FErrorMessage);
			}
			return Result;
		}

		public byte[] Decrypt(string UniqueIdentifier, byte[] Data)
        {
			byte[] Result;
			TElKMIPCryptographicParameters Parameters = new TElKMIPCryptographicParameters();
			try
			{
				InitRequest();
				FClient.Decrypt(UniqueIdentifier, Parameters, Data, null, null, false, false, null);
				SendRequest();
			}
			finally
			{
				FreeAndNil(ref Parameters);
			}
			if (StringIsEmpty(FErrorMessage))
			{
				Result = FData;
			}
			else
			{
				throw new EElKMIPCryptoProviderError(FErrorMessage);
			}
			return Result;
		}

        /// <summary>
        /// Returns FVerifyResult instead of throwing. It is preset to 3, so a round trip that ends
        /// without a verify response, such as a transport exception, still yields 3.
        /// </summary>
        public int Verify(string UniqueIdentifier, int Algorithm, int HashAlgorithm,
            byte[] Data, byte[] SignatureData)
        {
            TElKMIPCryptographicParameters Parameters = null;
            try
            {
				Parameters = new TElKMIPCryptographicParameters();
				Parameters.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(Algorithm);
				Parameters.HashingAlgorithm = SBKMIPCommon.__Global.KMIPHashAlgorithm(HashAlgorithm);
				InitRequest();
				FClient.SignatureVerify(UniqueIdentifier, Parameters, Data, SignatureData, null, false, false, null);
				FVerifyResult = 3;
            	SendRequest();
            	return FVerifyResult;
			}
			finally
			{
				FreeAndNil(ref Parameters);
			}
        }

        /// <summary>
        /// IsHashAlgorithm decides the operation. A hash algorithm sends a keyless Hash and ignores
        /// UniqueIdentifier. Any other code is mapped as an HMAC algorithm and sent as MAC with
        /// that key. Both paths return the correlation value for the update and final calls.
        /// </summary>
        public byte[] HashInit(string UniqueIdentifier, int Algorithm)
		{
			TElKMIPCryptographicParameters Parameters = null;
			try
			{
				Parameters = new TElKMIPCryptographicParameters();
				InitRequest();
				if (IsHashAlgorithm(Algorithm))
				{
					Parameters.HashingAlgorithm = SBKMIPCommon.__Global.KMIPHashAlgorithm(Algorithm);
					FClient.Hash(Parameters, null, null, true, false, null);
				}
				else
				{
					Parameters.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPHMACAlgorithm(Algorithm);
					FClient.MAC(UniqueIdentifier, Parameters, null, null, true, false, null);
				}
				SendRequest();
				if (StringIsEmpty(FErrorMessage))
				{
					return FCorrelationValue;
				}
				else
				{
					throw new EElKMIPCryptoProviderError(FErrorMessage);
				}
			}
			finally
			{
				FreeAndNil(ref Parameters);
			}
		}

        /// <summary>
        /// Uses the same branch as HashInit, so the caller must pass the same Algorithm for the
        /// correlation value to match the operation type.
        /// </summary>
        public void HashUpdate(string UniqueIdentifier, int Algorithm, byte[] Data, byte[] CorrelationValue)
        {
			InitRequest();
			if (IsHashAlgorithm(Algorithm))
			{
				FClient.Hash(null, Data, CorrelationValue, false, false, null);
			}
			else
			{
				FClient.MAC(UniqueIdentifier, null, Data, CorrelationValue, false, false, null);
			}
			SendRequest();
			if (!StringIsEmpty(FErrorMessage))
			{
				throw new EElKMIPCryptoProviderError(FErrorMessage);
			}
		}

        /// <summary>
        /// Returns the digest or MAC from FData on the final step, choosing Hash or MAC by the same
        /// rule as HashInit.
        /// </summary>
        public byte[] HashFinal(string UniqueIdentifier, int Algorithm, byte[] CorrelationValue)
        {
			byte[] Result;
			InitRequest();
			if (IsHashAlgorithm(Algorithm))
			{
				FClient.Hash(null, null, CorrelationValue, false, true, null);
			}
			else
			{
				FClient.MAC(UniqueIdentifier, null, null, CorrelationValue, false, true, null);
			}
			SendRequest();
			if (StringIsEmpty(FErrorMessage))
			{
				Result = FData;
			}
			else
			{
				throw new EElKMIPCryptoProviderError(FErrorMessage);
			}
			return Result;
		}

		/// <summary>
		/// Sends the seed data and throws if the server reports a failure.
		/// </summary>
		public void RandomSeed(byte[] Data)
		{
			InitRequest();
			FClient.RNGSeed(Data, null);
			SendRequest();
			if (!StringIsEmpty(FErrorMessage))
			{
				throw new EElKMIPCryptoProviderError(FErrorMessage);
			}
		}

		/// <summary>
		/// Asks the server for DataLength random bytes and returns the FData array delivered by the
		/// handler.
		/// </summary>
		public byte[] RandomGenerate(int DataLength)
        {
			byte[] Result;
			InitRequest();
			FClient.RNGRetrieve(DataLength, null);
			SendRequest();
			if (StringIsEmpty(FErrorMessage))
			{
				Result = FData;
			}
			else
			{
				throw new EElKMIPCryptoProviderError(FErrorMessage);
			}
			return Result;
		}

		/// <summary>
		/// Setting a new value replaces the encoder used for all later requests and replies.
		/// </summary>
		public TSBKMIPCryptoEncoderType EncoderType
		{
			get
			{
				return FEncoderType;
			}
			set
			{
				SetEncoderType(value);
			}
		}

		/// <summary>
		/// Setting a new value rebuilds the transport while keeping host and port.
		/// </summary>
		public TSBKMIPCryptoTransportType TransportType
		{
			get
			{
				return FTransportType;
			}
			set
			{
				SetTransportType(value);
			}
		}

		/// <summary>
		/// Read at the next InitRequest; batches that have already been sent are unaffected.
		/// </summary>
		public int MajorProtocolVersion
		{
			get
			{
				return FMajorProtocolVersion;
			}
			set
			{
				FMajorProtocolVersion = value;
			}
		}

		public int MinorProtocolVersion
		{
			get
			{
				return FMinorProtocolVersion;
			}
			set
			{
				FMinorProtocolVersion = value;
			}
		}

		/// <summary>
		/// An empty value stops InitRequest from adding credentials.
		/// </summary>
		public string UserName
		{
			get
			{
				return FUserName;
			}
			set
			{
				FUserName = value;
			}
		}

		public string Password
		{
			get
			{
				return FPassword;
			}
			set
			{
				FPassword = value;
			}
		}

		/// <summary>
		/// Reads from and writes to the transport; a changed host clears the capability caches.
		/// </summary>
		public string ServerHost
		{
			get
			{
				return GetServerHost();
			}
			set
			{
				SetServerHost(value);
			}
		}

		/// <summary>
		/// Reads from and writes to the transport; a changed port clears the capability caches.
		/// </summary>
		public int ServerPort
		{
			get
			{
				return GetServerPort();
			}
			set
			{
				SetServerPort(value);
			}
		}
	}
}
