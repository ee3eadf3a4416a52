/*
 * Holds a mail message as scalar fields plus its own address, attachment and header lists, exposed
 * through getter and setter methods and properties. a(sbx200cs) writes an address list as header
 * text: addresses outside any named group come first, then each group as "Group": members;.
 * a(string, sbx200cs) parses such text with TElMailAddressList and rebuilds the list in that same
 * order. The constructor must create every list before c() runs, because c() clears them.
 * j(source) copies another sbx200ch into this one, passing its lists through the setters so this
 * object keeps its own list instances.
 */
using System;
using System.Collections;

using SBConstants;
using SBMail;
using SBMailMessage;
using SBMailReceiver;
using SBMailSender;
using SBMessageContent;
using SBMIME;
using SBSendReceiveIntf;
using SBStreams;
using SBStringList;
using SBStrUtils;
using SBUtils;
using static SBUtils.Unit;
using SecureBlackbox;
using SBUserStorage;

#pragma warning disable 1591

namespace SBSimpleMessageBlock
{
	public class sbx200ch : sbx200hl
	{
		/// <summary>
		/// Backing list of the Attachments property. The three a overloads append to it with d and
		/// return the index that d gives.
		/// </summary>
		protected internal sbx200cr bsx;
		protected internal sbx200cs bsy;
		protected internal sbx200cs bsz;
		protected internal string bta;
		/// <summary>
		/// Date value. e(string) sets it from text and also sets btc (DateSet); j() returns it as
		/// text through sbx200jo.d.
		/// </summary>
		protected internal DateTime btb;
		protected internal bool btc;
		protected internal bool btd;
		protected internal sbx200cs bte;
		protected internal string btf;
		protected internal string btg;
		protected internal bool bth;
		protected internal string bti;
		protected internal string btj;
		protected internal string btk;
		protected internal sbx200b6 btl;
		protected internal string btm;
		/// <summary>
		/// Priority. c() resets it to 2, and a(int) accepts only 0 through 4.
		/// </summary>
		protected internal int btn;
		protected internal bool bto;
		protected internal string btp;
		protected internal sbx200cs btq;
		protected internal string btr;
		protected internal sbx200cu bts;
		protected internal sbx200cs btt;
		protected internal string btu;

		/// <summary>
		/// Wraps raw bytes in a new sbx200id and appends it. If setting Data throws, the unfinished
		/// attachment is handed to sbx200jo.a and the exception is rethrown, so nothing is added to
		/// the list in that case.
		/// </summary>
		protected internal int a(byte[] data)
		{
			sbx200id attachment = new sbx200id();
			object temp;
			try
			{
				attachment.Data = data;
			}
			catch (Exception)
			{
				temp = attachment;
				sbx200jo.a(ref temp);
				throw;
			}
			int index = bsx.d((object) attachment);
			return index;
		}

		/// <summary>
		/// Reads the whole file through the stream from sbx200ki.e, then builds the attachment from
		/// the file name and the content. The stream goes to sbx200jo.a in the finally block
		/// whether or not the read succeeds. If attachment.a throws, the attachment goes to
		/// sbx200jo.a and the exception is rethrown without adding it.
		/// </summary>
		protected internal int a(string fileName)
		{
			sbx200id attachment;
			byte[] content;
			System.IO.Stream stream = sbx200ki.e(fileName);
			object temp;
			try
			{
				content = SBStreams.__Global.StreamReadAll(stream);
			}
			finally
			{
				temp = stream;
				sbx200jo.a(ref temp);
			}
			attachment = new sbx200id();
			try
			{
				attachment.a(fileName, content);
			}
			catch (Exception)
			{
				temp = attachment;
				sbx200jo.a(ref temp);
				throw;
			}
			int index = bsx.d((object) attachment);
			return index;
		}

		/// <summary>
		/// Builds an attachment through the sbx200id(bool) constructor, with the given ID and
		/// content type "image". Size is taken from the data, so a 512-byte array gives Size 512
		/// and null data gives 0.
		/// </summary>
		protected internal int a(string id, byte[] data)
		{
			sbx200id attachment = new sbx200id(true);
			object temp;
			try
			{
				attachment.ID = id;
				attachment.Data = data;
				attachment.Size = data != null ? data.Length : 0;
				attachment.ContentType = "image";
			}
			catch (Exception)
			{
				temp = attachment;
				sbx200jo.a(ref temp);
				throw;
			}
			int index = bsx.d((object) attachment);
			return index;
		}

		/// <summary>
		/// Resets every scalar field: priority 2, each flag false, strings from sbx200jo.i() and
		/// the date from sbx200jo.g(). Each list is cleared in place rather than replaced, so the
		/// lists must already exist, which is why the constructor creates them first.
		/// </summary>
		protected internal void c()
		{
			bta = sbx200jo.i();
			btb = sbx200jo.g();
			btc = false;
			btd = false;
			btf = sbx200jo.i();
			btg = sbx200jo.i();
			bth = false;
			bti = sbx200jo.i();
			btj = sbx200jo.i();
			btk = sbx200jo.i();
			btm = sbx200jo.i();
			btn = 2;
			bto = false;
			btp = sbx200jo.i();
			btr = sbx200jo.i();
			btu = sbx200jo.i();
			bsx.Clear();
			bsy.Clear();
			bsz.Clear();
			bte.Clear();
			btl.Clear();
			btq.Clear();
			bts.c();
			btt.Clear();
		}

		/// <summary>
		/// Formats one address. A null address, or one whose e() is true, yields sbx200jo.i(). When
		/// sbx200jo.y is true for the display name, only the bare address is returned. Otherwise
		/// display name Sales with address addr gives "Sales" &lt;addr&gt;, with the quotes
		/// included.
		/// </summary>
		protected internal string a(sbx200cu address)
		{
			if (address == null || address.e())
			{
				return sbx200jo.i();
			}
			if (sbx200jo.y(address.DisplayName))
			{
				return address.Address;
			}
			return "\"" + address.DisplayName + "\" <" + address.Address + ">";
		}

		/// <summary>
		/// Renders a list as one header value. Addresses are bucketed by GroupName in a
		/// case-insensitive string list whose first entry, keyed by the empty name, is created up
		/// front, so that bucket is written first and with no label. Every other bucket is written
		/// as "Group": members; with members joined by ", ", and buckets are also joined by ", ".
		/// Example: X with no group, Y in group Team and Z in group team give X, "Team": Y, Z;
		/// because the second group name matches the first regardless of case.
		/// </summary>
		protected internal string a(sbx200cs addresses)
		{
			string result = sbx200jo.i();
			if (addresses == null)
			{
				return result;
			}
			TElStringList groups = new TElStringList();
			object temp;
			try
			{
				groups.CaseSensitive = false;
				groups.AddObject("", new SBLists.ArrayList());
				for (int addressIndex = 0; addressIndex < addresses.Count; addressIndex++)
				{
					sbx200cu address = addresses.a(addressIndex);
					int groupIndex = groups.IndexOf(address.GroupName);
					SBLists.ArrayList members;
					if (groupIndex >= 0)
					{
						members = groups.get_Objects(groupIndex) as SBLists.ArrayList;
					}
					else
					{
						members = new SBLists.ArrayList();
						groups.AddObject(address.GroupName, members);
					}
					members.Add(address);
				}
				for (int groupIndex = 0; groupIndex < groups.Count; groupIndex++)
				{
					if (!sbx200jo.y(result))
					{
						result += ", ";
					}
					string groupName = groups[groupIndex];
					bool isNamedGroup = !sbx200jo.y(groupName);
					if (isNamedGroup)
					{
						result = result + "\"" + groupName + "\": ";
					}
					SBLists.ArrayList members = groups.get_Objects(groupIndex) as SBLists.ArrayList;
					string groupText = sbx200jo.i();
					for (int memberIndex = 0; memberIndex < members.Count; memberIndex++)
					{
						if (!sbx200jo.y(groupText))
						{
							groupText += ", ";
						}
						groupText += a(members[memberIndex] as sbx200cu);
					}
					// Once its text is built, each member list is detached from the string list
					// and handed to sbx200jo.a. The string list itself goes to sbx200jo.a in the
					// finally block.
					groups.set_Objects(groupIndex, null);
					temp = members;
					sbx200jo.a(ref temp);
					result += groupText;
					if (isNamedGroup)
					{
						result += ";";
					}
				}
			}
			finally
			{
				temp = groups;
				sbx200jo.a(ref temp);
			}
			return result;
		}

		/// <summary>
		/// Parses one address with sbx200pr and copies its Alias and Address into the given object.
		/// A false result from parser.a is reported to sbx200jo.b with the invalid-address message.
		/// The parser goes to sbx200jo.a on every path.
		/// </summary>
		protected internal void a(string text, sbx200cu address)
		{
			sbx200pr parser = new sbx200pr();
			try
			{
				if (!parser.a(text))
				{
					sbx200jo.b(1048577, "Invalid mail address");
				}
				address.DisplayName = parser.Alias;
				address.Address = parser.Address;
			}
			finally
			{
				object temp = parser;
				sbx200jo.a(ref temp);
			}
		}

		/// <summary>
		/// Replaces a list's contents with the addresses parsed from text. Parse results 0 and 1
		/// are accepted; any other result goes to sbx200jo.b. Plain addresses are added first, then
		/// each group's members with GroupName set, which matches the order a(sbx200cs) writes them
		/// in.
		/// </summary>
		protected internal void a(string text, sbx200cs addresses)
		{
			TElMailAddressList parsed = new TElMailAddressList();
			try
			{
				int parseResult = parsed.Parse(text);
				if (parseResult != 0 && parseResult != 1)
				{
					sbx200jo.b(1048577, "Invalid mail address");
				}
				addresses.Clear();
				for (int addressIndex = 0; addressIndex < parsed.Count; addressIndex++)
				{
					TElMailAddress source = parsed.GetAddress(addressIndex);
					sbx200cu address = new sbx200cu(source.Address);
					address.DisplayName = source.Alias;
					addresses.d((object) address);
				}
				for (int groupIndex = 0; groupIndex < parsed.GroupsCount; groupIndex++)
				{
					TElMailAddressGroup addressGroup = parsed.GetGroup(groupIndex);
					for (int addressIndex = 0; addressIndex < addressGroup.AddressesCount; addressIndex++)
					{
						TElMailAddress source = addressGroup[addressIndex];
						sbx200cu address = new sbx200cu(source.Address);
						address.DisplayName = source.Alias;
						address.GroupName = addressGroup.Name;
						addresses.d((object) address);
					}
				}
			}
			finally
			{
				object temp = parsed;
				sbx200jo.a(ref temp);
			}
		}

        #region Public members

        /// <summary>
        /// Returns a new sbx200ch in its default state.
        /// </summary>
        public override sbx200hl i()
		{
			sbx200hl result = new sbx200ch();
			return result;
		}
		
		/// <summary>
		/// Every list and the sender object are created before c() runs, because c() calls Clear or
		/// c() on each of them and would fail on a null field.
		/// </summary>
		public sbx200ch()
		{
			bsx = new sbx200cr();
			bsy = new sbx200cs();
			bsz = new sbx200cs();
			bte = new sbx200cs();
			btl = new sbx200b6();
			btq = new sbx200cs();
			bts = new sbx200cu();
			btt = new sbx200cs();
			c();
		}

		/// <summary>
		/// First resets the fields with c(). Then it passes each owned list and the sender object
		/// to sbx200jo.a in reverse creation order, stores back whatever the helper leaves in temp,
		/// and finishes with base.cj().
		/// </summary>
		public override void cj()
		{
			c();
			object temp = btt;
			sbx200jo.a(ref temp);
			btt = (sbx200cs) temp;
			temp = bts;
			sbx200jo.a(ref temp);
			bts = (sbx200cu) temp;
			temp = btq;
			sbx200jo.a(ref temp);
			btq = (sbx200cs) temp;
			temp = btl;
			sbx200jo.a(ref temp);
			btl = (sbx200b6) temp;
			temp = bte;
			sbx200jo.a(ref temp);
			bte = (sbx200cs) temp;
			temp = bsz;
			sbx200jo.a(ref temp);
			bsz = (sbx200cs) temp;
			temp = bsy;
			sbx200jo.a(ref temp);
			bsy = (sbx200cs) temp;
			temp = bsx;
			sbx200jo.a(ref temp);
			bsx = (sbx200cr) temp;
			base.cj();
		}

		/// <summary>
		/// A null source only resets this object through c(). A source of another type is first
		/// passed to sbx200jo.c(). Scalars are copied directly and the date through DateTimeClone.
		/// Lists and the sender go through the setter methods, so the fields keep this object's own
		/// instances and never point at the source's.
		/// </summary>
		public override void j(sbx200hl source)
		{
			if (source == null)
			{
				c();
				return;
			}
			if (!((object) source is sbx200ch))
			{
				sbx200jo.c();
			}
			base.j(source);
			bta = ((object) source as sbx200ch).bta;
			btb = SBUtils.__Global.DateTimeClone(((object) source as sbx200ch).btb);
			btc = ((object) source as sbx200ch).btc;
			btd = ((object) source as sbx200ch).btd;
			btf = ((object) source as sbx200ch).btf;
			btg = ((object) source as sbx200ch).btg;
			bth = ((object) source as sbx200ch).bth;
			bti = ((object) source as sbx200ch).bti;
			btj = ((object) source as sbx200ch).btj;
			btk = ((object) source as sbx200ch).btk;
			btm = ((object) source as sbx200ch).btm;
			btn = ((object) source as sbx200ch).btn;
			bto = ((object) source as sbx200ch).bto;
			btp = ((object) source as sbx200ch).btp;
			btr = ((object) source as sbx200ch).btr;
			btu = ((object) source as sbx200ch).btu;
			a(((object) source as sbx200ch).bsx);
			b(((object) source as sbx200ch).bsy);
			c(((object) source as sbx200ch).bsz);
			d(((object) source as sbx200ch).bte);
			a(((object) source as sbx200ch).btl);
			e(((object) source as sbx200ch).btq);
			b(((object) source as sbx200ch).bts);
			f(((object) source as sbx200ch).btt);
		}

		public int e()
		{
			int result = bsx.Count;
			return result;
		}
		
		/// <summary>
		/// Returns the Bcc list as text through a(sbx200cs). g, m, x and aa do the same for their
		/// lists, and z formats the single sender through a(sbx200cu).
		/// </summary>
		public string f()
		{
			string result = a(bsy);
			return result;
		}
		
		public string g()
		{
			string result = a(bsz);
			return result;
		}

		public string h()
		{
			string result = bta;
			return result;
		}
		
		/// <summary>
		/// Returns the date through sbx200jo.d whether or not DateSet (btc) is true.
		/// </summary>
		public string j()
		{
			string result = sbx200jo.d(btb);
			return result;
		}
		
		public bool k()
		{
			bool result = btd;
			return result;
		}
		
		public string m()
		{
			string result = a(bte);
			return result;
		}
		
		public string n()
		{
			string result = btf;
			return result;
		}
		
		public string o()
		{
			string result = btg;
			return result;
		}

		public string p()
		{
			string result = bti;
			return result;
		}

		public string r()
		{
			string result = btj;
			return result;
		}

		public string s()
		{
			string result = btk;
			return result;
		}

		public string t()
		{
			string result = btm;
			return result;
		}

		public int u()
		{
			int result = btn;
			return result;
		}

		public bool v()
		{
			bool result = bto;
			return result;
		}

		public string w()
		{
			string result = btp;
			return result;
		}

		public string x()
		{
			string result = a(btq);
			return result;
		}
		
		public string y()
		{
			string result = btr;
			return result;
		}
		
		public string z()
		{
			string result = a(bts);
			return result;
		}
		
		public string aa()
		{
			string result = a(btt);
			return result;
		}
		
		public string ab()
		{
			string result = btu;
			return result;
		}
		
		/// <summary>
		/// True when at least one attachment reports e() as false; an empty list gives false. ad()
		/// is the matching test for an attachment whose e() is true.
		/// </summary>
		public bool ac()
		{
			if (bsx.Count == 0)
			{
				return false;
			}
			for (int index = 0; index < bsx.Count; index++)
			{
				if (!bsx.a(index).e())
				{
					return true;
				}
			}
			return false;
		}
		
		public bool ad()
		{
			if (bsx.Count == 0)
			{
				return false;
			}
			for (int index = 0; index < bsx.Count; index++)
			{
				if (bsx.a(index).e())
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Every list setter follows one pattern. Assigning the field's own list does nothing, so
		/// the list is never copied onto itself. Null clears the list. Any other list is passed to
		/// the field's c method, and the field keeps its existing instance.
		/// </summary>
		public void a(sbx200cr value)
		{
			if ((object) value == (object) bsx)
			{
				return;
			}
			if (value == null)
			{
				bsx.Clear();
			}
			else
			{
				bsx.c((sbx200jp) value);
			}
		}
		
		/// <summary>
		/// Text setters for address lists clear the list when sbx200jo.y is true for the text.
		/// Otherwise they replace its contents through the parser in a(string, sbx200cs). c, f, m
		/// and p behave the same way.
		/// </summary>
		public void b(string value)
		{
			if (sbx200jo.y(value))
			{
				bsy.Clear();
			}
			else
			{
				a(value, bsy);
			}
		}
		
		public void b(sbx200cs value)
		{
			if ((object) value == (object) bsy)
			{
				return;
			}
			if (value == null)
			{
				bsy.Clear();
			}
			else
			{
				bsy.c((sbx200jp) value);
			}
		}
		
		public void c(string value)
		{
			if (sbx200jo.y(value))
			{
				bsz.Clear();
			}
			else
			{
				a(value, bsz);
			}
		}
		
		public void c(sbx200cs value)
		{
			if ((object) value == (object) bsz)
			{
				return;
			}
			if (value == null)
			{
				bsz.Clear();
			}
			else
			{
				bsz.c((sbx200jp) value);
			}
		}
		
		public void d(string value)
		{
			bta = value;
		}

		/// <summary>
		/// Converts the text with sbx200jo.w and always sets btc. c() clears that flag and j copies
		/// it from the source.
		/// </summary>
		public void e(string value)
		{
			btb = sbx200jo.w(value);
			btc = true;
		}

		public void a(bool value)
		{
			btd = value;
		}
		
		public void f(string value)
		{
			if (sbx200jo.y(value))
			{
				bte.Clear();
			}
			else
			{
				a(value, bte);
			}
		}
		
		public void d(sbx200cs value)
		{
			if ((object) value == (object) bte)
			{
				return;
			}
			if (value == null)
			{
				bte.Clear();
			}
			else
			{
				bte.c((sbx200jp) value);
			}
		}
		
		public void g(string value)
		{
			btf = value;
		}
		
		/// <summary>
		/// Storing an ID also sets bth, the IDSet flag. Assigning IDSet on its own changes only the
		/// flag.
		/// </summary>
		public void h(string value)
		{
			btg = value;
			bth = true;
		}

		public void i(string value)
		{
			bti = value;
		}

		public void j(string value)
		{
			btj = value;
		}

		public void a(sbx200b6 value)
		{
			if ((object) value == (object) btl)
			{
				return;
			}
			if (value == null)
			{
				btl.Clear();
			}
			else
			{
				btl.c((sbx200jp) value);
			}
		}

		public void k(string value)
		{
			btm = value;
		}

		/// <summary>
		/// Accepts priorities 0 through 4. A value outside that range goes to sbx200jo.b with the
		/// unsupported-priority message before the assignment.
		/// </summary>
		public void a(int value)
		{
			if (value < 0 || value > 4)
			{
				sbx200jo.b(1048580, "Unsupported mail message priority");
			}
			btn = value;
		}

		public void b(bool value)
		{
			bto = value;
		}

		public void l(string value)
		{
			btp = value;
		}

		public void m(string value)
		{
			if (sbx200jo.y(value))
			{
				btq.Clear();
			}
			else
			{
				a(value, btq);
			}
		}
		
		public void e(sbx200cs value)
		{
			if ((object) value == (object) btq)
			{
				return;
			}
			if (value == null)
			{
				btq.Clear();
			}
			else
			{
				btq.c((sbx200jp) value);
			}
		}

		public void n(string value)
		{
			btr = value;
		}

		/// <summary>
		/// The sender is a single address. Text for which sbx200jo.y is true resets it with c();
		/// any other text is parsed into it by a(string, sbx200cu).
		/// </summary>
		public void o(string value)
		{
			if (sbx200jo.y(value))
			{
				bts.c();
			}
			else
			{
				a(value, bts);
			}
		}
		
		/// <summary>
		/// A non-null value is copied into bts through j, so bts stays the same instance; null
		/// resets it.
		/// </summary>
		public void b(sbx200cu value)
		{
			if ((object) value == (object) bts)
			{
				return;
			}
			if (value == null)
			{
				bts.c();
			}
			else
			{
				bts.j((sbx200hl) value);
			}
		}

		public void p(string value)
		{
			if (sbx200jo.y(value))
			{
				btt.Clear();
			}
			else
			{
				a(value, btt);
			}
		}
		
		public void f(sbx200cs value)
		{
			if ((object) value == (object) btt)
			{
				return;
			}
			if (value == null)
			{
				btt.Clear();
			}
			else
			{
				btt.c((sbx200jp) value);
			}
		}
		
		public void q(string value)
		{
			btu = value;
		}

        /// <summary>
        /// Getters return the live list objects, so callers can edit them in place. Setters go
        /// through the matching method above.
        /// </summary>
        public sbx200cr Attachments
        {
            get
            {
                return bsx;
            }
            set
            {
                a(value);
            }
        }

        public sbx200cs BccAddresses
        {
            get
            {
                return bsy;
            }
            set
            {
                b(value);
            }
        }

        public sbx200cs CcAddresses
        {
            get
            {
                return bsz;
            }
            set
            {
                c(value);
            }
        }

        public string Comments
        {
            get
            {
                return h();
            }
            set
            {
                d(value);
            }
        }

        public string Date
        {
            get
            {
                return j();
            }
            set
            {
                e(value);
            }
        }

        /// <summary>
        /// Exposes the flag directly, so it can be changed without touching the date value.
        /// </summary>
        public bool DateSet
        {
            get
            {
                return btc;
            }
            set
            {
                btc = value;
            }
        }

        public bool DeliveryReceipt
        {
            get
            {
                return k();
            }
            set
            {
                a(value);
            }
        }

        public sbx200cs FromAddresses
        {
            get
            {
                return bte;
            }
            set
            {
                d(value);
            }
        }

        public string HtmlText
        {
            get
            {
                return n();
            }
            set
            {
                g(value);
            }
        }

        public string ID
        {
            get
            {
                return o();
            }
            set
            {
                h(value);
            }
        }

        public bool IDSet
        {
            get
            {
                return bth;
            }
            set
            {
                bth = value;
            }
        }

        public string InReplyTo
        {
            get
            {
                return p();
            }
            set
            {
                i(value);
            }
        }

        public string Keywords
        {
            get
            {
                return r();
            }
            set
            {
                j(value);
            }
        }

        /// <summary>
        /// Has no setter, so btk changes only through c() when reset or j when copied.
        /// </summary>
        public string Mailer
        {
            get
            {
                return s();
            }
        }

        public sbx200b6 OtherHeaders
        {
            get
            {
                return btl;
            }
            set
            {
                a(value);
            }
        }

        public string PlainText
        {
            get
            {
                return t();
            }
            set
            {
                k(value);
            }
        }

        /// <summary>
        /// The setter goes through a(int), which enforces the 0 to 4 range.
        /// </summary>
        public int Priority
        {
            get
            {
                return u();
            }
            set
            {
                a(value);
            }
        }

        public bool ReadReceipt
        {
            get
            {
                return v();
            }
            set
            {
                b(value);
            }
        }

        public string References
        {
            get
            {
                return w();
            }
            set
            {
                l(value);
            }
        }

        public sbx200cs ReplyToAddresses
        {
            get
            {
                return btq;
            }
            set
            {
                e(value);
            }
        }

        public string ReturnPath
        {
            get
            {
                return y();
            }
            set
            {
                n(value);
            }
        }

        public sbx200cu SenderAddress
        {
            get
            {
                return bts;
            }
            set
            {
                b(value);
            }
        }

        public sbx200cs SendToAddresses
        {
            get
            {
                return btt;
            }
            set
            {
                f(value);
            }
        }

        public string Subject
        {
            get
            {
                return ab();
            }
            set
            {
                q(value);
            }
        }

        #endregion
    }
}

#pragma warning restore 1591
