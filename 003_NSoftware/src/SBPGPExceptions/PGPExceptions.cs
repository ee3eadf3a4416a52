/*
 * Declares the PGP exception types, each a thin subclass that adds no fields and no logic of its
 * own and passes every constructor's arguments unchanged to its base class. Six types derive
 * directly from EElPGPException. EElPGPVerifyingStreamException sits under EElPGPStreamException,
 * and EElPGPInvalidPacketException and EElPGPInvalidPacketTypeException sit under
 * EElPGPPacketException. Storing the codes, reading the format string and placing the parameters
 * all happen in the base chain, so these classes only decide which type a catch clause sees. Every
 * class offers the same nineteen constructor signatures, so code that raises one kind of error can
 * switch to another by changing only the type name.
 */
using System;

namespace SBPGPExceptions
{
    /// <summary>
    /// Derives directly from EElPGPException, so a handler for EElPGPException also catches it,
    /// while handlers for the stream, reader or packet types do not. Like its siblings it declares
    /// only constructors, so catching it yields nothing beyond what the base class exposes.
    /// </summary>
    public class EElPGPInternalException : EElPGPException
    {
        /// <summary>
        /// Message-only form: no error code is passed, so any code the exception reports comes from
        /// the base constructor's own default. Use it when the caller has no numeric code to
        /// attach.
        /// </summary>
        public EElPGPInternalException(string AMessage) : base(AMessage) { }
        /// <summary>
        /// The plain coded form. The code and text reach EElPGPException in the same order they
        /// arrive here. For example, (5, "bad header") gives a base call with 5 as the error code
        /// and "bad header" as the message.
        /// </summary>
        public EElPGPInternalException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
        /// <summary>
        /// Overload resolution tells this apart from the (int, string, int) form by the type of the
        /// second argument. (3, 7, "text") lands here with 7 as the supplementary code, while (3,
        /// "text {0}", 7) picks the format form with 7 as Param1.
        /// </summary>
        public EElPGPInternalException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
        /// <summary>
        /// Keeps a lower-level exception as the inner cause for the base chain. A literal null as
        /// the third argument matches both this overload and the (int, string, string) one equally
        /// well, so the C# compiler rejects the call as ambiguous; cast the null to Exception or to
        /// string to choose one.
        /// </summary>
        public EElPGPInternalException(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
        /// <summary>
        /// The bool third argument is what selects this overload: a literal true or false matches
        /// only here, because C# has no implicit conversion between bool and int or string. The
        /// flag goes to the base unchanged, and this class does not read it.
        /// </summary>
        public EElPGPInternalException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
        /// <summary>
        /// The AMessageFormat name marks the string as a format template for one string parameter.
        /// The template and value are forwarded as separate arguments, so when and how they are
        /// combined is decided in the base chain, not here.
        /// </summary>
        public EElPGPInternalException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        /// <summary>
        /// Same shape as the string form above, but the one parameter is an int. A call such as (2,
        /// "length {0}", 16) picks this overload because 16 is an int literal, and the int stays
        /// unconverted on its way to the base.
        /// </summary>
        public EElPGPInternalException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        /// <summary>
        /// The first of the two-parameter format forms. The four signatures with two parameters
        /// differ only in the order of the string and int types, so argument order alone selects
        /// the overload: (1, fmt, "x", 4) comes here and (1, fmt, 4, "x") goes to the next one.
        /// </summary>
        public EElPGPInternalException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPInternalException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        /// <summary>
        /// Both parameters are ints. Passing values of other numeric types makes overload
        /// resolution apply the language's implicit conversion rules, so a long argument does not
        /// match this signature without an explicit cast.
        /// </summary>
        public EElPGPInternalException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPInternalException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        /// <summary>
        /// Three-parameter forms exist only as a string followed by two ints, or as three ints.
        /// Every Param argument keeps its position when forwarded, so Param1 stays first in the
        /// base call.
        /// </summary>
        public EElPGPInternalException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        public EElPGPInternalException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        /// <summary>
        /// The widest form, with four int parameters, forwarded in order to the matching base
        /// constructor.
        /// </summary>
        public EElPGPInternalException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
        /// <summary>
        /// Here the supplementary code comes before the format string: (9, 2, "tag {0}", "x") sets
        /// 9 as the error code, 2 as the supplementary code and "x" as Param1. Swapping the first
        /// two integers swaps their roles without any compile error, so check the order at call
        /// sites.
        /// </summary>
        public EElPGPInternalException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElPGPInternalException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        /// <summary>
        /// The format-with-supplementary-code forms stop at two parameters. The int,int pairing
        /// here and the int,string and string,string pairings below are separate overloads chosen
        /// by the argument types.
        /// </summary>
        public EElPGPInternalException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPInternalException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPInternalException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
    }

    /// <summary>
    /// Derives directly from EElPGPException and is itself the base of
    /// EElPGPVerifyingStreamException. A catch clause for this type therefore also receives
    /// verifying-stream failures unless a more specific clause comes first.
    /// </summary>
    public class EElPGPStreamException : EElPGPException
    {
        /// <summary>
        /// Repeats the message-only form for stream errors. The argument goes to EElPGPException,
        /// and from there on behaviour matches the internal-error type.
        /// </summary>
        public EElPGPStreamException(string AMessage) : base(AMessage) { }
        public EElPGPStreamException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
        public EElPGPStreamException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
        /// <summary>
        /// An inner exception passed here reaches EElPGPException unchanged, so a handler can still
        /// read the underlying cause from the stream error it catches.
        /// </summary>
        public EElPGPStreamException(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
        public EElPGPStreamException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
        public EElPGPStreamException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        public EElPGPStreamException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        public EElPGPStreamException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPStreamException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPStreamException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPStreamException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        public EElPGPStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        public EElPGPStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
        /// <summary>
        /// The supplementary-code format forms in this class forward to the matching
        /// EElPGPException constructors. Because the verifying subclass calls these constructors,
        /// any change to a signature here also breaks that subclass.
        /// </summary>
        public EElPGPStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElPGPStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElPGPStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
    }

    /// <summary>
    /// The only type two levels below EElPGPException in this group. Since C# rejects a catch
    /// clause that follows a clause for one of its base types, a try statement that handles both
    /// this type and EElPGPStreamException must list this one first.
    /// </summary>
    public class EElPGPVerifyingStreamException : EElPGPStreamException
    {
        /// <summary>
        /// Each constructor here calls the EElPGPStreamException constructor with the same
        /// signature, which in turn calls EElPGPException. A message given here therefore passes
        /// through two forwarding calls without change.
        /// </summary>
        public EElPGPVerifyingStreamException(string AMessage) : base(AMessage) { }
        public EElPGPVerifyingStreamException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
        public EElPGPVerifyingStreamException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
        /// <summary>
        /// The inner exception travels through the stream layer to EElPGPException, so it is kept
        /// whichever of the two types a handler catches.
        /// </summary>
        public EElPGPVerifyingStreamException(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
        public EElPGPVerifyingStreamException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
        public EElPGPVerifyingStreamException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        public EElPGPVerifyingStreamException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        public EElPGPVerifyingStreamException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPVerifyingStreamException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPVerifyingStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPVerifyingStreamException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPVerifyingStreamException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        public EElPGPVerifyingStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        public EElPGPVerifyingStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
        /// <summary>
        /// Same argument order as the other supplementary forms: error code, supplementary code,
        /// format, then parameter. Every overload of this class must keep a matching overload in
        /// EElPGPStreamException, or this constructor will not compile.
        /// </summary>
        public EElPGPVerifyingStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElPGPVerifyingStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElPGPVerifyingStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPVerifyingStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPVerifyingStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
    }

    /// <summary>
    /// A sibling of the stream and packet types directly under EElPGPException. A handler for
    /// EElPGPStreamException does not catch it, and a handler for it does not catch stream errors.
    /// </summary>
    public class EElPGPReaderException : EElPGPException
    {
        /// <summary>
        /// Message-only form for reader errors, passed straight to EElPGPException.
        /// </summary>
        public EElPGPReaderException(string AMessage) : base(AMessage) { }
        public EElPGPReaderException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
        public EElPGPReaderException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
        /// <summary>
        /// Wraps a lower-level exception under a reader-specific type while keeping it as the inner
        /// cause for the base chain.
        /// </summary>
        public EElPGPReaderException(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
        public EElPGPReaderException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
        public EElPGPReaderException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        public EElPGPReaderException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        public EElPGPReaderException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPReaderException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPReaderException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPReaderException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPReaderException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        public EElPGPReaderException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        public EElPGPReaderException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
        /// <summary>
        /// Supplementary-code form with one string parameter. A call with an int in the third
        /// position and a string in the fourth fits this signature, not the plain format forms.
        /// </summary>
        public EElPGPReaderException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElPGPReaderException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElPGPReaderException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPReaderException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPReaderException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
    }

    /// <summary>
    /// Sits directly under EElPGPException. It is not derived from System.InvalidCastException, so
    /// a catch clause for that framework type does not receive it.
    /// </summary>
    public class EElPGPInvalidTypeCastException : EElPGPException
    {
        /// <summary>
        /// Message-only form, forwarded as is to EElPGPException.
        /// </summary>
        public EElPGPInvalidTypeCastException(string AMessage) : base(AMessage) { }
        public EElPGPInvalidTypeCastException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
        public EElPGPInvalidTypeCastException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
        /// <summary>
        /// Keeps the triggering exception as the inner cause. As in the other classes, a literal
        /// null third argument needs a cast to choose between this overload and the (int, string,
        /// string) one.
        /// </summary>
        public EElPGPInvalidTypeCastException(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
        public EElPGPInvalidTypeCastException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
        public EElPGPInvalidTypeCastException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        public EElPGPInvalidTypeCastException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        public EElPGPInvalidTypeCastException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPInvalidTypeCastException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPInvalidTypeCastException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPInvalidTypeCastException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPInvalidTypeCastException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        public EElPGPInvalidTypeCastException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        public EElPGPInvalidTypeCastException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
        /// <summary>
        /// Forwards the primary code, supplementary code, format and one string parameter to the
        /// base in their original order.
        /// </summary>
        public EElPGPInvalidTypeCastException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElPGPInvalidTypeCastException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElPGPInvalidTypeCastException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPInvalidTypeCastException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPInvalidTypeCastException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
    }
    /// <summary>
    /// Derives from EElPGPPacketException, which is declared further down. C# does not depend on
    /// declaration order within a namespace, so the base does not need to come first. A handler for
    /// EElPGPPacketException also catches this type.
    /// </summary>
    public class EElPGPInvalidPacketException : EElPGPPacketException
    {
        /// <summary>
        /// Forwards to EElPGPPacketException, which forwards again to EElPGPException, so the
        /// message passes two constructor calls before it is stored.
        /// </summary>
        public EElPGPInvalidPacketException(string AMessage) : base(AMessage) { }
        public EElPGPInvalidPacketException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
        public EElPGPInvalidPacketException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
        /// <summary>
        /// The inner exception reaches the base chain through the packet layer and is kept for
        /// handlers of either type.
        /// </summary>
        public EElPGPInvalidPacketException(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
        public EElPGPInvalidPacketException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
        public EElPGPInvalidPacketException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        public EElPGPInvalidPacketException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        public EElPGPInvalidPacketException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPInvalidPacketException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPInvalidPacketException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPInvalidPacketException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPInvalidPacketException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        public EElPGPInvalidPacketException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        public EElPGPInvalidPacketException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
        /// <summary>
        /// Relies on EElPGPPacketException having a constructor with exactly this signature.
        /// Removing or changing an overload in the base class breaks the matching one here and in
        /// EElPGPInvalidPacketTypeException.
        /// </summary>
        public EElPGPInvalidPacketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElPGPInvalidPacketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElPGPInvalidPacketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPInvalidPacketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPInvalidPacketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
    }

    /// <summary>
    /// The common base for the two packet-related types in this group, itself directly under
    /// EElPGPException. Catching it covers both invalid-packet and invalid-packet-type failures,
    /// and a try statement that handles those separately must list their clauses before this one.
    /// </summary>
    public class EElPGPPacketException : EElPGPException
    {
        /// <summary>
        /// Each constructor here forwards one to one to EElPGPException and must keep its
        /// signature, because both packet subclasses call these constructors by exact signature.
        /// </summary>
        public EElPGPPacketException(string AMessage) : base(AMessage) { }
        public EElPGPPacketException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
        public EElPGPPacketException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
        /// <summary>
        /// A packet error raised with an inner exception keeps that cause for callers that catch
        /// only this general packet type.
        /// </summary>
        public EElPGPPacketException(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
        public EElPGPPacketException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
        public EElPGPPacketException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        public EElPGPPacketException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        public EElPGPPacketException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPPacketException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPPacketException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPPacketException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPPacketException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        public EElPGPPacketException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        public EElPGPPacketException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
        /// <summary>
        /// Supplementary-code forms used through the packet subclasses forward here and then to
        /// EElPGPException unchanged.
        /// </summary>
        public EElPGPPacketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElPGPPacketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElPGPPacketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPPacketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPPacketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
    }

    /// <summary>
    /// The second subclass of EElPGPPacketException, a sibling of EElPGPInvalidPacketException.
    /// Neither derives from the other, so a handler for one does not catch the other, but a handler
    /// for EElPGPPacketException catches both.
    /// </summary>
    public class EElPGPInvalidPacketTypeException : EElPGPPacketException
    {
        /// <summary>
        /// Forwards the message through EElPGPPacketException to EElPGPException with no change.
        /// </summary>
        public EElPGPInvalidPacketTypeException(string AMessage) : base(AMessage) { }
        public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
        public EElPGPInvalidPacketTypeException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
        public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
        /// <summary>
        /// The flag is passed along through the packet layer, and this class does not read it.
        /// </summary>
        public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
        public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
        /// <summary>
        /// Argument order matches every other supplementary-code form: error code, supplementary
        /// code, format, then parameter.
        /// </summary>
        public EElPGPInvalidPacketTypeException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElPGPInvalidPacketTypeException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElPGPInvalidPacketTypeException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPInvalidPacketTypeException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPInvalidPacketTypeException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
    }

    /// <summary>
    /// Declared directly under EElPGPException, apart from the packet, stream and reader branches,
    /// so only a handler for this type or for EElPGPException receives it.
    /// </summary>
    public class EElPGPInvalidS2KException : EElPGPException
    {
        /// <summary>
        /// Message-only form, forwarded as is to EElPGPException.
        /// </summary>
        public EElPGPInvalidS2KException(string AMessage) : base(AMessage) { }
        public EElPGPInvalidS2KException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
        public EElPGPInvalidS2KException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
        /// <summary>
        /// Keeps the underlying exception as the inner cause, so a handler can see why the failure
        /// happened.
        /// </summary>
        public EElPGPInvalidS2KException(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
        public EElPGPInvalidS2KException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
        public EElPGPInvalidS2KException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        public EElPGPInvalidS2KException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        public EElPGPInvalidS2KException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPInvalidS2KException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPInvalidS2KException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPInvalidS2KException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPInvalidS2KException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        public EElPGPInvalidS2KException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        public EElPGPInvalidS2KException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
        /// <summary>
        /// The supplementary-code overloads of this class end the same set of forwarding signatures
        /// that every type in the namespace declares.
        /// </summary>
        public EElPGPInvalidS2KException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElPGPInvalidS2KException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElPGPInvalidS2KException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPInvalidS2KException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElPGPInvalidS2KException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
    }

}
