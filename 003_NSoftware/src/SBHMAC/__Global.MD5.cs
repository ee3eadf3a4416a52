using System;

namespace SBHMAC
{
	public partial class __Global
	{
		/// <summary>
		/// One-shot HMAC-MD5 (RFC 2104) of the first Size bytes of Data under Key; SASL CRAM-MD5
		/// (RFC 2195) keys it with the password over the server challenge.
		/// </summary>
		public static SBTypes.TMessageDigest128 HashMACMD5(byte[] Data, uint Size, byte[] Key)
		{
			byte[] Mac;
			using (System.Security.Cryptography.HMACMD5 H = new System.Security.Cryptography.HMACMD5(Key ?? new byte[0]))
				Mac = H.ComputeHash(Data ?? new byte[0], 0, (int)Size);
			SBTypes.TMessageDigest128 Result = new SBTypes.TMessageDigest128();
			SBUtils.__Global.ByteArrayToDigest128(Mac, 0, ref Result);
			return Result;
		}
	}
}
