/*
 * Defines field-only containers with no behaviour of their own, and one thread class that runs a
 * supplied delegate. TElMatchFinderMt owns two TElMtSync records and can reference a
 * TElMatchFinder. IMatchFinder groups five operations as delegate fields, so its behaviour comes
 * entirely from whatever delegates are assigned. TElLZFindThread stores a delegate and its
 * argument at construction and invokes that delegate when the thread executes.
 */
using System;

namespace SBLzmaCommon
{
	#region Auxilliary classes

	public class TElMatchFinder
	{
		internal int buffer;
		internal uint pos;
		internal uint posLimit;
		internal uint streamPos;
		internal uint lenLimit;

		internal uint cyclicBufferPos;
		internal uint cyclicBufferSize;
		internal bool streamEndWasReached;

		internal bool btMode;
		internal bool bigHash;
		internal bool directInput;
		internal uint matchMaxLen;
		internal uint[] hash;
		internal uint son;
		internal uint hashMask;
		internal uint cutValue;

		internal byte[] bufferBase;
		internal ISeqInStream stream;

		internal uint blockSize;
		internal uint keepSizeBefore;
		internal uint keepSizeAfter;

		/// <summary>
		/// Allocated per instance with 256 entries, one slot for each possible byte value, all zero
		/// until filled.
		/// </summary>
		internal uint[] crc = new uint[256];
		internal uint numHashBytes;
		internal uint directInputRem;
		internal uint historySize;
		internal uint fixedHashSize;
		internal uint hashSizeSum;
		internal int res;
		internal uint numRefs;
	}

	public class TElMatchFinderMt
	{
		public uint pointerToCurPos;
		public uint btBuf;
		public uint btBufPos;
		public uint btBufPosLimit;
		public uint lzPos;
		public uint btNumAvailBytes;
		/// <summary>
		/// Fixed 128-byte buffer allocated with each instance, independent of any other buffer size
		/// set later.
		/// </summary>
		public byte[] btDummy = new byte[128];

		public uint[] hash;
		public uint fixedHashSize;
		public uint historySize;
		public uint[] crc;

		public TMf_Mix_Matches_Func MixMatchesFunc;

		public TElMtSync btSync;
		public uint[] hashBuf;
		public uint hashBufPos;
		public uint hashBufPosLimit;
		public uint hashNumAvail;

		public uint son;
		public uint matchMaxLen;
		public uint numHashBytes;
		public uint pos;
		public uint buffer;
		public uint cyclicBufferPos;
		public uint cyclicBufferSize;
		public uint cutValue;

		public TElMtSync hashSync;
		public TMf_GetHeads_Func GetHeadsFunc;
	  
		public TElMatchFinder MatchFinder;

		/// <summary>
		/// Creating both sync records here means btSync and hashSync start non-null, so code can
		/// set their flags without allocating them first.
		/// </summary>
		public TElMatchFinderMt()
		{
			btSync = new TElMtSync();
			hashSync = new TElMtSync();
		}
	}

	/// <summary>
	/// Holds delegates rather than methods, so every field is null until assigned and calling an
	/// unassigned one throws.
	/// </summary>
	public class IMatchFinder
	{
		internal TMf_Init_Func Init;
		internal TMf_GetNumAvailableBytes_Func GetNumAvailableBytes;
		internal TMf_GetPointerToCurrentPos_Func GetPointerToCurrentPos;
		internal TMf_GetMatches_Func GetMatches;
		internal TMf_Skip_Func Skip;
	}

	
	/// <summary>
	/// Groups lifecycle flags, three event objects typed as object, two semaphores and lock state
	/// for one worker, with numProcessedBlocks defaulting to 0.
	/// </summary>
	public class TElMtSync
	{
		// information & global
		public bool wasCreated;
		public bool needStart;
		public bool exitt;
		public bool stopWriting;
		public TElLZFindThread thread;

		// events [plus semaphores]
		public object canStart;
		public object wasStarted;
		public object wasStopped;
		public SBSharedResource.TElSemaphore freeSemaphore;
		public SBSharedResource.TElSemaphore filledSemaphore;

		public bool csWasInitialized;
		public bool csWasEntered;
		public object cs;

		// numProcessedBlocks
		public uint numProcessedBlocks;
	}

	public class TElLZFindThread: SBThreading.TElThread
	{
		private object FParams;
		private THREAD_FUNC_TYPE FThreadFunc;

		/// <summary>
		/// CreateSuspended goes to the base thread class, and the delegate and argument are kept
		/// for Execute.
		/// </summary>
		public TElLZFindThread(THREAD_FUNC_TYPE ThreadFunc, object Params1, bool CreateSuspended): base(CreateSuspended)
        {
			FThreadFunc = ThreadFunc;
			FParams = Params1;
        }

        protected override void Execute()
        {
			// The thread body is this single call, so the thread finishes when FThreadFunc
			// returns.
			FThreadFunc(FParams);
        }

        public override SBThreading.TElThread.MetaClass GetMetaClass()
        {
            return TElLZFindThread.MetaClass.Instance;
        }

        /// <summary>
        /// Hides the base MetaClass so that the type reported for this thread is TElLZFindThread
        /// rather than the base type.
        /// </summary>
        new public class MetaClass : SBThreading.TElThread.MetaClass
        {
            /// <summary>
            /// One shared instance that GetMetaClass returns, and the constructor is protected so
            /// outside code cannot create others.
            /// </summary>
            public static readonly MetaClass Instance = new MetaClass();

            protected MetaClass() { }

            public override System.Type ActualType()
            {
                return typeof(SBLzmaCommon.TElLZFindThread);
            }

            /// <summary>
            /// Factory that takes the same three arguments as the constructor and returns the new
            /// thread typed as object.
            /// </summary>
            public object @new(THREAD_FUNC_TYPE ThreadFunc, object Params1, bool CreateSuspended)
            {
				return new SBLzmaCommon.TElLZFindThread(ThreadFunc, Params1, CreateSuspended);
            }
        }
    }


	#endregion
}
