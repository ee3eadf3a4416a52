/*
 * Defines the abstract contract for KMIP message encoders. Encode turns a node tree into bytes,
 * written either to a stream or to an array. Decode fills a caller-supplied node from bytes.
 * ContentType simply forwards to the subclass's GetContentType.
 */
using SBBaseClasses;
using SBConstants;
using SBKMIPConstants;

namespace SBKMIPMessageEncoding
{
	public abstract class TElKMIPEncoder : TSBDisposableBase
	{
		protected internal abstract string GetContentType();

		public string ContentType
		{
			get
			{
				return GetContentType();
			}
		}
		
		public abstract void Encode(SBKMIPEncodingCommon.TElKMIPNode AMessageNode, System.IO.Stream AMessage);
		
		/// <summary>
		/// The ref parameter receives a newly produced byte array, so any previous contents of the
		/// caller's variable are replaced.
		/// </summary>
		public abstract void Encode(SBKMIPEncodingCommon.TElKMIPNode AMessageNode, ref byte[] AMessage);
		
		public abstract void Decode(System.IO.Stream AMessage, SBKMIPEncodingCommon.TElKMIPNode AMessageNode);
		
		public abstract void Decode(byte[] AMessage, SBKMIPEncodingCommon.TElKMIPNode AMessageNode);
		
		public TElKMIPEncoder()
		{
		}
	}
}
