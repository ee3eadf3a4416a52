/*
 * Wraps a TElPGPReader to decrypt and verify PGP data taken from files, streams, strings or byte
 * arrays, and passes the reader's events on to an owner object. Every decrypt or verify entry
 * point calls PrepareReader first, then runs the reader, hands any exception to sbx200ki.a, and
 * cleans up in a finally block. PrepareReader reloads the reader's two keyrings from the
 * decrypting and verifying key lists and resets per-run state. During a run, output comes back
 * through reader callbacks: HandleOutputRequest gives the reader outputStream, destFile or a
 * temporary stream from CreateTemporaryStream. The passphrase callbacks share attempt counters
 * limited by passwordAttempts.
 */
using System;
using System.IO;
using SBPGP;
using SBPGPConstants;
using SBPGPKeys;
using SBPGPStreams;
using SBPGPUtils;
using SBStrUtils;
using SBStreams;

namespace secureblackbox
{
/// <summary>
/// Exposes the reader settings, key lists, results and operations below. One instance owns a
/// TElPGPReader, two keyrings and a temp file list, and the nested og class can build instances.
/// </summary>
[sbx200jc("PGPReader", 517, "")]
public class sbx200eq : sbx200kg
{
	#region Abstract Method Dispatcher
	/// <summary>
	/// Reads a named setting. The name is compared with each of the seven settings in turn, and the
	/// matching value is passed to a converter on the og singleton. Any other name falls through to
	/// base.cb. DestFile and ProcessFile read the fields directly rather than going through a
	/// property.
	/// </summary>
	protected override string cb(string name)
	{
		sbx200eq self = this;
		return 
			((SBStrUtils.__Global.StringEquals(name, "UseGreedyMemoryConsumption", true))?(((sbx200kg.li)sbx200eq.og.a).a(self.UseGreedyMemoryConsumption)):
				((SBStrUtils.__Global.StringEquals(name, "IgnoreDataPacketLengths", true))?(((sbx200kg.li)sbx200eq.og.a).a(self.IgnoreDataPacketLengths)):
					((SBStrUtils.__Global.StringEquals(name, "UndefInputLength", true))?(((sbx200kg.li)sbx200eq.og.a).a(self.UndefInputLength)):
						((SBStrUtils.__Global.StringEquals(name, "TempPath", true))?(((sbx200kg.li)sbx200eq.og.a).a(self.TempPath)):
							((SBStrUtils.__Global.StringEquals(name, "PasswordAttempts", true))?(((sbx200kg.li)sbx200eq.og.a).a(Convert.ToInt64(self.PasswordAttempts))):
								((SBStrUtils.__Global.StringEquals(name, "DestFile", true))?(((sbx200kg.li)sbx200eq.og.a).a(this.destFile)):
									((SBStrUtils.__Global.StringEquals(name, "ProcessFile", true))?(((sbx200kg.li)sbx200eq.og.a).a(this.processFile)):
										base.cb(name))))))));
	}
	
	/// <summary>
	/// Writes a named setting using the same chain of names as cb, converting the text through the
	/// og singleton. Most settings pass their current value as the second argument, while
	/// ProcessFile passes true. Unknown names go to base.cc. Writing ProcessFile here changes the
	/// processFile field that HandleOutputRequest checks after notifying the owner.
	/// </summary>
	protected override void cc(string name, string value)
	{
		sbx200eq self = this;
		if(SBStrUtils.__Global.StringEquals(name, "UseGreedyMemoryConsumption", true))
			self.UseGreedyMemoryConsumption = ((sbx200kg.li)sbx200eq.og.a).a(value, self.UseGreedyMemoryConsumption);
		else if(SBStrUtils.__Global.StringEquals(name, "IgnoreDataPacketLengths", true))
			self.IgnoreDataPacketLengths = ((sbx200kg.li)sbx200eq.og.a).a(value, self.IgnoreDataPacketLengths);
		else if(SBStrUtils.__Global.StringEquals(name, "UndefInputLength", true))
			self.UndefInputLength = ((sbx200kg.li)sbx200eq.og.a).a(value, self.UndefInputLength);
		else if(SBStrUtils.__Global.StringEquals(name, "TempPath", true))
			self.TempPath = sbx200eq.og.a.b(value);
		else if(SBStrUtils.__Global.StringEquals(name, "PasswordAttempts", true))
			self.PasswordAttempts = System.Convert.ToInt32(((sbx200kg.li)sbx200eq.og.a).a(value, self.PasswordAttempts));
		else if(SBStrUtils.__Global.StringEquals(name, "DestFile", true))
			this.destFile = sbx200eq.og.a.b(value);
		else if(SBStrUtils.__Global.StringEquals(name, "ProcessFile", true))
			this.processFile = ((sbx200kg.li)sbx200eq.og.a).a(value, true);
		else
			base.cc(name, value);
	}
	
	#endregion
	#region Properties Dispatchers, Getters, and Setters
	/// <summary>
	/// The protected properties below forward to the public getter and setter methods further down,
	/// which keep the value either in a field or directly on the reader.
	/// </summary>
	[sbx200ji]
	protected bool UseGreedyMemoryConsumption
	{
		get {
			sbx200eq self = this;
			return self.t();
		}
		
		set {
			sbx200eq self = this;
			self.a(value);
		}
		
	}
	
	[sbx200ji]
	protected bool IgnoreDataPacketLengths
	{
		get {
			sbx200eq self = this;
			return self.u();
		}
		
		set {
			sbx200eq self = this;
			self.b(value);
		}
		
	}
	
	[sbx200ji]
	protected bool UndefInputLength
	{
		get {
			sbx200eq self = this;
			return self.v();
		}
		
		set {
			sbx200eq self = this;
			self.c(value);
		}
		
	}
	
	/// <summary>
	/// The setter resolves to c(string), which stores tempPath; c(bool) is a separate overload used
	/// by UndefInputLength.
	/// </summary>
	[sbx200ji]
	protected string TempPath
	{
		get {
			sbx200eq self = this;
			return self.w();
		}
		
		set {
			sbx200eq self = this;
			self.c(value);
		}
		
	}
	
	/// <summary>
	/// Zero means no limit on passphrase prompts; HandleKeyPassphrase shows how the count is spent.
	/// </summary>
	[sbx200ji]
	protected int PasswordAttempts
	{
		get {
			sbx200eq self = this;
			return self.x();
		}
		
		set {
			sbx200eq self = this;
			self.a(value);
		}
		
	}
	
	/// <summary>
	/// Returns null after null has been assigned. Keys assigned here only reach the reader's
	/// keyring at the next PrepareReader call.
	/// </summary>
	public sbx200eo DecryptingKeys
	{
		get {
			sbx200eq self = this;
			return self.j();
		}
		
		set {
			sbx200eq self = this;
			self.a(value);
		}
		
	}
	
	public sbx200eo VerifyingKeys
	{
		get {
			sbx200eq self = this;
			return self.k();
		}
		
		set {
			sbx200eq self = this;
			self.b(value);
		}
		
	}
	
	public string KeyPassphrase
	{
		get {
			sbx200eq self = this;
			return self.m();
		}
		
		set {
			sbx200eq self = this;
			self.a(value);
		}
		
	}
	
	public string Passphrase
	{
		get {
			sbx200eq self = this;
			return self.n();
		}
		
		set {
			sbx200eq self = this;
			self.b(value);
		}
		
	}
	
	public long ProcessedLength
	{
		get {
			sbx200eq self = this;
			return self.o();
		}
		
	}
	
	public bool Armored
	{
		get {
			sbx200eq self = this;
			return self.p();
		}
		
	}
	
	public bool Compressed
	{
		get {
			sbx200eq self = this;
			return self.r();
		}
		
	}
	
	public sbx200er Signatures
	{
		get {
			sbx200eq self = this;
			return self.s();
		}
		
	}
	
	public sbx200ab ExternalCrypto
	{
		get {
			sbx200eq self = this;
			return self.y();
		}
		
	}
	
	public string Profile
	{
		get {
			sbx200eq self = this;
			return self.aa();
		}
		
		set {
			sbx200eq self = this;
			self.d(value);
		}
		
	}
	
	#endregion
	#region Unit Class
	#region Constructor & Destructor
	/// <summary>
	/// The factory singleton is created in the static constructor. cf builds a new instance for an
	/// owner and parameter, ce reports the created type, and cg and ch forward to the static b and
	/// a methods of the outer class.
	/// </summary>
	public class og : sbx200kg.li
	{
		public static readonly sbx200eq.og a;

		protected og()
		{
		}
		
		public override System.Type ce()
		{
			return typeof(sbx200eq);
		}
		
		static og()
		{
			sbx200eq.og.a = new sbx200eq.og();
		}
		
		public override object cf(object owner, object parameter)
		{
			return new sbx200eq(owner, parameter);
		}
		
		public override void cg()
		{
			sbx200eq.b(this);
		}
		
		public override void ch()
		{
			sbx200eq.a(this);
		}
		
	}
	
	#endregion
	#region Static Methods
	public override sbx200t.lj cd()
	{
		return sbx200eq.og.a;
	}
	
	/// <summary>
	/// e and c pass the og singleton to b and a, which forward it unchanged to sbx200t.
	/// </summary>
	public static void e()
	{
		sbx200eq.b((sbx200t.lj)sbx200eq.og.a);
	}
	
	public static void c()
	{
		sbx200eq.a((sbx200t.lj)sbx200eq.og.a);
	}
	
	public static void b(sbx200t.lj unit)
	{
		sbx200t.b(unit);
	}
	
	public static void a(sbx200t.lj unit)
	{
		sbx200t.a(unit);
	}
	
	#endregion
	#endregion
	#region Events declaration
	/// <summary>
	/// Each event accessor below combines or removes a delegate on its own field. Delegate.Combine
	/// on a null field yields just the added handler, and removing a handler that is not present
	/// leaves the field unchanged.
	/// </summary>
	[sbx200jj("EncryptionInfo")]
	public event sbx200q0 OnEncryptionInfo
	{
		add {
			this.encryptionInfoHandler = (sbx200q0)System.Delegate.Combine(this.encryptionInfoHandler, value);
		}
		
		remove {
			this.encryptionInfoHandler = (sbx200q0)System.Delegate.Remove(this.encryptionInfoHandler, value);
		}
		
	}
	
	[sbx200jj("FileExtractionStart")]
	public event sbx200q1 OnFileExtractionStart
	{
		add {
			this.fileExtractionStartHandler = (sbx200q1)System.Delegate.Combine(this.fileExtractionStartHandler, value);
		}
		
		remove {
			this.fileExtractionStartHandler = (sbx200q1)System.Delegate.Remove(this.fileExtractionStartHandler, value);
		}
		
	}
	
	[sbx200jj("KeyPassphraseNeeded")]
	public event sbx200qy OnKeyPassphraseNeeded
	{
		add {
			this.keyPassphraseNeededHandler = (sbx200qy)System.Delegate.Combine(this.keyPassphraseNeededHandler, value);
		}
		
		remove {
			this.keyPassphraseNeededHandler = (sbx200qy)System.Delegate.Remove(this.keyPassphraseNeededHandler, value);
		}
		
	}
	
	[sbx200jj("PassphraseNeeded")]
	public event sbx200q2 OnPassphraseNeeded
	{
		add {
			this.passphraseNeededHandler = (sbx200q2)System.Delegate.Combine(this.passphraseNeededHandler, value);
		}
		
		remove {
			this.passphraseNeededHandler = (sbx200q2)System.Delegate.Remove(this.passphraseNeededHandler, value);
		}
		
	}
	
	[sbx200jj("Progress")]
	public event sbx200qz OnProgress
	{
		add {
			this.progressHandler = (sbx200qz)System.Delegate.Combine(this.progressHandler, value);
		}
		
		remove {
			this.progressHandler = (sbx200qz)System.Delegate.Remove(this.progressHandler, value);
		}
		
	}
	
	[sbx200jj("Signed")]
	public event sbx200q3 OnSigned
	{
		add {
			this.signedHandler = (sbx200q3)System.Delegate.Combine(this.signedHandler, value);
		}
		
		remove {
			this.signedHandler = (sbx200q3)System.Delegate.Remove(this.signedHandler, value);
		}
		
	}
	
	[sbx200jj("MultipleFilesFound")]
	public event sbx200q4 OnMultipleFilesFound
	{
		add {
			this.multipleFilesFoundHandler = (sbx200q4)System.Delegate.Combine(this.multipleFilesFoundHandler, value);
		}
		
		remove {
			this.multipleFilesFoundHandler = (sbx200q4)System.Delegate.Remove(this.multipleFilesFoundHandler, value);
		}
		
	}
	
	#endregion
	#region Member Fields
	protected sbx200q0 encryptionInfoHandler;
	protected sbx200q1 fileExtractionStartHandler;
	protected sbx200qy keyPassphraseNeededHandler;
	protected sbx200q2 passphraseNeededHandler;
	protected sbx200qz progressHandler;
	protected sbx200q3 signedHandler;
	protected sbx200q4 multipleFilesFoundHandler;
	protected sbx200ep owner;
	protected TElPGPReader reader;
	protected sbx200ab externalCrypto;
	protected sbx200eo decryptingKeys;
	/// <summary>
	/// Points at decryptingKeys while keys are set and becomes null once null is assigned, so the
	/// getter can tell no keys apart from an empty list.
	/// </summary>
	protected sbx200eo currentDecryptingKeys;
	protected sbx200eo verifyingKeys;
	protected sbx200eo currentVerifyingKeys;
	protected TElPGPKeyring decryptingKeyring;
	protected TElPGPKeyring verifyingKeyring;
	protected sbx200er signatures;
	protected string tempPath;
	protected int passwordAttempts;
	/// <summary>
	/// Key ID of the last key whose passphrase was requested; when a different key ID arrives,
	/// keyPassphraseAttemptsLeft is reset.
	/// </summary>
	protected string lastKeyID;
	protected int keyPassphraseAttemptsLeft;
	/// <summary>
	/// Remaining symmetric passphrase prompts for the current operation; PrepareReader resets it
	/// from passwordAttempts.
	/// </summary>
	protected int passphraseAttemptsLeft;
	protected string profile;
	/// <summary>
	/// True for string and byte array operations and false for file and stream operations; it
	/// decides whether CreateTemporaryStream uses memory or a file.
	/// </summary>
	protected bool useMemoryTempStreams;
	/// <summary>
	/// Paths of the temp files created during a run, which DeleteTempFiles removes.
	/// </summary>
	protected SBStringList.TElStringList tempFiles;
	protected string destFile;
	/// <summary>
	/// The caller's output stream for stream, string and byte operations; each of those sets it
	/// back to null in its finally block.
	/// </summary>
	protected Stream outputStream;
	protected bool processFile;
	protected bool armored;
	#endregion
	#region Private Methods
	/// <summary>
	/// Must run before each reader call, because it rebuilds both keyrings from the current key
	/// lists and resets per-run state. Both loops visit indexes 0 to Count - 1: last is raised by
	/// one so the do-while stops after the final index. An empty list skips its loop entirely.
	/// </summary>
	protected void PrepareReader()
	{
		sbx200eq self = this;
		this.lastKeyID = "";
		this.passphraseAttemptsLeft = this.passwordAttempts;
		this.decryptingKeyring.Clear();
		this.verifyingKeyring.Clear();
		int index;
		int last = this.decryptingKeys.Count - 1;
		index = 0;
		if(index <= last)
		{
			last++;
			do
			{
				// A secret subkey is added through its Supkey, the parent key, so the keyring
				// holds primary keys. Entries that are neither kind are skipped.
				if(this.decryptingKeys[index].NativeSecretKey is SBPGPKeys.TElPGPSecretKey)
					this.decryptingKeyring.AddSecretKey(this.decryptingKeys[index].NativeSecretKey as SBPGPKeys.TElPGPSecretKey);
				else if(this.decryptingKeys[index].NativeSecretKey is SBPGPKeys.TElPGPSecretSubkey)
					this.decryptingKeyring.AddSecretKey((this.decryptingKeys[index].NativeSecretKey as SBPGPKeys.TElPGPSecretSubkey).Supkey);
				index++;
			} while(index != last);
		}
		last = this.verifyingKeys.Count - 1;
		index = 0;
		if(index <= last)
		{
			last++;
			do
			{
				// For verification, a public key or a public subkey's parent is taken first. A
				// secret key is only used when the public slot holds neither kind.
				if(this.verifyingKeys[index].NativePublicKey is SBPGPKeys.TElPGPPublicKey)
					this.verifyingKeyring.AddPublicKey(this.verifyingKeys[index].NativePublicKey as SBPGPKeys.TElPGPPublicKey);
				else if(this.verifyingKeys[index].NativePublicKey is SBPGPKeys.TElPGPPublicSubkey)
					this.verifyingKeyring.AddPublicKey((this.verifyingKeys[index].NativePublicKey as SBPGPKeys.TElPGPPublicSubkey).Supkey);
				else if(this.verifyingKeys[index].NativeSecretKey is SBPGPKeys.TElPGPSecretKey)
					this.verifyingKeyring.AddSecretKey(this.verifyingKeys[index].NativeSecretKey as SBPGPKeys.TElPGPSecretKey);
				else if(this.verifyingKeys[index].NativeSecretKey is SBPGPKeys.TElPGPSecretSubkey)
					this.verifyingKeyring.AddSecretKey((this.verifyingKeys[index].NativeSecretKey as SBPGPKeys.TElPGPSecretSubkey).Supkey);
				index++;
			} while(index != last);
		}
		// Cleared here so that a destination from an earlier run is not reused; this is why
		// DecryptAndVerifyFile sets destFile after this call.
		this.destFile = "";
		this.armored = false;
		self.a(0, "PGPReader.AfterPrepareReader.PGPReader", this.reader);
	}
	
	/// <summary>
	/// Passes each recorded path to sbx200jo.l and then empties the list; with no entries, only the
	/// Clear runs.
	/// </summary>
	protected void DeleteTempFiles()
	{
		int index;
		int last = this.tempFiles.Count - 1;
		index = 0;
		if(index <= last)
		{
			last++;
			do
			{
				sbx200jo.l(this.tempFiles[index]);
				index++;
			} while(index != last);
		}
		this.tempFiles.Clear();
	}
	
	/// <summary>
	/// Rebuilds the Signatures list from the reader's report. validities is indexed in step with
	/// signatureList, so it must be at least as long. A null list leaves Signatures empty.
	/// </summary>
	protected void HandleSignatures(object sender, SBPGPKeys.TElPGPSignature[] signatureList, TSBPGPSignatureValidity[] validities)
	{
		// host: onSignatures
		this.signatures.Clear();
		if(signatureList != null)
		for(int index = 0; index < signatureList.Length; index++)
		{
			sbx200ii signature = new sbx200ii();
			try
			{
				signature.a(signatureList[index]);
				signature.eej = sbx200qx.a(validities[index]);
			}
			catch(System.Exception)
			{
				object temp = signature;
				sbx200jo.a(ref temp);
				signature = (sbx200ii) temp;
				throw;
			}
			this.signatures.d(signature);
		}
	}
	
	
	/// <summary>
	/// Only records that armor was seen; PrepareReader resets the flag for the next run.
	/// </summary>
	protected void HandleArmored(object sender, string boundary, SBStringList.TElStringList headers)
	{
		this.armored = true;
	}
	
	/// <summary>
	/// Does nothing without an owner. Key IDs are joined with ';' in order: two IDs A and B give
	/// "A;B", and null or empty keyIDs give "".
	/// </summary>
	protected void HandleEncrypted(object sender, byte[][] keyIDs, bool isSymmetric, bool isPasswordBased)
	{
		// host: onEncrypted
		if (this.owner != null)
		{
			string keyIDStr, keyIDList;
			int index, count;
			if(keyIDs != null)
				count = keyIDs.Length;
			else
				count = 0;
			if(count > 0)
			{
				keyIDList = SBPGPUtils.__Global.KeyID2Str((keyIDs[0]), true);
				int last = count - 1;
				index = 1;
				if(index <= last)
				{
					last++;
					do
					{
						keyIDStr = SBPGPUtils.__Global.KeyID2Str((keyIDs[index]), true);
						keyIDList = keyIDList + ";" + keyIDStr;
						index += 1;
					} while(index != last);
				}
			}
			else
				keyIDList = "";
			this.owner.FireEncryptionInfo(keyIDList, isSymmetric, isPasswordBased);
		}
	}
	
	
	protected void HandleFileExtractionStart(object sender, string fileName, DateTime timeStamp)
	{
		// host: owneronFileExtractionStart
		
	}
	
	/// <summary>
	/// Asks the owner for a secret key passphrase, with a budget per key. With passwordAttempts 3,
	/// the first request for key K resets the budget to 3, and each prompt lowers it to 2, 1 and
	/// then 0. A fourth request for K therefore gets cancel = true without a prompt. A request for
	/// another key restarts the count. With passwordAttempts 0 the first test always passes, so
	/// prompts never run out. A negative limit cancels at once.
	/// </summary>
	protected void HandleKeyPassphrase(object sender, SBPGPKeys.TElPGPCustomSecretKey key, ref string passphrase, ref bool cancel)
	{
		// host: onKeyPassphrase
		if (this.owner != null)
		{
			string keyID, userID;
			string[] passphraseBox;
			bool[] cancelBox;
			keyID = SBPGPUtils.__Global.KeyID2Str(key.KeyID(), true);
			if(SBStrUtils.__Global.StringEquals(this.lastKeyID, keyID, true) == false)
			{
				this.lastKeyID = keyID;
				this.keyPassphraseAttemptsLeft = this.passwordAttempts;
			}
			if((this.passwordAttempts == 0) || (this.keyPassphraseAttemptsLeft > 0))
			{
				this.keyPassphraseAttemptsLeft -= 1;
				// userID is the name of the first user ID on the key's public key, or on the
				// parent key's public key for a subkey, and is empty when none is present. The
				// flag passed to the owner is true only for a primary secret key.
				if(((key is SBPGPKeys.TElPGPSecretKey) && ((key as SBPGPKeys.TElPGPSecretKey).PublicKey != null)) && ((key as SBPGPKeys.TElPGPSecretKey).PublicKey.UserIDCount > 0))
					userID = (key as SBPGPKeys.TElPGPSecretKey).PublicKey.get_UserIDs(0).Name;
				else if(((key is SBPGPKeys.TElPGPSecretSubkey) && ((key as SBPGPKeys.TElPGPSecretSubkey).Supkey != null) && ((key as SBPGPKeys.TElPGPSecretSubkey).Supkey.PublicKey != null)) && ((key as SBPGPKeys.TElPGPSecretSubkey).Supkey.PublicKey.UserIDCount > 0))
					userID = (key as SBPGPKeys.TElPGPSecretSubkey).Supkey.PublicKey.get_UserIDs(0).Name;
				else
					userID = "";
				// The passphrase and cancel flag go to the owner in arrays and are read back
				// afterwards, so values the owner writes there reach the reader through the ref
				// parameters.
				passphraseBox = sbx200jo.p(passphrase);
				cancelBox = sbx200jo.b(cancel);
				this.owner.FireKeyPassphraseNeeded(keyID, userID, key is SBPGPKeys.TElPGPSecretKey, passphraseBox, cancelBox);
				passphrase = sbx200jo.a(passphraseBox);
				cancel = sbx200jo.a(cancelBox);
			}
			else
				cancel = true;
		}
	}
	
	/// <summary>
	/// Follows the same budget rule as HandleKeyPassphrase, but its single counter is only reset by
	/// PrepareReader. It therefore spans every symmetric passphrase request of one operation.
	/// </summary>
	protected void HandlePassphrase(object sender, ref string passphrase, ref bool cancel)
	{
		// host: onPassphrase
		if (this.owner != null)
		{
			string[] passphraseBox;
			bool[] cancelBox;
			if((this.passwordAttempts == 0) || (this.passphraseAttemptsLeft > 0))
			{
				this.passphraseAttemptsLeft -= 1;
				passphraseBox = sbx200jo.p(passphrase);
				cancelBox = sbx200jo.b(cancel);
				this.owner.FirePassphraseNeeded(passphraseBox, cancelBox);
				passphrase = sbx200jo.a(passphraseBox);
				cancel = sbx200jo.a(cancelBox);
			}
			else
				cancel = true;
		}
	}
	
	
	/// <summary>
	/// Lets the owner cancel by passing the cancel flag through an array and reading it back, like
	/// the passphrase handlers. Without an owner, cancel stays as the reader passed it.
	/// </summary>
	protected void HandleProgress(object sender, long total, long current, ref bool cancel)
	{
		// host: onProgress
		if (this.owner != null)
		{
			bool[] cancelBox;
			cancelBox = sbx200jo.b(cancel);
			this.owner.FireProgress(total, current, cancelBox);
			cancel = sbx200jo.a(cancelBox);
		}
	}
	
	/// <summary>
	/// Builds the same ';'-joined key ID list as HandleEncrypted and reports it together with the
	/// converted signature type.
	/// </summary>
	protected void HandleSigned(object sender, byte[][] keyIDs, SBPGPUtils.TSBPGPSignatureType signatureType)
	{
		// host: onSigned
		if (this.owner != null)
		{
			string keyIDStr, keyIDList;
			int index, count;
			if(keyIDs != null)
				count = keyIDs.Length;
			else
				count = 0;
			if(count > 0)
			{
				keyIDList = SBPGPUtils.__Global.KeyID2Str((keyIDs[0]), true);
				int last = count - 1;
				index = 1;
				if(index <= last)
				{
					last++;
					do
					{
						keyIDStr = SBPGPUtils.__Global.KeyID2Str((keyIDs[index]), true);
						keyIDList = keyIDList + ";" + keyIDStr;
						index += 1;
					} while(index != last);
				}
			}
			else
				keyIDList = "";
			this.owner.FireSigned(keyIDList, sbx200qx.a(signatureType));
		}
	}
	
	
	/// <summary>
	/// The owner can change extractAll through the same array round trip; without an owner, the
	/// reader's value stands.
	/// </summary>
	protected void HandleMultipleFilesFound(object sender, string tarFileName, ref bool extractAll)
	{
		// host: onMultipleFilesFound
		if (this.owner != null)
		{
			bool[] extractAllBox;
			extractAllBox = sbx200jo.b(extractAll);
			this.owner.FireMultipleFilesFound(tarFileName, extractAllBox);
			extractAll = sbx200jo.a(extractAllBox);
		}
	}
	
	/// <summary>
	/// In memory mode, returns a new MemoryStream. Otherwise it tries tempPath/temp.tar, then names
	/// built from "temp", the counter 1, 2, ... and ".tar", until it finds a name that does not
	/// exist. The name is added to tempFiles before the stream is opened, so DeleteTempFiles covers
	/// it.
	/// </summary>
	protected System.IO.Stream CreateTemporaryStream()
	{
		// host: onTemporaryStream
		string fileName;
		int counter;
		System.IO.Stream stream;
		if(this.useMemoryTempStreams)
			stream = new System.IO.MemoryStream();
		else
		{
			fileName = SBStrUtils.__Global.PathConcatenate(this.tempPath, "temp.tar");
			counter = 0;
			while(System.IO.File.Exists(fileName))
			{
				counter++;
				fileName = SBStrUtils.__Global.PathConcatenate(this.tempPath, "temp" + sbx200jo.a(counter) + ".tar");
			}
			this.tempFiles.Add(fileName);
			stream = sbx200ki.c(fileName);
		}
		return stream;
	}
	
	/// <summary>
	/// Always supplies a fresh temporary stream, with freeOnExit set to true.
	/// </summary>
	protected void HandleOutputRequest(object sender, ref System.IO.Stream stream, ref bool freeOnExit)
	{
		sbx200eq self = this;
		stream = self.CreateTemporaryStream();
		freeOnExit = true;
	}
	
	/// <summary>
	/// processFile is reset to true before the owner is told about the file. Only a change to
	/// processFile made while the owner handles FireFileExtractionStart, such as one written
	/// through the ProcessFile setting in cc, diverts this file to a temporary stream. Otherwise
	/// the caller's outputStream is used, with freeOnExit set to false.
	/// </summary>
	protected void HandleOutputRequest(object sender, string fileName, DateTime timeStamp, ref System.IO.Stream stream, ref bool freeOnExit)
	{
		sbx200eq self = this;
		this.processFile = true;
		if (this.owner != null)
			this.owner.FireFileExtractionStart(fileName, sbx200jo.d(timeStamp));
		if(this.processFile)
		{
			stream = this.outputStream;
			freeOnExit = false;
		}
		else
		{
			stream = self.CreateTemporaryStream();
			freeOnExit = true;
		}
	}
	
	/// <summary>
	/// File form of the rule above: while processFile is still true, the reader writes to destFile;
	/// otherwise it gets an empty output file name.
	/// </summary>
	protected void HandleOutputRequest(object sender, string fileName, DateTime timeStamp, ref string outputFileName)
	{
		this.processFile = true;
		if (this.owner != null)
			this.owner.FireFileExtractionStart(fileName, sbx200jo.d(timeStamp));
		if(this.processFile)
			outputFileName = this.destFile;
		else
			outputFileName = "";
	}
	
	#endregion
	#region Public Methods
	public sbx200eo j()
	{
		sbx200eo result = this.currentDecryptingKeys;
		return result;
	}
	
	/// <summary>
	/// Does nothing if value is already the current list. A non-null value is passed to
	/// decryptingKeys.c, and the current list becomes the internal one. Null clears the internal
	/// list and makes the getter return null.
	/// </summary>
	public void a(sbx200eo value)
	{
		if((value != this.currentDecryptingKeys))
		{
			if((value != null))
			{
				this.decryptingKeys.c(value);
				this.currentDecryptingKeys = this.decryptingKeys;
			}
			else
			{
				this.decryptingKeys.Clear();
				this.currentDecryptingKeys = null;
			}
		}
	}
	
	public sbx200eo k()
	{
		sbx200eo result = this.currentVerifyingKeys;
		return result;
	}
	
	/// <summary>
	/// Applies the same rules as the decrypting setter to verifyingKeys.
	/// </summary>
	public void b(sbx200eo value)
	{
		if((value != this.currentVerifyingKeys))
		{
			if((value != null))
			{
				this.verifyingKeys.c(value);
				this.currentVerifyingKeys = this.verifyingKeys;
			}
			else
			{
				this.verifyingKeys.Clear();
				this.currentVerifyingKeys = null;
			}
		}
	}
	
	public string m()
	{
		string result = this.reader.KeyPassphrase;
		return result;
	}
	
	public void a(string value)
	{
		this.reader.KeyPassphrase = value;
	}
	
	public string n()
	{
		string result = this.reader.Passphrase;
		return result;
	}
	
	public void b(string value)
	{
		this.reader.Passphrase = value;
	}
	
	public long o()
	{
		long result = this.reader.ProcessedLength;
		return result;
	}
	
	public bool p()
	{
		// Set when the reader reports an ASCII armor while processing.
		bool result = this.armored;
		return result;
	}
	
	/// <summary>
	/// Reports compression when the reader's CompressionAlgorithm is nonzero after a run.
	/// </summary>
	public bool r()
	{
		bool result = this.reader.CompressionAlgorithm != 0;
		return result;
	}
	
	public sbx200er s()
	{
		sbx200er result = this.signatures;
		return result;
	}
	
	public bool t()
	{
		bool result = (this.reader.MemoryConsumptionStrategy == TSBPGPMemoryConsumptionStrategy.mcsGreedy);
		return result;
	}
	
	/// <summary>
	/// Passing false selects mcsDefault rather than leaving the previous strategy in place.
	/// </summary>
	public void a(bool value)
	{
		if(value)
			this.reader.MemoryConsumptionStrategy = TSBPGPMemoryConsumptionStrategy.mcsGreedy;
		else
			this.reader.MemoryConsumptionStrategy = TSBPGPMemoryConsumptionStrategy.mcsDefault;
	}
	
	public bool u()
	{
		bool result = this.reader.IgnoreDataPacketLengths;
		return result;
	}
	
	public void b(bool value)
	{
		this.reader.IgnoreDataPacketLengths = value;
	}
	
	public bool v()
	{
		bool result = this.reader.UndefInputLength;
		return result;
	}
	
	public void c(bool value)
	{
		this.reader.UndefInputLength = value;
	}
	
	public string w()
	{
		string result = this.tempPath;
		return result;
	}
	
	public void c(string value)
	{
		this.tempPath = value;
	}
	
	public int x()
	{
		int result = this.passwordAttempts;
		return result;
	}
	
	public void a(int value)
	{
		this.passwordAttempts = value;
	}
	
	public sbx200ab y()
	{
		sbx200ab result = this.externalCrypto;
		return result;
	}
	
	public byte[] z()
	{
		byte[] result = sbx200jo.h();
		return result;
	}
	
	public void a(byte[] value)
	{
	}
	
	public string aa()
	{
		string result = this.profile;
		return result;
	}
	
	public void d(string value)
	{
		this.profile = value;
	}
	
	/// <summary>
	/// Decrypts sourceFile into destinationFile. The input checks run before the try, and each
	/// hands a message to sbx200jo.b. destFile is set after PrepareReader because that call clears
	/// it. The finally block clears reader.OutputFile and deletes temp files whether or not the run
	/// succeeded.
	/// </summary>
	[sbx200jg("DecryptAndVerifyFile")]
	public void a(string sourceFile, string destinationFile)
	{
		sbx200eq self = this;
		if(sbx200jo.y(sourceFile))
			sbx200jo.b(0x100001, "The source filename is empty");
		if(sbx200jo.y(destinationFile))
			sbx200jo.b(0x100001, "The destination filename is not set");
		if(System.IO.File.Exists(sourceFile) == false)
			sbx200jo.b(0x1a01001, "The source file does not exist");
		try
		{
			this.useMemoryTempStreams = false;
			self.PrepareReader();
			this.destFile = destinationFile;
			this.reader.DecryptAndVerifyFile(sourceFile);
		}
		catch(System.Exception ex)
		{
			sbx200ki.a(ex, "Failed to decrypt and verify the file");
		}
		finally
		{
			this.reader.OutputFile = "";
			self.DeleteTempFiles();
		}
	}
	
	/// <summary>
	/// Verifies a detached signature file against a data file, using file temp streams; no output
	/// stream or output file is set.
	/// </summary>
	[sbx200jg("VerifyDetachedFile")]
	public void b(string dataFile, string signatureFile)
	{
		sbx200eq self = this;
		if(sbx200jo.y(dataFile))
			sbx200jo.b(0x100001, "The source filename is empty");
		if(System.IO.File.Exists(dataFile) == false)
			sbx200jo.b(0x1a01001, "The source file does not exist");
		if(sbx200jo.y(signatureFile))
			sbx200jo.b(0x100001, "No signature filename is specified");
		if(System.IO.File.Exists(signatureFile) == false)
			sbx200jo.b(0x1a01001, "The signature file does not exist");
		try
		{
			this.useMemoryTempStreams = false;
			self.PrepareReader();
			this.reader.VerifyDetachedFile(dataFile, signatureFile);
		}
		catch(System.Exception ex)
		{
			sbx200ki.a(ex, "Failed to verify the file");
		}
		finally
		{
			self.DeleteTempFiles();
		}
	}
	
	/// <summary>
	/// outputStream is set before the try so that HandleOutputRequest can hand it to the reader.
	/// The finally block detaches it from both the reader and this object.
	/// </summary>
	[sbx200jg("DecryptAndVerifyStream")]
	public void a(System.IO.Stream inputStream, System.IO.Stream output)
	{
		sbx200eq self = this;
		if(inputStream == null)
			sbx200jo.b(0x100001, "No input stream provided");
		if(output == null)
			sbx200jo.b(0x100001, "No output stream provided");
		System.IO.Stream source = inputStream;
		System.IO.Stream destination = output;
		this.outputStream = destination;
		try
		{
			this.useMemoryTempStreams = false;
			self.PrepareReader();
			this.reader.DecryptAndVerify(source, 0);
		}
		catch(System.Exception ex)
		{
			sbx200ki.a(ex, "Failed to decrypt and verify data");
		}
		finally
		{
			this.reader.OutputStream = null;
			this.outputStream = null;
			self.DeleteTempFiles();
		}
	}
	
	/// <summary>
	/// Stream form of detached verification. It uses file-backed temp streams, and the caller keeps
	/// its own streams.
	/// </summary>
	[sbx200jg("VerifyDetachedStream")]
	public void b(System.IO.Stream dataStream, System.IO.Stream signatureStream)
	{
		sbx200eq self = this;
		if(dataStream == null)
			sbx200jo.b(0x100001, "No input stream provided");
		if(signatureStream == null)
			sbx200jo.b(0x100001, "No signature stream is provided");
		try
		{
			this.useMemoryTempStreams = false;
			self.PrepareReader();
			System.IO.Stream data = dataStream;
			System.IO.Stream signature = signatureStream;
			this.reader.VerifyDetached(data, signature, 0, 0);
		}
		catch(System.Exception ex)
		{
			sbx200ki.a(ex, "Failed to verify the file");
		}
		finally
		{
			self.DeleteTempFiles();
		}
	}
	
	/// <summary>
	/// Decrypts text. Input beginning with "-----" is UTF-8 encoded as is, while any other text is
	/// converted by sbx200jo.e first. The input is rewound to position 0 before the reader reads
	/// it.
	/// </summary>
	[sbx200jg("DecryptAndVerifyString")]
	public string f(string encryptedText)
	{
		sbx200eq self = this;
		byte[] bytes;
		System.IO.MemoryStream inputData = new System.IO.MemoryStream();
		System.IO.MemoryStream outputData = new System.IO.MemoryStream();
		this.outputStream = outputData;
		try
		{
			if(SBStrUtils.__Global.StringStartsWith(encryptedText, "-----"))
				bytes = SBStrUtils.__Global.StrToUTF8(encryptedText);
			else
				bytes = sbx200jo.e(encryptedText);
			SBStreams.__Global.StreamWrite(inputData, bytes);
			SBStreams.__Global.SetStreamPosition(inputData, 0);
			try
			{
				this.useMemoryTempStreams = true;
				self.PrepareReader();
				this.reader.DecryptAndVerify(inputData, 0);
			}
			catch(System.Exception ex)
			{
				sbx200ki.a(ex, "Failed to decrypt and verify data");
			}
			// The output is read and decoded before the finally block releases outputData, because
			// a return expression is evaluated before the finally block runs.
			return SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(outputData));
		}
		finally
		{
			this.reader.OutputStream = null;
			object temp = inputData;
			sbx200jo.a(ref temp);
			inputData = (System.IO.MemoryStream) temp;
			temp = outputData;
			sbx200jo.a(ref temp);
			outputData = (System.IO.MemoryStream) temp;
			this.outputStream = null;
		}
	}
	
	/// <summary>
	/// Verifies a detached signature over data that is always UTF-8 encoded; the signature text
	/// follows the same "-----" rule as DecryptAndVerifyString. Memory temp streams are used, so no
	/// temp files are created.
	/// </summary>
	[sbx200jg("VerifyDetachedString")]
	public void c(string data, string signatureText)
	{
		sbx200eq self = this;
		byte[] dataBytes, signatureBytes;
		System.IO.MemoryStream dataStream = new System.IO.MemoryStream();
		System.IO.MemoryStream signatureStream = new System.IO.MemoryStream();
		try
		{
			dataBytes = SBStrUtils.__Global.StrToUTF8(data);
			SBStreams.__Global.StreamWrite(dataStream, dataBytes);
			SBStreams.__Global.SetStreamPosition(dataStream, 0);
			if(SBStrUtils.__Global.StringStartsWith(signatureText, "-----"))
				signatureBytes = SBStrUtils.__Global.StrToUTF8(signatureText);
			else
				signatureBytes = sbx200jo.e(signatureText);
			SBStreams.__Global.StreamWrite(signatureStream, signatureBytes);
			SBStreams.__Global.SetStreamPosition(signatureStream, 0);
			try
			{
				this.useMemoryTempStreams = true;
				self.PrepareReader();
				this.reader.VerifyDetached(dataStream, signatureStream, 0, 0);
			}
			catch(System.Exception ex)
			{
				sbx200ki.a(ex, "Failed to verify data");
			}
		}
		finally
		{
			this.reader.OutputStream = null;
			object temp = dataStream;
			sbx200jo.a(ref temp);
			dataStream = (System.IO.MemoryStream) temp;
			temp = signatureStream;
			sbx200jo.a(ref temp);
			signatureStream = (System.IO.MemoryStream) temp;
		}
	}
	
	/// <summary>
	/// Copies count bytes starting at offset into a memory stream, runs decryption with memory temp
	/// streams, and returns everything written to the output. The returned array is read before the
	/// finally block releases the streams.
	/// </summary>
	[sbx200jg("DecryptAndVerify")]
	public byte[] a(byte[] buffer, int offset, int count)
	{
		sbx200eq self = this;
		System.IO.MemoryStream inputData = new System.IO.MemoryStream();
		System.IO.MemoryStream outputData = new System.IO.MemoryStream();
		this.outputStream = outputData;
		try
		{
			SBStreams.__Global.StreamWrite(inputData, buffer, offset, count);
			SBStreams.__Global.SetStreamPosition(inputData, 0);
			try
			{
				this.useMemoryTempStreams = true;
				self.PrepareReader();
				this.reader.DecryptAndVerify(inputData, 0);
			}
			catch(System.Exception ex)
			{
				sbx200ki.a(ex, "Failed to decrypt and verify data");
			}
			return SBStreams.__Global.StreamReadAll(outputData);
		}
		finally
		{
			this.reader.OutputStream = null;
			object temp = inputData;
			sbx200jo.a(ref temp);
			inputData = (System.IO.MemoryStream) temp;
			temp = outputData;
			sbx200jo.a(ref temp);
			outputData = (System.IO.MemoryStream) temp;
			this.outputStream = null;
		}
	}
	
	/// <summary>
	/// A null data or signature array is written as zero bytes, so the reader gets an empty stream
	/// rather than a null one.
	/// </summary>
	[sbx200jg("VerifyDetached")]
	public void a(byte[] data, byte[] signature)
	{
		sbx200eq self = this;
		System.IO.MemoryStream dataStream = new System.IO.MemoryStream();
		System.IO.MemoryStream signatureStream = new System.IO.MemoryStream();
		try
		{
			System.IO.MemoryStream dataTarget = dataStream;
			byte[] dataBuffer = data;
			int dataOffset = 0;
			byte[] dataArray = data;
			int dataLength;
			if(data != null)
				dataLength = ((System.Array)( (dataArray))).Length;
			else
				dataLength = 0;
			SBStreams.__Global.StreamWrite(dataTarget, dataBuffer, dataOffset, dataLength);
			SBStreams.__Global.SetStreamPosition(dataStream, 0);
			System.IO.MemoryStream signatureTarget = signatureStream;
			byte[] signatureBuffer = signature;
			int signatureOffset = 0;
			byte[] signatureArray = signature;
			int signatureLength;
			if(signature != null)
				signatureLength = ((System.Array)( (signatureArray))).Length;
			else
				signatureLength = 0;
			SBStreams.__Global.StreamWrite(signatureTarget, signatureBuffer, signatureOffset, signatureLength);
			SBStreams.__Global.SetStreamPosition(signatureStream, 0);
			try
			{
				this.useMemoryTempStreams = true;
				self.PrepareReader();
				this.reader.VerifyDetached(dataStream, signatureStream, 0, 0);
			}
			catch(System.Exception ex)
			{
				sbx200ki.a(ex, "Failed to verify data");
			}
		}
		finally
		{
			this.reader.OutputStream = null;
			object temp = dataStream;
			sbx200jo.a(ref temp);
			dataStream = (System.IO.MemoryStream) temp;
			temp = signatureStream;
			sbx200jo.a(ref temp);
			signatureStream = (System.IO.MemoryStream) temp;
		}
	}
	#endregion
	#region Constructor & Destructor
	/// <summary>
	/// owner is kept only when it is an sbx200ep; otherwise it stays null, and the Handle methods
	/// that forward to the owner do nothing. The reader is bound once to the two keyring objects,
	/// which PrepareReader later refills. Three reader output events share the HandleOutputRequest
	/// overloads, chosen by delegate signature. passwordAttempts starts at 3.
	/// </summary>
	public sbx200eq(object owner, object parameter) : base(owner, parameter)
	{
		if (owner is sbx200ep)
			this.owner = (sbx200ep)owner;
		this.decryptingKeys = new sbx200eo();
		this.verifyingKeys = new sbx200eo();
		this.currentDecryptingKeys = this.decryptingKeys;
		this.currentVerifyingKeys = this.verifyingKeys;
		this.decryptingKeyring = new TElPGPKeyring((SBBaseClasses.Component)null);
		this.verifyingKeyring = new TElPGPKeyring((SBBaseClasses.Component)null);
		this.reader = new TElPGPReader((SBBaseClasses.Component)null);
		this.reader.DecryptingKeys = this.decryptingKeyring;
		this.reader.VerifyingKeys = this.verifyingKeyring;
		this.reader.OnSignatures += this.HandleSignatures;
		this.reader.OnArmored += this.HandleArmored;
		this.reader.OnEncrypted += this.HandleEncrypted;
		this.reader.OnFileExtractionStart += this.HandleFileExtractionStart;
		this.reader.OnKeyPassphrase += this.HandleKeyPassphrase;
		this.reader.OnPassphrase += this.HandlePassphrase;
		this.reader.OnProgress += this.HandleProgress;
		this.reader.OnSigned += this.HandleSigned;
		this.reader.OnMultipleFilesFound += this.HandleMultipleFilesFound;
		this.reader.OnTemporaryStream += this.HandleOutputRequest;
		this.reader.OnRequestOutputFile += this.HandleOutputRequest;
		this.reader.OnCreateOutputStream += this.HandleOutputRequest;
		this.signatures = new sbx200er();
		this.externalCrypto = new sbx200ab();
		this.tempPath = "";
		this.passwordAttempts = 3;
		this.profile = "";
		this.destFile = "";
		this.outputStream = null;
		this.tempFiles = new SBStringList.TElStringList();
	}
	
	/// <summary>
	/// Hands each owned object to sbx200jo.a, stores back the result, and then calls base.cj.
	/// </summary>
	public override void cj()
	{
		object temp = this.tempFiles;
		sbx200jo.a(ref temp);
		this.tempFiles = (SBStringList.TElStringList) temp;
		temp = this.reader;
		sbx200jo.a(ref temp);
		this.reader = (TElPGPReader) temp;
		temp = this.decryptingKeys;
		sbx200jo.a(ref temp);
		this.decryptingKeys = (sbx200eo) temp;
		temp = this.verifyingKeys;
		sbx200jo.a(ref temp);
		this.verifyingKeys = (sbx200eo) temp;
		temp = this.decryptingKeyring;
		sbx200jo.a(ref temp);
		this.decryptingKeyring = (TElPGPKeyring) temp;
		temp = this.verifyingKeyring;
		sbx200jo.a(ref temp);
		this.verifyingKeyring = (TElPGPKeyring) temp;
		temp = this.signatures;
		sbx200jo.a(ref temp);
		this.signatures = (sbx200er) temp;
		temp = this.externalCrypto;
		sbx200jo.a(ref temp);
		this.externalCrypto = (sbx200ab) temp;
		base.cj();
	}
	
	#endregion
}

}
