/*
 * Decodes and holds the DER values of several X.509 certificate extensions, each class overriding
 * the TElCustomExtension hooks GetOID, SetValue and Clear. TElNetscapeString and its empty
 * subclasses share one parser that reads a single ASN.1 string, and they pick their OID by runtime
 * type. The subject directory attributes extension turns a SEQUENCE of OID/SET pairs into
 * TElPKCS7Attributes entries. The OCSP no-check extension accepts only an encoded NULL. The
 * qualified statements extension walks a SEQUENCE of statements, copying known ones into typed
 * fields and string lists and keeping unknown ones as TElQualifiedStatement objects that it owns
 * and frees.
 */
using System;
using System.Collections;

using SBASN1;
using SBASN1Tree;
using SBConstants;
using SBPKCS7Utils;
using SBStrUtils;
using SBStringList;
using SBUtils;

namespace SBX509Ext
{
/// <summary>
/// Base for extensions whose value is one ASN.1 string; the subclasses add no members and differ
/// only in the OID that GetOID picks for them.
/// </summary>
public class TElNetscapeString : TElCustomExtension
{
	/// <summary>
	/// Decoded text; emptied by Clear, and left as it was when SetValue gets a well-formed tree of
	/// the wrong shape.
	/// </summary>
	protected internal string FContent;

	protected internal override void Clear()
	{
		base.Clear();
		// SetLength to 0 empties the string rather than setting it to null.
		SBUtils.__Global.SetLength(ref FContent, 0);
	}

	protected internal override void SetValue(byte[] Value)
	{
		TElNetscapeString _this = this;
		// The tree is created here and freed in the finally block, whether parsing succeeds or an
		// error is raised.
		SBASN1Tree.TElASN1ConstrainedTag t = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
		try
		{
			// Only a buffer that fails to load as ASN.1 raises; a tree that loads but has another
			// shape is ignored without error.
			if (t.LoadFromBuffer(Value))
			{
				// Accepts exactly one primitive top-level tag of type IA5String (22),
				// PrintableString (19) or VisibleString (26): an IA5String holding "abc" sets
				// FContent to "abc", while a SEQUENCE or two strings leave it unchanged.
				if (t.Count == 1 && (!t.GetField(0).IsConstrained) && (t.GetField(0).TagId == 22 || 
					t.GetField(0).TagId == 19 || t.GetField(0).TagId == 26))
					FContent = SBASN1Tree.__Global.ASN1ReadString(((SBASN1Tree.TElASN1SimpleTag)(t.GetField(0))).Content, t.GetField(0).TagId);
			}
			else
				_this.RaiseInvalidExtensionError();
		}
		finally
		{
			// FreeAndNil takes a ref object, so the tree passes through an object variable and is
			// cast back afterwards.
			object tempObject = t;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			t = tempObject as SBASN1Tree.TElASN1ConstrainedTag;
		}
	}

	protected internal override byte[] GetOID()
	{
		byte[] result;
		// Dispatch on runtime type, one branch per subclass; a type not listed, including a plain
		// TElNetscapeString, gets an empty OID from EmptyArray.
		if (this is TElNetscapeBaseURL)
			result = __Global.SB_CERT_OID_NETSCAPE_BASE_URL;
		else if (this is TElNetscapeRevokeURL)
			result = __Global.SB_CERT_OID_NETSCAPE_REVOKE_URL;
		else if (this is TElNetscapeCARevokeURL)
			result = __Global.SB_CERT_OID_NETSCAPE_CA_REVOKE_URL;
		else if (this is TElNetscapeRenewalURL)
			result = __Global.SB_CERT_OID_NETSCAPE_RENEWAL_URL;
		else if (this is TElNetscapeCAPolicy)
			result = __Global.SB_CERT_OID_NETSCAPE_CA_POLICY;
		else if (this is TElNetscapeServerName)
			result = __Global.SB_CERT_OID_NETSCAPE_SERVER_NAME;
		else if (this is TElNetscapeComment)
			result = __Global.SB_CERT_OID_NETSCAPE_COMMENT;
		else if (this is TElCommonName)
			result = SBConstants.__Global.SB_CERT_OID_COMMON_NAME;
		else
			result = SBUtils.__Global.EmptyArray();
		return result;
	}

	/// <summary>
	/// Setting Content only replaces the stored text; nothing here parses or checks it.
	/// </summary>
	public string Content { get { return FContent; } set { FContent = value; } }
	 
}

public class TElNetscapeBaseURL : TElNetscapeString
{
}

public class TElNetscapeRevokeURL : TElNetscapeString
{
}

public class TElNetscapeCARevokeURL : TElNetscapeString
{
}

public class TElNetscapeRenewalURL : TElNetscapeString
{
}

public class TElNetscapeCAPolicy : TElNetscapeString
{
}

public class TElNetscapeServerName : TElNetscapeString
{
}

public class TElCommonName : TElNetscapeString
{
}

/// <summary>
/// Holds the attributes listed in the extension as entries of an OID plus encoded values; the
/// collection is created in the constructor and freed in Destroy.
/// </summary>
public class TElSubjectDirectoryAttributesExtension : TElCustomExtension
{
	private TElPKCS7Attributes FAttributes;

	protected internal override void Clear()
	{
		base.Clear();
		// Keeps the collection object and drops only its entries.
		FAttributes.Count = 0;
	}

	protected internal override byte[] GetOID()
	{
		byte[] result = __Global.SB_CERT_OID_SUBJECT_DIRECTORY_ATTRIBUTES;
		return result;
	}

	/// <summary>
	/// The value is ignored, so the OID stays the fixed one GetOID returns.
	/// </summary>
	protected internal override void SetOID(byte[] Value)
	{
	}

	protected internal override void SetValue(byte[] Value)
	{
		SBASN1Tree.TElASN1ConstrainedTag t = null;
		SBASN1Tree.TElASN1ConstrainedTag tc = null;
		SBASN1Tree.TElASN1ConstrainedTag ts2 = null;
		SBASN1Tree.TElASN1ConstrainedTag tv = null;
		int i = 0;
		int j = 0;
		int len = 0;
		byte[] content = null;
		
		// base.SetValue runs before parsing, and the attribute list is emptied before parsing so a
		// second call does not append to the first call's entries.
		base.SetValue(Value);
		FAttributes.Count = 0;
		try
		{
			t = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			// A buffer that fails to load, or whose top level is not a single constructed SEQUENCE
			// (48), leaves the list empty and raises no error.
			if (t.LoadFromBuffer(Value)) 
			{
				if (t.Count == 1 && t.GetField(0).CheckType(48, true)) 
				{
					ts2 = ((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0)));
					for (i = 0; i <= ts2.Count - 1; i++) 
					{
						// Elements that are not SEQUENCE { OID (6), SET (49) } are skipped; i
						// still advances past them.
						if (ts2.GetField(i).CheckType(48, true)) 
						{
							tc = ((SBASN1Tree.TElASN1ConstrainedTag)(ts2.GetField(i)));
							if ((tc.Count == 2) && (tc.GetField(0).CheckType(6, false)) && (tc.GetField(1).CheckType(49, true))) 
							{
								// Grows the collection by one and stores the raw OID content bytes
								// as the new attribute's type.
								FAttributes.Count = FAttributes.Count + 1;
								FAttributes[FAttributes.Count - 1] = ((SBASN1Tree.TElASN1SimpleTag)(tc.GetField(0))).Content;
								tv = ((SBASN1Tree.TElASN1ConstrainedTag)(tc.GetField(1)));
								for (j = 0; j <= tv.Count - 1; j++) 
								{
									// len is reset for each member so the previous member's length
									// is not reused; content is sized to the length the first
									// SaveToBuffer reports and the second call saves into it, so
									// the stored value is the member's whole encoding, header
									// included.
									len = 0;
									tv.GetField(j).SaveToBuffer(ref content, ref len);
									SBUtils.__Global.SetLength(ref content, len);
									tv.GetField(j).SaveToBuffer(ref content, ref len);
									SBUtils.__Global.SetLength(ref content, len);
									// Values are added to the attribute just stored, at
									// FAttributes.Count - 1, not at index i, because skipped
									// elements still advance i.
									FAttributes.get_Values(FAttributes.Count - 1).Add(content);
								}
							}
						}					
					}
				}
			}			
		}
		finally
		{
			object tempObject = t;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			t = tempObject as SBASN1Tree.TElASN1ConstrainedTag;
		}
	}

	public TElSubjectDirectoryAttributesExtension() 
	{
		// The collection is owned by this extension.
		FAttributes = new TElPKCS7Attributes();
	}

	public override void Destroy()
	{
		// The collection is freed before base.Destroy runs.
		object tempObject = FAttributes;
		SBUtils.__Global.FreeAndNil(ref tempObject);
		FAttributes = tempObject as TElPKCS7Attributes;
		base.Destroy();
	}

	public TElPKCS7Attributes Attributes { get { return FAttributes; } }
}

public class TElOCSPNoCheckExtension : TElCustomExtension
{
	/// <summary>
	/// Encoded NULL built once in the constructor and compared against each incoming value.
	/// </summary>
	protected internal byte[] FNull;

	protected internal override void Clear()
	{
		base.Clear();
	}

	protected internal override void SetValue(byte[] Value)
	{
		TElOCSPNoCheckExtension _this = this;
		// The check runs after base.SetValue; any difference from FNull, in bytes or in length,
		// raises the invalid-extension error.
		base.SetValue(Value);
		if (SBUtils.__Global.CompareArrays(Value, FNull) != 0)
			_this.RaiseInvalidExtensionError();
	}

	protected internal override byte[] GetOID()
	{
		byte[] result = __Global.SB_CERT_OID_OCSP_NO_CHECK;
		return result;
	}

	public TElOCSPNoCheckExtension()
	{
		FNull = SBASN1.__Global.WriteNULL();
	}

	public override void Destroy()
	{
		// The encoded NULL built in the constructor is released before base.Destroy.
		SBUtils.__Global.ReleaseArray(ref FNull);
		base.Destroy();
	}
}
	 
/// <summary>
/// Known statements map to the EuQc and TrQc fields and lists below; every other statement is kept
/// in FList. SetValue fills both.
/// </summary>
public class TElQualifiedStatementsExtension : TElCustomExtension
{
	/// <summary>
	/// Unknown statements; each path that removes one (ClearList, SetOtherCount, RemoveOther) also
	/// frees it.
	/// </summary>
	protected internal SBLists.ArrayList FList;
	protected internal bool FEuQcCompliance;
	protected internal string FEuQcLimitValueCurrency;
	protected internal int FEuQcLimitValueAmount;
	protected internal int FEuQcLimitValueExponent;
	protected internal int FEuQcRetentionPeriod;
	protected internal bool FEuQcSSCD;
	protected internal SBStringList.TElStringList FEuQcPdsLocations;
	protected internal SBStringList.TElStringList FEuQcCertTypes;
	protected internal SBStringList.TElStringList FEuQcLegislations;
	protected internal string FTrQcConformity;

	protected internal void ClearList()
	{
		// Removes from the front and frees each statement in turn until the list is empty.
		while (FList.Count > 0)
		{
			TElQualifiedStatement obj = (TElQualifiedStatement)FList[0];
			FList.RemoveAt(0);
			object tempObject = obj;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			obj = tempObject as TElQualifiedStatement;
		}
	}

	protected internal override void Clear()
	{
		TElQualifiedStatementsExtension _this = this;
		FEuQcCompliance = false;
		FEuQcLimitValueCurrency = "";
		FEuQcLimitValueAmount = 0;
		FEuQcLimitValueExponent = 0;
		FEuQcRetentionPeriod = 0;
		FEuQcSSCD = false;
		FEuQcPdsLocations.Clear();
		FEuQcCertTypes.Clear();
		FEuQcLegislations.Clear();
		FTrQcConformity = "";
		_this.ClearList();
	}

	protected internal int GetOtherCount()
	{
		int result = FList.Count;
		return result;
	}

	protected internal void SetOtherCount(int Value)
	{
		// Shrinking removes and frees from the end, so lower statements keep their index; growing
		// appends new default statements. From 3 to 1 frees the items at 2 and then 1; from 1 to 3
		// adds two statements with TagId 6 and no id or info.
		if (Value < FList.Count)
		{
			while (FList.Count > Value)
			{
				TElQualifiedStatement obj = (TElQualifiedStatement)FList[FList.Count - 1];
				FList.RemoveAt(FList.Count - 1);
				object tempObject = obj;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				obj = tempObject as TElQualifiedStatement;
			}
		}
		else
		{
			while (FList.Count < Value)
				FList.Add(new TElQualifiedStatement());
		}
	}

	protected internal override byte[] GetOID()
	{
		byte[] result = __Global.SB_CERT_OID_QUALIFIED_STATEMENTS;
		return result;
	}

	/// <summary>
	/// The value is ignored, so the OID stays the fixed one GetOID returns.
	/// </summary>
	protected internal override void SetOID(byte[] Value)
	{
	}

	protected internal override void SetValue(byte[] Value)
	{
		TElQualifiedStatementsExtension _this = this;
		SBASN1Tree.TElASN1ConstrainedTag t = null;
		SBASN1Tree.TElASN1ConstrainedTag tctag = null;
		int i = 0, j = 0;
		TElQualifiedStatement otherq = null;
		byte[] tmpContent = null;
		
		// Fields are only overwritten for statements found in Value; statements absent from Value
		// leave their fields as they were, since nothing here resets them.
		base.SetValue(Value);
		try
		{
			t = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			// Here a load failure, a top level other than one SEQUENCE, or any statement that is
			// not a SEQUENCE raises the invalid-extension error.
			if (t.LoadFromBuffer(Value)) 
			{
				if (t.Count == 1 && t.GetField(0).CheckType(48, true)) 
				{
					for (i = 0; i <= ((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).Count - 1; i++) 
					{
						if (((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i).CheckType(48, true)) 
						{

							// A statement that is empty or whose first element is not an OID is
							// skipped without error.
							if (((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).Count >= 1 && 
								((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).GetField(0).CheckType(6, false))
							{
								// Compliance and SSCD carry no info; the presence of the statement
								// alone sets the flag to true.
								if (SBUtils.__Global.CompareContent(((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).GetField(0))).Content, __Global.SB_CERT_OID_QS_COMPLIANCE))
									FEuQcCompliance = true;
								else if (SBUtils.__Global.CompareContent(((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).GetField(0))).Content, __Global.SB_CERT_OID_QS_LIMITVALUE)) 
								{
									// Limit value needs SEQUENCE { currency, amount, exponent },
									// currency as PrintableString (19) or INTEGER (2) and the
									// other two as INTEGER: ("EUR", 100, 3) sets currency "EUR",
									// amount 100 and exponent 3.
									if ((((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).Count > 1) && (((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).GetField(1).CheckType(48, true))) 
									{
										tctag = ((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).GetField(1)));
										if ((tctag.Count == 3) && (tctag.GetField(0).TagId == 19 || tctag.GetField(0).TagId == 2) && (tctag.GetField(1).CheckType(2, false)) && (tctag.GetField(2).CheckType(2, false))) 
										{
											// A numeric currency is stored as its decimal text, so
											// INTEGER 978 becomes "978".
											if (tctag.GetField(0).TagId == 19) 
												FEuQcLimitValueCurrency = SBASN1Tree.__Global.ASN1ReadString(((SBASN1Tree.TElASN1SimpleTag)(tctag.GetField(0))).Content, tctag.GetField(0).TagId);
											else 
												FEuQcLimitValueCurrency = SBStrUtils.__Global.IntToStr(SBASN1Tree.__Global.ASN1ReadInteger(((SBASN1Tree.TElASN1CustomTag)(tctag.GetField(0)))));
											FEuQcLimitValueAmount = SBASN1Tree.__Global.ASN1ReadInteger(((SBASN1Tree.TElASN1CustomTag)(tctag.GetField(1))));
											FEuQcLimitValueExponent = SBASN1Tree.__Global.ASN1ReadInteger(((SBASN1Tree.TElASN1CustomTag)(tctag.GetField(2))));
										} 
										else 
											_this.RaiseInvalidExtensionError();
									} 
									else 
										_this.RaiseInvalidExtensionError();
								} 
								else if (SBUtils.__Global.CompareContent(((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).GetField(0))).Content, __Global.SB_CERT_OID_QS_RETENTIONPERIOD)) 
								{
									// Retention period needs an INTEGER as the statement's second
									// element; otherwise the invalid-extension error is raised.
									if ((((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).Count > 1) && (((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).GetField(1).CheckType(2, false))) 
										FEuQcRetentionPeriod = SBASN1Tree.__Global.ASN1ReadInteger(((SBASN1Tree.TElASN1CustomTag)(((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).GetField(1))));
									else 
										_this.RaiseInvalidExtensionError();
								} 
								else if (SBUtils.__Global.CompareContent(((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).GetField(0))).Content, __Global.SB_CERT_OID_QS_SSCD))
									FEuQcSSCD = true;
								else if (SBUtils.__Global.CompareContent(((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).GetField(0))).Content, __Global.SB_CERT_OID_QS_PDS)) 
								{
									// PDS info must be a SEQUENCE whose members are each
									// SEQUENCEs.
									if ((((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).Count > 1) && (((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).GetField(1).CheckType(48, true))) 
									{
										tctag = ((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).GetField(1)));
										for (j = 0; j <= tctag.Count - 1; j++) 
										{
											// A member that is not a SEQUENCE raises, but a
											// SEQUENCE member without an IA5String and then a
											// PrintableString in its first two places is skipped.
											if (((SBASN1Tree.TElASN1CustomTag)(tctag.GetField(j))).CheckType(48, true)) 
											{
												// Stored as "language=location" with the second
												// element first: (IA5String "pds", PrintableString
												// "en") becomes "en=pds".
												if ((((SBASN1Tree.TElASN1ConstrainedTag)(tctag.GetField(j))).Count >= 2) && (((SBASN1Tree.TElASN1ConstrainedTag)(tctag.GetField(j))).GetField(0).CheckType(22, false)) && (((SBASN1Tree.TElASN1ConstrainedTag)(tctag.GetField(j))).GetField(1).CheckType(19, false)))
													FEuQcPdsLocations.Add(string.Concat(SBASN1Tree.__Global.ASN1ReadString(((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(tctag.GetField(j))).GetField(1))).Content, ((SBASN1Tree.TElASN1ConstrainedTag)(tctag.GetField(j))).GetField(1).TagId), "=", SBASN1Tree.__Global.ASN1ReadString(((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(tctag.GetField(j))).GetField(0))).Content, ((SBASN1Tree.TElASN1ConstrainedTag)(tctag.GetField(j))).GetField(0).TagId)));
											} 
											else 
												_this.RaiseInvalidExtensionError();
										}
									} 
									else 
										_this.RaiseInvalidExtensionError();
								}
								else if (SBUtils.__Global.CompareContent(((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).GetField(0))).Content, __Global.SB_CERT_OID_QS_TYPE)) 
								{
									if ((((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).Count > 1) && (((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).GetField(1).CheckType(48, true))) 
									{
										tctag = ((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).GetField(1)));
										for (j = 0; j <= tctag.Count - 1; j++) 
										{
											// Each OID member is stored as text converted by
											// OIDToStr; members of other types are skipped.
											if (tctag.GetField(j).CheckType(6, false)) 
												FEuQcCertTypes.Add(SBStrUtils.__Global.OIDToStr(((SBASN1Tree.TElASN1SimpleTag)(tctag.GetField(j))).Content));
										}
									} 
									else 
										_this.RaiseInvalidExtensionError();
								}
								else if (SBUtils.__Global.CompareContent(((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).GetField(0))).Content, __Global.SB_CERT_OID_QS_LEGISLATION)) 
								{
									if ((((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).Count > 1) && (((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).GetField(1).CheckType(48, true))) 
									{
										tctag = ((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).GetField(1)));
										for (j = 0; j <= tctag.Count - 1; j++) 
										{
											// Only PrintableString members are kept; members of
											// other types are skipped without error.
											if (tctag.GetField(j).CheckType(19, false)) 
												FEuQcLegislations.Add(SBASN1Tree.__Global.ASN1ReadString(((SBASN1Tree.TElASN1SimpleTag)(tctag.GetField(j))).Content, tctag.GetField(j).TagId));
										}
									} 
									else 
										_this.RaiseInvalidExtensionError();
								}
								else if (SBUtils.__Global.CompareContent(((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).GetField(0))).Content, __Global.SB_CERT_OID_QS_TR_CONFORMITY)) 
								{
									// Conformity needs a UTF8String (12) second element, decoded
									// to text with UTF8ToStr.
									if ((((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).Count > 1) && (((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).GetField(1).CheckType(12, false)))
										FTrQcConformity = SBStrUtils.__Global.UTF8ToStr(((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).GetField(1))).Content);
									else 
										_this.RaiseInvalidExtensionError();
								} 
								else 
								{
									// Any other OID is kept as a TElQualifiedStatement holding the
									// id bytes and, when present, the encoded second element and
									// its tag id.
									otherq = new TElQualifiedStatement();
									otherq.FStatementId = ((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).GetField(0))).Content;
									if (((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).Count > 1) 
									{
										// j is reused as the length for the same size-then-save
										// pair of SaveToBuffer calls; without a second element
										// StatementInfo stays null and TagId keeps the
										// constructor's 6.
										j = 0;
										((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).GetField(1).SaveToBuffer(ref tmpContent, ref j);
										SBUtils.__Global.SetLength(ref tmpContent, j);
										((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).GetField(1).SaveToBuffer(ref tmpContent, 0, ref j);
										SBUtils.__Global.SetLength(ref tmpContent, j);
										otherq.StatementInfo = tmpContent;
										otherq.TagId = ((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(t.GetField(0))).GetField(i))).GetField(1).TagId;
									}
									
									// From here the statement belongs to FList.
									FList.Add(otherq);
								}
							}
						}
						else 
							_this.RaiseInvalidExtensionError();
					}
				} 
				else 
					_this.RaiseInvalidExtensionError();
			} 
			else 
				_this.RaiseInvalidExtensionError();
		}
		finally
		{
			object tempObject = t;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			t = tempObject as SBASN1Tree.TElASN1ConstrainedTag;
		}
	}

	/// <summary>
	/// Index is passed straight to FList with no check here.
	/// </summary>
	public TElQualifiedStatement GetOtherQualifiedStatements(int Index)
	{
		TElQualifiedStatement result = (TElQualifiedStatement)FList[Index];
		return result;
	}

	public TElQualifiedStatementsExtension()
	{
		FEuQcCompliance = false;
		FEuQcLimitValueCurrency = "";
		FEuQcLimitValueAmount = 0;
		FEuQcLimitValueExponent = 0;
		FEuQcRetentionPeriod = 0;
		FEuQcSSCD = false;
		FEuQcPdsLocations = new SBStringList.TElStringList();
		FEuQcCertTypes = new SBStringList.TElStringList();
		FEuQcLegislations = new SBStringList.TElStringList();
		FTrQcConformity = "";
		FList = new SBLists.ArrayList();
	}

	public override void Destroy()
	{
		TElQualifiedStatementsExtension _this = this;

		// ClearList runs first so each statement is freed while the list still holds it, then the
		// list and the three string lists are freed before base.Destroy.
		_this.ClearList();
		object tempObject = FList;
		SBUtils.__Global.FreeAndNil(ref tempObject);
		FList = tempObject as SBLists.ArrayList;
		tempObject = FEuQcPdsLocations;
		SBUtils.__Global.FreeAndNil(ref tempObject);
		FEuQcPdsLocations = tempObject as TElStringList;
		tempObject = FEuQcCertTypes;
		SBUtils.__Global.FreeAndNil(ref tempObject);
		FEuQcCertTypes = tempObject as TElStringList;
		tempObject = FEuQcLegislations;
		SBUtils.__Global.FreeAndNil(ref tempObject);
		FEuQcLegislations = tempObject as TElStringList;
		base.Destroy();
	}

	public bool EuQcCompliance { get { return FEuQcCompliance; } set { FEuQcCompliance = value; } }

	public string EuQcLimitValueCurrency  { get { return FEuQcLimitValueCurrency; } set { FEuQcLimitValueCurrency = value; } }

	public int EuQcLimitValueAmount  { get { return FEuQcLimitValueAmount; } set { FEuQcLimitValueAmount = value; } }

	public int EuQcLimitValueExponent  { get { return FEuQcLimitValueExponent; } set { FEuQcLimitValueExponent = value; } }

	public int EuQcRetentionPeriod  { get { return FEuQcRetentionPeriod; } set { FEuQcRetentionPeriod = value; } }

	public bool EuQcSSCD { get { return FEuQcSSCD; } set { FEuQcSSCD = value; } }

	public SBStringList.TElStringList EuQcPdsLocations { get { return FEuQcPdsLocations; } }

	public SBStringList.TElStringList EuQcCertTypes { get { return FEuQcCertTypes; } }

	public SBStringList.TElStringList EuQcLegislations { get { return FEuQcLegislations; } }

	public string TrQcConformity { get { return FTrQcConformity; } set { FTrQcConformity = value; } }

	/// <summary>
	/// Frees the removed statement; later items shift down one index.
	/// </summary>
	public void RemoveOther(int Index)
	{
		TElQualifiedStatement obj = (TElQualifiedStatement)FList[Index];
		FList.RemoveAt(Index);
		object tempObject = obj;
		SBUtils.__Global.FreeAndNil(ref tempObject);
		obj = tempObject as TElQualifiedStatement;
	}

	/// <summary>
	/// Read-only indexer named OtherQualifiedStatements; adding statements goes through OtherCount.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("OtherQualifiedStatements")]
	public TElQualifiedStatement this[int Index] { get { TElQualifiedStatementsExtension _this = this; return _this.GetOtherQualifiedStatements(Index); } }

	/// <summary>
	/// Setting OtherCount resizes the list through SetOtherCount, creating or freeing statements.
	/// </summary>
	public int OtherCount { get { TElQualifiedStatementsExtension _this = this; return _this.GetOtherCount(); } set { TElQualifiedStatementsExtension _this = this; _this.SetOtherCount(value); } }
}

/// <summary>
/// An unrecognised qualified statement: its OID content bytes, its optional encoded info and the
/// tag id of that info.
/// </summary>
public class TElQualifiedStatement : SBBaseClasses.TSBDisposableBase
{
	protected internal byte[] FStatementId;
	protected internal byte[] FStatementInfo;
	/// <summary>
	/// Tag id of the info element; 6 until set.
	/// </summary>
	protected internal byte FTagId;

	protected internal void SetStatementId(byte[] V)
	{
		FStatementId = SBUtils.__Global.CloneArray(V);
	}

	protected internal void SetStatementInfo(byte[] V)
	{
		FStatementInfo = SBUtils.__Global.CloneArray(V);
	}

	public TElQualifiedStatement()
	{
		// A statement built here or read without info reports TagId 6.
		FTagId = 6;
	}

	public override void Destroy()
	{
		base.Destroy();
	}

	public byte[] StatementId { get { return FStatementId; } set { TElQualifiedStatement _this = this; _this.SetStatementId(value); } }

	public byte[] StatementInfo { get { return FStatementInfo; } set { TElQualifiedStatement _this = this; _this.SetStatementInfo(value); } }

	public byte TagId { get { return FTagId; } set { FTagId = value; } }
}
}
