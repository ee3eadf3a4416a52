/*
 * Implements the XML Encryption decryption transforms. One decrypts EncryptedData elements and
 * splices the resulting XML into a copy of the input; the other decrypts them to raw bytes. Both
 * take key material from FKeyData and, after a failed attempt, keep asking the FOnKeyData callback
 * for another key. The XML path marks each encrypted element in a cloned, canonicalized copy with
 * a numbered text placeholder, decrypts the original elements, and swaps each placeholder for the
 * decrypted nodes. Results land in FTransformedNodes and FReferenceNodes, or for the binary path
 * in FTransformedData.
 */
#pragma warning disable 1573, 1591
namespace SBXMLEnc
{
	using System;
	using SBBaseClasses;
	using SBStrUtils;
	using SBUtils;
	using SBXMLCore;
	using SBXMLDefs;
	using SBXMLSec;
	using SBXMLTransform;
	using SBXMLUtils;

public class TElXMLDecryptionTransform : TElXMLCustomDecryptionTransform
{
	/// <summary>
	/// Builds a new instance that shares this one's algorithm URI, key data and key callback. It
	/// then adds a clone of each entry read through this instance's indexer, counted by FExcepts.
	/// </summary>
	protected internal override TElXMLTransform Clone()
	{
		TElXMLDecryptionTransform dst_Renamed = this;
		
		
		TElXMLTransform res = new TElXMLDecryptionTransform();
		
		res.TransformAlgorithmURI = FTransformAlgorithmURI;
		
		((TElXMLCustomDecryptionTransform) res).FKeyData = FKeyData;
		
		((TElXMLCustomDecryptionTransform) res).FOnKeyData = FOnKeyData;
		
		
		int i;
		for (i = 0; i <= FExcepts.Count - 1; i += 1)
		{
			((TElXMLCustomDecryptionTransform) res).Add(dst_Renamed[i].Clone());
		}
		
		return res;
	}
	
	/// <summary>
	/// Returns nodes owned by Node's document that hold Node with its encrypted parts replaced by
	/// their decryption. Placeholder i must match encryptedDataElements[i], which relies on
	/// GetEncryptedDataElements listing elements in the same order for Node and for its deep clone.
	/// </summary>
	protected internal TElXMLDOMNodeList Decrypt(TElXMLDOMNode Node, TElXMLDOMNode ReferenceNode)
	{
		TElXMLDOMNodeList result;
		string XML = null;
		TElXMLDOMDocument doc;
		TElXMLNamespaceMap nsMap;
		
		TElXMLNodeSet encryptedDataElements;
		TElXMLNodeSet loc_EncryptedDataElements;
		TElXMLNodeSet decryptedDataSet;
		TElXMLDOMNodeList decryptedData;
		TElXMLDOMNodeList loc_decryptedData;
		TElXMLDOMNode nodeCopy;
		TElXMLDOMNode newNode;
		TElXMLDOMText dataPlaceholder;
		object tmpRef;
		
		int i;
		int j;
		int k;
		int l;
		int stop;
		result = null;
		encryptedDataElements = null;
		doc = null;
		nodeCopy = null;
		nsMap = null;
		decryptedData = null;
		decryptedDataSet = null;
		try
		{
			doc = Node.OwnerDocument;
			encryptedDataElements = GetEncryptedDataElements(Node);
			
			// With nothing to decrypt, the node is still copied by canonical serialization and
			// reparsing, so here too the caller gets new nodes instead of the input node.
			if (encryptedDataElements.Count == 0)
			{
				if (Node is TElXMLDOMElement)
				{
					XML = (Node as TElXMLDOMElement).GetOuterXMLCanonical((short) 1, ReferenceNode);
				}
				else
				{
					XML = Node.GetOuterXMLCanonical((short) 1);
				}
				
				result = SBXMLUtils.__Global.ParseNodeListFromXMLString(XML, doc);
				
				tmpRef = encryptedDataElements;
				SBUtils.__Global.FreeAndNil(ref tmpRef);
				encryptedDataElements = (TElXMLNodeSet) tmpRef;
				
				return result;
			}
			// Placeholders are put into a deep clone, so the input tree is left unchanged; the
			// encrypted elements are later decrypted from the original tree.
			nodeCopy = Node.CloneNode(true);
			
			decryptedDataSet = GetEncryptedDataElements(nodeCopy);
			
			for (i = 0; i <= decryptedDataSet.Count - 1; i += 1)
			{
				// For example, the third match becomes the text node ENCRYPTED_DATA_2, which
				// FindTextNode locates again after reparsing.
				dataPlaceholder = doc.CreateTextNode("ENCRYPTED_DATA_" + SBStrUtils.__Global.IntToStr(i));
				
				// When Node is itself an EncryptedData element, there is no parent to replace it
				// under, so the whole copy becomes the placeholder.
				if (decryptedDataSet[i] == nodeCopy)
				{
					tmpRef = nodeCopy;
					SBUtils.__Global.FreeAndNil(ref tmpRef);
					nodeCopy = (TElXMLDOMNode) tmpRef;
					
					nodeCopy = dataPlaceholder;
				}
				else
				{
					decryptedDataSet[i].ParentNode.ReplaceChild(dataPlaceholder, decryptedDataSet[i]);
				}
				
				
			}
			
			
			tmpRef = decryptedDataSet;
			SBUtils.__Global.FreeAndNil(ref tmpRef);
			decryptedDataSet = (TElXMLNodeSet) tmpRef;
			
			nsMap = new TElXMLNamespaceMap();
			
			try
			{
				nsMap.AddNamespace("xenc", "http://www.w3.org/2001/04/xmlenc#");
				
				// Removes any xenc:EncryptedData element that this query still finds in the copy
				// before the copy is serialized.
				decryptedDataSet = nodeCopy.SelectNodes("//xenc:EncryptedData");
				
				for (i = 0; i <= decryptedDataSet.Count - 1; i += 1)
				{
					if (decryptedDataSet[i].ParentNode != null)
					{
						decryptedDataSet[i].ParentNode.RemoveChild(decryptedDataSet[i]);
					}
					
				}
				
				tmpRef = decryptedDataSet;
				SBUtils.__Global.FreeAndNil(ref tmpRef);
				decryptedDataSet = (TElXMLNodeSet) tmpRef;
			}
			finally
			{
				tmpRef = nsMap;
				SBUtils.__Global.FreeAndNil(ref tmpRef);
				nsMap = (TElXMLNamespaceMap) tmpRef;
			}
			
			// Serializing canonically and reparsing produces a fresh tree in the owner document.
			// Placeholders are found there by their text, not by node identity.
			if (nodeCopy is TElXMLDOMElement)
			{
				XML = (nodeCopy as TElXMLDOMElement).GetOuterXMLCanonical((short) 1, ReferenceNode);
			}
			else
			{
				XML = nodeCopy.GetOuterXMLCanonical((short) 1);
			}
			
			
			nodeCopy = SBXMLUtils.__Global.ParseElementFromXMLString(XML, Node.OwnerDocument);
			for (i = 0; i <= encryptedDataElements.Count - 1; i += 1)
			{
				// A missing placeholder means the clone and the original disagreed on element
				// order or count, and this is reported as an internal error.
				dataPlaceholder = FindTextNode(nodeCopy, "ENCRYPTED_DATA_" + SBStrUtils.__Global.IntToStr(i)) as TElXMLDOMText;
				
				if (dataPlaceholder == null)
				{
					throw new EElXMLTransformError(724993, "Transform internal error");
				}
				
				// If the result is null, this element is skipped, and its placeholder text stays
				// in the output.
				decryptedData = DecryptXML((TElXMLDOMElement) (encryptedDataElements[i]));
				if (decryptedData == null)
				{
					continue;
				}
				// Decrypted content may itself contain EncryptedData. The index j advances only
				// when the search finds nothing in node j; otherwise the elements found are
				// handled and node j is searched again.
				j = 0;
				while (j < decryptedData.Length)
				{
					loc_EncryptedDataElements = GetEncryptedDataElements(decryptedData[j]);
					if (loc_EncryptedDataElements != null && loc_EncryptedDataElements.Count > 0)
					{
						stop = loc_EncryptedDataElements.Count - 1;
						k = 0;
						if (k <= stop)
						{
							stop++;
							do
							{
								loc_decryptedData = DecryptXML((TElXMLDOMElement) (loc_EncryptedDataElements[k]));
								// The nested element is node j itself. Its decrypted nodes are
								// inserted before it under the parent of the first decrypted node,
								// and the inner loop stops.
								if (loc_EncryptedDataElements[k] == decryptedData[j])
								{
									if (decryptedData.Length == 0)
									{
										tmpRef = decryptedData;
										SBUtils.__Global.FreeAndNil(ref tmpRef);
										decryptedData = (TElXMLDOMNodeList) tmpRef;
										
										decryptedData = loc_decryptedData;
									}
									else
									{
										newNode = decryptedData[0].ParentNode;
										for (l = 0; l <= loc_decryptedData.Length - 1; l += 1)
										{
											newNode.InsertBefore(loc_decryptedData[l].CloneNode(true), decryptedData[j]);
										}
										
										tmpRef = loc_decryptedData;
										SBUtils.__Global.FreeAndNil(ref tmpRef);
										loc_decryptedData = (TElXMLDOMNodeList) tmpRef;
									}
									break;
									
								}
								else
								{
									// Otherwise clones of the decrypted nodes go in before the
									// nested element, which is removed next, so they take its
									// place in document order.
									for (l = 0; l <= loc_decryptedData.Length - 1; l += 1)
									{
										loc_EncryptedDataElements[k].ParentNode.InsertBefore(loc_decryptedData[l].CloneNode(true), loc_EncryptedDataElements[k]);
									}
									
								}
								
								
								
								loc_EncryptedDataElements[k].ParentNode.RemoveChild(loc_EncryptedDataElements[k]);
								
								tmpRef = loc_decryptedData;
								SBUtils.__Global.FreeAndNil(ref tmpRef);
								loc_decryptedData = (TElXMLDOMNodeList) tmpRef;
								
								k += 1;
							} while (k != stop);
						}
					}
					else
					{
						j += 1;
					}
					
					tmpRef = loc_EncryptedDataElements;
					SBUtils.__Global.FreeAndNil(ref tmpRef);
					loc_EncryptedDataElements = (TElXMLNodeSet) tmpRef;
					
				}
				
				// The placeholder being the whole copy means Node was itself encrypted, so the
				// decrypted nodes are returned as the result unchanged.
				if (dataPlaceholder == nodeCopy)
				{
					tmpRef = nodeCopy;
					SBUtils.__Global.FreeAndNil(ref tmpRef);
					nodeCopy = (TElXMLDOMNode) tmpRef;
					
					result = decryptedData;
					
					return result;
				}
				
				// The stop value is raised by one so that the do-while runs j from 0 to Length-1
				// and is skipped for an empty list; with 3 nodes, j takes 0, 1 and 2. Inserting
				// each clone before the placeholder keeps the nodes in order.
				stop = (decryptedData.Length) - 1;
				j = 0;
				if (j <= stop)
				{
					stop++;
					do
					{
						dataPlaceholder.ParentNode.InsertBefore(decryptedData[j].CloneNode(true), dataPlaceholder);
						j += 1;
					} while (j != stop);
				}
				
				
				dataPlaceholder.ParentNode.RemoveChild(dataPlaceholder);
				
				tmpRef = decryptedData;
				SBUtils.__Global.FreeAndNil(ref tmpRef);
				decryptedData = (TElXMLDOMNodeList) tmpRef;
				
			}
			
			
			result = SBXMLTransform.__Global.NodeToNodeList(nodeCopy);
		}
		finally
		{
			// XML is released whether the method returns or throws.
			SBUtils.__Global.ReleaseString(ref XML);
		}
		
		
		return result;
	}
	
	/// <summary>
	/// Decrypts one EncryptedData element into XML nodes. Throws when decryption fails or yields
	/// bytes instead of nodes. The decryptor lives only for this call.
	/// </summary>
	protected internal TElXMLDOMNodeList DecryptXML(TElXMLDOMElement EncryptedData)
	{
		TElXMLDOMNodeList result;
		TElXMLDecryptor decryptor;
		TElXMLKeyInfoData keyData;
		int res;
		
		result = null;
		decryptor = new TElXMLDecryptor((SBBaseClasses.Component) null);
		
		try
		{
			decryptor.Load(EncryptedData);
			
			// The preset key goes to the key-encryption slot when the element carries an encrypted
			// key; otherwise it is used directly as the data key.
			if (FKeyData != null)
			{
				if (decryptor.EncryptKey)
				{
					decryptor.KeyEncryptionKeyData = FKeyData;
				}
				else
				{
					decryptor.KeyData = FKeyData;
				}
				
				res = decryptor.Decrypt(EncryptedData.OwnerDocument);
			}
			else
			{
				// With no preset key, a nonzero code is set so that the callback below is asked
				// for a key before any decryption attempt.
				res = 34303;
			}
			
			
			if (FOnKeyData != null)
			{
				keyData = null;
				
				// The callback sees the last result code and may replace keyData. It is called
				// again after each failed attempt until decryption returns 0 or the callback
				// returns false. A null keyData retries with the keys already set.
				while (res != 0)
				{
					if (FOnKeyData(this, EncryptedData, decryptor, res, ref keyData) == false)
					{
						break;
					}
					
					if (keyData != null)
					{
						if (decryptor.EncryptKey)
						{
							decryptor.KeyEncryptionKeyData = keyData;
						}
						else
						{
							decryptor.KeyData = keyData;
						}
						
					}
					
					res = decryptor.Decrypt(EncryptedData.OwnerDocument);
				}
				
			}
			
			
			if (res == 0)
			{
				if (decryptor.DecryptedNode != null)
				{
					result = SBXMLTransform.__Global.NodeToNodeList(decryptor.DecryptedNode);
					// The node is handed to the result and then cleared on the decryptor, which is
					// freed in the finally block.
					decryptor.DecryptedNode = null;
				}
				else
				{
					if (decryptor.DecryptedNodeList != null)
					{
						result = decryptor.DecryptedNodeList;
						decryptor.DecryptedNodeList = null;
					}
					else
					{
						throw new EElXMLTransformError(725517, "Decryption transform returned binary data");
					}
					
				}
				
			}
			else
			{
				// The code is formatted in hexadecimal; for example, 255 appears as ff.
				throw new EElXMLTransformError(725515, "Decryption transform failed. Error code: 0x{0:x}", res);
			}
			
		}
		finally
		{
			object tmpRef = decryptor;
			SBUtils.__Global.FreeAndNil(ref tmpRef);
			decryptor = (TElXMLDecryptor) tmpRef;
			
		}
		
		
		return result;
	}
	
	public override string GetDefaultTransformAlgorithmURI()
	{
		string result = "http://www.w3.org/2002/07/decrypt#XML";
		
		return result;
	}
	
	public override bool IsTransformAlgorithmSupported(string Algorithm)
	{
		bool result = Algorithm == "http://www.w3.org/2002/07/decrypt#XML";
		
		return result;
	}
	
	public override TElXMLTransform CreateInstance()
	{
		TElXMLTransform result = new TElXMLDecryptionTransform();
		
		return result;
	}
	
	/// <summary>
	/// Raw bytes are not accepted as input; this clears earlier output and always throws.
	/// </summary>
	public override short TransformData(byte[] Data)
	{
		
		ClearData();
		
		throw new EElXMLTransformError(725514, "Cann't apply {0} transform to binary data. ({1})", "Decryption", "");
	}
	
	/// <summary>
	/// Decrypts one node and gives every resulting node the same Reference. Status 4 is returned
	/// whether or not Node is null.
	/// </summary>
	public override short TransformData(TElXMLDOMNode Node, TElXMLDOMNode Reference)
	{
		short result;
		TElXMLDecryptionTransform dst = this;
		
		
		ClearData();
		result = (short) 4;
		
		if (Node == null)
		{
			return result;
		}
		
		FTransformedNodes = dst.Decrypt(Node, Reference);
		
		FReferenceNodes = new TElXMLDOMNode[FTransformedNodes.Length];
		
		int I;
		for (I = 0; I <= FReferenceNodes.Length - 1; I += 1)
		{
			FReferenceNodes[I] = Reference;
		}
		
		
		return result;
	}
	
	public override short TransformData(TElXMLDOMNodeList Nodes, TElXMLDOMNode[] Reference)
	{
		short result;
		TElXMLDecryptionTransform dst = this;
		object tmpRef;
		
		
		ClearData();
		result = (short) 4;
		
		if (Nodes == null)
		{
			return result;
		}
		
		
		int J = 0;
		
		// References are used only when the array is non-empty. Reference[Nodes_I] is then read
		// for each node, so the array needs at least as many entries as Nodes.
		if (Reference != null && Reference.Length > 0)
		{
			FReferenceNodes = new TElXMLDOMNode[0];
		}
		
		TElXMLDOMNodeList transformedNodeList;
		for (int Nodes_I = 0; Nodes_I <= Nodes.Length - 1; Nodes_I += 1)
		{
			
			if (Reference != null && Reference.Length > 0)
			{
				transformedNodeList = dst.Decrypt(Nodes[Nodes_I], Reference[Nodes_I]);
			}
			else
			{
				transformedNodeList = dst.Decrypt(Nodes[Nodes_I], (TElXMLDOMNode) null);
			}
			
			
			if (transformedNodeList == null)
			{
				continue;
			}
			
			if (transformedNodeList.Length == 0)
			{
				tmpRef = transformedNodeList;
				SBUtils.__Global.FreeAndNil(ref tmpRef);
				transformedNodeList = (TElXMLDOMNodeList) tmpRef;
			}
			else
			{
				// The first non-empty result becomes FTransformedNodes. Later results are cloned
				// and appended under the parent of its first node, and their own lists are freed.
				if (FTransformedNodes == null)
				{
					FTransformedNodes = transformedNodeList;
				}
				else
				{
					TElXMLDOMNode parent = FTransformedNodes[0].ParentNode;
					
					for (int I = 0; I <= transformedNodeList.Length - 1; I += 1)
					{
						parent.AppendChild(transformedNodeList[I].CloneNode(true));
					}
					
					tmpRef = transformedNodeList;
					SBUtils.__Global.FreeAndNil(ref tmpRef);
					transformedNodeList = (TElXMLDOMNodeList) tmpRef;
				}
				
				// FReferenceNodes is resized to the current result length, and the slots from J
				// onward get this input's reference. J then marks the next unfilled slot; for
				// example, J = 2 and a length of 5 fill slots 2 to 4.
				if (Reference != null && Reference.Length > 0)
				{
					tmpRef = FReferenceNodes;
					SBUtils.__Global.SetLength(ref tmpRef, FTransformedNodes.Length);
					FReferenceNodes = (TElXMLDOMNode[]) tmpRef;
					
					for (int I = J; I <= (FTransformedNodes.Length) - 1; I += 1)
					{
						FReferenceNodes[I] = Reference[Nodes_I];
					}
					
					J = FTransformedNodes.Length;
				}
				
			}
			
			
		}
		
		return result;
	}
	
	public override TElXMLTransform.MetaClass GetMetaClass()
	{
		return TElXMLDecryptionTransform.MetaClass.Instance;
	}
	
	public TElXMLDecryptionTransform() : base()
	{
	}
	
	#region MetaClass
	/// <summary>
	/// Singleton factory that reports this transform's type and creates new instances. It hides the
	/// base class's MetaClass.
	/// </summary>
	public new class MetaClass : TElXMLCustomDecryptionTransform.MetaClass
	{
		public static readonly TElXMLDecryptionTransform.MetaClass Instance;
		static MetaClass()
		{
			Instance = new TElXMLDecryptionTransform.MetaClass();
		}
		
		protected MetaClass() : base()
		{
		}
		
		public override Type ActualType()
		{
			return typeof(TElXMLDecryptionTransform);
		}

		public override object @new()
		{
			return new TElXMLDecryptionTransform();
		}

	}
	#endregion
	
	/// <summary>
	/// Searches depth-first in document order for a text node whose data equals Text exactly.
	/// Returns the first match or null. Node must not be null.
	/// </summary>
	private TElXMLDOMNode FindTextNode(TElXMLDOMNode Node, string Text)
	{
		TElXMLDOMNode Result;
		Result = null;
		

		if ((Node.NodeType == (int)System.Xml.XmlNodeType.Text) && (((TElXMLDOMText) Node).Data == Text))
		{
			Result = Node;
			return Result;
		}
		Node = Node.FirstChild;
		while ((Node != null) && (Result == null))
		{
			Result = FindTextNode(Node, Text);
			Node = Node.NextSibling;
		}
		return Result;
	}
}

/// <summary>
/// Variant of the decryption transform that yields decrypted bytes in FTransformedData instead of
/// XML nodes.
/// </summary>
public class TElXMLBinaryDecryptionTransform : TElXMLCustomDecryptionTransform
{
	/// <summary>
	/// Copies the same fields and indexed entries as the XML transform's Clone.
	/// </summary>
	protected internal override TElXMLTransform Clone()
	{
		TElXMLBinaryDecryptionTransform dst_Renamed = this;
		
		
		TElXMLTransform res = new TElXMLBinaryDecryptionTransform();
		
		res.TransformAlgorithmURI = FTransformAlgorithmURI;
		
		((TElXMLCustomDecryptionTransform) res).FKeyData = FKeyData;
		
		((TElXMLCustomDecryptionTransform) res).FOnKeyData = FOnKeyData;
		
		
		int i;
		for (i = 0; i <= FExcepts.Count - 1; i += 1)
		{
			((TElXMLCustomDecryptionTransform) res).Add(dst_Renamed[i].Clone());
		}
		
		return res;
	}
	
	/// <summary>
	/// The result starts as an empty array. On success it becomes the decryptor's DecryptedData; on
	/// failure an exception is thrown instead.
	/// </summary>
	protected internal byte[] DecryptBinary(TElXMLDOMElement EncryptedData)
	{
		byte[] result = null;
		TElXMLDecryptor decryptor;
		TElXMLKeyInfoData keyData;
		int res;
		
		SBUtils.__Global.SetLength(ref result, 0);
		decryptor = new TElXMLDecryptor((SBBaseClasses.Component) null);
		
		try
		{
			decryptor.Load(EncryptedData);
			
			if (FKeyData != null)
			{
				if (decryptor.EncryptKey)
				{
					decryptor.KeyEncryptionKeyData = FKeyData;
				}
				else
				{
					decryptor.KeyData = FKeyData;
				}
				
				res = decryptor.Decrypt(EncryptedData.OwnerDocument);
			}
			else
			{
				res = 34303;
			}
			
			
			if (FOnKeyData != null)
			{
				keyData = null;
				
				// Unlike the XML path, result code 34050 also ends the retry loop, and it counts
				// as success below alongside 0.
				while ((res != 0) && (res != 34050))
				{
					if (FOnKeyData(this, EncryptedData, decryptor, res, ref keyData) == false)
					{
						break;
					}
					
					if (keyData != null)
					{
						if (decryptor.EncryptKey)
						{
							decryptor.KeyEncryptionKeyData = keyData;
						}
						else
						{
							decryptor.KeyData = keyData;
						}
						
					}
					
					res = decryptor.Decrypt(EncryptedData.OwnerDocument);
				}
				
			}
			
			
			if ((res == 0) || (res == 34050))
			{
				result = decryptor.DecryptedData;
			}
			else
			{
				throw new EElXMLTransformError(725516, "Binary decryption transform failed. Error code: 0x{0:x}", res);
			}
			
		}
		finally
		{
			object tmpRef = decryptor;
			SBUtils.__Global.FreeAndNil(ref tmpRef);
			decryptor = (TElXMLDecryptor) tmpRef;
			
		}
		
		
		return result;
	}
	
	public override string GetDefaultTransformAlgorithmURI()
	{
		string result = "http://www.w3.org/2002/07/decrypt#Binary";
		
		return result;
	}
	
	public override bool IsTransformAlgorithmSupported(string Algorithm)
	{
		bool result = Algorithm == "http://www.w3.org/2002/07/decrypt#Binary";
		
		return result;
	}
	
	public override TElXMLTransform CreateInstance()
	{
		TElXMLTransform result = new TElXMLBinaryDecryptionTransform();
		
		return result;
	}
	
	/// <summary>
	/// Raw bytes are not accepted as input; this clears earlier output and always throws.
	/// </summary>
	public override short TransformData(byte[] Data)
	{
		
		ClearData();
		
		throw new EElXMLTransformError(725514, "Cann't apply {0} transform to binary data. ({1})", "Binary Decryption", "");
	}
	
	/// <summary>
	/// Decrypts each element-type node found under Node and appends its bytes to FTransformedData
	/// in the order found. Two elements yielding 16 and 32 bytes leave 48 bytes. Status 1 is
	/// returned even when Node is null.
	/// </summary>
	public override short TransformData(TElXMLDOMNode Node, TElXMLDOMNode Reference)
	{
		short result;
		TElXMLBinaryDecryptionTransform dst = this;
		
		
		ClearData();
		result = (short) 1;
		
		if (Node == null)
		{
			return result;
		}
		
		TElXMLNodeSet encDataElements = GetEncryptedDataElements(Node);
		
		object tmpRef;
		
		int i;
		try
		{
			for (i = 0; i <= encDataElements.Count - 1; i += 1)
			{
				if (encDataElements[i].NodeType == (int)System.Xml.XmlNodeType.Element)
				{
					FTransformedData = SBUtils.__Global.SBConcatArrays(FTransformedData, dst.DecryptBinary((TElXMLDOMElement) (encDataElements[i])));
				}
				
			}
			
		}
		finally
		{
			// The found set is freed even if a decryption throws; bytes already appended stay in
			// FTransformedData.
			tmpRef = encDataElements;
			SBUtils.__Global.FreeAndNil(ref tmpRef);
			encDataElements = (TElXMLNodeSet) tmpRef;
		}
		
		
		return result;
	}
	
	/// <summary>
	/// Works like the single-node form for each node in turn, appending to the same
	/// FTransformedData. Reference is not read.
	/// </summary>
	public override short TransformData(TElXMLDOMNodeList Nodes, TElXMLDOMNode[] Reference)
	{
		short result;
		TElXMLBinaryDecryptionTransform dst = this;
		
		
		ClearData();
		result = (short) 1;
		
		if (Nodes == null)
		{
			return result;
		}
		
		object tmpRef;
		
		int J;
		
		for (int Nodes_I = 0; Nodes_I <= Nodes.Length - 1; Nodes_I += 1)
		{
			TElXMLNodeSet encDataElements = GetEncryptedDataElements(Nodes[Nodes_I]);
			
			try
			{
				for (J = 0; J <= encDataElements.Count - 1; J += 1)
				{
					if (encDataElements[J].NodeType == (int)System.Xml.XmlNodeType.Element)
					{
						FTransformedData = SBUtils.__Global.SBConcatArrays(FTransformedData, dst.DecryptBinary((TElXMLDOMElement) (encDataElements[J])));
					}
					
				}
				
			}
			finally
			{
				tmpRef = encDataElements;
				SBUtils.__Global.FreeAndNil(ref tmpRef);
				encDataElements = (TElXMLNodeSet) tmpRef;
			}
			
			
		}
		
		return result;
	}
	
	public override TElXMLTransform.MetaClass GetMetaClass()
	{
		return TElXMLBinaryDecryptionTransform.MetaClass.Instance;
	}
	
	public TElXMLBinaryDecryptionTransform() : base()
	{
	}
	
	#region MetaClass
	public new class MetaClass : TElXMLCustomDecryptionTransform.MetaClass
	{
		public static readonly TElXMLBinaryDecryptionTransform.MetaClass Instance;
		static MetaClass()
		{
			Instance = new TElXMLBinaryDecryptionTransform.MetaClass();
		}
		
		protected MetaClass() : base()
		{
		}
		
		public override Type ActualType()
		{
			return typeof(TElXMLBinaryDecryptionTransform);
		}

		public override object @new()
		{
			return new TElXMLBinaryDecryptionTransform();
		}

	}
	#endregion
}

}
#pragma warning restore 1573, 1591
