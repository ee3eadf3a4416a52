using System;
using SBBaseClasses;
using SBHashFunction;

namespace SBOTPCommon
{
	public class EElOTPError : ESecureBlackboxError
	{
		public EElOTPError(string AMessage) : base(AMessage)
		{
		}

		public EElOTPError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
	}

	/// <summary>
	/// HOTP (RFC 4226): HMAC of the 8-byte big-endian counter under KeySecret, dynamic truncation, the
	/// low PasswordLen decimal digits with leading zeros. The HMAC is HMAC-SHA-1 unless HashAlgorithm
	/// names another MAC algorithm (SB_ALGORITHM_MAC_HMACSHA256/512 ... as TOTP allows).
	/// </summary>
	public class TElHOTPPasswordGenerator : TElOTPClass
	{
		protected int FHashAlgorithm;

		public TElHOTPPasswordGenerator(byte[] KeySecret, int PasswordLen) : base()
		{
			FKeySecret = SBUtils.__Global.CloneArray(KeySecret);
			FPasswordLen = PasswordLen;
			FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_MAC_HMACSHA1;
		}

		public string GeneratePassword(long Counter)
		{
			if (FPasswordLen < 1 || FPasswordLen > 9)
				throw new EElOTPError("Invalid password length");
			byte[] Data = new byte[8];
			for (int i = 7; i >= 0; i--)
			{
				Data[i] = (byte)(Counter & 0xFF);
				Counter >>= 8;
			}
			TElHMACKeyMaterial Key = new TElHMACKeyMaterial();
			byte[] Mac;
			try
			{
				Key.Key = SBUtils.__Global.CloneArray(FKeySecret);
				Mac = TElHashFunction.Hash(FHashAlgorithm, Key, Data, 0, Data.Length);
			}
			finally
			{
				Key.Free();
			}
			int Offset = Mac[Mac.Length - 1] & 0x0F;
			int Binary = ((Mac[Offset] & 0x7F) << 24) | (Mac[Offset + 1] << 16) | (Mac[Offset + 2] << 8) | Mac[Offset + 3];
			int Modulus = 1;
			for (int i = 0; i < FPasswordLen; i++)
				Modulus *= 10;
			return (Binary % Modulus).ToString().PadLeft(FPasswordLen, '0');
		}

		public byte[] KeySecret
		{
			get { return GetKeySecret(); }
			set { SetKeySecret(value); }
		}

		public int PasswordLen
		{
			get { return FPasswordLen; }
			set { FPasswordLen = value; }
		}
	}

	/// <summary>
	/// TOTP (RFC 6238): HOTP over the number of whole TimeInterval-second steps from the Unix epoch to
	/// the given UTC time, with the MAC algorithm in HashAlgorithm.
	/// </summary>
	public class TElTOTPPasswordGenerator : TElHOTPPasswordGenerator
	{
		protected int FTimeInterval;

		public TElTOTPPasswordGenerator(byte[] KeySecret, int PasswordLen) : base(KeySecret, PasswordLen)
		{
			FTimeInterval = 30;
		}

		public string GeneratePassword(DateTime Time)
		{
			if (FTimeInterval <= 0)
				throw new EElOTPError("Invalid time interval");
			long Seconds = (long)Math.Floor((Time - new DateTime(1970, 1, 1)).TotalSeconds);
			return GeneratePassword(Seconds / FTimeInterval);
		}

		public int TimeInterval
		{
			get { return FTimeInterval; }
			set { FTimeInterval = value; }
		}

		public int HashAlgorithm
		{
			get { return FHashAlgorithm; }
			set { FHashAlgorithm = value; }
		}
	}
}
