/*
 * An exception for socket errors that adds no state or behaviour of its own: every constructor
 * passes its arguments unchanged to the matching ESecureBlackboxError constructor. The overloads
 * cover a plain message, an error code with an optional supplementary code, an inner exception, a
 * flag for inserting the code into the message, and a message format with one to four string or
 * integer parameters.
 */
namespace SBSocket
{
    using global::System;
    using global::SBUtils;
    using global::SBTypes;
    using global::SBSharedResource;
    using global::SBStringUtils;

    using global::System.Threading;

    using global::System.Net.Sockets;
    using global::System.Net;





    public class EElSocketError : SBBaseClasses.ESecureBlackboxError
    {
         public EElSocketError(string AMessage)
            : base(AMessage)
        { }


         public EElSocketError(int AErrorCode, string AMessage)
            : base(AErrorCode, AMessage)
        { }


         /// <summary>
         /// ASupplErrorCode is a second code carried next to AErrorCode; the message is passed on
         /// without any formatting here.
         /// </summary>
         public EElSocketError(int AErrorCode,
            int ASupplErrorCode, String AMessage)
            : base(AErrorCode, ASupplErrorCode, AMessage)
        { }


         /// <summary>
         /// The causing exception is handed to the base constructor as the inner exception.
         /// </summary>
         public EElSocketError(int AErrorCode, String AMessage,
            Exception InnerException)
            : base(AErrorCode, AMessage, InnerException)
        {

        }


         public EElSocketError(int AErrorCode, String AMessage,
            Boolean AInsertErrorCodeToMessage)
            : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        { }


         /// <summary>
         /// The format string and its parameters are passed on as separate arguments; this class
         /// does no formatting itself.
         /// </summary>
         public EElSocketError(int AErrorCode, String AMessageFormat, String Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        { }


         public EElSocketError(int AErrorCode, String AMessageFormat, int Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        { }


         public EElSocketError(int AErrorCode, String AMessageFormat, String Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        { }


         public EElSocketError(int AErrorCode, String AMessageFormat, int Param1, String Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        { }


         public EElSocketError(int AErrorCode, String AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        { }


         public EElSocketError(int AErrorCode, String AMessageFormat, String Param1, String Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        { }


         /// <summary>
         /// These overloads take three or four integer parameters after the format, in the order
         /// given.
         /// </summary>
         public EElSocketError(int AErrorCode, String AMessageFormat, String Param1,
            int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        { }


         public EElSocketError(int AErrorCode, String AMessageFormat, int Param1, int Param2,
            int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        { }


         public EElSocketError(int AErrorCode, String AMessageFormat, int Param1,
            int Param2, int Param3, int Param4)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        { }


         /// <summary>
         /// These overloads pair a supplementary error code with a format string and one or two
         /// parameters.
         /// </summary>
         public EElSocketError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        { }


         public EElSocketError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        { }


         public EElSocketError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        { }


         public EElSocketError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        { }


         public EElSocketError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        { }
    }
}
