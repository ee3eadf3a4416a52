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
}
