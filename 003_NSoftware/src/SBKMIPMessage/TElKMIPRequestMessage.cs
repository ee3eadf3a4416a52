/*
 * Represents a KMIP request message and converts it to and from a TElKMIPNode tree. On top of the
 * base header data it keeps a maximum response size, the asynchronous and attestation-capable
 * indicators, the batch error continuation option, the batch order option and a list of
 * credentials. SaveToNode refuses to write unless IsSet holds, writes the header before the batch
 * items, and appends the batch count last, once the set items have been counted. LoadFromNode
 * first calls Clear and then walks the child nodes, reporting format problems through ParsingError
 * with the LiberalMode flag and the inherited load result fields.
 */
using System;
using SBUtils;
using SBBaseClasses;
using SBKMIPConstants;
using SBKMIPCommon;
using SBKMIPEncodingCommon;
using SBKMIPOperations;

namespace SBKMIPMessage
{
	public class TElKMIPRequestMessage : TElKMIPMessage
	{
		protected int FMaximumResponseSize;
		
		protected bool FAsynchronousIndicator;
		
		protected bool FAttestationCapableIndicator;
		
		/// <summary>
		/// Accepted values are 1 to 3. Clear sets 2, and SaveToNode writes the field only when it
		/// differs from 2.
		/// </summary>
		protected int FBatchErrorContinuationOption;
		
		protected bool FBatchOrderOption;
		
		protected TElKMIPCredentialList FAuthentications;
		
		/// <summary>
		/// Raised by SetMaximumResponseSize and reset only by Clear, so once a size is assigned it
		/// stays in the saved header.
		/// </summary>
		protected bool FIsSetMaximumResponseSize;
		
		protected void SetMaximumResponseSize(int Value)
		{
			FIsSetMaximumResponseSize = true;
			FMaximumResponseSize = Value;
		}
		
		protected void SetTimeStamp(DateTime Value)
		{
			FIsSetTimeStamp = true;
			FTimeStamp = Value;
		}
		
		/// <summary>
		/// Checks the range before storing, so this path never stores an out-of-range value.
		/// LoadFromNode assigns the field directly and can store other values.
		/// </summary>
		protected void SetBatchErrorContinuationOption(int Value)
		{
			int I = 0;
			I = Value;
			if ((I >= 1) & (I <= 3))
			{
				FBatchErrorContinuationOption = Value;
			}
			else
			{
				throw new EElKMIPError("Unknown Batch Error Continuation Option");
			}
		}
		
		/// <summary>
		/// Returns null for any index at or past the end instead of letting the list fail. An index
		/// below 0 is not checked here and goes straight to the list.
		/// </summary>
		protected TElKMIPRequestBatchItem GetBatchItems(int Index)
		{
			TElKMIPRequestBatchItem __FunctionResult = default(TElKMIPRequestBatchItem);
			if (Index < FBatchItems.Count)
			{
				// The as cast yields null for an entry that is not a TElKMIPRequestBatchItem.
				__FunctionResult = FBatchItems[Index] as TElKMIPRequestBatchItem;
			}
			else
			{
				__FunctionResult = null;
			}
			return __FunctionResult;
		}
		
		public TElKMIPRequestMessage() : base()
		{
			// The credential list must exist before Clear runs, because Clear calls
			// FAuthentications.Clear. Swapping these two lines would fail with a null reference.
			FAuthentications = new TElKMIPCredentialList();
			this.Clear();
		}
		
		/// <summary>
		/// Chains to the parameterless constructor so the defaults from Clear are in place before
		/// the version numbers are set.
		/// </summary>
		public TElKMIPRequestMessage(int ProtocolVersionMajor, int ProtocolVersionMinor) : this()
		{
			FProtocolVersion.Major = ProtocolVersionMajor;
			FProtocolVersion.Minor = ProtocolVersionMinor;
		}
		
		/// <summary>
		/// Frees the credential list before base.Destroy releases the inherited lists and the
		/// version object.
		/// </summary>
		public override void Destroy()
		{
			Object o = null;
			o = FAuthentications;
			SBUtils.__Global.FreeAndNil(ref o);
			FAuthentications = (TElKMIPCredentialList) o;
			base.Destroy();
		}
		
		/// <summary>
		/// base.Clear runs first, so the shared fields are reset before the request-only defaults
		/// are applied.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			FAuthentications.Clear();
			FAsynchronousIndicator = false;
			FAttestationCapableIndicator = false;
			FBatchErrorContinuationOption = 2;
			FBatchOrderOption = false;
			FIsSetMaximumResponseSize = false;
		}
		
		public override void SaveToNode(TElKMIPNode ANode)
		{
			int HeaderIndex = 0;
			int AuthenticationIndex = 0;
			int BatchItemCount = 0;
			int I = 0;
			TElKMIPRequestMessage Self = this;
			// IsSet requires a set protocol version and a non-empty batch list; nothing is written
			// to ANode when it fails.
			if (!(this.IsSet()))
			{
				throw new EElKMIPError("Invalid Message");
			}
			
			ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_MESSAGE;
			ANode.TagType = 1;
			HeaderIndex = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_HEADER));
			// The protocol version is the first header child. AddChildNode(null) appends a child
			// and returns its index, and that child is handed to FProtocolVersion.SaveToNode to
			// fill.
			FProtocolVersion.SaveToNode(ANode[HeaderIndex][ANode[HeaderIndex].AddChildNode(null)]);
			if (FIsSetMaximumResponseSize)
			{
				ANode[HeaderIndex].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_MAXIMUM_RESPONSE_SIZE, 2, FMaximumResponseSize, null));
			}
			if (FAsynchronousIndicator)
			{
				ANode[HeaderIndex].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ASYNCHRONOUS_INDICATOR, FAsynchronousIndicator));
			}
			if (FAttestationCapableIndicator)
			{
				ANode[HeaderIndex].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTESTATION_CAPABLE_INDICATOR, FAttestationCapableIndicator));
			}
			// Each attestation type is written as its own header child; the field may repeat.
			int __ForEndVar1 = ((FAttestationTypes.Count - 1));
			for (I = 0; I <= __ForEndVar1; I++)
			{
				ANode[HeaderIndex].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTESTATION_TYPE, 5, Self.GetAttestationTypes(I), null));
			}
			// All set credentials go under a single authentication node. Credentials whose IsSet
			// is false are skipped, so if none is set the node is written empty.
			if (FAuthentications.Count > 0)
			{
				AuthenticationIndex = ANode[HeaderIndex].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_AUTHENTICATION));
				__ForEndVar1 = (FAuthentications.Count - 1);
				for (I = 0; I <= __ForEndVar1; I++)
				{
					if (FAuthentications[I].IsSet())
					{
						FAuthentications[I].SaveToNode(ANode[HeaderIndex][AuthenticationIndex][ANode[HeaderIndex][AuthenticationIndex].AddChildNode(null)]);
					}
				}
			}
			if (FBatchErrorContinuationOption != 2)
			{
				ANode[HeaderIndex].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ERROR_CONTINUATION_OPTION, 5, FBatchErrorContinuationOption, null));
			}
			if (FBatchOrderOption)
			{
				ANode[HeaderIndex].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ORDER_OPTION, FBatchOrderOption));
			}
			if (FIsSetTimeStamp)
			{
				ANode[HeaderIndex].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_TIME_STAMP, FTimeStamp));
			}
			// Only batch items whose IsSet is true are written and counted. For example, three
			// items with the second one unset give two batch-item children and a batch count of 2.
			BatchItemCount = 0;
			__ForEndVar1 = ((FBatchItems.Count - 1));
			for (I = 0; I <= __ForEndVar1; I++)
			{
				if (Self.GetBatchItems(I).IsSet())
				{
					BatchItemCount++;
					Self.GetBatchItems(I).SaveToNode(ANode[ANode.AddChildNode(null)]);
				}
			}
			// IsSet only checked that the list is non-empty, so this catches a list whose items
			// are all unset.
			if (BatchItemCount == 0)
			{
				throw new EElKMIPError("Message must contain batch items");
			}
			
			// The batch count is appended after the loop because it depends on how many items were
			// actually written, which places it last among the header children.
			ANode[HeaderIndex].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_COUNT, 2, BatchItemCount, null));
		}
		
		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			TElKMIPNode RequestHeader = default(TElKMIPNode);
			int ChildNodesCount = 0;
			int AuthenticationChildCount = 0;
			int CredentialChildCount = 0;
			int ProtocolVersionNodesCount = 0;
			int AttestationType = 0;
			int CredentialNodesCount = 0;
			int BatchErrorContinuationNodesCount = 0;
			int BatchOrderNodesCount = 0;
			int TimeStampNodesCount = 0;
			bool HasOperation = false;
			int Index = 0;
			int CredentialIndex = 0;
			int BatchCount = 0;
			int BatchCountNodesCount = 0;
			int RequestHeaderNodesCount = 0;
			int MaximumResponseSizeNodesCount = 0;
			int AsynchronousIndicatorNodesCount = 0;
			int AttestationCapableIndicatorNodesCount = 0;
			int m = 0;
			int I = 0;
			int Operation = 0;
			int Ind = 0;
			int j = 0;
			Exception E = null;
			TElKMIPRequestMessage Self = this;
			// A wrong root tag is reported without calling Clear, so the message keeps whatever it
			// held before.
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_MESSAGE))
			{
				// Clear also resets the load result and error message, so each load reports only
				// its own problems.
				this.Clear();
				// Index counts every batch-item child, and BatchCount holds the count declared in
				// the header; the two are compared after the loop.
				Index = 0;
				BatchCountNodesCount = 0;
				BatchCount = 0;
				int __ForEndVar0 = ANode.ChildNodesCount - 1;
				for (m = 0; m <= __ForEndVar0; m++)
				{
					if (SBUtils.__Global.CompareContent(ANode[m].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_HEADER))
					{
						RequestHeaderNodesCount = RequestHeaderNodesCount + 1;
						// A repeated header is reported but still parsed. Its children share the
						// same per-field counters, so a field that appears once in each header
						// also counts as a duplicate.
						if (RequestHeaderNodesCount > 1)
						{
							SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
						RequestHeader = ANode[m];
						ChildNodesCount = RequestHeader.ChildNodesCount - 1;
						for (I = 0; I <= ChildNodesCount; I++)
						{
							if (SBUtils.__Global.CompareContent(RequestHeader[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PROTOCOL_VERSION))
							{
								ProtocolVersionNodesCount = ProtocolVersionNodesCount + 1;
								if (ProtocolVersionNodesCount > 1)
								{
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
								try
								{
									// A failure here is caught and reported through ParsingError
									// with code 5 instead of letting the original exception
									// propagate.
									FProtocolVersion.LoadFromNode(RequestHeader[I]);
								}
								catch (Exception __unusedException1)
								{
									E = __unusedException1;
									// Diagnostic output is written only when a dumper is installed
									// and its level is not ddlNone.
									if ((SBDumper.__Global.Dumper != null) && ((SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)))
									{
										SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlError, RequestHeader.InternalObjectID, "KMIPCommon", "SBKMIPMessage", "TElKMIPRequestMessage", "LoadFromNode", "Error on load ProtocolVersion: " + E.Message);
										SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlError, RequestHeader.InternalObjectID, "KMIPCommon", "SBKMIPMessage", "TElKMIPRequestMessage", "LoadFromNode", "Node with an error:");
										SBKMIPEncodingCommon.__Global.DumperKMIPNode(SBDumper.TSBDumperDetailLevel.ddlError, RequestHeader.InternalObjectID, "KMIPCommon", "SBKMIPMessage", "TElKMIPRequestMessage", "LoadFromNode", RequestHeader[I]);
									}
									SBKMIPCommon.__Global.ParsingError(5, "Invalid Protocol Version", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
							}
							else
							{
								if (SBUtils.__Global.CompareContent(RequestHeader[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_MAXIMUM_RESPONSE_SIZE))
								{
									MaximumResponseSizeNodesCount = MaximumResponseSizeNodesCount + 1;
									// The duplicate is reported first and the value is stored
									// anyway, so when parsing continues the last occurrence wins.
									if (MaximumResponseSizeNodesCount > 1)
									{
										SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
									}
									Self.SetMaximumResponseSize(RequestHeader[I].ValueAsInteger);
								}
								else
								{
									if (SBUtils.__Global.CompareContent(RequestHeader[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ASYNCHRONOUS_INDICATOR))
									{
										AsynchronousIndicatorNodesCount = AsynchronousIndicatorNodesCount + 1;
										if (AsynchronousIndicatorNodesCount > 1)
										{
											SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
										}
										FAsynchronousIndicator = RequestHeader[I].ValueAsBoolean;
									}
									else
									{
										if (SBUtils.__Global.CompareContent(RequestHeader[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTESTATION_CAPABLE_INDICATOR))
										{
											AttestationCapableIndicatorNodesCount = AttestationCapableIndicatorNodesCount + 1;
											if (AttestationCapableIndicatorNodesCount > 1)
											{
												SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
											}
											FAttestationCapableIndicator = RequestHeader[I].ValueAsBoolean;
										}
										else
										{
											if (SBUtils.__Global.CompareContent(RequestHeader[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTESTATION_TYPE))
											{
												// The value is added before it is checked, so an
												// unknown type stays in the list even though a
												// parsing error is raised for it. The accepted
												// values are 1, 2 and 3.
												AttestationType = RequestHeader[I].ValueAsInteger;
												Self.AddAttestationType(AttestationType);
												if (!(AttestationType == 1 || AttestationType == 2 || AttestationType == 3))
												{
													SBKMIPCommon.__Global.ParsingError(4, "Unknown Attestation Type", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
												}
											}
											else
											{
												if (SBUtils.__Global.CompareContent(RequestHeader[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_AUTHENTICATION))
												{
													CredentialNodesCount = CredentialNodesCount + 1;
													if (CredentialNodesCount > 1)
													{
														SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
													}
													try
													{
														// Each credential child is scanned for its first
														// credential-type field. That value picks the kind
														// of credential added to FAuthentications, and the
														// whole credential node is then loaded into the new
														// entry. A credential without a type field is
														// skipped.
														AuthenticationChildCount = RequestHeader[I].ChildNodesCount - 1;
														for (CredentialIndex = 0; CredentialIndex <= AuthenticationChildCount; CredentialIndex++)
														{
															if (SBUtils.__Global.CompareContent(RequestHeader[I][CredentialIndex].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CREDENTIAL))
															{
																CredentialChildCount = RequestHeader[I][CredentialIndex].ChildNodesCount - 1;
																for (j = 0; j <= CredentialChildCount; j++)
																{
																	if (SBUtils.__Global.CompareContent(RequestHeader[I][CredentialIndex][j].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CREDENTIAL_TYPE))
																	{
																		FAuthentications[FAuthentications.Add(RequestHeader[I][CredentialIndex][j].ValueAsInteger)].LoadFromNode(RequestHeader[I][CredentialIndex]);
																		// Only the first type field is used; any further
																		// type fields in the same credential are ignored.
																		break;
																	}
																}
															}
														}
													}
													catch (Exception __unusedException2)
													{
														// Credentials loaded before the failing one remain
														// in FAuthentications. The node logged is the one at
														// CredentialIndex, where the loop stopped.
														E = __unusedException2;
														if ((SBDumper.__Global.Dumper != null) && ((SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)))
														{
															SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlError, RequestHeader.InternalObjectID, "KMIPCommon", "SBKMIPMessage", "TElKMIPRequestMessage", "LoadFromNode", "Error on load Credential: " + E.Message);
															SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlError, RequestHeader.InternalObjectID, "KMIPCommon", "SBKMIPMessage", "TElKMIPRequestMessage", "LoadFromNode", "Node with an error:");
															SBKMIPEncodingCommon.__Global.DumperKMIPNode(SBDumper.TSBDumperDetailLevel.ddlError, RequestHeader.InternalObjectID, "KMIPCommon", "SBKMIPMessage", "TElKMIPRequestMessage", "LoadFromNode", RequestHeader[I][CredentialIndex]);
														}
														SBKMIPCommon.__Global.ParsingError(5, "Invalid Credential", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
													}
												}
												else
												{
													if (SBUtils.__Global.CompareContent(RequestHeader[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ERROR_CONTINUATION_OPTION))
													{
														BatchErrorContinuationNodesCount = BatchErrorContinuationNodesCount + 1;
														if (BatchErrorContinuationNodesCount > 1)
														{
															SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
														}
														// Assigned directly rather than through the checking
														// setter, so an out-of-range value is kept and only
														// reported.
														FBatchErrorContinuationOption = RequestHeader[I].ValueAsInteger;
														if (!(FBatchErrorContinuationOption == 1 || FBatchErrorContinuationOption == 2 || FBatchErrorContinuationOption == 3))
														{
															SBKMIPCommon.__Global.ParsingError(4, "Unknown Batch Error Continuation Option", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
														}
													}
													else
													{
														if (SBUtils.__Global.CompareContent(RequestHeader[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ORDER_OPTION))
														{
															BatchOrderNodesCount = BatchOrderNodesCount + 1;
															if (BatchOrderNodesCount > 1)
															{
																SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
															}
															FBatchOrderOption = RequestHeader[I].ValueAsBoolean;
														}
														else
														{
															if (SBUtils.__Global.CompareContent(RequestHeader[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_TIME_STAMP))
															{
																TimeStampNodesCount = TimeStampNodesCount + 1;
																if (TimeStampNodesCount > 1)
																{
																	SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
																}
																Self.SetTimeStamp(RequestHeader[I].ValueAsDateTime);
															}
															else
															{
																if (SBUtils.__Global.CompareContent(RequestHeader[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_COUNT))
																{
																	BatchCountNodesCount = BatchCountNodesCount + 1;
																	if (BatchCountNodesCount > 1)
																	{
																		SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
																	}
																	// Kept in a local rather than a field, and used only
																	// for the consistency check after the loop.
																	BatchCount = RequestHeader[I].ValueAsInteger;
																}
																else
																{
																	// Any other header field is reported as unknown with
																	// code 2; nothing from it is stored.
																	SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
					else
					{
						if (SBUtils.__Global.CompareContent(ANode[m].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
						{
							// Counted before the operation is read, so every batch-item node adds
							// to the total that is compared with the declared batch count.
							Index = Index + 1;
							HasOperation = false;
							// -1 marks an item with no operation field and stays -1 when no
							// operation child is found.
							Operation = -1;
							ChildNodesCount = ANode[m].ChildNodesCount - 1;
							for (j = 0; j <= ChildNodesCount; j++)
							{
								if (SBUtils.__Global.CompareContent(ANode[m][j].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OPERATION))
								{
									Operation = ANode[m][j].ValueAsInteger;
									// Outside LiberalMode, an operation outside 1 to 41 throws at
									// once instead of going through ParsingError.
									if (!((Operation >= 1 && Operation <= 41)) && !(LiberalMode))
									{
										throw new EElKMIPError("Unknown Operation");
									}
									HasOperation = true;
									break;
								}
							}
							// In LiberalMode an item is added even when its operation is missing
							// or unknown, but its contents are loaded only for operations 1 to 41.
							if (HasOperation || LiberalMode)
							{
								Ind = Self.AddBatchItem(Operation);
								if ((Operation >= 1 && Operation <= 41))
								{
									Self.GetBatchItems(Ind).LoadFromNode(ANode[m], LiberalMode);
								}
							}
							else
							{
								// Outside LiberalMode, a batch item with no operation field is
								// rejected with an exception.
								throw new EElKMIPError("Invalid Message");
							}
						}
						else
						{
							SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
					}
				}
				// Example: a header that declares 2 alongside three batch-item nodes gives Index
				// 3, which differs from 2 and is reported. A header with no batch count leaves
				// BatchCount at 0, which is reported as well.
				if (!IsSet() || Index != BatchCount || BatchCount == 0)
				{
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Message", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
			}
			else
			{
				SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		}
		
		/// <summary>
		/// Rebuilds this message as a copy of Source. Clear runs first, then each batch item is
		/// recreated through AddBatchItem with the source item's operation and filled by that
		/// item's Assign, so the two messages hold separate item objects.
		/// </summary>
		public void Assign(TElKMIPRequestMessage Source)
		{
			int I = 0;
			int II = 0;
			TElKMIPRequestMessage Self = this;
			this.Clear();
			FProtocolVersion.Assign(Source.ProtocolVersion);
			FTimeStamp = Source.TimeStamp;
			FIsSetTimeStamp = Source.IsSetTimeStamp;
			int __ForEndVar2 = ((Source.AttestationTypeCount - 1));
			for (I = 0; I <= __ForEndVar2; I++)
			{
				// GetAttestationTypes is protected, but it can be called on Source because Source
				// has the same class.
				Self.AddAttestationType(Source.GetAttestationTypes(I));
			}
			int __ForEndVar3 = ((Source.BatchCount - 1));
			for (I = 0; I <= __ForEndVar3; I++)
			{
				II = Self.AddBatchItem(Source[I].Operation);
				Self.GetBatchItems(II).Assign(Source[I]);
			}
			// The size and its flag are copied directly rather than through the setter, so a size
			// that is unset in Source stays unset here.
			FMaximumResponseSize = Source.MaximumResponseSize;
			FIsSetMaximumResponseSize = Source.IsSetMaximumResponseSize;
			FAsynchronousIndicator = Source.AsynchronousIndicator;
			FAttestationCapableIndicator = Source.AttestationCapableIndicator;
			FBatchErrorContinuationOption = Source.BatchErrorContinuationOption;
			FBatchOrderOption = Source.BatchOrderOption;
			FAuthentications.Assign(Source.Authentications);
		}
		
		/// <summary>
		/// A new factory is created for each call and freed in the finally block, even if
		/// CreateRequestInstance throws. The return value is the list index of the new item, which
		/// callers pass to GetBatchItems.
		/// </summary>
		public int AddBatchItem(int Operation)
		{
			int __FunctionResult = 0;
			TElKMIPBatchItemFactory Factory = null;
			Factory = new TElKMIPBatchItemFactory();
			try
			{
				__FunctionResult = FBatchItems.Add(Factory.CreateRequestInstance(Operation, true));
			}
			finally
			{
				Object o = Factory;
				SBUtils.__Global.FreeAndNil(ref o);
				Factory = (TElKMIPBatchItemFactory) o;
			}
			return __FunctionResult;
		}
		
		/// <summary>
		/// Frees the item before removing it from the list; an index outside the list is not
		/// checked here.
		/// </summary>
		public void RemoveBatchItem(int Index)
		{
			(FBatchItems[Index] as TElKMIPRequestBatchItem).Free();
			FBatchItems.RemoveAt(Index);
		}
		
		public int MaximumResponseSize
		{
			get
			{
				int result = 0;
				result = FMaximumResponseSize;
				return result;
			}
			// Assigning any value, including 0, marks the size as set; only Clear unsets it.
			set
			{
				TElKMIPRequestMessage Self = this;
				Self.SetMaximumResponseSize(value);
			}
		}
		
		public bool AsynchronousIndicator
		{
			get
			{
				bool result = false;
				result = FAsynchronousIndicator;
				return result;
			}
			set
			{
				FAsynchronousIndicator = value;
			}
		}
		
		public bool AttestationCapableIndicator
		{
			get
			{
				bool result = false;
				result = FAttestationCapableIndicator;
				return result;
			}
			set
			{
				FAttestationCapableIndicator = value;
			}
		}
		
		public int BatchErrorContinuationOption
		{
			get
			{
				int result = 0;
				result = FBatchErrorContinuationOption;
				return result;
			}
			// Goes through SetBatchErrorContinuationOption, so values outside 1 to 3 raise
			// EElKMIPError.
			set
			{
				TElKMIPRequestMessage Self = this;
				Self.SetBatchErrorContinuationOption(value);
			}
		}
		
		public bool BatchOrderOption
		{
			get
			{
				bool result = false;
				result = FBatchOrderOption;
				return result;
			}
			set
			{
				FBatchOrderOption = value;
			}
		}
		
		public DateTime TimeStamp
		{
			get
			{
				DateTime result = SBUtils.__Global.EmptyDateTime();
				result = FTimeStamp;
				return result;
			}
			// Marks the time stamp as set, so SaveToNode writes it into the header.
			set
			{
				TElKMIPRequestMessage Self = this;
				Self.SetTimeStamp(value);
			}
		}
		
		/// <summary>
		/// Hides the base attestation-type indexer: on a TElKMIPRequestMessage reference, this[i]
		/// returns batch items, and null past the end.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("BatchItems")]
		public new TElKMIPRequestBatchItem this[int Index]
		{
			get
			{
				TElKMIPRequestBatchItem result = default(TElKMIPRequestBatchItem);
				TElKMIPRequestMessage Self = this;
				result = Self.GetBatchItems(Index);
				return result;
			}
		}
		
		/// <summary>
		/// Returns the owned list itself, so changes made through it affect what SaveToNode writes.
		/// </summary>
		public TElKMIPCredentialList Authentications
		{
			get
			{
				TElKMIPCredentialList result = default(TElKMIPCredentialList);
				result = FAuthentications;
				return result;
			}
		}
		
		public bool IsSetMaximumResponseSize
		{
			get
			{
				bool result = false;
				result = FIsSetMaximumResponseSize;
				return result;
			}
		}
	}
}
