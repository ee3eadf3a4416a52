/*
 * Represents a Password text element: the text comes from the inherited Data, and the password
 * type lives in the element's "Type" attribute. Both accessors work directly on the bound element
 * and throw while no element is loaded, so an element must be attached before PasswordType is read
 * or set. A singleton metaclass builds instances through the same four constructor overloads.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SBConstants;
using SBUtils;
using SBXMLUtils;
using SBASN1;
using SBASN1Tree;
using SBBaseClasses;
using SBCustomCertStorage;
using SBMessages;
using SBPKCS7;
using SBSettings;
using SBX509;
using SBXMLCore;
using SBXMLDefs;
using SBXMLEC;
using SBXMLSec;

namespace SBXMLWSSCore
{
	#nullable disable
	[StructLayout(LayoutKind.Sequential, Pack=4)]
	public class TElXMLWSSEPassword : TElXMLWSSETextElement
	{
      	/// <summary>
      	/// Reads the "Type" attribute of the bound element; nothing is cached, so each read
      	/// reflects the current XML.
      	/// </summary>
      	protected internal string GetPasswordType()
		{
			if (FXMLElement == null)
			{
				throw new EElXMLWSSError(729349, "Password is not loaded");
			}
			string S = FXMLElement["Type"];
			return S;
		}
		
		
		protected internal void SetPasswordType(string Value)
		{
			if (FXMLElement == null)
			{
				throw new EElXMLWSSError(729349, "Password is not loaded");
			}
			// Writes straight into the XML, replacing any earlier value.
			FXMLElement["Type"] = Value;
		}
		
		
		public string PasswordType
		{
			get
			{
				TElXMLWSSEPassword Self = this;
				return Self.GetPasswordType();
			}
			set
			{
				TElXMLWSSEPassword Self = this;
				Self.SetPasswordType(value);
			}
		}
		
		/// <summary>
		/// Chains implicitly to the base class's parameterless constructor.
		/// </summary>
		public TElXMLWSSEPassword()
		{
		}
		
		public TElXMLWSSEPassword(string AName) : base(AName)
		{
		}
		
		public TElXMLWSSEPassword(TElXMLDOMElement ParentElement) : base(ParentElement)
		{
		}
		
		public TElXMLWSSEPassword(TElXMLDOMElement ParentElement, string AName) : base(ParentElement, AName)
		{
		}
		
		/// <summary>
		/// Its factory methods mirror the four constructors one to one.
		/// </summary>
		public new class MetaClass : TElXMLWSSETextElement.MetaClass
		{
			
			public static readonly TElXMLWSSEPassword.MetaClass Instance = new TElXMLWSSEPassword.MetaClass();
			
			protected MetaClass()
			{
			}
			public override Type ActualType()
			{
				return typeof(TElXMLWSSEPassword);
			}
			public override object @new() 
			{
				return new TElXMLWSSEPassword();
			}
			
			public override object @new(string AName) 
			{
				return new TElXMLWSSEPassword(AName);
			}
			
			public override object @new(TElXMLDOMElement ParentElement) 
			{
				return new TElXMLWSSEPassword(ParentElement);
			}
			
			public override object @new(TElXMLDOMElement ParentElement, string AName) 
			{
				return new TElXMLWSSEPassword(ParentElement, AName);
			}
		}
		
		/// <summary>
		/// Returns the shared singleton factory instance.
		/// </summary>
		public override TElXMLWSSEElement.MetaClass GetMetaClass() 
		{
			return TElXMLWSSEPassword.MetaClass.Instance;
		}
	}
}
