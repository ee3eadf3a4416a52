using System;
using SBConstants;
using SBCryptoProv;
using SBRC4;
using SBStrUtils;
using SBTypes;
using SBUtils;

namespace SBCryptoProvBuiltInSym
{
	/// <summary>
	/// Represents RC4 algorithm (Ron's cipher) with options and crypto functionality.
	/// </summary>
	public class TElBuiltInRC4SymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// Number of keystream bytes thrown away at the start of every encryption or decryption
		/// cycle. The constructors set it to 0, and any value that is not above 0 skips nothing.
		/// </summary>
		protected internal int FSkipKeyStreamBytes;
	    protected internal TRC4Context FContext;
        /// <summary>
        /// RC4 key material must be 1 to 32 bytes long, and a null value counts as 0 bytes. The
        /// check runs before base.SetKeyMaterial, so rejected material (error 88070) never replaces
        /// the current key.
        /// </summary>
        protected internal override void SetKeyMaterial(TElCustomCryptoKey Material)
		{
		    int len = 0;
			len = (Material.Value == null) ? 0 : Material.Value.Length;
			if ( 
                (len < 1) || 
				(len > 32)
			   )
			{
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
			}
			base.SetKeyMaterial(Material);
		}

        /// <summary>
        /// The input is copied into a scratch array before the output is written, so Buffer and
        /// OutBuffer may be the same array with overlapping ranges. Each call moves FContext
        /// forward by Size keystream bytes, so blocks must be fed in stream order.
        /// </summary>
        protected internal override void EncryptStreamBlock(byte[] Buffer, int Index, ref byte[] OutBuffer, int OutIndex, int Size)
		{
			byte[] InBuf = null;
			byte[] OutBuf = null;
			
			try
			{
                SBUtils.__Global.SetLength(ref InBuf, Size);
                SBUtils.__Global.SetLength(ref OutBuf, Size);
                SBUtils.__Global.SBMove(Buffer, Index, InBuf, 0, Size);
				SBRC4.__Global.Encrypt(ref FContext, InBuf, ref OutBuf, (uint)Size);
                SBUtils.__Global.SBMove(OutBuf, 0, OutBuffer, OutIndex, Size);
			}
			finally
			{
                SBUtils.__Global.ReleaseArrays(ref InBuf, ref OutBuf);
			}
		}

        /// <summary>
        /// For RC4, decryption is the same keystream XOR as encryption. It uses the same
        /// copy-in/copy-out scheme and consumes Size bytes of FContext state.
        /// </summary>
        protected internal override void DecryptStreamBlock(byte[] Buffer, int Index, ref byte[] OutBuffer, int OutIndex, int Size)
		{
			byte[] InBuf = null;
			byte[] OutBuf = null;
			
			try
			{
                SBUtils.__Global.SetLength(ref InBuf, Size);
                SBUtils.__Global.SetLength(ref OutBuf, Size);
                SBUtils.__Global.SBMove(Buffer, Index, InBuf, 0, Size);
				SBRC4.__Global.Decrypt(ref FContext, InBuf, ref OutBuf, (uint)Size);
                SBUtils.__Global.SBMove(OutBuf, 0, OutBuffer, OutIndex, Size);
			}
			finally
			{
                SBUtils.__Global.ReleaseArrays(ref InBuf, ref OutBuf);
			}
		}

        /// <summary>
        /// Re-initializing FContext from FKeyMaterial.Value restarts the keystream at byte 0.
        /// </summary>
        protected internal override void ExpandKeyForEncryption()
		{
			SBRC4.__Global.Initialize(ref FContext, FKeyMaterial.Value);
		}

        /// <summary>
        /// This is identical to the encryption expansion, because RC4 uses one keystream for both
        /// directions.
        /// </summary>
        protected internal override void ExpandKeyForDecryption()
		{
			SBRC4.__Global.Initialize(ref FContext, FKeyMaterial.Value);
		}

        protected internal static bool StreamCipher()
        {
            return DoStreamCipher(TElBuiltInRC4SymmetricCrypto.MetaClass.Instance);
        }

        /// <summary>
        /// RC4 is always reported as a stream cipher, whatever the mode or key.
        /// </summary>
        protected internal override bool GetIsStreamCipher()
        {
            bool result = false;
            result = true;
            return result;
        }

        protected internal static bool IsAlgorithmSupported(int AlgID)
        {
            return DoIsAlgorithmSupported(TElBuiltInRC4SymmetricCrypto.MetaClass.Instance, AlgID);
        }

        protected internal static bool IsAlgorithmSupported(int AlgID, int MacAlgID)
        {
            return DoIsAlgorithmSupported(TElBuiltInRC4SymmetricCrypto.MetaClass.Instance, AlgID, MacAlgID);
        }

        protected internal static bool IsAlgorithmSupported(byte[] AlgOID)
        {
            return DoIsAlgorithmSupported(TElBuiltInRC4SymmetricCrypto.MetaClass.Instance, AlgOID);
        }

        /// <summary>
        /// These static wrappers pass to the Do* helpers with this class's metaclass singleton.
        /// </summary>
        protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
        {
            DoGetDefaultKeyAndBlockLengths(TElBuiltInRC4SymmetricCrypto.MetaClass.Instance, AlgID, ref KeyLen, ref BlockLen);
        }

        protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
        {
            DoGetDefaultKeyAndBlockLengths(TElBuiltInRC4SymmetricCrypto.MetaClass.Instance, OID, ref KeyLen, ref BlockLen);
        }


		/// <summary>
		/// Creates a new instance of TElBuiltInRC4SymmetricCrypto class. 
		/// </summary>
		/// <param name="AlgID">
		/// Specifies the algorithm to use. This parameters should be equal to 
		/// 0x7001.
		/// </param >
		/// <param name="Mode"> 
		/// The cipher mode of operation. In this class, only the default mode is supported, 
		/// so this parameter should always be set to cmDefault.
		/// </param>
		public TElBuiltInRC4SymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			// Only the RC4 algorithm ID is accepted; any other ID fails with 88081. RC4 has no
			// modes of operation, so anything other than cmDefault fails with 88076.
			if ( AlgID == SBConstants.__Global.SB_ALGORITHM_CNT_RC4 )
			{
				if ( Mode != TSBBuiltInSymmetricCryptoMode.cmDefault )
					throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				// A block size of 1 lets data of any byte count be processed without padding.
				FBlockSize = 1;
				FSkipKeyStreamBytes = 0;
			}
			else
			{
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", AlgID);
			}
		}

		/// <summary>
		/// Creates a new instance of TElBuiltInRC4SymmetricCrypto class. 
		/// </summary>
		/// <param name="AlgOID">
		/// Specifies the algorithm to use. This parameters should be equal to 
		/// SB_OID_RC4.
		/// </param >
		/// <param name="Mode">
		/// The cipher mode of operation. In this class, only the default mode is supported, 
		/// so this parameter should always be set to cmDefault.
		/// </param>
		public TElBuiltInRC4SymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(AlgOID, Mode)
		{
			// base(AlgOID, Mode) has already run when this check happens. FOID is stored only when
			// the OID equals SB_OID_RC4.
			if ( SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_RC4) )
			{
                if ((Mode != TSBBuiltInSymmetricCryptoMode.cmDefault))
                    throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
                FOID = AlgOID;
			}
			else
			{
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
			}
		}
        /// <summary>
		/// Constructs a new instance of TElBuiltInRC4SymmetricCrypto class.
		/// </summary>
		/// <param name="Mode">
		/// The cipher mode of operation. In this class, only the default mode is supported, 
		/// so this parameter should always be set to cmDefault (the default value).
		/// </param>
		public TElBuiltInRC4SymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
            : this(SBConstants.__Global.SB_ALGORITHM_CNT_RC4, Mode)
		{
		}

		/// <summary> 
		/// Initializes a new encryption cycle.
		/// </summary>
		/// <remarks> 
		/// Use this method prior to calling Encrypt() method to initialize a new
		/// encryption cycle.
		/// </remarks>
		public override void InitializeEncryption()
		{
			byte[] Input = null;
			byte[] Output = null;
			
			// The discard step runs after the base initialization, so it consumes keystream from
			// the context that initialization leaves. Encrypting a throwaway buffer advances
			// FContext by exactly FSkipKeyStreamBytes. The buffer's contents do not matter because
			// the output is discarded. For example, with a value of 768, the first real data byte
			// is combined with keystream byte 769.
			base.InitializeEncryption();
			if ( FSkipKeyStreamBytes > 0 ) 
			{
                SBUtils.__Global.SetLength(ref Input, FSkipKeyStreamBytes);
                SBUtils.__Global.SetLength(ref Output, FSkipKeyStreamBytes);
				try 
				{
					SBRC4.__Global.Encrypt(ref FContext, Input, ref Output, (uint)FSkipKeyStreamBytes);
				} 
				finally 
				{
                    SBUtils.__Global.ReleaseArrays(ref Input, ref Output);
				}
			} 
		}

		/// <summary>
		/// Initializes a new decryption cycle.
		/// </summary>
		/// <remarks>
		/// Use this method prior to calling Decrypt() method to initialize a new 
		/// decryption cycle.
		/// </remarks>
		public override void InitializeDecryption()
		{
			byte[] Input = null;
			byte[] Output = null;
			
			// Decryption must discard the same number of bytes as encryption did, or the two
			// keystreams will not line up.
			base.InitializeDecryption();
			if ( FSkipKeyStreamBytes > 0 )
			{
                SBUtils.__Global.SetLength(ref Input, FSkipKeyStreamBytes);
                SBUtils.__Global.SetLength(ref Output, FSkipKeyStreamBytes);
				try 
				{
					SBRC4.__Global.Decrypt(ref FContext, Input, ref Output, (uint)FSkipKeyStreamBytes);
				} 
				finally 
				{
                    SBUtils.__Global.ReleaseArrays(ref Input, ref Output);
				}
			} 
		}

		/// <summary>
		/// Causes cipher to skip the specified number of bytes from the key stream.
		/// </summary>
		/// <remarks>
		/// Use this property to make the encryption/decryption cipher skip 
		/// the specified number of bytes from the beginning of the key stream
		/// when a new encryption or decryption cycle is initialized.
		/// </remarks>
		public int SkipKeystreamBytes { get { return FSkipKeyStreamBytes; } set { FSkipKeyStreamBytes = value; } }
		public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return 
				TElBuiltInRC4SymmetricCrypto.MetaClass.Instance;
		}
		

		/// <summary>
		/// Represent the class metadata object.
		/// </summary>
		public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
            /// <summary>
            /// This is the single metaclass instance, created once by the static constructor and
            /// returned by GetMetaClass.
            /// </summary>
            public static readonly TElBuiltInRC4SymmetricCrypto.MetaClass Instance;
            static MetaClass()
            {
                Instance = new TElBuiltInRC4SymmetricCrypto.MetaClass();
            }
            

			protected MetaClass() : base() 
			{
			}

			public override Type ActualType()
			{
				return typeof(TElBuiltInRC4SymmetricCrypto);
			}


            protected internal override bool StreamCipher()
            {
                return TElBuiltInRC4SymmetricCrypto.DoStreamCipher(this);
            }


            protected internal override bool IsAlgorithmSupported(int AlgID)
            {
                return TElBuiltInRC4SymmetricCrypto.DoIsAlgorithmSupported(this, AlgID);
            }


            protected internal override bool IsAlgorithmSupported(int AlgID, int MacAlgID)
            {
                return TElBuiltInRC4SymmetricCrypto.DoIsAlgorithmSupported(this, AlgID, MacAlgID);
            }


            protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
            {
                return TElBuiltInRC4SymmetricCrypto.DoIsAlgorithmSupported(this, AlgOID);
            }


            protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
            {
                TElBuiltInRC4SymmetricCrypto.DoGetDefaultKeyAndBlockLengths(this, AlgID, ref KeyLen, ref BlockLen);
            }


            protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
            {
                TElBuiltInRC4SymmetricCrypto.DoGetDefaultKeyAndBlockLengths(this, OID, ref KeyLen, ref BlockLen);
            }

            public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
            {
                return new TElBuiltInRC4SymmetricCrypto(AlgID, Mode);
            }


            public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
            {
                return new TElBuiltInRC4SymmetricCrypto(AlgOID, Mode);
            }


            public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
            {
                return new TElBuiltInRC4SymmetricCrypto(Mode);
            }

		}

        /// <summary>
        /// Meta is not consulted, so the answer is always true.
        /// </summary>
        protected internal static bool DoStreamCipher(TElBuiltInSymmetricCrypto.MetaClass Meta)
        {
            bool result = false;
            result = true;
            return result;
        }

        /// <summary>
        /// Only SB_ALGORITHM_CNT_RC4 is supported, and Meta is ignored.
        /// </summary>
        protected internal static bool DoIsAlgorithmSupported(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID)
        {
            bool result = false;
            if ((AlgID == SBConstants.__Global.SB_ALGORITHM_CNT_RC4))
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// MacAlgID is ignored, so the result depends only on AlgID.
        /// </summary>
        protected internal static bool DoIsAlgorithmSupported(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID, int MacAlgID)
        {
            bool result = false;
            if ((AlgID == SBConstants.__Global.SB_ALGORITHM_CNT_RC4))
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// The OID must match SB_OID_RC4 byte for byte.
        /// </summary>
        protected internal static bool DoIsAlgorithmSupported(TElBuiltInSymmetricCrypto.MetaClass Meta, byte[] AlgOID)
        {
            bool result = false;
            if ((SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_RC4)))
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// AlgID and Meta are ignored. The defaults are always a 16-byte key and a block length of
        /// 0, since the cipher has no block structure.
        /// </summary>
        protected internal static void DoGetDefaultKeyAndBlockLengths(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID, ref int KeyLen, ref int BlockLen)
        {
            KeyLen = 16;
            BlockLen = 0;
        }

        protected internal static void DoGetDefaultKeyAndBlockLengths(TElBuiltInSymmetricCrypto.MetaClass Meta, byte[] OID, ref int KeyLen, ref int BlockLen)
        {
            KeyLen = 16;
            BlockLen = 0;
        }

    }
}
