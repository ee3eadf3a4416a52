/*
 * Holds nine values that get-only properties such as Signed, HashAlgorithm and
 * ChainValidationResult expose, each through its own accessor method. c() sets the defaults and
 * runs from the constructor. j(source) either copies another instance over this one or, for a null
 * source, restores those defaults. Only ClaimedSigningTime changes its value on the way out,
 * turning the stored DateTime into text.
 */
using System;

namespace SecureBlackbox
{
	public class sbx200ct : sbx200hl
	{
		protected internal int a;
		protected internal int b;
		protected internal DateTime bxa;
		protected internal bool d;
		protected internal string bxb;
		protected internal string bxc;
		protected internal int bxd;
		protected internal bool bxe;
		protected internal string bxf;
		/// <summary>
		/// Sets every field, so a new instance and one reset by j(null) start from the same state.
		/// </summary>
		protected internal void c()
		{
			a = 0;
			b = 3;
			bxa = sbx200jo.g();
			d = false;
			bxb = sbx200jo.i();
			bxc = sbx200jo.i();
			bxd = 1;
			bxe = false;
			bxf = sbx200jo.i();
		}
		/// <summary>
		/// The base state is copied through base.j first, then each of the nine fields is taken
		/// from source.
		/// </summary>
		public override void j(sbx200hl source)
		{
			sbx200ct info = this;
			if ((source == null))
			{
				info.c();
				return;
			}
			// A source of another sbx200hl type goes to sbx200jo.c() before anything is copied.
			if (((object)source as sbx200ct == null))
			{
				sbx200jo.c();
			}
			base.j(source);
			info.a = ((object)source as sbx200ct).a;
			info.b = ((object)source as sbx200ct).b;
			// The time goes through DateTimeClone instead of a plain assignment.
			info.bxa = SBUtils.__Global.DateTimeClone(((object)source as sbx200ct).bxa);
			info.d = ((object)source as sbx200ct).d;
			info.bxb = ((object)source as sbx200ct).bxb;
			info.bxc = ((object)source as sbx200ct).bxc;
			info.bxd = ((object)source as sbx200ct).bxd;
			info.bxe = ((object)source as sbx200ct).bxe;
			info.bxf = ((object)source as sbx200ct).bxf;
		}
		/// <summary>
		/// Returns a new default instance of this same type, for callers that need a blank copy
		/// target.
		/// </summary>
		public override sbx200hl i()
		{
			sbx200hl result = new sbx200ct();
			return (sbx200hl)result;
		}
		public sbx200ct()
			: base()
		{
			sbx200ct info = this;
			info.c();
		}
		public override void cj()
		{
			base.cj();
		}
		public int e()
		{
			int result = a;
			return result;
		}
		public int f()
		{
			int result = b;
			return result;
		}
		/// <summary>
		/// Formats bxa with sbx200jo.d, so callers of ClaimedSigningTime get a string and never the
		/// DateTime itself.
		/// </summary>
		public string g()
		{
			string result = sbx200jo.d(bxa);
			return result;
		}
		public bool h()
		{
			bool result = d;
			return result;
		}
		public string j()
		{
			string result = bxb;
			return result;
		}
		public string k()
		{
			string result = bxc;
			return result;
		}
		
		public int m()
		{
			int result = bxd;
			return result;
		}
		public bool n()
		{
			bool result = bxe;
			return result;
		}
		public string o()
		{
			string result = bxf;
			return result;
		}
		/// <summary>
		/// Every property here is get-only; values change only through the fields or j(source).
		/// </summary>
		public int ChainValidationDetails
		{
			get
			{
				sbx200ct info = this;
				return info.e();
			}
		}
		public int ChainValidationResult
		{
			get
			{
				sbx200ct info = this;
				return info.f();
			}
		}
		public string ClaimedSigningTime
		{
			get
			{
				sbx200ct info = this;
				return info.g();
			}
		}
		public bool Encrypted
		{
			get
			{
				sbx200ct info = this;
				return info.h();
			}
		}
		public string EncryptionAlgorithm
		{
			get
			{
				sbx200ct info = this;
				return info.j();
			}
		}
		public string HashAlgorithm
		{
			get
			{
				sbx200ct info = this;
				return info.k();
			}
		}
		public int SignatureValidationResult
		{
			get
			{
				sbx200ct info = this;
				return info.m();
			}
		}
		public bool Signed
		{
			get
			{
				sbx200ct info = this;
				return info.n();
			}
		}
		public string ValidationLog
		{
			get
			{
				sbx200ct info = this;
				return info.o();
			}
		}
	}
}
