/*
 * Defines the base for SOAP signature handlers and a process-wide registry of handler classes that
 * picks one for a given signature element. Each handler class is represented by a MetaClass
 * singleton that reports its name, says whether it supports a signature element, and can construct
 * an instance through @new. RegisterSecurityHandler adds a metaclass after rejecting a duplicate
 * name, UnregisterSecurityHandler removes one by name, and GetSOAPSignatureHandler walks the list
 * in registration order and instantiates the first class that accepts the element. The shared list
 * is read under a read lock and changed under a write lock of one synchronizer, and every
 * acquisition is released in a finally block. A handler instance carries the message, the
 * signature element and a calculated flag, and Reset clears all three.
 */
using System;

using SBConstants;
using SBUtils;
using SBSharedResource;
using SBStrUtils;
using SBXMLCore;
using SBXMLDefs;
using SBXMLSOAPCore;
using SBXMLUtils;
using SBCryptoProv;
using SBBaseClasses;
using SBDC;
using SBStatusTypesCommon;
using SBCommonUtils;

namespace SBXMLSOAP
{
    /*
     * SOAP Custom Signature Handler
     * */
    public abstract class TElXMLSOAPCustomSignatureHandler : TSBControlBase
    {
        /// <summary>
        /// Message the handler is attached to; it is null until a subclass sets it, and Reset and
        /// Destroy set it back to null.
        /// </summary>
        protected internal TElXMLSOAPMessage FSOAPMessage;
        protected internal TElXMLDOMElement FXMLElement;
        /// <summary>
        /// Exposed as IsCalculated; Reset sets it back to false, while Destroy leaves it as it is.
        /// </summary>
        protected internal bool FCalculated;
        /// <summary>
        /// Neither Reset nor Destroy touches this field, so a provider manager assigned once
        /// survives a Reset.
        /// </summary>
        protected internal TElCustomCryptoProviderManager FCryptoProviderManager;

        /// <summary>
        /// Subclasses bind themselves here to an existing signature element in a loaded message;
        /// the base declares no behaviour.
        /// </summary>
        public abstract void LoadFromXML(TElXMLDOMElement SignatureElement, TElXMLSOAPMessage Msg);

        /// <summary>
        /// Virtual so a subclass can react when the CryptoProviderManager property is assigned; the
        /// base only stores the value.
        /// </summary>
        protected internal virtual void SetCryptoProviderManager(TElCustomCryptoProviderManager Value)
        {
          FCryptoProviderManager = Value;
        }

        protected internal string GetHandlerName()
        {
            // This goes through the instance's own metaclass, so a subclass's handler name
            // is picked up here.
            string Result = GetMetaClass().GetName();
            return Result;
        }

        /// <summary>
        /// Static members cannot be virtual, so this always asks the base MetaClass singleton,
        /// which goes through IsSignatureSupportedClass and returns false; per-class answers come
        /// from the metaclass objects kept in the registry.
        /// </summary>
        protected internal static bool IsSignatureSupported(TElXMLDOMElement SignatureElement)
        {
            bool Result = ((TElXMLSOAPCustomSignatureHandler.MetaClass)MetaClass.Instance).IsSignatureSupported(SignatureElement);
            return Result;
        }

        /// <summary>
        /// Like IsSignatureSupported, this resolves through the base singleton, so it yields the
        /// empty string from GetNameClass even when called through a subclass; HandlerName gives an
        /// instance's own name.
        /// </summary>
        public static string GetName()
        {
            string Result = ((TElXMLSOAPCustomSignatureHandler.MetaClass)MetaClass.Instance).GetName();
            return Result;
        }

        public TElXMLSOAPCustomSignatureHandler(TSBComponentBase Owner)
            : base()
        {
            FSOAPMessage = null;
            FXMLElement = null;
            FCalculated = false;
        }

        public TElXMLSOAPCustomSignatureHandler() : this(null)
        {
        }

        /// <summary>
        /// Only drops the references to the message and element before the base teardown; it does
        /// not free them.
        /// </summary>
        public override void Destroy()
        {
            FSOAPMessage = null;
            FXMLElement = null;
            base.Destroy();
        }

        /// <summary>
        /// Returns the handler to its unattached state so it can be loaded again; the crypto
        /// provider manager is kept.
        /// </summary>
        public virtual void Reset()
        {
            FSOAPMessage = null;
            FXMLElement = null;
            FCalculated = false;
        }

        /// <summary>
        /// Asynchronous signing has to be completed by a subclass override; the base always throws.
        /// </summary>
        public virtual void CompleteAsyncSign(TElDCAsyncState State)
        {
            throw new EElXMLSOAPSecurityError(729090, __Global.SSOAPNotImplemented);
        }

        /* TElXMLSOAPCustomSignatureHandler */
        public string HandlerName
        {
            get
            {
                return GetHandlerName();
            }
        }

        public TElXMLSOAPMessage SOAPMessage
        {
            get
            {
                return FSOAPMessage;
            }
        }

        public TElXMLDOMElement XMLElement
        {
            get
            {
                return FXMLElement;
            }
        }

        public TElCustomCryptoProviderManager CryptoProviderManager
        {
            get
            {
                return FCryptoProviderManager;
            }
            set
            {
                SetCryptoProviderManager(value);
            }
        }

        public bool IsCalculated
        {
            get
            {
                return FCalculated;
            }
        }

        /* TElXMLSOAPCustomSignatureHandler */
        public virtual TElXMLSOAPCustomSignatureHandler.MetaClass GetMetaClass()
        {
            // Base answer; a subclass that returns its own MetaClass here changes what HandlerName
            // reports.
            return TElXMLSOAPCustomSignatureHandler.MetaClass.Instance;
        }

        /// <summary>
        /// Default rule for every class: no signature element is supported, so a registered
        /// metaclass that does not override IsSignatureSupported is never chosen by
        /// GetSOAPSignatureHandler.
        /// </summary>
        protected internal static bool IsSignatureSupportedClass(TElXMLSOAPCustomSignatureHandler.MetaClass HandlerClass, TElXMLDOMElement SignatureElement)
        {
            bool Result = false;
            return Result;
        }

        /// <summary>
        /// Default name is the empty string; if two classes both keep this default, the second
        /// RegisterSecurityHandler call finds the first by that name and throws as a duplicate.
        /// </summary>
        public static string GetNameClass(TElXMLSOAPCustomSignatureHandler.MetaClass HandlerClass)
        {
            string Result = SBStrUtils.__Global.EmptyString;
            return Result;
        }

        /// <summary>
        /// The class type value.
        /// </summary>
        public class MetaClass
        {
            /// <summary>
            /// Returns the metaclass instance.
            /// </summary>
            public static readonly MetaClass Instance;

            /// <summary>
            /// Metaclass constructor.
            /// </summary>
            protected MetaClass() { }

            /// <summary>
            /// The static constructor builds the one shared instance; because the constructor is
            /// protected, derived metaclasses create their own singletons.
            /// </summary>
            static MetaClass()
            {
                Instance = new MetaClass();
            }

            public virtual Type ActualType()
            {
                return typeof(TElXMLSOAPCustomSignatureHandler);
            }

            /// <summary>
            /// Hands the question to the static class-level rule, passing this metaclass so the
            /// rule knows which class is being asked.
            /// </summary>
            protected internal virtual bool IsSignatureSupported(TElXMLDOMElement SignatureElement)
            {
                return TElXMLSOAPCustomSignatureHandler.IsSignatureSupportedClass(this, SignatureElement);
            }

            public virtual string GetName()
            {
                return TElXMLSOAPCustomSignatureHandler.GetNameClass(this);
            }

            /// <summary>
            /// Both factories throw here because the base class is abstract;
            /// GetSOAPSignatureHandler calls the parameterless form, so a registered class works
            /// only if its metaclass overrides it.
            /// </summary>
            public virtual object @new(TSBComponentBase Owner)
            {
                throw new Exception("abstract method");
            }

            public virtual object @new()
            {
                throw new Exception("abstract method");
            }
        }
    }

    /// <summary>
    /// Holds the validation status aliases, the message texts and the handler registry; Unit
    /// inherits from it.
    /// </summary>
    public class __Global 
    {
        /// <summary>
        /// Aliases of the TSBXMLSOAPSignatureValidationStatus values, so callers can use the short
        /// names through this class.
        /// </summary>
        public const TSBXMLSOAPSignatureValidationStatus Unknown = TSBXMLSOAPSignatureValidationStatus.Unknown;
        public const TSBXMLSOAPSignatureValidationStatus Valid = TSBXMLSOAPSignatureValidationStatus.Valid;
        public const TSBXMLSOAPSignatureValidationStatus InvalidSignature = TSBXMLSOAPSignatureValidationStatus.InvalidSignature;
        public const TSBXMLSOAPSignatureValidationStatus InvalidReferenceDigest = TSBXMLSOAPSignatureValidationStatus.InvalidReferenceDigest;
        public const TSBXMLSOAPSignatureValidationStatus NoKey = TSBXMLSOAPSignatureValidationStatus.NoKey;

        /// <summary>
        /// Reader/writer guard for KnownSecurityHandlers: lookups take WaitToRead, registering and
        /// unregistering take WaitToWrite, and each is paired with Done.
        /// </summary>
        internal static TElSharedResource KnownSecurityHandlersSynchronizer = new TElSharedResource();

        /// <summary>
        /// Registered MetaClass objects in registration order, which is also the order
        /// GetSOAPSignatureHandler tries them in.
        /// </summary>
        internal static SBLists.ArrayList KnownSecurityHandlers = new SBLists.ArrayList();

        public const string SSOAPMessageNotLoaded = "SOAP message is not loaded";
        public const string SSOAPSecurityHandlerAlreadyRegistered = "Security handler already registered";
        public const string SSOAPNoCertificate = "No certificate";
        public const string SSOAPNoKeyData = "No key data";
        
        public const string SSOAPCannotValidateSignatureNotCalculated = "Cannot validate (signature is not calculated)";
        public const string SSOAPCannotSignSignatureCalculated = "Cannot sign (signature already calculated)";
        public const string SSOAPSignatureHandlerNotAttached = "The signature handler is not attached to the envelope";
        public const string SSOAPNothingToSign = "Nothing to sign";
        public const string SSOAPCannotCompleteAsyncSignNoSignature = "Cannot complete async sign (no signature)";
        public const string SSOAPNotImplemented = "Not implemented";
        public const string SSOAPTargetElementHasNoId = "The target element doesn't have an Id";

        /// <summary>
        /// Names must be unique: registering a second metaclass whose GetName returns the same
        /// string as one already listed throws instead of adding it.
        /// </summary>
        public static void RegisterSecurityHandler(TElXMLSOAPCustomSignatureHandler.MetaClass HandlerClass)
        {
            // The lookup takes and releases its own read lock and finishes before the write lock
            // below is taken.
            if (FindSecurityHandlerClassByName(HandlerClass.GetName()) != null)
                throw new EElXMLSOAPSecurityError(729601, SSOAPSecurityHandlerAlreadyRegistered);

            KnownSecurityHandlersSynchronizer.WaitToWrite();
            try
            {
                KnownSecurityHandlers.Add(HandlerClass);
            }
            finally
            {
                KnownSecurityHandlersSynchronizer.Done();
            }
        }

        /// <summary>
        /// Does nothing if no class with the same name is registered.
        /// </summary>
        public static void UnregisterSecurityHandler(TElXMLSOAPCustomSignatureHandler.MetaClass HandlerClass)
        {
            // Returns early if the static list or its guard is null.
            if ((KnownSecurityHandlers == null) || (KnownSecurityHandlersSynchronizer == null))
                return;

            string ClassName = HandlerClass.GetName();

            KnownSecurityHandlersSynchronizer.WaitToWrite();
            try
            {
                // Compares names, not metaclass objects, so any metaclass that reports the same
                // name removes the entry; the loop stops after the first removal, since
                // RegisterSecurityHandler keeps names unique.
                for (int i = 0; i <= KnownSecurityHandlers.Count - 1; i++)
                    if (SBUtils.__Global.CompareStr(ClassName, ((TElXMLSOAPCustomSignatureHandler.MetaClass)KnownSecurityHandlers[i]).GetName()) == 0)
                    {
                        KnownSecurityHandlers.RemoveAt(i);
                        break;
                    }
            }
            finally
            {
                KnownSecurityHandlersSynchronizer.Done();
                SBUtils.__Global.ReleaseString(ref ClassName);
            }
        }

        /// <summary>
        /// Returns the first registered metaclass whose GetName compares equal with CompareStr, or
        /// null when the list is empty or nothing matches.
        /// </summary>
        internal static TElXMLSOAPCustomSignatureHandler.MetaClass FindSecurityHandlerClassByName(string Name)
        {
            int i;
            TElXMLSOAPCustomSignatureHandler.MetaClass Result = null;
        
            KnownSecurityHandlersSynchronizer.WaitToRead();
            try
            {
                for (i = 0; i <= KnownSecurityHandlers.Count - 1; i++)
                    if (SBUtils.__Global.CompareStr(Name, ((TElXMLSOAPCustomSignatureHandler.MetaClass)KnownSecurityHandlers[i]).GetName()) == 0)
                    {
                        Result = (TElXMLSOAPCustomSignatureHandler.MetaClass)KnownSecurityHandlers[i];
                        break;
                    }
            }
            finally
            {
                KnownSecurityHandlersSynchronizer.Done();
            }

            return Result;
        }

        /// <summary>
        /// Picks a handler for a signature element: the first registered class, in registration
        /// order, whose IsSignatureSupported accepts it; returns null when none does.
        /// </summary>
        internal static TElXMLSOAPCustomSignatureHandler GetSOAPSignatureHandler(TElXMLDOMElement SignatureElement)
        { 
            TElXMLSOAPCustomSignatureHandler.MetaClass SHClass = null;
            TElXMLSOAPCustomSignatureHandler Result;

            KnownSecurityHandlersSynchronizer.WaitToRead();
            try
            {
                // Only the search runs under the read lock; the instance is created after the lock
                // is released, so handler constructors never run while the registry is held.
                for (int i = 0; i <= KnownSecurityHandlers.Count - 1; i++)
                    if (((TElXMLSOAPCustomSignatureHandler.MetaClass)KnownSecurityHandlers[i]).IsSignatureSupported(SignatureElement))
                    {
                        SHClass = (TElXMLSOAPCustomSignatureHandler.MetaClass)KnownSecurityHandlers[i];
                        break;
                    }
            }
            finally
            {
                KnownSecurityHandlersSynchronizer.Done();
            }

            if (SHClass == null)
            {
                Result = null;
                return Result;
            }

            // Built through the parameterless factory with no owner and not yet attached; the as
            // cast yields null if the factory returns an object of another type.
            TElXMLSOAPCustomSignatureHandler sh = SHClass.@new() as TElXMLSOAPCustomSignatureHandler;
            try
            {
                Result = sh;
            }
            catch
            {
                object o = sh;
                SBUtils.__Global.FreeAndNil(ref o);
                sh = (TElXMLSOAPCustomSignatureHandler)o;
                throw;
            }

            return Result;
        }
    }

    /*
     * SOAP Signature Handler Class
     * */
    internal static class TElXMLSOAPSignatureHandlerClass
    {
        public static TElXMLSOAPCustomSignatureHandler.MetaClass HandlerClass;
    }
}
