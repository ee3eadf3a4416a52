using System;
using System.IO;

using SBConstants;
using SBUtils;
using SBStrUtils;

using SBCryptoProv;

using SBBaseClasses;

using static SBConstants.__Global;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBCryptoProv.__Global;

namespace SBCustomCrypto
{
using SBTypes;
	///<summary>The base class for the keys and key pairs.</summary>
	///<remarks>This class is subclassed for each supported algorithm. You will normally use one of the descendant classes to create a key for use with crypto providers, such as <see cref="SBCryptoProv.TElRSAKey"/> for RSA keys etc.</remarks>
	[PopulateAsyncMethods(true)]

	public class TElKeyMaterial: TSBDisposableBase {
		
		protected internal TElCustomCryptoKey FCryptoKey;
		protected internal TElCustomCryptoProvider FProvider;
		protected internal object FTag;
		
		/// <summary>
		/// Base defaults: not valid, 0 bits, not exportable. Subclasses override these to report
		/// the actual key.
		/// </summary>
		protected internal virtual bool GetValid() {
			bool Result = false;
			return Result;
		}
		
		protected internal virtual int GetBits() {
			int Result = 0;
			return Result;
		}
		
		protected internal virtual bool GetExportable() {
			bool Result = false;
			return Result;
		}
		
		/// <summary>
		/// Returns SB_CERT_ALGORITHM_ID_UNKNOWN rather than failing when no key is attached.
		/// </summary>
		protected internal virtual int GetAlgorithm() {
			int Result;
			if ((FCryptoKey != null))
				Result = FCryptoKey.Algorithm;
			else
				Result = SB_CERT_ALGORITHM_ID_UNKNOWN;

			return Result;
		}
		
		protected internal byte[] GetKeyID() {
			byte[] Result;
			if ((FCryptoKey != null))
			{
				// The ID is looked up in three properties in turn: generic ID first, then PKCS#11
				// ID, then Win32 container name. A null or empty result counts as missing and
				// moves on to the next; if all three are empty, the last lookup's result is
				// returned.
				Result = FCryptoKey.GetKeyProp((byte[])SB_KEYPROP_ID, EmptyArray());
				if ((((Result != null) ? ((System.Array)Result).Length : 0) == 0))
					Result = FCryptoKey.GetKeyProp((byte[])SB_KEYPROP_PKCS11_ID, EmptyArray());

				if ((((Result != null) ? ((System.Array)Result).Length : 0) == 0))
					Result = FCryptoKey.GetKeyProp((byte[])SB_KEYPROP_WIN32_CONTAINERNAME, EmptyArray());

			}
			else
				Result = EmptyArray();

			return Result;
		}
		
		protected internal void SetKeyID(byte[] Value) {
			// With no key attached, the setters are silent no-ops; the value is not kept for a key
			// attached later.
			if ((FCryptoKey != null))
			{
				// The same value is written to all three ID properties, so the getter's fallback
				// chain returns it whichever property the provider actually keeps.
				FCryptoKey.SetKeyProp((byte[])SB_KEYPROP_PKCS11_ID, Value);
				FCryptoKey.SetKeyProp((byte[])SB_KEYPROP_WIN32_CONTAINERNAME, Value);
				FCryptoKey.SetKeyProp((byte[])SB_KEYPROP_ID, Value);
			}
		}
		
		protected internal byte[] GetKeySubject() {
			byte[] Result;
			if ((FCryptoKey != null))
				Result = FCryptoKey.GetKeyProp((byte[])SB_KEYPROP_PKCS11_SUBJECT, EmptyArray());
			else
				Result = EmptyArray();

			return Result;
		}
		
		protected internal void SetKeySubject(byte[] Value) {
			if ((FCryptoKey != null))
				FCryptoKey.SetKeyProp((byte[])SB_KEYPROP_PKCS11_SUBJECT, Value);
		}
		
		protected internal string GetProviderName() {
			// With no key the result is an empty string, not null.
			if ((FCryptoKey == null))
				return "";

			// The provider name is stored as UTF-8 bytes and converted on read; SetProviderName
			// encodes it the same way.
			string Result = UTF8ToStr(FCryptoKey.GetKeyProp((byte[])SB_KEYPROP_WIN32_PROVIDERNAME, EmptyArray()));
			return Result;
		}
		
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1065", Justification = "Backwards compatibility")]
		protected internal void SetProviderName(string Value) {
			if ((FCryptoKey != null))
				FCryptoKey.SetKeyProp((byte[])SB_KEYPROP_WIN32_PROVIDERNAME, StrToUTF8(Value));
		}
		
		public TElKeyMaterial() {
			FCryptoKey = null;
			FTag = null;
		}
		
		public TElKeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov) {
			// A null provider falls back to the key's own provider, so Key must be non-null in
			// that case. When a provider is passed, FProvider may differ from Key.CryptoProvider.
			if ((Prov == null))
				Prov = Key.CryptoProvider;

			FCryptoKey = Key;
			FProvider = Prov;
			FTag = null;
		}
		
		public override void Destroy() {
			// The reference is cleared before base destruction, and the key is not released to its
			// provider. Call Invalidate first if the provider should free it.
			FCryptoKey = null;
			base.Destroy();
		}
		
		///<summary>Generates key material.</summary>
		///
		///<param name="Bits">An integer value describing the desired size of the key. If left 0, the default WinCrypt key size will be used.</param>
		public virtual void Generate(int Bits) {
		}
		
		///<summary>Saves the key into a stream.</summary>
		///
		///<param name="Stream">The stream to save the key to.</param>
		public virtual void Save(Stream Stream) {
		}
		
		///<summary>Loads the key from a stream.</summary>
		///
		///<param name="Stream">The stream to be loaded from.</param>
		///<param name="Count">The number of bytes to load from the stream. If left 0, all remaining bytes in the stream are loaded (the stream format must support this scenario).</param>
		public virtual void Load(Stream Stream, int Count = 0) {
		}
		
		///<summary>Assigns another key to this key.</summary>
		///
		///<param name="Source">The key to be assigned from.</param>
		public virtual void Assign(TElKeyMaterial Source) {
			// Assign, Equals and Clone throw here and take effect only in subclasses that override
			// them.
			throw new ESecureBlackboxError("Not implemented");
		}
		
		///<summary>Compares this key to another key.</summary>
		///
		///<param name="Source">The key to be compared to.</param>
		///<param name="PublicOnly">If <b>true</b>, only the public key portion is compared. Otherwise, both keys must be identical to return <b>true</b>.</param>
		///
		///<returns>If the keys match, <b>true</b> is returned. If any of the keys contain an error, or if the keys don't match, <b>false</b> is returned.</returns>
		public virtual bool Equals(TElKeyMaterial Source, bool PublicOnly) {
			throw new ESecureBlackboxError("Not implemented");
		}
		
		///<summary>Clones this key.</summary>
		///
		///<returns>This function returns a copy of this key.</returns>
		public virtual TElKeyMaterial Clone() {
			throw new ESecureBlackboxError("Not implemented");
		}
		
		public virtual void AssignCryptoKey(TElCustomCryptoKey Key) {
			throw new ESecureBlackboxError("Not implemented");
		}
		
		public virtual void Persistentiate() {
			// Null is passed to the key's Persistentiate; without a key this does nothing.
			if ((FCryptoKey != null))
				FCryptoKey.Persistentiate(null);
		}
		
		public virtual void Invalidate() {
			if ((FCryptoKey != null))
				FCryptoKey.CryptoProvider.ReleaseKey(ref FCryptoKey);
		}
		
		///<summary>Clears the reference to crypto key.</summary>
		///<remarks>This functions removes the internal reference to the crypto key this class may be holding. After calling this function, the key is basically not usable. This function must be called before the key is destroyed by other objects.</remarks>
		public virtual void ForgetKey() {
			// Only the reference is dropped; the provider key is neither released nor persisted.
			// Algorithm, KeyID, KeySubject and ProviderName then fall back to their empty or
			// unknown values.
			FCryptoKey = null;
		}
		
		///<summary>Indicates whether this key is exportable.</summary>
		///<remarks>Use this property to find out whether private keys associated with this key material can be exported. If exportable, use the <see cref="Save"/> method to export the key.</remarks>
		public bool Exportable {
			get {
				return GetExportable();
			}
		}
		
		///<summary>Indicates whether this key is valid.</summary>
		public bool Valid {
			get {
				return GetValid();
			}
		}
		
		///<summary>Size of the key, in bits.</summary>
		public int Bits {
			get {
				return GetBits();
			}
		}
		
		///<summary>Gets the underlying crypto key object.</summary>
		///<remarks>Use this property to retrieve the underlying <see cref="SBCryptoProv.TElCustomCryptoKey"/> object, such as <see cref="SBCryptoProv.TElRSAKey"/> etc., which can be used for low-level crypto operations with crypto providers.</remarks>
		public TElCustomCryptoKey CryptoKey {
			get {
				return FCryptoKey;
			}
		}
		
		///<summary>Indicates the asymmetric crypto (such as RSA, DSA etc.) the key is intended for.</summary>
		public int Algorithm {
			get {
				return GetAlgorithm();
			}
		}
		
		///<summary>Gets key ID of the underlying crypto key, if any.</summary>
		public byte[] KeyID {
			get {
				// The getters and setters call through a local copy of this; the effect is the
				// same as calling the method directly.
				TElKeyMaterial aThis = this;
				return aThis.GetKeyID();
			}
			set {
				TElKeyMaterial aThis = this;
				aThis.SetKeyID(value);
			}
		}
		
		///<summary>Gets a subject line of the underlying crypto key, if any.</summary>
		public byte[] KeySubject {
			get {
				TElKeyMaterial aThis = this;
				return aThis.GetKeySubject();
			}
			set {
				TElKeyMaterial aThis = this;
				aThis.SetKeySubject(value);
			}
		}
		
		///<summary>Gets the provider name of the underlying crypto key, if any.</summary>
		public string ProviderName {
			get {
				TElKeyMaterial aThis = this;
				return aThis.GetProviderName();
			}
			set {
				TElKeyMaterial aThis = this;
				aThis.SetProviderName(value);
			}
		}
		
		///<summary>This field is intended to store custom data that will be maintained along with this key. Not used by the TElKeyMaterial class.</summary>
		///<remarks>You can use this field to store some custom data this key is associated with. This field is released along with the key, and is not touched by the key. If you need to store multiple values, use an array or an instance of a container (such as TElStringList) here.</remarks>
		public object Tag {
			get {
				return FTag;
			}
			set {
				FTag = value;
			}
		}
	}
}
