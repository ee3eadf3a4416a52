/*
 * Models an X.509 extension as an OID, a critical flag and a raw value, and writes it as an ASN.1
 * SEQUENCE of OID, an optional BOOLEAN and an OCTET STRING. The subject key identifier subclass
 * fixes the OID and, each time Value is set, parses the bytes as a single OCTET STRING into
 * KeyIdentifier. A distribution point owns two general-name lists and two integer fields.
 */
using System;

using SBUtils;
using SBX509;
using SBConstants;
using SBStrUtils;
using SBASN1Tree;
using SBBaseClasses;
using static SBUtils.__Global;
using static SBASN1Tree.__Global;

namespace SBX509Ext
{
/// <summary>
/// This component represents specific instance of SubjectKeyIdentifier extension.
/// </summary>
public class TElSubjectKeyIdentifierExtension : TElCustomExtension
{
	/// <summary>
	/// Parsed key identifier, filled by SetValue or copied in by the KeyIdentifier setter.
	/// </summary>
	protected internal byte[] FKeyIdentifier;
	
	/// <summary>
	/// Clears only the parsed identifier, which SetValue relies on; base SetValue reassigns FValue
	/// right after this runs.
	/// </summary>
	protected internal override void Clear() 
	{
		SetLength(ref FKeyIdentifier, 0);
	}

	/// <summary>
	/// Ignores FOID, so this subclass always reports the subject key identifier OID.
	/// </summary>
	protected internal override byte[] GetOID() 
	{
		byte[] result;
		
		result = (byte[])__Global.SB_CERT_OID_SUBJECT_KEY_IDENTIFIER;
		return result;
	}
	
	protected internal override void SetOID(byte[] Value) 
	{
		// do nothing
	}

	/// <summary>
	/// Clear runs inside base.SetValue, so a value that fails to decode, or is not exactly one
	/// OCTET STRING, leaves KeyIdentifier empty. An exception is thrown only if Critical is already
	/// true, so set Critical before Value for a malformed value to be rejected.
	/// </summary>
	protected internal override void SetValue(byte[] Value) 
	{	
		TElASN1ConstrainedTag Tag;
		object TagObject;
		
		base.SetValue(Value);
		Tag = TElASN1ConstrainedTag.CreateInstance();
		try
		{
			if (Tag.LoadFromBuffer(Value))
			{
				if ((Tag.Count == 1) && Tag.GetField(0).CheckType((byte)SB_ASN1_OCTETSTRING, false))
					FKeyIdentifier = ((TElASN1SimpleTag)Tag.GetField(0)).Content;
				else
					RaiseInvalidExtensionError();
			}
			else
				RaiseInvalidExtensionError();
		}
		finally
		{
			// C# ref arguments must match the parameter type exactly, so the tag goes through an
			// object variable for FreeAndNil and is cast back afterwards.
			TagObject = Tag;
			FreeAndNil(ref TagObject);
			Tag = (TElASN1ConstrainedTag)TagObject;
		}
	}

	protected internal void SetKeyIdentifier(byte[] V) 
	{
		FKeyIdentifier = CloneArray(V);
	}

	public byte[] KeyIdentifier
	{
		get
		{
			return FKeyIdentifier;
		}
		set
		{
			SetKeyIdentifier(value);
		}
	}
}	

/// <summary>
/// The base class for X.509 certificate extension.
/// </summary>
public class TElCustomExtension : TSBDisposableBase
{
	protected internal bool FCritical;
	protected internal byte[] FOID;
	protected internal byte[] FValue;
	protected internal bool FSaveDefaultASN1Tags;
        
	protected internal virtual void Clear() 
	{
		SetLength(ref FOID, 0);
		SetLength(ref FValue, 0);
	}
	
	/// <summary>
	/// Malformed non-critical extensions keep their raw value and raise no error.
	/// </summary>
	protected internal void RaiseInvalidExtensionError()
	{
		if (Critical)
			throw new EElCertificateError("Unrecognized critical certificate extension");
	}
	
	protected internal virtual byte[] GetOID() 
	{
		byte[] result;
		
		result = FOID;
		return result;
	}

	protected internal virtual void SetOID(byte[] Value) 
	{
		FOID = CloneArray(Value);
	}

	/// <summary>
	/// Clear runs first so parsed state from an earlier value cannot survive. The incoming array is
	/// copied, so later changes made by the caller do not reach FValue.
	/// </summary>
	protected internal virtual void SetValue(byte[] Value) 
	{
		Clear();
		FValue = CloneArray(Value);
	}

	protected internal virtual byte[] GetValue() 
	{
		byte[] result;
		
		result = FValue;
		return result;
	}

	public TElCustomExtension() : base()
	{
		SetLength(ref FOID, 0);
		SetLength(ref FValue, 0);
		FSaveDefaultASN1Tags = false;
	}
	
	public override void Destroy()
	{
		ReleaseArrays(ref FOID, ref FValue);
		base.Destroy();
	}

	/// <summary>
	/// The BOOLEAN is written when Critical is true (content 0xFF), or as an explicit false (0x00)
	/// when SaveDefaultASN1Tags asks for default tags. OID and Value are read through the virtual
	/// getters, so a subclass's fixed OID is the one written.
	/// </summary>
	public virtual void SaveToTag(TElASN1ConstrainedTag Tag) 
	{
		TElASN1SimpleTag OTag;
		
		Tag.TagId = (byte)SB_ASN1_SEQUENCE;
		OTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
		OTag.TagId = (byte)SB_ASN1_OBJECT;
		OTag.Content = OID;
		if (Critical || FSaveDefaultASN1Tags)
		{
			OTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			OTag.TagId = (byte)SB_ASN1_BOOLEAN;
	            
			if (Critical)
				OTag.Content = GetByteArrayFromByte(0xFF);
			else
				OTag.Content = GetByteArrayFromByte(0);
		}

		OTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
		OTag.TagId = (byte)SB_ASN1_OCTETSTRING;
		OTag.Content = CloneArray(Value);
	}

	/// <summary>
	/// Copies Len bytes starting at StartIndex straight into FOID, bypassing virtual SetOID.
	/// </summary>
	public void SetOID2(byte[] Value, int StartIndex, int Len) 
	{
		FOID = CloneArray(Value, StartIndex, Len);			
	}

	/// <summary>
	/// True if the extension is critical, otherwise false.
	/// </summary>
	public bool Critical
	{
		get
		{
			return FCritical;
		}
		set
		{
			FCritical = value;				
		}
	}

	/// <summary>
	/// Object identifier assigned to the extension.
	/// </summary>
	public byte[] OID
	{
		get
		{
			return GetOID();
		}
		set
		{
			SetOID(value);
		}
	}

	/// <summary>
	/// Value of the extension. Actual type depends on the extension type.
	/// </summary>
	public byte[] Value
	{
		get
		{
			return GetValue();
		}
		set
		{
			SetValue(value);
		}
	}

	/// <summary>
	/// If this property is set to TRUE, then the extension will have the
	/// default tags in it even when they are not necessary and can be omitted.
	/// If this property is FALSE, the component will try to write the extension
	/// data in the default manner.
	/// </summary>
	public bool SaveDefaultASN1Tags
	{
		get
		{
			return FSaveDefaultASN1Tags;
		}
		set
		{
			FSaveDefaultASN1Tags = value;
		}
	}
}

/// <summary>
/// Both general-name lists are created here and freed in Destroy. Callers get them through
/// read-only properties and edit them in place.
/// </summary>
public class TElDistributionPoint : TSBDisposableBase
{
	public TElDistributionPoint() : base()
	{
		FName = new TElGeneralNames();
		FCRLIssuer = new TElGeneralNames();
		FReasonFlags = 1919;
		FIncluded = 7;
	}
    
	public override void Destroy()
	{
		object Obj;

		Obj = FName;
		FreeAndNil(ref Obj);
		FName = (TElGeneralNames)Obj;
		Obj = FCRLIssuer;
		FreeAndNil(ref Obj);
		FCRLIssuer = (TElGeneralNames)Obj;
		base.Destroy();
	}

	protected internal TElGeneralNames FName;
	protected internal TElGeneralNames FCRLIssuer;
	protected internal int FReasonFlags;
	protected internal short FIncluded;
	
	public TElGeneralNames Name
	{
		get
		{
			return FName;
		}
	}
	
	public int ReasonFlags
	{
		get
		{
			return FReasonFlags;
		}
		set
		{
			FReasonFlags = value;
		}
	}
	
	public TElGeneralNames CRLIssuer
	{
		get
		{
			return FCRLIssuer;
		}
	}
	
	public short Included
	{
		get
		{
			return FIncluded;
		}
		set
		{
			FIncluded = value;
		}
	}
}
}
