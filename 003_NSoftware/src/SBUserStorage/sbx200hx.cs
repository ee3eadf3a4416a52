/*
 * Defines record types and list types built on sbx200hl and sbx200jp. sbx200hx wraps a
 * TElUniversalUser together with its own copy of associated data, and sbx200hy holds an OID, a
 * value and a tag. sbx200h8 and sbx200ia fill their fields from SecureBlackbox IMAP mailbox info
 * and fetch responses. Each record type overrides i() to make a fresh instance and j(source) to
 * copy state from an instance of its own type. The list classes override a() to make an empty list
 * of their own type and b() to make one fixed item type, and some check the source type before
 * delegating a copy to the base.
 */
using System;
using SBIMAPClient;
using SBMIME;
using SBUsers;
using SecureBlackbox;
using SBX200B;
using SBSimpleMessageBlock;

namespace SBUserStorage
{
	/// <summary>
	/// User account record whose settings live in the wrapped TElUniversalUser ebz. The associated
	/// data is kept apart in eca, and eby, when set, decides whether renames are allowed and
	/// whether changes raise its d callback.
	/// </summary>
	[sbx200jd("UserAccount", 284, "")]
	public class sbx200hx : sbx200hl
	{
		protected internal sbx200ap eby;
		protected internal TElUniversalUser ebz;
		protected internal byte[] eca;

		public override void j(sbx200hl source)
		{
			// Copies from another account, checking the type first. The user goes through
			// a(TElUniversalUser), so a new TElUniversalUser is built. The associated data goes
			// through a(byte[]), which clones it. The eby reference is shared, so both accounts
			// then report changes to the same object.
			sbx200hx self = this;
			if (!(source is sbx200hx))
			{
				sbx200jo.c();
			}
			self.a((source as sbx200hx).NativeUser);
			self.a((source as sbx200hx).AssociatedData);
			eby = (source as sbx200hx).eby;
		}

		public override sbx200hl i()
		{
			sbx200hl result = new sbx200hx();
			return result;
		}

		/// <summary>
		/// Passes any current ebz to sbx200jo.a by reference and keeps what comes back. It then
		/// builds a new user named after the given one and assigns the rest of its state with
		/// Assign. A null user throws on user.Name before anything is built.
		/// </summary>
		public void a(TElUniversalUser user)
		{
			if (ebz != null)
			{
				object existing = ((object) ebz);
				sbx200jo.a(ref existing);
				ebz = ((TElUniversalUser) existing);
			}
			ebz = new TElUniversalUser(user.Name);
			ebz.Assign(user);
		}

		public string c()
		{
			string name = ebz.Name;
			return name;
		}

		/// <summary>
		/// When eby is null, renaming is always allowed. When eby is set and its CanChangeName is
		/// false, sbx200jo.b is called with an error code and the name stays the same. Renaming
		/// never raises the d callback.
		/// </summary>
		public void a(string name)
		{
			bool allowed = true;
			if ((eby != null) && (!eby.CanChangeName))
			{
				allowed = false;
			}
			if (allowed)
			{
				ebz.Name = name;
			}
			else
			{
				sbx200jo.b(1048584, "Cannot change username");
			}
		}

		public string e()
		{
			string password = ebz.Password;
			return password;
		}

		/// <summary>
		/// The password, base path, both speed limits, the key secret and the SSH key setters share
		/// one rule. After storing the value, they invoke eby.d with this account and its current
		/// name, but only if eby exists, UseChangedEvent is on and d is set. The comment, hash
		/// algorithm, OTP, password length and certificate setters skip this step.
		/// </summary>
		public void b(string password)
		{
			ebz.Password = password;
			if (eby != null && eby.UseChangedEvent && eby.d != null)
			{
				eby.d.Invoke(this, -1, ebz.Name, 3);
			}
		}

		public string f()
		{
			string basePath = ebz.BasePath;
			return basePath;
		}

		public void c(string basePath)
		{
			ebz.BasePath = basePath;
			if (eby != null && eby.UseChangedEvent && eby.d != null)
			{
				eby.d.Invoke(this, -1, ebz.Name, 3);
			}
		}

		public int g()
		{
			int limit = ebz.OutgoingSpeedLimit;
			return limit;
		}

		public void a(int limit)
		{
			ebz.OutgoingSpeedLimit = limit;
			if (eby != null && eby.UseChangedEvent && eby.d != null)
			{
				eby.d.Invoke(this, -1, ebz.Name, 3);
			}
		}

		public int h()
		{
			int limit = ebz.IncomingSpeedLimit;
			return limit;
		}

		public void b(int limit)
		{
			ebz.IncomingSpeedLimit = limit;
			if (eby != null && eby.UseChangedEvent && eby.d != null)
			{
				eby.d.Invoke(this, -1, ebz.Name, 3);
			}
		}

		public byte[] j()
		{
			byte[] data = eca;
			return data;
		}

		/// <summary>
		/// Stores a clone, so later changes to the caller's array do not reach eca.
		/// </summary>
		public void a(byte[] data)
		{
			eca = SBUtils.__Global.CloneArray(data);
		}

		/// <summary>
		/// The range overload copies count bytes starting at offset into a new array.
		/// </summary>
		public void a(byte[] data, int offset, int count)
		{
			eca = SBUtils.__Global.CloneArray(data, offset, count);
		}

		public string k()
		{
			string comment = ebz.Comment;
			return comment;
		}

		public void d(string comment)
		{
			ebz.Comment = comment;
		}

		/// <summary>
		/// The stored hash algorithm is converted to text by sbx200kj.d, and e(string) converts
		/// text back with sbx200kj.e.
		/// </summary>
		public string m()
		{
			string algorithm = sbx200kj.d(ebz.HashAlgorithm);
			return algorithm;
		}

		public void e(string algorithm)
		{
			ebz.HashAlgorithm = sbx200kj.e(algorithm);
		}

		public int n()
		{
			int otpValue = ebz.OTPValue;
			return otpValue;
		}

		public void c(int otpValue)
		{
			ebz.OTPValue = otpValue;
		}

		public int o()
		{
			int length = ebz.PasswordLen;
			return length;
		}

		public void d(int length)
		{
			ebz.PasswordLen = length;
		}

		public byte[] p()
		{
			byte[] cert = ebz.Cert;
			return cert;
		}

		public void b(byte[] cert)
		{
			ebz.Cert = cert;
		}

		/// <summary>
		/// Unlike b(byte[]), which hands the array straight to ebz.Cert, this overload first copies
		/// the given range with CloneArray.
		/// </summary>
		public void b(byte[] cert, int offset, int count)
		{
			ebz.Cert = SBUtils.__Global.CloneArray(cert, offset, count);
		}

		public byte[] r()
		{
			byte[] secret = ebz.KeySecret;
			return secret;
		}

		public void c(byte[] secret)
		{
			ebz.KeySecret = secret;
			if (eby != null && eby.UseChangedEvent && eby.d != null)
			{
				eby.d.Invoke(this, -1, ebz.Name, 3);
			}
		}

		public void c(byte[] secret, int offset, int count)
		{
			ebz.KeySecret = SBUtils.__Global.CloneArray(secret, offset, count);
			if (eby != null && eby.UseChangedEvent && eby.d != null)
			{
				eby.d.Invoke(this, -1, ebz.Name, 3);
			}
		}

		public byte[] s()
		{
			byte[] key = ebz.SSHKey;
			return key;
		}

		public void d(byte[] key)
		{
			ebz.SSHKey = key;
			if (eby != null && eby.UseChangedEvent && eby.d != null)
			{
				eby.d.Invoke(this, -1, ebz.Name, 3);
			}
		}

		public void d(byte[] key, int offset, int count)
		{
			ebz.SSHKey = SBUtils.__Global.CloneArray(key, offset, count);
			if (eby != null && eby.UseChangedEvent && eby.d != null)
			{
				eby.d.Invoke(this, -1, ebz.Name, 3);
			}
		}

		public int t()
		{
			int algorithm = ebz.OTPAlgorithm;
			return algorithm;
		}

		public void e(int algorithm)
		{
			ebz.OTPAlgorithm = algorithm;
		}

		/// <summary>
		/// Creates a user named "anonymous" with no eby, so renames are allowed and no change
		/// callback fires.
		/// </summary>
		public sbx200hx()
		{
			ebz = new TElUniversalUser("anonymous");
			eby = null;
		}

		/// <summary>
		/// The settings are written straight to ebz rather than through the setters, so building an
		/// account never invokes the change callback.
		/// </summary>
		[sbx200jg("Сreate and initialize a new user.", true)]
		public sbx200hx(string username, string password, int outgoingSpeedLimit, int incomingSpeedLimit, string basePath, byte[] associatedData)
		{
			ebz = new TElUniversalUser(username);
			ebz.Password = password;
			ebz.OutgoingSpeedLimit = outgoingSpeedLimit;
			ebz.IncomingSpeedLimit = incomingSpeedLimit;
			ebz.BasePath = basePath;
			eca = SBUtils.__Global.CloneArray(associatedData);
			eby = null;
		}

		/// <summary>
		/// Passes ebz through sbx200jo.a by reference and stores the result before calling the base
		/// cj.
		/// </summary>
		public override void cj()
		{
			object existing = ((object) ebz);
			sbx200jo.a(ref existing);
			ebz = ((TElUniversalUser) existing);
			base.cj();
		}

		public string Username
		{
			get
			{
				sbx200hx self = this;
				return self.c();
			}
			set
			{
				sbx200hx self = this;
				self.a(value);
			}
		}

		public string Password
		{
			get
			{
				sbx200hx self = this;
				return self.e();
			}
			set
			{
				sbx200hx self = this;
				self.b(value);
			}
		}

		public string BasePath
		{
			get
			{
				sbx200hx self = this;
				return self.f();
			}
			set
			{
				sbx200hx self = this;
				self.c(value);
			}
		}

		public int OutgoingSpeedLimit
		{
			get
			{
				sbx200hx self = this;
				return self.g();
			}
			set
			{
				sbx200hx self = this;
				self.a(value);
			}
		}

		public int IncomingSpeedLimit
		{
			get
			{
				sbx200hx self = this;
				return self.h();
			}
			set
			{
				sbx200hx self = this;
				self.b(value);
			}
		}

		public byte[] AssociatedData
		{
			get
			{
				sbx200hx self = this;
				return self.j();
			}
			set
			{
				sbx200hx self = this;
				self.a(value);
			}
		}

		public int OtpAlgorithm
		{
			get
			{
				sbx200hx self = this;
				return self.t();
			}
			set
			{
				sbx200hx self = this;
				self.e(value);
			}
		}

		/// <summary>
		/// Exposes the wrapped user object itself, so changes made through it skip the eby rename
		/// check and change callback.
		/// </summary>
		[sbx200je(false)]
		public TElUniversalUser NativeUser
		{
			get
			{
				return ebz;
			}
		}
	}

	/// <summary>
	/// Record holding an OID string in ecb, a byte value in ecc and an integer tag in ecd.
	/// </summary>
	[sbx200jd("SignatureAttribute", 276, "")]
	public class sbx200hy : sbx200hl
	{
		protected internal string ecb;
		protected internal byte[] ecc;
		protected internal int ecd;

		/// <summary>
		/// The attribute value is copied through sbx200jt.a, and the tag is copied from the
		/// source.
		/// </summary>
		public override void j(sbx200hl source)
		{
			if (!(source is sbx200hy))
			{
				sbx200jo.c();
			}
			ecb = (source as sbx200hy).ecb;
			ecc = sbx200jt.a((source as sbx200hy).ecc);
			ecd = (source as sbx200hy).ecd;
		}

		public override sbx200hl i()
		{
			sbx200hl result = new sbx200hy();
			return result;
		}

		public string c()
		{
			string oid = ecb;
			return oid;
		}

		public void a(string oid)
		{
			ecb = oid;
		}

		public byte[] e()
		{
			byte[] value = ecc;
			return value;
		}

		/// <summary>
		/// Both value setters store the result of sbx200jt.a rather than the caller's array, and
		/// j(source) copies the source's value the same way.
		/// </summary>
		public void a(byte[] value)
		{
			ecc = sbx200jt.a(value);
		}

		public void a(byte[] value, int offset, int count)
		{
			ecc = sbx200jt.a(value, offset, count);
		}

		public int f()
		{
			int tag = ecd;
			return tag;
		}

		public void a(int tag)
		{
			ecd = tag;
		}

		public sbx200hy()
		{
			ecb = "";
		}

		public override void cj()
		{
			base.cj();
		}

		public string OID
		{
			get
			{
				sbx200hy self = this;
				return self.c();
			}
			set
			{
				sbx200hy self = this;
				self.a(value);
			}
		}

		public byte[] Value
		{
			get
			{
				sbx200hy self = this;
				return self.e();
			}
			set
			{
				sbx200hy self = this;
				self.a(value);
			}
		}

		public int Tag
		{
			get
			{
				sbx200hy self = this;
				return self.f();
			}
			set
			{
				sbx200hy self = this;
				self.a(value);
			}
		}
	}

	/// <summary>
	/// List of records whose new items are sbx200bn instances. c(source) checks that the source is
	/// this list type before the base copy.
	/// </summary>
	public class sbx200h0 : sbx200jp, System.Collections.IList
	{
		public override sbx200jp a()
		{
			sbx200jp list = new sbx200h0();
			return list;
		}

		public override sbx200hl b()
		{
			sbx200hl item = new sbx200bn();
			return item;
		}

		public sbx200h0()
		{
		}

		public override void cj()
		{
			base.cj();
		}

		public override void c(sbx200jp source)
		{
			if (!(source is sbx200h0))
			{
				sbx200jo.c();
			}
			base.c(source);
		}
	}

	/// <summary>
	/// List of sbx200b1 settings records. The indexer and a(index) cast the result of j(index) to
	/// sbx200b1, so an item of another type would throw InvalidCastException.
	/// </summary>
	[sbx200jf("JWSettingsList", "JWSettings")]
	public class sbx200h3 : sbx200jp, System.Collections.IList
	{
		public override sbx200jp a()
		{
			sbx200jp list = new sbx200h3();
			return list;
		}

		public override sbx200hl b()
		{
			sbx200hl item = new sbx200b1();
			return item;
		}

		public sbx200b1 a(int index)
		{
			sbx200h3 self = this;
			sbx200b1 settings = ((sbx200b1) self.j(index));
			return settings;
		}

		public sbx200h3()
		{
		}

		public override void cj()
		{
			base.cj();
		}

		public override void c(sbx200jp source)
		{
			if (!(source is sbx200h3))
			{
				sbx200jo.c();
			}
			base.c(source);
		}

		[System.Runtime.CompilerServices.IndexerName("JWSettings")]
		public sbx200b1 this[int index]
		{
			get
			{
				sbx200h3 self = this;
				return self.a(index);
			}
		}
	}

	/// <summary>
	/// List whose factory makes sbx200cf items and whose a() makes an empty sbx200h7.
	/// </summary>
	public class sbx200h7 : sbx200jp, System.Collections.IList
	{
		public sbx200h7()
		{
		}

		public override void cj()
		{
			base.cj();
		}

		public override sbx200hl b()
		{
			sbx200hl item = new sbx200cf();
			return item;
		}

		public override sbx200jp a()
		{
			sbx200jp list = new sbx200h7();
			return list;
		}
	}

	/// <summary>
	/// Mailbox description filled from a TElIMAPMailBoxInfo: the delimiter, the name and six flags
	/// taken from bits of its Attributes.
	/// </summary>
	public class sbx200h8 : sbx200hl
	{
		protected internal string ecg;
		protected internal bool b;
		protected internal bool ech;
		protected internal bool d;
		protected internal string eci;
		protected internal bool ecj;
		protected internal bool eck;
		protected internal bool ecl;

		/// <summary>
		/// Resets every field. Both strings get the value of sbx200jo.i() and all flags become
		/// false. The constructor, a(info) and j(null) rely on this.
		/// </summary>
		protected internal void c()
		{
			ecg = sbx200jo.i();
			b = false;
			ech = false;
			d = false;
			eci = sbx200jo.i();
			ecj = false;
			eck = false;
			ecl = false;
		}

		/// <summary>
		/// Resets first, so a null info leaves the defaults. Otherwise each flag tests one bit: 16
		/// sets HasChildren, 32 HasNoChildren, 4 Marked, 2 NoInferiors, 1 NoSelect and 8 Unmarked.
		/// Attributes of 18 (16 + 2), for example, set only HasChildren and NoInferiors.
		/// </summary>
		protected internal void a(TElIMAPMailBoxInfo info)
		{
			sbx200h8 self = this;
			self.c();
			if (info == null)
			{
				return;
			}
			ecg = info.Delimiter;
			eci = info.Name;
			b = !((info.Attributes & 16) == 0);
			ech = !((info.Attributes & 32) == 0);
			d = !((info.Attributes & 4) == 0);
			ecj = !((info.Attributes & 2) == 0);
			eck = !((info.Attributes & 1) == 0);
			ecl = !((info.Attributes & 8) == 0);
		}

		public sbx200h8()
		{
			sbx200h8 self = this;
			self.c();
		}

		public override void cj()
		{
			base.cj();
		}

		/// <summary>
		/// A null source resets this object instead of copying. Any other source is type-checked,
		/// passed to the base j and then copied field by field.
		/// </summary>
		public override void j(sbx200hl source)
		{
			sbx200h8 self = this;
			if (source == null)
			{
				self.c();
				return;
			}
			if (!(source is sbx200h8))
			{
				sbx200jo.c();
			}
			base.j(source);
			ecg = (source as sbx200h8).ecg;
			b = (source as sbx200h8).b;
			ech = (source as sbx200h8).ech;
			d = (source as sbx200h8).d;
			eci = (source as sbx200h8).eci;
			ecj = (source as sbx200h8).ecj;
			eck = (source as sbx200h8).eck;
			ecl = (source as sbx200h8).ecl;
		}

		public override sbx200hl i()
		{
			sbx200hl result = new sbx200h8();
			return result;
		}

		public string e()
		{
			string delimiter = ecg;
			return delimiter;
		}

		public bool f()
		{
			bool hasChildren = b;
			return hasChildren;
		}

		public bool g()
		{
			bool hasNoChildren = ech;
			return hasNoChildren;
		}

		public bool h()
		{
			bool marked = d;
			return marked;
		}

		public string j()
		{
			string name = eci;
			return name;
		}

		public bool k()
		{
			bool noInferiors = ecj;
			return noInferiors;
		}

		public bool m()
		{
			bool noSelect = eck;
			return noSelect;
		}

		public bool n()
		{
			bool unmarked = ecl;
			return unmarked;
		}

		public string Delimiter
		{
			get
			{
				sbx200h8 self = this;
				return self.e();
			}
		}

		public bool HasChildren
		{
			get
			{
				sbx200h8 self = this;
				return self.f();
			}
		}

		public bool HasNoChildren
		{
			get
			{
				sbx200h8 self = this;
				return self.g();
			}
		}

		public bool Marked
		{
			get
			{
				sbx200h8 self = this;
				return self.h();
			}
		}

		public string Name
		{
			get
			{
				sbx200h8 self = this;
				return self.j();
			}
		}

		public bool NoInferiors
		{
			get
			{
				sbx200h8 self = this;
				return self.k();
			}
		}

		public bool NoSelect
		{
			get
			{
				sbx200h8 self = this;
				return self.m();
			}
		}

		public bool Unmarked
		{
			get
			{
				sbx200h8 self = this;
				return self.n();
			}
		}
	}

	/// <summary>
	/// List whose factory makes sbx200ch items.
	/// </summary>
	public class sbx200h9 : sbx200jp, System.Collections.IList
	{
		public override sbx200jp a()
		{
			sbx200jp list = new sbx200h9();
			return list;
		}

		public override sbx200hl b()
		{
			sbx200hl item = new sbx200ch();
			return item;
		}

		public sbx200h9()
		{
		}

		public override void cj()
		{
			base.cj();
		}
	}

	/// <summary>
	/// Message summary built from IMAP fetch response lines. The fields hold the parsed Date
	/// header, flags, From, internal date, message number, priority, recipients, size, subject and
	/// UID. Extra requested header fields go into the collection eco under normalized names.
	/// </summary>
	public class sbx200ia : sbx200hl
	{
		protected internal DateTime ecm;
		protected internal int ecn;
		protected internal sbx200b6 eco;
		protected internal string ecp;
		protected internal DateTime ecq;
		protected internal long ecr;
		protected internal int ecs;
		protected internal string ect;
		protected internal long ecu;
		protected internal string ecv;
		protected internal int ecw;

		/// <summary>
		/// Resets to the defaults: empty text from sbx200jo.i(), dates from sbx200jo.g(), zero
		/// numbers and priority 2. It also passes eco through sbx200jo.a and keeps the result.
		/// </summary>
		protected internal void c()
		{
			ecm = sbx200jo.g();
			ecn = 0;
			ecp = sbx200jo.i();
			ecq = sbx200jo.g();
			ecr = 0L;
			ecs = 2;
			ect = sbx200jo.i();
			ecu = 0L;
			ecv = sbx200jo.i();
			ecw = 0;
			object headers = eco;
			sbx200jo.a(ref headers);
			eco = ((sbx200b6) headers);
		}

		/// <summary>
		/// Returns true if eco already holds an entry whose name matches, ignoring case. Returns
		/// false when eco is null.
		/// </summary>
		protected internal bool a(string name)
		{
			int index;
			bool found = false;
			if (eco == null)
			{
				return found;
			}
			int last = eco.Count - 1;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, eco.a(index).Name))
					{
						found = true;
						return found;
					}
					index++;
				}
				while (index != last);
			}
			return found;
		}

		/// <summary>
		/// Parses a fetch line with an empty extra-field list, so only the fixed fields are filled.
		/// </summary>
		protected internal void a(TElIMAPFetchResponseLine line)
		{
			sbx200ia self = this;
			string[] fields = null;
			SBUtils.__Global.SetLength(ref fields, 0);
			self.a(line, fields);
		}

		/// <summary>
		/// A null line resets the object. The message number is taken from line.ID only while ecr
		/// is still 0, so later lines for the same message keep the first number. Each item is
		/// matched by name, ignoring case. Any other item name is ignored.
		/// </summary>
		protected internal void a(TElIMAPFetchResponseLine line, string[] extraFields)
		{
			sbx200ia self = this;
			if (line == null)
			{
				self.c();
				return;
			}
			if (ecr == 0L)
			{
				ecr = line.ID;
			}
			TElIMAPFetchResponseItem item;
			int itemIndex;
			int fieldIndex;
			string itemName;
			string fieldName;
			TElMessageHeader header;
			TElMessageHeaderField field;
			TElMailAddressList addresses;
			string charset;
			int itemLast = line.Count - 1;
			itemIndex = 0;
			if (itemIndex <= itemLast)
			{
				itemLast++;
				do
				{
					item = line.Get(itemIndex);
					itemName = item.Name;
					if (SBStrUtils.__Global.StringEqualsIgnoreCase(itemName, "FLAGS"))
					{
						ecn = sbx200me.a(item.Flags);
					}
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(itemName, "INTERNALDATE"))
					{
						ecq = item.DateTime;
					}
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(itemName, "RFC822.SIZE"))
					{
						ecu = item.Number;
					}
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(itemName, "UID"))
					{
						ecw = ((int) item.Number);
					}
					else if (SBStrUtils.__Global.StringStartsWith(itemName, "BODY[HEADER]", true) || SBStrUtils.__Global.StringStartsWith(itemName, "BODY[HEADER.FIELDS", true))
					{
						header = new TElMessageHeader();
						try
						{
							// The charset is passed by reference to Parse, starting as utf-8.
							charset = "utf-8";
							header.Parse(SBUtils.__Global.AnsiStringOfString(item.RawValue), ref charset, false);
							int fieldLast = header.MailAddressListCount - 1;
							fieldIndex = 0;
							if (fieldIndex <= fieldLast)
							{
								fieldLast++;
								do
								{
									addresses = header.GetMailAddressList(fieldIndex);
									fieldName = addresses.FieldName;
									if (SBStrUtils.__Global.StringEqualsIgnoreCase(fieldName, "From"))
									{
										ecp = sbx200me.a(addresses);
									}
									else if (SBStrUtils.__Global.StringEqualsIgnoreCase(fieldName, "To"))
									{
										ect = sbx200me.a(addresses);
									}
									else if (self.a(fieldName, extraFields))
									{
										self.a(fieldName, sbx200me.a(addresses));
									}
									fieldIndex++;
								}
								while (fieldIndex != fieldLast);
							}
							fieldLast = header.FieldsCount - 1;
							fieldIndex = 0;
							if (fieldIndex <= fieldLast)
							{
								fieldLast++;
								do
								{
									field = header.GetField(fieldIndex);
									fieldName = field.Name;
									if (SBStrUtils.__Global.StringEqualsIgnoreCase(fieldName, "Date"))
									{
										self.c(field.Value);
									}
									else if (SBStrUtils.__Global.StringEqualsIgnoreCase(fieldName, "Subject"))
									{
										ecv = field.Value;
									}
									else if (SBStrUtils.__Global.StringEqualsIgnoreCase(fieldName, "X-Priority"))
									{
										// The X-Priority text goes through d(string), which maps
										// it to the priority scale.
										self.d(field.Value);
									}
									else if (self.a(fieldName, extraFields))
									{
										self.a(fieldName, sbx200me.a(field));
									}
									fieldIndex++;
								}
								while (fieldIndex != fieldLast);
							}
						}
						finally
						{
							// Runs in finally, so the parsed header is handed to sbx200jo.a even
							// if parsing throws.
							object disposable = ((object) header);
							sbx200jo.a(ref disposable);
							header = ((TElMessageHeader) disposable);
						}
					}
					itemIndex++;
				}
				while (itemIndex != itemLast);
			}
		}

		/// <summary>
		/// Decides whether a header field should be stored as an extra field. A null or empty list
		/// matches nothing. A list holding only "*" matches any name. Otherwise a name matches
		/// when, with hyphens removed and upper-cased, it equals a requested entry: "X-Mailer" and
		/// "xmailer" both become "XMAILER". Even then a match is refused if eco already holds that
		/// name, so a field seen in both header passes is stored once.
		/// </summary>
		protected internal bool a(string name, string[] fields)
		{
			sbx200ia self = this;
			int index;
			int count;
			string normalized;
			string candidate;
			bool matched = false;
			string[] list = fields;
			int length = ((fields != null) ? list.Length : 0);
			count = length;
			if (count == 0)
			{
				return matched;
			}
			normalized = SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringReplace(name, "-", ""));
			if ((count == 1) && (fields[0] == "*"))
			{
				matched = !self.a(normalized);
				return matched;
			}
			if (fields != null)
			{
				for (index = 0; index < fields.Length; index++)
				{
					// Requested names are normalized the same way, so a requested name matches
					// in any case.
					candidate = SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringReplace(fields[index], "-", ""));
					if (SBStrUtils.__Global.StringEquals(candidate, normalized))
					{
						matched = !self.a(normalized);
						return matched;
					}
				}
			}
			return matched;
		}

		/// <summary>
		/// Creates eco on first use and stores the value under the normalized key, so "Reply-To" is
		/// stored as "REPLYTO".
		/// </summary>
		protected internal void a(string name, string value)
		{
			if (eco == null)
			{
				eco = new sbx200b6();
			}
			eco.a(SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringReplace(name, "-", "")), value);
		}

		public sbx200ia()
		{
			sbx200ia self = this;
			eco = null;
			self.c();
		}

		public override void cj()
		{
			base.cj();
		}

		/// <summary>
		/// A null source resets this object. Dates are copied with DateTimeClone. For eco, one is
		/// created if this object has none and the source does, the source's entries are copied in
		/// with eco.c if both have one, and the existing one goes through sbx200jo.a if the source
		/// has none.
		/// </summary>
		public override void j(sbx200hl source)
		{
			sbx200ia self = this;
			if (source == null)
			{
				self.c();
				return;
			}
			if (!(source is sbx200ia))
			{
				sbx200jo.c();
			}
			base.j(source);
			ecm = SBUtils.__Global.DateTimeClone((source as sbx200ia).ecm);
			ecn = (source as sbx200ia).ecn;
			ecp = (source as sbx200ia).ecp;
			ecq = SBUtils.__Global.DateTimeClone((source as sbx200ia).ecq);
			ecr = (source as sbx200ia).ecr;
			ecs = (source as sbx200ia).ecs;
			ect = (source as sbx200ia).ect;
			ecu = (source as sbx200ia).ecu;
			ecv = (source as sbx200ia).ecv;
			ecw = (source as sbx200ia).ecw;
			if (eco == null)
			{
				if ((source as sbx200ia).eco != null)
				{
					eco = new sbx200b6();
					eco.c((source as sbx200ia).eco);
				}
			}
			else if ((source as sbx200ia).eco != null)
			{
				eco.c((source as sbx200ia).eco);
			}
			else
			{
				object headers = eco;
				sbx200jo.a(ref headers);
				eco = ((sbx200b6) headers);
			}
		}

		public override sbx200hl i()
		{
			sbx200hl result = new sbx200ia();
			return result;
		}

		/// <summary>
		/// Shifts this message's number down after a removal. With ecr = 7, removing 3 gives 6,
		/// while removing 7 or 9 leaves 7. A number of 0 is never changed.
		/// </summary>
		public void a(long removedNumber)
		{
			if ((ecr > 0L) && (ecr > removedNumber))
			{
				ecr--;
			}
		}

		/// <summary>
		/// "Priority" in any case returns the number as text, such as "2". Other names are looked
		/// up in eco, and when eco is null they return sbx200jo.i().
		/// </summary>
		public string b(string name)
		{
			string value;
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Priority"))
			{
				value = SBStrUtils.__Global.IntToStr(ecs);
			}
			else if (eco == null)
			{
				value = sbx200jo.i();
			}
			else
			{
				value = eco.a(name);
			}
			return value;
		}

		public void c(string date)
		{
			SBUtils.__Global.ParseRFC822TimeString(date, ref ecm);
		}

		/// <summary>
		/// Starts from 2 and reads the first space-separated token. "1" gives 4, "2" gives 3, "4"
		/// gives 1 and "5" gives 0. Empty text or any other token, such as "3", keeps 2, so "2
		/// (High)" yields 3.
		/// </summary>
		public void d(string priority)
		{
			ecs = 2;
			if (sbx200jo.y(priority))
			{
				return;
			}
			string[] parts = SBStrUtils.__Global.StringSplit(priority, ' ', true);
			string[] list = parts;
			int length = ((parts != null) ? list.Length : 0);
			if (length == 0)
			{
				return;
			}
			string first = parts[0];
			if (first == "1")
			{
				ecs = 4;
			}
			else if (first == "2")
			{
				ecs = 3;
			}
			else if (first == "4")
			{
				ecs = 1;
			}
			else if (first == "5")
			{
				ecs = 0;
			}
		}

		/// <summary>
		/// Both date getters format their stored DateTime through sbx200jo.d, this one from the
		/// Date header and h() from the internal date.
		/// </summary>
		public string e()
		{
			string date = sbx200jo.d(ecm);
			return date;
		}

		public int f()
		{
			int flags = ecn;
			return flags;
		}

		public string g()
		{
			string from = ecp;
			return from;
		}

		public string h()
		{
			string date = sbx200jo.d(ecq);
			return date;
		}

		public int j()
		{
			int priority = ecs;
			return priority;
		}

		public string k()
		{
			string sentTo = ect;
			return sentTo;
		}

		public long m()
		{
			long size = ecu;
			return size;
		}

		public string n()
		{
			string subject = ecv;
			return subject;
		}

		public int o()
		{
			int uid = ecw;
			return uid;
		}

		public string Date
		{
			get
			{
				sbx200ia self = this;
				return self.e();
			}
		}

		public int Flags
		{
			get
			{
				sbx200ia self = this;
				return self.f();
			}
			// Writes the flags directly. Unlike the parser, it does not convert them through
			// sbx200me.a.
			set
			{
				ecn = value;
			}
		}

		public string From
		{
			get
			{
				sbx200ia self = this;
				return self.g();
			}
		}

		public string InternalDate
		{
			get
			{
				sbx200ia self = this;
				return self.h();
			}
		}

		public long No
		{
			get
			{
				return ecr;
			}
		}

		public int Priority
		{
			get
			{
				sbx200ia self = this;
				return self.j();
			}
		}

		public string SentTo
		{
			get
			{
				sbx200ia self = this;
				return self.k();
			}
		}

		public long Size
		{
			get
			{
				sbx200ia self = this;
				return self.m();
			}
		}

		public string Subject
		{
			get
			{
				sbx200ia self = this;
				return self.n();
			}
		}

		public int UID
		{
			get
			{
				sbx200ia self = this;
				return self.o();
			}
		}
	}

	/// <summary>
	/// List whose factory makes sbx200cj items.
	/// </summary>
	public class sbx200ib : sbx200jp, System.Collections.IList
	{
		public sbx200ib()
		{
		}

		public override void cj()
		{
			base.cj();
		}

		public override sbx200jp a()
		{
			sbx200jp list = new sbx200ib();
			return list;
		}

		public override sbx200hl b()
		{
			sbx200hl item = new sbx200cj();
			return item;
		}
	}
}
