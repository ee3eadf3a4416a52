/*
 * Holds four kinds of KMIP values as objects that write themselves to, and read themselves from, a
 * TElKMIPNode tree: an RSA private key kept as separate components, an RSA public key, secret data
 * that wraps a key block, and an opaque value with an integer type. Every class follows one cycle.
 * Clear resets the fields, and IsSet decides whether enough is present. SaveToNode refuses to
 * write unless IsSet holds. LoadFromNode checks the tag name, clears, fills fields from matching
 * child tags, and throws unless IsSet holds afterwards. Assign accepts only a source that casts to
 * the same class and throws EElKMIPError otherwise.
 */
namespace SBKMIPCommon {
using System;
using SBUtils;
using SBCustomCertStorage;
using SBX509;
using SBSimpleCertStorage;
using SBKMIPCommon;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
/// <summary>
/// Each RSA component is held as its own byte array, and IsSet and SaveToNode treat a null array
/// and a zero-length array alike as absent. Any subset of components can be stored, but only
/// certain combinations count as a usable key.
/// </summary>
public class TElKMIPTransparentRSAPrivateKeyValue : TElKMIPBasePlaintextKeyValue
{
    //protected internal fields
    protected internal byte[] FModulus;
    protected internal byte[] FPrivateExponent;
    protected internal byte[] FPublicExponent;
    /// <summary>
    /// P and Q matter to IsSet only as a pair, and so do PrimeExponentP and PrimeExponentQ below
    /// them; one without its partner does not make the key valid.
    /// </summary>
    protected internal byte[] FP;
    protected internal byte[] FQ;
    protected internal byte[] FPrimeExponentP;
    protected internal byte[] FPrimeExponentQ;
    /// <summary>
    /// The CRT coefficient is written and read like the others but is never required by IsSet.
    /// </summary>
    protected internal byte[] FCRTCoefficient;
    //protected internal procedures
    protected internal void SetModulus(byte[] Value)
    {
        // Each setter passes its value through CloneArray, and the public properties and Assign
        // all use these setters, so every assignment path stores a component the same way.
        FModulus = SBUtils.__Global.CloneArray(Value);
    }
    
    protected internal void SetPrivateExponent(byte[] Value)
    {
        FPrivateExponent = SBUtils.__Global.CloneArray(Value);
    }
    
    protected internal void SetPublicExponent(byte[] Value)
    {
        FPublicExponent = SBUtils.__Global.CloneArray(Value);
    }
    
    protected internal void SetP(byte[] Value)
    {
        FP = SBUtils.__Global.CloneArray(Value);
    }
    
    protected internal void SetQ(byte[] Value)
    {
        FQ = SBUtils.__Global.CloneArray(Value);
    }
    
    protected internal void SetPrimeExponentP(byte[] Value)
    {
        FPrimeExponentP = SBUtils.__Global.CloneArray(Value);
    }
    
    protected internal void SetPrimeExponentQ(byte[] Value)
    {
        FPrimeExponentQ = SBUtils.__Global.CloneArray(Value);
    }
    
    protected internal void SetCRTCoefficient(byte[] Value)
    {
        FCRTCoefficient = SBUtils.__Global.CloneArray(Value);
    }
    
    /// <summary>
    /// Resets the base part first, then every component to EmptyArray. LoadFromNode calls this
    /// before parsing so that components missing from the node do not survive from an earlier
    /// value.
    /// </summary>
    protected internal override void Clear()
    {
        base.Clear();
        FModulus = SBUtils.__Global.EmptyArray();
        FPrivateExponent = SBUtils.__Global.EmptyArray();
        FPublicExponent = SBUtils.__Global.EmptyArray();
        FP = SBUtils.__Global.EmptyArray();
        FQ = SBUtils.__Global.EmptyArray();
        FPrimeExponentP = SBUtils.__Global.EmptyArray();
        FPrimeExponentQ = SBUtils.__Global.EmptyArray();
        FCRTCoefficient = SBUtils.__Global.EmptyArray();
    }
    
    
    //public constructors
    public  TElKMIPTransparentRSAPrivateKeyValue(byte[] Modulus = null)
    {
        // Clear runs before the modulus is stored, so the base state and the other seven
        // components start out reset. With the default null argument there is no modulus, and
        // IsSet stays false until one is set.
        Clear();
        FModulus = SBUtils.__Global.CloneArray(Modulus);
    }
    
    //public functions and procedures
    public override bool IsSet()
    {
        bool result;
        byte[] TempArray;
        // The modulus is mandatory; without it the key is rejected whatever else is present.
        if ((TempArray = FModulus) != null && ((System.Array)TempArray).Length > 0)
        {
            // Since && binds tighter than ||, this reads: private exponent present, or both P and
            // Q present, or both prime exponents present. For example, modulus plus P alone gives
            // false, while modulus plus P and Q gives true even with no private exponent.
            if ((TempArray = FPrivateExponent) != null && ((System.Array)TempArray).Length > 0 || (TempArray = FP) != null && ((System.Array)TempArray).Length > 0 && (TempArray = FQ) != null && ((System.Array)TempArray).Length > 0 || (TempArray = FPrimeExponentP) != null && ((System.Array)TempArray).Length > 0 && (TempArray = FPrimeExponentQ) != null && ((System.Array)TempArray).Length > 0)
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }
        else
        {
            result = false;
        }
        return result;
    }
    
    public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
    {
        // The check comes before ANode is touched, so an invalid key throws and leaves the node as
        // it was.
        if (!IsSet())
        {
            throw new SBKMIPConstants.EElKMIPError("Invalid Key Value");
        }
        
        // ANode is retagged as a key value container whatever tag it carried on entry.
        ANode.TagName = (byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE;
        ANode.TagType = 0x01;
        
        int ChildIndex;
        TElKMIPNode ChildNode;
        // AddChildNode returns the new child's index, which fetches the key-material node that
        // every component is added under.
        ChildIndex = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_MATERIAL));
        ChildNode = ANode[ChildIndex];
        // The modulus is written without a check because IsSet already required it. Each remaining
        // component is written only when non-empty, in this fixed order.
        ChildNode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_MODULUS, 4, FModulus));
        byte[] TempArray;
        if ((TempArray = FPrivateExponent) != null && ((System.Array)TempArray).Length > 0)
        {
            ChildNode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIVATE_EXPONENT, 4, FPrivateExponent));
        }
        
        if ((TempArray = FPublicExponent) != null && ((System.Array)TempArray).Length > 0)
        {
            ChildNode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PUBLIC_EXPONENT, 4, FPublicExponent));
        }
        
        if ((TempArray = FP) != null && ((System.Array)TempArray).Length > 0)
        {
            ChildNode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_P, 4, FP));
        }
        
        if ((TempArray = FQ) != null && ((System.Array)TempArray).Length > 0)
        {
            ChildNode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_Q, 4, FQ));
        }
        
        if ((TempArray = FPrimeExponentP) != null && ((System.Array)TempArray).Length > 0)
        {
            ChildNode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIME_EXPONENT_P, 4, FPrimeExponentP));
        }
        
        if ((TempArray = FPrimeExponentQ) != null && ((System.Array)TempArray).Length > 0)
        {
            ChildNode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIME_EXPONENT_Q, 4, FPrimeExponentQ));
        }
        
        if ((TempArray = FCRTCoefficient) != null && ((System.Array)TempArray).Length > 0)
        {
            ChildNode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRT_COEFFICIENT, 4, FCRTCoefficient));
        }
        
        // Attributes are added as siblings after the key-material child under ANode, and only when
        // the attribute set reports itself as set.
        if (FAttributes.IsSet())
        {
            FAttributes.SaveToParentNode(ANode);
        }
    }
    
    public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
    {
        // A tag mismatch throws without clearing, so the existing value is kept. A match clears
        // first, so a failure after this point leaves only what was read from this node, none of
        // the earlier value.
        if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE))
        {
            Clear();
            
            // The index returned by LoadAttributesFromNode is used as the key-material child,
            // whose own children are then scanned.
            int StartIndex = LoadAttributesFromNode(ANode);
            int i;
            SBKMIPEncodingCommon.TElKMIPNode ChildNode;
            ChildNode = ANode[StartIndex];
            // for i:= 0 to ChildNode.ChildNodesCount - 1 do
            int _stop = ChildNode.ChildNodesCount - 1;
            i = 0;
            if (i <= _stop)
            {
                _stop++;
                do
                {
                    // Each tag is tested on its own. A tag repeated in the node overwrites its
                    // earlier occurrence, and unrecognised tags fall through every test and are
                    // ignored.
                    if (SBUtils.__Global.CompareContent(ChildNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_MODULUS))
                    {
                        FModulus = SBUtils.__Global.CloneArray(ChildNode[i].ValueAsByteArray);
                    }
                    
                    if (SBUtils.__Global.CompareContent(ChildNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIVATE_EXPONENT))
                    {
                        FPrivateExponent = SBUtils.__Global.CloneArray(ChildNode[i].ValueAsByteArray);
                    }
                    
                    if (SBUtils.__Global.CompareContent(ChildNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PUBLIC_EXPONENT))
                    {
                        FPublicExponent = SBUtils.__Global.CloneArray(ChildNode[i].ValueAsByteArray);
                    }
                    
                    if (SBUtils.__Global.CompareContent(ChildNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_P))
                    {
                        FP = SBUtils.__Global.CloneArray(ChildNode[i].ValueAsByteArray);
                    }
                    
                    if (SBUtils.__Global.CompareContent(ChildNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_Q))
                    {
                        FQ = SBUtils.__Global.CloneArray(ChildNode[i].ValueAsByteArray);
                    }
                    
                    if (SBUtils.__Global.CompareContent(ChildNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIME_EXPONENT_P))
                    {
                        FPrimeExponentP = SBUtils.__Global.CloneArray(ChildNode[i].ValueAsByteArray);
                    }
                    
                    if (SBUtils.__Global.CompareContent(ChildNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIME_EXPONENT_Q))
                    {
                        FPrimeExponentQ = SBUtils.__Global.CloneArray(ChildNode[i].ValueAsByteArray);
                    }
                    
                    if (SBUtils.__Global.CompareContent(ChildNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRT_COEFFICIENT))
                    {
                        FCRTCoefficient = SBUtils.__Global.CloneArray(ChildNode[i].ValueAsByteArray);
                    }
                    i++;
                } while (i != _stop);
            }
            // Validity is judged only after all children are read, because the required
            // combination may arrive in any tag order.
            if (!IsSet())
            {
                throw new SBKMIPConstants.EElKMIPError("Invalid Key Value");
            }
        }
        else
        {
            throw new SBKMIPConstants.EElKMIPError("Wrong Tag Name");
        }
    }
    
    public override void Assign(TElKMIPKeyValue Source)
    {
        // The as cast gives null for a null Source or any other class, and that becomes an error
        // before any field changes.
        TElKMIPTransparentRSAPrivateKeyValue SourceType = Source as SBKMIPCommon.TElKMIPTransparentRSAPrivateKeyValue;
        if (SourceType == null)
        {
            throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
        }
        
        // Attributes are copied first, then each component through its setter, so the target takes
        // the source's components whether or not the source passes IsSet.
        FAttributes.Assign((SourceType as SBKMIPCommon.TElKMIPTransparentRSAPrivateKeyValue).FAttributes);
        SetModulus((SourceType as SBKMIPCommon.TElKMIPTransparentRSAPrivateKeyValue).Modulus);
        SetPrivateExponent((SourceType as SBKMIPCommon.TElKMIPTransparentRSAPrivateKeyValue).PrivateExponent);
        SetPublicExponent((SourceType as SBKMIPCommon.TElKMIPTransparentRSAPrivateKeyValue).PublicExponent);
        SetP((SourceType as SBKMIPCommon.TElKMIPTransparentRSAPrivateKeyValue).P);
        SetQ((SourceType as SBKMIPCommon.TElKMIPTransparentRSAPrivateKeyValue).Q);
        SetPrimeExponentP((SourceType as SBKMIPCommon.TElKMIPTransparentRSAPrivateKeyValue).PrimeExponentP);
        SetPrimeExponentQ((SourceType as SBKMIPCommon.TElKMIPTransparentRSAPrivateKeyValue).PrimeExponentQ);
        SetCRTCoefficient((SourceType as SBKMIPCommon.TElKMIPTransparentRSAPrivateKeyValue).CRTCoefficient);
    }
    
    //public properties
    public byte[] Modulus
    {
        // The getter returns the stored array itself, so a caller that writes into it changes this
        // key's component. The setter goes through SetModulus instead, and the other properties
        // follow the same pattern.
        get {
            return FModulus;
        }
        set {
            SetModulus((byte[])value);
        }
    }
    
    public byte[] PrivateExponent
    {
        get {
            return FPrivateExponent;
        }
        set {
            SetPrivateExponent((byte[])value);
        }
    }
    
    public byte[] PublicExponent
    {
        get {
            return FPublicExponent;
        }
        set {
            SetPublicExponent((byte[])value);
        }
    }
    
    public byte[] P
    {
        get {
            return FP;
        }
        set {
            SetP((byte[])value);
        }
    }
    
    public byte[] Q
    {
        get {
            return FQ;
        }
        set {
            SetQ((byte[])value);
        }
    }
    
    public byte[] PrimeExponentP
    {
        get {
            return FPrimeExponentP;
        }
        set {
            SetPrimeExponentP((byte[])value);
        }
    }
    
    public byte[] PrimeExponentQ
    {
        get {
            return FPrimeExponentQ;
        }
        set {
            SetPrimeExponentQ((byte[])value);
        }
    }
    
    public byte[] CRTCoefficient
    {
        get {
            return FCRTCoefficient;
        }
        set {
            SetCRTCoefficient((byte[])value);
        }
    }
    
}

/// <summary>
/// Public half of an RSA key. Unlike the private class, both modulus and public exponent are
/// mandatory, so SaveToNode writes both without per-field checks.
/// </summary>
public class TElKMIPTransparentRSAPublicKeyValue : TElKMIPBasePlaintextKeyValue
{
    //protected internal fields
    protected internal byte[] FModulus;
    protected internal byte[] FPublicExponent;
    //protected internal procedures
    protected internal void SetModulus(byte[] Value)
    {
        FModulus = SBUtils.__Global.CloneArray(Value);
    }
    
    protected internal void SetPublicExponent(byte[] Value)
    {
        FPublicExponent = SBUtils.__Global.CloneArray(Value);
    }
    
    protected internal override void Clear()
    {
        base.Clear();
        FModulus = SBUtils.__Global.EmptyArray();
        FPublicExponent = SBUtils.__Global.EmptyArray();
    }
    
    
    //public constructors
    public  TElKMIPTransparentRSAPublicKeyValue(byte[] Modulus = null, byte[] PublicExponent = null)
    {
        // The fields are taken straight from the arguments. With the default nulls both components
        // are absent, and IsSet is false until both are set.
        FModulus = SBUtils.__Global.CloneArray(Modulus);
        FPublicExponent = SBUtils.__Global.CloneArray(PublicExponent);
    }
    
    //public functions and procedures
    public override bool IsSet()
    {
        bool result;
        byte[] TempArray;
        // Both must be non-null and non-empty; for example, a modulus with an empty public
        // exponent gives false.
        if ((TempArray = FModulus) != null && ((System.Array)TempArray).Length > 0 && (TempArray = FPublicExponent) != null && ((System.Array)TempArray).Length > 0)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }
    
    public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
    {
        // An incomplete key throws here, before ANode is retagged or given children.
        if (!IsSet())
        {
            throw new SBKMIPConstants.EElKMIPError("Invalid Key Value");
        }
        
        ANode.TagName = (byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE;
        ANode.TagType = 0x01;
        
        int ChildIndex;
        TElKMIPNode ChildNode;
        ChildIndex = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_MATERIAL));
        ChildNode = ANode[ChildIndex];
        // Both children are written unconditionally because IsSet above already required them.
        ChildNode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_MODULUS, 4, FModulus));
        ChildNode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PUBLIC_EXPONENT, 4, FPublicExponent));
        
        // Attributes, when set, follow the key-material child under ANode.
        if (FAttributes.IsSet())
        {
            FAttributes.SaveToParentNode(ANode);
        }
    }
    
    public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
    {
        if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE))
        {
            // Clear runs only after the tag matches, so a wrongly tagged node leaves the current
            // key untouched.
            Clear();
            
            // As in the private key class, the returned index is taken as the key-material child.
            int StartIndex = LoadAttributesFromNode(ANode);
            int i;
            SBKMIPEncodingCommon.TElKMIPNode ChildNode;
            ChildNode = ANode[StartIndex];
            // for i:= 0 to ChildNode.ChildNodesCount - 1 do
            int _stop = ChildNode.ChildNodesCount - 1;
            i = 0;
            if (i <= _stop)
            {
                _stop++;
                do
                {
                    // A repeated modulus or exponent tag overwrites the earlier one, and other
                    // tags are ignored.
                    if (SBUtils.__Global.CompareContent(ChildNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_MODULUS))
                    {
                        FModulus = SBUtils.__Global.CloneArray(ChildNode[i].ValueAsByteArray);
                    }
                    
                    if (SBUtils.__Global.CompareContent(ChildNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PUBLIC_EXPONENT))
                    {
                        FPublicExponent = SBUtils.__Global.CloneArray(ChildNode[i].ValueAsByteArray);
                    }
                    i++;
                } while (i != _stop);
            }
            // Rejects a node that lacked either component after the whole scan.
            if (!IsSet())
            {
                throw new SBKMIPConstants.EElKMIPError("Invalid Key Value");
            }
        }
        else
        {
            throw new SBKMIPConstants.EElKMIPError("Wrong Tag Name");
        }
    }
    
    public override void Assign(TElKMIPKeyValue Source)
    {
        // A source of any other class, or null, throws before anything is copied.
        TElKMIPTransparentRSAPublicKeyValue SourceType = Source as SBKMIPCommon.TElKMIPTransparentRSAPublicKeyValue;
        if (SourceType == null)
        {
            throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
        }
        
        // Attributes are copied first, then both components through their setters.
        FAttributes.Assign((SourceType as SBKMIPCommon.TElKMIPTransparentRSAPublicKeyValue).FAttributes);
        SetModulus((SourceType as SBKMIPCommon.TElKMIPTransparentRSAPublicKeyValue).Modulus);
        SetPublicExponent((SourceType as SBKMIPCommon.TElKMIPTransparentRSAPublicKeyValue).PublicExponent);
    }
    
    //public properties
    public byte[] Modulus
    {
        get {
            return FModulus;
        }
        set {
            SetModulus((byte[])value);
        }
    }
    
    public byte[] PublicExponent
    {
        get {
            return FPublicExponent;
        }
        set {
            SetPublicExponent((byte[])value);
        }
    }
    
}

/// <summary>
/// Secret data managed object: a secret data type limited to 1 or 2, plus an owned key block that
/// carries the material. After Clear the type is 0, which IsSet treats as not set.
/// </summary>
public class TElKMIPSecretDataObject : TElKMIPObject
{
    //protected internal fields
    protected internal int FSecretDataType;
    /// <summary>
    /// Created once in the constructor and released in Destroy. Clear, LoadFromNode and Assign all
    /// update it in place and never replace the instance.
    /// </summary>
    protected internal TElKMIPKeyBlock FKeyBlock;
    //protected internal procedures
    protected internal void SetSecretDataType(int Value)
    {
        // Only 1 and 2 are accepted. Any other value, 0 included, throws and leaves the stored
        // type unchanged.
        switch (Value)
        {
            case 1:
            case 2:
                FSecretDataType = Value;
                break;
            default:
                throw new SBKMIPConstants.EElKMIPError("Unknown Secret Data Type");
        }
    }
    
    protected internal void Clear()
    {
        // Writes 0 directly, bypassing SetSecretDataType, which would reject it.
        FSecretDataType = 0;
        FKeyBlock.Clear();
    }
    
    
    //public constructors
    public  TElKMIPSecretDataObject()
    {
        // The key block must exist before Clear runs, because Clear calls FKeyBlock.Clear().
        FKeyBlock = new SBKMIPCommon.TElKMIPKeyBlock();
        Clear();
    }
    
    public  TElKMIPSecretDataObject(int SecretDataType, int KeyFormatType) : this()
    {
        // Chaining to this() ensures the key block exists first. An unsupported SecretDataType
        // throws here, before KeyFormatType is written.
        SetSecretDataType(SecretDataType);
        FKeyBlock.KeyFormatType = KeyFormatType;
    }
    
    //public destructors
    public override void Destroy()
    {
        object TempObj;
        // FreeAndNil takes an object-typed ref parameter, so the field passes through an object
        // temporary and is cast back. The key block is released before base.Destroy runs.
        TempObj = FKeyBlock;
        SBUtils.__Global.FreeAndNil(ref TempObj);
        FKeyBlock = (SBKMIPCommon.TElKMIPKeyBlock)TempObj;
        base.Destroy();
    }
    
    //public functions and procedures
    public override bool IsSet()
    {
        // Both must hold: a type of 1 or 2, since anything else is 0 after Clear, and a key block
        // that reports itself set.
        bool result = FSecretDataType > 0 && FKeyBlock.IsSet();
        return result;
    }
    
    public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
    {
        if (!IsSet())
        {
            throw new SBKMIPConstants.EElKMIPError("Invalid Object");
        }
        
        ANode.TagName = (byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SECRET_DATA;
        ANode.TagType = 0x01;
        
        // The data type child is added first. Then AddChildNode(null) reserves an empty child
        // whose index lets the key block fill that child in place.
        ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SECRET_DATA_TYPE, 5, FSecretDataType));
        FKeyBlock.SaveToNode(ANode[ANode.AddChildNode(null)]);
    }
    
    public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
    {
        if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SECRET_DATA))
        {
            Clear();
            
            int i;
            // for i:= 0 to ANode.ChildNodesCount - 1 do
            int _stop = ANode.ChildNodesCount - 1;
            i = 0;
            if (i <= _stop)
            {
                _stop++;
                do
                {
                    if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SECRET_DATA_TYPE))
                    {
                        // Values other than 1 or 2 throw here, before SetSecretDataType is
                        // reached.
                        switch (ANode[i].ValueAsInteger)
                        {
                            case 1:
                            case 2:
                                SetSecretDataType(ANode[i].ValueAsInteger);
                                break;
                            default:
                                throw new SBKMIPConstants.EElKMIPError("Unknown Secret Data Type");
                        }
                    }
                    
                    // Only a child tagged as a key block is handed on, so the key block's
                    // LoadFromNode receives its expected tag. A second key block child would load
                    // over the first.
                    if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_BLOCK))
                    {
                        FKeyBlock.LoadFromNode(ANode[i]);
                    }
                    i++;
                } while (i != _stop);
            }
            // Rejects a node missing either the type or a usable key block.
            if (!IsSet())
            {
                throw new SBKMIPConstants.EElKMIPError("Invalid Object");
            }
        }
        else
        {
            throw new SBKMIPConstants.EElKMIPError("Wrong Tag Name");
        }
    }
    
    public override void Assign(TElKMIPObject Source)
    {
        TElKMIPSecretDataObject SourceType = Source as SBKMIPCommon.TElKMIPSecretDataObject;
        if (SourceType == null)
        {
            throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
        }
        
        // The type is copied into the field directly, not through SetSecretDataType, so a source
        // whose type is 0 is copied without throwing.
        FSecretDataType = (SourceType as SBKMIPCommon.TElKMIPSecretDataObject).SecretDataType;
        FKeyBlock.Assign((SourceType as SBKMIPCommon.TElKMIPSecretDataObject).KeyBlock);
    }
    
    //public properties
    public int SecretDataType
    {
        get {
            return FSecretDataType;
        }

        set {
            SetSecretDataType(value);
        }
    }
    
    /// <summary>
    /// Read-only: callers can change the key block's contents through this reference, but cannot
    /// swap the instance this object owns and destroys.
    /// </summary>
    public SBKMIPCommon.TElKMIPKeyBlock KeyBlock
    {
        get {
            return FKeyBlock;
        }
    }
    
}

/// <summary>
/// Opaque managed object: an integer data type and a byte value. Any integer, 0 included, may serve
/// as the type, so a separate flag records whether one was given.
/// </summary>
public class TElKMIPOpaqueObject : TElKMIPObject
{
    //protected internal fields
    protected internal int FDataType;
    protected internal byte[] FDataValue;
    protected internal bool FIsSetDataType;
    //protected internal procedures
    protected internal void SetDataType(int Value)
    {
        // The flag is raised together with the number. The constructor, the DataType property and
        // LoadFromNode all set the type through here.
        FIsSetDataType = true;
        FDataType = Value;
    }
    
    protected internal void SetDataValue(byte[] Value)
    {
        FDataValue = SBUtils.__Global.CloneArray(Value);
    }
    
    protected internal void Clear()
    {
        // Lowers the flag and empties the value. FDataType keeps its old number, but IsSet ignores
        // it while the flag is down.
        FIsSetDataType = false;
        FDataValue = SBUtils.__Global.EmptyArray();
    }
    
    
    //public constructors
    public  TElKMIPOpaqueObject()
    {
        Clear();
    }
    
    public  TElKMIPOpaqueObject(int DataType, byte[] DataValue) : this()
    {
        // this() has already run Clear. The object counts as set only if DataValue is non-empty.
        SetDataType(DataType);
        FDataValue = SBUtils.__Global.CloneArray(DataValue);
    }
    
    //public functions and procedures
    public override bool IsSet()
    {
        bool result;
        byte[] TempArray;
        // For example, type 0 given through SetDataType with a 3-byte value gives true, while any
        // type with a null or empty value gives false.
        if (FIsSetDataType && (TempArray = FDataValue) != null && ((System.Array)TempArray).Length > 0)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }
    
    public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
    {
        if (!IsSet())
        {
            throw new SBKMIPConstants.EElKMIPError("Invalid Object");
        }
        
        ANode.TagName = (byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OPAQUE_OBJECT;
        ANode.TagType = 0x01;
        
        // The type child is written before the value child, and the two are built with different
        // type codes.
        ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OPAQUE_DATA_TYPE, 5, FDataType));
        ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OPAQUE_DATA_VALUE, 8, FDataValue));
    }
    
    public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
    {
        if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OPAQUE_OBJECT))
        {
            Clear();
            
            int i;
            // for i:= 0 to ANode.ChildNodesCount - 1 do
            int _stop = ANode.ChildNodesCount - 1;
            i = 0;
            if (i <= _stop)
            {
                _stop++;
                do
                {
                    // A data type child raises the flag through SetDataType even when its value is
                    // 0. A later repeat of either tag overwrites the earlier one.
                    if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OPAQUE_DATA_TYPE))
                    {
                        SetDataType(ANode[i].ValueAsInteger);
                    }
                    
                    if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OPAQUE_DATA_VALUE))
                    {
                        FDataValue = SBUtils.__Global.CloneArray(ANode[i].ValueAsByteArray);
                    }
                    i++;
                } while (i != _stop);
            }
            // Rejects a node lacking either a data type child or a non-empty value.
            if (!IsSet())
            {
                throw new SBKMIPConstants.EElKMIPError("Invalid Object");
            }
        }
        else
        {
            throw new SBKMIPConstants.EElKMIPError("Wrong Tag Name");
        }
    }
    
    public override void Assign(TElKMIPObject Source)
    {
        TElKMIPOpaqueObject SourceType = Source as SBKMIPCommon.TElKMIPOpaqueObject;
        if (SourceType == null)
        {
            throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
        }
        
        // The flag is copied along with the number, so a source with no data type gives a target
        // with no data type, even though FDataType itself is overwritten.
        SetDataValue((SourceType as SBKMIPCommon.TElKMIPOpaqueObject).DataValue);
        FDataType = (SourceType as SBKMIPCommon.TElKMIPOpaqueObject).DataType;
        FIsSetDataType = (SourceType as SBKMIPCommon.TElKMIPOpaqueObject).IsSetDataType;
    }
    
    //public properties
    public int DataType
    {
        get {
            return FDataType;
        }
        set {
            SetDataType(value);
        }
    }
    
    public byte[] DataValue
    {
        get {
            return FDataValue;
        }
        set {
            SetDataValue((byte[])value);
        }
    }
    
    /// <summary>
    /// Lets callers tell an explicit data type of 0 from one never given. It has no setter and
    /// changes only inside the class.
    /// </summary>
    public bool IsSetDataType
    {
        get {
            return FIsSetDataType;
        }
    }
    
}

}
