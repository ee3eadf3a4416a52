/*
 * Parses and holds the values of four X.509 certificate extensions: name constraints, policy
 * constraints, extended key usage and a Netscape certificate type bit string, plus a comment class
 * that adds nothing to its base. Each SetValue override first passes the raw bytes to the base
 * class, then loads them into a temporary ASN.1 tree, walks the expected structure, fills its
 * fields, and frees the tree in a finally block. Malformed input goes to
 * RaiseInvalidExtensionError. Name constraints keep two lists of TElNameConstraint objects that
 * the extension owns and frees. AreNamesAcceptable checks a subject name and optional alternative
 * names against these lists: an excluded match rejects, and if any permitted entries exist, at
 * least one of them must match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SBASN1Tree;

namespace SBX509Ext
{
	// Name constraint extension per RFC 2459.
	// =========================================================
	public class TElNameConstraintsExtension : TElCustomExtension
	{
		/// <summary>
		/// Permitted subtrees, stored as TElNameConstraint objects owned by this extension; every
		/// removal path frees an entry before dropping it from the list.
		/// </summary>
		protected internal SBLists.ArrayList FPermittedList;
		/// <summary>
		/// Excluded subtrees, held with the same ownership rule as the permitted list.
		/// </summary>
		protected internal SBLists.ArrayList FExcludedList;
		/// <summary>
		/// Empties both lists through ClearList but keeps the list objects, so the extension can be
		/// loaded again; Destroy is what frees the lists themselves.
		/// </summary>
		protected internal override void Clear()
		{
			this.ClearList();
		}
		
		/// <summary>
		/// Works from the tail of each list, freeing the last constraint and then removing its
		/// slot, until the count reaches zero. Taking the last item avoids shifting the rest, and
		/// the list never holds a freed object for longer than one step.
		/// </summary>
		protected internal void ClearList()
		{
			while (this.FPermittedList.Count > 0)
			{
				(this.FPermittedList[this.FPermittedList.Count - 1] as TElNameConstraint).Free();
				this.FPermittedList.RemoveAt(this.FPermittedList.Count - 1);
			}
			while (this.FExcludedList.Count > 0)
			{
				(this.FExcludedList[this.FExcludedList.Count - 1] as TElNameConstraint).Free();
				this.FExcludedList.RemoveAt(this.FExcludedList.Count - 1);
			}
		}
		
		/* Property Accessors */
		
		protected internal int GetPermittedCount()
		{
#line 343 "SBCertificateExtensions.pas"
			int result = default(int);
#line 343 "SBCertificateExtensions.pas"
			result = this.FPermittedList.Count;
#line 344 "SBCertificateExtensions.pas"
			return result;
		}
		
		protected internal int GetExcludedCount()
		{
#line 349 "SBCertificateExtensions.pas"
			int result = default(int);
#line 349 "SBCertificateExtensions.pas"
			result = this.FExcludedList.Count;
#line 350 "SBCertificateExtensions.pas"
			return result;
		}
		
		/// <summary>
		/// Resizes the permitted list to exactly Value entries. Shrinking frees and drops entries
		/// from the end; growing appends new, empty constraints that the caller fills in
		/// afterwards. Example: with 3 entries, Value 1 frees the last two, and Value 5 adds two
		/// blank ones.
		/// </summary>
		protected internal void SetPermittedCount(int Value)
		{
			if (Value < this.FPermittedList.Count)
			{
				while (this.FPermittedList.Count > Value)
				{
#line 359 "SBCertificateExtensions.pas"
					// The entry is detached from the list before it is freed, so the list never
					// refers to a disposed constraint.
					TElNameConstraint Constraint = (TElNameConstraint) this.FPermittedList[this.FPermittedList.Count - 1];
#line 359 "SBCertificateExtensions.pas"
					this.FPermittedList.RemoveAt(this.FPermittedList.Count - 1);
#line 359 "SBCertificateExtensions.pas"
					{
#line 359 "SBCertificateExtensions.pas"
						Object Obj = Constraint;
#line 359 "SBCertificateExtensions.pas"
						// FreeAndNil takes an Object by reference, so the constraint goes through
						// Obj and the nulled result is copied back.
						SBUtils.__Global.FreeAndNil(ref Obj);
#line 359 "SBCertificateExtensions.pas"
						Constraint = (TElNameConstraint) Obj;
#line 359 "SBCertificateExtensions.pas"
					}
				}
			}
			else
			{
				while (this.FPermittedList.Count < Value)
				{
					this.FPermittedList.Add(new TElNameConstraint());
				}
			}
		}
		
		/// <summary>
		/// Does the same resizing as SetPermittedCount, applied to the excluded list: surplus
		/// entries are taken from the end and freed, and missing ones are filled with new empty
		/// constraints.
		/// </summary>
		protected internal void SetExcludedCount(int Value)
		{
			if (Value < this.FExcludedList.Count)
			{
				while (this.FExcludedList.Count > Value)
				{
#line 380 "SBCertificateExtensions.pas"
					TElNameConstraint Constraint = (TElNameConstraint) this.FExcludedList[this.FExcludedList.Count - 1];
#line 380 "SBCertificateExtensions.pas"
					this.FExcludedList.RemoveAt(this.FExcludedList.Count - 1);
#line 380 "SBCertificateExtensions.pas"
					{
#line 380 "SBCertificateExtensions.pas"
						Object Obj = Constraint;
#line 380 "SBCertificateExtensions.pas"
						SBUtils.__Global.FreeAndNil(ref Obj);
#line 380 "SBCertificateExtensions.pas"
						Constraint = (TElNameConstraint) Obj;
#line 380 "SBCertificateExtensions.pas"
					}
				}
			}
			else
			{
				while (this.FExcludedList.Count < Value)
				{
					this.FExcludedList.Add(new TElNameConstraint());
				}
			}
		}
		
		/// <summary>
		/// Returns the fixed name constraints identifier whatever the object holds, so this class
		/// always reports that one extension type.
		/// </summary>
		protected internal override Byte[] GetOID()
		{
#line 399 "SBCertificateExtensions.pas"
			Byte[] result = default(Byte[]);
#line 399 "SBCertificateExtensions.pas"
			result = (Byte[])__Global.SB_CERT_OID_NAME_CONSTRAINTS;
#line 400 "SBCertificateExtensions.pas"
			return result;
		}
		
		/// <summary>
		/// Ignores Value, because the identifier of this extension comes only from GetOID.
		/// </summary>
		protected internal override void SetOID(Byte[] Value)
		{
#line 404 "SBCertificateExtensions.pas"
		}
		
		/// <summary>
		/// Expects one outer SEQUENCE holding an optional [0] block (0xA0) of permitted subtrees
		/// followed by an optional [1] block (0xA1) of excluded ones. The subtrees it finds are
		/// appended to whatever the lists already contain.
		/// </summary>
		protected internal override void SetValue(Byte[] Value)
		{
#line 408 "SBCertificateExtensions.pas"
			TElASN1ConstrainedTag Tag = default(TElASN1ConstrainedTag);
			
#line 410 "SBCertificateExtensions.pas"
			// Runs before any parsing, so the base class receives the bytes even when they are
			// rejected below.
			base.SetValue(Value);
#line 412 "SBCertificateExtensions.pas"
			Tag = TElASN1ConstrainedTag.CreateInstance();
			// The temporary tree is freed in finally, on success and when
			// RaiseInvalidExtensionError throws.
			try
			{
				if (Tag.LoadFromBuffer(Value))
				{
					// There must be exactly one top-level element, and it must be a constructed
					// SEQUENCE. Trailing elements or any other type lead to the invalid-extension
					// error.
					if ((Tag.Count == 1) && Tag.GetField(0).CheckType((Byte)(0x30), true))
					{
						// load sequence
#line 417 "SBCertificateExtensions.pas"
						TElASN1ConstrainedTag Tag2 = (TElASN1ConstrainedTag)Tag.GetField(0);
#line 418 "SBCertificateExtensions.pas"
						int Cnt = 0;
						// Cnt is the index of the next unread field and moves past [0] only when
						// [0] is present. Example: a sequence holding only a [1] block fails this
						// test, and the test below then finds [1] at index 0.
						if ((Cnt < Tag2.Count) && Tag2.GetField(Cnt).CheckType((Byte)(0xA0), true))
						{
							// load permitted
#line 420 "SBCertificateExtensions.pas"
							LoadSubtrees((TElASN1ConstrainedTag)Tag2.GetField(Cnt), this.FPermittedList);
#line 421 "SBCertificateExtensions.pas"
							Cnt = Cnt + 1;
						}
						// Only one field is read after the permitted block. Anything after the
						// excluded block, or any field that does not match the expected tags, is
						// skipped without error.
						if ((Cnt < Tag2.Count) && Tag2.GetField(Cnt).CheckType((Byte)(0xA1), true))
						{
							// load excluded
#line 424 "SBCertificateExtensions.pas"
							LoadSubtrees((TElASN1ConstrainedTag)Tag2.GetField(Cnt), this.FExcludedList);
						}
					}
					else
					{
						this.RaiseInvalidExtensionError();
					}
				}
				else
				{
					this.RaiseInvalidExtensionError();
				}
			}
			finally
			{
				Object Obj = Tag;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Tag = (TElASN1ConstrainedTag) Obj;
			}
		}
		
		/// <summary>
		/// Returns true only when both names are of the same general-name type, and then passes
		/// them to that type's matcher. Mixed types and any type outside these five cases stay
		/// false. Example: a DNS constraint never matches an email alternative name.
		/// </summary>
		protected internal bool NameSubtreeCorresponds(TElGeneralName Subtree, TElGeneralName Name)
		{
#line 434 "SBCertificateExtensions.pas"
			bool result = default(bool);
#line 435 "SBCertificateExtensions.pas"
			result = false;
#line 437 "SBCertificateExtensions.pas"
			if (Subtree.NameType == Name.NameType)
			{
				switch (Subtree.NameType)
				{
					case TSBGeneralName.gnUniformResourceIdentifier:
#line 441 "SBCertificateExtensions.pas"
						// The constraint side is read through its fields and the candidate side
						// through properties. Both hold the same kind of value.
						result = this.URICorresponds(Subtree.FUniformResourceIdentifier, Name.UniformResourceIdentifier);
#line 442 "SBCertificateExtensions.pas"
						break;
					case TSBGeneralName.gnRFC822Name:
#line 444 "SBCertificateExtensions.pas"
						result = this.EMailAddressCorresponds(Subtree.RFC822Name, Name.FRFC822Name);
#line 445 "SBCertificateExtensions.pas"
						break;
					case TSBGeneralName.gnDNSName:
#line 447 "SBCertificateExtensions.pas"
						result = this.DNSNameCorresponds(Subtree.FDNSName, Name.DNSName);
#line 448 "SBCertificateExtensions.pas"
						break;
					case TSBGeneralName.gnDirectoryName:
#line 450 "SBCertificateExtensions.pas"
						result = this.DirectoryNameCorresponds(Subtree.FDirectoryName, Name.FDirectoryName);
#line 451 "SBCertificateExtensions.pas"
						break;
					case TSBGeneralName.gnIPAddress:
#line 453 "SBCertificateExtensions.pas"
						result = this.IPAddressCorresponds(Subtree.IpAddressBytes, Name.IpAddressBytes);
#line 454 "SBCertificateExtensions.pas"
						break;
				}
			}
			
#line 457 "SBCertificateExtensions.pas"
			return result;
		}
		
		protected internal bool URICorresponds(string URITpl, string URI)
		{
#line 461 "SBCertificateExtensions.pas"
			bool result = default(bool);
#line 468 "SBCertificateExtensions.pas"
			String Login = default(String);
			String Scheme = default(String);
			String Domain = default(String);
			String Password = default(String);
			String Location = default(String);
			String Path = default(String);
			String Params = default(String);
			UInt16 Port = default(UInt16);

			try
			{
				// Only the host (Domain) takes part in the match. Scheme, user, port, path and
				// parameters are parsed and then dropped.
				SBStrUtils.__Global.ParseURL(URI, false, ref Scheme, ref Login, ref Password, ref Domain, ref Port, ref Path, ref Location, ref Params);
			}
			catch (Exception __exception)
			{
#line 472 "SBCertificateExtensions.pas"
				// A parse failure either rethrows, when the default handler asks for that, or
				// leaves Domain empty, so the comparison below still runs against an empty host
				// instead of failing.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(__exception, ""))
				{
					throw;
				}
				else
				{
#line 471 "SBCertificateExtensions.pas"
					Domain = "";
				}
			}
#line 474 "SBCertificateExtensions.pas"
			if (SBStrUtils.__Global.StringStartsWith(URITpl, "."))
			{
#line 476 "SBCertificateExtensions.pas"
				// Both arguments pass true, so the suffix test ignores letter case, as the exact
				// test below does.
				result = SBStrUtils.__Global.StringEndsWith(Domain, URITpl, true);
			}
			else
			{
#line 479 "SBCertificateExtensions.pas"
				result = SBStrUtils.__Global.StringEquals(URITpl, Domain, true);
			}
#line 481 "SBCertificateExtensions.pas"
			return result;
		}
		
		protected internal bool EMailAddressCorresponds(string EMailTpl, string EMail)
		{
#line 485 "SBCertificateExtensions.pas"
			bool result = default(bool);
#line 489 "SBCertificateExtensions.pas"
			int nLen;
#line 490 "SBCertificateExtensions.pas"
			string HostPart;
#line 491 "SBCertificateExtensions.pas"
			if (SBStrUtils.__Global.StringIndexOf(EMailTpl, '@') >= 0)
			{
#line 492 "SBCertificateExtensions.pas"
				result = SBStrUtils.__Global.StringEquals(EMailTpl, EMail, true);
			}
			else
			{
#line 494 "SBCertificateExtensions.pas"
				// nLen is the position of '@' in the candidate address, and the host part is
				// everything after it.
				nLen = SBStrUtils.__Global.StringIndexOf(EMail, '@');
#line 495 "SBCertificateExtensions.pas"
				if (nLen >= 0)
				{
#line 497 "SBCertificateExtensions.pas"
					HostPart = SBStrUtils.__Global.StringSubstring(EMail, nLen + 1);
#line 499 "SBCertificateExtensions.pas"
					if (SBStrUtils.__Global.StringStartsWith(EMailTpl, "."))
					{
#line 501 "SBCertificateExtensions.pas"
						result = SBStrUtils.__Global.StringEndsWith(HostPart, EMailTpl, true);
					}
					else
					{
#line 504 "SBCertificateExtensions.pas"
						result = SBStrUtils.__Global.StringEquals(EMailTpl, HostPart, true);
					}
				}
				else
				{
#line 507 "SBCertificateExtensions.pas"
					// An address with no '@' has no host part, so a host-style template never
					// matches it.
					result = false;
				}
			}
#line 510 "SBCertificateExtensions.pas"
			return result;
		}
		
		protected internal bool DNSNameCorresponds(string DNSNameTpl, string DNSName)
		{
#line 514 "SBCertificateExtensions.pas"
			bool result = default(bool);
#line 518 "SBCertificateExtensions.pas"
			string DNSNameTpl2 = "." + DNSNameTpl;
#line 519 "SBCertificateExtensions.pas"
			// Both the exact comparison and the suffix comparison pass true, so casing is ignored
			// in each.
			result = SBStrUtils.__Global.StringEquals(DNSNameTpl, DNSName, true) || SBStrUtils.__Global.StringEndsWith(DNSName, DNSNameTpl2, true);
			
#line 521 "SBCertificateExtensions.pas"
			return result;
		}
		
		/// <summary>
		/// The matching rules are those of NonstrictCompareRDN. The constraint name is always
		/// passed first and the candidate second, both here and in AreNamesAcceptable.
		/// </summary>
		protected internal bool DirectoryNameCorresponds(SBRDN.TElRelativeDistinguishedName DirNameTpl, SBRDN.TElRelativeDistinguishedName DirName)
		{
#line 529 "SBCertificateExtensions.pas"
			bool result = default(bool);
			
#line 532 "SBCertificateExtensions.pas"
			result = SBRDN.__Global.NonstrictCompareRDN(DirNameTpl, DirName);
			
#line 534 "SBCertificateExtensions.pas"
			return result;
		}
		
		protected internal bool IPAddressCorresponds(Byte[] IPAddressTpl, Byte[] IPAddress)
		{
#line 538 "SBCertificateExtensions.pas"
			bool result = default(bool);
#line 541 "SBCertificateExtensions.pas"
			Byte[] IPNetwork;
#line 542 "SBCertificateExtensions.pas"
			Byte[] IPMask = SBUtils.__Global.EmptyArray();
#line 543 "SBCertificateExtensions.pas"
			IPNetwork = SBUtils.__Global.EmptyArray();
#line 545 "SBCertificateExtensions.pas"
			// The null-aware length checks make a null array count as length 0, so null input
			// falls through to the false result instead of throwing.
			if (((IPAddressTpl != null) ? ((System.Array)IPAddressTpl).Length : 0) == 8 && ((IPAddress != null) ? ((System.Array)IPAddress).Length : 0) == 4)
			{
				IPNetwork = SBUtils.__Global.CloneArray(IPAddressTpl, 0, 4);
				IPMask = SBUtils.__Global.CloneArray(IPAddressTpl, 4, 4);
			}
			else
			{
#line 548 "SBCertificateExtensions.pas"
				if (((IPAddressTpl != null) ? ((System.Array)IPAddressTpl).Length : 0) == 32 && ((IPAddress != null) ? ((System.Array)IPAddress).Length : 0) == 16)
				{
#line 549 "SBCertificateExtensions.pas"
					IPNetwork = SBUtils.__Global.CloneArray(IPAddressTpl, 0, 16);
#line 550 "SBCertificateExtensions.pas"
					IPMask = SBUtils.__Global.CloneArray(IPAddressTpl, 16, 16);
				}
				else
				{
#line 552 "SBCertificateExtensions.pas"
					result = false;
#line 553 "SBCertificateExtensions.pas"
					return result;
				}
			}
			
#line 556 "SBCertificateExtensions.pas"
			// Starts as a match and turns false at the first byte where network and address differ
			// under the mask. Mask bits that are zero let those address bits take any value.
			result = true;
#line 557 "SBCertificateExtensions.pas"
			int i;
			if (IPNetwork != null)
			{
				i = 0;
				while (i <= IPNetwork.Length - 1)
				{
					// IPNetwork, IPMask and IPAddress have the same length here, because the
					// length checks above paired them, so indexing by i stays in range.
					if ((IPNetwork[i] & IPMask[i]) != ((IPAddress[i] & IPMask[i])))
					{
						result = false;
						break;
					}
					i++;
				}
			}
		
#line 564 "SBCertificateExtensions.pas"
			return result;
		}
		
		/// <summary>
		/// Index goes straight to the list without its own range check, unlike the custom-usage
		/// accessors of the key usage extension.
		/// </summary>
		public TElNameConstraint GetPermittedSubtrees(int Index)
		{
			return this.FPermittedList[Index] as TElNameConstraint;
		}
		
		public TElNameConstraint GetExcludedSubtrees(int Index)
		{
			return this.FExcludedList[Index] as TElNameConstraint;
		}
		
		// TElNameConstraintsExtension constructor
		// --------------------------------------------------------------------------
		public TElNameConstraintsExtension() : base()
		{
#line 339 "SBCertificateExtensions.pas"
			// Both lists are created here, and every method of this class relies on them being
			// non-null until Destroy.
			this.FPermittedList = new SBLists.ArrayList();
#line 340 "SBCertificateExtensions.pas"
			this.FExcludedList = new SBLists.ArrayList();
		}
		
		// --------------------------------------------------------------------------
		public override void Destroy()
		{
#line 371 "SBCertificateExtensions.pas"
			// Frees every constraint through ClearList before freeing the lists. Freeing the lists
			// first would lose the only references to the constraints. base.Destroy runs last.
			this.ClearList();
#line 372 "SBCertificateExtensions.pas"
			Object PermittedObj = this.FPermittedList;
#line 372 "SBCertificateExtensions.pas"
			SBUtils.__Global.FreeAndNil(ref PermittedObj);
#line 372 "SBCertificateExtensions.pas"
			this.FPermittedList = (SBLists.ArrayList) PermittedObj;
#line 373 "SBCertificateExtensions.pas"
			Object ExcludedObj = this.FExcludedList;
#line 373 "SBCertificateExtensions.pas"
			SBUtils.__Global.FreeAndNil(ref ExcludedObj);
#line 373 "SBCertificateExtensions.pas"
			this.FExcludedList = (SBLists.ArrayList) ExcludedObj;
#line 374 "SBCertificateExtensions.pas"
			base.Destroy();
		}
		
		// TElNameConstraintsExtension methods
		
		public bool AreNamesAcceptable(SBRDN.TElRelativeDistinguishedName Subj, TElGeneralNames SubjAltName)
		{
#line 467 "SBCertificateExtensions.pas"
			bool result = default(bool);
#line 477 "SBCertificateExtensions.pas"
			int I, J;
#line 478 "SBCertificateExtensions.pas"
			// Starts as accepted, so an extension with no excluded and no permitted entries
			// accepts any names.
			result = true;
#line 480 "SBCertificateExtensions.pas"
			if (SubjAltName != null)
			{
#line 482 "SBCertificateExtensions.pas"
				// The loop bounds are computed once at entry, as in each loop below.
				for (int index_0 = 0, stop_0 = this.ExcludedCount - 1; index_0 <= stop_0; index_0++)
				{
#line 482 "SBCertificateExtensions.pas"
					I = index_0;
#line 484 "SBCertificateExtensions.pas"
					for (int index_1 = 0, stop_1 = SubjAltName.Count - 1; index_1 <= stop_1; index_1++)
					{
#line 484 "SBCertificateExtensions.pas"
						J = index_1;
#line 485 "SBCertificateExtensions.pas"
						if (this.NameSubtreeCorresponds(this.get_ExcludedSubtrees(I).FBase, SubjAltName[J]))
						{
#line 486 "SBCertificateExtensions.pas"
							result = false;
#line 487 "SBCertificateExtensions.pas"
							// This break leaves only the inner loop over alternative names. The
							// outer loop stops at the check on result further down.
							break;
						}
					}
					
#line 490 "SBCertificateExtensions.pas"
					// Directory-name exclusions are also tested against the subject DN itself, but
					// only while no alternative name has already caused a rejection.
					if (result && this.get_ExcludedSubtrees(I).FBase.NameType == TSBGeneralName.gnDirectoryName)
					{
#line 491 "SBCertificateExtensions.pas"
						result = !this.DirectoryNameCorresponds(this.get_ExcludedSubtrees(I).FBase.DirectoryName, Subj);
					}
					
#line 493 "SBCertificateExtensions.pas"
					if (!result)
					{
#line 494 "SBCertificateExtensions.pas"
						break;
					}
				}
				
#line 497 "SBCertificateExtensions.pas"
				// Any excluded match ends the check at once, so the permitted lists are never
				// consulted for a rejected name.
				if (! result)
				{
#line 498 "SBCertificateExtensions.pas"
					return result;
				}
				else
				{
#line 500 "SBCertificateExtensions.pas"
					// The permitted test applies only when permitted entries exist. result is
					// reset to false so that at least one entry must match.
					if (this.PermittedCount > 0)
					{
#line 502 "SBCertificateExtensions.pas"
						result = false;
#line 503 "SBCertificateExtensions.pas"
						for (int index_2 = 0, stop_2 = this.PermittedCount - 1; index_2 <= stop_2; index_2++)
						{
#line 503 "SBCertificateExtensions.pas"
							I = index_2;
#line 505 "SBCertificateExtensions.pas"
							for (int index_3 = 0, stop_3 = SubjAltName.Count - 1; index_3 <= stop_3; index_3++)
							{
#line 505 "SBCertificateExtensions.pas"
								J = index_3;
#line 506 "SBCertificateExtensions.pas"
								// this[I] is the permitted indexer, the counterpart of
								// get_ExcludedSubtrees.
								if (this.NameSubtreeCorresponds(this[I].FBase, SubjAltName[J]))
								{
#line 507 "SBCertificateExtensions.pas"
									result = true;
#line 508 "SBCertificateExtensions.pas"
									break;
								}
							}
							
#line 511 "SBCertificateExtensions.pas"
							// A directory-name permission is satisfied by the subject DN when no
							// alternative name matched that entry.
							if (!result && this[I].FBase.NameType == TSBGeneralName.gnDirectoryName)
							{
#line 512 "SBCertificateExtensions.pas"
								result = this.DirectoryNameCorresponds(this[I].FBase.DirectoryName, Subj);
							}
							
#line 514 "SBCertificateExtensions.pas"
							if (result)
							{
#line 515 "SBCertificateExtensions.pas"
								break;
							}
						}
					}
				}
			}
			else
			{
				// when no SAN are specified, only email names and directory names are checked
				
#line 522 "SBCertificateExtensions.pas"
				for (int index_4 = 0, stop_4 = this.ExcludedCount - 1; index_4 <= stop_4; index_4++)
				{
#line 522 "SBCertificateExtensions.pas"
					I = index_4;
#line 524 "SBCertificateExtensions.pas"
					// J walks the attributes of the subject DN. Only attributes whose OID equals
					// the email OID, checked against an RFC822-type constraint, can match here.
					for (int index_5 = 0, stop_5 = Subj.Count - 1; index_5 <= stop_5; index_5++)
					{
#line 524 "SBCertificateExtensions.pas"
						J = index_5;
#line 525 "SBCertificateExtensions.pas"
						// The three conditions are tested left to right, so the OID comparison and
						// the string lookup run only for email-type constraints.
						if ((this.get_ExcludedSubtrees(I).FBase.NameType == TSBGeneralName.gnRFC822Name) && SBUtils.__Global.CompareContent(Subj.get_OIDs(J), SBConstants.__Global.SB_CERT_OID_EMAIL) && this.EMailAddressCorresponds(this.get_ExcludedSubtrees(I).FBase.FRFC822Name, SBRDN.__Global.GetRDNStringValue(Subj, J)))
						{
#line 527 "SBCertificateExtensions.pas"
							result = false;
#line 528 "SBCertificateExtensions.pas"
							break;
						}
					}
					
#line 531 "SBCertificateExtensions.pas"
					if (result && this.get_ExcludedSubtrees(I).FBase.NameType == TSBGeneralName.gnDirectoryName)
					{
#line 532 "SBCertificateExtensions.pas"
						// The whole subject DN is compared once for each directory-name exclusion,
						// after its email attributes have been checked.
						result = !this.DirectoryNameCorresponds(this.get_ExcludedSubtrees(I).FBase.DirectoryName, Subj);
					}
					
#line 534 "SBCertificateExtensions.pas"
					if (!result)
					{
#line 535 "SBCertificateExtensions.pas"
						break;
					}
				}
				
#line 538 "SBCertificateExtensions.pas"
				if (! result)
				{
#line 539 "SBCertificateExtensions.pas"
					return result;
				}
				else
				{
#line 541 "SBCertificateExtensions.pas"
					if (this.PermittedCount > 0)
					{
#line 542 "SBCertificateExtensions.pas"
						// As in the branch above, a non-empty permitted list requires at least one
						// match, here drawn only from subject email attributes or the DN.
						result = false;
#line 544 "SBCertificateExtensions.pas"
						for (int index_6 = 0, stop_6 = this.PermittedCount - 1; index_6 <= stop_6; index_6++)
						{
#line 544 "SBCertificateExtensions.pas"
							I = index_6;
#line 546 "SBCertificateExtensions.pas"
							for (int index_7 = 0, stop_7 = Subj.Count - 1; index_7 <= stop_7; index_7++)
							{
#line 546 "SBCertificateExtensions.pas"
								J = index_7;
#line 547 "SBCertificateExtensions.pas"
								if ((this[I].FBase.NameType == TSBGeneralName.gnRFC822Name) && SBUtils.__Global.CompareContent(Subj.get_OIDs(J), SBConstants.__Global.SB_CERT_OID_EMAIL) && this.EMailAddressCorresponds(this[I].FBase.FRFC822Name, SBRDN.__Global.GetRDNStringValue(Subj, J)))
								{
#line 549 "SBCertificateExtensions.pas"
									result = true;
#line 550 "SBCertificateExtensions.pas"
									break;
								}
							}
							
#line 553 "SBCertificateExtensions.pas"
							if (!result && this[I].FBase.NameType == TSBGeneralName.gnDirectoryName)
							{
#line 554 "SBCertificateExtensions.pas"
								result = this.DirectoryNameCorresponds(this[I].FBase.DirectoryName, Subj);
							}
							
#line 556 "SBCertificateExtensions.pas"
							if (result)
							{
#line 557 "SBCertificateExtensions.pas"
								break;
							}
						}
					}
				}
			}
		
#line 565 "SBCertificateExtensions.pas"
			return result;
		}
		
		/// <summary>
		/// Frees the constraint at Index and then removes its slot. Later entries shift down by
		/// one, so their indices change.
		/// </summary>
		public void RemovePermitted(int Index)
		{
#line 569 "SBCertificateExtensions.pas"
			(this.FPermittedList[Index] as TElNameConstraint).Free();
#line 570 "SBCertificateExtensions.pas"
			this.FPermittedList.RemoveAt(Index);
		}
		
		/// <summary>
		/// Frees and removes one excluded entry. Later entries shift down by one, as in
		/// RemovePermitted.
		/// </summary>
		public void RemoveExcluded(int Index)
		{
#line 574 "SBCertificateExtensions.pas"
			(this.FExcludedList[Index] as TElNameConstraint).Free();
#line 575 "SBCertificateExtensions.pas"
			this.FExcludedList.RemoveAt(Index);
		}
		
		// TElNameConstraintsExtension properties
		
		[System.Runtime.CompilerServices.IndexerName("PermittedSubtrees")]
		public TElNameConstraint this[int Index]
		{
			// The default indexer exposes only permitted subtrees. Excluded ones are reached
			// through get_ExcludedSubtrees.
			get { return this.GetPermittedSubtrees(Index); }
		}
		
		public TElNameConstraint get_ExcludedSubtrees(int Index)
		{
#line 355 "SBCertificateExtensions.pas"
			return this.GetExcludedSubtrees(Index);
		}
		
		/// <summary>
		/// Assigning a count resizes the list, freeing entries or creating empty ones, as
		/// SetPermittedCount does.
		/// </summary>
		public int PermittedCount
		{
			get { return this.GetPermittedCount(); }
			set { this.SetPermittedCount(value); }
		}
		
		public int ExcludedCount
		{
			get { return this.GetExcludedCount(); }
			set { this.SetExcludedCount(value); }
		}
		
		/// <summary>
		/// Every element of Tag must be a SEQUENCE. Each one becomes a new constraint: its base
		/// name is loaded from the first field, then an optional primitive [0] (0x80) sets Minimum
		/// (default 0), then an optional primitive [1] (0x81) sets Maximum. Example: SEQUENCE {
		/// name, [0] 2 } gives Minimum 2 and leaves Maximum at 0.
		/// </summary>
		public void LoadSubtrees(TElASN1ConstrainedTag Tag, SBLists.ArrayList List)
		{
#line 391 "SBCertificateExtensions.pas"
			for (int index_8 = 0, stop_8 = Tag.Count - 1; index_8 <= stop_8; index_8++)
			{
#line 391 "SBCertificateExtensions.pas"
				int I = index_8;
#line 392 "SBCertificateExtensions.pas"
				if (Tag.GetField(I).CheckType((Byte)(0x30), true))
				{
#line 394 "SBCertificateExtensions.pas"
					// The constraint is appended before its fields are read, and Ind is the index
					// that Add returns, used to reach it.
					int Ind = List.Add(new TElNameConstraint());
#line 395 "SBCertificateExtensions.pas"
					TElASN1ConstrainedTag Tag2 = (TElASN1ConstrainedTag)Tag.GetField(I);
#line 396 "SBCertificateExtensions.pas"
					int Cnt = 0;
#line 397 "SBCertificateExtensions.pas"
					// An empty SEQUENCE leaves a constraint with a blank base name and both bounds
					// at their initial values.
					if (Cnt < Tag2.Count)
					{
#line 397 "SBCertificateExtensions.pas"
						(List[Ind] as TElNameConstraint).FBase.LoadFromTag(Tag2.GetField(Cnt));
#line 398 "SBCertificateExtensions.pas"
						Cnt = Cnt + 1;
#line 399 "SBCertificateExtensions.pas"
						if ((Cnt < Tag2.Count) && Tag2.GetField(Cnt).CheckType((Byte)(0x80), false))
						{
#line 400 "SBCertificateExtensions.pas"
							(List[Ind] as TElNameConstraint).FMinimum = SBASN1Tree.__Global.ASN1ReadInteger(Tag2.GetField(Cnt));
#line 401 "SBCertificateExtensions.pas"
							Cnt = Cnt + 1;
						}
						else
						{
#line 403 "SBCertificateExtensions.pas"
							(List[Ind] as TElNameConstraint).FMinimum = 0;
						}
						// When [1] is absent, FMaximum keeps the value it was created with.
						if ((Cnt < Tag2.Count) && Tag2.GetField(Cnt).CheckType((Byte)(0x81), false))
						{
#line 405 "SBCertificateExtensions.pas"
							(List[Ind] as TElNameConstraint).FMaximum = SBASN1Tree.__Global.ASN1ReadInteger(Tag2.GetField(Cnt));
						}
					}
				}
				else
				{
#line 408 "SBCertificateExtensions.pas"
					// Raises on a non-SEQUENCE element. Constraints appended for earlier elements
					// stay in the list.
					this.RaiseInvalidExtensionError();
				}
			}
		}
		
		
	}
	
	
	/// <summary>
	/// Holds one subtree entry: a general name that it owns, plus the minimum and maximum read from
	/// the encoding.
	/// </summary>
	public class TElNameConstraint : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElGeneralName FBase;
		protected internal int FMinimum;
		protected internal int FMaximum;
		
		public TElNameConstraint() : base()
		{
#line 99 "SBCertificateExtensions.pas"
			// Base is created here and owned by this object, so Base is never null before Destroy.
			this.FBase = new TElGeneralName();
		}
		
		public override void Destroy()
		{
#line 113 "SBCertificateExtensions.pas"
			// Frees the owned general name before base.Destroy, and leaves FBase null afterwards.
			Object Obj = this.FBase;
#line 113 "SBCertificateExtensions.pas"
			SBUtils.__Global.FreeAndNil(ref Obj);
#line 113 "SBCertificateExtensions.pas"
			this.FBase = (TElGeneralName) Obj;
#line 114 "SBCertificateExtensions.pas"
			base.Destroy();
		}
		
		
		
		/// <summary>
		/// There is no setter. Callers change the name in place through the object returned here.
		/// </summary>
		public TElGeneralName Base
		{
			get { return this.FBase; }
		}
		
		public int Minimum
		{
			get { return this.FMinimum; }
			set { this.FMinimum = value; }
		}
		
		public int Maximum
		{
			get { return this.FMaximum; }
			set { this.FMaximum = value; }
		}
	}
	
	
	// Policy constraints extension implementation per RFC 2459.
	// ===========================================================
	public class TElPolicyConstraintsExtension : TElCustomExtension
	{
		/// <summary>
		/// Both values are 0 after Clear. An encoded zero gives the same 0, so an absent field and
		/// an explicit zero look alike.
		/// </summary>
		protected internal int FRequireExplicitPolicy;
		protected internal int FInhibitPolicyMapping;
		protected internal override void Clear()
		{
#line 959 "SBCertificateExtensions.pas"
			this.FRequireExplicitPolicy = 0;
#line 960 "SBCertificateExtensions.pas"
			this.FInhibitPolicyMapping = 0;
		}
		
		protected internal override Byte[] GetOID()
		{
#line 965 "SBCertificateExtensions.pas"
			Byte[] result = default(Byte[]);
#line 965 "SBCertificateExtensions.pas"
			result = (Byte[])__Global.SB_CERT_OID_POLICY_CONSTRAINTS;
#line 966 "SBCertificateExtensions.pas"
			return result;
		}
		
		
		protected internal override void SetOID(Byte[] Value)
		{
#line 970 "SBCertificateExtensions.pas"
		}
		
		/// <summary>
		/// Expects one SEQUENCE holding an optional primitive [0] (0x80) for requireExplicitPolicy
		/// and then an optional primitive [1] (0x81) for inhibitPolicyMapping. A field that is
		/// absent keeps whatever value it had before this call.
		/// </summary>
		protected internal override void SetValue(Byte[] Value)
		{
#line 974 "SBCertificateExtensions.pas"
			TElASN1ConstrainedTag Tag = default(TElASN1ConstrainedTag);

			
			
#line 977 "SBCertificateExtensions.pas"
			base.SetValue(Value);
#line 979 "SBCertificateExtensions.pas"
			Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (Tag.LoadFromBuffer(Value))
				{
					if ((Tag.Count == 1) && Tag.GetField(0).CheckType((Byte)(0x30), true))
					{
#line 983 "SBCertificateExtensions.pas"
						TElASN1ConstrainedTag Tag2 = (TElASN1ConstrainedTag)Tag.GetField(0);
#line 984 "SBCertificateExtensions.pas"
						int Cnt = 0;
						// Cnt moves past [0] only when [0] is present, so a lone [1] is found at
						// index 0.
						if ((Cnt < Tag2.Count) && Tag2.GetField(Cnt).CheckType((Byte)(0x80), false))
						{
							// load requireExplicit
#line 986 "SBCertificateExtensions.pas"
							this.FRequireExplicitPolicy = SBASN1Tree.__Global.ASN1ReadInteger(Tag2.GetField(Cnt));
#line 987 "SBCertificateExtensions.pas"
							Cnt = Cnt + 1;
						}
						if ((Cnt < Tag2.Count) && Tag2.GetField(Cnt).CheckType((Byte)(0x81), false))
						{
							// load inhibitPolicyMapping
#line 989 "SBCertificateExtensions.pas"
							this.FInhibitPolicyMapping = SBASN1Tree.__Global.ASN1ReadInteger(Tag2.GetField(Cnt));
						}
					}
					else
					{
#line 991 "SBCertificateExtensions.pas"
						this.RaiseInvalidExtensionError();
					}
				}
				else
				{
#line 994 "SBCertificateExtensions.pas"
					this.RaiseInvalidExtensionError();
				}
			}
			finally
			{
				Object Obj = Tag;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Tag = (TElASN1ConstrainedTag) Obj;
			}
		}
		
		
		
		// TElPolicyConstraintsExtension constructor
		// -------------------------------------------------------------------------
		public TElPolicyConstraintsExtension() : base()
		{
		}
		
		// TElPolicyConstraintsExtension properties
		
		public int RequireExplicitPolicy
		{
			get { return this.FRequireExplicitPolicy; }
			set { this.FRequireExplicitPolicy = value; }
		}
		
		public int InhibitPolicyMapping
		{
			get { return this.FInhibitPolicyMapping; }
			set { this.FInhibitPolicyMapping = value; }
		}
	}
	
	
	// Extended key usage extension implementation.
	// ============================================
	public class TElExtendedKeyUsageExtension : TElCustomExtension
	{
		/// <summary>
		/// Each flag stands for one well-known usage OID. Any OID outside that set is kept as raw
		/// bytes in FCustomUsages.
		/// </summary>
		protected internal bool FServerAuthentication;
		protected internal bool FClientAuthentication;
		protected internal bool FCodeSigning;
		protected internal bool FEmailProtection;
		protected internal bool FTimeStamping;
		protected internal bool FOCSPSigning;
		protected internal bool FSmartCardLogon;
		protected internal bool FKeyPurposeClientAuth;
		protected internal bool FKeyPurposeKDC;
		protected internal SBLists.TElByteArrayList FCustomUsages;
		
		/// <summary>
		/// Resets all nine flags and empties the custom list, so a following load starts from
		/// nothing.
		/// </summary>
		protected internal override void Clear()
		{
#line 123 "SBCertificateExtensions.pas"
			this.FServerAuthentication = false;
#line 124 "SBCertificateExtensions.pas"
			this.FClientAuthentication = false;
#line 125 "SBCertificateExtensions.pas"
			this.FCodeSigning = false;
#line 126 "SBCertificateExtensions.pas"
			this.FEmailProtection = false;
#line 127 "SBCertificateExtensions.pas"
			this.FTimeStamping = false;
#line 128 "SBCertificateExtensions.pas"
			this.FOCSPSigning = false;
#line 129 "SBCertificateExtensions.pas"
			this.FSmartCardLogon = false;
#line 130 "SBCertificateExtensions.pas"
			this.FKeyPurposeClientAuth = false;
#line 131 "SBCertificateExtensions.pas"
			this.FKeyPurposeKDC = false;
#line 132 "SBCertificateExtensions.pas"
			this.ClearCustomUsages();
		}
		
		protected internal override Byte[] GetOID()
		{
#line 137 "SBCertificateExtensions.pas"
			Byte[] result = default(Byte[]);
#line 137 "SBCertificateExtensions.pas"
			result = (Byte[])__Global.SB_CERT_OID_EXTENDED_KEY_USAGE;
#line 138 "SBCertificateExtensions.pas"
			return result;
		}
		
		
		protected internal override void SetOID(Byte[] Value)
		{
#line 142 "SBCertificateExtensions.pas"
		}
		
		/// <summary>
		/// Expects one SEQUENCE made up only of OID elements (tag 0x06). A known OID sets its flag,
		/// and any other OID is appended to the custom list. A non-OID element raises. Flags set by
		/// earlier elements stay set, and repeated unknown OIDs are stored once per occurrence.
		/// </summary>
		protected internal override void SetValue(Byte[] Value)
		{
			base.SetValue(Value);
#line 146 "SBCertificateExtensions.pas"
			TElASN1ConstrainedTag Tag = default(TElASN1ConstrainedTag);
#line 147 "SBCertificateExtensions.pas"
			int I;
#line 148 "SBCertificateExtensions.pas"
			Byte[] Oid = SBUtils.__Global.EmptyArray();

			
			
#line 151 "SBCertificateExtensions.pas"
			Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (Tag.LoadFromBuffer(Value))
				{
					if ((Tag.Count == 1) && Tag.GetField(0).CheckType((Byte)(0x30), true))
					{
#line 155 "SBCertificateExtensions.pas"
						// The bound is taken once from the outer sequence's field count, and each
						// element is read by its index.
						for (int index_0 = 0, stop_0 = ((TElASN1ConstrainedTag)Tag.GetField(0)).Count - 1; index_0 <= stop_0; index_0++)
						{
#line 155 "SBCertificateExtensions.pas"
							I = index_0;
#line 156 "SBCertificateExtensions.pas"
							if (((TElASN1ConstrainedTag)Tag.GetField(0)).GetField(I).CheckType((Byte)(0x06), false))
							{
#line 158 "SBCertificateExtensions.pas"
								Oid = ((TElASN1SimpleTag)((TElASN1ConstrainedTag)Tag.GetField(0)).GetField(I)).Content;
#line 160 "SBCertificateExtensions.pas"
								// The if-else chain means each OID sets at most one flag. Only
								// when no constant matches does the OID go to the custom list.
								if (SBUtils.__Global.CompareContent(Oid, SBConstants.__Global.SB_OID_SERVER_AUTH))
								{
#line 161 "SBCertificateExtensions.pas"
									this.FServerAuthentication = true;
								}
								else if (SBUtils.__Global.CompareContent(Oid, SBConstants.__Global.SB_OID_CLIENT_AUTH))
								{
#line 163 "SBCertificateExtensions.pas"
									this.FClientAuthentication = true;
								}
								else if (SBUtils.__Global.CompareContent(Oid, SBConstants.__Global.SB_OID_CODE_SIGNING))
								{
#line 165 "SBCertificateExtensions.pas"
									this.FCodeSigning = true;
								}
								else if (SBUtils.__Global.CompareContent(Oid, SBConstants.__Global.SB_OID_EMAIL_PROT))
								{
#line 167 "SBCertificateExtensions.pas"
									this.FEmailProtection = true;
								}
								else if (SBUtils.__Global.CompareContent(Oid, SBConstants.__Global.SB_OID_TIME_STAMPING))
								{
#line 169 "SBCertificateExtensions.pas"
									this.FTimeStamping = true;
								}
								else if (SBUtils.__Global.CompareContent(Oid, SBConstants.__Global.SB_OID_OCSP_SIGNING))
								{
#line 171 "SBCertificateExtensions.pas"
									this.FOCSPSigning = true;
								}
								else if (SBUtils.__Global.CompareContent(Oid, SBConstants.__Global.SB_OID_SMART_CARD_LOGON))
								{
#line 173 "SBCertificateExtensions.pas"
									this.FSmartCardLogon = true;
								}
								else if (SBUtils.__Global.CompareContent(Oid, SBConstants.__Global.SB_OID_KEY_PURPOSE_CLIENT_AUTH))
								{
#line 175 "SBCertificateExtensions.pas"
									this.FKeyPurposeClientAuth = true;
								}
								else if (SBUtils.__Global.CompareContent(Oid, SBConstants.__Global.SB_OID_KEY_PURPOSE_KDC))
								{
#line 177 "SBCertificateExtensions.pas"
									this.FKeyPurposeKDC = true;
								}
								else
								{
#line 179 "SBCertificateExtensions.pas"
									// Known OIDs never reach this list, so it holds only usages
									// without a dedicated flag.
									this.FCustomUsages.Add(Oid);
								}
							}
							else
							{
#line 181 "SBCertificateExtensions.pas"
								this.RaiseInvalidExtensionError();
							}
						}
					}
					else
					{
#line 183 "SBCertificateExtensions.pas"
						this.RaiseInvalidExtensionError();
					}
				}
				else
				{
#line 185 "SBCertificateExtensions.pas"
					this.RaiseInvalidExtensionError();
				}
			}
			finally
			{
				Object Obj = Tag;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Tag = (TElASN1ConstrainedTag) Obj;
			}
		}
		
		
		
		/// <summary>
		/// Counts each set flag as one and adds the number of custom OIDs. Example:
		/// ServerAuthentication and ClientAuthentication set with two custom OIDs gives 4.
		/// </summary>
		protected internal int GetTotalUsageCount()
		{
#line 190 "SBCertificateExtensions.pas"
			int result = default(int);
#line 191 "SBCertificateExtensions.pas"
			result = this.GetCustomUsageCount() + ((ServerAuthentication ? 1 : 0)) + ((ClientAuthentication ? 1 : 0)) + ((CodeSigning ? 1 : 0)) + ((EmailProtection ? 1 : 0)) + ((TimeStamping ? 1 : 0)) + ((OCSPSigning ? 1 : 0)) + ((SmartCardLogon ? 1 : 0)) + ((KeyPurposeClientAuth ? 1 : 0)) + ((KeyPurposeKDC ? 1 : 0));
#line 192 "SBCertificateExtensions.pas"
			return result;
		}
		
		protected internal int GetCustomUsageCount()
		{
#line 196 "SBCertificateExtensions.pas"
			int result = default(int);
#line 196 "SBCertificateExtensions.pas"
			result = this.FCustomUsages.Count;
#line 197 "SBCertificateExtensions.pas"
			return result;
		}
		
		
		
		/// <summary>
		/// Returns a copy of the stored OID, so changes to the result do not reach the extension.
		/// An index outside 0..Count-1 throws EElCertificateError.
		/// </summary>
		public Byte[] GetCustomUsage(int Index)
		{
#line 201 "SBCertificateExtensions.pas"
			Byte[] result = default(Byte[]);
#line 205 "SBCertificateExtensions.pas"
			if ((Index >= 0) && Index < this.FCustomUsages.Count)
			{
#line 207 "SBCertificateExtensions.pas"
				result = SBUtils.__Global.CloneArray(this.FCustomUsages[Index]);
			}
			else
			{
#line 210 "SBCertificateExtensions.pas"
				throw new SBBaseClasses.EElCertificateError("List index out of bounds");
			}
#line 212 "SBCertificateExtensions.pas"
			return result;
		}
		
		/// <summary>
		/// Stores a copy of Value, so later changes to the caller's array do not affect the stored
		/// usage. It uses the same bounds check as GetCustomUsage.
		/// </summary>
		public void SetCustomUsage(int Index, Byte[] Value)
		{
#line 216 "SBCertificateExtensions.pas"
			if ((Index >= 0) && Index < this.FCustomUsages.Count)
			{
#line 218 "SBCertificateExtensions.pas"
				this.FCustomUsages[Index] = SBUtils.__Global.CloneArray(Value);
			}
			else
			{
#line 221 "SBCertificateExtensions.pas"
				throw new SBBaseClasses.EElCertificateError("List index out of bounds");
			}
		}
		
		// TElExtendedKeyUsageExtension constructor
		// ----------------------------------------------------------------------------
		public TElExtendedKeyUsageExtension() : base()
		{
#line 105 "SBCertificateExtensions.pas"
			// The custom list exists from construction on, and Clear, SetValue and the accessors
			// all rely on it.
			this.FCustomUsages = new SBLists.TElByteArrayList();
		}
		
		// ----------------------------------------------------------------------------
		public override void Destroy()
		{
#line 114 "SBCertificateExtensions.pas"
			// Frees the custom list and nulls the field before base.Destroy.
			Object Obj = this.FCustomUsages;
#line 114 "SBCertificateExtensions.pas"
			SBUtils.__Global.FreeAndNil(ref Obj);
#line 114 "SBCertificateExtensions.pas"
			this.FCustomUsages = (SBLists.TElByteArrayList) Obj;
#line 115 "SBCertificateExtensions.pas"
			base.Destroy();
		}
		
		// TElExtendedKeyUsageExtension methods
		
		public int AddCustomUsage(Byte[] UsageOID)
		{
#line 231 "SBCertificateExtensions.pas"
			// Returns the index reported by the list's Add. An OID that has its own flag is still
			// added here as a custom usage, not mapped to the flag.
			int result = default(int);
#line 231 "SBCertificateExtensions.pas"
			result = this.FCustomUsages.Add(UsageOID);
#line 232 "SBCertificateExtensions.pas"
			return result;
		}
		
		public void RemoveCustomUsage(int Index)
		{
			// Rejects an index outside 0..Count-1 with EElCertificateError before deleting, and
			// later entries then shift down by one.
			if (Index < 0 || Index >= this.FCustomUsages.Count)
			{
#line 237 "SBCertificateExtensions.pas"
				throw new SBBaseClasses.EElCertificateError("List index out of bounds");
			}
			this.FCustomUsages.Delete(Index);
		}
		
		public void ClearCustomUsages()
		{
#line 244 "SBCertificateExtensions.pas"
			// Empties only the custom list. The nine flags are left as they are.
			this.FCustomUsages.Clear();
		}
		
		// TElExtendedKeyUsageExtension properties
		
		public int TotalUsageCount
		{
			get { return this.GetTotalUsageCount(); }
		}
		
		public bool ServerAuthentication
		{
			get { return this.FServerAuthentication; }
			set { this.FServerAuthentication = value; }
		}
		
		public bool ClientAuthentication
		{
			get { return this.FClientAuthentication; }
			set { this.FClientAuthentication = value; }
		}
		
		public bool CodeSigning
		{
			get { return this.FCodeSigning; }
			set { this.FCodeSigning = value; }
		}
		
		public bool EmailProtection
		{
			get { return this.FEmailProtection; }
			set { this.FEmailProtection = value; }
		}
		
		public bool TimeStamping
		{
			get { return this.FTimeStamping; }
			set { this.FTimeStamping = value; }
		}
		
		public bool OCSPSigning
		{
			get { return this.FOCSPSigning; }
			set { this.FOCSPSigning = value; }
		}
		
		public bool SmartCardLogon
		{
			get { return this.FSmartCardLogon; }
			set { this.FSmartCardLogon = value; }
		}
		
		public bool KeyPurposeClientAuth
		{
			get { return this.FKeyPurposeClientAuth; }
			set { this.FKeyPurposeClientAuth = value; }
		}
		
		public bool KeyPurposeKDC
		{
			get { return this.FKeyPurposeKDC; }
			set { this.FKeyPurposeKDC = value; }
		}
		
		[System.Runtime.CompilerServices.IndexerName("CustomUsages")]
		public byte[] this[int Index]
		{
			// The default indexer exposes only custom usages and copies in both directions through
			// GetCustomUsage and SetCustomUsage.
			get { return this.GetCustomUsage(Index); }
			set { this.SetCustomUsage(Index, value); }
		}
		
		public int CustomUsageCount
		{
			get { return this.GetCustomUsageCount(); }
		}
	}
	
	
	// Netscape cert type implementation.
	// =============================================
	public class TElNetscapeCertTypeExtension : TElCustomExtension
	{
		/// <summary>
		/// A bit mask built from the encoded bit string. Encoded bits 0x80, 0x40, 0x20 and 0x10
		/// become 1, 2, 4 and 8, and encoded bits 0x04, 0x02 and 0x01 become 16, 32 and 64.
		/// </summary>
		protected internal int FCertType;
		
		protected internal override void Clear()
		{
#line 721 "SBCertificateExtensions.pas"
			// Clears the base state as well, then zeroes the mask.
			base.Clear();
#line 722 "SBCertificateExtensions.pas"
			this.FCertType = 0;
		}
		
		/// <summary>
		/// Expects one primitive BIT STRING (tag 0x03) and reads only the first data byte of its
		/// content. Each recognised bit is ORed into CertType without clearing it first, so bits
		/// from an earlier value remain. Encoded bit 0x08 has no mapping. Example: a data byte of
		/// 0xA0 adds 1 and 4, giving 5 from a zero start.
		/// </summary>
		protected internal override void SetValue(Byte[] Value)
		{
#line 727 "SBCertificateExtensions.pas"
			TElASN1ConstrainedTag Tag = default(TElASN1ConstrainedTag);
#line 728 "SBCertificateExtensions.pas"
			byte UsageFlag;

			
			
#line 731 "SBCertificateExtensions.pas"
			base.SetValue(Value);
#line 733 "SBCertificateExtensions.pas"
			Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (Tag.LoadFromBuffer(Value))
				{
					if (Tag.Count == 1 && Tag.GetField(0).CheckType((Byte)(0x03), false))
					{
#line 737 "SBCertificateExtensions.pas"
						// In a BIT STRING the first content byte counts the unused bits, so the
						// flags are in byte 1. Content of one byte or less gives no flags.
						if (((((TElASN1SimpleTag)Tag.GetField(0)).Content != null) ? ((System.Array)((TElASN1SimpleTag)Tag.GetField(0)).Content).Length : 0) > 1)
						{
							UsageFlag = ((TElASN1SimpleTag)Tag.GetField(0)).Content[1];
						}
						else
						{
							UsageFlag = 0;
						}
#line 738 "SBCertificateExtensions.pas"
						if ((UsageFlag & (Byte)(0x80)) == (Byte)(0x80))
						{
#line 739 "SBCertificateExtensions.pas"
							this.CertType = this.CertType | 1;
						}
#line 740 "SBCertificateExtensions.pas"
						if ((UsageFlag & (Byte)(0x40)) == (Byte)(0x40))
						{
#line 741 "SBCertificateExtensions.pas"
							this.CertType = this.CertType | 2;
						}
#line 742 "SBCertificateExtensions.pas"
						if ((UsageFlag & (Byte)(0x20)) == (Byte)(0x20))
						{
#line 743 "SBCertificateExtensions.pas"
							this.CertType = this.CertType | 4;
						}
#line 744 "SBCertificateExtensions.pas"
						if ((UsageFlag & (Byte)(0x10)) == (Byte)(0x10))
						{
#line 745 "SBCertificateExtensions.pas"
							this.CertType = this.CertType | 8;
						}
#line 746 "SBCertificateExtensions.pas"
						if ((UsageFlag & (Byte)(0x04)) == (Byte)(0x04))
						{
#line 747 "SBCertificateExtensions.pas"
							this.CertType = this.CertType | 16;
						}
#line 748 "SBCertificateExtensions.pas"
						if ((UsageFlag & (Byte)(0x02)) == (Byte)(0x02))
						{
#line 749 "SBCertificateExtensions.pas"
							this.CertType = this.CertType | 32;
						}
#line 750 "SBCertificateExtensions.pas"
						if ((UsageFlag & (Byte)(0x01)) == (Byte)(0x01))
						{
#line 751 "SBCertificateExtensions.pas"
							this.CertType = this.CertType | 64;
						}
					}
					else
					{
#line 752 "SBCertificateExtensions.pas"
						this.RaiseInvalidExtensionError();
					}
				}
				else
				{
#line 754 "SBCertificateExtensions.pas"
					this.RaiseInvalidExtensionError();
				}
			}
			finally
			{
				Object Obj = Tag;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Tag = (TElASN1ConstrainedTag) Obj;
			}
		}
		
		
		
		// TElNetscapeCertTypeExtension constructor
		// --------------------------------------------------------------------
		public TElNetscapeCertTypeExtension() : base()
		{
		}
		
		// TElNetscapeCertTypeExtension properties
		
		public int CertType
		{
			get { return this.FCertType; }
			set { this.FCertType = value; }
		}
	}
	
	
	// Netscape netscape-comment extension implementation.
	// ===================================================
	public class TElNetscapeComment : TElNetscapeString
	{
		// TElNetscapeComment constructor
		// ------------------------------------------------------------
		public TElNetscapeComment() : base()
		{
		}
	}
	
	
	
	
}
