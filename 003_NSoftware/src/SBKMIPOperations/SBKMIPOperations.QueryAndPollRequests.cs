namespace SBKMIPOperations
{
	using System;

    /// <summary>
	/// KMIP Validate request.
	/// </summary>
	public class TElKMIPValidateRequest : TElKMIPRequestBatchItem
	{
		/// <summary>
		/// Certificates property.
		/// </summary>
		protected internal SBKMIPCommon.TElKMIPCertificateList FCertificates; // TElKMIPCertificateList

		/// <summary>
		/// UniqueIdentifiers property.
		/// </summary>
		protected internal SBStringList.TElStringList FUniqueIdentifiers;

		/// <summary>
		/// ValidityDate property.
		/// </summary>
		protected internal DateTime FValidityDate = new DateTime();

		/// <summary>
		/// Tells whether ValidityDate field has been set.
		/// </summary>
		protected internal bool FIsSetValidityDate;

		/// <summary>
		/// Internal setter for ValidityDate property.
		/// </summary>
		protected internal void SetValidityDate(DateTime Value)
		{
			// The flag marks the date as present so SaveToNode writes it; the default DateTime
			// alone cannot signal absence.
			FIsSetValidityDate = true;
			FValidityDate = Value;
		}

        /// <summary>
        /// See <see cref="UniqueIdentifiers"/>.
        /// </summary>
        protected internal string GetUniqueIdentifiers(int Index)
        {
            string result;
            result = null;
            // Only the upper bound is checked here; a negative index is left to the underlying
            // list.
            if (Index < FUniqueIdentifiers.Count)
                result = FUniqueIdentifiers[Index];
            else
                throw new SBKMIPConstants.EElKMIPError("List index out of bounds");
            return result;
        }

        /// <summary>
        /// See <see cref="UniqueIdentifiers"/>.
        /// </summary>
        protected internal int GetUniqueIdentifiersCount()
        {
            int result;
            result = FUniqueIdentifiers.Count;
            return result;
        }

        /// <summary>
        /// Zeroizes the current object.
        /// </summary>
        protected internal override void Clear()
        {
            TElKMIPValidateRequest Self = this;
            base.Clear();
            // The date value is kept; only the flag is reset, which is enough to stop it being
            // written.
            FIsSetValidityDate = false;
            FCertificates.Clear();
            // Identifiers are emptied through the public method so any subclass handling of
            // removal stays in one place.
            if (FUniqueIdentifiers.Count > 0)
                Self.ClearUniqueIdentifiers();
        }
        /// <summary>
        /// Creates an instance of TElKMIPValidateRequest and assigns default values to it.
        /// </summary>
        public TElKMIPValidateRequest(byte[] UniqueID = null) : base(23, UniqueID)
		{
			FIsSetValidityDate = false;
			// Both lists are created here so Clear, Destroy and the accessors can use them without
			// null checks.
			FCertificates = new SBKMIPCommon.TElKMIPCertificateList();
			FUniqueIdentifiers = new SBStringList.TElStringList();
		}
		/// <summary>
		/// Frees resources occupied by an instance of TElKMIPValidateRequest class.
		/// </summary>
		public override void Destroy()
		{
			{
                // FreeAndNil takes an object by reference, so the typed field is passed through a
                // local and set back to the result.
                object Obj = (SBKMIPCommon.TElKMIPCertificateList)(FCertificates);
                SBUtils.__Global.FreeAndNil(ref Obj);
                FCertificates = (SBKMIPCommon.TElKMIPCertificateList)(Obj);
			}
			// Identifiers are emptied before the list itself is freed.
			TElKMIPValidateRequest Self = this;
			if (FUniqueIdentifiers.Count > 0)
				Self.ClearUniqueIdentifiers();
			{
                object Obj = (SBStringList.TElStringList)(FUniqueIdentifiers);
                SBUtils.__Global.FreeAndNil(ref Obj);
                FUniqueIdentifiers = (SBStringList.TElStringList)(Obj);
			}
			base.Destroy();
		}
		/// <summary>
		/// Checks whether the message contains the necessary data, represented as a flag.
		/// </summary>
		public override bool IsSet()
		{
			bool result = default(bool);
			// No payload field is required here, so a request with no certificates, identifiers or
			// date is still complete.
			result = base.IsSet();
			return result;
		}
		/// <summary>
		/// Writes the payload to the specified node of the KMIP message.
		/// </summary>
		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			int LastIndex = 0;
			int I = 0;
			int RequestPayloadNode;
			if (!IsSet())
				throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
			base.SaveToNode(ANode);
			// The payload node is added after the base header so it follows the header children in
			// order.
			RequestPayloadNode = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
			LastIndex = FCertificates.Count - 1;
			for (I = 0; I <= LastIndex; I++)
			{
				// Certificates that report themselves incomplete are skipped, so the written
				// payload may hold fewer certificates than Certificates.Count.
				if (FCertificates[I].IsSet())
					FCertificates[I].SaveToNode(ANode[RequestPayloadNode][ANode[RequestPayloadNode].AddChildNode(null)]);
			}
			LastIndex = FUniqueIdentifiers.Count - 1;
			for (I = 0; I <= LastIndex; I++)
			{
				// The 7 selects how the string value is encoded in the node.
				ANode[RequestPayloadNode].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7, FUniqueIdentifiers[I]));
			}
			// Only a date set through SetValidityDate or by loading is written; otherwise the
			// field is left out.
			if (FIsSetValidityDate)
				ANode[RequestPayloadNode].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDITY_DATE, FValidityDate));
		}
		/// <summary>
		/// Loads the payload from the specified node of the KMIP message.
		/// </summary>
		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
		{
			TElKMIPValidateRequest Self = this;
			int LastIndex = 0;
			int PayloadNodeIndex;
			int I = 0;
			bool ValidityDateNodeFound = false;
			ValidityDateNodeFound = false;
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				// Clearing first means a load replaces any earlier content instead of appending to
				// it.
				Clear();
				PayloadNodeIndex = Self.BaseLoadFromNode(ANode, true);
				if (PayloadNodeIndex > -1)
				{
					LastIndex = ANode[PayloadNodeIndex].ChildNodesCount - 1;
					for (I = 0; I <= LastIndex; I++)
					{
						if (SBUtils.__Global.CompareContent(ANode[PayloadNodeIndex][I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CERTIFICATE))
						{
							try
							{
								// A new certificate slot is added before loading, so if
								// LoadFromNode throws, the partly loaded entry stays in the list.
								FCertificates[FCertificates.Add()].LoadFromNode(ANode[PayloadNodeIndex][I]);
							}
							catch (Exception )
							{
								SBKMIPCommon.__Global.ParsingError(5, "Invalid Object", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);							
							}
						}
						else if (SBUtils.__Global.CompareContent(ANode[PayloadNodeIndex][I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
						{
							Self.AddUniqueIdentifier(ANode[PayloadNodeIndex][I].ValueAsString);
						}
						else if (SBUtils.__Global.CompareContent(ANode[PayloadNodeIndex][I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDITY_DATE))
						{
							// A repeated Validity Date is reported but still applied, so the last
							// one in the payload wins.
							if (ValidityDateNodeFound)
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							else
								ValidityDateNodeFound = true;
							Self.SetValidityDate(ANode[PayloadNodeIndex][I].ValueAsDateTime);
						}
						else
							SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                    }
				}
				else
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				// This check runs even after an earlier error, so one bad message can be reported
				// more than once.
				if (!IsSet())
                    SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			else
                SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}
		/// <summary>
		/// Copies all payload values from one object to another.
		/// </summary>
		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			if ((!(Source is TElKMIPValidateRequest)))
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			base.Assign(Source);
			FCertificates.Assign(((TElKMIPValidateRequest)Source).Certificates);
			// The private list of the source is read directly because there is no public accessor
			// for the whole identifier list.
			FUniqueIdentifiers.Assign(((TElKMIPValidateRequest)Source).FUniqueIdentifiers);
			FValidityDate = ((TElKMIPValidateRequest)Source).ValidityDate;
			// Copying the flag keeps an unset date unset rather than writing the default DateTime.
			FIsSetValidityDate = ((TElKMIPValidateRequest)Source).IsSetValidityDate;
		}

        /// <summary>
        /// Removes a Unique Identifier previously added to this message.
        /// </summary>
        public void RemoveUniqueIdentifier(int Index)
        {
            FUniqueIdentifiers.RemoveAt(Index);
        }

        /// <summary>
        /// Adds a Unique Identifier to this message.
        /// </summary>
        public int AddUniqueIdentifier(string UniqueIdentifier)
        {
            int result;
            result = FUniqueIdentifiers.Add(UniqueIdentifier);
            return result;
        }

        /// <summary>
        /// Removes all Unique Identifiers from this message.
        /// </summary>
        public void ClearUniqueIdentifiers()
        {
            FUniqueIdentifiers.Clear();
        }
        /// <summary>
        /// Unique Identifiers of the objects to validate; throws an error if the index is out of bounds.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("UniqueIdentifiers")]
        public string this[int Index]
        {
            get
            {
                TElKMIPValidateRequest Self = this;
                return Self.GetUniqueIdentifiers(Index);
            }
        }

        /// <summary>
        /// See <see cref="UniqueIdentifiers"/>.
        /// </summary>
        public int UniqueIdentifiersCount
        {
            get
            {
                TElKMIPValidateRequest Self = this;
                return Self.GetUniqueIdentifiersCount();
            }

        }

        /// <summary>
        /// Certificates to be validated.
        /// </summary>
        public SBKMIPCommon.TElKMIPCertificateList Certificates
        {
            get
            {
                return FCertificates;
            }
        }

        /// <summary>
        /// Timestamp against which this message should validate the sample certificates (TElKMIPCertificate objects).If this optional parameter is not present in the message, the current timestamp should be used instead.
        /// </summary>
        public DateTime ValidityDate
        {
            get
            {
                return FValidityDate;
            }
            set
            {
                TElKMIPValidateRequest Self = this;
                Self.SetValidityDate(value);
            }

        }

        /// <summary>
        /// Checks which optional elements of the KMIP message item have been set.
        /// </summary>
        public bool IsSetValidityDate
        {
            get
            {
                return FIsSetValidityDate;
            }
        }

	}

    /// <summary>
	/// KMIP Query request.
	/// </summary>
	public class TElKMIPQueryRequest : TElKMIPRequestBatchItem
	{
		/// <summary>
		/// QueryFunctions property.
		/// </summary>
		protected internal SBLists.ArrayList FQueryFunctions;

        /// <summary>
        /// See <see cref="QueryFunctions"/>.
        /// </summary>
        protected internal int GetQueryFunctions(int Index)
        {
            int result;
            // The list holds boxed integers, so the cast fails if something other than an int was
            // stored.
            result = (int)FQueryFunctions[Index];
            return result;
        }

        /// <summary>
        /// See <see cref="QueryFunctions"/>.
        /// </summary>
        protected internal int GetQueryFunctionCount()
        {
            int result;
            result = FQueryFunctions.Count;
            return result;
        }

        /// <summary>
        /// Zeroizes the current object.
        /// </summary>
        protected internal override void Clear()
        {
            TElKMIPQueryRequest Self = this;
            base.Clear();
            Self.ClearQueryFunctions();
        }
        /// <summary>
        /// Creates an instance of TElKMIPQueryRequest and assigns default values to it.
        /// </summary>
        public TElKMIPQueryRequest(byte[] UniqueID = null) : base(24, UniqueID)
		{
			// The list is created here so Clear and the accessors can use it without a null check.
			FQueryFunctions = new SBLists.ArrayList();
		}
		/// <summary>
		/// Frees resources occupied by an instance of TElKMIPQueryRequest class.
		/// </summary>
		public override void Destroy()
		{
			{
                object Obj = (SBLists.ArrayList)(FQueryFunctions);
                SBUtils.__Global.FreeAndNil(ref Obj);
                FQueryFunctions = (SBLists.ArrayList)(Obj);
			}
			base.Destroy();
		}
		/// <summary>
		/// Checks whether the message contains the necessary data, represented as a flag.
		/// </summary>
		public override bool IsSet()
		{
			bool result = default(bool);
			// At least one Query Function is required; with an empty list SaveToNode throws and
			// LoadFromNode reports an invalid batch item.
			result = base.IsSet() && FQueryFunctions.Count > 0;
			return result;
		}
		/// <summary>
		/// Writes the payload to the specified node of the KMIP message.
		/// </summary>
		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
            TElKMIPQueryRequest Self = this;
			int LastIndex = 0;
			int I = 0;
			int RequestPayloadNode;
			if (!IsSet())
				throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
			base.SaveToNode(ANode);
			RequestPayloadNode = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
			LastIndex = FQueryFunctions.Count - 1;
			for (I = 0; I <= LastIndex; I++)
			{
				// The 5 selects how the integer value is encoded in the node.
				ANode[RequestPayloadNode].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_QUERY_FUNCTION, 5, Self.GetQueryFunctions(I), null));
			}
		}
		/// <summary>
		/// Loads the payload from the specified node of the KMIP message.
		/// </summary>
		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
		{
			TElKMIPQueryRequest Self = this;
			int LastIndex = 0;
			int PayloadNodeIndex;
			int I = 0;
			int QueryFunctionValue = 0;
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				// Clearing first means a load replaces any earlier content instead of appending to
				// it.
				Clear();
				PayloadNodeIndex = Self.BaseLoadFromNode(ANode, true);
				if (PayloadNodeIndex > -1)
				{
					LastIndex = ANode[PayloadNodeIndex].ChildNodesCount - 1;
					for (I = 0; I <= LastIndex; I++)
					{
						if (SBUtils.__Global.CompareContent(ANode[PayloadNodeIndex][I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_QUERY_FUNCTION))
						{
							QueryFunctionValue = ANode[PayloadNodeIndex][I].ValueAsInteger;
							// The value is stored before it is checked, so an unrecognised Query
							// Function stays in the list and is written back out by SaveToNode.
							Self.AddQueryFunction(QueryFunctionValue);
							// Only values 1 to 12 pass silently; anything else goes to
							// ParsingError, which receives LiberalMode and records into
							// FLoadResult and FLoadErrorMessage.
							switch (QueryFunctionValue)
							{
								case 1:
								case 2:
								case 3:
								case 4:
								case 5:
								case 6:
								case 7:
								case 8:
								case 9:
								case 10:
								case 11:
								case 12:
									break;
								default:
                                    SBKMIPCommon.__Global.ParsingError(4, "Unknown Query Function", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);									
									break;
							}
						}
						else
							SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
					}
				}
				else
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				if (!IsSet())
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			else
				SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}
		/// <summary>
		/// Copies all payload values from one object to another.
		/// </summary>
		public override void Assign(TElKMIPRequestBatchItem Source)
		{
            TElKMIPQueryRequest Self = this;
			int LastIndex = 0;
			int I = 0;
			if ((!(Source is TElKMIPQueryRequest)))
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			base.Assign(Source);
			// The current Query Functions are replaced by those of the source.
			Self.ClearQueryFunctions();
			LastIndex = ((TElKMIPQueryRequest)Source).QueryFunctionCount - 1;
            for (I = 0; I <= LastIndex; I++)
            {
                Self.AddQueryFunction(((TElKMIPQueryRequest)Source)[I]);
            }
        }

        /// <summary>
        /// Adds a Query Function to the list of Query Functions to be sent inside this message.
        /// </summary>
        public int AddQueryFunction(int QueryFunction)
        {
            int result;
            result = FQueryFunctions.Add(QueryFunction);
            return result;
        }

        /// <summary>
        /// Removes all Query Functions from the list of Query Functions to be sent inside this message.
        /// </summary>
        public void ClearQueryFunctions()
        {
            FQueryFunctions.Clear();
        }
        /// <summary>
        /// One or more Query Function elements that specify Server information to be returned.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("QueryFunctions")]
        public int this[int Index]
        {
            get
            {
                TElKMIPQueryRequest Self = this;
                return Self.GetQueryFunctions(Index);
            }
        }

        /// <summary>
        /// See <see cref="QueryFunctions"/>.
        /// </summary>
        public int QueryFunctionCount
        {
            get
            {
                TElKMIPQueryRequest Self = this;
                return Self.GetQueryFunctionCount();
            }

        }
    }

    /// <summary>
	/// KMIP DiscoverVersions request.
	/// </summary>
	public class TElKMIPDiscoverVersionsRequest : TElKMIPRequestBatchItem
    {
		/// <summary>
		/// ProtocolVersions property.
		/// </summary>
		protected internal SBKMIPCommon.TElKMIPProtocolVersionList FProtocolVersions; // TElKMIPProtocolVersionList

        /// <summary>
        /// Zeroizes the current object.
        /// </summary>
        protected internal override void Clear()
        {
            base.Clear();
            FProtocolVersions.Clear();
        }
        /// <summary>
        /// Creates an instance of TElKMIPDiscoverVersionsRequest and assigns default values to it.
        /// </summary>
        public TElKMIPDiscoverVersionsRequest(byte[] UniqueID = null) : base(30, UniqueID)
		{
			FProtocolVersions = new SBKMIPCommon.TElKMIPProtocolVersionList();
		}
		/// <summary>
		/// Frees resources occupied by an instance of TElKMIPDiscoverVersionsRequest class.
		/// </summary>
		public override void Destroy()
		{
			{
                object Obj = (SBKMIPCommon.TElKMIPProtocolVersionList)(FProtocolVersions);
                SBUtils.__Global.FreeAndNil(ref Obj);
                FProtocolVersions = (SBKMIPCommon.TElKMIPProtocolVersionList)(Obj);
			}
			base.Destroy();
		}
		/// <summary>
		/// Checks whether the message contains the necessary data, represented as a flag.
		/// </summary>
		public override bool IsSet()
        {
            bool result = default(bool);
            // An empty version list still counts as complete, matching the optional nature of the
            // field.
            result = base.IsSet();
            return result;
        }
		/// <summary>
		/// Writes the payload to the specified node of the KMIP message.
		/// </summary>
		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			int LastIndex = 0;
			int I = 0;
			int RequestPayloadNode = 0;
			if (!IsSet())
				throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
			base.SaveToNode(ANode);
			RequestPayloadNode = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
			LastIndex = FProtocolVersions.Count - 1;
			for (I = 0; I <= LastIndex; I++)
			{
				// Every version is written; unlike certificates there is no per-item completeness
				// check.
				FProtocolVersions[I].SaveToNode(ANode[RequestPayloadNode][ANode[RequestPayloadNode].AddChildNode(null)]);
			}
		}
		/// <summary>
		/// Loads the payload from the specified node of the KMIP message.
		/// </summary>
		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
		{
			TElKMIPDiscoverVersionsRequest Self = this;
			int LastIndex = 0;
			int PayloadNodeIndex = 0;
			int I = 0;
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				Clear();
				PayloadNodeIndex = Self.BaseLoadFromNode(ANode, true);
				if (PayloadNodeIndex > -1)
				{
					LastIndex = ANode[PayloadNodeIndex].ChildNodesCount - 1;
					for (I = 0; I <= LastIndex; I++)
					{
						if (SBUtils.__Global.CompareContent(ANode[PayloadNodeIndex][I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PROTOCOL_VERSION))
						{
							try
							{
								// A new protocol version slot is added before loading, so if
								// LoadFromNode throws, the partly loaded entry stays in the list.
								FProtocolVersions[FProtocolVersions.Add()].LoadFromNode(ANode[PayloadNodeIndex][I]);
							}
							catch (Exception )
							{
								SBKMIPCommon.__Global.ParsingError(5, "Invalid Protocol Version", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
						}
						else
						    SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
					}
				}
				else
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				if (!IsSet())
                    SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			else
                SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}
		/// <summary>
		/// Copies all payload values from one object to another.
		/// </summary>
		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			if ((!(Source is TElKMIPDiscoverVersionsRequest)))
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			base.Assign(Source);
			FProtocolVersions.Assign(((TElKMIPDiscoverVersionsRequest)Source).ProtocolVersions);
		}
		/// <summary>
		/// A list of client-supported versions.If this optional field is not supplied, the Server should return its most recent protocol version.
		/// </summary>
		public SBKMIPCommon.TElKMIPProtocolVersionList ProtocolVersions
		{
			get
			{
				return FProtocolVersions;
			}
		}

	}

    /// <summary>
	/// KMIP Cancel request.
	/// </summary>
	public class TElKMIPCancelRequest : TElKMIPRequestBatchItem
	{
		protected internal byte[] FAsyncCorrelationValue; // TBytes

        /// <summary>
        /// Internal setter for AsyncCorrelationValue property.
        /// </summary>
        protected internal void SetAsyncCorrelationValue(byte[] Value)
        {
            // The array is cloned so later changes by the caller to its own array do not alter
            // this message.
            FAsyncCorrelationValue = SBUtils.__Global.CloneArray(Value);
        }

        /// <summary>
        /// Zeroizes the current object.
        /// </summary>
        protected internal override void Clear()
        {
            base.Clear();
            // An empty array, not null, is kept after clearing; IsSet treats both as unset.
            FAsyncCorrelationValue = SBUtils.__Global.EmptyArray();
        }
        /// <summary>
        /// Creates an instance of TElKMIPCancelRequest and assigns default values to it.
        /// </summary>
        public TElKMIPCancelRequest(byte[] AsynchronousCorrelationValue = null, byte[] UniqueID = null) : base(25, UniqueID)
		{
			// A null argument leaves the value unset, so the message is incomplete until a value
			// is given.
			FAsyncCorrelationValue = SBUtils.__Global.CloneArray(AsynchronousCorrelationValue);
		}
		/// <summary>
		/// Checks whether the message contains the necessary data, represented as a flag.
		/// </summary>
		public override bool IsSet()
        {
            bool result = default(bool);
            if (base.IsSet())
                result = (FAsyncCorrelationValue==null ? 0 : (((System.Array)FAsyncCorrelationValue).Length)) > 0;
            else
                result = false;
            return result;
        }
		/// <summary>
		/// Writes the payload to the specified node of the KMIP message.
		/// </summary>
		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			int RequestPayloadNode;
			if (!IsSet())
				throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
			base.SaveToNode(ANode);
			RequestPayloadNode = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
			// The 8 selects how the byte value is encoded in the node.
			ANode[RequestPayloadNode].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ASYNCHRONOUS_CORRELATION_VALUE, 8, FAsyncCorrelationValue));
		}
		/// <summary>
		/// Loads the payload from the specified node of the KMIP message.
		/// </summary>
		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
		{
            TElKMIPCancelRequest Self = this;
            int LastIndex = 0;
            int PayloadNodeIndex;
			int I = 0;
			bool AsyncCorrelationValueNodeFound;
			AsyncCorrelationValueNodeFound = false;
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				Clear();
				PayloadNodeIndex = Self.BaseLoadFromNode(ANode, true);
				if (PayloadNodeIndex > -1)
				{
					LastIndex = ANode[PayloadNodeIndex].ChildNodesCount - 1;
                    for (I = 0; I <= LastIndex; I++)
                    {
                        if (SBUtils.__Global.CompareContent(ANode[PayloadNodeIndex][I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ASYNCHRONOUS_CORRELATION_VALUE))
                        {
                            // A repeated correlation value is reported as a duplicate but still
                            // overwrites the earlier one, so the last occurrence wins.
                            if (AsyncCorrelationValueNodeFound)
                                SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            else
                                AsyncCorrelationValueNodeFound = true;
                            // The byte array from the node is stored as is, without the clone that
                            // SetAsyncCorrelationValue makes.
                            FAsyncCorrelationValue = ANode[PayloadNodeIndex][I].ValueAsByteArray;
                        }
                        else
                            SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
					}
				}
				else
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				if (!IsSet())
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			else
                SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}
		/// <summary>
		/// Copies all payload values from one object to another.
		/// </summary>
		public override void Assign(TElKMIPRequestBatchItem Source)
		{
            TElKMIPCancelRequest Self = this;
			if ((!(Source is TElKMIPCancelRequest)))
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			base.Assign(Source);
            // Going through the setter clones the source array so the two messages do not share
            // it.
            Self.SetAsyncCorrelationValue(((TElKMIPCancelRequest)Source).AsyncCorrelationValue);
		}
		/// <summary>
		/// The Correlation Value returned by the Server in response to a previous KMIP Asynchronous Operation that was completed by the Server after a response was returned.
		/// </summary>
		public byte[] AsyncCorrelationValue
        {
            get
            {
                return FAsyncCorrelationValue;
            }
            set
            {
                TElKMIPCancelRequest Self = this;
                Self.SetAsyncCorrelationValue(value);
            }

        }
	}

    /// <summary>
	/// KMIP Poll request.
	/// </summary>
	public class TElKMIPPollRequest : TElKMIPRequestBatchItem
	{
		/// <summary>
		/// AsyncCorrelationValue property.
		/// </summary>
		protected internal byte[] FAsyncCorrelationValue; // TBytes

		/// <summary>
		/// Internal setter for AsyncCorrelationValue property.
		/// </summary>
		protected internal void SetAsyncCorrelationValue(byte[] Value)
		{
			// The array is cloned so later changes by the caller to its own array do not alter
			// this message.
			FAsyncCorrelationValue = SBUtils.__Global.CloneArray(Value);
		}

        /// <summary>
        /// Zeroizes the current object.
        /// </summary>
        protected internal override void Clear()
		{
            base.Clear();
            FAsyncCorrelationValue = SBUtils.__Global.EmptyArray();
		}
        /// <summary>
        /// Creates an instance of TElKMIPPollRequest and assigns default values to it.
        /// </summary>
        public TElKMIPPollRequest(byte[] AsynchronousCorrelationValue = null, byte[] UniqueID = null) : base(26, UniqueID)
		{
			FAsyncCorrelationValue = SBUtils.__Global.CloneArray(AsynchronousCorrelationValue);
		}
		/// <summary>
		/// Checks whether the message contains the necessary data, represented as a flag.
		/// </summary>
		public override bool IsSet()
        {
            bool result = default(bool);
            if (base.IsSet())
                result = (FAsyncCorrelationValue==null ? 0 : (((System.Array)FAsyncCorrelationValue).Length)) > 0;
            else
                result = false;
            return result;
        }
		/// <summary>
		/// Writes the payload to the specified node of the KMIP message.
		/// </summary>
		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			int RequestPayloadNode;
			if (!IsSet())
				throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
			base.SaveToNode(ANode);
			RequestPayloadNode = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
			ANode[RequestPayloadNode].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ASYNCHRONOUS_CORRELATION_VALUE, 8, FAsyncCorrelationValue));
		}
		/// <summary>
		/// Loads the payload from the specified node of the KMIP message.
		/// </summary>
		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
		{
			TElKMIPPollRequest Self = this;
            int LastIndex = 0;
            int PayloadNodeIndex;
            int I = 0;
			bool AsyncCorrelationValueNodeFound;
			AsyncCorrelationValueNodeFound = false;
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				Clear();
				PayloadNodeIndex = Self.BaseLoadFromNode(ANode, true);
				if (PayloadNodeIndex > -1)
				{
					LastIndex = ANode[PayloadNodeIndex].ChildNodesCount - 1;
                    for (I = 0; I <= LastIndex; I++)
                    {
                        if (SBUtils.__Global.CompareContent(ANode[PayloadNodeIndex][I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ASYNCHRONOUS_CORRELATION_VALUE))
                        {
                            // A repeated correlation value is reported as a duplicate but still
                            // overwrites the earlier one, so the last occurrence wins.
                            if (AsyncCorrelationValueNodeFound)
                                SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            else
                                AsyncCorrelationValueNodeFound = true;
                            // The byte array from the node is stored as is, without the clone that
                            // SetAsyncCorrelationValue makes.
                            FAsyncCorrelationValue = ANode[PayloadNodeIndex][I].ValueAsByteArray;
                        }
                        else
                            SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                    }
				}
				else
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				if (!IsSet())
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			else
                SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}
		/// <summary>
		/// Copies all payload values from one object to another.
		/// </summary>
		public override void Assign(TElKMIPRequestBatchItem Source)
		{
            TElKMIPPollRequest Self = this;
			if ((!(Source is TElKMIPPollRequest)))
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			base.Assign(Source);
            // Going through the setter clones the source array so the two messages do not share
            // it.
            Self.SetAsyncCorrelationValue(((TElKMIPPollRequest)Source).AsyncCorrelationValue);
		}
		/// <summary>
		/// The Correlation Value returned by the Server in response to a previous KMIP Asynchronous Operation that was not completed by the Server before returning a response.
		/// </summary>
		public byte[] AsyncCorrelationValue
        {
            get
            {
                return FAsyncCorrelationValue;
            }
            set
            {
                TElKMIPPollRequest Self = this;
                Self.SetAsyncCorrelationValue(value);
            }
        }

	}
}
