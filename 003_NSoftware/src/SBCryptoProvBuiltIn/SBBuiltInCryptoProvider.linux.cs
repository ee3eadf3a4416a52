/*
 * Stores and exposes the entries of a built-in crypto provider's key container, and the keys that
 * sit on top of them. Each element info holds a set of unprotected attributes and one encapsulated
 * element. An override called from the base constructor picks the element's concrete type: key,
 * object or attribute. LoadFromTag and SaveToTag read and write that pair as an ASN.1 SEQUENCE of
 * two SEQUENCEs. TElBuiltInCryptoKey reaches its properties and attributes through FContext,
 * working on the innermost element of the context's object while that element is unprotected.
 * TElCustomCryptoKey defines the abstract key contract and a length-prefixed public export format
 * ending in a SHA-256 digest.
 */
using System;
using SBBaseClasses;
using SBASN1Tree;
using SBRDN;
using SBCryptoProv;
using static SBUtils.__Global;
using static SBCryptoProvUtils.__Global;
using static SBSHA2.__Global;
using static SBCryptoProv.__Global;

namespace SBCryptoProvBuiltIn
{
	/// <summary>
	/// Container entry whose encapsulated element is a key; the base constructor calls the override
	/// below, so EncapsulatedKey is set as soon as construction finishes.
	/// </summary>
	public class TElBuiltInCryptoKeyContainerFileKeyInfo : TElBuiltInCryptoKeyContainerFileElementInfo
	{
		/// <summary>
		/// Runs from inside the base constructor, before this class's constructor body.
		/// FCryptoProvider and FOwner are already assigned by then.
		/// </summary>
		protected internal override TElBuiltInCryptoKeyContainerFileEncapsulatedElement CreateEncapsulatedElement()
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement result = new TElBuiltInCryptoKeyContainerFileEncapsulatedKey(FCryptoProvider, FOwner);
			return result;
		}
		
		/// <summary>
		/// The as-cast returns null only if FEncapsulatedElement was replaced by something other
		/// than the key type created above.
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerFileEncapsulatedKey GetEncapsulatedElement()
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedKey result = (FEncapsulatedElement as TElBuiltInCryptoKeyContainerFileEncapsulatedKey);
			return result;
		}
		
		public TElBuiltInCryptoKeyContainerFileEncapsulatedKey EncapsulatedKey
		{
			get { return this.GetEncapsulatedElement(); }
		}
		
		public TElBuiltInCryptoKeyContainerFileKeyInfo(TElCustomCryptoProvider CryptoProv, TElBuiltInCryptoKeyContainerFile Owner): base(CryptoProv, Owner)
		{
		}
	}
	
	/// <summary>
	/// Base for container entries: a pair of unprotected attributes and one encapsulated element.
	/// Subclasses must override CreateEncapsulatedElement, because this class's version throws and
	/// is reached from the constructor.
	/// </summary>
	public class TElBuiltInCryptoKeyContainerFileElementInfo : TSBDisposableBase
	{
		protected internal TElCustomCryptoProvider FCryptoProvider;
		protected internal TElBuiltInCryptoKeyContainerFile FOwner;
		/// <summary>
		/// Attributes stored outside any protection, written as the first child SEQUENCE of the
		/// entry.
		/// </summary>
		protected internal TElRelativeDistinguishedName FUnprotAttributes;
		/// <summary>
		/// Created once in the constructor and freed in Destroy. Load, save and Reset all work on
		/// this same instance.
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerFileEncapsulatedElement FEncapsulatedElement;
		/// <summary>
		/// Protection settings handed down to the encapsulated element just before it is loaded;
		/// this class never creates or frees this value.
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerFileProtectionInfo FInheritedProtection;
		/// <summary>
		/// Free integer for callers; Reset sets it back to 0.
		/// </summary>
		protected internal int FTag;
		/// <summary>
		/// Fallback that throws, so a subclass that does not override this cannot be constructed.
		/// </summary>
		protected internal virtual TElBuiltInCryptoKeyContainerFileEncapsulatedElement CreateEncapsulatedElement()
		{
			throw new EElBuiltInCryptoKeyContainerFileError(88068, "Method not implemented");
		}
		
		/// <summary>
		/// The order matters: the provider and owner are stored before the virtual factory call so
		/// overrides can pass them on. Reset runs last because it uses both the attribute set and
		/// the new element.
		/// </summary>
		public TElBuiltInCryptoKeyContainerFileElementInfo(TElCustomCryptoProvider CryptoProv, TElBuiltInCryptoKeyContainerFile Owner)
		{
			this.FCryptoProvider = CryptoProv;
			this.FOwner = Owner;
			this.FUnprotAttributes = new TElRelativeDistinguishedName();
			this.FEncapsulatedElement = this.CreateEncapsulatedElement();
			this.Reset();
		}
		
		/// <summary>
		/// Reset runs first because it calls into the two objects that are freed right after it.
		/// </summary>
		public override void Destroy()
		{
			this.Reset();
			{
				// FreeAndNil takes an object by ref, so each field goes through a temporary and
				// the null result is written back to the field.
				object __temp_obj_0 = this.FUnprotAttributes;
				FreeAndNil(ref __temp_obj_0);
				this.FUnprotAttributes = (TElRelativeDistinguishedName) __temp_obj_0;
			}
			{
				object __temp_obj_1 = this.FEncapsulatedElement;
				FreeAndNil(ref __temp_obj_1);
				this.FEncapsulatedElement = (TElBuiltInCryptoKeyContainerFileEncapsulatedElement) __temp_obj_1;
			}
			base.Destroy();
		}
		
		/// <summary>
		/// Expects a SEQUENCE (tag 48) with exactly two children: a SEQUENCE of unprotected
		/// attributes, then a constrained tag holding the encapsulated element. Any other shape
		/// raises the same format error before any state changes.
		/// </summary>
		public void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			if (Tag.TagId != 48)
				throw new EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
			if ((Tag.Count != 2) || (!Tag.GetField(0).CheckType(48, true)) || (!Tag.GetField(1).IsConstrained))
				throw new EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
			this.FUnprotAttributes.LoadFromTag(((TElASN1ConstrainedTag)(Tag.GetField(0))), false);
			// Set before LoadFromTag so the element can use the inherited protection while it
			// parses.
			this.FEncapsulatedElement.InheritedProtection = this.FInheritedProtection;
			this.FEncapsulatedElement.LoadFromTag(((TElASN1ConstrainedTag)(Tag.GetField(1))));
		}
		
		/// <summary>
		/// Writes the same two-child layout that LoadFromTag accepts. Clearing first drops any
		/// fields that were already in Tag, so calling this twice on one tag gives the same result.
		/// </summary>
		public void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			Tag.Clear();
			Tag.TagId = 48;
			// AddField(true) adds a constrained child and returns its index, which GetField turns
			// back into the tag object.
			TElASN1ConstrainedTag t = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
			t.TagId = 48;
			this.FUnprotAttributes.SaveToTag(t);
			// The second child is always written as a SEQUENCE, which passes LoadFromTag's check
			// that it is constrained.
			t = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
			t.TagId = 48;
			this.FEncapsulatedElement.SaveToTag(t);
		}
		
		/// <summary>
		/// Clears the data but keeps both owned objects, so the entry can be loaded again without
		/// being rebuilt.
		/// </summary>
		public void Reset()
		{
			this.FUnprotAttributes.Clear();
			this.FEncapsulatedElement.Reset();
			this.FTag = 0;
		}
		
		/// <summary>
		/// Follows the FInnerElement chain to its end. With no inner elements the result is the
		/// entry's own encapsulated element, so it is non-null whenever FEncapsulatedElement is.
		/// </summary>
		public TElBuiltInCryptoKeyContainerFileEncapsulatedElement GetInnermostElement()
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement result = this.FEncapsulatedElement;
			while (result.FInnerElement != null)
				result = result.FInnerElement;
			return result;
		}
		
		public TElBuiltInCryptoKeyContainerFileProtectionInfo InheritedProtection
		{
			get { return this.FInheritedProtection; }
			set { this.FInheritedProtection = value; }
		}
		
		public TElRelativeDistinguishedName UnprotAttributes
		{
			get { return this.FUnprotAttributes; }
		}
		
		public TElBuiltInCryptoKeyContainerFileEncapsulatedElement EncapsulatedElement
		{
			get { return this.FEncapsulatedElement; }
		}
		
		public int Tag
		{
			get { return this.FTag; }
			set { this.FTag = value; }
		}
	}
	
	/// <summary>
	/// Container entry whose encapsulated element is a generic object; it mirrors the key entry,
	/// with the object type created in the factory.
	/// </summary>
	public class TElBuiltInCryptoKeyContainerFileObjectInfo : TElBuiltInCryptoKeyContainerFileElementInfo
	{
		protected internal override TElBuiltInCryptoKeyContainerFileEncapsulatedElement CreateEncapsulatedElement()
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement result = new TElBuiltInCryptoKeyContainerFileEncapsulatedObject(FCryptoProvider, FOwner);
			return result;
		}
		
		protected internal TElBuiltInCryptoKeyContainerFileEncapsulatedObject GetEncapsulatedElement()
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedObject result = (FEncapsulatedElement as TElBuiltInCryptoKeyContainerFileEncapsulatedObject);
			return result;
		}
		
		public TElBuiltInCryptoKeyContainerFileEncapsulatedObject EncapsulatedObject
		{
			get { return this.GetEncapsulatedElement(); }
		}
		
		public TElBuiltInCryptoKeyContainerFileObjectInfo(TElCustomCryptoProvider CryptoProv, TElBuiltInCryptoKeyContainerFile Owner): base(CryptoProv, Owner)
		{
		}
	}
	
	/// <summary>
	/// Container entry whose encapsulated element is an attribute; it mirrors the key entry, with
	/// the attribute type created in the factory.
	/// </summary>
	public class TElBuiltInCryptoKeyContainerFileAttributeInfo : TElBuiltInCryptoKeyContainerFileElementInfo
	{
		protected internal override TElBuiltInCryptoKeyContainerFileEncapsulatedElement CreateEncapsulatedElement()
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement result = new TElBuiltInCryptoKeyContainerFileEncapsulatedAttribute(FCryptoProvider, FOwner);
			return result;
		}
		
		protected internal TElBuiltInCryptoKeyContainerFileEncapsulatedAttribute GetEncapsulatedElement()
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedAttribute result = (FEncapsulatedElement as TElBuiltInCryptoKeyContainerFileEncapsulatedAttribute);
			return result;
		}
		
		public TElBuiltInCryptoKeyContainerFileEncapsulatedAttribute EncapsulatedAttribute
		{
			get { return this.GetEncapsulatedElement(); }
		}
		
		public TElBuiltInCryptoKeyContainerFileAttributeInfo(TElCustomCryptoProvider CryptoProv, TElBuiltInCryptoKeyContainerFile Owner): base(CryptoProv, Owner)
		{
		}
	}
	
	/// <summary>
	/// Shared base for the built-in provider's keys. It stores mode, IV, value and handle, and
	/// links key properties and attributes to a container entry through FContext.
	/// </summary>
	public abstract class TElBuiltInCryptoKey : TElCustomCryptoKey
	{
		public new class MetaClass : TElCustomCryptoKey.MetaClass
		{
			public static new readonly MetaClass Instance;
			protected MetaClass()
			{
			}
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			public override Type ActualType()
			{
				return typeof(TElBuiltInCryptoKey);
			}
			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				throw new Exception("abstract method");
			}
		}
		/// <summary>
		/// Stored and returned as is; this class gives it no meaning.
		/// </summary>
		protected internal int FMode;
		protected internal byte[] FIV;
		protected internal byte[] FValue;
		protected internal TElCustomCryptoKeyContainer FKeyContainer;
		/// <summary>
		/// Expected to be a TElBuiltInCryptoKeyContainerObjectContext; the property and attribute
		/// methods cast it to reach the container entry.
		/// </summary>
		protected internal object FContext;
		/// <summary>
		/// Zero after Reset; GetKeyHandle turns it into a string.
		/// </summary>
		protected internal long FHandle;
		protected internal override int GetMode()
		{
			var result = FMode;
			return result;
		}
		
		protected internal override void SetMode(int Value)
		{
			FMode = Value;
		}
		
		protected internal override byte[] GetIV()
		{
			var result = FIV;
			return result;
		}
		
		/// <summary>
		/// Stores the result of CloneArray rather than the caller's array, and Destroy releases it
		/// with ReleaseArray. SetValue below follows the same rule.
		/// </summary>
		protected internal override void SetIV(byte[] Value)
		{
			FIV = CloneArray(Value);
		}
		
		protected internal override byte[] GetValue()
		{
			var result = FValue;
			return result;
		}
		
		protected internal override void SetValue(byte[] Value)
		{
			FValue = CloneArray(Value);
		}
		
		protected internal override string GetKeyHandle()
		{
			string result = GetStringFromInt64(FHandle);
			return result;
		}
		
		/// <summary>
		/// Releases the IV and value arrays before the base class frees the owner ID.
		/// </summary>
		public override void Destroy()
		{
			ReleaseArray(ref FIV);
			ReleaseArray(ref FValue);
			base.Destroy();
		}
		
		/// <summary>
		/// Only the handle is cleared; mode, IV and value keep their contents.
		/// </summary>
		public override void Reset()
		{
			FHandle = 0;
		}
		
		/// <summary>
		/// Throws for every algorithm; built-in keys keep the algorithm they were created with.
		/// </summary>
		public override void ChangeAlgorithm(int Algorithm)
		{
			throw new EElCryptoProviderError(88089, "The algorithm cannot be changed");
		}
		
		/// <summary>
		/// Both preparation calls throw, so CancelPreparation has nothing to undo and
		/// AsyncOperationFinished can always report false.
		/// </summary>
		public override void PrepareForEncryption(bool MultiUse = false)
		{
			throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
		}
		
		public override void PrepareForSigning(bool MultiUse = false)
		{
			throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
		}
		
		public override void CancelPreparation()
		{
		}
		
		public override bool AsyncOperationFinished()
		{
			bool result = false;
			return result;
		}
		
		/// <summary>
		/// Returns Default if there is no context, if the innermost element is protected, or if
		/// PropID is none of the four known IDs. Otherwise the value comes from the element's key
		/// fields, read through an as-cast to the encapsulated key type.
		/// </summary>
		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement element;
			var result = Default;
			if (FContext != null)
			{
				// Props live on the innermost element of the context's object, not on the outer
				// wrapper that holds protection layers.
				element = ((FContext as TElBuiltInCryptoKeyContainerObjectContext).FObject.GetInnermostElement());
				if (element != null && element.IsUnprotected)
				{
					if (CompareContent(PropID, SB_KEYPROP_ID))
						result = ((element as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).ID);
					else if (CompareContent(PropID, SB_KEYPROP_LABEL))
						result = ((element as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).ObjLabel);
					else if (CompareContent(PropID, SB_KEYPROP_SUBJECT))
						result = ((element as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).Subject);
					else if (CompareContent(PropID, SB_KEYPROP_ISSUER))
						result = ((element as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).Issuer);
					else
						result = Default;
				}
			}
			return result;
		}
		
		/// <summary>
		/// With no context the call does nothing. With a protected element it throws. An unknown
		/// PropID is ignored, and known IDs store the result of CloneArray(Value) in the matching
		/// key field.
		/// </summary>
		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			if (FContext == null)
				return;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement element = ((FContext as TElBuiltInCryptoKeyContainerObjectContext).FObject.GetInnermostElement());
			if (element != null && element.IsUnprotected)
			{
				if (CompareContent(PropID, SB_KEYPROP_ID))
					(element as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).ID = CloneArray(Value);
				else if (CompareContent(PropID, SB_KEYPROP_LABEL))
					(element as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).ObjLabel = CloneArray(Value);
				else if (CompareContent(PropID, SB_KEYPROP_SUBJECT))
					(element as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).Subject = CloneArray(Value);
				else if (CompareContent(PropID, SB_KEYPROP_ISSUER))
					(element as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).Issuer = CloneArray(Value);
			}
			else
				throw new EElBuiltInCryptoProviderError(88124, "Cannot change object");
		}
		
		/// <summary>
		/// Looks AttrID up in the innermost element's attribute list while that element is
		/// unprotected. When it is not found, the result is Default and Protected stays false.
		/// </summary>
		public override byte[] GetKeyAttribute(byte[] AttrID, ref bool Protected, byte[] Default = null)
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement element;
			int i;
			var result = Default;
			Protected = false;
			element = ((FContext as TElBuiltInCryptoKeyContainerObjectContext).FObject.GetInnermostElement());
			if (element != null && element.IsUnprotected)
			{
				i = element.Attributes.IndexOf(AttrID);
				if (i >= 0)
				{
					result = element.Attributes[i];
					Protected = true;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Replaces the value of an existing AttrID or adds a new entry with flag 0. When the
		/// innermost element is protected, nothing is written and no error is raised.
		/// </summary>
		public override void SetKeyAttribute(byte[] AttrID, byte[] AttrValue, bool Protected)
		{
			{
				TElBuiltInCryptoKeyContainerFileEncapsulatedElement element = ((FContext as TElBuiltInCryptoKeyContainerObjectContext).FObject.GetInnermostElement());
				if (element != null && element.IsUnprotected)
				{
					int i = element.Attributes.IndexOf(AttrID);
					if (i >= 0)
						element.Attributes[i] = AttrValue;
					else
						element.Attributes.Add(AttrID, AttrValue, 0);
				}
			}
		}
		
		/// <summary>
		/// Both comparison methods throw for built-in keys instead of using the base class's
		/// unsupported-operation error.
		/// </summary>
		public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = null)
		{
			throw new EElBuiltInCryptoProviderError(88068, "Method not implemented");
		}
		
		public override bool Matches(TElCustomCryptoKey Source, TElCPParameters Params = null)
		{
			throw new EElBuiltInCryptoProviderError(88068, "Method not implemented");
		}
		
		/// <summary>
		/// Persistentiate, Update and Commit do nothing for built-in keys; changes made through
		/// SetKeyProp and SetKeyAttribute go straight into the container element.
		/// </summary>
		public override void Persistentiate(TElCPParameters Params = null)
		{
		}
		
		public override void Update(TElCPParameters Params = null)
		{
		}
		
		public override void Commit(TElCPParameters Params = null)
		{
		}
		
		/// <summary>
		/// Returns the built-in class reference, so code that uses metaclasses sees this type
		/// instead of TElCustomCryptoKey.
		/// </summary>
		public override TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return TElBuiltInCryptoKey.MetaClass.Instance;
		}
		protected TElBuiltInCryptoKey(TElCustomCryptoProvider CryptoProvider): base(CryptoProvider)
		{
		}
	}
	
	/// <summary>
	/// Per-unit class with an empty constructor, based on the namespace's __Global.
	/// </summary>
	public class Unit : __Global
	{
		public Unit()
		{
		}
	}
	
}
namespace SBCryptoProv
{
	/// <summary>
	/// Abstract contract for provider keys. Public properties forward to the protected abstract
	/// getters and setters, and the constructor records the owning provider and a copy of its
	/// unique ID.
	/// </summary>
	public abstract class TElCustomCryptoKey : TSBDisposableBase
	{
		/// <summary>
		/// Class-reference singleton; the static constructor creates Instance once for each
		/// metaclass type.
		/// </summary>
		public class MetaClass
		{
			public static readonly MetaClass Instance;
			protected MetaClass()
			{
			}
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			public virtual Type ActualType()
			{
				return typeof(TElCustomCryptoKey);
			}
			public virtual object @new(TElCustomCryptoProvider CryptoProvider)
			{
				throw new Exception("abstract method");
			}
		}
		/// <summary>
		/// Taken from CryptoProvider.FUniqueID when the key is built and released in Destroy.
		/// </summary>
		protected internal byte[] FOwnerUniqueID;
		protected internal TElCustomCryptoProvider FCryptoProvider;
		protected internal abstract bool GetIsPublic();
		protected internal abstract bool GetIsSecret();
		protected internal abstract bool GetIsExportable();
		protected internal abstract bool GetIsPersistent();
		protected internal abstract bool GetIsValid();
		protected internal abstract int GetBits();
		protected internal abstract int GetAlgorithm();
		protected internal abstract TElCustomCryptoKeyContainer GetKeyContainer();
		protected internal abstract int GetMode();
		protected internal abstract void SetMode(int Value);
		protected internal abstract byte[] GetIV();
		protected internal abstract void SetIV(byte[] Value);
		protected internal abstract byte[] GetValue();
		protected internal abstract void SetValue(byte[] Value);
		protected internal abstract string GetKeyHandle();
		public abstract void Reset();
		public abstract void Generate(int Bits, TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null);
		public abstract void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null);
		public abstract void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null);
		public abstract void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null);
		public abstract void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null);
		public abstract TElCustomCryptoKey Clone(TElCPParameters Params = null);
		public abstract TElCustomCryptoKey ClonePublic(TElCPParameters Params = null);
		public abstract void ClearPublic();
		public abstract void ClearSecret();
		public abstract byte[] GetKeyProp(byte[] PropID, byte[] Default = null);
		public abstract void SetKeyProp(byte[] PropID, byte[] Value);
		public abstract byte[] GetKeyAttribute(byte[] AttrID, ref bool Protected, byte[] Default = null);
		public abstract void SetKeyAttribute(byte[] AttrID, byte[] AttrValue, bool Protected);
		public abstract void ChangeAlgorithm(int Algorithm);
		public abstract void PrepareForEncryption(bool MultiUse = false);
		public abstract void PrepareForSigning(bool MultiUse = false);
		public abstract void CancelPreparation();
		public abstract bool AsyncOperationFinished();
		public abstract void Persistentiate(TElCPParameters Params = null);
		public abstract void Update(TElCPParameters Params = null);
		public abstract void Commit(TElCPParameters Params = null);
		/// <summary>
		/// Writes the export blob: algorithm (2 bytes, big-endian), key length (2), key, IV length
		/// (2), IV, then a 32-byte SHA-256 digest of all the bytes before it. Null Key or IV counts
		/// as length 0.
		/// </summary>
		protected internal void InternalExportPublic(int Algorithm, byte[] Key, byte[] IV, ref byte[] Buffer, int StartIndex, ref int Size)
		{
			int keyLen = (Key != null) ? Key.Length : 0;
			int ivLen = (IV != null) ? IV.Length : 0;
			// 38 is the fixed overhead: three 2-byte fields plus the 32-byte digest. Example: a
			// 16-byte key and 16-byte IV need 38 + 16 + 16 = 70 bytes.
			int requiredSize = 38 + keyLen + ivLen;
			if (Size < requiredSize)
			{
				// A Size of 0 is a query: it returns the needed size and writes nothing. Any other
				// value that is too small throws.
				if (Size == 0)
				{
					Size = requiredSize;
					return;
				}
				else
					throw new EElCryptoProviderError(88080, "Buffer too small");
			}
			// A larger Size is cut back to the exact byte count written. The Buffer length from
			// StartIndex is not checked here, so the caller must supply that room.
			Size = requiredSize;
			// Each length and the algorithm are written as their low 16 bits, high byte first.
			Buffer[StartIndex] = (byte) ((Algorithm >> 8) & 0xFF);
			Buffer[StartIndex + 1] = (byte) (Algorithm & 0xFF);
			Buffer[StartIndex + 2] = (byte) ((keyLen >> 8) & 0xFF);
			Buffer[StartIndex + 3] = (byte) (keyLen & 0xFF);
			SBMove(Key, 0, Buffer, StartIndex + 4, keyLen);
			Buffer[StartIndex + 4 + keyLen] = (byte) ((ivLen >> 8) & 0xFF);
			Buffer[StartIndex + 5 + keyLen] = (byte) (ivLen & 0xFF);
			SBMove(IV, 0, Buffer, StartIndex + 6 + keyLen, ivLen);
			// The digest covers Size - 32 bytes from StartIndex, which is everything written so
			// far. In the 70-byte example it hashes bytes 0 to 37 and stores the digest at offset
			// 38.
			byte[] hash = DigestToByteArray256(HashSHA256(Buffer, StartIndex, (uint) (Size - 32)));
			SBMove(hash, 0, Buffer, StartIndex + 6 + keyLen + ivLen, 32);
			hash = null;
		}
		
		/// <summary>
		/// Reads CryptoProvider.FUniqueID right away, so CryptoProvider must not be null.
		/// </summary>
		public TElCustomCryptoKey(TElCustomCryptoProvider CryptoProvider)
		{
			FCryptoProvider = CryptoProvider;
			FOwnerUniqueID = CloneArray(CryptoProvider.FUniqueID);
		}
		public override void Destroy()
		{
			ReleaseArray(ref FOwnerUniqueID);
			base.Destroy();
		}
		/// <summary>
		/// Object-valued properties are not supported at this level: both the getter and setter
		/// throw unless a subclass overrides them.
		/// </summary>
		public virtual object GetKeyObjectProp(byte[] PropID, object Default = null)
		{
			throw new EElCryptoProviderError(88069, "Invalid key property");
		}
		public virtual void SetKeyObjectProp(byte[] PropID, object Value)
		{
			throw new EElCryptoProviderError(88069, "Invalid key property");
		}
		/// <summary>
		/// Default comparison methods throw as unsupported; a key type must override them to
		/// compare keys.
		/// </summary>
		public virtual bool Equals(TElCustomCryptoKey Key, bool PublicOnly, TElCPParameters Params = null)
		{
			throw new EElCryptoProviderError(88067, "Unsupported operation");
		}
		public virtual bool Matches(TElCustomCryptoKey Key, TElCPParameters Params = null)
		{
			throw new EElCryptoProviderError(88067, "Unsupported operation");
		}
		/// <summary>
		/// Each public property below calls the matching protected member, so a subclass controls
		/// the behavior through the abstract getters and setters.
		/// </summary>
		public bool IsPublic
		{
			get { return this.GetIsPublic(); }
		}
		public bool IsSecret
		{
			get { return this.GetIsSecret(); }
		}
		public bool IsExportable
		{
			get { return this.GetIsExportable(); }
		}
		public bool IsPersistent
		{
			get { return this.GetIsPersistent(); }
		}
		public bool IsValid
		{
			get { return this.GetIsValid(); }
		}
		public int Bits
		{
			get { return this.GetBits(); }
		}
		public int Algorithm
		{
			get { return this.GetAlgorithm(); }
		}
		public byte[] Value
		{
			get { return this.GetValue(); }
			set { this.SetValue(value); }
		}
		public byte[] IV
		{
			get { return this.GetIV(); }
			set { this.SetIV(value); }
		}
		public int Mode
		{
			get { return this.GetMode(); }
			set { this.SetMode(value); }
		}
		public TElCustomCryptoProvider CryptoProvider
		{
			get { return FCryptoProvider; }
		}
		public TElCustomCryptoKeyContainer KeyContainer
		{
			get { return this.GetKeyContainer(); }
		}
		public string KeyHandle
		{
			get { return this.GetKeyHandle(); }
		}
		/// <summary>
		/// Subclasses override this to return their own singleton, as TElBuiltInCryptoKey does.
		/// </summary>
		public virtual TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return TElCustomCryptoKey.MetaClass.Instance;
		}
	}
	
}
namespace SBCryptoProvBuiltIn
{
	/// <summary>
	/// Error type for the built-in provider; each constructor passes its arguments unchanged to the
	/// matching EElCryptoProviderError constructor.
	/// </summary>
	public class EElBuiltInCryptoProviderError : EElCryptoProviderError
	{
		public EElBuiltInCryptoProviderError(string AMessage): base(AMessage)
		{
		}
		
		public EElBuiltInCryptoProviderError(int AErrorCode, string AMessage): base(AErrorCode, AMessage)
		{
		}
		
		public EElBuiltInCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessage): base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElBuiltInCryptoProviderError(int AErrorCode, string AMessage, Exception InnerException): base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElBuiltInCryptoProviderError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage): base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		public EElBuiltInCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1): base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElBuiltInCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1): base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElBuiltInCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2): base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElBuiltInCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, string Param2): base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElBuiltInCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2): base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElBuiltInCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, string Param2): base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElBuiltInCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3): base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElBuiltInCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3): base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElBuiltInCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4): base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElBuiltInCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElBuiltInCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElBuiltInCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElBuiltInCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElBuiltInCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
	
}
namespace SBCryptoProv
{
	/// <summary>
	/// Base error type for crypto providers; each constructor passes its arguments unchanged to the
	/// matching EZalreNoError constructor.
	/// </summary>
	public class EElCryptoProviderError : EZalreNoError
	{
		public EElCryptoProviderError(string AMessage): base(AMessage)
		{
		}
		
		public EElCryptoProviderError(int AErrorCode, string AMessage): base(AErrorCode, AMessage)
		{
		}
		
		public EElCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessage): base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElCryptoProviderError(int AErrorCode, string AMessage, Exception InnerException): base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElCryptoProviderError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage): base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		public EElCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1): base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1): base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2): base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, string Param2): base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2): base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, string Param2): base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3): base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3): base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4): base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2): base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
	
}
