/*
 * Defines several control attributes that each turn one value into ASN.1 bytes and parse it back,
 * over the TElControlAttribute base. Each class returns a fixed OID from SBConstants and keeps a
 * singleton MetaClass, so code that holds only a TElControlAttribute.MetaClass can learn the
 * concrete type and create an instance. In the byte-array classes, SaveToBuffer treats Size as the
 * capacity past StartIndex. If the encoding does not fit, they write nothing, set Size to the
 * needed length and return false, so the caller can grow the buffer and call again. LoadFromBuffer
 * rejects any input of the wrong shape by throwing EElCertificateRequestError. Byte-array setters
 * store a clone of their argument, while LoadFromBuffer stores the parsed array directly.
 */
using System;
using SBUtils;
using SBConstants;
using SBASN1;
using SBASN1Tree;
using SBPKCS10;
using SBX509Ext;

namespace SBCMC
{
	/// <summary>
	/// Holds raw bytes that are encoded as an ASN.1 UTF8String. The bytes go to WriteUTF8String as
	/// they are, and no text conversion happens in this class.
	/// </summary>
	public class TElIdentificationAttribute : TElControlAttribute 
	{
		/// <summary>
		/// Starts as an empty array. The Content setter replaces it with a clone, and
		/// LoadFromBuffer replaces it with the parsed value.
		/// </summary>
		private byte[] FContent;
		
		protected override byte[] GetOID() 
		{
			return (byte[])SBConstants.__Global.SB_CMC_OID_IDENTIFICATION;
		}
		
		private byte[] GetContent() 
		{
			return FContent;
		}
		
		private void SetContent(byte[] Value) 
		{
			// Cloning keeps later changes to the caller's array from altering this attribute.
			FContent = (byte[])SBUtils.__Global.CloneArray(Value);
		}
		
		public TElIdentificationAttribute() 
		{
			FContent = SBUtils.__Global.EmptyArray();
		}
		
		public override void Destroy() 
		{
			base.Destroy();
		}
		
		/// <summary>
		/// The encoding is built first, and then its length is compared only with Size, never with
		/// Buffer's real length. The caller must therefore pass a Size that Buffer can hold past
		/// StartIndex. For example, a 7-byte encoding with Size 5 sets Size to 7 and returns false.
		/// With Size 10, the 7 bytes are copied at StartIndex and Size becomes 7.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size) 
		{
			byte[] lBuffer = SBASN1.__Global.WriteUTF8String(FContent);
			// A null encoding counts as length 0, so it always fits and nothing is copied.
			if (((lBuffer == null) ? 0 : ((System.Array)lBuffer).Length) > Size)
			{
				Size = (int)((lBuffer == null) ? 0 : ((System.Array)lBuffer).Length);
				// There is no try/finally in this method, so each return path releases lBuffer
				// itself.
				SBUtils.__Global.ReleaseArray(ref lBuffer);
				return false;
			}
			// On success, Size is narrowed from capacity to the number of bytes actually written.
			Size = (int)((lBuffer == null) ? 0 : ((System.Array)lBuffer).Length);
			
			// Data is copied to Buffer starting at StartIndex.
			SBUtils.__Global.SBMove(lBuffer, 0, Buffer, StartIndex, Size);
			SBUtils.__Global.ReleaseArray(ref lBuffer);
			
			return true;
		}
		
		/// <summary>
		/// Copies Size bytes from StartIndex and reads a single simple ASN.1 value with its tag.
		/// Only a UTF8String with non-empty content is accepted, so an empty string is rejected as
		/// corrupt.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size) 
        {
            int lTagId = 0;
            byte[] lValue = SBASN1Tree.__Global.ASN1ReadSimpleValue(SBStrUtils.__Global.SBCopy(Buffer, StartIndex, Size), ref lTagId);

            if (lValue == null || ((System.Array)lValue).Length == 0 || lTagId != SBASN1Tree.__Global.SB_ASN1_UTF8STRING)
                throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");

            // The parsed array is kept as returned, without the clone that the setter makes.
            FContent = lValue;
        }

		public byte[] OID 
		{
			get
			{
				return GetOID();
			}
		}
		
		public byte[] Content 
		{
			get
			{
				return GetContent();
			}
			set
			{
				SetContent(value);
			}
		}
		
		/// <summary>
		/// Returns the shared singleton, so every instance of this class reports the same MetaClass
		/// object.
		/// </summary>
		public override TElControlAttribute.MetaClass GetMetaClass() 
		{
			return MetaClass.Instance;
		}

		public new class MetaClass : TElControlAttribute.MetaClass 
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected MetaClass() 
			{
			}

			public override System.Type ActualType() 
			{
				return typeof(TElIdentificationAttribute);
			}

			public override object @new() 
			{
				return new TElIdentificationAttribute();
			}
		}
	} // class TElIdentificationAttribute
} // namespace SBCMC

namespace SBCMC
{
	/// <summary>
	/// Same save and load contract as the identification attribute, but the value is an ASN.1 OCTET
	/// STRING.
	/// </summary>
	public class TElIdentityProofAttribute : TElControlAttribute 
	{
		private byte[] FIdentifyProof;
		
		protected override byte[] GetOID() 
		{
			return (byte[])SBConstants.__Global.SB_CMC_OID_IDENTITY_PROOF;
		}
		
		private byte[] GetIdentifyProof() 
		{
			return FIdentifyProof;
		}
		
		private void SetIdentityProof(byte[] Value) 
		{
			FIdentifyProof = (byte[])SBUtils.__Global.CloneArray(Value);
		}
		
		public TElIdentityProofAttribute() 
		{
            FIdentifyProof = SBUtils.__Global.EmptyArray();
		}
		
		/// <summary>
		/// Releases the stored proof before the base teardown runs.
		/// </summary>
		public override void Destroy() 
		{
			SBUtils.__Global.ReleaseArray(ref FIdentifyProof);
			base.Destroy();
		}
		
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size) 
		{
			byte[] lBuffer = SBASN1.__Global.WriteOctetString(FIdentifyProof);
			// The finally block releases lBuffer on both return paths, and also when SBMove
			// throws.
			try 
			{
				if (((lBuffer == null) ? 0 : ((System.Array)lBuffer).Length) > Size)
				{
					Size = (int)((lBuffer == null) ? 0 : ((System.Array)lBuffer).Length);
					return false;
				}
				Size = (int)((lBuffer == null) ? 0 : ((System.Array)lBuffer).Length);
				
				// The copy starts at StartIndex of Buffer.
				SBUtils.__Global.SBMove(lBuffer, 0, Buffer, StartIndex, Size);
				return true;
			}
			finally 
			{
				SBUtils.__Global.ReleaseArray(ref lBuffer);
			}
		}
		
		/// <summary>
		/// Requires a single non-empty OCTET STRING. Any other tag, or empty content, throws.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size) 
        {
            int lTagId = 0;
            byte[] lValue = SBASN1Tree.__Global.ASN1ReadSimpleValue(SBStrUtils.__Global.SBCopy(Buffer, StartIndex, Size), ref lTagId);

            if (lValue == null || ((System.Array)lValue).Length == 0 || lTagId != SBASN1Tree.__Global.SB_ASN1_OCTETSTRING)
                throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");

            FIdentifyProof = lValue;
        }

		public byte[] OID 
		{
			get
			{
				return GetOID();
			}
		}
		
		public byte[] IdentifyProof 
		{
			get
			{
				return GetIdentifyProof();
			}
			set
			{
				SetIdentityProof(value);
			}
		}
		
		public override TElControlAttribute.MetaClass GetMetaClass() 
		{
			return MetaClass.Instance;
		}

		public new class MetaClass : TElControlAttribute.MetaClass 
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected MetaClass() 
			{
			}

			public override System.Type ActualType() 
			{
				return typeof(TElIdentityProofAttribute);
			}

			public override object @new() 
			{
				return new TElIdentityProofAttribute();
			}
		}
	} // class TElIdentityProofAttribute
} // namespace SBCMC

namespace SBCMC
{
	/// <summary>
	/// Holds arbitrary bytes as an OCTET STRING, with the same size-probe save and strict load as
	/// the identity proof attribute.
	/// </summary>
	public class TElDataReturnAttribute : TElControlAttribute 
	{
		private byte[] FDataReturn;
		
		protected override byte[] GetOID() 
		{
			return (byte[])SBConstants.__Global.SB_CMC_OID_DATA_RETURN;
		}
		
		private byte[] GetDataReturn() 
		{
			return FDataReturn;
		}
		
		private void SetDataReturn(byte[] Value) 
		{
			FDataReturn = (byte[])SBUtils.__Global.CloneArray(Value);
		}
		
		public TElDataReturnAttribute() 
		{
			FDataReturn = SBUtils.__Global.EmptyArray();
		}
		
		public override void Destroy() 
		{
			// Releases the stored data before the base teardown.
			SBUtils.__Global.ReleaseArray(ref FDataReturn);
			base.Destroy();
		}
		
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size) 
		{
			byte[] lBuffer = SBASN1.__Global.WriteOctetString(FDataReturn);
			try 
			{
				if (((lBuffer == null) ? 0 : ((System.Array)lBuffer).Length) > Size)
				{
					Size = (int)((lBuffer == null) ? 0 : ((System.Array)lBuffer).Length);
					return false;
				}
				Size = (int)((lBuffer == null) ? 0 : ((System.Array)lBuffer).Length);
				
				SBUtils.__Global.SBMove(lBuffer, 0, Buffer, StartIndex, Size);
				return true;
			}
			finally 
			{
				SBUtils.__Global.ReleaseArray(ref lBuffer);
			}
		}
		
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size) 
        {
            int lTagId = 0;
            // Only the Size bytes starting at StartIndex are parsed. A zero-length OCTET STRING is
            // treated as corrupt at the next check.
            byte[] lValue = SBASN1Tree.__Global.ASN1ReadSimpleValue(SBStrUtils.__Global.SBCopy(Buffer, StartIndex, Size), ref lTagId);
            if (lValue == null || ((System.Array)lValue).Length == 0 || lTagId != SBASN1Tree.__Global.SB_ASN1_OCTETSTRING)
                throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");

            FDataReturn = lValue;
        }

		public byte[] OID 
		{
			get
			{
				return GetOID();
			}
		}
		
		public byte[] DataReturn 
		{
			get
			{
				return GetDataReturn();
			}
			set
			{
				SetDataReturn(value);
			}
		}
		
		public override TElControlAttribute.MetaClass GetMetaClass() 
		{
			return MetaClass.Instance;
		}

		public new class MetaClass : TElControlAttribute.MetaClass 
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected MetaClass() 
			{
			}

			public override System.Type ActualType() 
			{
				return typeof(TElDataReturnAttribute);
			}

			public override object @new() 
			{
				return new TElDataReturnAttribute();
			}
		}
	} // class TElDataReturnAttribute
} // namespace SBCMC

namespace SBCMC
{
	/// <summary>
	/// Holds a plain int that is written as an ASN.1 INTEGER. Unlike the byte-array classes, it
	/// hands the capacity handling to the tag's own SaveToBuffer.
	/// </summary>
	public class TElTransactionIdentifierAttribute : TElControlAttribute 
	{
		private int FTransactionId;
		
		protected override byte[] GetOID() 
		{
			return (byte[])SBConstants.__Global.SB_CMC_OID_TRANSACTION_ID;
		}
		
		private int GetTransactionId() 
		{
			return FTransactionId;
		}
		
		private void SetTransactionId(int Value) 
		{
			FTransactionId = Value;
		}
		
		public TElTransactionIdentifierAttribute() 
		{
			FTransactionId = 0;
		}
		
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size) 
		{
			// The temporary tag exists only for this call and is freed in the finally block,
			// whether saving succeeds or throws.
			TElASN1SimpleTag lField = TElASN1SimpleTag.CreateInstance();
			try 
			{
				SBASN1Tree.__Global.ASN1WriteInteger(lField, FTransactionId);
				// Buffer, StartIndex and Size pass straight through, so the return value and the
				// updated Size come from TElASN1SimpleTag.SaveToBuffer.
				return lField.SaveToBuffer(ref Buffer, StartIndex, ref Size);
				
			}
			finally 
			{
				object lObj = lField;
				SBUtils.__Global.FreeAndNil(ref lObj);
				lField = (TElASN1SimpleTag)lObj;
			}
		}
		
		/// <summary>
		/// Uses a constrained tag as a container for the parsed input. Exactly one top-level
		/// element must be present, and it must be an INTEGER.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size) 
		{
			TElASN1ConstrainedTag lTag = TElASN1ConstrainedTag.CreateInstance();
			try 
			{
				if (!lTag.LoadFromBuffer(Buffer, StartIndex, Size) || lTag.Count != 1)
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				
				TElASN1SimpleTag lField = (TElASN1SimpleTag)(lTag.GetField(0));

				if (!lField.CheckType(SBASN1Tree.__Global.SB_ASN1_INTEGER, false))
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				
				// FTransactionId changes only after both checks have passed, so a rejected buffer
				// leaves the old value in place.
				FTransactionId = SBASN1Tree.__Global.ASN1ReadInteger(lField);
			}
			finally 
			{
				object lObj = lTag;
				SBUtils.__Global.FreeAndNil(ref lObj);
				lTag = (TElASN1ConstrainedTag)lObj;
			}
		}
		
		public byte[] OID 
		{
			get
			{
				return GetOID();
			}
		}
		
		public int TransactionId 
		{
			get
			{
				return GetTransactionId();
			}
			set
			{
				SetTransactionId(value);
			}
		}
		
		public override TElControlAttribute.MetaClass GetMetaClass() 
		{
			return MetaClass.Instance;
		}

		public new class MetaClass : TElControlAttribute.MetaClass 
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected MetaClass() 
			{
			}

			public override System.Type ActualType() 
			{
				return typeof(TElTransactionIdentifierAttribute);
			}

			public override object @new() 
			{
				return new TElTransactionIdentifierAttribute();
			}
		}
	} // class TElTransactionIdentifierAttribute
} // namespace SBCMC

namespace SBCMC
{
	/// <summary>
	/// Holds the sender nonce bytes as an OCTET STRING. It follows the same pattern as the other
	/// byte-array attributes.
	/// </summary>
	public class TElSenderNonceAttribute : TElControlAttribute 
	{
		private byte[] FNonce;
		
		protected override byte[] GetOID() 
		{
			return (byte[])SBConstants.__Global.SB_CMC_OID_SENDER_NONCE;
		}
		
		private byte[] GetNonce() 
		{
			return FNonce;
		}
		
		private void SetNonce(byte[] Value) 
		{
			FNonce = (byte[])SBUtils.__Global.CloneArray(Value);
		}
		
		public TElSenderNonceAttribute() 
		{
			FNonce = SBUtils.__Global.EmptyArray();
		}
		
		public override void Destroy() 
		{
			// Releases the nonce before the base teardown.
			SBUtils.__Global.ReleaseArray(ref FNonce);
			base.Destroy();
		}
		
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size) 
		{
			byte[] lBuffer = SBASN1.__Global.WriteOctetString(FNonce);
			try 
			{
				if (((lBuffer == null) ? 0 : ((System.Array)lBuffer).Length) > Size)
				{
					Size = (int)((lBuffer == null) ? 0 : ((System.Array)lBuffer).Length);
					return false;
				}
				Size = (int)((lBuffer == null) ? 0 : ((System.Array)lBuffer).Length);
				
				SBUtils.__Global.SBMove(lBuffer, 0, Buffer, StartIndex, Size);
				return true;
			}
			finally 
			{
				SBUtils.__Global.ReleaseArray(ref lBuffer);
			}
		}
		
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size) 
        {
            int lTagId = 0;
            // An empty nonce, or one tagged with anything other than OCTET STRING, is rejected
            // below.
            byte[] lValue = SBASN1Tree.__Global.ASN1ReadSimpleValue(SBStrUtils.__Global.SBCopy(Buffer, StartIndex, Size), ref lTagId);
            if (lValue == null || ((System.Array)lValue).Length == 0 || lTagId != SBASN1Tree.__Global.SB_ASN1_OCTETSTRING)
                throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");

            FNonce = lValue;
        }

		public byte[] OID 
		{
			get
			{
				return GetOID();
			}
		}
		
		public byte[] Nonce 
		{
			get
			{
				return GetNonce();
			}
			set
			{
				SetNonce(value);
			}
		}
		
		public override TElControlAttribute.MetaClass GetMetaClass() 
		{
			return MetaClass.Instance;
		}

		public new class MetaClass : TElControlAttribute.MetaClass 
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected MetaClass() 
			{
			}

			public override System.Type ActualType() 
			{
				return typeof(TElSenderNonceAttribute);
			}

			public override object @new() 
			{
				return new TElSenderNonceAttribute();
			}
		}
	} // class TElSenderNonceAttribute
} // namespace SBCMC

namespace SBCMC
{
	/// <summary>
	/// Holds the recipient nonce bytes as an OCTET STRING. The code matches the sender nonce
	/// attribute apart from its OID.
	/// </summary>
	public class TElRecipientNonceAttribute : TElControlAttribute 
	{
		private byte[] FNonce;
		
		protected override byte[] GetOID() 
		{
			return (byte[])SBConstants.__Global.SB_CMC_OID_RECIPIENT_NONCE;
		}
		
		private byte[] GetNonce() 
		{
			return FNonce;
		}
		
		private void SetNonce(byte[] Value) 
		{
			FNonce = (byte[])SBUtils.__Global.CloneArray(Value);
		}
		
		public TElRecipientNonceAttribute() 
		{
			FNonce = SBUtils.__Global.EmptyArray();
		}
		
		public override void Destroy() 
		{
			// Releases the nonce before the base teardown.
			SBUtils.__Global.ReleaseArray(ref FNonce);
			base.Destroy();
		}
		
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size) 
		{
			byte[] lBuffer = SBASN1.__Global.WriteOctetString(FNonce);
			try 
			{
				if (((lBuffer == null) ? 0 : ((System.Array)lBuffer).Length) > Size)
				{
					Size = (int)((lBuffer == null) ? 0 : ((System.Array)lBuffer).Length);
					return false;
				}
				Size = (int)((lBuffer == null) ? 0 : ((System.Array)lBuffer).Length);
				
				SBUtils.__Global.SBMove(lBuffer, 0, Buffer, StartIndex, Size);
				return true;
			}
			finally 
			{
				SBUtils.__Global.ReleaseArray(ref lBuffer);
			}
		}
		
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size) 
        {
            int lTagId = 0;
            // The same single-value OCTET STRING parse as the sender nonce, so both nonce classes
            // accept and reject the same inputs.
            byte[] lValue = SBASN1Tree.__Global.ASN1ReadSimpleValue(SBStrUtils.__Global.SBCopy(Buffer, StartIndex, Size), ref lTagId);
            if (lValue == null || ((System.Array)lValue).Length == 0 || lTagId != SBASN1Tree.__Global.SB_ASN1_OCTETSTRING)
                throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");

            FNonce = lValue;
        }
		
		public byte[] OID 
		{
			get
			{
				return GetOID();
			}
		}
		
		public byte[] Nonce 
		{
			get
			{
				return GetNonce();
			}
			set
			{
				SetNonce(value);
			}
		}
		
		public override TElControlAttribute.MetaClass GetMetaClass() 
		{
			return MetaClass.Instance;
		}

		public new class MetaClass : TElControlAttribute.MetaClass 
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected MetaClass() 
			{
			}

			public override System.Type ActualType() 
			{
				return typeof(TElRecipientNonceAttribute);
			}

			public override object @new() 
			{
				return new TElRecipientNonceAttribute();
			}
		}
	} // class TElRecipientNonceAttribute
} // namespace SBCMC

namespace SBCMC
{
	/// <summary>
	/// Encodes a SEQUENCE of three parts: an INTEGER PKI data reference, a SEQUENCE of INTEGER
	/// certificate references, and the extensions as written by TElExtensionWriter.
	/// </summary>
	public class TElAddExtensionsAttribute : TElControlAttribute 
	{
		private int FPKIDataReference;
		/// <summary>
		/// An empty array encodes as an empty inner SEQUENCE. Load resizes it to the number of
		/// parsed integers.
		/// </summary>
		private int[] FCertReferences;
		/// <summary>
		/// Created in the constructor and freed in Destroy. The Extensions property returns this
		/// live object, so callers edit the extensions in place rather than replacing them.
		/// </summary>
		private TElCertificateExtensions FExtensions;
		
		protected override byte[] GetOID() 
		{
			return (byte[])SBConstants.__Global.SB_CMC_OID_ADD_EXTENSIONS;
		}
		
		private int GetPKIDataReference() 
		{
			return FPKIDataReference;
		}
		
		private void SetPKIDataReference(int Value) 
		{
			FPKIDataReference = Value;
		}
		
		private int[] GetCertReferences() 
		{
			return FCertReferences;
		}
		
		private void SetCertReferences(int[] Value) 
		{
			FCertReferences = (int[])SBUtils.__Global.CloneArray(Value);
		}
		
		private TElCertificateExtensions GetCertificateExtensions() 
		{
			return FExtensions;
		}
		
		public TElAddExtensionsAttribute() 
		{
			FPKIDataReference = 0;
            // Starting with an empty array lets SaveToBuffer write an empty reference SEQUENCE
            // when no references were set.
            SBUtils.__Global.SetLength(ref FCertReferences, 0);
			FExtensions = new TElCertificateExtensions();
		}
		
		public override void Destroy() 
		{
			object lObj = FExtensions;
			SBUtils.__Global.FreeAndNil(ref lObj);
			FExtensions = (TElCertificateExtensions)lObj;
			base.Destroy();
		}
		
		/// <summary>
		/// Builds the extension bytes before building the tree. The writer is freed in its own
		/// finally block, so it is gone even if WriteExtensions throws.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size) 
		{
			TElExtensionWriter lWriter = new TElExtensionWriter(FExtensions, false);
			byte[] lBuf;
			object lObj;
			try 
			{
				lBuf = lWriter.WriteExtensions();
			}
			finally 
			{
				lObj = lWriter;
				SBUtils.__Global.FreeAndNil(ref lObj);
				lWriter = (TElExtensionWriter)lObj;
			}
			
			TElASN1ConstrainedTag lSender = TElASN1ConstrainedTag.CreateInstance();
			try 
			{
				lSender.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
				// AddField(false) adds a simple child and returns its index, and GetField fetches
				// that child. The casts rely on this pairing, with AddField(true) giving the
				// constrained child.
				TElASN1SimpleTag lField = (TElASN1SimpleTag)(lSender.GetField(lSender.AddField(false)));
				SBASN1Tree.__Global.ASN1WriteInteger(lField, FPKIDataReference);
				TElASN1ConstrainedTag lRefs = (TElASN1ConstrainedTag)(lSender.GetField(lSender.AddField(true)));
				lRefs.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
				// A null or empty array gives an upper bound of -1, so the loop adds no children.
				// For example, references {3, 5} add two INTEGER children in that order.
				for (int i = 0; i <= ((FCertReferences == null) ? 0 : ((System.Array)FCertReferences).Length) - 1; i++)
				{
					lField = (TElASN1SimpleTag)(lRefs.GetField(lRefs.AddField(false)));
					SBASN1Tree.__Global.ASN1WriteInteger(lField, FCertReferences[i]);
				}
				lField = (TElASN1SimpleTag)(lSender.GetField(lSender.AddField(false)));
				// With the header switched off, this field adds no tag or length of its own, so
				// lBuf's bytes become the third element as they stand.
				lField.WriteHeader = false;
				lField.Content = lBuf;
				SBUtils.__Global.ReleaseArray(ref lBuf);
				// The capacity contract is whatever lSender.SaveToBuffer does with Buffer,
				// StartIndex and Size.
				return lSender.SaveToBuffer(ref Buffer, StartIndex, ref Size);
				
			}
			finally 
			{
				lObj = lSender;
				SBUtils.__Global.FreeAndNil(ref lObj);
				lSender = (TElASN1ConstrainedTag)lObj;
			}

		}
		
		/// <summary>
		/// Walks the parsed tree top-down and checks each node's kind and tag before casting it.
		/// Any mismatch throws the request error. Fields are assigned as parsing proceeds, so a
		/// throw partway through leaves FPKIDataReference and FCertReferences already changed.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size) 
		{
			byte[] bValue;
			bool B;
			TElExtensionReader lReader;
			object lObj;

			TElASN1ConstrainedTag TempCTag, TempCTag2, lSender = TElASN1ConstrainedTag.CreateInstance();
			TElASN1SimpleTag TempITag;
			try 
			{
				if (!lSender.LoadFromBuffer(Buffer, StartIndex, Size))
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				
				if (!lSender.GetField(0).IsConstrained)
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");

				TempCTag = (TElASN1ConstrainedTag)(lSender.GetField(0));
				// Exactly three children are required: the reference, the certificate references
				// and the extensions.
				if (!TempCTag.CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true) || TempCTag.Count != 3)
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");

				TempITag = (TElASN1SimpleTag)(TempCTag.GetField(0));
				if (!TempITag.CheckType(SBASN1Tree.__Global.SB_ASN1_INTEGER, false))
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");

				FPKIDataReference = SBASN1Tree.__Global.ASN1ReadInteger(TempITag);

				if (!TempCTag.GetField(1).IsConstrained)
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");

				TempCTag2 = (TElASN1ConstrainedTag)(TempCTag.GetField(1));
				if (!TempCTag2.CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true))
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");

				// The array is resized before its elements are read. A non-INTEGER child at
				// position i leaves the entries from i onward at zero.
				SBUtils.__Global.SetLength(ref FCertReferences, TempCTag2.Count);

				for (int i = 0; i <= TempCTag2.Count - 1; i++)
				{
					TempITag = (TElASN1SimpleTag)(TempCTag2.GetField(i));
					if (!TempITag.CheckType(SBASN1Tree.__Global.SB_ASN1_INTEGER, false))
						throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");

					FCertReferences[i] = SBASN1Tree.__Global.ASN1ReadInteger(TempITag);
				}
				
				if (!TempCTag.GetField(2).IsConstrained)					
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");

				TempCTag2 = (TElASN1ConstrainedTag)(TempCTag.GetField(2));
				if (!TempCTag2.CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true))
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");

				
				// The extensions are cleared first, so the loaded set replaces the existing one
				// instead of merging with it.
				FExtensions.ClearExtensions();
				// The reader is built over FExtensions, so each ParseExtension call below adds to
				// that same object.
				lReader = new TElExtensionReader(FExtensions, false);
				try 
				{
					// Each child must be SEQUENCE { OBJECT IDENTIFIER, optional BOOLEAN, OCTET
					// STRING }.
					for (int i = 0; i <= TempCTag2.Count - 1; i++)
					{
						if (!TempCTag2.GetField(i).IsConstrained)
							throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");

						TempCTag = (TElASN1ConstrainedTag)(TempCTag2.GetField(i));
						if (!TempCTag.CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true))
							throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");

						byte[] OIDBytes;
						if (TempCTag.GetField(0).IsConstrained)
							throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");

						TempITag = (TElASN1SimpleTag)(TempCTag.GetField(0));
						if (!TempITag.CheckType(SBASN1Tree.__Global.SB_ASN1_OBJECT_IDENTIFIER, false))
							throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");

						OIDBytes = (byte[])(TempITag.Content);
						try 
						{
							// k points at the next expected element. For [OID, OCTET STRING], k
							// stays 1 and B is false. For [OID, BOOLEAN TRUE, OCTET STRING], B is
							// true and k moves to 2.
							int  k = 1;
							if (TempCTag.GetField(k).IsConstrained)
								throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");

							TempITag = (TElASN1SimpleTag)(TempCTag.GetField(k));
							if (TempITag.CheckType(SBASN1Tree.__Global.SB_ASN1_BOOLEAN, false))
							{
								B = SBASN1Tree.__Global.ASN1ReadBoolean(TempITag);
								k = k + 1;
							}
							else
								B = false;

							if (TempCTag.GetField(k).IsConstrained)
								throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");

							TempITag = (TElASN1SimpleTag)(TempCTag.GetField(k));
							// Whichever element k points to after the optional BOOLEAN must be the
							// OCTET STRING that carries the extension value.
							if (!TempITag.CheckType(SBASN1Tree.__Global.SB_ASN1_OCTETSTRING, false))
								throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");

							bValue = (TempITag.Content);
							try 
							{
								// The OID bytes, the critical flag and the raw value are handed to
								// the reader. The value is released right after, whether parsing
								// succeeds or throws.
								lReader.ParseExtension(OIDBytes, B, bValue);
							}
							finally 
							{
								SBUtils.__Global.ReleaseArray(ref bValue);
							}
						}
						finally 
						{
							// OIDBytes is released on every path, including when a later check in
							// this iteration throws.
							SBUtils.__Global.ReleaseArray(ref OIDBytes);
						}
					}
				}
				finally 
				{
					lObj = lReader;
					SBUtils.__Global.FreeAndNil(ref lObj);
					lReader = (TElExtensionReader)lObj;
				}
			}
			finally 
			{
				// The container tag is freed last, after the reader, whatever the outcome of
				// parsing.
				lObj = lSender;
				SBUtils.__Global.FreeAndNil(ref lObj);
				lSender = (TElASN1ConstrainedTag)lObj;
			}
		}
		
		public byte[] OID 
		{
			get
			{
				return GetOID();
			}
		}
		
		public int PKIDataReference 
		{
			get
			{
				return GetPKIDataReference();
			}
			set
			{
				SetPKIDataReference(value);
			}
		}
		
		public int[] CertReferences 
		{
			get
			{
				return GetCertReferences();
			}
			set
			{
				SetCertReferences(value);
			}
		}
		
		/// <summary>
		/// Read-only, because FExtensions is owned by this attribute and freed in Destroy.
		/// </summary>
		public TElCertificateExtensions Extensions 
		{
			get
			{
				return GetCertificateExtensions();
			}
		}
		
		public override TElControlAttribute.MetaClass GetMetaClass() 
		{
			return MetaClass.Instance;
		}

		public new class MetaClass : TElControlAttribute.MetaClass 
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected MetaClass() 
			{
			}

			public override System.Type ActualType() 
			{
				return typeof(TElAddExtensionsAttribute);
			}

			public override object @new() 
			{
				return new TElAddExtensionsAttribute();
			}
		}
	} // class TElAddExtensionsAttribute
} // namespace SBCMC
