/*
 * Implements the built-in provider's crypto object on top of elements stored in a key container
 * file. TElBuiltInCryptoKeyContainerObjectContext ties a handle to a container-owned element info
 * and to the list of references acquired through it. Its classifiers and accessors first ask the
 * element's owner to unprotect the chain, then read the innermost element. TElBuiltInCryptoObject
 * keeps such a context in FContext and reads or writes properties, attributes and data on the
 * innermost element, but only while that element is unprotected. Otherwise its getters return the
 * supplied default or an empty value, and SetObjectProp and PutData throw error 88124. Reset
 * refuses to run while the context still has acquired references.
 */
using System;
using System.IO;

using SBUtils;
using SBBaseClasses;
using SBCryptoProv;

namespace SBCryptoProvBuiltIn {


	/// <summary>
	/// Built from a handle, an element info and a touched flag. FObject belongs to the container,
	/// but FAcquiredObjects is created here and freed in Destroy.
	/// </summary>
	public class TElBuiltInCryptoKeyContainerObjectContext : TSBDisposableBase
	{
		
		
		protected internal long FHandle;
		
		// zero if the object has not been acquired
		
		protected internal TElBuiltInCryptoKeyContainerFileElementInfo FObject;
		
		// container-owned object reference
		
		protected internal bool FTouched;

		
		/// <summary>
		/// A non-empty list makes TElBuiltInCryptoObject.Reset throw 88147, so entries must be
		/// removed before the object is reset or cleared.
		/// </summary>
		protected internal SBLists.ArrayList FAcquiredObjects;
		
		
		/// <summary>
		/// Asks the element's owner to unprotect the encapsulated chain, then follows InnerElement
		/// links to the last element. That innermost element is returned only if it ended up
		/// unprotected; otherwise the result is null, and every caller below treats null as still
		/// locked.
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerFileEncapsulatedElement TryUnprotect(TElBuiltInCryptoKeyContainerFileElementInfo Obj)
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement result = default;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement InnerElement;
			Obj.FOwner.UnprotectElementChain(Obj.EncapsulatedElement);
			InnerElement = Obj.EncapsulatedElement;
			// Example: for a chain outer, middle, inner, the loop stops at inner, whose
			// InnerElement is null.
			while (InnerElement.InnerElement != null)
				InnerElement = InnerElement.InnerElement;

            if (InnerElement != null && InnerElement.IsUnprotected)
                result = InnerElement;
            else
                result = null;
			
			return result;
		}
		
		
		public TElBuiltInCryptoKeyContainerObjectContext(long Handle, TElBuiltInCryptoKeyContainerFileElementInfo Obj, bool Touched) : base()
		{
			FHandle = Handle;
			FObject = Obj;
			FTouched = Touched;
			FAcquiredObjects = new SBLists.ArrayList();
		}
		
		public override void Destroy()
		{
			object tmpFAcquiredObjects = FAcquiredObjects;
			// FreeAndNil takes an object by ref, so the list passes through an object-typed
			// temporary and the field is assigned back from it.
			SBUtils.__Global.FreeAndNil(ref tmpFAcquiredObjects); FAcquiredObjects = (SBLists.ArrayList)tmpFAcquiredObjects;
			base.Destroy();
		}
		
		/// <summary>
		/// Checks only the element info's type; unlike the classifiers below, it does not try to
		/// unprotect anything.
		/// </summary>
		public bool IsKeyObject()
		{
			bool result;
			result = ((object) FObject is TElBuiltInCryptoKeyContainerFileKeyInfo);
			return result;
		}
		
		/// <summary>
		/// True only for key infos whose innermost element unlocks and has FKeyType 1, 2 or 3. A
		/// key that stays locked gives false rather than an error.
		/// </summary>
		public bool IsAsymmetricKeyObject()
		{
			bool result;
			TElBuiltInCryptoKeyContainerFileEncapsulatedKey KeyEl;
			result = false;
            if ((FObject is TElBuiltInCryptoKeyContainerFileKeyInfo))
            {
                KeyEl = (TElBuiltInCryptoKeyContainerFileEncapsulatedKey)TryUnprotect(FObject);
                if (KeyEl != null)
                    result = (KeyEl.FKeyType == 1 || KeyEl.FKeyType == 2 || KeyEl.FKeyType == 3);
            }

			return result;
		}
		
		/// <summary>
		/// Follows the same path as IsAsymmetricKeyObject but matches only FKeyType 4, so a key
		/// info is never reported as both kinds.
		/// </summary>
		public bool IsSymmetricKeyObject()
		{
			bool result;
			TElBuiltInCryptoKeyContainerFileEncapsulatedKey KeyEl;
			result = false;
            if ((FObject is TElBuiltInCryptoKeyContainerFileKeyInfo))
            {
                KeyEl = (TElBuiltInCryptoKeyContainerFileEncapsulatedKey)this.TryUnprotect(FObject);
                if (KeyEl != null)
                    result = (KeyEl.FKeyType == 4);
            }

			return result;
		}
		
		/// <summary>
		/// For object infos, defers to the unlocked element's own IsCertificateObject test. Key
		/// infos and objects that stay locked give false.
		/// </summary>
		public bool IsCertificateObject()
		{
			bool result;
			TElBuiltInCryptoKeyContainerFileEncapsulatedObject ObjEl;
			result = false;
            if ((FObject is TElBuiltInCryptoKeyContainerFileObjectInfo))
            {
                ObjEl = (TElBuiltInCryptoKeyContainerFileEncapsulatedObject)this.TryUnprotect(FObject);
                if (ObjEl != null)
                    result = ObjEl.IsCertificateObject();
            }
			return result;
		}
		
		/// <summary>
		/// Mirrors IsCertificateObject, using the element's IsDataObject test instead.
		/// </summary>
		public bool IsDataObject()
		{
			bool result;
			TElBuiltInCryptoKeyContainerFileEncapsulatedObject ObjEl;
			result = false;
            if ((FObject is TElBuiltInCryptoKeyContainerFileObjectInfo))
            {
                ObjEl = (TElBuiltInCryptoKeyContainerFileEncapsulatedObject)this.TryUnprotect(FObject);
                if (ObjEl != null)
                    result = ObjEl.IsDataObject();
            }
			return result;
		}
		
		/// <summary>
		/// Returns the unlocked element's ID, or a new empty array when unprotecting fails.
		/// Subject, Issuer and ObjLabel below follow the same pattern with their own fields.
		/// </summary>
		public byte[] KeyID()
		{
			byte[] result = default;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement El;
			El = this.TryUnprotect(FObject);

            if (El != null)
                result = El.ID;
            else
                result = new byte[] { };
			
			return result;
		}
		
		public byte[] Subject()
		{
			byte[] result = default;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement El;
			El = this.TryUnprotect(FObject);

            if (El != null)
                result = El.Subject;
            else
                result = new byte[] { };
			
			return result;
		}
		
		public byte[] Issuer()
		{
			byte[] result = default;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement El;
			El = this.TryUnprotect(FObject);

            if (El != null)
                result = El.Issuer;
            else
                result = new byte[] { };
			
			return result;
		}
		
		public byte[] ObjLabel()
		{
			byte[] result = default;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement El;
			El = this.TryUnprotect(FObject);

            if (El != null)
                result = El.ObjLabel;
            else
                result = new byte[] { };
			
			return result;
		}
	}
}


namespace SBCryptoProvBuiltIn {


    /// <summary>
    /// FContext is cast to TElBuiltInCryptoKeyContainerObjectContext wherever it is used, so it
    /// must hold that type or be null for an unbound object.
    /// </summary>
    public class TElBuiltInCryptoObject : SBCryptoProv.TElCustomCryptoObject
	{
		
		
		/// <summary>
		/// Zero means the object has no handle; GetObjectHandle then returns an empty string.
		/// </summary>
		protected internal long FHandle;

		protected internal object FContext;
		
		
		
		
		
		protected internal override bool GetIsExportable()
		{
			bool result = default;
            // this should always be true.
            result = true;
			return result;
		}
		
		protected internal override bool GetIsPersistent()
		{
			bool result = default;
            // An object with no container is reported as non-persistent.
            if (FKeyContainer != null)
                result = FKeyContainer.IsPersistent;
            else
                result = false;
			return result;
		}
		
		protected internal override string GetObjectHandle()
		{
			string result = default;
			// A zero FHandle gives an empty string; any other value is turned into text by
			// GetStringFromInt64.
			if (FHandle != 0L)
                result = SBCryptoProvUtils.__Global.GetStringFromInt64(FHandle);
            else
                result = "";

			return result;
		}
		
		/// <summary>
		/// Returns -1 when there is no context or the innermost element is still protected, 0 when
		/// the element holds no data, and otherwise the data length; for example, 32 stored bytes
		/// give 32. It does not unprotect the chain itself, so a size is available only after
		/// something else has unlocked it.
		/// </summary>
		protected internal override long GetSize()
		{
			long result = default;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement El;
			result = -1;
            if (FContext != null)
            {
                El = ((TElBuiltInCryptoKeyContainerObjectContext)FContext).FObject.GetInnermostElement();
                if (El != null && El.IsUnprotected)
                {
                    result = (((TElBuiltInCryptoKeyContainerFileEncapsulatedObject)(El)).FObjectData != null ? ((Array)(((TElBuiltInCryptoKeyContainerFileEncapsulatedObject)(El)).FObjectData)).Length : 0);
                }
            }

			return result;
		}
		
		/// <summary>
		/// Only assigns the field; Reset clears it again.
		/// </summary>
		protected internal void SetKeyContainer(SBCryptoProv.TElCustomCryptoKeyContainer Container)
		{
			FKeyContainer = Container;
		}
		
		// This constructor leaves an object in unitialized state and should be used with
		// care
		public TElBuiltInCryptoObject(SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			// FContext is still null at this point, so Reset cannot throw and only zeroes the
			// handle and container.
			Reset();
		}
		
	    public override TElCustomCryptoObject Clone(SBCryptoProv.TElCPParameters Params = null)
		{
			TElCustomCryptoObject result = default;
			return result;
		}
		
		/// <summary>
		/// Has the same effect as Reset, including the 88147 error when references are still
		/// outstanding.
		/// </summary>
		public override void Clear()
		{
			Reset();
		}
		
		public override void Reset()
		{
            // The check comes before any field is cleared, so when the error is raised the object
            // keeps its context, handle and container.
            if (FContext != null)
            {
                TElBuiltInCryptoKeyContainerObjectContext ContextObject;
                ContextObject = ((TElBuiltInCryptoKeyContainerObjectContext)FContext);
                if (ContextObject.FAcquiredObjects.Count > 0)
                    throw new EElBuiltInCryptoProviderError(88147, "There exist unreleased references to the object");
            }
			FContext = null;
			
			
			FHandle = 0L;
			FKeyContainer = null;
		}
		
		public override void Persistentiate(SBCryptoProv.TElCPParameters Params = null)
		{
			
        }
		
		public override void Update(SBCryptoProv.TElCPParameters Params = null)
		{
		}
		
		public override void Commit(SBCryptoProv.TElCPParameters Params = null)
		{
			
        }
		
		/// <summary>
		/// Dispatches on PropID by comparing contents. An unknown ID, a missing context or a locked
		/// element all return Default. The casts assume the innermost element is an encapsulated
		/// object.
		/// </summary>
		public override byte[] GetObjectProp(byte[] PropID, byte[] Default = null)
		{
			byte[] result = default;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement El;
			result = Default;
            if (FContext != null)
            {
                El = ((TElBuiltInCryptoKeyContainerObjectContext)(FContext)).FObject.GetInnermostElement();

                if (El != null && El.IsUnprotected)
                {
                    if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_OBJECT_TYPE))
                    {
                        result = ((TElBuiltInCryptoKeyContainerFileEncapsulatedObject)(El)).FObjectType;
                        if ((result != null ? ((Array)result).Length : 0) == 0)
                            // by default assume that the object type is unknown.
                            result = SBCryptoProv.__Global.SB_OBJTYPE_UNKNOWN;
                    }
                    else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_ID))
                    {
                        result = ((TElBuiltInCryptoKeyContainerFileEncapsulatedObject)(El)).ID;
                    }
                    else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_LABEL))
                    {
                        result = ((TElBuiltInCryptoKeyContainerFileEncapsulatedObject)(El)).ObjLabel;
                    }
                    else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_SUBJECT))
                    {
                        result = ((TElBuiltInCryptoKeyContainerFileEncapsulatedObject)(El)).Subject;
                    }
                    else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_ISSUER))
                    {
                        result = ((TElBuiltInCryptoKeyContainerFileEncapsulatedObject)(El)).Issuer;
                    }
                    else
                    {
                        result = Default;
                    }
                }
            }

			return result;
		}
		
		/// <summary>
		/// Stores CloneArray(Value) into the matching field of the unlocked innermost element. An
		/// unknown PropID is ignored without error, while a locked or missing element raises 88124.
		/// FContext must be set before calling.
		/// </summary>
		public override void SetObjectProp(byte[] PropID, byte[] Value)
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement El;
			El = ((TElBuiltInCryptoKeyContainerObjectContext)(FContext)).FObject.GetInnermostElement();

            if (El != null && El.IsUnprotected)
            {
                if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_OBJECT_TYPE))
                {
                    ((TElBuiltInCryptoKeyContainerFileEncapsulatedObject)(El)).FObjectType = SBUtils.__Global.CloneArray(Value);
                }
                else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_ID))
                {
                    ((TElBuiltInCryptoKeyContainerFileEncapsulatedObject)(El)).ID = SBUtils.__Global.CloneArray(Value);
                }
                else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_LABEL))
                {
                    ((TElBuiltInCryptoKeyContainerFileEncapsulatedObject)(El)).ObjLabel = SBUtils.__Global.CloneArray(Value);
                }
                else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_SUBJECT))
                {
                    ((TElBuiltInCryptoKeyContainerFileEncapsulatedObject)(El)).Subject = SBUtils.__Global.CloneArray(Value);
                }
                else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_ISSUER))
                {
                    ((TElBuiltInCryptoKeyContainerFileEncapsulatedObject)(El)).Issuer = SBUtils.__Global.CloneArray(Value);
                }
            }
            else
            {
                throw new EElBuiltInCryptoProviderError(88124, "Cannot change object");
            }
		}

        /// <summary>
        /// Protected comes back true only when AttrID is found in the unlocked element's
        /// attributes; otherwise it is false and Default is returned. FContext must be set before
        /// calling.
        /// </summary>
        public override byte[] GetObjectAttribute(byte[] AttrID, ref Boolean Protected, byte[] Default = null)
		{
            byte[] result = default;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement El;
			int I;
			result = Default;
			Protected = false;
			El = ((TElBuiltInCryptoKeyContainerObjectContext)(FContext)).FObject.GetInnermostElement();
            if (El != null && El.IsUnprotected)
            {
                I = El.Attributes.IndexOf(AttrID);
                if (I >= 0)
                {
                    result = El.Attributes[I];
                    Protected = true;
                }
            }
			
			
			return result;
		}

		/// <summary>
		/// Replaces the value at AttrID's index, or appends a new pair when the ID is absent.
		/// Nothing changes while the innermost element is still protected.
		/// </summary>
		public override void SetObjectAttribute(Byte[] AttrID, Byte[] AttrValue, Boolean Protected)
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement El;
			int I;
			El = ((TElBuiltInCryptoKeyContainerObjectContext)(FContext)).FObject.GetInnermostElement();
            if (El != null && El.IsUnprotected)
            {
                
                I = El.Attributes.IndexOf(AttrID);
                if (I >= 0)
                {
                    El.Attributes[I] = AttrValue;
                }
                else
                {
                    El.Attributes.Add(AttrID, AttrValue);
                }
            }
		}

        /// <summary>
        /// Starts from an empty array, so an unbound or locked object gives a non-null result. An
        /// unlocked element's FObjectData field is returned as it stands, and it may be null.
        /// </summary>
        public override byte[] GetData()
		{
            byte[] result = default;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement El;
			result = SBUtils.__Global.EmptyArray();
			if (FContext != null)
            {
                El = ((TElBuiltInCryptoKeyContainerObjectContext)(FContext)).FObject.GetInnermostElement();
                if (El != null && El.IsUnprotected)
                    result = ((TElBuiltInCryptoKeyContainerFileEncapsulatedObject)(El)).FObjectData;
            }
			
			return result;
		}
		
		public override void GetData(System.IO.Stream Stream)
		{
			byte[] Buf;
			Buf = GetData();
			try
			{
				// A null buffer writes zero bytes.
				Stream.Write(Buf, 0, Buf != null ? ((Array)Buf).Length : 0);
			}
			finally
			{
                SBUtils.__Global.ReleaseArray(ref Buf);
			}
		}
		
		/// <summary>
		/// Reads the whole stream into a buffer sized from Data.Length, so the stream must report a
		/// length and that length must fit in an int. Read is repeated until the buffer is full or
		/// the stream ends; bytes the stream does not supply stay zero.
		/// </summary>
		public override void PutData(System.IO.Stream Data)
		{
			byte[] Buf = default;
			SBUtils.__Global.SetLength(ref Buf, (int)Data.Length);
			try
			{
				SBStreams.__Global.StreamRead(Data, ref Buf, 0, Buf != null ? ((Array)Buf).Length : 0);
				// Delegates to the array overload, which raises 88124 when the object has no
				// context or the element is locked.
				PutData(Buf, 0, Buf != null ? ((Array)Buf).Length : 0);
			}
			finally
			{
                SBUtils.__Global.ReleaseArray(ref Buf);
			}
		}
		
		/// <summary>
		/// Sets the innermost element's ObjectData to CloneArray(Data, StartIndex, Count). Both the
		/// unbound case and the locked case raise 88124.
		/// </summary>
		public override void PutData(byte[] Data, int StartIndex, int Count)
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement El;
			if (FContext != null)
			{
				El = ((TElBuiltInCryptoKeyContainerObjectContext) FContext).FObject.GetInnermostElement();
				if (El != null && El.IsUnprotected)
					((TElBuiltInCryptoKeyContainerFileEncapsulatedObject) El).ObjectData = SBUtils.__Global.CloneArray(Data, StartIndex, Count);
				else
					throw new EElBuiltInCryptoProviderError(88124, "Cannot change object");
			}
			else
				throw new EElBuiltInCryptoProviderError(88124, "Cannot change object");
		}
		
		public override SBCryptoProv.TElCustomCryptoObject.MetaClass GetMetaClass()
		{
			return TElBuiltInCryptoObject.MetaClass.Instance;
		}
		
		/// <summary>
		/// The static constructor builds the single Instance. The new modifier hides the base
		/// Instance, so TElBuiltInCryptoObject.MetaClass.Instance is typed as this class.
		/// </summary>
		public class MetaClass : SBCryptoProv.TElCustomCryptoObject.MetaClass
		{
            public static readonly new MetaClass Instance;
			
            protected MetaClass() : base()
            {
            }

            static MetaClass()
            {
                Instance = new MetaClass();
            }

            public override Type ActualType()
            {
                return typeof(TElBuiltInCryptoObject);
            }

            /// <summary>
            /// Builds an object through the constructor that calls Reset, so the result has no
            /// context, handle or container until these are set.
            /// </summary>
            public override object @new(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
            {
                return new TElBuiltInCryptoObject(CryptoProvider);
            }
        }
    }
}
