/*
 * Abstract base for KMIP messages that holds the shared header data: protocol version, time stamp
 * with its set flag, attestation types, the batch item list, and the outcome of the last load.
 * Subclasses supply SaveToNode and LoadFromNode and decide the concrete batch item type, while
 * this class only stores items in FBatchItems and counts them. Clear returns every field to its
 * empty state, and Destroy releases the owned lists and the version object.
 */
using System;
using SBUtils;
using SBBaseClasses;
using SBKMIPCommon;
using SBKMIPEncodingCommon;

namespace SBKMIPMessage
{
	public abstract class TElKMIPMessage : TSBDisposableBase
	{
		/// <summary>
		/// Load outcome, set to 1 by the constructor and by Clear. Derived LoadFromNode code passes
		/// this field and FLoadErrorMessage by reference to ParsingError so that call can update
		/// them.
		/// </summary>
		protected int FLoadResult;
		protected string FLoadErrorMessage;
		
		protected TElKMIPProtocolVersion FProtocolVersion;
		
		protected DateTime FTimeStamp;
		
		/// <summary>
		/// Holds boxed int values; GetAttestationTypes casts each entry back to int.
		/// </summary>
		protected SBLists.ArrayList FAttestationTypes;
		
		protected SBLists.ArrayList FBatchItems;
		
		/// <summary>
		/// Tells whether FTimeStamp was assigned; Clear resets the flag together with the stamp.
		/// </summary>
		protected bool FIsSetTimeStamp;
		
		public abstract void SaveToNode(TElKMIPNode ANode);

		public abstract void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true);

		protected int GetAttestationTypes(int Index)
		{
			int __FunctionResult = 0;
			__FunctionResult = (int)FAttestationTypes[Index];
			return __FunctionResult;
		}
		
		protected int GetAttestationTypeCount()
		{
			int __FunctionResult = 0;
			__FunctionResult = FAttestationTypes.Count;
			return __FunctionResult;
		}

		protected int GetBatchCount()
		{
			int __FunctionResult = 0;
			__FunctionResult = FBatchItems.Count;
			return __FunctionResult;
		}
		
		/// <summary>
		/// Starts with version 0.0 and empty lists, so IsSet stays false until at least one batch
		/// item is added.
		/// </summary>
		public TElKMIPMessage() : base()
		{
			FProtocolVersion = new TElKMIPProtocolVersion(0, 0);
			FAttestationTypes = new SBLists.ArrayList();
			FBatchItems = new SBLists.ArrayList();
			FLoadResult = 1;
			FLoadErrorMessage = "";
		}
		
		public TElKMIPMessage(int ProtocolVersionMajor, int ProtocolVersionMinor):this()
		{
			FProtocolVersion.Major = ProtocolVersionMajor;
			FProtocolVersion.Minor = ProtocolVersionMinor;
		}
		
		/// <summary>
		/// Batch items are cleared before their list is released. Each owned object passes through
		/// a local because FreeAndNil takes an object by ref, and the result is written back into
		/// the typed field. base.Destroy runs last, after this class has handled its own fields.
		/// </summary>
		public override void Destroy()
		{
			TElKMIPMessage Self = this;
			if (FBatchItems.Count > 0)
			{
				Self.ClearBatchItems();
			}
			Object o = null;
			o = FBatchItems;
			SBUtils.__Global.FreeAndNil(ref o);
			FBatchItems = (SBLists.ArrayList) o;
			o = FAttestationTypes;
			SBUtils.__Global.FreeAndNil(ref o);
			FAttestationTypes = (SBLists.ArrayList) o;
			o = FProtocolVersion;
			SBUtils.__Global.FreeAndNil(ref o);
			FProtocolVersion = (TElKMIPProtocolVersion) o;
			base.Destroy();
		}
		
		public virtual bool IsSet()
		{
			bool __FunctionResult = false;
			// Both parts are required: a message with a set version but no batch items, or with
			// items but no set version, does not count as set.
			__FunctionResult = FProtocolVersion.IsSet() && FBatchItems.Count > 0;
			return __FunctionResult;
		}
		
		public virtual void Clear()
		{
			TElKMIPMessage Self = this;
			FAttestationTypes.Clear();
			if (FBatchItems.Count > 0)
			{
				Self.ClearBatchItems();
			}
			FProtocolVersion.Clear();
			FTimeStamp = SBUtils.__Global.EmptyDateTime();
			FIsSetTimeStamp = false;
			// The load outcome is reset as well, so a reused message does not report the result of
			// an earlier load.
			FLoadResult = 1;
			FLoadErrorMessage = "";
		}
		
		public void RemoveAttestationType(int Index)
		{
			FAttestationTypes.RemoveAt(Index);
		}
		
		public int AddAttestationType(int AttestationType)
		{
			int __FunctionResult = 0;
			// Returns what the list's Add returns, which is the position of the new entry.
			__FunctionResult = FAttestationTypes.Add(AttestationType);
			return __FunctionResult;
		}
		
		public void ClearAttestationTypes()
		{
			FAttestationTypes.Clear();
		}
		
		public void ClearBatchItems()
        {
			FBatchItems.Clear();
		}
		
		public TElKMIPProtocolVersion ProtocolVersion
		{
			get
			{
				TElKMIPProtocolVersion result = default(TElKMIPProtocolVersion);
				result = FProtocolVersion;
				return result;
			}
		}
		
		/// <summary>
		/// Named indexer that gives read-only access to attestation types; TElKMIPRequestMessage
		/// hides it with its own indexer for batch items.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("AttestationTypes")]
		public int this[int Index]
		{
			get
			{
				int result = 0;
				TElKMIPMessage Self = this;
				result = Self.GetAttestationTypes(Index);
				return result;
			}
		}
		
		public int AttestationTypeCount
		{
			get
			{
				int result = 0;
				TElKMIPMessage Self = this;
				result = Self.GetAttestationTypeCount();
				return result;
			}
		}

		public int BatchCount
		{
			get
			{
				int result = 0;
				TElKMIPMessage Self = this;
				result = Self.GetBatchCount();
				return result;
			}
		}
		
		public int LoadResult
		{
			get
			{
				int result = 0;
				result = FLoadResult;
				return result;
			}
			set
			{
				FLoadResult = value;
			}
		}
		
		public string LoadErrorMessage
		{
			get
			{
				string result = null;
				result = FLoadErrorMessage;
				return result;
			}
		}
		
		/// <summary>
		/// Read-only here; derived classes assign the time stamp and raise this flag.
		/// </summary>
		public bool IsSetTimeStamp
		{
			get
			{
				bool result = false;
				result = FIsSetTimeStamp;
				return result;
			}
		}
	}

}
