/*
 * Runs the filling of one Argon2 memory segment on its own thread. SetData stores an instance and
 * a position, and Execute later hands both to __Global.FillSegment, so SetData is called before
 * the thread runs. The nested MetaClass lets code that holds a TElThread.MetaClass create this
 * thread type through @new.
 */
using System;
using SBArgon2;

using SBThreading;
namespace SBArgon2
{
    class TElArgon2Thread : TElThread
    {
        //---------------------------------------------------
        protected TSBArgon2Instance FInstance;

        protected TSBArgon2Position FPosition;

        protected override void Execute()
        {
            // The position is passed by reference, so FillSegment can update this thread's stored
            // field.
            __Global.FillSegment(FInstance, ref FPosition);
        }


        public void SetData(TSBArgon2Instance Instance, TSBArgon2Position Position)
        {
            FInstance = Instance;
            FPosition = Position;
        }

        public override TElThread.MetaClass GetMetaClass()
        {
            return TElArgon2Thread.MetaClass.Instance;
        }

        //---------------------------------------------------
        public TElArgon2Thread(bool CreateSuspended)
            : base(CreateSuspended)
        {
        }
        
        public new class MetaClass : SBThreading.TElThread.MetaClass
        {
            public static readonly MetaClass Instance;

            protected MetaClass()
            {
            }

            static MetaClass()
            {
                // The static constructor builds the single shared MetaClass object.
                Instance = new TElArgon2Thread.MetaClass(); ;
            }

            public override Type ActualType()
            {
                return typeof(TElArgon2Thread);
            }
            
            public override object @new(bool CreateSuspended)
            {
                return new TElArgon2Thread(CreateSuspended);
            }

            
        }
        
        
    }


}
