/*
 * Holds one shared, settable reference to an encoding-stream metaclass.
 */
using SBMIMEStream;
namespace SBMIMEEnc
{
	internal static class TElMimeEncodingStreamClass
	{
		
		public static TElMimeEncodingStream.MetaClass idf;
	}
}
