using System;

using SBUtils;
using SBX509;
using SBXMLCore;
using SBXMLEnc;
using SBXMLSec;
using SBDumper;



namespace SBXMLSAMLCore
	{
	    /// <summary>
		/// The TElSAMLEncryptedAssertionElement is a concrete implementation of SAML EncryptedAssertion element.
		/// </summary>
		#if !SBB_NO_FORMS
		[System.ComponentModel.ToolboxItem(false)]
		#endif
		public  class TElSAMLEncryptedAssertionElement :TElSAMLAssertionElement
		{
		    protected  TElSAMLEncryptedElement FEncryptedElement;

		    /// <summary>
			/// Releases allocated resources.
			/// </summary>
			private void Cleanup()
		    {
		        if (FEncryptedElement != null)
		        {
			    	object tempObject;
		            tempObject = FEncryptedElement;
					SBUtils.__Global.FreeAndNil(ref tempObject);
		            FEncryptedElement = (TElSAMLEncryptedElement)(tempObject);
		        }
		    }
		
		    protected  bool GetDecrypted()
		    {
		        bool Result = (FEncryptedElement != null) && FEncryptedElement.Decrypted;
		        return Result;
		    }

		    /// <summary>
		    /// Creates an instance of TElSAMLEncryptedAssertionElement.
		    /// </summary>
		    public TElSAMLEncryptedAssertionElement() : base()
		    {

		    }

		    /// <summary>
		    /// Destroys an instance of the TElSAMLEncryptedAssertionElement.
		    /// </summary>
		    public override void Destroy()
		    {
		        TElSAMLEncryptedAssertionElement self = this;
		        self.Cleanup();
		        base.Destroy();
		    }
		
		    /// <summary>
			/// Clears the <see cref="TElSAMLEncryptedAssertionElement"/> object.
			/// </summary>
			/// <remarks>
		    /// The Clear method clears the contents of this XML element.
		    /// </remarks>
			public override void Clear()
		    {
		        TElSAMLEncryptedAssertionElement self = this;
		        self.Cleanup();
		        base.Clear();
		    }
		
		    public override void LoadFromXML(TElXMLDOMElement Element)
		    {
		        if (Element == null)
		            throw new EElSAMLError(725003, "No XML element available.");
		    
		        Clear();

		        FXMLElement = Element;
		        try
		        {
		            FEncryptedElement = new TElSAMLEncryptedElement();

		            FEncryptedElement.ElementName = "EncryptedAssertion";
		            FEncryptedElement.LoadFromXML(Element);
		        }
		        catch (System.Exception)
		        {
		            object tempObject;
		            tempObject = FEncryptedElement;
					SBUtils.__Global.FreeAndNil(ref tempObject);
		            FEncryptedElement = (TElSAMLEncryptedElement)(tempObject);
		            throw;
		        }

		        if ((FEncryptedElement != null) && FEncryptedElement.Decrypted)
		            LoadFromXML(FEncryptedElement.XMLElement, false);
		    }
		
		    public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		    {
		        TElXMLDOMElement RetVal = base.SaveToXML(Document, Formatter);

		        if (FEncryptedElement == null)
		        {
		        	FEncryptedElement = new TElSAMLEncryptedElement();

		            FEncryptedElement.ElementName = "EncryptedAssertion";
		            FEncryptedElement.Handler = FHandler;
		        }
		        FEncryptedElement.XMLElement = RetVal;
		        TElXMLDOMElement Result = FEncryptedElement.SaveToXML(Document, Formatter);
		        if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff && Result != null)
		            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLEncryptedAssertionElement", "SaveToXML", "Result: " + Result.InnerXML);
		        
				return Result;
		    }

		    /// <summary>
		    /// Decrypts the content of the EncryptedAssertion element. 
		    /// </summary>
		    public void Decrypt()
		    {
		        if (FEncryptedElement == null)
		            throw (new EElSAMLError(725009, "Invalid XML element."));

		        FEncryptedElement.Decrypt();

		        if (FEncryptedElement.Decrypted)
		            LoadFromXML(FEncryptedElement.XMLElement, false);
		    }

		    /// <summary>
		    /// Indicates whether this EncryptedAssertion element has been decrypted. 
		    /// </summary>
		    public bool Decrypted
		    {
		        get
		        {
		            TElSAMLEncryptedAssertionElement self = this;
		            return self.GetDecrypted();
		        }
		    }

		    /// <summary>
		    /// Points to the encrypted message within this EncryptedAssertion element. 
		    /// </summary>
		    public TElSAMLEncryptedElement EncryptedElement { get { return FEncryptedElement; } }
		}
		
		
		/// <summary>
		/// The TElSAMLAssertionIDRefElement is a concrete implementation of assertion AssertionIDRef element.
		/// </summary>
		#if !SBB_NO_FORMS
		[System.ComponentModel.ToolboxItem(false)]
		#endif
		public class TElSAMLAssertionIDRefElement :TElSAMLAssertionType
		{
		    protected  string FValue;

		    /// <summary>
			/// Releases allocated resources.
			/// </summary>
			private void Cleanup()
		    {
		        SBUtils.__Global.ReleaseString(ref FValue);
		    }

		    /// <summary>
		    /// Destroys an instance of the TElSAMLAssertionIDRefElement.
		    /// </summary>
		    public override void Destroy()
		    {
		        TElSAMLAssertionIDRefElement self = this;
		        self.Cleanup();      
		        base.Destroy();
		    }
			
		    /// <summary>
			/// Clears the <see cref="TElSAMLAssertionIDRefElement"/> object.
			/// </summary>
			/// <remarks>
		    /// The Clear method clears the contents of this XML element.
		    /// </remarks>
			public override void Clear()
		    {
		        TElSAMLAssertionIDRefElement self = this;
		        self.Cleanup();      
		        base.Clear();
		    }
		    
		    public override void LoadFromXML(TElXMLDOMElement Element)
		    {
		        if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff && Element != null)
		            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAssertionIDRefElement", "LoadFromXML", "Element: " + Element.InnerXML);
		        
		        if (Element == null)
		            throw new EElSAMLError(725003, "No XML element available.");
		            
		        if (Element.LocalName != "AssertionIDRef")
		            throw new EElSAMLError(725009, "Invalid XML element.");

		        Clear();

		        FXMLElement = Element;
		        FValue = Element.TextContent;
		    }
		
		    public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		    {
                TElXMLDOMElement RetVal;
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff && Document != null)
		            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAssertionIDRefElement", "SaveToXML", "Document: " + Document.InnerXML);
		        
		        RetVal = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "AssertionIDRef");
		        RetVal.TextContent = FValue;
		        if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff && RetVal != null)
		            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAssertionIDRefElement", "SaveToXML", "Result: " + RetVal.InnerXML);
		        return RetVal;
		    }

		    /// <summary>
		    /// Specifies the value of the AssertionIDRef element. 
		    /// </summary>
		    public  string Value 
		    {
		    	get { return FValue; } 
		    	set { FValue =	value;} 
		    }		
		}

		
		/// <summary>
		/// The TElSAMLAssertionURIRefElement is a concrete implementation of assertion AssertionURIRef element.
		/// </summary>
		#if !SBB_NO_FORMS
		[System.ComponentModel.ToolboxItem(false)]
		#endif
		public class TElSAMLAssertionURIRefElement :  TElSAMLAssertionType
		{
		    protected  string FValue;

		    /// <summary>
			/// Releases allocated resources.
			/// </summary>
			private void Cleanup()
		    {
		        SBUtils.__Global.ReleaseString(ref FValue);
		    }

		    /// <summary>
		    /// Destroys an instance of the TElSAMLAssertionURIRefElement.
		    /// </summary> 
		    public override void Destroy()
		    {
		        TElSAMLAssertionURIRefElement self = this;
		        self.Cleanup();      
		        base.Destroy();
		    }
			
		    /// <summary>
			/// Clears the <see cref="TElSAMLAssertionURIRefElement"/> object.
			/// </summary>
			/// <remarks>
		    /// The Clear method clears the contents of this XML element.
		    /// </remarks>
			public override void Clear()
		    {
		        TElSAMLAssertionURIRefElement self = this;
		        self.Cleanup();      
		        base.Clear();
		    }
		    
		    public override void LoadFromXML(TElXMLDOMElement Element)
		    {
		        if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff && Element != null)
		            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAssertionURIRefElement", "LoadFromXML", "Element: " + Element.InnerXML);
		        
		        if (Element == null)
		            throw new EElSAMLError(725003, "No XML element available.");
		            
		        if (Element.LocalName != "AssertionURIRef")
		            throw new EElSAMLError(725009, "Invalid XML element.");

		        Clear();

		        FXMLElement = Element;
		        FValue = Element.TextContent;
		    }
		
		    public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		    {
                TElXMLDOMElement RetVal;
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff && Document != null)
		            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAssertionURIRefElement", "SaveToXML", "Document: " + Document.InnerXML);
		        
		        RetVal = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "AssertionURIRef");
		        RetVal.TextContent = FValue;
		        if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff && RetVal != null)
		            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAssertionURIRefElement", "SaveToXML", "Result: " + RetVal.InnerXML);
		        return RetVal;
		    }

		    /// <summary>
		    /// Specifies the value of the AssertionURIRef element. 
		    /// </summary>
		    public  string Value 
		    {
		    	get { return FValue; }
		    	set { FValue =	value;} 
		    }
		}

        /// <summary>
        /// The TElSAMLEncryptionHandler is a class implementing SAMLSecurityHandler interface, for encryption and decryption of SAML documents.
        /// </summary>
        #if !SBB_NO_FORMS
        [System.ComponentModel.ToolboxItem(false)]
        #endif
        public class TElSAMLEncryptionHandler : TElSAMLSecurityHandler
        {
        	protected TSBSAMLXMLEncryptorPreparedEvent FOnXMLEncryptorPrepared;
        	protected TSBSAMLXMLDecryptorPreparedEvent FOnXMLDecryptorPrepared;
			protected TElX509Certificate FCertificate;
			protected int FDecryptionResult;
			
        	public TElSAMLEncryptionHandler() : base()
        	{}

        	public override void Destroy()
        	{
        		base.Destroy();
        	}
			
			public override TElXMLDOMElement Protect(TElXMLDOMDocument Document, TElXMLDOMElement Elem)
			{
				TElXMLEncryptor X;
				TElXMLEncryptor OveridenX;
				TElXMLKeyInfoX509Data KeyData;
				TElXMLKeyInfoSymmetricData SymKeyData;
				bool CanFree;
				object tempObject;
				
				CanFree = true;
				X = new TElXMLEncryptor();
				try
				{
				    // encrypting the symmetric key and setting up a symmetric key
					X.EncryptedDataType = SBXMLEnc.Unit.xedtElement;
					// based on SAML 2.0 recommendations
					X.EncryptKey = true;
					X.EncryptionMethod = SBXMLEnc.Unit.xemAES;
					X.KeyTransportMethod = SBXMLEnc.Unit.xktRSAOAEP;
					X.KeyEncryptionType = SBXMLEnc.Unit.xetKeyTransport;
					SymKeyData = new TElXMLKeyInfoSymmetricData(true);
					try
					{
					SymKeyData.Key.Generate(256);
					SymKeyData.Key.GenerateIV(128);
					X.KeyData = SymKeyData;
					KeyData = new TElXMLKeyInfoX509Data(false);
					try
					{
					KeyData.Certificate = FCertificate;
					X.KeyEncryptionKeyData = KeyData;
					OveridenX = X;
					if (FOnXMLEncryptorPrepared != null)
					{
						FOnXMLEncryptorPrepared(this, ref OveridenX);
						if (!(X == OveridenX))
						{
							tempObject = X;
							SBUtils.__Global.FreeAndNil(ref tempObject);
							X = (TElXMLEncryptor)(tempObject);
							X = OveridenX;
							CanFree = false;
						}
					}
					// encrypting the node
					X.Encrypt(Elem);
					// Saving the node
					return X.Save(Document);
					}
					finally
					{
						tempObject = KeyData;
						SBUtils.__Global.FreeAndNil(ref tempObject);
						KeyData = (TElXMLKeyInfoX509Data)(tempObject);
						X.KeyEncryptionKeyData = null;
					}
					}
					finally
					{
						tempObject = SymKeyData;
						SBUtils.__Global.FreeAndNil(ref tempObject);
						SymKeyData = (TElXMLKeyInfoSymmetricData)(tempObject);
						X.KeyData = null;
					}
				}
				finally
				{
					if (CanFree)
					{
						tempObject = X;
						SBUtils.__Global.FreeAndNil(ref tempObject);
						X = (TElXMLEncryptor)(tempObject);
					}
				}
			}
			
			public override bool Unprotect(TElXMLDOMDocument Document, TElXMLDOMElement Input, out TElXMLDOMElement Output)
			{
				TElXMLDecryptor X;
				TElXMLDecryptor OveridenX;
				TElXMLKeyInfoX509Data KeyData;
				bool CanFree;
				bool Result = false;
				object tempObject;
				
				Output = null;
				CanFree = true;
				X = new TElXMLDecryptor();
				try
				{
				    X.Load(Input);
				    if (X.EncryptKey && (X.KeyEncryptionType == SBXMLEnc.Unit.xetKeyTransport))
				    {
						KeyData = new TElXMLKeyInfoX509Data(false);
						try
						{
						KeyData.Certificate = FCertificate;
						X.KeyEncryptionKeyData = KeyData;
						OveridenX = X;
						if (FOnXMLDecryptorPrepared != null)
						{
							FOnXMLDecryptorPrepared(this, ref OveridenX);
							if (!(X == OveridenX))
							{
								tempObject = X;
								SBUtils.__Global.FreeAndNil(ref tempObject);
								X = (TElXMLDecryptor)(tempObject);
								X = OveridenX;
								CanFree = false;
							}
						}
						FDecryptionResult = X.Decrypt(Document);
						if (X.DecryptedNode != null)
						{
							Output = X.DecryptedNode as SBXMLCore.TElXMLDOMElement;
							Input.ParentNode.ReplaceChild(X.DecryptedNode, Input);
							X.DecryptedNode = null;
							Result = FDecryptionResult == 0;
						}
						}
						finally
						{
							tempObject = KeyData;
							SBUtils.__Global.FreeAndNil(ref tempObject);
							KeyData = (TElXMLKeyInfoX509Data)(tempObject);
							X.KeyEncryptionKeyData = null;
						}
					}
				}
				finally
				{
					if (CanFree)
					{
						tempObject = X;
						SBUtils.__Global.FreeAndNil(ref tempObject);
						X = (TElXMLDecryptor)(tempObject);
					}
				}
				
				return Result;
			}
			
			public override object Clone()
			{
				throw new EElSAMLError("Unsupported operation");
			}

			public TElX509Certificate Certificate
			{
				get
				{
					return FCertificate;
				}
				set
				{
					FCertificate =	value;
				}
			}

			/// <summary>
			/// Specifies the decryption result for received encrypted messages.
			/// </summary>
			public int DecryptionResult
			{
				get
				{
					return FDecryptionResult;
				}
				set
				{
					FDecryptionResult =	value;
				}
			}

			public event TSBSAMLXMLEncryptorPreparedEvent OnXMLEncryptorPrepared
			{
				add
				{
					FOnXMLEncryptorPrepared = Delegate.Combine(FOnXMLEncryptorPrepared, value) as TSBSAMLXMLEncryptorPreparedEvent;
				}
				remove
				{
					FOnXMLEncryptorPrepared = Delegate.Remove(FOnXMLEncryptorPrepared, value) as TSBSAMLXMLEncryptorPreparedEvent;
				}
			}

			public event TSBSAMLXMLDecryptorPreparedEvent OnXMLDecryptorPrepared
			{
				add
				{
					FOnXMLDecryptorPrepared = Delegate.Combine(FOnXMLDecryptorPrepared, value) as TSBSAMLXMLDecryptorPreparedEvent;
				}
				remove
				{
					FOnXMLDecryptorPrepared = Delegate.Remove(FOnXMLDecryptorPrepared, value) as TSBSAMLXMLDecryptorPreparedEvent;
				}
			}
		}

		/// <summary>
		/// The TElSAMLSimpleValueElement is a class for preserving the various contents of SAML messages.
		/// </summary>
		#if !SBB_NO_FORMS
		[System.ComponentModel.ToolboxItem(false)]
		#endif
		public class TElSAMLSimpleValueElement :  TElSAMLElement
		{
		    protected  string FTagName;
		    protected  string FTagNamespace;
		    protected  string FTagContent;

		    /// <summary>
			/// Releases allocated resources.
			/// </summary>
			private void Cleanup()
		    {
		        SBUtils.__Global.ReleaseString(ref FTagName);
		        SBUtils.__Global.ReleaseString(ref FTagNamespace);
		        SBUtils.__Global.ReleaseString(ref FTagContent);
		    }

		    /// <summary>
		    /// Destroys an instance of the TElSAMLSimpleValueElement.
		    /// </summary>
		    public override void Destroy()
		    {
		        TElSAMLSimpleValueElement self = this;
		        self.Cleanup();      
		        base.Destroy();
		    }
			
		    /// <summary>
			/// Clears the <see cref="TElSAMLSimpleValueElement"/> object.
			/// </summary>
			/// <remarks>
		    /// The Clear method clears the contents of this XML element.
		    /// </remarks>
			public override void Clear()
		    {
		        TElSAMLSimpleValueElement self = this;
		        self.Cleanup();      
		        base.Clear();
		    }
		    
		    public override void LoadFromXML(TElXMLDOMElement Element)
		    {
		        if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff && Element != null)
		            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLSimpleValueElement", "LoadFromXML", "Element: " + Element.InnerXML);
		        
		        if (Element == null)
		            throw new EElSAMLError(725003, "No XML element available.");
		            
		        Clear();

		        FXMLElement = Element;
		        
		        FTagName = Element.LocalName;
		        FTagContent = Element.InnerXML;
		        FTagNamespace = Element.NamespaceURI;	
		    }
		
		    public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		    {
                TElXMLDOMElement RetVal;
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff && Document != null)
		            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLSimpleValueElement", "SaveToXML", "Document: " + Document.InnerXML);
		        
		        RetVal = __Global.CreateElementNS(Document, FTagNamespace, FTagName);
		        RetVal.InnerXML = FTagContent;
		        if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff && RetVal != null)
		            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLSimpleValueElement", "SaveToXML", "Result: " + RetVal.InnerXML);
		        return RetVal;
		    }

		    /// <summary>
		    /// Specifies the value of the TagName element. 
		    /// </summary>
		    public  string TagName 
		    {
		    	get { return FTagName; }
		    	set { FTagName =	value;} 
		    }

		    /// <summary>
		    /// Specifies the value of the TagNamespace element. 
		    /// </summary>
		    public  string TagNamespace
		    {
		    	get { return FTagNamespace; }
		    	set { FTagNamespace =	value;} 
		    }

		    /// <summary>
		    /// Specifies the value of the TagContent element. 
		    /// </summary>
		    public  string TagContent 
		    {
		    	get { return FTagContent; }
		    	set { FTagContent =	value;} 
		    }
		}

		public class Unit : __Global
		{
			public Unit()
			{
			}
		}
}
