/*
 * Reads and writes the ASN.1 parts of an attribute certificate: typed attribute values, targets,
 * security categories and extensions. The list-based attribute classes keep each value twice: as
 * raw encodings in the inherited FValues list and as decoded objects in their own list. The two
 * stay index-aligned because loading, adding and removing touch both at the same position.
 * LoadFromTag lets the base class fill FValues first and then decodes each entry, so the base call
 * must come before the loop. Containers own the objects they hold and free them in Destroy, and
 * TElACExtension.CreateInstance maps an extension OID to the matching subclass.
 */
using System;
using SBASN1Tree;
using SBConstants;
using SBLists;
using SBUtils;
using SBX509Ext;
using SBBaseClasses;
using SBX509;
namespace SBAttrCert
{
	/// <summary>
	/// Attribute whose values are service authentication info structures; position i in FAuthInfos
	/// corresponds to FValues entry i.
	/// </summary>
	public class TElACSvceAuthInfoBasedAttribute : TElACAttribute 
	{
		/// <summary>
		/// Decoded TElACSvceAuthInfo objects, owned by this attribute and freed in Destroy.
		/// </summary>
		protected internal ArrayList FAuthInfos;


	
		/// <summary>
		/// Out-of-range indexes, negatives included, give null rather than an exception, and the
		/// indexer relies on this; an element of another type also yields null through the as cast.
		/// </summary>
		protected internal TElACSvceAuthInfo GetAuthInfo(int Index)
		{
			if ((Index >= 0) && (Index < FAuthInfos.Count))
			{
				return FAuthInfos[Index] as TElACSvceAuthInfo;
			}
			return null;
		}
	
		protected internal int GetAuthInfoCount()
		{
			return FAuthInfos.Count;
		}


		public TElACSvceAuthInfoBasedAttribute() : base()
		{
			FAuthInfos = new ArrayList();
			return;
		}

		/// <summary>
		/// Frees every held item before the list itself, then lets the base class release its own
		/// state.
		/// </summary>
		public override void Destroy()
		{
			int i;
			for (i = 0; i <= FAuthInfos.Count - 1; i++)
			{
				((TElACSvceAuthInfo)FAuthInfos[i]).Free();
			}
			object list = FAuthInfos;
			SBUtils.__Global.FreeAndNil(ref list);
			FAuthInfos = (ArrayList)list;
			base.Destroy();
		}

		/// <summary>
		/// Decodes each stored encoding into a TElACSvceAuthInfo and appends it, so a load that
		/// finds three values grows FAuthInfos by three entries.
		/// </summary>
		public override void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			base.LoadFromTag(Tag);
			for (int i = 0; i <= FValues.Count - 1; i++)
			{
				TElASN1ConstrainedTag tmpTag = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					byte[] value_ = FValues[i];
					// A null entry is passed with length 0 and so fails like undecodable bytes; an
					// encoding that parses but holds no element is rejected too.
					if (!tmpTag.LoadFromBuffer(value_, 0, (value_ != null) ? value_.Length : 0) || (tmpTag.Count == 0))
					{
						throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
					}
					// Only the first top-level element of each encoding is used.
					TElASN1ConstrainedTag valueTag = (TElASN1ConstrainedTag)tmpTag.GetField(0);
					TElACSvceAuthInfo authInfo = new TElACSvceAuthInfo();
					try
					{
						// The object is added only after it loads, so a failing item never reaches
						// the list, while items decoded before it stay in FAuthInfos.
						authInfo.LoadFromTag(valueTag);
						FAuthInfos.Add(authInfo);
					}
					catch (Exception)
					{
						object failed = authInfo;
						SBUtils.__Global.FreeAndNil(ref failed);
						throw;
					}
				}
				finally
				{
					object tmp = tmpTag;
					SBUtils.__Global.FreeAndNil(ref tmp);
				}
			}
		}

		/// <summary>
		/// No re-encoding happens here: FValues holds the bytes captured when each item was added
		/// or loaded, so changes made to an item object afterwards do not reach the written output.
		/// </summary>
		public override void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			base.SaveToTag(Tag);
		}

		/// <summary>
		/// Encodes Value into FValues and then appends the object, returning its index in
		/// FAuthInfos. Because encoding comes first, a failure in SaveToTag leaves both lists
		/// unchanged, and the attribute takes Value over for freeing only once it is appended.
		/// </summary>
		public int AddAuthInfo(TElACSvceAuthInfo Value)
		{
			byte[] value_ = null;
			TElASN1ConstrainedTag tmpTag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Value.SaveToTag(tmpTag);
				int l = 0;
				// The buffer is sized in two passes: the first call starts from an empty buffer
				// and leaves the needed length in l, the array is grown to l, and the second call
				// fills it; the last SetLength keeps the length that second call reports.
				tmpTag.SaveToBuffer(ref value_, 0, ref l);
				SBUtils.__Global.SetLength(ref value_, l);
				tmpTag.SaveToBuffer(ref value_, 0, ref l);
				SBUtils.__Global.SetLength(ref value_, l);
				FValues.Add(value_);
			}
			finally
			{
				object tmp = tmpTag;
				SBUtils.__Global.FreeAndNil(ref tmp);
			}
			return FAuthInfos.Add(Value);
		}

		public void RemoveAuthInfo(int Index)
		{
			// Invalid indexes are ignored; a valid one is removed from both lists so the alignment
			// with FValues holds.
			if ((Index >= 0) && (Index < FAuthInfos.Count))
			{
				FAuthInfos.RemoveAt(Index);
				FValues.Delete(Index);
			}
		}

		[System.Runtime.CompilerServices.IndexerName("AuthInfos")]
		public TElACSvceAuthInfo this[int Index] => GetAuthInfo(Index);

		public int AuthInfoCount => GetAuthInfoCount();
	}

	/// <summary>
	/// Access identity attribute: the constructor only sets the type OID, and decoding and encoding
	/// come from the service-auth-info base class.
	/// </summary>
	public class TElACAccessIndentityAttribute : TElACSvceAuthInfoBasedAttribute 
	{
		public TElACAccessIndentityAttribute() : base()
		{
			FType = (byte[])__Global.SB_OID_AC_ACCESS_IDENTITY;
		}
	}

	/// <summary>
	/// Charging identity attribute: the IETF attribute syntax base does the work, and the
	/// constructor only fixes the type OID.
	/// </summary>
	public class TElACChargingIdentityAttribute : TElACIetfAttrSyntaxBasedAttribute 
	{
		public TElACChargingIdentityAttribute() : base()
		{
			FType = (byte[])__Global.SB_OID_AC_CHARGING_IDENTITY;
		}
	}

	/// <summary>
	/// Attribute carrying a single TElACIetfAttrSyntax value, created with the attribute and owned
	/// by it.
	/// </summary>
	public class TElACIetfAttrSyntaxBasedAttribute : TElACAttribute 
	{
		protected internal TElACIetfAttrSyntax FValue;
		public TElACIetfAttrSyntaxBasedAttribute() : base()
		{
			FValue = new TElACIetfAttrSyntax();
		}

		public override void Destroy()
		{
			object value = FValue;
			SBUtils.__Global.FreeAndNil(ref value);
			FValue = (TElACIetfAttrSyntax)value;
			base.Destroy();
		}

		public override void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			base.LoadFromTag(Tag);
			// More than one value is a format error; the single value is decoded into the existing
			// FValue object rather than a new one.
			if (FValues.Count > 1)
			{
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			}
			TElASN1ConstrainedTag tmpTag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				TElASN1ConstrainedTag valueTag;
				// Only the first element of this encoding is passed to FValue.
				byte[] value_ = FValues[0];
				if (!tmpTag.LoadFromBuffer(value_, 0, (value_ != null) ? ((Array)value_).Length : 0) || (tmpTag.Count == 0))
				{
					throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
				}
				valueTag = (TElASN1ConstrainedTag)tmpTag.GetField(0);
				FValue.LoadFromTag(valueTag);
			}
			finally
			{
				object tmp = tmpTag;
				SBUtils.__Global.FreeAndNil(ref tmp);

			}

		}

		/// <summary>
		/// The value is encoded into FValues, replacing any earlier value, before the base class
		/// writes, because the base class serialises FValues.
		/// </summary>
		public override void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			TElASN1ConstrainedTag tmpTag;
			byte[] value_ = null;
			tmpTag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				FValue.SaveToTag(tmpTag);
				// Deletes from the front until empty, so whatever FValues held, it ends with
				// exactly the one fresh encoding.
				while (FValues.Count > 0)
				{
					FValues.Delete(0);
				}
				int l = 0;
				tmpTag.SaveToBuffer(ref value_, 0, ref l);
				SBUtils.__Global.SetLength(ref value_, l);
				tmpTag.SaveToBuffer(ref value_, 0, ref l);
				SBUtils.__Global.SetLength(ref value_, l);
				FValues.Add(value_);
			}
			finally
			{
				object tmp = tmpTag;
				SBUtils.__Global.FreeAndNil(ref tmp);
			}
			base.SaveToTag(Tag);
		}

		/// <summary>
		/// The getter returns the owned object itself, so callers edit the value in place and those
		/// edits are encoded on the next SaveToTag.
		/// </summary>
		public TElACIetfAttrSyntax Value => FValue;
	}

	/// <summary>
	/// Group attribute: sets the type OID only; the value is a TElACIetfAttrSyntax.
	/// </summary>
	public class TElACGroupAttribute : TElACIetfAttrSyntaxBasedAttribute 
	{
		public TElACGroupAttribute() : base()
		{
			FType = (byte[])__Global.SB_OID_AC_GROUP;
		}
	}

	/// <summary>
	/// Role attribute: TElACRoleSyntax objects in FRoles kept index-aligned with FValues, with the
	/// role OID set by the constructor.
	/// </summary>
	public class TElACRoleAttribute : TElACAttribute 
	{
		protected internal SBLists.ArrayList FRoles;


	
		protected internal TElACRoleSyntax GetRole(int Index)
		{
			if ((Index >= 0) && (Index < FRoles.Count))
			{
				return FRoles[Index] as TElACRoleSyntax;
			}
			return null;
		}
	
		protected internal int GetRoleCount()
		{
			return FRoles.Count;
		}


		public TElACRoleAttribute() : base()
		{
			FRoles = new SBLists.ArrayList();
			FType = (byte[])__Global.SB_OID_AC_AT_ROLE;
		}

		public override void Destroy()
		{
			int i;
			for (i = 0; i <= FRoles.Count - 1; i++)
			{
				((TElACRoleSyntax)FRoles[i]).Free();
			}
			object list = FRoles;
			SBUtils.__Global.FreeAndNil(ref list);
			FRoles = (SBLists.ArrayList)list;
			base.Destroy();
		}

		/// <summary>
		/// Base fills FValues, then the first element of each entry becomes a TElACRoleSyntax
		/// appended to FRoles; a role that fails to load is freed before the exception moves on.
		/// </summary>
		public override void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			base.LoadFromTag(Tag);
			for (int i = 0; i <= FValues.Count - 1; i++)
			{
				TElASN1ConstrainedTag tmpTag = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					byte[] value_ = FValues[i];
					if (!tmpTag.LoadFromBuffer(value_, 0, (value_ != null) ? value_.Length : 0) || (tmpTag.Count == 0))
					{
						throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
					}
					TElASN1ConstrainedTag valueTag = (TElASN1ConstrainedTag)tmpTag.GetField(0);
					TElACRoleSyntax role = new TElACRoleSyntax();
					try
					{
						role.LoadFromTag(valueTag);
						FRoles.Add(role);
					}
					catch (Exception)
					{
						object failed = role;
						SBUtils.__Global.FreeAndNil(ref failed);
						throw;
					}
				}
				finally
				{
					object tmp = tmpTag;
					SBUtils.__Global.FreeAndNil(ref tmp);
				}
			}
		}

		/// <summary>
		/// Roles are not re-encoded here; only what AddRole or LoadFromTag placed in FValues can
		/// reach the output.
		/// </summary>
		public override void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			base.SaveToTag(Tag);
		}

		/// <summary>
		/// Encodes before appending, as AddAuthInfo does, and returns the role's index in FRoles.
		/// </summary>
		public int AddRole(TElACRoleSyntax Value)
		{
			byte[] value_ = null;
			TElASN1ConstrainedTag tmpTag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Value.SaveToTag(tmpTag);
				int l = 0;
				tmpTag.SaveToBuffer(ref value_, 0, ref l);
				SBUtils.__Global.SetLength(ref value_, l);
				tmpTag.SaveToBuffer(ref value_, 0, ref l);
				SBUtils.__Global.SetLength(ref value_, l);
				FValues.Add(value_);
			}
			finally
			{
				object tmp = tmpTag;
				SBUtils.__Global.FreeAndNil(ref tmp);
			}
			return FRoles.Add(Value);
		}

		/// <summary>
		/// Out-of-range indexes do nothing; otherwise both lists lose the same position.
		/// </summary>
		public void RemoveRole(int Index)
		{
			if ((Index >= 0) && (Index < FRoles.Count))
			{
				FRoles.RemoveAt(Index);
				FValues.Delete(Index);
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Roles")]
		public TElACRoleSyntax this[int Index] => GetRole(Index);

		public int RoleCount => GetRoleCount();
	}

	/// <summary>
	/// Clearance attribute: TElACClearance objects kept index-aligned with FValues.
	/// </summary>
	public class TElACClearanceAttribute : TElACAttribute 
	{
		protected internal ArrayList FClearances;


	
		protected internal TElACClearance GetClearance(int Index)
		{
			if ((Index >= 0) && (Index < FClearances.Count))
			{
				return FClearances[Index] as TElACClearance;
			}
			return null;
		}
	
		protected internal int GetClearanceCount()
		{
			return FClearances.Count;
		}


		public TElACClearanceAttribute() : base()
		{
			FClearances = new ArrayList();
			FType = (byte[])__Global.SB_OID_AC_AT_CLEARANCE;
		}

		public override void Destroy()
		{
			int i;
			for (i = 0; i <= FClearances.Count - 1; i++)
			{
				((TElACClearance)FClearances[i]).Free();
			}
			object list = FClearances;
			SBUtils.__Global.FreeAndNil(ref list);
			FClearances = (ArrayList)list;
			base.Destroy();
		}

		public override void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			base.LoadFromTag(Tag);
			// For each stored encoding the first element is decoded into a new TElACClearance; a
			// null entry, an empty one or one that fails to parse raises the format error.
			for (int i = 0; i <= FValues.Count - 1; i++)
			{
				TElASN1ConstrainedTag tmpTag = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					byte[] value_ = FValues[i];
					if (!tmpTag.LoadFromBuffer(value_, 0, (value_ != null) ? value_.Length : 0) || (tmpTag.Count == 0))
					{
						throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
					}
					TElASN1ConstrainedTag valueTag = (TElASN1ConstrainedTag)tmpTag.GetField(0);
					TElACClearance clearance = new TElACClearance();
					try
					{
						clearance.LoadFromTag(valueTag);
						FClearances.Add(clearance);
					}
					catch (Exception)
					{
						object failed = clearance;
						SBUtils.__Global.FreeAndNil(ref failed);
						throw;
					}
				}
				finally
				{
					object tmp = tmpTag;
					SBUtils.__Global.FreeAndNil(ref tmp);
				}
			}
		}

		/// <summary>
		/// Clearances are not re-encoded here, so later edits to a clearance object do not reach
		/// the output.
		/// </summary>
		public override void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			base.SaveToTag(Tag);
		}

		/// <summary>
		/// The clearance is encoded into FValues first, so if encoding fails nothing is added to
		/// either list.
		/// </summary>
		public int AddClearance(TElACClearance Value)
		{
			byte[] value_ = null;
			TElASN1ConstrainedTag tmpTag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Value.SaveToTag(tmpTag);
				int l = 0;
				tmpTag.SaveToBuffer(ref value_, 0, ref l);
				SBUtils.__Global.SetLength(ref value_, l);
				tmpTag.SaveToBuffer(ref value_, 0, ref l);
				SBUtils.__Global.SetLength(ref value_, l);
				FValues.Add(value_);
			}
			finally
			{
				object tmp = tmpTag;
				SBUtils.__Global.FreeAndNil(ref tmp);
			}
			return FClearances.Add(Value);
		}

		public void RemoveClearance(int Index)
		{
			if ((Index >= 0) && (Index < FClearances.Count))
			{
				FClearances.RemoveAt(Index);
				FValues.Delete(Index);
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Clearances")]
		public TElACClearance this[int Index] => GetClearance(Index);

		public int ClearanceCount => GetClearanceCount();
	}

	/// <summary>
	/// Ordered, owning list of TElACTarget objects that maps to an ASN.1 SEQUENCE of target
	/// choices.
	/// </summary>
	public class TElACTargets : TSBDisposableBase
	{
		protected internal SBLists.ArrayList FList;


	
		protected internal TElACTarget GetTarget(int Index)
		{
			if ((Index >= 0) && (Index < FList.Count))
			{
				return FList[Index] as TElACTarget;
			}
			return null;
		}
	
		protected internal int GetTargetCount()
		{
			return FList.Count;
		}


		public TElACTargets() : base()
		{
			FList = new SBLists.ArrayList();
		}

		/// <summary>
		/// Frees every target, then the list.
		/// </summary>
		public override void Destroy()
		{
			object EleFreeAndNil_input;
			int i;
			for (i = 0; i <= FList.Count - 1; i++)
			{
				EleFreeAndNil_input = FList[i];
				SBUtils.__Global.FreeAndNil(ref EleFreeAndNil_input);
			}
			EleFreeAndNil_input = FList;
			SBUtils.__Global.FreeAndNil(ref EleFreeAndNil_input);
			FList = (SBLists.ArrayList)EleFreeAndNil_input;
			base.Destroy();
		}

		/// <summary>
		/// Tag must be a constructed SEQUENCE (48), and each child becomes one target. Targets
		/// loaded before a failing child stay in the list; the failing one is freed.
		/// </summary>
		public void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			if (!Tag.CheckType(48, true))
			{
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			}
			for (int i = 0; i <= Tag.Count - 1; i++)
			{
				TElACTarget target = null;
				try
				{
					target = new TElACTarget();
					target.LoadFromTag(Tag.GetField(i));
					FList.Add(target);
				}
				catch (Exception)
				{
					object failed = target;
					SBUtils.__Global.FreeAndNil(ref failed);
					throw;
				}
			}
		}

		/// <summary>
		/// Each target gets a fresh primitive child, because TElACTarget.SaveToTag writes its
		/// choice into that simple tag, setting its tag id or its raw content.
		/// </summary>
		public void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			Tag.TagId = 48;
			for (int i = 0; i <= FList.Count - 1; i++)
			{
				TElASN1SimpleTag targetTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
				TElACTarget target = FList[i] as TElACTarget;
				target.SaveToTag(targetTag);
			}
		}

		/// <summary>
		/// Unlike the attribute Add methods, nothing is encoded here; the target is kept as is,
		/// encoded only when SaveToTag runs and freed by Destroy.
		/// </summary>
		public int AddTarget(TElACTarget Value)
		{
			return FList.Add(Value);
		}

		public void RemoveTarget(int Index)
		{
			if ((Index >= 0) && (Index < FList.Count))
			{
				FList.RemoveAt(Index);
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Targets")]
		public TElACTarget this[int Index] => GetTarget(Index);

		public int TargetCount => GetTargetCount();
	}

	/// <summary>
	/// A target choice: a name, a group or a certificate reference; all start null and Destroy
	/// frees whichever are set.
	/// </summary>
	public class TElACTarget : TSBDisposableBase
	{
		protected internal TElGeneralName FTargetName;
		protected internal TElGeneralName FTargetGroup;
		protected internal TElACTargetCert FTargetCert;
		public TElACTarget() : base()
		{
			FTargetName = null;
			FTargetGroup = null;
			FTargetCert = null;
		}

		public override void Destroy()
		{
			object obj = FTargetName;
			SBUtils.__Global.FreeAndNil(ref obj);
			FTargetName = (TElGeneralName)obj;
			obj = FTargetGroup;
			SBUtils.__Global.FreeAndNil(ref obj);
			FTargetGroup = (TElGeneralName)obj;
			obj = FTargetCert;
			SBUtils.__Global.FreeAndNil(ref obj);
			FTargetCert = (TElACTargetCert)obj;
			base.Destroy();
		}

		/// <summary>
		/// The tag id selects the choice: for 160 and 161 the general name is read from the first
		/// child, while for 162 the whole tag goes to TElACTargetCert. Any other id is a format
		/// error.
		/// </summary>
		public void LoadFromTag(TElASN1CustomTag Tag)
		{
			object obj;
			switch (Tag.TagId)
			{
				case 160: 
					FTargetName = new TElGeneralName();
					try
					{
						FTargetName.LoadFromTag(((TElASN1ConstrainedTag)Tag).GetField(0));
					}
					catch (Exception)
					{
						// Assigning the freed local back sets the field to null, so Destroy does
						// not free it a second time.
						obj = FTargetName;
						SBUtils.__Global.FreeAndNil(ref obj);
						FTargetName = (TElGeneralName)obj;
						throw;
					}
					break;
				case 161: 
					FTargetGroup = new TElGeneralName();
					try
					{
						FTargetGroup.LoadFromTag(((TElASN1ConstrainedTag)Tag).GetField(0));
					}
					catch (Exception)
					{
						obj = FTargetGroup;
						SBUtils.__Global.FreeAndNil(ref obj);
						FTargetGroup = (TElGeneralName)obj;
						throw;
					}
					break;
				case 162: 
					FTargetCert = new TElACTargetCert();
					try
					{
						FTargetCert.LoadFromTag((TElASN1ConstrainedTag)Tag);
					}
					catch (Exception)
					{
						obj = FTargetCert;
						SBUtils.__Global.FreeAndNil(ref obj);
						FTargetCert = (TElACTargetCert)obj;
						throw;
					}
					break;
				default: 
					throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			}

		}

		/// <summary>
		/// Writes only one choice, checked in the order name, group, certificate, even when several
		/// fields are set; when none is set the missing-field error is raised.
		/// </summary>
		public void SaveToTag(TElASN1SimpleTag Tag)
		{
			TElASN1ConstrainedTag tmpTag;
			byte[] value_ = null;
			int l = 0;
			if (FTargetName != null)
			{
				FTargetName.SaveToTag(Tag);
				// The name is wrapped whole, header included, in the explicit [0] tag.
				Tag.Content = SBUtils.__Global.SBConcatArrays(SBASN1Tree.__Global.ASN1WriteTagAndLength(Tag.TagId, Tag.Content.Length), Tag.Content);
				// For instance, a name written under its own tag with 5 content bytes ends as 7
				// bytes of content (its 2-byte header plus the 5) under tag 160.
				Tag.TagId = 160;
			}
			else
			{
				if (FTargetGroup != null)
				{
					FTargetGroup.SaveToTag(Tag);
					Tag.Content = SBUtils.__Global.SBConcatArrays(SBASN1Tree.__Global.ASN1WriteTagAndLength(Tag.TagId, Tag.Content.Length), Tag.Content);
					Tag.TagId = 161;
				}
				else
				{
					if (FTargetCert != null)
					{
						tmpTag = TElASN1ConstrainedTag.CreateInstance();
						try
						{
							FTargetCert.SaveToTag(tmpTag);
							// The certificate reference is written as a full constructed encoding
							// with tag 162, and that encoding becomes the content with WriteHeader
							// off, so the simple tag emits these bytes unchanged.
							tmpTag.TagId = 162;
							tmpTag.SaveToBuffer(ref value_, ref l);
							SBUtils.__Global.SetLength(ref value_, l);
							tmpTag.SaveToBuffer(ref value_, ref l);
							SBUtils.__Global.SetLength(ref value_, l);
							Tag.WriteHeader = false;
							Tag.Content = value_;
						}
						finally
						{
							object tmp = tmpTag;
							SBUtils.__Global.FreeAndNil(ref tmp);
						}
					}
					else
					{
						throw new EElAttrCertificateError(37378, "Mandatory certificate field is missing");
					}
				}
			}
		}

		public TElGeneralName TargetName
		{
			get => FTargetName;
			set => FTargetName = value;
		}

		public TElGeneralName TargetGroup
		{
			get => FTargetGroup;
			set => FTargetGroup = value;
		}

		public TElACTargetCert TargetCert
		{
			get => FTargetCert;
			set => FTargetCert = value;
		}
	}

	/// <summary>
	/// Security category: a type OID under a [0] tag and a value under [1], which is either
	/// primitive content or a complete constructed encoding.
	/// </summary>
	public class TElACSecurityCategory : TSBDisposableBase
	{
		protected internal byte[] FType;
		protected internal byte[] FValue;
		protected internal bool FSimpleValue;
		public TElACSecurityCategory() : base()
		{
			FType = SBUtils.__Global.EmptyArray();
			FValue = SBUtils.__Global.EmptyArray();
			FSimpleValue = true;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FType);
			SBUtils.__Global.ReleaseArray(ref FValue);
			base.Destroy();
		}

		/// <summary>
		/// Expects a SEQUENCE of exactly two children: a primitive [0] (128) followed by either a
		/// primitive [1] (129) or a constructed [1] (161).
		/// </summary>
		public void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			if (!Tag.CheckType(48, true))
			{
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			}
			if (Tag.Count != 2)
			{
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			}

			TElASN1SimpleTag typeTag = (TElASN1SimpleTag)Tag.GetField(0);
			if (!typeTag.CheckType(128, false))
			{
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			}
			FType = typeTag.Content;
			TElASN1CustomTag valueTag = Tag.GetField(1);
			if (!(valueTag.CheckType(129, false) || valueTag.CheckType(161, true)))
			{
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			}
			// For the constructed form FValue holds the whole encoding, header included; for the
			// primitive form it holds only the content. FSimpleValue records which.
			FSimpleValue = !valueTag.IsConstrained;
			if (valueTag.IsConstrained)
			{
				int l = 0;
				((TElASN1ConstrainedTag)valueTag).SaveToBuffer(ref FValue, 0, ref l);
				SBUtils.__Global.SetLength(ref FValue, l);
				((TElASN1ConstrainedTag)valueTag).SaveToBuffer(ref FValue, 0, ref l);
				SBUtils.__Global.SetLength(ref FValue, l);
			}
			else
			{
				FValue = ((TElASN1SimpleTag)valueTag).Content;
			}
		}

		/// <summary>
		/// With FSimpleValue false the value tag writes no header, so a constructed value loaded
		/// earlier is emitted byte for byte with its own 161 header; with it true, FValue is
		/// wrapped in a primitive 129 tag.
		/// </summary>
		public void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			Tag.TagId = 48;
			TElASN1SimpleTag typeTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			typeTag.TagId = 128;
			typeTag.Content = FType;
			TElASN1SimpleTag valueTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			valueTag.TagId = 129;
			valueTag.Content = FValue;
			valueTag.WriteHeader = FSimpleValue;
		}

		/// <summary>
		/// Raw OID content bytes, without a tag header.
		/// </summary>
		public byte[] AType
		{
			get => FType;
			set => FType = value;
		}

		public byte[] Value
		{
			get => FValue;
			set => FValue = value;
		}

		public bool SimpleValue
		{
			get => FSimpleValue;
			set => FSimpleValue = value;
		}

	}

	/// <summary>
	/// Extension wrapper that hands OID, value and encoding to an inner FPKIXExtension when one is
	/// set, and otherwise uses the base class.
	/// </summary>
	public class TElACExtension : TElCustomExtension 
	{
		protected internal TElCustomExtension FPKIXExtension;
		protected internal bool GetIsPKIXExtension()
		{
			return FPKIXExtension != null;
		}


		/// <summary>
		/// The inner extension's OID wins only when it is non-empty; no inner extension or an empty
		/// OID falls back to the base OID.
		/// </summary>
		protected internal override byte[] GetOID()
		{
			byte[] result1 = SBUtils.__Global.EmptyArray();
			if (FPKIXExtension != null)
			{
				result1 = FPKIXExtension.OID;
			}
			int LLength = (result1 != null) ? ((Array)result1).Length : 0;
			if (LLength == 0)
			{
				result1 = base.GetOID();
			}
			return result1;
		}

		/// <summary>
		/// Stored in both places, so GetOID answers the same whichever branch it takes.
		/// </summary>
		protected internal override void SetOID(byte[] value_)
		{
			base.SetOID(value_);
			if (FPKIXExtension != null)
			{
				FPKIXExtension.OID = value_;
			}
		}

		/// <summary>
		/// Unlike SetOID, the value goes to one place only, so the base value stays unchanged while
		/// an inner extension exists.
		/// </summary>
		protected internal override void SetValue(byte[] value_)
		{
			if (FPKIXExtension != null)
			{
				FPKIXExtension.Value = value_;
			}
			else
			{
				base.SetValue(value_);
			}
		}

		protected internal override byte[] GetValue()
		{
			byte[] result1;
			if (FPKIXExtension != null)
			{
				result1 = FPKIXExtension.Value;
			}
			else
			{
				result1 = base.GetValue();
			}
			return result1;
		}

		/// <summary>
		/// Only the default: subclasses may assign FCritical directly afterwards.
		/// </summary>
		public TElACExtension() : base()
		{
			// Defaults
			Critical = false;
		}

		public override void Destroy()
		{
			if (FPKIXExtension != null)
			{
				object ext = FPKIXExtension;
				SBUtils.__Global.FreeAndNil(ref ext);
				FPKIXExtension = (TElCustomExtension)ext;
			}
			base.Destroy();
		}

		/// <summary>
		/// Expects a SEQUENCE: an OID (6) first, a BOOLEAN (1) critical flag only when there are
		/// exactly three children, then an OCTET STRING (4) holding the value. With two children
		/// Critical keeps its current value.
		/// </summary>
		public virtual void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			if (!Tag.CheckType(48, true) || (Tag.Count < 2))
			{
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			}
			TElASN1SimpleTag tsTag;
			int idx = 0;
			tsTag = (TElASN1SimpleTag)Tag.GetField(idx);
			idx++;
			if (tsTag.TagId != 6)
			{
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			}
			byte[] extnID = tsTag.Content;
			if (Tag.Count == 3)
			{
				tsTag = (TElASN1SimpleTag)Tag.GetField(idx);
				idx++;
				if (tsTag.TagId != 1)
				{
					throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
				}
				Critical = SBASN1Tree.__Global.ASN1ReadBoolean(tsTag);
			}
			tsTag = (TElASN1SimpleTag)Tag.GetField(idx);
			idx++;
			if (tsTag.TagId != 4)
			{
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			}
			Value = tsTag.Content;
			OID = extnID;
		}

		/// <summary>
		/// With an inner extension the whole encoding comes from it and the base fields are not
		/// written.
		/// </summary>
		public override void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			if (FPKIXExtension != null)
			{
				FPKIXExtension.SaveToTag(Tag);
			}
			else
			{
				base.SaveToTag(Tag);
			}
		}

		/// <summary>
		/// Runs the same checks as the start of LoadFromTag but returns only the OID bytes, without
		/// building an extension; the result fits CreateInstance.
		/// </summary>
		public static byte[] ExtractOID(TElASN1ConstrainedTag Tag)
		{
			if (!Tag.CheckType(48, true) || (Tag.Count < 2))
			{
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			}
			TElASN1SimpleTag tsTag = (TElASN1SimpleTag)Tag.GetField(0);
			if (tsTag.TagId != 6)
			{
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			}
			byte[] extnID = tsTag.Content;
			return extnID;
		}

		/// <summary>
		/// Recognises six OIDs, each mapped to its own subclass; any other OID raises the format
		/// error rather than returning null.
		/// </summary>
		public static TElACExtension CreateInstance(byte[] OID)
		{
			TElACExtension result1;
			if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_AC_AUDIT_IDENTITY))
			{
				result1 = new TElACAuditIdentityExtension();
			}
			else
			{
				if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_AC_TARGET_INFORMATION))
				{
					result1 = new TElACTargetInformationExtension();
				}
				else
				{
					if (SBUtils.__Global.CompareContent(OID, SBX509Ext.__Global.SB_CERT_OID_AUTHORITY_KEY_IDENTIFIER))
					{
						result1 = new TElACAuthorityKeyIdentifierExtension();
					}
					else
					{
						if (SBUtils.__Global.CompareContent(OID, SBX509Ext.__Global.SB_CERT_OID_AUTHORITY_INFORMATION_ACCESS))
						{
							result1 = new TElACAuthorityInformationAccessExtension();
						}
						else
						{
							if (SBUtils.__Global.CompareContent(OID, SBX509Ext.__Global.SB_CERT_OID_CRL_DISTRIBUTION_POINTS))
							{
								result1 = new TElACCRLDistributionPointsExtension();
							}
							else
							{
								if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_AC_NO_REV_AVAIL))
								{
									result1 = new TElNoRevocationExtension();
								}
								else
								{
									throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
								}
							}
						}
					}
				}
			}
			return result1;
		}

		public TElCustomExtension PKIXExtension  => FPKIXExtension;
		public bool IsPKIXExtension => GetIsPKIXExtension();
	}

	/// <summary>
	/// Audit identity extension, preset with its OID and marked critical.
	/// </summary>
	public class TElACAuditIdentityExtension : TElACExtension 
	{
		public TElACAuditIdentityExtension() : base()
		{
			// Assigning the field after the base constructor has set Critical to false makes
			// critical the effective default here.
			FCritical = true;

			FOID = (byte[])__Global.SB_OID_AC_AUDIT_IDENTITY;
		}

		public override void Destroy()
		{
			base.Destroy();
		}
	}

}
