#pragma warning disable CS0067, CS0219, CS0649, CS1066, CS1591
using System;
using System.Collections.Generic;
using System.Security;
#region Microsoft Visual C# 2015 and 2017 compatibility
#if NETFRAMEWORK || NETSTANDARD2_0 || NETCOREAPP
namespace SBXMLSig
{
    [SBTypes.PopulateAsyncMethods(true)]
	public partial class TElXMLSigner : TElXMLSigProcessor
	{
		protected SBXMLAdESIntf.TElXAdESSigner FXAdESProcessor;
		protected short FSignatureType;
		protected bool FIncludeKey;
		protected SBXMLSec.TSBXMLFormatElementEvent FOnFormatElement;
		protected SBXMLSec.TSBXMLFormatTextEvent FOnFormatText;
		protected TSBXMLRemoteSignEvent FOnRemoteSign;
		protected SBPublicKeyCrypto.TElRemoteSigningParams FRemoteSigningParams;
		protected String FEnvelopingObjectID;
		protected String FEnvelopingObjectEncoding;
		protected String FEnvelopingObjectMimeType;
		protected void CalculateSignatureValue(Byte[] Buf)
		{
			if (this.FSignatureMethodType == 1)
			{
				if (( this.KeyData as SBXMLSec.TElXMLKeyInfoHMACData )  == null)
					throw new SBXMLDefs.EElXMLSecurityError(725771, "HMAC key data expected.");
				this.Signature.SignatureValue.Value = this.CalculateHMAC(Buf, ( this.KeyData as SBXMLSec.TElXMLKeyInfoHMACData ) .Key, this.FMACMethod);
				if (this.Signature.SignedInfo.SignatureMethod.HMACOutputLength > 0)
					SBUtils.__Global.SetLength(ref this.Signature.SignatureValue.FValue, (this.Signature.SignedInfo.SignatureMethod.HMACOutputLength + 7) >> 3);
			}
			else if ( (this.FSignatureMethod == 0) || (this.FSignatureMethod == 12) ) 
			{
				if (((this.FOnRemoteSign == null) && (!((FKeyMaterial) is SBPublicKeyCrypto.TElDSAKeyMaterial ))) || ((this.FOnRemoteSign != null) && (this.FKeyMaterial != null) && (!((FKeyMaterial) is SBPublicKeyCrypto.TElDSAKeyMaterial))))
					throw new SBXMLDefs.EElXMLSecurityError(725772, "DSA key data expected.");
				this.Signature.SignatureValue.Value = this.SignDSA(Buf, (this.FKeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial), this.FSignatureMethod);
			}
			else if ( (this.FSignatureMethod == 8) || (this.FSignatureMethod == 9) ) 
			{
				if (this.FOnRemoteSign == null)
				{
					if ((this.FSignatureMethod == 8) && (!((FKeyMaterial) is SBPublicKeyCrypto.TElGOST94KeyMaterial )))
						throw new SBXMLDefs.EElXMLSecurityError(725775, "GOST R 34.10-94 key data expected.");
					if ((this.FSignatureMethod == 9) && (!((FKeyMaterial) is SBPublicKeyCrypto.TElGOST2001KeyMaterial )))
						throw new SBXMLDefs.EElXMLSecurityError(725776, "GOST R 34.10-2001 key data expected.");
				}
				else
				{
					if (((this.FSignatureMethod == 8) && (this.FKeyMaterial != null) && (!((FKeyMaterial) is SBPublicKeyCrypto.TElGOST94KeyMaterial ))))
						throw new SBXMLDefs.EElXMLSecurityError(725775, "GOST R 34.10-94 key data expected.");
					if (((this.FSignatureMethod == 9) && (this.FKeyMaterial != null) && (!((FKeyMaterial) is SBPublicKeyCrypto.TElGOST2001KeyMaterial ))))
						throw new SBXMLDefs.EElXMLSecurityError(725776, "GOST R 34.10-2001 key data expected.");
				}
				this.Signature.SignatureValue.Value = this.SignGOST(Buf, this.FKeyMaterial, this.FSignatureMethod, this.FSignatureMethodParameters);
			}
			else if ( (this.FSignatureMethod == 7) || (this.FSignatureMethod == 13) || (this.FSignatureMethod == 14) || (this.FSignatureMethod == 15) || (this.FSignatureMethod == 16) || (this.FSignatureMethod == 17) || (this.FSignatureMethod == 18) ) 
			{
				if (((this.FOnRemoteSign == null) && (!((FKeyMaterial) is SBPublicKeyCrypto.TElECKeyMaterial ))) || ((this.FOnRemoteSign != null) && (this.FKeyMaterial != null) && (!((FKeyMaterial) is SBPublicKeyCrypto.TElECKeyMaterial))))
					throw new SBXMLDefs.EElXMLSecurityError(725774, "ECDSA key data expected");
				this.Signature.SignatureValue.Value = this.SignECDSA(Buf, (this.FKeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial), this.FSignatureMethod);
			}
			else
			{
				if (((this.FOnRemoteSign == null) && (!((FKeyMaterial) is SBPublicKeyCrypto.TElRSAKeyMaterial ))) || ((this.FOnRemoteSign != null) && (this.FKeyMaterial != null) && (!((FKeyMaterial) is SBPublicKeyCrypto.TElRSAKeyMaterial))))
					throw new SBXMLDefs.EElXMLSecurityError(725773, "RSA key data expected.");
				this.Signature.SignatureValue.Value = this.SignRSA(Buf, (this.FKeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial), this.FSignatureMethod);
			}
		}
		protected void CanSign()
		{
			if (this.FSignatureMethodType == 1)
			{
				if (( this.KeyData as SBXMLSec.TElXMLKeyInfoHMACData )  == null)
					throw new SBXMLDefs.EElXMLSecurityError(725771, "HMAC key data expected.");
				if (!((this.FMACMethod == 0) || (this.FMACMethod == 1) || (this.FMACMethod == 2) || (this.FMACMethod == 3) || (this.FMACMethod == 4) || (this.FMACMethod == 5) || (this.FMACMethod == 6)))
					throw new SBXMLDefs.EElXMLSecurityError(725778, "HMAC method not supported.");
			}
			else if ( (this.FSignatureMethod == 0) || (this.FSignatureMethod == 12) ) 
			{
				if ((this.FKeyMaterial == null) || (!((FKeyMaterial) is SBPublicKeyCrypto.TElDSAKeyMaterial )))
					throw new SBXMLDefs.EElXMLSecurityError(725772, "DSA key data expected.");
			}
			else if ( (this.FSignatureMethod == 8) ) 
			{
				if ((this.FKeyMaterial == null) || (!((FKeyMaterial) is SBPublicKeyCrypto.TElGOST94KeyMaterial )))
					throw new SBXMLDefs.EElXMLSecurityError(725775, "GOST R 34.10-94 key data expected.");
			}
			else if ( (this.FSignatureMethod == 9) ) 
			{
				if ((this.FKeyMaterial == null) || (!((FKeyMaterial) is SBPublicKeyCrypto.TElGOST2001KeyMaterial )))
					throw new SBXMLDefs.EElXMLSecurityError(725776, "GOST R 34.10-2001 key data expected.");
			}
			else if ( (this.FSignatureMethod == 7) || (this.FSignatureMethod == 13) || (this.FSignatureMethod == 14) || (this.FSignatureMethod == 15) || (this.FSignatureMethod == 16) || (this.FSignatureMethod == 17) || (this.FSignatureMethod == 18) ) 
			{
				if ((this.FKeyMaterial == null) || (!((FKeyMaterial) is SBPublicKeyCrypto.TElECKeyMaterial )))
					throw new SBXMLDefs.EElXMLSecurityError(725774, "ECDSA key data expected");
			}
			else
			{
				if ((this.FKeyMaterial == null) || (!((FKeyMaterial) is SBPublicKeyCrypto.TElRSAKeyMaterial )))
					throw new SBXMLDefs.EElXMLSecurityError(725773, "RSA key data expected.");
				if (((this.FSignerCertificate != null) && (this.FSignerCertificate.PublicKeyAlgorithm == 11)))
				{
					if (!((this.FSignatureMethod == 19) || (this.FSignatureMethod == 20) || (this.FSignatureMethod == 21) || (this.FSignatureMethod == 22) || (this.FSignatureMethod == 23) || (this.FSignatureMethod == 24) || (this.FSignatureMethod == 25) || (this.FSignatureMethod == 26) || (this.FSignatureMethod == 27)))
						throw new SBXMLDefs.EElXMLSecurityError(725779, "Signature method not supported for this type of the certificate.");
				}
				else if (!((this.FSignatureMethod == 2) || (this.FSignatureMethod == 1) || (this.FSignatureMethod == 3) || (this.FSignatureMethod == 4) || (this.FSignatureMethod == 5) || (this.FSignatureMethod == 6) || (this.FSignatureMethod == 10) || (this.FSignatureMethod == 11) || (this.FSignatureMethod == 19) || (this.FSignatureMethod == 20) || (this.FSignatureMethod == 21) || (this.FSignatureMethod == 22) || (this.FSignatureMethod == 23) || (this.FSignatureMethod == 24) || (this.FSignatureMethod == 25) || (this.FSignatureMethod == 26) || (this.FSignatureMethod == 27)))
					throw new SBXMLDefs.EElXMLSecurityError(725779, "Signature method not supported for this type of the certificate.");
			}
		}
		protected void Clear()
		{
		
			{
				object __o1 = this.FSignature;
				SBUtils.__Global.FreeAndNil(ref __o1);
				this.FSignature = (SBXMLSig.TElXMLSignature)__o1;
			}
			SBUtils.__Global.SetLength(ref this.FSignedInfo, 0);
		}
		protected SBXMLCore.TElXMLCustomFormatter CreateFormatter()
		{
			SBXMLCore.TElXMLCustomFormatter _Result;
        
			if ((this.FOnFormatText != null) || (this.FOnFormatElement != null))
			{
				_Result = new SBXMLSec.TElXMLFormatter();
				(_Result as SBXMLSec.TElXMLFormatter ).OnFormatElement = this.FOnFormatElement;
				(_Result as SBXMLSec.TElXMLFormatter ).OnFormatText = this.FOnFormatText;
			}
			else
				_Result = null;
			return _Result;
		}
		protected void InternalGenerateSignature(Boolean AsyncMode)
		{
			String UsedSignatureMethod = default(String);
		
			SBUtils.__Global.CheckLicenseKey();
			if (((SBUtils.__Global.SwSLicenseKeySet()) && (!(SBUtils.__Global.SwSPackageIncluded(4)))))
				throw new SBBaseClasses.EElLicenseError("Your ZalreNo license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			if (1 - SBUtils.__Global.GetTimeLen() != 0)
				SBXMLSec.__Global.TickCounter();
			this.Clear();
			if (AsyncMode && ((this.FSignatureMethodType != 0) || (this.FSignatureMethod == 8) || (this.FSignatureMethod == 9) || (this.FSignatureMethod == 0) || (this.FSignatureMethod == 12))) 
				throw new SBXMLDefs.EElXMLSecurityError(725783, "Async mode is not supported for this signature method type.");
			if ((!AsyncMode) && (this.FOnRemoteSign == null) && (this.FKeyData == null)) 
				throw new SBXMLDefs.EElXMLSecurityError(725770, "No key data available.");
			this.Signature.SignedInfo.CanonicalizationMethod = SBXMLUtils.__Global.CanonicalizationMethodToURI(this.FCanonicalizationMethod);
			this.Signature.SignedInfo.InclusiveNamespacesPrefixList = this.FInclNSPrefixList;
			this.Signature.SignatureCompliance = this.FSignatureCompliance;
			if (this.FSignatureCompliance != 0)
				this.Signature.SignaturePrefix = "";
			try
			{
				if (this.FSignatureMethodType == 1)
				{
					switch (this.FMACMethod)
					{
						case 0:
							UsedSignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#hmac-md5";
							break;
						case 1:
							UsedSignatureMethod = "http://www.w3.org/2000/09/xmldsig#hmac-sha1";
							break;
						case 2:
							UsedSignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#hmac-sha224";
							break;
						case 3:
							UsedSignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#hmac-sha256";
							break;
						case 4:
							UsedSignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#hmac-sha384";
							break;
						case 5:
							UsedSignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#hmac-sha512";
							break;
						case 6:
							UsedSignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#hmac-ripemd160";
							break;
						default:
							throw new SBXMLDefs.EElXMLSecurityError(725778, "HMAC method not supported.");
					}
					this.Signature.SignedInfo.SignatureMethod.Algorithm = UsedSignatureMethod;
					this.Signature.SignedInfo.SignatureMethod.HMACOutputLength = __Global.HMACOutputLengthes[(int)(this.FMACMethod)];
				}
				else
				{
					switch (this.FSignatureMethod)
					{
						case 0:
							UsedSignatureMethod = "http://www.w3.org/2000/09/xmldsig#dsa-sha1";
							break;
						case 2:
							UsedSignatureMethod = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
							break;
						case 1:
							UsedSignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-md5";
							break;
						case 3:
							UsedSignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
							break;
						case 4:
							UsedSignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384";
							break;
						case 5:
							UsedSignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512";
							break;
						case 6:
							UsedSignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-ripemd160";
							break;
						case 8:
							UsedSignatureMethod = SBXMLDefs.__Global.xmlSignatureAlgorithmGOSTR341094_GOSTR3411.DefaultVersion;
							break;
						case 9:
							UsedSignatureMethod = SBXMLDefs.__Global.xmlSignatureAlgorithmGOSTR34102001_GOSTR3411.DefaultVersion;
							break;
						case 10:
							UsedSignatureMethod = "http://www.w3.org/2007/05/xmldsig-more#rsa-sha224";
							break;
						case 11:
							UsedSignatureMethod = "http://www.w3.org/2007/05/xmldsig-more#rsa-whirlpool";
							break;
						case 12:
							UsedSignatureMethod = "http://www.w3.org/2009/xmldsig11#dsa-sha256";
							break;
						case 7:
							UsedSignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha1";
							break;
						case 13:
							UsedSignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha224";
							break;
						case 14:
							UsedSignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256";
							break;
						case 15:
							UsedSignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha384";
							break;
						case 16:
							UsedSignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha512";
							break;
						case 17:
							UsedSignatureMethod = "http://www.w3.org/2007/05/xmldsig-more#ecdsa-ripemd160";
							break;
						case 18:
							UsedSignatureMethod = "http://www.w3.org/2007/05/xmldsig-more#ecdsa-whirlpool";
							break;
						case 19:
							UsedSignatureMethod = "http://www.w3.org/2007/05/xmldsig-more#rsa-pss";
							break;
						case 20:
							UsedSignatureMethod = "http://www.w3.org/2007/05/xmldsig-more#md5-rsa-MGF1";
							break;
						case 21:
							UsedSignatureMethod = "http://www.w3.org/2007/05/xmldsig-more#sha1-rsa-MGF1";
							break;
						case 22:
							UsedSignatureMethod = "http://www.w3.org/2007/05/xmldsig-more#sha224-rsa-MGF1";
							break;
						case 23:
							UsedSignatureMethod = "http://www.w3.org/2007/05/xmldsig-more#sha256-rsa-MGF1";
							break;
						case 24:
							UsedSignatureMethod = "http://www.w3.org/2007/05/xmldsig-more#sha384-rsa-MGF1";
							break;
						case 25:
							UsedSignatureMethod = "http://www.w3.org/2007/05/xmldsig-more#sha512-rsa-MGF1";
							break;
						case 26:
							UsedSignatureMethod = "http://www.w3.org/2007/05/xmldsig-more#ripemd160-rsa-MGF1";
							break;
						case 27:
							UsedSignatureMethod = "http://www.w3.org/2007/05/xmldsig-more#whirlpool-rsa-MGF1";
							break;
						default:
							throw new SBXMLDefs.EElXMLSecurityError(725779, "Signature method not supported.");
					}
					this.Signature.SignedInfo.SignatureMethod.Algorithm = UsedSignatureMethod;
				}
				if (this.FSignatureMethodParameters != null)
					this.Signature.SignedInfo.SignatureMethod.Parameters = this.FSignatureMethodParameters.Clone();
				this.Signature.SignedInfo.References = this.FReferences;
				if (this.FXAdESProcessor != null)
				{
					this.Signature.QualifyingProperties = this.FXAdESProcessor.QualifyingProperties;
					this.Signature.QualifyingPropertiesReferences = this.FXAdESProcessor.QualifyingPropertiesReferences;
					this.Signature.SetSignaturePropertiesReference();
					if (this.Signature.SignedInfo.SigPropRef != null)
					{
						this.Signature.SignedInfo.SigPropRef.DigestMethod = this.FXAdESProcessor.SignedPropertiesReferenceDigestMethod;
						this.Signature.SignedInfo.FSigPropRefIndex = this.FXAdESProcessor.SignedPropertiesReferenceIndex;
					}
				}
				if ((!AsyncMode) && (this.FOnRemoteSign == null)) 
				{
					if (this.FSignatureMethodType == 0)
						this.UpdateKeyMaterial(true, null);
					this.CanSign();
				}
				else if (this.FSignatureMethodType == 0) 
					this.UpdateKeyMaterial(false, this.FRemoteSigningParams);
				if ((this.IncludeKey) && (this.KeyData != null))
					this.Signature.KeyInfo.SetKeyData(this.KeyData);
				this.Signature.KeyInfo.KeyName = this.FKeyName;
				if ((this.FSignature.FQualifyingProperties != null) && ((this.FSignature.FQualifyingProperties.XAdESVersion == 1) || (this.FSignature.FQualifyingProperties.XAdESVersion == 2))) 
				{
					if (SBStrUtils.__Global.StringIsEmpty(this.FSignature.SignedInfo.ID))
						this.FSignature.SignedInfo.ID = "SignedInfo-" + SBStrUtils.__Global.IntToStr(SBRandom.__Global.SBRndGenerate(2147483647));
					if (this.FReferences != null)
					{
						SBXMLSec.TElXMLReference Reference = default(SBXMLSec.TElXMLReference);
						int i = default(int);
						int __range_hi_1 = (this.FReferences.Count - 1);
						i = 0;
						if ( i <= __range_hi_1 )
						{
							__range_hi_1++;
							while (true)
							{
								Reference = this.FReferences[i];
								if (SBStrUtils.__Global.StringIsEmpty(Reference.ID))
									Reference.ID = "Ref-" + SBStrUtils.__Global.IntToStr(SBRandom.__Global.SBRndGenerate(2147483647));
								i++;
								if (i == __range_hi_1)
									break;
							}
						}
					}
					if ((!(this.FSignature.QualifyingProperties.SignedProperties.IsEmpty())) && (SBStrUtils.__Global.StringIsEmpty(this.FSignature.SignedInfo.FSigPropRef.ID)))
						this.FSignature.SignedInfo.FSigPropRef.ID = "Ref-" + SBStrUtils.__Global.IntToStr(SBRandom.__Global.SBRndGenerate(2147483647));
				}
				if ((this.FSignature.FQualifyingProperties != null) && (!(this.FSignature.QualifyingProperties.SignedProperties.IsEmpty())))
				{
					if ((this.FSignature.FQualifyingProperties.XAdESVersion == 1) && (!(this.FSignature.FQualifyingProperties.SignedProperties.SignedSignatureProperties.IsEmpty())) && (SBStrUtils.__Global.StringIsEmpty(this.FSignature.FQualifyingProperties.SignedProperties.SignedSignatureProperties.ID)))
						this.FSignature.FQualifyingProperties.SignedProperties.SignedSignatureProperties.ID = "SignedSignatureProperties-" + SBStrUtils.__Global.IntToStr(SBRandom.__Global.SBRndGenerate(2147483647));
					if ((this.FSignature.FQualifyingProperties.XAdESVersion == 1) && (!(this.FSignature.FQualifyingProperties.SignedProperties.SignedDataObjectProperties.IsEmpty())) && (SBStrUtils.__Global.StringIsEmpty(this.FSignature.FQualifyingProperties.SignedProperties.SignedDataObjectProperties.ID)))
						this.FSignature.FQualifyingProperties.SignedProperties.SignedDataObjectProperties.ID = "SignedDataObjectProperties-" + SBStrUtils.__Global.IntToStr(SBRandom.__Global.SBRndGenerate(2147483647));
				}
				if ((this.FXAdESProcessor != null) && (this.FXAdESProcessor.TSPClient != null) && (SBStrUtils.__Global.StringIsEmpty(this.FSignature.SignatureValue.ID)))
					this.FSignature.SignatureValue.ID = "SignatureValue-" + SBStrUtils.__Global.IntToStr(SBRandom.__Global.SBRndGenerate(2147483647));
			}
			finally { SBUtils.__Global.ReleaseString(ref UsedSignatureMethod); }
		}
		protected void InternalSaveSignature(ref SBXMLCore.TElXMLDOMNode Node, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMDocument VirtualDocument = default(SBXMLCore.TElXMLDOMDocument);
			SBXMLCore.TElXMLDOMElement SignedInfo = default(SBXMLCore.TElXMLDOMElement);
			SBXMLCore.TElXMLDOMElement ReferencedElement = default(SBXMLCore.TElXMLDOMElement);
			SBXMLCore.TElXMLDOMElement SigProp = default(SBXMLCore.TElXMLDOMElement);
			SBXMLCore.TElXMLDOMElement Signature = default(SBXMLCore.TElXMLDOMElement);
			TElXMLObject EnvelopingObject = default(TElXMLObject);
			SBXMLSec.TElXMLReference Reference = default(SBXMLSec.TElXMLReference);
			String ID = default(String);
			Byte[] CalculatedDataHash = default(Byte[]);
			try
			{
				if (Node != null)
				{
					if (((Node as SBXMLCore.TElXMLDOMDocument) != null))
						VirtualDocument = Node as SBXMLCore.TElXMLDOMDocument;
					else
						VirtualDocument = Node.OwnerDocument;
				}
				else
					VirtualDocument = new SBXMLCore.TElXMLDOMDocument();
				int i = default(int);
				if (Node != null)
				{
					if ((this.SignatureType == 2) && ((Node as SBXMLCore.TElXMLDOMDocument) != null)) 
						throw new SBXMLDefs.EElXMLSecurityError(725009, "Invalid XML element.");
					if (this.SignatureType == 2)
					{
						EnvelopingObject = new TElXMLObject();
						EnvelopingObject.ID = this.FEnvelopingObjectID;
						EnvelopingObject.Encoding = FEnvelopingObjectEncoding;
						EnvelopingObject.MimeType = this.FEnvelopingObjectMimeType;
						if (Node.ParentNode != null)
							EnvelopingObject.DataList.Add(Node.CloneNode(true));
						else
							EnvelopingObject.DataList.Add(Node);
						int ObjectIndex = this.Signature.Objects.Add(EnvelopingObject);
						Signature = SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, null, this.Signature, VirtualDocument);
						if (Node.ParentNode != null)
							Node.ParentNode.ReplaceChild(Signature, Node);
						Node = Signature;
						this.Signature.Objects.Delete(ObjectIndex);
					}
					else
					{
						Signature = SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, null, this.Signature, VirtualDocument);
						if ((Node.LastChild != null) && (Node.LastChild.NodeType == 3) && (SBStrUtils.__Global.StringIsEmpty(SBStrUtils.__Global.StringTrim(Node.LastChild.NodeValue))))
							Node.InsertBefore(Signature, Node.LastChild);
						else
							Node.AppendChild(Signature);
					}
				}
				else
				{
					if ((this.SignatureType == 2) || (this.SignatureType == 4))
						throw new SBXMLDefs.EElXMLSecurityError(725006, "No XML element available.");
					Signature = SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, null, this.Signature, VirtualDocument);
					VirtualDocument.AppendChild(Signature);
					Node = Signature;
				}
				SignedInfo = SBXMLSec.__Global.FindChildElementSig(Signature, "SignedInfo");
				if (SignedInfo == null)
					throw new SBXMLDefs.EElXMLSecurityError(724993, "Internal error");
				if (this.FReferences != null)
				{
					int __range_hi_2 = (this.FReferences.Count - 1);
					i = 0;
					if ( i <= __range_hi_2 )
					{
						__range_hi_2++;
						while (true)
						{
							Reference = this.FReferences[i];
							Reference.OnProcessData += new SBXMLSec.TSBXMLReferenceProcessDataEvent(HandleReferenceProcessData);
							ReferencedElement = null;
							if ((((Reference.DigestValue) == null) || (((System.Array)Reference.DigestValue).Length == 0)) && (!(Reference.IsURIResolved())))
							{
								if ((SBStrUtils.__Global.StringIsEmpty(Reference.URI)) && (Reference.HasURI))
									Reference.URINode = VirtualDocument.DocumentElement;
								else if ((SBXMLUtils.__Global.ExtractIdFromLocalURI(Reference.URI, out ID)) && (!SBStrUtils.__Global.StringIsEmpty(ID)))
								{
									Reference.URINode = SBXMLUtils.__Global.FindElementById(Signature, ID);
									if (Reference.URINode == null)
										Reference.URINode = SBXMLUtils.__Global.FindElementById(VirtualDocument.DocumentElement, ID);
								}
							}
							else
							{
								if ((SBXMLUtils.__Global.ExtractIdFromLocalURI(Reference.URI, out ID)) && (!SBStrUtils.__Global.StringIsEmpty(ID)))
								{
									ReferencedElement = SBXMLUtils.__Global.FindElementById(Signature, ID);
								}
							}
							if ((((Reference.DigestValue) == null) || (((System.Array)Reference.DigestValue).Length == 0)) || (ReferencedElement != null)) 
							{
								if (ReferencedElement != null)
									Reference.URINode = ReferencedElement;
								else if ((this.FOnResolveReference != null) && (!(Reference.IsURIResolved()))) 
									this.FOnResolveReference.Invoke(this, Reference.URI, Reference);
								Reference.UpdateDigestValue(this.FCryptoProviderManager, null);
								ReferencedElement = Reference.XMLElement;
								SBXMLCore.TElXMLCustomFormatter.Push(Formatter, Signature);
								SBXMLCore.TElXMLCustomFormatter.Push(Formatter, SignedInfo);
								SignedInfo.ReplaceChild(SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, null, Reference, VirtualDocument), ReferencedElement);
								SBXMLCore.TElXMLCustomFormatter.Clear(Formatter);
							}
							i++;
							if (i == __range_hi_2)
								break;
						}
					}
				}
				if ((this.FXAdESProcessor != null) && (this.FSignature.QualifyingProperties != null) && (this.FSignature.QualifyingProperties.XMLElement != null))
				{
					if (Formatter != null)
					{
						SBXMLCore.TElXMLCustomFormatter.Push(Formatter, this.FSignature.XMLElement);
						SBXMLCore.TElXMLCustomFormatter.Push(Formatter, this.FSignature.QualifyingProperties.XMLElement.ParentNode as SBXMLCore.TElXMLDOMElement);
						SBXMLCore.TElXMLCustomFormatter.Push(Formatter, this.FSignature.QualifyingProperties.XMLElement);
						if (this.FSignature.QualifyingProperties.UnsignedProperties.XMLElement != null)
							SBXMLCore.TElXMLCustomFormatter.Push(Formatter, this.FSignature.QualifyingProperties.UnsignedProperties.XMLElement);
						if (this.FSignature.QualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement != null)
							SBXMLCore.TElXMLCustomFormatter.Push(Formatter, this.FSignature.QualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement);
					}
					i = this.FXAdESProcessor.TimestampDataObjects(this.FReferences, Formatter);
					if (i != 0)
						throw new SBXMLDefs.EElXMLSecurityError(725784, i, "Timestamp failed ({0}).", i);
					SBXMLCore.TElXMLCustomFormatter.Clear(Formatter);
				}
				if ((this.FSignature.FQualifyingProperties != null) && (!(this.FSignature.QualifyingProperties.SignedProperties.IsEmpty())))
				{
					CalculatedDataHash = this.FSignature.SignedInfo.SigPropRef.DigestValue;
					this.FSignature.SignedInfo.SigPropRef.UpdateDigestValue(this.FCryptoProviderManager, null);
					if (!SBUtils.__Global.CompareMem(CalculatedDataHash, this.FSignature.SignedInfo.SigPropRef.DigestValue))
					{
						SigProp = SBXMLSec.__Global.FindChildElementSig(this.FSignature.SignedInfo.SigPropRef.XMLElement, "DigestValue");
						while (SigProp.LastChild != null)
							SigProp.RemoveChild(SigProp.LastChild);
						ID = SBXMLUtils.__Global.ConvertToBase64String(this.FSignature.SignedInfo.SigPropRef.DigestValue);
						SBXMLCore.TElXMLCustomFormatter.Push(Formatter, null);
						SBXMLCore.TElXMLCustomFormatter.Push(Formatter, Signature);
						SBXMLCore.TElXMLCustomFormatter.Push(Formatter, SignedInfo);
						SBXMLCore.TElXMLCustomFormatter.Push(Formatter, SigProp.ParentNode as SBXMLCore.TElXMLDOMElement);
						SBXMLCore.TElXMLCustomFormatter.Push(Formatter, SigProp);
						SBXMLCore.TElXMLCustomFormatter.AppendText(Formatter, SigProp, ID, 1);
						SBXMLCore.TElXMLCustomFormatter.Clear(Formatter);
					}
				}
			}
			finally { SBUtils.__Global.ReleaseArray(ref CalculatedDataHash); SBUtils.__Global.ReleaseString(ref ID); }
		}
		protected void InternalTimestamp(SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (((FSignature == null) || (FSignature.XMLElement == null)))
				throw new SBXMLDefs.EElXMLSecurityError(725784, "Timestamp failed ({0}).", 0);
			if ((this.FXAdESProcessor != null) && (this.FSignature.QualifyingProperties != null) && (this.FSignature.QualifyingProperties.XMLElement != null))
			{
				if (Formatter != null)
				{
					SBXMLCore.TElXMLCustomFormatter.Push(Formatter, this.FSignature.XMLElement);
					SBXMLCore.TElXMLCustomFormatter.Push(Formatter, this.FSignature.QualifyingProperties.XMLElement.ParentNode as SBXMLCore.TElXMLDOMElement);
					SBXMLCore.TElXMLCustomFormatter.Push(Formatter, this.FSignature.QualifyingProperties.XMLElement);
					if (this.FSignature.QualifyingProperties.UnsignedProperties.XMLElement != null)
						SBXMLCore.TElXMLCustomFormatter.Push(Formatter, this.FSignature.QualifyingProperties.UnsignedProperties.XMLElement);
					if (this.FSignature.QualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement != null)
						SBXMLCore.TElXMLCustomFormatter.Push(Formatter, this.FSignature.QualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement);
				}
				int i = default(int);
				int SigPropRefIndex = default(int);
				SigPropRefIndex = 0;
				if (this.FSignature.SignedInfo.FSigPropRef != null)
				{
					if ((this.FSignature.SignedInfo.FSigPropRefIndex < 0) || (this.FSignature.SignedInfo.FSigPropRefIndex >= this.FReferences.Count))
						SigPropRefIndex = this.FReferences.Add(this.FSignature.SignedInfo.FSigPropRef.Clone());
					else
					{
						SigPropRefIndex = this.FSignature.SignedInfo.FSigPropRefIndex;
						this.FReferences.Insert(SigPropRefIndex, this.FSignature.SignedInfo.FSigPropRef.Clone());
					}
				}
				try
				{
					i = this.FXAdESProcessor.AddUnsignedObjects(this.Signature.SignedInfo.XMLElement, this.Signature.SignatureValue.XMLElement, this.Signature.KeyInfo, this.FReferences, this.Signature.Objects, Formatter);
				}
				finally
				{
					if (this.FSignature.SignedInfo.FSigPropRef != null)
						this.FReferences.Delete(SigPropRefIndex);
				}
				if (i != 0)
					throw new SBXMLDefs.EElXMLSecurityError(725784, i, "Timestamp failed ({0}).", i);
				SBXMLCore.TElXMLCustomFormatter.Clear(Formatter);
			}
		}
		protected void ReplaceSignatureValue(SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement OldElement = FSignature.SignatureValue.XMLElement;
			if (OldElement == null)
				throw new SBXMLDefs.EElXMLSecurityError(724993, "Internal error");
			SBXMLCore.TElXMLCustomFormatter.Push(Formatter, null);
			SBXMLCore.TElXMLCustomFormatter.Push(Formatter, FSignature.XMLElement);
			FSignature.XMLElement.ReplaceChild(FSignature.SignatureValue.SaveToXML(OldElement.OwnerDocument, Formatter), OldElement);
			SBXMLCore.TElXMLCustomFormatter.Clear(Formatter);
		}
		protected Byte[] SignGOST(Byte[] Buf, SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial, short AMethod, SBXMLSec.TElXMLAlgorithmParameters Parameters)
		{
			Byte[] Result = default(Byte[]);
		
			SBPublicKeyCrypto.TElPublicKeyCrypto Engine=null;
			Byte[] CalculatedHash = null;
			int Size = 0;
			SBUtils.__Global.SetLength(ref Result, 0);
			if ((((this.FOnRemoteSign != null) && (this.FRemoteSigningParams != null) && (this.FRemoteSigningParams.ExternalHashCalculation))))
				CalculatedHash = Buf;
			else
				CalculatedHash = SBXMLSec.__Global.CalculateDigest(Buf, 8, Parameters, this.FCryptoProviderManager, null);
			try
			{
				if (this.FOnRemoteSign != null)
					this.FOnRemoteSign(this, CalculatedHash, ref Result);
				else
				{
					if (AMethod == 8)
						Engine = new SBPublicKeyCrypto.TElGOST94PublicKeyCrypto(this.FCryptoProviderManager, null);
					else
						Engine = new SBPublicKeyCrypto.TElGOST2001PublicKeyCrypto(this.FCryptoProviderManager, null);
					try
					{
						Engine.KeyMaterial = KeyMaterial;
						Engine.InputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
						Engine.OutputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
						Engine.InputIsHash = true;
						Engine.HashAlgorithm = 28940;
						Size = 0;
						Engine.SignDetached(CalculatedHash, 0, (CalculatedHash != null) ? ((System.Array)CalculatedHash).Length : 0, ref Result, 0, ref Size);
						SBUtils.__Global.SetLength(ref Result, Size);
						Engine.SignDetached(CalculatedHash, 0, (CalculatedHash != null) ? ((System.Array)CalculatedHash).Length : 0, ref Result, 0, ref Size);
						SBUtils.__Global.SetLength(ref Result, Size);
					}
					finally { { object __o1 = Engine; SBUtils.__Global.FreeAndNil(ref __o1); Engine = (SBPublicKeyCrypto.TElPublicKeyCrypto)__o1; } }
				}
			}
			finally { SBUtils.__Global.ReleaseArray(ref CalculatedHash); }
			return Result;
		}
		protected Byte[] SignRSA(Byte[] Buf, SBPublicKeyCrypto.TElRSAKeyMaterial KeyMaterial, short AMethod)
		{
			Byte[] Result = default(Byte[]);
			SBUtils.__Global.SetLength(ref Result, 0);
		
			SBPublicKeyCrypto.TElRSAPublicKeyCrypto Engine=null;
			Byte[] CalculatedHash = null;
			short SignMethod = SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(AMethod);
			int RSAMethod = default(int);
			int HashAlgorithm = SBXMLSec.__Global.DigestMethodToHashAlgorithm(SignMethod);
			int Size = 0;
			switch (AMethod)
			{
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
				case 10:
				case 11:
					RSAMethod = 0;
					break;
				case 19:
					RSAMethod = 11;
					HashAlgorithm = KeyMaterial.HashAlgorithm;
					SignMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(HashAlgorithm);
					break;
				case 20:
				case 21:
				case 22:
				case 23:
				case 24:
				case 25:
				case 26:
				case 27:
					RSAMethod = 11;
					break;
				default:
					throw new SBXMLDefs.EElXMLSecurityError(725779, "Signature method not supported for this type of the certificate.");
			}
			if ((((this.FOnRemoteSign != null) && (this.FRemoteSigningParams != null) && (this.FRemoteSigningParams.ExternalHashCalculation))))
				CalculatedHash = Buf;
			else
				CalculatedHash = SBXMLSec.__Global.CalculateDigest(Buf, SignMethod, this.FCryptoProviderManager, null);
			try
			{
				if (this.FOnRemoteSign != null)
					this.FOnRemoteSign(this, CalculatedHash, ref Result);
				else
				{
					Engine = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(RSAMethod, this.FCryptoProviderManager, null);
					try
					{
						Engine.KeyMaterial = KeyMaterial;
						Engine.InputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
						Engine.OutputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
						Engine.InputIsHash = true;
						Engine.HashAlgorithm = HashAlgorithm;
						Engine.UseAlgorithmPrefix = true;
						if (RSAMethod == 11)
						{
							Engine.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPSS;
							Engine.SaltSize = KeyMaterial.SaltSize;
							Engine.MGFAlgorithm = KeyMaterial.MGFAlgorithm;
							Engine.TrailerField = KeyMaterial.TrailerField;
						}
						else
							Engine.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPKCS1;
						Size = 0;
						Engine.SignDetached(CalculatedHash, 0, (CalculatedHash != null) ? ((System.Array)CalculatedHash).Length : 0, ref Result, 0, ref Size);
						SBUtils.__Global.SetLength(ref Result, Size);
						Engine.SignDetached(CalculatedHash, 0, (CalculatedHash != null) ? ((System.Array)CalculatedHash).Length : 0, ref Result, 0, ref Size);
						SBUtils.__Global.SetLength(ref Result, Size);
					}
					finally { { object __o2 = Engine; SBUtils.__Global.FreeAndNil(ref __o2); Engine = (SBPublicKeyCrypto.TElRSAPublicKeyCrypto)__o2; } }
				}
			}
			finally { SBUtils.__Global.ReleaseArray(ref CalculatedHash); }
			return Result;
		}
		protected SBPublicKeyCrypto.TElRemoteSigningParams GetRemoteSigningParams()
		{
			if (this.FRemoteSigningParams == null)
				this.FRemoteSigningParams = new SBPublicKeyCrypto.TElRemoteSigningParams();
			SBPublicKeyCrypto.TElRemoteSigningParams _Result = this.FRemoteSigningParams;
			return _Result;
		}
		protected void SetReferences(SBXMLSec.TElXMLReferenceList Value)
		{
			if((Value == this.FReferences))
				return;
			if (this.FOwnReferences)
			{
				{
					object __o4 = this.FReferences;
					SBUtils.__Global.FreeAndNil(ref __o4);
					this.FReferences = (SBXMLSec.TElXMLReferenceList)__o4;
				}
			}
			this.FOwnReferences = false;
			this.FReferences = Value;
		}
		protected void SetCanonicalizationMethod(short Value)
		{
			if (Value == 0)
				throw new SBXMLDefs.EElXMLSecurityError(725058, "No canonicalization method used.");
			this.FCanonicalizationMethod = Value;
			if ((this.FCanonicalizationMethod != 3) && (this.FCanonicalizationMethod != 4))
				this.FInclNSPrefixList = "";
		}
		protected void SetInclusiveNamespacesPrefixList(String Value)
		{
			if ((this.CanonicalizationMethod == 3) || (this.CanonicalizationMethod == 4))
				this.FInclNSPrefixList = Value;
			else
				throw new SBXMLDefs.EElXMLError(724996, "Canonicalization method doesn't support InclusiveNamespaces PrefixList.");
		}
		public TElXMLSigner(SBBaseClasses.Component AOwner) : base(AOwner)
		{
			this.FSignatureType = 4;
			this.FIncludeKey = true;
			this.FReferences = new SBXMLSec.TElXMLReferenceList();
			this.FOwnReferences = true;
			this.FRemoteSigningParams = null;
			this.FEnvelopingObjectID = SBXMLDefs.__Global.EmptyXMLString;
			this.FEnvelopingObjectEncoding = SBXMLDefs.__Global.EmptyXMLString;
			this.FEnvelopingObjectMimeType = SBXMLDefs.__Global.EmptyXMLString;
			this.FXAdESProcessor = null;
		}
		public TElXMLSigner() : this((SBBaseClasses.Component) null)
		{
		}
		public override void Destroy()
		{
			this.Clear();
			SBUtils.__Global.ReleaseString(ref this.FEnvelopingObjectID);
			SBUtils.__Global.ReleaseString(ref this.FEnvelopingObjectEncoding);
			SBUtils.__Global.ReleaseString(ref this.FEnvelopingObjectMimeType);
			{
				object __o1 = this.FRemoteSigningParams;
				SBUtils.__Global.FreeAndNil(ref __o1);
				this.FRemoteSigningParams = (SBPublicKeyCrypto.TElRemoteSigningParams)__o1;
			}
			FXAdESProcessor = null;
			base.Destroy();
		}
		public void CompleteAsyncSign(SBXMLCore.TElXMLDOMDocument Document, SBDC.TElDCAsyncState State)
		{
			SBDC.TElDCBaseMessage baseMessage = State.FindMessageByType(SBDC.TElDCOperationResponseMessage.MetaClass.Instance);
			if (baseMessage == null)
				throw new SBXMLDefs.EElXMLSecurityError(725781, "Bad asynchronous operation state");
			Byte[] SignatureValue = (baseMessage as SBDC.TElDCOperationResponseMessage).OperationResult;
			SBXMLCore.TElXMLNodeSet SignatureNodes = null;
			SBXMLCore.TElXMLCustomFormatter Formatter = this.CreateFormatter();
			try
			{
				SBXMLCore.TElXMLNamespaceMap Namespaces = new SBXMLCore.TElXMLNamespaceMap();
				Namespaces.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
				try
				{
					SignatureNodes = Document.SelectNodes("//ds:Signature", Namespaces);
				}
				finally { { object __o1 = Namespaces; SBUtils.__Global.FreeAndNil(ref __o1); Namespaces = (SBXMLCore.TElXMLNamespaceMap)__o1; } }
				Boolean IsSignatureFound = false;
				int i = default(int);
				int __range_hi_1 = (SignatureNodes.Count - 1);
				i = 0;
				if ( i <= __range_hi_1 )
				{
					__range_hi_1++;
					while (true)
					{
						if ((SignatureNodes.get_NodeDefault(i) as SBXMLCore.TElXMLDOMElement) != null)
						{
							this.Signature.LoadFromXML(SignatureNodes.get_NodeDefault(i) as SBXMLCore.TElXMLDOMElement);
							if (((this.Signature.SignatureValue.Value != null) ? ((System.Array)this.Signature.SignatureValue.Value).Length : 0) == 0)
							{
								IsSignatureFound = true;
								this.Signature.SignatureValue.Value = SignatureValue;
								this.ReplaceSignatureValue(Formatter);
								if (this.IncludeKey && (this.KeyData != null) && (this.Signature.KeyInfo.IsEmpty()))
								{
									this.Signature.KeyInfo.SetKeyData(this.KeyData);
									if (!(this.Signature.KeyInfo.IsEmpty()))
									{
										SBXMLCore.TElXMLDOMNode NextValueNode = FSignature.SignatureValue.XMLElement;
										for (	;
										(NextValueNode.NextSibling != null) && (NextValueNode.NextSibling.NodeType != 1);
										NextValueNode = NextValueNode.NextSibling )
										;
										NextValueNode = NextValueNode.NextSibling;
										SBXMLCore.TElXMLCustomFormatter.Push(Formatter, null);
										if (NextValueNode != null)
										{
											SBXMLCore.TElXMLCustomFormatter.Push(Formatter, FSignature.XMLElement);
											FSignature.XMLElement.InsertBefore(FSignature.KeyInfo.SaveToXML(Document, Formatter), NextValueNode);
										}
										else
											SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, FSignature.XMLElement, this.Signature.KeyInfo, Document);
										SBXMLCore.TElXMLCustomFormatter.Clear(Formatter);
									}
								}
								if ((this.XAdESProcessor != null) && (this.Signature.QualifyingProperties != null))
								{
									this.XAdESProcessor.QualifyingProperties = this.Signature.QualifyingProperties;
									this.XAdESProcessor.XAdESVersion = this.Signature.QualifyingProperties.XAdESVersion;
									this.InternalTimestamp(Formatter);
								}
								break;
							}
						}
						i++;
						if (i == __range_hi_1)
							break;
					}
				}
				if (!IsSignatureFound)
					throw new SBXMLDefs.EElXMLSecurityError(725782, "Pre-signed Signature element not found");
			}
			finally { { object __o2 = Formatter; SBUtils.__Global.FreeAndNil(ref __o2); Formatter = (SBXMLCore.TElXMLCustomFormatter)__o2; } { object __o3 = SignatureNodes; SBUtils.__Global.FreeAndNil(ref __o3); SignatureNodes = (SBXMLCore.TElXMLNodeSet)__o3; } SBUtils.__Global.ReleaseArray(ref SignatureValue); }
		}
		public SBDC.TElDCAsyncState InitiateAsyncSign(ref SBXMLCore.TElXMLDOMNode Node)
		{
			SBDC.TElDCAsyncState _Result;
		
			_Result = this.InitiateAsyncSign(null, ref Node, SBUtils.__Global.EmptyArray());
			return _Result;
		}
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, ref SBXMLCore.TElXMLDOMNode Node)
		{
			SBDC.TElDCAsyncState _Result;
		
			_Result = this.InitiateAsyncSign(Pars, ref Node, SBUtils.__Global.EmptyArray());
			return _Result;
		}
		public SBDC.TElDCAsyncState InitiateAsyncSign(ref SBXMLCore.TElXMLDOMNode Node, Byte[] AdditionalData)
		{
			SBDC.TElDCAsyncState _Result;
		
			_Result = this.InitiateAsyncSign(null, ref Node, AdditionalData);
			return _Result;
		}
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, ref SBXMLCore.TElXMLDOMNode Node, Byte[] AdditionalData)
		{
			if (FSignature == null)
				this.GenerateSignatureAsync();
			if ((!(SBXMLSec.__Global.IsRSASignatureMethod(FSignatureMethod))) && (!(SBXMLSec.__Global.IsRSAPSSSignatureMethod(FSignatureMethod))))
				throw new SBXMLDefs.EElXMLSecurityError(725779, "Signature method not supported for this type of the certificate.");
			SBXMLCore.TElXMLCustomFormatter Formatter = this.CreateFormatter();
			SBDC.TElDCAsyncState _Result;
			String Signed = null;
			Byte[] SignedInfoStr = null;
			Byte[] InputHash = null;
			try
			{
				this.InternalSaveSignature(ref Node, Formatter);
				Signed = FSignature.SignedInfo.XMLElement.GetOuterXMLCanonical(FCanonicalizationMethod, FInclNSPrefixList);
				SignedInfoStr = SBStrUtils.__Global.StrToUTF8(Signed);
				FSignedInfo = SignedInfoStr;
				short HashMethod = SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(FSignatureMethod);
				if ((FSignatureMethod == 19) && (FKeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial))
					HashMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(((FKeyMaterial) as SBPublicKeyCrypto.TElRSAKeyMaterial).HashAlgorithm);
				InputHash = SBXMLSec.__Global.CalculateDigest(SignedInfoStr, HashMethod, this.FCryptoProviderManager, null);
				SBDCDef.TElDCX509SignParameters Params = new SBDCDef.TElDCX509SignParameters();
				try
				{
					Params.UsePSS = SBXMLSec.__Global.IsRSAPSSSignatureMethod(FSignatureMethod);
					if (Params.UsePSS)
					{
						Params.FixedPSSParams = true;
						if ((FSignatureMethodParameters as SBXMLSec.TElXMLRSAPSSParameters) != null)
						{
							Params.SaltSize = (FSignatureMethodParameters as SBXMLSec.TElXMLRSAPSSParameters).SaltLength;
							Params.MGFAlgorithm = (FSignatureMethodParameters as SBXMLSec.TElXMLRSAPSSParameters).MaskGenerationFunction;
							Params.TrailerField = (FSignatureMethodParameters as SBXMLSec.TElXMLRSAPSSParameters).TrailerField;
						}
						else if ((FKeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial) != null)
						{
							Params.SaltSize = (FKeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).SaltSize;
							Params.MGFAlgorithm = (FKeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).MGFAlgorithm;
							Params.TrailerField = (FKeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).TrailerField;
						}
					}
					String Alias = null;
					_Result = SBDCDef.__Global.DefaultDCRequestFactory().CreatePKCS1SignRequest("MainOperation", InputHash, SBXMLSec.__Global.DigestMethodToHashAlgorithm(HashMethod), Params, FIncludeKey, AdditionalData, Pars, ref Alias);
				}
				finally { { object __o1 = Params; SBUtils.__Global.FreeAndNil(ref __o1); Params = (SBDCDef.TElDCX509SignParameters)__o1; } }
			}
			finally { { object __o2 = Formatter; SBUtils.__Global.FreeAndNil(ref __o2); Formatter = (SBXMLCore.TElXMLCustomFormatter)__o2; } SBUtils.__Global.ReleaseArray(ref SignedInfoStr); SBUtils.__Global.ReleaseArray(ref InputHash); SBUtils.__Global.ReleaseString(ref Signed); }
			return _Result;
		}
		public void GenerateSignature()
		{
			this.InternalGenerateSignature(false);
		}
		public void GenerateSignatureAsync()
		{
			this.InternalGenerateSignature(true);
		}
		[System.Obsolete("TElXMLSigner.Sign() method is deprecated. Use GenerateSignature() or GenerateSignatureAsync() method instead.", false)]
		public void Sign()
		{
			this.InternalGenerateSignature(false);
		}
		public void Save(ref SBXMLCore.TElXMLDOMNode Node)
		{
			if (FSignature == null)
				this.GenerateSignature();
			SBXMLCore.TElXMLCustomFormatter Formatter = this.CreateFormatter();
			String Signed = null;
			try
			{
				this.InternalSaveSignature(ref Node, Formatter);
				Signed = FSignature.SignedInfo.XMLElement.GetOuterXMLCanonical(FCanonicalizationMethod, FInclNSPrefixList);
				Byte[] SignedInfoStr = SBStrUtils.__Global.StrToUTF8(Signed);
				FSignedInfo = SignedInfoStr;
				this.CalculateSignatureValue(FSignedInfo);
				this.ReplaceSignatureValue(Formatter);
				this.InternalTimestamp(Formatter);
			}
			finally { { object __o1 = Formatter; SBUtils.__Global.FreeAndNil(ref __o1); Formatter = (SBXMLCore.TElXMLCustomFormatter)__o1; } SBUtils.__Global.ReleaseString(ref Signed); }
		}
		public SBXMLCore.TElXMLDOMDocument SaveDetached()
		{
			SBXMLCore.TElXMLDOMNode Node = null;
			SBXMLCore.TElXMLDOMDocument Document = new SBXMLCore.TElXMLDOMDocument();
			try
			{
				Node = Document;
				this.FSignatureType = 1;
				this.Save(ref Node);
			}
			catch (System.Exception)
			{
				{
					object __o1 = Document;
					SBUtils.__Global.FreeAndNil(ref __o1);
					Document = (SBXMLCore.TElXMLDOMDocument)__o1;
				}
				throw;
			}
			return Document;
		}
		public SBXMLCore.TElXMLDOMElement SaveEnveloped(SBXMLCore.TElXMLDOMElement ParentElement)
		{
			SBXMLCore.TElXMLDOMElement _Result;
		
			SBXMLCore.TElXMLDOMNode Node = ParentElement;
			this.FSignatureType = 4;
			this.Save(ref Node);
			_Result = this.FSignature.XMLElement;
			return _Result;
		}
		public SBXMLCore.TElXMLDOMElement SaveEnveloping(SBXMLCore.TElXMLDOMNode EnvelopingNode)
		{
			SBXMLCore.TElXMLDOMElement _Result;
		
			this.FSignatureType = 2;
			SBXMLCore.TElXMLDOMNode Node = EnvelopingNode;
			this.Save(ref Node);
			_Result = this.FSignature.XMLElement;
			return _Result;
		}
		public void UpdateReferencesDigest()
		{
			if (FReferences == null)
				return;
			SBXMLSec.TElXMLReference Reference = default(SBXMLSec.TElXMLReference);
			int i = default(int);
			int __range_hi_1 = (this.FReferences.Count - 1);
			i = 0;
			if ( i <= __range_hi_1 )
			{
				__range_hi_1++;
				while (true)
				{
					Reference = this.FReferences[i];
					if (Reference.IsURIResolved())
						Reference.UpdateDigestValue(this.FCryptoProviderManager, null);
					i++;
					if (i == __range_hi_1)
						break;
				}
			}
		}
		public SBXMLSec.TElXMLReferenceList References
		{
			get
			{
				return this.FReferences;
			}
			set
			{
				this.SetReferences(value);
			}
		}
		public SBPublicKeyCrypto.TElRemoteSigningParams RemoteSigningParams
		{
			get
			{
				return this.GetRemoteSigningParams();
			}
		}
		public SBXMLAdESIntf.TElXAdESSigner XAdESProcessor
		{
			get
			{
				return this.FXAdESProcessor;
			}
			set
			{
				this.FXAdESProcessor = value;
			}
		}
		public short CanonicalizationMethod
		{
			get
			{
				return this.FCanonicalizationMethod;
			}
			set
			{
				this.SetCanonicalizationMethod(value);
			}
		}
		public String InclusiveNamespacesPrefixList
		{
			get
			{
				return this.FInclNSPrefixList;
			}
			set
			{
				this.SetInclusiveNamespacesPrefixList(value);
			}
		}
		public short SignatureType
		{
			get
			{
				return this.FSignatureType;
			}
			set
			{
				this.FSignatureType = value;
			}
		}
		public short SignatureCompliance
		{
			get
			{
				return this.FSignatureCompliance;
			}
			set
			{
				this.FSignatureCompliance = value;
			}
		}
		public short SignatureMethodType
		{
			get
			{
				return this.FSignatureMethodType;
			}
			set
			{
				this.FSignatureMethodType = value;
			}
		}
		public short MACMethod
		{
			get
			{
				return this.FMACMethod;
			}
			set
			{
				this.FMACMethod = value;
			}
		}
		public short SignatureMethod
		{
			get
			{
				return this.FSignatureMethod;
			}
			set
			{
				this.FSignatureMethod = value;
			}
		}
		public Boolean IncludeKey
		{
			get
			{
				return this.FIncludeKey;
			}
			set
			{
				this.FIncludeKey = value;
			}
		}
		public String KeyName
		{
			get
			{
				return this.FKeyName;
			}
			set
			{
				this.FKeyName = value;
			}
		}
		public String EnvelopingObjectID
		{
			get
			{
				return this.FEnvelopingObjectID;
			}
			set
			{
				this.FEnvelopingObjectID = value;
			}
		}
		public String EnvelopingObjectEncoding
		{
			get
			{
				return this.FEnvelopingObjectEncoding;
			}
			set
			{
				this.FEnvelopingObjectEncoding = value;
			}
		}
		public String EnvelopingObjectMimeType
		{
			get
			{
				return this.FEnvelopingObjectMimeType;
			}
			set
			{
				this.FEnvelopingObjectMimeType = value;
			}
		}
		public event SBXMLSec.TSBXMLFormatElementEvent OnFormatElement
		{
			add
			{
				FOnFormatElement = Delegate.Combine(FOnFormatElement, value) as SBXMLSec.TSBXMLFormatElementEvent;
			}
			remove
			{
				FOnFormatElement = Delegate.Remove(FOnFormatElement, value) as SBXMLSec.TSBXMLFormatElementEvent;
			}
		}
		public event SBXMLSec.TSBXMLFormatTextEvent OnFormatText
		{
			add
			{
				FOnFormatText = Delegate.Combine(FOnFormatText, value) as SBXMLSec.TSBXMLFormatTextEvent;
			}
			remove
			{
				FOnFormatText = Delegate.Remove(FOnFormatText, value) as SBXMLSec.TSBXMLFormatTextEvent;
			}
		}
		public event TSBXMLRemoteSignEvent OnRemoteSign
		{
			add
			{
				FOnRemoteSign = Delegate.Combine(FOnRemoteSign, value) as TSBXMLRemoteSignEvent;
			}
			remove
			{
				FOnRemoteSign = Delegate.Remove(FOnRemoteSign, value) as TSBXMLRemoteSignEvent;
			}
		}
    }
}
#endif
#endregion
