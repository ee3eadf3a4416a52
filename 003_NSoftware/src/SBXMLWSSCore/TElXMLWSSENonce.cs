/*
 * Represents a Nonce text element: the text itself comes from the inherited Data, and this class
 * adds an EncodingType attribute. That attribute is read from and written to the bound element
 * directly, so it throws while no element is loaded. A singleton metaclass creates instances
 * through the same constructor overloads.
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
	public class TElXMLWSSENonce : TElXMLWSSETextElement
	{
      	/// <summary>
      	/// Returns the EncodingType attribute of the bound element.
      	/// </summary>
      	protected internal string GetEncodingType()
		{
			if (FXMLElement == null)
			{
				throw new EElXMLWSSError(729350, "Nonce is not loaded");
			}
			string S = FXMLElement["EncodingType"];
			return S;
		}
		
		
		protected internal void SetEncodingType(string Value)
		{
			if (FXMLElement == null)
			{
				throw new EElXMLWSSError(729350, "Nonce is not loaded");
			}
			// Overwrites the attribute in place; no copy is kept in the object.
			FXMLElement["EncodingType"] = Value;
		}
		
		
		public string EncodingType
		{
			get
			{
				TElXMLWSSENonce Self = this;
				return Self.GetEncodingType();
			}
			set
			{
				TElXMLWSSENonce Self = this;
				Self.SetEncodingType(value);
			}
		}
		
		/// <summary>
		/// Chains implicitly to the base class's parameterless constructor.
		/// </summary>
		public TElXMLWSSENonce()
		{
		}
		
		public TElXMLWSSENonce(string AName) : base(AName)
		{
		}
		
		public TElXMLWSSENonce(TElXMLDOMElement ParentElement) : base(ParentElement)
		{
		}
		
		public TElXMLWSSENonce(TElXMLDOMElement ParentElement, string AName) : base(ParentElement, AName)
		{
		}
		
		/// <summary>
		/// Its factory methods mirror the four constructors, so generic creation code can build a
		/// Nonce without naming the type.
		/// </summary>
		public new class MetaClass : TElXMLWSSETextElement.MetaClass
		{
			
			public static readonly TElXMLWSSENonce.MetaClass Instance = new TElXMLWSSENonce.MetaClass();
			
			protected MetaClass()
			{
			}
			public override Type ActualType()
			{
				return typeof(TElXMLWSSENonce);
			}
			public override object @new() 
			{
				return new TElXMLWSSENonce();
			}
			
			public override object @new(string AName) 
			{
				return new TElXMLWSSENonce(AName);
			}
			
			public override object @new(TElXMLDOMElement ParentElement) 
			{
				return new TElXMLWSSENonce(ParentElement);
			}
			
			public override object @new(TElXMLDOMElement ParentElement, string AName) 
			{
				return new TElXMLWSSENonce(ParentElement, AName);
			}
		}
		
		/// <summary>
		/// Returns the shared singleton, so repeated calls give the same factory.
		/// </summary>
		public override TElXMLWSSEElement.MetaClass GetMetaClass() 
		{
			return TElXMLWSSENonce.MetaClass.Instance;
		}
	}
}
