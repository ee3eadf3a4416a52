/*
 * Holds SSH public-key attributes as an ordered list of name, value and mandatory-flag records,
 * with index-based getters and setters. It also defines the exception type and numeric status
 * codes for the public-key code. Each record is a TPubKeyAttr kept in an ArrayList: Add appends
 * one, Remove and Clear drop them, and every accessor finds an entry by position. The Names
 * indexer and the get_/set_ method pairs expose the same lookups in indexed-property form.
 */
using System;
using System.Runtime.CompilerServices;
using SBSSHPubKeyCommon;
using SBBaseClasses;
using SBUtils;
using SBErrorConsts;
using SBStrUtils;
using SBSSHHandlers;
using SBSSHConstants;
using SBSSHTypes;
using SBSSHStatus;
using SBSSHChannels;
using SBSSHPacket;
using SBSSHExtentions;
using SBSSHTunnelCommon;
using SBSSHCommon;
using SBSSHCommon;
using SBLists;

namespace SBSSHPubKeyCommon
{
	public class TElSSHPublicKeyAttributes : TSBDisposableBase
	{
		/// <summary>
		/// Holds only TPubKeyAttr objects, since Add is the only place entries are created; the
		/// accessors rely on this when they cast each element.
		/// </summary>
		protected ArrayList FAttrs;
		
		protected int GetCount()
		{
			int result = FAttrs.Count;
			return result;
		}

		public string GetAttrName(int i)
		{
			// The index comes straight from the caller; one outside 0..Count-1 makes ArrayList
			// throw ArgumentOutOfRangeException.
			string result = (FAttrs[i] as TPubKeyAttr).FName;
			return result;
		}

		public string GetAttrValue(int i)
		{
			string result = (FAttrs[i] as TPubKeyAttr).FValue;
			return result;
		}

		public bool GetAttrMandatory(int i)
		{
			bool result = (FAttrs[i] as TPubKeyAttr).FMandatory;
			return result;
		}

		public void SetAttrName(int i, string v)
		{
			(FAttrs[i] as TPubKeyAttr).FName = v;
		}

		public void SetAttrValue(int i, string v)
		{
			(FAttrs[i] as TPubKeyAttr).FValue = v;
		}

		public void SetAttrMandatory(int i, bool v)
		{
			(FAttrs[i] as TPubKeyAttr).FMandatory = v;
		}
		
		public TElSSHPublicKeyAttributes()
			: base()
		{
			FAttrs = new ArrayList();
		}
		
		/// <summary>
		/// The list is released through FreeAndNil's by-reference form before the base destroy
		/// runs; the attribute records go with it.
		/// </summary>
		public override void Destroy()
		{
			object attrs = FAttrs;
			SBUtils.__Global.FreeAndNil(ref attrs);
			FAttrs = (ArrayList)attrs;
			base.Destroy();
		}

		public void Add(string AName, string AValue, bool AMandatory = false)
		{
			// The new entry's index is the old Count, for example 2 when two attributes were
			// already present. The record is filled right after being added, with no call in
			// between.
			TPubKeyAttr attr = new TPubKeyAttr();
			FAttrs.Add(attr);
			attr.FName = AName;
			attr.FValue = AValue;
			attr.FMandatory = AMandatory;
		}
		
		/// <summary>
		/// Removing shifts every later entry down one place, so an index taken before a removal may
		/// then point to a different attribute.
		/// </summary>
		public void Remove(int Index)
		{
			FAttrs.RemoveAt(Index);
		}
		
		public void Clear()
		{
			FAttrs.Clear();
		}

		public int Count
		{
			get
			{
				return GetCount();
			}
		}

		/// <summary>
		/// IndexerName makes this indexer appear as Names to other .NET languages; it reads and
		/// writes only the attribute name.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Names")]
		public string this[int Index]
		{
			get
			{
				return GetAttrName(Index);
			}
			set
			{
				SetAttrName(Index, value);
			}
		}
		
		/// <summary>
		/// Marked SpecialName so these get_/set_ pairs, and the Mandatory pair below, read and
		/// write an entry's value and mandatory flag in indexed-property style.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public string get_Values(int Index)
		{
			return GetAttrValue(Index);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void set_Values(int Index, string value)
		{
			SetAttrValue(Index, value);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool get_Mandatory(int Index)
		{
			return GetAttrMandatory(Index);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void set_Mandatory(int Index, bool value)
		{
			SetAttrMandatory(Index, value);
		}
	}

	/// <summary>
	/// Exception for public-key errors; every constructor only forwards its message, error codes,
	/// format parameters or inner exception to ESecureBlackboxError.
	/// </summary>
	public class EElSSHPublicKeyError : ESecureBlackboxError
	{
		public EElSSHPublicKeyError(string AMessage)
			: base(AMessage)
		{
		}
		
		public EElSSHPublicKeyError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage)
		{
		}
		
		public EElSSHPublicKeyError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElSSHPublicKeyError(int AErrorCode, string AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElSSHPublicKeyError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		public EElSSHPublicKeyError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElSSHPublicKeyError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElSSHPublicKeyError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElSSHPublicKeyError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElSSHPublicKeyError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElSSHPublicKeyError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElSSHPublicKeyError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElSSHPublicKeyError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElSSHPublicKeyError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElSSHPublicKeyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElSSHPublicKeyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElSSHPublicKeyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElSSHPublicKeyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElSSHPublicKeyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
	
	public class __Global
	{
		/// <summary>
		/// Status codes run from 0 to 9; 0 means success and each other value names one kind of
		/// failure.
		/// </summary>
		public const int SSH_PUBLICKEY_SUCCESS = 0;
		
		public const int SSH_PUBLICKEY_ACCESS_DENIED = 1;
		
		public const int SSH_PUBLICKEY_STORAGE_EXCEEDED = 2;
		
		public const int SSH_PUBLICKEY_VERSION_NOT_SUPPORTED = 3;
		
		public const int SSH_PUBLICKEY_KEY_NOT_FOUND = 4;
		
		public const int SSH_PUBLICKEY_KEY_NOT_SUPPORTED = 5;
		
		public const int SSH_PUBLICKEY_KEY_ALREADY_PRESENT = 6;
		
		public const int SSH_PUBLICKEY_GENERAL_FAILURE = 7;
		
		public const int SSH_PUBLICKEY_REQUEST_NOT_SUPPORTED = 8;
		
		public const int SSH_PUBLICKEY_ATTRIBUTE_NOT_SUPPORTED = 9;
		
		/// <summary>
		/// Buffer size of 16384 bytes, which is 16 KiB.
		/// </summary>
		public const int BUFFER_SIZE = 16384;
	}
	
	public class Unit : __Global
	{
	}

	/// <summary>
	/// Plain record for one attribute; TElSSHPublicKeyAttributes reads and writes its fields
	/// directly because both are in the same assembly.
	/// </summary>
	internal class TPubKeyAttr
	{
		protected internal string FName;
		protected internal string FValue;
		protected internal bool FMandatory;
	}
}
