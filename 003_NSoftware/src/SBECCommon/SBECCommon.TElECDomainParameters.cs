/*
 * Holds one curve's parameter set and its field description. The parameter set is P, A, B, N, H,
 * X, Y and Seed. The field description is the field type, the field id, M and K1–K4. Writing Curve
 * or CurveOID stores the id and OID, then runs a large switch that assigns each value through the
 * public properties, so each property setter's side effects happen in the order a case lists them.
 * The order matters: Field and FieldType must be in place before P, and P before A, B, X and Y.
 * SetField installs P for the named fields, SetP reads the field type as it stands, and the later
 * values are converted using the current P length. Reset empties everything, Assign copies another
 * instance field by field, and Check tests only ranges and non-empty arrays.
 */
namespace SBECCommon
{
	using SBAlgebraicMath;
	
	using SBElliptic;
	using SBTypes;
	using SBECMath;
	using SBMath;
	
	public partial class TElECDomainParameters : SBBaseClasses.TSBDisposableBase 
	{
		/// <summary>
		/// Field-type codes kept in FFieldType. Check accepts only PRIME and BINARY, so UNKNOWN,
		/// which Reset and the FIRST curve case install, makes an instance fail validation. SetP,
		/// SetM, the K setters and GetFieldBits all branch on whether the type equals BINARY.
		/// </summary>
		private const int SB_CURVE_FIELDTYPE_UNKNOWN = 24576;
		private const int SB_CURVE_FIELDTYPE_PRIME = 24577;
		private const int SB_CURVE_FIELDTYPE_BINARY = 24578;

		/// <summary>
		/// Field ids kept in FField and recognised by SetField. CUSTOM only records itself, while
		/// each named id also sets FieldType and a fixed P. The values run without gaps from CUSTOM
		/// to B571, and Check's range test depends on that.
		/// </summary>
		private const int SB_CURVE_FIELD_CUSTOM = 24832;
		private const int SB_CURVE_FIELD_P192 = 24833;
		private const int SB_CURVE_FIELD_P224 = 24834;
		private const int SB_CURVE_FIELD_P256 = 24835;
		private const int SB_CURVE_FIELD_P384 = 24836;
		private const int SB_CURVE_FIELD_P521 = 24837;
		private const int SB_CURVE_FIELD_B163 = 24838;
		private const int SB_CURVE_FIELD_B233 = 24839;
		private const int SB_CURVE_FIELD_B283 = 24840;
		private const int SB_CURVE_FIELD_B409 = 24841;
		private const int SB_CURVE_FIELD_B571 = 24842;

		/// <summary>
		/// Inclusive bounds of the numeric curve ids. FIRST is the id Reset stores and also the
		/// switch case that empties P. Check accepts any FCurve between the two, including ids in
		/// the range with no case in SetupCurveParameters: 25134, 25135, 25140 and 25141.
		/// </summary>
		private const int SB_CURVE_FIRST = 25088;
		private const int SB_CURVE_LAST = 25168;

		/// <summary>
		/// Backing arrays for the byte-valued properties. Setters store what CloneArray returns for
		/// their argument. Getters return these fields themselves, so a caller that edits an array
		/// obtained from a getter edits the array this instance holds.
		/// </summary>
		protected byte[] FA;
		protected byte[] FB;
		protected byte[] FP;
		protected byte[] FN;
		/// <summary>
		/// Integer read back by the H property. Its setter writes straight into it with no check,
		/// Reset sets it to 0, and Check never looks at it.
		/// </summary>
		protected int FH;
		protected byte[] FX;
		protected byte[] FY;
		protected byte[] FSeed;
		/// <summary>
		/// Written together by SetCurve and SetCurveOID and by nothing else except Reset and
		/// Assign. Later writes to P, A, X and the other properties leave them as they were, so
		/// they can stop matching the values held.
		/// </summary>
		protected int FCurve;
		protected byte[] FCurveOID;
		/// <summary>
		/// FFieldType picks the prime or binary path in the setters and in GetFieldBits. FField
		/// records which named field SetField last installed, or CUSTOM.
		/// </summary>
		protected int FFieldType;
		protected int FField;
		/// <summary>
		/// Binary-field description. SetP zeroes all five when P is empty and, on a binary type,
		/// hands them by reference to GetBinaryFieldK. Writing any of them through its property on
		/// a binary type calls UpdateP.
		/// </summary>
		protected int FK1;
		protected int FK2;
		protected int FK3;
		protected int FK4;
		protected int FM;

		/// <summary>
		/// Byte length of FP, counting null as 0. SetupCurveParameters passes this to
		/// HexStrToFieldElement for A, B, X and Y, so within a case it reflects whichever P the
		/// earlier assignments of that same case left in FP.
		/// </summary>
		private int GetPLength()
		{
			return FP != null ? FP.Length : 0;
		}

		/// <summary>
		/// Loads a built-in parameter set by numeric id. Every case writes through the properties,
		/// not the fields, so SetField, SetP and the M/K setters run with their side effects in the
		/// order written. Values a case does not assign keep what they held before. Several cases
		/// leave Seed alone, and the binary cases up to 25115 set K1–K3 but not K4. An id without a
		/// case throws EElECError with the message Unknown curve before anything is changed.
		/// </summary>
		protected void SetupCurveParameters(int Curve)
		{
			switch (Curve)
			{
				// The FIRST id marks the field custom with an unknown type and empties P only. A,
				// B, N, H, X, Y, Seed, M and K1–K4 stay as they were, and the unknown type makes
				// Check return false afterwards.
				case 25088:
					// Goes through SetField, whose CUSTOM branch records the id and leaves
					// FieldType and P untouched.
					Field = SB_CURVE_FIELD_CUSTOM;
					FieldType = SB_CURVE_FIELDTYPE_UNKNOWN;
					// FP is shortened directly with SetLength rather than through the P property.
					// SetP's zeroing of M and K1–K4 for an empty P therefore does not run here.
					SBUtils.__Global.SetLength(ref FP, 0);
					break;
				// Custom prime pattern shared by many cases. Field = CUSTOM only records the id.
				// FieldType = PRIME comes next, so the SetP call that follows skips the binary
				// derivation. P is assigned before A, B, X and Y so that GetPLength returns the
				// new P's length for them, not the previous curve's.
				case 25089:
					Field = SB_CURVE_FIELD_CUSTOM;
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					P = __Global.HexStrToFieldElement("DB7C2ABF62E35E668076BEAD208B", false, 0);
					// A, B, X and Y get the current P length as their third argument, here the
					// length of the P assigned just above. Moving any of them above the P line
					// would give them the length of whatever P was there before, or 0 after Reset.
					A = __Global.HexStrToFieldElement("DB7C2ABF62E35E668076BEAD2088", false, GetPLength());
					B = __Global.HexStrToFieldElement("659EF8BA043916EEDE8911702B22", false, GetPLength());
					// N and Seed are always converted with length argument 0, in this case and in
					// every other one, so their conversion does not depend on P.
					N = __Global.HexStrToFieldElement("DB7C2ABF62E35E7628DFAC6561C5", false, 0);
					// H is a plain int stored as given, with no derivation from or check against N
					// or the other values.
					H = 1;
					X = __Global.HexStrToFieldElement("09487239995A5EE76B55F9C2F098", false, GetPLength());
					Y = __Global.HexStrToFieldElement("A89CE5AF8724C0A23E0E0FF77500", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("00F50B028E4D696E676875615175290472783FB1", false, 0);
					break;
				// Same prime pattern as the case above with its own values. Like its neighbours it
				// overwrites every value including Seed, so switching between these cases leaves
				// nothing from the previous one.
				case 25090:
					Field = SB_CURVE_FIELD_CUSTOM;
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					P = __Global.HexStrToFieldElement("DB7C2ABF62E35E668076BEAD208B", false, 0);
					A = __Global.HexStrToFieldElement("6127C24C05F38A0AAAF65C0EF02C", false, GetPLength());
					B = __Global.HexStrToFieldElement("51DEF1815DB5ED74FCC34C85D709", false, GetPLength());
					N = __Global.HexStrToFieldElement("36DF0AAFD8B8D7597CA10520D04B", false, 0);
					H = 4;
					X = __Global.HexStrToFieldElement("4BA30AB5E892B4E1649DD0928643", false, GetPLength());
					Y = __Global.HexStrToFieldElement("ADCD46F5882E3747DEF36E956E97", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("002757A1114D696E6768756151755316C05E0BD4", false, 0);
					break;
				case 25091:
					Field = SB_CURVE_FIELD_CUSTOM;
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					P = __Global.HexStrToFieldElement("FFFFFFFDFFFFFFFFFFFFFFFFFFFFFFFF", false, 0);
					A = __Global.HexStrToFieldElement("FFFFFFFDFFFFFFFFFFFFFFFFFFFFFFFC", false, GetPLength());
					B = __Global.HexStrToFieldElement("E87579C11079F43DD824993C2CEE5ED3", false, GetPLength());
					N = __Global.HexStrToFieldElement("FFFFFFFE0000000075A30D1B9038A115", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("161FF7528B899B2D0C28607CA52C5B86", false, GetPLength());
					Y = __Global.HexStrToFieldElement("CF5AC8395BAFEB13C02DA292DDED7A83", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("000E0D4D696E6768756151750CC03A4473D03679", false, 0);
					break;
				case 25092:
					Field = SB_CURVE_FIELD_CUSTOM;
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					P = __Global.HexStrToFieldElement("FFFFFFFDFFFFFFFFFFFFFFFFFFFFFFFF", false, 0);
					A = __Global.HexStrToFieldElement("D6031998D1B3BBFEBF59CC9BBFF9AEE1", false, GetPLength());
					B = __Global.HexStrToFieldElement("5EEEFCA380D02919DC2C6558BB6D8A5D", false, GetPLength());
					N = __Global.HexStrToFieldElement("3FFFFFFF7FFFFFFFBE0024720613B5A3", false, 0);
					H = 4;
					X = __Global.HexStrToFieldElement("7B6AA5D85E572983E6FB32A7CDEBC140", false, GetPLength());
					Y = __Global.HexStrToFieldElement("27B6916A894D3AEE7106FE805FC34B44", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("004D696E67687561517512D8F03431FCE63B88F4", false, 0);
					break;
				// Follows the custom prime pattern but assigns no Seed, so Seed keeps whatever an
				// earlier curve, a direct write or Reset left there.
				case 25093:
					Field = SB_CURVE_FIELD_CUSTOM;
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					P = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFAC73", false, 0);
					A = __Global.HexStrToFieldElement("00", false, GetPLength());
					B = __Global.HexStrToFieldElement("07", false, GetPLength());
					N = __Global.HexStrToFieldElement("0100000000000000000001B8FA16DFAB9ACA16B6B3", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("3B4C382CE37AA192A4019E763036F4F5DD4D7EBB", false, GetPLength());
					Y = __Global.HexStrToFieldElement("938CF935318FDCED6BC28286531733C3F03C4FEE", false, GetPLength());
					break;
				case 25094:
					Field = SB_CURVE_FIELD_CUSTOM;
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					P = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF7FFFFFFF", false, 0);
					A = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF7FFFFFFC", false, GetPLength());
					B = __Global.HexStrToFieldElement("1C97BEFC54BD7A8B65ACF89F81D4D4ADC565FA45", false, GetPLength());
					N = __Global.HexStrToFieldElement("0100000000000000000001F4C8F927AED3CA752257", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("4A96B5688EF573284664698968C38BB913CBFC82", false, GetPLength());
					Y = __Global.HexStrToFieldElement("23A628553168947D59DCC912042351377AC5FB32", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("1053CDE42C14D696E67687561517533BF3F83345", false, 0);
					break;
				case 25095:
					Field = SB_CURVE_FIELD_CUSTOM;
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					P = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFAC73", false, 0);
					A = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFAC70", false, GetPLength());
					B = __Global.HexStrToFieldElement("B4E134D3FB59EB8BAB57274904664D5AF50388BA", false, GetPLength());
					N = __Global.HexStrToFieldElement("0100000000000000000000351EE786A818F3A1A16B", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("52DCB034293A117E1F4FF11B30F7199D3144CE6D", false, GetPLength());
					Y = __Global.HexStrToFieldElement("FEAFFEF2E331F296E071FA0DF9982CFEA7D43F2E", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("B99B99B099B323E02709A4D696E6768756151751", false, 0);
					break;
				case 25096:
					Field = SB_CURVE_FIELD_CUSTOM;
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					P = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFEE37", false, 0);
					A = __Global.HexStrToFieldElement("00", false, GetPLength());
					B = __Global.HexStrToFieldElement("03", false, GetPLength());
					N = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFE26F2FC170F69466A74DEFD8D", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("DB4FF10EC057E9AE26B07D0280B7F4341DA5D1B1EAE06C7D", false, GetPLength());
					Y = __Global.HexStrToFieldElement("9B2F2F6D9C5628A7844163D015BE86344082AA88D95E2F9D", false, GetPLength());
					break;
				// Named-field pattern. Setting Field to P192 goes through SetField, which sets
				// FieldType to PRIME and installs that field's P. The case therefore assigns
				// neither FieldType nor P itself.
				case 25097:
					Field = SB_CURVE_FIELD_P192;
					// GetPLength here returns the length of the P that SetField just stored. That
					// is why the Field line has to come first in these named cases.
					A = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFFFFFFFFFFFC", false, GetPLength());
					B = __Global.HexStrToFieldElement("64210519E59C80E70FA7E9AB72243049FEB8DEECC146B9B1", false, GetPLength());
					N = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFF99DEF836146BC9B1B4D22831", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("188DA80EB03090F67CBF20EB43A18800F4FF0AFD82FF1012", false, GetPLength());
					Y = __Global.HexStrToFieldElement("07192B95FFC8DA78631011ED6B24CDD573F977A11E794811", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("3045AE6FC8422F64ED579528D38120EAE12196D5", false, 0);
					break;
				case 25098:
					Field = SB_CURVE_FIELD_CUSTOM;
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					P = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFE56D", false, 0);
					A = __Global.HexStrToFieldElement("00", false, GetPLength());
					B = __Global.HexStrToFieldElement("05", false, GetPLength());
					N = __Global.HexStrToFieldElement("010000000000000000000000000001DCE8D2EC6184CAF0A971769FB1F7", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("A1455B334DF099DF30FC28A169A467E9E47075A90F7E650EB6B7A45C", false, GetPLength());
					Y = __Global.HexStrToFieldElement("7E089FED7FBA344282CAFBD6F7E319F7C0B0BD59E2CA4BDB556D61A5", false, GetPLength());
					break;
				// Custom prime case without Seed, like 25093; Seed retains its earlier value.
				case 25099:
					Field = SB_CURVE_FIELD_P224;
					A = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFFFFFFFFFFFFFFFFFFFE", false, GetPLength());
					B = __Global.HexStrToFieldElement("B4050A850C04B3ABF54132565044B0B7D7BFD8BA270B39432355FFB4", false, GetPLength());
					N = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFFFFFF16A2E0B8F03E13DD29455C5C2A3D", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("B70E0CBD6BB4BF7F321390B94A03C1D356C21122343280D6115C1D21", false, GetPLength());
					Y = __Global.HexStrToFieldElement("BD376388B5F723FB4C22DFE6CD4375A05A07476444D5819985007E34", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("BD71344799D5C7FCDC45B59FA3B9AB8F6A948BC5", false, 0);
					break;
				case 25100:
					Field = SB_CURVE_FIELD_CUSTOM;
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					P = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFC2F", false, 0);
					A = __Global.HexStrToFieldElement("00", false, GetPLength());
					B = __Global.HexStrToFieldElement("07", false, GetPLength());
					N = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEBAAEDCE6AF48A03BBFD25E8CD0364141", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("79BE667EF9DCBBAC55A06295CE870B07029BFCDB2DCE28D959F2815B16F81798", false, GetPLength());
					Y = __Global.HexStrToFieldElement("483ADA7726A3C4655DA4FBFC0E1108A8FD17B448A68554199C47D08FFB10D4B8", false, GetPLength());
					break;
				case 25101:
					Field = SB_CURVE_FIELD_P256;
					A = __Global.HexStrToFieldElement("FFFFFFFF00000001000000000000000000000000FFFFFFFFFFFFFFFFFFFFFFFC", false, GetPLength());
					B = __Global.HexStrToFieldElement("5AC635D8AA3A93E7B3EBBD55769886BC651D06B0CC53B0F63BCE3C3E27D2604B", false, GetPLength());
					N = __Global.HexStrToFieldElement("FFFFFFFF00000000FFFFFFFFFFFFFFFFBCE6FAADA7179E84F3B9CAC2FC632551", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("6B17D1F2E12C4247F8BCE6E563A440F277037D812DEB33A0F4A13945D898C296", false, GetPLength());
					Y = __Global.HexStrToFieldElement("4FE342E2FE1A7F9B8EE7EB4A7C0F9E162BCE33576B315ECECBB6406837BF51F5", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("C49D360886E704936A6678E1139D26B7819F7E90", false, 0);
					break;
				case 25102:
					Field = SB_CURVE_FIELD_P384;
					A = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFFFF0000000000000000FFFFFFFC", false, GetPLength());
					B = __Global.HexStrToFieldElement("B3312FA7E23EE7E4988E056BE3F82D19181D9C6EFE8141120314088F5013875AC656398D8A2ED19D2A85C8EDD3EC2AEF", false, GetPLength());
					N = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFC7634D81F4372DDF581A0DB248B0A77AECEC196ACCC52973", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("AA87CA22BE8B05378EB1C71EF320AD746E1D3B628BA79B9859F741E082542A385502F25DBF55296C3A545E3872760AB7", false, GetPLength());
					Y = __Global.HexStrToFieldElement("3617DE4A96262C6F5D9E98BF9292DC29F8F41DBD289A147CE9DA3113B5F0B8C00A60B1CE1D7E819D7A431D7C90EA0E5F", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("A335926AA319A27A1D00896A6773A4827ACDAC73", false, 0);
					break;
				case 25103:
					Field = SB_CURVE_FIELD_P521;
					A = __Global.HexStrToFieldElement("1FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFC", false, GetPLength());
					B = __Global.HexStrToFieldElement("051953EB9618E1C9A1F929A21A0B68540EEA2DA725B99B315F3B8B489918EF109E156193951EC7E937B1652C0BD3BB1BF073573DF883D2C34F1EF451FD46B503F00", false, GetPLength());
					N = __Global.HexStrToFieldElement("1FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFA51868783BF2F966B7FCC0148F709A5D03BB5C9B8899C47AEBB6FB71E91386409", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("0C6858E06B70404E9CD9E3ECB662395B4429C648139053FB521F828AF606B4D3DBAA14B5E77EFE75928FE1DC127A2FFA8DE3348B3C1856A429BF97E7E31C2E5BD66", false, GetPLength());
					Y = __Global.HexStrToFieldElement("11839296A789A3BC0045C8A5FB42C7D1BD998F54449579B446817AFBD17273E662C97EE72995EF42640C550B9013FAD0761353C7086A272C24088BE94769FD16650", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("D09E8800291CB85396CC6717393284AAA0DA64BA", false, 0);
					break;
				// Custom binary pattern. FieldType becomes BINARY before anything else, so SetM
				// and the K setters take their binary branch and call UpdateP. Field = CUSTOM
				// records the id and installs no P. P is not assigned directly, so A, B, X and Y
				// are converted with whatever P length FP has after those UpdateP calls.
				case 25104:
					FieldType = SB_CURVE_FIELDTYPE_BINARY;
					Field = SB_CURVE_FIELD_CUSTOM;
					// M, then K1, K2 and K3 in that order, each write calling UpdateP because the
					// type is already BINARY. K4 is not written here, so it keeps its previous
					// value, which is 0 after Reset.
					M = 113;  K1 = 9;  K2 = 0;   K3 = 0;
					A = __Global.HexStrToFieldElement("003088250CA6E7C7FE649CE85820F7", false, GetPLength());
					B = __Global.HexStrToFieldElement("00E8BEE4D3E2260744188BE0E9C723", false, GetPLength());
					N = __Global.HexStrToFieldElement("0100000000000000D9CCEC8A39E56F", false, 0);
					H = 2;
					X = __Global.HexStrToFieldElement("009D73616F35F4AB1407D73562C10F", false, GetPLength());
					Y = __Global.HexStrToFieldElement("00A52830277958EE84D1315ED31886", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("10E723AB14D696E6768756151756FEBF8FCB49A9", false, 0);
					break;
				case 25105:
					FieldType = SB_CURVE_FIELDTYPE_BINARY;
					Field = SB_CURVE_FIELD_CUSTOM;
					M = 113;  K1 = 9;  K2 = 0;   K3 = 0;
					A = __Global.HexStrToFieldElement("00689918DBEC7E5A0DD6DFC0AA55C7", false, GetPLength());
					B = __Global.HexStrToFieldElement("0095E9A9EC9B297BD4BF36E059184F", false, GetPLength());
					N = __Global.HexStrToFieldElement("010000000000000108789B2496AF93", false, 0);
					H = 2;
					X = __Global.HexStrToFieldElement("01A57A6A7B26CA5EF52FCDB8164797", false, GetPLength());
					Y = __Global.HexStrToFieldElement("00B3ADC94ED1FE674C06E695BABA1D", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("10C0FB15760860DEF1EEF4D696E676875615175D", false, 0);
					break;
				case 25106:
					FieldType = SB_CURVE_FIELDTYPE_BINARY;
					Field = SB_CURVE_FIELD_CUSTOM;
					M = 131;  K1 = 2;  K2 = 3;   K3 = 8;
					A = __Global.HexStrToFieldElement("07A11B09A76B562144418FF3FF8C2570B8", false, GetPLength());
					B = __Global.HexStrToFieldElement("0217C05610884B63B9C6C7291678F9D341", false, GetPLength());
					N = __Global.HexStrToFieldElement("0400000000000000023123953A9464B54D", false, 0);
					H = 2;
					X = __Global.HexStrToFieldElement("0081BAF91FDF9833C40F9C181343638399", false, GetPLength());
					Y = __Global.HexStrToFieldElement("078C6E7EA38C001F73C8134B1B4EF9E150", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("4D696E676875615175985BD3ADBADA21B43A97E2", false, 0);
					break;
				case 25107:
					FieldType = SB_CURVE_FIELDTYPE_BINARY;
					Field = SB_CURVE_FIELD_CUSTOM;
					M = 131;  K1 = 2;  K2 = 3;   K3 = 8;
					A = __Global.HexStrToFieldElement("03E5A88919D7CAFCBF415F07C2176573B2", false, GetPLength());
					B = __Global.HexStrToFieldElement("04B8266A46C55657AC734CE38F018F2192", false, GetPLength());
					N = __Global.HexStrToFieldElement("0400000000000000016954A233049BA98F", false, 0);
					H = 2;
					X = __Global.HexStrToFieldElement("0356DCD8F2F95031AD652D23951BB366A8", false, GetPLength());
					Y = __Global.HexStrToFieldElement("0648F06D867940A5366D9E265DE9EB240F", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("985BD3ADBAD4D696E676875615175A21B43A97E3", false, 0);
					break;
				// Named binary field. SetField sets FieldType to BINARY and then assigns P.
				// Because the type is already binary, SetP passes that P to GetBinaryFieldK, which
				// may overwrite M and K1–K4. The case itself assigns none of them.
				case 25108:
					Field = SB_CURVE_FIELD_B163;
					// A, B, X and Y are converted with the length of the P that SetField installed
					// for B163.
					A = __Global.HexStrToFieldElement("01", false, GetPLength());
					B = __Global.HexStrToFieldElement("01", false, GetPLength());
					N = __Global.HexStrToFieldElement("04000000000000000000020108A2E0CC0D99F8A5EF", false, 0);
					H = 2;
					X = __Global.HexStrToFieldElement("02FE13C0537BBC11ACAA07D793DE4E6D5E5C94EEE8", false, GetPLength());
					Y = __Global.HexStrToFieldElement("0289070FB05D38FF58321F2E800536D538CCDAA3D9", false, GetPLength());
					break;
				case 25109:
					Field = SB_CURVE_FIELD_B163;
					A = __Global.HexStrToFieldElement("07B6882CAAEFA84F9554FF8428BD88E246D2782AE2", false, GetPLength());
					B = __Global.HexStrToFieldElement("0713612DCDDCB40AAB946BDA29CA91F73AF958AFD9", false, GetPLength());
					N = __Global.HexStrToFieldElement("03FFFFFFFFFFFFFFFFFFFF48AAB689C29CA710279B", false, 0);
					H = 2;
					X = __Global.HexStrToFieldElement("0369979697AB43897789566789567F787A7876A654", false, GetPLength());
					Y = __Global.HexStrToFieldElement("00435EDB42EFAFB2989D51FEFCE3C80988F41FF883", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("24B7B137C8A14D696E6768756151756FD0DA2E5C", false, 0);
					break;
				case 25110:
					Field = SB_CURVE_FIELD_B163;
					A = __Global.HexStrToFieldElement("01", false, GetPLength());
					B = __Global.HexStrToFieldElement("020A601907B8C953CA1481EB10512F78744A3205FD", false, GetPLength());
					N = __Global.HexStrToFieldElement("040000000000000000000292FE77E70C12A4234C33", false, 0);
					H = 2;
					X = __Global.HexStrToFieldElement("03F0EBA16286A2D57EA0991168D4994637E8343E36", false, GetPLength());
					Y = __Global.HexStrToFieldElement("D51FBC6C71A0094FA2CDD545B11C5C0C797324F1", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("85E25BFE5C86226CDB12016F7553F9D0E693A268", false, 0);
					break;
				case 25111:
					FieldType = SB_CURVE_FIELDTYPE_BINARY;
					Field = SB_CURVE_FIELD_CUSTOM;
					M = 193;  K1 = 15;  K2 = 0;   K3 = 0;
					A = __Global.HexStrToFieldElement("0017858FEB7A98975169E171F77B4087DE098AC8A911DF7B01", false, GetPLength());
					B = __Global.HexStrToFieldElement("00FDFB49BFE6C3A89FACADAA7A1E5BBC7CC1C2E5D831478814", false, GetPLength());
					N = __Global.HexStrToFieldElement("01000000000000000000000000C7F34A778F443ACC920EBA49", false, 0);
					H = 2;
					X = __Global.HexStrToFieldElement("01F481BC5F0FF84A74AD6CDF6FDEF4BF6179625372D8C0C5E1", false, GetPLength());
					Y = __Global.HexStrToFieldElement("0025E399F2903712CCF3EA9E3A1AD17FB0B3201B6AF7CE1B05", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("103FAEC74D696E676875615175777FC5B191EF30", false, 0);
					break;
				case 25112:
					FieldType = SB_CURVE_FIELDTYPE_BINARY;
					Field = SB_CURVE_FIELD_CUSTOM;
					M = 193;  K1 = 15;  K2 = 0;   K3 = 0;
					A = __Global.HexStrToFieldElement("0163F35A5137C2CE3EA6ED8667190B0BC43ECD69977702709B", false, GetPLength());
					B = __Global.HexStrToFieldElement("00C9BB9E8927D4D64C377E2AB2856A5B16E3EFB7F61D4316AE", false, GetPLength());
					N = __Global.HexStrToFieldElement("010000000000000000000000015AAB561B005413CCD4EE99D5", false, 0);
					H = 2;
					X = __Global.HexStrToFieldElement("00D9B67D192E0367C803F39E1A7E82CA14A651350AAE617E8F", false, GetPLength());
					Y = __Global.HexStrToFieldElement("01CE94335607C304AC29E7DEFBD9CA01F596F927224CDECF6C", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("10B7B4D696E676875615175137C8A16FD0DA2211", false, 0);
					break;
				// Named binary case without Seed. Seed stays as it was, as in the other cases that
				// omit it.
				case 25113:
					Field = SB_CURVE_FIELD_B233;
					A = __Global.HexStrToFieldElement("00", false, GetPLength());
					B = __Global.HexStrToFieldElement("01", false, GetPLength());
					N = __Global.HexStrToFieldElement("8000000000000000000000000000069D5BB915BCD46EFB1AD5F173ABDF", false, 0);
					H = 4;
					X = __Global.HexStrToFieldElement("017232BA853A7E731AF129F22FF4149563A419C26BF50A4C9D6EEFAD6126", false, GetPLength());
					Y = __Global.HexStrToFieldElement("01DB537DECE819B7F70F555A67C427A8CD9BF18AEB9B56E0C11056FAE6A3", false, GetPLength());
					break;
				case 25114:
					Field = SB_CURVE_FIELD_B233;
					A = __Global.HexStrToFieldElement("01", false, GetPLength());
					B = __Global.HexStrToFieldElement("66647EDE6C332C7F8C0923BB58213B333B20E9CE4281FE115F7D8F90AD", false, GetPLength());
					N = __Global.HexStrToFieldElement("01000000000000000000000000000013E974E72F8A6922031D2603CFE0D7", false, 0);
					H = 2;
					X = __Global.HexStrToFieldElement("FAC9DFCBAC8313BB2139F1BB755FEF65BC391F8B36F8F8EB7371FD558B", false, GetPLength());
					Y = __Global.HexStrToFieldElement("01006A08A41903350678E58528BEBF8A0BEFF867A7CA36716F7E01F81052", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("74D59FF07F6B413D0EA14B344B20A2DB049B50C3", false, 0);
					break;
				// Custom binary case that, like the named ones, omits Seed. K4 is again not
				// written.
				case 25115:
					FieldType = SB_CURVE_FIELDTYPE_BINARY;
					Field = SB_CURVE_FIELD_CUSTOM;
					M = 239;  K1 = 158;  K2 = 0;   K3 = 0;
					A = __Global.HexStrToFieldElement("00", false, GetPLength());
					B = __Global.HexStrToFieldElement("01", false, GetPLength());
					N = __Global.HexStrToFieldElement("2000000000000000000000000000005A79FEC67CB6E91F1C1DA800E478A5", false, 0);
					H = 4;
					X = __Global.HexStrToFieldElement("29A0B6A887A983E9730988A68727A8B2D126C44CC2CC7B2A6555193035DC", false, GetPLength());
					Y = __Global.HexStrToFieldElement("76310804F12E549BDB011C103089E73510ACB275FC312A5DC6B76553F0CA", false, GetPLength());
					break;
				case 25116:
					Field = SB_CURVE_FIELD_B283;
					A = __Global.HexStrToFieldElement("00", false, GetPLength());
					B = __Global.HexStrToFieldElement("01", false, GetPLength());
					N = __Global.HexStrToFieldElement("01FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFE9AE2ED07577265DFF7F94451E061E163C61", false, 0);
					H = 4;
					X = __Global.HexStrToFieldElement("0503213F78CA44883F1A3B8162F188E553CD265F23C1567A16876913B0C2AC2458492836", false, GetPLength());
					Y = __Global.HexStrToFieldElement("01CCDA380F1C9E318D90F95D07E5426FE87E45C0E8184698E45962364E34116177DD2259", false, GetPLength());
					break;
				case 25117:
					Field = SB_CURVE_FIELD_B283;
					A = __Global.HexStrToFieldElement("01", false, GetPLength());
					B = __Global.HexStrToFieldElement("027B680AC8B8596DA5A4AF8A19A0303FCA97FD7645309FA2A581485AF6263E313B79A2F5", false, GetPLength());
					N = __Global.HexStrToFieldElement("03FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEF90399660FC938A90165B042A7CEFADB307", false, 0);
					H = 2;
					X = __Global.HexStrToFieldElement("05F939258DB7DD90E1934F8C70B0DFEC2EED25B8557EAC9C80E2E198F8CDBECD86B12053", false, GetPLength());
					Y = __Global.HexStrToFieldElement("03676854FE24141CB98FE6D4B20D02B4516FF702350EDDB0826779C813F0DF45BE8112F4", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("77E2B07370EB0F832A6DD5B62DFC88CD06BB84BE", false, 0);
					break;
				case 25118:
					Field = SB_CURVE_FIELD_B409;
					A = __Global.HexStrToFieldElement("00", false, GetPLength());
					B = __Global.HexStrToFieldElement("01", false, GetPLength());
					N = __Global.HexStrToFieldElement("007FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFE5F83B2D4EA20400EC4557D5ED3E3E7CA5B4B5C83B8E01E5FCF", false, 0);
					H = 4;
					X = __Global.HexStrToFieldElement("0060F05F658F49C1AD3AB1890F7184210EFD0987E307C84C27ACCFB8F9F67CC2C460189EB5AAAA62EE222EB1B35540CFE9023746", false, GetPLength());
					Y = __Global.HexStrToFieldElement("01E369050B7C4E42ACBA1DACBF04299C3460782F918EA427E6325165E9EA10E3DA5F6C42E9C55215AA9CA27A5863EC48D8E0286B", false, GetPLength());
					break;
				case 25119:
					Field = SB_CURVE_FIELD_B409;
					A = __Global.HexStrToFieldElement("01", false, GetPLength());
					B = __Global.HexStrToFieldElement("0021A5C2C8EE9FEB5C4B9A753B7B476B7FD6422EF1F3DD674761FA99D6AC27C8A9A197B272822F6CD57A55AA4F50AE317B13545F", false, GetPLength());
					N = __Global.HexStrToFieldElement("010000000000000000000000000000000000000000000000000001E2AAD6A612F33307BE5FA47C3C9E052F838164CD37D9A21173", false, 0);
					H = 2;
					X = __Global.HexStrToFieldElement("015D4860D088DDB3496B0C6064756260441CDE4AF1771D4DB01FFE5B34E59703DC255A868A1180515603AEAB60794E54BB7996A7", false, GetPLength());
					Y = __Global.HexStrToFieldElement("0061B1CFAB6BE5F32BBFA78324ED106A7636B9C5A7BD198D0158AA4F5488D08F38514F1FDF4B4F40D2181B3681C364BA0273C706", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("4099B5A457F9D69F79213D094C4BCD4D4262210B", false, 0);
					break;
				case 25120:
					Field = SB_CURVE_FIELD_B571;
					A = __Global.HexStrToFieldElement("00", false, GetPLength());
					B = __Global.HexStrToFieldElement("01", false, GetPLength());
					N = __Global.HexStrToFieldElement("020000000000000000000000000000000000000000000000000000000000000000000000131850E1F19A63E4B391A8DB917F4138B630D84BE5D639381E91DEB45CFE778F637C1001", false, 0);
					H = 4;
					X = __Global.HexStrToFieldElement("026EB7A859923FBC82189631F8103FE4AC9CA2970012D5D46024804801841CA44370958493B205E647DA304DB4CEB08CBBD1BA39494776FB988B47174DCA88C7E2945283A01C8972", false, GetPLength());
					Y = __Global.HexStrToFieldElement("0349DC807F4FBF374F4AEADE3BCA95314DD58CEC9F307A54FFC61EFC006D8A2C9D4979C0AC44AEA74FBEBBB9F772AEDCB620B01A7BA7AF1B320430C8591984F601CD4C143EF1C7A3", false, GetPLength());
					break;
				case 25121:
					Field = SB_CURVE_FIELD_B571;
					A = __Global.HexStrToFieldElement("01", false, GetPLength());
					B = __Global.HexStrToFieldElement("02F40E7E2221F295DE297117B7F3D62F5C6A97FFCB8CEFF1CD6BA8CE4A9A18AD84FFABBD8EFA59332BE7AD6756A66E294AFD185A78FF12AA520E4DE739BACA0C7FFEFF7F2955727A", false, GetPLength());
					N = __Global.HexStrToFieldElement("03FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFE661CE18FF55987308059B186823851EC7DD9CA1161DE93D5174D66E8382E9BB2FE84E47", false, 0);
					H = 2;
					X = __Global.HexStrToFieldElement("0303001D34B856296C16C0D40D3CD7750A93D1D2955FA80AA5F40FC8DB7B2ABDBDE53950F4C0D293CDD711A35B67FB1499AE60038614F1394ABFA3B4C850D927E1E7769C8EEC2D19", false, GetPLength());
					Y = __Global.HexStrToFieldElement("037BF27342DA639B6DCCFFFEB73D69D78C6C27A6009CBBCA1980F8533921E8A684423E43BAB08A576291AF8F461BB2A8B3531D2F0485C19B16E2F1516E23DD3C1A4827AF1B8AC15B", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("2AA058F73A0E33AB486B0F610410C53A7F132310", false, 0);
					break;
				case 25122:
					// Custom prime sets resume here with FieldType written before Field. The order
					// of those two lines has no effect, because Field = CUSTOM changes neither
					// FieldType nor P; what matters is that both come before P.
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					Field = SB_CURVE_FIELD_CUSTOM;
					P = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFFFFFFFFFFFF", false, 0);
					A = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFFFFFFFFFFFC", false, GetPLength());
					B = __Global.HexStrToFieldElement("CC22D6DFB95C6B25E49C0D6364A4E5980C393AA21668D953", false, GetPLength());
					N = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFE5FB1A724DC80418648D8DD31", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("EEA2BAE7E1497842F2DE7769CFE9C989C072AD696F48034A", false, GetPLength());
					Y = __Global.HexStrToFieldElement("6574D11D69B6EC7A672BB82A083DF2F2B0847DE970B2DE15", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("31A92EE2029FD10D901B113E990710F0D21AC6B6", false, 0);
					break;
				case 25123:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					Field = SB_CURVE_FIELD_CUSTOM;
					P = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFFFFFFFFFFFF", false, 0);
					A = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFFFFFFFFFFFC", false, GetPLength());
					B = __Global.HexStrToFieldElement("22123DC2395A05CAA7423DAECCC94760A7D462256BD56916", false, GetPLength());
					N = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFF7A62D031C83F4294F640EC13", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("7D29778100C65A1DA1783716588DCE2B8B4AEE8E228F1896", false, GetPLength());
					Y = __Global.HexStrToFieldElement("38A90F22637337334B49DCB66A6DC8F9978ACA7648A943B0", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("C469684435DEB378C4B65CA9591E2A5763059A2E", false, 0);
					break;
				case 25124:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					Field = SB_CURVE_FIELD_CUSTOM;
					P = __Global.HexStrToFieldElement("7FFFFFFFFFFFFFFFFFFFFFFF7FFFFFFFFFFF8000000000007FFFFFFFFFFF", false, 0);
					A = __Global.HexStrToFieldElement("7FFFFFFFFFFFFFFFFFFFFFFF7FFFFFFFFFFF8000000000007FFFFFFFFFFC", false, GetPLength());
					B = __Global.HexStrToFieldElement("6B016C3BDCF18941D0D654921475CA71A9DB2FB27D1D37796185C2942C0A", false, GetPLength());
					N = __Global.HexStrToFieldElement("7FFFFFFFFFFFFFFFFFFFFFFF7FFFFF9E5E9A9F5D9071FBD1522688909D0B", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("0FFA963CDCA8816CCC33B8642BEDF905C3D358573D3F27FBBD3B3CB9AAAF", false, GetPLength());
					Y = __Global.HexStrToFieldElement("7DEBE8E4E90A5DAE6E4054CA530BA04654B36818CE226B39FCCB7B02F1AE", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("E43BB460F0B80CC0C0B075798E948060F8321B7D", false, 0);
					break;
				case 25125:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					Field = SB_CURVE_FIELD_CUSTOM;
					P = __Global.HexStrToFieldElement("7FFFFFFFFFFFFFFFFFFFFFFF7FFFFFFFFFFF8000000000007FFFFFFFFFFF", false, 0);
					A = __Global.HexStrToFieldElement("7FFFFFFFFFFFFFFFFFFFFFFF7FFFFFFFFFFF8000000000007FFFFFFFFFFC", false, GetPLength());
					B = __Global.HexStrToFieldElement("617FAB6832576CBBFED50D99F0249C3FEE58B94BA0038C7AE84C8C832F2C", false, GetPLength());
					N = __Global.HexStrToFieldElement("7FFFFFFFFFFFFFFFFFFFFFFF800000CFA7E8594377D414C03821BC582063", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("38AF09D98727705120C921BB5E9E26296A3CDCF2F35757A0EAFD87B830E7", false, GetPLength());
					Y = __Global.HexStrToFieldElement("5B0125E4DBEA0EC7206DA0FC01D9B081329FB555DE6EF460237DFF8BE4BA", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("E8B4011604095303CA3B8099982BE09FCB9AE616", false, 0);
					break;
				case 25126:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					Field = SB_CURVE_FIELD_CUSTOM;
					P = __Global.HexStrToFieldElement("7FFFFFFFFFFFFFFFFFFFFFFF7FFFFFFFFFFF8000000000007FFFFFFFFFFF", false, 0);
					A = __Global.HexStrToFieldElement("7FFFFFFFFFFFFFFFFFFFFFFF7FFFFFFFFFFF8000000000007FFFFFFFFFFC", false, GetPLength());
					B = __Global.HexStrToFieldElement("255705FA2A306654B1F4CB03D6A750A30C250102D4988717D9BA15AB6D3E", false, GetPLength());
					N = __Global.HexStrToFieldElement("7FFFFFFFFFFFFFFFFFFFFFFF7FFFFF975DEB41B3A6057C3C432146526551", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("6768AE8E18BB92CFCF005C949AA2C6D94853D0E660BBF854B1C9505FE95A", false, GetPLength());
					Y = __Global.HexStrToFieldElement("1607E6898F390C06BC1D552BAD226F3B6FCFE48B6E818499AF18E3ED6CF3", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("7D7374168FFE3471B60A857686A19475D3BFA2FF", false, 0);
					break;
				// From this case onward the custom binary cases also assign K4, setting it to 0.
				// Each of the five writes calls UpdateP, since the type was made BINARY first.
				case 25127:
					FieldType = SB_CURVE_FIELDTYPE_BINARY;
					Field = SB_CURVE_FIELD_CUSTOM;
					M = 163;  K1 = 1;  K2 = 2;   K3 = 8;   K4 = 0;
					A = __Global.HexStrToFieldElement("072546B5435234A422E0789675F432C89435DE5242", false, GetPLength());
					B = __Global.HexStrToFieldElement("00C9517D06D5240D3CFF38C74B20B6CD4D6F9DD4D9", false, GetPLength());
					N = __Global.HexStrToFieldElement("0400000000000000000001E60FC8821CC74DAEAFC1", false, 0);
					H = 2;
					X = __Global.HexStrToFieldElement("07AF69989546103D79329FCC3D74880F33BBE803CB", false, GetPLength());
					Y = __Global.HexStrToFieldElement("01EC23211B5966ADEA1D3F87F7EA5848AEF0B7CA9F", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("D2C0FB15760860DEF1EEF4D696E6768756151754", false, 0);
					break;
				case 25128:
					FieldType = SB_CURVE_FIELDTYPE_BINARY;
					Field = SB_CURVE_FIELD_CUSTOM;
					M = 163;  K1 = 1;  K2 = 2;   K3 = 8;   K4 = 0;
					A = __Global.HexStrToFieldElement("0108B39E77C4B108BED981ED0E890E117C511CF072", false, GetPLength());
					B = __Global.HexStrToFieldElement("0667ACEB38AF4E488C407433FFAE4F1C811638DF20", false, GetPLength());
					N = __Global.HexStrToFieldElement("03FFFFFFFFFFFFFFFFFFFDF64DE1151ADBB78F10A7", false, 0);
					H = 2;
					X = __Global.HexStrToFieldElement("0024266E4EB5106D0A964D92C4860E2671DB9B6CC5", false, GetPLength());
					Y = __Global.HexStrToFieldElement("079F684DDF6684C5CD258B3890021B2386DFD19FC5", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("53814C050D44D696E67687561517580CA4E29FFD", false, 0);
					break;
				case 25129:
					FieldType = SB_CURVE_FIELDTYPE_BINARY;
					Field = SB_CURVE_FIELD_CUSTOM;
					M = 163;  K1 = 1;  K2 = 2;   K3 = 8;   K4 = 0;
					A = __Global.HexStrToFieldElement("07A526C63D3E25A256A007699F5447E32AE456B50E", false, GetPLength());
					B = __Global.HexStrToFieldElement("03F7061798EB99E238FD6F1BF95B48FEEB4854252B", false, GetPLength());
					N = __Global.HexStrToFieldElement("03FFFFFFFFFFFFFFFFFFFE1AEE140F110AFF961309", false, 0);
					H = 2;
					X = __Global.HexStrToFieldElement("02F9F87B7C574D0BDECF8A22E6524775F98CDEBDCB", false, GetPLength());
					Y = __Global.HexStrToFieldElement("05B935590C155E17EA48EB3FF3718B893DF59A05D0", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("50CBF1D95CA94D696E676875615175F16A36A3B8", false, 0);
					break;
				case 25130:
					FieldType = SB_CURVE_FIELDTYPE_BINARY;
					Field = SB_CURVE_FIELD_CUSTOM;
					// The setters accept any non-negative K value with no comparison against M.
					// The only rule they enforce is that negative values are dropped.
					M = 176;  K1 = 1;  K2 = 2;   K3 = 43;   K4 = 0;
					A = __Global.HexStrToFieldElement("E4E6DB2995065C407D9D39B8D0967B96704BA8E9C90B", false, GetPLength());
					B = __Global.HexStrToFieldElement("5DDA470ABE6414DE8EC133AE28E9BBD7FCEC0AE0FFF2", false, GetPLength());
					N = __Global.HexStrToFieldElement("010092537397ECA4F6145799D62B0A19CE06FE26AD", false, 0);
					H = 65390;
					X = __Global.HexStrToFieldElement("8D16C2866798B600F9F08BB4A8E860F3298CE04A5798", false, GetPLength());
					Y = __Global.HexStrToFieldElement("6FA4539C2DADDDD6BAB5167D61B436E1D92BB16A562C", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("", false, 0);
					break;
				case 25131:
					FieldType = SB_CURVE_FIELDTYPE_BINARY;
					Field = SB_CURVE_FIELD_CUSTOM;
					M = 191;  K1 = 9;  K2 = 0;   K3 = 0;   K4 = 0;
					A = __Global.HexStrToFieldElement("2866537B676752636A68F56554E12640276B649EF7526267", false, GetPLength());
					B = __Global.HexStrToFieldElement("2E45EF571F00786F67B0081B9495A3D95462F5DE0AA185EC", false, GetPLength());
					N = __Global.HexStrToFieldElement("40000000000000000000000004A20E90C39067C893BBB9A5", false, 0);
					H = 2;
					X = __Global.HexStrToFieldElement("36B3DAF8A23206F9C4F299D7B21A9C369137F2C84AE1AA0D", false, GetPLength());
					Y = __Global.HexStrToFieldElement("765BE73433B3F95E332932E70EA245CA2418EA0EF98018FB", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("4E13CA542744D696E67687561517552F279A8C84", false, 0);
					break;
				case 25132:
					FieldType = SB_CURVE_FIELDTYPE_BINARY;
					Field = SB_CURVE_FIELD_CUSTOM;
					M = 191;  K1 = 9;  K2 = 0;   K3 = 0;   K4 = 0;
					A = __Global.HexStrToFieldElement("401028774D7777C7B7666D1366EA432071274F89FF01E718", false, GetPLength());
					B = __Global.HexStrToFieldElement("0620048D28BCBD03B6249C99182B7C8CD19700C362C46A01", false, GetPLength());
					N = __Global.HexStrToFieldElement("20000000000000000000000050508CB89F652824E06B8173", false, 0);
					H = 4;
					X = __Global.HexStrToFieldElement("3809B2B7CC1B28CC5A87926AAD83FD28789E81E2C9E3BF10", false, GetPLength());
					Y = __Global.HexStrToFieldElement("17434386626D14F3DBF01760D9213A3E1CF37AEC437D668A", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("0871EF2FEF24D696E6768756151758BEE0D95C15", false, 0);
					break;
				case 25133:
					FieldType = SB_CURVE_FIELDTYPE_BINARY;
					Field = SB_CURVE_FIELD_CUSTOM;
					M = 191;  K1 = 9;  K2 = 0;   K3 = 0;   K4 = 0;
					A = __Global.HexStrToFieldElement("6C01074756099122221056911C77D77E77A777E7E7E77FCB", false, GetPLength());
					B = __Global.HexStrToFieldElement("71FE1AF926CF847989EFEF8DB459F66394D90F32AD3F15E8", false, GetPLength());
					N = __Global.HexStrToFieldElement("155555555555555555555555610C0B196812BFB6288A3EA3", false, 0);
					H = 6;
					X = __Global.HexStrToFieldElement("375D4CE24FDE434489DE8746E71786015009E66E38A926DD", false, GetPLength());
					Y = __Global.HexStrToFieldElement("545A39176196575D985999366E6AD34CE0A77CD7127B06BE", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("E053512DC684D696E676875615175067AE786D1F", false, 0);
					break;
				// Ids 25134 and 25135 have no case and fall to the default throw, although Check's
				// range test would accept them as FCurve.
				case 25136:
					FieldType = SB_CURVE_FIELDTYPE_BINARY;
					Field = SB_CURVE_FIELD_CUSTOM;
					M = 208;  K1 = 1;  K2 = 2;   K3 = 83;   K4 = 0;
					A = __Global.HexStrToFieldElement("0000000000000000000000000000000000000000000000000000", false, GetPLength());
					B = __Global.HexStrToFieldElement("C8619ED45A62E6212E1160349E2BFA844439FAFC2A3FD1638F9E", false, GetPLength());
					N = __Global.HexStrToFieldElement("0101BAF95C9723C57B6C21DA2EFF2D5ED588BDD5717E212F9D", false, 0);
					H = 65096;
					X = __Global.HexStrToFieldElement("89FDFBE4ABE193DF9559ECF07AC0CE78554E2784EB8C1ED1A57A", false, GetPLength());
					Y = __Global.HexStrToFieldElement("0F55B51A06E78E9AC38A035FF520D8B01781BEB1A6BB08617DE3", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("", false, 0);
					break;
				case 25137:
					FieldType = SB_CURVE_FIELDTYPE_BINARY;
					Field = SB_CURVE_FIELD_CUSTOM;
					M = 239;  K1 = 36;  K2 = 0;   K3 = 0;   K4 = 0;
					A = __Global.HexStrToFieldElement("32010857077C5431123A46B808906756F543423E8D27877578125778AC76", false, GetPLength());
					B = __Global.HexStrToFieldElement("790408F2EEDAF392B012EDEFB3392F30F4327C0CA3F31FC383C422AA8C16", false, GetPLength());
					N = __Global.HexStrToFieldElement("2000000000000000000000000000000F4D42FFE1492A4993F1CAD666E447", false, 0);
					H = 4;
					X = __Global.HexStrToFieldElement("57927098FA932E7C0A96D3FD5B706EF7E5F5C156E16B7E7C86038552E91D", false, GetPLength());
					Y = __Global.HexStrToFieldElement("61D8EE5077C33FECF6F1A16B268DE469C3C7744EA9A971649FC7A9616305", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("D34B9A4D696E676875615175CA71B920BFEFB05D", false, 0);
					break;
				case 25138:
					FieldType = SB_CURVE_FIELDTYPE_BINARY;
					Field = SB_CURVE_FIELD_CUSTOM;
					M = 239;  K1 = 36;  K2 = 0;   K3 = 0;   K4 = 0;
					A = __Global.HexStrToFieldElement("4230017757A767FAE42398569B746325D45313AF0766266479B75654E65F", false, GetPLength());
					B = __Global.HexStrToFieldElement("5037EA654196CFF0CD82B2C14A2FCF2E3FF8775285B545722F03EACDB74B", false, GetPLength());
					N = __Global.HexStrToFieldElement("1555555555555555555555555555553C6F2885259C31E3FCDF154624522D", false, 0);
					H = 6;
					X = __Global.HexStrToFieldElement("28F9D04E900069C8DC47A08534FE76D2B900B7D7EF31F5709F200C4CA205", false, GetPLength());
					Y = __Global.HexStrToFieldElement("5667334C45AFF3B5A03BAD9DD75E2C71A99362567D5453F7FA6E227EC833", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("2AA6982FDFA4D696E676875615175D266727277D", false, 0);
					break;
				case 25139:
					FieldType = SB_CURVE_FIELDTYPE_BINARY;
					Field = SB_CURVE_FIELD_CUSTOM;
					M = 239;  K1 = 36;  K2 = 0;   K3 = 0;   K4 = 0;
					A = __Global.HexStrToFieldElement("01238774666A67766D6676F778E676B66999176666E687666D8766C66A9F", false, GetPLength());
					B = __Global.HexStrToFieldElement("6A941977BA9F6A435199ACFC51067ED587F519C5ECB541B8E44111DE1D40", false, GetPLength());
					N = __Global.HexStrToFieldElement("0CCCCCCCCCCCCCCCCCCCCCCCCCCCCCAC4912D2D9DF903EF9888B8A0E4CFF", false, 0);
					H = 10;
					X = __Global.HexStrToFieldElement("70F6E9D04D289C4E89913CE3530BFDE903977D42B146D539BF1BDE4E9C92", false, GetPLength());
					Y = __Global.HexStrToFieldElement("2E5A0EAF6E5E1305B9004DCE5C0ED7FE59A35608F33837C816D80B79F461", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("9E076F4D696E676875615175E11E9FDD77F92041", false, 0);
					break;
				// Ids 25140 and 25141 likewise have no case and reach the default throw.
				case 25142:
					FieldType = SB_CURVE_FIELDTYPE_BINARY;
					Field = SB_CURVE_FIELD_CUSTOM;
					M = 272;  K1 = 1;  K2 = 3;   K3 = 56;   K4 = 0;
					A = __Global.HexStrToFieldElement("91A091F03B5FBA4AB2CCF49C4EDD220FB028712D42BE752B2C40094DBACDB586FB20", false, GetPLength());
					B = __Global.HexStrToFieldElement("7167EFC92BB2E3CE7C8AAAFF34E12A9C557003D7C73A6FAF003F99F6CC8482E540F7", false, GetPLength());
					N = __Global.HexStrToFieldElement("0100FAF51354E0E39E4892DF6E319C72C8161603FA45AA7B998A167B8F1E629521", false, 0);
					H = 65286;
					X = __Global.HexStrToFieldElement("6108BABB2CEEBCF787058A056CBE0CFE622D7723A289E08A07AE13EF0D10D171DD8D", false, GetPLength());
					Y = __Global.HexStrToFieldElement("10C7695716851EEF6BA7F6872E6142FBD241B830FF5EFCACECCAB05E02005DDE9D23", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("", false, 0);
					break;
				case 25143:
					FieldType = SB_CURVE_FIELDTYPE_BINARY;
					Field = SB_CURVE_FIELD_CUSTOM;
					M = 304;  K1 = 1;  K2 = 2;   K3 = 11;   K4 = 0;
					A = __Global.HexStrToFieldElement("FD0D693149A118F651E6DCE6802085377E5F882D1B510B44160074C1288078365A0396C8E681", false, GetPLength());
					B = __Global.HexStrToFieldElement("BDDB97E555A50A908E43B01C798EA5DAA6788F1EA2794EFCF57166B8C14039601E55827340BE", false, GetPLength());
					N = __Global.HexStrToFieldElement("0101D556572AABAC800101D556572AABAC8001022D5C91DD173F8FB561DA6899164443051D", false, 0);
					H = 65070;
					X = __Global.HexStrToFieldElement("197B07845E9BE2D96ADB0F5F3C7F2CFFBD7A3EB8B6FEC35C7FD67F26DDF6285A644F740A2614", false, GetPLength());
					Y = __Global.HexStrToFieldElement("E19FBEB76E0DA171517ECF401B50289BF014103288527A9B416A105E80260B549FDC1B92C03B", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("", false, 0);
					break;
				case 25144:
					FieldType = SB_CURVE_FIELDTYPE_BINARY;
					Field = SB_CURVE_FIELD_CUSTOM;
					M = 359;  K1 = 68;  K2 = 0;   K3 = 0;   K4 = 0;
					A = __Global.HexStrToFieldElement("5667676A654B20754F356EA92017D946567C46675556F19556A04616B567D223A5E05656FB549016A96656A557", false, GetPLength());
					B = __Global.HexStrToFieldElement("2472E2D0197C49363F1FE7F5B6DB075D52B6947D135D8CA445805D39BC345626089687742B6329E70680231988", false, GetPLength());
					N = __Global.HexStrToFieldElement("01AF286BCA1AF286BCA1AF286BCA1AF286BCA1AF286BC9FB8F6B85C556892C20A7EB964FE7719E74F490758D3B", false, 0);
					H = 76;
					X = __Global.HexStrToFieldElement("3C258EF3047767E7EDE0F1FDAA79DAEE3841366A132E163ACED4ED2401DF9C6BDCDE98E8E707C07A2239B1B097", false, GetPLength());
					Y = __Global.HexStrToFieldElement("53D7E08529547048121E9C95F3791DD804963948F34FAE7BF44EA82365DC7868FE57E4AE2DE211305A407104BD", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("2B354920B724D696E67687561517585BA1332DC6", false, 0);
					break;
				case 25145:
					FieldType = SB_CURVE_FIELDTYPE_BINARY;
					Field = SB_CURVE_FIELD_CUSTOM;
					M = 368;  K1 = 1;  K2 = 2;   K3 = 85;   K4 = 0;
					A = __Global.HexStrToFieldElement("E0D2EE25095206F5E2A4F9ED229F1F256E79A0E2B455970D8D0D865BD94778C576D62F0AB7519CCD2A1A906AE30D", false, GetPLength());
					B = __Global.HexStrToFieldElement("FC1217D4320A90452C760A58EDCD30C8DD069B3C34453837A34ED50CB54917E1C2112D84D164F444F8F74786046A", false, GetPLength());
					N = __Global.HexStrToFieldElement("010090512DA9AF72B08349D98A5DD4C7B0532ECA51CE03E2D10F3B7AC579BD87E909AE40A6F131E9CFCE5BD967", false, 0);
					H = 65392;
					X = __Global.HexStrToFieldElement("1085E2755381DCCCE3C1557AFA10C2F0C0C2825646C5B34A394CBCFA8BC16B22E7E789E927BE216F02E1FB136A5F", false, GetPLength());
					Y = __Global.HexStrToFieldElement("7B3EB1BDDCBA62D5D8B2059B525797FC73822C59059C623A45FF3843CEE8F87CD1855ADAA81E2A0750B80FDA2310", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("", false, 0);
					break;
				case 25146:
					FieldType = SB_CURVE_FIELDTYPE_BINARY;
					Field = SB_CURVE_FIELD_CUSTOM;
					M = 431;  K1 = 120;  K2 = 0;   K3 = 0;   K4 = 0;
					A = __Global.HexStrToFieldElement("1A827EF00DD6FC0E234CAF046C6A5D8A85395B236CC4AD2CF32A0CADBDC9DDF620B0EB9906D0957F6C6FEACD615468DF104DE296CD8F", false, GetPLength());
					B = __Global.HexStrToFieldElement("10D9B4A3D9047D8B154359ABFB1B7F5485B04CEB868237DDC9DEDA982A679A5A919B626D4E50A8DD731B107A9962381FB5D807BF2618", false, GetPLength());
					N = __Global.HexStrToFieldElement("0340340340340340340340340340340340340340340340340340340323C313FAB50589703B5EC68D3587FEC60D161CC149C1AD4A91", false, 0);
					H = 10080;
					X = __Global.HexStrToFieldElement("120FC05D3C67A99DE161D2F4092622FECA701BE4F50F4758714E8A87BBF2A658EF8C21E7C5EFE965361F6C2999C0C247B0DBD70CE6B7", false, GetPLength());
					Y = __Global.HexStrToFieldElement("20D0AF8903A96F8D5FA2C255745D3C451B302C9346D9B7E485E7BCE41F6B591F3E8F6ADDCBB0BC4C2F947A7DE1A89B625D6A598B3760", false, GetPLength());
					Seed = __Global.HexStrToFieldElement("", false, 0);
					break;
				// Every case from here to LAST is a custom prime set in the order FieldType,
				// Field, P, then the rest. None of them assigns Seed, so Seed carries over from
				// before.
				case 25147:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					Field = SB_CURVE_FIELD_CUSTOM;
					P = __Global.HexStrToFieldElement("8000000000000000000000000000000000000000000000000000000000000431", false, 0);
					A = __Global.HexStrToFieldElement("07", false, GetPLength());
					B = __Global.HexStrToFieldElement("5FBFF498AA938CE739B8E022FBAFEF40563F6E6A3472FC2A514C0CE9DAE23B7E", false, GetPLength());
					N = __Global.HexStrToFieldElement("8000000000000000000000000000000150FE8A1892976154C59CFC193ACCF5B3", false, 0);
					H = 2;
					X = __Global.HexStrToFieldElement("0000000000000000000000000000000000000000000000000000000000000002", false, GetPLength());
					Y = __Global.HexStrToFieldElement("08E2A8A0E65147D4BD6316030E16D19C85C97F0A9CA267122B96ABBCEA7E8FC8", false, GetPLength());
					break;
				// Same layout as the case above. The length passed for A, B, X and Y is again the
				// length of the P set on the next line.
				case 25148:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					Field = SB_CURVE_FIELD_CUSTOM;
					P = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFD97", false, 0);
					A = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFD94", false, GetPLength());
					B = __Global.HexStrToFieldElement("A6", false, GetPLength());
					N = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF6C611070995AD10045841B09B761B893", false, 0);
					H = 2;
					X = __Global.HexStrToFieldElement("0000000000000000000000000000000000000000000000000000000000000001", false, GetPLength());
					Y = __Global.HexStrToFieldElement("8D91E471E0989CDA27DF505A453F2B7635294F2DDF23E3B122ACC99C9E9F1E14", false, GetPLength());
					break;
				case 25149:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					Field = SB_CURVE_FIELD_CUSTOM;
					P = __Global.HexStrToFieldElement("8000000000000000000000000000000000000000000000000000000000000C99", false, 0);
					A = __Global.HexStrToFieldElement("8000000000000000000000000000000000000000000000000000000000000C96", false, GetPLength());
					B = __Global.HexStrToFieldElement("3E1AF419A269A5F866A7D3C25C3DF80AE979259373FF2B182F49D4CE7E1BBC8B", false, GetPLength());
					N = __Global.HexStrToFieldElement("800000000000000000000000000000015F700CFFF1A624E5E497161BCC8A198F", false, 0);
					H = 2;
					X = __Global.HexStrToFieldElement("0000000000000000000000000000000000000000000000000000000000000001", false, GetPLength());
					Y = __Global.HexStrToFieldElement("3FA8124359F96680B83D1C3EB2C070E5C545C9858D03ECFB744BF8D717717EFC", false, GetPLength());
					break;
				case 25150:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					Field = SB_CURVE_FIELD_CUSTOM;
					P = __Global.HexStrToFieldElement("9B9F605F5A858107AB1EC85E6B41C8AACF846E86789051D37998F7B9022D759B", false, 0);
					A = __Global.HexStrToFieldElement("9B9F605F5A858107AB1EC85E6B41C8AACF846E86789051D37998F7B9022D7598", false, GetPLength());
					B = __Global.HexStrToFieldElement("805A", false, GetPLength());
					N = __Global.HexStrToFieldElement("9B9F605F5A858107AB1EC85E6B41C8AA582CA3511EDDFB74F02F3A6598980BB9", false, 0);
					H = 2;
					X = __Global.HexStrToFieldElement("0000000000000000000000000000000000000000000000000000000000000000", false, GetPLength());
					Y = __Global.HexStrToFieldElement("41ECE55743711A8C3CBF3783CD08C0EE4D4DC440D4641A8F366E550DFDB3BB67", false, GetPLength());
					break;
				case 25151:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					Field = SB_CURVE_FIELD_CUSTOM;
					P = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFD97", false, 0);
					A = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFD94", false, GetPLength());
					B = __Global.HexStrToFieldElement("A6", false, GetPLength());
					N = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF6C611070995AD10045841B09B761B893", false, 0);
					H = 2;
					X = __Global.HexStrToFieldElement("0000000000000000000000000000000000000000000000000000000000000001", false, GetPLength());
					Y = __Global.HexStrToFieldElement("8D91E471E0989CDA27DF505A453F2B7635294F2DDF23E3B122ACC99C9E9F1E14", false, GetPLength());
					break;
				case 25152:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					Field = SB_CURVE_FIELD_CUSTOM;
					P = __Global.HexStrToFieldElement("9B9F605F5A858107AB1EC85E6B41C8AACF846E86789051D37998F7B9022D759B", false, 0);
					A = __Global.HexStrToFieldElement("9B9F605F5A858107AB1EC85E6B41C8AACF846E86789051D37998F7B9022D7598", false, GetPLength());
					B = __Global.HexStrToFieldElement("805A", false, GetPLength());
					N = __Global.HexStrToFieldElement("9B9F605F5A858107AB1EC85E6B41C8AA582CA3511EDDFB74F02F3A6598980BB9", false, 0);
					H = 2;
					X = __Global.HexStrToFieldElement("0000000000000000000000000000000000000000000000000000000000000000", false, GetPLength());
					Y = __Global.HexStrToFieldElement("41ECE55743711A8C3CBF3783CD08C0EE4D4DC440D4641A8F366E550DFDB3BB67", false, GetPLength());
					break;
				case 25153:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					Field = SB_CURVE_FIELD_CUSTOM;
					P = __Global.HexStrToFieldElement("E95E4A5F737059DC60DFC7AD95B3D8139515620F", false, 0);
					A = __Global.HexStrToFieldElement("340E7BE2A280EB74E2BE61BADA745D97E8F7C300", false, GetPLength());
					B = __Global.HexStrToFieldElement("1E589A8595423412134FAA2DBDEC95C8D8675E58", false, GetPLength());
					N = __Global.HexStrToFieldElement("E95E4A5F737059DC60DF5991D45029409E60FC09", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("BED5AF16EA3F6A4F62938C4631EB5AF7BDBCDBC3", false, GetPLength());
					Y = __Global.HexStrToFieldElement("1667CB477A1A8EC338F94741669C976316DA6321", false, GetPLength());
					break;
				case 25154:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					Field = SB_CURVE_FIELD_CUSTOM;
					P = __Global.HexStrToFieldElement("E95E4A5F737059DC60DFC7AD95B3D8139515620F", false, 0);
					// A, B, X and Y use the P length from the line just above. N, as elsewhere, is
					// converted independently of it.
					A = __Global.HexStrToFieldElement("E95E4A5F737059DC60DFC7AD95B3D8139515620C", false, GetPLength());
					B = __Global.HexStrToFieldElement("7A556B6DAE535B7B51ED2C4D7DAA7A0B5C55F380", false, GetPLength());
					N = __Global.HexStrToFieldElement("E95E4A5F737059DC60DF5991D45029409E60FC09", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("B199B13B9B34EFC1397E64BAEB05ACC265FF2378", false, GetPLength());
					Y = __Global.HexStrToFieldElement("ADD6718B7C7C1961F0991B842443772152C9E0AD", false, GetPLength());
					break;
				case 25155:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					Field = SB_CURVE_FIELD_CUSTOM;
					P = __Global.HexStrToFieldElement("C302F41D932A36CDA7A3463093D18DB78FCE476DE1A86297", false, 0);
					A = __Global.HexStrToFieldElement("6A91174076B1E0E19C39C031FE8685C1CAE040E5C69A28EF", false, GetPLength());
					B = __Global.HexStrToFieldElement("469A28EF7C28CCA3DC721D044F4496BCCA7EF4146FBF25C9", false, GetPLength());
					N = __Global.HexStrToFieldElement("C302F41D932A36CDA7A3462F9E9E916B5BE8F1029AC4ACC1", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("C0A0647EAAB6A48753B033C56CB0F0900A2F5C4853375FD6", false, GetPLength());
					Y = __Global.HexStrToFieldElement("14B690866ABD5BB88B5F4828C1490002E6773FA2FA299B8F", false, GetPLength());
					break;
				case 25156:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					Field = SB_CURVE_FIELD_CUSTOM;
					P = __Global.HexStrToFieldElement("C302F41D932A36CDA7A3463093D18DB78FCE476DE1A86297", false, 0);
					A = __Global.HexStrToFieldElement("C302F41D932A36CDA7A3463093D18DB78FCE476DE1A86294", false, GetPLength());
					B = __Global.HexStrToFieldElement("13D56FFAEC78681E68F9DEB43B35BEC2FB68542E27897B79", false, GetPLength());
					N = __Global.HexStrToFieldElement("C302F41D932A36CDA7A3462F9E9E916B5BE8F1029AC4ACC1", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("3AE9E58C82F63C30282E1FE7BBF43FA72C446AF6F4618129", false, GetPLength());
					Y = __Global.HexStrToFieldElement("097E2C5667C2223A902AB5CA449D0084B7E5B3DE7CCC01C9", false, GetPLength());
					break;
				case 25157:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					Field = SB_CURVE_FIELD_CUSTOM;
					P = __Global.HexStrToFieldElement("D7C134AA264366862A18302575D1D787B09F075797DA89F57EC8C0FF", false, 0);
					A = __Global.HexStrToFieldElement("68A5E62CA9CE6C1C299803A6C1530B514E182AD8B0042A59CAD29F43", false, GetPLength());
					B = __Global.HexStrToFieldElement("2580F63CCFE44138870713B1A92369E33E2135D266DBB372386C400B", false, GetPLength());
					N = __Global.HexStrToFieldElement("D7C134AA264366862A18302575D0FB98D116BC4B6DDEBCA3A5A7939F", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("0D9029AD2C7E5CF4340823B2A87DC68C9E4CE3174C1E6EFDEE12C07D", false, GetPLength());
					Y = __Global.HexStrToFieldElement("58AA56F772C0726F24C6B89E4ECDAC24354B9E99CAA3F6D3761402CD", false, GetPLength());
					break;
				case 25158:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					Field = SB_CURVE_FIELD_CUSTOM;
					P = __Global.HexStrToFieldElement("D7C134AA264366862A18302575D1D787B09F075797DA89F57EC8C0FF", false, 0);
					A = __Global.HexStrToFieldElement("D7C134AA264366862A18302575D1D787B09F075797DA89F57EC8C0FC", false, GetPLength());
					B = __Global.HexStrToFieldElement("4B337D934104CD7BEF271BF60CED1ED20DA14C08B3BB64F18A60888D", false, GetPLength());
					N = __Global.HexStrToFieldElement("D7C134AA264366862A18302575D0FB98D116BC4B6DDEBCA3A5A7939F", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("6AB1E344CE25FF3896424E7FFE14762ECB49F8928AC0C76029B4D580", false, GetPLength());
					Y = __Global.HexStrToFieldElement("0374E9F5143E568CD23F3F4D7C0D4B1E41C8CC0D1C6ABD5F1A46DB4C", false, GetPLength());
					break;
				case 25159:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					Field = SB_CURVE_FIELD_CUSTOM;
					P = __Global.HexStrToFieldElement("A9FB57DBA1EEA9BC3E660A909D838D726E3BF623D52620282013481D1F6E5377", false, 0);
					A = __Global.HexStrToFieldElement("7D5A0975FC2C3057EEF67530417AFFE7FB8055C126DC5C6CE94A4B44F330B5D9", false, GetPLength());
					B = __Global.HexStrToFieldElement("26DC5C6CE94A4B44F330B5D9BBD77CBF958416295CF7E1CE6BCCDC18FF8C07B6", false, GetPLength());
					N = __Global.HexStrToFieldElement("A9FB57DBA1EEA9BC3E660A909D838D718C397AA3B561A6F7901E0E82974856A7", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("8BD2AEB9CB7E57CB2C4B482FFC81B7AFB9DE27E1E3BD23C23A4453BD9ACE3262", false, GetPLength());
					Y = __Global.HexStrToFieldElement("547EF835C3DAC4FD97F8461A14611DC9C27745132DED8E545C1D54C72F046997", false, GetPLength());
					break;
				case 25160:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					Field = SB_CURVE_FIELD_CUSTOM;
					P = __Global.HexStrToFieldElement("A9FB57DBA1EEA9BC3E660A909D838D726E3BF623D52620282013481D1F6E5377", false, 0);
					A = __Global.HexStrToFieldElement("A9FB57DBA1EEA9BC3E660A909D838D726E3BF623D52620282013481D1F6E5374", false, GetPLength());
					B = __Global.HexStrToFieldElement("662C61C430D84EA4FE66A7733D0B76B7BF93EBC4AF2F49256AE58101FEE92B04", false, GetPLength());
					N = __Global.HexStrToFieldElement("A9FB57DBA1EEA9BC3E660A909D838D718C397AA3B561A6F7901E0E82974856A7", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("A3E8EB3CC1CFE7B7732213B23A656149AFA142C47AAFBC2B79A191562E1305F4", false, GetPLength());
					Y = __Global.HexStrToFieldElement("2D996C823439C56D7F7B22E14644417E69BCB6DE39D027001DABE8F35B25C9BE", false, GetPLength());
					break;
				case 25161:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					Field = SB_CURVE_FIELD_CUSTOM;
					P = __Global.HexStrToFieldElement("D35E472036BC4FB7E13C785ED201E065F98FCFA6F6F40DEF4F92B9EC7893EC28FCD412B1F1B32E27", false, 0);
					A = __Global.HexStrToFieldElement("3EE30B568FBAB0F883CCEBD46D3F3BB8A2A73513F5EB79DA66190EB085FFA9F492F375A97D860EB4", false, GetPLength());
					B = __Global.HexStrToFieldElement("520883949DFDBC42D3AD198640688A6FE13F41349554B49ACC31DCCD884539816F5EB4AC8FB1F1A6", false, GetPLength());
					N = __Global.HexStrToFieldElement("D35E472036BC4FB7E13C785ED201E065F98FCFA5B68F12A32D482EC7EE8658E98691555B44C59311", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("43BD7E9AFB53D8B85289BCC48EE5BFE6F20137D10A087EB6E7871E2A10A599C710AF8D0D39E20611", false, GetPLength());
					Y = __Global.HexStrToFieldElement("14FDD05545EC1CC8AB4093247F77275E0743FFED117182EAA9C77877AAAC6AC7D35245D1692E8EE1", false, GetPLength());
					break;
				case 25162:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					Field = SB_CURVE_FIELD_CUSTOM;
					P = __Global.HexStrToFieldElement("D35E472036BC4FB7E13C785ED201E065F98FCFA6F6F40DEF4F92B9EC7893EC28FCD412B1F1B32E27", false, 0);
					A = __Global.HexStrToFieldElement("D35E472036BC4FB7E13C785ED201E065F98FCFA6F6F40DEF4F92B9EC7893EC28FCD412B1F1B32E24", false, GetPLength());
					B = __Global.HexStrToFieldElement("A7F561E038EB1ED560B3D147DB782013064C19F27ED27C6780AAF77FB8A547CEB5B4FEF422340353", false, GetPLength());
					N = __Global.HexStrToFieldElement("D35E472036BC4FB7E13C785ED201E065F98FCFA5B68F12A32D482EC7EE8658E98691555B44C59311", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("925BE9FB01AFC6FB4D3E7D4990010F813408AB106C4F09CB7EE07868CC136FFF3357F624A21BED52", false, GetPLength());
					Y = __Global.HexStrToFieldElement("63BA3A7A27483EBF6671DBEF7ABB30EBEE084E58A0B077AD42A5A0989D1EE71B1B9BC0455FB0D2C3", false, GetPLength());
					break;
				case 25163:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					Field = SB_CURVE_FIELD_CUSTOM;
					P = __Global.HexStrToFieldElement("8CB91E82A3386D280F5D6F7E50E641DF152F7109ED5456B412B1DA197FB71123ACD3A729901D1A71874700133107EC53", false, 0);
					A = __Global.HexStrToFieldElement("7BC382C63D8C150C3C72080ACE05AFA0C2BEA28E4FB22787139165EFBA91F90F8AA5814A503AD4EB04A8C7DD22CE2826", false, GetPLength());
					B = __Global.HexStrToFieldElement("04A8C7DD22CE28268B39B55416F0447C2FB77DE107DCD2A62E880EA53EEB62D57CB4390295DBC9943AB78696FA504C11", false, GetPLength());
					N = __Global.HexStrToFieldElement("8CB91E82A3386D280F5D6F7E50E641DF152F7109ED5456B31F166E6CAC0425A7CF3AB6AF6B7FC3103B883202E9046565", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("1D1C64F068CF45FFA2A63A81B7C13F6B8847A3E77EF14FE3DB7FCAFE0CBD10E8E826E03436D646AAEF87B2E247D4AF1E", false, GetPLength());
					Y = __Global.HexStrToFieldElement("8ABE1D7520F9C2A45CB1EB8E95CFD55262B70B29FEEC5864E19C054FF99129280E4646217791811142820341263C5315", false, GetPLength());
					break;
				case 25164:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					Field = SB_CURVE_FIELD_CUSTOM;
					P = __Global.HexStrToFieldElement("8CB91E82A3386D280F5D6F7E50E641DF152F7109ED5456B412B1DA197FB71123ACD3A729901D1A71874700133107EC53", false, 0);
					A = __Global.HexStrToFieldElement("8CB91E82A3386D280F5D6F7E50E641DF152F7109ED5456B412B1DA197FB71123ACD3A729901D1A71874700133107EC50", false, GetPLength());
					B = __Global.HexStrToFieldElement("7F519EADA7BDA81BD826DBA647910F8C4B9346ED8CCDC64E4B1ABD11756DCE1D2074AA263B88805CED70355A33B471EE", false, GetPLength());
					N = __Global.HexStrToFieldElement("8CB91E82A3386D280F5D6F7E50E641DF152F7109ED5456B31F166E6CAC0425A7CF3AB6AF6B7FC3103B883202E9046565", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("18DE98B02DB9A306F2AFCD7235F72A819B80AB12EBD653172476FECD462AABFFC4FF191B946A5F54D8D0AA2F418808CC", false, GetPLength());
					Y = __Global.HexStrToFieldElement("25AB056962D30651A114AFD2755AD336747F93475B7A1FCA3B88F2B6A208CCFE469408584DC2B2912675BF5B9E582928", false, GetPLength());
					break;
				case 25165:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					Field = SB_CURVE_FIELD_CUSTOM;
					P = __Global.HexStrToFieldElement("AADD9DB8DBE9C48B3FD4E6AE33C9FC07CB308DB3B3C9D20ED6639CCA703308717D4D9B009BC66842AECDA12AE6A380E62881FF2F2D82C68528AA6056583A48F3", false, 0);
					A = __Global.HexStrToFieldElement("7830A3318B603B89E2327145AC234CC594CBDD8D3DF91610A83441CAEA9863BC2DED5D5AA8253AA10A2EF1C98B9AC8B57F1117A72BF2C7B9E7C1AC4D77FC94CA", false, GetPLength());
					B = __Global.HexStrToFieldElement("3DF91610A83441CAEA9863BC2DED5D5AA8253AA10A2EF1C98B9AC8B57F1117A72BF2C7B9E7C1AC4D77FC94CADC083E67984050B75EBAE5DD2809BD638016F723", false, GetPLength());
					N = __Global.HexStrToFieldElement("AADD9DB8DBE9C48B3FD4E6AE33C9FC07CB308DB3B3C9D20ED6639CCA70330870553E5C414CA92619418661197FAC10471DB1D381085DDADDB58796829CA90069", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("81AEE4BDD82ED9645A21322E9C4C6A9385ED9F70B5D916C1B43B62EEF4D0098EFF3B1F78E2D0D48D50D1687B93B97D5F7C6D5047406A5E688B352209BCB9F822", false, GetPLength());
					Y = __Global.HexStrToFieldElement("7DDE385D566332ECC0EABFA9CF7822FDF209F70024A57B1AA000C55B881F8111B2DCDE494A5F485E5BCA4BD88A2763AED1CA2B2FA8F0540678CD1E0F3AD80892", false, GetPLength());
					break;
				case 25166:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					Field = SB_CURVE_FIELD_CUSTOM;
					P = __Global.HexStrToFieldElement("AADD9DB8DBE9C48B3FD4E6AE33C9FC07CB308DB3B3C9D20ED6639CCA703308717D4D9B009BC66842AECDA12AE6A380E62881FF2F2D82C68528AA6056583A48F3", false, 0);
					A = __Global.HexStrToFieldElement("AADD9DB8DBE9C48B3FD4E6AE33C9FC07CB308DB3B3C9D20ED6639CCA703308717D4D9B009BC66842AECDA12AE6A380E62881FF2F2D82C68528AA6056583A48F0", false, GetPLength());
					B = __Global.HexStrToFieldElement("7CBBBCF9441CFAB76E1890E46884EAE321F70C0BCB4981527897504BEC3E36A62BCDFA2304976540F6450085F2DAE145C22553B465763689180EA2571867423E", false, GetPLength());
					N = __Global.HexStrToFieldElement("AADD9DB8DBE9C48B3FD4E6AE33C9FC07CB308DB3B3C9D20ED6639CCA70330870553E5C414CA92619418661197FAC10471DB1D381085DDADDB58796829CA90069", false, 0);
					H = 1;
					X = __Global.HexStrToFieldElement("640ECE5C12788717B9C1BA06CBC2A6FEBA85842458C56DDE9DB1758D39C0313D82BA51735CDB3EA499AA77A7D6943A64F7A3F25FE26F06B51BAA2696FA9035DA", false, GetPLength());
					Y = __Global.HexStrToFieldElement("5B534BD595F5AF0FA2C892376C84ACE1BB4E3019B71634C01131159CAE03CEE9D9932184BEEF216BD71DF2DADF86A627306ECFF96DBB8BACE198B61E00F8B332", false, GetPLength());
					break;
				// Custom prime set with H of 8. H is stored as given and not checked here or in
				// Check.
				case 25167:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					Field = SB_CURVE_FIELD_CUSTOM;
					P = __Global.HexStrToFieldElement("7FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFED", false, 0);
					A = __Global.HexStrToFieldElement("2AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA984914A144", false, GetPLength());
					B = __Global.HexStrToFieldElement("7B425ED097B425ED097B425ED097B425ED097B425ED097B4260B5E9C7710C864", false, GetPLength());
					N = __Global.HexStrToFieldElement("1000000000000000000000000000000014DEF9DEA2F79CD65812631A5CF5D3ED", false, 0);
					H = 8;
					X = __Global.HexStrToFieldElement("2AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAD245A", false, GetPLength());
					Y = __Global.HexStrToFieldElement("20AE19A1B8A086B4E01EDD2C7748D14C923D4D7E6D7C61B229E9C5A27ECED3D9", false, GetPLength());
					break;
				// The LAST id. Check's curve range ends at this value inclusively.
				case 25168:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					Field = SB_CURVE_FIELD_CUSTOM;
					P = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF", false, 0);
					A = __Global.HexStrToFieldElement("0262A6", false, GetPLength());
					B = __Global.HexStrToFieldElement("01", false, GetPLength());
					N = __Global.HexStrToFieldElement("3FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF7CCA23E9C44EDB49AED63690216CC2728DC58F552378C292AB5844F3", false, 0);
					H = 4;
					X = __Global.HexStrToFieldElement("05", false, GetPLength());
					Y = __Global.HexStrToFieldElement("7D235D1295F5B1F66C98AB6E58326FCECBAE5D34F55545D060F75DC28DF3F6EDB8027E2346430D211312C4B150677AF76FD7223D457B5B1A", false, GetPLength());
					break;
				// Reached for any id without a case, whether inside the FIRST–LAST range or
				// outside it. When called from SetCurve or SetCurveOID, FCurve and FCurveOID
				// already hold the new id and OID at this point, while all other values are still
				// those of the previous state.
				default:
					throw new SBECMath.EElECError("Unknown curve");
			}
		}

		/// <summary>
		/// Stores P via CloneArray and keeps the binary description in step with it. An empty or
		/// null P zeroes M and K1–K4 whatever the field type. Otherwise P is loaded into a
		/// temporary TLInt. Only when FieldType is already BINARY are the M and K fields handed by
		/// reference to GetBinaryFieldK. For prime or unknown types they keep their previous
		/// values.
		/// </summary>
		protected void SetP(byte[] Value)
		{
			FP = SBUtils.__Global.CloneArray(Value);
			// The length test goes through GetPLength, so a null FP and a zero-length FP both take
			// this early return.
			if (GetPLength() == 0)
			{
				FM = 0;
				FK1 = 0;
				FK2 = 0;
				FK3 = 0;
				FK4 = 0;
				return;
			}
			// The TLInt is created, filled from all of FP and destroyed within this call, so no
			// reference to it outlives SetP.
			SBMath.TLInt Value_;
			SBMath.__Global.LCreate(out Value_);
			SBUtils.__Global.PointerToLInt(ref Value_, FP, 0, GetPLength());
			// Reads FFieldType at the moment of the call, which is why SetField and the binary
			// cases set the type before P. The fields are passed by reference rather than through
			// the M and K setters, so UpdateP is not called from inside SetP.
			if (FFieldType == SB_CURVE_FIELDTYPE_BINARY)
			{
				SBECMath.__Global.GetBinaryFieldK(Value_, ref FM, ref FK1, ref FK2, ref FK3, ref FK4);
			}
			SBMath.__Global.LDestroy(ref Value_);
		}

		/// <summary>
		/// Stores M with no range check, then calls UpdateP only for a binary type. For prime or
		/// unknown types P is left as it was.
		/// </summary>
		protected void SetM(int Value)
		{
			FM = Value;
			if (FFieldType == SB_CURVE_FIELDTYPE_BINARY)
			{
				UpdateP();
			}
		}

		/// <summary>
		/// A negative value is ignored without error, leaving K1 and P unchanged. Zero or positive
		/// values are stored and, on a binary type, followed by UpdateP. SetK2, SetK3 and SetK4
		/// apply the same rule to their own fields.
		/// </summary>
		protected void SetK1(int Value)
		{
			if (Value >= 0)
			{
				FK1 = Value;
				if (FFieldType == SB_CURVE_FIELDTYPE_BINARY)
				{
					UpdateP();
				}
			}
		}

		/// <summary>
		/// Same rule as SetK1: a value below zero is silently dropped and UpdateP is not called.
		/// </summary>
		protected void SetK2(int Value)
		{
			if (Value >= 0)
			{
				FK2 = Value;
				if (FFieldType == SB_CURVE_FIELDTYPE_BINARY)
				{
					UpdateP();
				}
			}
		}

		protected void SetK3(int Value)
		{
			if (Value >= 0)
			{
				FK3 = Value;
				if (FFieldType == SB_CURVE_FIELDTYPE_BINARY)
				{
					UpdateP();
				}
			}
		}

		/// <summary>
		/// Same rule again. Only the later binary cases in SetupCurveParameters route a value here,
		/// always 0.
		/// </summary>
		protected void SetK4(int Value)
		{
			if (Value >= 0)
			{
				FK4 = Value;
				if (FFieldType == SB_CURVE_FIELDTYPE_BINARY)
				{
					UpdateP();
				}
			}
		}

		/// <summary>
		/// Installs CUSTOM or one of the named fields. For a named field FieldType is set first and
		/// P second, so SetP sees the new type: a B field then has M and K1–K4 handed to
		/// GetBinaryFieldK, while a P field keeps its previous M and K values. CUSTOM installs
		/// nothing. FField is written only after the switch, so an unknown value throws EElECError
		/// (Unknown curve) with FField, FieldType and P all unchanged.
		/// </summary>
		protected void SetField(int Value)
		{
			switch (Value)
			{
				// CUSTOM goes straight to the FField assignment below and keeps the current
				// FieldType and P.
				case SB_CURVE_FIELD_CUSTOM:
					break;
				// The P fields replace only FieldType and P. Since the type is PRIME, SetP does
				// not touch M and K1–K4.
				case SB_CURVE_FIELD_P192:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					P = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFFFFFFFFFFFF", false, 0);
					break;
				case SB_CURVE_FIELD_P224:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					P = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF000000000000000000000001", false, 0);
					break;
				case SB_CURVE_FIELD_P256:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					P = __Global.HexStrToFieldElement("FFFFFFFF00000001000000000000000000000000FFFFFFFFFFFFFFFFFFFFFFFF", false, 0);
					break;
				case SB_CURVE_FIELD_P384:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					P = __Global.HexStrToFieldElement("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFFFF0000000000000000FFFFFFFF", false, 0);
					break;
				case SB_CURVE_FIELD_P521:
					FieldType = SB_CURVE_FIELDTYPE_PRIME;
					P = __Global.HexStrToFieldElement("1FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF", false, 0);
					break;
				// For the B fields the type is set to BINARY before P, so SetP passes the new P to
				// GetBinaryFieldK and M and K1–K4 are not assigned here explicitly.
				case SB_CURVE_FIELD_B163:
					FieldType = SB_CURVE_FIELDTYPE_BINARY;
					P = __Global.HexStrToFieldElement("0800000000000000000000000000000000000000C9", false, 0);
					break;
				case SB_CURVE_FIELD_B233:
					FieldType = SB_CURVE_FIELDTYPE_BINARY;
					P = __Global.HexStrToFieldElement("020000000000000000000000000000000000000004000000000000000001", false, 0);
					break;
				case SB_CURVE_FIELD_B283:
					FieldType = SB_CURVE_FIELDTYPE_BINARY;
					P = __Global.HexStrToFieldElement("0800000000000000000000000000000000000000000000000000000000000000000010A1", false, 0);
					break;
				case SB_CURVE_FIELD_B409:
					FieldType = SB_CURVE_FIELDTYPE_BINARY;
					P = __Global.HexStrToFieldElement("02000000000000000000000000000000000000000000000000000000000000000000000000000000008000000000000000000001", false, 0);
					break;
				case SB_CURVE_FIELD_B571:
					FieldType = SB_CURVE_FIELDTYPE_BINARY;
					P = __Global.HexStrToFieldElement("080000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000425", false, 0);
					break;
				default:
					throw new SBECMath.EElECError("Unknown curve");
			}
			// Reached only after a recognised value, so FField never holds an id outside CUSTOM
			// through B571 by this route.
			FField = Value;
		}

		/// <summary>
		/// Stores the id and the OID GetOIDByCurve returns for it, then loads the parameters. If
		/// the id has no case, SetupCurveParameters throws after FCurve and FCurveOID have been
		/// updated but before any other value changes.
		/// </summary>
		protected void SetCurve(int Value)
		{
			FCurve = Value;
			FCurveOID = __Global.GetOIDByCurve(Value);
			SetupCurveParameters(FCurve);
		}

		/// <summary>
		/// Counterpart of SetCurve driven by an OID. The id comes from GetCurveByOID, and the OID
		/// stored is CloneArray of the argument rather than a fresh GetOIDByCurve lookup. The id
		/// then goes through the same switch, which throws for an id it has no case for, again
		/// after both fields are set.
		/// </summary>
		protected void SetCurveOID(byte[] Value)
		{
			FCurve = __Global.GetCurveByOID(Value);
			FCurveOID = SBUtils.__Global.CloneArray(Value);
			SetupCurveParameters(FCurve);
		}

		/// <summary>
		/// Stored through CloneArray with no check. No other value depends on Seed, and Check
		/// ignores it.
		/// </summary>
		protected void SetSeed(byte[] Value)
		{
			FSeed = SBUtils.__Global.CloneArray(Value);
		}

		/// <summary>
		/// A, B, N, X and Y are stored through CloneArray with no length or range check, and unlike
		/// P none of them causes anything else to be recomputed.
		/// </summary>
		protected void SetA(byte[] V)
		{
			FA = SBUtils.__Global.CloneArray(V);
		}

		protected void SetB(byte[] V)
		{
			FB = SBUtils.__Global.CloneArray(V);
		}

		protected void SetN(byte[] V)
		{
			FN = SBUtils.__Global.CloneArray(V);
		}

		protected void SetX(byte[] V)
		{
			FX = SBUtils.__Global.CloneArray(V);
		}

		protected void SetY(byte[] V)
		{
			FY = SBUtils.__Global.CloneArray(V);
		}

		/// <summary>
		/// Bit size of the field: M for a binary type, otherwise BufferBitCount over all of P. An
		/// unknown type takes the P branch too, so after Reset this counts an empty P.
		/// </summary>
		protected int GetFieldBits()
		{
			if (FFieldType == SB_CURVE_FIELDTYPE_BINARY)
			{
				return M;
			}
			return SBUtils.__Global.BufferBitCount(FP, 0, GetPLength());
		}

		/// <summary>
		/// Bit size of N through BufferBitCount. A null or empty N returns 0 without calling it.
		/// </summary>
		protected int GetSubgroupBits()
		{
			byte[] Order = N;
			int OrderLength = Order != null ? Order.Length : 0;
			if (OrderLength > 0)
			{
				return SBUtils.__Global.BufferBitCount(Order, 0, OrderLength);
			}
			return 0;
		}

		/// <summary>
		/// Starts from the Reset state: custom field, unknown type, id FIRST and empty arrays.
		/// Check rejects that state until a curve or a full custom set is supplied.
		/// </summary>
		public TElECDomainParameters()
		{
			Reset();
		}

		/// <summary>
		/// Releases the eight byte-array fields through ReleaseArrays, then runs the base class's
		/// Destroy. The integer fields are left as they are.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArrays(ref FA, ref FB, ref FP, ref FN, ref FX, ref FY, ref FSeed, ref FCurveOID);
			base.Destroy();
		}

		/// <summary>
		/// Writes every field directly, so no setter side effect runs. P is emptied with SetLength
		/// instead of SetP, which is why M and K1–K4 are zeroed explicitly below. FCurveOID
		/// receives EmptyArray while the other arrays are shortened with SetLength. FCurve becomes
		/// FIRST, the id whose switch case empties P.
		/// </summary>
		public void Reset()
		{
			FField = SB_CURVE_FIELD_CUSTOM;
			FFieldType = SB_CURVE_FIELDTYPE_UNKNOWN;
			FCurve = SB_CURVE_FIRST;
			FCurveOID = SBUtils.__Global.EmptyArray();
			SBUtils.__Global.SetLength(ref FA, 0);
			SBUtils.__Global.SetLength(ref FB, 0);
			SBUtils.__Global.SetLength(ref FN, 0);
			SBUtils.__Global.SetLength(ref FP, 0);
			SBUtils.__Global.SetLength(ref FX, 0);
			SBUtils.__Global.SetLength(ref FY, 0);
			SBUtils.__Global.SetLength(ref FSeed, 0);
			FM = 0;
			FK1 = 0;
			FK2 = 0;
			FK3 = 0;
			FK4 = 0;
			FH = 0;
		}

		/// <summary>
		/// Copies another instance field by field, bypassing the setters. M and K1–K4 are taken
		/// from the source as they stand rather than derived again from P, and UpdateP is not
		/// called. Arrays go through CloneArray. A null Source fails with a NullReferenceException
		/// at the first member access, before anything here has changed.
		/// </summary>
		public void Assign(TElECDomainParameters Source)
		{
			FField = Source.FField;
			FFieldType = Source.FFieldType;
			FCurve = Source.FCurve;
			FCurveOID = SBUtils.__Global.CloneArray(Source.FCurveOID);
			FA = SBUtils.__Global.CloneArray(Source.FA);
			FB = SBUtils.__Global.CloneArray(Source.FB);
			FN = SBUtils.__Global.CloneArray(Source.FN);
			FP = SBUtils.__Global.CloneArray(Source.FP);
			FX = SBUtils.__Global.CloneArray(Source.FX);
			FY = SBUtils.__Global.CloneArray(Source.FY);
			FSeed = SBUtils.__Global.CloneArray(Source.FSeed);
			FM = Source.FM;
			FK1 = Source.FK1;
			FK2 = Source.FK2;
			FK3 = Source.FK3;
			FK4 = Source.FK4;
			FH = Source.FH;
		}

		/// <summary>
		/// Structural validation only. The curve id, field type and field id must lie in their
		/// known ranges, and A, B, P, N, X and Y must be non-null and non-empty. Seed, H, M and
		/// K1–K4 are not examined, nor is any relation between the values. After Reset, or after
		/// Curve is set to FIRST, the type is UNKNOWN and the second test returns false before any
		/// array is looked at.
		/// </summary>
		public bool Check()
		{
			if (FCurve < SB_CURVE_FIRST || FCurve > SB_CURVE_LAST)
			{
				return false;
			}
			if (FFieldType != SB_CURVE_FIELDTYPE_PRIME && FFieldType != SB_CURVE_FIELDTYPE_BINARY)
			{
				return false;
			}
			// A single range from CUSTOM to B571 works because the field ids are contiguous. A
			// value written to FField only through SetField always passes.
			if (FField < SB_CURVE_FIELD_CUSTOM || FField > SB_CURVE_FIELD_B571)
			{
				return false;
			}
			if (FA == null || FA.Length == 0)
			{
				return false;
			}
			if (FB == null || FB.Length == 0)
			{
				return false;
			}
			if (FP == null || FP.Length == 0)
			{
				return false;
			}
			if (FN == null || FN.Length == 0)
			{
				return false;
			}
			if (FX == null || FX.Length == 0)
			{
				return false;
			}
			if (FY == null || FY.Length == 0)
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Writing Curve runs SetCurve, which replaces every value the chosen case assigns and
		/// leaves the rest as they were.
		/// </summary>
		public int Curve
		{
			get { return FCurve; }
			set { SetCurve(value); }
		}
		
		/// <summary>
		/// The getter returns the stored array itself. The setter looks up the numeric id and
		/// reloads the whole parameter set.
		/// </summary>
		public byte[] CurveOID
		{
			get { return FCurveOID; }
			set { SetCurveOID(value); }
		}
		
		/// <summary>
		/// The one array property whose write has side effects. Depending on FieldType and whether
		/// the value is empty, it can zero M and K1–K4 or pass them to GetBinaryFieldK (see SetP).
		/// </summary>
		public byte[] P
		{
			get { return FP; }
			set { SetP(value); }
		}
		
		public byte[] A
		{
			get { return FA; }
			set { SetA(value); }
		}
		
		public byte[] B
		{
			get { return FB; }
			set { SetB(value); }
		}
		
		public byte[] N
		{
			get { return FN; }
			set { SetN(value); }
		}
		
		
		/// <summary>
		/// Any int is accepted, including the 0 Reset leaves, and nothing else reads H in this
		/// class.
		/// </summary>
		public int H
		{
			get { return FH; }
			set { FH = value; }
		}
		
		public byte[] X
		{
			get { return FX; }
			set { SetX(value); }
		}
		
		public byte[] Y
		{
			get { return FY; }
			set { SetY(value); }
		}
		
		public byte[] Seed
		{
			get { return FSeed; }
			set { SetSeed(value); }
		}
		
		/// <summary>
		/// Written straight to the field with no validation and no recomputation. SetP, SetM and
		/// the K setters read it at the moment they run, so to have a new P or M handled as binary,
		/// set FieldType first.
		/// </summary>
		public int FieldType
		{
			get { return FFieldType; }
			set { FFieldType = value; }
		}
		
		/// <summary>
		/// Writes through SetField, which for named ids also changes FieldType and P and throws for
		/// unknown ids.
		/// </summary>
		public int Field
		{
			get { return FField; }
			set { SetField(value); }
		}
		
		
		public int FieldBits
		{
			// Recomputed on every read from M or P, so it follows later changes to those without
			// any caching.
			get { return GetFieldBits(); }
		}
		
		public int SubgroupBits
		{
			// Recomputed on every read from the current N, returning 0 while N is empty.
			get { return GetSubgroupBits(); }
		}
		
		/// <summary>
  	 	/// Specifies the field size for some binary curves. 
  	 	/// </summary>
		public int M
		{
			get { return FM; }
			// On a binary type the write calls UpdateP; otherwise only the number is stored.
			set { SetM(value); }
		}

		/// <summary>
  	 	/// The first polynomial member of the trinomial or pentanomial. 
  	 	/// </summary>
		public int K1
		{
			get { return FK1; }
			// Negative writes are dropped by SetK1 without error, so reading back may return the
			// previous value.
			set { SetK1(value); }
		}

		/// <summary>
  	 	/// The second polynomial member of the trinomial or pentanomial. 
  	 	/// </summary>
		public int K2
		{
			get { return FK2; }
			set { SetK2(value); }
		}

		/// <summary>
  	 	/// The third polynomial member of the trinomial or pentanomial. 
  	 	/// </summary>
		public int K3
		{
			get { return FK3; }
			set { SetK3(value); }
		}

		/// <summary>
  	 	/// The fourth polynomial member of the trinomial or pentanomial. 
  	 	/// </summary>
		public int K4
		{
			get { return FK4; }
			// Like the other K properties, ignores negative writes and calls UpdateP only on a
			// binary type.
			set { SetK4(value); }
		}
	}
}
