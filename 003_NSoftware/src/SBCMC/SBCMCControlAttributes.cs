/*
 * Turns five kinds of CMC control attribute values into DER bytes and back, each class keeping its
 * decoded fields in memory. SaveToBuffer builds a temporary ASN.1 tree rooted in a SEQUENCE, fills
 * it from the fields, serializes it with the tree's own SaveToBuffer and frees the tree in a
 * finally block. LoadFromBuffer parses the bytes into a temporary root and requires exactly one
 * top-level SEQUENCE. It then checks the element types and fills the fields, throwing
 * EElCertificateRequestError with one shared message on any mismatch. Each class has a singleton
 * MetaClass that reports the concrete type and builds a fresh instance.
 */
namespace SBCMC
{
	using System;
	
	using SBASN1;
	using SBASN1Tree;
	using SBPKCS10;
	using SBConstants;
	using SBUtils;
	using SBAlgorithmIdentifier;
	using SBLists;
	
	/// <summary>
	/// Holds a list of body part IDs, encoded as a SEQUENCE of INTEGER; for example {1, 5} becomes
	/// SEQUENCE { INTEGER 1, INTEGER 5 }.
	/// </summary>
	public class TElBatchRequestsAttribute : TElControlAttribute
	{
		/// <summary>
		/// Starts as an empty array; SaveToBuffer treats null the same as empty and writes an empty
		/// SEQUENCE.
		/// </summary>
		private int[] FBodyPartList;
		
		protected override byte[] GetOID()
		{
			return SBConstants.__Global.SB_CMC_OID_BATCH_REQUESTS;
		}
		
		/// <summary>
		/// Returns the stored array itself, so changes the caller makes to its elements go straight
		/// into the attribute.
		/// </summary>
		private int[] GetBodyPartList()
		{
			int[] result = FBodyPartList;
			return result;
		}
		
		/// <summary>
		/// Stores a clone, so later changes to the caller's array do not reach the attribute.
		/// </summary>
		private void SetBodyPartList(int[] Value)
		{
			FBodyPartList = SBUtils.__Global.CloneArray(Value);
		}
		
		public TElBatchRequestsAttribute() : base()
		{
			SBUtils.__Global.SetLength( ref FBodyPartList, 0 );
		}
		
		/// <summary>
		/// Releases the list before the base class tears down the rest of the attribute.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray( ref FBodyPartList );
			base.Destroy();
		}
		
		/// <summary>
		/// Returns whatever the ASN.1 tree's SaveToBuffer returns; the tree is freed in finally
		/// even when writing throws.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool result;
			TElASN1ConstrainedTag tmpTag = default(TElASN1ConstrainedTag);
			TElASN1SimpleTag tmpSimpleTag = default(TElASN1SimpleTag);
			int I = 0;
			
			tmpTag = TElASN1ConstrainedTag.CreateInstance();
			
			try
			{
				tmpTag.TagId = (int)SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
				// The bound works out to -1 for a null or empty list, so the loop body never runs.
				for (I = 0; I <= ((FBodyPartList != null) ? ((System.Array)FBodyPartList).Length : 0) - 1; I++)
				{
					// AddField(false) adds a primitive child and returns its index, which GetField
					// turns into the tag that receives the integer.
					tmpSimpleTag = ((SBASN1Tree.TElASN1SimpleTag)(tmpTag.GetField(tmpTag.AddField(false))));
					SBASN1Tree.__Global.ASN1WriteInteger( tmpSimpleTag, FBodyPartList[I] );
				}

                // Buffer, StartIndex and Size are handed straight to the tree, so its rules for a
                // buffer that is too small apply here too.
                result = tmpTag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			}
			finally
			{
				object tmpObj = tmpTag;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				tmpTag = (TElASN1ConstrainedTag)tmpObj;
			}
			return result;
		}
		
		/// <summary>
		/// Fails with EElCertificateRequestError on bad bytes, more than one top-level element, a
		/// non-SEQUENCE value or any non-INTEGER item.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			TElASN1ConstrainedTag tmpTag = default(TElASN1ConstrainedTag);
			TElASN1ConstrainedTag tmpTag2 = default(TElASN1ConstrainedTag);
			int I = 0;
			tmpTag = TElASN1ConstrainedTag.CreateInstance();
			
			try
			{
				// A root that parses yet holds zero or two top-level elements is rejected just
				// like unparsable bytes.
				if ((!(tmpTag.LoadFromBuffer(Buffer, StartIndex, Size))) || (tmpTag.Count != 1))
				{
					throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
				}
				
				// The cast comes before the type check; CheckType below still rejects a value that
				// is constructed but not a SEQUENCE.
				tmpTag2 = ((SBASN1Tree.TElASN1ConstrainedTag)(tmpTag.GetField( 0 )));
                
				if (!tmpTag2.CheckType((int)SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true))
				{
					throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
				}
				
				// The list is resized before the items are checked, so a bad item part way through
				// leaves it resized and only partly filled.
				SBUtils.__Global.SetLength( ref FBodyPartList, tmpTag2.Count );
				for (I = 0; I <= tmpTag2.Count - 1; I++)
				{
					TElASN1SimpleTag tmpSimpleTag = ((SBASN1Tree.TElASN1SimpleTag)(tmpTag2.GetField( I )));
					if (!tmpSimpleTag.CheckType((int)SBASN1Tree.__Global.SB_ASN1_INTEGER, false))
					{
						throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
					}
					FBodyPartList[I] = SBASN1Tree.__Global.ASN1ReadInteger( tmpSimpleTag );
				}
			}
			finally
			{
				object tmpObj = tmpTag;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				tmpTag = (TElASN1ConstrainedTag)tmpObj;
			}
		}
		
		public byte[] OID
		{
			get { return GetOID(); }
		}
		
		/// <summary>
		/// Reads share the stored array, while writes store a copy.
		/// </summary>
		public int[] BodyPartList
		{
			get { return GetBodyPartList(); }
			set { SetBodyPartList(value); }
		}
		
		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElBatchRequestsAttribute.MetaClass.Instance;
		}
		
		/// <summary>
		/// The new modifier hides the base MetaClass so each attribute type gets its own singleton
		/// factory.
		/// </summary>
		public new class MetaClass : TElControlAttribute.MetaClass
		{
			public static readonly TElBatchRequestsAttribute.MetaClass Instance;
			
			protected MetaClass() : base()
			{
			}
			
			/// <summary>
			/// The static constructor creates the one shared Instance before it is first used; the
			/// protected constructor keeps any other instance from being built.
			/// </summary>
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			public override System.Type ActualType()
			{
				return typeof(TElBatchRequestsAttribute);
			}
			
			/// <summary>
			/// Returns a new, empty attribute whose fields are still at their constructor defaults.
			/// </summary>
			public override object @new()
			{
				return new TElBatchRequestsAttribute();
			}
			
		}
		
	}
	
	/// <summary>
	/// Mirrors TElBatchRequestsAttribute line for line, differing only in the OID it reports, so
	/// the two encodings are identical apart from that.
	/// </summary>
	public class TElBatchResponsesAttribute : TElControlAttribute
	{
		private int[] FBodyPartList;
		
		protected override byte[] GetOID()
		{
			return SBConstants.__Global.SB_CMC_OID_BATCH_RESPONSES;
		}
		
		private int[] GetBodyPartList()
		{
			int[] result = FBodyPartList;
			return result;
		}
		
		private void SetBodyPartList(int[] Value)
		{
			// Clones the input, just like the request variant does.
			FBodyPartList = SBUtils.__Global.CloneArray(Value);
		}
		
		public TElBatchResponsesAttribute() : base()
		{
			SBUtils.__Global.SetLength( ref FBodyPartList, 0 );
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray( ref FBodyPartList );
			base.Destroy();
		}
		
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool result;
			TElASN1ConstrainedTag tmpTag = default(TElASN1ConstrainedTag);
			TElASN1SimpleTag tmpSimpleTag = default(TElASN1SimpleTag);
			int I = 0;
			
			tmpTag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				tmpTag.TagId = (int)SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
				for (I = 0; I <= ((FBodyPartList != null) ? ((System.Array)FBodyPartList).Length : 0) - 1; I++)
				{
					tmpSimpleTag = ((SBASN1Tree.TElASN1SimpleTag)(tmpTag.GetField(tmpTag.AddField(false))));
					SBASN1Tree.__Global.ASN1WriteInteger( tmpSimpleTag, FBodyPartList[I] );
				}

                result = tmpTag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			}
			finally
			{
				object tmpObj = tmpTag;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				tmpTag = (TElASN1ConstrainedTag)tmpObj;
			}
			return result;
		}
		
		/// <summary>
		/// Uses the same checks and order as the request variant, including resizing the list
		/// before the items are validated.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			TElASN1ConstrainedTag tmpTag = default(TElASN1ConstrainedTag);
			TElASN1ConstrainedTag tmpTag2 = default(TElASN1ConstrainedTag);
			int I = 0;
			
			tmpTag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if ((!(tmpTag.LoadFromBuffer(Buffer, StartIndex, Size))) || (tmpTag.Count != 1))
				{
					throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
				}
				
				tmpTag2 = ((SBASN1Tree.TElASN1ConstrainedTag)(tmpTag.GetField( 0 )));
                
                if (!tmpTag2.CheckType((int)SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true))
				{
					throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
				}
				
				SBUtils.__Global.SetLength( ref FBodyPartList, tmpTag2.Count );
				for (I = 0; I <= tmpTag2.Count - 1; I++)
				{
					TElASN1SimpleTag tmpSimpleTag = ((SBASN1Tree.TElASN1SimpleTag)(tmpTag2.GetField( I )));
					if (!tmpSimpleTag.CheckType((int)SBASN1Tree.__Global.SB_ASN1_INTEGER, false))
					{
						throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
					}
					FBodyPartList[I] = SBASN1Tree.__Global.ASN1ReadInteger( tmpSimpleTag );
				}
			}
			finally
			{
				object tmpObj = tmpTag;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				tmpTag = (TElASN1ConstrainedTag)tmpObj;
			}
		}
		
		public byte[] OID
		{
			get { return GetOID(); }
		}
		
		public int[] BodyPartList
		{
			get { return GetBodyPartList(); }
			set { SetBodyPartList(value); }
		}
		
		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElBatchResponsesAttribute.MetaClass.Instance;
		}
		
		new public class MetaClass : TElControlAttribute.MetaClass
		{
			public static readonly TElBatchResponsesAttribute.MetaClass Instance;
			
			protected MetaClass() : base()
			{
			}
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			public override System.Type ActualType()
			{
				return typeof(TElBatchResponsesAttribute);
			}
			
			public override object @new()
			{
				return new TElBatchResponsesAttribute();
			}
		}
	}
	
	/// <summary>
	/// Encodes SEQUENCE { hash AlgorithmIdentifier, SEQUENCE OF OCTET STRING hashes, publication
	/// info }, with the last element produced by TElPKIPublicationInfo.
	/// </summary>
	public class TElPublicationInformationAttribute : TElControlAttribute
	{
		/// <summary>
		/// Starts as null and must be set before SaveToBuffer, which calls SaveToTag on it without
		/// checking for null.
		/// </summary>
		private TElAlgorithmIdentifier FHashAlgorithm;
		/// <summary>
		/// Each entry is the raw hash bytes. The array is stored by reference, with no clone,
		/// unlike the integer lists in the other classes.
		/// </summary>
		private byte[][] FCertHashes;
		/// <summary>
		/// Created in the constructor and only exposed through a getter, so callers fill in the
		/// existing object instead of replacing it.
		/// </summary>
		private TElPKIPublicationInfo FPubInfo;
		
		protected override byte[] GetOID()
		{
			return SBConstants.__Global.SB_CMC_OID_PUBLISH_CERT;
		}
		
		private TElAlgorithmIdentifier GetHashAlgorithm()
		{
			TElAlgorithmIdentifier result = FHashAlgorithm;
			return result;
		}
		
		private void SetHashAlgorithm(TElAlgorithmIdentifier Value)
		{
			FHashAlgorithm = Value;
		}
		
		private byte[][] GetCertHashes()
		{
			byte[][] result = FCertHashes;
			return result;
		}
		
		private void SetCertHashes(byte[][] Value)
		{
			FCertHashes = Value;
		}
		
		private TElPKIPublicationInfo GetPubInfo()
		{
			TElPKIPublicationInfo result = FPubInfo;
			return result;
		}
		
		public TElPublicationInformationAttribute() : base()
		{
			FHashAlgorithm = null;
			SBUtils.__Global.SetLength( ref FCertHashes, 0 );
			FPubInfo = new SBCMC.TElPKIPublicationInfo();
		}
		
		/// <summary>
		/// FPubInfo is always freed, but the hash algorithm only when one was set or loaded.
		/// </summary>
		public override void Destroy()
		{
			object tmpObj;
			if (FHashAlgorithm != null)
			{
				tmpObj = FHashAlgorithm;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				FHashAlgorithm = (TElAlgorithmIdentifier)tmpObj;
			}
			tmpObj = FPubInfo;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
			FPubInfo = (TElPKIPublicationInfo)tmpObj;
			base.Destroy();
		}
		
		/// <summary>
		/// Writes its three children in a fixed order, and LoadFromBuffer reads them back by
		/// position 0, 1 and 2.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool result;
			TElASN1ConstrainedTag tmpTag = default(TElASN1ConstrainedTag);
			TElASN1ConstrainedTag tmpTag2 = default(TElASN1ConstrainedTag);
			TElASN1SimpleTag tmpSimpleTag = default(TElASN1SimpleTag);
			int I = 0;
			
			tmpTag = TElASN1ConstrainedTag.CreateInstance();
			
			try
            {
				tmpTag.TagId = (int)SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
                
				// AddField(true) adds a constructed child, which the algorithm identifier fills
				// with its own encoding.
				tmpTag2 = ((SBASN1Tree.TElASN1ConstrainedTag)(tmpTag.GetField(tmpTag.AddField(true))));
				FHashAlgorithm.SaveToTag(tmpTag2);

				tmpTag2 = ((SBASN1Tree.TElASN1ConstrainedTag)(tmpTag.GetField(tmpTag.AddField(true))));
				tmpTag2.TagId = (int)SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
                
				// An empty or null hash array still writes an empty SEQUENCE, so the three-child
				// layout that LoadFromBuffer needs is kept.
				for (I = 0; I <= ((FCertHashes != null) ? ((System.Array)FCertHashes).Length : 0) - 1; I++)
				{
					tmpSimpleTag = ((SBASN1Tree.TElASN1SimpleTag)(tmpTag2.GetField(tmpTag2.AddField(false))));
					// WriteOctetString already produces the full OCTET STRING with its header, so
					// the tag's own header is turned off to avoid wrapping it twice.
					tmpSimpleTag.WriteHeader = false;
					tmpSimpleTag.Content = SBASN1.__Global.WriteOctetString( FCertHashes[I] );
				}

				// The publication info fills the third constructed child itself.
				tmpTag2 = ((SBASN1Tree.TElASN1ConstrainedTag)(tmpTag.GetField(tmpTag.AddField(true))));
				FPubInfo.SaveToTag(tmpTag2);

                result = tmpTag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			}
			finally
			{
				object tmpObj = tmpTag;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				tmpTag = (TElASN1ConstrainedTag)tmpObj;
			}
			return result;
		}
		
		/// <summary>
		/// Needs exactly three children, with the first two being SEQUENCEs; the third is not
		/// type-checked here and is handed as-is to the publication info loader.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			TElASN1ConstrainedTag tmpTag = default(TElASN1ConstrainedTag);
			TElASN1ConstrainedTag tmpSeqTag = default(TElASN1ConstrainedTag);
			TElASN1ConstrainedTag tmpTag2 = default(TElASN1ConstrainedTag);
			TElASN1SimpleTag tmpSimpleTag = default(TElASN1SimpleTag);
			int I = 0;
			
			tmpTag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if ((!(tmpTag.LoadFromBuffer(Buffer, StartIndex, Size))) || (tmpTag.Count != 1))
				{
					throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
				}
				
				tmpSeqTag = ((SBASN1Tree.TElASN1ConstrainedTag)(tmpTag.GetField( 0 )));
                
                if ((!tmpSeqTag.CheckType((int)SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true)) || (tmpSeqTag.Count != 3) || 
                    (!tmpSeqTag.GetField( 0 ).CheckType((int)SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true)) || 
                    (!tmpSeqTag.GetField( 1 ).CheckType((int)SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true)))
				{
					throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
				}
				// Replaces the HashAlgorithm reference with a new object built from the tag, so an
				// object the caller set earlier is no longer held.
				FHashAlgorithm = TElAlgorithmIdentifier.CreateFromTag(((SBASN1Tree.TElASN1ConstrainedTag)(tmpSeqTag.GetField( 0 ))));
				
				tmpTag2 = ((SBASN1Tree.TElASN1ConstrainedTag)(tmpSeqTag.GetField( 1 )));
				// The hashes array is resized before the items are checked, so a non-OCTET STRING
				// item leaves it partly filled.
				SBUtils.__Global.SetLength( ref FCertHashes, tmpTag2.Count );
				for (I = 0; I <= tmpTag2.Count - 1; I++)
				{
					tmpSimpleTag = ((SBASN1Tree.TElASN1SimpleTag)(tmpTag2.GetField( I )));
					if (!tmpSimpleTag.CheckType((int)SBASN1Tree.__Global.SB_ASN1_OCTETSTRING, false))
					{
						throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
					}
					// Content holds the OCTET STRING payload, which is read back as the hash
					// bytes.
					FCertHashes[I] = tmpSimpleTag.Content;
				}
				// The existing FPubInfo object is loaded in place, so a reference taken earlier
				// from the PubInfo getter still points to the live data.
				tmpTag2 = ((SBASN1Tree.TElASN1ConstrainedTag)(tmpSeqTag.GetField( 2 )));
				FPubInfo.LoadFromTag(tmpTag2);
			}
			finally
			{
				object tmpObj = tmpTag;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				tmpTag = (TElASN1ConstrainedTag)tmpObj;
			}
		}
		
		public byte[] OID
		{
			get { return GetOID(); }
		}
		
		public TElAlgorithmIdentifier HashAlgorithm
		{
			get { return GetHashAlgorithm(); }
			set { SetHashAlgorithm(value); }
		}
		
		public byte[][] CertHashes
		{
			get { return GetCertHashes(); }
			set { SetCertHashes(value); }
		}
		
		public TElPKIPublicationInfo PubInfo
		{
			get { return GetPubInfo(); }
		}
		
		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElPublicationInformationAttribute.MetaClass.Instance;
		}
		
		new public class MetaClass : TElControlAttribute.MetaClass
		{
			public static readonly TElPublicationInformationAttribute.MetaClass Instance;
			
			protected MetaClass() : base()
			{
			}
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			public override System.Type ActualType()
			{
				return typeof(TElPublicationInformationAttribute);
			}
			
			public override object @new()
			{
				return new TElPublicationInformationAttribute();
			}
			
		}
	}
	
	// Indicates that a client is requesting a server to find and modify an
	//   existing certification request.
	public class TElModCertificationRequestAttribute : TElControlAttribute
	{
		/// <summary>
		/// Written as the first child. LoadFromBuffer swaps in a new object, so a reference taken
		/// earlier from the getter no longer reflects the attribute.
		/// </summary>
		private TElBodyPartPath FPKIDataReference;
		/// <summary>
		/// Stored as a clone through the setter and encoded as a SEQUENCE of INTEGER.
		/// </summary>
		private int[] FCertReferences;
		/// <summary>
		/// Defaults to true, so an attribute that is never changed writes BOOLEAN TRUE.
		/// </summary>
		private bool FReplace;
		/// <summary>
		/// Written as the fourth child; like FPKIDataReference, it is replaced by a new object on
		/// every load.
		/// </summary>
		private TElCertTemplate FCertTemplate;
		
		protected override byte[] GetOID()
		{
			return SBConstants.__Global.SB_CMC_OID_MOD_CERT_TEMPLATE;
		}
		
		private TElBodyPartPath GetPKIDataReference()
		{
			TElBodyPartPath result = FPKIDataReference;
			return result;
		}
		
		private int[] GetCertReferences()
		{
			int[] result = FCertReferences;
			return result;
		}
		
		private void SetCertReferences(int[] Value)
		{
			FCertReferences = SBUtils.__Global.CloneArray(Value);
		}
		
		private bool GetReplace()
		{
			bool result = FReplace;
			return result;
		}
		
		private void SetReplace(bool Value)
		{
			FReplace = Value;
		}
		
		private TElCertTemplate GetCertTemplate()
		{
			TElCertTemplate result = FCertTemplate;
			return result;
		}
		
		/// <summary>
		/// The constructor makes the body path and template, so SaveToBuffer can run on a new
		/// instance without any setup.
		/// </summary>
		public TElModCertificationRequestAttribute() : base()
		{
			FPKIDataReference = new SBCMC.TElBodyPartPath();
			SBUtils.__Global.SetLength( ref FCertReferences, 0 );
			FReplace = true;
			FCertTemplate = new SBCMC.TElCertTemplate();
		}
		
		public override void Destroy()
		{
			object tmpObj = FPKIDataReference;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
			FPKIDataReference = (TElBodyPartPath)tmpObj;
			tmpObj = FCertTemplate;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
			FCertTemplate = (TElCertTemplate)tmpObj;
			base.Destroy();
		}
		
		/// <summary>
		/// Writes SEQUENCE { body part path, SEQUENCE OF INTEGER, BOOLEAN, cert template } in
		/// exactly the order LoadFromBuffer checks.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool result;
			TElASN1ConstrainedTag tmpTag = default(TElASN1ConstrainedTag);
			TElASN1ConstrainedTag tmpTag2 = default(TElASN1ConstrainedTag);
			TElASN1SimpleTag tmpSimpleTag = default(TElASN1SimpleTag);
			int I = 0;
			
			tmpTag = TElASN1ConstrainedTag.CreateInstance();
			
			try
			{
				tmpTag.TagId = (int)SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
                
				tmpTag2 = ((SBASN1Tree.TElASN1ConstrainedTag)(tmpTag.GetField(tmpTag.AddField(true))));
				// The path writes into a constructed child, passed through its custom-tag base
				// type.
				FPKIDataReference.SaveToTag( (SBASN1Tree.TElASN1CustomTag)tmpTag2 );

				tmpTag2 = ((SBASN1Tree.TElASN1ConstrainedTag)(tmpTag.GetField(tmpTag.AddField(true))));
				tmpTag2.TagId = (int)SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
                
				for (I = 0; I <= ((FCertReferences != null) ? ((System.Array)FCertReferences).Length : 0) - 1; I++)
				{
					tmpSimpleTag = ((SBASN1Tree.TElASN1SimpleTag)(tmpTag2.GetField(tmpTag2.AddField(false))));
					SBASN1Tree.__Global.ASN1WriteInteger( tmpSimpleTag, FCertReferences[I] );
				}

				// The Replace flag is a primitive child placed between the reference list and the
				// template.
				tmpSimpleTag = ((SBASN1Tree.TElASN1SimpleTag)(tmpTag.GetField(tmpTag.AddField(false))));
				SBASN1Tree.__Global.ASN1WriteBoolean( tmpSimpleTag, FReplace );

				tmpTag2 = ((SBASN1Tree.TElASN1ConstrainedTag)(tmpTag.GetField(tmpTag.AddField(true))));
				FCertTemplate.SaveToTag(tmpTag2);

                result = tmpTag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			}
			finally
			{
				object tmpObj = tmpTag;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				tmpTag = (TElASN1ConstrainedTag)tmpObj;
			}
			return result;
		}
		
		/// <summary>
		/// Requires exactly four children typed SEQUENCE, SEQUENCE, BOOLEAN, SEQUENCE. All of them
		/// are checked before any field changes, so a wrong layout leaves the object as it was.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			TElASN1ConstrainedTag tmpTag = default(TElASN1ConstrainedTag);
			TElASN1ConstrainedTag tmpSeqTag = default(TElASN1ConstrainedTag);
			TElASN1ConstrainedTag tmpTag2 = default(TElASN1ConstrainedTag);
			TElASN1SimpleTag tmpSimpleTag = default(TElASN1SimpleTag);
			int I = 0;
			
			tmpTag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if ((!(tmpTag.LoadFromBuffer(Buffer, StartIndex, Size))) || (tmpTag.Count != 1))
				{
					throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
				}
				
				tmpSeqTag = ((SBASN1Tree.TElASN1ConstrainedTag)(tmpTag.GetField( 0 )));
                
                if ((!tmpSeqTag.CheckType((int)SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true)) || (tmpSeqTag.Count != 4) || 
                    (!tmpSeqTag.GetField( 0 ).CheckType((int)SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true)) || 
                    (!tmpSeqTag.GetField( 1 ).CheckType((int)SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true)) || 
                    (!tmpSeqTag.GetField( 2 ).CheckType((int)SBASN1Tree.__Global.SB_ASN1_BOOLEAN, false)) || 
                    (!tmpSeqTag.GetField( 3 ).CheckType((int)SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true)))
				{
					throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
				}
				// Creates a new path rather than loading into the one the constructor made.
				FPKIDataReference = new SBCMC.TElBodyPartPath();
				FPKIDataReference.LoadFromTag(tmpSeqTag.GetField( 0 ));
				
				tmpTag2 = ((SBASN1Tree.TElASN1ConstrainedTag)(tmpSeqTag.GetField( 1 )));
				// Unlike the layout check, the INTEGER check runs per item after the resize, so a
				// bad item leaves the list partly overwritten.
				SBUtils.__Global.SetLength( ref FCertReferences, tmpTag2.Count );
				for (I = 0; I <= tmpTag2.Count - 1; I++)
				{
					tmpSimpleTag = ((SBASN1Tree.TElASN1SimpleTag)(tmpTag2.GetField( I )));
					if (!tmpSimpleTag.CheckType((int)SBASN1Tree.__Global.SB_ASN1_INTEGER, false))
					{
						throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
					}
					FCertReferences[I] = SBASN1Tree.__Global.ASN1ReadInteger( tmpSimpleTag );
				}
				
				// Position 2 is already known to be BOOLEAN from the layout check, so the cast and
				// read need no further test.
				tmpSimpleTag = ((SBASN1Tree.TElASN1SimpleTag)(tmpSeqTag.GetField( 2 )));
				FReplace = SBASN1Tree.__Global.ASN1ReadBoolean( tmpSimpleTag );
				tmpTag2 = ((SBASN1Tree.TElASN1ConstrainedTag)(tmpSeqTag.GetField( 3 )));
				// Assigns a new template before loading it, so the reference from the CertTemplate
				// getter changes on each load.
				FCertTemplate = new SBCMC.TElCertTemplate();
				FCertTemplate.LoadFromTag(tmpTag2);
			}
			finally
			{
				object tmpObj = tmpTag;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				tmpTag = (TElASN1ConstrainedTag)tmpObj;
			}
		}

		public byte[] OID
		{
			get { return GetOID(); }
		}
		
		/// <summary>
		/// Read-only property; callers change the path through the returned object.
		/// </summary>
		public TElBodyPartPath PKIDataReference
		{
			get { return GetPKIDataReference(); }
		}
		
		public int[] CertReferences
		{
			get { return GetCertReferences(); }
			set { SetCertReferences(value); }
		}
		
		public bool Replace
		{
			get { return GetReplace(); }
			set { SetReplace(value); }
		}
		
		public TElCertTemplate CertTemplate
		{
			get { return GetCertTemplate(); }
		}
		
		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElModCertificationRequestAttribute.MetaClass.Instance;
		}
		
		new public class MetaClass : TElControlAttribute.MetaClass
		{
			public static readonly TElModCertificationRequestAttribute.MetaClass Instance;
			
			protected MetaClass() : base()
			{
			}
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			public override System.Type ActualType()
			{
				return typeof(TElModCertificationRequestAttribute);
			}
			
			public override object @new()
			{
				return new TElModCertificationRequestAttribute();
			}
			
		}
	}
	
	/// <summary>
	/// Lists body part references, each a plain ID or a path, encoded as SEQUENCE { SEQUENCE {
	/// items } }; for example [ID 3, path] becomes SEQUENCE { SEQUENCE { INTEGER 3, SEQUENCE {...}
	/// } }.
	/// </summary>
	public class TElControlProcessedAttribute : TElControlAttribute
	{
		/// <summary>
		/// Holds whatever references were added or loaded, in order; the encoding needs at least
		/// one.
		/// </summary>
		private SBLists.ArrayList FBodyList;
		
		protected override byte[] GetOID()
		{
			return SBConstants.__Global.SB_CMC_OID_CONTROL_PROCESSED;
		}
		
		/// <summary>
		/// Checks the range itself before indexing. The `as` cast gives null for an entry that is
		/// not a TElBodyPartReference.
		/// </summary>
		private TElBodyPartReference GetBodyList(int Index)
		{
			if (Index < 0 || Index >= FBodyList.Count)
				throw new System.ArgumentOutOfRangeException("Index out of range");
			TElBodyPartReference result = FBodyList[Index] as TElBodyPartReference;
			return result;
		}
		
		private int GetBodyListCount()
		{
			int result = FBodyList.Count;
			return result;
		}
		
		public TElControlProcessedAttribute() : base()
		{
			FBodyList = new SBLists.ArrayList();
		}
		
		public override void Destroy()
		{
			object tmpObj = FBodyList;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
			FBodyList = (SBLists.ArrayList)tmpObj;
			base.Destroy();
		}

		/// <summary>
		/// Stores the given object itself, not a copy, and returns its index in the list.
		/// </summary>
		public int AddBodyPartReference(TElBodyPartReference Ref)
		{
			int result = FBodyList.Add(Ref);
			return result;
		}

		/// <summary>
		/// Later entries move down one index, so indexes held earlier may become stale.
		/// </summary>
		public void RemoveBodyPartReferece(int Idx)
		{
			if (Idx < 0 || Idx >= FBodyList.Count)
				throw new System.ArgumentOutOfRangeException("Index out of range");
			FBodyList.RemoveAt(Idx);
		}
		
		/// <summary>
		/// Throws before building anything when the list is empty, which matches the rule
		/// LoadFromBuffer enforces.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool result;
			
			TElASN1ConstrainedTag tmpTag = default(TElASN1ConstrainedTag), tmpTag2 = default(TElASN1ConstrainedTag), tmpTag3 = default(TElASN1ConstrainedTag);
			TElASN1SimpleTag tmpSimpleTag = default(TElASN1SimpleTag);
			
			int I = 0;
			object obj = null;

			bool bIsID, bIsPath;

			if (FBodyList.Count < 1)
				throw new SBPKCS10.EElCertificateRequestError( "BodyList property should contain at least one value" );
			
			tmpTag = TElASN1ConstrainedTag.CreateInstance();
			
			try
			{
				tmpTag.TagId = (int)SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
				// The items go into an inner SEQUENCE that is the single child of the root.
				tmpTag2 = ((SBASN1Tree.TElASN1ConstrainedTag)(tmpTag.GetField(tmpTag.AddField(true))));
				tmpTag2.TagId = (int)SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
				
				for (I = 0; I <=  FBodyList.Count - 1; I++)
				{
					obj = FBodyList[I];

                    bIsID = obj is TElBodyPartID;
                    // The ID test runs first. An entry that is neither type writes nothing, so the
                    // output can hold fewer items than BodyListCount.
                    bIsPath = obj is TElBodyPartPath;
                    
					if (bIsID)
					{
						tmpSimpleTag = ((SBASN1Tree.TElASN1SimpleTag)(tmpTag2.GetField(tmpTag2.AddField(false))));
						((TElBodyPartID)obj).SaveToTag(tmpSimpleTag);
					}
                    else 
                        if (bIsPath)
                        {
                            // A path is constructed, so it takes a constructed child; an ID fits
                            // in a primitive one.
                            tmpTag3 = ((SBASN1Tree.TElASN1ConstrainedTag)(tmpTag2.GetField(tmpTag2.AddField(true))));
                            ((TElBodyPartPath)obj).SaveToTag(tmpTag3);
                        }
				}

                result = tmpTag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			}
			finally
			{
				object tmpObj = tmpTag;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				tmpTag = (TElASN1ConstrainedTag)tmpObj;
			}
			return result;
		}
		
		/// <summary>
		/// Only the first child of the top-level SEQUENCE is read, and it must be a non-empty
		/// SEQUENCE; any further children are ignored.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			TElASN1ConstrainedTag tmpTag = null;
			TElASN1ConstrainedTag tmpTag2 = null, tmpTag3 = null;
			TElASN1SimpleTag tmpSimpleTag = null;
			int I = 0;
			Object Obj = null;
			
			tmpTag = TElASN1ConstrainedTag.CreateInstance();
			
			try
			{
				if ((!(tmpTag.LoadFromBuffer(Buffer, StartIndex, Size))) || (tmpTag.Count != 1))
				{
					throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
				}
				
				tmpTag2 = ((SBASN1Tree.TElASN1ConstrainedTag)(tmpTag.GetField( 0 )));

                // Both checks run before the list is cleared, so a wrong layout leaves the current
                // contents in place.
                if ((!tmpTag2.CheckType((int)SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true)) || (!tmpTag2.GetField( 0 ).CheckType((int)SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true)))
				{
					throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
				}
				
				// An empty inner SEQUENCE is rejected, which matches the save side's need for at
				// least one entry.
				tmpTag3 = ((SBASN1Tree.TElASN1ConstrainedTag)(tmpTag2.GetField( 0 )));
				
                // There must be at least one body list
				if (tmpTag3.Count == 0)
				{
					throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
				}
				//clear
				FBodyList.Clear();
				
				//parse BodyList
				for (I = 0; I <= tmpTag3.Count - 1; I++)
				{
					// Each item's type decides what it becomes: INTEGER gives a TElBodyPartID and
					// SEQUENCE gives a TElBodyPartPath.
					if (tmpTag3.GetField( I ).CheckType((int)SBASN1Tree.__Global.SB_ASN1_INTEGER, false))
					{
						tmpSimpleTag = ((SBASN1Tree.TElASN1SimpleTag)(tmpTag3.GetField( I )));
						Obj = new SBCMC.TElBodyPartID();
						((TElBodyPartID)Obj).LoadFromTag(tmpSimpleTag);
						FBodyList.Add(Obj);
					}
					else
                        if (tmpTag3.GetField( I ).CheckType((int)SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true))
                        {
                            // A fresh path object is built for each constructed item and loaded
                            // from it.
                            Obj = new SBCMC.TElBodyPartPath();
                            ((TElBodyPartPath)Obj).LoadFromTag(((SBASN1Tree.TElASN1CustomTag)(tmpTag3.GetField( I ))));
                            FBodyList.Add(Obj);
                        }
						else
						{
							// Any other type stops parsing. Items already added stay in the list
							// because it was cleared earlier.
							throw new SBPKCS10.EElCertificateRequestError( "Control attribute values is corrupted" );
						}
				}
			}
			finally
			{
				object tmpObj = tmpTag;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				tmpTag = (TElASN1ConstrainedTag)tmpObj;
			}
		}
		
		public byte[] OID
		{
			get { return GetOID(); }
		}

		/// <summary>
		/// Exposed as an indexer named BodyList, which reads through GetBodyList and its range
		/// check.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("BodyList")]
		public TElBodyPartReference this[int Index]
		{
			get { return GetBodyList(Index); }
		}
		
		public int BodyListCount
		{
			get { return GetBodyListCount(); }
		}
		
		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElControlProcessedAttribute.MetaClass.Instance;
		}
		
		/// <summary>
		/// Gives this attribute type its own singleton factory, as the other attribute classes do.
		/// </summary>
		new public class MetaClass : TElControlAttribute.MetaClass
		{
			public static readonly TElControlProcessedAttribute.MetaClass Instance;
			
			protected MetaClass() : base()
			{
			}
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			public override System.Type ActualType()
			{
				return typeof(TElControlProcessedAttribute);
			}
			
			public override object @new()
			{
				return new TElControlProcessedAttribute();
			}
			
		}
		
	}
}
