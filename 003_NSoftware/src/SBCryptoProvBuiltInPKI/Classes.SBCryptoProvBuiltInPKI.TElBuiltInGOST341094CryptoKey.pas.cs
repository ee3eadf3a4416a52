/*
 * Holds a GOST R 34.10-94 key for the built-in crypto provider: domain values P, Q and A, a public
 * value Y and a secret value X, plus OIDs naming the parameter, digest and encryption sets. Reset
 * runs from the constructor and loads a default parameter set, so P, Q and A are filled before any
 * key material exists. SetKeyProp, or the Params passed to Generate, can switch sets or replace
 * single values. Generate turns P, Q and A into big integers, has SBGOST341094 produce X and Y,
 * and stores both back as byte arrays. Imports and exports pass X and Y through ChangeByteOrder,
 * and UpdateKeyState derives the public and secret flags from which arrays are non-empty.
 */
using System;
namespace SBCryptoProvBuiltInPKI
{
	/// <summary>
	/// GetIsPublic and GetIsSecret return only FPublicKey and FSecretKey. Generate, the imports,
	/// ClearSecret, Reset and UpdateKeyState set these flags, and each of them must keep the flags
	/// in step with FY and FX.
	/// </summary>
	internal class TElBuiltInGOST341094CryptoKey  : SBCryptoProvBuiltIn.TElBuiltInCryptoKey
	{
		/// <summary>
		/// Counts bits over FP only, from offset 0 across its full length; a null FP passes a
		/// length of 0. After Reset this counts the default set's 128-byte value.
		/// </summary>
		protected internal override int GetBits()
		{
			return SBUtils.__Global.BufferBitCount(FP, 0, (FP == null) ? 0 : FP.Length);
		}

		/// <summary>
		/// Filled by LoadParamset (64 bytes for the test set, 128 for the others) or by SetKeyProp.
		/// Generate and UpdateKeyState both require it to be non-empty.
		/// </summary>
		internal byte[] FP;
		
		/// <summary>
		/// Always 32 bytes when LoadParamset sets it; SetKeyProp stores whatever length it is
		/// given.
		/// </summary>
		internal byte[] FQ;
		
		/// <summary>
		/// Has the same length as FP when it is loaded from a parameter set.
		/// </summary>
		internal byte[] FA;
		
		/// <summary>
		/// Public part: UpdateKeyState counts a non-empty FY together with non-empty FP, FQ and FA
		/// as a public key. It holds the bytes as ChangeByteOrder left them on import.
		/// </summary>
		internal byte[] FY;
		
		/// <summary>
		/// Secret part, produced together with FY by Generate. ClearSecret empties it, and
		/// ClonePublic relies on that.
		/// </summary>
		internal byte[] FX;
		
		/// <summary>
		/// FC and FD are only stored, returned and reset here; Generate, TrimParams, Equals and
		/// Matches never read them.
		/// </summary>
		internal byte[] FC;
		
		internal byte[] FD;
		
		/// <summary>
		/// Stored as uint, but GetKeyProp and SetKeyProp exchange it as an int buffer.
		/// </summary>
		internal uint Fx0;
		
		/// <summary>
		/// OID of the selected parameter set. Reset sets it to the CP_A OID, and Equals and Matches
		/// compare it by content.
		/// </summary>
		internal byte[] FParamSet;
		
		/// <summary>
		/// The digest and encryption set OIDs are only stored and compared. Changing them never
		/// triggers LoadParamset or UpdateKeyState.
		/// </summary>
		internal byte[] FDigestParamSet;
		
		internal byte[] FEncryptionParamSet;
		
		internal bool FPublicKey;
		
		internal bool FSecretKey;
		
		/// <summary>
		/// Runs after Generate. FX is passed to TrimParam only when the secret flag is set, and FC
		/// and FD are never passed.
		/// </summary>
		internal void TrimParams()
		{
			__Global.TrimParam(FP);
			__Global.TrimParam(FQ);
			__Global.TrimParam(FA);
			__Global.TrimParam(FY);
			if (FSecretKey)
				__Global.TrimParam(FX);
		}
		
		protected internal override bool GetIsPublic()
		{
			bool Result = default;
			Result = FPublicKey;
			return Result;
		}
		
		protected internal override bool GetIsSecret()
		{
			bool Result = default;
			Result = FSecretKey;
			return Result;
		}
		
		/// <summary>
		/// Every key of this type reports itself as exportable, non-persistent, valid and outside
		/// any key container, whatever its contents.
		/// </summary>
		protected internal override bool GetIsExportable()
		{
			bool Result = default;
			Result = true;
			return Result;
		}
		
		protected internal override bool GetIsPersistent()
		{
			bool Result = default;
			Result = false;
			return Result;
		}
		
		/// <summary>
		/// Returns true even after Reset, when neither X nor Y exists.
		/// </summary>
		protected internal override bool GetIsValid()
		{
			bool Result = default;
			Result = true;
			return Result;
		}
		
		/// <summary>
		/// Fixed algorithm constant. Equals and Matches return false early when the other key's
		/// Algorithm differs from this value.
		/// </summary>
		protected internal override int GetAlgorithm()
		{
			int Result = 0;
			Result = 29700;
			return Result;
		}
		
		protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer()
		{
			SBCryptoProv.TElCustomCryptoKeyContainer Result = default(SBCryptoProv.TElCustomCryptoKeyContainer);
			Result = null;
			return Result;
		}
		
		/// <summary>
		/// Compares the OID by content against each known set in turn, and the first match fills
		/// FP, FA and FQ from fixed hex literals. An OID that matches none of the eight sets throws
		/// EElCryptoKeyError 88077 before any field is touched, so FP, FQ and FA keep their
		/// previous contents.
		/// </summary>
		protected internal void LoadParamset(byte[] Paramset)
		{
			int Size = 0;
			// The test set uses 64-byte P and A, and every other set below uses 128 bytes. Q is 32
			// bytes in all of them.
			if (SBUtils.__Global.CompareContent(Paramset, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_TEST))
			{
				// Size is passed by reference to StringToBinary, so it is set back to 32
				// explicitly before Q is converted, rather than reusing whatever the earlier calls
				// left in it.
				Size = 64;
				SBUtils.__Global.SetLength(ref FP, Size);
				SBUtils.__Global.SetLength(ref FQ, 32);
				SBUtils.__Global.SetLength(ref FA, Size);
				SBUtils.__Global.StringToBinary("EE8172AE8996608FB69359B89EB82A69854510E2977A4D63BC97322CE5DC3386EA0A12B343E9190F23177539845839786BB0C345D165976EF2195EC9B1C379E3", ref FP, ref Size);
				SBUtils.__Global.StringToBinary("9E96031500C8774A869582D4AFDE2127AFAD2538B4B6270A6F7C8837B50D50F206755984A49E509304D648BE2AB5AAB18EBE2CD46AC3D8495B142AA6CE23E21C", ref FA, ref Size);
				Size = 32;
				SBUtils.__Global.StringToBinary("98915E7EC8265EDFCDA31E88F24809DDB064BDC7285DD50D7289F0AC6F49DD2D", ref FQ, ref Size);
			}
			else if (SBUtils.__Global.CompareContent(Paramset, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_A))
			{
				// Each following branch repeats the same steps with Size 128: allocate, convert P
				// and A from hex, then reset Size to 32 for Q.
				Size = 128;
				SBUtils.__Global.SetLength(ref FP, Size);
				SBUtils.__Global.SetLength(ref FQ, 32);
				SBUtils.__Global.SetLength(ref FA, Size);
				SBUtils.__Global.StringToBinary("B4E25EFB018E3C8B87505E2A67553C5EDC56C2914B7E4F89D23F03F03377E70A2903489DD60E78418D3D851EDB5317C4871E40B04228C3B7902963C4B7D85D52B9AA88F2AFDBEB28DA8869D6DF846A1D98924E925561BD69300B9DDD05D247B5922D967CBB02671881C57D10E5EF72D3E6DAD4223DC82AA1F7D0294651A480DF", ref FP, ref Size);
				SBUtils.__Global.StringToBinary("8FD36731237654BBE41F5F1F8453E71CA414FFC22C25D915309E5D2E62A2A26C7111F3FC79568DAFA028042FE1A52A0489805C0DE9A1A469C844C7CABBEE625C3078888C1D85EEA883F1AD5BC4E6776E8E1A0750912DF64F79956499F1E182475B0B60E2632ADCD8CF94E9C54FD1F3B109D81F00BF2AB8CB862ADF7D40B9369A", ref FA, ref Size);
				Size = 32;
				SBUtils.__Global.StringToBinary("972432A437178B30BD96195B773789AB2FFF15594B176DD175B63256EE5AF2CF", ref FQ, ref Size);
			}
			else if (SBUtils.__Global.CompareContent(Paramset, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_B))
			{
				Size = 128;
				SBUtils.__Global.SetLength(ref FP, Size);
				SBUtils.__Global.SetLength(ref FQ, 32);
				SBUtils.__Global.SetLength(ref FA, Size);
				SBUtils.__Global.StringToBinary("C6971FC57524B30C9018C5E621DE15499736854F56A6F8AEE65A7A404632B1BCF0349FFCAFCB0A103177971FC1612ADCDB8C8CC938C70225C8FD12AFF01B1D064E0AD6FDE6AB9159166CB9F2FC171D92F0CC7B6A6B2CD7FA342ACBE2C9315A42D576B1ECCE77A963157F3D0BD96A8EB0B0F3502AD238101B05116334F1E5B7AB", ref FP, ref Size);
				SBUtils.__Global.StringToBinary("3D26B467D94A3FFC9D71BF8DB8934084137264F3C2E9EB16DCA214B8BC7C872485336744934FD2EF5943F9ED0B745B90AA3EC8D70CDC91682478B664A2E1F8FB56CEF2972FEE7EDB084AF746419B854FAD02CC3E3646FF2E1A18DD4BEB3C44F7F2745588029649674546CC9187C207FB8F2CECE8E2293F68395C4704AF04BAB5", ref FA, ref Size);
				Size = 32;
				SBUtils.__Global.StringToBinary("B09D634C10899CD7D4C3A7657403E05810B07C61A688BAB2C37F475E308B0607", ref FQ, ref Size);
			}
			else if (SBUtils.__Global.CompareContent(Paramset, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_C))
			{
				Size = 128;
				SBUtils.__Global.SetLength(ref FP, Size);
				SBUtils.__Global.SetLength(ref FQ, 32);
				SBUtils.__Global.SetLength(ref FA, Size);
				SBUtils.__Global.StringToBinary("9D88E6D7FE3313BD2E745C7CDD2AB9EE4AF3C8899E847DE74A33783EA68BC30588BA1F738C6AAF8AB350531F1854C3837CC3C860FFD7E2E106C3F63B3D8A4C034CE73942A6C3D585B599CF695ED7A3C4A93B2B947B7157BB1A1C043AB41EC8566C6145E938A611906DE0D32E562494569D7E999A0DDA5C879BDD91FE124DF1E9", ref FP, ref Size);
				SBUtils.__Global.StringToBinary("7447ED7156310599070B12609947A5C8C8A8625CF1CF252B407B331F93D639DDD1BA392656DECA992DD035354329A1E95A6E32D6F47882D960B8F10ACAFF796D13CD9611F853DAB6D2623483E46788708493937A1A29442598AEC2E0742022563440FE9C18740ECE6765AC05FAF024A64B026E7E408840819E962E7E5F401AE3", ref FA, ref Size);
				Size = 32;
				SBUtils.__Global.StringToBinary("FADD197ABD19A1B4653EECF7ECA4D6A22B1F7F893B641F901641FBB555354FAF", ref FQ, ref Size);
			}
			else if (SBUtils.__Global.CompareContent(Paramset, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_D))
			{
				Size = 128;
				SBUtils.__Global.SetLength(ref FP, Size);
				SBUtils.__Global.SetLength(ref FQ, 32);
				SBUtils.__Global.SetLength(ref FA, Size);
				SBUtils.__Global.StringToBinary("80F102D32B0FD167D069C27A307ADAD2C466091904DBAA55D5B8CC7026F2F7A1919B890CB652C40E054E1E9306735B43D7B279EDDF9102001CD9E1A831FE8A163EED89AB07CF2ABE8242AC9DEDDDBF98D62CDDD1EA4F5F15D3A42A6677BDD293B24260C0F27C0F1D15948614D567B66FA902BAA11A69AE3BCEADBB83E399C9B5", ref FP, ref Size);
				SBUtils.__Global.StringToBinary("6BCC0B4FADB3889C1E06ADD23CC09B8AB6ECDEDF73F04632595EE4250005D6AF5F5ADE44CB1E26E6263C672347CFA26F9E9393681E6B759733784CDE5DBD9A14A39369DFD99FA85CC0D10241C4010343F34A91393A706CF12677CBFA1F578D6B6CFBE8A1242CFCC94B3B653A476E145E3862C18CC3FED8257CFEF74CDB205BF1", ref FA, ref Size);
				Size = 32;
				SBUtils.__Global.StringToBinary("F0F544C418AAC234F683F033511B65C21651A6078BDA2D69BB9F732867502149", ref FQ, ref Size);
			}
			else if (SBUtils.__Global.CompareContent(Paramset, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_XCHA))
			{
				Size = 128;
				SBUtils.__Global.SetLength(ref FP, Size);
				SBUtils.__Global.SetLength(ref FQ, 32);
				SBUtils.__Global.SetLength(ref FA, Size);
				SBUtils.__Global.StringToBinary("CA3B3F2EEE9FD46317D49595A9E7518E6C63D8F4EB4D22D10D28AF0B8839F079F8289E603B03530784B9BB5A1E76859E4850C670C7B71C0DF84CA3E0D6C177FE9F78A9D8433230A883CD82A2B2B5C7A3306980278570CDB79BF01074A69C9623348824B0C53791D53C6A78CAB69E1CFB28368611A397F50F541E16DB348DBE5F", ref FP, ref Size);
				SBUtils.__Global.StringToBinary("BE27D652F2F1E339DA734211B85B06AE4DE236AA8FBEEB3F1ADCC52CD43853777E834A6A518138678A8ADBD3A55C70A7EAB1BA7A0719548677AAF4E609FFB47F6B9D7E45B0D06D83D7ADC53310ABD85783E7317F7EC73268B6A9C08D260B85D8485696CA39C17B17F044D1E050489036ABD381C5E6BF82BA352A1AFF136601AF", ref FA, ref Size);
				Size = 32;
				SBUtils.__Global.StringToBinary("CAE4D85F80C147704B0CA48E85FB00A9057AA4ACC44668E17F1996D7152690D9", ref FQ, ref Size);
			}
			else if (SBUtils.__Global.CompareContent(Paramset, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_XCHB))
			{
				Size = 128;
				SBUtils.__Global.SetLength(ref FP, Size);
				SBUtils.__Global.SetLength(ref FQ, 32);
				SBUtils.__Global.SetLength(ref FA, Size);
				SBUtils.__Global.StringToBinary("9286DBDA91ECCFC3060AA5598318E2A639F5BA90A4CA656157B2673FB191CD0589EE05F4CEF1BD13508408271458C30851CE7A4EF534742BFB11F4743C8F787B11193BA304C0E6BCA25701BF88AF1CB9B8FD4711D89F88E32B37D95316541BF1E5DBB4989B3DF13659B88C0F97A3C1087B9F2D5317D557DCD4AFC6D0A754E279", ref FP, ref Size);
				SBUtils.__Global.StringToBinary("7E9C3096676F51E3B2F9884CF0AC2156779496F410E049CED7E53D8B7B5B366B1A6008E5196605A55E89C3190DABF80B9F1163C979FCD18328DAE5E9048811B370107BB7715F82091BB9DE0E33EE2FED6255474F8769FCE5EAFAEEF1CB5A32E0D5C6C2F0FC0B3447072947F5B4C387666993A333FC06568E534AD56D2338D729", ref FA, ref Size);
				Size = 32;
				SBUtils.__Global.StringToBinary("C966E9B3B8B7CDD82FF0F83AF87036C38F42238EC50A876CD390E43D67B6013F", ref FQ, ref Size);
			}
			else if (SBUtils.__Global.CompareContent(Paramset, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_XCHC))
			{
				Size = 128;
				SBUtils.__Global.SetLength(ref FP, Size);
				SBUtils.__Global.SetLength(ref FQ, 32);
				SBUtils.__Global.SetLength(ref FA, Size);
				SBUtils.__Global.StringToBinary("B194036ACE14139D36D64295AE6C50FC4B7D65D8B340711366CA93F383653908EE637BE428051D86612670AD7B402C09B820FA77D9DA29C8111A8496DA6C261A53ED252E4D8A69A20376E6ADDB3BDCD331749A491A184B8FDA6D84C31CF05F9119B5ED35246EA4562D85928BA1136A8D0E5A7E5C764BA8902029A1336C631A1D", ref FP, ref Size);
				SBUtils.__Global.StringToBinary("3F1817052BAA7598FE3E4F4FC5C5F616E122CFF9EBD89EF81DC7CE8BF56CC64B43586C80F1C4F56DD5718FDD76300BE336784259CA25AADE5A483F64C02A20CF4A10F9C189C433DEFE31D263E6C9764660A731ECCAECB74C8279303731E8CF69205BC73E5A70BDF93E5BB681DAB4EEB9C733CAAB2F673C475E0ECA921D29782E", ref FA, ref Size);
				Size = 32;
				SBUtils.__Global.StringToBinary("96120477DF0F3896628E6F4A88D83C93204C210FF262BCCB7DAE450355125259", ref FQ, ref Size);
			}
			else
				throw new SBCryptoProv.EElCryptoKeyError(88077, "Invalid property value");
		}
		
		/// <summary>
		/// Because the constructor calls Reset, every new instance, including those made by Clone
		/// and MetaClass.new, starts with the CP_A set loaded and both flags false.
		/// </summary>
		public TElBuiltInGOST341094CryptoKey(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)  : base(CryptoProvider)
		{
			Reset();
		}
		
		/// <summary>
		/// Releases the listed arrays through ReleaseArray, then calls base.Destroy last.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FQ);
			SBUtils.__Global.ReleaseArray(ref FA);
			SBUtils.__Global.ReleaseArray(ref FY);
			SBUtils.__Global.ReleaseArray(ref FX);
			SBUtils.__Global.ReleaseArray(ref FC);
			SBUtils.__Global.ReleaseArray(ref FD);
			SBUtils.__Global.ReleaseArray(ref FParamSet);
			SBUtils.__Global.ReleaseArray(ref FDigestParamSet);
			SBUtils.__Global.ReleaseArray(ref FEncryptionParamSet);
			base.Destroy();
		}
		
		/// <summary>
		/// Bits is only checked against the provider's MaxPublicKeySize, and a limit of 0 or less,
		/// or no provider, skips that check. The size of the generated key follows from FP.
		/// Example: with MaxPublicKeySize 512, Bits 1024 throws 88071 before any state changes.
		/// </summary>
		public override void Generate(int Bits, SBCryptoProv.TElCPParameters Params = default(SBCryptoProv.TElCPParameters), SBTypes.TSBProgressFunc ProgressFunc = default(SBTypes.TSBProgressFunc), System.Object ProgressData = default(System.Object))
		{
			TElBuiltInGOST341094CryptoKey schema = this;
			if (FCryptoProvider != null && FCryptoProvider.Options.MaxPublicKeySize > 0 && Bits > FCryptoProvider.Options.MaxPublicKeySize)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");
			// Applies each parameter through SetKeyProp in index order. A parameter-set OID
			// reloads FP, FQ and FA, and a later P, Q or A entry overrides it; unknown IDs go to
			// the base class. With Count 0, stop is -1 and the loop body never runs.
			if (Params != null)
			{
				int i = 0;
				int stop = Params.Count - 1;
				if (stop >= i)
				{
					do
					{
						SetKeyProp(Params.get_OIDs(i), Params[i]);
						i++ ;
					}
					while (i != stop + 1);
				}
			}
			SBMath.TLInt p = default(SBMath.TLInt);
			SBMath.TLInt q = default(SBMath.TLInt);
			SBMath.TLInt a = default(SBMath.TLInt);
			SBMath.TLInt Y = default(SBMath.TLInt);
			SBMath.TLInt X = default(SBMath.TLInt);
			// All five TLInt values are created before the try, so the finally block can destroy
			// each of them even when the empty-parameter check throws.
			SBMath.__Global.LCreate(out p);
			SBMath.__Global.LCreate(out q);
			SBMath.__Global.LCreate(out a);
			SBMath.__Global.LCreate(out Y);
			SBMath.__Global.LCreate(out X);
			try
			{
				// After Reset these three are filled, so this check fails only if one was emptied
				// through SetKeyProp or Params.
				if ((((FP == null)?0:((System.Array) FP).Length) == 0) || (((FQ == null)?0:((System.Array) FQ).Length) == 0) || (((FA == null)?0:((System.Array) FA).Length) == 0))
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88095, "Key generation failed");
				// Converts the byte arrays into TLInt values; Generate_Keys then fills X and Y
				// through its ref arguments.
				SBUtils.__Global.PointerToLInt(ref p, FP, ((FP == null)?0:((System.Array) FP).Length));
				SBUtils.__Global.PointerToLInt(ref q, FQ, ((FQ == null)?0:((System.Array) FQ).Length));
				SBUtils.__Global.PointerToLInt(ref a, FA, ((FA == null)?0:((System.Array) FA).Length));
				SBGOST341094.TElGOSTSigner.Generate_Keys(p, q, a, ref X, ref Y);
				// The results are written back only after Generate_Keys returns. If it throws, FX,
				// FY and both flags keep their earlier values, while any properties already
				// applied from Params stay applied.
				__Global.LIntToByteArray(X, ref FX);
				__Global.LIntToByteArray(Y, ref FY);
				// Both flags are set directly rather than through UpdateKeyState, so TrimParams
				// sees FSecretKey as true and includes FX.
				FSecretKey = true;
				FPublicKey = true;
				schema.TrimParams();
			}
			finally
			{
				SBMath.__Global.LDestroy(ref p);
				SBMath.__Global.LDestroy(ref q);
				SBMath.__Global.LDestroy(ref a);
				SBMath.__Global.LDestroy(ref Y);
				SBMath.__Global.LDestroy(ref X);
			}
		}
		
		/// <summary>
		/// Empties every key array, then reloads the CP_A set so P, Q and A are present again. FY
		/// and FX stay empty, so the key is neither public nor secret until Generate, an import or
		/// SetKeyProp supplies them. base.Reset runs before the fields here are cleared.
		/// </summary>
		public override void Reset()
		{
			TElBuiltInGOST341094CryptoKey schema = this;
			base.Reset();
			SBUtils.__Global.SetLength(ref FP, 0);
			SBUtils.__Global.SetLength(ref FQ, 0);
			SBUtils.__Global.SetLength(ref FA, 0);
			SBUtils.__Global.SetLength(ref FY, 0);
			SBUtils.__Global.SetLength(ref FX, 0);
			SBUtils.__Global.SetLength(ref FC, 0);
			SBUtils.__Global.SetLength(ref FD, 0);
			Fx0 = 0;
			// Assigns the constant itself, whereas SetKeyProp stores its value through CloneArray.
			FParamSet = SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_A;
			schema.LoadParamset(FParamSet);
			FDigestParamSet = SBConstants.__Global.SB_OID_GOST_R3411_1994_PARAM_CP;
			FEncryptionParamSet = SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_A;
			FPublicKey = false;
			FSecretKey = false;
		}
		
		/// <summary>
		/// Copies Size bytes from Buffer at StartIndex into a resized FY and passes it through
		/// ChangeByteOrder; ExportPublic applies ChangeByteOrder again on the way out. With Size 0,
		/// FY becomes empty and FPublicKey keeps its previous value. Params is not read.
		/// </summary>
		public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, SBCryptoProv.TElCPParameters Params = default(SBCryptoProv.TElCPParameters))
		{
			SBUtils.__Global.SetLength(ref FY, Size);
			if (Size > 0)
			{
				SBUtils.__Global.SBMove(Buffer, StartIndex, FY, 0, Size);
				FY = SBUtils.__Global.ChangeByteOrder(FY);
				FPublicKey = true;
			}
		}
		
		/// <summary>
		/// Mirrors ImportPublic for FX and FSecretKey. With Size 0, FX is emptied but FSecretKey
		/// keeps its previous value.
		/// </summary>
		public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, SBCryptoProv.TElCPParameters Params = default(SBCryptoProv.TElCPParameters))
		{
			SBUtils.__Global.SetLength(ref FX, Size);
			if (Size > 0)
			{
				SBUtils.__Global.SBMove(Buffer, StartIndex, FX, 0, Size);
				FX = SBUtils.__Global.ChangeByteOrder(FX);
				FSecretKey = true;
			}
		}
		
		/// <summary>
		/// Uses a size query: when the caller's Size is smaller than FY, Size is set to the needed
		/// length and nothing is written. Example: with a 128-byte FY and Size 0 on entry, Size
		/// returns as 128. A second call with Size of 128 or more copies the bytes and sets Size to
		/// 128. Buffer is never resized here, so the caller must allocate at least StartIndex plus
		/// Size bytes.
		/// </summary>
		public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = default(SBCryptoProv.TElCPParameters))
		{
			byte[] tmpPubKey = null;
			try
			{
				SBUtils.__Global.SetLength(ref tmpPubKey, 0);
				if (Size < ((FY == null)?0:((System.Array) FY).Length))
				{
					Size = ((FY == null)?0:((System.Array) FY).Length);
					return ;
				}
				Size = ((FY == null)?0:((System.Array) FY).Length);
				// Converts a separate array, so FY itself stays in its stored order; the finally
				// block releases tmpPubKey on every path, including the early return.
				tmpPubKey = SBUtils.__Global.ChangeByteOrder(FY);
				// With an empty FY, Size becomes 0 and the move is skipped, so Buffer is left
				// untouched.
				if (((FY == null)?0:((System.Array) FY).Length) > 0)
					SBUtils.__Global.SBMove(tmpPubKey, 0, Buffer, StartIndex, Size);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref tmpPubKey);
			}
		}
		
		/// <summary>
		/// Applies the same size query as ExportPublic to FX. After ClearSecret or ClonePublic it
		/// reports Size 0 and copies nothing.
		/// </summary>
		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = default(SBCryptoProv.TElCPParameters))
		{
			byte[] tmpKey = null;
			try
			{
				SBUtils.__Global.SetLength(ref tmpKey, 0);
				if (Size < ((FX == null)?0:((System.Array) FX).Length))
				{
					Size = ((FX == null)?0:((System.Array) FX).Length);
					return ;
				}
				Size = ((FX == null)?0:((System.Array) FX).Length);
				tmpKey = SBUtils.__Global.ChangeByteOrder(FX);
				if (((FX == null)?0:((System.Array) FX).Length) > 0)
					SBUtils.__Global.SBMove(tmpKey, 0, Buffer, StartIndex, Size);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref tmpKey);
			}
		}
		
		/// <summary>
		/// Copies P, Q, A, Y, X and the three OIDs through CloneArray, and copies both flags. The
		/// new key's constructor has already run Reset, so its FC and FD are empty and its Fx0 is
		/// 0. Params is not read.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters Params = default(SBCryptoProv.TElCPParameters))
		{
			SBCryptoProv.TElCustomCryptoKey Result = default(SBCryptoProv.TElCustomCryptoKey);
			TElBuiltInGOST341094CryptoKey NewKey = new TElBuiltInGOST341094CryptoKey(FCryptoProvider);
			NewKey.FP = SBUtils.__Global.CloneArray(FP);
			NewKey.FQ = SBUtils.__Global.CloneArray(FQ);
			NewKey.FA = SBUtils.__Global.CloneArray(FA);
			NewKey.FY = SBUtils.__Global.CloneArray(FY);
			NewKey.FX = SBUtils.__Global.CloneArray(FX);
			NewKey.FSecretKey = FSecretKey;
			NewKey.FPublicKey = FPublicKey;
			NewKey.FParamSet = SBUtils.__Global.CloneArray(FParamSet);
			NewKey.FDigestParamSet = SBUtils.__Global.CloneArray(FDigestParamSet);
			NewKey.FEncryptionParamSet = SBUtils.__Global.CloneArray(FEncryptionParamSet);
			Result = NewKey;
			return Result;
		}
		
		/// <summary>
		/// Runs Clone and then ClearSecret on the copy. The result keeps FY and FPublicKey but has
		/// an empty FX and FSecretKey false, and this key is unchanged.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters Params = default(SBCryptoProv.TElCPParameters))
		{
			SBCryptoProv.TElCustomCryptoKey Result = default(SBCryptoProv.TElCustomCryptoKey);
			 {
				var withTempVar = (TElBuiltInGOST341094CryptoKey) Clone(Params);
				withTempVar.ClearSecret();
				Result = withTempVar;
			}
			return Result;
		}
		
		/// <summary>
		/// Goes through Reset, which also discards X, C, D and Fx0 and restores the default
		/// parameter, digest and encryption sets.
		/// </summary>
		public override void ClearPublic()
		{
			Reset();
		}
		
		/// <summary>
		/// Only FX and the secret flag change; FPublicKey, FY and the domain values are kept.
		/// </summary>
		public override void ClearSecret()
		{
			FX = SBUtils.__Global.EmptyArray();
			FSecretKey = false;
		}
		
		/// <summary>
		/// Returns array properties through CloneArray and builds X0 from Fx0 after a cast to int.
		/// Any ID not listed falls through to base.GetKeyProp, which is the only place Default is
		/// used.
		/// </summary>
		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = default(byte[]))
		{
			byte[] Result = default(byte[]);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P))
				Result = SBUtils.__Global.CloneArray(FP);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q))
				Result = SBUtils.__Global.CloneArray(FQ);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A))
				Result = SBUtils.__Global.CloneArray(FA);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X))
				Result = SBUtils.__Global.CloneArray(FX);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y))
				Result = SBUtils.__Global.CloneArray(FY);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_C))
				Result = SBUtils.__Global.CloneArray(FC);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_D))
				Result = SBUtils.__Global.CloneArray(FD);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X0))
				Result = SBCryptoProvUtils.__Global.GetBufferFromInteger((int) (Fx0));
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET))
				Result = SBUtils.__Global.CloneArray(FParamSet);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
				Result = SBUtils.__Global.CloneArray(FDigestParamSet);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
				Result = SBUtils.__Global.CloneArray(FEncryptionParamSet);
			else
				Result = base.GetKeyProp(PropID, Default);
			return Result;
		}
		
		/// <summary>
		/// Every key-material property ends in UpdateKeyState. On a freshly reset key, where P, Q
		/// and A are already loaded, setting Y makes it public and setting X makes it secret. The
		/// digest and encryption OIDs skip UpdateKeyState, which does not read them.
		/// </summary>
		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			TElBuiltInGOST341094CryptoKey schema = this;
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P))
			{
				FP = SBUtils.__Global.CloneArray(Value);
				UpdateKeyState();
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q))
			{
				FQ = SBUtils.__Global.CloneArray(Value);
				UpdateKeyState();
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A))
			{
				FA = SBUtils.__Global.CloneArray(Value);
				UpdateKeyState();
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X))
			{
				FX = SBUtils.__Global.CloneArray(Value);
				UpdateKeyState();
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y))
			{
				FY = SBUtils.__Global.CloneArray(Value);
				UpdateKeyState();
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_C))
			{
				FC = SBUtils.__Global.CloneArray(Value);
				UpdateKeyState();
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_D))
			{
				FD = SBUtils.__Global.CloneArray(Value);
				UpdateKeyState();
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X0))
			{
				// Reads the integer from offset 0 of Value and casts it to uint.
				Fx0 = (uint) SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
				UpdateKeyState();
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET))
			{
				// FParamSet is stored before LoadParamset runs. An unknown OID therefore leaves
				// FParamSet holding Value while FP, FQ and FA keep their earlier contents, and the
				// exception propagates before UpdateKeyState.
				FParamSet = SBUtils.__Global.CloneArray(Value);
				schema.LoadParamset(Value);
				UpdateKeyState();
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
				FDigestParamSet = SBUtils.__Global.CloneArray(Value);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
				FEncryptionParamSet = SBUtils.__Global.CloneArray(Value);
			else
				base.SetKeyProp(PropID, Value);
		}
		
		/// <summary>
		/// A different Algorithm returns false before any property is read. Otherwise each array is
		/// compared first by length and then by CompareMem over that length. Because of &amp;&amp;,
		/// a mismatch skips later CompareMem calls, but the remaining GetKeyProp calls on Source
		/// still run.
		/// </summary>
		public override bool Equals(SBCryptoProv.TElCustomCryptoKey Source, bool PublicOnly, SBCryptoProv.TElCPParameters Params = default(SBCryptoProv.TElCPParameters))
		{
			byte[] b = default(byte[]);
			TElBuiltInGOST341094CryptoKey key = this;
			bool Result = false;
			try
			{
				Result = false;
				if (key.Algorithm != Source.Algorithm)
					return  Result;
				Result = true;
				b = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P);
				Result = Result && (((FP == null)?0:((System.Array) FP).Length) == ((b == null)?0:((System.Array) b).Length)) && SBUtils.__Global.CompareMem(FP, 0, b, 0, ((FP == null)?0:((System.Array) FP).Length));
				b = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q);
				Result = Result && (((FQ == null)?0:((System.Array) FQ).Length) == ((b == null)?0:((System.Array) b).Length)) && SBUtils.__Global.CompareMem(FQ, 0, b, 0, ((FQ == null)?0:((System.Array) FQ).Length));
				b = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A);
				Result = Result && (((FA == null)?0:((System.Array) FA).Length) == ((b == null)?0:((System.Array) b).Length)) && SBUtils.__Global.CompareMem(FA, 0, b, 0, ((FA == null)?0:((System.Array) FA).Length));
				// X is part of equality only when PublicOnly is false. Matches leaves X and Y out.
				if (!PublicOnly)
				{
					b = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X);
					Result = Result && (((FX == null)?0:((System.Array) FX).Length) == ((b == null)?0:((System.Array) b).Length)) && SBUtils.__Global.CompareMem(FX, 0, b, 0, ((FX == null)?0:((System.Array) FX).Length));
				}
				// Y is compared whatever PublicOnly is.
				b = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y);
				Result = Result && (((FY == null)?0:((System.Array) FY).Length) == ((b == null)?0:((System.Array) b).Length)) && SBUtils.__Global.CompareMem(FY, 0, b, 0, ((FY == null)?0:((System.Array) FY).Length));
				b = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET);
				// Compares the OIDs by content, with Source's value as the first argument.
				Result = Result && SBUtils.__Global.CompareContent(b, FParamSet);
				b = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET);
				Result = Result && SBUtils.__Global.CompareContent(b, FDigestParamSet);
				b = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET);
				Result = Result && SBUtils.__Global.CompareContent(b, FEncryptionParamSet);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref b);
			}
			return  Result;
		}
		
		/// <summary>
		/// Runs the same checks as Equals but leaves out X and Y. Two keys with different key
		/// values still match when their Algorithm, P, Q, A and all three set OIDs agree.
		/// </summary>
		public override bool Matches(SBCryptoProv.TElCustomCryptoKey Source, SBCryptoProv.TElCPParameters Params = default(SBCryptoProv.TElCPParameters))
		{
			byte[] b = default(byte[]);
			TElBuiltInGOST341094CryptoKey key = this;
			bool Result = false;
			try
			{
				Result = false;
				if (key.Algorithm != Source.Algorithm)
					return  Result;
				Result = true;
				b = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P);
				Result = Result && (((FP == null)?0:((System.Array) FP).Length) == ((b == null)?0:((System.Array) b).Length)) && SBUtils.__Global.CompareMem(FP, 0, b, 0, ((FP == null)?0:((System.Array) FP).Length));
				b = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q);
				Result = Result && (((FQ == null)?0:((System.Array) FQ).Length) == ((b == null)?0:((System.Array) b).Length)) && SBUtils.__Global.CompareMem(FQ, 0, b, 0, ((FQ == null)?0:((System.Array) FQ).Length));
				b = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A);
				Result = Result && (((FA == null)?0:((System.Array) FA).Length) == ((b == null)?0:((System.Array) b).Length)) && SBUtils.__Global.CompareMem(FA, 0, b, 0, ((FA == null)?0:((System.Array) FA).Length));
				b = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET);
				Result = Result && SBUtils.__Global.CompareContent(b, FParamSet);
				b = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET);
				Result = Result && SBUtils.__Global.CompareContent(b, FDigestParamSet);
				b = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET);
				Result = Result && SBUtils.__Global.CompareContent(b, FEncryptionParamSet);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref b);
			}
			return  Result;
		}
		
		public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return TElBuiltInGOST341094CryptoKey.MetaClass.Instance;
		}
		
		/// <summary>
		/// Recomputes both flags from array lengths alone: public needs non-empty P, Q, A and Y,
		/// and secret needs non-empty P, Q, A and X. Example: after Reset (P 128, Q 32 and A 128
		/// bytes, Y and X empty), setting a 128-byte Y gives public true and secret false. Emptying
		/// P afterwards makes both false.
		/// </summary>
		public void UpdateKeyState()
		{
			TElBuiltInGOST341094CryptoKey schema = this;
			schema.FPublicKey = (((FP == null)?0:((System.Array) FP).Length) > 0) && (((FQ == null)?0:((System.Array) FQ).Length) > 0) && (((FA == null)?0:((System.Array) FA).Length) > 0) && (((FY == null)?0:((System.Array) FY).Length) > 0);
			TElBuiltInGOST341094CryptoKey schema1 = this;
			schema1.FSecretKey = (((FP == null)?0:((System.Array) FP).Length) > 0) && (((FQ == null)?0:((System.Array) FQ).Length) > 0) && (((FA == null)?0:((System.Array) FA).Length) > 0) && (((FX == null)?0:((System.Array) FX).Length) > 0);
		}
		
		#region Nested type: MetaClass
		
		/// <summary>
		/// Factory for this key type. Its constructor is protected, and Instance is the only object
		/// this class creates from it.
		/// </summary>
		public new class MetaClass  : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
		{

            protected MetaClass()
			{
			}

			public new static readonly TElBuiltInGOST341094CryptoKey.MetaClass Instance = new TElBuiltInGOST341094CryptoKey.MetaClass();
			
			public override System.Type ActualType()
			{
				return typeof(TElBuiltInGOST341094CryptoKey);
			}
			
			/// <summary>
			/// Builds the key through the public constructor, so the new object starts in the state
			/// Reset leaves.
			/// </summary>
			public override object @new(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElBuiltInGOST341094CryptoKey(CryptoProvider);
			}
		}
		
		#endregion
	}
}
