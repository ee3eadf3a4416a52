/*
 * Reads and writes an authentication token as an ASN.1 SEQUENCE that holds an OBJECT IDENTIFIER
 * (tag 6) naming the token kind, followed by a body SEQUENCE (tag 48). LoadFromStream checks that
 * outer shape and compares the OID with the one supplied by the instance's metaclass, then passes
 * the body to the virtual LoadFromTag. SaveToStream builds the same shape and lets the virtual
 * SaveToTag fill the body. Each token type has a nested MetaClass singleton that supplies its OID
 * and a factory, so a subclass changes what is written and accepted by overriding GetMetaClass and
 * the metaclass's GetAuthTokenOID.
 */
using System;
using SBBaseClasses;
using SBASN1Tree;
using SBConstants;
using SBPKCS7Utils;
using SBUtils;
using System.IO;
namespace SBDCAuth
{
   /// <summary>
   /// The base token handles only the outer envelope; all body content is left to overrides of
   /// SaveToTag and LoadFromTag.
   /// </summary>
   public class TElDCAuthToken : TSBDisposableBase
   {
      /// <summary>
      /// Called by SaveToStream after the OID field is added; Tag is the body SEQUENCE already
      /// tagged 48. The base adds nothing, so a base token saves an empty body.
      /// </summary>
      protected internal virtual void SaveToTag(TElASN1ConstrainedTag Tag)
      {
      }

      /// <summary>
      /// Reached only after LoadFromStream has checked the structure and matched the OID; Tag is
      /// the body SEQUENCE. The base reads nothing from it.
      /// </summary>
      protected internal virtual void LoadFromTag(TElASN1ConstrainedTag Tag)
      {
      }

      /// <summary>
      /// Static, so it always resolves through the base metaclass, whereas the stream methods call
      /// GetMetaClass().GetAuthTokenOID(), which dispatches on the runtime type.
      /// </summary>
      protected internal static byte[] GetAuthTokenOID()
      {
         return GetBaseAuthTokenOID(TElDCAuthToken.MetaClass.Instance);
      }

      public TElDCAuthToken()
      {
      }

      public override void Destroy()
      {
         base.Destroy();
      }

      public void LoadFromStream(Stream Stream)
      {
         // The container holds the top-level elements read from the stream and is freed in the
         // finally block, even when an invalid-token error is thrown.
         TElASN1ConstrainedTag TagInfo = TElASN1ConstrainedTag.CreateInstance();
         try
         {
            // A false result from the parse is reported as the same invalid-token error used for
            // structural mismatches.
            if (TagInfo.LoadFromStream(Stream, 0L))
            {
               // Exactly one top-level element is allowed, and it must be a SEQUENCE; the cast on
               // the next line relies on this check.
               if ((TagInfo.Count == 1) && TagInfo.GetField(0).CheckType(48, true))
               {
                  TElASN1ConstrainedTag Tag = (TElASN1ConstrainedTag)(TagInfo.GetField(0));
                  // The envelope must hold exactly [OID, SEQUENCE]. For example, an envelope with
                  // a third field has a Count of 3 and is rejected.
                  if ((Tag.Count != 2) || !Tag.GetField(0).CheckType(6, false) || !Tag.GetField(1).CheckType(48, true))
                  {
                     throw new EElDCAuthTokenError(4358, "Invalid auth token");
                  }

                  byte[] OID = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(0))).Content;
                  // Because the expected OID comes from the runtime metaclass, a stream written by
                  // one token type fails here when it is loaded into an instance of another type.
                  if (!(SBUtils.__Global.CompareContent(GetMetaClass().GetAuthTokenOID(), OID)))
                  {
                     throw new EElDCAuthTokenError(4358, "Invalid auth token");
                  }

                  LoadFromTag((TElASN1ConstrainedTag)(Tag.GetField(1)));
               }
               else
               {
                  throw new EElDCAuthTokenError(4358, "Invalid auth token");
               }
            }
            else
            {
               throw new EElDCAuthTokenError(4358, "Invalid auth token");
            }
         }
         finally
         {
         	// The object temporary is needed because a ref argument must match the parameter type
         	// object exactly.
         	object __tempVar0 = (object)TagInfo;
         	SBUtils.__Global.FreeAndNil(ref __tempVar0);
         	TagInfo = (TElASN1ConstrainedTag)__tempVar0;
         }
      }

      public void SaveToStream(Stream Stream)
      {
         // Here TagInfo itself becomes the outer SEQUENCE, whereas on load the container holds the
         // SEQUENCE as a child.
         TElASN1ConstrainedTag TagInfo = new TElASN1ConstrainedTag();
         try
         {
            TagInfo.TagId = 48;
            // AddField returns the index of the new field, and GetField turns that index into the
            // tag to fill. The false argument pairs with the simple-tag cast.
            TElASN1SimpleTag Tag = (TElASN1SimpleTag)(TagInfo.GetField(TagInfo.AddField(false)));
            Tag.TagId = 6;
            // This is the same OID that LoadFromStream checks, so a saved token loads back into an
            // instance of the same type.
            Tag.Content = GetMetaClass().GetAuthTokenOID();
            TElASN1ConstrainedTag ChildTag = (TElASN1ConstrainedTag)(TagInfo.GetField(TagInfo.AddField(true)));
            ChildTag.TagId = 48;
            // The body must be filled before the whole tree is written on the next line.
            SaveToTag(ChildTag);
            TagInfo.SaveToStream(Stream);
         }
         finally
         {
         	object __tempVar0 = (object)TagInfo;
         	SBUtils.__Global.FreeAndNil(ref __tempVar0);
         	TagInfo = (TElASN1ConstrainedTag)__tempVar0;
         }
      }

      /// <summary>
      /// The base has no state to reset and throws error 4353; subclasses override this method.
      /// </summary>
      public virtual void Clear()
      {
         throw new EElAuthenticatorError(4353, "Unsupported operation");
      }

      /// <summary>
      /// The base always reports arFailure.
      /// </summary>
      public virtual TSBAuthResult Validate()
      {
         TSBAuthResult result = TSBAuthResult.arFailure;
         return result;
      }

      /// <summary>
      /// Subclasses override this method so that the stream methods pick up their own OID.
      /// </summary>
      public virtual TElDCAuthToken.MetaClass GetMetaClass()
      {
         return TElDCAuthToken.MetaClass.Instance;
      }

      /// <summary>
      /// Cls is not used; the method returns an empty array.
      /// </summary>
      protected internal static byte[] GetBaseAuthTokenOID(TElDCAuthToken.MetaClass Cls)
      {
         byte[] OID = SBUtils.__Global.EmptyArray();
         return OID;
      }

      /// <summary>
      /// The metaclass hierarchy mirrors the token hierarchy. Its constructor is protected, so
      /// Instance, created in the static constructor, is the only instance of each metaclass.
      /// </summary>
      public class MetaClass
      {
         public static readonly TElDCAuthToken.MetaClass Instance;
         protected MetaClass()
         {
         }

         static MetaClass()
         {
            Instance = new TElDCAuthToken.MetaClass();
         }
         
         public virtual Type ActualType()
         {
            return typeof(TElDCAuthToken);
         }
         
         /// <summary>
         /// Subclass metaclasses override this method to return their own OID.
         /// </summary>
         protected internal virtual byte[] GetAuthTokenOID()
         {
            return TElDCAuthToken.GetBaseAuthTokenOID(this);
         }
         
         /// <summary>
         /// This factory returns object and always creates a base token.
         /// </summary>
         public object @new()
         {
                 return new TElDCAuthToken();
         }
      }


   }


   /// <summary>
   /// This file throws this error with code 4358 for every malformed or mismatched token. All
   /// constructors forward unchanged to ESecureBlackboxError.
   /// </summary>
   internal class EElDCAuthTokenError : ESecureBlackboxError
   {
      public EElDCAuthTokenError(string AMessage) : base(AMessage)
      {
      }
      
      public EElDCAuthTokenError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
      {
      }
      
      public EElDCAuthTokenError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
      {
      }
      
      public EElDCAuthTokenError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
      {
      }
      
      public EElDCAuthTokenError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
      {
      }
      
      public EElDCAuthTokenError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
      {
      }
      
      public EElDCAuthTokenError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
      {
      }
      
      public EElDCAuthTokenError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
      {
      }
      
      public EElDCAuthTokenError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
      {
      }
      
      public EElDCAuthTokenError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
      {
      }
      
      public EElDCAuthTokenError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
      {
      }
      
      public EElDCAuthTokenError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
      {
      }
      
      public EElDCAuthTokenError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
      {
      }
      
      public EElDCAuthTokenError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
      {
      }
      
      public EElDCAuthTokenError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
      {
      }
      
      public EElDCAuthTokenError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
      {
      }
      
      public EElDCAuthTokenError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
      {
      }
      
      public EElDCAuthTokenError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
      {
      }
      
      public EElDCAuthTokenError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
      {
      }
   }


   /// <summary>
   /// The base Clear throws this error with code 4353. The constructors forward unchanged to
   /// ESecureBlackboxError.
   /// </summary>
   internal class EElAuthenticatorError : ESecureBlackboxError
   {
      public EElAuthenticatorError(string AMessage) : base(AMessage)
      {
      }
      
      public EElAuthenticatorError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
      {
      }
      
      public EElAuthenticatorError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
      {
      }
      
      public EElAuthenticatorError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
      {
      }
      
      public EElAuthenticatorError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
      {
      }
      
      public EElAuthenticatorError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
      {
      }
      
      public EElAuthenticatorError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
      {
      }
      
      public EElAuthenticatorError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
      {
      }
      
      public EElAuthenticatorError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
      {
      }
      
      public EElAuthenticatorError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
      {
      }
      
      public EElAuthenticatorError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
      {
      }
      
      public EElAuthenticatorError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
      {
      }
      
      public EElAuthenticatorError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
      {
      }
      
      public EElAuthenticatorError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
      {
      }
      
      public EElAuthenticatorError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
      {
      }
      
      public EElAuthenticatorError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
      {
      }
      
      public EElAuthenticatorError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
      {
      }
      
      public EElAuthenticatorError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
      {
      }
      
      public EElAuthenticatorError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
      {
      }
   }
}
