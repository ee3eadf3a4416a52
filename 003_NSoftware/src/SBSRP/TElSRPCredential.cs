/*
 * Holds one SRP record: username, group prime, generator, salt and verifier. The Generate
 * overloads pick or take a group, make a fresh 20-byte random salt and compute the verifier from
 * username and password, and the password is not kept. Load reads the record from Save's
 * tab-separated base64 line or from separate parts, and both Load forms reject a salt, prime or
 * verifier that is too short.
 */
using SBBaseClasses;
using SBRandom;
using SBStrUtils;
using SBUtils;
using SBSRP;
using SBEncoding;
using static SBUtils.__Global;
using static SBRandom.__Global;
using static SBStrUtils.__Global;
using static SBEncoding.__Global;
using static SBSRP.__Global;

namespace SBSRP
{
	public class TElSRPCredential : TSBDisposableBase
	{
	
	protected string FUsername;
	protected byte[] FPrime;
	protected byte[] FGenerator;
	protected byte[] FSalt;
	protected byte[] FVerifier;
	
	/// <summary>
	/// Replaces the salt on every call, so regenerating with the same password gives a new
	/// verifier; FPrime and FGenerator must already be set.
	/// </summary>
	protected void GenerateVerifier(string Username, string Password)
	{
		SetLength(ref FSalt, 20);
		SBRndGenerate(FSalt, 0, FSalt == null ? 0 : FSalt.Length);
		FVerifier = SrpGenerateVerifier(Username, Password, FPrime, FGenerator, FSalt);
	}

	
	/// <summary>
	/// Fields start as empty arrays so none is null before Generate or Load.
	/// </summary>
	public TElSRPCredential() : base()
	{
		FUsername = "";
		FPrime = EmptyArray();
		FGenerator = EmptyArray();
		FSalt = EmptyArray();
		FVerifier = EmptyArray();
	}

	public override void Destroy()
	{
		ReleaseArray(ref FPrime);
		ReleaseArray(ref FGenerator);
		ReleaseArray(ref FSalt);
		ReleaseArray(ref FVerifier);
		base.Destroy();
	}
	
	/// <summary>
	/// The enum picks a built-in prime with generator 2 up to 2048 bits, 5 from 3072 to 6144 bits
	/// and 19 at 8192 bits. A value not listed keeps the current prime and generator but still sets
	/// a new salt and verifier.
	/// </summary>
	public void Generate(string Username, string Password, TSBSRPCredentialPrimeLen PrimeLen)
	{
switch (PrimeLen)
		{
			case TSBSRPCredentialPrimeLen.srppl1024:
			{
				FPrime = CloneArray(TSRPPrimes_1024, 0, TSRPPrimes_1024 == null ? 0 : TSRPPrimes_1024.Length);
				FGenerator = GetByteArrayFromByte(2);
				break;
			}
			case TSBSRPCredentialPrimeLen.srpp1536:
			{
				FPrime = CloneArray(TSRPPrimes_1536, 0, TSRPPrimes_1536 == null ? 0 : TSRPPrimes_1536.Length);
				FGenerator = GetByteArrayFromByte(2);
				break;
			}
			case TSBSRPCredentialPrimeLen.srpp2048:
			{
				FPrime = CloneArray(TSRPPrimes_2048, 0, TSRPPrimes_2048 == null ? 0 : TSRPPrimes_2048.Length);
				FGenerator = GetByteArrayFromByte(2);
				break;
			}
			case TSBSRPCredentialPrimeLen.srpp3072:
			{
				FPrime = CloneArray(TSRPPrimes_3072, 0, TSRPPrimes_3072 == null ? 0 : TSRPPrimes_3072.Length);
				FGenerator = GetByteArrayFromByte(5);
				break;
			}
			case TSBSRPCredentialPrimeLen.srpp4096:
			{
				FPrime = CloneArray(TSRPPrimes_4096, 0, TSRPPrimes_4096 == null ? 0 : TSRPPrimes_4096.Length);
				FGenerator = GetByteArrayFromByte(5);
				break;
			}
			case TSBSRPCredentialPrimeLen.srpp6144:
			{
				FPrime = CloneArray(TSRPPrimes_6144, 0, TSRPPrimes_6144 == null ? 0 : TSRPPrimes_6144.Length);
				FGenerator = GetByteArrayFromByte(5);
				break;
			}
			case TSBSRPCredentialPrimeLen.srpp8192:
			{
				FPrime = CloneArray(TSRPPrimes_8192, 0, TSRPPrimes_8192 == null ? 0 : TSRPPrimes_8192.Length);
				FGenerator = GetByteArrayFromByte(19);
				break;
			}
		}
FUsername = Username;
		GenerateVerifier(Username, Password);
	}
	
	/// <summary>
	/// Unlike Load, this overload applies no length checks to the prime.
	/// </summary>
	public void Generate(string Username, string Password, byte[] Prime, byte[] Generator)
	{
		FUsername = Username;
		FPrime = CloneArray(Prime);
		FGenerator = CloneArray(Generator);
		GenerateVerifier(Username, Password);
	}
	
	/// <summary>
	/// Field order is username, salt, prime, generator, verifier, and fields past the fifth are
	/// ignored. If the length check fails, salt, prime, generator and verifier are already replaced
	/// while the username keeps its old value.
	/// </summary>
	public void Load(string Data)
	{
		string[] Fields = StringSplit(Data, '\t');
		if ((Fields == null ? 0 : Fields.Length) < 5)
			throw new EZalreNoError("Invalid SRP verifier");
		FSalt = Base64DecodeArray(Fields[1]);
		FPrime = Base64DecodeArray(Fields[2]);
		FGenerator = Base64DecodeArray(Fields[3]);
		FVerifier = Base64DecodeArray(Fields[4]);
		// 128 bytes is 1024 bits, so the 1024-bit group is the smallest prime accepted.
		if (((FSalt == null ? 0 : FSalt.Length) < 20) || ((FVerifier == null ? 0 : FVerifier.Length) < 128) || ((FPrime == null ? 0 : FPrime.Length) < 128))
			throw new EZalreNoError("SRP verifier is too short");
		FUsername = Fields[0];
	}
	
	public void Load(string Username, byte[] Salt, byte[] Prime, byte[] Generator, byte[] Verifier)
	{
		FSalt = CloneArray(Salt);
		FPrime = CloneArray(Prime);
		FGenerator = CloneArray(Generator);
		FVerifier = CloneArray(Verifier);
		if (((FSalt == null ? 0 : FSalt.Length) < 20) || ((FVerifier == null ? 0 : FVerifier.Length) < 128) || ((FPrime == null ? 0 : FPrime.Length) < 128))
			throw new EZalreNoError("SRP verifier is too short");
		FUsername = Username;
	}
	
	public string Save()
	{
		// Writes fields in the order Load(string) reads them back.
		string result = FUsername + "\t" + 
		Base64EncodeArray(FSalt, false) 
		+ "\t" + Base64EncodeArray(FPrime, false) + "\t" + Base64EncodeArray(FGenerator, false) 
		+ "\t" + Base64EncodeArray(FVerifier, false);
		return result;
	}
	
	public string Username { get {
		return FUsername;
	} }
	public byte[] Prime { get {
		return FPrime;
	} }
	/// <summary>
	/// Setting the generator leaves the salt and verifier as they were.
	/// </summary>
	public byte[] Generator 
        { 
            get 
            {
                return FGenerator;
            } 
            set
            {
                FGenerator = value;
            } 
        }

	public byte[] Salt { get {
		return FSalt;
	} }
	public byte[] Verifier { get {
		return FVerifier;
	} }

	}

}
