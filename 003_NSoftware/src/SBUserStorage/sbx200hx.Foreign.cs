using System;

namespace SBUserStorage
{
	[sbx200jd("StringNameValuePair", 2305, "")]
	public class sbx200h4 : sbx200hl
	{
		public string ece;
		public string ecf;

		public string c()
		{
			string name = ece;
			return name;
		}

		public void a(string name)
		{
			ece = name;
		}

		public string e()
		{
			string value = ecf;
			return value;
		}

		public void b(string value)
		{
			ecf = value;
		}

		/// <summary>
		/// Rejects a source of another type, then copies the name and the value.
		/// </summary>
		public override void j(sbx200hl source)
		{
			if (!(source is sbx200h4))
			{
				sbx200jo.c();
			}
			ece = (source as sbx200h4).ece;
			ecf = (source as sbx200h4).ecf;
		}

		public override sbx200hl i()
		{
			sbx200hl result = new sbx200h4();
			return result;
		}

		public sbx200h4()
		{
			ece = "";
			ecf = "";
		}

		/// <summary>
		/// Stores the arguments as given, so a null name or value stays null, unlike the
		/// parameterless constructor which sets both to empty strings.
		/// </summary>
		[sbx200jg("Constructor", true)]
		public sbx200h4(string name, string value)
		{
			ece = name;
			ecf = value;
		}

		public override void cj()
		{
			base.cj();
		}

		public string Name
		{
			get
			{
				sbx200h4 self = this;
				return self.c();
			}
			set
			{
				sbx200h4 self = this;
				self.a(value);
			}
		}

		public string Value
		{
			get
			{
				sbx200h4 self = this;
				return self.e();
			}
			set
			{
				sbx200h4 self = this;
				self.b(value);
			}
		}
	}

	[sbx200jf("CertificateRequestList", "CertificateRequest")]
	public class sbx200hz : sbx200jp, System.Collections.IList
	{
		public override sbx200jp a()
		{
			sbx200jp list = new sbx200hz();
			return list;
		}

		public override sbx200hl b()
		{
			sbx200hl item = new sbx200a4();
			return item;
		}

		public sbx200hz()
		{
		}

		public override void cj()
		{
			base.cj();
		}

		/// <summary>
		/// Accepts only a source of the same list type and fails otherwise, before the base copy.
		/// </summary>
		public override void c(sbx200jp source)
		{
			if (!(source is sbx200hz))
			{
				sbx200jo.c();
			}
			base.c(source);
		}
	}

	[sbx200jf("ConnectionInfoList", "ConnectionInfo")]
	public class sbx200h1 : sbx200jp, System.Collections.IList
	{
		public override sbx200jp a()
		{
			sbx200jp list = new sbx200h1();
			return list;
		}

		public override sbx200hl b()
		{
			sbx200hl item = new sbx200br();
			return item;
		}

		public sbx200h1()
		{
		}

		public override void cj()
		{
			base.cj();
		}

		public override void c(sbx200jp source)
		{
			if (!(source is sbx200h1))
			{
				sbx200jo.c();
			}
			base.c(source);
		}
	}

	[sbx200jf("FTPListEntryList", "FTPListEntry")]
	public class sbx200h2 : sbx200jp, System.Collections.IList
	{
		public override sbx200jp a()
		{
			sbx200jp list = new sbx200h2();
			return list;
		}

		public override sbx200hl b()
		{
			sbx200hl item = new sbx200bw();
			return item;
		}

		public sbx200h2()
		{
		}

		public override void cj()
		{
			base.cj();
		}

		public override void c(sbx200jp source)
		{
			if (!(source is sbx200h2))
			{
				sbx200jo.c();
			}
			base.c(source);
		}
	}

	[sbx200jf("HTTPRequestParametersList", "HTTPRequestParameters")]
	public class sbx200h5 : sbx200jp, System.Collections.IList
	{
		public override sbx200jp a()
		{
			sbx200jp list = new sbx200h5();
			return list;
		}

		public override sbx200hl b()
		{
			sbx200hl item = new sbx200b7();
			return item;
		}

		public sbx200h5()
		{
		}

		public override void cj()
		{
			base.cj();
		}

		public override void c(sbx200jp source)
		{
			if (!(source is sbx200h5))
			{
				sbx200jo.c();
			}
			base.c(source);
		}
	}

	[sbx200jf("HTTPResponseParametersList", "HTTPResponseParameters")]
	public class sbx200h6 : sbx200jp, System.Collections.IList
	{
		public override sbx200jp a()
		{
			sbx200jp list = new sbx200h6();
			return list;
		}

		public override sbx200hl b()
		{
			sbx200hl item = new sbx200b8();
			return item;
		}

		public sbx200h6()
		{
		}

		public override void cj()
		{
			base.cj();
		}

		public override void c(sbx200jp source)
		{
			if (!(source is sbx200h6))
			{
				sbx200jo.c();
			}
			base.c(source);
		}
	}
}
