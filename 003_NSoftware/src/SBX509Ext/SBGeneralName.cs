/*
 * Converts between an X.509 GeneralName held in memory and its ASN.1 tag, picking the choice by
 * context-specific tag number (0 other name, 1 RFC 822, 2 DNS, 4 directory, 5 EDI party, 6 URI, 7
 * IP, 8 registered ID). LoadFromTag sets NameType along with the fields for that choice, and
 * SaveToTag reads NameType to choose the encoding. An other name whose OID is the permanent
 * identifier is decoded further into PermanentIdentifier when loaded. When saved, it is encoded
 * back into OtherName, and NameType is left as gnOtherName. An access description pairs a copied
 * method OID with a general name it owns.
 */
using System;

using SBUtils;
using SBX509;
using SBConstants;
using SBStrUtils;
using SBASN1Tree;
using SBBaseClasses;

using SBRDN;
using static SBUtils.__Global;
using static SBConstants.__Global;
using static SBStrUtils.__Global;
using static SBASN1Tree.__Global;
using static SBRDN.__Global;

namespace SBX509Ext
{
/// <summary>
/// GeneralName structure handling class.
/// </summary>
public class TElGeneralName : TSBDisposableBase
{
	/// <summary>
	/// There is one field group per GeneralName choice. Only the group selected by FNameType is
	/// encoded or compared; the other groups keep their contents.
	/// </summary>
	protected internal string FRFC822Name;
	protected internal string FDNSName;
	protected internal TElRelativeDistinguishedName FDirectoryName;
	protected internal TElEDIPartyName FEdiPartyName;
	protected internal string FUniformResourceIdentifier;
	protected internal string FIpAddress;
	/// <summary>
	/// Raw address octets as read from the tag. SaveToTag prefers them over FIpAddress when they
	/// are non-empty.
	/// </summary>
	protected internal byte[] FIpAddressBytes;
	protected internal byte[] FRegisteredID;
	protected internal TElOtherName FOtherName;
	protected internal TElPermanentIdentifier FPermanentIdentifier;
	protected internal TSBGeneralName FNameType;

	/// <summary>
	/// Called after an other name is loaded. If its OID is the permanent identifier OID, the value
	/// is decoded into FPermanentIdentifier and the name is retyped; any other OID stays
	/// gnOtherName.
	/// </summary>
	protected internal void TryKnownOtherNames() 
	{
		if (CompareContent(FOtherName.FOID, SB_CERT_OID_PERMANENT_IDENTIFIER))
		{
			ParsePermanentIdentifier(FOtherName.FValue, 0, (FOtherName.FValue != null ? FOtherName.FValue.Length : 0));
			FNameType = TSBGeneralName.gnPermanentIdentifier;
		}
	}
	
	/// <summary>
	/// Runs at the start of SaveToTag. It re-encodes the permanent identifier into FOtherName's OID
	/// and value and switches NameType to gnOtherName, so the other-name branch writes it, and the
	/// object stays retyped after saving.
	/// </summary>
	protected internal void SaveKnownOtherNames() 
	{
		byte[] OID = null;
		byte[] Content = null;

		if (FNameType == TSBGeneralName.gnPermanentIdentifier)
		{
			SavePermanentIdentifier(ref OID, ref Content);
			FOtherName.OID = OID;
			FOtherName.Value = Content;
			NameType = TSBGeneralName.gnOtherName;
		}
	}
	
	/// <summary>
	/// Expects one SEQUENCE holding an optional UTF8String followed by an optional OBJECT
	/// IDENTIFIER, in that order. Any other shape is skipped with no error, and members that are
	/// absent keep their previous content.
	/// </summary>
	protected internal void ParsePermanentIdentifier(byte[] Buffer, int StartIndex, int Count)
	{
		TElASN1ConstrainedTag Tag;
		TElASN1ConstrainedTag STag;
		int i;
		object TagObject;

		Tag  = TElASN1ConstrainedTag.CreateInstance();
		try
		{
			if (Tag.LoadFromBuffer(Buffer, StartIndex, Count))
			{
				if (Tag.Count == 1 && Tag.GetField(0).CheckType((byte)SB_ASN1_SEQUENCE, true))
				{
					STag = (TElASN1ConstrainedTag)Tag.GetField(0);
					i = 0;
					// This is an if, not a loop, so each member is checked at most once. The index
					// moves past a matched UTF8String so that the OID check looks at the next
					// element.
					if (i < STag.Count)
					{
					   if (STag.GetField(i).CheckType((byte)SB_ASN1_UTF8STRING, false))
					   {
						   FPermanentIdentifier.FPermanentIdentifier = ((TElASN1SimpleTag)STag.GetField(i)).Content;
						   i++;
					   }
					   if (i < STag.Count && STag.GetField(i).CheckType((byte)SB_ASN1_OBJECT, false))
					       FPermanentIdentifier.FAssigner = ((TElASN1SimpleTag)STag.GetField(i)).Content;
					}
				}	
			}
		}
		finally
		{
			TagObject = Tag;
			FreeAndNil(ref TagObject);
			Tag = (TElASN1ConstrainedTag)TagObject;
		}
	}
	
	/// <summary>
	/// Builds a SEQUENCE that leaves out each member that is null or empty. Returns the permanent
	/// identifier OID and the encoded sequence through the ref parameters.
	/// </summary>
	protected internal void SavePermanentIdentifier(ref byte[] OID, ref byte[] Content) 
	{
		TElASN1ConstrainedTag Tag;
		int Pos;
		TElASN1SimpleTag STag;
		object TagObject;

		Tag  = TElASN1ConstrainedTag.CreateInstance();
		try
		{
			Tag.TagId = (byte)SB_ASN1_SEQUENCE;
			if ((FPermanentIdentifier.FPermanentIdentifier != null ? FPermanentIdentifier.FPermanentIdentifier.Length : 0) > 0)
			{
				STag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
				STag.TagId = (byte)SB_ASN1_UTF8STRING;
				STag.Content = FPermanentIdentifier.FPermanentIdentifier;
			}

			if ((FPermanentIdentifier.FAssigner != null ? FPermanentIdentifier.FAssigner.Length : 0) > 0)
			{
				STag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
				STag.TagId = (byte)SB_ASN1_OBJECT;
				STag.Content = FPermanentIdentifier.FAssigner;
			}
			OID = (byte[])SB_CERT_OID_PERMANENT_IDENTIFIER;
			Pos = 0;
			Tag.SaveToBuffer(ref Content, ref Pos);
			SetLength(ref Content, Pos);
			Tag.SaveToBuffer(ref Content, ref Pos);
			SetLength(ref Content, Pos);
		}
		finally
		{
			TagObject = Tag;
			FreeAndNil(ref TagObject);
			Tag = (TElASN1ConstrainedTag)TagObject;
		}
	}

	/// <summary>
	/// Names match only when their emptiness and NameType agree and the fields of that type compare
	/// equal. Strings use C# ordinal ==, and byte fields use CompareContent. gnUnknown, and any
	/// type not listed, gives false even for two identical names.
	/// </summary>
	protected internal bool Equals(TElGeneralName Other) 
	{
		bool result;

		result = false;
		if ((GetIsEmpty() == Other.GetIsEmpty()) && (NameType == Other.NameType))
		{
			switch (NameType)
			{
			case TSBGeneralName.gnRFC822Name:
				result = (RFC822Name == Other.RFC822Name);
				break;
			case TSBGeneralName.gnDNSName:
				result = (DNSName == Other.DNSName);
				break;
			case TSBGeneralName.gnDirectoryName:
				result = CompareRDN(DirectoryName, Other.DirectoryName);
				break;
			case TSBGeneralName.gnEdiPartyName:
				result = ((EdiPartyName.NameAssigner == Other.EdiPartyName.NameAssigner) && (EdiPartyName.PartyName == Other.EdiPartyName.PartyName));
				break;
			case TSBGeneralName.gnUniformResourceIdentifier:
				result = (UniformResourceIdentifier == Other.UniformResourceIdentifier);
				break;
			case TSBGeneralName.gnIPAddress:
				result = (IpAddress == Other.IpAddress);
				break;
			case TSBGeneralName.gnRegisteredID:
				result = CompareContent(RegisteredID, Other.RegisteredID);
				break;
			case TSBGeneralName.gnOtherName:
				result = (CompareContent(OtherName.OID, Other.OtherName.OID) && CompareContent(OtherName.Value, Other.OtherName.Value));
				break;
			case TSBGeneralName.gnPermanentIdentifier:
				result = (CompareContent(PermanentIdentifier.Assigner, Other.PermanentIdentifier.Assigner) && CompareContent(PermanentIdentifier.PermanentIdentifier, Other.PermanentIdentifier.PermanentIdentifier));
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// A name counts as non-empty if any string or byte field has content or the directory name has
	/// entries. Other-name and permanent-identifier contents are not checked, so a name holding
	/// only those reports empty.
	/// </summary>
	protected internal bool GetIsEmpty() 
	{
		bool result;

		result = !(((((((((((FRFC822Name != null ? FRFC822Name.Length : 0) > 0) || ((FDNSName != null ? FDNSName.Length : 0) > 0)) || (FDirectoryName.Count > 0)) || ((FEdiPartyName.FNameAssigner != null ? FEdiPartyName.FNameAssigner.Length : 0) > 0)) || ((FEdiPartyName.FPartyName != null ? FEdiPartyName.FPartyName.Length : 0) > 0)) || ((FUniformResourceIdentifier != null ? FUniformResourceIdentifier.Length : 0) > 0)) || ((FIpAddress != null ? FIpAddress.Length : 0) > 0)) || ((FIpAddressBytes != null ? FIpAddressBytes.Length : 0) > 0)) || ((FRegisteredID != null ? FRegisteredID.Length : 0) > 0)));
		return result;
	}

	/// <summary>
	/// Copies the array, so later changes to the caller's buffer do not alter the stored ID.
	/// </summary>
	protected internal void SetRegisteredID(byte[] V) 
	{
		FRegisteredID = CloneArray(V);
	}

	/// <summary>
	/// This class is used to store ASN.1 GeneralName structure. For more information,
	/// see GeneralName structure in RFC 2459.
	/// </summary>
	public TElGeneralName() : base()
	{
		FDirectoryName = new TElRelativeDistinguishedName();
		FEdiPartyName = new TElEDIPartyName();
		FOtherName = new TElOtherName();
		FPermanentIdentifier = new TElPermanentIdentifier();
		SetLength(ref FIpAddressBytes, 0);
	}
	
	/// <summary>
	/// Used internally.
	/// </summary>
	public override void Destroy()
	{
		object Obj;

		Obj = FDirectoryName;
		FreeAndNil(ref Obj);
		FDirectoryName = (TElRelativeDistinguishedName)Obj;
		Obj = FEdiPartyName;
		FreeAndNil(ref Obj);
		FEdiPartyName = (TElEDIPartyName)Obj;
		Obj = FOtherName;
		FreeAndNil(ref Obj);
		FOtherName = (TElOtherName)Obj;
		Obj = FPermanentIdentifier;
		FreeAndNil(ref Obj);
		FPermanentIdentifier = (TElPermanentIdentifier)Obj;
		base.Destroy();
	}	

	/// <summary>
	/// Copies another general name record.
	/// </summary>
	/// <param name="Source">General name record to copy the data from.</param>
        /// <exception cref="SBX509.EElCertificateError">Source is not a TElGeneralName</exception>
	public void Assign(TElGeneralName Source) 
	{
		// The is-check is false for null, so a null Source raises EElCertificateError.
		if (!(Source is TElGeneralName))
			throw(new EElCertificateError("Invalid type cast"));

		FRFC822Name = Source.FRFC822Name;
		FDNSName = Source.FDNSName;
		// The directory name is copied into the object this name already owns rather than shared.
		// Byte arrays are cloned, while strings share their immutable instances.
		FDirectoryName.Assign(Source.FDirectoryName);
		FEdiPartyName.FNameAssigner = Source.FEdiPartyName.FNameAssigner;
		FEdiPartyName.FPartyName = Source.FEdiPartyName.FPartyName;
		FUniformResourceIdentifier = Source.FUniformResourceIdentifier;
		FIpAddress = Source.FIpAddress;
		FIpAddressBytes = CloneArray(Source.FIpAddressBytes);
		FRegisteredID = CloneArray(Source.FRegisteredID);
		FOtherName.FOID = CloneArray(Source.FOtherName.FOID);
		FOtherName.FValue = CloneArray(Source.FOtherName.FValue);
		FPermanentIdentifier.FPermanentIdentifier = CloneArray(Source.FPermanentIdentifier.FPermanentIdentifier);
		FPermanentIdentifier.FAssigner = CloneArray(Source.FPermanentIdentifier.FAssigner);
		FNameType = Source.FNameType;
	}

	/// <summary>
	/// Copies this general name record to another record.
	/// </summary>
	/// <param name="Dest">Target general name record.</param>
        /// <exception cref="SBX509.EElCertificateError">Dest is not a TElGeneralName</exception>
	public void AssignTo(TElGeneralName Dest) 
	{
		if (!(Dest is TElGeneralName))
			throw(new EElCertificateError("Invalid type cast"));
		
		Dest.Assign(this);
	}

	/// <summary>
	/// Loads general name record from special ASN.1 tag and returns true if succeeded.
	/// To successfully call this function, the structure of the element
	/// should conform to GeneralName structure defined in RFC 2459.
	/// </summary>
	/// <param name="Tag">ASN.1 tag to load the element from.</param>
	public bool LoadFromTag(TElASN1CustomTag Tag) 
	{
		int i;
		bool b;
		int Pos;
		byte[] Buf = null;
		bool result = true;
		
		// Starting from gnUnknown means a tag that fits no branch leaves the name untyped.
		FNameType = TSBGeneralName.gnUnknown;
		// A constructed [0] tag is an other name. It needs exactly two children, an OID and a
		// constructed [0] wrapper around the value; any other shape returns false.
		if (Tag.CheckType((byte)(((byte)SB_ASN1_CONTEXT_SPECIFIC) | ((byte)SB_ASN1_CONSTRUCTED) | (byte)0), true))
		{
			// parse other name
			if (
				 (((TElASN1ConstrainedTag)Tag).Count == 2) && 
				 ((TElASN1ConstrainedTag)Tag).GetField(0).CheckType((byte)SB_ASN1_OBJECT, false) &&
				 ((TElASN1ConstrainedTag)Tag).GetField(1).CheckType((byte)(((byte)SB_ASN1_CONTEXT_SPECIFIC) | ((byte)SB_ASN1_CONSTRUCTED)), true)
			   )
			{
				FOtherName.OID = ((TElASN1SimpleTag)((TElASN1ConstrainedTag)Tag).GetField(0)).Content;
				// The wrapper's header is switched off while serializing, so Value gets only the
				// bytes inside [0], and the caller's flag is then restored. SaveToTag wraps those
				// bytes in a new [0].
				b = ((TElASN1ConstrainedTag)Tag).GetField(1).WriteHeader;
				((TElASN1ConstrainedTag)Tag).GetField(1).WriteHeader = false;
				Pos = 0;
				((TElASN1ConstrainedTag)Tag).GetField(1).SaveToBuffer(ref Buf, ref Pos);
				SetLength(ref Buf, Pos);
				((TElASN1ConstrainedTag)Tag).GetField(1).SaveToBuffer(ref Buf, ref Pos);
				SetLength(ref Buf, Pos);
				((TElASN1ConstrainedTag)Tag).GetField(1).WriteHeader = b;
				FOtherName.Value = Buf;
				FNameType = TSBGeneralName.gnOtherName;
				ReleaseArray(ref Buf);
				// Runs after the type is set to gnOtherName, so a permanent identifier overrides
				// that type.
				TryKnownOtherNames();
			}
		   else
				result = false;
		}
		else
		{
			// checking for other general name types
			if (Tag.CheckType((byte)(((byte)SB_ASN1_CONTEXT_SPECIFIC) | 1), false))
			{
				FRFC822Name = StringOfBytes(((TElASN1SimpleTag)Tag).Content);
				FNameType = TSBGeneralName.gnRFC822Name;
			}
			else
				if (Tag.CheckType((byte)(((byte)SB_ASN1_CONTEXT_SPECIFIC) | 2), false))
				{
					FDNSName = StringOfBytes(((TElASN1SimpleTag)Tag).Content);
					FNameType = TSBGeneralName.gnDNSName;
				}
				else
					if (Tag.CheckType((byte)(((byte)SB_ASN1_CONTEXT_SPECIFIC) | ((byte)SB_ASN1_CONSTRUCTED) | 3), true))
					{
					}
					else
						if (Tag.CheckType((byte)(((byte)SB_ASN1_CONTEXT_SPECIFIC) | ((byte)SB_ASN1_CONSTRUCTED) | 4), true))
						{
							// NameType becomes gnDirectoryName whether or not the single inner
							// SEQUENCE is present. The RDN is loaded only when that SEQUENCE is
							// there.
							if ((((TElASN1ConstrainedTag)Tag).Count == 1) && (((TElASN1ConstrainedTag)Tag).GetField(0).CheckType((byte)SB_ASN1_SEQUENCE, true)))
								FDirectoryName.LoadFromTag((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Tag).GetField(0), true);
							FNameType = TSBGeneralName.gnDirectoryName;
						}
						else
							if (Tag.CheckType((byte)(((byte)SB_ASN1_CONTEXT_SPECIFIC) | ((byte)SB_ASN1_CONSTRUCTED) | 5), true))
							{
								// An EDI party holds an optional [0] name assigner and then an
								// optional [1] party name. A missing assigner becomes the empty
								// string, while a missing party name keeps its previous value.
								i = 0;
								if ((i < ((TElASN1ConstrainedTag)Tag).Count) && (((TElASN1ConstrainedTag)Tag).GetField(i).CheckType((byte)(((byte)SB_ASN1_CONTEXT_SPECIFIC) | 0), false)))
								{
									FEdiPartyName.NameAssigner = StringOfBytes(((TElASN1SimpleTag)((TElASN1ConstrainedTag)Tag).GetField(i)).Content);
									i ++;
								}
								else
									FEdiPartyName.NameAssigner = "";
								if ((i < ((TElASN1ConstrainedTag)Tag).Count) && (((TElASN1ConstrainedTag)Tag).GetField(i).CheckType((byte)(((byte)SB_ASN1_CONTEXT_SPECIFIC) | 1), false)))
								{
									FEdiPartyName.PartyName = StringOfBytes(((TElASN1SimpleTag)((TElASN1ConstrainedTag)Tag).GetField(i)).Content);									
								}
								FNameType = TSBGeneralName.gnEdiPartyName;
							}
							else
								if (Tag.CheckType((byte)(((byte)SB_ASN1_CONTEXT_SPECIFIC) | 6), false))
								{
									FUniformResourceIdentifier = StringOfBytes(((TElASN1SimpleTag)Tag).Content);
									FNameType = TSBGeneralName.gnUniformResourceIdentifier;
								}
								else
									if (Tag.CheckType((byte)(((byte)SB_ASN1_CONTEXT_SPECIFIC) | 7), false))
									{
										// Keeps both the formatted string and a copy of the raw
										// octets, so the exact bytes can be written back.
										FIpAddress = __Global.OctetsToIPAddress(((TElASN1SimpleTag)Tag).Content);
										FIpAddressBytes = CloneArray(((TElASN1SimpleTag)Tag).Content);
										FNameType = TSBGeneralName.gnIPAddress;
									}
									else
										if (Tag.CheckType((byte)(((byte)SB_ASN1_CONTEXT_SPECIFIC) | 8), false))
										{
											FRegisteredID = ((TElASN1SimpleTag)Tag).Content;
											FNameType = TSBGeneralName.gnRegisteredID;
										}
										else
											result = false;
		}
		return result;
	}
	
	/// <summary>
	/// Saves this X.509 name to an ASN.1 tag and returns true if succeeded.
	/// </summary>
	/// <param name="Tag">ASN.1 tag to save the data to.</param>
	public bool SaveToTag(TElASN1SimpleTag Tag) 
	{
		TElASN1SimpleTag STag;
		TElASN1ConstrainedTag CTag;
		int Pos;
		byte[] Buf = null;
		bool result = true;
		object CTagObject;
		
		// Must run before the branches below, since it turns a permanent identifier into an other
		// name that they can encode.
		SaveKnownOtherNames();
		if (FNameType == TSBGeneralName.gnRFC822Name)
		{
			Tag.Content = StrToUTF8(FRFC822Name);
			Tag.TagId = (byte)(((byte)SB_ASN1_CONTEXT_SPECIFIC) | 1);
		}
		else
			if (FNameType == TSBGeneralName.gnDNSName)
			{
				Tag.Content = StrToUTF8(FDNSName);
				Tag.TagId = (byte)(((byte)SB_ASN1_CONTEXT_SPECIFIC) | 2);
			}
			else
				if (FNameType == TSBGeneralName.gnDirectoryName)
				{
					// The RDN is saved into a temporary SEQUENCE with its header kept. The [4]
					// content therefore holds the whole SEQUENCE, as LoadFromTag expects.
					CTag = TElASN1ConstrainedTag.CreateInstance();
					try
					{
						FDirectoryName.SaveToTag(CTag);
						Pos = 0;
						CTag.WriteHeader = true;
						CTag.SaveToBuffer(ref Buf, ref Pos);
						SetLength(ref Buf, Pos);
						CTag.SaveToBuffer(ref Buf, ref Pos);
						SetLength(ref Buf, Pos);
						Tag.TagId = (byte)(((byte)SB_ASN1_CONTEXT_SPECIFIC) | ((byte)SB_ASN1_CONSTRUCTED) | 4);
						Tag.Content = CloneArray(Buf);
					}
					finally
					{
						CTagObject = CTag;
						FreeAndNil(ref CTagObject);
						CTag = (TElASN1ConstrainedTag)CTagObject;
					}
				}
				else
					if (FNameType == TSBGeneralName.gnEdiPartyName)
					{
						CTag = TElASN1ConstrainedTag.CreateInstance();
						try
						{
							// The assigner is optional and written only when non-empty, but the
							// [1] party name is always written.
							if ((FEdiPartyName.NameAssigner != null ? FEdiPartyName.NameAssigner.Length : 0) > 0)
							{
								STag = (TElASN1SimpleTag)CTag.GetField(CTag.AddField(false));
								STag.TagId = (byte)(((byte)SB_ASN1_CONTEXT_SPECIFIC) | 0);
								STag.Content = StrToUTF8(FEdiPartyName.NameAssigner);
							}
							STag = (TElASN1SimpleTag)CTag.GetField(CTag.AddField(false));
							STag.TagId = (byte)(((byte)SB_ASN1_CONTEXT_SPECIFIC) | 1);
							STag.Content = StrToUTF8(FEdiPartyName.PartyName);
							// With the header off, only the children become the content of the [5]
							// tag.
							CTag.WriteHeader = false;
							Pos = 0;
							CTag.SaveToBuffer(ref Buf, ref Pos);
							SetLength(ref Buf, Pos);
							CTag.SaveToBuffer(ref Buf, ref Pos);
							SetLength(ref Buf, Pos);
							Tag.TagId = (byte)(((byte)SB_ASN1_CONTEXT_SPECIFIC) | ((byte)SB_ASN1_CONSTRUCTED) | 5);
							Tag.Content = CloneArray(Buf);
						}
						finally
						{
							CTagObject = CTag;
							FreeAndNil(ref CTagObject);
							CTag = (TElASN1ConstrainedTag)CTagObject;
						}
					}
					else
						if (FNameType == TSBGeneralName.gnUniformResourceIdentifier)
						{
							Tag.Content = StrToUTF8(FUniformResourceIdentifier);						
							Tag.TagId = (byte)(((byte)SB_ASN1_CONTEXT_SPECIFIC) | 6);
						}
						else
							if (FNameType == TSBGeneralName.gnIPAddress)
							{
								// Raw octets win when present; otherwise the string is converted,
								// so a name loaded from a tag is written with its original bytes.
								if ((FIpAddressBytes != null ? FIpAddressBytes.Length : 0) > 0)
									Tag.Content = CloneArray(FIpAddressBytes);
								else
									Tag.Content = __Global.IPAddressToOctets(FIpAddress);
								Tag.TagId = (byte)(((byte)SB_ASN1_CONTEXT_SPECIFIC) | 7);
							}
							else
								if (FNameType == TSBGeneralName.gnRegisteredID)
								{
									Tag.Content = FRegisteredID;
									Tag.TagId = (byte)(((byte)SB_ASN1_CONTEXT_SPECIFIC) | 8);
								}
								else
									if (FNameType == TSBGeneralName.gnOtherName)
									{
										CTag = TElASN1ConstrainedTag.CreateInstance();
										try
										{
											// Mirrors the load path: the OID, then a constructed
											// [0] holding the stored value bytes, both placed
											// inside the [0] other-name tag.
											STag = (TElASN1SimpleTag)CTag.GetField(CTag.AddField(false));
											STag.TagId = (byte)SB_ASN1_OBJECT;
											STag.Content = FOtherName.FOID;
											STag = (TElASN1SimpleTag)CTag.GetField(CTag.AddField(false));
											STag.TagId = (byte)(((byte)SB_ASN1_CONTEXT_SPECIFIC) | ((byte)SB_ASN1_CONSTRUCTED));
											STag.Content = FOtherName.FValue;
											CTag.WriteHeader = false;
											Pos = 0;
											CTag.SaveToBuffer(ref Buf, ref Pos);
											SetLength(ref Buf, Pos);
											CTag.SaveToBuffer(ref Buf, ref Pos);
											SetLength(ref Buf, Pos);
											Tag.TagId = (byte)(((byte)SB_ASN1_CONTEXT_SPECIFIC) | ((byte)SB_ASN1_CONSTRUCTED) | 0);
											Tag.Content = CloneArray(Buf);
										}
										finally
										{
											CTagObject = CTag;
											FreeAndNil(ref CTagObject);
											CTag = (TElASN1ConstrainedTag)CTagObject;
										}
									}
									else
										result = false;
		ReleaseArray(ref Buf);
		return result;
	}

	/// <summary>
	/// RFC 822 address.
	/// </summary>
	public string RFC822Name
	{
		get
		{
			return FRFC822Name;
		}
		set
		{
			FRFC822Name = value;
		}
	}

	/// <summary>
	/// The DNS name.
	/// </summary>
	public string DNSName
	{
		get
		{
			return FDNSName;
		}
		set
		{
			FDNSName = value;
		}
	}
	
	/// <summary>
	/// The X.509 distinguished name.
	/// </summary>
	public TElRelativeDistinguishedName DirectoryName
	{
		get
		{
			return FDirectoryName;
		}
	}
	
	/// <summary>
	/// The EDIParty name.
	/// </summary>
	public TElEDIPartyName EdiPartyName
	{
		get
		{
			return FEdiPartyName;
		}
	}
	
	/// <summary>
	/// The uniform resource identifier as defined in RFC 2396.
	/// </summary>
	public string UniformResourceIdentifier
	{
		get
		{
			return FUniformResourceIdentifier;
		}
		set
		{
			FUniformResourceIdentifier = value;
		}
	}

	/// <summary>
	/// A string representation of the IP address.
	/// </summary>
	public string IpAddress
	{
		get
		{
			return FIpAddress;
		}
		// Changing only the string leaves FIpAddressBytes unchanged. Because SaveToTag prefers
		// those bytes, the new string is encoded only when the bytes are empty.
		set
		{
			FIpAddress = value;
		}
	}

	/// <summary>
	/// A byte representation of the IP address.
	/// </summary>
	public byte[] IpAddressBytes
	{
		get
		{
			return FIpAddressBytes;
		}
		set
		{
			FIpAddressBytes = value;
		}
	}

	/// <summary>
	/// Registered ID.
	/// </summary>
	public byte[] RegisteredID
	{
		get
		{
			return FRegisteredID;
		}
		set
		{
			SetRegisteredID(value);
		}
	}

	/// <summary>
	/// Other name.
	/// </summary>
	public TElOtherName OtherName
	{
		get
		{
			return FOtherName;
		}
	}

	/// <summary>
	/// Permanent identifier.
	/// </summary>
	public TElPermanentIdentifier PermanentIdentifier
	{
		get
		{
			return FPermanentIdentifier;
		}
	}

	/// <summary>
	/// The name type.
	/// </summary>
	public TSBGeneralName NameType
	{
		get
		{
			return FNameType;
		}
		// Selects which field group SaveToTag and Equals use. Setting it does not clear the other
		// groups.
		set
		{
			FNameType = value;
		}
	}

	/// <summary>
	/// True if all fields are empty, otherwise false.
	/// </summary>
	public bool IsEmpty
	{
		get
		{
			return GetIsEmpty();
		}
	}
}

/// <summary>
/// A single access description.
/// </summary>
public class TElAccessDescription : TSBDisposableBase
{
	/// <summary>
	/// Access method OID, copied on assignment.
	/// </summary>
	protected internal byte[] FAccessMethod;
	protected internal TElGeneralName FGeneralName;
	
	protected internal void SetAccessMethod(byte[] V) 
	{
		FAccessMethod = CloneArray(V);
	}

	/// <summary>
	/// The general name is owned: it is created here, freed in Destroy and exposed read-only as
	/// AccessLocation for in-place edits.
	/// </summary>
	public TElAccessDescription() : base()
	{
		FGeneralName = new TElGeneralName();
	}
			
	public override void Destroy()
	{
		object Obj;

		Obj = FGeneralName;
		FreeAndNil(ref Obj);
		FGeneralName = (TElGeneralName)Obj;
		base.Destroy();
	}

	/// <summary>
	/// Access method.
	/// </summary>
	public byte[] AccessMethod
	{
		get
		{
			return FAccessMethod;
		}
		set
		{
			SetAccessMethod(value);
		}
	}

	/// <summary>
	/// Access location.
	/// </summary>
	public TElGeneralName AccessLocation
	{
		get
		{
			return FGeneralName;
		}
	}
}
}
