/*
 * A token whose body holds three fields in order: the to-be-signed data as an already encoded
 * SEQUENCE, a hash algorithm identifier, and a signature in an OCTET STRING. Compose sets the
 * values. SaveToTag writes them into the body SEQUENCE that the base SaveToStream provides.
 * LoadFromTag reads them back after the base LoadFromStream has checked the envelope and OID. The
 * nested metaclass supplies the OID that marks a stream as this token type.
 */
using System;
using SBASN1Tree;
using SBConstants;
using SBX509;
using SBPKCS7Utils;
using SBUtils;

namespace SBDCAuth
{
   public class TElBasicDCAuthToken : TElDCAuthToken
   {
      /// <summary>
      /// Holds the complete encoding of the TBS SEQUENCE, because SaveToTag writes it with no added
      /// header.
      /// </summary>
      protected internal byte[] FTBS;
      /// <summary>
      /// Holds OID bytes, not the integer hash constant passed to Compose.
      /// </summary>
      protected internal byte[] FHashAlgorithm;
      protected internal byte[] FSignature;

      /// <summary>
      /// The arrays are cloned so that later changes by the caller do not affect the token, and the
      /// integer hash algorithm is mapped to its OID here.
      /// </summary>
      protected internal void Compose(byte[] TBS, int HashAlgorithm, byte[] Signature)
      {
         FTBS = SBUtils.__Global.CloneArray(TBS);
         FHashAlgorithm = SBConstants.__Global.GetOIDByHashAlgorithm(HashAlgorithm);
         FSignature = SBUtils.__Global.CloneArray(Signature);
      }

      protected internal override void SaveToTag(TElASN1ConstrainedTag Tag)
      {
         TElASN1SimpleTag STag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
         STag.TagId = 48;
         // The TBS bytes are already a whole encoded SEQUENCE and are written without a further
         // header, and the signature bytes become the content of an OCTET STRING (tag 4).
         STag.Content = SBUtils.__Global.CloneArray(FTBS);
         STag.WriteHeader = false;
         TElASN1ConstrainedTag CTag = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
         CTag.TagId = 48;
         // Writes the hash AlgorithmIdentifier with empty parameters.
         SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(CTag, FHashAlgorithm, SBUtils.__Global.EmptyArray(), 0, true);
         STag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
         STag.TagId = 4;
         STag.Content = SBUtils.__Global.CloneArray(FSignature);
      }

      protected internal override void LoadFromTag(TElASN1ConstrainedTag Tag)
      {
         byte[] Tmp = null;
         // The body must hold exactly SEQUENCE, SEQUENCE, OCTET STRING, matching the order that
         // SaveToTag writes.
         if ((Tag.Count != 3) || !Tag.GetField(0).CheckType(48, true) || !Tag.GetField(1).CheckType(48, true) || !Tag.GetField(2).CheckType(4, false))
         {
            throw new EElDCAuthTokenError(4358, "Invalid auth token");
         }

         int I = 0;
         Tag.GetField(0).SaveToBuffer(ref Tmp, ref I);
         SBUtils.__Global.SetLength(ref Tmp, I);
         Tag.GetField(0).SaveToBuffer(ref Tmp, ref I);
         SBUtils.__Global.SetLength(ref Tmp, I);
         FTBS = SBUtils.__Global.CloneArray(Tmp);
         // Tmp is reset before it receives the algorithm parameters, which are then discarded.
         Tmp = SBUtils.__Global.EmptyArray();
         // A nonzero result means the identifier could not be parsed.
         if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(Tag.GetField(1), ref FHashAlgorithm, ref Tmp, false) != 0)
         {
            throw new EElDCAuthTokenError(4358, "Invalid auth token");
         }

         // The same serialize-and-resize steps copy the third field into FSignature.
         I = 0;
         Tag.GetField(2).SaveToBuffer(ref Tmp, ref I);
         SBUtils.__Global.SetLength(ref Tmp, I);
         Tag.GetField(2).SaveToBuffer(ref Tmp, ref I);
         SBUtils.__Global.SetLength(ref Tmp, I);
         FSignature = SBUtils.__Global.CloneArray(Tmp);
         SBUtils.__Global.ReleaseArray(ref Tmp);
      }

      /// <summary>
      /// The new modifier hides the base static method, so calls through the base type still get
      /// the base OID.
      /// </summary>
      protected internal static new byte[] GetAuthTokenOID()
      {
         return GetBasicAuthTokenOID(TElBasicDCAuthToken.MetaClass.Instance);
      }

      /// <summary>
      /// All three arrays start with length zero, so SaveToTag can run before Compose.
      /// </summary>
      public TElBasicDCAuthToken()
      {
         SBUtils.__Global.SetLength(ref FTBS, 0);
         SBUtils.__Global.SetLength(ref FHashAlgorithm, 0);
         SBUtils.__Global.SetLength(ref FSignature, 0);
      }

      public override void Destroy()
      {
         base.Destroy();
      }

      /// <summary>
      /// Resets the same three arrays as the constructor, replacing the base method's exception.
      /// </summary>
      public override void Clear()
      {
         SBUtils.__Global.SetLength(ref FTBS, 0);
         SBUtils.__Global.SetLength(ref FHashAlgorithm, 0);
         SBUtils.__Global.SetLength(ref FSignature, 0);
      }

      /// <summary>
      /// Always reports arFailure.
      /// </summary>
      public override TSBAuthResult Validate()
      {
         TSBAuthResult result = TSBAuthResult.arFailure;
         return result;
      }

      public override TElDCAuthToken.MetaClass GetMetaClass()
      {
         return TElBasicDCAuthToken.MetaClass.Instance;
      }

      /// <summary>
      /// Cls is not used; the method returns the bytes of a fixed string.
      /// </summary>
      protected internal static byte[] GetBasicAuthTokenOID(TElDCAuthToken.MetaClass Cls)
      {
         byte[] OID = SBUtils.__Global.BytesOfString("TODO: Replace with valid OID");
         return OID;
      }

      public class MetaClass : TElDCAuthToken.MetaClass
      {
         public static new readonly TElBasicDCAuthToken.MetaClass Instance;
         protected MetaClass() : base()
         {
         }

         static MetaClass()
         {
            Instance = new TElBasicDCAuthToken.MetaClass();
         }
         
         public override Type ActualType()
         {
            return typeof(TElBasicDCAuthToken);
         }
         
         /// <summary>
         /// The base stream methods call this override through GetMetaClass(), so it determines the
         /// OID that is written and accepted for this token type.
         /// </summary>
         protected internal override byte[] GetAuthTokenOID()
         {
            return TElBasicDCAuthToken.GetBasicAuthTokenOID(this);
         }
         
         public new object @new()
         {
                 return new TElBasicDCAuthToken();
         }
      }


   }


}
