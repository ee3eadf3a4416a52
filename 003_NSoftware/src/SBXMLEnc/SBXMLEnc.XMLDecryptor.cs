/*
 * Decrypts a W3C XML Encryption EncryptedData element into raw bytes and, for element or content
 * data, into DOM nodes. Either Load overload discards the previous encrypted data, reads the new
 * EncryptedData, and runs InternalLoad, which turns the data type and algorithm identifiers into
 * numeric codes and finds the EncryptedKey, either inline or through a RetrievalMethod reference.
 * Decrypt then runs InternalDecrypt: if the content key is itself encrypted, it first recovers it
 * by RSA key transport or symmetric key wrap, then decrypts the cipher value with DecryptData and
 * parses the plaintext. Loading faults are thrown as exceptions, while decryption faults come back
 * as integer codes. FOwnKeyData records whether FKeyData must be freed by this object.
 */
using System;
using SBTypes;

namespace SBXMLEnc
{
	/// <summary>Encapsulates the XML decryption logic.</summary>
	[PopulateAsyncMethods(true)]
	public partial class TElXMLDecryptor : TElXMLEncProcessor
	{
		/// <summary>
		/// Deep clone of the only top-level node parsed from the plaintext; freed by ClearData at
		/// the next decryption or in Destroy.
		/// </summary>
		protected SBXMLCore.TElXMLDOMNode FDecryptedNode;

		/// <summary>
		/// Node list built over the temporary container element when Content plaintext has more
		/// than one top-level node.
		/// </summary>
		protected SBXMLCore.TElXMLDOMNodeList FDecryptedNodeList;

		/// <summary>
		/// Raw plaintext bytes from the last decryption, stored for every data type, including
		/// those that are also parsed into nodes.
		/// </summary>
		protected byte[] FDecryptedData;

		/// <summary>
		/// True only while FKeyData holds the symmetric key data that InternalDecrypt created from
		/// an unwrapped or transported key; key data set through the KeyData setter is held without
		/// ownership.
		/// </summary>
		protected bool FOwnKeyData;

		/// <summary>
		/// Resets the results of the previous decryption, so a failed Decrypt never leaves stale
		/// nodes or bytes behind. Each field goes through an object local because FreeAndNil takes
		/// its argument by ref as object.
		/// </summary>
		protected void ClearData()
		{
			object obj = this.FDecryptedNode;
			SBUtils.__Global.FreeAndNil(ref obj);
			this.FDecryptedNode = (SBXMLCore.TElXMLDOMNode)obj;
			obj = this.FDecryptedNodeList;
			SBUtils.__Global.FreeAndNil(ref obj);
			this.FDecryptedNodeList = (SBXMLCore.TElXMLDOMNodeList)obj;
			SBUtils.__Global.SetLength(ref this.FDecryptedData, 0);
		}

		/// <summary>
		/// Returns 0 on success or a nonzero error code from the first check that fails; most
		/// failures return early. Key recovery, when needed, replaces FKeyData before the content
		/// is decrypted, so a later call reuses the recovered key unless Load or KeyData changes
		/// the state.
		/// </summary>
		protected int InternalDecrypt(SBXMLCore.TElXMLDOMDocument OwnerDocument)
		{
			int hashAlgorithm;
			int result;
			string str = null;
			byte[] data = null;
			SBUtils.__Global.SetLength(ref data, 0);
			this.ClearData();
			hashAlgorithm = -1;
			// Load must have been called first, because all the algorithm codes used below are set
			// by InternalLoad.
			if (this.FEncryptedData == null)
			{
				result = 34049;
				return result;
			}
			// A document is needed only to create nodes; data type 2 yields bytes alone and never
			// touches OwnerDocument.
			if (this.FEncryptedDataType != 2 && OwnerDocument == null)
			{
				result = 34056;
				return result;
			}
			// Code 4 is the arcfour identifier in InternalLoad, and such data is rejected unless
			// its EncryptionMethod declares a positive KeySize.
			if (this.FEncryptionMethod == 4 && this.EncryptedData.EncryptionMethod.KeySize <= 0)
			{
				result = 34054;
				return result;
			}
			try
			{
				result = 0;
				object obj;
				// The key-recovery path runs when an EncryptedKey was found and either a
				// key-encryption key is present in FKCKeyData or no content key is set; otherwise
				// FKeyData must already hold the content key.
				if (this.FEncryptKey && (this.FKCKeyData != null || this.FKeyData == null))
				{
					// For RSA-OAEP transport, the DigestMethod of the EncryptedKey chooses the
					// OAEP hash. An empty digest leaves hashAlgorithm at -1, so the RSA key
					// material keeps its current hash, while an unrecognised non-empty digest
					// returns 34053 before any key is touched.
					if (this.KeyEncryptionType == 0 && this.KeyTransportMethod == 1)
					{
						str = this.EncryptedData.EncryptedKey.EncryptionMethod.DigestMethod;
						if (str == "http://www.w3.org/2000/09/xmldsig#sha1")
						{
							hashAlgorithm = 28929;
						}
						else if (str == "http://www.w3.org/2001/04/xmldsig-more#md5")
						{
							hashAlgorithm = 28930;
						}
						else if (str == "http://www.w3.org/2001/04/xmldsig-more#sha224")
						{
							hashAlgorithm = 28935;
						}
						else if (str == "http://www.w3.org/2001/04/xmlenc#sha256")
						{
							hashAlgorithm = 28932;
						}
						else if (str == "http://www.w3.org/2001/04/xmldsig-more#sha384")
						{
							hashAlgorithm = 28933;
						}
						else if (str == "http://www.w3.org/2001/04/xmlenc#sha512")
						{
							hashAlgorithm = 28934;
						}
						else if (str == "http://www.w3.org/2007/05/xmldsig-more#sha3-224")
						{
							hashAlgorithm = 28943;
						}
						else if (str == "http://www.w3.org/2007/05/xmldsig-more#sha3-256")
						{
							hashAlgorithm = 28946;
						}
						else if (str == "http://www.w3.org/2007/05/xmldsig-more#sha3-384")
						{
							hashAlgorithm = 28944;
						}
						else if (str == "http://www.w3.org/2007/05/xmldsig-more#sha3-512")
						{
							hashAlgorithm = 28945;
						}
						else if (!string.IsNullOrEmpty(str))
						{
							result = 34053;
							return result;
						}
					}
					// From here on a key-encryption key is required, for both transport and wrap.
					if (this.FKCKeyData == null)
					{
						result = 34130;
						return result;
					}
					// Type 0 is RSA transport (rsa-1_5 or rsa-oaep-mgf1p in InternalLoad); every
					// other key algorithm leaves type 1, the symmetric key wrap.
					if (this.FKeyEncryptionType == 0)
					{
						// The RSA material is rebuilt from the current key-encryption key; if none
						// results, the key cannot be used for transport and 34131 is returned.
						this.UpdateRSAKeyMaterial(true);
						if (this.FRSAKeyMaterial == null)
						{
							result = 34131;
							return result;
						}
						if (this.KeyTransportMethod == 1)
						{
							// The hash is only overwritten when the digest was recognised, that is
							// when hashAlgorithm was changed from -1.
							if (hashAlgorithm > 0)
							{
								this.FRSAKeyMaterial.HashAlgorithm = hashAlgorithm;
							}
							byte[] oaepParams = this.EncryptedData.EncryptedKey.EncryptionMethod.OAEPparams;
							// Non-empty OAEPparams bytes are converted into the OAEP label string;
							// when they are empty the label on the key material is left as it is.
							if ((oaepParams != null ? oaepParams.Length : 0) > 0)
							{
								this.FRSAKeyMaterial.StrLabel = SBUtils.__Global.StringOfBytes(this.EncryptedData.EncryptedKey.EncryptionMethod.OAEPparams);
							}
						}
						try
						{
							data = this.KeyTransportDecrypt(this.EncryptedData.EncryptedKey.CipherData.CipherValue, this.FRSAKeyMaterial, this.FKeyTransportMethod);
						}
						catch (Exception e)
						{
							// DefaultExceptionHandler decides whether the exception propagates; if
							// it does not, the failure is reported as code 34128. The other catch
							// blocks follow the same pattern with their own codes.
							if (SBBaseClasses.__Global.DefaultExceptionHandler(e, this.InternalObjectID))
							{
								throw;
							}
							result = 34128;
							return result;
						}
					}
					else
					{
						// Key wrap needs a symmetric key-encryption key; any other key data type
						// returns 34131.
						if (!(this.FKCKeyData is SBXMLSec.TElXMLKeyInfoSymmetricData))
						{
							result = 34131;
							return result;
						}
						try
						{
							data = this.KeyWrapDecrypt(this.EncryptedData.EncryptedKey.CipherData.CipherValue, (this.FKCKeyData as SBXMLSec.TElXMLKeyInfoSymmetricData).Key.Key, this.FKeyWrapMethod);
						}
						catch (Exception e)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(e, this.InternalObjectID))
							{
								throw;
							}
							result = 34128;
							return result;
						}
					}
					// The previous content key is freed only if this object owns it; data supplied
					// by the caller is just dropped so the caller's object survives.
					if (this.FOwnKeyData)
					{
						obj = this.FKeyData;
						SBUtils.__Global.FreeAndNil(ref obj);
						this.FKeyData = (SBXMLSec.TElXMLKeyInfoData)obj;
					}
					else
					{
						this.FKeyData = null;
					}
					this.FOwnKeyData = true;
					// The recovered key becomes owned symmetric key data, which SetKeyData, a
					// later recovery, or Destroy will free.
					this.FKeyData = new SBXMLSec.TElXMLKeyInfoSymmetricData(true, this.FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
					(this.FKeyData as SBXMLSec.TElXMLKeyInfoSymmetricData).Key.Key = data;
				}
				else
				{
					// With no encrypted key, the content key must come from the KeyData setter or
					// from a DerivedKey entry that InternalLoad found.
					if (this.FKeyData == null)
					{
						result = 34098;
						return result;
					}
					if (!(this.FKeyData is SBXMLSec.TElXMLKeyInfoSymmetricData) && !(this.FKeyData is SBXMLSec.TElXMLKeyInfoDerivedKeyData))
					{
						result = 34099;
						return result;
					}
				}
				// When EncryptionMethod declares KeySize, it must equal the key's byte length:
				// KeySize 16 with a 24-byte key returns 34055. The derived-key check only runs if
				// the symmetric check found no mismatch.
				bool keySizeMismatch = false;
				if (this.EncryptedData.EncryptionMethod.KeySize > 0)
				{
					if (this.FKeyData is SBXMLSec.TElXMLKeyInfoSymmetricData)
					{
						byte[] symmetricKey = (this.FKeyData as SBXMLSec.TElXMLKeyInfoSymmetricData).Key.Key;
						keySizeMismatch = (symmetricKey != null ? symmetricKey.Length : 0) != this.EncryptedData.EncryptionMethod.KeySize;
					}
					if (!keySizeMismatch && this.FKeyData is SBXMLSec.TElXMLKeyInfoDerivedKeyData)
					{
						byte[] derivedKey = (this.FKeyData as SBXMLSec.TElXMLKeyInfoDerivedKeyData).Key.Key;
						keySizeMismatch = (derivedKey != null ? derivedKey.Length : 0) != this.EncryptedData.EncryptionMethod.KeySize;
					}
				}
				if (keySizeMismatch)
				{
					result = 34055;
					return result;
				}
				try
				{
					// The ciphertext is the inline CipherValue, unless that is empty and a
					// CipherReference exists, in which case the referenced CipherValue is used.
					if (this.FKeyData is SBXMLSec.TElXMLKeyInfoSymmetricData)
					{
						byte[] cipherValue = this.EncryptedData.CipherData.CipherValue;
						if ((cipherValue != null ? cipherValue.Length : 0) == 0 && this.EncryptedData.CipherData.FCipherReference != null)
						{
							data = this.DecryptData(this.EncryptedData.CipherData.CipherReference.CipherValue, (this.FKeyData as SBXMLSec.TElXMLKeyInfoSymmetricData).Key, this.FEncryptionMethod);
						}
						else
						{
							data = this.DecryptData(this.EncryptedData.CipherData.CipherValue, (this.FKeyData as SBXMLSec.TElXMLKeyInfoSymmetricData).Key, this.FEncryptionMethod);
						}
					}
					else
					{
						byte[] cipherValue = this.EncryptedData.CipherData.CipherValue;
						if ((cipherValue != null ? cipherValue.Length : 0) == 0 && this.EncryptedData.CipherData.FCipherReference != null)
						{
							data = this.DecryptData(this.EncryptedData.CipherData.CipherReference.CipherValue, (this.FKeyData as SBXMLSec.TElXMLKeyInfoDerivedKeyData).Key, this.FEncryptionMethod);
						}
						else
						{
							data = this.DecryptData(this.EncryptedData.CipherData.CipherValue, (this.FKeyData as SBXMLSec.TElXMLKeyInfoDerivedKeyData).Key, this.FEncryptionMethod);
						}
					}
				}
				catch (Exception e)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(e, this.InternalObjectID))
					{
						throw;
					}
					result = 34096;
					return result;
				}
				this.FDecryptedData = data;
				bool parseXml;
				// Type 2 is never parsed. Content with empty plaintext is also skipped, so an
				// empty Content decryption succeeds with no nodes, while an empty Element
				// plaintext is parsed and then fails with 34050.
				if (this.FEncryptedDataType != 2)
				{
					parseXml = !((data != null ? data.Length : 0) == 0 && this.FEncryptedDataType == 1);
				}
				else
				{
					parseXml = false;
				}
				if (parseXml)
				{
					// The UTF-8 plaintext becomes the inner XML of a temporary element named
					// "none" in OwnerDocument, so a fragment with several top-level nodes still
					// parses.
					str = SBStrUtils.__Global.UTF8ToStr(data);
					SBXMLCore.TElXMLDOMElement container = OwnerDocument.CreateElement("none");
					container.InnerXML = str;
					// Nothing parsed means the plaintext was not XML content; the container is
					// freed before 34050 is returned.
					if (!container.HasChildNodes())
					{
						obj = container;
						SBUtils.__Global.FreeAndNil(ref obj);
						container = (SBXMLCore.TElXMLDOMElement)obj;
						result = 34050;
						return result;
					}
					// Element data must decode to exactly one top-level node; Content data with
					// several nodes keeps the container alive inside the new node list.
					if (container.FirstChild.NextSibling != null)
					{
						if (this.FEncryptedDataType == 0)
						{
							obj = container;
							SBUtils.__Global.FreeAndNil(ref obj);
							container = (SBXMLCore.TElXMLDOMElement)obj;
							result = 34050;
							return result;
						}
						this.FDecryptedNodeList = new SBXMLCore.TElXMLDOMNodeList((SBXMLCore.TElXMLDOMNode)container, true);
					}
					else
					{
						// A single node is deep-cloned so that the temporary container can be
						// freed.
						this.FDecryptedNode = container.FirstChild.CloneNode(true);
						obj = container;
						SBUtils.__Global.FreeAndNil(ref obj);
						container = (SBXMLCore.TElXMLDOMElement)obj;
					}
				}
			}
			finally
			{
				// This runs on every exit after the try begins, including the early error returns.
				SBUtils.__Global.ReleaseArray(ref data);
				SBUtils.__Global.ReleaseString(ref str);
			}
			return result;
		}

		/// <summary>
		/// Reads the loaded EncryptedData into the inherited code fields and throws on structural
		/// or algorithm problems. Key name, MIME type and the encrypted-key flag are reset first,
		/// so values from an earlier Load never leak through.
		/// </summary>
		protected void InternalLoad()
		{
			string str = null;
			SBXMLCore.TElXMLDOMElement keyElement = null;
			this.FMIMEType = SBXMLDefs.__Global.EmptyXMLString;
			this.FKeyName = SBXMLDefs.__Global.EmptyXMLString;
			this.FEncryptKey = false;
			if (this.FEncryptedData == null)
			{
				throw new SBXMLDefs.EElXMLDecryptionError(726025, "EncryptedData not loaded");
			}
			if (this.EncryptedData.EncryptionMethod.IsEmpty())
			{
				throw new SBXMLDefs.EElXMLEncryptedDataStructureError(725010, "XML element '{0}' not found.", "EncryptionMethod");
			}
			// The Element identifier maps to 0 and Content to 1; any other value, empty included,
			// maps to 2, and only then is the MIME type recorded.
			if (this.EncryptedData.DataType == "http://www.w3.org/2001/04/xmlenc#Element")
			{
				this.FEncryptedDataType = 0;
			}
			else if (this.EncryptedData.DataType == "http://www.w3.org/2001/04/xmlenc#Content")
			{
				this.FEncryptedDataType = 1;
			}
			else
			{
				this.FMIMEType = this.EncryptedData.MimeType;
				this.FEncryptedDataType = 2;
			}
			try
			{
				str = this.EncryptedData.EncryptionMethod.Algorithm;
				// The data algorithm identifier maps to the FEncryptionMethod code. The three
				// AES-CBC, AES-GCM and Camellia-CBC sizes each share one code, because DecryptData
				// passes the key length on to GetSymmetricCrypto.
				if (str == "http://www.w3.org/2001/04/xmlenc#tripledes-cbc")
				{
					this.FEncryptionMethod = 0;
				}
				else if (str == "http://www.w3.org/2001/04/xmlenc#aes128-cbc" || str == "http://www.w3.org/2001/04/xmlenc#aes192-cbc" || str == "http://www.w3.org/2001/04/xmlenc#aes256-cbc")
				{
					this.FEncryptionMethod = 1;
				}
				else if (str == "http://www.w3.org/2009/xmlenc11#aes128-gcm" || str == "http://www.w3.org/2009/xmlenc11#aes192-gcm" || str == "http://www.w3.org/2009/xmlenc11#aes256-gcm")
				{
					this.FEncryptionMethod = 6;
				}
				else if (str == "http://www.w3.org/2001/04/xmlenc#des-cbc")
				{
					this.FEncryptionMethod = 3;
				}
				else if (str == "http://www.w3.org/2001/04/xmldsig-more#camellia128-cbc" || str == "http://www.w3.org/2001/04/xmldsig-more#camellia192-cbc" || str == "http://www.w3.org/2001/04/xmldsig-more#camellia256-cbc")
				{
					this.FEncryptionMethod = 2;
				}
				else if (str == "http://www.w3.org/2001/04/xmldsig-more#arcfour")
				{
					this.FEncryptionMethod = 4;
				}
				else
				{
					// Any identifier not matched above throws 726029.
					if (str != "http://www.w3.org/2007/05/xmldsig-more#seed128-cbc")
					{
						throw new SBXMLDefs.EElXMLDecryptionError(726029, "Unsupported algorithm");
					}
					this.FEncryptionMethod = 5;
				}
				int count;
				// Without an inline EncryptedKey, only the first RetrievalMethod in KeyInfo is
				// used. If its URI is a same-document reference with a non-empty id, the element
				// with that id is searched from the document root and loaded as the EncryptedKey;
				// if no element is found, nothing is loaded.
				if (this.EncryptedData.FEncryptedKey == null || this.EncryptedData.EncryptedKey.IsEmpty())
				{
					str = "";
					count = this.EncryptedData.KeyInfo.Count;
					for (int index = 0; index < count; index++)
					{
						if (this.EncryptedData.KeyInfo.get_ItemsDefault(index) is SBXMLSec.TElXMLKeyInfoRetrievalMethod)
						{
							str = (this.EncryptedData.KeyInfo.get_ItemsDefault(index) as SBXMLSec.TElXMLKeyInfoRetrievalMethod).URI;
							break;
						}
					}
					if (SBXMLUtils.__Global.ExtractIdFromLocalURI(str, out str) && !string.IsNullOrEmpty(str))
					{
						keyElement = SBXMLUtils.__Global.FindElementById(this.EncryptedData.XMLElement.OwnerDocument.DocumentElement, str);
						if (keyElement != null)
						{
							this.EncryptedData.EncryptedKey.LoadFromXML(keyElement);
						}
					}
				}
				// The first DerivedKey entry in KeyInfo, if any, becomes FKeyData and serves as
				// the content key when no key needs recovering.
				count = this.EncryptedData.KeyInfo.Count;
				for (int index = 0; index < count; index++)
				{
					if (this.EncryptedData.KeyInfo.get_ItemsDefault(index) is SBXMLSec.TElXMLKeyInfoDerivedKeyData)
					{
						this.FKeyData = this.EncryptedData.KeyInfo.get_ItemsDefault(index) as SBXMLSec.TElXMLKeyInfoDerivedKeyData;
						break;
					}
				}
				if (this.EncryptedData.FEncryptedKey != null)
				{
					// The EncryptedKey's own DataType must be the EncryptedKey identifier or
					// empty.
					if (this.EncryptedData.EncryptedKey.DataType != "http://www.w3.org/2001/04/xmlenc#EncryptedKey" && !string.IsNullOrEmpty(this.EncryptedData.EncryptedKey.DataType))
					{
						throw new SBXMLDefs.EElXMLDecryptionError(725009, "Invalid XML element.");
					}
					this.FEncryptKey = true;
					if (this.EncryptedData.EncryptedKey.EncryptionMethod.IsEmpty())
					{
						throw new SBXMLDefs.EElXMLEncryptedDataStructureError(725010, "XML element '{0}' not found.", "EncryptedKey\\EncryptionMethod");
					}
					str = this.EncryptedData.EncryptedKey.EncryptionMethod.Algorithm;
					// The default type 1 means symmetric key wrap; the two RSA identifiers switch
					// to type 0, with transport method 0 for PKCS#1 v1.5 and 1 for OAEP. Wrap
					// codes 0 to 7 are the values KeyWrapDecrypt accepts.
					this.FKeyEncryptionType = 1;
					if (str == "http://www.w3.org/2001/04/xmlenc#rsa-1_5")
					{
						this.FKeyEncryptionType = 0;
						this.FKeyTransportMethod = 0;
					}
					else if (str == "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p")
					{
						this.FKeyEncryptionType = 0;
						this.FKeyTransportMethod = 1;
					}
					else if (str == "http://www.w3.org/2001/04/xmlenc#kw-tripledes")
					{
						this.FKeyWrapMethod = 0;
					}
					else if (str == "http://www.w3.org/2001/04/xmlenc#kw-aes128")
					{
						this.FKeyWrapMethod = 1;
					}
					else if (str == "http://www.w3.org/2001/04/xmlenc#kw-aes192")
					{
						this.FKeyWrapMethod = 2;
					}
					else if (str == "http://www.w3.org/2001/04/xmlenc#kw-aes256")
					{
						this.FKeyWrapMethod = 3;
					}
					else if (str == "http://www.w3.org/2001/04/xmldsig-more#kw-camellia128")
					{
						this.FKeyWrapMethod = 4;
					}
					else if (str == "http://www.w3.org/2001/04/xmldsig-more#kw-camellia192")
					{
						this.FKeyWrapMethod = 5;
					}
					else if (str == "http://www.w3.org/2001/04/xmldsig-more#kw-camellia256")
					{
						this.FKeyWrapMethod = 6;
					}
					else
					{
						if (str != "http://www.w3.org/2007/05/xmldsig-more#kw-seed128")
						{
							throw new SBXMLDefs.EElXMLDecryptionError(726031, "Unsupported Key Encryption Key (KEK) algorithm");
						}
						this.FKeyWrapMethod = 7;
					}
					// The key name is read from the EncryptedKey's KeyInfo when the key is
					// encrypted, otherwise from the EncryptedData's KeyInfo.
					this.FKeyName = this.EncryptedData.EncryptedKey.KeyInfo.KeyName;
				}
				else
				{
					this.FKeyName = this.EncryptedData.KeyInfo.KeyName;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref str);
			}
		}

		/// <summary>
		/// Decrypts Buf with KeyMaterial and returns the plaintext trimmed to the size the cipher
		/// reports. Example with a 16-byte block cipher and a 48-byte Buf: bytes 0 to 15 become the
		/// IV and 32 bytes are decrypted. The caller's KeyMaterial gets its IV set, which means it
		/// is modified.
		/// </summary>
		protected byte[] DecryptData(byte[] Buf, SBSymmetricCrypto.TElSymmetricKeyMaterial KeyMaterial, short AMethod)
		{
			SBSymmetricCrypto.TElSymmetricCrypto crypto = null;
			byte[] iv = null;
			int outSize = 0;
			byte[] result = null;
			SBUtils.__Global.SetLength(ref result, 0);
			byte[] key = KeyMaterial.Key;
			// The cipher object is chosen from the method code and the key length, and is always
			// freed in the finally block.
			crypto = this.GetSymmetricCrypto(AMethod, key != null ? key.Length : 0);
			int bufLength = Buf != null ? Buf.Length : 0;
			try
			{
				if (AMethod != 6)
				{
					if (crypto.IsStreamCipher)
					{
						crypto.KeyMaterial = KeyMaterial;
						outSize = 0;
						// The first call, with outSize 0, only reports the needed size; the buffer
						// is then sized and the second call decrypts.
						crypto.Decrypt(Buf, 0, bufLength, ref result, 0, ref outSize);
						SBUtils.__Global.SetLength(ref result, outSize);
						crypto.Decrypt(Buf, 0, bufLength, ref result, 0, ref outSize);
					}
					else
					{
						// The buffer must be whole blocks and longer than one block, since it
						// holds an IV plus ciphertext. With 16-byte blocks, 16 and 40 are rejected
						// and 32 is accepted.
						if (bufLength % crypto.BlockSize != 0 || bufLength <= crypto.BlockSize)
						{
							throw new SBXMLDefs.EElXMLDecryptionError(726038, "The encrypted data is corrupted or Key is incorrect.");
						}
						SBUtils.__Global.SetLength(ref iv, crypto.BlockSize);
						SBUtils.__Global.SBMove(Buf, 0, iv, 0, crypto.BlockSize);
						KeyMaterial.IV = iv;
						crypto.KeyMaterial = KeyMaterial;
						int ivLength = iv != null ? iv.Length : 0;
						outSize = bufLength - ivLength;
						SBUtils.__Global.SetLength(ref result, outSize);
						crypto.Decrypt(Buf, ivLength, bufLength - ivLength, ref result, 0, ref outSize);
					}
				}
				else
				{
					// Code 6 (GCM): the first 12 bytes are the nonce and the rest is passed to
					// DecryptAEAD with empty associated data, so the buffer must exceed 12 bytes.
					if (bufLength <= 12)
					{
						throw new SBXMLDefs.EElXMLDecryptionError(726038, "The encrypted data is corrupted or Key is incorrect.");
					}
					crypto.KeyMaterial = KeyMaterial;
					SBUtils.__Global.SetLength(ref iv, 12);
					int nonceLength = iv != null ? iv.Length : 0;
					SBUtils.__Global.SBMove(Buf, 0, iv, 0, nonceLength);
					crypto.Nonce = iv;
					outSize = bufLength - nonceLength;
					SBUtils.__Global.SetLength(ref result, outSize);
					crypto.DecryptAEAD(Buf, 0, 0, Buf, nonceLength, bufLength - nonceLength, ref result, 0, ref outSize);
				}
				// A negative output size from the cipher is reported as corrupted data or a wrong
				// key.
				if (outSize < 0)
				{
					throw new SBXMLDefs.EElXMLDecryptionError(726038, "The encrypted data is corrupted or Key is incorrect.");
				}
				SBUtils.__Global.SetLength(ref result, outSize);
			}
			finally
			{
				object obj = crypto;
				SBUtils.__Global.FreeAndNil(ref obj);
				crypto = (SBSymmetricCrypto.TElSymmetricCrypto)obj;
				SBUtils.__Global.ReleaseArray(ref iv);
			}
			return result;
		}

		/// <summary>
		/// Reverses the XML Encryption Triple DES key wrap: CBC-decrypt with the fixed wrap IV,
		/// reverse the bytes, take the first block as the IV, decrypt the rest, then split off an
		/// 8-byte SHA-1 checksum. Example with 40 input bytes and 8-byte blocks: 40 decrypted and
		/// reversed, 8 used as IV, 32 decrypted, 24-byte key returned.
		/// </summary>
		protected byte[] TripleDESKeyWrapDecrypt(byte[] EncryptedWrappedKey, byte[] KeyEncryptionKey)
		{
			SBSymmetricCrypto.TEl3DESSymmetricCrypto crypto = null;
			SBSymmetricCrypto.TElSymmetricKeyMaterial keyMaterial = null;
			byte[] unwrapped = null;
			byte[] buffer = null;
			byte[] intermediate = null;
			int wrappedLength = EncryptedWrappedKey != null ? EncryptedWrappedKey.Length : 0;
			if (wrappedLength != 32 && wrappedLength != 40 && wrappedLength != 48)
			{
				throw new SBXMLDefs.EElXMLDecryptionError(726039, "The length of the data in Encrypted Wrapped Key is either 32, 40 or 48 bytes.");
			}
			int size;
			object obj;
			byte[] result = null;
			try
			{
				// No padding is set because the accepted lengths are already whole blocks.
				crypto = new SBSymmetricCrypto.TEl3DESSymmetricCrypto(28675, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC, this.FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
				crypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
				keyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(this.FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
				try
				{
					keyMaterial.Key = KeyEncryptionKey;
					SBUtils.__Global.SetLength(ref buffer, crypto.BlockSize);
					// The first pass uses the constant KeyWrap_TripleDES_IV, copied into a
					// block-sized buffer that the key material holds as its IV.
					byte[] wrapIV = __Global.KeyWrap_TripleDES_IV;
					SBUtils.__Global.SBMove(wrapIV, 0, buffer, 0, wrapIV != null ? wrapIV.Length : 0);
					keyMaterial.IV = buffer;
					crypto.KeyMaterial = keyMaterial;
					size = wrappedLength;
					SBUtils.__Global.SetLength(ref intermediate, size);
					crypto.Decrypt(EncryptedWrappedKey, 0, size, ref intermediate, 0, ref size);
					int intermediateLength = intermediate != null ? intermediate.Length : 0;
					// The intermediate result is reversed in place, swapping index i with
					// length-1-i for the first half.
					for (int index = 0; index < (intermediateLength >> 1); index++)
					{
						int mirror = intermediateLength - 1 - index;
						byte swap = intermediate[index];
						intermediate[index] = intermediate[mirror];
						intermediate[mirror] = swap;
					}
					size = (intermediate != null ? intermediate.Length : 0) - crypto.BlockSize;
					SBUtils.__Global.SetLength(ref unwrapped, size);
					// The first block of the reversed data overwrites the IV array already
					// attached to the key material; the remaining bytes are then decrypted.
					SBUtils.__Global.SBMove(intermediate, 0, keyMaterial.IV, 0, crypto.BlockSize);
					crypto.Decrypt(intermediate, crypto.BlockSize, size, ref unwrapped, 0, ref size);
				}
				finally
				{
					obj = crypto;
					SBUtils.__Global.FreeAndNil(ref obj);
					crypto = (SBSymmetricCrypto.TEl3DESSymmetricCrypto)obj;
					obj = keyMaterial;
					SBUtils.__Global.FreeAndNil(ref obj);
					keyMaterial = (SBSymmetricCrypto.TElSymmetricKeyMaterial)obj;
				}
				SBUtils.__Global.SetLength(ref result, (unwrapped != null ? unwrapped.Length : 0) - 8);
				int keyLength = result != null ? result.Length : 0;
				SBUtils.__Global.SBMove(unwrapped, 0, result, 0, keyLength);
				// The first 8 bytes of the SHA-1 of the recovered key must match the trailing 8
				// bytes of the unwrapped data, or 726037 is thrown.
				buffer = SBUtils.__Global.DigestToByteArray160(SBSHA.__Global.HashSHA1(result));
				for (int index = 0; index < 8; index++)
				{
					if (buffer[index] != unwrapped[keyLength + index])
					{
						throw new SBXMLDefs.EElXMLDecryptionError(726037, "The encrypted data in Key Wrap is corrupted or Key Encryption Key (KEK) is incorrect.");
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref unwrapped);
				SBUtils.__Global.ReleaseArray(ref buffer);
				SBUtils.__Global.ReleaseArray(ref intermediate);
			}
			return result;
		}

		/// <summary>
		/// Code 0 goes to the Triple DES unwrap. Codes 1 to 7 each require a matching
		/// key-encryption key length, and the chosen algorithm code goes to AESKeyWrapDecrypt. For
		/// example, code 2 with a 16-byte key throws 726028, and codes outside 0 to 7 throw 726033.
		/// </summary>
		protected byte[] KeyWrapDecrypt(byte[] EncryptedWrappedKey, byte[] KeyEncryptionKey, short AMethod)
		{
			int algorithm;
			byte[] result = null;
			if (AMethod == 0)
			{
				result = this.TripleDESKeyWrapDecrypt(EncryptedWrappedKey, KeyEncryptionKey);
			}
			else if (AMethod >= 1 && AMethod <= 7)
			{
				int keyLength = KeyEncryptionKey != null ? KeyEncryptionKey.Length : 0;
				if (keyLength == 16 && AMethod == 1)
				{
					algorithm = 28677;
				}
				else if (keyLength == 24 && AMethod == 2)
				{
					algorithm = 28678;
				}
				else if (keyLength == 32 && AMethod == 3)
				{
					algorithm = 28679;
				}
				else if (keyLength == 16 && AMethod == 4)
				{
					algorithm = 28697;
				}
				else if (keyLength == 24 && AMethod == 5)
				{
					algorithm = 28698;
				}
				else if (keyLength == 32 && AMethod == 6)
				{
					algorithm = 28699;
				}
				else if (keyLength == 16 && AMethod == 7)
				{
					algorithm = 28704;
				}
				else
				{
					throw new SBXMLDefs.EElXMLDecryptionError(726028, "The Key Wrap method is incorrect for the current Key Encryption Key (KEK).");
				}
				result = this.AESKeyWrapDecrypt(algorithm, EncryptedWrappedKey, KeyEncryptionKey);
			}
			else
			{
				throw new SBXMLDefs.EElXMLDecryptionError(726033, "The Key Wrap method is incorrect.");
			}
			return result;
		}

		/// <summary>
		/// Recovers a transported key with RSA in binary encoding: PKCS#1 for method 0, OAEP for
		/// any other method. The first Decrypt, with size 0, reports the needed size; the second
		/// fills the resized buffer, which is then trimmed to the final size.
		/// </summary>
		protected byte[] KeyTransportDecrypt(byte[] EncryptedTransportedKey, SBPublicKeyCrypto.TElRSAKeyMaterial RSAKey, short AMethod)
		{
			SBPublicKeyCrypto.TElRSAPublicKeyCrypto crypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(this.FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
			int size = 0;
			byte[] result = default(byte[]);
			try
			{
				crypto.KeyMaterial = RSAKey;
				crypto.InputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
				crypto.OutputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
				if (AMethod == 0)
				{
					crypto.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPKCS1;
				}
				else
				{
					crypto.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktOAEP;
				}
				size = 0;
				int inputLength = EncryptedTransportedKey != null ? EncryptedTransportedKey.Length : 0;
				crypto.Decrypt(EncryptedTransportedKey, 0, inputLength, ref result, 0, ref size);
				SBUtils.__Global.SetLength(ref result, size);
				crypto.Decrypt(EncryptedTransportedKey, 0, inputLength, ref result, 0, ref size);
				SBUtils.__Global.SetLength(ref result, size);
			}
			finally
			{
				object obj = crypto;
				SBUtils.__Global.FreeAndNil(ref obj);
				crypto = (SBPublicKeyCrypto.TElRSAPublicKeyCrypto)obj;
			}
			return result;
		}

		/// <summary>
		/// Frees the current key data only if this object owns it, then stores the caller's value
		/// without ownership, so the caller stays responsible for freeing it.
		/// </summary>
		protected void SetKeyData(SBXMLSec.TElXMLKeyInfoData Value)
		{
			if (this.FOwnKeyData)
			{
				object obj = this.FKeyData;
				SBUtils.__Global.FreeAndNil(ref obj);
				this.FKeyData = (SBXMLSec.TElXMLKeyInfoData)obj;
			}
			this.FOwnKeyData = false;
			this.FKeyData = Value;
		}

		/// <summary>Creates an instance of the component.</summary>
		/// <param name="AOwner">Component's owner.</param>
		public TElXMLDecryptor(SBBaseClasses.Component AOwner) : base(AOwner)
		{
			this.FDecryptedNode = null;
			this.FDecryptedNodeList = null;
			SBUtils.__Global.SetLength(ref this.FDecryptedData, 0);
			this.FOwnKeyData = false;
		}

		/// <summary>Creates an instance of the component.</summary>
		public TElXMLDecryptor() : this((SBBaseClasses.Component)null)
		{
		}

		/// <summary>Releases all resources occupied by the instance of the component.</summary>
		public override void Destroy()
		{
			// Key data is freed only when owned; data supplied by the caller is only dereferenced.
			this.ClearData();
			if (this.FOwnKeyData)
			{
				object obj = this.FKeyData;
				SBUtils.__Global.FreeAndNil(ref obj);
				this.FKeyData = (SBXMLSec.TElXMLKeyInfoData)obj;
			}
			else
			{
				this.FKeyData = null;
			}
			SBUtils.__Global.ReleaseArray(ref this.FDecryptedData);
			base.Destroy();
		}

		/// <summary>Decrypts data and outputs them as a node or a node list.</summary>
		/// <param name="OwnerDocument">The XML document that will own the decrypted node(s).</param>
		/// <returns>0 if successful and an error code if error occurs.</returns>
		public int Decrypt(SBXMLCore.TElXMLDOMDocument OwnerDocument)
		{
			// The license is checked before any work; an EElLicenseError is thrown when a license
			// key is set but does not include the required package.
			SBUtils.__Global.CheckLicenseKey();
			if ((SBUtils.__Global.SwSLicenseKeySet() ? !SBUtils.__Global.SwSPackageIncluded(4) : false))
			{
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if (1u - SBUtils.__Global.GetTimeLen() != 0u)
			{
				SBXMLSec.__Global.TickCounter();
			}
			int result = this.InternalDecrypt(OwnerDocument);
			return result;
		}

		/// <summary>Loads the description of encrypted element from an XMLDOM element.</summary>
		/// <param name="Element">The XMLDOM element containing encrypted data, typically an 'EncryptedData' element.</param>
		public void Load(SBXMLCore.TElXMLDOMElement Element)
		{
			// The previous encrypted data is freed before the argument is checked, so a failed
			// Load still leaves nothing loaded. The EncryptedData element is then searched for by
			// name in the XML Encryption namespace, starting from Element.
			object obj = this.FEncryptedData;
			SBUtils.__Global.FreeAndNil(ref obj);
			this.FEncryptedData = (TElXMLEncryptedData)obj;
			if (Element == null)
			{
				throw new SBXMLDefs.EElXMLDecryptionError(725003, "No XML element available.");
			}
			Element = SBXMLUtils.__Global.FindElementByName(Element, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#");
			if (Element == null)
			{
				throw new SBXMLDefs.EElXMLDecryptionError(725009, "Invalid XML element.");
			}
			this.EncryptedData.LoadFromXML(Element);
			this.InternalLoad();
		}

		/// <summary>Loads the description of encrypted element from an XMLDOM document for further decryption.</summary>
		/// <param name="Document">The XMLDOM document containing encrypted data, typically an XML document whose root element is an 'EncryptedData' element.</param>
		public void Load(SBXMLCore.TElXMLDOMDocument Document)
		{
			SBXMLCore.TElXMLDOMElement rootElement = null;
			// Unlike the element overload, this one takes the root element as it is, without
			// searching for EncryptedData by name.
			object obj = this.FEncryptedData;
			SBUtils.__Global.FreeAndNil(ref obj);
			this.FEncryptedData = (TElXMLEncryptedData)obj;
			if (Document == null)
			{
				throw new SBXMLDefs.EElXMLDecryptionError(725002, "No XML document available.");
			}
			rootElement = Document.DocumentElement;
			if (rootElement == null)
			{
				throw new SBXMLDefs.EElXMLDecryptionError(725009, "Invalid XML element.");
			}
			this.EncryptedData.LoadFromXML(rootElement);
			this.InternalLoad();
		}

		/// <summary>Contains the node holding the decrypted data when it consists of a single node.</summary>
		public SBXMLCore.TElXMLDOMNode DecryptedNode
		{
			get
			{
				return this.FDecryptedNode;
			}
			set
			{
				// Replacing the node here does not free the old one; ClearData frees whatever node
				// is held at the next decryption or in Destroy.
				this.FDecryptedNode = value;
			}

		}

		/// <summary>Contains the node list holding the decrypted data when it consists of multiple nodes.</summary>
		public SBXMLCore.TElXMLDOMNodeList DecryptedNodeList
		{
			get
			{
				return this.FDecryptedNodeList;
			}
			set
			{
				// As with DecryptedNode, the assigned list is freed by ClearData at the next
				// decryption or in Destroy.
				this.FDecryptedNodeList = value;
			}

		}

		/// <summary>Contains the decrypted data.</summary>
		public byte[] DecryptedData
		{
			get
			{
				return this.FDecryptedData;
			}
			set
			{
				this.FDecryptedData = value;
			}

		}

		/// <summary>Contains the type of decrypted data.</summary>
		public short EncryptedDataType
		{
			get
			{
				// 0 for Element, 1 for Content, 2 for any other data type, as set by InternalLoad.
				return this.FEncryptedDataType;
			}

		}

		/// <summary>Contains the method used to encrypt the data.</summary>
		public short EncryptionMethod
		{
			get
			{
				// One of the codes set by InternalLoad from the EncryptionMethod identifier, for
				// example 6 for the AES-GCM family.
				return this.FEncryptionMethod;
			}

		}

		/// <summary>Indicates whether the data encryption key was itself encrypted.</summary>
		public bool EncryptKey
		{
			get
			{
				// True only when InternalLoad found an EncryptedKey, which is what makes
				// InternalDecrypt consider key recovery.
				return this.FEncryptKey;
			}

		}

		/// <summary>Contains the name of the key used to decrypt data.</summary>
		public string KeyName
		{
			get
			{
				return this.FKeyName;
			}

		}

		/// <summary>Contains the type of encryption used to encrypt the key used to decrypt data.</summary>
		public short KeyEncryptionType
		{
			get
			{
				return this.FKeyEncryptionType;
			}

		}

		/// <summary>Contains the method used to encrypt the key used to decrypt data using public/private keys.</summary>
		public short KeyTransportMethod
		{
			get
			{
				return this.FKeyTransportMethod;
			}

		}

		/// <summary>Contains the method used to encrypt the key used to decrypt data using symmetric keys.</summary>
		public short KeyWrapMethod
		{
			get
			{
				return this.FKeyWrapMethod;
			}

		}

		/// <summary>Contains the mime type of embedded data if requested by the encrypting party.</summary>
		public string MimeType
		{
			get
			{
				return this.FMIMEType;
			}

		}

		/// <summary>Contains data related to the key used to encrypt decrypted content.</summary>
		public SBXMLSec.TElXMLKeyInfoData KeyData
		{
			get
			{
				return this.FKeyData;
			}
			set
			{
				// Goes through SetKeyData, so any owned key data is freed first and the new value
				// is held without ownership.
				this.SetKeyData(value);
			}

		}
	}
}
