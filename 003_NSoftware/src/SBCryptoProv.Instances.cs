/*
 * Computes a plain or keyed hash of a byte array, file or stream, or, when the output encoding is
 * 3 or 4, signs the data as a JWS with an HMAC key and the headers held in JsonSettings. The
 * one-shot calls Hash, HashFile and HashStream build the working objects with InitializeFunction
 * and drop them with ReleaseFunction in a finally block. Incremental hashing keeps those same
 * fields across calls. Reset builds them, Update, UpdateFile and UpdateStream feed data in, and
 * Finish returns the digest and releases them, so Reset must come first and again after each
 * Finish. A nested meta class acts as the factory and the registration handle.
 */
using System;

[sbx200jc("HashFunction", 5383, "")]
public class HashFunction : sbx200kg {
	/// <summary>
	/// Built by InitializeFunction for encodings other than 3 and 4. On the incremental path it is
	/// non-null only between Reset and Finish, and Update, Finish and SetOutputEncoding check for
	/// that.
	/// </summary>
	protected SBHashFunction.TElHashFunction hashFunction;
	protected SBHashFunction.TElHMACKeyMaterial hmacKey;
	/// <summary>
	/// The signature and signing key are built instead of hashFunction when outputEncoding is 3
	/// (compact output) or 4 (JSON output).
	/// </summary>
	protected SBJWCrypto.TElJWSignature signature;
	protected SBJWCrypto.TElJWKey signingKey;
	protected SBCryptoProv.TElCustomCryptoProvider cryptoProvider;
	/// <summary>
	/// Encoding 2 switches the hash output to Base64, and 3 and 4 switch to JWS signing.
	/// </summary>
	protected int outputEncoding;
	protected string algorithm;
	protected sbx200bf key;
	protected System.IO.Stream inputStream;
	protected JWSettings jsonSettings;
	protected sbx200bz ownerComponent;
	protected string tempPath;
	/// <summary>
	/// Rebuilds the working objects from the current algorithm, key, encoding and JSON settings. It
	/// releases any earlier ones first, so calling Reset again does not leave the previous objects
	/// in the fields.
	/// </summary>
	protected void InitializeFunction() {
		ReleaseFunction();
		int algorithmId;
		// A key selects the keyed lookup (sbx200kj.d) and no key selects the plain one
		// (sbx200kj.e); either returns 32767 for a name it cannot map. Only HMAC or symmetric key
		// material is accepted.
		if (key != null) {
			if (!(key.NativeKey is SBHashFunction.TElHMACKeyMaterial || key.NativeKey is SBSymmetricCrypto.TElSymmetricKeyMaterial)) {
				sbx200jo.b(1048578, "Invalid key type");
			}
			algorithmId = sbx200kj.d(algorithm);
		}
		else {
			algorithmId = sbx200kj.e(algorithm);
		}
		if (algorithmId == 32767) {
			sbx200jo.b(1048578, "Unsupported hash algorithm");
		}
		// Signing needs a key, and the algorithm id must be one of the three that map to HS256,
		// HS384 or HS512. Otherwise the new signature is released and nulled before the error is
		// reported.
		if (outputEncoding == 3 || outputEncoding == 4) {
			if (key == null) {
				sbx200jo.b(1048578, "No key provided");
			}
			signature = new SBJWCrypto.TElJWSignature();
			switch (algorithmId) {
				case 29443:
				signature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalHS256;
				break;
				case 29444:
				signature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalHS384;
				break;
				case 29445:
				signature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalHS512;
				break;
				default:
				object releasedSignature = signature;
				sbx200jo.a(ref releasedSignature);
				signature = (SBJWCrypto.TElJWSignature)releasedSignature;
				signature = null;
				sbx200jo.b(1048578, "Unsupported hash algorithm");
				break;
			}
			signingKey = new SBJWCrypto.TElJWKey(signature);
			// Symmetric key material loads directly. For HMAC material, its Key is assigned to a
			// temporary symmetric container, which is released in finally whether or not loading
			// succeeds.
			if (key.NativeKey is SBSymmetricCrypto.TElSymmetricKeyMaterial) {
				signingKey.LoadFromKeyMaterial(key.NativeKey);
			}
			else {
				SBSymmetricCrypto.TElSymmetricKeyMaterial keyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(cryptoProvider);
				try {
					keyMaterial.Key = key.Key;
					signingKey.LoadFromKeyMaterial(keyMaterial);
				}
				finally {
					object releasedMaterial = keyMaterial;
					sbx200jo.a(ref releasedMaterial);
					keyMaterial = (SBSymmetricCrypto.TElSymmetricKeyMaterial)releasedMaterial;
				}
			}
			signingKey.KeyUse = SBJWCrypto.TSBJWKeyUse.jwuseSignature;
			// Each header may be a single JSON object or an array. The parsed entity from
			// JsonSettings goes to the signature as is, and when JsonSettings holds none, no
			// header is set.
			if (jsonSettings.NativeProtectedHeader is SBJSON.TElJsonObject) {
				signature.ProtectedHeader = jsonSettings.NativeProtectedHeader as SBJSON.TElJsonObject;
			}
			else if (jsonSettings.NativeProtectedHeader is SBJSON.TElJsonArray) {
				signature.ProtectedHeaders = jsonSettings.NativeProtectedHeader as SBJSON.TElJsonArray;
			}
			if (jsonSettings.NativeUnprotectedHeader is SBJSON.TElJsonObject) {
				signature.UnprotectedHeader = jsonSettings.NativeUnprotectedHeader as SBJSON.TElJsonObject;
			}
			else if (jsonSettings.NativeUnprotectedHeader is SBJSON.TElJsonArray) {
				signature.UnprotectedHeaders = jsonSettings.NativeUnprotectedHeader as SBJSON.TElJsonArray;
			}
			signature.KeyHeaderParams = jsonSettings.KeyHeaderParams;
			signature.UnprotectedHeaderParams = jsonSettings.UnprotectedHeaderParams;
		}
		else {
			// Without JWS, a key gives an HMAC over hmacKey, which is kept in a field so
			// ReleaseFunction can drop it; no key gives an unkeyed hash.
			if (key != null) {
				hmacKey = new SBHashFunction.TElHMACKeyMaterial(cryptoProvider);
				hmacKey.Key = key.Key;
				hashFunction = new SBHashFunction.TElHashFunction(algorithmId, hmacKey);
			}
			else {
				hashFunction = new SBHashFunction.TElHashFunction(algorithmId, (SBCryptoProv.TElCustomCryptoProvider)null);
			}
			if (outputEncoding == 2) {
				hashFunction.OutputEncoding = SBHashFunction.TSBHashEncoding.heBase64;
			}
		}
	}
	/// <summary>
	/// Drops the working objects and nulls each field. This is what makes a null hashFunction or
	/// signature mean "not initialized" to Update, Finish and SetOutputEncoding.
	/// </summary>
	protected void ReleaseFunction() {
		object released;
		if (hmacKey != null) {
			released = hmacKey;
			sbx200jo.a(ref released);
			hmacKey = (SBHashFunction.TElHMACKeyMaterial)released;
			hmacKey = null;
		}
		if (hashFunction != null) {
			released = hashFunction;
			sbx200jo.a(ref released);
			hashFunction = (SBHashFunction.TElHashFunction)released;
			hashFunction = null;
		}
		if (signingKey != null) {
			released = signingKey;
			sbx200jo.a(ref released);
			signingKey = (SBJWCrypto.TElJWKey)released;
			signingKey = null;
		}
		if (signature != null) {
			released = signature;
			sbx200jo.a(ref released);
			signature = (SBJWCrypto.TElJWSignature)released;
			signature = null;
		}
	}
	public int GetOutputEncoding() {
		return outputEncoding;
	}
	public void SetOutputEncoding([sbx200jl("CryptoEncodingType")] int value) {
		// Changing the encoding between Reset and Finish is refused, because the working objects
		// were built for the old encoding.
		if (hashFunction != null || signature != null) {
			sbx200jo.b(1048579, "Cannot change encoding for initialized function");
		}
		// Rejects values whose bitwise complement is 0 to 4, that is -1 to -5. For -1 the
		// complement is 0, so it fails; for 3 it is -4, so it passes.
		int complement = ~value;
		if (complement >= 0 && complement <= 4) {
			sbx200jo.b(1048580, "Unsupported output encoding");
		}
		outputEncoding = value;
	}
	public string GetAlgorithm() {
		return algorithm;
	}
	public void SetAlgorithm(string value) {
		algorithm = value;
	}
	public sbx200bf GetKey() {
		return key;
	}
	public void SetKey(sbx200bf value) {
		// Setting the same instance does nothing. Otherwise the old key is released, then a new
		// sbx200bf is created and given value through j, so the field never holds the caller's own
		// object.
		if (!ReferenceEquals(value, key)) {
			if (key != null) {
				try {
					object released = key;
					sbx200jo.a(ref released);
					key = (sbx200bf)released;
				}
				finally {
					key = null;
				}
			}
			if (value != null) {
				key = new sbx200bf();
				key.j(value);
			}
		}
	}
	public System.IO.Stream GetInputStream() {
		return inputStream;
	}
	public void SetInputStream(System.IO.Stream value) {
		inputStream = value;
	}
	public JWSettings GetJsonSettings() {
		return jsonSettings;
	}
	public string GetTempPath() {
		return tempPath;
	}
	public void SetTempPath(string value) {
		tempPath = value;
	}
	/// <summary>
	/// Name-based property access handles TempPath through HashFunctionMeta's conversions and
	/// passes every other name to the base class.
	/// </summary>
	protected override string cb(string name) {
		if (SBStrUtils.__Global.StringEquals(name, "TempPath", true)) {
			return HashFunctionMeta.Instance.a(TempPath);
		}
		return base.cb(name);
	}
	protected override void cc(string name, string value) {
		if (SBStrUtils.__Global.StringEquals(name, "TempPath", true)) {
			TempPath = HashFunctionMeta.Instance.b(value);
		}
		else {
			base.cc(name, value);
		}
	}
	[sbx200ji]
	protected string TempPath {
		get {
			return GetTempPath();
		}
		set {
			SetTempPath(value);
		}
	}
	/// <summary>
	/// Defaults are SHA256, encoding 0, no key, no stream, an empty temp path, and a new JWSettings
	/// that cj later releases.
	/// </summary>
	public HashFunction(object owner, object context) : base(owner, context) {
		if (owner is sbx200bz) {
			ownerComponent = owner as sbx200bz;
		}
		hashFunction = null;
		hmacKey = null;
		signature = null;
		signingKey = null;
		cryptoProvider = null;
		outputEncoding = 0;
		algorithm = "SHA256";
		key = null;
		inputStream = null;
		jsonSettings = new JWSettings();
		tempPath = "";
		sbx200k8.a().j();
	}
	/// <summary>
	/// Teardown releases the working objects, then the key and the JSON settings, and only then the
	/// base class.
	/// </summary>
	public override void cj() {
		ReleaseFunction();
		object released = key;
		sbx200jo.a(ref released);
		key = (sbx200bf)released;
		released = jsonSettings;
		sbx200jo.a(ref released);
		jsonSettings = (JWSettings)released;
		base.cj();
	}
	public static void Register() {
		RegisterClass(HashFunctionMeta.Instance);
	}
	public static void Unregister() {
		UnregisterClass(HashFunctionMeta.Instance);
	}
	[sbx200jg("Hash")]
	public byte[] Hash(byte[] data) {
		// Any state left from an unfinished Reset is discarded here. ReleaseFunction runs in
		// finally even if hashing fails, so nothing remains for Update or Finish afterward.
		InitializeFunction();
		try {
			// In JWS modes the returned bytes are the UTF-8 form of the signed text: compact form
			// for 3, JSON form for 4.
			if (outputEncoding == 3 || outputEncoding == 4) {
				signature.Payload = data;
				string signed;
				if (outputEncoding == 3) {
					signed = signature.SignToCompact(signingKey);
				}
				else {
					signed = signature.SignToJSON(signingKey).Text;
				}
				return SBStrUtils.__Global.StrToUTF8(signed);
			}
			else {
				hashFunction.Update(data);
				return hashFunction.Finish();
			}
		}
		finally {
			ReleaseFunction();
		}
	}
	[sbx200jg("HashFile")]
	public byte[] HashFile(string fileName) {
		// The filename and the file's existence are checked before InitializeFunction, so these
		// failures leave the current state untouched.
		if (sbx200jo.y(fileName)) {
			sbx200jo.b(1048577, "The source filename is empty");
		}
		if (!(System.IO.File.Exists(fileName))) {
			sbx200jo.b(42991618, "The source file does not exist");
		}
		InitializeFunction();
		try {
			string signed;
			System.IO.Stream fileStream = sbx200ki.e(fileName);
			try {
				if (outputEncoding == 3 || outputEncoding == 4) {
					// JWS needs the whole payload at once, so the file is read fully into memory.
					// Plain hashing streams it instead.
					signature.Payload = SBStreams.__Global.StreamReadAllFromCurrentPosition(fileStream);
					if (outputEncoding == 3) {
						signed = signature.SignToCompact(signingKey);
					}
					else {
						signed = signature.SignToJSON(signingKey).Text;
					}
					return SBStrUtils.__Global.StrToUTF8(signed);
				}
				else {
					hashFunction.UpdateStream(fileStream, 0);
					return hashFunction.Finish();
				}
			}
			finally {
				// The file stream opened here is released in finally whether or not hashing
				// succeeds.
				object released = fileStream;
				sbx200jo.a(ref released);
				fileStream = (System.IO.Stream)released;
			}
		}
		finally {
			ReleaseFunction();
		}
	}
	[sbx200jg("HashStream")]
	public byte[] HashStream() {
		// Uses the caller's InputStream, read from its current position. Unlike HashFile, this
		// method does not release the stream.
		if (inputStream == null) {
			sbx200jo.b(1048578, "No input stream provided");
		}
		InitializeFunction();
		try {
			if (outputEncoding == 3 || outputEncoding == 4) {
				signature.Payload = SBStreams.__Global.StreamReadAllFromCurrentPosition(inputStream);
				string signed;
				if (outputEncoding == 3) {
					signed = signature.SignToCompact(signingKey);
				}
				else {
					signed = signature.SignToJSON(signingKey).Text;
				}
				return SBStrUtils.__Global.StrToUTF8(signed);
			}
			else {
				hashFunction.UpdateStream(inputStream, 0);
				return hashFunction.Finish();
			}
		}
		finally {
			ReleaseFunction();
		}
	}
	[sbx200jg("Reset")]
	public void Reset() {
		// Incremental mode supports only plain hashing; the JWS encodings work only through the
		// one-shot methods.
		if (outputEncoding == 3 || outputEncoding == 4) {
			sbx200jo.b(1048578, "Partial hashing is not yet implemented for JSON encoding");
		}
		InitializeFunction();
	}
	[sbx200jg("Update")]
	public void Update(byte[] data) {
		// Requires a prior Reset; after Finish or any one-shot call the field is null again.
		if (hashFunction == null) {
			sbx200jo.b(1048579, "The hash function is not initialized");
		}
		hashFunction.Update(data);
	}
	[sbx200jg("UpdateFile")]
	public void UpdateFile(string fileName) {
		if (hashFunction == null) {
			sbx200jo.b(1048579, "The hash function is not initialized");
		}
		if (sbx200jo.y(fileName)) {
			sbx200jo.b(1048577, "The source filename is empty");
		}
		if (!(System.IO.File.Exists(fileName))) {
			sbx200jo.b(42991618, "The source file does not exist");
		}
		// The file is fed into the running hash and its stream is released, while the hash stays
		// open for more updates.
		System.IO.Stream fileStream = sbx200ki.e(fileName);
		try {
			hashFunction.UpdateStream(fileStream, 0);
		}
		finally {
			object released = fileStream;
			sbx200jo.a(ref released);
			fileStream = (System.IO.Stream)released;
		}
	}
	[sbx200jg("UpdateStream")]
	public void UpdateStream() {
		if (hashFunction == null) {
			sbx200jo.b(1048579, "The hash function is not initialized");
		}
		if (inputStream == null) {
			sbx200jo.b(1048578, "No input stream provided");
		}
		// Reads inputStream from where it currently stands, and the stream is not released here.
		hashFunction.UpdateStream(inputStream, 0);
	}
	[sbx200jg("Finish")]
	public byte[] Finish() {
		if (hashFunction == null) {
			sbx200jo.b(1048579, "The hash function is not initialized");
		}
		// The digest is taken before the release because ReleaseFunction nulls hashFunction. A new
		// Reset is needed after this call.
		byte[] result = hashFunction.Finish();
		ReleaseFunction();
		return result;
	}
	[sbx200ji]
	[sbx200jl("CryptoEncodingType")]
	public int OutputEncoding {
		get {
			return GetOutputEncoding();
		}
		set {
			SetOutputEncoding(value);
		}
	}
	public string Algorithm {
		get {
			return GetAlgorithm();
		}
		set {
			SetAlgorithm(value);
		}
	}
	public sbx200bf Key {
		get {
			return GetKey();
		}
		set {
			SetKey(value);
		}
	}
	public System.IO.Stream InputStream {
		get {
			return GetInputStream();
		}
		set {
			SetInputStream(value);
		}
	}
	public JWSettings JsonSettings {
		get {
			return GetJsonSettings();
		}
	}
	public override sbx200t.lj cd() {
		return HashFunctionMeta.Instance;
	}
	public static void RegisterClass(sbx200t.lj metaClass) {
		sbx200t.b(metaClass);
	}
	public static void UnregisterClass(sbx200t.lj metaClass) {
		sbx200t.a(metaClass);
	}
	/// <summary>
	/// Singleton metadata: ce reports the type, cf builds an instance from owner and context, and
	/// cg and ch register or unregister through HashFunction.
	/// </summary>
	public class HashFunctionMeta : sbx200kg.li {
		public static readonly HashFunctionMeta Instance;
		protected HashFunctionMeta() : base() {
		}
		static HashFunctionMeta() {
			Instance = new HashFunctionMeta();
		}
		public override Type ce() {
			return typeof(HashFunction);
		}
		public override object cf(object owner, object context) {
			return new HashFunction(owner, context);
		}
		public override void cg() {
			HashFunction.RegisterClass(this);
		}
		public override void ch() {
			HashFunction.UnregisterClass(this);
		}
	}
}
