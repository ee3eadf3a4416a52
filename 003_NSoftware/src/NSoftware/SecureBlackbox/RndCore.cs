using System;
using System.Text;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The core of the Rnd component: a pseudorandom generator over the library's generator (SBRandom), seeded by
	/// the component's Seed* calls, with an alphabet for random strings. Errors are raised as the core exception
	/// (sbx200n), which the component turns into SecureBlackboxRndException. Settings, charset, sync root and the
	/// error an event handler raised are kept by the core base (sbx200t).
	/// </summary>
	public class RndCore : sbx200t, ICoreErrorSink
	{
		const int ErrorInvalidParameter = 0x100001;

		const string LowerChars = "abcdefghijklmnopqrstuvwxyz";
		const string UpperChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
		const string DigitChars = "0123456789";
		const string SpecialChars = "!\"#$%&'()*+,-./:;<=>?@[\\]^_`{|}~";

		string alphabet = "";

		public RndCore(IRndEventSink owner, object syncObj) : base(owner, syncObj)
		{
		}

		public string GetAlphabet()
		{
			return alphabet;
		}

		public void SetAlphabet(string value)
		{
			alphabet = value ?? "";
		}

		public object GetSyncRoot()
		{
			return ft();
		}

		public void SetSyncRoot(object value)
		{
			h(value);
		}

		public string GetCharset()
		{
			return ar();
		}

		/// <summary>Reads ("Name") or sets ("Name=Value") a configuration setting of the core.</summary>
		public string Config(string configurationString)
		{
			return ce(configurationString);
		}

		public void ReportError(sbx200n error)
		{
			a(error);
		}

		/// <summary>The error an event handler raised, as reported to the core (null when none).</summary>
		public Exception GetReportedError()
		{
			return fu();
		}

		public byte[] NextBytes(int len)
		{
			if (len < 0)
				throw new sbx200n(ErrorInvalidParameter, "Invalid length: " + len.ToString());
			byte[] result = new byte[len];
			SBRandom.__Global.SBRndGenerate(result, 0, len);
			return result;
		}

		public int NextInt()
		{
			byte[] b = NextBytes(4);
			return BitConverter.ToInt32(b, 0);
		}

		/// <summary>A password of len characters drawn from the chosen character classes.</summary>
		public string NextPass(bool lowercase, bool uppercase, bool digits, bool specials, int len)
		{
			StringBuilder chars = new StringBuilder();
			if (lowercase) chars.Append(LowerChars);
			if (uppercase) chars.Append(UpperChars);
			if (digits) chars.Append(DigitChars);
			if (specials) chars.Append(SpecialChars);
			if (chars.Length == 0)
				throw new sbx200n(ErrorInvalidParameter, "No character class chosen for the password");
			return RandomString(len, chars.ToString());
		}

		/// <summary>A string of len characters drawn from the Alphabet, which must be set.</summary>
		public string NextString(int len)
		{
			if (alphabet.Length == 0)
				throw new sbx200n(ErrorInvalidParameter, "The alphabet is empty");
			return RandomString(len, alphabet);
		}

		string RandomString(int len, string chars)
		{
			if (len < 0)
				throw new sbx200n(ErrorInvalidParameter, "Invalid length: " + len.ToString());
			return SBRandom.__Global.SBRndString(len, chars);
		}

		/// <summary>Reseeds the generator from the system time.</summary>
		public void Randomize()
		{
			SBRandom.__Global.SBRndSeedTime();
		}

		public void SeedBytes(byte[] value)
		{
			SBRandom.__Global.SBRndSeed(value);
		}

		public void SeedInt(int intValue)
		{
			SBRandom.__Global.SBRndSeed(BitConverter.GetBytes(intValue));
		}

		/// <summary>Seeds the generator from a string, taken as its Latin1 bytes.</summary>
		public void SeedString(string strValue)
		{
			SBRandom.__Global.SBRndSeed(Encoding.Latin1.GetBytes(strValue ?? ""));
		}

		public void SeedTime()
		{
			SBRandom.__Global.SBRndSeedTime();
		}
	}
}
