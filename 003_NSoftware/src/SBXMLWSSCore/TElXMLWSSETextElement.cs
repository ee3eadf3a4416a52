/*
 * Base class for elements whose value is their text content. Data reads the text through
 * GetTextFromXMLElement and writes by replacing TextContent, and both throw the same error while
 * no element is loaded. Nonce and Password derive from it and add attribute accessors, and a
 * singleton metaclass builds instances through the four constructor overloads.
 */
using System;
using System.Runtime.CompilerServices;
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
	public class TElXMLWSSETextElement : TElXMLWSSEElement
	{
		
		/// <summary>
		/// Reads the text of the bound element, so callers must load or attach an element first.
		/// </summary>
		protected internal string GetData()
		{
			if (FXMLElement == null)
			{
				throw new EElXMLWSSError(729347, "Element is not loaded");
			}
			string S = SBXMLUtils.__Global.GetTextFromXMLElement(FXMLElement);
			return S;
		}
		
		
		protected internal void SetData(string Value)
		{
			if (FXMLElement == null)
			{
				throw new EElXMLWSSError(729347, "Element is not loaded");
			}
			// Setting TextContent replaces any existing child text in one step.
			FXMLElement.TextContent = Value;
		}
		
		
		public string Data
		{
			get
			{
				TElXMLWSSETextElement Self = this;
				return Self.GetData();
			}
			set
			{
				TElXMLWSSETextElement Self = this;
				Self.SetData(value);
			}
		}
		
		public TElXMLWSSETextElement()
		{
		}
		
		public TElXMLWSSETextElement(string AName) : base(AName)
		{
		}
		
		public TElXMLWSSETextElement(TElXMLDOMElement ParentElement) : base(ParentElement)
		{
		}
		
		public TElXMLWSSETextElement(TElXMLDOMElement ParentElement, string AName) : base(ParentElement, AName)
		{
		}
		
		/// <summary>
		/// Subclass metaclasses override its factory methods to build their own types.
		/// </summary>
		public new class MetaClass : TElXMLWSSEElement.MetaClass
		{
			
			public static readonly TElXMLWSSETextElement.MetaClass Instance = new TElXMLWSSETextElement.MetaClass();
			
			protected MetaClass()
			{
			}
			public override Type ActualType()
			{
				return typeof(TElXMLWSSETextElement);
			}
			public override object @new() 
			{
				return new TElXMLWSSETextElement();
			}
			
			public override object @new(string AName) 
			{
				return new TElXMLWSSETextElement(AName);
			}
			
			public override object @new(TElXMLDOMElement ParentElement) 
			{
				return new TElXMLWSSETextElement(ParentElement);
			}
			
			public override object @new(TElXMLDOMElement ParentElement, string AName) 
			{
				return new TElXMLWSSETextElement(ParentElement, AName);
			}
		}
		
		/// <summary>
		/// Returns the shared singleton, which subclasses replace with their own.
		/// </summary>
		public override TElXMLWSSEElement.MetaClass GetMetaClass() 
		{
			return TElXMLWSSETextElement.MetaClass.Instance;
		}
	}
}
