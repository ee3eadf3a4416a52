/*
 * Holds a string, a byte array and a long together. Assign takes the string and the long from Src
 * directly, and the array through CloneArray.
 */
using System;
using SBConstants;
using SBTypes;
using SBUtils;
namespace SBUtils
{
    internal class TElSwSVariantValue : SBBaseClasses.TSBDisposableBase
    {
        protected internal String FVS;
        protected internal byte[] FVA;
        protected internal long FVI;
        protected internal void Assign(TElSwSVariantValue Src)
        {
            FVS = Src.FVS;
            FVA = SBUtils.__Global.CloneArray(Src.FVA);
            FVI = Src.FVI;
        }
    }
}
