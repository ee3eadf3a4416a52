/*
 * Defines error codes, version numbers and text constants for vCard and vCalendar handling, an
 * exception type, and a three-level in-memory model of directory-info content. A list holds
 * properties, and each property holds a name, a value and named attributes. Ownership runs
 * downward: a list frees every property it holds on Clear or Destroy, and a property frees every
 * attribute on Destroy. The Remove methods only unlink an item and leave freeing it to the caller.
 * Index lookups return null when out of range instead of throwing. Every loop is a counted
 * do-while behind a bounds guard, so empty collections skip the body.
 */
using System;
using System.Collections;
using SBUtils;
using SBBaseFileStream;
using SBStrUtils;
using SBBaseClasses;
using SBVCard;
using SBRandom;
using SBCustomCertStorage;
using SBLDAPUtils;
using SBLDAP;
using SBLists;
using SBCryptoProv;

namespace SBVCard
{
	public class __Global
	{
	
		public const int SB_VCARDCAL_ERROR_VERSION = (int)(1);
		public const int SB_VCARDCAL_ERROR_FORMAT = (int)(2);
		public const int SB_VCARDCAL_ERROR_INTERNAL = (int)(3);
		public const int SB_VCARDCAL_ERROR_NON_EXPANDABLE = (int)(4);
		public const int SB_VCARDCAL_ERROR_UNSUPPORTED_VERSION = (int)(5);
		/// <summary>
		/// Version numbers 0, 1 and 2 follow the order of the version strings 2.1, 3.0 and 4.0
		/// below, and -1 marks a version that is not known.
		/// </summary>
		public const int SB_VCARDCAL_VERSION_UNKNOWN = (int)(-1);
		public const int SB_VCARDCAL_VERSION_2_1 = (int)(0);
		public const int SB_VCARDCAL_VERSION_3_0 = (int)(1);
		public const int SB_VCARDCAL_VERSION_4_0 = (int)(2);
		// Protocol version
		internal const string SB_VCARDCAL_S_VERSION_2_1 = "2.1";
		internal const string SB_VCARDCAL_S_VERSION_3_0 = "3.0";
		internal const string SB_VCARDCAL_S_VERSION_4_0 = "4.0";
		/// <summary>
		/// The vCalendar version string is kept apart from the vCard version strings above.
		/// </summary>
		internal const string SB_VCAL_VERSION_2_0 = "2.0";
		// Common
		internal const string SB_DIRINFO_BEGIN = "BEGIN";
		internal const string SB_DIRINFO_END = "END";
		/// <summary>
		/// Each full line is the BEGIN or END word joined to its component type by a colon.
		/// </summary>
		internal const string SB_VCARDCAL_HEADER = "BEGIN:VCARD";
		internal const string SB_VCARDCAL_FOOTER = "END:VCARD";
		internal const string SB_VCAL_HEADER = "BEGIN:VCALENDAR";
		internal const string SB_VCAL_FOOTER = "END:VCALENDAR";
		// Error messages
		internal const string SWrongFormat = "Wrong vCard format";
		internal const string SWrongVersion = "Wrong vCard version";
		internal const string SInsertToEmptyListError = "Can not insert an item to empty list";
		internal const string SNonExpandableComponent = "Component is not expandable";
		internal const string SUnsupportedVersion = "Unsupported version";
	}

	public class Unit : __Global
	{
	}

	/// <summary>
	/// Exceptions class of the SecureBlackbox vCard / vCal DLL
	/// </summary>
	public class EElVCardCalError : SBBaseClasses.ESecureBlackboxError
	{
		/// <summary>
		/// Every constructor passes its arguments unchanged to ESecureBlackboxError. The overloads
		/// differ only in which error codes and format parameters they accept.
		/// </summary>
		public EElVCardCalError(string AMessage) : base(AMessage)
		{
		}
		
		public EElVCardCalError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
		
		public EElVCardCalError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElVCardCalError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElVCardCalError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		public EElVCardCalError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElVCardCalError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElVCardCalError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElVCardCalError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElVCardCalError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElVCardCalError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElVCardCalError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElVCardCalError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElVCardCalError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElVCardCalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElVCardCalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElVCardCalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElVCardCalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElVCardCalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	/// <summary>
	/// Arbitrary DirInfo attribute
	/// </summary>
	public class TElDirInfoAttribute : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Both fields start as the empty string rather than null, so GetFullName on an owning
		/// property can concatenate them even for an attribute that was never assigned.
		/// </summary>
		protected string FName;
		protected string FValue;
		
		public TElDirInfoAttribute() : base()
		{
			FName = SBStrUtils.__Global.EmptyString;
			FValue = SBStrUtils.__Global.EmptyString;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseString(ref FValue);
			base.Destroy();
		}

		public string Name
		{
			get
			{
				return FName;
			}
			set
			{
				FName = value;
			}
		}
		public string Value
		{
			get
			{
				return FValue;
			}
			set
			{
				FValue = value;
			}
		}
	}

	/// <summary>
	/// Single property of a directory info.
	/// </summary>
	public class TElDirInfoProperty : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// FAttrs owns its attributes because Destroy frees each one. An attribute must therefore
		/// not be added to two properties, or freed by the caller, while it is still held here.
		/// </summary>
		protected string FName;
		protected SBLists.ArrayList FAttrs;
		protected string FValue;
		/// <summary>
		/// Any index below 0 or at or after Count gives null instead of an exception, and the
		/// public indexer passes that null through.
		/// </summary>
		protected TElDirInfoAttribute GetAttribute(int Index)
		{
			TElDirInfoAttribute result;
			if ((Index >= 0) && (Index < FAttrs.Count))
			{
				result = FAttrs[Index] as TElDirInfoAttribute;
			}
			else
			{
				result = null;
			}
			return result;
		}
		
		protected int GetAttributeCount()
		{
			int result;
			result = FAttrs.Count;
			return result;
		}
		
		/// <summary>
		/// Builds the name followed by one ";name=value" segment per attribute, in list order. For
		/// example, name TEL with attributes TYPE=work and PREF=1 gives "TEL;TYPE=work;PREF=1".
		/// With no attributes the result is just the name, and the property's own Value is never
		/// included.
		/// </summary>
		protected string GetFullName()
		{
			TElDirInfoAttribute Attr;
			int i = 0;
			string result;
			result = FName;
			// stop1 is Count - 1, so for an empty list it is -1, the guard fails and the body
			// never runs. Every loop in this file uses the same pattern.
			System.Int32 stop1 = FAttrs.Count - 1;
			i = 0;
			if (i <= stop1)
			do
			{
				Attr = FAttrs[i] as TElDirInfoAttribute;
				result = result + ";" + Attr.Name + "=" + Attr.Value;
				i++;
			} while (!(i == stop1 + 1));
			return result;
		}
		
		public TElDirInfoProperty() : base()
		{
			FName = SBStrUtils.__Global.EmptyString;
			FValue = SBStrUtils.__Global.EmptyString;
			FAttrs = new SBLists.ArrayList();
		}
		
		public override void Destroy()
		{
			int i = 0;
			System.Int32 stop1 = FAttrs.Count - 1;
			i = 0;
			if (i <= stop1)
			do
			{
				(FAttrs[i] as TElDirInfoAttribute).Free();
				i++;
			} while (!(i == stop1 + 1));
			// The attributes are freed first because FAttrs is needed to reach them, and it is
			// freed only afterwards.
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseString(ref FValue);
			{
				object __tmp0001 = FAttrs;
				SBUtils.__Global.FreeAndNil(ref __tmp0001);
				FAttrs = (SBLists.ArrayList)__tmp0001;
			}
			base.Destroy();
		}
		
		public void AddAttribute(TElDirInfoAttribute Attr)
		{
			// Duplicates are allowed. The property takes ownership of Attr and frees it in
			// Destroy.
			FAttrs.Add(Attr);
		}
		
		/// <summary>
		/// Invalid indexes are ignored without error. The removed attribute is not freed, so the
		/// caller becomes responsible for it.
		/// </summary>
		public void RemoveAttribute(int Index)
		{
			if ((Index >= 0) && (Index < FAttrs.Count))
			{
				FAttrs.RemoveAt(Index);
			}
		}
		
		/// <summary>
		/// A linear scan returns the first attribute whose name matches, so a later attribute with
		/// the same name cannot be reached this way. Null is returned when nothing matches or the
		/// list is empty.
		/// </summary>
		public TElDirInfoAttribute AttributeByName(string Name)
		{
			TElDirInfoAttribute result;
			int i = 0;
			result = null;
			System.Int32 stop1 = FAttrs.Count - 1;
			i = 0;
			if (i <= stop1)
			do
			{
				if (SBStrUtils.__Global.StringEquals((FAttrs[i] as TElDirInfoAttribute).Name, Name))
				{
					result = FAttrs[i] as TElDirInfoAttribute;
					return result;
				}
				i++;
			} while (!(i == stop1 + 1));
			return result;
		}
		public string Name
		{
			get
			{
				return FName;
			}
			set
			{
				FName = value;
			}
		}
		public string Value
		{
			get
			{
				return FValue;
			}
			set
			{
				FValue = value;
			}
		}
		public string FullName
		{
			get
			{
				return GetFullName();
			}
		}
		public int AttributeCount
		{
			get
			{
				return GetAttributeCount();
			}
		}
		
		/// <summary>
		/// IndexerName exposes this indexer as Attributes to .NET languages that use named
		/// indexers. Out-of-range indexes give null through GetAttribute.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Attributes")]
		public TElDirInfoAttribute this[int Index]
		{
			get
			{
				return GetAttribute(Index);
			}
		}
	}

	/// <summary>
	/// List of directory info properties.
	/// </summary>
	public class TElDirInfoPropertiesList : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Owns its properties the same way a property owns its attributes, so each property is
		/// freed in Clear or Destroy.
		/// </summary>
		protected SBLists.ArrayList FList;
		protected TElDirInfoProperty GetSubProperty(int Index)
		{
			TElDirInfoProperty result;
			if ((Index >= 0) && (Index < FList.Count))
			{
				result = FList[Index] as TElDirInfoProperty;
			}
			else
			{
				result = null;
			}
			return result;
		}
		
		protected int GetSubPropertyCount()
		{
			int result;
			result = FList.Count;
			return result;
		}
		
		/// <summary>
		/// True only when the list holds exactly one property. SingleProperty uses the same test
		/// and returns null for zero or several properties.
		/// </summary>
		protected bool GetIsSingle()
		{
			bool result;
			result = FList.Count == 1;
			return result;
		}
		
		protected TElDirInfoProperty GetSingleProperty()
		{
			TElDirInfoProperty result;
			if (FList.Count == 1)
			{
				result = FList[0] as TElDirInfoProperty;
			}
			else
			{
				result = null;
			}
			return result;
		}
		
		public TElDirInfoPropertiesList() : base()
		{
			FList = new SBLists.ArrayList();
		}
		
		public override void Destroy()
		{
			int i = 0;
			System.Int32 stop1 = FList.Count - 1;
			i = 0;
			if (i <= stop1)
			do
			{
				(FList[i] as TElDirInfoProperty).Free();
				i++;
			} while (!(i == stop1 + 1));
			
			{
				object __tmp0001 = FList;
				SBUtils.__Global.FreeAndNil(ref __tmp0001);
				FList = (SBLists.ArrayList)__tmp0001;
			}
			base.Destroy();
		}
		
		/// <summary>
		/// Clear frees every property and empties the list, but unlike Destroy it keeps FList
		/// itself, so the object stays usable afterwards.
		/// </summary>
		public void Clear()
		{
			int i = 0;
			System.Int32 stop1 = FList.Count - 1;
			i = 0;
			if (i <= stop1)
			do
			{
				(FList[i] as TElDirInfoProperty).Free();
				i++;
			} while (!(i == stop1 + 1));
			FList.Clear();
		}
		
		public void Add(TElDirInfoProperty Prop)
		{
			FList.Add(Prop);
		}
		
		/// <summary>
		/// Unlike Remove, Insert does no range check of its own. An out-of-range Index is handled
		/// however SBLists.ArrayList.Insert handles it.
		/// </summary>
		public void Insert(int Index, TElDirInfoProperty Prop)
		{
			FList.Insert(Index, Prop);
		}
		
		/// <summary>
		/// Invalid indexes are ignored. The removed property is unlinked but not freed, so the
		/// caller then owns it.
		/// </summary>
		public void Remove(int Index)
		{
			if ((Index >= 0) && (Index < FList.Count))
			{
				FList.RemoveAt(Index);
			}
		}
		public int SubPropertyCount
		{
			get
			{
				return GetSubPropertyCount();
			}
		}
		public bool IsSingle
		{
			get
			{
				return GetIsSingle();
			}
		}
		public TElDirInfoProperty SingleProperty
		{
			get
			{
				return GetSingleProperty();
			}
		}
		
		/// <summary>
		/// Exposed as SubProperties to languages that use named indexers. It returns null for
		/// out-of-range indexes through GetSubProperty.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("SubProperties")]
		public TElDirInfoProperty this[int Index]
		{
			get
			{
				return GetSubProperty(Index);
			}
		}
	}
}
