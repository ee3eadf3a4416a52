/*
 * Defines the base class for custom stream encoding handlers, whose hooks do nothing. The encode
 * and decode hooks return false, and the name and description are empty. Its nested MetaClass lets
 * the registry in __Global create a new handler from a registered instance:
 * FindEncodingHandlerClass calls GetMetaClass on the instance, and GetEncodingHandler calls @new
 * on the result.
 */
namespace SBPDF
{
	using System;
	using SBUtils;
	using SBPDFCore;
	using SBBaseClasses;
	/// <summary>Custom encoding handler class base.</summary>
	public class TElPDFEncodingHandler
		: TSBDisposableBase
	{
		/* destructor */
		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// Receives the dictionary holding the handler's custom properties; the base reads nothing
		/// from it.
		/// </summary>
		protected internal virtual void LoadCustomEncodingProps(TElPDFDictionary Dict)
		{
		}

		protected internal virtual void BeginEncode()
		{
		}

		/// <summary>
		/// Block hooks report success through their bool result. The base always returns false and
		/// leaves OutBuffer and OutCount unchanged.
		/// </summary>
		protected internal virtual bool EncodeBlock(byte[] InBuffer, int InStartIndex, int InCount, ref byte[] OutBuffer, int OutStartIndex, ref int OutCount)
		{
			bool rv = false;
			return rv;
		}

		protected internal virtual bool EndEncode(ref byte[] OutBuffer, int OutStartIndex, ref int OutCount)
		{
			bool rv = false;
			return rv;
		}

		protected internal virtual void BeginDecode()
		{
		}

		protected internal virtual bool DecodeBlock(byte[] InBuffer, int InStartIndex, int InCount, ref byte[] OutBuffer, int OutStartIndex, ref int OutCount)
		{
			bool rv = false;
			return rv;
		}

		protected internal virtual bool EndDecode(ref byte[] OutBuffer, int OutStartIndex, ref int OutCount)
		{
			bool rv = false;
			return rv;
		}
		/// <summary>
		/// FindEncodingHandlerClass compares this value with CompareStr, so a subclass needs a name
		/// that exactly matches the one requested.
		/// </summary>
		public virtual string GetName()
		{
			string rv = SBStrUtils.__Global.EmptyString;
			return rv;
		}

		public virtual string GetDescription()
		{
			string rv = SBStrUtils.__Global.EmptyString;
			return rv;
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
		public class MetaClass
		{
			/// <summary>
			/// A single shared instance is created in the static constructor.
			/// </summary>
			public static readonly MetaClass Instance;
			protected MetaClass()
			{
			}

			public virtual Type ActualType()
			{
				return typeof(TElPDFEncodingHandler);
			}

			public virtual Object @new()
			{
				return new TElPDFEncodingHandler();
			}
			static MetaClass()
			{
				Instance = new MetaClass();
			}
		}
	}
}
