/*
 * Defines a base stage for chained byte processing: a caller runs InitializeProcessing, feeds data
 * through ProcessBlock any number of times, then calls FinalizeProcessing. Subclasses override
 * ProcessBlock and hand their results to DoOutputData. DoOutputData sends each chunk to exactly
 * one destination: the next unit if set, else the stream, else the event. It also counts the chunk
 * in FWrittenData. The base ProcessBlock does nothing.
 */
using SBBaseClasses;
using System.IO;
using System;
namespace SBArcBase
{
    public class TElArcProcessingUnit : TSBDisposableBase
    {
        protected TSBArcWriteEvent FOutputEvent;
        protected Stream FOutputStream;
        protected TElArcProcessingUnit FOutputProcessingUnit;
        protected TSBArcReadEvent FOnRead;
        protected TSBArcWriteEvent FOnWrite;
        protected ulong FProcessedData;
        /// <summary>
        /// Sum of the Size values passed to DoOutputData since the last InitializeProcessing,
        /// counted even when no destination is set.
        /// </summary>
        protected ulong FWrittenData;
        protected bool FProcessingInProgress;

        protected virtual void DoOutputData(byte[] Buffer, int Index, int Size)
        {
            // Size goes to the next unit by ref, so if that unit changes it, the changed value is
            // what gets added to FWrittenData below.
            if (FOutputProcessingUnit != null)
                FOutputProcessingUnit.ProcessBlock(Buffer, Index, ref Size);
            else if (FOutputStream != null)
                FOutputStream.Write(Buffer, Index, Size);
            else if (FOutputEvent != null)
                FOutputEvent(this, Buffer, Index, Size);
            FWrittenData += (ulong)Size;
        }

        public TElArcProcessingUnit() : base()
        {
            FOutputEvent = null;
            FOutputStream = null;
            FOutputProcessingUnit = null;
            FProcessedData = 0UL;
            FWrittenData = 0UL;
            FProcessingInProgress = false;
        }

        /// <summary>
        /// Only the references are cleared; the stream and downstream unit are not closed or
        /// destroyed here.
        /// </summary>
        public override void Destroy()
        {
            FOutputStream = null;
            FOutputProcessingUnit = null;
            base.Destroy();
        }

        public virtual void InitializeProcessing()
        {
            // Both counters start at zero for each run, so reusing a unit does not carry totals
            // over.
            FProcessedData = 0UL;
            FWrittenData = 0UL;
            FProcessingInProgress = true;
        }

        public virtual void ProcessBlock(byte[] Buffer, int Index, ref int Size)
        {
        }

        public virtual void FinalizeProcessing()
        {
            FProcessingInProgress = false;
        }

        public TSBArcWriteEvent OutputEvent
        {
            get
            {
                return FOutputEvent;
            }

            set
            {
                FOutputEvent = value;
            }
        }

        public Stream OutputStream
        {
            get
            {
                return FOutputStream;
            }

            set
            {
                FOutputStream = value;
            }
        }

        public TElArcProcessingUnit OutputProcessingUnit
        {
            get
            {
                return FOutputProcessingUnit;
            }

            set
            {
                FOutputProcessingUnit = value;
            }
        }

        public ulong ProcessedData
        {
            get
            {
                return FProcessedData;
            }

            set
            {
                FProcessedData = value;
            }
        }

        public ulong WrittenData
        {
            get
            {
                return FWrittenData;
            }

            set
            {
                FWrittenData = value;
            }
        }
    }
}
