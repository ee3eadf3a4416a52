using System;
using System.Linq;
using SBUtils;
using SBThreading;
using SBStrUtils;
using SBArgon2;
using SBBaseClasses;
namespace SBArgon2
{
    class TSBArgon2Instance : TSBDisposableBase
    {
        //--------------------------------------
        //this is the main data structure, "Argon2i instance"
        //consisting from memory pointer, its size, number of iterations, etc.
		
		
        public UInt64[] Memory;  //memory array of blocks of ulongs
        public UInt32 Version;
        public UInt32 Passes; //number of passes
        public UInt32 MemoryBlocks; //number of blocks
        public UInt32 SegmentLength;
        public UInt32 LaneLength;
        public UInt32 Lanes;
        public UInt32 Threads;
        public UInt32 Argon2Type;

        public override void Destroy()
        {
            // Memory is released before the base teardown runs, so no block array outlives this
            // instance.
            SBUtils.__Global.ReleaseArray(ref Memory);
            base.Destroy();
        }
    } //TSBArgon2Instance
}
