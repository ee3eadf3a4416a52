/*
 * Reads and writes the public-key record of a DKIM DNS TXT entry (tags such as v=, k=, p=, g=, n=,
 * t=, s=) and the RSA key stored in its p= value. TElDKDNSRecord.Load splits the record text into
 * tag=value pairs, fills its fields and hands the p= value to TElDKRSAPublicKey.Load, which
 * Base64-decodes it and walks the DER tree down to the modulus and exponent. Saving runs the other
 * way: the key rebuilds the DER structure and Base64-encodes it, and the record wraps that text in
 * the tag list. The record owns its key object and frees it on Clear, on Assign and on a failed
 * load.
 */
using System;
using System.Text;

using SBConstants;
using SBRSA;
using SBEncoding;
using SBStrUtils;
using SBUtils;
using SBASN1Tree;
using SBStringList;
using static SBConstants.__Global;
using static SBEncoding.__Global;
using static SBStrUtils.__Global;
using static SBUtils.__Global;
using static SBASN1Tree.__Global;

namespace SBDomainKeys
{
	/// <summary>
	/// RSA key kept as the raw big-endian content of the ASN.1 INTEGERs for the modulus and the
	/// exponent, which is the form Load reads and Save writes back.
	/// </summary>
	public class TElDKRSAPublicKey : TElDKPublicKey
	{
		protected internal byte[] FExponent;
		protected internal byte[] FModulus;

		public TElDKRSAPublicKey()
		{
			FKeyType = TDKKeyType.ktRSA;
			FExponent = EmptyArray();
			FModulus = EmptyArray();
		}

		/// <summary>
		/// A source of another key type only reaches the base Assign, so this key's modulus and
		/// exponent stay as they were; an RSA source is copied into freshly cleared arrays.
		/// </summary>
		public override void Assign(TElDKPublicKey Source)
		{
			if (Source is TElDKRSAPublicKey)
			{
				Clear();
				FModulus = SBCopy(((TElDKRSAPublicKey)(Source)).FModulus);
				FExponent = SBCopy(((TElDKRSAPublicKey)(Source)).FExponent);
				base.Assign(Source);
			}
			else
				base.Assign(Source);
		}

		public override void Clear()
		{
			ReleaseArray(ref FModulus);
			ReleaseArray(ref FExponent);
			base.Clear();
		}

		public override TElDKPublicKey Clone()
		{
			TElDKPublicKey Result;
			Result = new TElDKRSAPublicKey();
			Result.Assign(this);
			return Result;
		}

		/// <summary>
		/// Makes a new key pair, keeps the public half in the fields and returns the encoded public
		/// key. The private key is released before returning, so it is lost unless the caller has
		/// saved it some other way.
		/// </summary>
		public byte[] Generate(int Bits)
		{
			int ModCount, ExpCount;
			byte[] PrivKey = null;
			int PrivKeyCount = 0, PubKeyCount = 0;
			byte[] PubKey = null;

			Clear();

			ExpCount = 0;
			ModCount = 0;
			PrivKeyCount = 0;
			PubKeyCount = 0;
			// This first call is made with empty buffers and its result is ignored. The counts it
			// leaves behind size the buffers for the second call, and that second call's result
			// decides whether generation succeeded.
			SBRSA.__Global.Generate(Bits, ref FModulus, ref ModCount, ref FExponent, ref ExpCount,
				ref PrivKey, ref PrivKeyCount, ref PubKey, ref PubKeyCount, null, null);
			SetLength(ref FModulus, ModCount);
			SetLength(ref FExponent, ExpCount);
			SetLength(ref PrivKey, PrivKeyCount);
			SetLength(ref PubKey, PubKeyCount);

			if (!SBRSA.__Global.Generate(Bits, ref FModulus, ref ModCount, ref FExponent, ref ExpCount,
				ref PrivKey, ref PrivKeyCount, ref PubKey, ref PubKeyCount, null, null))
			{
				ReleaseArray(ref FModulus);
				ReleaseArray(ref FExponent);
				ReleaseArray(ref PrivKey);
				ReleaseArray(ref PubKey);
				throw new EElDomainKeysError("Cannot generate DNS key");
			}

			// The second call may report fewer bytes than the first, so the arrays are trimmed to
			// the final counts.
			SetLength(ref FModulus, ModCount);
			SetLength(ref FExponent, ExpCount);
			SetLength(ref PubKey, PubKeyCount);

			ReleaseArray(ref PrivKey);

			FAvailable = true;
			FRevoked = false;
			return PubKey;
		}

		/// <summary>
		/// Returns false and leaves the key unavailable on any decoding or structure mismatch. It
		/// only returns true when every node has exactly the expected tag and child count.
		/// </summary>
		public override bool Load(string Data)
		{
			Clear();

			int ModulusLength, ExponentLength;
			TElASN1ConstrainedTag Certificate = null, Certificate1 = null;
			TElASN1CustomTag Certificate2 = null, Certificate3;
			bool Result = false;
			byte[] KeyBA = null;

			// An empty p= value is treated as a key that is present but revoked, and Save later
			// writes it back as empty text.
			if (StringIsEmpty(Data))
			{
				FAvailable = true;
				FRevoked = true;
				Result = true;
				return Result;
			}

			Result = false;
			byte[] szKey = BytesOfString(Data);
			ModulusLength = SBUtils.__Global.GetArrayLength(szKey);
			// The decoded output is never longer than the Base64 input, so the input length is a
			// large enough buffer, and the length is trimmed after decoding.
			SetLength(ref KeyBA, ModulusLength);
			if (Base64Decode(szKey, ref KeyBA, ref ModulusLength) != 0)
			{
				return Result;
			}
			ReleaseArray(ref szKey);
			SetLength(ref KeyBA, ModulusLength);

			if (ModulusLength == 0)
			{
				return Result;
			}

			Certificate = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Certificate.LoadFromBuffer(KeyBA))
				{
					ReleaseArray(ref KeyBA);
					return Result;
				}
				ReleaseArray(ref KeyBA);
				// Expected shape: SEQUENCE { SEQUENCE { OID rsaEncryption, params }, BIT STRING }.
				// The parameters node is counted but not inspected.
				if ((Certificate.Count != 1))
				{
					return Result;
				}

				Certificate2 = Certificate.GetField(0);
				if ((Certificate2.TagId != SB_ASN1_SEQUENCE) || 
					(!Certificate2.IsConstrained))
				{
					return Result;
				}

				Certificate1 = (TElASN1ConstrainedTag)Certificate2;
				if (Certificate1.Count != 2)
				{
					return Result;
				}

				Certificate2 = Certificate1.GetField(0);
				if ((Certificate2.TagId != SB_ASN1_SEQUENCE) || 
					(!Certificate2.IsConstrained))
				{
					return Result;
				}

				if (((TElASN1ConstrainedTag)Certificate2).Count != 2)
				{
					return Result;
				}

				Certificate2 = ((TElASN1ConstrainedTag)Certificate2).GetField(0);
				if (Certificate2.TagId != SB_ASN1_OBJECT)
				{
					return Result;
				}

				if (!CompareContent(((TElASN1SimpleTag)Certificate2).Content, SB_OID_RSAENCRYPTION))
				{
					return Result;
				}

				Certificate2 = Certificate1.GetField(1);
				if (Certificate2.TagId != SB_ASN1_BIT_STRING)
				{
					return Result;
				}
				KeyBA = ((TElASN1SimpleTag)Certificate2).Content;
				// The BIT STRING content is one unused-bits byte followed by the payload. It needs
				// at least two bytes, and the first must be zero, because the payload is parsed
				// from byte 1 as whole bytes.
				if (SBUtils.__Global.GetArrayLength(KeyBA) < 2)
				{
					return Result;
				}
				Certificate.Clear();
				if (KeyBA[0] != 0)
				{
					return Result;
				}
				if (!Certificate.LoadFromBuffer(KeyBA, 1, SBUtils.__Global.GetArrayLength(KeyBA) - 1))
				{
					return Result;
				}

				if (!Certificate.IsConstrained || (Certificate.Count != 1))
				{
					return Result;
				}

				// The payload must be SEQUENCE { INTEGER modulus, INTEGER exponent }. An empty
				// INTEGER leaves the matching field as the empty array set by Clear.
				Certificate2 = Certificate.GetField(0);
				if (!Certificate2.IsConstrained || (Certificate2.TagId != SB_ASN1_SEQUENCE))
				{
					return Result;
				}

				Certificate1 = (TElASN1ConstrainedTag)Certificate2;

				if (Certificate1.Count != 2)
				{
					return Result;
				}

				Certificate2 = Certificate1.GetField(0);
				Certificate3 = Certificate1.GetField(1);
				if ((Certificate2.TagId != SB_ASN1_INTEGER) ||
					(Certificate3.TagId != SB_ASN1_INTEGER))
				{
					return Result;
				}

				ModulusLength = SBUtils.__Global.GetArrayLength(((TElASN1SimpleTag)Certificate2).Content);
				if (ModulusLength > 0)
				{
					SetLength(ref FModulus, ModulusLength);
					SBMove(((TElASN1SimpleTag)Certificate2).Content, 0, FModulus, 0, ModulusLength);
				}

				ExponentLength = SBUtils.__Global.GetArrayLength(((TElASN1SimpleTag)Certificate3).Content);
				if (ExponentLength > 0)
				{
					SetLength(ref FExponent, ExponentLength);
					SBMove(((TElASN1SimpleTag)Certificate3).Content, 0, FExponent, 0, ExponentLength);
				}

				FAvailable = true;
				FRevoked = false;
				Result = true;
				return Result;
			}
			finally
			{
				object __temp_object = Certificate;
				FreeAndNil(ref __temp_object);
				Certificate = (TElASN1ConstrainedTag)__temp_object;
			}
		}

		/// <summary>
		/// Returns false with empty Data while no key is available. A revoked key returns true with
		/// empty Data, which gives an empty p= tag. Otherwise it builds the inner key and then the
		/// outer wrapper, the same two-pass structure Load reads.
		/// </summary>
		public override bool Save(out string Data)
		{
			TElASN1ConstrainedTag Tag, Tag1;
			TElASN1SimpleTag Tag2;
			byte[] c;
			int CLen;
			Tag = null;
			c = null;
			bool __try_result = false;

			Data = EmptyString;
			if (!FAvailable)
				return __try_result;
			if (FRevoked)
			{
				__try_result = true;
				return __try_result;
			}

			Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Tag.UndefSize = false;
				Tag.TagId = SB_ASN1_SEQUENCE;

				Tag2 = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
				Tag2.TagId = SB_ASN1_INTEGER;
				Tag2.Content = CloneArray(FModulus);

				Tag2 = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
				Tag2.TagId = SB_ASN1_INTEGER;
				Tag2.Content = CloneArray(FExponent);

				CLen = 0;
				c = EmptyArray();
				// Each encoding is done twice: a sizing pass that starts from an empty buffer,
				// then a pass into a buffer of the reported length. A length of zero from either
				// pass counts as failure.
				Tag.SaveToBuffer(ref c, ref CLen);
				if (CLen == 0)
					return __try_result;
				SetLength(ref c, CLen);
				if (!Tag.SaveToBuffer(ref c, ref CLen))
					return __try_result;
				SetLength(ref c, CLen);
				if (CLen == 0)
					return __try_result;

				// The same tag object is reused for the outer structure. The inner bytes still sit
				// in c, and the clear has to come after c is filled.
				Tag.Clear();
				Tag.UndefSize = false;
				Tag.TagId = SB_ASN1_SEQUENCE;

				Tag1 = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
				Tag1.TagId = SB_ASN1_SEQUENCE;
				
				Tag2 = (TElASN1SimpleTag)Tag1.GetField(Tag1.AddField(false));
				Tag2.TagId = SB_ASN1_OBJECT;
				Tag2.Content = SB_OID_RSAENCRYPTION;

				Tag2 = (TElASN1SimpleTag)Tag1.GetField(Tag1.AddField(false));
				// The algorithm identifier gets an explicit NULL parameter. Load skips that node,
				// so any parameter would be accepted on reading.
				Tag2.TagId = SB_ASN1_NULL;

				Tag2 = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
				Tag2.TagId = SB_ASN1_BIT_STRING;

				// The leading zero is the unused-bits count that Load requires as the first BIT
				// STRING byte.
				Tag2.Content = SBConcatArrays((byte)0, c);

				CLen = 0;
				c = EmptyArray();
				Tag.SaveToBuffer(ref c, ref CLen);
				if (CLen == 0)
					return __try_result;
				SetLength(ref c, CLen);
				if (!Tag.SaveToBuffer(ref c, ref CLen))
					return __try_result;
				SetLength(ref c, CLen);
				if (CLen == 0)
					return __try_result;

				CLen = 0;
				byte[] KeyBA = EmptyArray();
				Base64Encode(c, ref KeyBA, ref CLen, false);
				if (CLen == 0)
					return __try_result;
				SetLength(ref KeyBA, CLen);
				if (!Base64Encode(c, ref KeyBA, ref CLen, false))
					return __try_result;
				SetLength(ref KeyBA, CLen);

				Data = StringOfBytes(KeyBA);
				ReleaseArray(ref KeyBA);

				__try_result = true;
				return __try_result;
			}
			catch (Exception E)
			{
				// Whether the exception is rethrown depends on the default handler. When it does
				// not rethrow, the method falls through and returns false.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
			}
			finally
			{
				object __temp_object = Tag;
				FreeAndNil(ref __temp_object);
				Tag = (TElASN1ConstrainedTag)__temp_object;
				ReleaseArray(ref c);
			}
			return __try_result;
		}

		public byte[] Exponent
		{
			get
			{
				return FExponent;
			}
		}

		public byte[] Modulus
		{
			get
			{
				return FModulus;
			}
		}

		public class MetaClass : TElDKPublicKey.MetaClass
		{
			protected MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public new static readonly MetaClass Instance;

			public override Type ActualType()
			{
				return typeof(TElDKRSAPublicKey);
			}

			public override object @new()
			{
				return new TElDKRSAPublicKey();
			}
		}

		public override TElDKPublicKey.MetaClass GetMetaClass()
		{
			return TElDKRSAPublicKey.MetaClass.Instance;
		}
	}

	/// <summary>
	/// Holds the tag values of one key record. Clear sets the defaults: version DKIM1, service type
	/// and granularity "*", algorithms "sha256;sha1", no flags and no key.
	/// </summary>
	public class TElDKDNSRecord : SBBaseClasses.TSBControlBase
	{
		private string FKeyGranularity;

		private string FNotes;

		private TElDKPublicKey FPublicKey;

		private bool FTestMode;

		private bool FExactMode;

		private string FServiceType;

		private string FVersion;

		private string FAlgorithms;

		public TElDKDNSRecord() : base()
		{
			FPublicKey = null;
			Clear();
		}

		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}

		/// <summary>
		/// Copies granularity, notes, test mode and the key. The service type, exact mode, version
		/// and algorithms fields are left as they were.
		/// </summary>
		public virtual void Assign(TElDKDNSRecord Source)
		{
			FKeyGranularity = Source.FKeyGranularity;
			FNotes = Source.FNotes;
			FTestMode = Source.FTestMode;
			object __temp_object = FPublicKey;
			FreeAndNil(ref __temp_object);
			FPublicKey = (TElDKPublicKey)__temp_object;
			if (Source.FPublicKey != null)
			{
				FPublicKey = Source.FPublicKey.Clone();
				FPublicKey.Assign(Source.FPublicKey);
			}
		}

		/// <summary>
		/// FKeyGranularity is first set to empty and then to "*", so after Clear it holds "*".
		/// Because of that, Save writes g=* unless the caller changes it.
		/// </summary>
		public void Clear(){
			FKeyGranularity = "";
			FNotes = "";
			object __temp_object = FPublicKey;
			FreeAndNil(ref __temp_object);
			FPublicKey = (TElDKPublicKey)__temp_object;
			FTestMode = false;
			FServiceType = "*";
			FExactMode = false;
			FVersion = "DKIM1";
			FAlgorithms = "sha256;sha1";
			FKeyGranularity = "*";
		}

		/// <summary>
		/// Any existing key is freed first, so a key type other than ktRSA leaves the record with
		/// no key at all.
		/// </summary>
		public void CreatePublicKey(short KeyType)
		{
			object __temp_object = FPublicKey;
			FreeAndNil(ref __temp_object);
			FPublicKey = (TElDKPublicKey)__temp_object;
			if (KeyType == TDKKeyType.ktRSA)
			{
				FPublicKey = new TElDKRSAPublicKey();
			}
		}

		/// <summary>
		/// Result codes: 0 loaded; 1 empty input; 2 no tag=value pairs or a version other than
		/// DKIM1; 3 no p= tag; 4 a k= value other than rsa; 5 the key in p= failed to load. Clear
		/// runs first, so tags that are missing keep their defaults.
		/// </summary>
		public int Load(string Data)
		{
			Clear();

			string FirstTag, SecondTag, Key = null;

			bool KeyBlockLoaded;

			TElStringList KeyList = null;
			int Position;


			if (StringIsEmpty(Data))
			{
				return 1;
			}
			KeyList = new TElStringList();
			try
			{
				// Splits on ';' and keeps only the pieces that contain '=', which drops empty
				// pieces and stray words. For example, "v=DKIM1; k=rsa;; p=AB" yields three
				// entries.
				do
				{
					Position = StringIndexOf(Data, ';');
					if (Position < 0)
					{
						FirstTag = Data;
						Data = EmptyString;
					}
					else
					{
						FirstTag = StringSubstring(Data, 0, Position - 0);
						Data = StringSubstring(Data, (Position + 1));
					}

					FirstTag = StringTrim(FirstTag);
					if (StringIndexOf(FirstTag, '=') >= 0)
					{
						KeyList.Add(FirstTag);
					}
				}
				while (!StringIsEmpty(Data));

				if (KeyList.Count == 0)
				{
					return 2;
				}

				Key = EmptyString;
				KeyBlockLoaded = false;
				FirstTag = null;
				SecondTag = null;
				int count = KeyList.Count;
				for (int i = 0; i < count; i++){
					FirstTag = KeyList[i];
					Position = StringIndexOf(FirstTag, '=');
					// Tag names are trimmed and lowercased, while values are only trimmed at the
					// start. If a tag appears twice, the later value wins. Tags that are not
					// handled here, such as s= or h=, are skipped.
					SecondTag = StringToLower(StringTrimEnd(StringSubstring(FirstTag, 0, Position - 0)));

					FirstTag = StringTrimStart(StringSubstring(FirstTag, Position + 1));

					if (StringEquals(SecondTag, "v"))
					{
						if (!StringEquals(FirstTag, "DKIM1", true))
						{
							return 2;
						}
					}
					else if (StringEquals(SecondTag, "g"))
					{
						FKeyGranularity = FirstTag;
					}
					else if (StringEquals(SecondTag, "k"))
					{
						if (StringEquals(FirstTag, "rsa", true))
						{
							FPublicKey = new TElDKRSAPublicKey();
						}
						else
						{
							return 4;
						}
					}
					else if (StringEquals(SecondTag, "n"))
					{
						FNotes = FirstTag;
					}
					else if (StringEquals(SecondTag, "p"))
					{
						KeyBlockLoaded = true;
						Key = FirstTag;
					}
					else if (StringEquals(SecondTag, "t"))
					{
						// The t= value holds flags separated by ':'. For example, "y : s" sets
						// both test and exact mode, and unknown flags are ignored.
						do
						{
							Position = StringIndexOf(FirstTag, ':');

							if (Position < 0)
							{
								SecondTag = StringTrim(FirstTag);
								FirstTag = EmptyString;
							}
							else
							{
								SecondTag = StringTrim(StringSubstring(FirstTag, 0, Position - 0));
								FirstTag = StringTrim(StringSubstring(FirstTag, (Position + 1)));
							}

							if (StringEquals(SecondTag, "y"))
							{
								FTestMode = true;
							}
							else if (StringEquals(SecondTag, "s"))
							{
								FExactMode = true;
							}
						}
						while (!StringIsEmpty(FirstTag));
					}
				}

				ReleaseString(ref FirstTag);
				ReleaseString(ref SecondTag);
				ReleaseString(ref FirstTag);


				if (!KeyBlockLoaded)
				{
					return 3;
				}

				// A record with no k= tag is taken as RSA, the only key type this parser accepts.
				if (FPublicKey == null){
					FPublicKey = new TElDKRSAPublicKey();
				}

				int Result;
				if (FPublicKey.Load(Key))
				{
					Result = 0;
				}
				else
				{
					object __temp_object = FPublicKey;
					FreeAndNil(ref __temp_object);
					FPublicKey = (TElDKPublicKey)__temp_object;
					Result = 5;
				}

				ReleaseString(ref Key);
				return Result;
			}
			finally
			{
				object __temp_object = KeyList;
				FreeAndNil(ref __temp_object);
				KeyList = (TElStringList)__temp_object;
			}
		}

		/// <summary>
		/// Result codes: 0 written; 3 no key; 5 the key failed to save; 4 a key type other than
		/// RSA. Data stays empty on any failure, and tags are written in the fixed order v, k, p,
		/// g, n, t, s.
		/// </summary>
		public int Save(out string Data)
		{
			Data = EmptyString;
			string Temp;
			StringBuilder Output;


			if (FPublicKey == null)
			{
				return 3;
			}

			if (!FPublicKey.Save(out Temp))
			{
				return 5;
			}

			Output = new StringBuilder();
			try
			{
				Output.Append("v=");
				Output.Append(FVersion);
				Output.Append(';');

				if (FPublicKey.KeyType == TDKKeyType.ktRSA)
				{
					Output.Append("k=rsa;p=");
					Output.Append(Temp);
				}
				else
				{
					return 4;
				}

				if (!StringIsEmpty(FKeyGranularity))
				{
					// Output already holds "v=...;k=rsa;p=..." at this point, so the separator is
					// always written.
					if (Output.Length != 0)
					{
						Output.Append(';');
					}
					Output.Append("g=");
					Output.Append(FKeyGranularity);
				}

				if (!StringIsEmpty(FNotes))
				{
					if (Output.Length != 0)
					{
						Output.Append(';');
					}
					Output.Append("n=");
					Output.Append(FNotes);
				}

				if ((FTestMode) || (FExactMode))
				{
					if (Output.Length != 0)
					{
						Output.Append(';');
					}

					Output.Append("t=");
					if (FTestMode)
					{
						Output.Append('y');
					}

					// The two flags are joined with ':' in the same form Load accepts. Test and
					// exact mode together give "t=y:s", and exact mode alone gives "t=s".
					if (FExactMode)
					{
						if (FTestMode)
						{
							Output.Append(":s");
						}
						else
						{
							Output.Append('s');
						}
					}
				}

				// Any service type other than "*" or a case-insensitive "email" is replaced by
				// "*". The field itself is changed, so the property reads "*" after Save.
				if (StringIsEmpty(FServiceType) || ((!StringEquals(FServiceType, "*")) && (!StringEquals(FServiceType, "email", true))))
				{
					FServiceType = "*";
				}

				if (Output.Length != 0)
				{
					Output.Append(';');
				}
				Output.Append("s=");
				Output.Append(FServiceType);

				Data = Output.ToString();

			}
			finally
			{
				object __temp_object = Output;
				FreeAndNil(ref __temp_object);
				Output = (StringBuilder)__temp_object;
			}

			return 0;
		}

		public string KeyGranularity
		{
			get
			{
				return FKeyGranularity;
			}
			set
{
				FKeyGranularity = value;
			}
		}

		public string Notes
		{
			get
			{
				return FNotes;
			}
			set
{
				FNotes = value;
			}
		}

		public TElDKPublicKey PublicKey
		{
			get
			{
				return FPublicKey;
			}
		}

		public bool TestMode
		{
			get
			{
				return FTestMode;
			}
			set
{
				FTestMode = value;
			}
		}

		public bool ExactMode
		{
			get
			{
				return FExactMode;
			}
			set
{
				FExactMode = value;
			}
		}

		public string ServiceType
		{
			get
			{
				return FServiceType;
			}
			set
{
				FServiceType = value;
			}
		}

		public string Version
		{
			get
			{
				return FVersion;
			}
			set
{
				FVersion = value;
			}
		}

		public string Algorithms
		{
			get
			{
				return FAlgorithms;
			}
			set
{
				FAlgorithms = value;
			}
		}
	}

	/// <summary>
	/// A component type with no members of its own. Both constructors only pass through to the base
	/// class.
	/// </summary>
	public class TElDomainKeysClass : SBBaseClasses.TSBComponentBase
	{
		public TElDomainKeysClass() : base()
		{
			
		}

		public TElDomainKeysClass(string rtk) : base(rtk)
		{
		}
	}
}
