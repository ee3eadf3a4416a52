/*
 * Defines the exceptions raised for PGP work. EElPGPException derives from ESecureBlackboxError,
 * and the writer, user and invalid-data exceptions each derive from EElPGPException, so one catch
 * of EElPGPException also receives any of the other three. Each of the four classes has the same
 * nineteen constructor signatures. Every constructor body is empty and hands its arguments
 * unchanged, in the same order, to the base constructor of the same shape. Any handling of error
 * codes, supplementary codes, format strings and parameters therefore happens in
 * ESecureBlackboxError. A new signature in a subclass compiles only if EElPGPException, and in
 * turn ESecureBlackboxError, already has a constructor of that shape.
 */
using System ;
using System . IO ;
using SBBaseClasses ;

namespace SBPGPExceptions {
	
	/// <summary>
	/// Adds no members of its own. A catch clause can tell it apart from user and invalid-data
	/// failures only by its type, while the state it carries comes entirely from the base chain.
	/// </summary>
	public  class EElPGPWriterException : EElPGPException 
	{
		
		/// <summary>
		/// Message-only form: no error code argument reaches the base chain from this constructor.
		/// </summary>
		public EElPGPWriterException( String AMessage   ) : base(AMessage) 
		{
		
		}
		
		/// <summary>
		/// A call whose two arguments are an int followed by a string, such as (5, "text"),
		/// resolves to this code-plus-message form.
		/// </summary>
		public EElPGPWriterException( int AErrorCode , String AMessage   ) : base(AErrorCode, AMessage) 
		{
		
		}
		
		/// <summary>
		/// Argument order tells the overloads apart. When the second argument is an int, as here,
		/// it is the supplementary code. An int that comes after the string is a format parameter
		/// instead, as in the (int, String, int) form.
		/// </summary>
		public EElPGPWriterException( int AErrorCode , int ASupplErrorCode , String AMessage   ) : base(AErrorCode, ASupplErrorCode, AMessage) 
		{
		
		}
		
		/// <summary>
		/// A null literal as the third argument is ambiguous between this form and the (int,
		/// String, String) form, because both take a reference type there. Cast it to
		/// System.Exception or String to choose one.
		/// </summary>
		public EElPGPWriterException( int AErrorCode , String AMessage , System . Exception InnerException   ) : base(AErrorCode, AMessage, InnerException) 
		{
		
		}
		
		/// <summary>
		/// A bool third argument selects this form over the formatted ones. The flag is forwarded
		/// as is, and its effect on the message is decided by the base class.
		/// </summary>
		public EElPGPWriterException( int AErrorCode , String AMessage , bool AInsertErrorCodeToMessage   ) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) 
		{
		
		}
		
		/// <summary>
		/// In this and the following forms, the format string and its trailing values are forwarded
		/// as separate arguments. They are not combined into a message in this class.
		/// </summary>
		public EElPGPWriterException( int AErrorCode , String AMessageFormat , String Param1   ) : base(AErrorCode, AMessageFormat, Param1) 
		{
		
		}
		
		public EElPGPWriterException( int AErrorCode , String AMessageFormat , int Param1   ) : base(AErrorCode, AMessageFormat, Param1) 
		{
		
		}
		
		/// <summary>
		/// String and int parameters appear in both orders, (String, int) here and (int, String) in
		/// the next form. Swapping two arguments therefore still compiles but reaches a different
		/// constructor.
		/// </summary>
		public EElPGPWriterException( int AErrorCode , String AMessageFormat , String Param1 , int Param2   ) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
		
		public EElPGPWriterException( int AErrorCode , String AMessageFormat , int Param1 , String Param2   ) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
		
		public EElPGPWriterException( int AErrorCode , String AMessageFormat , int Param1 , int Param2   ) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
		
		public EElPGPWriterException( int AErrorCode , String AMessageFormat , String Param1 , String Param2   ) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
		
		public EElPGPWriterException( int AErrorCode , String AMessageFormat , String Param1 , int Param2 , int Param3   ) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		
		}
		
		public EElPGPWriterException( int AErrorCode , String AMessageFormat , int Param1 , int Param2 , int Param3   ) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		
		}
		
		/// <summary>
		/// Widest formatted form: four int parameters after the code and format.
		/// </summary>
		public EElPGPWriterException( int AErrorCode , String AMessageFormat , int Param1 , int Param2 , int Param3 , int Param4   ) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) 
		{
		
		}
		
		/// <summary>
		/// Forms that carry both an error code and a supplementary code start with two ints,
		/// followed by the format and its parameters.
		/// </summary>
		public EElPGPWriterException( int AErrorCode , int ASupplErrorCode , String AMessageFormat , String Param1   ) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) 
		{
		
		}
		
		public EElPGPWriterException( int AErrorCode , int ASupplErrorCode , String AMessageFormat , int Param1   ) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) 
		{
		
		}
		
		public EElPGPWriterException( int AErrorCode , int ASupplErrorCode , String AMessageFormat , int Param1 , int Param2   ) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
		
		public EElPGPWriterException( int AErrorCode , int ASupplErrorCode , String AMessageFormat , int Param1 , String Param2   ) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
		
		public EElPGPWriterException( int AErrorCode , int ASupplErrorCode , String AMessageFormat , String Param1 , String Param2   ) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
	}
	
	/// <summary>
	/// Shared base of the three PGP exception subclasses, derived from ESecureBlackboxError. Each
	/// base call in those subclasses resolves to one of the nineteen constructors below, so
	/// removing or changing one here breaks the matching subclass constructors.
	/// </summary>
	public class EElPGPException : ESecureBlackboxError 
	{
		
		public EElPGPException( String AMessage   ) : base(AMessage) 
		{
		
		}
		
		public EElPGPException( int AErrorCode , String AMessage   ) : base(AErrorCode, AMessage) 
		{
		
		}
		
		public EElPGPException( int AErrorCode , int ASupplErrorCode , String AMessage   ) : base(AErrorCode, ASupplErrorCode, AMessage) 
		{
		
		}
		
		/// <summary>
		/// The inner exception is passed to ESecureBlackboxError along with the code and message.
		/// </summary>
		public EElPGPException( int AErrorCode , String AMessage , System . Exception InnerException   ) : base(AErrorCode, AMessage, InnerException) 
		{
		
		}
		
		public EElPGPException( int AErrorCode , String AMessage , bool AInsertErrorCodeToMessage   ) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) 
		{
		
		}
		
		public EElPGPException( int AErrorCode , String AMessageFormat , String Param1   ) : base(AErrorCode, AMessageFormat, Param1) 
		{
		
		}
		
		public EElPGPException( int AErrorCode , String AMessageFormat , int Param1   ) : base(AErrorCode, AMessageFormat, Param1) 
		{
		
		}
		
		public EElPGPException( int AErrorCode , String AMessageFormat , String Param1 , int Param2   ) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
		
		public EElPGPException( int AErrorCode , String AMessageFormat , int Param1 , String Param2   ) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
		
		public EElPGPException( int AErrorCode , String AMessageFormat , int Param1 , int Param2   ) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
		
		public EElPGPException( int AErrorCode , String AMessageFormat , String Param1 , String Param2   ) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
		
		public EElPGPException( int AErrorCode , String AMessageFormat , String Param1 , int Param2 , int Param3   ) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		
		}
		
		public EElPGPException( int AErrorCode , String AMessageFormat , int Param1 , int Param2 , int Param3   ) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		
		}
		
		public EElPGPException( int AErrorCode , String AMessageFormat , int Param1 , int Param2 , int Param3 , int Param4   ) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) 
		{
		
		}
		
		public EElPGPException( int AErrorCode , int ASupplErrorCode , String AMessageFormat , String Param1   ) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) 
		{
		
		}
		
		public EElPGPException( int AErrorCode , int ASupplErrorCode , String AMessageFormat , int Param1   ) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) 
		{
		
		}
		
		public EElPGPException( int AErrorCode , int ASupplErrorCode , String AMessageFormat , int Param1 , int Param2   ) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
		
		public EElPGPException( int AErrorCode , int ASupplErrorCode , String AMessageFormat , int Param1 , String Param2   ) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
		
		public EElPGPException( int AErrorCode , int ASupplErrorCode , String AMessageFormat , String Param1 , String Param2   ) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
	}
	
	/// <summary>
	/// Same constructor set as its sibling subclasses; only its type distinguishes it when caught.
	/// </summary>
	public class EElPGPUserException : EElPGPException 
	{
		
		public EElPGPUserException( String AMessage   ) : base(AMessage) 
		{
		
		}
		
		public EElPGPUserException( int AErrorCode , String AMessage   ) : base(AErrorCode, AMessage) 
		{
		
		}
		
		public EElPGPUserException( int AErrorCode , int ASupplErrorCode , String AMessage   ) : base(AErrorCode, ASupplErrorCode, AMessage) 
		{
		
		}
		
		public EElPGPUserException( int AErrorCode , String AMessage , System . Exception InnerException   ) : base(AErrorCode, AMessage, InnerException) 
		{
		
		}
		
		public EElPGPUserException( int AErrorCode , String AMessage , bool AInsertErrorCodeToMessage   ) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) 
		{
		
		}
		
		public EElPGPUserException( int AErrorCode , String AMessageFormat , String Param1   ) : base(AErrorCode, AMessageFormat, Param1) 
		{
		
		}
		
		public EElPGPUserException( int AErrorCode , String AMessageFormat , int Param1   ) : base(AErrorCode, AMessageFormat, Param1) 
		{
		
		}
		
		public EElPGPUserException( int AErrorCode , String AMessageFormat , String Param1 , int Param2   ) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
		
		public EElPGPUserException( int AErrorCode , String AMessageFormat , int Param1 , String Param2   ) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
		
		public EElPGPUserException( int AErrorCode , String AMessageFormat , int Param1 , int Param2   ) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
		
		public EElPGPUserException( int AErrorCode , String AMessageFormat , String Param1 , String Param2   ) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
		
		public EElPGPUserException( int AErrorCode , String AMessageFormat , String Param1 , int Param2 , int Param3   ) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		
		}
		
		public EElPGPUserException( int AErrorCode , String AMessageFormat , int Param1 , int Param2 , int Param3   ) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		
		}
		
		public EElPGPUserException( int AErrorCode , String AMessageFormat , int Param1 , int Param2 , int Param3 , int Param4   ) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) 
		{
		
		}
		
		public EElPGPUserException( int AErrorCode , int ASupplErrorCode , String AMessageFormat , String Param1   ) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) 
		{
		
		}
		
		public EElPGPUserException( int AErrorCode , int ASupplErrorCode , String AMessageFormat , int Param1   ) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) 
		{
		
		}
		
		public EElPGPUserException( int AErrorCode , int ASupplErrorCode , String AMessageFormat , int Param1 , int Param2   ) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
		
		public EElPGPUserException( int AErrorCode , int ASupplErrorCode , String AMessageFormat , int Param1 , String Param2   ) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
		
		public EElPGPUserException( int AErrorCode , int ASupplErrorCode , String AMessageFormat , String Param1 , String Param2   ) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
	}
	
	/// <summary>
	/// Mirrors the constructor list of EElPGPException one for one. Only the exception type
	/// separates it from the writer and user exceptions.
	/// </summary>
	public class EElPGPInvalidDataException : EElPGPException 
	{
		
		public EElPGPInvalidDataException( String AMessage   ) : base(AMessage) 
		{
		
		}
		
		public EElPGPInvalidDataException( int AErrorCode , String AMessage   ) : base(AErrorCode, AMessage) 
		{
		
		}
		
		public EElPGPInvalidDataException( int AErrorCode , int ASupplErrorCode , String AMessage   ) : base(AErrorCode, ASupplErrorCode, AMessage) 
		{
		
		}
		
		public EElPGPInvalidDataException( int AErrorCode , String AMessage , System . Exception InnerException   ) : base(AErrorCode, AMessage, InnerException) 
		{
		
		}
		
		public EElPGPInvalidDataException( int AErrorCode , String AMessage , bool AInsertErrorCodeToMessage   ) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) 
		{
		
		}
		
		public EElPGPInvalidDataException( int AErrorCode , String AMessageFormat , String Param1   ) : base(AErrorCode, AMessageFormat, Param1) 
		{
		
		}
		
		public EElPGPInvalidDataException( int AErrorCode , String AMessageFormat , int Param1   ) : base(AErrorCode, AMessageFormat, Param1) 
		{
		
		}
		
		public EElPGPInvalidDataException( int AErrorCode , String AMessageFormat , String Param1 , int Param2   ) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
		
		public EElPGPInvalidDataException( int AErrorCode , String AMessageFormat , int Param1 , String Param2   ) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
		
		public EElPGPInvalidDataException( int AErrorCode , String AMessageFormat , int Param1 , int Param2   ) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
		
		public EElPGPInvalidDataException( int AErrorCode , String AMessageFormat , String Param1 , String Param2   ) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
		
		public EElPGPInvalidDataException( int AErrorCode , String AMessageFormat , String Param1 , int Param2 , int Param3   ) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		
		}
		
		public EElPGPInvalidDataException( int AErrorCode , String AMessageFormat , int Param1 , int Param2 , int Param3   ) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		
		}
		
		public EElPGPInvalidDataException( int AErrorCode , String AMessageFormat , int Param1 , int Param2 , int Param3 , int Param4   ) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) 
		{
		
		}
		
		public EElPGPInvalidDataException( int AErrorCode , int ASupplErrorCode , String AMessageFormat , String Param1   ) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) 
		{
		
		}
		
		public EElPGPInvalidDataException( int AErrorCode , int ASupplErrorCode , String AMessageFormat , int Param1   ) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) 
		{
		
		}
		
		public EElPGPInvalidDataException( int AErrorCode , int ASupplErrorCode , String AMessageFormat , int Param1 , int Param2   ) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
		
		public EElPGPInvalidDataException( int AErrorCode , int ASupplErrorCode , String AMessageFormat , int Param1 , String Param2   ) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
		
		public EElPGPInvalidDataException( int AErrorCode , int ASupplErrorCode , String AMessageFormat , String Param1 , String Param2   ) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
	}
}
