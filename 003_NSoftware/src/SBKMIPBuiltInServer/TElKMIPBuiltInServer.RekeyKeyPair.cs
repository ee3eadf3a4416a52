/*
 * Handles a rekey request for a key pair in the built-in server. DoRekeyKeyPair finds the old
 * private key by identifier or by the ID placeholder, follows its stored Link attributes to the
 * paired public key, and checks both objects' type and archive status. It then builds one
 * attribute template per new key: fresh identifiers, dates shifted by the request offset or
 * carried over, a computed state, cross links, and most of the old keys' other attributes. The old
 * keys get a link to their replacements, the new keys are added to FStorage, and their templates
 * are saved. Each failed check sends a FailureResponse and returns early.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBDumper;
using SBX509;
using SBUniversalCertStorage;
using SBKMIPServer;
using SBKMIPOperations;
using SBKMIPAttributes;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBDumper.__Global;
using static SBKMIPAttributes.__Global;
using TypedList=SBStringList.TElStringList;

namespace SBKMIPBuiltInServer
{
	public partial class TElKMIPBuiltInServer : TElKMIPBaseServer
	{
		/// <summary>
		/// Success starts false and is set true only after both new templates are saved. Every
		/// early return before that leaves it false and sends a FailureResponse carrying the
		/// request's UniqueID.
		/// </summary>
		protected internal override void DoRekeyKeyPair (TElKMIPRekeyKeyPairRequest RequestOperation, ref bool Success) {
			short ObjectInfo = 0;
			int o;
			DateTime d;
			int KeyAttributesStorageIndex;
			int PublicKeyAttributesStorageIndex;
			string PrivateKeyUID, PublicKeyUID, NewPrivateKeyUID, NewPublicKeyUID;
			TElKMIPTemplateAttribute PrivateKeyAttributes, PublicKeyAttributes;
			string attr;
			int version = 0;
			TypedList list;
			TElKMIPAttribute attribute;
			DateTime dt, changeDate, time, date;
			int i;
			int j;
			object obj;
			// The request is logged, including all three template attribute lists, only when a
			// dumper is attached and its level is nonzero. Nothing in this block affects the
			// result.
			if (Dumper != null && Dumper.Level != 0) {
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRekeyKeyPair", "Execution of the request to generate a replacement key pair for an existing public/private key pair");
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRekeyKeyPair", "PrivateKey UniqueIdentifier: " + RequestOperation.PrivateKeyUniqueIdentifier);
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRekeyKeyPair", "Offset: " + SBStrUtils.__Global.IntToStr(RequestOperation.OffSet));
				if (RequestOperation.CommonTemplateAttribute.Count > 0)
				{
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRekeyKeyPair", "Common Template Attributes:");
					for (int _ = 0, __ = RequestOperation.CommonTemplateAttribute.Count-1; _ <= __; _++)
					{
						DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRekeyKeyPair", RequestOperation.CommonTemplateAttribute[_]);
					}
				}
				else
				{
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRekeyKeyPair", "Common Template Attributes: empty");
				}
				if (RequestOperation.PrivateKeyTemplateAttribute.Count > 0)
				{
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRekeyKeyPair", "PrivateKey Template Attributes:");
					for (int _ = 0, __ = RequestOperation.PrivateKeyTemplateAttribute.Count-1; _ <= __; _++)
					{
						DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRekeyKeyPair", RequestOperation.PrivateKeyTemplateAttribute[_]);
					}
				}
				else
				{
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRekeyKeyPair", "PrivateKey Template Attributes: empty");
				}
                if (RequestOperation.PublicKeyTemplateAttribute.Count > 0)
                {
                    Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRekeyKeyPair", "PublicKey Template Attributes:");
                    for (int _ = 0, __ = RequestOperation.PublicKeyTemplateAttribute.Count-1; _ <= __; _++)
                    {
                        DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRekeyKeyPair", RequestOperation.PublicKeyTemplateAttribute[_]);
                    }
                }
                else
                {
                    Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRekeyKeyPair", "PublicKey Template Attributes: empty");
                }
			}
			Success = false;
			PublicKeyUID = "";
			PrivateKeyUID = RequestOperation.PrivateKeyUniqueIdentifier;
			// An empty identifier falls back to the server's ID placeholder, but only when
			// placeholder use is enabled. Otherwise an empty identifier is rejected with code 1.
			if (PrivateKeyUID == "" && FCanUseIDPlaceholder)
			{
				PrivateKeyUID = FIDPlaceholder;
			}
			if (PrivateKeyUID == "")
			{
				this.FailureResponse(RequestOperation.Operation, (int) (1), "UniqueIdentifier is empty", RequestOperation.UniqueID);
				return;
			}
			// FindObject fills ObjectInfo, and that value is passed with the storage index to
			// every later attribute read and write.
			KeyAttributesStorageIndex = this.FindObject(PrivateKeyUID, ref ObjectInfo);
			if (KeyAttributesStorageIndex == -1)
			{
				this.FailureResponse(RequestOperation.Operation, (int) (1), "Object not found", RequestOperation.UniqueID);
				return;
			}
			try
			{
				// A missing or unreadable Object Type is treated as 0, so such an object fails the
				// type check that follows.
				o = GetIntegerValue(this.GetAttributeValue(ObjectInfo, KeyAttributesStorageIndex, "Object Type", 0));
			}
			catch (Exception E)
			{
				o = 0;
			}
			if (o != 4)
			{
				this.FailureResponse(RequestOperation.Operation, (int) (12), "Object specified is not able to be re-keyed", RequestOperation.UniqueID);
				return;
			}
			if (this.ObjectIsArchived(ObjectInfo, KeyAttributesStorageIndex))
			{
				this.FailureResponse(RequestOperation.Operation, (int) (13), "Object is archived", RequestOperation.UniqueID);
				return;
			}
			// Scans the stored Link attributes of the private key. A link of type 262 rejects the
			// request. This method itself writes type 262 onto old keys further down, so a key
			// already rekeyed here is refused. A link of type 258 supplies the public key
			// identifier; if several exist, the last one scanned wins.
			list = this.GetAttributeNames(ObjectInfo, KeyAttributesStorageIndex);
			try
			{
				for (int _ = 0, __ = list.Count-1; _ <= __; _++)
				{
					attr = this.KMIPAttributeName(list[_], ref version);
					if (StringEquals(attr, "Link"))
					{
						attribute = this.AttributeFromByteArray(attr, this.GetAttributeValue(ObjectInfo, KeyAttributesStorageIndex, attr, version), version);
						if (attribute != null)
						{
							try
							{
								if (((TElKMIPLinkAttribute) (attribute)).LinkType == 262)
								{
									this.FailureResponse(RequestOperation.Operation, (int) (12), "Object specified is not able to be re-keyed", RequestOperation.UniqueID);
									return;
								}
								else
								{
									if (((TElKMIPLinkAttribute) (attribute)).LinkType == 258)
									{
										PublicKeyUID = ((TElKMIPLinkAttribute) (attribute)).ObjectIdentifier;
									}
								}
							}
							finally
							{
								// Each decoded attribute is released in finally, including on the
								// early return at the type 262 check.
								obj = attribute;
								FreeAndNil(ref obj);
								attribute = null;
							}
						}
					}
				}
			}
			finally
			{
				obj = list;
				FreeAndNil(ref obj);
				list = null;
			}
			PublicKeyAttributesStorageIndex = -1;
			// The public key must exist, have Object Type 3 and not be archived. If no type 258
			// link was found, PublicKeyUID stays empty and the request fails with "Object not
			// found".
			if (PublicKeyUID != "")
			{
				// This call overwrites ObjectInfo, and the new value is used for both keys from
				// here on.
				PublicKeyAttributesStorageIndex = FindObject(PublicKeyUID, ref ObjectInfo);
				if (PublicKeyAttributesStorageIndex == -1)
				{
					this.FailureResponse(RequestOperation.Operation, (int) (1), "Object not found", RequestOperation.UniqueID);
					return;
				}
				try
				{
					o = GetIntegerValue(this.GetAttributeValue(ObjectInfo, PublicKeyAttributesStorageIndex, "Object Type", 0));
				}
				catch (Exception E)
				{
					o = 0;
				}
				if (o != 3)
				{
					this.FailureResponse(RequestOperation.Operation, (int) (12), "Object specified is not able to be re-keyed", RequestOperation.UniqueID);
					return;
				}
				if (this.ObjectIsArchived(ObjectInfo, PublicKeyAttributesStorageIndex))
				{
					this.FailureResponse(RequestOperation.Operation, (int) (13), "Object is archived", RequestOperation.UniqueID);
					return;
				}
			}
			else
			{
				this.FailureResponse(RequestOperation.Operation, (int) (1), "Object not found", RequestOperation.UniqueID);
				return;
			}
			// A positive offset cannot be combined with an explicit Activation Date or
			// Deactivation Date in any of the three templates. Both old keys must also list an
			// Activation Date, because the new dates are derived from it.
			if (RequestOperation.OffSet > 0)
			{
				if (RequestOperation.CommonTemplateAttribute.GetItemIndexByName("Activation Date", 0) > -1 || RequestOperation.CommonTemplateAttribute.GetItemIndexByName("Deactivation Date", 0) > -1 || RequestOperation.PrivateKeyTemplateAttribute.GetItemIndexByName("Activation Date", 0) > -1 || RequestOperation.PrivateKeyTemplateAttribute.GetItemIndexByName("Deactivation Date", 0) > -1 || RequestOperation.PublicKeyTemplateAttribute.GetItemIndexByName("Activation Date", 0) > -1 || RequestOperation.PublicKeyTemplateAttribute.GetItemIndexByName("Deactivation Date", 0) > -1)
				{
					this.FailureResponse(RequestOperation.Operation, (int) (4), "Offset field is not permitted to be specified at the same time as any of the Activation Date or Deactivation Date attributes", RequestOperation.UniqueID);
					return;
				}
				if (this.GetAttributeNameIndex(ObjectInfo, KeyAttributesStorageIndex, this.StorageAttributeName("Activation Date", 0)) == -1 || this.GetAttributeNameIndex(ObjectInfo, PublicKeyAttributesStorageIndex, this.StorageAttributeName("Activation Date", 0)) == -1)
				{
					this.FailureResponse(RequestOperation.Operation, (int) (11), "An offset cannot be used to specify new Deactivation Date attribute value since no Activation Date has been specified for the existing key", RequestOperation.UniqueID);
					return;
				}
			}
			NewPrivateKeyUID = this.GenerateUniqueIdentifier("");
			NewPublicKeyUID = this.GenerateUniqueIdentifier(NewPrivateKeyUID);
			// changeDate is one timestamp shared by the initial, last-change and activation
			// computations of both new keys.
			changeDate = DateTimeNow();
			PrivateKeyAttributes = new TElKMIPTemplateAttribute();
			try
			{
				PublicKeyAttributes = new TElKMIPTemplateAttribute();
				try
				{
					PrivateKeyAttributes.AddUniqueIdentifier(NewPrivateKeyUID);
					PublicKeyAttributes.AddUniqueIdentifier(NewPublicKeyUID);
					PrivateKeyAttributes.AddInitialDate(changeDate);
					PublicKeyAttributes.AddInitialDate(changeDate);
					PrivateKeyAttributes.AddLastChangeDate(changeDate);
					PublicKeyAttributes.AddLastChangeDate(changeDate);
					// i and j hold the state values for the new private and public key. They start
					// at 1 and are raised below depending on the carried-over dates.
					i = (int) (1);
					j = (int) (1);
					if (RequestOperation.OffSet > 0)
					{
						try
						{
							// The old activation dates are read again here. The name-index check
							// above only proves the entries exist, not that they decode.
							dt = GetDateTimeValue(this.GetAttributeValue(ObjectInfo, KeyAttributesStorageIndex, "Activation Date", 0));
						}
						catch (Exception E)
						{
							this.FailureResponse(RequestOperation.Operation, (int) (11), "An offset cannot be used to specify new Deactivation Date attribute value since no Activation Date has been specified for the existing key", RequestOperation.UniqueID);
							return;
						}
						try
						{
							time = GetDateTimeValue(this.GetAttributeValue(ObjectInfo, PublicKeyAttributesStorageIndex, "Activation Date", 0));
						}
						catch (Exception E)
						{
							this.FailureResponse(RequestOperation.Operation, (int) (11), "An offset cannot be used to specify new Deactivation Date attribute value since no Activation Date has been specified for the existing key", RequestOperation.UniqueID);
							return;
						}
						// Offset mode: both new keys activate OffSet seconds after now. Each old
						// Deactivation Date, if present, is moved by the same amount its
						// activation moved, so the active span is kept. For example, old
						// activation 10:00, deactivation 12:00, now 11:00 and OffSet 3600 give d =
						// 12:00 and a new deactivation of 12:00 + 2h = 14:00.
						d = DateTimeAddSeconds(changeDate, RequestOperation.OffSet);
						PrivateKeyAttributes.AddActivationDate(d);
						PublicKeyAttributes.AddActivationDate(d);
						try
						{
							// changeDate is reused as scratch here. A key without a Deactivation
							// Date throws, which is swallowed, so no deactivation is set for that
							// key.
							changeDate = GetDateTimeValue(this.GetAttributeValue(ObjectInfo, KeyAttributesStorageIndex, "Deactivation Date", 0));
							PrivateKeyAttributes.AddDeactivationDate(changeDate + (d - dt));
						}
						catch (Exception E)
						{
						}
						try
						{
							changeDate = GetDateTimeValue(this.GetAttributeValue(ObjectInfo, PublicKeyAttributesStorageIndex, "Deactivation Date", 0));
							PublicKeyAttributes.AddDeactivationDate(changeDate + (d - time));
						}
						catch (Exception E)
						{
						}
					}
					else
					{
						// Without an offset, the old activation and deactivation dates are copied
						// as they are. State becomes 2 when DateTimeAfter does not report the
						// copied activation as after now, and 3 when the same holds for the
						// deactivation date. The deactivation test runs last and wins. Any missing
						// date is skipped silently.
						try
						{
							date = GetDateTimeValue(this.GetAttributeValue(ObjectInfo, KeyAttributesStorageIndex, "Activation Date", 0));
							PrivateKeyAttributes.AddActivationDate(date);
							if (!DateTimeAfter(date, changeDate))
							{
								i = (int) (2);
							}
						}
						catch (Exception E)
						{
						}
						try
						{
							date = GetDateTimeValue(this.GetAttributeValue(ObjectInfo, PublicKeyAttributesStorageIndex, "Activation Date", 0));
							PublicKeyAttributes.AddActivationDate(date);
							if (!DateTimeAfter(date, changeDate))
							{
								j = (int) (2);
							}
						}
						catch (Exception E)
						{
						}
						try
						{
							date = GetDateTimeValue(this.GetAttributeValue(ObjectInfo, KeyAttributesStorageIndex, "Deactivation Date", 0));
							PrivateKeyAttributes.AddDeactivationDate(date);
							if (!DateTimeAfter(date, changeDate))
							{
								i = (int) (3);
							}
						}
						catch (Exception E)
						{
						}
						try
						{
							date = GetDateTimeValue(this.GetAttributeValue(ObjectInfo, PublicKeyAttributesStorageIndex, "Deactivation Date", 0));
							PublicKeyAttributes.AddDeactivationDate(date);
							if (!DateTimeAfter(date, changeDate))
							{
								j = (int) (3);
							}
						}
						catch (Exception E)
						{
						}
					}
					PrivateKeyAttributes.AddState(i);
					PublicKeyAttributes.AddState(j);
					// The new keys link to each other with types 258 and 259, and each links back
					// to its old key with type 263 under attribute index 1.
					PrivateKeyAttributes.AddLink(258, NewPublicKeyUID, 0);
					PublicKeyAttributes.AddLink(259, NewPrivateKeyUID, 0);
					PrivateKeyAttributes.AddLink(263, PrivateKeyUID, 1);
					PublicKeyAttributes.AddLink(263, PublicKeyUID, 1);
					// Carries the old private key's attributes into the new template, except
					// identifiers, dates, state, links, digest, revocation and compromise data,
					// and the random number generator. Those were either set above or are not
					// carried at all.
					list = this.GetAttributeNames(ObjectInfo, KeyAttributesStorageIndex);
					try
					{
						for (int _ = 0; _ < list.Count; _++)
						{
							attr = this.KMIPAttributeName(list[_], ref version);
							if (!StringEquals(attr, "Unique Identifier") && !StringEquals(attr, "Initial Date") && !StringEquals(attr, "Activation Date") && !StringEquals(attr, "Deactivation Date") && !StringEquals(attr, "Destroy Date") && !StringEquals(attr, "Compromise Occurrence Date") && !StringEquals(attr, "Compromise Date") && !StringEquals(attr, "Revocation Reason") && !StringEquals(attr, "Digest") && !StringEquals(attr, "State") && !StringEquals(attr, "Link") && !StringEquals(attr, "Last Change Date") && !StringEquals(attr, "Random Number Generator"))
							{
								attribute = this.AttributeFromByteArray(attr, this.GetAttributeValue(ObjectInfo, KeyAttributesStorageIndex, attr, version), version);
								if (attribute != null)
								{
									try
									{
										// A Name moves rather than copies. It is added to the new
										// template, its entry is removed from the old key's name
										// list, and its stored value is emptied. The index is
										// stepped back so the entry that shifts into this slot is
										// not skipped.
										if (StringEquals(attr, "Name"))
										{
											PrivateKeyAttributes.Add(attribute);
											list.RemoveAt(_);
											this.SetAttributeValue(ObjectInfo, KeyAttributesStorageIndex, attr, version, SBUtils.__Global.EmptyArray());
											_--;
										}
										else if (StringEquals(attr, "Usage Limits"))
										{
											((TElKMIPUsageLimitsAttribute) (attribute)).ULCount = ((TElKMIPUsageLimitsAttribute) (attribute)).ULTotal;
											PrivateKeyAttributes.Add(attribute);
										}
										else
										{
											PrivateKeyAttributes.Add(attribute);
										}
									}
									finally
									{
										obj = attribute;
										FreeAndNil(ref obj);
										attribute = null;
									}
								}
							}
						}
						// Finds the first Link index with no stored entry. With Link indexes 0 and
						// 1 present, i ends at 2. The new type 262 link to the replacement then
						// takes that slot without overwriting an existing link.
						for (i = 0; list.IndexOf(this.StorageAttributeName("Link", i)) > -1; i++)
						{
						}
						attribute = new TElKMIPLinkAttribute(262, NewPrivateKeyUID, i);
						try
						{
							this.SetAttributeValue(ObjectInfo, KeyAttributesStorageIndex, "Link", i, this.AttributeValueAsByteArray(attribute));
							list.Add(this.StorageAttributeName("Link", i));
						}
						finally
						{
							obj = attribute;
							FreeAndNil(ref obj);
							attribute = null;
						}
						// Persists the edited name list, which drops moved Name entries and adds
						// the new Link entry. Without this, those changes would not be reflected
						// in the stored name list.
						this.SaveAttributeNames(ObjectInfo, KeyAttributesStorageIndex, list);
					}
					finally
					{
						obj = list;
						FreeAndNil(ref obj);
						list = null;
					}
					// Same carry-over, Name move and back-link steps as above, applied to the old
					// public key.
					list = this.GetAttributeNames(ObjectInfo, PublicKeyAttributesStorageIndex);
					try
					{
						for (int _ = 0; _ < list.Count; _++)
						{
							attr = this.KMIPAttributeName(list[_], ref version);
							if (!StringEquals(attr, "Unique Identifier") && !StringEquals(attr, "Initial Date") && !StringEquals(attr, "Activation Date") && !StringEquals(attr, "Deactivation Date") && !StringEquals(attr, "Destroy Date") && !StringEquals(attr, "Compromise Occurrence Date") && !StringEquals(attr, "Compromise Date") && !StringEquals(attr, "Revocation Reason") && !StringEquals(attr, "Digest") && !StringEquals(attr, "State") && !StringEquals(attr, "Link") && !StringEquals(attr, "Last Change Date") && !StringEquals(attr, "Random Number Generator"))
							{
								attribute = this.AttributeFromByteArray(attr, this.GetAttributeValue(ObjectInfo, PublicKeyAttributesStorageIndex, attr, version), version);
								if (attribute != null)
								{
									try
									{
										if (StringEquals(attr, "Name"))
										{
											PublicKeyAttributes.Add(attribute);
											list.RemoveAt(_);
											this.SetAttributeValue(ObjectInfo, PublicKeyAttributesStorageIndex, attr, version, SBUtils.__Global.EmptyArray());
											_--;
										}
										else if (StringEquals(attr, "Usage Limits"))
										{
											((TElKMIPUsageLimitsAttribute) (attribute)).ULCount = ((TElKMIPUsageLimitsAttribute) (attribute)).ULTotal;
											PublicKeyAttributes.Add(attribute);
										}
										else
										{
											PublicKeyAttributes.Add(attribute);
										}
									}
									finally
									{
										obj = attribute;
										FreeAndNil(ref obj);
										attribute = null;
									}
								}
							}
						}
						for (i = 0; list.IndexOf(this.StorageAttributeName("Link", i)) > -1; i++)
						{
						}
						attribute = new TElKMIPLinkAttribute(262, NewPublicKeyUID, i);
						try
						{
							this.SetAttributeValue(ObjectInfo, PublicKeyAttributesStorageIndex, "Link", i, this.AttributeValueAsByteArray(attribute));
							list.Add(this.StorageAttributeName("Link", i));
						}
						finally
						{
							obj = attribute;
							FreeAndNil(ref obj);
							attribute = null;
						}
						this.SaveAttributeNames(ObjectInfo, PublicKeyAttributesStorageIndex, list);
					}
					finally
					{
						obj = list;
						FreeAndNil(ref obj);
						list = null;
					}
					// Request template attributes are merged after the carried-over ones: the
					// key-specific template first, then the common template, for each key.
					this.CopyAttributes(RequestOperation.PrivateKeyTemplateAttribute, PrivateKeyAttributes);
					this.CopyAttributes(RequestOperation.CommonTemplateAttribute, PrivateKeyAttributes);
					this.CopyAttributes(RequestOperation.PublicKeyTemplateAttribute, PublicKeyAttributes);
					this.CopyAttributes(RequestOperation.CommonTemplateAttribute, PublicKeyAttributes);
					// The keys held at the old storage indexes are added to FStorage again. The
					// returned indexes are reused in i and j for saving the new templates.
					i = this.FStorage.AddKey(((SBUniversalKeyStorage.TElUniversalKeyStorage)this.FStorage)[KeyAttributesStorageIndex], true);
					j = this.FStorage.AddKey(((SBUniversalKeyStorage.TElUniversalKeyStorage)this.FStorage)[PublicKeyAttributesStorageIndex], false);
					// Both saves must succeed. If the private key's save fails, the short-circuit
					// skips the public key's save, and the request fails with code 256.
					if (this.SaveAtributes(ObjectInfo, i, PrivateKeyAttributes) && this.SaveAtributes(ObjectInfo, j, PublicKeyAttributes))
					{
						// Reports the new identifiers and both templates through RekeyKeyPair with
						// the request's UniqueID.
						this.RekeyKeyPair((int) (0), NewPrivateKeyUID, NewPublicKeyUID, PrivateKeyAttributes, PublicKeyAttributes, RequestOperation.UniqueID, null, null);
						Success = true;
					}
					else
					{
						this.FailureResponse(RequestOperation.Operation, (int) (256), "Error saving data", RequestOperation.UniqueID);
					}
				}
				finally
				{
					// Both templates are released in nested finally blocks, so they are freed on
					// every return path after creation, including the failure returns in the
					// offset branch.
					obj = PublicKeyAttributes;
					FreeAndNil(ref obj);
					PublicKeyAttributes = null;
				}
			}
			finally
			{
				obj = PrivateKeyAttributes;
				FreeAndNil(ref obj);
				PrivateKeyAttributes = null;
			}
		}
	}
}
