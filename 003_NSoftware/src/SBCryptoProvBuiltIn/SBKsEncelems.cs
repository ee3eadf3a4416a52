/*
 * Models one stored item of a key container file as a chain of wrapper elements, where each layer
 * either holds plain item data or a protection header plus content that is either a nested element
 * or encrypted bytes. Loading and saving go through ASN.1 constrained tags: a [0] tag carries
 * protection info and inner content, and a [1] tag carries the item's own data. Unprotect decrypts
 * stored bytes into a linked inner element, and Protect serialises that inner element back into
 * encrypted bytes. Touch marks a layer and every outer layer as changed, and SaveToTag refuses to
 * write a changed layer until it has been protected again. The subclass supplies the actual item
 * fields: object type, object data and attributes.
 */
using System;

namespace SBCryptoProvBuiltIn
{
/// <summary>
/// Base of the element chain; subclasses must override CreateElement, because the chain uses it as
/// a factory for every new layer it builds.
/// </summary>
public class TElBuiltInCryptoKeyContainerFileEncapsulatedElement: SBBaseClasses.TSBDisposableBase
{
	/// <summary>
	/// Provider and owner are passed on unchanged to every protection info and element this
	/// instance creates.
	/// </summary>
	protected internal SBCryptoProv.TElCustomCryptoProvider FCryptoProvider;
	protected internal TElBuiltInCryptoKeyContainerFile FOwner;
	/// <summary>
	/// Owned protection settings for this layer; Destroy frees it, and its type may be cpInherit,
	/// which defers to FInheritedProtection.
	/// </summary>
	protected internal TElBuiltInCryptoKeyContainerFileProtectionInfo FProtection;
	/// <summary>
	/// Salt and encrypted bytes of the inner element; meaningful only while the layer's effective
	/// protection is not cpNone.
	/// </summary>
	protected internal TElBuiltInCryptoKeyContainerFileProtectedData FProtectedData;
	protected internal SBRDN.TElRelativeDistinguishedName FAttributes;
	/// <summary>
	/// Borrowed from the container or the outer layer and never freed here; Reset also leaves it
	/// alone, so it survives the Reset at the start of LoadFromTag and Assign.
	/// </summary>
	protected internal TElBuiltInCryptoKeyContainerFileProtectionInfo FInheritedProtection;
	/// <summary>
	/// Owned decrypted or plain inner layer, freed by Reset and Forget; FOuterElement is its
	/// non-owning back link.
	/// </summary>
	protected internal TElBuiltInCryptoKeyContainerFileEncapsulatedElement FInnerElement;
	protected internal TElBuiltInCryptoKeyContainerFileEncapsulatedElement FOuterElement;
	/// <summary>
	/// Set by Touch and RemoveProtection, cleared by Protect and Reset; SaveToTag will not write
	/// while it stays set.
	/// </summary>
	protected internal bool FChanged;

	private static void FreeAndNil<T>(ref T Obj) where T : class
	{
		object tmp = Obj;
		SBUtils.__Global.FreeAndNil(ref tmp);
		Obj = (T)tmp;
	}

	protected internal virtual void LoadElementData(SBASN1Tree.TElASN1ConstrainedTag Tag)
	{
	}

	protected internal virtual void SaveElementData(SBASN1Tree.TElASN1ConstrainedTag Tag)
	{
	}

	/// <summary>
	/// True when the effective protection, after resolving cpInherit, is anything other than
	/// cpNone.
	/// </summary>
	protected internal bool GetIsProtected()
	{
		bool result;
		TElBuiltInCryptoKeyContainerFileEncapsulatedElement __self = this;
		result = __self.GetActualProtection().FProtType != (int)TSBBuiltInCryptoKeyContainerFileProtType.cpNone;
		return result;
	}

	/// <summary>
	/// An unprotected layer counts as readable; a protected one counts only once InternalUnprotect
	/// or AddProtection has attached an inner element.
	/// </summary>
	protected internal bool GetIsUnprotected()
	{
		bool result;
		TElBuiltInCryptoKeyContainerFileEncapsulatedElement __self = this;
		result = __self.GetActualProtection().FProtType != (int)TSBBuiltInCryptoKeyContainerFileProtType.cpNone ? FInnerElement != null : true;
		return result;
	}

	/// <summary>
	/// With FProtection of type cpInherit this returns FInheritedProtection, which can be null if
	/// no container protection was assigned.
	/// </summary>
	protected internal TElBuiltInCryptoKeyContainerFileProtectionInfo GetActualProtection()
	{
		TElBuiltInCryptoKeyContainerFileProtectionInfo result;
		if (FProtection.FProtType != (int)TSBBuiltInCryptoKeyContainerFileProtType.cpInherit)
		{
			result = FProtection;
		}
		else
		{
			result = FInheritedProtection;
		}
		return result;
	}

	protected internal virtual TElBuiltInCryptoKeyContainerFileEncapsulatedElement CreateElement()
	{
		// Base factory always throws, so only subclasses can be loaded, unprotected or copied when
		// these need a new layer.
		throw new EElBuiltInCryptoKeyContainerFileError(88068, "Method not implemented");
	}

	/// <summary>
	/// Decrypts FProtectedData into a new inner element; it does nothing if there is no effective
	/// protection or an inner element already exists.
	/// </summary>
	protected internal void InternalUnprotect(string ImplicitPassword, bool TryImplicit)
	{
		TElBuiltInCryptoKeyContainerFileEncapsulatedElement __self = this;
		TElBuiltInCryptoKeyContainerFileProtectionInfo lProtection = null;
		byte[] Key = null;
		byte[] IV = null;
		byte[] MACKey = null;
		lProtection = __self.GetActualProtection();
		if (lProtection.FProtType == (int)TSBBuiltInCryptoKeyContainerFileProtType.cpNone)
		{
			return;
		}
		if (FInnerElement != null)
		{
			return;
		}
		// TryImplicit selects the supplied password; otherwise unlocking is left to the protection
		// info's own parameterless Unlock.
		if (!lProtection.IsUnlocked())
		{
			if (TryImplicit)
			{
				lProtection.Unlock(ImplicitPassword);
			}
			else
			{
				lProtection.Unlock();
			}
		}
		if (!lProtection.IsUnlocked())
		{
			throw new EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
		}
		// The key, IV and MAC key are derived again from the salt stored beside the ciphertext,
		// which must be the salt Protect used.
		lProtection.GetKey(FProtectedData.FSalt, ref Key, ref IV, ref MACKey);
		byte[] content = lProtection.DecryptContent(FProtectedData.FEncryptedData, Key, IV, MACKey);
		// The decrypted layer shares this layer's inherited protection, so any cpInherit inside it
		// resolves to the same container settings.
		TElBuiltInCryptoKeyContainerFileEncapsulatedElement elem = CreateElement();
		try
		{
			elem.FInheritedProtection = FInheritedProtection;
			using (SBASN1Tree.TElASN1ConstrainedTag tag = new SBASN1Tree.TElASN1ConstrainedTag())
			{
				if (tag.LoadFromBuffer(content, 0, content != null ? content.Length : 0))
				{
					// The plaintext must decode to exactly one constructed field; anything else is
					// reported as a failed unprotection.
					if (tag.Count == 1 && tag.GetField(0).IsConstrained)
					{
						elem.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(0));
					}
					else
					{
						throw new EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
					}
					elem.FOuterElement = this;
					FInnerElement = elem;
				}
				else
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
				}
			}
		}
		catch (Exception E)
		{
			if (SBDumper.__Global.Dumper != null && (int)SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "Base", "SBCryptoProvBuiltIn", "TElBuiltInCryptoKeyContainerFileEncapsulatedElement", "InternalUnprotect", E);
			}
			// On any failure the half-built element is freed and the exception rethrown, leaving
			// FInnerElement null so the call can be retried.
			FreeAndNil(ref elem);
			throw;
		}
	}

	/// <summary>
	/// Linear search of the attributes by OID; the first match wins, and an absent attribute yields
	/// an empty array, not null.
	/// </summary>
	protected internal byte[] GetID()
	{
		byte[] result;
		result = SBUtils.__Global.EmptyArray();
		for (int i = 0; i < FAttributes.Count; i++)
		{
			if (SBUtils.__Global.CompareContent(FAttributes.get_OIDs(i), __Global.SB_OID_MIVAZO_KS_OBJPROP_ID))
			{
				result = FAttributes[i];
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Overwrites the first attribute with the matching OID using a CloneArray copy, or appends a
	/// new attribute when none exists.
	/// </summary>
	protected internal void SetID(byte[] Value)
	{
		int Idx = -1;
		for (int i = 0; i < FAttributes.Count; i++)
		{
			if (SBUtils.__Global.CompareContent(FAttributes.get_OIDs(i), __Global.SB_OID_MIVAZO_KS_OBJPROP_ID))
			{
				Idx = i;
				break;
			}
		}
		if (Idx >= 0)
		{
			FAttributes[Idx] = SBUtils.__Global.CloneArray(Value);
		}
		else
		{
			FAttributes.Add((byte[])__Global.SB_OID_MIVAZO_KS_OBJPROP_ID, Value, (int)0);
		}
	}

	/// <summary>
	/// Same first-match lookup as GetID, for a different OID.
	/// </summary>
	protected internal byte[] GetSubject()
	{
		byte[] result;
		result = SBUtils.__Global.EmptyArray();
		for (int i = 0; i < FAttributes.Count; i++)
		{
			if (SBUtils.__Global.CompareContent(FAttributes.get_OIDs(i), __Global.SB_OID_MIVAZO_KS_OBJPROP_SUBJECT))
			{
				result = FAttributes[i];
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Same replace-or-append rule as SetID, for the subject OID.
	/// </summary>
	protected internal void SetSubject(byte[] Value)
	{
		int Idx = -1;
		for (int i = 0; i < FAttributes.Count; i++)
		{
			if (SBUtils.__Global.CompareContent(FAttributes.get_OIDs(i), __Global.SB_OID_MIVAZO_KS_OBJPROP_SUBJECT))
			{
				Idx = i;
				break;
			}
		}
		if (Idx >= 0)
		{
			FAttributes[Idx] = SBUtils.__Global.CloneArray(Value);
		}
		else
		{
			FAttributes.Add((byte[])__Global.SB_OID_MIVAZO_KS_OBJPROP_SUBJECT, Value, (int)0);
		}
	}

	/// <summary>
	/// Same first-match lookup as GetID, for the issuer OID.
	/// </summary>
	protected internal byte[] GetIssuer()
	{
		byte[] result;
		result = SBUtils.__Global.EmptyArray();
		for (int i = 0; i < FAttributes.Count; i++)
		{
			if (SBUtils.__Global.CompareContent(FAttributes.get_OIDs(i), __Global.SB_OID_MIVAZO_KS_OBJPROP_ISSUER))
			{
				result = FAttributes[i];
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Same replace-or-append rule as SetID, for the issuer OID.
	/// </summary>
	protected internal void SetIssuer(byte[] Value)
	{
		int Idx = -1;
		for (int i = 0; i < FAttributes.Count; i++)
		{
			if (SBUtils.__Global.CompareContent(FAttributes.get_OIDs(i), __Global.SB_OID_MIVAZO_KS_OBJPROP_ISSUER))
			{
				Idx = i;
				break;
			}
		}
		if (Idx >= 0)
		{
			FAttributes[Idx] = SBUtils.__Global.CloneArray(Value);
		}
		else
		{
			FAttributes.Add((byte[])__Global.SB_OID_MIVAZO_KS_OBJPROP_ISSUER, Value, (int)0);
		}
	}

	/// <summary>
	/// Same first-match lookup as GetID, for the label OID.
	/// </summary>
	protected internal byte[] GetObjLabel()
	{
		byte[] result;
		result = SBUtils.__Global.EmptyArray();
		for (int i = 0; i < FAttributes.Count; i++)
		{
			if (SBUtils.__Global.CompareContent(FAttributes.get_OIDs(i), __Global.SB_OID_MIVAZO_KS_OBJPROP_LABEL))
			{
				result = FAttributes[i];
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Same replace-or-append rule as SetID, for the label OID.
	/// </summary>
	protected internal void SetObjLabel(byte[] Value)
	{
		int Idx = -1;
		for (int i = 0; i < FAttributes.Count; i++)
		{
			if (SBUtils.__Global.CompareContent(FAttributes.get_OIDs(i), __Global.SB_OID_MIVAZO_KS_OBJPROP_LABEL))
			{
				Idx = i;
				break;
			}
		}
		if (Idx >= 0)
		{
			FAttributes[Idx] = SBUtils.__Global.CloneArray(Value);
		}
		else
		{
			FAttributes.Add((byte[])__Global.SB_OID_MIVAZO_KS_OBJPROP_LABEL, Value, (int)0);
		}
	}

	public TElBuiltInCryptoKeyContainerFileEncapsulatedElement(SBCryptoProv.TElCustomCryptoProvider CryptoProv, TElBuiltInCryptoKeyContainerFile Owner)
	{
		FCryptoProvider = CryptoProv;
		FOwner = Owner;
		FProtectedData = new TElBuiltInCryptoKeyContainerFileProtectedData();
		FProtection = new TElBuiltInCryptoKeyContainerFileProtectionInfo(FCryptoProvider, Owner);
		// The protection info gets a back reference to this element.
		FProtection.FOwnerElement = this;
		FAttributes = new SBRDN.TElRelativeDistinguishedName();
		FInnerElement = null;
		FOuterElement = null;
		// Reset is virtual, so a subclass Reset also runs here before the subclass constructor
		// body.
		Reset();
	}

	public override void Destroy()
	{
		// Reset frees the inner element before the owned parts are released; FInheritedProtection
		// is borrowed and is not freed.
		Reset();
		FreeAndNil(ref FProtectedData);
		FreeAndNil(ref FProtection);
		FreeAndNil(ref FAttributes);
		base.Destroy();
	}

	/// <summary>
	/// FInheritedProtection must already be assigned when the stored type is cpInherit, because it
	/// is read both here and by FProtection.LoadFromTag.
	/// </summary>
	public virtual void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
	{
		TElBuiltInCryptoKeyContainerFileEncapsulatedElement __self = this;
		Reset();
		if (Tag.TagId != 0xA0 && Tag.TagId != 0xA1)
		{
			throw new EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
		}
		// A [0] wrapper must contain exactly a SEQUENCE of protection info followed by one
		// constructed content field.
		if (Tag.TagId == 0xA0 && Tag.Count == 2 && ((SBASN1Tree.TElASN1CustomTag)Tag.GetField(0)).CheckType(0x30, true) && Tag.GetField(1).IsConstrained)
		{
			FProtection.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)((SBASN1Tree.TElASN1CustomTag)Tag.GetField(0)), FInheritedProtection);
			// With no effective protection the content field is a plain nested element and is
			// loaded at once; otherwise it stays encrypted in FProtectedData until unprotected.
			if (FProtection.FProtType == (int)TSBBuiltInCryptoKeyContainerFileProtType.cpNone || FProtection.FProtType == (int)TSBBuiltInCryptoKeyContainerFileProtType.cpInherit && FInheritedProtection.FProtType == (int)TSBBuiltInCryptoKeyContainerFileProtType.cpNone)
			{
				TElBuiltInCryptoKeyContainerFileEncapsulatedElement elem = CreateElement();
				try
				{
					elem.FInheritedProtection = FInheritedProtection;
					elem.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)((SBASN1Tree.TElASN1CustomTag)Tag.GetField(1)));
					elem.FOuterElement = this;
					FInnerElement = elem;
				}
				catch (Exception E)
				{
					if (SBDumper.__Global.Dumper != null && (int)SBDumper.__Global.Dumper.Level != 0)
					{
						SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "Base", "SBCryptoProvBuiltIn", "TElBuiltInCryptoKeyContainerFileEncapsulatedElement", "LoadFromTag", E);
					}
					FreeAndNil(ref elem);
					throw;
				}
			}
			else
			{
				FProtectedData.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)((SBASN1Tree.TElASN1CustomTag)Tag.GetField(1)));
			}
		}
		else if (Tag.TagId == 0xA1)
		{
			// A [1] tag is handed whole to the subclass, which reads the item fields from its
			// children.
			LoadElementData(Tag);
		}
		else
		{
			throw new EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
		}
	}

	/// <summary>
	/// Writes [0] with protection and content when a wrapper is needed, and writes [1] with the
	/// subclass data otherwise.
	/// </summary>
	public virtual void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
	{
		TElBuiltInCryptoKeyContainerFileEncapsulatedElement __self = this;
		if (FChanged)
		{
			if (FOwner.FAutoProtectChangedElements)
			{
				// When the owner auto-protects, it is asked to protect the chain from this
				// element; if FChanged is still set afterwards, saving is refused.
				FOwner.ProtectElementChain(this, false);
			}
			if (FChanged)
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88137, "Element has changed and needs to be re-protected before saving");
			}
		}
		Tag.Clear();
		// A protected layer with no inner element, one never unprotected, is written back from its
		// stored encrypted bytes unchanged.
		if (FInnerElement != null || IsProtected)
		{
			SBASN1Tree.TElASN1ConstrainedTag seq = (SBASN1Tree.TElASN1ConstrainedTag)((SBASN1Tree.TElASN1CustomTag)Tag.GetField(Tag.AddField(true)));
			FProtection.SaveToTag(seq);
			seq = (SBASN1Tree.TElASN1ConstrainedTag)((SBASN1Tree.TElASN1CustomTag)Tag.GetField(Tag.AddField(true)));
			// This test reads FProtection directly, so cpNone, or cpInherit resolving to cpNone,
			// writes the inner element in plain form.
			if (FProtection.FProtType == (int)TSBBuiltInCryptoKeyContainerFileProtType.cpNone || FProtection.FProtType == (int)TSBBuiltInCryptoKeyContainerFileProtType.cpInherit && FInheritedProtection.FProtType == (int)TSBBuiltInCryptoKeyContainerFileProtType.cpNone)
			{
				FInnerElement.SaveToTag(seq);
			}
			else
			{
				FProtectedData.SaveToTag(seq);
			}
			Tag.TagId = 0xA0;
		}
		else
		{
			SaveElementData(Tag);
			Tag.TagId = 0xA1;
		}
	}

	/// <summary>
	/// Clears the layer but keeps FInheritedProtection; FOuterElement is dropped without touching
	/// the outer layer.
	/// </summary>
	public virtual void Reset()
	{
		FProtection.Reset();
		FProtectedData.Reset();
		FAttributes.Clear();
		if (FInnerElement != null)
		{
			FreeAndNil(ref FInnerElement);
		}
		FOuterElement = null;
		FChanged = false;
	}

	/// <summary>
	/// Deep copy: the inner element is rebuilt through the source inner element's own
	/// CreateElement, so its concrete type is kept.
	/// </summary>
	public virtual void Assign(TElBuiltInCryptoKeyContainerFileEncapsulatedElement Source)
	{
		TElBuiltInCryptoKeyContainerFileEncapsulatedElement __self = this;
		Reset();
		FProtection.Assign(Source.FProtection);
		FProtectedData.Assign(Source.FProtectedData);
		FAttributes.Assign(Source.FAttributes);
		if (Source.FInnerElement != null)
		{
			FInnerElement = Source.FInnerElement.CreateElement();
			try
			{
				FInnerElement.Assign(Source.FInnerElement);
			}
			catch (Exception E)
			{
				// A failure while copying the inner element is logged and leaves this copy with no
				// inner element, rather than propagating the exception.
				if (SBDumper.__Global.Dumper != null && (int)SBDumper.__Global.Dumper.Level != 0)
				{
					SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "Base", "SBCryptoProvBuiltIn", "TElBuiltInCryptoKeyContainerFileEncapsulatedElement", "Assign", E);
				}
				FreeAndNil(ref FInnerElement);
			}
		}
		FChanged = Source.FChanged;
		// Inherited protection is shared by reference, not copied, matching its borrowed
		// ownership.
		FInheritedProtection = Source.FInheritedProtection;
	}

	/// <summary>
	/// The temporary protection info is freed after use, since AddProtection keeps only a copy of
	/// its settings made through FProtection.Assign.
	/// </summary>
	public void AddDefaultProtection()
	{
		TElBuiltInCryptoKeyContainerFileEncapsulatedElement __self = this;
		TElBuiltInCryptoKeyContainerFileProtectionInfo Prot = null;
		try
		{
			Prot = new TElBuiltInCryptoKeyContainerFileProtectionInfo(FCryptoProvider, FOwner, FInheritedProtection);
			Prot.FProtType = (int)TSBBuiltInCryptoKeyContainerFileProtType.cpInherit;
			__self.AddProtection(Prot);
		}
		finally
		{
			FreeAndNil(ref Prot);
		}
	}

	public void AddNullProtection()
	{
		TElBuiltInCryptoKeyContainerFileEncapsulatedElement __self = this;
		TElBuiltInCryptoKeyContainerFileProtectionInfo Prot = null;
		try
		{
			Prot = new TElBuiltInCryptoKeyContainerFileProtectionInfo(FCryptoProvider, FOwner, FInheritedProtection);
			Prot.FProtType = (int)TSBBuiltInCryptoKeyContainerFileProtType.cpNone;
			__self.AddProtection(Prot);
		}
		finally
		{
			FreeAndNil(ref Prot);
		}
	}

	/// <summary>
	/// Requests password protection with the given algorithm identifiers; the key is set up later
	/// through Unlock and GetKey.
	/// </summary>
	public void AddPasswordProtection(int S2KAlgorithm, int EncryptionAlgorithm, int HashAlgorithm)
	{
		TElBuiltInCryptoKeyContainerFileEncapsulatedElement __self = this;
		TElBuiltInCryptoKeyContainerFileProtectionInfo Prot = null;
		try
		{
			Prot = new TElBuiltInCryptoKeyContainerFileProtectionInfo(FCryptoProvider, FOwner, FInheritedProtection);
			Prot.InitPassword(S2KAlgorithm, EncryptionAlgorithm, HashAlgorithm);
			__self.AddProtection(Prot);
		}
		finally
		{
			FreeAndNil(ref Prot);
		}
	}

	/// <summary>
	/// Wraps the current content in a new inner element and puts Prot on this layer; nothing is
	/// encrypted until Protect runs.
	/// </summary>
	public void AddProtection(TElBuiltInCryptoKeyContainerFileProtectionInfo Prot)
	{
		TElBuiltInCryptoKeyContainerFileEncapsulatedElement __self = this;
		TElBuiltInCryptoKeyContainerFileProtectionInfo lInhProt = null;
		if (__self.IsProtected)
		{
			throw new EElBuiltInCryptoKeyContainerFileError(88132, "Element is already protected");
		}
		if (Prot.FProtType == (int)TSBBuiltInCryptoKeyContainerFileProtType.cpNone)
		{
			return;
		}
		if (Prot.FProtType == (int)TSBBuiltInCryptoKeyContainerFileProtType.cpInherit)
		{
			// Prot's own inherited protection is preferred over this layer's; a cpInherit that
			// resolves to cpNone adds nothing.
			lInhProt = Prot.FInheritedProtection != null ? Prot.FInheritedProtection : FInheritedProtection;
			if (lInhProt == null)
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88128, "Protection information is not available");
			}
			if (lInhProt.FProtType == (int)TSBBuiltInCryptoKeyContainerFileProtType.cpNone)
			{
				return;
			}
		}
		else if (Prot.FProtType != (int)TSBBuiltInCryptoKeyContainerFileProtType.cpPassword)
		{
			throw new EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
		}
		var newInnerEl = CreateElement();
		// The inner copy takes this layer's current data, attributes and flags; Touch on it runs
		// before its outer link is set, so it marks only itself.
		newInnerEl.Assign(this);
		newInnerEl.Touch();
		__self.Touch();
		FInnerElement = newInnerEl;
		FInnerElement.FOuterElement = this;
		FProtection.Assign(Prot);
		// Clearing the old ciphertext together with FChanged means SaveToTag needs Protect to run
		// before this layer can be written.
		FProtectedData.Reset();
	}

	/// <summary>
	/// A locked protection is unlocked first, so its current secret is available while it is
	/// reinitialised from Prot.
	/// </summary>
	public void ChangeProtection(TElBuiltInCryptoKeyContainerFileProtectionInfo Prot, bool KeepSecurityParameters)
	{
		TElBuiltInCryptoKeyContainerFileEncapsulatedElement __self = this;
		if (FProtection.IsLocked() && !FProtection.IsUnlocked())
		{
			FProtection.Unlock();
		}
		if (KeepSecurityParameters)
		{
			// With KeepSecurityParameters set, a protected layer cannot be switched to null
			// protection.
			if (Prot.IsNull() && !FProtection.IsNull())
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88145, "Protection cannot be changed");
			}
			FProtection.Init(Prot, true);
		}
		else
		{
			FProtection.Init(Prot, false);
		}
		__self.Touch();
	}

	/// <summary>
	/// Reinitialises the current protection from itself, keeping its parameters, and marks the
	/// layer for re-encryption.
	/// </summary>
	public void ChangeProtection()
	{
		TElBuiltInCryptoKeyContainerFileEncapsulatedElement __self = this;
		__self.ChangeProtection(FProtection, true);
	}

	/// <summary>
	/// Replaces the whole layer with a copy of its decrypted inner element; the element must be
	/// unprotected first.
	/// </summary>
	public void RemoveProtection()
	{
		TElBuiltInCryptoKeyContainerFileEncapsulatedElement __self = this;
		if (!__self.IsProtected)
		{
			return;
		}
		if (!__self.IsUnprotected)
		{
			throw new EElBuiltInCryptoKeyContainerFileError(88136, "Element is protected");
		}
		// The copy goes through newEl because Assign starts with Reset, which would free
		// FInnerElement while it was still being read as the source.
		TElBuiltInCryptoKeyContainerFileEncapsulatedElement newEl = CreateElement();
		try
		{
			newEl.Assign(FInnerElement);
			Assign(newEl);
		}
		finally
		{
			FreeAndNil(ref newEl);
		}
		FChanged = true;
	}

	/// <summary>
	/// Re-encrypts the inner element only when it changed or ForceReprotection is set; with no
	/// effective protection it just clears FChanged.
	/// </summary>
	public void Protect(bool ForceReprotection)
	{
		TElBuiltInCryptoKeyContainerFileEncapsulatedElement __self = this;
		TElBuiltInCryptoKeyContainerFileProtectionInfo Prot = null;
		byte[] Salt = null;
		byte[] Key = null;
		byte[] IV = null;
		byte[] MACKey = null;
		SBASN1Tree.TElASN1ConstrainedTag tag = null;
		int l = 0;
		byte[] buf = null;
		if (!FChanged && !ForceReprotection)
		{
			return;
		}
		if (FProtection.ProtType == (int)TSBBuiltInCryptoKeyContainerFileProtType.cpNone || (FProtection.ProtType == (int)TSBBuiltInCryptoKeyContainerFileProtType.cpInherit && FInheritedProtection.ProtType == (int)TSBBuiltInCryptoKeyContainerFileProtType.cpNone))
		{
			FChanged = false;
			return;
		}
		if (FProtection.ProtType == (int)TSBBuiltInCryptoKeyContainerFileProtType.cpInherit)
		{
			Prot = __self.GetActualProtection();
		}
		else
		{
			Prot = FProtection;
		}
		// A protected layer can be re-encrypted only from its decrypted inner element, so
		// Unprotect or AddProtection must have run first.
		if (FInnerElement == null)
		{
			throw new EElBuiltInCryptoKeyContainerFileError(88133, "Internal error");
		}
		if (!Prot.IsUnlocked())
		{
			Prot.Unlock();
		}
		if (!Prot.IsUnlocked())
		{
			throw new EElBuiltInCryptoKeyContainerFileError(88134, "Element protection failed");
		}
		if (Prot.ProtType != (int)TSBBuiltInCryptoKeyContainerFileProtType.cpNone)
		{
			// Each protection uses a fresh random 16-byte salt, so the key material and ciphertext
			// differ every time, even for unchanged content.
			SBUtils.__Global.SetLength(ref Salt, 16);
			SBRandom.__Global.SBRndGenerate(Salt, 0, Salt != null ? Salt.Length : 0);
			Prot.GetKey(Salt, ref Key, ref IV, ref MACKey);
			tag = null;
			try
			{
				tag = new SBASN1Tree.TElASN1ConstrainedTag();
				// The inner element's own SaveToTag refuses to write while it is still marked
				// changed, so inner layers must be protected before outer ones.
				FInnerElement.SaveToTag(tag);
				l = 0;
				// The first SaveToBuffer call runs with a length of zero so l returns the size
				// needed; buf is sized to that, written by the second call, then trimmed to the
				// final length.
				tag.SaveToBuffer(ref buf, 0, ref l);
				SBUtils.__Global.SetLength(ref buf, (int)l);
				tag.SaveToBuffer(ref buf, 0, ref l);
				SBUtils.__Global.SetLength(ref buf, (int)l);
			}
			finally
			{
				FreeAndNil(ref tag);
			}
			FProtectedData.FEncryptedData = Prot.EncryptContent(buf, Key, IV, MACKey);
			// Salt and ciphertext are replaced together, matching what InternalUnprotect reads
			// back.
			FProtectedData.FSalt = Salt;
		}
		FChanged = false;
	}

	/// <summary>
	/// Tries to unlock without an explicit password, leaving that to the protection info's
	/// parameterless Unlock.
	/// </summary>
	public void Unprotect()
	{
		TElBuiltInCryptoKeyContainerFileEncapsulatedElement __self = this;
		__self.InternalUnprotect("", false);
	}

	public void Unprotect(String Password)
	{
		TElBuiltInCryptoKeyContainerFileEncapsulatedElement __self = this;
		__self.InternalUnprotect(Password, true);
	}

	/// <summary>
	/// Drops the decrypted inner element, so a protected layer keeps only its ciphertext and
	/// IsUnprotected turns false again.
	/// </summary>
	public void Forget()
	{
		if (FInnerElement != null)
		{
			FreeAndNil(ref FInnerElement);
		}
	}

	/// <summary>
	/// Marks this layer and then each outer layer in turn, because every wrapper that encrypts this
	/// content must be re-encrypted.
	/// </summary>
	public void Touch()
	{
		FChanged = true;
		if (FOuterElement != null)
		{
			FOuterElement.Touch();
		}
	}

	public byte[] ID
	{
		get
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement __self = this;
			return __self.GetID();
		}
		set
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement __self = this;
			__self.SetID(value);
		}
	}

	public byte[] Subject
	{
		get
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement __self = this;
			return __self.GetSubject();
		}
		set
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement __self = this;
			__self.SetSubject(value);
		}
	}

	public byte[] Issuer
	{
		get
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement __self = this;
			return __self.GetIssuer();
		}
		set
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement __self = this;
			__self.SetIssuer(value);
		}
	}

	public byte[] ObjLabel
	{
		get
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement __self = this;
			return __self.GetObjLabel();
		}
		set
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement __self = this;
			__self.SetObjLabel(value);
		}
	}

	/// <summary>
	/// Returns the layer's own protection, which may be of type cpInherit; use IsProtected to learn
	/// the effective state.
	/// </summary>
	public TElBuiltInCryptoKeyContainerFileProtectionInfo Protection
	{
		get
		{
			return FProtection;
		}
	}

	public bool IsProtected
	{
		get
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement __self = this;
			return __self.GetIsProtected();
		}
	}

	public bool IsUnprotected
	{
		get
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement __self = this;
			return __self.GetIsUnprotected();
		}
	}

	public TElBuiltInCryptoKeyContainerFileEncapsulatedElement InnerElement
	{
		get
		{
			return FInnerElement;
		}
	}

	public TElBuiltInCryptoKeyContainerFileEncapsulatedElement OuterElement
	{
		get
		{
			return FOuterElement;
		}
	}

	public TElBuiltInCryptoKeyContainerFileProtectionInfo InheritedProtection
	{
		get
		{
			return FInheritedProtection;
		}
		set
		{
			FInheritedProtection = value;
		}
	}

	public SBRDN.TElRelativeDistinguishedName Attributes
	{
		get
		{
			return FAttributes;
		}
	}

	public bool Changed
	{
		get
		{
			return FChanged;
		}
	}
}

/// <summary>
/// Concrete item layer holding an object type, its data bytes and the attributes, and acting as the
/// factory for its own inner layers.
/// </summary>
public class TElBuiltInCryptoKeyContainerFileEncapsulatedObject: TElBuiltInCryptoKeyContainerFileEncapsulatedElement
{
	protected internal byte[] FObjectType;
	protected internal byte[] FObjectData;
	/// <summary>
	/// The [1] tag must hold exactly three children: type and data as OCTET STRING (0x04), and
	/// attributes as a SEQUENCE (0x30).
	/// </summary>
	protected internal override void LoadElementData(SBASN1Tree.TElASN1ConstrainedTag Tag)
	{
		if (!Tag.IsConstrained || Tag.Count != 3 || !((SBASN1Tree.TElASN1CustomTag)Tag.GetField(0)).CheckType(0x04, false) || !((SBASN1Tree.TElASN1CustomTag)Tag.GetField(1)).CheckType(0x04, false) || !((SBASN1Tree.TElASN1CustomTag)Tag.GetField(2)).CheckType(0x30, true))
		{
			throw new EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
		}
		FObjectType = ((SBASN1Tree.TElASN1SimpleTag)Tag.GetField(0)).Content;
		FObjectData = ((SBASN1Tree.TElASN1SimpleTag)Tag.GetField(1)).Content;
		FAttributes.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(2), false);
	}

	protected internal override void SaveElementData(SBASN1Tree.TElASN1ConstrainedTag Tag)
	{
		Tag.Clear();
		// Base SaveToTag sets TagId to 0xA1 after this returns, so 0x30 lasts only when this
		// method is called directly.
		Tag.TagId = 0x30;
		SBASN1Tree.TElASN1SimpleTag _tag = (SBASN1Tree.TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
		_tag.TagId = 0x04;
		_tag.Content = FObjectType;
		_tag = (SBASN1Tree.TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
		_tag.TagId = 0x04;
		_tag.Content = FObjectData;
		SBASN1Tree.TElASN1ConstrainedTag asnTag = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
		asnTag.TagId = 0x30;
		FAttributes.SaveToTag(asnTag);
	}

	protected internal void SetObjectType(byte[] Buf)
	{
		FObjectType = SBUtils.__Global.CloneArray(Buf);
	}

	protected internal void SetObjectData(byte[] Buf)
	{
		FObjectData = SBUtils.__Global.CloneArray(Buf);
	}

	/// <summary>
	/// New layers share this object's provider and owner; their inherited protection is set by the
	/// caller.
	/// </summary>
	protected internal override TElBuiltInCryptoKeyContainerFileEncapsulatedElement CreateElement()
	{
		TElBuiltInCryptoKeyContainerFileEncapsulatedElement result;
		var obj = new TElBuiltInCryptoKeyContainerFileEncapsulatedObject(FCryptoProvider, FOwner);
		result = obj;
		return result;
	}

	public TElBuiltInCryptoKeyContainerFileEncapsulatedObject(SBCryptoProv.TElCustomCryptoProvider CryptoProv, TElBuiltInCryptoKeyContainerFile Owner)
	: base(CryptoProv, Owner)
	{
		Reset();
	}

	public override void Destroy()
	{
		// Reset also runs again inside base.Destroy; the repeat only clears already empty fields.
		Reset();
		base.Destroy();
	}

	public override void Reset()
	{
		base.Reset();
		SBUtils.__Global.SetLength(ref FObjectType, 0);
		SBUtils.__Global.SetLength(ref FObjectData, 0);
	}

	/// <summary>
	/// Source must be an encapsulated object, because its type and data bytes are read after the
	/// cast.
	/// </summary>
	public override void Assign(TElBuiltInCryptoKeyContainerFileEncapsulatedElement Source)
	{
		base.Assign(Source);
		FObjectType = SBUtils.__Global.CloneArray((Source as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).FObjectType);
		FObjectData = SBUtils.__Global.CloneArray((Source as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).FObjectData);
	}

	/// <summary>
	/// Compares the stored type bytes with the provider's X.509 certificate type constant.
	/// </summary>
	public bool IsCertificateObject()
	{
		bool result;
		result = SBUtils.__Global.CompareContent(FObjectType, SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE);
		return result;
	}

	/// <summary>
	/// Compares the stored type bytes with the provider's plain data type constant.
	/// </summary>
	public bool IsDataObject()
	{
		bool result;
		result = SBUtils.__Global.CompareContent(FObjectType, SBCryptoProv.__Global.SB_OBJTYPE_DATA);
		return result;
	}

	/// <summary>
	/// The getter returns the stored array itself, while the setter stores a CloneArray copy of the
	/// value.
	/// </summary>
	public byte[] ObjectType
	{
		get
		{
			return FObjectType;
		}
		set
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedObject __self = this;
			__self.SetObjectType(value);
		}
	}

	public byte[] ObjectData
	{
		get
		{
			return FObjectData;
		}
		set
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedObject __self = this;
			__self.SetObjectData(value);
		}
	}
}
} // namespace SBCryptoProvBuiltIn
