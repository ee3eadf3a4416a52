/*
 * Puts the library's built-in hash, HMAC, UMAC, GOST, Poly1305, CRC and pass-through routines
 * behind one streaming object selected by a numeric algorithm id. The constructor checks the id,
 * decides whether the HMAC construction applies and calls InitializeDigest. Update sends bytes to
 * UpdateDigest, and Finish runs FinalizeDigest and returns a copy of FDigest. The three private
 * methods each switch on FAlgorithm, so an id must use the same context field in all three, and a
 * new id has to be added to each switch. Reset repeats the initialization so an instance can be
 * reused after Finish, and Clone copies the running state of every context into a new instance.
 */
namespace SBCryptoProvBuiltInHash {
using System;
using System.IO;
using SBBaseClasses;
using SBUtils;
using SBCryptoProv;
using SBMD;
using SBSHA;
using SBSHA2;
using SBSHA3;
using SBRIPEMD;
using SBWhirlpool;
using SBUMAC;
using SBGOSTCommon;
using SBGOST2814789;
using SBGOST341194;
using SBCRC;
using SBPoly1305;
using SBBLAKE2;

/// <summary>
/// Holds one context per algorithm family side by side. Only the context selected by FAlgorithm
/// carries meaningful state, although Clone copies every one of them.
/// </summary>
public class TElBuiltInHashFunction : TSBDisposableBase {
  /// <summary>
  /// Algorithm id fixed by the constructor; every switch in the class dispatches on it.
  /// </summary>
  private int FAlgorithm;
  private TMD2Context FCtxMD2;
  private TMD5Context FCtxMD5;
  private TSHA1Context FCtxSHA1;
  private TSHA256Context FCtxSHA256;
  private TSHA512Context FCtxSHA512;
  private TSHA3Context FCtxSHA3;
  private TBlake2SContext FCtxBlake2S;
  private TBlake2BContext FCtxBlake2B;
  private TRMD160Context FCtxRMD160;
  private TWhirlpoolContext FCtxWhirlpool;
  /// <summary>
  /// Running CRC value for both CRC ids; InitializeDigest sets it to 0 and each UpdateDigest call
  /// feeds it back in as the starting value.
  /// </summary>
  private uint FCRC32;
  /// <summary>
  /// Result of the last FinalizeDigest; Finish returns a CloneArray of it rather than the field
  /// itself.
  /// </summary>
  private byte[] FDigest;
  /// <summary>
  /// Key object used by the HMAC, UMAC, GOST MAC and Poly1305 paths. On the HMAC path
  /// InitializeDigest may overwrite its Value with the hashed key.
  /// </summary>
  private SBCryptoProv.TElCustomCryptoKey FKeyMaterial;
  /// <summary>
  /// True for MAC ids that use the ipad/opad construction built in this class; the four UMAC ids
  /// are excluded because TElUMAC takes the raw key.
  /// </summary>
  private bool FUseHMAC;
  /// <summary>
  /// Length of the ipad and opad blocks. It is set in InitializeDigest and read again in
  /// FinalizeDigest, so both passes use the same size.
  /// </summary>
  private int FHMACBlockSize;
  /// <summary>
  /// Output length for the two SHAKE ids that read it at finish. It is set in InitializeDigest and
  /// can be changed afterwards through SetHashFunctionProp.
  /// </summary>
  private int FShakeOutputLength;
  private SBUMAC.TElUMAC FCtxUMAC;
  private SBGOSTCommon.TElGOSTBase FCtxGOST;
  /// <summary>
  /// Buffer that collects all input for the pass-through id and for Poly1305, which produce their
  /// result only at finish.
  /// </summary>
  private byte[] FCtxNoHash;

  /// <summary>
  /// Puts the context of the selected algorithm into its starting state. For HMAC ids it first
  /// builds the key XOR 0x36 block and absorbs it, so the later Update calls extend the inner hash.
  /// Callers are the constructor and Reset.
  /// </summary>
  private void InitializeDigest(SBCryptoProv.TElCPParameters Parameters = null) {
    byte[] keyBytes = default(byte[]);
    TElBuiltInHashFunction self = this;
    SBTypes.TMessageDigest128 digest128;
    SBTypes.TMessageDigest160 digest160;
    SBTypes.TMessageDigest224 digest224;
    SBTypes.TMessageDigest256 digest256;
    SBTypes.TMessageDigest384 digest384;
    SBTypes.TMessageDigest512 digest512;
    byte[] ipad = null;
    object tmp;
    try {
      int i;
      // The HMAC block size depends on the underlying hash: 128 for the two SHA-384/512 MAC ids,
      // and the SHA-3 rates 144, 136, 104 and 72 for the 28-, 32-, 48- and 64-byte SHA-3 MACs.
      // Every other MAC id uses 64.
      if (FUseHMAC) {
        if ((FAlgorithm == 0x7304) || (FAlgorithm == 0x7305)) {
          FHMACBlockSize = 128;
        } else if (FAlgorithm == 0x7317) {
          FHMACBlockSize = 144;
        } else if (FAlgorithm == 0x7318) {
          FHMACBlockSize = 136;
        } else if (FAlgorithm == 0x7319) {
          FHMACBlockSize = 104;
        } else if (FAlgorithm == 0x731A) {
          FHMACBlockSize = 72;
        } else {
          FHMACBlockSize = 64;
        }
        // HMAC needs a TElBuiltInMACKey. Any other key type, including a null key, is refused here
        // before any hashing starts.
        if (!(FKeyMaterial is TElBuiltInMACKey)) {
          throw new EElHashFunctionError(88070, "Invalid key material");
        }
        // A key longer than the block is first hashed down. For example, a 100-byte key with the
        // SHA-256 MAC (block 64) becomes a 32-byte digest. A key exactly as long as the block is
        // used as it is.
        if (((FKeyMaterial.Value is object) ? FKeyMaterial.Value.Length : 0) > FHMACBlockSize) {
          keyBytes = SBUtils.__Global.CloneArray(FKeyMaterial.Value);
          switch ( FAlgorithm )
          {
          case 0x7306: 
              digest128 = SBMD.__Global.HashMD5(keyBytes, (uint)((keyBytes is object) ? keyBytes.Length : 0));
              keyBytes = SBUtils.__Global.DigestToByteArray128(digest128);
              break;
          case 0x7301: 
              digest160 = SBSHA.__Global.HashSHA1(keyBytes, (uint)((keyBytes is object) ? keyBytes.Length : 0));
              keyBytes = SBUtils.__Global.DigestToByteArray160(digest160);
              break;
          case 0x7302: 
              digest224 = SBSHA2.__Global.HashSHA224(keyBytes, 0, (uint)((keyBytes is object) ? keyBytes.Length : 0));
              keyBytes = SBUtils.__Global.DigestToByteArray224(digest224);
              break;
          case 0x7303: 
              digest256 = SBSHA2.__Global.HashSHA256(keyBytes, 0, (uint)((keyBytes is object) ? keyBytes.Length : 0));
              keyBytes = SBUtils.__Global.DigestToByteArray256(digest256);
              break;
          case 0x7304: 
              digest384 = SBSHA2.__Global.HashSHA384(keyBytes, 0, (uint)((keyBytes is object) ? keyBytes.Length : 0));
              keyBytes = SBUtils.__Global.DigestToByteArray384(digest384);
              break;
          case 0x7305: 
              digest512 = SBSHA2.__Global.HashSHA512(keyBytes, 0, (uint)((keyBytes is object) ? keyBytes.Length : 0));
              keyBytes = SBUtils.__Global.DigestToByteArray512(digest512);
              break;
          case 0x7317: 
              keyBytes = SBSHA3.__Global.HashSHA3(keyBytes, 0, (uint)((keyBytes is object) ? keyBytes.Length : 0), 28);
              break;
          case 0x7318: 
              keyBytes = SBSHA3.__Global.HashSHA3(keyBytes, 0, (uint)((keyBytes is object) ? keyBytes.Length : 0), 32);
              break;
          case 0x7319: 
              keyBytes = SBSHA3.__Global.HashSHA3(keyBytes, 0, (uint)((keyBytes is object) ? keyBytes.Length : 0), 48);
              break;
          case 0x731A: 
              keyBytes = SBSHA3.__Global.HashSHA3(keyBytes, 0, (uint)((keyBytes is object) ? keyBytes.Length : 0), 64);
              break;
          case 0x7307: 
              digest160 = SBRIPEMD.__Global.HashRMD160(keyBytes, (uint)((keyBytes is object) ? keyBytes.Length : 0));
              keyBytes = SBUtils.__Global.DigestToByteArray160(digest160);
              break;
          // Only the MAC ids listed above can shorten a long key. A long key with any other MAC
          // id, such as the BLAKE2 MAC ids, ends in the unsupported-algorithm error.
          default: 
              throw new EElHashFunctionUnsupportedError(88081, "Unsupported algorithm ({0})", self.Algorithm);
          }
          // The shortened key is stored back into the key object because FinalizeDigest builds the
          // opad from FKeyMaterial.Value. Both pads then use the same shortened key.
          FKeyMaterial.Value = SBUtils.__Global.CloneArray(keyBytes);
        } else {
          keyBytes = SBUtils.__Global.CloneArray(FKeyMaterial.Value);
        }
        // The ipad is the block filled with 0x36 and XORed with the key. With a 20-byte key and a
        // 64-byte block, bytes 0 to 19 hold key XOR 0x36 and bytes 20 to 63 stay 0x36, which is
        // the zero padding of HMAC.
        SBUtils.__Global.SetLength(ref ipad, FHMACBlockSize);
        SBUtils.__Global.FillChar(ipad, FHMACBlockSize, (byte)(0x36), 0);
        if (keyBytes is object) {
          for ( i = 0; i <= keyBytes.Length - 1; i++)
          {
            ipad[i] = (byte)(((uint)(ipad[i])) ^ ((uint)(keyBytes[i])));
          }
        }
      } else {
        // Non-HMAC ids need no key bytes; the empty array gives the finally block something to
        // release.
        keyBytes = SBUtils.__Global.EmptyArray();
      }
      // Sets up the context of each id. Plain hashes only initialize; HMAC ids also absorb the
      // ipad block; keyed objects are created or reset.
      switch ( FAlgorithm )
      {
      case 0x7103: 
          SBMD.__Global.InitializeMD2(ref FCtxMD2);
          break;
      case 0x7102: 
          SBMD.__Global.InitializeMD5(ref FCtxMD5);
          break;
      case 0x7101: 
          SBSHA.__Global.InitializeSHA1(out FCtxSHA1);
          break;
      case 0x7107: 
          SBSHA2.__Global.InitializeSHA224(ref FCtxSHA256);
          break;
      case 0x7104: 
          SBSHA2.__Global.InitializeSHA256(ref FCtxSHA256);
          break;
      case 0x7106: 
          SBSHA2.__Global.InitializeSHA512(ref FCtxSHA512);
          break;
      case 0x7105: 
          SBSHA2.__Global.InitializeSHA384(ref FCtxSHA512);
          break;
      case 0x710F: 
          SBSHA3.__Global.InitializeSHA3(ref FCtxSHA3, 28);
          break;
      case 0x7112: 
          SBSHA3.__Global.InitializeSHA3(ref FCtxSHA3, 32);
          break;
      case 0x7110: 
          SBSHA3.__Global.InitializeSHA3(ref FCtxSHA3, 48);
          break;
      case 0x7111: 
          SBSHA3.__Global.InitializeSHA3(ref FCtxSHA3, 64);
          break;
      // These two SHAKE ids fix their output length in FinalizeDigest (32 and 64 bytes) rather
      // than through FShakeOutputLength.
      case 0x711B: 
          SBSHA3.__Global.InitializeSHA3(ref FCtxSHA3, 16);
          break;
      case 0x711C: 
          SBSHA3.__Global.InitializeSHA3(ref FCtxSHA3, 32);
          break;
      // The SHAKE output length is reset to 32 or 64 here. A value set through SetHashFunctionProp
      // before a Reset is overwritten, so the property has to be set after Reset.
      case 0x711D: 
          SBSHA3.__Global.InitializeSHA3(ref FCtxSHA3, 16);
          FShakeOutputLength = 32;
          break;
      case 0x711E: 
          SBSHA3.__Global.InitializeSHA3(ref FCtxSHA3, 32);
          FShakeOutputLength = 64;
          break;
      case 0x7113: 
          SBBLAKE2.__Global.InitializeBlake2S(ref FCtxBlake2S, 16, SBUtils.__Global.EmptyArray());
          break;
      case 0x7114: 
          SBBLAKE2.__Global.InitializeBlake2S(ref FCtxBlake2S, 20, SBUtils.__Global.EmptyArray());
          break;
      case 0x7115: 
          SBBLAKE2.__Global.InitializeBlake2S(ref FCtxBlake2S, 28, SBUtils.__Global.EmptyArray());
          break;
      case 0x7116: 
          SBBLAKE2.__Global.InitializeBlake2S(ref FCtxBlake2S, 32, SBUtils.__Global.EmptyArray());
          break;
      case 0x7117: 
          SBBLAKE2.__Global.InitializeBlake2B(ref FCtxBlake2B, 20, SBUtils.__Global.EmptyArray());
          break;
      case 0x7118: 
          SBBLAKE2.__Global.InitializeBlake2B(ref FCtxBlake2B, 32, SBUtils.__Global.EmptyArray());
          break;
      case 0x7119: 
          SBBLAKE2.__Global.InitializeBlake2B(ref FCtxBlake2B, 48, SBUtils.__Global.EmptyArray());
          break;
      case 0x711A: 
          SBBLAKE2.__Global.InitializeBlake2B(ref FCtxBlake2B, 64, SBUtils.__Global.EmptyArray());
          break;
      case 0x7109: 
          SBRIPEMD.__Global.InitializeRMD160(ref FCtxRMD160);
          break;
      case 0x710D: 
          SBWhirlpool.__Global.InitializeWhirlpool(ref FCtxWhirlpool);
          break;
      // HMAC inner pass: a fresh context absorbs the whole ipad block before any message data, so
      // FinalizeDigest only has to finish this inner hash and run the outer one.
      case 0x7306: 
          SBMD.__Global.InitializeMD5(ref FCtxMD5);
          SBMD.__Global.HashMD5(ref FCtxMD5, ipad, (uint)FHMACBlockSize);
          break;
      case 0x7301: 
          SBSHA.__Global.InitializeSHA1(out FCtxSHA1);
          SBSHA.__Global.HashSHA1(ref FCtxSHA1, ipad, (uint)FHMACBlockSize);
          break;
      case 0x7302: 
          SBSHA2.__Global.InitializeSHA224(ref FCtxSHA256);
          SBSHA2.__Global.HashSHA224(ref FCtxSHA256, ipad, 0, (uint)FHMACBlockSize);
          break;
      case 0x7303: 
          SBSHA2.__Global.InitializeSHA256(ref FCtxSHA256);
          SBSHA2.__Global.HashSHA256(ref FCtxSHA256, ipad, 0, (uint)FHMACBlockSize);
          break;
      case 0x7304: 
          SBSHA2.__Global.InitializeSHA384(ref FCtxSHA512);
          SBSHA2.__Global.HashSHA384(ref FCtxSHA512, ipad, 0, (uint)FHMACBlockSize);
          break;
      case 0x7305: 
          SBSHA2.__Global.InitializeSHA512(ref FCtxSHA512);
          SBSHA2.__Global.HashSHA512(ref FCtxSHA512, ipad, 0, (uint)FHMACBlockSize);
          break;
      case 0x7317: 
          SBSHA3.__Global.InitializeSHA3(ref FCtxSHA3, 28);
          SBSHA3.__Global.HashSHA3(ref FCtxSHA3, ipad, 0, (uint)FHMACBlockSize);
          break;
      case 0x7318: 
          SBSHA3.__Global.InitializeSHA3(ref FCtxSHA3, 32);
          SBSHA3.__Global.HashSHA3(ref FCtxSHA3, ipad, 0, (uint)FHMACBlockSize);
          break;
      case 0x7319: 
          SBSHA3.__Global.InitializeSHA3(ref FCtxSHA3, 48);
          SBSHA3.__Global.HashSHA3(ref FCtxSHA3, ipad, 0, (uint)FHMACBlockSize);
          break;
      case 0x731A: 
          SBSHA3.__Global.InitializeSHA3(ref FCtxSHA3, 64);
          SBSHA3.__Global.HashSHA3(ref FCtxSHA3, ipad, 0, (uint)FHMACBlockSize);
          break;
      // For the BLAKE2 MAC ids the inner context is keyed with keyBytes and also absorbs the ipad
      // block. The outer pass in FinalizeDigest uses an unkeyed context.
      case 0x731B: 
          SBBLAKE2.__Global.InitializeBlake2S(ref FCtxBlake2S, 16, keyBytes);
          SBBLAKE2.__Global.HashBlake2S(ref FCtxBlake2S, ipad, 0, (uint)FHMACBlockSize);
          break;
      case 0x731C: 
          SBBLAKE2.__Global.InitializeBlake2S(ref FCtxBlake2S, 20, keyBytes);
          SBBLAKE2.__Global.HashBlake2S(ref FCtxBlake2S, ipad, 0, (uint)FHMACBlockSize);
          break;
      case 0x731D: 
          SBBLAKE2.__Global.InitializeBlake2S(ref FCtxBlake2S, 28, keyBytes);
          SBBLAKE2.__Global.HashBlake2S(ref FCtxBlake2S, ipad, 0, (uint)FHMACBlockSize);
          break;
      case 0x731E: 
          SBBLAKE2.__Global.InitializeBlake2S(ref FCtxBlake2S, 32, keyBytes);
          SBBLAKE2.__Global.HashBlake2S(ref FCtxBlake2S, ipad, 0, (uint)FHMACBlockSize);
          break;
      case 0x731F: 
          SBBLAKE2.__Global.InitializeBlake2B(ref FCtxBlake2B, 20, keyBytes);
          SBBLAKE2.__Global.HashBlake2B(ref FCtxBlake2B, ipad, 0, (ulong)FHMACBlockSize);
          break;
      case 0x7320: 
          SBBLAKE2.__Global.InitializeBlake2B(ref FCtxBlake2B, 32, keyBytes);
          SBBLAKE2.__Global.HashBlake2B(ref FCtxBlake2B, ipad, 0, (ulong)FHMACBlockSize);
          break;
      case 0x7321: 
          SBBLAKE2.__Global.InitializeBlake2B(ref FCtxBlake2B, 48, keyBytes);
          SBBLAKE2.__Global.HashBlake2B(ref FCtxBlake2B, ipad, 0, (ulong)FHMACBlockSize);
          break;
      case 0x7322: 
          SBBLAKE2.__Global.InitializeBlake2B(ref FCtxBlake2B, 64, keyBytes);
          SBBLAKE2.__Global.HashBlake2B(ref FCtxBlake2B, ipad, 0, (ulong)FHMACBlockSize);
          break;
      case 0x7307: 
          SBRIPEMD.__Global.InitializeRMD160(ref FCtxRMD160);
          SBRIPEMD.__Global.HashRMD160(ref FCtxRMD160, ipad, (uint)FHMACBlockSize);
          break;
      // Any TElUMAC left from an earlier initialization is freed before a new one is built from
      // the raw key. The second argument differs by id: 4, 8, 12 or 16.
      case 0x7310: 
          if (FCtxUMAC != null) {
            tmp = FCtxUMAC;
            SBUtils.__Global.FreeAndNil(ref tmp);
            FCtxUMAC = (SBUMAC.TElUMAC)tmp;
          }
          FCtxUMAC = new SBUMAC.TElUMAC(FKeyMaterial.Value, 4);
          break;
      case 0x7311: 
          if (FCtxUMAC != null) {
            tmp = FCtxUMAC;
            SBUtils.__Global.FreeAndNil(ref tmp);
            FCtxUMAC = (SBUMAC.TElUMAC)tmp;
          }
          FCtxUMAC = new SBUMAC.TElUMAC(FKeyMaterial.Value, 8);
          break;
      case 0x7312: 
          if (FCtxUMAC != null) {
            tmp = FCtxUMAC;
            SBUtils.__Global.FreeAndNil(ref tmp);
            FCtxUMAC = (SBUMAC.TElUMAC)tmp;
          }
          FCtxUMAC = new SBUMAC.TElUMAC(FKeyMaterial.Value, 12);
          break;
      case 0x7313: 
          if (FCtxUMAC != null) {
            tmp = FCtxUMAC;
            SBUtils.__Global.FreeAndNil(ref tmp);
            FCtxUMAC = (SBUMAC.TElUMAC)tmp;
          }
          FCtxUMAC = new SBUMAC.TElUMAC(FKeyMaterial.Value, 16);
          break;
      // This id hashes with MD5 and SHA-1 in parallel, so both contexts start fresh.
      case 0x710B: 
          SBSHA.__Global.InitializeSHA1(out FCtxSHA1);
          SBMD.__Global.InitializeMD5(ref FCtxMD5);
          break;
      // The GOST hash object is created only once and kept across later Reset calls. Its parameter
      // set can be chosen through SetHashFunctionProp.
      case 0x710C: 
          if (FCtxGOST == null) {
            FCtxGOST = new TElGOSTMD();
          }
          break;
      // For the GOST MAC the object gets the key and IV from the key material, and Reset runs on
      // every initialization.
      case 0x7314: 
          if (FCtxGOST == null) {
            FCtxGOST = new TElGOST();
          }
          ((TElGOST)(FCtxGOST)).IV = FKeyMaterial.IV;
          ((TElGOST)(FCtxGOST)).Key = FKeyMaterial.Value;
          FCtxGOST.Reset();
          break;
      // Both CRC ids start from 0 and differ only in the routine UpdateDigest calls.
      case 0x710A: 
      case 0x711F: 
          FCRC32 = 0;
          break;
      // Emptying the collecting buffer drops any input gathered before a Reset.
      case 0x7316: 
          FCtxNoHash = SBUtils.__Global.EmptyArray();
          break;
      case 0x71FE: 
          FCtxNoHash = SBUtils.__Global.EmptyArray();
          break;
      // The constructor has already checked the id through IsAlgorithmSupported. An id that has a
      // digest size but no case here still fails at this point.
      default: 
          throw new EElHashFunctionUnsupportedError(88081, "Unsupported algorithm ({0})", self.Algorithm);
      }
    } finally {
      // The local ipad and keyBytes arrays are released on every path, including the exceptions
      // thrown above.
      SBUtils.__Global.ReleaseArray(ref ipad);
      SBUtils.__Global.ReleaseArray(ref keyBytes);
    }
  }

  /// <summary>
  /// Feeds Count bytes starting at StartIndex into the context chosen by FAlgorithm. A plain hash
  /// and its HMAC id share a case because after the ipad is absorbed they update the same context
  /// in the same way.
  /// </summary>
  private void UpdateDigest(byte[] Buffer, int StartIndex, int Count) {
    byte[] chunk = null;
    try {
      switch ( FAlgorithm )
      {
      case 0x7103: 
          SBMD.__Global.HashMD2(ref FCtxMD2, Buffer, StartIndex, Count);
          break;
      // The MD5 and RIPEMD-160 routines here take no start offset, so the slice is copied into
      // chunk first. The finally block releases chunk.
      case 0x7102: 
      case 0x7306: 
          chunk = SBUtils.__Global.CloneArray(Buffer, StartIndex, Count);
          SBMD.__Global.HashMD5(ref FCtxMD5, chunk, (uint)Count);
          break;
      // SHA-1 and Whirlpool take the offset directly, so they need no copy.
      case 0x7101: 
      case 0x7301: 
          SBSHA.__Global.HashSHA1(ref FCtxSHA1, Buffer, (uint)StartIndex, (uint)Count);
          break;
      case 0x7107: 
      case 0x7302: 
          SBSHA2.__Global.HashSHA224(ref FCtxSHA256, Buffer, StartIndex, (uint)Count);
          break;
      case 0x7104: 
      case 0x7303: 
          SBSHA2.__Global.HashSHA256(ref FCtxSHA256, Buffer, StartIndex, (uint)Count);
          break;
      case 0x7106: 
      case 0x7305: 
          SBSHA2.__Global.HashSHA512(ref FCtxSHA512, Buffer, StartIndex, (uint)Count);
          break;
      case 0x7105: 
      case 0x7304: 
          SBSHA2.__Global.HashSHA384(ref FCtxSHA512, Buffer, StartIndex, (uint)Count);
          break;
      case 0x710F: 
      case 0x7110: 
      case 0x7111: 
      case 0x7112: 
      case 0x711B: 
      case 0x711C: 
      case 0x711D: 
      case 0x711E: 
      case 0x7317: 
      case 0x7318: 
      case 0x7319: 
      case 0x731A: 
          SBSHA3.__Global.HashSHA3(ref FCtxSHA3, Buffer, StartIndex, (uint)Count);
          break;
      case 0x7113: 
      case 0x7114: 
      case 0x7115: 
      case 0x7116: 
      case 0x731B: 
      case 0x731C: 
      case 0x731D: 
      case 0x731E: 
          SBBLAKE2.__Global.HashBlake2S(ref FCtxBlake2S, Buffer, StartIndex, (uint)Count);
          break;
      case 0x7117: 
      case 0x7118: 
      case 0x7119: 
      case 0x711A: 
      case 0x731F: 
      case 0x7320: 
      case 0x7321: 
      case 0x7322: 
          SBBLAKE2.__Global.HashBlake2B(ref FCtxBlake2B, Buffer, StartIndex, (ulong)Count);
          break;
      case 0x7109: 
      case 0x7307: 
          chunk = SBUtils.__Global.CloneArray(Buffer, StartIndex, Count);
          SBRIPEMD.__Global.HashRMD160(ref FCtxRMD160, chunk, (uint)Count);
          break;
      case 0x710D: 
          SBWhirlpool.__Global.HashWhirlpool(ref FCtxWhirlpool, Buffer, (uint)StartIndex, (uint)Count);
          break;
      // UMAC keeps its own state inside TElUMAC; the context struct fields play no part.
      case 0x7310: 
      case 0x7311: 
      case 0x7312: 
      case 0x7313: 
          FCtxUMAC.Update(Buffer, (uint)StartIndex, (uint)Count);
          break;
      // The combined id feeds the same bytes to both SHA-1 and MD5 so that FinalizeDigest can join
      // both digests.
      case 0x710B: 
          SBSHA.__Global.HashSHA1(ref FCtxSHA1, Buffer, (uint)StartIndex, (uint)Count);
          chunk = SBUtils.__Global.CloneArray(Buffer, StartIndex, Count);
          SBMD.__Global.HashMD5(ref FCtxMD5, chunk, (uint)Count);
          break;
      // The cast assumes InitializeDigest created a TElGOSTMD for this id.
      case 0x710C: 
          ((TElGOSTMD)(FCtxGOST)).Update(Buffer, (uint)StartIndex, (uint)Count);
          break;
      case 0x7314: 
          ((TElGOST)(FCtxGOST)).MAC_Block(Buffer, StartIndex, Count);
          break;
      // Each call continues from the stored CRC, so splitting the input into several calls gives
      // the same value as a single call.
      case 0x710A: 
          FCRC32 = SBCRC.__Global.CRC32(Buffer, StartIndex, Count, FCRC32);
          break;
      case 0x711F: 
          FCRC32 = SBCRC.__Global.CRC32C(Buffer, StartIndex, Count, FCRC32);
          break;
      case 0x7316: 
          // Poly1305 input is gathered like the pass-through data; the tag is computed over the
          // whole message in FinalizeDigest.
          int oldLen;
          // The jump lets Poly1305 share the append code of the pass-through id. oldLen, declared
          // in the case above, is in scope there because a switch block is one scope.
          goto case 0x71FE;
      case 0x71FE: 
          oldLen = ((FCtxNoHash is object) ? FCtxNoHash.Length : 0);
          // The pass-through buffer grows by Count on each call; InitializeDigest empties it on
          // Reset.
          SBUtils.__Global.SetLength(ref FCtxNoHash, oldLen + Count);
          // The new bytes land after the old ones: with 10 bytes already held and Count 5, the
          // buffer grows to 15 and positions 10 to 14 receive the input.
          SBUtils.__Global.SBMove(Buffer, 0+ StartIndex, FCtxNoHash, 0+ oldLen, Count);
          break;
      // An id missing from this switch fails on its first Update, even though initialization
      // succeeded.
      default: 
          throw new EElHashFunctionUnsupportedError(88081, "Unsupported algorithm ({0})", FAlgorithm);
      }
    } finally {
      SBUtils.__Global.ReleaseArray(ref chunk);
    }
  }

  /// <summary>
  /// Finishes the selected context and stores the result in FDigest. For HMAC ids it finishes the
  /// inner hash, then hashes the opad block followed by that inner digest in a fresh context of the
  /// same kind.
  /// </summary>
  private void FinalizeDigest() {
    SBTypes.TMessageDigest128 digest128;
    SBTypes.TMessageDigest160 digest160;
    SBTypes.TMessageDigest224 digest224;
    SBTypes.TMessageDigest256 digest256;
    SBTypes.TMessageDigest384 digest384;
    SBTypes.TMessageDigest512 digest512;
    byte[] buf = null;
    try {
      // The opad is the 0x5C block XORed with FKeyMaterial.Value, which after InitializeDigest is
      // the hashed key whenever the original key was longer than the block.
      if (FUseHMAC) {
        SBUtils.__Global.SetLength(ref buf, FHMACBlockSize);
        SBUtils.__Global.FillChar(buf, FHMACBlockSize, (byte)(0x5C), (byte)(0));
        int last = ((FKeyMaterial.Value is object) ? FKeyMaterial.Value.Length : 0) - 1;
        for ( int i = 0; i <= last; i++)
        {
          buf[i] = (byte)(((uint)(buf[i])) ^ ((uint)(FKeyMaterial.Value[i])));
        }
      }
      // The plain hash ids convert the fixed-size digest struct into a byte array; the SHA-3 and
      // BLAKE2 routines already return byte arrays.
      switch ( FAlgorithm )
      {
      case 0x7103: 
          digest128 = SBMD.__Global.FinalizeMD2(ref FCtxMD2);
          FDigest = SBUtils.__Global.DigestToByteArray128(digest128);
          break;
      case 0x7102: 
          digest128 = SBMD.__Global.FinalizeMD5(ref FCtxMD5);
          FDigest = SBUtils.__Global.DigestToByteArray128(digest128);
          break;
      case 0x7101: 
          digest160 = SBSHA.__Global.FinalizeSHA1(ref FCtxSHA1);
          FDigest = SBUtils.__Global.DigestToByteArray160(digest160);
          break;
      case 0x7107: 
          digest224 = SBSHA2.__Global.FinalizeSHA224(ref FCtxSHA256);
          FDigest = SBUtils.__Global.DigestToByteArray224(digest224);
          break;
      case 0x7104: 
          digest256 = SBSHA2.__Global.FinalizeSHA256(ref FCtxSHA256);
          FDigest = SBUtils.__Global.DigestToByteArray256(digest256);
          break;
      case 0x7106: 
          digest512 = SBSHA2.__Global.FinalizeSHA512(ref FCtxSHA512);
          FDigest = SBUtils.__Global.DigestToByteArray512(digest512);
          break;
      case 0x7105: 
          digest384 = SBSHA2.__Global.FinalizeSHA384(ref FCtxSHA512);
          FDigest = SBUtils.__Global.DigestToByteArray384(digest384);
          break;
      // For these SHA-3 ids the output length comes from the value given to InitializeSHA3 in
      // InitializeDigest.
      case 0x710F: 
      case 0x7110: 
      case 0x7111: 
      case 0x7112: 
          FDigest = SBSHA3.__Global.FinalizeSHA3(ref FCtxSHA3);
          break;
      // Here the output length is fixed: 32 bytes for the first SHAKE id and 64 for the second,
      // whatever FShakeOutputLength holds.
      case 0x711B: 
          FDigest = SBSHA3.__Global.FinalizeSHAKE(ref FCtxSHA3, 32);
          break;
      case 0x711C: 
          FDigest = SBSHA3.__Global.FinalizeSHAKE(ref FCtxSHA3, 64);
          break;
      // These two ids take FShakeOutputLength, which is 32 or 64 after InitializeDigest unless a
      // property call changed it later.
      case 0x711D: 
      case 0x711E: 
          FDigest = SBSHA3.__Global.FinalizeSHAKE(ref FCtxSHA3, FShakeOutputLength);
          break;
      case 0x7113: 
      case 0x7114: 
      case 0x7115: 
      case 0x7116: 
          FDigest = SBBLAKE2.__Global.FinalizeBlake2S(ref FCtxBlake2S);
          break;
      case 0x7117: 
      case 0x7118: 
      case 0x7119: 
      case 0x711A: 
          FDigest = SBBLAKE2.__Global.FinalizeBlake2B(ref FCtxBlake2B);
          break;
      case 0x7109: 
          digest160 = SBRIPEMD.__Global.FinalizeRMD160(ref FCtxRMD160);
          FDigest = SBUtils.__Global.DigestToByteArray160(digest160);
          break;
      case 0x710D: 
          digest512 = SBWhirlpool.__Global.FinalizeWhirlpool(ref FCtxWhirlpool);
          FDigest = SBUtils.__Global.DigestToByteArray512(digest512);
          break;
      // HMAC outer pass for MD5: the inner digest lands in FDigest, the context is restarted, and
      // the opad block and then the inner digest are hashed. The same four steps repeat for each
      // HMAC id below.
      case 0x7306: 
          digest128 = SBMD.__Global.FinalizeMD5(ref FCtxMD5);
          FDigest = SBUtils.__Global.DigestToByteArray128(digest128);
          SBMD.__Global.InitializeMD5(ref FCtxMD5);
          SBMD.__Global.HashMD5(ref FCtxMD5, buf, (uint)FHMACBlockSize);
          SBMD.__Global.HashMD5(ref FCtxMD5, FDigest, (uint)((FDigest is object) ? FDigest.Length : 0));
          digest128 = SBMD.__Global.FinalizeMD5(ref FCtxMD5);
          FDigest = SBUtils.__Global.DigestToByteArray128(digest128);
          break;
      case 0x7301: 
          digest160 = SBSHA.__Global.FinalizeSHA1(ref FCtxSHA1);
          FDigest = SBUtils.__Global.DigestToByteArray160(digest160);
          SBSHA.__Global.InitializeSHA1(out FCtxSHA1);
          SBSHA.__Global.HashSHA1(ref FCtxSHA1, buf, (uint)FHMACBlockSize);
          SBSHA.__Global.HashSHA1(ref FCtxSHA1, FDigest, (uint)((FDigest is object) ? FDigest.Length : 0));
          digest160 = SBSHA.__Global.FinalizeSHA1(ref FCtxSHA1);
          FDigest = SBUtils.__Global.DigestToByteArray160(digest160);
          break;
      case 0x7302: 
          digest224 = SBSHA2.__Global.FinalizeSHA224(ref FCtxSHA256);
          FDigest = SBUtils.__Global.DigestToByteArray224(digest224);
          SBSHA2.__Global.InitializeSHA224(ref FCtxSHA256);
          SBSHA2.__Global.HashSHA224(ref FCtxSHA256, buf, 0, (uint)FHMACBlockSize);
          SBSHA2.__Global.HashSHA224(ref FCtxSHA256, FDigest, 0, (uint)((FDigest is object) ? FDigest.Length : 0));
          digest224 = SBSHA2.__Global.FinalizeSHA224(ref FCtxSHA256);
          FDigest = SBUtils.__Global.DigestToByteArray224(digest224);
          break;
      case 0x7303: 
          digest256 = SBSHA2.__Global.FinalizeSHA256(ref FCtxSHA256);
          FDigest = SBUtils.__Global.DigestToByteArray256(digest256);
          SBSHA2.__Global.InitializeSHA256(ref FCtxSHA256);
          SBSHA2.__Global.HashSHA256(ref FCtxSHA256, buf, 0, (uint)FHMACBlockSize);
          SBSHA2.__Global.HashSHA256(ref FCtxSHA256, FDigest, 0, (uint)((FDigest is object) ? FDigest.Length : 0));
          digest256 = SBSHA2.__Global.FinalizeSHA256(ref FCtxSHA256);
          FDigest = SBUtils.__Global.DigestToByteArray256(digest256);
          break;
      case 0x7305: 
          digest512 = SBSHA2.__Global.FinalizeSHA512(ref FCtxSHA512);
          FDigest = SBUtils.__Global.DigestToByteArray512(digest512);
          SBSHA2.__Global.InitializeSHA512(ref FCtxSHA512);
          SBSHA2.__Global.HashSHA512(ref FCtxSHA512, buf, 0, (uint)FHMACBlockSize);
          SBSHA2.__Global.HashSHA512(ref FCtxSHA512, FDigest, 0, (uint)((FDigest is object) ? FDigest.Length : 0));
          digest512 = SBSHA2.__Global.FinalizeSHA512(ref FCtxSHA512);
          FDigest = SBUtils.__Global.DigestToByteArray512(digest512);
          break;
      case 0x7304: 
          digest384 = SBSHA2.__Global.FinalizeSHA384(ref FCtxSHA512);
          FDigest = SBUtils.__Global.DigestToByteArray384(digest384);
          SBSHA2.__Global.InitializeSHA384(ref FCtxSHA512);
          SBSHA2.__Global.HashSHA384(ref FCtxSHA512, buf, 0, (uint)FHMACBlockSize);
          SBSHA2.__Global.HashSHA384(ref FCtxSHA512, FDigest, 0, (uint)((FDigest is object) ? FDigest.Length : 0));
          digest384 = SBSHA2.__Global.FinalizeSHA384(ref FCtxSHA512);
          FDigest = SBUtils.__Global.DigestToByteArray384(digest384);
          break;
      // The SHA-3 outer context is set up with the same output length as the inner one, so the
      // inner and outer digests have equal size.
      case 0x7317: 
          FDigest = SBSHA3.__Global.FinalizeSHA3(ref FCtxSHA3);
          SBSHA3.__Global.InitializeSHA3(ref FCtxSHA3, 28);
          SBSHA3.__Global.HashSHA3(ref FCtxSHA3, buf, 0, (uint)FHMACBlockSize);
          SBSHA3.__Global.HashSHA3(ref FCtxSHA3, FDigest, 0, (uint)((FDigest is object) ? FDigest.Length : 0));
          FDigest = SBSHA3.__Global.FinalizeSHA3(ref FCtxSHA3);
          break;
      case 0x7318: 
          FDigest = SBSHA3.__Global.FinalizeSHA3(ref FCtxSHA3);
          SBSHA3.__Global.InitializeSHA3(ref FCtxSHA3, 32);
          SBSHA3.__Global.HashSHA3(ref FCtxSHA3, buf, 0, (uint)FHMACBlockSize);
          SBSHA3.__Global.HashSHA3(ref FCtxSHA3, FDigest, 0, (uint)((FDigest is object) ? FDigest.Length : 0));
          FDigest = SBSHA3.__Global.FinalizeSHA3(ref FCtxSHA3);
          break;
      case 0x7319: 
          FDigest = SBSHA3.__Global.FinalizeSHA3(ref FCtxSHA3);
          SBSHA3.__Global.InitializeSHA3(ref FCtxSHA3, 48);
          SBSHA3.__Global.HashSHA3(ref FCtxSHA3, buf, 0, (uint)FHMACBlockSize);
          SBSHA3.__Global.HashSHA3(ref FCtxSHA3, FDigest, 0, (uint)((FDigest is object) ? FDigest.Length : 0));
          FDigest = SBSHA3.__Global.FinalizeSHA3(ref FCtxSHA3);
          break;
      case 0x731A: 
          FDigest = SBSHA3.__Global.FinalizeSHA3(ref FCtxSHA3);
          SBSHA3.__Global.InitializeSHA3(ref FCtxSHA3, 64);
          SBSHA3.__Global.HashSHA3(ref FCtxSHA3, buf, 0, (uint)FHMACBlockSize);
          SBSHA3.__Global.HashSHA3(ref FCtxSHA3, FDigest, 0, (uint)((FDigest is object) ? FDigest.Length : 0));
          FDigest = SBSHA3.__Global.FinalizeSHA3(ref FCtxSHA3);
          break;
      // The outer BLAKE2 context is unkeyed, unlike the inner context built in InitializeDigest.
      case 0x731B: 
          FDigest = SBBLAKE2.__Global.FinalizeBlake2S(ref FCtxBlake2S);
          SBBLAKE2.__Global.InitializeBlake2S(ref FCtxBlake2S, 16, SBUtils.__Global.EmptyArray());
          SBBLAKE2.__Global.HashBlake2S(ref FCtxBlake2S, buf, 0, (uint)FHMACBlockSize);
          SBBLAKE2.__Global.HashBlake2S(ref FCtxBlake2S, FDigest, 0, (uint)((FDigest is object) ? FDigest.Length : 0));
          FDigest = SBBLAKE2.__Global.FinalizeBlake2S(ref FCtxBlake2S);
          break;
      case 0x731C: 
          FDigest = SBBLAKE2.__Global.FinalizeBlake2S(ref FCtxBlake2S);
          SBBLAKE2.__Global.InitializeBlake2S(ref FCtxBlake2S, 20, SBUtils.__Global.EmptyArray());
          SBBLAKE2.__Global.HashBlake2S(ref FCtxBlake2S, buf, 0, (uint)FHMACBlockSize);
          SBBLAKE2.__Global.HashBlake2S(ref FCtxBlake2S, FDigest, 0, (uint)((FDigest is object) ? FDigest.Length : 0));
          FDigest = SBBLAKE2.__Global.FinalizeBlake2S(ref FCtxBlake2S);
          break;
      case 0x731D: 
          FDigest = SBBLAKE2.__Global.FinalizeBlake2S(ref FCtxBlake2S);
          SBBLAKE2.__Global.InitializeBlake2S(ref FCtxBlake2S, 28, SBUtils.__Global.EmptyArray());
          SBBLAKE2.__Global.HashBlake2S(ref FCtxBlake2S, buf, 0, (uint)FHMACBlockSize);
          SBBLAKE2.__Global.HashBlake2S(ref FCtxBlake2S, FDigest, 0, (uint)((FDigest is object) ? FDigest.Length : 0));
          FDigest = SBBLAKE2.__Global.FinalizeBlake2S(ref FCtxBlake2S);
          break;
      case 0x731E: 
          FDigest = SBBLAKE2.__Global.FinalizeBlake2S(ref FCtxBlake2S);
          SBBLAKE2.__Global.InitializeBlake2S(ref FCtxBlake2S, 32, SBUtils.__Global.EmptyArray());
          SBBLAKE2.__Global.HashBlake2S(ref FCtxBlake2S, buf, 0, (uint)FHMACBlockSize);
          SBBLAKE2.__Global.HashBlake2S(ref FCtxBlake2S, FDigest, 0, (uint)((FDigest is object) ? FDigest.Length : 0));
          FDigest = SBBLAKE2.__Global.FinalizeBlake2S(ref FCtxBlake2S);
          break;
      case 0x731F: 
          FDigest = SBBLAKE2.__Global.FinalizeBlake2B(ref FCtxBlake2B);
          SBBLAKE2.__Global.InitializeBlake2B(ref FCtxBlake2B, 20, SBUtils.__Global.EmptyArray());
          SBBLAKE2.__Global.HashBlake2B(ref FCtxBlake2B, buf, 0, (ulong)FHMACBlockSize);
          SBBLAKE2.__Global.HashBlake2B(ref FCtxBlake2B, FDigest, 0, ((FDigest is object) ? (ulong)FDigest.Length : 0));
          FDigest = SBBLAKE2.__Global.FinalizeBlake2B(ref FCtxBlake2B);
          break;
      case 0x7320: 
          FDigest = SBBLAKE2.__Global.FinalizeBlake2B(ref FCtxBlake2B);
          SBBLAKE2.__Global.InitializeBlake2B(ref FCtxBlake2B, 32, SBUtils.__Global.EmptyArray());
          SBBLAKE2.__Global.HashBlake2B(ref FCtxBlake2B, buf, 0, (ulong)FHMACBlockSize);
          SBBLAKE2.__Global.HashBlake2B(ref FCtxBlake2B, FDigest, 0, ((FDigest is object) ? (ulong)FDigest.Length : 0));
          FDigest = SBBLAKE2.__Global.FinalizeBlake2B(ref FCtxBlake2B);
          break;
      case 0x7321: 
          FDigest = SBBLAKE2.__Global.FinalizeBlake2B(ref FCtxBlake2B);
          SBBLAKE2.__Global.InitializeBlake2B(ref FCtxBlake2B, 48, SBUtils.__Global.EmptyArray());
          SBBLAKE2.__Global.HashBlake2B(ref FCtxBlake2B, buf, 0, (ulong)FHMACBlockSize);
          SBBLAKE2.__Global.HashBlake2B(ref FCtxBlake2B, FDigest, 0, ((FDigest is object) ? (ulong)FDigest.Length : 0));
          FDigest = SBBLAKE2.__Global.FinalizeBlake2B(ref FCtxBlake2B);
          break;
      case 0x7322: 
          FDigest = SBBLAKE2.__Global.FinalizeBlake2B(ref FCtxBlake2B);
          SBBLAKE2.__Global.InitializeBlake2B(ref FCtxBlake2B, 64, SBUtils.__Global.EmptyArray());
          SBBLAKE2.__Global.HashBlake2B(ref FCtxBlake2B, buf, 0, (ulong)FHMACBlockSize);
          SBBLAKE2.__Global.HashBlake2B(ref FCtxBlake2B, FDigest, 0, ((FDigest is object) ? (ulong)FDigest.Length : 0));
          FDigest = SBBLAKE2.__Global.FinalizeBlake2B(ref FCtxBlake2B);
          break;
      case 0x7307: 
          digest160 = SBRIPEMD.__Global.FinalizeRMD160(ref FCtxRMD160);
          FDigest = SBUtils.__Global.DigestToByteArray160(digest160);
          SBRIPEMD.__Global.InitializeRMD160(ref FCtxRMD160);
          SBRIPEMD.__Global.HashRMD160(ref FCtxRMD160, buf, (uint)FHMACBlockSize);
          SBRIPEMD.__Global.HashRMD160(ref FCtxRMD160, FDigest, (uint)((FDigest is object) ? FDigest.Length : 0));
          digest160 = SBRIPEMD.__Global.FinalizeRMD160(ref FCtxRMD160);
          FDigest = SBUtils.__Global.DigestToByteArray160(digest160);
          break;
      // UMAC finishes with the IV from the key material. The out buffer is stored as a copy, and
      // the finally block then releases buf.
      case 0x7310: 
      case 0x7311: 
      case 0x7312: 
      case 0x7313: 
          FCtxUMAC.Final_(FKeyMaterial.IV, out buf);
          FDigest = SBUtils.__Global.CloneArray(buf);
          break;
      // The MD5 digest comes first, joined by the + operator to the 20-byte SHA-1 digest, so the
      // result carries the 16 MD5 bytes ahead of the SHA-1 bytes.
      case 0x710B: 
          digest128 = SBMD.__Global.FinalizeMD5(ref FCtxMD5);
          FDigest = SBUtils.__Global.DigestToByteArray128(digest128);
          digest160 = SBSHA.__Global.FinalizeSHA1(ref FCtxSHA1);
          FDigest = (byte[])((SBConstants.TByteArrayConst)FDigest + SBUtils.__Global.DigestToByteArray160(digest160));
          break;
      case 0x710C: 
          ((TElGOSTMD)(FCtxGOST)).Final(out buf);
          FDigest = SBUtils.__Global.CloneArray(buf);
          break;
      // The MAC length in bits comes from GetDigestSizeBits for this id, so the tag size follows
      // the library's size table.
      case 0x7314: 
          ((TElGOST)(FCtxGOST)).MAC_Finalize(GetDigestSizeBits(FAlgorithm), out buf);
          FDigest = SBUtils.__Global.CloneArray(buf);
          break;
      // The CRC is written lowest byte first. A CRC of 0x11223344 gives bytes 44, 33, 22, 11.
      case 0x710A: 
      case 0x711F: 
          SBUtils.__Global.SetLength(ref FDigest, 4);
          FDigest[0] = (byte)(FCRC32);
          FDigest[1] = (byte)(FCRC32 >> 8);
          FDigest[2] = (byte)(FCRC32 >> 16);
          FDigest[3] = (byte)(FCRC32 >> 24);
          break;
      // Poly1305 computes its 16-byte tag here over all input gathered by UpdateDigest.
      case 0x7316: 
          byte[] mac = SBPoly1305.__Global.GeneratePoly1305(FKeyMaterial.Value, FCtxNoHash);
          // Only the first 16 bytes of the generated tag are copied into a fresh 16-byte FDigest.
          SBUtils.__Global.SetLength(ref FDigest, 16);
          for ( int i = 0 ; i <= 15; i++ ) {
            FDigest[i] = mac[i];
          }
          break;
      // The pass-through result is the collected input itself; Finish still hands the caller a
      // copy.
      case 0x71FE: 
          FDigest = FCtxNoHash;
          break;
      default: 
          throw new EElHashFunctionUnsupportedError(88081, "Unsupported algorithm ({0})", FAlgorithm);
      }
    } finally {
      SBUtils.__Global.ReleaseArray(ref buf);
    }
  }

  /// <summary>
  /// Order matters here: FKeyMaterial has to be set before InitializeDigest, because the HMAC, UMAC
  /// and GOST MAC paths read it during initialization. An id whose digest size is 0 is refused with
  /// the unsupported-algorithm error.
  /// </summary>
  public TElBuiltInHashFunction(int Algorithm, SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy HardwareCryptoUsePolicy, SBCryptoProv.TElCPParameters Parameters = null, SBCryptoProv.TElCustomCryptoKey Key = null) {
    TElBuiltInHashFunction self = this;
    if (IsAlgorithmSupported(Algorithm)) {
      FAlgorithm = Algorithm;
      // HMAC handling covers every id that IsMACAlgorithm accepts except the four UMAC ids.
      FUseHMAC = SBConstants.__Global.IsMACAlgorithm(FAlgorithm) && !((FAlgorithm == 0x7310) || (FAlgorithm == 0x7311) || (FAlgorithm == 0x7312) || (FAlgorithm == 0x7313));
      FKeyMaterial = Key;
      // Both object contexts start as null so that InitializeDigest creates fresh ones.
      FCtxGOST = null;
      FCtxUMAC = null;
      self.InitializeDigest(Parameters);
    } else {
      throw new EElHashFunctionUnsupportedError(88081, "Unsupported algorithm ({0})", Algorithm);
    }
  }

  /// <summary>
  /// The algorithm named by its OID (hash or MAC); an OID the library doesn't know is refused as
  /// an unsupported algorithm.
  /// </summary>
  public TElBuiltInHashFunction(byte[] OID, SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy HardwareCryptoUsePolicy, SBCryptoProv.TElCPParameters Parameters = null, SBCryptoProv.TElCustomCryptoKey Key = null)
    : this(SBConstants.__Global.GetAlgorithmByOID(OID), HardwareCryptoUsePolicy, Parameters, Key) {
  }

  /// <summary>
  /// Changes per-instance options. For the GOST hash id, a parameter set can be chosen by OID, or a
  /// 128-byte substitution block can be given directly. Any instance may set the SHAKE output
  /// length. Other property ids are ignored.
  /// </summary>
  public void SetHashFunctionProp(byte[] PropID, byte[] Value) {
    // The GOST branches run only for the GOST hash id, whose object InitializeDigest has already
    // created.
    if (FAlgorithm == 0x710C) {
      if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_GOSTR3411_1994_PARAMSET)) {
        if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_GOST_R3411_1994_PARAM_CP_TEST)) {
          // Each known parameter-set OID maps to a fixed substitution block that is passed to
          // Init. An unknown OID value is refused.
          FCtxGOST.Init(TElGOST.MetaClass.Instance.MakeSubstBlock("4E5764D1AB8DCBBF941A7A4D2CD11010D6A057358D38F2F70F49D15AEA2F8D9462EE4309B3F4A6A218C698E3C17CE57E706B0966F7023C8B5595BF2839B32ECC"));
        } else if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_GOST_R3411_1994_PARAM_CP)) {
          FCtxGOST.Init(TElGOST.MetaClass.Instance.MakeSubstBlock("A57477D14FFA66E354C7424A60ECB41982909D751D4FC90B3B122F547908A0AFD13E1A38C7B181C6E65605870325EBFE9C6DF86D2EABDE20BA893C92F8D353BC"));
        } else {
          throw new EElHashFunctionError(88077, "Invalid property value");
        }
      } else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_GOSTR3411_1994_PARAMETERS)) {
        // A raw substitution block must be exactly 128 bytes; any other length, including null, is
        // refused.
        if (((Value is object) ? Value.Length : 0) != 128) {
          throw new EElHashFunctionError(88077, "Invalid property value");
        }
        FCtxGOST.Init(TElGOST.MetaClass.Instance.MakeSubstBlock(SBUtils.__Global.StringOfBytes(Value)));
      }
    }
    // The SHAKE length is read from the buffer at offset 0. It only matters for the two SHAKE ids
    // that read FShakeOutputLength when they finish.
    if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_SHAKE_OUTPUT_LENGTH)) {
      FShakeOutputLength = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
    }
  }

  /// <summary>
  /// The SHAKE output length is the only property that can be read back; for any other id the
  /// caller's Default is returned unchanged.
  /// </summary>
  public byte[] GetHashFunctionProp(byte[] PropID, byte[] Default) {
    byte[] retVal;
    if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_SHAKE_OUTPUT_LENGTH)) {
      retVal = SBCryptoProvUtils.__Global.GetBufferFromInteger(FShakeOutputLength);
    } else {
      retVal = Default;
    }
    return retVal;
  }

  /// <summary>
  /// Frees the UMAC and GOST objects this instance created, releases the last digest and drops the
  /// key reference before the base class finishes.
  /// </summary>
  public override void Destroy() {
    object tmp;
    if (FCtxUMAC is object) {
      tmp = FCtxUMAC;
      SBUtils.__Global.FreeAndNil(ref tmp);
      FCtxUMAC = (SBUMAC.TElUMAC)tmp;
    }
    if (FCtxGOST is object) {
      tmp = FCtxGOST;
      SBUtils.__Global.FreeAndNil(ref tmp);
      FCtxGOST = (SBGOSTCommon.TElGOSTBase)tmp;
    }
    SBUtils.__Global.ReleaseArray(ref FDigest);
    // The key object is not freed here, only the reference to it is dropped.
    FKeyMaterial = null;
    base.Destroy();
  }

  /// <summary>
  /// Runs the whole initialization again. Needed before reuse after Finish, and it also rebuilds
  /// the HMAC inner pass from the current KeyMaterial.
  /// </summary>
  public void Reset() {
    TElBuiltInHashFunction self = this;
    self.InitializeDigest();
  }

  /// <summary>
  /// Can be called any number of times between Reset and Finish; the result does not depend on how
  /// the input is split.
  /// </summary>
  public void Update(byte[] Buffer, int StartIndex, int Count) {
    TElBuiltInHashFunction self = this;
    self.UpdateDigest(Buffer, StartIndex, Count);
  }

  /// <summary>
  /// Reads the stream through a 32 KB buffer. A Count of 0 means the rest of the stream, and a
  /// larger Count is cut down to what remains.
  /// </summary>
  public void Update(System.IO.Stream Stream, long Count = 0) {
    TElBuiltInHashFunction self = this;
    byte[] buffer = null;
    SBUtils.__Global.SetLength(ref buffer, 32768);
    if (Count == 0) {
      Count = Stream.Length - Stream.Position;
    } else {
      // With Length 100000, Position 90000 and Count 50000, only 10000 bytes are hashed.
      Count = SBUtils.__Global.Min(Count, Stream.Length - Stream.Position);
    }
    while (Count > 0) {
      // Each read asks for at most the remaining count or the buffer size. For 100000 bytes the
      // requests are 32768, 32768, 32768 and 1696. Only the number of bytes actually read is
      // hashed and subtracted.
      int read = Stream.Read(buffer, 0, (int)(SBUtils.__Global.Min(Count, (long)((buffer is object) ? buffer.Length : 0))));
      self.UpdateDigest(buffer, 0, read);
      Count = Count - read;
    }
    SBUtils.__Global.ReleaseArray(ref buffer);
  }

  /// <summary>
  /// Finalizes the context, so more Update calls give no meaningful result until Reset is called.
  /// </summary>
  public byte[] Finish() {
    TElBuiltInHashFunction self = this;
    self.FinalizeDigest();
    byte[] result = SBUtils.__Global.CloneArray(FDigest);
    return result;
  }

  /// <summary>
  /// Builds a new instance through the constructor with the same id and key, which runs a fresh
  /// initialization. It then overwrites the running state of every context with this instance's
  /// values, so both can continue from the same point.
  /// </summary>
  public TElBuiltInHashFunction Clone() {
    // The hardware policy passed here is hcupDisable, and no parameters are passed.
    TElBuiltInHashFunction copy = new TElBuiltInHashFunction(FAlgorithm, SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupDisable, null, FKeyMaterial);
    copy.FAlgorithm = FAlgorithm;
    copy.FUseHMAC = FUseHMAC;
    copy.FHMACBlockSize = FHMACBlockSize;
    copy.FCRC32 = FCRC32;
    copy.FShakeOutputLength = FShakeOutputLength;
    // Every context is first brought into its initial state so that its buffers exist before the
    // field copies below.
    SBMD.__Global.InitializeMD2(ref copy.FCtxMD2);
    SBMD.__Global.InitializeMD5(ref copy.FCtxMD5);
    SBSHA.__Global.InitializeSHA1(out copy.FCtxSHA1);
    SBSHA2.__Global.InitializeSHA224(ref copy.FCtxSHA256);
    SBSHA2.__Global.InitializeSHA256(ref copy.FCtxSHA256);
    SBSHA2.__Global.InitializeSHA512(ref copy.FCtxSHA512);
    SBSHA2.__Global.InitializeSHA384(ref copy.FCtxSHA512);
    // The SHA-3 and BLAKE2 contexts are set up with the source's hash length, so the buffer and
    // block sizes match before the copy.
    SBSHA3.__Global.InitializeSHA3(ref copy.FCtxSHA3, FCtxSHA3.HashLength);
    SBBLAKE2.__Global.InitializeBlake2S(ref copy.FCtxBlake2S, FCtxBlake2S.HashLength, SBUtils.__Global.EmptyArray());
    SBBLAKE2.__Global.InitializeBlake2B(ref copy.FCtxBlake2B, FCtxBlake2B.HashLength, SBUtils.__Global.EmptyArray());
    SBRIPEMD.__Global.InitializeRMD160(ref copy.FCtxRMD160);
    // The scalar fields and fixed-size buffers are copied one by one: 16 bytes for MD2, 64 for
    // MD5, SHA-1, SHA-256 and RIPEMD-160, and 128 for SHA-512.
    copy.FCtxMD2.Size = FCtxMD2.Size;
    if (FCtxMD2.Buffer is object) {
      SBUtils.__Global.SBMove(FCtxMD2.Buffer, 0+ 0, copy.FCtxMD2.Buffer, 0+ 0, 16);
    }
    copy.FCtxMD2.BufSize = FCtxMD2.BufSize;
    if (FCtxMD2.Checksum is object) {
      SBUtils.__Global.SBMove(FCtxMD2.Checksum, 0+ 0, copy.FCtxMD2.Checksum, 0+ 0, 16);
    }
    if (FCtxMD2.State is object) {
      SBUtils.__Global.SBMove(FCtxMD2.State, 0+ 0, copy.FCtxMD2.State, 0+ 0, 16);
    }
    copy.FCtxMD5.Size = FCtxMD5.Size;
    if (FCtxMD5.Buffer is object) {
      SBUtils.__Global.SBMove(FCtxMD5.Buffer, 0+ 0, copy.FCtxMD5.Buffer, 0+ 0, 64);
    }
    copy.FCtxMD5.BufSize = FCtxMD5.BufSize;
    copy.FCtxMD5.A = FCtxMD5.A;
    copy.FCtxMD5.B = FCtxMD5.B;
    copy.FCtxMD5.C = FCtxMD5.C;
    copy.FCtxMD5.D = FCtxMD5.D;
    copy.FCtxSHA1.Size = FCtxSHA1.Size;
    if (FCtxSHA1.Buffer is object) {
      SBUtils.__Global.SBMove(FCtxSHA1.Buffer, 0+ 0, copy.FCtxSHA1.Buffer, 0+ 0, 64);
    }
    copy.FCtxSHA1.BufSize = FCtxSHA1.BufSize;
    copy.FCtxSHA1.A = FCtxSHA1.A;
    copy.FCtxSHA1.B = FCtxSHA1.B;
    copy.FCtxSHA1.C = FCtxSHA1.C;
    copy.FCtxSHA1.D = FCtxSHA1.D;
    copy.FCtxSHA1.E = FCtxSHA1.E;
    if (FCtxRMD160.Buffer is object) {
      SBUtils.__Global.SBMove((Array)(FCtxRMD160.Buffer), 0+ 0, (Array)(copy.FCtxRMD160.Buffer), 0+ 0, 64);
    }
    copy.FCtxRMD160.BufSize = FCtxRMD160.BufSize;
    copy.FCtxRMD160.MessageSizeLo = FCtxRMD160.MessageSizeLo;
    copy.FCtxRMD160.MessageSizeHi = FCtxRMD160.MessageSizeHi;
    copy.FCtxRMD160.h1 = FCtxRMD160.h1;
    copy.FCtxRMD160.h2 = FCtxRMD160.h2;
    copy.FCtxRMD160.h3 = FCtxRMD160.h3;
    copy.FCtxRMD160.h4 = FCtxRMD160.h4;
    copy.FCtxRMD160.h5 = FCtxRMD160.h5;
    if (FCtxSHA256.Buffer is object) {
      SBUtils.__Global.SBMove(FCtxSHA256.Buffer, 0+ 0, copy.FCtxSHA256.Buffer, 0+ 0, 64);
    }
    copy.FCtxSHA256.Size = FCtxSHA256.Size;
    copy.FCtxSHA256.BufSize = FCtxSHA256.BufSize;
    copy.FCtxSHA256.A = FCtxSHA256.A;
    copy.FCtxSHA256.B = FCtxSHA256.B;
    copy.FCtxSHA256.C = FCtxSHA256.C;
    copy.FCtxSHA256.D = FCtxSHA256.D;
    copy.FCtxSHA256.E = FCtxSHA256.E;
    copy.FCtxSHA256.F = FCtxSHA256.F;
    copy.FCtxSHA256.G = FCtxSHA256.G;
    copy.FCtxSHA256.H = FCtxSHA256.H;
    if (FCtxSHA512.Buffer is object) {
      SBUtils.__Global.SBMove(FCtxSHA512.Buffer, 0+ 0, copy.FCtxSHA512.Buffer, 0+ 0, 128);
    }
    copy.FCtxSHA512.Size = FCtxSHA512.Size;
    copy.FCtxSHA512.BufSize = FCtxSHA512.BufSize;
    copy.FCtxSHA512.A = FCtxSHA512.A;
    copy.FCtxSHA512.B = FCtxSHA512.B;
    copy.FCtxSHA512.C = FCtxSHA512.C;
    copy.FCtxSHA512.D = FCtxSHA512.D;
    copy.FCtxSHA512.E = FCtxSHA512.E;
    copy.FCtxSHA512.F = FCtxSHA512.F;
    copy.FCtxSHA512.G = FCtxSHA512.G;
    copy.FCtxSHA512.H = FCtxSHA512.H;
    if (FCtxSHA3.Buffer is object) {
      SBUtils.__Global.SBMove(FCtxSHA3.Buffer, 0+ 0, copy.FCtxSHA3.Buffer, 0+ 0, FCtxSHA3.BlockLen);
    }
    copy.FCtxSHA3.Size = FCtxSHA3.Size;
    copy.FCtxSHA3.BufSize = FCtxSHA3.BufSize;
    int i;
    for ( i = 0 ; i <= ((FCtxSHA3.A is object) ? FCtxSHA3.A.Length : 0) - 1; i++ ) {
      copy.FCtxSHA3.A[i] = FCtxSHA3.A[i];
    }
    for ( i = 0 ; i <= ((FCtxSHA3.B is object) ? FCtxSHA3.B.Length : 0) - 1; i++ ) {
      copy.FCtxSHA3.B[i] = FCtxSHA3.B[i];
    }
    for ( i = 0 ; i <= ((FCtxSHA3.C is object) ? FCtxSHA3.C.Length : 0) - 1; i++ ) {
      copy.FCtxSHA3.C[i] = FCtxSHA3.C[i];
    }
    for ( i = 0 ; i <= ((FCtxSHA3.D is object) ? FCtxSHA3.D.Length : 0) - 1; i++ ) {
      copy.FCtxSHA3.D[i] = FCtxSHA3.D[i];
    }
    if (FCtxBlake2S.Buffer is object) {
      SBUtils.__Global.SBMove(FCtxBlake2S.Buffer, 0+ 0, copy.FCtxBlake2S.Buffer, 0+ 0, FCtxBlake2S.BlockLen);
    }
    for ( i = 0 ; i <= ((FCtxBlake2S.H is object) ? FCtxBlake2S.H.Length : 0) - 1; i++ ) {
      copy.FCtxBlake2S.H[i] = FCtxBlake2S.H[i];
    }
    for ( i = 0 ; i <= ((FCtxBlake2S.T is object) ? FCtxBlake2S.T.Length : 0) - 1; i++ ) {
      copy.FCtxBlake2S.T[i] = FCtxBlake2S.T[i];
    }
    copy.FCtxBlake2S.BufSize = FCtxBlake2S.BufSize;
    copy.FCtxBlake2S.HashLength = FCtxBlake2S.HashLength;
    if (FCtxBlake2B.Buffer is object) {
      SBUtils.__Global.SBMove(FCtxBlake2B.Buffer, 0+ 0, copy.FCtxBlake2B.Buffer, 0+ 0, FCtxBlake2B.BlockLen);
    }
    for ( i = 0 ; i <= ((FCtxBlake2B.H is object) ? FCtxBlake2B.H.Length : 0) - 1; i++ ) {
      copy.FCtxBlake2B.H[i] = FCtxBlake2B.H[i];
    }
    for ( i = 0 ; i <= ((FCtxBlake2B.T is object) ? FCtxBlake2B.T.Length : 0) - 1; i++ ) {
      copy.FCtxBlake2B.T[i] = FCtxBlake2B.T[i];
    }
    copy.FCtxBlake2B.BufSize = FCtxBlake2B.BufSize;
    copy.FCtxBlake2B.HashLength = FCtxBlake2B.HashLength;
    SBWhirlpool.__Global.InitializeWhirlpool(ref copy.FCtxWhirlpool);
    if (FCtxWhirlpool.Buffer is object) {
      SBUtils.__Global.SBMove(FCtxWhirlpool.BitsHashed, 0+ 0, copy.FCtxWhirlpool.BitsHashed, 0+ 0, ((FCtxWhirlpool.BitsHashed is object) ? FCtxWhirlpool.BitsHashed.Length : 0));
      SBUtils.__Global.SBMove(FCtxWhirlpool.Buffer, 0+ 0, copy.FCtxWhirlpool.Buffer, 0+ 0, ((FCtxWhirlpool.Buffer is object) ? FCtxWhirlpool.Buffer.Length : 0));
      SBUtils.__Global.SBMove((Array)(FCtxWhirlpool.State), 0+ 0, (Array)(copy.FCtxWhirlpool.State), 0+ 0, ((FCtxWhirlpool.State is object) ? FCtxWhirlpool.State.Length : 0) * 8);
    }
    copy.FCtxWhirlpool.BufferSize = FCtxWhirlpool.BufferSize;
    object tmp;
    // The UMAC object built by the constructor is freed and replaced with a Clone of the source's
    // object, which carries its running state.
    if (FCtxUMAC is object) {
      if (copy.FCtxUMAC is object) {
        tmp = copy.FCtxUMAC;
        SBUtils.__Global.FreeAndNil(ref tmp);
        copy.FCtxUMAC = (SBUMAC.TElUMAC)tmp;
      }
      copy.FCtxUMAC = FCtxUMAC.Clone();
    }
    // A new GOST object of the same kind as the source's replaces the one made by the constructor,
    // then Clone copies the source state into it.
    if (FCtxGOST is object) {
      if (copy.FCtxGOST is object) {
        tmp = copy.FCtxGOST;
        SBUtils.__Global.FreeAndNil(ref tmp);
        copy.FCtxGOST = (SBGOSTCommon.TElGOSTBase)tmp;
      }
      if (FCtxGOST is TElGOSTMD) {
        copy.FCtxGOST = new TElGOSTMD();
      } else {
        copy.FCtxGOST = new TElGOST();
      }
      copy.FCtxGOST.Clone(FCtxGOST);
    }
    return copy;
  }

  public int Algorithm {
    get {
      return FAlgorithm;
    }
  }

  /// <summary>
  /// A new key takes effect at the next Reset. FinalizeDigest reads the key again for the HMAC
  /// opad, so changing it between Reset and Finish makes the two passes use different keys.
  /// </summary>
  public SBCryptoProv.TElCustomCryptoKey KeyMaterial {
    get {
      return FKeyMaterial;
    }
    set {
      FKeyMaterial = value;
    }
  }

  /// <summary>
  /// An id is supported when its digest size is positive. A negative size makes GetDigestSizeBits
  /// throw, so this method then raises an error instead of returning false.
  /// </summary>
  public static bool IsAlgorithmSupported(int Algorithm) {
    bool retVal = GetDigestSizeBits(Algorithm) > 0;
    return retVal;
  }

	/// <summary>
	/// Uses the hash OID table, so a MAC OID that GetHashAlgorithmByOID does not list is judged by
	/// whatever id that call returns.
	/// </summary>
	public static bool IsAlgorithmSupported(byte[] OID) {
		int Alg = SBConstants.__Global.GetHashAlgorithmByOID(OID);
		bool retVal = IsAlgorithmSupported(Alg);
		return retVal;
	}

  /// <summary>
  /// Takes the size in bits from the shared library table and turns a negative result into the
  /// unsupported-algorithm error; 0 is returned unchanged.
  /// </summary>
  public static int GetDigestSizeBits(int Algorithm) {
    int retVal = SBUtils.__Global.GetDigestSizeBits(Algorithm);
    if (retVal < 0) {
      throw new EElHashFunctionUnsupportedError(88081, "Unsupported algorithm ({0})", Algorithm);
    }
    return retVal;
  }

  public static int GetDigestSizeBits(byte[] OID) {
    int retVal;
    int Alg = SBConstants.__Global.GetHashAlgorithmByOID(OID);
    // 0x7FFF is treated as the not-found result of the OID lookup; the error message then shows
    // the OID as text.
    if (Alg != 0x7FFF) {
      retVal = GetDigestSizeBits(Alg);
    } else {
      throw new EElHashFunctionUnsupportedError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(OID));
    }
    return retVal;
  }

}
}
