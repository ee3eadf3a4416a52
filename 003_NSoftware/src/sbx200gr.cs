using System;
using System.IO;
using SBSymmetricCrypto;
using SBJWCrypto;

/// <summary>
/// Core of the Symmetriccrypto component (written from the readable twin ZalreNo.SymmetricCrypto.cs, which stands on
/// another framework): each operation builds one engine from the settings — JSON web encryption (TElJWEncryption) when
/// either encoding is compact (3) or JSON (4), the library's symmetric cipher (TElSymmetricCrypto) for a symmetric key,
/// ECIES (TElECIESCrypto) for an EC key — and frees it after the operation (EncryptInit/DecryptInit keep it until
/// Final). EncryptionAlgorithm may name the mode too ("AES256-GCM", "AES256 GCM"); it must agree with Mode when both are
/// set. Base64 (2) is handled by the engines; binary (1) and default (0) pass bytes as they are.
/// </summary>
[sbx200jc("SymmetricCrypto", 5382, "")]
public class sbx200gr : sbx200t
{
	const int EncodingDefault = 0;
	const int EncodingBinary = 1;
	const int EncodingBase64 = 2;
	const int EncodingCompact = 3;
	const int EncodingJSON = 4;
	const int ErrorInvalidParameter = 1048577;
	const int ErrorInvalidOperation = 1048578;
	const int ErrorFileNotFound = 42991618;
	const int ErrorJWDecryptionFailed = 42991619;
	const int AlgorithmUnknown = 32767;
	const int AlgorithmAES128 = 28677;
	const int AlgorithmAES192 = 28678;
	const int AlgorithmAES256 = 28679;
	const int AlgorithmClassStreamCipher = 2;

	protected nsoftware.SecureBlackbox.Symmetriccrypto owner;
	protected TElSymmetricCrypto crypto;
	protected SBECIESCrypto.TElECIESCrypto eciesCrypto;
	protected TElJWEncryption jwEncryption;
	protected TElJWKey jwKey;
	protected int encryptionAlgorithm;
	protected TSBSymmetricCryptoMode encryptionMode;
	protected string encryptionAlgorithmName;
	protected int inputEncoding;
	protected int outputEncoding;
	protected int hashAlgorithm;
	protected int macAlgorithm;
	protected byte[] associatedData;
	protected TSBSymmetricCryptoMode mode;
	protected TSBSymmetricCipherPadding padding;
	protected byte[] nonce;
	protected int tagSize;
	protected int payloadSize;
	protected sbx200bf key;

	public sbx200gr(object A_0, object A_1) : base(A_0, A_1)
	{
		owner = A_0 as nsoftware.SecureBlackbox.Symmetriccrypto;
		encryptionAlgorithmName = "AES256";
		inputEncoding = EncodingDefault;
		outputEncoding = EncodingDefault;
		hashAlgorithm = AlgorithmUnknown;
		macAlgorithm = AlgorithmUnknown;
		associatedData = SBUtils.__Global.EmptyArray();
		mode = TSBSymmetricCryptoMode.cmDefault;
		padding = TSBSymmetricCipherPadding.cpPKCS5;
		nonce = SBUtils.__Global.EmptyArray();
		tagSize = 16;
		payloadSize = 0;
		key = null;
	}

	public override void cj()
	{
		DoneProvider();
		Free(ref key);
		base.cj();
	}

	static void Free<T>(ref T value) where T : class
	{
		object o = value;
		sbx200jo.a(ref o);
		value = null;
	}

	static void Fail(string text)
	{
		sbx200jo.b(ErrorInvalidOperation, text);
	}

	bool JsonEncoding(int encoding)
	{
		return encoding == EncodingCompact || encoding == EncodingJSON;
	}

	/// <summary>Algorithm (and a mode given with it) from EncryptionAlgorithm.</summary>
	protected void UpdateAlgorithmAndMode()
	{
		string name = encryptionAlgorithmName ?? "";
		string modeName = "";
		int p = name.IndexOf(' ');
		if (p < 0)
			p = name.IndexOf('-');
		if (p >= 0)
		{
			modeName = name.Substring(p + 1);
			name = name.Substring(0, p);
		}
		encryptionAlgorithm = sbx200kj.g(name);
		encryptionMode = modeName.Length > 0 ? sbx200kj.f(modeName) : TSBSymmetricCryptoMode.cmDefault;
	}

	void DoProgress(object sender, long total, long current, ref bool cancel)
	{
		if (owner == null)
			return;
		bool[] cell = new bool[] { cancel };
		owner.FireProgress(total, current, cell);
		cancel = cell[0];
	}

	/// <summary>Builds the engine of the current settings (see the class remarks); any earlier one is freed first.</summary>
	protected void InitializeProvider()
	{
		DoneProvider();
		UpdateAlgorithmAndMode();
		if (encryptionAlgorithm == AlgorithmUnknown)
			Fail("Unsupported key algorithm");
		if (mode != TSBSymmetricCryptoMode.cmDefault && encryptionMode != TSBSymmetricCryptoMode.cmDefault && mode != encryptionMode)
			Fail("The mode in the encryption algorithm differs from that specified in the property");
		if (encryptionMode == TSBSymmetricCryptoMode.cmDefault)
			encryptionMode = mode;
		if (key == null || key.NativeKey == null)
			Fail("No key provided");
		SBCustomCrypto.TElKeyMaterial material = key.NativeKey;
		if (!(material is TElSymmetricKeyMaterial) && !(material is SBPublicKeyCrypto.TElECKeyMaterial))
			Fail("Invalid key type");
		int aadLength = associatedData != null ? associatedData.Length : 0;
		if (JsonEncoding(inputEncoding) || JsonEncoding(outputEncoding))
		{
			if (material is SBPublicKeyCrypto.TElECKeyMaterial)
				Fail("Unsupported key type");
			bool cbc = encryptionMode == TSBSymmetricCryptoMode.cmCBC || encryptionMode == TSBSymmetricCryptoMode.cmDefault;
			bool gcm = encryptionMode == TSBSymmetricCryptoMode.cmGCM;
			TSBJWEncAlgorithm enc;
			if (encryptionAlgorithm == AlgorithmAES128 && (cbc || gcm))
				enc = gcm ? TSBJWEncAlgorithm.jwealA128GCM : TSBJWEncAlgorithm.jwealA128CBC_HS256;
			else if (encryptionAlgorithm == AlgorithmAES192 && (cbc || gcm))
				enc = gcm ? TSBJWEncAlgorithm.jwealA192GCM : TSBJWEncAlgorithm.jwealA192CBC_HS384;
			else if (encryptionAlgorithm == AlgorithmAES256 && (cbc || gcm))
				enc = gcm ? TSBJWEncAlgorithm.jwealA256GCM : TSBJWEncAlgorithm.jwealA256CBC_HS512;
			else
			{
				Fail("Unsupported encryption algorithm");
				return;
			}
			jwEncryption = new TElJWEncryption();
			jwEncryption.EncAlgorithm = enc;
			jwKey = new TElJWKey(jwEncryption);
			jwKey.LoadFromKeyMaterial(material);
			jwKey.KeyUse = TSBJWKeyUse.jwuseEncryption;
		}
		else if (material is TElSymmetricKeyMaterial)
		{
			// only GCM and CCM authenticate associated data
			if (aadLength > 0 && encryptionMode != TSBSymmetricCryptoMode.cmGCM && encryptionMode != TSBSymmetricCryptoMode.cmCCM)
				Fail("Unsupported mode for not empty associated data");
			crypto = new TElSymmetricCrypto(encryptionAlgorithm, macAlgorithm, encryptionMode, (SBCryptoProv.TElCustomCryptoProvider)null);
			crypto.OnProgress += DoProgress;
			crypto.KeyMaterial = (TElSymmetricKeyMaterial)material;
			crypto.Padding = padding;
			crypto.Nonce = nonce;
			crypto.TagSize = tagSize;
			crypto.PayloadSize = payloadSize;
			if (inputEncoding == EncodingBase64)
				crypto.InputEncoding = TSBSymmetricCryptoEncoding.skeBase64;
			if (outputEncoding == EncodingBase64)
				crypto.OutputEncoding = TSBSymmetricCryptoEncoding.skeBase64;
		}
		else
		{
			if (aadLength > 0)
				Fail("Unsupported key type for not empty associated data");
			eciesCrypto = new SBECIESCrypto.TElECIESCrypto(encryptionAlgorithm, hashAlgorithm, macAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
			eciesCrypto.OnProgress += DoProgress;
			eciesCrypto.KeyMaterial = (SBPublicKeyCrypto.TElECKeyMaterial)material;
			eciesCrypto.Padding = padding;
			if (inputEncoding == EncodingBase64)
				eciesCrypto.InputEncoding = TSBSymmetricCryptoEncoding.skeBase64;
			if (outputEncoding == EncodingBase64)
				eciesCrypto.OutputEncoding = TSBSymmetricCryptoEncoding.skeBase64;
		}
	}

	protected void DoneProvider()
	{
		Free(ref crypto);
		Free(ref eciesCrypto);
		Free(ref jwKey);
		Free(ref jwEncryption);
	}

	bool Aead()
	{
		return crypto != null && (crypto.Mode == TSBSymmetricCryptoMode.cmGCM || crypto.Mode == TSBSymmetricCryptoMode.cmCCM);
	}

	/// <summary>Starts a cipher pass: CCM is told the associated data length first; the associated data goes in before the payload.</summary>
	void StartCipher(bool encrypt)
	{
		int aadLength = associatedData != null ? associatedData.Length : 0;
		if (crypto.Mode == TSBSymmetricCryptoMode.cmCCM)
			crypto.AssociatedDataSize = aadLength;
		if (encrypt)
			crypto.InitializeEncryption();
		else
			crypto.InitializeDecryption();
		if (aadLength > 0)
		{
			byte[] none = new byte[1];
			int written = 1;
			if (encrypt)
				crypto.EncryptUpdate(associatedData, 0, aadLength, ref none, 0, ref written);
			else
				crypto.DecryptUpdate(associatedData, 0, aadLength, ref none, 0, ref written);
		}
		if (Aead())
			crypto.AssociatedData = false;
	}

	delegate void Step(byte[] input, int count, ref byte[] output, ref int written);

	static byte[] Run(Step step, byte[] input, int count)
	{
		byte[] output = SBUtils.__Global.EmptyArray();
		int written = 0;
		step(input, count, ref output, ref written);
		output = new byte[written];
		step(input, count, ref output, ref written);
		return SBUtils.__Global.CloneArray(output, 0, written);
	}

	byte[] UpdateBytes(bool encrypt, byte[] input)
	{
		int count = input != null ? input.Length : 0;
		if (crypto != null)
			return encrypt ? Run((byte[] i, int c, ref byte[] o, ref int w) => crypto.EncryptUpdate(i, 0, c, ref o, 0, ref w), input, count)
				: Run((byte[] i, int c, ref byte[] o, ref int w) => crypto.DecryptUpdate(i, 0, c, ref o, 0, ref w), input, count);
		return encrypt ? Run((byte[] i, int c, ref byte[] o, ref int w) => eciesCrypto.EncryptUpdate(i, 0, c, ref o, 0, ref w), input, count)
			: Run((byte[] i, int c, ref byte[] o, ref int w) => eciesCrypto.DecryptUpdate(i, 0, c, ref o, 0, ref w), input, count);
	}

	byte[] FinalBytes(bool encrypt)
	{
		if (crypto != null)
			return encrypt ? Run((byte[] i, int c, ref byte[] o, ref int w) => crypto.FinalizeEncryption(ref o, 0, ref w), null, 0)
				: Run((byte[] i, int c, ref byte[] o, ref int w) => crypto.FinalizeDecryption(ref o, 0, ref w), null, 0);
		return encrypt ? Run((byte[] i, int c, ref byte[] o, ref int w) => eciesCrypto.FinalizeEncryption(ref o, 0, ref w), null, 0)
			: Run((byte[] i, int c, ref byte[] o, ref int w) => eciesCrypto.FinalizeDecryption(ref o, 0, ref w), null, 0);
	}

	/// <summary>AEAD stream pass in 16 KiB chunks from the stream's position.</summary>
	void CipherStream(bool encrypt, Stream input, Stream output)
	{
		StartCipher(encrypt);
		byte[] buffer = new byte[16384];
		int read;
		while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
		{
			byte[] chunk = read == buffer.Length ? buffer : SBUtils.__Global.CloneArray(buffer, 0, read);
			byte[] result = UpdateBytes(encrypt, chunk);
			output.Write(result, 0, result.Length);
		}
		byte[] last = FinalBytes(encrypt);
		if (last.Length > 0)
			output.Write(last, 0, last.Length);
	}

	string JsonEncrypt(byte[] data)
	{
		jwEncryption.AddAuthData = associatedData;
		jwEncryption.Plaintext = SBUtils.__Global.CloneArray(data);
		return outputEncoding == EncodingCompact ? jwEncryption.EncryptToCompact(jwKey) : jwEncryption.EncryptToJSON(jwKey).Text;
	}

	byte[] JsonDecrypt(byte[] data)
	{
		if (jwEncryption.TryDecrypt(SBStrUtils.__Global.UTF8ToStr(data), jwKey))
			return jwEncryption.Plaintext;
		TSBJWDecryptionResult[] results = jwEncryption.Results;
		for (int i = 0; results != null && i < results.Length; i++)
		{
			if (results[i] != TSBJWDecryptionResult.jwdrSuccess)
				sbx200jo.b(ErrorJWDecryptionFailed, "Decryption failed: " + results[i].ToString());
		}
		sbx200jo.b(ErrorJWDecryptionFailed, "Decryption failed");
		return null;
	}

	void CheckEncodingsFor(bool encrypt)
	{
		if (encrypt && inputEncoding != EncodingDefault && inputEncoding != EncodingBinary)
			Fail("Unsupported input encoding");
		if (!encrypt && outputEncoding != EncodingDefault && outputEncoding != EncodingBinary)
			Fail("Unsupported output encoding");
	}

	// ---- operations ----

	public byte[] Encrypt(byte[] data)
	{
		CheckEncodingsFor(true);
		InitializeProvider();
		try
		{
			int count = data != null ? data.Length : 0;
			if (JsonEncoding(outputEncoding))
				return SBStrUtils.__Global.StrToUTF8(JsonEncrypt(data));
			if (Aead())
				return Run((byte[] i, int c, ref byte[] o, ref int w) => crypto.EncryptAEAD(associatedData, 0, associatedData.Length, i, 0, c, ref o, 0, ref w), data, count);
			if (crypto != null)
				return Run((byte[] i, int c, ref byte[] o, ref int w) => crypto.Encrypt(i, 0, c, ref o, 0, ref w), data, count);
			return Run((byte[] i, int c, ref byte[] o, ref int w) => eciesCrypto.Encrypt(i, 0, c, ref o, 0, ref w), data, count);
		}
		finally
		{
			DoneProvider();
		}
	}

	public byte[] Decrypt(byte[] data)
	{
		CheckEncodingsFor(false);
		InitializeProvider();
		try
		{
			int count = data != null ? data.Length : 0;
			if (JsonEncoding(inputEncoding))
				return JsonDecrypt(data);
			if (Aead())
				return Run((byte[] i, int c, ref byte[] o, ref int w) => crypto.DecryptAEAD(associatedData, 0, associatedData.Length, i, 0, c, ref o, 0, ref w), data, count);
			if (crypto != null)
				return Run((byte[] i, int c, ref byte[] o, ref int w) => crypto.Decrypt(i, 0, c, ref o, 0, ref w), data, count);
			return Run((byte[] i, int c, ref byte[] o, ref int w) => eciesCrypto.Decrypt(i, 0, c, ref o, 0, ref w), data, count);
		}
		finally
		{
			DoneProvider();
		}
	}

	public void EncryptStream(Stream input, Stream output)
	{
		CheckEncodingsFor(true);
		if (input == null)
			sbx200jo.b(ErrorInvalidParameter, "No input stream provided");
		if (output == null)
			sbx200jo.b(ErrorInvalidParameter, "No output stream provided");
		InitializeProvider();
		try
		{
			if (JsonEncoding(outputEncoding))
			{
				byte[] text = SBStrUtils.__Global.StrToUTF8(JsonEncrypt(SBStreams.__Global.StreamReadAllFromCurrentPosition(input)));
				output.Write(text, 0, text.Length);
			}
			else if (Aead())
				CipherStream(true, input, output);
			else if (crypto != null)
				crypto.Encrypt(input, output);
			else
				eciesCrypto.Encrypt(input, output);
		}
		finally
		{
			DoneProvider();
		}
	}

	public void DecryptStream(Stream input, Stream output)
	{
		CheckEncodingsFor(false);
		if (input == null)
			sbx200jo.b(ErrorInvalidParameter, "No input stream provided");
		if (output == null)
			sbx200jo.b(ErrorInvalidParameter, "No output stream provided");
		InitializeProvider();
		try
		{
			if (JsonEncoding(inputEncoding))
			{
				byte[] plain = JsonDecrypt(SBStreams.__Global.StreamReadAllFromCurrentPosition(input));
				output.Write(plain, 0, plain.Length);
			}
			else if (Aead())
				CipherStream(false, input, output);
			else if (crypto != null)
				crypto.Decrypt(input, output);
			else
				eciesCrypto.Decrypt(input, output);
		}
		finally
		{
			DoneProvider();
		}
	}

	void CheckFiles(string source, string destination)
	{
		if (SBStrUtils.__Global.StringIsEmpty(source))
			sbx200jo.b(ErrorInvalidParameter, "The source filename is empty");
		if (SBStrUtils.__Global.StringIsEmpty(destination))
			sbx200jo.b(ErrorInvalidParameter, "The destination filename is not set");
		if (!File.Exists(source))
			sbx200jo.b(ErrorFileNotFound, "The source file does not exist");
	}

	public void EncryptFile(string source, string destination)
	{
		CheckEncodingsFor(true);
		CheckFiles(source, destination);
		using (FileStream input = new FileStream(source, FileMode.Open, FileAccess.Read))
		using (FileStream output = new FileStream(destination, FileMode.Create, FileAccess.Write))
			EncryptStream(input, output);
	}

	public void DecryptFile(string source, string destination)
	{
		CheckEncodingsFor(false);
		CheckFiles(source, destination);
		using (FileStream input = new FileStream(source, FileMode.Open, FileAccess.Read))
		using (FileStream output = new FileStream(destination, FileMode.Create, FileAccess.Write))
			DecryptStream(input, output);
	}

	/// <summary>Starts a piecewise encryption (not for the JSON encodings); the engine stays until EncryptFinal.</summary>
	public void EncryptInit()
	{
		CheckEncodingsFor(true);
		if (JsonEncoding(outputEncoding))
			Fail("Partial encrypting is not yet implemented for JSON encoding");
		InitializeProvider();
		if (crypto != null)
			StartCipher(true);
		else
			eciesCrypto.InitializeEncryption();
	}

	public void DecryptInit()
	{
		CheckEncodingsFor(false);
		if (JsonEncoding(inputEncoding))
			Fail("Partial decrypting is not yet implemented for JSON encoding");
		InitializeProvider();
		if (crypto != null)
			StartCipher(false);
		else
			eciesCrypto.InitializeDecryption();
	}

	public byte[] EncryptUpdate(byte[] input)
	{
		if (crypto == null && eciesCrypto == null)
			Fail("Encryption is not initialized");
		return UpdateBytes(true, input);
	}

	public byte[] DecryptUpdate(byte[] input)
	{
		if (crypto == null && eciesCrypto == null)
			Fail("Decryption is not initialized");
		return UpdateBytes(false, input);
	}

	public byte[] EncryptFinal()
	{
		if (crypto == null && eciesCrypto == null)
			Fail("Encryption is not initialized");
		try
		{
			return FinalBytes(true);
		}
		finally
		{
			DoneProvider();
		}
	}

	public byte[] DecryptFinal()
	{
		if (crypto == null && eciesCrypto == null)
			Fail("Decryption is not initialized");
		try
		{
			return FinalBytes(false);
		}
		finally
		{
			DoneProvider();
		}
	}

	// ---- settings ----

	int AlgorithmProperty(byte[] property)
	{
		if (crypto == null && eciesCrypto == null)
			UpdateAlgorithmAndMode();
		int modeFlag;
		switch (encryptionMode == TSBSymmetricCryptoMode.cmDefault ? mode : encryptionMode)
		{
			case TSBSymmetricCryptoMode.cmECB: modeFlag = 1; break;
			case TSBSymmetricCryptoMode.cmCBC: modeFlag = 2; break;
			case TSBSymmetricCryptoMode.cmCFB8: modeFlag = 3; break;
			case TSBSymmetricCryptoMode.cmCTR: modeFlag = 4; break;
			case TSBSymmetricCryptoMode.cmCCM: modeFlag = 6; break;
			case TSBSymmetricCryptoMode.cmGCM: modeFlag = 7; break;
			default: modeFlag = 0; break;
		}
		return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(SBCryptoProvManager.__Global.DefaultCryptoProviderManager().DefaultCryptoProvider.GetAlgorithmProperty(encryptionAlgorithm, modeFlag, property), 0);
	}

	public int GetBlockSize() { return AlgorithmProperty(SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE); }
	public int GetKeySize() { return AlgorithmProperty(SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE); }

	public bool GetStreamCipher()
	{
		if (crypto == null && eciesCrypto == null)
			UpdateAlgorithmAndMode();
		return SBCryptoProvManager.__Global.DefaultCryptoProviderManager().GetAlgorithmClass(encryptionAlgorithm) == AlgorithmClassStreamCipher;
	}

	public int GetMode()
	{
		switch (mode)
		{
			case TSBSymmetricCryptoMode.cmECB: return 1;
			case TSBSymmetricCryptoMode.cmCBC: return 2;
			case TSBSymmetricCryptoMode.cmCTR: return 3;
			case TSBSymmetricCryptoMode.cmCFB8: return 4;
			case TSBSymmetricCryptoMode.cmGCM: return 5;
			case TSBSymmetricCryptoMode.cmCCM: return 6;
			default: return 0;
		}
	}

	public void SetMode(int value)
	{
		switch (value)
		{
			case 1: mode = TSBSymmetricCryptoMode.cmECB; break;
			case 2: mode = TSBSymmetricCryptoMode.cmCBC; break;
			case 3: mode = TSBSymmetricCryptoMode.cmCTR; break;
			case 4: mode = TSBSymmetricCryptoMode.cmCFB8; break;
			case 5: mode = TSBSymmetricCryptoMode.cmGCM; break;
			case 6: mode = TSBSymmetricCryptoMode.cmCCM; break;
			default: mode = TSBSymmetricCryptoMode.cmDefault; break;
		}
	}

	public int GetPadding()
	{
		return padding == TSBSymmetricCipherPadding.cpPKCS5 ? 1 : padding == TSBSymmetricCipherPadding.cpANSIX923 ? 2 : 0;
	}

	public void SetPadding(int value)
	{
		padding = value == 1 ? TSBSymmetricCipherPadding.cpPKCS5 : value == 2 ? TSBSymmetricCipherPadding.cpANSIX923 : TSBSymmetricCipherPadding.cpNone;
	}

	/// <summary>Keeps a copy of the key; null removes it.</summary>
	public void SetKey(sbx200bf value)
	{
		if (object.ReferenceEquals(value, key))
			return;
		Free(ref key);
		if (value != null)
		{
			key = new sbx200bf();
			key.j(value);
		}
	}

	// ---- the short names Symmetriccrypto calls ----

	public sbx200bf z() { return key; }
	public void a(sbx200bf value) { SetKey(value); }
	public byte[] p() { return associatedData; }
	public void a(byte[] value) { associatedData = value != null ? SBUtils.__Global.CloneArray(value) : SBUtils.__Global.EmptyArray(); }
	public int w() { return GetBlockSize(); }
	public string m() { return encryptionAlgorithmName; }
	public void a(string value) { encryptionAlgorithmName = value ?? ""; }
	public string n() { return hashAlgorithm == AlgorithmUnknown ? "" : sbx200kj.d(hashAlgorithm); }
	public void b(string value) { hashAlgorithm = SBStrUtils.__Global.StringIsEmpty(value) ? AlgorithmUnknown : sbx200kj.e(value); }
	public int j() { return inputEncoding; }
	public void a(int value) { inputEncoding = value; }
	public int x() { return GetKeySize(); }
	public string o() { return macAlgorithm == AlgorithmUnknown ? "" : sbx200kj.c(macAlgorithm); }
	public void c(string value) { macAlgorithm = SBStrUtils.__Global.StringIsEmpty(value) ? AlgorithmUnknown : sbx200kj.d(value); }
	public int r() { return GetMode(); }
	public void c(int value) { SetMode(value); }
	public byte[] t() { return nonce; }
	public void b(byte[] value) { nonce = value != null ? SBUtils.__Global.CloneArray(value) : SBUtils.__Global.EmptyArray(); }
	public int k() { return outputEncoding; }
	public void b(int value) { outputEncoding = value; }
	public int s() { return GetPadding(); }
	public void d(int value) { SetPadding(value); }
	public int v() { return payloadSize; }
	public void f(int value) { payloadSize = value; }
	public bool y() { return GetStreamCipher(); }
	public int u() { return tagSize; }
	public void e(int value) { tagSize = value; }
	public byte[] e(byte[] buffer) { return Decrypt(buffer); }
	public void b(string source, string destination) { DecryptFile(source, destination); }
	public byte[] am() { return DecryptFinal(); }
	public void al() { DecryptInit(); }
	public void d(Stream source, Stream destination) { DecryptStream(source, destination); }
	public byte[] f(byte[] buffer) { return DecryptUpdate(buffer); }
	public byte[] c(byte[] buffer) { return Encrypt(buffer); }
	public void a(string source, string destination) { EncryptFile(source, destination); }
	public byte[] aj() { return EncryptFinal(); }
	public void ai() { EncryptInit(); }
	public void c(Stream source, Stream destination) { EncryptStream(source, destination); }
	public byte[] d(byte[] buffer) { return EncryptUpdate(buffer); }
}
