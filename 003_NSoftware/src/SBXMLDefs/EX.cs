/*
 * Defines six exception classes for XML transform, encoding, decryption, encryption,
 * encrypted-data structure and XPath node-selection failures, and none of them adds fields,
 * properties or methods. Each class offers the same set of constructors. Every constructor passes
 * its arguments unchanged to the base constructor with the identical parameter list, so all
 * storage and message building happens in the base types. The transform error derives from
 * EElXMLSecurityError and the other five derive from EElXMLError, which decides which catch
 * clauses see them. The compiler picks the overload a throw site reaches from the types and order
 * of its arguments: error code, optional supplementary code, message or format, then up to four
 * int or string values.
 */
using System;

namespace SBXMLDefs
{
    /// <summary>
    ///  Exception is raised when an error encountered during the XML canonicalization algorithm
    /// </summary>
    public class EElXMLTransformError : EElXMLSecurityError
    {
        /// <summary>
        /// Message-only form. No error code is supplied here, so any code the exception carries is
        /// left to the EElXMLSecurityError constructor that takes a single string.
        /// </summary>
        public EElXMLTransformError(string AMessage)
            : base(AMessage)
        {
        }

        /// <summary>
        /// Takes an error code plus a finished message. The body is empty, so changing what gets
        /// stored means changing the base, not this class.
        /// </summary>
        public EElXMLTransformError(int AErrorCode, string AMessage)
            : base(AErrorCode, AMessage)
        {
        }

        public EElXMLTransformError(int AErrorCode, int ASupplErrorCode, string AMessage)
            : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        /// <summary>
        /// Hands the caught exception to the base as InnerException. A call whose third argument is
        /// the literal null does not compile, because null converts to both Exception and string
        /// and neither overload is better. Cast it instead, e.g. (Exception)null.
        /// </summary>
        public EElXMLTransformError(int AErrorCode, string AMessage, Exception InnerException)
            : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElXMLTransformError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
            : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        public EElXMLTransformError(int AErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// Binds calls whose value after the format is an int or anything implicitly convertible to
        /// int. For example, new EElXMLTransformError(7, fmt, 'x') lands here because char widens
        /// to int and has no conversion to string, so Param1 receives the character's code, not the
        /// text.
        /// </summary>
        public EElXMLTransformError(int AErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElXMLTransformError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLTransformError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLTransformError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLTransformError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLTransformError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElXMLTransformError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElXMLTransformError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        /// <summary>
        /// The supplementary code is the second argument. new EElXMLTransformError(5, 9, fmt, "a")
        /// binds here with AErrorCode 5 and ASupplErrorCode 9. new EElXMLTransformError(5, fmt, 9)
        /// binds to the single-int format overload instead and carries no supplementary code.
        /// </summary>
        public EElXMLTransformError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElXMLTransformError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElXMLTransformError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLTransformError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLTransformError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }

    /// <summary>
    /// Derives directly from EElXMLError and adds no members. It is a sibling of the decryption,
    /// encryption, structure and path errors in this namespace, so a catch clause for one of them
    /// never catches another, and the order of those clauses does not matter. Like every class here
    /// it is not sealed, so subclasses can chain to any of its constructors.
    /// </summary>
    public class EElXMLEncodingError : EElXMLError
    {
        public EElXMLEncodingError(string AMessage)
            : base(AMessage)
        {
        }

        public EElXMLEncodingError(int AErrorCode, string AMessage)
            : base(AErrorCode, AMessage)
        {
        }

        public EElXMLEncodingError(int AErrorCode, int ASupplErrorCode, string AMessage)
            : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElXMLEncodingError(int AErrorCode, string AMessage, Exception InnerException)
            : base(AErrorCode, AMessage, InnerException)
        {
        }

        /// <summary>
        /// A bool third argument always resolves here, because bool converts implicitly to none of
        /// string, int or Exception. The flag reaches the base unchanged, and its effect is decided
        /// there.
        /// </summary>
        public EElXMLEncodingError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
            : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        public EElXMLEncodingError(int AErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElXMLEncodingError(int AErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// Differs from the next overload only in the order of its string and int values. (1, fmt,
        /// "a", 2) binds here and (1, fmt, 2, "a") binds there, so swapping arguments at a call
        /// site changes which constructor runs without any compile error.
        /// </summary>
        public EElXMLEncodingError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLEncodingError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLEncodingError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLEncodingError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLEncodingError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElXMLEncodingError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        /// <summary>
        /// The longest value list in each class is four ints after the format. A call with four
        /// values where one is a string, or with five values, matches no constructor in the class
        /// and fails to compile.
        /// </summary>
        public EElXMLEncodingError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElXMLEncodingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElXMLEncodingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// With a supplementary code, at most two values can follow the format. (3, 1, fmt, 10, 20)
        /// binds here, while (3, 1, fmt, 10, 20, 30) has no matching constructor.
        /// </summary>
        public EElXMLEncodingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLEncodingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLEncodingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }

    /// <summary>
    ///  Exception is raised if the XML security object can not be decrypted
    /// </summary>
    public class EElXMLDecryptionError : EElXMLError
    {
        /// <summary>
        /// The only overload whose first argument is not an int. new EElXMLDecryptionError(msg)
        /// therefore reaches the base with no code, and adding a code later means switching to an
        /// int-first overload.
        /// </summary>
        public EElXMLDecryptionError(string AMessage)
            : base(AMessage)
        {
        }

        public EElXMLDecryptionError(int AErrorCode, string AMessage)
            : base(AErrorCode, AMessage)
        {
        }

        public EElXMLDecryptionError(int AErrorCode, int ASupplErrorCode, string AMessage)
            : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        /// <summary>
        /// Inside catch (Exception ex), pass the caught exception as in new
        /// EElXMLDecryptionError(code, msg, ex). Any Exception subtype converts implicitly to this
        /// parameter, so no cast is needed.
        /// </summary>
        public EElXMLDecryptionError(int AErrorCode, string AMessage, Exception InnerException)
            : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElXMLDecryptionError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
            : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        public EElXMLDecryptionError(int AErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// Codes and values of type byte, short or char widen implicitly to the int parameters. A
        /// long or an enum value needs an explicit (int) cast, or the call compiles against no
        /// overload.
        /// </summary>
        public EElXMLDecryptionError(int AErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElXMLDecryptionError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLDecryptionError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLDecryptionError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLDecryptionError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        /// <summary>
        /// Takes a string first, then two ints: (2, fmt, "node", 4, 8) binds here. Three ints after
        /// the format select the all-int three-value overload instead.
        /// </summary>
        public EElXMLDecryptionError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElXMLDecryptionError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElXMLDecryptionError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElXMLDecryptionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElXMLDecryptionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// Takes two int values after the format together with a supplementary code. AErrorCode and
        /// ASupplErrorCode stay the first two arguments, and both must be int-typed for this
        /// overload to be chosen.
        /// </summary>
        public EElXMLDecryptionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLDecryptionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLDecryptionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }

    /// <summary>
    ///  Exception is raised if SecureBlackbox can not encrypt the message with the given key and algorithm.
    /// </summary>
    public class EElXMLEncryptionError : EElXMLError
    {
        /// <summary>
        /// Message-only form, with the same single-string shape as in the other classes. A throw
        /// site that later needs a code must move to one of the int-first overloads.
        /// </summary>
        public EElXMLEncryptionError(string AMessage)
            : base(AMessage)
        {
        }

        public EElXMLEncryptionError(int AErrorCode, string AMessage)
            : base(AErrorCode, AMessage)
        {
        }

        /// <summary>
        /// Three-argument forms are told apart by the position of each type. (4, 2, "m") binds here
        /// with a supplementary code of 2. (4, "m", 2) binds to the format overload with Param1 = 2
        /// and no supplementary code.
        /// </summary>
        public EElXMLEncryptionError(int AErrorCode, int ASupplErrorCode, string AMessage)
            : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElXMLEncryptionError(int AErrorCode, string AMessage, Exception InnerException)
            : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElXMLEncryptionError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
            : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        /// <summary>
        /// Takes one string value after the format. Any string expression binds here, including an
        /// empty string, which is forwarded like any other value.
        /// </summary>
        public EElXMLEncryptionError(int AErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElXMLEncryptionError(int AErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElXMLEncryptionError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLEncryptionError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLEncryptionError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        /// <summary>
        /// Takes two string values, forwarded in the order given, so Param1 is always the first
        /// string written at the call site.
        /// </summary>
        public EElXMLEncryptionError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLEncryptionError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElXMLEncryptionError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElXMLEncryptionError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElXMLEncryptionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// Takes a supplementary code with a single int value. (6, 2, fmt, 1) binds here, while (6,
        /// fmt, 2, 1) binds to the two-int format overload without any supplementary code.
        /// </summary>
        public EElXMLEncryptionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElXMLEncryptionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLEncryptionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLEncryptionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }

    /// <summary>
    ///  Exception is raised if encrypted nodeset structure does not conform to specifications.
    /// </summary>
    public class EElXMLEncryptedDataStructureError : EElXMLError
    {
        /// <summary>
        /// Message-only overload. Like every constructor in this class its body is empty, so it
        /// throws nothing of its own and can fail only where the base constructor does.
        /// </summary>
        public EElXMLEncryptedDataStructureError(string AMessage)
            : base(AMessage)
        {
        }

        public EElXMLEncryptedDataStructureError(int AErrorCode, string AMessage)
            : base(AErrorCode, AMessage)
        {
        }

        public EElXMLEncryptedDataStructureError(int AErrorCode, int ASupplErrorCode, string AMessage)
            : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElXMLEncryptedDataStructureError(int AErrorCode, string AMessage, Exception InnerException)
            : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElXMLEncryptedDataStructureError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
            : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        public EElXMLEncryptedDataStructureError(int AErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElXMLEncryptedDataStructureError(int AErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElXMLEncryptedDataStructureError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLEncryptedDataStructureError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        /// <summary>
        /// Takes two int values after the format. (1, fmt, 'a', 'b') also reaches it, since both
        /// chars widen to int.
        /// </summary>
        public EElXMLEncryptedDataStructureError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLEncryptedDataStructureError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLEncryptedDataStructureError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        /// <summary>
        /// Takes three ints after the format: (1, fmt, 2, 3, 4) binds here. Putting a string first,
        /// as in (1, fmt, "x", 3, 4), selects the string-then-two-ints overload instead.
        /// </summary>
        public EElXMLEncryptedDataStructureError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElXMLEncryptedDataStructureError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElXMLEncryptedDataStructureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElXMLEncryptedDataStructureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElXMLEncryptedDataStructureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        /// <summary>
        /// Takes an int then a string with a supplementary code. The reversed order has no
        /// supplementary-code overload, so (1, 2, fmt, "a", 3) does not compile.
        /// </summary>
        public EElXMLEncryptedDataStructureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLEncryptedDataStructureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }

    /// <summary>
    ///  Exception is raised if error during parsing of node selection XPath occurred.
    /// </summary>
    public class EElXMLPathError : EElXMLError
    {
        /// <summary>
        /// No parameterless constructor is declared, so new EElXMLPathError() does not compile. A
        /// subclass must name one of these constructors in its own base call.
        /// </summary>
        public EElXMLPathError(string AMessage)
            : base(AMessage)
        {
        }

        public EElXMLPathError(int AErrorCode, string AMessage)
            : base(AErrorCode, AMessage)
        {
        }

        public EElXMLPathError(int AErrorCode, int ASupplErrorCode, string AMessage)
            : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElXMLPathError(int AErrorCode, string AMessage, Exception InnerException)
            : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElXMLPathError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
            : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        public EElXMLPathError(int AErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// Takes a single int value after the format. A literal 0 binds here rather than to the
        /// Exception or string overloads, because an int constant converts to neither.
        /// </summary>
        public EElXMLPathError(int AErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElXMLPathError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLPathError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLPathError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLPathError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        /// <summary>
        /// Mixed form with one string followed by two ints, and the order must match exactly: (1,
        /// fmt, 2, "a", 3) matches no overload in the class.
        /// </summary>
        public EElXMLPathError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElXMLPathError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElXMLPathError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        /// <summary>
        /// Takes a supplementary code with one string value. (9, 1, fmt, "p") binds here. (9, fmt,
        /// 1, "p") binds to the int-then-string format overload instead, with no supplementary
        /// code.
        /// </summary>
        public EElXMLPathError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElXMLPathError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElXMLPathError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLPathError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        /// <summary>
        /// Takes a supplementary code plus two strings. Like every constructor here it only
        /// forwards, so the arguments reach the EElXMLError base exactly as passed.
        /// </summary>
        public EElXMLPathError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }
}
