namespace SBLzmaCommon
{
    /// <summary>
    /// Holds a TAlloc and a TFree value, set together by the constructor.
    /// </summary>
    public class ISzAlloc
    {
        public TAlloc Alloc;
        public TFree Free;

        public ISzAlloc(TAlloc pAlloc, TFree pFree)
        {
            Alloc = pAlloc;
            Free = pFree;
        }
    }
}
