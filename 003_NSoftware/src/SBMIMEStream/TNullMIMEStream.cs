/*
 * Supplies the metaclass for TNullMIMEStream: one shared MetaClass instance reports the concrete
 * type and builds new streams, either empty or with an initial size.
 */
using System;
using SBUtils;
using SBX509;
using SBAlgorithm;
namespace SBMIMEStream
{
	using TSBBoolean = System.Boolean;
	using TSBByte = System.Byte;
	using TSBChar = System.Char;
	using TSBInt16 = System.Int16;
	using TSBUInt16 = System.UInt16;
	using TSBInt32 = System.Int32;
	using TSBUInt32 = System.UInt32;
	using TSBInt64 = System.Int64;
	using TSBUInt64 = System.UInt64;
	using TSBString = System.String;
	using PSBChar = System.Char;
	using PSBString = System.String;
	using TDateTime = System.DateTime;
	using TSBError = System.Int32;
	using TSBEnum = System.Int32;
	using TSBSize = System.Int32;
	using TSBCryptoProviderType = System.Int32;
	using TSBMessageHandle = System.IntPtr;
	using TSBMessageIndex = System.Int32;
	using TSBHandle = System.IntPtr;

	public partial class TNullMIMEStream : TElCustomMIMEStream
		{
			public class MetaClass : TElCustomMIMEStream.MetaClass
			{
				protected MetaClass() {}
				/// <summary>
				/// The single instance returned by GetMetaClass; the protected constructor limits
				/// creation to this class and its subclasses.
				/// </summary>
				public static readonly MetaClass Instance = new MetaClass();
				public override System.Type ActualType() { return typeof(TNullMIMEStream); }
				public override object @new()
				{
					return new TNullMIMEStream();
				}
				/// <summary>
				/// Passes ASize to the sized constructor, which turns values of zero or less into
				/// 0.
				/// </summary>
				public object @new(long ASize)
				{
					return new TNullMIMEStream(ASize);
				}
			}

			public override TElCustomMIMEStream.MetaClass GetMetaClass()
			{
				return TNullMIMEStream.MetaClass.Instance;
			}
		}
}
