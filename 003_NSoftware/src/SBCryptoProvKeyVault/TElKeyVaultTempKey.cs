/*
 * Holds the algorithm, size, curve and bytes of a key. The bits constructor sets algorithm 29697
 * with an empty curve, and the curve constructor sets 29701 with zero bits; these are the two
 * codes DetermineSignatureAlgorithm branches on. Both constructors store Data through CloneArray,
 * the values are read-only after construction, and Destroy releases the curve and the data.
 */
namespace SBCryptoProvKeyVault
{
	using SBCryptoProv;
	using SBKeyVault;
	using SBCryptoProvKeyVault;
	using SBUtils;
	
	
	internal class TElKeyVaultTempKey
	{
		protected internal int FAlgorithm;
		protected internal int FBits;
		protected internal string FCurve;
		
		protected internal byte[] FData;

        public TElKeyVaultTempKey(int Bits, byte[] Data) : base()
        {
            FAlgorithm = 29697;
            FBits = Bits;
            FCurve = SBStrUtils.__Global.EmptyString;
            FData = SBUtils.__Global.CloneArray(Data);
        }

        public TElKeyVaultTempKey(string Curve, byte[] Data) : base()
        {
            FAlgorithm = 29701;
            FBits = 0;
            FCurve = Curve;
            FData = SBUtils.__Global.CloneArray(Data);
        }

        public void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FCurve);
            SBUtils.__Global.ReleaseArray(ref FData);
        }

        public int Algorithm
        {
            get
            {
                return FAlgorithm;
            }
        }

        public int Bits
        {
            get
            {
                return FBits;
            }
        }

        public string Curve
        {
            get
            {
                return FCurve;
            }
        }

        public byte[] Data
        {
            get
            {
                return FData;
            }
        }
    }
}
