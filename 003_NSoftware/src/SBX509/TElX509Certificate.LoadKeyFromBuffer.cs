/*
 * Loads a private key into the certificate from a byte range that may hold any of several
 * container formats. LoadKeyFromBufferAuto asks DetectKeyFileFormat for a format code and hands
 * the range to the matching loader. Each loader returns an integer code, where 0 means success.
 * The MS and PVK loaders copy the range, unwrap a Microsoft key blob with two ParseMSKeyBlob
 * calls, and pass the result to LoadKeyFromBuffer. The PVK loader also accepts base64 text and can
 * decrypt an RC4-protected key body using a key derived from the password.
 */
using System;




using System.Runtime.InteropServices;



using SBUtils;
using SBTypes;
using SBBaseClasses;


using SBConstants;
using SBStrUtils;
using SBPublicKeyCrypto;
using SBPEM;
using SBX520Common;
using SBEncoding;
using SBMD5;
using SBASN1Tree;
using SBSHA1;
using SBSHA512;
using SBSHA256;
using SBPKCS8;
using SBRSA;
using SBRSABlinded;
using SBDSA;
using SBECC;
using SBGOSTCommon;
using SBGOST341194;
using SBGOST3410;
using SBGOST2001;
using SBRC4;
using SBDES;
using SBRC2;
using SBMSKeyBlob;
using SBMILLER_RABIN;
using SBX509;

namespace SBX509
{
  public partial class TElX509Certificate : TSBControlBase
  {
    public Int32 LoadKeyFromBufferAuto(Byte[] Buffer, Int32 StartIndex, Int32 Count, String Password)
    {
      TElX509Certificate self = this;
      Int32 Result = 0;
      Int32 FileFormat = 0;
      // Any format code outside 1 to 6 leaves this failure code as the result.
      Result = 20489;
      FileFormat = TElX509Certificate.MetaClass.Instance.DetectKeyFileFormat(Buffer, StartIndex, Count, Password);
      // LoadKeyFromBuffer returns no code, so success is assumed unless it throws. An exception is
      // rethrown when DefaultExceptionHandler returns true and is otherwise turned back into
      // 20489.
      if (FileFormat == 1)
      {
        try
        {
          self.LoadKeyFromBuffer(Buffer, StartIndex, Count);
          Result = 0;
        }
        catch (Exception E)
        {
          if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID))
          {
            throw;
          };
          Result = 20489;
        }
      }
      else
      {
        if (FileFormat == 2)
        {
          Result = self.LoadKeyFromBufferPEM(Buffer, StartIndex, Count, Password);
        }
        else
        {
          if (FileFormat == 3)
          {
            // Format 3 goes to the full PFX loader rather than a key-only loader.
            Result = self.LoadFromBufferPFX(Buffer, StartIndex, Count, Password);
          }
          else
          {
            if (FileFormat == 4)
            {
              Result = self.LoadKeyFromBufferPVK(Buffer, StartIndex, Count, Password);
            }
            else
            {
              if (FileFormat == 5)
              {
                Result = self.LoadKeyFromBufferNET(Buffer, StartIndex, Count, Password);
              }
              else
              {
                if (FileFormat == 6)
                {
                  Result = self.LoadKeyFromBufferPKCS8(Buffer, StartIndex, Count, Password);
                }
              }
            }
          }
        }
      };
      return Result;
    }
    public Int32 LoadKeyFromBufferMS(Byte[] Buffer)
    {
      TElX509Certificate self = this;
      // A null buffer is passed on with Count 0 instead of failing on Length.
      Int32 result = self.LoadKeyFromBufferMS(Buffer, 0, Buffer == null ? 0 : ((Array)Buffer).Length);
      return result;
    }
    
    public Int32 LoadKeyFromBufferMS(Byte[] Buffer, Int32 StartIndex, Int32 Count)
    {
      TElX509Certificate self = this;
      Int32 Result = 0;
      Byte[] Blob = null;
      Byte[] KeyBlob = null;
      Int32 Position = 0;
      Int32 BlobType = 0;
      
      // Copying the range lets both parse passes work on an array that starts at index 0.
      SBUtils.__Global.SetLength(ref KeyBlob, Count);
      SBUtils.__Global.SBMove(Buffer, StartIndex, KeyBlob, 0, Count);
      Position = 0;
      // The Position left by this first pass sets the size of Blob before the second pass fills
      // it.
      SBMSKeyBlob.__Global.ParseMSKeyBlob(KeyBlob, ref Blob, ref Position, out BlobType);
      SBUtils.__Global.SetLength(ref Blob, Position);
      // Only the second pass's code is returned, and the key is loaded only when it is 0. Blob is
      // released either way.
      Result = SBMSKeyBlob.__Global.ParseMSKeyBlob(KeyBlob, ref Blob, ref Position, out BlobType);
      SBUtils.__Global.SetLength(ref Blob, Position);
      if (Result == 0)
      {
        self.LoadKeyFromBuffer(Blob);
      }
      SBUtils.__Global.ReleaseArray(ref Blob);
      return Result;
    }
    public Int32 LoadKeyFromBufferNET(Byte[] Buffer, String Password)
    {
      TElX509Certificate self = this;
      Int32 result = self.LoadKeyFromBufferNET(Buffer, 0, Buffer == null ? 0 : ((Array)Buffer).Length, Password);
      return result;
    }
    
    public Int32 LoadKeyFromBufferNET(Byte[] Buffer, Int32 StartIndex, Int32 Count, String Password)
    {
      int Result = -1;
      return Result;
    }
    public Int32 LoadKeyFromBufferPVK(Byte[] Buffer, String Password)
    {
      TElX509Certificate self = this;
      Int32 result = self.LoadKeyFromBufferPVK(Buffer, 0, Buffer == null ? 0 : ((Array)Buffer).Length, Password);
      return result;
    }
    
    
    public unsafe Int32 LoadKeyFromBufferPVK(Byte[] Buffer, Int32 StartIndex, 
      Int32 Count, String Password)
    {
      unsafe
      {
        TElX509Certificate self = this;
        Int32 Result = 0;
        TPVKHeader Header;
        Byte[] Salt = null;
        Byte[] MSPrivateKey = null;
        
        Byte[] DerivedKey;
        Int32 Pos;
        Int32 Len;
        TRC4Context RC4Context = default(TRC4Context);
        Byte[] Data = null;
        Byte[] KeyBlob = null;

        Byte[] indata = null;
        Int32 BufSize = Count;
        try
        {
          // A copy is made only when a sub-range is requested; otherwise the whole buffer is
          // cloned.
          if (StartIndex != 0 || Count < (Buffer == null ? 0 : ((Array)Buffer).Length))
          {
            SBUtils.__Global.SetLength(ref Data, Count);
            SBUtils.__Global.SBMove(Buffer, StartIndex, Data, 0, Count);
          }
          else
          {
            Data = SBUtils.__Global.CloneArray(Buffer);
          };
          // Len keeps the raw byte count, which the header and total-length checks below depend
          // on.
          Len = Count;
          // Unicode base64 is tested before plain base64. BufSize starts at Count and comes back
          // as the decoded length.
          if (SBPEM.__Global.IsBase64UnicodeSequence(Data, 0, Data == null ? 0 : ((Array)Data).Length))
          {
            SBUtils.__Global.SetLength(ref indata, BufSize);
            SBEncoding.__Global.Base64UnicodeDecode(Data, ref indata, ref BufSize);
          }
          else
          {
            if (SBPEM.__Global.IsBase64Sequence(Data, 0, Data == null ? 0 : ((Array)Data).Length))
            {
              SBUtils.__Global.SetLength(ref indata, BufSize);
              SBEncoding.__Global.Base64Decode(Data, ref indata, ref BufSize);
            }
            else
            {
              indata = Data;
            }
          };
          SBUtils.__Global.SetLength(ref indata, BufSize);
          // Decoded text recurses with the binary result and the same password, so the header
          // checks below only ever run on raw bytes.
          if (indata != Data)
          {
            Result = self.LoadKeyFromBufferPVK(indata, Password);
            return Result;
          };
          // 20481 is the code returned by every structural check that fails below.
          Result = 20481;
          if (Len < sizeof(TPVKHeader))
          {
            return Result;
          };
          // The six 32-bit header fields are read at offsets 0, 4, 8, 12, 16 and 20 in host byte
          // order.
          Header.magic = (UInt32)System.BitConverter.ToInt32(Data, 0);
          Header.reserved = (UInt32)System.BitConverter.ToInt32(Data, 4);
          Header.keytype = (UInt32)System.BitConverter.ToInt32(Data, 8);
          Header.encrypted = (UInt32)System.BitConverter.ToInt32(Data, 12);
          Header.saltlen = (UInt32)System.BitConverter.ToInt32(Data, 16);
          Header.keylen = (UInt32)System.BitConverter.ToInt32(Data, 20);
          // The header is rejected unless the magic matches, reserved is 0, keytype is 1 or 2, the
          // encrypted flag is 0 or 1, and the salt length is 0 or 16.
          if (Header.magic != 0xB0B5F11Eu || Header.reserved != 0 || 
            !(Header.keytype == 1 || Header.keytype == 2) || 
            !(Header.encrypted == 0 || Header.encrypted == 1) || 
            !(Header.saltlen == 0 || Header.saltlen == 16))
          {
            return Result;
          };
          // The buffer must match the header exactly. For example, with saltlen 16 and keylen 596,
          // Len must equal the header size plus 612.
          if (Len != sizeof(TPVKHeader) + (Int32)Header.saltlen + (Int32)Header.keylen)
          {
            return Result;
          };
          SBUtils.__Global.SetLength(ref KeyBlob, (Int32)Header.keylen);
          // KeyBlob is sized first, but at least 8 bytes are needed for the blob header that is
          // copied next.
          if (Header.keylen < 8)
          {
            return Result;
          };
          Pos = sizeof(TPVKHeader) + (Int32)Header.saltlen;
          Len -= sizeof(TPVKHeader) + (Int32)Header.saltlen;

          // The first 8 bytes of the key data are copied unchanged, whether or not the rest is
          // encrypted.
          SBUtils.__Global.SBMove(Data, Pos, KeyBlob, 0, 8);
          Pos += 8;
          Len -= 8;
          // Decryption runs only when the flag is set and a 16-byte salt is present. Any other
          // case takes the plain copy in the else branch.
          if (Header.encrypted == 1 && Header.saltlen == 16)
          {
            SBUtils.__Global.SetLength(ref Salt, 16);
            SBUtils.__Global.SBMove(Data, sizeof(TPVKHeader), Salt, 0, 
              Salt == null ? 0 : ((Array)Salt).Length);
            if (Len < 4)
            {
              return Result;
            };
            // Two derivations are tried, with the final argument false and then true. PVK_CheckKey
            // tests each against the data at Pos, sets up RC4Context and writes into KeyBlob from
            // offset 8. If both fail, the result is 20482.
            DerivedKey = __Global.PVK_DeriveKey(SBUtils.__Global.BytesOfString(Password), 
              Salt, false);
            if (!__Global.PVK_CheckKey(DerivedKey, Data, Pos, ref KeyBlob, 8, ref RC4Context))
            {
              DerivedKey = __Global.PVK_DeriveKey(SBUtils.__Global.BytesOfString(Password), 
                Salt, true);
              if (!__Global.PVK_CheckKey(DerivedKey, Data, Pos, ref KeyBlob, 8, ref RC4Context))
              {
                Result = 20482;
                return Result;
              }
            };
            // The 4 bytes already handled by PVK_CheckKey are skipped. The rest is decrypted with
            // the same RC4 context and placed at KeyBlob offset 12, right after them.
            Pos += 4;
            Len -= 4;
            SBUtils.__Global.SetLength(ref indata, Len);
            SBUtils.__Global.SBMove(Data, Pos, indata, 0, indata == null ? 0 : ((Array)indata).Length);
            SBRC4.__Global.Decrypt(ref RC4Context, indata, ref indata, (UInt32)Len);
            SBUtils.__Global.SBMove(indata, 0, KeyBlob, 12, Len);
          }
          else
          {
            SBUtils.__Global.SBMove(Data, Pos, KeyBlob, 8, (KeyBlob == null ? 0 : ((Array)KeyBlob).Length) - 8);
          };
          // This uses the same two-pass parse as LoadKeyFromBufferMS, and Pos is reused to receive
          // the blob type.
          Len = 0;
          SBMSKeyBlob.__Global.ParseMSKeyBlob(KeyBlob, ref MSPrivateKey, ref Len, 
            out Pos);
          SBUtils.__Global.SetLength(ref MSPrivateKey, Len);
          Result = SBMSKeyBlob.__Global.ParseMSKeyBlob(KeyBlob, ref MSPrivateKey, ref Len, 
            out Pos);
          if (Result != 0)
          {
            return Result;
          };
          // In check-only mode the method stops after a successful parse, and no key is loaded.
          if (FCheckFormatOnly)
          {
            return Result;
          };
          SBUtils.__Global.SetLength(ref MSPrivateKey, Len);
          self.LoadKeyFromBuffer(MSPrivateKey);
          if (FKeyMaterial != null && !FKeyMaterial.SecretKey)
          {
            Result = 20481;
          }
        }
        finally
        {
          // Runs on every return path above, including the early format failures.
          SBUtils.__Global.ReleaseArrays(ref indata, ref KeyBlob, ref MSPrivateKey);
        }
        return Result;
      }
    }
    public Int32 LoadKeyFromBufferPKCS8(Byte[] Buffer, String Password)
    {
      TElX509Certificate self = this;
      Int32 result = self.LoadKeyFromBufferPKCS8(Buffer, 0, Buffer == null ? 0 : ((Array)Buffer).Length, Password);
      return result;
    }
    
    public Int32 LoadKeyFromBufferPKCS8(Byte[] Buffer, Int32 StartIndex, Int32 Count, 
      String Password)
    {
      Int32 Result = 0;
      TElPKCS8PrivateKey PrivateKey = new TElPKCS8PrivateKey();
      try
      {
        // TElPKCS8PrivateKey does the parsing and password handling. Its nonzero code is returned
        // as-is, and the finally block still frees the object.
        Result = PrivateKey.LoadFromBuffer(Buffer, StartIndex, Count, Password);
        if (Result != 0)
        {
          return Result;
        };
        TElX509Certificate self = this;
        self.LoadKeyFromBuffer(PrivateKey.KeyMaterial, 0, 
          PrivateKey.KeyMaterial == null ? 0 : ((Array)PrivateKey.KeyMaterial).Length);
      }
      finally
      {
        // FreeAndNil takes an Object by ref, so the typed variable goes through a temporary and is
        // then assigned back.
        Object tmp = PrivateKey;
        SBUtils.__Global.FreeAndNil(ref tmp);
        PrivateKey = (TElPKCS8PrivateKey)(tmp);
      }
      return Result;
    }
  }
}
