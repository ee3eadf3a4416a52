namespace SBPGPKeys
{
	using SBUtils;
	using SBConstants;
	using SBStrUtils;
	using SBX509;
	using SBPGPConstants;
	using SBPGPExtCtrls;
	using SBPGPEntities;
	using SBPGPUtils;
	using SBPGPErr;
	using SBPGPObjects;
	using SBPGPExceptions;
	using SBCommunicator;

	public partial class TElPGPSignature
	{
		/**
		* This protected field indicates whether to put the signature in old packet format.
		*/
		internal bool FUseOldPackets;
		/**
		* This protected field determines whether the signature is read-only.
		*/
		internal bool FReadOnly;
		/**
		* This protected field contains assigned trust value.
		*/
		internal TElPGPTrust FTrust;
		/**
		* This protected field holds the underlying signature entity.
		*/
		internal TElPGPSignatureEntity FSignature;
		/**
		* This protected field holds the read event handler.
		*/
		internal TSBPGPReadEvent FOnRead;
		/**
		* This protected field holds the write event handler.
		*/
		internal TSBPGPWriteEvent FOnWrite;
		/**
		* This protected field is used to store whether
		* the signature is genuine.
		*/
		internal bool FValidated;
		internal bool FStrictlyValid;
		/**
		* This constructor is used to initialize a PGP signature.
		*/
		public TElPGPSignature()
		{
			// A new signature starts editable, with hash algorithm 2.
			FSignature = new TElPGPSignatureEntity( );
			FTrust = new TElPGPTrust();
			FSignature.HashAlgorithm = 2;
			FReadOnly = false;
			FValidated = false;
			FStrictlyValid = false;
		}

		/**
		* This constructor is used to initialize a PGP signature.
		*/
		public TElPGPSignature(TElPGPSignatureEntity Entity): this()
		{
			FSignature.Assign(Entity);
			// A signature built from an entity counts as already loaded and is read-only.
			FReadOnly = true;
		}

		/**
		* This constructor is used to initialize a PGP signature.
		*/
		public TElPGPSignature(TElPGPSignature Source, bool CopySigMaterial)
		:this()
		{
			TSBPGPSignatureMaterial mat = default(TSBPGPSignatureMaterial);
			FSignature.Assign(Source.FSignature);
			// When material is copied, the result is read-only like the source. Otherwise the
			// material is emptied and the copy becomes editable so it can be signed again.
			if (CopySigMaterial)
			{
				FReadOnly = true;
			}
			else
			{
				FReadOnly = false;
				SBUtils.__Global.SetLength(ref mat.Value0, 0);
				SBUtils.__Global.SetLength(ref mat.Value1, 0);
				FSignature.SignatureMaterial = mat;
			}
		}
	}
}
