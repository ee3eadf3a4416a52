/*
 * Defines five TElSymmetricCrypto subclasses, plus an empty Unit class; most of them only fix an
 * algorithm identifier in some constructors and forward every other constructor to the base class,
 * which does the actual work. Each subclass has a nested MetaClass singleton whose @new overloads
 * mirror the constructors one for one, so code holding only the object returned by GetMetaClass
 * can create the right subclass without naming it. The ChaCha20-Poly1305 class also keeps AAD, tag
 * and Poly1305 mode state. Its getters read that state from FContext whenever a context exists and
 * from private fields otherwise. Its setters always write the field and also push the value into
 * the context when one exists.
 */
using System;
using SBUtils;
using SBCryptoProv;

namespace SBSymmetricCrypto
{
	/// <summary>
	/// Adds only a stored SkipKeystreamBytes setting to the base class; the parameterless and
	/// Mode-only constructors supply the fixed identifier 28673 themselves.
	/// </summary>
	public class TElRC4SymmetricCrypto : TElSymmetricCrypto
	{
		/// <summary>
		/// Backing value for SkipKeystreamBytes; the accessors below only store and return it, and
		/// Init sets it back to 0.
		/// </summary>
		private int FSkipKeystreamBytes;

		private int GetSkipKeystreamBytes()
		{
			int result;
			result = FSkipKeystreamBytes;
			return result;
		}
		private void SetSkipKeystreamBytes(int Value)
		{
			FSkipKeystreamBytes = Value;
		}

		/// <summary>
		/// Runs base.Init first and then zeroes the skip count, so a value assigned before a later
		/// Init call does not survive that call.
		/// </summary>
		protected override void Init()
		{
			base.Init();
			FSkipKeystreamBytes = 0;
		}

		/// <summary>
		/// Parameterless form: identifier 28673, default mode and no provider.
		/// </summary>
		public TElRC4SymmetricCrypto() : 
				base(28673, TSBSymmetricCryptoMode.cmDefault, null)
		{
		}

		/// <summary>
		/// Passes the caller's identifier through unchanged, so this overload can build an instance
		/// for an identifier other than 28673.
		/// </summary>
		public TElRC4SymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null)
			: base(AlgID, Mode, CryptoProvider)
		{
		}

		public TElRC4SymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null)
			: base(AlgOID, Mode, CryptoProvider)
		{
		}

		/// <summary>
		/// The base constructor gets no identifier here; 28673 is written into FAlgID only after it
		/// has returned.
		/// </summary>
		public TElRC4SymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null)
			: base(Mode, CryptoProvider)
		{
			FAlgID = 28673;
			FMode = TSBSymmetricCryptoMode.cmDefault;
		}

		public TElRC4SymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			: base(AlgID, Mode, Manager, CryptoProvider)
		{
		}

		public TElRC4SymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			: base(AlgOID, Mode, Manager, CryptoProvider)
		{
		}

		public TElRC4SymmetricCrypto(TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			: base(Mode, Manager, CryptoProvider)
		{
		}

		/// <summary>
		/// Delegates entirely to the base implementation, as does InitializeDecryption below.
		/// </summary>
		public override void InitializeEncryption()
		{

			base.InitializeEncryption();
		}

		public override void InitializeDecryption()
		{
			base.InitializeDecryption();
		}

		/// <summary>
		/// No range check is made, so any int, including a negative one, is stored as given.
		/// </summary>
		public int SkipKeystreamBytes
		{
			get { return GetSkipKeystreamBytes(); }
			set { SetSkipKeystreamBytes(value); }
		}


		/// <summary>
		/// Returns the shared per-class singleton, so factory code creates TElRC4SymmetricCrypto
		/// rather than the base type.
		/// </summary>
		public override TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElRC4SymmetricCrypto.MetaClass.Instance;
		}

		public new class MetaClass : TElSymmetricCrypto.MetaClass
		{
			public static readonly new MetaClass Instance;

			protected MetaClass() : 
					base()
			{
			}

			/// <summary>
			/// The static constructor runs once before Instance is first read, so every
			/// GetMetaClass call returns the same object.
			/// </summary>
			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType() { return typeof(TElRC4SymmetricCrypto); }
			/// <summary>
			/// Yields an instance with identifier 28673 and default mode, the same as the
			/// parameterless constructor.
			/// </summary>
			public override object @new()
			{
				return new TElRC4SymmetricCrypto();
			}
			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRC4SymmetricCrypto(AlgID, Mode, CryptoProvider);
			}
			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRC4SymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}
			public override object @new(TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRC4SymmetricCrypto(Mode, CryptoProvider);
			}
			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRC4SymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}
			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRC4SymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}
			public override object @new(TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRC4SymmetricCrypto(Mode, Manager, CryptoProvider);
			}
		}
	}

	/// <summary>
	/// Every constructor hands the same two fixed values, 28708 and 29462, to the base. Each one
	/// also sizes FTag and sets the Poly1305 mode so that the property accessors work before any
	/// context exists.
	/// </summary>
	public class TElAEADChaCha20Poly1305SymmetricCrypto : TElSymmetricCrypto
	{
		/// <summary>
		/// Field copy of the AAD: set to EmptyArray in Init, released in Destroy, and read only
		/// while FContext is null.
		/// </summary>
		private byte[] FAAD;
		/// <summary>
		/// Sixteen-byte tag buffer allocated by every constructor; SetTag writes into it in place,
		/// so it has to exist before the setter runs.
		/// </summary>
		private byte[] FTag;
		/// <summary>
		/// Mode used while FContext is null; the setter updates it even when a context exists.
		/// </summary>
		private SBPoly1305.TSBPoly1305Mode FPoly1305Mode;

		/// <summary>
		/// Once a context exists the value comes only from the context property, and FAAD is not
		/// consulted.
		/// </summary>
		private byte[] GetAAD()
		{
			byte[] result;
			if (FContext != null)
				result = FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD, null);
			else
				result = FAAD;
			return result;
		}

		/// <summary>
		/// FAAD always receives CloneArray's result, while the context, when present, is given the
		/// caller's own array rather than that result.
		/// </summary>
		private void SetAAD(byte[] Value)
		{
			FAAD = SBUtils.__Global.CloneArray(Value);
			if (FContext != null)
				FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD, Value);
		}

		/// <summary>
		/// Builds a new 16-byte array and fills it from the context's tag property or from FTag, so
		/// the caller never gets FTag itself and changing the result leaves FTag alone.
		/// </summary>
		private byte[] GetTag()
		{
			byte[] tmp = null;
			int i;
			int stop;

			byte[] result = null;
			SBUtils.__Global.SetLength(ref result, 16);
			if (FContext != null)
			{
				tmp = FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG, null);
				// Copies indices 0 through 15 only, so any bytes the context returns beyond the
				// sixteenth are dropped.
				for (i = 0, stop = 15; i <= stop; i++)
					result[i] = tmp[i];
				// The buffer obtained from the context is released once its bytes have been
				// copied.
				SBUtils.__Global.ReleaseArray(ref tmp);
			}
			else
			{
				for (i = 0, stop = 15; i <= stop; i++)
					result[i] = FTag[i];
			}
			return result;
		}

		/// <summary>
		/// Value must hold at least 16 bytes and only the first 16 are used. The context receives
		/// its own 16-byte buffer built from them, and that buffer is released after SetContextProp
		/// returns.
		/// </summary>
		private void SetTag(byte[] Value)
		{
			byte[] tmp = null;
			int i;
			int stop;

			for (i = 0, stop = 15; i <= stop; i++)
				FTag[i] = Value[i];
			if (FContext != null)
			{
				SBUtils.__Global.SetLength(ref tmp, 16);
				for (i = 0, stop = 15; i <= stop; i++)
					tmp[i] = Value[i];
				FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG, tmp);
				SBUtils.__Global.ReleaseArray(ref tmp);
			}
		}

		/// <summary>
		/// Decodes the integer context property: 1 gives pmOpenSSH, 2 gives pmSSL, and any other
		/// value, for example 0 or 7, gives pmDefault.
		/// </summary>
		private SBPoly1305.TSBPoly1305Mode GetPoly1305Mode()
		{
			SBPoly1305.TSBPoly1305Mode result;
			if (FContext != null)
			{
				int I = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE, null), 0);
				switch (I)
				{
					case 1:
						result = SBPoly1305.TSBPoly1305Mode.pmOpenSSH;
						break;
					case 2:
						result = SBPoly1305.TSBPoly1305Mode.pmSSL;
						break;
					default:
						result = SBPoly1305.TSBPoly1305Mode.pmDefault;
						break;
				}
			}
			else
				result = FPoly1305Mode;
			return result;
		}

		/// <summary>
		/// Encodes with the inverse of GetPoly1305Mode's table, so a mode written through the
		/// context reads back unchanged. For example, pmSSL is stored as 2 and read back as pmSSL.
		/// Any value other than pmSSL or pmOpenSSH is written as 0.
		/// </summary>
		private void SetPoly1305Mode(SBPoly1305.TSBPoly1305Mode Value)
		{
			int v;

			FPoly1305Mode = Value;
			if (FContext != null)
			{
				switch (Value)
				{
					case SBPoly1305.TSBPoly1305Mode.pmSSL:
						v = 2;
						break;
					case SBPoly1305.TSBPoly1305Mode.pmOpenSSH:
						v = 1;
						break;
					default:
						v = 0;
						break;
				}
				FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE, SBCryptoProvUtils.__Global.GetBufferFromInteger(v));
			}
		}

		/// <summary>
		/// Runs base.Init and then resets FAAD to an empty array; FTag and FPoly1305Mode are set up
		/// by the constructors, not here.
		/// </summary>
		protected override void Init()
		{
			base.Init();

			FAAD = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Parameterless form: default mode and no provider, with the 16-byte tag buffer and
		/// pmDefault prepared.
		/// </summary>
		public TElAEADChaCha20Poly1305SymmetricCrypto() : 
				base(28708, 29462, TSBSymmetricCryptoMode.cmDefault, null)
		{
			SBUtils.__Global.SetLength(ref FTag, 16);
			FPoly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;
		}

		public TElAEADChaCha20Poly1305SymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null)
			: base(28708, 29462, Mode, null)
		{
			// Every remaining overload repeats these three steps after the base call: store Mode
			// in FMode, size FTag to 16 bytes and reset the Poly1305 mode.
			FMode = Mode;
			SBUtils.__Global.SetLength(ref FTag, 16);
			FPoly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;
		}

		public TElAEADChaCha20Poly1305SymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null)
			: base(28708, 29462, Mode, null)
		{
			FMode = Mode;
			SBUtils.__Global.SetLength(ref FTag, 16);
			FPoly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;
		}

		public TElAEADChaCha20Poly1305SymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null)
			: base(28708, 29462, Mode, null)
		{
			FMode = Mode;
			SBUtils.__Global.SetLength(ref FTag, 16);
			FPoly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;
		}

		public TElAEADChaCha20Poly1305SymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			: base(28708, 29462, Mode, Manager, CryptoProvider)
		{
			FMode = Mode;
			SBUtils.__Global.SetLength(ref FTag, 16);
			FPoly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;
		}

		public TElAEADChaCha20Poly1305SymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			: base(28708, 29462, Mode, Manager, CryptoProvider)
		{
			FMode = Mode;
			SBUtils.__Global.SetLength(ref FTag, 16);
			FPoly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;
		}

		public TElAEADChaCha20Poly1305SymmetricCrypto(TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			: base(28708, 29462, Mode, Manager, CryptoProvider)
		{
			FMode = Mode;
			SBUtils.__Global.SetLength(ref FTag, 16);
			FPoly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;
		}

		/// <summary>
		/// Releases FAAD first and then lets the base class finish its own teardown.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FAAD);
			base.Destroy();
		}

		public byte[] AAD
		{
			get { return GetAAD(); }
			set { SetAAD(value); }
		}

		/// <summary>
		/// Each read builds a fresh 16-byte array through GetTag, and each write copies 16 bytes
		/// into FTag.
		/// </summary>
		public byte[] Tag
		{
			get { return GetTag(); }
			set { SetTag(value); }
		}

		public SBPoly1305.TSBPoly1305Mode Poly1305Mode
		{
			get { return GetPoly1305Mode(); }
			set { SetPoly1305Mode(value); }
		}


		/// <summary>
		/// Returns the singleton descriptor, so factory code creates this subclass.
		/// </summary>
		public override TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElAEADChaCha20Poly1305SymmetricCrypto.MetaClass.Instance;
		}

		public new class MetaClass : TElSymmetricCrypto.MetaClass
		{
			public static readonly new MetaClass Instance;

			protected MetaClass() : 
					base()
			{
			}

			/// <summary>
			/// Created once by the static constructor and shared by every GetMetaClass call.
			/// </summary>
			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType() { return typeof(TElAEADChaCha20Poly1305SymmetricCrypto); }
			/// <summary>
			/// The parameterless overload gives default mode, no provider, a 16-byte tag and
			/// pmDefault.
			/// </summary>
			public override object @new()
			{
				return new TElAEADChaCha20Poly1305SymmetricCrypto();
			}
			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElAEADChaCha20Poly1305SymmetricCrypto(AlgID, Mode, CryptoProvider);
			}
			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElAEADChaCha20Poly1305SymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}
			public override object @new(TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElAEADChaCha20Poly1305SymmetricCrypto(Mode, CryptoProvider);
			}
			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElAEADChaCha20Poly1305SymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}
			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElAEADChaCha20Poly1305SymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}
			public override object @new(TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElAEADChaCha20Poly1305SymmetricCrypto(Mode, Manager, CryptoProvider);
			}
		}
	}

	/// <summary>
	/// Adds no state; only the parameterless and Mode-only constructors bind identifier 28676, and
	/// the other overloads pass their arguments to the base unchanged.
	/// </summary>
	public class TElRC2SymmetricCrypto : TElSymmetricCrypto
	{
		/// <summary>
		/// Parameterless form: identifier 28676, default mode and no provider.
		/// </summary>
		public TElRC2SymmetricCrypto() : 
				base(28676, TSBSymmetricCryptoMode.cmDefault, null)
		{
		}

		public TElRC2SymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null)
			: base(AlgID, Mode, CryptoProvider)
		{
		}

		public TElRC2SymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null)
			: base(AlgOID, Mode, CryptoProvider)
		{
		}

		/// <summary>
		/// FAlgID is assigned 28676 only after base(Mode, CryptoProvider) has run.
		/// </summary>
		public TElRC2SymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null)
			: base(Mode, CryptoProvider)
		{
			FAlgID = 28676;
		}

		public TElRC2SymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			: base(AlgID, Mode, Manager, CryptoProvider)
		{
		}

		public TElRC2SymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			: base(AlgOID, Mode, Manager, CryptoProvider)
		{
		}

		public TElRC2SymmetricCrypto(TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			: base(Mode, Manager, CryptoProvider)
		{
		}

		/// <summary>
		/// Returns the singleton descriptor for this subclass.
		/// </summary>
		public override TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElRC2SymmetricCrypto.MetaClass.Instance;
		}

		public new class MetaClass : TElSymmetricCrypto.MetaClass
		{
			public static readonly new MetaClass Instance;

			protected MetaClass() : 
					base()
			{
			}

			/// <summary>
			/// Creates the shared Instance once, before its first use.
			/// </summary>
			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType() { return typeof(TElRC2SymmetricCrypto); }
			/// <summary>
			/// The parameterless overload yields identifier 28676 with default mode.
			/// </summary>
			public override object @new()
			{
				return new TElRC2SymmetricCrypto();
			}
			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRC2SymmetricCrypto(AlgID, Mode, CryptoProvider);
			}
			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRC2SymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}
			public override object @new(TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRC2SymmetricCrypto(Mode, CryptoProvider);
			}
			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRC2SymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}
			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRC2SymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}
			public override object @new(TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRC2SymmetricCrypto(Mode, Manager, CryptoProvider);
			}
		}
	}

	/// <summary>
	/// Adds no state; only the parameterless and Mode-only constructors bind identifier 28675, and
	/// the other overloads pass their arguments to the base unchanged.
	/// </summary>
	public class TEl3DESSymmetricCrypto : TElSymmetricCrypto
	{
		/// <summary>
		/// Parameterless form: identifier 28675, default mode and no provider.
		/// </summary>
		public TEl3DESSymmetricCrypto() : 
				base(28675, TSBSymmetricCryptoMode.cmDefault, null)
		{
		}

		public TEl3DESSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null)
			: base(AlgID, Mode, CryptoProvider)
		{
		}

		public TEl3DESSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null)
			: base(AlgOID, Mode, CryptoProvider)
		{
		}

		/// <summary>
		/// FAlgID is assigned 28675 only after base(Mode, CryptoProvider) has run.
		/// </summary>
		public TEl3DESSymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null)
			: base(Mode, CryptoProvider)
		{
			FAlgID = 28675;
		}

		public TEl3DESSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			: base(AlgID, Mode, Manager, CryptoProvider)
		{
		}

		public TEl3DESSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			: base(AlgOID, Mode, Manager, CryptoProvider)
		{
		}

		public TEl3DESSymmetricCrypto(TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			: base(Mode, Manager, CryptoProvider)
		{
		}

		/// <summary>
		/// Returns the singleton descriptor for this subclass.
		/// </summary>
		public override TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TEl3DESSymmetricCrypto.MetaClass.Instance;
		}

		public new class MetaClass : TElSymmetricCrypto.MetaClass
		{
			public static readonly new MetaClass Instance;

			protected MetaClass() : 
					base()
			{
			}

			/// <summary>
			/// Creates the shared Instance once, before its first use.
			/// </summary>
			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType() { return typeof(TEl3DESSymmetricCrypto); }
			/// <summary>
			/// The parameterless overload yields identifier 28675 with default mode.
			/// </summary>
			public override object @new()
			{
				return new TEl3DESSymmetricCrypto();
			}
			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
			{
				return new TEl3DESSymmetricCrypto(AlgID, Mode, CryptoProvider);
			}
			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
			{
				return new TEl3DESSymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}
			public override object @new(TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
			{
				return new TEl3DESSymmetricCrypto(Mode, CryptoProvider);
			}
			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TEl3DESSymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}
			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TEl3DESSymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}
			public override object @new(TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TEl3DESSymmetricCrypto(Mode, Manager, CryptoProvider);
			}
		}
	}

	/// <summary>
	/// Empty subclass of __Global that declares no members of its own.
	/// </summary>
	public class Unit : __Global
	{
	}

	/// <summary>
	/// Adds no state; only the parameterless and Mode-only constructors bind identifier 28688, and
	/// the other overloads pass their arguments to the base unchanged.
	/// </summary>
	public class TElBlowfishSymmetricCrypto : TElSymmetricCrypto
	{
		/// <summary>
		/// Parameterless form: identifier 28688, default mode and no provider.
		/// </summary>
		public TElBlowfishSymmetricCrypto() : 
				base(28688, TSBSymmetricCryptoMode.cmDefault, null)
		{
		}

		public TElBlowfishSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null)
			: base(AlgID, Mode, CryptoProvider)
		{
		}

		public TElBlowfishSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null)
			: base(AlgOID, Mode, CryptoProvider)
		{
		}

		/// <summary>
		/// FAlgID is assigned 28688 only after base(Mode, CryptoProvider) has run.
		/// </summary>
		public TElBlowfishSymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null)
			: base(Mode, CryptoProvider)
		{
			FAlgID = 28688;
		}

		public TElBlowfishSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			: base(AlgID, Mode, Manager, CryptoProvider)
		{
		}

		public TElBlowfishSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			: base(AlgOID, Mode, Manager, CryptoProvider)
		{
		}

		public TElBlowfishSymmetricCrypto(TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			: base(Mode, Manager, CryptoProvider)
		{
		}

		/// <summary>
		/// Returns the singleton descriptor for this subclass.
		/// </summary>
		public override TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElBlowfishSymmetricCrypto.MetaClass.Instance;
		}

		public new class MetaClass : TElSymmetricCrypto.MetaClass
		{
			public static readonly new MetaClass Instance;

			protected MetaClass() : 
					base()
			{
			}

			/// <summary>
			/// Creates the shared Instance once, before its first use.
			/// </summary>
			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType() { return typeof(TElBlowfishSymmetricCrypto); }
			/// <summary>
			/// The parameterless overload yields identifier 28688 with default mode.
			/// </summary>
			public override object @new()
			{
				return new TElBlowfishSymmetricCrypto();
			}
			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElBlowfishSymmetricCrypto(AlgID, Mode, CryptoProvider);
			}
			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElBlowfishSymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}
			public override object @new(TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElBlowfishSymmetricCrypto(Mode, CryptoProvider);
			}
			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElBlowfishSymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}
			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElBlowfishSymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}
			/// <summary>
			/// Manager-based overload; the manager and provider go straight to the matching
			/// constructor.
			/// </summary>
			public override object @new(TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElBlowfishSymmetricCrypto(Mode, Manager, CryptoProvider);
			}
		}
	}
}
