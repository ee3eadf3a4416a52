/*
 * Manages pluggable handlers for data storage: a factory that keeps one prototype encoding handler
 * per OID, and key protection handlers that persist a key in an opaque saved form. The factory
 * builds a prototype through its metaclass and rejects or reuses duplicates by comparing OID
 * bytes. When asked for a handler it finds the prototype with the same OID and has it create a new
 * instance, which it can then load with parameters. The envelopedData key protection handler
 * encrypts a key for certificates in CertStorage into a PKCS#7 envelope, and Load parses such an
 * envelope to collect recipient IDs. It decrypts the key lazily and caches the plain key until
 * ClearCache or a new Load. CertStorage and the algorithm settings must be set before SetKey, and
 * CertStorage before GetKey on a loaded envelope.
 */
using System;
using System.Collections;
using System.IO;

using SBConstants; 
using SBTypes; 
using SBClasses; 
using SBBaseClasses; 
using SBUtils; 
using SBStrUtils; 
using SBLists; 
using SBPublicTypes; 
using SBSHA2; 
using SBSharedResource; 
using SBVariantUtils; 
using SBCustomCertStorage; 
using SBCertValidation;  
using SBCryptor;
using SBSimpleBlackbox;

using SBStreamObjects;

namespace SBDataStorage
{
	/// <summary>
	/// Registry of prototype encoding handlers. The factory owns each registered prototype and
	/// frees it in Destroy or UnregisterHandler.
	/// </summary>
	public class TElDataStorageEncodingHandlersFactory : TSBDisposableBase
	{
		/// <summary>
		/// Casts the stored entry. Index is not checked here, so out-of-range values follow the
		/// list's own bounds rules.
		/// </summary>
		protected TElCustomDataStorageEncodingHandler GetRegisteredHandler(int Index)
		{
			TElCustomDataStorageEncodingHandler result = (this.FList[Index]) as TElCustomDataStorageEncodingHandler;
			return result;
		}

		protected int GetRegisteredHandlerCount()
		{
			int result = this.FList.Count;
			return result;
		}

		/// <summary>
		/// One prototype per registered OID, in registration order. The indexes returned by
		/// RegisterHandler point into this list.
		/// </summary>
		protected SBLists.ArrayList FList;
		public TElDataStorageEncodingHandlersFactory()
		{
			this.FList = new SBLists.ArrayList();
		}

		/// <summary>
		/// Frees every prototype before freeing the list, then calls the base. The loop shape (to1
		/// raised by one, do-while until i equals it) visits indexes 0 to Count-1 and does nothing
		/// on an empty list. The same pattern is used by the other loops in this file.
		/// </summary>
		public override void Destroy()
		{
            int i = 0, to1 = this.FList.Count - 1;
            if (i <= to1) 
            {
                to1++;
				do
				{
					((this.FList[i]) as TElCustomDataStorageEncodingHandler).Free();
                    i++;
				} while (i != to1);
			}
            object temp = this.FList;
            SBUtils.__Global.FreeAndNil(ref temp);
            this.FList = (SBLists.ArrayList) temp;
            base.Destroy();
		}

		/// <summary>
		/// Overload that throws on a duplicate OID and discards the returned index.
		/// </summary>
		public void RegisterHandler(TElCustomDataStorageEncodingHandler.MetaClass Cls)
		{
			this.RegisterHandler(Cls, true);
		}

		/// <summary>
		/// Creates a prototype through the metaclass and compares its OID byte-for-byte with each
		/// registered one. On a match it either throws or frees the new instance and returns the
		/// existing index. For example, registering the same class twice with false returns the
		/// first registration's index. With no match the new handler is appended and its index
		/// returned.
		/// </summary>
		public int RegisterHandler(TElCustomDataStorageEncodingHandler.MetaClass Cls, bool ThrowExceptionIfAlreadyRegistered)
		{
			int result = 0;
			TElCustomDataStorageEncodingHandler Handler = Cls.@new() as TElCustomDataStorageEncodingHandler;
			try
			{
                int i, to1 = this.RegisteredHandlerCount - 1;
                i = 0;
                if (i <= to1) 
                {
                    to1++;
					do
					{
						// A constructed instance is needed because GetOID is an instance method.
						// This is why a duplicate is only detected after creation.
						if (SBUtils.__Global.CompareContent(this[i].GetOID(), Handler.GetOID()))
						{
							if (ThrowExceptionIfAlreadyRegistered)
							{
								// This throw passes through the catch below, which frees the new
								// handler before rethrowing.
								throw new EElDataStorageEncodingHandlerError(string.Format("The encoding handler ({0}) already registered", SBStrUtils.__Global.OIDToStr(Handler.GetOID())
								));
							}
							else
							{
								result = i;
                                object temp1 = Handler;
                                SBUtils.__Global.FreeAndNil(ref temp1);
                                Handler = (TElCustomDataStorageEncodingHandler) temp1;
								return result;
							}
						}
						i = i + 1;
					} while (i != to1);
				}
				result = this.FList.Add(Handler);
			}
			catch (Exception E)
			{
                // Any failure, including the duplicate error, frees the handler that the list does
                // not yet own. The list is left unchanged.
                object temp2 = Handler;
                SBUtils.__Global.FreeAndNil(ref temp2);
                Handler = (TElCustomDataStorageEncodingHandler) temp2;
				throw;
			}
			return result;
		}

		/// <summary>
		/// Frees the prototype and removes it, so later entries shift down by one and indexes held
		/// for them move as well.
		/// </summary>
		public void UnregisterHandler(int Index)
		{
			((this.FList[Index]) as TElCustomDataStorageEncodingHandler).Free();
			this.FList.RemoveAt(Index);
		}

		/// <summary>
		/// Finds the prototype by OID and asks it for a new handler, which the caller then owns.
		/// Throws when no OID matches, which includes an empty registry.
		/// </summary>
		public TElCustomDataStorageEncodingHandler CreateInstance(byte[] OID)
		{
			int i, to1 = this.RegisteredHandlerCount - 1;
            i = 0;
            if (i <= to1) 
            {
                to1++;
				do
				{
					if (SBUtils.__Global.CompareContent(this[i].GetOID(), OID))
					{
						TElCustomDataStorageEncodingHandler result = this[i].CreateInstance();
						return result;
					}
					i = i + 1;
				} while (i != to1);
			}
			throw new EElDataStorageEncodingHandlerError(string.Format("The encoding handler ({0}) not found", SBStrUtils.__Global.OIDToStr(OID)
			));
		}

		/// <summary>
		/// Creates the handler by OID, then hands Params to its InternalLoad, so the handler class
		/// must override InternalLoad.
		/// </summary>
		public TElCustomDataStorageEncodingHandler CreateInstance(byte[] OID, byte[] Params)
		{
			TElCustomDataStorageEncodingHandler result = this.CreateInstance(OID);
			result.InternalLoad(Params);
			return result;
		}

		/// <summary>
		/// Read-only indexer, exposed under the name RegisteredHandlers.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("RegisteredHandlers")]
		public TElCustomDataStorageEncodingHandler this[int Index]
		{
		    get { return this.GetRegisteredHandler(Index); }
        }

        /// <summary>
        /// Number of registered prototypes, used as the bound in the lookup loops.
        /// </summary>
        public int RegisteredHandlerCount
        {
		    get { return this.GetRegisteredHandlerCount(); }
        }
    }

	public class Unit : __Global
	{
	}

} // namespace SBDataStorage

namespace SBDataStorage
{
	/// <summary>
	/// Base key protection handler. Every member returns empty or false or does nothing, so
	/// subclasses supply the OID, save/load format and key logic.
	/// </summary>
	public class TElDSCustomKeyProtectionHandler : TSBDisposableBase
	{
		protected byte[] FKey;
		public TElDSCustomKeyProtectionHandler()
		{
			this.FKey = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
            SBUtils.__Global.ReleaseArray(ref this.FKey);
		}

		/// <summary>
		/// Empty OID and description by default. Subclasses give the identifying values.
		/// </summary>
		public virtual byte[] GetOID()
		{
			byte[] result = SBUtils.__Global.EmptyArray();
			return result;
		}

		public virtual string GetDescription()
		{
			string result = SBStrUtils.__Global.EmptyString;
			return result;
		}

		/// <summary>
		/// Load and Save are no-ops here. A subclass pairs them so that Load accepts what Save
		/// produced.
		/// </summary>
		public virtual void Load(byte[] Buffer)
		{
		}

		public virtual byte[] Save()
		{
			byte[] result = SBUtils.__Global.EmptyArray();
			return result;
		}

		/// <summary>
		/// Returns a plain base instance; subclasses override it to return their own type.
		/// </summary>
		public virtual TElDSCustomKeyProtectionHandler CreateInstance()
		{
			TElDSCustomKeyProtectionHandler result = new TElDSCustomKeyProtectionHandler();
			return result;
		}

        public virtual byte[] GetKey()
        {
            byte[] result = SBUtils.__Global.EmptyArray();
            return result;
        }

        public virtual void SetKey(byte[] Key)
        {
        }
		
		public virtual void Reset()
		{
		}

		/// <summary>
		/// The base never has a key.
		/// </summary>
		public virtual bool KeyAvailable()
		{
			bool result = false;
			return result;
		}
		
		public virtual void ClearCache()
		{
		}

		public class MetaClass
		{
			public static readonly TElDSCustomKeyProtectionHandler.MetaClass Instance = new MetaClass();
			protected MetaClass()
			{
			}

            public virtual Type ActualType()
            {
				return typeof(TElDSCustomKeyProtectionHandler);
            }

            public virtual Object @new()
            {
				return new TElDSCustomKeyProtectionHandler();
            }
		}



		public virtual MetaClass GetMetaClass()
		{
			return TElDSCustomKeyProtectionHandler.MetaClass.Instance;
		}
	}

} // namespace SBDataStorage

namespace SBDataStorage
{
	/// <summary>
	/// Base encoding handler. The stream, load/save and CreateInstance hooks throw an "Unsupported
	/// operation" error until overridden, while the lifecycle hooks do nothing.
	/// </summary>
	public class TElCustomDataStorageEncodingHandler : TSBComponentBase
	{
		protected internal virtual Stream CreateEncodingStream(Stream BaseStream, long Count, bool ReleaseSourceStream)
		{
			throw new EElDataStorageEncodingHandlerError("Unsupported operation");
		}

		protected internal virtual Stream CreateDecodingStream(Stream DestStream, bool ReleaseDestStream)
		{
			throw new EElDataStorageEncodingHandlerError("Unsupported operation");
		}

		/// <summary>
		/// The factory calls this on its prototype to produce each new handler. A subclass that is
		/// to be registered has to override it.
		/// </summary>
		protected internal virtual TElCustomDataStorageEncodingHandler CreateInstance()
		{
			throw new EElDataStorageEncodingHandlerError("Unsupported operation");
		}

		protected internal virtual void InternalLoad(byte[] Data)
		{
			throw new EElDataStorageEncodingHandlerError("Unsupported operation");
		}

		protected internal virtual byte[] InternalSave()
		{
			throw new EElDataStorageEncodingHandlerError("Unsupported operation");
		}

		protected internal virtual void InitializeHandler()
		{
		}

		protected internal virtual void FinalizeHandler()
		{
		}

		/// <summary>
		/// No feature is reported as supported by default.
		/// </summary>
		protected internal virtual bool IsFeatureSupported(TSBEncodingHandlerFeature Feat)
		{
			bool result = false;
			return result;
		}

		/// <summary>
		/// InitializeHandler is virtual and called from this constructor, so an override runs
		/// before the derived class's constructor body.
		/// </summary>
		public TElCustomDataStorageEncodingHandler()
		{
			this.InitializeHandler();
		}

		/// <summary>
		/// FinalizeHandler runs before the base Destroy, pairing with InitializeHandler in the
		/// constructor.
		/// </summary>
		public override void Destroy()
		{
			this.FinalizeHandler();
			base.Destroy();
		}

		public virtual void Reset()
		{
		}

		/// <summary>
		/// Empty by default. The factory compares OIDs by content, so two handlers that both keep
		/// this value would count as duplicates.
		/// </summary>
		public virtual byte[] GetOID()
		{
			byte[] result = SBUtils.__Global.EmptyArray();
			return result;
		}

		public virtual string GetDescription()
		{
			string result = "";
			return result;
		}

		public class MetaClass
		{
			public static readonly TElCustomDataStorageEncodingHandler.MetaClass Instance = new MetaClass();
			protected MetaClass()
			{
			}

            public virtual Type ActualType()
            {
				return typeof(TElCustomDataStorageEncodingHandler);
            }

            public virtual Object @new()
            {
				return new TElCustomDataStorageEncodingHandler();
            }
		}



		public virtual MetaClass GetMetaClass()
		{
			return TElCustomDataStorageEncodingHandler.MetaClass.Instance;
		}
	}

} // namespace SBDataStorage

namespace SBDataStorage
{
	/// <summary>
	/// Error raised for handler lookup, duplicate registration and unsupported operations. Each
	/// constructor passes its arguments unchanged to ESecureBlackboxError.
	/// </summary>
	public class EElDataStorageEncodingHandlerError : ESecureBlackboxError
	{
		public EElDataStorageEncodingHandlerError(string AMessage):
			base(AMessage)
		{
		}

		public EElDataStorageEncodingHandlerError(int AErrorCode, string AMessage):
			base(AErrorCode, AMessage)
		{
		}

		public EElDataStorageEncodingHandlerError(int AErrorCode, int ASupplErrorCode, string AMessage):
			base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElDataStorageEncodingHandlerError(int AErrorCode, string AMessage, Exception InnerException):
			base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElDataStorageEncodingHandlerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage):
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElDataStorageEncodingHandlerError(int AErrorCode, string AMessageFormat, string Param1):
			base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElDataStorageEncodingHandlerError(int AErrorCode, string AMessageFormat, int Param1):
			base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElDataStorageEncodingHandlerError(int AErrorCode, string AMessageFormat, string Param1, int Param2):
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElDataStorageEncodingHandlerError(int AErrorCode, string AMessageFormat, int Param1, string Param2):
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElDataStorageEncodingHandlerError(int AErrorCode, string AMessageFormat, int Param1, int Param2):
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElDataStorageEncodingHandlerError(int AErrorCode, string AMessageFormat, string Param1, string Param2):
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElDataStorageEncodingHandlerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3):
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElDataStorageEncodingHandlerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3):
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElDataStorageEncodingHandlerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4):
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElDataStorageEncodingHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1):
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElDataStorageEncodingHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1):
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElDataStorageEncodingHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2):
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElDataStorageEncodingHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2):
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElDataStorageEncodingHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2):
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

} // namespace SBDataStorage

namespace SBDataStorage
{
	/// <summary>
	/// Key protection that stores the key as a PKCS#7 envelope addressed to certificates from
	/// CertStorage. FEnvelopedData is the saved form, and FCachedKey holds the plain key after
	/// SetKey or a successful decrypt.
	/// </summary>
	public class TElDSEnvelopedDataKeyProtectionHandler : TElDSCustomKeyProtectionHandler
	{
		/// <summary>
		/// Used for encryption in SetKey and for decryption in DecryptKey. It is not owned; Destroy
		/// only drops the reference.
		/// </summary>
		protected SBCustomCertStorage.TElCustomCertStorage FCertStorage;
        /// <summary>
        /// Algorithm id passed to the encryptor. The constructor and Reset set the same default.
        /// </summary>
        protected int FAlgorithm;
		protected int FBitsInKey;
		/// <summary>
		/// Plain key. Empty means it is not known yet, which makes GetKey decrypt.
		/// </summary>
		protected byte[] FCachedKey;
		/// <summary>
		/// Recipient identifiers collected by Load. This list owns them and Reset frees them.
		/// </summary>
		protected SBLists.ArrayList FCertIDs;
		protected byte[] FEnvelopedData;
		protected bool FUseOAEP;
		protected int GetCertIDCount()
		{
			int result = this.FCertIDs.Count;
			return result;
		}

		/// <summary>
		/// Decrypts FEnvelopedData using FCertStorage and caches the result. The output buffer is
		/// sized to the envelope's length, and Decrypt lowers Cnt to the real plain length, so only
		/// the first Cnt bytes are kept. Any nonzero result code throws and leaves FCachedKey as it
		/// was.
		/// </summary>
		protected void DecryptKey()
		{
			SBMessages.TElMessageDecryptor Decr = null;
			byte[] Dec = null;
			Decr = new SBMessages.TElMessageDecryptor();
			try
			{
				Decr.DecryptionOptions = 1;
				Decr.CertStorage = this.FCertStorage;
				int Cnt = ((this.FEnvelopedData)==null)?0:(this.FEnvelopedData).Length;
				SBUtils.__Global.SetLength(ref Dec, Cnt);
				int Err = Decr.Decrypt(this.FEnvelopedData, 0, ((this.FEnvelopedData)==null)?0:(this.FEnvelopedData).Length, Dec, 0, ref Cnt);
				if (Err != 0)
				{
					throw new EElKeyProtectionHandlerError(string.Format("Decryption error ({0})", Err
					));
				}
				this.FCachedKey = SBUtils.__Global.CloneArray(Dec, 0, Cnt);
			}
			finally
			{
                // The scratch buffer is released and the decryptor freed on success and on failure
                // alike.
                SBUtils.__Global.ReleaseArray(ref Dec);
                object temp3 = Decr;
                SBUtils.__Global.FreeAndNil(ref temp3);
                Decr = (SBMessages.TElMessageDecryptor) temp3;
			}
		}

		protected SBPKCS7Utils.TElPKCS7Issuer GetCertID(int Index)
		{
			SBPKCS7Utils.TElPKCS7Issuer result = (this.FCertIDs[Index]) as SBPKCS7Utils.TElPKCS7Issuer;
			return result;
		}

        public TElDSEnvelopedDataKeyProtectionHandler()
        {
            this.FAlgorithm = 28679;
            this.FBitsInKey = 256;
            this.FCachedKey = SBUtils.__Global.EmptyArray();
            this.FCertIDs = new SBLists.ArrayList();
            this.FCertStorage = null;
            this.FEnvelopedData = SBUtils.__Global.EmptyArray();
            this.FUseOAEP = false;
        }

        /// <summary>
        /// Reset frees the recipient IDs before the list that holds them is freed.
        /// </summary>
        public override void Destroy()
        {
            this.Reset();
            object temp = this.FCertIDs;
            SBUtils.__Global.FreeAndNil(ref temp);
            this.FCertIDs = (SBLists.ArrayList) temp;
            this.FCertStorage = null;
            SBUtils.__Global.ReleaseArray(ref this.FCachedKey);
            SBUtils.__Global.ReleaseArray(ref this.FEnvelopedData);
            base.Destroy();
        }

        public override byte[] GetOID()
		{
			// The PKCS#7 envelopedData OID identifies this handler type.
			byte[] result = (byte[])SBPKCS7.__Global.SB_OID_PKCS7_ENVELOPED_DATA;
			return result;
		}

		public override string GetDescription()
		{
			string result = "PKCS7-compliant envelopedData key container handler";
			return result;
		}

		public override TElDSCustomKeyProtectionHandler CreateInstance()
		{
			TElDSCustomKeyProtectionHandler result = new TElDSEnvelopedDataKeyProtectionHandler();
			return result;
		}

		/// <summary>
		/// Parses a saved envelope. It stores the envelope, then runs the decryptor without any
		/// certificate storage only to read recipient IDs. The key itself is decrypted later, on
		/// demand.
		/// </summary>
		public override void Load(byte[] Buffer)
		{
			SBMessages.TElMessageDecryptor Decr = null;
			byte[] Dec = null;
			// Dumps the raw input, only when a dumper exists and its level is not disabled.
			if (SBUtils.__Global.Assigned(SBDumper.__Global.Dumper) && (SBDumper.TSBDumperDetailLevel.ddlDisabled != SBDumper.__Global.Dumper.Level))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Cloud", "SBDataStorage", "TElDSEnvelopedDataKeyProtectionHandler", "Load", "Buffer:");
				SBDumper.__Global.Dumper.WriteBinary((SBDumper.TSBDumperDetailLevel)(6), this.InternalObjectID, "Cloud", "SBDataStorage", "TElDSEnvelopedDataKeyProtectionHandler", "Load", Buffer, 0, ((Buffer)==null)?0:(Buffer).Length);
			}
			// Reset runs before the new buffer is stored, so recipient IDs from an earlier Load do
			// not pile up. Reset does not touch FCachedKey, so it is emptied here before the new
			// blob is loaded.
			this.Reset();
			this.FCachedKey = SBUtils.__Global.EmptyArray();
			// Stored before the decrypt attempt, so it stays in place even when the "Bad enveloped
			// data" error is thrown below.
			this.FEnvelopedData = SBUtils.__Global.CloneArray(Buffer);
			Decr = new SBMessages.TElMessageDecryptor();
			try
			{
				Decr.DecryptionOptions = 1;
				int Cnt = ((Buffer)==null)?0:(Buffer).Length;
				// Output is sized to the input, as in DecryptKey; the decrypted content is never
				// used and is released in the finally block.
				SBUtils.__Global.SetLength(ref Dec, Cnt);
				int Err = Decr.Decrypt(Buffer, 0, ((Buffer)==null)?0:(Buffer).Length, Dec, 0, ref Cnt);
				// Only these two result codes abort Load. Any other code still lets the recipient
				// IDs be collected.
				if ((Err == 8193) || (Err == 8198))
				{
					throw new EElKeyProtectionHandlerError("Bad enveloped data");
				}
				int i, to1 = Decr.CertIDCount - 1;
                i = 0; 
                if (i <= to1) 
                {
                    to1++;
					do
					{
						// Each ID is copied into a new issuer because the decryptor is freed at
						// the end of this method; the copies belong to FCertIDs.
						SBPKCS7Utils.TElPKCS7Issuer Issr = new SBPKCS7Utils.TElPKCS7Issuer();
						Issr.Assign(Decr[i]);
						this.FCertIDs.Add(Issr);
						i = i + 1;
					} while (i != to1);
				}
			}
			finally
			{
                SBUtils.__Global.ReleaseArray(ref Dec);
                object temp5 = Decr;
                SBUtils.__Global.FreeAndNil(ref temp5);
                Decr = (SBMessages.TElMessageDecryptor) temp5;
			}
		}

		/// <summary>
		/// Returns the envelope set by Load or SetKey, or an empty array on a new instance or after
		/// Reset.
		/// </summary>
		public override byte[] Save()
		{
			byte[] result = this.FEnvelopedData;
			return result;
		}

		/// <summary>
		/// Lazy: an empty cache triggers DecryptKey, which throws if decryption fails. A key
		/// obtained this way stays cached until ClearCache or Load.
		/// </summary>
		public override byte[] GetKey()
		{
			if ((((this.FCachedKey)==null)?0:(this.FCachedKey).Length) == 0)
			{
				this.DecryptKey();
			}
			byte[] result = this.FCachedKey;
			return result;
		}

        /// <summary>
        /// Encrypts Key into a new envelope for the certificates in FCertStorage with the current
        /// Algorithm, BitsInKey and UseOAEP, so these must be set first. On success the envelope
        /// replaces FEnvelopedData and Key becomes the cached key; on an error code both keep their
        /// old values. FCertIDs is not updated here.
        /// </summary>
        public override void SetKey(byte[] Key)
        {
            SBMessages.TElMessageEncryptor Encr = null;
            byte[] Enc = null;
            if (SBUtils.__Global.Assigned(SBDumper.__Global.Dumper) && (SBDumper.TSBDumperDetailLevel.ddlDisabled != SBDumper.__Global.Dumper.Level))
            {
                // Only the key length is traced, never the key bytes.
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Cloud", "SBDataStorage", "TElDSEnvelopedDataKeyProtectionHandler", "SetKey", "Key length: " + (((Key)==null)?0:(Key).Length).ToString());
            }
            Encr = new SBMessages.TElMessageEncryptor();
            try
            {
                Encr.EncryptionOptions = 2;
                Encr.CertStorage = this.FCertStorage;
                Encr.Algorithm = this.FAlgorithm;
                Encr.BitsInKey = this.FBitsInKey;
                Encr.UseUndefSize = false;
                Encr.UseOAEP = this.FUseOAEP;
                // Two-pass sizing: the first Encrypt gets a null output and outSize 0, and only
                // the size it writes to outSize is used; its result code is ignored. The second
                // call fills a buffer of that size, and its code decides success.
                int outSize = 0;
                Encr.Encrypt(Key, 0, ((Key)==null)?0:(Key).Length, Enc, 0, ref outSize);
				SBUtils.__Global.SetLength(ref Enc, outSize);
                int Err = Encr.Encrypt(Key, 0, ((Key)==null)?0:(Key).Length, Enc, 0, ref outSize);
                if (Err == 0)
                {
                    // Keeps only the first outSize bytes, since the second pass may report fewer
                    // than were allocated.
                    this.FEnvelopedData = SBUtils.__Global.CloneArray(Enc, 0, outSize);
                }
                else
                {
                    throw new EElKeyProtectionHandlerError(string.Format("Encryption error ({0})", Err
                    ));
                }
                // Stored as given, so GetKey returns it without decrypting the new envelope.
                this.FCachedKey = Key;
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref Enc);
                object temp7 = Encr;
                SBUtils.__Global.FreeAndNil(ref temp7);
                Encr = (SBMessages.TElMessageEncryptor) temp7;
            }
        }
		
		/// <summary>
		/// Frees each recipient ID, restores the algorithm, key size and OAEP defaults and empties
		/// the envelope. CertStorage stays as set.
		/// </summary>
		public override void Reset()
		{
			int i, to1 = this.FCertIDs.Count - 1;
            i = 0;
            if (i <= to1) 
            {
                to1++;
				do
				{
					SBPKCS7Utils.TElPKCS7Issuer Iss = this.FCertIDs[i] as SBPKCS7Utils.TElPKCS7Issuer;
					// The slot is nulled before freeing, so the list never holds a freed object
					// during the loop.
					this.FCertIDs[i] = null;
					object temp9 = Iss;
					SBUtils.__Global.FreeAndNil(ref temp9);
					Iss = (SBPKCS7Utils.TElPKCS7Issuer) temp9;
                    i++;
				} while (i != to1);
			}
			this.FCertIDs.Clear();
			this.FAlgorithm = 28679;
			this.FBitsInKey = 256;
			SBUtils.__Global.SetLength(ref this.FEnvelopedData, 0);
			this.FUseOAEP = false;
		}

		/// <summary>
		/// Returns true at once when a key is cached; otherwise it tries DecryptKey. A failure
		/// gives false unless DefaultExceptionHandler asks for a rethrow, so unlike GetKey this
		/// path does not normally throw.
		/// </summary>
		public override bool KeyAvailable()
		{
			bool result = false;
			if ((((this.FCachedKey)==null)?0:(this.FCachedKey).Length) > 0)
			{
				result = true;
				return result;
			}
			try
			{
				this.DecryptKey();
				result = (((this.FCachedKey)==null)?0:(this.FCachedKey).Length) > 0;
			}
			catch (Exception E)
			{
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
				{
					throw;
				}
				result = false;
			}
			return result;
		}
		
		/// <summary>
		/// Drops only the plain key. The envelope stays, so the next GetKey or KeyAvailable
		/// decrypts it again.
		/// </summary>
		public override void ClearCache()
		{
			SBUtils.__Global.SetLength(ref this.FCachedKey, 0);
		}

		/// <summary>
		/// Recipient IDs from the last Load, exposed as CertIDs. Index is not checked here.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("CertIDs")]
		public SBPKCS7Utils.TElPKCS7Issuer this[int Index]
		{
		    get { return this.GetCertID(Index); }
        }

        public int CertIDCount
        {
		    get { return this.GetCertIDCount(); }
        }

        public SBCustomCertStorage.TElCustomCertStorage CertStorage
        {
		    get { return this.FCertStorage; }
            set { this.FCertStorage = value; }
        }

        public int Algorithm
        {
		    get { return this.FAlgorithm; }
            set { this.FAlgorithm = value; }
        }

        public int BitsInKey
        {
		    get { return this.FBitsInKey; }
            set { this.FBitsInKey = value; }
        }

        public bool UseOAEP
        {
		    get { return this.FUseOAEP; }
            set { this.FUseOAEP = value; }
        }

		public new class MetaClass : TElDSCustomKeyProtectionHandler.MetaClass
		{
			public new static readonly TElDSEnvelopedDataKeyProtectionHandler.MetaClass Instance = new MetaClass();
			protected MetaClass()
			{
			}

            public override Type ActualType()
            {
				return typeof(TElDSEnvelopedDataKeyProtectionHandler);
            }

            public override Object @new()
            {
				return new TElDSEnvelopedDataKeyProtectionHandler();
            }
		}



		public override TElDSCustomKeyProtectionHandler.MetaClass GetMetaClass()
		{
			return TElDSEnvelopedDataKeyProtectionHandler.MetaClass.Instance;
		}
	}

} // namespace SBDataStorage

namespace SBDataStorage
{
	/// <summary>
	/// Error raised for key protection failures such as a malformed envelope or an encryption or
	/// decryption result code. Each constructor forwards to ESecureBlackboxError.
	/// </summary>
	public class EElKeyProtectionHandlerError : ESecureBlackboxError
	{
		public EElKeyProtectionHandlerError(string AMessage):
			base(AMessage)
		{
		}

		public EElKeyProtectionHandlerError(int AErrorCode, string AMessage):
			base(AErrorCode, AMessage)
		{
		}

		public EElKeyProtectionHandlerError(int AErrorCode, int ASupplErrorCode, string AMessage):
			base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElKeyProtectionHandlerError(int AErrorCode, string AMessage, Exception InnerException):
			base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElKeyProtectionHandlerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage):
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElKeyProtectionHandlerError(int AErrorCode, string AMessageFormat, string Param1):
			base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElKeyProtectionHandlerError(int AErrorCode, string AMessageFormat, int Param1):
			base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElKeyProtectionHandlerError(int AErrorCode, string AMessageFormat, string Param1, int Param2):
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElKeyProtectionHandlerError(int AErrorCode, string AMessageFormat, int Param1, string Param2):
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElKeyProtectionHandlerError(int AErrorCode, string AMessageFormat, int Param1, int Param2):
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElKeyProtectionHandlerError(int AErrorCode, string AMessageFormat, string Param1, string Param2):
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElKeyProtectionHandlerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3):
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElKeyProtectionHandlerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3):
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElKeyProtectionHandlerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4):
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElKeyProtectionHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1):
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElKeyProtectionHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1):
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElKeyProtectionHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2):
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElKeyProtectionHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2):
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElKeyProtectionHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2):
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

} // namespace SBDataStorage
