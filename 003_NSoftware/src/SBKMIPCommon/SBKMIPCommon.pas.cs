/*
 * Models several KMIP managed-object payloads (a transparent DH public key, transparent EC private
 * and public keys, a certificate and a symmetric key) and a list of credentials, each converting
 * to and from a TElKMIPNode tree. Every payload type follows the same cycle: Clear resets the
 * fields, the setters validate or clone input, IsSet decides whether the required fields are
 * present, SaveToNode writes tagged child nodes, and LoadFromNode reads them back and then
 * re-checks IsSet. Byte arrays are cloned on the way in through setters, constructors and loaders.
 * The three key-value types also carry an attribute set inherited from
 * TElKMIPBasePlaintextKeyValue, which is saved after the key material and read before it. The
 * credential list owns credential objects built by a factory from a numeric type.
 */
using System;
using System.Runtime.CompilerServices;
using SBUtils;
using SBStrUtils;
using SBDumper;
using SBLists;
using SBKMIPConstants;
using SBKMIPEncodingCommon;

namespace SBKMIPCommon
{
	/// <summary>
	/// Holds a Diffie-Hellman public key in transparent form as separate big-integer byte strings.
	/// </summary>
	public class TElKMIPTransparentDHPublicKeyValue : TElKMIPBasePlaintextKeyValue
	{
		/// <summary>
		/// P, G and Y are the fields IsSet requires; Q and J are optional and are only written when
		/// non-empty.
		/// </summary>
		protected internal byte[] FP;

		protected internal byte[] FQ;

		protected internal byte[] FG;

		protected internal byte[] FJ;

		protected internal byte[] FY;

		/// <summary>
		/// Each setter stores a clone, so later changes to the caller's array do not reach this
		/// object.
		/// </summary>
		protected internal void SetP(byte[] Value)
		{
			FP = SBUtils.__Global.CloneArray(Value);
		}

		protected internal void SetQ(byte[] Value)
		{
			FQ = SBUtils.__Global.CloneArray(Value);
		}

		protected internal void SetG(byte[] Value)
		{
			FG = SBUtils.__Global.CloneArray(Value);
		}

		protected internal void SetJ(byte[] Value)
		{
			FJ = SBUtils.__Global.CloneArray(Value);
		}

		protected internal void SetY(byte[] Value)
		{
			FY = SBUtils.__Global.CloneArray(Value);
		}

		/// <summary>
		/// Resets the inherited state first, then gives each component an empty array rather than
		/// null, so the length checks elsewhere see zero.
		/// </summary>
		protected internal override void Clear()
		{
			base.Clear();
			FP = SBUtils.__Global.EmptyArray();
			FQ = SBUtils.__Global.EmptyArray();
			FG = SBUtils.__Global.EmptyArray();
			FJ = SBUtils.__Global.EmptyArray();
			FY = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Only P, G and Y can be passed here; Q and J stay empty until set through their
		/// properties. Clear runs first so Q and J start empty rather than null.
		/// </summary>
		public TElKMIPTransparentDHPublicKeyValue(byte[] P = null, byte[] G = null, byte[] Y = null) : base()
		{
			Clear();
			FP = SBUtils.__Global.CloneArray(P);
			FG = SBUtils.__Global.CloneArray(G);
			FY = SBUtils.__Global.CloneArray(Y);
		}

		/// <summary>
		/// True only when P, G and Y all have at least one byte; a null array counts as length
		/// zero.
		/// </summary>
		public override bool IsSet()
		{
			bool Result = false;
			if ((FP != null ? ((Array) FP).Length : 0) > 0 && (FG != null ? ((Array) FG).Length : 0) > 0 && (FY != null ? ((Array) FY).Length : 0) > 0)
			{
				Result = (true);
				return Result;
			}
			else
			{
				Result = (false);
				return Result;
			}
		}

		/// <summary>
		/// Produces a key value node with one key material child whose children appear in the order
		/// P, Q, G, J, Y, with Q and J skipped when empty. The node's own tag and type are
		/// overwritten, so the caller may pass any node.
		/// </summary>
		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
			{
				throw new EElKMIPError("Invalid Key Value");
			}
			ANode.TagName = (byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE;
			// 0x01 marks the node as a structure; the components below use 0x04, the KMIP
			// big-integer item type.
			ANode.TagType = (byte) 0x01;
			int I;
			// AddChildNode returns the new child's index, which is kept so the key components can
			// be added under it.
			I = ANode.AddChildNode(new TElKMIPNode((byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_MATERIAL));
			ANode[I].AddChildNode(new TElKMIPNode((byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_P, (byte) 0x04, FP));
			if ((FQ != null ? ((Array) FQ).Length : 0) > 0)
			{
				ANode[I].AddChildNode(new TElKMIPNode((byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_Q, (byte) 0x04, FQ));
			}
			ANode[I].AddChildNode(new TElKMIPNode((byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_G, (byte) 0x04, FG));
			if ((FJ != null ? ((Array) FJ).Length : 0) > 0)
			{
				ANode[I].AddChildNode(new TElKMIPNode((byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_J, (byte) 0x04, FJ));
			}
			ANode[I].AddChildNode(new TElKMIPNode((byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_Y, (byte) 0x04, FY));
			// Attributes are attached to the key value node after the key material, and only when
			// any are set.
			if (FAttributes.IsSet())
			{
				FAttributes.SaveToParentNode(ANode);
			}
		}

		/// <summary>
		/// Accepts only a node tagged as key value, otherwise throws. The index returned by
		/// LoadAttributesFromNode is taken as the position of the key material child.
		/// </summary>
		public override void LoadFromNode(TElKMIPNode ANode)
		{
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE))
			{
				Clear();
				int I;
				I = LoadAttributesFromNode(ANode);
				TElKMIPNode KeyMaterial = ANode[I];
				{
					// Scans every key material child and matches its tag against each component.
					// Unknown tags are ignored, and a repeated tag overwrites the value read
					// earlier.
					var stop1 = KeyMaterial.ChildNodesCount - 1;
					I = 0;
					if (I <= stop1)
					{
						do
						{
							if (SBUtils.__Global.CompareContent(KeyMaterial[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_P))
							{
								FP = SBUtils.__Global.CloneArray(KeyMaterial[I].ValueAsByteArray);
							}
							if (SBUtils.__Global.CompareContent(KeyMaterial[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_Q))
							{
								FQ = SBUtils.__Global.CloneArray(KeyMaterial[I].ValueAsByteArray);
							}
							if (SBUtils.__Global.CompareContent(KeyMaterial[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_G))
							{
								FG = SBUtils.__Global.CloneArray(KeyMaterial[I].ValueAsByteArray);
							}
							if (SBUtils.__Global.CompareContent(KeyMaterial[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_J))
							{
								FJ = SBUtils.__Global.CloneArray(KeyMaterial[I].ValueAsByteArray);
							}
							if (SBUtils.__Global.CompareContent(KeyMaterial[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_Y))
							{
								FY = SBUtils.__Global.CloneArray(KeyMaterial[I].ValueAsByteArray);
							}
							I++;
						} while (I != stop1 + 1);
					}
				}
				// Validation happens after the scan, so a node lacking P, G or Y throws here. The
				// fields read so far remain in the object.
				if (!IsSet())
				{
					throw new EElKMIPError("Invalid Key Value");
				}
			}
			else
			{
				throw new EElKMIPError("Wrong Tag Name");
			}
		}

		/// <summary>
		/// Throws unless the source is the same class. The components go through the setters, so
		/// this object gets its own copies rather than sharing the source's arrays.
		/// </summary>
		public override void Assign(TElKMIPKeyValue Source)
		{
			if (!(Source is TElKMIPTransparentDHPublicKeyValue))
			{
				throw new EElKMIPError("Invalid type cast");
			}
			FAttributes.Assign((Source as TElKMIPTransparentDHPublicKeyValue).FAttributes);
			SetP((Source as TElKMIPTransparentDHPublicKeyValue).P);
			SetQ((Source as TElKMIPTransparentDHPublicKeyValue).Q);
			SetG((Source as TElKMIPTransparentDHPublicKeyValue).G);
			SetJ((Source as TElKMIPTransparentDHPublicKeyValue).J);
			SetY((Source as TElKMIPTransparentDHPublicKeyValue).Y);
		}

		public byte[] P
		{
			get { return FP; }
			set { SetP(value); }
		}

		public byte[] Q
		{
			get { return FQ; }
			set { SetQ(value); }
		}

		public byte[] G
		{
			get { return FG; }
			set { SetG(value); }
		}

		public byte[] J
		{
			get { return FJ; }
			set { SetJ(value); }
		}

		public byte[] Y
		{
			get { return FY; }
			set { SetY(value); }
		}
	}

	/// <summary>
	/// A certificate object made of a numeric certificate type and the raw certificate bytes.
	/// </summary>
	public class TElKMIPCertificateObject : TElKMIPObject
	{
		protected internal int FCertificateType;

		protected internal byte[] FCertificateValue;

		/// <summary>
		/// Only types 1 and 2 are accepted; any other value throws, including 0, which Clear uses
		/// to mean unset.
		/// </summary>
		protected internal void SetCertificateType(int Value)
		{
			if (Value >= 1 && Value <= 2)
			{
				FCertificateType = Value;
			}
			else
			{
				throw new EElKMIPError("Unknown Certificate Type");
			}
		}

		protected internal void SetCertificateValue(byte[] Value)
		{
			FCertificateValue = SBUtils.__Global.CloneArray(Value);
		}

		/// <summary>
		/// Type 0 together with an empty value keeps IsSet false until both fields are filled.
		/// </summary>
		protected internal void Clear()
		{
			FCertificateType = 0;
			FCertificateValue = SBUtils.__Global.EmptyArray();
		}

		public TElKMIPCertificateObject() : base()
		{
			Clear();
		}

		/// <summary>
		/// Chains to the default constructor so Clear runs first, then validates the type and
		/// clones the value.
		/// </summary>
		public TElKMIPCertificateObject(int CertificateType, byte[] CertificateValue) : this()
		{
			SetCertificateType(CertificateType);
			SetCertificateValue(CertificateValue);
		}

		/// <summary>
		/// Needs a type above zero and at least one byte of certificate data.
		/// </summary>
		public override bool IsSet()
		{
			bool Result = false;
			Result = FCertificateType > 0 && (FCertificateValue != null ? ((Array) FCertificateValue).Length : 0) > 0;
			return Result;
		}

		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
			{
				throw new EElKMIPError("Invalid Object");
			}
			ANode.TagName = (byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CERTIFICATE;
			ANode.TagType = (byte) 0x01;
			// The type is written as an enumeration item (0x05) and the bytes as a byte string
			// item (0x08), both as direct children of the certificate node.
			ANode.AddChildNode(new TElKMIPNode((byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CERTIFICATE_TYPE, (byte) 0x05, FCertificateType, (byte[]) null));
			ANode.AddChildNode(new TElKMIPNode((byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CERTIFICATE_VALUE, (byte) 0x08, FCertificateValue));
		}

		/// <summary>
		/// Reads the type and value children in any order and ignores other tags. A type outside
		/// 1..2 throws during the scan, and a missing type or value throws afterwards.
		/// </summary>
		public override void LoadFromNode(TElKMIPNode ANode)
		{
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CERTIFICATE))
			{
				Clear();
				int I = 0;
				int T = 0;
				{
					var stop1 = ANode.ChildNodesCount - 1;
					I = 0;
					if (I <= stop1)
					{
						do
						{
							if (SBUtils.__Global.CompareContent(ANode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CERTIFICATE_TYPE))
							{
								T = ANode[I].ValueAsInteger;
								if (T >= 1 && T <= 2)
								{
									SetCertificateType(T);
								}
								else
								{
									throw new EElKMIPError("Unknown Certificate Type");
								}
							}
							if (SBUtils.__Global.CompareContent(ANode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CERTIFICATE_VALUE))
							{
								FCertificateValue = SBUtils.__Global.CloneArray(ANode[I].ValueAsByteArray);
							}
							I++;
						} while (I != stop1 + 1);
					}
				}
				if (!IsSet())
				{
					throw new EElKMIPError("Invalid Object");
				}
			}
			else
			{
				throw new EElKMIPError("Wrong Tag Name");
			}
		}

		/// <summary>
		/// The type is copied straight from the source without the 1..2 check, so an unset source
		/// passes on its 0 and leaves this object not set.
		/// </summary>
		public override void Assign(TElKMIPObject Source)
		{
			if (!(Source is TElKMIPCertificateObject))
			{
				throw new EElKMIPError("Invalid type cast");
			}
			FCertificateType = (Source as TElKMIPCertificateObject).CertificateType;
			SetCertificateValue((Source as TElKMIPCertificateObject).CertificateValue);
		}

		public int CertificateType
		{
			get { return FCertificateType; }
			set { SetCertificateType(value); }
		}

		public byte[] CertificateValue
		{
			get { return FCertificateValue; }
			set { SetCertificateValue(value); }
		}
	}

	/// <summary>
	/// A symmetric key object whose whole content lives in one owned TElKMIPKeyBlock.
	/// </summary>
	public class TElKMIPSymmetricKeyObject : TElKMIPObject
	{
		/// <summary>
		/// Created in the constructor and released in Destroy; the object assumes it is never null
		/// in between.
		/// </summary>
		protected internal TElKMIPKeyBlock FKeyBlock;

		protected internal void Clear()
		{
			FKeyBlock.Clear();
		}

		public TElKMIPSymmetricKeyObject() : base()
		{
			FKeyBlock = new TElKMIPKeyBlock();
		}

		/// <summary>
		/// Presets only the key block's format type; the key material must still be supplied before
		/// IsSet can be true.
		/// </summary>
		public TElKMIPSymmetricKeyObject(int KeyFormatType) : this()
		{
			FKeyBlock.KeyFormatType = KeyFormatType;
		}

		/// <summary>
		/// Frees the owned key block before running the base teardown.
		/// </summary>
		public override void Destroy()
		{
			object tmpFKeyBlock = FKeyBlock;
			SBUtils.__Global.FreeAndNil(ref tmpFKeyBlock);
			FKeyBlock = (TElKMIPKeyBlock) tmpFKeyBlock;
			base.Destroy();
		}

		public override bool IsSet()
		{
			bool Result = FKeyBlock.IsSet();
			return Result;
		}

		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
			{
				throw new EElKMIPError("Invalid Object");
			}
			ANode.TagName = (byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SYMMETRIC_KEY;
			ANode.TagType = (byte) 0x01;
			// The child at the index that AddChildNode returns is handed to the key block, which
			// fills in its own tag and content.
			FKeyBlock.SaveToNode(ANode[ANode.AddChildNode(null)]);
		}

		public override void LoadFromNode(TElKMIPNode ANode)
		{
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SYMMETRIC_KEY))
			{
				Clear();
				int I = 0;
				{
					var stop1 = ANode.ChildNodesCount - 1;
					I = 0;
					if (I <= stop1)
					{
						do
						{
							// Each child tagged key block is loaded into the same FKeyBlock in
							// turn, and children with other tags are skipped. The IsSet check that
							// follows then depends only on the key block.
							if (SBUtils.__Global.CompareContent(ANode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_BLOCK))
							{
								FKeyBlock.LoadFromNode(ANode[I]);
							}
							I++;
						} while (I != stop1 + 1);
					}
				}
				if (!IsSet())
				{
					throw new EElKMIPError("Invalid Object");
				}
			}
			else
			{
				throw new EElKMIPError("Wrong Tag Name");
			}
		}

		/// <summary>
		/// Copies content into the existing key block instead of replacing it, so ownership of
		/// FKeyBlock does not change.
		/// </summary>
		public override void Assign(TElKMIPObject Source)
		{
			if (!(Source is TElKMIPSymmetricKeyObject))
			{
				throw new EElKMIPError("Invalid type cast");
			}
			FKeyBlock.Assign((Source as TElKMIPSymmetricKeyObject).KeyBlock);
		}

		public TElKMIPKeyBlock KeyBlock
		{
			get { return FKeyBlock; }
		}
	}

	/// <summary>
	/// Holds an elliptic-curve private key as a recommended-curve number plus the private scalar D.
	/// </summary>
	public class TElKMIPTransparentECPrivateKeyValue : TElKMIPBasePlaintextKeyValue
	{
		protected internal int FRecommendedCurve;

		protected internal byte[] FD;

		/// <summary>
		/// Accepts curve numbers 1 through 68 and throws otherwise; 0 is used only internally as
		/// unset.
		/// </summary>
		protected internal void SetRecommendedCurve(int Value)
		{
			if (Value >= 1 && Value <= 68)
			{
				FRecommendedCurve = Value;
			}
			else
			{
				throw new EElKMIPError("Unknown Recommended Curve");
			}
		}

		protected internal void SetD(byte[] Value)
		{
			FD = SBUtils.__Global.CloneArray(Value);
		}

		protected internal override void Clear()
		{
			base.Clear();
			FRecommendedCurve = 0;
			FD = SBUtils.__Global.EmptyArray();
		}

		public TElKMIPTransparentECPrivateKeyValue() : base()
		{
			Clear();
		}

		/// <summary>
		/// Unlike the parameterless constructor, this one does not call Clear. An out-of-range
		/// curve throws before D is stored.
		/// </summary>
		public TElKMIPTransparentECPrivateKeyValue(int RecommendedCurve, byte[] D) : base()
		{
			SetRecommendedCurve(RecommendedCurve);
			FD = SBUtils.__Global.CloneArray(D);
		}

		/// <summary>
		/// Needs a curve number above zero and a non-empty D.
		/// </summary>
		public override bool IsSet()
		{
			bool Result = false;
			Result = FRecommendedCurve > 0 && (FD != null ? ((Array) FD).Length : 0) > 0;
			return Result;
		}

		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
			{
				throw new EElKMIPError("Invalid Key Value");
			}
			ANode.TagName = (byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE;
			ANode.TagType = (byte) 0x01;
			int I;
			I = ANode.AddChildNode(new TElKMIPNode((byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_MATERIAL));
			// The curve is written as an enumeration item and D as a big-integer item, in that
			// order, inside the key material node.
			ANode[I].AddChildNode(new TElKMIPNode((byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RECOMMENDED_CURVE, (byte) 0x05, FRecommendedCurve, (byte[]) null));
			ANode[I].AddChildNode(new TElKMIPNode((byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_D, (byte) 0x04, FD));
			if (FAttributes.IsSet())
			{
				FAttributes.SaveToParentNode(ANode);
			}
		}

		public override void LoadFromNode(TElKMIPNode ANode)
		{
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE))
			{
				Clear();
				int I;
				I = LoadAttributesFromNode(ANode);
				int T;
				TElKMIPNode KeyMaterial = ANode[I];
				{
					var stop1 = KeyMaterial.ChildNodesCount - 1;
					I = 0;
					if (I <= stop1)
					{
						do
						{
							// A curve outside 1..68 throws during the scan; a missing curve or D
							// is caught by IsSet after the loop.
							if (SBUtils.__Global.CompareContent(KeyMaterial[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RECOMMENDED_CURVE))
							{
								T = KeyMaterial[I].ValueAsInteger;
								if (T >= 1 && T <= 68)
								{
									SetRecommendedCurve(T);
								}
								else
								{
									throw new EElKMIPError("Unknown Recommended Curve");
								}
							}
							if (SBUtils.__Global.CompareContent(KeyMaterial[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_D))
							{
								FD = SBUtils.__Global.CloneArray(KeyMaterial[I].ValueAsByteArray);
							}
							I++;
						} while (I != stop1 + 1);
					}
				}
				if (!IsSet())
				{
					throw new EElKMIPError("Invalid Key Value");
				}
			}
			else
			{
				throw new EElKMIPError("Wrong Tag Name");
			}
		}

		public override void Assign(TElKMIPKeyValue Source)
		{
			if (!(Source is TElKMIPTransparentECPrivateKeyValue))
			{
				throw new EElKMIPError("Invalid type cast");
			}
			FAttributes.Assign((Source as TElKMIPTransparentECPrivateKeyValue).FAttributes);
			// The curve is copied directly without range checking; D is cloned through its setter.
			FRecommendedCurve = (Source as TElKMIPTransparentECPrivateKeyValue).RecommendedCurve;
			SetD((Source as TElKMIPTransparentECPrivateKeyValue).D);
		}

		public int RecommendedCurve
		{
			get { return FRecommendedCurve; }
			set { SetRecommendedCurve(value); }
		}

		public byte[] D
		{
			get { return FD; }
			set { SetD(value); }
		}
	}

	/// <summary>
	/// Holds an elliptic-curve public key as a recommended-curve number plus the encoded point
	/// QString.
	/// </summary>
	public class TElKMIPTransparentECPublicKeyValue : TElKMIPBasePlaintextKeyValue
	{
		protected internal int FRecommendedCurve;

		protected internal byte[] FQString;

		protected internal void SetRecommendedCurve(int Value)
		{
			if (Value >= 1 && Value <= 68)
			{
				FRecommendedCurve = Value;
			}
			else
			{
				throw new EElKMIPError("Unknown Recommended Curve");
			}
		}

		protected internal void SetQString(byte[] Value)
		{
			FQString = SBUtils.__Global.CloneArray(Value);
		}

		protected internal override void Clear()
		{
			base.Clear();
			FRecommendedCurve = 0;
			FQString = SBUtils.__Global.EmptyArray();
		}

		public TElKMIPTransparentECPublicKeyValue() : base()
		{
			Clear();
		}

		/// <summary>
		/// Validates the curve before cloning QString and skips Clear, just as the private-key
		/// counterpart does.
		/// </summary>
		public TElKMIPTransparentECPublicKeyValue(int RecommendedCurve, byte[] QString) : base()
		{
			SetRecommendedCurve(RecommendedCurve);
			FQString = SBUtils.__Global.CloneArray(QString);
		}

		public override bool IsSet()
		{
			bool Result = false;
			Result = FRecommendedCurve > 0 && (FQString != null ? ((Array) FQString).Length : 0) > 0;
			return Result;
		}

		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
			{
				throw new EElKMIPError("Invalid Key Value");
			}
			ANode.TagName = (byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE;
			ANode.TagType = (byte) 0x01;
			int I;
			I = ANode.AddChildNode(new TElKMIPNode((byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_MATERIAL));
			ANode[I].AddChildNode(new TElKMIPNode((byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RECOMMENDED_CURVE, (byte) 0x05, FRecommendedCurve, (byte[]) null));
			// Unlike the DH and private-key components, QString is written as a byte string item
			// (0x08) rather than a big integer.
			ANode[I].AddChildNode(new TElKMIPNode((byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_Q_STRING, (byte) 0x08, FQString));
			if (FAttributes.IsSet())
			{
				FAttributes.SaveToParentNode(ANode);
			}
		}

		public override void LoadFromNode(TElKMIPNode ANode)
		{
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE))
			{
				Clear();
				int I;
				I = LoadAttributesFromNode(ANode);
				int T;
				TElKMIPNode KeyMaterial = ANode[I];
				{
					var stop1 = KeyMaterial.ChildNodesCount - 1;
					I = 0;
					if (I <= stop1)
					{
						do
						{
							if (SBUtils.__Global.CompareContent(KeyMaterial[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RECOMMENDED_CURVE))
							{
								T = KeyMaterial[I].ValueAsInteger;
								if (T >= 1 && T <= 68)
								{
									SetRecommendedCurve(T);
								}
								else
								{
									throw new EElKMIPError("Unknown Recommended Curve");
								}
							}
							if (SBUtils.__Global.CompareContent(KeyMaterial[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_Q_STRING))
							{
								FQString = SBUtils.__Global.CloneArray(KeyMaterial[I].ValueAsByteArray);
							}
							I++;
						} while (I != stop1 + 1);
					}
				}
				if (!IsSet())
				{
					throw new EElKMIPError("Invalid Key Value");
				}
			}
			else
			{
				throw new EElKMIPError("Wrong Tag Name");
			}
		}

		/// <summary>
		/// Same copy rules as the private key: attributes assigned, curve copied as is, QString
		/// cloned.
		/// </summary>
		public override void Assign(TElKMIPKeyValue Source)
		{
			if (!(Source is TElKMIPTransparentECPublicKeyValue))
			{
				throw new EElKMIPError("Invalid type cast");
			}
			FAttributes.Assign((Source as TElKMIPTransparentECPublicKeyValue).FAttributes);
			FRecommendedCurve = (Source as TElKMIPTransparentECPublicKeyValue).RecommendedCurve;
			SetQString((Source as TElKMIPTransparentECPublicKeyValue).QString);
		}

		public int RecommendedCurve
		{
			get { return FRecommendedCurve; }
			set { SetRecommendedCurve(value); }
		}

		public byte[] QString
		{
			get { return FQString; }
			set { SetQString(value); }
		}
	}

	/// <summary>
	/// An indexed list of credential objects, each created by TElKMIPCredentialFactory from a
	/// credential type number.
	/// </summary>
	public class TElKMIPCredentialList : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Holds TElKMIPCredential instances created by Add; Remove frees them.
		/// </summary>
		protected internal ArrayList FItems;

		/// <summary>
		/// An index at or beyond Count gives null instead of throwing; a negative index reaches
		/// ArrayList, which throws ArgumentOutOfRangeException.
		/// </summary>
		protected internal TElKMIPCredential GetItems(int Index)
		{
			TElKMIPCredential Result;
			if (Index < FItems.Count)
			{
				Result = FItems[Index] as TElKMIPCredential;
			}
			else
			{
				Result = null;
			}
			return Result;
		}

		protected internal int GetCount()
		{
			int Result = FItems.Count;
			return Result;
		}

		public TElKMIPCredentialList() : base()
		{
			FItems = new ArrayList();
		}

		/// <summary>
		/// Empties the list and then frees the ArrayList itself before the base teardown.
		/// </summary>
		public override void Destroy()
		{
			if (FItems.Count > 0)
			{
				Clear();
			}
			object tmpFItems = FItems;
			SBUtils.__Global.FreeAndNil(ref tmpFItems);
			FItems = (ArrayList) tmpFItems;
			base.Destroy();
		}

		/// <summary>
		/// Rebuilds this list as a copy of Source: it clears first, then for each source item
		/// creates a new credential of the same type and assigns the source's content into it. A
		/// null source leaves the list empty.
		/// </summary>
		public void Assign(TElKMIPCredentialList Source)
		{
			Clear();
			if (Source != null)
			{
				int I, J;
				{
					var stop1 = Source.Count - 1;
					I = 0;
					if (I <= stop1)
					{
						do
						{
							// Add returns the new item's index. For example, with the list cleared
							// at the start, copying a second source item gives J = 1.
							J = Add(Source[I].CredentialType);
							GetItems(J).Assign(Source[I]);
							I++;
						} while (I != stop1 + 1);
					}
				}
			}
		}

		/// <summary>
		/// Frees the credential before removing it, so any outside reference to that item should no
		/// longer be used.
		/// </summary>
		public void Remove(int Index)
		{
			(FItems[Index] as TElKMIPCredential).Free();
			FItems.RemoveAt(Index);
		}

		/// <summary>
		/// Returns the new item's index in the list; with 2 items already present, the result is 2.
		/// The factory only lives for this one call.
		/// </summary>
		public int Add(int CredentialType)
		{
			TElKMIPCredentialFactory F;
			int Result = -1;
			F = new TElKMIPCredentialFactory();
			try
			{
				Result = FItems.Add(F.CreateInstance(CredentialType));
			}
			catch (Exception E)
			{
				// Failures are logged only when a dumper exists and its level is non-zero. The
				// exception is then rethrown, so nothing is added and the caller sees the original
				// error.
				if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", "SBKMIPCommon", "TElKMIPCredentialList", "Add", E.Message);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", "SBKMIPCommon", "TElKMIPCredentialList", "Add", "CredentialType: " + SBStrUtils.__Global.IntToStr(CredentialType));
				}
				throw;
			}
			finally
			{
				// Runs on success and on failure, so the factory is always released.
				object tmpF = F;
				SBUtils.__Global.FreeAndNil(ref tmpF);
				F = (TElKMIPCredentialFactory) tmpF;
			}
			return Result;
		}

		/// <summary>
		/// Drops the references held by the list without calling Free on them, unlike Remove.
		/// </summary>
		public void Clear()
		{
			FItems.Clear();
		}

		/// <summary>
		/// Exposed to other .NET languages as an indexer named Items; it is read-only and returns
		/// null past the end, as GetItems does.
		/// </summary>
		[IndexerName("Items")]
		public TElKMIPCredential this[int Index]
		{
			get { return GetItems(Index); }
		}

		public int Count
		{
			get { return GetCount(); }
		}
	}
}
