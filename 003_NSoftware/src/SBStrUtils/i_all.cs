/*
 * Declares the string converter's interface. Setting DefCharset and the four conversions all throw
 * EElUnicodeError here, so a subclass must override them before the converter can be used.
 * TSBDisposableBase gives every such object an InternalObjectID, which the converters pass to the
 * shared exception handler.
 */
using SBBaseClasses;
using SBUtils;
using SBConstants;
using SBSRIntegration;

namespace SBStrUtils
{
	public class TElStringConverter : TSBDisposableBase
	{
    
		/// <summary>
		/// This holds the value that DefCharset returns; the constructor sets it to "", and only an
		/// overriding SetDefCharset can change it.
		/// </summary>
		protected internal string FDefCharset;
		protected internal virtual void SetDefCharset(string Value)
		{
			// Assigning DefCharset reaches this method, so the assignment fails unless a subclass
			// stores the value instead.
			throw new EElUnicodeError("Unicode module is not initialized. Please execute a SBUnicode.Unit.Initialize() call at the very start of your project.");
		}

		public TElStringConverter() : base()
		{
			FDefCharset = "";
		}

		public virtual byte[] StrToUtf8(string Source)
		{
			byte[] result = default(byte[]);
			SBUtils.Unit.SetLength(ref result, 0);
			throw new EElUnicodeError("Unicode module is not initialized. Please execute a SBUnicode.Unit.Initialize() call at the very start of your project.");
		}

		public virtual string Utf8ToStr(byte[] Source)
		{
			string result = "";
			throw new EElUnicodeError("Unicode module is not initialized. Please execute a SBUnicode.Unit.Initialize() call at the very start of your project.");
		}

		public virtual byte[] StrToWideStr(string Source)
		{
			byte[] result = default(byte[]);
			SBUtils.Unit.SetLength(ref result, 0);
			throw new EElUnicodeError("Unicode module is not initialized. Please execute a SBUnicode.Unit.Initialize() call at the very start of your project.");
		}

		public virtual string WideStrToStr(byte[] Source)
		{
			string result = "";
			throw new EElUnicodeError("Unicode module is not initialized. Please execute a SBUnicode.Unit.Initialize() call at the very start of your project.");
		}

		public string DefCharset
		{
			get { return FDefCharset; }
			// The setter goes through the virtual method, and the getter reads the field directly.
			set { SetDefCharset(value); }
		}
    
	}

}

namespace SBBaseClasses
{
	public class TSBDisposableBase : TSBLightweightDisposableBase
	{
    
    private string FInternalObjectID;
    
    /// <summary>
    /// The ID is created on first read and then cached, so later reads return the same
    /// eight-character random string.
    /// </summary>
    private string GetInternalObjectID()
    {
      var result = default(string);
      // A null field and an empty field are both treated as not yet set.
      if ((FInternalObjectID ?? "").Length == 0)
      {
        FInternalObjectID = SBRandom.Unit.SBRndString(8);
      }
      result = FInternalObjectID;
      return result;
    }
    
    public string InternalObjectID { get { return GetInternalObjectID(); } }

		public TSBDisposableBase() : base()
		{
		}
    
	}

}
