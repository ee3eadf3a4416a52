/*
 * Implements GOST R 34.10-94 style signatures over multiprecision TLInt values: domain parameters
 * P, Q and A, a secret key below Q, and a public key A^x mod P. TElGOSTSigner holds P, Q and A,
 * and its base holds the two keys. Their instance methods forward those fields to static overloads
 * that do the arithmetic. Generating parameters runs Procedure_A or Procedure_B to find P and Q
 * from the seeds x0 and c, then Procedure_C to derive A. Keys, signing and verifying all need P, Q
 * and A to be set first. The __Global helpers convert between byte arrays and TLInt and cache
 * powers of two.
 */
namespace SBGOST341094 {
	using SBMath;
	using SBBaseClasses;

	#region TElGOSTSigner

	/// <summary>
	/// Owns P, Q and A as TLInt instances created in the constructor and released in Destroy; set
	/// them through the Assign methods, the properties or Generate_PQA before any key, sign or
	/// verify call.
	/// </summary>
	public class TElGOSTSigner : TElGOSTSignerBase {

		#region Internal methods

		/// <summary>
		/// Modulus for every power of A, such as A^k mod P and A^x mod P.
		/// </summary>
		protected internal TLInt fP;

		/// <summary>
		/// Second modulus: signature halves and the secret key are kept below it.
		/// </summary>
		protected internal TLInt fQ;

		/// <summary>
		/// Base for the modular powers; Procedure_C picks it as d^((P-1)/Q) mod P.
		/// </summary>
		protected internal TLInt fA;

		/// <summary>
		/// Writes into the existing fP through LCopy instead of storing V's reference, so fP stays
		/// the instance this object creates and destroys.
		/// </summary>
		protected internal void SetP(TLInt V) {
			SBMath.__Global.LCopy(ref fP, V);
		}

		protected internal void SetQ(TLInt V) {
			SBMath.__Global.LCopy(ref fQ, V);
		}

		protected internal void SetA(TLInt V) {
			SBMath.__Global.LCopy(ref fA, V);
		}

		#endregion

		#region Constructors

		public TElGOSTSigner() {
			SBMath.__Global.LCreate(out fP);
			SBMath.__Global.LCreate(out fQ);
			SBMath.__Global.LCreate(out fA);
		}

		#endregion

		#region Destructors

		public override void Destroy() {
			SBMath.__Global.LDestroy(ref fP);
			SBMath.__Global.LDestroy(ref fQ);
			SBMath.__Global.LDestroy(ref fA);
			base.Destroy();
		}

		#endregion

		/// <summary>
		/// Replaces fP by parsing hex text with LInit; AssignQ and AssignA work the same way on
		/// their fields.
		/// </summary>
		public void AssignP(string HexStr) {
			SBMath.__Global.LInit(ref fP, HexStr);
		}

		public void AssignQ(string HexStr) {
			SBMath.__Global.LInit(ref fQ, HexStr);
		}

		public void AssignA(string HexStr) {
			SBMath.__Global.LInit(ref fA, HexStr);
		}

		#region Public methods

		/// <summary>
		/// Rebuilds P and Q from the seeds, first with Procedure_A and, on a mismatch, with
		/// Procedure_B, and reports whether the last run reproduces both. A is not compared; each
		/// run's A lands in the scratch value d. Bits other than 512 or 1024 gives false. Since the
		/// seeds are passed by ref, a seed that Check_X0_C replaced in the first run stays replaced
		/// for the second.
		/// </summary>
		public static bool Check_Params(int Bits, TLInt P, TLInt Q, TLInt A, ulong x0, ulong c) {
			TLInt a, b, d;
			bool e = false;
			SBMath.__Global.LCreate(out a);
			SBMath.__Global.LCreate(out b);
			SBMath.__Global.LCreate(out d);
			try {
				if (Generate_PQA(Bits, 0, ref x0, ref c, ref a, ref b, ref d)) {
					if (!SBMath.__Global.LEqual(a, P) || !SBMath.__Global.LEqual(b, Q)) {
						Generate_PQA(Bits, 1, ref x0, ref c, ref a, ref b, ref d);
					}
					e = SBMath.__Global.LEqual(a, P) && SBMath.__Global.LEqual(b, Q);
				}
			}
			finally {
				SBMath.__Global.LDestroy(ref a);
				SBMath.__Global.LDestroy(ref b);
				SBMath.__Global.LDestroy(ref d);
			}
			return e;
		}

		/// <summary>
		/// Instance form: the results go straight into fP, fQ and fA.
		/// </summary>
		public bool Generate_PQA(int Bits, int TypeProc, ref ulong x0, ref ulong c) {
			bool result = Generate_PQA(Bits, TypeProc, ref x0, ref c, ref fP, ref fQ, ref fA);
			return result;
		}

		/// <summary>
		/// Bits selects the seed word width passed on as init: 512 gives 16 and 1024 gives 32, and
		/// any other value returns false with P, Q and A untouched. TypeProc 0 runs Procedure_A
		/// sized by Bits, and any other value is treated as 1 and runs Procedure_B. Procedure_B
		/// receives only init and bounds P by 2^1024. Procedure_C then derives A from the new P and
		/// Q.
		/// </summary>
		public static bool Generate_PQA(int Bits, int TypeProc, ref ulong x0, ref ulong c, ref TLInt P, ref TLInt Q, ref TLInt A) {
			int init = 0;
			bool result = false;
			if (TypeProc < 0 || TypeProc > 1) {
				TypeProc = 1;
			}
			if (Bits == 512) {
				init = 16;
			}
			else if (Bits == 1024) {
				init = 32;
			}
			else {
				return result;
			}
			if (TypeProc == 0) {
				__Global.Procedure_A(init, Bits, ref x0, ref c, ref P, ref Q);
				
			} else { // TypeProc = 1
				__Global.Procedure_B(init, ref x0, ref c, ref P, ref Q);
			}
			__Global.Procedure_C(P, Q, ref A);
			result = true;
			return result;
		}

		/// <summary>
		/// Fills the parameter fields and, only when that succeeds, draws a fresh key pair against
		/// them.
		/// </summary>
		public bool Generate_All(int Bits, int TypeProc, ref ulong x0, ref ulong c) {
			TElGOSTSigner self = this;
			bool result = self.Generate_PQA(Bits, TypeProc, ref x0, ref c);
			if (result) {
				this.Generate_Keys();
			}
			return result;
		}

		public override void Generate_Keys() {
			Generate_Keys(fP, fQ, fA, ref fSecretKey, ref fPublicKey);
		}

		/// <summary>
		/// Draws values with LGenerate until one is nonzero and less than Q, keeps it as SecretKey,
		/// and sets PublicKey to A^SecretKey mod P.
		/// </summary>
		public static void Generate_Keys(TLInt P, TLInt Q, TLInt A, ref TLInt SecretKey, ref TLInt PublicKey) {
			for (;;) {
				SBMath.__Global.LGenerate(ref SecretKey, 8);
				if (!SBMath.__Global.LNull(SecretKey) && SBMath.__Global.LGreater(Q, SecretKey)) {
					break;
				}
			}
			__Global.LModPower(A, SecretKey, P, ref PublicKey);
		}

		/// <summary>
		/// Passes the P, Q and A properties and the stored secret key to the TLInt overload.
		/// </summary>
		public override byte[] Sign(byte[] Digest) {
			TElGOSTSigner self = this;
			byte[] result = Sign(Digest, self.P, self.Q, self.A, fSecretKey);
			return result;
		}

		/// <summary>
		/// Parses four hex strings into temporaries, signs with them, and releases them in finally
		/// even when signing throws.
		/// </summary>
		public static byte[] Sign(byte[] Digest, string P, string Q, string A, string Key) {
			TLInt p, q, a, key;
			SBMath.__Global.LCreate(out p);
			SBMath.__Global.LCreate(out q);
			SBMath.__Global.LCreate(out a);
			SBMath.__Global.LCreate(out key);
			try {
				SBMath.__Global.LInit(ref p, P);
				SBMath.__Global.LInit(ref q, Q);
				SBMath.__Global.LInit(ref a, A);
				SBMath.__Global.LInit(ref key, Key);
				return Sign(Digest, p, q, a, key);
			}
			finally {
				SBMath.__Global.LDestroy(ref p);
				SBMath.__Global.LDestroy(ref q);
				SBMath.__Global.LDestroy(ref a);
				SBMath.__Global.LDestroy(ref key);
			}
		}

		/// <summary>
		/// Picks a random k in 1..Q-1 and computes r = (A^k mod P) mod Q and s = (Key*r + k*h) mod
		/// Q, drawing a new k whenever r or s is zero. The 64-byte result has s in bytes 0-31 and r
		/// in bytes 32-63. Any digest length is taken here, but Verify only accepts 32-byte
		/// digests.
		/// </summary>
		public static byte[] Sign(byte[] Digest, TLInt P, TLInt Q, TLInt A, TLInt Key) {
			TLInt h, k, check, temp, r, s;
			byte[] result = null;
			SBMath.__Global.LCreate(out h);
			SBMath.__Global.LCreate(out k);
			SBMath.__Global.LCreate(out r);
			SBMath.__Global.LCreate(out s);
			SBMath.__Global.LCreate(out check);
			SBMath.__Global.LCreate(out temp);
			try {
				// A null digest is read as zero bytes.
				__Global.BA_to_PLInt(Digest, 0, (Digest != null) ? ((byte[])Digest).Length : 0, ref h);
				// A digest that is a multiple of Q would vanish mod Q, so h becomes 1; r serves
				// only as scratch here and is overwritten in the loop.
				SBMath.__Global.LModEx(h, Q, ref r);
				if (SBMath.__Global.LNull(r)) {
					SBMath.__Global.LInit(ref h, "1");
				}
				for (;;) {
					for (;;) {
						SBMath.__Global.LGenerate(ref k, Q.Length);
						if (!SBMath.__Global.LNull(k) && SBMath.__Global.LGreater(Q, k)) {
							break;
						}
					}
					// check = (A^k mod P) mod Q is the signature's r half; a zero value restarts
					// with a new k.
					__Global.LModPower(A, k, P, ref r);
					SBMath.__Global.LModEx(r, Q, ref check);
					if (SBMath.__Global.LNull(check)) {
						continue;
					}
					// k is overwritten with Key*check + k*h after its last read, which is harmless
					// because the next pass draws a new k.
					SBMath.__Global.LMult(Key, check, ref r);
					SBMath.__Global.LMult(k, h, ref s);
					SBMath.__Global.LAdd(r, s, ref k);
					SBMath.__Global.LModEx(k, Q, ref temp);
					if (!SBMath.__Global.LNull(temp)) {
						break;
					}
				}
				// Each half gets 32 bytes through PLInt_to_BA, right-aligned with leading zeros.
				__Global.SetLength_BA(ref result, 64);
				__Global.PLInt_to_BA(temp, result, 0, 32);
				__Global.PLInt_to_BA(check, result, 32, 32);
			}
			finally {
				SBMath.__Global.LDestroy(ref h);
				SBMath.__Global.LDestroy(ref k);
				SBMath.__Global.LDestroy(ref r);
				SBMath.__Global.LDestroy(ref s);
				SBMath.__Global.LDestroy(ref check);
				SBMath.__Global.LDestroy(ref temp);
			}
			return result;
		}

		/// <summary>
		/// Checks against the stored fP, fQ, fA and the public key.
		/// </summary>
		public override bool Verify(byte[] Digest, byte[] Sign) {
			bool result = Verify(Digest, Sign, fP, fQ, fA, fPublicKey);
			return result;
		}

		/// <summary>
		/// Returns false unless Digest is exactly 32 bytes and Sign exactly 64. Local r reads bytes
		/// 0-31 (Sign's s) and local s reads bytes 32-63 (Sign's r). With h the digest, replaced by
		/// 1 when it is 0 mod Q, it forms v = h^(Q-2) mod Q, z1 = r*v mod Q and z2 = (Q-s)*v mod Q.
		/// It accepts when (A^z1 * Key^z2 mod P) mod Q equals local s.
		/// </summary>
		public static bool Verify(byte[] Digest, byte[] Sign, TLInt P, TLInt Q, TLInt A, TLInt Key) {
			TLInt h, r, s, u, v, w, z1, z2, res;
			bool result = false;
			if (((Digest != null) ? Digest.Length : 0) != 32 || ((Sign != null) ? Sign.Length : 0) != 64) {
				return result;
			}
			SBMath.__Global.LCreate(out h);
			SBMath.__Global.LCreate(out r);
			SBMath.__Global.LCreate(out s);
			SBMath.__Global.LCreate(out u);
			SBMath.__Global.LCreate(out v);
			SBMath.__Global.LCreate(out w);
			SBMath.__Global.LCreate(out z1);
			SBMath.__Global.LCreate(out z2);
			SBMath.__Global.LCreate(out res);
			try {
				__Global.BA_to_PLInt(Digest, 0, (Digest != null) ? ((byte[])Digest).Length : 0, ref u);
				__Global.BA_to_PLInt(Sign, 0, 32, ref r);
				__Global.BA_to_PLInt(Sign, 32, 32, ref s);
				// h is zero only to serve as a lower bound: a half that is zero or greater than Q
				// fails at once.
				SBMath.__Global.LZero(ref h);
				if (!SBMath.__Global.LGreater(s, h) || SBMath.__Global.LGreater(s, Q) || !SBMath.__Global.LGreater(r, h) || SBMath.__Global.LGreater(r, Q)) {
					return result;
				}
				SBMath.__Global.LModEx(u, Q, ref w);
				if (SBMath.__Global.LNull(w)) {
					SBMath.__Global.LInit(ref u, "1");
				}
				// When Q is prime, u^(Q-2) mod Q is the inverse of u mod Q, so v = 1/h mod Q.
				SBMath.__Global.LSub(Q, 2, ref w);
				__Global.LModPower(u, w, Q, ref v);
				// Q - s is the negated r value, giving z2 = -r/h mod Q; the next two steps give z1
				// = s/h mod Q from the first half.
				SBMath.__Global.LSub(Q, s, ref w);
				SBMath.__Global.LMult(w, v, ref z1);
				SBMath.__Global.LModEx(z1, Q, ref z2);
				SBMath.__Global.LMult(r, v, ref w);
				SBMath.__Global.LModEx(w, Q, ref z1);
				// For Key = A^x, A^z1 * Key^z2 has exponent (s - x*r)/h = k mod Q, so a genuine
				// signature reproduces (A^k mod P) mod Q.
				__Global.LModPower(A, z1, P, ref w);
				__Global.LModPower(Key, z2, P, ref v);
				SBMath.__Global.LMult(v, w, ref u);
				SBMath.__Global.LModEx(u, P, ref w);
				SBMath.__Global.LModEx(w, Q, ref res);
				if (SBMath.__Global.LEqual(res, s)) {
					result = true;
				}
			}
			finally {
				SBMath.__Global.LDestroy(ref h);
				SBMath.__Global.LDestroy(ref r);
				SBMath.__Global.LDestroy(ref s);
				SBMath.__Global.LDestroy(ref u);
				SBMath.__Global.LDestroy(ref v);
				SBMath.__Global.LDestroy(ref w);
				SBMath.__Global.LDestroy(ref z1);
				SBMath.__Global.LDestroy(ref z2);
				SBMath.__Global.LDestroy(ref res);
			}
			return result;
		}

		#endregion

		/// <summary>
		/// The getter returns the owned instance itself, so changes made through it alter this
		/// signer; the setter goes through SetP.
		/// </summary>
		public TLInt P {
			get {
				return fP;
			}
			set {
				TElGOSTSigner self = this;
				self.SetP(value);
			}
		}

		public TLInt Q {
			get {
				return fQ;
			}
			set {
				TElGOSTSigner self = this;
				self.SetQ(value);
			}
		}

		public TLInt A {
			get {
				return fA;
			}
			set {
				TElGOSTSigner self = this;
				self.SetA(value);
			}
		}
	}
	#endregion
	#region TElGOSTSignerBase

	/// <summary>
	/// Holds the secret and public keys and declares the sign, verify and key-generation operations
	/// that subclasses implement; Destroy releases both keys before the base cleanup.
	/// </summary>
	public abstract class TElGOSTSignerBase : TSBDisposableBase {

		#region Internal methods

		/// <summary>
		/// The constructor leaves this unset; Generate_Keys, AssignSecretKey or the property fills
		/// it.
		/// </summary>
		protected internal TLInt fSecretKey;

		/// <summary>
		/// A^secret mod P, used by Verify.
		/// </summary>
		protected internal TLInt fPublicKey;

		protected internal void SetSecretKey(TLInt V) {
			SBMath.__Global.LCopy(ref fSecretKey, V);
		}

		protected internal void SetPublicKey(TLInt V) {
			SBMath.__Global.LCopy(ref fPublicKey, V);
		}

		#endregion

		#region Abstract methods

		public abstract byte[] Sign(byte[] Digest);

		public abstract bool Verify(byte[] Digest, byte[] Sign);

		public abstract void Generate_Keys();

		#endregion

		#region Constructors

		public TElGOSTSignerBase() {
		}

		#endregion

		#region Destructors

		public override void Destroy() {
			SBMath.__Global.LDestroy(ref fSecretKey);
			SBMath.__Global.LDestroy(ref fPublicKey);
			base.Destroy();
		}

		#endregion

		/// <summary>
		/// Parses hex text into the secret key with LInit; AssignPublicKey does the same for the
		/// public key.
		/// </summary>
		public void AssignSecretKey(string HexStr) {
			SBMath.__Global.LInit(ref fSecretKey, HexStr);
		}

		public void AssignPublicKey(string HexStr) {
			SBMath.__Global.LInit(ref fPublicKey, HexStr);
		}

		public TLInt SecretKey {
			get {
				return fSecretKey;
			}
			set {
				TElGOSTSignerBase self = this;
				self.SetSecretKey(value);
			}
		}

		public TLInt PublicKey {
			get {
				return fPublicKey;
			}
			set {
				TElGOSTSignerBase self = this;
				self.SetPublicKey(value);
			}
		}
	}
	#endregion
	/// <summary>
	/// Static helpers for TLInt and byte array sizing, byte/TLInt conversion, seed checks and the
	/// three parameter procedures.
	/// </summary>
	public class __Global {
		/// <summary>
		/// Power-of-two cache that Procedure_A uses through hwi; agc has the same shape for
		/// Procedure_B and hwj.
		/// </summary>
		private struct agb {

			public SBMath.TLInt[] aPow2;
		}
		private struct agc {

			public SBMath.TLInt[] aPow2;
		}
		#region Internal methods

		/// <summary>
		/// Resizes a TLInt array and keeps its elements owned: growing creates each new slot with
		/// LCreate, and shrinking LDestroys the dropped slots before truncating. Example: from
		/// length 2 to 5, slots 2, 3 and 4 are created. Size 0 destroys every element, which the
		/// procedures rely on in finally.
		/// </summary>
		internal static void SetLength_BI(ref TLInt[] Arr, int Size) {
			int a;
			int i = (Arr != null) ? ((TLInt[])Arr).Length : 0;
			if (Size == i) {
				return;
			}
			object o;
			int b;
			if (Size > i) {
				if (i == 0) {
					Arr = new TLInt[Size];
				}
				else {
					o = Arr;
					SBUtils.__Global.SetLength(ref o, Size);
					Arr = (TLInt[])o;
				}
				b = Size - 1;
				a = i;
				if (a <= b) {
					b++;
					do {
						SBMath.__Global.LCreate(out Arr[a]);
						a++;
					} while (a != b);
				}
			}
			else {
				b = i - 1;
				a = Size;
				if (a <= b) {
					b++;
					do {
						SBMath.__Global.LDestroy(ref Arr[a]);
						a++;
					} while (a != b);
				}
				o = Arr;
				SBUtils.__Global.SetLength(ref o, Size);
				Arr = (TLInt[])o;
			}
		}

		/// <summary>
		/// Resizes only when the length differs, and allocates fresh when Arr is null.
		/// </summary>
		internal static void SetLength_BA(ref byte[] Arr, int Size) {
			byte[] TempArray;
			if (((TempArray = Arr) == null ? 0 : TempArray.Length) != Size) {
				if (Arr == null) {
					Arr = new byte[Size];
				}
				else {
					SBUtils.__Global.SetLength(ref Arr, Size);
				}
			}
		}

		/// <summary>
		/// Copies Size bytes from Offset, converts them into Res with PointerToLInt, then releases
		/// the temporary copy.
		/// </summary>
		internal static void BA_to_PLInt(byte[] Arr, int Offset, int Size, ref TLInt Res) {
			byte[] a = null;
			a = SBStrUtils.__Global.SBCopy(Arr, Offset, Size);
			SBUtils.__Global.PointerToLInt(ref Res, a);
			SBUtils.__Global.ReleaseArray(ref a);
		}

		/// <summary>
		/// Writes V right-aligned into Arr from Offset up to Offset+31. V's hex text gives sl =
		/// length/2 bytes, and the first Size - sl bytes are zeroed (none when sl &gt;= Size).
		/// Example: 62 hex digits give sl = 31, so Arr[Offset] = 0 and Arr[Offset+1..Offset+31]
		/// take the 31 bytes.
		/// </summary>
		internal static void PLInt_to_BA(TLInt V, byte[] Arr, int Offset, int Size) {
			string s;
			byte[] TempBA = null;
			s = SBMath.__Global.LToStr(V);
			string g = s;
			int h = (g != null) ? g.Length : 0;
			int sl = h >> 1;
			__Global.SetLength_BA(ref TempBA, sl);
			SBUtils.__Global.StringToBinary(s, ref TempBA, ref sl);
			int l, i;
			if (sl < Size) {
				i = Size - sl;
			}
			else {
				i = 0;
			}
			// i becomes the last padding index; with no padding it is Offset-1 and the zeroing
			// loop does nothing.
			i = i + Offset - 1;
			int e = i;
			sl = Offset;
			if (sl <= e) {
				e++;
				do {
					Arr[sl] = 0;
					sl++;
				} while (sl != e);
			}
			sl = Offset + 32 - 1;
			Offset = i + 1;
			i = sl;
			l = 0;
			e = i;
			sl = Offset;
			if (sl <= e) {
				e++;
				do {
					Arr[sl] = TempBA[l];
					l++;
					sl++;
				} while (sl != e);
			}
		}

		internal static void LModPower(TLInt A, TLInt E, TLInt N, ref TLInt Res) {
			SBMath.__Global.LMModPower(A, E, N, ref Res, null, null, true);
		}

		/// <summary>
		/// Converts V to an unsigned int via its hex text, throwing EElMathException when that text
		/// has more than 8 digits.
		/// </summary>
		internal static uint BigNum_to_Int(TLInt V) {
			string s = SBMath.__Global.LToStr(V);
			string g = s;
			int h = (g != null) ? g.Length : 0;
			if (h > 8) {
				throw new EElMathException("Number too large");
			}
			uint result = (uint)SBStrUtils.__Global.StrToInt("$" + s);
			return result;
		}

		/// <summary>
		/// Keeps the seeds in range. x0 is redrawn while it is zero or its low 32 bits exceed
		/// 2^Bits. c is redrawn while it is zero, exceeds 2^Bits in the same way, or is even.
		/// Example with Bits 16: x0 = 70000 is redrawn and x0 = 5 stays; c = 4 is redrawn and c = 7
		/// stays.
		/// </summary>
		internal static void Check_X0_C(int Bits, ref ulong x0, ref ulong c) {
			ulong Pow_2 = 1UL << Bits;
			while (x0 == 0 || (uint)x0 > Pow_2) {
				x0 = SBRandom.__Global.SBRndGenerate((uint)Pow_2);
			}
			while (c == 0 || (uint)c > Pow_2 || c % 2 == 0) {
				c = SBRandom.__Global.SBRndGenerate((uint)Pow_2);
			}
		}

		/// <summary>
		/// Builds a chain of numbers of halving bit sizes, each x[b] of the form x[b+1]*N + 1, from
		/// the sequence y(i+1) = (y(i)*dv0 + c) mod 2^Bits. It returns P = x[0], Q = x[1] and, as
		/// its result, the sequence's last state, which Procedure_B reuses as a seed. Bits is the
		/// word width (16 or 32) and Size the bit size of P.
		/// </summary>
		internal static int Procedure_A(int Bits, int Size, ref ulong x0, ref ulong c, ref TLInt res_P, ref TLInt res_Q) {
			agb temp = default(agb);
			TLInt[] x, y;
			TLInt p0, p2, p1, p4, dv0, dv1, m0, m1, sq1, k0, k1, nk1;
			int[] bits;
			int size, i, b, result, s0, i1, l;
			bool retry;
			y = null;
			x = null;
			__Global.Check_X0_C(Bits, ref x0, ref c);
			SBMath.__Global.LCreate(out sq1);
			SBMath.__Global.LCreate(out dv0);
			SBMath.__Global.LCreate(out dv1);
			SBMath.__Global.LCreate(out p1);
			SBMath.__Global.LCreate(out k0);
			SBMath.__Global.LCreate(out k1);
			SBMath.__Global.LCreate(out m0);
			SBMath.__Global.LCreate(out m1);
			SBMath.__Global.LCreate(out p0);
			SBMath.__Global.LCreate(out p4);
			SBMath.__Global.LCreate(out nk1);
			try {
				p2 = hwi(ref temp, Bits);
				SBMath.__Global.LInit(ref p1, "2");
				SBMath.__Global.LInit(ref dv1, "1");
				SBMath.__Global.LInit(ref sq1, SBUtils.__Global.IntToHex((int)c, 8));
				if (Bits == 16) {
					SBMath.__Global.LInit(ref dv0, SBUtils.__Global.IntToHex(19381, 4));
				}
				else {
					SBMath.__Global.LInit(ref dv0, SBUtils.__Global.IntToHex(97781173, 8));
				}
				// bits lists target sizes: Size, then halved until an entry drops below s0.
				// Example: Size 512 with 16-bit words gives 512, 256, 128, 64, 32, 16, so x has
				// six entries.
				bits = new int[1];
				__Global.SetLength_BI(ref y, 1);
				SBMath.__Global.LInit(ref y[0], SBUtils.__Global.IntToHex((int)x0, 8));
				bits[0] = Size;
				if (Bits == 16) {
					s0 = 17;
				}
				else {
					s0 = 33;
				}
				i1 = 99999;
				i = 0;
				if (i <= i1) {
					i1++;
					do {
						if (bits[i] < s0) {
							break;
						}
						int[] TempArray;
						SBUtils.__Global.SetLength(ref bits, (((TempArray = bits) == null ? 0 : TempArray.Length) + 1));
						bits[i + 1] = bits[i] >> 1;
						i++;
					} while (i != i1);
				}
				int[] TempArray2;
				int size2;
				size2 = (((TempArray2 = bits) == null ? 0 : TempArray2.Length) - 1);
				__Global.SetLength_BI(ref x, ((size2) + 1));
				// The smallest chain entry is a fixed start chosen by word width.
				if (Bits == 16) {
					SBMath.__Global.LInit(ref x[size2], "8003");
				}
				else {
					SBMath.__Global.LInit(ref x[size2], "8000000B");
				}
				// b walks down from the second-smallest size to 0; each accepted x[b] becomes the
				// factor for x[b-1].
				b = size2 - 1;
				for (; ; ) {
					retry = true;
					// Number of words needed for bits[b] bits, e.g. 256/16 = 16.
					size = bits[b] / Bits;
					__Global.SetLength_BI(ref y, size + 1);
					while (retry) {
						SBMath.__Global.LZero(ref k1);
						l = size - 1;
						i = 0;
						if (i <= l) {
							l++;
							do {
								SBMath.__Global.LMult(y[i], dv0, ref m0);
								SBMath.__Global.LAdd(m0, sq1, ref m1);
								SBMath.__Global.LMod(m1, p2, ref y[i + 1]);
								i++;
							} while (i != l);
						}
						// k1 packs y[0..size-1] as base-2^Bits digits, lowest first.
						l = size - 1;
						i = 0;
						if (i <= l) {
							l++;
							do {
								SBMath.__Global.LMult(y[i], hwi(ref temp, Bits * i), ref m0);
								SBMath.__Global.LAdd(k1, m0, ref m1);
								SBMath.__Global.LCopy(ref k1, m1);
								i++;
							} while (i != l);
						}
						// y[0] takes the last word so the next run continues the same sequence.
						SBMath.__Global.LCopy(ref y[0], y[size]);
						// N = 2^(bits[b]-1)/x[b+1] + 2^(bits[b]-1)*k1/(2^(Bits*size)*x[b+1]),
						// raised by one when odd; m0 holds the first term and k0 the second.
						SBMath.__Global.LDiv(hwi(ref temp, (bits[b] - 1)), x[(b + 1)], ref m0, ref m1);
						SBMath.__Global.LMult(hwi(ref temp, bits[b] - 1), k1, ref m1);
						SBMath.__Global.LMult(hwi(ref temp, Bits * size), x[(b + 1)], ref p0);
						SBMath.__Global.LDiv(m1, p0, ref k0, ref p4);
						SBMath.__Global.LAdd(m0, k0, ref nk1);
						if (!SBMath.__Global.LEven(nk1)) {
							SBMath.__Global.LAdd(nk1, 1, ref nk1);
						}
						// Candidates are x[b+1]*(N+s0) + 1 for s0 = 0, 2, 4 and so on; one above
						// 2^bits[b] drops this N and reruns the generator.
						s0 = 0;
						for (; ; ) {
							SBMath.__Global.LAdd(nk1, (uint)s0, ref m0);
							SBMath.__Global.LMult(x[b + 1], m0, ref m1);
							SBMath.__Global.LAdd(m1, 1, ref x[b]);
							if (SBMath.__Global.LGreater(x[b], hwi(ref temp, bits[b]))) {
								break;
							}
							// Accepts x[b] when 2^(x[b]-1) mod x[b] is 1 and 2^(N+s0) mod x[b] is
							// not 1.
							__Global.LModPower(p1, m1, x[b], ref p0);
							__Global.LModPower(p1, m0, x[b], ref k0);
							if (SBMath.__Global.LEqual(p0, dv1) && !SBMath.__Global.LEqual(k0, dv1)) {
								// When b passes 0 the chain is complete: P is x[0], Q is x[1], and
								// y[0] is returned as an integer.
								b--;
								if (b >= 0) {
									retry = false;
									break;
								}
								result = SBStrUtils.__Global.StrToInt("$" + SBMath.__Global.LToStr(y[0]));
								SBMath.__Global.LCopy(ref res_P, x[0]);
								SBMath.__Global.LCopy(ref res_Q, x[1]);
								return result;
							}
							s0 += 2;
						}
					}
				}
			}
			finally {
				// Shrinking to 0 destroys every TLInt in y, x and the power-of-two cache.
				__Global.SetLength_BI(ref y, 0);
				__Global.SetLength_BI(ref x, 0);
				__Global.SetLength_BI(ref temp.aPow2, 0);
				SBMath.__Global.LDestroy(ref sq1);
				SBMath.__Global.LDestroy(ref dv0);
				SBMath.__Global.LDestroy(ref dv1);
				SBMath.__Global.LDestroy(ref p1);
				SBMath.__Global.LDestroy(ref k0);
				SBMath.__Global.LDestroy(ref k1);
				SBMath.__Global.LDestroy(ref m0);
				SBMath.__Global.LDestroy(ref m1);
				SBMath.__Global.LDestroy(ref p0);
				SBMath.__Global.LDestroy(ref p4);
				SBMath.__Global.LDestroy(ref nk1);
			}
		}

		/// <summary>
		/// Runs Procedure_A twice, to a 256-bit Q and a 512-bit p3, the second run seeded with the
		/// first run's final state. It then searches P = Q*p3*M + 1 up to 2^1024. Each pass fills
		/// 1024 random bits from the same sequence; size is the word count minus one (63 for 16-bit
		/// words, 31 for 32-bit).
		/// </summary>
		internal static void Procedure_B(int Bits, ref ulong x0, ref ulong c, ref TLInt res_P, ref TLInt res_Q) {
			agc temp = default(agc);
			int size, pSize, x1;
			ulong x;
			TLInt[] dv, k;
			TLInt dv0, dv1, sq1, m0, m1, k0, k1, nk0, nk1, con_near, cond_2;
			TLInt p0, p1, p2, p3, p4;
			int i, b;
			__Global.Check_X0_C(Bits, ref x0, ref c);
			k = null;
			dv = null;
			SBMath.__Global.LCreate(out sq1);
			SBMath.__Global.LCreate(out dv0);
			SBMath.__Global.LCreate(out dv1);
			SBMath.__Global.LCreate(out p1);
			SBMath.__Global.LCreate(out k0);
			SBMath.__Global.LCreate(out k1);
			SBMath.__Global.LCreate(out m0);
			SBMath.__Global.LCreate(out m1);
			SBMath.__Global.LCreate(out nk0);
			SBMath.__Global.LCreate(out nk1);
			SBMath.__Global.LCreate(out p3);
			SBMath.__Global.LCreate(out p4);
			SBMath.__Global.LCreate(out con_near);
			SBMath.__Global.LCreate(out cond_2);
			SBMath.__Global.LCreate(out p2);
			SBMath.__Global.LCreate(out p0);
			try {
				if (Bits == 16) {
					SBMath.__Global.LInit(ref dv0, SBUtils.__Global.IntToHex(19381, 4));
					size = 63;
				}
				else {
					SBMath.__Global.LInit(ref dv0, SBUtils.__Global.IntToHex(97781173, 8));
					size = 31;
				}
				SBMath.__Global.LInit(ref dv1, "0");
				SBMath.__Global.LInit(ref p1, "1");
				SBMath.__Global.LInit(ref p2, "2");
				SBMath.__Global.LInit(ref sq1, SBUtils.__Global.IntToHex((int)c, 8));
				pSize = 1024;
				// The smaller chain values land in m0 and are discarded; only the returned states
				// carry forward.
				x = (ulong)(long)__Global.Procedure_A(Bits, 256, ref x0, ref c, ref res_Q, ref m0);
				x1 = __Global.Procedure_A(Bits, 512, ref x, ref c, ref p3, ref m0);

				SBMath.__Global.LMult(res_Q, p3, ref p4);

				// con_near is the ceiling of 2^1023/(Q*p3): the quotient, plus one when the
				// remainder is above zero.
				SBMath.__Global.LDiv(hwj(ref temp, pSize - 1), p4, ref con_near, ref m0);
				if (SBMath.__Global.LGreater(m0, dv1)) {
					SBMath.__Global.LAdd(con_near, 1, ref con_near);
				}

				SBMath.__Global.LMult(p4, hwj(ref temp, pSize), ref cond_2);
				__Global.SetLength_BI(ref k, 65);
				SBMath.__Global.LInit(ref k[0], SBUtils.__Global.IntToHex(x1, 8));
				// Each pass writes k[1..size+1], packs k[0..size] into nk1 in base 2^Bits, and
				// keeps k[size+1] as the next start.
				for (;;) {
					int l = size;
					i = 0;
					if (i <= l) {
						l++;
						do {
							SBMath.__Global.LMult(k[i], dv0, ref m0);
							SBMath.__Global.LAdd(m0, sq1, ref m1);
							SBMath.__Global.LMod(m1, hwj(ref temp, Bits), ref k[i + 1]);
							i++;
						} while (i != l);
					}
					SBMath.__Global.LZero(ref nk1);
					l = size;
					i = 0;
					if (i <= l) {
						l++;
						do {
							SBMath.__Global.LMult(k[i], hwj(ref temp, Bits * i), ref m0);
							SBMath.__Global.LAdd(nk1, m0, ref m1);
							SBMath.__Global.LCopy(ref nk1, m1);
							i++;
						} while (i != l);
					}
					SBMath.__Global.LCopy(ref k[0], k[size + 1]);
					// M = con_near + 2^1023*nk1/cond_2, raised by one when odd.
					SBMath.__Global.LMult(hwj(ref temp, pSize - 1), nk1, ref m0);
					SBMath.__Global.LDiv(m0, cond_2, ref m1, ref p0);
					SBMath.__Global.LAdd(con_near, m1, ref nk0);
					if (!SBMath.__Global.LEven(nk0)) {
						SBMath.__Global.LAdd(nk0, 1, ref nk0);
					}
					b = 0;
					// Tries M+b for b = 0, 2, 4 and so on; exceeding 2^1024 starts a new pass. P
					// is accepted when 2^(P-1) mod P is 1 and 2^(Q*(M+b)) mod P is not 1.
					for (;;) {
						SBMath.__Global.LAdd(nk0, (uint)b, ref m0);
						SBMath.__Global.LMult(p4, m0, ref m1);
						SBMath.__Global.LAdd(m1, 1, ref res_P);
						if (SBMath.__Global.LGreater(res_P, hwj(ref temp, pSize))) {
							break;
						}
						__Global.LModPower(p2, m1, res_P, ref p0);
						SBMath.__Global.LMult(m0, res_Q, ref k0);
						__Global.LModPower(p2, k0, res_P, ref k1);
						if (SBMath.__Global.LEqual(p0, p1) && !SBMath.__Global.LEqual(k1, p1)) {
							return;
						}
						b+=2;
					}
				}
			}
			finally {
				__Global.SetLength_BI(ref k, 0);
				__Global.SetLength_BI(ref dv, 0);
				__Global.SetLength_BI(ref temp.aPow2, 0);
				SBMath.__Global.LDestroy(ref sq1);
				SBMath.__Global.LDestroy(ref dv0);
				SBMath.__Global.LDestroy(ref p1);
				SBMath.__Global.LDestroy(ref k0);
				SBMath.__Global.LDestroy(ref k1);
				SBMath.__Global.LDestroy(ref m0);
				SBMath.__Global.LDestroy(ref m1);
				SBMath.__Global.LDestroy(ref nk0);
				SBMath.__Global.LDestroy(ref nk1);
				SBMath.__Global.LDestroy(ref p3);
				SBMath.__Global.LDestroy(ref p4);
				SBMath.__Global.LDestroy(ref con_near);
				SBMath.__Global.LDestroy(ref cond_2);
				SBMath.__Global.LDestroy(ref p2);
				SBMath.__Global.LDestroy(ref p0);
			}
		}

		/// <summary>
		/// Sets A = d^((P-1)/Q) mod P for a random d, accepting only a d above math3 and below P-1,
		/// and only an A that differs from math3.
		/// </summary>
		internal static void Procedure_C(TLInt P, TLInt Q, ref TLInt A) {
			TLInt math0, math1, math2, math3;
			SBMath.__Global.LCreate(out math0);
			SBMath.__Global.LCreate(out math1);
			SBMath.__Global.LCreate(out math2);
			SBMath.__Global.LCreate(out math3);
			try {
				SBMath.__Global.LSub(P, 1, ref math0);
				// math1 = (P-1)/Q; math2 is scratch here and is overwritten by the random draw.
				SBMath.__Global.LDiv(math0, Q, ref math1, ref math2);
				for (;;) {
					SBMath.__Global.LGenerate(ref math2, P.Length);
					if (SBMath.__Global.LGreater(math2, math3) && SBMath.__Global.LGreater(math0, math2)) {
						__Global.LModPower(math2, math1, P, ref A);
						if (!SBMath.__Global.LEqual(A, math3)) {
							break;
						}
					}
				}
			}
			finally {
				SBMath.__Global.LDestroy(ref math0);
				SBMath.__Global.LDestroy(ref math1);
				SBMath.__Global.LDestroy(ref math2);
				SBMath.__Global.LDestroy(ref math3);
			}
		}

		#endregion

		/// <summary>
		/// Returns 2^N from the cache in a. The array grows to N+1 slots with the new slots null,
		/// and a missing entry is built by setting its lowest digit to 1 and shifting left N bits.
		/// Every call for the same N hands out the same instance, so callers only read it; the
		/// owning procedure frees the cache.
		/// </summary>
		static TLInt hwi(ref agb a, int N) {
			TLInt result;
			int i2 = (a.aPow2 != null) ? ((TLInt[])a.aPow2).Length : 0;
			int i3 = i2;
			object o;
			int i1;
			if (N >= i3) {
				if (i3 == 0) {
					a.aPow2 = new TLInt[N + 1];
				} else {
					o = a.aPow2;
					SBUtils.__Global.SetLength(ref o, (N + 1));
					a.aPow2 = (TLInt[])o;
				}
				i1 = N;
				i2 = i3;
				if (i2 <= i1) {
					i1++;
					do {
						a.aPow2[i2] = null;
						i2++;
					} while (i2 != i1);
				}
			}
			if (a.aPow2[N] == null) {
				SBMath.__Global.LCreate(out a.aPow2[N]);
				a.aPow2[N].Digits[0] = 1;
				SBMath.__Global.LShlEx(ref a.aPow2[N], N);
			}
			result = a.aPow2[N];
			return result;
		}

		/// <summary>
		/// Same cache logic as hwi, over the agc struct that Procedure_B keeps.
		/// </summary>
		static TLInt hwj(ref agc a, int N) {
			TLInt result;
			int i2 = (a.aPow2 != null) ? ((TLInt[])a.aPow2).Length : 0;
			int i3 = i2;
			object o;
			int i1;
			if (N >= i3) {
				if (i3 == 0) {
					a.aPow2 = new TLInt[N + 1];
				} else {
					o = a.aPow2;
					SBUtils.__Global.SetLength(ref o, (N + 1));
					a.aPow2 = (TLInt[])o;
				}
				i1 = N;
				i2 = i3;
				if (i2 <= i1) {
					i1++;
					do {
						a.aPow2[i2] = null;
						i2++;
					} while (i2 != i1);
				}
			}
			if (a.aPow2[N] == null) {
				SBMath.__Global.LCreate(out a.aPow2[N]);
				a.aPow2[N].Digits[0] = 1;
				SBMath.__Global.LShlEx(ref a.aPow2[N], N);
			}
			result = a.aPow2[N];
			return result;
		}
	}
	/// <summary>
	/// Derives from __Global and adds no members.
	/// </summary>
	public class Unit : __Global {
	}
}
