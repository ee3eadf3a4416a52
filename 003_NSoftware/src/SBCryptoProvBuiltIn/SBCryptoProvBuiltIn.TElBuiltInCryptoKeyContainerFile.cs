/*
 * Holds a container of key, object and attribute entries, plus a default protection record and a
 * random 16-byte identifier, and converts it to and from an ASN.1 tree of five SEQUENCEs. Loading
 * runs LoadFromFile, then LoadFromStream, then ProcessFile, which resets state and refills the
 * three lists through ReadKeys, ReadObjects and ReadAttributes. SaveFile writes the same layout
 * back. Each entry heads a chain of encapsulated elements linked through InnerElement, and the
 * protect, unprotect and touch helpers walk those chains. Password prompts go to three events, and
 * file access goes through a replaceable file-system adapter that falls back to a disk adapter.
 */
using System;
using System.Collections.Generic;
using SBASN1Tree;
using SBUtils;
using SBLists;
using SBBaseClasses;
using SBCustomFSAdapter;
using SBDumper;
using SBRandom;
using SBDiskFSAdapter;
using SBCryptoProv;

namespace SBCryptoProvBuiltIn
{
	public partial class TElBuiltInCryptoKeyContainerFile : TSBDisposableBase
	{
		/// <summary>
		/// Provider handed to the default protection record and to every entry this container
		/// creates.
		/// </summary>
		protected internal TElCustomCryptoProvider FCryptoProvider;
		/// <summary>
		/// The constructor and Reset fill this with 16 random bytes, ProcessFile replaces it with
		/// the value read from the file, and the ContainerUID setter accepts any array.
		/// </summary>
		protected internal byte[] FContainerUID;
		/// <summary>
		/// Owned here and freed in Destroy. Loaded and added entries receive this object as
		/// InheritedProtection, and AddProtection copies settings into it with Assign instead of
		/// replacing it, so those references stay valid.
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerFileProtectionInfo FDefProtectionInfo;
		/// <summary>
		/// The three lists own their entries: RemoveKey, RemoveObject and RemoveAttribute free an
		/// entry before dropping it.
		/// </summary>
		protected internal ArrayList FKeys;
		protected internal ArrayList FObjects;
		protected internal ArrayList FAttributes;
		protected internal bool FAutoLockProtections;
		protected internal bool FAutoProtectChangedElements;
		/// <summary>
		/// Called by the Request* methods, which return false when the matching handler is
		/// unassigned.
		/// </summary>
		protected internal TSBCKSFProtectionPasswordNeededEvent FOnProtectionPasswordNeeded;
		protected internal TSBCKSFUnprotectionPasswordNeededEvent FOnUnprotectionPasswordNeeded;
		protected internal TSBCKSFUnprotectionPasswordInvalidEvent FOnUnprotectionPasswordInvalid;
		/// <summary>
		/// Created by the constructor and freed in Destroy, and used whenever FFileSystemAdapter is
		/// null.
		/// </summary>
		protected internal TElCustomFileSystemAdapter FDefaultFSAdapter;
		/// <summary>
		/// Set by the user and never freed here; when non-null it overrides FDefaultFSAdapter.
		/// </summary>
		protected internal TElCustomFileSystemAdapter FFileSystemAdapter;
		protected internal void ProcessFile(TElASN1ConstrainedTag Root)
		{
			// Reset runs first, so the previous entries are freed before any format check below
			// can throw.
			this.Reset();
			// The root must hold exactly five constructed SEQUENCEs, in order: header, default
			// protection, keys, objects and attributes. This is the layout SaveFile writes.
			if (Root.Count != 5 || !Root.GetField(0).CheckType((0x30), true) || !Root.GetField(1).CheckType((0x30), true) || !Root.GetField(2).CheckType((0x30), true) || !Root.GetField(3).CheckType((0x30), true) || !Root.GetField(4).CheckType((0x30), true))
			{
				this.RaiseUnsupportedFormatException();
			}
			
			TElASN1ConstrainedTag Seq0 = (TElASN1ConstrainedTag)(Root.GetField(0));
			// The header is two OCTET STRINGs: the magic first, then the container identifier.
			if (Seq0.Count != 2 || !Seq0.GetField(0).CheckType((0x04), false) || !Seq0.GetField(1).CheckType((0x04), false))
				this.RaiseUnsupportedFormatException();
			// The first OCTET STRING must equal GetMagic byte for byte.
			if (!SBUtils.__Global.CompareContent(((TElASN1SimpleTag)(Seq0.GetField(0))).Content, this.GetMagic()))
				this.RaiseUnsupportedFormatException();
			// The identifier is taken at whatever length the file stores, replacing the random one
			// that Reset made.
			FContainerUID = ((TElASN1SimpleTag)(Seq0.GetField(1))).Content;
			this.ReadProtectionInfo(((TElASN1ConstrainedTag)(Root.GetField(1))), FDefProtectionInfo);
			this.ReadKeys((TElASN1ConstrainedTag)(Root.GetField(2)));
			this.ReadObjects((TElASN1ConstrainedTag)(Root.GetField(3)));
			this.ReadAttributes((TElASN1ConstrainedTag)(Root.GetField(4)));
			return;
			
		}
		
		/// <summary>
		/// When ProtInfo is FDefProtectionInfo, as in ProcessFile, the record is passed to
		/// LoadFromTag as its own parent as well.
		/// </summary>
		protected internal void ReadProtectionInfo(TElASN1ConstrainedTag Tag, TElBuiltInCryptoKeyContainerFileProtectionInfo ProtInfo)
		{
			ProtInfo.LoadFromTag(Tag, FDefProtectionInfo);
		}
		
		/// <summary>
		/// Adds one key entry for each constructed SEQUENCE child and skips children of any other
		/// type without error. If a child's LoadFromTag throws, the exception is written to the
		/// dumper at debug level when one is active, the entry is freed and left out, and the loop
		/// moves to the next child.
		/// </summary>
		protected internal void ReadKeys(TElASN1ConstrainedTag Tag)
		{
			// The list tag itself must be a SEQUENCE, or the load fails with 88125.
			if (Tag.TagId != (0x30))
				this.RaiseUnsupportedFormatException();
			for (int i = 0; i < Tag.Count; i++)
			{
				if (Tag.GetField(i).CheckType((0x30), true))
				{
					TElBuiltInCryptoKeyContainerFileKeyInfo Info = new TElBuiltInCryptoKeyContainerFileKeyInfo(FCryptoProvider, this);
					try
					{
						Info.InheritedProtection = FDefProtectionInfo;
						Info.LoadFromTag((TElASN1ConstrainedTag)(Tag.GetField(i)));
						FKeys.Add(Info);
					}
					catch (Exception E)
					{
						if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) 
						{
							SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug,this.InternalObjectID,"Base","SBCryptoProvBuiltIn","TElBuiltInCryptoKeyContainerFile","ReadKeys",E);
						}
						object Obj = Info;
						SBUtils.__Global.FreeAndNil(ref Obj);
					}
				}
			}
		}
		
		/// <summary>
		/// Follows the same pattern as ReadKeys, filling FObjects with object entries and dropping
		/// any that fail to load.
		/// </summary>
		protected internal void ReadObjects(TElASN1ConstrainedTag Tag)
		{
			if (Tag.TagId != (0x30))
				this.RaiseUnsupportedFormatException();
			for (int i = 0; i < Tag.Count; i++)
			{
				if (Tag.GetField(i).CheckType((0x30), true))
				{
					TElBuiltInCryptoKeyContainerFileObjectInfo Info = new TElBuiltInCryptoKeyContainerFileObjectInfo(FCryptoProvider, this);
					try
					{
						Info.InheritedProtection = FDefProtectionInfo;
						Info.LoadFromTag((TElASN1ConstrainedTag)(Tag.GetField(i)));
						FObjects.Add(Info);
					}
					catch (Exception E)
					{
						if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) 
						{
							SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug,this.InternalObjectID,"Base","SBCryptoProvBuiltIn","TElBuiltInCryptoKeyContainerFile","ReadObjects",E);
						}
						object Obj = Info;
						SBUtils.__Global.FreeAndNil(ref Obj);
					}
				}
			}
		}
		
		/// <summary>
		/// Follows the same pattern as ReadKeys, filling FAttributes with attribute entries and
		/// dropping any that fail to load.
		/// </summary>
		protected internal void ReadAttributes(TElASN1ConstrainedTag Tag)
		{
			if (Tag.TagId != (0x30))
				this.RaiseUnsupportedFormatException();
			for (int i = 0; i < Tag.Count; i++)
			{
				if (Tag.GetField(i).CheckType((0x30), true))
				{
					TElBuiltInCryptoKeyContainerFileAttributeInfo Info = new TElBuiltInCryptoKeyContainerFileAttributeInfo(FCryptoProvider, this);
					try
					{
						Info.InheritedProtection = FDefProtectionInfo;
						Info.LoadFromTag((TElASN1ConstrainedTag)(Tag.GetField(i)));
						FAttributes.Add(Info);
					}
					catch (Exception E)
					{
						if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) 
						{
							SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug,this.InternalObjectID,"Base","SBCryptoProvBuiltIn","TElBuiltInCryptoKeyContainerFile","ReadAttributes",E);
						}
						object Obj = Info;
						SBUtils.__Global.FreeAndNil(ref Obj);
					}
				}
			}
		}
		
		/// <summary>
		/// Rebuilds Root from scratch. An empty list still produces an empty SEQUENCE, so the
		/// five-field count that ProcessFile checks is kept.
		/// </summary>
		protected internal void SaveFile(TElASN1ConstrainedTag Root)
		{
			Root.Clear();
			Root.TagId = (0x30);
			// AddField(true) returns the index of a new constructed child, and GetField turns that
			// index into the tag to fill.
			TElASN1ConstrainedTag Seq = (TElASN1ConstrainedTag)(Root.GetField(Root.AddField(true)));
			Seq.TagId = (0x30);
			{
				TElASN1SimpleTag MagicTag = (TElASN1SimpleTag)(Seq.GetField(Seq.AddField(false)));
				MagicTag.TagId = (0x04);
				MagicTag.Content = GetMagic();
			}
			{
				TElASN1SimpleTag UIDTag = (TElASN1SimpleTag)(Seq.GetField(Seq.AddField(false)));
				UIDTag.TagId = (0x04);
				UIDTag.Content = FContainerUID;
			}
			Seq = (TElASN1ConstrainedTag)(Root.GetField(Root.AddField(true)));
			Seq.TagId = (0x30);
			FDefProtectionInfo.SaveToTag(Seq);
			Seq = (TElASN1ConstrainedTag)(Root.GetField(Root.AddField(true)));
			Seq.TagId = (0x30);
			// Each key gets its own child SEQUENCE, which the entry's SaveToTag fills. List order
			// is file order, so indexes survive a save and load.
			for (int i = 0; i < FKeys.Count; i++)
			{
				TElASN1ConstrainedTag TmpSeq = (TElASN1ConstrainedTag)(Seq.GetField(Seq.AddField(true)));
				((TElBuiltInCryptoKeyContainerFileKeyInfo)(FKeys[i])).SaveToTag(TmpSeq);
			}
			Seq = (TElASN1ConstrainedTag)(Root.GetField(Root.AddField(true)));
			Seq.TagId = (0x30);
			for (int i = 0; i < FObjects.Count; i++)
			{
				TElASN1ConstrainedTag TmpSeq = (TElASN1ConstrainedTag)(Seq.GetField(Seq.AddField(true)));
				((TElBuiltInCryptoKeyContainerFileObjectInfo)(FObjects[i])).SaveToTag(TmpSeq);
			}
			Seq = (TElASN1ConstrainedTag)(Root.GetField(Root.AddField(true)));
			Seq.TagId = (0x30);
			for (int i = 0; i < FAttributes.Count; i++)
			{
				TElASN1ConstrainedTag TmpSeq = (TElASN1ConstrainedTag)(Seq.GetField(Seq.AddField(true)));
				((TElBuiltInCryptoKeyContainerFileAttributeInfo)(FAttributes[i])).SaveToTag(TmpSeq);
			}
		}
		
		/// <summary>
		/// Builds a new 6-byte array on each call. SaveFile writes it as the first header field and
		/// ProcessFile compares against it, so a caller that changes the result does not affect
		/// later calls.
		/// </summary>
		protected internal byte[] GetMagic()
		{
			byte[] Result = new byte[0];
			SBUtils.__Global.SetLength(ref Result, 6);
			Result[0] = 0xaa;
			Result[1] = 0xda;
			Result[2] = 0xed;
			Result[3] = 0xae;
			Result[4] = 0x01;
			Result[5] = 0x00;
			return Result;
			
		}
		
		protected internal void RaiseUnsupportedFormatException()
		{
			// Uses code 88125, the same code LoadFromStream raises when the stream does not parse.
			throw new EElBuiltInCryptoKeyContainerFileError(88125,"Unsupported container format");
		}
		
		/// <summary>
		/// An out-of-range index makes the ArrayList indexer throw ArgumentOutOfRangeException, and
		/// GetObject and GetAttribute behave the same way.
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerFileKeyInfo GetKey(int Index)
		{
			TElBuiltInCryptoKeyContainerFileKeyInfo Result = (TElBuiltInCryptoKeyContainerFileKeyInfo)(FKeys[Index]);
			return Result;
		}
		
		protected internal TElBuiltInCryptoKeyContainerFileObjectInfo GetObject(int Index)
		{
			TElBuiltInCryptoKeyContainerFileObjectInfo Result = (TElBuiltInCryptoKeyContainerFileObjectInfo)(FObjects[Index]);
			return Result;
		}
		
		protected internal TElBuiltInCryptoKeyContainerFileAttributeInfo GetAttribute(int Index)
		{
			TElBuiltInCryptoKeyContainerFileAttributeInfo Result = (TElBuiltInCryptoKeyContainerFileAttributeInfo)(FAttributes[Index]);
			return Result;
		}
		
		protected internal int GetKeyCount()
		{
			int Result = FKeys.Count;
			return Result;
		}
		
		protected internal int GetObjectCount()
		{
			int Result = FObjects.Count;
			return Result;
		}
		
		protected internal int GetAttributeCount()
		{
			int Result = FAttributes.Count;
			return Result;
		}
		
		/// <summary>
		/// Clears both out-parameters, then asks OnProtectionPasswordNeeded. Accepted starts true,
		/// so a handler that supplies a password without touching it counts as accepting. With no
		/// handler the result is false and both strings stay empty.
		/// </summary>
		protected internal bool RequestProtectionPassword(TElBuiltInCryptoKeyContainerFileEncapsulatedElement Element, TElBuiltInCryptoKeyContainerFileProtectionInfo Prot, ref string Password, 
			ref string PasswordHint)
		{
			bool Result = 
			false;
			Password = "";
			PasswordHint = "";
			bool Accepted;
			if (FOnProtectionPasswordNeeded != null)
			{
				Accepted = true;
				FOnProtectionPasswordNeeded(this, Element, Prot, ref Password, ref PasswordHint, ref Accepted);
				Result = Accepted;
			}
			else
				Result = false;
			return Result;
			
		}
		
		/// <summary>
		/// Passes the hint stored in Prot to the handler. As in RequestProtectionPassword, Accepted
		/// defaults to true and an unassigned event gives false with an empty password.
		/// </summary>
		protected internal bool RequestUnprotectionPassword(TElBuiltInCryptoKeyContainerFileEncapsulatedElement Element, TElBuiltInCryptoKeyContainerFileProtectionInfo Prot, ref string Password)
		{
			bool Result = 
			false;
			Password = "";
			bool Accepted;
			if (FOnUnprotectionPasswordNeeded != null)
			{
				Accepted = true;
				FOnUnprotectionPasswordNeeded(this, Element, Prot, Prot.FPasswordHint, ref Password, ref Accepted);
				Result = Accepted;
			}
			else
				Result = false;
			return Result;
			
		}
		
		/// <summary>
		/// TryAgain starts false, so a handler must set it to ask for another attempt, and with no
		/// handler the answer is false.
		/// </summary>
		protected internal bool RequestAnotherUnprotectionAttempt(TElBuiltInCryptoKeyContainerFileEncapsulatedElement Element, TElBuiltInCryptoKeyContainerFileProtectionInfo Prot)
		{
			bool Result = 
			false;
			bool TryAgain;
			if (FOnUnprotectionPasswordInvalid != null)
			{
				TryAgain = false;
				FOnUnprotectionPasswordInvalid(this, Element, Prot, ref TryAgain);
				Result = TryAgain;
			}
			else
				Result = false;
			return Result;
			
		}
		
		/// <summary>
		/// Collects the chain from the outermost element inward, then protects from the innermost
		/// outward, so an inner element is protected before the element that wraps it. After
		/// protecting element i, the loop touches element i-1 before it reaches and checks it. For
		/// chain A→B→C where only C changed, C is protected, B is touched and checked next, then A.
		/// With UpdateAlreadyProtected every element is protected.
		/// </summary>
		protected internal void ProtectElementChain(TElBuiltInCryptoKeyContainerFileEncapsulatedElement RootElem, bool UpdateAlreadyProtected)
		{
			ArrayList Items = new ArrayList();
			try
			{
				for (TElBuiltInCryptoKeyContainerFileEncapsulatedElement Elem = RootElem; Elem != null; Elem = Elem.InnerElement)
				{
					Items.Add(Elem);
				}
				for (int i = Items.Count - 1; i >= 0; i--)
				{
					if ((((TElBuiltInCryptoKeyContainerFileEncapsulatedElement)(Items[i])).FChanged) || UpdateAlreadyProtected)
					{
						((TElBuiltInCryptoKeyContainerFileEncapsulatedElement)(Items[i])).Protect(UpdateAlreadyProtected);
						if (i > 0)
							((TElBuiltInCryptoKeyContainerFileEncapsulatedElement)(Items[i - 1])).Touch();
					}
				}
			}
			finally
			{
				// The temporary list is freed in finally, so it goes even if a Protect call
				// throws.
				object Obj = Items;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Items = (ArrayList)Obj;
			}
		}
		
		/// <summary>
		/// Walks outer to inner and skips elements already unprotected, so repeating the call does
		/// not unprotect anything twice.
		/// </summary>
		protected internal void UnprotectElementChain(TElBuiltInCryptoKeyContainerFileEncapsulatedElement RootElem)
		{
			for (TElBuiltInCryptoKeyContainerFileEncapsulatedElement Elem = RootElem; Elem != null; Elem = Elem.InnerElement)
			{
				if (Elem.IsProtected && !Elem.IsUnprotected)
					Elem.Unprotect();
			}
		}
		
		/// <summary>
		/// Touches only elements with ProtType 1, the value WrapWithInheritedProtection gives to
		/// elements that follow the container's default protection.
		/// </summary>
		private static void TouchInheritedElements(TElBuiltInCryptoKeyContainerFileEncapsulatedElement Elem)
		{
			for (TElBuiltInCryptoKeyContainerFileEncapsulatedElement Item = Elem; Item != null; Item = Item.InnerElement)
			{
				if (Item.Protection.ProtType == 1)
					Item.Touch();
			}
		}
		
		/// <summary>
		/// ChangeProtection calls this after the default record changes, so every element tied to
		/// that record is touched for the next protect pass.
		/// </summary>
		protected internal void TouchAllElementsWithDefProtection()
		{
			for (int i = 0; i < FKeys.Count; i++)
			{
				TouchInheritedElements(((TElBuiltInCryptoKeyContainerFileKeyInfo)(FKeys[i])).FEncapsulatedElement);
			}
			for (int i = 0; i < FObjects.Count; i++)
			{
				TouchInheritedElements(((TElBuiltInCryptoKeyContainerFileObjectInfo)(FObjects[i])).FEncapsulatedElement);
			}
			for (int i = 0; i < FAttributes.Count; i++)
			{
				TouchInheritedElements(((TElBuiltInCryptoKeyContainerFileAttributeInfo)(FAttributes[i])).FEncapsulatedElement);
			}
		}
		
		/// <summary>
		/// A user adapter takes precedence. Assigning null brings back the disk adapter, so the
		/// FileSystemAdapter getter returns that adapter rather than null.
		/// </summary>
		protected internal TElCustomFileSystemAdapter CurrentFSAdapter()
		{
			TElCustomFileSystemAdapter Result = 
			null;
			if (FFileSystemAdapter == null)
				Result = FDefaultFSAdapter;
			else
				Result = FFileSystemAdapter;
			return Result;
			
		}
		
		protected internal void SetFileSystemAdapter(TElCustomFileSystemAdapter Value)
		{
			FFileSystemAdapter = Value;
		}
		
		protected internal TElCustomFileSystemAdapter GetFileSystemAdapter()
		{
			TElCustomFileSystemAdapter Result = this.CurrentFSAdapter();
			return Result;
		}
		
		/// <summary>
		/// Starts empty, with a random 16-byte identifier, both auto flags set to true and its own
		/// disk adapter as fallback.
		/// </summary>
		public TElBuiltInCryptoKeyContainerFile(TElCustomCryptoProvider CryptoProv) : base()
		{
			FCryptoProvider = CryptoProv;
			FDefProtectionInfo = new TElBuiltInCryptoKeyContainerFileProtectionInfo(FCryptoProvider, this);
			FKeys = new ArrayList();
			FObjects = new ArrayList();
			FAttributes = new ArrayList();
			// The array is sized to 16 first because SBRndGenerate fills the existing buffer over
			// its whole length.
			SBUtils.__Global.SetLength(ref FContainerUID, 16);
			SBRandom.__Global.SBRndGenerate(FContainerUID, 0, FContainerUID != null ? FContainerUID.Length : 0);
			FAutoLockProtections = true;
			FAutoProtectChangedElements = true;
			FFileSystemAdapter = null;
			FDefaultFSAdapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
		}

        public override void Destroy()
		{
			// Reset frees every entry while FDefProtectionInfo, which the entries reference, still
			// exists. Only the default adapter is freed, not one the user supplied.
			this.Reset();
			object Obj = FDefaultFSAdapter;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FDefaultFSAdapter = (TElCustomFileSystemAdapter)Obj;
			Obj = FDefProtectionInfo;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FDefProtectionInfo = (TElBuiltInCryptoKeyContainerFileProtectionInfo)Obj;
			Obj = FKeys;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FKeys = (ArrayList)Obj;
			Obj = FObjects;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FObjects = (ArrayList)Obj;
			Obj = FAttributes;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FAttributes = (ArrayList)Obj;
			base.Destroy();
		}
		
		public void LoadFromStream(System.IO.Stream Stream)
		{
			// The parsed tree is temporary and is freed in finally on both success and failure.
			TElASN1ConstrainedTag Root = new TElASN1ConstrainedTag();
			try
			{
				if (!Root.LoadFromStream(Stream, 0))
					throw new EElBuiltInCryptoKeyContainerFileError(88125,"Unsupported container format");
				// ProcessFile is called only when the top level is exactly one constructed
				// SEQUENCE.
				if (Root.Count == 1 && Root.GetField(0).CheckType((0x30), true))
				{
					this.ProcessFile((TElASN1ConstrainedTag)(Root.GetField(0)));
				}
			}
			finally
			{
				object Obj = Root;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Root = (TElASN1ConstrainedTag)Obj;
			}
		}
		
		public void SaveToStream(System.IO.Stream Stream)
		{
			TElASN1ConstrainedTag Root = new TElASN1ConstrainedTag();
			try
			{
				// SaveFile clears Root and sets its tag again, so setting it here repeats that
				// step.
				Root.TagId = (0x30);
				this.SaveFile(Root);
				Root.SaveToStream(Stream);
			}
			finally
			{
				object Obj = Root;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Root = (TElASN1ConstrainedTag)Obj;
			}
		}
		
		public void LoadFromFile(string Filename)
		{
			TElCustomFileSystemAdapter Adapter;
			System.IO.Stream FS = 
			null;
			Adapter = this.CurrentFSAdapter();
			// Opens for reading with deny-write sharing. A non-zero adapter code is raised with
			// the file name before the try, when there is no stream to free.
			int FSError = Adapter.GetFileStream(Filename, 1u, TSBFileShareMode.ssmDenyWrite, ref FS);
			if (FSError != 0)
				SBCustomFSAdapter.__Global.RaiseVFSAdapterError(FSError, Filename);
			try
			{
				this.LoadFromStream(FS);
			}
			finally
			{
				// The stream is freed after loading whether or not LoadFromStream threw.
				object Obj = FS;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FS = (System.IO.Stream)Obj;
			}
		}
		
		public void SaveToFile(string Filename)
		{
			TElCustomFileSystemAdapter Adapter;
			System.IO.Stream FS = 
			null;
			Adapter = this.CurrentFSAdapter();
			// Opens for saving with exclusive sharing, and a non-zero adapter code is raised
			// before any stream exists.
			int FSError = Adapter.GetFileStream(Filename, 4u, TSBFileShareMode.ssmExclusive, ref FS);
			if (FSError != 0)
				SBCustomFSAdapter.__Global.RaiseVFSAdapterError(FSError, Filename);
			try
			{
				this.SaveToStream(FS);
			}
			finally
			{
				object Obj = FS;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FS = (System.IO.Stream)Obj;
			}
		}
		
		/// <summary>
		/// Gives the container a new random identifier, resets the default protection and frees
		/// every key, object and attribute entry.
		/// </summary>
		public void Reset()
		{
			SBUtils.__Global.SetLength(ref FContainerUID, 16);
			SBRandom.__Global.SBRndGenerate(FContainerUID, 0, FContainerUID != null ? FContainerUID.Length : 0);
			FDefProtectionInfo.Reset();
			this.ClearKeys();
			this.ClearObjects();
			this.ClearAttributes();
		}
		
		/// <summary>
		/// Builds a temporary password protection record and hands it to AddProtection, which
		/// copies it with Assign. The record is then freed in finally, even if InitPassword or
		/// AddProtection throws.
		/// </summary>
		public void AddPasswordProtection(int S2KAlgorithm, int EncryptionAlgorithm, int HashAlgorithm)
		{
			TElBuiltInCryptoKeyContainerFileProtectionInfo Info = new TElBuiltInCryptoKeyContainerFileProtectionInfo(FCryptoProvider, this, null);
			try
			{
				Info.InitPassword(	S2KAlgorithm, EncryptionAlgorithm, HashAlgorithm);
				this.AddProtection(Info);
			}
			finally
			{
				object Obj = Info;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Info = (TElBuiltInCryptoKeyContainerFileProtectionInfo)Obj;
			}
		}
		
		public void AddPasswordProtection()
		{
			// Calls the three-argument overload with built-in S2K, encryption and hash algorithm
			// constants.
			this.AddPasswordProtection(0x7252, 0x7007, 0x7104);
		}
		
		/// <summary>
		/// Only allowed while the default protection has ProtType 0, otherwise it throws 88132. A
		/// Prot of type 0 does nothing, type 1 throws 88128, and anything other than 2 throws
		/// 88126. For type 2, every entry gets a new outer element through
		/// WrapWithInheritedProtection before the default record takes Prot's settings, so the
		/// caller keeps ownership of Prot.
		/// </summary>
		public void AddProtection(TElBuiltInCryptoKeyContainerFileProtectionInfo Prot)
		{
			if (FDefProtectionInfo.ProtType != 0)
				throw new EElBuiltInCryptoKeyContainerFileError(88132,"Element is already protected");
			if (Prot.FProtType == 0)
				return;
			if (Prot.FProtType == 1)
				throw new EElBuiltInCryptoKeyContainerFileError(88128,"Protection information is not available");
			else if (Prot.FProtType != 2)
				throw new EElBuiltInCryptoKeyContainerFileError(88126,"Unsupported protection");
			for (int i = 0; i < this.KeyCount; i++)
			{
				WrapWithInheritedProtection(this[(i)]);
			}
			for (int i = 0; i < this.ObjectCount; i++)
			{
				WrapWithInheritedProtection(this.get_Objects((i)));
			}
			for (int i = 0; i < this.AttributeCount; i++)
			{
				WrapWithInheritedProtection(this.get_Attributes((i)));
			}
			FDefProtectionInfo.Assign(Prot);
		}
		
		public void ChangeProtection(TElBuiltInCryptoKeyContainerFileProtectionInfo Prot, bool KeepSecurityParameters)
		{
			// A default protection that is locked and not yet unlocked is unlocked before anything
			// else changes.
			if (FDefProtectionInfo.IsLocked() && !FDefProtectionInfo.IsUnlocked())
				FDefProtectionInfo.Unlock();
			if (KeepSecurityParameters)
			{
				// When security parameters are kept, moving from a non-null protection to a null
				// one is refused with 88145.
				if (Prot.IsNull() && !FDefProtectionInfo.IsNull())
					throw new EElBuiltInCryptoKeyContainerFileError(88145,"Protection cannot be changed");
				FDefProtectionInfo.Init(Prot, true);
			}
			else
			{
				// Every chain is unprotected while the old settings are still in place. After
				// Init, every element with ProtType 1 is touched so that the next protect pass
				// uses the new settings.
				this.UnprotectAll();
				FDefProtectionInfo.Init(Prot, false);
				this.TouchAllElementsWithDefProtection();
			}
		}
		
		/// <summary>
		/// Uses the current default record as the source and keeps the security parameters.
		/// </summary>
		public void ChangeProtection()
		{
			this.ChangeProtection(FDefProtectionInfo, true);
		}
		
		/// <summary>
		/// Does nothing when ProtType is already 0. Otherwise it sends a null record through the
		/// full unprotect path of ChangeProtection and frees the temporary record in finally.
		/// </summary>
		public void RemoveProtection()
		{
			if (FDefProtectionInfo.ProtType != 0)
			{
				TElBuiltInCryptoKeyContainerFileProtectionInfo Prot =
				new TElBuiltInCryptoKeyContainerFileProtectionInfo(null, null);
				try
				{
					Prot.InitNull();
					this.ChangeProtection(Prot, false);
				}
				finally
				{
					object Obj = Prot;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Prot = (TElBuiltInCryptoKeyContainerFileProtectionInfo)Obj;
				}
			}
		}

		/// <summary>
		/// Runs ProtectElementChain on every key, object and attribute chain.
		/// UpdateAlreadyProtected makes it protect elements that have not changed too.
		/// </summary>
		public void ProtectAll(bool UpdateAlreadyProtected)
		{
			for (int i = 0; i < FKeys.Count; i++)
			{
				this.ProtectElementChain(((TElBuiltInCryptoKeyContainerFileKeyInfo)(FKeys[i])).FEncapsulatedElement, UpdateAlreadyProtected);
			}
			for (int i = 0; i < FObjects.Count; i++)
			{
				this.ProtectElementChain(((TElBuiltInCryptoKeyContainerFileObjectInfo)(FObjects[i])).FEncapsulatedElement, UpdateAlreadyProtected);
			}
			for (int i = 0; i < FAttributes.Count; i++)
			{
				this.ProtectElementChain(((TElBuiltInCryptoKeyContainerFileAttributeInfo)(FAttributes[i])).FEncapsulatedElement, UpdateAlreadyProtected);
			}
		}
		
		/// <summary>
		/// Unprotects every element of every entry that is protected and not yet unprotected.
		/// </summary>
		public void UnprotectAll()
		{
			for (int i = 0; i < FKeys.Count; i++)
			{
				this.UnprotectElementChain(((TElBuiltInCryptoKeyContainerFileKeyInfo)(FKeys[i])).FEncapsulatedElement);
			}
			for (int i = 0; i < FObjects.Count; i++)
			{
				this.UnprotectElementChain(((TElBuiltInCryptoKeyContainerFileObjectInfo)(FObjects[i])).FEncapsulatedElement);
			}
			for (int i = 0; i < FAttributes.Count; i++)
			{
				this.UnprotectElementChain(((TElBuiltInCryptoKeyContainerFileAttributeInfo)(FAttributes[i])).FEncapsulatedElement);
			}
		}
		
		/// <summary>
		/// Returns the new entry's index in FKeys. The entry and its element both point at the
		/// default protection, and the element is marked changed so the next protect pass covers
		/// it.
		/// </summary>
		public int AddKey()
		{
			TElBuiltInCryptoKeyContainerFileKeyInfo Info = new TElBuiltInCryptoKeyContainerFileKeyInfo(FCryptoProvider, this);
			Info.InheritedProtection = FDefProtectionInfo;
			Info.EncapsulatedElement.FInheritedProtection = FDefProtectionInfo;
			Info.EncapsulatedElement.FChanged = true;
			int Result = FKeys.Add(Info);
			return Result;
		}
		
		/// <summary>
		/// Same as AddKey for FObjects, returning the object entry's index.
		/// </summary>
		public int AddObject()
		{
			TElBuiltInCryptoKeyContainerFileObjectInfo Info = new
				TElBuiltInCryptoKeyContainerFileObjectInfo(FCryptoProvider, this);
			Info.InheritedProtection = FDefProtectionInfo;
			Info.EncapsulatedElement.FInheritedProtection = FDefProtectionInfo;
			Info.EncapsulatedElement.FChanged = true;
			int Result = FObjects.Add(Info);
			return Result;
		}
		
		/// <summary>
		/// Same as AddKey for FAttributes, returning the attribute entry's index.
		/// </summary>
		public int AddAttribute()
		{
			TElBuiltInCryptoKeyContainerFileAttributeInfo Info = new
				TElBuiltInCryptoKeyContainerFileAttributeInfo(FCryptoProvider, this);
			Info.InheritedProtection = FDefProtectionInfo;
			Info.EncapsulatedElement.FInheritedProtection = FDefProtectionInfo;
			Info.EncapsulatedElement.FChanged = true;
			int Result = FAttributes.Add(Info);
			return Result;
		}
		
		/// <summary>
		/// RemoveAt runs in finally, so the slot is dropped even if Free throws, and the list does
		/// not keep a freed entry.
		/// </summary>
		public void RemoveKey(int Index)
		{
			try
			{
				((TElBuiltInCryptoKeyContainerFileKeyInfo)(FKeys[Index])).Free();
			}
			finally
			{
				FKeys.RemoveAt(Index);
			}
		}
		
		public void RemoveObject(int Index)
		{
			try
			{
				((TElBuiltInCryptoKeyContainerFileObjectInfo)(FObjects[Index])).Free();
			}
			finally
			{
				FObjects.RemoveAt(Index);
			}
		}
		
		public void RemoveAttribute(int Index)
		{
			try
			{
				((TElBuiltInCryptoKeyContainerFileAttributeInfo)(FAttributes[Index])).Free();
			}
			finally
			{
				FAttributes.RemoveAt(Index);
			}
		}
		
		/// <summary>
		/// Removes index 0 until the list is empty, and each removal frees its entry.
		/// </summary>
		public void ClearKeys()
		{
			while (this.KeyCount > 0)
				this.RemoveKey(0);
		}
		
		public void ClearObjects()
		{
			while (this.ObjectCount > 0)
				this.RemoveObject(0);
		}
		
		public void ClearAttributes()
		{
			while (this.AttributeCount > 0)
				this.RemoveAttribute(0);
		}
		
		/// <summary>
		/// The getter returns the stored array itself, not a copy, so changing its bytes changes
		/// the identifier that SaveFile writes.
		/// </summary>
		public byte[] ContainerUID
		{
			get
			{
				byte[] Result = FContainerUID;
				return Result;
			}
			set
			{
				FContainerUID = value;
			}
		}
		
		/// <summary>
		/// Read-only, but the record returned is the live object that every entry shares.
		/// </summary>
		public TElBuiltInCryptoKeyContainerFileProtectionInfo DefProtectionInfo
		{
			get
			{
				TElBuiltInCryptoKeyContainerFileProtectionInfo Result = FDefProtectionInfo;
				return Result;
			}
		}
		
		/// <summary>
		/// IndexerName exposes this indexer as Keys to other .NET languages, while C# callers use
		/// this[i].
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Keys")]
		public TElBuiltInCryptoKeyContainerFileKeyInfo this[int Index]
		{
			get
			{
				TElBuiltInCryptoKeyContainerFileKeyInfo Result = this.GetKey(Index);
				return Result;
			}
		}
		/// <summary>
		/// Method form of object access, used by AddProtection alongside the Keys indexer.
		/// </summary>
		public TElBuiltInCryptoKeyContainerFileObjectInfo get_Objects(int Index)
		{
			TElBuiltInCryptoKeyContainerFileObjectInfo Result = this.GetObject(Index);
			return Result;
		}
		public TElBuiltInCryptoKeyContainerFileAttributeInfo get_Attributes(int Index)
		{
			TElBuiltInCryptoKeyContainerFileAttributeInfo Result = this.GetAttribute(Index);
			return Result;
		}
		
		public int KeyCount
		{
			get
			{
				int Result = this.GetKeyCount();
				return Result;
			}
		}
		
		public int ObjectCount
		{
			get
			{
				int Result = this.GetObjectCount();
				return Result;
			}
		}
		
		public int AttributeCount
		{
			get
			{
				int Result = this.GetAttributeCount();
				return Result;
			}
		}
		
		public bool AutoLockProtections
		{
			get
			{
				bool Result = FAutoLockProtections;
				return Result;
			}
			set
			{
				FAutoLockProtections = value;
			}
		}

		public bool AutoProtectChangedElements
		{
			get
			{
				bool Result = FAutoProtectChangedElements;
				return Result;
			}
			set
			{
				FAutoProtectChangedElements = value;
			}
		}
		
		/// <summary>
		/// The getter goes through CurrentFSAdapter, so it returns the disk adapter when no adapter
		/// was set.
		/// </summary>
		public TElCustomFileSystemAdapter FileSystemAdapter
		{
			get
			{
				TElCustomFileSystemAdapter Result = this.GetFileSystemAdapter();
				return Result;
			}
			set
			{
				this.SetFileSystemAdapter(value);
			}
		}

		/// <summary>
		/// Handlers are combined, so several may subscribe. They run in order, each sees the ref
		/// values left by the one before it, and the last one's values are returned.
		/// </summary>
		public event TSBCKSFProtectionPasswordNeededEvent OnProtectionPasswordNeeded
		{
			add { FOnProtectionPasswordNeeded = (TSBCKSFProtectionPasswordNeededEvent)Delegate.Combine(FOnProtectionPasswordNeeded, value); }
			remove { FOnProtectionPasswordNeeded = (TSBCKSFProtectionPasswordNeededEvent)Delegate.Remove(FOnProtectionPasswordNeeded, value); }
		}

		public event TSBCKSFUnprotectionPasswordNeededEvent OnUnprotectionPasswordNeeded
		{
			add { FOnUnprotectionPasswordNeeded = (TSBCKSFUnprotectionPasswordNeededEvent)Delegate.Combine(FOnUnprotectionPasswordNeeded, value); }
			remove { FOnUnprotectionPasswordNeeded = (TSBCKSFUnprotectionPasswordNeededEvent)Delegate.Remove(FOnUnprotectionPasswordNeeded, value); }
		}

		public event TSBCKSFUnprotectionPasswordInvalidEvent OnUnprotectionPasswordInvalid
		{
			add { FOnUnprotectionPasswordInvalid = (TSBCKSFUnprotectionPasswordInvalidEvent)Delegate.Combine(FOnUnprotectionPasswordInvalid, value); }
			remove { FOnUnprotectionPasswordInvalid = (TSBCKSFUnprotectionPasswordInvalidEvent)Delegate.Remove(FOnUnprotectionPasswordInvalid, value); }
		}
	}
}
