using System.Collections;

namespace SecureBlackbox
{
	public partial class sbx200cs
	{
		/// <summary>
		/// Through IList (the MailAddressList wrapper hands in the core its MailAddress holds) the list keeps that
		/// address itself, so the wrapper's item stays live in the list; the typed Add/Insert keep copies.
		/// </summary>
		int IList.Add(object value)
		{
			return d(value);
		}
		void IList.Insert(int index, object value)
		{
			m(index, value);
			akn.Insert(index, value);
			n(index, akn[index]);
		}
	}
}
