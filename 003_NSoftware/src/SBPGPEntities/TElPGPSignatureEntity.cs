/*
 * Holds the fields of an OpenPGP signature packet (packet type 2), copies them deeply between
 * instances and serializes them into FInternalBuffer. Assign clones every field, including each
 * subpacket, which is rebuilt as the concrete subclass chosen by its type code. BeforeSave builds
 * either the short version 2/3 layout or the version 4 layout with length-prefixed hashed and
 * unhashed subpacket areas, and set bits in WriteFlags can shorten that output.
 * FHashedSubpacketsData is filled by BeforeSave, copied by Assign and released by Destroy together
 * with the owned subpacket list.
 */
using SBPGPExceptions;
using System;
using SBSPKCommon;
using SBAlgorithmIdentifier;
using SBUtils;
using SBPGPUtils;
using SBX509;

namespace SBPGPEntities
{
	/// <summary>
	///   Represents a PGP signature entity.
	/// </summary>
	
	public partial class TElPGPSignatureEntity : SBPGPEntities.TElPGPEntity
	{

    /// <summary>
    /// Selects the layout BeforeSave writes: 2 and 3 share the short layout, 4 uses the subpacket
    /// layout, and any other value leaves FInternalBuffer untouched.
    /// </summary>
    protected internal byte FVersion;
		        
    /// <summary>
    ///  Defines the version of the signature (2, 3 or 4).
    /// </summary>
    public byte Version 
    { 
      get 
      { 
        return FVersion; 
      } 
      set 
      { 
        FVersion = value; 
      }
    }

    /// <summary>
    /// Written as one byte in both layouts; in version 2/3 it is also one of the five bytes kept
    /// when WriteFlags has a bit of mask 9 set.
    /// </summary>
    protected internal byte FSignatureClass;

    /// <summary>
    ///  Defines the class of the signature. 
    /// </summary>
    public byte SignatureClass 
    { 
      get 
      { 
        return FSignatureClass; 
      } 
      set 
      { 
        FSignatureClass = value; 
      }
    }

    /// <summary>
    /// BeforeSave writes it only in the version 2/3 layout, as four big-endian bytes after
    /// DateTimeToTimestamp; version 4 output does not use this field.
    /// </summary>
    protected internal System.DateTime FCreationTime = new System.DateTime();

    /// <summary>
    ///  Defines the creation time.
    /// </summary>
    public System.DateTime CreationTime 
    { 
      get 
      { 
          return FCreationTime; 
      } 
      set 
      { 
          FCreationTime = value; 
      }
    }

    /// <summary>
    /// Eight bytes; Assign copies exactly 8 bytes into the existing array and the version 2/3
    /// layout places them at offsets 7 to 14, so an array set through KeyID needs at least that
    /// length.
    /// </summary>
    protected internal byte[] FKeyID = new byte[8]; // index from 0 

    /// <summary>
    ///  Defines the keyID of the signature key.
    /// </summary>
    public byte[] KeyID 
    { 
      get 
      { 
        return FKeyID; 
      } 
      set 
      { 
        FKeyID = value; 
      }
    }

    /// <summary>
    /// Stored as int but written as a single byte; it also decides whether BeforeSave emits one or
    /// two signature material values.
    /// </summary>
    protected internal int FPublicKeyAlgorithm;

    /// <summary>
    ///  Defines the public key algorithm used to create the signature.
    /// </summary>
    public int PublicKeyAlgorithm 
    { 
      get 
      { 
          return FPublicKeyAlgorithm; 
      } 
      set 
      { 
          FPublicKeyAlgorithm = value; 
      }
    }

    /// <summary>
    /// Written as a single byte; the cast keeps only the low 8 bits.
    /// </summary>
    protected internal int FHashAlgorithm;

    /// <summary>
    ///  Defines the hash algorithm used to create the signature.
    /// </summary>
    public int HashAlgorithm 
    { 
      get 
      { 
        return FHashAlgorithm; 
      } 
      set 
      { 
        FHashAlgorithm = value; 
      }
    }

    /// <summary>
    /// Written as two big-endian bytes: at offsets 17 and 18 in version 2/3, and right after the
    /// unhashed subpacket area in version 4.
    /// </summary>
    protected internal ushort FLeftBits;

    /// <summary>
    /// Owned by this entity: created in the constructor and freed in Destroy. BeforeSave walks it
    /// twice, first for Hashed subpackets and then for the rest, so list order within each group is
    /// kept in the output.
    /// </summary>
    protected internal TElPGPSignatureSubpackets FSubpackets;

    /// <summary>
    ///  Contains all signature subpackets.
    /// </summary>
    public TElPGPSignatureSubpackets Subpackets 
    { 
      get 
      { 
        return FSubpackets; 
      }
    }

    /// <summary>
    /// The bytes in Value0 and Value1 are appended as they are after the left bits; BeforeSave adds
    /// no length prefix of its own.
    /// </summary>
    protected internal TSBPGPSignatureMaterial FSignatureMaterial;

    /// <summary>
    ///  Defines the signature material.    
    /// </summary>
    public TSBPGPSignatureMaterial SignatureMaterial 
    { 
      get 
      { 
        return FSignatureMaterial; 
      } 
      set 
      { 
        FSignatureMaterial = value; 
      }
    }

    /// <summary>
    /// Set by the version 4 path of BeforeSave to the bytes of the hashed subpacket area without
    /// its two-byte length, copied by Assign and released in Destroy.
    /// </summary>
    protected internal byte[] FHashedSubpacketsData;

    /// <summary>
    ///  Defines the left hash bits.
    /// </summary>
    public ushort LeftBits 
    { 
      get 
      { 
        return FLeftBits; 
      } 
      set 
      { 
        FLeftBits = value; 
      }
    }

    /// <summary>
    ///  Creates a new instance of the TElPGPSignatureEntity class.
    /// </summary>
		public TElPGPSignatureEntity() : base()
		{
      // Packet type 2 is the only type IsValidType accepts.
      FPacketType = 2;
      FSubpackets = new TElPGPSignatureSubpackets();
      FVersion = 4; /* The current version. */
    }
		
    /// <summary>
    ///  Releases all the resources used by this TElPGPSignatureEntity instance.
    /// </summary>
    public override void Destroy()
		{
      // A ref argument must match the parameter type exactly, so the list goes through an object
      // local and the result is stored back into FSubpackets.
      object pFSubpackets = this.FSubpackets;
      SBUtils.__Global.FreeAndNil(ref pFSubpackets);
      this.FSubpackets = (TElPGPSignatureSubpackets)(pFSubpackets);
      SBUtils.__Global.ReleaseArray(ref FHashedSubpacketsData);
      // Base cleanup runs last, after this class has released its own data.
      base.Destroy();
		}
    /// <summary>
    ///  Assigns the contents of another object.
    /// </summary>
    /// <param name="Source">
    ///  Specifies the object whose contents will be copied to this instance.
    /// </param>
		public override void Assign(object Source)
		{
      int i;
      TElPGPSignatureSubpacket tmpSubpacket;
      // Base fields are copied first; the check below then rejects any Source that is not a
      // signature entity.
      base.Assign(Source);
      if (!(Source is TElPGPSignatureEntity))
      {
        throw new EElPGPInvalidTypeCastException("Invalid type cast");
      }
      FVersion = ((TElPGPSignatureEntity) Source).FVersion;
      ref byte[] tmp0 = ref this.FBuffer;
      byte[] tmp1 = ((TElPGPSignatureEntity) Source).FBuffer;
      int tmp2;
      if (tmp1 != null)
      {
        tmp2 = tmp1.Length;
      } else
      {
        tmp2 = 0;
      }
      // Each byte array is copied the same way: resize the destination to the source length (zero
      // when the source is null), then move the bytes only when that length is positive, so a null
      // source leaves an empty destination.
      SBUtils.__Global.SetLength(ref tmp0, tmp2);
      byte[] tmp3 = FBuffer;
      int tmp4;
      if (tmp3 != null)
      {
        tmp4 = tmp3.Length;
      } else
      {
        tmp4 = 0;
      }
      if (tmp4 > 0)
      {
        byte[] tmp5 = ((TElPGPSignatureEntity) Source).FBuffer;
        int tmp6 = 0;
        byte[] tmp7 = FBuffer;
        int tmp8 = 0;
        byte[] tmp9 = FBuffer;
        int tmp10;
        if (tmp9 != null)
        {
          tmp10 = tmp9.Length;
        } else
        {
          tmp10 = 0;
        }
        SBUtils.__Global.SBMove(tmp5, tmp6, tmp7, tmp8, tmp10);
      }
      FSignatureClass = ((TElPGPSignatureEntity) Source).FSignatureClass;
      FCreationTime = ((TElPGPSignatureEntity) Source).FCreationTime;
      // Copies exactly 8 bytes into the existing FKeyID array rather than sharing the source
      // array.
      SBUtils.__Global.SBMove(((TElPGPSignatureEntity) Source).FKeyID, 0, FKeyID, 0, 8);
      FPublicKeyAlgorithm = ((TElPGPSignatureEntity) Source).FPublicKeyAlgorithm;
      FHashAlgorithm = ((TElPGPSignatureEntity) Source).FHashAlgorithm;
      FLeftBits = ((TElPGPSignatureEntity) Source).FLeftBits;
      // Both material values are copied whatever the algorithm, so a value BeforeSave would not
      // write still carries over.
      ref byte[] tmp11 = ref this.FSignatureMaterial.Value0;
      byte[] tmp12 = ((TElPGPSignatureEntity) Source).FSignatureMaterial.Value0;
      int tmp13;
      if (tmp12 != null)
      {
        tmp13 = tmp12.Length;
      } else
      {
        tmp13 = 0;
      }
      SBUtils.__Global.SetLength(ref tmp11, tmp13);
      byte[] tmp14 = this.FSignatureMaterial.Value0;
      int tmp15;
      if (tmp14 != null)
      {
        tmp15 = tmp14.Length;
      } else
      {
        tmp15 = 0;
      }
      if (tmp15 > 0)
      {
        byte[] tmp16 = ((TElPGPSignatureEntity) Source).FSignatureMaterial.Value0;
        int tmp17 = 0;
        byte[] tmp18 = this.FSignatureMaterial.Value0;
        int tmp19 = 0;
        byte[] tmp20 = ((TElPGPSignatureEntity) Source).FSignatureMaterial.Value0;
        int tmp21;
        if (tmp20 != null)
        {
          tmp21 = tmp20.Length;
        } else
        {
          tmp21 = 0;
        }
        SBUtils.__Global.SBMove(tmp16, tmp17, tmp18, tmp19, tmp21);
      }
      ref byte[] tmp22 = ref this.FSignatureMaterial.Value1;
      byte[] tmp23 = ((TElPGPSignatureEntity) Source).FSignatureMaterial.Value1;
      int tmp24;
      if (tmp23 != null)
      {
        tmp24 = tmp23.Length;
      } else
      {
        tmp24 = 0;
      }
      SBUtils.__Global.SetLength(ref tmp22, tmp24);
      byte[] tmp25 = this.FSignatureMaterial.Value1;
      int tmp26;
      if (tmp25 != null)
      {
        tmp26 = tmp25.Length;
      } else
      {
        tmp26 = 0;
      }
      if (tmp26 > 0)
      {
        byte[] tmp27 = ((TElPGPSignatureEntity) Source).FSignatureMaterial.Value1;
        int tmp28 = 0;
        byte[] tmp29 = this.FSignatureMaterial.Value1;
        int tmp30 = 0;
        byte[] tmp31 = ((TElPGPSignatureEntity) Source).FSignatureMaterial.Value1;
        int tmp32;
        if (tmp31 != null)
        {
          tmp32 = tmp31.Length;
        } else
        {
          tmp32 = 0;
        }
        SBUtils.__Global.SBMove(tmp27, tmp28, tmp29, tmp30, tmp32);
      }
      // Copies the hashed subpacket bytes left by the source's last version 4 BeforeSave, if any.
      ref byte[] tmp33 = ref this.FHashedSubpacketsData;
      byte[] tmp34 = ((TElPGPSignatureEntity) Source).FHashedSubpacketsData;
      int tmp35;
      if (tmp34 != null)
      {
        tmp35 = tmp34.Length;
      } else
      {
        tmp35 = 0;
      }
      SBUtils.__Global.SetLength(ref tmp33, tmp35);
      byte[] tmp36 = this.FHashedSubpacketsData;
      int tmp37;
      if (tmp36 != null)
      {
        tmp37 = tmp36.Length;
      } else
      {
        tmp37 = 0;
      }
      if (tmp37 > 0)
      {
        byte[] tmp38 = ((TElPGPSignatureEntity) Source).FHashedSubpacketsData;
        int tmp39 = 0;
        byte[] tmp40 = this.FHashedSubpacketsData;
        int tmp41 = 0;
        byte[] tmp42 = this.FHashedSubpacketsData;
        int tmp43;
        if (tmp42 != null)
        {
          tmp43 = tmp42.Length;
        } else
        {
          tmp43 = 0;
        }
        SBUtils.__Global.SBMove(tmp38, tmp39, tmp40, tmp41, tmp43);
      }
      // Loop bounds: tmp44 becomes Count after the increment and the do-while stops at it; for
      // example Count 3 gives i = 0, 1, 2, and an empty list skips the loop entirely.
      int tmp44 = ((TElPGPSignatureEntity) Source).FSubpackets.Count - 1;
      i = 0;
      if (i <= tmp44)
      {
       tmp44++;
        do
        {
          // Each subpacket is rebuilt as a fresh object of the concrete class matching its type
          // code, so the clone owns its own subpacket instances; codes with no case here, such as
          // 8 or 10, become TElPGPUnknownSignatureSubpacket.
          switch ((((TElPGPSignatureEntity) Source).FSubpackets[i] as TElPGPSignatureSubpacket).SubpacketType)
          {
            case 2 :
              {
                tmpSubpacket = new TElPGPCreationTimeSignatureSubpacket();
                break;
              }
            case 3 :
              {
                tmpSubpacket = new TElPGPExpirationTimeSignatureSubpacket();
                break;
              }
            case 4 :
              {
                tmpSubpacket = new TElPGPExportableCertificationSignatureSubpacket();
                break;
              }
            case 5 :
              {
                tmpSubpacket = new TElPGPTrustSignatureSubpacket();
                break;
              }
            case 6 :
              {
                tmpSubpacket = new TElPGPRegularExpressionSignatureSubpacket();
                break;
              }
            case 7 :
              {
                tmpSubpacket = new TElPGPRevocableSignatureSubpacket();
                break;
              }
            case 9 :
              {
                tmpSubpacket = new TElPGPKeyExpirationTimeSignatureSubpacket();
                break;
              }
            case 11 :
              {
                tmpSubpacket = new TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket();
                break;
              }
            case 12 :
              {
                tmpSubpacket = new TElPGPRevocationKeySignatureSubpacket();
                break;
              }
            case 16 :
              {
                tmpSubpacket = new TElPGPIssuerKeyIDSignatureSubpacket();
                break;
              }
            case 20 :
              {
                tmpSubpacket = new TElPGPNotationDataSignatureSubpacket();
                break;
              }
            case 21 :
              {
                tmpSubpacket = new TElPGPPreferredHashAlgorithmsSignatureSubpacket();
                break;
              }
            case 22 :
              {
                tmpSubpacket = new TElPGPPreferredCompressionAlgorithmsSignatureSubpacket();
                break;
              }
            case 23 :
              {
                tmpSubpacket = new TElPGPKeyServerPreferencesSignatureSubpacket();
                break;
              }
            case 24 :
              {
                tmpSubpacket = new TElPGPPreferredKeyServerSignatureSubpacket();
                break;
              }
            case 25 :
              {
                tmpSubpacket = new TElPGPPrimaryUserIDSignatureSubpacket();
                break;
              }
            case 26 :
              {
                tmpSubpacket = new TElPGPPolicyURLSignatureSubpacket();
                break;
              }
            case 27 :
              {
                tmpSubpacket = new TElPGPKeyFlagsSignatureSubpacket();
                break;
              }
            case 28 :
              {
                tmpSubpacket = new TElPGPSignersUserIDSignatureSubpacket();
                break;
              }
            case 29 :
              {
                tmpSubpacket = new TElPGPReasonForRevocationSignatureSubpacket();
                break;
              }
            case 30 :
              {
                tmpSubpacket = new TElPGPFeaturesSignatureSubpacket();
                break;
              }
            case 31 :
              {
                tmpSubpacket = new TElPGPTargetSignatureSubpacket();
                break;
              }
            case 32 :
              {
                tmpSubpacket = new TElPGPEmbeddedSignatureSignatureSubpacket();
                break;
              }
            case 33 :
              {
                tmpSubpacket = new TElPGPIssuerFPRSignatureSubpacket();
                break;
              }
            case 100 :
              {
                tmpSubpacket = new TElPGPX509SignatureSubpacket();
                break;
              }
            default :
              {
                tmpSubpacket = new TElPGPUnknownSignatureSubpacket();
                break;
              }
          }
          if (tmpSubpacket != null) {
            // The new object takes its contents from the source subpacket through its own Assign
            // and is then added to this entity's list.
            tmpSubpacket.Assign(((TElPGPSignatureEntity) Source).FSubpackets[i] as TElPGPSignatureSubpacket);
            FSubpackets.Add(tmpSubpacket);
            tmpSubpacket = null;
          }
          i++;
        } while (i != tmp44);
      }
		}

    /// <summary>
    ///  Assigns the contents of this instance to another object.
    /// </summary>
    /// <param name="Dest">
    ///  The object to which the contents of this object will be copied.
    /// </param>
    public override void AssignTo(object Dest)
		{
      // Rejects any destination that is not a signature entity, then lets the destination's Assign
      // do the copy.
      if (!(Dest is TElPGPSignatureEntity))
      {
        throw new EElPGPInvalidTypeCastException("Invalid type cast");
      }
      ((TElPGPSignatureEntity) Dest).Assign(this);
		}

    protected internal override bool IsValidType(byte PacketType)
		{
      bool Result;
      // Only packet type 2 is accepted.
      Result = PacketType == 2;
      return Result;
		}
    
    protected internal override void BeforeSave()
    {
      // Builds the packet body in a 128-byte scratch buffer that grows as needed, then copies the
      // used part into FInternalBuffer; the finally block releases the temporaries.
      TElPGPSignatureEntity tmpEntity = this;
      byte[] tmpBuffer = null;
      byte[] tmpSubpackHolder = null;
      byte[] tmpSubpackType = null;
      int i, tmpLen, tmpLen1, tmpSubpackSize, tmpSubpackHeaderSize, tmpPos, tmpHashedSubpacketsSize, tmpCurrentHashedSubPacketHolderPos;
      uint tmpTimestamp;
      byte tmpType;
      byte[] tmpTmpBuffer = null;
      try
      {
        SBUtils.__Global.SetLength(ref tmpTmpBuffer, 0);
        SBUtils.__Global.SetLength(ref tmpBuffer, 128);
        // Version 2/3 layout: version, the constant 5 (the count of class and timestamp bytes that
        // follow), class, 4-byte timestamp, 8-byte key ID, public key algorithm, hash algorithm
        // and two left-bit bytes, a 19-byte header followed by the material.
        if ((FVersion == 3) || (FVersion == 2)) {
          // writing limited data
          tmpTimestamp = SBPGPUtils.__Global.DateTimeToTimestamp(FCreationTime);
          
          // When WriteFlags has bit 0 or bit 3 set (mask 9), only the class and big-endian
          // timestamp are kept; for example timestamp 0x5F3E2A10 gives the five bytes class, 5F,
          // 3E, 2A, 10.
          if ((tmpEntity.WriteFlags & 9u) != 0) {
						SBUtils.__Global.SetLength(ref FInternalBuffer, 5);
						FInternalBuffer[0] = FSignatureClass;
            FInternalBuffer[1] = (byte)( tmpTimestamp >> 24);
            FInternalBuffer[2] = (byte)((tmpTimestamp >> 16) & 0xFF);
            FInternalBuffer[3] = (byte)((tmpTimestamp >> 8) & 0xFF);
            FInternalBuffer[4] = (byte)( tmpTimestamp & 0xFF);
						return;
					}
					
					tmpBuffer[0] = FVersion;
          tmpBuffer[1] = 5;
          
					tmpBuffer[2] = FSignatureClass;
          tmpBuffer[3] = (byte)( tmpTimestamp >> 24);
          tmpBuffer[4] = (byte)((tmpTimestamp >> 16) & 0xFF);
          tmpBuffer[5] = (byte)((tmpTimestamp >> 8) & 0xFF);
          tmpBuffer[6] = (byte)( tmpTimestamp & 0xFF);
          
          SBUtils.__Global.SBMove(FKeyID, 0, tmpBuffer, 7, 8);

          tmpBuffer[15] = (byte)(FPublicKeyAlgorithm);
          tmpBuffer[16] = (byte)(FHashAlgorithm);

          tmpBuffer[17] = (byte)((FLeftBits >> 8) & 0xFF);
          tmpBuffer[18] = (byte)( FLeftBits & 0xFF);

          // Material starts at offset 19, right after header bytes 0 to 18.
          tmpPos = 19;

          // Algorithms 1 and 3 write only Value0; any other algorithm writes Value0 then Value1.
          if ((FPublicKeyAlgorithm == 1) || (FPublicKeyAlgorithm == 3))
						tmpLen1 = 1;
					else
						tmpLen1 = 2;

          for (i = 0; i<= tmpLen1 - 1; i++) {
						if (i == 0) 
							tmpTmpBuffer = FSignatureMaterial.Value0;
						else 
							tmpTmpBuffer = FSignatureMaterial.Value1;
						
						tmpLen = (tmpTmpBuffer != null ? tmpTmpBuffer.Length : 0);

						// Grows the scratch buffer only when the space left after tmpPos is too
						// small, so the 128-byte start covers up to 109 bytes of material without
						// reallocation.
						if ((tmpBuffer != null ? tmpBuffer.Length : 0) - tmpPos < tmpLen)
							SBUtils.__Global.SetLength(ref tmpBuffer, tmpLen + tmpPos);

						SBUtils.__Global.SBMove(tmpTmpBuffer, 0, tmpBuffer, tmpPos, tmpLen);
						tmpPos += tmpLen;
					}

					// FInternalBuffer gets exactly tmpPos bytes, dropping the unused tail of the
					// scratch buffer.
					SBUtils.__Global.SetLength(ref FInternalBuffer, tmpPos);
					SBUtils.__Global.SBMove(tmpBuffer, 0, FInternalBuffer, 0, tmpPos);
					return;
        }

        // Version 4 layout: version, class, public key algorithm, hash algorithm, two-byte hashed
        // area length, hashed subpackets, two-byte unhashed area length, unhashed subpackets, left
        // bits and material.
        if (FVersion == 4) {
					tmpBuffer[0] = FVersion;
          tmpBuffer[1] = FSignatureClass;
          tmpBuffer[2] = (byte)(FPublicKeyAlgorithm);
          tmpBuffer[3] = (byte)(FHashAlgorithm);

          // Offsets 4 and 5 are left for the hashed area length, which is known only after the
          // loop.
          tmpPos = 6;
          tmpHashedSubpacketsSize = 0;

          for (i = 0; i<= FSubpackets.Count - 1; i++) {
            // process only hashed ones
            if (FSubpackets[i] != null && (FSubpackets[i] as TElPGPSignatureSubpacket).Hashed) {
              tmpSubpackSize = 0;
              // The first SaveToBuffer call gets an empty buffer and zero size; the code then
              // takes tmpSubpackSize as the body length to allocate.
              SBUtils.__Global.SetLength(ref tmpSubpackType, 0);
              (FSubpackets[i] as TElPGPSignatureSubpacket).SaveToBuffer(ref tmpSubpackType, ref tmpSubpackSize);
              tmpType = (FSubpackets[i] as TElPGPSignatureSubpacket).SubpacketType;
              
              // The critical flag is carried in the top bit of the type byte.
              if ((FSubpackets[i] as TElPGPSignatureSubpacket).Critical)
								tmpType |= (1 << 7);
							
              // The length field counts the type byte too, so one is added before choosing the
              // encoding.
              tmpSubpackSize++;
              
              // Below 192 the length is one byte; below 8384 it is two bytes, 192 OR the high bits
              // of (length - 192), then its low byte; otherwise 0xFF and four big-endian bytes.
              // FLengthType 2 forces at least the two-byte form, above 2 the five-byte form.
              // Example: a 300-byte body gives length 301, 301 - 192 = 109, so bytes C0 6D then
              // the type.
              if ((tmpSubpackSize < 192) && ((FSubpackets[i] as TElPGPSignatureSubpacket).FLengthType <= 1)) {
                SBUtils.__Global.SetLength(ref tmpSubpackHolder, tmpSubpackSize + 2);
                tmpSubpackHolder[0] = (byte)tmpSubpackSize;
                tmpSubpackHolder[1] = tmpType;
								tmpSubpackHeaderSize = 2;
              }
              else if (((tmpSubpackSize < 192 + 8192)) && ((FSubpackets[i] as TElPGPSignatureSubpacket).FLengthType <= 2)) {
								SBUtils.__Global.SetLength(ref tmpSubpackHolder, tmpSubpackSize + 3);
								tmpSubpackHolder[0] = (byte)(192 | (((tmpSubpackSize - 192) >> 8) & 0xFF));
								tmpSubpackHolder[1] = (byte)((tmpSubpackSize - 192) & 0xFF);
                tmpSubpackHolder[2] = tmpType;
								tmpSubpackHeaderSize= 3;
              }
              else {
                SBUtils.__Global.SetLength(ref tmpSubpackHolder, tmpSubpackSize + 6);
                tmpSubpackHolder[0] = 0xFF;
                tmpSubpackHolder[1] = (byte)((tmpSubpackSize >> 24) & 0xFF);
                tmpSubpackHolder[2] = (byte)((tmpSubpackSize >> 16) & 0xFF);
                tmpSubpackHolder[3] = (byte)((tmpSubpackSize >> 8) & 0xFF);
                tmpSubpackHolder[4] = (byte)((tmpSubpackSize & 0xFF));
                tmpSubpackHolder[5] = tmpType;
								tmpSubpackHeaderSize = 6;
							}
							// Back to the body length for the second SaveToBuffer call, which
							// fills a buffer of exactly that size; the body is then placed after
							// the header.
							tmpSubpackSize--;
              SBUtils.__Global.SetLength(ref tmpSubpackType, tmpSubpackSize);
              (FSubpackets[i] as TElPGPSignatureSubpacket).SaveToBuffer(ref tmpSubpackType, ref tmpSubpackSize);

              SBUtils.__Global.SBMove(tmpSubpackType, 0, tmpSubpackHolder, tmpSubpackHeaderSize, tmpSubpackSize);
              // Now counts header plus body, the number of bytes appended to the scratch buffer
              // and added to the area size.
              tmpSubpackSize += tmpSubpackHeaderSize;

              if ((tmpBuffer != null ? tmpBuffer.Length : 0) < tmpPos + tmpSubpackSize)
								SBUtils.__Global.SetLength(ref tmpBuffer, tmpPos + tmpSubpackSize);

              SBUtils.__Global.SBMove(tmpSubpackHolder, 0, tmpBuffer, tmpPos, tmpSubpackSize);
              
              tmpPos += tmpSubpackSize;
              tmpHashedSubpacketsSize += tmpSubpackSize;
							
						}
					}

					// The area length is a two-byte field, so more than 65535 bytes cannot be
					// encoded.
					if (tmpHashedSubpacketsSize > 65535)
            throw new EElPGPInvalidSignatureSubpacketsException("Invalid signature subpackets");
            

          // Keeps a copy of the hashed area bytes, which start at offset 6 in the scratch buffer.
          SBUtils.__Global.SetLength(ref FHashedSubpacketsData, tmpHashedSubpacketsSize);
					SBUtils.__Global.SBMove(tmpBuffer, 6, FHashedSubpacketsData, 0, tmpHashedSubpacketsSize);

					// Fills the two bytes reserved at offsets 4 and 5, big-endian.
					tmpBuffer[4] = (byte)((tmpHashedSubpacketsSize >> 8) & 0xFF);
          tmpBuffer[5] = (byte)(tmpHashedSubpacketsSize & 0xFF);

          // Remembers where the unhashed area length goes; it is filled after that area is built.
          tmpCurrentHashedSubPacketHolderPos = tmpPos;

          if ((tmpBuffer != null ? tmpBuffer.Length : 0) < tmpPos + 2)
            SBUtils.__Global.SetLength(ref tmpBuffer, tmpPos + 2);

          // With a bit of mask 9 set, no unhashed length is reserved and tmpPos stays at the end
          // of the hashed area, so the output ends there.
          if ((tmpEntity.WriteFlags & 9u) == 0)
            tmpPos += 2;

          // The same counter is reused for the unhashed area size.
          tmpHashedSubpacketsSize = 0;

          // add the rest of packets
          if ((tmpEntity.WriteFlags & 13u) == 0) {
						// Skipped when WriteFlags has any bit of mask 13; with only bit 2 set the
						// unhashed area stays empty, but its zero length, the left bits and the
						// material are still written. Each subpacket is encoded exactly as in the
						// hashed loop above.
						for (i = 0; i<= FSubpackets.Count - 1; i++) {
              if ((FSubpackets[i] != null) && !(FSubpackets[i] as TElPGPSignatureSubpacket).Hashed) {
                tmpSubpackSize = 0;
                SBUtils.__Global.SetLength(ref tmpSubpackType, 0);
                (FSubpackets[i] as TElPGPSignatureSubpacket).SaveToBuffer(ref tmpSubpackType, ref tmpSubpackSize);
                tmpSubpackSize++;
                
                tmpType = (FSubpackets[i] as TElPGPSignatureSubpacket).SubpacketType;
							
								if ((FSubpackets[i] as TElPGPSignatureSubpacket).Critical)
									tmpType |= (1 << 7);

                if ((tmpSubpackSize < 192) && ((FSubpackets[i] as TElPGPSignatureSubpacket).FLengthType <= 1)) {
                  SBUtils.__Global.SetLength(ref tmpSubpackHolder, tmpSubpackSize + 2);
                  tmpSubpackHolder[0] = (byte)tmpSubpackSize;
                  tmpSubpackHolder[1] = tmpType;
									tmpSubpackHeaderSize = 2;
								}
                else if (((tmpSubpackSize < 192 + 8192)) && ((FSubpackets[i] as TElPGPSignatureSubpacket).FLengthType <= 2)) {
									SBUtils.__Global.SetLength(ref tmpSubpackHolder, tmpSubpackSize + 3);
									tmpSubpackHolder[0] = (byte)(192 | (((tmpSubpackSize - 192) >> 8) & 0xFF));
									tmpSubpackHolder[1] = (byte)((tmpSubpackSize - 192) & 0xFF);
									tmpSubpackHolder[2] = tmpType;
									tmpSubpackHeaderSize = 3;
								}
								else {
                  SBUtils.__Global.SetLength(ref tmpSubpackHolder, tmpSubpackSize + 6);
                  tmpSubpackHolder[0] = 0xFF;
                  tmpSubpackHolder[1] = (byte)((tmpSubpackSize >> 24) & 0xFF);
                  tmpSubpackHolder[2] = (byte)((tmpSubpackSize >> 16) & 0xFF);
                  tmpSubpackHolder[3] = (byte)((tmpSubpackSize >> 8) & 0xFF);
                  tmpSubpackHolder[4] = (byte)((tmpSubpackSize & 0xFF));
                  tmpSubpackHolder[5] = tmpType;
									tmpSubpackHeaderSize = 6;
								}
								tmpSubpackSize--;
                SBUtils.__Global.SetLength(ref tmpSubpackType, tmpSubpackSize);
                (FSubpackets[i] as TElPGPSignatureSubpacket).SaveToBuffer(ref tmpSubpackType, ref tmpSubpackSize);

                SBUtils.__Global.SBMove(tmpSubpackType, 0, tmpSubpackHolder, tmpSubpackHeaderSize, tmpSubpackSize);
                tmpSubpackSize += tmpSubpackHeaderSize;

                if ((tmpBuffer != null ? tmpBuffer.Length : 0) < tmpPos + tmpSubpackSize)
									SBUtils.__Global.SetLength(ref tmpBuffer, tmpPos + tmpSubpackSize);

                SBUtils.__Global.SBMove(tmpSubpackHolder, 0, tmpBuffer, tmpPos, tmpSubpackSize);
                
                tmpPos += tmpSubpackSize;
                tmpHashedSubpacketsSize += tmpSubpackSize;
              }
            }
          }

          // Same two-byte limit as for the hashed area.
          if (tmpHashedSubpacketsSize > 65535)
            throw new EElPGPInvalidSignatureSubpacketsException("Invalid signature subpackets");

          if ((tmpBuffer != null ? tmpBuffer.Length : 0) < tmpPos + 2)
            SBUtils.__Global.SetLength(ref tmpBuffer, tmpPos + 2);

          // Writes the tail only when mask 9 is clear: the unhashed length into the slot reserved
          // earlier, then the left bits, then the material.
          if ((tmpEntity.WriteFlags & 9u) == 0) {
						tmpBuffer[tmpCurrentHashedSubPacketHolderPos] = (byte)((tmpHashedSubpacketsSize >> 8) & 0xFF);
            tmpBuffer[tmpCurrentHashedSubPacketHolderPos + 1] = (byte)(tmpHashedSubpacketsSize & 0xFF);
						tmpBuffer[tmpPos] = (byte)((FLeftBits >> 8) & 0xFF);
            tmpBuffer[tmpPos + 1] = (byte)(FLeftBits & 0xFF);
            tmpPos += 2;
            
            // Algorithms 1, 3 and 100 write only Value0; any other algorithm writes Value0 then
            // Value1.
            if ((FPublicKeyAlgorithm == 1) || (FPublicKeyAlgorithm == 3) || (FPublicKeyAlgorithm == 100))
							tmpLen1 = 1;
						else
							tmpLen1 = 2;

            for (i = 0; i<= tmpLen1 - 1; i++) {
							if (i == 0) 
								tmpTmpBuffer = FSignatureMaterial.Value0;
							else 
								tmpTmpBuffer = FSignatureMaterial.Value1;
							
							tmpLen = (tmpTmpBuffer != null ? tmpTmpBuffer.Length : 0);
							if ((tmpBuffer != null ? tmpBuffer.Length : 0) < tmpPos + tmpLen)
								SBUtils.__Global.SetLength(ref tmpBuffer, tmpLen + tmpPos);

							SBUtils.__Global.SBMove(tmpTmpBuffer, 0, tmpBuffer, tmpPos, tmpLen);
							tmpPos += tmpLen;
						}
					}
					// FInternalBuffer gets exactly tmpPos bytes; for version 4 with a bit of mask
					// 9 set that is 6 plus the hashed area size.
					SBUtils.__Global.SetLength(ref FInternalBuffer, tmpPos);

					SBUtils.__Global.SBMove(tmpBuffer, 0, FInternalBuffer, 0, tmpPos);
				}
					
			} finally {
				// Releases the scratch arrays whether the method returns early, finishes or
				// throws.
				SBUtils.__Global.ReleaseArrays(ref tmpBuffer, ref tmpSubpackHolder);
        SBUtils.__Global.ReleaseArray(ref tmpSubpackType);
      }
    	
    }
  }
}
