using System;
using SBIMAPClient;
using SBMIME;
using SBUsers;
using SecureBlackbox;
using SBX200B;
using SBSimpleMessageBlock;

namespace SBUserStorage
{
	[sbx200jd("KMIPObject", 4865, "")]
	public class sbx200ic : sbx200hl
	{
		protected string a;
		protected int b;
		protected int ecx;
		protected int d;
		protected int ecy;
		protected string ecz;

		/// <summary>
		/// Rejects a source of another type and then copies all six fields as they are.
		/// </summary>
		public override void j(sbx200hl source)
		{
			if (!(source is sbx200ic))
			{
				sbx200jo.c();
			}
			a = (source as sbx200ic).a;
			b = (source as sbx200ic).b;
			ecx = (source as sbx200ic).ecx;
			d = (source as sbx200ic).d;
			ecy = (source as sbx200ic).ecy;
			ecz = (source as sbx200ic).ecz;
		}

		public override sbx200hl i()
		{
			sbx200hl result = new sbx200ic();
			return result;
		}

		public string c()
		{
			string identifier = a;
			return identifier;
		}

		public int e()
		{
			int objectType = b;
			return objectType;
		}

		public string f()
		{
			string algorithm = sbx200pi.d(ecx);
			return algorithm;
		}

		/// <summary>
		/// The key algorithm name depends on the object type. Types 1, 4 and 8 use the key
		/// algorithm alone, type 2 also uses the key length, and any other type gives "Unknown".
		/// </summary>
		public string g()
		{
			switch (b)
			{
				case 1:
				case 4:
				case 8:
				{
					string algorithm = sbx200pi.e(d);
					return algorithm;
				}
				case 2:
				{
					string algorithm = sbx200pi.a(d, ecy);
					return algorithm;
				}
				default:
				{
					string algorithm = "Unknown";
					return algorithm;
				}
			}
		}

		public int h()
		{
			int keyLength = ecy;
			return keyLength;
		}

		public string j()
		{
			string id = ecz;
			return id;
		}

		public sbx200ic()
		{
			a = "";
			b = 0;
			ecx = 0;
			d = 0;
			ecy = 0;
			ecz = "";
		}

		[sbx200jg("Constructor", true)]
		public sbx200ic(string uniqueIdentifier, int objectType, int sigAlgorithm, int keyAlgorithm, int keyLength, string id) : this()
		{
			a = uniqueIdentifier;
			b = objectType;
			ecx = sigAlgorithm;
			d = keyAlgorithm;
			ecy = keyLength;
			ecz = id;
		}

		public override void cj()
		{
			base.cj();
		}

		public string UniqueIdentifier
		{
			get
			{
				sbx200ic self = this;
				return self.c();
			}
		}

		[sbx200jl("KMIPObjectType")]
		public int ObjectType
		{
			get
			{
				sbx200ic self = this;
				return self.e();
			}
		}

		public string SigAlgorithm
		{
			get
			{
				sbx200ic self = this;
				return self.f();
			}
		}

		public string KeyAlgorithm
		{
			get
			{
				sbx200ic self = this;
				return self.g();
			}
		}

		public int KeyLength
		{
			get
			{
				sbx200ic self = this;
				return self.h();
			}
		}

		public string ID
		{
			get
			{
				sbx200ic self = this;
				return self.j();
			}
		}
	}
}
