/*
 * Parses and builds LDAP protocol messages held as ASN.1 tag trees. TElLDAPMessage loads bytes
 * into a root tag, checks the outer SEQUENCE, and takes the message ID and the operation tag's id
 * from it; a subclass such as the search-entry message then walks FOpTag. TElLDAPPartialAttribute
 * reads and writes an attribute type with its SET of values, prefixed by an ENUMERATED modify code
 * when an operation is set. Each object owns its children and frees them in Destroy before calling
 * the base. Wrong structure raises error 82, and other exceptions become error 81 unless
 * DefaultExceptionHandler asks for a rethrow.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBConstants;
using SBBaseClasses;
using SBLists;
using SBASN1;
using SBASN1Tree;
using SBX500DN;
using SBX509;
using SBX509Ext;
using SBMIME;
using SBPEM;
using SBLDAPS;
using SBPKCS7;
using SBPKCS10;
using SBPKCS8;
using SBSHA;
using SBMessageDigest;
using SBSecureBlackboxInterfaces;
using System.Runtime.CompilerServices;

namespace SBLDAPSCore
{
	/// <summary>
	/// One attribute type plus its values; a non-moNone Operation makes Save emit it as a modify
	/// entry.
	/// </summary>
	public class TElLDAPPartialAttribute : TSBDisposableBase
	{
		private string FType;
		/// <summary>
		/// Owns its TElLDAPAttributeValue objects; Destroy frees each one and then the list.
		/// </summary>
		private ArrayList FVals;
		private bool FBinary;
		private TSBLDAPModifyOperation FOperation;
		
		private int GetValuesCount()
		{
			int result;
			
			result = FVals.Count;
			return result;
		}
		
		private TElLDAPAttributeValue GetValue(int Index)
		{
			TElLDAPAttributeValue result;
			
			result = (FVals[Index]) as TElLDAPAttributeValue;
			return result;
		}
		
		/// <summary>
		/// Building path: starts with no values and Binary false whatever the type text holds,
		/// unlike the parsing constructor.
		/// </summary>
		public TElLDAPPartialAttribute(string Type_, TSBLDAPModifyOperation Operation = 	TSBLDAPModifyOperation.moNone)
		{
			FType = Type_;
			FBinary = (bool)(false);
			FOperation = Operation;
			FVals = new ArrayList();
		}
		
		/// <summary>
		/// Parsing path: Tag must be a SEQUENCE (48, i.e. 0x30) of exactly two fields, the type
		/// first and a SET (49, i.e. 0x31) of values second; any other shape is error 82.
		/// </summary>
		public TElLDAPPartialAttribute(ref TElASN1ConstrainedTag Tag)
		{
			TElASN1SimpleTag Element;
			TElASN1ConstrainedTag Attribute;
			
			try
			{
				if (Tag.Count != (int)2 || !(bool)(Tag.CheckType((byte)(48), (bool)(true))))
					throw new EElLDAPSClientError(82, "Wrong message content");
				
				Element = ((TElASN1SimpleTag)(Tag.GetField(0)));
				Attribute = ((TElASN1ConstrainedTag)(Tag.GetField(1)));
				if (!(bool)(Attribute.CheckType((byte)(49), (bool)(true))))
					throw new EElLDAPSClientError(82, "Wrong message content");
				FType = SBUtils.__Global.StringOfBytes(Element.Content);
				FVals = new ArrayList();
				// For example, a type of userCertificate;binary sets Binary, and a type without
				// that text leaves it false.
				FBinary = (bool)(SBStrUtils.__Global.StringIndexOf(FType, ";binary") > 0);
				// Each SET member's raw content becomes one value, in order, so an empty SET gives
				// Count 0.
				for (int i = (int)(0), to_ = (int)(Attribute.Count - 1); i <= to_; i++)
				{
					Element = ((TElASN1SimpleTag)(Attribute.GetField(i)));
					FVals.Add(new TElLDAPAttributeValue(Element.Content));
				}
			}
			catch(Exception E)
			{
				// Whether the original exception, including an error 82 thrown above, propagates
				// as is depends on DefaultExceptionHandler; otherwise it is replaced by error 81
				// carrying the original message.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				throw new EElLDAPSClientError(81, "Internal error: %s", E.Message);
			}
		}
		
		// override
		public override void Destroy()
		{
			TElLDAPAttributeValue Element;
			object o_ = null;
			
			for (int i = (int)(0), to_ = (int)(FVals.Count - 1); i <= to_; i++)
			{
				Element = (FVals[i]) as TElLDAPAttributeValue;
				o_ = Element;
				SBUtils.__Global.FreeAndNil(ref o_);
				Element = ((TElLDAPAttributeValue)(o_));
			}
			o_ = FVals;
			SBUtils.__Global.FreeAndNil(ref o_);
			FVals = ((ArrayList)(o_));
			base.Destroy();
		}
		
		public void Add(byte[] Value)
		{
			FVals.Add(new TElLDAPAttributeValue((byte[])(Value)));
		}
		
		public void Add(TElLDAPAttributeValue Value)
		{
			// The object itself is stored, so this attribute's Destroy frees it and the caller
			// must not free it too.
			FVals.Add(Value);
		}
		
		public void Add(string Value)
		{
			FVals.Add(new TElLDAPAttributeValue(SBUtils.__Global.BytesOfString(Value)));
		}
		
		/// <summary>
		/// With moNone the type and value SET are appended straight into Tag; otherwise Tag first
		/// gets the operation code, then a constrained child that receives them. For moReplace, Tag
		/// ends up holding ENUMERATED 2 followed by that child.
		/// </summary>
		public void Save(ref TElASN1ConstrainedTag Tag)
		{
			TElASN1ConstrainedTag Attribute;
			
			try
			{
				if (FOperation == TSBLDAPModifyOperation.moNone)
					InternalSave(ref Tag);
				else
				{
					// The field is created before the switch so the code can be written into it.
					TElASN1SimpleTag Integer = ((TElASN1SimpleTag)(Tag.GetField(Tag.AddField((bool)(false)))));
					// The codes are add 0, delete 1, replace 2.
					switch (FOperation)
					{
						case TSBLDAPModifyOperation.moAdd: 
							SBASN1Tree.__Global.ASN1WriteInteger(Integer, (int)(0));
							break;
						
						case TSBLDAPModifyOperation.moDelete: 
							SBASN1Tree.__Global.ASN1WriteInteger(Integer, (int)(1));
							break;
						
						case TSBLDAPModifyOperation.moReplace: 
							SBASN1Tree.__Global.ASN1WriteInteger(Integer, (int)(2));
							break;
						
					}
					// Tag 10 is ENUMERATED; set after the value, as ASN1WriteInteger writes an INTEGER tag.
					Integer.TagId = (byte)(10);
					
					Attribute = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField((bool)(true)))));
					InternalSave(ref Attribute);
				}
			}
			catch(Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				throw new EElLDAPSClientError(81, "Internal error: %s", E.Message);
			}
		}
		
		public TSBLDAPModifyOperation Operation {get {return FOperation;}}
		public bool Binary {get {return FBinary;}}
		public string Type_ {get {return FType;}}
		public int Count {get {return GetValuesCount();}}
		[System.Runtime.CompilerServices.IndexerName("Values")]
		public TElLDAPAttributeValue this[int Index] {get {return GetValue(Index);}}
		
		/// <summary>
		/// Appends two fields to Tag: the type as an OCTET STRING (tag 4) and a SET (tag 49)
		/// holding one OCTET STRING per value, in list order. An attribute with two values thus
		/// yields the type followed by a SET of two, the same shape the parsing constructor reads.
		/// </summary>
		public void InternalSave(ref TElASN1ConstrainedTag Tag)
		{
			TElASN1ConstrainedTag Values;
			TElASN1SimpleTag Value;
			
			TElASN1SimpleTag Type_ = ((TElASN1SimpleTag)(Tag.GetField(Tag.AddField((bool)(false)))));
			Type_.TagId = (byte)(4);
			Type_.Content = SBUtils.__Global.BytesOfString(FType);
			Values = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField((bool)(true)))));
			Values.TagId = (byte)(49);
			for (int i = (int)(0), to_ = (int)(FVals.Count - 1); i <= to_; i++)
			{
				Value = ((TElASN1SimpleTag)(Values.GetField(Values.AddField((bool)(false)))));
				Value.TagId = (byte)(4);
				Value.Content = ((TElLDAPAttributeValue)((FVals[i]) as TElLDAPAttributeValue)).Value;
			}
		}
	}
	
	/// <summary>
	/// One search result entry: the object name and its attributes, read from the operation tag
	/// that LoadFromBuffer located.
	/// </summary>
	public class TElLDAPSearchEntryMessage : TElLDAPMessage
	{
		private string FObjectName;
		private ArrayList FAttributes;
		
		private int GetAttributesCount()
		{
			int result;
			
			result = FAttributes.Count;
			return result;
		}
		
		private TElLDAPPartialAttribute GetAttribute(int Index)
		{
			TElLDAPPartialAttribute result;
			
			result = (FAttributes[Index]) as TElLDAPPartialAttribute;
			return result;
		}
		
		/// <summary>
		/// Compares lower-cased forms, so "CN" finds an attribute typed "cn"; returns the first
		/// match in list order, or null when none matches.
		/// </summary>
		private TElLDAPPartialAttribute GetAttributeByType(string Index)
		{
			TElLDAPPartialAttribute Attribute;
			
			TElLDAPPartialAttribute result = default(TElLDAPPartialAttribute);
			result = (TElLDAPPartialAttribute)(null);
			for (int i = (int)(0), to_ = (int)(FAttributes.Count - 1); i <= to_; i++)
			{
				Attribute = (FAttributes[i]) as TElLDAPPartialAttribute;
				if (SBStrUtils.__Global.LowerCase(Attribute.Type_) == SBStrUtils.__Global.LowerCase(Index))
				{
					result = Attribute;
					return result;
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// The implicit base constructor has already created FRootTag, which LoadFromBuffer needs.
		/// LoadFromBuffer runs outside the try, so its errors reach the caller without a second
		/// wrap.
		/// </summary>
		public TElLDAPSearchEntryMessage(ref byte[] Buf, int StartIndex, int Size)
		{
			TElLDAPSearchEntryMessage k = this;
			k.LoadFromBuffer(ref Buf, StartIndex, Size);
			try
			{
				TElASN1ConstrainedTag Operation;
				TElLDAPPartialAttribute Attribute;
				TElASN1ConstrainedTag Attributes;
				TElASN1ConstrainedTag Attribute_;
				
				Operation = ((TElASN1ConstrainedTag)(FOpTag));
				// 100 is 0x64, the application-class constructed tag 4 that LDAP uses for a search
				// result entry; the entry must hold exactly the object name and the attribute
				// list.
				if (Operation.Count != (int)2 || FCode != 100)
					throw new EElLDAPSClientError(82, "Wrong message content");
				
				TElASN1SimpleTag Element = ((TElASN1SimpleTag)(Operation.GetField(0)));
				Attributes = ((TElASN1ConstrainedTag)(Operation.GetField(1)));
				FObjectName = SBUtils.__Global.StringOfBytes(Element.Content);
				FAttributes = new ArrayList();
				for (int i = (int)(0), to_ = (int)(Attributes.Count - 1); i <= to_; i++)
				{
					Attribute_ = ((TElASN1ConstrainedTag)(Attributes.GetField(i)));
					// A malformed attribute throws from its own constructor and aborts the whole
					// entry.
					Attribute = new TElLDAPPartialAttribute(ref Attribute_);
					FAttributes.Add(Attribute);
				}
			}
			catch(Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				throw new EElLDAPSClientError(81, "Internal error: %s", E.Message);
			}
		}
		
		// override
		public override void Destroy()
		{
			TElLDAPPartialAttribute Attribute;
			object o_ = null;
			
			// FAttributes stays null when the constructor failed before creating it; the check
			// lets Destroy run on a partly built object.
			if (FAttributes != null)
			{
				for (int i = (int)(0), to_ = (int)(FAttributes.Count - 1); i <= to_; i++)
				{
					Attribute = (FAttributes[i]) as TElLDAPPartialAttribute;
					o_ = Attribute;
					SBUtils.__Global.FreeAndNil(ref o_);
					Attribute = ((TElLDAPPartialAttribute)(o_));
				}
				FObjectName = String.Copy("");
				o_ = FAttributes;
				SBUtils.__Global.FreeAndNil(ref o_);
				FAttributes = ((ArrayList)(o_));
			}
			// The base frees FRootTag, and with it the tree that FOpTag points into.
			base.Destroy();
		}
		
		public string ObjectName {get {return FObjectName;}}
		public int Count {get {return GetAttributesCount();}}
		[System.Runtime.CompilerServices.IndexerName("Attributes")]
		public TElLDAPPartialAttribute this[int Index] {get {return GetAttribute(Index);}}
		
		public TElLDAPPartialAttribute get_ByType(string Index)
		{
			return GetAttributeByType(Index);
		}
	}
	
	/// <summary>
	/// Base for LDAP messages. FRootTag owns the whole ASN.1 tree, FMessageID and FCode come from
	/// it or from the building constructor, and subclasses read or append the operation tag through
	/// FOpTag.
	/// </summary>
	public class TElLDAPMessage : TSBDisposableBase
	{
		protected internal int FMessageID;
		protected internal int FCode;
		protected internal TElASN1ConstrainedTag FRootTag;
		
		/// <summary>
		/// Points into FRootTag's tree, so it is not freed on its own; Destroy frees only FRootTag.
		/// </summary>
		protected internal TElASN1CustomTag FOpTag;
		
		/// <summary>
		/// Traces the raw bytes when a dumper is set and its level is not zero, then parses them. A
		/// parse that returns false is error 82, thrown outside any try so it is not rewrapped.
		/// </summary>
		protected internal void LoadFromBuffer(ref byte[] Buf, int StartIndex, int Size)
		{
			TElLDAPMessage k = this;
			
			if (SBDumper.__Global.Dumper != null && !((int)SBDumper.__Global.Dumper.Level == 0))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "LDAP", "SBLDAPSCore", "TElLDAPMessage", "LoadFromBuffer", "Buf:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "LDAP", "SBLDAPSCore", "TElLDAPMessage", "LoadFromBuffer", Buf, StartIndex, Size);
			}
			if (FRootTag.LoadFromBuffer(Buf, StartIndex, Size))
				k.DoLoad();
			else
				throw new EElLDAPSClientError(82, "Wrong message content");
		}
		
		/// <summary>
		/// After loading, FRootTag is a container whose only field must be the message SEQUENCE
		/// (tag 48). That SEQUENCE needs two or three fields: the message ID INTEGER, then the
		/// operation tag, whose TagId becomes FCode. A third field is accepted but not read here.
		/// </summary>
		private void DoLoad()
		{
			try
			{
				TElASN1ConstrainedTag TaggedMes;
				
				if (FRootTag.Count != (int)1 || !(bool)(FRootTag.GetField(0).CheckType((byte)(48), (bool)(true))))
					throw new EElLDAPSClientError(82, "Wrong message content");
				TaggedMes = ((TElASN1ConstrainedTag)(FRootTag.GetField(0)));
				TElASN1SimpleTag Integer;
				int temp_;
				// temp_ ends as 1 when the count lies in 2..3 and as 0 otherwise; for example, 3
				// fields pass and 4 fields throw.
				if (!((int)(temp_ = (int)(TaggedMes.Count)) >= (int)(2) && (int)temp_ <= (int)(3)))
					temp_ = (int)(0);
				else
					temp_ = (int)(1);
				if ((int)temp_ == (int)(0))
					throw new EElLDAPSClientError(82, "Wrong message content");
				Integer = ((TElASN1SimpleTag)(TaggedMes.GetField(0)));
				FOpTag = ((TElASN1CustomTag)(TaggedMes.GetField(1)));
				// The casts above already throw on a wrong tag kind, so this catches only missing
				// fields.
				if (Integer != null && FOpTag != null)
				{
					FMessageID = SBASN1Tree.__Global.ASN1ReadInteger(Integer);
					FCode = FOpTag.TagId;
				}
				else
					throw new EElLDAPSClientError(82, "Wrong message content");
			}
			catch(Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				throw new EElLDAPSClientError(81, "Internal error: %s", E.Message);
			}
		}
		
		public TElLDAPMessage()
		{
			try
			{
				FMessageID = (int)(0);
				// -1 marks that no operation tag has been read yet; DoLoad replaces it.
				FCode = (int)(-1);
				FRootTag = TElASN1ConstrainedTag.CreateInstance();
			}
			catch(Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				throw new EElLDAPSClientError(81, "Internal error: %s", E.Message);
			}
		}
		
		/// <summary>
		/// Building path: here FRootTag itself becomes the message SEQUENCE, whereas in the loading
		/// path it wraps one, and it receives the message ID INTEGER as its first field. The
		/// operation tag is left for the subclass to append, and Code is only recorded, not
		/// written.
		/// </summary>
		public TElLDAPMessage(int MessageID, int Code)
		{
			try
			{
				FRootTag = TElASN1ConstrainedTag.CreateInstance();
				FRootTag.TagId = (byte)(48);
				TElASN1SimpleTag MessageIDTag = ((TElASN1SimpleTag)(FRootTag.GetField(FRootTag.AddField((bool)(false)))));
				MessageIDTag.TagId = (byte)(2);
				SBASN1Tree.__Global.ASN1WriteInteger(MessageIDTag, MessageID);
				FMessageID = MessageID;
				FCode = Code;
			}
			catch(Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				throw new EElLDAPSClientError(81, "Internal error: %s", E.Message);
			}
		}
		
		// override
		public override void Destroy()
		{
			object o_ = FRootTag;
			SBUtils.__Global.FreeAndNil(ref o_);
			FRootTag = ((TElASN1ConstrainedTag)(o_));
			base.Destroy();
		}
		
		/// <summary>
		/// Serializes the whole tree from FRootTag, so any operation tag must already be appended.
		/// </summary>
		public void SaveToBuffer(ref byte[] Buf, int StartIndex, ref int Size)
		{
			try
			{
				FRootTag.SaveToBuffer(ref Buf, StartIndex, ref Size);
			}
			catch(Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				throw new EElLDAPSClientError(81, "Internal error: %s", E.Message);
			}
		}
		
		public int Code {get {return FCode;}}
		public int ID {get {return FMessageID;}}
	}
	
	/// <summary>
	/// One attribute value as bytes. The constructor and the setter both store the result of
	/// CloneArray, and Destroy releases it.
	/// </summary>
	public class TElLDAPAttributeValue : TSBDisposableBase
	{
		private byte[] FValue;
		
		private void SetValue(byte[] Val)
		{
			FValue = ((byte[])(SBUtils.__Global.CloneArray(Val)));
		}
		
		public TElLDAPAttributeValue(byte[] Value)
		{
			FValue = ((byte[])(SBUtils.__Global.CloneArray(Value)));
		}
		
		// override
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FValue);
			base.Destroy();
		}
		
		public byte[] Value {get {return FValue;} set {SetValue(value);}}
		
		// override
		public override string ToString()
		{
			string result;
			
			// Decodes the bytes as UTF-8 for display.
			result = SBStrUtils.__Global.UTF8ToStr((byte[])(FValue));
			return result;
		}
	}
	
	/// <summary>
	/// Within these messages, 82 means the ASN.1 shape did not match, and 81 wraps any other
	/// exception's text through the %s format.
	/// </summary>
	public class EElLDAPSClientError : ESecureBlackboxError
	{
		public EElLDAPSClientError(string AMessage) : 
				base(AMessage)
		{
		}
		
		public EElLDAPSClientError(int AErrorCode, string AMessage) : 
				base(AErrorCode, AMessage)
		{
		}
		
		public EElLDAPSClientError(int AErrorCode, int ASupplErrorCode, string AMessage) : 
				base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElLDAPSClientError(int AErrorCode, string AMessage, Exception InnerException
			) : 
				base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElLDAPSClientError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage
			) : 
				base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		public EElLDAPSClientError(int AErrorCode, string AMessageFormat, string Param1) : 
				base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElLDAPSClientError(int AErrorCode, string AMessageFormat, int Param1) : 
				base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElLDAPSClientError(int AErrorCode, string AMessageFormat, string Param1
			, int Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElLDAPSClientError(int AErrorCode, string AMessageFormat, int Param1, string Param2
			) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElLDAPSClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2
			) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElLDAPSClientError(int AErrorCode, string AMessageFormat, string Param1, string Param2
			) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElLDAPSClientError(int AErrorCode, string AMessageFormat, string Param1, int Param2
			, int Param3) : 
				base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElLDAPSClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2
			, int Param3) : 
				base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElLDAPSClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2
			, int Param3, int Param4) : 
				base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElLDAPSClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1
			) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElLDAPSClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1
			) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElLDAPSClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1
			, int Param2) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElLDAPSClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1
			, string Param2) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElLDAPSClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1
			, string Param2) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
