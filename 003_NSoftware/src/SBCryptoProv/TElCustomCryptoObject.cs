/*
 * Defines the abstract base for objects held by a crypto provider. Subclasses supply
 * exportability, persistence, handle, size, property, attribute and data access, and the base
 * exposes these through read-only properties that forward to the abstract getters. The constructor
 * records the owning provider and the result of CloneArray on its FUniqueID, and leaves the key
 * container field for subclasses to set. ObjectType is read through GetObjectProp with an empty
 * default. MetaClass gives a per-type singleton that reports the concrete type and can build an
 * instance from a provider.
 */
using System;
using System.IO;

using SBUtils;
using SBBaseClasses;

namespace SBCryptoProv
{
    public abstract class TElCustomCryptoObject : TSBDisposableBase
    {
            
        /// <summary>
        /// Filled from the provider's FUniqueID in the constructor, so it records which provider
        /// created the object.
        /// </summary>
        protected internal byte[] FOwnerUniqueID;
        protected internal TElCustomCryptoProvider FCryptoProvider;
        protected internal TElCustomCryptoKeyContainer FKeyContainer;

        
        protected internal abstract bool GetIsExportable();
        protected internal abstract bool GetIsPersistent();
        protected internal abstract string GetObjectHandle();
        protected internal abstract long GetSize();

        protected internal byte[] GetObjectType()
        {
            byte[] result = default;
            // Passes an empty array as the default, so a subclass with no type to report hands
            // that empty value back.
            result = GetObjectProp(__Global.SB_OBJPROP_OBJECT_TYPE, SBUtils.__Global.EmptyArray());
            return result;
        }
        
        
        public TElCustomCryptoObject(TElCustomCryptoProvider CryptoProvider)
        {
            FCryptoProvider = CryptoProvider;
            // CryptoProvider must be non-null, because its FUniqueID is read here.
            FOwnerUniqueID = SBUtils.__Global.CloneArray(CryptoProvider.FUniqueID);
        }
        
        public abstract TElCustomCryptoObject Clone(TElCPParameters Params = null);
        
        
        
        public abstract void Clear();
        
        // This method is not supposed to clear object type/category this is done in
        // crypto container's ObjectInit() method
        public abstract void Reset();
        
        public abstract void Persistentiate(TElCPParameters Params = null);
        
        public abstract void Update(TElCPParameters Params = null);
        
        public abstract void Commit(TElCPParameters Params = null);
        
        public abstract byte[] GetObjectProp(byte[] PropID, byte[] Default = null);
        
        public abstract void SetObjectProp(byte[] PropID, byte[] Value);
        
        public abstract byte[] GetObjectAttribute(byte[] AttrID, ref Boolean Protected, byte[] Default = null);
        
        public abstract void SetObjectAttribute(byte[] AttrID, byte[] AttrValue, Boolean Protected);
        
        public abstract void GetData(System.IO.Stream Stream);
        public abstract byte[] GetData();
        
        public abstract void PutData(System.IO.Stream Stream);
        
        public abstract void PutData(byte[] Data, int StartIndex, int Count);
        
        /// <summary>
        /// Subclasses override this to return their own MetaClass.Instance, so code holding only a
        /// base reference can learn the concrete type or create another object of it.
        /// </summary>
        public virtual MetaClass GetMetaClass()
        {
            return TElCustomCryptoObject.MetaClass.Instance;
        }

        public class MetaClass
        {
            public static readonly MetaClass Instance;
            
			protected MetaClass() { }
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			public virtual Type ActualType()
			{
				return typeof(TElCustomCryptoObject);
			}
			
			/// <summary>
			/// The base has no concrete type to build, so it throws; subclass metaclasses override
			/// this to construct their own object.
			/// </summary>
			public virtual object @new(TElCustomCryptoProvider CryptoProvider)
			{
				throw new Exception("abstract method");
			}
        }
        
        public bool IsExportable {
			get {
				return GetIsExportable();
			}
		}
		
		public bool IsPersistent {
			get {
				return GetIsPersistent();
			}
		}
		
		public long Size {
			get {
				return GetSize();
			}
		}
		
		public TElCustomCryptoProvider CryptoProvider {
			get {
				return FCryptoProvider;
			}
		}
		
		public TElCustomCryptoKeyContainer KeyContainer {
			get {
				return FKeyContainer;
			}
		}
		
		public string ObjectHandle {
			get {
				return GetObjectHandle();
			}
		}
		
		public byte[] ObjectType {
			get {
                return GetObjectType();
			}
		}
    }
}
