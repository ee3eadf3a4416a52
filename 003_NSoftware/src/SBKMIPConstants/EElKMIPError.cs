using System;

namespace SBKMIPConstants
{
    /// <summary>
    /// The exception that is thrown when an error occurs while working with KMIP protocol.
    /// </summary>
    public class EElKMIPError : SBBaseClasses.ESecureBlackboxError
    {
        #region Constructors

        ///<overloads>Initializes a new instance of the EElKMIPError class</overloads>
        ///<summary>Initializes a new instance of the EElKMIPError class</summary>
        ///<param name="AMessage">the message string.</param>
        public EElKMIPError(string AMessage)
            : base(AMessage)
        { }

        ///<summary>Initializes a new instance of the EElKMIPError class</summary>
        ///<param name="AErrorCode">the base (primary) error code.</param>
        ///<param name="AMessage">the message string.</param>
        public EElKMIPError(int AErrorCode, string AMessage)
            : base(AErrorCode, AMessage)
        { }

        ///<summary>Initializes a new instance of the EElKMIPError class</summary>
        ///<param name="AErrorCode">the base (primary) error code.</param>
        ///<param name="ASupplErrorCode">the supplementary error code.</param>
        ///<param name="AMessage">the message string.</param>
        public EElKMIPError(int AErrorCode, int ASupplErrorCode, string AMessage)
            : base(AErrorCode, ASupplErrorCode, AMessage)
        { }

        ///<summary>Initializes a new instance of the EElKMIPError class</summary>
        ///<param name="AErrorCode">the base (primary) error code.</param>
        ///<param name="AMessage">the additional error message.</param>
        ///<param name="InnerException">an inner exception reference.</param>
        public EElKMIPError(int AErrorCode, string AMessage, System.Exception InnerException)
            : base(AErrorCode, AMessage, InnerException)
        { }

        ///<summary>Initializes a new instance of the EElKMIPError class</summary>
        ///<param name="AErrorCode">the base (primary) error code.</param>
        ///<param name="AMessage">the error message.</param>
        ///<param name="AInsertErrorCodeToMessage">if <c>true</c> - an error code will be added to the message string.</param>
        public EElKMIPError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
            : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        { }

        ///<summary>Initializes a new instance of the EElKMIPError class</summary>
        ///<param name="AErrorCode">the base (primary) error code.</param>
        ///<param name="AMessageFormat">a format string for the error message.</param>
        ///<param name="Param1">a format string parameter.</param>
        public EElKMIPError(int AErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        { }

        ///<summary>Initializes a new instance of the EElKMIPError class</summary>
        ///<param name="AErrorCode">the base (primary) error code.</param>
        ///<param name="AMessageFormat">a format string for the error message.</param>
        ///<param name="Param1">a format string parameter.</param>
        public EElKMIPError(int AErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        { }

        ///<summary>Initializes a new instance of the EElKMIPError class</summary>
        ///<param name="AErrorCode">the base (primary) error code.</param>
        ///<param name="AMessageFormat">a format string for the error message.</param>
        ///<param name="Param1">a format string parameter.</param>
        ///<param name="Param2">a format string parameter.</param>
        public EElKMIPError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        { }

        ///<summary>Initializes a new instance of the EElKMIPError class</summary>
        ///<param name="AErrorCode">the base (primary) error code.</param>
        ///<param name="AMessageFormat">a format string for the error message.</param>
        ///<param name="Param1">a format string parameter.</param>
        ///<param name="Param2">a format string parameter.</param>
        public EElKMIPError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        { }

        ///<summary>Initializes a new instance of the EElKMIPError class</summary>
        ///<param name="AErrorCode">the base (primary) error code.</param>
        ///<param name="AMessageFormat">a format string for the error message.</param>
        ///<param name="Param1">a format string parameter.</param>
        ///<param name="Param2">a format string parameter.</param>        
        public EElKMIPError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        { }

        ///<summary>Initializes a new instance of the EElKMIPError class</summary>
        ///<param name="AErrorCode">the base (primary) error code.</param>
        ///<param name="AMessageFormat">a format string for the error message.</param>
        ///<param name="Param1">a format string parameter.</param>
        ///<param name="Param2">a format string parameter.</param>
        public EElKMIPError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        { }

        ///<summary>Initializes a new instance of the EElKMIPError class</summary>
        ///<param name="AErrorCode">the base (primary) error code.</param>
        ///<param name="AMessageFormat">a format string for the error message.</param>
        ///<param name="Param1">a format string parameter.</param>
        ///<param name="Param2">a format string parameter.</param>
        ///<param name="Param3">a format string parameter.</param>
        public EElKMIPError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        { }

        ///<summary>Initializes a new instance of the EElKMIPError class</summary>
        ///<param name="AErrorCode">the base (primary) error code.</param>
        ///<param name="AMessageFormat">a format string for the error message.</param>
        ///<param name="Param1">a format string parameter.</param>
        ///<param name="Param2">a format string parameter.</param>
        ///<param name="Param3">a format string parameter.</param>
        public EElKMIPError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        { }

        ///<summary>Initializes a new instance of the EElKMIPError class</summary>
        ///<param name="AErrorCode">the base (primary) error code.</param>
        ///<param name="AMessageFormat">a format string for the error message.</param>
        ///<param name="Param1">a format string parameter.</param>
        ///<param name="Param2">a format string parameter.</param>
        ///<param name="Param3">a format string parameter.</param>
        ///<param name="Param4">a format string parameter.</param>
        public EElKMIPError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        { }

        ///<summary>Initializes a new instance of the EElKMIPError class</summary>
        ///<param name="AErrorCode">the primary error code.</param>
        ///<param name="ASupplErrorCode">the supplementary error code.</param>
        ///<param name="AMessageFormat">a format string for the error message.</param>
        ///<param name="Param1">a format string parameter.</param>
        public EElKMIPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        { }

        ///<summary>Initializes a new instance of the EElKMIPError class</summary>
        ///<param name="AErrorCode">the primary error code.</param>
        ///<param name="ASupplErrorCode">the supplementary error code.</param>
        ///<param name="AMessageFormat">a format string for the error message.</param>
        ///<param name="Param1">a format string parameter.</param>
        public EElKMIPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        { }

        ///<summary>Initializes a new instance of the EElKMIPError class</summary>
        ///<param name="AErrorCode">the primary error code.</param>
        ///<param name="ASupplErrorCode">the supplementary error code.</param>
        ///<param name="AMessageFormat">a format string for the error message.</param>
        ///<param name="Param1">a format string parameter.</param>
        ///<param name="Param2">a format string parameter.</param>
        public EElKMIPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        { }

        ///<summary>Initializes a new instance of the EElKMIPError class</summary>
        ///<param name="AErrorCode">the primary error code.</param>
        ///<param name="ASupplErrorCode">the supplementary error code.</param>
        ///<param name="AMessageFormat">a format string for the error message.</param>
        ///<param name="Param1">a format string parameter.</param>
        ///<param name="Param2">a format string parameter.</param>
        public EElKMIPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        { }

        ///<summary>Initializes a new instance of the EElKMIPError class</summary>
        ///<param name="AErrorCode">the primary error code.</param>
        ///<param name="ASupplErrorCode">the supplementary error code.</param>
        ///<param name="AMessageFormat">a format string for the error message.</param>
        ///<param name="Param1">a format string parameter.</param>
        ///<param name="Param2">a format string parameter.</param>
        public EElKMIPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        { }

        #endregion Constructors
    };

}
