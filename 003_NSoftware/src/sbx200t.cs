/*
 * Holds base component state: an owner object, a lock object, the first stored exception, two
 * code-and-text pairs, and settings such as CodePage. Configuration strings of the form name=value
 * reach cb/cc through ce, and only CodePage is known there. Static overloads convert values to and
 * from strings. Each overload without an lj argument forwards to the lj-taking one with the
 * singleton lj.akm, and the nested lj class repeats these conversions as virtual methods.
 */
using System;
using System.Threading;

public class sbx200t : sbx200s {
	protected object ajz;
	protected object aka;
	protected System.Exception akb;
	/// <summary>
	/// Set only when the constructor's owner is an sbx200p. While it is null, intercept calls do
	/// nothing.
	/// </summary>
	protected sbx200p akc;
	protected object akd;
	protected int ake;
	protected string akf;
	protected string akg;
	protected int akh;
	protected bool aki;
	protected int akj;
	protected bool akk;
	protected bool akl;
	
	/// <summary>
	/// CodePage is formatted through lj.akm. Any other name goes to sbx200jo.x, and null is
	/// returned if that call returns.
	/// </summary>
	protected virtual string cb(string A_0) {
		string value = null;
		if (A_0 == "CodePage") {
			value = lj.akm.a((long)akj);
		} else {
			sbx200jo.x("Unknown config property name: " + A_0);
		}
		return value;
	}
	
	/// <summary>
	/// CodePage is parsed through lj.akm with 0 as the default argument and narrowed to int. Other
	/// names go to sbx200jo.x.
	/// </summary>
	protected virtual void cc(string A_0, string A_1) {
		if (A_0 == "CodePage") {
			akj = (int)(lj.akm.a(A_1, 0));
		} else {
			sbx200jo.x("Unknown config property name: " + A_0);
		}
	}
	
	protected void a(int A_0, string A_1, object A_2) {
		if (akc != null) {
			akc.FireSupercoreIntercept(A_0, A_1, A_2);
		}
	}
	
	protected void fr() {
		ake = 0;
		akf = "";
	}
	
	public sbx200t(object A_0, object A_1) {
		ajz = A_0;
		aka = A_1;
		akd = null;
		ake = 0;
		aki = true;
		akj = 0;
		akk = false;
		akl = true;
		if (ajz is sbx200p) {
			akc = (sbx200p)(ajz);
		}
	}
	
	public int fs() {
		fr();
		aki = true;
		return 1;
	}
	
	/// <summary>
	/// Combined getter and setter. When the '=' search result is at least sbx200jo.k(), the text
	/// before it (passed through sbx200jo.v) is the name, the text after it is the value for cc,
	/// and "" is returned. Otherwise the whole text, through sbx200jo.v, is read via cb. E.g.
	/// "CodePage=65001" sets the value, and "CodePage" reads it.
	/// </summary>
	public string ce(string A_0) {
		int position = sbx200jo.a(A_0, "=");
		if (position >= sbx200jo.k()) {
			cc(sbx200jo.v(sbx200jo.a(A_0, sbx200jo.k(), position - sbx200jo.k())), sbx200jo.a(A_0, position + 1));
			return "";
		} else {
			return cb(sbx200jo.v(A_0));
		}
	}
	
	public virtual void h(object A_0) {
		aka = A_0;
	}
	
	public virtual object ft() {
		return aka;
	}
	
	public virtual string ar() {
		return "";
	}
	
	/// <summary>
	/// Keeps only the first error. Null clears the slot, and a new exception is ignored while one
	/// is stored. An sbx200n is kept as is, and anything else is wrapped in a new sbx200n. The
	/// check-and-set runs under a lock on aka when aka is set.
	/// </summary>
	public virtual void a(System.Exception A_0) {
		if (aka != null) {
			Monitor.Enter(aka);
		}
		try {
			if (A_0 == null) {
				akb = null;
			} else if (akb == null) {
				if (A_0 is sbx200n) {
					akb = (sbx200n)(A_0 as sbx200n);
				} else {
					akb = new sbx200n(A_0);
				}
			}
		} finally {
			if (aka != null) {
				Monitor.Exit(aka);
			}
		}
	}
	
	public virtual System.Exception fu() {
		return akb;
	}
	
	public void i(object A_0) {
		akd = A_0;
	}
	
	public object fv() {
		return akd;
	}
	
	public bool fw() {
		return string.IsNullOrEmpty(akf);
	}
	
	public int fx() {
		return ake;
	}
	
	public int af(int A_0) {
		ake = A_0;
		return A_0;
	}
	
	public string fy() {
		return akf;
	}
	
	public int cf(string A_0) {
		akf = A_0;
		return 0;
	}
	
	/// <summary>
	/// Resets the error state, then sets the text to A_0, the decimal text of A_1, and A_2. E.g.
	/// ("Code ", 12, ".") gives "Code 12.". The code stays 0 after the reset.
	/// </summary>
	public int b(string A_0, int A_1, string A_2 = "") {
		fr();
		akf = A_0 + A_1.ToString() + A_2;
		return 0;
	}
	
	public int ag(int A_0) {
		int result;
		if (A_0 != 0) {
			result = A_0;
		} else {
			result = 0;
		}
		return result;
	}
	
	public void fz() {
		akg = "";
		akh = 0;
	}
	
	public int f0() {
		return akh;
	}
	
	public string f1() {
		return akg;
	}
	
	public int d(int A_0, string A_1) {
		akg = A_1;
		akh = A_0;
		return akh;
	}
	
	public bool f2() {
		return string.IsNullOrEmpty(akg);
	}
	
	public static void e() {
		b(lj.akm);
	}
	
	public static void c() {
		a(lj.akm);
	}
	
	public int CodePage {
		get {
			return akj;
		}
		set {
			akj = value;
		}
	}
	
	public bool IsNodeJS {
		get {
			return akk;
		}
		set {
			akk = value;
		}
	}
	
	public bool UseWindowsMessages {
		get {
			return akl;
		}
		set {
			akl = value;
		}
	}
	
	public static string a(long A_0) {
		return a(sbx200t.lj.akm, A_0);
	}
	
	public static string a(bool A_0) {
		return a(sbx200t.lj.akm, A_0);
	}
	
	public static string b(string A_0) {
		return b(sbx200t.lj.akm, A_0);
	}
	
	public static string a(byte[] A_0) {
		return a(sbx200t.lj.akm, A_0);
	}
	
	public static string a(int[] A_0) {
		return a(sbx200t.lj.akm, A_0);
	}
	
	public static string a(double A_0) {
		return a(sbx200t.lj.akm, A_0);
	}
	
	public static long a(string A_0, long A_1) {
		return a(sbx200t.lj.akm, A_0, A_1);
	}
	
	public static int a(string A_0, int A_1) {
		return a(sbx200t.lj.akm, A_0, A_1);
	}
	
	public static bool a(string A_0, bool A_1) {
		return a(sbx200t.lj.akm, A_0, A_1);
	}
	
	public static string a(string A_0) {
		return a(sbx200t.lj.akm, A_0);
	}
	
	public static byte[] a(string A_0, byte[] A_1) {
		return a(sbx200t.lj.akm, A_0, A_1);
	}
	
	public static int[] a(string A_0, int[] A_1) {
		return a(sbx200t.lj.akm, A_0, A_1);
	}
	
	public static double a(string A_0, double A_1) {
		return a(sbx200t.lj.akm, A_0, A_1);
	}
	
	public virtual sbx200t.lj cd() {
		return sbx200t.lj.akm;
	}
	
	public static void b(sbx200t.lj A_0) {
	}
	
	public static void a(sbx200t.lj A_0) {
	}
	
	/// <summary>
	/// None of these static implementations read their lj argument.
	/// </summary>
	public static string a(sbx200t.lj A_0, long A_1) {
		return sbx200jo.a(A_1);
	}
	
	public static string a(sbx200t.lj A_0, bool A_1) {
		if (A_1) {
			return "True";
		} else {
			return "False";
		}
	}
	
	public static string b(sbx200t.lj A_0, string A_1) {
		return A_1;
	}
	
	public static string a(sbx200t.lj A_0, byte[] A_1) {
		return sbx200jo.b(A_1, 0, A_1 != null ? A_1.Length : 0);
	}
	
	/// <summary>
	/// Each element's text is followed by a comma, and a final substring of Length-1 characters
	/// drops the last comma. A null or empty array gives "".
	/// </summary>
	public static string a(sbx200t.lj A_0, int[] A_1) {
		int index;
		string text = "";
		if (A_1 != null) {
			for (index = 0; index <= A_1.Length - 1; ++index) {
				text = text + sbx200jo.a(A_1[index]) + ",";
			}
		}
		if ((text != null ? text.Length : 0) > 0) {
			text = sbx200jo.a(text, sbx200jo.k(), text.Length - 1);
		}
		return text;
	}
	
	public static string a(sbx200t.lj A_0, double A_1) {
		return sbx200jo.c(A_1);
	}
	
	public static long a(sbx200t.lj A_0, string A_1, long A_2) {
		return sbx200jo.a(A_1, A_2);
	}
	
	public static int a(sbx200t.lj A_0, string A_1, int A_2) {
		return (int)(sbx200jo.a(A_1, (long) (A_2)));
	}
	
	/// <summary>
	/// Accepts true/1/yes and false/0/no after sbx200jo.f processes the text. Anything else, e.g.
	/// "on", returns A_2.
	/// </summary>
	public static bool a(sbx200t.lj A_0, string A_1, bool A_2) {
		string text = sbx200jo.f(A_1);
		if (text == "true" || text == "1" || text == "yes") {
			return true;
		} else if (text == "false" || text == "0" || text == "no") {
			return false;
		} else {
			return A_2;
		}
	}
	
	public static string a(sbx200t.lj A_0, string A_1) {
		return A_1;
	}
	
	public static byte[] a(sbx200t.lj A_0, string A_1, byte[] A_2) {
		try {
			return sbx200jo.e(A_1);
		} catch (System.Exception) {
			return A_2;
		}
	}
	
	/// <summary>
	/// Splits on commas and grows the array by one for each piece, parsing the piece with
	/// sbx200jo.h and casting it to int, so "4,5" gives two elements. A null or empty string
	/// returns the array from the initial sbx200jo.a(values, 0) call. An exception in any piece
	/// discards the partial result and returns A_2.
	/// </summary>
	public static int[] a(sbx200t.lj A_0, string A_1, int[] A_2) {
		int[] values = null;
		
		values = sbx200jo.a(values, 0);
		try {
			string rest = A_1;
			while ((rest != null ? rest.Length : 0) > 0) {
				int position = sbx200jo.a(rest, ",");
				string item;
				if (position >= sbx200jo.k()) {
					item = sbx200jo.a(rest, sbx200jo.k(), position - sbx200jo.k());
					rest = sbx200jo.a(rest, position + 1);
				} else {
					item = rest;
					rest = "";
				}
				int count = values != null ? values.Length : 0;
				values = sbx200jo.a(values, count + 1);
				values[count] = (int)sbx200jo.h(item);
			}
		} catch (System.Exception) {
			values = A_2;
		}
		return values;
	}
	
	public static double a(sbx200t.lj A_0, string A_1, double A_2) {
		try {
			return sbx200jo.g(A_1);
		} catch (System.Exception) {
			return A_2;
		}
	}
	
	/// <summary>
	/// Singleton conversion and factory object. akm is created once in the static constructor, and
	/// the constructor is protected. Each virtual method forwards to the matching static overload
	/// with itself as the lj argument. cf builds a new sbx200t from an owner and a lock object.
	/// </summary>
	public class lj {
		
		public static readonly sbx200t.lj akm;
		
		protected lj() {
		}
		
		static lj() {
			akm = new sbx200t.lj();
		}
		
		public virtual System.Type ce() {
			return typeof(sbx200t);
		}
		
		public virtual object cf(object A_0, object A_1) {
			return new sbx200t(A_0, A_1);
		}
		
		public virtual void cg() {
			sbx200t.b(this);
		}
		
		public virtual void ch() {
			sbx200t.a(this);
		}
		
		public virtual string a(long A_0) {
			return sbx200t.a(this, A_0);
		}
		
		public virtual string a(bool A_0) {
			return sbx200t.a(this, A_0);
		}
		
		public virtual string a(string A_0) {
			return sbx200t.b(this, A_0);
		}
		
		public virtual string a(byte[] A_0) {
			return sbx200t.a(this, A_0);
		}
		
		public virtual string a(int[] A_0) {
			return sbx200t.a(this, A_0);
		}
		
		public virtual string a(double A_0) {
			return sbx200t.a(this, A_0);
		}
		
		public virtual long a(string A_0, long A_1) {
			return sbx200t.a(this, A_0, A_1);
		}
		
		public virtual int a(string A_0, int A_1) {
			return sbx200t.a(this, A_0, A_1);
		}
		
		public virtual bool a(string A_0, bool A_1) {
			return sbx200t.a(this, A_0, A_1);
		}
		
		public virtual string b(string A_0) {
			return sbx200t.a(this, A_0);
		}
		
		public virtual byte[] a(string A_0, byte[] A_1) {
			return sbx200t.a(this, A_0, A_1);
		}
		
		public virtual int[] a(string A_0, int[] A_1) {
			return sbx200t.a(this, A_0, A_1);
		}
		
		public virtual double a(string A_0, double A_1) {
			return sbx200t.a(this, A_0, A_1);
		}
	}
}
