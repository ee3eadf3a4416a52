namespace ZalreNo
{
    using System;
    using SBUtils;
    using SBStrUtils;
    using SBX509;
    using SBPublicKeyCrypto;
    using SBCustomCertStorage;
    using SBMessages;
    using SBStreams;
    using SBXMLCore;
    using SBXMLSig;
    using SBXMLUtils;
    using SBXMLSOAP;
    using SBXMLWSSCore;
    using SBXMLSOAPSecurity;
    using System.Text;
    using System.IO;

    #if SB_ATTRIBUTES
    [sbx200jc("SOAPQuickSigner", 921, "")]
    #endif
    public class sbx200gc : sbx200kg
    {

        protected virtual void a9(object owner)
        {
            if (owner is sbx200gb)
            {
                dlu = (sbx200gb)owner;
            }
        }

        protected sbx200u7 dlq;

        protected sbx200jy dlr;

        protected sbx200u8 dls;

        protected sbx200u9 dlt;

        protected sbx200gb dlu;

        protected SBXMLCore.TElXMLDOMDocument dlv;

        protected SBXMLSOAP.TElXMLSOAPMessage dlw;

        protected SBXMLSOAP.TElXMLSOAPBaseSignatureHandler dlx;

        protected string dly;

        protected string dlz;

        protected System.IO.Stream dma;

        protected System.IO.Stream dmb;

        protected byte[] dmc;

        protected byte[] dmd;

        protected string dme;

        protected sbx200ge dmf;

        protected sbx200ge dmg;

        protected int dmh;

        protected SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate dmi;

        protected sbx200w dmj;

        protected sbx200u dmk;

        protected sbx200u dml;

        protected SBCustomCertStorage.TElCustomCertStorage dmm;

        protected sbx200gd dmn;

        protected sbx200gd dmo;

        protected short dmp;

        protected string dmq;

        protected string dmr;

        protected byte[] dms;

        protected int dmt;

        protected bool dmu;

        protected bool dmv;

        protected string dmw;

        protected int dmx;

        protected bool dmy;

        protected bool dmz;

        protected short dna;

        protected string dnb;

        protected string dnc;

        protected string dnd;

        protected string dne;

        protected string dnf;

        protected string dng;

        protected string dnh;

        protected string dni;

        protected string dnj;

        protected string dnk;

        protected sbx200va dnl;

        protected string dnm;

        protected sbx200ab dnn;

        protected bool dno;

        protected sbx200i7 c7()
        {
            sbx200i7 reference;
            reference = new sbx200i7();
            reference.HashAlgorithm = dmr;
            if (dmh == 2)
            {
                reference.CanonicalizationMethod = 1;
            }
            else if (dmh == 1)
            {
                reference.CanonicalizationMethod = 3;
            }
            return reference;
        }

        // This is a factory method for creating a SignatureHandler
        protected SBXMLSOAP.TElXMLSOAPBaseSignatureHandler c8()
        {
            SBXMLSOAP.TElXMLSOAPBaseSignatureHandler result;
            SBXMLSOAPSecurity.TElXMLWSSSignatureHandler wssHandler;
            SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler soapHandler;
            if (dmh == 1)
            {
                wssHandler = new SBXMLSOAPSecurity.TElXMLWSSSignatureHandler(null);
                result = wssHandler;
            }
            else
            {
                soapHandler = new SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler(null);
                result = soapHandler;
            }
            result.KeyName = dnb;
            return result;
        }

        protected virtual SBXMLAdESIntf.TElXAdESSigner ba()
        {
            SBXMLAdESIntf.TElXAdESSigner result;
            result = null;
            return result;
        }

        protected virtual void bb(SBXMLSig.TElXMLSigner signer)
        {
        }

        protected virtual void bc(SBXMLSig.TElXMLSigner signer)
        {
        }

        protected virtual void bd(SBXMLSig.TElXMLSigner signer)
        {
        }

        protected virtual void be(SBXMLSig.TElXMLSigner signer)
        {

        }

        protected virtual void bf()
        {
        }

        protected void c9()
        {
            sbx200gc self;
            self = this;
            try
            {
                if (!sbx200jo.y(dly))
                {
                    dlv.LoadFromFile(dly, dme, true);
                    self.a(0, "SOAPSigner.AfterLoadDocument.XMLDocument", dlv);
                    dlw.LoadFromXML(dlv);
                }
                else
                {
                    System.IO.Stream stream;
                    {
                        if (dma == null)
                        {
                            stream = sbx200ki.b(dmc);
                        }
                        else
                        {
                            stream = dma;
                        }
                        try
                        {
                            dlv.LoadFromStream(stream, dme, true);
                            self.a(0, "SOAPSigner.AfterLoadDocument.XMLDocument", dlv);
                            dlw.LoadFromXML(dlv);
                        }
                        finally
                        {
                            if (stream != null && stream != dma)
                            {
                                object tempVar = stream;
                                sbx200jo.a(ref tempVar);
                                stream = (System.IO.Stream)tempVar;
                            }
                        }
                    }
                }
                self.a(0, "SOAPSigner.AfterLoadMessage.SOAPMessage", dlw);
            }
            catch (System.Exception error)
            {
                sbx200ki.a(error, "Failed to load the message");
            }
        }

        protected void da()
        {
            sbx200gc self;
            self = this;
            try
            {
                self.a(0, "SOAPSigner.BeforeSaveMessage.SOAPMessage", dlw);
                self.a(0, "SOAPSigner.BeforeSaveDocument.XMLDocument", dlv);
                if (!sbx200jo.y(dlz))
                {
                    dlv.SaveToFile(dlz, 0, dme);
                }
                else
                {
                    System.IO.Stream stream;
                    {
                        if (dmb == null)
                        {
                            stream = new System.IO.MemoryStream();
                        }
                        else
                        {
                            stream = dmb;
                        }
                        try
                        {
                            dlv.SaveToStream(stream, 0, dme);
                            if (dmb == null)
                            {
                                dmd = sbx200ki.b(stream);
                            }
                        }
                        finally
                        {
                            if (stream != dmb)
                            {
                                object tempVar = stream;
                                sbx200jo.a(ref tempVar);
                                stream = (System.IO.Stream)tempVar;
                            }
                        }
                    }
                }
            }
            catch (System.Exception error)
            {
                sbx200ki.a(error, "Failed to save the message");
            }
        }

        protected SBDC.TElDCAsyncState a(bool external, bool asyncMode)
        {
            sbx200gc self;
            SBXMLSOAP.TElXMLSOAPBaseSignatureHandler handler;
            SBDCSec.TElDCParameters dcParams;
            SBDCSec.TElDCClientPSKRequestSignatureHandler pskHandler;
            SBXMLSec.TElXMLKeyInfoHMACData hmacData;
            SBDC.TElDCAsyncState result;
            self = this;
            result = null;
            dlx = null;
            dno = external;
            int tempVar = 0;
            if (dmc != null)
            {
                tempVar = (dmc).Length;
            }
            if (sbx200jo.y(dly) && dma == null && tempVar == 0)
            {
                sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
            }
            if (!sbx200jo.y(dly) && !(dma == null))
            {
                sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
            }
            if (!sbx200jo.y(dly) && !(System.IO.File.Exists(dly)))
            {
                sbx200jo.b(33554433, "The input file does not exist");
            }
            if (!sbx200jo.y(dlz) && !(dmb == null))
            {
                sbx200jo.b(1048578, "Either output filename or output stream should be specified, but not both");
            }
            if (dmh == 0)
            {
                sbx200jo.b(1048578, "No signature type is specified");
            }
            if ((!dno && !asyncMode) && !dmu)
            {
                if (dmj == null || !(dmj.NativeCertificate != null))
                {
                    sbx200jo.b(1048578, "No signing certificate is provided");
                }
                if (!dmj.NativeCertificate.PrivateKeyExists)
                {
                    sbx200jo.b(1048581, "The certificate does not have an associated private key");
                }
            }
            dmd = sbx200jo.h();
            self.c9();
            handler = self.c8();
            dlx = handler;
            dmm = new SBCustomCertStorage.TElMemoryCertStorage();
            try
            {
                dlw.AddSignature(handler, true);
                handler.OnPrepareSignature += this.a;
                handler.OnBeforeSign += this.b;
                handler.OnAfterSign += this.c;
                if (handler is SBXMLSOAPSecurity.TElXMLWSSSignatureHandler && !(dmx < 0) && dmx < dlw.SecurityHeaderCount)
                {
                    ((handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)).SecurityHeader = dlw.get_SecurityHeaders(dmx);
                }
                if (dmn.Count > 0)
                {
                    string idNamespace;
                    if (dmh == 1)
                    {
                        idNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
                    }
                    else
                    {
                        idNamespace = "http://schemas.xmlsoap.org/soap/security/2000-12";
                    }
                    dmf.d(new sbx200i8("soap_cur_ver", dlw.Envelope.NamespaceURI));
                    try
                    {
                        sbx200ky.a(dmn, handler.References, dlv, sbx200jo.h(), dmf, "", idNamespace, "");
                    }
                    finally
                    {
                        dmf.RemoveAt(dmf.Count - 1);
                    }
                }
                else
                {
                    handler.AddReference(dlw.Envelope.Body, true);
                }
                if (dmj != null && dmj.NativeCertificate != null)
                {
                    dmm.Add(dmj.NativeCertificate, true);
                }
                sbx200kk.a(dmk, dmm, false);
                handler.OwnXAdESProcessor = true;
                handler.XAdESProcessor = ba();
                self.a(0, "SOAPSigner.BeforeSign.SignatureHandler", handler);
                try
                {
                    if (asyncMode)
                    {
                        SBDC.TSBDCAsyncSignMethod signMethod;
                        signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
                        if (dnn.Method == 0)
                        {
                            signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
                        }
                        else
                        {
                            sbx200jo.b(1048578, "Unsupported async sign method");
                        }
                        pskHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
                        dcParams = new SBDCSec.TElDCParameters();
                        try
                        {
                            int tempVar2 = 0;
                            string tempVar3 = dnn.ans;
                            if (tempVar3 != null)
                            {
                                tempVar2 = tempVar3.Length;
                            }
                            if (tempVar2 > 0)
                            {
                                dcParams.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(dnn.ans), 0);
                            }
                            pskHandler.KeyID = dnn.KeyID;
                            pskHandler.KeySecret = dnn.KeySecret;
                            dcParams.AsyncSignMethod = signMethod;
                            dcParams.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
                            dcParams.SecurityParameters.SignatureHandler = pskHandler;
                            dcParams.SecurityParameters.UseAuthenticatedRequests = true;
                            dcParams.SecurityParameters.HashAlgorithm = dnn.ano;
                            dcParams.PublicKeyAlgorithm = dnn.anp;
                            dcParams.DocumentID = dmw;
                            if (dmh == 1)
                            {
                                if (dmm.Count == 1)
                                {
                                    result = ((handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)).InitiateAsyncSign(dcParams, dmm[0], dmi, SBXMLWSSCore.TSBXMLWSSETokenType.X509v3, dni, SBStrUtils.__Global.StrToUTF8(dnn.Data));
                                }
                                else
                                {
                                    result = ((handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)).InitiateAsyncSign(dcParams, dmm, dmi, SBXMLWSSCore.TSBXMLWSSETokenType.PKCS7, dni, SBStrUtils.__Global.StrToUTF8(dnn.Data));
                                }
                            }
                            else
                            {
                                result = ((handler as SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler)).InitiateAsyncSign(dcParams, dmm, dmy, dmz, dna, SBStrUtils.__Global.StrToUTF8(dnn.Data));
                            }
                        }
                        finally
                        {
                            object tempVar4 = dcParams;
                            sbx200jo.a(ref tempVar4);
                            dcParams = (SBDCSec.TElDCParameters)tempVar4;
                            object tempVar5 = pskHandler;
                            sbx200jo.a(ref tempVar5);
                            pskHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)tempVar5;
                        }
                    }
                    else if (dmh == 1)
                    {
                        if (dmu)
                        {
                            hmacData = new SBXMLSec.TElXMLKeyInfoHMACData(true);
                            hmacData.Key.Key = SBUtils.__Global.CloneArray(dms);
                            try
                            {
                                ((handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)).Sign(hmacData, 3, false);
                            }
                            finally
                            {
                                object tempVar6 = hmacData;
                                sbx200jo.a(ref tempVar6);
                                hmacData = (SBXMLSec.TElXMLKeyInfoHMACData)tempVar6;
                            }
                        }
                        else if (dmm.Count == 1)
                        {
                            ((handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)).Sign(dmm[0], dmi, SBXMLWSSCore.TSBXMLWSSETokenType.X509v3, dni);
                        }
                        else
                        {
                            ((handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)).Sign(dmm, dmi, SBXMLWSSCore.TSBXMLWSSETokenType.X509v3, dni);
                        }
                    }
                    else
                    {
                        ((handler as SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler)).Sign(dmm, dmy, dmz, dna);
                    }
                }
                catch (System.Exception error)
                {
                    sbx200ki.a(error, "Failed to sign the message");
                }
            }
            finally
            {
                object tempVar10 = dmm;
                sbx200jo.a(ref tempVar10);
                dmm = (SBCustomCertStorage.TElCustomCertStorage)tempVar10;
                bf();
            }
            self.da();
            return result;
        }

        protected void a(object sender, byte[] data, ref byte[] signedData)
        {
            
            sbx200gc self;
            SBXMLSig.TElXMLSigner signer;
            self = this;
            if (sender is SBXMLSig.TElXMLSigner)
            {
                signer = sender as SBXMLSig.TElXMLSigner;
            }
            else
            {
                signer = null;
            }
            signedData = self.a(signer, data);
        }

        protected void a(object sender, ref string text, short textType, int level, string path)
        {
            dnl.a(ref text, textType, level, path);
            if (dlu != null)
            {
                {
                    string[] textParts;
                    textParts = sbx200jo.p(text);
                    dlu.FireFormatText(textParts, textType, level, path);
                    text = sbx200jo.a(textParts);
                }
            }
        }

        protected void a(object sender, SBXMLCore.TElXMLDOMElement element, int state, string path, ref string startText, ref string endText)
        {
            if (state == 1 && element.LocalName == "Signature")
            {
                if (!sbx200jo.y(dng))
                {
                    sbx200ky.a(element, dng);
                }
                if (!sbx200jo.y(dnh) && dnl.ParentNode is SBXMLCore.TElXMLDOMElement)
                {
                    SBXMLCore.TElXMLDOMNodeList nodes;
                    nodes = SBXMLUtils.__Global.ParseNodeListFromXMLString(dnh, element.OwnerDocument);
                    if (nodes != null)
                    {
                        {
                            SBXMLCore.TElXMLDOMNode node;
                            if (dnl.ParentNode.LastChild != null && dnl.ParentNode.LastChild.NodeType == 3 && sbx200jo.y(sbx200jo.v(dnl.ParentNode.LastChild.NodeValue)))
                            {
                                node = nodes.GetFirstNode();
                                while (node != null)
                                {
                                    dnl.ParentNode.InsertBefore(node.CloneNode(true), dnl.ParentNode.LastChild);
                                    node = nodes.GetNextNode(node);
                                }
                            }
                            else
                            {
                                node = nodes.GetFirstNode();
                                while (node != null)
                                {
                                    dnl.ParentNode.AppendChild(node.CloneNode(true));
                                    node = nodes.GetNextNode(node);
                                }
                            }
                        }
                    }
                }
            }
            dnl.a(element, state, path, ref startText, ref endText);
            if (dlu != null)
            {
                {
                    string[] startParts;
                    startParts = sbx200jo.p(startText);
                    string[] endParts;
                    endParts = sbx200jo.p(endText);
                    dlu.FireFormatElement(startParts, endParts, state, path, sbx200ky.a(element));
                    startText = sbx200jo.a(startParts);
                    endText = sbx200jo.a(endParts);
                }
            }
            if (state == 1 && ((startText != null ? startText.Length : 0) > 0 && dnl.a(true) && dnl.ParentNode is SBXMLCore.TElXMLDOMElement))
            {
                if (dnl.ParentNode.LastChild != null && dnl.ParentNode.LastChild.NodeType == 3 && sbx200jo.y(sbx200jo.v(dnl.ParentNode.LastChild.NodeValue)))
                {
                    SBXMLUtils.__Global.InsertTextBeforeXMLElement(startText, dnl.ParentNode as SBXMLCore.TElXMLDOMElement, dnl.ParentNode.LastChild);
                }
                else
                {
                    SBXMLUtils.__Global.AddTextToXMLElement(startText, dnl.ParentNode as SBXMLCore.TElXMLDOMElement);
                    SBXMLUtils.__Global.AddTextToXMLElement("\n" + dnl.a(0), dnl.ParentNode as SBXMLCore.TElXMLDOMElement);
                }
            }
        }

        protected void a(object sender, string uri, SBXMLSec.TElXMLReference reference)
        {
            sbx200i7 referenceInfo;
            SBXMLCore.TElXMLDOMElement target;
            int i;
            int last; // loop control
            int index;
            if (dlx == null)
            {
                return;
            }
            index = -1;
            last = dlx.References.Count - 1;
            i = 0;
            if (i <= last)
            {
                last++;
                do
                {
                    if (dlx.References[i] == reference)
                    {
                        index = i;
                        break;
                    }
                    i++;
                }
                while (i != last);
            }
            if (index < 0 || index >= dmn.Count)
            {
                return;
            }
            if (dlu != null)
            {
                dlu.FireResolveReference(uri, index);
            }
            if (index >= dmn.Count)
            {
                return;
            }
            referenceInfo = dmn[index];
            if (!sbx200jo.y(referenceInfo.TargetXMLElement))
            {
                target = sbx200ky.c(dlv, referenceInfo.TargetXMLElement, dmf);
                if (target != null)
                {
                    reference.URINode = (SBXMLCore.TElXMLDOMNode)target;
                    if (!sbx200jo.y(referenceInfo.CustomElementId) && sbx200jo.y(SBXMLUtils.__Global.GetElementId(target)))
                    {
                        SBXMLUtils.__Global.SetElementId(target, referenceInfo.CustomElementId);
                    }
                }
            }
            else
            {
                int tempVar = 0;
                if (referenceInfo.TargetData != null)
                {
                    tempVar = (referenceInfo.TargetData).Length;
                }
                if (tempVar > 0)
                {
                    reference.URIData = SBUtils.__Global.CloneArray(referenceInfo.TargetData);
                }
            }
        }

        protected void a(object sender, SBXMLSig.TElXMLSigner signer)
        {
            sbx200gc self;
            self = this;
            if (dmu)
            {
                signer.SignatureMethodType = 1;
                signer.MACMethod = SBXMLSec.__Global.GetMACMethodFromDigestMethod(SBXMLSec.__Global.HashAlgorithmToDigestMethod(sbx200kj.e(dmr)));
            }
            else
            {
                signer.SignatureMethodType = 0;
                signer.SignatureMethod = sbx200ky.a(dmm, sbx200kj.e(dmr), dmv, false);
            }
            signer.CanonicalizationMethod = dmp;
            if (dmp == 3 || dmp == 4)
            {
                signer.InclusiveNamespacesPrefixList = dmq;
            }
            signer.OnFormatText += this.a;
            signer.OnFormatElement += this.a;
            signer.OnResolveReference += this.a;
            if (dno)
            {
                if (self.ExternalCrypto.Method == 0)
                {
                    signer.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
                }
                else
                {
                    sbx200jo.b(1048578, "Unsupported async sign method");
                }
                signer.RemoteSigningParams.ExternalHashCalculation = dnn.ExternalHashCalculation;
                signer.OnRemoteSign += this.a;
            }
            bc(signer);
        }

        protected void b(object sender, SBXMLSig.TElXMLSigner signer)
        {
            bb(signer);
            signer.Signature.SignaturePrefix = sbx200ky.a(dnk);
            if (!sbx200jo.y(dnc))
            {
                signer.Signature.ID = dnc;
                if (signer.XAdESProcessor != null && signer.XAdESProcessor.QualifyingProperties != null)
                {
                    signer.XAdESProcessor.QualifyingProperties.Target = "#" + dnc;
                }
            }
            if (!sbx200jo.y(dnd))
            {
                signer.Signature.SignedInfo.ID = dnd;
            }
            if (!sbx200jo.y(dne))
            {
                signer.Signature.SignatureValue.ID = dne;
            }
            if (!sbx200jo.y(dnf))
            {
                signer.Signature.KeyInfo.ID = dnf;
            }
            if (!sbx200jo.y(dnj))
            {
                int i;
                int last;
                last = signer.Signature.KeyInfo.Count - 1;
                i = 0;
                if (i <= last)
                {
                    last++;
                    do
                    {
                        if (signer.Signature.KeyInfo[i] is SBXMLWSSCore.TElXMLWSSESecurityTokenReference)
                        {
                            (signer.Signature.KeyInfo[i] as SBXMLWSSCore.TElXMLWSSESecurityTokenReference).ID = dnj;
                            break;
                        }
                        i++;
                    }
                    while (i != last);
                }
            }
            if (dmu && dmt >= 0)
            {
                signer.Signature.SignedInfo.SignatureMethod.HMACOutputLength = dmt;
            }
            SBXMLCore.TElXMLDOMNode signatureParent;
            signatureParent = null;
            if (dlx is SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)
            {
                if ((dlx as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).SecurityHeader != null)
                {
                    signatureParent = (dlx as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).SecurityHeader.XMLElement;
                }
            }
            else if (dlx is SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler)
            {
                signatureParent = dlw.Envelope.Header.XMLElement;
                if (signatureParent != null)
                {
                    signatureParent = signatureParent.LastChild;
                    while (signatureParent != null)
                    {
                        if (signatureParent.NodeType == 1 && signatureParent.LocalName == "Signature" && signatureParent.NamespaceURI == "http://schemas.xmlsoap.org/soap/security/2000-12")
                        {
                            break;
                        }
                        signatureParent = signatureParent.PreviousSibling;
                    }
                }
            }
            dnl.a(signatureParent, null);
            bd(signer);
        }

        protected void c(object sender, SBXMLSig.TElXMLSigner signer)
        {
            be(signer);
        }

        protected byte[] a(SBXMLSig.TElXMLSigner signer, byte[] data)
        {

            byte[] result;
            if (dlu == null)
            {
                result = sbx200jo.h();
                return result;
            }
            try
            {
                string signParams;
                string hashAlgorithm;
                string inputData;
                signParams = "";
                hashAlgorithm = "";
                if (signer != null)
                {
                    hashAlgorithm = dmr;
                    if (signer.RemoteSigningParams.ExternalHashCalculation)
                    {
                        signParams = "InputIsHash=0";
                    }
                    else
                    {
                        signParams = "InputIsHash=1";
                    }
                    if (signer.RemoteSigningParams.SignatureType == SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1)
                    {
                        if (SBXMLSec.__Global.IsRSAPSSSignatureMethod(signer.SignatureMethod))
                        {
                            signParams = signParams + ";Scheme=PSS";
                            SBX509.TElX509Certificate certificate;
                            certificate = null;
                            int certIndex;
                            if (signer.KeyData is SBXMLSec.TElXMLKeyInfoX509Data)
                            {
                                SBXMLSec.TElXMLKeyInfoX509Data x509Data;
                                x509Data = (signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data);
                                if (signer.RemoteSigningParams.CertificateIndex > 0)
                                {
                                    certIndex = signer.RemoteSigningParams.CertificateIndex;
                                }
                                else
                                {
                                    certIndex = 0;
                                }
                                if (certIndex >= 0 && x509Data.CertStorage != null && x509Data.CertStorage.Count > certIndex)
                                {
                                    certificate = x509Data.CertStorage[certIndex];
                                }
                            }
                            signParams = signParams + sbx200kj.a(certificate);
                        }
                        else
                        {
                            signParams = signParams + ";Scheme=PKCS1";
                        }
                    }
                }
                if (dnn.Mode == 3 || dnn.Mode == 4)
                {
                    int tempVar = 0;
                    byte[] tempVar2 = data;
                    if (tempVar2 != null)
                    {
                        tempVar = (tempVar2).Length;
                    }
                    inputData = sbx200kj.a(dnn, "", hashAlgorithm, signParams, sbx200jo.b(data, 0, tempVar));
                }
                else
                {
                    int tempVar3 = 0;
                    byte[] tempVar4 = data;
                    if (tempVar4 != null)
                    {
                        tempVar3 = (tempVar4).Length;
                    }
                    inputData = sbx200jo.b(data, 0, tempVar3);
                }
                {
                    string[] signedParts;
                    signedParts = sbx200jo.p("");
                    dlu.FireExternalSign("", hashAlgorithm, signParams, inputData, signedParts);
                    if (dnn.Mode == 3 || dnn.Mode == 4)
                    {
                        result = sbx200jo.e(sbx200kj.a(dnn, sbx200jo.a(signedParts)));
                    }
                    else
                    {
                        result = sbx200jo.e(sbx200jo.a(signedParts));
                    }
                }
            }
            catch (System.Exception)
            {
                throw;
            }
            return result;
        }

        public string db()
        {
            string result;
            result = dly;
            return result;
        }

        public void au(string value)
        {
            dly = value;
        }

        public string dc()
        {
            string result;
            result = dlz;
            return result;
        }

        public void av(string value)
        {
            dlz = value;
        }

        public System.IO.Stream dd()
        {
            System.IO.Stream result;
            result = dma;
            return result;
        }

        public void a(System.IO.Stream value)
        {
            dma = value;
        }

        public System.IO.Stream de()
        {
            System.IO.Stream result;
            result = dmb;
            return result;
        }

        public void b(System.IO.Stream value)
        {
            dmb = value;
        }

        public byte[] df()
        {
            byte[] result;
            result = dmc;
            return result;
        }

        public void c(byte[] value)
        {
            dmc = sbx200jo.a(value);
        }

        public byte[] dg()
        {
            byte[] result;
            result = dmd;
            return result;
        }

        public string dh()
        {
            string result;
            result = dme;
            return result;
        }

        public void aw(string value)
        {
            dme = value;
        }

        public sbx200ge di()
        {
            sbx200ge result;
            result = dmg;
            return result;
        }

        public void a(sbx200ge value)
        {
            if (value != dmg)
            {
                if (value != null)
                {
                    dmf.c(value);
                    dmg = dmf;
                }
                else
                {
                    dmf.Clear();
                    dmg = null;
                }
            }
        }

        public int dj()
        {
            int result;
            result = dmh;
            return result;
        }

        public void n(
            #if SB_ATTRIBUTES
            [sbx200jl("SOAPSignatureType")]
            #endif
            int signatureType)
        {
            if (dmh == signatureType)
            {
                return;
            }
            if (signatureType == 1)
            {
                dmp = 3;
                dmh = signatureType;
            }
            else if (signatureType == 2)
            {
                dmp = 1;
                dmh = signatureType;
            }
            else
            {
                dmh = 0;
            }
        }

        public int dk()
        {
            int result;
            switch (dmi)
            {
                case SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InSignature:
                    result = 0;
                    break;
                case SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityToken:
                    result = 1;
                    break;
                case SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InSignedBinarySecurityToken:
                    result = 2;
                    break;
                case SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityTokenAndSignature:
                    result = 3;
                    break;
                case SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.None:
                    result = 4;
                    break;
                default:
                    result = 1;
                    break;
            }
            return result;
        }

        public void o(
            #if SB_ATTRIBUTES
            [sbx200jl("WSSEmbedCertificateMethod")]
            #endif
            int method)
        {
            switch (method)
            {
                case 0:
                    dmi = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InSignature;
                    break;
                case 1:
                    dmi = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityToken;
                    break;
                case 2:
                    dmi = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InSignedBinarySecurityToken;
                    break;
                case 3:
                    dmi = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityTokenAndSignature;
                    break;
                case 4:
                    dmi = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.None;
                    break;
                default:
                    dmi = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityToken;
                    break;
            }
        }

        public sbx200w dl()
        {
            sbx200w result;
            result = dmj;
            return result;
        }

        public void a(sbx200w certificate)
        {
            object tempVar = dmj;
            sbx200jo.a(ref tempVar);
            dmj = (sbx200w)tempVar;
            if (certificate != null)
            {
                dmj = new sbx200w();
                certificate.NativeCertificate.Clone(dmj.NativeCertificate, true);
            }
        }

        public sbx200u dm()
        {
            sbx200u result;
            result = dml;
            return result;
        }

        public void i(sbx200u chain)
        {
            if (chain != dml)
            {
                if (chain != null)
                {
                    dmk.c(chain);
                    dml = dmk;
                }
                else
                {
                    dmk.Clear();
                    dml = null;
                }
            }
        }

        public int dn()
        {
            int result;
            result = sbx200ky.j(dmp);
            return result;
        }

        public void p(
            #if SB_ATTRIBUTES
            [sbx200jl("XMLCanonicalizationMethod")]
            #endif
            int method)
        {
            dmp = sbx200ky.f(method);
        }

        public string @do()
        {
            string result;
            result = dmr;
            return result;
        }

        public void ax(string algorithm)
        {
            try
            {
                if (sbx200jo.y(algorithm))
                {
                    dmr = "SHA256";
                }
                else
                {
                    SBXMLSec.__Global.HashAlgorithmToDigestMethod(sbx200kj.e(algorithm));
                    dmr = algorithm;
                }
            }
            catch (System.Exception)
            {
                sbx200jo.b(1048580, "Unsupported hash algorithm");
            }
        }

        public bool dp()
        {
            bool result;
            result = dmv;
            return result;
        }

        public void k(bool value)
        {
            dmv = value;
        }

        public sbx200gd dq()
        {
            sbx200gd result;
            result = dmo;
            return result;
        }

        public void a(sbx200gd references)
        {
            if (references != dmo)
            {
                if (references != null)
                {
                    dmn.c(references);
                    dmo = dmn;
                }
                else
                {
                    dmn.Clear();
                    dmo = null;
                }
            }
        }

        public bool dr()
        {
            bool result;
            result = dmy;
            return result;
        }

        public void l(bool value)
        {
            dmy = value;
        }

        public bool ds()
        {
            bool result;
            result = dmz;
            return result;
        }

        public void m(bool value)
        {
            dmz = value;
        }

        public string dt()
        {
            string result;
            result = sbx200ky.f(dna);
            return result;
        }

        public void ay(string value)
        {
            dna = sbx200ky.e(value, dna);
        }

        public string du()
        {
            string result;
            result = dnb;
            return result;
        }

        public void az(string value)
        {
            dnb = value;
        }

        public string dv()
        {
            string result;
            result = dnc;
            return result;
        }

        public void a0(string value)
        {
            dnc = value;
        }

        public string dw()
        {
            string result;
            result = dnd;
            return result;
        }

        public void a1(string value)
        {
            dnd = value;
        }

        public string dx()
        {
            string result;
            result = dne;
            return result;
        }

        public void a2(string value)
        {
            dne = value;
        }

        public string dy()
        {
            string result;
            result = dnf;
            return result;
        }

        public void a3(string value)
        {
            dnf = value;
        }

        public string dz()
        {
            string result;
            result = dnk;
            return result;
        }

        public void a4(string value)
        {
            dnk = value;
        }

        public string d0()
        {
            string result;
            result = dmq;
            return result;
        }

        public void a5(string value)
        {
            dmq = value;
        }

        public int d1()
        {
            int result;
            result = dmx;
            return result;
        }

        public void q(int value)
        {
            dmx = value;
        }

        public string d2()
        {
            string result;
            result = dnm;
            return result;
        }

        public void a6(string value)
        {
            dnm = value;
        }

        public string d3()
        {
            string result;
            result = dmw;
            return result;
        }

        public void a7(string value)
        {
            dmw = value;
        }

        public bool d4()
        {
            bool result;
            if (dlv != null)
            {
                result = dlv.WriteBOM;
            }
            else
            {
                result = true;
            }
            return result;
        }

        public void n(bool value)
        {
            if (dlv != null)
            {
                dlv.WriteBOM = value;
            }
        }
        public sbx200ab d5()
        {
            sbx200ab result;
            result = dnn;
            return result;
        }

        protected override string cb(string name)
        {
            sbx200gc self;
            string result;
            self = this;
            if (SBStrUtils.__Global.StringEquals(name, "IncludeKey", true))
            {
                result = ((sbx200kg.li)sbx200gc.pc.a).a(self.IncludeKey);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "IncludeKeyValue", true))
            {
                result = ((sbx200kg.li)sbx200gc.pc.a).a(self.IncludeKeyValue);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "KeyInfoDetails", true))
            {
                result = ((sbx200kg.li)sbx200gc.pc.a).a(self.KeyInfoDetails);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "KeyName", true))
            {
                result = ((sbx200kg.li)sbx200gc.pc.a).a(self.KeyName);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "SignatureID", true))
            {
                result = ((sbx200kg.li)sbx200gc.pc.a).a(self.SignatureID);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "SignedInfoID", true))
            {
                result = ((sbx200kg.li)sbx200gc.pc.a).a(self.SignedInfoID);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "SignatureValueID", true))
            {
                result = ((sbx200kg.li)sbx200gc.pc.a).a(self.SignatureValueID);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "KeyInfoID", true))
            {
                result = ((sbx200kg.li)sbx200gc.pc.a).a(self.KeyInfoID);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "KeyInfoCustomXML", true))
            {
                result = ((sbx200kg.li)sbx200gc.pc.a).a(dng);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "PrependCustomXML", true))
            {
                result = ((sbx200kg.li)sbx200gc.pc.a).a(dnh);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "BinarySecurityTokenID", true))
            {
                result = ((sbx200kg.li)sbx200gc.pc.a).a(dni);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "SecurityTokenReferenceID", true))
            {
                result = ((sbx200kg.li)sbx200gc.pc.a).a(dnj);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "SignaturePrefix", true))
            {
                result = ((sbx200kg.li)sbx200gc.pc.a).a(self.SignaturePrefix);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "InclusiveNamespacesPrefixList", true))
            {
                result = ((sbx200kg.li)sbx200gc.pc.a).a(self.InclusiveNamespacesPrefixList);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "SecurityHeaderIndex", true))
            {
                result = ((sbx200kg.li)sbx200gc.pc.a).a(self.SecurityHeaderIndex);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "XMLFormatting", true))
            {
                result = ((sbx200kg.li)sbx200gc.pc.a).a(dnl.a());
            }
            else if (SBStrUtils.__Global.StringEquals(name, "WriteBOM", true))
            {
                result = ((sbx200kg.li)sbx200gc.pc.a).a(self.WriteBOM);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
            {
                result = ((sbx200kg.li)sbx200gc.pc.a).a(self.TempPath);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "UsePSS", true))
            {
                result = ((sbx200kg.li)sbx200gc.pc.a).a(self.UsePSS);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "UseHMACSigning", true))
            {
                result = ((sbx200kg.li)sbx200gc.pc.a).a(dmu);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "HMACKey", true))
            {
                result = ((sbx200kg.li)sbx200gc.pc.a).a(SBXMLUtils.__Global.ConvertToBase64String(dms));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "HMACOutputLength", true))
            {
                result = ((sbx200kg.li)sbx200gc.pc.a).a(dmt);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "AsyncDocumentID", true))
            {
                result = ((sbx200kg.li)sbx200gc.pc.a).a(dmw);
            }
            else
            {
                result = base.cb(name);
            }
            return result;
        }

        protected override void cc(string name, string value)
        {
            sbx200gc self;
            self = this;
            if (SBStrUtils.__Global.StringEquals(name, "IncludeKey", true))
            {
                self.IncludeKey = ((sbx200kg.li)sbx200gc.pc.a).a(value, self.IncludeKey);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "IncludeKeyValue", true))
            {
                self.IncludeKeyValue = ((sbx200kg.li)sbx200gc.pc.a).a(value, self.IncludeKeyValue);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "KeyInfoDetails", true))
            {
                self.KeyInfoDetails = sbx200gc.pc.a.b(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "KeyName", true))
            {
                self.KeyName = sbx200gc.pc.a.b(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "SignatureID", true))
            {
                self.SignatureID = sbx200gc.pc.a.b(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "SignedInfoID", true))
            {
                self.SignedInfoID = sbx200gc.pc.a.b(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "SignatureValueID", true))
            {
                self.SignatureValueID = sbx200gc.pc.a.b(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "KeyInfoID", true))
            {
                self.KeyInfoID = sbx200gc.pc.a.b(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "KeyInfoCustomXML", true))
            {
                dng = sbx200gc.pc.a.b(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "PrependCustomXML", true))
            {
                dnh = sbx200gc.pc.a.b(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "BinarySecurityTokenID", true))
            {
                dni = sbx200gc.pc.a.b(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "SecurityTokenReferenceID", true))
            {
                dnj = sbx200gc.pc.a.b(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "SignaturePrefix", true))
            {
                self.SignaturePrefix = sbx200gc.pc.a.b(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "InclusiveNamespacesPrefixList", true))
            {
                self.InclusiveNamespacesPrefixList = sbx200gc.pc.a.b(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "SecurityHeaderIndex", true))
            {
                self.SecurityHeaderIndex = ((sbx200kg.li)sbx200gc.pc.a).a(value, self.SecurityHeaderIndex);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "XMLFormatting", true))
            {
                dnl.a(sbx200gc.pc.a.b(value));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "WriteBOM", true))
            {
                self.WriteBOM = ((sbx200kg.li)sbx200gc.pc.a).a(value, self.WriteBOM);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
            {
                self.TempPath = sbx200gc.pc.a.b(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "UsePSS", true))
            {
                self.UsePSS = ((sbx200kg.li)sbx200gc.pc.a).a(value, false);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "UseHMACSigning", true))
            {
                dmu = ((sbx200kg.li)sbx200gc.pc.a).a(value, false);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "HMACKey", true))
            {
                dms = ((sbx200kg.li)sbx200gc.pc.a).a(value, sbx200jo.h());
            }
            else if (SBStrUtils.__Global.StringEquals(name, "HMACOutputLength", true))
            {
                dmt = ((sbx200kg.li)sbx200gc.pc.a).a(value, -1);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "AsyncDocumentID", true))
            {
                dmw = sbx200gc.pc.a.b(value);
            }
            else
            {
                base.cc(name, value);
            }
        }
        #if SB_ATTRIBUTES
        [sbx200ji]
        #endif
        protected bool IncludeKey
        {
            get {
                    sbx200gc self;
                    bool result;
                    self = this;
                    result = self.dr();
                    return result;
                }
            set {
                    sbx200gc self;
                    self = this;
                    self.l(value);
                }
        }
        #if SB_ATTRIBUTES
        [sbx200ji]
        #endif
        protected bool IncludeKeyValue
        {
            get {
                    sbx200gc self;
                    bool result;
                    self = this;
                    result = self.ds();
                    return result;
                }
            set {
                    sbx200gc self;
                    self = this;
                    self.m(value);
                }
        }
        #if SB_ATTRIBUTES
        [sbx200ji]
        #endif
        protected string KeyInfoDetails
        {
            get {
                    sbx200gc self;
                    string result;
                    self = this;
                    result = self.dt();
                    return result;
                }
            set {
                    sbx200gc self;
                    self = this;
                    self.ay(value);
                }
        }
        #if SB_ATTRIBUTES
        [sbx200ji]
        #endif
        protected string KeyName
        {
            get {
                    sbx200gc self;
                    string result;
                    self = this;
                    result = self.du();
                    return result;
                }
            set {
                    sbx200gc self;
                    self = this;
                    self.az(value);
                }
        }
        #if SB_ATTRIBUTES
        [sbx200ji]
        #endif
        protected string SignatureID
        {
            get {
                    sbx200gc self;
                    string result;
                    self = this;
                    result = self.dv();
                    return result;
                }
            set {
                    sbx200gc self;
                    self = this;
                    self.a0(value);
                }
        }
        #if SB_ATTRIBUTES
        [sbx200ji]
        #endif
        protected string SignedInfoID
        {
            get {
                    sbx200gc self;
                    string result;
                    self = this;
                    result = self.dw();
                    return result;
                }
            set {
                    sbx200gc self;
                    self = this;
                    self.a1(value);
                }
        }
        #if SB_ATTRIBUTES
        [sbx200ji]
        #endif
        protected string SignatureValueID
        {
            get {
                    sbx200gc self;
                    string result;
                    self = this;
                    result = self.dx();
                    return result;
                }
            set {
                    sbx200gc self;
                    self = this;
                    self.a2(value);
                }
        }
        #if SB_ATTRIBUTES
        [sbx200ji]
        #endif
        protected string KeyInfoID
        {
            get {
                    sbx200gc self;
                    string result;
                    self = this;
                    result = self.dy();
                    return result;
                }
            set {
                    sbx200gc self;
                    self = this;
                    self.a3(value);
                }
        }
        #if SB_ATTRIBUTES
        [sbx200ji]
        #endif
        protected string SignaturePrefix
        {
            get {
                    sbx200gc self;
                    string result;
                    self = this;
                    result = self.dz();
                    return result;
                }
            set {
                    sbx200gc self;
                    self = this;
                    self.a4(value);
                }
        }
        #if SB_ATTRIBUTES
        [sbx200ji]
        #endif
        protected string InclusiveNamespacesPrefixList
        {
            get {
                    sbx200gc self;
                    string result;
                    self = this;
                    result = self.d0();
                    return result;
                }
            set {
                    sbx200gc self;
                    self = this;
                    self.a5(value);
                }
        }
        #if SB_ATTRIBUTES
        [sbx200ji]
        #endif
        protected int SecurityHeaderIndex
        {
            get {
                    sbx200gc self;
                    int result;
                    self = this;
                    result = self.d1();
                    return result;
                }
            set {
                    sbx200gc self;
                    self = this;
                    self.q(value);
                }
        }
        #if SB_ATTRIBUTES
        [sbx200ji]
        #endif
        protected bool WriteBOM
        {
            get {
                    sbx200gc self;
                    bool result;
                    self = this;
                    result = self.d4();
                    return result;
                }
            set {
                    sbx200gc self;
                    self = this;
                    self.n(value);
                }
        }
        #if SB_ATTRIBUTES
        [sbx200ji]
        #endif
        protected string TempPath
        {
            get {
                    sbx200gc self;
                    string result;
                    self = this;
                    result = self.d2();
                    return result;
                }
            set {
                    sbx200gc self;
                    self = this;
                    self.a6(value);
                }
        }
        #if SB_ATTRIBUTES
        [sbx200ji]
        #endif
        protected string AsyncDocumentID
        {
            get {
                    sbx200gc self;
                    string result;
                    self = this;
                    result = self.d3();
                    return result;
                }
            set {
                    sbx200gc self;
                    self = this;
                    self.a7(value);
                }
        }

        public sbx200gc(object owner, object data) : base(owner, data)
        {
            a9(owner);
            // initializing fields
            dly = "";
            dlz = "";
            dma = null;
            dmb = null;
            dnm = "";
            dme = "";
            dmf = new sbx200ge();
            dmg = dmf;
            dmj = null;
            dmk = new sbx200u();
            dml = dmk;
            dmm = null;
            dmn = new sbx200gd();
            dmo = dmn;
            dmh = 1;
            dmp = 3;
            dmq = sbx200jo.i();
            dmr = "SHA256";
            dms = sbx200jo.h();
            dmt = -1;
            dmu = false;
            dmv = false;
            dnb = sbx200jo.i();
            dmy = true;
            dmz = true;
            dna = 8;
            dmi = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityToken;
            dmx = -1;
            dnc = "";
            dnd = "";
            dne = "";
            dnf = "";
            dng = "";
            dnh = "";
            dni = "";
            dnj = "";
            dnk = "ds";
            dlv = new SBXMLCore.TElXMLDOMDocument();
            dlw = new SBXMLSOAP.TElXMLSOAPMessage(null);
            dnn = new sbx200ab();
            dno = false;
            dlx = null;
            dmw = "";
            dnl = new sbx200va();
            sbx200k8.a().j();
            SBXMLSOAPSecurity.__Global.Initialize();
        }

        public override void cj()
        {
            object tempVar = dnn;
            sbx200jo.a(ref tempVar);
            dnn = (sbx200ab)tempVar;
            object tempVar2 = dmk;
            sbx200jo.a(ref tempVar2);
            dmk = (sbx200u)tempVar2;
            object tempVar3 = dmj;
            sbx200jo.a(ref tempVar3);
            dmj = (sbx200w)tempVar3;
            object tempVar4 = dmm;
            sbx200jo.a(ref tempVar4);
            dmm = (SBCustomCertStorage.TElCustomCertStorage)tempVar4;
            object tempVar5 = dlw;
            sbx200jo.a(ref tempVar5);
            dlw = (SBXMLSOAP.TElXMLSOAPMessage)tempVar5;
            object tempVar6 = dlv;
            sbx200jo.a(ref tempVar6);
            dlv = (SBXMLCore.TElXMLDOMDocument)tempVar6;
            object tempVar7 = dmn;
            sbx200jo.a(ref tempVar7);
            dmn = (sbx200gd)tempVar7;
            object tempVar8 = dmf;
            sbx200jo.a(ref tempVar8);
            dmf = (sbx200ge)tempVar8;
            object tempVar9 = dnl;
            sbx200jo.a(ref tempVar9);
            dnl = (sbx200va)tempVar9;
            dlx = null;
            base.cj();
        }

        public static void e()
        {
            sbx200gc.b(sbx200gc.pc.a);
        }

        public static void c()
        {
            sbx200gc.a(sbx200gc.pc.a);
        }

        #if SB_ATTRIBUTES
        [sbx200jg("AddReference")]
        #endif
        public int a(string targetXMLElement, string customElementId, bool autoGenerateElementId)
        {
            sbx200gc self;
            sbx200i7 reference;
            self = this;
            reference = self.c7();
            reference.TargetXMLElement = targetXMLElement;
            reference.CustomElementId = customElementId;
            reference.AutoGenerateElementId = autoGenerateElementId;
            return dmn.d(reference);
        }
        #if SB_ATTRIBUTES
        [sbx200jg("AddDataReference")]
        #endif
        public int a(string uri, byte[] data)
        {
            sbx200i7 reference;
            reference = new sbx200i7();
            reference.HashAlgorithm = dmr;
            reference.URI = uri;
            reference.TargetData = data;
            return dmn.d(reference);
        }
        #if SB_ATTRIBUTES
        [sbx200jg("AddBodyReference")]
        #endif
        public int a(string customElementId, bool autoGenerateElementId)
        {
            sbx200gc self;
            int index;
            self = this;
            index = self.a("/soap_cur_ver:Envelope/soap_cur_ver:Body", customElementId, autoGenerateElementId);
            return index;
        }
        #if SB_ATTRIBUTES
        [sbx200jg("Sign")]
        #endif
        public void ek()
        {
            sbx200gc self;
            self = this;
            self.a(false, false);
        }

        #if SB_ATTRIBUTES
        [sbx200jg("SignExternal")]
        #endif
        public void el()
        {
            sbx200gc self;
            self = this;
            self.a(true, false);
        }

        #if SB_ATTRIBUTES
        [sbx200jg("SignAsyncBegin")]  
        #endif
        public string em()
        {
            sbx200gc self;
            SBDC.TElDCAsyncState state;
            System.IO.MemoryStream stream;
            string result;
            self = this;
            state = null;
            try
            {
                state = self.a(false, true);
                stream = new System.IO.MemoryStream();
                try
                {
                    if (dnn.Mode == 4)
                    {
                        state.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
                    }
                    else
                    {
                        state.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
                    }
                    result = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
                }
                finally
                {
                    object tempVar = stream;
                    sbx200jo.a(ref tempVar);
                    stream = (System.IO.MemoryStream)tempVar;
                }
            }
            finally
            {
                object tempVar2 = state;
                sbx200jo.a(ref tempVar2);
                state = (SBDC.TElDCAsyncState)tempVar2;
            }
            return result;
        }
        #if SB_ATTRIBUTES
        [sbx200jg("SignAsyncEnd")]  
        #endif
        public void bi(string asyncReply)
        {
            sbx200gc self;
            SBXMLSOAP.TElXMLSOAPCustomSignatureHandler handler;
            SBDC.TElDCAsyncState state;
            self = this;
            if (sbx200jo.y(dly) && dma == null && (dmc != null ? (dmc).Length : 0) == 0)
            {
                sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
            }
            if (!sbx200jo.y(dly) && !(dma == null))
            {
                sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
            }
            if (!sbx200jo.y(dly) && !(System.IO.File.Exists(dly)))
            {
                sbx200jo.b(33554433, "The input file does not exist");
            }
            if (!sbx200jo.y(dlz) && !(dmb == null))
            {
                sbx200jo.b(1048578, "Either output filename or output stream should be specified, but not both");
            }
            self.c9();
            if (dlw.SignatureHandlerCount <= 0)
            {
                sbx200jo.b(33554435, "No signature found to complete the asynchronous signing");
            }
            state = sbx200k9.a(asyncReply, dmw, dnn.Mode == 4);
            try
            {
                try
                {
                    handler = dlw[dlw.SignatureHandlerCount - 1];
                    self.a(0, "SOAPSigner.BeforeCompleteAsyncSign.SignatureHandler", handler);
                    if (handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler)
                    {
                        SBXMLSOAP.TElXMLSOAPBaseSignatureHandler baseHandler;
                        baseHandler = (handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler);
                        baseHandler.OwnXAdESProcessor = true;
                        baseHandler.XAdESProcessor = ba();
                    }
                    dlw.CompleteAsyncSign(handler, state);
                }
                catch (System.Exception error)
                {
                    sbx200ki.a(error, "Failed to sign the message");
                }
            }
            finally
            {
                object tempVar = state;
                sbx200jo.a(ref tempVar);
                state = (SBDC.TElDCAsyncState)tempVar;
            }
            self.da();
        }
        #if SB_ATTRIBUTES
        [sbx200jg("ExtractAsyncData")] 
        #endif
        public string bj(string asyncReply)
        {
            sbx200gc self;
            SBDC.TElDCAsyncState state;
            string result;
            self = this;
            state = sbx200k9.a(asyncReply, dmw, dnn.Mode == 4);
            try
            {
                self.a(0, "SOAPSigner.BeforeExtractAsyncData.AsyncState", state);
                {
                    byte[] data;
                    data = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(state);
                    result = SBStrUtils.__Global.UTF8ToStr(data);
                    return result;
                }
            }
            finally
            {
                object tempVar = state;
                sbx200jo.a(ref tempVar);
                state = (SBDC.TElDCAsyncState)tempVar;
            }
        }

        public string InputFile
        {
            get {
                    sbx200gc self;
                    string result;
                    self = this;
                    result = self.db();
                    return result;
                }
            set {
                    sbx200gc self;
                    self = this;
                    self.au(value);
                }
        }

        public string OutputFile
        {
            get {
                    sbx200gc self;
                    string result;
                    self = this;
                    result = self.dc();
                    return result;
                }
            set {
                    sbx200gc self;
                    self = this;
                    self.av(value);
                }
        }
        public System.IO.Stream InputStream
        {
            get {
                    sbx200gc self;
                    System.IO.Stream result;
                    self = this;
                    result = self.dd();
                    return result;
                }
            set {
                    sbx200gc self;
                    self = this;
                    self.a(value);
                }
        }
        public System.IO.Stream OutputStream
        {
            get {
                    sbx200gc self;
                    System.IO.Stream result;
                    self = this;
                    result = self.de();
                    return result;
                }
            set {
                    sbx200gc self;
                    self = this;
                    self.b(value);
                }
        }
        public byte[] InputBytes
        {
            get {
                    sbx200gc self;
                    byte[] result;
                    self = this;
                    result = self.df();
                    return result;
                }
            set {
                    sbx200gc self;
                    self = this;
                    self.c(value);
                }
        }
        public byte[] OutputBytes
        {
            get {
                    sbx200gc self;
                    byte[] result;
                    self = this;
                    result = self.dg();
                    return result;
                }
        }
        public string Encoding
        {
            get {
                    sbx200gc self;
                    string result;
                    self = this;
                    result = self.dh();
                    return result;
                }
            set {
                    sbx200gc self;
                    self = this;
                    self.aw(value);
                }
        }
        public sbx200ge XPathNamespaces
        {
            get {
                    sbx200gc self;
                    sbx200ge result;
                    self = this;
                    result = self.di();
                    return result;
                }
            set {
                    sbx200gc self;
                    self = this;
                    self.a(value);
                }
        }
        #if SB_ATTRIBUTES
        [sbx200jl("SOAPSignatureType")]
        #endif
        public int SignatureType
        {
            get {
                    sbx200gc self;
                    int result;
                    self = this;
                    result = self.dj();
                    return result;
                }
            set {
                    sbx200gc self;
                    self = this;
                    self.n(value);
                }
        }
        #if SB_ATTRIBUTES
        [sbx200jl("WSSEmbedCertificateMethod")]
        #endif
        public int EmbedCertificateMethod
        {
            get {
                    sbx200gc self;
                    int result;
                    self = this;
                    result = self.dk();
                    return result;
                }
            set {
                    sbx200gc self;
                    self = this;
                    self.o(value);
                }
        }
        public sbx200w SigningCertificate
        {
            get {
                    sbx200gc self;
                    sbx200w result;
                    self = this;
                    result = self.dl();
                    return result;
                }
            set {
                    sbx200gc self;
                    self = this;
                    self.a(value);
                }
        }
        public sbx200u SigningChain
        {
            get {
                    sbx200gc self;
                    sbx200u result;
                    self = this;
                    result = self.dm();
                    return result;
                }
            set {
                    sbx200gc self;
                    self = this;
                    self.i(value);
                }
        }
        #if SB_ATTRIBUTES
        [sbx200jl("XMLCanonicalizationMethod")]
        #endif
        public int CanonicalizationMethod
        {
            get {
                    sbx200gc self;
                    int result;
                    self = this;
                    result = self.dn();
                    return result;
                }
            set {
                    sbx200gc self;
                    self = this;
                    self.p(value);
                }
        }
        public string HashAlgorithm
        {
            get {
                    sbx200gc self;
                    string result;
                    self = this;
                    result = self.@do();
                    return result;
                }
            set {
                    sbx200gc self;
                    self = this;
                    self.ax(value);
                }
        }
        public bool UsePSS
        {
            get {
                    sbx200gc self;
                    bool result;
                    self = this;
                    result = self.dp();
                    return result;
                }
            set {
                    sbx200gc self;
                    self = this;
                    self.k(value);
                }
        }
        public sbx200gd References
        {
            get {
                    sbx200gc self;
                    sbx200gd result;
                    self = this;
                    result = self.dq();
                    return result;
                }
            set {
                    sbx200gc self;
                    self = this;
                    self.a(value);
                }
        }
        public sbx200ab ExternalCrypto
        {
            get {
                    sbx200gc self;
                    sbx200ab result;
                    self = this;
                    result = self.d5();
                    return result;
                }
        }
        #if SB_ATTRIBUTES
        [sbx200jj("ExternalSign")]
        #endif
        public event sbx200jy OnExternalSign
        {
            add {
                    dlr += value;
                }
            remove {
                    dlr -= value;
                }
        }
        #if SB_ATTRIBUTES
        [sbx200jj("ResolveReference")]
        #endif
        public event sbx200u7 OnResolveReference
        {
            add {
                    dlq += value;
                }
            remove {
                    dlq -= value;
                }
        }
        #if SB_ATTRIBUTES
        [sbx200jj("FormatText")]
        #endif
        public event sbx200u8 OnFormatText
        {
            add {
                    dls += value;
                }
            remove {
                    dls -= value;
                }
        }
        #if SB_ATTRIBUTES
        [sbx200jj("FormatElement")]
        #endif
        public event sbx200u9 OnFormatElement
        {
            add {
                    dlt += value;
                }
            remove {
                    dlt -= value;
                }
        }
        public override sbx200t.lj cd()
        {
            return sbx200gc.pc.a;
        }

        public static void b(sbx200t.lj info)
        {
            sbx200t.b(info);
        }

        public static void a(sbx200t.lj info)
        {
            sbx200t.a(info);
        }

        public class pc : sbx200kg.li
        {

            protected pc() : base()
            {
            }

            static pc()
            {
                a = new sbx200gc.pc();
            }

            public readonly static sbx200gc.pc a;

            public override System.Type ce()
            {
                return typeof(sbx200gc);
            }

            public override object cf(object owner, object data)
            {
                return new sbx200gc(owner, data);
            }

            public override void cg()
            {
                sbx200gc.b(this);
            }

            public override void ch()
            {
                sbx200gc.a(this);
            }
        }
    }
}
