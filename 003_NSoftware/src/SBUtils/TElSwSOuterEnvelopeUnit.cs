/*
 * Implements a processing unit that pops one byte array from the stack, checks its layout and its
 * trailing 8-byte checksum, and on success pushes three pieces back. Process returns 81 for every
 * failure, including any exception, and returns 12 only when all checks pass. The MetaClass gives
 * callers the unit's type or a new instance through a shared Instance.
 */
using System;
using SBConstants;
using SBTypes;
using SBUtils;
namespace SBUtils
{
    internal class TElSwSOuterEnvelopeUnit : TElSwSBaseProcessingUnit
    {
        public override int Process(SBLists.ArrayList Stack)
        {
            byte[] V,
            CS,
            SG,
            D;
            int PadLength;
            int R /* result */;
            R = 81;
            try
            
            {
                V = SBUtils.__Global.SwSPopByteArray(Stack);
                if (((V != null) ? ((System.Array) V).Length : 0) < 18)
                {
                    return R;
                }
                // The pad length byte sits 9 bytes from the end, just before the checksum.
                // Example: for 30 bytes with V[21] = 3, bytes 0-7 are CS, bytes 8-17 are SG (30 -
                // 17 - 3 = 10 bytes), bytes 18-20 are padding and bytes 22-29 are the checksum.
                PadLength = V[(((V != null) ? ((System.Array) V).Length : 0) - 9)];
                if ((((PadLength < 1) || (((V != null) ? ((System.Array) V).Length : 0) < (17 + PadLength)))))
                {
                    return R;
                }
                CS = SBUtils.__Global.CloneArray(V, 0, 8);
                SG = SBUtils.__Global.CloneArray(V, 8, ((V != null) ? ((System.Array) V).Length : 0) - 16 - 1 - PadLength);
                // The checksum is computed over everything before the last 8 bytes, and it must
                // match those 8 bytes.
                D = SBUtils.__Global.SwSCalculateOuterChecksum(SBUtils.__Global.CloneArray(V, 0, ((V != null) ? ((System.Array) V).Length : 0) - 8));
                if (!(SBUtils.__Global.CompareContent(V, (((V != null) ? ((System.Array) V).Length : 0) - 8), 8, D, 0, ((D != null) ? ((System.Array) D).Length : 0))))
                {
                    return R;
                }
                // Pushed in the order computed checksum, CS, SG.
                SBUtils.__Global.SwSPushByteArray(Stack, D);
                SBUtils.__Global.SwSPushByteArray(Stack, CS);
                SBUtils.__Global.SwSPushByteArray(Stack, SG);
                R = 12;
            }
            catch (System.Exception E)
            {
            };
            return R;
        }
        public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
        {
            return TElSwSOuterEnvelopeUnit.MetaClass.Instance;
        }
        new public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
        {
            protected MetaClass() : base()
            {
            }
            public readonly static MetaClass Instance;
            static MetaClass()
            {
                Instance = new MetaClass();
            }
            public override System.Type ActualType()
            {
                return typeof(TElSwSOuterEnvelopeUnit);
            }
            public override Object @new()
            {
                return new TElSwSOuterEnvelopeUnit();
            }
        };
    }
}
