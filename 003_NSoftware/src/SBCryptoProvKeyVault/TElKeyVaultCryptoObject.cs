/*
 * Represents a vault object, always reported as an X.509 certificate, that the object itself knows
 * only by name. Exportability, size and data are fetched from the TElKeyVaultCryptoProvider by
 * FName on each call. The name is set through SetObjectProp with the ID property or copied by
 * Clone, and Reset clears it together with the key container. Writes are refused: PutData, Commit
 * and Update throw, while Persistentiate and SetObjectAttribute do nothing. MetaClass lets generic
 * code create instances for a given provider.
 */
namespace SBCryptoProvKeyVault
{
	using SBCryptoProv;
	using SBKeyVault;
	using System;
	using System.IO;
	using SBCryptoProvKeyVault;
	using SBUtils;
	
	
	internal class TElKeyVaultCryptoObject : SBCryptoProv.TElCustomCryptoObject
	{
		/// <summary>
		/// Vault name of the object; it is empty after Reset until SetObjectProp assigns it, and it
		/// is passed to every provider lookup.
		/// </summary>
		protected internal string FName;

        /// <summary>
        /// Requires the provider to be a TElKeyVaultCryptoProvider; with any other provider the as
        /// cast yields null and the call throws a NullReferenceException, and the same holds for
        /// GetSize and GetData.
        /// </summary>
        protected internal override bool GetIsExportable()
        {
            bool R;
            R = (FCryptoProvider as TElKeyVaultCryptoProvider).InternalIsObjectExportable(FName);
            return R;
        }

        protected internal override bool GetIsPersistent()
        {
            bool R = false;
            R = true;
            return R;
        }

        protected internal override string GetObjectHandle()
        {
            string R = null;
            R = FName;
            return R;
        }

        protected internal override long GetSize()
        {
            long R = 0;
            R = (FCryptoProvider as TElKeyVaultCryptoProvider).InternalGetObjectSize(FName);
            return R;
        }

        protected internal void SetKeyContainer(SBCryptoProv.TElCustomCryptoKeyContainer Container)
        {
            FKeyContainer = Container;
        }

        /// <summary>
        /// Starts from Reset, so the name and key container stay empty until they are set.
        /// </summary>
        public TElKeyVaultCryptoObject(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
        {
            Reset();
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FName);
            base.Destroy();
        }

        public override void Clear()
        {
            Reset();
        }

        /// <summary>
        /// The copy shares the provider and key container and takes the same name, so it resolves
        /// to the same vault object; Params is not consulted.
        /// </summary>
        public override TElCustomCryptoObject Clone(TElCPParameters Params = null)
        {
            TElCustomCryptoObject R = null;
            R = new TElKeyVaultCryptoObject(FCryptoProvider);
            (R as TElKeyVaultCryptoObject).FKeyContainer = FKeyContainer;
            (R as TElKeyVaultCryptoObject).FName = FName;
            return R;
        }

        public override void Commit(TElCPParameters Params = null)
        {
            throw new EElKeyVaultCryptoProviderError(88066, "Feature not available");
        }

        public override byte[] GetData()
        {
            byte[] R = { };
            R = (FCryptoProvider as TElKeyVaultCryptoProvider).InternalGetObjectData(FName);
            return R;
        }

        /// <summary>
        /// Writes the provider's bytes for the name to Stream; a null result writes zero bytes, and
        /// the local array is released even if the write throws.
        /// </summary>
        public override void GetData(Stream Stream)
        {
            byte[] Data = GetData();
            try
            {
				Stream.Write(Data, 0, (Data != null) ? Data.Length : 0);
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref Data);
            }
        }

        /// <summary>
        /// Attributes are not stored: the default is returned and Protected is left unchanged.
        /// </summary>
        public override byte[] GetObjectAttribute(byte[] AttrID, ref bool Protected, byte[] Default = null)
        {
            byte[] R = Default;
            return R;
        }

        public override byte[] GetObjectProp(byte[] PropID, byte[] Default = null)
        {
            byte[] R = Default;
            // The object type is always the X.509 certificate constant and the ID is the name's
            // bytes; any other property returns Default.
            if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_OBJECT_TYPE))
            {
                R = SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE;
            }
            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_ID))
            {
                R = SBUtils.__Global.BytesOfString(FName);
            }
            else
            {
                R = Default;
            }
            return R;
        }

        public override void Persistentiate(TElCPParameters Params = null)
        {
        }

        public override void PutData(byte[] Data, int StartIndex, int Count)
        {
            throw new EElKeyVaultCryptoProviderError(88067, "Unsupported operation");
        }

        /// <summary>
        /// Reads the whole stream and forwards it to PutData, which throws 88067, so stream input
        /// is rejected too, but only after the stream has been consumed.
        /// </summary>
        public override void PutData(Stream Stream)
        {
            byte[] Data = SBStreams.__Global.StreamReadAll(Stream);
            try
            {
				PutData(Data, 0, (Data != null) ? Data.Length : 0);
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref Data);
            }
        }

        public override void Reset()
        {
            FKeyContainer = null;
            SBUtils.__Global.ReleaseString(ref FName);
        }

        public override void SetObjectAttribute(byte[] AttrID, byte[] AttrValue, bool Protected)
        {
        }

        /// <summary>
        /// Only the ID property is kept, as the object's name; other properties are ignored without
        /// error.
        /// </summary>
        public override void SetObjectProp(byte[] PropID, byte[] Value)
        {
            if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_ID))
            {
                FName = SBUtils.__Global.StringOfBytes(Value);
            }
        }

        public override void Update(TElCPParameters Params = null)
        {
            throw new EElKeyVaultCryptoProviderError(88066, "Feature not available");
        }

        public string Name
        {
            get
            {
                return FName;
            }
        }

        public override TElCustomCryptoObject.MetaClass GetMetaClass()
        {
            return TElKeyVaultCryptoObject.MetaClass.Instance;
        }

        public class MetaClass : TElCustomCryptoObject.MetaClass
        {
            public new static readonly MetaClass Instance = new MetaClass();
            
            protected MetaClass() : base()
            {
            }

            public override Type ActualType()
            {
                return typeof(TElKeyVaultCryptoObject);
            }

            public override object @new(TElCustomCryptoProvider CryptoProvider)
            {
                return new TElKeyVaultCryptoObject(CryptoProvider);
            }
        }
    }
}
