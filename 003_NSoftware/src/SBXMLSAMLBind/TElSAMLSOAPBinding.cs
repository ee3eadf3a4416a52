/*
 * Wraps SAML XML in a SOAP envelope and takes it back out again, and it also classifies SOAP text
 * as a request or a response. Saving serializes the document, places a copy of its root element in
 * a new envelope of the chosen SOAP version, lets OnBeforeEnvelope change the message, and returns
 * canonical XML. Loading parses the text and returns the contents of the envelope body. Requests
 * and responses are handled the same way.
 */
using System;
using System.IO;
using SBUtils;
using SBXMLCore;
using SBXMLSOAP;
using SBSAML;

namespace SBXMLSAMLBind
{
    /// <summary>
	/// This class implements SAML SOAP Binding. See SAML Bindings and Profiles for definition of this concept.
	/// </summary>
	public class TElSAMLSOAPBinding : TElSAMLBinding
	{
		/// <summary>
		/// Passed to CreateEnvelope when saving; the constructor sets it to 1.
		/// </summary>
		private short FVersion;
		private TSBSAMLBeforeSOAPEnvelope FOnBeforeEnvelope;
		
		public TElSAMLSOAPBinding()
		{
			FVersion = 1;
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public override string GetName()
		{
			string result = "SOAP";
			return result;
		}
		
		/// <summary>
		/// Any parse or SOAP loading failure is logged and swallowed, which gives sdtNone with an
		/// empty Proto.
		/// </summary>
		public static TSBSAMLDataType Detect(string Buf, out string Proto)
		{
			Proto = SBStrUtils.__Global.EmptyString;
			TSBSAMLDataType dataType = TSBSAMLDataType.sdtNone;
			try
			{
				TElXMLDOMDocument doc = new TElXMLDOMDocument();
				try
				{
					TElXMLDOMElement e = SBXMLUtils.__Global.ParseElementFromXMLString(Buf, doc);
					TElXMLSOAPMessage message = new TElXMLSOAPMessage((SBBaseClasses.TSBComponentBase)null);
					try
					{
						message.LoadFromXML(e);
						// Only a body with exactly one entry is classified; otherwise the result
						// is sdtNone and Proto stays empty.
						if (message.Envelope.Body.EntryCount == 1)
						{
							Proto = message.Envelope.Body[0].XMLElement.NodeName;
							// NodeName can include a prefix. "Response" is checked first, so
							// "samlp:ArtifactResponse" is a response and "samlp:ArtifactResolve"
							// is a request.
							if (SBStrUtils.__Global.StringIndexOf(Proto, "Response") >= 0)
							{
								dataType = TSBSAMLDataType.sdtResponse;
							}
							else
							{
								if (SBStrUtils.__Global.StringIndexOf(Proto, "Request") >= 0 || 
                                    SBStrUtils.__Global.StringIndexOf(Proto, "Resolve") >= 0)
								{
									dataType = TSBSAMLDataType.sdtRequest;
								}
							}
						}
					}
					finally
					{
						object t = message;
						SBUtils.__Global.FreeAndNil(ref t);
						message = (TElXMLSOAPMessage)t;
					}
				}
				finally
				{
					object t = doc;
					SBUtils.__Global.FreeAndNil(ref t);
					doc = (TElXMLDOMDocument)t;
				}
			}
			catch (Exception E)
			{
				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)
				{
					SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "SAMLCommon", "SBXMLSAMLBind", "TElSAMLSOAPBinding", "Detect", E);
				}
			}
			return dataType;
		}
		
		/// <summary>
		/// The caller's Doc is not modified, because its root element is cloned into the envelope's
		/// own document.
		/// </summary>
		public override string SaveRequest(TElXMLDOMDocument Doc)
		{
			string result = "";
			TElXMLSOAPMessage message = new TElXMLSOAPMessage((SBBaseClasses.TSBComponentBase)null);
			
			try
			{
				string outStr = Doc.DocumentElement.GetOuterXMLCanonical(0);
				DoXMLPrepared(outStr);
				SBUtils.__Global.ReleaseString(ref outStr);
				TElXMLDOMDocument doc = new TElXMLDOMDocument();
				
				try
				{
					message.CreateEnvelope(doc, FVersion);
					message.Envelope.CreateHeader();
					message.Envelope.CreateBody();
					
					TElXMLDOMElement root = Doc.DocumentElement.CloneNode(true, message.Envelope.Body.XMLElement.OwnerDocument) as TElXMLDOMElement;
					message.Envelope.Body.XMLElement.AppendChild(root);
					
					// The handler runs after the body is filled and before serialization, so any
					// headers or changes it adds appear in the result.
					if (FOnBeforeEnvelope != null)
					{
						FOnBeforeEnvelope(this, message);
					}
					
					result = message.Envelope.XMLElement.GetOuterXMLCanonical(1);
				}
				finally
				{
					object t = doc;
					SBUtils.__Global.FreeAndNil(ref t);
					doc = (TElXMLDOMDocument)t;
				}
			}
			finally
			{
				object t = message;
				SBUtils.__Global.FreeAndNil(ref t);
				message = (TElXMLSOAPMessage)t;
			}

			return result;
		}
		
		/// <summary>
		/// Responses are wrapped exactly like requests.
		/// </summary>
		public override string SaveResponse(TElXMLDOMDocument Doc)
		{
			string result = SaveRequest(Doc);
			return result;
		}

		public override string LoadRequest(string Request)
		{
			TElXMLDOMDocument doc = new TElXMLDOMDocument();
			
			try
			{
				TElXMLDOMElement e;
				
				// If parsing the string fails, the same text is converted to bytes and loaded as a
				// stream; an error from that second attempt reaches the caller.
				try
				{
					e = SBXMLUtils.__Global.ParseElementFromXMLString(Request, doc);
				}
				catch (Exception E)
				{
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)
					{
						SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLSOAPBinding", "LoadRequest", E);
					}

					MemoryStream buf = new MemoryStream();

					try
					{
						byte[] bytes = SBUtils.__Global.BytesOfString(Request);
						buf.Write(bytes, 0, bytes.Length);
						buf.Position = 0;
						SBUtils.__Global.ReleaseArray(ref bytes);
						doc.LoadFromStream(buf);
						e = doc.DocumentElement;
					}
					finally
					{
						object t = buf;
						SBUtils.__Global.FreeAndNil(ref t);
						buf = (MemoryStream)t;
					}
				}
				
				TElXMLSOAPMessage message = new TElXMLSOAPMessage((SBBaseClasses.TSBComponentBase)null);
				try
				{
					message.LoadFromXML(e);
					// Returns the inner XML of the SOAP Body, that is, the SAML element without
					// the envelope.
					return message.Envelope.Body.XMLElement.InnerXML;
				}
				finally
				{
					object t = message;
					SBUtils.__Global.FreeAndNil(ref t);
					message = (TElXMLSOAPMessage)t;
				}
			}
			finally
			{
				object t = doc;
				SBUtils.__Global.FreeAndNil(ref t);
				doc = (TElXMLDOMDocument)t;
			}
		}
		
		public override string LoadResponse(string Response)
		{
			string result = LoadRequest(Response);
			return result;
		}

		/// <summary>
		/// The SOAP version to be used when saving the message.
		/// </summary>
		public short Version
		{
			get
			{
				return FVersion;
			}
			set
			{
				FVersion = value;
			}
		}
		
		public event TSBSAMLBeforeSOAPEnvelope OnBeforeEnvelope
		{
			add 
			{
				FOnBeforeEnvelope = Delegate.Combine(FOnBeforeEnvelope, value) as TSBSAMLBeforeSOAPEnvelope;
			}
			remove
			{
				FOnBeforeEnvelope = Delegate.Remove(FOnBeforeEnvelope, value) as TSBSAMLBeforeSOAPEnvelope;
			}
		}
	}
}
