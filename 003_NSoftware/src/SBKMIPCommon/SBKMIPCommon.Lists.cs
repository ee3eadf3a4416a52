/*
 * Holds the derivation parameters and protocol version values and saves them to and loads them
 * from a TElKMIPNode tree. It also provides typed lists of certificate, extension, profile,
 * validation, capability and protocol-version entries. SaveToNode sets the node's tag and type and
 * then appends one child per filled field. LoadFromNode checks the tag, clears the object, and
 * then matches each child by tag name. Each list wraps an ArrayList: Add creates a default item
 * and returns its index, and callers fill that item through the indexer. Assign rebuilds a list by
 * adding one new item per source item and copying into it.
 */
using System;
using SBCustomCertStorage;
using System.Collections;
using SBStrUtils;
using SBEncoding;
using SBUdts;
using SBKMIPAttributes;
using SBKMIPAuthentication;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
using SBKMIPErrorDescription;
using SBKMIPFunctions;
using SBKMIPKeyBlocks;
using SBKMIPKeyMaterial;
using SBKMIPKeyValues;
using SBKMIPPayloadClient;
using SBKMIPPayloadServer;
using SBKMIPTemplateAttribute;
using SBTime;
using SBCustomCertStorageBase;
using SBConstants;
using SBASN1Tree;
using SBAlgorithmIdentifier;
using SBPEM;
using SBKeyStorage;
using SBSymmetricCrypto;
using SBRSA;
using SBDSA;
using SBCryptoProv;
using SBECC;
using SBKMIPDecoder;
using SBX509;
using SBJSON;
using SBX509Crl;
using SBUtils;
using SBTimestampClient;
using SBSymmetricKeyCommon;

namespace SBKMIPCommon
{
	/// <summary>
	/// Derivation parameters: an optional owned cryptographic-parameters object, three byte arrays
	/// and an iteration count guarded by a separate flag.
	/// </summary>
	public class TElKMIPDerivationParameters : SBBaseClasses.TSBDisposableBase 
	{
		
		/// <summary>
		/// Owned by this object. It is freed whenever it is replaced or cleared and is null when no
		/// parameters are present.
		/// </summary>
		protected internal SBKMIPAttributes.TElKMIPCryptographicParameters FCryptographicParameters;
		
		protected internal byte[] FInitializationVector;
		
		protected internal byte[] FDerivationData;
		
		protected internal byte[] FSalt;
		
		/// <summary>
		/// Meaningful only while FIsSetIterationCount is true. Clear resets the flag but leaves
		/// this value as it was.
		/// </summary>
		protected internal int FIterationCount;
		
		/// <summary>
		/// Tracks whether an iteration count was given, so a count of zero can still be saved once
		/// it has been set.
		/// </summary>
		protected internal bool FIsSetIterationCount;

		#region Internal methods
		
		/// <summary>
		/// Frees any current parameters and then stores a new object filled by Assign from Value.
		/// The caller's object is never stored, so the caller keeps ownership of it. A null Value
		/// leaves the field null.
		/// </summary>
		protected internal void SetCryptographicParameters(SBKMIPAttributes.TElKMIPCryptographicParameters Value)
		{
			TElKMIPDerivationParameters __self = this;
			if (__self.CryptographicParameters != null)
			{
				// FreeAndNil takes an object by reference, so the field is copied into a
				// temporary, freed, and the result is cast back into the field.
				object __temp_as_0 = this.FCryptographicParameters;
			    SBUtils.__Global.FreeAndNil(ref __temp_as_0);
				this.FCryptographicParameters = (SBKMIPAttributes.TElKMIPCryptographicParameters) __temp_as_0;
			}
			
			if (Value != null)
			{
				this.FCryptographicParameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
				this.FCryptographicParameters.Assign(Value);
			}
			
		}
		
		protected internal void SetInitializationVector(byte[] Value)
		{
			FInitializationVector = SBUtils.__Global.CloneArray(Value);
		}
		
		protected internal void SetDerivationData(byte[] Value)
		{
			FDerivationData = SBUtils.__Global.CloneArray(Value);
		}
		
		protected internal void SetSalt(byte[] Value)
		{
			FSalt = SBUtils.__Global.CloneArray(Value);
		}
		
		/// <summary>
		/// Setting the count through here marks it as set. Both the IterationCount property and
		/// LoadFromNode go through this method.
		/// </summary>
		protected internal void SetIterationCount(int Value)
		{
			this.FIsSetIterationCount = true;
			this.FIterationCount = Value;
		}


		#endregion

		#region Public methods

		
		
		/// <summary>
		/// Runs Clear so that a new object starts with empty arrays, no cryptographic parameters
		/// and no iteration count.
		/// </summary>
		public TElKMIPDerivationParameters() : base()
		{
			TElKMIPDerivationParameters __self = this;
			this.FCryptographicParameters = null;
			__self.Clear();
		}
		
		/// <summary>
		/// Returns the object to its constructed state. LoadFromNode and Assign call it first, so
		/// fields missing from their input end up empty.
		/// </summary>
		public void Clear()
		{
			TElKMIPDerivationParameters __self = this;
			if (__self.CryptographicParameters != null)
			{
				object __temp_as_1 = this.FCryptographicParameters;
			    SBUtils.__Global.FreeAndNil(ref __temp_as_1);
				this.FCryptographicParameters = (SBKMIPAttributes.TElKMIPCryptographicParameters) __temp_as_1;
			}
			
			this.FIsSetIterationCount = false;
			// Empty arrays have Length 0, so SaveToNode writes no child for them.
			this.FInitializationVector = SBUtils.__Global.EmptyArray();
			this.FDerivationData = SBUtils.__Global.EmptyArray();
			this.FSalt = SBUtils.__Global.EmptyArray();
		}
		
		/// <summary>
		/// Returns true whatever the fields hold, so the IsSet checks in SaveToNode and
		/// LoadFromNode pass for an empty object as well.
		/// </summary>
		public bool IsSet()
		{
			bool result = false;
			result = true;
			return result;
		}
		
		/// <summary>
		/// Writes only the fields that hold content, in this order: cryptographic parameters,
		/// initialization vector, derivation data, salt, iteration count. ANode should be a fresh
		/// node, because children are appended to whatever it already holds.
		/// </summary>
		public void SaveToNode(TElKMIPNode ANode)
		{
			TElKMIPDerivationParameters __self = this;
			if (!__self.IsSet())
				throw new EElKMIPError("Invalid Derivation Parameters");
			
			ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DERIVATION_PARAMETERS;
			ANode.TagType = 0x01;
			// AddChildNode(null) returns the index of a new empty child, and the parameters object
			// fills that child itself.
			if ((this.FCryptographicParameters != null) && this.FCryptographicParameters.IsSet())
				this.FCryptographicParameters.SaveToNode(ANode[ANode.AddChildNode(null)], false);
			
			if (SBUtils.__Global.Length(FInitializationVector) > 0)
				ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INITIALIZATION_VECTOR, 0x08, FInitializationVector));
			
			if (SBUtils.__Global.Length(FDerivationData) > 0)
				ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DERIVATION_DATA, 0x08, FDerivationData));
			
			if (SBUtils.__Global.Length(FSalt) > 0)
				ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SALT, 0x08, FSalt));
			
			// Depends on the flag, not the value. After IterationCount = 0 the count is still
			// written as a child with value 0.
			if (this.FIsSetIterationCount)
				ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ITERATION_COUNT, 0x02, FIterationCount, null));
		}
		
		/// <summary>
		/// Throws "Wrong Tag Name" when the node is not a derivation-parameters node. Children with
		/// unknown tags are ignored. When a tag repeats, the later child's value replaces the
		/// earlier one.
		/// </summary>
		public void LoadFromNode(TElKMIPNode ANode)
		{
			TElKMIPDerivationParameters __self = this;
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DERIVATION_PARAMETERS))
			{
				__self.Clear();
				int i = 0;
				// Iterates i from 0 to ChildNodesCount - 1 and skips the loop when there are no
				// children. For example, with 3 children stop becomes 2, is raised to 3, and i
				// takes the values 0, 1 and 2.
				int stop___0 = ANode.ChildNodesCount - 1;
				if (i <= stop___0)
				{
					stop___0++;
					do
					{
						if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRYPTOGRAPHIC_PARAMETERS))
						{
							// A new parameters object is created and loaded from the child. It
							// becomes the field value.
							this.FCryptographicParameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
							this.FCryptographicParameters.LoadFromNode(ANode[i], false);
						}
						
						if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INITIALIZATION_VECTOR))
							FInitializationVector = SBUtils.__Global.CloneArray(ANode[i].ValueAsByteArray);
						
						if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DERIVATION_DATA))
							FDerivationData = SBUtils.__Global.CloneArray(ANode[i].ValueAsByteArray);
						
						if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SALT))
							FSalt = SBUtils.__Global.CloneArray(ANode[i].ValueAsByteArray);
						
						if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ITERATION_COUNT))
							__self.SetIterationCount(ANode[i].ValueAsInteger);
						
						i++;
					} while (i != stop___0);
				}
				
				if (!__self.IsSet())
					throw new EElKMIPError("Invalid Derivation Parameters");
			}
			else
				throw new EElKMIPError("Wrong Tag Name");
		}
		
		/// <summary>
		/// Copies every field from Source, so Source must not be null. The byte arrays and the
		/// cryptographic parameters go through the same setters the properties use.
		/// </summary>
		public void Assign(TElKMIPDerivationParameters Source)
		{
			TElKMIPDerivationParameters __self = this;
			__self.Clear();
			__self.SetInitializationVector(Source.InitializationVector);
			__self.SetDerivationData(Source.DerivationData);
			__self.SetSalt(Source.Salt);
			// Both the count and the flag are copied directly rather than through
			// SetIterationCount. This keeps an unset count in Source unset in the copy.
			FIterationCount = Source.IterationCount;
			FIsSetIterationCount = Source.IsSetIterationCount;
			__self.SetCryptographicParameters(Source.CryptographicParameters);
		}

		#endregion

		#region Public properties


		public SBKMIPAttributes.TElKMIPCryptographicParameters CryptographicParameters
		{
			get { return FCryptographicParameters; }
			// Assigning stores a copy made by SetCryptographicParameters, not the given instance.
			set { TElKMIPDerivationParameters __self = this;__self.SetCryptographicParameters(value); }
		}
		
		public byte[] InitializationVector
		{
			get { return FInitializationVector; }
			set { TElKMIPDerivationParameters __self = this;__self.SetInitializationVector(value); }
		}
		
		public byte[] DerivationData
		{
			get { return FDerivationData; }
			set { TElKMIPDerivationParameters __self = this;__self.SetDerivationData(value); }
		}
		
		public byte[] Salt
		{
			get { return FSalt; }
			set { TElKMIPDerivationParameters __self = this;__self.SetSalt(value); }
		}
		
		public int IterationCount
		{
			get { return FIterationCount; }
			// Any assignment, including 0, makes IsSetIterationCount true.
			set { TElKMIPDerivationParameters __self = this;__self.SetIterationCount(value); }
		}
		
		public bool IsSetIterationCount
		{
			get { return FIsSetIterationCount; }
		}

		#endregion

	}
	
	/// <summary>
	/// An ordered list of certificate objects owned by the list. Items are created only by Add.
	/// </summary>
	public class TElKMIPCertificateList : SBBaseClasses.TSBDisposableBase 
	{
		
		protected internal SBLists.ArrayList FCertificates;

		#region Internal methods
		
		/// <summary>
		/// Returns null for an index at or past Count instead of throwing. Only this upper bound is
		/// checked here.
		/// </summary>
		protected internal TElKMIPCertificateObject GetItems(int Index)
		{
			TElKMIPCertificateObject result;
			if (Index < this.FCertificates.Count)
				result = this.FCertificates[Index] as TElKMIPCertificateObject;
			else
				result = null;
			
			return result;
		}
		
		protected internal int GetCount()
		{
			int result = this.FCertificates.Count;
			return result;
		}


		#endregion

		#region Public methods

		
		
		public TElKMIPCertificateList() : base()
		{
			FCertificates = new SBLists.ArrayList();
		}
		
		/// <summary>
		/// Empties the list if it has entries, frees the ArrayList, and then runs the base
		/// teardown.
		/// </summary>
		public override void Destroy()
		{
			TElKMIPCertificateList __self = this;
			if (FCertificates.Count > 0)
				__self.Clear();
			
			object __temp_as_2 = this.FCertificates;
		    SBUtils.__Global.FreeAndNil(ref __temp_as_2);
			this.FCertificates = (SBLists.ArrayList) __temp_as_2;
			base.Destroy();
		}
		
		/// <summary>
		/// Clears this list and then appends one new item per source item, copying each with the
		/// item's Assign. A null Source leaves the list empty.
		/// </summary>
		public void Assign(TElKMIPCertificateList Source)
		{
			TElKMIPCertificateList __self = this;
			__self.Clear();
			if (Source != null)
			{
				int I, J;
				int stop___1 = Source.Count - 1;
				I = 0;
				if (I <= stop___1)
				{
					stop___1++;
					do
					{
						// Add returns the new item's position. With a two-item source the returned
						// indexes are 0 and 1, matching I.
						J = __self.Add();
						__self.GetItems(J).Assign(Source[I]);
						I++;
					} while (I != stop___1);
				}
				
			}
			
		}
		
		/// <summary>
		/// Calls Free on the item at Index before removing its slot, so the item must not be used
		/// after this call. Later items shift down by one.
		/// </summary>
		public void Remove(int Index)
		{
			(this.FCertificates[Index] as TElKMIPCertificateObject).Free();
			FCertificates.RemoveAt(Index);
		}
		
		/// <summary>
		/// Appends a default-constructed certificate object and returns its index for filling
		/// through the indexer.
		/// </summary>
		public int Add()
		{
			int result = FCertificates.Add(new TElKMIPCertificateObject());
			return result;
		}
		
		/// <summary>
		/// Removes every entry from the underlying ArrayList.
		/// </summary>
		public void Clear()
		{
			FCertificates.Clear();
		}

		#endregion

		#region Public properties


		/// <summary>
		/// Read-only indexer that forwards to GetItems, so an out-of-range upper index yields null.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElKMIPCertificateObject this[int Index]
		{
			get { TElKMIPCertificateList __self = this;return __self.GetItems(Index); }
		}
		
		public int Count
		{
			get { TElKMIPCertificateList __self = this;return __self.GetCount(); }
		}

		#endregion

	}
	
	/// <summary>
	/// A list of extension information entries, managed the same way as the certificate list: Add
	/// creates, Remove frees, Assign copies item by item.
	/// </summary>
	public class TElKMIPExtensionInformationList : SBBaseClasses.TSBDisposableBase 
	{
		
		protected internal SBLists.ArrayList FItems;

		#region Internal methods
		
		protected internal TElKMIPExtensionInformation GetItems(int Index)
		{
			TElKMIPExtensionInformation result;
			if (Index < this.FItems.Count)
				result = this.FItems[Index] as TElKMIPExtensionInformation;
			else
				result = null;
			
			return result;
		}
		
		protected internal int GetCount()
		{
			int result = this.FItems.Count;
			return result;
		}


		#endregion

		#region Public methods

		
		
		public TElKMIPExtensionInformationList() : base()
		{
			FItems = new SBLists.ArrayList();
		}
		
		public override void Destroy()
		{
			TElKMIPExtensionInformationList __self = this;
			if (FItems.Count > 0)
				__self.Clear();
			
			object __temp_as_3 = this.FItems;
		    SBUtils.__Global.FreeAndNil(ref __temp_as_3);
			this.FItems = (SBLists.ArrayList) __temp_as_3;
			base.Destroy();
		}
		
		public void Assign(TElKMIPExtensionInformationList Source)
		{
			TElKMIPExtensionInformationList __self = this;
			__self.Clear();
			if (Source != null)
			{
				int I, J;
				int stop___2 = Source.Count - 1;
				I = 0;
				if (I <= stop___2)
				{
					stop___2++;
					do
					{
						J = __self.Add();
						__self.GetItems(J).Assign(Source[I]);
						I++;
					} while (I != stop___2);
				}
				
			}
			
		}
		
		public void Remove(int Index)
		{
			(this.FItems[Index] as TElKMIPExtensionInformation).Free();
			FItems.RemoveAt(Index);
		}
		
		public int Add()
		{
			int result = FItems.Add(new TElKMIPExtensionInformation(""));
			return result;
		}
		
		public void Clear()
		{
			FItems.Clear();
		}

		#endregion

		#region Public properties


		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElKMIPExtensionInformation this[int Index]
		{
			get { TElKMIPExtensionInformationList __self = this;return __self.GetItems(Index); }
		}
		
		public int Count
		{
			get { TElKMIPExtensionInformationList __self = this;return __self.GetCount(); }
		}

		#endregion

	}
	
	/// <summary>
	/// A list of profile information entries with the same Add, Remove, Assign and indexer behavior
	/// as the other lists here.
	/// </summary>
	public class TElKMIPProfileInformationList : SBBaseClasses.TSBDisposableBase 
	{
		
		protected internal SBLists.ArrayList FItems;

		#region Internal methods
		
		protected internal TElKMIPProfileInformation GetItems(int Index)
		{
			TElKMIPProfileInformation result;
			if (Index < this.FItems.Count)
				result = this.FItems[Index] as TElKMIPProfileInformation;
			else
				result = null;
			
			return result;
		}
		
		protected internal int GetCount()
		{
			int result = this.FItems.Count;
			return result;
		}


		#endregion

		#region Public methods

		
		
		public TElKMIPProfileInformationList() : base()
		{
			FItems = new SBLists.ArrayList();
		}
		
		public override void Destroy()
		{
			TElKMIPProfileInformationList __self = this;
			if (FItems.Count > 0)
				__self.Clear();
			
			object __temp_as_4 = this.FItems;
		    SBUtils.__Global.FreeAndNil(ref __temp_as_4);
			this.FItems = (SBLists.ArrayList) __temp_as_4;
			base.Destroy();
		}
		
		public void Assign(TElKMIPProfileInformationList Source)
		{
			TElKMIPProfileInformationList __self = this;
			__self.Clear();
			if (Source != null)
			{
				int I, J;
				int stop___3 = Source.Count - 1;
				I = 0;
				if (I <= stop___3)
				{
					stop___3++;
					do
					{
						J = __self.Add();
						__self.GetItems(J).Assign(Source[I]);
						I++;
					} while (I != stop___3);
				}
				
			}
			
		}
		
		public void Remove(int Index)
		{
			(this.FItems[Index] as TElKMIPProfileInformation).Free();
			FItems.RemoveAt(Index);
		}
		
		public int Add()
		{
			int result = FItems.Add(new TElKMIPProfileInformation());
			return result;
		}
		
		public void Clear()
		{
			FItems.Clear();
		}

		#endregion

		#region Public properties


		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElKMIPProfileInformation this[int Index]
		{
			get { TElKMIPProfileInformationList __self = this;return __self.GetItems(Index); }
		}
		
		public int Count
		{
			get { TElKMIPProfileInformationList __self = this;return __self.GetCount(); }
		}

		#endregion

	}
	
	/// <summary>
	/// A list of validation information entries with the same Add, Remove, Assign and indexer
	/// behavior as the other lists here.
	/// </summary>
	public class TElKMIPValidationInformationList : SBBaseClasses.TSBDisposableBase 
	{
		
		protected internal SBLists.ArrayList FItems;

		#region Internal methods
		
		protected internal TElKMIPValidationInformation GetItems(int Index)
		{
			TElKMIPValidationInformation result;
			if (Index < this.FItems.Count)
				result = this.FItems[Index] as TElKMIPValidationInformation;
			else
				result = null;
			
			return result;
		}
		
		protected internal int GetCount()
		{
			int result = this.FItems.Count;
			return result;
		}


		#endregion

		#region Public methods

		
		
		public TElKMIPValidationInformationList() : base()
		{
			FItems = new SBLists.ArrayList();
		}
		
		public override void Destroy()
		{
			TElKMIPValidationInformationList __self = this;
			if (FItems.Count > 0)
				__self.Clear();
			
			object __temp_as_5 = this.FItems;
		    SBUtils.__Global.FreeAndNil(ref __temp_as_5);
			this.FItems = (SBLists.ArrayList) __temp_as_5;
			base.Destroy();
		}
		
		public void Assign(TElKMIPValidationInformationList Source)
		{
			TElKMIPValidationInformationList __self = this;
			__self.Clear();
			if (Source != null)
			{
				int I, J;
				int stop___4 = Source.Count - 1;
				I = 0;
				if (I <= stop___4)
				{
					stop___4++;
					do
					{
						J = __self.Add();
						__self.GetItems(J).Assign(Source[I]);
						I++;
					} while (I != stop___4);
				}
				
			}
			
		}
		
		public void Remove(int Index)
		{
			(this.FItems[Index] as TElKMIPValidationInformation).Free();
			FItems.RemoveAt(Index);
		}
		
		public int Add()
		{
			int result = FItems.Add(new TElKMIPValidationInformation());
			return result;
		}
		
		public void Clear()
		{
			FItems.Clear();
		}

		#endregion

		#region Public properties


		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElKMIPValidationInformation this[int Index]
		{
			get { TElKMIPValidationInformationList __self = this;return __self.GetItems(Index); }
		}
		
		public int Count
		{
			get { TElKMIPValidationInformationList __self = this;return __self.GetCount(); }
		}

		#endregion

	}
	
	/// <summary>
	/// A list of capability information entries with the same Add, Remove, Assign and indexer
	/// behavior as the other lists here.
	/// </summary>
	public class TElKMIPCapabilityInformationList : SBBaseClasses.TSBDisposableBase 
	{
		
		protected internal SBLists.ArrayList FItems;

		#region Internal methods
		
		protected internal TElKMIPCapabilityInformation GetItems(int Index)
		{
			TElKMIPCapabilityInformation result;
			if (Index < this.FItems.Count)
				result = this.FItems[Index] as TElKMIPCapabilityInformation;
			else
				result = null;
			
			return result;
		}
		
		protected internal int GetCount()
		{
			int result = this.FItems.Count;
			return result;
		}


		#endregion

		#region Public methods

		
		
		public TElKMIPCapabilityInformationList() : base()
		{
			FItems = new SBLists.ArrayList();
		}
		
		public override void Destroy()
		{
			TElKMIPCapabilityInformationList __self = this;
			if (FItems.Count > 0)
				__self.Clear();
			
			object __temp_as_6 = this.FItems;
		    SBUtils.__Global.FreeAndNil(ref __temp_as_6);
			this.FItems = (SBLists.ArrayList) __temp_as_6;
			base.Destroy();
		}
		
		public void Assign(TElKMIPCapabilityInformationList Source)
		{
			TElKMIPCapabilityInformationList __self = this;
			__self.Clear();
			if (Source != null)
			{
				int I, J;
				int stop___5 = Source.Count - 1;
				I = 0;
				if (I <= stop___5)
				{
					stop___5++;
					do
					{
						J = __self.Add();
						__self.GetItems(J).Assign(Source[I]);
						I++;
					} while (I != stop___5);
				}
				
			}
			
		}
		
		public void Remove(int Index)
		{
			(this.FItems[Index] as TElKMIPCapabilityInformation).Free();
			FItems.RemoveAt(Index);
		}
		
		public int Add()
		{
			int result = FItems.Add(new TElKMIPCapabilityInformation());
			return result;
		}
		
		public void Clear()
		{
			FItems.Clear();
		}

		#endregion

		#region Public properties


		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElKMIPCapabilityInformation this[int Index]
		{
			get { TElKMIPCapabilityInformationList __self = this;return __self.GetItems(Index); }
		}
		
		public int Count
		{
			get { TElKMIPCapabilityInformationList __self = this;return __self.GetCount(); }
		}

		#endregion

	}
	
	/// <summary>
	/// A list of protocol versions with the same Add, Remove, Assign and indexer behavior as the
	/// other lists here.
	/// </summary>
	public class TElKMIPProtocolVersionList : SBBaseClasses.TSBDisposableBase 
	{
		
		protected internal SBLists.ArrayList FItems;

		#region Internal methods
		
		protected internal TElKMIPProtocolVersion GetItems(int Index)
		{
			TElKMIPProtocolVersion result;
			if (Index < this.FItems.Count)
				result = this.FItems[Index] as TElKMIPProtocolVersion;
			else
				result = null;
			
			return result;
		}
		
		protected internal int GetCount()
		{
			int result = this.FItems.Count;
			return result;
		}


		#endregion

		#region Public methods

		
		
		public TElKMIPProtocolVersionList() : base()
		{
			FItems = new SBLists.ArrayList();
		}
		
		public override void Destroy()
		{
			TElKMIPProtocolVersionList __self = this;
			if (FItems.Count > 0)
				__self.Clear();
			
			object __temp_as_7 = this.FItems;
		    SBUtils.__Global.FreeAndNil(ref __temp_as_7);
			this.FItems = (SBLists.ArrayList) __temp_as_7;
			base.Destroy();
		}
		
		public void Assign(TElKMIPProtocolVersionList Source)
		{
			TElKMIPProtocolVersionList __self = this;
			__self.Clear();
			if (Source != null)
			{
				int I, J;
				int stop___6 = Source.Count - 1;
				I = 0;
				if (I <= stop___6)
				{
					stop___6++;
					do
					{
						J = __self.Add();
						__self.GetItems(J).Assign(Source[I]);
						I++;
					} while (I != stop___6);
				}
				
			}
			
		}
		
		public void Remove(int Index)
		{
			(this.FItems[Index] as TElKMIPProtocolVersion).Free();
			FItems.RemoveAt(Index);
		}
		
		public int Add()
		{
			// The new entry is version 0.0, which counts as unset. It must get a major or minor
			// value above zero before its SaveToNode will succeed.
			int result = FItems.Add(new TElKMIPProtocolVersion(0, 0));
			return result;
		}
		
		public void Clear()
		{
			FItems.Clear();
		}

		#endregion

		#region Public properties


		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElKMIPProtocolVersion this[int Index]
		{
			get { TElKMIPProtocolVersionList __self = this;return __self.GetItems(Index); }
		}
		
		public int Count
		{
			get { TElKMIPProtocolVersionList __self = this;return __self.GetCount(); }
		}

		#endregion

	}
	
	/// <summary>
	/// A protocol version held as a major and a minor integer. It is considered set when either
	/// part is positive.
	/// </summary>
	public class TElKMIPProtocolVersion : SBBaseClasses.TSBDisposableBase 
	{
		
		protected internal int FMajor;
		
		protected internal int FMinor;

		#region Public methods


		/// <summary>
		/// Both parts default to 0, which gives an unset version.
		/// </summary>
		public TElKMIPProtocolVersion(int Major = 0, int Minor = 0) : base()
		{
			FMajor = Major;
			FMinor = Minor;
		}
		
		public void Clear()
		{
			FMajor = 0;
			FMinor = 0;
		}
		
		/// <summary>
		/// For example, 1.0 and 0.1 count as set, while 0.0, and any version whose parts are both
		/// zero or negative, does not.
		/// </summary>
		public bool IsSet()
		{
			bool result = false;
			result = (this.FMajor > 0) || (FMinor > 0);
			return result;
		}
		
		/// <summary>
		/// Throws for an unset version. Otherwise it always writes both the major and the minor
		/// child, even when one of them is 0.
		/// </summary>
		public void SaveToNode(TElKMIPNode ANode)
		{
			TElKMIPProtocolVersion __self = this;
			if (!__self.IsSet())
				throw new EElKMIPError("Invalid Protocol Version");
			
			ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PROTOCOL_VERSION;
			ANode.TagType = 0x01;
			ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PROTOCOL_VERSION_MAJOR, 0x02, FMajor, null));
			ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PROTOCOL_VERSION_MINOR, 0x02, FMinor, null));
		}
		
		/// <summary>
		/// Throws "Wrong Tag Name" for a foreign tag. After clearing, it reads the major and minor
		/// children, and other children are skipped. A node without a positive major or minor fails
		/// the IsSet check and throws.
		/// </summary>
		public void LoadFromNode(TElKMIPNode ANode)
		{
			TElKMIPProtocolVersion __self = this;
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PROTOCOL_VERSION))
			{
				__self.Clear();
				int i = 0;
				int stop___7 = ANode.ChildNodesCount - 1;
				if (i <= stop___7)
				{
					stop___7++;
					do
					{
						if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PROTOCOL_VERSION_MAJOR))
							FMajor = ANode[i].ValueAsInteger;
						
						if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PROTOCOL_VERSION_MINOR))
							FMinor = ANode[i].ValueAsInteger;
						
						i++;
					} while (i != stop___7);
				}
				
				if (!__self.IsSet())
					throw new EElKMIPError("Invalid Protocol Version");
			}
			else
				throw new EElKMIPError("Wrong Tag Name");
		}
		
		/// <summary>
		/// Copies both parts with no null check and no IsSet check, so Source must not be null.
		/// </summary>
		public void Assign(TElKMIPProtocolVersion Source)
		{
			FMajor = Source.Major;
			FMinor = Source.Minor;
		}

		#endregion

		#region Public properties


		/// <summary>
		/// The setters accept any integer. Validity is checked only by IsSet in SaveToNode and
		/// LoadFromNode.
		/// </summary>
		public int Major
		{
			get { return FMajor; }
			set { FMajor = value; }
		}
		
		public int Minor
		{
			get { return FMinor; }
			set { FMinor = value; }
		}

		#endregion

	}
}
