/*
 * Defines the abstract contract for a key container tied to a crypto provider. Keys and generic
 * objects are added, acquired, released, listed and removed by string handles, and the container
 * is created, opened, closed, committed or deleted through abstract members that subclasses
 * implement. The base class itself only stores the provider and an owner ID taken from it, routes
 * its read-only properties to abstract getters, and exposes a MetaClass singleton for type-level
 * creation.
 */
using SBBaseClasses;
using SBUtils;
using SBX509;
using SBStringList;
using System;
using System.IO;
namespace SBCryptoProv
{
    public abstract class TElCustomCryptoKeyContainer : TSBDisposableBase
    {
        /// <summary>
        /// Set once in the constructor. The CryptoProvider property returns this field directly
        /// rather than going through an abstract getter.
        /// </summary>
        protected internal TElCustomCryptoProvider FCryptoProvider;
        /// <summary>
        /// Filled at construction from CloneArray over the provider's FUniqueID; nothing in this
        /// class writes it afterwards.
        /// </summary>
        protected internal byte[] FOwnerUniqueID;

        // Properties.

        public bool IsPersistent { get { return GetIsPersistent(); } }
        public bool IsReadOnly { get { return GetIsReadOnly(); } }
        public TSBKeyContainerAccessMode AccessMode { get { return GetAccessMode(); } }
        public string ID { get { return GetID(); } }
        public TElCustomCryptoProvider CryptoProvider { get { return FCryptoProvider; } }

        /// <summary>
        /// The provider must be non-null, because the constructor reads CryptoProvider.FUniqueID,
        /// which throws NullReferenceException on a null argument.
        /// </summary>
        public TElCustomCryptoKeyContainer(TElCustomCryptoProvider CryptoProvider) : base()
        {
            FCryptoProvider = CryptoProvider;
            FOwnerUniqueID = SBUtils.__Global.CloneArray(CryptoProvider.FUniqueID);
        }
    
        // Abstract methods.

        protected internal abstract bool GetIsPersistent();
        protected internal abstract bool GetIsReadOnly();
        protected internal abstract TSBKeyContainerAccessMode GetAccessMode();
        protected internal abstract string GetID();

        /// <summary>
        /// These lifecycle members are protected internal, so outside this assembly only subclasses
        /// can create, open, close or delete a container. Callers elsewhere work with an instance
        /// that is already prepared.
        /// </summary>
        protected internal abstract void CreateNew(bool Persistent, string ID, TSBKeyContainerAccessMode AccessMode, TElCPParameters Params = null);
        protected internal abstract void Open(string ID, TSBKeyContainerAccessMode AccessMode, bool ReadOnly, TElCPParameters Params = null);
        protected internal abstract void Close(TElCPParameters Params = null);
        protected internal abstract void Delete(TElCPParameters Params = null);
        public abstract bool SupportsAccessMode(TSBKeyContainerAccessMode Mode);
        public abstract TElCustomCryptoKey AcquireKey(string Handle, TElCPParameters Params = null);
        public abstract void ReleaseKey(ref TElCustomCryptoKey Key);
        public abstract string AddKey(TElCustomCryptoKey Key, TElCPParameters Params = null);
        public abstract void AddKeyPair(TElCustomCryptoKey PubKey, TElCustomCryptoKey PrivKey, ref string PubKeyHandle, ref string PrivKeyHandle, TElCPParameters Params = null);
        public abstract void RemoveKey(string Handle, TElCPParameters Params = null);
        public abstract void RemoveKey(TElCustomCryptoKey Key, TElCPParameters Params = null);
        public abstract string GenerateKey(int Algorithm, int Bits, TElCPParameters Params = null);
        public abstract void GenerateKeyPair(int Algorithm, int Bits, ref string PubKeyHandle, ref string PrivKeyHandle, TElCPParameters Params = null);

        /// <summary>
        /// The second overload adds StartIndex and MaxCount to the same query. Both overloads fill
        /// HandleList and return an int.
        /// </summary>
        public abstract int ListKeys(TElStringList HandleList, string AssociatedWithHandle, TElCPParameters Params = null);
        public abstract int ListKeys(TElStringList HandleList, string AssociatedWithHandle, int StartIndex, int MaxCount, TElCPParameters Params = null);

        public abstract void ClearKeys();
        public abstract TElCustomCryptoObject AcquireObject(string Handle, TElCPParameters Params = null);
        public abstract void ReleaseObject(ref TElCustomCryptoObject Obj);
        public abstract string AddObject(TElCustomCryptoObject Obj, TElCPParameters Params = null);
        public abstract string AddObject(byte[] ObjectType, TElCPParameters Params = null);
        public abstract string AddObject(byte[] ObjectType, byte[] Data, int StartIndex, int Size, TElCPParameters Params = null);
        public abstract string AddObject(byte[] ObjectType, Stream Stream, long Count, TElCPParameters Params = null);
        
        public abstract void RemoveObject(string Handle, TElCPParameters Params = null);
        public abstract void RemoveObject(TElCustomCryptoObject Obj, TElCPParameters Params = null);
        public abstract int ListObjects(TElStringList HandleList, byte[] ObjectType, string AssociatedWithHandle, TElCPParameters Params = null);
        public abstract int ListObjects(TElStringList HandleList, byte[] ObjectType, string AssociatedWithHandle, int StartIndex, int MaxCount, TElCPParameters Params = null);

        public abstract void ClearObjects();
        public abstract TElCustomCryptoKeyContainer Clone(TElCPParameters Params = null);
        public abstract void Lock();
        public abstract void Unlock();

        public abstract void Update(TElCPParameters Params = null);
        public abstract void Commit(TElCPParameters Params = null);
        public abstract void Persistentiate(TElCPParameters Params = null);

        /// <summary>
        /// Properties and attributes are keyed by byte arrays. The getters take a Default, and the
        /// attribute getter also reports back through the ref Protected flag.
        /// </summary>
        public abstract byte[] GetContainerProp(byte[] PropID, byte[] Default = null);
        public abstract void SetContainerProp(byte[] PropID, byte[] Value);
        public abstract byte[] GetContainerAttribute(byte[] AttrID, ref bool Protected, byte[] Default = null);
        public abstract void SetContainerAttribute(byte[] AttrID, byte[] AttrValue, bool Protected);

        // Meta stuff.

        public virtual MetaClass GetMetaClass() { return MetaClass.Instance; }

        public class MetaClass
        {
            public static readonly MetaClass Instance = new MetaClass();
            /// <summary>
            /// Protected, so the only base instance is Instance, while derived meta classes can
            /// still be built.
            /// </summary>
            protected MetaClass() {}

            public virtual Type ActualType() { return typeof(TElCustomCryptoKeyContainer); }

            public virtual Object @new(TElCustomCryptoProvider CryptoProvider) 
            {
                throw new Exception("abstract method");
            }
        }

    }
}
