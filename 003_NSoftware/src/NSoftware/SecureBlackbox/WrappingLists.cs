// The list wrappers (MailAddressList, SSHTermList ...) hand their items out wrapped: each names the item-wrapping
// delegate and the enumerator differently.
global using WrapMethod = nsoftware.SecureBlackbox.WrapDelegate;
global using WrapFunction = nsoftware.SecureBlackbox.WrapDelegate;
global using WrapItemHandler = nsoftware.SecureBlackbox.WrapDelegate;
global using WrapCallback = nsoftware.SecureBlackbox.WrapDelegate;
global using WrapperCreateDelegate = nsoftware.SecureBlackbox.WrapDelegate;
global using WrapperEnumerator = nsoftware.SecureBlackbox.WrappingEnumerator;
// The core list of MailAddressList is the glue's address list (the mail writer core hands it out).
global using MailAddressListCore = global::SecureBlackbox.sbx200cs;

using System.Collections;

namespace nsoftware.SecureBlackbox
{
	/// <summary>Turns an item of a core list into the object the wrapper list hands out.</summary>
	public delegate object WrapDelegate(object item);

	/// <summary>Enumerates a core list, handing out each item through the wrapping delegate.</summary>
	public class WrappingEnumerator : IEnumerator
	{
		readonly IEnumerator inner;
		readonly WrapDelegate wrap;

		public WrappingEnumerator(IEnumerator inner, WrapDelegate wrap)
		{
			this.inner = inner;
			this.wrap = wrap;
		}

		public object Current
		{
			get { return wrap(inner.Current); }
		}

		public bool MoveNext()
		{
			return inner.MoveNext();
		}

		public void Reset()
		{
			inner.Reset();
		}
	}

	/// <summary>The plain list a wrapper list's Clone fills with copies of its items.</summary>
	public class ObjectList : ArrayList
	{
	}
}
